/*
 * Reads the venue's channel setup through SdlCache and saves channel contracts. GetVenueChannels
 * is the base read: one query joins each venue channel to its channel, then each channel gets a
 * currency symbol and a second query for its ordered rates. GetVenueChannel and
 * GetVenueChannelsIsCurrencyInUse filter that result in memory, so each call reruns all of those
 * queries. SaveContractAgreement replaces the venue's contract for a channel by deleting the old
 * row and then inserting the new one.
 */
using System.Collections.Generic;
using System.Linq;
using BelraBex;
using SPMS2CRS;
using System;
using BelraBex.Structs;

namespace ChannelManagement
{
    /// <summary>
    /// The channels the venue sells on (SdVenueChannels, with the channel of SdlChannels and the
    /// rates offered there, SdVenueChannelRates).
    /// </summary>
    public partial class VenueChannels
    {
        public static IEnumerable<ChannelManagementStructs.VenueChannelInfo> GetVenueChannels(int pVenueID)
        {
            // The four fixed rate slots and their included-price texts come from SdVenueChannels
            // columns. The joined ChannelID fills both mChannel and mVenueChannel.
            List<ChannelManagementStructs.VenueChannelInfo> lChannels = SdlCache.LoadList(
                "SELECT C.ChannelID,C.Name,C.OwnWebsiteChannel,V.CurrencyNumber,V.RateNameID,V.RateNameID2,V.RateNameID3,V.RateNameID4,V.IncludedPriceText,V.IncludedPriceText2,V.IncludedPriceText3,V.IncludedPriceText4 " +
                "FROM SdVenueChannels V INNER JOIN SdlChannels C ON C.ChannelID=V.ChannelID WHERE V.VenueID=@VenueID ORDER BY C.ChannelID",
                (db, r) => new ChannelManagementStructs.VenueChannelInfo
                {
                    mChannel = new SdlChannel { ChannelID = db.SQLGetId(r, 0), Name = db.SQLGetString(r, 1), OwnWebsiteChannel = db.SQLGetBoolean(r, 2) },
                    mVenueChannel = new SdlVenueChannel
                    {
                        VenueID = pVenueID,
                        ChannelID = db.SQLGetId(r, 0),
                        CurrencyNumber = db.SQLGetZeroId(r, 3),
                        RateNameID = db.SQLGetId(r, 4),
                        RateNameID2 = db.SQLGetId(r, 5),
                        RateNameID3 = db.SQLGetId(r, 6),
                        RateNameID4 = db.SQLGetId(r, 7),
                        IncludedPriceText = db.SQLGetString(r, 8),
                        IncludedPriceText2 = db.SQLGetString(r, 9),
                        IncludedPriceText3 = db.SQLGetString(r, 10),
                        IncludedPriceText4 = db.SQLGetString(r, 11)
                    }
                }, "@VenueID", pVenueID);
            // One extra rates query runs for each channel, so a venue on three channels costs four
            // queries in all.
            foreach (ChannelManagementStructs.VenueChannelInfo lChannel in lChannels)
            {
                // CurrencySymbol is not read from SdVenueChannels; it is looked up from
                // CurrencyNumber in the cached currency codes.
                lChannel.mVenueChannel.CurrencySymbol = SdlCache.CurrencyCodes.GetSymbol(lChannel.mVenueChannel.CurrencyNumber);
                // Rates come in DisplaySequence order, with RateNameID breaking ties between equal
                // sequences.
                lChannel.mVenueChannel.Rates = SdlCache.LoadList("SELECT RateNameID FROM SdVenueChannelRates WHERE VenueID=@VenueID AND ChannelID=@ChannelID ORDER BY DisplaySequence,RateNameID",
                    (db, r) => new BelraBex.Structs.VenueChannelRatesStruct { RateNameID = db.SQLGetId(r, 0) }, "@VenueID", pVenueID, "@ChannelID", lChannel.mChannel.ChannelID);
            }
            return lChannels;
        }

        /// <summary>
        /// The venue's channel; one without a channel (mChannel null) when the venue does not sell on it.
        /// </summary>
        public static ChannelManagementStructs.VenueChannelInfo GetVenueChannel(int pVenueID, int pChannelID)
        {
            // Matches on mChannel.ChannelID, which comes from the join, after every channel of the
            // venue has been loaded.
            return GetVenueChannels(pVenueID).FirstOrDefault(C => C.mChannel.ChannelID == pChannelID);
        }

        /// <summary>
        /// True when one of the venue's channels sells in the currency.
        /// </summary>
        public static bool GetVenueChannelsIsCurrencyInUse(int pVenueID, int pCurrencyNumber)
        {
            // Checks the CurrencyNumber of each venue channel and returns false for a venue with
            // no channels.
            return GetVenueChannels(pVenueID).Any(C => C.mVenueChannel.CurrencyNumber == pCurrencyNumber);
        }

        /// <summary>
        /// Keeps the venue's contract with the channel (SdChannelContracts), replacing the one
        /// kept before. Only an accepted agreement on a channel of SdlChannels is kept.
        /// </summary>
        public static ResponseStruct SaveContractAgreement(ChannelContracts.ContractDetailsStruct pContractDetails, int pActiveUserID)
        {
            // ID echoes the requested channel. Result stays false unless the insert succeeds, so
            // both early returns report failure.
            ResponseStruct lResponse = new ResponseStruct { ID = pContractDetails.ChannelID, CaptionText = "Contract agreement" };
            // The channel lookup runs only for an accepted agreement, because || stops at the
            // first true operand.
            if (!pContractDetails.Accepted || SdlCache.Scalar("SELECT ChannelID FROM SdlChannels WHERE ChannelID=@ID", "@ID", pContractDetails.ChannelID) == null)
            {
                // The message tells the two rejection cases apart by checking Accepted again.
                lResponse.MessageText = pContractDetails.Accepted ? "The channel does not exist." : "The agreement was not accepted.";
                return lResponse;
            }
            // The same parameter array is passed to both the DELETE and the INSERT. @Now takes the
            // local time of the machine running this code.
            object[] lParams = { "@Venue", pContractDetails.VenueID, "@Channel", pContractDetails.ChannelID, "@Start", pContractDetails.ContractStartDate, "@Commission", pContractDetails.CommissionPercentage,
                "@By", pContractDetails.AgreedBy, "@Yes", true, "@User", pActiveUserID, "@Now", DateTime.Now };
            // Removing the earlier row first means this method leaves at most one contract per
            // venue and channel.
            SdlCache.Execute("DELETE FROM SdChannelContracts WHERE VenueID=@Venue AND ChannelID=@Channel", lParams);
            // Result is true only when exactly one row was inserted.
            lResponse.Result = SdlCache.Execute("INSERT INTO SdChannelContracts (VenueID,ChannelID,ContractStartDate,CommissionPercentage,AgreedBy,Accepted,UserID,DateSaved)" +
                " VALUES (@Venue,@Channel,@Start,@Commission,@By,@Yes,@User,@Now)", lParams) == 1;
            lResponse.MessageText = lResponse.Result ? "The contract agreement was saved." : "The contract agreement could not be saved.";
            return lResponse;
        }
    }
}
