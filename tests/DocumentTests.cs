/*
 * Drives the web host over HTTP and checks its replies and the database for reservation
 * soft-locks, room-change logging, document flags, HTML bookmark filling and tag parsing, guest
 * registration setup, online ordering areas and ESD signing. Before each test the constructor
 * deletes rows keyed 6000-6999 from every table in Keys and repoints venue 1's device and guest
 * API settings, so each test starts from the same state as long as its rows stay in that range.
 * Writes go through Seed.Sql with positional @pN parameters, while Value reads back through the
 * program's own DatabaseHandler. The ESD test also calls a non-public checksum routine by
 * reflection and briefly points the venue at a socket listener of its own.
 */
using System;
using System.Data;
using System.Linq;
using System.Reflection;
using Newtonsoft.Json.Linq;
using Xunit;

namespace Tests
{
    /// <summary>
    /// The soft-lock, document, bookmark, guest registration, online ordering area and ESD actions of
    /// WEBHOST.cs over HTTP, one test a job (J42-J48), on rows seeded in the
    /// 6000-6999 range of venue 1, which points at the ESD and guest API stand-ins
    /// (bash stubs/start-devices.sh); and the ESD frame's checksum.
    /// </summary>
    [Collection("WebHost")]
    public class DocumentTests
    {
        // Table.Key of every kind of row seeded or made, cleared by range before each test.
        static readonly string[] Keys = { "SsOpenReservations.ReservationID", "GarletorChangedRooms.ReservationID", "ReservationDocuments.ReservationID",
            "SdESDConfirmations.InvoiceID", "SxInvoiceTransaction.InvoiceID", "SdInvoices.InvoiceID", "SdTransactions.TransactionID", "SdlLevies.LevyID" };
        /// <summary>
        /// The host process comes from the collection fixture and is shared by every test in the
        /// WebHost collection; xUnit runs a collection's tests one at a time, so tests never
        /// overlap on this host or on venue 1's settings.
        /// </summary>
        readonly WebHostProcess mHost;

        /// <summary>
        /// Clears the range and points venue 1 at the stand-ins, with an ESD start date after every
        /// invoice so that signing one invoice retries no other.
        /// </summary>
        public DocumentTests(WebHostFixture pFixture)
        {
            mHost = pFixture.Host;
            // Each Keys entry is split at its dot into table and key column, so every entry must
            // hold exactly one dot, with the table first.
            foreach (string[] lKey in Keys.Select(k => k.Split('.')))
                Seed.Sql("DELETE FROM " + lKey[0] + " WHERE " + lKey[1] + " BETWEEN @p0 AND @p1", 6000, 6999);
            // This is an UPDATE rather than an INSERT, so venue 1 must already exist for the
            // device and guest API settings to take effect.
            Seed.Sql("UPDATE SdVenues SET ESDHostName = @p0, ESDPort = @p1, ESDStartDate = @p2, CRSAddress = @p3 WHERE VenueID = 1",
                "127.0.0.1", 19100, new DateTime(2100, 1, 1), "http://127.0.0.1:19101/");
        }

        static void Insert(string pTable, string pColumns, params object[] pValues)
        {
            Seed.Sql("INSERT INTO " + pTable + " (" + pColumns + ") VALUES (" + string.Join(", ", pValues.Select((v, i) => "@p" + i)) + ")", pValues);
        }

        /// <summary>
        /// The first column of the first row pSql reads, each value a parameter.
        /// </summary>
        static object Value(string pSql, params object[] pValues)
        {
            // The handler is disposed when the using block ends, after the single read below.
            using (var lDB = DatabaseHandlers.DatabaseHandler.GetDatabaseHandler())
            {
                lDB.CreateCommand(pSql);
                for (int i = 0; i < pValues.Length; i++)
                    lDB.AddParameter("@p" + i, new System.Data.SqlClient.SqlParameter("@p" + i, pValues[i]).DbType, pValues[i]);
                // With no rows this gives null; a NULL in the first column comes back as DBNull
                // rather than null.
                using (var lReader = lDB.ExecuteReader())
                    return lReader.Read() ? lReader[0] : null;
            }
        }

