/*
 * These xUnit tests exercise back-office web actions through a shared host process: e-mail, users,
 * attachments, online orders, store setup, cash-ups, the own channel and several small saves. Each
 * test posts or gets JSON and checks the raw reply, then reads it back through another action, the
 * mail folder, a file or a direct query. The constructor runs before every test and resets rows in
 * the 12200 to 12299 range. It also seeds the product type and product that the order and store
 * tests use. Tests that change venue 1 settings put them back in finally blocks, because the
 * database is shared by the whole collection.
 */
using System;
using System.IO;
using System.Linq;
using Newtonsoft.Json.Linq;
using Xunit;

namespace Tests
{
    /// <summary>
    /// E-mail, users, attachments, online orders and store setup, cash-up button and the own
    /// channel of WEBController.cs over HTTP, on rows in the 12200 range.
    /// </summary>
    [Collection("WebHost")]
    public class BackOfficeTests
    {
        /// <summary>
        /// Host process taken from the collection fixture; every request in these tests goes
        /// through it.
        /// </summary>
        readonly WebHostProcess mHost;

        /// <summary>
        /// xUnit makes a new instance for each test, so this clearing and seeding runs before every
        /// test and each test starts from the same rows.
        /// </summary>
        public BackOfficeTests(WebHostFixture pFixture)
        {
            mHost = pFixture.Host;
            // Online order rows are removed by product and by the order test's customer name
            // rather than by ID, because the server assigns order IDs.
            Seed.Sql("DELETE FROM OnlineOrderItems WHERE ProductID BETWEEN 12200 AND 12299");
            Seed.Sql("DELETE FROM OnlineOrders WHERE CustomerName = 'Olga12'");
            Rows.Clear(12200, 12299, "SdUsers.UserID", "SdAttachments.ReservationID", "SdlProducts.ProductID", "SdlProductTypes.ProductTypeID", "SdPosTabItems.ProductID",
                "SdTransactions.TransactionID", "SdCashups.UserID", "SdPosTerminalCategories.POSTerminalID", "SdNotes.NoteID", "SdSalesRecon.SalesReconID");
            // Product type and product 12200 are priced 45; the online order test buys two, which
            // gives the line amount of 90 checked later.
            Rows.Insert("SdlProductTypes", "ProductTypeID, ProductTypeType, Name, IsActive", Rows.V(12200, 1, "Pizza12200", true));
            Rows.Insert("SdlProducts", "ProductID, ProductTypeID, Name, Price, IsActive", Rows.V(12200, 12200, "Margherita", 45m, true));
        }

        // J26: SendEmail hands the message to the mail server, which keeps it with its recipient and subject.
        [Fact]
        public void SendEmailDeliversToTheMailServer()
        {
            // A fresh Guid in the subject picks out this run's message among earlier deliveries in
            // the same mail folder.
            string lSubject = "BackOffice " + Guid.NewGuid();
            Assert.Equal("true", mHost.Post("SendEmail", "{\"To\":\"guest12200@example.com\",\"Subject\":\"" + lSubject + "\",\"Body\":\"Your stay\"}"));
            string lMail = null;
            // Delivery lands after the action returns, so the folder is polled up to 40 times with
            // 250 ms pauses, about ten seconds in all, until a file contains the subject.
            for (int i = 0; i < 40 && lMail == null; i++, System.Threading.Thread.Sleep(250))
                lMail = Directory.GetFiles("/var/mail/lordalia/new").Select(File.ReadAllText).FirstOrDefault(m => m.Contains(lSubject));
            Assert.NotNull(lMail);
            // Finding the recipient inside the stored message shows that the To field travelled
            // with the body and subject.
            Assert.Contains("guest12200@example.com", lMail);
        }

