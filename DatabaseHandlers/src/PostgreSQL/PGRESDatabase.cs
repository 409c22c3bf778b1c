/*
 * Runs commands against PostgreSQL through Npgsql, holding one connection, the current command and
 * the last reader. Every command text passes through checkText. That step rewrites SQL Server
 * idioms into PostgreSQL forms and prefixes a search_path setting, so the same SQL can be sent to
 * either back end. Each Execute method opens the connection on demand and clears the current
 * command afterwards. Dispose closes the reader, then the connection.
 */
using System;
using System.Data;
using System.Data.Common;
using System.Text;
using Npgsql;

namespace DatabaseHandlers.PostgreSQL
{
    public class PGRESDatabase : DatabaseInterface.IDatabase
    {
        #region Private Properties

        /// <summary>
        /// Set by CreateCommand and cleared by each Execute method, so a command runs at most once.
        /// </summary>
        private NpgsqlCommand SQLcmd;
        /// <summary>
        /// Holds the last reader returned by ExecuteReader, so CloseDataReader and Dispose can
        /// close it.
        /// </summary>
        private NpgsqlDataReader SQLdta;
        private NpgsqlConnection SQLcon;

        #endregion

        #region Constructors

        public PGRESDatabase(string pSharedDBName)
        {
            if (!string.IsNullOrEmpty(pSharedDBName))
                CreateSharedContactsConnection(pSharedDBName);
            else
                CreateConnection();
        }
        
        #endregion

        #region IDatabase Interface Functions

        public void CreateConnection()
        {
            SQLcon = new NpgsqlConnection(DatabaseHandler.ConnectionString);
        }
        public void CreateSharedContactsConnection(string pSharedDBName)
        {
            // This connection is built only to read the data source from the venue connection
            // string; it is never opened.
            NpgsqlConnection lCon;
            
            lCon = new NpgsqlConnection(DatabaseHandler.ConnectionString);
            // The shared database uses the same host and credentials as the venue database. The
            // credential suffix ends in a semicolon, so "Database=" follows it directly.
            SQLcon = new NpgsqlConnection("Host=" + lCon.DataSource + DatabaseHandler.SQLUsernamePassword() + "Database=" + pSharedDBName);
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
            // The transaction must come from this class's BeginTransaction; any other
            // DbTransaction makes the cast throw InvalidCastException.
            if (pTran == null)
                this.SQLcmd = new NpgsqlCommand(checkText(pString), this.SQLcon);
            else
                this.SQLcmd = new NpgsqlCommand(checkText(pString), this.SQLcon, (NpgsqlTransaction)pTran);
        }
        public DbDataAdapter CreateAdapter()
        {
            // Opening here lets a caller fill a DataSet without opening the connection itself. The
            // adapter uses the current command as its select command.
            if (this.SQLcon.State != ConnectionState.Open)
                OpenConnection();

            return new NpgsqlDataAdapter(this.SQLcmd);
        }

        public DbTransaction BeginTransaction()
        {
            if (this.SQLcon.State != ConnectionState.Open)
                OpenConnection();
            return (DbTransaction)this.SQLcon.BeginTransaction();
        }

        public void SetCommandTimeout(int pTimeOut)
        {
            this.SQLcmd.CommandTimeout = pTimeOut;
        }

        public void SetCommandType(System.Data.CommandType pType)
        {
            // A stored-procedure request is written to the log and the command text is emptied,
            // leaving CommandType unchanged. Any other type is applied directly.
            if (pType == CommandType.StoredProcedure)
            {
                DatabaseHandler.WriteLog(this.SQLcmd.CommandText);
                this.SQLcmd.CommandText = "";
                return;
            }
            this.SQLcmd.CommandType = pType;
        }

