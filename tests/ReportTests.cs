/*
 * Seeds reservations, transactions, contacts, products, quotes and invoices with keys in 5000-5999
 * and asserts on the report, workbook and POS feed replies of the web host for them. Each test's
 * constructor clears that range in every Keys table and seeds shared users, product types,
 * products, rates, reasons, a business source, a payment type and three guests; Res, Trans and
 * Cancelled build rows on top of those, and Set applies per-test column overrides. Report replies
 * are Sections holding Columns and Rows of Cells, and Rows, Index, Column and Cell pick values out
 * by heading text, so most assertions don't depend on column positions. Tables outside Keys, such
 * as SdSMS, are cleared by the test that seeds them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json.Linq;
using Xunit;

namespace Tests
{
    /// <summary>
    /// The report and POS feed actions of WEBHOST.cs over HTTP, one test a job, on rows seeded in the
    /// 5000-5999 range of venue 1 in 2031.
    /// </summary>
    [Collection("WebHost")]
    public class ReportTests
    {
        /// <summary>
        /// A query fragment covering the whole of March, used by most reports; several tests rely
        /// on the end date being inclusive.
        /// </summary>
        const string March = "pStartDate=2031-03-01&pEndDate=2031-03-31";
        /// <summary>
        /// A status filter for reports that read their statuses from a JSON body: arrivals and
        /// confirmed stays.
        /// </summary>
        const string Statuses = "{\"Arrival\":true,\"Confirmed\":true}";
        // Table.Key of every kind of row seeded, cleared by range before each test.
        static readonly string[] Keys = { "SdReservations.ReservationID", "SdTransactions.TransactionID", "SdContacts.ContactID", "SdUsers.UserID",
            "SdlProducts.ProductID", "SdlProductTypes.ProductTypeID", "SdlRateNames.RateNameID", "SdlReservationReasons.ReservationReasonID",
            "SdlReferals.ReferalID", "SdlPaymentTypes.PaymentTypeID", "SdlMealCategories.MealCategoryID", "GuestOnlineComments.ReservationID",
            "SdQuotes.QuoteID", "SdQuoteTransactions.QuoteID", "SdPosTerminals.POSTerminalID", "SdPosTerminalCategories.POSTerminalID",
            "SdlSubCategories.SubCategoryID", "SdlProductModifiers.ModifierID", "SdAccounts.AccountID", "SdInvoices.InvoiceID", "SxInvoiceTransaction.InvoiceID" };
        /// <summary>
        /// Shared with every test in the WebHost collection, which xUnit runs one at a time.
        /// </summary>
        readonly WebHostProcess mHost;

        /// <summary>
        /// Clears the range and seeds what every job uses: users 5000-5001, a room (5000, type 5000 accommodation) and a
        /// bar product (5001, type 5001 extras), rates, reasons, a business source, a payment type and three guests.
        /// </summary>
        public ReportTests(WebHostFixture pFixture)
        {
            mHost = pFixture.Host;
            // All deletes run before any seeding, so each test starts with only the constructor's
            // rows plus its own.
            foreach (string[] lKey in Keys.Select(k => k.Split('.')))
                Seed.Sql("DELETE FROM " + lKey[0] + " WHERE " + lKey[1] + " BETWEEN @p0 AND @p1", 5000, 5999);
            // Each V(...) is one row; Insert writes all rows of a table in a single statement.
            Insert("SdUsers", "UserID, Username, Firstname, Lastname, IsActive", V(5000, "rita5000", "Rita", "Porter", true), V(5001, "sam5001", "Sam", "Slate", true));
            // Both product types and both products belong to venue 1, the venue every reservation
            // below uses.
            Insert("SdlProductTypes", "ProductTypeID, ProductTypeType, Name, Description, IsActive, VenueID", V(5000, 0, "Suites5000", "Suites", true, 1), V(5001, 1, "Drinks5001", "Cold drinks", true, 1));
            Insert("SdlProducts", "ProductID, ProductTypeID, Name, Description, IsActive, VenueID", V(5000, 5000, "RM5000", "Garden Suite", true, 1), V(5001, 5001, "Lager5001", "Draught", true, 1));
            Insert("SdlRateNames", "RateNameID, Name, IsActive, IsPackage", V(5000, "Rack5000", true, false), V(5001, "Promo5001", true, false));
            Insert("SdlReservationReasons", "ReservationReasonID, Description", V(5000, "Leisure5000"), V(5001, "Business5001"));
            Insert("SdlReferals", "ReferalID, Name", V(5000, "Web5000"));
            Insert("SdlPaymentTypes", "PaymentTypeID, Name, IsActive", V(5000, "Card5000", true));
            // Guest 5000 has an email and a mobile number, 5001 only an email, and 5002 neither;
            // the Mobile and quote email assertions depend on this difference.
            Insert("SdContacts", "ContactID, FirstName, LastName, EmailAddress, TelNumberCell",
                V(5000, "Ann", "Archer", "ann@example.com", "0825550000"), V(5001, "Ben", "Baker", "ben@example.com", null), V(5002, "Cal", "Cooper", null, null));
        }

        /// <summary>
        /// Midnight of day pDay in the month and year every seeded stay uses.
        /// </summary>
        static DateTime Mar(int pDay)
        {
            return new DateTime(2031, 3, pDay);
        }

        /// <summary>
        /// Lets rows be written inline and passed together as the params object[][] of Insert.
        /// </summary>
        static object[] V(params object[] pValues)
        {
            return pValues;
        }

        /// <summary>
        /// Inserts one row per value list, each value a parameter.
        /// </summary>
        static void Insert(string pTable, string pColumns, params object[][] pRows)
        {
            // The counter runs across all rows, so the placeholders continue from one row to the
            // next: two rows of three values give (@p0, @p1, @p2), (@p3, @p4, @p5), matching the
            // flattened values passed as parameters. string.Join enumerates the rows once, so each
            // placeholder is numbered once.
            int lParam = 0;
            Seed.Sql("INSERT INTO " + pTable + " (" + pColumns + ") VALUES " + string.Join(", ", pRows.Select(r => "(" + string.Join(", ", r.Select(v => "@p" + lParam++)) + ")")),
                pRows.SelectMany(r => r).ToArray());
        }

        /// <summary>
        /// Sets columns of the row whose pKey is pID, each value a parameter.
        /// </summary>
        static void Set(string pTable, string pKey, int pID, params (string Column, object Value)[] pValues)
        {
            // With no columns nothing runs, so Res and Trans can always call Set. The key takes
            // the placeholder after the last column: two columns give @p0 and @p1 with WHERE key =
            // @p2, and pID is appended as the last value.
            if (pValues.Length > 0)
                Seed.Sql("UPDATE " + pTable + " SET " + string.Join(", ", pValues.Select((c, i) => c.Column + " = @p" + i)) + " WHERE " + pKey + " = @p" + pValues.Length,
                    pValues.Select(c => c.Value).Concat(new object[] { pID }).ToArray());
        }

        /// <summary>
        /// An active, confirmed stay of venue 1 in room 5000 for two adults on rate 5000, reason 5000 and source 5000,
        /// created on 1 Feb 2031 by user 5000 (also responsible), with pSet on top.
        /// </summary>
        static void Res(int pID, int pContact, DateTime pArrive, int pNights, params (string, object)[] pSet)
        {
            // The stay has status 1, is active, and is neither a no-show nor tentative; DateDepart
            // is the arrival plus pNights, so a three-night stay from the 10th departs on the
            // 13th.
            Insert("SdReservations", "ReservationID, ContactID, ProductID, RateNameID, Adults, DateArrival, DateDepart, ReservationStatusID, IsActive, NoShow, IsTentative, " +
                "VenueID, DateCreated, UserID, Responsible_UserID, ReferalID, ReservationReasonID",
                V(pID, pContact, 5000, 5000, 2, pArrive, pArrive.AddDays(pNights), 1, true, false, false, 1, new DateTime(2031, 2, 1), 5000, 5000, 5000, 5000));
            // Overrides run as a second UPDATE after the insert, so they can replace any inserted
            // column, including setting ReferalID to null.
            Set("SdReservations", "ReservationID", pID, pSet);
        }

        /// <summary>
        /// The columns of a stay that user 5000 cancelled on pOn, a month after it was made.
        /// </summary>
        static (string, object)[] Cancelled(DateTime pOn)
        {
            // DateCreated here replaces the creation date Res inserts, putting the stay's creation
            // a month before its cancellation.
            return new (string, object)[] { ("IsActive", false), ("CancelDate", pOn), ("Cancel_UserID", 5000), ("CancelReason", "Flight cancelled"), ("DateCreated", pOn.AddMonths(-1)) };
        }

        /// <summary>
        /// A charge of product pProduct or, without a product, a payment of type 5000, made by user 5000 on pDate.
        /// </summary>
        static void Trans(int pID, int pRes, int? pProduct, decimal pAmount, DateTime pDate, params (string, object)[] pSet)
        {
            // With a product the row is a charge with no payment type; without one it is a payment
            // of type 5000. Tax starts at 0, and the effective, bank and created dates all equal
            // pDate unless pSet overrides them.
            Insert("SdTransactions", "TransactionID, ReservationID, ProductID, PaymentTypeID, Amount, Tax1, DateEffective, BankDate, DateCreated, UserID, IsCashSale, VenueID",
                V(pID, pRes, pProduct, pProduct == null ? 5000 : (object)null, pAmount, 0m, pDate, pDate, pDate, 5000, false, 1));
            Set("SdTransactions", "TransactionID", pID, pSet);
        }

        /// <summary>
        /// The report an action answers (GET, or POST with pJson), which must have a section.
        /// </summary>
        JObject Report(string pAction, string pJson = null)
        {
            // GETs when pJson is null and POSTs otherwise; an empty string still POSTs.
            JObject lReport = JObject.Parse(pJson == null ? mHost.Get(pAction) : mHost.Post(pAction, pJson));
            // A report without sections fails here, before Rows can index into it.
            Assert.NotEmpty(lReport["Sections"]);
            return lReport;
        }

        static List<string[]> Rows(JObject pReport, int pSection = 0)
        {
            // Each row becomes the Text of its cells; a row can have fewer cells than there are
            // columns, which Column and Cell guard against with a length check.
            return pReport["Sections"][pSection]["Rows"].Select(r => r["Cells"].Select(c => (string)c["Text"]).ToArray()).ToList();
        }

        static int Index(JObject pReport, string pColumn, int pSection)
        {
            // Headings must match exactly; an absent heading gives -1, which makes Column and Cell
            // throw rather than pass.
            return pReport["Sections"][pSection]["Columns"].Select(c => (string)c["Text"]).ToList().IndexOf(pColumn);
        }

        /// <summary>
        /// The values under pColumn, sorted: the rows a report lists, without blank cells and total rows.
        /// </summary>
        static string[] Column(JObject pReport, string pColumn, int pSection = 0)
        {
            int lIndex = Index(pReport, pColumn, pSection);
            // Values are sorted as strings with the default comparer, which matches numeric order
            // only for numbers of equal length, such as folios 5000 and 5002.
            return Rows(pReport, pSection).Where(r => r.Length > lIndex && r[lIndex] != "" && !r[lIndex].StartsWith("Total")).Select(r => r[lIndex]).OrderBy(v => v).ToArray();
        }

        /// <summary>
        /// The value under pColumn in the one row whose pKeyColumn holds pKey.
        /// </summary>
        static string Cell(JObject pReport, string pKeyColumn, string pKey, string pColumn, int pSection = 0)
        {
            int lKey = Index(pReport, pKeyColumn, pSection);
            // Single fails the test when the key matches no row or more than one.
            return Rows(pReport, pSection).Single(r => r.Length > lKey && r[lKey] == pKey)[Index(pReport, pColumn, pSection)];
        }

        static List<string> Field(string pBody, string pField)
        {
            // Takes one field from each item of the JSON array, in the order of the reply.
            return JArray.Parse(pBody).Select(i => (string)i[pField]).ToList();
        }

        // J01: the reservation reports list the stays that match, with their guest and amounts.
        [Fact]
        public void ReservationReportsListTheMatchingStays()
        {
            // Stay 5000 is the reference stay: it arrives on the 10th for three nights, is a
            // website booking with voucher V5000 and remarks, and is created at 10:00 on the day
            // the capture-date query at the end uses as both start and end.
            Res(5000, 5000, Mar(10), 3, ("Child1", 1), ("Voucher", "V5000"), ("FromOwnWebsite", true), ("WebResNumber", "S-5000"), ("Remarks", "Sea view"),
                ("DateCreated", new DateTime(2031, 2, 2, 10, 0, 0)));
            // Stay 5001 shares 5000's voucher and website flags but arrives a month later, so
            // every March report below must leave it out.
            Res(5001, 5001, Mar(10).AddMonths(1), 2, ("Voucher", "V5000"), ("FromOwnWebsite", true), ("WebResNumber", "S-5001"));
            // Stay 5002 differs from 5000 in rate, reason, responsible user and voucher, and is
            // booked by account 5000, so the rate, reason, voucher and employee filters keep only
            // 5000.
            Res(5002, 5002, Mar(20), 2, ("RateNameID", 5001), ("ReservationReasonID", 5001), ("Responsible_UserID", 5001), ("Voucher", "V5002"), ("Other_AccountID", 5000));
            Insert("SdAccounts", "AccountID, Name, AccountTypeID", V(5000, "Acme5000", 1));
            // A 1500 room charge and a -750 payment on stay 5000 give the Accom, Payments and
            // 50.00% figures below.
            Trans(5000, 5000, 5000, 1500, Mar(10));
            Trans(5001, 5000, null, -750, Mar(10));

            JObject lReport = Report("GenerateArrivalsAndDeparturesReport?" + March + "&pArrival=true&pDeparture=true&pCheckResStatus=false", "{\"Folio\":true}");
            Assert.Equal(new[] { "5000", "5002" }, Column(lReport, "Folio"));
            Assert.Equal("Ann Archer", Cell(lReport, "Folio", "5000", "Guest"));
            Assert.Equal("0825550000", Cell(lReport, "Folio", "5000", "Mobile"));
            Assert.Equal("10/03/2031", Cell(lReport, "Folio", "5000", "Arrival"));
            Assert.Equal("3", Cell(lReport, "Folio", "5000", "Nights"));
            Assert.Equal("Leisure5000", Cell(lReport, "Folio", "5000", "Reason"));
            // The second section is checked only for its row count.
            Assert.Equal(2, Rows(lReport, 1).Count);
            // The optional columns have their headings in both sections, and Booked By names the stay's account.
            lReport = Report("GenerateArrivalsAndDeparturesReport?" + March + "&pArrival=true&pDeparture=true&pCheckResStatus=false", "{\"Folio\":true,\"BookedBy\":true,\"Remarks\":true}");
            // A stay without an account shows Guest under Booked By, while 5002 shows its
            // account's name.
            Assert.Equal(new[] { "Guest", "Acme5000", "Sea view" }, new[] { Cell(lReport, "Folio", "5000", "Booked By"), Cell(lReport, "Folio", "5002", "Booked By"), Cell(lReport, "Folio", "5000", "Remarks") });
            // The second section is keyed by guest name instead of folio.
            Assert.Equal("Acme5000", Cell(lReport, "Guest", "Cal Cooper", "Booked By", 1));
            lReport = Report("GenerateReservationByPayPercentageReport?" + March + "&mInclConfRes=false");
            Assert.Equal(new[] { "5000", "5002" }, Column(lReport, "Folio"));
            // 750 paid of 1500 charged gives 50.00%.
            Assert.Equal("50.00%", Cell(lReport, "Folio", "5000", "Payment %"));

            // Shared flags for the reservation list reports: in-house, provisional, active-out,
            // confirmed, checked-out and arrival stays are included, tentative and departure are
            // off, and every optional column is off.
            string lFlags = "&mTentative=false&mInHouse=true&mProvisional=true&mActiveOut=true&mConfirmed=true&mCheckedOut=true&mArrival=true&mArrivalAndStayOver=false" +
                "&mCaptureDate=false&mDeparture=false&mNationality=false&mBusSource=false&mCarReg=false&mBookedBy=false&mResText1=false&mResType=false&mResText2=false" +
                "&mRemarks=false&mEta=false&mEtd=false&mProvince=false&mPayResp=false&mDiscount=false&mResStatus=false";
            // Each tuple gives an action, an optional JSON body (null means GET) and the expected
            // folios; every report must also show stay 5000 with the same guest, amounts and user.
            foreach (var (lAction, lJson, lFolios) in new[] {
                ("GenerateReservationListReport?" + March + lFlags, null, new[] { "5000", "5002" }),
                ("GenerateReservationByRateReport?" + March + lFlags + "&mSelectedRate=5000", null, new[] { "5000" }),
                ("GenerateReservationByReasonReport?" + March + lFlags + "&mResReason=5000", null, new[] { "5000" }),
                ("GenerateOwnWebsiteReport?" + March + lFlags, null, new[] { "5000" }),
                ("GenerateReservationByVoucherReport?" + March + "&pVoucher=V5000", Statuses, new[] { "5000" }),
                ("GenerateReservationByEmployeeReport?" + March + "&pEmployee=5000", Statuses, new[] { "5000" }) })
            {
                lReport = Report(lAction, lJson);
                Assert.Equal(lFolios, Column(lReport, "Folio"));
                // These reports put the surname first, unlike the arrivals report above.
                Assert.Equal("Archer Ann", Cell(lReport, "Folio", "5000", "Guest"));
                // Amounts carry the currency prefix and a thousands separator, and a negative
                // amount puts its sign before the prefix.
                Assert.Equal("R 1,500.00", Cell(lReport, "Folio", "5000", "Accom"));
                Assert.Equal("-R 750.00", Cell(lReport, "Folio", "5000", "Payments"));
                Assert.Equal("rita5000", Cell(lReport, "Folio", "5000", "Username"));
            }
            // The optional columns are read where they stand, and the capture date takes in the whole end day.
            lReport = Report("GenerateReservationByEmployeeReport?" + March + "&pEmployee=5000", "{\"Arrival\":true,\"Confirmed\":true,\"Remarks\":true}");
            Assert.Equal("Sea view", Cell(lReport, "Folio", "5000", "Remarks"));
            // The flags are edited by string replacement to turn arrival off and capture date on;
            // only stay 5000 was created on this day, at 10:00, while the other stays keep Res's
            // default creation date.
            lReport = Report("GenerateReservationListReport?pStartDate=2031-02-02&pEndDate=2031-02-02" + lFlags.Replace("mArrival=true", "mArrival=false").Replace("mCaptureDate=false", "mCaptureDate=true"));
            Assert.Equal(new[] { "5000" }, Column(lReport, "Folio"));
        }

        // J02: the standalone POS loads the active terminals, rates, categories, products, modifiers and users.
        [Fact]
        public void PosFeedServesWhatIsActive()
        {
            // Terminal 5000 is linked only to category 5001, so food type 5002 must not appear in
            // its category list.
            Insert("SdPosTerminals", "POSTerminalID, TerminalNo, TerminalName", V(5000, "T5000", "Bar5000"));
            Insert("SdlProductTypes", "ProductTypeID, ProductTypeType, Name, Description, IsActive", V(5002, 1, "Food5002", "Kitchen", true));
            Insert("SdPosTerminalCategories", "POSTerminalID, CategoryID", V(5000, 5001));
            // Two subcategories of type 5001, of which only Beers5000 is active.
            Insert("SdlSubCategories", "SubCategoryID, CategoryID, Name, IsActive, DispSequence", V(5000, 5001, "Beers5000", true, 1), V(5001, 5001, "Ciders5001", false, 2));
            // The bar product joins subcategory 5000 with a price and the stock flag; product 5002
            // below is active but NeverSold and must be left out of the product feed.
            Set("SdlProducts", "ProductID", 5001, ("SubCategoryID", 5000), ("Price", 25.5m), ("StockItem", true), ("NeverSold", false));
            Insert("SdlProducts", "ProductID, ProductTypeID, Name, IsActive, NeverSold", V(5002, 5001, "Retired5002", true, true));
            // One active and one inactive modifier on the bar product, then an inactive user and
            // an inactive rate.
            Insert("SdlProductModifiers", "ModifierID, ProductID, Name, Price, IsActive", V(5000, 5001, "Lime5000", 2m, true), V(5001, 5001, "Salt5001", 1m, false));
            Insert("SdUsers", "UserID, Username, IsActive", V(5002, "gone5002", false));
            Insert("SdlRateNames", "RateNameID, Name, IsActive", V(5002, "Old5002", false));

            Assert.Contains("Bar5000", Field(mHost.Get("GetPOSTerminals"), "TerminalName"));
            Assert.Equal(new[] { "Drinks5001" }, Field(mHost.Get("GetPOSCategories?pPOSTerminalID=5000"), "Name"));
            JToken lLager = JArray.Parse(mHost.Get("GetPOSProducts")).Single(p => (int)p["ProductID"] == 5001);
            // The feed's CategoryID is the product's type, 5001 for the bar product.
            Assert.Equal(new object[] { 5001, 5000, 25.5m, true }, new object[] { (int)lLager["CategoryID"], (int)lLager["SubCategoryID"], (decimal)lLager["Price"], (bool)lLager["StockItem"] });
            // Each tuple names an action, the field read, a value that must appear and one that
            // must not; the room product RM5000 is also expected to be absent from the product
            // feed.
            foreach (var (lAction, lField, lActive, lInactive) in new[] { ("GetPOSRates", "Name", "Rack5000", "Old5002"), ("GetPOSSubCategories", "Name", "Beers5000", "Ciders5001"),
                ("GetPOSProducts", "Name", "Lager5001", "Retired5002"), ("GetPOSProducts", "Name", "Lager5001", "RM5000"), ("GetPOSModifiers", "Name", "Lime5000", "Salt5001"),
                ("GetPOSUsers", "Username", "rita5000", "gone5002") })
            {
                List<string> lNames = Field(mHost.Get(lAction), lField);
                Assert.Contains(lActive, lNames);
                Assert.DoesNotContain(lInactive, lNames);
            }
        }

        // J38: the front-desk reports show the stays, groups, meals, comments and quotes seeded in March.
        [Fact]
        public void FrontDeskReportsShowTheSeededStays()
        {
            Res(5000, 5000, Mar(10), 3);
            Res(5001, 5001, Mar(10).AddMonths(1), 2);
            // Stays 5003 and 5004 share group 5003 and its name, with 2 and 3 adults.
            Res(5003, 5001, Mar(20), 2, ("Group_ReservationID", 5003), ("GroupName", "Choir5003"));
            Res(5004, 5002, Mar(20), 2, ("Group_ReservationID", 5003), ("GroupName", "Choir5003"), ("Adults", 3));
            Insert("SdlMealCategories", "MealCategoryID, Description, IsActive", V(5000, "Breakfast5000", true));
            // A breakfast product in meal category 5000, charged twice on stay 5000 on the 11th
            // for 80.
            Insert("SdlProducts", "ProductID, ProductTypeID, Name, Description, IsActive, MealCategoryID", V(5003, 5001, "Brekkie5003", "Full breakfast", true, 5000));
            Trans(5002, 5000, 5003, 80, Mar(11), ("Quantity", 2));
            // Only the first comment falls in March.
            Insert("GuestOnlineComments", "DateCreated, ContactID, ReservationID, Comments", V(Mar(11), 5000, 5000, "Lovely stay"), V(Mar(11).AddMonths(1), 5001, 5001, "Later"));
            // Quote 5001 is inactive and created a month later but has the same arrival days, and
            // the inactive listing below must still show it.
            Insert("SdQuotes", "QuoteID, ContactID, UserID, Remarks, DateArrival, DateDeparture, IsWaitlist, IsActive, DateCreated",
                V(5000, 5000, 5000, "Sea view", Mar(10), Mar(12), false, true, Mar(2)), V(5001, 5001, 5000, "Dropped", Mar(10), Mar(12), false, false, Mar(2).AddMonths(1)));
            // Quote 5000's lines add up to 1000 + 200 = 1200, the amount asserted below; the 50
            // line belongs to quote 5001.
            Insert("SdQuoteTransactions", "QuoteID, Amount", V(5000, 1000m), V(5000, 200m), V(5001, 50m));

            // All three March stays' guests appear; guest 5001 comes through stay 5003.
            JObject lReport = Report("GenerateArrivalsDeparturesCustomReport?" + March + "&pResStatus=false&pArrivals=true&pDepartures=true");
            Assert.Equal(new[] { "Ann Archer", "Ben Baker", "Cal Cooper" }, Column(lReport, "Guest"));
            Assert.Equal("0825550000", Cell(lReport, "Guest", "Ann Archer", "Mobile", 1));
            lReport = Report("GenerateCateringForecastReport?pStartDate=2031-03-10&pEndDate=2031-03-13");
            // Values are read here by row and cell position, apart from the breakfast column,
            // which is found by its heading; the breakfast charge on the 11th lands in row 1.
            Assert.Equal(new[] { "1", "0", "1", "1" }, new[] { Rows(lReport)[0][1], Rows(lReport)[1][1], Rows(lReport)[1][3], Rows(lReport)[1][Index(lReport, "Breakfast5000", 0)] });
            // Row 3 holds the totals.
            Assert.Equal(new[] { "Totals", "1", "0", "2" }, Rows(lReport)[3]);
            lReport = Report("GenerateGroupPaxListReport?pStartDate=2031-03-20&pEndDate=2031-03-22");
            Assert.Equal(new[] { "Choir5003", "Choir5003" }, Column(lReport, "Group Name"));
            // The last row is the totals row, with an empty first cell.
            Assert.Equal(new[] { "", "Totals", "10", "4" }, Rows(lReport).Last());
            lReport = Report("GenerateGuestOnlineCommentsReport?" + March);
            // Skip(1) leaves the first cell of the single row unchecked.
            Assert.Equal(new[] { "Ann Archer", "5000", "RM5000 - Garden Suite", "Lovely stay" }, Rows(lReport).Single().Skip(1));
            lReport = Report("GenerateMealPlanReport?" + March + "&pDetailed=true");
            // The detailed meal plan line carries the quantity 2 and the amount 80 of the
            // breakfast charge.
            Assert.Equal(new[] { "11/03/2031", "Full breakfast", "Breakfast5000", "RM5000", "5000", "Ann", "Archer", "2", "R 80.00" }, Rows(lReport)[0]);
            lReport = Report("GenerateQuoteEmailsReport?" + March);
            // Only quote 5000's contact is listed, with the email seeded in the constructor.
            Assert.Equal(new[] { new[] { "Ann Archer", "ann@example.com" } }, Rows(lReport));
            lReport = Report("GenerateQuotesReport?" + March + "&pInactive=false");
            Assert.Equal(new[] { "5000" }, Column(lReport, "Quote #"));
            Assert.Equal(new[] { "Ann Archer", "Rita Porter", "R 1,200.00", "Sea view" }, new[] { "Contact", "Created By", "Amount", "Remarks" }.Select(c => Cell(lReport, "Quote #", "5000", c)));
            Assert.Equal(new[] { "5001" }, Column(Report("GenerateQuotesReport?" + March + "&pInactive=true"), "Quote #"));
            // Only the headings are checked, since the constructor does not clear SdSMS.
            Assert.Equal(new[] { "Date", "Guest Name", "Tel Number", "Message" }, Report("GenerateSMSReport?" + March)["Sections"][0]["Columns"].Select(c => (string)c["Text"]));
        }

        // J39: user tracking lists what a user created, cancelled and reversed in February, and who did it.
        [Fact]
        public void UserTrackingReportsNameTheUser()
        {
            Res(5000, 5000, Mar(10), 3);
            // Stay 5002 is created by user 5001, so the new reservations list for 5000 leaves it
            // out.
            Res(5002, 5002, Mar(20), 2, ("UserID", 5001));
            // Cancelled moves 5005's creation a month before the cancel date, so in this month it
            // appears only as a cancellation by user 5000.
            Res(5005, 5001, Mar(5), 2, Cancelled(new DateTime(2031, 2, 10)));
            // A charge made this month with 7.5 tax, found below by its comment.
            Trans(5003, 5000, 5001, 51, new DateTime(2031, 2, 5, 10, 0, 0), ("Tax1", 7.5m), ("Comments", "Two lagers"));
            // A reversed charge: Cancel_TransactionID and the change fields mark it, and its
            // reason keys the reversed transactions report.
            Trans(5004, 5000, 5001, 30, new DateTime(2031, 2, 4), ("Cancel_TransactionID", 5099), ("DateChanged", new DateTime(2031, 2, 6)), ("Change_UserID", 5000), ("ChangeReason", "Wrong room"));
            // The suffix completes each action's name and carries the query.
            string lQuery = "Report?pStartDate=2031-02-01&pEndDate=2031-02-28&pEmployeeID=5000";

            JObject lReport = Report("GenerateUserTrackingNewReservations" + lQuery);
            Assert.Equal(new[] { "5000" }, Column(lReport, "Folio"));
            Assert.Equal(new[] { "Archer Ann", "Rack5000", "Porter Rita" }, new[] { "Guest", "Rate", "User" }.Select(c => Cell(lReport, "Folio", "5000", c)));
            lReport = Report("GenerateUserTrackingCancelledReservations" + lQuery);
            Assert.Equal(new[] { "5005" }, Column(lReport, "Folio"));
            Assert.Equal(new[] { "Baker Ben", "Porter Rita", "Flight cancelled" }, new[] { "Guest", "User", "Cancellation Reason" }.Select(c => Cell(lReport, "Folio", "5005", c)));
            lReport = Report("GenerateUserTrackingNewTransactions" + lQuery);
            Assert.Equal(new[] { "5000", "Lager5001", "R 7.50", "R 51.00", "Archer", "Porter Rita" }, new[] { "Folio", "Name", "Tax", "Amount", "Guest", "User" }.Select(c => Cell(lReport, "Transaction Desc", "Two lagers", c)));
            lReport = Report("GenerateUserTrackingReversedTransactions" + lQuery);
            Assert.Equal(new[] { "Wrong room" }, Column(lReport, "Reason"));
            Assert.Equal(new[] { "5000", "R 30.00", "Porter Rita" }, new[] { "Folio", "Amount", "User" }.Select(c => Cell(lReport, "Reason", "Wrong room", c)));
            // Replacing 5000 changes only the employee ID, since the dates in the query contain no
            // 5000.
            Assert.Empty(Column(Report("GenerateUserTrackingNewTransactions" + lQuery.Replace("5000", "5001")), "Transaction Desc"));
        }

        // J40: the reservation reports joined to the web host follow the bookings, no-shows, cancellations and balances seeded.
        [Fact]
        public void FurtherReservationReportsFollowTheSeededBookings()
        {
            Res(5000, 5000, Mar(10), 3);
            // Stay 5005 is cancelled on the 5th, 5006 comes through a channel with a CRS folio,
            // 5007 is a no-show in March and 5008 one in April, and 5009 has status 2 and a guest
            // balance.
            Res(5005, 5001, Mar(15), 2, Cancelled(Mar(5)));
            Res(5006, 5002, Mar(20), 2, ("ChannelID", 5), ("CRSFolio", 7001));
            Res(5007, 5001, Mar(12), 2, ("NoShow", true));
            Res(5008, 5002, Mar(12).AddMonths(1), 2, ("NoShow", true));
            Res(5009, 5002, Mar(25), 2, ("ReservationStatusID", 2), ("BalanceGuest", 420.5m), ("BalanceCompany", 0m));
            // Stays with no business source, one made late on 28 February and one cancelled late on 31 March.
            Res(5010, 5002, Mar(12).AddMonths(1), 2, ("ReferalID", null), ("DateCreated", new DateTime(2031, 2, 28, 14, 0, 0)));
            // Append adds ReferalID null to the cancellation columns, so all of them are set in
            // one UPDATE.
            Res(5011, 5002, Mar(12).AddMonths(1), 2, Cancelled(new DateTime(2031, 3, 31, 14, 0, 0)).Append(("ReferalID", null)).ToArray());
            Trans(5000, 5000, 5000, 1500, Mar(10));
            Trans(5001, 5000, null, -750, Mar(10));
            // Stay 5006's room charge has no CRS transaction ID, while the deposit and the wine
            // have one.
            Trans(5005, 5006, 5000, 900, Mar(20), ("Comments", "CRS room"));
            Trans(5006, 5006, null, -900, Mar(21), ("CRS_TransactionID", 1), ("Comments", "CRS deposit"));
            Trans(5007, 5006, 5001, 40, Mar(20), ("CRS_TransactionID", 2), ("Comments", "CRS wine"));
            // Two stays arriving on 12 April, each paid by a type the other lacks.
            Insert("SdlPaymentTypes", "PaymentTypeID, Name, IsActive", V(5001, "Cash5001", true));
            Res(5012, 5000, Mar(12).AddMonths(1), 2, ("DateCreated", Mar(12)));
            // Transaction 5008 pays stay 5010 by card, and 5009 pays stay 5012 in cash.
            Trans(5008, 5010, null, -200, Mar(12).AddMonths(1));
            Trans(5009, 5012, null, -100, Mar(12).AddMonths(1), ("PaymentTypeID", 5001));

            // Each tuple gives an action, an optional JSON body, the column listed and its
            // expected sorted values. In the newly created report, 5010, created at 14:00 on the
            // range's last day, is included, while 5005 and 5011 (moved back by Cancelled) and
            // 5012 (created in March) are not.
            foreach (var (lAction, lJson, lColumn, lRows) in new[] {
                ("GenerateActiveReservationsReport?" + March, null, "Folio", new[] { "5000", "5006", "5007", "5009" }),
                ("GenerateCancelledReservationsReport?" + March, null, "Folio", new[] { "5005", "5011" }),
                ("GenerateCRSTransactionsReport?" + March + "&mPayments=true&mExtras=false", null, "Description", new[] { "CRS deposit", "CRS room" }),
                ("GenerateNewlyCreatedReport?pStartDate=2031-02-01&pEndDate=2031-02-28", null, "Folio", new[] { "5000", "5006", "5007", "5008", "5009", "5010" }),
                ("GenerateNoShowsReport?" + March, null, "Folio", new[] { "5007" }),
                ("GenerateOutstandingBalancesReport?" + March + "&pReservationStatus=1", null, "Folio", new[] { "5000", "5006" }),
                ("GenerateReservationContactReport?" + March, null, "Folio", new[] { "5000", "5006", "5007", "5009" }),
                ("GenerateReservationByStatusReport?" + March + "&pReservationStatus=1", Statuses, "Folio", new[] { "5000", "5006" }),
                ("GenerateReservationsRevenueReport?" + March + "&pProductTypeID=5000", null, "Guest Name", new[] { "Ann Archer", "Cal Cooper" }) })
                Assert.Equal(lRows, Column(Report(lAction, lJson), lColumn));

            JObject lReport = Report("GenerateBookingsAndCancellationsReport?" + March + "&pFilter=true");
            // Cells are picked by position from stay 5005's row in the second section.
            Assert.Equal(new[] { "5005", "15/03/2031", "Baker", "Porter Rita", "05/03/2031", "Flight cancelled" }, Rows(lReport, 1).Single(r => r[0] == "5005").Where((c, i) => new[] { 0, 2, 4, 10, 11, 12 }.Contains(i)));
            Assert.Equal(new[] { "5000", "Archer", "R 750.00", "R 1,500.00", "6" }, Rows(lReport).Single(r => r[0] == "5000").Where((c, i) => new[] { 0, 4, 8, 13, 14 }.Contains(i)));
            Assert.Equal("R 750.00", Cell(Report("GenerateAllOutstandingBalancesReport?pReservationStatus=1"), "Folio", "5000", "Balance"));
            // In the first row, 1 of 5 gives 20.0.
            Assert.Equal(new[] { "4", "1", "5", "20.0" }, Rows(Report("GenerateCancelledPercentageReservationsReport?" + March))[0]);
            Assert.Equal("R 420.50", Cell(Report("GenerateInHouseGuestBalanceReport"), "Folio", "5009", "Guest Balance"));
            Assert.Equal("Ann", Cell(Report("GenerateReservationContactReport?" + March), "Folio", "5000", "Guest Name"));
            lReport = Report("GenerateReservationsRevenueReport?" + March + "&pProductTypeID=5000");
            // Stay 5000's revenue: 1500 total, 750 still outstanding after the -750 card payment,
            // which is shown under its payment type's own column.
            Assert.Equal(new[] { "1500.00", "750.00", "-750.00" }, new[] { "Total", "Total Outstanding", "Card5000" }.Select(c => Cell(lReport, "Guest Name", "Ann Archer", c)));
            // The end date is inclusive, and a payment type a stay lacks keeps its column blank.
            lReport = Report("GenerateReservationsRevenueReport?pStartDate=2031-04-01&pEndDate=2031-04-12&pProductTypeID=5000");
            Assert.Equal(new[] { "-200.00", "", "", "-100.00" }, new[] { ("Cal Cooper", "Card5000"), ("Cal Cooper", "Cash5001"), ("Ann Archer", "Card5000"), ("Ann Archer", "Cash5001") }.Select(c => Cell(lReport, "Guest Name", c.Item1, c.Item2)));
        }

        // J41: the active company invoices sheet runs over the invoices of company accounts.
        [Fact]
        public void ActiveCompanyInvoicesRunsOverTheCompanyInvoices()
        {
            Res(5000, 5000, Mar(10), 3);
            // The charge is booked to account 5000, which the invoice below also names.
            Trans(5000, 5000, 5000, 1500, Mar(10), ("AccountID", 5000));
            Insert("SdAccounts", "AccountID, Name, AccountTypeID", V(5000, "Acme5000", 1));
            Insert("SdInvoices", "InvoiceID, AccountID, ReservationID, DateCreated, IssueDate, IsCancelled, IsProforma, UserID", V(5000, 5000, 5000, Mar(13), Mar(13), false, false, 5000));
            Insert("SxInvoiceTransaction", "InvoiceID, TransactionID, Amount, IsCancelled, IsAllocated, DateCreated", V(5000, 5000, 1500m, false, false, Mar(13)));

            // The workbook is read from this file in the temp folder once the host answers true;
            // deleting it first means a file from an earlier run can't satisfy the test.
            string lPath = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "DetailedActiveAccountInvoices.xlsx");
            System.IO.File.Delete(lPath);
            Assert.Equal("true", mHost.Get("GenerateActiveCompanyInvoicesReport?" + March + "&pByEffective=true"));
            using (var lBook = new ClosedXML.Excel.XLWorkbook(lPath))
            {
                List<string> lRows = lBook.Worksheet(1).RowsUsed().Select(r => r.Cell(1).GetString() + "|" + r.Cell(2).GetString()).ToList();
                // Rows before the first invoice heading and the generated-on line are skipped,
                // leaving the invoice heading, its 1500 line and the total.
                Assert.Equal(new[] { "Invoice No. 5000|", "|1500", "Total|1500" }, lRows.SkipWhile(r => !r.StartsWith("Invoice No.")).Where(r => !r.Contains(" - Generated on : ")));
            }
        }

        // J40: history lists the range's days before today and the forecast its days from today, each count under its heading.
        [Fact]
        public void HistoryAndForecastSplitsTheRangeAtToday()
        {
            // Dates are taken relative to today, so the split falls inside the range on whatever
            // day the test runs.
            DateTime lToday = DateTime.Today;
            Res(5000, 5000, lToday.AddDays(-2), 3);
            Trans(5000, 5000, 5000, 1500, lToday.AddDays(-2));
            JObject lReport = Report("GenerateHistoryAndForecastReport?pStartDate=" + lToday.AddDays(-2).ToString("yyyy-MM-dd") + "&pEndDate=" + lToday.AddDays(1).ToString("yyyy-MM-dd"));
            // Only the first ten characters of each row label, the date, are compared.
            Assert.Equal(new[] { -2, -1 }.Select(d => lToday.AddDays(d).ToString("dd/MM/yyyy")), Rows(lReport).Select(r => r[0].Substring(0, 10)));
            Assert.Equal(new[] { 0, 1 }.Select(d => lToday.AddDays(d).ToString("dd/MM/yyyy")), Rows(lReport, 1).Select(r => r[0].Substring(0, 10)));
            string[] lHeadings = { "Sold Rooms", "Out Of Service Rooms", "Arrival Rooms", "Room Revenue", "Departure Rooms", "Adults" };
            // Two days ago: one sold room, one arrival and 1500 of room revenue, with Adults
            // blank.
            Assert.Equal(new[] { "1", "0", "1", "1500", "0", "" }, lHeadings.Select(c => Rows(lReport)[0][Index(lReport, c, 0)]));
            // Tomorrow is the stay's departure day, since it arrived two days ago for three
            // nights. The headings are looked up in section 0 and used for section 1, so both
            // sections must share the same column order.
            Assert.Equal(new[] { "0", "0", "0", "0", "1", "" }, lHeadings.Select(c => Rows(lReport, 1)[1][Index(lReport, c, 0)]));
        }

        // J38: the SMS report lists the active venue's messages sent in the range, and no other.
        [Fact]
        public void SmsReportListsTheVenuesMessagesInTheRange()
        {
            // SdSMS rows are keyed by client, not by the 5000 range, so this test clears clients 1
            // and 2 itself before seeding.
            Seed.Sql("DELETE FROM SdSMS WHERE ClientID IN (@p0, @p1)", 1, 2);
            Insert("SdSMS", "ClientID, GuestName, TelNumber, Message, DateSend", V(1, "Ann Archer", "0825550000", "Welcome", Mar(10).AddHours(9)),
                V(1, "Ben Baker", "0825550001", "Too late", Mar(10).AddMonths(1)), V(2, "Cal Cooper", "0825550002", "Other venue", Mar(11)));
            // The single row expected is the venue's message on the 10th, with its date shown to
            // the minute.
            Assert.Equal(new[] { new[] { "10/03/2031 09:00", "Ann Archer", "0825550000", "Welcome" } }, Rows(Report("GenerateSMSReport?" + March)));
        }
    }
}