        // J27/J33: a saved user is known by name and password until set inactive.
        [Fact]
        public void UserSavedExistsUntilInactive()
        {
            Assert.Equal("true", mHost.Post("SaveUser", "{\"UserID\":12200,\"LoginName\":\"u12200\",\"FirstName\":\"Una\",\"Password\":\"pw\",\"IsActive\":true}"));
            // The second user has a different ID but the same login apart from letter case, and
            // the save is expected to be refused.
            Assert.Equal("false", mHost.Post("SaveUser", "{\"UserID\":12201,\"LoginName\":\"U12200\",\"Password\":\"x\",\"IsActive\":true}"));
            // UserExist takes a login and password pair and answers the user ID on a match; a
            // wrong password gives -1.
            Assert.Equal(new[] { "12200", "-1" }, new[] { mHost.Post("UserExist", "[\"u12200\",\"pw\"]"), mHost.Post("UserExist", "[\"u12200\",\"px\"]") });
            Assert.Equal("true", mHost.Post("SetIsActive", "{\"Type\":5,\"IDs\":[12200],\"IsActive\":false}"));
            // After the user is deactivated, the same correct credentials also give -1.
            Assert.Equal("-1", mHost.Post("UserExist", "[\"u12200\",\"pw\"]"));
        }

        // J26: a posted attachment is kept as a file in the venue's attachment folder and listed.
        [Fact]
        public void AttachmentKeptInTheVenueFolder()
        {
            // The attachment folder lives under the temp directory so the file can be read back
            // directly.
            string lFolder = Path.Combine(Path.GetTempPath(), "attachments12200");
            // Venue 1's AttachmentPath is pointed at the temp folder for this test; the finally
            // block sets it back to NULL even when an assertion fails.
            Seed.Sql("UPDATE SdVenues SET AttachmentPath = @p0 WHERE VenueID = 1", lFolder);
            try
            {
                // The file body travels as Base64 of UTF-8 text, and the reservation ID sits in
                // the query string.
                Assert.Equal("true", mHost.Post("PostLordaliaWebAttachmentFile?pAccountID=-1&pContactID=-1&pReservationID=12200&pActiveUserID=-1",
                    "{\"FileName\":\"id.txt\",\"Content\":\"" + Convert.ToBase64String(System.Text.Encoding.UTF8.GetBytes("passport 12200")) + "\"}"));
                // Single requires exactly one attachment for reservation 12200, which holds
                // because the constructor clears attachments of that reservation range.
                JToken lAttachment = JArray.Parse(mHost.Post("LoadLordaliaWebAttachments?pResID=12200&pAccountID=-1&pContactID=-1&pAttachmentIsNull=true", "null")).Single();
                Assert.Equal("id.txt", (string)lAttachment["FileName"]);
                // The stored file is named by the attachment ID, an underscore and the original
                // name: ID 8 gives "8_id.txt". It must hold the decoded text.
                Assert.Equal("passport 12200", File.ReadAllText(Path.Combine(lFolder, (int)lAttachment["AttachmentID"] + "_id.txt")));
            }
            finally
            {
                Seed.Sql("UPDATE SdVenues SET AttachmentPath = NULL WHERE VenueID = 1");
            }
        }

        // J05: an online order saved is turned into a POS table holding its lines, once.
        [Fact]
        public void OnlineOrderBecomesPOSTable()
        {
            // SaveOnlineOrder answers the new order's ID.
            int lOrder = int.Parse(mHost.Post("SaveOnlineOrder", "{\"CustomerName\":\"Olga12\",\"Items\":[{\"ProductID\":12200,\"Quantity\":2,\"Price\":45}]}"));
            // An order with no items is refused with -1.
            Assert.Equal("-1", mHost.Post("SaveOnlineOrder", "{\"CustomerName\":\"Olga12\",\"Items\":[]}"));
            string lTable = mHost.Post("CreateOnlineOrderPOSTable", "{\"OrderID\":" + lOrder + "}");
            // The table name comes back as a JSON string: for order 31 it reads "Online #31"
            // followed by the customer name.
            Assert.Equal("\"Online #" + lOrder + " Olga12\"", lTable);
            // A second call for the same order answers the same table name; the test name says the
            // table is made only once.
            Assert.Equal(lTable, mHost.Post("CreateOnlineOrderPOSTable", "{\"OrderID\":" + lOrder + "}"));
            // The POS line carries the order line's total, 2 × 45 = 90.
            Assert.True(Seed.Exists("SELECT COUNT(*) FROM SdPosTabItems WHERE ProductID = 12200 AND Amount = 90"));
        }