        /// <summary>
        /// The body defaults to empty for actions that take all of their input from the query
        /// string.
        /// </summary>
        string Post(string pAction, string pJson = "")
        {
            return mHost.Post(pAction, pJson);
        }

        // J42: a reservation opened is held by its user until removed; others see the holder.
        [Fact]
        public void ReservationSoftLocksHoldAndRelease()
        {
            // The same body, reservation 6000 with group folio 0, is posted by every caller in the
            // first half of the test, so only the query string differs between calls.
            string lRes = "{\"ReservationID\":6000,\"GroupReservationFolio\":0}";
            // With no holder passed (pUserID -1) the reply is false and 6000 becomes the holder,
            // as the next GetUserID shows.
            Assert.Equal("false", Post("ReservationExist?pUserID=-1&pResetToActive=false&pActiveUserID=6000", lRes));
            // Another user is told who holds the reservation, and the holder itself gets -1.
            Assert.Equal("6000", mHost.Get("GetUserID?pResID=6000&pGroupResID=0&pActiveUserID=6001"));
            Assert.Equal("-1", mHost.Get("GetUserID?pResID=6000&pGroupResID=0&pActiveUserID=6000"));
            // While the reservation is held, right-click on it is refused.
            Assert.Equal("false", mHost.Get("MayRightClickOnOpenRes?pResID=6000&pGroupResID=0"));
            // Held by 6000: 6001 is told so, unless it takes the reservation over.
            Assert.Equal("true", Post("ReservationExist?pUserID=6000&pResetToActive=false&pActiveUserID=6001", lRes));
            // With pResetToActive true, 6001 takes the hold over instead of being told the
            // reservation is held, so 6000 now sees 6001 as the holder.
            Assert.Equal("false", Post("ReservationExist?pUserID=6000&pResetToActive=true&pActiveUserID=6001", lRes));
            Assert.Equal("6001", mHost.Get("GetUserID?pResID=6000&pGroupResID=0&pActiveUserID=6000"));
            // The current holder releases the reservation, and right-click is allowed again.
            Assert.Equal("true", Post("RemoveReservation?pResID=6000&pUserID=6001"));
            Assert.Equal("true", mHost.Get("MayRightClickOnOpenRes?pResID=6000&pGroupResID=0"));

            // User 6002 opens reservation 6001 inside group folio 6009, and 6003 opens the
            // stand-alone reservation 6002; the replies are not checked.
            Post("ReservationExist?pUserID=-1&pResetToActive=false&pActiveUserID=6002", "{\"ReservationID\":6001,\"GroupReservationFolio\":6009}");
            Post("ReservationExist?pUserID=-1&pResetToActive=false&pActiveUserID=6003", "{\"ReservationID\":6002,\"GroupReservationFolio\":0}");
            // With pResID 0 the lookup goes by group alone and finds 6002's hold through folio
            // 6009.
            Assert.Equal("6002", mHost.Get("GetUserID?pResID=0&pGroupResID=6009&pActiveUserID=6000"));
            // Only user 6002's holds are dropped, so reservation 6001 is freed while 6003's hold
            // on reservation 6002 stays until RemoveAllReservations.
            Assert.Equal("true", Post("RemoveUserReservations?pActiveUserID=6002"));
            Assert.Equal("true", mHost.Get("MayRightClickOnOpenRes?pResID=6001&pGroupResID=0"));
            Assert.Equal("false", mHost.Get("MayRightClickOnOpenRes?pResID=6002&pGroupResID=0"));
            Assert.Equal("true", Post("RemoveAllReservations"));
            Assert.Equal("true", mHost.Get("MayRightClickOnOpenRes?pResID=6002&pGroupResID=0"));
        }

