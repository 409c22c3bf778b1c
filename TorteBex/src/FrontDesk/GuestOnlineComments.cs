/*
 * Lists comments that guests left through the online service within a date range, each tied to its
 * reservation. GuestOnlineCommentsReport sets five columns and takes its rows from GOSReport.
 * GOSReport runs one query and turns each result row into five cells in the same order. Failures
 * are logged and yield whatever rows were built.
 */
using System;
using SBase;
using BelraBex;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Data;
using DatabaseHandlers;

namespace TorteBex.FrontDesk
{
	/// <summary>
	/// Lists guest comments from the online service for the chosen period, newest first.
	/// </summary>
	public class GuestOnlineComments
	{
		ReportBuilder mBuilder;

		public GuestOnlineComments()
		{
			this.mBuilder = new ReportBuilder();
		}

		public Report GuestOnlineCommentsReport(DateTime pStartDate, DateTime pEndDate)
		{
			List<string> details = new List<string>();
			details.Add("Guest Online Comments");
			details.Add("This report lists all service requests by guests from the 'Guest Online' Website, between a user specified time period.");
			Report report = new Report("Guest Online Comments", details, pStartDate, pEndDate);
			Report.Section section = this.mBuilder.NewSection();
			section.Columns.Add(this.mBuilder.NewColumn("Created Date", true, false, "", "", 0, 0, 0, ReportBuilder.HorizontalAlignment.taLeft));
			section.Columns.Add(this.mBuilder.NewColumn("Guest Name", true, false, "", "", 0, 0, 0, ReportBuilder.HorizontalAlignment.taLeft));
			section.Columns.Add(this.mBuilder.NewColumn("Folio", true, false, "", "", 0, 0, 0, ReportBuilder.HorizontalAlignment.taLeft));
			section.Columns.Add(this.mBuilder.NewColumn("Room", true, false, "", "", 0, 0, 0, ReportBuilder.HorizontalAlignment.taLeft));
			section.Columns.Add(this.mBuilder.NewColumn("Comments", true, false, "", "", 0, 0, 0, ReportBuilder.HorizontalAlignment.taLeft));

			// GOSReport must fill cells in the order these columns are added: date, name, folio,
			// room, comments.
			section.Rows.AddRange(GOSReport(pStartDate, pEndDate));
			report.AddSection(section);
			return report;
		}

		private List<Report.Row> GOSReport(DateTime pStartdate, DateTime pEndDate)
		{

			List<Report.Row> rowList = new List<Report.Row>();
			// The inner join drops any comment whose reservation row is missing. Room joins the
			// product name and description with no ISNULL, so under SQL Server's default null
			// concatenation a missing name or description leaves Room null. NOLOCK reads skip
			// shared locks and may see uncommitted rows. Comments with the same creation time are
			// ordered by reservation ID, highest first.
			string commandTxt;

			// The guest name joins first and last name with a space, and a missing part becomes
			// empty. The contacts table name comes from GetSharedTableName rather than a fixed
			// name.
			commandTxt = "SELECT " +
							" G.DateCreated, " +
							" (SELECT ISNULL(Firstname, '') + ' ' + ISNULL(Lastname, '') FROM " + GarletorCache.GetSharedTableName("SdContacts") + " AS C (NOLOCK) WHERE G.ContactID=C.ContactID) AS GuestName, " +
							" G.ReservationID, " +
							" (SELECT P.Name + ' - ' + P.Description FROM GarletorProducts AS P (NOLOCK) WHERE Res.ProductID=P.ProductID) AS Room, G.Comments " +
							" FROM GuestOnlineComments AS G WITH (NOLOCK) INNER JOIN SdReservations AS Res WITH (NOLOCK) ON G.ReservationID=Res.ReservationID " +
							" WHERE G.DateCreated>=@StartDate AND G.DateCreated<@EndDate " +
							" ORDER BY G.DateCreated DESC, G.ReservationID DESC";

			try
			{
				List<Structs.DBParam> paramList = new List<Structs.DBParam>();

				Report.Row row;
				// Only the date part of the start is used, so comments from earlier that day are
				// included even if pStartdate carried a time.
				paramList.Add(new Structs.DBParam
				{
					Name = "@StartDate",
					DBType = DbType.DateTime,
					Value = pStartdate.Date
				});

				// The end bound is midnight on the day after pEndDate, and the query uses a strict
				// less-than, so the whole end day is covered. For example, the 1st to the 3rd
				// selects from the 1st at 00:00 up to but not including the 4th at 00:00.
				paramList.Add(new Structs.DBParam
				{
					Name = "@EndDate",
					DBType = DbType.DateTime,
					Value = pEndDate.Date.AddDays(1)
				});
				// A null table or an empty one gives no rows. Unlike the other reports, this one
				// adds no totals row.
				DataTable tempOnlineService = HelperClass.GetDataSetTable(HelperClass.GetDataSet2(commandTxt, paramList));

				if (tempOnlineService != null && tempOnlineService.Rows.Count > 0)
				{
					foreach (DataRow dr in tempOnlineService.Rows)
					{
						row = mBuilder.NewRow();
						row.Cells.Add(mBuilder.NewCell(Utils.SQLObjectGetDateTime(dr[0]).ToString(), -1, Report.EntityTypeEnum.None, false, false, "", "", 0, ReportBuilder.HorizontalAlignment.taLeft));
						row.Cells.Add(mBuilder.NewCell(Utils.SQLObjectGetString(dr[1]), -1, Report.EntityTypeEnum.None, false, false, "", "", 0, ReportBuilder.HorizontalAlignment.taLeft));
						// The Folio column shows the reservation ID.
						row.Cells.Add(mBuilder.NewCell(Utils.SQLObjectGetId(dr[2]).ToString(), -1, Report.EntityTypeEnum.None, false, false, "", "", 0, ReportBuilder.HorizontalAlignment.taLeft));
						row.Cells.Add(mBuilder.NewCell(Utils.SQLObjectGetString(dr[3]), -1, Report.EntityTypeEnum.None, false, false, "", "", 0, ReportBuilder.HorizontalAlignment.taLeft));
						row.Cells.Add(mBuilder.NewCell(Utils.SQLObjectGetString(dr[4]).ToString(), -1, Report.EntityTypeEnum.None, false, false, "", "", 0, ReportBuilder.HorizontalAlignment.taLeft));
						rowList.Add(row);
					}
				}
			}
			catch (Exception ex)
			{
				// The error is logged and not rethrown, so rows added before the failure are still
				// returned.
				Utils.WriteLog(ex, Utils.LogType.taError);
			}
			return rowList;
		}
	}
}
