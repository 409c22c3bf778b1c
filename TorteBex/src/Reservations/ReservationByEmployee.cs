/*
 * Builds a reservation report for the active venue, with one row per reservation showing contact
 * details, guest counts, a money breakdown and bed and room nights, followed by a totals row.
 * ReservationByEmployeeReport defines the section's columns and then calls ResListReport, which
 * runs one SQL query and turns each result row into report cells. whereString assembles the query
 * text and appends the optional select items from getExtraFiledsSQLStr; the output of
 * getStatusWhereString is appended after it to drop unwanted statuses. The optional flags on
 * ResEmployeeStruct drive the column headers, the SQL select list and the reading loop, so all
 * three must handle them in the same order. Per-call sums are also added into instance fields that
 * persist across calls.
 */
#region Using Directives

using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Windows.Forms;
using System.Diagnostics;
using System.ComponentModel;
using SBase;
using BelraBex;
using DatabaseHandlers;

#endregion

namespace TorteBex.Reservations
{
    /// <summary>
    /// Holds one ReportBuilder and a set of running totals. A single instance can produce several
    /// reports, and its total fields grow with each call to ResListReport because nothing here
    /// resets them.
    /// </summary>
    public class ReservationByEmployee
    {
        /// <summary>
        /// Shared factory for sections, columns, rows and cells. It is created in the constructor
        /// and used by both public methods, so ResListReport can also be called on its own after
        /// construction.
        /// </summary>
        private ReportBuilder mBuilder;
        /// <summary>
        /// Running totals across calls. ResListReport adds its per-query sums into these after the
        /// row loop. For example, two calls whose accommodation sums are 500 and 300 leave
        /// mTotalAccom at 800.
        /// </summary>
        private decimal mTotalPackage;
        private decimal mTotalPackageExtras;
        private decimal mTotalAccom;
        private decimal mTotalConf;
        private decimal mTotalNonTaxCharges;
        /// <summary>
        /// Receives the per-call sum of the Other Charges column (lTotalNonTaxCharges), not the row
        /// Total column.
        /// </summary>
        private decimal mTotalCharges;
        private decimal mTotalRevenue;
        private decimal mTotalPayments;
        private decimal mTotalTax;
        private decimal mTotalExpenses;
        private decimal mTotalRefund;
        private decimal mTotalLevies;
        private decimal mTotalCommissions;
        /// <summary>
        /// The bed and room night totals come only from non-conference rows. The adult and child
        /// totals below come from every row, including conference ones.
        /// </summary>
        private decimal mTotalBeds;
        private decimal mTotalRooms;
        private int mTotalAdults;
        private int mTotalChildren;

        /// <summary>
        /// Creates the builder up front, so mBuilder is set before either public method runs.
        /// </summary>
        public ReservationByEmployee()
        {
            mBuilder = new ReportBuilder();
        }

        /// <summary>
        /// Builds the whole report: fixed header text, the section's columns, then the data rows
        /// from ResListReport. pEmployee is either a user ID or -1; -1 selects the filter for any
        /// responsible user other than 0. pResEmployeeStruct chooses the date mode, the statuses to
        /// keep and the optional columns.
        /// </summary>
        public Report ReservationByEmployeeReport(DateTime pStartDate, DateTime pEndDate, int pEmployee, ResEmployeeStruct pResEmployeeStruct)
        {
            // Descriptive lines passed to the Report header. They explain the inclusive range to
            // the reader and have no effect on the query.
            List<String> headerInfo = new List<string>();
            headerInfo.Add("Reservation By Employee");
            headerInfo.Add("This report selects all reservations that fall within the period selected and are related to reservations only.");
            headerInfo.Add("Both dates are inclusive. e.g. If you select the arrival date option it will select all reservations where the arrival date falls on or within the dates selected.");
            headerInfo.Add("The figures displayed reflect the totals of ALL transactions recorded on reservations selected.");

            Report report = new Report("Reservation By Employee", headerInfo, pStartDate, pEndDate);

            // A single section holds every row, including the totals row that ResListReport
            // appends at the end.
            Report.Section section1 = mBuilder.NewSection();
            // The 34 fixed columns below must match, in order, the 34 cells ResListReport adds to
            // each data row before the optional ones. Adding or moving a column here without
            // moving its cell puts every later value under the wrong header.
            section1.Columns.Add(mBuilder.NewColumn("Room Code", true));
            section1.Columns.Add(mBuilder.NewColumn("Room Description", true, false, "", "", 0, 0, 200));
            section1.Columns.Add(mBuilder.NewColumn("Room Type", true, false, "", "", 0, 0, 200));
            section1.Columns.Add(mBuilder.NewColumn("Conf/Group Name", true, false, "", "", 0, 0, 100));
            section1.Columns.Add(mBuilder.NewColumn("Booked by", true, false, "", "", 0, 0, 150));
            section1.Columns.Add(mBuilder.NewColumn("Payment Resp", true));
            section1.Columns.Add(mBuilder.NewColumn("Int. Tour Operator", true));
            section1.Columns.Add(mBuilder.NewColumn("Folio", true));
            section1.Columns.Add(mBuilder.NewColumn("Date Created", true));
            section1.Columns.Add(mBuilder.NewColumn("Arrival", true));
            section1.Columns.Add(mBuilder.NewColumn("Departure", true));
            section1.Columns.Add(mBuilder.NewColumn("Guest", true, false, "", "", 0, 0, 200));
            section1.Columns.Add(mBuilder.NewColumn("Work Phone", true, false, "", "", 0, 0, 150));
            section1.Columns.Add(mBuilder.NewColumn("Cell", true, false, "", "", 0, 0, 150));
            section1.Columns.Add(mBuilder.NewColumn("Booked By Email", true));
            section1.Columns.Add(mBuilder.NewColumn("Guest Email", true));
            section1.Columns.Add(mBuilder.NewColumn("Adult", true));
            section1.Columns.Add(mBuilder.NewColumn("Child", true));
            section1.Columns.Add(mBuilder.NewColumn("Rate/Package sold", true));
            // Money columns are right-aligned to match the right-aligned, currency-formatted cells
            // built in ResListReport.
            section1.Columns.Add(mBuilder.NewColumn("Package Total(Excl. Levies)", true, false, "", "", 0, 0, 200, ReportBuilder.HorizontalAlignment.RIGHT));
            section1.Columns.Add(mBuilder.NewColumn("Accom", true, false, "", "", 0, 0, 200, ReportBuilder.HorizontalAlignment.RIGHT));
            section1.Columns.Add(mBuilder.NewColumn("Package Extras(Excl. Levies)", true, false, "", "", 0, 0, 200, ReportBuilder.HorizontalAlignment.RIGHT));
            section1.Columns.Add(mBuilder.NewColumn("Conference Room Charges", true, false, "", "", 0, 0, 200, ReportBuilder.HorizontalAlignment.RIGHT));
            section1.Columns.Add(mBuilder.NewColumn("Other Charges", true, false, "", "", 0, 0, 200, ReportBuilder.HorizontalAlignment.RIGHT));
            section1.Columns.Add(mBuilder.NewColumn("Levies", true, false, "", "", 0, 0, 200, ReportBuilder.HorizontalAlignment.RIGHT));
            section1.Columns.Add(mBuilder.NewColumn("Payments", true, false, "", "", 0, 0, 200, ReportBuilder.HorizontalAlignment.RIGHT));
            section1.Columns.Add(mBuilder.NewColumn("Expenses", true, false, "", "", 0, 0, 200, ReportBuilder.HorizontalAlignment.RIGHT));
            section1.Columns.Add(mBuilder.NewColumn("Refunds", true, false, "", "", 0, 0, 200, ReportBuilder.HorizontalAlignment.RIGHT));
            section1.Columns.Add(mBuilder.NewColumn("Commision", true, false, "", "", 0, 0, 200, ReportBuilder.HorizontalAlignment.RIGHT));
            // Total is the sum of every money amount in the row except Package Total.
            // ResListReport holds the exact formula and a worked figure.
            section1.Columns.Add(mBuilder.NewColumn("Total", true, false, "", "", 0, 0, 200, ReportBuilder.HorizontalAlignment.RIGHT));
            // Nett Revenue equals the Total column less Payments and Refunds.
            section1.Columns.Add(mBuilder.NewColumn("Nett Revenue", true, false, "", "", 0, 0, 200, ReportBuilder.HorizontalAlignment.RIGHT));
            // Night columns are centered. They stay blank for conference reservations.
            section1.Columns.Add(mBuilder.NewColumn("Bed Nights", true, false, "", "", 0, 0, 0, ReportBuilder.HorizontalAlignment.CENTER));
            section1.Columns.Add(mBuilder.NewColumn("Room Nights", true, false, "", "", 0, 0, 0, ReportBuilder.HorizontalAlignment.CENTER));
            // Username is the last fixed column. ResListReport fills it from the SdUsers lookup.
            section1.Columns.Add(mBuilder.NewColumn("Username", true));
            // Optional columns are appended in this fixed order: Nationality, Business Source,
            // Province, Car Reg, Booked By, Payment Resp, Text1, Text2, Type, Status, Remarks,
            // Discount, ETA, ETD. getExtraFiledsSQLStr selects them and ResListReport reads them
            // in the same order. A new flag must go in at the same position in all three places.
            if (pResEmployeeStruct.Nationality)
            {
                section1.Columns.Add(mBuilder.NewColumn("Nationality", true));
            }
            if (pResEmployeeStruct.BusSource)
            {
                section1.Columns.Add(mBuilder.NewColumn("Business Source", true, false, "", "", 0, 0, 150));
            }
            if (pResEmployeeStruct.Province)
            {
                section1.Columns.Add(mBuilder.NewColumn("Province/State", true));
            }
            if (pResEmployeeStruct.CarReg)
            {
                // Car Reg is one header but two SQL columns. ResListReport joins both
                // registrations into this single cell.
                section1.Columns.Add(mBuilder.NewColumn("Car Reg", true));
            }
            if (pResEmployeeStruct.BookedBy)
            {
                // This Booked By shows the account name looked up from Other_AccountID. The fixed
                // Booked by column is filled from the Other_AccountID column value itself.
                section1.Columns.Add(mBuilder.NewColumn("Booked By", true));
            }
            // This optional Payment Resp column is separate from the fixed one, and both can
            // appear. This one holds the account name for Agent_AccountID.
            if (pResEmployeeStruct.PayResp)
            {
                section1.Columns.Add(mBuilder.NewColumn("Payment Resp", true, false, "", "", 0, 0, 150));
            }          
            if (pResEmployeeStruct.ResText1)
            {
                section1.Columns.Add(mBuilder.NewColumn("Reservation Text1", true, false, "", "", 0, 0, 150));
            }
            if (pResEmployeeStruct.ResText2)
            {
                section1.Columns.Add(mBuilder.NewColumn("Reservation Text2", true, false, "", "", 0, 0, 150));
            }
            if (pResEmployeeStruct.ResType)
            {
                section1.Columns.Add(mBuilder.NewColumn("Reservation Type", true, false, "", "", 0, 0, 150));
            }
            if (pResEmployeeStruct.ResStatus)
            {
                section1.Columns.Add(mBuilder.NewColumn("Reservation Status", true));
            }     
            if (pResEmployeeStruct.Remarks)
            {
                section1.Columns.Add(mBuilder.NewColumn("Remarks", true));
            }
            if (pResEmployeeStruct.Discount)
            {
                section1.Columns.Add(mBuilder.NewColumn("Discount", true));
            }
            if (pResEmployeeStruct.Eta)
            {
                section1.Columns.Add(mBuilder.NewColumn("ETA", true));
            }
            if (pResEmployeeStruct.Etd)
            {
                section1.Columns.Add(mBuilder.NewColumn("ETD", true));
            }
            // ResListReport always appends a totals row after the data rows. The section therefore
            // ends with that row even when the query finds no reservations.
            section1.Rows.AddRange(ResListReport(pStartDate, pEndDate, pEmployee, pResEmployeeStruct));
            report.AddSection(section1);
            return report;
        }