        public void AddParameter(string pName, System.Data.DbType pType, object pValue, ParameterDirection pDirection = ParameterDirection.Input)
        {
            NpgsqlParameter mParm = new NpgsqlParameter(pName, pType);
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

                // Failures are rethrown wrapped, with the original as the inner exception. The
                // finally block clears the command whether or not it ran.
                return this.SQLcmd.ExecuteScalar();
            }
            catch(Exception ex)
            {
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

                // The reader stays open, tracked in SQLdta, until CloseDataReader or Dispose
                // closes it.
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
            // Does nothing without a connection. Callers check State first because opening an
            // already open connection throws.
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
        /// Order matters here. The bracketed table name is mapped before brackets are stripped. The
        /// WITH forms are removed before a bare "(NOLOCK)", which would otherwise leave a stray
        /// WITH.
        /// </summary>
        private string checkText(string pString)
        {
            pString = DatabaseHandler.Replace(pString, "[Pre-Defined Tables]", "PreDefinedTables");
            pString = DatabaseHandler.Replace(pString, "[", "");
            pString = DatabaseHandler.Replace(pString, "]", "");
            // Example: "SELECT [Name] FROM [Guest] WITH (NOLOCK)" becomes "SELECT Name FROM Guest
            // " before the prefix is added.
            pString = DatabaseHandler.Replace(pString, "WITH(NOLOCK)", "");
            pString = DatabaseHandler.Replace(pString, "WITH (NOLOCK)", "");
            pString = DatabaseHandler.Replace(pString, "(NOLOCK)", "");
            pString = DatabaseHandler.Replace(pString, "GETDATE()", "NOW()");
            pString = DatabaseHandler.Replace(pString, "ISNULL(", "COALESCE(");
            // Inserts a single space in plain single quotes as the text to repeat.
            pString = DatabaseHandler.Replace(pString, "SPACE(", "REPEAT(' ', ");
            pString = DatabaseHandler.Replace(pString, "DATEPART(", "DATE_PART(");
            // The leading space stops names that end in DAY, MONTH and so on from matching, so
            // "BIRTHDAY(" is left alone. " YEAR(d)" becomes " EXTRACT(YEAR FROM d)", reusing the
            // original closing parenthesis. A call right after "(" or "," has no space before it
            // and is not rewritten.
            pString = DatabaseHandler.Replace(pString, " DAY(", " EXTRACT(DAY FROM ");
            pString = DatabaseHandler.Replace(pString, " MONTH(", " EXTRACT(MONTH FROM ");
            pString = DatabaseHandler.Replace(pString, " YEAR(", " EXTRACT(YEAR FROM ");
            pString = DatabaseHandler.Replace(pString, " WEEK(", " EXTRACT(WEEK FROM ");
            pString = DatabaseHandler.Replace(pString, " HOUR(", " EXTRACT(HOUR FROM ");
            pString = DatabaseHandler.Replace(pString, " MINUTE(", " EXTRACT(MINUTE FROM ");
            pString = DatabaseHandler.Replace(pString, " SECOND(", " EXTRACT(SECOND FROM ");
            
            // need search_path to find dbo when "connection" has been pooled!
            pString = "SET search_path = \"$user\", dbo; " + pString;           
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
        /// The disposed flag turns repeated calls into no-ops. The reader is closed before the
        /// connection it depends on.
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
            // Null maps to -1, so callers can tell a missing id from zero; SQLGetZeroId returns 0
            // instead.
            return (reader.IsDBNull(readerIndex)) ? -1 : reader.GetInt32(readerIndex);
        }
        public int SQLGetZeroId(DbDataReader reader, int readerIndex)
        {
            return (reader.IsDBNull(readerIndex)) ? 0 : reader.GetInt32(readerIndex);
        }
        public long SQLGetLongId(DbDataReader reader, int readerIndex)
        {
            // Convert.ToInt64 on the boxed value accepts any integer column width, whereas
            // GetInt32 needs an int column.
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
            // Null gives an empty string, and longer text is cut to maxLength characters: "abcdef"
            // with 3 gives "abc".
            string lTemp = (reader.IsDBNull(readerIndex)) ? "" : reader.GetString(readerIndex);
            if (lTemp.Length > maxLength)
                lTemp = lTemp.Substring(0, maxLength);
            return lTemp;
        }
        public string SQLGetString(DbDataReader reader, int readerIndex, string pDefaultValue)
        {
            // Whitespace-only text such as "  " returns pDefaultValue. A non-blank value is
            // returned untrimmed.
            return ((reader.IsDBNull(readerIndex) == true) || (reader.GetString(readerIndex).Trim() == "")) ?
                pDefaultValue : reader.GetString(readerIndex);
        }
        public decimal SQLGetDecimal(DbDataReader reader, int readerIndex)
        {
            return (reader.IsDBNull(readerIndex)) ? 0 : reader.GetDecimal(readerIndex);
        }

        public DateTime SQLGetDateTime(DbDataReader reader, int readerIndex)
        {
            // Null and any value earlier than SQL Server's smallest datetime both come back as
            // that minimum, giving the same results as the SQL Server implementation.
            DateTime lTemp = reader.IsDBNull(readerIndex) ? System.Data.SqlTypes.SqlDateTime.MinValue.Value : reader.GetDateTime(readerIndex);
            return (lTemp < System.Data.SqlTypes.SqlDateTime.MinValue.Value) ? System.Data.SqlTypes.SqlDateTime.MinValue.Value : lTemp;
        }
    }
}
