/*
 * Builds a two-section report of daily room figures from the HistoryForecastReport stored
 * procedure: a history section for days before today and a forecast section for days from today
 * on. HistoryAndForecastReport lays out sixteen right-aligned columns for each section and fills
 * them through loadHistory. loadForecast calls loadHistory again with its forecast flag set, so
 * the procedure runs twice with the same parameters. Each run passes the date range and three
 * reservation status values, reads the first row of every result table, and keeps only the rows
 * whose date is on the requested side of today. One ReportBuilder, held in mBuilder, makes every
 * section, column, row and cell.
 */
using DatabaseHandlers;
using DatabaseHandlers.DatabaseInterface;

using SBase;

using BelraBex;
using BelraBex.Structs;

using System;
using System.Data;
using System.Data.Common;
using System.Data.SqlClient;
using System.Collections.Generic;
using static BelraBex.Report;

namespace TorteBex.Reservations
{
    public class HistoryAndForecast
    {

        /// <summary>
        /// Set once in the constructor and shared by every method to make sections, columns, rows
        /// and cells.
        /// </summary>
        ReportBuilder mBuilder;
        public HistoryAndForecast()
        {
            mBuilder = new ReportBuilder();
        }
        public Report HistoryAndForecastReport(DateTime pStartDate, DateTime pEndDate)
        {
            List<string> lst = new List<string>();
            lst.Add("History And Forecast");
            lst.Add("This report selects all reservations that fall within the period selected and are related to reservations only.");
            lst.Add("Both dates are inclusive. e.g. If you select the arrival date option it will select all reservations where the arrival date falls on or within the dates selected.");

            // The dates shown in the report header are the arguments as given; loadHistory later
            // sends only their date parts.
            var myReport = new Report("History And Forecast", lst, pStartDate, pEndDate);

            //add 1 custom title section
            ReportBuilder.HorizontalAlignment ha;
            ha = ReportBuilder.HorizontalAlignment.Right;
            Section sect = mBuilder.NewSection();
            // The sixteen header columns are added in this order, the order of the cells that
            // loadHistory adds.
            sect.Columns.Add(mBuilder.NewColumn("Date", true, false, "", "", 0, 0, 0, ha));
            sect.Columns.Add(mBuilder.NewColumn("Sold Rooms", true, false, "", "", 0, 0, 0, ha));
            sect.Columns.Add(mBuilder.NewColumn("Out Of Service Rooms", true, false, "", "", 0, 0, 0, ha));
            sect.Columns.Add(mBuilder.NewColumn("Available Rooms to sell", true, false, "", "", 0, 0, 0, ha));
            sect.Columns.Add(mBuilder.NewColumn("Arrival Rooms", true, false, "", "", 0, 0, 0, ha));
            sect.Columns.Add(mBuilder.NewColumn("Complimentary Rooms", true, false, "", "", 0, 0, 0, ha));
            sect.Columns.Add(mBuilder.NewColumn("Single Confirmed", true, false, "", "", 0, 0, 0, ha));
            sect.Columns.Add(mBuilder.NewColumn("Group Confirmed", true, false, "", "", 0, 0, 0, ha));
            sect.Columns.Add(mBuilder.NewColumn("Occupancy %", true, false, "", "", 0, 0, 0, ha));
            sect.Columns.Add(mBuilder.NewColumn("Room Revenue", true, false, "", "", 0, 0, 0, ha));
            sect.Columns.Add(mBuilder.NewColumn("Room Revenue Excl", true, false, "", "", 0, 0, 0, ha));
            sect.Columns.Add(mBuilder.NewColumn("Average Rate (Excl.)", true, false, "", "", 0, 0, 0, ha));
            sect.Columns.Add(mBuilder.NewColumn("Departure Rooms", true, false, "", "", 0, 0, 0, ha));
            sect.Columns.Add(mBuilder.NewColumn("Adults", true, false, "", "", 0, 0, 0, ha));
            sect.Columns.Add(mBuilder.NewColumn("Children", true, false, "", "", 0, 0, 0, ha));
            sect.Columns.Add(mBuilder.NewColumn("Adults & Children", true, false, "", "", 0, 0, 0, ha));

            // Each row loadHistory returns carries sixteen cells, which are matched to these
            // columns by position.
            sect.Rows.AddRange(this.loadHistory(pStartDate, pEndDate));
            myReport.AddSection(sect);

            // The forecast section has one "Forecast" heading and fifteen blank ones, so its
            // sixteen-cell rows line up with the headings of the section above.
            sect = mBuilder.NewSection();
            sect.Columns.Add(mBuilder.NewColumn("Forecast", true, false, "", "", 0, 0, 0, ha));
            sect.Columns.Add(mBuilder.NewColumn("", true, false, "", "", 0, 0, 0, ha));
            sect.Columns.Add(mBuilder.NewColumn("", true, false, "", "", 0, 0, 0, ha));
            sect.Columns.Add(mBuilder.NewColumn("", true, false, "", "", 0, 0, 0, ha));
            sect.Columns.Add(mBuilder.NewColumn("", true, false, "", "", 0, 0, 0, ha));
            sect.Columns.Add(mBuilder.NewColumn("", true, false, "", "", 0, 0, 0, ha));
            sect.Columns.Add(mBuilder.NewColumn("", true, false, "", "", 0, 0, 0, ha));
            sect.Columns.Add(mBuilder.NewColumn("", true, false, "", "", 0, 0, 0, ha));
            sect.Columns.Add(mBuilder.NewColumn("", true, false, "", "", 0, 0, 0, ha));
            sect.Columns.Add(mBuilder.NewColumn("", true, false, "", "", 0, 0, 0, ha));
            sect.Columns.Add(mBuilder.NewColumn("", true, false, "", "", 0, 0, 0, ha));
            sect.Columns.Add(mBuilder.NewColumn("", true, false, "", "", 0, 0, 0, ha));
            sect.Columns.Add(mBuilder.NewColumn("", true, false, "", "", 0, 0, 0, ha));
            sect.Columns.Add(mBuilder.NewColumn("", true, false, "", "", 0, 0, 0, ha));
            sect.Columns.Add(mBuilder.NewColumn("", true, false, "", "", 0, 0, 0, ha));
            sect.Columns.Add(mBuilder.NewColumn("", true, false, "", "", 0, 0, 0, ha));

            // This second call runs the stored procedure again rather than reusing the history
            // result.
            sect.Rows.AddRange(this.loadForecast(pStartDate, pEndDate));
            myReport.AddSection(sect);

            return myReport;
        }

