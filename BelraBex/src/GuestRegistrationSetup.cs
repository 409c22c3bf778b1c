/*
 * Fetches the active venue's guest registration setup from the guest API and sends edited setups
 * back, both as BinaryFormatter bytes. The constructor reads the active venue and then downloads
 * at once, so RegistrationSetupInfo stays null when the host is unreachable, the download reports
 * false, or deserializing throws. SaveSetupInfo is static and needs no instance.
 */
using System;
using System.Linq;
using SBase;
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;
using BelraBex;
using SPMS2CRS;

namespace BelraBex
{
    public class GuestRegistrationSetup
    {
        /// <summary>
        /// Null until loadSetupInfo fills it, so callers must check it before use.
        /// </summary>
        public SPMS2CRS.GuestRegistrationSetup RegistrationSetupInfo;
        private SdlVenueInfo mActiveVenue;

        public GuestRegistrationSetup()
        {
            RegistrationSetupInfo = null;
            mActiveVenue = GarletorCache.ActiveVenueFromDB;
            loadSetupInfo();
        }

        private void loadSetupInfo()
        {
            try
            {
                // An unreachable host ends the load quietly, with no log entry, leaving the setup
                // null.
                if (!SBase.Utils.CanConnectToHost(GarletorCache.GuestAPI.Url))
                {
                    return;
                }
                byte[] bytes;
                if (GarletorCache.GuestAPI.DownloadGuestRegistrationSetupInfo(mActiveVenue.VenueID, out bytes))
                {
                    MemoryStream ms = new MemoryStream(bytes);
                    // Deserialize resolves the stored type names through the binder set here; the
                    // save path serializes without one.
                    BinaryFormatter bf = new BinaryFormatter { Binder = new ChannelTypesBinder() };
                    RegistrationSetupInfo = (SPMS2CRS.GuestRegistrationSetup)bf.Deserialize(ms);
                    ms.Close();
                }
            }
            catch (Exception ex)
            {
                RegistrationSetupInfo = null;
                SBase.Utils.WriteLog("Could not Download Guest Registration Setup Info !", SBase.Utils.LogType.ERROR);
                SBase.Utils.WriteLog(ex, SBase.Utils.LogType.ERROR);
            }
        }

        public static bool SaveSetupInfo(SPMS2CRS.GuestRegistrationSetup pRegistrationSetupInfo)
        {
            if (pRegistrationSetupInfo == null)
            {
                return false;
            }
            // A setup with no fields is refused before any network check, so an empty setup is
            // never sent.
            if (pRegistrationSetupInfo.Fields == null || pRegistrationSetupInfo.Fields.Count <= 0)
            {
                return false;
            }


            try
            {


                if (!SBase.Utils.CanConnectToHost(GarletorCache.GuestAPI.Url))
                {
                    return false;
                }

                MemoryStream ms = new MemoryStream();
                BinaryFormatter bf = new BinaryFormatter();
                bf.Serialize(ms, pRegistrationSetupInfo);
                // MemoryStream.ToArray still returns the written bytes after Close, so closing
                // first is valid.
                ms.Close();
                byte[] bytes = ms.ToArray();
                if (!GarletorCache.GuestAPI.SaveGuestRegistrationSetupInfo(bytes))
                {
                    return false;
                }

            }
            catch (Exception ex)
            {
                pRegistrationSetupInfo = null;
                SBase.Utils.WriteLog("Could not Save Guest Registration Setup Info !", SBase.Utils.LogType.ERROR);
                SBase.Utils.WriteLog(ex, SBase.Utils.LogType.ERROR);
                return false;
            }
            return true;

        }


    }


}
