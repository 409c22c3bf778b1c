/*
 * Builds a one-section reservation report for the active venue and a date range, with one row per
 * reservation and a totals row after them. ReservationByStatusReport sets out the column headers
 * and fills the section with rows from ResStatusReport. ResStatusReport turns the requested status
 * into a SQL filter and calls printReservationListData at most once. That method joins the SQL
 * from whereString, getStatusWhereString, the filter and an ORDER BY, runs it with two date
 * parameters, and maps each result row to cells by column position. The builder in mBuilder makes
 * every section, column, row and cell, and the instance totals grow with each call on the same
 * object.
 */
using System;
using System.Data;
using System.Windows.Forms;
using BelraBex;

namespace TorteBex.Reservations;

/// <summary>
/// Holds one ReportBuilder and a set of running totals for its whole lifetime. Nothing in this
/// class resets the totals, so two calls to ReservationByStatusReport on one instance add both runs
/// into the same fields.
/// </summary>
public class ReservationByStatus
{
	/// <summary>
	/// This is -1 cast to the enum. Every row and cell built in this class passes it, and always
	/// with an ID of -1 as well.
	/// </summary>
	private const Report.EntityTypeEnum NoEntityType = (Report.EntityTypeEnum)(-1);

	/// <summary>
	/// Created once in the constructor and then used for every section, column, row and cell, so
	/// every method here needs a constructed instance.
	/// </summary>
	private ReportBuilder mBuilder;
	/// <summary>
	/// These fields total every printReservationListData call on this instance. That method keeps
	/// its own locals, some with the same names, and adds them into these fields just before it
	/// fills the totals row.
	/// </summary>
	private decimal mTotalPackage, mTotalPackageExtras, mTotalAccom, mTotalConf, mTotalNonTaxCharges, mTotalCharges, mTotalRevenue, mTotalPayments, mTotalTax, mTotalExpenses, mTotalRefund, mTotalLevies, mTotalCommissions, mTotalBeds, mTotalRooms;
	/// <summary>
	/// Adult and child counts are kept the same way as the decimal totals above, added from the
	/// per-call locals.
	/// </summary>
	private int mTotalAdults, mTotalChildren;

	public ReservationByStatus()
	{
		mBuilder = new ReportBuilder();
	}

	/// <summary>
	/// Returns a report whose one section has 34 fixed columns. pReservationStatus is -1 for the
	/// combined set of statuses 0 to 4, or else a single status ID. pResStatusStruct carries the
	/// date mode, the per-status flags and the optional field flags that the query builders read.
	/// The dates keep their time when passed to Report, but the query uses only their date parts.
	/// </summary>
	public Report ReservationByStatusReport(DateTime pStartDate, DateTime pEndDate, int pReservationStatus, ResStatusStruct pResStatusStruct)
	{
		// The first entry is the report title and the other three are lines of explanatory text.
		// All four go to the Report constructor together with the dates.
		var mHeader = new System.Collections.Generic.List<string> { "Reservation By Status", "This report selects all reservations that fall within the period selected and are related to reservations only.", "Both dates are inclusive. e.g. If you select the arrival date option it will select all reservations where the arrival date falls on or within the dates selected.", "The figures displayed reflect the totals of ALL transactions recorded on reservations selected." };

		var mReport = new Report("Reservation By Status", mHeader, pStartDate, pEndDate);

		// This one section holds every column and every row, including the totals row.
		var mSection = mBuilder.NewSection();
		// Columns are added in the same order in which printReservationListData adds cells to each
		// row, so position, not header text, ties a value to its column. Inserting a column here
		// needs a matching cell in the row loop and, if it comes before Adult, another blank cell
		// in the totals row.
		mSection.Columns.Add(mBuilder.NewColumn("Room Code", true, false, "", "", 0, 0, 0, ReportBuilder.HorizontalAlignment.Left));
		mSection.Columns.Add(mBuilder.NewColumn("Room Description", true, false, "", "", 0, 0, 200, ReportBuilder.HorizontalAlignment.Left));
		mSection.Columns.Add(mBuilder.NewColumn("Room Type", true, false, "", "", 0, 0, 200, ReportBuilder.HorizontalAlignment.Left));


		mSection.Columns.Add(mBuilder.NewColumn("Conf/Group Name", true, false, "", "", 0, 0, 100, ReportBuilder.HorizontalAlignment.Left));
		mSection.Columns.Add(mBuilder.NewColumn("Booked by", true, false, "", "", 0, 0, 150, ReportBuilder.HorizontalAlignment.Left));
		mSection.Columns.Add(mBuilder.NewColumn("Payment Resp", true, false, "", "", 0, 0, 0, ReportBuilder.HorizontalAlignment.Left));
		mSection.Columns.Add(mBuilder.NewColumn("Int. Tour Operator", true, false, "", "", 0, 0, 0, ReportBuilder.HorizontalAlignment.Left));
		mSection.Columns.Add(mBuilder.NewColumn("Folio", true, false, "", "", 0, 0, 0, ReportBuilder.HorizontalAlignment.Left));
		mSection.Columns.Add(mBuilder.NewColumn("Date Created", true, false, "", "", 0, 0, 0, ReportBuilder.HorizontalAlignment.Left));
		mSection.Columns.Add(mBuilder.NewColumn("Arrival", true, false, "", "", 0, 0, 0, ReportBuilder.HorizontalAlignment.Left));
		mSection.Columns.Add(mBuilder.NewColumn("Departure", true, false, "", "", 0, 0, 0, ReportBuilder.HorizontalAlignment.Left));
		mSection.Columns.Add(mBuilder.NewColumn("Guest", true, false, "", "", 0, 0, 200, ReportBuilder.HorizontalAlignment.Left));

		mSection.Columns.Add(mBuilder.NewColumn("Work Phone", true, false, "", "", 0, 0, 150, ReportBuilder.HorizontalAlignment.Left));
		mSection.Columns.Add(mBuilder.NewColumn("Cell", true, false, "", "", 0, 0, 150, ReportBuilder.HorizontalAlignment.Left));
		mSection.Columns.Add(mBuilder.NewColumn("Booked By Email", true, false, "", "", 0, 0, 0, ReportBuilder.HorizontalAlignment.Left));
		mSection.Columns.Add(mBuilder.NewColumn("Guest Email", true, false, "", "", 0, 0, 0, ReportBuilder.HorizontalAlignment.Left));

		mSection.Columns.Add(mBuilder.NewColumn("Adult", true, false, "", "", 0, 0, 0, ReportBuilder.HorizontalAlignment.Left));
		mSection.Columns.Add(mBuilder.NewColumn("Child", true, false, "", "", 0, 0, 0, ReportBuilder.HorizontalAlignment.Left));
		mSection.Columns.Add(mBuilder.NewColumn("Rate/Package sold", true, false, "", "", 0, 0, 0, ReportBuilder.HorizontalAlignment.Left));

		// From here on come the right-aligned money columns, ending with Total and Nett Revenue.
		// The two night columns after them are centred.
		mSection.Columns.Add(mBuilder.NewColumn("Package Total(Excl. Levies)", true, false, "", "", 0, 0, 200, ReportBuilder.HorizontalAlignment.Right));
		mSection.Columns.Add(mBuilder.NewColumn("Accom", true, false, "", "", 0, 0, 200, ReportBuilder.HorizontalAlignment.Right));
		mSection.Columns.Add(mBuilder.NewColumn("Package Extras(Excl. Levies)", true, false, "", "", 0, 0, 200, ReportBuilder.HorizontalAlignment.Right));
		mSection.Columns.Add(mBuilder.NewColumn("Conference Room Charges", true, false, "", "", 0, 0, 200, ReportBuilder.HorizontalAlignment.Right));
		mSection.Columns.Add(mBuilder.NewColumn("Other Charges", true, false, "", "", 0, 0, 200, ReportBuilder.HorizontalAlignment.Right));
		mSection.Columns.Add(mBuilder.NewColumn("Levies", true, false, "", "", 0, 0, 200, ReportBuilder.HorizontalAlignment.Right));
		mSection.Columns.Add(mBuilder.NewColumn("Payments", true, false, "", "", 0, 0, 200, ReportBuilder.HorizontalAlignment.Right));
		mSection.Columns.Add(mBuilder.NewColumn("Expenses", true, false, "", "", 0, 0, 200, ReportBuilder.HorizontalAlignment.Right));
		mSection.Columns.Add(mBuilder.NewColumn("Refunds", true, false, "", "", 0, 0, 200, ReportBuilder.HorizontalAlignment.Right));
		mSection.Columns.Add(mBuilder.NewColumn("Commision", true, false, "", "", 0, 0, 200, ReportBuilder.HorizontalAlignment.Right));
		mSection.Columns.Add(mBuilder.NewColumn("Total", true, false, "", "", 0, 0, 200, ReportBuilder.HorizontalAlignment.Right));
		mSection.Columns.Add(mBuilder.NewColumn("Nett Revenue", true, false, "", "", 0, 0, 200, ReportBuilder.HorizontalAlignment.Right));
		// Data rows and the totals row both put the nights × people figure under Bed Nights and
		// the plain night count under Room Nights, whatever the local variable names say. For
		// example, one 3-night stay by 3 people shows 9 here and 3 in the next column.
		mSection.Columns.Add(mBuilder.NewColumn("Bed Nights", true, false, "", "", 0, 0, 0, ReportBuilder.HorizontalAlignment.Center));
		mSection.Columns.Add(mBuilder.NewColumn("Room Nights", true, false, "", "", 0, 0, 0, ReportBuilder.HorizontalAlignment.Center));
		// This is the last fixed column. Cells that printReservationListData adds after Username,
		// when option flags are set, have no header in this list.
		mSection.Columns.Add(mBuilder.NewColumn("Username", true, false, "", "", 0, 0, 0, ReportBuilder.HorizontalAlignment.Left));

		// ResStatusReport returns the data rows followed by one totals row, or an empty list when
		// no query runs.
		mSection.Rows.AddRange(ResStatusReport(pStartDate, pEndDate, pReservationStatus, pResStatusStruct));

		mReport.AddSection(mSection);

		return mReport;
	}

