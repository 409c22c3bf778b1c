/*
 * A typed DataSet with one table, AppSettings, of two string columns. The table overrides
 * GetRowType and NewRowFromBuilder so every row it creates is an AppSettingsRow, which is what its
 * indexer and the row's typed getters cast to.
 */
using System;
using System.Data;

namespace DatabaseHandlers
{
    /// <summary>
    /// Typed DataSet over Lordalia.config: one AppSettings row holding the connection string and
    /// the optional ID prefix.
    /// </summary>
    public class Config : DataSet
    {
        public Config()
        {
            DataSetName = "Config";
            Tables.Add(new AppSettingsDataTable());
        }

        public AppSettingsDataTable AppSettings
        {
            // Found by the name given in AppSettingsDataTable's constructor; the cast holds
            // because the Config constructor added that table.
            get { return (AppSettingsDataTable)Tables["AppSettings"]; }
        }

        public class AppSettingsDataTable : DataTable
        {
            public AppSettingsDataTable() : base("AppSettings")
            {
                Columns.Add("ConnectionString", typeof(string));
                Columns.Add("IDPrefix", typeof(string));
            }

            public AppSettingsRow this[int index]
            {
                get { return (AppSettingsRow)Rows[index]; }
            }

            protected override Type GetRowType()
            {
                return typeof(AppSettingsRow);
            }

            protected override DataRow NewRowFromBuilder(DataRowBuilder builder)
            {
                return new AppSettingsRow(builder);
            }
        }

        public class AppSettingsRow : DataRow
        {
            internal AppSettingsRow(DataRowBuilder builder) : base(builder)
            {
            }

            public string ConnectionString
            {
                get { return (string)this["ConnectionString"]; }
            }

            public string IDPrefix
            {
                // The cast throws InvalidCastException on DBNull, so callers check IsIDPrefixNull
                // before reading this.
                get { return (string)this["IDPrefix"]; }
            }

            public bool IsIDPrefixNull()
            {
                return IsNull("IDPrefix");
            }
        }
    }
}