        /// <summary>
        /// Returns the SQL fragment for the optional select-list items. Each item starts with a
        /// comma so it can follow the fixed columns directly. A false flag adds nothing, so with
        /// every flag false the result is empty and the select list ends at Responsible_UserID.
        /// Each true flag adds one column, except CarReg, which adds two.
        /// </summary>
        private string getExtraFiledsSQLStr(bool mNationality, bool mBusSource, bool mCarReg, bool mBookedBy,
            bool mResText1, bool mResType, bool mResText2, bool mRemarks, bool mEta, bool mEtd, bool mProvince,
            bool mPayResp, bool mDiscount, bool mResStatus)
        {
            string lSQLStr = "";

            // Gets the country name through a nested lookup: the reservation's contact gives a
            // CountryID, which is then matched in the countries table. Contact, country, account
            // and market category table names come from SdlCache.GetSharedTableName instead of
            // being written literally.
            if (mNationality == true)
            {
                lSQLStr = lSQLStr + " , (SELECT " + SdlCache.GetSharedTableName("SlCountries") + ".Name FROM " + SdlCache.GetSharedTableName("SlCountries") 
                    + " (NOLOCK) WHERE " + SdlCache.GetSharedTableName("SlCountries") + ".CountryID = (SELECT " + SdlCache.GetSharedTableName("SdContacts") 
                    + ".CountryID FROM " + SdlCache.GetSharedTableName("SdContacts") + " (NOLOCK) WHERE " + SdlCache.GetSharedTableName("SdContacts") 
                    + ".ContactID = SdReservations.ContactID and " + SdlCache.GetSharedTableName("SdContacts") + ".ContactID IS NOT NULL)) ";
            }
            // Referral name for the reservation. SdlReferals is named directly, not through
            // GetSharedTableName.
            if (mBusSource == true)
            {
                lSQLStr = lSQLStr + " , (SELECT SdlReferals.Name FROM SdlReferals (NOLOCK) WHERE SdlReferals.ReferalID = SdReservations.ReferalID " +
                    "AND SdReservations.ReferalID IS NOT NULL) ";
            }
            // Postal province of the contact. The LEN check excludes empty strings, so a contact
            // with an empty province gives NULL for this column.
            if (mProvince == true)
            {
                lSQLStr = lSQLStr + " , (SELECT C.AddressPostalProv FROM " + SdlCache.GetSharedTableName("SdContacts") 
                    + " C (NOLOCK) WHERE SdReservations.ContactID = C.ContactID AND LEN(C.AddressPostalProv) > 0 " +
                    "AND C.AddressPostalProv IS NOT NULL)";
            }
            // Two separate subqueries, one per registration field. The select list grows by two
            // here, and ResListReport reads two values for this one flag.
            if (mCarReg == true)
            {
                lSQLStr = lSQLStr + " ,(Select CarRegistration1 FROM " + SdlCache.GetSharedTableName("SdContacts") 
                    + " C (NOLOCK) WHERE C.ContactID = SdReservations.ContactID AND SdReservations.ContactID IS NOT NULL) ";
                lSQLStr = lSQLStr + " ,(Select CarRegistration2 FROM " + SdlCache.GetSharedTableName("SdContacts") 
                    + " C (NOLOCK) WHERE C.ContactID = SdReservations.ContactID AND SdReservations.ContactID IS NOT NULL) ";
            }
            // Name of the account referenced by Other_AccountID. It uses the same account table
            // lookup as Payment Resp below, keyed on a different column.
            if (mBookedBy == true)
            {
                lSQLStr = lSQLStr + " ,(SELECT " + SdlCache.GetSharedTableName("SdAccounts") + ".Name FROM " + SdlCache.GetSharedTableName("SdAccounts") 
                    + " (NOLOCK) WHERE " + SdlCache.GetSharedTableName("SdAccounts") + ".AccountID = SdReservations.Other_AccountID) ";
            }
            // Name of the account referenced by Agent_AccountID.
            if (mPayResp == true)
            {
                lSQLStr = lSQLStr + " , (SELECT " + SdlCache.GetSharedTableName("SdAccounts") + ".Name FROM " + SdlCache.GetSharedTableName("SdAccounts") 
                    + " (NOLOCK) WHERE " + SdlCache.GetSharedTableName("SdAccounts") + ".AccountID = SdReservations.Agent_AccountID)";
            }
            // The Text1 option selects the reservation's market category name, or NULL when
            // MarketCategoryID is null.
            if (mResText1 == true)
            {
                lSQLStr = lSQLStr + " ,(SELECT " + SdlCache.GetSharedTableName("SdlMarketCategories") + ".Name FROM " + SdlCache.GetSharedTableName("SdlMarketCategories") 
                    + " (NOLOCK) WHERE " + SdlCache.GetSharedTableName("SdlMarketCategories") + ".MarketCategoryID = SdReservations.MarketCategoryID " +
                    "AND SdReservations.MarketCategoryID IS NOT NULL)";
            }
            // The Text2 option is the reservation's UserField1 value, read directly without a
            // subquery.
            if (mResText2 == true)
            {
                lSQLStr = lSQLStr + " ,SdReservations.UserField1";
            }
            // Reservation type description, or NULL when ReservationTypeID is null.
            if (mResType == true)
            {
                lSQLStr = lSQLStr + " , (SELECT SdlReservationTypes.Description FROM SdlReservationTypes (NOLOCK) WHERE SdlReservationTypes.ReservationTypeID = SdReservations.ReservationTypeID " +
                    "AND SdReservations.ReservationTypeID IS NOT NULL) ";
            }
            // Status description for display only. Filtering by status happens separately in
            // getStatusWhereString.
            if (mResStatus == true)
            {
                lSQLStr = lSQLStr + " , (SELECT SdlReservationStatuses.Description FROM SdlReservationStatuses (NOLOCK) WHERE SdlReservationStatuses.ReservationStatusID = SdReservations.ReservationStatusID " +
                    "AND SdReservations.ReservationStatusID IS NOT NULL ) ";
            }
            if (mRemarks == true)
            {
                lSQLStr = lSQLStr + " , SdReservations.Remarks";
            }
            // Sum of transactions of the Discount expense type, matched only on ReservationID and
            // expense type. SQL SUM returns NULL when no transaction matches.
            if (mDiscount == true)
            {
                lSQLStr = lSQLStr + @" , (SELECT SUM (SdTransactions.Amount) FROM SdTransactions (NOLOCK) WHERE SdTransactions.ExpenseTypeID = " + (int)SdhValues.TransactionExpenseType.Discount
                 + " AND SdTransactions.ReservationID = SdReservations.ReservationID)";
            }
            // For 24-hour bookings ETA is used, otherwise StartTime. Is24Hours, ETA and StartTime
            // are unqualified, so they resolve against SdReservations, the only table in the outer
            // FROM.
            if (mEta == true)//Arrival or stayover
            {
                lSQLStr = lSQLStr + " , CASE WHEN Is24Hours=" + DatabaseHandler.SQLBoolean(true) + " THEN ETA ELSE StartTime END";
            }
            // Same choice for departure: ETD when Is24Hours is true, otherwise EndTime.
            if (mEtd == true)//departure
            {
                lSQLStr = lSQLStr + " , CASE WHEN Is24Hours=" + DatabaseHandler.SQLBoolean(true) + " THEN ETD ELSE EndTime END";
            }            
            return lSQLStr;
        }

