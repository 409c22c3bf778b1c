/*
 * Builds a tabular report of active reservations that overlap a date range, showing each guest's
 * contact details and several venue-configurable fields. ReservationContactReport defines fourteen
 * column headers and takes its rows from ResContactReport. ResContactReport runs a parameterised
 * SQL query and maps each result row to cells. Cells are added in the same order as the headers,
 * so the two lists must be changed together. Any exception while querying or building rows is
 * logged, and the rows built up to that point are returned instead of the error.
 */
using DatabaseHandlers;
using BelraBex;
using SBase;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Text;
using System.Windows.Forms;

namespace TorteBex.Reservations
    {
    public class ReservationContact
        {
        /// <summary>
        /// Created once per instance and used by both methods to make sections, columns, rows and
        /// cells.
        /// </summary>
        private ReportBuilder mBuilder;
        public ReservationContact()
            { mBuilder = new ReportBuilder(); }

        /// <summary>
        /// The details list supplies the report title and description, and the date pair is passed
        /// to the report as its range.
        /// </summary>
        public Report ReservationContactReport(DateTime pStartDate, DateTime pEndDate)
            {
            List<string> _Details = new List<string>();
            _Details.Add("Reservation Contact");
            _Details.Add("This report lists all reservations with the main contact details for the dates specified by the user.");
            Report _Report = new Report("Reservation Contact", _Details, pStartDate, pEndDate);
            Report.Section _Section = mBuilder.NewSection();
            // Fourteen columns are added. Each row from ResContactReport has its cells in exactly
            // this order, so inserting or moving a column here needs the same change in the row
            // loop.
            _Section.Columns.Add(mBuilder.NewColumn("Folio", true, false, "", "", 0, 0, 0, ReportBuilder.HorizontalAlignment.Left));
            _Section.Columns.Add(mBuilder.NewColumn("Arrival", true, false, "", "", 0, 0, 0, ReportBuilder.HorizontalAlignment.Left));
            _Section.Columns.Add(mBuilder.NewColumn("Departure", true, false, "", "", 0, 0, 0, ReportBuilder.HorizontalAlignment.Left));
            _Section.Columns.Add(mBuilder.NewColumn("Guest Name", true, false, "", "", 0, 0, 0, ReportBuilder.HorizontalAlignment.Left));
            _Section.Columns.Add(mBuilder.NewColumn("Guest Surname", true, false, "", "", 0, 0, 0, ReportBuilder.HorizontalAlignment.Left));
            _Section.Columns.Add(mBuilder.NewColumn("Mobile Number", true, false, "", "", 0, 0, 0, ReportBuilder.HorizontalAlignment.Left));
            _Section.Columns.Add(mBuilder.NewColumn("Email Address", true, false, "", "", 0, 0, 0, ReportBuilder.HorizontalAlignment.Left));
            _Section.Columns.Add(mBuilder.NewColumn("City/Town", true, false, "", "", 0, 0, 0, ReportBuilder.HorizontalAlignment.Left));
            // The last six headers are the active venue's label texts, so their captions follow
            // venue settings. In order, they pair with query columns 6, 13, 7, 8, 9 and 10.
            _Section.Columns.Add(mBuilder.NewColumn(GarletorCache.ActiveVenue.ContactText1, true, false, "", "", 0, 0, 0, ReportBuilder.HorizontalAlignment.Left));
            _Section.Columns.Add(mBuilder.NewColumn(GarletorCache.ActiveVenue.ContactText2, true, false, "", "", 0, 0, 0, ReportBuilder.HorizontalAlignment.Left));
            _Section.Columns.Add(mBuilder.NewColumn(GarletorCache.ActiveVenue.ReservationText1, true, false, "", "", 0, 0, 0, ReportBuilder.HorizontalAlignment.Left));
            _Section.Columns.Add(mBuilder.NewColumn(GarletorCache.ActiveVenue.ReservationText2, true, false, "", "", 0, 0, 0, ReportBuilder.HorizontalAlignment.Left));
            _Section.Columns.Add(mBuilder.NewColumn(GarletorCache.ActiveVenue.ReservationText3, true, false, "", "", 0, 0, 0, ReportBuilder.HorizontalAlignment.Left));
            _Section.Columns.Add(mBuilder.NewColumn(GarletorCache.ActiveVenue.ReservationText4, true, false, "", "", 0, 0, 0, ReportBuilder.HorizontalAlignment.Left));
            // If the query fails, the section is still added, with whatever rows were built before
            // the failure, possibly none.
            _Section.Rows.AddRange(ResContactReport(pStartDate, pEndDate));
            _Report.AddSection(_Section);
            return _Report;
            }

        private List<Report.Row> ResContactReport(DateTime pStartDate, DateTime pEndDate)
            {
            List<Report.Row> _Rows = new List<Report.Row>();
            StringBuilder _QrySb = new StringBuilder();
            // Each trailing number is the result-column index that the row loop reads by position.
            // Reordering or inserting a selected column shifts those indexes.
            _QrySb.Append("SELECT R.ReservationID"); //0
            _QrySb.Append(",C.FirstName"); //1
            _QrySb.Append(",C.LastName"); //2
            _QrySb.Append(",C.TelNumberCell"); //3
            _QrySb.Append(",C.EmailAddress"); //4
            // The postal city is used, and the home city only when the postal city is NULL; an
            // empty postal city is kept as is.
            _QrySb.Append(",ISNULL(C.AddressPostalCity, C.AddressHomeCity)"); //5
            // These scalar subqueries turn lookup IDs into names and yield NULL when no lookup row
            // matches. Most lookup tables are resolved through GetSharedTableName, while the one
            // at index 9 is named directly.
            _QrySb.Append(",(SELECT T.Name FROM " + GarletorCache.GetSharedTableName("GarletorContactText1s") + " T (NOLOCK) WHERE T.ContactText1ID=C.ContactText1ID)"); //6
            _QrySb.Append(",(SELECT M.Name FROM " + GarletorCache.GetSharedTableName("GarletorMarketCategories") + " M (NOLOCK) WHERE M.MarketCategoryID=R.MarketCategoryID)"); //7
            _QrySb.Append(",R.UserField1"); //8
            _QrySb.Append(",(SELECT T.Name FROM GarletorReservationText3s T (NOLOCK) WHERE T.ReservationText3ID=R.ReservationText3ID)"); //9 
            _QrySb.Append(",R.UserField3");//10
            _QrySb.Append(",R.DateArrival"); //11
            _QrySb.Append(",R.DateDepart");//12
            _QrySb.Append(",(SELECT T.Name FROM " + GarletorCache.GetSharedTableName("GarletorContactText2s") + " T (NOLOCK) WHERE T.ContactText2ID=C.ContactText2ID)"); //13
            _QrySb.Append(" FROM SdReservations R (NOLOCK)");
            _QrySb.Append(" INNER JOIN " + GarletorCache.GetSharedTableName("SdContacts") + " C ON C.ContactID = R.ContactID");
            // Overlap test: a stay is included if it departs after the start and arrives before
            // the end. With a 10th to 12th range, a stay from the 8th to the 10th is left out, and
            // one from the 11th to the 15th is kept.
            _QrySb.Append(" WHERE R.DateDepart > @StartDate AND R.DateArrival < @EndDate");
            _QrySb.Append(" AND R.IsActive = " + DatabaseHandler.SQLBoolean(true));
            // Contacts whose last name is exactly 'Out of Service' are excluded.
            _QrySb.Append(" AND C.Lastname != 'Out of Service'");
            _QrySb.Append(" ORDER BY R.ReservationID");
            try
                {
                List<BelraBex.Structs.DBParam> _Parameters = new List<BelraBex.Structs.DBParam>();
                // Both parameters take only the date part, so each bound is midnight of the chosen
                // day, whatever time the caller passed.
                _Parameters.Add(new BelraBex.Structs.DBParam() { Name = "@StartDate", DBType = System.Data.DbType.DateTime, Value = pStartDate.Date });
                _Parameters.Add(new BelraBex.Structs.DBParam() { Name = "@EndDate", DBType = System.Data.DbType.DateTime, Value = pEndDate.Date });
                DataTable _Data = HelperClass.GetDataSetTable(HelperClass.GetDataSet2(_QrySb.ToString(), _Parameters));
                Report.Row row;
                foreach (DataRow dr in _Data.Rows)
                    {
                    row = mBuilder.NewRow();
                    // Cells follow header order, not query order: arrival and departure (11, 12)
                    // come right after the folio, and index 13 follows index 6. Dates are
                    // formatted as day/month/year.
                    row.Cells.Add(mBuilder.NewCell(Utils.SQLObjectGetId(dr[0]).ToString()));
                    row.Cells.Add(mBuilder.NewCell(Utils.SQLObjectGetDateTime(dr[11]).ToString("dd/MM/yyyy")));
                    row.Cells.Add(mBuilder.NewCell(Utils.SQLObjectGetDateTime(dr[12]).ToString("dd/MM/yyyy")));
                    row.Cells.Add(mBuilder.NewCell(Utils.SQLObjectGetString(dr[1])));
                    row.Cells.Add(mBuilder.NewCell(Utils.SQLObjectGetString(dr[2])));
                    row.Cells.Add(mBuilder.NewCell(Utils.SQLObjectGetString(dr[3])));
                    row.Cells.Add(mBuilder.NewCell(Utils.SQLObjectGetString(dr[4])));
                    row.Cells.Add(mBuilder.NewCell(Utils.SQLObjectGetString(dr[5])));
                    row.Cells.Add(mBuilder.NewCell(Utils.SQLObjectGetString(dr[6])));
                    row.Cells.Add(mBuilder.NewCell(Utils.SQLObjectGetString(dr[13])));
                    row.Cells.Add(mBuilder.NewCell(Utils.SQLObjectGetString(dr[7])));
                    row.Cells.Add(mBuilder.NewCell(Utils.SQLObjectGetString(dr[8])));
                    row.Cells.Add(mBuilder.NewCell(Utils.SQLObjectGetString(dr[9])));
                    row.Cells.Add(mBuilder.NewCell(Utils.SQLObjectGetString(dr[10])));
                    _Rows.Add(row);
                    }
                }
            catch (Exception ex)
                { Utils.WriteLog(ex, Utils.LogType.SystemError); }
            return _Rows;
            }
        }
    }
