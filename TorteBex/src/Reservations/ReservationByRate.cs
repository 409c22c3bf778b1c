/*
 * Produces a reservations-by-rate report for the venue held in SdlCache.ActiveVenue.
 * ReservationByRateReport lays out the fixed headers and the ticked optional headers, then calls
 * ResRateReport. ResRateReport joins the output of whereString (itself extended by
 * getExtraFiledsSQLStr) with the status conditions from getStatusWhereString and an ORDER BY on
 * rate, runs that single query with two date parameters, and turns each result row into cells.
 * Values are taken from each result row by position, so the header list, the SQL select list and
 * the read sequence must agree in count and order. One ReportBuilder, made in the constructor,
 * serves every method.
 */
using DatabaseHandlers;
using SBase;
using BelraBex;
using System;
using System.Collections.Generic;
using System.Data;

namespace TorteBex.Reservations
{
    /// <summary>
    /// Builds the "Reservations by Rate" report for the active venue. The instance fields collect
    /// grand totals over every call made on the same instance, while each call's totals row shows
    /// only that call's figures.
    /// </summary>
    public class ReservationByRate
    {
        /// <summary>
        /// Assigned only in the constructor and used by both public methods to create the section,
        /// columns, rows and cells, so one instance always builds with the same builder.
        /// </summary>
        private ReportBuilder mBuilder;

        /// <summary>
        /// After building its totals row, ResRateReport adds that call's sums into ten of these
        /// money fields. The cells themselves are formatted from the call's locals, so these fields
        /// never change what a report shows.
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
        /// The night counts are decimal because the per-call bed-night and room-night sums they
        /// receive are decimal locals. Adults and children arrive as int sums.
        /// </summary>
        private decimal mTotalBeds = 0;
        private decimal mTotalRooms = 0;
        private Int32 mTotalAdults = 0;
        private Int32 mTotalChildren = 0;

        public ReservationByRate()
        {
            // Field initialisers set every running total to zero, so creating a new instance is
            // what starts the grand totals from zero again.
            mBuilder = new ReportBuilder();
        }

        /// <summary>
        /// Builds the column headers, with the optional columns appended in a fixed order, and then
        /// fills the rows from ResRateReport.
        /// </summary>
        public Report ReservationByRateReport(DateTime pStartDate, DateTime pEndDate, Boolean mTentative, Boolean mInHouse, Boolean mProvisional, Boolean mActiveOut, Boolean mConfirmed, Boolean mCheckedOut, Boolean mArrival, Boolean mArrivalAndStayOver,
            Boolean mCaptureDate, Boolean mDeparture, Boolean mNationality, Boolean mBusSource, Boolean mCarReg, Boolean mBookedBy, Boolean mResText1, Boolean mResType, Boolean mResText2, Boolean mRemarks, Boolean mEta, Boolean mEtd, Boolean mProvince,
            Boolean mPayResp, Boolean mDiscount, Boolean mResStatus, Int32 mSelectedRate)
        {
            // The first entry repeats the title and the next three are description lines. The list
            // goes to the Report constructor together with the start and end dates exactly as
            // passed, time part included, while the query itself uses only their date parts.
            var pParams = new List<string>();
            pParams.Add("Reservations by Rate");
            pParams.Add("This report selects all reservations grouped by rate that fall within the period selected and are related to reservations only.");
            pParams.Add("Both dates are inclusive. e.g. If you select the arrival date option it will select all reservations where the arrival date falls on or within the dates selected.");
            pParams.Add("The figures displayed reflect the totals of ALL transactions recorded on reservations selected.");
            var mReport = new Report("Reservations by Rate", pParams, pStartDate, pEndDate);
            // A single section carries every header, every data row and the totals row.
            var mSection1 = mBuilder.NewSection();


            // The fixed columns must match, in number and order, the cells each data row adds
            // before the optional ones.
            mSection1.Columns.Add(mBuilder.NewColumn("Room Code", true, false, "", "", 0, 0, 0, ReportBuilder.HorizontalAlignment.Left));
            mSection1.Columns.Add(mBuilder.NewColumn("Room Description", true, false, "", "", 0, 0, 200, ReportBuilder.HorizontalAlignment.Left));
            mSection1.Columns.Add(mBuilder.NewColumn("Room Type", true, false, "", "", 0, 0, 200, ReportBuilder.HorizontalAlignment.Left));
            mSection1.Columns.Add(mBuilder.NewColumn("Conf/Group Name", true, false, "", "", 0, 0, 100, ReportBuilder.HorizontalAlignment.Left));
            // The fixed Booked by, Payment Resp and Int. Tour Operator columns are filled from the
            // three values read right after the group name, not from the optional lookups further
            // down.
            mSection1.Columns.Add(mBuilder.NewColumn("Booked by", true, false, "", "", 0, 0, 150, ReportBuilder.HorizontalAlignment.Left));
            mSection1.Columns.Add(mBuilder.NewColumn("Payment Resp", true, false, "", "", 0, 0, 0, ReportBuilder.HorizontalAlignment.Left));
            mSection1.Columns.Add(mBuilder.NewColumn("Int. Tour Operator", true, false, "", "", 0, 0, 0, ReportBuilder.HorizontalAlignment.Left));
            // Folio is filled with the reservation ID taken from the first result column.
            mSection1.Columns.Add(mBuilder.NewColumn("Folio", true, false, "", "", 0, 0, 0, ReportBuilder.HorizontalAlignment.Left));
            mSection1.Columns.Add(mBuilder.NewColumn("Date Created", true, false, "", "", 0, 0, 0, ReportBuilder.HorizontalAlignment.Left));
            mSection1.Columns.Add(mBuilder.NewColumn("Arrival", true, false, "", "", 0, 0, 0, ReportBuilder.HorizontalAlignment.Left));
            mSection1.Columns.Add(mBuilder.NewColumn("Departure", true, false, "", "", 0, 0, 0, ReportBuilder.HorizontalAlignment.Left));
            mSection1.Columns.Add(mBuilder.NewColumn("Guest", true, false, "", "", 0, 0, 200, ReportBuilder.HorizontalAlignment.Left));
            mSection1.Columns.Add(mBuilder.NewColumn("Work Phone", true, false, "", "", 0, 0, 150, ReportBuilder.HorizontalAlignment.Left));
            mSection1.Columns.Add(mBuilder.NewColumn("Cell", true, false, "", "", 0, 0, 150, ReportBuilder.HorizontalAlignment.Left));
            mSection1.Columns.Add(mBuilder.NewColumn("Booked By Email", true, false, "", "", 0, 0, 0, ReportBuilder.HorizontalAlignment.Left));
            mSection1.Columns.Add(mBuilder.NewColumn("Guest Email", true, false, "", "", 0, 0, 0, ReportBuilder.HorizontalAlignment.Left));
            // Adult and Child show one reservation's counts. Child is the sum of the three child
            // fields that whereString selects.
            mSection1.Columns.Add(mBuilder.NewColumn("Adult", true, false, "", "", 0, 0, 0, ReportBuilder.HorizontalAlignment.Left));
            mSection1.Columns.Add(mBuilder.NewColumn("Child", true, false, "", "", 0, 0, 0, ReportBuilder.HorizontalAlignment.Left));
            mSection1.Columns.Add(mBuilder.NewColumn("Rate/Package sold", true, false, "", "", 0, 0, 0, ReportBuilder.HorizontalAlignment.Left));
            // The columns from here to Nett Revenue are right-aligned and receive
            // currency-formatted text, on data rows and on the totals row alike.
            mSection1.Columns.Add(mBuilder.NewColumn("Package Total(Excl. Levies)", true, false, "", "", 0, 0, 200, ReportBuilder.HorizontalAlignment.Right));
            mSection1.Columns.Add(mBuilder.NewColumn("Accom", true, false, "", "", 0, 0, 200, ReportBuilder.HorizontalAlignment.Right));
            mSection1.Columns.Add(mBuilder.NewColumn("Package Extras(Excl. Levies)", true, false, "", "", 0, 0, 200, ReportBuilder.HorizontalAlignment.Right));
            mSection1.Columns.Add(mBuilder.NewColumn("Conference Room Charges", true, false, "", "", 0, 0, 200, ReportBuilder.HorizontalAlignment.Right));
            mSection1.Columns.Add(mBuilder.NewColumn("Other Charges", true, false, "", "", 0, 0, 200, ReportBuilder.HorizontalAlignment.Right));
            mSection1.Columns.Add(mBuilder.NewColumn("Levies", true, false, "", "", 0, 0, 200, ReportBuilder.HorizontalAlignment.Right));
            mSection1.Columns.Add(mBuilder.NewColumn("Payments", true, false, "", "", 0, 0, 200, ReportBuilder.HorizontalAlignment.Right));
            mSection1.Columns.Add(mBuilder.NewColumn("Expenses", true, false, "", "", 0, 0, 200, ReportBuilder.HorizontalAlignment.Right));
            mSection1.Columns.Add(mBuilder.NewColumn("Refunds", true, false, "", "", 0, 0, 200, ReportBuilder.HorizontalAlignment.Right));
            mSection1.Columns.Add(mBuilder.NewColumn("Commision", true, false, "", "", 0, 0, 200, ReportBuilder.HorizontalAlignment.Right));
            mSection1.Columns.Add(mBuilder.NewColumn("Total", true, false, "", "", 0, 0, 200, ReportBuilder.HorizontalAlignment.Right));
            mSection1.Columns.Add(mBuilder.NewColumn("Nett Revenue", true, false, "", "", 0, 0, 200, ReportBuilder.HorizontalAlignment.Right));
            // Bed Nights and Room Nights are centred and stay blank on conference reservations.
            mSection1.Columns.Add(mBuilder.NewColumn("Bed Nights", true, false, "", "", 0, 0, 0, ReportBuilder.HorizontalAlignment.Center));
            mSection1.Columns.Add(mBuilder.NewColumn("Room Nights", true, false, "", "", 0, 0, 0, ReportBuilder.HorizontalAlignment.Center));
            // Username is the last fixed column and the last fixed cell on data rows, but the
            // totals row ends one cell earlier, at Room Nights.
            mSection1.Columns.Add(mBuilder.NewColumn("Username", true, false, "", "", 0, 0, 0, ReportBuilder.HorizontalAlignment.Left));


            // Optional headers follow in this order: nationality, business source, province, car
            // registration, booked by, payment responsibility, reservation text 1, reservation
            // text 2, reservation type, reservation status, remarks, discount, ETA, ETD. This
            // order differs from the parameter list, so it cannot be copied from the method
            // signature.
            if (mNationality)
            {
                mSection1.Columns.Add(mBuilder.NewColumn("Nationality", true, false, "", "", 0, 0, 0, ReportBuilder.HorizontalAlignment.Left));
            }
            if (mBusSource)
            {
                mSection1.Columns.Add(mBuilder.NewColumn("Business Source", true, false, "", "", 0, 0, 150, ReportBuilder.HorizontalAlignment.Left));
            }
            if (mProvince)
            {
                mSection1.Columns.Add(mBuilder.NewColumn("Province/State", true, false, "", "", 0, 0, 0, ReportBuilder.HorizontalAlignment.Left));
            }
            // Only one header is added here, although the SQL adds two registration columns for
            // this option. The reader joins both into a single cell.
            if (mCarReg)
            {
                mSection1.Columns.Add(mBuilder.NewColumn("Car Reg", true, false, "", "", 0, 0, 0, ReportBuilder.HorizontalAlignment.Left));
            }
            // This optional Booked By column shows the name of the account in Other_AccountID,
            // next to the fixed "Booked by" column above.
            if (mBookedBy)
            {
                mSection1.Columns.Add(mBuilder.NewColumn("Booked By", true, false, "", "", 0, 0, 0, ReportBuilder.HorizontalAlignment.Left));
            }
            // Ticking this adds a second column titled Payment Resp, which shows the account name
            // found through Agent_AccountID.
            if (mPayResp)
            {
                mSection1.Columns.Add(mBuilder.NewColumn("Payment Resp", true, false, "", "", 0, 0, 150, ReportBuilder.HorizontalAlignment.Left));
            }
            // Reservation Text1 shows the market category name, and Reservation Text2 shows the
            // reservation's UserField1 value.
            if (mResText1)
            {
                mSection1.Columns.Add(mBuilder.NewColumn("Reservation Text1", true, false, "", "", 0, 0, 150, ReportBuilder.HorizontalAlignment.Left));
            }
            if (mResText2)
            {
                mSection1.Columns.Add(mBuilder.NewColumn("Reservation Text2", true, false, "", "", 0, 0, 150, ReportBuilder.HorizontalAlignment.Left));
            }
            if (mResType)
            {
                mSection1.Columns.Add(mBuilder.NewColumn("Reservation Type", true, false, "", "", 0, 0, 150, ReportBuilder.HorizontalAlignment.Left));
            }
            if (mResStatus)
            {
                mSection1.Columns.Add(mBuilder.NewColumn("Reservation Status", true, false, "", "", 0, 0, 0, ReportBuilder.HorizontalAlignment.Left));
            }
            if (mRemarks)
            {
                mSection1.Columns.Add(mBuilder.NewColumn("Remarks", true, false, "", "", 0, 0, 0, ReportBuilder.HorizontalAlignment.Left));
            }
            // The discount sum reaches this column as text from the query, without the currency
            // format used on the fixed money columns.
            if (mDiscount)
            {
                mSection1.Columns.Add(mBuilder.NewColumn("Discount", true, false, "", "", 0, 0, 0, ReportBuilder.HorizontalAlignment.Left));
            }
            // ETA and ETD show the ETA and ETD fields for 24-hour reservations and the start and
            // end times for the rest, as chosen in the SQL.
            if (mEta)
            {
                mSection1.Columns.Add(mBuilder.NewColumn("ETA", true, false, "", "", 0, 0, 0, ReportBuilder.HorizontalAlignment.Left));
            }
            if (mEtd)
            {
                mSection1.Columns.Add(mBuilder.NewColumn("ETD", true, false, "", "", 0, 0, 0, ReportBuilder.HorizontalAlignment.Left));
            }

            // Every flag is passed on unchanged. The status, date-mode and rate arguments only
            // shape the query. The option flags must be the same values used for the headers
            // above, so that each data row has one cell per header. The totals row comes back
            // last.
            mSection1.Rows.AddRange(ResRateReport(pStartDate, pEndDate, mTentative, mInHouse, mProvisional, mActiveOut, mConfirmed, mCheckedOut, mArrival, mArrivalAndStayOver,
                    mCaptureDate, mDeparture, mNationality, mBusSource, mCarReg, mBookedBy, mResText1, mResType, mResText2, mRemarks, mEta, mEtd, mProvince,
                    mPayResp, mDiscount, mResStatus, mSelectedRate));


            // The section is attached only after its rows are in place, and the report is returned
            // with that one section.
            mReport.AddSection(mSection1);
            return mReport;
        }

