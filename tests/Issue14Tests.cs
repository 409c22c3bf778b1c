using System;
using System.IO;
using System.Linq;
using Newtonsoft.Json.Linq;
using Xunit;

namespace Tests
{
    /// <summary>
    /// The actions of WEBController.4.cs over HTTP (accounting export, support tools, refunds, reservation lists,
    /// products, stock, POS setup, system utilities), on rows in the 14000-14999 range dated 2034.
    /// </summary>
    [Collection("WebHost")]
    public class Issue14Tests
    {
        readonly WebHostProcess mHost;

        public Issue14Tests(WebHostFixture pFixture)
        {
            mHost = pFixture.Host;
            Rows.Clear(14000, 14999, "SdTransactions.TransactionID", "SdTransactions.ReservationID", "SdReservations.ReservationID", "SdAccounts.AccountID", "SdlPaymentTypes.PaymentTypeID",
                "SdlGLCodes.PaymentTypeID", "SdlPastelMappings.AccountID", "SdlPastelMappings.TransactionID", "SdSalesRecon.SalesReconID", "SdClosingStock.DayEndID",
                "SdlMonthEnds.MonthEndID", "SdlProductTypes.ProductTypeID", "SdlProducts.ProductID", "SdlStorageAreas.StorageAreaID", "SdStockBalances.ProductID",
                "SdPosTerminals.POSTerminalID", "SdGoodsReceivedDetails.ProductID", "SdlRecipes.ProductID", "SdContacts.ContactID");
            // The transaction numbers the program hands out run into the rows the tests put in (14020 on).
            Seed.Sql("DELETE FROM SdlSequences WHERE SequenceName = 'SdTransactions'");
            Seed.Sql("INSERT INTO SdlSequences (SequenceName, SequenceValue) VALUES ('SdTransactions', 14019)");
        }

        static DateTime Day(int pMonth, int pDay)
        {
            return new DateTime(2034, pMonth, pDay);
        }

        static string D(DateTime pDate)
        {
            return pDate.ToString("yyyy-MM-ddTHH:mm:ss");
        }

        static void Trans(int pID, int pResID, int? pProduct, int? pPaymentType, int? pAccount, decimal pAmount, DateTime pDate)
        {
            Rows.Insert("SdTransactions", "TransactionID, ReservationID, ProductID, PaymentTypeID, AccountID, Amount, Tax1, Tax1Perc, DateEffective, DateCreated, BankDate, UserID",
                Rows.V(pID, pResID, pProduct, pPaymentType, pAccount, pAmount, 0m, 0.0, pDate, pDate, pDate, 14000));
        }

        static JObject PostToAccountingAPI(string pKind, int pCompany, string pJson)
        {
            var lReply = WebHostProcess.Http.PostAsync("http://127.0.0.1:19102/api/" + pKind + "/Save?companyid=" + pCompany,
                new System.Net.Http.StringContent(pJson, System.Text.Encoding.UTF8, "application/json")).Result;
            return JObject.Parse(lReply.Content.ReadAsStringAsync().Result);
        }

        // J11: an export is created for the day's payments, refused while a GL code or an account number is missing,
        // closed and posted; a receipt naming an unknown cash-sale customer is refused, and once the customer exists the
        // accounting API keeps the account's customer and both receipts.
        [Fact]
        public void AccountingExportValidatedAndPosted()
        {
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
            Trans(14000, 14000, null, 14000, 14000, -120m, Day(1, 10));
            Trans(14001, 14000, null, 14000, null, -30m, Day(1, 10));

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
            int lCashSale = (int)PostToAccountingAPI("Customer", lCompany, "{\"Name\":\"Cash Sales\"}")["ID"];
            Seed.Sql("UPDATE SdVenues SET PastelCashSaleID = @p0 WHERE VenueID = 1", lCashSale);
            Assert.Equal("true", mHost.Get("PostToPastel?pAccountingExportID=" + lExport));
            Assert.Equal("true", mHost.Get("LastCloseHasExportDate"));

            JArray lKept = JArray.Parse(WebHostProcess.Http.GetStringAsync("http://127.0.0.1:19102/api/Documents?companyid=" + lCompany).Result);
            JToken lCustomer = lKept.Single(d => (string)d["Kind"] == "Customer" && (string)d["Document"]["AccountNumber"] == "C14000");
            Assert.Equal(new[] { "-120|" + lCustomer["ID"], "-30|" + lCashSale },
                lKept.Where(d => (string)d["Kind"] == "CustomerReceipt").Select(d => (decimal)d["Document"]["Total"] + "|" + (int)d["Document"]["CustomerId"]).OrderBy(s => s));
        }

