/*
 * Builds the reservation list report for the active venue. ReservationListReport writes the
 * heading and a fixed block of 34 columns, adds optional columns picked by flags, then asks
 * ResListReport for the rows. ResListReport runs one SQL query and reads each result row by
 * position into a report row. The query comes from whereString, which appends the optional select
 * items from getExtraFiledsSQLStr, followed by getStatusWhereString and an ORDER BY. The same
 * flags steer the optional headers, the optional select items and the optional reads, so all three
 * must keep one order. Running sums are kept in instance fields that grow on every call.
 */
using DatabaseHandlers;
using BelraBex;
using BelraBex.Structs;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;

using Sbase = SBase.Utils;

using AccountsDebtorClass = BelraBex.SdhDebtor;

namespace TorteBex.Reservations
{
    /// <summary>
    /// Holds one ReportBuilder and a set of decimal and int running sums. The sums are only ever
    /// added to, at the end of ResListReport, and nothing resets them. A reused instance therefore
    /// carries sums from earlier calls into later ones, and the Grand Total Charges row reads those
    /// fields.
    /// </summary>
    public class ReservationList
    {
        /*DATA MEMBERS*/
        ReportBuilder mBuilder;

        /// <summary>
        /// Per-instance running sums that ResListReport adds its local totals into after the data
        /// rows are built. mTotalAccom, mTotalConf, mTotalCharges and mTotalPackageExtras feed the
        /// Grand Total Charges cell, so on a fresh instance that cell equals the sum of those four
        /// totals from the single call.
        /// </summary>
        decimal mTotalPackage;
        decimal mTotalPackageExtras;
        decimal mTotalAccom;
        decimal mTotalConf;
        decimal mTotalNonTaxCharges;
        decimal mTotalCharges;
        decimal mTotalRevenue;
        decimal mTotalPayments;
        decimal mTotalTax;
        decimal mTotalExpenses;
        decimal mTotalRefund;
        decimal mTotalLevies;
        decimal mTotalCommissions;
        decimal mTotalBeds;
        decimal mTotalRooms;

        /// <summary>
        /// A second set of running sums, added to in the same way as the mTotal fields. The Grand
        /// Total row itself is filled from the call's local totals, not from these fields.
        /// </summary>
        decimal mGrandTotalPackage;
        decimal mGrandTotalPackageExtras;
        decimal mGrandTotalAccom;
        decimal mGrandTotalConf;
        decimal mGrandTotalNonTaxCharges;
        decimal mGrandTotalCharges;
        decimal mGrandTotalRevenue;
        decimal mGrandTotalPayments;
        decimal mGrandTotalTax;
        decimal mGrandTotalExpenses;
        decimal mGrandTotalRefund;
        decimal mGrandTotalLevies;
        decimal mGrandTotalCommissions;
        decimal mGrandTotalBeds;
        decimal mGrandTotalRooms;

        /// <summary>
        /// Adult and child head counts kept as int, while the other running sums are decimal. They
        /// are added to alongside the matching decimal fields.
        /// </summary>
        int mTotalAdults;
        int mTotalChildren;
        int mGrandTotalAdults;
        int mGrandTotalChildren;

        /*CONSTRUCTORS*/
        public ReservationList() { mBuilder = new ReportBuilder(); }

        /*PUBLIC FUNCTIONS*/

        /// <summary>
        /// this function prepares the input paameters that the next function needs from the UI and then calls the 
        /// function that prepares the reservation list report
        /// </summary>
        public Report ReservationListReport(DateTime pStartDate, DateTime pEndDate, bool mTentative, bool mInHouse, bool mProvisional, bool mActiveOut, bool mConfirmed, bool mCheckedOut, bool mArrival, bool mArrivalAndStayOver, bool mCaptureDate, bool mDeparture, bool mNationality, bool mBusSource, bool mCarReg, bool mBookedBy, bool mResText1, bool mResType, bool mResText2, bool mRemarks, bool mEta, bool mEtd, bool mProvince, bool mPayResp, bool mDiscount, bool mResStatus)
        {
            // These four lines are the report heading. The second to fourth lines describe the
            // selection rules to the reader, so they must stay in step with the WHERE logic built
            // in whereString.
            List<string> vHeading = new List<string>();
            vHeading.Add("Reservation List");
            vHeading.Add("This report selects all reservations that fall within the period selected and are related to reservations only.");
            vHeading.Add("Both dates are inclusive. e.g. If you select the arrival date option it will select all reservations where the arrival date falls on or within the dates selected.");
            vHeading.Add("The figures displayed reflect the totals of ALL transactions recorded on reservations selected.");
            // The start and end dates are handed to the report as given. ResListReport later trims
            // both to their date part before it uses them in SQL.
            Report vReport = new Report("Reservation List", vHeading, pStartDate, pEndDate);

            // The fixed columns below must match, one for one and in the same order, the first 34
            // cells that ResListReport adds to each data row. The Total and Grand Total rows also
            // rely on this order to line their figures up.
            Report.Section vSection = mBuilder.NewSection();
            vSection.Columns.Add(mBuilder.NewColumn("Room Code"));
            vSection.Columns.Add(mBuilder.NewColumn("Room Description", true, false, "", "", 0, 0, 200));
            vSection.Columns.Add(mBuilder.NewColumn("Room Type", true, false, "", "", 0, 0, 200));
            vSection.Columns.Add(mBuilder.NewColumn("Conf/Group Name", true, false, "", "", 0, 0, 100));
            vSection.Columns.Add(mBuilder.NewColumn("Booked by", true, false, "", "", 0, 0, 150));
            // "Payment Resp" appears both here and as an optional column later. This one is always
            // present and is filled from the reservation's Agent_AccountID value read as text. The
            // optional one is filled from the account name lookup.
            vSection.Columns.Add(mBuilder.NewColumn("Payment Resp"));
            vSection.Columns.Add(mBuilder.NewColumn("Int. Tour Operator"));
            vSection.Columns.Add(mBuilder.NewColumn("Folio"));
            vSection.Columns.Add(mBuilder.NewColumn("Date Created"));
            vSection.Columns.Add(mBuilder.NewColumn("Arrival"));
            vSection.Columns.Add(mBuilder.NewColumn("Departure"));
            vSection.Columns.Add(mBuilder.NewColumn("Guest", true, false, "", "", 0, 0, 200));
            vSection.Columns.Add(mBuilder.NewColumn("Work Phone", true, false, "", "", 0, 0, 150));
            vSection.Columns.Add(mBuilder.NewColumn("Cell", true, false, "", "", 0, 0, 150));
            vSection.Columns.Add(mBuilder.NewColumn("Booked By Email"));
            vSection.Columns.Add(mBuilder.NewColumn("Guest Email"));
            vSection.Columns.Add(mBuilder.NewColumn("Adult"));
            vSection.Columns.Add(mBuilder.NewColumn("Child"));
            vSection.Columns.Add(mBuilder.NewColumn("Rate/Package sold"));
            // The ten right-aligned money columns from here to Commision must appear in the same
            // order as the money cells added per row. That order differs from the order in which
            // the values are read from the query.
            vSection.Columns.Add(mBuilder.NewColumn("Package Total(Excl. Levies)", true, false, "", "", 0, 0, 200, ReportBuilder.HorizontalAlignment.RIGHT));
            vSection.Columns.Add(mBuilder.NewColumn("Accom", true, false, "", "", 0, 0, 200, ReportBuilder.HorizontalAlignment.RIGHT));
            vSection.Columns.Add(mBuilder.NewColumn("Package Extras(Excl. Levies)", true, false, "", "", 0, 0, 200, ReportBuilder.HorizontalAlignment.RIGHT));
            vSection.Columns.Add(mBuilder.NewColumn("Conference Room Charges", true, false, "", "", 0, 0, 200, ReportBuilder.HorizontalAlignment.RIGHT));
            vSection.Columns.Add(mBuilder.NewColumn("Other Charges", true, false, "", "", 0, 0, 200, ReportBuilder.HorizontalAlignment.RIGHT));
            vSection.Columns.Add(mBuilder.NewColumn("Levies", true, false, "", "", 0, 0, 200, ReportBuilder.HorizontalAlignment.RIGHT));
            vSection.Columns.Add(mBuilder.NewColumn("Payments", true, false, "", "", 0, 0, 200, ReportBuilder.HorizontalAlignment.RIGHT));
            vSection.Columns.Add(mBuilder.NewColumn("Expenses", true, false, "", "", 0, 0, 200, ReportBuilder.HorizontalAlignment.RIGHT));
            vSection.Columns.Add(mBuilder.NewColumn("Refunds", true, false, "", "", 0, 0, 200, ReportBuilder.HorizontalAlignment.RIGHT));
            vSection.Columns.Add(mBuilder.NewColumn("Commision", true, false, "", "", 0, 0, 200, ReportBuilder.HorizontalAlignment.RIGHT));
            // Total and Nett Revenue are computed per row in C#, not selected in SQL. Total adds
            // nine of the ten money values and leaves out the package value. Nett Revenue adds
            // seven, leaving out package, payments and refunds.
            vSection.Columns.Add(mBuilder.NewColumn("Total", true, false, "", "", 0, 0, 200, ReportBuilder.HorizontalAlignment.RIGHT));
            vSection.Columns.Add(mBuilder.NewColumn("Nett Revenue", true, false, "", "", 0, 0, 200, ReportBuilder.HorizontalAlignment.RIGHT));
            // Bed Nights and Room Nights stay blank on conference reservations, so for those rows
            // they add nothing to the totals.
            vSection.Columns.Add(mBuilder.NewColumn("Bed Nights", true, false, "", "", 0, 0, 0, ReportBuilder.HorizontalAlignment.CENTER));
            vSection.Columns.Add(mBuilder.NewColumn("Room Nights", true, false, "", "", 0, 0, 0, ReportBuilder.HorizontalAlignment.CENTER));
            // Username is the last fixed column. The Total and Grand Total rows stop at Room
            // Nights and add no cell under it.
            vSection.Columns.Add(mBuilder.NewColumn("Username"));
            // Optional columns are added in the fixed order Nationality, Business Source,
            // Province, Car Reg, Booked By, Payment Resp, the two text fields, Type, Status,
            // Remarks, Discount, ETA and ETD. getExtraFiledsSQLStr and the reads in ResListReport
            // follow this same order. Moving one block here without moving it in both other places
            // shifts every later cell.
            if (mNationality)
            {
                vSection.Columns.Add(mBuilder.NewColumn("Nationality"));
            }
            if (mBusSource)
            {
                vSection.Columns.Add(mBuilder.NewColumn("Business Source", true, false, "", "", 0, 0, 150));
            }
            if (mProvince)
            {
                vSection.Columns.Add(mBuilder.NewColumn("Province/State"));
            }
            // The Car Reg header is a single column, but its flag adds two select items.
            // ResListReport joins the two values into this one cell.
            if (mCarReg)
            {
                vSection.Columns.Add(mBuilder.NewColumn("Car Reg"));
            }
            if (mBookedBy)
            {
                vSection.Columns.Add(mBuilder.NewColumn("Booked By"));
            }
            if (mPayResp)
            {
                vSection.Columns.Add(mBuilder.NewColumn("Payment Resp", true, false, "", "", 0, 0, 150));
            }
            if (mResText1)
            {
                vSection.Columns.Add(mBuilder.NewColumn("Reservation Text1", true, false, "", "", 0, 0, 150));
            }
            if (mResText2)
            {
                vSection.Columns.Add(mBuilder.NewColumn("Reservation Text2", true, false, "", "", 0, 0, 150));
            }
            if (mResType)
            {
                vSection.Columns.Add(mBuilder.NewColumn("Reservation Type", true, false, "", "", 0, 0, 150));
            }
            if (mResStatus)
            {
                vSection.Columns.Add(mBuilder.NewColumn("Reservation Status"));
            }
            if (mRemarks)
            {
                vSection.Columns.Add(mBuilder.NewColumn("Remarks"));
            }
            if (mDiscount)
            {
                vSection.Columns.Add(mBuilder.NewColumn("Discount"));
            }
            if (mEta)
            {
                vSection.Columns.Add(mBuilder.NewColumn("ETA"));
            }
            if (mEtd)
            {
                vSection.Columns.Add(mBuilder.NewColumn("ETD"));
            }
            // All flags are passed on unchanged. Dropping or reordering an argument would silently
            // misalign optional cells against the optional headers added just above.
            vSection.Rows.AddRange(ResListReport(pStartDate, pEndDate, mTentative, mInHouse, mProvisional, mActiveOut, mConfirmed, mCheckedOut, mArrival, mArrivalAndStayOver, mCaptureDate, mDeparture, mNationality, mBusSource, mCarReg, mBookedBy, mResText1, mResType, mResText2, mRemarks, mEta, mEtd, mProvince, mPayResp, mDiscount, mResStatus));

            // The section is filled before it is attached. The returned report therefore carries
            // one section holding the data rows and the three summary rows.
            vReport.AddSection(vSection);
            return vReport;
        }

