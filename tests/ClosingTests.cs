using System;
using System.Linq;
using Newtonsoft.Json.Linq;
using Xunit;

namespace Tests
{
    /// <summary>
    /// Day-end, ledgers, month-end and the accounting export data of WEBController.OnlineOrderingAndClosing.cs over HTTP, on rows in
    /// the 11200-11399 range dated January 2001, before anything else the tests seed: a bar sale of 100 (tax 15%),
    /// a room charge of 200 and a cash payment of 50 on 10 Jan, a sale of 7 on 11 Jan, after day-end 11200 of
    /// 9 Jan (closing 30, where the ledgers open).
    /// </summary>
    [Collection("WebHost")]
    public class ClosingTests
    {
        readonly WebHostProcess mHost;

        public ClosingTests(WebHostFixture pFixture)
        {
            mHost = pFixture.Host;
            Rows.Clear(11200, 11399, "SdTransactions.TransactionID", "SdSalesRecon.SalesReconID", "SdClosingStock.DayEndID", "SdlMonthEnds.MonthEndID", "SdPosTabs.UserID",
                "SdlProductTypes.ProductTypeID", "SdlProducts.ProductID", "SdlPaymentTypes.PaymentTypeID", "SdlGLCodes.GLPastelID", "SdReservations.ReservationID",
                "GarletorAccountingExports.AccountingExportID", "SdAccounts.AccountID", "SxInvoiceTransaction.TransactionID", "SdlRateNames.RateNameID", "SdlMonthRates.MonthRateID", "SdOverrideRates.ReservationID");
            Rows.Insert("SdlProductTypes", "ProductTypeID, ProductTypeType, Name, IsActive", Rows.V(11200, 1, "Bar11200", true), Rows.V(11201, 0, "Rooms11201", true));
            Rows.Insert("SdlProducts", "ProductID, ProductTypeID, Name, IsActive", Rows.V(11200, 11200, "Beer11200", true), Rows.V(11201, 11201, "Room11201", true));
            Rows.Insert("SdlPaymentTypes", "PaymentTypeID, Name, IsActive", Rows.V(11200, "Cash11200", true));
            Rows.Insert("SdlGLCodes", "GLPastelID, ProductID, PaymentTypeID, GLAccount, GLAccountDescription", Rows.V(11200, 11200, null, "4000", "Bar sales"), Rows.V(11201, null, 11200, "8400", "Cash"));
            Rows.Insert("SdSalesRecon", "SalesReconID, SalesReconDate, ClosingBalance, DebtorLedger_Opening", Rows.V(11200, Jan(9), 30m, 0m));
            Trans(11200, 11200, null, 100m, 13.04m, 15.0, Jan(10));
            Trans(11201, 11201, null, 200m, 0m, 0.0, Jan(10));
            Trans(11202, null, 11200, -50m, 0m, 0.0, Jan(10));
            Trans(11203, 11200, null, 7m, 0m, 0.0, Jan(11));
        }

        static DateTime Jan(int pDay)
        {
            return new DateTime(2001, 1, pDay);
        }

        static void Trans(int pID, int? pProduct, int? pPaymentType, decimal pAmount, decimal pTax, double pTaxPerc, DateTime pDate)
        {
            Rows.Insert("SdTransactions", "TransactionID, ProductID, PaymentTypeID, Amount, Tax1, Tax1Perc, DateEffective, DateCreated, BankDate, ReservationID, UserID",
                Rows.V(pID, pProduct, pPaymentType, pAmount, pTax, pTaxPerc, pDate, pDate, pDate, 11200, 11200));
        }

        void DayEnd(int pID, DateTime pDate, bool pIncludeAccomm)
        {
            Assert.Equal("true", mHost.Post("UpdateDayEndID?pReconID=" + pID + "&pIncludeAccomm=" + pIncludeAccomm + "&pReconDate=" + pDate.ToString("yyyy-MM-dd") +
                "&pCreatedUserID=11200&pDoClosingStock=true&pActiveUserID=11200", "{\"IncludeAccom\":" + pIncludeAccomm.ToString().ToLower() + ",\"DoClosingStock\":true}"));
        }

