using System;
using System.Data;
using DatabaseHandlers;
using DatabaseHandlers.DatabaseInterface;
using SBase;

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
    }
}