        /// <summary>
        /// Returns the SQL for the optional columns. Each fragment starts with a comma so it can
        /// follow the fixed columns directly. The result is an empty string when no options are
        /// set. mSelectedRate is not used here.
        /// </summary>
        private string getExtraFiledsSQLStr(Boolean mNationality, Boolean mBusSource, Boolean mCarReg, Boolean mBookedBy, Boolean mResText1, Boolean mResType, Boolean mResText2, Boolean mRemarks, Boolean mEta, Boolean mEtd, Boolean mProvince,
            Boolean mPayResp, Boolean mDiscount, Boolean mResStatus, string mSelectedRate)
        {
            // Grows by one fragment per ticked option, and by two for car registration. With only
            // nationality and remarks ticked it holds two comma-led items, so the query gains two
            // result columns after RateNameID.
            string mAdditionalFields = "";

            if (mNationality)
            {
                // This is a nested lookup. The inner subquery finds the contact's CountryID
                // through SdReservations.ContactID, and the outer one turns it into the country
                // name. With no contact or no country match the value is NULL. Shared tables are
                // named through SdlCache.GetSharedTableName each time they appear.
                mAdditionalFields += " , (SELECT " + SdlCache.GetSharedTableName("SlCountries") + ".Name FROM " + SdlCache.GetSharedTableName("SlCountries")
                            + " (NOLOCK) WHERE " + SdlCache.GetSharedTableName("SlCountries") + ".CountryID = (SELECT " + SdlCache.GetSharedTableName("SdContacts") + ".CountryID FROM "
                            + SdlCache.GetSharedTableName("SdContacts") + " (NOLOCK) WHERE " + SdlCache.GetSharedTableName("SdContacts") + ".ContactID = SdReservations.ContactID and " + SdlCache.GetSharedTableName("SdContacts") + ".ContactID IS NOT NULL)) ";
            }
            if (mBusSource)
            {
                // Business source is the referral name for SdReservations.ReferalID, and is NULL
                // when the reservation has none.
                mAdditionalFields += " , (SELECT SdlReferals.Name FROM SdlReferals (NOLOCK) WHERE SdlReferals.ReferalID = SdReservations.ReferalID AND SdReservations.ReferalID IS NOT NULL) ";
            }
            if (mProvince)
            {
                // Only a non-empty province comes back. An empty AddressPostalProv gives NULL, the
                // same as a missing contact.
                mAdditionalFields += " , (SELECT C.AddressPostalProv FROM " + SdlCache.GetSharedTableName("SdContacts") + " C (NOLOCK) WHERE SdReservations.ContactID = C.ContactID AND LEN(C.AddressPostalProv) > 0 AND C.AddressPostalProv IS NOT NULL)";
            }
            if (mCarReg)
            {
                // These are two separate columns, for the contact's first and second car
                // registration. The reader consumes both to build one cell.
                mAdditionalFields += " ,(Select CarRegistration1 FROM " + SdlCache.GetSharedTableName("SdContacts") + " C (NOLOCK) WHERE C.ContactID = SdReservations.ContactID AND SdReservations.ContactID IS NOT NULL) ";
                mAdditionalFields += " ,(Select CarRegistration2 FROM " + SdlCache.GetSharedTableName("SdContacts") + " C (NOLOCK) WHERE C.ContactID = SdReservations.ContactID AND SdReservations.ContactID IS NOT NULL) ";
            }
            if (mBookedBy)
            {
                // Account name for Other_AccountID. It is NULL when the ID is NULL or has no
                // matching account.
                mAdditionalFields += " ,(SELECT " + SdlCache.GetSharedTableName("SdAccounts") + ".Name FROM " + SdlCache.GetSharedTableName("SdAccounts") + " (NOLOCK) WHERE " + SdlCache.GetSharedTableName("SdAccounts") + ".AccountID = SdReservations.Other_AccountID) ";
            }
            if (mPayResp)
            {
                // The same account lookup on Agent_AccountID, feeding the optional Payment Resp
                // column.
                mAdditionalFields += " , (SELECT " + SdlCache.GetSharedTableName("SdAccounts") + ".Name FROM " + SdlCache.GetSharedTableName("SdAccounts") + " (NOLOCK) WHERE " + SdlCache.GetSharedTableName("SdAccounts") + ".AccountID = SdReservations.Agent_AccountID)";
            }
            if (mResText1)
            {
                // Reservation Text1 is the market category name for
                // SdReservations.MarketCategoryID, NULL when that ID is NULL.
                mAdditionalFields += " ,(SELECT " + SdlCache.GetSharedTableName("SdlMarketCategories") + ".Name FROM " + SdlCache.GetSharedTableName("SdlMarketCategories") + " (NOLOCK) WHERE " + SdlCache.GetSharedTableName("SdlMarketCategories") + ".MarketCategoryID = SdReservations.MarketCategoryID AND SdReservations.MarketCategoryID IS NOT NULL)";
            }
            if (mResText2)
            {
                // Reservation Text2 is the raw UserField1 column of the reservation, with no
                // lookup.
                mAdditionalFields += " ,SdReservations.UserField1";
            }
            if (mResType)
            {
                // Type and status are the descriptions from their lookup tables, NULL when the
                // reservation's ID for them is NULL.
                mAdditionalFields += " , (SELECT SdlReservationTypes.Description FROM SdlReservationTypes (NOLOCK) WHERE SdlReservationTypes.ReservationTypeID = SdReservations.ReservationTypeID AND SdReservations.ReservationTypeID IS NOT NULL) ";
            }
            if (mResStatus)
            {
                // This description only reports the status. Which statuses appear at all is
                // decided by getStatusWhereString.
                mAdditionalFields += " , (SELECT SdlReservationStatuses.Description FROM SdlReservationStatuses (NOLOCK) WHERE SdlReservationStatuses.ReservationStatusID = SdReservations.ReservationStatusID AND SdReservations.ReservationStatusID IS NOT NULL ) ";
            }
            if (mRemarks)
            {
                // Remarks is taken straight from the reservation row.
                mAdditionalFields += " , SdReservations.Remarks";
            }
            if (mDiscount)
            {
                // The discount is the sum of discount-type transactions on the reservation itself,
                // without the conference attribution used elsewhere.
                mAdditionalFields += " , (SELECT SUM (SdTransactions.Amount) FROM SdTransactions (NOLOCK) WHERE SdTransactions.ExpenseTypeID = " + ((int)SdlExpenseType.ExTypeDiscount).ToString() + " AND SdTransactions.ReservationID = SdReservations.ReservationID)";
            }
            if (mEta)
            {
                // Reservations flagged Is24Hours show ETA. All others show StartTime.
                mAdditionalFields += " , CASE WHEN Is24Hours=" + DatabaseHandler.SQLBoolean(true) + " THEN ETA ELSE StartTime END";
            }
            // ETD follows the same Is24Hours rule, choosing ETD or EndTime.
            if (mEtd)
            {
                mAdditionalFields += " , CASE WHEN Is24Hours=" + DatabaseHandler.SQLBoolean(true) + " THEN ETD ELSE EndTime END";
            }


            // Returns an empty string when nothing is ticked, which leaves the select list ending
            // at RateNameID.
            return mAdditionalFields;
        }

