/*
 * Runs a parameterized SQL query through a database handler and returns the first table of its
 * result. If there is no result, an empty table is returned instead. GetDataSet2 opens a handler,
 * binds each parameter in list order and fills a DataSet. GetDataSetTable then picks the first
 * table, so callers chain them as GetDataSetTable(GetDataSet2(sql, parameters)).
 */
using System;
using System.Collections.Generic;
using System.Data;
using DatabaseHandlers;
using DatabaseHandlers.DatabaseInterface;
using BelraBex.Structs;

namespace TorteBex
{
    public class HelperClass
    {
        /// <summary>
        /// A null DataSet and a DataSet with no tables both give a new empty DataTable, so callers
        /// can loop over Rows without checking for null.
        /// </summary>
        public static DataTable GetDataSetTable(DataSet pDataSet)
        {
            if (pDataSet == null)
            {
                return new DataTable();
            }
            else if (pDataSet.Tables.Count <= 0)
            {
                return new DataTable();
            }
            else
            {
                return pDataSet.Tables[0];
            }
        }

        /// <summary>
        /// Any failure while connecting, adding parameters or filling is passed on to the caller,
        /// so callers can tell an error from a query with no rows.
        /// </summary>
        public static DataSet GetDataSet2(string pSQLstr, List<DBParam> pParameters)
        {
            DataSet ds = new DataSet();
            try
            {
                using (IDatabase db = DatabaseHandler.GetDatabaseHandler(""))
                {
                    db.CreateCommand(pSQLstr, null);
                    db.SetCommandTimeout(0);
                    // pParameters must not be null, because foreach over null throws; each Name
                    // has to match a placeholder written in pSQLstr.
                    foreach (DBParam param in pParameters)
                    {
                        db.AddParameter(param.Name, param.DBType, param.Value);
                    }
                    using (System.Data.Common.DbDataAdapter adapter = db.CreateAdapter())
                    {
                        ds = new DataSet();
                        // Fill adds one table per result set the command returns; GetDataSetTable
                        // uses only the first.
                        adapter.Fill(ds);
                    }
                }
            }
            catch (Exception)
            {
                throw;
            }
            return ds;
        }
    }
}
