/*
 * Lists reservations with status id 2, a non-zero guest or company balance and no
 * Conf_ReservationID, as a seven-column section followed by a totals row.
 * InHouseGuestBalanceReport sets up the columns and takes its rows from InHouseReport.
 * InHouseReport runs one fixed SQL query, formats each result row by column position and sums both
 * balances as it goes. Errors are logged and cut the row list short instead of failing the report.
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
using System.Linq;

using static BelraBex.Report;

namespace TorteBex.Reservations
{
   public class InHouseGuestBalance
    {
        ReportBuilder mBuilder;
        public InHouseGuestBalance()
        {
            mBuilder = new ReportBuilder();
        }


        public Report InHouseGuestBalanceReport()
        {
            List<string> lst = new List<string>();
            lst.Add("In-House Guest Balance");
            lst.Add("This report generates a list of all reservations where the status of ");
            lst.Add("the reservation is in-house and the reservation has a balance.");

            // The report has no date range of its own, so both dates are the current moment.
            var myReport = new Report("In-House Guest Balance", lst, DateTime.Now, DateTime.Now);

            //add 1 custom title section
            ReportBuilder.HorizontalAlignment ha;
            ha = ReportBuilder.HorizontalAlignment.Left;
            Section sect = mBuilder.NewSection();
            sect.Columns.Add(mBuilder.NewColumn("Folio", true, false, "", "", 0, 0, 0, ha));
            sect.Columns.Add(mBuilder.NewColumn("Room", true, false, "", "", 0, 0, 0, ha));
            sect.Columns.Add(mBuilder.NewColumn("Room Description", true, false, "", "", 0, 0, 0, ha));
            sect.Columns.Add(mBuilder.NewColumn("Arrival Date", true, false, "", "", 0,0,0,ha));
            sect.Columns.Add(mBuilder.NewColumn("Departure Date", true, false, "", "", 0, 0, 0, ha));
            //add custom formatting for currency fields
            ha = ReportBuilder.HorizontalAlignment.Right;
            sect.Columns.Add(mBuilder.NewColumn("Guest Balance", true, false, "", "", 0, 0, 0, ha));
            sect.Columns.Add(mBuilder.NewColumn("Company Balance", true, false, "", "", 0, 0, 0, ha));

            sect.Rows.AddRange(this.InHouseReport());
            myReport.AddSection(sect);

            return myReport;
        }

        private List<Report.Row> InHouseReport()
        {
            List<Report.Row> lst = new List<Row>();
            // Utils.InhouseGuestReport indexes into this SELECT list by position, so reordering
            // its columns changes which value lands in each cell. Negative balances also qualify,
            // because the test is only for non-zero. Rows come ordered by arrival, then by
            // departure.
            string SQL = @"SELECT ContactID, ReservationID, (SELECT RM.Name FROM GarletorProducts RM WHERE RM.ProductID=SdReservations.ProductID), (SELECT Description from GarletorProducts (NOLOCK) where ProductID = SdReservations.ProductID) as Description, DateArrival, DateDepart, BalanceGuest, BalanceCompany FROM SdReservations " +
                        " WHERE ReservationStatusID = 2 AND (BalanceGuest != 0 OR BalanceCompany != 0) AND Conf_ReservationID IS NULL ORDER BY DateArrival, DateDepart";
            try
            {
                List<DBParam> lstParams = new List<DBParam>();
                Report.Row report;


                // The query has no parameters, so the parameter list passed is empty.
                DataTable filteredValues = HelperClass.GetDataSetTable(HelperClass.GetDataSet2(SQL, lstParams));
                decimal IGT = 0;
                decimal CGT = 0;


                foreach (DataRow Row in filteredValues.Rows)
                {
                    // ContactID is attached to the row through NewRow and is not shown; the Folio
                    // cell shows the ReservationID.
                    report = mBuilder.NewRow(Utils.SQLObjectGetId(Row[(int)Utils.InhouseGuestReport.ContactID]), default(EntityTypeEnum));
                    report.Cells.Add(mBuilder.NewCell(Utils.SQLObjectGetId(Row[(int)Utils.InhouseGuestReport.ReservationID]).ToString()));
                    report.Cells.Add(mBuilder.NewCell(Utils.SQLObjectGetString(Row[(int)Utils.InhouseGuestReport.RoomNo])));
                    report.Cells.Add(mBuilder.NewCell(Utils.SQLObjectGetString(Row[(int)Utils.InhouseGuestReport.RoomDescription])));
                    report.Cells.Add(mBuilder.NewCell(Utils.SQLObjectGetDateTime(Row[(int)Utils.InhouseGuestReport.Arrival]).ToString("dd/MM/yyyy")));
                    report.Cells.Add(mBuilder.NewCell(Utils.SQLObjectGetDateTime(Row[(int)Utils.InhouseGuestReport.Depart]).ToString("dd/MM/yyyy")));
                    // With a currency symbol of R, a balance of 1234.5 shows as R 1,234.50 and
                    // -1234.5 as -R 1,234.50. The grouping and decimal marks follow the current
                    // culture.
                    report.Cells.Add(mBuilder.NewCell(Utils.SQLObjectGetDecimal(Row[(int)Utils.InhouseGuestReport.BalanceGuest]).ToString(GarletorCache.ActiveVenue.CurrencySymbol + " #,##0.00")));
                    report.Cells.Add(mBuilder.NewCell(Utils.SQLObjectGetDecimal(Row[(int)Utils.InhouseGuestReport.BalanceCompany]).ToString(GarletorCache.ActiveVenue.CurrencySymbol + " #,##0.00")));
                    lst.Add(report);
                    // The totals add the unrounded decimals, so a total can differ slightly from
                    // the sum of the two-decimal cells above it.
                    IGT += Utils.SQLObjectGetDecimal(Row[(int)Utils.InhouseGuestReport.BalanceGuest]);
                    CGT += Utils.SQLObjectGetDecimal(Row[(int)Utils.InhouseGuestReport.BalanceCompany]);
                }

                // The totals row is added even when no reservation matches, and then shows zero
                // under both balances. It goes into the list before its cells are added, and the
                // cells still appear because the list holds that same row object.
                report = mBuilder.NewRow(-1,EntityTypeEnum.unknown,true);
                lst.Add(report);
                // Five empty cells move the two totals under Guest Balance and Company Balance.
                report.Cells.Add(mBuilder.NewCell(""));
                report.Cells.Add(mBuilder.NewCell(""));
                report.Cells.Add(mBuilder.NewCell(""));
                report.Cells.Add(mBuilder.NewCell(""));
                report.Cells.Add(mBuilder.NewCell(""));
                report.Cells.Add(mBuilder.NewCell(IGT.ToString(GarletorCache.ActiveVenue.CurrencySymbol + " #,##0.00")));
                report.Cells.Add(mBuilder.NewCell(CGT.ToString(GarletorCache.ActiveVenue.CurrencySymbol + " #,##0.00")));

            }
            catch (Exception e)
            {
                // After logging, whatever rows were built are returned. A failed query leaves the
                // list empty, and a failure inside the loop leaves the earlier rows without a
                // totals row.
                Utils.WriteLog(e, Utils.LogType.exception);
            }
            return lst;
        }
    }
}
