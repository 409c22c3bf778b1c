/*
 * Checks the support tool endpoints over HTTP: day-end and month-end closing and their reversal,
 * database backup and sync, the internet check, and agent commissions. Its static seed and format
 * helpers are also called from other test classes, so they share its 14000 to 14999 id range and
 * its 2034 dates. The constructor runs SetUpRows before every test, so each test starts with that
 * range empty and the transaction sequence set back.
 */
using System;
using System.IO;
using System.Linq;
using Newtonsoft.Json.Linq;
using Xunit;

namespace Tests
{
    /// <summary>
    /// Support tools and system utilities (J13, J14) of WEBController.SupportToolsAndProducts.cs over HTTP, on rows in the 14000-14999 range
    /// dated 2034; SetUpRows clears that range and sets the transaction sequence, for the tests in other files that use it too.
    /// </summary>
    [Collection("WebHost")]
    public class SupportToolsTests
    {
        readonly WebHostProcess mHost;

        public SupportToolsTests(WebHostFixture pFixture)
        {
            mHost = pFixture.Host;
            SetUpRows();
        }

        /// <summary>
        /// Must run before any fixed-id insert in the 14000 range, or rows from an earlier test
        /// would clash.
        /// </summary>
        internal static void SetUpRows()
        {
            Rows.Clear(14000, 14999, "SdTransactions.TransactionID", "SdTransactions.ReservationID", "SdReservations.ReservationID", "SdAccounts.AccountID", "SdlPaymentTypes.PaymentTypeID",
                "SdlGLCodes.PaymentTypeID", "SdlPastelMappings.AccountID", "SdlPastelMappings.TransactionID", "SdSalesRecon.SalesReconID", "SdClosingStock.DayEndID",
                "SdlMonthEnds.MonthEndID", "SdlProductTypes.ProductTypeID", "SdlProducts.ProductID", "SdlStorageAreas.StorageAreaID", "SdStockBalances.ProductID",
                "SdPosTerminals.POSTerminalID", "SdGoodsReceivedDetails.ProductID", "SdlRecipes.ProductID", "SdContacts.ContactID");
            // The transaction numbers the program hands out run into the rows the tests put in (14020 on).
            Seed.Sql("DELETE FROM SdlSequences WHERE SequenceName = 'SdTransactions'");
            Seed.Sql("INSERT INTO SdlSequences (SequenceName, SequenceValue) VALUES ('SdTransactions', 14019)");
        }

        internal static DateTime Day(int pMonth, int pDay)
        {
            return new DateTime(2034, pMonth, pDay);
        }

        /// <summary>
        /// Formats a date as year-month-day and time with seconds, with no time zone.
        /// </summary>
        internal static string D(DateTime pDate)
        {
            return pDate.ToString("yyyy-MM-ddTHH:mm:ss");
        }

        /// <summary>
        /// Inserts a tax-free transaction for user 14000, with pDate as its effective, created and
        /// bank date. A null product, payment type or account leaves that column empty.
        /// </summary>
        internal static void Trans(int pID, int pResID, int? pProduct, int? pPaymentType, int? pAccount, decimal pAmount, DateTime pDate)
        {
            Rows.Insert("SdTransactions", "TransactionID, ReservationID, ProductID, PaymentTypeID, AccountID, Amount, Tax1, Tax1Perc, DateEffective, DateCreated, BankDate, UserID",
                Rows.V(pID, pResID, pProduct, pPaymentType, pAccount, pAmount, 0m, 0.0, pDate, pDate, pDate, 14000));
        }

        /// <summary>
        /// Posts JSON synchronously to the local service at port 19102, at /api/{kind}/Save for the
        /// given company. It blocks on each Result and parses the reply as a JSON object.
        /// </summary>
        internal static JObject PostToAccountingAPI(string pKind, int pCompany, string pJson)
        {
            var lReply = WebHostProcess.Http.PostAsync("http://127.0.0.1:19102/api/" + pKind + "/Save?companyid=" + pCompany,
                new System.Net.Http.StringContent(pJson, System.Text.Encoding.UTF8, "application/json")).Result;
            return JObject.Parse(lReply.Content.ReadAsStringAsync().Result);
        }

