using System.Linq;

namespace BelraBex
{
    public partial class SdhRateName
    {
        /// <summary>
        /// A rate used for conferences only, never offered on a channel.
        /// </summary>
        public bool ConfOnlyRate { get; set; }
    }

    /// <summary>
    /// Questions about a rate name, answered from its SdlRateNames row.
    /// </summary>
    public partial class SdhRateNames
    {
        private class Row
        {
            public string Name, Description;
            public bool ConfOnlyRate, PackageInclusive;
        }

        private static Row row(int pRateNameID)
        {
            return SdlCache.LoadList("SELECT Name,Description,ConfOnlyRate,PackageInclusive FROM SdlRateNames WHERE RateNameID=@RateNameID",
                (db, r) => new Row { Name = db.SQLGetString(r, 0), Description = db.SQLGetString(r, 1), ConfOnlyRate = db.SQLGetBoolean(r, 2), PackageInclusive = db.SQLGetBoolean(r, 3) },
                "@RateNameID", pRateNameID).FirstOrDefault() ?? new Row { Name = "", Description = "" };
        }

        /// <summary>
        /// The rate's name, or "" for a rate not stored.
        /// </summary>
        public static string GetRateName(int pRateNameID)
        {
            return row(pRateNameID).Name;
        }

        /// <summary>
        /// The rate's description, or its name when it has none.
        /// </summary>
        public static string getRateDescription(int pRateNameID)
        {
            Row lRow = row(pRateNameID);
            return string.IsNullOrEmpty(lRow.Description) ? lRow.Name : lRow.Description;
        }

        public static bool IsConfOnlyRate(int pRateNameID)
        {
            return row(pRateNameID).ConfOnlyRate;
        }

        /// <summary>
        /// True for a package whose price includes its extras, so it sells as one price.
        /// </summary>
        public static bool IsPackageInclusive(int pRateNameID)
        {
            return row(pRateNameID).PackageInclusive;
        }

        /// <summary>
        /// A package can be offered on the own website, which lists its extras; a channel manager
        /// channel takes only one price, so there only a package that includes its extras.
        /// </summary>
        public static bool IsValidChannelPackage(int pRateNameID, bool pOwnWebsiteChannel)
        {
            return pOwnWebsiteChannel || IsPackageInclusive(pRateNameID);
        }
    }
}
