/*
 * Builds a tabular report of active reservations for the active venue that carry the own-website
 * flag and a web reservation number, with each booking's charges, payments, head counts and night
 * counts. OwnWebsiteReport lays out the header columns and then calls OwnWebReport. OwnWebReport
 * joins the text from whereString, getExtraFiledsSQLStr and getStatusWhereString into one query,
 * runs it with two date parameters, and turns each result row into a report row. Header columns,
 * select columns and reader steps all follow one shared order, because cells are matched to
 * columns only by position. Totals are kept both per call and on the instance, and the shown code
 * never resets the instance totals.
 */
using System;
using System.Collections.Generic;
using System.Data;
using DatabaseHandlers;
using BelraBex;
using SBase;

namespace TorteBex.Reservations
{
    /// <summary>
    /// Builds the "Reservation By Own Website" report. The grand-total fields below belong to the
    /// instance, so each call to OwnWebReport on the same object adds to the Grand Total rows.
    /// </summary>
    public class OwnWebsite
    {
        /// <summary>
        /// The one builder that creates every section, column, row and cell for this instance. Rows
        /// and cells from OwnWebReport come from it too, whether that method is called through
        /// OwnWebsiteReport or on its own.
        /// </summary>
        ReportBuilder mBuilder;

        /// <summary>
        /// Grand totals across every OwnWebReport call on this instance. The per-call figures are
        /// kept in locals and added here only after all rows are read.
        /// </summary>
        decimal mTotalPackage = 0.0m;
        decimal mTotalPackageExtras = 0.0m;
        decimal mTotalAccom = 0.0m;
        decimal mTotalConf = 0.0m;
        decimal mTotalNonTaxCharges = 0.0m;
        decimal mTotalCharges = 0.0m;
        decimal mTotalRevenue = 0.0m;
        /// <summary>
        /// The payments grand total includes the debtor allocation amounts, because the per-row
        /// Payments figure it sums already includes them.
        /// </summary>
        decimal mTotalPayments = 0.0m;
        decimal mTotalTax = 0.0m;
        decimal mTotalExpenses = 0.0m;
        decimal mTotalRefund = 0.0m;
        decimal mTotalLevies = 0.0m;
        decimal mTotalCommissions = 0.0m;
        /// <summary>
        /// Bed and room nights are held as decimals, but each value added to them comes from
        /// whole-number arithmetic on head counts and day counts.
        /// </summary>
        decimal mTotalBeds = 0.0m;
        decimal mTotalRooms = 0.0m;
        /// <summary>
        /// Head-count totals stay integers and are printed with the "0" format in the Grand Total
        /// row.
        /// </summary>
        int mTotalAdults = 0;
        int mTotalChildren = 0;
        /// <summary>
        /// Creates the builder once, so every report and row list produced by this object shares
        /// it.
        /// </summary>
        public OwnWebsite()
        {
            mBuilder = new ReportBuilder();
        }

        /// <summary>
        /// Each flag adds one optional column. The optional columns are added in a fixed order, and
        /// getExtraFiledsSQLStr and the reading loop in OwnWebReport use that same order. The three
        /// must stay aligned, because cells are placed by position.
        /// </summary>
        public BelraBex.Report OwnWebsiteReport(
           DateTime pStartDate, DateTime pEndDate, bool mTentative, bool mInHouse, bool mProvisional,
            bool mActiveOut, bool mConfirmed, bool mCheckedOut, bool mArrival, bool mArrivalAndStayOver,
            bool mCaptureDate, bool mDeparture, bool mNationality, bool mBusSource, bool mCarReg, bool mBookedBy, bool mResText1, 
            bool mResType, bool mResText2, bool mRemarks, bool mEta, bool mEtd, bool mProvince, bool mPayResp, bool mDiscount, bool mResStatus)
        {
            // The report header gets two subtitle lines: the report name again and a fixed
            // description line.
            List<string> subTitles = new List<string>();
            subTitles.Add("Reservation By Own Website");
            subTitles.Add("This report selects all reservations made on own website");
            // The start and end dates are passed to the report as given, with any time part. The
            // query itself uses only their date parts.
            Report report = new Report(
                "Reservation By Own Website", subTitles, pStartDate, pEndDate);

            // The cell order in OwnWebReport must match this column order exactly. The total rows
            // also put their labels and figures by counting cells: the "Total" label falls in the
            // 16th column, and the adult and child counts follow it.
            Report.Section section = mBuilder.NewSection();
            // Room Code, Room Description and Room Type are all filled from the reservation's
            // ProductID. That takes three separate product lookups for each row.
            section.Columns.Add(mBuilder.NewColumn("Room Code", true, false));
            section.Columns.Add(mBuilder.NewColumn("Room Description", true, false, "", "", 0, 0, 200));
            section.Columns.Add(mBuilder.NewColumn("Room Type", true, false, "", "", 0, 0, 200));
            section.Columns.Add(mBuilder.NewColumn("Conf/Group Name", true, false, "", "", 0, 0, 100));
            // The Booked by cell shows the account name for the reservation's Other_AccountID. The
            // Payment Resp cell shows the name for Agent_AccountID. Both fall back to "<Guest>"
            // when the lookup returns an empty name.
            section.Columns.Add(mBuilder.NewColumn("Booked by", true, false, "", "", 0, 0, 150));
            section.Columns.Add(mBuilder.NewColumn("Payment Resp", true, false, "", "", 0, 0, 150));
            // Int. Tour Operator shows the account name for IntTourOperatorID, or "<Unspecified>"
            // when that name is empty.
            section.Columns.Add(mBuilder.NewColumn("Int. Tour Operator", true, false));
            // Folio holds the reservation ID written as text.
            section.Columns.Add(mBuilder.NewColumn("Folio", true, false));
            section.Columns.Add(mBuilder.NewColumn("Date Created", true, false));
            section.Columns.Add(mBuilder.NewColumn("Arrival", true, false));
            section.Columns.Add(mBuilder.NewColumn("Departure", true, false));
            // Guest, Work Phone, Cell, Booked By Email and Guest Email take five consecutive
            // select columns as they come, with no trimming.
            section.Columns.Add(mBuilder.NewColumn("Guest", true, false, "", "", 0, 0, 200));
            section.Columns.Add(mBuilder.NewColumn("Work Phone", true, false, "", "", 0, 0, 150));
            section.Columns.Add(mBuilder.NewColumn("Cell", true, false, "", "", 0, 0, 150));
            section.Columns.Add(mBuilder.NewColumn("Booked By Email", true, false));
            section.Columns.Add(mBuilder.NewColumn("Guest Email", true, false));
            section.Columns.Add(mBuilder.NewColumn("Adult", true, false));
            section.Columns.Add(mBuilder.NewColumn("Child", true, false));
            // Rate/Package sold is the rate name looked up from RateNameID, trimmed. It is NULL in
            // the query when the reservation has no rate name.
            section.Columns.Add(mBuilder.NewColumn("Rate/Package sold", true, false));
            // The money columns from here to Nett Revenue are right-aligned. Each money cell is
            // given the same alignment again when it is created.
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
            // Total and Nett Revenue are not selected from the database. They are computed for
            // each row from the amounts read before them.
            section.Columns.Add(mBuilder.NewColumn("Total", true, false, "", "", 0, 0, 200, ReportBuilder.HorizontalAlignment.Right));
            section.Columns.Add(mBuilder.NewColumn("Nett Revenue", true, false, "", "", 0, 0, 200, ReportBuilder.HorizontalAlignment.Right));
            // Bed Nights and Room Nights are centred. They stay blank for conference bookings.
            section.Columns.Add(mBuilder.NewColumn("Bed Nights", true, false, "", "", 0, 0, 0, ReportBuilder.HorizontalAlignment.Center));
            section.Columns.Add(mBuilder.NewColumn("Room Nights", true, false, "", "", 0, 0, 0, ReportBuilder.HorizontalAlignment.Center));
            // Username is the last fixed column. Each optional column comes after it, so with no
            // flags set every row has 34 cells.
            section.Columns.Add(mBuilder.NewColumn("Username", true, false));

            
            // This order (Nationality, Business Source, Province, Car Reg, Booked By, Payment
            // Resp, Text1, Text2, Type, Status, Remarks, Discount, ETA, ETD) is repeated in the
            // SQL builder and in the row reader.
            if (mNationality)
            {
                section.Columns.Add(mBuilder.NewColumn("Nationality", true, false));
            }
            if (mBusSource)
            {
                // Business Source shows the referral name linked to the reservation.
                section.Columns.Add(mBuilder.NewColumn("Business Source", true, false, "", "", 0, 0, 150));
            }
            if (mProvince)
            {
                section.Columns.Add(mBuilder.NewColumn("Province/State", true, false));
            }
            if (mCarReg)
            {
                // One column holds both car registrations. The query selects two values for it,
                // and the reader joins them into this single cell.
                section.Columns.Add(mBuilder.NewColumn("Car Reg", true, false));
            }
            if (mBookedBy)
            {
                // The optional Booked By column reads the Other_AccountID account name from a
                // subquery. The fixed Booked by column gets the same account through a separate
                // name lookup.
                section.Columns.Add(mBuilder.NewColumn("Booked By", true, false));
            }
            if (mPayResp)
            {
                // This optional Payment Resp column reads the Agent_AccountID account name from a
                // subquery. It sits alongside the fixed Payment Resp column with the same heading.
                section.Columns.Add(mBuilder.NewColumn("Payment Resp", true, false, "", "", 0, 0, 150));
            }
            if (mResText1)
            {
                // Reservation Text1 shows the market category name for the reservation's
                // MarketCategoryID.
                section.Columns.Add(mBuilder.NewColumn("Reservation Text1", true,false, "", "", 0, 0, 150));
            }
            if (mResText2)
            {
                // Reservation Text2 shows the raw UserField1 value, with no lookup.
                section.Columns.Add(mBuilder.NewColumn("Reservation Text2", true, false, "", "", 0, 0, 150));
            }
            if (mResType)
            {
                section.Columns.Add(mBuilder.NewColumn("Reservation Type", true, false, "", "", 0, 0, 150));
            }
            if (mResStatus)
            {
                section.Columns.Add(mBuilder.NewColumn("Reservation Status", true, false));
            }
            if (mRemarks)
            {
                section.Columns.Add(mBuilder.NewColumn("Remarks", true, false));
            }
            if (mDiscount)
            {
                // Discount shows the sum of Discount expense transactions for the reservation, as
                // plain text rather than a currency amount.
                section.Columns.Add(mBuilder.NewColumn("Discount", true, false));
            }
            if (mEta)
            {
                // ETA and ETD show either the ETA/ETD times or the start/end times, depending on
                // the Is24Hours flag.
                section.Columns.Add(mBuilder.NewColumn("ETA", true,false));
            }
            if (mEtd)
            {
                section.Columns.Add(mBuilder.NewColumn("ETD", true,false));
            }
            
            // OwnWebReport gets the same flags, so its cells line up with the columns just added.
            // It adds to the instance totals. If this method runs twice on one object, the second
            // report's Grand Total includes the first run's bookings.
            section.Rows.AddRange(OwnWebReport(pStartDate, pEndDate, mTentative, mInHouse, mProvisional, mActiveOut, mConfirmed, mCheckedOut, mArrival, mArrivalAndStayOver, mCaptureDate, mDeparture, mNationality, mBusSource, mCarReg, mBookedBy, mResText1, mResType, mResText2, mRemarks, mEta, mEtd, mProvince, mPayResp, mDiscount, mResStatus));
            report.AddSection(section);

            // The returned report holds the single section built above.
            return report;
        }

