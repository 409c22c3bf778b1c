/*
 * Holds the Rows helper, which builds parameterised INSERT and ranged DELETE statements for
 * Seed.Sql, and the tests of the online ordering, attachment, group, conference and user
 * endpoints. xUnit makes a new test class instance for each fact, so the constructor clears the
 * 11000–11999 rows of every table these tests touch, then puts in one terminal and two users
 * before each test. Each test seeds its own rows with Rows.Insert and calls the host with Get or
 * Post. It then checks the JSON or plain text returned, and sometimes queries the database
 * directly through Seed.Exists.
 */
using System;
using System.IO;
using System.Linq;
using Newtonsoft.Json.Linq;
using Xunit;

namespace Tests
{
    /// <summary>
    /// Rows put in with one parameter a value.
    /// </summary>
    static class Rows
    {
        /// <summary>
        /// Returns its params array as given, so one row's values can be written inline as one
        /// element of Insert's params object[][].
        /// </summary>
        public static object[] V(params object[] pValues)
        {
            return pValues;
        }

        public static void Insert(string pTable, string pColumns, params object[][] pRows)
        {
            // The lambda below captures this counter and increments it while string.Join
            // enumerates the tuples; that enumeration happens once, so the numbering matches the
            // SelectMany order.
            int lParam = 0;
            Seed.Sql("INSERT INTO " + pTable + " (" + pColumns + ") VALUES " + string.Join(", ", pRows.Select(r => "(" + string.Join(", ", r.Select(v => "@p" + lParam++)) + ")")),
                pRows.SelectMany(r => r).ToArray());
        }

        /// <summary>
        /// Each key is "Table.Column" and is split on the dot, so a key without a dot has no
        /// lKey[1]. Example: "SdUsers.UserID" with 11000 and 11999 deletes SdUsers rows whose
        /// UserID is between the two bounds, both bounds included by BETWEEN.
        /// </summary>
        public static void Clear(int pFrom, int pTo, params string[] pKeys)
        {
            foreach (string[] lKey in pKeys.Select(k => k.Split('.')))
                Seed.Sql("DELETE FROM " + lKey[0] + " WHERE " + lKey[1] + " BETWEEN @p0 AND @p1", pFrom, pTo);
        }
    }

    /// <summary>
    /// The online ordering, attachment, group and user actions of WEBController.OnlineOrderingAndClosing.cs over HTTP, on rows in the 11000 range.
    /// </summary>
    [Collection("WebHost")]
    public class OnlineOrderingTests
    {
        /// <summary>
        /// Host process shared by every class in the "WebHost" collection, which xUnit does not run
        /// in parallel with itself.
        /// </summary>
        readonly WebHostProcess mHost;

        public OnlineOrderingTests(WebHostFixture pFixture)
        {
            mHost = pFixture.Host;
            // Clearing before inserting lets a test run again after a failed run has left rows
            // behind, without key clashes.
            Rows.Clear(11000, 11999, "SdPosTerminals.POSTerminalID", "SdPosTerminalCategories.POSTerminalID", "SdUsers.UserID", "SdlProductTypes.ProductTypeID", "SdlProducts.ProductID",
                "SdlSubCategories.SubCategoryID", "SdlProductModifiers.ModifierID", "OnlineOrderingProducts.ProductID", "SdAttachments.AttachmentID", "SdReservations.ReservationID");
            Rows.Insert("SdPosTerminals", "POSTerminalID, TerminalNo, TerminalName", Rows.V(11000, "T11000", "Till11000"));
            // One active and one inactive user: the active one must appear in the employees
            // dropdown and in the name-from-cache result, and the inactive one must not appear
            // when pIsActive=true.
            Rows.Insert("SdUsers", "UserID, Username, Firstname, Lastname, IsActive", Rows.V(11000, "ivy", "Ivy", "Ink", true), Rows.V(11001, "old", "Otto", "Old", false));
        }

