using System;

namespace BelraBex
{
    /// <summary>
    /// The online store's logo, as base64 (OnlineOrderingSetup.Logo).
    /// </summary>
    public partial class OnlineOrderingSetupLogo
    {
        public string Logo { get; set; }

        public static bool SaveOnlineOrderingSetupLogo(OnlineOrderingSetupLogo pLogo)
        {
            return OnlineOrderingSetup.saveImage("Logo", pLogo.Logo);
        }
    }

    /// <summary>
    /// The picture behind the online store's address, as base64 (OnlineOrderingSetup.AddressBackGround).
    /// </summary>
    public partial class OnlineOrderingSetupAddressBackGround
    {
        public string BackGround { get; set; }

        public static bool SaveOnlineOrderingSetupAddressBackGround(OnlineOrderingSetupAddressBackGround pBackground)
        {
            return OnlineOrderingSetup.saveImage("AddressBackGround", pBackground.BackGround);
        }
    }

    public partial class OnlineOrderingSetup
    {
        // The settings' one row: the saved one, else a new row 1.
        static int settingsID()
        {
            object lID = SdlCache.Scalar("SELECT MIN(OnlineOrderingSetupID) FROM OnlineOrderingSetup WHERE OnlineOrderingSetupID > 0");
            if (lID == null)
            {
                SdlCache.Execute("INSERT INTO OnlineOrderingSetup (OnlineOrderingSetupID) VALUES (1)");
                return 1;
            }
            return Convert.ToInt32(lID);
        }

        internal static bool saveImage(string pColumn, string pBase64)
        {
            byte[] lImage = string.IsNullOrEmpty(pBase64) ? null : Convert.FromBase64String(pBase64);
            return SdlCache.Execute("UPDATE OnlineOrderingSetup SET " + pColumn + "=@Image WHERE OnlineOrderingSetupID=@ID", "@Image", lImage, "@ID", settingsID()) == 1;
        }

        /// <summary>
        /// Saves the store's settings into its one row.
        /// </summary>
        public static bool Save(OnlineOrderingSetup pSettings)
        {
            int lID = settingsID();
            pSettings.OnlineOrderingSetupID = lID;
            return SdlCache.Execute("UPDATE OnlineOrderingSetup SET IsActive=@Active,StoreName=@Name,EmailAddress=@Email,TelNumber=@Tel,Address=@Address,POSTerminalID=@Terminal,Notify_UserID=@User WHERE OnlineOrderingSetupID=@ID",
                "@Active", pSettings.IsActive, "@Name", pSettings.StoreName, "@Email", pSettings.EmailAddress, "@Tel", pSettings.TelNumber, "@Address", pSettings.Address,
                "@Terminal", SdhReservation.Id(pSettings.POSTerminalID), "@User", SdhReservation.Id(pSettings.NotifyUserID), "@ID", lID) == 1;
        }

        /// <summary>
        /// Saves the store's opening hours into their one row.
        /// </summary>
        public static bool SaveOnlineOrderingOperatingHours(OnlineOrderingOperatingHours pHours)
        {
            object lID = SdlCache.Scalar("SELECT MIN(OnlineOrderingOperatingHoursID) FROM OnlineOrderingOperatingHours");
            if (lID == null)
            {
                SdlCache.Execute("INSERT INTO OnlineOrderingOperatingHours (OnlineOrderingOperatingHoursID) VALUES (1)");
                lID = 1;
            }
            return SdlCache.Execute("UPDATE OnlineOrderingOperatingHours SET MondayOpen=@MO,MondayClose=@MC,TuesdayOpen=@TuO,TuesdayClose=@TuC,WednesdayOpen=@WO,WednesdayClose=@WC," +
                "ThursdayOpen=@ThO,ThursdayClose=@ThC,FridayOpen=@FO,FridayClose=@FC,SaturdayOpen=@SaO,SaturdayClose=@SaC,SundayOpen=@SuO,SundayClose=@SuC WHERE OnlineOrderingOperatingHoursID=@ID",
                "@MO", pHours.MondayOpen, "@MC", pHours.MondayClose, "@TuO", pHours.TuesdayOpen, "@TuC", pHours.TuesdayClose, "@WO", pHours.WednesdayOpen, "@WC", pHours.WednesdayClose,
                "@ThO", pHours.ThursdayOpen, "@ThC", pHours.ThursdayClose, "@FO", pHours.FridayOpen, "@FC", pHours.FridayClose, "@SaO", pHours.SaturdayOpen, "@SaC", pHours.SaturdayClose,
                "@SuO", pHours.SundayOpen, "@SuC", pHours.SundayClose, "@ID", Convert.ToInt32(lID)) == 1;
        }
    }
}
