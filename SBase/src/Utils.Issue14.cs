using System;
using System.IO;
using DatabaseHandlers;
using DatabaseHandlers.DatabaseInterface;

namespace SBase
{
    public static partial class Utils
    {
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
