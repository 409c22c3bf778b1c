/*
 * Builds a tabular reservations report for the active venue, one row per matching reservation
 * followed by a totals row. ReservationByReasonReport first adds the fixed headers and any
 * optional headers the flags switch on, then calls ResReasonReport for the rows. ResReasonReport
 * joins whereString, which holds the select list, date mode, venue and reason filters and the
 * optional columns from getExtraFiledsSQLStr, with the status exclusions from getStatusWhereString
 * and an ORDER BY. It runs that one query with the start and end dates bound as parameters and
 * reads each result row by position. Headers, selected columns and the read order are matched only
 * by position, so all three must change together.
 */
using System;
using System.Collections.Generic;
using DatabaseHandlers;
using SBase;
using BelraBex;
using BelraBex.Structs;

namespace TorteBex.Reservations
{
    /// <summary>
    /// Builds the "Reservations by Reason" report: one row per reservation in the date range for
    /// the active venue, filtered by status and reason, then one totals row. The running totals in
    /// the m-prefixed fields are never reset, so they keep growing if one instance builds the
    /// report more than once.
    /// </summary>
    public class ReservationByReason
    {
        /// <summary>
        /// Created once in the constructor and shared by both public methods. Every section,
        /// column, row and cell of a report built by this object comes from this one builder.
        /// </summary>
        private ReportBuilder mBuilder;
        /// <summary>
        /// ResReasonReport adds its per-call sums into these fields after the row loop ends. A
        /// failure inside the loop therefore leaves them unchanged. The report cells are filled
        /// from local variables, so these fields do not change what is displayed.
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
        private decimal mTotalBeds = 0;
        private decimal mTotalRooms = 0;
        /// <summary>
        /// Adult and child counts are whole numbers. The per-row values come from Convert.ToInt16,
        /// so they are always within the Int16 range before being added here.
        /// </summary>
        private int mTotalAdults = 0;
        private int mTotalChildren = 0;

        /// <summary>
        /// Only the builder is set up here. The totals start at 0 through their field initializers,
        /// once per new instance.
        /// </summary>
        public ReservationByReason()
        {
            mBuilder = new ReportBuilder();
        }

        /// <summary>
        /// Entry point. The header columns added here must stay in the same order as the cells that
        /// ResReasonReport adds to each row. Fixed columns come first, then the optional columns in
        /// flag order. If a header is added or moved without the matching cell, every later value
        /// shifts under the wrong heading.
        /// </summary>
        public Report ReservationByReasonReport(DateTime pStartDate, DateTime pEndDate, bool mTentative, bool mInHouse, bool mProvisional, bool mActiveOut, bool mConfirmed, bool mCheckedOut, bool mArrival, bool mArrivalAndStayOver, bool mCaptureDate, bool mDeparture, bool mNationality, bool mBusSource, bool mCarReg, bool mBookedBy, bool mResText1, bool mResType, bool mResText2, bool mRemarks, bool mEta, bool mEtd, bool mProvince, bool mPayResp, bool mDiscount, bool mResStatus, int mResReason)
        {
            // The first string is the report title and the next three are explanatory lines. The
            // whole list goes to the Report constructor together with the title and the two dates.
            List<string> sLst = new List<string>();

            sLst.Add("Reservations by Reason");
            sLst.Add("This report selects all reservations that fall within the period selected and are related to reservations only.");
            sLst.Add("Both dates are inclusive. e.g. If you select the arrival date option it will select all reservations where the arrival date falls on or within the dates selected.");
            sLst.Add("The figures displayed reflect the totals of ALL transactions recorded on reservations selected.");

            // The dates given to Report are the same values that ResReasonReport later binds, date
            // part only, as the query's lower and upper bound parameters.
            Report report = new Report("Reservations by Reason", sLst, pStartDate, pEndDate);
            // A single section holds every column and every row. Its rows, including the totals
            // row, are added in one AddRange call before the section is attached to the report.
            Report.Section section = mBuilder.NewSection();

            // Fixed headers appear whatever the flags are. There are 34 of them, from Room Code to
            // Username, and they match the first 34 cells that ResReasonReport adds to each data
            // row, in the same order.
            section.Columns.Add(mBuilder.NewColumn("Room Code"));
            // The longer NewColumn overloads in this file vary only the trailing number (200, 150,
            // 100 or 0) and, for money and night columns, the horizontal alignment. The other
            // extra arguments are the same every time.
            section.Columns.Add(mBuilder.NewColumn("Room Description", true, false, "", "", 0, 0, 200));
            section.Columns.Add(mBuilder.NewColumn("Room Type", true, false, "", "", 0, 0, 200));
            // Conf/Group Name through Folio are filled straight from the first result positions,
            // not from lookups. They are the group name, the Other and Agent account IDs, the tour
            // operator ID, and then the reservation ID, each shown as read.
            section.Columns.Add(mBuilder.NewColumn("Conf/Group Name", true, false, "", "", 0, 0, 100));
            section.Columns.Add(mBuilder.NewColumn("Booked by", true, false, "", "", 0, 0, 150));
            section.Columns.Add(mBuilder.NewColumn("Payment Resp"));
            section.Columns.Add(mBuilder.NewColumn("Int. Tour Operator"));
            section.Columns.Add(mBuilder.NewColumn("Folio"));
            // Date Created, Arrival and Departure show the dates read at result positions 6 to 8,
            // formatted as day, month and four-digit year.
            section.Columns.Add(mBuilder.NewColumn("Date Created"));
            section.Columns.Add(mBuilder.NewColumn("Arrival"));
            section.Columns.Add(mBuilder.NewColumn("Departure"));
            // Guest, Work Phone, Cell and the two email columns are filled from the contact
            // subqueries at result positions 9 to 13, which come right after the three dates.
            section.Columns.Add(mBuilder.NewColumn("Guest", true, false, "", "", 0, 0, 200));
            section.Columns.Add(mBuilder.NewColumn("Work Phone", true, false, "", "", 0, 0, 150));
            section.Columns.Add(mBuilder.NewColumn("Cell", true, false, "", "", 0, 0, 150));
            section.Columns.Add(mBuilder.NewColumn("Booked By Email"));
            section.Columns.Add(mBuilder.NewColumn("Guest Email"));
            // Adult shows the raw adult count. Child is the sum of the three child columns, added
            // up in SQL before the value reaches the reader.
            section.Columns.Add(mBuilder.NewColumn("Adult"));
            section.Columns.Add(mBuilder.NewColumn("Child"));
            // Rate/Package sold shows the rate-name lookup at position 17. That lookup yields NULL
            // when the reservation has no RateNameID.
            section.Columns.Add(mBuilder.NewColumn("Rate/Package sold"));
            // Money columns are right aligned. Their order here must match the order of the
            // formatted cells in ResReasonReport, and that order is not the order of the money
            // subqueries in the select list.
            section.Columns.Add(mBuilder.NewColumn("Package Total(Excl. Levies)", true, false, "", "", 0, 0, 200, ReportBuilder.HorizontalAlignment.Right));
            section.Columns.Add(mBuilder.NewColumn("Accom", true, false, "", "", 0, 0, 200, ReportBuilder.HorizontalAlignment.Right));
            section.Columns.Add(mBuilder.NewColumn("Package Extras(Excl. Levies)", true, false, "", "", 0, 0, 200, ReportBuilder.HorizontalAlignment.Right));
            section.Columns.Add(mBuilder.NewColumn("Conference Room Charges", true, false, "", "", 0, 0, 200, ReportBuilder.HorizontalAlignment.Right));
            section.Columns.Add(mBuilder.NewColumn("Other Charges", true, false, "", "", 0, 0, 200, ReportBuilder.HorizontalAlignment.Right));
            section.Columns.Add(mBuilder.NewColumn("Levies", true, false, "", "", 0, 0, 200, ReportBuilder.HorizontalAlignment.Right));
            section.Columns.Add(mBuilder.NewColumn("Payments", true, false, "", "", 0, 0, 200, ReportBuilder.HorizontalAlignment.Right));
            section.Columns.Add(mBuilder.NewColumn("Expenses", true, false, "", "", 0, 0, 200, ReportBuilder.HorizontalAlignment.Right));
            section.Columns.Add(mBuilder.NewColumn("Refunds", true, false, "", "", 0, 0, 200, ReportBuilder.HorizontalAlignment.Right));
            section.Columns.Add(mBuilder.NewColumn("Commision", true, false, "", "", 0, 0, 200, ReportBuilder.HorizontalAlignment.Right));
            // Total and Nett Revenue are not selected from the database. ResReasonReport
            // calculates both in C# from the other money values of the same row.
            section.Columns.Add(mBuilder.NewColumn("Total", true, false, "", "", 0, 0, 200, ReportBuilder.HorizontalAlignment.Right));
            section.Columns.Add(mBuilder.NewColumn("Nett Revenue", true, false, "", "", 0, 0, 200, ReportBuilder.HorizontalAlignment.Right));
            // Night columns are centred. For conference reservations the matching cells are empty
            // strings, so the columns still line up.
            section.Columns.Add(mBuilder.NewColumn("Bed Nights", true, false, "", "", 0, 0, 0, ReportBuilder.HorizontalAlignment.Center));
            section.Columns.Add(mBuilder.NewColumn("Room Nights", true, false, "", "", 0, 0, 0, ReportBuilder.HorizontalAlignment.Center));
            // Username is the last fixed header. Its cell is read just before the reader skips the
            // Voucher and reason-ID positions.
            section.Columns.Add(mBuilder.NewColumn("Username"));

            // The optional headers follow the same order as getExtraFiledsSQLStr and the reading
            // loop: Nationality, Business Source, Province, Car Reg, Booked By, Payment Resp,
            // Text1, Text2, Type, Status, Remarks, Discount, ETA, ETD.
            if (mNationality)
            {
                // Nationality shows the country name of the reservation's contact, found through
                // the contact's CountryID.
                section.Columns.Add(mBuilder.NewColumn("Nationality"));
            }

            if (mBusSource)
            {
                // Business Source shows the referral name for the reservation's ReferalID. It is
                // blank when no referral is set.
                section.Columns.Add(mBuilder.NewColumn("Business Source", true, false, "", "", 0, 0, 150));
            }

            if (mProvince)
            {
                // Province/State shows the postal province of the reservation's contact.
                section.Columns.Add(mBuilder.NewColumn("Province/State"));
            }

            // One header covers both car registration columns in the query, because the reader
            // merges them into a single cell.
            if (mCarReg)
            {
                section.Columns.Add(mBuilder.NewColumn("Car Reg"));
            }

            if (mBookedBy)
            {
                // This title differs from the fixed "Booked by" only in letter case. This column
                // shows the name of the account in Other_AccountID, while the fixed column shows
                // the raw value read at position 3.
                section.Columns.Add(mBuilder.NewColumn("Booked By"));
            }

            if (mPayResp)
            {
                // This is the same title as the fixed Payment Resp column. The optional one shows
                // the name of the Agent account, while the fixed one shows the raw ID read at
                // position 4.
                section.Columns.Add(mBuilder.NewColumn("Payment Resp", true, false, "", "", 0, 0, 150));
            }

            if (mResText1)
            {
                // Reservation Text1 shows the market category name looked up by the reservation's
                // MarketCategoryID.
                section.Columns.Add(mBuilder.NewColumn("Reservation Text1", true, false, "", "", 0, 0, 150));
            }

            if (mResText2)
            {
                // Reservation Text2 shows the reservation's UserField1 value exactly as stored,
                // with no lookup.
                section.Columns.Add(mBuilder.NewColumn("Reservation Text2", true, false, "", "", 0, 0, 150));
            }

            if (mResType)
            {
                // Reservation Type and, further down, Reservation Status show description lookups
                // keyed on the reservation's type and status IDs.
                section.Columns.Add(mBuilder.NewColumn("Reservation Type", true, false, "", "", 0, 0, 150));
            }

            if (mResStatus)
            {
                section.Columns.Add(mBuilder.NewColumn("Reservation Status"));
            }

            if (mRemarks)
            {
                // Remarks is the reservation's own remarks column, read directly.
                section.Columns.Add(mBuilder.NewColumn("Remarks"));
            }

            if (mDiscount)
            {
                // Discount shows the summed DiscountOnFolio amount as a plain string, not
                // formatted with the currency pattern the money columns use.
                section.Columns.Add(mBuilder.NewColumn("Discount"));
            }

            if (mEta)
            {
                // ETA and ETD show a time value chosen per reservation by the CASE expressions in
                // getExtraFiledsSQLStr.
                section.Columns.Add(mBuilder.NewColumn("ETA"));
            }
            if (mEtd)
            {
                section.Columns.Add(mBuilder.NewColumn("ETD"));
            }

            // The rows, including the final totals row, come from a single query run.
            section.Rows.AddRange(ResReasonReport(pStartDate, pEndDate, mTentative, mInHouse, mProvisional, mActiveOut, mConfirmed, mCheckedOut, mArrival, mArrivalAndStayOver, mCaptureDate, mDeparture, mNationality, mBusSource, mCarReg, mBookedBy, mResText1, mResType, mResText2, mRemarks, mEta, mEtd, mProvince, mPayResp, mDiscount, mResStatus, mResReason));

            // The section is attached only after its rows are in place. If ResReasonReport throws,
            // the exception propagates from here and no report is returned.
            report.AddSection(section);

            return report;
        }

