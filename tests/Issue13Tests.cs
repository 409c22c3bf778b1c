using System;
using System.Linq;
using Newtonsoft.Json.Linq;
using Xunit;

namespace Tests
{
    /// <summary>
    /// The actions of WEBController.3.cs over HTTP on rows in the 13000 range, dated 2033.
    /// </summary>
    [Collection("WebHost")]
    public class Issue13Tests
    {
        readonly WebHostProcess mHost;

        public Issue13Tests(WebHostFixture pFixture)
        {
            mHost = pFixture.Host;
            Rows.Clear(13000, 13999, "SdlRateNames.RateNameID", "SdlMonthRates.RateNameID", "SdlLinkedRateRules.RuleID", "SxAccountRates.RateNameID", "SdOverrideRates.ReservationID",
                "SdlProductTypes.ProductTypeID", "SdlProducts.ProductID", "SdlProductStatuses.ProductStatusID", "SdReservations.ReservationID", "SdContacts.ContactID", "SdAccounts.AccountID",
                "SdUsers.UserID", "SxUserPermissions.UserID", "SdlMarketCategories.MarketCategoryID", "SdlReservationReasons.ReservationReasonID", "SdlReservationText3s.ReservationText3ID",
                "SdlReferals.ReferalID", "SdlTitles.TitleID", "GarletorContactText1s.ContactText1ID", "GarletorContactText2s.ContactText2ID", "SdQuotes.QuoteID",
                "SdlTaxes.TaxID", "SdlProductTypeTaxes.ProductTypeID", "SxReservationTaxes.ReservationID", "SdlEmployeeGroups.EmployeeGroupID", "SxEmployeeGroupUsers.EmployeeGroupID",
                "SdNotes.NoteID", "SdBudgets.BudgetID", "SdlGLCodes.ProductID", "SdlPastelMappings.ProductID", "SdInvoices.InvoiceID", "SxInvoiceTransaction.InvoiceID",
                "SdTransactions.TransactionID", "SdGuestOnlineAccounts.ReservationID", "SdSurveys.SurveyID", "SdSurveyAnswers.SurveyID", "SdSalesRecon.SalesReconID", "SdlSubCategories.SubCategoryID");
            Rows.Insert("SdlProductTypes", "ProductTypeID, Name, ProductTypeType, IsActive", Rows.V(13000, "Suites13000", 0, true), Rows.V(13001, "Bar13001", 1, true));
            Rows.Insert("SdlProducts", "ProductID, ProductTypeID, Name, IsActive, StockItem", Rows.V(13000, 13000, "Suite A", true, false), Rows.V(13001, 13000, "Suite B", true, false), Rows.V(13002, 13001, "Beer", true, true));
            Rows.Insert("SdContacts", "ContactID, FirstName, LastName, EmailAddress", Rows.V(13000, "Gina", "Guest", "gina@example.test"));
        }

        static string D(int pMonth, int pDay)
        {
            return new DateTime(2033, pMonth, pDay).ToString("yyyy-MM-dd");
        }

        static void Reservation(int pID, int pProductID, DateTime pArrive, DateTime pDepart, object pGroupID = null, bool pConference = false)
        {
            Rows.Insert("SdReservations", "ReservationID, ProductID, ContactID, DateArrival, DateDepart, Group_ReservationID, IsConference, GroupName",
                Rows.V(pID, pProductID, 13000, pArrive, pDepart, pGroupID, pConference, "Group" + pID));
        }

        // J29: a month's rates copied into another month read back there, and the calendar shows the month filled.
        [Fact]
        public void MonthRatesCopiedFromAnotherMonthReadBack()
        {
            Rows.Insert("SdlRateNames", "RateNameID, Name, IsActive, IsMonthRate", Rows.V(13000, "Rack13000", true, true));
            Rows.Insert("SdlMonthRates", "MonthRateID, RateNameID, ProductTypeID, RateMonth, RateYear, InvoiceDescription", Rows.V(13000, 13000, 13000, 1, 2033, "Suite night"));
            Assert.Contains(13000, JObject.Parse(mHost.Get("LoadMonthRates?pRateNameID=13000&pMonth=2&pYear=2033"))["mRateVals"].Select(r => (int)r["mProductTypeID"]));
            Assert.True((bool)JObject.Parse(mHost.Get("CopyFromOtherMonth?pRatesDate=" + D(2, 1) + "&pFromDate=" + D(1, 1) + "&pRetainPattern=true&pRateNameID=13000&pIsAccom=true&pActiveUserID=1"))["Result"]);

            JToken lRow = JObject.Parse(mHost.Get("LoadMonthRates?pRateNameID=13000&pMonth=2&pYear=2033"))["mRateVals"].Single();
            Assert.Equal(new object[] { 13000, "Suite night", 2 }, new object[] { (int)lRow["mProductTypeID"], (string)lRow["mInvoiceDescription"], (int)lRow["mMonth"] });
            Assert.Equal(new[] { 1, 2 }, JArray.Parse(mHost.Get("CheckYearForMonthRates?pRateNameID=13000&pYear=2033")).Where(m => (bool)m["HasRates"]).Select(m => (int)m["Month"]));
            Assert.False((bool)JObject.Parse(mHost.Get("CopyFromOtherMonth?pRatesDate=" + D(4, 1) + "&pFromDate=" + D(3, 1) + "&pRetainPattern=false&pRateNameID=13000&pIsAccom=true&pActiveUserID=1"))["Result"]);

            Assert.Equal("true", mHost.Get("RemoveMonthRate?pProductID=-1&pProductTypeID=13000&pRateNameID=13000&pActiveUserID=1"));
            Assert.Empty(JArray.Parse(mHost.Get("CheckYearForMonthRates?pRateNameID=13000&pYear=2033")).Where(m => (bool)m["HasRates"]));
        }

