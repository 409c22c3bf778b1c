/*
 * Counts rows under a date-valued condition through a fresh database handle, logging and
 * rethrowing any failure.
 */
using System;
using System.Data;
using DatabaseHandlers;
using DatabaseHandlers.DatabaseInterface;

namespace SBase
{
    public static partial class Utils
    {
        /// <summary>
        /// The number of rows of pTable that pWhere selects, pWhere naming pValue as pParamName.
        /// </summary>
        public static int CountRows(string pTable, DateTime pValue, string pWhere, string pParamName)
        {
            try
            {
                using (IDatabase db = DatabaseHandler.GetDatabaseHandler(""))
                {
                    // pTable and pWhere go into the SQL text as they are, and only pValue is a
                    // parameter, so pWhere must name pParamName, as in "WHERE Arrival >= @Date".
                    db.CreateCommand("SELECT COUNT(*) FROM " + pTable + " " + pWhere);
                    db.AddParameter(pParamName, DbType.DateTime, pValue);
                    return Convert.ToInt32(db.ExecuteScalar());
                }
            }
            catch (Exception ex)
            {
                WriteLog(ex, LogType.DataAccess);
                // The original exception is kept as InnerException.
                throw new Exception("Could not count the rows of " + pTable, ex);
            }
        }
    }
}
