/*
 * Checks the rates setup endpoints over HTTP on rows in the 13000 range, dated 2033. The shared
 * helpers SetUpRows, D and Reservation are also used by the guest account, online ordering and
 * product test classes. Each RatesTests instance runs SetUpRows in its constructor, so every fact
 * starts with the range cleared and the same product types, products and contact seeded. The facts
 * seed rate names, month rates, day values and reservations, then compare the rates lists, copied
 * months and nightly amounts the host returns.
 */
using System;
using System.Linq;
using Newtonsoft.Json.Linq;
using Xunit;

namespace Tests
{
    /// <summary>
    /// Rates setup (J29) of WEBController.RatesAndLookups.cs over HTTP, on rows in the 13000 range dated 2033; SetUpRows puts in
    /// that range's rows, for the tests in other files that use it too.
    /// </summary>
    [Collection("WebHost")]
    public class RatesTests
    {
        readonly WebHostProcess mHost;

        public RatesTests(WebHostFixture pFixture)
        {
            mHost = pFixture.Host;
            // xUnit makes a new instance for each fact, so every test here starts from freshly
            // seeded rows.
            SetUpRows();
        }

        /// <summary>
        /// Deletes 13000–13999 from each listed "Table.Column" key, then seeds two product types,
        /// three products and one contact. Callers in other classes rely on these exact IDs.
        /// </summary>
        internal static void SetUpRows()
        {
            Rows.Clear(13000, 13999, "SdlRateNames.RateNameID", "SdlMonthRates.RateNameID", "SdlLinkedRateRules.RuleID", "SxAccountRates.RateNameID", "SdOverrideRates.ReservationID",
                "SdlProductTypes.ProductTypeID", "SdlProducts.ProductID", "SdlProductStatuses.ProductStatusID", "SdReservations.ReservationID", "SdContacts.ContactID", "SdAccounts.AccountID",
                "SdUsers.UserID", "SxUserPermissions.UserID", "SdlMarketCategories.MarketCategoryID", "SdlReservationReasons.ReservationReasonID", "SdlReservationText3s.ReservationText3ID",
                "SdlReferals.ReferalID", "SdlTitles.TitleID", "GarletorContactText1s.ContactText1ID", "GarletorContactText2s.ContactText2ID", "SdQuotes.QuoteID",
                "SdlTaxes.TaxID", "SdlProductTypeTaxes.ProductTypeID", "SxReservationTaxes.ReservationID", "SdlEmployeeGroups.EmployeeGroupID", "SxEmployeeGroupUsers.EmployeeGroupID",
                "SdNotes.NoteID", "SdBudgets.BudgetID", "SdlGLCodes.ProductID", "SdlPastelMappings.ProductID", "SdInvoices.InvoiceID", "SxInvoiceTransaction.InvoiceID",
                "SdTransactions.TransactionID", "SdGuestOnlineAccounts.ReservationID", "SdSurveys.SurveyID", "SdSurveyAnswers.SurveyID", "SdSalesRecon.SalesReconID", "SdlSubCategories.SubCategoryID");
            // Type 13000 (ProductTypeType 0) is the type that pAccomOnly lists in
            // ProductsAndStockTests; type 13001 holds the stock item Beer.
            Rows.Insert("SdlProductTypes", "ProductTypeID, Name, ProductTypeType, IsActive", Rows.V(13000, "Suites13000", 0, true), Rows.V(13001, "Bar13001", 1, true));
            Rows.Insert("SdlProducts", "ProductID, ProductTypeID, Name, IsActive, StockItem", Rows.V(13000, 13000, "Suite A", true, false), Rows.V(13001, 13000, "Suite B", true, false), Rows.V(13002, 13001, "Beer", true, true));
            // Contact 13000 is the ContactID that Reservation gives every reservation.
            Rows.Insert("SdContacts", "ContactID, FirstName, LastName, EmailAddress", Rows.V(13000, "Gina", "Guest", "gina@example.test"));
        }

        internal static string D(int pMonth, int pDay)
        {
            // Formats a 2033 date for query strings, for example D(7, 1) gives "2033-07-01".
            return new DateTime(2033, pMonth, pDay).ToString("yyyy-MM-dd");
        }

