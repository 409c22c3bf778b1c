/*
 * Builds a two-section front-desk report: one section lists reservations picked by creation or
 * arrival date, and the other lists inactive reservations picked by cancel or arrival date.
 * BookingsAndCancellationsReport defines each section's columns through the shared ReportBuilder.
 * It then fills the rows from loadBookings or loadCancellations. Each loader builds one SQL
 * string, runs it with the date range as parameters, and turns every result row into a report row
 * of formatted cells. Both loaders put a heading row first and read result columns by position, so
 * each SELECT list, heading row and section column list must stay in step. A failure inside a
 * loader is logged and its rows so far are kept, so the report is still returned.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data;
using System.Data.SqlClient;
using System.Data.OleDb;
using BelraBex;
using SBase;

namespace TorteBex
{
    namespace FrontDesk
    {
        /// <summary>
        /// Stateless apart from the builder, so one instance can produce several reports in turn;
        /// nothing from one call is kept for the next.
        /// </summary>
        public class BookingsAndCancellations
        {
            /// <summary>
            /// Creates every section, column, row and cell used here, so all report parts come from
            /// the same ReportBuilder instance.
            /// </summary>
            private ReportBuilder mBuilder;

            public BookingsAndCancellations()
            {
                mBuilder = new ReportBuilder();
            }

            /// <summary>
            /// Returns a report with the bookings section first and the cancellations section
            /// second, both over the same date range and the same pFilter choice. pFilter true
            /// selects rows by arrival date in both sections. pFilter false selects bookings by
            /// creation date and cancellations by cancel date.
            /// </summary>
            public Report BookingsAndCancellationsReport(DateTime pStartDate, DateTime pEndDate, bool pFilter)
            {
                // The first entry is the report title and the second is the description text; both
                // go to the Report constructor together with the raw start and end dates.
                List<string> mHeaderValues = new List<string>();
                mHeaderValues.Add("Bookings And Cancellations");
                mHeaderValues.Add("This report generates a list of all newly created and cancelled reservations where the reservation created or cancelled date falls between the user specified time period. Start & End dates are inclusive");

                // The dates passed here are the caller's values as given, while the loaders trim
                // them to whole days before querying.
                Report mReport = new Report("Bookings And Cancellations", mHeaderValues, pStartDate, pEndDate);

                #region bookings
                // The bookings section gets 17 columns, one for each cell that loadBookings puts
                // in every row; adding or removing a cell there needs a matching column here.
                Report.Section mSection1 = mBuilder.NewSection();
                // Only the first column carries a title, the section name; the per-column headings
                // come from the heading row that loadBookings adds as its first row.
                mSection1.Columns.Add(mBuilder.NewColumn("Bookings", true, false, "", "", 0, 0, 125, ReportBuilder.HorizontalAlignment.Left));
                mSection1.Columns.Add(mBuilder.NewColumn("", true, false, "", "", 0, 0, 150, ReportBuilder.HorizontalAlignment.Left));
                mSection1.Columns.Add(mBuilder.NewColumn("", true, false, "", "", 0, 0, 150, ReportBuilder.HorizontalAlignment.Left));
                mSection1.Columns.Add(mBuilder.NewColumn("", true, false, "", "", 0, 0, 150, ReportBuilder.HorizontalAlignment.Left));
                mSection1.Columns.Add(mBuilder.NewColumn("", true, false, "", "", 0, 0, 200, ReportBuilder.HorizontalAlignment.Left));
                mSection1.Columns.Add(mBuilder.NewColumn("", true, false, "", "", 0, 0, 75, ReportBuilder.HorizontalAlignment.Center));
                mSection1.Columns.Add(mBuilder.NewColumn("", true, false, "", "", 0, 0, 75, ReportBuilder.HorizontalAlignment.Center));
                mSection1.Columns.Add(mBuilder.NewColumn("", true, false, "", "", 0, 0, 200, ReportBuilder.HorizontalAlignment.Left));
                // These two right-aligned columns hold the guest and company balances; the
                // 250-wide right-aligned one further down holds the accommodation value, and the
                // last two hold the conference and extras values.
                mSection1.Columns.Add(mBuilder.NewColumn("", true, false, "", "", 0, 0, 200, ReportBuilder.HorizontalAlignment.Right));
                mSection1.Columns.Add(mBuilder.NewColumn("", true, false, "", "", 0, 0, 200, ReportBuilder.HorizontalAlignment.Right));
                mSection1.Columns.Add(mBuilder.NewColumn("", true, false, "", "", 0, 0, 200, ReportBuilder.HorizontalAlignment.Left));
                mSection1.Columns.Add(mBuilder.NewColumn("", true, false, "", "", 0, 0, 200, ReportBuilder.HorizontalAlignment.Left));
                mSection1.Columns.Add(mBuilder.NewColumn("", true, false, "", "", 0, 0, 150, ReportBuilder.HorizontalAlignment.Left));
                mSection1.Columns.Add(mBuilder.NewColumn("", true, false, "", "", 0, 0, 250, ReportBuilder.HorizontalAlignment.Right));
                mSection1.Columns.Add(mBuilder.NewColumn("", true, false, "", "", 0, 0, 50, ReportBuilder.HorizontalAlignment.Left));
                mSection1.Columns.Add(mBuilder.NewColumn("", true, false, "", "", 0, 0, 150, ReportBuilder.HorizontalAlignment.Right));
                mSection1.Columns.Add(mBuilder.NewColumn("", true, false, "", "", 0, 0, 150, ReportBuilder.HorizontalAlignment.Right));

                // The rows come back with the heading row first, then one row per reservation in
                // the query's sort order; on a query failure the list may be empty.
                mSection1.Rows.AddRange(loadBookings(pStartDate, pEndDate, pFilter));

                // Sections are added in call order, so bookings are shown before cancellations.
                mReport.AddSection(mSection1);
                #endregion

                #region cancellations
                // The cancellations section has 19 columns, two more than bookings, because its
                // rows also carry a cancel date and a cancel reason.
                Report.Section mSection2 = mBuilder.NewSection();
                mSection2.Columns.Add(mBuilder.NewColumn("Cancellations", true, false, "", "", 0, 0, 125, ReportBuilder.HorizontalAlignment.Left));
                mSection2.Columns.Add(mBuilder.NewColumn("", true, false, "", "", 0, 0, 150, ReportBuilder.HorizontalAlignment.Left));
                mSection2.Columns.Add(mBuilder.NewColumn("", true, false, "", "", 0, 0, 150, ReportBuilder.HorizontalAlignment.Left));
                mSection2.Columns.Add(mBuilder.NewColumn("", true, false, "", "", 0, 0, 150, ReportBuilder.HorizontalAlignment.Left));
                mSection2.Columns.Add(mBuilder.NewColumn("", true, false, "", "", 0, 0, 200, ReportBuilder.HorizontalAlignment.Left));
                mSection2.Columns.Add(mBuilder.NewColumn("", true, false, "", "", 0, 0, 75, ReportBuilder.HorizontalAlignment.Center));
                mSection2.Columns.Add(mBuilder.NewColumn("", true, false, "", "", 0, 0, 75, ReportBuilder.HorizontalAlignment.Center));
                mSection2.Columns.Add(mBuilder.NewColumn("", true, false, "", "", 0, 0, 200, ReportBuilder.HorizontalAlignment.Left));
                mSection2.Columns.Add(mBuilder.NewColumn("", true, false, "", "", 0, 0, 200, ReportBuilder.HorizontalAlignment.Right));
                mSection2.Columns.Add(mBuilder.NewColumn("", true, false, "", "", 0, 0, 200, ReportBuilder.HorizontalAlignment.Right));
                mSection2.Columns.Add(mBuilder.NewColumn("", true, false, "", "", 0, 0, 200, ReportBuilder.HorizontalAlignment.Left));
                // These 150- and 300-wide left-aligned columns line up with the Date Cancelled and
                // Reason cells that loadCancellations places right after Username.
                mSection2.Columns.Add(mBuilder.NewColumn("", true, false, "", "", 0, 0, 150, ReportBuilder.HorizontalAlignment.Left));
                mSection2.Columns.Add(mBuilder.NewColumn("", true, false, "", "", 0, 0, 300, ReportBuilder.HorizontalAlignment.Left));
                mSection2.Columns.Add(mBuilder.NewColumn("", true, false, "", "", 0, 0, 200, ReportBuilder.HorizontalAlignment.Left));
                mSection2.Columns.Add(mBuilder.NewColumn("", true, false, "", "", 0, 0, 150, ReportBuilder.HorizontalAlignment.Left));
                mSection2.Columns.Add(mBuilder.NewColumn("", true, false, "", "", 0, 0, 250, ReportBuilder.HorizontalAlignment.Right));
                mSection2.Columns.Add(mBuilder.NewColumn("", true, false, "", "", 0, 0, 50, ReportBuilder.HorizontalAlignment.Left));
                mSection2.Columns.Add(mBuilder.NewColumn("", true, false, "", "", 0, 0, 150, ReportBuilder.HorizontalAlignment.Right));
                mSection2.Columns.Add(mBuilder.NewColumn("", true, false, "", "", 0, 0, 150, ReportBuilder.HorizontalAlignment.Right));

                // Same inputs as the bookings call, but loadCancellations applies its own date
                // column and an extra inactive-only condition.
                mSection2.Rows.AddRange(loadCancellations(pStartDate, pEndDate, pFilter));

                mReport.AddSection(mSection2);
                #endregion

                return mReport;
            }

            /// <summary>
            /// Runs one query over SdReservations and returns a heading row plus one row of 17
            /// cells per matching reservation. The query returns 23 columns, read by index 0 to 22.
            /// Several value cells choose between alternative sums based on the row's data. Any
            /// exception is logged and the rows built so far are returned.
            /// </summary>
            private List<Report.Row> loadBookings(DateTime pStartdate, DateTime pEndDate, bool pFilter)
            {
                List<Report.Row> mList = new List<Report.Row>();

                String mQuery;
                String mSharedTableName;
                // The contacts table name, and below it the accounts table name, come from
                // SdlCache.GetSharedTableName and are spliced into the query text wherever those
                // tables are named.
                mSharedTableName = SdlCache.GetSharedTableName("SdContacts");
                // Result columns 0 to 7: reservation id, product description, arrival, departure,
                // the contact's last name (empty when null), adults, the sum of the three child
                // counts, and the name of the account linked by Other_AccountID.
                mQuery = "SELECT SdReservations.ReservationID,(SELECT Description from SdlProducts (NOLOCK) where ProductID = SdReservations.ProductID) as Description,SdReservations.DateArrival,SdReservations.DateDepart,(SELECT ISNULL(" + mSharedTableName + ".Lastname,'') FROM " + mSharedTableName + " (NOLOCK) WHERE " + mSharedTableName + ".Contactid=SdReservations.ContactID) AS guest,SdReservations.Adults,(SdReservations.Child1 + SdReservations.Child2 + SdReservations.Child3) AS children,(SELECT " + SdlCache.GetSharedTableName("SdAccounts") + ".Name FROM " + SdlCache.GetSharedTableName("SdAccounts") + " (NOLOCK) WHERE " + SdlCache.GetSharedTableName("SdAccounts") + ".AccountID=SdReservations.Other_AccountID) AS account,";
                // Columns 8 to 10: the sum of uncancelled transactions with no account (guest
                // balance), the same with an account (company balance), and "Lastname Firstname"
                // of the user in Cancel_UserID. Column 10 is labelled Username in the heading row.
                mQuery += "(SELECT SUM(SdTransactions.Amount) FROM SdTransactions (NOLOCK) WHERE SdTransactions.ReservationID=SdReservations.ReservationID AND SdTransactions.Cancel_TransactionID IS NULL AND SdTransactions.AccountID IS NULL) AS guest,(SELECT SUM(SdTransactions.Amount) FROM SdTransactions (NOLOCK) WHERE SdTransactions.ReservationID=SdReservations.ReservationID AND SdTransactions.Cancel_TransactionID IS NULL AND SdTransactions.AccountID IS NOT NULL) AS comp,(SELECT (ISNULL(SdUsers.Lastname,'') + ' ' + ISNULL(SdUsers.Firstname,'')) FROM SdUsers (NOLOCK) WHERE SdUsers.UserID=SdReservations.Cancel_UserID) AS username,";
                // Columns 11 to 14: referral name (null when the left join finds no referral),
                // creation date, cancel date and cancel reason. Bookings rows show 11 and 12 only.
                mQuery += "SdlReferals.Name,SdReservations.DateCreated,CancelDate,CancelReason,";
                // Column 15 sums uncancelled transactions of this reservation whose product's type
                // has the accommodation type; the product type is looked up per transaction
                // through SdlProducts and SdlProductTypes.
                mQuery += "(SELECT SUM(T.Amount) FROM SdTransactions T WHERE Cancel_TransactionID IS NULL AND T.ReservationID = SdReservations.ReservationID AND (((SELECT SdlProducts.ProductTypeID FROM SdlProducts(NOLOCK) WHERE SdlProducts.ProductID = T.ProductID) IN (SELECT SdlProductTypes.ProductTypeID FROM SdlProductTypes(NOLOCK) WHERE SdlProductTypes.ProductTypeType = " + (Int32)BelraBex.Core.eProductTypeType.ptAccomodation + "))))," ;
                // Column 16 is nights times people for the reservation itself. For example,
                // arrival on day 1 and departure on day 4 give DATEDIFF 3; with 2 adults and 1
                // child that is 3 × 3 = 9.
                mQuery += "(SELECT SUM((DATEDIFF(D, BNResers.DateArrival, BNResers.DateDepart) * (BNResers.Adults + BNResers.Child1 + BNResers.Child2 + BNResers.Child3))) FROM SdReservations AS BNResers (NOLOCK) WHERE BNResers.ReservationID=SdReservations.ReservationID),";
                // Column 17 sums cancelled accommodation transactions whose change reason equals
                // the reservation's cancel reason. The second branch accepts the system
                // auto-cancel case, where the transaction text has "Reservation was " in front of
                // the reservation's reason.
                mQuery += "(SELECT SUM(T.Amount) FROM SdTransactions T WHERE Cancel_TransactionID IS NOT NULL AND T.ReservationID = SdReservations.ReservationID AND ((T.ChangeReason = SdReservations.CancelReason) OR (T.ChangeReason = 'Reservation was Auto-canceled by system, based on auto cancel settings.' AND SdReservations.CancelReason = 'Auto-canceled by system, based on auto cancel settings.')) AND (((SELECT SdlProducts.ProductTypeID FROM SdlProducts(NOLOCK) WHERE SdlProducts.ProductID = T.ProductID) IN (SELECT SdlProductTypes.ProductTypeID FROM SdlProductTypes(NOLOCK) WHERE SdlProductTypes.ProductTypeType = " + (Int32)BelraBex.Core.eProductTypeType.ptAccomodation + "))))  ,";
                // Column 18 is the active flag; the loop uses it to choose between the uncancelled
                // and cancelled sums for inactive reservations, which this query does not filter
                // out.
                mQuery += "SdReservations.IsActive ,";
                // Column 19 sums all conference-type transactions of the reservation, both
                // cancelled and uncancelled.
                mQuery += "(SELECT SUM(T.Amount) FROM SdTransactions T WHERE T.ReservationID = SdReservations.ReservationID AND (((SELECT SdlProducts.ProductTypeID FROM SdlProducts(NOLOCK) WHERE SdlProducts.ProductID = T.ProductID) IN (SELECT SdlProductTypes.ProductTypeID FROM SdlProductTypes(NOLOCK) WHERE SdlProductTypes.ProductTypeType= " + (Int32)BelraBex.Core.eProductTypeType.ptConference + "))))  ,";
                // Column 20 sums cancelled accommodation transactions on the reservation named by
                // Conf_ReservationID for the same product. The IsConfRoom and IsConference
                // conditions make it non-null only for reservations that are neither, so it is
                // null for conference reservations themselves.
                mQuery += "(SELECT SUM(T.Amount) FROM SdTransactions T WHERE T.ReservationID = SdReservations.Conf_ReservationID AND T.ProductID = SdReservations.ProductID AND T.Cancel_TransactionID IS NOT NULL AND SdReservations.IsConfRoom = 0 AND SdReservations.IsConference = 0  AND (((SELECT SdlProducts.ProductTypeID FROM SdlProducts(NOLOCK) WHERE SdlProducts.ProductID = T.ProductID) IN (SELECT SdlProductTypes.ProductTypeID FROM SdlProductTypes(NOLOCK) WHERE SdlProductTypes.ProductTypeType= " + (Int32)BelraBex.Core.eProductTypeType.ptAccomodation + "))))," ;
                mQuery += "(SELECT SUM(T.Amount) FROM SdTransactions T WHERE Cancel_TransactionID IS NULL AND T.ReservationID = SdReservations.ReservationID AND (((SELECT SdlProducts.ProductTypeID FROM SdlProducts(NOLOCK) WHERE SdlProducts.ProductID = T.ProductID) IN (SELECT SdlProductTypes.ProductTypeID FROM SdlProductTypes(NOLOCK) WHERE SdlProductTypes.ProductTypeType = " + (Int32)BelraBex.Core.eProductTypeType.ptExtras + "))))," ;
                // Column 22 sums cancelled extras transactions, with no change-reason condition,
                // unlike column 17; this fragment ends without a comma because FROM follows.
                mQuery += "(SELECT SUM(T.Amount) FROM SdTransactions T WHERE Cancel_TransactionID IS NOT NULL AND T.ReservationID = SdReservations.ReservationID AND (((SELECT SdlProducts.ProductTypeID FROM SdlProducts(NOLOCK) WHERE SdlProducts.ProductID = T.ProductID) IN (SELECT SdlProductTypes.ProductTypeID FROM SdlProductTypes(NOLOCK) WHERE SdlProductTypes.ProductTypeType = " + (Int32)BelraBex.Core.eProductTypeType.ptExtras + ")))) " ;
                // The left join to SdlReferals keeps any reservation whose ReferalID has no
                // matching referral row.
                mQuery += "FROM SdReservations (NOLOCK) LEFT JOIN SdlReferals (NOLOCK) ON SdlReferals.ReferalID=SdReservations.ReferalID WHERE ";
                // The date condition is the first term after WHERE. Both bounds are parameters,
                // and the end bound is exclusive, so a reservation created at any time on the end
                // date still falls below @EndDate.
                if (pFilter)
                {
                    mQuery += "SdReservations.DateArrival>=@StartDate AND SdReservations.DateArrival<@EndDate";
                }
                else
                {
                    mQuery += "SdReservations.DateCreated>=@StartDate AND SdReservations.DateCreated<@EndDate"; 
                }
                // Excludes no-shows, conference-room reservations and tentative status; the false
                // literal comes from DatabaseHandler.SQLBoolean, and the status number is the enum
                // value cast to Int32.
                mQuery += " AND SdReservations.NoShow =" + DatabaseHandlers.DatabaseHandler.SQLBoolean(false) +
                    " AND SdReservations.IsConfRoom =" + DatabaseHandlers.DatabaseHandler.SQLBoolean(false) +
                    " AND SdReservations.ReservationStatusID !=" + (Int32)BelraBex.Core.eReservationStatusID.rsTentative;
                // Sorts on the same date column the WHERE uses, so the rows come out in the order
                // of the date the user filtered on.
                if (pFilter)
                {
                    mQuery += " ORDER BY SdReservations.DateArrival ASC";
                }
                else
                {
                    mQuery += " ORDER BY SdReservations.DateCreated ASC"; 
                }
                try
                {
                    // The parameter names must match @StartDate and @EndDate in the query text;
                    // the cancellations query uses @Start and @End instead.
                    List<Structs.DBParam> mSqlParams = new List<Structs.DBParam>();
                    // The start bound is the start date at midnight, inclusive. The end bound is
                    // midnight after the end date, exclusive, so the whole end date is covered.
                    mSqlParams.Add(new Structs.DBParam { Name = "@StartDate", DBType = System.Data.DbType.DateTime, Value = pStartdate.Date });
                    mSqlParams.Add(new Structs.DBParam { Name = "@EndDate", DBType = System.Data.DbType.DateTime, Value = pEndDate.Date.AddDays(1) });

                    // Any failure from here on is caught below and logged. The rows built so far
                    // are returned.
                    DataTable mDt = HelperClass.GetDataSetTable(HelperClass.GetDataSet2(mQuery, mSqlParams));

                    Report.Row mRow;
                    decimal mTotal = 0;
                    decimal mTotComp = 0;
                    // The heading row is added to the list before its cells are filled; since the
                    // list holds the same object, the cells still show up. This row is built with
                    // the third argument true, whereas data rows pass false.
                    mRow = mBuilder.NewRow(-1, Report.EntityTypeEnum.None, true, false, "", "", 0, 0);
                    mList.Add(mRow);
                    // These 17 headings must stay in the same order as the cells added per data
                    // row below and as the section's 17 columns.
                    mRow.Cells.Add(mBuilder.NewCell("Folio", -1, Report.EntityTypeEnum.None, false, false, "", "", 0, ReportBuilder.HorizontalAlignment.Left));
                    mRow.Cells.Add(mBuilder.NewCell("Room Description", -1, Report.EntityTypeEnum.None, false, false, "", "", 0, ReportBuilder.HorizontalAlignment.Left));
                    mRow.Cells.Add(mBuilder.NewCell("Arrival", -1, Report.EntityTypeEnum.None, false, false, "", "", 0, ReportBuilder.HorizontalAlignment.Left));
                    mRow.Cells.Add(mBuilder.NewCell("Departure", -1, Report.EntityTypeEnum.None, false, false, "", "", 0, ReportBuilder.HorizontalAlignment.Left));
                    mRow.Cells.Add(mBuilder.NewCell("Guest", -1, Report.EntityTypeEnum.None, false, false, "", "", 0, ReportBuilder.HorizontalAlignment.Left));
                    mRow.Cells.Add(mBuilder.NewCell("Adults", -1, Report.EntityTypeEnum.None, false, false, "", "", 0, ReportBuilder.HorizontalAlignment.Center));
                    mRow.Cells.Add(mBuilder.NewCell("Children", -1, Report.EntityTypeEnum.None, false, false, "", "", 0, ReportBuilder.HorizontalAlignment.Center));
                    mRow.Cells.Add(mBuilder.NewCell("Booked By", -1, Report.EntityTypeEnum.None, false, false, "", "", 0, ReportBuilder.HorizontalAlignment.Left));
                    mRow.Cells.Add(mBuilder.NewCell("Guest Balance", -1, Report.EntityTypeEnum.None, false, false, "", "", 0, ReportBuilder.HorizontalAlignment.Right));
                    mRow.Cells.Add(mBuilder.NewCell("Company Balance", -1, Report.EntityTypeEnum.None, false, false, "", "", 0, ReportBuilder.HorizontalAlignment.Right));
                    mRow.Cells.Add(mBuilder.NewCell("Username", -1, Report.EntityTypeEnum.None, false, false, "", "", 0, ReportBuilder.HorizontalAlignment.Left));
                    mRow.Cells.Add(mBuilder.NewCell("Business Source", -1, Report.EntityTypeEnum.None, false, false, "", "", 0, ReportBuilder.HorizontalAlignment.Left));
                    mRow.Cells.Add(mBuilder.NewCell("Date Created", -1, Report.EntityTypeEnum.None, false, false, "", "", 0, ReportBuilder.HorizontalAlignment.Left));
                    mRow.Cells.Add(mBuilder.NewCell("Accommodation Value", -1, Report.EntityTypeEnum.None, false, false, "", "", 0, ReportBuilder.HorizontalAlignment.Right));
                    mRow.Cells.Add(mBuilder.NewCell("BN", -1, Report.EntityTypeEnum.None, false, false, "", "", 0, ReportBuilder.HorizontalAlignment.Left));
                    mRow.Cells.Add(mBuilder.NewCell("Conference Value", -1, Report.EntityTypeEnum.None, false, false, "", "", 0, ReportBuilder.HorizontalAlignment.Right));
                    mRow.Cells.Add(mBuilder.NewCell("Extras Value", -1, Report.EntityTypeEnum.None, false, false, "", "", 0, ReportBuilder.HorizontalAlignment.Right));
                    // One report row per result row, in query order; an empty result gives a list
                    // holding only the heading row.
                    foreach (DataRow r in mDt.Rows)
                    {
                        mRow = mBuilder.NewRow(-1, Report.EntityTypeEnum.None, false, false, "", "", 0, 0);
                        // The folio cell is the reservation id read with SQLObjectGetId and
                        // printed as a number.
                        mRow.Cells.Add(mBuilder.NewCell(Utils.SQLObjectGetId(r[0]).ToString(), -1, Report.EntityTypeEnum.None, false, false, "", "", 0, ReportBuilder.HorizontalAlignment.Left));
                        mRow.Cells.Add(mBuilder.NewCell(Utils.SQLObjectGetString(r[1]), -1, Report.EntityTypeEnum.None, false, false, "", "", 0, ReportBuilder.HorizontalAlignment.Left));
                        // In the format "dd/MM/yyyy" the slash is the current culture's date
                        // separator, so the printed separator follows the culture.
                        mRow.Cells.Add(mBuilder.NewCell(Utils.SQLObjectGetDateTime(r[2]).ToString("dd/MM/yyyy"), -1, Report.EntityTypeEnum.None, false, false, "", "", 0, ReportBuilder.HorizontalAlignment.Left));    
                        mRow.Cells.Add(mBuilder.NewCell(Utils.SQLObjectGetDateTime(r[3]).ToString("dd/MM/yyyy"), -1, Report.EntityTypeEnum.None, false, false, "", "", 0, ReportBuilder.HorizontalAlignment.Left));
                        mRow.Cells.Add(mBuilder.NewCell(Utils.SQLObjectGetString(r[4]), -1, Report.EntityTypeEnum.None, false, false, "", "", 0, ReportBuilder.HorizontalAlignment.Left));
                        mRow.Cells.Add(mBuilder.NewCell(Utils.SQLObjectGetId(r[5]).ToString(), -1, Report.EntityTypeEnum.None, false, false, "", "", 0, ReportBuilder.HorizontalAlignment.Center));
                        mRow.Cells.Add(mBuilder.NewCell(Utils.SQLObjectGetId(r[6]).ToString(), -1, Report.EntityTypeEnum.None, false, false, "", "", 0, ReportBuilder.HorizontalAlignment.Center));
                        // A reservation without a linked account name shows "Guest" in Booked By
                        // instead of an empty cell.
                        mRow.Cells.Add(mBuilder.NewCell(Utils.SQLObjectGetString(r[7])!="" ? Utils.SQLObjectGetString(r[7]) : "Guest", -1, Report.EntityTypeEnum.None, false, false, "", "", 0, ReportBuilder.HorizontalAlignment.Left));                        
                        // The format puts the venue's currency symbol, a space and the amount with
                        // group separators and two decimals; for example 1234.5 with "$" prints "$
                        // 1,234.50" under a culture using comma and point.
                        mRow.Cells.Add(mBuilder.NewCell(Utils.SQLObjectGetDecimal(r[8]).ToString(SdlCache.ActiveVenue.CurrencySymbol + " #,##0.00"), -1, Report.EntityTypeEnum.None, false, false, "", "", 0, ReportBuilder.HorizontalAlignment.Right));
                        mRow.Cells.Add(mBuilder.NewCell(Utils.SQLObjectGetDecimal(r[9]).ToString(SdlCache.ActiveVenue.CurrencySymbol + " #,##0.00"), -1, Report.EntityTypeEnum.None, false, false, "", "", 0, ReportBuilder.HorizontalAlignment.Right));
                        // Username is the user from Cancel_UserID, column 10, read for bookings
                        // too.
                        mRow.Cells.Add(mBuilder.NewCell(Utils.SQLObjectGetString(r[10]), -1, Report.EntityTypeEnum.None, false, false, "", "", 0, ReportBuilder.HorizontalAlignment.Left));
                        mRow.Cells.Add(mBuilder.NewCell(Utils.SQLObjectGetString(r[11]), -1, Report.EntityTypeEnum.None, false, false, "", "", 0, ReportBuilder.HorizontalAlignment.Left));
                        mRow.Cells.Add(mBuilder.NewCell(Utils.SQLObjectGetDateTime(r[12]).ToString("dd/MM/yyyy"), -1, Report.EntityTypeEnum.None, false, false, "", "", 0, ReportBuilder.HorizontalAlignment.Left));                        
                        // Accommodation value picks the first usable source. If the
                        // conference-linked cancelled sum (column 20) is non-zero, it is shown.
                        // Otherwise an active reservation shows its uncancelled sum (column 15),
                        // and an inactive one its cancelled sum (column 17). For example, column
                        // 20 = 0, active, column 15 = 800 gives 800.
                        if (Utils.SQLObjectGetDecimal(r[20]) != 0)
                        {
                            mRow.Cells.Add(mBuilder.NewCell(Utils.SQLObjectGetDecimal(r[20]).ToString(SdlCache.ActiveVenue.CurrencySymbol + " #,##0.00"), -1, Report.EntityTypeEnum.None, false, false, "", "", 0, ReportBuilder.HorizontalAlignment.Right));
                        }
                        else if (Utils.SQLGetObjectBoolean(r[18]))
                        {
                            mRow.Cells.Add(mBuilder.NewCell(Utils.SQLObjectGetDecimal(r[15]).ToString(SdlCache.ActiveVenue.CurrencySymbol + " #,##0.00"), -1, Report.EntityTypeEnum.None, false, false, "", "", 0, ReportBuilder.HorizontalAlignment.Right));
                        }
                        else
                        {
                            mRow.Cells.Add(mBuilder.NewCell(Utils.SQLObjectGetDecimal(r[17]).ToString(SdlCache.ActiveVenue.CurrencySymbol + " #,##0.00"), -1, Report.EntityTypeEnum.None, false, false, "", "", 0, ReportBuilder.HorizontalAlignment.Right));
                        }
                        // BN is column 16, the nights-times-people figure, printed as a whole
                        // number.
                        mRow.Cells.Add(mBuilder.NewCell(Utils.SQLObjectGetId(r[16]).ToString(), -1, Report.EntityTypeEnum.None, false, false, "", "", 0, ReportBuilder.HorizontalAlignment.Left));
                        // Conference value is column 19, covering both cancelled and uncancelled
                        // conference transactions.
                        mRow.Cells.Add(mBuilder.NewCell(Utils.SQLObjectGetDecimal(r[19]).ToString(SdlCache.ActiveVenue.CurrencySymbol + " #,##0.00"), -1, Report.EntityTypeEnum.None, false, false, "", "", 0, ReportBuilder.HorizontalAlignment.Right));
                        // Extras follow the same rule as the active branch above: uncancelled
                        // extras (column 21) for an active reservation, cancelled extras (column
                        // 22) for an inactive one.
                        if (Utils.SQLGetObjectBoolean(r[18]))
                        {
                            mRow.Cells.Add(mBuilder.NewCell(Utils.SQLObjectGetDecimal(r[21]).ToString(SdlCache.ActiveVenue.CurrencySymbol + " #,##0.00"), -1, Report.EntityTypeEnum.None, false, false, "", "", 0, ReportBuilder.HorizontalAlignment.Right));
                        }
                        else
                        {
                            mRow.Cells.Add(mBuilder.NewCell(Utils.SQLObjectGetDecimal(r[22]).ToString(SdlCache.ActiveVenue.CurrencySymbol + " #,##0.00"), -1, Report.EntityTypeEnum.None, false, false, "", "", 0, ReportBuilder.HorizontalAlignment.Right));
                       }
                        // The row is added only after all its cells are built, so an exception
                        // inside this loop leaves that reservation out while earlier rows stay in
                        // the list.
                        mList.Add(mRow);
                        mTotal += Utils.SQLObjectGetDecimal(r[8]);
                        mTotComp += Utils.SQLObjectGetDecimal(r[9]);
                    }
                }
                catch (Exception ex)
                {
                    // If the failure happens in the query itself, not even the heading row has
                    // been added, and the caller gets an empty list.
                    Utils.WriteLog(ex, Utils.LogType.Error);
                }

                // The caller adds these rows to the section as they are; no totals row is added
                // here.
                return mList;
            }

            /// <summary>
            /// Mirrors loadBookings for inactive reservations and returns a heading row plus one
            /// row of 19 cells per match. The query returns 21 columns, read by index 0 to 20. Its
            /// value columns sum cancelled transactions only, and the change reason decides which
            /// transactions belong to the cancellation.
            /// </summary>
            private List<Report.Row> loadCancellations(DateTime pStartdate, DateTime pEndDate, bool pFilter)
            {
                List<Report.Row> mList = new List<Report.Row>();

                String mQuery;
                String mSharedTableName;
                mSharedTableName = SdlCache.GetSharedTableName("SdContacts");
                // Columns 0 to 14 are the same as in the bookings query, so the shared cells read
                // the same indexes in both loops.
                mQuery = "SELECT SdReservations.ReservationID,(SELECT Description from SdlProducts (NOLOCK) where ProductID = SdReservations.ProductID) as Description,SdReservations.DateArrival,SdReservations.DateDepart,(SELECT ISNULL(" + mSharedTableName + ".Lastname,'') FROM " + mSharedTableName + " (NOLOCK) WHERE " + mSharedTableName + ".Contactid=SdReservations.ContactID) AS guest,SdReservations.Adults,(SdReservations.Child1 + SdReservations.Child2 + SdReservations.Child3) AS children,(SELECT " + SdlCache.GetSharedTableName("SdAccounts") + ".Name FROM " + SdlCache.GetSharedTableName("SdAccounts") + " (NOLOCK) WHERE " + SdlCache.GetSharedTableName("SdAccounts") + ".AccountID=SdReservations.Other_AccountID) AS account,";
                mQuery += "(SELECT SUM(SdTransactions.Amount) FROM SdTransactions (NOLOCK) WHERE SdTransactions.ReservationID=SdReservations.ReservationID AND SdTransactions.Cancel_TransactionID IS NULL AND SdTransactions.AccountID IS NULL) AS guest,(SELECT SUM(SdTransactions.Amount) FROM SdTransactions (NOLOCK) WHERE SdTransactions.ReservationID=SdReservations.ReservationID AND SdTransactions.Cancel_TransactionID IS NULL AND SdTransactions.AccountID IS NOT NULL) AS comp,(SELECT (ISNULL(SdUsers.Lastname,'') + ' ' + ISNULL(SdUsers.Firstname,'')) FROM SdUsers (NOLOCK) WHERE SdUsers.UserID=SdReservations.Cancel_UserID) AS username,";
                mQuery += "SdlReferals.Name,SdReservations.DateCreated,CancelDate,CancelReason,";
                // Column 15 sums cancelled accommodation transactions whose change reason matches
                // the cancel reason, including the auto-cancel pairing; in the bookings query this
                // is column 17.
                mQuery += "(SELECT SUM(T.Amount) FROM SdTransactions T WHERE Cancel_TransactionID IS NOT NULL AND T.ReservationID = SdReservations.ReservationID AND ((T.ChangeReason = SdReservations.CancelReason) OR (T.ChangeReason = 'Reservation was Auto-canceled by system, based on auto cancel settings.' AND SdReservations.CancelReason = 'Auto-canceled by system, based on auto cancel settings.')) AND (((SELECT SdlProducts.ProductTypeID FROM SdlProducts(NOLOCK) WHERE SdlProducts.ProductID = T.ProductID) IN (SELECT SdlProductTypes.ProductTypeID FROM SdlProductTypes(NOLOCK) WHERE SdlProductTypes.ProductTypeType =" + (Int32)BelraBex.Core.eProductTypeType.ptAccomodation + "))))," ;
                // Column 16 is nights times people, the same as in the bookings query.
                mQuery += "(SELECT SUM((DATEDIFF(D, BNResers.DateArrival, BNResers.DateDepart) * (BNResers.Adults + BNResers.Child1 + BNResers.Child2 + BNResers.Child3))) FROM SdReservations AS BNResers (NOLOCK) WHERE BNResers.ReservationID=SdReservations.ReservationID) ,";
                // Column 17 sums cancelled conference transactions whose change reason is
                // 'Conference Cancelled', or the auto-cancel pairing, instead of matching the
                // reservation's own reason.
                mQuery += "(SELECT SUM(T.Amount) FROM SdTransactions T WHERE Cancel_TransactionID IS NOT NULL AND T.ReservationID = SdReservations.ReservationID AND ((T.ChangeReason = 'Conference Cancelled') OR (T.ChangeReason = 'Reservation was Auto-canceled by system, based on auto cancel settings.' AND SdReservations.CancelReason = 'Auto-canceled by system, based on auto cancel settings.')) AND (((SELECT SdlProducts.ProductTypeID FROM SdlProducts(NOLOCK) WHERE SdlProducts.ProductID = T.ProductID) IN (SELECT SdlProductTypes.ProductTypeID FROM SdlProductTypes(NOLOCK) WHERE SdlProductTypes.ProductTypeType =" + (Int32)BelraBex.Core.eProductTypeType.ptConference + ")))) ,";
                // Column 18 is the same conference-linked cancelled accommodation sum as column 20
                // in the bookings query.
                mQuery += "(SELECT SUM(T.Amount) FROM SdTransactions T WHERE T.ReservationID = SdReservations.Conf_ReservationID AND T.ProductID = SdReservations.ProductID AND T.Cancel_TransactionID IS NOT NULL AND SdReservations.IsConfRoom = 0 AND SdReservations.IsConference = 0  AND (((SELECT SdlProducts.ProductTypeID FROM SdlProducts(NOLOCK) WHERE SdlProducts.ProductID = T.ProductID) IN (SELECT SdlProductTypes.ProductTypeID FROM SdlProductTypes(NOLOCK) WHERE SdlProductTypes.ProductTypeType= " + (Int32)BelraBex.Core.eProductTypeType.ptAccomodation + "))))," ;
                // Column 19 sums cancelled extras transactions matched on the reservation's own
                // cancel reason.
                mQuery += "(SELECT SUM(T.Amount) FROM SdTransactions T WHERE Cancel_TransactionID IS NOT NULL AND T.ReservationID = SdReservations.ReservationID AND ((T.ChangeReason = SdReservations.CancelReason) OR (T.ChangeReason = 'Reservation was Auto-canceled by system, based on auto cancel settings.' AND SdReservations.CancelReason = 'Auto-canceled by system, based on auto cancel settings.')) AND (((SELECT SdlProducts.ProductTypeID FROM SdlProducts(NOLOCK) WHERE SdlProducts.ProductID = T.ProductID) IN (SELECT SdlProductTypes.ProductTypeID FROM SdlProductTypes(NOLOCK) WHERE SdlProductTypes.ProductTypeType =" + (Int32)BelraBex.Core.eProductTypeType.ptExtras + ")))) ,";
                // Column 20 sums cancelled extras transactions matched on 'Conference Cancelled'
                // or auto-cancel; the loop prefers it over column 19 when it is non-zero.
                mQuery += "(SELECT SUM(T.Amount) FROM SdTransactions T WHERE Cancel_TransactionID IS NOT NULL AND T.ReservationID = SdReservations.ReservationID AND ((T.ChangeReason = 'Conference Cancelled') OR (T.ChangeReason = 'Reservation was Auto-canceled by system, based on auto cancel settings.' AND SdReservations.CancelReason = 'Auto-canceled by system, based on auto cancel settings.')) AND (((SELECT SdlProducts.ProductTypeID FROM SdlProducts(NOLOCK) WHERE SdlProducts.ProductID = T.ProductID) IN (SELECT SdlProductTypes.ProductTypeID FROM SdlProductTypes(NOLOCK) WHERE SdlProductTypes.ProductTypeType =" + (Int32)BelraBex.Core.eProductTypeType.ptExtras + ")))) ";
                mQuery += "FROM SdReservations (NOLOCK) LEFT JOIN SdlReferals (NOLOCK) ON SdlReferals.ReferalID=SdReservations.ReferalID WHERE ";
                // With pFilter false the range applies to CancelDate, and the parameters are named
                // @Start and @End in this query.
                if (pFilter)
                {
                    mQuery += "SdReservations.DateArrival>=@Start AND SdReservations.DateArrival<@End";
                }
                else
                {
                    mQuery += "SdReservations.CancelDate>=@Start AND SdReservations.CancelDate<@End";
                }
                // Beyond the bookings exclusions, only inactive reservations are kept; that is
                // what puts a reservation into this section.
                mQuery += " AND SdReservations.IsActive =" + DatabaseHandlers.DatabaseHandler.SQLBoolean(false) + 
                    " AND SdReservations.NoShow = " + DatabaseHandlers.DatabaseHandler.SQLBoolean(false) + 
                    " AND SdReservations.IsConfRoom =" + DatabaseHandlers.DatabaseHandler.SQLBoolean(false) + 
                    " AND SdReservations.ReservationStatusID !=" + (Int32)BelraBex.Core.eReservationStatusID.rsTentative;
                // Ordering follows the filtered date column, as in the bookings query.
                if (pFilter)
                {
                    mQuery += " ORDER BY SdReservations.DateArrival ASC";
                }
                else
                {
                    mQuery += " ORDER BY SdReservations.CancelDate ASC";
                }
                try
                {
                    List<Structs.DBParam> mSqlParams = new List<Structs.DBParam>();
                    // Dates are trimmed to whole days here in the same way as in loadBookings: the
                    // start at midnight, and the end at midnight of the following day.
                    mSqlParams.Add(new Structs.DBParam { Name = "@Start", DBType = System.Data.DbType.DateTime, Value = pStartdate.Date });
                    mSqlParams.Add(new Structs.DBParam { Name = "@End", DBType = System.Data.DbType.DateTime, Value = pEndDate.Date.AddDays(1) });

                    // A failure here or in the loop below goes to the catch; the heading row is
                    // only added after this call succeeds.
                    DataTable mDt = HelperClass.GetDataSetTable(HelperClass.GetDataSet2(mQuery, mSqlParams));

                    Report.Row mRow;
                    decimal mTotal = 0;
                    decimal mTotComp = 0;
                    // The heading row comes first and is built with the third argument true, as in
                    // the bookings section.
                    mRow = mBuilder.NewRow(-1, Report.EntityTypeEnum.None, true, false, "", "", 0, 0);
                    mList.Add(mRow);
                    mRow.Cells.Add(mBuilder.NewCell("Folio", -1, Report.EntityTypeEnum.None, false, false, "", "", 0, ReportBuilder.HorizontalAlignment.Left));
                    mRow.Cells.Add(mBuilder.NewCell("Room Description", -1, Report.EntityTypeEnum.None, false, false, "", "", 0, ReportBuilder.HorizontalAlignment.Left));
                    mRow.Cells.Add(mBuilder.NewCell("Arrival", -1, Report.EntityTypeEnum.None, false, false, "", "", 0, ReportBuilder.HorizontalAlignment.Left));
                    mRow.Cells.Add(mBuilder.NewCell("Departure", -1, Report.EntityTypeEnum.None, false, false, "", "", 0, ReportBuilder.HorizontalAlignment.Left));
                    mRow.Cells.Add(mBuilder.NewCell("Guest", -1, Report.EntityTypeEnum.None, false, false, "", "", 0, ReportBuilder.HorizontalAlignment.Left));
                    mRow.Cells.Add(mBuilder.NewCell("Adults", -1, Report.EntityTypeEnum.None, false, false, "", "", 0, ReportBuilder.HorizontalAlignment.Center));
                    mRow.Cells.Add(mBuilder.NewCell("Children", -1, Report.EntityTypeEnum.None, false, false, "", "", 0, ReportBuilder.HorizontalAlignment.Center));
                    mRow.Cells.Add(mBuilder.NewCell("Booked By", -1, Report.EntityTypeEnum.None, false, false, "", "", 0, ReportBuilder.HorizontalAlignment.Left));
                    mRow.Cells.Add(mBuilder.NewCell("Guest Balance", -1, Report.EntityTypeEnum.None, false, false, "", "", 0, ReportBuilder.HorizontalAlignment.Right));
                    mRow.Cells.Add(mBuilder.NewCell("Company Balance", -1, Report.EntityTypeEnum.None, false, false, "", "", 0, ReportBuilder.HorizontalAlignment.Right));
                    mRow.Cells.Add(mBuilder.NewCell("Username", -1, Report.EntityTypeEnum.None, false, false, "", "", 0, ReportBuilder.HorizontalAlignment.Left));
                    // Date Cancelled and Reason sit between Username and Business Source, so the
                    // data cells below read columns 13 and 14 before 11 and 12.
                    mRow.Cells.Add(mBuilder.NewCell("Date Cancelled", -1, Report.EntityTypeEnum.None, false, false, "", "", 0, ReportBuilder.HorizontalAlignment.Left));
                    mRow.Cells.Add(mBuilder.NewCell("Reason", -1, Report.EntityTypeEnum.None, false, false, "", "", 0, ReportBuilder.HorizontalAlignment.Left));
                    mRow.Cells.Add(mBuilder.NewCell("Business Source", -1, Report.EntityTypeEnum.None, false, false, "", "", 0, ReportBuilder.HorizontalAlignment.Left));
                    mRow.Cells.Add(mBuilder.NewCell("Date Created", -1, Report.EntityTypeEnum.None, false, false, "", "", 0, ReportBuilder.HorizontalAlignment.Left));
                    mRow.Cells.Add(mBuilder.NewCell("Accommodation Value", -1, Report.EntityTypeEnum.None, false, false, "", "", 0, ReportBuilder.HorizontalAlignment.Right));
                    mRow.Cells.Add(mBuilder.NewCell("BN", -1, Report.EntityTypeEnum.None, false, false, "", "", 0, ReportBuilder.HorizontalAlignment.Left));
                    mRow.Cells.Add(mBuilder.NewCell("Conference Value", -1, Report.EntityTypeEnum.None, false, false, "", "", 0, ReportBuilder.HorizontalAlignment.Right));
                    mRow.Cells.Add(mBuilder.NewCell("Extras Value", -1, Report.EntityTypeEnum.None, false, false, "", "", 0, ReportBuilder.HorizontalAlignment.Right));
                    // One row per inactive reservation, in query order; no rows match gives a list
                    // holding only the heading row.
                    foreach (DataRow r in mDt.Rows)
                    {
                        mRow = mBuilder.NewRow(-1, Report.EntityTypeEnum.None, false, false, "", "", 0, 0);
                        mRow.Cells.Add(mBuilder.NewCell(Utils.SQLObjectGetId(r[0]).ToString(), -1, Report.EntityTypeEnum.None, false, false, "", "", 0, ReportBuilder.HorizontalAlignment.Left));
                        mRow.Cells.Add(mBuilder.NewCell(Utils.SQLObjectGetString(r[1]), -1, Report.EntityTypeEnum.None, false, false, "", "", 0, ReportBuilder.HorizontalAlignment.Left));
                        mRow.Cells.Add(mBuilder.NewCell(Utils.SQLObjectGetDateTime(r[2]).ToString("dd/MM/yyyy"), -1, Report.EntityTypeEnum.None, false, false, "", "", 0, ReportBuilder.HorizontalAlignment.Left));
                        mRow.Cells.Add(mBuilder.NewCell(Utils.SQLObjectGetDateTime(r[3]).ToString("dd/MM/yyyy"), -1, Report.EntityTypeEnum.None, false, false, "", "", 0, ReportBuilder.HorizontalAlignment.Left));
                        mRow.Cells.Add(mBuilder.NewCell(Utils.SQLObjectGetString(r[4]), -1, Report.EntityTypeEnum.None, false, false, "", "", 0, ReportBuilder.HorizontalAlignment.Left));
                        mRow.Cells.Add(mBuilder.NewCell(Utils.SQLObjectGetId(r[5]).ToString(), -1, Report.EntityTypeEnum.None, false, false, "", "", 0, ReportBuilder.HorizontalAlignment.Center));
                        mRow.Cells.Add(mBuilder.NewCell(Utils.SQLObjectGetId(r[6]).ToString(), -1, Report.EntityTypeEnum.None, false, false, "", "", 0, ReportBuilder.HorizontalAlignment.Center));
                        // As for bookings, an empty account name shows "Guest".
                        mRow.Cells.Add(mBuilder.NewCell(Utils.SQLObjectGetString(r[7]) != "" ? Utils.SQLObjectGetString(r[7]) : "Guest", -1, Report.EntityTypeEnum.None, false, false, "", "", 0, ReportBuilder.HorizontalAlignment.Left));                        
                        mRow.Cells.Add(mBuilder.NewCell(Utils.SQLObjectGetDecimal(r[8]).ToString(SdlCache.ActiveVenue.CurrencySymbol + " #,##0.00"), -1, Report.EntityTypeEnum.None, false, false, "", "", 0, ReportBuilder.HorizontalAlignment.Right));
                        mRow.Cells.Add(mBuilder.NewCell(Utils.SQLObjectGetDecimal(r[9]).ToString(SdlCache.ActiveVenue.CurrencySymbol + " #,##0.00"), -1, Report.EntityTypeEnum.None, false, false, "", "", 0, ReportBuilder.HorizontalAlignment.Right));
                        mRow.Cells.Add(mBuilder.NewCell(Utils.SQLObjectGetString(r[10]), -1, Report.EntityTypeEnum.None, false, false, "", "", 0, ReportBuilder.HorizontalAlignment.Left));
                        // Cell order differs from column order here: cancel date (13), reason
                        // (14), referral name (11), then creation date (12), matching the heading
                        // row.
                        mRow.Cells.Add(mBuilder.NewCell(Utils.SQLObjectGetDateTime(r[13]).ToString("dd/MM/yyyy"), -1, Report.EntityTypeEnum.None, false, false, "", "", 0, ReportBuilder.HorizontalAlignment.Left));                        
                        mRow.Cells.Add(mBuilder.NewCell(Utils.SQLObjectGetString(r[14]), -1, Report.EntityTypeEnum.None, false, false, "", "", 0, ReportBuilder.HorizontalAlignment.Left));                        
                        mRow.Cells.Add(mBuilder.NewCell(Utils.SQLObjectGetString(r[11]), -1, Report.EntityTypeEnum.None, false, false, "", "", 0, ReportBuilder.HorizontalAlignment.Left));
                        mRow.Cells.Add(mBuilder.NewCell(Utils.SQLObjectGetDateTime(r[12]).ToString("dd/MM/yyyy"), -1, Report.EntityTypeEnum.None, false, false, "", "", 0, ReportBuilder.HorizontalAlignment.Left));    
                        // Accommodation value prefers the conference-linked cancelled sum (column
                        // 18) when it is non-zero, and otherwise uses the reason-matched cancelled
                        // sum (column 15); for example 0 and 500 give 500.
                        if (Utils.SQLObjectGetDecimal(r[18]) != 0)
                        {
                            mRow.Cells.Add(mBuilder.NewCell(Utils.SQLObjectGetDecimal(r[18]).ToString(SdlCache.ActiveVenue.CurrencySymbol + " #,##0.00"), -1, Report.EntityTypeEnum.None, false, false, "", "", 0, ReportBuilder.HorizontalAlignment.Right));
                        }
                        else
                        {
                            mRow.Cells.Add(mBuilder.NewCell(Utils.SQLObjectGetDecimal(r[15]).ToString(SdlCache.ActiveVenue.CurrencySymbol + " #,##0.00"), -1, Report.EntityTypeEnum.None, false, false, "", "", 0, ReportBuilder.HorizontalAlignment.Right));
                        }
                        // BN is column 16, the same nights-times-people figure as in bookings.
                        mRow.Cells.Add(mBuilder.NewCell(Utils.SQLObjectGetId(r[16]).ToString(), -1, Report.EntityTypeEnum.None, false, false, "", "", 0, ReportBuilder.HorizontalAlignment.Left));
                        // Conference value is column 17, cancelled conference transactions matched
                        // on 'Conference Cancelled' or auto-cancel.
                        mRow.Cells.Add(mBuilder.NewCell(Utils.SQLObjectGetDecimal(r[17]).ToString(SdlCache.ActiveVenue.CurrencySymbol + " #,##0.00"), -1, Report.EntityTypeEnum.None, false, false, "", "", 0, ReportBuilder.HorizontalAlignment.Right));
                        // Extras value prefers the 'Conference Cancelled' extras sum (column 20)
                        // when non-zero, and otherwise uses the reason-matched extras sum (column
                        // 19).
                        if (Utils.SQLObjectGetDecimal(r[20]) != 0)
                        {
                            mRow.Cells.Add(mBuilder.NewCell(Utils.SQLObjectGetDecimal(r[20]).ToString(SdlCache.ActiveVenue.CurrencySymbol + " #,##0.00"), -1, Report.EntityTypeEnum.None, false, false, "", "", 0, ReportBuilder.HorizontalAlignment.Right));
                        }
                        else
                        {
                            mRow.Cells.Add(mBuilder.NewCell(Utils.SQLObjectGetDecimal(r[19]).ToString(SdlCache.ActiveVenue.CurrencySymbol + " #,##0.00"), -1, Report.EntityTypeEnum.None, false, false, "", "", 0, ReportBuilder.HorizontalAlignment.Right));
                        }
                        // Added only once all 19 cells exist, so a failure in this row leaves it
                        // out while earlier rows stay.
                        mList.Add(mRow);
                        mTotal += Utils.SQLObjectGetDecimal(r[8]);
                        mTotComp += Utils.SQLObjectGetDecimal(r[9]);
                    }
                }
                catch (Exception ex)
                {
                    // Errors are only logged, and the partial list is still returned, so no
                    // error is raised to the caller.
                    Utils.WriteLog(ex, Utils.LogType.Error);
                }

                // Returns whatever was built, which is an empty list if the query failed before
                // the heading row was added.
                return mList;
            }
        }
    }
}
