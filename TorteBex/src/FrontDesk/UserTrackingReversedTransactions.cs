/*
 * Builds a table of reversed transactions, those with a Cancel_TransactionID set, whose change
 * time falls in a date range at the active venue, optionally narrowed to the user who made the
 * change. The public method sets the title, the description lines and thirteen columns, then fills
 * its section from the private query method. That method runs one parameterised query and maps
 * each result row to cells in column order. It looks up reservation dates, product, account and
 * contact names, adds the change reason, and finishes with a row of tax and amount totals.
 * Exceptions are logged, and the rows built so far are returned.
 */
using System;
using System.Collections.Generic;
using System.Data;
using BelraBex;
using SBase;
using System.Windows.Forms;
namespace TorteBex.FrontDesk
{
    public class UserTrackingReversedTransactions
    {

        /// <summary>
        /// Replaced for each result row by the reservation whose ID is in data[0]. The Arrival,
        /// Departure and Guest cells of that row read from it.
        /// </summary>
        private SdhReservation mReservation;
        /// <summary>
        /// The single builder used for the section, columns, rows and cells of every report this
        /// instance produces.
        /// </summary>
        private ReportBuilder mBuilder;
        public UserTrackingReversedTransactions()
        {
            mBuilder = new ReportBuilder();
        }
        /// <summary>
        /// Returns a one-section report covering whole days from pStartDate to pEndDate inclusive.
        /// A pEmployeeID of zero or less includes changes by every user.
        /// </summary>
        public Report UserTrackingReversedTransactionsReport(DateTime pStartDate, DateTime pEndDate, int pEmployeeID)
        {
            List<String> reportParameters = new List<string>();
            reportParameters.Add("User Tracking Reversed Transcations");
            reportParameters.Add("This report generates a list of reversed transactions that were made between the user specified time period and by which user/employee it was created.");
            reportParameters.Add("The report is inclusive of the starting & ending date.");
            reportParameters.Add("The aim of this report is to keep track of which user performed specific tasks.");

            Report rpt = new Report("User Tracking Reversed Transcations", reportParameters, pStartDate, pEndDate);

            Report.Section section = mBuilder.NewSection();

            // Thirteen columns in the order the row loop writes cells. Reason is last, so it is
            // the only column after User.
            section.Columns.Add(mBuilder.NewColumn("Folio", true, false, "", "", 0, 0, 0, ReportBuilder.HorizontalAlignment.Left));
            section.Columns.Add(mBuilder.NewColumn("Effective", true, false, "", "", 0, 0, 0, ReportBuilder.HorizontalAlignment.Left));
            section.Columns.Add(mBuilder.NewColumn("Capture", true, false, "", "", 0, 0, 0, ReportBuilder.HorizontalAlignment.Left));
            section.Columns.Add(mBuilder.NewColumn("Arrival", true, false, "", "", 0, 0, 0, ReportBuilder.HorizontalAlignment.Left));
            section.Columns.Add(mBuilder.NewColumn("Departure", true, false, "", "", 0, 0, 0, ReportBuilder.HorizontalAlignment.Left));
            section.Columns.Add(mBuilder.NewColumn("Name", true, false, "", "", 0, 0, 0, ReportBuilder.HorizontalAlignment.Left));
            section.Columns.Add(mBuilder.NewColumn("Transaction Desc", true, false, "", "", 0, 0, 0, ReportBuilder.HorizontalAlignment.Left));
            // Tax and Amount pass 150 in the argument where every other column, and the same
            // columns in the new-transactions report, pass 0.
            section.Columns.Add(mBuilder.NewColumn("Tax", true, false, "", "", 0, 0, 150, ReportBuilder.HorizontalAlignment.Right));
            section.Columns.Add(mBuilder.NewColumn("Amount", true, false, "", "", 0, 0, 150, ReportBuilder.HorizontalAlignment.Right));
            section.Columns.Add(mBuilder.NewColumn("Account", true, false, "", "", 0, 0, 0, ReportBuilder.HorizontalAlignment.Left));
            section.Columns.Add(mBuilder.NewColumn("Guest", true, false, "", "", 0, 0, 0, ReportBuilder.HorizontalAlignment.Left));
            section.Columns.Add(mBuilder.NewColumn("User", true, false, "", "", 0, 0, 0, ReportBuilder.HorizontalAlignment.Left));
            section.Columns.Add(mBuilder.NewColumn("Reason", true, false, "", "", 0, 0, 0, ReportBuilder.HorizontalAlignment.Left));

            // The rows include the totals row at the end, unless the query failed before reaching
            // it.
            section.Rows.AddRange(UserTrackingReport(pStartDate, pEndDate, pEmployeeID));

            rpt.AddSection(section);
            return rpt;
        }
        /// <summary>
        /// Returns one row per reversed transaction plus a totals row. On an exception it returns
        /// only the rows already built.
        /// </summary>
        private List<Report.Row> UserTrackingReport(DateTime pStartdate, DateTime pEndDate, int pEmployeeID)
        {
            mReservation = new SdhReservation();
            List<Report.Row> rows = new List<Report.Row>();
            // Positions matter: data[9] is the changing user's name built from Change_UserID, and
            // data[10] is ChangeReason. The date filter uses DateChanged, not DateCreated, and
            // requires Cancel_TransactionID to be non-null.
            string strSQL = "SELECT  SdTransactions.ReservationID, SdTransactions.DateEffective, SdTransactions.DateCreated, SdTransactions.ProductID, SdTransactions.Comments, SdTransactions.AccountID, SdTransactions.IsCashSale, (SdTransactions.Tax1),  SdTransactions.Amount, (SELECT (SdUsers.Lastname + ' ' + SdUsers.Firstname) FROM SdUsers (NOLOCK) WHERE SdUsers.UserID=SdTransactions.Change_UserID) AS UserName, SdTransactions.ChangeReason FROM SdTransactions (NOLOCK) LEFT OUTER JOIN SdlProducts (NOLOCK) ON SdTransactions.ProductID = SdlProducts.ProductID WHERE     SdTransactions.DateChanged >= @StartDate AND SdTransactions.DateChanged < @EndDate AND SdTransactions.Cancel_TransactionID IS NOT NULL AND SdTransactions.VenueID=@VenueID";
            // The user filter is on Change_UserID, the user who reversed the transaction. It and
            // the @EmployeeID parameter below are added under the same positive-ID test.
            if (pEmployeeID > 0)
            {
                strSQL += " AND SdTransactions.Change_UserID = @EmployeeID";
            }
            try
            {
                List<Structs.DBParam> param = new List<Structs.DBParam>();
                Structs.DBParam dbParam = new Structs.DBParam();
                dbParam.Name = "@StartDate";
                dbParam.DBType = DbType.DateTime;
                // Only the date part is bound, so the range starts at midnight of the start day
                // whatever time was passed.
                dbParam.Value = pStartdate.Date;
                param.Add(dbParam);
                dbParam = new Structs.DBParam();
                dbParam.Name = "@EndDate";
                dbParam.DBType = DbType.DateTime;
                // One day is added and the SQL compares with <. An end date of day 5 therefore
                // includes changes up to the last instant before 00:00 on day 6.
                dbParam.Value = pEndDate.Date.AddDays(1);
                param.Add(dbParam);
                dbParam = new Structs.DBParam();
                dbParam.Name = "@VenueID";
                dbParam.DBType = DbType.Int32;
                // Restricts the report to the venue that is active in the cache when the report
                // runs.
                dbParam.Value = SdlCache.ActiveVenue.VenueID;
                param.Add(dbParam);
                if (pEmployeeID > 0)
                {
                    dbParam = new Structs.DBParam();
                    dbParam.Name = "@EmployeeID";
                    dbParam.DBType = DbType.Int32;
                    dbParam.Value = pEmployeeID;
                    param.Add(dbParam);
                }
                Report.Row row;

                // Accumulated across the loop and shown only in the totals row.
                decimal decTotalTax = 0;
                decimal decTotalAmount = 0;
                // No ORDER BY is given, so rows appear in whatever order the database returns.
                foreach (DataRow data in HelperClass.GetDataSetTable(HelperClass.GetDataSet2(strSQL, param)).Rows)
                {
                    row = mBuilder.NewRow();
                    // Constructed for every row, including rows whose ReservationID is zero or
                    // less.
                    mReservation = new SdhReservation(Utils.SQLObjectGetId(data[0]));
                    // A non-positive ReservationID gives an empty Folio cell instead of the
                    // number.
                    if (Utils.SQLObjectGetId(data[0]) > 0)
                    {
                        row.Cells.Add(mBuilder.NewCell(Utils.SQLObjectGetId(data[0]).ToString(), -1, Report.EntityTypeEnum.None, false, false, "", "", 0, ReportBuilder.HorizontalAlignment.Left));
                    }
                    else
                    {
                        row.Cells.Add(mBuilder.NewCell("", -1, Report.EntityTypeEnum.None, false, false, "", "", 0, ReportBuilder.HorizontalAlignment.Left));
                    }

                    row.Cells.Add(mBuilder.NewCell(Utils.SQLObjectGetDateTime(data[1]).ToString("dd/MM/yyyy"), -1, Report.EntityTypeEnum.None, false, false, "", "", 0, ReportBuilder.HorizontalAlignment.Left));
                    // Capture shows DateCreated, the original creation time, even though rows were
                    // selected by DateChanged.
                    row.Cells.Add(mBuilder.NewCell(Utils.SQLObjectGetDateTime(data[2]).ToString("dd/MM/yyyy HH:mm:ss"), -1, Report.EntityTypeEnum.None, false, false, "", "", 0, ReportBuilder.HorizontalAlignment.Left));
                    // Without a positive ReservationID, Arrival and Departure stay blank so the
                    // cell count still matches the columns.
                    if (Utils.SQLObjectGetId(data[0]) <= 0)
                    {
                        row.Cells.Add(mBuilder.NewCell("", -1, Report.EntityTypeEnum.None, false, false, "", "", 0, ReportBuilder.HorizontalAlignment.Left));
                        row.Cells.Add(mBuilder.NewCell("", -1, Report.EntityTypeEnum.None, false, false, "", "", 0, ReportBuilder.HorizontalAlignment.Left));
                    }
                    else
                    {
                        row.Cells.Add(mBuilder.NewCell((mReservation.DateArrival.Date).ToString("dd/MM/yyyy"), -1, Report.EntityTypeEnum.None, false, false, "", "", 0, ReportBuilder.HorizontalAlignment.Left));
                        row.Cells.Add(mBuilder.NewCell((mReservation.DateDeparture.Date).ToString("dd/MM/yyyy"), -1, Report.EntityTypeEnum.None, false, false, "", "", 0, ReportBuilder.HorizontalAlignment.Left));
                    }

                    // Product name for the transaction's ProductID, shown under the Name column.
                    row.Cells.Add(mBuilder.NewCell(SdhProducts.GetProductName(Utils.SQLObjectGetId(data[3])), -1, Report.EntityTypeEnum.None, false, false, "", "", 0, ReportBuilder.HorizontalAlignment.Left));
                    row.Cells.Add(mBuilder.NewCell(Utils.SQLObjectGetString(data[4]).Trim(), -1, Report.EntityTypeEnum.None, false, false, "", "", 0, ReportBuilder.HorizontalAlignment.Left));
                    // Formatted with the venue currency symbol and two decimals, e.g. 50 becomes
                    // the symbol, a space and 50.00.
                    row.Cells.Add(mBuilder.NewCell(Utils.SQLObjectGetDecimal(data[7]).ToString(SdlCache.ActiveVenue.CurrencySymbol + " #,##0.00"), -1, Report.EntityTypeEnum.None, false, false, "", "", 0, ReportBuilder.HorizontalAlignment.Right));
                    decTotalTax += Utils.SQLObjectGetDecimal(data[7]);

                    // The sums use the raw decimals, so the totals can differ in the last digit
                    // from the sum of the rounded cells.
                    decTotalAmount += Utils.SQLObjectGetDecimal(data[8]);
                    row.Cells.Add(mBuilder.NewCell(Utils.SQLObjectGetDecimal(data[8]).ToString(SdlCache.ActiveVenue.CurrencySymbol + " #,##0.00"), -1, Report.EntityTypeEnum.None, false, false, "", "", 0, ReportBuilder.HorizontalAlignment.Right));
                    // Blank Account cell when AccountID is zero or less; otherwise the account
                    // name is looked up.
                    if (Utils.SQLObjectGetId(data[5]) > 0)
                    {
                        row.Cells.Add(mBuilder.NewCell(SdlAccount.GetName(Utils.SQLObjectGetId(data[5])), -1, Report.EntityTypeEnum.None, false, false, "", "", 0, ReportBuilder.HorizontalAlignment.Left));
                    }
                    else
                    {
                        row.Cells.Add(mBuilder.NewCell("", -1, Report.EntityTypeEnum.None, false, false, "", "", 0, ReportBuilder.HorizontalAlignment.Left));
                    }
                    // Cash sales show Casual Sales in Guest. Reading a DBNull flag throws, ending
                    // the loop through the catch.
                    if (Convert.ToBoolean(data[6]))
                    {
                        row.Cells.Add(mBuilder.NewCell("Casual Sales", -1, Report.EntityTypeEnum.None, false, false, "", "", 0, ReportBuilder.HorizontalAlignment.Left));
                    }
                    else
                    {

                        // This uses >= 0 rather than > 0, so a ReservationID of 0 still looks up a
                        // last name through the reservation built for that ID.
                        if (Utils.SQLObjectGetId(data[0]) >= 0)
                            row.Cells.Add(mBuilder.NewCell(SdlContact.GetLastName(mReservation.ContactID), -1, Report.EntityTypeEnum.None, false, false, "", "", 0, ReportBuilder.HorizontalAlignment.Left));
                        else
                            row.Cells.Add(mBuilder.NewCell("", -1, Report.EntityTypeEnum.None, false, false, "", "", 0, ReportBuilder.HorizontalAlignment.Left));
                    }
                    // User is the name of the user who made the change, from the Change_UserID
                    // subquery.
                    row.Cells.Add(mBuilder.NewCell(Utils.SQLObjectGetString(data[9]).Trim(), -1, Report.EntityTypeEnum.None, false, false, "", "", 0, ReportBuilder.HorizontalAlignment.Left));
                    // Reason comes from ChangeReason, with surrounding whitespace trimmed.
                    row.Cells.Add(mBuilder.NewCell(Utils.SQLObjectGetString(data[10]).Trim(), -1, Report.EntityTypeEnum.None, false, false, "", "", 0, ReportBuilder.HorizontalAlignment.Left));

                    rows.Add(row);
                }
                // The totals row is appended first and filled afterwards. This works because the
                // list keeps a reference to this Row.
                row = mBuilder.NewRow(-1, Report.EntityTypeEnum.None, true, false, "", "", 0, 0);
                rows.Add(row);
                // Seven empty cells move the totals under Tax and Amount. Account, Guest, User and
                // Reason get no cell in this row.
                row.Cells.Add(mBuilder.NewCell("", -1, Report.EntityTypeEnum.None, false, false, "", "", 0, ReportBuilder.HorizontalAlignment.Left));
                row.Cells.Add(mBuilder.NewCell("", -1, Report.EntityTypeEnum.None, false, false, "", "", 0, ReportBuilder.HorizontalAlignment.Left));
                row.Cells.Add(mBuilder.NewCell("", -1, Report.EntityTypeEnum.None, false, false, "", "", 0, ReportBuilder.HorizontalAlignment.Left));
                row.Cells.Add(mBuilder.NewCell("", -1, Report.EntityTypeEnum.None, false, false, "", "", 0, ReportBuilder.HorizontalAlignment.Left));
                row.Cells.Add(mBuilder.NewCell("", -1, Report.EntityTypeEnum.None, false, false, "", "", 0, ReportBuilder.HorizontalAlignment.Left));
                row.Cells.Add(mBuilder.NewCell("", -1, Report.EntityTypeEnum.None, false, false, "", "", 0, ReportBuilder.HorizontalAlignment.Left));
                row.Cells.Add(mBuilder.NewCell("", -1, Report.EntityTypeEnum.None, false, false, "", "", 0, ReportBuilder.HorizontalAlignment.Left));
                // Totals use the same currency format as the individual Tax and Amount cells.
                row.Cells.Add(mBuilder.NewCell(decTotalTax.ToString(SdlCache.ActiveVenue.CurrencySymbol + " #,##0.00"), -1, Report.EntityTypeEnum.None, false, false, "", "", 0, ReportBuilder.HorizontalAlignment.Right));
                row.Cells.Add(mBuilder.NewCell(decTotalAmount.ToString(SdlCache.ActiveVenue.CurrencySymbol + " #,##0.00"), -1, Report.EntityTypeEnum.None, false, false, "", "", 0, ReportBuilder.HorizontalAlignment.Right));

            }
            catch (Exception ex)
            {
                // Failures are only logged. The method still returns the list, which then lacks
                // the totals row if the error came first.
                Utils.WriteLog(ex, Utils.LogType.Normal);
            }
            return rows;
        }
    }
}
