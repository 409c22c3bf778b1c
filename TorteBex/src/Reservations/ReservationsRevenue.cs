/*
 * Builds a reservations revenue report for a date range, with one row per active master
 * reservation that overlaps the period. A master reservation is an ungrouped booking or the head
 * of a group, and its accommodation, tax, levies, extras and payment amounts are summed across the
 * whole group. ReservationsRevenueReport sets up the fixed header columns and then calls
 * ResRevenueReport, which runs one SQL query, folds the several result rows each reservation
 * yields into a ReportRowStruct, and turns those into report rows. ResRevenueReport also returns,
 * through an out list, the payment type ids it met, in first-seen order, and the caller adds one
 * header column per id in that same order so the trailing cells line up. Both methods share the
 * one ReportBuilder created in the constructor.
 */
namespace TorteBex.Reservations
{
    using System;
    using System.Collections.Generic;
    using System.Data;
    using System.Linq;
    using DatabaseHandlers;
    using SBase;
    using BelraBex;
    using BelraBex.Structs;
    using static BelraBex.Report;

    public class ReservationsRevenue
    {
        /// <summary>
        /// Shared by both methods to create the section, columns, rows and cells; it is assigned
        /// once, in the constructor.
        /// </summary>
        private ReportBuilder mBuilder;
        private decimal mTotalPackage;
        private decimal mTotalPackageExtras;
        private decimal mTotalAccom;
        private decimal mTotalConf;
        private decimal mTotalNonTaxCharges;
        private decimal mTotalCharges;
        private decimal mTotalRevenue;
        private decimal mTotalPayments;
        private decimal mTotalTax;
        private decimal mTotalExpenses;
        private decimal mTotalRefund;
        private decimal mTotalLevies;
        private decimal mTotalCommissions;
        private decimal mTotalBeds;
        private decimal mTotalRooms;
        private int mTotalAdults;
        private int mTotalChildren;

        public ReservationsRevenue()
        {
            mBuilder = new ReportBuilder();
        }

