/*
 * Reads and writes the online store's settings, its weekly operating hours and two images, each
 * held as a single row in its own table. Loads go through SdlCache.LoadList with a mapper that
 * reads columns by position. When no row exists, a load returns a default object instead. Saves
 * first find or create the row, through settingsID for settings and images or an inline MIN lookup
 * for hours. They then run one parameterised UPDATE and report success only when exactly one row
 * changed. The logo and background classes hand their base64 text to saveImage, which decodes it
 * into the named column.
 */
using System;
using System.Collections.Generic;
using DatabaseHandlers;

namespace BelraBex
{
    /// <summary>
    /// A POS terminal of SdPosTerminals.
    /// </summary>
    public partial class SdhTerminal
    {
        public int TerminalID { get; set; }
        public string TerminalNo { get; set; }
        public string TerminalName { get; set; }
    }

    /// <summary>
    /// The opening and closing times ("HH:mm", empty when closed) of the online store for each
    /// day of the week: the one row of OnlineOrderingOperatingHours.
    /// </summary>
    public class OnlineOrderingOperatingHours
    {
        /// <summary>
        /// Values are kept as given: the load and save methods copy them as strings to and from the
        /// same-named columns without parsing them.
        /// </summary>
        public string MondayOpen { get; set; }
        public string MondayClose { get; set; }
        public string TuesdayOpen { get; set; }
        public string TuesdayClose { get; set; }
        public string WednesdayOpen { get; set; }
        public string WednesdayClose { get; set; }
        public string ThursdayOpen { get; set; }
        public string ThursdayClose { get; set; }
        public string FridayOpen { get; set; }
        public string FridayClose { get; set; }
        public string SaturdayOpen { get; set; }
        public string SaturdayClose { get; set; }
        public string SundayOpen { get; set; }
        public string SundayClose { get; set; }
    }

    /// <summary>
    /// The online ordering store settings: the one row of OnlineOrderingSetup, with the POS
    /// terminal that takes the orders and the employee told of them.
    /// </summary>
    public partial class OnlineOrderingSetup
    {
        /// <summary>
        /// A row of LoadEmployeesDropDown. Name is the trimmed first and last name, or the username
        /// when both are empty.
        /// </summary>
        public struct DisplayEmployeesDropDownModel
        {
            public int UserID { get; set; }
            public string Name { get; set; }
        }

        /// <summary>
        /// A value of -1 marks settings that were never saved. IsActiveOnline treats any value of 0
        /// or below as not set up, and Save overwrites this field with the real row ID.
        /// </summary>
        public int OnlineOrderingSetupID { get; set; }
        public bool IsActive { get; set; }
        public string StoreName { get; set; }
        public string EmailAddress { get; set; }
        public string TelNumber { get; set; }
        public string Address { get; set; }
        /// <summary>
        /// This is -1 in unsaved settings. Both this and NotifyUserID pass through
        /// SdhReservation.Id before they are written.
        /// </summary>
        public int POSTerminalID { get; set; }
        public int NotifyUserID { get; set; }

        /// <summary>
        /// The mapper in LoadOnlineOrderingExistingSettings reads these columns by index 0 to 7.
        /// Reordering them means changing those indexes too. The column Notify_UserID fills
        /// NotifyUserID.
        /// </summary>
        const string mColumns = "OnlineOrderingSetupID,IsActive,StoreName,EmailAddress,TelNumber,Address,POSTerminalID,Notify_UserID";

        /// <summary>
        /// The saved settings; with none saved, empty settings (OnlineOrderingSetupID -1, not active).
        /// </summary>
        public static OnlineOrderingSetup LoadOnlineOrderingExistingSettings()
        {
            // TOP 1 with ORDER BY picks the lowest positive ID, which is the same row settingsID
            // finds with MIN. Loading and saving therefore always address the same row.
            List<OnlineOrderingSetup> lList = SdlCache.LoadList("SELECT TOP 1 " + mColumns + " FROM OnlineOrderingSetup WHERE OnlineOrderingSetupID > 0 ORDER BY OnlineOrderingSetupID",
                (db, r) => new OnlineOrderingSetup
                {
                    OnlineOrderingSetupID = db.SQLGetId(r, 0),
                    IsActive = db.SQLGetBoolean(r, 1),
                    StoreName = db.SQLGetString(r, 2),
                    EmailAddress = db.SQLGetString(r, 3),
                    TelNumber = db.SQLGetString(r, 4),
                    Address = db.SQLGetString(r, 5),
                    POSTerminalID = db.SQLGetId(r, 6),
                    NotifyUserID = db.SQLGetId(r, 7)
                });
            // The -1 IDs let callers tell unsaved defaults from a real row, because saved IDs are
            // positive.
            return lList.Count > 0 ? lList[0] : new OnlineOrderingSetup { OnlineOrderingSetupID = -1, POSTerminalID = -1, NotifyUserID = -1 };
        }