        /// <summary>
        /// Returns the SELECT-list fragments for the optional columns. Each fragment starts with a
        /// comma, so the result can be appended straight after the fixed columns. It returns an
        /// empty string when no flag is set. The order of the fragments is fixed, because the row
        /// reader consumes them by position.
        /// </summary>
        private string getExtraFiledsSQLStr(bool mNationality, bool mBusSource, bool mCarReg, bool mBookedBy, bool mResText1, bool mResType, bool mResText2, bool mRemarks, bool mEta, bool mEtd, bool mProvince, bool mPayResp, bool mDiscount, bool mResStatus)
        {
            // Each set flag appends one fragment, two for car registration, in a fixed order.
            // Example: with nationality and remarks set, the country lookup comes first and then
            // the remarks column, and the reader expects them at the first two positions after the
            // reason ID.
            var pSQL = "";

            //Extra selected fields
            if (mNationality)
            {
                // Nested lookup: reservation contact, then the contact's country, then the country
                // name. It yields NULL when the contact or the country is missing.
                pSQL += " , (SELECT " + SdlCache.GetSharedTableName(HC.T_SlCountries) + "." + HC.A_Name + " "
                + "FROM " + SdlCache.GetSharedTableName(HC.T_SlCountries) + " (NOLOCK) "
                + " WHERE " + SdlCache.GetSharedTableName(HC.T_SlCountries) + "." + HC.A_CountryID + " = (SELECT "
                + SdlCache.GetSharedTableName(HC.T_SdContacts) + "." + HC.A_CountryID + " "
                + "FROM " + SdlCache.GetSharedTableName(HC.T_SdContacts) + " (NOLOCK) "
                + "WHERE " + SdlCache.GetSharedTableName(HC.T_SdContacts) + "." + HC.A_ContactID + " = " + HC.T_SdReservations + "." + HC.A_ContactID
                + " and " + SdlCache.GetSharedTableName(HC.T_SdContacts) + "." + HC.A_ContactID + " IS NOT NULL)) ";
            }
            // The referral lookup is correlated on the reservation's ReferalID. When that ID is
            // NULL the subquery finds no row, so the column is NULL.
            if (mBusSource)
            {
                pSQL += " , (SELECT " + HC.T_SdlReferals + "." + HC.A_Name + " "
                + "FROM " + HC.T_SdlReferals + " (NOLOCK) "
                + "WHERE " + HC.T_SdlReferals + "." + HC.A_ReferalID + " = " + HC.T_SdReservations + "." + HC.A_ReferalID + " "
                + "AND " + HC.T_SdReservations + "." + HC.A_ReferalID + " IS NOT NULL) ";
            }
            if (mProvince)
            {
                // The LEN and IS NOT NULL tests make an empty province come back as NULL instead
                // of an empty string, because no contact row passes the filter.
                pSQL += " , (SELECT C." + HC.A_AddressPostalProv + " "
                + "FROM " + SdlCache.GetSharedTableName(HC.T_SdContacts) + " C (NOLOCK) "
                + "WHERE " + HC.T_SdReservations + "." + HC.A_ContactID + " = C." + HC.A_ContactID + " "
                + "AND LEN(C." + HC.A_AddressPostalProv + ") > 0 "
                + "AND C." + HC.A_AddressPostalProv + " IS NOT NULL)";
            }
            // Adds two columns, CarRegistration1 and CarRegistration2. The reader joins them into
            // one cell, so this option uses two positions in the row.
            if (mCarReg)
            {
                // Each registration is its own scalar subquery against the same contact row. Both
                // are NULL when the reservation has no ContactID or the contact does not exist.
                pSQL += " ,(Select CarRegistration1 " +
                        "FROM " + SdlCache.GetSharedTableName(HC.T_SdContacts) + " C (NOLOCK) " +
                        "WHERE C." + HC.A_ContactID + " = " + HC.T_SdReservations + "." + HC.A_ContactID + " " +
                        "AND " + HC.T_SdReservations + "." + HC.A_ContactID + " IS NOT NULL) ";
                pSQL += " ,(Select CarRegistration2 " +
                        "FROM " + SdlCache.GetSharedTableName(HC.T_SdContacts) + " C (NOLOCK) " +
                        "WHERE C." + HC.A_ContactID + " = " + HC.T_SdReservations + "." + HC.A_ContactID + " " +
                        "AND " + HC.T_SdReservations + "." + HC.A_ContactID + " IS NOT NULL) ";
            }
            // Booked-by is the name of the account in Other_AccountID. The lookup returns NULL
            // when no account is set.
            if (mBookedBy)
            {
                // This lookup has no IS NOT NULL guard. A NULL Other_AccountID matches no account
                // row, which gives the same NULL result as the guarded lookups.
                pSQL += " ,(SELECT " + SdlCache.GetSharedTableName(HC.T_SdAccounts) + "." + HC.A_Name + " " +
                        "FROM " + SdlCache.GetSharedTableName(HC.T_SdAccounts) + " (NOLOCK) " +
                        "WHERE " + SdlCache.GetSharedTableName(HC.T_SdAccounts) + "." + HC.A_AccountID + " = " + HC.T_SdReservations + "." + HC.A_Other_AccountID + ") ";
            }
            // Payment responsibility is the name of the account in Agent_AccountID.
            if (mPayResp)
            {
                // Like the booked-by lookup, this is a scalar subquery. If more than one account
                // row matched a single reservation, SQL Server would stop the whole query with an
                // error.
                pSQL += " , (SELECT " + SdlCache.GetSharedTableName(HC.T_SdAccounts) + "." + HC.A_Name + " "
                + "FROM " + SdlCache.GetSharedTableName(HC.T_SdAccounts) + " (NOLOCK) "
                + "WHERE " + SdlCache.GetSharedTableName(HC.T_SdAccounts) + "." + HC.A_AccountID + " = " + HC.T_SdReservations + "." + HC.A_Agent_AccountID + ")";
            }
            if (mResText1)
            {
                // The market category name is the value shown under Reservation Text1. It is NULL
                // when the reservation has no MarketCategoryID.
                pSQL += " ," + "(SELECT " + SdlCache.GetSharedTableName(HC.T_SdlMarketCategories) + "." + HC.A_Name + " " +
                        "FROM " + SdlCache.GetSharedTableName(HC.T_SdlMarketCategories) + " (NOLOCK) " +
                        "WHERE " + SdlCache.GetSharedTableName(HC.T_SdlMarketCategories) + "." + HC.A_MarketCategoryID + " = " + HC.T_SdReservations + "." + HC.A_MarketCategoryID + " " +
                        "AND " + HC.T_SdReservations + "." + HC.A_MarketCategoryID + " IS NOT NULL)";
            }
            if (mResText2)
            {
                // Selected directly from the reservation row with no lookup, so its position is
                // taken even when the value is NULL.
                pSQL += " ," + HC.T_SdReservations + "." + HC.A_UserField1;
            }
            if (mResType)
            {
                // The type description is matched on ReservationTypeID. It is NULL when the
                // reservation has no type.
                pSQL += " , (SELECT " + HC.T_SdlReservationTypes + "." + HC.A_Description + " "
                + "FROM " + HC.T_SdlReservationTypes + " (NOLOCK) "
                + "WHERE " + HC.T_SdlReservationTypes + "." + HC.A_ReservationTypeID + " = " + HC.T_SdReservations + "." + HC.A_ReservationTypeID + " "
                + "AND " + HC.T_SdReservations + "." + HC.A_ReservationTypeID + " IS NOT NULL) ";
            }
            if (mResStatus)
            {
                // The status description is matched on ReservationStatusID, the same ID that
                // getStatusWhereString filters on.
                pSQL += " , (SELECT " + HC.T_SdlReservationStatuses + "." + HC.A_Description + " "
                + "FROM " + HC.T_SdlReservationStatuses + " (NOLOCK) "
                + "WHERE " + HC.T_SdlReservationStatuses + "." + HC.A_ReservationStatusID + " = " + HC.T_SdReservations + "." + HC.A_ReservationStatusID + " "
                + "AND " + HC.T_SdReservations + "." + HC.A_ReservationStatusID + " IS NOT NULL ) ";
            }
            if (mRemarks)
            {
                // Remarks is selected directly from the reservation row.
                pSQL += " , " + HC.T_SdReservations + "." + HC.A_Remarks;
            }
            // The discount sum is matched on ReservationID alone. The only other condition is the
            // DiscountOnFolio expense type.
            if (mDiscount)
            {
                // Sums only the DiscountOnFolio expense transactions. The result is NULL when
                // there are none.
                pSQL += " , (SELECT SUM (" + HC.T_SdTransactions + "." + HC.A_Amount + ") "
                + "FROM " + HC.T_SdTransactions + " (NOLOCK) "
                + "WHERE " + HC.T_SdTransactions + "." + HC.A_ExpenseTypeID + " = " + ((int)DiscountExpense.DiscountOnFolio)
                + " AND " + HC.T_SdTransactions + "." + HC.A_ReservationID + " = " + HC.T_SdReservations + "." + HC.A_ReservationID + ")";
            }
            if (mEta)
            {
                // A 24-hour reservation uses ETA. Any other reservation falls back to StartTime.
                // ETD works the same way with EndTime.
                pSQL += " , CASE WHEN " + HC.A_Is24Hours + "=" + DatabaseHandler.SQLBoolean(true) + " THEN " + HC.A_ETA + " ELSE " + HC.A_StartTime + " END";
            }
            if (mEtd)
            {
                // Example: a 24-hour reservation shows its ETD value, and any other reservation
                // shows its EndTime.
                pSQL += " , CASE WHEN " + HC.A_Is24Hours + "=" + DatabaseHandler.SQLBoolean(true) + " THEN " + HC.A_ETD + " ELSE " + HC.A_EndTime + " END";
            }

            // The reader's optional section is guarded by the same fourteen flags. When this
            // string is empty, it reads nothing past the reason-ID position.
            return pSQL;
        }

