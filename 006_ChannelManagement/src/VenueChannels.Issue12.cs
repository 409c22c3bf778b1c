using System;
using BelraBex;
using BelraBex.Structs;
using SPMS2CRS;

namespace ChannelManagement
{
    public partial class VenueChannels
    {
        /// <summary>
        /// Keeps the venue's contract with the channel (SdChannelContracts), replacing the one
        /// kept before. Only an accepted agreement on a channel of SdlChannels is kept.
        /// </summary>
        public static ResponseStruct SaveContractAgreement(ChannelContracts.ContractDetailsStruct pContractDetails, int pActiveUserID)
        {
            ResponseStruct lResponse = new ResponseStruct { ID = pContractDetails.ChannelID, CaptionText = "Contract agreement" };
            if (!pContractDetails.Accepted || SdlCache.Scalar("SELECT ChannelID FROM SdlChannels WHERE ChannelID=@ID", "@ID", pContractDetails.ChannelID) == null)
            {
                lResponse.MessageText = pContractDetails.Accepted ? "The channel does not exist." : "The agreement was not accepted.";
                return lResponse;
            }
            object[] lParams = { "@Venue", pContractDetails.VenueID, "@Channel", pContractDetails.ChannelID, "@Start", pContractDetails.ContractStartDate, "@Commission", pContractDetails.CommissionPercentage,
                "@By", pContractDetails.AgreedBy, "@Yes", true, "@User", pActiveUserID, "@Now", DateTime.Now };
            SdlCache.Execute("DELETE FROM SdChannelContracts WHERE VenueID=@Venue AND ChannelID=@Channel", lParams);
            lResponse.Result = SdlCache.Execute("INSERT INTO SdChannelContracts (VenueID,ChannelID,ContractStartDate,CommissionPercentage,AgreedBy,Accepted,UserID,DateSaved)" +
                " VALUES (@Venue,@Channel,@Start,@Commission,@By,@Yes,@User,@Now)", lParams) == 1;
            lResponse.MessageText = lResponse.Result ? "The contract agreement was saved." : "The contract agreement could not be saved.";
            return lResponse;
        }
    }
}
