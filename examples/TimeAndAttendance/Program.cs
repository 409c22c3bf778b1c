using System;
using System.Globalization;
using System.Threading;
using System.Windows.Forms;
using SdlBase;
using SulUtils;

namespace TimeAndAttendanceExample
{
    /// <summary>
    /// The host's part: opens the data service on the venue database named by Lordalia.config,
    /// logs the user in and shows the time and attendance form.
    /// Usage: TimeAndAttendance.exe [login name]   (default: manager)
    /// </summary>
    public static class Program
    {
        [STAThread]
        static void Main(string[] args)
        {
            LogIn(args.Length > 0 ? args[0] : "manager");
            using (SulTimeAndAttendance lForm = new SulTimeAndAttendance())
                lForm.ShowDialog();
        }

        /// <summary>
        /// Sets up the session for the user of SdUsers with that login name: the back office's
        /// regional setting (day first), the data service
        /// and the logged-in user.
        /// </summary>
        public static void LogIn(string pLoginName)
        {
            Thread.CurrentThread.CurrentCulture = CultureInfo.DefaultThreadCurrentCulture = new CultureInfo("en-GB");
            new SdlDB(SdlBase.LordaliaWCF.Enums.ShAppTypes.LordaliaBackOffice);
            SdlDB.Active = true;
            SdlCache.ActiveUserID = -1;
            SdlUser lUser = SdlCache.Users.Find(u => u.LoginName == pLoginName && u.IsActive);
            if (lUser == null)
                throw new ArgumentException("No active user " + pLoginName);
            SdlCache.ActiveUserID = lUser.UserID;
        }
    }
}
