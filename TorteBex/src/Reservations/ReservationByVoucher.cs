/*
 * Builds a venue report of reservations, optionally narrowed to one voucher, with one row of
 * amounts and counts per reservation and a closing totals row. ReservationByVoucherReport defines
 * the section's column headers, then ResVoucherReport chooses the voucher filter and passes it to
 * printReservationListData. That method joins three parts into one query: the SELECT from
 * whereString, the status exclusions from getStatusWhereString and the voucher filter. It then
 * runs the query, turns each result row into cells and keeps running sums. Three orders must stay
 * aligned: the column headers, the cells added per row, and the positions of the columns in the
 * SELECT. The one shared ReportBuilder creates every section, column, row and cell.
 */
using System;
using System.Collections.Generic;
using BelraBex;
using BelraBex.Structs;
using System.Data;
using SBase;
using DatabaseHandlers;
using ShMSOffice;


namespace TorteBex.Reservations
{
    /// <summary>
    /// This class builds the reservation-by-voucher report: one row per reservation, then a totals
    /// row. Column headers, row cells and SQL result columns are matched by position.
    /// </summary>
    public class ReservationByVoucher
    {


        /// <summary>
        /// One ReportBuilder, made in the constructor, serves every call on this instance. The
        /// section, columns, rows and cells of a report all come from it.
        /// </summary>
        private ReportBuilder mBuilder;

        /// <summary>
        /// Running totals kept on the instance. printReservationListData adds each query's local
        /// sums into these fields once the data rows are built, but the totals row it shows is
        /// formatted from its local sums.
        /// </summary>
        private decimal mTotalPackage = 0;
        private decimal mTotalPackageExtras = 0;
        private decimal mTotalAccom = 0;
        private decimal mTotalConf = 0;
        private decimal mTotalNonTaxCharges = 0;
        private decimal mTotalCharges = 0;
        private decimal mTotalRevenue = 0;
        private decimal mTotalPayments = 0;
        private decimal mTotalTax = 0;
        private decimal mTotalExpenses = 0;
        private decimal mTotalRefund = 0;
        private decimal mTotalLevies = 0;
        private decimal mTotalCommissions = 0;
        /// <summary>
        /// Bed and room nights are kept as decimal, the type of the per-query night sums added into
        /// them. Adult and child counts are int.
        /// </summary>
        private decimal mTotalBeds = 0;
        private decimal mTotalRooms = 0;
        private int mTotalAdults = 0;
        private int mTotalChildren = 0;


        /// <summary>
        /// Constructor
        /// </summary>
        public ReservationByVoucher()
        {
            // The builder is created once here and is reused by every report method on this
            // instance.
            mBuilder = new ReportBuilder();
        }

        /// <summary>
        /// Reservation by voucher report
        /// </summary>
        /// <param name="pStartDate"></param>
        /// <param name="pEndDate"></param>
        /// <param name="pVoucher"></param>
        /// <param name="pResVoucherStruct"></param>
        public Report ReservationByVoucherReport(DateTime pStartDate, DateTime pEndDate, string pVoucher, ResVoucherStruct pResVoucherStruct)
        {

            // The subtitle lines reach the Report constructor in the order they are added here:
            // the title first, then three lines explaining the selection to the reader.
            List<string> subTitles = new List<string>();
            subTitles.Add("Reservation By Voucher");
            subTitles.Add("This report selects all reservations that fall within the period selected and are related to reservations only.");
            subTitles.Add("Both dates are inclusive. e.g. If you select the arrival date option it will select all reservations where the arrival date falls on or within the dates selected.");
            subTitles.Add("The figures displayed reflect the totals of ALL transactions recorded on reservations selected.");

            // The report keeps both dates as given. The query code strips them to midnight when it
            // builds the @DateArrival and @DateDepart parameters.
            Report lReport = new Report("Reservation By Voucher", subTitles, pStartDate, pEndDate);
            // All columns and all rows, both the data rows and the totals row, go into this one
            // section. It is added to the report only after its rows are filled.
            Report.Section lSection = mBuilder.NewSection();

            // Header order must match the order in which printReservationListData adds cells to
            // each row.
            lSection.Columns.Add(mBuilder.NewColumn("Room Code", true, false, "", "", 0, 0, 0, ReportBuilder.HorizontalAlignment.Default));
            lSection.Columns.Add(mBuilder.NewColumn("Room Description", true, false, "", "", 0, 0, 200, ReportBuilder.HorizontalAlignment.Default));
            lSection.Columns.Add(mBuilder.NewColumn("Room Type", true, false, "", "", 0, 0, 200, ReportBuilder.HorizontalAlignment.Default));

            lSection.Columns.Add(mBuilder.NewColumn("Conf/Group Name", true, false, "", "", 0, 0, 100, ReportBuilder.HorizontalAlignment.Default));

            // Booked by shows the Other_AccountID column of the query and Payment Resp shows the
            // Agent_AccountID column, each read as text. Empty values appear as "<Guest>". Int.
            // Tour Operator shows IntTourOperatorID and falls back to "<Unspecified>".
            lSection.Columns.Add(mBuilder.NewColumn("Booked by", true, false, "", "", 0, 0, 150, ReportBuilder.HorizontalAlignment.Default));

            lSection.Columns.Add(mBuilder.NewColumn("Payment Resp", true, false, "", "", 0, 0, 0, ReportBuilder.HorizontalAlignment.Default));

            lSection.Columns.Add(mBuilder.NewColumn("Int. Tour Operator", true, false, "", "", 0, 0, 0, ReportBuilder.HorizontalAlignment.Default));

            // Folio holds the reservation ID itself, printed as plain digits.
            lSection.Columns.Add(mBuilder.NewColumn("Folio", true, false, "", "", 0, 0, 0, ReportBuilder.HorizontalAlignment.Default));

            // The three date columns are printed day first with the dd/MM/yyyy pattern, so Date
            // Created shows no time of day.
            lSection.Columns.Add(mBuilder.NewColumn("Date Created", true, false, "", "", 0, 0, 0, ReportBuilder.HorizontalAlignment.Default));
            lSection.Columns.Add(mBuilder.NewColumn("Arrival", true, false, "", "", 0, 0, 0, ReportBuilder.HorizontalAlignment.Default));
            lSection.Columns.Add(mBuilder.NewColumn("Departure", true, false, "", "", 0, 0, 0, ReportBuilder.HorizontalAlignment.Default));

            // Guest to Guest Email come from contact subqueries in whereString. Guest is the
            // reservation contact's last and first name. The two phones and Booked By Email follow
            // the account contact when the reservation has an Other_AccountID. Guest Email always
            // follows the reservation's own contact.
            lSection.Columns.Add(mBuilder.NewColumn("Guest", true, false, "", "", 0, 0, 200, ReportBuilder.HorizontalAlignment.Default));

            lSection.Columns.Add(mBuilder.NewColumn("Work Phone", true, false, "", "", 0, 0, 150, ReportBuilder.HorizontalAlignment.Default));
            lSection.Columns.Add(mBuilder.NewColumn("Cell", true, false, "", "", 0, 0, 150, ReportBuilder.HorizontalAlignment.Default));

            lSection.Columns.Add(mBuilder.NewColumn("Booked By Email", true, false, "", "", 0, 0, 0, ReportBuilder.HorizontalAlignment.Default));
            lSection.Columns.Add(mBuilder.NewColumn("Guest Email", true, false, "", "", 0, 0, 0, ReportBuilder.HorizontalAlignment.Default));
            // Adult and Child, together with the two night columns, are the count columns that the
            // totals row sums.
            lSection.Columns.Add(mBuilder.NewColumn("Adult", true, false, "", "", 0, 0, 0, ReportBuilder.HorizontalAlignment.Default));
            lSection.Columns.Add(mBuilder.NewColumn("Child", true, false, "", "", 0, 0, 0, ReportBuilder.HorizontalAlignment.Default));
            // Rate/Package sold is the rate name looked up in SdlRateNames through the
            // reservation's RateNameID.
            lSection.Columns.Add(mBuilder.NewColumn("Rate/Package sold", true, false, "", "", 0, 0, 0, ReportBuilder.HorizontalAlignment.Default));


            

            // The ten money columns are right-aligned and use a different order from the SELECT's
            // amount columns. printReservationListData reads the amounts by SELECT position and
            // then adds the cells in this header order.
            lSection.Columns.Add(mBuilder.NewColumn("Package Total(Excl. Levies)", true, false, "", "", 0, 0, 200, ReportBuilder.HorizontalAlignment.Right));
            lSection.Columns.Add(mBuilder.NewColumn("Accom", true, false, "", "", 0, 0, 200, ReportBuilder.HorizontalAlignment.Right));
            lSection.Columns.Add(mBuilder.NewColumn("Package Extras(Excl. Levies)", true, false, "", "", 0, 0, 200, ReportBuilder.HorizontalAlignment.Right));
            lSection.Columns.Add(mBuilder.NewColumn("Conference Room Charges", true, false, "", "", 0, 0, 200, ReportBuilder.HorizontalAlignment.Right));
            lSection.Columns.Add(mBuilder.NewColumn("Other Charges", true, false, "", "", 0, 0, 200, ReportBuilder.HorizontalAlignment.Right));
            lSection.Columns.Add(mBuilder.NewColumn("Levies", true, false, "", "", 0, 0, 200, ReportBuilder.HorizontalAlignment.Right));
            lSection.Columns.Add(mBuilder.NewColumn("Payments", true, false, "", "", 0, 0, 200, ReportBuilder.HorizontalAlignment.Right));
            lSection.Columns.Add(mBuilder.NewColumn("Expenses", true, false, "", "", 0, 0, 200, ReportBuilder.HorizontalAlignment.Right));
            lSection.Columns.Add(mBuilder.NewColumn("Refunds", true, false, "", "", 0, 0, 200, ReportBuilder.HorizontalAlignment.Right));
            lSection.Columns.Add(mBuilder.NewColumn("Commision", true, false, "", "", 0, 0, 200, ReportBuilder.HorizontalAlignment.Right));
            // Total and Nett Revenue are not queried. Both are computed for each row from the ten
            // amounts, and again in the totals row from their sums.
            lSection.Columns.Add(mBuilder.NewColumn("Total", true, false, "", "", 0, 0, 200, ReportBuilder.HorizontalAlignment.Right));
            lSection.Columns.Add(mBuilder.NewColumn("Nett Revenue", true, false, "", "", 0, 0, 200, ReportBuilder.HorizontalAlignment.Right));
            // The night columns are centred and stay blank for conference reservations.
            lSection.Columns.Add(mBuilder.NewColumn("Bed Nights", true, false, "", "", 0, 0, 0, ReportBuilder.HorizontalAlignment.Center));
            lSection.Columns.Add(mBuilder.NewColumn("Room Nights", true, false, "", "", 0, 0, 0, ReportBuilder.HorizontalAlignment.Center));





            // Username and Voucher close the fixed column list. Cells for the optional fields
            // chosen in pResVoucherStruct follow them in each data row.
            lSection.Columns.Add(mBuilder.NewColumn("Username", true, false, "", "", 0, 0, 0, ReportBuilder.HorizontalAlignment.Default));

            lSection.Columns.Add(mBuilder.NewColumn("Voucher", true, false, "", "", 0, 0, 0, ReportBuilder.HorizontalAlignment.Default));
            

            //ADD CONTENT
            lSection.Rows.AddRange(ResVoucherReport(pStartDate, pEndDate, pVoucher, pResVoucherStruct));


            // The section is attached only after ResVoucherReport has returned its rows. An
            // exception from the query reaches the caller before any section is added.
            lReport.AddSection(lSection);

            return lReport;
        }