        /// <summary>
        /// Builds extra AND conditions that remove each status whose flag is false; a true flag
        /// adds nothing, so that status stays. The text is appended straight after whereString's
        /// output and relies on a WHERE already being open there. Example: with only Confirmed and
        /// InHouse true, Provisional, Active and Out are excluded, tentative reservations are
        /// dropped, and Cancelled is excluded regardless.
        /// </summary>
        private string getStatusWhereString(bool mTentative, bool mInHouse, bool mProvisional, bool mActiveOut, bool mConfirmed, bool mCheckedOut) 
        {
            string lSQLStr = "";

            if (mProvisional == false)
            {
                lSQLStr = lSQLStr + " AND SdReservations.ReservationStatusID <> " + (int)SdhValues.ReservationStatusEnum.Provisional;
            }
            // Tentative is a separate bit on the reservation rather than a status value. Excluding
            // it can therefore remove reservations of any status.
            if (mTentative == false)
            {
                lSQLStr = lSQLStr + " AND (SdReservations.IsTentative = " + DatabaseHandler.SQLBoolean(false) + ")";                
            }
            if (mConfirmed == false)
            {
                lSQLStr = lSQLStr + " AND SdReservations.ReservationStatusID <> " + (int)SdhValues.ReservationStatusEnum.Confirmed;
            }
            if (mInHouse == false)
            {
                lSQLStr = lSQLStr + " AND SdReservations.ReservationStatusID <> " + (int)SdhValues.ReservationStatusEnum.In;
            }
            if (mActiveOut == false)
            {
                lSQLStr = lSQLStr + " AND SdReservations.ReservationStatusID <> " + (int)SdhValues.ReservationStatusEnum.Active;
            }
            if (mCheckedOut == false)
            {
                lSQLStr = lSQLStr + " AND SdReservations.ReservationStatusID <> " + (int)SdhValues.ReservationStatusEnum.Out;
            }
            
            // Cancelled is excluded whatever the flags. whereString adds the same condition, so
            // the repeat does not change the result.
            lSQLStr = lSQLStr + " AND SdReservations.ReservationStatusID <> " + (int)SdhValues.ReservationStatusEnum.Cancelled;
            return lSQLStr;
        }