        // J03/J04: the store's settings, hours, logo, an added product, the terminal's categories
        // and the display sequence read back as saved.
        [Fact]
        public void StoreSetupSavedAndReadBack()
        {
            Assert.Equal("true", mHost.Post("SaveOnlineOrderingSetupSettings", "{\"IsActive\":true,\"StoreName\":\"Store12200\",\"POSTerminalID\":-1,\"NotifyUserID\":-1}"));
            // Each save is checked by loading the settings or hours back and comparing one field.
            Assert.Equal("Store12200", (string)JObject.Parse(mHost.Get("LoadOnlineOrderingExistingSettings"))["StoreName"]);
            Assert.Equal("true", mHost.Post("SaveOnlineOrderingOperatingHours", "{\"MondayOpen\":\"08:00\",\"MondayClose\":\"17:00\"}"));
            Assert.Equal("17:00", (string)JObject.Parse(mHost.Get("LoadExistingOperatingHours"))["MondayClose"]);
            Assert.Equal("true", mHost.Post("SaveOnlineOrderingSetupLogo", "{\"Logo\":\"AQID\"}"));
            Assert.Equal("true", mHost.Post("SaveOnlineOrderingSetupAddressBackGround", "{\"BackGround\":\"BAU=\"}"));
            // Logo and background are checked only for being stored, not compared byte for byte.
            Assert.True(Seed.Exists("SELECT COUNT(*) FROM OnlineOrderingSetup WHERE Logo IS NOT NULL AND AddressBackGround IS NOT NULL"));

            // The server assigns this product's ID, which may fall outside the cleared range, so
            // it is deleted explicitly after the checks.
            int lID = int.Parse(mHost.Post("SaveOnlineOrderingProductFromAdd", "{\"CategoryID\":12200,\"Name\":\"Funghi12200\",\"Price\":52}"));
            Assert.Equal("true", mHost.Post("SaveProductsList", "[{\"ProductID\":" + lID + ",\"Name\":\"Funghi\",\"Price\":55,\"DispSequence\":3,\"IsActive\":false}]"));
            // pViewInactive=true is needed because the list save just made the product inactive.
            JToken lProduct = JArray.Parse(mHost.Get("LoadOnlineOrderingProducts?pImages=false&pViewInactive=true")).Single(p => (int)p["ProductID"] == lID);
            // Name, price and active flag are joined into one string so a single assertion covers
            // all three; a JSON false prints as "False".
            Assert.Equal("Funghi 55 False", lProduct["Name"] + " " + (decimal)lProduct["Price"] + " " + lProduct["IsActive"]);
            Seed.Sql("DELETE FROM OnlineOrderingProducts WHERE ProductID = @p0", lID);
            Seed.Sql("DELETE FROM SdlProducts WHERE ProductID = @p0", lID);

            // Terminal 12200 lies in the range whose terminal-category rows the constructor
            // clears.
            Assert.Equal("true", mHost.Post("SaveCategoryToTerminal?pTerminalID=12200", "[{\"CategoryID\":12200,\"Selected\":true}]"));
            Assert.True((bool)JArray.Parse(mHost.Get("GetOnlineOrderingSelectedCategories?pTerminalID=12200")).Single(c => (int)c["CategoryID"] == 12200)["Selected"]);
            Assert.Equal("true", mHost.Post("SaveOnlineOrderingDisplaySequenceCategories", "[{\"CategoryID\":12200,\"DispSequence\":7}]"));
            Assert.Equal(7, (int)JArray.Parse(mHost.Get("LoadOnlineOrderingDisplaySequenceCategories")).Single(c => (int)c["CategoryID"] == 12200)["DispSequence"]);
        }