        // J29: a linked rate shows its rule in the rates list until unlinked; an inactive rate is left out unless deleted ones are asked for.
        [Fact]
        public void RatesListShowsLinkedRulesAndActiveRatesOnly()
        {
            Rows.Insert("SdlRateNames", "RateNameID, Name, IsActive, Linked_RuleID, IsProductRate", Rows.V(13000, "Rack13000", true, null, false), Rows.V(13001, "Promo13001", true, 13000, false),
                Rows.V(13002, "Old13002", false, null, false), Rows.V(13003, "Spa13003", true, null, true));
            Rows.Insert("SdlLinkedRateRules", "RuleID, Linked_RateNameID, IsPercentage, IsIncrease, RuleValue", Rows.V(13000, 13000, true, false, 10m), Rows.V(13001, 13000, false, true, 50m));
            Assert.Equal("\"Rack13000 - 10%\"", mHost.Get("GetRuleDisplayString?pRuleID=13000"));
            Assert.Equal("\"Rack13000 + 50.00\"", mHost.Get("GetRuleDisplayString?pRuleID=13001"));

            JArray lRates = JArray.Parse(mHost.Get("LoadRoomRatesList?pViewDeleted=false"));
            Assert.Equal(new[] { "Promo13001 Rack13000 - 10%", "Rack13000 " }, lRates.Where(r => (int)r["RateNameID"] >= 13000).Select(r => (string)r["Name"] + " " + (string)r["LinkedRule"]).OrderBy(s => s));
            Assert.Contains(13002, JArray.Parse(mHost.Get("LoadRoomRatesList?pViewDeleted=true")).Select(r => (int)r["RateNameID"]));
            Assert.Equal(new[] { 13003 }, JArray.Parse(mHost.Get("LoadProductsRatesList?pViewDeleted=false")).Select(r => (int)r["RateNameID"]).Where(i => i >= 13000));

            Assert.True((bool)JObject.Parse(mHost.Get("ChangeRateIsActive?pRateNameID=13000&pIsActive=false"))["Result"]);
            Assert.DoesNotContain(13000, JArray.Parse(mHost.Get("LoadRoomRatesList?pViewDeleted=false")).Select(r => (int)r["RateNameID"]));
            Assert.Equal("true", mHost.Get("UnLinkRate?pRateNameID=13001"));
            Assert.Equal(-1, (int)JArray.Parse(mHost.Get("LoadRoomRatesList?pViewDeleted=false")).Single(r => (int)r["RateNameID"] == 13001)["LinkedRuleID"]);
        }

        // J29: the accounts a rate is given to, and a stay's nightly rates with the amount put in place of one night's.
        [Fact]
        public void AccountAndOverrideRates()
        {
            Rows.Insert("SdAccounts", "AccountID, Name", Rows.V(13000, "Acme13000"));
            Rows.Insert("SxAccountRates", "AccountID, RateNameID", Rows.V(13000, 13000));
            Assert.Equal("true", mHost.Get("RateOnAccount?pAccID=13000&pRateNameID=13000"));
            Assert.Equal("false", mHost.Get("RateOnAccount?pAccID=13000&pRateNameID=13001"));
            Assert.Equal("Acme13000", (string)JArray.Parse(mHost.Get("GetAccountRatesList?pRateNameID=13000")).Single()["AccountName"]);

            Rows.Insert("SdlMonthRates", "MonthRateID, RateNameID, ProductTypeID, RateMonth, RateYear", Rows.V(13000, 13000, 13000, 5, 2033));
            Rows.Insert("SdlMonthRateDays", "MonthRateID, RateDay, Adult2", Rows.V(13000, 10, 800m), Rows.V(13000, 11, 800m), Rows.V(13000, 12, 800m));
            Reservation(13000, 13000, new DateTime(2033, 5, 10), new DateTime(2033, 5, 13));
            Rows.Insert("SdOverrideRates", "ReservationID, RateDate, Amount", Rows.V(13000, new DateTime(2033, 5, 11), 600m));
            Assert.Equal(new[] { "800 False", "600 True", "800 False" },
                JArray.Parse(mHost.Get("GetOverrideRatesList?pRateNameID=13000&pDateArrival=" + D(5, 10) + "&pProductID=13000&pAdults=2&pResID=13000")).Select(i => (decimal)i["Amount"] + " " + (bool)i["IsOverride"]));
        }