        private string whereString(int pVenueID, bool mArrival, bool mArrivalAndStayOver, bool mCaptureDate, bool mDeparture, bool mNationality, bool mBusSource, bool mCarReg, bool mBookedBy,
            bool mResText1, bool mResType, bool mResText2, bool mRemarks, bool mEta, bool mEtd, bool mProvince, bool mPayResp, bool mDiscount, bool mResStatus, int mEmployee)
        {
            string lSQLStr = "";

            // DISTINCT applies to the whole row, not just ReservationID. The phone and first email
            // lookups use the reservation's contact when Other_AccountID is null, otherwise the
            // account contact; TOP 1 keeps each to one value. The second email lookup uses only
            // the reservation's contact. Children are Child1 + Child2 + Child3.
            lSQLStr = "SELECT DISTINCT(SdReservations.ReservationID),SdReservations.ProductID,SdReservations.GroupName,SdReservations.Other_AccountID,SdReservations.Agent_AccountID,SdReservations.IntTourOperatorID,SdReservations.DateCreated," +
                @"SdReservations.DateArrival,SdReservations.DateDepart,(SELECT TOP 1 ( " + SdlCache.GetSharedTableName("SdContacts") 
                + ".Lastname + ' ' + " + SdlCache.GetSharedTableName("SdContacts") + ".Firstname) FROM " + SdlCache.GetSharedTableName("SdContacts") 
                + " (NOLOCK) WHERE " + SdlCache.GetSharedTableName("SdContacts") + ".ContactID = SdReservations.ContactID)," +
                "(SELECT TOP 1 " + SdlCache.GetSharedTableName("SdContacts") + ".TelNumberWork FROM " + SdlCache.GetSharedTableName("SdContacts") + " (NOLOCK) WHERE ((" 
                + SdlCache.GetSharedTableName("SdContacts") + ".ContactID = SdReservations.ContactID) AND (SdReservations.Other_AccountID IS NULL)) " +
                "OR ((" + SdlCache.GetSharedTableName("SdContacts") + ".ContactID = SdReservations.Account_ContactID) AND (SdReservations.Other_AccountID IS NOT NULL))), " +
                "(SELECT TOP 1 " + SdlCache.GetSharedTableName("SdContacts") + ".TelNumberCell FROM " + SdlCache.GetSharedTableName("SdContacts") + " (NOLOCK) WHERE ((" 
                + SdlCache.GetSharedTableName("SdContacts") + ".ContactID = SdReservations.ContactID) AND (SdReservations.Other_AccountID IS NULL)) " +
                "OR ((" + SdlCache.GetSharedTableName("SdContacts") + ".ContactID = SdReservations.Account_ContactID) AND (SdReservations.Other_AccountID IS NOT NULL))), " +
                "(SELECT TOP 1 " + SdlCache.GetSharedTableName("SdContacts") + ".EmailAddress FROM " + SdlCache.GetSharedTableName("SdContacts") + " (NOLOCK) WHERE ((" 
                + SdlCache.GetSharedTableName("SdContacts") + ".ContactID = SdReservations.ContactID) AND (SdReservations.Other_AccountID IS NULL)) " +
                "OR ((" + SdlCache.GetSharedTableName("SdContacts") + ".ContactID = SdReservations.Account_ContactID) AND (SdReservations.Other_AccountID IS NOT NULL))), " +
                "(SELECT TOP 1 " + SdlCache.GetSharedTableName("SdContacts") + ".EmailAddress FROM " + SdlCache.GetSharedTableName("SdContacts") + " (NOLOCK) WHERE (" 
                + SdlCache.GetSharedTableName("SdContacts") + ".ContactID = SdReservations.ContactID)),SdReservations.Adults,(SdReservations.Child1 + SdReservations.Child2 " +
                "+ SdReservations.Child3),SdReservations.IsConference,(SELECT SdlRateNames.Name FROM SdlRateNames (NOLOCK) WHERE SdlRateNames.RateNameID = SdReservations.RateNameID AND SdReservations.RateNameID IS NOT NULL)";

            //Get Package Total
            lSQLStr = lSQLStr + ",((SELECT SUM(SdTransactions.Amount)  FROM SdTransactions AS SdTransactions (NOLOCK) INNER JOIN SdlProducts (NOLOCK) ON SdTransactions.ProductID=SdlProducts.ProductID " +
                "INNER JOIN SdlProductTypes (NOLOCK) ON SdlProducts.ProductTypeID=SdlProductTypes.ProductTypeID WHERE SdTransactions.VenueID = " + pVenueID + " AND SdTransactions.Package_RateNameID IS NOT NULL AND " +
                "SdTransactions.Cancel_TransactionID IS NULL AND SdTransactions.ProductID IS NOT NULL AND ((SdTransactions.Conf_ReservationID IS NULL AND SdTransactions.ReservationID = " +
                "SdReservations.ReservationID) OR (SdTransactions.Conf_ReservationID IS NOT NULL AND SdTransactions.Conf_ReservationID = SdReservations.ReservationID)) AND SdTransactions.VenueID = " + pVenueID + "))";
            //Get accommodation total
            lSQLStr = lSQLStr + ",(SELECT SUM(SdTransactions.Amount)  FROM SdTransactions AS SdTransactions (NOLOCK) INNER JOIN SdlProducts (NOLOCK) ON SdTransactions.ProductID=SdlProducts.ProductID " +
                "INNER JOIN SdlProductTypes (NOLOCK) ON SdlProducts.ProductTypeID=SdlProductTypes.ProductTypeID WHERE SdTransactions.VenueID = " + pVenueID +
                " AND SdTransactions.Cancel_TransactionID IS NULL AND SdTransactions.ProductID IS NOT NULL AND ((SdTransactions.Conf_ReservationID IS NULL AND SdTransactions.ReservationID = " +
                "SdReservations.ReservationID) OR (SdTransactions.Conf_ReservationID IS NOT NULL AND SdTransactions.Conf_ReservationID = SdReservations.ReservationID)) " +
                "AND SdTransactions.VenueID = " + pVenueID;
            // Restricts the accommodation sum to Accommodation product types. Like the other money
            // subqueries, it counts a transaction through ReservationID when Conf_ReservationID is
            // null, or through Conf_ReservationID when that is set. It ignores rows that have a
            // Cancel_TransactionID. Package_RateNameID is not tested here, so package and
            // non-package accommodation both count.
            lSQLStr = lSQLStr + " AND SdlProductTypes.ProductTypeType=" + (int)SdhValues.ProductType.Accommodation + ")";
            //Get conference cost
            lSQLStr = lSQLStr + ",(SELECT SUM(SdTransactions.Amount)  FROM SdTransactions AS SdTransactions (NOLOCK) INNER JOIN SdlProducts (NOLOCK) ON SdTransactions.ProductID=SdlProducts.ProductID " +
                "INNER JOIN SdlProductTypes (NOLOCK) ON SdlProducts.ProductTypeID=SdlProductTypes.ProductTypeID WHERE SdTransactions.VenueID = " + pVenueID
                + " AND SdTransactions.Cancel_TransactionID IS NULL AND SdTransactions.ProductID IS NOT NULL AND ((SdTransactions.Conf_ReservationID IS NULL AND SdTransactions.ReservationID = " +
                "SdReservations.ReservationID) OR (SdTransactions.Conf_ReservationID IS NOT NULL AND SdTransactions.Conf_ReservationID = SdReservations.ReservationID)) " +
                "AND SdTransactions.VenueID = " + pVenueID;
            // Same sum as above, restricted to conference-room products.
            lSQLStr = lSQLStr + " AND SdlProductTypes.ProductTypeType=" + (int)SdhValues.ProductType.ConferenceRoom + ")";
            //Get Extras
            lSQLStr = lSQLStr + ",(SELECT SUM(SdTransactions.Amount)  FROM SdTransactions AS SdTransactions (NOLOCK) INNER JOIN SdlProducts (NOLOCK) ON SdTransactions.ProductID=SdlProducts.ProductID " +
                "INNER JOIN SdlProductTypes (NOLOCK) ON SdlProducts.ProductTypeID=SdlProductTypes.ProductTypeID WHERE SdTransactions.VenueID = " + pVenueID
                + " AND SdTransactions.Package_RateNameID IS NULL AND SdTransactions.Cancel_TransactionID IS NULL AND SdTransactions.ProductID IS NOT NULL AND ((SdTransactions.Conf_ReservationID IS NULL AND SdTransactions.ReservationID = " +
                "SdReservations.ReservationID) OR (SdTransactions.Conf_ReservationID IS NOT NULL AND SdTransactions.Conf_ReservationID = SdReservations.ReservationID)) " +
                "AND SdTransactions.VenueID = " + pVenueID;
            // The extras column takes only non-package transactions (Package_RateNameID null)
            // whose product type is neither accommodation nor conference room. ResListReport reads
            // this column into lOtherChrgAmount, which fills the Other Charges cell.
            lSQLStr = lSQLStr + " AND (SdlProductTypes.ProductTypeType<>" + (int)SdhValues.ProductType.Accommodation + " AND SdlProductTypes.ProductTypeType<>" + (int)SdhValues.ProductType.ConferenceRoom + "))";
            //Get payments
            lSQLStr = lSQLStr + ",(SELECT isnull(SUM(SdTransactions.Amount), 0)  FROM SdTransactions AS SdTransactions (NOLOCK) WHERE SdTransactions.VenueID = " + pVenueID
                + " AND SdTransactions.Cancel_TransactionID IS NULL AND SdTransactions.PaymentTypeID IS NOT NULL AND ((SdTransactions.Conf_ReservationID IS NULL AND SdTransactions.ReservationID = " +
                "SdReservations.ReservationID) OR (SdTransactions.Conf_ReservationID IS NOT NULL AND SdTransactions.Conf_ReservationID = SdReservations.ReservationID)) " +
                "AND SdTransactions.VenueID = " + pVenueID;
            // Closes the payments subquery. isnull makes it yield 0 instead of NULL, which matters
            // because the next step adds the debtor allocation to it with +, and in SQL NULL plus
            // anything is NULL.
            lSQLStr = lSQLStr + ")";

            // The debtor allocation expression from SdhDebtor is added into the same payments
            // column. It receives the @DateArrival and @DateDepart parameter names and the
            // reservation ID column, so it runs with the same date bounds ResListReport supplies.
            lSQLStr = lSQLStr +  @" + (" + SdhDebtor.GetDebtorAlloctionSQL(false, "@" + "DateArrival", "@" + "DateDepart", "SdReservations.ReservationID") + ")";
                    
            //get expenses
             lSQLStr = lSQLStr + ",(SELECT SUM(SdTransactions.Amount)  FROM SdTransactions AS SdTransactions (NOLOCK) WHERE SdTransactions.VenueID = " + pVenueID + 
                " AND SdTransactions.Cancel_TransactionID IS NULL AND SdTransactions.ExpenseTypeID IS NOT NULL AND SdTransactions.ExpenseTypeID <> " 
                + (int)SdhValues.TransactionExpenseType.Commission + " AND SdTransactions.ExpenseTypeID <>" 
                + (int)SdhValues.TransactionExpenseType.DepositReceived + " AND SdTransactions.ExpenseTypeID <>" + (int)SdhValues.TransactionExpenseType.BankTax 
                + " AND SdTransactions.ExpenseTypeID <>" + (int)SdhValues.TransactionExpenseType.VATTax + " AND SdTransactions.ExpenseTypeID <>" 
                + (int)SdhValues.TransactionExpenseType.Refund + " AND ((SdTransactions.Conf_ReservationID IS NULL AND SdTransactions.ReservationID = " +
                "SdReservations.ReservationID) OR (SdTransactions.Conf_ReservationID IS NOT NULL AND SdTransactions.Conf_ReservationID = SdReservations.ReservationID)) AND SdTransactions.VenueID = " + pVenueID + ")";
            //get refund
            lSQLStr = lSQLStr + ",(SELECT SUM(SdTransactions.Amount)  FROM SdTransactions AS SdTransactions (NOLOCK) WHERE SdTransactions.VenueID = " + pVenueID + 
                " AND SdTransactions.Cancel_TransactionID IS NULL AND SdTransactions.ExpenseTypeID IS NOT NULL AND (SdTransactions.ExpenseTypeID = "
                + (int)SdhValues.TransactionExpenseType.DepositReceived + " OR SdTransactions.ExpenseTypeID = " + (int)SdhValues.TransactionExpenseType.BankTax 
                + " OR SdTransactions.ExpenseTypeID = " + (int)SdhValues.TransactionExpenseType.VATTax 
               + " OR SdTransactions.ExpenseTypeID = " + (int)SdhValues.TransactionExpenseType.Refund + ") AND ((SdTransactions.Conf_ReservationID IS NULL AND SdTransactions.ReservationID = " +
                "SdReservations.ReservationID) OR (SdTransactions.Conf_ReservationID IS NOT NULL AND SdTransactions.Conf_ReservationID = SdReservations.ReservationID)) AND SdTransactions.VenueID = " + pVenueID + ")";
            //get levies
            lSQLStr = lSQLStr + ",(SELECT SUM(SdTransactions.Amount)  FROM SdTransactions AS SdTransactions (NOLOCK) WHERE SdTransactions.VenueID = " + pVenueID + 
                " AND SdTransactions.Cancel_TransactionID IS NULL AND SdTransactions.LevyID IS NOT NULL AND ((SdTransactions.Conf_ReservationID IS NULL AND SdTransactions.ReservationID = " +
                "SdReservations.ReservationID) OR (SdTransactions.Conf_ReservationID IS NOT NULL AND SdTransactions.Conf_ReservationID = SdReservations.ReservationID)) AND SdTransactions.VenueID = " + pVenueID + ")";
            //get commmission
            lSQLStr = lSQLStr + ",(SELECT SUM(SdTransactions.Amount)  FROM SdTransactions AS SdTransactions (NOLOCK) WHERE SdTransactions.VenueID = " + pVenueID + 
                " AND SdTransactions.Cancel_TransactionID IS NULL AND SdTransactions.ExpenseTypeID IS NOT NULL AND SdTransactions.ExpenseTypeID = "
                + (int)SdhValues.TransactionExpenseType.Commission + " AND ((SdTransactions.Conf_ReservationID IS NULL AND SdTransactions.ReservationID = " +
                "SdReservations.ReservationID) OR (SdTransactions.Conf_ReservationID IS NOT NULL AND SdTransactions.Conf_ReservationID = SdReservations.ReservationID)) " +
                "AND SdTransactions.VenueID = " + pVenueID + ")";
            //get revenue
            lSQLStr = lSQLStr + ",((SELECT SUM(SdTransactions.Amount)  FROM SdTransactions AS SdTransactions (NOLOCK) INNER JOIN SdlProducts (NOLOCK) ON SdTransactions.ProductID=SdlProducts.ProductID " +
                "INNER JOIN SdlProductTypes (NOLOCK) ON SdlProducts.ProductTypeID=SdlProductTypes.ProductTypeID WHERE SdTransactions.VenueID = "
                + pVenueID + " AND SdTransactions.Package_RateNameID IS NOT NULL AND SdTransactions.Cancel_TransactionID IS NULL AND SdTransactions.ProductID IS NOT NULL AND ((SdTransactions.Conf_ReservationID IS NULL AND SdTransactions.ReservationID = " +
                "SdReservations.ReservationID) OR (SdTransactions.Conf_ReservationID IS NOT NULL AND SdTransactions.Conf_ReservationID = SdReservations.ReservationID)) AND (SdlProductTypes.ProductTypeType<>" + (int)SdhValues.ProductType.Accommodation +
                " AND SdlProductTypes.ProductTypeType<>" + (int)SdhValues.ProductType.ConferenceRoom + ") AND SdTransactions.VenueID = " + pVenueID + "))";

            //Get the USer
            lSQLStr = lSQLStr + ",(SELECT Username FROM SdUsers (NOLOCK) WHERE SdUsers.UserID = SdReservations.UserID)";

            //Get the Folio Number
            lSQLStr = lSQLStr + ",(SELECT SdReservations.Voucher)";

            // This column must stay in the select list: with SELECT DISTINCT, SQL Server requires
            // ORDER BY columns to appear there, and ResListReport orders by it. ResListReport
            // skips it when reading, together with the Voucher column before it.
            lSQLStr += ", SdReservations.Responsible_UserID";

            // Optional items go last, so the fixed columns keep the same positions whatever flags
            // are set.
            lSQLStr = lSQLStr + getExtraFiledsSQLStr(mNationality,mBusSource,mCarReg, mBookedBy, mResText1,mResType, mResText2, mRemarks, mEta, mEtd, mProvince, mPayResp, mDiscount, mResStatus);

            // Only SdReservations is in the outer FROM and every other value comes from a
            // correlated subquery. The result therefore has one row per reservation.
            lSQLStr = lSQLStr + " FROM SdReservations (NOLOCK)";
            // Date modes are tested in this order, so if several flags are true the first one
            // wins: Arrival, ArrivalAndStayOver, Departure, CaptureDate. The AND clauses after
            // this block expect one of these branches to have opened the WHERE.
            if (mArrival == true)
            {
                // Arrival mode: arrival date between the two bounds, both inclusive.
                lSQLStr = lSQLStr + " WHERE SdReservations.DateArrival>=@" + "DateArrival AND SdReservations.DateArrival<=@" + "DateDepart";
            }
            else if (mArrivalAndStayOver == true)
            {
                // Stay-over mode finds overlapping stays: departure strictly after the start bound
                // and arrival on or before the end bound. A stay that departs exactly on the start
                // day is excluded, because its departure is not after the start.
                lSQLStr = lSQLStr + " WHERE SdReservations.DateDepart>@" + "DateArrival AND SdReservations.DateArrival<=@" + "DateDepart";
            }
            else if (mDeparture == true)
            {
                // Departure mode: departure date between the bounds, both inclusive.
                lSQLStr = lSQLStr + " WHERE SdReservations.DateDepart>=@" + "DateArrival AND SdReservations.DateDepart<=@" + "DateDepart";
            }
            else if (mCaptureDate == true)
            {
                // The DATEADD bound is worked out in SQL from the same @DateDepart parameter, so
                // no third parameter is needed.
                lSQLStr = lSQLStr + " WHERE SdReservations.DateCreated>=@" + "DateArrival AND SdReservations.DateCreated<DATEADD(day, 1, @" + "DateDepart)";
            }
            // Keeps only reservations that are active, not no-shows, not temporary, and belong to
            // this venue.
            lSQLStr = lSQLStr + " AND SdReservations.IsActive=" + DatabaseHandler.SQLBoolean(true)
                   + " AND SdReservations.NoShow=" + DatabaseHandler.SQLBoolean(false) + " AND SdReservations.TempStorage=" + DatabaseHandler.SQLBoolean(false) + " AND SdReservations.VenueID=" + pVenueID + "";
            lSQLStr = lSQLStr + " AND SdReservations.ReservationStatusID <>" + (int)SdhValues.ReservationStatusEnum.Cancelled;
            // Builds the employee filter by scanning the cached users. With a specific ID, the
            // condition is added only if that ID exists in SdlCache.Users, and the loop stops at
            // the match; an ID with no cached user adds no condition, so every responsible user is
            // listed. With -1, the same != 0 condition is appended once per cached user, which
            // filters exactly as one copy would. An empty cache adds nothing.
            foreach (SdlUser lUser in SdlCache.Users)
            {
                if (mEmployee != -1)
                {
                    if (mEmployee == lUser.UserID)
                    {
                        lSQLStr = lSQLStr + " AND SdReservations.Responsible_UserID = " + lUser.UserID;
                        break;
                    }
                }
                else
                {
                    lSQLStr = lSQLStr + " AND SdReservations.Responsible_UserID != 0";
                }
            }

            return lSQLStr;
        }

