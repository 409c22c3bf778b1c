/*
 * Builds the "Current Reservations" report from reservations that overlap a date range.
 * ActiveReservationsReport lays out twelve columns in one section and takes its rows from
 * ActiveResReport. ActiveResReport queries the database, turns each result row into twelve cells
 * in the same order, and appends a totals row for the guest and company balances. If the query or
 * a row fails, the error is logged and the rows built so far are returned, so the report may be
 * empty or lack its totals row.
 */
using System;
using System.Collections.Generic;
using System.Data;
using SBase;
using BelraBex;
using BelraBex.Structs;

namespace TorteBex.Reservations
{
    public class ActiveReservations
    {

        /// <summary>
        /// One builder, shared by both methods, creates every section, column, row and cell of the
        /// report.
        /// </summary>
        private ReportBuilder mBuilder;

        #region Constructors

        public ActiveReservations()
        {
            mBuilder = new ReportBuilder();
        }

        #endregion Constructors

        #region Report Creation

        public Report ActiveReservationsReport(DateTime pStartDate, DateTime pEndDate)
        {
            List<string> headers = new List<string>() { "Current Reservations", "All active reservations between user selected dates (not cancelled reservations)." };
            Report report = new Report("Current Reservations", headers, pStartDate, pEndDate);
            Report.Section section = mBuilder.NewSection();
            section.Columns.Add(mBuilder.NewColumn("Folio"));
            section.Columns.Add(mBuilder.NewColumn("Arrival"));
            section.Columns.Add(mBuilder.NewColumn("Departure"));
            section.Columns.Add(mBuilder.NewColumn("Guest"));
            section.Columns.Add(mBuilder.NewColumn("Adults"));
            section.Columns.Add(mBuilder.NewColumn("Children"));
            section.Columns.Add(mBuilder.NewColumn("Booked By"));
            // The two balance columns are right-aligned to line up with the right-aligned balance
            // cells and totals that ActiveResReport adds.
            section.Columns.Add(mBuilder.NewColumn("Guest Balance", true, false, "", "", 0, 0, 0, ReportBuilder.HorizontalAlignment.Right));
            section.Columns.Add(mBuilder.NewColumn("Company Balance", true, false, "", "", 0, 0, 0, ReportBuilder.HorizontalAlignment.Right));
            section.Columns.Add(mBuilder.NewColumn("Date Created"));
            section.Columns.Add(mBuilder.NewColumn("Username"));
            section.Columns.Add(mBuilder.NewColumn("Business Source"));

            // Column order above must match the cell order in ActiveResReport; an empty list
            // arrives if the query failed.
            section.Rows.AddRange(ActiveResReport(pStartDate, pEndDate));
            report.AddSection(section);

            return report;
        }