        // J43: a room change is logged with the time it was made.
        [Fact]
        public void ChangedRoomIsLogged()
        {
            // The lower bound is a minute early so that small clock differences between the test
            // and the stored time don't matter; the check only requires a recent time, not an
            // exact one.
            DateTime lBefore = DateTime.Now.AddMinutes(-1);
            Assert.Equal("true", Post("AddChangedRoom?pReservationID=6000&pOldProductID=6001&pNewProductID=6002"));
            // Exactly one row must match all three IDs and the recent time, so a second insert for
            // the same change would fail the count.
            Assert.Equal(1, Convert.ToInt32(Value("SELECT COUNT(*) FROM GarletorChangedRooms WHERE ReservationID = @p0 AND OldProductID = @p1 AND NewProductID = @p2 AND DateChanged > @p3",
                6000, 6001, 6002, lBefore)));
        }

        // J44: each Set...Sent call sets its flag on the reservation's one row; Save writes them all.
        [Fact]
        public void DocumentFlagsAreSetAndSaved()
        {
            // The setters' replies are not checked; only the loaded document row is asserted.
            Post("SetEGuestSent?pReservationID=6000");
            Post("SetDepositInvoiceSent?pReservationID=6000");
            Post("SetConfirmationSent?pReservationID=6000");
            JObject lDocs = JObject.Parse(mHost.Get("LoadReservationDocuments?pReservationID=6000"));
            // The flags are read in the order listed, so the expected array lines up position by
            // position: the three set above are true and the two not yet set are false.
            Assert.Equal(new[] { true, true, true, false, false }, new[] { "eGuestSent", "DepositInvoiceSent", "ConfirmationSent", "eGuestRecieved", "AutoCancelWarningSent" }.Select(f => (bool)lDocs[f]));

            Post("SetEGuestRecieved?pReservationID=6000");
            Post("SetAutoCancelSent?pReservationID=6000");
            // With pSent=false the same setter clears its flag, while the calls without pSent set
            // it to true.
            Post("SetConfirmationSent?pReservationID=6000&pSent=false");
            lDocs = JObject.Parse(mHost.Get("LoadReservationDocuments?pReservationID=6000"));
            Assert.Equal(new[] { true, false }, new[] { "AutoCancelWarningSent", "ConfirmationSent" }.Select(f => (bool)lDocs[f]));
            Assert.True((bool)lDocs["eGuestRecieved"]);

            // The loaded object is edited and posted back whole, so Save receives the full set of
            // flags, not just the one that changed.
            lDocs["DepositInvoiceSent"] = false;
            Assert.Equal("true", Post("SaveReservationDocuments", lDocs.ToString()));
            Assert.False((bool)JObject.Parse(mHost.Get("LoadReservationDocuments?pReservationID=6000"))["DepositInvoiceSent"]);
            // After five setter calls, a clear and a save there is still a single row, so each
            // call updates the reservation's row instead of adding one.
            Assert.Equal(1, Convert.ToInt32(Value("SELECT COUNT(*) FROM ReservationDocuments WHERE ReservationID = @p0", 6000)));
        }