        // J03: the store's settings, hours, terminals and staff load as saved.
        [Fact]
        public void StoreSetupLoadsAsSaved()
        {
            // These two deletes are not limited to the 11000 range, because the "no settings yet"
            // answers checked next depend on both tables being empty.
            Seed.Sql("DELETE FROM OnlineOrderingSetup");
            Seed.Sql("DELETE FROM OnlineOrderingOperatingHours");
            Assert.Equal("false", mHost.Get("CheckExistingOOSettings"));
            Assert.False((bool)JObject.Parse(mHost.Get("IsOnlineOrderingWebsiteActive"))["Result"]);
            // A single setup row whose terminal and notify user point at the rows the constructor
            // seeded.
            Rows.Insert("OnlineOrderingSetup", "OnlineOrderingSetupID, IsActive, StoreName, POSTerminalID, Notify_UserID", Rows.V(1, true, "Deli11000", 11000, 11000));
            Rows.Insert("OnlineOrderingOperatingHours", "OnlineOrderingOperatingHoursID, MondayOpen, MondayClose", Rows.V(1, "08:00", "17:00"));

            Assert.Equal("true", mHost.Get("CheckExistingOOSettings"));
            Assert.True((bool)JObject.Parse(mHost.Get("IsOnlineOrderingWebsiteActive"))["Result"]);
            JObject lSettings = JObject.Parse(mHost.Get("LoadOnlineOrderingExistingSettings"));
            Assert.Equal(new object[] { "Deli11000", 11000, 11000 }, new object[] { (string)lSettings["StoreName"], (int)lSettings["POSTerminalID"], (int)lSettings["NotifyUserID"] });
            JObject lHours = JObject.Parse(mHost.Get("LoadExistingOperatingHours"));
            // SundayOpen is never set, and the test expects it back as an empty string.
            Assert.Equal(new[] { "08:00", "17:00", "" }, new[] { (string)lHours["MondayOpen"], (string)lHours["MondayClose"], (string)lHours["SundayOpen"] });
            Assert.Contains("Till11000", JArray.Parse(mHost.Get("OnlineOrderingSetupTerminalLoad")).Select(t => (string)t["TerminalName"]));
            Assert.Contains("Ivy Ink", JArray.Parse(mHost.Get("LoadEmployeesDropDown?pIsActive=true")).Select(u => (string)u["Name"]));
            Assert.DoesNotContain("Otto Old", JArray.Parse(mHost.Get("LoadEmployeesDropDown?pIsActive=true")).Select(u => (string)u["Name"]));
        }