        /// <summary>
        /// Whether the online ordering website takes orders: settings are saved and set active.
        /// </summary>
        public static Structs.ResponseStruct IsActiveOnline()
        {
            OnlineOrderingSetup lSetup = LoadOnlineOrderingExistingSettings();
            Structs.ResponseStruct lResponse = new Structs.ResponseStruct();
            lResponse.ID = lSetup.OnlineOrderingSetupID;
            // The result needs both a saved row and the active flag. With ID -1 it is false with
            // "not set up"; with ID 1 and IsActive false it is false with "not active".
            lResponse.Result = lSetup.OnlineOrderingSetupID > 0 && lSetup.IsActive;
            lResponse.CaptionText = "Online Ordering";
            // The row check comes first, so unsaved settings never report as merely inactive.
            lResponse.MessageText = lSetup.OnlineOrderingSetupID <= 0 ? "Online ordering has not been set up."
                : lSetup.IsActive ? "The online ordering website is active." : "The online ordering website is not active.";
            return lResponse;
        }

        /// <summary>
        /// The POS terminals an online order can go to, by name.
        /// </summary>
        public static List<SdhTerminal> OnlineOrderingSetupTerminalLoad()
        {
            return SdhTerminals.LoadAll();
        }

        /// <summary>
        /// The active (or the inactive) employees by name, to pick the one told of new orders.
        /// </summary>
        public static List<DisplayEmployeesDropDownModel> LoadEmployeesDropDown(bool pIsActive)
        {
            // When pIsActive is false, "IsActive IS NULL OR " is added so users with no flag count
            // as inactive. When it is true, only rows equal to the SQLBoolean literal match.
            return SdlCache.LoadList("SELECT UserID, Firstname, Lastname, Username FROM SdUsers WHERE " + (pIsActive ? "" : "IsActive IS NULL OR ") + "IsActive=" + DatabaseHandler.SQLBoolean(pIsActive) + " ORDER BY Firstname, Lastname",
                (db, r) =>
                {
                    // With first name "Ann" and an empty last name, "Ann " trims to "Ann". With
                    // both empty, the result is "", and Name falls back to the username in column
                    // 3.
                    string lName = (db.SQLGetString(r, 1) + " " + db.SQLGetString(r, 2)).Trim();
                    return new DisplayEmployeesDropDownModel { UserID = db.SQLGetId(r, 0), Name = lName.Length > 0 ? lName : db.SQLGetString(r, 3) };
                });
        }

        /// <summary>
        /// The saved operating hours; with none saved, every day empty (closed).
        /// </summary>
        public static OnlineOrderingOperatingHours LoadExistingOperatingHours()
        {
            // The lowest ID matches the row that SaveOnlineOrderingOperatingHours picks with MIN.
            // Unlike the settings query, this one has no positive-ID filter.
            List<OnlineOrderingOperatingHours> lList = SdlCache.LoadList("SELECT TOP 1 MondayOpen,MondayClose,TuesdayOpen,TuesdayClose,WednesdayOpen,WednesdayClose,ThursdayOpen,ThursdayClose," +
                "FridayOpen,FridayClose,SaturdayOpen,SaturdayClose,SundayOpen,SundayClose FROM OnlineOrderingOperatingHours ORDER BY OnlineOrderingOperatingHoursID",
                (db, r) => new OnlineOrderingOperatingHours
                {
                    MondayOpen = db.SQLGetString(r, 0), MondayClose = db.SQLGetString(r, 1),
                    TuesdayOpen = db.SQLGetString(r, 2), TuesdayClose = db.SQLGetString(r, 3),
                    WednesdayOpen = db.SQLGetString(r, 4), WednesdayClose = db.SQLGetString(r, 5),
                    ThursdayOpen = db.SQLGetString(r, 6), ThursdayClose = db.SQLGetString(r, 7),
                    FridayOpen = db.SQLGetString(r, 8), FridayClose = db.SQLGetString(r, 9),
                    SaturdayOpen = db.SQLGetString(r, 10), SaturdayClose = db.SQLGetString(r, 11),
                    SundayOpen = db.SQLGetString(r, 12), SundayClose = db.SQLGetString(r, 13)
                });
            // The defaults are null strings, not empty ones, so callers should treat null as
            // closed.
            return lList.Count > 0 ? lList[0] : new OnlineOrderingOperatingHours();
        }

