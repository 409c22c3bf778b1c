/*
 * Builds the "New Reservation" report, which lists active reservations whose created date falls in
 * a chosen date range, with one total row for the two balance columns. NewlyCreatedReport sets up
 * the report header and twelve columns, then asks NewResReport for the rows. NewResReport runs one
 * parameterised SQL query, turns each result row into twelve cells, and adds sums of both balance
 * columns. Both methods use the same ReportBuilder instance.
 */
using System;
using System.Collections.Generic;
using BelraBex;

namespace TorteBex.Reservations
{
	public class NewlyCreated
	{
		#region Member Variables

		/// <summary>
		/// Created once in the constructor and used by both methods to make every section, column,
		/// row and cell.
		/// </summary>
		ReportBuilder mBuilder;

		#endregion

		#region Constructor

		public NewlyCreated()
		{
			this.mBuilder = new ReportBuilder();
		}

		#endregion

		#region Reports

		/// <summary>
		/// The order of the columns added here has to match the order in which NewResReport adds
		/// cells to each row, because cells are lined up with columns by position.
		/// </summary>
		public BelraBex.Report NewlyCreatedReport(DateTime pStartDate, DateTime pEndDate)
		{
			List<string> vFilter = new List<string>();
			vFilter.Add("New Reservations");
			vFilter.Add("This report generates a list of reservations where the created date of the reservation falls between the user specified time period.");
			vFilter.Add("All details of the listed reservation are displayed on the report.");

			BelraBex.Report vReport = new BelraBex.Report("New Reservation", vFilter, pStartDate, pEndDate);
			
			Report.Section vSection = this.mBuilder.NewSection();

			vSection.Columns.Add(this.mBuilder.NewColumn("Folio", true, false));
			vSection.Columns.Add(this.mBuilder.NewColumn("Arrival", true, false));
			vSection.Columns.Add(this.mBuilder.NewColumn("Departure", true, false));
			vSection.Columns.Add(this.mBuilder.NewColumn("Guest", true, false));
			vSection.Columns.Add(this.mBuilder.NewColumn("Adults", true, false));
			vSection.Columns.Add(this.mBuilder.NewColumn("Children", true, false));
			vSection.Columns.Add(this.mBuilder.NewColumn("Booked By", true, false));
			// The two balance columns are right-aligned, and so are the balance cells NewResReport
			// creates for them.
			vSection.Columns.Add(this.mBuilder.NewColumn("Guest Balance", true, false, ReportBuilder.HorizontalAlignment.Right));
			vSection.Columns.Add(this.mBuilder.NewColumn("Company Balance", true, false, ReportBuilder.HorizontalAlignment.Right));
			vSection.Columns.Add(this.mBuilder.NewColumn("Username", true, false));
			vSection.Columns.Add(this.mBuilder.NewColumn("Business Source", true, false));
			vSection.Columns.Add(this.mBuilder.NewColumn("Date Created", true, false));

			// NewResReport catches and logs any query failure instead of throwing, so this section
			// can end up with only some rows or none.
			vSection.Rows.AddRange(this.NewResReport(pStartDate, pEndDate));

			vReport.AddSection(vSection);
			return vReport;
		}

