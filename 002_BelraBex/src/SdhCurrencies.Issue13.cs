using System.Collections.Generic;
using System.Linq;
using CurrencyCodes;

namespace BelraBex
{
    public partial class SdhCurrencies
    {
        /// <summary>
        /// The currency codes that may still be set up as foreign currencies: those not set up
        /// yet, the venue's own currency only with pIncludeVenueDefault.
        /// </summary>
        public static List<CurrencyCode> GetSetupCurrencyCodes(bool pIncludeVenueDefault)
        {
            List<int> lSetUp = LoadAll().Select(c => c.CurrencyNumber).ToList();
            SdlVenueInfo lVenue = SdlCache.ActiveVenue;
            return SdlCache.CurrencyCodes.CurrCodes.Where(c => !lSetUp.Contains(c.Number) && (pIncludeVenueDefault || lVenue == null || c.Number != lVenue.CurrencyNumber)).ToList();
        }

        /// <summary>
        /// The currency, or null when it is not set up.
        /// </summary>
        public static SdhCurrency GetCurrency(int pCurrencyID)
        {
            return SdlCache.Currencies.Find(c => c.CurrencyID == pCurrencyID);
        }
    }
}
