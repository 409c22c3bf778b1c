/*
 * Holds one sub-category row and loads every row of SdlSubCategories, including inactive ones,
 * ordered by DispSequence and then Name.
 */
using System.Collections.Generic;

namespace BelraBex
{
    /// <summary>
    /// A sub-category of SdlSubCategories within a category (product type).
    /// </summary>
    public partial class SubCategory
    {
        public int SubCategoryID { get; set; }
        public int CategoryID { get; set; }
        public string Name { get; set; }
        public bool IsActive { get; set; }
        public int DispSequence { get; set; }
    }

    public partial class SubCategories
    {
        public static List<SubCategory> LoadAll()
        {
            // IsActive is loaded rather than filtered, unlike in
            // StandalonePOS.GetPOSSubCategories, so callers must check it themselves.
            return SdlCache.LoadList("SELECT SubCategoryID,CategoryID,Name,IsActive,DispSequence FROM SdlSubCategories ORDER BY DispSequence,Name",
                (db, r) => new SubCategory { SubCategoryID = db.SQLGetId(r, 0), CategoryID = db.SQLGetId(r, 1), Name = db.SQLGetString(r, 2), IsActive = db.SQLGetBoolean(r, 3), DispSequence = db.SQLGetZeroId(r, 4) });
        }
    }
}
