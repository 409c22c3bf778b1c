// Stands in for the desktop's data service: SdlBase.SdlDB, whose DBServer is the desktop's client of
// that service. The web host starts it once, logs through it and has it drop its cache after each
// change; here that work is done in this process, through SBase and BelraBex.SdlCache. The desktop
// back office's forms read and save their rows through it: here on the venue database through
// DatabaseHandler.
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Data.SqlTypes;
using DatabaseHandlers;
using DatabaseHandlers.DatabaseInterface;
using SdlBase.LordaliaWCF;
using SdlBase.LordaliaWCF.Structs;

namespace SdlBase.LordaliaWCF.Enums
{
    /// <summary>
    /// The application that opens the data service.
    /// </summary>
    public enum ShAppTypes
    {
        LordaliaWeb,
        LordaliaBackOffice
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
            LordaliaWEB,
            Error,
            Critical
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

        public static void WriteLog(Exception pException, LogType pLogType)
        {
            SBase.Utils.WriteLog(pException, (SBase.Utils.LogType)Enum.Parse(typeof(SBase.Utils.LogType), pLogType.ToString()));
        }

        /// <summary>
        /// The first table of the data set, or null when there is none.
        /// </summary>
        public static DataTable GetDataSetTable(DataSet pDataSet)
        {
            return pDataSet != null && pDataSet.Tables.Count > 0 ? pDataSet.Tables[0] : null;
        }

        // Readers of a data set's values; like DatabaseHandler's readers, a NULL gives -1, 0, "" or
        // the SqlDateTime minimum.
        public static int SQLGetId(object pValue)
        {
            return pValue == null || pValue is DBNull ? -1 : Convert.ToInt32(pValue);
        }

        public static int SQLGetZeroId(object pValue)
        {
            return pValue == null || pValue is DBNull ? 0 : Convert.ToInt32(pValue);
        }

        public static string SQLGetString(object pValue)
        {
            return pValue == null || pValue is DBNull ? "" : pValue.ToString();
        }

        public static decimal SQLGetDecimal(object pValue)
        {
            return pValue == null || pValue is DBNull ? 0 : Convert.ToDecimal(pValue);
        }

        public static DateTime SQLGetDateTime(object pValue)
        {
            return pValue == null || pValue is DBNull ? SqlDateTime.MinValue.Value : Convert.ToDateTime(pValue);
        }

        /// <summary>
        /// The literal for a boolean in SQL text.
        /// </summary>
        public static string SQLBoolean(bool pValue)
        {
            return DatabaseHandler.SQLBoolean(pValue);
        }

        /// <summary>
        /// The literal for a record id in SQL text: NULL for an id not set (0 or less).
        /// </summary>
        public static string SQLSetIdParm(int pID)
        {
            return pID > 0 ? pID.ToString() : "NULL";
        }
    }

    /// <summary>
    /// The data service's calls that the web host and the desktop's forms make.
    /// </summary>
    public class SdlDBServer
    {
        private const string TimeAndAttendanceColumns = "TimeAndAttendanceID,UserID,DateTimeClockin,DateTimeClockout,ClockOutUserID,OriginalClockInDate,OriginalClockOutDate,ChangedClockInUserID,ChangedClockOutUserID";

        /// <summary>
        /// Drops the cached venue and lookup lists, so the business classes read them afresh.
        /// </summary>
        public void ResetCache()
        {
            BelraBex.SdlCache.ResetAll();
        }
    
        /// <summary>
        /// The result of the query pSql, run with the parameters pParams.
        /// </summary>
        public DataSet GetDataSet2(string pSql, List<DBParam> pParams)
        {
            using (IDatabase db = DatabaseHandler.GetDatabaseHandler())
            {
                db.CreateCommand(pSql);
                foreach (DBParam lParam in pParams)
                    db.AddParameter(lParam.Name, lParam.DBType, lParam.Value ?? DBNull.Value);
                DataSet lSet = new DataSet();
                db.CreateAdapter().Fill(lSet);
                return lSet;
            }
        }

        /// <summary>
        /// The shifts clocked in from pStartDate's day to pEndDate's day, in TimeAndAttendanceID order.
        /// </summary>
        public List<TimeAndAttendance> LoadAllClockedInUsers(DateTime pStartDate, DateTime pEndDate)
        {
            List<TimeAndAttendance> lList = new List<TimeAndAttendance>();
            using (IDatabase db = DatabaseHandler.GetDatabaseHandler())
            {
                db.CreateCommand("SELECT " + TimeAndAttendanceColumns + " FROM SdTimeAndAttendance WHERE DateTimeClockin >= @StartDate AND DateTimeClockin < @EndDate ORDER BY TimeAndAttendanceID");
                db.AddParameter("@StartDate", DbType.DateTime, pStartDate.Date);
                db.AddParameter("@EndDate", DbType.DateTime, pEndDate.Date.AddDays(1));
                using (DbDataReader r = db.ExecuteReader())
                {
                    while (r.Read())
                    {
                        lList.Add(new TimeAndAttendance
                        {
                            TimeAndAttendanceID = db.SQLGetId(r, 0),
                            UserID = db.SQLGetId(r, 1),
                            DateTimeClockin = db.SQLGetDateTime(r, 2),
                            DateTimeClockout = r.IsDBNull(3) ? SqlDateTime.MaxValue.Value : db.SQLGetDateTime(r, 3),
                            ClockOutUserID = db.SQLGetId(r, 4),
                            OriginalClockInDate = db.SQLGetDateTime(r, 5),
                            OriginalClockOutDate = r.IsDBNull(6) ? SqlDateTime.MaxValue.Value : db.SQLGetDateTime(r, 6),
                            ChangedClockInUserID = db.SQLGetId(r, 7),
                            ChangedClockOutUserID = db.SQLGetId(r, 8)
                        });
                    }
                }
            }
            return lList;
        }