        static string[] Row(JToken pRows, string pKey, string pValue, params string[] pFields)
        {
            JToken lRow = pRows.Single(r => (string)r[pKey] == pValue);
            return pFields.Select(f => (string)lRow[f]).ToArray();
        }

        // J08: the pre-checks see what blocks the day-end, and the run takes in the day's transactions and records its totals.
        [Fact]
        public void DayEndRunRecordsTheClose()
        {
            Rows.Insert("SdReservations", "ReservationID, IsActive, ReservationStatusID, NoShow, DateArrival", Rows.V(11200, true, 0, false, Jan(10)));
            Assert.Equal("true", mHost.Get("DayEndhasProvisionalConfirmed?pIncludeAccom=true&pDate=2001-01-10"));
            Seed.Sql("UPDATE SdReservations SET ReservationStatusID = 2 WHERE ReservationID = 11200");
            Assert.Equal("false", mHost.Get("DayEndhasProvisionalConfirmed?pIncludeAccom=true&pDate=2001-01-10"));
            int lNext = int.Parse(mHost.Get("GetnextValueSequence?pSequenceName=ClosingTest"));
            Assert.Equal(lNext + 1, int.Parse(mHost.Get("GetnextValueSequence?pSequenceName=ClosingTest")));

            DayEnd(11201, Jan(10), false);
            Assert.Equal(new[] { "30.00", "100.00", "-50.00", "80.00", "Stock" },
                Row(JArray.Parse(mHost.Get("loadDayEnds?pFrom=-1&pSpecialText=Stock")), "ID", "11201", "OpeningBalance", "totalsales", "totalpayments", "closingbalance", "StockClosed"));
            Assert.Equal(new[] { 11200, 11202 }, new[] { 11200, 11201, 11202, 11203 }.Where(id => Seed.Exists("SELECT COUNT(*) FROM SdTransactions WHERE SalesReconID = 11201 AND TransactionID = " + id)));
            Assert.Equal("\"2001-01-10T23:59:59\"", mHost.Get("getLastDayEndDate"));
            Assert.Throws<System.Net.Http.HttpRequestException>(() => DayEnd(11201, Jan(10), false));
        }

        // J08: a guest's payment at noon of the day closed is a payment of that day, not a deposit: the guest ledger takes it.
        [Fact]
        public void DayEndTakesTheWholeDaysPayments()
        {
            Trans(11204, null, 11200, -30m, 0m, 0.0, Jan(10).AddHours(12));
            DayEnd(11201, Jan(10), false);
            Assert.Equal(new[] { "20.00" }, Row(JObject.Parse(mHost.Get("GuestLedgerPrintReport?pReconID=11201"))["Rows"], "Header", "Closing Balance", "CR"));
        }

        // J08: the day-end keeps its trial balance for the day-end list: opening at the previous day-end's TB closing,
        // the revenue, non-revenue (other payments) and deposit totals of its trial balance, and the closing they come to.
        [Fact]
        public void DayEndKeepsItsTrialBalance()
        {
            Seed.Sql("UPDATE SdSalesRecon SET TB_Closing = 40 WHERE SalesReconID = 11200");
            DayEnd(11201, Jan(10), false);
            Assert.Equal(new[] { "40.00", "100.00", "-50.00", "0.00", "90.00" }, Row(JArray.Parse(mHost.Get("loadDayEnds?pFrom=-1&pSpecialText=Stock")), "ID", "11201",
                "TBOpeningBalance", "Revenue", "NonRevenue", "DepositActivity", "TBClosingBalance"));
        }

