using System.Collections.Generic;

namespace BelraBex
{
    public partial class SdhTaxes
    {
        /// <summary>
        /// The taxes charged on the levy (SdlLevyTaxes).
        /// </summary>
        public static List<int> GetLevyTaxIDs(int pLevyID)
        {
            return SdlCache.LoadList("SELECT TaxID FROM SdlLevyTaxes WHERE LevyID=@LevyID ORDER BY TaxID", (db, r) => db.SQLGetId(r, 0), "@LevyID", pLevyID);
        }
    }
}