        /// <summary>
        /// Builds the status filter. Each unchecked status adds an exclusion, and every clause
        /// begins with AND, so this text must be appended after a WHERE clause. Tentative is a
        /// separate flag column, not a status ID, so it combines with any status.
        /// </summary>
        private string getStatusWhereString(bool mTentative, bool mInHouse, bool mProvisional, bool mActiveOut, bool mConfirmed, bool mCheckedOut)
        {
            // Every clause below begins with " AND ", so the result can be appended as is after
            // the last clause that whereString writes.
            var pSQL = "";

            // Checking a box keeps that status. Leaving it unchecked excludes it.
            if (!mProvisional)
            {
                // exclude provisional reservations
                pSQL += " AND " + HC.T_SdReservations + "." + HC.A_ReservationStatusID + " <> " + (int)SdReservationStatus.Provisional;
            }
            // When the box is unchecked, only rows whose IsTentative is false are kept. This
            // applies to every status ID, so a tentative confirmed reservation is dropped as well.
            if (!mTentative)
            {
                // exclude tentative reservations
                pSQL += " AND (" + HC.T_SdReservations + "." + HC.A_IsTentative + " = " + DatabaseHandler.SQLBoolean(false) + ")";
            }
            // Example: with only Confirmed and In-house checked, the text excludes the
            // Provisional, Active out, Checked out and Quote status IDs, and it also excludes
            // tentative reservations.
            if (!mConfirmed)
            {
                // exclude confirmed reservations
                pSQL += " AND " + HC.T_SdReservations + "." + HC.A_ReservationStatusID + " <> " + (int)SdReservationStatus.Confirmed;
            }
            if (!mInHouse)
            {
                // exclude inhouse reservations
                pSQL += " AND " + HC.T_SdReservations + "." + HC.A_ReservationStatusID + " <> " + (int)SdReservationStatus.Inhouse;
            }
            if (!mActiveOut)
            {
                //exclude active out reservations
                pSQL += " AND " + HC.T_SdReservations + "." + HC.A_ReservationStatusID + " <> " + (int)SdReservationStatus.ActiveOut;
            }
            // With all six boxes checked, the only exclusion left is the quote clause below.
            if (!mCheckedOut)
            {
                // exclude checked out reservations
                pSQL += " AND " + HC.T_SdReservations + "." + HC.A_ReservationStatusID + " <> " + (int)SdReservationStatus.CheckedOut;
            }

            // exclude quotes
            pSQL += " AND " + HC.T_SdReservations + "." + HC.A_ReservationStatusID + " <> " + (int)SdReservationStatus.Quote;

            // Quotes are always excluded, whatever flags are set.
            return pSQL;
        }