        /// <summary>
        /// Reservation by voucher report rows
        /// </summary>
        /// <param name="pStartDate"></param>
        /// <param name="pEndDate"></param>
        /// <param name="mVoucher"></param>
        /// <param name="pResVoucherStruct"></param>
        /// <returns></returns>
        private List<Report.Row> ResVoucherReport(DateTime pStartDate, DateTime pEndDate, string mVoucher, ResVoucherStruct pResVoucherStruct)
        {
            // This empty list is replaced by whichever list printReservationListData returns.
            List<Report.Row> lRows = new List<Report.Row>();
            // If a specific voucher has been defined in the interface add an SQL filter item to this effect 
            string voucher = mVoucher;
            // The literal text "null" is treated the same as an empty voucher. In both cases all
            // reservations are selected. The filter " ReservationID > 0" only continues the AND
            // chain.
            if (voucher != "null" && voucher.Length > 0)
                lRows = printReservationListData(" AND SdReservations.Voucher = @Voucher", "SdReservations.ReservationID", voucher, pStartDate, pEndDate, mVoucher, pResVoucherStruct);
            else
                lRows = printReservationListData(" AND SdReservations.ReservationID > 0", "SdReservations.ReservationID", "", pStartDate, pEndDate, mVoucher, pResVoucherStruct);
            // The list always ends with the totals row. When the query finds no reservations, that
            // row is its only entry and every sum shows zero.
            return lRows;
        }