        /// <summary>
        /// Returns a report with a single section. The dates go both to the Report constructor and
        /// to ResRevenueReport, and the product type id is passed on to ResRevenueReport.
        /// </summary>
        public Report ReservationsRevenueReport(DateTime pStartDate, DateTime pEndDate, int pProductTypeID)
        {
            List<string>
                trCriteria = new List<string>();
            // The first string repeats the title, and the rest are explanatory lines handed to the
            // Report constructor as its criteria.
            trCriteria.Add("Reservations Revenue");
            trCriteria.Add("This report selects all reservations that fall within the period selected and are related to reservations only. Both dates are inclusive. ");
            trCriteria.Add("The figures displayed reflect the totals of ALL transactions recorded on the reservations.");
            trCriteria.Add("Only the master room of group bookings will be displayed on the report. All charges and extras for all rooms in a group booking are added together and displayed on the report next to the master room.");

            Report
                trReport = new Report("Reservations Revenue", trCriteria, pStartDate, pEndDate);

            Section
                secSection = mBuilder.NewSection();

            // These nineteen fixed columns must stay in the same order as the nineteen cells each
            // row adds in ResRevenueReport. Inserting or moving one would shift every later cell
            // under the wrong header.
            secSection.Columns.Add(mBuilder.NewColumn("Booking Company", true, false, "", "", 0, 0, 0, ReportBuilder.HorizontalAlignment.Left));
            secSection.Columns.Add(mBuilder.NewColumn("Guest Name", true, false, "", "", 0, 0, 0, ReportBuilder.HorizontalAlignment.Left));
            secSection.Columns.Add(mBuilder.NewColumn("Booking Agent", true, false, "", "", 0, 0, 0, ReportBuilder.HorizontalAlignment.Left));
            secSection.Columns.Add(mBuilder.NewColumn("Arrival Date", true, false, "", "", 0, 0, 0, ReportBuilder.HorizontalAlignment.Left));
            secSection.Columns.Add(mBuilder.NewColumn("Pax", true, false, "", "", 0, 0, 0, ReportBuilder.HorizontalAlignment.Right));
            secSection.Columns.Add(mBuilder.NewColumn("Beds Sold", true, false, "", "", 0, 0, 0, ReportBuilder.HorizontalAlignment.Right));
            secSection.Columns.Add(mBuilder.NewColumn("Rooms Sold", true, false, "", "", 0, 0, 0, ReportBuilder.HorizontalAlignment.Right));
            secSection.Columns.Add(mBuilder.NewColumn("Lodge Income", true, false, "", "", 0, 0, 0, ReportBuilder.HorizontalAlignment.Center));
            secSection.Columns.Add(mBuilder.NewColumn("Rate", true, false, "", "", 0, 0, 0, ReportBuilder.HorizontalAlignment.Center));
            secSection.Columns.Add(mBuilder.NewColumn("Rate Name", true, false, "", "", 0, 0, 0, ReportBuilder.HorizontalAlignment.Left));
            secSection.Columns.Add(mBuilder.NewColumn("Invoice", true, false, "", "", 0, 0, 0, ReportBuilder.HorizontalAlignment.Left));
            secSection.Columns.Add(mBuilder.NewColumn("Tourism Levy", true, false, "", "", 0, 0, 0, ReportBuilder.HorizontalAlignment.Center));
            secSection.Columns.Add(mBuilder.NewColumn("VAT", true, false, "", "", 0, 0, 0, ReportBuilder.HorizontalAlignment.Center));
            secSection.Columns.Add(mBuilder.NewColumn("Sustainability Levies", true, false, "", "", 0, 0, 0, ReportBuilder.HorizontalAlignment.Center));
            secSection.Columns.Add(mBuilder.NewColumn("External Transfers", true, false, "", "", 0, 0, 0, ReportBuilder.HorizontalAlignment.Center));
            secSection.Columns.Add(mBuilder.NewColumn("Extras", true, false, "", "", 0, 0, 0, ReportBuilder.HorizontalAlignment.Center));
            secSection.Columns.Add(mBuilder.NewColumn("Total", true, false, "", "", 0, 0, 0, ReportBuilder.HorizontalAlignment.Center));
            secSection.Columns.Add(mBuilder.NewColumn("Payment Date", true, false, "", "", 0, 0, 0, ReportBuilder.HorizontalAlignment.Left));
            secSection.Columns.Add(mBuilder.NewColumn("Total Outstanding", true, false, "", "", 0, 0, 0, ReportBuilder.HorizontalAlignment.Center));

            List<Report.Row>
                trRows1;
            List<int>
                PaymentTypes;
            // Rows are built before the payment columns are added because the set of payment types
            // is only known once the query has been read.
            trRows1 = ResRevenueReport(pStartDate, pEndDate, pProductTypeID, out PaymentTypes);

            if (!SdlCache.ListIsNullOrEmpty(PaymentTypes))
            {
                // Header names are looked up in SdlCache per id, in the order ResRevenueReport
                // first met them, which is also the order each row writes its payment cells.
                for (int i = 0; i < PaymentTypes.Count; i++)
                    secSection.Columns.Add(mBuilder.NewColumn(SdlCache.GetPaymentTypeName(PaymentTypes[i]), true, false, "", "", 0, 0, 0, ReportBuilder.HorizontalAlignment.Left));
            }

            secSection.Rows.AddRange(trRows1);

            trReport.AddSection(secSection);

            return trReport;
        }