        // Replaces the file in one step, so the programs reading it beside the tests never see it half written.
        internal static void WriteConfig(string pFile, string pText)
        {
            // The temporary file sits next to the target, and File.Replace then swaps it in.
            File.WriteAllText(pFile + ".14000", pText);
            File.Replace(pFile + ".14000", pFile, null);
        }

        // J13: a day-end closed and then reversed leaves the transactions and closes as before it.
        [Fact]
        public void DayEndReversedLeavesTablesAsBefore()
        {
            Trans(14010, 14010, null, null, null, 75m, Day(2, 1));
            // A snapshot of three counts joined by commas: transactions with no SalesReconID, rows
            // in SdSalesRecon, and rows in SdClosingStock.
            Func<string> lState = () => string.Join(",", new[] { "SELECT COUNT(*) FROM SdTransactions WHERE SalesReconID IS NULL", "SELECT COUNT(*) FROM SdSalesRecon", "SELECT COUNT(*) FROM SdClosingStock" }
                .Select(q => Convert.ToInt32(BelraBex.SdlCache.Scalar(q))));
            string lBefore = lState();
            // Closing day-end 14010 for 1 February stamps transaction 14010 with it.
            // ReverseLastDayEnd returns the reversed id and puts the three counts back to the
            // snapshot.
            Assert.Equal("true", mHost.Post("UpdateDayEndID?pReconID=14010&pIncludeAccomm=true&pReconDate=2034-02-01&pCreatedUserID=14000&pDoClosingStock=true&pActiveUserID=14000",
                "{\"IncludeAccom\":true,\"DoClosingStock\":true}"));
            Assert.True(Seed.Exists("SELECT COUNT(*) FROM SdTransactions WHERE TransactionID = 14010 AND SalesReconID = 14010"));
            Assert.Equal("14010", mHost.Get("ReverseLastDayEnd"));
            Assert.Equal(lBefore, lState());
        }

        // J13: a day-end that a month-end took in is not reversed until the month-end is.
        [Fact]
        public void ReverseRefusedWhileAMonthEndHoldsTheDayEnd()
        {
            Trans(14011, 14011, null, null, null, 75m, Day(2, 2));
            mHost.Post("UpdateDayEndID?pReconID=14011&pIncludeAccomm=true&pReconDate=2034-02-02&pCreatedUserID=14000&pDoClosingStock=false&pActiveUserID=14000", "{\"IncludeAccom\":true}");
            // The month-end up to 28 February 23:59:59 takes in day-end 14011.
            Assert.Equal("true", mHost.Get("doMonthEnd?pMonthEndID=14011&pMonthEndDate=2034-02-28T23:59:59&pDetailedRadioButton=false&pMonthEndFilter=All&pAccountSummaryButton=false&pActiveUserID=14000"));
            // The refusal reaches the client as an HTTP error whose message mentions month-end,
            // and the day-end's row is kept.
            Assert.Contains("month-end", Assert.Throws<System.Net.Http.HttpRequestException>(() => mHost.Get("ReverseLastDayEnd")).Message);
            Assert.True(Seed.Exists("SELECT COUNT(*) FROM SdSalesRecon WHERE SalesReconID = 14011"));
            // Reversing the month-end first and then the day-end leaves transaction 14011 with
            // neither id.
            Assert.Equal("14011", mHost.Get("ReverseLastMonthEnd"));
            Assert.Equal("14011", mHost.Get("ReverseLastDayEnd"));
            Assert.False(Seed.Exists("SELECT COUNT(*) FROM SdTransactions WHERE TransactionID = 14011 AND (SalesReconID IS NOT NULL OR MonthEndID IS NOT NULL)"));
        }