        // J13: a day-end closed and then reversed leaves the transactions and closes as before it.
        [Fact]
        public void DayEndReversedLeavesTablesAsBefore()
        {
            Trans(14010, 14010, null, null, null, 75m, Day(2, 1));
            Func<string> lState = () => string.Join(",", new[] { "SELECT COUNT(*) FROM SdTransactions WHERE SalesReconID IS NULL", "SELECT COUNT(*) FROM SdSalesRecon", "SELECT COUNT(*) FROM SdClosingStock" }
                .Select(q => Convert.ToInt32(BelraBex.SdlCache.Scalar(q))));
            string lBefore = lState();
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
            Assert.Equal("true", mHost.Get("doMonthEnd?pMonthEndID=14011&pMonthEndDate=2034-02-28T23:59:59&pDetailedRadioButton=false&pMonthEndFilter=All&pAccountSummaryButton=false&pActiveUserID=14000"));
            Assert.Contains("month-end", Assert.Throws<System.Net.Http.HttpRequestException>(() => mHost.Get("ReverseLastDayEnd")).Message);
            Assert.True(Seed.Exists("SELECT COUNT(*) FROM SdSalesRecon WHERE SalesReconID = 14011"));
            Assert.Equal("14011", mHost.Get("ReverseLastMonthEnd"));
            Assert.Equal("14011", mHost.Get("ReverseLastDayEnd"));
            Assert.False(Seed.Exists("SELECT COUNT(*) FROM SdTransactions WHERE TransactionID = 14011 AND (SalesReconID IS NOT NULL OR MonthEndID IS NOT NULL)"));
        }

        // J17: an overpaid reservation is listed for a refund, refunded, and then owes nothing.
        [Fact]
        public void RefundOfAnOverpayment()
        {
            Rows.Insert("SdReservations", "ReservationID, ReservationStatusID, DateArrival, DateDepart", Rows.V(14020, 3, Day(3, 1), Day(3, 2)));
            Trans(14020, 14020, null, null, null, 100m, Day(3, 1));
            Trans(14021, 14020, null, 1, null, -150m, Day(3, 1));
            Assert.Equal("-50.0000", mHost.Get("GetRefundReservationBalance?pResID=14020"));
            Assert.Equal("true", mHost.Get("CheckRefund?pResID=14020"));
            Assert.Contains(JArray.Parse(mHost.Get("GetRefundReservations?pShowProcessed=false")), r => (int)r["ReservationID"] == 14020);
            Assert.Equal("true", mHost.Get("CreateRefund?pResID=14020&pAccountID=0&pAmount=50&pRefundTypeID=1&pActiveUserID=14000&pTerminalID=T1&pConfID=0"));
            Assert.Equal("0.0000", mHost.Get("GetRefundReservationBalance?pResID=14020"));
            Assert.Equal(50m, (decimal)JArray.Parse(mHost.Get("GetRefundTransactions?pResID=14020")).Single()["Amount"]);
            Assert.DoesNotContain(JArray.Parse(mHost.Get("GetRefundReservations?pShowProcessed=false")), r => (int)r["ReservationID"] == 14020);
            Assert.True((bool)JArray.Parse(mHost.Get("GetRefundReservations?pShowProcessed=true")).Single(r => (int)r["ReservationID"] == 14020)["Processed"]);
        }

        // J19, J20: cancelled and restored reservations, arrivals ready for check-in, departures and no-shows.
        [Fact]
        public void ReservationLists()
        {
            Rows.Insert("SdReservations", "ReservationID, ReservationStatusID, DateArrival, DateDepart, Adults", Rows.V(14030, 5, Day(4, 1), Day(4, 3), 1),
                Rows.V(14031, 1, Day(4, 1), Day(4, 3), 1), Rows.V(14032, 2, Day(3, 30), Day(4, 1), 1));
            Trans(14030, 14032, null, null, null, 40m, Day(3, 30));
            Assert.Equal("true", mHost.Get("UpdateRestoredID?pResID=14030&pRestoredID=14031"));
            Assert.Equal(14031, (int)JArray.Parse(mHost.Get("GetCancelledReservationStruct?pFutureChecked=false")).Single(r => (int)r["ReservationID"] == 14030)["RestoredID"]);
            Assert.Equal(new[] { 14031 }, JArray.Parse(mHost.Get("loadReadyForCheckInReservations?pArrivalDate=2034-04-01&pCheckAllGuests=false")).Select(r => (int)r["ReservationID"]));
            Assert.Empty(JArray.Parse(mHost.Get("loadReadyForCheckInReservations?pArrivalDate=2034-04-01&pCheckAllGuests=true")));
            Assert.Equal(40m, (decimal)JArray.Parse(mHost.Get("loadReadyForCheckOutReservations?pDepartureDate=2034-04-01")).Single()["Balance"]);
            Assert.Equal(new[] { 14031 }, JArray.Parse(mHost.Get("LoadNoShowReservations?pByArrivalDate=true&pByBalance=false&pArrivalDate=2034-04-01")).Select(r => (int)r["ReservationID"]));
        }

