using System.Collections.Generic;

namespace BelraBex
{
    /// <summary>
    /// A place stock is kept in (SdlStorageAreas): store room, bar, kitchen, ...
    /// </summary>
    public partial class StorageArea
    {
        public int StorageAreaID { get; set; }
        public string Name { get; set; }
        public bool IsActive { get; set; }

        public static List<StorageArea> LoadAll()
        {
            return SdlCache.LoadList("SELECT StorageAreaID,Name,IsActive FROM SdlStorageAreas ORDER BY Name",
                (db, r) => new StorageArea { StorageAreaID = db.SQLGetId(r, 0), Name = db.SQLGetString(r, 1), IsActive = db.SQLGetBoolean(r, 2) });
        }
    }
}
