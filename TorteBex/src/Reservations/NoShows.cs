/*
 * Builds the "No Shows" report, which lists active reservations flagged as no-shows whose arrival
 * date falls in a chosen date range, with one total row for the two balance columns. NoShowsReport
 * sets up the header text and twelve columns, then fills the section from NotShowedReport.
 * NotShowedReport runs one parameterised SQL query, turns each result row into twelve cells, and
 * adds sums of both balances. Both methods use the same ReportBuilder instance.
 */
using System;
using System.Collections.Generic;
using BelraBex;

namespace TorteBex.Reservations
{
	public class NoShows
	{
		#region Member Variables

		/// <summary>
		/// Created once in the constructor and used by both methods to make every section, column,
		/// row and cell.
		/// </summary>
		ReportBuilder mBuilder;

		#endregion

		#region Constructor

		public NoShows()
		{
			this.mBuilder = new ReportBuilder();
		}

		#endregion

		#region Reports

		/// <summary>
		/// Cells are matched to columns by position, so the column order here must stay the same as
		/// the order in which NotShowedReport adds cells.
		/// </summary>
		public BelraBex.Report NoShowsReport(DateTime pStartDate, DateTime pEndDate)
		{
			List<string> vFilter = new List<string>();
			vFilter.Add("No Shows");
			vFilter.Add("A list of no show reservations arriving between the user specified dates, along with the reservation details.");
			// This text is only a description; the query itself has no ORDER BY clause.
			vFilter.Add("Items are arranged in ascending numerical order according to the folio number of each no show.");

			BelraBex.Report vReport = new BelraBex.Report("No Shows", vFilter, pStartDate, pEndDate);

			Report.Section vSection = this.mBuilder.NewSection();


			vSection.Columns.Add(this.mBuilder.NewColumn("Folio", true, false));
			vSection.Columns.Add(this.mBuilder.NewColumn("Arrival", true, false));
			vSection.Columns.Add(this.mBuilder.NewColumn("Departure", true, false));
			vSection.Columns.Add(this.mBuilder.NewColumn("Guest", true, false));
			vSection.Columns.Add(this.mBuilder.NewColumn("Adults", true, false));
			vSection.Columns.Add(this.mBuilder.NewColumn("Children", true, false));
			vSection.Columns.Add(this.mBuilder.NewColumn("Booked By", true, false));

			// These two columns are right-aligned, and so are the balance cells created for them.
			vSection.Columns.Add(this.mBuilder.NewColumn("Guest Balance", true, false, ReportBuilder.HorizontalAlignment.Right));
			vSection.Columns.Add(this.mBuilder.NewColumn("Company Balance", true, false, ReportBuilder.HorizontalAlignment.Right));

			vSection.Columns.Add(this.mBuilder.NewColumn("Username", true, false));
			vSection.Columns.Add(this.mBuilder.NewColumn("Business Source", true, false));
			vSection.Columns.Add(this.mBuilder.NewColumn("Date Created", true, false));

			// NotShowedReport logs any failure instead of throwing, so this may add only some rows
			// or none.
			vSection.Rows.AddRange(this.NotShowedReport(pStartDate, pEndDate));

			vReport.AddSection(vSection);
			return vReport;
		}