        // J06/J07: the cash-up button asks with the users' amounts, cashes up and consolidates
        // them; management shows each user's cash-ups in the dates.
        [Fact]
        public void CashupButtonConsolidatesUsers()
        {
            // Two users each have one payment dated now, stored negative like all payments in
            // these tests.
            Rows.Insert("SdUsers", "UserID, Username, Firstname, Lastname, IsActive", Rows.V(12210, "c1", "Cy", "One", true), Rows.V(12211, "c2", "Di", "Two", true));
            Rows.Insert("SdTransactions", "TransactionID, PaymentTypeID, Amount, DateEffective, UserID", Rows.V(12210, 1, -100m, DateTime.Now, 12210), Rows.V(12211, 1, -40m, DateTime.Now, 12211));
            // The message total is the payment amounts with their sign turned: 100 + 40 = 140.
            JObject lMessage = JObject.Parse(mHost.Post("CashupButtonMessage?pSingleUser=false&pActiveUserID=-1&pUserID=-1", "[{\"UserID\":12210},{\"UserID\":12211}]"));
            Assert.Equal(140m, (decimal)lMessage["Total"]);
            // Both users are cashed up together with 140 on hand; the reply carries a result and
            // the consolidated cash-up's ID.
            JObject lDone = JObject.Parse(mHost.Post("CashupButton?pActiveUserID=12210&pUserID=-1&ptotalCashOnHand=140", "[12210, 12211]"));
            Assert.True((bool)lDone["Result"]);
            // The query yields 1 only when exactly two cash-ups, one per user, point at that
            // consolidated ID.
            Assert.True(Seed.Exists("SELECT CASE WHEN COUNT(*) = 2 THEN 1 ELSE 0 END FROM SdCashups WHERE UserID IN (12210, 12211) AND Consolidated_CashupID = " + (int)lDone["ID"]));
            // Once cashed up, a single-user message for user 12210 answers Result false.
            Assert.False((bool)JObject.Parse(mHost.Post("CashupButtonMessage?pSingleUser=true&pActiveUserID=-1&pUserID=12210", "[]"))["Result"]);
            JToken lUser = JArray.Parse(mHost.Post("loadCashUpManagement", "{\"DateFrom\":\"" + DateTime.Today.ToString("yyyy-MM-dd") + "\",\"DateTo\":\"" + DateTime.Today.ToString("yyyy-MM-dd") + "\",\"UserID\":12210}")).Single();
            // User 12210 has one cash-up; its cash on hand is the 140 entered for both users,
            // while its total is its own 100.
            Assert.Equal(new[] { 1m, 140m, 100m }, new[] { (decimal)lUser["Cashups"], (decimal)lUser["CashOnHand"], (decimal)lUser["TotalAmount"] });
        }

        // J32: agents uploaded to the own channel are read back from the channel service.
        [Fact]
        public void OwnChannelAgentsReadBack()
        {
            Assert.True((bool)JObject.Parse(mHost.Post("UploadLordaliaChannelAgents?pVenueID=12200&pChannelID=1", "[{\"AgentID\":12200,\"Name\":\"Tours12200\",\"Email\":\"t@example.com\"}]"))["Result"]);
            Assert.Equal("Tours12200", (string)JArray.Parse(mHost.Get("GetLordaliaChannelAgents?pVenueID=12200&pChannelID=1")).Single()["Name"]);
        }

