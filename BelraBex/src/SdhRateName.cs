using System.Collections.Generic;
using System.Linq;

namespace BelraBex
{
    /// <summary>
    /// A rate name of SdlRateNames: a plain rate, a package (with its details text for documents)
    /// or a month rate.
    /// </summary>
    public partial class SdhRateName
    {
        public int RateNameID { get; set; }
        public string Name { get; set; }
        public bool IsActive { get; set; }
        public bool IsPackage { get; set; }
        public bool IsMonthRate { get; set; }
        public string PackageDetails { get; set; }

        public static List<SdhRateName> LoadAll()
        {
            return SdlCache.LoadList("SELECT RateNameID,Name,IsActive,IsPackage,IsMonthRate,PackageDetails FROM SdlRateNames ORDER BY Name",
                (db, r) => new SdhRateName
                {
                    RateNameID = db.SQLGetId(r, 0),
                    Name = db.SQLGetString(r, 1),
                    IsActive = db.SQLGetBoolean(r, 2),
                    IsPackage = db.SQLGetBoolean(r, 3),
                    IsMonthRate = db.SQLGetBoolean(r, 4),
                    PackageDetails = db.SQLGetString(r, 5)
                });
        }

        /// <summary>
        /// A new rate: not stored yet (-1) and active.
        /// </summary>
        public SdhRateName()
        {
            RateNameID = -1;
            IsActive = true;
            Name = "";
        }
    }
}
