/*
 * Builds the "CRS Transactions" report. CRSTransactionsReport creates the report header and an
 * eight-column section, then fills the section with rows from CRSTransReport. CRSTransReport
 * queries uncancelled transactions on reservations that have a channel, within the date range.
 * Accommodation lines are always included, and the two flags widen the filter to payments and
 * product lines that carry a CRS transaction ID. Each query row becomes one report row whose cells
 * follow the column order exactly, so adding or moving a column means changing both methods
 * together. Both methods share the one ReportBuilder created in the constructor.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Sql;
using System.Data.SqlClient;

using SBase;
using BelraBex;

namespace TorteBex.Reservations
{
    public class CRSTransactions
    {
        #region Globals

        /// <summary>
        /// Creates the sections, columns, rows and cells for both methods; it is set once in the
        /// constructor.
        /// </summary>
        private BelraBex.ReportBuilder mBuilder;

        #endregion

        //**************************************************
        // Constructors
        //**************************************************

        public CRSTransactions()
        {
            mBuilder = new ReportBuilder();
        }

        //**************************************************
        // Public Functions
        //**************************************************

        public Report CRSTransactionsReport(DateTime pStartDate, DateTime pEndDate, bool mPayments, bool mExtras)
        {
            //New Report
            List<string> tFilters = new List<string>();
            // The list holds the report title followed by description lines, and is passed to the
            // Report constructor.
            tFilters.Add("CRS Transactions");
            tFilters.Add("This report generates a list of all accommodation transactions for reservations created by external channels, " +
                "where the effective date falls between the user specified period.");
            tFilters.Add("The option is given to include payments and extras created by these channels.");

            Report rptReport = new Report("CRS Transactions", tFilters, pStartDate, pEndDate);

            //New Section
            Report.Section mSection = mBuilder.NewSection();
            // Column order must match the cell order in CRSTransReport: CRS folio, reservation ID,
            // comments, Tax1, amount, effective date, bank date and creation date.
            mSection.Columns.Add(mBuilder.NewColumn("CRS Folio", true, false, "", "", 0, 0, 0, ReportBuilder.HorizontalAlignment.Left));
            mSection.Columns.Add(mBuilder.NewColumn("PMS Folio", true, false, "", "", 0, 0, 0, ReportBuilder.HorizontalAlignment.Left));
            mSection.Columns.Add(mBuilder.NewColumn("Description", true, false, "", "", 0, 0, 0, ReportBuilder.HorizontalAlignment.Left));
            mSection.Columns.Add(mBuilder.NewColumn("Tax", true, false, "", "", 0, 0, 0, ReportBuilder.HorizontalAlignment.Right));
            mSection.Columns.Add(mBuilder.NewColumn("Amount", true, false, "", "", 0, 0, 0, ReportBuilder.HorizontalAlignment.Right));
            mSection.Columns.Add(mBuilder.NewColumn("Effective Date", true, false, "", "", 0, 0, 0, ReportBuilder.HorizontalAlignment.Left));
            mSection.Columns.Add(mBuilder.NewColumn("Bank Date", true, false, "", "", 0, 0, 0, ReportBuilder.HorizontalAlignment.Left));
            mSection.Columns.Add(mBuilder.NewColumn("Capture Date", true, false, "", "", 0, 0, 0, ReportBuilder.HorizontalAlignment.Left));

            // If the query fails, CRSTransReport logs the error and returns the rows it had built,
            // so a report is still returned, possibly with no rows.
            mSection.Rows.AddRange(CRSTransReport(pStartDate, pEndDate, mPayments, mExtras));

            rptReport.AddSection(mSection);

            return rptReport;
        }

        private List<Report.Row> CRSTransReport(DateTime pStartdate, DateTime pEndDate, bool mPayments, bool mExtras)
        {
            List<Report.Row> returnlist = new List<Report.Row>();

            string query;

            // Payments (PaymentTypeID set) are dated by BankDate and other lines by DateEffective,
            // both tested against the half-open range from @StartDate up to but not including
            // @EndDate.
            query = "SELECT SdReservations.CRSFolio " +
                ",SdTransactions.ReservationID " +
                ",SdTransactions.Comments " +
                ",SdTransactions.Tax1 " +
                ",SdTransactions.Amount " +
                ",SdTransactions.DateEffective " +
                ",SdTransactions.BankDate " +
                ",SdTransactions.DateCreated " +
                "FROM SdTransactions (NOLOCK) " +
      "INNER JOIN sdreservations (NOLOCK) " +
      "ON SdTransactions.reservationID = sdreservations.reservationid " +
      
      "LEFT JOIN GarletorProducts (NOLOCK) " +
      "ON SdTransactions.ProductID = GarletorProducts.ProductID " +
      "LEFT JOIN GarletorProductTypes (NOLOCK) " +
      "ON GarletorProducts.ProductTypeID = GarletorProductTypes.ProductTypeID " +

      "WHERE SdTransactions.Cancel_TransactionID IS NULL " +
            "AND SdReservations.ChannelID is not null " +
            
      "AND ((SdTransactions.PaymentTypeID is not null and SdTransactions.BankDate>=@StartDate and SdTransactions.BankDate<@EndDate) " +
      "or (SdTransactions.PaymentTypeID is null and SdTransactions.DateEffective>=@StartDate and SdTransactions.DateEffective<@EndDate))";

            // Opens an OR group that always admits accommodation products; the enum value is
            // inlined as an integer, while the dates are passed as parameters.
            query = query + " AND ((SdTransactions.ProductID is not null AND GarletorProductTypes.ProductTypeType = " + ((int)ProductType.Types.Accommodation).ToString() + ")";
            if (mPayments)
            {
                // Adds payments that carry a CRS transaction ID.
                query += " OR (SdTransactions.PaymentTypeID is not null AND SdTransactions.CRS_TransactionID IS NOT NULL)";
            }

            if (mExtras)
            {
                // Adds any product line with a CRS transaction ID, which can include accommodation
                // lines already matched above; being one WHERE clause, the OR does not duplicate
                // them.
                query += " OR (SdTransactions.ProductID is not null AND SdTransactions.CRS_TransactionID IS NOT NULL)";
            }

            // Closes the OR group; with both flags false the clause is just AND ((accommodation
            // test)).
            query += ")";

            try
            {
                //Fill Parameters

                List<Structs.DBParam> paramList = new List<Structs.DBParam>(); 

                Report.Row mRow;

                Structs.DBParam mParam = new Structs.DBParam();
                // Only the date part is sent, and the end bound is the midnight after the end date,
                // so entries at any time on the end date are matched.
                mParam.Name = "@StartDate"; mParam.DBType = DbType.DateTime; mParam.Value = pStartdate.Date;
                paramList.Add(mParam);

                mParam = new Structs.DBParam();
                mParam.Name = "@EndDate"; mParam.DBType = DbType.DateTime; mParam.Value = pEndDate.Date.AddDays(1);
                paramList.Add(mParam);

                // Runs the query with the two date parameters and reads its result table.
                DataTable table = HelperClass.GetDataSetTable(HelperClass.GetDataSet2(query, paramList));

                foreach (DataRow row in table.Rows)
                {
                    //New Row
                    mRow = mBuilder.NewRow();

                    // A CRS folio of zero or less, as returned by SQLObjectGetId, is shown blank.
                    mRow.Cells.Add(mBuilder.NewCell(Utils.SQLObjectGetId(row[0]) > 0 ? Utils.SQLObjectGetId(row[0]).ToString() : ""));
                    mRow.Cells.Add(mBuilder.NewCell(Utils.SQLObjectGetId(row[1]).ToString()));
                    mRow.Cells.Add(mBuilder.NewCell(Utils.SQLObjectGetString(row[2])));
                    // Tax and amount become right-aligned text with the venue's currency symbol,
                    // e.g. 1234.5 with symbol R gives "R 1,234.50".
                    mRow.Cells.Add(mBuilder.NewCell(Utils.SQLObjectGetDecimal(row[3]).ToString(GarletorCache.ActiveVenue.CurrencySymbol + " #,##0.00"), -1, Report.EntityTypeEnum.Text, false, false, "", "", 0, ReportBuilder.HorizontalAlignment.Right));
                    mRow.Cells.Add(mBuilder.NewCell(Utils.SQLObjectGetDecimal(row[4]).ToString(GarletorCache.ActiveVenue.CurrencySymbol + " #,##0.00"), -1, Report.EntityTypeEnum.Text, false, false, "", "", 0, ReportBuilder.HorizontalAlignment.Right));
                    // Dates are shown as day/month/year with the time dropped.
                    mRow.Cells.Add(mBuilder.NewCell(Utils.SQLObjectGetDateTime(row[5]).ToString("dd/MM/yyyy")));
                    mRow.Cells.Add(mBuilder.NewCell(Utils.SQLObjectGetDateTime(row[6]).ToString("dd/MM/yyyy")));
                    mRow.Cells.Add(mBuilder.NewCell(Utils.SQLObjectGetDateTime(row[7]).ToString("dd/MM/yyyy")));

                    //Add Row
                    returnlist.Add(mRow);
                }
            }
            catch (Exception revrerror)
            {
                // Errors are logged, not rethrown; rows added before the failure stay in the list.
                Utils.WriteLog(revrerror, Utils.LogType.Error);
            }

            return returnlist;
        }
    }
}