        // The settings' one row: the saved one, else a new row 1.
        static int settingsID()
        {
            // A null result is taken to mean no row with a positive ID exists yet.
            object lID = SdlCache.Scalar("SELECT MIN(OnlineOrderingSetupID) FROM OnlineOrderingSetup WHERE OnlineOrderingSetupID > 0");
            if (lID == null)
            {
                // The new row has only its ID set, so the UPDATE that follows in Save or saveImage
                // fills the remaining columns.
                SdlCache.Execute("INSERT INTO OnlineOrderingSetup (OnlineOrderingSetupID) VALUES (1)");
                return 1;
            }
            return Convert.ToInt32(lID);
        }

        internal static bool saveImage(string pColumn, string pBase64)
        {
            // A null or empty string stores NULL and clears the image. Text that is not valid
            // base64 makes Convert.FromBase64String throw a FormatException before the database is
            // touched.
            byte[] lImage = string.IsNullOrEmpty(pBase64) ? null : Convert.FromBase64String(pBase64);
            // pColumn is written into the SQL as a column name, so it must be a column of
            // OnlineOrderingSetup; the two callers pass Logo and AddressBackGround. The call calls
            // settingsID, which may create the row first.
            return SdlCache.Execute("UPDATE OnlineOrderingSetup SET " + pColumn + "=@Image WHERE OnlineOrderingSetupID=@ID", "@Image", lImage, "@ID", settingsID()) == 1;
        }

        /// <summary>
        /// Saves the store's settings into its one row.
        /// </summary>
        public static bool Save(OnlineOrderingSetup pSettings)
        {
            // Finding or creating the row first means the UPDATE below always has a target.
            int lID = settingsID();
            // The caller's object receives the row ID, so a -1 default becomes the saved ID even
            // if the UPDATE fails.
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
            // This is the same find-or-create step as settingsID, written inline for the hours
            // table.
            object lID = SdlCache.Scalar("SELECT MIN(OnlineOrderingOperatingHoursID) FROM OnlineOrderingOperatingHours");
            if (lID == null)
            {
                SdlCache.Execute("INSERT INTO OnlineOrderingOperatingHours (OnlineOrderingOperatingHoursID) VALUES (1)");
                // lID becomes a boxed int here, and Convert.ToInt32 below accepts either this or
                // the database's value.
                lID = 1;
            }
            return SdlCache.Execute("UPDATE OnlineOrderingOperatingHours SET MondayOpen=@MO,MondayClose=@MC,TuesdayOpen=@TuO,TuesdayClose=@TuC,WednesdayOpen=@WO,WednesdayClose=@WC," +
                "ThursdayOpen=@ThO,ThursdayClose=@ThC,FridayOpen=@FO,FridayClose=@FC,SaturdayOpen=@SaO,SaturdayClose=@SaC,SundayOpen=@SuO,SundayClose=@SuC WHERE OnlineOrderingOperatingHoursID=@ID",
                "@MO", pHours.MondayOpen, "@MC", pHours.MondayClose, "@TuO", pHours.TuesdayOpen, "@TuC", pHours.TuesdayClose, "@WO", pHours.WednesdayOpen, "@WC", pHours.WednesdayClose,
                "@ThO", pHours.ThursdayOpen, "@ThC", pHours.ThursdayClose, "@FO", pHours.FridayOpen, "@FC", pHours.FridayClose, "@SaO", pHours.SaturdayOpen, "@SaC", pHours.SaturdayClose,
                "@SuO", pHours.SundayOpen, "@SuC", pHours.SundayClose, "@ID", Convert.ToInt32(lID)) == 1;
        }
    }

    /// <summary>
    /// The online store's logo, as base64 (OnlineOrderingSetup.Logo).
    /// </summary>
    public partial class OnlineOrderingSetupLogo
    {
        /// <summary>
        /// Base64 text; an empty value clears the stored logo.
        /// </summary>
        public string Logo { get; set; }

        public static bool SaveOnlineOrderingSetupLogo(OnlineOrderingSetupLogo pLogo)
        {
            // Only the column name differs from the background save; decoding and row selection
            // are shared in saveImage.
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
}
