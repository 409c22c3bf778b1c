/*
 * Builds a payment-percentage report of reservations whose stays fall inside a date range. The
 * public method lays out one section's column headers, then fills the section's rows from the
 * private method. The private method runs one parameterised SQL query and turns each result row
 * into cells in the same column order. It also computes each reservation's paid share of its
 * charges and appends a totals row. The include-conference flag must reach both methods unchanged:
 * it adds the Conference Charge header and the matching cell in every row, so a mismatch would
 * push every later cell under the wrong header.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Text;
using DatabaseHandlers;
using TorteBex;
using BelraBex;

namespace TorteBex.Reservations
{
    public class ReservationByPayPercentage
    {
        /// <summary>
        /// Factory for the section, columns, rows and cells; the one instance serves both methods,
        /// so the layout and the rows come from the same builder.
        /// </summary>
        private ReportBuilder mBuilder;

        public ReservationByPayPercentage()
        {
            mBuilder = new ReportBuilder();
        }

        /// <summary>
        /// Returns a report with a single section. The two dates go into the report header and, cut
        /// to whole days, into the query; mInclConfRes decides whether conference reservations and
        /// the Conference Charge column appear.
        /// </summary>
        public Report ReservationByPayPercentageReport(DateTime pStartDate, DateTime pEndDate, bool mInclConfRes)
        {
            List<string> lDescription = new List<string>();
            lDescription.Add("Payment Percentage");
            lDescription.Add("This report lists all reservations with payment percentage dates specified by the user.");

            Report lReport = new Report("Payment Percentage", lDescription, pStartDate, pEndDate);
            Report.Section lSection = mBuilder.NewSection();
            // Header order must match the cell order in the private method: Folio takes query
            // field 0, Room field 1, and so on up to Departure at field 10.
            lSection.Columns.Add(mBuilder.NewColumn("Folio", true, false, "", "", 0, 0, 0, ReportBuilder.HorizontalAlignment.Left));
            lSection.Columns.Add(mBuilder.NewColumn("Room", true, false, "", "", 0, 0, 0, ReportBuilder.HorizontalAlignment.Left));
            lSection.Columns.Add(mBuilder.NewColumn("Room Type", true, false, "", "", 0, 0, 0, ReportBuilder.HorizontalAlignment.Left));

            // Booked By shows the account on Other_AccountID and Pay Responsibility the one on
            // Agent_AccountID; the query puts '< Guest >' in either when no account matches.
            lSection.Columns.Add(mBuilder.NewColumn("Booked By", true, false, "", "", 0, 0, 150, ReportBuilder.HorizontalAlignment.Left));
            lSection.Columns.Add(mBuilder.NewColumn("Pay Responsibility", true, false, "", "", 0, 0, 150, ReportBuilder.HorizontalAlignment.Left));

            lSection.Columns.Add(mBuilder.NewColumn("Guest", true, false, "", "", 0, 0, 0, ReportBuilder.HorizontalAlignment.Left));
            lSection.Columns.Add(mBuilder.NewColumn("Group", true, false, "", "", 0, 0, 150, ReportBuilder.HorizontalAlignment.Left));
            lSection.Columns.Add(mBuilder.NewColumn("Number Of Rooms", true, false, "", "", 0, 0, 150, ReportBuilder.HorizontalAlignment.Left));
            lSection.Columns.Add(mBuilder.NewColumn("Created", true, false, "", "", 0, 0, 0, ReportBuilder.HorizontalAlignment.Left));
            lSection.Columns.Add(mBuilder.NewColumn("Arrival", true, false, "", "", 0, 0, 0, ReportBuilder.HorizontalAlignment.Left));
            lSection.Columns.Add(mBuilder.NewColumn("Departure", true, false, "", "", 0, 0, 0, ReportBuilder.HorizontalAlignment.Left));

            lSection.Columns.Add(mBuilder.NewColumn("Pax", true, false, "", "", 0, 0, 50, ReportBuilder.HorizontalAlignment.Center));
            lSection.Columns.Add(mBuilder.NewColumn("Accom Charge", true, false, "", "", 0, 0, 175, ReportBuilder.HorizontalAlignment.Right));

            // Optional header; its cell is added under the same flag in the row loop and in the
            // totals row, which keeps the cells lined up with these headers.
            if (mInclConfRes)
            {
                lSection.Columns.Add(mBuilder.NewColumn("Conference Charge", true, false, "", "", 0, 0, 175, ReportBuilder.HorizontalAlignment.Right));
            }

            lSection.Columns.Add(mBuilder.NewColumn("Payment", true, false, "", "", 0, 0, 175, ReportBuilder.HorizontalAlignment.Right));
            // Payment % is not a query field; it is worked out for each row from that row's charge
            // and payment sums.
            lSection.Columns.Add(mBuilder.NewColumn("Payment %", true, false, "", "", 0, 0, 175, ReportBuilder.HorizontalAlignment.Right));

            lSection.Columns.Add(mBuilder.NewColumn("Remarks", true, false, "", "", 0, 0, 400, ReportBuilder.HorizontalAlignment.Left));
            // Rows are fetched only after every header is declared; if the query fails, the list
            // holds whatever rows were built before the error, possibly none.
            lSection.Rows.AddRange(ResByPayPercentageReport(pStartDate, pEndDate, mInclConfRes));
            lReport.AddSection(lSection);

            return lReport;
        }

        /// <summary>
        /// Runs the reservation query and converts each result row into cells, keeping running sums
        /// of the accommodation charge, conference charge and payments for a closing totals row.
        /// Any exception is logged and swallowed, so the caller always gets a list back.
        /// </summary>
        private List<Report.Row> ResByPayPercentageReport(DateTime pStartdate, DateTime pEndDate, bool mInclConfRes)
        {
            // lGrandTotal stays 0 unless the combined charge total is non-zero, so the final
            // division never divides by zero.
            decimal lTotalAmt = 0;
            decimal lTotalConfAmt = 0;
            decimal lTotalPayments = 0;
            decimal lGrandTotal = 0;

            List<Report.Row> lResult = new List<Report.Row>();
            StringBuilder lCommandText = new StringBuilder();
            // Fields are read back by index: 0 ID, 1 product name, 2 room type or conference group
            // name, 3 and 4 account names, 5 guest name, 6 group name, 7 room count, 8 to 10
            // dates, 11 pax, 12 accommodation charge, 13 conference charge, 14 payments, 15
            // remarks. Adding or reordering a field shifts every index used below.
            lCommandText.Append(" SELECT SdReservations.ReservationID");
            lCommandText.Append(",SdlProducts.Name");
            lCommandText.Append(",case when SdReservations.IsConference = 1 then SdReservations.GroupName else SdlProductTypes.Description end");
            lCommandText.Append(",ISNULL((SELECT " + SdlCache.GetSharedTableName("SdAccounts") + ".Name FROM " + SdlCache.GetSharedTableName("SdAccounts") + " (NOLOCK) WHERE " + SdlCache.GetSharedTableName("SdAccounts") + ".AccountID = SdReservations.Other_AccountID), '< Guest >')");
            lCommandText.Append(",ISNULL((SELECT " + SdlCache.GetSharedTableName("SdAccounts") + ".Name FROM " + SdlCache.GetSharedTableName("SdAccounts") + " (NOLOCK) WHERE " + SdlCache.GetSharedTableName("SdAccounts") + ".AccountID = SdReservations.Agent_AccountID),  '< Guest >')");
            lCommandText.Append(",C1.FirstName + ' ' + C1.LastName");
            lCommandText.Append(",SdReservations.GroupName");
            // A group master that is ChargeMaster counts every reservation pointing at it, itself
            // included because its Group_ReservationID equals its own ID; every other row counts
            // as one room.
            lCommandText.Append(",case when (SdReservations.Group_ReservationID = SdReservations.ReservationID AND SdReservations.ChargeMaster = " + DatabaseHandler.SQLBoolean(true) + ") then (SELECT COUNT (*) FROM SdReservations R (NOLOCK) WHERE R.Group_ReservationID = SdReservations.ReservationID) else 1 end ");
            lCommandText.Append(",SdReservations.DateCreated");
            lCommandText.Append(",SdReservations.DateArrival");
            lCommandText.Append(",SdReservations.DateDepart");
            // A ChargeMaster row in a group takes adults plus children summed over the whole
            // group; any other row takes only its own counts.
            lCommandText.Append(",(CASE WHEN SdReservations.ChargeMaster = " + DatabaseHandler.SQLBoolean(true) + " AND SdReservations.Group_ReservationID IS NOT NULL THEN (SELECT SUM(X.Adults + X.Child1 + X.Child2 + X.Child3) FROM " + SdlCache.GetSharedTableName("SdReservations") + " X WHERE X.Group_ReservationID = SdReservations.Group_ReservationID ) ELSE   (SdReservations.Adults + SdReservations.Child1 + SdReservations.Child2 + SdReservations.Child3) END)");
            // Accommodation charge: transactions that are not cancelled and are neither payments
            // nor expenses, whose product type has ProductTypeType 0, plus levy lines. ISNULL
            // turns a reservation with no such transactions into 0.
            lCommandText.Append(",isnull((SELECT SUM(SdTransactions.Amount) FROM SdTransactions (NOLOCK) WHERE SdTransactions.ReservationID = SdReservations.ReservationID AND SdTransactions.PaymentTypeID IS NULL AND SdTransactions.ExpenseTypeID IS NULL AND SdTransactions.Cancel_TransactionID IS NULL AND (((SELECT SdlProducts.ProductTypeID FROM SdlProducts(NOLOCK) WHERE SdlProducts.ProductID = SdTransactions.ProductID) IN (SELECT SdlProductTypes.ProductTypeID FROM SdlProductTypes(NOLOCK) WHERE SdlProductTypes.ProductTypeType = 0)) OR SdTransactions.LevyID IS NOT NULL)),0)");
            // Conference charge: the same filters, but ProductTypeType 2 and no levy branch. This
            // field is selected even when the flag hides its column.
            lCommandText.Append(",isnull((SELECT SUM(SdTransactions.Amount) FROM SdTransactions (NOLOCK) WHERE SdTransactions.ReservationID = SdReservations.ReservationID AND SdTransactions.PaymentTypeID IS NULL AND SdTransactions.ExpenseTypeID IS NULL AND SdTransactions.Cancel_TransactionID IS NULL AND((SELECT SdlProducts.ProductTypeID FROM SdlProducts(NOLOCK) WHERE SdlProducts.ProductID = SdTransactions.ProductID) IN (SELECT SdlProductTypes.ProductTypeID FROM SdlProductTypes(NOLOCK) WHERE SdlProductTypes.ProductTypeType = 2))),0)");
            // Payments: every transaction that has a payment type and is not cancelled; no expense
            // filter applies here.
            lCommandText.Append(", isnull((SELECT SUM(SdTransactions.Amount) FROM SdTransactions (NOLOCK) WHERE SdTransactions.ReservationID = SdReservations.ReservationID AND SdTransactions.PaymentTypeID IS NOT NULL AND SdTransactions.Cancel_TransactionID IS NULL),0)");
            lCommandText.Append(",SdReservations.Remarks");

            // NOLOCK reads without taking shared locks, so the figures may include changes that
            // are not yet committed.
            lCommandText.Append(" FROM SdReservations (NOLOCK)");
            // The inner join drops reservations that have no matching contact. The product joins
            // are left joins, so a reservation without a product still appears, with empty room
            // fields.
            lCommandText.Append(" INNER JOIN " + SdlCache.GetSharedTableName("SdContacts") + " C1 (NOLOCK) ON C1.ContactID = SdReservations.ContactID");
            lCommandText.Append(" LEFT JOIN SdlProducts (NOLOCK) ON SdReservations.ProductID = SdlProducts.ProductID");
            lCommandText.Append(" LEFT JOIN SdlProductTypes (NOLOCK) ON SdlProducts.ProductTypeID = SdlProductTypes.ProductTypeID");
            // Keeps only stays that lie wholly inside the range: arrival on or after the start day
            // and departure on or before midnight of the end day, since both parameters carry no
            // time. The reservation must also be active, not a conference room, and its contact's
            // last name must not be 'Out of Service'.
            lCommandText.Append(" WHERE SdReservations.DateArrival >= @StartDate AND SdReservations.DateDepart <= @EndDate AND SdReservations.IsActive = " + DatabaseHandler.SQLBoolean(true) + " AND SdReservations.IsConfRoom = " + DatabaseHandler.SQLBoolean(false) + " AND C1.Lastname != 'Out of Service' ");
            // Traced case by case, this keeps ungrouped reservations, group masters that are
            // ChargeMaster, and grouped rows that are not ChargeMaster; only grouped ChargeMaster
            // rows that are not the master are dropped.
            lCommandText.Append(" AND ((SdReservations.Group_ReservationID IS NULL OR (SdReservations.ReservationID = SdReservations.Group_ReservationID AND SdReservations.ChargeMaster = " + DatabaseHandler.SQLBoolean(true) + ")) OR (SdReservations.Group_ReservationID IS NULL OR (SdReservations.Group_ReservationID IS NOT NULL AND SdReservations.ChargeMaster = " + DatabaseHandler.SQLBoolean(false) + ")))");
            // A reservation linked to a conference stays only if it is ungrouped or is its group's
            // master.
            lCommandText.Append(" AND (SdReservations.Conf_ReservationID IS NULL OR SdReservations.Group_ReservationID IS NULL OR SdReservations.ReservationID = SdReservations.Group_ReservationID)");

            // Without the flag, conference reservations are left out entirely, not just their
            // charge column.
            if (!mInclConfRes)
            {
                lCommandText.Append(" AND SdReservations.IsConference = " + DatabaseHandler.SQLBoolean(false));
            }

            lCommandText.Append(" ORDER BY SdReservations.ReservationID");

            try
            {
                decimal lPaymentPerc = 0.0M;
                List<BelraBex.Structs.DBParam> lParameters = new List<BelraBex.Structs.DBParam>();
                BelraBex.Structs.DBParam lParam = new BelraBex.Structs.DBParam();
                lParam.Name = "@StartDate";
                lParam.DBType = DbType.DateTime;
                // .Date strips the time of day, so the range is compared against midnight on each
                // day.
                lParam.Value = pStartdate.Date;
                lParameters.Add(lParam);

                lParam = new BelraBex.Structs.DBParam();
                lParam.Name = "@EndDate";
                lParam.DBType = DbType.DateTime;
                lParam.Value = pEndDate.Date;
                lParameters.Add(lParam);

                DataSet lDataSet = HelperClass.GetDataSet2(lCommandText.ToString(), lParameters);
                DataTable lTableSlase = HelperClass.GetDataSetTable(lDataSet);

                Report.Row lRow;
                foreach (DataRow lRowHass in lTableSlase.Rows)
                {
                    // Reset for each row, so a row with no positive charge base shows 0.00%
                    // instead of the previous row's value.
                    lPaymentPerc = 0.0M;
                    lRow = mBuilder.NewRow();
                    // Cells must follow header order; field 0 goes through the id conversion, the
                    // rest as strings or formatted values.
                    lRow.Cells.Add(mBuilder.NewCell(SBase.Utils.SQLObjectGetId(lRowHass[0]).ToString()));
                    lRow.Cells.Add(mBuilder.NewCell(SBase.Utils.SQLObjectGetString(lRowHass[1])));
                    lRow.Cells.Add(mBuilder.NewCell(SBase.Utils.SQLObjectGetString(lRowHass[2])));
                    lRow.Cells.Add(mBuilder.NewCell(SBase.Utils.SQLObjectGetString(lRowHass[3])));
                    lRow.Cells.Add(mBuilder.NewCell(SBase.Utils.SQLObjectGetString(lRowHass[4])));
                    lRow.Cells.Add(mBuilder.NewCell(SBase.Utils.SQLObjectGetString(lRowHass[5])));
                    lRow.Cells.Add(mBuilder.NewCell(SBase.Utils.SQLObjectGetString(lRowHass[6])));
                    lRow.Cells.Add(mBuilder.NewCell(SBase.Utils.SQLObjectGetString(lRowHass[7])));
                    lRow.Cells.Add(mBuilder.NewCell(SBase.Utils.SQLObjectGetString(lRowHass[8])));
                    // Arrival and departure are formatted day/month/year, while Created, just
                    // above, is passed through as a plain string.
                    lRow.Cells.Add(mBuilder.NewCell(SBase.Utils.SQLObjectGetDateTime(lRowHass[9]).ToString("dd/MM/yyyy")));
                    lRow.Cells.Add(mBuilder.NewCell(SBase.Utils.SQLObjectGetDateTime(lRowHass[10]).ToString("dd/MM/yyyy")));
                    lRow.Cells.Add(mBuilder.NewCell(SBase.Utils.SQLObjectGetString(lRowHass[11]), -1, Report.EntityTypeEnum.Other, false, false, "", "", 0, ReportBuilder.HorizontalAlignment.Center));
                    // Money uses the active venue's currency symbol followed by a grouped
                    // two-decimal amount, so 1234.5 becomes the symbol plus ' 1,234.50'.
                    lRow.Cells.Add(mBuilder.NewCell(SBase.Utils.SQLObjectGetDecimal(lRowHass[12]).ToString(SdlCache.ActiveVenue.CurrencySymbol + " #,##0.00"), -1, Report.EntityTypeEnum.Other, false, false, "", "", 0, ReportBuilder.HorizontalAlignment.Right));
                    if (mInclConfRes)
                    {
                        lRow.Cells.Add(mBuilder.NewCell(SBase.Utils.SQLObjectGetDecimal(lRowHass[13]).ToString(SdlCache.ActiveVenue.CurrencySymbol + " #,##0.00"), -1, Report.EntityTypeEnum.Other, false, false, "", "", 0, ReportBuilder.HorizontalAlignment.Right));
                    }
                    decimal lPayments = SBase.Utils.SQLObjectGetDecimal(lRowHass[14]);
                    // A payment sum of exactly zero prints as a bare 0.00 with no symbol; any
                    // other sum, negative ones included, gets the venue format.
                    lRow.Cells.Add(mBuilder.NewCell(lPayments == 0M ? "0.00" : lPayments.ToString(SdlCache.ActiveVenue.CurrencySymbol + " #,##0.00"), -1, Report.EntityTypeEnum.Other, false, false, "", "", 0, ReportBuilder.HorizontalAlignment.Right));

                    decimal lPayAmt = SBase.Utils.SQLObjectGetDecimal(lRowHass[14]);
                    decimal lAmt = SBase.Utils.SQLObjectGetDecimal(lRowHass[12]);
                    // The combined base is filled only when the flag is set; otherwise it stays 0
                    // and the accommodation charge alone serves as the base.
                    decimal lCombinedAmt = 0M;
                    if (mInclConfRes)
                    {
                        lCombinedAmt = SBase.Utils.SQLObjectGetDecimal(lRowHass[12]) + SBase.Utils.SQLObjectGetDecimal(lRowHass[13]);
                    }
                    // The -1 reverses the sign of the payment sum: payments of -250 against
                    // charges of 1000 give 0.25, shown as 25.00%. If the combined base is zero or
                    // negative, a positive accommodation charge is tried next; with neither, the
                    // row shows 0.00%.
                    if (lCombinedAmt > 0M)
                    {
                        lPaymentPerc = (lPayAmt / lCombinedAmt) * -1;
                    }
                    else if (lAmt > 0M)
                    {
                        lPaymentPerc = (lPayAmt / lAmt) * -1;
                    }
                    lRow.Cells.Add(mBuilder.NewCell(lPaymentPerc.ToString("0.00%"), -1, Report.EntityTypeEnum.Other, false, false, "", "", 0, ReportBuilder.HorizontalAlignment.Right));
                    lRow.Cells.Add(mBuilder.NewCell(SBase.Utils.SQLObjectGetString(lRowHass[15])));

                    // Totals are summed from the raw query fields, not from the formatted cell
                    // text.
                    lTotalAmt = lTotalAmt + SBase.Utils.SQLObjectGetDecimal(lRowHass[12]);
                    lTotalConfAmt = lTotalConfAmt + SBase.Utils.SQLObjectGetDecimal(lRowHass[13]);
                    lTotalPayments = lTotalPayments + SBase.Utils.SQLObjectGetDecimal(lRowHass[14]);
                    lResult.Add(lRow);
                }

                // The totals row joins the list before its cells are filled, so an error while
                // filling it leaves a partly filled row in the result.
                lRow = mBuilder.NewRow(-1, Report.EntityTypeEnum.Other, true);
                lResult.Add(lRow);
                // Eleven blanks sit under Folio through Departure, which puts 'Total' under Pax
                // and the sums under their charge and payment headers.
                lRow.Cells.Add(mBuilder.NewCell(""));
                lRow.Cells.Add(mBuilder.NewCell(""));
                lRow.Cells.Add(mBuilder.NewCell(""));
                lRow.Cells.Add(mBuilder.NewCell(""));
                lRow.Cells.Add(mBuilder.NewCell(""));
                lRow.Cells.Add(mBuilder.NewCell(""));
                lRow.Cells.Add(mBuilder.NewCell(""));
                lRow.Cells.Add(mBuilder.NewCell(""));
                lRow.Cells.Add(mBuilder.NewCell(""));
                lRow.Cells.Add(mBuilder.NewCell(""));
                lRow.Cells.Add(mBuilder.NewCell(""));
                lRow.Cells.Add(mBuilder.NewCell("Total"));
                lRow.Cells.Add(mBuilder.NewCell(lTotalAmt.ToString(SdlCache.ActiveVenue.CurrencySymbol + " #,##0.00"), -1, Report.EntityTypeEnum.Other, false, false, "", "", 0, ReportBuilder.HorizontalAlignment.Right));
                if (mInclConfRes)
                {
                    lRow.Cells.Add(mBuilder.NewCell(lTotalConfAmt.ToString(SdlCache.ActiveVenue.CurrencySymbol + " #,##0.00"), -1, Report.EntityTypeEnum.Other, false, false, "", "", 0, ReportBuilder.HorizontalAlignment.Right));
                }
                lRow.Cells.Add(mBuilder.NewCell(lTotalPayments.ToString(SdlCache.ActiveVenue.CurrencySymbol + " #,##0.00"), -1, Report.EntityTypeEnum.Other, false, false, "", "", 0, ReportBuilder.HorizontalAlignment.Right));

                // Overall share of payments in the total charges, with the same sign flip:
                // payments totalling -600 against charges of 2400 give 25.00%. It is left at 0
                // when the charges add up to zero.
                if ((lTotalConfAmt + lTotalAmt) != 0M)
                {
                    lGrandTotal = lTotalPayments / ((lTotalConfAmt + lTotalAmt)) * -1;
                }
                lRow.Cells.Add(mBuilder.NewCell(lGrandTotal.ToString("0.00%"), -1, Report.EntityTypeEnum.Other, false, false, "", "", 0, ReportBuilder.HorizontalAlignment.Right));
            }
            catch (Exception lExcp)
            {
                // The error is only logged; the caller receives the rows collected so far, with no
                // sign that anything failed.
                SBase.Utils.WriteLog(lExcp, SBase.Utils.LogType.SHErrorLog);
            }

            return lResult;
        }
    }
}