        // J29: a month's rates load with their IDs, rate type and flags, and each day's values by kind.
        [Fact]
        public void MonthRatesLoadWithTheirDayValues()
        {
            Rows.Insert("SdlMonthRates", "MonthRateID, RateNameID, ProductTypeID, RateMonth, RateYear, RateType, IsPackage", Rows.V(13010, 13010, 13000, 3, 2033, 2, true));
            Rows.Insert("SdlMonthRateDays", "MonthRateID, RateDay, Adult1, Adult2, Unit, Child3pp, Quantity", Rows.V(13010, 1, 1200m, 300m, 900m, 0m, 2), Rows.V(13010, 31, 0m, 0m, 0m, 45m, 0));
            JToken lRow = JObject.Parse(mHost.Get("LoadMonthRates?pRateNameID=13010&pMonth=3&pYear=2033"))["mRateVals"].Single();
            Assert.Equal(new object[] { 13010, 2, true, 2 }, new object[] { (int)lRow["mMonthRateID"], (int)lRow["mRateType"], (bool)lRow["mIsPackage"], (int)lRow["mQuantity"][0] });
            Assert.Equal(new[] { 1200m, 300m, 900m, 0m, 45m }, new[] { lRow["mAdult1"][0], lRow["mAdult2"][0], lRow["mUnit"][0], lRow["mAdult1"][1], lRow["mChild3pp"][30] }.Select(v => (decimal)v));
        }

        // J29: a month copied takes the source month's day values, on the same day of the month or,
        // with pRetainPattern, on a day of the same weekday.
        [Fact]
        public void MonthRatesCopiedKeepTheDayValues()
        {
            Rows.Insert("SdlMonthRates", "MonthRateID, RateNameID, ProductTypeID, RateMonth, RateYear", Rows.V(13020, 13020, 13000, 5, 2033));
            Rows.Insert("SdlMonthRateDays", "MonthRateID, RateDay, Adult1", Enumerable.Range(1, 31).Select(d => Rows.V(13020, d, (decimal)d)).ToArray());
            Func<int, bool, int[]> lCopy = (m, p) =>
            {
                Assert.True((bool)JObject.Parse(mHost.Get("CopyFromOtherMonth?pRatesDate=" + D(m, 1) + "&pFromDate=" + D(5, 1) + "&pRetainPattern=" + p + "&pRateNameID=13020&pIsAccom=true&pActiveUserID=1"))["Result"]);
                return JObject.Parse(mHost.Get("LoadMonthRates?pRateNameID=13020&pMonth=" + m + "&pYear=2033"))["mRateVals"].Single()["mAdult1"].Select(v => (int)v).ToArray();
            };
            Assert.Equal(Enumerable.Range(1, 31), lCopy(6, false));
            int[] lPattern = lCopy(7, true);
            Assert.All(Enumerable.Range(1, 31), d => Assert.Equal(new DateTime(2033, 7, d).DayOfWeek, new DateTime(2033, 5, lPattern[d - 1]).DayOfWeek));
        }

        // J29: a stay's nightly rates are each night's value for the number of adults.
        [Fact]
        public void OverrideRatesTakeEachNightsValueForTheAdults()
        {
            Rows.Insert("SdlMonthRates", "MonthRateID, RateNameID, ProductTypeID, RateMonth, RateYear", Rows.V(13030, 13030, 13000, 7, 2033), Rows.V(13031, 13030, 13000, 8, 2033));
            Rows.Insert("SdlMonthRateDays", "MonthRateID, RateDay, Adult1, Adult2", Rows.V(13030, 30, 130m, 230m), Rows.V(13030, 31, 131m, 231m), Rows.V(13031, 1, 101m, 201m));
            Reservation(13030, 13000, new DateTime(2033, 7, 30), new DateTime(2033, 8, 2));
            Func<int, decimal[]> lNights = a => JArray.Parse(mHost.Get("GetOverrideRatesList?pRateNameID=13030&pDateArrival=" + D(7, 30) + "&pProductID=13000&pAdults=" + a + "&pResID=13030")).Select(i => (decimal)i["Amount"]).ToArray();
            Assert.Equal(new[] { 130m, 131m, 101m }, lNights(1));
            Assert.Equal(new[] { 230m, 231m, 201m }, lNights(2));
        }