        // J08: generating the transactions charges each in-house stay its next night, under a transaction number that no
        // transaction holds yet, at the month's rate priced by its type (per unit: the unit's value; per person: a value an
        // adult and a child of each kind), or at the amount put in the rate's place for the night.
        [Fact]
        public void GenerateTransactionsChargesTheNight()
        {
            Rows.Insert("SdlRateNames", "RateNameID, Name, IsActive", Rows.V(11200, "Unit11200", true), Rows.V(11201, "Person11201", true));
            Rows.Insert("SdlMonthRates", "MonthRateID, RateNameID, ProductTypeID, RateMonth, RateYear, RateType", Rows.V(11200, 11200, 11201, 1, 2001, 1), Rows.V(11201, 11201, 11201, 1, 2001, 0));
            Rows.Insert("SdlMonthRateDays", "MonthRateID, RateDay, Adult2, Child1, Unit, Adultpp, Child1pp",
                Rows.V(11200, 10, 120m, 30m, 900m, 50m, 20m), Rows.V(11200, 11, 120m, 30m, 900m, 50m, 20m), Rows.V(11201, 10, 120m, 30m, 800m, 500m, 200m));
            Rows.Insert("SdReservations", "ReservationID, IsActive, ReservationStatusID, NoShow, ProductID, RateNameID, Adults, Child1, Child2, Child3, IsConfRoom, ChargeMaster, TempStorage, DateArrival, DateDepart",
                Rows.V(11200, true, 2, false, 11201, 11200, 2, 0, 0, 0, false, false, false, Jan(10), Jan(12)), Rows.V(11201, true, 2, false, 11201, 11201, 2, 1, 0, 0, false, false, false, Jan(10), Jan(11)));
            Rows.Insert("SdOverrideRates", "ReservationID, RateDate, Amount", Rows.V(11200, Jan(11), 700m));
            Seed.Sql("DELETE FROM SdlSequences WHERE SequenceName = 'SdTransactions'");
            Seed.Sql("INSERT INTO SdlSequences (SequenceName, SequenceValue) VALUES ('SdTransactions', 11200)");
            Assert.Equal("true", mHost.Get("DayEndGenTransButton?pActiveUserID=11200"));
            Assert.Equal("true", mHost.Get("DayEndGenTransButton?pActiveUserID=11200"));
            foreach (string lCharge in new[] { "11200 AND Amount = 900 AND DateEffective = '2001-01-10'", "11200 AND Amount = 700 AND DateEffective = '2001-01-11'", "11201 AND Amount = 1200" })
                Assert.True(Seed.Exists("SELECT COUNT(*) FROM SdTransactions WHERE TransferedFrom_ReservationID = ReservationID AND ReservationID = " + lCharge), lCharge);
        }

        // J09: the trial balance and the guest ledger of a day-end come to what its transactions imply.
        [Fact]
        public void LedgersFollowTheTransactions()
        {
            DayEnd(11201, Jan(10), false);
            JToken lTrial = JObject.Parse(mHost.Get("TrailBalanceReport?pReconID=11201&AccountingType=DayEnd"))["Rows"];
            Assert.Equal(new[] { "86.96", "13.04", "100.00", "100.00" }, Row(lTrial, "GLCode", "4000", "ExclTax", "Tax", "InclTax", "TrailBalanceCR"));
            Assert.Equal(new[] { "-50.00" }, Row(lTrial, "GLCode", "8400", "TrailBalanceDR"));
            Assert.Equal(new[] { "-100.00", "100.00" }, Row(lTrial, "Debtor", "Grand Total", "TrailBalanceDR", "TrailBalanceCR"));
            JToken lGuest = JObject.Parse(mHost.Get("GuestLedgerPrintReport?pReconID=11201"))["Rows"];
            Assert.Equal(new[] { "100.00", "-50.00", "50.00" }, new[] { Row(lGuest, "Header", "Sales", "CR")[0], Row(lGuest, "Header", "Cash11200", "DR")[0], Row(lGuest, "Header", "Closing Balance", "CR")[0] });
            Assert.Equal(2, JObject.Parse(mHost.Get("GetAcountingSummaryData?pType=DayEnd&pReconID=11201"))["Transactions"].Count());

            // A payment of the 10th put in after that day-end is logged in the next one, and stays out of the 10th's ledger.
            Trans(11205, null, 11200, -40m, 0m, 0.0, Jan(10));
            DayEnd(11202, Jan(11), true);
            Assert.Equal(new[] { "50.00" }, Row(JObject.Parse(mHost.Get("GuestLedgerPrintReport?pReconID=11202"))["Rows"], "Header", "Opening Balance", "CR"));
            Assert.Equal(new[] { "-50.00" }, Row(JObject.Parse(mHost.Get("GuestLedgerPrintReport?pReconID=11201"))["Rows"], "Header", "Cash11200", "DR"));
        }