		/// <summary>
		/// Each no-show reservation becomes one row, followed by one extra row that holds the
		/// summed guest and company balances.
		/// </summary>
		private List<Report.Row> NotShowedReport(DateTime pStartdate, DateTime pEndDate)
		{
			List<Report.Row> vReturnList = new List<Report.Row>();

			String vTableName2 = BelraBex.GarletorCache.GetSharedTableName("SdContacts");

			// Returned columns by index: 0 ID, 1 arrival, 2 departure, 3 guest last name, 4
			// adults, 5 the sum of the three child counts, 6 account name, 7 guest balance, 8
			// company balance, 9 DateCreated. Balances count only transactions that have not been
			// cancelled; rows with no AccountID go to the guest balance and rows with one go to
			// the company balance. The alias "guest" is used twice, which does no harm because the
			// loop reads values by index.
			String vSQLCommand = @"SELECT SdReservations.ReservationID,SdReservations.DateArrival,SdReservations.DateDepart,(SELECT ISNULL(" + vTableName2 + ".Lastname,'') FROM " + vTableName2 + " (NOLOCK) WHERE " + vTableName2 + ".Contactid=SdReservations.ContactID) AS guest,SdReservations.Adults,(SdReservations.Child1 + SdReservations.Child2 + SdReservations.Child3) AS children,(SELECT " + BelraBex.GarletorCache.GetSharedTableName("SdAccounts") + ".Name FROM " + BelraBex.GarletorCache.GetSharedTableName("SdAccounts") + " (NOLOCK) WHERE " + BelraBex.GarletorCache.GetSharedTableName("SdAccounts") + ".AccountID=SdReservations.Other_AccountID) AS account,(SELECT SUM(SdTransactions.Amount) FROM SdTransactions (NOLOCK) WHERE SdTransactions.ReservationID=SdReservations.ReservationID AND SdTransactions.Cancel_TransactionID IS NULL AND SdTransactions.AccountID IS NULL) AS guest,(SELECT SUM(SdTransactions.Amount) FROM SdTransactions (NOLOCK) WHERE SdTransactions.ReservationID=SdReservations.ReservationID AND SdTransactions.Cancel_TransactionID IS NULL AND SdTransactions.AccountID IS NOT NULL) AS comp,SdReservations.DateCreated";

			// Because this is a LEFT JOIN, a reservation with no matching referral is still listed.
			vSQLCommand += ",(SELECT (ISNULL(SdUsers.Lastname,'') + ' ' + ISNULL(SdUsers.Firstname,'')) FROM SdUsers (NOLOCK) WHERE SdUsers.UserID=SdReservations.UserID) AS username,GarletorReferals.Name FROM SdReservations (NOLOCK) LEFT JOIN GarletorReferals (NOLOCK) ON GarletorReferals.ReferalID=SdReservations.ReferalID";

			// Both bounds compare DateArrival against midnight values, and the upper bound is
			// exclusive at midnight of the day after the end date, so the whole end day matches.
			vSQLCommand += " WHERE SdReservations.DateArrival>=@DateDepart AND SdReservations.DateArrival<@DateArrival AND SdReservations.NoShow=" + DatabaseHandlers.DatabaseHandler.SQLBoolean(true);
			vSQLCommand +=
				" AND SdReservations.IsActive=" + DatabaseHandlers.DatabaseHandler.SQLBoolean(true);

			// Any reservation with status ID 5 is left out, in addition to the no-show and active
			// filters.
			vSQLCommand +=
				" AND SdReservations.ReservationStatusID <> " + 5.ToString();

			try
			{
				List<BelraBex.Structs.DBParam> vDBParams = new List<BelraBex.Structs.DBParam>();

                BelraBex.Structs.DBParam vDBParam;
				vDBParam = new BelraBex.Structs.DBParam();
				vDBParam.Name = "@DateDepart";
				vDBParam.DBType = System.Data.DbType.DateTime;
				// With the time removed from the start date, the whole first day is included. For
				// a start of 3 Mar 14:00 and an end of 5 Mar, arrivals from 3 Mar 00:00 up to but
				// not including 6 Mar 00:00 match.
				vDBParam.Value = pStartdate.Date;
				vDBParams.Add(vDBParam);

				vDBParam = new BelraBex.Structs.DBParam();
				vDBParam.Name = "@DateArrival";
				vDBParam.DBType = System.Data.DbType.DateTime;
				// One day is added here, so this value is midnight of the day after the end date.
				vDBParam.Value = pEndDate.Date.AddDays(1);
				vDBParams.Add(vDBParam);

				// The parameter names in this list must match the @-names written into the SQL
				// text.
				System.Data.DataSet vResults = HelperClass.GetDataSet2(vSQLCommand, vDBParams);

				System.Data.DataTable vTable = HelperClass.GetDataSetTable(vResults);

				Report.Row vRow;

				decimal vTotalGuestBalance=0, vTotalCompBalance=0;

				foreach (System.Data.DataRow vDR in vTable.Rows)
				{
					vRow = this.mBuilder.NewRow();
					// Values are read by the column positions set in the SELECT statement.
					vRow.Cells.Add(this.mBuilder.NewCell(SBase.Utils.SQLObjectGetId(vDR[0]).ToString()));
					vRow.Cells.Add(this.mBuilder.NewCell(SBase.Utils.SQLObjectGetDateTime(vDR[1]).ToString("dd/MM/yyyy")));
					vRow.Cells.Add(this.mBuilder.NewCell(SBase.Utils.SQLObjectGetDateTime(vDR[2]).ToString("dd/MM/yyyy")));
					vRow.Cells.Add(this.mBuilder.NewCell(SBase.Utils.SQLObjectGetString(vDR[3])));

					// If SQLObjectGetId returns -1 the cell is left blank; otherwise the value is
					// converted to a 16-bit integer.
					vRow.Cells.Add(this.mBuilder.NewCell(SBase.Utils.SQLObjectGetId(vDR[4]) == -1 ? "" : System.Convert.ToInt16(vDR[4]).ToString()));
					vRow.Cells.Add(this.mBuilder.NewCell(SBase.Utils.SQLObjectGetId(vDR[5]) == -1 ? "" : System.Convert.ToInt16(vDR[5]).ToString()));
					// If the account name is empty or only whitespace, the cell shows "Guest".
					if (SBase.Utils.SQLObjectGetString(vDR[6]).Trim() == "")
						vRow.Cells.Add(this.mBuilder.NewCell("Guest"));
					else
						vRow.Cells.Add(this.mBuilder.NewCell(SBase.Utils.SQLObjectGetString(vDR[6])));

					// The amount is shown with the venue's currency symbol and a space in front,
					// two decimal places and digit grouping. For example, 1234.5 becomes the
					// symbol followed by "1,234.50" where the culture groups digits with commas.
					vRow.Cells.Add(this.mBuilder.NewCell(SBase.Utils.SQLObjectGetDecimal(vDR[7]).ToString(BelraBex.GarletorCache.ActiveVenue.CurrencySymbol + " #,##0.00"), -1, Report.EntityTypeEnum.AuditLog, false, false, "", "", 0, ReportBuilder.HorizontalAlignment.Right));
					vRow.Cells.Add(this.mBuilder.NewCell(SBase.Utils.SQLObjectGetDecimal(vDR[8]).ToString(BelraBex.GarletorCache.ActiveVenue.CurrencySymbol + " #,##0.00"), -1, Report.EntityTypeEnum.AuditLog, false, false, "", "", 0, ReportBuilder.HorizontalAlignment.Right));

					// Cells are added from query positions 10, 11 and 9, in that order, to fit the
					// Username, Business Source and Date Created columns.
					vRow.Cells.Add(this.mBuilder.NewCell(SBase.Utils.SQLObjectGetString(vDR[10])));
					vRow.Cells.Add(this.mBuilder.NewCell(SBase.Utils.SQLObjectGetString(vDR[11])));
					vRow.Cells.Add(this.mBuilder.NewCell(SBase.Utils.SQLObjectGetDateTime(vDR[9]).ToString()));

					vReturnList.Add(vRow);

					// The totals use the same decimals that were formatted into this row's cells.
					vTotalGuestBalance += SBase.Utils.SQLObjectGetDecimal(vDR[7]);
					vTotalCompBalance += SBase.Utils.SQLObjectGetDecimal(vDR[8]);
				}

				// This totals row is added even when there are no no-shows, and then both totals
				// are zero.
				vRow = this.mBuilder.NewRow(-1, Report.EntityTypeEnum.AuditLog, true);
				vReturnList.Add(vRow);
				// Seven blank cells place the totals under the eighth and ninth columns, the two
				// balance columns. The last three columns get no cells.
				vRow.Cells.Add(this.mBuilder.NewCell(""));
				vRow.Cells.Add(this.mBuilder.NewCell(""));
				vRow.Cells.Add(this.mBuilder.NewCell(""));
				vRow.Cells.Add(this.mBuilder.NewCell(""));
				vRow.Cells.Add(this.mBuilder.NewCell(""));
				vRow.Cells.Add(this.mBuilder.NewCell(""));
				vRow.Cells.Add(this.mBuilder.NewCell(""));
				vRow.Cells.Add(this.mBuilder.NewCell(vTotalGuestBalance.ToString(BelraBex.GarletorCache.ActiveVenue.CurrencySymbol + " #,##0.00"), -1, Report.EntityTypeEnum.AuditLog, false, false, "", "", 0, ReportBuilder.HorizontalAlignment.Right));
				vRow.Cells.Add(this.mBuilder.NewCell(vTotalCompBalance.ToString(BelraBex.GarletorCache.ActiveVenue.CurrencySymbol + " #,##0.00"), -1, Report.EntityTypeEnum.AuditLog, false, false, "", "", 0, ReportBuilder.HorizontalAlignment.Right));
			}
			catch (Exception ex)
			{
				// After the error is logged at Debug level, the rows built so far are returned. A
				// failure inside the loop means no totals row is added.
				SBase.Utils.WriteLog(ex, SBase.Utils.LogType.Debug);
			}

			return vReturnList;
		}
		#endregion
	}
}