        // J14: the database backed up to a file, its info synced into the shared database, and the internet check
        // following the address that Lordalia.config names.
        [Fact]
        public void SystemUtilities()
        {
            string lDir = Path.Combine(Path.GetTempPath(), "backup14000");
            Directory.CreateDirectory(lDir);
            // Deleting any earlier backup makes the content check below prove that this run wrote
            // the file.
            File.Delete(Path.Combine(lDir, "venue.bak"));
            Assert.Equal("true", mHost.Get("DataBaseBackup?pBackPath=" + Uri.EscapeDataString(lDir) + "&pBackFile=venue.bak&pVenueID=1"));
            Assert.Contains("sdtransactions", File.ReadAllText(Path.Combine(lDir, "venue.bak")));
            Assert.Equal("true", mHost.Get("SyncDatabaseInfo"));
            Assert.True(Seed.Exists("SELECT COUNT(*) FROM SdDatabases WHERE VenueID = 1 AND DatabaseName = 'Lordalia0101b'"));

            // The host reads this file beside the tests, so the original text is kept and restored
            // in finally.
            string lConfig = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Lordalia.config");
            string lOriginal = File.ReadAllText(lConfig);
            // Port 0 lets the system pick a free port, and the check address is pointed at it.
            // While the listener runs the check gives true; once it is stopped, the check gives
            // false.
            var lListener = new System.Net.Sockets.TcpListener(System.Net.IPAddress.Loopback, 0);
            lListener.Start();
            try
            {
                WriteConfig(lConfig, lOriginal.Replace("</AppSettings>", "<InternetCheckAddress>127.0.0.1:" + ((System.Net.IPEndPoint)lListener.LocalEndpoint).Port + "</InternetCheckAddress></AppSettings>"));
                Assert.Equal("true", mHost.Get("IsConnectedToInternet"));
                lListener.Stop();
                Assert.Equal("false", mHost.Get("IsConnectedToInternet"));
            }
            finally
            {
                // Stops the listener and restores the original config even when an assertion
                // fails.
                lListener.Stop();
                WriteConfig(lConfig, lOriginal);
            }
        }

        // J13: an agent's reservation gets the commission its percentage of the accommodation comes to, once.
        [Fact]
        public void CommissionsAreMadeWhatTheAgentsPercentageGives()
        {
            // A 10 percent agent. The two room charges of 500 make 1000 of accommodation, so the
            // commission is -100.
            Rows.Insert("SdAccounts", "AccountID, Name, CommissionPerc", Rows.V(14070, "Agent14070", 10.0));
            Rows.Insert("SdlProductTypes", "ProductTypeID, ProductTypeType, Name, IsActive", Rows.V(14070, 0, "Rooms14070", true));
            Rows.Insert("SdlProducts", "ProductID, ProductTypeID, Name, IsActive", Rows.V(14070, 14070, "Room14070", true));
            Rows.Insert("SdReservations", "ReservationID, ReservationStatusID, DateArrival, DateDepart, Agent_AccountID", Rows.V(14070, 3, Day(6, 1), Day(6, 3), 14070));
            Trans(14070, 14070, 14070, null, null, 500m, Day(6, 1));
            Trans(14071, 14070, 14070, null, null, 500m, Day(6, 2));
            // Running the check twice shows the second run adds nothing: one commission row
            // remains, summing to -100.
            for (int i = 0; i < 2; i++)
                Assert.Equal("true", mHost.Get("VerifyCommisions?pStartDate=2034-06-01&pEndDate=2034-06-30&pActiveUser=14000"));
            Assert.Equal(-100m, Convert.ToDecimal(BelraBex.SdlCache.Scalar("SELECT SUM(Amount) FROM SdTransactions WHERE ReservationID = 14070 AND ExpenseTypeID = 2")));
            Assert.Equal(1, Convert.ToInt32(BelraBex.SdlCache.Scalar("SELECT COUNT(*) FROM SdTransactions WHERE ReservationID = 14070 AND ExpenseTypeID = 2")));
        }
    }
}
