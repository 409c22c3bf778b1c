/*
 * LoadAll reads every contact type of SdlContactTypes through SdlCache.LoadList, inactive ones
 * included, into SdlContactType objects holding ID, name and active flag, sorted by name.
 */
using System.Collections.Generic;

namespace BelraBex
{
    /// <summary>
    /// A contact type of SdlContactTypes (guest, supplier, ...).
    /// </summary>
    public partial class SdlContactType
    {
        public int ContactTypeID { get; set; }
        public string Name { get; set; }
        public bool IsActive { get; set; }

        public static List<SdlContactType> LoadAll()
        {
            return SdlCache.LoadList("SELECT ContactTypeID,Name,IsActive FROM SdlContactTypes ORDER BY Name",
                (db, r) => new SdlContactType { ContactTypeID = db.SQLGetId(r, 0), Name = db.SQLGetString(r, 1), IsActive = db.SQLGetBoolean(r, 2) });
        }
    }
}
