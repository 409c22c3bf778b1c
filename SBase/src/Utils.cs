using System;
using System.Data.SqlTypes;
using System.IO;
using System.Net.Sockets;
using DatabaseHandlers;
using DatabaseHandlers.DatabaseInterface;

namespace SBase
{
    /// <summary>
    /// Shared helpers of the back office.
    /// </summary>
    public static partial class Utils
    {
        /// <summary>
        /// The kind of a log entry, written in front of it. The callers spell some kinds in capitals
        /// too; those spellings are the same kinds.
        /// </summary>
        public enum LogType
        {
            General,
            Error,
            ERROR = Error,
            ErrorImportant,
            Exception,
            EXCEPTION = Exception,
            Fatal,
            SystemError,
            DBError,
            DataAccess,
            Comms,
            Reservations,
            LordaliaWEB,
            Debug,
            // The other spellings that the reports use.
            taError = Error, LogType_Error = Error, SHErrorLog = Error, FatalError = Fatal,
            exception = Exception, Exceptions = Exception, Normal = General, Notify = General, Critical = Fatal
            , Both = General, FullLog = General, SQL = DataAccess
        }

        /// <summary>
        /// Appends the exception, with its inner exceptions, to Logs/Lordalia-MMyyyy.log beside
        /// the executable. Logging never throws back into the caller.
        /// </summary>
        public static void WriteLog(Exception pException)
        {
            WriteLog(pException, LogType.Error);
        }

        public static void WriteLog(Exception pException, LogType pLogType)
        {
            string lText = "";
            for (Exception ex = pException; ex != null; ex = ex.InnerException)
            {
                lText += ex.Message + Environment.NewLine + ex.StackTrace + Environment.NewLine;
            }
            WriteLog(lText.TrimEnd(), pLogType);
        }

