/*
 * Stores the venue's channel choices and online guest field settings. Venue is built with a venue
 * ID that scopes every row it writes and the web venue it fetches. UploadVenueChannels turns each
 * UploadVenueChannelModel into a delete, an update or an insert on SdVenueChannels.
 * UploadVenueDetails saves the venue locally, fetches the service's copy of the venue, copies the
 * guest field flags onto it and sends it back. Both methods log any exception and answer a failed
 * ResponseStruct rather than throwing.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;
using SBase;
using BelraBex;
using BelraBex.Enums;
using BelraBex.Structs;

namespace ChannelManagement
{
    /// <summary>
    /// A channel the venue is to sell on or no longer sell on, with the currency it sells in there.
    /// </summary>
    public class UploadVenueChannelModel
    {
        public int ChannelID;
        public bool Selected;
        /// <summary>
        /// Only read for selected channels; an unselected channel's currency is ignored.
        /// </summary>
        public int CurrencyNumber;
    }

    /// <summary>
    /// The venue's own details and channels, kept in the back office and sent to the channel service.
    /// </summary>
    public class Venue
    {
        private int mVenueID;
        private int mChannelID;

        public Venue(int pVenueID, int pChannelID)
        {
            mVenueID = pVenueID;
            mChannelID = pChannelID;
        }

        /// <summary>
        /// Keeps each selected channel as one of the venue's channels (SdVenueChannels) in its
        /// currency, and drops those not selected.
        /// </summary>
        public ResponseStruct UploadVenueChannels(List<UploadVenueChannelModel> pData, int pActiveUserID)
        {
            // The loop stops at the first exception, so channels after it are left untouched. A
            // null pData also throws at the foreach and ends in the failure answer.
            try
            {
                foreach (UploadVenueChannelModel lChannel in pData)
                {
                    // Deleting a channel that has no row affects nothing, so unselected channels
                    // never need a check first.
                    if (!lChannel.Selected)
                    {
                        SdlCache.Execute("DELETE FROM SdVenueChannels WHERE VenueID=@VenueID AND ChannelID=@ChannelID", "@VenueID", mVenueID, "@ChannelID", lChannel.ChannelID);
                    }
                    else if (Convert.ToInt32(SdlCache.Execute("UPDATE SdVenueChannels SET CurrencyNumber=@CurrencyNumber WHERE VenueID=@VenueID AND ChannelID=@ChannelID",
                        "@CurrencyNumber", lChannel.CurrencyNumber, "@VenueID", mVenueID, "@ChannelID", lChannel.ChannelID)) == 0)
                    {
                        // Reached only when the UPDATE changed no rows, so each selected channel
                        // ends with exactly one row. For example, a stored channel 5 gets a count
                        // of 1 and only its currency changes, while a new channel 7 gets 0 and is
                        // inserted.
                        SdlCache.Execute("INSERT INTO SdVenueChannels (VenueID,ChannelID,CurrencyNumber) VALUES (@VenueID,@ChannelID,@CurrencyNumber)",
                            "@VenueID", mVenueID, "@ChannelID", lChannel.ChannelID, "@CurrencyNumber", lChannel.CurrencyNumber);
                    }
                }
                // Logged only after every channel has been handled without an exception.
                SdlActivityLog.AddActivity("User successfully uploaded venue channels.", ActivityCategory.ChannelOptions, -1, pActiveUserID);
            }
            catch (Exception ex)
            {
                Utils.WriteLog(ex, Utils.LogType.SQL);
                return new ResponseStruct { Result = false, MessageText = "Could not upload venue channels, please try again !" };
            }
            return new ResponseStruct { Result = true, MessageText = "Venue channels uploaded successfully !" };
        }

        /// <summary>
        /// Saves the venue's details and sends its online guest field settings to the channel service.
        /// </summary>
        public ResponseStruct UploadVenueDetails(SdlVenueInfo pVenue, int pActiveUserID)
        {
            try
            {
                // The local save comes first, and if it fails nothing is sent to the service.
                if (!pVenue.Save())
                {
                    return new ResponseStruct { Result = false, MessageText = "Could not upload venue details, please try again !" };
                }
                // Used as is when the download fails, so the flags are then sent on a venue
                // holding only its ID.
                SPMS2CRS.SdlVenue lWebVenue = new SPMS2CRS.SdlVenue { VenueID = mVenueID };
                byte[] lBytes;
                if (SdlCache.PMS2WEB.DownloadVenue(mVenueID, out lBytes))
                {
                    using (MemoryStream lStream = new MemoryStream(lBytes))
                    {
                        // The downloaded venue replaces the default, and its other settings are
                        // sent back unchanged with only the flags below altered.
                        lWebVenue = (SPMS2CRS.SdlVenue)new BinaryFormatter { Binder = new SPMS2CRS.ChannelTypesBinder() }.Deserialize(lStream);
                    }
                }
                // Each Enforce flag takes its EnforceOnline value and each Show flag takes its
                // ShowOnline value, in seven matching pairs.
                lWebVenue.EnforceModeOfTravel = pVenue.EnforceOnlineModeOfTravel;
                lWebVenue.EnforceBusinessSource = pVenue.EnforceOnlineBusinessSource;
                lWebVenue.EnforceTelNo = pVenue.EnforceOnlineTelNo;
                lWebVenue.EnforceMobileNo = pVenue.EnforceOnlineMobileNo;
                lWebVenue.EnforceAddress = pVenue.EnforceOnlineAddress;
                lWebVenue.EnforceNationality = pVenue.EnforceOnlineNationality;
                lWebVenue.EnforceIDPassport = pVenue.EnforceOnlineIDPassport;
                lWebVenue.ShowModeOfTravel = pVenue.ShowOnlineModeOfTravel;
                lWebVenue.ShowBusinessSource = pVenue.ShowOnlineBusinessSource;
                lWebVenue.ShowTelNo = pVenue.ShowOnlineTelNo;
                lWebVenue.ShowMobileNo = pVenue.ShowOnlineMobileNo;
                lWebVenue.ShowAddress = pVenue.ShowOnlineAddress;
                lWebVenue.ShowNationality = pVenue.ShowOnlineNationality;
                lWebVenue.ShowIDPassport = pVenue.ShowOnlineIDPassport;
                using (MemoryStream lStream = new MemoryStream())
                {
                    new BinaryFormatter().Serialize(lStream, lWebVenue);
                    lBytes = lStream.ToArray();
                }
                // When this upload fails, the local save at the start has already happened and is
                // not undone.
                if (!SdlCache.PMS2WEB.UploadVenueInfoNew(lBytes))
                {
                    return new ResponseStruct { Result = false, MessageText = "Could not upload venue details, please try again !" };
                }
                SdlActivityLog.AddActivity("User successfully uploaded venue details.", ActivityCategory.ChannelOptions, -1, pActiveUserID);
            }
            catch (Exception ex)
            {
                // Failures from the service or the formatter are logged under the SQL log type as
                // well.
                Utils.WriteLog(ex, Utils.LogType.SQL);
                return new ResponseStruct { Result = false, MessageText = "Could not upload venue details, please try again !" };
            }
            return new ResponseStruct { Result = true, MessageText = "Venue details uploaded successfully !" };
        }
    }
}