        /// <summary>
        /// Reservation query result printing (single report of all filters)
        /// </summary>
        /// <param name="pFilterSQL"></param>
        /// <param name="pOrderBy"></param>
        /// <param name="pGroupName"></param>
        /// <returns></returns>
        private List<Report.Row> printReservationListData(string pFilterSQL, string pOrderBy, string pGroupName, DateTime pStartDate, DateTime pEndDate, string mVoucher, ResVoucherStruct pResVoucherStruct)
        {
            // Data rows are appended in query order, and the totals row comes last.
            List<Report.Row> lRows = new List<Report.Row>();

            // Per-reservation values, reassigned from each result row before they are used.
            string mContactNames, mRef;
            int lProductID, lReservationID;
            DateTime mCreated, mDepartureDate, mArrivalDate;

            int mAdults = 0;
            int mChildren = 0;

            // The total variables hold the current reservation's amounts and are overwritten for
            // each row. The sum variables below add them up across all rows for the totals row.
            decimal totalPackage = 0;
            decimal totalAccom  = 0;
            decimal totalPackageExtras = 0;
            decimal totalConf = 0;
            decimal totalOtherCharges = 0;
            decimal totalPayments = 0;
            decimal totalExpenses = 0;
            decimal totalRefund = 0;
            decimal totalLevies = 0;
            decimal totalCommission = 0;
            decimal sumPackage = 0;
            decimal sumAccom = 0;
            decimal sumPackageExtras = 0;
            decimal sumConf = 0;
            decimal sumOtherCharges = 0;
            decimal sumPayments = 0;
            decimal sumExpenses = 0;
            decimal sumRefund = 0;
            decimal sumLevies = 0;
            decimal sumCommission = 0;
            // The night sums only grow for non-conference reservations.
            decimal tempBeds = 0;
            decimal tempRooms = 0;

            int TotalAdults = 0;
            int TotalChildren = 0;

            string mCompanyName, mGroupName;
            // Both IDs start at -1 and are set from the first two columns of each result row.
            lReservationID = -1;
            lProductID = -1;
            // i is the column cursor into the current result row and is reset to 0 for each row. j
            // holds the night count of a non-conference reservation.
            int i = 0;
            int j = 0;

            try
            {
                string mSQL;
                mSQL = "";
                // All three parameters are always supplied in this list, whichever date filter or
                // voucher filter the SQL text ends up using.
                List<DBParam> mParamList = new List<DBParam>();

                DBParam lParam = new DBParam();
                // Both bounds are stripped to midnight. The names follow the parameter names used
                // in the SQL rather than the meaning of the dates: they are also used for the
                // departure and creation date filters.
                lParam.Name = "@DateArrival";
                lParam.DBType = DbType.DateTime;
                // Using .Date drops the time of day. For example, a start of 14:30 on the 3rd
                // becomes 00:00 on the 3rd, so the inclusive lower bound covers the whole first
                // day.
                lParam.Value = pStartDate.Date;
                mParamList.Add(lParam);

                lParam = new DBParam();
                lParam.Name = "@DateDepart";
                lParam.DBType = DbType.DateTime;
                // The end bound is also midnight. Filters that compare with <= @DateDepart
                // therefore accept values at exactly midnight of the last day, while the
                // creation-date filter widens the bound by one day with DATEADD.
                lParam.Value = pEndDate.Date;
                mParamList.Add(lParam);

                // The voucher text reaches the query only as the value of this parameter and is
                // never written into the SQL text itself.
                lParam = new DBParam();
                lParam.Name = "@Voucher";
                lParam.DBType = DbType.String;
                // @Voucher is always supplied, even when the filter does not use it. A null
                // voucher becomes an empty string so the parameter always has a value.
                lParam.Value = mVoucher ?? "";
                mParamList.Add(lParam);

                // The filter parts must follow whereString, because it ends with a WHERE clause
                // and each of these parts begins with AND.
                mSQL = whereString(SdlCache.ActiveVenue.VenueID, pOrderBy, pStartDate, pEndDate, mVoucher, pResVoucherStruct)
               
                    + getStatusWhereString(pResVoucherStruct.Tentative, pResVoucherStruct.InHouse, pResVoucherStruct.Provisional, 
                    pResVoucherStruct.ActiveOut, pResVoucherStruct.Confirmed, pResVoucherStruct.CheckedOut)
                    + pFilterSQL;
                

                // ResVoucherReport always passes SdReservations.ReservationID, so the rows come
                // back ordered by reservation ID. An empty pOrderBy adds no ORDER BY and leaves
                // the order to the database.
                if (pOrderBy != "")
                    mSQL = mSQL + " ORDER BY " + pOrderBy;


                // GetDataSet2 runs the SQL text with the parameter list, and each DataRow of the
                // resulting table becomes one report row.
                foreach (DataRow lRow in HelperClass.GetDataSetTable(HelperClass.GetDataSet2(mSQL, mParamList)).Rows)
                {
                    // Resetting the cursor is needed because i keeps counting past the last column
                    // read from the previous row.
                    i = 0;

                    // Columns are read by position, so this sequence must match the SELECT built
                    // in whereString. The order is ID, product, group, the three account IDs, the
                    // three dates, five contact strings, adults, children, the conference flag,
                    // the rate name, ten amounts, then the user name and voucher columns. Adding
                    // or moving a column in either place shifts every later read.
                    lReservationID = Utils.SQLObjectGetId(lRow[i++]);
                    lProductID = Utils.SQLObjectGetId(lRow[i++]);

                    // Trimming removes padding around the group name before it is shown in the
                    // Conf/Group Name column.
                    mGroupName = Utils.SQLObjectGetString(lRow[i++]).Trim();

                    // These three values are the Other_AccountID, Agent_AccountID and
                    // IntTourOperatorID columns of the select list, read as strings.
                    mCompanyName = Utils.SQLObjectGetString(lRow[i++]);
                    mContactNames = Utils.SQLObjectGetString(lRow[i++]);
                    mRef = Utils.SQLObjectGetString(lRow[i++]);


                    // The three dates are read before the row is created. They fill the date cells
                    // and, for non-conference reservations, give the night count.
                    mCreated = Utils.SQLObjectGetDateTime(lRow[i++]);
                    mArrivalDate = Utils.SQLObjectGetDateTime(lRow[i++]);
                    mDepartureDate = Utils.SQLObjectGetDateTime(lRow[i++]);

                    Report.Row lNewRow = mBuilder.NewRow(-1, Report.EntityTypeEnum.None, false, false, "", "", 0, 0);

                    // The first three cells come from SdhProducts lookups by ProductID rather than
                    // from the query, so each data row makes three such calls.
                    lNewRow.Cells.Add(mBuilder.NewCell(SdhProducts.GetProductName(lProductID), -1, Report.EntityTypeEnum.None, false, false, "", "", 0, ReportBuilder.HorizontalAlignment.Default));//1
                    lNewRow.Cells.Add(mBuilder.NewCell(SdhProducts.GetProductDescription(lProductID), -1, Report.EntityTypeEnum.None, false, false, "", "", 0, ReportBuilder.HorizontalAlignment.Default));//2
                    lNewRow.Cells.Add(mBuilder.NewCell(SdhProducts.GetProductTypeName(lProductID), -1, Report.EntityTypeEnum.None, false, false, "", "", 0, ReportBuilder.HorizontalAlignment.Default));//3

                    lNewRow.Cells.Add(mBuilder.NewCell(mGroupName, -1, Report.EntityTypeEnum.None, false, false, "", "", 0, ReportBuilder.HorizontalAlignment.Default));//4

                    // An empty account or contact name is shown as "<Guest>", and an empty tour
                    // operator as "<Unspecified>".
                    lNewRow.Cells.Add(mBuilder.NewCell(mCompanyName == "" ? "<Guest>" : mCompanyName, -1, Report.EntityTypeEnum.None, false, false, "", "", 0, ReportBuilder.HorizontalAlignment.Default));//5
                    lNewRow.Cells.Add(mBuilder.NewCell(mContactNames == "" ? "<Guest>" : mContactNames, -1, Report.EntityTypeEnum.None, false, false, "", "", 0, ReportBuilder.HorizontalAlignment.Default));//6
                    lNewRow.Cells.Add(mBuilder.NewCell(mRef == "" ? "<Unspecified>" : mRef, -1, Report.EntityTypeEnum.None, false, false, "", "", 0, ReportBuilder.HorizontalAlignment.Default));//7

                    lNewRow.Cells.Add(mBuilder.NewCell(lReservationID.ToString(), -1, Report.EntityTypeEnum.None, false, false, "", "", 0, ReportBuilder.HorizontalAlignment.Default));//8

                    // In a custom format, "/" stands for the current culture's date separator. The
                    // day-month-year order is fixed, but the separator may differ.
                    lNewRow.Cells.Add(mBuilder.NewCell(mCreated.ToString("dd/MM/yyyy"), -1, Report.EntityTypeEnum.None, false, false, "", "", 0, ReportBuilder.HorizontalAlignment.Default));//9
                    lNewRow.Cells.Add(mBuilder.NewCell(mArrivalDate.ToString("dd/MM/yyyy"), -1, Report.EntityTypeEnum.None, false, false, "", "", 0, ReportBuilder.HorizontalAlignment.Default));//10
                    lNewRow.Cells.Add(mBuilder.NewCell(mDepartureDate.ToString("dd/MM/yyyy"), -1, Report.EntityTypeEnum.None, false, false, "", "", 0, ReportBuilder.HorizontalAlignment.Default));//11

                    // These five cells take the next five columns untrimmed, in this order: guest
                    // name, work phone, cell, booked-by email and guest email.
                    lNewRow.Cells.Add(mBuilder.NewCell(Utils.SQLObjectGetString(lRow[i++]), -1, Report.EntityTypeEnum.None, false, false, "", "", 0, ReportBuilder.HorizontalAlignment.Default));//12

                    lNewRow.Cells.Add(mBuilder.NewCell(Utils.SQLObjectGetString(lRow[i++]), -1, Report.EntityTypeEnum.None, false, false, "", "", 0, ReportBuilder.HorizontalAlignment.Default));//13
                    lNewRow.Cells.Add(mBuilder.NewCell(Utils.SQLObjectGetString(lRow[i++]), -1, Report.EntityTypeEnum.None, false, false, "", "", 0, ReportBuilder.HorizontalAlignment.Default));//14

                    lNewRow.Cells.Add(mBuilder.NewCell(Utils.SQLObjectGetString(lRow[i++]), -1, Report.EntityTypeEnum.None, false, false, "", "", 0, ReportBuilder.HorizontalAlignment.Default));//15

                    lNewRow.Cells.Add(mBuilder.NewCell(Utils.SQLObjectGetString(lRow[i++]), -1, Report.EntityTypeEnum.None, false, false, "", "", 0, ReportBuilder.HorizontalAlignment.Default));//16

                    // Convert.ToInt16 throws on a DBNull value, so both the adults count and the
                    // children sum must be non-null in the result.
                    mAdults = Convert.ToInt16(lRow[i++]);
                    // Adults are added to the running sum for every reservation, conference ones
                    // included, unlike the night sums.
                    TotalAdults = TotalAdults + mAdults;
                    // In SQL the child sum is NULL when any of Child1, Child2 or Child3 is NULL,
                    // and that makes this conversion throw. Convert.ToInt16 also throws an
                    // OverflowException for a count outside -32768 to 32767.
                    mChildren = Convert.ToInt16(lRow[i++]);
                    TotalChildren = TotalChildren + mChildren;

                    // Convert.ToBoolean throws for a DBNull IsConference value. The flag decides
                    // below whether the night cells are filled.
                    Boolean lIsConference = Convert.ToBoolean(lRow[i++]);

                    // The adult and child cells are added after the conversions, so they show the
                    // whole numbers that Convert.ToInt16 produced.
                    lNewRow.Cells.Add(mBuilder.NewCell(mAdults.ToString(), -1, Report.EntityTypeEnum.None, false, false, "", "", 0, ReportBuilder.HorizontalAlignment.Default));//17
                    lNewRow.Cells.Add(mBuilder.NewCell(mChildren.ToString(), -1, Report.EntityTypeEnum.None, false, false, "", "", 0, ReportBuilder.HorizontalAlignment.Default));//18
                    // The rate name is trimmed before it is displayed.
                    lNewRow.Cells.Add(mBuilder.NewCell(Utils.SQLObjectGetString(lRow[i++]).Trim(), -1, Report.EntityTypeEnum.None, false, false, "", "", 0, ReportBuilder.HorizontalAlignment.Default));//19

                    // The read order differs from the display order. Conference is read third but
                    // shown fourth, and package extras are read last but shown third.
                    totalPackage = Utils.SQLObjectGetDecimal(lRow[i++]);
                    totalAccom = Utils.SQLObjectGetDecimal(lRow[i++]);
                    totalConf = Utils.SQLObjectGetDecimal(lRow[i++]);
                    totalOtherCharges = Utils.SQLObjectGetDecimal(lRow[i++]);
                    totalPayments = Utils.SQLObjectGetDecimal(lRow[i++]);
                    totalExpenses = Utils.SQLObjectGetDecimal(lRow[i++]);
                    totalRefund = Utils.SQLObjectGetDecimal(lRow[i++]);
                    totalLevies = Utils.SQLObjectGetDecimal(lRow[i++]);
                    totalCommission = Utils.SQLObjectGetDecimal(lRow[i++]);
                    totalPackageExtras = Utils.SQLObjectGetDecimal(lRow[i++]);



                    // Each amount is added to its column sum before the cells are formatted.
                    // Formatting does not change the stored decimals.
                    sumPackage = sumPackage + totalPackage;
                    sumPackageExtras = sumPackageExtras + totalPackageExtras;
                    sumAccom = sumAccom + totalAccom;
                    sumConf = sumConf + totalConf;
                    sumOtherCharges = sumOtherCharges + totalOtherCharges;
                    sumPayments = sumPayments + totalPayments;
                    sumExpenses = sumExpenses + totalExpenses;
                    sumRefund = sumRefund + totalRefund;
                    sumLevies = sumLevies + totalLevies;
                    sumCommission = sumCommission + totalCommission;





                    // Each amount is printed as the venue's currency symbol before a grouped
                    // two-decimal number, using the culture's separators. With the symbol R,
                    // 1234.5 shows as R 1,234.50.
                    lNewRow.Cells.Add(mBuilder.NewCell(totalPackage.ToString(SdlCache.ActiveVenue.CurrencySymbol + " #,##0.00"), -1, Report.EntityTypeEnum.None, false, false, "", "", 0, ReportBuilder.HorizontalAlignment.Right));//20
                    lNewRow.Cells.Add(mBuilder.NewCell(totalAccom.ToString(SdlCache.ActiveVenue.CurrencySymbol + " #,##0.00"), -1, Report.EntityTypeEnum.None, false, false, "", "", 0, ReportBuilder.HorizontalAlignment.Right));//21
                    lNewRow.Cells.Add(mBuilder.NewCell(totalPackageExtras.ToString(SdlCache.ActiveVenue.CurrencySymbol + " #,##0.00"), -1, Report.EntityTypeEnum.None, false, false, "", "", 0, ReportBuilder.HorizontalAlignment.Right));//22
                    lNewRow.Cells.Add(mBuilder.NewCell(totalConf.ToString(SdlCache.ActiveVenue.CurrencySymbol + " #,##0.00"), -1, Report.EntityTypeEnum.None, false, false, "", "", 0, ReportBuilder.HorizontalAlignment.Right));//23
                    lNewRow.Cells.Add(mBuilder.NewCell(totalOtherCharges.ToString(SdlCache.ActiveVenue.CurrencySymbol + " #,##0.00"), -1, Report.EntityTypeEnum.None, false, false, "", "", 0, ReportBuilder.HorizontalAlignment.Right));//24
                    lNewRow.Cells.Add(mBuilder.NewCell(totalLevies.ToString(SdlCache.ActiveVenue.CurrencySymbol + " #,##0.00"), -1, Report.EntityTypeEnum.None, false, false, "", "", 0, ReportBuilder.HorizontalAlignment.Right));//25
                    lNewRow.Cells.Add(mBuilder.NewCell(totalPayments.ToString(SdlCache.ActiveVenue.CurrencySymbol + " #,##0.00"), -1, Report.EntityTypeEnum.None, false, false, "", "", 0, ReportBuilder.HorizontalAlignment.Right));//26
                    lNewRow.Cells.Add(mBuilder.NewCell(totalExpenses.ToString(SdlCache.ActiveVenue.CurrencySymbol + " #,##0.00"), -1, Report.EntityTypeEnum.None, false, false, "", "", 0, ReportBuilder.HorizontalAlignment.Right));//27
                    lNewRow.Cells.Add(mBuilder.NewCell(totalRefund.ToString(SdlCache.ActiveVenue.CurrencySymbol + " #,##0.00"), -1, Report.EntityTypeEnum.None, false, false, "", "", 0, ReportBuilder.HorizontalAlignment.Right));//28
                    lNewRow.Cells.Add(mBuilder.NewCell(totalCommission.ToString(SdlCache.ActiveVenue.CurrencySymbol + " #,##0.00"), -1, Report.EntityTypeEnum.None, false, false, "", "", 0, ReportBuilder.HorizontalAlignment.Right));//29

                    // "Total" adds every amount except the package total. "Nett Revenue" below
                    // also leaves out payments and refunds. Example: accom 1000, levies 50,
                    // payments -800 and nothing else gives a Total of 250 and a Nett Revenue of
                    // 1050.
                    lNewRow.Cells.Add(mBuilder.NewCell((totalAccom + totalConf + totalLevies + totalPayments + totalRefund + totalPackageExtras + totalCommission + totalExpenses + totalOtherCharges).ToString(SdlCache.ActiveVenue.CurrencySymbol + " #,##0.00"), -1, Report.EntityTypeEnum.None, false, false, "", "", 0, ReportBuilder.HorizontalAlignment.Right));//30
                    lNewRow.Cells.Add(mBuilder.NewCell((totalAccom + totalConf + totalLevies + totalOtherCharges + totalExpenses + totalCommission + totalPackageExtras).ToString(SdlCache.ActiveVenue.CurrencySymbol + " #,##0.00"), -1, Report.EntityTypeEnum.None, false, false, "", "", 0, ReportBuilder.HorizontalAlignment.Right));//31


                    // Conference bookings leave both night cells empty and add nothing to the
                    // night totals. Other bookings use whole days between the arrival and
                    // departure dates, with times ignored. Example: 2 adults and 1 child from the
                    // 1st to the 4th gives 3 room nights and 9 bed nights.
                    if (!lIsConference)
                    {
                        // Subtracting the .Date values counts calendar days. An arrival and
                        // departure on the same day give 0, and a departure before the arrival
                        // gives a negative count, which flows into both sums.
                        j = (mDepartureDate.Date - mArrivalDate.Date).Days;
                        // Bed nights multiply guests by nights, children included. With no guests
                        // the cell shows 0 whatever the length of the stay.
                        decimal bedNights = ((mAdults + mChildren) * j);
                        lNewRow.Cells.Add(mBuilder.NewCell(bedNights.ToString(), -1, Report.EntityTypeEnum.None, false, false, "", "", 0, ReportBuilder.HorizontalAlignment.Center));//32
                        lNewRow.Cells.Add(mBuilder.NewCell(j.ToString(), -1, Report.EntityTypeEnum.None, false, false, "", "", 0, ReportBuilder.HorizontalAlignment.Center));//33

                        // The sums use the same products as the cells, so the totals row equals
                        // the sum of the night cells shown in the data rows.
                        tempBeds = tempBeds + ((mAdults + mChildren) * j);
                        tempRooms = tempRooms + j;


                    }
                    else
                    {
                        // Conference rows still get two empty cells, so every later cell keeps its
                        // column position.
                        lNewRow.Cells.Add(mBuilder.NewCell("", -1, Report.EntityTypeEnum.None, false, false, "", "", 0, ReportBuilder.HorizontalAlignment.Default));//32
                        lNewRow.Cells.Add(mBuilder.NewCell("", -1, Report.EntityTypeEnum.None, false, false, "", "", 0, ReportBuilder.HorizontalAlignment.Default));//33
                    }

                    // The first trimmed read fills the Username column from the SdUsers subquery.
                    // The value read into username fills the Voucher column.
                    lNewRow.Cells.Add(mBuilder.NewCell(Utils.SQLObjectGetString(lRow[i++]).Trim(), -1, Report.EntityTypeEnum.None, false, false, "", "", 0, ReportBuilder.HorizontalAlignment.Default));//34
                    string username = Utils.SQLObjectGetString(lRow[i++]).Trim();
                    lNewRow.Cells.Add(mBuilder.NewCell(username, -1, Report.EntityTypeEnum.None, false, false, "", "", 0, ReportBuilder.HorizontalAlignment.Default));//35

                    // Each optional field turned on in pResVoucherStruct adds one cell and moves
                    // the cursor by one column; CarReg alone uses two. These columns must arrive
                    // in the order of these tests, starting right after the voucher column.
                    if (pResVoucherStruct.Nationality)
                        lNewRow.Cells.Add(mBuilder.NewCell(Utils.SQLObjectGetString(lRow[i++]).Trim(), -1, Report.EntityTypeEnum.None, false, false, "", "", 0, ReportBuilder.HorizontalAlignment.Default));

                    if (pResVoucherStruct.BusSource)
                        lNewRow.Cells.Add(mBuilder.NewCell(Utils.SQLObjectGetString(lRow[i++]).Trim(), -1, Report.EntityTypeEnum.None, false, false, "", "", 0, ReportBuilder.HorizontalAlignment.Default));

                    if (pResVoucherStruct.Province)
                        lNewRow.Cells.Add(mBuilder.NewCell(Utils.SQLObjectGetString(lRow[i++]).Trim(), -1, Report.EntityTypeEnum.None, false, false, "", "", 0, ReportBuilder.HorizontalAlignment.Default));

                    // CarReg joins two consecutive columns as the first, a comma and a space, then
                    // the second. For example, "ABC 123" and "XYZ 9" become "ABC 123, XYZ 9". The
                    // cursor then moves past both columns.
                    if (pResVoucherStruct.CarReg)
                    {
                        //All cars
                        string carReg = Utils.SQLObjectGetString(lRow[i++]).Trim();
                        carReg += (lRow[i] == null ? "" : ", " + Utils.SQLObjectGetString(lRow[i]).Trim());
                        lNewRow.Cells.Add(mBuilder.NewCell(carReg, -1, Report.EntityTypeEnum.None, false, false, "", "", 0, ReportBuilder.HorizontalAlignment.Default));
                        i++;
                    }

                    // This cell shows "Guest" when SQLObjectGetString returns null for the column,
                    // and the trimmed text otherwise. The cursor is advanced only after the cell
                    // is built, because the column is read twice.
                    if (pResVoucherStruct.BookedBy)
                    {
                        lNewRow.Cells.Add(mBuilder.NewCell(
                            (Utils.SQLObjectGetString(lRow[i]) == null ? "Guest" : Utils.SQLObjectGetString(lRow[i]).Trim()), -1, Report.EntityTypeEnum.None, false, false, "", "", 0, ReportBuilder.HorizontalAlignment.Default));
                        i++;
                    }

                    if (pResVoucherStruct.PayResp)
                    {
                        lNewRow.Cells.Add(mBuilder.NewCell(
                            (Utils.SQLObjectGetString(lRow[i]) == null ? "Guest" : Utils.SQLObjectGetString(lRow[i]).Trim()), -1, Report.EntityTypeEnum.None, false, false, "", "", 0, ReportBuilder.HorizontalAlignment.Default));
                        i++;
                    }

                    // The remaining optional fields each read one trimmed string, in this fixed
                    // order: ResText1, ResText2, ResType, ResStatus, Remarks, Discount, Eta and
                    // Etd.
                    if (pResVoucherStruct.ResText1)
                    {
                        lNewRow.Cells.Add(mBuilder.NewCell(Utils.SQLObjectGetString(lRow[i++]).Trim(), -1, Report.EntityTypeEnum.None, false, false, "", "", 0, ReportBuilder.HorizontalAlignment.Default));
                    }
                    if (pResVoucherStruct.ResText2)
                    {
                        lNewRow.Cells.Add(mBuilder.NewCell(Utils.SQLObjectGetString(lRow[i++]).Trim(), -1, Report.EntityTypeEnum.None, false, false, "", "", 0, ReportBuilder.HorizontalAlignment.Default));
                    }

                    if (pResVoucherStruct.ResType)
                    {
                        lNewRow.Cells.Add(mBuilder.NewCell(Utils.SQLObjectGetString(lRow[i++]).Trim(), -1, Report.EntityTypeEnum.None, false, false, "", "", 0, ReportBuilder.HorizontalAlignment.Default));
                    }
                    if (pResVoucherStruct.ResStatus)
                    {
                        lNewRow.Cells.Add(mBuilder.NewCell(Utils.SQLObjectGetString(lRow[i++]).Trim(), -1, Report.EntityTypeEnum.None, false, false, "", "", 0, ReportBuilder.HorizontalAlignment.Default));
                    }
                    if (pResVoucherStruct.Remarks)
                    {
                        lNewRow.Cells.Add(mBuilder.NewCell(Utils.SQLObjectGetString(lRow[i++]).Trim(), -1, Report.EntityTypeEnum.None, false, false, "", "", 0, ReportBuilder.HorizontalAlignment.Default));
                    }
                    if (pResVoucherStruct.Discount)
                    {
                        lNewRow.Cells.Add(mBuilder.NewCell(Utils.SQLObjectGetString(lRow[i++]).Trim(), -1, Report.EntityTypeEnum.None, false, false, "", "", 0, ReportBuilder.HorizontalAlignment.Default));
                    }
                    if (pResVoucherStruct.Eta)
                    {

                        lNewRow.Cells.Add(mBuilder.NewCell(Utils.SQLObjectGetString(lRow[i++]).Trim(), -1, Report.EntityTypeEnum.None, false, false, "", "", 0, ReportBuilder.HorizontalAlignment.Default));
                    }
                    if (pResVoucherStruct.Etd)
                    {
                        lNewRow.Cells.Add(mBuilder.NewCell(Utils.SQLObjectGetString(lRow[i++]).Trim(), -1, Report.EntityTypeEnum.None, false, false, "", "", 0, ReportBuilder.HorizontalAlignment.Default));
                    }






                    // A row is added only after all of its cells are built. An exception part way
                    // through a row leaves that row out and ends the whole method through the
                    // catch.
                    lRows.Add(lNewRow);
                }




                //AND SUMS

                Report.Row lSumRow = mBuilder.NewRow(-1, Report.EntityTypeEnum.None, true, false, "", "", 0, 0);
                // The totals row is made with true as its third argument, where data rows pass
                // false. That is the only difference in how the two kinds of row are created.
                lRows.Add(lSumRow);

                // The instance totals only ever grow. Reusing one instance for several reports
                // carries earlier sums forward.
                mTotalPackage = mTotalPackage + sumPackage;
                mTotalAccom = mTotalAccom + sumAccom;
                mTotalPackageExtras = mTotalPackageExtras + sumPackageExtras;
                mTotalConf = mTotalConf + sumConf;
                mTotalCharges = mTotalCharges + sumOtherCharges;
                mTotalPayments = mTotalPayments + sumPayments;
                mTotalExpenses = mTotalExpenses + sumExpenses;
                mTotalRefund = mTotalRefund + sumRefund;
                mTotalLevies = mTotalLevies + sumLevies;
                mTotalCommissions = mTotalCommissions + sumCommission;
                mTotalBeds = mTotalBeds + tempBeds;
                mTotalRooms = mTotalRooms + tempRooms;
                mTotalAdults = mTotalAdults + TotalAdults;
                mTotalChildren = mTotalChildren + TotalChildren;


                // Fifteen blank cells put "Total" under the Guest Email column, so the adult and
                // child counts line up with their own columns. Changing the report columns means
                // changing this count.
                lSumRow.Cells.Add(mBuilder.NewCell("", -1, Report.EntityTypeEnum.None, false, false, "", "", 0, ReportBuilder.HorizontalAlignment.Default));
                lSumRow.Cells.Add(mBuilder.NewCell("", -1, Report.EntityTypeEnum.None, false, false, "", "", 0, ReportBuilder.HorizontalAlignment.Default));
                lSumRow.Cells.Add(mBuilder.NewCell("", -1, Report.EntityTypeEnum.None, false, false, "", "", 0, ReportBuilder.HorizontalAlignment.Default));
                lSumRow.Cells.Add(mBuilder.NewCell("", -1, Report.EntityTypeEnum.None, false, false, "", "", 0, ReportBuilder.HorizontalAlignment.Default));
                lSumRow.Cells.Add(mBuilder.NewCell("", -1, Report.EntityTypeEnum.None, false, false, "", "", 0, ReportBuilder.HorizontalAlignment.Default));
                lSumRow.Cells.Add(mBuilder.NewCell("", -1, Report.EntityTypeEnum.None, false, false, "", "", 0, ReportBuilder.HorizontalAlignment.Default));
                lSumRow.Cells.Add(mBuilder.NewCell("", -1, Report.EntityTypeEnum.None, false, false, "", "", 0, ReportBuilder.HorizontalAlignment.Default));
                lSumRow.Cells.Add(mBuilder.NewCell("", -1, Report.EntityTypeEnum.None, false, false, "", "", 0, ReportBuilder.HorizontalAlignment.Default));
                lSumRow.Cells.Add(mBuilder.NewCell("", -1, Report.EntityTypeEnum.None, false, false, "", "", 0, ReportBuilder.HorizontalAlignment.Default));
                lSumRow.Cells.Add(mBuilder.NewCell("", -1, Report.EntityTypeEnum.None, false, false, "", "", 0, ReportBuilder.HorizontalAlignment.Default));
                lSumRow.Cells.Add(mBuilder.NewCell("", -1, Report.EntityTypeEnum.None, false, false, "", "", 0, ReportBuilder.HorizontalAlignment.Default));
                lSumRow.Cells.Add(mBuilder.NewCell("", -1, Report.EntityTypeEnum.None, false, false, "", "", 0, ReportBuilder.HorizontalAlignment.Default));
                lSumRow.Cells.Add(mBuilder.NewCell("", -1, Report.EntityTypeEnum.None, false, false, "", "", 0, ReportBuilder.HorizontalAlignment.Default));
                lSumRow.Cells.Add(mBuilder.NewCell("", -1, Report.EntityTypeEnum.None, false, false, "", "", 0, ReportBuilder.HorizontalAlignment.Default));
                lSumRow.Cells.Add(mBuilder.NewCell("", -1, Report.EntityTypeEnum.None, false, false, "", "", 0, ReportBuilder.HorizontalAlignment.Default));
                lSumRow.Cells.Add(mBuilder.NewCell("Total", -1, Report.EntityTypeEnum.None, false, false, "", "", 0, ReportBuilder.HorizontalAlignment.Default));
                // The adult and child sums sit under the Adult and Child columns and include
                // conference reservations. The blank cell after them sits under Rate/Package sold.
                lSumRow.Cells.Add(mBuilder.NewCell(TotalAdults.ToString("0"), -1, Report.EntityTypeEnum.None, false, false, "", "", 0, ReportBuilder.HorizontalAlignment.Default));
                lSumRow.Cells.Add(mBuilder.NewCell(TotalChildren.ToString("0"), -1, Report.EntityTypeEnum.None, false, false, "", "", 0, ReportBuilder.HorizontalAlignment.Default));
                lSumRow.Cells.Add(mBuilder.NewCell("", -1, Report.EntityTypeEnum.None, false, false, "", "", 0, ReportBuilder.HorizontalAlignment.Default));

                // The money sums follow the same display order and currency format as the data
                // rows, from the package total to commission.
                lSumRow.Cells.Add(mBuilder.NewCell(sumPackage.ToString(SdlCache.ActiveVenue.CurrencySymbol + " #,##0.00"), -1, Report.EntityTypeEnum.None, false, false, "", "", 0, ReportBuilder.HorizontalAlignment.Right));
                lSumRow.Cells.Add(mBuilder.NewCell(sumAccom.ToString(SdlCache.ActiveVenue.CurrencySymbol + " #,##0.00"), -1, Report.EntityTypeEnum.None, false, false, "", "", 0, ReportBuilder.HorizontalAlignment.Right));
                lSumRow.Cells.Add(mBuilder.NewCell(sumPackageExtras.ToString(SdlCache.ActiveVenue.CurrencySymbol + " #,##0.00"), -1, Report.EntityTypeEnum.None, false, false, "", "", 0, ReportBuilder.HorizontalAlignment.Right));
                lSumRow.Cells.Add(mBuilder.NewCell(sumConf.ToString(SdlCache.ActiveVenue.CurrencySymbol + " #,##0.00"), -1, Report.EntityTypeEnum.None, false, false, "", "", 0, ReportBuilder.HorizontalAlignment.Right));
                lSumRow.Cells.Add(mBuilder.NewCell(sumOtherCharges.ToString(SdlCache.ActiveVenue.CurrencySymbol + " #,##0.00"), -1, Report.EntityTypeEnum.None, false, false, "", "", 0, ReportBuilder.HorizontalAlignment.Right));
                lSumRow.Cells.Add(mBuilder.NewCell(sumLevies.ToString(SdlCache.ActiveVenue.CurrencySymbol + " #,##0.00"), -1, Report.EntityTypeEnum.None, false, false, "", "", 0, ReportBuilder.HorizontalAlignment.Right));
                lSumRow.Cells.Add(mBuilder.NewCell(sumPayments.ToString(SdlCache.ActiveVenue.CurrencySymbol + " #,##0.00"), -1, Report.EntityTypeEnum.None, false, false, "", "", 0, ReportBuilder.HorizontalAlignment.Right));
                lSumRow.Cells.Add(mBuilder.NewCell(sumExpenses.ToString(SdlCache.ActiveVenue.CurrencySymbol + " #,##0.00"), -1, Report.EntityTypeEnum.None, false, false, "", "", 0, ReportBuilder.HorizontalAlignment.Right));
                lSumRow.Cells.Add(mBuilder.NewCell(sumRefund.ToString(SdlCache.ActiveVenue.CurrencySymbol + " #,##0.00"), -1, Report.EntityTypeEnum.None, false, false, "", "", 0, ReportBuilder.HorizontalAlignment.Right));
                lSumRow.Cells.Add(mBuilder.NewCell(sumCommission.ToString(SdlCache.ActiveVenue.CurrencySymbol + " #,##0.00"), -1, Report.EntityTypeEnum.None, false, false, "", "", 0, ReportBuilder.HorizontalAlignment.Right));

                // Total and Nett Revenue are recomputed from the column sums with the same
                // formulas as each row. Because the formulas are plain additions, they equal the
                // sum of the rows' Total and Nett Revenue cells.
                lSumRow.Cells.Add(mBuilder.NewCell((sumAccom + sumConf + sumLevies + sumPayments + sumRefund + sumPackageExtras + sumCommission + sumExpenses + sumOtherCharges).ToString(SdlCache.ActiveVenue.CurrencySymbol + " #,##0.00"), -1, Report.EntityTypeEnum.None, false, false, "", "", 0, ReportBuilder.HorizontalAlignment.Right));
                lSumRow.Cells.Add(mBuilder.NewCell((sumAccom + sumConf + sumLevies + sumOtherCharges + sumExpenses + sumCommission + sumPackageExtras).ToString(SdlCache.ActiveVenue.CurrencySymbol + " #,##0.00"), -1, Report.EntityTypeEnum.None, false, false, "", "", 0, ReportBuilder.HorizontalAlignment.Right));//31
                
                // The night totals sum only non-conference bookings, matching the per-row cells.
                lSumRow.Cells.Add(mBuilder.NewCell(tempBeds.ToString(), -1, Report.EntityTypeEnum.None, false, false, "", "", 0, ReportBuilder.HorizontalAlignment.Center));//32
                // The totals row ends at Room Nights. It has no Username, Voucher or
                // optional-field cells.
                lSumRow.Cells.Add(mBuilder.NewCell(tempRooms.ToString(), -1, Report.EntityTypeEnum.None, false, false, "", "", 0, ReportBuilder.HorizontalAlignment.Center));//33


            }
            catch (Exception err)
            {
                // The original exception is kept as the inner exception, and its message is
                // reused.
                throw (new Exception(err.Message, err));
            }
            // The method reaches this return only when no exception occurred, and the totals row
            // is then the last entry in the list.
            return lRows;
        }