        // J04: a product saved to the catalogue loads back with its category, modifiers and display sequence; deactivated it leaves the store.
        [Fact]
        public void CatalogueKeepsTheSavedProduct()
        {
            // Pizza11000 owns product 11000, and Pasta11001 is the category linked to terminal
            // 11000 at the SdPosTerminalCategories insert below.
            Rows.Insert("SdlProductTypes", "ProductTypeID, ProductTypeType, Name, IsActive", Rows.V(11000, 1, "Pizza11000", true), Rows.V(11001, 1, "Pasta11001", true));
            Rows.Insert("SdlProducts", "ProductID, ProductTypeID, SubCategoryID, Name, Description, Price, IsActive", Rows.V(11000, 11000, 11000, "Margherita", "Tomato", 80m, true));
            Rows.Insert("SdlSubCategories", "SubCategoryID, CategoryID, Name, IsActive", Rows.V(11000, 11000, "Thin11000", true));
            Rows.Insert("SdlProductModifiers", "ModifierID, ProductID, Name, Price, IsActive", Rows.V(11000, 11000, "Extra cheese", 10m, true), Rows.V(11001, 11000, "Anchovy", 5m, false));
            Rows.Insert("SdPosTerminalCategories", "POSTerminalID, CategoryID", Rows.V(11000, 11001));
            // Before the save, Pizza11000 is expected to be missing from the display categories;
            // after it, the check below expects it present.
            Assert.DoesNotContain("Pizza11000", JArray.Parse(mHost.Get("LoadOnlineOrderingProductCategoriesDisplay")).Select(c => (string)c["Name"]));

            // The body carries only ID, name, price and sequence, so the description, category and
            // sub-category the test expects back (Tomato, 11000, 11000) must come from the
            // existing product row.
            string lProduct = "{\"ProductID\":11000,\"Name\":\"Margherita Online\",\"Price\":85.5,\"DispSequence\":3}";
            Assert.Equal("true", mHost.Post("SaveOnlineOrderingProductChange", lProduct));
            JToken lSaved = JArray.Parse(mHost.Get("LoadOnlineOrderingProducts?pImages=false")).Single(p => (int)p["ProductID"] == 11000);
            Assert.Equal(new object[] { "Margherita Online", "Tomato", 85.5m, 3, 11000, 11000, true },
                new object[] { (string)lSaved["Name"], (string)lSaved["Description"], (decimal)lSaved["Price"], (int)lSaved["DispSequence"], (int)lSaved["CategoryID"], (int)lSaved["SubCategoryID"], (bool)lSaved["IsActive"] });
            Assert.Contains("Pizza11000", JArray.Parse(mHost.Get("LoadOnlineOrderingProductCategoriesDisplay")).Select(c => (string)c["Name"]));
            Assert.Contains("Pasta11001", JArray.Parse(mHost.Get("GetOnlineOrderingCategories")).Select(c => (string)c["Name"]));
            Assert.Equal(new[] { "Thin11000" }, JArray.Parse(mHost.Get("GetSubCategoryDisplaySequenceCategories?pSubCategoryID=11000")).Select(c => (string)c["Name"]));
            // Only the active modifier is expected; Anchovy was inserted with IsActive false.
            Assert.Equal(new[] { "Extra cheese" }, JArray.Parse(mHost.Get("GetOnlineOrderingProductModifiers?pProductID=11000")).Select(m => (string)m["Name"]));
            JArray lSelected = JArray.Parse(mHost.Get("GetOnlineOrderingSelectedCategories?pTerminalID=11000"));
            // Category 11001 is linked to terminal 11000 and 11000 is not, giving Selected false
            // then true in ID order.
            Assert.Equal(new[] { false, true }, new[] { 11000, 11001 }.Select(id => (bool)lSelected.Single(c => (int)c["CategoryID"] == id)["Selected"]));

            // The same body is posted again; only the query flag tells the endpoint to deactivate.
            Assert.Equal("true", mHost.Post("DeactivateOnlineOrderingProduct?pDeactivate=true", lProduct));
            Assert.DoesNotContain(11000, JArray.Parse(mHost.Get("LoadOnlineOrderingProducts?pImages=false")).Select(p => (int)p["ProductID"]));
            Assert.Contains(11000, JArray.Parse(mHost.Get("LoadOnlineOrderingProducts?pImages=false&pViewInactive=true")).Select(p => (int)p["ProductID"]));
            // Product 11999 is in the cleared range and has no row, so saving it is expected to
            // report false.
            Assert.Equal("false", mHost.Post("SaveOnlineOrderingProductChange", "{\"ProductID\":11999}"));
        }

        // J26: deleting an attachment removes its row and its file.
        [Fact]
        public void DeleteAttachmentRemovesRowAndFile()
        {
            // The file path is stored in the attachment row, so the endpoint can find and delete
            // the file itself.
            string lFile = Path.Combine(Path.GetTempPath(), "attachment11000.txt");
            File.WriteAllText(lFile, "passport");
            Rows.Insert("SdAttachments", "AttachmentID, ReservationID, FileName, FilePath", Rows.V(11000, 11000, "passport.txt", lFile));

            // A reservation ID that does not match the attachment's is expected to fail and leave
            // the file on disk.
            Assert.Equal("false", mHost.Get("DeleteAttachment?pAttachmentID=11000&pReservationID=11001&pFileName=passport.txt&pActiveUserID=11000"));
            Assert.True(File.Exists(lFile));
            Assert.Equal("true", mHost.Get("DeleteAttachment?pAttachmentID=11000&pReservationID=11000&pFileName=passport.txt&pActiveUserID=11000"));
            Assert.False(File.Exists(lFile));
            Assert.False(Seed.Exists("SELECT COUNT(*) FROM SdAttachments WHERE AttachmentID = 11000"));
        }

        // J21: a group's tentative status changes with all its reservations, a lone change only the one.
        [Fact]
        public void ChangeGroupTentativeMarksTheGroup()
        {
            // Reservation 11000 has no group ID and acts as the group head; 11001 and 11002 belong
            // to it.
            Rows.Insert("SdReservations", "ReservationID, Group_ReservationID, IsTentative", Rows.V(11000, null, false), Rows.V(11001, 11000, false), Rows.V(11002, 11000, false));
            // Re-queries on each call and returns, in fixed ID order, the reservations now
            // tentative.
            Func<int[]> lTentative = () => new[] { 11000, 11001, 11002 }.Where(id => Seed.Exists("SELECT COUNT(*) FROM SdReservations WHERE IsTentative = 1 AND ReservationID = " + id)).ToArray();

            // With pStatusChanged=false only the named reservation changes; the second call, with
            // true, is expected to mark the whole group.
            Assert.Equal("true", mHost.Get("ChangeGroupTentative?pResID=11001&pGroupResID=11000&pIsTentative=true&pStatusChanged=false"));
            Assert.Equal(new[] { 11001 }, lTentative());
            Assert.Equal("true", mHost.Get("ChangeGroupTentative?pResID=11001&pGroupResID=11000&pIsTentative=true&pStatusChanged=true"));
            Assert.Equal(new[] { 11000, 11001, 11002 }, lTentative());
        }

