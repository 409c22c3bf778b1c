/*
 * Gives SdlCache the database helpers used by the contact, contact type and employee group
 * classes, plus a name lookup in the Users list. LoadList, Execute and Scalar each open their own
 * database handler and call command to build the SQL command with typed parameters. They then run
 * it and dispose the handler. A failure is logged as a data-access error and thrown again with the
 * SQL text. Parameters go in as flat name, value pairs.
 */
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
        /// "First Last" of the user in Users; "" for an unknown user.
        /// </summary>
        public static string GetUserFirstLastName(int pUserID)
        {
            // Looks the user up in the Users list, not in the database, so a user missing from
            // that list gives "".
            SdlUser lUser = Users.Find(u => u.UserID == pUserID);
            // Each missing name part becomes "" and Trim drops the joining space, so a user with
            // no first name and last name "B" gives "B".
            return lUser == null ? "" : ((lUser.FirstName ?? "") + " " + (lUser.LastName ?? "")).Trim();
        }

        /// <summary>
        /// Runs pSql with its parameters (name, value pairs) and turns each row into an item with pRead.
        /// </summary>
        public static List<T> LoadList<T>(string pSql, Func<IDatabase, DbDataReader, T> pRead, params object[] pParams)
        {
            List<T> lList = new List<T>();
            try
            {
                using (IDatabase db = DatabaseHandler.GetDatabaseHandler(""))
                {
                    command(db, pSql, pParams);
                    using (DbDataReader reader = db.ExecuteReader())
                    {
                        while (reader.Read())
                        {
                            // pRead receives db as well as the reader so it can use the handler's
                            // SQLGet helpers on the current row; one item is added per row, in
                            // reader order.
                            lList.Add(pRead(db, reader));
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Utils.WriteLog(ex, Utils.LogType.DataAccess);
                // The error is logged first, then thrown again with the SQL in the message and the
                // original as inner exception.
                throw new Exception("Could not load: " + pSql, ex);
            }
            return lList;
        }

        /// <summary>
        /// Runs pSql with its parameters (name, value pairs) and gives the number of rows it changed.
        /// </summary>
        public static int Execute(string pSql, params object[] pParams)
        {
            try
            {
                using (IDatabase db = DatabaseHandler.GetDatabaseHandler(""))
                {
                    command(db, pSql, pParams);
                    // SdlContact.Save treats a count of 1 as success; RetrieveBDCGuestReviews adds
                    // the counts up as rows inserted.
                    return db.ExecuteNonQuery();
                }
            }
            catch (Exception ex)
            {
                Utils.WriteLog(ex, Utils.LogType.DataAccess);
                throw new Exception("Could not run: " + pSql, ex);
            }
        }

        /// <summary>
        /// The first column of the first row pSql gives, or null.
        /// </summary>
        public static object Scalar(string pSql, params object[] pParams)
        {
            try
            {
                using (IDatabase db = DatabaseHandler.GetDatabaseHandler(""))
                {
                    command(db, pSql, pParams);
                    object lValue = db.ExecuteScalar();
                    // A database NULL is mapped to null, so callers such as SdlContact.Save test
                    // for null alone.
                    return lValue == DBNull.Value ? null : lValue;
                }
            }
            catch (Exception ex)
            {
                Utils.WriteLog(ex, Utils.LogType.DataAccess);
                throw new Exception("Could not read: " + pSql, ex);
            }
        }

        private static void command(IDatabase db, string pSql, object[] pParams)
        {
            db.CreateCommand(pSql);
            // i steps by two and runs only while a full pair remains, so a trailing name without a
            // value is ignored; ("@ID", 5, "@Key", "x") gives two parameters.
            for (int i = 0; i + 1 < pParams.Length; i += 2)
            {
                // A null value is sent as DBNull.Value, which the type test below maps to
                // DbType.String.
                object lValue = pParams[i + 1] ?? DBNull.Value;
                // The DbType follows the value's runtime type; types not listed, such as long or
                // double, go as DbType.Object.
                DbType lType = lValue is DateTime ? DbType.DateTime : lValue is bool ? DbType.Boolean : lValue is int ? DbType.Int32
                    : lValue is decimal ? DbType.Decimal : lValue is byte[] ? DbType.Binary : lValue is string || lValue is DBNull ? DbType.String : DbType.Object;
                db.AddParameter((string)pParams[i], lType, lValue);
            }
        }
    }
}