        // J45: a document's and a statement's bookmarks are filled with the lines and payment links.
        [Fact]
        public void HtmlBookmarksAreFilled()
        {
            // The deposit of 250.5 must come back with two decimals as 250.50 in the deposit link
            // checked below.
            JObject lRes = new JObject { ["ReservationID"] = 6000, ["ContactID"] = 6000, ["DepositAmount"] = 250.5m };
            // One room charge of 1000 (2 x 500) and one card payment of -400; together they give
            // the 600.00 total asserted below.
            JArray lLines = JArray.FromObject(new object[] {
                new { mDateEffectiveShort = "01/03/2031", mDescription = "Garden Suite 6000", mProductID = 6000, mPackageID = -1, mQuantity = 2, mUnitPrice = 500m, mAmount = 1000m, mTax = 130m,
                    mTransacts = new[] { new { TransactionID = 6000, ProductID = 6000, Amount = 1000m, Tax1 = 130m } } },
                new { mBankDateShort = "02/03/2031", mDescription = "Card 6000", mPaymentTypeID = 6000, mPackageID = -1, mQuantity = 1, mUnitPrice = -400m, mAmount = -400m,
                    mTransacts = new[] { new { TransactionID = 6001, ProductID = 0, Amount = -400m, Tax1 = 0m } } } });
            // The action's arguments are posted as a JSON array in parameter order: template,
            // document type, reservation, lines and three further values. The reply is a JSON
            // string, so JToken.Parse unwraps it to raw HTML.
            string lHtml = (string)JToken.Parse(Post("LoadHTMLDocWithVariables",
                new JArray("<p>[Transactions]</p><p>PayAccount</p><p>PayDeposit</p>", (int)BelraBex.Enums.HTMLDocType.TaxInvoice, lRes, lLines, 0, 6000, 0).ToString()));
            Assert.DoesNotContain("[Transactions]", lHtml);
            Assert.Contains(">Garden Suite 6000<", lHtml);
            Assert.Contains(">Card 6000<", lHtml);
            // The total is matched together with its closing tags, so a 600.00 somewhere else in
            // the document does not satisfy the check.
            Assert.Contains("600.00</span></th>", lHtml);
            // PayAccount becomes a banking link built on the CRSAddress set in the constructor,
            // with a URL-encoded description that ends in the folio number.
            Assert.Contains("http://127.0.0.1:19101/WebApps/banking?description=Payment%20-%20Folio%206000%20-%201", lHtml);
            Assert.Contains("&resid=6000&accid=0&cntid=6000&download=false&venueid=1'", lHtml);
            // PayDeposit carries the reservation's DepositAmount.
            Assert.Contains("&amount=250.50'", lHtml);

            // A reservation statement's debtor: one invoice of 1000 with balance 600, a -400
            // allocation against it from EFT 6001, and the payments EFT 6001 (-500) and EFT 6002
            // (-100).
            JObject lDebtor = new JObject
            {
                ["ReservationID"] = 6000,
                ["DebtorInvoices"] = new JArray(new JObject { ["mInvoiceID"] = 6000, ["mDate"] = "2031-03-02", ["mDescription"] = "Stay 6000", ["mTotal"] = 1000m, ["balance"] = 600m }),
                ["PaymentAllocations"] = new JArray(new JObject { ["mTransactionID"] = 6001, ["mInvoiceID"] = 6000, ["mDate"] = "2031-03-03", ["mDescription"] = "EFT 6001", ["mAmount"] = -400m }),
                ["DebtorPayments"] = new JArray(new JObject { ["mTransactionID"] = 6001, ["mDate"] = "2031-03-03", ["mDescription"] = "EFT 6001", ["mAmount"] = -500m },
                    new JObject { ["mTransactionID"] = 6002, ["mDate"] = "2031-03-04", ["mDescription"] = "EFT 6002", ["mAmount"] = -100m })
            };
            // Statement bookmarks take the same first four arguments plus the debtor, the
            // statement range and a statement type; the lines array is empty because the rows come
            // from the debtor.
            lHtml = (string)JToken.Parse(Post("DoStatementBookmarks", new JArray("<div>[Transactions]</div>PayAccount", (int)BelraBex.Enums.HTMLDocType.TaxInvoice, lRes,
                new JArray(), 0, 0, lDebtor, "2031-03-01", "2031-03-31", (int)BelraBex.SdhHTMLDoc.StatementType.Custom).ToString()));
            Assert.DoesNotContain("[Transactions]", lHtml);
            Assert.Contains(">Invoice 6000<", lHtml);
            Assert.Contains(">Stay 6000<", lHtml);
            Assert.Contains(">EFT 6001<", lHtml);
            Assert.Contains(">1000.00<", lHtml);
            Assert.Contains(">600.00<", lHtml);
            // The unallocated -100 of EFT 6001 and then EFT 6002 bring the running balance to 400.
            string lRow = lHtml.Substring(lHtml.IndexOf("EFT 6002"));
            Assert.Contains(">400.00<", lRow.Substring(0, lRow.IndexOf("</tr>")));
            Assert.Contains("&resid=6000&accid=0&cntid=6000&download=false&venueid=1'", lHtml);
        }

