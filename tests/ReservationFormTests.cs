using System;
using System.Linq;
using Newtonsoft.Json.Linq;
using Xunit;

namespace Tests
{
    /// <summary>
    /// Reservation copy, blocked rooms, no-shows, search, temporary storage and contacts of
    /// WEBController.cs over HTTP, on rows in the 12100 range in 2032.
    /// </summary>
    [Collection("WebHost")]
    public class ReservationFormTests
    {
        readonly WebHostProcess mHost;

        public ReservationFormTests(WebHostFixture pFixture)
        {
            mHost = pFixture.Host;
            Seed.Sql("DELETE FROM SdReservations WHERE Group_ReservationID = 12130 OR ContactID = 12150");
            Seed.Sql("DELETE FROM SdReservations WHERE ProductID BETWEEN 12100 AND 12199 AND ReservationStatusID = 6");
            Seed.Sql("DELETE FROM SdContacts WHERE LastName LIKE 'Vandermeer%'");
            Rows.Clear(12100, 12199, "SdReservations.ReservationID", "SdTransactions.TransactionID", "SdlProducts.ProductID", "SdlProductTypes.ProductTypeID", "SdContacts.ContactID",
                "SxReservationContacts.ReservationID");
            Rows.Insert("SdlProductTypes", "ProductTypeID, ProductTypeType, Name", Rows.V(12100, 0, "Suite12100"));
            Rows.Insert("SdlProducts", "ProductID, ProductTypeID, Name, IsActive", Rows.V(12100, 12100, "S1", true), Rows.V(12101, 12100, "S2", true), Rows.V(12102, 12100, "S3", true));
            Rows.Insert("SdContacts", "ContactID, FirstName, LastName", Rows.V(12150, "Zebediah", "Quill"), Rows.V(12151, "Ada", "Quill"));
            Rows.Insert("SdReservations", "ReservationID, ProductID, DateArrival, DateDepart, ReservationStatusID, ContactID, ChannelID, DateCreated",
                Rows.V(12130, 12100, new DateTime(2032, 5, 1), new DateTime(2032, 5, 4), 1, 12150, 84, new DateTime(2032, 4, 1)));
            Rows.Insert("SxReservationContacts", "ReservationID, ContactID", Rows.V(12130, 12150), Rows.V(12130, 12151));
        }

        int[] Rooms(string pFrom, string pTo)
        {
            return JArray.Parse(mHost.Post("ReservationCopyLoadRooms", "{\"DateArrival\":\"" + pFrom + "\",\"DateDeparture\":\"" + pTo + "\",\"ProductTypeID\":12100}")).Select(r => (int)r["ProductID"]).ToArray();
        }

        // J22: a blocked room is not offered for a stay touching its days; moved, it is offered
        // again; removed, the block is gone.
        [Fact]
        public void BlockedRoomsBlockChangeAndRemove()
        {
            Assert.Equal(new[] { 12100, 12101, 12102 }, Rooms("2032-06-01", "2032-06-03"));
            Assert.Equal(new[] { 12101, 12102 }, Rooms("2032-05-03", "2032-05-05"));
            Assert.Equal("true", mHost.Post("SaveBlockedRooms?pCurrentApp=0&pActiveUserID=-1", "[{\"ProductID\":12101,\"DateFrom\":\"2032-06-02\",\"DateTo\":\"2032-06-02\"}]"));
            Assert.Equal(new[] { 12100, 12102 }, Rooms("2032-06-01", "2032-06-03"));
            Assert.Equal(new[] { 12100, 12101, 12102 }, Rooms("2032-06-03", "2032-06-04"));
            // The forecast counts the block among the day's out-of-service rooms.
            Assert.Equal("1", (string)JObject.Parse(mHost.Get("GenerateHistoryAndForecastReport?pStartDate=2032-06-02&pEndDate=2032-06-02"))["Sections"][1]["Rows"][0]["Cells"][2]["Text"]);
            string lBlock = "[{\"BlockedRoomID\":" + BelraBex.SdlCache.Scalar("SELECT ReservationID FROM SdReservations WHERE ProductID = 12101 AND ReservationStatusID = 6") + "}]";
            Assert.Equal("true", mHost.Post("ChangeBlockedRoomsDates?pFromDate=2032-07-01&pToDate=2032-07-05&pActiveUserID=-1", lBlock));
            Assert.Equal(new[] { 12100, 12101, 12102 }, Rooms("2032-06-01", "2032-06-03"));
            Assert.Equal(new[] { 12100, 12102 }, Rooms("2032-07-05", "2032-07-06"));
            Assert.Equal("true", mHost.Post("RemoveBlockedRooms?pActiveUserID=-1", lBlock));
            Assert.Equal(new[] { 12100, 12101, 12102 }, Rooms("2032-07-05", "2032-07-06"));
        }