	/// <summary>
	/// Chooses the status filter and runs one query or none. It returns whatever
	/// printReservationListData produced, or an empty list.
	/// </summary>
	private System.Collections.Generic.List<Report.Row> ResStatusReport(DateTime pStartDate, DateTime pEndDate, int mReservationStatus, ResStatusStruct pResStatusStruct)
	{
		var mList = new System.Collections.Generic.List<Report.Row>();

		// A null cache skips the query altogether, so the section ends up with headers only and no
		// totals row.
		if (SdlCache.ReservationStatuses is not null)
		{
			// Statuses are visited in cache order. Both branches stop at the first active status
			// that qualifies, so at most one query runs per report.
			foreach (var mResStatus in SdlCache.ReservationStatuses)
			{
				// Inactive statuses are passed over. If every cached status is inactive, no query
				// runs and the list stays empty.
				if (mResStatus.IsActive)
				{
					// Any value other than -1 must equal the ID of an active cached status to
					// produce rows at all.
					if (mReservationStatus != -1)
					{
						if (mReservationStatus != mResStatus.ReservationStatusID)
						{
							continue;
						}
						// When one status is chosen, only the first active cached status with that
						// ID is queried. If none matches, or the cache is null, the list comes
						// back empty.
						mList = printReservationListData(" AND SdReservations.ReservationStatusID = " + mResStatus.ReservationStatusID, "SdReservations.ReservationStatusID", mResStatus.Description, pStartDate, pEndDate, mReservationStatus, pResStatusStruct);
						break;
					}
					else
					{
						// With no status chosen (-1), the first active status triggers a single
						// query over IDs 0 to 4. Its description is passed along, but the group
						// name goes unused further down. getStatusWhereString can still remove IDs
						// from this set.
						mList = printReservationListData(" AND (SdReservations.ReservationStatusID = " + 0 + " OR SdReservations.ReservationStatusID = " + 1 + " OR SdReservations.ReservationStatusID = " + 2 + " OR SdReservations.ReservationStatusID = " + 3 + " OR SdReservations.ReservationStatusID = " + 4 + ")", " SdReservations.ReservationStatusID", mResStatus.Description, pStartDate, pEndDate, mReservationStatus, pResStatusStruct);
						return mList;
					}
				}
			}
		}

		// Reached when the cache is null, when no active status qualifies, or after the break in
		// the single-status branch.
		return mList;
	}

