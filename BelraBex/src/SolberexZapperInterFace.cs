using System.Collections.Generic;
using CurrencyCodes;

namespace BelraBex
{
    /// <summary>
    /// The interface to the Zapper payment service for the active venue's merchant site.
    /// </summary>
    public partial class SolberexZapperInterFace
    {
        public static global::Zapper.ZapperService Service { get; } = new global::Zapper.ZapperService();

        /// <summary>
        /// The currencies the venue's Zapper site takes: ID the ISO number, Text "code - name".
        /// </summary>
        public static List<Structs.ComboStruct> getZapperCurrencies()
        {
            SdlVenueInfo lVenue = SdlCache.ActiveVenue;
            List<Structs.ComboStruct> lList = new List<Structs.ComboStruct>();
            foreach (string lCode in Service.GetCurrencies(lVenue.ZapperMerchantID, lVenue.ZapperSiteID))
            {
                CurrencyCode lCurrency = SdlCache.CurrencyCodes.CurrCodes.Find(c => c.Code == lCode);
                if (lCurrency != null)
                    lList.Add(new Structs.ComboStruct { ID = lCurrency.Number, Text = lCurrency.Code + " - " + lCurrency.Name });
            }
            return lList;
        }
    }
}
