using System;
using System.Data;
using DatabaseHandlers;
using DatabaseHandlers.DatabaseInterface;
using SBase;

namespace BelraBex
{
    /// <summary>
    /// A company account of SdAccounts (in the shared contacts database when the venue shares one).
    /// </summary>
    public partial class SdlAccount
    {
        /// <summary>
        /// The account's name; "" for an unknown account or no account (-1).
        /// </summary>
        public static string GetName(int pAccountID)
        {
            return ReadText("SdAccounts", "Name", "AccountID", pAccountID);
        }

        /// <summary>
        /// pColumn of the row of pTable (a table that may be shared, see
        /// SdlCache.GetSharedTableName) whose pIDColumn is pID; "" when there is none.
        /// </summary>
        internal static string ReadText(string pTable, string pColumn, string pIDColumn, int pID)
        {
            if (pID <= 0)
            {
                return "";
            }
            try
            {
                using (IDatabase db = DatabaseHandler.GetDatabaseHandler(""))
                {
                    db.CreateCommand("SELECT " + pColumn + " FROM " + SdlCache.GetSharedTableName(pTable) + " WHERE " + pIDColumn + "=@ID");
                    db.AddParameter("@ID", DbType.Int32, pID);
                    object lValue = db.ExecuteScalar();
                    return lValue == null || lValue == DBNull.Value ? "" : lValue.ToString();
                }
            }
            catch (Exception ex)
            {
                Utils.WriteLog(ex, Utils.LogType.DataAccess);
                throw new Exception("Could not read " + pTable + "." + pColumn + " of " + pIDColumn + "=" + pID.ToString(), ex);
            }
        }
    }

    /// <summary>
    /// The same account class under its other name.
    /// </summary>
    public class GarletorAccount : SdlAccount
    {
    }
}