        /// <summary>
        /// this function is for adding the extra parameters into the sql string 
        /// </summary>
        private string getExtraFiledsSQLStr(bool mNationality, bool mBusSource, bool mCarReg, bool mBookedBy, bool mResText1, bool mResType, bool mResText2, bool mRemarks, bool mEta, bool mEtd, bool mProvince, bool mPayResp, bool mDiscount, bool mResStatus)
        {
            // Every fragment starts with a comma, because whereString appends the result straight
            // after the voucher column. With no flags set the result is an empty string and the
            // select list ends at the voucher. The fragments appear in the same order as the
            // optional headers and reads.
            string vTmpStr = "";
            if (mNationality)
            {
                // The country name is found in two steps: the reservation's ContactID gives the
                // contact's CountryID, and the CountryID gives the country row. A reservation
                // without a contact yields NULL for this item.
                vTmpStr += " , (SELECT " + SdlCache.GetSharedTableName("SlCountries") + ".Name FROM " + SdlCache.GetSharedTableName("SlCountries") + " (NOLOCK) WHERE " + SdlCache.GetSharedTableName("SlCountries") + ".CountryID = (SELECT " + SdlCache.GetSharedTableName("SdContacts") + ".CountryID FROM " + SdlCache.GetSharedTableName("SdContacts") + " (NOLOCK) WHERE " + SdlCache.GetSharedTableName("SdContacts") + ".ContactID = SdReservations.ContactID and " + SdlCache.GetSharedTableName("SdContacts") + ".ContactID IS NOT NULL)) ";
            }
            if (mBusSource)
            {
                // Each lookup below is a correlated subquery tied to the current SdReservations
                // row, so every flag adds one item per reservation row. No flag adds a join, so no
                // flag can change the row count.
                vTmpStr += " , (SELECT SdlReferals.Name FROM SdlReferals (NOLOCK) WHERE SdlReferals.ReferalID = SdReservations.ReferalID AND SdReservations.ReferalID IS NOT NULL) ";
            }
            if (mProvince)
            {
                // The province item is non-NULL only when AddressPostalProv has at least one
                // character. An empty province comes back as NULL rather than as an empty string.
                vTmpStr += " , (SELECT C.AddressPostalProv FROM " + SdlCache.GetSharedTableName("SdContacts") + " C (NOLOCK) WHERE SdReservations.ContactID = C.ContactID AND LEN(C.AddressPostalProv) > 0 AND C.AddressPostalProv IS NOT NULL)";
            }
            if (mCarReg)
            {
                // Car Reg is the one flag that adds two select items, CarRegistration1 and then
                // CarRegistration2. The reader consumes both positions for this flag, and any
                // change to the count here must be matched there.
                vTmpStr += " ,(Select CarRegistration1 FROM " + SdlCache.GetSharedTableName("SdContacts") + " C (NOLOCK) WHERE C.ContactID = SdReservations.ContactID AND SdReservations.ContactID IS NOT NULL) ";
                vTmpStr += " ,(Select CarRegistration2 FROM " + SdlCache.GetSharedTableName("SdContacts") + " C (NOLOCK) WHERE C.ContactID = SdReservations.ContactID AND SdReservations.ContactID IS NOT NULL) ";
            }
            if (mBookedBy)
            {
                // The Booked By name is the account whose AccountID equals Other_AccountID. The
                // Payment Resp lookup below uses Agent_AccountID in the same way.
                vTmpStr += " ,(SELECT " + SdlCache.GetSharedTableName("SdAccounts") + ".Name FROM " + SdlCache.GetSharedTableName("SdAccounts") + " (NOLOCK) WHERE " + SdlCache.GetSharedTableName("SdAccounts") + ".AccountID = SdReservations.Other_AccountID) ";
            }
            if (mPayResp)
            {
                vTmpStr += " , (SELECT " + SdlCache.GetSharedTableName("SdAccounts") + ".Name FROM " + SdlCache.GetSharedTableName("SdAccounts") + " (NOLOCK) WHERE " + SdlCache.GetSharedTableName("SdAccounts") + ".AccountID = SdReservations.Agent_AccountID)";
            }
            if (mResText1)
            {
                // The first reservation text field shows the market category name. The second one,
                // below, is the raw UserField1 column of the reservation.
                vTmpStr += " ,(SELECT " + SdlCache.GetSharedTableName("SdlMarketCategories") + ".Name FROM " + SdlCache.GetSharedTableName("SdlMarketCategories") + " (NOLOCK) WHERE " + SdlCache.GetSharedTableName("SdlMarketCategories") + ".MarketCategoryID = SdReservations.MarketCategoryID AND SdReservations.MarketCategoryID IS NOT NULL)";
            }
            if (mResText2)
            {
                vTmpStr += " ,SdReservations.UserField1";
            }
            if (mResType)
            {
                vTmpStr += " , (SELECT SdlReservationTypes.Description FROM SdlReservationTypes (NOLOCK) WHERE SdlReservationTypes.ReservationTypeID = SdReservations.ReservationTypeID AND SdReservations.ReservationTypeID IS NOT NULL) ";
            }
            if (mResStatus)
            {
                vTmpStr += " , (SELECT SdlReservationStatuses.Description FROM SdlReservationStatuses (NOLOCK) WHERE SdlReservationStatuses.ReservationStatusID = SdReservations.ReservationStatusID AND SdReservations.ReservationStatusID IS NOT NULL ) ";
            }
            if (mRemarks)
            {
                vTmpStr += " , SdReservations.Remarks";
            }
            if (mDiscount)
            {
                // The Discount value is the sum of every transaction on this reservation whose
                // ExpenseTypeID equals the Discount enum value. A reservation without such
                // transactions gives NULL.
                vTmpStr += " , (SELECT SUM (SdTransactions.Amount) FROM SdTransactions (NOLOCK) WHERE SdTransactions.ExpenseTypeID = " + ((int)ResExpenseTypes.Discount).ToString() + " AND SdTransactions.ReservationID = SdReservations.ReservationID)";
            }
            if (mEta)
            {
                // ETA is taken from the ETA column when Is24Hours is true and from StartTime
                // otherwise. ETD uses the same rule with ETD and EndTime.
                vTmpStr += " , CASE WHEN Is24Hours=" + DatabaseHandler.SQLBoolean(true) + " THEN ETA ELSE StartTime END";
            }
            if (mEtd)
            {
                vTmpStr += " , CASE WHEN Is24Hours=" + DatabaseHandler.SQLBoolean(true) + " THEN ETD ELSE EndTime END";
            }
            return vTmpStr;
        }