        // J45: an account statement shows each invoice net of its allocations, which are negative.
        [Fact]
        public void AccountStatementShowsInvoicesNetOfAllocations()
        {
            // An AccountID in place of a ReservationID makes this an account statement; the
            // invoice total of 1173 less the -173 allocation is shown as 1000.
            JObject lDebtor = new JObject
            {
                ["AccountID"] = 6000,
                ["DebtorInvoices"] = new JArray(new JObject { ["mInvoiceID"] = 6000, ["mDate"] = "2031-03-02", ["mDescription"] = "Stay 6000", ["mTotal"] = 1173m, ["balance"] = 1000m }),
                ["PaymentAllocations"] = new JArray(new JObject { ["mTransactionID"] = 6001, ["mInvoiceID"] = 6000, ["mDate"] = "2031-03-03", ["mDescription"] = "EFT 6001", ["mAmount"] = -173m })
            };
            string lHtml = (string)JToken.Parse(Post("DoStatementBookmarks", new JArray("<div>[Transactions]</div>", (int)BelraBex.Enums.HTMLDocType.TaxInvoice, new JObject(),
                new JArray(), 0, 0, lDebtor, "2031-03-01", "2031-03-31", (int)BelraBex.SdhHTMLDoc.StatementType.Custom).ToString()));
            Assert.Contains(">1000.00<", lHtml);
            // 1346 is 1173 + 173; its absence shows that the negative allocation is subtracted
            // from the total, not added to it.
            Assert.DoesNotContain(">1346.00<", lHtml);
        }

        // J45: on an account statement the allocation rows leave the running balance as the net invoice left it.
        [Fact]
        public void AccountStatementBalanceCountsAllocationsOnce()
        {
            // Invoice 6010 nets to 1000 - 250 = 750 and invoice 6011 adds 480, so the running
            // balance must reach 1230; counting the allocation row a second time would leave 980
            // instead.
            JObject lDebtor = new JObject
            {
                ["AccountID"] = 6010,
                ["DebtorInvoices"] = new JArray(new JObject { ["mInvoiceID"] = 6010, ["mDate"] = "2031-03-02", ["mDescription"] = "Stay 6010", ["mTotal"] = 1000m, ["balance"] = 750m },
                    new JObject { ["mInvoiceID"] = 6011, ["mDate"] = "2031-03-04", ["mDescription"] = "Stay 6011", ["mTotal"] = 480m, ["balance"] = 480m }),
                ["PaymentAllocations"] = new JArray(new JObject { ["mTransactionID"] = 6012, ["mInvoiceID"] = 6010, ["mDate"] = "2031-03-03", ["mDescription"] = "EFT 6012", ["mAmount"] = -250m })
            };
            string lHtml = (string)JToken.Parse(Post("DoStatementBookmarks", new JArray("<div>[Transactions]</div>", (int)BelraBex.Enums.HTMLDocType.TaxInvoice, new JObject(),
                new JArray(), 0, 0, lDebtor, "2031-03-01", "2031-03-31", (int)BelraBex.SdhHTMLDoc.StatementType.Custom).ToString()));
            Assert.Contains(">1230.00<", lHtml);
        }

        // J45: the HTML parser reads each tag's name and its quoted, unquoted and bare attributes, and rebuilds the tag.
        [Fact]
        public void HtmlTagsAreParsedAndRebuilt()
        {
            // The HTML is posted as a one-element array; each tag comes back as a Key/Value pair,
            // with Value the tag's text and Key its parsed form. The text between tags is not
            // listed.
            JArray lTags = JArray.Parse(Post("ParseHTMLTags", new JArray("<p>Hi <a href=\"x y\" class=b checked>there</a></p>").ToString()));
            Assert.Equal(new[] { "<p>", "<a href=\"x y\" class=b checked>", "</a>", "</p>" }, lTags.Select(t => (string)t["Value"]));
            JToken lA = lTags[1]["Key"];
            Assert.Equal("a", (string)lA["Name"]);
            // The quotes are removed from a quoted value, an unquoted value is kept as written,
            // and a bare attribute gets an empty value.
            Assert.Equal(new[] { "href=x y", "class=b", "checked=" }, lA["List"].Select(a => (string)a["Name"] + "=" + (string)a["Value"]));
        }