        // J18: the reservation form's lookups hold the active rows only, with the room's status and the user's name.
        [Fact]
        public void ReservationFormDataListsActiveLookupsOnly()
        {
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
            Func<string, int[]> lIDs = k => lData[k].Select(i => (int)i["ID"]).Where(i => i >= 13000).ToArray();
            Assert.Equal(new[] { 13000 }, lIDs("MarketCategories"));
            Assert.Equal(new[] { 13000 }, lIDs("Reasons"));
            Assert.Equal(new[] { 13000 }, lIDs("Text3s"));
            Assert.Equal(new[] { "Friend13000", "Dr13000", "VIP13000", "Vegan13000" }, new[] { "Referals", "LookupTitles", "Text1s", "Text2s" }.Select(k => (string)lData[k].Single(i => (int)i["ID"] == 13000)["Text"]));
            Assert.Equal(13000, (int)lData["RoomStatus"]["ProductStatusID"]);
            Assert.Equal("Fran Desk", (string)lData["ServerName"]);
            Assert.Equal(new[] { 13000, 13001 }, JArray.Parse(mHost.Get("GetAllMarketCategories?pActiveOnly=false")).Select(i => (int)i["ID"]).Where(i => i >= 13000));
        }

        // J18, J24: guest names of a reservation and a quote, the reservation's room, and the rooms a stay may be split over.
        [Fact]
        public void GuestNamesRoomsAndSplitRooms()
        {
            Reservation(13000, 13000, new DateTime(2033, 6, 1), new DateTime(2033, 6, 4));
            Reservation(13001, 13001, new DateTime(2033, 6, 3), new DateTime(2033, 6, 5));
            Rows.Insert("SdAccounts", "AccountID, Name, SpecialAutoDisplay", Rows.V(13000, "Acme13000", true));
            Rows.Insert("SdQuotes", "QuoteID, ContactID, OtherAccID", Rows.V(13000, 13000, null), Rows.V(13001, null, 13000));
            Assert.Equal("\"Gina Guest\"", mHost.Get("GetGuestName?pResID=13000"));
            Assert.Equal("\"Gina Guest\"", mHost.Get("GetContactNameSurname?pContactID=13000"));
            Assert.Equal(new[] { "\"Gina Guest\"", "\"Acme13000\"" }, new[] { mHost.Get("GetGuestDisplayName?pQuoteID=13000"), mHost.Get("GetGuestDisplayName?pQuoteID=13001") });
            Assert.Equal("true", mHost.Get("GetSpecialAutoDisplay?pAccountID=13000"));
            Assert.Equal("13001", mHost.Get("GetReservationProductID?pResID=13001"));
            Assert.Equal("-1", mHost.Get("GetReservationProductID?pResID=13999"));
            Assert.Equal(new[] { "Suite A True", "Suite B False" },
                JArray.Parse(mHost.Get("GetSplitRoomsList?pProductID=13000&pDateArrival=" + D(6, 4) + "&pDateDeparture=" + D(6, 6))).Select(r => (string)r["Name"] + " " + (bool)r["IsAvailable"]));
        }

        // J24: a room that only a no-show or a reservation in temporary storage holds is free to split onto, as the copy's room list has it.
        [Fact]
        public void SplitRoomsFreeUnderANoShowOrTempStorage()
        {
            Reservation(13002, 13000, new DateTime(2033, 6, 10), new DateTime(2033, 6, 12));
            Reservation(13003, 13001, new DateTime(2033, 6, 10), new DateTime(2033, 6, 12));
            Assert.True((bool)JObject.Parse(mHost.Post("NoShowGroupResult?pActiveUserID=-1", "{\"ReservationID\":13002}"))["Result"]);
            Assert.True((bool)JObject.Parse(mHost.Post("MoveReservationToTempStorage?pActiveUserID=-1", "[13003]"))["Result"]);
            Assert.Equal(new[] { "Suite A True", "Suite B True" },
                JArray.Parse(mHost.Get("GetSplitRoomsList?pProductID=13000&pDateArrival=" + D(6, 10) + "&pDateDeparture=" + D(6, 12))).Select(r => (string)r["Name"] + " " + (bool)r["IsAvailable"]));
        }