        /// <summary>
        /// Every reservation gets contact 13000; a null pGroupID leaves Group_ReservationID null,
        /// and GroupName is "Group" + ID, for example "Group13101".
        /// </summary>
        internal static void Reservation(int pID, int pProductID, DateTime pArrive, DateTime pDepart, object pGroupID = null, bool pConference = false)
        {
            Rows.Insert("SdReservations", "ReservationID, ProductID, ContactID, DateArrival, DateDepart, Group_ReservationID, IsConference, GroupName",
                Rows.V(pID, pProductID, 13000, pArrive, pDepart, pGroupID, pConference, "Group" + pID));
        }

        // J29: a month's rates copied into another month read back there, and the calendar shows the month filled.
        [Fact]
        public void MonthRatesCopiedFromAnotherMonthReadBack()
        {
            Rows.Insert("SdlRateNames", "RateNameID, Name, IsActive, IsMonthRate", Rows.V(13000, "Rack13000", true, true));
            // A January 2033 month rate for product type 13000 on rate 13000.
            Rows.Insert("SdlMonthRates", "MonthRateID, RateNameID, ProductTypeID, RateMonth, RateYear, InvoiceDescription", Rows.V(13000, 13000, 13000, 1, 2033, "Suite night"));
            Assert.Contains(13000, JObject.Parse(mHost.Get("LoadMonthRates?pRateNameID=13000&pMonth=2&pYear=2033"))["mRateVals"].Select(r => (int)r["mProductTypeID"]));
            // Copies January into February.
            Assert.True((bool)JObject.Parse(mHost.Get("CopyFromOtherMonth?pRatesDate=" + D(2, 1) + "&pFromDate=" + D(1, 1) + "&pRetainPattern=true&pRateNameID=13000&pIsAccom=true&pActiveUserID=1"))["Result"]);

            JToken lRow = JObject.Parse(mHost.Get("LoadMonthRates?pRateNameID=13000&pMonth=2&pYear=2033"))["mRateVals"].Single();
            Assert.Equal(new object[] { 13000, "Suite night", 2 }, new object[] { (int)lRow["mProductTypeID"], (string)lRow["mInvoiceDescription"], (int)lRow["mMonth"] });
            // After the copy, the test expects January and February to be the only months with
            // rates.
            Assert.Equal(new[] { 1, 2 }, JArray.Parse(mHost.Get("CheckYearForMonthRates?pRateNameID=13000&pYear=2033")).Where(m => (bool)m["HasRates"]).Select(m => (int)m["Month"]));
            // March has no rates to copy, so copying it into April is expected to fail.
            Assert.False((bool)JObject.Parse(mHost.Get("CopyFromOtherMonth?pRatesDate=" + D(4, 1) + "&pFromDate=" + D(3, 1) + "&pRetainPattern=false&pRateNameID=13000&pIsAccom=true&pActiveUserID=1"))["Result"]);

            // pProductID is -1 and only the product type and rate name are given; afterwards no
            // month of 2033 is expected to have rates.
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
            // A percentage decrease is expected as "- 10%" and a fixed increase as "+ 50.00", each
            // as a JSON string with quotes.
            Assert.Equal("\"Rack13000 - 10%\"", mHost.Get("GetRuleDisplayString?pRuleID=13000"));
            Assert.Equal("\"Rack13000 + 50.00\"", mHost.Get("GetRuleDisplayString?pRuleID=13001"));

            JArray lRates = JArray.Parse(mHost.Get("LoadRoomRatesList?pViewDeleted=false"));
            // Rack13000 has no rule, so its entry ends in a trailing space. Old13002 is inactive
            // and Spa13003 is a product rate, so neither is expected here.
            Assert.Equal(new[] { "Promo13001 Rack13000 - 10%", "Rack13000 " }, lRates.Where(r => (int)r["RateNameID"] >= 13000).Select(r => (string)r["Name"] + " " + (string)r["LinkedRule"]).OrderBy(s => s));
            Assert.Contains(13002, JArray.Parse(mHost.Get("LoadRoomRatesList?pViewDeleted=true")).Select(r => (int)r["RateNameID"]));
            Assert.Equal(new[] { 13003 }, JArray.Parse(mHost.Get("LoadProductsRatesList?pViewDeleted=false")).Select(r => (int)r["RateNameID"]).Where(i => i >= 13000));

            Assert.True((bool)JObject.Parse(mHost.Get("ChangeRateIsActive?pRateNameID=13000&pIsActive=false"))["Result"]);
            Assert.DoesNotContain(13000, JArray.Parse(mHost.Get("LoadRoomRatesList?pViewDeleted=false")).Select(r => (int)r["RateNameID"]));
            Assert.Equal("true", mHost.Get("UnLinkRate?pRateNameID=13001"));
            // After unlinking, the rate's LinkedRuleID is expected to read -1.
            Assert.Equal(-1, (int)JArray.Parse(mHost.Get("LoadRoomRatesList?pViewDeleted=false")).Single(r => (int)r["RateNameID"] == 13001)["LinkedRuleID"]);
        }

