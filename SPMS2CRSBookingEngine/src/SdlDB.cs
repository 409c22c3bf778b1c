using System;
using System.Configuration;
using System.Data.SqlClient;
using System.IO;

namespace SPMS2CRS
{
    /// <summary>
    /// The booking engine's database and mail settings, read from the application's settings: the
    /// connection string "BookingEngine" and the app settings APIHost, APIUser and APIPass.
    /// </summary>
    public partial class SdlDB
    {
        public enum LogType
        {
            System
        }

        /// <summary>
        /// The mail server that the venue confirmations go through.
        /// </summary>
        public static string APIHost
        {
            get { return ConfigurationManager.AppSettings["APIHost"]; }
        }

        public static string APIUser
        {
            get { return ConfigurationManager.AppSettings["APIUser"]; }
        }

        public static string APIPass
        {
            get { return ConfigurationManager.AppSettings["APIPass"]; }
        }

        /// <summary>
        /// A new, closed connection to the booking engine's database; the reader opens it.
        /// </summary>
        public static SqlConnection newConnection()
        {
            return new SqlConnection(ConfigurationManager.ConnectionStrings["BookingEngine"].ConnectionString);
        }

        /// <summary>
        /// Appends the message to Logs/BookingEngine-MMyyyy.log beside the executable; pUserID is
        /// -1 when no user is involved. Logging never throws.
        /// </summary>
        public static void WriteLog(string pMessage, int pUserID, LogType pLogType)
        {
            try
            {
                string lLogDir = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Logs");
                Directory.CreateDirectory(lLogDir);
                using (StreamWriter writer = File.AppendText(Path.Combine(lLogDir, "BookingEngine-" + DateTime.Now.ToString("MMyyyy") + ".log")))
                {
                    writer.WriteLine(DateTime.Now.ToString() + " " + pLogType.ToString() + " " + pUserID);
                    writer.WriteLine(pMessage);
                }
            }
            catch
            {
            }
        }
    }
}