        // J18: a reservation copied onto free dates joins its group with its guests; a copy onto
        // a room taken for the dates is refused.
        [Fact]
        public void ReservationCopiedOntoOtherDates()
        {
            JObject lCopy = JObject.Parse(mHost.Post("CopyReservation?pArrivalDate=2032-06-01&pDepartureDate=2032-06-03&pProdID=12101&pAddResToGroup=true&pActiveUserID=-1", "{\"ReservationID\":12130}"));
            Assert.True((bool)lCopy["Result"]);
            Assert.True(Seed.Exists("SELECT COUNT(*) FROM SdReservations WHERE ReservationID = " + (int)lCopy["ID"] +
                " AND ProductID = 12101 AND DateArrival = '2032-06-01' AND Group_ReservationID = 12130 AND ContactID = 12150 AND ReservationStatusID = 1 AND IsActive = 1 AND IsTentative = 0"));
            Assert.True(Seed.Exists("SELECT COUNT(*) FROM SxReservationContacts WHERE ReservationID = " + (int)lCopy["ID"] + " AND ContactID = 12151"));
            Rows.Insert("SdReservations", "ReservationID, DateArrival, DateDepart, Group_ReservationID", Rows.V(12133, new DateTime(2032, 5, 1), new DateTime(2032, 5, 4), 12130));
            Assert.Equal(new[] { (int)lCopy["ID"] + " False Zebediah Quill", "12133 True Zebediah Quill" },
                JArray.Parse(mHost.Post("ReservationMoveContactDetails?pActiveUserID=-1", "{\"ReservationID\":12130}")).Select(r => (int)r["ReservationID"] + " " + r["Moved"] + " " + r["GuestName"]).OrderBy(l => l.Length).ThenBy(l => l));
            Assert.False((bool)JObject.Parse(mHost.Post("CopyReservation?pArrivalDate=2032-05-03&pDepartureDate=2032-05-05&pProdID=12100&pAddResToGroup=false&pActiveUserID=-1", "{\"ReservationID\":12130}"))["Result"]);
        }

        // J18, J22: the venue's count takes in a copy of an overnight stay and a block, as it does the other overnight stays.
        [Fact]
        public void CopyAndBlockCountedByTheVenue()
        {
            Seed.Sql("UPDATE SdReservations SET Is24Hours = 1, VenueID = 1 WHERE ReservationID = 12130");
            Func<int> lCount = () => JArray.Parse(mHost.Get("CountReservationsOnAllProducts?pDateArrival=2032-05-02&pDateDeparture=2032-05-03&pStartTime=&pEndTime=&pIgnoreResID=-1")).Sum(c => (int)c);
            int lBefore = lCount();
            Assert.True((bool)JObject.Parse(mHost.Post("CopyReservation?pArrivalDate=2032-05-01&pDepartureDate=2032-05-04&pProdID=12101&pAddResToGroup=false&pActiveUserID=-1", "{\"ReservationID\":12130}"))["Result"]);
            Assert.Equal("true", mHost.Post("SaveBlockedRooms?pCurrentApp=0&pActiveUserID=-1", "[{\"ProductID\":12102,\"DateFrom\":\"2032-05-02\",\"DateTo\":\"2032-05-02\"}]"));
            Assert.Equal(lBefore + 2, lCount());
        }

        // J20: the Booking.com no-show report goes to the channel service only for a Booking.com
        // reservation within three days after arrival; a no-show taken out of its group gets its
        // charges back from the group's folio.
        [Fact]
        public void NoShowHandling()
        {
            Func<int, int, string> lReport = (pChannel, pDaysAgo) => mHost.Post("NoShowUploadBookingComReports?pActiveUserID=-1", "{\"ReservationID\":12130,\"ChannelID\":" + pChannel +
                ",\"DateArrival\":\"" + DateTime.Today.AddDays(-pDaysAgo).ToString("yyyy-MM-dd") + "\",\"DateDeparture\":\"" + DateTime.Today.AddDays(2).ToString("yyyy-MM-dd") +
                "\",\"AccommodationTotal\":900,\"WebResNumber\":\"BDC12130\",\"VenueID\":1}");
            Assert.Equal(new[] { "true", "false", "false" }, new[] { lReport(84, 1), lReport(1, 1), lReport(84, 3) });

            Rows.Insert("SdReservations", "ReservationID, DateArrival, DateDepart, ReservationStatusID, Group_ReservationID, ChargeMaster", Rows.V(12131, new DateTime(2032, 5, 1), new DateTime(2032, 5, 4), 1, 12130, true));
            Rows.Insert("SdTransactions", "TransactionID, ReservationID, TransferedFrom_ReservationID, Amount", Rows.V(12100, 12130, 12131, 300m));
            Assert.True((bool)JObject.Parse(mHost.Post("NoShowRemoveFromGroup?pActiveUserID=-1", "{\"ReservationID\":12131}"))["Result"]);
            Assert.True(Seed.Exists("SELECT COUNT(*) FROM SdReservations WHERE ReservationID = 12131 AND NoShow = 1 AND Group_ReservationID IS NULL"));
            Assert.True(Seed.Exists("SELECT COUNT(*) FROM SdTransactions WHERE TransactionID = 12100 AND ReservationID = 12131 AND TransferedFrom_ReservationID = 12131"));
            Assert.True((bool)JObject.Parse(mHost.Post("NoShowGroupResult?pActiveUserID=-1", "{\"ReservationID\":12130}"))["Result"]);
            Assert.Contains(12100, Rooms("2032-05-03", "2032-05-05"));
        }