        /// <summary>
        /// this is to add the reservation status parameters to sql string 
        /// </summary>
        private string getStatusWhereString(bool mTentative, bool mInHouse, bool mProvisional, bool mActiveOut, bool mConfirmed, bool mCheckedOut)
        {
            // Builds a string of conditions that each start with " AND". It can therefore only be
            // appended after a WHERE has been opened, which is why ResListReport places it after
            // whereString's output.
            string vWhereStr = "";
            // Each status left unticked excludes that status ID. For example, with only Confirmed
            // and InHouse ticked, the conditions exclude Provisional, non-tentative-only filtering
            // (IsTentative must be false), ActiveOut, Departed and Archived.
            if (!mProvisional)
            {
                vWhereStr += " AND SdReservations.ReservationStatusID <> " + ((int)DBConstants.ResStatuses.Provisional).ToString();
            }
            // Tentative is filtered on the IsTentative flag, not on ReservationStatusID. An
            // unticked Tentative box removes tentative reservations whatever their status is.
            if (!mTentative)
            {
                vWhereStr += " AND (SdReservations.IsTentative = " + DatabaseHandler.SQLBoolean(false) + ")";
            }
            if (!mConfirmed)
            {
                vWhereStr += " AND SdReservations.ReservationStatusID <> " + ((int)DBConstants.ResStatuses.Confirmed).ToString();
            }
            if (!mInHouse)
            {
                vWhereStr += " AND SdReservations.ReservationStatusID <> " + ((int)DBConstants.ResStatuses.InHouse).ToString();
            }
            if (!mActiveOut)
            {
                vWhereStr += " AND SdReservations.ReservationStatusID <> " + ((int)DBConstants.ResStatuses.ActiveOut).ToString();
            }
            if (!mCheckedOut)
            {
                vWhereStr += " AND SdReservations.ReservationStatusID <> " + ((int)DBConstants.ResStatuses.Departed).ToString();
            }
            // Archived reservations are excluded unconditionally here. whereString adds the same
            // exclusion as well.
            vWhereStr += " AND SdReservations.ReservationStatusID <> " + ((int)DBConstants.ResStatuses.Archived).ToString();
            return vWhereStr;
        }

