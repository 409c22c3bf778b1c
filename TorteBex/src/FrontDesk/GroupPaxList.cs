/*
 * Reports how many guests and rooms each group holds on each day of a period. GroupPaxListReport
 * sets up four columns and fills them from GetPaxListGroupReport. That method sends one SQL batch
 * that loops one day at a time and returns one result set per day. The sets are folded into one
 * table, each table row becomes a report row, and running sums feed a closing totals row. If
 * anything throws, the error is logged and the rows built so far are returned without totals.
 */
using System;
using SBase;
using BelraBex;
using System.Collections.Generic;
using System.Data;
using DatabaseHandlers;

namespace TorteBex.FrontDesk
{
	/// <summary>
	/// Builds a list of pax and room counts for each group on each day, followed by a totals row.
	/// </summary>
	public class GroupPaxList
	{
		/// <summary>
		/// Both methods use this builder to create the section, columns, rows and cells. It is set
		/// once, in the constructor.
		/// </summary>
		ReportBuilder mBuilder;

		public GroupPaxList()
		{
			this.mBuilder = new ReportBuilder();
		}

		/// <summary>
		/// Columns are added in the same order GetPaxListGroupReport fills its cells: date, group
		/// name, pax, room count. Adding or moving a column needs the matching cell change there.
		/// </summary>
		public Report GroupPaxListReport(DateTime pStartDate, DateTime pEndDate)
		{
			List<string> details = new List<string>();
			details.Add("Group Pax List");
			details.Add("This report generates a list of all group pax numbers associated " +
						"with Stay Over Reservations, " +
						"that fall within the user specified time period.");
			Report report = new Report("Group Pax List", details, pStartDate, pEndDate);
			Report.Section section = this.mBuilder.NewSection();
			section.Columns.Add(this.mBuilder.NewColumn("Date", true, false, "", "", 0, 0, 0, ReportBuilder.HorizontalAlignment.taLeft));
			section.Columns.Add(this.mBuilder.NewColumn("Group Name", true, false, "", "", 0, 0, 0, ReportBuilder.HorizontalAlignment.taLeft));
			section.Columns.Add(this.mBuilder.NewColumn("Pax", true, false, "", "", 0, 0, 0, ReportBuilder.HorizontalAlignment.taLeft));
			section.Columns.Add(this.mBuilder.NewColumn("RN", true, false, "", "", 0, 0, 0, ReportBuilder.HorizontalAlignment.taLeft));

			section.Rows.AddRange(this.GetPaxListGroupReport(pStartDate, pEndDate));
			report.AddSection(section);
			return report;
		}

