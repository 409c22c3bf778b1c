using System;
using System.Data;
using DatabaseHandlers;
using DatabaseHandlers.DatabaseInterface;
using SBase;
using System.Collections.Generic;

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

        /// <summary>
        /// Whether the account's specials show by themselves when it is picked.
        /// </summary>
        public static bool GetSpecialAutoDisplay(int pAccountID)
        {
            return Convert.ToBoolean(SdlCache.Scalar("SELECT SpecialAutoDisplay FROM " + SdlCache.GetSharedTableName("SdAccounts") + " WHERE AccountID=@ID", "@ID", pAccountID) ?? false);
        }

        /// <summary>
        /// The names of the accounts on the transactions of day-end pReconID (pIsDayEnd) or of
        /// accounting export pReconID that have no account number in the accounting system.
        /// </summary>
        public static List<string> GetInValidPastelAccounts(int pReconID, bool pIsDayEnd)
        {
            return withoutAccountNumber("T." + (pIsDayEnd ? "SalesReconID" : "Pastel_ExportID") + "=@ID", pReconID);
        }

        /// <summary>
        /// The names of the accounts on the transactions pWhere selects (alias T, its value @ID)
        /// whose AccountNumber is empty.
        /// </summary>
        internal static List<string> withoutAccountNumber(string pWhere, int pID)
        {
            string lTable = SdlCache.GetSharedTableName("SdAccounts");
            return SdlCache.LoadList("SELECT A.Name FROM " + lTable + " A WHERE (A.AccountNumber IS NULL OR LTRIM(A.AccountNumber)='')" +
                " AND A.AccountID IN (SELECT T.AccountID FROM SdTransactions T WHERE " + pWhere + ") ORDER BY A.Name", (db, r) => db.SQLGetString(r, 0), "@ID", pID);
        }
    }

    /// <summary>
    /// The same account class under its other name.
    /// </summary>
    public class GarletorAccount : SdlAccount
    {
    }
}