		/// <summary>
		/// Each reservation becomes one row, followed by one extra row that holds the summed guest
		/// and company balances.
		/// </summary>
		private List<Report.Row> NewResReport(DateTime pStartdate, DateTime pEndDate)
		{
			List<Report.Row> vReturnList = new List<Report.Row>();

			// The contacts table name is looked up at run time and pasted into the SQL text. The
			// accounts table name is handled the same way further down.
			String vTableName2 = BelraBex.GarletorCache.GetSharedTableName("SdContacts");

			// The columns come back in this order: 0 ID, 1 arrival, 2 departure, 3 guest last
			// name, 4 adults, 5 the sum of the three child counts, 6 account name, 7 guest
			// balance, 8 company balance, 9 DateCreated. The two balances sum transactions that
			// have not been cancelled; rows with no AccountID count toward the guest balance and
			// rows with one count toward the company balance. Two columns share the alias "guest",
			// but the loop reads every value by index.
			String vSQLCommand = @"SELECT SdReservations.ReservationID,SdReservations.DateArrival,SdReservations.DateDepart,(SELECT ISNULL(" + vTableName2 + ".Lastname,'') FROM " + vTableName2 + " (NOLOCK) WHERE " + vTableName2 + ".Contactid=SdReservations.ContactID) AS guest,SdReservations.Adults,(SdReservations.Child1 + SdReservations.Child2 + SdReservations.Child3) AS children,(SELECT " + BelraBex.GarletorCache.GetSharedTableName("SdAccounts") + ".Name FROM " + BelraBex.GarletorCache.GetSharedTableName("SdAccounts") + " (NOLOCK) WHERE " + BelraBex.GarletorCache.GetSharedTableName("SdAccounts") + ".AccountID=SdReservations.Other_AccountID) AS account,(SELECT SUM(SdTransactions.Amount) FROM SdTransactions (NOLOCK) WHERE SdTransactions.ReservationID=SdReservations.ReservationID AND SdTransactions.Cancel_TransactionID IS NULL AND SdTransactions.AccountID IS NULL) AS guest,(SELECT SUM(SdTransactions.Amount) FROM SdTransactions (NOLOCK) WHERE SdTransactions.ReservationID=SdReservations.ReservationID AND SdTransactions.Cancel_TransactionID IS NULL AND SdTransactions.AccountID IS NOT NULL) AS comp,SdReservations.DateCreated";

			// Because this is a LEFT JOIN, a reservation with no matching referral row still
			// appears in the report, with a blank business source.
			vSQLCommand += ",(SELECT (ISNULL(SdUsers.Lastname,'') + ' ' + ISNULL(SdUsers.Firstname,'')) FROM SdUsers (NOLOCK) WHERE SdUsers.UserID=SdReservations.UserID) AS username,GarletorReferals.Name FROM SdReservations (NOLOCK) LEFT JOIN GarletorReferals (NOLOCK) ON GarletorReferals.ReferalID=SdReservations.ReferalID";

			// Both dates are passed as midnight values and both comparisons are inclusive. For a
			// start of 3 Mar and an end of 5 Mar, this matches DateCreated from 3 Mar 00:00 up to
			// and including 6 Mar 00:00.
			vSQLCommand += " WHERE SdReservations.DateCreated>=@DateDepart AND SdReservations.DateCreated<=@DateCreated";
			vSQLCommand +=
				" AND SdReservations.IsActive=" + DatabaseHandlers.DatabaseHandler.SQLBoolean(true);

			// Only active reservations are included, and any reservation with status ID 5 is left
			// out.
			vSQLCommand +=
				" AND SdReservations.ReservationStatusID <> " + 5.ToString();

			try
			{
				List<BelraBex.Structs.DBParam> vDBParams = new List<BelraBex.Structs.DBParam>();

				BelraBex.Structs.DBParam vDBParam = new BelraBex.Structs.DBParam();
				vDBParam.Name = "@DateDepart";
				vDBParam.DBType = System.Data.DbType.DateTime;
				// Cutting the time off the start date means a start value that includes a time of
				// day still takes in the whole first day.
				vDBParam.Value = pStartdate.Date;
				vDBParams.Add(vDBParam);

				vDBParam = new BelraBex.Structs.DBParam();
				vDBParam.Name = "@DateCreated";
				vDBParam.DBType = System.Data.DbType.DateTime;
				// One day is added to the end date to get midnight of the next day, which becomes
				// the upper bound in the query.
				vDBParam.Value = pEndDate.Date.AddDays(1).Date;
				vDBParams.Add(vDBParam);

				System.Data.DataSet vResults = HelperClass.GetDataSet2(vSQLCommand, vDBParams);

				System.Data.DataTable vTable = HelperClass.GetDataSetTable(vResults);

				Report.Row vRow;

				decimal vTotalGuestBalance=0, vTotalCompBalance=0;

				// Row values are read by column index, in the order set by the SELECT statement.
				foreach (System.Data.DataRow vDR in vTable.Rows)
				{
					vRow = this.mBuilder.NewRow();
					vRow.Cells.Add(this.mBuilder.NewCell(SBase.Utils.SQLObjectGetId(vDR[0]).ToString()));
					vRow.Cells.Add(this.mBuilder.NewCell(SBase.Utils.SQLObjectGetDateTime(vDR[1]).ToString("dd/MM/yyyy")));
					vRow.Cells.Add(this.mBuilder.NewCell(SBase.Utils.SQLObjectGetDateTime(vDR[2]).ToString("dd/MM/yyyy")));
					vRow.Cells.Add(this.mBuilder.NewCell(SBase.Utils.SQLObjectGetString(vDR[3])));

					// When SQLObjectGetId returns -1 the cell is left blank; otherwise the value
					// is converted to a 16-bit integer and shown.
					vRow.Cells.Add(this.mBuilder.NewCell(SBase.Utils.SQLObjectGetId(vDR[4]) == -1 ? "" : System.Convert.ToInt16(vDR[4]).ToString()));
					vRow.Cells.Add(this.mBuilder.NewCell(SBase.Utils.SQLObjectGetId(vDR[5]) == -1 ? "" : System.Convert.ToInt16(vDR[5]).ToString()));
					// If the account name is empty or only whitespace, the cell shows "Guest"
					// instead.
					if (SBase.Utils.SQLObjectGetString(vDR[6]).Trim() == "")
						vRow.Cells.Add(this.mBuilder.NewCell("Guest"));
					else
						vRow.Cells.Add(this.mBuilder.NewCell(SBase.Utils.SQLObjectGetString(vDR[6])));

					// The format string puts the venue's currency symbol, then a space, before the
					// amount. For example, 1234.5 shows as the symbol, a space and "1,234.50"
					// under a culture that uses commas to group digits.
					vRow.Cells.Add(this.mBuilder.NewCell(SBase.Utils.SQLObjectGetDecimal(vDR[7]).ToString(BelraBex.GarletorCache.ActiveVenue.CurrencySymbol + " #,##0.00"), -1, Report.EntityTypeEnum.AuditLog, false, false, "", "", 0, ReportBuilder.HorizontalAlignment.Right));
					vRow.Cells.Add(this.mBuilder.NewCell(SBase.Utils.SQLObjectGetDecimal(vDR[8]).ToString(BelraBex.GarletorCache.ActiveVenue.CurrencySymbol + " #,##0.00"), -1, Report.EntityTypeEnum.AuditLog, false, false, "", "", 0, ReportBuilder.HorizontalAlignment.Right));

					// These cells are taken out of query order, as 10, 11 and then 9, so they fit
					// the Username, Business Source and Date Created headers.
					vRow.Cells.Add(this.mBuilder.NewCell(SBase.Utils.SQLObjectGetString(vDR[10])));
					vRow.Cells.Add(this.mBuilder.NewCell(SBase.Utils.SQLObjectGetString(vDR[11])));
					vRow.Cells.Add(this.mBuilder.NewCell(SBase.Utils.SQLObjectGetDateTime(vDR[9]).ToString()));

					vReturnList.Add(vRow);

					// The totals add up the same decimal values that were just formatted into the
					// cells.
					vTotalGuestBalance += SBase.Utils.SQLObjectGetDecimal(vDR[7]);
					vTotalCompBalance += SBase.Utils.SQLObjectGetDecimal(vDR[8]);
				}

				// The totals row is added even when there are no reservations; in that case both
				// totals show zero.
				vRow = this.mBuilder.NewRow(-1, Report.EntityTypeEnum.AuditLog, true);
				vReturnList.Add(vRow);
				// Seven blank cells push the two totals into the eighth and ninth columns, Guest
				// Balance and Company Balance. The last three columns get no cells.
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
				// The error is logged at Debug level and whatever rows were built so far are
				// returned. If the failure happens inside the loop, no totals row is added.
				SBase.Utils.WriteLog(ex, SBase.Utils.LogType.Debug);
			}

			return vReturnList;
		}
		#endregion
	}
}