        /// <summary>
        /// Returns conditions that start with AND, meant to be appended after an existing WHERE
        /// clause.
        /// </summary>
        private string getStatusWhereString(Boolean mTentative, Boolean mInHouse, Boolean mProvisional, Boolean mActiveOut, Boolean mConfirmed, Boolean mCheckedOut)
        {
            // Every call ends with the cancelled exclusion, so the result is never empty and
            // always starts with AND.
            string mStatusWhereString = "";

            // Each unticked status adds an exclusion. Ticking every status still leaves out
            // cancelled reservations.
            if (!mProvisional)
            {
                // When unticked, provisional reservations are excluded by their status value.
                mStatusWhereString += " AND SdReservations.ReservationStatusID <> " + ((Int32)SdlReservationStatus.ReservationStatusProvisional).ToString();
            }

            // Tentative is a separate flag, not a status value. Unticking it removes tentative
            // bookings whatever their status.
            if (!mTentative)
            {
                mStatusWhereString += " AND (SdReservations.IsTentative = " + DatabaseHandler.SQLBoolean(false) + ")";
            }
            // Worked case: with only Confirmed ticked, the string excludes provisional, tentative,
            // in-house, active-out, checked-out and cancelled reservations, which leaves
            // non-tentative confirmed ones. Reservations with any status value other than these
            // six are never excluded by this method.
            if (!mConfirmed)
            {
                mStatusWhereString += " AND SdReservations.ReservationStatusID <> " + ((Int32)SdlReservationStatus.ReservationStatusConfirmed).ToString();
            }
            if (!mInHouse)
            {
                mStatusWhereString += " AND SdReservations.ReservationStatusID <> " + ((Int32)SdlReservationStatus.ReservationStatusInHouse).ToString();
            }
            if (!mActiveOut)
            {
                mStatusWhereString += " AND SdReservations.ReservationStatusID <> " + ((Int32)SdlReservationStatus.ReservationStatusActiveOut).ToString();
            }
            if (!mCheckedOut)
            {
                mStatusWhereString += " AND SdReservations.ReservationStatusID <> " + ((Int32)SdlReservationStatus.ReservationStatusCheckedOut).ToString();
            }
            //We never need to see Cancelled Reservations in this file
            mStatusWhereString += " AND SdReservations.ReservationStatusID <> " + ((Int32)SdlReservationStatus.ReservationStatusCancelled).ToString();


            // A <> test against NULL is not true in SQL, and the cancelled exclusion is always
            // present, so reservations whose ReservationStatusID is NULL never reach the report.
            // In the same way, an unticked Tentative drops rows whose IsTentative is NULL.
            return mStatusWhereString;
        }


