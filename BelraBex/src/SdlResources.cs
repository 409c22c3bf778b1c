using System.Collections.Generic;

namespace BelraBex
{
    /// <summary>
    /// The texts of the messages the business classes show, by key.
    /// </summary>
    public class SdlResources
    {
        private static readonly Dictionary<string, string> mTexts = new Dictionary<string, string>
        {
            { "strPack", "Package" },
            { "strRate", "Rate" },
            { "strFirstActRate", "Please activate this rate first." },
            { "strDefaultRate", "Default Rate" },
            { "strResDefRateTable", "The default rate has no rates for this month for every active product type." },
            { "strCorrReSelect", "Please correct the rates, then select the default rate again." }
        };

        /// <summary>
        /// The text of the key; the key itself when it has none.
        /// </summary>
        public static string getValue(string pKey)
        {
            string lText;
            return mTexts.TryGetValue(pKey, out lText) ? lText : pKey;
        }
    }
}