        // J29: the accounts a rate is given to, and a stay's nightly rates (a sliding rate: the value for the adults
        // and a value a child) with the amount put in place of one night's.
        [Fact]
        public void AccountAndOverrideRates()
        {
            Rows.Insert("SdAccounts", "AccountID, Name", Rows.V(13000, "Acme13000"));
            Rows.Insert("SxAccountRates", "AccountID, RateNameID", Rows.V(13000, 13000));
            Assert.Equal("true", mHost.Get("RateOnAccount?pAccID=13000&pRateNameID=13000"));
            Assert.Equal("false", mHost.Get("RateOnAccount?pAccID=13000&pRateNameID=13001"));
            Assert.Equal("Acme13000", (string)JArray.Parse(mHost.Get("GetAccountRatesList?pRateNameID=13000")).Single()["AccountName"]);

            Rows.Insert("SdlMonthRates", "MonthRateID, RateNameID, ProductTypeID, RateMonth, RateYear, RateType", Rows.V(13000, 13000, 13000, 5, 2033, 2));
            // For a stay with two adults and one child, each night is Adult2 plus Child1: 800 +
            // 100 = 900.
            Rows.Insert("SdlMonthRateDays", "MonthRateID, RateDay, Adult2, Child1, Adultpp", Rows.V(13000, 10, 800m, 100m, 1m), Rows.V(13000, 11, 800m, 100m, 1m), Rows.V(13000, 12, 800m, 100m, 1m));
            Reservation(13000, 13000, new DateTime(2033, 5, 10), new DateTime(2033, 5, 13));
            Seed.Sql("UPDATE SdReservations SET Child1 = 1 WHERE ReservationID = 13000");
            // The override replaces night 11's 900 with 600 and flags that night as an override.
            Rows.Insert("SdOverrideRates", "ReservationID, RateDate, Amount", Rows.V(13000, new DateTime(2033, 5, 11), 600m));
            Assert.Equal(new[] { "900 False", "600 True", "900 False" },
                JArray.Parse(mHost.Get("GetOverrideRatesList?pRateNameID=13000&pDateArrival=" + D(5, 10) + "&pProductID=13000&pAdults=2&pResID=13000")).Select(i => (decimal)i["Amount"] + " " + (bool)i["IsOverride"]));
        }

        // J29: a month's rates load with their IDs, rate type and flags, and each day's values by kind.
        [Fact]
        public void MonthRatesLoadWithTheirDayValues()
        {
            Rows.Insert("SdlMonthRates", "MonthRateID, RateNameID, ProductTypeID, RateMonth, RateYear, RateType, IsPackage", Rows.V(13010, 13010, 13000, 3, 2033, 2, true));
            // Day values come back as arrays indexed from zero, so day 1 is at [0] and day 31 at
            // [30].
            Rows.Insert("SdlMonthRateDays", "MonthRateID, RateDay, Adult1, Adult2, Unit, Child3pp, Quantity", Rows.V(13010, 1, 1200m, 300m, 900m, 0m, 2), Rows.V(13010, 31, 0m, 0m, 0m, 45m, 0));
            JToken lRow = JObject.Parse(mHost.Get("LoadMonthRates?pRateNameID=13010&pMonth=3&pYear=2033"))["mRateVals"].Single();
            Assert.Equal(new object[] { 13010, 2, true, 2 }, new object[] { (int)lRow["mMonthRateID"], (int)lRow["mRateType"], (bool)lRow["mIsPackage"], (int)lRow["mQuantity"][0] });
            // mAdult1[1] is day 2, which has no row and is expected to read 0.
            Assert.Equal(new[] { 1200m, 300m, 900m, 0m, 45m }, new[] { lRow["mAdult1"][0], lRow["mAdult2"][0], lRow["mUnit"][0], lRow["mAdult1"][1], lRow["mChild3pp"][30] }.Select(v => (decimal)v));
        }