        // J21: a group added to a conference; the master room stays in its group until another room is made master.
        [Fact]
        public void ConferenceWithAGroupAddedAndMasterRoom()
        {
            Reservation(13100, 13002, new DateTime(2033, 7, 1), new DateTime(2033, 7, 3), null, true);
            Reservation(13101, 13000, new DateTime(2033, 7, 1), new DateTime(2033, 7, 3));
            Reservation(13102, 13001, new DateTime(2033, 7, 1), new DateTime(2033, 7, 3), 13101);
            Rows.Insert("SdInvoices", "InvoiceID, ReservationID, IssueDate, IsCancelled", Rows.V(13100, 13101, new DateTime(2033, 7, 1), false));
            Assert.Equal("false", mHost.Get("IsDisableSplitRooms?pConfResID=13100"));
            Assert.Equal("true", mHost.Get("AddGroupToConference?pConfResID=13100&pGroupResID=13101&pActiveUserID=1"));
            Assert.Equal("true", mHost.Get("IsDisableSplitRooms?pConfResID=13100"));
            Assert.Contains(13100, JArray.Parse(mHost.Get("GetActiveConferences")).Select(c => (int)c["ReservationID"]));
            Assert.Equal(new[] { "13101 1" }, JArray.Parse(mHost.Get("GetManageGroups?pDateArrival=" + D(7, 1))).Where(g => (int)g["ReservationID"] >= 13000).Select(g => g["ReservationID"] + " " + g["Rooms"]));
            Assert.Equal(new[] { "13101", "13101" }, new[] { mHost.Get("IsGroupBooking?pResID=13102"), mHost.Get("IsGroupBooking?pResID=13101") });

            Assert.False((bool)JObject.Parse(mHost.Get("RemoveFromGroup?pReservationID=13101&pActiveUserID=1"))["Result"]);
            Assert.True((bool)JObject.Parse(mHost.Get("MakeMasterRoom?pReservationID=13102&pCancelInvoices=true&pCancelReason=moved&pActiveUserID=1"))["Result"]);
            Assert.Equal("13102", mHost.Get("IsGroupBooking?pResID=13101"));
            Assert.True(Seed.Exists("SELECT COUNT(*) FROM SdInvoices WHERE InvoiceID = 13100 AND IsCancelled = 1 AND CancelReason = 'moved'"));
            Assert.True((bool)JObject.Parse(mHost.Get("RemoveFromGroup?pReservationID=13101&pActiveUserID=1"))["Result"]);
            Assert.Equal("-1", mHost.Get("IsGroupBooking?pResID=13102"));
        }

        // J23: a reservation with its own taxes selected reads them in place of its product type's.
        [Fact]
        public void ReservationSelectedTaxIDs()
        {
            Rows.Insert("SdlTaxes", "TaxID, Name, IsDefault", Rows.V(13000, "VAT13000", true), Rows.V(13001, "Tourism13001", false));
            Rows.Insert("SdlProductTypeTaxes", "ProductTypeID, TaxID", Rows.V(13000, 13000));
            Func<int, int[]> lSelected = r => JArray.Parse(mHost.Get("GetTaxInfos?pProductTypeID=13000&pReservationID=" + r)).Where(t => (bool)t["Selected"]).Select(t => (int)t["TaxID"]).ToArray();
            Assert.Equal("false", mHost.Get("ReservationTaxIDsSelected?pResID=13000"));
            Assert.Equal(new[] { 13000 }, lSelected(13000));
            Rows.Insert("SxReservationTaxes", "ReservationID, TaxID", Rows.V(13000, 13001));
            Assert.Equal("true", mHost.Get("ReservationTaxIDsSelected?pResID=13000"));
            Assert.Equal("[13001]", mHost.Get("GetReservationTaxIDs?pResID=13000"));
            Assert.Equal(new[] { 13001 }, lSelected(13000));
        }

        // J27: a user's security copied to another user replaces that user's; the user's display name.
        [Fact]
        public void UsersSecurityCopiedToAnotherUser()
        {
            Rows.Insert("SdUsers", "UserID, Username, Firstname, Lastname, IsActive", Rows.V(13000, "a", "Ada", "Admin", true), Rows.V(13001, "b", "Ben", "Bell", true));
            Rows.Insert("SxUserPermissions", "UserID, PermissionID", Rows.V(13000, 5), Rows.V(13000, 7), Rows.V(13001, 9));
            Assert.Equal("true", mHost.Get("CopyUsersSecurity?pFromUserID=13000&pToUserID=13001"));
            Assert.Equal("[5,7]", mHost.Get("GetUsersSecurityIDValues?pUserID=13001"));
            Assert.Equal("\"Ben Bell\"", mHost.Get("GetUserDisplayName?pUserID=13001"));
        }

