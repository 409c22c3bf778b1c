/*
 * Builds a report of active, non-conference-room reservations whose outstanding balance is not
 * zero, optionally narrowed to one reservation status. AllOutstandingBalancesReport sets up the
 * header and fourteen columns, then fills the single section with rows from AllOutBalancesReport.
 * That method composes one SQL statement with a correlated subquery per money column, runs it, and
 * turns each result row into cells. It then appends a totals row. The loop reads result fields by
 * index 0 to 14, so reordering the SELECT shifts every cell under a different heading. Both
 * methods use the one ReportBuilder held by the instance.
 */
#region Using Directives

using System;
using System.Collections.Generic;
using System.Data;
using DatabaseHandlers;
using SBase;
using BelraBex;
using BelraBex.Structs;

#endregion

namespace TorteBex.Reservations
{	
	#region AllOutstandingBalances

	public class AllOutstandingBalances
	{
        // for report building
        ReportBuilder mBuilder;

		/// <summary>
		/// Creates the builder once, so every section, column, row and cell in this report comes
		/// from the same instance.
		/// </summary>
		public AllOutstandingBalances()
		{
            mBuilder = new ReportBuilder();
		}
		
		/// <summary>
		/// pReservationStatus is passed straight to the row query: -1 keeps reservations of every
		/// status, and any other value keeps only those with that ReservationStatusID.
		/// </summary>
		public Report AllOutstandingBalancesReport(int pReservationStatus)
		{
            // header
            List<string> aHeader= new List<string>();
			aHeader.Add("All Reservations with outstanding balances");
			aHeader.Add("All active reservations between selected dates (not cancelled reservations).");
				
			// Start and end are both set to the moment of the call, since the query takes no date
			// range of its own.
			Report aReport = new Report("All Reservations with outstanding balances",aHeader,DateTime.Now,DateTime.Now);
			
			// columns
			Report.Section aSection = mBuilder.NewSection();
			aSection.Columns.Add(mBuilder.NewColumn("Folio", true, false, "", "", 0, 0, 0, BelraBex.ReportBuilder.HorizontalAlignment.Left));
			aSection.Columns.Add(mBuilder.NewColumn("Invoice", true, false, "", "", 0, 0, 0, BelraBex.ReportBuilder.HorizontalAlignment.Left));
			aSection.Columns.Add(mBuilder.NewColumn("Arrival Date", true, false, "", "", 0, 0, 0, BelraBex.ReportBuilder.HorizontalAlignment.Left));
			aSection.Columns.Add(mBuilder.NewColumn("Departure Date", true, false, "", "", 0, 0, 0, BelraBex.ReportBuilder.HorizontalAlignment.Left));
			aSection.Columns.Add(mBuilder.NewColumn("Company", true, false, "", "", 0, 0, 150, BelraBex.ReportBuilder.HorizontalAlignment.Left));
            aSection.Columns.Add(mBuilder.NewColumn("Guest", true, false, "", "", 0, 0, 0, BelraBex.ReportBuilder.HorizontalAlignment.Left));
            aSection.Columns.Add(mBuilder.NewColumn("Adults", true, false, "", "", 0, 0, 0, BelraBex.ReportBuilder.HorizontalAlignment.Center));
            aSection.Columns.Add(mBuilder.NewColumn("Children", true, false, "", "", 0, 0, 0, BelraBex.ReportBuilder.HorizontalAlignment.Center));
			aSection.Columns.Add(mBuilder.NewColumn("Sales(Charges)", true, false, "", "", 0, 0, 150, BelraBex.ReportBuilder.HorizontalAlignment.Right));
			aSection.Columns.Add(mBuilder.NewColumn("Expenses", true, false, "", "", 0, 0, 150, BelraBex.ReportBuilder.HorizontalAlignment.Right));
			aSection.Columns.Add(mBuilder.NewColumn("Gross Profit(excluding Tax)", true, false, "", "", 0, 0, 150, BelraBex.ReportBuilder.HorizontalAlignment.Right));
			aSection.Columns.Add(mBuilder.NewColumn("Payments Received", true, false, "", "", 0, 0, 150, BelraBex.ReportBuilder.HorizontalAlignment.Right));
			aSection.Columns.Add(mBuilder.NewColumn("Balance", true, false, "", "", 0, 0, 150, BelraBex.ReportBuilder.HorizontalAlignment.Right));
			aSection.Columns.Add(mBuilder.NewColumn("Remarks", true, false, "", "", 0, 0, 0, BelraBex.ReportBuilder.HorizontalAlignment.Left));

			// Columns are all added before the rows. If the query throws, AllOutBalancesReport
			// still returns its list (possibly empty), so the report keeps its header and columns.
			aSection.Rows.AddRange(AllOutBalancesReport(pReservationStatus));


			aReport.AddSection(aSection);

			// return report
			return aReport;
		}
		