        /// <summary>
        /// Builds the SELECT list, the FROM clause, and the date, active, no-show,
        /// temporary-storage, venue and reason conditions. The status clauses and ORDER BY are
        /// appended by ResReasonReport. The dates arrive as the two parameters it binds. pVenueID
        /// is written into the text directly, both in the outer WHERE and inside every money
        /// subquery. DISTINCT applies to the whole selected row. The parentheses around the first
        /// column do not limit it.
        /// </summary>
        private string whereString(int pVenueID, bool mArrival, bool mArrivalAndStayOver, bool mCaptureDate, bool mDeparture, bool mNationality, bool mBusSource, bool mCarReg, bool mBookedBy, bool mResText1, bool mResType, bool mResText2, bool mRemarks, bool mEta, bool mEtd, bool mProvince, bool mPayResp, bool mDiscount, bool mResStatus, int mResReason)
        {
            // The fixed columns are read by position in ResReasonReport. Adding, removing or
            // reordering any of them here shifts every later index there.
            string pSQL = "SELECT DISTINCT(" + HC.T_SdReservations + "." + HC.A_ReservationID + ")," + HC.T_SdReservations + "." + HC.A_ProductID + "," + HC.T_SdReservations + "." + HC.A_GroupName + "," + HC.T_SdReservations + "." + HC.A_Other_AccountID + "," + HC.T_SdReservations + "." + HC.A_Agent_AccountID + "," + HC.T_SdReservations + "." + HC.A_IntTourOperatorID + ","
                + HC.T_SdReservations + "." + HC.A_DateCreated + "," + HC.T_SdReservations + "." + HC.A_DateArrival + ","
                + HC.T_SdReservations + "." + HC.A_DateDepart + ","
                + "(SELECT TOP 1 (" + SdlCache.GetSharedTableName(HC.T_SdContacts) + "." + HC.A_Lastname + " + ' ' + " + SdlCache.GetSharedTableName(HC.T_SdContacts) + "." + HC.A_Firstname + ") "
                + "FROM " + SdlCache.GetSharedTableName(HC.T_SdContacts) + " (NOLOCK) "
                + "WHERE " + SdlCache.GetSharedTableName(HC.T_SdContacts) + "." + HC.A_ContactID + " = " + HC.T_SdReservations + "." + HC.A_ContactID + "),"
                + "(SELECT TOP 1 " + SdlCache.GetSharedTableName(HC.T_SdContacts) + "." + HC.A_TelNumberWork + " "
                + "FROM " + SdlCache.GetSharedTableName(HC.T_SdContacts) + " (NOLOCK) "
                + "WHERE ((" + SdlCache.GetSharedTableName(HC.T_SdContacts) + "." + HC.A_ContactID + " = " + HC.T_SdReservations + "." + HC.A_ContactID + " AND " + HC.T_SdReservations + "." + HC.A_Other_AccountID + " IS NULL) "
                + "OR ((" + SdlCache.GetSharedTableName(HC.T_SdContacts) + "." + HC.A_ContactID + " = " + HC.T_SdReservations + "." + HC.A_Account_ContactID + ") AND " + HC.T_SdReservations + "." + HC.A_Other_AccountID + " IS NOT NULL)) ),"
                + "(SELECT TOP 1 " + SdlCache.GetSharedTableName(HC.T_SdContacts) + "." + HC.A_TelNumberCell + " "
                + "FROM " + SdlCache.GetSharedTableName(HC.T_SdContacts) + " (NOLOCK) "
                + "WHERE ((" + SdlCache.GetSharedTableName(HC.T_SdContacts) + "." + HC.A_ContactID + " = " + HC.T_SdReservations + "." + HC.A_ContactID + " AND " + HC.T_SdReservations + "." + HC.A_Other_AccountID + " IS NULL) "
                + "OR ((" + SdlCache.GetSharedTableName(HC.T_SdContacts) + "." + HC.A_ContactID + " = " + HC.T_SdReservations + "." + HC.A_Account_ContactID + ") AND " + HC.T_SdReservations + "." + HC.A_Other_AccountID + " IS NOT NULL)) ),"

                + "(SELECT TOP 1 " + SdlCache.GetSharedTableName(HC.T_SdContacts) + "." + HC.A_EmailAddress + " "
                + "FROM " + SdlCache.GetSharedTableName(HC.T_SdContacts) + " (NOLOCK) "
                + "WHERE ((" + SdlCache.GetSharedTableName(HC.T_SdContacts) + "." + HC.A_ContactID + " = " + HC.T_SdReservations + "." + HC.A_ContactID + " AND " + HC.T_SdReservations + "." + HC.A_Other_AccountID + " IS NULL) "
                + "OR ((" + SdlCache.GetSharedTableName(HC.T_SdContacts) + "." + HC.A_ContactID + " = " + HC.T_SdReservations + "." + HC.A_Account_ContactID + ") AND " + HC.T_SdReservations + "." + HC.A_Other_AccountID + " IS NOT NULL)) ),"
                + "(SELECT TOP 1 " + SdlCache.GetSharedTableName(HC.T_SdContacts) + "." + HC.A_EmailAddress + " "
                + "FROM " + SdlCache.GetSharedTableName(HC.T_SdContacts) + " (NOLOCK) "
                + "WHERE (" + SdlCache.GetSharedTableName(HC.T_SdContacts) + "." + HC.A_ContactID + " = " + HC.T_SdReservations + "." + HC.A_ContactID + ")),"
                + HC.T_SdReservations + "." + HC.A_Adults + ","
                + "(" + HC.T_SdReservations + "." + HC.A_Child1 + " + " + HC.T_SdReservations + "." + HC.A_Child2 + " + " + HC.T_SdReservations + "." + HC.A_Child3 + "),"
                + HC.T_SdReservations + "." + HC.A_IsConference + ","
                + "(SELECT " + HC.T_SdlRateNames + "." + HC.A_Name + " "
                + "FROM " + HC.T_SdlRateNames + " (NOLOCK) "
                + "WHERE " + HC.T_SdlRateNames + "." + HC.A_RateNameID + " = " + HC.T_SdReservations + "." + HC.A_RateNameID + " "
                + "AND " + HC.T_SdReservations + "." + HC.A_RateNameID + " IS NOT NULL)";

            // Package charges are product transactions that carry a Package_RateNameID. Every
            // money subquery follows the same rules. Cancelled transactions are skipped, meaning
            // those with a non-null Cancel_TransactionID. A transaction with a Conf_ReservationID
            // counts toward that reservation instead of its own ReservationID, which rolls
            // conference sub-bookings up into the conference reservation.
            pSQL += ",((SELECT SUM(" + HC.T_SdTransactions + "." + HC.A_Amount + ") " +
                        "FROM " + HC.T_SdTransactions + " AS " + HC.T_SdTransactions + " (NOLOCK) " +
                        "INNER JOIN " + HC.T_SdlProducts + " (NOLOCK) ON " + HC.T_SdTransactions + "." + HC.A_ProductID + "=" + HC.T_SdlProducts + "." + HC.A_ProductID + " " +
                        "INNER JOIN " + HC.T_SdlProductTypes + " (NOLOCK) ON " + HC.T_SdlProducts + "." + HC.A_ProductTypeID + "=" + HC.T_SdlProductTypes + "." + HC.A_ProductTypeID + " " +
                        "WHERE " + HC.T_SdTransactions + "." + HC.A_VenueID + " = " + pVenueID + " AND " + HC.T_SdTransactions + "." + HC.A_Package_RateNameID + " IS NOT NULL " +
                        "AND " + HC.T_SdTransactions + "." + HC.A_Cancel_TransactionID + " IS NULL " +
                        "AND " + HC.T_SdTransactions + "." + HC.A_ProductID + " IS NOT NULL " +
                        "AND ((" + HC.T_SdTransactions + "." + HC.A_Conf_ReservationID + " IS NULL AND " + HC.T_SdTransactions + "." + HC.A_ReservationID + " = " + HC.T_SdReservations + "." + HC.A_ReservationID + ") " +
                        "OR (" + HC.T_SdTransactions + "." + HC.A_Conf_ReservationID + " IS NOT NULL AND " + HC.T_SdTransactions + "." + HC.A_Conf_ReservationID + " = " + HC.T_SdReservations + "." + HC.A_ReservationID + ")) " +
                        "AND " + HC.T_SdTransactions + "." + HC.A_VenueID + " = " + pVenueID + ")) ";
            // Any product transaction of the Accommodation product type, whether or not it is part
            // of a package.
            pSQL += ",(SELECT SUM(" + HC.T_SdTransactions + "." + HC.A_Amount + ") " +
                        "FROM " + HC.T_SdTransactions + " AS " + HC.T_SdTransactions + " (NOLOCK) " +
                        "INNER JOIN " + HC.T_SdlProducts + " (NOLOCK) ON " + HC.T_SdTransactions + "." + HC.A_ProductID + "=" + HC.T_SdlProducts + "." + HC.A_ProductID + " " +
                        "INNER JOIN " + HC.T_SdlProductTypes + " (NOLOCK) ON " + HC.T_SdlProducts + "." + HC.A_ProductTypeID + "=" + HC.T_SdlProductTypes + "." + HC.A_ProductTypeID + " " +
                        "WHERE " + HC.T_SdTransactions + "." + HC.A_VenueID + " = " + pVenueID + " " +
                        "AND " + HC.T_SdTransactions + "." + HC.A_Cancel_TransactionID + " IS NULL " +
                        "AND " + HC.T_SdTransactions + "." + HC.A_ProductID + " IS NOT NULL " +
                        "AND ((" + HC.T_SdTransactions + "." + HC.A_Conf_ReservationID + " IS NULL AND " + HC.T_SdTransactions + "." + HC.A_ReservationID + " = " + HC.T_SdReservations + "." + HC.A_ReservationID + ") " +
                        "OR (" + HC.T_SdTransactions + "." + HC.A_Conf_ReservationID + " IS NOT NULL AND " + HC.T_SdTransactions + "." + HC.A_Conf_ReservationID + " = " + HC.T_SdReservations + "." + HC.A_ReservationID + ")) " +
                        "AND " + HC.T_SdTransactions + "." + HC.A_VenueID + " = " + pVenueID;
            // Closes the accommodation sum at select position 19. This product-type test is the
            // only thing that separates it from the package and other-charges sums, so a packaged
            // accommodation transaction is counted here and in the package total.
            pSQL += " AND " + HC.T_SdlProductTypes + "." + HC.A_ProductTypeType + "=" + (int)ProductType.Accommodation + ")";
            // Any product transaction of the Miscellaneous product type.
            pSQL += ",(SELECT SUM(" + HC.T_SdTransactions + "." + HC.A_Amount + ") " +
                        "FROM " + HC.T_SdTransactions + " AS " + HC.T_SdTransactions + " (NOLOCK) " +
                        "INNER JOIN " + HC.T_SdlProducts + " (NOLOCK) ON " + HC.T_SdTransactions + "." + HC.A_ProductID + "=" + HC.T_SdlProducts + "." + HC.A_ProductID + " " +
                        "INNER JOIN " + HC.T_SdlProductTypes + " (NOLOCK) ON " + HC.T_SdlProducts + "." + HC.A_ProductTypeID + "=" + HC.T_SdlProductTypes + "." + HC.A_ProductTypeID + " " +
                        "WHERE " + HC.T_SdTransactions + "." + HC.A_VenueID + " = " + pVenueID + " " +
                        "AND " + HC.T_SdTransactions + "." + HC.A_Cancel_TransactionID + " IS NULL " +
                        "AND " + HC.T_SdTransactions + "." + HC.A_ProductID + " IS NOT NULL " +
                        "AND ((" + HC.T_SdTransactions + "." + HC.A_Conf_ReservationID + " IS NULL AND " + HC.T_SdTransactions + "." + HC.A_ReservationID + " = " + HC.T_SdReservations + "." + HC.A_ReservationID + ") " +
                        "OR (" + HC.T_SdTransactions + "." + HC.A_Conf_ReservationID + " IS NOT NULL AND " + HC.T_SdTransactions + "." + HC.A_Conf_ReservationID + " = " + HC.T_SdReservations + "." + HC.A_ReservationID + ")) " +
                        "AND " + HC.T_SdTransactions + "." + HC.A_VenueID + " = " + pVenueID;
            // The Miscellaneous sum sits at select position 20, which the reader stores in
            // confCharges.
            pSQL += " AND " + HC.T_SdlProductTypes + "." + HC.A_ProductTypeType + "=" + (int)ProductType.Miscellaneous + ")";
            // Non-package product transactions whose product type is neither Accommodation nor
            // Miscellaneous.
            pSQL += ",(SELECT SUM(" + HC.T_SdTransactions + "." + HC.A_Amount + ") " +
                        "FROM " + HC.T_SdTransactions + " AS " + HC.T_SdTransactions + " (NOLOCK) " +
                        "INNER JOIN " + HC.T_SdlProducts + " (NOLOCK) ON " + HC.T_SdTransactions + "." + HC.A_ProductID + "=" + HC.T_SdlProducts + "." + HC.A_ProductID + " " +
                        "INNER JOIN " + HC.T_SdlProductTypes + " (NOLOCK) ON " + HC.T_SdlProducts + "." + HC.A_ProductTypeID + "=" + HC.T_SdlProductTypes + "." + HC.A_ProductTypeID + " " +
                        "WHERE " + HC.T_SdTransactions + "." + HC.A_VenueID + " = " + pVenueID + " AND " + HC.T_SdTransactions + "." + HC.A_Package_RateNameID + " IS NULL " +
                        "AND " + HC.T_SdTransactions + "." + HC.A_Cancel_TransactionID + " IS NULL " +
                        "AND " + HC.T_SdTransactions + "." + HC.A_ProductID + " IS NOT NULL " +
                        "AND ((" + HC.T_SdTransactions + "." + HC.A_Conf_ReservationID + " IS NULL AND " + HC.T_SdTransactions + "." + HC.A_ReservationID + " = " + HC.T_SdReservations + "." + HC.A_ReservationID + ") " +
                        "OR (" + HC.T_SdTransactions + "." + HC.A_Conf_ReservationID + " IS NOT NULL AND " + HC.T_SdTransactions + "." + HC.A_Conf_ReservationID + " = " + HC.T_SdReservations + "." + HC.A_ReservationID + ")) " +
                        "AND " + HC.T_SdTransactions + "." + HC.A_VenueID + " = " + pVenueID;
            // Together with the Package_RateNameID IS NULL test, this closes the other-charges sum
            // at position 21. A product transaction with a package rate is never included here.
            pSQL += " AND (" + HC.T_SdlProductTypes + "." + HC.A_ProductTypeType + "<>" + (int)ProductType.Accommodation + "" +
                        " AND " + HC.T_SdlProductTypes + "." + HC.A_ProductTypeType + "<>" + (int)ProductType.Miscellaneous + "))";
            // ISNULL turns "no payment transactions" into 0, so the debtor-allocation amount added
            // on the next line is not lost to a NULL sum.
            pSQL += ",(SELECT isnull(SUM(" + HC.T_SdTransactions + "." + HC.A_Amount + "), 0) " +
                        "FROM " + HC.T_SdTransactions + " AS " + HC.T_SdTransactions + " (NOLOCK) " +
                        "WHERE " + HC.T_SdTransactions + "." + HC.A_VenueID + " = " + pVenueID +
                        " AND " + HC.T_SdTransactions + "." + HC.A_Cancel_TransactionID + " IS NULL " +
                        "AND " + HC.T_SdTransactions + "." + HC.A_PaymentTypeID + " IS NOT NULL " +
                        "AND ((" + HC.T_SdTransactions + "." + HC.A_Conf_ReservationID + " IS NULL AND " + HC.T_SdTransactions + "." + HC.A_ReservationID + " = " + HC.T_SdReservations + "." + HC.A_ReservationID + ") " +
                        "OR (" + HC.T_SdTransactions + "." + HC.A_Conf_ReservationID + " IS NOT NULL AND " + HC.T_SdTransactions + "." + HC.A_Conf_ReservationID + " = " + HC.T_SdReservations + "." + HC.A_ReservationID + ")) " +
                        "AND " + HC.T_SdTransactions + "." + HC.A_VenueID + " = " + pVenueID + ")";
            // Adds the debtor allocations for this reservation between the same start and end
            // parameters to the payments figure.
            pSQL += " + (" + SdhDebtor.GetDebtorAlloctionSQL(false, "@" + HC.A_DateArrival, "@" + HC.A_DateDepart, HC.T_SdReservations + "." + HC.A_ReservationID) + ")";
            // Expenses are every expense type except refunds, commission, conference room revenue,
            // event accommodation revenue and event revenue. Those types are summed in the next
            // subquery or in the refund subquery.
            pSQL += ",(SELECT SUM(" + HC.T_SdTransactions + "." + HC.A_Amount + ") " +
                        "FROM " + HC.T_SdTransactions + " AS " + HC.T_SdTransactions + " (NOLOCK) " +
                        "WHERE " + HC.T_SdTransactions + "." + HC.A_VenueID + " = " + pVenueID + " " +
                        "AND " + HC.T_SdTransactions + "." + HC.A_Cancel_TransactionID + " IS NULL " +
                        "AND " + HC.T_SdTransactions + "." + HC.A_ExpenseTypeID + " IS NOT NULL " +
                        "AND " + HC.T_SdTransactions + "." + HC.A_ExpenseTypeID + " <> " + ((int)ExpenseType.Refund) + " " +
                        "AND " + HC.T_SdTransactions + "." + HC.A_ExpenseTypeID + " <>" + ((int)ExpenseType.CommissionExpense) + " " +
                        "AND " + HC.T_SdTransactions + "." + HC.A_ExpenseTypeID + " <>" + ((int)ExpenseType.ConferenceRoomRevenue) + " " +
                        "AND " + HC.T_SdTransactions + "." + HC.A_ExpenseTypeID + " <>" + ((int)ExpenseType.EventAccomRevenue) + " " +
                        "AND " + HC.T_SdTransactions + "." + HC.A_ExpenseTypeID + " <>" + ((int)ExpenseType.EventRevenue) + " " +
                        "AND ((" + HC.T_SdTransactions + "." + HC.A_Conf_ReservationID + " IS NULL AND " + HC.T_SdTransactions + "." + HC.A_ReservationID + " = " + HC.T_SdReservations + "." + HC.A_ReservationID + ") " +
                        "OR (" + HC.T_SdTransactions + "." + HC.A_Conf_ReservationID + " IS NOT NULL AND " + HC.T_SdTransactions + "." + HC.A_Conf_ReservationID + " = " + HC.T_SdReservations + "." + HC.A_ReservationID + ")) " +
                        "AND " + HC.T_SdTransactions + "." + HC.A_VenueID + " = " + pVenueID + ")";
            // This sum covers commission and the three revenue expense types together.
            pSQL += ",(SELECT SUM(" + HC.T_SdTransactions + "." + HC.A_Amount + ") " +
                        "FROM " + HC.T_SdTransactions + " AS " + HC.T_SdTransactions + " (NOLOCK) " +
                        "WHERE " + HC.T_SdTransactions + "." + HC.A_VenueID + " = " + pVenueID + " " +
                        "AND " + HC.T_SdTransactions + "." + HC.A_Cancel_TransactionID + " IS NULL " +
                        "AND " + HC.T_SdTransactions + "." + HC.A_ExpenseTypeID + " IS NOT NULL " +
                        "AND (" + HC.T_SdTransactions + "." + HC.A_ExpenseTypeID + " = " + ((int)ExpenseType.CommissionExpense) + " " +
                        "OR " + HC.T_SdTransactions + "." + HC.A_ExpenseTypeID + " = " + ((int)ExpenseType.ConferenceRoomRevenue) + " " +
                        "OR " + HC.T_SdTransactions + "." + HC.A_ExpenseTypeID + " = " + ((int)ExpenseType.EventAccomRevenue) + " " +
                        "OR " + HC.T_SdTransactions + "." + HC.A_ExpenseTypeID + " = " + ((int)ExpenseType.EventRevenue) + ") " +
                        "AND ((" + HC.T_SdTransactions + "." + HC.A_Conf_ReservationID + " IS NULL AND " + HC.T_SdTransactions + "." + HC.A_ReservationID + " = " + HC.T_SdReservations + "." + HC.A_ReservationID + ") " +
                        "OR (" + HC.T_SdTransactions + "." + HC.A_Conf_ReservationID + " IS NOT NULL AND " + HC.T_SdTransactions + "." + HC.A_Conf_ReservationID + " = " + HC.T_SdReservations + "." + HC.A_ReservationID + ")) " +
                        "AND " + HC.T_SdTransactions + "." + HC.A_VenueID + " = " + pVenueID + ")";
            // Levies are any uncancelled transaction with a LevyID.
            pSQL += ",(SELECT SUM(" + HC.T_SdTransactions + "." + HC.A_Amount + ") " +
                        "FROM " + HC.T_SdTransactions + " AS " + HC.T_SdTransactions + " (NOLOCK) " +
                        "WHERE " + HC.T_SdTransactions + "." + HC.A_VenueID + " = " + pVenueID + " " +
                        "AND " + HC.T_SdTransactions + "." + HC.A_Cancel_TransactionID + " IS NULL " +
                        "AND " + HC.T_SdTransactions + "." + HC.A_LevyID + " IS NOT NULL " +
                        "AND ((" + HC.T_SdTransactions + "." + HC.A_Conf_ReservationID + " IS NULL AND " + HC.T_SdTransactions + "." + HC.A_ReservationID + " = " + HC.T_SdReservations + "." + HC.A_ReservationID + ") " +
                        "OR (" + HC.T_SdTransactions + "." + HC.A_Conf_ReservationID + " IS NOT NULL AND " + HC.T_SdTransactions + "." + HC.A_Conf_ReservationID + " = " + HC.T_SdReservations + "." + HC.A_ReservationID + ")) " +
                        "AND " + HC.T_SdTransactions + "." + HC.A_VenueID + " = " + pVenueID + ")";
            // Only Refund expense transactions.
            pSQL += ",(SELECT SUM(" + HC.T_SdTransactions + "." + HC.A_Amount + ") " +
                        "FROM " + HC.T_SdTransactions + " AS " + HC.T_SdTransactions + " (NOLOCK) " +
                        "WHERE " + HC.T_SdTransactions + "." + HC.A_VenueID + " = " + pVenueID + " " +
                        "AND " + HC.T_SdTransactions + "." + HC.A_Cancel_TransactionID + " IS NULL " +
                        "AND " + HC.T_SdTransactions + "." + HC.A_ExpenseTypeID + " IS NOT NULL " +
                        "AND " + HC.T_SdTransactions + "." + HC.A_ExpenseTypeID + " = " + ((int)ExpenseType.Refund) + " " +
                        "AND ((" + HC.T_SdTransactions + "." + HC.A_Conf_ReservationID + " IS NULL AND " + HC.T_SdTransactions + "." + HC.A_ReservationID + " = " + HC.T_SdReservations + "." + HC.A_ReservationID + ") " +
                        "OR (" + HC.T_SdTransactions + "." + HC.A_Conf_ReservationID + " IS NOT NULL AND " + HC.T_SdTransactions + "." + HC.A_Conf_ReservationID + " = " + HC.T_SdReservations + "." + HC.A_ReservationID + ")) " +
                        "AND " + HC.T_SdTransactions + "." + HC.A_VenueID + " = " + pVenueID + ")";
            // Package extras are package transactions whose product type is neither Accommodation
            // nor Miscellaneous. They are a subset of the package total above.
            pSQL += ",(SELECT SUM(" + HC.T_SdTransactions + "." + HC.A_Amount + ") " +
                        "FROM " + HC.T_SdTransactions + " AS " + HC.T_SdTransactions + " (NOLOCK) " +
                        "INNER JOIN " + HC.T_SdlProducts + " (NOLOCK) ON " + HC.T_SdTransactions + "." + HC.A_ProductID + "=" + HC.T_SdlProducts + "." + HC.A_ProductID + " " +
                        "INNER JOIN " + HC.T_SdlProductTypes + " (NOLOCK) ON " + HC.T_SdlProducts + "." + HC.A_ProductTypeID + "=" + HC.T_SdlProductTypes + "." + HC.A_ProductTypeID + " " +
                        "WHERE " + HC.T_SdTransactions + "." + HC.A_VenueID + " = " + pVenueID + " AND " + HC.T_SdTransactions + "." + HC.A_Package_RateNameID + " IS NOT NULL " +
                        "AND " + HC.T_SdTransactions + "." + HC.A_Cancel_TransactionID + " IS NULL " +
                        "AND " + HC.T_SdTransactions + "." + HC.A_ProductID + " IS NOT NULL " +
                        "AND ((" + HC.T_SdTransactions + "." + HC.A_Conf_ReservationID + " IS NULL AND " + HC.T_SdTransactions + "." + HC.A_ReservationID + " = " + HC.T_SdReservations + "." + HC.A_ReservationID + ") " +
                        "OR (" + HC.T_SdTransactions + "." + HC.A_Conf_ReservationID + " IS NOT NULL AND " + HC.T_SdTransactions + "." + HC.A_Conf_ReservationID + " = " + HC.T_SdReservations + "." + HC.A_ReservationID + ")) " +
                        "AND (" + HC.T_SdlProductTypes + "." + HC.A_ProductTypeType + "<>" + (int)ProductType.Accommodation + " " +
                        "AND " + HC.T_SdlProductTypes + "." + HC.A_ProductTypeType + "<>" + (int)ProductType.Miscellaneous + ") " +
                        "AND " + HC.T_SdTransactions + "." + HC.A_VenueID + " = " + pVenueID + ")";
            // The username of the reservation's UserID sits at position 28. The user table and its
            // columns are written by name here instead of through the table-name helper used
            // elsewhere.
            pSQL += ",(SELECT Username FROM SdUsers (NOLOCK) WHERE SdUsers.UserID = " + HC.T_SdReservations + ".UserID)";
            // Voucher is selected only to hold its position. The reader skips it.
            pSQL += ",(SELECT " + HC.T_SdReservations + ".Voucher)";
            // Selected only so the ORDER BY on the reason has a column in the result. The reader
            // skips it.
            pSQL += "," + HC.T_SdReservations + "." + HC.A_ReservationReasonID;
            // The optional columns must come after the fixed ones, because the reader handles the
            // fixed set first.
            pSQL += getExtraFiledsSQLStr(mNationality, mBusSource, mCarReg, mBookedBy, mResText1, mResType, mResText2, mRemarks, mEta, mEtd, mProvince, mPayResp, mDiscount, mResStatus);

            // The reservations table is the only table in the outer query. Every subquery above is
            // correlated to it through reservation columns.
            pSQL += " FROM " + HC.T_SdReservations + " (NOLOCK)";

            // Only one date mode applies, in this priority: arrival, stay-over, departure, capture
            // date. Both bounds are inclusive.
            if (mArrival)
            {
                // Arrival mode keeps arrival dates from the start parameter to the end parameter,
                // both included. Example: a range from the 1st to the 5th keeps arrivals stored at
                // midnight on the 1st and on the 5th.
                pSQL += " WHERE " + HC.T_SdReservations + "." + HC.A_DateArrival + ">=@" + HC.A_DateArrival + " "
                    + "AND " + HC.T_SdReservations + "." + HC.A_DateArrival + "<=@" + HC.A_DateDepart + "";
            }
            else if (mArrivalAndStayOver)
            {
                // Stay-over keeps any reservation that overlaps the range. It must depart after
                // the start date and arrive on or before the end date. A stay that departs exactly
                // on the start date is left out.
                pSQL += " WHERE " + HC.T_SdReservations + "." + HC.A_DateDepart + ">@" + HC.A_DateArrival + " "
                        + "AND " + HC.T_SdReservations + "." + HC.A_DateArrival + "<=@" + HC.A_DateDepart + "";
            }
            else if (mDeparture)
            {
                // Departure mode applies the same inclusive bounds to the departure date instead
                // of the arrival date.
                pSQL += " WHERE " + HC.T_SdReservations + "." + HC.A_DateDepart + ">=@" + HC.A_DateArrival + " "
                        + "AND " + HC.T_SdReservations + "." + HC.A_DateDepart + "<=@" + HC.A_DateDepart + "";
            }
            else if (mCaptureDate)
            {
                // The upper bound is the start of the day after the end date, so a reservation
                // created at any time on the end date is kept. Example: an end date of the 5th
                // gives a creation time before the 6th at 00:00.
                pSQL += " WHERE " + HC.T_SdReservations + "." + HC.A_DateCreated + ">=@" + HC.A_DateArrival + " "
                        + "AND " + HC.T_SdReservations + "." + HC.A_DateCreated + "<DATEADD(day, 1, @" + HC.A_DateDepart + ")";
            }
            // Every query is limited to active, non-no-show, non-temporary reservations at the
            // given venue.
            pSQL += " AND " + HC.T_SdReservations + "." + HC.A_IsActive + "=" + DatabaseHandler.SQLBoolean(true) + " "
                + "AND " + HC.T_SdReservations + "." + HC.A_NoShow + "=" + DatabaseHandler.SQLBoolean(false) + " "
                + "AND " + HC.T_SdReservations + "." + HC.A_TempStorage + "=" + DatabaseHandler.SQLBoolean(false) + " "
                + "AND " + HC.T_SdReservations + "." + HC.A_VenueID + "=" + pVenueID + "";

            // Reason filter. When the cached reason list is null or empty, no reason clause is
            // added.
            if (SdlCache.ReservationReasons != null)
            {
                // The loop only looks for one usable entry. With -1 it breaks on the first pass.
                // Otherwise it breaks on the first cache entry whose ID equals mResReason.
                for (int i = 0; i < SdlCache.ReservationReasons.Count; i++)
                {
                    // -1 means "any reason". It keeps reservations whose reason ID is in the set
                    // of non-zero reason IDs, which drops those with reason 0 or NULL.
                    if (mResReason != -1)
                    {
                        // A specific reason is only applied when it is found in the cache. An ID
                        // that is not in the cache adds no reason clause at all.
                        if (mResReason == SdlCache.ReservationReasons[i].ReservationReasonID)
                        {
                            // The subquery keeps reservations whose reason ID equals the chosen ID
                            // and also exists in the reasons table. If the ID is cached but
                            // missing from that table, no rows come back.
                            pSQL += " AND " + HC.T_SdReservations + "." + HC.A_ReservationReasonID + " IN "
                                + "(SELECT " + HC.A_ReservationReasonID + " FROM " + HC.T_SdlReservationReasons + " (NOLOCK) "
                                + "WHERE " + HC.T_SdlReservationReasons + "." + HC.A_ReservationReasonID + " = " + SdlCache.ReservationReasons[i].ReservationReasonID + ")";
                            // Stops at the first match, so the clause is added only once.
                            break;
                        }
                    }
                    else
                    {
                        // This subquery reads every non-zero ID from the reasons table, not from
                        // the cached list, so reasons missing from the cache still match.
                        pSQL += " AND " + HC.T_SdReservations + "." + HC.A_ReservationReasonID + " IN "
                                + "(SELECT " + HC.A_ReservationReasonID + " FROM " + HC.T_SdlReservationReasons + " (NOLOCK) "
                                + "WHERE " + HC.T_SdlReservationReasons + "." + HC.A_ReservationReasonID + " != 0 )";
                        // The "any reason" clause does not depend on i, so one pass is enough.
                        break;
                    }
                }
            }

            // Returned without status clauses and without ORDER BY. ResReasonReport appends both
            // before running the query.
            return pSQL;
        }

