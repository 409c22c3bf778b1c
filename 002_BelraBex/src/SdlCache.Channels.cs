using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using DatabaseHandlers;
using DatabaseHandlers.DatabaseInterface;
using SBase;

namespace BelraBex
{
    public partial class SdlCache
    {
        /// <summary>
        /// The online channel service, which takes the venue's rooms, rates and content and
        /// passes them on to the booking channels.
        /// </summary>
        public static global::PMS2WEB.ChannelService PMS2WEB { get; } = new global::PMS2WEB.ChannelService();

        public static bool GetRateIsPackage(int pRateNameID)
        {
            SdhRateName lRate = RateNames.Find(r => r.RateNameID == pRateNameID);
            return lRate != null && lRate.IsPackage;
        }

        public static SdhProductType GetProductType(int pProductTypeID)
        {
            return ProductTypes.Find(t => t.ProductTypeID == pProductTypeID);
        }

        public static int GetMaxPax(int pProductTypeID)
        {
            SdhProductType lType = GetProductType(pProductTypeID);
            return lType == null ? 0 : lType.MaxPax;
        }

        /// <summary>
        /// True for a channel of SdlChannels that is not the venue's own website: a channel
        /// manager channel such as Booking.com.
        /// </summary>
        public static bool IsOnlineChannel(int pChannelID)
        {
            return Query("SELECT OwnWebsiteChannel FROM SdlChannels WHERE ChannelID=@ChannelID", (db, r) => db.SQLGetBoolean(r, 0), "@ChannelID", pChannelID).Exists(own => !own);
        }

        /// <summary>
        /// Runs pSql with its parameters given as name, value pairs and turns each row into an item.
        /// </summary>
        public static List<T> Query<T>(string pSql, Func<IDatabase, DbDataReader, T> pRead, params object[] pParams)
        {
            List<T> lList = new List<T>();
            try
            {
                using (IDatabase db = DatabaseHandler.GetDatabaseHandler(""))
                {
                    db.CreateCommand(pSql);
                    addParameters(db, pParams);
                    using (DbDataReader reader = db.ExecuteReader())
                    {
                        while (reader.Read())
                        {
                            lList.Add(pRead(db, reader));
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Utils.WriteLog(ex, Utils.LogType.DataAccess);
                throw new Exception("Could not load: " + pSql, ex);
            }
            return lList;
        }

        /// <summary>
        /// Runs pSql with its parameters given as name, value pairs; the first column of its first
        /// row when it reads one, else the number of rows changed.
        /// </summary>
        public static object Execute(string pSql, params object[] pParams)
        {
            try
            {
                using (IDatabase db = DatabaseHandler.GetDatabaseHandler(""))
                {
                    db.CreateCommand(pSql);
                    addParameters(db, pParams);
                    return pSql.TrimStart().StartsWith("SELECT", StringComparison.OrdinalIgnoreCase) ? db.ExecuteScalar() : db.ExecuteNonQuery();
                }
            }
            catch (Exception ex)
            {
                Utils.WriteLog(ex, Utils.LogType.DataAccess);
                throw new Exception("Could not run: " + pSql, ex);
            }
        }

        private static void addParameters(IDatabase db, object[] pParams)
        {
            for (int i = 0; i + 1 < pParams.Length; i += 2)
            {
                object lValue = pParams[i + 1];
                DbType lType = lValue is int ? DbType.Int32 : lValue is bool ? DbType.Boolean : lValue is decimal ? DbType.Decimal
                    : lValue is DateTime ? DbType.DateTime : lValue is byte[] ? DbType.Binary : DbType.String;
                db.AddParameter((string)pParams[i], lType, lValue ?? DBNull.Value);
            }
        }
    }
}