        // J46: the guest registration setup is stored on the guest web API and read back from it.
        [Fact]
        public void GuestRegistrationSetupRoundTrips()
        {
            // One field is visible and enforced and the other is neither, so both states of each
            // flag must survive the round trip.
            string lSetup = "{\"Fields\":[{\"Description\":\"Passport\",\"DisplayText\":\"Passport number 6000\",\"DisplayOrder\":1,\"Visible\":true,\"Enforced\":true}," +
                "{\"Description\":\"Vehicle\",\"DisplayText\":\"Car registration 6000\",\"DisplayOrder\":2,\"Visible\":false,\"Enforced\":false}]}";
            Assert.Equal("true", Post("SaveSetupInfo", lSetup));
            // DeepEquals compares the JSON trees, so the order of properties within an object and
            // any whitespace don't matter, but every value and the order of the Fields array do.
            Assert.True(JToken.DeepEquals(JObject.Parse(lSetup), JObject.Parse(mHost.Get("LoadGuestRegistrationSetup"))));
        }

        // J47: the supported areas are saved as one row and loaded back as lists.
        [Fact]
        public void OnlineOrderingAreasRoundTrip()
        {
            // Suburbs is left empty so that an empty list must also come back as an empty array; a
            // missing or null Suburbs would fail DeepEquals.
            string lAreas = "{\"Countries\":[\"Zambia\",\"South Africa\"],\"Provinces\":[\"Lusaka 6000\"],\"Cities\":[\"Lusaka\",\"Livingstone\"],\"Suburbs\":[]}";
            Assert.Equal("true", Post("SaveOnlineOrderingSupportedAreas", lAreas));
            Assert.True(JToken.DeepEquals(JObject.Parse(lAreas), JObject.Parse(mHost.Get("LoadOnlineOrderingSupportedAreas"))));
            // The count covers the whole table with no range filter, so a save must leave exactly
            // one row in it.
            Assert.Equal(1, Convert.ToInt32(Value("SELECT COUNT(*) FROM OnlineOrderingSupportedAreas")));
        }