        /// <summary>
        /// The user of SdUsers, or null for an unknown one.
        /// </summary>
        public SdlUser LoadUser(int pUserID)
        {
            List<SdlUser> lUsers = LoadUsers(pUserID);
            return lUsers.Count > 0 ? lUsers[0] : null;
        }

        /// <summary>
        /// The user pUserID, or every user (in UserID order) for -1.
        /// </summary>
        internal List<SdlUser> LoadUsers(int pUserID)
        {
            List<SdlUser> lList = new List<SdlUser>();
            using (IDatabase db = DatabaseHandler.GetDatabaseHandler())
            {
                db.CreateCommand("SELECT UserID,Username,Firstname,Lastname,IsActive,TimeAndAttendance,PerHourRate FROM SdUsers" + (pUserID == -1 ? "" : " WHERE UserID=@UserID") + " ORDER BY UserID");
                if (pUserID != -1)
                    db.AddParameter("@UserID", DbType.Int32, pUserID);
                using (DbDataReader r = db.ExecuteReader())
                {
                    while (r.Read())
                    {
                        lList.Add(new SdlUser
                        {
                            UserID = db.SQLGetId(r, 0),
                            LoginName = db.SQLGetString(r, 1),
                            Firstname = db.SQLGetString(r, 2),
                            Lastname = db.SQLGetString(r, 3),
                            IsActive = db.SQLGetBoolean(r, 4),
                            TimeAndAttendance = db.SQLGetBoolean(r, 5),
                            PerHourRate = db.SQLGetDecimal(r, 6)
                        });
                    }
                }
            }
            return lList;
        }

        /// <summary>
        /// The number of rows of pTable that pWhere (a WHERE clause, or empty) selects.
        /// </summary>
        public int CountRows(string pTable, string pWhere)
        {
            return SBase.Utils.CountRows(pTable, pWhere);
        }

        /// <summary>
        /// Stores the shift: its row when pUpdate, otherwise a new row. Open clock-outs and unset
        /// dates and users are stored as NULL. True when a row was written.
        /// </summary>
        public bool SaveUserTimeAndAttendance(TimeAndAttendance pTAA, bool pUpdate)
        {
            using (IDatabase db = DatabaseHandler.GetDatabaseHandler())
            {
                db.CreateCommand(pUpdate
                    ? "UPDATE SdTimeAndAttendance SET UserID=@UserID,DateTimeClockin=@In,DateTimeClockout=@Out,ClockOutUserID=@OutUser,OriginalClockInDate=@OrigIn," +
                      "OriginalClockOutDate=@OrigOut,ChangedClockInUserID=@InChanger,ChangedClockOutUserID=@OutChanger WHERE TimeAndAttendanceID=@ID"
                    : "INSERT INTO SdTimeAndAttendance (UserID,DateTimeClockin,DateTimeClockout,ClockOutUserID,OriginalClockInDate,OriginalClockOutDate,ChangedClockInUserID,ChangedClockOutUserID) " +
                      "VALUES (@UserID,@In,@Out,@OutUser,@OrigIn,@OrigOut,@InChanger,@OutChanger)");
                db.AddParameter("@UserID", DbType.Int32, pTAA.UserID);
                db.AddParameter("@In", DbType.DateTime, pTAA.DateTimeClockin);
                db.AddParameter("@Out", DbType.DateTime, dateParm(pTAA.DateTimeClockout));
                db.AddParameter("@OutUser", DbType.Int32, idParm(pTAA.ClockOutUserID));
                db.AddParameter("@OrigIn", DbType.DateTime, dateParm(pTAA.OriginalClockInDate));
                db.AddParameter("@OrigOut", DbType.DateTime, dateParm(pTAA.OriginalClockOutDate));
                db.AddParameter("@InChanger", DbType.Int32, idParm(pTAA.ChangedClockInUserID));
                db.AddParameter("@OutChanger", DbType.Int32, idParm(pTAA.ChangedClockOutUserID));
                if (pUpdate)
                    db.AddParameter("@ID", DbType.Int32, pTAA.TimeAndAttendanceID);
                return db.ExecuteNonQuery() == 1;
            }
        }

        /// <summary>
        /// Records an action in the activity log (SdActivityLog).
        /// </summary>
        public bool AddActivity(string pDescription, Enums.ActivityCategory pCategory, int pReferenceID, int pUserID)
        {
            return BelraBex.SdlActivityLog.AddActivity(pDescription, (BelraBex.Enums.ActivityCategory)(int)pCategory, pReferenceID, pUserID);
        }

        private static object dateParm(DateTime pValue)
        {
            return (SqlDateTime)pValue == SqlDateTime.MaxValue ? DBNull.Value : SBase.Utils.SQLSetDateTimeParm(pValue);
        }

        private static object idParm(int pID)
        {
            return pID > 0 ? (object)pID : DBNull.Value;
        }
    }
}