        /// <summary>
        /// sql string generating function that checks for extra parameters
        /// </summary>
        private string whereString(int pVenueID, bool mArrival, bool mArrivalAndStayOver, bool mCaptureDate, bool mDeparture, bool mNationality, bool mBusSource, bool mCarReg, bool mBookedBy, bool mResText1, bool mResType, bool mResText2, bool mRemarks, bool mEta, bool mEtd, bool mProvince, bool mPayResp, bool mDiscount, bool mResStatus)
        {
            // Select list for the main query. ResListReport reads the result by ordinal, not by
            // name. Nine plain columns come first, then five contact lookups, then the counts, the
            // conference flag, the rate name, ten money sums, the username and the voucher.
            // DISTINCT acts on the whole select list; the parentheses do not limit it to
            // ReservationID.
            string vQueryStr = "SELECT DISTINCT(SdReservations.ReservationID),SdReservations.ProductID,SdReservations.GroupName,SdReservations.Other_AccountID,SdReservations.Agent_AccountID,SdReservations.IntTourOperatorID,SdReservations.DateCreated,SdReservations.DateArrival,SdReservations.DateDepart,";

            vQueryStr += "(SELECT TOP 1 ( " + SdlCache.GetSharedTableName("SdContacts") + ".Lastname + ' ' + " + SdlCache.GetSharedTableName("SdContacts") + ".Firstname) FROM " + SdlCache.GetSharedTableName("SdContacts") + " (NOLOCK) WHERE " + SdlCache.GetSharedTableName("SdContacts") + ".ContactID = SdReservations.ContactID),";
            // Work phone, cell and the first email come from the reservation's own contact when
            // Other_AccountID is NULL, and from Account_ContactID when it is set. TOP 1 keeps each
            // lookup to a single value.
            vQueryStr += "(SELECT TOP 1 " + SdlCache.GetSharedTableName("SdContacts") + ".TelNumberWork FROM " + SdlCache.GetSharedTableName("SdContacts") + " (NOLOCK) WHERE ((" + SdlCache.GetSharedTableName("SdContacts") + ".ContactID = SdReservations.ContactID) AND (SdReservations.Other_AccountID IS NULL)) OR ((" + SdlCache.GetSharedTableName("SdContacts") + ".ContactID = SdReservations.Account_ContactID) AND (SdReservations.Other_AccountID IS NOT NULL))),";
            vQueryStr += "(SELECT TOP 1 " + SdlCache.GetSharedTableName("SdContacts") + ".TelNumberCell FROM " + SdlCache.GetSharedTableName("SdContacts") + " (NOLOCK) WHERE ((" + SdlCache.GetSharedTableName("SdContacts") + ".ContactID = SdReservations.ContactID) AND (SdReservations.Other_AccountID IS NULL)) OR ((" + SdlCache.GetSharedTableName("SdContacts") + ".ContactID = SdReservations.Account_ContactID) AND (SdReservations.Other_AccountID IS NOT NULL))),";
            vQueryStr += "(SELECT TOP 1 " + SdlCache.GetSharedTableName("SdContacts") + ".EmailAddress FROM " + SdlCache.GetSharedTableName("SdContacts") + " (NOLOCK) WHERE ((" + SdlCache.GetSharedTableName("SdContacts") + ".ContactID = SdReservations.ContactID) AND (SdReservations.Other_AccountID IS NULL)) OR ((" + SdlCache.GetSharedTableName("SdContacts") + ".ContactID = SdReservations.Account_ContactID) AND (SdReservations.Other_AccountID IS NOT NULL))),";
            // The guest email always comes from the reservation's own ContactID, whether or not a
            // booking account is set.
            vQueryStr += "(SELECT TOP 1 " + SdlCache.GetSharedTableName("SdContacts") + ".EmailAddress FROM " + SdlCache.GetSharedTableName("SdContacts") + " (NOLOCK) WHERE (" + SdlCache.GetSharedTableName("SdContacts") + ".ContactID = SdReservations.ContactID)),";
            // Children are summed from three columns. In SQL, a NULL in any one of them makes the
            // whole sum NULL.
            vQueryStr += "SdReservations.Adults,(SdReservations.Child1 + SdReservations.Child2 + SdReservations.Child3),";
            vQueryStr += "SdReservations.IsConference,";
            vQueryStr += "(SELECT SdlRateNames.Name FROM SdlRateNames (NOLOCK) WHERE SdlRateNames.RateNameID = SdReservations.RateNameID AND SdReservations.RateNameID IS NOT NULL),";

            //total selling price
            vQueryStr += "((SELECT SUM(SdTransactions.Amount) " +
                                           " FROM SdTransactions AS SdTransactions (NOLOCK) " +
                                           " INNER JOIN SdlProducts (NOLOCK) ON SdTransactions.ProductID=SdlProducts.ProductID " +
                                           " INNER JOIN SdlProductTypes (NOLOCK) ON SdlProducts.ProductTypeID=SdlProductTypes.ProductTypeID " +
                                           " WHERE SdTransactions.VenueID = " + pVenueID.ToString() + " AND SdTransactions.Package_RateNameID IS NOT NULL " +
                                               " AND SdTransactions.Cancel_TransactionID IS NULL " +
                                               " AND SdTransactions.ProductID IS NOT NULL " +
                                               " AND ((SdTransactions.Conf_ReservationID IS NULL AND SdTransactions.ReservationID = SdReservations.ReservationID) OR (SdTransactions.Conf_ReservationID IS NOT NULL AND SdTransactions.Conf_ReservationID = SdReservations.ReservationID)) " +
                                               " AND SdTransactions.VenueID = " + pVenueID.ToString() +
                                            ")";

            // This parenthesis closes the outer bracket opened at the start of the first money
            // sum. Removing it would break the SQL.
            vQueryStr += ")";
            //total package revenue
            vQueryStr += ",(SELECT SUM(SdTransactions.Amount) " +
                                           " FROM SdTransactions AS SdTransactions (NOLOCK) " +
                                           " INNER JOIN SdlProducts (NOLOCK) ON SdTransactions.ProductID=SdlProducts.ProductID " +
                                           " INNER JOIN SdlProductTypes (NOLOCK) ON SdlProducts.ProductTypeID=SdlProductTypes.ProductTypeID " +
                                           " WHERE SdTransactions.VenueID = " + pVenueID.ToString() + " AND  SdTransactions.Cancel_TransactionID IS NULL " +
                                               " AND SdTransactions.ProductID IS NOT NULL " +
                                               " AND ((SdTransactions.Conf_ReservationID IS NULL AND SdTransactions.ReservationID = SdReservations.ReservationID) OR (SdTransactions.Conf_ReservationID IS NOT NULL AND SdTransactions.Conf_ReservationID = SdReservations.ReservationID)) " +
                                               " AND SdTransactions.VenueID = " + pVenueID.ToString();
            // This sum covers product transactions whose product type is AccPackage, with no
            // condition on Package_RateNameID.
            vQueryStr += " AND SdlProductTypes.ProductTypeType=" + ((int)DBConstants.ProductInternalTypes.AccPackage).ToString() + ")";

            //total accom revenue
            vQueryStr += ",(SELECT SUM(SdTransactions.Amount) " +
                                           " FROM SdTransactions AS SdTransactions (NOLOCK) " +
                                           " INNER JOIN SdlProducts (NOLOCK) ON SdTransactions.ProductID=SdlProducts.ProductID " +
                                           " INNER JOIN SdlProductTypes (NOLOCK) ON SdlProducts.ProductTypeID=SdlProductTypes.ProductTypeID " +
                                           " WHERE SdTransactions.VenueID = " + pVenueID.ToString() + " AND SdTransactions.Cancel_TransactionID IS NULL " +
                                               " AND SdTransactions.ProductID IS NOT NULL " +
                                               " AND ((SdTransactions.Conf_ReservationID IS NULL AND SdTransactions.ReservationID = SdReservations.ReservationID) OR (SdTransactions.Conf_ReservationID IS NOT NULL AND SdTransactions.Conf_ReservationID = SdReservations.ReservationID)) " +
                                               " AND SdTransactions.VenueID = " + pVenueID.ToString();
            // Same as the previous sum, but restricted to product types of the Accommodation kind.
            vQueryStr += " AND SdlProductTypes.ProductTypeType=" + ((int)DBConstants.ProductInternalTypes.Accommodation).ToString() + ")";


            //total package extra revenue
            vQueryStr += ",(SELECT SUM(SdTransactions.Amount) " +
                                           " FROM SdTransactions AS SdTransactions (NOLOCK) " +
                                           " INNER JOIN SdlProducts (NOLOCK) ON SdTransactions.ProductID=SdlProducts.ProductID " +
                                           " INNER JOIN SdlProductTypes (NOLOCK) ON SdlProducts.ProductTypeID=SdlProductTypes.ProductTypeID " +
                                           " WHERE SdTransactions.VenueID = " + pVenueID.ToString() + " AND SdTransactions.Package_RateNameID IS NULL AND SdTransactions.Cancel_TransactionID IS NULL " +
                                               " AND SdTransactions.ProductID IS NOT NULL " +
                                               " AND ((SdTransactions.Conf_ReservationID IS NULL AND SdTransactions.ReservationID = SdReservations.ReservationID) OR (SdTransactions.Conf_ReservationID IS NOT NULL AND SdTransactions.Conf_ReservationID = SdReservations.ReservationID)) " +
                                               " AND SdTransactions.VenueID = " + pVenueID.ToString();
            // Product transactions with no Package_RateNameID whose product type is neither
            // AccPackage nor Accommodation.
            vQueryStr += " AND (SdlProductTypes.ProductTypeType<>" + ((int)DBConstants.ProductInternalTypes.AccPackage).ToString() + " AND SdlProductTypes.ProductTypeType<>" + ((int)DBConstants.ProductInternalTypes.Accommodation).ToString() + "))";

            //total payments
            vQueryStr += ",(SELECT isnull(SUM(SdTransactions.Amount), 0) " +
                                            " FROM SdTransactions AS SdTransactions (NOLOCK) " +
                                            " WHERE SdTransactions.VenueID = " + pVenueID.ToString() + " AND SdTransactions.Cancel_TransactionID IS NULL " +
                                                " AND SdTransactions.PaymentTypeID IS NOT NULL " +
                                                " AND ((SdTransactions.Conf_ReservationID IS NULL AND SdTransactions.ReservationID = SdReservations.ReservationID) OR (SdTransactions.Conf_ReservationID IS NOT NULL AND SdTransactions.Conf_ReservationID = SdReservations.ReservationID)) " +
                                                " AND SdTransactions.VenueID = " + pVenueID.ToString();
            vQueryStr += ")";

            // The debtor allocation SQL is handed the parameter names @DateArrival and
            // @DateDepart. The DBParam list in ResListReport must therefore always define both
            // names, even for date modes that use only one.
            vQueryStr += " + (" + AccountsDebtorClass.GetDebtorAlloctionSQL(false, "@DateArrival", "@DateDepart", "SdReservations.ReservationID") + ")";

            //total misc charges
            vQueryStr += ",(SELECT SUM(SdTransactions.Amount) " +
                                           " FROM SdTransactions AS SdTransactions (NOLOCK) " +
                                           " WHERE SdTransactions.VenueID = " + pVenueID.ToString() + " AND SdTransactions.Cancel_TransactionID IS NULL " +
                                               " AND SdTransactions.ExpenseTypeID IS NOT NULL AND SdTransactions.ExpenseTypeID <> " + ((int)ResExpenseTypes.Expense).ToString() + " AND SdTransactions.ExpenseTypeID <>" + ((int)ResExpenseTypes.Refund).ToString() + " AND SdTransactions.ExpenseTypeID <>" + ((int)ResExpenseTypes.ServiceCharge).ToString() + " AND SdTransactions.ExpenseTypeID <>" + ((int)ResExpenseTypes.VatOnServiceCharge).ToString() + " AND SdTransactions.ExpenseTypeID <>" + ((int)ResExpenseTypes.VatOnNonTaxable).ToString() +

                                               " AND ((SdTransactions.Conf_ReservationID IS NULL AND SdTransactions.ReservationID = SdReservations.ReservationID) OR (SdTransactions.Conf_ReservationID IS NOT NULL AND SdTransactions.Conf_ReservationID = SdReservations.ReservationID)) " +
                                               " AND SdTransactions.VenueID = " + pVenueID.ToString();
            vQueryStr += ")";

            //total refund, vat + service charge revenue
            vQueryStr += ",(SELECT SUM(SdTransactions.Amount) " +
                                           " FROM SdTransactions AS SdTransactions (NOLOCK) " +
                                           " WHERE SdTransactions.VenueID = " + pVenueID.ToString() + " AND SdTransactions.Cancel_TransactionID IS NULL " +
                                               " AND SdTransactions.ExpenseTypeID IS NOT NULL AND (SdTransactions.ExpenseTypeID = " + ((int)ResExpenseTypes.Refund).ToString() + " OR SdTransactions.ExpenseTypeID = " + ((int)ResExpenseTypes.ServiceCharge).ToString() + " OR SdTransactions.ExpenseTypeID = " + ((int)ResExpenseTypes.VatOnServiceCharge).ToString() + " OR SdTransactions.ExpenseTypeID = " + ((int)ResExpenseTypes.VatOnNonTaxable).ToString() + ")" +

                                               " AND ((SdTransactions.Conf_ReservationID IS NULL AND SdTransactions.ReservationID = SdReservations.ReservationID) OR (SdTransactions.Conf_ReservationID IS NOT NULL AND SdTransactions.Conf_ReservationID = SdReservations.ReservationID)) " +
                                               " AND SdTransactions.VenueID = " + pVenueID.ToString();
            vQueryStr += ")";

            //total levies
            vQueryStr += ",(SELECT SUM(SdTransactions.Amount) " +
                                           " FROM SdTransactions AS SdTransactions (NOLOCK) " +
                                           " WHERE SdTransactions.VenueID = " + pVenueID.ToString() + " AND SdTransactions.Cancel_TransactionID IS NULL AND SdTransactions.LevyID IS NOT NULL" +

                                               " AND ((SdTransactions.Conf_ReservationID IS NULL AND SdTransactions.ReservationID = SdReservations.ReservationID) OR (SdTransactions.Conf_ReservationID IS NOT NULL AND SdTransactions.Conf_ReservationID = SdReservations.ReservationID)) " +
                                               " AND SdTransactions.VenueID = " + pVenueID.ToString();
            vQueryStr += ")";

            //total expenses
            vQueryStr += ",(SELECT SUM(SdTransactions.Amount) " +
                                           " FROM SdTransactions AS SdTransactions (NOLOCK) " +
                                           " WHERE SdTransactions.VenueID = " + pVenueID.ToString() + " AND SdTransactions.Cancel_TransactionID IS NULL " +
                                               " AND SdTransactions.ExpenseTypeID IS NOT NULL AND SdTransactions.ExpenseTypeID = " + ((int)ResExpenseTypes.Expense).ToString() +

                                               " AND ((SdTransactions.Conf_ReservationID IS NULL AND SdTransactions.ReservationID = SdReservations.ReservationID) OR (SdTransactions.Conf_ReservationID IS NOT NULL AND SdTransactions.Conf_ReservationID = SdReservations.ReservationID)) " +
                                               " AND SdTransactions.VenueID = " + pVenueID.ToString();
            vQueryStr += ")";

            //total package extra revenue proper
            vQueryStr += ",((SELECT SUM(SdTransactions.Amount) " +
                                           " FROM SdTransactions AS SdTransactions (NOLOCK) " +
                                           " INNER JOIN SdlProducts (NOLOCK) ON SdTransactions.ProductID=SdlProducts.ProductID " +
                                           " INNER JOIN SdlProductTypes (NOLOCK) ON SdlProducts.ProductTypeID=SdlProductTypes.ProductTypeID " +
                                           " WHERE SdTransactions.VenueID = " + pVenueID.ToString() + " AND SdTransactions.Package_RateNameID IS NOT NULL AND SdTransactions.Cancel_TransactionID IS NULL " +
                                               " AND SdTransactions.ProductID IS NOT NULL " +
                                               " AND ((SdTransactions.Conf_ReservationID IS NULL AND SdTransactions.ReservationID = SdReservations.ReservationID) OR (SdTransactions.Conf_ReservationID IS NOT NULL AND SdTransactions.Conf_ReservationID = SdReservations.ReservationID)) " +
                                               " AND (SdlProductTypes.ProductTypeType<>" + ((int)DBConstants.ProductInternalTypes.AccPackage).ToString() + " AND SdlProductTypes.ProductTypeType<>" + ((int)DBConstants.ProductInternalTypes.Accommodation).ToString() + ") " +
                                               " AND SdTransactions.VenueID = " + pVenueID.ToString() +
                                            "))";

            //user friendly name
            vQueryStr += ",(SELECT Username FROM SdUsers (NOLOCK) WHERE SdUsers.UserID = SdReservations.UserID)";

            //voucher number
            vQueryStr += ",(SELECT SdReservations.Voucher)";

            //extra items that the user has selected
            vQueryStr += getExtraFiledsSQLStr(mNationality, mBusSource, mCarReg, mBookedBy, mResText1, mResType, mResText2, mRemarks, mEta, mEtd, mProvince, mPayResp, mDiscount, mResStatus);

            vQueryStr += " FROM SdReservations (NOLOCK)";
            // Only the first true flag among arrival, arrival-and-stayover, departure and capture
            // date decides the WHERE. The conditions that follow begin with AND, so they rely on
            // one of these branches having opened the WHERE.
            if (mArrival) //if arrival date is set
            {
                // Both ends of the range are inclusive on DateArrival. With start and end on the
                // 10th and 12th, arrivals on the 10th, 11th and 12th qualify.
                vQueryStr += " WHERE SdReservations.DateArrival>=@DateArrival AND SdReservations.DateArrival<=@DateDepart";

            }
            else if (mArrivalAndStayOver)
            {
                // This selects stays that overlap the range. With a range from the 10th to the
                // 12th, a stay from the 8th to the 11th qualifies. A stay departing on the 10th
                // does not, because the departure must be after the start date.
                vQueryStr += " WHERE SdReservations.DateDepart>@DateArrival AND SdReservations.DateArrival<=@DateDepart";
            }
            else if (mDeparture)
            {
                // Both ends of the range are inclusive on DateDepart, matched against the
                // date-only parameters.
                vQueryStr += " WHERE SdReservations.DateDepart>=@DateArrival AND SdReservations.DateDepart<=@DateDepart";
            }
            else if (mCaptureDate) //if create date is set
            {
                vQueryStr += " WHERE SdReservations.DateCreated>=@DateArrival AND SdReservations.DateCreated<DATEADD(day, 1, @DateDepart)";
            }
            //ensure that archived reservations do not show in this list
            vQueryStr += " AND SdReservations.IsActive=" + DatabaseHandler.SQLBoolean(true) + " AND SdReservations.NoShow=" + DatabaseHandler.SQLBoolean(false) + " AND SdReservations.TempStorage=" + DatabaseHandler.SQLBoolean(false) + " AND SdReservations.VenueID=" + pVenueID.ToString();
            vQueryStr += " AND SdReservations.ReservationStatusID <>" + ((int)(DBConstants.ResStatuses.Archived)).ToString();
            return vQueryStr;
        }