        private List<Report.Row> ActiveResReport(DateTime pStartdate, DateTime pEndDate)
        {
            List<Report.Row> rows = new List<Report.Row>();

            string strsql;

            string t_Contacts = SdlCache.GetSharedTableName("SdContacts");

            // The loop reads result columns by position, not by name, in this order: id, arrival,
            // departure, guest last name, adults, summed children, account name, guest balance,
            // company balance, date created, username, business source. Reordering the select list
            // moves data into the wrong report columns. The guest balance sums uncancelled
            // transactions with no AccountID, and the company balance sums those with one.
            strsql = "SELECT SdReservations.ReservationID,SdReservations.DateArrival,SdReservations.DateDepart,(SELECT ISNULL(" + t_Contacts + ".Lastname,'') FROM " + t_Contacts + " (NOLOCK) WHERE " + t_Contacts + ".Contactid=SdReservations.ContactID) AS guest,SdReservations.Adults,(SdReservations.Child1 + SdReservations.Child2 + SdReservations.Child3) AS children,(SELECT " + SdlCache.GetSharedTableName("SdAccounts") + ".Name FROM " + SdlCache.GetSharedTableName("SdAccounts") + " (NOLOCK) WHERE " + SdlCache.GetSharedTableName("SdAccounts") + ".AccountID=SdReservations.Other_AccountID) AS account,(SELECT SUM(SdTransactions.Amount) FROM SdTransactions (NOLOCK) WHERE SdTransactions.ReservationID=SdReservations.ReservationID AND SdTransactions.Cancel_TransactionID IS NULL AND SdTransactions.AccountID IS NULL) AS guest,(SELECT SUM(SdTransactions.Amount) FROM SdTransactions (NOLOCK) WHERE SdTransactions.ReservationID=SdReservations.ReservationID AND SdTransactions.Cancel_TransactionID IS NULL AND SdTransactions.AccountID IS NOT NULL) AS comp,SdReservations.DateCreated";
            // The left join keeps reservations whose ReferalID has no SdlReferals row, so they
            // still appear in the report.
            strsql = strsql + ",(SELECT (ISNULL(SdUsers.Lastname,'') + ' ' + ISNULL(SdUsers.Firstname,'')) FROM SdUsers (NOLOCK) WHERE SdUsers.UserID=SdReservations.UserID) AS username,SdlReferals.Name FROM SdReservations (NOLOCK) LEFT JOIN SdlReferals (NOLOCK) ON SdlReferals.ReferalID=SdReservations.ReferalID";
            // This is an overlap test: a stay counts if it departs after the start date and
            // arrives on or before the end date. With a start of the 10th and an end of the 12th,
            // a stay from the 8th to the 10th is left out, and a stay from the 12th to the 14th is
            // kept.
            strsql = strsql + " WHERE SdReservations.DateDepart>@DateDepart AND SdReservations.DateArrival<=@DateArrival";
            strsql = strsql + " AND SdReservations.IsActive=1";
            strsql = strsql + " AND SdReservations.ReservationStatusID <> 5";

            try
            {
                List<DBParam> p = new List<DBParam>();
                Report.Row nRow;
                DBParam param;

                param = new DBParam();
                param.Name = "@DateDepart";
                param.DBType = DbType.DateTime;
                // Using .Date sets both bounds to midnight, so any time of day picked by the user
                // has no effect on the filter.
                param.Value = pStartdate.Date;
                p.Add(param);

                param = new DBParam();
                param.Name = "@DateArrival";
                param.DBType = DbType.DateTime;
                param.Value = pEndDate.Date;
                p.Add(param);

                DataTable dt = HelperClass.GetDataSetTable(HelperClass.GetDataSet2(strsql, p));

                // These running totals feed the totals row and are added from the same values
                // shown in the two balance cells.
                decimal dblGuestBalance = 0;
                decimal dblOtherBalance = 0;
                
                foreach (DataRow dr in dt.Rows)
                {
                    nRow = mBuilder.NewRow();
                    nRow.Cells.Add(mBuilder.NewCell(Utils.SQLObjectGetId((dr[0])).ToString()));
                    // Arrival and departure show as dd/MM/yyyy, while Date Created below uses the
                    // default ToString, which includes the time.
                    nRow.Cells.Add(mBuilder.NewCell(Utils.SQLObjectGetDateTime((dr[1])).ToString("dd/MM/yyyy")));
                    nRow.Cells.Add(mBuilder.NewCell(Utils.SQLObjectGetDateTime((dr[2])).ToString("dd/MM/yyyy")));
                    nRow.Cells.Add(mBuilder.NewCell(Utils.SQLObjectGetString(dr[3])));
                    nRow.Cells.Add(mBuilder.NewCell(Utils.SQLObjectGetString(dr[4])));
                    nRow.Cells.Add(mBuilder.NewCell(Utils.SQLObjectGetString(dr[5])));
                    // When the account name comes back empty, the Booked By cell reads "Guest"
                    // instead.
                    nRow.Cells.Add(mBuilder.NewCell((Utils.SQLObjectGetString(dr[6]) != "") ? Utils.SQLObjectGetString(dr[6]) : "Guest"));
                    // The format places the venue's currency symbol, a space, then a grouped
                    // two-decimal amount; 1234.5 becomes the symbol followed by " 1,234.50".
                    nRow.Cells.Add(mBuilder.NewCell(Utils.SQLObjectGetDecimal(dr[7]).ToString(SdlCache.ActiveVenue.CurrencySymbol + " #,##0.00"), -1, Report.EntityTypeEnum.None, false, false, "", "", 0, ReportBuilder.HorizontalAlignment.Right));
                    nRow.Cells.Add(mBuilder.NewCell(Utils.SQLObjectGetDecimal(dr[8]).ToString(SdlCache.ActiveVenue.CurrencySymbol + " #,##0.00"), -1, Report.EntityTypeEnum.None, false, false, "", "", 0, ReportBuilder.HorizontalAlignment.Right));
                    nRow.Cells.Add(mBuilder.NewCell(Utils.SQLObjectGetDateTime(dr[9]).ToString()));
                    nRow.Cells.Add(mBuilder.NewCell(Utils.SQLObjectGetString(dr[10])));
                    nRow.Cells.Add(mBuilder.NewCell(Utils.SQLObjectGetString(dr[11])));
                    rows.Add(nRow);

                    dblGuestBalance = dblGuestBalance + Utils.SQLObjectGetDecimal(dr[7]);
                    dblOtherBalance = dblOtherBalance + Utils.SQLObjectGetDecimal(dr[8]);
                }

                // This totals row is added to the list before its cells are filled. Seven empty
                // cells pad Folio through Booked By so the two sums fall under the balance
                // columns; the last three columns get no cells.
                nRow = mBuilder.NewRow(-1, Report.EntityTypeEnum.None, true);
                rows.Add(nRow);
                nRow.Cells.Add(mBuilder.NewCell());
                nRow.Cells.Add(mBuilder.NewCell());
                nRow.Cells.Add(mBuilder.NewCell());
                nRow.Cells.Add(mBuilder.NewCell());
                nRow.Cells.Add(mBuilder.NewCell());
                nRow.Cells.Add(mBuilder.NewCell());
                nRow.Cells.Add(mBuilder.NewCell());
                nRow.Cells.Add(mBuilder.NewCell(dblGuestBalance.ToString(SdlCache.ActiveVenue.CurrencySymbol + " #,##0.00"), -1, Report.EntityTypeEnum.None, false, false, "", "", 0, ReportBuilder.HorizontalAlignment.Right));
                nRow.Cells.Add(mBuilder.NewCell(dblOtherBalance.ToString(SdlCache.ActiveVenue.CurrencySymbol + " #,##0.00"), -1, Report.EntityTypeEnum.None, false, false, "", "", 0, ReportBuilder.HorizontalAlignment.Right));
            }

            catch (Exception ex)
            {
                // The exception is logged and not rethrown, so the report still renders with
                // whatever rows were built before the failure.
                Utils.WriteLog(ex, Utils.LogType.Error);
            }
            return rows;
        }
        #endregion
    }

}