        // J28: employee groups listed by activity, their notes, and a group deactivated.
        [Fact]
        public void EmployeeGroupsAndTheirNotes()
        {
            Rows.Insert("SdlEmployeeGroups", "EmployeeGroupID, Name, IsActive", Rows.V(13000, "Kitchen13000", true), Rows.V(13001, "Night13001", false));
            Rows.Insert("SxEmployeeGroupUsers", "EmployeeGroupID, UserID", Rows.V(13000, 1));
            Rows.Insert("SdNotes", "NoteID, Master_NoteID, EmployeeGroupID, Description, IsActive", Rows.V(13000, 13999, 13000, "Clean up", true));
            Func<string, int[]> lIDs = a => JArray.Parse(mHost.Get(a)).Select(g => (int)g["EmployeeGroupID"]).Where(i => i >= 13000).ToArray();
            Assert.Equal(new[] { 13000 }, lIDs("LoadEmployeeGroups?pIsActive=true"));
            Assert.Equal(new[] { 13001 }, lIDs("LoadEmployeeGroups?pIsActive=false"));
            Assert.Equal(new[] { 13000, 13001 }, lIDs("LoadAllEmployeeGroups?pOnlyActive=false"));
            Assert.Equal("[1]", JObject.Parse(mHost.Get("LoadEmployeeGroup?pEmployeeGroupID=13000"))["UserIDs"].ToString(Newtonsoft.Json.Formatting.None));

            Assert.Equal("true", mHost.Get("ActiveNotesOnGroup?pEmployeeGroupID=13000"));
            Assert.Equal("true", mHost.Get("RemoveGroupNote?pEmployeeGroupID=13000&pMasterNoteID=13999&pNoteID=13000"));
            Assert.Equal("false", mHost.Get("ActiveNotesOnGroup?pEmployeeGroupID=13000"));
            Assert.Equal("true", mHost.Get("DeactivateEmployeeGroup?pEmployeeGroupID=13000&pActiveUserID=1"));
            Assert.Empty(lIDs("LoadEmployeeGroups?pIsActive=true"));
        }

        // J11, J12: the budget list, the GL codes, the open mappings following them, and the last accounting close.
        [Fact]
        public void BudgetsGLCodesAndMapping()
        {
            Rows.Insert("SdBudgets", "BudgetID, Name, BudgetYear, BudgetMonth, GLAccount, Amount", Rows.V(13000, "Rooms13000", 2033, 1, "1000", 50000m));
            Rows.Insert("SdlGLCodes", "ProductID, GLAccount, GLAccountDescription", Rows.V(13000, "4000/13", "Suites"));
            Rows.Insert("SdlPastelMappings", "Pastel_InternalID, ProductID, GLAccount, CloseID", Rows.V(13000, 13000, "old", null), Rows.V(13001, 13000, "closed", 1));
            Assert.Equal(50000m, (decimal)JArray.Parse(mHost.Get("LoadAllBudgets")).Single(b => (int)b["BudgetID"] == 13000)["Amount"]);
            Assert.Contains("4000/13", JArray.Parse(mHost.Get("LoadGLCodes")).Select(g => (string)g["GLAccount"]));
            Assert.Equal("true", mHost.Get("UpdateGLMapping?pActiveUserID=1"));
            Assert.True(Seed.Exists("SELECT COUNT(*) FROM SdlPastelMappings WHERE Pastel_InternalID = 13000 AND GLAccount = '4000/13'"));
            Assert.True(Seed.Exists("SELECT COUNT(*) FROM SdlPastelMappings WHERE Pastel_InternalID = 13001 AND GLAccount = 'closed'"));
        }

        // J15: a reservation's invoices view, counts and credit note rules; an invoice date before the last day-end is not valid.
        [Fact]
        public void InvoicesViewAndCreditNotes()
        {
            Reservation(13200, 13000, new DateTime(2033, 8, 1), new DateTime(2033, 8, 2));
            Rows.Insert("SdInvoices", "InvoiceID, ReservationID, AccountID, IssueDate, IsCancelled", Rows.V(13200, 13200, null, new DateTime(2033, 8, 2), false), Rows.V(13201, 13200, 13000, new DateTime(2033, 8, 2), true));
            Rows.Insert("SdTransactions", "TransactionID, ReservationID, ProductID, Amount, DateEffective", Rows.V(13200, 13200, 13000, 100m, new DateTime(2033, 8, 1)));
            Rows.Insert("SxInvoiceTransaction", "InvoiceID, TransactionID, IsAllocated", Rows.V(13200, 13200, false));
            JToken lInvoice = JArray.Parse(mHost.Get("LoadInvoicesView?pID=13200&pIsAccount=false&pIsGroup=false&pShowCancel=false")).Single();
            Assert.Equal(new object[] { 13200, 100m }, new object[] { (int)lInvoice["InvoiceID"], (decimal)lInvoice["Amount"] });
            Assert.Equal(2, JArray.Parse(mHost.Get("LoadInvoicesView?pID=13200&pIsAccount=false&pIsGroup=false&pShowCancel=true")).Count);
            Assert.Equal(new[] { "1", "0" }, new[] { mHost.Get("CountGuestInvoicesOnReservation?pResID=13200"), mHost.Get("CountAccountInvoicesOnReservation?pResID=13200") });
            Assert.Equal("true", mHost.Get("IsAccommodationChargeInvoiced?pResID=13200"));
            Assert.Equal(13200, (int)JObject.Parse(mHost.Get("LoadInvoice1?pInvID=13200"))["Transactions"].Single()["TransactionID"]);

            Assert.Equal(new[] { "true", "false" }, new[] { mHost.Get("MayCreditNoteInvoice?pInvoiceID=13200&pActiveUserID=1"), mHost.Get("MayCreditNoteInvoice?pInvoiceID=13201&pActiveUserID=1") });
            Rows.Insert("SdTransactions", "TransactionID, ReservationID, Amount, DateEffective, CreditNote_InvoiceID", Rows.V(13201, 13200, -100m, new DateTime(2033, 8, 3), 13200));
            Assert.Equal("true", mHost.Get("CreditNoteExistsOnInvoice?pInvoiceID=13200"));
            Assert.Equal("false", mHost.Get("MayCreditNoteInvoice?pInvoiceID=13200&pActiveUserID=1"));

            Rows.Insert("SdSalesRecon", "SalesReconID, SalesReconDate", Rows.V(13999, new DateTime(2033, 8, 10)));
            try
            {
                Assert.Equal(new[] { "false", "true" }, new[] { mHost.Get("IsValidInvoiceDate?pDateTime=" + D(8, 9)), mHost.Get("IsValidInvoiceDate?pDateTime=" + D(8, 10)) });
            }
            finally
            {
                Seed.Sql("DELETE FROM SdSalesRecon WHERE SalesReconID = 13999");
            }
        }