	/// <summary>
	/// Runs one query and returns one row per reservation, followed by one totals row even when the
	/// query finds nothing. pFilterSQL must begin with AND because it is appended after the status
	/// exclusions, and pOrderBy names the sort column, which is also added to the SELECT list. Any
	/// error inside is rethrown as a new Exception that carries the original.
	/// </summary>
	private System.Collections.Generic.List<Report.Row> printReservationListData(string pFilterSQL, string pOrderBy, string pGroupName, DateTime pStartDate, DateTime pEndDate, int mReservationStatus, ResStatusStruct pResStatusStruct)
	{
		var mList = new System.Collections.Generic.List<Report.Row>();

		// The per-row values are assigned from each result row before use. The -1 starting values
		// are overwritten on the first row.
		int mProductID = -1, mReservationID = -1, mAdults, mChildren, mBedNights, mRoomNights;
		var mConfOrGroupName = "";
		var mOther = "";
		var mIntTourOp = "";
		DateTime mArrival, mDepart, mCreatedDate;
		// Several of these names match instance fields. Inside this method the locals hide those
		// fields, so only a this. prefix reaches them. Fields whose names differ, such as
		// mTotalExpenses, are reached without one.
		decimal mPackage = 0, mAccommodation = 0, mConference = 0, mExtras = 0, mCharges = 0, mPayments = 0, mExpense = 0, mRefunds = 0, mLevy = 0, mCommissions = 0, mTotalPackage = 0, mTotalAccom = 0, mTotalPackageExtras = 0, mTotalConf = 0, mTotalCharges = 0, mTotalPayments = 0, mTotalExpense = 0, mTotalRefunds = 0, mTotalLevy = 0, mTotalCommissions = 0;
		int mTotalAdult = 0, mTotalChildren = 0;
		decimal mTotalBedNights = 0, mTotalRoomNights = 0;
		// Despite the name, this ends up holding the complete SELECT statement, not only its WHERE
		// part.
		var mWhereString = "";

		try
		{
			// Both dates go to the database as parameters rather than as text in the SQL. Their
			// names must match those used in the date clauses of whereString and in the debtor
			// allocation subquery.
			var lclParamList = new System.Collections.Generic.List<Structs.DBParam>();
			var lParam = new Structs.DBParam();
			lParam.Name = "@DateArrival";
			lParam.DBType = DbType.DateTime;
			// .Date drops the time, so both bounds are midnight. For example, a start of 14:30 on
			// the 5th becomes 00:00 on the 5th.
			lParam.Value = pStartDate.Date;
			lclParamList.Add(lParam);
			lParam = new Structs.DBParam();
			lParam.Name = "@DateDepart";
			lParam.DBType = DbType.DateTime;
			lParam.Value = pEndDate.Date;
			lclParamList.Add(lParam);

			// The parts are joined in a fixed order: SELECT ... WHERE, then status exclusions
			// beginning with AND, then the caller's filter, then ORDER BY. Every part after the
			// first depends on whereString having produced a WHERE clause.
			mWhereString = whereString(SdlCache.ActiveVenue.VenueID, pOrderBy, pStartDate, pEndDate, mReservationStatus, pResStatusStruct) + getStatusWhereString(mReservationStatus, pResStatusStruct.Tentative, pResStatusStruct.InHouse, pResStatusStruct.Provisional, pResStatusStruct.ActiveOut, pResStatusStruct.Confirmed, pResStatusStruct.CheckedOut) + pFilterSQL;

			// Both callers in this class pass a non-empty sort column, so for them the ORDER BY is
			// always appended, last of all.
			if (pOrderBy != "")
				mWhereString += " ORDER BY " + pOrderBy;

			// The SQL and its parameters go to the helper in one call. Rows are handled in the
			// order the query returns them, which is sorted by status ID.
			foreach (DataRow lclDataRow in HelperClass.GetDataSetTable(HelperClass.GetDataSet2(mWhereString, lclParamList)).Rows)
			{
				// Columns are read by position, so each read here must follow the SELECT order
				// built in whereString: reservation, product, group, other account, agent, tour
				// operator, created, arrival, depart, then the contact and money columns. Adding
				// or moving a column in the query means moving the matching read here.
				int mFieldPosition = 0;
				mReservationID = SBase.Utils.SQLObjectGetId(lclDataRow[mFieldPosition++]);
				mProductID = SBase.Utils.SQLObjectGetId(lclDataRow[mFieldPosition++]);
				// Only the group name is trimmed. The account and tour operator values below are
				// used as they come back.
				mConfOrGroupName = SBase.Utils.SQLObjectGetString(lclDataRow[mFieldPosition++]).Trim();
				// The account and tour operator IDs are read as strings. When the cells are added,
				// an empty string is replaced by a placeholder.
				mOther = SBase.Utils.SQLObjectGetString(lclDataRow[mFieldPosition++]);
				var mAgent = SBase.Utils.SQLObjectGetString(lclDataRow[mFieldPosition++]);
				mIntTourOp = SBase.Utils.SQLObjectGetString(lclDataRow[mFieldPosition++]);
				// Each of these dates is shown as a date, and arrival and departure also feed the
				// night counts, which use only their date parts.
				mCreatedDate = SBase.Utils.SQLObjectGetDateTime(lclDataRow[mFieldPosition++]);
				mArrival = SBase.Utils.SQLObjectGetDateTime(lclDataRow[mFieldPosition++]);
				mDepart = SBase.Utils.SQLObjectGetDateTime(lclDataRow[mFieldPosition++]);
				// Data rows pass false as the third argument. The totals row after the loop passes
				// true, plus two extra zeros.
				var row = mBuilder.NewRow(-1, NoEntityType, false, false, "", "");
				// Room Code, Room Description and Room Type come from three separate SdhProducts
				// lookups on the product ID, not from the query.
				row.Cells.Add(mBuilder.NewCell(SdhProducts.GetProductName(mProductID), -1, NoEntityType, false, false, "", "", 0, ReportBuilder.HorizontalAlignment.Left));
				row.Cells.Add(mBuilder.NewCell(SdhProducts.GetProductDescription(mProductID), -1, NoEntityType, false, false, "", "", 0, ReportBuilder.HorizontalAlignment.Left));
				row.Cells.Add(mBuilder.NewCell(SdhProducts.GetProductTypeName(mProductID), -1, NoEntityType, false, false, "", "", 0, ReportBuilder.HorizontalAlignment.Left));
				row.Cells.Add(mBuilder.NewCell(mConfOrGroupName, -1, NoEntityType, false, false, "", "", 0, ReportBuilder.HorizontalAlignment.Left));



				// Booked by shows the Other_AccountID value and Payment Resp shows the
				// Agent_AccountID value, each as <Guest> when empty. The tour operator falls back
				// to <Unspecified>.
				row.Cells.Add(mBuilder.NewCell(mOther == "" ? "<Guest>" : mOther, -1, NoEntityType, false, false, "", "", 0, ReportBuilder.HorizontalAlignment.Left));
				row.Cells.Add(mBuilder.NewCell(mAgent == "" ? "<Guest>" : mAgent, -1, NoEntityType, false, false, "", "", 0, ReportBuilder.HorizontalAlignment.Left));
				row.Cells.Add(mBuilder.NewCell(mIntTourOp == "" ? "<Unspecified>" : mIntTourOp, -1, NoEntityType, false, false, "", "", 0, ReportBuilder.HorizontalAlignment.Left));
				// The Folio column shows the reservation ID.
				row.Cells.Add(mBuilder.NewCell(mReservationID.ToString(), -1, NoEntityType, false, false, "", "", 0, ReportBuilder.HorizontalAlignment.Left));

				// In a custom format the / stands for the current culture's date separator, so the
				// text shown can vary with machine settings.
				row.Cells.Add(mBuilder.NewCell(mCreatedDate.ToString("dd/MM/yyyy"), -1, NoEntityType, false, false, "", "", 0, ReportBuilder.HorizontalAlignment.Left));
				row.Cells.Add(mBuilder.NewCell(mArrival.ToString("dd/MM/yyyy"), -1, NoEntityType, false, false, "", "", 0, ReportBuilder.HorizontalAlignment.Left));
				row.Cells.Add(mBuilder.NewCell(mDepart.ToString("dd/MM/yyyy"), -1, NoEntityType, false, false, "", "", 0, ReportBuilder.HorizontalAlignment.Left));

				// Position 9 is the guest's last name and first name, joined by a space, taken
				// from the contact given by ContactID.
				row.Cells.Add(mBuilder.NewCell(SBase.Utils.SQLObjectGetString(lclDataRow[mFieldPosition++]), -1, NoEntityType, false, false, "", "", 0, ReportBuilder.HorizontalAlignment.Left));

				// Positions 10 to 12 take the work phone, cell and email from the reservation's
				// own contact when there is no other account, and from the Account_ContactID
				// contact when there is. Position 13, Guest Email, always uses ContactID.
				row.Cells.Add(mBuilder.NewCell(SBase.Utils.SQLObjectGetString(lclDataRow[mFieldPosition++]), -1, NoEntityType, false, false, "", "", 0, ReportBuilder.HorizontalAlignment.Left));
				row.Cells.Add(mBuilder.NewCell(SBase.Utils.SQLObjectGetString(lclDataRow[mFieldPosition++]), -1, NoEntityType, false, false, "", "", 0, ReportBuilder.HorizontalAlignment.Left));
				row.Cells.Add(mBuilder.NewCell(SBase.Utils.SQLObjectGetString(lclDataRow[mFieldPosition++]), -1, NoEntityType, false, false, "", "", 0, ReportBuilder.HorizontalAlignment.Left));
				row.Cells.Add(mBuilder.NewCell(SBase.Utils.SQLObjectGetString(lclDataRow[mFieldPosition++]), -1, NoEntityType, false, false, "", "", 0, ReportBuilder.HorizontalAlignment.Left));

				// Convert.ToInt16 throws on DBNull. The child column is a sum of three columns, so
				// a null in any of them makes the whole sum null.
				mTotalAdult += (mAdults = Convert.ToInt16(lclDataRow[mFieldPosition++]));
				mTotalChildren += (mChildren = Convert.ToInt16(lclDataRow[mFieldPosition++]));
				// Position 16, IsConference, decides further down whether night counts are shown
				// and added to the totals.
				var mConference1 = Convert.ToBoolean(lclDataRow[mFieldPosition++]);

				row.Cells.Add(mBuilder.NewCell(mAdults.ToString(), -1, NoEntityType, false, false, "", "", 0, ReportBuilder.HorizontalAlignment.Left));
				row.Cells.Add(mBuilder.NewCell(mChildren.ToString(), -1, NoEntityType, false, false, "", "", 0, ReportBuilder.HorizontalAlignment.Left));
				// Position 17 is the rate name. The subquery leaves it null when the reservation
				// has no RateNameID.
				row.Cells.Add(mBuilder.NewCell(SBase.Utils.SQLObjectGetString(lclDataRow[mFieldPosition++]).Trim(), -1, NoEntityType, false, false, "", "", 0, ReportBuilder.HorizontalAlignment.Left));

				// Positions 18 to 27 follow the SELECT order: package, accommodation, conference,
				// other charges, payments, expenses, refunds, the LevyID sum, the sum of Levy-type
				// expenses, and extras. By position, mLevy takes the LevyID sum and mCommissions
				// takes the Levy-type expense sum.
				mPackage = SBase.Utils.SQLObjectGetDecimal(lclDataRow[mFieldPosition++]);
				mAccommodation = SBase.Utils.SQLObjectGetDecimal(lclDataRow[mFieldPosition++]);
				mConference = SBase.Utils.SQLObjectGetDecimal(lclDataRow[mFieldPosition++]);
				mCharges = SBase.Utils.SQLObjectGetDecimal(lclDataRow[mFieldPosition++]);
				mPayments = SBase.Utils.SQLObjectGetDecimal(lclDataRow[mFieldPosition++]);
				mExpense = SBase.Utils.SQLObjectGetDecimal(lclDataRow[mFieldPosition++]);
				mRefunds = SBase.Utils.SQLObjectGetDecimal(lclDataRow[mFieldPosition++]);
				mLevy = SBase.Utils.SQLObjectGetDecimal(lclDataRow[mFieldPosition++]);
				mCommissions = SBase.Utils.SQLObjectGetDecimal(lclDataRow[mFieldPosition++]);
				// Extras are read last but shown third among the money cells, so the read order
				// and the display order differ here.
				mExtras = SBase.Utils.SQLObjectGetDecimal(lclDataRow[mFieldPosition++]);

				// Every row, conference or not, adds to these per-call money totals.
				mTotalPackage += mPackage;
				mTotalCommissions += mCommissions;

				mTotalAccom += mAccommodation;
				mTotalPackageExtras += mExtras;
				mTotalConf += mConference;
				mTotalCharges += mCharges;
				mTotalPayments += mPayments;
				mTotalExpense += mExpense;
				mTotalRefunds += mRefunds;
				mTotalLevy += mLevy;

				// Each amount is shown with the venue's currency symbol in front of a grouped
				// number with two decimals. For example, 1234.5 with the symbol R gives "R
				// 1,234.50". The group and decimal separators follow the current culture.
				row.Cells.Add(mBuilder.NewCell(mPackage.ToString(SdlCache.ActiveVenue.CurrencySymbol + " #,##0.00"), -1, NoEntityType, false, false, "", "", 0, ReportBuilder.HorizontalAlignment.Right));
				row.Cells.Add(mBuilder.NewCell(mAccommodation.ToString(SdlCache.ActiveVenue.CurrencySymbol + " #,##0.00"), -1, NoEntityType, false, false, "", "", 0, ReportBuilder.HorizontalAlignment.Right));
				row.Cells.Add(mBuilder.NewCell(mExtras.ToString(SdlCache.ActiveVenue.CurrencySymbol + " #,##0.00"), -1, NoEntityType, false, false, "", "", 0, ReportBuilder.HorizontalAlignment.Right));
				row.Cells.Add(mBuilder.NewCell(mConference.ToString(SdlCache.ActiveVenue.CurrencySymbol + " #,##0.00"), -1, NoEntityType, false, false, "", "", 0, ReportBuilder.HorizontalAlignment.Right));
				row.Cells.Add(mBuilder.NewCell(mCharges.ToString(SdlCache.ActiveVenue.CurrencySymbol + " #,##0.00"), -1, NoEntityType, false, false, "", "", 0, ReportBuilder.HorizontalAlignment.Right));
				// From here the cell order follows the headers: levy comes before payments, then
				// expenses, refunds and commissions.
				row.Cells.Add(mBuilder.NewCell(mLevy.ToString(SdlCache.ActiveVenue.CurrencySymbol + " #,##0.00"), -1, NoEntityType, false, false, "", "", 0, ReportBuilder.HorizontalAlignment.Right));
				row.Cells.Add(mBuilder.NewCell(mPayments.ToString(SdlCache.ActiveVenue.CurrencySymbol + " #,##0.00"), -1, NoEntityType, false, false, "", "", 0, ReportBuilder.HorizontalAlignment.Right));
				row.Cells.Add(mBuilder.NewCell(mExpense.ToString(SdlCache.ActiveVenue.CurrencySymbol + " #,##0.00"), -1, NoEntityType, false, false, "", "", 0, ReportBuilder.HorizontalAlignment.Right));
				row.Cells.Add(mBuilder.NewCell(mRefunds.ToString(SdlCache.ActiveVenue.CurrencySymbol + " #,##0.00"), -1, NoEntityType, false, false, "", "", 0, ReportBuilder.HorizontalAlignment.Right));
				row.Cells.Add(mBuilder.NewCell(mCommissions.ToString(SdlCache.ActiveVenue.CurrencySymbol + " #,##0.00"), -1, NoEntityType, false, false, "", "", 0, ReportBuilder.HorizontalAlignment.Right));

				// The row Total adds payments, refunds and the other amounts, but not the package
				// column. Nett Revenue drops payments and refunds. For example, accom 1000, levy
				// 50 and payments -800 give Total 250 and Nett 1050, assuming payments are stored
				// with their own sign.
				row.Cells.Add(mBuilder.NewCell((mExtras + mAccommodation + mConference + mCharges + mPayments + mLevy + mRefunds + mExpense + mCommissions).ToString(SdlCache.ActiveVenue.CurrencySymbol + " #,##0.00"), -1, NoEntityType, false, false, "", "", 0, ReportBuilder.HorizontalAlignment.Right));

				row.Cells.Add(mBuilder.NewCell((mExtras + mAccommodation + mConference + mCharges + mCommissions + mLevy + mExpense).ToString(SdlCache.ActiveVenue.CurrencySymbol + " #,##0.00"), -1, NoEntityType, false, false, "", "", 0, ReportBuilder.HorizontalAlignment.Right));

				// Conference reservations get blank night cells but still take part in the money
				// totals. Only non-conference rows add to the bed and room night totals.
				if (mConference1 == false)
				{
					// bed nights calculated for conferencing sales have no relation to the number of bed nights at the facility, so they are not taken into account
					mRoomNights = (int)(mDepart.Date - mArrival.Date).TotalDays;
					// The per-row "room nights" value is nights multiplied by people. For example,
					// a 3-night stay for 2 adults and 1 child gives 3 × 3 = 9.
					mRoomNights *= mAdults + mChildren;
					row.Cells.Add(mBuilder.NewCell(mRoomNights.ToString(), -1, NoEntityType, false, false, "", "", 0, ReportBuilder.HorizontalAlignment.Center));
					// The per-row "bed nights" value is the plain night count, 3 in that same
					// example. This is the reverse of the totals below, where bed nights are
					// nights × people and room nights are nights.
					mBedNights = (int)(mDepart.Date - mArrival.Date).TotalDays;
					row.Cells.Add(mBuilder.NewCell(mBedNights.ToString(), -1, NoEntityType, false, false, "", "", 0, ReportBuilder.HorizontalAlignment.Center));
					// Totals use date-only differences, so time of day has no effect. A same-day
					// departure adds 0.
					mTotalBedNights += (decimal)((mAdults + mChildren) * (mDepart.Date - mArrival.Date).TotalDays);
					mTotalRoomNights += (decimal)((mDepart.Date - mArrival.Date).TotalDays);
				}
				else
				{
					// The two blank cells hold the night columns' places, so Username still lands
					// in its own column.
					row.Cells.Add(mBuilder.NewCell("", -1, NoEntityType, false, false, "", "", 0, ReportBuilder.HorizontalAlignment.Left));
					row.Cells.Add(mBuilder.NewCell("", -1, NoEntityType, false, false, "", "", 0, ReportBuilder.HorizontalAlignment.Left));
				}

				// Position 28 is the username of the user linked to the reservation.
				row.Cells.Add(mBuilder.NewCell(SBase.Utils.SQLObjectGetString(lclDataRow[mFieldPosition++]).Trim(), -1, NoEntityType, false, false, "", "", 0, ReportBuilder.HorizontalAlignment.Left));
				// This skips the Voucher column, which the query always selects after Username.
				// The optional fields that follow are read only if the query returns them in this
				// exact order.
				mFieldPosition++;

				// With every option flag off, the row ends after Username with 34 cells, matching
				// the headers.
				if (pResStatusStruct.Nationality)
				{
					row.Cells.Add(mBuilder.NewCell(SBase.Utils.SQLObjectGetString(lclDataRow[mFieldPosition++]).Trim(), -1, NoEntityType, false, false, "", "", 0, ReportBuilder.HorizontalAlignment.Left));
				}

				if (pResStatusStruct.BusSource)
				{
					row.Cells.Add(mBuilder.NewCell(SBase.Utils.SQLObjectGetString(lclDataRow[mFieldPosition++]).Trim(), -1, NoEntityType, false, false, "", "", 0, ReportBuilder.HorizontalAlignment.Left));
				}

				if (pResStatusStruct.Province)
				{
					row.Cells.Add(mBuilder.NewCell(SBase.Utils.SQLObjectGetString(lclDataRow[mFieldPosition++]).Trim(), -1, NoEntityType, false, false, "", "", 0, ReportBuilder.HorizontalAlignment.Left));
				}

				// CarReg is the only option that uses two columns and still adds a single cell.
				if (pResStatusStruct.CarReg)
				{
					var communication = SBase.Utils.SQLObjectGetString(lclDataRow[mFieldPosition++]).Trim();
					// Only a null object is tested here; a DBNull value is not null, so a missing
					// second value still adds a comma separator. The second column is read without
					// moving the position, and the increment below moves past it.
					communication += lclDataRow[mFieldPosition] is null ? "" : ", " + SBase.Utils.SQLObjectGetString(lclDataRow[mFieldPosition]).Trim();
					row.Cells.Add(mBuilder.NewCell(communication, -1, NoEntityType, false, false, "", "", 0, ReportBuilder.HorizontalAlignment.Left));
					mFieldPosition++;
				}

				if (pResStatusStruct.BookedBy)
				{
					// Guest is shown only when SQLObjectGetString returns null. Otherwise the
					// trimmed text is shown, even when it is empty. The same column is converted
					// twice.
					row.Cells.Add(mBuilder.NewCell(SBase.Utils.SQLObjectGetString(lclDataRow[mFieldPosition]) is null ? "Guest" : SBase.Utils.SQLObjectGetString(lclDataRow[mFieldPosition]).Trim(), -1, NoEntityType, false, false, "", "", 0, ReportBuilder.HorizontalAlignment.Left));
					mFieldPosition++;
				}

				if (pResStatusStruct.PayResp)
				{
					// This is handled the same way as BookedBy, on the next column.
					row.Cells.Add(mBuilder.NewCell(SBase.Utils.SQLObjectGetString(lclDataRow[mFieldPosition]) is null ? "Guest" : SBase.Utils.SQLObjectGetString(lclDataRow[mFieldPosition]).Trim(), -1, NoEntityType, false, false, "", "", 0, ReportBuilder.HorizontalAlignment.Left));
					mFieldPosition++;
				}

				// ResText1 through Etd each read the next column in turn and trim it.
				if (pResStatusStruct.ResText1)
				{
					row.Cells.Add(mBuilder.NewCell(SBase.Utils.SQLObjectGetString(lclDataRow[mFieldPosition++]).Trim(), -1, NoEntityType, false, false, "", "", 0, ReportBuilder.HorizontalAlignment.Left));
				}

				if (pResStatusStruct.ResText2)
				{
					row.Cells.Add(mBuilder.NewCell(SBase.Utils.SQLObjectGetString(lclDataRow[mFieldPosition++]).Trim(), -1, NoEntityType, false, false, "", "", 0, ReportBuilder.HorizontalAlignment.Left));
				}

				if (pResStatusStruct.ResType)
				{
					row.Cells.Add(mBuilder.NewCell(SBase.Utils.SQLObjectGetString(lclDataRow[mFieldPosition++]).Trim(), -1, NoEntityType, false, false, "", "", 0, ReportBuilder.HorizontalAlignment.Left));
				}

				if (pResStatusStruct.ResStatus)
				{
					row.Cells.Add(mBuilder.NewCell(SBase.Utils.SQLObjectGetString(lclDataRow[mFieldPosition++]).Trim(), -1, NoEntityType, false, false, "", "", 0, ReportBuilder.HorizontalAlignment.Left));
				}

				if (pResStatusStruct.Remarks)
				{
					row.Cells.Add(mBuilder.NewCell(SBase.Utils.SQLObjectGetString(lclDataRow[mFieldPosition++]).Trim(), -1, NoEntityType, false, false, "", "", 0, ReportBuilder.HorizontalAlignment.Left));
				}

				if (pResStatusStruct.Discount)
				{
					row.Cells.Add(mBuilder.NewCell(SBase.Utils.SQLObjectGetString(lclDataRow[mFieldPosition++]).Trim(), -1, NoEntityType, false, false, "", "", 0, ReportBuilder.HorizontalAlignment.Left));
				}

				if (pResStatusStruct.Eta)
				{
					row.Cells.Add(mBuilder.NewCell(SBase.Utils.SQLObjectGetString(lclDataRow[mFieldPosition++]).Trim(), -1, NoEntityType, false, false, "", "", 0, ReportBuilder.HorizontalAlignment.Left));
				}

				if (pResStatusStruct.Etd)
				{
					row.Cells.Add(mBuilder.NewCell(SBase.Utils.SQLObjectGetString(lclDataRow[mFieldPosition++]).Trim(), -1, NoEntityType, false, false, "", "", 0, ReportBuilder.HorizontalAlignment.Left));
				}

				mList.Add(row);
			}

			// The totals row is added before its cells are filled. It still appears last, because
			// every data row has already been added. One totals row is added even when the query
			// returns no rows.
			var totalsRow = mBuilder.NewRow(-1, NoEntityType, true, false, "", "", 0, 0);
			mList.Add(totalsRow);

			// The this.-qualified fields add across calls. The same-named locals hold only this
			// call's totals, and only those locals are printed.
			this.mTotalPackage += mTotalPackage;
			this.mTotalAccom += mTotalAccom;
			this.mTotalPackageExtras += mTotalPackageExtras;
			this.mTotalConf += mTotalConf;
			this.mTotalCharges += mTotalCharges;
			this.mTotalPayments += mTotalPayments;
			// mTotalExpenses, mTotalRefund, mTotalLevies, mTotalBeds, mTotalRooms and mTotalAdults
			// have no local of the same name, so these lines reach the fields without this.
			mTotalExpenses += mTotalExpense;
			mTotalRefund += mTotalRefunds;
			mTotalLevies += mTotalLevy;
			this.mTotalCommissions += mTotalCommissions;
			mTotalBeds += mTotalBedNights;
			mTotalRooms += mTotalRoomNights;
			mTotalAdults += mTotalAdult;
			this.mTotalChildren += mTotalChildren;

			// Sixteen cells up to and including "Total" fill the text columns, so the adult and
			// child totals land under the Adult and Child columns. Changing the columns added in
			// ReservationByStatusReport means changing this padding too.
			totalsRow.Cells.Add(mBuilder.NewCell("", -1, NoEntityType, false, false, "", "", 0, ReportBuilder.HorizontalAlignment.Left));
			totalsRow.Cells.Add(mBuilder.NewCell("", -1, NoEntityType, false, false, "", "", 0, ReportBuilder.HorizontalAlignment.Left));
			totalsRow.Cells.Add(mBuilder.NewCell("", -1, NoEntityType, false, false, "", "", 0, ReportBuilder.HorizontalAlignment.Left));
			totalsRow.Cells.Add(mBuilder.NewCell("", -1, NoEntityType, false, false, "", "", 0, ReportBuilder.HorizontalAlignment.Left));
			totalsRow.Cells.Add(mBuilder.NewCell("", -1, NoEntityType, false, false, "", "", 0, ReportBuilder.HorizontalAlignment.Left));
			totalsRow.Cells.Add(mBuilder.NewCell("", -1, NoEntityType, false, false, "", "", 0, ReportBuilder.HorizontalAlignment.Left));
			totalsRow.Cells.Add(mBuilder.NewCell("", -1, NoEntityType, false, false, "", "", 0, ReportBuilder.HorizontalAlignment.Left));
			totalsRow.Cells.Add(mBuilder.NewCell("", -1, NoEntityType, false, false, "", "", 0, ReportBuilder.HorizontalAlignment.Left));
			totalsRow.Cells.Add(mBuilder.NewCell("", -1, NoEntityType, false, false, "", "", 0, ReportBuilder.HorizontalAlignment.Left));
			totalsRow.Cells.Add(mBuilder.NewCell("", -1, NoEntityType, false, false, "", "", 0, ReportBuilder.HorizontalAlignment.Left));
			totalsRow.Cells.Add(mBuilder.NewCell("", -1, NoEntityType, false, false, "", "", 0, ReportBuilder.HorizontalAlignment.Left));
			totalsRow.Cells.Add(mBuilder.NewCell("", -1, NoEntityType, false, false, "", "", 0, ReportBuilder.HorizontalAlignment.Left));
			totalsRow.Cells.Add(mBuilder.NewCell("", -1, NoEntityType, false, false, "", "", 0, ReportBuilder.HorizontalAlignment.Left));
			totalsRow.Cells.Add(mBuilder.NewCell("", -1, NoEntityType, false, false, "", "", 0, ReportBuilder.HorizontalAlignment.Left));
			totalsRow.Cells.Add(mBuilder.NewCell("", -1, NoEntityType, false, false, "", "", 0, ReportBuilder.HorizontalAlignment.Left));
			totalsRow.Cells.Add(mBuilder.NewCell("Total", -1, NoEntityType, false, false, "", "", 0, ReportBuilder.HorizontalAlignment.Left));
			// The adult and child totals are ints and print as plain whole numbers, for example
			// 14.
			totalsRow.Cells.Add(mBuilder.NewCell(mTotalAdult.ToString("0"), -1, NoEntityType, false, false, "", "", 0, ReportBuilder.HorizontalAlignment.Left));
			totalsRow.Cells.Add(mBuilder.NewCell(mTotalChildren.ToString("0"), -1, NoEntityType, false, false, "", "", 0, ReportBuilder.HorizontalAlignment.Left));
			totalsRow.Cells.Add(mBuilder.NewCell("", -1, NoEntityType, false, false, "", "", 0, ReportBuilder.HorizontalAlignment.Left));
			// The money totals follow the same order as the money cells in each row, from package
			// through commissions.
			totalsRow.Cells.Add(mBuilder.NewCell(mTotalPackage.ToString(SdlCache.ActiveVenue.CurrencySymbol + " #,##0.00"), -1, NoEntityType, false, false, "", "", 0, ReportBuilder.HorizontalAlignment.Right));
			totalsRow.Cells.Add(mBuilder.NewCell(mTotalAccom.ToString(SdlCache.ActiveVenue.CurrencySymbol + " #,##0.00"), -1, NoEntityType, false, false, "", "", 0, ReportBuilder.HorizontalAlignment.Right));
			totalsRow.Cells.Add(mBuilder.NewCell(mTotalPackageExtras.ToString(SdlCache.ActiveVenue.CurrencySymbol + " #,##0.00"), -1, NoEntityType, false, false, "", "", 0, ReportBuilder.HorizontalAlignment.Right));
			totalsRow.Cells.Add(mBuilder.NewCell(mTotalConf.ToString(SdlCache.ActiveVenue.CurrencySymbol + " #,##0.00"), -1, NoEntityType, false, false, "", "", 0, ReportBuilder.HorizontalAlignment.Right));
			totalsRow.Cells.Add(mBuilder.NewCell(mTotalCharges.ToString(SdlCache.ActiveVenue.CurrencySymbol + " #,##0.00"), -1, NoEntityType, false, false, "", "", 0, ReportBuilder.HorizontalAlignment.Right));
			totalsRow.Cells.Add(mBuilder.NewCell(mTotalLevy.ToString(SdlCache.ActiveVenue.CurrencySymbol + " #,##0.00"), -1, NoEntityType, false, false, "", "", 0, ReportBuilder.HorizontalAlignment.Right));
			totalsRow.Cells.Add(mBuilder.NewCell(mTotalPayments.ToString(SdlCache.ActiveVenue.CurrencySymbol + " #,##0.00"), -1, NoEntityType, false, false, "", "", 0, ReportBuilder.HorizontalAlignment.Right));
			totalsRow.Cells.Add(mBuilder.NewCell(mTotalExpense.ToString(SdlCache.ActiveVenue.CurrencySymbol + " #,##0.00"), -1, NoEntityType, false, false, "", "", 0, ReportBuilder.HorizontalAlignment.Right));
			totalsRow.Cells.Add(mBuilder.NewCell(mTotalRefunds.ToString(SdlCache.ActiveVenue.CurrencySymbol + " #,##0.00"), -1, NoEntityType, false, false, "", "", 0, ReportBuilder.HorizontalAlignment.Right));
			totalsRow.Cells.Add(mBuilder.NewCell(mTotalCommissions.ToString(SdlCache.ActiveVenue.CurrencySymbol + " #,##0.00"), -1, NoEntityType, false, false, "", "", 0, ReportBuilder.HorizontalAlignment.Right));
			// The totals row uses the same two formulas as each row, so these column totals equal
			// the sum of the row values.
			totalsRow.Cells.Add(mBuilder.NewCell((mTotalAccom + mTotalConf + mTotalCharges + mTotalLevy + mTotalPayments + mTotalRefunds + mTotalExpense + mTotalPackageExtras + mTotalCommissions).ToString(SdlCache.ActiveVenue.CurrencySymbol + " #,##0.00"), -1, NoEntityType, false, false, "", "", 0, ReportBuilder.HorizontalAlignment.Right));
			totalsRow.Cells.Add(mBuilder.NewCell((mTotalAccom + mTotalConf + mTotalCharges + mTotalLevy + mTotalCommissions + mTotalExpense + mTotalPackageExtras).ToString(SdlCache.ActiveVenue.CurrencySymbol + " #,##0.00"), -1, NoEntityType, false, false, "", "", 0, ReportBuilder.HorizontalAlignment.Right));
			// Night totals are decimals built from whole day counts, so they print with no
			// fraction. For example, one 3-night stay by 3 people gives 9 here and 3 in the next
			// cell.
			totalsRow.Cells.Add(mBuilder.NewCell(mTotalBedNights.ToString(), -1, NoEntityType, false, false, "", "", 0, ReportBuilder.HorizontalAlignment.Center));
			totalsRow.Cells.Add(mBuilder.NewCell(mTotalRoomNights.ToString(), -1, NoEntityType, false, false, "", "", 0, ReportBuilder.HorizontalAlignment.Center));
		}
		catch (Exception ex)
		{
			// The exception is wrapped, keeping the original as InnerException, so the original
			// stack trace is preserved.
			throw new Exception(ex.Message, ex);
		}

		// Reached only when the try block finishes. Otherwise the wrapped exception leaves the
		// method.
		return mList;
	}