        /// <summary>
        /// Construct a static where string
        /// </summary>
        /// <param name="pVenueID"></param>
        /// <param name="pOrderBy"></param>
        /// <param name="pStartDate"></param>
        /// <param name="pEndDate"></param>
        /// <param name="mVoucher"></param>
        /// <param name="pResVoucherStruct"></param>
        /// <returns></returns>
        private string whereString(int pVenueID, string pOrderBy, DateTime pStartDate, DateTime pEndDate, string mVoucher, ResVoucherStruct pResVoucherStruct)
        {
            string mSQL;

            // DISTINCT applies to the whole select list, not only to the ReservationID in
            // parentheses, so a row is dropped only when every selected column matches another
            // row. The contact subqueries use the shared contacts table name from SdlCache. The
            // guest name is Lastname, a space and Firstname, and with SQL Server's default null
            // handling a NULL in either part makes the whole name NULL.
            mSQL = "SELECT DISTINCT(SdReservations.ReservationID),SdReservations.ProductID,SdReservations.GroupName," +
                "SdReservations.Other_AccountID,SdReservations.Agent_AccountID,SdReservations.IntTourOperatorID," +
                "SdReservations.DateCreated,SdReservations.DateArrival,SdReservations.DateDepart," +
                "(SELECT TOP 1 ( " + SdlCache.GetSharedTableName("SdContacts") + ".Lastname + ' ' + " +
                SdlCache.GetSharedTableName("SdContacts") + ".Firstname) FROM " +
                SdlCache.GetSharedTableName("SdContacts") + " (NOLOCK) WHERE " + SdlCache.GetSharedTableName("SdContacts") + ".ContactID = SdReservations.ContactID)," +
                "(SELECT TOP 1 " + SdlCache.GetSharedTableName("SdContacts") + ".TelNumberWork FROM " +
                SdlCache.GetSharedTableName("SdContacts") + " (NOLOCK) WHERE ((" + SdlCache.GetSharedTableName("SdContacts") + ".ContactID = SdReservations.ContactID) AND (SdReservations.Other_AccountID IS NULL)) OR ((" +
                SdlCache.GetSharedTableName("SdContacts") + ".ContactID = SdReservations.Account_ContactID) AND (SdReservations.Other_AccountID IS NOT NULL)))," +
                "(SELECT TOP 1 " + SdlCache.GetSharedTableName("SdContacts") + ".TelNumberCell FROM " +
                SdlCache.GetSharedTableName("SdContacts") + " (NOLOCK) WHERE ((" + SdlCache.GetSharedTableName("SdContacts") + ".ContactID = SdReservations.ContactID) AND (SdReservations.Other_AccountID IS NULL)) OR ((" +
                SdlCache.GetSharedTableName("SdContacts") + ".ContactID = SdReservations.Account_ContactID) AND (SdReservations.Other_AccountID IS NOT NULL)))," +
                "(SELECT TOP 1 " + SdlCache.GetSharedTableName("SdContacts") + ".EmailAddress FROM " +
                SdlCache.GetSharedTableName("SdContacts") + " (NOLOCK) WHERE ((" + SdlCache.GetSharedTableName("SdContacts") + ".ContactID = SdReservations.ContactID) AND (SdReservations.Other_AccountID IS NULL)) OR ((" +
                SdlCache.GetSharedTableName("SdContacts") + ".ContactID = SdReservations.Account_ContactID) AND (SdReservations.Other_AccountID IS NOT NULL)))," +
                "(SELECT TOP 1 " + SdlCache.GetSharedTableName("SdContacts") + ".EmailAddress FROM " +
                SdlCache.GetSharedTableName("SdContacts") + " (NOLOCK) WHERE (" + SdlCache.GetSharedTableName("SdContacts") + ".ContactID = SdReservations.ContactID))," +
                "SdReservations.Adults,(SdReservations.Child1 + SdReservations.Child2 + SdReservations.Child3),SdReservations.IsConference," +
                "(SELECT SdlRateNames.Name FROM SdlRateNames (NOLOCK) WHERE SdlRateNames.RateNameID = SdReservations.RateNameID AND SdReservations.RateNameID IS NOT NULL)";

            // Each amount subquery must stay in this order, because printReservationListData reads
            // the results by position as package, accommodation, conference, other charges,
            // payments, expenses, refunds, levies, commission and package extras. Every subquery
            // credits a transaction to its Conf_ReservationID when that is set, and to its own
            // ReservationID otherwise. Cancelled transactions, which have a Cancel_TransactionID,
            // are left out.
            mSQL = mSQL + ",((SELECT SUM(SdTransactions.Amount) " +
                " FROM SdTransactions AS SdTransactions (NOLOCK) INNER JOIN SdlProducts (NOLOCK) ON SdTransactions.ProductID = SdlProducts.ProductID INNER JOIN SdlProductTypes (NOLOCK) " +
            "ON SdlProducts.ProductTypeID = SdlProductTypes.ProductTypeID WHERE SdTransactions.VenueID = " + pVenueID.ToString() + " " +
            " AND SdTransactions.Package_RateNameID IS NOT NULL AND SdTransactions.Cancel_TransactionID IS NULL AND SdTransactions.ProductID IS NOT NULL " +
            " AND ((SdTransactions.Conf_ReservationID IS NULL AND SdTransactions.ReservationID = SdReservations.ReservationID) OR (SdTransactions.Conf_ReservationID IS NOT NULL AND SdTransactions.Conf_ReservationID = SdReservations.ReservationID)) " +
            " AND SdTransactions.VenueID = " + pVenueID.ToString() + "))";

            // The accommodation sum has no Package_RateNameID condition. Accommodation charged
            // inside a package is therefore counted here as well as in the package total.
            mSQL = mSQL + ",(SELECT SUM(SdTransactions.Amount) " +
                " FROM SdTransactions AS SdTransactions (NOLOCK) INNER JOIN SdlProducts (NOLOCK) ON SdTransactions.ProductID = SdlProducts.ProductID INNER JOIN SdlProductTypes (NOLOCK) " +
                "ON SdlProducts.ProductTypeID = SdlProductTypes.ProductTypeID WHERE SdTransactions.VenueID = " + pVenueID.ToString() + "  " +
                "AND SdTransactions.Cancel_TransactionID IS NULL AND SdTransactions.ProductID IS NOT NULL " +
                " AND ((SdTransactions.Conf_ReservationID IS NULL AND SdTransactions.ReservationID = SdReservations.ReservationID) OR (SdTransactions.Conf_ReservationID IS NOT NULL AND SdTransactions.Conf_ReservationID = SdReservations.ReservationID)) " +
                " AND SdTransactions.VenueID = " + pVenueID.ToString();
            // The product type code is written into the text as its integer value. Because of the
            // inner joins, a transaction whose product or product type has no matching row is not
            // counted.
            mSQL = mSQL + " AND SdlProductTypes.ProductTypeType = " + (int)SdlCache.ProductType_ProductTypeCode.Accommodation + ")";


            mSQL = mSQL + ",(SELECT SUM(SdTransactions.Amount) " +
                " FROM SdTransactions AS SdTransactions (NOLOCK) INNER JOIN SdlProducts (NOLOCK) ON SdTransactions.ProductID = SdlProducts.ProductID INNER JOIN SdlProductTypes (NOLOCK) " +
                "ON SdlProducts.ProductTypeID = SdlProductTypes.ProductTypeID WHERE SdTransactions.VenueID = " + pVenueID.ToString() + "  " +
                "AND SdTransactions.Cancel_TransactionID IS NULL AND SdTransactions.ProductID IS NOT NULL " +
                " AND ((SdTransactions.Conf_ReservationID IS NULL AND SdTransactions.ReservationID = SdReservations.ReservationID) OR (SdTransactions.Conf_ReservationID IS NOT NULL AND SdTransactions.Conf_ReservationID = SdReservations.ReservationID)) " +
                " AND SdTransactions.VenueID = " + pVenueID.ToString();
            // The conference sum works like the accommodation sum, matching on the conference
            // product type code and ignoring Package_RateNameID.
            mSQL = mSQL + " AND SdlProductTypes.ProductTypeType = " + (int)SdlCache.ProductType_ProductTypeCode.Conference + ")";

            // Other charges are non-package product transactions, with Package_RateNameID IS NULL,
            // of any type except accommodation and conference. A non-package accommodation or
            // conference sale therefore never lands here.
            mSQL = mSQL + ",(SELECT SUM(SdTransactions.Amount) " +
                " FROM SdTransactions AS SdTransactions (NOLOCK) INNER JOIN SdlProducts (NOLOCK) ON SdTransactions.ProductID = SdlProducts.ProductID INNER JOIN SdlProductTypes (NOLOCK) " +
                "ON SdlProducts.ProductTypeID = SdlProductTypes.ProductTypeID WHERE SdTransactions.VenueID = " + pVenueID.ToString() + "  " +
                "AND SdTransactions.Package_RateNameID IS NULL AND SdTransactions.Cancel_TransactionID IS NULL AND SdTransactions.ProductID IS NOT NULL " +
                " AND ((SdTransactions.Conf_ReservationID IS NULL AND SdTransactions.ReservationID = SdReservations.ReservationID) OR (SdTransactions.Conf_ReservationID IS NOT NULL AND SdTransactions.Conf_ReservationID = SdReservations.ReservationID)) " +
                " AND SdTransactions.VenueID = " + pVenueID.ToString();
            mSQL = mSQL + " AND (SdlProductTypes.ProductTypeType <> " + (int)SdlCache.ProductType_ProductTypeCode.Accommodation + " AND SdlProductTypes.ProductTypeType <> " + (int)SdlCache.ProductType_ProductTypeCode.Conference + "))";


            // Payments select transactions that carry a PaymentTypeID. Unlike the product sums,
            // they need no product join.
            mSQL = mSQL + ",(SELECT isnull(SUM(SdTransactions.Amount), 0)  " +
                " FROM SdTransactions AS SdTransactions (NOLOCK) WHERE SdTransactions.VenueID = " + pVenueID.ToString() + " " +
                " AND SdTransactions.Cancel_TransactionID IS NULL AND SdTransactions.PaymentTypeID IS NOT NULL AND " +
                " ((SdTransactions.Conf_ReservationID IS NULL AND SdTransactions.ReservationID = SdReservations.ReservationID) OR (SdTransactions.Conf_ReservationID IS NOT NULL AND SdTransactions.Conf_ReservationID = SdReservations.ReservationID)) AND SdTransactions.VenueID = " + pVenueID.ToString() + ")";


            // Debtor allocations for the reservation within the two date parameters are added to
            // the payment sum. isnull turns an empty payment sum into 0 first, so a reservation
            // without direct payments does not make the left side of this addition NULL.
            mSQL = mSQL + " + (" + SdhDebtor.GetDebtorAlloctionSQL(false, "@DateArrival", "@DateDepart", "SdReservations.ReservationID") + ")"; 

            // General expenses leave out commission, which has its own column, and the promotional
            // types, which have their own column.
            mSQL = mSQL + ",(SELECT SUM(SdTransactions.Amount) " +
                " FROM SdTransactions AS SdTransactions (NOLOCK) WHERE SdTransactions.VenueID = " + pVenueID.ToString() + " " +
                " AND SdTransactions.Cancel_TransactionID IS NULL AND SdTransactions.ExpenseTypeID IS NOT NULL AND SdTransactions.ExpenseTypeID <> " + (int)SdlCache.ExpensesType_ExpenseTypeID.Commission + " AND SdTransactions.ExpenseTypeID <>" + (int)SdlCache.ExpensesType_ExpenseTypeID.PromotionsDiscount + " AND SdTransactions.ExpenseTypeID <>" + (int)SdlCache.ExpensesType_ExpenseTypeID.Promotional_Accommodation + " AND " +
                " SdTransactions.ExpenseTypeID <>" + (int)SdlCache.ExpensesType_ExpenseTypeID.Promotional_Conferencing + " AND SdTransactions.ExpenseTypeID <>" + (int)SdlCache.ExpensesType_ExpenseTypeID.Promotional_FoodAndBeverage +
                " AND ((SdTransactions.Conf_ReservationID IS NULL AND SdTransactions.ReservationID = SdReservations.ReservationID) OR (SdTransactions.Conf_ReservationID IS NOT NULL AND SdTransactions.Conf_ReservationID = SdReservations.ReservationID)) AND SdTransactions.VenueID = " + pVenueID.ToString() + ")";

            // This column is shown under "Refunds". It sums only the promotional and
            // promotions-discount expense types that the previous expense column excludes, so no
            // expense is counted in both.
            mSQL = mSQL + ",(SELECT SUM(SdTransactions.Amount) " +
                " FROM SdTransactions AS SdTransactions (NOLOCK) WHERE SdTransactions.VenueID = " + pVenueID.ToString() + " " +
                " AND SdTransactions.Cancel_TransactionID IS NULL AND SdTransactions.ExpenseTypeID IS NOT NULL AND (SdTransactions.ExpenseTypeID = " + (int)SdlCache.ExpensesType_ExpenseTypeID.PromotionsDiscount + " OR " +
                " SdTransactions.ExpenseTypeID = " + (int)SdlCache.ExpensesType_ExpenseTypeID.Promotional_Accommodation + " OR SdTransactions.ExpenseTypeID = " + (int)SdlCache.ExpensesType_ExpenseTypeID.Promotional_Conferencing + " OR SdTransactions.ExpenseTypeID = " + (int)SdlCache.ExpensesType_ExpenseTypeID.Promotional_FoodAndBeverage + ") " +
                " AND " +
                " ((SdTransactions.Conf_ReservationID IS NULL AND SdTransactions.ReservationID = SdReservations.ReservationID) OR (SdTransactions.Conf_ReservationID IS NOT NULL AND SdTransactions.Conf_ReservationID = SdReservations.ReservationID)) AND SdTransactions.VenueID = " + pVenueID.ToString() + ")";


            // Levies are transactions that carry a LevyID. The product-based sums above do not
            // filter on LevyID.
            mSQL = mSQL + ",(SELECT SUM(SdTransactions.Amount) " +
                " FROM SdTransactions AS SdTransactions (NOLOCK) WHERE SdTransactions.VenueID = " + pVenueID.ToString() + " " +
                " AND SdTransactions.Cancel_TransactionID IS NULL AND SdTransactions.LevyID IS NOT NULL AND ((SdTransactions.Conf_ReservationID IS NULL AND SdTransactions.ReservationID = SdReservations.ReservationID) " +
                " OR (SdTransactions.Conf_ReservationID IS NOT NULL AND SdTransactions.Conf_ReservationID = SdReservations.ReservationID)) AND SdTransactions.VenueID = " + pVenueID.ToString() + ")";

            // Commission sums only the commission expense type, which the general expense column
            // leaves out.
            mSQL = mSQL + ",(SELECT SUM(SdTransactions.Amount) " +
                " FROM SdTransactions AS SdTransactions (NOLOCK) WHERE SdTransactions.VenueID = " + pVenueID.ToString() + " " +
                "  AND SdTransactions.Cancel_TransactionID IS NULL AND SdTransactions.ExpenseTypeID IS NOT NULL AND SdTransactions.ExpenseTypeID = " + (int)SdlCache.ExpensesType_ExpenseTypeID.Commission + " AND " +
                " ((SdTransactions.Conf_ReservationID IS NULL AND SdTransactions.ReservationID = SdReservations.ReservationID) OR (SdTransactions.Conf_ReservationID IS NOT NULL AND SdTransactions.Conf_ReservationID = SdReservations.ReservationID)) AND SdTransactions.VenueID = " + pVenueID.ToString() + ")";

            // Package extras are package transactions whose product type is neither accommodation
            // nor conference. They are a subset of the package total read first.
            mSQL = mSQL + ",((SELECT SUM(SdTransactions.Amount) " +
               " FROM SdTransactions AS SdTransactions (NOLOCK) INNER JOIN SdlProducts (NOLOCK) ON SdTransactions.ProductID = SdlProducts.ProductID INNER JOIN SdlProductTypes (NOLOCK) " +
            "ON SdlProducts.ProductTypeID = SdlProductTypes.ProductTypeID WHERE SdTransactions.VenueID = " + pVenueID.ToString() + " " +
            " AND SdTransactions.Package_RateNameID IS NOT NULL AND SdTransactions.Cancel_TransactionID IS NULL AND SdTransactions.ProductID IS NOT NULL " +
            " AND ((SdTransactions.Conf_ReservationID IS NULL AND SdTransactions.ReservationID = SdReservations.ReservationID) OR (SdTransactions.Conf_ReservationID IS NOT NULL AND SdTransactions.Conf_ReservationID = SdReservations.ReservationID)) AND (SdlProductTypes.ProductTypeType <> " + (int)SdlCache.ProductType_ProductTypeCode.Accommodation + " AND SdlProductTypes.ProductTypeType <> " + (int)SdlCache.ProductType_ProductTypeCode.Conference + ")" +
            " AND SdTransactions.VenueID = " + pVenueID.ToString() + "))";

            // The user name comes from SdUsers through the reservation's UserID and is NULL when
            // no user matches.
            mSQL = mSQL + ",(SELECT Username FROM SdUsers (NOLOCK) WHERE SdUsers.UserID = SdReservations.UserID)";
            // This subquery returns the reservation's own Voucher column, the last of the fixed
            // columns read by position.
            mSQL = mSQL + ",(SELECT SdReservations.Voucher)";



            // SQL Server requires ORDER BY items to appear in the select list when SELECT DISTINCT
            // is used, so any other sort column is added here. ReservationID is already the first
            // column, so it is skipped. Columns appended here follow the voucher column and are
            // not read by position.
            if (pOrderBy != "" && pOrderBy != "SdReservations.ReservationID")
                mSQL = mSQL + ", " + pOrderBy;

            // Only SdReservations is in the FROM clause, and all other values come from scalar
            // subqueries, so each matching reservation yields one row.
            mSQL = mSQL + " FROM SdReservations (NOLOCK)";


            // The date flags are tested in this order, so only the first set flag applies, and
            // both dates are inclusive. With Arrival, the reservation must arrive between the
            // dates. With ArrivalAndStayOver, any stay overlapping the period qualifies: it must
            // depart after the start and arrive on or before the end. For example, a stay from the
            // 1st to the 5th matches a 3rd–4th range. Departure and CaptureDate test the departure
            // date and the creation date.
            if (pResVoucherStruct.Arrival)
                mSQL = mSQL + " WHERE SdReservations.DateArrival>=@DateArrival AND SdReservations.DateArrival<=@DateDepart";
            else if (pResVoucherStruct.ArrivalAndStayOver)
                mSQL = mSQL + " WHERE SdReservations.DateDepart>@DateArrival AND SdReservations.DateArrival<=@DateDepart";
            else if (pResVoucherStruct.Departure)
                mSQL = mSQL + " WHERE SdReservations.DateDepart>=@DateArrival AND SdReservations.DateDepart<=@DateDepart";
            else if (pResVoucherStruct.CaptureDate)
                mSQL = mSQL + " WHERE SdReservations.DateCreated>=@DateArrival AND SdReservations.DateCreated<DATEADD(day, 1, @DateDepart)";


            // Only active reservations that are not no-shows, are not in temporary storage and
            // belong to this venue are kept.
            mSQL = mSQL + " AND SdReservations.IsActive=" + DatabaseHandler.SQLBoolean(true) + " AND SdReservations.NoShow=" + DatabaseHandler.SQLBoolean(false) +
                          " AND SdReservations.TempStorage=" + DatabaseHandler.SQLBoolean(false) + " AND SdReservations.VenueID=" + pVenueID;

            //exclude reservations with a status of NONE
            mSQL = mSQL + " AND SdReservations.ReservationStatusID <>" + (int)SdlCache.ReservationStatus.NONE;

            // The text contains a WHERE clause only when one of Arrival, ArrivalAndStayOver,
            // Departure or CaptureDate is set, and the AND conditions after it depend on that
            // clause. With CaptureDate the end bound is the start of the day after @DateDepart, so
            // a range ending on the 10th includes a reservation created at 18:00 on the 10th. The
            // returned text ends with AND conditions, ready for the clauses that
            // printReservationListData appends.
            return mSQL;
        }

