/*
 * These tests run the booking confirmation example as a Mono process on a temporary booking seeded
 * straight into the BookingEngine database. They then read the messages that reached the mail
 * folder during the run. Confirm clears and seeds the venue, channel, room type, room, booking,
 * booked room and guest rows keyed by the venue ID. It snapshots the folder, runs the program with
 * the booking reference and returns the new messages that mention the venue's admin address. The
 * tests then check who was mailed, what the guest mail says and that no SMS went out.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using Xunit;

namespace Tests
{
    /// <summary>
    /// J52: examples/BookingConfirmation sends a temporary booking's confirmations through the mail
    /// server stand-in (stubs/start-mail.sh), whose Maildir is read here.
    /// </summary>
    public class BookingConfirmationTests
    {
        /// <summary>
        /// The mail folder comes from MAILDIR when it is set; messages are read from its "new"
        /// subfolder.
        /// </summary>
        static readonly string Maildir = Path.Combine(Environment.GetEnvironmentVariable("MAILDIR") ?? "/var/mail/lordalia", "new");
        /// <summary>
        /// The example's build output is reached by going four levels up from the test output
        /// directory.
        /// </summary>
        static readonly string ExeDir = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "../../../../examples/BookingConfirmation/bin/Debug/net48");

        static void Crs(string pSql, params object[] pValues)
        {
            using (var db = DatabaseHandlers.DatabaseHandler.GetDatabaseHandler("BookingEngine"))
            {
                db.CreateCommand(pSql);
                for (int i = 0; i < pValues.Length; i++)
                    db.AddParameter("@p" + i, new System.Data.SqlClient.SqlParameter("@p" + i, pValues[i] ?? DBNull.Value).DbType, pValues[i] ?? DBNull.Value);
                db.ExecuteNonQuery();
            }
        }

        /// <summary>
        /// Seeds venue pVenueID (SMS confirmations switched on) and its booking "T" + pVenueID of one
        /// room for a guest with e-mail pGuestEmail and a mobile number, runs the example on it and
        /// returns the new messages that carry the venue's admin address.
        /// </summary>
        static string[] Confirm(int pVenueID, string pGuestEmail)
        {
            string lRef = "T" + pVenueID;
            // Leftovers from an earlier run are deleted first; SMS rows are keyed by ClientID and
            // the others by VenueID.
            foreach (string table in new[] { "Venues", "VenueChannels", "RoomTypes", "Rooms", "TempBookings", "TempRooms", "SdSMS" })
                Crs("DELETE FROM " + table + (table == "SdSMS" ? " WHERE ClientID = @p0" : " WHERE VenueID = @p0"), pVenueID);
            // Guest rows are keyed by TempRoomID, which the seed sets equal to the venue ID.
            Crs("DELETE FROM TempGuests WHERE TempRoomID = @p0", pVenueID);
            // Both SMS switches are on, so the later checks show that no SMS is sent even when it
            // is asked for.
            Crs("INSERT INTO Venues (VenueID, Name, AdminFirstname, AdminLastname, AdminEmail, AdminCell, SendGuestConfirmationSMS, SendVenueConfirmationSMS) VALUES (@p0, 'Test Lodge', 'Ann', 'Admin', @p1, '082 555 0101', 1, 1)", pVenueID, "admin" + pVenueID + "@venue.example");
            Crs("INSERT INTO VenueChannels (VenueID, ChannelID, CurrencySymbol) VALUES (@p0, 3, 'R')", pVenueID);
            Crs("INSERT INTO RoomTypes (ProductTypeID, VenueID, ProductTypeName) VALUES (5, @p0, 'Deluxe Room')", pVenueID);
            Crs("INSERT INTO Rooms (ProductID, VenueID, ProductTypeID) VALUES (51, @p0, 5)", pVenueID);
            Crs("INSERT INTO TempBookings (ReferenceNumber, VenueID, ChannelID, Amount, DepositAmount) VALUES (@p0, @p1, 3, 1500, 0)", lRef, pVenueID);
            Crs("INSERT INTO TempRooms (TempRoomID, ReferenceNumber, VenueID, ProductID, Amount, DateArrive, DateDepart, Adults) VALUES (@p1, @p0, @p1, 51, 1500, '2031-03-01', '2031-03-04', 2)", lRef, pVenueID);
            Crs("INSERT INTO TempGuests (TempGuestID, TempRoomID, FirstName, LastName, Email, MobileNumber) VALUES (@p0, @p0, 'Gina', 'Guest', @p1, '083 555 0102')", pVenueID, pGuestEmail);

            // Files already in the folder are noted so that only this run's messages are returned.
            string[] lBefore = Directory.Exists(Maildir) ? Directory.GetFiles(Maildir) : new string[0];
            var info = new ProcessStartInfo("mono", "BookingConfirmation.exe " + lRef) { WorkingDirectory = ExeDir, UseShellExecute = false, RedirectStandardError = true };
            // MONO_IOMAP=all lets Mono resolve file paths regardless of case and separator style.
            info.EnvironmentVariables["MONO_IOMAP"] = "all";
            using (Process process = Process.Start(info))
            {
                // Standard error is read to the end before waiting, so a full pipe cannot stall
                // the child process. The text becomes the assertion message on a non-zero exit.
                string lError = process.StandardError.ReadToEnd();
                process.WaitForExit();
                Assert.True(process.ExitCode == 0, lError);
            }
            // Only new files that mention this venue's admin address count, which keeps out mail
            // of other runs sharing the folder.
            return Directory.GetFiles(Maildir).Except(lBefore).Select(File.ReadAllText).Where(m => m.Contains("admin" + pVenueID + "@venue.example")).ToArray();
        }

        [Fact]
        public void GuestAndVenueAreMailedAndNoSmsGoesWithoutLicence()
        {
            string[] lMails = Confirm(9101, "gina@guest.example");
            // One message goes to the guest and one to the venue admin.
            Assert.Equal(2, lMails.Length);
            string lGuest = Assert.Single(lMails, m => m.Contains("\nTo: gina@guest.example"));
            // The stay line combines the room type, venue name, arrival and departure dates and
            // the number of adults.
            Assert.Contains("Deluxe Room @ Test Lodge from 01 March 2031 to 04 March 2031 (2 guests)", lGuest);
            Assert.Contains("Total</td><td>R 1500.00", lGuest);
            Assert.Single(lMails, m => m.Contains("\nTo: admin9101@venue.example"));

            using (var db = DatabaseHandlers.DatabaseHandler.GetDatabaseHandler("BookingEngine"))
            {
                db.CreateCommand("SELECT COUNT(*) FROM SdSMS WHERE ClientID = 9101");
                Assert.Equal(0, Convert.ToInt32(db.ExecuteScalar()));
            }
            // No SMS row for the venue and no SMS file naming the guest's mobile number may
            // appear.
            Assert.False(Directory.Exists(Path.Combine(ExeDir, "SMS")) && Directory.GetFiles(Path.Combine(ExeDir, "SMS"), "*083 555 0102*").Any());
        }

        [Fact]
        public void GuestWithoutEmailIsMailedToTheInfoMailbox()
        {
            // A guest without an e-mail address gets the confirmation sent to the info mailbox,
            // with a notice that the client could not receive it.
            string lGuest = Assert.Single(Confirm(9102, null), m => m.Contains("\nTo: info@lordalia.example"));
            Assert.Contains("Client could not receive this email.", lGuest);
            Assert.Contains("Deluxe Room @ Test Lodge from 01 March 2031 to 04 March 2031 (2 guests)", lGuest);
        }
    }
}
