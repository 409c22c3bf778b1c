/*
 * Builds the Reservations Revenue worksheet in three stages. One SQL query returns per-reservation
 * figures for stays that overlap the selected dates. A control-break loop folds the query's rows
 * into one ReportRowStruct per reservation, and those rows are written to mExcelView under a
 * header that has one column per payment type found. The query groups by payment type and bank
 * date, so one reservation can span several result rows, and the loop relies on the ORDER BY to
 * keep those rows together. PaymentTypeList is filled during the loop and then drives both the
 * header columns and each row's payment cells, so it must be complete before rendering starts.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Windows.Forms;

using SdlBase;
using SdlBase.LordaliaWCF.Structs;

using ShMSOffice;

namespace ZenviDex
{
    public partial class SolberexExcelForm : SdlBase.FormTemplate
    {

        #region Private Methods

        /// <summary>
        /// Reads mStartDate, mEndDate, AccProductTypes.AccProductTypes and SdlCache.ActiveVenueID.
        /// Writes to mExcelView starting at row 1 through the form's shared mRow and mCol cursors.
        /// Returns nothing; failures are only logged.
        /// </summary>
        private void ReservationsRevenueReport()
        {
            // Distinct payment type IDs in order of first appearance across all reservations. This
            // order fixes both the order of the payment header columns and where each row's
            // payment amounts are placed.
            List<int> PaymentTypeList = new List<int>();
            try
            {
                List<SdlBase.LordaliaWCF.Structs.DBParam> parameters = new List<SdlBase.LordaliaWCF.Structs.DBParam>();

                DBParam DBParamStartDate = new DBParam();
                DBParamStartDate.Name = "@StartDate";
                DBParamStartDate.DBType = System.Data.DbType.DateTime;
                // .Date drops any time of day, so the overlap test in the query compares whole
                // days.
                DBParamStartDate.Value = mStartDate.Date;
                parameters.Add(DBParamStartDate);
                
                DBParam DBParamEndDate = new DBParam();
                DBParamEndDate.Name = "@EndDate";
                DBParamEndDate.DBType = System.Data.DbType.DateTime;
                DBParamEndDate.Value = mEndDate.Date;
                parameters.Add(DBParamEndDate);


                // The reads below use fixed indexes 0 to 16, so the column order matters. Sums
                // over transactions use the group ID for grouped bookings and the reservation's
                // own ID otherwise, so a group's charges land on its master row. Columns 7 and 8
                // leave out Levy-type products, column 11 keeps only Levy-type products, and
                // column 14 sums levy transactions raised from non-levy ones. Column 16 sums the
                // uncancelled transactions of the row's own payment type, or is 0 when the row has
                // none.
                string query = "SELECT " +
                                       "(SELECT Name FROM SdAccounts WITH (NOLOCK) WHERE SdAccounts.AccountID=R.Other_AccountID)," +
                                       "(SELECT ISNULL(FirstName,'') + ' ' + ISNULL(LastName,'') FROM SdContacts WITH (NOLOCK) WHERE SdContacts.ContactID=R.ContactID)," +
                                    "(CASE WHEN R.Other_AccountID IS NOT NULL THEN (SELECT ISNULL(SdContacts.Firstname,'') + ' ' + ISNULL(SdContacts.Lastname,'') FROM  SdContacts WITH (NOLOCK) WHERE SdContacts.ContactID = (SELECT SdAccounts.ContactID FROM SdAccounts WITH (NOLOCK) WHERE SdAccounts.AccountID = R.Other_AccountID))" +
                                   " ELSE (SELECT '') END)," +
                                   "R.DateArrival," +
                                       "R.DateDepart," +
                                       "(SELECT SUM(R1.Adults + R1.Child1 + R1.Child2 + R1.Child3) FROM SdReservations R1 WITH (NOLOCK)" +
                                           " WHERE ((R.Group_ReservationID IS NULL AND R1.ReservationID = R.ReservationID) OR (R.Group_ReservationID IS NOT NULL AND R1.Group_ReservationID = R.Group_ReservationID))" +
                                               " AND R1.IsActive = " + SdlDB.SQLBoolean(true) + ")," +
                                       "(CASE WHEN (R.Group_ReservationID IS NULL) THEN (SELECT 1) ELSE (SELECT COUNT(*) FROM SdReservations R1 WITH (NOLOCK) WHERE R1.Group_ReservationID = R.Group_ReservationID AND R1.IsActive = 1) END)," +
                                       "(SELECT SUM(T.Amount) FROM SdTransactions T WITH (NOLOCK) WHERE ((R.Group_ReservationID IS NOT NULL AND T.ReservationID = R.Group_ReservationID) OR (R.Group_ReservationID IS NULL AND T.ReservationID = R.ReservationID)) AND T.Cancel_TransactionID IS NULL AND T.ProductID IN (SELECT P.ProductID FROM SdlProducts P WITH (NOLOCK) WHERE P.ProductTypeID IN (SELECT PT.ProductTypeID FROM SdlProductTypes PT WITH (NOLOCK) WHERE PT.ProductTypeType <> " + ((int)SdlCache.ProductType.Levy).ToString() + ")))," + // amountSansLevy
                                       "(SELECT SUM(T.Tax1) FROM SdTransactions T WITH (NOLOCK) WHERE ((R.Group_ReservationID IS NOT NULL AND T.ReservationID = R.Group_ReservationID) OR (R.Group_ReservationID IS NULL AND T.ReservationID = R.ReservationID)) AND T.Cancel_TransactionID IS NULL AND T.ProductID IN (SELECT P.ProductID FROM SdlProducts P WITH (NOLOCK) WHERE P.ProductTypeID IN (SELECT PT.ProductTypeID FROM SdlProductTypes PT WITH (NOLOCK) WHERE PT.ProductTypeType <> " + ((int)SdlCache.ProductType.Levy).ToString() + ")))," + // taxSansLevy
                                       "(SELECT Name FROM SdlRateNames WITH (NOLOCK) WHERE SdlRateNames.RateNameID=R.RateNameID)," +
                                       "(SELECT SUBSTRING((SELECT ' , ' + CAST(ST1.InvoiceID AS VARCHAR(50))  AS[text()] FROM SxInvoiceTransaction ST1 WITH (NOLOCK) Where ST1.InvoiceID IS NOT NULL " +
                                                         " AND ST1.InvoiceID IN (SELECT Top 10 InvoiceID FROM SxInvoiceTransaction SIT WITH (NOLOCK) WHERE InvoiceID is not null " +
                                                         " AND SIT.TransactionID IN (SELECT T2.TransactionID FROM SdTransactions T2  WITH (NOLOCK) " +
                                                                                       "WHERE ((R.Group_ReservationID IS NOT NULL AND T2.ReservationID = R.Group_ReservationID) OR (R.Group_ReservationID IS NULL AND T2.ReservationID = R.ReservationID))" +
                                                                                           " AND T2.Cancel_TransactionID IS NULL)" +
                                                         " AND SIT.IsCancelled = " + SdlDB.SQLBoolean(false) +
                                                         " ORDER BY SIT.InvoiceID DESC) GROUP BY ST1.InvoiceID ORDER BY ST1.InvoiceID FOR XML PATH ('')), 4, 1000) [InvoiceID])," +
                                       "(SELECT SUM(T1.Amount) FROM SdTransactions T1 WITH (NOLOCK) WHERE ((R.Group_ReservationID IS NOT NULL AND T1.ReservationID = R.Group_ReservationID) OR (R.Group_ReservationID IS NULL AND T1.ReservationID = R.ReservationID)) AND T1.Cancel_TransactionID IS NULL AND T1.ProductID IN (SELECT P.ProductID FROM SdlProducts P WITH (NOLOCK) WHERE P.ProductTypeID IN (SELECT PT.ProductTypeID FROM SdlProductTypes PT WITH (NOLOCK) WHERE PT.ProductTypeType = " + ((int)SdlCache.ProductType.Levy).ToString() + "))),T.BankDate,T.PaymentTypeID,"+
                                       "(SELECT SUM(Amount) FROM SdTransactions T1 WITH (NOLOCK) WHERE T1.LevyID IS NOT NULL AND T1.LevySource_TransactionID IN (SELECT T2.TransactionID FROM SdTransactions T2  WITH (NOLOCK) Where((R.Group_ReservationID IS NOT NULL AND T2.ReservationID = R.Group_ReservationID)" +
                                      " OR (R.Group_ReservationID IS NULL AND T2.ReservationID = R.ReservationID)) AND T2.Cancel_TransactionID IS NULL AND T2.ProductID IN (SELECT P.ProductID FROM SdlProducts P WITH (NOLOCK) WHERE P.ProductTypeID IN (SELECT PT.ProductTypeID FROM SdlProductTypes PT WITH (NOLOCK) WHERE PT.ProductTypeType <> " + ((int)SdlCache.ProductType.Levy).ToString() + "))))," + // external tranfers levy
                                       "R.ReservationID," +
                                       "(CASE WHEN (T.PaymentTypeID IS NOT NULL) THEN (SELECT SUM(Amount) FROM SdTransactions T1 WITH (NOLOCK) WHERE ((R.Group_ReservationID IS NOT NULL AND T1.ReservationID = R.Group_ReservationID) OR (R.Group_ReservationID IS NULL AND T1.ReservationID = R.ReservationID)) AND T1.Cancel_TransactionID IS NULL AND T1.PaymentTypeID=T.PaymentTypeID) ELSE (SELECT 0) END)";

                // Columns 17 and 18 are added only for this venue ID. The matching check in the
                // loop must stay in step with this one, because for other venues the table has no
                // such columns.
                if (SdlCache.ActiveVenueID == 16961)
                {
                    query = query + ",(SELECT SUM(T.Amount) FROM SdTransactions T WITH (NOLOCK) WHERE ((R.Group_ReservationID IS NOT NULL AND T.ReservationID = R.Group_ReservationID) OR (R.Group_ReservationID IS NULL AND T.ReservationID = R.ReservationID)) AND T.Cancel_TransactionID IS NULL AND T.ProductID IN (SELECT P.ProductID FROM SdlProducts P WITH (NOLOCK) WHERE P.ProductTypeID = 1019))";//Substantial Levies
                    query = query + ",(SELECT SUM(T.Amount) FROM SdTransactions T WITH (NOLOCK) WHERE ((R.Group_ReservationID IS NOT NULL AND T.ReservationID = R.Group_ReservationID) OR (R.Group_ReservationID IS NULL AND T.ReservationID = R.ReservationID)) AND T.Cancel_TransactionID IS NULL AND T.ProductID IN (SELECT P.ProductID FROM SdlProducts P WITH (NOLOCK) WHERE P.SubCategoryID = 1000))";//External Tranfers

                }
                // Only non-group reservations and group masters (whose Group_ReservationID equals
                // their own ID) are kept. A reservation with no transactions still passes, because
                // its joined Cancel_TransactionID is NULL. The date test keeps overlapping stays:
                // for the 10th to the 12th, a stay arriving on the 12th is kept and one departing
                // on the 10th is dropped.
                query = query + " FROM SdReservations R WITH (NOLOCK) " +

                                      " LEFT OUTER JOIN SdTransactions T on (T.ReservationID = R.ReservationID OR (R.Group_ReservationID IS NOT NULL AND T.ReservationID = R.Group_ReservationID))" +
                                          " WHERE (R.Group_ReservationID IS NULL OR R.Group_ReservationID = R.ReservationID) AND R.IsActive = 1 AND T.Cancel_TransactionID IS NULL AND R.DateArrival <= @EndDate AND R.DateDepart > @StartDate";

                // The allowed product type IDs are written straight into the SQL as a comma
                // separated list.
                query = query + " AND R.ProductID IN (SELECT P.ProductID FROM SdlProducts P WITH (NOLOCK) WHERE P.ProductTypeID IN (";
                if (!SdlCache.ListIsNullOrEmpty(AccProductTypes.AccProductTypes))
                {
                    for (int i = 0; i < AccProductTypes.AccProductTypes.Count; i++)
                    {
                        if (i != 0)
                        {
                            query += " , ";
                        }

                        query += AccProductTypes.AccProductTypes[i];
                    }
                }
                else
                {
                    // An empty list falls back to 0, so the clause reads IN ( 0 ) rather than the
                    // invalid IN ().
                    query += " 0 ";
                }
                query += "))";

                // Grouping on T.PaymentTypeID and T.BankDate gives one row per reservation,
                // payment type and bank date. Ordering by ReservationID keeps each reservation's
                // rows adjacent, which the loop below needs in order to see where a reservation
                // ends.
                query += " GROUP BY T.PaymentTypeID,R.Group_ReservationID,R.ReservationID,R.Other_AccountID,R.ContactID,R.DateArrival,R.DateDepart,R.RateNameID,T.BankDate ORDER BY R.ReservationID,T.PaymentTypeID";
                DataTable mData = SdlDB.GetDataSetTable(SdlDB.DBServer.GetDataSet2(query, parameters));

                // Holds the values of the reservation currently being folded; -1 means no
                // reservation has been seen yet.
                int reservationID = -1;
                int pax = 0, rooms = 0;
                decimal accomTotal = 0;
                decimal levies = 0, extras = 0, tax = 0;
                decimal externalTransfersLevy = 0, CommunityLevies = 0;
                string invoice = string.Empty, guest = string.Empty, bookingCompany = string.Empty, rateName = string.Empty, bookingAgent = string.Empty;
                DateTime dateArrival = DateTime.MinValue, dateDepart = DateTime.MinValue;
                string paymentDate = string.Empty;
                DateTime transDate = DateTime.MinValue;
                int PaymentTypeID = -1;
                // Payments gets one entry per payment type of the current reservation; ReportList
                // gets the finished rows in query order.
                List<Payment> Payments = new List<Payment>();
                List<ReportRowStruct> ReportList = new List<ReportRowStruct>();
                // Sum of the distinct per-type payment amounts, which is added to Total to give
                // TotalOutstanding.
                decimal totalPayments = 0;

                foreach (DataRow row in mData.Rows)
                {
                    // A change of ReservationID closes the previous reservation. Its row is built
                    // from the values read on its last result row, then the accumulators are
                    // reset. The first row skips this because reservationID is still -1.
                    if (reservationID > 0 && reservationID != SdlDB.SQLGetId(row[15]))
                    {
                        // AccomTotal is column 7 minus VAT. Total adds VAT back, so it equals
                        // column 7 plus levies, both venue-only amounts and extras. Rate divides
                        // column 7, VAT included, by BedsSold. For example, 2 guests staying from
                        // the 1st to the 4th give 3 nights and 6 beds, so 1200 gives a rate of
                        // 200. Zero pax or zero nights give a rate of 0.
                        ReportRowStruct rrs = new ReportRowStruct
                        {
                            Pax = pax,
                            BedsSold = (pax * (dateDepart - dateArrival).Days),
                            RoomsSold = rooms,
                            RateName = rateName,
                            AccomTotal = accomTotal - tax,
                            BookedBy = bookingCompany,
                            BookedByAgent = bookingAgent,
                            DateArrival = dateArrival,
                            DateDepart = dateDepart,
                            Extras = extras,
                            Guest = guest,
                            Invoice = invoice,
                            Levies = levies,
                            PaymentDate = paymentDate,
                            ExternalTransfers = externalTransfersLevy,
                            SubStantialLevies = CommunityLevies,
                            VAT = tax,
                            Total = ((accomTotal - tax) + levies + tax + externalTransfersLevy + CommunityLevies + extras),
                            TotalOutstanding = ((accomTotal - tax) + levies + tax + externalTransfersLevy + CommunityLevies + extras) + totalPayments,
                            Payments = Payments,
                            Rate = (pax * (dateDepart - dateArrival).Days) == 0 ? 0 : accomTotal / (pax * (dateDepart - dateArrival).Days),
                        };
                        // Payments is replaced by a new list below rather than cleared, so the
                        // stored row keeps its own list.
                        ReportList.Add(SdlCache.DeepCopy(rrs));


                        // Payments, paymentDate and totalPayments build up across a reservation's
                        // rows, so they must start empty for the next one; the other fields are
                        // reassigned from every row.
                        accomTotal = 0;
                        tax = 0;
                        extras = 0;
                        levies = 0;
                        externalTransfersLevy = 0;
                        CommunityLevies = 0;
                        paymentDate = string.Empty;
                        Payments = new List<Payment>();
                        totalPayments = 0;

                    }

                    // Every row of a reservation repeats the same per-reservation subquery values.
                    // Assigning them rather than summing avoids counting them once per payment
                    // row. The reads follow the SELECT column order.
                    reservationID = SdlDB.SQLGetId(row[15]);
                    bookingCompany = SdlDB.SQLGetString(row[0]);
                    guest = SdlDB.SQLGetString(row[1]);
                    // Trim clears the lone space left when both name parts are NULL.
                    bookingAgent = SdlDB.SQLGetString(row[2]).Trim();
                    dateArrival = SdlDB.SQLGetDateTime(row[3]);
                    dateDepart = SdlDB.SQLGetDateTime(row[4]);
                    // Pax is adults plus the three child counts, summed over all active rooms in
                    // the group, or taken from the reservation alone when it is not grouped.
                    pax = SdlDB.SQLGetId(row[5]);
                    // Rooms is 1 for a non-group reservation, otherwise the count of active
                    // reservations that share the group ID.
                    rooms = SdlDB.SQLGetId(row[6]);
                    accomTotal = SdlDB.SQLGetDecimal(row[7]);
                    tax = SdlDB.SQLGetDecimal(row[8]);
                    rateName = SdlDB.SQLGetString(row[9]);
                    // Column 10 takes the ten highest non-cancelled invoice IDs linked to the
                    // reservation's uncancelled transactions. It lists them in ascending order
                    // joined by ' , ', and SUBSTRING from position 4 strips the leading separator,
                    // so IDs 5 and 7 become '5 , 7'.
                    invoice = SdlDB.SQLGetString(row[10]).Trim();
                    extras = SdlDB.SQLGetDecimal(row[11]);
                    // The bank date of this row's transactions; it becomes the payment date text.
                    transDate = SdlDB.SQLGetDateTime(row[12]);
                    PaymentTypeID = SdlDB.SQLGetId(row[13]);
                    levies = SdlDB.SQLGetDecimal(row[14]);
                    // Columns 17 and 18 exist only when the query added them for this venue.
                    if (SdlCache.ActiveVenueID == 16961)
                    {
                        CommunityLevies = SdlDB.SQLGetDecimal(row[17]);
                        externalTransfersLevy = SdlDB.SQLGetDecimal(row[18]);
                    }

                    // Only rows with a positive payment type add payments.
                    if (PaymentTypeID > 0)
                    {
                        // Rows that differ only by bank date carry the same column 16 sum for
                        // their type, so only the first is taken. For example, two cash rows with
                        // different bank dates add one cash payment and one date.
                        if (!Payments.Any(P => P.PaymentTypeID == PaymentTypeID))
                        {
                            Payments.Add(new Payment
                            {
                                PaymentTypeID = PaymentTypeID,
                                Amount = SdlDB.SQLGetDecimal(row[16])
                            });

                            // Dates are joined with commas. A single date is exactly 10
                            // characters, and rendering uses that length to decide whether to
                            // apply a date format.
                            paymentDate += paymentDate != string.Empty ? "," : string.Empty;
                            paymentDate += transDate.ToString("dd/MM/yyyy");
                            totalPayments += SdlDB.SQLGetDecimal(row[16]);
                        }

                        // Builds the report-wide list of payment columns.
                        if (!PaymentTypeList.Contains(PaymentTypeID))
                        {
                            PaymentTypeList.Add(PaymentTypeID);
                        }
                    }
                }
                // Flushes the last reservation, which no change of ID closes. When the query
                // returns nothing, reservationID stays -1 and no row is added.
                if (reservationID > 0)
                {
                    ReportRowStruct rrs = new ReportRowStruct
                    {
                        Pax = pax,
                        BedsSold = (pax * (dateDepart - dateArrival).Days),
                        RoomsSold = rooms,
                        RateName = rateName,
                        AccomTotal = accomTotal - tax,
                        BookedBy = bookingCompany,
                        BookedByAgent = bookingAgent,
                        DateArrival = dateArrival,
                        DateDepart = dateDepart,
                        Extras = extras,
                        Guest = guest,
                        Invoice = invoice,
                        Levies = levies,
                        PaymentDate = paymentDate,
                        ExternalTransfers = externalTransfersLevy,
                        SubStantialLevies = CommunityLevies,
                        VAT = tax,
                        Total = ((accomTotal - tax) + levies + tax + externalTransfersLevy + CommunityLevies + extras),
                        TotalOutstanding = ((accomTotal - tax) + levies + tax + externalTransfersLevy + CommunityLevies + extras) + totalPayments,
                        Payments = Payments,
                        Rate = (pax * (dateDepart - dateArrival).Days) == 0 ? 0 : accomTotal / (pax * (dateDepart - dateArrival).Days),
                    };
                    ReportList.Add(SdlCache.DeepCopy(rrs));
                }


                // Render to page.

                mRow = 1;
                // Rendering starts at the top left; every write below moves the shared mRow and
                // mCol cursors explicitly.
                mCol = 1;
                printEstHeaderInfo();


                printReportName("Reservations Revenue for " + mStartDate.ToString("dd/MM/yyyy") + " to " + mEndDate.ToString("dd/MM/yyyy"));

                // Explanatory lines above the table; each one advances mRow by one.
                mExcelView.setCellValue(mRow++, mCol, "This report selects all reservations that fall within the period selected and are related to reservations only. Both dates are inclusive. ");
                mExcelView.setCellValue(mRow++, mCol, "The figures displayed reflect the totals of ALL transactions recorded on the reservations.");
                mExcelView.setCellValue(mRow++, mCol, "Only the master room of group bookings will be displayed on the report. All charges and extras for all rooms in a group booking are added together and displayed on the report next to the master room.");
                mRow++;
                mCol = 1;

                // Columns 1 to 18 of the header are fixed and follow the order the data loop
                // writes them in. The totals row skips columns 10 (Rate Name), 11 (Invoice) and 18
                // (Payment Date) by number, so moving a column breaks the totals.
                mExcelView.setRowFontSize(mRow, 12);
                mExcelView.setRowHeight(mRow, 30);
                mExcelView.setRowFontBold(mRow);
                mExcelView.setColWidth(mCol, 39.5);
                mExcelView.setCellValue(mRow, mCol, "Booking Company");
                mExcelView.setColAlignment(mCol, HorizontalAlignment.Left);
                mCol++;
                mExcelView.setRowFontBold(mRow);
                mExcelView.setColWidth(mCol, 26.17);
                mExcelView.setCellValue(mRow, mCol, "Guest Name");
                mExcelView.setColAlignment(mCol, HorizontalAlignment.Left);
                mCol++;
                mExcelView.setRowFontBold(mRow);
                mExcelView.setColWidth(mCol, 26.17);
                mExcelView.setCellValue(mRow, mCol, "Booking Agent");
                mExcelView.setColAlignment(mCol, HorizontalAlignment.Left);
                mCol++;
                mExcelView.setRowFontBold(mRow);
                mExcelView.setColWidth(mCol, 26.17);
                mExcelView.setCellValue(mRow, mCol, "Arrival Date");
                mExcelView.setColAlignment(mCol, HorizontalAlignment.Left);
                mCol++;
                mExcelView.setRowFontBold(mRow);
                mExcelView.setColWidth(mCol, 13.5);
                mExcelView.setCellValue(mRow, mCol, "Pax");
                mExcelView.setColAlignment(mCol, HorizontalAlignment.Center);
                mCol++;
                mExcelView.setRowFontBold(mRow);
                mExcelView.setColWidth(mCol, 16.33);
                mExcelView.setCellValue(mRow, mCol, "Beds Sold");
                mExcelView.setColAlignment(mCol, HorizontalAlignment.Center);
                mCol++;
                mExcelView.setRowFontBold(mRow);
                mExcelView.setColWidth(mCol, 16.50);
                mExcelView.setCellValue(mRow, mCol, "Rooms Sold");
                mExcelView.setColAlignment(mCol, HorizontalAlignment.Center);
                mCol++;
                mExcelView.setRowFontBold(mRow);
                mExcelView.setColFormat(mCol, mExcelView.getCurrencyFormat());
                mExcelView.setColWidth(mCol, 27.33);
                // Lodge Income shows AccomTotal, which is net of VAT.
                mExcelView.setCellValue(mRow, mCol, "Lodge Income");
                mExcelView.setColAlignment(mCol, HorizontalAlignment.Right);
                mExcelView.setColFormat(mCol, mExcelView.getCurrencyFormat());
                mCol++;
                mExcelView.setRowFontBold(mRow);
                mExcelView.setColWidth(mCol, 21.83);
                mExcelView.setCellValue(mRow, mCol, "Rate");
                mExcelView.setColAlignment(mCol, HorizontalAlignment.Right);
                mExcelView.setColFormat(mCol, mExcelView.getCurrencyFormat());
                mCol++;
                mExcelView.setRowFontBold(mRow);
                mExcelView.setColWidth(mCol, 21.83);
                mExcelView.setCellValue(mRow, mCol, "Rate Name");
                mExcelView.setColAlignment(mCol, HorizontalAlignment.Left);
                mCol++;

                mExcelView.setRowFontBold(mRow);
                mExcelView.setColWidth(mCol, 21.83);
                mExcelView.setCellValue(mRow, mCol, "Invoice");
                mExcelView.setColAlignment(mCol, HorizontalAlignment.Left);
                mCol++;

                mExcelView.setRowFontBold(mRow);
                mExcelView.setColWidth(mCol, 21.83);
                mExcelView.setCellValue(mRow, mCol, "Tourism Levy");
                mExcelView.setColAlignment(mCol, HorizontalAlignment.Right);
                mExcelView.setColFormat(mCol, mExcelView.getCurrencyFormat());
                mCol++;
                mExcelView.setRowFontBold(mRow);
                mExcelView.setColWidth(mCol, 21.83);
                mExcelView.setCellValue(mRow, mCol, "VAT");
                mExcelView.setColAlignment(mCol, HorizontalAlignment.Right);
                mExcelView.setColFormat(mCol, mExcelView.getCurrencyFormat());
                mCol++;

                mExcelView.setRowFontBold(mRow);
                mExcelView.setColWidth(mCol, 21.83);
                mExcelView.setCellValue(mRow, mCol, "Sustainability Levies");
                mExcelView.setColAlignment(mCol, HorizontalAlignment.Right);
                mExcelView.setColFormat(mCol, mExcelView.getCurrencyFormat());
                mCol++;
                mExcelView.setRowFontBold(mRow);
                mExcelView.setColWidth(mCol, 21.83);
                mExcelView.setCellValue(mRow, mCol, "External Transfers");
                mExcelView.setColAlignment(mCol, HorizontalAlignment.Right);
                mExcelView.setColFormat(mCol, mExcelView.getCurrencyFormat());
                mCol++;
                mExcelView.setRowFontBold(mRow);
                mExcelView.setColWidth(mCol, 21.83);
                mExcelView.setCellValue(mRow, mCol, "Extras");
                mExcelView.setColAlignment(mCol, HorizontalAlignment.Right);
                mExcelView.setColFormat(mCol, mExcelView.getCurrencyFormat());
                mCol++;
                mExcelView.setRowFontBold(mRow);
                mExcelView.setColWidth(mCol, 21.83);
                mExcelView.setCellValue(mRow, mCol, "Total");
                mExcelView.setColAlignment(mCol, HorizontalAlignment.Right);
                mExcelView.setColFormat(mCol, mExcelView.getCurrencyFormat());
                mCol++;
                mExcelView.setRowFontBold(mRow);
                mExcelView.setColWidth(mCol, 21.83);
                // Formatted as text because the cell can hold several comma separated dates.
                mExcelView.setCellValue(mRow, mCol, "Payment Date");
                mExcelView.setColAlignment(mCol, HorizontalAlignment.Left);
                mExcelView.setColFormat(mCol, "Text");
                mCol++;
                // Adds one currency column per payment type, headed by its name and in
                // PaymentTypeList order; the data loop fills them in the same order.
                if (!SdlCache.ListIsNullOrEmpty(PaymentTypeList))
                {
                    for (int i = 0; i < PaymentTypeList.Count; i++)
                    {
                        mExcelView.setRowFontBold(mRow);
                        mExcelView.setColWidth(mCol, 21.83);
                        mExcelView.setCellValue(mRow, mCol, SdlCache.GetPaymentTypeName(PaymentTypeList[i]));
                        mExcelView.setColAlignment(mCol, HorizontalAlignment.Right);
                        mExcelView.setColFormat(mCol, mExcelView.getCurrencyFormat());
                        mCol++;
                    }
                }
                mExcelView.setRowFontBold(mRow);
                mExcelView.setColWidth(mCol, 21.83);
                // Total Outstanding is Total plus the sum of this reservation's distinct payment
                // amounts.
                mExcelView.setCellValue(mRow, mCol, "Total Outstanding");
                mExcelView.setColAlignment(mCol, HorizontalAlignment.Right);
                mExcelView.setColFormat(mCol, mExcelView.getCurrencyFormat());
                mCol++;
                // One past the last used column. The totals loop stops before it, so Total
                // Outstanding is still summed.
                int lastCol = mCol;

                mExcelView.setRowAlignment(mRow, HorizontalAlignment.Left);

                mRow++;
                // firstRow is two rows below the header, because the data loop increments mRow
                // before writing and leaves one empty row after the header.
                int firstRow = mRow + 1;


                // Each write advances mCol, so these writes must stay in header order.
                foreach (ReportRowStruct rrs in ReportList)
                {
                    mRow++;
                    mCol = 1;

                    mExcelView.setCellValue(mRow, mCol++, rrs.BookedBy);
                    mExcelView.setCellValue(mRow, mCol++, rrs.Guest);
                    mExcelView.setCellValue(mRow, mCol++, rrs.BookedByAgent);
                    mExcelView.setCellValue(mRow, mCol++, rrs.DateArrival.ToString("dd/MM/yyyy"));
                    mExcelView.setCellValue(mRow, mCol++, rrs.Pax.ToString());
                    mExcelView.setCellValue(mRow, mCol++, rrs.BedsSold.ToString());
                    mExcelView.setCellValue(mRow, mCol++, rrs.RoomsSold.ToString());
                    mExcelView.setCellValue(mRow, mCol++, rrs.AccomTotal.ToString("0.00"));
                    mExcelView.setCellValue(mRow, mCol++, rrs.Rate.ToString("0.00"));
                    mExcelView.setCellValue(mRow, mCol++, rrs.RateName);
                    mExcelView.setCellValue(mRow, mCol++, rrs.Invoice);
                    mExcelView.setCellValue(mRow, mCol++, rrs.Levies.ToString("0.00"));
                    mExcelView.setCellValue(mRow, mCol++, rrs.VAT.ToString("0.00"));
                    mExcelView.setCellValue(mRow, mCol++, rrs.SubStantialLevies.ToString("0.00"));
                    mExcelView.setCellValue(mRow, mCol++, rrs.ExternalTransfers.ToString("0.00"));
                    mExcelView.setCellValue(mRow, mCol++, rrs.Extras.ToString("0.00"));
                    mExcelView.setCellValue(mRow, mCol++, rrs.Total.ToString("0.00"));

                    // A single date (10 characters) or an empty string gets a date format; several
                    // joined dates stay as text.
                    if (rrs.PaymentDate.Length <= 10)
                    {
                        mExcelView.setCellFormat(mRow, mCol, "dd/MM/yyyy");
                    }
                    mExcelView.setCellValue(mRow, mCol++, rrs.PaymentDate);

                    // Walks the payment types in header order. A type the reservation lacks still
                    // advances mCol, so later amounts stay under the right heading.
                    foreach (int PaymentTyoeID in PaymentTypeList)
                    {
                        bool hasPayment = false;
                        for (int j = 0; j < rrs.Payments.Count; j++)
                        {
                            if (rrs.Payments[j].PaymentTypeID == PaymentTyoeID)
                            {
                                mExcelView.setCellValue(mRow, mCol++, rrs.Payments[j].Amount.ToString("0.00"));
                                hasPayment = true;
                                break;
                            }
                        }
                        if (!hasPayment)
                        {
                            mCol++;
                        }
                    }
                    mExcelView.setCellValue(mRow, mCol++, rrs.TotalOutstanding.ToString("0.00"));
                }
                // The totals row sits directly below the last data row.
                mRow++;

                // 'Total:' goes in the Arrival Date column, and the sums start at Pax.
                mCol = 4;
                mExcelView.setRowFontBold(mRow);
                mExcelView.setCellValue(mRow, mCol++, "Total:");

                // Covers every column up to and including Total Outstanding.
                while (mCol < lastCol)
                {
                    // Columns 10, 11 and 18 hold rate names, invoice numbers and payment dates,
                    // which are not summed. Adding or moving a fixed column means changing these
                    // numbers.
                    if (mCol == 10 || mCol == 11 || mCol == 18)
                    {
                        mCol++;
                        continue;
                    }
                    // mRow is greater than firstRow only when at least one data row was written.
                    // With none, mRow equals firstRow and a literal 0.00 is written instead of a
                    // formula over an empty range.
                    if (mRow > firstRow)
                    {
                        mExcelView.setCellSumFormula(mRow, mCol, firstRow, mCol, mRow - 1, mCol);
                    }
                    else
                    {
                        mExcelView.setCellValue(mRow, mCol, "0.00");
                    }

                    mCol++;
                }

            }
            catch (Exception a)
            {
                // Any failure in the query or the sheet writes is logged as critical and not
                // rethrown. The caller sees no error, and the sheet may be only partly written.
                SdlDB.WriteLog(a, SdlDB.LogType.Critical);
            }
        }
        

        #endregion
    }
}