        /// <summary>
        /// Returns one row per day before today, or with pForecast one row per day from today on.
        /// </summary>
        private List<Report.Row> loadHistory(DateTime pStartdate, DateTime pEndDate, bool pForecast = false)
        {
            List<Report.Row> myRows = new List<Row>();
            DataSet ds;
            DBParam curParam;
            List<DBParam> lstParams = new List<DBParam>();
            curParam = new DBParam();
            curParam.Name = "@StartDate";
            curParam.DBType = DbType.DateTime;
            // Only the date part is sent, so any time of day on either argument is dropped.
            curParam.Value = pStartdate.Date;
            lstParams.Add(curParam);

            curParam = new DBParam();
            curParam.Name = "@EndDate";
            curParam.DBType = DbType.DateTime;
            curParam.Value = pEndDate.Date;
            lstParams.Add(curParam);

            curParam = new DBParam();
            //record status
            curParam.Name = "@Blocked";
            curParam.DBType = DbType.Int32;
            // The three status parameters carry the integer values of
            // RESERVATION_RECORD_STATUS_ENUM members, so the procedure receives plain numbers.
            curParam.Value = (int)RESERVATION_RECORD_STATUS_ENUM.Blocked;
            lstParams.Add(curParam);

            curParam = new DBParam();
            //record status
            curParam.Name = "@Provisional";
            curParam.DBType = DbType.Int32;
            curParam.Value = (int)RESERVATION_RECORD_STATUS_ENUM.Provisional;
            lstParams.Add(curParam);

            curParam = new DBParam();
            //record status
            curParam.Name = "@Complimentary";
            curParam.DBType = DbType.Int32;
            curParam.Value = (int)RESERVATION_RECORD_STATUS_ENUM.Complimentary;
            lstParams.Add(curParam);

            using (IDatabase pDatabase = DatabaseHandler.GetDatabaseHandler())
            {
                // The command is named and given its timeout, type and all five parameters before
                // CreateAdapter is called. Fill runs before the database handle is disposed, and
                // the rows are read afterwards from the filled DataSet.
                pDatabase.CreateCommand("HistoryForecastReport");
                pDatabase.SetCommandTimeout(0);
                pDatabase.SetCommandType(CommandType.StoredProcedure);
                foreach (DBParam dbp in lstParams)
                {
                    pDatabase.AddParameter(dbp.Name, dbp.DBType, dbp.Value);
                }

                using (DbDataAdapter cmd = pDatabase.CreateAdapter())
                {
                    ds = new DataSet();
                    cmd.Fill(ds);
                }
            }
            // Each result table is handled on its own and gives at most one report row.
            foreach (DataTable item in ds.Tables)
            {
                Int32 percentage = 0;
                Int32 roomTotal = 0;
                Int32 rmavailable = 0;
                Int32 sold = 0;

                int i = 0;

                // i is never changed, so only the first row of each table is read.
                DataRow currentRow = item.Rows[i];

                //Check if to prin row
                DateTime date = Utils.SQLObjectGetDateTime(currentRow[(int)Utils.UpcomingEnum.dEnd]);

                Report.Row report;
                // The row is made before the date test and is simply dropped when the test fails.
                report = mBuilder.NewRow();
                // History takes the days before today, the forecast the days from today. The
                // comparison uses the local machine clock.
                if ((date.Date >= DateTime.Now.Date) == pForecast)
                {
                    // For example, with pForecast false a row dated yesterday is kept and one
                    // dated today is skipped; with pForecast true it is the other way round.
                    int rm_soldcount = Utils.SQLObjectGetId(currentRow[(int)Utils.HistoryReport.Sold]);

                    int complimentaryCount = Utils.SQLObjectGetId(currentRow[(int)Utils.HistoryReport.Comp]);
                    int outOfOrder = Utils.SQLObjectGetId(currentRow[(int)Utils.HistoryReport.OutOFService]);
                    // Revenue comes through the same integer reader as the counts, so its cell
                    // shows a whole number with no currency format.
                    int revenue = Utils.SQLObjectGetId(currentRow[(int)Utils.HistoryReport.Revenue]);
                    int arrival = Utils.SQLObjectGetId(currentRow[(int)Utils.HistoryReport.ArrivalCount]);
                    int singlecount = Utils.SQLObjectGetId(currentRow[(int)Utils.HistoryReport.SingleCount]);
                    int dept = Utils.SQLObjectGetId(currentRow[(int)Utils.HistoryReport.DepturCount]);
                    int groupcount = Utils.SQLObjectGetId(currentRow[(int)Utils.HistoryReport.GroupCount]);

                    // With Total 50, rm_available 45 and Sold 30, avail is 20 and sold_avail is
                    // 15; only sold_avail is shown, under Available Rooms to sell.
                    int avail = Utils.SQLObjectGetId(currentRow[(int)Utils.HistoryReport.Total]) - rm_soldcount;
                    int sold_avail = Utils.SQLObjectGetId(currentRow[(int)Utils.HistoryReport.rm_available]) - rm_soldcount;

                    roomTotal += avail;
                    rmavailable += avail;
                    sold += sold_avail;
                    percentage += sold_avail;

                    // The date cell is dd/MM/yyyy, with the separator taken from the current
                    // culture, followed by the first three letters of the DayOfWeek name, such as
                    // Mon.
                    report.Cells.Add(mBuilder.NewCell(date.ToString("dd/MM/yyyy") + " " + date.DayOfWeek.ToString().Substring(0, 3)));
                    // One cell under each of the sixteen headings; a heading for which no value is read stays empty.
                    report.Cells.Add(mBuilder.NewCell(rm_soldcount.ToString()));
                    report.Cells.Add(mBuilder.NewCell(outOfOrder.ToString()));
                    report.Cells.Add(mBuilder.NewCell(sold_avail.ToString()));
                    report.Cells.Add(mBuilder.NewCell(arrival.ToString()));
                    report.Cells.Add(mBuilder.NewCell(complimentaryCount.ToString()));
                    report.Cells.Add(mBuilder.NewCell(singlecount.ToString()));
                    report.Cells.Add(mBuilder.NewCell(groupcount.ToString()));
                    // The cells left empty sit under Occupancy %, Room Revenue Excl, Average Rate
                    // (Excl.), Adults, Children and Adults & Children.
                    report.Cells.Add(mBuilder.NewCell(""));
                    report.Cells.Add(mBuilder.NewCell(revenue.ToString()));
                    report.Cells.Add(mBuilder.NewCell(""));
                    report.Cells.Add(mBuilder.NewCell(""));
                    // Departure Rooms is placed between the blank rate cells and the blank
                    // guest-count cells, matching its column position.
                    report.Cells.Add(mBuilder.NewCell(dept.ToString()));
                    report.Cells.Add(mBuilder.NewCell(""));
                    report.Cells.Add(mBuilder.NewCell(""));
                    report.Cells.Add(mBuilder.NewCell(""));
                    myRows.Add(report);
                }
            }
            // Rows keep the order of the result tables. The list is empty when no table's date is
            // on the requested side of today.
            return myRows;
        }
        /// <summary>
        /// The days of the range from today on, from the same procedure as the history.
        /// </summary>
        private List<Report.Row> loadForecast(DateTime pStartdate, DateTime pEndDate)
        {
            // Passing true makes loadHistory keep the days from today on, with the same dates and
            // status values sent to the procedure.
            return loadHistory(pStartdate, pEndDate, true);
        }
    }
}