        // J27: the user's first and last name from the cache.
        [Fact]
        public void FirstAndLastNameFromCache()
        {
            // The name comes back as a JSON string, hence the quotes in the expected value.
            Assert.Equal("\"Ivy Ink\"", mHost.Get("getFirstandLastNameFromCache?pUserID=11000"));
        }

        // J21: a group added to a conference; the master room stays in its group until another room is made master.
        [Fact]
        public void ConferenceWithAGroupAddedAndMasterRoom()
        {
            // Uses the 13000-range rows of RatesTests, so these reservations (13100–13102) are
            // cleared by SetUpRows rather than by this class's constructor.
            RatesTests.SetUpRows();
            // 13100 is the conference; 13101 heads a group that 13102 joins through pGroupID.
            RatesTests.Reservation(13100, 13002, new DateTime(2033, 7, 1), new DateTime(2033, 7, 3), null, true);
            RatesTests.Reservation(13101, 13000, new DateTime(2033, 7, 1), new DateTime(2033, 7, 3));
            RatesTests.Reservation(13102, 13001, new DateTime(2033, 7, 1), new DateTime(2033, 7, 3), 13101);
            // An invoice on the group head, expected to end up cancelled with reason 'moved' once
            // the head changes.
            Rows.Insert("SdInvoices", "InvoiceID, ReservationID, IssueDate, IsCancelled", Rows.V(13100, 13101, new DateTime(2033, 7, 1), false));
            // Split rooms are expected to be disabled only after a group has been added to the
            // conference.
            Assert.Equal("false", mHost.Get("IsDisableSplitRooms?pConfResID=13100"));
            Assert.Equal("true", mHost.Get("AddGroupToConference?pConfResID=13100&pGroupResID=13101&pActiveUserID=1"));
            Assert.Equal("true", mHost.Get("IsDisableSplitRooms?pConfResID=13100"));
            Assert.Contains(13100, JArray.Parse(mHost.Get("GetActiveConferences")).Select(c => (int)c["ReservationID"]));
            // Only IDs of 13000 and up are kept, so groups from other test data do not affect the
            // comparison.
            Assert.Equal(new[] { "13101 1" }, JArray.Parse(mHost.Get("GetManageGroups?pDateArrival=" + RatesTests.D(7, 1))).Where(g => (int)g["ReservationID"] >= 13000).Select(g => g["ReservationID"] + " " + g["Rooms"]));
            // Both the head and the member are expected to report the head's ID, 13101.
            Assert.Equal(new[] { "13101", "13101" }, new[] { mHost.Get("IsGroupBooking?pResID=13102"), mHost.Get("IsGroupBooking?pResID=13101") });

            // Removing the head from its own group is expected to fail; after 13102 is made head,
            // the same call succeeds and 13102 reports -1.
            Assert.False((bool)JObject.Parse(mHost.Get("RemoveFromGroup?pReservationID=13101&pActiveUserID=1"))["Result"]);
            Assert.True((bool)JObject.Parse(mHost.Get("MakeMasterRoom?pReservationID=13102&pCancelInvoices=true&pCancelReason=moved&pActiveUserID=1"))["Result"]);
            Assert.Equal("13102", mHost.Get("IsGroupBooking?pResID=13101"));
            Assert.True(Seed.Exists("SELECT COUNT(*) FROM SdInvoices WHERE InvoiceID = 13100 AND IsCancelled = 1 AND CancelReason = 'moved'"));
            Assert.True((bool)JObject.Parse(mHost.Get("RemoveFromGroup?pReservationID=13101&pActiveUserID=1"))["Result"]);
            Assert.Equal("-1", mHost.Get("IsGroupBooking?pResID=13102"));
        }
    }
}