        /// <summary>
        /// Builds the SELECT, FROM and WHERE parts of the query. The fixed column order here is
        /// what the row reader in ResRateReport depends on.
        /// </summary>
        private string whereString(Int32 pVenueID, Boolean mArrival, Boolean mArrivalAndStayOver,
            Boolean mCaptureDate, Boolean mDeparture, Boolean mNationality, Boolean mBusSource, Boolean mCarReg, Boolean mBookedBy, Boolean mResText1, Boolean mResType, Boolean mResText2, Boolean mRemarks, Boolean mEta, Boolean mEtd, Boolean mProvince,
            Boolean mPayResp, Boolean mDiscount, Boolean mResStatus, Int32 mSelectedRate)
        {

            // DISTINCT applies to the whole selected row. The phone and email lookups use the
            // account contact when Other_AccountID is set, and the guest contact otherwise. The
            // second email lookup always uses the guest contact.
            string mWhereString = "SELECT DISTINCT(SdReservations.ReservationID),SdReservations.ProductID,SdReservations.GroupName,SdReservations.Other_AccountID,SdReservations.Agent_AccountID,SdReservations.IntTourOperatorID,SdReservations.DateCreated,SdReservations.DateArrival,SdReservations.DateDepart,(SELECT TOP 1 ( " + SdlCache.GetSharedTableName("SdContacts") + ".Lastname + ' ' + " + SdlCache.GetSharedTableName("SdContacts") + ".Firstname) FROM " + SdlCache.GetSharedTableName("SdContacts") + " (NOLOCK) WHERE " + SdlCache.GetSharedTableName("SdContacts") + ".ContactID = SdReservations.ContactID),(SELECT TOP 1 " + SdlCache.GetSharedTableName("SdContacts") + ".TelNumberWork FROM " + SdlCache.GetSharedTableName("SdContacts") + " (NOLOCK) WHERE ((" + SdlCache.GetSharedTableName("SdContacts") + ".ContactID = SdReservations.ContactID) AND (SdReservations.Other_AccountID IS NULL)) OR ((" + SdlCache.GetSharedTableName("SdContacts") + ".ContactID = SdReservations.Account_ContactID) AND (SdReservations.Other_AccountID IS NOT NULL))),(SELECT TOP 1 " + SdlCache.GetSharedTableName("SdContacts") + ".TelNumberCell FROM " + SdlCache.GetSharedTableName("SdContacts") + " (NOLOCK) WHERE ((" + SdlCache.GetSharedTableName("SdContacts") + ".ContactID = SdReservations.ContactID) AND (SdReservations.Other_AccountID IS NULL)) OR ((" + SdlCache.GetSharedTableName("SdContacts") + ".ContactID = SdReservations.Account_ContactID) AND (SdReservations.Other_AccountID IS NOT NULL))),(SELECT TOP 1 " + SdlCache.GetSharedTableName("SdContacts") + ".EmailAddress FROM " + SdlCache.GetSharedTableName("SdContacts") + " (NOLOCK) WHERE ((" + SdlCache.GetSharedTableName("SdContacts") + ".ContactID = SdReservations.ContactID) AND (SdReservations.Other_AccountID IS NULL)) OR ((" + SdlCache.GetSharedTableName("SdContacts") + ".ContactID = SdReservations.Account_ContactID) AND (SdReservations.Other_AccountID IS NOT NULL))),(SELECT TOP 1 " + SdlCache.GetSharedTableName("SdContacts") + ".EmailAddress FROM " + SdlCache.GetSharedTableName("SdContacts") + " (NOLOCK) WHERE (" + SdlCache.GetSharedTableName("SdContacts") + ".ContactID = SdReservations.ContactID)),SdReservations.Adults,(SdReservations.Child1 + SdReservations.Child2 + SdReservations.Child3),SdReservations.IsConference,(SELECT SdlRateNames.Name FROM SdlRateNames (NOLOCK) WHERE SdlRateNames.RateNameID = SdReservations.RateNameID AND SdReservations.RateNameID IS NOT NULL)";

            //Package
            mWhereString += ",((SELECT SUM(SdTransactions.Amount)  FROM SdTransactions AS SdTransactions (NOLOCK) INNER JOIN SdlProducts (NOLOCK) ON SdTransactions.ProductID=SdlProducts.ProductID INNER JOIN SdlProductTypes (NOLOCK) ON SdlProducts.ProductTypeID=SdlProductTypes.ProductTypeID WHERE SdTransactions.VenueID = " + pVenueID.ToString() + " AND SdTransactions.Package_RateNameID IS NOT NULL AND SdTransactions.Cancel_TransactionID IS NULL AND SdTransactions.ProductID IS NOT NULL AND ((SdTransactions.Conf_ReservationID IS NULL AND SdTransactions.ReservationID = SdReservations.ReservationID) OR (SdTransactions.Conf_ReservationID IS NOT NULL AND SdTransactions.Conf_ReservationID = SdReservations.ReservationID)) AND SdTransactions.VenueID = " + pVenueID.ToString() + "))";

            //Package extras
            mWhereString += ",(SELECT SUM(SdTransactions.Amount)  FROM SdTransactions AS SdTransactions (NOLOCK) INNER JOIN SdlProducts (NOLOCK) ON SdTransactions.ProductID=SdlProducts.ProductID INNER JOIN SdlProductTypes (NOLOCK) ON SdlProducts.ProductTypeID=SdlProductTypes.ProductTypeID WHERE SdTransactions.VenueID = " + pVenueID.ToString() + " AND SdTransactions.Cancel_TransactionID IS NULL AND SdTransactions.ProductID IS NOT NULL AND ((SdTransactions.Conf_ReservationID IS NULL AND SdTransactions.ReservationID = SdReservations.ReservationID) OR (SdTransactions.Conf_ReservationID IS NOT NULL AND SdTransactions.Conf_ReservationID = SdReservations.ReservationID)) AND SdTransactions.VenueID = " + pVenueID.ToString();
                // Package extras cover the same non-cancelled, product-linked, venue-limited
                // transactions as the package sum, but only those whose product type is
                // PackageExtra, whether or not a package rate is set. Every sum uses the same
                // attribution rule: a transaction with a Conf_ReservationID counts only for that
                // reservation. So a transaction with ReservationID 10 and Conf_ReservationID 20
                // adds to reservation 20, not to 10.
                mWhereString += " AND SdlProductTypes.ProductTypeType=" + ((int)SdlProductTypeType.PackageExtra).ToString() + ")";

            //Conference/Venue Rooms
            mWhereString += ",(SELECT SUM(SdTransactions.Amount)  FROM SdTransactions AS SdTransactions (NOLOCK) INNER JOIN SdlProducts (NOLOCK) ON SdTransactions.ProductID=SdlProducts.ProductID INNER JOIN SdlProductTypes (NOLOCK) ON SdlProducts.ProductTypeID=SdlProductTypes.ProductTypeID WHERE SdTransactions.VenueID = " + pVenueID.ToString() + " AND SdTransactions.Cancel_TransactionID IS NULL AND SdTransactions.ProductID IS NOT NULL AND ((SdTransactions.Conf_ReservationID IS NULL AND SdTransactions.ReservationID = SdReservations.ReservationID) OR (SdTransactions.Conf_ReservationID IS NOT NULL AND SdTransactions.Conf_ReservationID = SdReservations.ReservationID)) AND SdTransactions.VenueID = " + pVenueID.ToString();
                // Conferencing charges are chosen by product type in the same way. These sums use
                // inner joins, so a transaction whose product or product type row is missing is
                // left out of every product-based sum.
                mWhereString += " AND SdlProductTypes.ProductTypeType=" + ((int)SdlProductTypeType.Conferencing).ToString() + ")";

            //Non Taxable Charges
            mWhereString += ",(SELECT SUM(SdTransactions.Amount)  FROM SdTransactions AS SdTransactions (NOLOCK) INNER JOIN SdlProducts (NOLOCK) ON SdTransactions.ProductID=SdlProducts.ProductID INNER JOIN SdlProductTypes (NOLOCK) ON SdlProducts.ProductTypeID=SdlProductTypes.ProductTypeID WHERE SdTransactions.VenueID = " + pVenueID.ToString() + " AND SdTransactions.Package_RateNameID IS NULL AND SdTransactions.Cancel_TransactionID IS NULL AND SdTransactions.ProductID IS NOT NULL AND ((SdTransactions.Conf_ReservationID IS NULL AND SdTransactions.ReservationID = SdReservations.ReservationID) OR (SdTransactions.Conf_ReservationID IS NOT NULL AND SdTransactions.Conf_ReservationID = SdReservations.ReservationID)) AND SdTransactions.VenueID = " + pVenueID.ToString();
                // Non-taxable charges cover only transactions outside any package rate whose
                // product type is neither PackageExtra nor Conferencing. They therefore never
                // share a transaction with the package-extras or conferencing sums.
                mWhereString += " AND (SdlProductTypes.ProductTypeType<>" + ((int)SdlProductTypeType.PackageExtra).ToString() + " AND SdlProductTypes.ProductTypeType<>" + ((int)SdlProductTypeType.Conferencing).ToString() + "))";

            //Payments
            mWhereString += ",(SELECT isnull(SUM(SdTransactions.Amount), 0)  FROM SdTransactions AS SdTransactions (NOLOCK) WHERE SdTransactions.VenueID = " + pVenueID.ToString() + " AND SdTransactions.Cancel_TransactionID IS NULL AND SdTransactions.PaymentTypeID IS NOT NULL AND ((SdTransactions.Conf_ReservationID IS NULL AND SdTransactions.ReservationID = SdReservations.ReservationID) OR (SdTransactions.Conf_ReservationID IS NOT NULL AND SdTransactions.Conf_ReservationID = SdReservations.ReservationID)) AND SdTransactions.VenueID = " + pVenueID.ToString() + ")" +
                //Add debtors
                 " + (" + SdhDebtor.GetDebtorAlloctionSQL(false, "@DateArrival", "@DateDepart", "SdReservations.ReservationID") + ")";

            //Expenses
            mWhereString += ",(SELECT SUM(SdTransactions.Amount)  FROM SdTransactions AS SdTransactions (NOLOCK) WHERE SdTransactions.VenueID = " + pVenueID.ToString() + " AND SdTransactions.Cancel_TransactionID IS NULL AND SdTransactions.ExpenseTypeID IS NOT NULL AND SdTransactions.ExpenseTypeID <> " + ((int)SdlExpenseType.ExTypeRefund).ToString() + " AND SdTransactions.ExpenseTypeID <>" + ((int)SdlExpenseType.ExTypeCommission).ToString() + " AND SdTransactions.ExpenseTypeID <>" + ((int)SdlExpenseType.ExTypeTaxable).ToString() + " AND SdTransactions.ExpenseTypeID <>" + ((int)SdlExpenseType.ExTypeGratuityTaxable).ToString() + " AND SdTransactions.ExpenseTypeID <>" + ((int)SdlExpenseType.ExTypeGratuityNonTaxable).ToString() + " AND ((SdTransactions.Conf_ReservationID IS NULL AND SdTransactions.ReservationID = SdReservations.ReservationID) OR (SdTransactions.Conf_ReservationID IS NOT NULL AND SdTransactions.Conf_ReservationID = SdReservations.ReservationID)) AND SdTransactions.VenueID = " + pVenueID.ToString() + ")";

            //Taxes
            mWhereString += ",(SELECT SUM(SdTransactions.Amount)  FROM SdTransactions AS SdTransactions (NOLOCK) WHERE SdTransactions.VenueID = " + pVenueID.ToString() + " AND SdTransactions.Cancel_TransactionID IS NULL AND SdTransactions.ExpenseTypeID IS NOT NULL AND (SdTransactions.ExpenseTypeID = " + ((int)SdlExpenseType.ExTypeCommission).ToString() + " OR SdTransactions.ExpenseTypeID = " + ((int)SdlExpenseType.ExTypeTaxable).ToString() + " OR SdTransactions.ExpenseTypeID = " + ((int)SdlExpenseType.ExTypeGratuityTaxable).ToString() + " OR SdTransactions.ExpenseTypeID = " + ((int)SdlExpenseType.ExTypeGratuityNonTaxable).ToString() + ") AND ((SdTransactions.Conf_ReservationID IS NULL AND SdTransactions.ReservationID = SdReservations.ReservationID) OR (SdTransactions.Conf_ReservationID IS NOT NULL AND SdTransactions.Conf_ReservationID = SdReservations.ReservationID)) AND SdTransactions.VenueID = " + pVenueID.ToString() + ")";

            //Levies
            mWhereString += ",(SELECT SUM(SdTransactions.Amount)  FROM SdTransactions AS SdTransactions (NOLOCK) WHERE SdTransactions.VenueID = " + pVenueID.ToString() + " AND SdTransactions.Cancel_TransactionID IS NULL AND SdTransactions.LevyID IS NOT NULL AND ((SdTransactions.Conf_ReservationID IS NULL AND SdTransactions.ReservationID = SdReservations.ReservationID) OR (SdTransactions.Conf_ReservationID IS NOT NULL AND SdTransactions.Conf_ReservationID = SdReservations.ReservationID)) AND SdTransactions.VenueID = " + pVenueID.ToString() + ")";

            //Refunds
            mWhereString += ",(SELECT SUM(SdTransactions.Amount)  FROM SdTransactions AS SdTransactions (NOLOCK) WHERE SdTransactions.VenueID = " + pVenueID.ToString() + " AND SdTransactions.Cancel_TransactionID IS NULL AND SdTransactions.ExpenseTypeID IS NOT NULL AND SdTransactions.ExpenseTypeID = " + ((int)SdlExpenseType.ExTypeRefund).ToString() + " AND ((SdTransactions.Conf_ReservationID IS NULL AND SdTransactions.ReservationID = SdReservations.ReservationID) OR (SdTransactions.Conf_ReservationID IS NOT NULL AND SdTransactions.Conf_ReservationID = SdReservations.ReservationID)) AND SdTransactions.VenueID = " + pVenueID.ToString() + ")";


            // This column sums packaged charges other than package extras and conferencing.
            mWhereString += ",((SELECT SUM(SdTransactions.Amount)  FROM SdTransactions AS SdTransactions (NOLOCK) INNER JOIN SdlProducts (NOLOCK) ON SdTransactions.ProductID=SdlProducts.ProductID INNER JOIN SdlProductTypes (NOLOCK) ON SdlProducts.ProductTypeID=SdlProductTypes.ProductTypeID WHERE SdTransactions.VenueID = " + pVenueID.ToString() + " AND SdTransactions.Package_RateNameID IS NOT NULL AND SdTransactions.Cancel_TransactionID IS NULL AND SdTransactions.ProductID IS NOT NULL AND ((SdTransactions.Conf_ReservationID IS NULL AND SdTransactions.ReservationID = SdReservations.ReservationID) OR (SdTransactions.Conf_ReservationID IS NOT NULL AND SdTransactions.Conf_ReservationID = SdReservations.ReservationID)) AND (SdlProductTypes.ProductTypeType<>" + ((int)SdlProductTypeType.PackageExtra).ToString() + " AND SdlProductTypes.ProductTypeType<>" + ((int)SdlProductTypeType.Conferencing).ToString() + ") AND SdTransactions.VenueID = " + pVenueID.ToString() + "))";


            //Username-Who created the booking
            mWhereString += ",(SELECT Username FROM SdUsers (NOLOCK) WHERE SdUsers.UserID = SdReservations.UserID)";


            //AddVoucher
            mWhereString += ",(SELECT SdReservations.Voucher)";

            //Reservation rate
            mWhereString += ",SdReservations.RateNameID ";


            // The optional fragments come right after RateNameID, so their values start at result
            // position 31, counting from 0. Positions 0 to 17 are the reservation fields up to the
            // rate name, 18 to 27 the ten sums, 28 the username, 29 the voucher and 30 RateNameID.
            mWhereString += getExtraFiledsSQLStr(mNationality, mBusSource, mCarReg, mBookedBy, mResText1, mResType, mResText2, mRemarks, mEta, mEtd, mProvince,
            mPayResp, mDiscount, mResStatus, mSelectedRate.ToString());

            // SdReservations is the only table in FROM. Everything else comes from correlated
            // scalar subqueries, so each matching reservation gives one result row.
            mWhereString += " FROM SdReservations (NOLOCK)";
            // Only one date mode applies, checked in this order: arrival, then arrival and
            // stay-over, then departure, then capture date. Both bounds are inclusive.
            if (mArrival)
            {
                // In arrival mode the arrival date must fall between the two parameters,
                // inclusive, each taken at midnight.
                mWhereString += " WHERE SdReservations.DateArrival>=@DateArrival AND SdReservations.DateArrival<=@DateDepart";
            }
            else if (mArrivalAndStayOver)
            {
                // This is the overlap test for stays. A stay that departs on the start date is
                // left out because the comparison is strict, and a stay that arrives on the end
                // date is kept.
                mWhereString += " WHERE SdReservations.DateDepart>@DateArrival AND SdReservations.DateArrival<=@DateDepart";
            }
            else if (mDeparture)
            {
                // Departure mode applies the same inclusive range to the departure date.
                mWhereString += " WHERE SdReservations.DateDepart>=@DateArrival AND SdReservations.DateDepart<=@DateDepart";
            }
            else if (mCaptureDate)
            {
                // Capture-date mode compares with midnight of the day after the end date, so a
                // booking created at 15:30 on the end day is kept. The other modes compare with
                // midnight of the end day itself.
                mWhereString += " WHERE SdReservations.DateCreated>=@DateArrival AND SdReservations.DateCreated<DATEADD(day,1,@DateDepart)";
            }

            // This clause and the status clause both start with AND, so they rely on one of the
            // date-mode branches above having opened the WHERE clause.
            mWhereString += " AND SdReservations.IsActive=" + DatabaseHandler.SQLBoolean(true) + " AND SdReservations.NoShow=" + DatabaseHandler.SQLBoolean(false)
                + " AND SdReservations.TempStorage=" + DatabaseHandler.SQLBoolean(false) + " AND SdReservations.VenueID=" + pVenueID.ToString();

            // A rate filter is added only when the cache holds at least one active rate name and a
            // rate other than 0 was selected. A value of 0 means all rates. The loop stops at the
            // first active rate, so the filter is added at most once.
            if (SdlCache.RateNames != null)
            {
                // Each cached rate name is checked in cache order until an active one is found.
                foreach (SdhRateName SelectedRate in SdlCache.RateNames)
                {
                    if (SelectedRate.IsActive == true)
                    {
                        // A selected rate of 0 ends the loop without adding a condition, so every
                        // rate is reported.
                        if (mSelectedRate == 0) break;
                        // For example, a selected rate of 7 adds " AND SdReservations.RateNameID =
                        // 7" to the conditions.
                        mWhereString += " AND SdReservations.RateNameID = " + mSelectedRate.ToString();
                        break;
                    }
                }
            }

            // Cancelled reservations are also excluded in getStatusWhereString, so the same
            // condition appears twice in the final SQL.
            mWhereString += " AND SdReservations.ReservationStatusID <>" + ((Int32)SdlReservationStatus.ReservationStatusCancelled).ToString();

            // The string ends inside the WHERE clause, with no ORDER BY. The caller appends the
            // status conditions and the ordering.
            return mWhereString;
        }