        /// <summary>
        /// Runs the revenue query, folds its rows per master reservation and returns formatted
        /// report rows. pPaymentTypes receives each distinct positive PaymentTypeID seen, in order
        /// of first appearance. Any exception is rethrown wrapped in a new Exception.
        /// </summary>
        public List<Report.Row> ResRevenueReport(DateTime pStartDate, DateTime pEndDate, int pProductTypeID, out List<int> pPaymentTypes)
        {
            List<Report.Row> trRows = new List<Report.Row>();
            // Assigned before the try so the out parameter is set on every path, including the
            // throwing one.
            pPaymentTypes = new List<int>();

            try
            {
                List<DBParam>
                    lstParams = new List<DBParam>();
                DBParam
                    dbParam;

                dbParam = new DBParam();
                dbParam.Name = "@StartDate";
                dbParam.DBType = DbType.DateTime;
                // Only the date part is sent, so any time of day is dropped. With the WHERE clause
                // below, a stay is included when it arrives on or before the end date and departs
                // after the start date; a stay departing exactly on the start date is left out.
                dbParam.Value = pStartDate.Date;
                lstParams.Add(dbParam);

                dbParam = new DBParam();
                dbParam.Name = "@EndDate";
                dbParam.DBType = DbType.DateTime;
                dbParam.Value = pEndDate.Date;
                lstParams.Add(dbParam);

                // Result columns are read by position, so their order matters: 0 account name, 1
                // guest name, 2 the account's contact name or '', 3 arrival, 4 departure, 5 pax
                // over all active rooms of the group, 6 room count (1 when ungrouped), 7 amount
                // and 8 Tax1 of transactions whose product type has a ProductTypeType other than
                // 1. For a grouped booking, transactions are matched on Group_ReservationID;
                // otherwise they are matched on the reservation's own id.
                string
                    sql = "SELECT " +
                        "(SELECT Name FROM SdAccounts WITH (NOLOCK) WHERE SdAccounts.AccountID=R.Other_AccountID)," +
                        "(SELECT ISNULL(FirstName,'') + ' ' + ISNULL(LastName,'') FROM SdContacts WITH (NOLOCK) WHERE SdContacts.ContactID=R.ContactID)," +
                        "(CASE WHEN R.Other_AccountID IS NOT NULL THEN " +
                        "(SELECT ISNULL(SdContacts.Firstname,'') + ' ' + ISNULL(SdContacts.Lastname,'') FROM SdContacts WITH (NOLOCK) WHERE SdContacts.ContactID = " +
                        "(SELECT SdAccounts.ContactID FROM SdAccounts WITH (NOLOCK) WHERE SdAccounts.AccountID = R.Other_AccountID)" +
                        ") ELSE (SELECT '') END)," +
                        "R.DateArrival,R.DateDepart," +
                        "(SELECT SUM(R1.Adults + R1.Child1 + R1.Child2 + R1.Child3) FROM SdReservations R1 WITH (NOLOCK) " +
                        "WHERE ((R.Group_ReservationID IS NULL AND R1.ReservationID = R.ReservationID) OR (R.Group_ReservationID IS NOT NULL AND R1.Group_ReservationID = R.Group_ReservationID)) AND R1.IsActive = " + DatabaseHandler.SQLBoolean(true) + ")," +
                        "(CASE WHEN (R.Group_ReservationID IS NULL) THEN (SELECT 1) ELSE (SELECT COUNT(*) FROM SdReservations R1 WITH (NOLOCK) WHERE R1.Group_ReservationID = R.Group_ReservationID AND R1.IsActive = 1) END)," +
                        "(SELECT SUM(T.Amount) FROM SdTransactions T WITH (NOLOCK) " +
                        "WHERE ((R.Group_ReservationID IS NOT NULL AND T.ReservationID = R.Group_ReservationID) OR (R.Group_ReservationID IS NULL AND T.ReservationID = R.ReservationID)) AND T.Cancel_TransactionID IS NULL " +
                        "AND T.ProductID IN (SELECT P.ProductID FROM SdlProducts P WITH (NOLOCK) WHERE P.ProductTypeID IN (SELECT PT.ProductTypeID FROM SdlProductTypes PT WITH (NOLOCK) WHERE PT.ProductTypeType <> 1)))," +
                        "(SELECT SUM(T.Tax1) FROM SdTransactions T WITH (NOLOCK) " +
                        "WHERE ((R.Group_ReservationID IS NOT NULL AND T.ReservationID = R.Group_ReservationID) OR (R.Group_ReservationID IS NULL AND T.ReservationID = R.ReservationID)) AND T.Cancel_TransactionID IS NULL " +
                        "AND T.ProductID IN (SELECT P.ProductID FROM SdlProducts P WITH (NOLOCK) WHERE P.ProductTypeID IN (SELECT PT.ProductTypeID FROM SdlProductTypes PT WITH (NOLOCK) WHERE PT.ProductTypeType <> 1))),";
                // Columns continue: 9 rate name, 10 invoice ids, 11 amount of ProductTypeType 1
                // transactions, 12 BankDate, 13 PaymentTypeID, 14 levy transactions raised from
                // column 7's transactions, 15 ReservationID, 16 total for this row's payment type,
                // or 0 when the row has none. The invoice subquery takes up to ten highest
                // non-cancelled ids, joins them in ascending order as ' , 12 , 15', and SUBSTRING
                // from position 4 strips the leading ' , ' to give '12 , 15'.
                sql = sql +
                    "(SELECT Name FROM SdlRateNames WITH (NOLOCK) WHERE SdlRateNames.RateNameID=R.RateNameID)," +
                    "(SELECT SUBSTRING((SELECT ' , ' + CAST(ST1.InvoiceID AS VARCHAR(50))  AS[text()] FROM SxInvoiceTransaction ST1 WITH (NOLOCK) Where ST1.InvoiceID IS NOT NULL  AND ST1.InvoiceID IN (SELECT Top 10 InvoiceID FROM SxInvoiceTransaction SIT WITH (NOLOCK) WHERE InvoiceID is not null  AND SIT.TransactionID IN (SELECT T2.TransactionID FROM SdTransactions T2 WITH (NOLOCK) WHERE ((R.Group_ReservationID IS NOT NULL AND T2.ReservationID = R.Group_ReservationID) OR (R.Group_ReservationID IS NULL AND T2.ReservationID = R.ReservationID)) AND T2.Cancel_TransactionID IS NULL) " +
                    "AND SIT.IsCancelled = " + DatabaseHandler.SQLBoolean(false) + " ORDER BY SIT.InvoiceID DESC) GROUP BY ST1.InvoiceID ORDER BY ST1.InvoiceID FOR XML PATH ('')), 4, 1000) [InvoiceID])," +
                    "(SELECT SUM(T1.Amount) FROM SdTransactions T1 WITH (NOLOCK) WHERE ((R.Group_ReservationID IS NOT NULL AND T1.ReservationID = R.Group_ReservationID) OR (R.Group_ReservationID IS NULL AND T1.ReservationID = R.ReservationID)) AND T1.Cancel_TransactionID IS NULL " +
                    "AND T1.ProductID IN (SELECT P.ProductID FROM SdlProducts P WITH (NOLOCK) WHERE P.ProductTypeID IN (SELECT PT.ProductTypeID FROM SdlProductTypes PT WITH (NOLOCK) WHERE PT.ProductTypeType = 1))),T.BankDate,T.PaymentTypeID," +
                    "(SELECT SUM(Amount) FROM SdTransactions T1 WITH (NOLOCK) WHERE T1.LevyID IS NOT NULL AND T1.LevySource_TransactionID IN (SELECT T2.TransactionID FROM SdTransactions T2 WITH (NOLOCK) " +
                    "WHERE ((R.Group_ReservationID IS NOT NULL AND T2.ReservationID = R.Group_ReservationID) OR (R.Group_ReservationID IS NULL AND T2.ReservationID = R.ReservationID)) " +
                    "AND T2.Cancel_TransactionID IS NULL AND T2.ProductID IN (SELECT P.ProductID FROM SdlProducts P WITH (NOLOCK) WHERE P.ProductTypeID IN (SELECT PT.ProductTypeID FROM SdlProductTypes PT WITH (NOLOCK) WHERE PT.ProductTypeType <> 1)))),R.ReservationID," +
                    "(CASE WHEN (T.PaymentTypeID IS NOT NULL) THEN (SELECT SUM(Amount) FROM SdTransactions T1 WITH (NOLOCK) WHERE ((R.Group_ReservationID IS NOT NULL AND T1.ReservationID = R.Group_ReservationID) OR (R.Group_ReservationID IS NULL AND T1.ReservationID = R.ReservationID)) AND T1.Cancel_TransactionID IS NULL AND T1.PaymentTypeID=T.PaymentTypeID) ELSE (SELECT 0) END)";
                // For this venue id only, two more columns are appended: 17 sums transactions of
                // product type 1019 and 18 sums those of sub-category 1000. The reader checks the
                // column count before reading them, so other venues get 0 for both.
                if (SdlCache.ActiveVenue.VenueID == 16961)
                {
                    sql = sql + ",(SELECT SUM(T.Amount) FROM SdTransactions T WITH (NOLOCK) " +
                    "WHERE ((R.Group_ReservationID IS NOT NULL AND T.ReservationID = R.Group_ReservationID) OR (R.Group_ReservationID IS NULL AND T.ReservationID = R.ReservationID)) AND T.Cancel_TransactionID IS NULL " +
                    "AND T.ProductID IN (SELECT P.ProductID FROM SdlProducts P WITH (NOLOCK) WHERE P.ProductTypeID = 1019))";
                    sql = sql + ",(SELECT SUM(T.Amount) FROM SdTransactions T WITH (NOLOCK) " +
                    "WHERE ((R.Group_ReservationID IS NOT NULL AND T.ReservationID = R.Group_ReservationID) OR (R.Group_ReservationID IS NULL AND T.ReservationID = R.ReservationID)) AND T.Cancel_TransactionID IS NULL " +
                    "AND T.ProductID IN (SELECT P.ProductID FROM SdlProducts P WITH (NOLOCK) WHERE P.SubCategoryID = 1000))";
                }
                // The transaction join yields many rows per reservation; grouping by PaymentTypeID
                // and BankDate leaves one row per payment type and bank date, plus rows with a
                // null type. Only masters pass the filter, meaning ungrouped bookings or the one
                // whose Group_ReservationID equals its own id. Ordering by ReservationID keeps
                // each booking's rows adjacent for the loop below.
                sql = sql + " FROM SdReservations R WITH (NOLOCK) " +
                    " INNER JOIN SdTransactions T on (T.ReservationID = R.ReservationID OR (R.Group_ReservationID IS NOT NULL AND T.ReservationID = R.Group_ReservationID)) " +
                    "WHERE (R.Group_ReservationID IS NULL OR R.Group_ReservationID = R.ReservationID) AND R.IsActive = 1 AND T.Cancel_TransactionID IS NULL AND R.DateArrival <= @EndDate AND R.DateDepart > @StartDate " +
                    "GROUP BY T.PaymentTypeID,R.Group_ReservationID,R.ReservationID,R.Other_AccountID,R.ContactID,R.DateArrival,R.DateDepart,R.RateNameID,T.BankDate ORDER BY R.ReservationID,T.PaymentTypeID";

                DataTable
                    dtList = HelperClass.GetDataSetTable(HelperClass.GetDataSet2(sql, lstParams));

                // Most working values are overwritten by every row of the current booking, but the
                // query repeats those columns on each of its rows, so the flush sees the booking's
                // values. Payments, PaymentDates and Outstanding instead accumulate across the
                // rows.
                int ResID = -1,
                    Pax = 0,
                    Rooms = 0,
                    PaymentTypeID = -1;
                decimal Accom = 0,
                    VAT = 0,
                    ExternalTransfers = 0,
                    TouristAccess = 0,
                    Extras = 0,
                    TourismLevy = 0,
                    PaymentAmount = 0,
                    Outstanding = 0;
                string BookedBy = string.Empty,
                    Guest = string.Empty,
                    AgenName = string.Empty,
                    InvoiceNo = string.Empty,
                    RateName = string.Empty,
                    PaymentDates = string.Empty;
                DateTime DateArrival = DateTime.MinValue,
                    DateDepart = DateTime.MinValue,
                    PaymentDate = DateTime.MinValue;
                List<Payment> Payments = new List<Payment>();
                List<ReportRowStruct> RowList = new List<ReportRowStruct>();
                decimal Adrate = 0;
                // Cast turns the untyped DataRowCollection into IEnumerable<DataRow> so that
                // Concat can append the null sentinel.
                foreach (DataRow dr in dtList.Rows.Cast<DataRow>().Concat(new DataRow[] { null }))
                {
                    // A row is flushed when the reservation id changes, and at the null that
                    // follows the last row. This relies on the query
                    // ordering by R.ReservationID, so each master booking's rows arrive together.
                    // ResID starts at -1, so nothing is flushed before the first row is read.
                    if (ResID > 0 && (dr == null || ResID != Utils.SQLObjectGetId(dr[15])))
                    {
                        ReportRowStruct RowStruct;
                        RowStruct = new ReportRowStruct();
                        RowStruct.Pax = Pax;
                        // Beds sold is pax times nights from the master's dates, so 4 guests
                        // arriving on the 10th and departing on the 13th give 4 × 3 = 12.
                        RowStruct.BedsSold = Pax * (DateDepart - DateArrival).Days;
                        RowStruct.RoomsSold = Rooms;
                        RowStruct.RateName = RateName;
                        // VAT and levies are taken off column 7's amount, so 1150 with 150 VAT and
                        // 20 levies gives an AccomTotal of 980.
                        RowStruct.AccomTotal = Accom - VAT - TouristAccess;
                        RowStruct.BookedBy = BookedBy;
                        RowStruct.BookedByAgent = AgenName;
                        RowStruct.DateArrival = DateArrival;
                        RowStruct.DateDepart = DateDepart;
                        RowStruct.Extras = Extras;
                        RowStruct.Guest = Guest;
                        RowStruct.Invoice = InvoiceNo;
                        RowStruct.Levies = TouristAccess;
                        RowStruct.PaymentDate = PaymentDates;
                        RowStruct.ExternalTransfers = ExternalTransfers;
                        RowStruct.SubStantialLevies = TourismLevy;
                        RowStruct.VAT = VAT;
                        // Levies and VAT are added back, so without the venue-specific columns
                        // Total equals column 7 plus Extras: 980 + 20 + 150 + 0 + 0 + 200 = 1350
                        // when Extras is 200.
                        RowStruct.Total = RowStruct.AccomTotal + RowStruct.Levies + RowStruct.VAT + RowStruct.ExternalTransfers + RowStruct.SubStantialLevies + RowStruct.Extras;
                        // Adds the summed column 16 amounts, one per payment type, to Total; for
                        // example, a Total of 1350 and a summed amount of -1000 give 350.
                        RowStruct.TotalOutstanding = RowStruct.Total + Outstanding;
                        RowStruct.Payments = Payments;
                        // Rate divides the column 7 amount by beds sold, so 1150 over 12 beds
                        // gives 95.83 once formatted. A stay with zero nights or zero pax gives 0
                        // instead of dividing by zero.
                        RowStruct.Rate = RowStruct.BedsSold != 0 ? Accom / RowStruct.BedsSold : 0;
                        RowList.Add(RowStruct);
                        // A fresh list is needed because the flushed struct keeps a reference to
                        // the old one; reusing it would mix payments from different bookings.
                        Payments = new List<Payment>();
                        PaymentDates = string.Empty;
                        Outstanding = 0;
                    }
                    // The null sentinel stops the loop only after the flush above has handled the
                    // last booking.
                    if (dr == null)
                        break;
                    // Taken from column 15, the same value the flush check compares against.
                    ResID = Utils.SQLObjectGetId(dr[15]);
                    BookedBy = Utils.SQLObjectGetString(dr[0]);
                    Guest = Utils.SQLObjectGetString(dr[1]);
                    // Trimmed because the query joins the first and last names with a space, which
                    // leaves stray spaces when either part is empty.
                    AgenName = Utils.SQLObjectGetString(dr[2]).Trim();
                    DateArrival = Utils.SQLObjectGetDateTime(dr[3]);
                    DateDepart = Utils.SQLObjectGetDateTime(dr[4]);
                    Pax = Utils.SQLObjectGetId(dr[5]);
                    Rooms = Utils.SQLObjectGetId(dr[6]);
                    Accom = Utils.SQLObjectGetDecimal(dr[7]);
                    VAT = Utils.SQLObjectGetDecimal(dr[8]);
                    RateName = Utils.SQLObjectGetString(dr[9]);
                    InvoiceNo = Utils.SQLObjectGetString(dr[10]).Trim();
                    Extras = Utils.SQLObjectGetDecimal(dr[11]);
                    PaymentDate = Utils.SQLObjectGetDateTime(dr[12]);
                    PaymentTypeID = Utils.SQLObjectGetId(dr[13]);
                    TouristAccess = Utils.SQLObjectGetDecimal(dr[14]);
                    // Columns 17 and 18 exist only when the venue-specific subqueries were added;
                    // otherwise both values stay 0.
                    TourismLevy = dtList.Columns.Count > 17 ? Utils.SQLObjectGetDecimal(dr[17]) : 0;
                    ExternalTransfers = dtList.Columns.Count > 18 ? Utils.SQLObjectGetDecimal(dr[18]) : 0;

                    // Rows whose PaymentTypeID is not positive add no payment and no payment
                    // column.
                    if (PaymentTypeID > 0)
                    {
                        // A booking can have several rows for one payment type when its payments
                        // fall on different bank dates. Column 16 already sums every payment of
                        // that type, so only the first such row is used, and only its bank date is
                        // listed.
                        if (!Payments.Any(P => P.PaymentTypeID == PaymentTypeID))
                        {
                            Payments.Add(new Payment()
                            {
                                PaymentTypeID = PaymentTypeID,
                                Amount = Utils.SQLObjectGetDecimal(dr[16])
                            });
                            if (!string.IsNullOrEmpty(PaymentDates))
                                PaymentDates = PaymentDates + ",";
                            // Each payment type contributes one dd/MM/yyyy date, joined with
                            // commas and no spaces.
                            PaymentDates = PaymentDates + PaymentDate.ToString("dd/MM/yyyy");
                            Outstanding = Outstanding + Utils.SQLObjectGetDecimal(dr[16]);
                        }
                        // Collected across all bookings so that every row emits cells for the same
                        // full set of types.
                        if (!pPaymentTypes.Contains(PaymentTypeID))
                            pPaymentTypes.Add(PaymentTypeID);
                    }
                }
                // Each accumulated booking becomes one report row, with its cells in header order.
                foreach (ReportRowStruct Row in RowList)
                {
                    Report.Row r1;
                    r1 = mBuilder.NewRow(-1, EntityTypeEnum.Default);
                    r1.Cells.Add(mBuilder.NewCell(Row.BookedBy));
                    r1.Cells.Add(mBuilder.NewCell(Row.Guest));
                    r1.Cells.Add(mBuilder.NewCell(Row.BookedByAgent));
                    // Only the arrival date is shown; DateDepart is used only for the bed count.
                    r1.Cells.Add(mBuilder.NewCell(Row.DateArrival.ToString("dd/MM/yyyy")));
                    r1.Cells.Add(mBuilder.NewCell(Row.Pax.ToString()));
                    r1.Cells.Add(mBuilder.NewCell(Row.BedsSold.ToString()));
                    r1.Cells.Add(mBuilder.NewCell(Row.RoomsSold.ToString()));
                    r1.Cells.Add(mBuilder.NewCell(Row.AccomTotal.ToString("0.00")));
                    r1.Cells.Add(mBuilder.NewCell(Row.Rate.ToString("0.00")));
                    r1.Cells.Add(mBuilder.NewCell(Row.RateName));
                    r1.Cells.Add(mBuilder.NewCell(Row.Invoice));
                    r1.Cells.Add(mBuilder.NewCell(Row.Levies.ToString("0.00")));
                    r1.Cells.Add(mBuilder.NewCell(Row.VAT.ToString("0.00")));
                    r1.Cells.Add(mBuilder.NewCell(Row.SubStantialLevies.ToString("0.00")));
                    r1.Cells.Add(mBuilder.NewCell(Row.ExternalTransfers.ToString("0.00")));
                    r1.Cells.Add(mBuilder.NewCell(Row.Extras.ToString("0.00")));
                    r1.Cells.Add(mBuilder.NewCell(Row.Total.ToString("0.00")));
                    r1.Cells.Add(mBuilder.NewCell(Row.PaymentDate));
                    r1.Cells.Add(mBuilder.NewCell(Row.TotalOutstanding.ToString("0.00")));
                    // Payment cells are added in the order of pPaymentTypes, matching the header;
                    // a type the booking has no payment of gets a blank cell.
                    foreach (int Payment in pPaymentTypes)
                    {
                        // Finds this type's entry, if any, and writes its amount.
                        for (int i = 0; i < Row.Payments.Count; i++)
                        {
                            if (Row.Payments[i].PaymentTypeID == Payment)
                            {
                                r1.Cells.Add(mBuilder.NewCell(Row.Payments[i].Amount.ToString("0.00")));
                                break;
                            }
                        }
                        // Payments holds at most one entry per type, so a blank is added only when
                        // the loop above added nothing, which keeps exactly one cell per payment
                        // column.
                        if (!Row.Payments.Any(P => P.PaymentTypeID == Payment))
                            r1.Cells.Add(mBuilder.NewCell(""));
                    }
                    trRows.Add(r1);
                }
                return trRows;
            }
            catch (Exception e)
            {
                // Rethrows with the same message and keeps the original exception as the
                // InnerException.
                throw new Exception(e.Message, e);
            }
        }
        /// <summary>
        /// One folded booking. Total, TotalOutstanding and Rate are computed when the booking is
        /// flushed, and everything is turned into strings only when the cells are built.
        /// </summary>
        private struct ReportRowStruct
        {
            public string BookedBy;
            public string Guest;
            public string BookedByAgent;
            public DateTime DateArrival;
            public DateTime DateDepart;
            public int Pax;
            public int BedsSold;
            public int RoomsSold;
            public decimal AccomTotal;
            public decimal Rate;
            public string RateName;
            public string Invoice;
            public decimal Levies;
            public decimal VAT;
            public decimal SubStantialLevies;
            public decimal ExternalTransfers;
            public decimal Extras;
            public decimal Total;
            /// <summary>
            /// Comma-separated list of bank dates, one per payment type the booking has.
            /// </summary>
            public string PaymentDate;
            /// <summary>
            /// Entries are in the order the types first appeared for this booking, which can differ
            /// from the header order, so the cell loop looks up each type.
            /// </summary>
            public List<Payment> Payments;
            public decimal TotalOutstanding;
        }

        /// <summary>
        /// Amount is column 16's total for the type across the whole booking, not a single payment.
        /// </summary>
        private struct Payment
        {
            public int PaymentTypeID;
            public decimal Amount;
        }
    }
}
