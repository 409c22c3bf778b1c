using System;
using System.Collections.Generic;

namespace SPMS2CRS
{
    /// <summary>
    /// A venue's settings on a channel: its currency and the rates it offers there (the own
    /// website offers up to four, each with the text of what its price includes).
    /// </summary>
    [Serializable]
    public class SdlVenueChannel
    {
        public int VenueID;
        public int ChannelID;
        public int CurrencyNumber;
        public string CurrencySymbol;
        public int RateNameID, RateNameID2, RateNameID3, RateNameID4;
        public string RateName, RateName2, RateName3, RateName4;
        public string IncludedPriceText, IncludedPriceText2, IncludedPriceText3, IncludedPriceText4;
        public List<BelraBex.Structs.VenueChannelRatesStruct> Rates;

        /// <summary>
        /// A rate of the venue sent to a channel manager channel.
        /// </summary>
        [Serializable]
        public class ChannelManagerRateInfo
        {
            public int VenueID;
            public int ChannelID;
            public int ChannelPropertyID;
            public int RateNameID;
            public string RateName;
            public string RateDesc;
            public int CurrencyNumber;
            public string CurrencySymbol;
            public bool IsPackage;
            public bool IsPackageInclusive;
        }
    }
}
