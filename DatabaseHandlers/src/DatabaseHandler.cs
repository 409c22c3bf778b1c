/*
 * Picks the database back end and builds the connection strings that both implementations read
 * when they create a connection. GetDatabaseHandler constructs the implementation for DBType, and
 * that constructor reads ConnectionString. The getter uses VenueID to pick the database name,
 * caches the result in mConnectionStr, and appends credentials from SQLUsernamePassword. WriteLog
 * appends diagnostics to a monthly file. Replace is the case-insensitive substitution the
 * PostgreSQL implementation uses to rewrite SQL text.
 */
using System;
using System.Linq;
using System.Text;

namespace DatabaseHandlers
{
    public class DatabaseHandler
    {   
 
        /// <summary>
        /// Every switch below branches on this value to pick the implementation, the credentials
        /// and the literal formats. It is private, and within this class only its initializer sets
        /// it.
        /// </summary>
        private static Enums.DatabaseType DBType = Enums.DatabaseType.SqlServer;
        private static string mConnectionStr = "";
        /// <summary>
        /// Any value above zero swaps the database name for the fixed prefix followed by this
        /// number. It also empties the cached string, so the string is rebuilt on every read.
        /// </summary>
        public static int VenueID { get; set; }
        /// <summary>
        /// An empty pSharedDBName gives a connection to the venue database. A non-empty one gives a
        /// connection to that database on the same server. A constructor failure is rethrown
        /// wrapped, with the original exception kept as the inner one. An enum value that matches
        /// no case returns null.
        /// </summary>
        public static DatabaseInterface.IDatabase GetDatabaseHandler(string pSharedDBName = "")
        {

            try
            {
                switch (DBType)
                {
                    case Enums.DatabaseType.SqlServer:
                        return new SQLServer.SQLDatabase(pSharedDBName);
                    case Enums.DatabaseType.Postgress:
                        return new PostgreSQL.PGRESDatabase(pSharedDBName);
                    
                }
                return null;
            }
            catch (Exception ex)
            {
                throw new Exception("Could not create connection", ex);
            }
        }

        public static string ConnectionString
        {
            get
            {
                string lVenueName = "Lordalia0101b";
                // With a venue set, the string is rebuilt on each read, so a changed VenueID takes
                // effect at once. With VenueID zero or below, the first string built is reused.
                if (DatabaseHandler.VenueID > 0)
                {
                    mConnectionStr = "";
                    lVenueName = "Lordalia" + DatabaseHandler.VenueID;
                }

                switch (DBType)
                {
                    case Enums.DatabaseType.SqlServer:
                        if (string.IsNullOrEmpty(mConnectionStr))
                        {
                            Config lConfig = new Config();

                            lConfig.ReadXml(AppDomain.CurrentDomain.BaseDirectory + "\\" + "Lordalia.config");

                            mConnectionStr = lConfig.AppSettings[0].ConnectionString;
                            if( DatabaseHandler.VenueID > 0 )
                            {
                                // The configured string must contain "Initial Catalog=" followed
                                // later by a semicolon. If either is missing, IndexOf returns -1
                                // and Substring throws ArgumentOutOfRangeException.
                                string sTemp = mConnectionStr.Substring(mConnectionStr.IndexOf("Initial Catalog="));
                                sTemp = sTemp.Substring(0, sTemp.IndexOf(";"));
                                // Removes the catalog clause, then re-appends it with the venue
                                // name. Example: VenueID 12 turns "Initial Catalog=X" into
                                // "Initial Catalog=Lordalia12" at the end.
                                mConnectionStr = mConnectionStr.Replace(sTemp, "");
                                string sRep = sTemp.Replace("Initial Catalog=", "");
                                sTemp = sTemp.Replace(sRep, lVenueName);
                                mConnectionStr = mConnectionStr + sTemp;
                            }
                            // Trace for a configured "Data Source=S;Initial Catalog=X;" with a
                            // venue set. Removing the clause leaves "Data Source=S;;" and the
                            // venue clause is appended. This line then adds ";User
                            // ID=…;Password=…;;MultipleActiveResultSets=true".
                            mConnectionStr += SQLUsernamePassword()  + ";MultipleActiveResultSets=true";
                            // SqlConnection rejects a Provider keyword, so any OLE DB provider
                            // clause is removed here.
                            mConnectionStr = mConnectionStr.Replace(";Provider=SQLOLEDB.1", "");
                            // This must run after every concatenation, because both the catalog
                            // removal and the credential suffix leave ";;" pairs. One pass turns
                            // each pair into a single semicolon.
                            mConnectionStr = mConnectionStr.Replace(";;", ";");
                        }
                        break;
                    case Enums.DatabaseType.Postgress:
                        if (string.IsNullOrEmpty(mConnectionStr))
                        {
                            // The PostgreSQL string targets the local host. Its database is the
                            // venue name, or the fixed default name when VenueID is zero or below.
                            mConnectionStr = "Host=localhost;" + SQLUsernamePassword() + "Database=" + lVenueName;

                        }
                        break;
                       
                }


                return mConnectionStr;
            }
            set
            {
            }
        }

