// Stand-in for the Zapper payment service that BelraBex.SolberexZapperInterFace asks for the
// currencies a merchant's site may be paid in. It runs in process and talks to no network: each
// merchant site takes the currencies of the markets the service runs in, unless SetCurrencies
// gave it others. It is compiled into BelraBex.
using System.Collections.Generic;

namespace Zapper
{
    public class ZapperService
    {
        private readonly object mLock = new object();
        private readonly Dictionary<string, List<string>> mSiteCurrencies = new Dictionary<string, List<string>>();
        private static readonly string[] mMarketCurrencies = { "ZAR", "GBP" };

        public void SetCurrencies(long pMerchantID, long pSiteID, List<string> pCodes)
        {
            lock (mLock)
            {
                mSiteCurrencies[pMerchantID + "/" + pSiteID] = new List<string>(pCodes);
            }
        }

        /// <summary>
        /// The ISO codes of the currencies the merchant's site takes.
        /// </summary>
        public List<string> GetCurrencies(long pMerchantID, long pSiteID)
        {
            lock (mLock)
            {
                List<string> lCodes;
                return mSiteCurrencies.TryGetValue(pMerchantID + "/" + pSiteID, out lCodes) ? new List<string>(lCodes) : new List<string>(mMarketCurrencies);
            }
        }
    }
}