        // J16: tips not yet paid within the dates, and the room charges that are not invoiced moving with the reservation's room.
        [Fact]
        public void TipsAndAccommodationAllocation()
        {
            Rows.Insert("SdUsers", "UserID, Username, Firstname, Lastname, IsActive", Rows.V(13000, "w", "Wes", "Waiter", true));
            Rows.Insert("SdTransactions", "TransactionID, Amount, TipAmount, TipPaid, UserID, DateEffective", Rows.V(13300, 40m, 5m, false, 13000, new DateTime(2033, 9, 1)),
                Rows.V(13301, 40m, 6m, true, 13000, new DateTime(2033, 9, 1)), Rows.V(13302, 40m, 7m, false, 13000, new DateTime(2033, 10, 1)));
            JToken lTip = JArray.Parse(mHost.Get("GetTipTransactions?pTipPaid=false&pAddDates=true&pStartDate=" + D(9, 1) + "&pEndDate=" + D(9, 30))).Single();
            Assert.Equal(new object[] { 13300, 5m, "Wes Waiter" }, new object[] { (int)lTip["TransactionID"], (decimal)lTip["TipAmount"], (string)lTip["UserName"] });

            Reservation(13300, 13000, new DateTime(2033, 9, 1), new DateTime(2033, 9, 3));
            Rows.Insert("SdTransactions", "TransactionID, ReservationID, ProductID, Amount, DateEffective", Rows.V(13303, 13300, 13000, 900m, new DateTime(2033, 9, 1)), Rows.V(13304, 13300, 13000, 900m, new DateTime(2033, 9, 2)));
            Rows.Insert("SdInvoices", "InvoiceID, ReservationID, IssueDate", Rows.V(13300, 13300, new DateTime(2033, 9, 2)));
            Rows.Insert("SxInvoiceTransaction", "InvoiceID, TransactionID, IsAllocated", Rows.V(13300, 13303, false));
            Assert.Equal("true", mHost.Get("AllocateAccommodation?pResID=13300&pProductID=13001&pActiveUserID=1"));
            Assert.Equal("13001", mHost.Get("GetReservationProductID?pResID=13300"));
            Assert.True(Seed.Exists("SELECT COUNT(*) FROM SdTransactions WHERE TransactionID = 13303 AND ProductID = 13000"));
            Assert.True(Seed.Exists("SELECT COUNT(*) FROM SdTransactions WHERE TransactionID = 13304 AND ProductID = 13001"));
        }

