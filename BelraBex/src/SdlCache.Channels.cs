using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using DatabaseHandlers;
using DatabaseHandlers.DatabaseInterface;
using SBase;

namespace BelraBex
{
    public partial class SdlCache
    {
        /// <summary>
        /// The online channel service, which takes the venue's rooms, rates and content and
        /// passes them on to the booking channels.
        /// </summary>
        public static global::PMS2WEB.ChannelService PMS2WEB { get; } = new global::PMS2WEB.ChannelService();

        public static bool GetRateIsPackage(int pRateNameID)
        {
            SdhRateName lRate = RateNames.Find(r => r.RateNameID == pRateNameID);
            return lRate != null && lRate.IsPackage;
        }

        public static SdhProductType GetProductType(int pProductTypeID)
        {
            return ProductTypes.Find(t => t.ProductTypeID == pProductTypeID);
        }

        public static int GetMaxPax(int pProductTypeID)
        {
            SdhProductType lType = GetProductType(pProductTypeID);
            return lType == null ? 0 : lType.MaxPax;
        }

        /// <summary>
        /// True for a channel of SdlChannels that is not the venue's own website: a channel
        /// manager channel such as Booking.com.
        /// </summary>
        public static bool IsOnlineChannel(int pChannelID)
        {
            return LoadList("SELECT OwnWebsiteChannel FROM SdlChannels WHERE ChannelID=@ChannelID", (db, r) => db.SQLGetBoolean(r, 0), "@ChannelID", pChannelID).Exists(own => !own);
        }
    }
}