        // J10: the month-end pre-check refuses until the day-end covers the month, and the run closes it with its balances.
        [Fact]
        public void MonthEndPreCheckAndRun()
        {
            Rows.Insert("SdlMonthEnds", "MonthEndID, MonthEndDate, OpeningBalance, ClosingBalance, GLDateCreated", Rows.V(11300, new DateTime(2000, 12, 31, 23, 59, 59), 0m, 30m, Jan(1)));
            Assert.Equal("true", mHost.Get("AllowMonthEndPreCheck"));
            DayEnd(11201, Jan(10), true);
            JObject lCheck = JObject.Parse(mHost.Get("allowMonthEndPreCheckLoadData?pCompareMonthDate=2001-01-01&preCheck=true"));
            Assert.False((bool)lCheck["Result"]);
            Assert.Contains("31 January 2001", (string)lCheck["MessageText"]);
            DayEnd(11202, Jan(31), true);
            Assert.True((bool)JObject.Parse(mHost.Get("allowMonthEndPreCheckLoadData?pCompareMonthDate=2001-01-01&preCheck=true"))["Result"]);
            Assert.True((bool)JObject.Parse(mHost.Get("allowMonthEndNotPreCheckLoadData?pCompareMonthDate=2001-01-01&preCheck=true"))["Result"]);
            Assert.Equal("\"2001-01-31T23:59:59\"", mHost.Get("getCurrentMonthEndDate"));

            Assert.Equal("true", mHost.Get("doMonthEnd?pMonthEndID=11301&pMonthEndDate=2001-01-31T23:59:59&pDetailedRadioButton=false&pMonthEndFilter=All&pAccountSummaryButton=false&pActiveUserID=11200"));
            Assert.Equal(new[] { "30.00", "287.00" }, Row(JArray.Parse(mHost.Get("loadMonthEnds?pFrom=-1")), "ID", "11301", "OpeningBalance", "ClosingBalance"));
            Assert.Equal("\"2001-01-31T23:59:59\"", mHost.Get("GetLastMonthEndDate"));
            Assert.Equal("\"2001-02-28T23:59:59\"", mHost.Get("getCurrentMonthEndDate"));
            Assert.False((bool)JObject.Parse(mHost.Get("allowMonthEndPreCheckLoadData?pCompareMonthDate=2001-01-01&preCheck=true"))["Result"]);
        }

        // A close is refused while a POS tab of the period is open or an account payment is unallocated, and allowed once both are dealt with.
        [Fact]
        public void PreCheckRefusesWhileSomethingIsOpen()
        {
            Rows.Insert("SdPosTabs", "UserID, Closed, DateCreated", Rows.V(11200, false, Jan(15)));
            Func<bool> lAllowed = () => (bool)JObject.Parse(mHost.Get("allowMonthEndNotPreCheckLoadData?pCompareMonthDate=2001-01-01&preCheck=false"))["Result"];
            Assert.False(lAllowed());
            Assert.Equal("true", mHost.Get("DayEndClosePosTabs?pDate=2001-01-20"));
            Assert.Equal("true", mHost.Get("AllowMontEndNotPreCheck?pCompareMonthDate=2001-01-01"));
            Seed.Sql("UPDATE SdPosTabs SET Closed = @p0 WHERE UserID = 11200", true);
            Assert.Equal("false", mHost.Get("DayEndClosePosTabs?pDate=2001-01-20"));
            Assert.True(lAllowed());

            Seed.Sql("UPDATE SdTransactions SET AccountID = 11200 WHERE TransactionID = 11202");
            Assert.Equal("true", mHost.Get("UnallocatedPaymentsOrExpensesExist?pMonthEndDate=2001-01-31&pAccID="));
            Assert.False(lAllowed());
            Rows.Insert("SxInvoiceTransaction", "TransactionID, InvoiceID, Amount, IsAllocated, IsCancelled", Rows.V(11202, 11200, -50m, true, false));
            Assert.True(lAllowed());
        }