        // J29: a month copied takes the source month's day values, on the same day of the month or,
        // with pRetainPattern, on a day of the same weekday.
        [Fact]
        public void MonthRatesCopiedKeepTheDayValues()
        {
            Rows.Insert("SdlMonthRates", "MonthRateID, RateNameID, ProductTypeID, RateMonth, RateYear", Rows.V(13020, 13020, 13000, 5, 2033));
            // Day d's Adult1 is d, so each copied value shows which May day it came from.
            Rows.Insert("SdlMonthRateDays", "MonthRateID, RateDay, Adult1", Enumerable.Range(1, 31).Select(d => Rows.V(13020, d, (decimal)d)).ToArray());
            // Copies May into month m, asserts success, and returns m's Adult1 array as integers.
            Func<int, bool, int[]> lCopy = (m, p) =>
            {
                Assert.True((bool)JObject.Parse(mHost.Get("CopyFromOtherMonth?pRatesDate=" + D(m, 1) + "&pFromDate=" + D(5, 1) + "&pRetainPattern=" + p + "&pRateNameID=13020&pIsAccom=true&pActiveUserID=1"))["Result"]);
                return JObject.Parse(mHost.Get("LoadMonthRates?pRateNameID=13020&pMonth=" + m + "&pYear=2033"))["mRateVals"].Single()["mAdult1"].Select(v => (int)v).ToArray();
            };
            // Without the pattern, each slot is expected to hold its own day number, so all 31
            // slots read 1 to 31.
            Assert.Equal(Enumerable.Range(1, 31), lCopy(6, false));
            int[] lPattern = lCopy(7, true);
            // With the pattern, each July day must take a May day of the same weekday. 1 July 2033
            // is a Friday and 1 May 2033 a Sunday, so slot 0 must hold a Friday such as 6, 13, 20
            // or 27.
            Assert.All(Enumerable.Range(1, 31), d => Assert.Equal(new DateTime(2033, 7, d).DayOfWeek, new DateTime(2033, 5, lPattern[d - 1]).DayOfWeek));
        }

        // J29: a stay's nightly rates at a sliding rate are each night's value for the number of adults.
        [Fact]
        public void OverrideRatesTakeEachNightsValueForTheAdults()
        {
            // July and August month rates on one rate, so the stay from 30 July to 2 August reads
            // its three nights across the month end.
            Rows.Insert("SdlMonthRates", "MonthRateID, RateNameID, ProductTypeID, RateMonth, RateYear, RateType", Rows.V(13030, 13030, 13000, 7, 2033, 2), Rows.V(13031, 13030, 13000, 8, 2033, 2));
            Rows.Insert("SdlMonthRateDays", "MonthRateID, RateDay, Adult1, Adult2", Rows.V(13030, 30, 130m, 230m), Rows.V(13030, 31, 131m, 231m), Rows.V(13031, 1, 101m, 201m));
            Reservation(13030, 13000, new DateTime(2033, 7, 30), new DateTime(2033, 8, 2));
            // Returns the Amount of each night for a adults.
            Func<int, decimal[]> lNights = a => JArray.Parse(mHost.Get("GetOverrideRatesList?pRateNameID=13030&pDateArrival=" + D(7, 30) + "&pProductID=13000&pAdults=" + a + "&pResID=13030")).Select(i => (decimal)i["Amount"]).ToArray();
            // One adult reads Adult1 for 30 July, 31 July and 1 August; two adults read Adult2 for
            // the same nights.
            Assert.Equal(new[] { 130m, 131m, 101m }, lNights(1));
            Assert.Equal(new[] { 230m, 231m, 201m }, lNights(2));
        }
    }
}
