// Stands in for the desktop's data service: SdlBase.SdlDB, whose DBServer is the desktop's client of
// that service. The web host starts it once, logs through it and has it drop its cache after each
// change; here that work is done in this process, through SBase and BelraBex.SdlCache.
using System;

namespace SdlBase.LordaliaWCF.Enums
{
    /// <summary>
    /// The application that opens the data service.
    /// </summary>
    public enum ShAppTypes
    {
        LordaliaWeb
    }
}

namespace SdlBase
{
    public class SdlDB
    {
        /// <summary>
        /// The kinds of log entry; each is written as the SBase.Utils.LogType of the same name.
        /// </summary>
        public enum LogType
        {
            LordaliaWEB
        }

        /// <summary>
        /// Set by the caller once the service has been opened.
        /// </summary>
        public static bool Active { get; set; }

        /// <summary>
        /// The open data service; null until an SdlDB has been made.
        /// </summary>
        public static SdlDBServer DBServer { get; private set; }

        /// <summary>
        /// Opens the data service for the application pAppType.
        /// </summary>
        public SdlDB(LordaliaWCF.Enums.ShAppTypes pAppType)
        {
            DBServer = new SdlDBServer();
        }

        public static void WriteLog(string pMessage, LogType pLogType)
        {
            SBase.Utils.WriteLog(pMessage, (SBase.Utils.LogType)Enum.Parse(typeof(SBase.Utils.LogType), pLogType.ToString()));
        }
    }

    /// <summary>
    /// The data service's calls that the web host makes.
    /// </summary>
    public class SdlDBServer
    {
        /// <summary>
        /// Drops the cached venue and lookup lists, so the business classes read them afresh.
        /// </summary>
        public void ResetCache()
        {
            BelraBex.SdlCache.ResetAll();
        }
    }
}
