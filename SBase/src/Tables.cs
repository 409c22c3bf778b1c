using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using DatabaseHandlers;
using DatabaseHandlers.DatabaseInterface;

namespace SBase
{
    /// <summary>
    /// Text values fitted to the column they are written to: a text longer than the column's
    /// maximum length is cut to it, so the statement does not fail on truncation. The lengths are
    /// read once per table from INFORMATION_SCHEMA.COLUMNS.
    /// </summary>
    public static class Tables
    {
        private static readonly Dictionary<string, Dictionary<string, int>> mLengths = new Dictionary<string, Dictionary<string, int>>(StringComparer.OrdinalIgnoreCase);

        /// <summary>
        /// As Utils.SQLString, with the text cut to the length of pTable.pColumn.
        /// </summary>
        public static string SQLString(string pTable, string pColumn, string pValue, bool pAllowNull)
        {
            return Utils.SQLString(fit(pTable, pColumn, pValue), pAllowNull);
        }

        /// <summary>
        /// As Utils.SQLStringPar, with the text cut to the length of pTable.pColumn.
        /// </summary>
        public static object SQLStringParm(string pTable, string pColumn, string pValue, bool pAllowNull)
        {
            return Utils.SQLStringPar(fit(pTable, pColumn, pValue), pAllowNull);
        }

        private static string fit(string pTable, string pColumn, string pValue)
        {
            int lLength;
            if (pValue != null && columnLengths(pTable).TryGetValue(pColumn, out lLength) && lLength > 0 && pValue.Length > lLength)
            {
                return pValue.Substring(0, lLength);
            }
            return pValue;
        }

        /// <summary>
        /// The maximum lengths of the text columns of pTable; a column without one (nvarchar(max),
        /// text) is left out. When they cannot be read, the error is logged and no text is cut.
        /// </summary>
        private static Dictionary<string, int> columnLengths(string pTable)
        {
            lock (mLengths)
            {
                Dictionary<string, int> lResult;
                if (mLengths.TryGetValue(pTable, out lResult))
                {
                    return lResult;
                }
                lResult = new Dictionary<string, int>(StringComparer.OrdinalIgnoreCase);
                try
                {
                    using (IDatabase db = DatabaseHandler.GetDatabaseHandler(""))
                    {
                        db.CreateCommand("SELECT COLUMN_NAME,CHARACTER_MAXIMUM_LENGTH FROM INFORMATION_SCHEMA.COLUMNS WHERE UPPER(TABLE_NAME)=UPPER(@TableName) AND CHARACTER_MAXIMUM_LENGTH IS NOT NULL");
                        db.AddParameter("@TableName", DbType.String, pTable);
                        using (DbDataReader reader = db.ExecuteReader())
                        {
                            while (reader.Read())
                            {
                                int lLength = Convert.ToInt32(reader.GetValue(1));
                                if (lLength > 0)
                                {
                                    lResult[reader.GetString(0)] = lLength;
                                }
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    Utils.WriteLog(ex, Utils.LogType.DataAccess);
                }
                mLengths[pTable] = lResult;
                return lResult;
            }
        }
    }
}