        // J11: the export data of an accounting export holds its balances and the payments it took; account numbers used twice are named.
        [Fact]
        public void ExportDataForASeededExport()
        {
            Rows.Insert("GarletorAccountingExports", "AccountingExportID, OpenBalance, CloseBalance, DateClosed", Rows.V(11300, 10m, 20m, Jan(31)));
            Seed.Sql("UPDATE SdTransactions SET Pastel_ExportID = 11300 WHERE TransactionID = 11202");
            bool lExcluded = Seed.Exists("SELECT COUNT(*) FROM SdVenues WHERE VenueID = 1 AND PastelExcludePayments = 1");
            Seed.Sql("UPDATE SdVenues SET PastelExcludePayments = @p0 WHERE VenueID = 1", false);
            try
            {
                JObject lData = JObject.Parse(mHost.Post("GetAcountingExportParamReportData?pReconID=11300&pDateExported=2001-02-01", "{\"ClosingBalance\":25}"));
                Assert.Equal(new object[] { 0m, 25m, "2001-01-31" }, new object[] { (decimal)lData["Balances"]["OpeningBalance"], (decimal)lData["Balances"]["ClosingBalance"], ((DateTime)lData["Balances"]["CloseDate"]).ToString("yyyy-MM-dd") });
                Assert.Equal(new[] { "11202 8400 -50" }, lData["Transactions"].Select(t => (int)t["TransactionID"] + " " + (string)t["GLCode"] + " " + (decimal)t["Amount"]));
            }
            finally
            {
                Seed.Sql("UPDATE SdVenues SET PastelExcludePayments = @p0 WHERE VenueID = 1", lExcluded);
            }
            Rows.Insert("SdAccounts", "AccountID, Name, AccountNumber", Rows.V(11200, "Acme", "ACC11200"), Rows.V(11201, "Acme Ltd", "ACC11200"), Rows.V(11202, "Beta", "ACC11202"));
            JArray lDuplicates = JArray.Parse(mHost.Get("GetDuplicateAccNumbers"));
            Assert.Contains("ACC11200", lDuplicates.Select(d => (string)d));
            Assert.DoesNotContain("ACC11202", lDuplicates.Select(d => (string)d));
        }

        // J11, J12: the budget list, the GL codes, the open mappings following them, and the last accounting close.
        [Fact]
        public void BudgetsGLCodesAndMapping()
        {
            RatesTests.SetUpRows();
            Rows.Insert("SdBudgets", "BudgetID, Name, BudgetYear, BudgetMonth, GLAccount, Amount", Rows.V(13000, "Rooms13000", 2033, 1, "1000", 50000m));
            Rows.Insert("SdlGLCodes", "ProductID, GLAccount, GLAccountDescription", Rows.V(13000, "4000/13", "Suites"));
            Rows.Insert("SdlPastelMappings", "Pastel_InternalID, ProductID, GLAccount, CloseID", Rows.V(13000, 13000, "old", null), Rows.V(13001, 13000, "closed", 1));
            Assert.Equal(50000m, (decimal)JArray.Parse(mHost.Get("LoadAllBudgets")).Single(b => (int)b["BudgetID"] == 13000)["Amount"]);
            Assert.Contains("4000/13", JArray.Parse(mHost.Get("LoadGLCodes")).Select(g => (string)g["GLAccount"]));
            Assert.Equal("true", mHost.Get("UpdateGLMapping?pActiveUserID=1"));
            Assert.True(Seed.Exists("SELECT COUNT(*) FROM SdlPastelMappings WHERE Pastel_InternalID = 13000 AND GLAccount = '4000/13'"));
            Assert.True(Seed.Exists("SELECT COUNT(*) FROM SdlPastelMappings WHERE Pastel_InternalID = 13001 AND GLAccount = 'closed'"));
        }

