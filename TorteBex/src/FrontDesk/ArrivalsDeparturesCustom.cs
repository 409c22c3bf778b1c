/*
 * Builds a front-desk report of reservations whose arrival date, departure date, or both fall
 * within a chosen date range. ArrivalsDeparturesCustomReport creates the Report and adds up to two
 * sections with the same eleven columns. The arrivals section is filled by GetArrivalsCust and the
 * departures section by GetDepartCust. Each of those methods builds a SQL Server query as text,
 * binds the two dates as parameters and turns each returned DataRow into a Report.Row by column
 * position. Each then appends a totals row for adults and children. One ReportBuilder, held for
 * the object's lifetime, creates every section, column, row and cell.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data;
using SBase;
using DatabaseHandlers;

using BelraBex;

namespace TorteBex.FrontDesk
{
	public class ArrivalsDeparturesCustom
	{
		private SdhReservation mReservation;
		/// <summary>
		/// Shared factory for all report parts. It is created once in the constructor, so the
		/// public method and both row builders depend on it being set before they run.
		/// </summary>
		private ReportBuilder mBuilder;
		public ArrivalsDeparturesCustom()
		{
			mBuilder = new ReportBuilder();
		}
		/// <summary>
		/// Returns a report titled with the date range. An arrivals section is added only when
		/// pArrivals is true, and a departures section only when pDepartures is true. The arrivals
		/// section always comes first. With both flags false, the Report has description lines and
		/// no sections. pResStatus is passed through unchanged and narrows the rows by status in
		/// each row builder.
		/// </summary>
		public Report ArrivalsDeparturesCustomReport(System.DateTime pStartDate, System.DateTime pEndDate, bool pResStatus, bool pArrivals, bool pDepartures)
		{
			// Description text handed to the Report constructor together with the title and both
			// dates.
			List<string> tLines = new List<string>();
			tLines.Add("Arrivals And Departures()");
			tLines.Add("This report generates a list of all reservations where the arrival or departure date falls on or between the user specified time period.");
			tLines.Add("If the 'Check Reservation Statuses' check box is ticked, the report will only display in house arrivals and departures.");
			tLines.Add("User is given the option of displaying further additional columns.");
			Report tReport = new Report("Arrivals And Departures(Custom)", tLines, pStartDate, pEndDate);
			if (pArrivals)
			{
				Report.Section tSection = mBuilder.NewSection();
				// The two sections declare the same eleven columns in the same order. Each row
				// builder adds cells positionally in that order, so adding, removing or reordering
				// a column here means changing the cell order in GetArrivalsCust or GetDepartCust
				// to match.
				tSection.Columns.Add(mBuilder.NewColumn("Arrival", true, false, "", "", 0, 0, 0, ReportBuilder.HorizontalAlignment.LeftAlign));
				tSection.Columns.Add(mBuilder.NewColumn("Departure", true, false, "", "", 0, 0, 0, ReportBuilder.HorizontalAlignment.LeftAlign));
				tSection.Columns.Add(mBuilder.NewColumn("Product", true, false, "", "", 0, 0, 0, ReportBuilder.HorizontalAlignment.LeftAlign));
				tSection.Columns.Add(mBuilder.NewColumn("Guest", true, false, "", "", 0, 0, 0, ReportBuilder.HorizontalAlignment.LeftAlign));
				tSection.Columns.Add(mBuilder.NewColumn("Mobile", true, false, "", "", 0, 0, 0, ReportBuilder.HorizontalAlignment.LeftAlign));
				tSection.Columns.Add(mBuilder.NewColumn("Adults", true, false, "", "", 0, 0, 0, ReportBuilder.HorizontalAlignment.LeftAlign));
				tSection.Columns.Add(mBuilder.NewColumn("Children", true, false, "", "", 0, 0, 0, ReportBuilder.HorizontalAlignment.LeftAlign));
				tSection.Columns.Add(mBuilder.NewColumn("Group Name", true, false, "", "", 0, 0, 0, ReportBuilder.HorizontalAlignment.LeftAlign));
				tSection.Columns.Add(mBuilder.NewColumn("ReservationText4", true, false, "", "", 0, 0, 0, ReportBuilder.HorizontalAlignment.LeftAlign));
				tSection.Columns.Add(mBuilder.NewColumn("Remarks", true, false, "", "", 0, 0, 0, ReportBuilder.HorizontalAlignment.LeftAlign));
				tSection.Columns.Add(mBuilder.NewColumn("ReservationText1", true, false, "", "", 0, 0, 0, ReportBuilder.HorizontalAlignment.LeftAlign));
				// The returned list ends with a totals row, and it can be shorter than the full
				// result if a row fails to convert.
				tSection.Rows.AddRange(GetArrivalsCust(pStartDate, pEndDate, pResStatus, pArrivals, pDepartures));
				tReport.AddSection(tSection);
			}
			if (pDepartures)
			{
				// Same column layout as the arrivals section, so both tables line up when shown
				// one after the other.
				Report.Section tSection = mBuilder.NewSection();
				tSection.Columns.Add(mBuilder.NewColumn("Arrival", true, false, "", "", 0, 0, 0, ReportBuilder.HorizontalAlignment.LeftAlign));
				tSection.Columns.Add(mBuilder.NewColumn("Departure", true, false, "", "", 0, 0, 0, ReportBuilder.HorizontalAlignment.LeftAlign));
				tSection.Columns.Add(mBuilder.NewColumn("Product", true, false, "", "", 0, 0, 0, ReportBuilder.HorizontalAlignment.LeftAlign));
				tSection.Columns.Add(mBuilder.NewColumn("Guest", true, false, "", "", 0, 0, 0, ReportBuilder.HorizontalAlignment.LeftAlign));
				tSection.Columns.Add(mBuilder.NewColumn("Mobile", true, false, "", "", 0, 0, 0, ReportBuilder.HorizontalAlignment.LeftAlign));
				tSection.Columns.Add(mBuilder.NewColumn("Adults", true, false, "", "", 0, 0, 0, ReportBuilder.HorizontalAlignment.LeftAlign));
				tSection.Columns.Add(mBuilder.NewColumn("Children", true, false, "", "", 0, 0, 0, ReportBuilder.HorizontalAlignment.LeftAlign));
				tSection.Columns.Add(mBuilder.NewColumn("Group Name", true, false, "", "", 0, 0, 0, ReportBuilder.HorizontalAlignment.LeftAlign));
				tSection.Columns.Add(mBuilder.NewColumn("ReservationText4", true, false, "", "", 0, 0, 0, ReportBuilder.HorizontalAlignment.LeftAlign));
				tSection.Columns.Add(mBuilder.NewColumn("Remarks", true, false, "", "", 0, 0, 0, ReportBuilder.HorizontalAlignment.LeftAlign));
				tSection.Columns.Add(mBuilder.NewColumn("ReservationText1", true, false, "", "", 0, 0, 0, ReportBuilder.HorizontalAlignment.LeftAlign));
				// Filled from departure dates rather than arrival dates, so a reservation that
				// both arrives and departs within the range appears in both sections.
				tSection.Rows.AddRange(GetDepartCust(pStartDate, pEndDate, pResStatus, pArrivals, pDepartures));
				tReport.AddSection(tSection);
			}
			// The caller receives whatever sections were added, even if their row lists are empty
			// or partial after a logged error.
			return tReport;
		}
		/// <summary>
		/// Returns one row per reservation arriving between the start and end dates, inclusive, at
		/// the active venue. It runs a parameterised query, maps fixed result positions into eleven
		/// cells, sums adults and children, and appends a totals row. Any exception is logged and
		/// the rows built so far are returned. pArrivals and pDepartures have no effect on the
		/// query here.
		/// </summary>
		private List<Report.Row> GetArrivalsCust(System.DateTime pStartDate, System.DateTime pEndDate, bool pResStatus, bool pArrivals, bool pDepartures)
		{
			mReservation = new SdhReservation();
			List<Report.Row> tRetval = new List<Report.Row>();
			// Result columns are read later by index, so their order here matters. The indices
			// used are 3 and 4 (arrival and departure dates), 5 (adults), 6 to 8 (the three child
			// counts), 14 (GroupName), 18 (UserField3), 20 (remarks), 30 (contact first and last
			// name), 31 (cell number), 32 (product name) and 33 (market category name). Inserting
			// a column earlier in this list shifts every later index. For conference rooms
			// (IsConfRoom = 1), the remarks value is taken from the reservation that shares
			// Conf_ReservationID and has IsConference = 1. NOLOCK hints let these reads skip
			// shared locks, so uncommitted data can appear.
			string sql = "SELECT SdReservations.ReservationID,SdReservations.ProductID,SdReservations.ContactID,SdReservations.DateArrival,SdReservations.DateDepart," + "SdReservations.Adults,SdReservations.Child1,SdReservations.Child2,SdReservations.Child3," + "CASE WHEN Is24Hours=" + DatabaseHandler.SQLBoolean(true) + " THEN ETA ELSE SdReservations.StartTime END,CASE WHEN Is24Hours=" + DatabaseHandler.SQLBoolean(true) + " THEN ETD ELSE SdReservations.EndTime END,SdReservations.RateNameID,SdReservations.Other_AccountID,SdReservations.Agent_AccountID,SdReservations.GroupName,(SELECT TOP 1 " + SdlCache.GetSharedTableName("SlCountries") + ".Name FROM " + SdlCache.GetSharedTableName("SlCountries") + " (NOLOCK) WHERE " + SdlCache.GetSharedTableName("SlCountries") + ".CountryID = (SELECT " + SdlCache.GetSharedTableName("SdContacts") + ".CountryID FROM " + SdlCache.GetSharedTableName("SdContacts") + " (NOLOCK) WHERE " + SdlCache.GetSharedTableName("SdContacts") + ".ContactID = SdReservations.ContactID) )AS Country, SdReservations.UserField1," + "(SELECT T.Name FROM SdlReservationText3s T (NOLOCK) WHERE T.ReservationText3ID=SdReservations.ReservationText3ID)," + "SdReservations.UserField3," + "(Select TOP 1 Postings from SdlProducts (NOLOCK) where SdlProducts.ProductID = SdReservations.ProductID)," + "(case when IsConfRoom = 1 then" + "(select remarks from SdReservations R1 where R1.Conf_ReservationID = SdReservations.Conf_ReservationID and IsConference = 1) else Remarks end)," + "BalanceGuest AS gbalance,BalanceCompany AS cbalance," + "(SELECT TOP 1 (ISNULL(SdUsers.Firstname,'') + ' ' + ISNULL(SdUsers.Lastname,'')) FROM SdUsers (NOLOCK) WHERE SdUsers.UserID = SdReservations.Responsible_UserID) AS RespEmp," + "(SELECT TOP 1 SdlReservationStatuses.Description FROM SdlReservationStatuses WHERE SdlReservationStatuses.ReservationStatusID = SdReservations.ReservationStatusID AND SdReservations.ReservationStatusID IS NOT NULL ) AS ReservationStatus, " + "(SELECT TOP 1 Name FROM SdlMarketCategories WHERE SdlMarketCategories.MarketCategoryID = SdReservations.MarketCategoryID AND SdReservations.MarketCategoryID IS NOT NULL ) AS MarketCat," + "(SELECT TOP 1 reason.Description FROM SdlReservationReasons AS reason WHERE reason.ReservationReasonID=SdReservations.ReservationReasonID) AS ResReason," + "(SELECT TOP 1 " + SdlCache.GetSharedTableName("SdContacts") + ".EmailAddress FROM " + SdlCache.GetSharedTableName("SdContacts") + " WHERE " + SdlCache.GetSharedTableName("SdContacts") + ".ContactID = SdReservations.ContactID)" + ", (SELECT COUNT(*) FROM SxReservationContacts (NOLOCK) WHERE SxReservationContacts.ContactID=SdReservations.ContactID AND SxReservationContacts.ReservationID NOT IN (SELECT ReservationID FROM SdReservations R (NOLOCK) WHERE R.IsActive=" + DatabaseHandler.SQLBoolean(false) + " OR NoShow =" + DatabaseHandler.SQLBoolean(true) + ")), SdReservations.DateCreated, (SELECT TOP 1 " + SdlCache.GetSharedTableName("SdContacts") + ".Firstname + ' ' + " + SdlCache.GetSharedTableName("SdContacts") + ".Lastname FROM " + SdlCache.GetSharedTableName("SdContacts") + " WHERE " + SdlCache.GetSharedTableName("SdContacts") + ".ContactID = SdReservations.ContactID)," + "(SELECT " + SdlCache.GetSharedTableName("SdContacts") + ".TelNumberCell FROM " + SdlCache.GetSharedTableName("SdContacts") + " WHERE " + SdlCache.GetSharedTableName("SdContacts") + ".ContactID = SdReservations.ContactID), " + "(Select Name FROM SdlProducts (NOLOCK) WHERE SdlProducts.ProductID = SdReservations.ProductID), " + "(Select MC.Name FROM SdlMarketCategories MC WHERE SdReservations.MarketCategoryID = MC.MarketCategoryID) FROM SdReservations (NOLOCK) ";
			// The base filter keeps active reservations that are not no-shows and have a product.
			// They must belong to the venue currently in SdlCache.ActiveVenue, and their status
			// must not be 5. A reservation with a NULL ReservationStatusID fails the <> comparison
			// in SQL and is never listed.
			sql = sql + " LEFT OUTER JOIN SdlProducts (NOLOCK) ON SdReservations.ProductID = SdlProducts.ProductID WHERE " + " SdReservations.IsActive= " + DatabaseHandler.SQLBoolean(true) + " AND SdReservations.NoShow= " + DatabaseHandler.SQLBoolean(false) + " AND SdReservations.VenueID= " + SdlCache.ActiveVenue.VenueID + " AND SdReservations.ReservationStatusID<>" + 5 + " AND SdReservations.ProductID IS NOT NULL";
			//wheres for arrivals normal reservations
			sql = sql + " AND SdReservations.DateArrival>=@Date1" + " AND SdReservations.DateArrival<=@Date2" + " AND SdReservations.ReservationStatusID<>" + 5;
			// When the status box is ticked, arrivals are further limited to status IDs below 2.
			if (pResStatus)
			{
				sql = sql + " AND SdReservations.ReservationStatusID<" + 2;
			}
			// Every plain column selected above must be listed here for SQL Server to accept the
			// query. A column added to the SELECT therefore needs adding here too. Grouping on all
			// these columns also makes each output row distinct over them. Rows are ordered by
			// arrival date, then departure date.
			sql = sql + " Group by SdReservations.GroupName,SdReservations.DateArrival, SdReservations.DateDepart, SdReservations.ProductID, SdReservations.ContactID, SdReservations.ReservationID, SdReservations.Adults " + " , SdReservations.Child1, SdReservations.Child2, SdReservations.Child3, SdReservations.StartTime, SdReservations.ETA, SdReservations.Is24Hours, SdReservations.ETD, SdReservations.EndTime " + " , SdReservations.RateNameID, SdReservations.Other_AccountID,SdReservations.Agent_AccountID " + " , SdReservations.UserField1, SdReservations.ReservationText3ID, SdReservations.UserField3,SdReservations.Remarks,SdReservations.BalanceGuest,SdReservations.BalanceCompany,SdReservations.Responsible_UserID " + " , SdReservations.ReservationStatusID,SdReservations.MarketCategoryID,SdReservations.ReservationReasonID,SdReservations.DateCreated,SdReservations.Conf_ReservationID,SdReservations.IsConfRoom " + " Order By SdReservations.DateArrival ASC, SdReservations.DateDepart ASC";
			try
			{
				// The two dates go in as typed DateTime parameters, not as text, so the database
				// compares them without locale-dependent string parsing.
				List<Structs.DBParam> Params = new List<Structs.DBParam>();
				Report.Row tRow;
				Structs.DBParam pDB;
				pDB = new Structs.DBParam();
				pDB.Name = "@Date1";
				pDB.DBType = DbType.DateTime;
				// .Date drops the time of day. A start of 3 March 14:30 becomes 3 March 00:00, so
				// the range runs midnight to midnight, with both ends inclusive.
				pDB.Value = pStartDate.Date;
				Params.Add(pDB);
				pDB = new Structs.DBParam();
				pDB.Name = "@Date2";
				pDB.DBType = DbType.DateTime;
				pDB.Value = pEndDate.Date;
				Params.Add(pDB);
				// Running totals for the footer row. Each is an int added to from Int16
				// conversions of the adults and child columns.
				int tQty = 0;
				int tNoOfChild = 0;
				// GetDataSet2 runs the query with the parameters, and GetDataSetTable takes its
				// table. Each DataRow becomes one report row.
				foreach (DataRow tr in HelperClass.GetDataSetTable(HelperClass.GetDataSet2(sql, Params)).Rows)
				{
					tRow = mBuilder.NewRow(-1, BelraBex.Report.EntityTypeEnum.NotAssigned, false, false, "", "", 0, 0);
					// In the format "dd/MM/yyyy", the "/" is replaced by the current culture's
					// date separator, so the output can differ between machines.
					tRow.Cells.Add(mBuilder.NewCell((Utils.SQLObjectGetDateTime(tr[3]).ToString("dd/MM/yyyy")), -1, BelraBex.Report.EntityTypeEnum.NotAssigned, false, false, "", "", 0, ReportBuilder.HorizontalAlignment.LeftAlign));
					tRow.Cells.Add(mBuilder.NewCell((Utils.SQLObjectGetDateTime(tr[4])).ToString("dd/MM/yyyy"), -1, BelraBex.Report.EntityTypeEnum.NotAssigned, false, false, "", "", 0, ReportBuilder.HorizontalAlignment.LeftAlign));
					// The Product column shows the product name (index 32) rather than ProductID.
					// Guest and Mobile follow from indices 30 and 31.
					tRow.Cells.Add(mBuilder.NewCell((Utils.SQLObjectGetString(tr[32])), -1, BelraBex.Report.EntityTypeEnum.NotAssigned, false, false, "", "", 0, ReportBuilder.HorizontalAlignment.LeftAlign));
					tRow.Cells.Add(mBuilder.NewCell((Utils.SQLObjectGetString(tr[30])), -1, BelraBex.Report.EntityTypeEnum.NotAssigned, false, false, "", "", 0, ReportBuilder.HorizontalAlignment.LeftAlign));
					tRow.Cells.Add(mBuilder.NewCell((Utils.SQLObjectGetString(tr[31])), -1, BelraBex.Report.EntityTypeEnum.NotAssigned, false, false, "", "", 0, ReportBuilder.HorizontalAlignment.LeftAlign));
					// Convert.ToInt16 throws on DBNull. A reservation with a NULL adults or child
					// count therefore ends the loop through the catch block, and no totals row is
					// added.
					tRow.Cells.Add(mBuilder.NewCell(System.Convert.ToString(Convert.ToInt16(tr[5])), -1, BelraBex.Report.EntityTypeEnum.NotAssigned, false, false, "", "", 0, ReportBuilder.HorizontalAlignment.LeftAlign));
					// Children is shown as the sum of the three child columns. For example, 0, 2
					// and 1 display as 3.
					tRow.Cells.Add(mBuilder.NewCell((Convert.ToInt16(tr[6]) + Convert.ToInt16(tr[7]) + Convert.ToInt16(tr[8])).ToString(), -1, BelraBex.Report.EntityTypeEnum.NotAssigned, false, false, "", "", 0, ReportBuilder.HorizontalAlignment.LeftAlign));
					tRow.Cells.Add(mBuilder.NewCell((Utils.SQLObjectGetString(tr[14])), -1, BelraBex.Report.EntityTypeEnum.NotAssigned, false, false, "", "", 0, ReportBuilder.HorizontalAlignment.LeftAlign));
					// The column headed ReservationText4 shows UserField3 (index 18), and Remarks
					// shows the conference-aware remarks value (index 20).
					tRow.Cells.Add(mBuilder.NewCell((Utils.SQLObjectGetString(tr[18])), -1, BelraBex.Report.EntityTypeEnum.NotAssigned, false, false, "", "", 0, ReportBuilder.HorizontalAlignment.LeftAlign));
					tRow.Cells.Add(mBuilder.NewCell((Utils.SQLObjectGetString(tr[20])), -1, BelraBex.Report.EntityTypeEnum.NotAssigned, false, false, "", "", 0, ReportBuilder.HorizontalAlignment.LeftAlign));
					// The column headed ReservationText1 shows the market category name from the
					// last subquery (index 33).
					tRow.Cells.Add(mBuilder.NewCell((Utils.SQLObjectGetString(tr[33])), -1, BelraBex.Report.EntityTypeEnum.NotAssigned, false, false, "", "", 0, ReportBuilder.HorizontalAlignment.LeftAlign));
					// Two rows with adults 2 and 1, and child counts (1,0,0) and (0,2,1), leave
					// tQty at 3 and tNoOfChild at 4 for the footer.
					tQty += Convert.ToInt16(tr[5]);
					tNoOfChild += Convert.ToInt16(tr[6]) + Convert.ToInt16(tr[7]) + Convert.ToInt16(tr[8]);
					tRetval.Add(tRow);
				}
				// The third argument is true here and false for the data rows, which marks this as
				// the footer row.
				tRow = mBuilder.NewRow(-1, BelraBex.Report.EntityTypeEnum.NotAssigned, true, false, "", "", 0, 0);
				// The row is added to the list before its cells. The list holds the same object,
				// so the cells added afterwards still appear in it.
				tRetval.Add(tRow);
				tRow.Cells.Add(mBuilder.NewCell("", -1, BelraBex.Report.EntityTypeEnum.NotAssigned, false, false, "", "", 0, ReportBuilder.HorizontalAlignment.LeftAlign));
				tRow.Cells.Add(mBuilder.NewCell("", -1, BelraBex.Report.EntityTypeEnum.NotAssigned, false, false, "", "", 0, ReportBuilder.HorizontalAlignment.LeftAlign));
				tRow.Cells.Add(mBuilder.NewCell("", -1, BelraBex.Report.EntityTypeEnum.NotAssigned, false, false, "", "", 0, ReportBuilder.HorizontalAlignment.LeftAlign));
				tRow.Cells.Add(mBuilder.NewCell("", -1, BelraBex.Report.EntityTypeEnum.NotAssigned, false, false, "", "", 0, ReportBuilder.HorizontalAlignment.LeftAlign));
				// The totals row has seven cells. Four blanks cover Arrival through Guest,
				// "Totals" sits under Mobile, and the two sums line up under Adults and Children.
				// The last four columns get no cell.
				tRow.Cells.Add(mBuilder.NewCell("Totals", -1, BelraBex.Report.EntityTypeEnum.NotAssigned, false, false, "", "", 0, ReportBuilder.HorizontalAlignment.LeftAlign));
				tRow.Cells.Add(mBuilder.NewCell(tQty.ToString(), -1, BelraBex.Report.EntityTypeEnum.NotAssigned, false, false, "", "", 0, ReportBuilder.HorizontalAlignment.LeftAlign));
				tRow.Cells.Add(mBuilder.NewCell(tNoOfChild.ToString(), -1, BelraBex.Report.EntityTypeEnum.NotAssigned, false, false, "", "", 0, ReportBuilder.HorizontalAlignment.LeftAlign));
			}
			catch (Exception exc)
			{
				// Query and conversion failures are logged and not rethrown, so the report still
				// builds with this section partly or fully empty.
				Utils.WriteLog(exc, Utils.LogType.Error);
			}
			// Holds the data rows plus the footer when everything succeeded, or only the rows
			// completed before an exception.
			return tRetval;
		}
		/// <summary>
		/// Works like GetArrivalsCust but filters on DateDepart and uses a different status rule.
		/// The query text, the cell mapping, the totals row and the error handling all match it, so
		/// a change to one method usually needs the same change in the other.
		/// </summary>
		private List<Report.Row> GetDepartCust(System.DateTime pStartDate, System.DateTime pEndDate, bool pResStatus, bool pArrivals, bool pDepartures)
		{
			mReservation = new SdhReservation();
			List<Report.Row> tRetval = new List<Report.Row>();
			// Same select list as the arrivals query. The index-based cell reads below depend on
			// its order being kept identical.
			string sql = "SELECT SdReservations.ReservationID,SdReservations.ProductID,SdReservations.ContactID,SdReservations.DateArrival,SdReservations.DateDepart," + "SdReservations.Adults,SdReservations.Child1,SdReservations.Child2,SdReservations.Child3," + "CASE WHEN Is24Hours=" + DatabaseHandler.SQLBoolean(true) + " THEN ETA ELSE SdReservations.StartTime END,CASE WHEN Is24Hours=" + DatabaseHandler.SQLBoolean(true) + " THEN ETD ELSE SdReservations.EndTime END,SdReservations.RateNameID,SdReservations.Other_AccountID,SdReservations.Agent_AccountID,SdReservations.GroupName,(SELECT TOP 1 " + SdlCache.GetSharedTableName("SlCountries") + ".Name FROM " + SdlCache.GetSharedTableName("SlCountries") + " (NOLOCK) WHERE " + SdlCache.GetSharedTableName("SlCountries") + ".CountryID = (SELECT " + SdlCache.GetSharedTableName("SdContacts") + ".CountryID FROM " + SdlCache.GetSharedTableName("SdContacts") + " (NOLOCK) WHERE " + SdlCache.GetSharedTableName("SdContacts") + ".ContactID = SdReservations.ContactID) )AS Country, SdReservations.UserField1," + "(SELECT T.Name FROM SdlReservationText3s T (NOLOCK) WHERE T.ReservationText3ID=SdReservations.ReservationText3ID)," + "SdReservations.UserField3," + "(Select TOP 1 Postings from SdlProducts (NOLOCK) where SdlProducts.ProductID = SdReservations.ProductID)," + "(case when IsConfRoom = 1 then" + "(select remarks from SdReservations R1 where R1.Conf_ReservationID = SdReservations.Conf_ReservationID and IsConference = 1) else Remarks end)," + "BalanceGuest AS gbalance,BalanceCompany AS cbalance," + "(SELECT TOP 1 (ISNULL(SdUsers.Firstname,'') + ' ' + ISNULL(SdUsers.Lastname,'')) FROM SdUsers (NOLOCK) WHERE SdUsers.UserID = SdReservations.Responsible_UserID) AS RespEmp," + "(SELECT TOP 1 SdlReservationStatuses.Description FROM SdlReservationStatuses WHERE SdlReservationStatuses.ReservationStatusID = SdReservations.ReservationStatusID AND SdReservations.ReservationStatusID IS NOT NULL ) AS ReservationStatus, " + "(SELECT TOP 1 Name FROM SdlMarketCategories WHERE SdlMarketCategories.MarketCategoryID = SdReservations.MarketCategoryID AND SdReservations.MarketCategoryID IS NOT NULL ) AS MarketCat," + "(SELECT TOP 1 reason.Description FROM SdlReservationReasons AS reason WHERE reason.ReservationReasonID=SdReservations.ReservationReasonID) AS ResReason," + "(SELECT TOP 1 " + SdlCache.GetSharedTableName("SdContacts") + ".EmailAddress FROM " + SdlCache.GetSharedTableName("SdContacts") + " WHERE " + SdlCache.GetSharedTableName("SdContacts") + ".ContactID = SdReservations.ContactID)" + ", (SELECT COUNT(*) FROM SxReservationContacts (NOLOCK) WHERE SxReservationContacts.ContactID=SdReservations.ContactID AND SxReservationContacts.ReservationID NOT IN (SELECT ReservationID FROM SdReservations R (NOLOCK) WHERE R.IsActive=" + DatabaseHandler.SQLBoolean(false) + " OR NoShow =" + DatabaseHandler.SQLBoolean(true) + ")), SdReservations.DateCreated, (SELECT TOP 1 " + SdlCache.GetSharedTableName("SdContacts") + ".Firstname + ' ' + " + SdlCache.GetSharedTableName("SdContacts") + ".Lastname FROM " + SdlCache.GetSharedTableName("SdContacts") + " WHERE " + SdlCache.GetSharedTableName("SdContacts") + ".ContactID = SdReservations.ContactID)," + "(SELECT " + SdlCache.GetSharedTableName("SdContacts") + ".TelNumberCell FROM " + SdlCache.GetSharedTableName("SdContacts") + " WHERE " + SdlCache.GetSharedTableName("SdContacts") + ".ContactID = SdReservations.ContactID), " + "(Select Name FROM SdlProducts (NOLOCK) WHERE SdlProducts.ProductID = SdReservations.ProductID), " + "(Select MC.Name FROM SdlMarketCategories MC WHERE SdReservations.MarketCategoryID = MC.MarketCategoryID) FROM SdReservations (NOLOCK) ";
			// Uses the same base filter as arrivals: active, not a no-show, at the active venue,
			// status not 5, and a product set.
			sql = sql + " LEFT OUTER JOIN SdlProducts (NOLOCK) ON SdReservations.ProductID = SdlProducts.ProductID WHERE " + " SdReservations.IsActive= " + DatabaseHandler.SQLBoolean(true) + " AND SdReservations.NoShow= " + DatabaseHandler.SQLBoolean(false) + " AND SdReservations.VenueID= " + SdlCache.ActiveVenue.VenueID + " AND SdReservations.ReservationStatusID<>" + 5 + " AND SdReservations.ProductID IS NOT NULL";
			//wheres for departures normal reservations
			sql = sql + " AND SdReservations.DateDepart>=@Date1" + " AND SdReservations.DateDepart<=@Date2" + " AND SdReservations.ReservationStatusID<>" + 5;
			// When the status box is ticked, departures are limited to status ID exactly 2, unlike
			// the below-2 rule used for arrivals.
			if (pResStatus)
			{
				sql = sql + " AND SdReservations.ReservationStatusID=" + 2;
			}
			// Uses the same grouping and ordering as arrivals, so departures are also sorted by
			// arrival date first and departure date second.
			sql = sql + " Group by SdReservations.GroupName,SdReservations.DateArrival, SdReservations.DateDepart, SdReservations.ProductID, SdReservations.ContactID, SdReservations.ReservationID, SdReservations.Adults " + " , SdReservations.Child1, SdReservations.Child2, SdReservations.Child3, SdReservations.StartTime, SdReservations.ETA, SdReservations.Is24Hours, SdReservations.ETD, SdReservations.EndTime " + " ,SdReservations.RateNameID, SdReservations.Other_AccountID,SdReservations.Agent_AccountID " + " , SdReservations.UserField1, SdReservations.ReservationText3ID, SdReservations.UserField3,SdReservations.Remarks,SdReservations.BalanceGuest,SdReservations.BalanceCompany,SdReservations.Responsible_UserID " + " , SdReservations.ReservationStatusID,SdReservations.MarketCategoryID,SdReservations.ReservationReasonID,SdReservations.DateCreated,SdReservations.Conf_ReservationID,SdReservations.IsConfRoom" + " Order By SdReservations.DateArrival ASC, SdReservations.DateDepart ASC";
			try
			{
				List<Structs.DBParam> Params = new List<Structs.DBParam>();
				Report.Row tRow;
				Structs.DBParam pDB;
				pDB = new Structs.DBParam();
				pDB.Name = "@Date1";
				pDB.DBType = DbType.DateTime;
				// The time is removed from the date, so a departure stored exactly on the end date
				// at midnight is included.
				pDB.Value = pStartDate.Date;
				Params.Add(pDB);
				pDB = new Structs.DBParam();
				pDB.Name = "@Date2";
				pDB.DBType = DbType.DateTime;
				pDB.Value = pEndDate.Date;
				Params.Add(pDB);
				int tQty = 0;
				int tNoOfChild = 0;
				// Each result row maps to the same eleven cells as in the arrivals section.
				foreach (DataRow tr in HelperClass.GetDataSetTable(HelperClass.GetDataSet2(sql, Params)).Rows)
				{
					tRow = mBuilder.NewRow(-1, BelraBex.Report.EntityTypeEnum.NotAssigned, false, false, "", "", 0, 0);
					tRow.Cells.Add(mBuilder.NewCell((Utils.SQLObjectGetDateTime(tr[3])).ToString("dd/MM/yyyy"), -1, BelraBex.Report.EntityTypeEnum.NotAssigned, false, false, "", "", 0, ReportBuilder.HorizontalAlignment.LeftAlign));
					tRow.Cells.Add(mBuilder.NewCell((Utils.SQLObjectGetDateTime(tr[4])).ToString("dd/MM/yyyy"), -1, BelraBex.Report.EntityTypeEnum.NotAssigned, false, false, "", "", 0, ReportBuilder.HorizontalAlignment.LeftAlign));
					tRow.Cells.Add(mBuilder.NewCell((Utils.SQLObjectGetString(tr[32])), -1, BelraBex.Report.EntityTypeEnum.NotAssigned, false, false, "", "", 0, ReportBuilder.HorizontalAlignment.LeftAlign));
					tRow.Cells.Add(mBuilder.NewCell((Utils.SQLObjectGetString(tr[30])), -1, BelraBex.Report.EntityTypeEnum.NotAssigned, false, false, "", "", 0, ReportBuilder.HorizontalAlignment.LeftAlign));
					tRow.Cells.Add(mBuilder.NewCell((Utils.SQLObjectGetString(tr[31])), -1, BelraBex.Report.EntityTypeEnum.NotAssigned, false, false, "", "", 0, ReportBuilder.HorizontalAlignment.LeftAlign));
					tRow.Cells.Add(mBuilder.NewCell(System.Convert.ToString(Convert.ToInt16(tr[5])), -1, BelraBex.Report.EntityTypeEnum.NotAssigned, false, false, "", "", 0, ReportBuilder.HorizontalAlignment.LeftAlign));
					tRow.Cells.Add(mBuilder.NewCell((Convert.ToInt16(tr[6]) + Convert.ToInt16(tr[7]) + Convert.ToInt16(tr[8])).ToString(), -1, BelraBex.Report.EntityTypeEnum.NotAssigned, false, false, "", "", 0, ReportBuilder.HorizontalAlignment.LeftAlign));
					tRow.Cells.Add(mBuilder.NewCell((Utils.SQLObjectGetString(tr[14])), -1, BelraBex.Report.EntityTypeEnum.NotAssigned, false, false, "", "", 0, ReportBuilder.HorizontalAlignment.LeftAlign));
					tRow.Cells.Add(mBuilder.NewCell((Utils.SQLObjectGetString(tr[18])), -1, BelraBex.Report.EntityTypeEnum.NotAssigned, false, false, "", "", 0, ReportBuilder.HorizontalAlignment.LeftAlign));
					tRow.Cells.Add(mBuilder.NewCell((Utils.SQLObjectGetString(tr[20])), -1, BelraBex.Report.EntityTypeEnum.NotAssigned, false, false, "", "", 0, ReportBuilder.HorizontalAlignment.LeftAlign));
					tRow.Cells.Add(mBuilder.NewCell((Utils.SQLObjectGetString(tr[33])), -1, BelraBex.Report.EntityTypeEnum.NotAssigned, false, false, "", "", 0, ReportBuilder.HorizontalAlignment.LeftAlign));
					// Adults and children are summed across departing reservations in the same way
					// as for arrivals.
					tQty += Convert.ToInt16(tr[5]);
					tNoOfChild += Convert.ToInt16(tr[6]) + Convert.ToInt16(tr[7]) + Convert.ToInt16(tr[8]);
					tRetval.Add(tRow);
				}
				// This is the footer row for departures, with its seven cells laid out as in the
				// arrivals section.
				tRow = mBuilder.NewRow(-1, BelraBex.Report.EntityTypeEnum.NotAssigned, true, false, "", "", 0, 0);
				tRetval.Add(tRow);
				tRow.Cells.Add(mBuilder.NewCell("", -1, BelraBex.Report.EntityTypeEnum.NotAssigned, false, false, "", "", 0, ReportBuilder.HorizontalAlignment.LeftAlign));
				tRow.Cells.Add(mBuilder.NewCell("", -1, BelraBex.Report.EntityTypeEnum.NotAssigned, false, false, "", "", 0, ReportBuilder.HorizontalAlignment.LeftAlign));
				tRow.Cells.Add(mBuilder.NewCell("", -1, BelraBex.Report.EntityTypeEnum.NotAssigned, false, false, "", "", 0, ReportBuilder.HorizontalAlignment.LeftAlign));
				tRow.Cells.Add(mBuilder.NewCell("", -1, BelraBex.Report.EntityTypeEnum.NotAssigned, false, false, "", "", 0, ReportBuilder.HorizontalAlignment.LeftAlign));
				tRow.Cells.Add(mBuilder.NewCell("Totals", -1, BelraBex.Report.EntityTypeEnum.NotAssigned, false, false, "", "", 0, ReportBuilder.HorizontalAlignment.LeftAlign));
				tRow.Cells.Add(mBuilder.NewCell(tQty.ToString(), -1, BelraBex.Report.EntityTypeEnum.NotAssigned, false, false, "", "", 0, ReportBuilder.HorizontalAlignment.LeftAlign));
				tRow.Cells.Add(mBuilder.NewCell(tNoOfChild.ToString(), -1, BelraBex.Report.EntityTypeEnum.NotAssigned, false, false, "", "", 0, ReportBuilder.HorizontalAlignment.LeftAlign));
			}
			catch (Exception exc)
			{
				// Failures are logged at error level and swallowed, leaving the departures section
				// partial.
				Utils.WriteLog(exc, Utils.LogType.Error);
			}
			// Returns the departure rows, followed by the footer when no exception occurred.
			return tRetval;
		}
	}
}
