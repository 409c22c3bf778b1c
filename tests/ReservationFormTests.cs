/*
 * Tests the reservation form endpoints over HTTP against a base the constructor rebuilds before
 * each test: a room type with three rooms, 12100 to 12102, two contacts, and reservation 12130.
 * Reservation 12130 is on room 12100 from 1 to 4 May 2032, and both contacts are its guests. xUnit
 * makes a new instance for every test, so every test starts from that base. The constructor first
 * deletes the rows earlier tests created under ids the server chose. Rooms asks the copy room list
 * which rooms are free, and several tests use it to see whether a block, a no-show or temporary
 * storage holds or frees a room. Later tests borrow seed helpers from RatesTests and
 * SupportToolsTests, each with its own id range.
 */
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
            // Copies get ids the server assigns, outside the range Rows.Clear covers, so they are
            // found through their group or contact instead.
            Seed.Sql("DELETE FROM SdReservations WHERE Group_ReservationID = 12130 OR ContactID = 12150");
            // A saved block is stored as a reservation with status 6 on the blocked room, as
            // BlockedRoomsBlockChangeAndRemove reads it, so leftover blocks are removed by room
            // and status.
            Seed.Sql("DELETE FROM SdReservations WHERE ProductID BETWEEN 12100 AND 12199 AND ReservationStatusID = 6");
            // Contacts saved by ContactSavedFoundAndRemoved get new ids, so they are matched by
            // their last name prefix.
            Seed.Sql("DELETE FROM SdContacts WHERE LastName LIKE 'Vandermeer%'");
            Rows.Clear(12100, 12199, "SdReservations.ReservationID", "SdTransactions.TransactionID", "SdlProducts.ProductID", "SdlProductTypes.ProductTypeID", "SdContacts.ContactID",
                "SxReservationContacts.ReservationID");
            Rows.Insert("SdlProductTypes", "ProductTypeID, ProductTypeType, Name", Rows.V(12100, 0, "Suite12100"));
            Rows.Insert("SdlProducts", "ProductID, ProductTypeID, Name, IsActive", Rows.V(12100, 12100, "S1", true), Rows.V(12101, 12100, "S2", true), Rows.V(12102, 12100, "S3", true));
            Rows.Insert("SdContacts", "ContactID, FirstName, LastName", Rows.V(12150, "Zebediah", "Quill"), Rows.V(12151, "Ada", "Quill"));
            // Room 12100, 1 to 4 May 2032, status 1, contact 12150 and channel 84. The online list
            // shows channel 84 as Booking.com, and the no-show report is sent only for that
            // channel.
            Rows.Insert("SdReservations", "ReservationID, ProductID, DateArrival, DateDepart, ReservationStatusID, ContactID, ChannelID, DateCreated",
                Rows.V(12130, 12100, new DateTime(2032, 5, 1), new DateTime(2032, 5, 4), 1, 12150, 84, new DateTime(2032, 4, 1)));
            // Both links matter later: a copy must take 12151 along, and removing 12150 hands the
            // main contact to 12151.
            Rows.Insert("SxReservationContacts", "ReservationID, ContactID", Rows.V(12130, 12150), Rows.V(12130, 12151));
        }

        /// <summary>
        /// Asks for the free rooms of type 12100 between two dates and returns their ProductIDs.
        /// The assertions compare the arrays in order, so they expect the rooms sorted by
        /// ProductID.
        /// </summary>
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
            // A stay from 3 to 5 May shares the night of the 3rd with 12130's stay on 12100, so
            // 12100 is left out.
            Assert.Equal(new[] { 12101, 12102 }, Rooms("2032-05-03", "2032-05-05"));
            // Blocks 12101 for 2 June alone, with DateFrom equal to DateTo.
            Assert.Equal("true", mHost.Post("SaveBlockedRooms?pCurrentApp=0&pActiveUserID=-1", "[{\"ProductID\":12101,\"DateFrom\":\"2032-06-02\",\"DateTo\":\"2032-06-02\"}]"));
            // The stay from 1 to 3 June covers the night of the 2nd, so 12101 drops out. A stay
            // from 3 to 4 June begins the day after the block and gets all three rooms.
            Assert.Equal(new[] { 12100, 12102 }, Rooms("2032-06-01", "2032-06-03"));
            Assert.Equal(new[] { 12100, 12101, 12102 }, Rooms("2032-06-03", "2032-06-04"));
            // The forecast counts the block among the day's out-of-service rooms.
            Assert.Equal("1", (string)JObject.Parse(mHost.Get("GenerateHistoryAndForecastReport?pStartDate=2032-06-02&pEndDate=2032-06-02"))["Sections"][1]["Rows"][0]["Cells"][2]["Text"]);
            // The block's id is read straight from the database as the status 6 reservation on
            // 12101. It is then wrapped as a one-item JSON list for the change and remove calls.
            string lBlock = "[{\"BlockedRoomID\":" + BelraBex.SdlCache.Scalar("SELECT ReservationID FROM SdReservations WHERE ProductID = 12101 AND ReservationStatusID = 6") + "}]";
            // Once the block moves to 1 to 5 July, June is free again. A stay from 5 to 6 July
            // still misses 12101, so the DateTo day counts as blocked, as the single day did
            // before.
            Assert.Equal("true", mHost.Post("ChangeBlockedRoomsDates?pFromDate=2032-07-01&pToDate=2032-07-05&pActiveUserID=-1", lBlock));
            Assert.Equal(new[] { 12100, 12101, 12102 }, Rooms("2032-06-01", "2032-06-03"));
            Assert.Equal(new[] { 12100, 12102 }, Rooms("2032-07-05", "2032-07-06"));
            // After the block is removed, the same July stay is offered all three rooms.
            Assert.Equal("true", mHost.Post("RemoveBlockedRooms?pActiveUserID=-1", lBlock));
            Assert.Equal(new[] { 12100, 12101, 12102 }, Rooms("2032-07-05", "2032-07-06"));
        }

        // J18: a reservation copied onto free dates joins its group with its guests; a copy onto
        // a room taken for the dates is refused.
        [Fact]
        public void ReservationCopiedOntoOtherDates()
        {
            // Copies 12130 onto room 12101 for 1 to 3 June and adds the copy to 12130's group. The
            // reply carries Result and the new reservation's ID.
            JObject lCopy = JObject.Parse(mHost.Post("CopyReservation?pArrivalDate=2032-06-01&pDepartureDate=2032-06-03&pProdID=12101&pAddResToGroup=true&pActiveUserID=-1", "{\"ReservationID\":12130}"));
            Assert.True((bool)lCopy["Result"]);
            // The copy keeps contact 12150 and status 1, gets 12130 as its group head, and is
            // active and not tentative.
            Assert.True(Seed.Exists("SELECT COUNT(*) FROM SdReservations WHERE ReservationID = " + (int)lCopy["ID"] +
                " AND ProductID = 12101 AND DateArrival = '2032-06-01' AND Group_ReservationID = 12130 AND ContactID = 12150 AND ReservationStatusID = 1 AND IsActive = 1 AND IsTentative = 0"));
            // The second guest's link goes with the copy as well.
            Assert.True(Seed.Exists("SELECT COUNT(*) FROM SxReservationContacts WHERE ReservationID = " + (int)lCopy["ID"] + " AND ContactID = 12151"));
            // 12133 is another member of group 12130 with no contact.
            // ReservationMoveContactDetails then returns each member with Moved and GuestName.
            Rows.Insert("SdReservations", "ReservationID, DateArrival, DateDepart, Group_ReservationID", Rows.V(12133, new DateTime(2032, 5, 1), new DateTime(2032, 5, 4), 12130));
            // 12133, inserted without a contact, comes back as moved with the head's guest name.
            // The copy already has contact 12150 and is not moved. The sort fixes the order the
            // arrays are compared in.
            Assert.Equal(new[] { (int)lCopy["ID"] + " False Zebediah Quill", "12133 True Zebediah Quill" },
                JArray.Parse(mHost.Post("ReservationMoveContactDetails?pActiveUserID=-1", "{\"ReservationID\":12130}")).Select(r => (int)r["ReservationID"] + " " + r["Moved"] + " " + r["GuestName"]).OrderBy(l => l.Length).ThenBy(l => l));
            // A copy onto 12100 from 3 to 5 May overlaps 12130's own stay on that room, so Result
            // is false.
            Assert.False((bool)JObject.Parse(mHost.Post("CopyReservation?pArrivalDate=2032-05-03&pDepartureDate=2032-05-05&pProdID=12100&pAddResToGroup=false&pActiveUserID=-1", "{\"ReservationID\":12130}"))["Result"]);
        }

        // J18, J22: the venue's count takes in a copy of an overnight stay and a block, as it does the other overnight stays.
        [Fact]
        public void CopyAndBlockCountedByTheVenue()
        {
            // Makes 12130 a 24-hour stay at venue 1, so the copy made below falls in the same
            // venue count.
            Seed.Sql("UPDATE SdReservations SET Is24Hours = 1, VenueID = 1 WHERE ReservationID = 12130");
            // Sums the counts the endpoint returns for each product for the night of 2 to 3 May,
            // with no times given.
            Func<int> lCount = () => JArray.Parse(mHost.Get("CountReservationsOnAllProducts?pDateArrival=2032-05-02&pDateDeparture=2032-05-03&pStartTime=&pEndTime=&pIgnoreResID=-1")).Sum(c => (int)c);
            // Rows other tests leave may already fall on these dates, so only the change from this
            // baseline is checked.
            int lBefore = lCount();
            Assert.True((bool)JObject.Parse(mHost.Post("CopyReservation?pArrivalDate=2032-05-01&pDepartureDate=2032-05-04&pProdID=12101&pAddResToGroup=false&pActiveUserID=-1", "{\"ReservationID\":12130}"))["Result"]);
            Assert.Equal("true", mHost.Post("SaveBlockedRooms?pCurrentApp=0&pActiveUserID=-1", "[{\"ProductID\":12102,\"DateFrom\":\"2032-05-02\",\"DateTo\":\"2032-05-02\"}]"));
            // The increase is two: one for the copy on 12101 from 1 to 4 May and one for the block
            // on 12102 on 2 May.
            Assert.Equal(lBefore + 2, lCount());

            // A day stay from 08:00 to 10:00 is counted in a window of times that it overlaps, not in one after it.
            Rows.Insert("SdReservations", "ReservationID, ProductID, DateArrival, DateDepart, StartTime, EndTime, Is24Hours, VenueID, IsActive, NoShow",
                Rows.V(12134, 12101, new DateTime(2032, 5, 20), new DateTime(2032, 5, 20), "08:00", "10:00", false, 1, true, false));
            // Both windows are on 20 May, so only the times differ. The window from 09:00 to 09:30
            // lies inside 12134's 08:00 to 10:00 and counts it; the window from 11:00 to 12:00
            // does not.
            Func<string, int> lDay = pTimes => JArray.Parse(mHost.Get("CountReservationsOnAllProducts?pDateArrival=2032-05-20&pDateDeparture=2032-05-20" + pTimes + "&pIgnoreResID=-1")).Sum(c => (int)c);
            Assert.Equal(lDay("&pStartTime=11:00&pEndTime=12:00") + 1, lDay("&pStartTime=09:00&pEndTime=09:30"));
        }

        // J20: the Booking.com no-show report goes to the channel service only for a Booking.com
        // reservation within three days after arrival; a no-show taken out of its group gets its
        // charges back from the group's folio.
        [Fact]
        public void NoShowHandling()
        {
            // Builds a report for 12130 on the given channel, arriving pDaysAgo days before today
            // and departing two days after today. The dates come from DateTime.Today because the
            // window is measured from the current day.
            Func<int, int, string> lReport = (pChannel, pDaysAgo) => mHost.Post("NoShowUploadBookingComReports?pActiveUserID=-1", "{\"ReservationID\":12130,\"ChannelID\":" + pChannel +
                ",\"DateArrival\":\"" + DateTime.Today.AddDays(-pDaysAgo).ToString("yyyy-MM-dd") + "\",\"DateDeparture\":\"" + DateTime.Today.AddDays(2).ToString("yyyy-MM-dd") +
                "\",\"AccommodationTotal\":900,\"WebResNumber\":\"BDC12130\",\"VenueID\":1}");
            // Channel 84 one day after arrival is sent. Channel 1 is refused, and so is channel 84
            // three days after arrival, which already falls outside the window.
            Assert.Equal(new[] { "true", "false", "false" }, new[] { lReport(84, 1), lReport(1, 1), lReport(84, 3) });

            // 12131 is a member of group 12130 with ChargeMaster set. Transaction 12100 sits on
            // 12130's folio and was transferred there from 12131.
            Rows.Insert("SdReservations", "ReservationID, DateArrival, DateDepart, ReservationStatusID, Group_ReservationID, ChargeMaster", Rows.V(12131, new DateTime(2032, 5, 1), new DateTime(2032, 5, 4), 1, 12130, true));
            Rows.Insert("SdTransactions", "TransactionID, ReservationID, TransferedFrom_ReservationID, Amount", Rows.V(12100, 12130, 12131, 300m));
            // Removing 12131 from the group marks it as a no-show and clears its group.
            // Transaction 12100 then moves back onto 12131, with TransferedFrom_ReservationID set
            // to 12131.
            Assert.True((bool)JObject.Parse(mHost.Post("NoShowRemoveFromGroup?pActiveUserID=-1", "{\"ReservationID\":12131}"))["Result"]);
            Assert.True(Seed.Exists("SELECT COUNT(*) FROM SdReservations WHERE ReservationID = 12131 AND NoShow = 1 AND Group_ReservationID IS NULL"));
            Assert.True(Seed.Exists("SELECT COUNT(*) FROM SdTransactions WHERE TransactionID = 12100 AND ReservationID = 12131 AND TransferedFrom_ReservationID = 12131"));
            // Marking the group head 12130 as a no-show frees its room, so 12100 is offered for 3
            // to 5 May again.
            Assert.True((bool)JObject.Parse(mHost.Post("NoShowGroupResult?pActiveUserID=-1", "{\"ReservationID\":12130}"))["Result"]);
            Assert.Contains(12100, Rooms("2032-05-03", "2032-05-05"));
        }

        // J19: the search finds the reservation by part of a guest's name until it goes to
        // temporary storage (a checked-in one stays out); the online list shows it by channel.
        [Fact]
        public void SearchTempStorageAndOnlineList()
        {
            // 12132 has status 2 and the same contact. It is the one the move to temporary storage
            // leaves in place below.
            Rows.Insert("SdReservations", "ReservationID, DateArrival, DateDepart, ReservationStatusID, ContactID", Rows.V(12132, new DateTime(2032, 5, 1), new DateTime(2032, 5, 4), 2, 12150));
            // The name is a lowercase piece of the first name, so the search matches
            // case-insensitively and on part of the name.
            Func<int[]> lFound = () => JArray.Parse(mHost.Post("SearchFilter", "{\"GuestName\":\"zebed\",\"DateFrom\":\"2032-05-01\",\"DateTo\":\"2032-05-31\"}")).Select(r => (int)r["ReservationID"]).ToArray();
            Assert.Equal(new[] { 12130, 12132 }, lFound());
            // Single also checks that only 12130 is listed for arrival on 1 May across all
            // channels; 12132 has no ChannelID and does not appear.
            JToken lOnline = JArray.Parse(mHost.Post("LoadOnlineReservations", "{\"DateFrom\":\"2032-05-01\",\"DateTo\":\"2032-05-01\",\"ByArrivalDate\":true,\"ChannelID\":-1}")).Single();
            Assert.Equal("12130 Booking.com Zebediah Quill", (int)lOnline["ReservationID"] + " " + lOnline["ChannelName"] + " " + lOnline["GuestName"]);
            // Both ids are sent, but ID reports 1 moved. Afterwards 12130 no longer turns up in
            // the search, 12132 still does, and 12130's room 12100 is free for 3 to 5 May.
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
            // With no ContactID, SaveContact creates a contact and returns its new id as plain
            // text. pResID ties the change log to 12130, as the activity check below shows.
            int lID = int.Parse(mHost.Post("SaveContact?pResID=12130&pActiveUserID=-1", "{\"FirstName\":\"Ulrika\",\"LastName\":\"Vandermeer12\",\"EmailAddress\":\"u@example.com\"}"));
            Func<string, bool, int[]> lSearch = (pLast, pExact) => JArray.Parse(mHost.Post("SearchContact?pMatchExact=" + pExact, "{\"LastName\":\"" + pLast + "\"}")).Select(c => (int)c["ContactID"]).ToArray();
            // The exact search ignores case but needs the whole name: "Vandermeer" does not find
            // "Vandermeer12", while the inexact search matches a piece from the middle.
            Assert.Equal(new[] { lID }, lSearch("vandermeer12", true));
            Assert.Empty(lSearch("Vandermeer", true));
            Assert.Equal(new[] { lID }, lSearch("ndermee", false));
            // Saving with the ContactID updates the same contact and returns its id. The first
            // name change is logged as an activity on reservation 12130.
            Assert.Equal(lID.ToString(), mHost.Post("SaveContact?pResID=12130&pActiveUserID=-1", "{\"ContactID\":" + lID + ",\"FirstName\":\"Ulla\",\"LastName\":\"Vandermeer12\"}"));
            Assert.Contains(JArray.Parse(mHost.Post("ActivitiesLoadWeb?pCategoryID=-1&pUserID=-1", "[{\"ReferenceID\":12130}]")), a => ((string)a["Description"]).Contains("'Ulrika' to 'Ulla'"));
            // ContactSearchSave creates a contact with no reservation and returns a positive id.
            Assert.True(int.Parse(mHost.Post("ContactSearchSave", "{\"FirstName\":\"Otto\",\"LastName\":\"Vandermeer13\"}")) > 0);
            Assert.Single(lSearch("Vandermeer13", true));

            // Venue 1 is shared with every other test, so the finally block restores its settings
            // even when an assertion fails.
            Seed.Sql("UPDATE SdVenues SET EnforceEmail = 1, EnforceTelNo = 1 WHERE VenueID = 1");
            try
            {
                // With a home number but no e-mail, the message names the e-mail field. With both,
                // the reply is an empty JSON string, so the home number meets the phone rule even
                // though the work number is empty.
                Assert.Contains("E-mail address", mHost.Post("CheckEnforcedFieldsText", "{\"FirstName\":\"Ulla\",\"TelNumberHome\":\"011 555 0100\"}"));
                Assert.Equal("\"\"", mHost.Post("CheckEnforcedFieldsText", "{\"FirstName\":\"Ulla\",\"EmailAddress\":\"u@example.com\",\"TelNumberWork\":\"\",\"TelNumberHome\":\"011 555 0100\"}"));
            }
            finally
            {
                Seed.Sql("UPDATE SdVenues SET EnforceEmail = 0, EnforceTelNo = 0 WHERE VenueID = 1");
            }

            // Removing the main contact 12150 hands that role to the other guest, 12151.
            Assert.Equal("true", mHost.Post("RemoveContactFromReservation?pContactID=12150&pActiveUserID=-1", "{\"ReservationID\":12130,\"ContactID\":12150,\"ProductID\":12100,\"DateArrival\":\"2032-05-01\",\"DateDeparture\":\"2032-05-04\",\"ReservationStatusID\":1}"));
            Assert.True(Seed.Exists("SELECT COUNT(*) FROM SdReservations WHERE ReservationID = 12130 AND ContactID = 12151"));
            // Removing 12151, now the main contact, is refused.
            Assert.Equal("false", mHost.Post("RemoveContactFromReservation?pContactID=12150&pActiveUserID=-1", "{\"ReservationID\":12130,\"ContactID\":12151}"));
        }

        // J18: the reservation form's lookups hold the active rows only, with the room's status and the user's name.
        [Fact]
        public void ReservationFormDataListsActiveLookupsOnly()
        {
            // Sets up the 13000-range rows, among them product 13000, which the form data is
            // loaded for below.
            RatesTests.SetUpRows();
            // Each of these three lookups gets an active and an inactive row, and the form data
            // must hold only the active one.
            Rows.Insert("SdlMarketCategories", "MarketCategoryID, Name, IsActive", Rows.V(13000, "Leisure13000", true), Rows.V(13001, "Old13001", false));
            Rows.Insert("SdlReservationReasons", "ReservationReasonID, Description, IsActive", Rows.V(13000, "Wedding13000", true), Rows.V(13001, "Gone13001", false));
            Rows.Insert("SdlReservationText3s", "ReservationText3ID, Name, IsActive", Rows.V(13000, "Text13000", true), Rows.V(13001, "Text13001", false));
            Rows.Insert("SdlReferals", "ReferalID, Name", Rows.V(13000, "Friend13000"));
            Rows.Insert("SdlTitles", "TitleID, Name", Rows.V(13000, "Dr13000"));
            Rows.Insert("GarletorContactText1s", "ContactText1ID, Name", Rows.V(13000, "VIP13000"));
            Rows.Insert("GarletorContactText2s", "ContactText2ID, Name", Rows.V(13000, "Vegan13000"));
            Rows.Insert("SdlProductStatuses", "ProductStatusID, Name, BackColor, ForeColor", Rows.V(13000, "Dirty13000", 0, 0));
            Seed.Sql("UPDATE SdlProducts SET ProductStatusID = 13000 WHERE ProductID = 13000");
            Rows.Insert("SdUsers", "UserID, Username, Firstname, Lastname, IsActive", Rows.V(13000, "fd", "Fran", "Desk", true));

            JObject lData = JObject.Parse(mHost.Get("LoadResFormData?pProductID=13000&pResUserID=13000"));
            // Keeps ids of 13000 and above, so lookup rows outside this test's range do not affect
            // the comparisons.
            Func<string, int[]> lIDs = k => lData[k].Select(i => (int)i["ID"]).Where(i => i >= 13000).ToArray();
            Assert.Equal(new[] { 13000 }, lIDs("MarketCategories"));
            Assert.Equal(new[] { 13000 }, lIDs("Reasons"));
            Assert.Equal(new[] { 13000 }, lIDs("Text3s"));
            // These lookups have no IsActive column. Their rows are found by ID, with the name in
            // Text, and the titles sit under the key LookupTitles.
            Assert.Equal(new[] { "Friend13000", "Dr13000", "VIP13000", "Vegan13000" }, new[] { "Referals", "LookupTitles", "Text1s", "Text2s" }.Select(k => (string)lData[k].Single(i => (int)i["ID"] == 13000)["Text"]));
            // RoomStatus is the status set on product 13000 above, and ServerName is the first and
            // last name of user 13000, passed as pResUserID.
            Assert.Equal(13000, (int)lData["RoomStatus"]["ProductStatusID"]);
            Assert.Equal("Fran Desk", (string)lData["ServerName"]);
            // With pActiveOnly=false, the inactive category is included too.
            Assert.Equal(new[] { 13000, 13001 }, JArray.Parse(mHost.Get("GetAllMarketCategories?pActiveOnly=false")).Select(i => (int)i["ID"]).Where(i => i >= 13000));
        }

        // J18, J24: guest names of a reservation and a quote, the reservation's room, and the rooms a stay may be split over.
        [Fact]
        public void GuestNamesRoomsAndSplitRooms()
        {
            RatesTests.SetUpRows();
            RatesTests.Reservation(13000, 13000, new DateTime(2033, 6, 1), new DateTime(2033, 6, 4));
            RatesTests.Reservation(13001, 13001, new DateTime(2033, 6, 3), new DateTime(2033, 6, 5));
            Rows.Insert("SdAccounts", "AccountID, Name, SpecialAutoDisplay", Rows.V(13000, "Acme13000", true));
            // Quote 13000 has a contact, while quote 13001 has only an account. The second quote's
            // display name is therefore the account's name.
            Rows.Insert("SdQuotes", "QuoteID, ContactID, OtherAccID", Rows.V(13000, 13000, null), Rows.V(13001, null, 13000));
            // The names come back as JSON strings, hence the quotes. Contact 13000, Gina Guest,
            // comes from the RatesTests rows.
            Assert.Equal("\"Gina Guest\"", mHost.Get("GetGuestName?pResID=13000"));
            Assert.Equal("\"Gina Guest\"", mHost.Get("GetContactNameSurname?pContactID=13000"));
            Assert.Equal(new[] { "\"Gina Guest\"", "\"Acme13000\"" }, new[] { mHost.Get("GetGuestDisplayName?pQuoteID=13000"), mHost.Get("GetGuestDisplayName?pQuoteID=13001") });
            Assert.Equal("true", mHost.Get("GetSpecialAutoDisplay?pAccountID=13000"));
            Assert.Equal("13001", mHost.Get("GetReservationProductID?pResID=13001"));
            // A reservation that does not exist gives -1.
            Assert.Equal("-1", mHost.Get("GetReservationProductID?pResID=13999"));
            // Lists the rooms the stay could be split over for 4 to 6 June, as name and
            // availability in the order shown. One suite is free and one is held for those dates.
            Assert.Equal(new[] { "Suite A True", "Suite B False" },
                JArray.Parse(mHost.Get("GetSplitRoomsList?pProductID=13000&pDateArrival=" + RatesTests.D(6, 4) + "&pDateDeparture=" + RatesTests.D(6, 6))).Select(r => (string)r["Name"] + " " + (bool)r["IsAvailable"]));
        }

        // J18: a room that only a no-show or a reservation in temporary storage holds is free to split onto, as the copy's room list has it.
        [Fact]
        public void SplitRoomsFreeUnderANoShowOrTempStorage()
        {
            RatesTests.SetUpRows();
            RatesTests.Reservation(13002, 13000, new DateTime(2033, 6, 10), new DateTime(2033, 6, 12));
            RatesTests.Reservation(13003, 13001, new DateTime(2033, 6, 10), new DateTime(2033, 6, 12));
            // Both suites are held from 10 to 12 June. The no-show on 13002 and the move of 13003
            // to temporary storage each free one, so both are shown as available.
            Assert.True((bool)JObject.Parse(mHost.Post("NoShowGroupResult?pActiveUserID=-1", "{\"ReservationID\":13002}"))["Result"]);
            Assert.True((bool)JObject.Parse(mHost.Post("MoveReservationToTempStorage?pActiveUserID=-1", "[13003]"))["Result"]);
            Assert.Equal(new[] { "Suite A True", "Suite B True" },
                JArray.Parse(mHost.Get("GetSplitRoomsList?pProductID=13000&pDateArrival=" + RatesTests.D(6, 10) + "&pDateDeparture=" + RatesTests.D(6, 12))).Select(r => (string)r["Name"] + " " + (bool)r["IsAvailable"]));
        }

        // J19, J20: cancelled and restored reservations, arrivals ready for check-in, departures and no-shows.
        [Fact]
        public void ReservationLists()
        {
            SupportToolsTests.SetUpRows();
            // 14030 (status 5) and 14031 (status 1) both run from 1 to 3 April 2034. 14032 (status
            // 2) departs on 1 April and carries a 40 charge.
            Rows.Insert("SdReservations", "ReservationID, ReservationStatusID, DateArrival, DateDepart, Adults", Rows.V(14030, 5, SupportToolsTests.Day(4, 1), SupportToolsTests.Day(4, 3), 1),
                Rows.V(14031, 1, SupportToolsTests.Day(4, 1), SupportToolsTests.Day(4, 3), 1), Rows.V(14032, 2, SupportToolsTests.Day(3, 30), SupportToolsTests.Day(4, 1), 1));
            SupportToolsTests.Trans(14030, 14032, null, null, null, 40m, SupportToolsTests.Day(3, 30));
            // Links the cancelled 14030 to 14031 as its restored reservation, and the cancelled
            // list then shows RestoredID 14031.
            Assert.Equal("true", mHost.Get("UpdateRestoredID?pResID=14030&pRestoredID=14031"));
            Assert.Equal(14031, (int)JArray.Parse(mHost.Get("GetCancelledReservationStruct?pFutureChecked=false")).Single(r => (int)r["ReservationID"] == 14030)["RestoredID"]);
            // Only 14031 is ready for arrival on 1 April. Asking to check all guests empties the
            // list for these rows, which have no contacts.
            Assert.Equal(new[] { 14031 }, JArray.Parse(mHost.Get("loadReadyForCheckInReservations?pArrivalDate=2034-04-01&pCheckAllGuests=false")).Select(r => (int)r["ReservationID"]));
            Assert.Empty(JArray.Parse(mHost.Get("loadReadyForCheckInReservations?pArrivalDate=2034-04-01&pCheckAllGuests=true")));
            // 14032 alone departs on 1 April, and its balance is the 40 charge.
            Assert.Equal(40m, (decimal)JArray.Parse(mHost.Get("loadReadyForCheckOutReservations?pDepartureDate=2034-04-01")).Single()["Balance"]);
            // 14031, still at status 1 on its arrival day, is listed as a no-show.
            Assert.Equal(new[] { 14031 }, JArray.Parse(mHost.Get("LoadNoShowReservations?pByArrivalDate=true&pByBalance=false&pArrivalDate=2034-04-01")).Select(r => (int)r["ReservationID"]));
        }

        // J24: birthdays and anniversaries in a range over the year's end, whatever the year of the date kept.
        [Fact]
        public void BirthdaysAndAnniversariesInTheRange()
        {
            SupportToolsTests.SetUpRows();
            // The stored dates carry different years, and the range runs across the new year, from
            // 20 December 2034 to 10 January 2035.
            Rows.Insert("SdContacts", "ContactID, FirstName, LastName, Birthday, Anniversary", Rows.V(14080, "Ann", "Jan14080", new DateTime(1980, 1, 2), new DateTime(2001, 6, 1)),
                Rows.V(14081, "Bob", "Dec14081", new DateTime(1975, 12, 30), null), Rows.V(14082, "Cy", "Mar14082", new DateTime(1990, 3, 1), new DateTime(2010, 12, 31)));
            // Bob's 30 December comes before Ann's 2 January, so the order follows the days within
            // the range and not the stored years. Cy's 1 March falls outside the range.
            Assert.Equal(new[] { "Bob Dec14081", "Ann Jan14080" }, JArray.Parse(mHost.Get("GetBirthdays?pStartDate=2034-12-20&pEndDate=2035-01-10")).Select(c => (string)c["Name"]).Where(n => n.Contains("140")));
            // Only Cy's 31 December is in range. Ann's anniversary is in June, and Bob has none.
            Assert.Equal(new[] { "Cy Mar14082" }, JArray.Parse(mHost.Get("GetAnniversaries?pStartDate=2034-12-20&pEndDate=2035-01-10")).Select(c => (string)c["Name"]).Where(n => n.Contains("140")));
        }
    }
}