        /// <summary>
        /// The result starts and ends with a semicolon, so callers can splice it between clauses
        /// without adding separators. An unmatched enum value gives null.
        /// </summary>
        public static string SQLUsernamePassword()
        {
            switch (DBType)
            {
                case Enums.DatabaseType.SqlServer:
                    return  ";User ID=" + GetUsername() + SQLPassword();
                case Enums.DatabaseType.Postgress:
                    return ";Username=" + GetUsername() + SQLPassword();
            }
            return null;
        }
        public static string GetUsername()
        {
            switch (DBType)
            {
                case Enums.DatabaseType.SqlServer:
                    return "sa";
                case Enums.DatabaseType.Postgress:
                    return "postgres";
            }
            return null;
        }
        public static string GetPassword()
        {
            switch (DBType)
            {
                case Enums.DatabaseType.SqlServer:
                    return "SQLSERVER_PASSWORD_PLACEHOLDER";
                case Enums.DatabaseType.Postgress:
                    return "POSTGRES_PASSWORD_PLACEHOLDER";
            }
            return null;
        }
        /// <summary>
        /// The trailing semicolon lets a following clause such as "Database=" be appended directly.
        /// </summary>
        public static string SQLPassword()
        {
            return ";Password=" + GetPassword() + ";";   
        }

        /// <summary>
        /// Returns the text of a boolean literal for splicing into SQL. SQL Server and any
        /// unmatched value get 0 or 1; PostgreSQL gets false or true.
        /// </summary>
        public static string SQLBoolean(bool doTRUE)
        {
            switch (DBType)
            {
                case Enums.DatabaseType.SqlServer:
                    if( doTRUE == false )
                        return "0";
                    else
                        return "1";
                case Enums.DatabaseType.Postgress:
                    if (doTRUE == false)
                        return "false";
                    else
                        return "true";
                default:
                    if (doTRUE == false)
                        return "0";
                    else
                        return "1";
            }
        }

        public static void WriteLog(string pMessage)
        {
            WriteLog(pMessage, null);
        }
        public static void WriteLog(Exception pException)
        {
            WriteLog("", pException);
        }
        /// <summary>
        /// Writes nothing when the message is empty and the exception is null. Any failure inside,
        /// including file access errors, is swallowed by the outer catch.
        /// </summary>
        public static void WriteLog(string pMessage, Exception pException)
        {

            try
            {
                if (string.IsNullOrEmpty(pMessage) && pException == null)
                    return;

                string lLogFile = System.Windows.Forms.Application.StartupPath + "\\Logs";
                if (!System.IO.Directory.Exists(lLogFile))
                    System.IO.Directory.CreateDirectory(lLogFile);

                // Putting the month and then the four-digit year in the name gives one file per
                // calendar month. Each write is appended under the startup folder's Logs
                // directory.
                lLogFile = lLogFile + "\\" + "DBHandler-" + DateTime.Now.ToString("MM") + DateTime.Now.ToString("yyyy") + ".log";

                System.IO.FileStream fs = new System.IO.FileStream(lLogFile, System.IO.FileMode.Append, System.IO.FileAccess.Write);
                System.IO.StreamWriter writer = new System.IO.StreamWriter(fs);
                try
                {
                    // If reading the executable's assembly version fails, only this header line is
                    // skipped.
                    string sVersion = System.Reflection.AssemblyName.GetAssemblyName(System.Windows.Forms.Application.ExecutablePath).Version.ToString();
                    writer.WriteLine(System.DateTime.Now.ToString() + " - " + sVersion);

                }
                catch { }

                if (pException == null)
                {
                    writer.WriteLine(pMessage);
                }
                else
                {
                    if (!string.IsNullOrEmpty(pMessage))
                        writer.WriteLine(pMessage);

                    writer.WriteLine(pException.Message);
                    writer.WriteLine(pException.StackTrace);

                    // Writes the outer exception and at most three nested inner exceptions; deeper
                    // levels are dropped.
                    if (pException.InnerException != null)
                    {
                        writer.WriteLine(pException.InnerException.Message);
                        writer.WriteLine(pException.InnerException.StackTrace);

                        if (pException.InnerException.InnerException != null)
                        {
                            writer.WriteLine(pException.InnerException.InnerException.Message);
                            writer.WriteLine(pException.InnerException.InnerException.StackTrace);

                            if (pException.InnerException.InnerException.InnerException != null)
                            {
                                writer.WriteLine(pException.InnerException.InnerException.InnerException.Message);
                                writer.WriteLine(pException.InnerException.InnerException.InnerException.StackTrace);
                            }
                        }
                    }
                }
                writer.Close();
                fs.Close();
            }
            catch
            {
            }
        }

        /// <summary>
        /// Replaces every occurrence of oldValue, matched ordinally and ignoring case, so
        /// "getdate()" matches "GETDATE()". A null s gives null. An empty oldValue returns s
        /// unchanged, which also stops the loop from matching the empty string at one position
        /// forever.
        /// </summary>
        public static string Replace(string s, string oldValue, string newValue)
        {
            if (s == null)
                return null;

            if (string.IsNullOrEmpty(oldValue))
                return s;

            var sb = new StringBuilder(Math.Min(4096, s.Length));
            int start = 0;
            while (true)
            {
                int index = s.IndexOf(oldValue, start, StringComparison.OrdinalIgnoreCase);
                if (index < 0) break;
                sb.Append(s, start, index - start);
                sb.Append(newValue);
                // Scanning resumes after the match, so replacement text is never rescanned. For
                // example, Replace("a[[b", "[", "") gives "ab" in two matches.
                start = index + oldValue.Length;
            }
            sb.Append(s, start, s.Length - start);
            return sb.ToString();
        }
    }

}
