/*
 * Builds a one-section report of the text messages sent for the active venue between two dates.
 * QuotesReport sets the title, the description line and four columns through the shared builder.
 * It then fills the rows from GetSMSReport, which queries SdSMS and turns each result row into
 * four text cells in the same order as the columns. Query failures are logged, not thrown, so the
 * report still comes back with whatever rows were built.
 */
using System;
using System.Collections.Generic;

namespace TorteBex.FrontDesk
{
    public class SMS
    {
        /// <summary>
        /// One builder per instance supplies the section, columns, rows and cells for both methods.
        /// </summary>
        private BelraBex.ReportBuilder mBuilder;

        public SMS()
        {
            mBuilder = new BelraBex.ReportBuilder();
        }

        public BelraBex.Report QuotesReport(DateTime pStartDate, DateTime pEndDate)
        {
            List<string> lSubjects = new List<string>();
            lSubjects.Add("SMS");
            lSubjects.Add("This report generates a list of all SMSs sent, where the effective date falls between the user specified period.");
            BelraBex.Report lReport = new BelraBex.Report("SMS", lSubjects, pStartDate, pEndDate);

            BelraBex.Report.Section lSection = mBuilder.NewSection();
            lSection.Columns.Add(mBuilder.NewColumn("Date", true, false));
            lSection.Columns.Add(mBuilder.NewColumn("Guest Name", true, false));
            lSection.Columns.Add(mBuilder.NewColumn("Tel Number", true, false));
            lSection.Columns.Add(mBuilder.NewColumn("Message", true, false));
            // The cells made in GetSMSReport must stay in the column order above: date, guest
            // name, number, message.
            lSection.Rows.AddRange(GetSMSReport(pStartDate, pEndDate));

            lReport.AddSection(lSection);
            return lReport;
        }

        private List<BelraBex.Report.Row> GetSMSReport(DateTime pStartdate, DateTime pEndDate)
        {
            List<BelraBex.Report.Row> lReports = new List<BelraBex.Report.Row>();
            // The venue ID is read from the cache at call time and compared with ClientID. Both
            // date bounds are passed as midnight values, so DateSend is compared against 00:00 on
            // each day.
            string lFilter = " WHERE DateSend>=@StartDate AND DateSend<=@EndDate AND ClientID=" + BelraBex.SdlCache.ActiveVenue.VenueID.ToString();
            try
            {
                List<BelraBex.Structs.DBParam> lSqlParams = new List<BelraBex.Structs.DBParam>
                {
                    new BelraBex.Structs.DBParam
                    {
                        Name = "@StartDate",
                        DBType = System.Data.DbType.DateTime,
                        Value = pStartdate.Date
                    },
                    new BelraBex.Structs.DBParam
                    {
                        Name = "@EndDate",
                        DBType = System.Data.DbType.DateTime,
                        Value = pEndDate.Date
                    }
                };
                System.Data.DataTable lSMSs = HelperClass.GetDataSetTable(HelperClass.GetDataSet2(
                    "SELECT DateSend, GuestName, TelNumber, Message FROM SdSMS (NOLOCK)" + lFilter + " ORDER BY DateSend", lSqlParams));
                foreach (System.Data.DataRow lSMS in lSMSs.Rows)
                {
                    BelraBex.Report.Row lRow = mBuilder.NewRow();
                    // Cell positions follow the SELECT list. The custom format prints day, month,
                    // year, hour and minute, and '/' and ':' are replaced by the current culture's
                    // separators.
                    lRow.Cells.Add(mBuilder.NewCell(SBase.Utils.SQLObjectGetDateTime(lSMS[0]).ToString("dd/MM/yyyy HH:mm")));
                    lRow.Cells.Add(mBuilder.NewCell(SBase.Utils.SQLObjectGetString(lSMS[1])));
                    lRow.Cells.Add(mBuilder.NewCell(SBase.Utils.SQLObjectGetString(lSMS[2])));
                    lRow.Cells.Add(mBuilder.NewCell(SBase.Utils.SQLObjectGetString(lSMS[3])));
                    lReports.Add(lRow);
                }
            }
            catch (Exception expt)
            {
                SBase.Utils.WriteLog(expt, SBase.Utils.LogType.FatalError);
            }
            return lReports;
        }
    }
}