        public static void WriteLog(string pMessage, LogType pLogType)
        {
            try
            {
                string lLogDir = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Logs");
                Directory.CreateDirectory(lLogDir);
                using (StreamWriter writer = File.AppendText(Path.Combine(lLogDir, "Lordalia-" + DateTime.Now.ToString("MMyyyy") + ".log")))
                {
                    writer.WriteLine(DateTime.Now.ToString() + " " + pLogType.ToString());
                    writer.WriteLine(pMessage);
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// An id as SQL text: the number, or NULL for an id below 1 (the "no id" value, -1, that
        /// SQLGetId reads back from NULL).
        /// </summary>
        public static string SQLSetIdStr(int pID)
        {
            return pID <= 0 ? "NULL" : pID.ToString();
        }

        public static string SQLSetIDLongStr(long pID)
        {
            return pID <= 0 ? "NULL" : pID.ToString();
        }

        /// <summary>
        /// A T-SQL Unicode literal N'...' with quotes doubled. With pAllowNull an empty or null
        /// text gives NULL; without it, ''.
        /// </summary>
        public static string SQLString(string pValue, bool pAllowNull)
        {
            if (string.IsNullOrEmpty(pValue))
            {
                return pAllowNull ? "NULL" : "''";
            }
            return "N'" + pValue.Replace("'", "''") + "'";
        }

        /// <summary>
        /// A parameter value for text: DBNull for an empty or null text when pAllowNull is set,
        /// otherwise the text ("" for null).
        /// </summary>
        public static object SQLStringPar(string pValue, bool pAllowNull)
        {
            if (string.IsNullOrEmpty(pValue))
            {
                return pAllowNull ? (object)DBNull.Value : "";
            }
            return pValue;
        }

        /// <summary>
        /// A parameter value for a date: DBNull for an unset date (at or before the SQL Server
        /// minimum, which is what SQLGetDateTime reads back from NULL), otherwise the date.
        /// </summary>
        public static object SQLSetDateTimeParm(DateTime pValue)
        {
            if (pValue <= SqlDateTime.MinValue.Value)
            {
                return DBNull.Value;
            }
            return pValue;
        }

        /// <summary>
        /// The number of rows of pTable that pWhere (a WHERE clause, or empty) selects.
        /// </summary>
        public static int CountRows(string pTable, string pWhere)
        {
            try
            {
                using (IDatabase db = DatabaseHandler.GetDatabaseHandler(""))
                {
                    db.CreateCommand("SELECT COUNT(*) FROM " + pTable + " " + pWhere);
                    return Convert.ToInt32(db.ExecuteScalar());
                }
            }
            catch (Exception ex)
            {
                WriteLog(ex, LogType.DataAccess);
                throw new Exception("Could not count the rows of " + pTable, ex);
            }
        }

        /// <summary>
        /// The name of the database this program is connected to.
        /// </summary>
        public static string DatabaseName()
        {
            using (IDatabase db = DatabaseHandler.GetDatabaseHandler(""))
            {
                return db.Database();
            }
        }

        /// <summary>
        /// True when this server serves several venues' databases (Lordalia&lt;VenueID&gt;, chosen per
        /// request): Lordalia.config beside the executable says so with &lt;SharedServer&gt;true&lt;/SharedServer&gt;
        /// in its AppSettings. Without that setting, or without the file, false.
        /// </summary>
        public static bool IsSharedServer()
        {
            try
            {
                System.Xml.XmlDocument lDoc = new System.Xml.XmlDocument();
                lDoc.Load(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Lordalia.config"));
                System.Xml.XmlNode lNode = lDoc.SelectSingleNode("/Config/AppSettings/SharedServer");
                bool lShared;
                return lNode != null && bool.TryParse(lNode.InnerText.Trim(), out lShared) && lShared;
            }
            catch (Exception ex)
            {
                WriteLog(ex, LogType.Error);
                return false;
            }
        }

        /// <summary>
        /// True when a TCP connection to the host of pUrl (an address such as
        /// "http://host:port/path", or "host:port") opens within three seconds. The port is the
        /// address's own, or the scheme's default.
        /// </summary>
        public static bool CanConnectToHost(string pUrl)
        {
            if (string.IsNullOrEmpty(pUrl))
            {
                return false;
            }
            try
            {
                Uri lUri;
                if (!Uri.TryCreate(pUrl, UriKind.Absolute, out lUri) || string.IsNullOrEmpty(lUri.Host))
                {
                    lUri = new Uri("tcp://" + pUrl);
                }
                using (TcpClient lClient = new TcpClient())
                {
                    IAsyncResult lResult = lClient.BeginConnect(lUri.Host, lUri.Port > 0 ? lUri.Port : 80, null, null);
                    if (!lResult.AsyncWaitHandle.WaitOne(TimeSpan.FromSeconds(3)))
                    {
                        return false;
                    }
                    lClient.EndConnect(lResult);
                    return lClient.Connected;
                }
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Has SQL Server back up the database this program works on (BACKUP DATABASE ... TO
        /// DISK) into pBackPath\pBackFile on the database server; an empty pBackFile becomes
        /// "&lt;database&gt;_&lt;venue&gt;_&lt;yyyyMMddHHmm&gt;.bak". With pCopyOnly the backup leaves the
        /// server's backup sequence as it is. Both refs come back as used.
        /// </summary>
        public static bool DataBaseBackup(int pVenueID, bool pCopyOnly, ref string pBackPath, ref string pBackFile)
        {
            string lDatabase = DatabaseName();
            if (string.IsNullOrEmpty(pBackFile))
            {
                pBackFile = lDatabase + "_" + pVenueID.ToString() + "_" + DateTime.Now.ToString("yyyyMMddHHmm") + ".bak";
            }
            pBackPath = pBackPath ?? "";
            string lFile = pBackPath.Length == 0 ? pBackFile : pBackPath.TrimEnd('\\', '/') + (pBackPath.Contains("\\") ? "\\" : "/") + pBackFile;
            try
            {
                using (IDatabase db = DatabaseHandler.GetDatabaseHandler(""))
                {
                    db.CreateCommand("BACKUP DATABASE [" + lDatabase.Replace("]", "]]") + "] TO DISK = @File" + (pCopyOnly ? " WITH COPY_ONLY" : ""));
                    db.SetCommandTimeout(0);
                    db.AddParameter("@File", System.Data.DbType.String, lFile);
                    db.ExecuteNonQuery();
                }
                return true;
            }
            catch (Exception ex)
            {
                WriteLog(ex, LogType.DataAccess);
                throw new Exception("Could not back up " + lDatabase + " to " + lFile, ex);
            }
        }

        /// <summary>
        /// True when the address that Lordalia.config names in AppSettings/InternetCheckAddress
        /// (as "http://host:port/" or "host:port") answers a connection; false without the setting.
        /// </summary>
        public static bool IsConnectedToInternet()
        {
            try
            {
                System.Xml.XmlDocument lDoc = new System.Xml.XmlDocument();
                lDoc.Load(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Lordalia.config"));
                System.Xml.XmlNode lNode = lDoc.SelectSingleNode("/Config/AppSettings/InternetCheckAddress");
                return lNode != null && CanConnectToHost(lNode.InnerText.Trim());
            }
            catch (Exception ex)
            {
                WriteLog(ex, LogType.Comms);
                return false;
            }
        }
    }
}