	/// <summary>
	/// Returns the SELECT list, the FROM clause, the WHERE for the date mode and the fixed active
	/// and venue filters, ready for status filters that begin with AND. pVenueID is an int and is
	/// written straight into the text. The order of the SELECT list is the read order in
	/// printReservationListData.
	/// </summary>
	private string whereString(int pVenueID, string pOrderBy, DateTime pStartDate, DateTime pEndDate, int mReservationStatus, ResStatusStruct pResStatusStruct)
	{
		// Contact values come from TOP 1 subqueries on the table name that
		// SdlCache.GetSharedTableName returns, so each yields one value or null per reservation.
		// DISTINCT applies to the whole row, not just to ReservationID.
		var lResult = "SELECT DISTINCT(SdReservations.ReservationID),SdReservations.ProductID,SdReservations.GroupName,SdReservations.Other_AccountID,SdReservations.Agent_AccountID,SdReservations.IntTourOperatorID,SdReservations.DateCreated,SdReservations.DateArrival,SdReservations.DateDepart,(SELECT TOP 1 ( " + SdlCache.GetSharedTableName("SdContacts") + ".Lastname + ' ' + " + SdlCache.GetSharedTableName("SdContacts") + ".Firstname) FROM " + SdlCache.GetSharedTableName("SdContacts") + " (NOLOCK) WHERE " + SdlCache.GetSharedTableName("SdContacts") + ".ContactID = SdReservations.ContactID),(SELECT TOP 1 " + SdlCache.GetSharedTableName("SdContacts") + ".TelNumberWork FROM " + SdlCache.GetSharedTableName("SdContacts") + " (NOLOCK) WHERE ((" + SdlCache.GetSharedTableName("SdContacts") + ".ContactID = SdReservations.ContactID) AND (SdReservations.Other_AccountID IS NULL)) OR ((" + SdlCache.GetSharedTableName("SdContacts") + ".ContactID = SdReservations.Account_ContactID) AND (SdReservations.Other_AccountID IS NOT NULL))),(SELECT TOP 1 " + SdlCache.GetSharedTableName("SdContacts") + ".TelNumberCell FROM " + SdlCache.GetSharedTableName("SdContacts") + " (NOLOCK) WHERE ((" + SdlCache.GetSharedTableName("SdContacts") + ".ContactID = SdReservations.ContactID) AND (SdReservations.Other_AccountID IS NULL)) OR ((" + SdlCache.GetSharedTableName("SdContacts") + ".ContactID = SdReservations.Account_ContactID) AND (SdReservations.Other_AccountID IS NOT NULL))),(SELECT TOP 1 " + SdlCache.GetSharedTableName("SdContacts") + ".EmailAddress FROM " + SdlCache.GetSharedTableName("SdContacts") + " (NOLOCK) WHERE ((" + SdlCache.GetSharedTableName("SdContacts") + ".ContactID = SdReservations.ContactID) AND (SdReservations.Other_AccountID IS NULL)) OR ((" + SdlCache.GetSharedTableName("SdContacts") + ".ContactID = SdReservations.Account_ContactID) AND (SdReservations.Other_AccountID IS NOT NULL))),(SELECT TOP 1 " + SdlCache.GetSharedTableName("SdContacts") + ".EmailAddress FROM " + SdlCache.GetSharedTableName("SdContacts") + " (NOLOCK) WHERE (" + SdlCache.GetSharedTableName("SdContacts") + ".ContactID = SdReservations.ContactID)),SdReservations.Adults,(SdReservations.Child1 + SdReservations.Child2 + SdReservations.Child3),SdReservations.IsConference,(SELECT SdlRateNames.Name FROM SdlRateNames (NOLOCK) WHERE SdlRateNames.RateNameID = SdReservations.RateNameID AND SdReservations.RateNameID IS NOT NULL)";
		// Each money subquery links a transaction to a reservation through Conf_ReservationID when
		// that is set, and through ReservationID otherwise. Cancelled transactions, those with
		// Cancel_TransactionID set, are left out.
		lResult += ",((SELECT SUM(SdTransactions.Amount)  FROM SdTransactions AS SdTransactions (NOLOCK) INNER JOIN SdlProducts (NOLOCK) ON SdTransactions.ProductID=SdlProducts.ProductID INNER JOIN SdlProductTypes (NOLOCK) ON SdlProducts.ProductTypeID=SdlProductTypes.ProductTypeID WHERE SdTransactions.VenueID = " + pVenueID + " AND SdTransactions.Package_RateNameID IS NOT NULL AND SdTransactions.Cancel_TransactionID IS NULL AND SdTransactions.ProductID IS NOT NULL AND ((SdTransactions.Conf_ReservationID IS NULL AND SdTransactions.ReservationID = SdReservations.ReservationID) OR (SdTransactions.Conf_ReservationID IS NOT NULL AND SdTransactions.Conf_ReservationID = SdReservations.ReservationID)) AND SdTransactions.VenueID = " + pVenueID + "))";
		// Accommodation counts room-rate transactions whether or not they carry a
		// Package_RateNameID, so a package room charge appears both here and in the package
		// column. For example, a package room charge of 800, a package breakfast of 100 and a bar
		// charge of 50 give package 900, accommodation 800, extras 100 and other charges 50.
		lResult += ",(SELECT SUM(SdTransactions.Amount)  FROM SdTransactions AS SdTransactions (NOLOCK) INNER JOIN SdlProducts (NOLOCK) ON SdTransactions.ProductID=SdlProducts.ProductID INNER JOIN SdlProductTypes (NOLOCK) ON SdlProducts.ProductTypeID=SdlProductTypes.ProductTypeID WHERE SdTransactions.VenueID = " + pVenueID + " AND SdTransactions.Cancel_TransactionID IS NULL AND SdTransactions.ProductID IS NOT NULL AND ((SdTransactions.Conf_ReservationID IS NULL AND SdTransactions.ReservationID = SdReservations.ReservationID) OR (SdTransactions.Conf_ReservationID IS NOT NULL AND SdTransactions.Conf_ReservationID = SdReservations.ReservationID)) AND SdTransactions.VenueID = " + pVenueID;
		// The enum is cast to int so that its number is written into the SQL.
		lResult += " AND SdlProductTypes.ProductTypeType=" + (int)SdlProductTypes.ProductTypeTypeEnum.RoomRate + ")";
		// Conference is handled like accommodation: it counts every conference-type product
		// transaction, in a package or not.
		lResult += ",(SELECT SUM(SdTransactions.Amount)  FROM SdTransactions AS SdTransactions (NOLOCK) INNER JOIN SdlProducts (NOLOCK) ON SdTransactions.ProductID=SdlProducts.ProductID INNER JOIN SdlProductTypes (NOLOCK) ON SdlProducts.ProductTypeID=SdlProductTypes.ProductTypeID WHERE SdTransactions.VenueID = " + pVenueID + " AND SdTransactions.Cancel_TransactionID IS NULL AND SdTransactions.ProductID IS NOT NULL AND ((SdTransactions.Conf_ReservationID IS NULL AND SdTransactions.ReservationID = SdReservations.ReservationID) OR (SdTransactions.Conf_ReservationID IS NOT NULL AND SdTransactions.Conf_ReservationID = SdReservations.ReservationID)) AND SdTransactions.VenueID = " + pVenueID;
		lResult += " AND SdlProductTypes.ProductTypeType=" + (int)SdlProductTypes.ProductTypeTypeEnum.Conference + ")";
		// Other charges take only non-package transactions whose types are neither room rate nor
		// conference. Package transactions of those types go to the last money column instead.
		lResult += ",(SELECT SUM(SdTransactions.Amount)  FROM SdTransactions AS SdTransactions (NOLOCK) INNER JOIN SdlProducts (NOLOCK) ON SdTransactions.ProductID=SdlProducts.ProductID INNER JOIN SdlProductTypes (NOLOCK) ON SdlProducts.ProductTypeID=SdlProductTypes.ProductTypeID WHERE SdTransactions.VenueID = " + pVenueID + " AND SdTransactions.Package_RateNameID IS NULL AND SdTransactions.Cancel_TransactionID IS NULL AND SdTransactions.ProductID IS NOT NULL AND ((SdTransactions.Conf_ReservationID IS NULL AND SdTransactions.ReservationID = SdReservations.ReservationID) OR (SdTransactions.Conf_ReservationID IS NOT NULL AND SdTransactions.Conf_ReservationID = SdReservations.ReservationID)) AND SdTransactions.VenueID = " + pVenueID;
		lResult += " AND (SdlProductTypes.ProductTypeType<>" + (int)SdlProductTypes.ProductTypeTypeEnum.RoomRate + " AND SdlProductTypes.ProductTypeType<>" + (int)SdlProductTypes.ProductTypeTypeEnum.Conference + "))";
		// Payments are wrapped in isnull(...,0) so that adding the debtor allocation does not make
		// the total null. The other SUM columns can be null, and the reader has to treat a null as
		// zero.
		lResult += ",(SELECT isnull(SUM(SdTransactions.Amount), 0)  FROM SdTransactions AS SdTransactions (NOLOCK) WHERE SdTransactions.VenueID = " + pVenueID + " AND SdTransactions.Cancel_TransactionID IS NULL AND SdTransactions.PaymentTypeID IS NOT NULL AND ((SdTransactions.Conf_ReservationID IS NULL AND SdTransactions.ReservationID = SdReservations.ReservationID) OR (SdTransactions.Conf_ReservationID IS NOT NULL AND SdTransactions.Conf_ReservationID = SdReservations.ReservationID)) AND SdTransactions.VenueID = " + pVenueID;
		// This bracket closes the payment subquery before the debtor allocation is added to it.
		lResult += ")";
		// The debtor allocation SQL comes from SdhDebtor and is added to the payment sum within
		// the same column. Only the parameter names are passed to it, so @DateArrival and
		// @DateDepart must be defined whenever this query runs.
		lResult += " + (" + SdhDebtor.GetDebtorAlloctionSQL(false, "@DateArrival", "@DateDepart", "SdReservations.ReservationID") + ")";
		// Plain expenses leave out the levy, deposit and adjustment types. Those types are
		// reported in the separate refund and levy columns below, so nothing is counted twice.
		lResult += ",(SELECT SUM(SdTransactions.Amount)  FROM SdTransactions AS SdTransactions (NOLOCK) WHERE SdTransactions.VenueID = " + pVenueID + " AND SdTransactions.Cancel_TransactionID IS NULL AND SdTransactions.ExpenseTypeID IS NOT NULL AND SdTransactions.ExpenseTypeID <> " + (int)SdlExpenseType.ExpenseTypeEnum.Levy + " AND SdTransactions.ExpenseTypeID <>" + (int)SdlExpenseType.ExpenseTypeEnum.Deposit + " AND SdTransactions.ExpenseTypeID <>" + (int)SdlExpenseType.ExpenseTypeEnum.PaymentAdjustment + " AND SdTransactions.ExpenseTypeID <>" + (int)SdlExpenseType.ExpenseTypeEnum.DepositAdjustment + " AND SdTransactions.ExpenseTypeID <>" + (int)SdlExpenseType.ExpenseTypeEnum.OutstandingAllocationAdjustment + " AND ((SdTransactions.Conf_ReservationID IS NULL AND SdTransactions.ReservationID = SdReservations.ReservationID) OR (SdTransactions.Conf_ReservationID IS NOT NULL AND SdTransactions.Conf_ReservationID = SdReservations.ReservationID)) AND SdTransactions.VenueID = " + pVenueID;
		lResult += ")";
		// Refunds are the deposit and adjustment expense types that the previous column leaves
		// out.
		lResult += ",(SELECT SUM(SdTransactions.Amount)  FROM SdTransactions AS SdTransactions (NOLOCK) WHERE SdTransactions.VenueID = " + pVenueID + " AND SdTransactions.Cancel_TransactionID IS NULL AND SdTransactions.ExpenseTypeID IS NOT NULL AND (SdTransactions.ExpenseTypeID = " + (int)SdlExpenseType.ExpenseTypeEnum.Deposit + " OR SdTransactions.ExpenseTypeID = " + (int)SdlExpenseType.ExpenseTypeEnum.PaymentAdjustment + " OR SdTransactions.ExpenseTypeID = " + (int)SdlExpenseType.ExpenseTypeEnum.DepositAdjustment + " OR SdTransactions.ExpenseTypeID = " + (int)SdlExpenseType.ExpenseTypeEnum.OutstandingAllocationAdjustment + ") AND ((SdTransactions.Conf_ReservationID IS NULL AND SdTransactions.ReservationID = SdReservations.ReservationID) OR (SdTransactions.Conf_ReservationID IS NOT NULL AND SdTransactions.Conf_ReservationID = SdReservations.ReservationID)) AND SdTransactions.VenueID = " + pVenueID;
		lResult += ")";
		// This column sums the transactions that have a LevyID, whatever their expense type.
		lResult += ",(SELECT SUM(SdTransactions.Amount)  FROM SdTransactions AS SdTransactions (NOLOCK) WHERE SdTransactions.VenueID = " + pVenueID + " AND SdTransactions.Cancel_TransactionID IS NULL AND SdTransactions.LevyID IS NOT NULL AND ((SdTransactions.Conf_ReservationID IS NULL AND SdTransactions.ReservationID = SdReservations.ReservationID) OR (SdTransactions.Conf_ReservationID IS NOT NULL AND SdTransactions.Conf_ReservationID = SdReservations.ReservationID)) AND SdTransactions.VenueID = " + pVenueID;
		lResult += ")";
		// This column sums the expense transactions of the Levy type.
		lResult += ",(SELECT SUM(SdTransactions.Amount)  FROM SdTransactions AS SdTransactions (NOLOCK) WHERE SdTransactions.VenueID = " + pVenueID + " AND SdTransactions.Cancel_TransactionID IS NULL AND SdTransactions.ExpenseTypeID IS NOT NULL AND SdTransactions.ExpenseTypeID = " + (int)SdlExpenseType.ExpenseTypeEnum.Levy + " AND ((SdTransactions.Conf_ReservationID IS NULL AND SdTransactions.ReservationID = SdReservations.ReservationID) OR (SdTransactions.Conf_ReservationID IS NOT NULL AND SdTransactions.Conf_ReservationID = SdReservations.ReservationID)) AND SdTransactions.VenueID = " + pVenueID;
		lResult += ")";
		// Extras are package transactions that are neither room rate nor conference. This keeps
		// them apart from the accommodation and conference columns.
		lResult += ",((SELECT SUM(SdTransactions.Amount)  FROM SdTransactions AS SdTransactions (NOLOCK) INNER JOIN SdlProducts (NOLOCK) ON SdTransactions.ProductID=SdlProducts.ProductID INNER JOIN SdlProductTypes (NOLOCK) ON SdlProducts.ProductTypeID=SdlProductTypes.ProductTypeID WHERE SdTransactions.VenueID = " + pVenueID + " AND SdTransactions.Package_RateNameID IS NOT NULL AND SdTransactions.Cancel_TransactionID IS NULL AND SdTransactions.ProductID IS NOT NULL AND ((SdTransactions.Conf_ReservationID IS NULL AND SdTransactions.ReservationID = SdReservations.ReservationID) OR (SdTransactions.Conf_ReservationID IS NOT NULL AND SdTransactions.Conf_ReservationID = SdReservations.ReservationID)) AND (SdlProductTypes.ProductTypeType<>" + (int)SdlProductTypes.ProductTypeTypeEnum.RoomRate + " AND SdlProductTypes.ProductTypeType<>" + (int)SdlProductTypes.ProductTypeTypeEnum.Conference + ") AND SdTransactions.VenueID = " + pVenueID + "))";
		// The username is looked up through the reservation's UserID.
		lResult += ",(SELECT Username FROM SdUsers (NOLOCK) WHERE SdUsers.UserID = SdReservations.UserID)";
		// Voucher is selected so that the column layout stays fixed. printReservationListData
		// steps over it.
		lResult += ",(SELECT SdReservations.Voucher)";

		// Ordering by a column other than ReservationID adds that column to the SELECT list,
		// because DISTINCT requires ORDER BY columns to be selected. The extra column comes after
		// Voucher, ahead of the optional fields.
		if (pOrderBy != "" && pOrderBy != "SdReservations.ReservationID")
			lResult += ", " + pOrderBy;

		// Every subquery above takes its reservation ID from the SdReservations row named in this
		// FROM clause.
		lResult += " FROM SdReservations (NOLOCK)";

		// If none of the four date modes is set, no WHERE is added, and the following " AND"
		// leaves the SQL invalid. Callers must set one mode.
		if (pResStatusStruct.Arrival)
		{
			// Both bounds are inclusive and compared against midnight dates. A DateArrival
			// later in the day on the end date is therefore left out.
			lResult += " WHERE SdReservations.DateArrival>=@DateArrival AND SdReservations.DateArrival<=@DateDepart";
		}
		else if (pResStatusStruct.ArrivalAndStayOver)
		{
			// A stay-over counts any reservation that overlaps the range. Departure is strictly
			// after the start, so a guest leaving on the start date is not included.
			lResult += " WHERE SdReservations.DateDepart>@DateArrival AND SdReservations.DateArrival<=@DateDepart";
		}
		else if (pResStatusStruct.Departure)
		{
			// Departure mode includes reservations that depart on either bound.
			lResult += " WHERE SdReservations.DateDepart>=@DateArrival AND SdReservations.DateDepart<=@DateDepart";
		}
		else if (pResStatusStruct.CaptureDate)
		{
			// Capture date is the only mode that covers the whole end day, by requiring
			// DateCreated to fall before midnight after the end date. With an end date of the
			// 10th, a reservation created at 15:00 on the 10th is included.
			lResult += " WHERE SdReservations.DateCreated>=@DateArrival AND SdReservations.DateCreated<DATEADD(day, 1, @DateDepart)";
		}

		// These filters apply in every date mode: active reservations only, no no-shows, no
		// temporary rows, and only the given venue. SQLBoolean turns each bool into the database's
		// literal.
		lResult += " AND SdReservations.IsActive=" + DatabaseHandlers.DatabaseHandler.SQLBoolean(true) + " AND SdReservations.NoShow=" + DatabaseHandlers.DatabaseHandler.SQLBoolean(false) + " AND SdReservations.TempStorage=" + DatabaseHandlers.DatabaseHandler.SQLBoolean(false) + " AND SdReservations.VenueID=" + pVenueID;

		return lResult;
	}