        // J11: an export is created for the day's payments, refused while a GL code or an account number is missing,
        // closed and posted; a receipt naming an unknown cash-sale customer is refused, and once the customer exists the
        // accounting API keeps the account's customer and both receipts.
        [Fact]
        public void AccountingExportValidatedAndPosted()
        {
            SupportToolsTests.SetUpRows();
            // A company the accounting API keeps nothing for yet.
            int lCompany = 14000000 + new Random().Next(900000);
            while (JArray.Parse(WebHostProcess.Http.GetStringAsync("http://127.0.0.1:19102/api/Documents?companyid=" + lCompany).Result).Count > 0)
                lCompany++;
            Seed.Sql("UPDATE SdVenues SET WebService = 'http://127.0.0.1:19102/api', PastelCompanyID = @p0, AccountingSystemType = 1, PastelCashSaleID = 999999, PostSummary = 0 WHERE VenueID = 1", lCompany);
            // Everything the other tests left before 2034 goes into an export that is skipped.
            Assert.Equal("true", mHost.Get("CreateAccountingExport?pCreateDate=2033-12-31&pActiveUserID=14000"));
            Assert.Equal("true", mHost.Get("SkipAccountingExport"));
            Rows.Insert("SdAccounts", "AccountID, Name", Rows.V(14000, "Company14000"));
            Rows.Insert("SdlPaymentTypes", "PaymentTypeID, Name, IsActive", Rows.V(14000, "EFT14000", true));
            SupportToolsTests.Trans(14000, 14000, null, 14000, 14000, -120m, SupportToolsTests.Day(1, 10));
            SupportToolsTests.Trans(14001, 14000, null, 14000, null, -30m, SupportToolsTests.Day(1, 10));

            Assert.Equal("true", mHost.Get("CreateAccountingExport?pCreateDate=2034-01-10&pActiveUserID=14000"));
            int lExport = (int)JArray.Parse(mHost.Get("loadAccountsExported?pFrom=-1"))[0]["AccountingExportID"];
            JObject lCheck = JObject.Parse(mHost.Get("ValidateGLCodes?pExportID=" + lExport));
            Assert.False((bool)lCheck["Result"]);
            Assert.Contains("EFT14000", (string)lCheck["MessageText"]);
            Rows.Insert("SdlGLCodes", "PaymentTypeID, GLAccount, GLAccountDescription", Rows.V(14000, "8400", "Bank"));
            Assert.True((bool)JObject.Parse(mHost.Get("ValidateGLCodes?pExportID=" + lExport))["Result"]);
            Assert.Contains("Company14000", (string)JObject.Parse(mHost.Get("ValidateAccountData"))["MessageText"]);
            Seed.Sql("UPDATE SdAccounts SET AccountNumber = 'C14000' WHERE AccountID = 14000");
            Assert.True((bool)JObject.Parse(mHost.Get("ValidateAccountData"))["Result"]);

            Assert.False((bool)JObject.Parse(mHost.Get("CanExport?pReportAccountingType=CloseAndPost&pExportID=" + lExport))["Result"]);
            Assert.Equal("true", mHost.Get("SaveAccountingExport?pExportDate=2034-01-10T23:00:00&pActiveUserID=14000"));
            Assert.True((bool)JObject.Parse(mHost.Get("CanExport?pReportAccountingType=CloseAndPost&pExportID=" + lExport))["Result"]);
            Assert.Equal("false", mHost.Get("PostToPastel?pAccountingExportID=" + lExport));
            int lCashSale = (int)SupportToolsTests.PostToAccountingAPI("Customer", lCompany, "{\"Name\":\"Cash Sales\"}")["ID"];
            Seed.Sql("UPDATE SdVenues SET PastelCashSaleID = @p0 WHERE VenueID = 1", lCashSale);
            Assert.Equal("true", mHost.Get("PostToPastel?pAccountingExportID=" + lExport));
            Assert.Equal("true", mHost.Get("LastCloseHasExportDate"));

            JArray lKept = JArray.Parse(WebHostProcess.Http.GetStringAsync("http://127.0.0.1:19102/api/Documents?companyid=" + lCompany).Result);
            JToken lCustomer = lKept.Single(d => (string)d["Kind"] == "Customer" && (string)d["Document"]["AccountNumber"] == "C14000");
            Assert.Equal(new[] { "-120|" + lCustomer["ID"], "-30|" + lCashSale },
                lKept.Where(d => (string)d["Kind"] == "CustomerReceipt").Select(d => (decimal)d["Document"]["Total"] + "|" + (int)d["Document"]["CustomerId"]).OrderBy(s => s));
        }
    }
}