		private List<Report.Row> GetPaxListGroupReport(DateTime pStartdate, DateTime pEndDate)
		{

			// The batch walks @Date from @StartDate to @EndDate inclusive, so the 1st to the 3rd
			// gives three days of results. A reservation counts on a day when it arrived on or
			// before that day and departs after it, so a stay from the 1st to the 3rd counts on
			// the 1st and 2nd only. Each day's SELECT groups by group reservation and name, so a
			// group with no qualifying reservation that day gets no row. An end date before the
			// start date runs the loop zero times and yields no result sets.
			List<Report.Row> rowList = new List<Report.Row>();
			// Pax sums adults and the three child counts across the group's reservations. RN
			// counts those reservations, giving one room-night per reservation per day.
			string commandTxt = "DECLARE @Date AS DateTime " +
			                   "SET @Date = @StartDate; " +
			                   "WHILE (@Date <= @EndDate) " +
			                   "	BEGIN " +
			                   "	SELECT " +
			                   "	 @Date AS [Date], " +
			                   "	 R.GroupName, " +
			                   "	 (SELECT isnull(SUM(groupPax.Adults + groupPax.Child1 + groupPax.Child2 + groupPax.Child3),0) " +
			                   "	  FROM SdReservations groupPax (NOLOCK) " +
			                   "	  WHERE groupPax.Group_ReservationID = R.Group_ReservationID AND groupPax.DateDepart > @Date AND groupPax.DateArrival <= @Date AND " +
			                   "			groupPax.Group_ReservationID = R.Group_ReservationID AND " +
			                   "			groupPax.IsActive=" + DatabaseHandler.SQLBoolean(true) + " AND " +
			                   "			groupPax.IsConference=" + DatabaseHandler.SQLBoolean(false) + " AND " +
			                   "			groupPax.IsConfRoom=" + DatabaseHandler.SQLBoolean(false) + " AND " +
			                   "			groupPax.NoShow=" + DatabaseHandler.SQLBoolean(false) + " AND " +
			                   "			groupPax.VenueID=" + GarletorCache.ActiveVenue.VenueID.ToString() + ") AS GroupPax, " +

			                   "	  (SELECT isnull(COUNT(groupRN.ReservationID),0) " +
			                   "	   FROM SdReservations groupRN (NOLOCK) " +
			                   "	   WHERE groupRN.Group_ReservationID = R.Group_ReservationID AND groupRN.DateDepart > @Date AND groupRN.DateArrival <= @Date AND " +
			                   "			groupRN.Group_ReservationID = R.Group_ReservationID AND " +
			                   "			groupRN.IsActive=" + DatabaseHandler.SQLBoolean(true) + " AND " +
			                   "			groupRN.IsConference=" + DatabaseHandler.SQLBoolean(false) + " AND " +
			                   "			groupRN.IsConfRoom=" + DatabaseHandler.SQLBoolean(false) + " AND " +
			                   "			groupRN.NoShow=" + DatabaseHandler.SQLBoolean(false) + " AND " +
			                   "			groupRN.VenueID=" + GarletorCache.ActiveVenue.VenueID.ToString() + ") AS GroupRN " +
			                   "		FROM SdReservations R (NOLOCK) " +
			                   "		WHERE Group_ReservationID IS NOT NULL AND R.DateDepart > @Date AND R.DateArrival<=@Date AND " +
			                   "		IsActive=" + DatabaseHandler.SQLBoolean(true) + " AND " +
			                   "		IsConference=" + DatabaseHandler.SQLBoolean(false) + " AND " +
			                   "		IsConfRoom=" + DatabaseHandler.SQLBoolean(false) + " AND " +
			                   "		NoShow=" + DatabaseHandler.SQLBoolean(false) + " AND " +
			                   "		VenueID=" + GarletorCache.ActiveVenue.VenueID.ToString() + " " +
			                   "		GROUP BY R.Group_ReservationID, R.GroupName " +
			                   "		SET @Date = (DATEADD(D, 1, @Date)) " +
			                   "	END";

			try
			{
				List<Structs.DBParam> paramList = new List<Structs.DBParam>();

				Report.Row row;
				// Only the date part is passed, so the loop starts at midnight and each @Date
				// stands for a whole day.
				paramList.Add(new Structs.DBParam
				{
					Name = "@StartDate",
					DBType = DbType.DateTime,
					Value = pStartdate.Date
				});

				paramList.Add(new Structs.DBParam
				{
					Name = "@EndDate",
					DBType = DbType.DateTime,
					Value = pEndDate.Date
				});
				DataSet groupDP = HelperClass.GetDataSet2(commandTxt, paramList);
				// The loop returns one table per day; the later days are merged into the first.
				DataTable tempSpcGroupPL = HelperClass.GetDataSetTable(groupDP);
				// Starts at 1 because the first table is the one the others are merged into.
				for (int iDay = 1; iDay < groupDP.Tables.Count; iDay++)
				{
					tempSpcGroupPL.Merge(groupDP.Tables[iDay]);
				}

				int tempGroupPax, tempGroupRN;
				int totalPax = 0,
					totalRN = 0;
				foreach (DataRow drSpc in tempSpcGroupPL.Rows)
				{
					row = mBuilder.NewRow();
					row.Cells.Add(mBuilder.NewCell(Utils.SQLObjectGetDateTime(drSpc[0]).ToString(), -1, Report.EntityTypeEnum.None, false, false, "", "", 0, ReportBuilder.HorizontalAlignment.taLeft));

					row.Cells.Add(mBuilder.NewCell(Utils.SQLObjectGetString(drSpc[1]), -1, Report.EntityTypeEnum.None, false, false, "", "", 0, ReportBuilder.HorizontalAlignment.taLeft));
					// Convert.ToInt32 is used directly here. The ISNULL in the query means these
					// columns come back as numbers even when there are no matching rows.
					tempGroupPax = Convert.ToInt32(drSpc[2]);
					row.Cells.Add(mBuilder.NewCell(tempGroupPax.ToString(), -1, Report.EntityTypeEnum.None, false, false, "", "", 0, ReportBuilder.HorizontalAlignment.taLeft));
					tempGroupRN = Convert.ToInt32(drSpc[3]);
					row.Cells.Add(mBuilder.NewCell(tempGroupRN.ToString(), -1, Report.EntityTypeEnum.None, false, false, "", "", 0, ReportBuilder.HorizontalAlignment.taLeft));
					rowList.Add(row);

					// Totals add every day row. A group with one 4-pax reservation staying two
					// nights appears on two rows, adding 8 to totalPax and 2 to totalRN.
					totalPax += tempGroupPax;
					totalRN += tempGroupRN;
				}

				// The first cell is left blank so "Totals" lines up under Group Name.
				row = mBuilder.NewRow();
				row.Cells.Add(mBuilder.NewCell("", -1, Report.EntityTypeEnum.None, false, false, "", "", 0, ReportBuilder.HorizontalAlignment.taLeft));
				row.Cells.Add(mBuilder.NewCell("Totals", -1, Report.EntityTypeEnum.None, false, false, "", "", 0, ReportBuilder.HorizontalAlignment.taLeft));
				row.Cells.Add(mBuilder.NewCell(totalPax.ToString(), -1, Report.EntityTypeEnum.None, false, false, "", "", 0, ReportBuilder.HorizontalAlignment.taLeft));
				row.Cells.Add(mBuilder.NewCell(totalRN.ToString(), -1, Report.EntityTypeEnum.None, false, false, "", "", 0, ReportBuilder.HorizontalAlignment.taLeft));
				// The totals row is added even when no group rows were found, so a period with no
				// groups still ends with a row of zeros.
				rowList.Add(row);
			}
			catch (Exception ex)
			{
				// The error is logged and not rethrown. Day rows already in rowList are still
				// returned, but the totals row is missing because it is built last.
				Utils.WriteLog(ex, Utils.LogType.taError);
			}
			return rowList;
		}
	}
}