	/// <summary>
	/// Each status whose flag is false is excluded by ID. Status 5 is never excluded, and it is
	/// selected only when the caller passes 5 as the requested status.
	/// </summary>
	private string getStatusWhereString(int mReservationStatus, bool mTentative, bool mInHouse, bool mProvisional, bool mActiveOut, bool mConfirmed, bool mCheckedOut)
	{
		// Every clause begins with AND, so the result can follow the WHERE from whereString
		// directly. With all six flags set and any status other than 5, the result is empty.
		var res = "";

		// The flags map to status IDs: Provisional 0, Confirmed 1, InHouse 2, CheckedOut 3 and
		// ActiveOut 4. For example, with only Confirmed set, IDs 0, 2, 4 and 3 are excluded and
		// tentative bookings are dropped, which leaves non-tentative reservations with status 1.
		if (mProvisional == false)
		{
			res += " AND SdReservations.ReservationStatusID <> " + 0;
		}

		if (mTentative == false)
		{
			// Tentative is a separate flag, not a status ID. Clearing it drops tentative bookings
			// of every status.
			res += " AND (SdReservations.IsTentative = " + DatabaseHandlers.DatabaseHandler.SQLBoolean(false) + ")";
		}

		if (mConfirmed == false)
		{
			res += " AND SdReservations.ReservationStatusID <> " + 1;
		}

		if (mInHouse == false)
		{
			res += " AND SdReservations.ReservationStatusID <> " + 2;
		}

		if (mActiveOut == false)
		{
			res += " AND SdReservations.ReservationStatusID <> " + 4;
		}

		if (mCheckedOut == false)
		{
			res += " AND SdReservations.ReservationStatusID <> " + 3;
		}

		// For status 5 this repeats the equality that ResStatusReport has already added. Unset
		// flags still add their exclusions, which cannot remove status 5 rows, though the
		// tentative clause can.
		if (mReservationStatus == 5)
		{
			res += " AND SdReservations.ReservationStatusID = " + 5;
		}

		return res;
	}
}
