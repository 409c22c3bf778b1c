/*
 * Reads levies from SdlLevies for display and finds a levy's name in the cached SdlCache.Levies
 * list. LoadAll builds one LevyInfo per row, sorted by name, while GetLevyName works only from the
 * cache.
 */
using System;
using System.Collections.Generic;

namespace BelraBex
{
    /// <summary>
    /// The levies of SdlLevies (tourism levy, insurance, ...) charged on top of products.
    /// </summary>
    public class SdhLevies
    {
        public static List<Structs.LevyInfo> LoadAll()
        {
            // The CASE column gives 1 when at least one SdTransactions row carries the levy's ID,
            // so mTransExist tells whether the levy is in use. A null Amount reads as 0.
            return SdlCache.LoadList("SELECT L.LevyID,L.Name,L.Description,L.Amount,L.AmountType,L.IsActive," +
                "CASE WHEN EXISTS (SELECT 1 FROM SdTransactions T WHERE T.LevyID=L.LevyID) THEN 1 ELSE 0 END " +
                "FROM SdlLevies L ORDER BY L.Name",
                (db, r) => new Structs.LevyInfo
                {
                    mLevyID = db.SQLGetId(r, 0),
                    mName = db.SQLGetString(r, 1),
                    mDescription = db.SQLGetString(r, 2),
                    mAmount = r.IsDBNull(3) ? 0 : Convert.ToDouble(r.GetValue(3)),
                    mAmountType = (Enums.LevyAmountTypes)db.SQLGetZeroId(r, 4),
                    mIsActive = db.SQLGetBoolean(r, 5),
                    mTransExist = Convert.ToInt32(r.GetValue(6)) == 1
                });
        }

        /// <summary>
        /// The levy's name; "" for a levy not in SdlCache.Levies.
        /// </summary>
        public static string GetLevyName(int pLevyID)
        {
            // The search runs over the cache in order, and the first levy with a matching ID wins.
            // The database is not queried here.
            foreach (Structs.LevyInfo lLevy in SdlCache.Levies)
            {
                if (lLevy.mLevyID == pLevyID)
                {
                    return lLevy.mName;
                }
            }
            return "";
        }
    }
}
