/*
 * Runs commands against SQL Server through SqlClient, holding one connection, the current command
 * and the last reader. Command text is used as written because checkText returns it unchanged, and
 * CommandType is applied directly. Each Execute method opens the connection when it is not open
 * and clears the current command afterwards, so every command needs its own CreateCommand call.
 * Dispose closes the reader, then the connection.
 */
using System;
using System.Data;
using System.Data.Common;
using System.Text;
using System.Data.SqlClient;

namespace DatabaseHandlers.SQLServer
{
    public class SQLDatabase : DatabaseInterface.IDatabase
    {
        #region Private Properties

        private SqlCommand SQLcmd;
        private SqlDataReader SQLdta;
        /// <summary>
        /// Created once in the constructor and reused for every command until Dispose.
        /// </summary>
        private SqlConnection SQLcon;


        #endregion

        #region Constructors

        public SQLDatabase(string pSharedDBName)
        {
            // A non-empty name connects to that shared database instead of the venue database.
            // Either way, the connection is created closed.
            if (!string.IsNullOrEmpty(pSharedDBName))
                CreateSharedContactsConnection(pSharedDBName);
            else
                CreateConnection();
        }
        
        #endregion

        #region IDatabase Interface Functions

        public void CreateConnection()
        {
            SQLcon = new SqlConnection(DatabaseHandler.ConnectionString);
        }
        public void CreateSharedContactsConnection(string pSharedDBName)
        {
            SqlConnectionStringBuilder lCon;

            // The builder parses the venue string only to recover its data source. The new string
            // keeps the server and credentials but drops MultipleActiveResultSets and every other
            // option.
            lCon = new SqlConnectionStringBuilder(DatabaseHandler.ConnectionString);
            SQLcon = new SqlConnection("Data Source=" + lCon.DataSource + ";Initial Catalog=" + pSharedDBName + DatabaseHandler.SQLUsernamePassword());
        }
        public string Database()
        {
            return this.SQLcon.Database;
        }
        public string DataSource()
        {
            return this.SQLcon.DataSource;
        }

        public void CreateCommand(string pString, DbTransaction pTran = null)
        {
            if (pTran == null)
                this.SQLcmd = new SqlCommand(checkText(pString), this.SQLcon);
            else
                this.SQLcmd = new SqlCommand(checkText(pString), this.SQLcon, (SqlTransaction)pTran);
        }
        public DbDataAdapter CreateAdapter()
        {
            if (this.SQLcon.State != ConnectionState.Open)
                OpenConnection();

            // Opening first means Fill leaves the connection open afterwards, since a data adapter
            // only closes connections it opened itself.
            return new SqlDataAdapter(this.SQLcmd);
        }

        public DbTransaction BeginTransaction()
        {
            if (this.SQLcon.State != ConnectionState.Open)
                OpenConnection();
            // Commands meant for this transaction must receive it through CreateCommand's pTran
            // argument.
            return (DbTransaction)this.SQLcon.BeginTransaction();
        }

        public void SetCommandTimeout(int pTimeOut)
        {
            this.SQLcmd.CommandTimeout = pTimeOut;
        }

        public void SetCommandType(System.Data.CommandType pType)
        {
            this.SQLcmd.CommandType = pType;
        }

        public void AddParameter(string pName, DbType pType, object pValue, ParameterDirection pDirection = ParameterDirection.Input)
        {
            // Only name, DbType, value and direction are set; size and precision stay at
            // SqlClient's defaults.
            SqlParameter mParm = new SqlParameter { ParameterName = pName, DbType = pType };
            mParm.Value = pValue;
            mParm.Direction = pDirection;
            this.SQLcmd.Parameters.Add(mParm);
        }

        public object ExecuteScalar()
        {
            try
            {
                if (this.SQLcon.State != ConnectionState.Open)
                    OpenConnection();

                return this.SQLcmd.ExecuteScalar();
            }
            catch(Exception ex)
            {
                // The wrapper keeps the original as its inner exception. The finally block clears
                // the command even when execution fails.
                throw new Exception("Could not run ExecuteScalar", ex);
            }
            finally
            {
                this.SQLcmd = null;
            }
        }
        public int ExecuteNonQuery()
        {
            try
            {
                if (this.SQLcon.State != ConnectionState.Open)
                    OpenConnection();

                return this.SQLcmd.ExecuteNonQuery();
            }
            catch (Exception ex)
            {
                throw new Exception("Could not run ExecuteNonQuery", ex);
            }
            finally
            {
                this.SQLcmd = null;
            }
        }
        public DbDataReader ExecuteReader()
        {
            try
            {
                if (this.SQLcon.State != ConnectionState.Open)
                    OpenConnection();

                // The reader is kept in SQLdta so CloseDataReader or Dispose can close it; until
                // then it occupies the connection.
                this.SQLdta = this.SQLcmd.ExecuteReader();
                return this.SQLdta;
            }
            catch (Exception ex)
            {
                throw new Exception("Could not run ExecuteReader", ex);
            }
            finally
            {
                this.SQLcmd = null;
            }
        }