        /// <summary>
        /// Runs the query, turns each result row into a report row, then appends one totals row.
        /// Values are read by position with the lRow cursor, so the read order must mirror the
        /// select list built by whereString and getExtraFiledsSQLStr. Row amounts are summed into
        /// locals for the totals row, and those sums are then added into the instance fields.
        /// </summary>
        public List<Report.Row> ResListReport(DateTime pStartDate, DateTime pEndDate, int pEmployee, ResEmployeeStruct pResEmployeeStruct)
        {
            List<Report.Row> lReportData = new List<Report.Row>();
            // Column cursor into the current DataRow. It is reset to 0 for each result row and
            // advanced after each read.
            int lRow = 0;
            // These starting values are placeholders; each is overwritten from the row before use.
            int lResID = -1;
            int lProID = -1;
            int lNights = 0;
            int lAdut = 0;
            int lChild = 0;
            string lGroupName = "";
            string lGuestName = "";
            string lCompName = "";
            string lUserName = "";
            DateTime lCrtedtTme;
            DateTime lArrivTme;
            DateTime lDeparTme;
            decimal lAmount = 0;
            decimal lAccompAmount = 0;
            decimal lPackExtAmount = 0;
            decimal lConfAmount = 0;
            decimal lOtherChrgAmount = 0;
            decimal lPaymnetAmount = 0;
            decimal lExpenseAmount = 0;
            decimal lRefundAmount = 0;
            decimal lLevyAmount = 0;
            decimal lCommAmount = 0;
            // Per-call sums that feed the totals row and are then added into the instance totals.
            decimal lTotalPackage = 0;
            decimal lTotalPackageExtras = 0;
            decimal lTotalAccom = 0;
            decimal lTotalConf = 0;
            decimal lTotalNonTaxCharges = 0;
            decimal lTotalPayments = 0;
            decimal lTotalExpenses = 0;
            decimal lTotalRefund = 0;
            decimal lTotalLevies = 0;
            decimal lTotalCommissions = 0;
            decimal lTotalBedNights = 0;
            decimal lTotalRoomNights = 0;
            int lTotalAdults = 0;
            int lTotalChildren = 0;            

            try
            {
                // Two named parameters carry the date bounds. whereString and the debtor
                // allocation SQL refer to them by these names.
                List<BelraBex.Structs.DBParam> lParam = new List<BelraBex.Structs.DBParam>();
                // Both bounds are cut to midnight with .Date. In capture-date mode the query tests
                // DateCreated against the next midnight, so the whole end day is included.
                lParam.Add(new BelraBex.Structs.DBParam() { Name = "@DateArrival", DBType = System.Data.DbType.DateTime, Value = pStartDate.Date });
                lParam.Add(new BelraBex.Structs.DBParam() { Name = "@DateDepart", DBType = System.Data.DbType.DateTime, Value = pEndDate.Date });

                // The statement is whereString's SELECT through WHERE, then the status conditions,
                // then ordering by responsible user so each employee's reservations come out
                // together. The helper calls run it with the two parameters, and the resulting
                // table's rows are looped over here.
                foreach (DataRow dr in HelperClass.GetDataSetTable(HelperClass.GetDataSet2(whereString(SdlCache.ActiveVenue.VenueID, pResEmployeeStruct.Arrival, pResEmployeeStruct.ArrivalAndStayOver,
                    pResEmployeeStruct.CaptureDate, pResEmployeeStruct.Departure, pResEmployeeStruct.Nationality, pResEmployeeStruct.BusSource,
                    pResEmployeeStruct.CarReg, pResEmployeeStruct.BookedBy, pResEmployeeStruct.ResText1, pResEmployeeStruct.ResType, pResEmployeeStruct.ResText2, pResEmployeeStruct.Remarks,
                    pResEmployeeStruct.Eta, pResEmployeeStruct.Etd, pResEmployeeStruct.Province, pResEmployeeStruct.PayResp, pResEmployeeStruct.Discount, pResEmployeeStruct.ResStatus, pEmployee)
                    + getStatusWhereString(pResEmployeeStruct.Tentative, pResEmployeeStruct.InHouse, pResEmployeeStruct.Provisional, pResEmployeeStruct.ActiveOut, pResEmployeeStruct.Confirmed, pResEmployeeStruct.CheckedOut) 
                    + " ORDER BY SdReservations.Responsible_UserID", lParam)).Rows)
                {
                    // Resets the cursor so every row is read starting at column 0.
                    lRow = 0;
                    // Zero-based result columns 0 and 1 are ReservationID and ProductID.
                    lResID = Utils.SQLObjectGetId(dr[lRow++]);
                    lProID = Utils.SQLObjectGetId(dr[lRow++]);
                    lGroupName = Utils.SQLObjectGetString(dr[lRow++]).Trim();
                    // Columns 3 to 5 are Other_AccountID, Agent_AccountID and IntTourOperatorID,
                    // read as strings. They fill the Booked by, Payment Resp and Int. Tour
                    // Operator cells, where an empty string shows as <Guest> or <Unspecified>.
                    lGuestName = Utils.SQLObjectGetString(dr[lRow++]);
                    lUserName = Utils.SQLObjectGetString(dr[lRow++]);
                    lCompName = Utils.SQLObjectGetString(dr[lRow++]);
                    // Columns 6 to 8 are the created, arrival and departure dates. They are used
                    // both for display and for the night count below.
                    lCrtedtTme = Utils.SQLObjectGetDateTime(dr[lRow++]);
                    lArrivTme = Utils.SQLObjectGetDateTime(dr[lRow++]);
                    lDeparTme = Utils.SQLObjectGetDateTime(dr[lRow++]);

                    Report.Row lReportRow = mBuilder.NewRow();
                    // Room code, description and type all come from the reservation's ProductID
                    // through SdhProducts, not from the query.
                    lReportRow.Cells.Add(mBuilder.NewCell(SdhProducts.GetProductName(lProID))); //Room Code
                    lReportRow.Cells.Add(mBuilder.NewCell(SdhProducts.GetProductDescription(lProID))); //Room Description
                    lReportRow.Cells.Add(mBuilder.NewCell(SdhProducts.GetProductTypeName(lProID))); // Room Type
                    lReportRow.Cells.Add(mBuilder.NewCell(lGroupName)); // conf name
                    lReportRow.Cells.Add(mBuilder.NewCell(lGuestName == "" ? "<Guest>" : lGuestName));// booked by
                    lReportRow.Cells.Add(mBuilder.NewCell(lUserName == "" ? "<Guest>" : lUserName));// payment responsible
                    lReportRow.Cells.Add(mBuilder.NewCell(lCompName == "" ? "<Unspecified>" : lCompName)); // tour operator
                    // The Folio cell shows the ReservationID. The Voucher column the query selects
                    // is skipped further down.
                    lReportRow.Cells.Add(mBuilder.NewCell(lResID.ToString())); // folio number
                    // Dates are formatted day/month/year. In a .NET custom format the slash is the
                    // culture's date separator, so the separator shown follows the current
                    // culture.
                    lReportRow.Cells.Add(mBuilder.NewCell(lCrtedtTme.ToString(@"dd/MM/yyyy"))); // date created
                    lReportRow.Cells.Add(mBuilder.NewCell(lArrivTme.ToString(@"dd/MM/yyyy"))); // arrival date
                    lReportRow.Cells.Add(mBuilder.NewCell(lDeparTme.ToString(@"dd/MM/yyyy"))); //departure date
                    // Columns 9 to 13: guest full name (last name, then first name), work phone,
                    // cell, the account-or-contact email, and the contact email.
                    lReportRow.Cells.Add(mBuilder.NewCell(Utils.SQLObjectGetString(dr[lRow++]))); // guest name
                    lReportRow.Cells.Add(mBuilder.NewCell(Utils.SQLObjectGetString(dr[lRow++])));//Group telephonework
                    lReportRow.Cells.Add(mBuilder.NewCell(Utils.SQLObjectGetString(dr[lRow++]))); // guest telephone cell
                    lReportRow.Cells.Add(mBuilder.NewCell(Utils.SQLObjectGetString(dr[lRow++]))); // booked by email
                    lReportRow.Cells.Add(mBuilder.NewCell(Utils.SQLObjectGetString(dr[lRow++]))); // guest email
                    // Convert.ToInt16 throws on a DBNull value, so Adults and the child sum have
                    // to be non-null. A NULL in any of Child1, Child2 or Child3 makes the SQL sum
                    // NULL.
                    lAdut = Convert.ToInt16(dr[lRow++]); // no of adults
                    lTotalAdults = lTotalAdults + lAdut;
                    lChild = Convert.ToInt16(dr[lRow++]); // no of children
                    lTotalChildren = lTotalChildren + lChild;
                    // Column 16, the conference flag, is read here because it decides further down
                    // whether the night columns are filled.
                    bool lIsConference = Convert.ToBoolean(dr[lRow++]); // conference flag
                    lReportRow.Cells.Add(mBuilder.NewCell(lAdut.ToString()));//Adults
                    lReportRow.Cells.Add(mBuilder.NewCell(lChild.ToString()));//Children
                    // Column 17, the rate name, fills Rate/Package sold.
                    lReportRow.Cells.Add(mBuilder.NewCell(Utils.SQLObjectGetString(dr[lRow++]).Trim()));
                    // Columns 18 to 27 in select order are: package, accommodation, conference,
                    // non-package extras, payments plus allocations, expenses, refunds, levies,
                    // commission, and the package non-accommodation sum. The cells below use a
                    // different order: column 21 goes to Other Charges and column 27 goes to
                    // Package Extras.
                    lAmount = Utils.SQLObjectGetDecimal(dr[lRow++]);//Get package total
                    lAccompAmount = Utils.SQLObjectGetDecimal(dr[lRow++]);//Get accommodatin total
                    lConfAmount = Utils.SQLObjectGetDecimal(dr[lRow++]);//Get conference amount
                    lOtherChrgAmount = Utils.SQLObjectGetDecimal(dr[lRow++]);//Get other charges
                    lPaymnetAmount = Utils.SQLObjectGetDecimal(dr[lRow++]);//Get payment amount
                    lExpenseAmount = Utils.SQLObjectGetDecimal(dr[lRow++]);//Get expenses amount
                    lRefundAmount = Utils.SQLObjectGetDecimal(dr[lRow++]);//Get Refund amount
                    lLevyAmount = Utils.SQLObjectGetDecimal(dr[lRow++]); // Get Levyamount
                    lCommAmount = Utils.SQLObjectGetDecimal(dr[lRow++]);//Get commision amount
                    lPackExtAmount = Utils.SQLObjectGetDecimal(dr[lRow++]);//Package Extrs
                    // Running sums for the totals row. The package sum is kept even though neither
                    // Total nor Nett Revenue uses it.
                    lTotalAccom = lTotalAccom + lAccompAmount;
                    lTotalPackage = lTotalPackage + lAmount;
                    lTotalPackageExtras = lTotalPackageExtras + lPackExtAmount;
                    lTotalConf = lTotalConf + lConfAmount;
                    lTotalNonTaxCharges = lTotalNonTaxCharges + lOtherChrgAmount;
                    lTotalPayments = lTotalPayments + lPaymnetAmount;
                    lTotalExpenses = lTotalExpenses + lExpenseAmount;
                    lTotalRefund = lTotalRefund + lRefundAmount;
                    lTotalLevies = lTotalLevies + lLevyAmount;
                    lTotalCommissions = lTotalCommissions + lCommAmount;
                    // Each amount is formatted as the venue currency symbol followed by a
                    // thousands-separated, two-decimal number, so 1234.5 shows as the symbol then
                    // " 1,234.50".
                    lReportRow.Cells.Add(mBuilder.NewCell((lAmount).ToString(SdlCache.ActiveVenue.CurrencySymbol + " #,##0.00"), -1, Report.EntityTypeEnum.Unknown, false, false, "", "", 0, ReportBuilder.HorizontalAlignment.RIGHT));
                    lReportRow.Cells.Add(mBuilder.NewCell((lAccompAmount).ToString(SdlCache.ActiveVenue.CurrencySymbol + " #,##0.00"), -1, Report.EntityTypeEnum.Unknown, false, false, "", "", 0, ReportBuilder.HorizontalAlignment.RIGHT));
                    lReportRow.Cells.Add(mBuilder.NewCell((lPackExtAmount).ToString(SdlCache.ActiveVenue.CurrencySymbol + " #,##0.00"), -1, Report.EntityTypeEnum.Unknown, false, false, "", "", 0, ReportBuilder.HorizontalAlignment.RIGHT));
                    lReportRow.Cells.Add(mBuilder.NewCell((lConfAmount).ToString(SdlCache.ActiveVenue.CurrencySymbol + " #,##0.00"), -1, Report.EntityTypeEnum.Unknown, false, false, "", "", 0, ReportBuilder.HorizontalAlignment.RIGHT));
                    lReportRow.Cells.Add(mBuilder.NewCell((lOtherChrgAmount).ToString(SdlCache.ActiveVenue.CurrencySymbol + " #,##0.00"), -1, Report.EntityTypeEnum.Unknown, false, false, "", "", 0, ReportBuilder.HorizontalAlignment.RIGHT));
                    lReportRow.Cells.Add(mBuilder.NewCell((lLevyAmount).ToString(SdlCache.ActiveVenue.CurrencySymbol + " #,##0.00"), -1, Report.EntityTypeEnum.Unknown, false, false, "", "", 0, ReportBuilder.HorizontalAlignment.RIGHT));
                    lReportRow.Cells.Add(mBuilder.NewCell((lPaymnetAmount).ToString(SdlCache.ActiveVenue.CurrencySymbol + " #,##0.00"), -1, Report.EntityTypeEnum.Unknown, false, false, "", "", 0, ReportBuilder.HorizontalAlignment.RIGHT));
                    lReportRow.Cells.Add(mBuilder.NewCell((lExpenseAmount).ToString(SdlCache.ActiveVenue.CurrencySymbol + " #,##0.00"), -1, Report.EntityTypeEnum.Unknown, false, false, "", "", 0, ReportBuilder.HorizontalAlignment.RIGHT));
                    lReportRow.Cells.Add(mBuilder.NewCell((lRefundAmount).ToString(SdlCache.ActiveVenue.CurrencySymbol + " #,##0.00"), -1, Report.EntityTypeEnum.Unknown, false, false, "", "", 0, ReportBuilder.HorizontalAlignment.RIGHT));
                    lReportRow.Cells.Add(mBuilder.NewCell((lCommAmount).ToString(SdlCache.ActiveVenue.CurrencySymbol + " #,##0.00"), -1, Report.EntityTypeEnum.Unknown, false, false, "", "", 0, ReportBuilder.HorizontalAlignment.RIGHT));
                    // Row Total adds nine amounts and leaves out the package total. Example:
                    // accommodation 1000, other charges 200, levies 50, expenses 30, commission
                    // 20, payments 800, refunds 10 and zero elsewhere give
                    // 1000+10+50+30+20+800+200 = 2110.
                    lReportRow.Cells.Add(mBuilder.NewCell((lAccompAmount + lConfAmount + lRefundAmount + lLevyAmount + lExpenseAmount + lCommAmount + lPackExtAmount + lPaymnetAmount + lOtherChrgAmount).ToString(SdlCache.ActiveVenue.CurrencySymbol + " #,##0.00"), -1, Report.EntityTypeEnum.Unknown, false, false, "", "", 0, ReportBuilder.HorizontalAlignment.RIGHT));
                    // Nett Revenue is the same sum without payments and refunds. With the figures
                    // above it is 1000+200+20+50+30 = 1300.
                    lReportRow.Cells.Add(mBuilder.NewCell((lAccompAmount + lConfAmount + lOtherChrgAmount + lCommAmount + lLevyAmount + lExpenseAmount + lPackExtAmount).ToString(SdlCache.ActiveVenue.CurrencySymbol + " #,##0.00"), -1, Report.EntityTypeEnum.Unknown, false, false, "", "", 0, ReportBuilder.HorizontalAlignment.RIGHT));//Revenue
    
                    //Get the number of nights
                    if (lIsConference == false)
                    {
                        // Nights count whole calendar days between the date parts and ignore
                        // times. Arriving at 14:00 and departing at 10:00 three days later gives
                        // 3.
                        lNights = (lDeparTme.Date - lArrivTme.Date).Days;
                        // Bed nights are people times nights. Two adults and one child over 3
                        // nights give 9 bed nights and 3 room nights.
                        decimal numberOfPeoplePerNight = lAdut + lChild;
                        decimal bedNights = numberOfPeoplePerNight * lNights;

                        lReportRow.Cells.Add(mBuilder.NewCell((bedNights).ToString(), -1, Report.EntityTypeEnum.Unknown, false, false, "", "", 0, ReportBuilder.HorizontalAlignment.CENTER));
                        lReportRow.Cells.Add(mBuilder.NewCell(lNights.ToString(), -1, Report.EntityTypeEnum.Unknown, false, false, "", "", 0, ReportBuilder.HorizontalAlignment.CENTER));

                        // The totals use the same product as the row. Conference rows add nothing
                        // to either night total.
                        lTotalBedNights = lTotalBedNights + ((lAdut + lChild) * lNights);
                        lTotalRoomNights = lTotalRoomNights + (decimal)lNights;
                    }
                    else
                    {
                        // Conference rows still get two blank cells, so the Username cell stays
                        // under its header.
                        lReportRow.Cells.Add(mBuilder.NewCell(""));
                        lReportRow.Cells.Add(mBuilder.NewCell(""));
                    }
                    // Column 28, the username looked up in SdUsers.
                    lReportRow.Cells.Add(mBuilder.NewCell(Utils.SQLObjectGetString(dr[lRow++]).Trim()));//get user
                    // This skips two selected columns that are not shown. The next read must land on
                    // the first optional value.
                    lRow++;
                    lRow++;
                    //Conditional values
                    if (pResEmployeeStruct.Nationality == true)
                    {
                        // Optional values start at column 31 and are read only for flags that are
                        // true, in the order they were selected. A false flag consumes no column.
                        lReportRow.Cells.Add(mBuilder.NewCell(Utils.SQLObjectGetString(dr[lRow++]).Trim()));//get Nationality
                    }
                    if (pResEmployeeStruct.BusSource == true)
                    {
                        lReportRow.Cells.Add(mBuilder.NewCell(Utils.SQLObjectGetString(dr[lRow++]).Trim()));//get bussiness source
                    }
                    if (pResEmployeeStruct.Province == true)
                    {
                        lReportRow.Cells.Add(mBuilder.NewCell(Utils.SQLObjectGetString(dr[lRow++]).Trim()));//get Province state
                    }
                    if (pResEmployeeStruct.CarReg == true)
                    {
                        // Reads two columns: the first registration, then the second joined after
                        // a comma. The lRow++ below moves the cursor past the second one.
                        string lCarRegs = Utils.SQLObjectGetString(dr[lRow++]).Trim();
                        lCarRegs = lCarRegs + (dr[lRow] == null ? "" : ", " + Utils.SQLObjectGetString(dr[lRow]).Trim());
                        lReportRow.Cells.Add(mBuilder.NewCell(lCarRegs));//get Car registration
                        lRow++;
                    }
                    if (pResEmployeeStruct.BookedBy == true)
                    {
                        // Booked By and Payment Resp read the value first and advance the cursor
                        // on the next line. Each still consumes one column, like the others.
                        lReportRow.Cells.Add(mBuilder.NewCell(Utils.SQLObjectGetString(dr[lRow]) == null ? "Guest" : Utils.SQLObjectGetString(dr[lRow]).Trim()));//get booked by
                        lRow++; 
                    }
                    if (pResEmployeeStruct.PayResp == true)
                    {
                        lReportRow.Cells.Add(mBuilder.NewCell(Utils.SQLObjectGetString(dr[lRow]) == null ? "Guest" : Utils.SQLObjectGetString(dr[lRow]).Trim()));//get agent
                        lRow++; 
                    }           
                    if (pResEmployeeStruct.ResText1 == true)
                    {
                        lReportRow.Cells.Add(mBuilder.NewCell(Utils.SQLObjectGetString(dr[lRow++]).Trim()));//get text 1
                    }
                    if (pResEmployeeStruct.ResText2 == true)
                    {
                        lReportRow.Cells.Add(mBuilder.NewCell(Utils.SQLObjectGetString(dr[lRow++]).Trim()));//get text 2
                    }
                    if (pResEmployeeStruct.ResType == true)
                    {
                        lReportRow.Cells.Add(mBuilder.NewCell(Utils.SQLObjectGetString(dr[lRow++]).Trim()));//get type
                    }
                    if (pResEmployeeStruct.ResStatus == true)
                    {
                        lReportRow.Cells.Add(mBuilder.NewCell(Utils.SQLObjectGetString(dr[lRow++]).Trim()));//get status
                    }
                    if (pResEmployeeStruct.Remarks == true)
                    {
                        lReportRow.Cells.Add(mBuilder.NewCell(Utils.SQLObjectGetString(dr[lRow++]).Trim()));//get remarks
                    }
                    if (pResEmployeeStruct.Discount == true)
                    {
                        lReportRow.Cells.Add(mBuilder.NewCell(Utils.SQLObjectGetString(dr[lRow++]).Trim()));//get discount
                    }
                    if (pResEmployeeStruct.Eta == true)
                    {
                        lReportRow.Cells.Add(mBuilder.NewCell(Utils.SQLObjectGetString(dr[lRow++]).Trim()));//get time of arrival
                    }
                    if (pResEmployeeStruct.Etd == true)
                    {
                        lReportRow.Cells.Add(mBuilder.NewCell(Utils.SQLObjectGetString(dr[lRow++]).Trim()));//get time of departure
                    }              
                    // The finished row has 34 cells plus one for each optional column that is on.
                    lReportData.Add(lReportRow);
                }
                
                // The totals row is appended whether or not the loop ran, so an empty result still
                // ends with a row of zeros.
                Report.Row lTotalsRow = mBuilder.NewRow(-1, Report.EntityTypeEnum.Unknown, true);
                lReportData.Add(lTotalsRow);
                // Instance totals build up across calls. lTotalNonTaxCharges goes into
                // mTotalCharges.
                mTotalPackage = mTotalPackage + lTotalPackage;
                mTotalAccom = mTotalAccom + lTotalAccom;
                mTotalPackageExtras = mTotalPackageExtras + lTotalPackageExtras;
                mTotalConf = mTotalConf + lTotalConf;
                mTotalCharges = mTotalCharges + lTotalNonTaxCharges;
                mTotalPayments = mTotalPayments + lTotalPayments;
                mTotalExpenses = mTotalExpenses + lTotalExpenses;
                mTotalRefund = mTotalRefund + lTotalRefund;
                mTotalLevies = mTotalLevies + lTotalLevies;
                mTotalCommissions = mTotalCommissions + lTotalCommissions;
                mTotalBeds = mTotalBeds + lTotalBedNights;
                mTotalRooms = mTotalRooms + lTotalRoomNights;
                mTotalAdults = mTotalAdults + lTotalAdults;
                mTotalChildren = mTotalChildren + lTotalChildren;
                // Fifteen blank cells, then "Total" in the sixteenth, so the adult and child
                // totals land in the 17th and 18th cells under the Adult and Child headers.
                lTotalsRow.Cells.Add(mBuilder.NewCell(""));
                lTotalsRow.Cells.Add(mBuilder.NewCell(""));
                lTotalsRow.Cells.Add(mBuilder.NewCell(""));
                lTotalsRow.Cells.Add(mBuilder.NewCell(""));
                lTotalsRow.Cells.Add(mBuilder.NewCell(""));
                lTotalsRow.Cells.Add(mBuilder.NewCell(""));
                lTotalsRow.Cells.Add(mBuilder.NewCell(""));
                lTotalsRow.Cells.Add(mBuilder.NewCell(""));
                lTotalsRow.Cells.Add(mBuilder.NewCell(""));
                lTotalsRow.Cells.Add(mBuilder.NewCell(""));
                lTotalsRow.Cells.Add(mBuilder.NewCell(""));
                lTotalsRow.Cells.Add(mBuilder.NewCell(""));
                lTotalsRow.Cells.Add(mBuilder.NewCell(""));
                lTotalsRow.Cells.Add(mBuilder.NewCell(""));
                lTotalsRow.Cells.Add(mBuilder.NewCell(""));
                lTotalsRow.Cells.Add(mBuilder.NewCell("Total"));
                lTotalsRow.Cells.Add(mBuilder.NewCell(lTotalAdults.ToString("0")));
                lTotalsRow.Cells.Add(mBuilder.NewCell(lTotalChildren.ToString("0")));
                // Blank under Rate/Package sold. The money totals then follow in the same order as
                // the row cells.
                lTotalsRow.Cells.Add(mBuilder.NewCell("")); 
                lTotalsRow.Cells.Add(mBuilder.NewCell((lTotalPackage).ToString(SdlCache.ActiveVenue.CurrencySymbol + " #,##0.00"), -1, Report.EntityTypeEnum.Unknown, false, false, "", "", 0, ReportBuilder.HorizontalAlignment.RIGHT));
                lTotalsRow.Cells.Add(mBuilder.NewCell((lTotalAccom).ToString(SdlCache.ActiveVenue.CurrencySymbol + " #,##0.00"), -1, Report.EntityTypeEnum.Unknown, false, false, "", "", 0, ReportBuilder.HorizontalAlignment.RIGHT));
                lTotalsRow.Cells.Add(mBuilder.NewCell((lTotalPackageExtras).ToString(SdlCache.ActiveVenue.CurrencySymbol + " #,##0.00"), -1, Report.EntityTypeEnum.Unknown, false, false, "", "", 0, ReportBuilder.HorizontalAlignment.RIGHT));
                lTotalsRow.Cells.Add(mBuilder.NewCell((lTotalConf).ToString(SdlCache.ActiveVenue.CurrencySymbol + " #,##0.00"), -1, Report.EntityTypeEnum.Unknown, false, false, "", "", 0, ReportBuilder.HorizontalAlignment.RIGHT));
                lTotalsRow.Cells.Add(mBuilder.NewCell((lTotalNonTaxCharges).ToString(SdlCache.ActiveVenue.CurrencySymbol + " #,##0.00"), -1, Report.EntityTypeEnum.Unknown, false, false, "", "", 0, ReportBuilder.HorizontalAlignment.RIGHT));
                lTotalsRow.Cells.Add(mBuilder.NewCell((lTotalLevies).ToString(SdlCache.ActiveVenue.CurrencySymbol + " #,##0.00"), -1, Report.EntityTypeEnum.Unknown, false, false, "", "", 0, ReportBuilder.HorizontalAlignment.RIGHT));
                lTotalsRow.Cells.Add(mBuilder.NewCell((lTotalPayments).ToString(SdlCache.ActiveVenue.CurrencySymbol + " #,##0.00"), -1, Report.EntityTypeEnum.Unknown, false, false, "", "", 0, ReportBuilder.HorizontalAlignment.RIGHT));
                lTotalsRow.Cells.Add(mBuilder.NewCell((lTotalExpenses).ToString(SdlCache.ActiveVenue.CurrencySymbol + " #,##0.00"), -1, Report.EntityTypeEnum.Unknown, false, false, "", "", 0, ReportBuilder.HorizontalAlignment.RIGHT));
                lTotalsRow.Cells.Add(mBuilder.NewCell((lTotalRefund).ToString(SdlCache.ActiveVenue.CurrencySymbol + " #,##0.00"), -1, Report.EntityTypeEnum.Unknown, false, false, "", "", 0, ReportBuilder.HorizontalAlignment.RIGHT));
                lTotalsRow.Cells.Add(mBuilder.NewCell((lTotalCommissions).ToString(SdlCache.ActiveVenue.CurrencySymbol + " #,##0.00"), -1, Report.EntityTypeEnum.Unknown, false, false, "", "", 0, ReportBuilder.HorizontalAlignment.RIGHT));
                // Total and Nett Revenue here use the row formulas applied to the column sums, so
                // each equals the sum of that column's row cells.
                lTotalsRow.Cells.Add(mBuilder.NewCell((lTotalAccom + lTotalConf + lTotalRefund + lTotalCommissions + lTotalLevies + lTotalExpenses + lTotalPackageExtras + lTotalPayments + lTotalNonTaxCharges).ToString(SdlCache.ActiveVenue.CurrencySymbol + " #,##0.00"), -1, Report.EntityTypeEnum.Unknown, false, false, "", "", 0, ReportBuilder.HorizontalAlignment.RIGHT));
                lTotalsRow.Cells.Add(mBuilder.NewCell((lTotalAccom + lTotalConf + lTotalExpenses + lTotalCommissions + lTotalLevies + lTotalPackageExtras + lTotalNonTaxCharges).ToString(SdlCache.ActiveVenue.CurrencySymbol + " #,##0.00"), -1, Report.EntityTypeEnum.Unknown, false, false, "", "", 0, ReportBuilder.HorizontalAlignment.RIGHT));
                // The totals row ends after Room Nights. It has no Username cell and no
                // optional-column cells.
                lTotalsRow.Cells.Add(mBuilder.NewCell(lTotalBedNights.ToString(), -1, Report.EntityTypeEnum.Unknown, false, false, "", "", 0, ReportBuilder.HorizontalAlignment.CENTER));
                lTotalsRow.Cells.Add(mBuilder.NewCell(lTotalRoomNights.ToString(), -1, Report.EntityTypeEnum.Unknown, false, false, "", "", 0, ReportBuilder.HorizontalAlignment.CENTER));
                
                return lReportData;
            }
            catch (Exception e)
            {
                // Wraps any failure in a plain Exception with the same message and keeps the
                // original as InnerException. Callers see the base Exception type whatever was
                // thrown.
                throw new Exception(e.Message, e);
            }
        }
    }
}
