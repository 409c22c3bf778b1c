/*
 * Loads one temporary booking by its reference number and sends its confirmations. Main checks the
 * argument and hands it to Load, which runs four queries on one open connection: the booking row,
 * its rooms, then the guests and extras of those rooms. Guests and extras are attached to their
 * room through a dictionary keyed by TempRoomID. Exit codes are 2 for wrong usage, 1 when no
 * booking is found and 0 after both emails.
 */
using System;
using System.Data.SqlClient;
using SPMS2CRS;
using SPMS2CRS.BookingEngine;

namespace BookingConfirmation
{
    /// <summary>
    /// Does the booking engine's part: reads the temporary booking whose reference number is the
    /// argument from the booking engine's database and sends its confirmations to the guest and
    /// to the venue.
    /// </summary>
    static class Program
    {
        static int Main(string[] args)
        {
            if (args.Length != 1)
            {
                Console.Error.WriteLine("usage: BookingConfirmation.exe <reference number>");
                // Any argument count other than one, such as none or two, returns 2 before the
                // database is touched.
                return 2;
            }
            TempBooking booking = Load(args[0]);
            if (booking == null)
            {
                Console.Error.WriteLine("No temporary booking " + args[0]);
                return 1;
            }
            // The guest is emailed before the venue; if EmailGuest throws, the exception leaves
            // Main and the venue is not emailed.
            BookingNotification.EmailGuest(booking);
            BookingNotification.EmailVenue(booking);
            Console.WriteLine("Booking " + booking.ReferenceNumber + ": confirmations sent to the guest and the venue");
            return 0;
        }

        /// <summary>
        /// Returns null when TempBookings has no row for the reference; otherwise returns the
        /// booking with its rooms, guests and extras filled in.
        /// </summary>
        static TempBooking Load(string pReference)
        {
            using (SqlConnection connection = SdlDB.newConnection())
            {
                connection.Open();
                SqlCommand command = Command(connection, "SELECT VenueID, ChannelID, Amount, DepositAmount FROM TempBookings WHERE ReferenceNumber = @Ref", pReference);
                TempBooking booking;
                using (SqlDataReader reader = command.ExecuteReader())
                {
                    // Returning here leaves both using blocks, so the reader and the connection
                    // are disposed before the room queries would run.
                    if (!reader.Read())
                        return null;
                    booking = new TempBooking { ReferenceNumber = pReference, VenueID = reader.GetInt32(0), ChannelID = reader.GetInt32(1), Amount = reader.GetDecimal(2), DepositAmount = reader.GetDecimal(3) };
                }
                // Keyed by TempRoomID so that later guest and extra rows can find their room. The
                // same TempRoom object is also added to booking.Rooms, so guests and extras added
                // through this dictionary show up in the booking.
                var rooms = new System.Collections.Generic.Dictionary<int, TempRoom>();
                command = Command(connection, "SELECT TempRoomID, VenueID, ProductID, Amount, DepositAmount, DateArrive, DateDepart, Adults, Child1, Child2, Child3, Remarks FROM TempRooms WHERE ReferenceNumber = @Ref ORDER BY TempRoomID", pReference);
                using (SqlDataReader reader = command.ExecuteReader())
                    while (reader.Read())
                    {
                        var room = new TempRoom { VenueID = reader.GetInt32(1), ProductID = reader.GetInt32(2), Amount = reader.GetDecimal(3), DepositAmount = reader.GetDecimal(4), DateArrive = reader.GetDateTime(5), DateDepart = reader.GetDateTime(6), Adults = reader.GetInt32(7), Child1 = reader.GetInt32(8), Child2 = reader.GetInt32(9), Child3 = reader.GetInt32(10), Remarks = Text(reader, 11) };
                        // Dictionary.Add throws if a TempRoomID is read twice.
                        rooms.Add(reader.GetInt32(0), room);
                        booking.Rooms.Add(room);
                    }
                // The join limits guests to rooms of this reference, so every TempRoomID read here
                // is already a key in rooms.
                command = Command(connection, "SELECT g.TempRoomID, g.FirstName, g.LastName, g.Email, g.MobileNumber, g.PhoneNumber, g.SpecialRequirements FROM TempGuests g INNER JOIN TempRooms r ON r.TempRoomID = g.TempRoomID WHERE r.ReferenceNumber = @Ref ORDER BY g.TempGuestID", pReference);
                using (SqlDataReader reader = command.ExecuteReader())
                    while (reader.Read())
                        rooms[reader.GetInt32(0)].Guests.Add(new TempGuest { FirstName = Text(reader, 1), LastName = Text(reader, 2), Email = Text(reader, 3), MobileNumber = Text(reader, 4), PhoneNumber = Text(reader, 5), SpecialRequirements = Text(reader, 6) });
                command = Command(connection, "SELECT e.TempRoomID, e.Description, e.Quantity, e.Price FROM TempExtras e INNER JOIN TempRooms r ON r.TempRoomID = e.TempRoomID WHERE r.ReferenceNumber = @Ref ORDER BY e.TempExtraID", pReference);
                using (SqlDataReader reader = command.ExecuteReader())
                    while (reader.Read())
                        rooms[reader.GetInt32(0)].Extras.Add(new TempExtra { Description = Text(reader, 1), Quantity = reader.GetInt32(2), Price = reader.GetDecimal(3) });
                return booking;
            }
        }

        static SqlCommand Command(SqlConnection pConnection, string pSql, string pReference)
        {
            SqlCommand command = new SqlCommand(pSql, pConnection);
            command.Parameters.AddWithValue("@Ref", pReference);
            return command;
        }

        /// <summary>
        /// Maps a database NULL to an empty string, so the text fields are never null.
        /// </summary>
        static string Text(SqlDataReader pReader, int pIndex)
        {
            return pReader.IsDBNull(pIndex) ? "" : pReader.GetString(pIndex);
        }
    }
}