        /// <summary>
        /// Returns a fragment that starts with a comma, or an empty string when no flag is set. It
        /// is appended straight after the fixed select list. Each set flag adds one column, except
        /// Car Reg, which adds two: registration 1 and registration 2.
        /// </summary>
        string getExtraFiledsSQLStr(bool mNationality, bool mBusSource, bool mCarReg, bool mBookedBy,
            bool mResText1, bool mResType, bool mResText2, bool mRemarks, bool mEta, bool mEtd, bool mProvince, bool mPayResp, bool mDiscount, bool mResStatus )
        {
            // Starts empty, and each set flag appends a comma-led expression. For example, with
            // Nationality and Car Reg set there are three extra select columns, which the reader
            // turns into two cells.
            string lStr = "";
            if (mNationality)
            {
                // Nationality goes from the reservation's contact to that contact's CountryID and
                // then to the country name. A contact without a country gives NULL. Shared tables
                // are named through GarletorCache.GetSharedTableName, and each resolved name is
                // repeated wherever it qualifies a column.
                lStr = lStr + " , (SELECT " + GarletorCache.GetSharedTableName("SlCountries") + ".Name FROM " + GarletorCache.GetSharedTableName("SlCountries") +
                    " (NOLOCK) WHERE " + GarletorCache.GetSharedTableName("SlCountries") + ".CountryID = (SELECT " + GarletorCache.GetSharedTableName("SdContacts") +
                    ".CountryID FROM " + GarletorCache.GetSharedTableName("SdContacts") + " (NOLOCK) WHERE " + GarletorCache.GetSharedTableName("SdContacts") +
                    ".ContactID = SdReservations.ContactID and " + GarletorCache.GetSharedTableName("SdContacts") + ".ContactID IS NOT NULL)) ";
            }
            if (mBusSource)
            {
                // Business source is the referral name for ReferalID. It is NULL when the
                // reservation has no referral, because the subquery returns no row.
                lStr = lStr + " , (SELECT GarletorReferals.Name FROM GarletorReferals (NOLOCK) WHERE GarletorReferals.ReferalID = SdReservations.ReferalID AND SdReservations.ReferalID IS NOT NULL) ";
            }
            if (mProvince)
            {
                // Province is the contact's postal province. Empty strings are filtered out, so an
                // empty province comes back as NULL, the same as a missing contact.
                lStr = lStr + " , (SELECT C.AddressPostalProv FROM " + GarletorCache.GetSharedTableName("SdContacts") + " C (NOLOCK) "
                          + "WHERE SdReservations.ContactID = C.ContactID AND LEN(C.AddressPostalProv) > 0 AND C.AddressPostalProv IS NOT NULL)";
            }
            // Two columns are selected here, and the reader joins them into one cell as "reg1,
            // reg2".
            if (mCarReg)
            {

                // Each registration is its own scalar subquery against the same contact row,
                // aliased C in both.
                lStr = lStr + " ,(Select CarRegistration1 FROM " + GarletorCache.GetSharedTableName("SdContacts") + " C (NOLOCK) WHERE C.ContactID = SdReservations.ContactID AND SdReservations.ContactID IS NOT NULL) ";
                lStr = lStr + " ,(Select CarRegistration2 FROM " + GarletorCache.GetSharedTableName("SdContacts") + " C (NOLOCK) WHERE C.ContactID = SdReservations.ContactID AND SdReservations.ContactID IS NOT NULL) ";
            }
            if (mBookedBy)
            {
                // The optional Booked By column uses the Other_AccountID account name, and PayResp
                // below uses Agent_AccountID. A NULL account ID matches no row and gives NULL.
                lStr = lStr + " ,(SELECT " + GarletorCache.GetSharedTableName("SdAccounts") + ".Name FROM " + GarletorCache.GetSharedTableName("SdAccounts") +
                    " (NOLOCK) WHERE " + GarletorCache.GetSharedTableName("SdAccounts") + ".AccountID = SdReservations.Other_AccountID) ";
            }
            if (mPayResp)
            {
                lStr = lStr + " , (SELECT " + GarletorCache.GetSharedTableName("SdAccounts") + ".Name FROM " + GarletorCache.GetSharedTableName("SdAccounts") +
                    " (NOLOCK) WHERE " + GarletorCache.GetSharedTableName("SdAccounts") + ".AccountID = SdReservations.Agent_AccountID)";
            }
            if (mResText1)
            {
                // Reservation Text1 selects the market category name. It gives NULL when
                // MarketCategoryID is NULL.
                lStr = lStr + " ,(SELECT " + GarletorCache.GetSharedTableName("GarletorMarketCategories") + ".Name FROM " + GarletorCache.GetSharedTableName("GarletorMarketCategories") +
                    " (NOLOCK) WHERE " + GarletorCache.GetSharedTableName("GarletorMarketCategories") + ".MarketCategoryID = SdReservations.MarketCategoryID " +
                    "AND SdReservations.MarketCategoryID IS NOT NULL)";
            }
            if (mResText2)
            {
                // Text2 is the raw UserField1 column, selected directly.
                lStr = lStr + " ,SdReservations.UserField1";
            }
            if (mResType)
            {
                // Reservation type description, or NULL when the reservation has no type.
                lStr = lStr + " , (SELECT GarletorReservationTypes.Description FROM GarletorReservationTypes (NOLOCK) WHERE GarletorReservationTypes.ReservationTypeID = SdReservations.ReservationTypeID AND SdReservations.ReservationTypeID IS NOT NULL) ";
            }
            if (mResStatus)
            {
                // Reservation status description, looked up from ReservationStatusID.
                lStr = lStr + " , (SELECT GarletorReservationStatuses.Description FROM GarletorReservationStatuses (NOLOCK) WHERE GarletorReservationStatuses.ReservationStatusID = SdReservations.ReservationStatusID AND SdReservations.ReservationStatusID IS NOT NULL ) ";
            }
            if (mRemarks)
            {
                // Remarks are selected as stored and are trimmed by the reader.
                lStr = lStr + " , SdReservations.Remarks";
            }
            // Sums only transactions of the Discount expense type. The result is NULL when there
            // are none, and the reader shows that as text.
            if (mDiscount)
            {
                // The enum value is cast to int and written into the SQL as a number. Here
                // transactions match only on ReservationID, unlike the money subqueries in
                // whereString, which also follow Conf_ReservationID.
                lStr = lStr + " , (SELECT SUM (SdTransactions.Amount) FROM SdTransactions (NOLOCK) WHERE SdTransactions.ExpenseTypeID = " + (int)eExpenseTypes.Discount + " AND SdTransactions.ReservationID = SdReservations.ReservationID)";
            }
            // When Is24Hours is true, the ETA column is used. Otherwise the StartTime column is
            // used.
            if(mEta)
            {
                // DatabaseHandler.SQLBoolean(true) supplies the literal that Is24Hours is compared
                // with. The column names are unqualified and resolve against SdReservations, the
                // only table in the outer FROM.
                lStr = lStr + " , CASE WHEN Is24Hours=" + DatabaseHandler.SQLBoolean(true) + " THEN ETA ELSE StartTime END";
            }
            if(mEtd)
            {
                // ETD follows the same rule: the ETD column when Is24Hours is true, otherwise
                // EndTime.
                lStr = lStr + " , CASE WHEN Is24Hours=" + DatabaseHandler.SQLBoolean(true) + " THEN ETD ELSE EndTime END";
            }
            // The caller appends this directly after FromVenueID with no separator, which is why
            // every piece begins with its own comma.
            return lStr;
        }
        