        /// <summary>
        /// Runs the query and turns each result row into a report row, then appends the totals row.
        /// The query is ordered by reason ID, so reservations with the same reason sit together.
        /// </summary>
        public List<Report.Row> ResReasonReport(DateTime pStartDate, DateTime pEndDate, bool mTentative, bool mInHouse, bool mProvisional, bool mActiveOut, bool mConfirmed, bool mCheckedOut, bool mArrival, bool mArrivalAndStayOver, bool mCaptureDate, bool mDeparture, bool mNationality, bool mBusSource, bool mCarReg, bool mBookedBy, bool mResText1, bool mResType, bool mResText2, bool mRemarks, bool mEta, bool mEtd, bool mProvince, bool mPayResp, bool mDiscount, bool mResStatus, int mResReason)
        {
            // Holds the data rows in the order the query returns them, followed by exactly one
            // totals row.
            List<Report.Row> reportRowList = new List<Report.Row>();

            // Working variables are declared once outside the loop and overwritten on every row.
            // Their starting values are never shown, because each one is assigned before it is
            // used.
            int ProdID = -1;
            int GrID = -1;
            int Nights = 0;
            int Adults = 0;
            int Children = 0;
            string ResNo = "",
            Contact = "",
            WorkPhone = "",
            Cell = "";
            // These have no initial value. C# definite assignment is satisfied because the loop
            // assigns each of them before it is formatted.
            DateTime DateCreated, Arrival, Depart;
            decimal pkgCharges, accom, pkgExtras, confCharges, charges, payments, expenses, refund, levies, commissions, bedNights;
            // The chained assignment sets all eleven decimals to 0 in one statement.
            pkgCharges = accom = pkgExtras = confCharges = charges = payments = expenses = refund = levies = commissions = bedNights = 0;
            // Local totals start at 0 on every call, so the totals row covers only the rows of
            // this call, unlike the instance fields.
            decimal totalPackage = 0, totalPackageExtras = 0, totalAccom = 0, totalConf = 0, totalCharges = 0, totalPayments = 0, totalExpenses = 0, totalRefund = 0, totalLevies = 0, totalCommissions = 0;
            int totalAdults = 0,
            totalChildren = 0;
            // Bed and room night totals are decimals built from int products. The totals row
            // prints them with a plain ToString(), and the adult and child totals use the "0"
            // format.
            decimal totalBeds = 0;
            decimal totalRooms = 0;
            // Building the query text, running it and converting the values all happen inside this
            // try, so any failure among them reaches the same catch.
            try
            {
                // Both parameters are bound on every run, whatever the date mode. The query text
                // refers to them only by these names.
                List<DBParam> paramlst = new List<DBParam>();

                // Although the first parameter is named after the arrival column and the second
                // after the departure column, in every date mode the first is the lower bound and
                // the second the upper bound. This includes departure and capture date.
                DBParam oParam = new DBParam();
                oParam.Name = "@" + HC.A_DateArrival;
                oParam.DBType = System.Data.DbType.DateTime;
                // Only the date part is bound, so the end bound is midnight at the start of the
                // end date. For capture date, a reservation created later that same day falls
                // outside the range.
                oParam.Value = pStartDate.Date;
                paramlst.Add(oParam);

                oParam = new DBParam();
                oParam.Name = "@" + HC.A_DateDepart;
                oParam.DBType = System.Data.DbType.DateTime;
                // Example: an end value of the 5th at 18:30 is bound as the 5th at 00:00.
                oParam.Value = pEndDate.Date;
                paramlst.Add(oParam);

                // The status clauses are appended after the reason filter. Each begins with AND
                // and relies on the WHERE clause built in whereString.
                foreach (System.Data.DataRow row in HelperClass.GetDataSetTable(HelperClass.GetDataSet2(whereString(SdlCache.ActiveVenue.VenueID, mArrival, mArrivalAndStayOver, mCaptureDate, mDeparture, mNationality, mBusSource, mCarReg, mBookedBy, mResText1, mResType, mResText2, mRemarks, mEta, mEtd, mProvince, mPayResp, mDiscount, mResStatus, mResReason) + getStatusWhereString(mTentative, mInHouse, mProvisional, mActiveOut, mConfirmed, mCheckedOut) + " ORDER BY SdReservations.ReservationReasonID", paramlst)).Rows)
                {
                    // Cells are read strictly by position. index must advance exactly once for
                    // every column the query selects, including the ones that are skipped.
                    int index = 0;

                    // Positions 0 to 8 go into locals first, because some of them are trimmed,
                    // replaced with placeholders or formatted before they are added. Position 0 is
                    // the reservation ID and position 1 is the product ID.
                    GrID = SBase.Utils.SQLObjectGetId(row[index++]);
                    ProdID = SBase.Utils.SQLObjectGetId(row[index++]);
                    // The group name at position 2 is trimmed. The account and operator values at
                    // positions 3 to 5 are used as read.
                    ResNo = SBase.Utils.SQLObjectGetString(row[index++]).Trim();
                    Contact = SBase.Utils.SQLObjectGetString(row[index++]);
                    WorkPhone = SBase.Utils.SQLObjectGetString(row[index++]);
                    Cell = SBase.Utils.SQLObjectGetString(row[index++]);
                    // Positions 6 to 8 are the creation, arrival and departure dates. Arrival and
                    // Depart also drive the night count further down.
                    DateCreated = SBase.Utils.SQLObjectGetDateTime(row[index++]);
                    Arrival = SBase.Utils.SQLObjectGetDateTime(row[index++]);
                    Depart = SBase.Utils.SQLObjectGetDateTime(row[index++]);

                    // A new row starts for each result row. Its cells must be added in header
                    // order, and nothing checks the count.
                    Report.Row newRow = mBuilder.NewRow();

                    // The query returns only the product ID. Each of these three cells makes its
                    // own lookup call with that ID.
                    newRow.Cells.Add(mBuilder.NewCell(SdhProducts.GetProductName(ProdID)));
                    newRow.Cells.Add(mBuilder.NewCell(SdhProducts.GetProductDescription(ProdID)));
                    newRow.Cells.Add(mBuilder.NewCell(SdhProducts.GetProductTypeName(ProdID)));
                    newRow.Cells.Add(mBuilder.NewCell(ResNo));
                    // Empty values show a placeholder, "<Guest>" or "<Unspecified>", instead of a
                    // blank cell.
                    newRow.Cells.Add(mBuilder.NewCell((Contact == "") ? "<Guest>" : Contact));
                    newRow.Cells.Add(mBuilder.NewCell((WorkPhone == "") ? "<Guest>" : WorkPhone));
                    newRow.Cells.Add(mBuilder.NewCell((Cell == "") ? "<Unspecified>" : Cell));
                    // The reservation ID, read into GrID at position 0, is shown as text under
                    // Folio.
                    newRow.Cells.Add(mBuilder.NewCell(GrID.ToString()));
                    // In a custom date format the "/" is replaced by the current culture's date
                    // separator. The output is always day, month and four-digit year, in that
                    // separator style.
                    newRow.Cells.Add(mBuilder.NewCell(DateCreated.ToString("dd/MM/yyyy")));
                    newRow.Cells.Add(mBuilder.NewCell(Arrival.ToString("dd/MM/yyyy")));
                    newRow.Cells.Add(mBuilder.NewCell(Depart.ToString("dd/MM/yyyy")));
                    //Guest
                    newRow.Cells.Add(mBuilder.NewCell(SBase.Utils.SQLObjectGetString(row[index++])));
                    //Work phone
                    newRow.Cells.Add(mBuilder.NewCell(SBase.Utils.SQLObjectGetString(row[index++])));
                    //Cell
                    newRow.Cells.Add(mBuilder.NewCell(SBase.Utils.SQLObjectGetString(row[index++])));
                    //Email    
                    newRow.Cells.Add(mBuilder.NewCell(SBase.Utils.SQLObjectGetString(row[index++])));
                    //Email1  
                    newRow.Cells.Add(mBuilder.NewCell(SBase.Utils.SQLObjectGetString(row[index++])));
                    //Adults  
                    totalAdults += Adults = Convert.ToInt16(row[index++]);
                    //Children
                    totalChildren += Children = Convert.ToInt16(row[index++]);
                    //isConference   
                    bool isconf = Convert.ToBoolean(row[index++]);

                    // Adults and Children were converted above so they could be added to the
                    // totals before being shown here. A NULL in the adults value or in any child
                    // column makes Convert throw, and the catch below rewraps the exception.
                    newRow.Cells.Add(mBuilder.NewCell(Adults.ToString()));
                    newRow.Cells.Add(mBuilder.NewCell(Children.ToString()));
                    // Position 17 is the rate name, trimmed, shown under Rate/Package sold.
                    newRow.Cells.Add(mBuilder.NewCell(SBase.Utils.SQLObjectGetString(row[index++]).Trim()));
                    //Package
                    pkgCharges = SBase.Utils.SQLObjectGetDecimal(row[index++]);
                    //Accom
                    accom = SBase.Utils.SQLObjectGetDecimal(row[index++]);
                    // Positions 20 and 21 are read into confCharges and charges, in the order the
                    // select list produces them.
                    confCharges = SBase.Utils.SQLObjectGetDecimal(row[index++]);
                    charges = SBase.Utils.SQLObjectGetDecimal(row[index++]);
                    //Payments
                    payments = SBase.Utils.SQLObjectGetDecimal(row[index++]);
                    // Positions 23 to 27 are read in order into expenses, refund, levies,
                    // commissions and pkgExtras.
                    expenses = SBase.Utils.SQLObjectGetDecimal(row[index++]);
                    refund = SBase.Utils.SQLObjectGetDecimal(row[index++]);
                    //Levies
                    levies = SBase.Utils.SQLObjectGetDecimal(row[index++]);
                    commissions = SBase.Utils.SQLObjectGetDecimal(row[index++]);
                    //Package extras
                    pkgExtras = SBase.Utils.SQLObjectGetDecimal(row[index++]);

                    // The totals are sums of the per-row values exactly as read, so each total
                    // column matches the sum of its column.
                    totalPackage += pkgCharges;
                    totalPackageExtras += pkgExtras;
                    totalAccom += accom;
                    totalConf += confCharges;
                    totalCharges += charges;
                    totalPayments += payments;
                    totalExpenses += expenses;
                    totalRefund += refund;
                    totalLevies += levies;
                    totalCommissions += commissions;
                    // The currency symbol is placed inside a custom numeric format string, so it
                    // is printed before the number, followed by a space. Example: 1234.5 with a
                    // symbol "R" prints "R 1,234.50" when the culture uses comma grouping and a
                    // point decimal.
                    newRow.Cells.Add(mBuilder.NewCell(pkgCharges.ToString(SdlCache.ActiveVenue.CurrencySymbol + " #,##0.00"), -1, Report.EntityTypeEnum.None, false, false, "", "", 0, ReportBuilder.HorizontalAlignment.Right));
                    newRow.Cells.Add(mBuilder.NewCell(accom.ToString(SdlCache.ActiveVenue.CurrencySymbol + " #,##0.00"), -1, Report.EntityTypeEnum.None, false, false, "", "", 0, ReportBuilder.HorizontalAlignment.Right));
                    newRow.Cells.Add(mBuilder.NewCell(pkgExtras.ToString(SdlCache.ActiveVenue.CurrencySymbol + " #,##0.00"), -1, Report.EntityTypeEnum.None, false, false, "", "", 0, ReportBuilder.HorizontalAlignment.Right));
                    newRow.Cells.Add(mBuilder.NewCell(confCharges.ToString(SdlCache.ActiveVenue.CurrencySymbol + " #,##0.00"), -1, Report.EntityTypeEnum.None, false, false, "", "", 0, ReportBuilder.HorizontalAlignment.Right));
                    newRow.Cells.Add(mBuilder.NewCell(charges.ToString(SdlCache.ActiveVenue.CurrencySymbol + " #,##0.00"), -1, Report.EntityTypeEnum.None, false, false, "", "", 0, ReportBuilder.HorizontalAlignment.Right));
                    // Levies is added before payments here because these cells follow the header
                    // order, not the order the values were read in.
                    newRow.Cells.Add(mBuilder.NewCell(levies.ToString(SdlCache.ActiveVenue.CurrencySymbol + " #,##0.00"), -1, Report.EntityTypeEnum.None, false, false, "", "", 0, ReportBuilder.HorizontalAlignment.Right));
                    newRow.Cells.Add(mBuilder.NewCell(payments.ToString(SdlCache.ActiveVenue.CurrencySymbol + " #,##0.00"), -1, Report.EntityTypeEnum.None, false, false, "", "", 0, ReportBuilder.HorizontalAlignment.Right));
                    newRow.Cells.Add(mBuilder.NewCell(expenses.ToString(SdlCache.ActiveVenue.CurrencySymbol + " #,##0.00"), -1, Report.EntityTypeEnum.None, false, false, "", "", 0, ReportBuilder.HorizontalAlignment.Right));
                    newRow.Cells.Add(mBuilder.NewCell(refund.ToString(SdlCache.ActiveVenue.CurrencySymbol + " #,##0.00"), -1, Report.EntityTypeEnum.None, false, false, "", "", 0, ReportBuilder.HorizontalAlignment.Right));
                    newRow.Cells.Add(mBuilder.NewCell(commissions.ToString(SdlCache.ActiveVenue.CurrencySymbol + " #,##0.00"), -1, Report.EntityTypeEnum.None, false, false, "", "", 0, ReportBuilder.HorizontalAlignment.Right));
                    // Total adds every money figure, including payments and refund. Example: accom
                    // 1000, levies 50, payments 300, all others 0 gives a Total of 1350.
                    newRow.Cells.Add(mBuilder.NewCell((accom + confCharges + charges + payments + expenses + levies + commissions + pkgExtras + refund).ToString(SdlCache.ActiveVenue.CurrencySymbol + " #,##0.00"), -1, Report.EntityTypeEnum.None, false, false, "", "", 0, ReportBuilder.HorizontalAlignment.Right));
                    // Nett revenue leaves out payments and the refund variable. With the same
                    // numbers as above it is 1050.
                    newRow.Cells.Add(mBuilder.NewCell((accom + confCharges + commissions + charges + pkgExtras + levies + expenses).ToString(SdlCache.ActiveVenue.CurrencySymbol + " #,##0.00"), -1, Report.EntityTypeEnum.None, false, false, "", "", 0, ReportBuilder.HorizontalAlignment.Right));
                    // Conference reservations get blank night cells and are left out of the night
                    // totals.
                    if (!isconf)
                    {
                        // Room nights are whole days between the arrival and departure dates.
                        // Example: arriving on the 3rd and departing on the 6th is 3 nights. With
                        // 2 adults and 1 child that gives 9 bed nights.
                        Nights = (Depart.Date - Arrival.Date).Days;
                        // When arrival and departure fall on the same date, Nights is 0 and both
                        // night cells show 0.
                        bedNights = (decimal)((Adults + Children) * Nights);
                        newRow.Cells.Add(mBuilder.NewCell(bedNights.ToString(), -1, Report.EntityTypeEnum.None, false, false, "", "", 0, ReportBuilder.HorizontalAlignment.Center));
                        newRow.Cells.Add(mBuilder.NewCell(Nights.ToString(), -1, Report.EntityTypeEnum.None, false, false, "", "", 0, ReportBuilder.HorizontalAlignment.Center));

                        // The same product is calculated again for the total instead of reusing
                        // bedNights. Both give the same value.
                        totalBeds += (decimal)((Adults + Children) * Nights);
                        totalRooms += Nights;
                    }
                    else
                    {
                        // Two empty cells take the place of the night values, so Username and the
                        // optional cells stay under their own headers.
                        newRow.Cells.Add(mBuilder.NewCell(""));
                        newRow.Cells.Add(mBuilder.NewCell(""));
                    }
                    //Username
                    newRow.Cells.Add(mBuilder.NewCell(SBase.Utils.SQLObjectGetString(row[index++]).Trim()));
                    //Voucher, not in the report
                    index++;
                    //Reservation reason, only used for ordering
                    index++;
                    // Optional cells are read in the same flag order that getExtraFiledsSQLStr
                    // uses. Each read is guarded by the flag that added its SQL fragment, so index
                    // stays aligned with the select list.
                    if (mNationality)
                    {
                        newRow.Cells.Add(mBuilder.NewCell(SBase.Utils.SQLObjectGetString(row[index++]).Trim()));
                    }
                    if (mBusSource)
                    {
                        newRow.Cells.Add(mBuilder.NewCell(SBase.Utils.SQLObjectGetString(row[index++]).Trim()));
                    }
                    if (mProvince)
                    {
                        newRow.Cells.Add(mBuilder.NewCell(SBase.Utils.SQLObjectGetString(row[index++]).Trim()));
                    }
                    if (mCarReg)
                    {
                        // The first registration is read at the current position, and index then
                        // points at the second registration.
                        string CarReg = SBase.Utils.SQLObjectGetString(row[index++]).Trim();
                        // The second registration is appended after a comma only when it is not
                        // NULL. The index then moves past both columns.
                        CarReg += (row[index] == null || row[index] == DBNull.Value) ? "" : ", " + SBase.Utils.SQLObjectGetString(row[index]).Trim();
                        newRow.Cells.Add(mBuilder.NewCell(CarReg));
                        // This increment moves past the second registration column, which was read
                        // above without advancing index.
                        index++;
                    }
                    if (mBookedBy)
                    {
                        // Shows "Guest" when the helper returns null, and otherwise the trimmed
                        // name.
                        newRow.Cells.Add(mBuilder.NewCell((SBase.Utils.SQLObjectGetString(row[index]) == null) ? "Guest" : SBase.Utils.SQLObjectGetString(row[index]).Trim()));
                        // index advances separately because the value at this position is read
                        // twice in the expression above.
                        index++;
                    }
                    if (mPayResp)
                    {
                        // The payment-responsibility account name is handled the same way as
                        // booked-by. It is read twice and then index is advanced once.
                        newRow.Cells.Add(mBuilder.NewCell((SBase.Utils.SQLObjectGetString(row[index]) == null) ? "Guest" : SBase.Utils.SQLObjectGetString(row[index]).Trim()));
                        index++;
                    }
                    if (mResText1)
                    {
                        newRow.Cells.Add(mBuilder.NewCell(SBase.Utils.SQLObjectGetString(row[index++]).Trim()));
                    }
                    if (mResText2)
                    {
                        newRow.Cells.Add(mBuilder.NewCell(SBase.Utils.SQLObjectGetString(row[index++]).Trim()));
                    }
                    if (mResType)
                    {
                        newRow.Cells.Add(mBuilder.NewCell(SBase.Utils.SQLObjectGetString(row[index++]).Trim()));
                    }
                    // The status description is present only when mResStatus added both its header
                    // and its SQL fragment.
                    if (mResStatus)
                    {
                        newRow.Cells.Add(mBuilder.NewCell(SBase.Utils.SQLObjectGetString(row[index++]).Trim()));
                    }
                    if (mRemarks)
                    {
                        newRow.Cells.Add(mBuilder.NewCell(SBase.Utils.SQLObjectGetString(row[index++]).Trim()));
                    }
                    if (mDiscount)
                    {
                        // The discount sum is shown as a plain trimmed string, without the
                        // currency format.
                        newRow.Cells.Add(mBuilder.NewCell(SBase.Utils.SQLObjectGetString(row[index++]).Trim()));
                    }
                    if (mEta)
                    {
                        newRow.Cells.Add(mBuilder.NewCell(SBase.Utils.SQLObjectGetString(row[index++]).Trim()));
                    }
                    if (mEtd)
                    {
                        newRow.Cells.Add(mBuilder.NewCell(SBase.Utils.SQLObjectGetString(row[index++]).Trim()));
                    }

                    // The row is added only after all its cells are in place. An exception part
                    // way through a row ends the whole method, so no partial row is left in the
                    // list.
                    reportRowList.Add(newRow);
                }

                // The totals row is always added, even when the query returns no rows. In that
                // case every total is 0.
                Report.Row emptyRow = mBuilder.NewRow(-1, Report.EntityTypeEnum.None, true);
                // The totals row is created and added to the list before its cells are filled. Its
                // NewRow call passes arguments the data rows do not, since they use NewRow().
                reportRowList.Add(emptyRow);

                // These feed the instance-level totals, which carry over between calls.
                mTotalPackage += totalPackage;
                mTotalAccom += totalAccom;
                mTotalPackageExtras += totalPackageExtras;
                mTotalConf += totalConf;
                mTotalCharges += totalCharges;
                mTotalPayments += totalPayments;
                mTotalExpenses += totalExpenses;
                mTotalRefund += totalRefund;
                mTotalLevies += totalLevies;
                mTotalCommissions += totalCommissions;
                mTotalBeds += totalBeds;
                mTotalRooms += totalRooms;
                mTotalAdults += totalAdults;
                mTotalChildren += totalChildren;

                // Fifteen blank cells, so that "Total" sits in the column just before Adult and
                // the counts line up under the Adult and Child headers.
                emptyRow.Cells.Add(mBuilder.NewCell(""));
                emptyRow.Cells.Add(mBuilder.NewCell(""));
                emptyRow.Cells.Add(mBuilder.NewCell(""));
                emptyRow.Cells.Add(mBuilder.NewCell(""));
                emptyRow.Cells.Add(mBuilder.NewCell(""));
                emptyRow.Cells.Add(mBuilder.NewCell(""));
                emptyRow.Cells.Add(mBuilder.NewCell(""));
                emptyRow.Cells.Add(mBuilder.NewCell(""));
                emptyRow.Cells.Add(mBuilder.NewCell(""));
                emptyRow.Cells.Add(mBuilder.NewCell(""));
                emptyRow.Cells.Add(mBuilder.NewCell(""));
                emptyRow.Cells.Add(mBuilder.NewCell(""));
                emptyRow.Cells.Add(mBuilder.NewCell(""));
                emptyRow.Cells.Add(mBuilder.NewCell(""));
                emptyRow.Cells.Add(mBuilder.NewCell(""));
                // The label sits under Guest Email, the column just before Adult.
                emptyRow.Cells.Add(mBuilder.NewCell("Total"));
                // totalAdults is already an int, so the cast leaves the value as it is. The "0"
                // format prints it without decimals.
                emptyRow.Cells.Add(mBuilder.NewCell(((int)totalAdults).ToString("0")));
                emptyRow.Cells.Add(mBuilder.NewCell(((int)totalChildren).ToString("0")));
                // This blank cell sits under Rate/Package sold, because rate names are not summed.
                emptyRow.Cells.Add(mBuilder.NewCell(""));
                // The ten money totals follow the same order as the money cells of each data row,
                // so each total sits under its column.
                emptyRow.Cells.Add(mBuilder.NewCell(totalPackage.ToString(SdlCache.ActiveVenue.CurrencySymbol + " #,##0.00"), -1, Report.EntityTypeEnum.None, false, false, "", "", 0, ReportBuilder.HorizontalAlignment.Right));
                emptyRow.Cells.Add(mBuilder.NewCell(totalAccom.ToString(SdlCache.ActiveVenue.CurrencySymbol + " #,##0.00"), -1, Report.EntityTypeEnum.None, false, false, "", "", 0, ReportBuilder.HorizontalAlignment.Right));
                emptyRow.Cells.Add(mBuilder.NewCell(totalPackageExtras.ToString(SdlCache.ActiveVenue.CurrencySymbol + " #,##0.00"), -1, Report.EntityTypeEnum.None, false, false, "", "", 0, ReportBuilder.HorizontalAlignment.Right));
                emptyRow.Cells.Add(mBuilder.NewCell(totalConf.ToString(SdlCache.ActiveVenue.CurrencySymbol + " #,##0.00"), -1, Report.EntityTypeEnum.None, false, false, "", "", 0, ReportBuilder.HorizontalAlignment.Right));
                emptyRow.Cells.Add(mBuilder.NewCell(totalCharges.ToString(SdlCache.ActiveVenue.CurrencySymbol + " #,##0.00"), -1, Report.EntityTypeEnum.None, false, false, "", "", 0, ReportBuilder.HorizontalAlignment.Right));
                emptyRow.Cells.Add(mBuilder.NewCell(totalLevies.ToString(SdlCache.ActiveVenue.CurrencySymbol + " #,##0.00"), -1, Report.EntityTypeEnum.None, false, false, "", "", 0, ReportBuilder.HorizontalAlignment.Right));
                emptyRow.Cells.Add(mBuilder.NewCell(totalPayments.ToString(SdlCache.ActiveVenue.CurrencySymbol + " #,##0.00"), -1, Report.EntityTypeEnum.None, false, false, "", "", 0, ReportBuilder.HorizontalAlignment.Right));
                emptyRow.Cells.Add(mBuilder.NewCell(totalExpenses.ToString(SdlCache.ActiveVenue.CurrencySymbol + " #,##0.00"), -1, Report.EntityTypeEnum.None, false, false, "", "", 0, ReportBuilder.HorizontalAlignment.Right));
                emptyRow.Cells.Add(mBuilder.NewCell(totalRefund.ToString(SdlCache.ActiveVenue.CurrencySymbol + " #,##0.00"), -1, Report.EntityTypeEnum.None, false, false, "", "", 0, ReportBuilder.HorizontalAlignment.Right));
                emptyRow.Cells.Add(mBuilder.NewCell(totalCommissions.ToString(SdlCache.ActiveVenue.CurrencySymbol + " #,##0.00"), -1, Report.EntityTypeEnum.None, false, false, "", "", 0, ReportBuilder.HorizontalAlignment.Right));
                // The same sums as the per-row Total and Nett Revenue formulas, applied to the
                // column totals.
                emptyRow.Cells.Add(mBuilder.NewCell((totalAccom + totalConf + totalCharges + totalPayments + totalExpenses + totalLevies + totalCommissions + totalPackageExtras + totalRefund).ToString(SdlCache.ActiveVenue.CurrencySymbol + " #,##0.00"), -1, Report.EntityTypeEnum.None, false, false, "", "", 0, ReportBuilder.HorizontalAlignment.Right));
                emptyRow.Cells.Add(mBuilder.NewCell((totalAccom + totalConf + totalCharges + totalCommissions + totalLevies + totalExpenses + totalPackageExtras).ToString(SdlCache.ActiveVenue.CurrencySymbol + " #,##0.00"), -1, Report.EntityTypeEnum.None, false, false, "", "", 0, ReportBuilder.HorizontalAlignment.Right));
                // A decimal built from int values has no fractional digits, so ToString() prints a
                // whole number such as 9.
                emptyRow.Cells.Add(mBuilder.NewCell(totalBeds.ToString(), -1, Report.EntityTypeEnum.None, false, false, "", "", 0, ReportBuilder.HorizontalAlignment.Center));
                emptyRow.Cells.Add(mBuilder.NewCell(totalRooms.ToString(), -1, Report.EntityTypeEnum.None, false, false, "", "", 0, ReportBuilder.HorizontalAlignment.Center));

                // Returned only on success. The caller adds all of these rows to the section in
                // one call.
                return reportRowList;
            }
            catch (Exception e)
            {
                // Every failure is rewrapped with the same message, and the original exception is
                // kept as the inner exception.
                throw new Exception(e.Message, e);
            }
        }
    }
}