        // J48: the device reports its tax rates, signs an invoice (a room with VAT and a tourism levy) and then its credit note.
        [Fact]
        public void EsdSignsInvoiceAndCreditNote()
        {
            // The device is reached at the host and port set in the constructor; a device that
            // answers gives Result true with an empty message.
            JObject lStatus = JObject.Parse(mHost.Get("CheckESDStatus"));
            Assert.True((bool)lStatus["Result"]);
            Assert.Equal("", (string)lStatus["MessageText"]);

            // Seeds a levy of 1.5, then an invoice for reservation 6000 with a room charge of 116
            // including 16 tax, and a 1.5 levy transaction tied back to that charge through
            // LevySource_TransactionID.
            Insert("SdlLevies", "LevyID, Name, Description, Amount, AmountType, IsActive", 6000, "Tourism levy 6000", "Tourism", 1.5, 0, true);
            Insert("SdInvoices", "InvoiceID, DateCreated, IssueDate, ReservationID, UserID, ESDPrinted, IsCancelled, IsProforma", 6000, new DateTime(2031, 3, 5), new DateTime(2031, 3, 5), 6000, 6000, false, false, false);
            Insert("SdTransactions", "TransactionID, ReservationID, ProductID, Amount, Tax1, Comments", 6000, 6000, 6000, 116m, 16m, "Garden Suite 6000");
            Insert("SdTransactions", "TransactionID, ReservationID, LevyID, LevySource_TransactionID, Amount, Tax1, Comments", 6001, 6000, 6000, 6000, 1.5m, 0m, "Tourism levy 6000");
            // Both transactions are linked to invoice 6000, each link row with amount 0.
            foreach (int lTrans in new[] { 6000, 6001 })
                Insert("SxInvoiceTransaction", "InvoiceID, TransactionID, Amount, IsCancelled, IsAllocated", 6000, lTrans, 0m, false, false);

            // pExpTransID -1 signs the invoice itself; the reply is the invoice as JSON, carrying
            // the device's number and fiscal code.
            JObject lInvoice = JObject.Parse(Post("SignInvoice?pInvoiceID=6000&pExpTransID=-1"));
            Assert.True((bool)lInvoice["ESDPrinted"]);
            Assert.Matches("^[0-9]{8}$", (string)lInvoice["ESDInvoiceNumber"]);
            Assert.Matches("^[0-9]{20}$", (string)lInvoice["FiscalCode"]);
            // The fiscal code in the reply must equal the one stored in the invoice's confirmation
            // row that is not a credit note.
            Assert.Equal((string)lInvoice["FiscalCode"], Value("SELECT FiscalCode FROM SdESDConfirmations WHERE InvoiceID = @p0 AND IsCreditNote = @p1", 6000, false));

            // Passing a transaction ID instead of -1 produces the credit note, stored as a second
            // confirmation row with IsCreditNote true; the reply itself is not checked.
            Post("SignInvoice?pInvoiceID=6000&pExpTransID=6000");
            string lCreditNo = (string)Value("SELECT InvoiceNumber FROM SdESDConfirmations WHERE InvoiceID = @p0 AND IsCreditNote = @p1", 6000, true);
            Assert.Matches("^[0-9]{8}$", lCreditNo);
            // The credit note must get its own device number, different from the invoice's.
            Assert.NotEqual((string)lInvoice["ESDInvoiceNumber"], lCreditNo);

            // a device that closes the connection without a reply gives no status, and no hang
            var lSilentDevice = new System.Net.Sockets.TcpListener(System.Net.IPAddress.Loopback, 0);
            // Port 0 lets the operating system choose a free port, which is read back from
            // LocalEndpoint below.
            lSilentDevice.Start();
            // Accepts one connection and closes it at once without writing anything, so the host
            // sees the socket end with no reply.
            lSilentDevice.BeginAcceptSocket(r => lSilentDevice.EndAcceptSocket(r).Close(), null);
            // Only the port changes; the next test's constructor sets it back.
            Seed.Sql("UPDATE SdVenues SET ESDPort = @p0 WHERE VenueID = 1", ((System.Net.IPEndPoint)lSilentDevice.LocalEndpoint).Port);
            Assert.False((bool)JObject.Parse(mHost.Get("CheckESDStatus"))["Result"]);
            lSilentDevice.Stop();
        }

        // The ESD frame's checksum, as the program computes it (low byte first): CRC-16, polynomial 0x8005, start 0.
        [Fact]
        public void EsdFrameChecksum()
        {
            // The checksum routine is private and static, so it is found by reflection; if its
            // name or binding changes, GetMethod returns null and the Invoke below throws.
            MethodInfo lCrc = typeof(BelraBex.InspurESDInterface).GetMethod("cal_crc", BindingFlags.NonPublic | BindingFlags.Static);
            byte[] lFrame = { 0x1A, 0x5D, 0x01, 0x00, 0x00, 0x00, 0x02, 0x7B, 0x7D };
            // The routine takes the buffer and a byte count, and returns the two checksum bytes in
            // the order asserted here.
            Assert.Equal(new byte[] { 0x20, 0x92 }, (byte[])lCrc.Invoke(null, new object[] { lFrame, lFrame.Length }));
            // Changing only the last byte must change the checksum.
            lFrame[8] = 0x7E;
            Assert.NotEqual(new byte[] { 0x20, 0x92 }, (byte[])lCrc.Invoke(null, new object[] { lFrame, lFrame.Length }));
        }
    }
}
