using System;
using System.Data;
using System.Data.Common;
using DatabaseHandlers;
using DatabaseHandlers.DatabaseInterface;

namespace BelraBex
{
    /// <summary>
    /// The venue's confirmation and invoice setup for conferences, kept as the single row of
    /// SdlConfInvoiceSetup in the venue database.
    /// </summary>
    [Serializable]
    public class ConfInvoiceSetupClass
    {
        /// <summary>
        /// How conference packages are summarised on invoices; a negative value shows every line
        /// with its own description.
        /// </summary>
        public int ConfPackagesSummariseBy { get; set; }

        /// <summary>
        /// Reads the stored setup. Without a stored row the values stay as they are.
        /// </summary>
        public void Load()
        {
            try
            {
                using (IDatabase lDB = DatabaseHandler.GetDatabaseHandler())
                {
                    lDB.CreateCommand("SELECT TOP 1 ConfPackagesSummariseBy FROM SdlConfInvoiceSetup");
                    using (DbDataReader lReader = lDB.ExecuteReader())
                    {
                        if (lReader.Read())
                            ConfPackagesSummariseBy = lReader.IsDBNull(0) ? 0 : lReader.GetInt32(0);
                    }
                }
            }
            catch (Exception ex)
            {
                throw new Exception("Could not load the confirmation and invoice setup", ex);
            }
        }

        /// <summary>
        /// Writes the setup. A new venue gets its row inserted; an existing one is updated, and
        /// inserted when it has no row yet.
        /// </summary>
        public bool Save(bool pIsNew)
        {
            try
            {
                using (IDatabase lDB = DatabaseHandler.GetDatabaseHandler())
                {
                    int lRows = 0;
                    if (!pIsNew)
                    {
                        lDB.CreateCommand("UPDATE SdlConfInvoiceSetup SET ConfPackagesSummariseBy=@SummariseBy");
                        lDB.AddParameter("@SummariseBy", DbType.Int32, ConfPackagesSummariseBy);
                        lRows = lDB.ExecuteNonQuery();
                    }
                    if (lRows <= 0)
                    {
                        lDB.CreateCommand("INSERT INTO SdlConfInvoiceSetup (ConfPackagesSummariseBy) VALUES (@SummariseBy)");
                        lDB.AddParameter("@SummariseBy", DbType.Int32, ConfPackagesSummariseBy);
                        lRows = lDB.ExecuteNonQuery();
                    }
                    return lRows > 0;
                }
            }
            catch (Exception ex)
            {
                throw new Exception("Could not save the confirmation and invoice setup", ex);
            }
        }
    }
}