        // J34: products listed in their display sequence after one is moved, and the category's product list.
        [Fact]
        public void ProductsInDisplaySequence()
        {
            Rows.Insert("SdlProductTypes", "ProductTypeID, ProductTypeType, Name, IsActive", Rows.V(14040, 1, "Bar14040", true));
            Rows.Insert("SdlProducts", "ProductID, ProductTypeID, Name, IsActive, DispSequence, IsSmallerUnit", Rows.V(14040, 14040, "Wine14040", true, 30, false),
                Rows.V(14041, 14040, "Beer14041", true, 10, false), Rows.V(14042, 14040, "Tot14042", true, 20, true));
            Assert.Equal("true", mHost.Get("SetProductSequence?pProductID=14040&pIndex=5"));
            Assert.Equal(new[] { 14040, 14041, 14042 }, JArray.Parse(mHost.Get("GetProductDisplaySequences")).Select(p => (int)p["ProductID"]).Where(id => id >= 14040 && id <= 14042));
            Assert.Equal(new[] { 14040, 14041 }, JArray.Parse(mHost.Get("LoadProductsListStruct?pCategoryID=14040&pSubCategoryID=0&pShowSmallerUnits=false&pSearchStr=")).Select(p => (int)p["ProductID"]));
            Assert.Equal("true", mHost.Get("CheckProductsOnProductType?pProductTypeID=14040"));
            Assert.Equal("Wine14040", (string)JObject.Parse(mHost.Get("LoadProduct1?pProductTypeID=14040&pProductID=14040"))["Name"]);
        }

        // J35: a product's stock over two storage areas, its last purchase price and the recipes holding it.
        [Fact]
        public void StockOverStorageAreas()
        {
            Rows.Insert("SdlProducts", "ProductID, Name, IsActive", Rows.V(14050, "Gin14050", true), Rows.V(14051, "GinTonic14051", true));
            Rows.Insert("SdlStorageAreas", "StorageAreaID, Name, IsActive", Rows.V(14050, "Store14050", true), Rows.V(14051, "Bar14051", true));
            Rows.Insert("SdStockBalances", "StorageAreaID, ProductID, Balance", Rows.V(14050, 14050, 5m), Rows.V(14051, 14050, 7.5m));
            Rows.Insert("SdGoodsReceivedDetails", "OrderNumber, ProductID, UnitPrice", Rows.V("PO14050", 14050, 80m), Rows.V("PO14051", 14050, 95m));
            Rows.Insert("SdlRecipes", "Recipe_ProductID, ProductID, Quantity, DateEffective", Rows.V(14051, 14050, 0.05m, Day(5, 1)));
            Assert.Equal("12.5000", mHost.Get("GetProductBalanceInAllStorageAreas?pProductID=14050"));
            Assert.Equal(2, JArray.Parse(mHost.Get("LoadAllStorageAreas")).Count(a => (int)a["StorageAreaID"] >= 14050 && (int)a["StorageAreaID"] <= 14051));
            Assert.Equal("95.0000", mHost.Get("GetProductLastPrice?pProductID=14050"));
            Assert.Equal(new[] { 14051 }, JArray.Parse(mHost.Get("LoadRecipeProductsContainingProduct?pProductID=14050&pForDate=2034-05-02")).Select(p => (int)p["ProductID"]));
            Assert.Empty(JArray.Parse(mHost.Get("LoadRecipeProductsContainingProduct?pProductID=14050&pForDate=2034-04-30")));
        }

        // J36: the POS terminals and the printers they print on.
        [Fact]
        public void PosTerminalsAndPrinters()
        {
            Rows.Insert("SdPosTerminals", "POSTerminalID, TerminalNo, TerminalName, PrinterName, OrderPrinterName", Rows.V(14060, "T14060", "Bar14060", "Receipts14060", "Kitchen14060"),
                Rows.V(14061, "T14061", "Pool14061", "Receipts14060", null));
            Assert.Equal(new[] { "Bar14060", "Pool14061" }, JArray.Parse(mHost.Get("LoadAllTerminals")).Select(t => (string)t["TerminalName"]).Where(n => n == "Bar14060" || n == "Pool14061"));
            Assert.Equal(new[] { "Kitchen14060", "Receipts14060" }, JArray.Parse(mHost.Get("loadTerminalPrinters")).Select(p => (string)p).Where(p => p.Contains("14060")));
        }