        public void OpenConnection()
        {
            // No-op without a connection. Callers test State first because Open on an open
            // connection throws.
            if (this.SQLcon != null)
                this.SQLcon.Open();
        }

        public void CloseConnection()
        {
            if (this.SQLcon != null )
                if( this.SQLcon.State == ConnectionState.Open)
                    this.SQLcon.Close();
        }
        public void CloseDataReader()
        {
            if (this.SQLdta != null)
                this.SQLdta.Close();
        }
        
        /// <summary>
        /// Returns the text unchanged, so SQL Server receives it exactly as the caller wrote it.
        /// </summary>
        private string checkText(string pString)
        {
            return pString;
        }

        #endregion

        #region IDisposable Members

        private bool disposed = false;

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// The flag stops a second Dispose from closing or disposing again; the reader is closed
        /// before the connection.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            // Check to see if Dispose has already been called.
            if (!this.disposed)
            {
                // If disposing equals true, dispose all managed 
                // and unmanaged resources.
                if (disposing)
                {
                    // Dispose managed resources.
                    this.CloseDataReader();
                    this.CloseConnection();
                    if (this.SQLcon != null)
                        this.SQLcon.Dispose();
                }
                // Note disposing has been done.
                disposed = true;
            }
        }

        #endregion

        //
        // SQL Return Functions
        //
        public bool SQLGetBoolean(DbDataReader pReader, int pReaderIndex)
        {
            if (pReader.IsDBNull(pReaderIndex) == false)
                return pReader.GetBoolean(pReaderIndex);
            else
                return false;
        }
        public int SQLGetId(DbDataReader reader, int readerIndex)
        {
            // Null maps to -1, letting callers tell a missing id from 0; SQLGetZeroId maps null to
            // 0 instead.
            return (reader.IsDBNull(readerIndex)) ? -1 : reader.GetInt32(readerIndex);
        }
        public int SQLGetZeroId(DbDataReader reader, int readerIndex)
        {
            return (reader.IsDBNull(readerIndex)) ? 0 : reader.GetInt32(readerIndex);
        }
        public long SQLGetLongId(DbDataReader reader, int readerIndex)
        {
            // Convert.ToInt64 reads the boxed value, so int, smallint and bigint columns all work.
            return (reader.IsDBNull(readerIndex)) ? -1 : Convert.ToInt64(reader[readerIndex]);
        }
        public Guid SQLGetGuid(DbDataReader reader, int readerIndex)
        {
            return (reader.IsDBNull(readerIndex)) ? Guid.Empty : reader.GetGuid(readerIndex);
        }
        public string SQLGetString(DbDataReader reader, int readerIndex)
        {
            return (reader.IsDBNull(readerIndex)) ? "" : reader.GetString(readerIndex);
        }
        public string SQLGetStringMax(DbDataReader reader, int readerIndex, int maxLength)
        {
            string lTemp = (reader.IsDBNull(readerIndex)) ? "" : reader.GetString(readerIndex);
            if (lTemp.Length > maxLength)
                lTemp = lTemp.Substring(0, maxLength);
            return lTemp;
        }
        public string SQLGetString(DbDataReader reader, int readerIndex, string pDefaultValue)
        {
            // Whitespace-only text such as "   " yields pDefaultValue; otherwise the original,
            // untrimmed value is returned.
            return ((reader.IsDBNull(readerIndex) == true) || (reader.GetString(readerIndex).Trim() == "")) ?
                pDefaultValue : reader.GetString(readerIndex);
        }
        public decimal SQLGetDecimal(DbDataReader reader, int readerIndex)
        {
            return (reader.IsDBNull(readerIndex)) ? 0 : reader.GetDecimal(readerIndex);
        }

        public DateTime SQLGetDateTime(DbDataReader reader, int readerIndex)
        {
            DateTime lTemp = reader.IsDBNull(readerIndex) ? System.Data.SqlTypes.SqlDateTime.MinValue.Value : reader.GetDateTime(readerIndex);
            // Values below SqlDateTime.MinValue, and null, come back as that minimum; for example,
            // DateTime.MinValue read from a column is raised to it.
            return (lTemp < System.Data.SqlTypes.SqlDateTime.MinValue.Value) ? System.Data.SqlTypes.SqlDateTime.MinValue.Value : lTemp;
        }
    }
}
