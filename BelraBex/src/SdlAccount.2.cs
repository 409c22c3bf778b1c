using System.Collections.Generic;

namespace BelraBex
{
    public partial class SdlAccount
    {
        /// <summary>
        /// The account numbers that more than one account has, in order; an account number must
        /// name one account in the accounting system.
        /// </summary>
        public static List<string> GetDuplicateAccNumbers()
        {
            return SdlCache.LoadList("SELECT AccountNumber FROM " + SdlCache.GetSharedTableName("SdAccounts") +
                " WHERE AccountNumber IS NOT NULL AND AccountNumber<>'' GROUP BY AccountNumber HAVING COUNT(*)>1 ORDER BY AccountNumber",
                (db, r) => db.SQLGetString(r, 0));
        }
    }
}
