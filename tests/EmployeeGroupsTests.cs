/*
 * Checks the employee group endpoints of the web host against rows it inserts with IDs from 13000.
 * It parses the JSON or plain text that each GET returns. The test first seeds the shared rows
 * through RatesTests.SetUpRows, then adds two groups, one user link and one active note, and reads
 * them back. It then removes the note and deactivates the group, so the later asserts depend on
 * the earlier calls running in this order.
 */
using System;
using System.Linq;
using Newtonsoft.Json.Linq;
using Xunit;

namespace Tests
{
    /// <summary>
    /// Employee groups and their notes (J28) over HTTP.
    /// </summary>
    [Collection("WebHost")]
    public class EmployeeGroupsTests
    {
        /// <summary>
        /// The host process comes from the fixture of the "WebHost" collection, and xUnit runs the
        /// tests of one collection one after another.
        /// </summary>
        readonly WebHostProcess mHost;

        public EmployeeGroupsTests(WebHostFixture pFixture)
        {
            mHost = pFixture.Host;
        }

        // J28: employee groups listed by activity, their notes, and a group deactivated.
        [Fact]
        public void EmployeeGroupsAndTheirNotes()
        {
            RatesTests.SetUpRows();
            Rows.Insert("SdlEmployeeGroups", "EmployeeGroupID, Name, IsActive", Rows.V(13000, "Kitchen13000", true), Rows.V(13001, "Night13001", false));
            Rows.Insert("SxEmployeeGroupUsers", "EmployeeGroupID, UserID", Rows.V(13000, 1));
            Rows.Insert("SdNotes", "NoteID, Master_NoteID, EmployeeGroupID, Description, IsActive", Rows.V(13000, 13999, 13000, "Clean up", true));
            // Only IDs of 13000 and up are kept, so groups already in the database do not change
            // the asserts; the IDs keep the order in which the endpoint returns them.
            Func<string, int[]> lIDs = a => JArray.Parse(mHost.Get(a)).Select(g => (int)g["EmployeeGroupID"]).Where(i => i >= 13000).ToArray();
            Assert.Equal(new[] { 13000 }, lIDs("LoadEmployeeGroups?pIsActive=true"));
            Assert.Equal(new[] { 13001 }, lIDs("LoadEmployeeGroups?pIsActive=false"));
            Assert.Equal(new[] { 13000, 13001 }, lIDs("LoadAllEmployeeGroups?pOnlyActive=false"));
            // The array is written without formatting so it can be compared exactly with "[1]",
            // the one user linked to group 13000.
            Assert.Equal("[1]", JObject.Parse(mHost.Get("LoadEmployeeGroup?pEmployeeGroupID=13000"))["UserIDs"].ToString(Newtonsoft.Json.Formatting.None));

            Assert.Equal("true", mHost.Get("ActiveNotesOnGroup?pEmployeeGroupID=13000"));
            Assert.Equal("true", mHost.Get("RemoveGroupNote?pEmployeeGroupID=13000&pMasterNoteID=13999&pNoteID=13000"));
            // The group had only the one note, so once it is removed no active note is left.
            Assert.Equal("false", mHost.Get("ActiveNotesOnGroup?pEmployeeGroupID=13000"));
            Assert.Equal("true", mHost.Get("DeactivateEmployeeGroup?pEmployeeGroupID=13000&pActiveUserID=1"));
            // Group 13001 was inactive from the start, so after 13000 is deactivated no group from
            // 13000 up is active.
            Assert.Empty(lIDs("LoadEmployeeGroups?pIsActive=true"));
        }
    }
}
