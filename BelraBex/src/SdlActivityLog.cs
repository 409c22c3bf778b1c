using System;
using System.Data;
using DatabaseHandlers;
using DatabaseHandlers.DatabaseInterface;
using SBase;
using System.Collections.Generic;
using System.Linq;

namespace BelraBex
{
    /// <summary>
    /// The user activity log: one row in SdActivityLog per action a user takes.
    /// </summary>
    public partial class SdlActivityLog
    {
        /// <summary>
        /// Records pDescription under its category, with the record it concerns (-1 for none) and
        /// the user. A failure is logged and gives false, so it never stops the action itself.
        /// </summary>
        public static bool AddActivity(string pDescription, Enums.ActivityCategory pCategory, int pReferenceID, int pUserID)
        {
            try
            {
                using (IDatabase lDB = DatabaseHandler.GetDatabaseHandler())
                {
                    lDB.CreateCommand("INSERT INTO SdActivityLog (DateCreated,ActivityCategoryID,Description,ReferenceID,UserID) VALUES (@DateCreated,@Category,@Description," +
                        (pReferenceID > 0 ? "@ReferenceID" : "NULL") + "," + (pUserID > 0 ? "@UserID" : "NULL") + ")");
                    lDB.AddParameter("@DateCreated", DbType.DateTime, DateTime.Now);
                    lDB.AddParameter("@Category", DbType.Int32, (int)pCategory);
                    lDB.AddParameter("@Description", DbType.String, pDescription ?? "");
                    if (pReferenceID > 0)
                        lDB.AddParameter("@ReferenceID", DbType.Int32, pReferenceID);
                    if (pUserID > 0)
                        lDB.AddParameter("@UserID", DbType.Int32, pUserID);
                    return lDB.ExecuteNonQuery() == 1;
                }
            }
            catch (Exception ex)
            {
                Utils.WriteLog(ex, Utils.LogType.Error);
                return false;
            }
        }

        public struct ActivityDatatableView
        {
            public int ActivityLogID { get; set; }
            public DateTime DateCreated { get; set; }
            public int CategoryID { get; set; }
            public string Description { get; set; }
            public int ReferenceID { get; set; }
            public string UserName { get; set; }
        }

        /// <summary>
        /// The logged activities that any of pActivities selects (all when it is empty), of the
        /// category (-1: any) and the user (-1: any), newest first.
        /// </summary>
        public static List<ActivityDatatableView> ActivitiesLoadWeb(List<ActivityDetails> pActivities, int pCategoryID, int pUserID)
        {
            List<object> lParams = new List<object> { "@Category", pCategoryID, "@User", pUserID };
            List<string> lOr = new List<string>();
            int i = 0;
            foreach (ActivityDetails lDetails in pActivities ?? new List<ActivityDetails>())
            {
                List<string> lAnd = new List<string> { "1=1" };
                if (lDetails.ReferenceID > 0) { lAnd.Add("ReferenceID=@R" + i); lParams.AddRange(new object[] { "@R" + i, lDetails.ReferenceID }); }
                if (lDetails.DateFrom.HasValue) { lAnd.Add("DateCreated>=@F" + i); lParams.AddRange(new object[] { "@F" + i, lDetails.DateFrom.Value.Date }); }
                if (lDetails.DateTo.HasValue) { lAnd.Add("DateCreated<@T" + i); lParams.AddRange(new object[] { "@T" + i, lDetails.DateTo.Value.Date.AddDays(1) }); }
                lOr.Add("(" + string.Join(" AND ", lAnd) + ")");
                i++;
            }
            return SdlCache.LoadList("SELECT TOP 1000 ActivityLogID,DateCreated,ActivityCategoryID,Description,ReferenceID,UserID FROM SdActivityLog WHERE 1=1" +
                (lOr.Count > 0 ? " AND (" + string.Join(" OR ", lOr) + ")" : "") + (pCategoryID >= 0 ? " AND ActivityCategoryID=@Category" : "") + (pUserID > 0 ? " AND UserID=@User" : "") +
                " ORDER BY DateCreated DESC,ActivityLogID DESC",
                (db, r) => new ActivityDatatableView
                {
                    ActivityLogID = db.SQLGetId(r, 0),
                    DateCreated = db.SQLGetDateTime(r, 1),
                    CategoryID = db.SQLGetId(r, 2),
                    Description = db.SQLGetString(r, 3),
                    ReferenceID = db.SQLGetId(r, 4),
                    UserName = SdlCache.GetUserFirstLastName(db.SQLGetId(r, 5))
                }, lParams.ToArray());
        }
    }

    /// <summary>
    /// Which activities to show: those of the record ReferenceID (a reservation, for instance;
    /// -1: any) logged from DateFrom to DateTo (unset: any).
    /// </summary>
    public class ActivityDetails
    {
        public int ReferenceID { get; set; } = -1;
        public DateTime? DateFrom { get; set; }
        public DateTime? DateTo { get; set; }
    }


    /// <summary>
    /// The employee's dashboard: the task notes (SdNotes) set for them or their groups.
    /// </summary>
    public partial class Dashboard
    {
        /// <summary>
        /// Marks the task notes done by the user, now; false when none was open.
        /// </summary>
        public static bool CompleteEmployeeTaskNotes(List<int> pNoteIDs, int pActiveUserID)
        {
            if (pNoteIDs == null || pNoteIDs.Count == 0)
            {
                return false;
            }
            List<object> lParams = new List<object> { "@Yes", true, "@Now", DateTime.Now, "@User", SdhReservation.Id(pActiveUserID) };
            for (int i = 0; i < pNoteIDs.Count; i++)
            {
                lParams.AddRange(new object[] { "@N" + i, pNoteIDs[i] });
            }
            return SdlCache.Execute("UPDATE SdNotes SET IsCompleted=@Yes,DateCompleted=@Now,Completed_UserID=@User WHERE IsCompleted<>@Yes AND NoteID IN (" +
                string.Join(",", Enumerable.Range(0, pNoteIDs.Count).Select(n => "@N" + n)) + ")", lParams.ToArray()) > 0;
        }
    }
}
