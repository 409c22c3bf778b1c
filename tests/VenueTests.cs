/*
 * Checks that venue settings survive a create, load and save round trip through the database. It
 * also checks how the support status string decides access and suspension, together with the
 * message each check returns.
 */
using System;
using BelraBex;
using Xunit;

namespace Tests
{
    /// <summary>
    /// Venue settings (SdlVenueInfo) against the SQL Server stand-in.
    /// </summary>
    public class VenueTests
    {
        [Fact]
        public void VenueSavedThenLoadedKeepsItsSettings()
        {
            // Removes any venue 7701 left from an earlier run, so Create can insert that ID again.
            using (var db = DatabaseHandlers.DatabaseHandler.GetDatabaseHandler())
            {
                db.CreateCommand("DELETE FROM SdVenues WHERE VenueID = 7701");
                db.ExecuteNonQuery();
            }
            SdlVenueInfo venue = new SdlVenueInfo(0);
            venue.Name = "Harbour Lodge";
            venue.TimeArrive = "14:00";
            venue.TimeDepart = "09:30";
            venue.VenueSupport = "00 Renew soon";
            Assert.True(venue.Create(7701));

            SdlVenueInfo loaded = new SdlVenueInfo(7701);
            Assert.Equal(7701, loaded.VenueID);
            Assert.Equal("Harbour Lodge", loaded.Name);
            Assert.Equal("14:00", loaded.TimeArrive);
            Assert.Equal("09:30", loaded.TimeDepart);
            Assert.Equal("00 Renew soon", loaded.VenueSupport.Trim());

            loaded.Name = "Harbour Lodge East";
            Assert.True(loaded.Save());
            // A fresh instance reads venue 7701 from the database again, which shows that Save
            // wrote the new name.
            Assert.Equal("Harbour Lodge East", new SdlVenueInfo(7701).Name);
        }

        /// <summary>
        /// The two-digit prefix picks the case. "00" and an empty status are supported. "01" is
        /// unsupported but not suspended, and "02" is both unsupported and suspended. The message
        /// is the text after the prefix.
        /// </summary>
        [Theory]
        [InlineData("00 Renew soon", true, false, "Renew soon")]
        [InlineData("01 Expired", false, false, "Expired")]
        [InlineData("02 Suspended", false, true, "Suspended")]
        [InlineData("", true, false, "")]
        public void SupportStatusDecidesAccess(string pStatus, bool pSupported, bool pSuspended, string pMessage)
        {
            // ID 0 is the instance's unsaved state, so the checks depend only on the VenueSupport
            // value set below.
            SdlVenueInfo venue = new SdlVenueInfo(0);
            venue.VenueSupport = pStatus;
            string message;
            Assert.Equal(pSupported, venue.CheckSupportAgreement(out message));
            Assert.EndsWith(pMessage, message);
            if (!pSupported)
                Assert.StartsWith("Functionality unavailable", message);
            Assert.Equal(pSuspended, venue.IsVenueSuspended(out message));
            // The suspension check returns the status text alone, with no lead-in.
            Assert.Equal(pMessage, message);
        }
    }
}
