using System.Collections.Generic;

namespace BelraBex
{
    /// <summary>
    /// A lookup table (id, Name, IsActive) with its entries in list, ordered by name.
    /// </summary>
    public partial class LookupTable
    {
        public List<SdlLookupElement> list;

        /// <summary>
        /// Reads the entries of pTable, whose key column is pIDColumn; both are names fixed in code.
        /// </summary>
        public LookupTable(string pTable, string pIDColumn)
        {
            list = SdlCache.LoadList("SELECT " + pIDColumn + ",Name,IsActive FROM " + pTable + " ORDER BY Name",
                (db, r) => new SdlLookupElement { ID = db.SQLGetId(r, 0), Name = db.SQLGetString(r, 1), IsActive = db.SQLGetBoolean(r, 2) });
        }
    }
}