        // J09/J28/J37 and the reason, document and contract saves: each stores what it is given.
        [Fact]
        public void SmallSavesStore()
        {
            // The recon row starts at an opening balance of 0 so the update can be seen.
            Rows.Insert("SdSalesRecon", "SalesReconID, OpeningBalance", Rows.V(12200, 0m));
            Assert.Equal("true", mHost.Get("UpdateReconBalances?pReconID=12200&pOpeningBalance=1500&pDebtorLedgerOpening=250"));
            JObject lRecon = JObject.Parse(mHost.Get("GetAccountingReconBalances?pAccountingLedgerReconID=12200"));
            Assert.Equal(new[] { 1500m, 250m }, new[] { (decimal)lRecon["OpeningBalance"], (decimal)lRecon["DebtorLedgerOpening"] });

            // Venue 1's deposit percentages are read first so the finally block can restore them,
            // whatever their values.
            object lDeposit = BelraBex.SdlCache.Scalar("SELECT DepositPercentage FROM SdVenues WHERE VenueID = 1"), lConfDeposit = BelraBex.SdlCache.Scalar("SELECT ConfDepositPercentage FROM SdVenues WHERE VenueID = 1");
            Seed.Sql("UPDATE SdVenues SET DepositPercentage = 30, ConfDepositPercentage = 60 WHERE VenueID = 1");
            try
            {
                // The conference flag chooses between the two percentages, and each comes back
                // with one decimal place.
                Assert.Equal(new[] { "30.0", "60.0" }, new[] { mHost.Post("GetDepositPercFromRes", "{\"IsConference\":false}"), mHost.Post("GetDepositPercFromRes", "{\"IsConference\":true}") });
            }
            finally
            {
                Seed.Sql("UPDATE SdVenues SET DepositPercentage = @p0, ConfDepositPercentage = @p1 WHERE VenueID = 1", lDeposit, lConfDeposit);
            }

            Rows.Insert("SdNotes", "NoteID, Description, IsCompleted", Rows.V(12200, "Check minibar", false));
            // The body is an array holding a JSON text of note IDs and a number. The first
            // completion answers true and a repeat answers false, since the note is already
            // completed.
            Assert.Equal(new[] { "true", "false" }, new[] { mHost.Post("CompleteEmployeeTaskNotes", "[\"[12200]\", 12200]"), mHost.Post("CompleteEmployeeTaskNotes", "[\"[12200]\", 12200]") });

            Assert.Equal("true", mHost.Post("UpdateRoomStatus?pProductID=12200&pProductStatusID=3", ""));
            Assert.True(Seed.Exists("SELECT COUNT(*) FROM SdlProducts WHERE ProductID = 12200 AND ProductStatusID = 3"));

            // The reason ID is assigned by the server, so the row is removed by its description
            // afterwards.
            int lReason = (int)JObject.Parse(mHost.Post("SaveReservationReason", "{\"Description\":\"Wedding12200\"}"))["ReservationReasonID"];
            Assert.True(Seed.Exists("SELECT COUNT(*) FROM SdlReservationReasons WHERE ReservationReasonID = " + lReason + " AND Description = 'Wedding12200'"));
            Seed.Sql("DELETE FROM SdlReservationReasons WHERE Description = 'Wedding12200'");
            Assert.Equal("true", mHost.Post("SaveHTMLDoc", "{\"Name\":\"Doc12200\",\"HTMLText\":\"<p>Hi</p>\"}"));
            // A document saved through this action is expected to be stored with WebOnly set.
            Assert.True(Seed.Exists("SELECT COUNT(*) FROM SdHTMLDocs WHERE Name = 'Doc12200' AND WebOnly = 1"));
            Seed.Sql("DELETE FROM SdHTMLDocs WHERE Name = 'Doc12200'");
            Assert.True((bool)JObject.Parse(mHost.Post("SaveContractAgreement?pActiveUserID=-1", "{\"VenueID\":12200,\"ChannelID\":84,\"ContractStartDate\":\"2032-01-01\",\"CommissionPercentage\":15,\"Accepted\":true}"))["Result"]);
            Assert.True(Seed.Exists("SELECT COUNT(*) FROM SdChannelContracts WHERE VenueID = 12200 AND ChannelID = 84 AND CommissionPercentage = 15"));
            // Channel 12299 is expected to be refused, and nothing is stored for it.
            Assert.False((bool)JObject.Parse(mHost.Post("SaveContractAgreement?pActiveUserID=-1", "{\"VenueID\":12200,\"ChannelID\":12299,\"Accepted\":true}"))["Result"]);
        }

        // J27: a user's security copied to another user replaces that user's; the user's display name.
        [Fact]
        public void UsersSecurityCopiedToAnotherUser()
        {
            RatesTests.SetUpRows();
            // Users 13000 and 13001 lie outside the range the constructor clears.
            Rows.Insert("SdUsers", "UserID, Username, Firstname, Lastname, IsActive", Rows.V(13000, "a", "Ada", "Admin", true), Rows.V(13001, "b", "Ben", "Bell", true));
            Rows.Insert("SxUserPermissions", "UserID, PermissionID", Rows.V(13000, 5), Rows.V(13000, 7), Rows.V(13001, 9));
            Assert.Equal("true", mHost.Get("CopyUsersSecurity?pFromUserID=13000&pToUserID=13001"));
            // After the copy, user 13001 holds exactly user 13000's permission IDs, and its own
            // earlier permission is gone.
            Assert.Equal("[5,7]", mHost.Get("GetUsersSecurityIDValues?pUserID=13001"));
            // The display name is the first and last name joined by a space, returned as a JSON
            // string.
            Assert.Equal("\"Ben Bell\"", mHost.Get("GetUserDisplayName?pUserID=13001"));
        }
    }
}
