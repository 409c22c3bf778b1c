using System.Collections.Generic;

namespace BelraBex
{
    public partial class SdlAccount
    {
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
}