        /// <summary>
        /// Returns conditions that each start with " AND ". The result is appended after
        /// whereString's WHERE clause, so it cannot be used as a query on its own. A false flag
        /// excludes that status. The Tentative flag tests IsTentative, not the status ID.
        /// </summary>
        string getStatusWhereString(bool mTentative, bool mInHouse, bool mProvisional, bool mActiveOut, bool mConfirmed, bool mCheckedOut)
        {
            // For example, with Tentative and Confirmed false and the other flags true, the result
            // holds three conditions: IsTentative must be false, the status must not be Confirmed,
            // and the status must not be CancelledPending.
            string lStr = "";

            if (!mProvisional)
            {
                // The Provisional flag maps to the Enquiry status ID.
                lStr = lStr + " AND SdReservations.ReservationStatusID <> " + (int)eReservationStatuses.Enquiry;
            }
            if (!mTentative)
            {
                // IsTentative is a separate column from the status. When this flag is false, a
                // tentative booking is removed whatever its status is.
                lStr = lStr + " AND (SdReservations.IsTentative = " + DatabaseHandler.SQLBoolean(false) + ")";
            }
            if (!mConfirmed)
            {
                // Each status exclusion compares ReservationStatusID with the enum value cast to
                // int and written as a number.
                lStr = lStr + " AND SdReservations.ReservationStatusID <> " + (int)eReservationStatuses.Confirmed;
            }
            if (!mInHouse)
            {
                lStr = lStr + " AND SdReservations.ReservationStatusID <> " + (int)eReservationStatuses.InHouse;
            }
            if (!mActiveOut)
            {
                lStr = lStr + " AND SdReservations.ReservationStatusID <> " + (int)eReservationStatuses.ActiveOut;
            }
            if (!mCheckedOut)
            {
                lStr = lStr + " AND SdReservations.ReservationStatusID <> " + (int)eReservationStatuses.CheckedOut;
            }
            

            // CancelledPending is always excluded, whatever flags are passed.
            lStr = lStr + " AND SdReservations.ReservationStatusID <> " + (int)eReservationStatuses.CancelledPending;
            return lStr;
        }
        /// <summary>
        /// Builds the SELECT, FROM and WHERE text, with 31 fixed columns before the optional ones:
        /// nine IDs and dates, the guest name and four contact values, adults, children,
        /// IsConference, rate name, ten money subqueries, username, voucher and FromVenueID. Each
        /// money subquery takes the venue's non-cancelled transactions and links them to the
        /// reservation through ReservationID, or through Conf_ReservationID when that is set.
        /// DISTINCT compares whole rows; the parentheses around ReservationID do not limit it to
        /// that column.
        /// </summary>
        string whereString(int pVenueID, bool mArrival, bool mArrivalAndStayOver, bool mCaptureDate, bool mDeparture, bool mNationality, bool mBusSource, bool mCarReg, bool mBookedBy, bool mResText1,
            bool mResType, bool mResText2, bool mRemarks, bool mEta, bool mEtd, bool mProvince, bool mPayResp, bool mDiscount, bool mResStatus)
        {
            // The phone and email subqueries read the guest contact when there is no other
            // account. When there is one, they read the account's contact instead. The next email
            // column always reads the guest contact. Children are the sum of three child fields.
            string lStr = "SELECT DISTINCT(SdReservations.ReservationID),SdReservations.ProductID,SdReservations.GroupName,SdReservations.Other_AccountID,SdReservations.Agent_AccountID,SdReservations.IntTourOperatorID,SdReservations.DateCreated,SdReservations.DateArrival,SdReservations.DateDepart,"
                + "(SELECT TOP 1 ( " + GarletorCache.GetSharedTableName("SdContacts") + ".Lastname + ' ' + " + GarletorCache.GetSharedTableName("SdContacts") +
                ".Firstname) FROM " + GarletorCache.GetSharedTableName("SdContacts") + " (NOLOCK) WHERE " + GarletorCache.GetSharedTableName("SdContacts") +
                ".ContactID = SdReservations.ContactID),"
                + "(SELECT TOP 1 " + GarletorCache.GetSharedTableName("SdContacts") + ".TelNumberWork FROM " + GarletorCache.GetSharedTableName("SdContacts") +
                " (NOLOCK) WHERE ((" + GarletorCache.GetSharedTableName("SdContacts") + ".ContactID = SdReservations.ContactID) AND (SdReservations.Other_AccountID IS NULL))"
                + " OR ((" + GarletorCache.GetSharedTableName("SdContacts") + ".ContactID = SdReservations.Account_ContactID) AND (SdReservations.Other_AccountID IS NOT NULL))),"
                + "(SELECT TOP 1 " + GarletorCache.GetSharedTableName("SdContacts") + ".TelNumberCell FROM " + GarletorCache.GetSharedTableName("SdContacts") + " (NOLOCK) WHERE ((" + GarletorCache.GetSharedTableName("SdContacts") + ".ContactID = SdReservations.ContactID) AND (SdReservations.Other_AccountID IS NULL))"
                + " OR ((" + GarletorCache.GetSharedTableName("SdContacts") + ".ContactID = SdReservations.Account_ContactID) AND (SdReservations.Other_AccountID IS NOT NULL))),"
                + "(SELECT TOP 1 " + GarletorCache.GetSharedTableName("SdContacts") + ".EmailAddress FROM " + GarletorCache.GetSharedTableName("SdContacts") + " (NOLOCK) WHERE ((" + GarletorCache.GetSharedTableName("SdContacts") + ".ContactID = SdReservations.ContactID) AND (SdReservations.Other_AccountID IS NULL))"
                + " OR ((" + GarletorCache.GetSharedTableName("SdContacts") + ".ContactID = SdReservations.Account_ContactID) AND (SdReservations.Other_AccountID IS NOT NULL))),"
                + "(SELECT TOP 1 " + GarletorCache.GetSharedTableName("SdContacts") + ".EmailAddress FROM " + GarletorCache.GetSharedTableName("SdContacts") + " (NOLOCK) WHERE (" + GarletorCache.GetSharedTableName("SdContacts") + ".ContactID = SdReservations.ContactID)),"
                + "SdReservations.Adults,"
                + "(SdReservations.Child1 + SdReservations.Child2 + SdReservations.Child3),SdReservations.IsConference,(SELECT GarletorRateNames.Name FROM GarletorRateNames (NOLOCK) WHERE GarletorRateNames.RateNameID = SdReservations.RateNameID AND SdReservations.RateNameID IS NOT NULL)";

            //Package Total(Excl. Levies)
            lStr = lStr + ",((SELECT SUM(SdTransactions.Amount)" +
                                                    " FROM SdTransactions AS SdTransactions (NOLOCK) INNER JOIN GarletorProducts (NOLOCK) ON SdTransactions.ProductID=GarletorProducts.ProductID INNER JOIN GarletorProductTypes (NOLOCK) ON GarletorProducts.ProductTypeID=GarletorProductTypes.ProductTypeID" +
                                                    " WHERE SdTransactions.VenueID = " + pVenueID + " AND SdTransactions.Package_RateNameID IS NOT NULL " +
                                                    " AND SdTransactions.Cancel_TransactionID IS NULL AND SdTransactions.ProductID IS NOT NULL AND ((SdTransactions.Conf_ReservationID IS NULL AND SdTransactions.ReservationID = SdReservations.ReservationID) " +
                                                    " OR (SdTransactions.Conf_ReservationID IS NOT NULL AND SdTransactions.Conf_ReservationID = SdReservations.ReservationID)) AND SdTransactions.VenueID = " + pVenueID + "))";
            //Accom
            lStr = lStr + ",(SELECT SUM(SdTransactions.Amount)" +
                                                    " FROM SdTransactions AS SdTransactions (NOLOCK) INNER JOIN GarletorProducts (NOLOCK) ON SdTransactions.ProductID=GarletorProducts.ProductID INNER JOIN GarletorProductTypes (NOLOCK) ON GarletorProducts.ProductTypeID=GarletorProductTypes.ProductTypeID" +
                                                    " WHERE SdTransactions.VenueID = " + pVenueID +
                                                    " AND SdTransactions.Cancel_TransactionID IS NULL AND SdTransactions.ProductID IS NOT NULL AND ((SdTransactions.Conf_ReservationID IS NULL AND SdTransactions.ReservationID = SdReservations.ReservationID) " +
                                                    " OR (SdTransactions.Conf_ReservationID IS NOT NULL AND SdTransactions.Conf_ReservationID = SdReservations.ReservationID)) AND SdTransactions.VenueID = " + pVenueID +
                                                    " AND GarletorProductTypes.ProductTypeType=" + (int)eProductTypeTypes.Accommodation + ")";

            //Conference Room Charges
            lStr = lStr + ",(SELECT SUM(SdTransactions.Amount)" +
                                                    " FROM SdTransactions AS SdTransactions (NOLOCK) INNER JOIN GarletorProducts (NOLOCK) ON SdTransactions.ProductID=GarletorProducts.ProductID INNER JOIN GarletorProductTypes (NOLOCK) ON GarletorProducts.ProductTypeID=GarletorProductTypes.ProductTypeID" +
                                                    " WHERE SdTransactions.VenueID = " + pVenueID +
                                                    " AND SdTransactions.Cancel_TransactionID IS NULL AND SdTransactions.ProductID IS NOT NULL AND ((SdTransactions.Conf_ReservationID IS NULL AND SdTransactions.ReservationID = SdReservations.ReservationID) " +
                                                    " OR (SdTransactions.Conf_ReservationID IS NOT NULL AND SdTransactions.Conf_ReservationID = SdReservations.ReservationID)) AND SdTransactions.VenueID = " + pVenueID +
                                                    " AND GarletorProductTypes.ProductTypeType=" + (int)eProductTypeTypes.Conference + ")";

            //Other Charges
            lStr = lStr + ",(SELECT SUM(SdTransactions.Amount)" +
                                                    " FROM SdTransactions AS SdTransactions (NOLOCK) INNER JOIN GarletorProducts (NOLOCK) ON SdTransactions.ProductID=GarletorProducts.ProductID INNER JOIN GarletorProductTypes (NOLOCK) ON GarletorProducts.ProductTypeID=GarletorProductTypes.ProductTypeID" +
                                                    " WHERE SdTransactions.VenueID = " + pVenueID + " AND SdTransactions.Package_RateNameID IS NULL " +
                                                    " AND SdTransactions.Cancel_TransactionID IS NULL AND SdTransactions.ProductID IS NOT NULL AND ((SdTransactions.Conf_ReservationID IS NULL AND SdTransactions.ReservationID = SdReservations.ReservationID) " +
                                                    " OR (SdTransactions.Conf_ReservationID IS NOT NULL AND SdTransactions.Conf_ReservationID = SdReservations.ReservationID)) AND SdTransactions.VenueID = " + pVenueID +
                                                    " AND (GarletorProductTypes.ProductTypeType<>" + (int)eProductTypeTypes.Accommodation + " AND GarletorProductTypes.ProductTypeType<>" + (int)eProductTypeTypes.Conference + "))";


            //Payments
            lStr = lStr + ",(SELECT isnull(SUM(SdTransactions.Amount), 0)" +
                                                    " FROM SdTransactions AS SdTransactions (NOLOCK) WHERE SdTransactions.VenueID = " + pVenueID +
                                                    " AND SdTransactions.Cancel_TransactionID IS NULL AND SdTransactions.PaymentTypeID IS NOT NULL " +
                                                    " AND ((SdTransactions.Conf_ReservationID IS NULL AND SdTransactions.ReservationID = SdReservations.ReservationID) " +
                                                    " OR (SdTransactions.Conf_ReservationID IS NOT NULL AND SdTransactions.Conf_ReservationID = SdReservations.ReservationID)) AND SdTransactions.VenueID = " + pVenueID + ")" +
                                                    " + (" + SdhDebtor.GetDebtorAlloctionSQL(false, "@DateArrival", "@DateDepart", "SdReservations.ReservationID") + ")";

            //Expenses
            lStr = lStr + ",(SELECT SUM(SdTransactions.Amount)" +
                                                    " FROM SdTransactions AS SdTransactions (NOLOCK) WHERE SdTransactions.VenueID = " + pVenueID +
                                                    " AND SdTransactions.Cancel_TransactionID IS NULL AND SdTransactions.ExpenseTypeID IS NOT NULL " +
                                                    "AND SdTransactions.ExpenseTypeID <> " + (int)eExpenseTypes.Refund +
                                                    " AND SdTransactions.ExpenseTypeID <>" + (int)eExpenseTypes.BillingInstruction +
                                                    " AND SdTransactions.ExpenseTypeID <>" + (int)eExpenseTypes.NationalHolidayLevy +
                                                    " AND SdTransactions.ExpenseTypeID <>" + (int)eExpenseTypes.CreditCardCommission +
                                                    " AND SdTransactions.ExpenseTypeID <>" + (int)eExpenseTypes.ProvincialHolidayLevy +
                                                    " AND ((SdTransactions.Conf_ReservationID IS NULL AND SdTransactions.ReservationID = SdReservations.ReservationID) " +
                                                    " OR (SdTransactions.Conf_ReservationID IS NOT NULL AND SdTransactions.Conf_ReservationID = SdReservations.ReservationID)) AND SdTransactions.VenueID = " + pVenueID + ")";
            //Commissions
            lStr = lStr + ",(SELECT SUM(SdTransactions.Amount)" +
                                                    " FROM SdTransactions AS SdTransactions (NOLOCK) WHERE SdTransactions.VenueID = " + pVenueID +
                                                    " AND SdTransactions.Cancel_TransactionID IS NULL AND SdTransactions.ExpenseTypeID IS NOT NULL AND (SdTransactions.ExpenseTypeID = " + (int)eExpenseTypes.BillingInstruction + " OR SdTransactions.ExpenseTypeID = " + (int)eExpenseTypes.NationalHolidayLevy + " " +
                                                    "OR SdTransactions.ExpenseTypeID = " + (int)eExpenseTypes.CreditCardCommission + " OR SdTransactions.ExpenseTypeID = " + (int)eExpenseTypes.ProvincialHolidayLevy + ")" +
                                                    " AND ((SdTransactions.Conf_ReservationID IS NULL AND SdTransactions.ReservationID = SdReservations.ReservationID) " +
                                                    " OR (SdTransactions.Conf_ReservationID IS NOT NULL AND SdTransactions.Conf_ReservationID = SdReservations.ReservationID)) AND SdTransactions.VenueID = " + pVenueID + ")";
            //Levies
            lStr = lStr + ",(SELECT SUM(SdTransactions.Amount)" +
                                                   " FROM SdTransactions AS SdTransactions (NOLOCK) WHERE SdTransactions.VenueID = " + pVenueID +
                                                   " AND SdTransactions.Cancel_TransactionID IS NULL AND SdTransactions.LevyID IS NOT NULL" +
                                                   " AND ((SdTransactions.Conf_ReservationID IS NULL AND SdTransactions.ReservationID = SdReservations.ReservationID) " +
                                                   " OR (SdTransactions.Conf_ReservationID IS NOT NULL AND SdTransactions.Conf_ReservationID = SdReservations.ReservationID)) AND SdTransactions.VenueID = " + pVenueID + ")";

            //Refunds
            lStr = lStr + ",(SELECT SUM(SdTransactions.Amount)" +
                                                   " FROM SdTransactions AS SdTransactions (NOLOCK) WHERE SdTransactions.VenueID = " + pVenueID +
                                                   " AND SdTransactions.Cancel_TransactionID IS NULL AND SdTransactions.ExpenseTypeID IS NOT NULL" +
                                                   " AND SdTransactions.ExpenseTypeID = " + (int)eExpenseTypes.Refund +
                                                   " AND ((SdTransactions.Conf_ReservationID IS NULL AND SdTransactions.ReservationID = SdReservations.ReservationID) " +
                                                   " OR (SdTransactions.Conf_ReservationID IS NOT NULL AND SdTransactions.Conf_ReservationID = SdReservations.ReservationID)) AND SdTransactions.VenueID = " + pVenueID + ")";

            //Package Extras(Excl. Levies)
            lStr = lStr + ",((SELECT SUM(SdTransactions.Amount)" +
                    " FROM SdTransactions AS SdTransactions (NOLOCK) INNER JOIN GarletorProducts (NOLOCK) ON SdTransactions.ProductID=GarletorProducts.ProductID INNER JOIN GarletorProductTypes (NOLOCK) ON GarletorProducts.ProductTypeID=GarletorProductTypes.ProductTypeID" +
                    " WHERE SdTransactions.VenueID = " + pVenueID + " AND SdTransactions.Package_RateNameID IS NOT NULL " +
                    " AND SdTransactions.Cancel_TransactionID IS NULL AND SdTransactions.ProductID IS NOT NULL AND ((SdTransactions.Conf_ReservationID IS NULL AND SdTransactions.ReservationID = SdReservations.ReservationID) " +
                    " OR (SdTransactions.Conf_ReservationID IS NOT NULL AND SdTransactions.Conf_ReservationID = SdReservations.ReservationID)) AND " +
                    "(GarletorProductTypes.ProductTypeType<>" + (int)eProductTypeTypes.Accommodation + " AND GarletorProductTypes.ProductTypeType<>" + (int)eProductTypeTypes.Conference +
                    ") AND SdTransactions.VenueID = " + pVenueID + "))";

            //get user
            lStr = lStr + ",(SELECT Username FROM SdUsers (NOLOCK) WHERE SdUsers.UserID = SdReservations.UserID)";
            //get voucher
            lStr = lStr + ",(SELECT SdReservations.Voucher)";
            // The Voucher and FromVenueID columns are selected only to keep the positions fixed.
            // The reader steps over both.
            lStr = lStr + ", SdReservations.FromVenueID";

            // The extra columns must come after FromVenueID, because the reader takes them after
            // skipping it.
            lStr = lStr + getExtraFiledsSQLStr(mNationality, mBusSource, mCarReg, mBookedBy, mResText1, mResType, mResText2, mRemarks, mEta, mEtd, mProvince, mPayResp, mDiscount, mResStatus);

            // The money subqueries differ in their filters. Package Total takes packaged
            // transactions with a product. Accom and Conference take those product types, packaged
            // or not. Other Charges takes unpackaged products of any other type, and Package
            // Extras takes packaged products of any other type. Payments adds the debtor
            // allocation SQL to ISNULL of the payment sum. Expenses excludes Refund and four other
            // expense types, which Commissions takes instead. Levies takes rows with a LevyID, and
            // Refunds takes the Refund expense type.
            lStr = lStr + " FROM SdReservations (NOLOCK)";

            //Check which dates to use when selecting the reservations
            if (mArrival)
            {
                // Both ends are inclusive. The parameters hold dates only, so an end date of the
                // 10th matches arrivals at midnight on the 10th.
                lStr = lStr + " WHERE SdReservations.DateArrival>=@DateArrival AND SdReservations.DateArrival<=@DateDepart";
            }
            else if (mArrivalAndStayOver)
            {
                // Matches stays that overlap the range. A stay must depart after the start and
                // arrive on or before the end. For example, a booking from the 1st to the 5th is
                // included for a range of the 4th to the 10th. It is excluded when the range
                // starts on the 5th.
                lStr = lStr + " WHERE SdReservations.DateDepart>@DateArrival AND SdReservations.DateArrival<=@DateDepart";
            }
            else if (mDeparture)
            {
                // The departure branch includes both ends on DateDepart, compared with midnight
                // values, in the same way as the arrival branch.
                lStr = lStr + " WHERE SdReservations.DateDepart>=@DateArrival AND SdReservations.DateDepart<=@DateDepart";
            }
            else if (mCaptureDate)
            {
                // The branches are tried in the order arrival, arrival-and-stay-over, departure,
                // capture date, and only the first set flag applies. The capture branch uses an
                // exclusive bound one day past the end. With an end date of the 10th, a booking
                // created at 23:59 on the 10th is included.
                lStr = lStr + " WHERE SdReservations.DateCreated>=@DateArrival AND SdReservations.DateCreated<DATEADD(day, 1, @DateDepart)";
            }
            // This must begin with AND, because it follows the WHERE added by one of the date
            // branches above.
            lStr = lStr + " AND SdReservations.IsActive=" + DatabaseHandler.SQLBoolean(true) + " AND SdReservations.NoShow=" + DatabaseHandler.SQLBoolean(false)
                + " AND SdReservations.TempStorage=" + DatabaseHandler.SQLBoolean(false) + " AND SdReservations.VenueID=" + pVenueID;
            // This duplicates the CancelledPending exclusion that getStatusWhereString always
            // adds.
            lStr = lStr + " AND SdReservations.ReservationStatusID <>" + (int)eReservationStatuses.CancelledPending;
            // A booking counts for this venue when FromVenueID matches it. When FromVenueID is
            // NULL, the booking's own VenueID must match instead. Only bookings flagged
            // FromOwnWebsite qualify, and their web number must contain "S-".
            lStr = lStr + " AND ((SdReservations.FromVenueID IS NOT NULL AND SdReservations.FromVenueID = " + pVenueID + ") OR " +
                                 " (SdReservations.FromVenueID IS NULL AND SdReservations.VenueID = " + pVenueID + ")) AND FromOwnWebsite = " + DatabaseHandler.SQLBoolean(true)
                                            + " AND WebResNumber IS NOT NULL AND WebResNumber LIKE '%S-%'";

            // The returned text ends inside the WHERE clause, so the caller can append the status
            // conditions and the ORDER BY.
            return lStr;
        }
        /// <summary>
        /// Runs the query and returns one row per reservation. It then adds three summary rows:
        /// Total for this call, Grand Total across calls on this instance, and Grand Total Charges.
        /// The cells are read strictly by position through lCol.
        /// </summary>
        public List<Report.Row> OwnWebReport(
            DateTime pStartDate, DateTime pEndDate, bool mTentative, bool mInHouse, bool mProvisional, bool mActiveOut, bool mConfirmed, bool mCheckedOut,
            bool mArrival, bool mArrivalAndStayOver, bool mCaptureDate, bool mDeparture, bool mNationality, bool mBusSource, bool mCarReg, bool mBookedBy, bool mResText1,
            bool mResType, bool mResText2, bool mRemarks, bool mEta, bool mEtd, bool mProvince, bool mPayResp, bool mDiscount, bool mResStatus)
        {
            // Data rows are added in query order, and the three summary rows follow them.
            List<Report.Row> rows = new List<Report.Row>();

            int lProductID = 0;
            // Overwritten from the first column of each row before it is used, so the starting
            // value is never shown.
            int lReservationID = -1;
            int lAdults = 0, lChilds = 0;
            int lNightsStayed = 0;
            string lGroupName = "";
            string lBookedBy = "", lOtherCompany = "", lIntTourOperator = "";
            
            // The three dates are assigned from every row before use, so they need no starting
            // value.
            DateTime lDateCreated;
            DateTime lDateArrival;
            DateTime lDateDepart;
            
            // Per-row amounts are overwritten for each result row and then added into the per-call
            // totals.
            decimal lPackage = 0.0m;
            decimal lAccom = 0.0m;
            decimal lPackageExtra = 0.0m;
            decimal lConf = 0.0m;
            decimal lNonTaxCharges = 0.0m;
            decimal lPayments = 0.0m;
            decimal lExpenses = 0.0m;
            decimal lRefund = 0.0m;
            decimal lLevies = 0.0m;
            decimal lCommissions = 0.0m;
            decimal lBeds = 0.0m;
            // Per-call totals start at zero on every call. They fill the Total row and are then
            // added into the instance totals.
            decimal lTotalPackage = 0.0m;
            decimal lTotalPackageExtras = 0.0m;
            decimal lTotalAccom = 0.0m;
            decimal lTotalConf = 0.0m;
            decimal lTotalCharges = 0.0m;
            decimal lTotalPayments = 0.0m;
            decimal lTotalExpenses = 0.0m;
            decimal lTotalRefund = 0.0m;
            decimal lTotalLevies = 0.0m;
            decimal lTotalCommissions = 0.0m;
            decimal lTotalBeds = 0.0m;
            decimal lTotalRooms = 0.0m;
            int lTotalAdults = 0;
            int lTotalChildren = 0;
            try
            {
                // The two parameters carry the range bounds. whereString's date branches and the
                // debtor allocation SQL in the Payments column both refer to them by these names.
                List<BelraBex.Structs.DBParam> lParams = new List<BelraBex.Structs.DBParam>();
                BelraBex.Structs.DBParam lParam = new BelraBex.Structs.DBParam();
                // Times are removed, so both bounds are at midnight.
                lParam.Name = "@DateArrival"; lParam.DBType = System.Data.DbType.DateTime; lParam.Value = pStartDate.Date;
                lParams.Add(lParam);

                // The end date also goes through .Date, so an end of 18:00 on the 10th becomes
                // midnight on the 10th.
                lParam.Name = "@DateDepart"; lParam.DBType = System.Data.DbType.DateTime; lParam.Value = pEndDate.Date;
                lParams.Add(lParam);

                // The status conditions and the ORDER BY are appended after whereString, so they
                // extend its WHERE clause.
                DataTable dataTable = HelperClass.GetDataSetTable(HelperClass.GetDataSet2(whereString(GarletorCache.ActiveVenue.VenueID, mArrival, mArrivalAndStayOver,
                    mCaptureDate, mDeparture, mNationality, mBusSource, mCarReg, mBookedBy, mResText1, mResType, mResText2, mRemarks, mEta, mEtd, mProvince, mPayResp, mDiscount, mResStatus) + getStatusWhereString(mTentative, mInHouse, mProvisional, mActiveOut, mConfirmed, mCheckedOut) + " ORDER BY SdReservations.FromVenueID", lParams));

                // Rows come back ordered by FromVenueID. In SQL Server's ascending order, NULL
                // FromVenueID values come first.
                foreach (DataRow dataRow in dataTable.Rows)
                {
                    // lCol restarts at zero for every row.
                    int lCol = 0;
                    // lCol moves forward once for each column read. Every read below must stay in
                    // step with the select list in whereString.
                    lReservationID = SBase.Utils.SQLObjectGetId(dataRow[lCol++]);
                    // ProductID is read second, but the product cells are written first, because
                    // cells follow the header order.
                    lProductID = SBase.Utils.SQLObjectGetId(dataRow[lCol++]);
                    // The group name is trimmed. Most of the strings read later are trimmed as
                    // well, apart from the five contact strings.
                    lGroupName = SBase.Utils.SQLObjectGetString(dataRow[lCol++]).Trim();

                    // These three IDs are turned into names through separate lookups, one call
                    // each per row. An empty name is shown as "<Guest>" or "<Unspecified>".
                    lOtherCompany = GarletorAccount.GetName(SBase.Utils.SQLObjectGetId(dataRow[lCol++]));
                    lBookedBy = GarletorAccount.GetName(SBase.Utils.SQLObjectGetId(dataRow[lCol++]));
                    lIntTourOperator = GarletorAccount.GetName(SBase.Utils.SQLObjectGetId(dataRow[lCol++]));

                    // The three dates are kept for display and for the night count further down.
                    lDateCreated = SBase.Utils.SQLObjectGetDateTime(dataRow[lCol++]);
                    lDateArrival = SBase.Utils.SQLObjectGetDateTime(dataRow[lCol++]);
                    lDateDepart = SBase.Utils.SQLObjectGetDateTime(dataRow[lCol++]);

                    // A fresh row is created for each result row. Its cells must be added in
                    // exactly the header column order.
                    Report.Row row = mBuilder.NewRow();

                    row.Cells.Add(mBuilder.NewCell(SdhProducts.GetProductName(lProductID)));
                    row.Cells.Add(mBuilder.NewCell(SdhProducts.GetProductDescription(lProductID)));
                    row.Cells.Add(mBuilder.NewCell(SdhProducts.GetProductTypeName(lProductID)));
                    row.Cells.Add(mBuilder.NewCell(lGroupName));
                    row.Cells.Add(mBuilder.NewCell(lOtherCompany == "" ? "<Guest>" : lOtherCompany));
                    row.Cells.Add(mBuilder.NewCell(lBookedBy == "" ? "<Guest>" : lBookedBy));
                    row.Cells.Add(mBuilder.NewCell(lIntTourOperator == "" ? "<Unspecified>" : lIntTourOperator));
                    // The reservation ID goes into the Folio column.
                    row.Cells.Add(mBuilder.NewCell(lReservationID.ToString()));
                    // Dates are formatted as day/month/year, whatever the current culture.
                    row.Cells.Add(mBuilder.NewCell(lDateCreated.ToString("dd/MM/yyyy")));
                    row.Cells.Add(mBuilder.NewCell(lDateArrival.ToString("dd/MM/yyyy")));
                    row.Cells.Add(mBuilder.NewCell(lDateDepart.ToString("dd/MM/yyyy")));
                    // Five string columns are read in select order: guest name, work phone, cell
                    // phone, contact email and guest email. They are written without trimming.
                    row.Cells.Add(mBuilder.NewCell(SBase.Utils.SQLObjectGetString(dataRow[lCol++])));
                    row.Cells.Add(mBuilder.NewCell(SBase.Utils.SQLObjectGetString(dataRow[lCol++])));
                    row.Cells.Add(mBuilder.NewCell(SBase.Utils.SQLObjectGetString(dataRow[lCol++])));
                    row.Cells.Add(mBuilder.NewCell(SBase.Utils.SQLObjectGetString(dataRow[lCol++])));
                    row.Cells.Add(mBuilder.NewCell(SBase.Utils.SQLObjectGetString(dataRow[lCol++])));

                    // These values are converted with Convert.ToInt16, so a NULL in either column
                    // would throw.
                    lAdults = Convert.ToInt16(dataRow[lCol++]);
                    lChilds = Convert.ToInt16(dataRow[lCol++]);

                    // Head counts are added to the per-call totals before their cells are written.
                    lTotalAdults += lAdults;
                    lTotalChildren += lChilds;

                    // Conference bookings get blank bed-night and room-night cells, and they add
                    // nothing to those totals.
                    bool lIsConf = Convert.ToBoolean(dataRow[lCol++]);

                    // Adults and children are written after the IsConference read, because the
                    // cell order puts them next. The flag itself produces no cell.
                    row.Cells.Add(mBuilder.NewCell(lAdults.ToString()));
                    row.Cells.Add(mBuilder.NewCell(lChilds.ToString()));
                    // The rate name is the select column after IsConference. It fills Rate/Package
                    // sold.
                    row.Cells.Add(mBuilder.NewCell(SBase.Utils.SQLObjectGetString(dataRow[lCol++]).Trim()));

                    // These amounts are read in a fixed order that must follow the order of the
                    // subqueries in whereString. The cells are written below in a different order,
                    // set by the header columns.
                    lPackage = SBase.Utils.SQLObjectGetDecimal(dataRow[lCol++]);
                    lAccom = SBase.Utils.SQLObjectGetDecimal(dataRow[lCol++]);
                    lConf = SBase.Utils.SQLObjectGetDecimal(dataRow[lCol++]);
                    lNonTaxCharges = SBase.Utils.SQLObjectGetDecimal(dataRow[lCol++]);
                    lPayments = SBase.Utils.SQLObjectGetDecimal(dataRow[lCol++]);
                    lExpenses = SBase.Utils.SQLObjectGetDecimal(dataRow[lCol++]);
                    lRefund = SBase.Utils.SQLObjectGetDecimal(dataRow[lCol++]);
                    lLevies = SBase.Utils.SQLObjectGetDecimal(dataRow[lCol++]);
                    lCommissions = SBase.Utils.SQLObjectGetDecimal(dataRow[lCol++]);
                    lPackageExtra = SBase.Utils.SQLObjectGetDecimal(dataRow[lCol++]);
                    
                    // Each amount read is added to its per-call total. Total and Nett Revenue are
                    // not summed; the Total row recomputes them from these totals.
                    lTotalPackage += lPackage;
                    lTotalPackageExtras += lPackageExtra;
                    lTotalAccom += lAccom;
                    lTotalConf += lConf;
                    lTotalCharges += lNonTaxCharges;
                    lTotalPayments += lPayments;
                    lTotalExpenses += lExpenses;
                    lTotalRefund += lRefund;
                    lTotalLevies += lLevies;
                    lTotalCommissions += lCommissions;
                    
                    // Each amount is formatted with the venue's currency symbol as literal text,
                    // followed by a grouped two-decimal number. For example, 1234.5 with symbol
                    // "$" shows "$ 1,234.50", and -1050 shows "-$ 1,050.00". Separators follow the
                    // current culture.
                    row.Cells.Add(mBuilder.NewCell(lPackage.ToString(GarletorCache.ActiveVenue.CurrencySymbol + " #,##0.00"), -1, Report.EntityTypeEnum.None, false, false, "", "", 0, ReportBuilder.HorizontalAlignment.Right));
                    row.Cells.Add(mBuilder.NewCell(lAccom.ToString(GarletorCache.ActiveVenue.CurrencySymbol + " #,##0.00"), -1, Report.EntityTypeEnum.None, false, false, "", "", 0, ReportBuilder.HorizontalAlignment.Right));
                    row.Cells.Add(mBuilder.NewCell(lPackageExtra.ToString(GarletorCache.ActiveVenue.CurrencySymbol + " #,##0.00"), -1, Report.EntityTypeEnum.None, false, false, "", "", 0, ReportBuilder.HorizontalAlignment.Right));
                    row.Cells.Add(mBuilder.NewCell(lConf.ToString(GarletorCache.ActiveVenue.CurrencySymbol + " #,##0.00"), -1, Report.EntityTypeEnum.None, false, false, "", "", 0, ReportBuilder.HorizontalAlignment.Right));
                    row.Cells.Add(mBuilder.NewCell(lNonTaxCharges.ToString(GarletorCache.ActiveVenue.CurrencySymbol + " #,##0.00"), -1, Report.EntityTypeEnum.None, false, false, "", "", 0, ReportBuilder.HorizontalAlignment.Right));
                    // Cells follow the header: Levies comes before Payments here, although levies
                    // were read after payments.
                    row.Cells.Add(mBuilder.NewCell(lLevies.ToString(GarletorCache.ActiveVenue.CurrencySymbol + " #,##0.00"), -1, Report.EntityTypeEnum.None, false, false, "", "", 0, ReportBuilder.HorizontalAlignment.Right));
                    row.Cells.Add(mBuilder.NewCell(lPayments.ToString(GarletorCache.ActiveVenue.CurrencySymbol + " #,##0.00"), -1, Report.EntityTypeEnum.None, false, false, "", "", 0, ReportBuilder.HorizontalAlignment.Right));
                    row.Cells.Add(mBuilder.NewCell(lExpenses.ToString(GarletorCache.ActiveVenue.CurrencySymbol + " #,##0.00"), -1, Report.EntityTypeEnum.None, false, false, "", "", 0, ReportBuilder.HorizontalAlignment.Right));
                    row.Cells.Add(mBuilder.NewCell(lRefund.ToString(GarletorCache.ActiveVenue.CurrencySymbol + " #,##0.00"), -1, Report.EntityTypeEnum.None, false, false, "", "", 0, ReportBuilder.HorizontalAlignment.Right));
                    row.Cells.Add(mBuilder.NewCell(lCommissions.ToString(GarletorCache.ActiveVenue.CurrencySymbol + " #,##0.00"), -1, Report.EntityTypeEnum.None, false, false, "", "", 0, ReportBuilder.HorizontalAlignment.Right));
                    // The Total column sums nine figures, including payments and refunds. The
                    // package total is left out. For example, accommodation 1000, levies 50 and
                    // payments -1050 give a Total of 0, assuming payments are stored as negative
                    // amounts.
                    row.Cells.Add(mBuilder.NewCell((lAccom + lConf + lNonTaxCharges + lPayments + lExpenses + lLevies + lCommissions + lPackageExtra + lRefund).ToString(GarletorCache.ActiveVenue.CurrencySymbol + " #,##0.00"), -1, Report.EntityTypeEnum.None, false, false, "", "", 0, ReportBuilder.HorizontalAlignment.Right));
                    // Nett Revenue is the Total without payments and refunds. With the figures
                    // above, it is 1050.
                    row.Cells.Add(mBuilder.NewCell((lAccom + lConf + lNonTaxCharges + lCommissions  + lLevies + lExpenses + lPackageExtra).ToString(GarletorCache.ActiveVenue.CurrencySymbol + " #,##0.00"), -1, Report.EntityTypeEnum.None, false, false, "", "", 0, ReportBuilder.HorizontalAlignment.Right));

                    //Bed Nights
                    if (!lIsConf)
                    {
                        // Counts calendar days between arrival and departure. For example,
                        // arriving on the 1st and leaving on the 4th gives 3 room nights. With 2
                        // adults and 1 child, that is 9 bed nights.
                        lNightsStayed = (lDateDepart.Date - lDateArrival.Date).Days;
                        // A departure on the arrival date gives 0 nights and 0 bed nights. The
                        // product is cast from int to decimal.
                        lBeds = (decimal)((lAdults + lChilds) * lNightsStayed);
                        row.Cells.Add(mBuilder.NewCell(lBeds.ToString(), -1, Report.EntityTypeEnum.None, false, false, "", "", 0, ReportBuilder.HorizontalAlignment.Center));
                        row.Cells.Add(mBuilder.NewCell(lNightsStayed.ToString(), -1, Report.EntityTypeEnum.None, false, false, "", "", 0, ReportBuilder.HorizontalAlignment.Center));

                        // The totals recompute the same product rather than reuse lBeds. Both give
                        // the same number.
                        lTotalBeds += (decimal)((lAdults + lChilds) * lNightsStayed);
                        lTotalRooms += (decimal)lNightsStayed;
                    }
                    else
                    {
                        // Two blank cells keep the Username cell in its own column.
                        row.Cells.Add(mBuilder.NewCell(""));
                        row.Cells.Add(mBuilder.NewCell(""));
                    }

                    // Username is the select column after Package Extras.
                    row.Cells.Add(mBuilder.NewCell(SBase.Utils.SQLObjectGetString(dataRow[lCol++]).Trim()));
                    // The Voucher and FromVenueID columns are selected but not shown.
                    lCol++; //Disregard voucher
                    // Skipping both columns leaves lCol at index 31, the first optional column.
                    lCol++; //Disregard from venue

                    if (mNationality)
                    {
                        // Optional cells are added only for set flags, in the same order as the
                        // header and the SQL fragment.
                        row.Cells.Add(mBuilder.NewCell(SBase.Utils.SQLObjectGetString(dataRow[lCol++]).Trim()));
                    }
                    if (mBusSource)
                    {
                        row.Cells.Add(mBuilder.NewCell(SBase.Utils.SQLObjectGetString(dataRow[lCol++]).Trim()));
                    }
                    if (mProvince)
                    {
                        row.Cells.Add(mBuilder.NewCell(SBase.Utils.SQLObjectGetString(dataRow[lCol++]).Trim()));
                    }
                    if (mCarReg)
                    {

                        // The second registration is always read as well, so lCol moves past both
                        // columns.
                        string lStr5 = SBase.Utils.SQLObjectGetString(dataRow[lCol++]).Trim();
                        lStr5 = lStr5 + (dataRow[lCol] == null ? "" : ", " + SBase.Utils.SQLObjectGetString(dataRow[lCol]).Trim());
                        // For example, registrations "A" and "B" give the cell "A, B".
                        row.Cells.Add(mBuilder.NewCell((lStr5)));
                        // lCol is moved forward here rather than inside the index above, so the
                        // second registration column is used once.
                        lCol++;
                    }
                    if (mBookedBy)
                    {
                        // The fallback "Guest" applies only if the string helper returns null. An
                        // empty name gives an empty cell.
                        row.Cells.Add(mBuilder.NewCell(SBase.Utils.SQLObjectGetString(dataRow[lCol]) == null ? "Guest" : SBase.Utils.SQLObjectGetString(dataRow[lCol]).Trim()));
                        // The index moves forward only after both reads of the same column.
                        lCol++;
                    }
                    if (mPayResp)
                    {
                        row.Cells.Add(mBuilder.NewCell(SBase.Utils.SQLObjectGetString(dataRow[lCol]) == null ? "Guest" : SBase.Utils.SQLObjectGetString(dataRow[lCol]).Trim()));
                        lCol++;
                    }
                    if (mResText1)
                    {
                        // Text1 comes before Text2, as in the SQL fragment, although the method
                        // parameters list ResType between them.
                        row.Cells.Add(mBuilder.NewCell(SBase.Utils.SQLObjectGetString(dataRow[lCol++]).Trim()));
                    }
                    if (mResText2)
                    {
                        row.Cells.Add(mBuilder.NewCell(SBase.Utils.SQLObjectGetString(dataRow[lCol++]).Trim()));
                    }
                    if (mResType)
                    {
                        row.Cells.Add(mBuilder.NewCell(SBase.Utils.SQLObjectGetString(dataRow[lCol++]).Trim()));
                    }
                    if (mResStatus)
                    {
                        row.Cells.Add(mBuilder.NewCell(SBase.Utils.SQLObjectGetString(dataRow[lCol++]).Trim()));
                    }
                    if (mRemarks)
                    {
                        row.Cells.Add(mBuilder.NewCell(SBase.Utils.SQLObjectGetString(dataRow[lCol++]).Trim()));
                    }
                    if (mDiscount)
                    {
                        // The discount sum is shown through the string helper, not with the
                        // currency format used for the other amounts.
                        row.Cells.Add(mBuilder.NewCell(SBase.Utils.SQLObjectGetString(dataRow[lCol++]).Trim()));
                    }
                    if(mEta)
                    {
                        // ETA and ETD show whatever text the string helper makes of the selected
                        // value.
                        row.Cells.Add(mBuilder.NewCell(SBase.Utils.SQLObjectGetString(dataRow[lCol++]).Trim()));
                    }
                    if(mEtd)
                    {
                        row.Cells.Add(mBuilder.NewCell(SBase.Utils.SQLObjectGetString(dataRow[lCol++]).Trim()));
                    }
                    // The row is added after its optional cells, so within one call every data row
                    // has the same cell count.
                    rows.Add(row);
                }

                // Total
                Report.Row rSpacer = mBuilder.NewRow(-1, Report.EntityTypeEnum.None, true);
                rows.Add(rSpacer);
                
                // The per-call totals are added to the instance totals before the Grand Total row
                // is built, so the grand total includes this call.
                mTotalPackage += lTotalPackage;
                mTotalAccom += lTotalAccom;
                mTotalPackageExtras += lTotalPackageExtras;
                mTotalConf += lTotalConf;
                mTotalCharges += lTotalCharges;
                mTotalPayments += lTotalPayments;
                mTotalExpenses += lTotalExpenses;
                mTotalRefund += lTotalRefund;
                mTotalLevies += lTotalLevies;
                mTotalCommissions += lTotalCommissions;
                mTotalBeds += lTotalBeds;
                mTotalRooms += lTotalRooms;
                mTotalAdults += lTotalAdults;
                mTotalChildren += lTotalChildren;

                // Fifteen blanks put the "Total" label in the 16th column. Adult and Child then
                // follow it directly.
                rSpacer.Cells.Add(mBuilder.NewCell(""));
                rSpacer.Cells.Add(mBuilder.NewCell(""));
                rSpacer.Cells.Add(mBuilder.NewCell(""));
                rSpacer.Cells.Add(mBuilder.NewCell(""));
                rSpacer.Cells.Add(mBuilder.NewCell(""));
                rSpacer.Cells.Add(mBuilder.NewCell(""));
                rSpacer.Cells.Add(mBuilder.NewCell(""));
                rSpacer.Cells.Add(mBuilder.NewCell(""));
                rSpacer.Cells.Add(mBuilder.NewCell(""));
                rSpacer.Cells.Add(mBuilder.NewCell(""));
                rSpacer.Cells.Add(mBuilder.NewCell(""));
                rSpacer.Cells.Add(mBuilder.NewCell(""));
                rSpacer.Cells.Add(mBuilder.NewCell(""));
                rSpacer.Cells.Add(mBuilder.NewCell(""));
                rSpacer.Cells.Add(mBuilder.NewCell(""));
                rSpacer.Cells.Add(mBuilder.NewCell("Total"));
                // Adult and child totals are integers formatted with "0", so they have no
                // grouping.
                rSpacer.Cells.Add(mBuilder.NewCell(lTotalAdults.ToString("0")));
                rSpacer.Cells.Add(mBuilder.NewCell(lTotalChildren.ToString("0")));
                // A blank sits under Rate/Package sold, and the money totals then follow in header
                // order.
                rSpacer.Cells.Add(mBuilder.NewCell(""));
                // Package Total appears in this row, although the Total and Nett Revenue sums
                // below leave it out.
                rSpacer.Cells.Add(mBuilder.NewCell(lTotalPackage.ToString(GarletorCache.ActiveVenue.CurrencySymbol + " #,##0.00"), -1, Report.EntityTypeEnum.None, false, false, "", "", 0, ReportBuilder.HorizontalAlignment.Right));
                rSpacer.Cells.Add(mBuilder.NewCell(lTotalAccom.ToString(GarletorCache.ActiveVenue.CurrencySymbol + " #,##0.00"), -1, Report.EntityTypeEnum.None, false, false, "", "", 0, ReportBuilder.HorizontalAlignment.Right));
                rSpacer.Cells.Add(mBuilder.NewCell(lTotalPackageExtras.ToString(GarletorCache.ActiveVenue.CurrencySymbol + " #,##0.00"), -1, Report.EntityTypeEnum.None, false, false, "", "", 0, ReportBuilder.HorizontalAlignment.Right));
                rSpacer.Cells.Add(mBuilder.NewCell(lTotalConf.ToString(GarletorCache.ActiveVenue.CurrencySymbol + " #,##0.00"), -1, Report.EntityTypeEnum.None, false, false, "", "", 0, ReportBuilder.HorizontalAlignment.Right));
                rSpacer.Cells.Add(mBuilder.NewCell(lTotalCharges.ToString(GarletorCache.ActiveVenue.CurrencySymbol + " #,##0.00"), -1, Report.EntityTypeEnum.None, false, false, "", "", 0, ReportBuilder.HorizontalAlignment.Right));
                rSpacer.Cells.Add(mBuilder.NewCell(lTotalLevies.ToString(GarletorCache.ActiveVenue.CurrencySymbol + " #,##0.00"), -1, Report.EntityTypeEnum.None, false, false, "", "", 0, ReportBuilder.HorizontalAlignment.Right));
                rSpacer.Cells.Add(mBuilder.NewCell(lTotalPayments.ToString(GarletorCache.ActiveVenue.CurrencySymbol + " #,##0.00"), -1, Report.EntityTypeEnum.None, false, false, "", "", 0, ReportBuilder.HorizontalAlignment.Right));
                rSpacer.Cells.Add(mBuilder.NewCell(lTotalExpenses.ToString(GarletorCache.ActiveVenue.CurrencySymbol + " #,##0.00"), -1, Report.EntityTypeEnum.None, false, false, "", "", 0, ReportBuilder.HorizontalAlignment.Right));
                rSpacer.Cells.Add(mBuilder.NewCell(lTotalRefund.ToString(GarletorCache.ActiveVenue.CurrencySymbol + " #,##0.00"), -1, Report.EntityTypeEnum.None, false, false, "", "", 0, ReportBuilder.HorizontalAlignment.Right));
                rSpacer.Cells.Add(mBuilder.NewCell(lTotalCommissions.ToString(GarletorCache.ActiveVenue.CurrencySymbol + " #,##0.00"), -1, Report.EntityTypeEnum.None, false, false, "", "", 0, ReportBuilder.HorizontalAlignment.Right));
                // These use the same formulas as the per-row Total and Nett Revenue cells, applied
                // to the summed values.
                rSpacer.Cells.Add(mBuilder.NewCell((lTotalAccom + lTotalConf + lTotalCharges + lTotalPayments + lTotalExpenses + lTotalLevies + lTotalCommissions + lTotalPackageExtras + lTotalRefund).ToString(GarletorCache.ActiveVenue.CurrencySymbol + " #,##0.00"), -1, Report.EntityTypeEnum.None, false, false, "", "", 0, ReportBuilder.HorizontalAlignment.Right));
                rSpacer.Cells.Add(mBuilder.NewCell((lTotalAccom + lTotalConf + lTotalCharges + lTotalCommissions + lTotalLevies + lTotalExpenses + lTotalPackageExtras).ToString(GarletorCache.ActiveVenue.CurrencySymbol + " #,##0.00"), -1, Report.EntityTypeEnum.None, false, false, "", "", 0, ReportBuilder.HorizontalAlignment.Right));
                // Bed and room totals use the default decimal formatting, with no currency symbol.
                rSpacer.Cells.Add(mBuilder.NewCell(lTotalBeds.ToString(), -1, Report.EntityTypeEnum.None, false, false, "", "", 0, ReportBuilder.HorizontalAlignment.Center));
                rSpacer.Cells.Add(mBuilder.NewCell(lTotalRooms.ToString(), -1, Report.EntityTypeEnum.None, false, false, "", "", 0, ReportBuilder.HorizontalAlignment.Center));

                // Grand Total
                rSpacer = mBuilder.NewRow(-1, Report.EntityTypeEnum.None, true);
                rows.Add(rSpacer);

                rSpacer.Cells.Add(mBuilder.NewCell(""));
                rSpacer.Cells.Add(mBuilder.NewCell(""));
                rSpacer.Cells.Add(mBuilder.NewCell(""));
                rSpacer.Cells.Add(mBuilder.NewCell(""));
                rSpacer.Cells.Add(mBuilder.NewCell(""));
                rSpacer.Cells.Add(mBuilder.NewCell(""));
                rSpacer.Cells.Add(mBuilder.NewCell(""));
                rSpacer.Cells.Add(mBuilder.NewCell(""));
                rSpacer.Cells.Add(mBuilder.NewCell(""));
                rSpacer.Cells.Add(mBuilder.NewCell(""));
                rSpacer.Cells.Add(mBuilder.NewCell(""));
                rSpacer.Cells.Add(mBuilder.NewCell(""));
                rSpacer.Cells.Add(mBuilder.NewCell(""));
                rSpacer.Cells.Add(mBuilder.NewCell(""));
                rSpacer.Cells.Add(mBuilder.NewCell(""));
                rSpacer.Cells.Add(mBuilder.NewCell("Grand Total"));
                // mTotalAdults includes every call made on this instance, this one among them.
                rSpacer.Cells.Add(mBuilder.NewCell(mTotalAdults.ToString("0")));
                rSpacer.Cells.Add(mBuilder.NewCell(mTotalChildren.ToString("0")));
                rSpacer.Cells.Add(mBuilder.NewCell(""));
                rSpacer.Cells.Add(mBuilder.NewCell(mTotalPackage.ToString(GarletorCache.ActiveVenue.CurrencySymbol + " #,##0.00"), -1, Report.EntityTypeEnum.None, false, false, "", "", 0, ReportBuilder.HorizontalAlignment.Right));
                rSpacer.Cells.Add(mBuilder.NewCell(mTotalAccom.ToString(GarletorCache.ActiveVenue.CurrencySymbol + " #,##0.00"), -1, Report.EntityTypeEnum.None, false, false, "", "", 0, ReportBuilder.HorizontalAlignment.Right));
                rSpacer.Cells.Add(mBuilder.NewCell(mTotalPackageExtras.ToString(GarletorCache.ActiveVenue.CurrencySymbol + " #,##0.00"), -1, Report.EntityTypeEnum.None, false, false, "", "", 0, ReportBuilder.HorizontalAlignment.Right));
                rSpacer.Cells.Add(mBuilder.NewCell(mTotalConf.ToString(GarletorCache.ActiveVenue.CurrencySymbol + " #,##0.00"), -1, Report.EntityTypeEnum.None, false, false, "", "", 0, ReportBuilder.HorizontalAlignment.Right));
                rSpacer.Cells.Add(mBuilder.NewCell(mTotalCharges.ToString(GarletorCache.ActiveVenue.CurrencySymbol + " #,##0.00"), -1, Report.EntityTypeEnum.None, false, false, "", "", 0, ReportBuilder.HorizontalAlignment.Right));
                rSpacer.Cells.Add(mBuilder.NewCell(mTotalLevies.ToString(GarletorCache.ActiveVenue.CurrencySymbol + " #,##0.00"), -1, Report.EntityTypeEnum.None, false, false, "", "", 0, ReportBuilder.HorizontalAlignment.Right));
                rSpacer.Cells.Add(mBuilder.NewCell(mTotalPayments.ToString(GarletorCache.ActiveVenue.CurrencySymbol + " #,##0.00"), -1, Report.EntityTypeEnum.None, false, false, "", "", 0, ReportBuilder.HorizontalAlignment.Right));
                rSpacer.Cells.Add(mBuilder.NewCell(mTotalExpenses.ToString(GarletorCache.ActiveVenue.CurrencySymbol + " #,##0.00"), -1, Report.EntityTypeEnum.None, false, false, "", "", 0, ReportBuilder.HorizontalAlignment.Right));
                rSpacer.Cells.Add(mBuilder.NewCell(mTotalRefund.ToString(GarletorCache.ActiveVenue.CurrencySymbol + " #,##0.00"), -1, Report.EntityTypeEnum.None, false, false, "", "", 0, ReportBuilder.HorizontalAlignment.Right));
                rSpacer.Cells.Add(mBuilder.NewCell(mTotalCommissions.ToString(GarletorCache.ActiveVenue.CurrencySymbol + " #,##0.00"), -1, Report.EntityTypeEnum.None, false, false, "", "", 0, ReportBuilder.HorizontalAlignment.Right));
                // The Total and Nett Revenue formulas are the same as before, applied here to the
                // instance totals.
                rSpacer.Cells.Add(mBuilder.NewCell((mTotalAccom + mTotalConf + mTotalCharges + mTotalPayments + mTotalExpenses + mTotalLevies + mTotalCommissions + mTotalPackageExtras + mTotalRefund).ToString(GarletorCache.ActiveVenue.CurrencySymbol + " #,##0.00"), -1, Report.EntityTypeEnum.None, false, false, "", "", 0, ReportBuilder.HorizontalAlignment.Right));
                rSpacer.Cells.Add(mBuilder.NewCell((mTotalAccom + mTotalConf + mTotalCharges + mTotalCommissions + mTotalLevies + mTotalExpenses + mTotalPackageExtras).ToString(GarletorCache.ActiveVenue.CurrencySymbol + " #,##0.00"), -1, Report.EntityTypeEnum.None, false, false, "", "", 0, ReportBuilder.HorizontalAlignment.Right));
                rSpacer.Cells.Add(mBuilder.NewCell(mTotalBeds.ToString(), -1, Report.EntityTypeEnum.None, false, false, "", "", 0, ReportBuilder.HorizontalAlignment.Center));
                rSpacer.Cells.Add(mBuilder.NewCell(mTotalRooms.ToString(), -1, Report.EntityTypeEnum.None, false, false, "", "", 0, ReportBuilder.HorizontalAlignment.Center));
                
                // Grand Total Charges
                rSpacer = mBuilder.NewRow(-1, Report.EntityTypeEnum.None, true);
                rows.Add(rSpacer);

                rSpacer.Cells.Add(mBuilder.NewCell(""));
                rSpacer.Cells.Add(mBuilder.NewCell(""));
                rSpacer.Cells.Add(mBuilder.NewCell(""));
                rSpacer.Cells.Add(mBuilder.NewCell(""));
                rSpacer.Cells.Add(mBuilder.NewCell(""));
                rSpacer.Cells.Add(mBuilder.NewCell(""));
                rSpacer.Cells.Add(mBuilder.NewCell(""));
                rSpacer.Cells.Add(mBuilder.NewCell(""));
                rSpacer.Cells.Add(mBuilder.NewCell(""));
                rSpacer.Cells.Add(mBuilder.NewCell(""));
                rSpacer.Cells.Add(mBuilder.NewCell(""));
                rSpacer.Cells.Add(mBuilder.NewCell(""));
                rSpacer.Cells.Add(mBuilder.NewCell(""));
                rSpacer.Cells.Add(mBuilder.NewCell(""));
                rSpacer.Cells.Add(mBuilder.NewCell(""));
                // After the label and four blanks, the figure falls in the Accom column position.
                // It counts charges only: accommodation, conference, other charges and package
                // extras.
                rSpacer.Cells.Add(mBuilder.NewCell("Grand Total Charges"));
                rSpacer.Cells.Add(mBuilder.NewCell(""));
                rSpacer.Cells.Add(mBuilder.NewCell(""));
                rSpacer.Cells.Add(mBuilder.NewCell(""));
                rSpacer.Cells.Add(mBuilder.NewCell(""));
                // For example, instance totals of 1000 accommodation, 200 conference, 50 other
                // charges and 30 package extras give 1280. Levies, payments, expenses, refunds and
                // commissions are not part of it.
                rSpacer.Cells.Add(mBuilder.NewCell((mTotalAccom + mTotalConf + mTotalCharges + mTotalPackageExtras).ToString(GarletorCache.ActiveVenue.CurrencySymbol + " #,##0.00"), -1, Report.EntityTypeEnum.None, false, false, "", "", 0, ReportBuilder.HorizontalAlignment.Right));

                // The list holds the data rows first, then Total, Grand Total and Grand Total
                // Charges.
                return rows;
            }
            catch (Exception e)
            {
                // Wraps the original error and keeps its message. The inner exception keeps the
                // original stack trace.
                throw new Exception(e.Message, e);
            }
        }   
    }
}