		private List<Report.Row> AllOutBalancesReport(int pReservationStatus)
		{
            List<Report.Row> aReport = new List<Report.Row>();
 
			// Result columns by index: 0 ReservationID, 1 invoice, 2 arrival, 3 departure, 4 agent
			// account name, 5 guest name, 6 adults, 7 children (Child1+Child2+Child3), 8 sales, 9
			// expenses, 10 sales less Tax1, 11 expenses less Tax1, 12 payments received, 13
			// balance, 14 Remarks. Every subquery ties rows to the reservation the same way:
			// Conf_ReservationID when it is set, otherwise ReservationID. The invoice subquery
			// takes TOP 1 of the non-cancelled, non-proforma invoices without an ORDER BY.
			string strSQL=
				"SELECT ReservationID," +
				"(SELECT TOP 1 InvoiceID FROM SdInvoices (NOLOCK) WHERE IsCancelled=" + DatabaseHandler.SQLBoolean(false) + " AND IsProforma=" + DatabaseHandler.SQLBoolean(false) + " AND ((Conf_ReservationID IS NULL AND ReservationID=SdReservations.ReservationID) OR (Conf_ReservationID IS NOT NULL AND Conf_ReservationID=SdReservations.ReservationID)))," +
				"DateArrival," +
				"DateDepart," + 
				"(SELECT Name FROM " + SdlCache.GetSharedTableName("SdAccounts") + " (NOLOCK) WHERE (AccountID = SdReservations.Agent_AccountID))," +
				"(SELECT TOP (1) Firstname + ' ' + Lastname FROM " + SdlCache.GetSharedTableName("SdContacts") + " (NOLOCK) WHERE (ContactID = SdReservations.ContactID))," +
				"Adults," +				
				"(Child1 + Child2 + Child3)";

			// sales - charges
			strSQL += "," +
				"(SELECT SUM(SdTransactions.Amount) " + 
				" FROM SdTransactions AS SdTransactions (NOLOCK) " +
				" WHERE SdTransactions.VenueID = " + SdlCache.ActiveVenue.VenueID.ToString() +
				" AND SdTransactions.Cancel_TransactionID IS NULL" +
				" AND SdTransactions.ProductID IS NOT NULL" +
				" AND (SdTransactions.Conf_ReservationID IS NULL AND SdTransactions.ReservationID = SdReservations.ReservationID OR SdTransactions.Conf_ReservationID IS NOT NULL AND SdTransactions.Conf_ReservationID = SdReservations.ReservationID))";

			// expense
			strSQL += "," + 
				"(SELECT SUM(SdTransactions.Amount) " + 
				" FROM SdTransactions AS SdTransactions (NOLOCK) " +
				" WHERE SdTransactions.VenueID = " + SdlCache.ActiveVenue.VenueID.ToString() +
				" AND SdTransactions.Cancel_TransactionID IS NULL" +
				" AND SdTransactions.ExpenseTypeID IS NOT NULL" +
				" AND (SdTransactions.Conf_ReservationID IS NULL AND SdTransactions.ReservationID = SdReservations.ReservationID OR SdTransactions.Conf_ReservationID IS NOT NULL AND SdTransactions.Conf_ReservationID = SdReservations.ReservationID))";

			// sales - charges excluding Tax
			strSQL += "," +
				"(SELECT SUM(SdTransactions.Amount)-SUM(SdTransactions.Tax1) " + 
				" FROM SdTransactions AS SdTransactions (NOLOCK) " +
				" WHERE SdTransactions.VenueID = " + SdlCache.ActiveVenue.VenueID.ToString() +
				" AND SdTransactions.Cancel_TransactionID IS NULL" +
				" AND SdTransactions.ProductID IS NOT NULL" +
				" AND (SdTransactions.Conf_ReservationID IS NULL AND SdTransactions.ReservationID = SdReservations.ReservationID OR SdTransactions.Conf_ReservationID IS NOT NULL AND SdTransactions.Conf_ReservationID = SdReservations.ReservationID))";

			// expense excluding Tax
			strSQL += "," +
				"(SELECT SUM(SdTransactions.Amount)-SUM(SdTransactions.Tax1) " + 
				" FROM SdTransactions AS SdTransactions (NOLOCK) " +
				" WHERE SdTransactions.VenueID = " + SdlCache.ActiveVenue.VenueID.ToString() +
				" AND SdTransactions.Cancel_TransactionID IS NULL" +
				" AND SdTransactions.ExpenseTypeID IS NOT NULL" +
				" AND (SdTransactions.Conf_ReservationID IS NULL AND SdTransactions.ReservationID = SdReservations.ReservationID OR SdTransactions.Conf_ReservationID IS NOT NULL AND SdTransactions.Conf_ReservationID = SdReservations.ReservationID))";

			// Sums allocated, non-cancelled payment lines on non-cancelled invoices that have an
			// AccountID and belong to this reservation. It counts only transactions with no
			// ReservationID of their own and with a PaymentTypeID or ExpenseTypeID. Such
			// transactions are reached through the invoice they are allocated to rather than by a
			// reservation link. ISNULL makes the result 0 when nothing matches.
			string strSQLAllocated=
				"SELECT ISNULL(SUM(SxInvoiceTransaction.Amount), 0) " +
				"FROM SxInvoiceTransaction (NOLOCK) " +
				"INNER JOIN SdInvoices (NOLOCK) ON SxInvoiceTransaction.InvoiceID = SdInvoices.InvoiceID " +
				"INNER JOIN SdTransactions (NOLOCK) ON SxInvoiceTransaction.TransactionID = SdTransactions.TransactionID " +
				"WHERE (SdInvoices.AccountID IS NOT NULL) " +
				"AND ((SdInvoices.Conf_ReservationID IS NULL AND SdInvoices.ReservationID = SdReservations.ReservationID) " +
				"OR (SdInvoices.Conf_ReservationID IS NOT NULL AND SdInvoices.Conf_ReservationID = SdReservations.ReservationID)) " +
				"AND (SdInvoices.IsCancelled="+DatabaseHandler.SQLBoolean(false)+") " +
				"AND (SxInvoiceTransaction.IsCancelled="+DatabaseHandler.SQLBoolean(false)+") " +
				"AND (SxInvoiceTransaction.IsPayment="+DatabaseHandler.SQLBoolean(true)+") " +
				"AND (SxInvoiceTransaction.IsAllocated="+DatabaseHandler.SQLBoolean(true)+") " +
				"AND (SdTransactions.Cancel_TransactionID IS NULL) " +
				"AND (SdTransactions.ReservationID IS NULL) " +
				"AND ((SdTransactions.PaymentTypeID IS NOT NULL) OR (SdTransactions.ExpenseTypeID IS NOT NULL))";

			// payment received
			string strRec=
				"((SELECT ISNULL(SUM(SdTransactions.Amount), 0) " +
				"FROM SdTransactions AS SdTransactions (NOLOCK) " +
				" WHERE SdTransactions.VenueID = " + SdlCache.ActiveVenue.VenueID.ToString() +
				" AND SdTransactions.Cancel_TransactionID IS NULL" +
				" AND SdTransactions.PaymentTypeID IS NOT NULL" +
				" AND (SdTransactions.Conf_ReservationID IS NULL AND SdTransactions.ReservationID = SdReservations.ReservationID OR SdTransactions.Conf_ReservationID IS NOT NULL AND SdTransactions.Conf_ReservationID = SdReservations.ReservationID)) + (" + strSQLAllocated + "))";
					
			// Payments received (column 12) is the venue's direct payment total plus the allocated
			// total. Both halves are wrapped in ISNULL, so the sum is 0 rather than NULL when
			// either is empty. strRec is reused inside the balance expression below.
			strSQL += "," + strRec;
			
            // balance outstanding
			string strBalance=
				"((SELECT ISNULL(SUM(SdTransactions.Amount), 0) " +
				"FROM SdTransactions (NOLOCK) " +
				" WHERE ((SdTransactions.Conf_ReservationID IS NULL AND SdTransactions.ReservationID = SdReservations.ReservationID) OR (SdTransactions.Conf_ReservationID IS NOT NULL AND SdTransactions.Conf_ReservationID = SdReservations.ReservationID)) " +
				" AND SdTransactions.PaymentTypeID IS NULL" +
				" AND SdTransactions.Cancel_TransactionID IS NULL) + " + strRec + ")";

			// Balance (column 13) is the total of every non-cancelled, non-payment transaction
			// linked to the reservation, with no venue filter, plus the received total. For
			// example, 500 of charges and a received total of -300 would give 200.
			strSQL += "," + strBalance;
			
			// Remarks comes last, as column 14.
			strSQL += "," + "Remarks";
			
			// The balance expression is repeated in WHERE because the SELECT list has no alias
			// that WHERE could refer to. This drops zero-balance reservations before any row
			// reaches the client.
			strSQL +=
				" FROM SdReservations (NOLOCK) " +
				" WHERE IsConfRoom="+DatabaseHandler.SQLBoolean(false)+" AND IsActive="+DatabaseHandler.SQLBoolean(true)+" AND ("+strBalance+" <> 0)";
			
			// -1 is the "all statuses" value; the status is an int, so it is concatenated as
			// digits only.
			if(pReservationStatus!=-1){
				strSQL+=
					" AND ReservationStatusID="+pReservationStatus.ToString();	
			}

			// Declared outside the try and overwritten on each pass of the loop; they carry no
			// value from one reservation to the next.
			int invoiceID =-1;
			decimal salesCharges = 0;
			decimal priceWithoutTax = 0;
			try	
			{
                // execute sql
                List<DBParam> aParams = new List<DBParam>();
                // The list stays empty because every value is already concatenated into the SQL
                // text.
                DataTable aResult = HelperClass.GetDataSetTable(HelperClass.GetDataSet2(strSQL, aParams));

				Report.Row aRow;
				// totArrivals sums column 8 and totDepartures sums column 9. The totals row places
				// them under Sales(Charges) and Expenses, and totSalesCharges holds the running
				// Gross Profit figure.
				decimal totSalesCharges = 0;
				decimal totPaymentRec = 0;
				decimal totDepartures = 0;
				decimal totArrivals = 0;
				decimal totBalance = 0;

				// generate report				
				foreach(DataRow row in aResult.Rows)	
				{
					// A second zero test on the balance, on top of the SQL <> 0 filter. Rows that
					// SdlCache.IsZero treats as zero are dropped before any cell is built.
					if(SdlCache.IsZero(Utils.SQLObjectGetDecimal(row[13])))
					{
						continue;
					}
					
					// row
					aRow=mBuilder.NewRow(-1, Report.EntityTypeEnum.NotApplicable,false,false,"","",0,0);
                   
                    // cells					
                    aRow.Cells.Add(mBuilder.NewCell(Utils.SQLObjectGetId(row[0]).ToString(), -1, Report.EntityTypeEnum.NotApplicable, false, false, "", "", 0, BelraBex.ReportBuilder.HorizontalAlignment.Left));

					// Kept in a variable so the next cell can test it. Any id not above 0 is shown
					// as n/a.
					invoiceID = Utils.SQLObjectGetId(row[1]);

                    aRow.Cells.Add(mBuilder.NewCell(invoiceID>0? invoiceID.ToString():"n/a", -1, Report.EntityTypeEnum.NotApplicable, false, false, "", "", 0, BelraBex.ReportBuilder.HorizontalAlignment.Left));
                    aRow.Cells.Add(mBuilder.NewCell(Utils.SQLObjectGetDateTime(row[2]).ToString("dd/MM/yyyy"), -1, Report.EntityTypeEnum.NotApplicable, false, false, "", "", 0, BelraBex.ReportBuilder.HorizontalAlignment.Left));
                    aRow.Cells.Add(mBuilder.NewCell(Utils.SQLObjectGetDateTime(row[3]).ToString("dd/MM/yyyy"), -1, Report.EntityTypeEnum.NotApplicable, false, false, "", "", 0, BelraBex.ReportBuilder.HorizontalAlignment.Left));
                    // When the agent account name comes back empty, the Company cell reads <Guest>
                    // instead.
                    aRow.Cells.Add(mBuilder.NewCell(Utils.SQLObjectGetString(row[4])==""?"<Guest>":Utils.SQLObjectGetString(row[4]), -1, Report.EntityTypeEnum.NotApplicable, false, false, "", "", 0, BelraBex.ReportBuilder.HorizontalAlignment.Left));
                    aRow.Cells.Add(mBuilder.NewCell(Utils.SQLObjectGetString(row[5]), -1, Report.EntityTypeEnum.NotApplicable, false, false, "", "", 0, BelraBex.ReportBuilder.HorizontalAlignment.Left));
                    // A field that SQLObjectGetId reports as -1 becomes an empty cell; otherwise
                    // the value is converted to Int16 for display. The same rule applies to
                    // children on the next line.
                    aRow.Cells.Add(mBuilder.NewCell(Utils.SQLObjectGetId(row[6])==-1 ?"":Convert.ToInt16(row[6]).ToString(), -1, Report.EntityTypeEnum.NotApplicable, false, false, "", "", 0, BelraBex.ReportBuilder.HorizontalAlignment.Center));
                    aRow.Cells.Add(mBuilder.NewCell(Utils.SQLObjectGetId(row[7])==-1 ?"":Convert.ToInt16(row[7]).ToString(), -1, Report.EntityTypeEnum.NotApplicable, false, false, "", "", 0, BelraBex.ReportBuilder.HorizontalAlignment.Center));
					// The venue's currency symbol is placed in front of a custom numeric format.
					// For example, 1234.5 is rendered as the symbol, a space and 1,234.50.
					aRow.Cells.Add(mBuilder.NewCell(Utils.SQLObjectGetDecimal(row[8]).ToString(SdlCache.ActiveVenue.CurrencySymbol + " #,##0.00"), -1, Report.EntityTypeEnum.NotApplicable, false, false, "", "", 0, BelraBex.ReportBuilder.HorizontalAlignment.Right));
					aRow.Cells.Add(mBuilder.NewCell(Utils.SQLObjectGetDecimal(row[9]).ToString(SdlCache.ActiveVenue.CurrencySymbol + " #,##0.00"), -1, Report.EntityTypeEnum.NotApplicable, false, false, "", "", 0, BelraBex.ReportBuilder.HorizontalAlignment.Right));

                    // Gross Profit (excluding Tax)
                    salesCharges = Utils.SQLObjectGetDecimal(row[10]);
                    // Column 11 is the expense total less Tax1; column 10 read just above is the
                    // sales total less Tax1.
                    priceWithoutTax = Utils.SQLObjectGetDecimal(row[11]);
                    // Gross Profit is the plain sum of the two tax-exclusive totals, e.g. 1000 and
                    // -200 give 800. How stored expense amounts are signed decides whether they
                    // reduce it.
                    aRow.Cells.Add(mBuilder.NewCell((salesCharges + priceWithoutTax).ToString(SdlCache.ActiveVenue.CurrencySymbol + " #,##0.00"), -1, Report.EntityTypeEnum.NotApplicable, false, false, "", "", 0, BelraBex.ReportBuilder.HorizontalAlignment.Right));                    
                    aRow.Cells.Add(mBuilder.NewCell(Utils.SQLObjectGetDecimal(row[12]).ToString(SdlCache.ActiveVenue.CurrencySymbol + " #,##0.00"), -1, Report.EntityTypeEnum.NotApplicable, false, false, "", "", 0, BelraBex.ReportBuilder.HorizontalAlignment.Right));
                    aRow.Cells.Add(mBuilder.NewCell(Utils.SQLObjectGetDecimal(row[13]).ToString(SdlCache.ActiveVenue.CurrencySymbol + " #,##0.00"), -1, Report.EntityTypeEnum.NotApplicable, false, false, "", "", 0, BelraBex.ReportBuilder.HorizontalAlignment.Right));                    
                    aRow.Cells.Add(mBuilder.NewCell(Utils.SQLObjectGetString(row[14]), -1, Report.EntityTypeEnum.NotApplicable, false, false, "", "", 0, BelraBex.ReportBuilder.HorizontalAlignment.Left));

					aReport.Add(aRow);

					//totals
					totArrivals+=Utils.SQLObjectGetDecimal(row[8]);
					totDepartures+=Utils.SQLObjectGetDecimal(row[9]);
					// Accumulates the same sum shown in the Gross Profit cell, not column 8.
					totSalesCharges+=salesCharges+priceWithoutTax;
					totPaymentRec+=Utils.SQLObjectGetDecimal(row[12]);
                    totBalance += Utils.SQLObjectGetDecimal(row[13]);
				}


				// empty row
                aRow = mBuilder.NewRow(-1, Report.EntityTypeEnum.NotApplicable, true, false, "", "", 0, 0);
                // The totals row is added to the list first; its cells are filled in the lines
                // that follow.
                aReport.Add(aRow);
			
				// totals
                aRow.Cells.Add(mBuilder.NewCell("",-1,Report.EntityTypeEnum.NotApplicable,false,false,"","",0, BelraBex.ReportBuilder.HorizontalAlignment.Left));
                // Together with the line above, eight blank cells cover Folio through Children, so
                // the five totals line up under the money columns; no Remarks cell is added.
                aRow.Cells.Add(mBuilder.NewCell("",-1,Report.EntityTypeEnum.NotApplicable,false,false,"","",0, BelraBex.ReportBuilder.HorizontalAlignment.Left));
                aRow.Cells.Add(mBuilder.NewCell("",-1,Report.EntityTypeEnum.NotApplicable,false,false,"","",0, BelraBex.ReportBuilder.HorizontalAlignment.Left));
                aRow.Cells.Add(mBuilder.NewCell("",-1,Report.EntityTypeEnum.NotApplicable,false,false,"","",0, BelraBex.ReportBuilder.HorizontalAlignment.Left));
                aRow.Cells.Add(mBuilder.NewCell("",-1,Report.EntityTypeEnum.NotApplicable,false,false,"","",0, BelraBex.ReportBuilder.HorizontalAlignment.Left));
                aRow.Cells.Add(mBuilder.NewCell("",-1,Report.EntityTypeEnum.NotApplicable,false,false,"","",0, BelraBex.ReportBuilder.HorizontalAlignment.Left));
                aRow.Cells.Add(mBuilder.NewCell("",-1,Report.EntityTypeEnum.NotApplicable,false,false,"","",0, BelraBex.ReportBuilder.HorizontalAlignment.Left));
                aRow.Cells.Add(mBuilder.NewCell("",-1,Report.EntityTypeEnum.NotApplicable,false,false,"","",0, BelraBex.ReportBuilder.HorizontalAlignment.Left));
                aRow.Cells.Add(mBuilder.NewCell(totArrivals.ToString(SdlCache.ActiveVenue.CurrencySymbol + " #,##0.00"),-1,Report.EntityTypeEnum.NotApplicable,false,false,"","",0, BelraBex.ReportBuilder.HorizontalAlignment.Right));
                aRow.Cells.Add(mBuilder.NewCell(totDepartures.ToString(SdlCache.ActiveVenue.CurrencySymbol + " #,##0.00"),-1,Report.EntityTypeEnum.NotApplicable,false,false,"","",0, BelraBex.ReportBuilder.HorizontalAlignment.Right));
                aRow.Cells.Add(mBuilder.NewCell(totSalesCharges.ToString(SdlCache.ActiveVenue.CurrencySymbol + "  #,##0.00"),-1,Report.EntityTypeEnum.NotApplicable,false,false,"","",0, BelraBex.ReportBuilder.HorizontalAlignment.Right));
                aRow.Cells.Add(mBuilder.NewCell(totPaymentRec.ToString(SdlCache.ActiveVenue.CurrencySymbol + " #,##0.00"),-1,Report.EntityTypeEnum.NotApplicable,false,false,"","",0, BelraBex.ReportBuilder.HorizontalAlignment.Right));
                aRow.Cells.Add(mBuilder.NewCell(totBalance.ToString(SdlCache.ActiveVenue.CurrencySymbol + " #,##0.00"),-1,Report.EntityTypeEnum.NotApplicable,false,false,"","",0, BelraBex.ReportBuilder.HorizontalAlignment.Right));
			}
			catch(Exception x)
			{
                // Any failure is only logged. Rows appended before the exception stay in the list,
                // and the totals row is missing if the failure came before it.
                Utils.WriteLog(x, Utils.LogType.Exceptions);
			}

			// Returns the detail rows followed by the totals row, or whatever was built before a
			// failure.
			return aReport;
		}

	}
	#endregion

}