        // J14: the database backed up to a file, its info synced into the shared database, and the internet check
        // following the address that Lordalia.config names.
        [Fact]
        public void SystemUtilities()
        {
            string lDir = Path.Combine(Path.GetTempPath(), "backup14000");
            Directory.CreateDirectory(lDir);
            File.Delete(Path.Combine(lDir, "venue.bak"));
            Assert.Equal("true", mHost.Get("DataBaseBackup?pBackPath=" + Uri.EscapeDataString(lDir) + "&pBackFile=venue.bak&pVenueID=1"));
            Assert.Contains("sdtransactions", File.ReadAllText(Path.Combine(lDir, "venue.bak")));
            Assert.Equal("true", mHost.Get("SyncDatabaseInfo"));
            Assert.True(Seed.Exists("SELECT COUNT(*) FROM SdDatabases WHERE VenueID = 1 AND DatabaseName = 'Lordalia0101b'"));

            string lConfig = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Lordalia.config");
            string lOriginal = File.ReadAllText(lConfig);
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
                lListener.Stop();
                WriteConfig(lConfig, lOriginal);
            }
        }

        // Replaces the file in one step, so the programs reading it beside the tests never see it half written.
        static void WriteConfig(string pFile, string pText)
        {
            File.WriteAllText(pFile + ".14000", pText);
            File.Replace(pFile + ".14000", pFile, null);
        }

        // J13: an agent's reservation gets the commission its percentage of the accommodation comes to, once.
        [Fact]
        public void CommissionsAreMadeWhatTheAgentsPercentageGives()
        {
            Rows.Insert("SdAccounts", "AccountID, Name, CommissionPerc", Rows.V(14070, "Agent14070", 10.0));
            Rows.Insert("SdlProductTypes", "ProductTypeID, ProductTypeType, Name, IsActive", Rows.V(14070, 0, "Rooms14070", true));
            Rows.Insert("SdlProducts", "ProductID, ProductTypeID, Name, IsActive", Rows.V(14070, 14070, "Room14070", true));
            Rows.Insert("SdReservations", "ReservationID, ReservationStatusID, DateArrival, DateDepart, Agent_AccountID", Rows.V(14070, 3, Day(6, 1), Day(6, 3), 14070));
            Trans(14070, 14070, 14070, null, null, 500m, Day(6, 1));
            Trans(14071, 14070, 14070, null, null, 500m, Day(6, 2));
            for (int i = 0; i < 2; i++)
                Assert.Equal("true", mHost.Get("VerifyCommisions?pStartDate=2034-06-01&pEndDate=2034-06-30&pActiveUser=14000"));
            Assert.Equal(-100m, Convert.ToDecimal(BelraBex.SdlCache.Scalar("SELECT SUM(Amount) FROM SdTransactions WHERE ReservationID = 14070 AND ExpenseTypeID = 2")));
            Assert.Equal(1, Convert.ToInt32(BelraBex.SdlCache.Scalar("SELECT COUNT(*) FROM SdTransactions WHERE ReservationID = 14070 AND ExpenseTypeID = 2")));
        }

        // J24: birthdays and anniversaries in a range over the year's end, whatever the year of the date kept.
        [Fact]
        public void BirthdaysAndAnniversariesInTheRange()
        {
            Rows.Insert("SdContacts", "ContactID, FirstName, LastName, Birthday, Anniversary", Rows.V(14080, "Ann", "Jan14080", new DateTime(1980, 1, 2), new DateTime(2001, 6, 1)),
                Rows.V(14081, "Bob", "Dec14081", new DateTime(1975, 12, 30), null), Rows.V(14082, "Cy", "Mar14082", new DateTime(1990, 3, 1), new DateTime(2010, 12, 31)));
            Assert.Equal(new[] { "Bob Dec14081", "Ann Jan14080" }, JArray.Parse(mHost.Get("GetBirthdays?pStartDate=2034-12-20&pEndDate=2035-01-10")).Select(c => (string)c["Name"]).Where(n => n.Contains("140")));
            Assert.Equal(new[] { "Cy Mar14082" }, JArray.Parse(mHost.Get("GetAnniversaries?pStartDate=2034-12-20&pEndDate=2035-01-10")).Select(c => (string)c["Name"]).Where(n => n.Contains("140")));
        }
    }
}