        /// <summary>
        /// Create a string from the toggles set in the gui
        /// </summary>
        /// <param name="mTentative"></param>
        /// <param name="mInHouse"></param>
        /// <param name="mProvisional"></param>
        /// <param name="mActiveOut"></param>
        /// <param name="mConfirmed"></param>
        /// <param name="mCheckedOut"></param>
        /// <returns></returns>
        private string getStatusWhereString(Boolean mTentative, Boolean mInHouse, Boolean mProvisional, Boolean mActiveOut, Boolean mConfirmed, Boolean mCheckedOut)
        {
            // The result starts empty and gains one AND clause for each unticked status, plus the
            // fixed NONE exclusion. With every status ticked, it holds only that one clause.
            string lSql = "";

            // Each status left unticked adds an exclusion, so ticking every box keeps all statuses
            // except NONE. Tentative is a separate flag on the reservation rather than a status
            // ID. An unticked Tentative therefore drops tentative bookings of any status.
            if (!mProvisional)
            {
                // Each exclusion compares against the integer value of the
                // SdlCache.ReservationStatus member, written directly into the SQL text.
                lSql = lSql + " AND SdReservations.ReservationStatusID <> "+ (int)SdlCache.ReservationStatus.Provisional;
            }
            if (!mTentative)
            {
                // For example, with Tentative unticked and Confirmed ticked, a confirmed
                // reservation flagged as tentative is still left out.
                lSql = lSql + " AND (SdReservations.IsTentative = " + DatabaseHandler.SQLBoolean(false) + ")";
            }
            if (!mConfirmed)
            {
                lSql = lSql + " AND SdReservations.ReservationStatusID <> "+ (int)SdlCache.ReservationStatus.Confirmed;
            }
            if (!mInHouse)
            {
                lSql = lSql + " AND SdReservations.ReservationStatusID <> "+ (int)SdlCache.ReservationStatus.InHouse;
            }

            if (!mActiveOut)
            {
                lSql = lSql + " AND SdReservations.ReservationStatusID <> " + (int)SdlCache.ReservationStatus.ActiveOut;
            }

            if (!mCheckedOut)
            {
                lSql = lSql + " AND SdReservations.ReservationStatusID <> " + (int)SdlCache.ReservationStatus.CheckedOut;
            }

            // NONE is excluded here whatever the toggles are. whereString adds the same condition,
            // and repeating it does not change which rows match.
            lSql = lSql + " AND SdReservations.ReservationStatusID <> " + (int)SdlCache.ReservationStatus.NONE;

            return lSql;
        }







    }
}
