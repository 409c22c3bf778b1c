/*
 * Lists the reservations cancelled within a date range, with guest and company balances, and ends
 * with a totals row. CancelledReservationsReport writes the report's description lines, defines
 * fourteen columns and fills its single section with the rows from CancelledResReport. That method
 * builds one SQL query, runs it with two date parameters and turns each result row into cells in
 * column order. While it adds rows it keeps running sums of the two balance columns, which go into
 * the closing totals row. Any exception while querying or formatting is logged, and the rows built
 * up to that point are still returned, so the report is produced either way.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Sql;
using System.Data.SqlClient;

using SBase;
using BelraBex;
using DatabaseHandlers;

namespace TorteBex.Reservations
{
    /// <summary>
    /// Builds the cancelled reservations report: one section with a row per cancelled reservation
    /// and a closing totals row for guest and company balances.
    /// </summary>
    public class CancelledReservations
    {
        #region Globals

        /// <summary>
        /// Created once per instance and used by both methods to make the section, its columns,
        /// every row and every cell.
        /// </summary>
        private BelraBex.ReportBuilder mBuilder;

        #endregion

        //**************************************************
        // Constructors
        //**************************************************

        public CancelledReservations()
        {
            mBuilder = new ReportBuilder();
        }

        //**************************************************
        // Public Functions
        //**************************************************

        public Report CancelledReservationsReport(DateTime pStartDate, DateTime pEndDate)
        {
            //New Report
            List<string> tFilters = new List<string>();
            tFilters.Add("Cancelled Reservations");
            tFilters.Add("This report generates a list of all cancelled reservations where the reservation cancelation date falls between the user specified time period.");
            tFilters.Add("Start & End dates are inclusive.");
            tFilters.Add("All the reservations details are included in the report, such as guests name, pax, guest balance, reason for cancellation, arrival/departure dates and date reservation was cancelled on.");

            Report rptReport = new Report("Cancelled Reservations", tFilters, pStartDate, pEndDate);

            //New Section
            Report.Section mSection = mBuilder.NewSection();
            mSection.Columns.Add(mBuilder.NewColumn("Folio", true, false, "", "", 0, 0, 0, ReportBuilder.HorizontalAlignment.Left));
            mSection.Columns.Add(mBuilder.NewColumn("Arrival Date", true, false, "", "", 0, 0, 0, ReportBuilder.HorizontalAlignment.Left));
            mSection.Columns.Add(mBuilder.NewColumn("Departure Date", true, false, "", "", 0, 0, 0, ReportBuilder.HorizontalAlignment.Left));
            mSection.Columns.Add(mBuilder.NewColumn("Guest", true, false, "", "", 0, 0, 0, ReportBuilder.HorizontalAlignment.Left));
            mSection.Columns.Add(mBuilder.NewColumn("Adults", true, false, "", "", 0, 0, 0, ReportBuilder.HorizontalAlignment.Left));
            mSection.Columns.Add(mBuilder.NewColumn("Children", true, false, "", "", 0, 0, 0, ReportBuilder.HorizontalAlignment.Left));
            mSection.Columns.Add(mBuilder.NewColumn("Booked By", true, false, "", "", 0, 0, 0, ReportBuilder.HorizontalAlignment.Left));
            mSection.Columns.Add(mBuilder.NewColumn("Guest Balance", true, false, "", "", 0, 0, 0, ReportBuilder.HorizontalAlignment.Right));
            mSection.Columns.Add(mBuilder.NewColumn("Company Balance", true, false, "", "", 0, 0, 0, ReportBuilder.HorizontalAlignment.Right));
            mSection.Columns.Add(mBuilder.NewColumn("Username", true, false, "", "", 0, 0, 200, ReportBuilder.HorizontalAlignment.Left));
            mSection.Columns.Add(mBuilder.NewColumn("Date Cancelled", true, false, "", "", 0, 0, 0, ReportBuilder.HorizontalAlignment.Left));
            mSection.Columns.Add(mBuilder.NewColumn("Reason", true, false, "", "", 0, 0, 0, ReportBuilder.HorizontalAlignment.Left));
            mSection.Columns.Add(mBuilder.NewColumn("Business Source", true, false, "", "", 0, 0, 0, ReportBuilder.HorizontalAlignment.Left));
            mSection.Columns.Add(mBuilder.NewColumn("Date Created", true, false, "", "", 0, 0, 0, ReportBuilder.HorizontalAlignment.Left));
            
            // CancelledResReport catches its own exceptions, so this receives either the full row
            // list or only the rows built before a failure, never an exception.
            mSection.Rows.AddRange(CancelledResReport(pStartDate, pEndDate));

            rptReport.AddSection(mSection);

            return rptReport;
        }

        /// <summary>
        /// Returns one row per matching reservation followed by a single totals row. If a step
        /// fails, it returns only the rows added before the failure, and the totals row is then
        /// missing.
        /// </summary>
        private List<Report.Row> CancelledResReport(DateTime pStartdate, DateTime pEndDate)
        {
            List<Report.Row> returnlist = new List<Report.Row>();

            string query;

            // The contacts table name is looked up through GarletorCache rather than written
            // literally. The accounts table is looked up the same way inline in the query below.
            string mContactsTable = GarletorCache.GetSharedTableName("SdContacts");

            // Result columns are read by position below, so any change to this SELECT list must
            // keep the order: 0 id, 1 arrival, 2 departure, 3 guest, 4 adults, 5 children, 6
            // account, 7 guest balance, 8 company balance, 9 created, 10 username, 11 source, 12
            // cancel date, 13 reason.
            query = "SELECT SdReservations.ReservationID,SdReservations.DateArrival,SdReservations.DateDepart," +
                  "(SELECT ISNULL(" + mContactsTable + ".Lastname,'') FROM " + mContactsTable + " (NOLOCK) " +
                  "WHERE " + mContactsTable + ".Contactid=SdReservations.ContactID) AS guest," +
                  "SdReservations.Adults,(SdReservations.Child1 + SdReservations.Child2 + SdReservations.Child3) AS children," +
                  "(SELECT " + GarletorCache.GetSharedTableName("SdAccounts") + ".Name FROM " + GarletorCache.GetSharedTableName("SdAccounts") + " (NOLOCK) WHERE " + GarletorCache.GetSharedTableName("SdAccounts") + ".AccountID=SdReservations.Other_AccountID) AS account," +
                  "(SELECT SUM(SdTransactions.Amount) FROM SdTransactions (NOLOCK) WHERE SdTransactions.ReservationID=SdReservations.ReservationID " +
                  "AND SdTransactions.Cancel_TransactionID IS NULL AND SdTransactions.AccountID IS NULL) AS guest," +
                  "(SELECT SUM(SdTransactions.Amount) FROM SdTransactions (NOLOCK) WHERE SdTransactions.ReservationID=SdReservations.ReservationID " +
                  "AND SdTransactions.Cancel_TransactionID IS NULL AND SdTransactions.AccountID IS NOT NULL) AS comp,SdReservations.DateCreated";

            // Despite their names, @DateDepart and @DateArrival bound the cancel date, not the
            // stay. The first is the inclusive lower bound and the second the exclusive upper
            // bound. A reservation must also be inactive and have a cancel date to match. The
            // referral table is left-joined, so reservations without a referral still appear, with
            // an empty business source.
            query = query + ",(SELECT (ISNULL(SdUsers.Lastname,'') + ' ' + ISNULL(SdUsers.Firstname,'')) FROM SdUsers (NOLOCK) WHERE SdUsers.UserID=SdReservations.Cancel_UserID) AS username," +
                "GarletorReferals.Name,CancelDate,CancelReason FROM SdReservations (NOLOCK) LEFT JOIN GarletorReferals (NOLOCK) ON GarletorReferals.ReferalID=SdReservations.ReferalID " +
                "WHERE SdReservations.CancelDate>=@DateDepart AND SdReservations.CancelDate<@DateArrival AND SdReservations.IsActive=" + DatabaseHandler.SQLBoolean(false) +
                " AND SdReservations.CancelDate IS NOT NULL";
            
            // Reservations still in the not-confirmed channel status are left out even when they
            // have a cancel date.
            query += " AND SdReservations.ReservationStatusID <> " + ((int)ReservationStatusObj.ReservationStatusEnum.CRSNotConfirmed).ToString();

            try
            {
                //Fill Parameters
                List<Structs.DBParam> paramList = new List<Structs.DBParam>(); 

                Report.Row mRow;

                Structs.DBParam mParam = new Structs.DBParam();
                // The end bound is midnight after the end date, so a cancellation at any time on the
                // end date falls inside the range.
                mParam.Name = "@DateDepart"; mParam.DBType = DbType.DateTime; mParam.Value = pStartdate.Date;
                paramList.Add(mParam);

                mParam = new Structs.DBParam();
                // Example: an end date of 31 March at 14:00 becomes 1 April at 00:00, so a
                // cancellation at 31 March 23:59 matches and one at 1 April 00:00 does not.
                mParam.Name = "@DateArrival"; mParam.DBType = DbType.DateTime; mParam.Value = pEndDate.Date.AddDays(1);
                paramList.Add(mParam);

                DataTable table = HelperClass.GetDataSetTable(HelperClass.GetDataSet2(query, paramList));

                // Both totals start at zero, so a range with no cancellations still produces a
                // totals row showing zero amounts.
                decimal guestTotal = 0;
                decimal accountTotal = 0;

                foreach (DataRow row in table.Rows)
                {
                    //New Row
                    mRow = mBuilder.NewRow();

                    mRow.Cells.Add(mBuilder.NewCell(Utils.SQLObjectGetId(row[0]).ToString()));
                    mRow.Cells.Add(mBuilder.NewCell(Utils.SQLObjectGetDateTime(row[1]).ToString("dd/MM/yyyy")));
                    mRow.Cells.Add(mBuilder.NewCell(Utils.SQLObjectGetDateTime(row[2]).ToString("dd/MM/yyyy")));
                    mRow.Cells.Add(mBuilder.NewCell(Utils.SQLObjectGetString(row[3])));
                    // A value that SQLObjectGetId maps to -1 is shown blank. Any other value goes
                    // through Convert.ToInt16, which throws for counts outside the short range.
                    // That exception lands in the catch below, so the remaining rows and the
                    // totals row are lost.
                    mRow.Cells.Add(mBuilder.NewCell(Utils.SQLObjectGetId(row[4]) == -1 ? "" : Convert.ToInt16(row[4]).ToString()));
                    // The children figure is summed in SQL, and that sum is NULL if any of the
                    // three child counts is NULL.
                    mRow.Cells.Add(mBuilder.NewCell(Utils.SQLObjectGetId(row[5]) == -1 ? "" : Convert.ToInt16(row[5]).ToString()));
                    // An empty account name means the booking was not made by an account, so the
                    // cell shows "Guest".
                    if (Utils.SQLObjectGetString(row[6]).Trim() == "")
                    {
                        mRow.Cells.Add(mBuilder.NewCell("Guest"));
                    }
                    else
                    {
                        mRow.Cells.Add(mBuilder.NewCell(Utils.SQLObjectGetString(row[6])));
                    }
                    // Amounts are prefixed with the active venue's currency symbol and a space and
                    // formatted with two decimals. For example, with a "$" symbol, 1234.5 becomes
                    // "$ 1,234.50". The alignment argument right-aligns the cell under its
                    // right-aligned column.
                    mRow.Cells.Add(mBuilder.NewCell(Utils.SQLObjectGetDecimal(row[7]).ToString(GarletorCache.ActiveVenue.CurrencySymbol +" #,##0.00"), -1, Report.EntityTypeEnum.Text, false, false, "", "", 0, ReportBuilder.HorizontalAlignment.Right));
                    mRow.Cells.Add(mBuilder.NewCell(Utils.SQLObjectGetDecimal(row[8]).ToString(GarletorCache.ActiveVenue.CurrencySymbol +" #,##0.00"), -1, Report.EntityTypeEnum.Text, false, false, "", "", 0, ReportBuilder.HorizontalAlignment.Right));
                    // Cells follow the column order above, not the query order, hence the jumps in
                    // row indexes.
                    mRow.Cells.Add(mBuilder.NewCell(Utils.SQLObjectGetString(row[10])));
                    // The cancel date is shown as day/month/year only; its time part is dropped.
                    mRow.Cells.Add(mBuilder.NewCell(Utils.SQLObjectGetDateTime(row[12]).ToString("dd/MM/yyyy")));
                    mRow.Cells.Add(mBuilder.NewCell(Utils.SQLObjectGetString(row[13])));
                    // Business source comes from the left-joined referral name, read after
                    // username, cancel date and reason because it sits at index 11 in the query.
                    mRow.Cells.Add(mBuilder.NewCell(Utils.SQLObjectGetString(row[11])));
                    // Date Created keeps its time part, unlike the other date cells.
                    mRow.Cells.Add(mBuilder.NewCell(Utils.SQLObjectGetDateTime(row[9]).ToString()));
                    //Add Row
                    returnlist.Add(mRow);

                    // Totals use the same values as the balance cells, so the totals row matches
                    // the sum of the listed rows.
                    guestTotal = guestTotal + Utils.SQLObjectGetDecimal(row[7]);
                    accountTotal = accountTotal + Utils.SQLObjectGetDecimal(row[8]);
                }

                //Totals Row
                mRow = mBuilder.NewRow(-1, Report.EntityTypeEnum.Text, true, false, "", "", 0, 0);
                // The totals row is added to the list before its cells are filled. Cells are then
                // added through the same reference, so they still appear in the returned row.
                returnlist.Add(mRow);

                mRow.Cells.Add(mBuilder.NewCell(""));
                mRow.Cells.Add(mBuilder.NewCell(""));
                mRow.Cells.Add(mBuilder.NewCell(""));
                mRow.Cells.Add(mBuilder.NewCell(""));
                mRow.Cells.Add(mBuilder.NewCell(""));
                mRow.Cells.Add(mBuilder.NewCell(""));
                // Six blank cells come first so that this label falls under the Booked By column
                // and the two totals fall under the two balance columns. The columns after Company
                // Balance get no cells in this row.
                mRow.Cells.Add(mBuilder.NewCell("Totals:"));
                mRow.Cells.Add(mBuilder.NewCell(guestTotal.ToString(GarletorCache.ActiveVenue.CurrencySymbol + " #,##0.00"), -1, Report.EntityTypeEnum.Text, false, false, "", "", 0, ReportBuilder.HorizontalAlignment.Right));
                mRow.Cells.Add(mBuilder.NewCell(accountTotal.ToString(GarletorCache.ActiveVenue.CurrencySymbol + " #,##0.00"), -1, Report.EntityTypeEnum.Text, false, false, "", "", 0, ReportBuilder.HorizontalAlignment.Right));
            }
            catch (Exception reserror)
            {
                // The error is only logged and not rethrown, so the caller gets whatever rows were
                // built and cannot tell the list is incomplete.
                Utils.WriteLog(reserror, Utils.LogType.Error);
            }

            return returnlist;
        }
    }
}
