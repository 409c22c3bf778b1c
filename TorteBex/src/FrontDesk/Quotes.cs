/*
 * Builds the Quotes report, listing quotes whose stay lies within the chosen days, either only
 * active or only inactive ones. The public method sets up the header, one section and nine
 * columns, then fills the section from the private method. That method assembles the SQL text and
 * runs it with two date parameters. It turns each result row into nine cells in column order and
 * ends with a row holding the summed amounts. Waitlist quotes are never listed.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Text;
using DatabaseHandlers;
using BelraBex;

namespace TorteBex.FrontDesk
{
    public class Quotes
    {
        #region Fields (1) 

        private ReportBuilder mBuilder;

        #endregion Fields 

        #region Constructors (1) 

        public Quotes()
        {
            this.mBuilder = new ReportBuilder();
        }

        #endregion Constructors 

        #region Methods (2) 

        // Public Methods (1) 

        public Report QuotesReport(DateTime pStartDate, DateTime pEndDate, bool pInactive)
        {
            //Get the header information
            List<string> tmpDescription = new List<string>();
            tmpDescription.Add("Quotes");
            tmpDescription.Add("This report lists all quotations added to the system for the dates specified by the user.");

            //Temporary header
            Report tmpReport = new Report("Quotes", tmpDescription, pStartDate, pEndDate);


            //Temporary section
            Report.Section tmpSection = this.mBuilder.NewSection();
            //Add columns to the section header
            tmpSection.Columns.Add(this.mBuilder.NewColumn("Quote #", true, false, "", "", 0, 0, 0, ReportBuilder.HorizontalAlignment.Left));
            tmpSection.Columns.Add(this.mBuilder.NewColumn("Contact", true, false, "", "", 0, 0, 0, ReportBuilder.HorizontalAlignment.Left));
            tmpSection.Columns.Add(this.mBuilder.NewColumn("Booked By", true, false, "", "", 0, 0, 0, ReportBuilder.HorizontalAlignment.Left));
            tmpSection.Columns.Add(this.mBuilder.NewColumn("Booked by Contact", true, false, "", "", 0, 0, 0, ReportBuilder.HorizontalAlignment.Left));
            tmpSection.Columns.Add(this.mBuilder.NewColumn("Arrival Date", true, false, "", "", 0, 0, 0, ReportBuilder.HorizontalAlignment.Left));
            tmpSection.Columns.Add(this.mBuilder.NewColumn("Departure Date", true, false, "", "", 0, 0, 0, ReportBuilder.HorizontalAlignment.Left));
            tmpSection.Columns.Add(this.mBuilder.NewColumn("Created By", true, false, "", "", 0, 0, 0, ReportBuilder.HorizontalAlignment.Left));
            tmpSection.Columns.Add(this.mBuilder.NewColumn("Amount", true, false, "", "", 0, 0, 0, ReportBuilder.HorizontalAlignment.Right));
            tmpSection.Columns.Add(this.mBuilder.NewColumn("Remarks", true, false, "", "", 0, 0, 0, ReportBuilder.HorizontalAlignment.Left));

            //Add the rows to the section
            tmpSection.Rows.AddRange(this.GetQuotesReport(pStartDate, pEndDate, pInactive));

            tmpReport.AddSection(tmpSection);
            return tmpReport;
        }

        // Private Methods (1) 

        private List<Report.Row> GetQuotesReport(DateTime pStartdate, DateTime pEndDate, bool pInactive)
        {
            List<Report.Row> tmpRowList = new List<Report.Row>();
            // The SELECT list is built in a fixed order that the loop reads by index 0 to 8;
            // inserting a column shifts every later index.
            StringBuilder sbQuery = new StringBuilder();

            // Set the predefined conditions
            sbQuery.Append("SELECT Q.QuoteID");
            // Contacts and accounts come from the shared table names given by SdlCache, and users
            // and quote transactions from plain table names. When no contact matches, the subquery
            // yields NULL; a contact with neither name yields a single space.
            sbQuery.Append(",(SELECT ISNULL(C.FirstName, '') + ' ' + ISNULL(C.LastName, '') FROM " + SdlCache.GetSharedTableName("SdContacts") + " C (NOLOCK) WHERE Q.ContactID = C.ContactID)");
            // The name of the OtherAccID account, shown under Booked By; ISNULL turns a missing
            // account into an empty string.
            sbQuery.Append(",ISNULL((SELECT A.Name FROM " + SdlCache.GetSharedTableName("SdAccounts") + " A WHERE Q.OtherAccID = A.AccountID),'')");
            sbQuery.Append(",(SELECT ISNULL(D.FirstName, '') + ' ' + ISNULL(D.LastName, '') FROM " + SdlCache.GetSharedTableName("SdContacts") + " D (NOLOCK) WHERE Q.BookedByContactID = D.ContactID)");
            sbQuery.Append(",DateArrival");
            sbQuery.Append(",DateDeparture");
            sbQuery.Append(",(SELECT ISNULL(U.FirstName, '') + ' ' + ISNULL(U.LastName, '') FROM SdUsers U (NOLOCK) WHERE Q.UserID = U.UserId)");
            // The sum of all transaction amounts for the quote; in SQL a quote with no
            // transactions gives NULL here.
            sbQuery.Append(",(SELECT SUM(QT.Amount) FROM SdQuoteTransactions QT (NOLOCK) WHERE Q.QuoteID = QT.QuoteID)"); //Amount
            sbQuery.Append(",ISNULL(Q.Remarks, '')");
            sbQuery.Append(" FROM SdQuotes Q (NOLOCK)");
            // Both bounds are date-only and inclusive: arrival must be on or after the start day's
            // midnight, and departure at or before the end day's midnight. A stay reaching outside
            // the chosen days is therefore left out.
            sbQuery.Append(" WHERE Q.DateArrival >= @StartDate AND Q.DateDeparture <= @EndDate");
            // Waitlist quotes are excluded in both modes; the literal text comes from
            // DatabaseHandler.SQLBoolean.
            sbQuery.Append(" AND Q.IsWaitlist = " + DatabaseHandler.SQLBoolean(false));

            // pInactive picks exactly one state: true lists only inactive quotes and false only
            // active ones, so no call returns both.
            if (pInactive)
                sbQuery.Append(" AND Q.IsActive = " + DatabaseHandler.SQLBoolean(false));
            else
                sbQuery.Append(" AND Q.IsActive = " + DatabaseHandler.SQLBoolean(true));

            sbQuery.Append(" ORDER BY Q.DateArrival ASC");

            try
            {
                decimal totalAmt = 0;
                //Parameters
                List<Structs.DBParam> pParameters = new List<Structs.DBParam>();
                Structs.DBParam param = new Structs.DBParam();
                param.Name = "@StartDate";
                param.DBType = System.Data.DbType.DateTime;
                param.Value = pStartdate.Date;
                pParameters.Add(param);
                param = new Structs.DBParam();
                param.Name = "@EndDate";
                param.DBType = System.Data.DbType.DateTime;
                // The end date is passed as its own midnight and compared with <=, not moved
                // forward by a day.
                param.Value = pEndDate.Date;
                pParameters.Add(param);
                DataTable data = HelperClass.GetDataSetTable(HelperClass.GetDataSet2(sbQuery.ToString(), pParameters));
                // Each result row becomes one report row, in ascending arrival order.
                foreach (DataRow dRow in data.Rows)
                {
                    Report.Row tmpRow = this.mBuilder.NewRow(-1, Report.EntityTypeEnum.Unknown, false, false, "", "", 0, 0);
                    tmpRow.Cells.Add(this.mBuilder.NewCell(SBase.Utils.SQLObjectGetString(dRow[0]), -1, Report.EntityTypeEnum.Unknown, false, false, "", "", 0, ReportBuilder.HorizontalAlignment.Left));
                    tmpRow.Cells.Add(this.mBuilder.NewCell(SBase.Utils.SQLObjectGetString(dRow[1]), -1, Report.EntityTypeEnum.Unknown, false, false, "", "", 0, ReportBuilder.HorizontalAlignment.Left));
                    tmpRow.Cells.Add(this.mBuilder.NewCell(SBase.Utils.SQLObjectGetString(dRow[2]), -1, Report.EntityTypeEnum.Unknown, false, false, "", "", 0, ReportBuilder.HorizontalAlignment.Left));
                    tmpRow.Cells.Add(this.mBuilder.NewCell(SBase.Utils.SQLObjectGetString(dRow[3]), -1, Report.EntityTypeEnum.Unknown, false, false, "", "", 0, ReportBuilder.HorizontalAlignment.Left));
                    // Arrival and departure are printed as day, month and four-digit year,
                    // dropping any time part.
                    tmpRow.Cells.Add(this.mBuilder.NewCell(SBase.Utils.SQLObjectGetDateTime(dRow[4]).ToString("dd/MM/yyyy"), -1, Report.EntityTypeEnum.Unknown, false, false, "", "", 0, ReportBuilder.HorizontalAlignment.Left));
                    tmpRow.Cells.Add(this.mBuilder.NewCell(SBase.Utils.SQLObjectGetDateTime(dRow[5]).ToString("dd/MM/yyyy"), -1, Report.EntityTypeEnum.Unknown, false, false, "", "", 0, ReportBuilder.HorizontalAlignment.Left));
                    tmpRow.Cells.Add(this.mBuilder.NewCell(SBase.Utils.SQLObjectGetString(dRow[6]), -1, Report.EntityTypeEnum.Unknown, false, false, "", "", 0, ReportBuilder.HorizontalAlignment.Left));
                    tmpRow.Cells.Add(this.mBuilder.NewCell(SBase.Utils.SQLObjectGetDecimal(dRow[7]).ToString(SdlCache.ActiveVenue.CurrencySymbol + " #,##0.00"), -1, Report.EntityTypeEnum.Unknown, false, false, "", "", 0, ReportBuilder.HorizontalAlignment.Right));
                    tmpRow.Cells.Add(this.mBuilder.NewCell(SBase.Utils.SQLObjectGetString(dRow[8]), -1, Report.EntityTypeEnum.Unknown, false, false, "", "", 0, ReportBuilder.HorizontalAlignment.Left));
                    // The amount column is read again to add it to the running total, so the total
                    // matches the shown amounts; for example, 100.00 and 250.50 give 350.50.
                    totalAmt += SBase.Utils.SQLObjectGetDecimal(dRow[7]);
                    tmpRowList.Add(tmpRow);
                }

                // The totals row is appended after the loop, even when no quotes matched, in which
                // case it shows a zero amount.
                Report.Row tmpRow1 = this.mBuilder.NewRow(-1, Report.EntityTypeEnum.Unknown, true, false, "", "", 0, 0);
                tmpRowList.Add(tmpRow1);
                tmpRow1.Cells.Add(this.mBuilder.NewCell("", -1, Report.EntityTypeEnum.Unknown, false, false, "", "", 0, ReportBuilder.HorizontalAlignment.Left));
                tmpRow1.Cells.Add(this.mBuilder.NewCell("", -1, Report.EntityTypeEnum.Unknown, false, false, "", "", 0, ReportBuilder.HorizontalAlignment.Left));
                tmpRow1.Cells.Add(this.mBuilder.NewCell("", -1, Report.EntityTypeEnum.Unknown, false, false, "", "", 0, ReportBuilder.HorizontalAlignment.Left));
                tmpRow1.Cells.Add(this.mBuilder.NewCell("", -1, Report.EntityTypeEnum.Unknown, false, false, "", "", 0, ReportBuilder.HorizontalAlignment.Left));
                tmpRow1.Cells.Add(this.mBuilder.NewCell("", -1, Report.EntityTypeEnum.Unknown, false, false, "", "", 0, ReportBuilder.HorizontalAlignment.Left));
                tmpRow1.Cells.Add(this.mBuilder.NewCell("", -1, Report.EntityTypeEnum.Unknown, false, false, "", "", 0, ReportBuilder.HorizontalAlignment.Left));
                // Six blank cells put the label under Created By and the total under Amount; only
                // eight cells are added, none under Remarks.
                tmpRow1.Cells.Add(this.mBuilder.NewCell("Total", -1, Report.EntityTypeEnum.Unknown, false, false, "", "", 0, ReportBuilder.HorizontalAlignment.Left));
                tmpRow1.Cells.Add(this.mBuilder.NewCell(totalAmt.ToString(SdlCache.ActiveVenue.CurrencySymbol + " #,##0.00"), -1, Report.EntityTypeEnum.Unknown, false, false, "", "", 0, ReportBuilder.HorizontalAlignment.Right));
            }
            catch (Exception exc)
            {
                // The failure is logged and swallowed; the rows built before it are returned,
                // possibly without the totals row.
                SBase.Utils.WriteLog(exc, SBase.Utils.LogType.Notify);
            }
            return tmpRowList;
        }

        #endregion Methods 
    }
}