        // J25: the guest online account's client account for a reservation and contact, its check-out, and a survey by review ID.
        [Fact]
        public void GuestOnlineAccountAndSurvey()
        {
            Reservation(13400, 13000, new DateTime(2033, 10, 1), new DateTime(2033, 10, 4));
            Rows.Insert("SdGuestOnlineAccounts", "ReservationID, ContactID, IsActive", Rows.V(13400, 13000, true));
            Rows.Insert("SdTransactions", "TransactionID, ReservationID, Amount, DateEffective", Rows.V(13400, 13400, 300m, new DateTime(2033, 10, 1)), Rows.V(13401, 13400, -120m, new DateTime(2033, 10, 2)));
            JObject lAccount = JObject.Parse(mHost.Get("GOSLoadClientAccount?pResID=13400&pContactID=13000"));
            Assert.Equal(new object[] { "Gina Guest", "gina@example.test", 180m, true }, new object[] { (string)lAccount["GuestName"], (string)lAccount["EmailAddress"], (decimal)lAccount["Balance"], (bool)lAccount["IsActive"] });
            Assert.Equal(new[] { "true", "false" }, new[] { mHost.Get("GOSCheckOut?pResID=13400&pContactID=13000"), mHost.Get("GOSCheckOut?pResID=13400&pContactID=13000") });
            Assert.False((bool)JObject.Parse(mHost.Get("GOSLoadClientAccount?pResID=13400&pContactID=13000"))["IsActive"]);

            Rows.Insert("SdSurveys", "SurveyID, BDCReviewID, ReservationID, ContactID, Score, Comments", Rows.V(13400, "bdc-13400", 13400, 13000, 8.5m, "Lovely"));
            Rows.Insert("SdSurveyAnswers", "SurveyID, Question, Score", Rows.V(13400, "Cleanliness", 9), Rows.V(13400, "Staff", 8));
            JObject lSurvey = JObject.Parse(mHost.Get("GetSurvey?pBDCReviewID=bdc-13400"));
            Assert.Equal(new object[] { 13400, "Gina Guest", "Cleanliness 9,Staff 8" }, new object[] { (int)lSurvey["SurveyID"], (string)lSurvey["GuestName"], string.Join(",", lSurvey["Answers"].Select(a => a["Question"] + " " + a["Score"])) });
            Assert.Equal("bdc-13400", (string)JObject.Parse(mHost.Get("GetSurvey1?pSurveyID=13400"))["BDCReviewID"]);
        }

        // J34: the categories and sub-categories of the back office and the product types with their products.
        [Fact]
        public void ProductCategoriesAndTypes()
        {
            Rows.Insert("SdlSubCategories", "SubCategoryID, CategoryID, Name, IsActive", Rows.V(13000, 13001, "Lager13000", true), Rows.V(13001, 13001, "Old13001", false));
            Assert.Contains(13001, JArray.Parse(mHost.Get("GetCategories?pCheckStorageAreaID=1")).Select(c => (int)c["ID"]));
            Assert.DoesNotContain(13000, JArray.Parse(mHost.Get("GetCategories?pCheckStorageAreaID=0")).Select(c => (int)c["ID"]));
            Assert.Equal("[{\"ID\":13000,\"Text\":\"Lager13000\"}]", mHost.Get("GetSubCategories?pCategoryID=13001"));
            JToken lSuites = JArray.Parse(mHost.Get("GetProductTypesInfo?pAccomOnly=true")).Single(t => (int)t["ProductTypeID"] == 13000);
            Assert.Equal(2, (int)lSuites["Products"]);
            Assert.DoesNotContain(13001, JArray.Parse(mHost.Get("GetProductTypesInfo?pAccomOnly=true")).Select(t => (int)t["ProductTypeID"]));
        }

        // J33: the currency codes still free for forex set-up, a set-up currency, and the venue's forex date.
        [Fact]
        public void ForexCurrenciesAndDate()
        {
            Seed.Sql("DELETE FROM SdlCurrencies WHERE CurrencyID = 13000");
            Rows.Insert("SdlCurrencies", "CurrencyID, CurrencyNumber, Name, Symbol, ExchangeRate", Rows.V(13000, 978, "Euro13000", "E", 0.05m));
            try
            {
                var lCodes = JArray.Parse(mHost.Get("GetForexSetupCurrencyCodes?pIncludeVenueDefault=true")).Select(c => (int)c["Number"]).ToList();
                Assert.DoesNotContain(978, lCodes);
                Assert.Contains(840, lCodes);
                Assert.Equal("Euro13000", (string)JObject.Parse(mHost.Get("GetCurrency?pCurrencyID=13000"))["Name"]);
            }
            finally
            {
                Seed.Sql("DELETE FROM SdlCurrencies WHERE CurrencyID = 13000");
            }
            Assert.Equal("true", mHost.Get("SetVenueForexDate?pForexDate=" + D(11, 5)));
            // The venue's logo comes as the bitmap its data URL names.
            var lLogo = new BelraBex.SdlImage { Image = new System.Drawing.Bitmap(2, 2) };
            lLogo.Save();
            Seed.Sql("UPDATE SdVenues SET Logo_ImageID = @p0 WHERE VenueID = 1", lLogo.ImageID);
            try
            {
                Assert.StartsWith("data:image/bmp;base64,Qk", (string)JToken.Parse(mHost.Get("GetVenueLogo")));
            }
            finally
            {
                Seed.Sql("UPDATE SdVenues SET Logo_ImageID = NULL WHERE VenueID = 1");
                lLogo.Delete();
            }
            Assert.True(Seed.Exists("SELECT COUNT(*) FROM SdVenues WHERE VenueID = 1 AND ForexDate = '2033-11-05'"));
        }
    }
}
