/*
 * Holds four lists of place names (countries, provinces, cities, suburbs) that the database keeps
 * in a single row as comma-joined strings. Load reads the first row and splits each column into a
 * list through getList. Save joins each list through joinList and replaces the table's contents
 * with one new row. The constructor leaves all four lists empty and non-null. Load logs and
 * swallows errors, while Save logs them and throws a wrapped exception.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using SBase;
using DatabaseHandlers.DatabaseInterface;
using DatabaseHandlers;

namespace BelraBex
{
    public class OnlineOrderingSupportedAreas
    {
        // Properties
        public List<string> Countries { get; set; }
        public List<string> Provinces { get; set; }
        public List<string> Cities { get; set; }
        public List<string> Suburbs { get; set; }

        public OnlineOrderingSupportedAreas()
        {
            // The lists start empty, so callers can read them before Load, or after a Load that
            // found nothing, without a null check.
            initialise();
        }

        private void initialise()
        {
            Countries = new List<string>();
            Provinces = new List<string>();
            Cities = new List<string>();
            Suburbs = new List<string>();
        }

        public void Load()
        {
            try
            {
                string lSQL = "SELECT Countries, Provinces, Cities, Suburbs FROM OnlineOrderingSupportedAreas";

                using (IDatabase lDatabase = DatabaseHandler.GetDatabaseHandler(""))
                {
                    lDatabase.CreateCommand(lSQL);

                    using (System.Data.Common.DbDataReader lDataReader = lDatabase.ExecuteReader())
                    {
                        // Only the first row is read. When the table is empty the lists keep
                        // whatever they held before this call.
                        if (lDataReader.HasRows && lDataReader.Read())
                        {
                            // Column ordinals 0 to 3 must follow the SELECT order. A stored value
                            // of "A,B" becomes a two-item list.
                            this.Countries = getList(lDatabase.SQLGetString(lDataReader, 0));
                            this.Provinces = getList(lDatabase.SQLGetString(lDataReader, 1));
                            this.Cities = getList(lDatabase.SQLGetString(lDataReader, 2));
                            this.Suburbs = getList(lDatabase.SQLGetString(lDataReader, 3));
                        }
                    }
                }
            }
            catch (Exception lException)
            {
                // Load does not rethrow, so a failed read looks the same to the caller as an empty
                // table.
                Utils.WriteLog(lException, Utils.LogType.Error);
            }
        }

        public bool Save()
        {
            bool lReturn = false;

            try
            {
                // Delete existing records. The delete runs in one batch and one transaction with
                // the insert, so if the insert fails the delete is rolled back.
                string lSQL = "SET XACT_ABORT ON; BEGIN TRANSACTION; DELETE FROM OnlineOrderingSupportedAreas; " +
                         "INSERT INTO OnlineOrderingSupportedAreas " +
                         "( Countries, Provinces, Cities, Suburbs) " +
                      "VALUES " +
                         "( @Countries, @Provinces, @Cities, @Suburbs); COMMIT TRANSACTION";

                // Each list is flattened to one comma string before it is bound, so a list item
                // that contains a comma becomes two items on the next Load.
                object lCountries = Utils.SQLStringPar(joinList(this.Countries), true);
                object lProvinces = Utils.SQLStringPar(joinList(this.Provinces), true);
                object lCities = Utils.SQLStringPar(joinList(this.Cities), true);
                object lSuburbs = Utils.SQLStringPar(joinList(this.Suburbs), true);

                using (IDatabase lDatabase = DatabaseHandler.GetDatabaseHandler(""))
                {
                    lDatabase.CreateCommand(lSQL);
                    lDatabase.AddParameter("@Countries", System.Data.DbType.String, lCountries, System.Data.ParameterDirection.Input);
                    lDatabase.AddParameter("@Provinces", System.Data.DbType.String, lProvinces, System.Data.ParameterDirection.Input);
                    lDatabase.AddParameter("@Cities", System.Data.DbType.String, lCities, System.Data.ParameterDirection.Input);
                    lDatabase.AddParameter("@Suburbs", System.Data.DbType.String, lSuburbs, System.Data.ParameterDirection.Input);
                    // The count covers the whole batch, delete and insert together. Replacing one
                    // existing row reports 2, and an empty table reports 1.
                    int liResult = lDatabase.ExecuteNonQuery();

                    // True when the batch reported at least one affected row.
                    lReturn = liResult > 0;
                }
            }
            catch (Exception lException)
            {
                Utils.WriteLog(lException, Utils.LogType.Error);
                // Save rethrows, unlike Load, so callers must handle an exception as well as the
                // false result.
                throw new Exception("Could not Save Online Ordering Supported Areas", lException);
            }

            return lReturn;
        }

        // Private
        private List<string> getList(string pData)
        {
            // Null or empty input gives an empty list. Split would otherwise return a list holding
            // one empty string.
            if (string.IsNullOrEmpty(pData))
                return new List<string>();

            // Items are not trimmed: "A, B" yields "A" and " B".
            return pData.Split(',').ToList();
        }

        private string joinList(List<string> pList)
        {
            // Null and empty lists are both stored as an empty string, which getList reads back as
            // an empty list.
            if (pList == null || pList.Count == 0)
                return string.Empty;

            return string.Join(",", pList.ToArray());
        }
    }
}