        /// <summary>
        /// Runs the query and returns one row per reservation, followed by a single totals row. If
        /// the query returns nothing, only the totals row is returned, with zero figures.
        /// </summary>
        public List<Report.Row> ResRateReport(DateTime pStartDate, DateTime pEndDate, Boolean mTentative, Boolean mInHouse, Boolean mProvisional, Boolean mActiveOut, Boolean mConfirmed, Boolean mCheckedOut, Boolean mArrival, Boolean mArrivalAndStayOver,
            Boolean mCaptureDate, Boolean mDeparture, Boolean mNationality, Boolean mBusSource, Boolean mCarReg, Boolean mBookedBy, Boolean mResText1, Boolean mResType, Boolean mResText2, Boolean mRemarks, Boolean mEta, Boolean mEtd, Boolean mProvince,
            Boolean mPayResp, Boolean mDiscount, Boolean mResStatus, Int32 mSelectedRate)
        {
            // Holds one row per result row, in query order, and then the totals row.
            var pReportRows = new List<Report.Row>();
            // The single-row values below are overwritten on each pass. The sum locals cover the
            // whole call and feed both the totals row and the instance fields.
            int mProductID = -1;
            int mReservationID = -1;
            int mAdults = 0;
            int mChilden = 0;
            int mNights = 0;
            string mGroupName = "";
            string mGuestName = "";
            string mEmail = "";
            string mCompanyName = "";
            DateTime mDateCreated;

            DateTime mArrivalDate;
            DateTime mDepartDate;
            decimal mAccom = 0;
            decimal mPackage = 0;
            decimal mNonTaxChrg = 0;
            decimal mConf = 0;
            decimal mPayment = 0;
            decimal mAdjust = 0;
            decimal mLevy = 0;
            decimal mCommissionAmount = 0;
            decimal mExpenses = 0;
            decimal mPackageExtra = 0;
            decimal mPackageTotal = 0;
            decimal mPackageExtrasTotal = 0;
            decimal mAccomTotal = 0;
            decimal mConfTotal = 0;
            // This local hides the field of the same name. Inside this method mTotalNonTaxCharges
            // is the call's other-charges sum, and the field is left untouched.
            decimal mTotalNonTaxCharges = 0;
            decimal mPaymentTotal = 0;
            decimal mLeviyTotal = 0;
            decimal mExpenseTotal = 0;
            decimal mRefundTotal = 0;
            decimal mCommissionTotal = 0;
            // Bed nights are computed as an int and kept as a decimal with no fraction, so they
            // print as whole numbers such as "6".
            decimal mBedNights = 0;
            decimal mTotalBedNights = 0;
            decimal mTotalRoomNights = 0;
            int mAdultsTotal = 0;
            int mChildrenTotal = 0;
            try
            {

                // These names must match the @DateArrival and @DateDepart placeholders in
                // whereString and in the debtor-allocation SQL built by SdhDebtor.
                var dbParams = new List<BelraBex.Structs.DBParam>();
                // Both parameters are reduced to midnight. The capture-date end bound compares
                // against the start of the day after the end date.
                dbParams.Add(new BelraBex.Structs.DBParam { Name = "@DateArrival", DBType = DbType.DateTime, Value = pStartDate.Date });
                // .Date drops the time, so 14:30 on the end day becomes midnight of that day
                // before any comparison runs.
                dbParams.Add(new BelraBex.Structs.DBParam { Name = "@DateDepart", DBType = DbType.DateTime, Value = pEndDate.Date });

                // The ORDER BY groups reservations by RateNameID. With SELECT DISTINCT, SQL Server
                // requires ordered columns to appear in the select list, which is why whereString
                // selects RateNameID. The query does not fix the order of reservations within one
                // rate.
                string mSql = whereString(SdlCache.ActiveVenue.VenueID, mArrival, mArrivalAndStayOver,
                    mCaptureDate, mDeparture, mNationality, mBusSource, mCarReg, mBookedBy, mResText1, mResType, mResText2, mRemarks, mEta, mEtd, mProvince,
                    mPayResp, mDiscount, mResStatus, mSelectedRate) + getStatusWhereString(mTentative, mInHouse, mProvisional, mActiveOut, mConfirmed, mCheckedOut) + " ORDER BY SdReservations.RateNameID";


                // One query returns every row. Each subquery below runs per reservation.
                var pDataSet = HelperClass.GetDataSet2(mSql, dbParams);

                // Each DataRow is one reservation, and its values are read by index.
                foreach (DataRow pData in HelperClass.GetDataSetTable(pDataSet).Rows)
                {
                    // p is the column cursor and is reset for each row. Every read uses p++, so
                    // each read statement moves one column on.
                    int p = 0;
                    // Position 0 is the reservation ID, later shown in the Folio cell.
                    mReservationID = Utils.SQLObjectGetId(pData[p++]);
                    // The product ID drives the three SdhProducts lookups for Room Code, Room
                    // Description and Room Type.
                    mProductID = Utils.SQLObjectGetId(pData[p++]);
                    mGroupName = Utils.SQLObjectGetString(pData[p++]).Trim();
                    mGuestName = Utils.SQLObjectGetString(pData[p++]);
                    mCompanyName = Utils.SQLObjectGetString(pData[p++]);
                    mEmail = Utils.SQLObjectGetString(pData[p++]);
                    // Positions 6 to 8 are the created, arrival and departure dates.
                    mDateCreated = Utils.SQLObjectGetDateTime(pData[p++]);
                    mArrivalDate = Utils.SQLObjectGetDateTime(pData[p++]);
                    mDepartDate = Utils.SQLObjectGetDateTime(pData[p++]);

                    // The third flag is false for data rows and true for the totals row built
                    // after the loop.
                    Report.Row reportRow = mBuilder.NewRow(-1, Report.EntityTypeEnum.none, false, false, "", "", 0, 0);
                    // Product name, description and type name are fetched for each row through
                    // SdhProducts rather than in the SQL.
                    reportRow.Cells.Add(mBuilder.NewCell(SdhProducts.GetProductName(mProductID), -1, Report.EntityTypeEnum.none, false, false, "", "", 0, ReportBuilder.HorizontalAlignment.Left));
                    reportRow.Cells.Add(mBuilder.NewCell(SdhProducts.GetProductDescription(mProductID), -1, Report.EntityTypeEnum.none, false, false, "", "", 0, ReportBuilder.HorizontalAlignment.Left));
                    reportRow.Cells.Add(mBuilder.NewCell(SdhProducts.GetProductTypeName(mProductID), -1, Report.EntityTypeEnum.none, false, false, "", "", 0, ReportBuilder.HorizontalAlignment.Left));
                    reportRow.Cells.Add(mBuilder.NewCell(mGroupName, -1, Report.EntityTypeEnum.none, false, false, "", "", 0, ReportBuilder.HorizontalAlignment.Left));
                    // An empty guest name or company name shows "<Guest>", and an empty email
                    // shows "<Unspecified>".
                    reportRow.Cells.Add(mBuilder.NewCell(((mGuestName == "") ? "<Guest>" : mGuestName), -1, Report.EntityTypeEnum.none, false, false, "", "", 0, ReportBuilder.HorizontalAlignment.Left));
                    reportRow.Cells.Add(mBuilder.NewCell(((mCompanyName == "") ? "<Guest>" : mCompanyName), -1, Report.EntityTypeEnum.none, false, false, "", "", 0, ReportBuilder.HorizontalAlignment.Left));
                    reportRow.Cells.Add(mBuilder.NewCell(((mEmail == "") ? "<Unspecified>" : mEmail), -1, Report.EntityTypeEnum.none, false, false, "", "", 0, ReportBuilder.HorizontalAlignment.Left));
                    // The Folio cell shows the reservation ID.
                    reportRow.Cells.Add(mBuilder.NewCell(mReservationID.ToString(), -1, Report.EntityTypeEnum.none, false, false, "", "", 0, ReportBuilder.HorizontalAlignment.Left));
                    // In a custom date format "/" stands for the current culture's date separator,
                    // so only the day-month-year order is fixed.
                    reportRow.Cells.Add(mBuilder.NewCell(mDateCreated.ToString("dd/MM/yyyy"), -1, Report.EntityTypeEnum.none, false, false, "", "", 0, ReportBuilder.HorizontalAlignment.Left));
                    reportRow.Cells.Add(mBuilder.NewCell(mArrivalDate.ToString("dd/MM/yyyy"), -1, Report.EntityTypeEnum.none, false, false, "", "", 0, ReportBuilder.HorizontalAlignment.Left));
                    reportRow.Cells.Add(mBuilder.NewCell(mDepartDate.ToString("dd/MM/yyyy"), -1, Report.EntityTypeEnum.none, false, false, "", "", 0, ReportBuilder.HorizontalAlignment.Left));
                    // Positions 9 to 13 are the guest name, work phone, cell number, booked-by
                    // email and guest email. They are shown as returned, with no fallback text.
                    reportRow.Cells.Add(mBuilder.NewCell(Utils.SQLObjectGetString(pData[p++]), -1, Report.EntityTypeEnum.none, false, false, "", "", 0, ReportBuilder.HorizontalAlignment.Left));
                    reportRow.Cells.Add(mBuilder.NewCell(Utils.SQLObjectGetString(pData[p++]), -1, Report.EntityTypeEnum.none, false, false, "", "", 0, ReportBuilder.HorizontalAlignment.Left));
                    reportRow.Cells.Add(mBuilder.NewCell(Utils.SQLObjectGetString(pData[p++]), -1, Report.EntityTypeEnum.none, false, false, "", "", 0, ReportBuilder.HorizontalAlignment.Left));
                    reportRow.Cells.Add(mBuilder.NewCell(Utils.SQLObjectGetString(pData[p++]), -1, Report.EntityTypeEnum.none, false, false, "", "", 0, ReportBuilder.HorizontalAlignment.Left));
                    reportRow.Cells.Add(mBuilder.NewCell(Utils.SQLObjectGetString(pData[p++]), -1, Report.EntityTypeEnum.none, false, false, "", "", 0, ReportBuilder.HorizontalAlignment.Left));
                    // Adults and the child sum are converted with Convert.ToInt16. Each value must
                    // be non-null and fit in a 16-bit integer, or the conversion throws.
                    mAdults = Convert.ToInt16(pData[p++]);
                    // Adults come from position 14 and are added to the call's adult sum before
                    // any cell is made.
                    mAdultsTotal += mAdults;

                    // Position 15 is Child1 + Child2 + Child3, computed in SQL, where one NULL
                    // child field makes the whole sum NULL.
                    mChilden = Convert.ToInt16(pData[p++]);
                    mChildrenTotal += mChilden;

                    // Position 16 is IsConference. DataRow returns DBNull for a NULL, which
                    // Convert.ToBoolean cannot convert.
                    bool isConf = Convert.ToBoolean(pData[p++]);

                    reportRow.Cells.Add(mBuilder.NewCell(mAdults.ToString(), -1, Report.EntityTypeEnum.none, false, false, "", "", 0, ReportBuilder.HorizontalAlignment.Left));
                    reportRow.Cells.Add(mBuilder.NewCell(mChilden.ToString(), -1, Report.EntityTypeEnum.none, false, false, "", "", 0, ReportBuilder.HorizontalAlignment.Left));
                    // Position 17 is the rate name, trimmed. It is NULL when the reservation has
                    // no RateNameID.
                    reportRow.Cells.Add(mBuilder.NewCell(Utils.SQLObjectGetString(pData[p++]).Trim(), -1, Report.EntityTypeEnum.none, false, false, "", "", 0, ReportBuilder.HorizontalAlignment.Left));
                    // p is 18 here. The package sum covers non-cancelled transactions that have a
                    // product and a Package_RateNameID, of any product type.
                    mPackage = Utils.SQLObjectGetDecimal(pData[p++]);
                    mAccom = Utils.SQLObjectGetDecimal(pData[p++]);
                    // Position 20 is the conferencing sum.
                    mConf = Utils.SQLObjectGetDecimal(pData[p++]);
                    // Position 21 is the non-taxable sum.
                    mNonTaxChrg = Utils.SQLObjectGetDecimal(pData[p++]);
                    // Position 22 is payments. The SUM is wrapped in isnull(…, 0), so a
                    // reservation with no payments adds the debtor allocation to 0 rather than to
                    // NULL, which would make the whole value NULL.
                    mPayment = Utils.SQLObjectGetDecimal(pData[p++]);
                    // Position 23 sums expense transactions of every type except refund,
                    // commission, taxable, gratuity taxable and gratuity non-taxable. The two
                    // other expense subqueries sum those types, so each expense transaction lands
                    // in exactly one of the three.
                    mExpenses = Utils.SQLObjectGetDecimal(pData[p++]);
                    mAdjust = Utils.SQLObjectGetDecimal(pData[p++]);
                    // Position 25 sums transactions that carry a LevyID. There is no product join,
                    // so levies need no product row.
                    mLevy = Utils.SQLObjectGetDecimal(pData[p++]);
                    mCommissionAmount = Utils.SQLObjectGetDecimal(pData[p++]);
                    mPackageExtra = Utils.SQLObjectGetDecimal(pData[p++]);
                    // The call's sums grow row by row and are used only after the loop, for the
                    // totals row and the instance fields.
                    mPackageTotal += mPackage;
                    mCommissionTotal += mCommissionAmount;
                    mAccomTotal += mAccom;
                    mPackageExtrasTotal += mPackageExtra;
                    mConfTotal += mConf;
                    mTotalNonTaxCharges += mNonTaxChrg;
                    mPaymentTotal += mPayment;
                    mRefundTotal += mAdjust;
                    mLeviyTotal += mLevy;
                    mExpenseTotal += mExpenses;

                    // The currency symbol becomes a literal prefix in a custom format. With symbol
                    // "R", 1234.5 shows as "R 1,234.50" and -1234.5 as "-R 1,234.50". Group and
                    // decimal marks follow the current culture.
                    reportRow.Cells.Add(mBuilder.NewCell(mPackage.ToString(SdlCache.ActiveVenue.CurrencySymbol + " #,##0.00"), -1, Report.EntityTypeEnum.none, false, false, "", "", 0, ReportBuilder.HorizontalAlignment.Right));
                    reportRow.Cells.Add(mBuilder.NewCell(mAccom.ToString(SdlCache.ActiveVenue.CurrencySymbol + " #,##0.00"), -1, Report.EntityTypeEnum.none, false, false, "", "", 0, ReportBuilder.HorizontalAlignment.Right));
                    reportRow.Cells.Add(mBuilder.NewCell(mPackageExtra.ToString(SdlCache.ActiveVenue.CurrencySymbol + " #,##0.00"), -1, Report.EntityTypeEnum.none, false, false, "", "", 0, ReportBuilder.HorizontalAlignment.Right));
                    reportRow.Cells.Add(mBuilder.NewCell(mConf.ToString(SdlCache.ActiveVenue.CurrencySymbol + " #,##0.00"), -1, Report.EntityTypeEnum.none, false, false, "", "", 0, ReportBuilder.HorizontalAlignment.Right));
                    reportRow.Cells.Add(mBuilder.NewCell(mNonTaxChrg.ToString(SdlCache.ActiveVenue.CurrencySymbol + " #,##0.00"), -1, Report.EntityTypeEnum.none, false, false, "", "", 0, ReportBuilder.HorizontalAlignment.Right));
                    reportRow.Cells.Add(mBuilder.NewCell(mLevy.ToString(SdlCache.ActiveVenue.CurrencySymbol + " #,##0.00"), -1, Report.EntityTypeEnum.none, false, false, "", "", 0, ReportBuilder.HorizontalAlignment.Right));
                    reportRow.Cells.Add(mBuilder.NewCell(mPayment.ToString(SdlCache.ActiveVenue.CurrencySymbol + " #,##0.00"), -1, Report.EntityTypeEnum.none, false, false, "", "", 0, ReportBuilder.HorizontalAlignment.Right));
                    reportRow.Cells.Add(mBuilder.NewCell(mExpenses.ToString(SdlCache.ActiveVenue.CurrencySymbol + " #,##0.00"), -1, Report.EntityTypeEnum.none, false, false, "", "", 0, ReportBuilder.HorizontalAlignment.Right));
                    reportRow.Cells.Add(mBuilder.NewCell(mAdjust.ToString(SdlCache.ActiveVenue.CurrencySymbol + " #,##0.00"), -1, Report.EntityTypeEnum.none, false, false, "", "", 0, ReportBuilder.HorizontalAlignment.Right));
                    reportRow.Cells.Add(mBuilder.NewCell(mCommissionAmount.ToString(SdlCache.ActiveVenue.CurrencySymbol + " #,##0.00"), -1, Report.EntityTypeEnum.none, false, false, "", "", 0, ReportBuilder.HorizontalAlignment.Right));
                    // Total adds payments and refunds on top of the charge columns. The package
                    // amount is not included in this sum.
                    reportRow.Cells.Add(mBuilder.NewCell((mPayment + mConf + mNonTaxChrg + mAccom + mLevy + mCommissionAmount + mExpenses + mPackageExtra + mAdjust).ToString(SdlCache.ActiveVenue.CurrencySymbol + " #,##0.00"), -1, Report.EntityTypeEnum.none, false, false, "", "", 0, ReportBuilder.HorizontalAlignment.Right));
                    // Nett Revenue leaves out payments, refunds and the package amount. For
                    // example, accom 100, levy 10 and payment 110 give a Total of 220 and a Nett
                    // of 110.
                    reportRow.Cells.Add(mBuilder.NewCell((mAccom + mConf + mCommissionAmount + mNonTaxChrg + mPackageExtra + mLevy + mExpenses).ToString(SdlCache.ActiveVenue.CurrencySymbol + " #,##0.00"), -1, Report.EntityTypeEnum.none, false, false, "", "", 0, ReportBuilder.HorizontalAlignment.Right));
                    // Conference reservations get blank night cells and add nothing to the
                    // bed-night or room-night totals.
                    if (!isConf)
                    {
                        // Nights is the whole-day difference between the departure and arrival
                        // dates. For example, arriving on the 3rd and departing on the 5th gives 2
                        // nights, and 2 adults plus 1 child then give 6 bed nights.
                        mNights = (mDepartDate.Date - mArrivalDate.Date).Days;
                        mBedNights = (mAdults + mChilden) * mNights;
                        // The bed-night product goes in the Bed Nights cell, and the night count
                        // itself goes in Room Nights.
                        reportRow.Cells.Add(mBuilder.NewCell(mBedNights.ToString(), -1, Report.EntityTypeEnum.none, false, false, "", "", 0, ReportBuilder.HorizontalAlignment.Center));
                        reportRow.Cells.Add(mBuilder.NewCell((mNights).ToString(), -1, Report.EntityTypeEnum.none, false, false, "", "", 0, ReportBuilder.HorizontalAlignment.Center));
                        // Only non-conference rows feed the two night sums.
                        mTotalBedNights += mBedNights;
                        mTotalRoomNights += mNights;
                    }
                    else
                    {
                        // Two blank cells keep the row in step with the Bed Nights and Room Nights
                        // headers, so that later cells stay under the right columns.
                        reportRow.Cells.Add(mBuilder.NewCell("", -1, Report.EntityTypeEnum.none, false, false, "", "", 0, ReportBuilder.HorizontalAlignment.Left));
                        reportRow.Cells.Add(mBuilder.NewCell("", -1, Report.EntityTypeEnum.none, false, false, "", "", 0, ReportBuilder.HorizontalAlignment.Left));
                    }
                    // Position 28 is the username of the user who created the booking.
                    reportRow.Cells.Add(mBuilder.NewCell(Utils.SQLObjectGetString(pData[p++]).Trim(), -1, Report.EntityTypeEnum.none, false, false, "", "", 0, ReportBuilder.HorizontalAlignment.Left));
                    // The three optional-column lists must stay in the same order: the headers in
                    // ReservationByRateReport, the SQL fragments in getExtraFiledsSQLStr, and the
                    // reads below. Each read takes the next column by position, so dropping or
                    // reordering one entry moves every later cell.
                    p += 2; //Skip Voucher and RateNameID

                    // Each option reads one column, except car registration, which reads two. The
                    // reads follow the header order.
                    if (mNationality)
                    {
                        reportRow.Cells.Add(mBuilder.NewCell(Utils.SQLObjectGetString(pData[p++]).Trim(), -1, Report.EntityTypeEnum.none, false, false, "", "", 0, ReportBuilder.HorizontalAlignment.Left));
                    }
                    if (mBusSource)
                    {
                        reportRow.Cells.Add(mBuilder.NewCell(Utils.SQLObjectGetString(pData[p++]).Trim(), -1, Report.EntityTypeEnum.none, false, false, "", "", 0, ReportBuilder.HorizontalAlignment.Left));
                    }
                    if (mProvince)
                    {
                        reportRow.Cells.Add(mBuilder.NewCell(Utils.SQLObjectGetString(pData[p++]).Trim(), -1, Report.EntityTypeEnum.none, false, false, "", "", 0, ReportBuilder.HorizontalAlignment.Left));
                    }
                    // Car registration uses two SQL columns but fills one cell, so p moves forward
                    // twice in this block. An empty first value with a second value of "AB" gives
                    // ", AB".
                    if (mCarReg)
                    {
                        // The first registration is read, and p moves on to the second.
                        string reading = Utils.SQLObjectGetString(pData[p++]).Trim();
                        reading += (pData[p] == null) ? "" : ", " + Utils.SQLObjectGetString(pData[p]).Trim();
                        reportRow.Cells.Add(mBuilder.NewCell(reading, -1, Report.EntityTypeEnum.none, false, false, "", "", 0, ReportBuilder.HorizontalAlignment.Left));
                        // The second registration was read in place, so p is moved past it here.
                        p++;
                    }
                    if (mBookedBy)
                    {
                        // The "Guest" fallback applies only when SQLObjectGetString returns null,
                        // not when it returns an empty string.
                        reportRow.Cells.Add(mBuilder.NewCell((Utils.SQLObjectGetString(pData[p]) == null) ? "Guest" : Utils.SQLObjectGetString(pData[p]).Trim(), -1, Report.EntityTypeEnum.none, false, false, "", "", 0, ReportBuilder.HorizontalAlignment.Left));
                        // The value is read twice in the line above without advancing, so p moves
                        // on only now.
                        p++;
                    }
                    if (mPayResp)
                    {
                        // The same null rule as Booked By, applied to the account name for
                        // Agent_AccountID.
                        reportRow.Cells.Add(mBuilder.NewCell((Utils.SQLObjectGetString(pData[p]) == null) ? "Guest" : Utils.SQLObjectGetString(pData[p]).Trim(), -1, Report.EntityTypeEnum.none, false, false, "", "", 0, ReportBuilder.HorizontalAlignment.Left));
                        p++;
                    }
                    if (mResText1)
                    {
                        // The market category name, trimmed.
                        reportRow.Cells.Add(mBuilder.NewCell(Utils.SQLObjectGetString(pData[p++]).Trim(), -1, Report.EntityTypeEnum.none, false, false, "", "", 0, ReportBuilder.HorizontalAlignment.Left));
                    }
                    if (mResText2)
                    {
                        // The UserField1 value, trimmed.
                        reportRow.Cells.Add(mBuilder.NewCell(Utils.SQLObjectGetString(pData[p++]).Trim(), -1, Report.EntityTypeEnum.none, false, false, "", "", 0, ReportBuilder.HorizontalAlignment.Left));
                    }
                    if (mResType)
                    {
                        reportRow.Cells.Add(mBuilder.NewCell(Utils.SQLObjectGetString(pData[p++]).Trim(), -1, Report.EntityTypeEnum.none, false, false, "", "", 0, ReportBuilder.HorizontalAlignment.Left));
                    }
                    if (mResStatus)
                    {
                        reportRow.Cells.Add(mBuilder.NewCell(Utils.SQLObjectGetString(pData[p++]).Trim(), -1, Report.EntityTypeEnum.none, false, false, "", "", 0, ReportBuilder.HorizontalAlignment.Left));
                    }
                    if (mRemarks)
                    {
                        reportRow.Cells.Add(mBuilder.NewCell(Utils.SQLObjectGetString(pData[p++]).Trim(), -1, Report.EntityTypeEnum.none, false, false, "", "", 0, ReportBuilder.HorizontalAlignment.Left));
                    }
                    if (mDiscount)
                    {
                        // The discount sum appears as text, not in the currency format of the
                        // fixed money cells.
                        reportRow.Cells.Add(mBuilder.NewCell(Utils.SQLObjectGetString(pData[p++]).Trim(), -1, Report.EntityTypeEnum.none, false, false, "", "", 0, ReportBuilder.HorizontalAlignment.Left));
                    }
                    if (mEta)
                    {
                        // ETA or start time, as chosen in the SQL, shown as text.
                        reportRow.Cells.Add(mBuilder.NewCell(Utils.SQLObjectGetString(pData[p++]).Trim(), -1, Report.EntityTypeEnum.none, false, false, "", "", 0, ReportBuilder.HorizontalAlignment.Left));
                    }
                    if (mEtd)
                    {
                        reportRow.Cells.Add(mBuilder.NewCell(Utils.SQLObjectGetString(pData[p++]).Trim(), -1, Report.EntityTypeEnum.none, false, false, "", "", 0, ReportBuilder.HorizontalAlignment.Left));
                    }

                    // The finished row is added. Its cell count equals the header count when the
                    // flags match those used to build the headers.
                    pReportRows.Add(reportRow);
                }

                //Totals
                Report.Row tReportRow = mBuilder.NewRow(-1, Report.EntityTypeEnum.none, true, false, "", "", 0, 0);
                pReportRows.Add(tReportRow);

                // These instance totals grow with each call and are never reset, so reusing an
                // instance carries earlier figures forward.
                mTotalPackage += mPackageTotal;
                mTotalAccom += mAccomTotal;
                mTotalPackageExtras += mPackageExtrasTotal;
                mTotalConf += mConfTotal;
                // mTotalNonTaxCharges here is the local, not the field. The call's other-charges
                // sum goes into mTotalCharges.
                mTotalCharges += mTotalNonTaxCharges;
                mTotalPayments += mPaymentTotal;
                mTotalExpenses += mExpenseTotal;
                mTotalRefund += mRefundTotal;
                mTotalLevies += mLeviyTotal;
                mTotalCommissions += mCommissionTotal;
                // Bed and room nights come from non-conference rows only.
                mTotalBeds += mTotalBedNights;
                mTotalRooms += mTotalRoomNights;
                mTotalAdults += mAdultsTotal;
                mTotalChildren += mChildrenTotal;

                // Fifteen blank cells place "Total" under the Guest Email column, followed by the
                // adult and child totals. The totals row has no cells for Username or any optional
                // column.
                tReportRow.Cells.Add(mBuilder.NewCell("", -1, Report.EntityTypeEnum.none, false, false, "", "", 0, ReportBuilder.HorizontalAlignment.Left));
                tReportRow.Cells.Add(mBuilder.NewCell("", -1, Report.EntityTypeEnum.none, false, false, "", "", 0, ReportBuilder.HorizontalAlignment.Left));
                tReportRow.Cells.Add(mBuilder.NewCell("", -1, Report.EntityTypeEnum.none, false, false, "", "", 0, ReportBuilder.HorizontalAlignment.Left));
                tReportRow.Cells.Add(mBuilder.NewCell("", -1, Report.EntityTypeEnum.none, false, false, "", "", 0, ReportBuilder.HorizontalAlignment.Left));
                tReportRow.Cells.Add(mBuilder.NewCell("", -1, Report.EntityTypeEnum.none, false, false, "", "", 0, ReportBuilder.HorizontalAlignment.Left));
                tReportRow.Cells.Add(mBuilder.NewCell("", -1, Report.EntityTypeEnum.none, false, false, "", "", 0, ReportBuilder.HorizontalAlignment.Left));
                tReportRow.Cells.Add(mBuilder.NewCell("", -1, Report.EntityTypeEnum.none, false, false, "", "", 0, ReportBuilder.HorizontalAlignment.Left));
                tReportRow.Cells.Add(mBuilder.NewCell("", -1, Report.EntityTypeEnum.none, false, false, "", "", 0, ReportBuilder.HorizontalAlignment.Left));
                tReportRow.Cells.Add(mBuilder.NewCell("", -1, Report.EntityTypeEnum.none, false, false, "", "", 0, ReportBuilder.HorizontalAlignment.Left));
                tReportRow.Cells.Add(mBuilder.NewCell("", -1, Report.EntityTypeEnum.none, false, false, "", "", 0, ReportBuilder.HorizontalAlignment.Left));
                tReportRow.Cells.Add(mBuilder.NewCell("", -1, Report.EntityTypeEnum.none, false, false, "", "", 0, ReportBuilder.HorizontalAlignment.Left));
                tReportRow.Cells.Add(mBuilder.NewCell("", -1, Report.EntityTypeEnum.none, false, false, "", "", 0, ReportBuilder.HorizontalAlignment.Left));
                tReportRow.Cells.Add(mBuilder.NewCell("", -1, Report.EntityTypeEnum.none, false, false, "", "", 0, ReportBuilder.HorizontalAlignment.Left));
                tReportRow.Cells.Add(mBuilder.NewCell("", -1, Report.EntityTypeEnum.none, false, false, "", "", 0, ReportBuilder.HorizontalAlignment.Left));
                tReportRow.Cells.Add(mBuilder.NewCell("", -1, Report.EntityTypeEnum.none, false, false, "", "", 0, ReportBuilder.HorizontalAlignment.Left));
                // "Total" sits under the Guest Email header.
                tReportRow.Cells.Add(mBuilder.NewCell("Total", -1, Report.EntityTypeEnum.none, false, false, "", "", 0, ReportBuilder.HorizontalAlignment.Left));
                // The "0" format prints a whole number without group separators, such as "1234".
                tReportRow.Cells.Add(mBuilder.NewCell(mAdultsTotal.ToString("0"), -1, Report.EntityTypeEnum.none, false, false, "", "", 0, ReportBuilder.HorizontalAlignment.Left));
                tReportRow.Cells.Add(mBuilder.NewCell(mChildrenTotal.ToString("0"), -1, Report.EntityTypeEnum.none, false, false, "", "", 0, ReportBuilder.HorizontalAlignment.Left));
                // This blank cell sits under Rate/Package sold, so the package total lines up
                // under Package Total.
                tReportRow.Cells.Add(mBuilder.NewCell("", -1, Report.EntityTypeEnum.none, false, false, "", "", 0, ReportBuilder.HorizontalAlignment.Left));
                // Each money total uses the same currency format as the data cells.
                tReportRow.Cells.Add(mBuilder.NewCell(mPackageTotal.ToString(SdlCache.ActiveVenue.CurrencySymbol + " #,##0.00"), -1, Report.EntityTypeEnum.none, false, false, "", "", 0, ReportBuilder.HorizontalAlignment.Right));
                tReportRow.Cells.Add(mBuilder.NewCell(mAccomTotal.ToString(SdlCache.ActiveVenue.CurrencySymbol + " #,##0.00"), -1, Report.EntityTypeEnum.none, false, false, "", "", 0, ReportBuilder.HorizontalAlignment.Right));
                tReportRow.Cells.Add(mBuilder.NewCell(mPackageExtrasTotal.ToString(SdlCache.ActiveVenue.CurrencySymbol + " #,##0.00"), -1, Report.EntityTypeEnum.none, false, false, "", "", 0, ReportBuilder.HorizontalAlignment.Right));
                tReportRow.Cells.Add(mBuilder.NewCell(mConfTotal.ToString(SdlCache.ActiveVenue.CurrencySymbol + " #,##0.00"), -1, Report.EntityTypeEnum.none, false, false, "", "", 0, ReportBuilder.HorizontalAlignment.Right));
                // The Other Charges total comes from the local that hides the field of the same
                // name.
                tReportRow.Cells.Add(mBuilder.NewCell(mTotalNonTaxCharges.ToString(SdlCache.ActiveVenue.CurrencySymbol + " #,##0.00"), -1, Report.EntityTypeEnum.none, false, false, "", "", 0, ReportBuilder.HorizontalAlignment.Right));
                tReportRow.Cells.Add(mBuilder.NewCell(mLeviyTotal.ToString(SdlCache.ActiveVenue.CurrencySymbol + " #,##0.00"), -1, Report.EntityTypeEnum.none, false, false, "", "", 0, ReportBuilder.HorizontalAlignment.Right));
                tReportRow.Cells.Add(mBuilder.NewCell(mPaymentTotal.ToString(SdlCache.ActiveVenue.CurrencySymbol + " #,##0.00"), -1, Report.EntityTypeEnum.none, false, false, "", "", 0, ReportBuilder.HorizontalAlignment.Right));
                tReportRow.Cells.Add(mBuilder.NewCell(mExpenseTotal.ToString(SdlCache.ActiveVenue.CurrencySymbol + " #,##0.00"), -1, Report.EntityTypeEnum.none, false, false, "", "", 0, ReportBuilder.HorizontalAlignment.Right));
                tReportRow.Cells.Add(mBuilder.NewCell(mRefundTotal.ToString(SdlCache.ActiveVenue.CurrencySymbol + " #,##0.00"), -1, Report.EntityTypeEnum.none, false, false, "", "", 0, ReportBuilder.HorizontalAlignment.Right));
                tReportRow.Cells.Add(mBuilder.NewCell(mCommissionTotal.ToString(SdlCache.ActiveVenue.CurrencySymbol + " #,##0.00"), -1, Report.EntityTypeEnum.none, false, false, "", "", 0, ReportBuilder.HorizontalAlignment.Right));
                // The same sums as the per-row Total and Nett Revenue, applied to the column
                // totals.
                tReportRow.Cells.Add(mBuilder.NewCell((mAccomTotal + mConfTotal + mTotalNonTaxCharges + mPaymentTotal + mExpenseTotal + mLeviyTotal + mCommissionTotal + mPackageExtrasTotal + mRefundTotal).ToString(SdlCache.ActiveVenue.CurrencySymbol + " #,##0.00"), -1, Report.EntityTypeEnum.none, false, false, "", "", 0, ReportBuilder.HorizontalAlignment.Right));
                tReportRow.Cells.Add(mBuilder.NewCell((mAccomTotal + mConfTotal + mTotalNonTaxCharges + mCommissionTotal + mLeviyTotal + mExpenseTotal + mPackageExtrasTotal).ToString(SdlCache.ActiveVenue.CurrencySymbol + " #,##0.00"), -1, Report.EntityTypeEnum.none, false, false, "", "", 0, ReportBuilder.HorizontalAlignment.Right));
                // Conference reservations contribute nothing to these two totals.
                tReportRow.Cells.Add(mBuilder.NewCell((mTotalBedNights).ToString(), -1, Report.EntityTypeEnum.none, false, false, "", "", 0, ReportBuilder.HorizontalAlignment.Center));
                tReportRow.Cells.Add(mBuilder.NewCell((mTotalRoomNights).ToString(), -1, Report.EntityTypeEnum.none, false, false, "", "", 0, ReportBuilder.HorizontalAlignment.Center));
                // This is reached whether or not the query returned rows, so the list always holds
                // at least the totals row.
                return pReportRows;
            }
            catch (Exception ex)
            {
                // The original exception is kept as the inner exception, with its message copied
                // to the new one.
                throw new Exception(ex.Message, ex);
            }

        }

    }
}
