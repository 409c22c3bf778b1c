/*
 * Holds the basic columns of a product type and reads all of them from SdlProductTypes, ordered by
 * name. The three Is flags derive from ProductTypeType, so at most one is true, and a value other
 * than 0, 1 or 2 makes all three false.
 */
using System.Collections.Generic;

namespace BelraBex
{
    /// <summary>
    /// A product type of SdlProductTypes. ProductTypeType tells its kind: 0 rooms
    /// (accommodation), 1 other sales (food, beverages, extras), 2 conference rooms.
    /// </summary>
    public partial class SdhProductType
    {
        public int ProductTypeID { get; set; }
        public string Name { get; set; }
        public int ProductTypeType { get; set; }
        public bool IsActive { get; set; }
        public bool Is24Hours { get; set; }

        public bool IsAccommodation { get { return ProductTypeType == 0; } }
        public bool IsNonAccommodation { get { return ProductTypeType == 1; } }
        public bool IsConference { get { return ProductTypeType == 2; } }

        public static List<SdhProductType> LoadAll()
        {
            // Only these five columns are read here. The channel texts and images load separately
            // on first use of their properties.
            return SdlCache.LoadList("SELECT ProductTypeID,Name,ProductTypeType,IsActive,Is24Hours FROM SdlProductTypes ORDER BY Name",
                (db, r) => new SdhProductType
                {
                    ProductTypeID = db.SQLGetId(r, 0),
                    Name = db.SQLGetString(r, 1),
                    ProductTypeType = db.SQLGetId(r, 2),
                    IsActive = db.SQLGetBoolean(r, 3),
                    Is24Hours = db.SQLGetBoolean(r, 4)
                });
        }
    }
}