        /// <summary>
        /// function to prepare and produce the reservation list report 
        /// </summary>
        public List<Report.Row> ResListReport(DateTime pStartDate, DateTime pEndDate, bool mTentative, bool mInHouse, bool mProvisional, bool mActiveOut, bool mConfirmed, bool mCheckedOut, bool mArrival, bool mArrivalAndStayOver, bool mCaptureDate, bool mDeparture, bool mNationality, bool mBusSource, bool mCarReg, bool mBookedBy, bool mResText1, bool mResType, bool mResText2, bool mRemarks, bool mEta, bool mEtd, bool mProvince, bool mPayResp, bool mDiscount, bool mResStatus)
        {
            // Sums are kept in locals during the row loop and added into the instance fields only
            // once all rows are built. If the query or a read throws, the fields are left
            // untouched.
            List<Report.Row> vReturnList = new List<Report.Row>();
            // cnt is the ordinal cursor into the current result row. Every read advances it by
            // one, so the reads must follow the select order in whereString exactly.
            int cnt = 0;
            int vProductID = -1, vReservationID = -1;
            int vBedNights = 0;
            int vAdults = 0;
            int vChildren = 0;
            int vNoOfRooms = 0;
            int vTotalAdults = 0;
            int vTotalChildren = 0;
            string vGroupName = "", vBookedBy = "", vPaymentResp = "", vTourOperator = "";
            DateTime vDateCreate, vArrival, vDepart;
            decimal vPackageValue = 0, vAccomValue = 0, vPackageExtraValue = 0, vConfValue = 0, vChargeValue = 0, vPaymentValue = 0, vExpenseValue = 0, vRefundValue = 0, vLevyValue = 0, vCommissionValue = 0;
            // vTotalBedNights and vTotalNoOfRooms are decimal although they only ever hold whole
            // numbers. They print without decimals, for example "9".
            decimal vTotalPackage = 0, vTotalAccomValue = 0, vTotalPackageExtraValue = 0, vTotalConfValue = 0, vTotalChargeValue = 0, vTotalPaymentValue = 0, vTotalExpenseValue = 0, vTotalRefundValue = 0, vTotalLevyValue = 0, vTotalCommissionValue = 0, vTotalBedNights = 0, vTotalNoOfRooms = 0;
            try
            {
                // Two named parameters carry the date range into the SQL. Both are always
                // supplied, because the date branches and the debtor allocation SQL refer to them
                // by name.
                List<DBParam> vpParams = new List<DBParam>();
                DBParam vTmpDP;

                vTmpDP = new DBParam();
                vTmpDP.Name = "@DateArrival";
                vTmpDP.DBType = DbType.DateTime;
                // Only the date part is kept, so the range runs from midnight of the start day to
                // midnight of the end day. The capture date, which holds a time of day, is compared
                // against midnight of the day after the end day.
                vTmpDP.Value = pStartDate.Date;
                vpParams.Add(vTmpDP);

                vTmpDP = new DBParam();
                vTmpDP.Name = "@DateDepart";
                vTmpDP.DBType = DbType.DateTime;
                // The end date is also trimmed to midnight. DateArrival and DateDepart comparisons
                // with <= therefore include reservations dated on the end day itself.
                vTmpDP.Value = pEndDate.Date;
                vpParams.Add(vTmpDP);

                // The SQL is whereString's output, then the status conditions, then ORDER BY
                // ReservationID. Appending the status conditions anywhere after ORDER BY would
                // break the statement. Rows come back ordered by reservation, so the report lists
                // folios in ascending order.
                foreach (DataRow vReader in HelperClass.GetDataSetTable(HelperClass.GetDataSet2(whereString(SdlCache.ActiveVenue.VenueID, mArrival, mArrivalAndStayOver, mCaptureDate, mDeparture, mNationality, mBusSource, mCarReg, mBookedBy, mResText1, mResType, mResText2, mRemarks, mEta, mEtd, mProvince, mPayResp, mDiscount, mResStatus) + getStatusWhereString(mTentative, mInHouse, mProvisional, mActiveOut, mConfirmed, mCheckedOut) + " ORDER BY SdReservations.ReservationID", vpParams)).Rows)
                {
                    // cnt is reset for each row so that every row is read from ordinal zero.
                    cnt = 0;
                    vReservationID = Sbase.SQLObjectGetId(vReader[cnt++]);
                    vProductID = Sbase.SQLObjectGetId(vReader[cnt++]);
                    vGroupName = Sbase.SQLObjectGetString(vReader[cnt++]).Trim();
                    // Booked By, Payment Resp and Int. Tour Operator are read from the
                    // Other_AccountID, Agent_AccountID and IntTourOperatorID columns as text. An
                    // empty string is shown as "<Guest>" or "<Unspecified>".
                    vBookedBy = Sbase.SQLObjectGetString(vReader[cnt++]);
                    vPaymentResp = Sbase.SQLObjectGetString(vReader[cnt++]);
                    vTourOperator = Sbase.SQLObjectGetString(vReader[cnt++]);
                    vDateCreate = Sbase.SQLObjectGetDateTime(vReader[cnt++]);
                    vArrival = Sbase.SQLObjectGetDateTime(vReader[cnt++]);
                    vDepart = Sbase.SQLObjectGetDateTime(vReader[cnt++]);

                    Report.Row vTmpRow = mBuilder.NewRow();
                    // Room code, description and type are looked up one product at a time from the
                    // reservation's ProductID, so each data row makes three separate lookups.
                    vTmpRow.Cells.Add(mBuilder.NewCell(SdhProducts.GetProductName(vProductID)));
                    vTmpRow.Cells.Add(mBuilder.NewCell(SdhProducts.GetProductDescription(vProductID)));
                    vTmpRow.Cells.Add(mBuilder.NewCell(SdhProducts.GetProductTypeName(vProductID)));
                    vTmpRow.Cells.Add(mBuilder.NewCell(vGroupName)); //Conf/Group Name
                    vTmpRow.Cells.Add(mBuilder.NewCell((vBookedBy == "" ? "<Guest>" : vBookedBy))); //Booked By
                    vTmpRow.Cells.Add(mBuilder.NewCell((vPaymentResp == "" ? "<Guest>" : vPaymentResp))); //Payment Responsible
                    vTmpRow.Cells.Add(mBuilder.NewCell((vTourOperator == "" ? "<Unspecified>" : vTourOperator))); //Int. Tour Operator
                    vTmpRow.Cells.Add(mBuilder.NewCell(vReservationID.ToString())); //Folio
                    // Dates are formatted with a fixed dd/MM/yyyy pattern, for example 3 March
                    // shows as 03/03/yyyy with the year filled in, whatever the machine culture
                    // is.
                    vTmpRow.Cells.Add(mBuilder.NewCell(vDateCreate.ToString("dd/MM/yyyy"))); //Date Created
                    vTmpRow.Cells.Add(mBuilder.NewCell(vArrival.ToString("dd/MM/yyyy"))); //Arrival
                    vTmpRow.Cells.Add(mBuilder.NewCell(vDepart.ToString("dd/MM/yyyy"))); //Departure
                    // These five reads are the guest name, work phone, cell, booking email and
                    // guest email, in select order. They fill the five columns from Guest to Guest
                    // Email.
                    vTmpRow.Cells.Add(mBuilder.NewCell(Sbase.SQLObjectGetString(vReader[cnt++])));
                    vTmpRow.Cells.Add(mBuilder.NewCell(Sbase.SQLObjectGetString(vReader[cnt++])));
                    vTmpRow.Cells.Add(mBuilder.NewCell(Sbase.SQLObjectGetString(vReader[cnt++])));
                    vTmpRow.Cells.Add(mBuilder.NewCell(Sbase.SQLObjectGetString(vReader[cnt++])));
                    vTmpRow.Cells.Add(mBuilder.NewCell(Sbase.SQLObjectGetString(vReader[cnt++])));
                    // The adult and child counts are converted with Convert.ToInt16, so a NULL in
                    // either select item would make Convert throw. The catch below then wraps that
                    // exception.
                    vAdults = Convert.ToInt16(vReader[cnt++]);
                    vTotalAdults += vAdults;
                    vChildren = Convert.ToInt16(vReader[cnt++]);
                    vTotalChildren += vChildren;
                    // IsConference is read before the Adult and Child cells are added because it
                    // comes before the rate name in the select list. Reads follow the SQL order,
                    // while cells follow the column order.
                    bool vIsConference = Convert.ToBoolean(vReader[cnt++]);
                    vTmpRow.Cells.Add(mBuilder.NewCell(vAdults.ToString()));
                    vTmpRow.Cells.Add(mBuilder.NewCell(vChildren.ToString()));
                    vTmpRow.Cells.Add(mBuilder.NewCell(Sbase.SQLObjectGetString(vReader[cnt++]).Trim())); //Rate Name
                    // The ten money values are taken by position from select ordinals 18 to 27, in
                    // the order the subqueries appear in whereString. Each variable receives
                    // whichever sum sits at its position.
                    vPackageValue = Sbase.SQLObjectGetDecimal(vReader[cnt++]);
                    vAccomValue = Sbase.SQLObjectGetDecimal(vReader[cnt++]);
                    vConfValue = Sbase.SQLObjectGetDecimal(vReader[cnt++]);
                    vChargeValue = Sbase.SQLObjectGetDecimal(vReader[cnt++]);
                    vPaymentValue = Sbase.SQLObjectGetDecimal(vReader[cnt++]);
                    vExpenseValue = Sbase.SQLObjectGetDecimal(vReader[cnt++]);
                    vRefundValue = Sbase.SQLObjectGetDecimal(vReader[cnt++]);
                    vLevyValue = Sbase.SQLObjectGetDecimal(vReader[cnt++]);
                    vCommissionValue = Sbase.SQLObjectGetDecimal(vReader[cnt++]);
                    vPackageExtraValue = Sbase.SQLObjectGetDecimal(vReader[cnt++]);

                    // The local totals are summed from the same variables shown in the cells, so
                    // the Total row always matches the sum of the visible data rows.
                    vTotalPackage += vPackageValue;
                    vTotalPackageExtraValue += vPackageExtraValue;
                    vTotalAccomValue += vAccomValue;
                    vTotalConfValue += vConfValue;
                    vTotalChargeValue += vChargeValue;
                    vTotalPaymentValue += vPaymentValue;
                    vTotalExpenseValue += vExpenseValue;
                    vTotalRefundValue += vRefundValue;
                    vTotalLevyValue += vLevyValue;
                    vTotalCommissionValue += vCommissionValue;

                    // The money cells are added in column order: package, accom, package extras,
                    // conference, other charges, levies, payments, expenses, refunds, commission.
                    // This differs from the read order above, and each order must be changed
                    // together with its own list. With a symbol of "$", a value of 12345.5 shows
                    // as "$ 12,345.50".
                    vTmpRow.Cells.Add(mBuilder.NewCell(vPackageValue.ToString(SdlCache.ActiveVenue.CurrencySymbol + " #,##0.00"), -1, Report.EntityTypeEnum.NONE, false, false, "", "", 0, ReportBuilder.HorizontalAlignment.RIGHT));
                    vTmpRow.Cells.Add(mBuilder.NewCell(vAccomValue.ToString(SdlCache.ActiveVenue.CurrencySymbol + " #,##0.00"), -1, Report.EntityTypeEnum.NONE, false, false, "", "", 0, ReportBuilder.HorizontalAlignment.RIGHT));
                    vTmpRow.Cells.Add(mBuilder.NewCell(vPackageExtraValue.ToString(SdlCache.ActiveVenue.CurrencySymbol + " #,##0.00"), -1, Report.EntityTypeEnum.NONE, false, false, "", "", 0, ReportBuilder.HorizontalAlignment.RIGHT));
                    vTmpRow.Cells.Add(mBuilder.NewCell(vConfValue.ToString(SdlCache.ActiveVenue.CurrencySymbol + " #,##0.00"), -1, Report.EntityTypeEnum.NONE, false, false, "", "", 0, ReportBuilder.HorizontalAlignment.RIGHT));
                    vTmpRow.Cells.Add(mBuilder.NewCell(vChargeValue.ToString(SdlCache.ActiveVenue.CurrencySymbol + " #,##0.00"), -1, Report.EntityTypeEnum.NONE, false, false, "", "", 0, ReportBuilder.HorizontalAlignment.RIGHT));
                    vTmpRow.Cells.Add(mBuilder.NewCell(vLevyValue.ToString(SdlCache.ActiveVenue.CurrencySymbol + " #,##0.00"), -1, Report.EntityTypeEnum.NONE, false, false, "", "", 0, ReportBuilder.HorizontalAlignment.RIGHT));
                    vTmpRow.Cells.Add(mBuilder.NewCell(vPaymentValue.ToString(SdlCache.ActiveVenue.CurrencySymbol + " #,##0.00"), -1, Report.EntityTypeEnum.NONE, false, false, "", "", 0, ReportBuilder.HorizontalAlignment.RIGHT));
                    vTmpRow.Cells.Add(mBuilder.NewCell(vExpenseValue.ToString(SdlCache.ActiveVenue.CurrencySymbol + " #,##0.00"), -1, Report.EntityTypeEnum.NONE, false, false, "", "", 0, ReportBuilder.HorizontalAlignment.RIGHT));
                    vTmpRow.Cells.Add(mBuilder.NewCell(vRefundValue.ToString(SdlCache.ActiveVenue.CurrencySymbol + " #,##0.00"), -1, Report.EntityTypeEnum.NONE, false, false, "", "", 0, ReportBuilder.HorizontalAlignment.RIGHT));
                    vTmpRow.Cells.Add(mBuilder.NewCell(vCommissionValue.ToString(SdlCache.ActiveVenue.CurrencySymbol + " #,##0.00"), -1, Report.EntityTypeEnum.NONE, false, false, "", "", 0, ReportBuilder.HorizontalAlignment.RIGHT));
                    // The Total cell adds nine values and leaves out vPackageValue. For example,
                    // accom 1000, charges 50, levies 20, package extras 30, payments 200 and
                    // refunds 10, with the rest at zero, give 1310.
                    vTmpRow.Cells.Add(mBuilder.NewCell((vAccomValue + vConfValue + vChargeValue + vPaymentValue + vExpenseValue + vLevyValue + vCommissionValue + vPackageExtraValue + vRefundValue).ToString(SdlCache.ActiveVenue.CurrencySymbol + " #,##0.00"), -1, Report.EntityTypeEnum.NONE, false, false, "", "", 0, ReportBuilder.HorizontalAlignment.RIGHT));
                    // Nett Revenue drops payments, refunds and the package value from the Total.
                    // With the figures from the Total example it gives 1000 + 50 + 20 + 30 = 1100.
                    vTmpRow.Cells.Add(mBuilder.NewCell((vAccomValue + vConfValue + vCommissionValue + vChargeValue + vPackageExtraValue + vLevyValue + vExpenseValue).ToString(SdlCache.ActiveVenue.CurrencySymbol + " #,##0.00"), -1, Report.EntityTypeEnum.NONE, false, false, "", "", 0, ReportBuilder.HorizontalAlignment.RIGHT));

                    if (vIsConference == false) //if conference is false
                    {
                        // Nights come from calendar dates only, with times ignored. A stay from
                        // the 3rd to the 6th gives 3, and a same-day stay gives 0.
                        vBedNights = (vDepart.Date - vArrival.Date).Days;
                        // The Bed Nights cell shows guest nights, which is heads times nights. For
                        // example, 2 adults and 1 child over 3 nights give 9, while Room Nights
                        // shows 3.
                        decimal vGuestNights = (decimal)((vAdults + vChildren) * vBedNights);
                        vTmpRow.Cells.Add(mBuilder.NewCell(vGuestNights.ToString(), -1, Report.EntityTypeEnum.NONE, false, false, "", "", 0, ReportBuilder.HorizontalAlignment.CENTER));
                        vNoOfRooms = vBedNights;
                        vTmpRow.Cells.Add(mBuilder.NewCell(vNoOfRooms.ToString(), -1, Report.EntityTypeEnum.NONE, false, false, "", "", 0, ReportBuilder.HorizontalAlignment.CENTER));
                        vTotalBedNights += (vAdults + vChildren) * vBedNights;
                        vTotalNoOfRooms += vNoOfRooms;
                    }
                    else //conference should be displayed
                    {
                        // Conference rows still add two blank cells so that Username and the
                        // optional cells stay under their own headers.
                        vTmpRow.Cells.Add(mBuilder.NewCell(""));
                        vTmpRow.Cells.Add(mBuilder.NewCell(""));
                    }

                    vTmpRow.Cells.Add(mBuilder.NewCell(Sbase.SQLObjectGetString(vReader[cnt++]).Trim())); //user friendly name
                    // This skips the voucher item so that cnt lands on the first optional item.
                    cnt++; //voucher number is not displayed
                    if (mNationality) //if mNationality is true
                    {
                        vTmpRow.Cells.Add(mBuilder.NewCell(Sbase.SQLObjectGetString(vReader[cnt++]).Trim()));
                    }
                    if (mBusSource) //if mBusSource is true
                    {
                        vTmpRow.Cells.Add(mBuilder.NewCell(Sbase.SQLObjectGetString(vReader[cnt++]).Trim()));
                    }
                    if (mProvince) //if mProvince is true
                    {
                        vTmpRow.Cells.Add(mBuilder.NewCell(Sbase.SQLObjectGetString(vReader[cnt++]).Trim()));
                    }
                    if (mCarReg)  //if mCarReg is true
                    {
                        string vCarRegStr = Sbase.SQLObjectGetString(vReader[cnt++]).Trim();
                        // The second registration is appended only when its value is present. "ABC
                        // 123" with NULL stays "ABC 123", and with "XYZ 9" it becomes "ABC 123,
                        // XYZ 9". cnt is advanced afterwards because this read does not use cnt++.
                        vCarRegStr += ((vReader[cnt] == null || vReader[cnt] == DBNull.Value) ? "" : ", " + Sbase.SQLObjectGetString(vReader[cnt]).Trim());
                        vTmpRow.Cells.Add(mBuilder.NewCell(vCarRegStr));
                        cnt++;
                    }
                    if (mBookedBy)  //if mBookedBy is true
                    {
                        // This reads the same ordinal twice, once for the test and once for the
                        // cell, and advances cnt only after both reads.
                        vTmpRow.Cells.Add(mBuilder.NewCell((Sbase.SQLObjectGetString(vReader[cnt]) == null ? "Guest" : Sbase.SQLObjectGetString(vReader[cnt]).Trim())));
                        cnt++;
                    }
                    if (mPayResp) //if mPayResp is true
                    {
                        vTmpRow.Cells.Add(mBuilder.NewCell((Sbase.SQLObjectGetString(vReader[cnt]) == null ? "Guest" : Sbase.SQLObjectGetString(vReader[cnt]).Trim())));
                        cnt++;
                    }
                    if (mResText1) //if mResText1 is true
                    {
                        vTmpRow.Cells.Add(mBuilder.NewCell(Sbase.SQLObjectGetString(vReader[cnt++]).Trim()));
                    }
                    if (mResText2) //if mResText2 is true
                    {
                        vTmpRow.Cells.Add(mBuilder.NewCell(Sbase.SQLObjectGetString(vReader[cnt++]).Trim()));
                    }
                    if (mResType) //if mResType is true
                    {
                        vTmpRow.Cells.Add(mBuilder.NewCell(Sbase.SQLObjectGetString(vReader[cnt++]).Trim()));
                    }
                    if (mResStatus) //if mResStatus is true
                    {
                        vTmpRow.Cells.Add(mBuilder.NewCell(Sbase.SQLObjectGetString(vReader[cnt++]).Trim()));
                    }
                    if (mRemarks) //if mRemarks is true
                    {
                        vTmpRow.Cells.Add(mBuilder.NewCell(Sbase.SQLObjectGetString(vReader[cnt++]).Trim()));
                    }
                    if (mDiscount)
                    {
                        vTmpRow.Cells.Add(mBuilder.NewCell(Sbase.SQLObjectGetString(vReader[cnt++]).Trim()));
                    }
                    if (mEta) //if mEta is true
                    {
                        vTmpRow.Cells.Add(mBuilder.NewCell(Sbase.SQLObjectGetString(vReader[cnt++]).Trim()));
                    }
                    if (mEtd) //if mEtd is true
                    {
                        vTmpRow.Cells.Add(mBuilder.NewCell(Sbase.SQLObjectGetString(vReader[cnt++]).Trim()));
                    }
                    // Each row is added only once all its optional cells are in place, so its cell
                    // count equals the column count for the same flags.
                    vReturnList.Add(vTmpRow);
                }
                //for printing out of totals
                Report.Row vTmpRow1 = mBuilder.NewRow(-1, Report.EntityTypeEnum.NONE, true, false, "", "", 0, 0);
                vReturnList.Add(vTmpRow1);
                // This is where the call's local totals are added into the instance sums. It
                // happens once per call, after all data rows exist.
                mTotalPackage += vTotalPackage;
                mTotalAccom += vTotalAccomValue;
                mTotalPackageExtras += vTotalPackageExtraValue;
                mTotalConf += vTotalConfValue;
                mTotalCharges += vTotalChargeValue;
                mTotalPayments += vTotalPaymentValue;
                mTotalExpenses += vTotalExpenseValue;
                mTotalRefund += vTotalRefundValue;
                mTotalLevies += vTotalLevyValue;
                mTotalCommissions += vTotalCommissionValue;
                mTotalBeds += vTotalBedNights;
                mTotalRooms += vTotalNoOfRooms;
                mTotalAdults += vTotalAdults;
                mTotalChildren += vTotalChildren;

                // Sixteen leading cells, fifteen empty ones and then the label, so the label sits
                // under Guest Email. The next two cells then land under Adult and Child.
                vTmpRow1.Cells.Add(mBuilder.NewCell(""));

                vTmpRow1.Cells.Add(mBuilder.NewCell(""));
                vTmpRow1.Cells.Add(mBuilder.NewCell(""));
                vTmpRow1.Cells.Add(mBuilder.NewCell(""));
                vTmpRow1.Cells.Add(mBuilder.NewCell(""));
                vTmpRow1.Cells.Add(mBuilder.NewCell(""));
                vTmpRow1.Cells.Add(mBuilder.NewCell(""));
                vTmpRow1.Cells.Add(mBuilder.NewCell(""));
                vTmpRow1.Cells.Add(mBuilder.NewCell(""));
                vTmpRow1.Cells.Add(mBuilder.NewCell(""));
                vTmpRow1.Cells.Add(mBuilder.NewCell(""));
                vTmpRow1.Cells.Add(mBuilder.NewCell(""));
                vTmpRow1.Cells.Add(mBuilder.NewCell(""));
                vTmpRow1.Cells.Add(mBuilder.NewCell(""));
                vTmpRow1.Cells.Add(mBuilder.NewCell(""));
                vTmpRow1.Cells.Add(mBuilder.NewCell("Total"));

                vTmpRow1.Cells.Add(mBuilder.NewCell(vTotalAdults.ToString("0")));
                vTmpRow1.Cells.Add(mBuilder.NewCell(vTotalChildren.ToString("0")));

                // This empty cell sits under Rate/Package sold, so the package total that follows
                // falls under Package Total.
                vTmpRow1.Cells.Add(mBuilder.NewCell(""));
                vTmpRow1.Cells.Add(mBuilder.NewCell(vTotalPackage.ToString(SdlCache.ActiveVenue.CurrencySymbol + " #,##0.00"), -1, Report.EntityTypeEnum.NONE, false, false, "", "", 0, ReportBuilder.HorizontalAlignment.RIGHT));
                vTmpRow1.Cells.Add(mBuilder.NewCell(vTotalAccomValue.ToString(SdlCache.ActiveVenue.CurrencySymbol + " #,##0.00"), -1, Report.EntityTypeEnum.NONE, false, false, "", "", 0, ReportBuilder.HorizontalAlignment.RIGHT));
                vTmpRow1.Cells.Add(mBuilder.NewCell(vTotalPackageExtraValue.ToString(SdlCache.ActiveVenue.CurrencySymbol + " #,##0.00"), -1, Report.EntityTypeEnum.NONE, false, false, "", "", 0, ReportBuilder.HorizontalAlignment.RIGHT));
                vTmpRow1.Cells.Add(mBuilder.NewCell(vTotalConfValue.ToString(SdlCache.ActiveVenue.CurrencySymbol + " #,##0.00"), -1, Report.EntityTypeEnum.NONE, false, false, "", "", 0, ReportBuilder.HorizontalAlignment.RIGHT));
                vTmpRow1.Cells.Add(mBuilder.NewCell(vTotalChargeValue.ToString(SdlCache.ActiveVenue.CurrencySymbol + " #,##0.00"), -1, Report.EntityTypeEnum.NONE, false, false, "", "", 0, ReportBuilder.HorizontalAlignment.RIGHT));
                vTmpRow1.Cells.Add(mBuilder.NewCell(vTotalLevyValue.ToString(SdlCache.ActiveVenue.CurrencySymbol + " #,##0.00"), -1, Report.EntityTypeEnum.NONE, false, false, "", "", 0, ReportBuilder.HorizontalAlignment.RIGHT));
                vTmpRow1.Cells.Add(mBuilder.NewCell(vTotalPaymentValue.ToString(SdlCache.ActiveVenue.CurrencySymbol + " #,##0.00"), -1, Report.EntityTypeEnum.NONE, false, false, "", "", 0, ReportBuilder.HorizontalAlignment.RIGHT));
                vTmpRow1.Cells.Add(mBuilder.NewCell(vTotalExpenseValue.ToString(SdlCache.ActiveVenue.CurrencySymbol + " #,##0.00"), -1, Report.EntityTypeEnum.NONE, false, false, "", "", 0, ReportBuilder.HorizontalAlignment.RIGHT));
                vTmpRow1.Cells.Add(mBuilder.NewCell(vTotalRefundValue.ToString(SdlCache.ActiveVenue.CurrencySymbol + " #,##0.00"), -1, Report.EntityTypeEnum.NONE, false, false, "", "", 0, ReportBuilder.HorizontalAlignment.RIGHT));
                vTmpRow1.Cells.Add(mBuilder.NewCell(vTotalCommissionValue.ToString(SdlCache.ActiveVenue.CurrencySymbol + " #,##0.00"), -1, Report.EntityTypeEnum.NONE, false, false, "", "", 0, ReportBuilder.HorizontalAlignment.RIGHT));
                // The Total and Nett Revenue cells use the same sets of totals as the per-row
                // cells, only written in a different order, so they equal the sums of the row
                // values.
                vTmpRow1.Cells.Add(mBuilder.NewCell((vTotalAccomValue + vTotalConfValue + vTotalChargeValue + vTotalPaymentValue + vTotalExpenseValue + vTotalRefundValue + vTotalLevyValue + vTotalCommissionValue + vTotalPackageExtraValue).ToString(SdlCache.ActiveVenue.CurrencySymbol + " #,##0.00"), -1, Report.EntityTypeEnum.NONE, false, false, "", "", 0, ReportBuilder.HorizontalAlignment.RIGHT));
                vTmpRow1.Cells.Add(mBuilder.NewCell((vTotalAccomValue + vTotalConfValue + vTotalChargeValue + vTotalCommissionValue + vTotalLevyValue + vTotalExpenseValue + vTotalPackageExtraValue).ToString(SdlCache.ActiveVenue.CurrencySymbol + " #,##0.00"), -1, Report.EntityTypeEnum.NONE, false, false, "", "", 0, ReportBuilder.HorizontalAlignment.RIGHT));
                // The summary stops at Room Nights. No cell is added under Username or under any
                // optional column.
                vTmpRow1.Cells.Add(mBuilder.NewCell(vTotalBedNights.ToString(), -1, Report.EntityTypeEnum.NONE, false, false, "", "", 0, ReportBuilder.HorizontalAlignment.CENTER));
                vTmpRow1.Cells.Add(mBuilder.NewCell(vTotalNoOfRooms.ToString(), -1, Report.EntityTypeEnum.NONE, false, false, "", "", 0, ReportBuilder.HorizontalAlignment.CENTER));

                //for printing out of grand totals
                Report.Row vTmpRow2 = mBuilder.NewRow(-1, Report.EntityTypeEnum.NONE, true, false, "", "", 0, 0);
                vReturnList.Add(vTmpRow2);
                // The grand-total fields are added to here, but the cells of this row are built
                // from the call's local totals. Within one call this row therefore shows the same
                // figures as the Total row.
                mGrandTotalPackage += vTotalPackage;
                mGrandTotalAccom += vTotalAccomValue;
                mGrandTotalPackageExtras += vTotalPackageExtraValue;
                mGrandTotalConf += vTotalConfValue;
                mGrandTotalCharges += vTotalChargeValue;
                mGrandTotalPayments += vTotalPaymentValue;
                mGrandTotalExpenses += vTotalExpenseValue;
                mGrandTotalRefund += vTotalRefundValue;
                mGrandTotalLevies += vTotalLevyValue;
                mGrandTotalCommissions += vTotalCommissionValue;
                mGrandTotalBeds += vTotalBedNights;
                mGrandTotalRooms += vTotalNoOfRooms;
                mGrandTotalAdults += vTotalAdults;
                mGrandTotalChildren += vTotalChildren;

                vTmpRow2.Cells.Add(mBuilder.NewCell(""));
                vTmpRow2.Cells.Add(mBuilder.NewCell(""));
                vTmpRow2.Cells.Add(mBuilder.NewCell(""));
                vTmpRow2.Cells.Add(mBuilder.NewCell(""));
                vTmpRow2.Cells.Add(mBuilder.NewCell(""));
                vTmpRow2.Cells.Add(mBuilder.NewCell(""));
                vTmpRow2.Cells.Add(mBuilder.NewCell(""));
                vTmpRow2.Cells.Add(mBuilder.NewCell(""));
                vTmpRow2.Cells.Add(mBuilder.NewCell(""));
                vTmpRow2.Cells.Add(mBuilder.NewCell(""));
                vTmpRow2.Cells.Add(mBuilder.NewCell(""));
                vTmpRow2.Cells.Add(mBuilder.NewCell(""));
                vTmpRow2.Cells.Add(mBuilder.NewCell(""));
                vTmpRow2.Cells.Add(mBuilder.NewCell(""));
                vTmpRow2.Cells.Add(mBuilder.NewCell(""));
                vTmpRow2.Cells.Add(mBuilder.NewCell("Grand Total"));
                vTmpRow2.Cells.Add(mBuilder.NewCell(vTotalAdults.ToString("0")));
                vTmpRow2.Cells.Add(mBuilder.NewCell(vTotalChildren.ToString("0")));
                vTmpRow2.Cells.Add(mBuilder.NewCell(""));
                vTmpRow2.Cells.Add(mBuilder.NewCell(vTotalPackage.ToString(SdlCache.ActiveVenue.CurrencySymbol + " #,##0.00"), -1, Report.EntityTypeEnum.NONE, false, false, "", "", 0, ReportBuilder.HorizontalAlignment.RIGHT));
                vTmpRow2.Cells.Add(mBuilder.NewCell(vTotalAccomValue.ToString(SdlCache.ActiveVenue.CurrencySymbol + " #,##0.00"), -1, Report.EntityTypeEnum.NONE, false, false, "", "", 0, ReportBuilder.HorizontalAlignment.RIGHT));
                vTmpRow2.Cells.Add(mBuilder.NewCell(vTotalPackageExtraValue.ToString(SdlCache.ActiveVenue.CurrencySymbol + " #,##0.00"), -1, Report.EntityTypeEnum.NONE, false, false, "", "", 0, ReportBuilder.HorizontalAlignment.RIGHT));
                vTmpRow2.Cells.Add(mBuilder.NewCell(vTotalConfValue.ToString(SdlCache.ActiveVenue.CurrencySymbol + " #,##0.00"), -1, Report.EntityTypeEnum.NONE, false, false, "", "", 0, ReportBuilder.HorizontalAlignment.RIGHT));
                vTmpRow2.Cells.Add(mBuilder.NewCell(vTotalChargeValue.ToString(SdlCache.ActiveVenue.CurrencySymbol + " #,##0.00"), -1, Report.EntityTypeEnum.NONE, false, false, "", "", 0, ReportBuilder.HorizontalAlignment.RIGHT));
                vTmpRow2.Cells.Add(mBuilder.NewCell(vTotalLevyValue.ToString(SdlCache.ActiveVenue.CurrencySymbol + " #,##0.00"), -1, Report.EntityTypeEnum.NONE, false, false, "", "", 0, ReportBuilder.HorizontalAlignment.RIGHT));
                vTmpRow2.Cells.Add(mBuilder.NewCell(vTotalPaymentValue.ToString(SdlCache.ActiveVenue.CurrencySymbol + " #,##0.00"), -1, Report.EntityTypeEnum.NONE, false, false, "", "", 0, ReportBuilder.HorizontalAlignment.RIGHT));
                vTmpRow2.Cells.Add(mBuilder.NewCell(vTotalExpenseValue.ToString(SdlCache.ActiveVenue.CurrencySymbol + " #,##0.00"), -1, Report.EntityTypeEnum.NONE, false, false, "", "", 0, ReportBuilder.HorizontalAlignment.RIGHT));
                vTmpRow2.Cells.Add(mBuilder.NewCell(vTotalRefundValue.ToString(SdlCache.ActiveVenue.CurrencySymbol + " #,##0.00"), -1, Report.EntityTypeEnum.NONE, false, false, "", "", 0, ReportBuilder.HorizontalAlignment.RIGHT));
                vTmpRow2.Cells.Add(mBuilder.NewCell(vTotalCommissionValue.ToString(SdlCache.ActiveVenue.CurrencySymbol + " #,##0.00"), -1, Report.EntityTypeEnum.NONE, false, false, "", "", 0, ReportBuilder.HorizontalAlignment.RIGHT));
                vTmpRow2.Cells.Add(mBuilder.NewCell((vTotalAccomValue + vTotalConfValue + vTotalChargeValue + vTotalPaymentValue + vTotalExpenseValue + vTotalRefundValue + vTotalLevyValue + vTotalCommissionValue + vTotalPackageExtraValue).ToString(SdlCache.ActiveVenue.CurrencySymbol + " #,##0.00"), -1, Report.EntityTypeEnum.NONE, false, false, "", "", 0, ReportBuilder.HorizontalAlignment.RIGHT));
                vTmpRow2.Cells.Add(mBuilder.NewCell((vTotalAccomValue + vTotalConfValue + vTotalChargeValue + vTotalCommissionValue + vTotalLevyValue + vTotalExpenseValue + vTotalPackageExtraValue).ToString(SdlCache.ActiveVenue.CurrencySymbol + " #,##0.00"), -1, Report.EntityTypeEnum.NONE, false, false, "", "", 0, ReportBuilder.HorizontalAlignment.RIGHT));
                vTmpRow2.Cells.Add(mBuilder.NewCell(vTotalBedNights.ToString(), -1, Report.EntityTypeEnum.NONE, false, false, "", "", 0, ReportBuilder.HorizontalAlignment.CENTER));
                vTmpRow2.Cells.Add(mBuilder.NewCell(vTotalNoOfRooms.ToString(), -1, Report.EntityTypeEnum.NONE, false, false, "", "", 0, ReportBuilder.HorizontalAlignment.CENTER));

                //for adding the total of charges
                Report.Row vTmpRow3 = mBuilder.NewRow(-1, Report.EntityTypeEnum.NONE, true, false, "", "", 0, 0);
                vReturnList.Add(vTmpRow3);
                vTmpRow3.Cells.Add(mBuilder.NewCell(""));
                vTmpRow3.Cells.Add(mBuilder.NewCell(""));
                vTmpRow3.Cells.Add(mBuilder.NewCell(""));
                vTmpRow3.Cells.Add(mBuilder.NewCell(""));
                vTmpRow3.Cells.Add(mBuilder.NewCell(""));
                vTmpRow3.Cells.Add(mBuilder.NewCell(""));
                vTmpRow3.Cells.Add(mBuilder.NewCell(""));
                vTmpRow3.Cells.Add(mBuilder.NewCell(""));
                vTmpRow3.Cells.Add(mBuilder.NewCell(""));
                vTmpRow3.Cells.Add(mBuilder.NewCell(""));
                vTmpRow3.Cells.Add(mBuilder.NewCell(""));
                vTmpRow3.Cells.Add(mBuilder.NewCell(""));
                vTmpRow3.Cells.Add(mBuilder.NewCell(""));
                vTmpRow3.Cells.Add(mBuilder.NewCell(""));
                vTmpRow3.Cells.Add(mBuilder.NewCell(""));
                vTmpRow3.Cells.Add(mBuilder.NewCell("Grand Total Charges"));
                vTmpRow3.Cells.Add(mBuilder.NewCell(""));
                vTmpRow3.Cells.Add(mBuilder.NewCell(""));
                vTmpRow3.Cells.Add(mBuilder.NewCell(""));
                vTmpRow3.Cells.Add(mBuilder.NewCell(""));
                // The figure is read from instance fields, not locals: accommodation, conference,
                // other charges and package extras. On an instance used for several calls it
                // includes every earlier call's amounts.
                vTmpRow3.Cells.Add(mBuilder.NewCell((mTotalAccom + mTotalConf + mTotalCharges + mTotalPackageExtras).ToString(SdlCache.ActiveVenue.CurrencySymbol + " #,##0.00"), -1, Report.EntityTypeEnum.NONE, false, false, "", "", 0, ReportBuilder.HorizontalAlignment.RIGHT));
                // The returned list holds the data rows followed by three summary rows. When the
                // query returns nothing, the list contains only the three summary rows, with zero
                // totals.
                return vReturnList;
            }
            catch (Exception ex)
            {
                // Any failure is rethrown as a plain Exception with the same message and the
                // original as InnerException. Callers catching a specific exception type must look
                // at InnerException.
                throw new Exception(ex.Message, ex);
            }
        }
    }
}