        // J19: the search finds the reservation by part of a guest's name until it goes to
        // temporary storage (a checked-in one stays out); the online list shows it by channel.
        [Fact]
        public void SearchTempStorageAndOnlineList()
        {
            Rows.Insert("SdReservations", "ReservationID, DateArrival, DateDepart, ReservationStatusID, ContactID", Rows.V(12132, new DateTime(2032, 5, 1), new DateTime(2032, 5, 4), 2, 12150));
            Func<int[]> lFound = () => JArray.Parse(mHost.Post("SearchFilter", "{\"GuestName\":\"zebed\",\"DateFrom\":\"2032-05-01\",\"DateTo\":\"2032-05-31\"}")).Select(r => (int)r["ReservationID"]).ToArray();
            Assert.Equal(new[] { 12130, 12132 }, lFound());
            JToken lOnline = JArray.Parse(mHost.Post("LoadOnlineReservations", "{\"DateFrom\":\"2032-05-01\",\"DateTo\":\"2032-05-01\",\"ByArrivalDate\":true,\"ChannelID\":-1}")).Single();
            Assert.Equal("12130 Booking.com Zebediah Quill", (int)lOnline["ReservationID"] + " " + lOnline["ChannelName"] + " " + lOnline["GuestName"]);
            JObject lMoved = JObject.Parse(mHost.Post("MoveReservationToTempStorage?pActiveUserID=-1", "[12130, 12132]"));
            Assert.Equal(1, (int)lMoved["ID"]);
            Assert.Equal(new[] { 12132 }, lFound());
            Assert.Contains(12100, Rooms("2032-05-03", "2032-05-05"));
        }

        // J24: a contact saved is found by SearchContact, exactly only by the whole name; the
        // venue's enforced fields are named when empty; a guest removed from the reservation
        // hands the main contact on.
        [Fact]
        public void ContactSavedFoundAndRemoved()
        {
            int lID = int.Parse(mHost.Post("SaveContact?pResID=12130&pActiveUserID=-1", "{\"FirstName\":\"Ulrika\",\"LastName\":\"Vandermeer12\",\"EmailAddress\":\"u@example.com\"}"));
            Func<string, bool, int[]> lSearch = (pLast, pExact) => JArray.Parse(mHost.Post("SearchContact?pMatchExact=" + pExact, "{\"LastName\":\"" + pLast + "\"}")).Select(c => (int)c["ContactID"]).ToArray();
            Assert.Equal(new[] { lID }, lSearch("vandermeer12", true));
            Assert.Empty(lSearch("Vandermeer", true));
            Assert.Equal(new[] { lID }, lSearch("ndermee", false));
            Assert.Equal(lID.ToString(), mHost.Post("SaveContact?pResID=12130&pActiveUserID=-1", "{\"ContactID\":" + lID + ",\"FirstName\":\"Ulla\",\"LastName\":\"Vandermeer12\"}"));
            Assert.Contains(JArray.Parse(mHost.Post("ActivitiesLoadWeb?pCategoryID=-1&pUserID=-1", "[{\"ReferenceID\":12130}]")), a => ((string)a["Description"]).Contains("'Ulrika' to 'Ulla'"));
            Assert.True(int.Parse(mHost.Post("ContactSearchSave", "{\"FirstName\":\"Otto\",\"LastName\":\"Vandermeer13\"}")) > 0);
            Assert.Single(lSearch("Vandermeer13", true));

            Seed.Sql("UPDATE SdVenues SET EnforceEmail = 1, EnforceTelNo = 1 WHERE VenueID = 1");
            try
            {
                Assert.Contains("E-mail address", mHost.Post("CheckEnforcedFieldsText", "{\"FirstName\":\"Ulla\",\"TelNumberHome\":\"011 555 0100\"}"));
                Assert.Equal("\"\"", mHost.Post("CheckEnforcedFieldsText", "{\"FirstName\":\"Ulla\",\"EmailAddress\":\"u@example.com\",\"TelNumberWork\":\"\",\"TelNumberHome\":\"011 555 0100\"}"));
            }
            finally
            {
                Seed.Sql("UPDATE SdVenues SET EnforceEmail = 0, EnforceTelNo = 0 WHERE VenueID = 1");
            }

            Assert.Equal("true", mHost.Post("RemoveContactFromReservation?pContactID=12150&pActiveUserID=-1", "{\"ReservationID\":12130,\"ContactID\":12150,\"ProductID\":12100,\"DateArrival\":\"2032-05-01\",\"DateDeparture\":\"2032-05-04\",\"ReservationStatusID\":1}"));
            Assert.True(Seed.Exists("SELECT COUNT(*) FROM SdReservations WHERE ReservationID = 12130 AND ContactID = 12151"));
            Assert.Equal("false", mHost.Post("RemoveContactFromReservation?pContactID=12150&pActiveUserID=-1", "{\"ReservationID\":12130,\"ContactID\":12151}"));
        }
    }
}
