/*
 * Builds a one-section report listing reservations in a date range whose combined guest and
 * company balance is not zero, followed by a totals row. OutstandingBalancesReport creates the
 * report header and nine columns, then fills the rows from OutBalReport. OutBalReport reads
 * per-reservation balance records from SdhReservation.GetOutstandingBalanceReportData, formats
 * each kept record as a row and keeps running guest, company and grand totals. The ReportBuilder
 * held by the instance creates every section, column, row and cell. Cells in each row are added in
 * column order, so the two methods must be changed together.
 */
using System;
using System.Collections.Generic;
using System.Data;
using SBase;
using BelraBex;
using BelraBex.Structs;

namespace TorteBex.Reservations
{
    public class OutstandingBalances
    {
        /// <summary>
        /// Shared by both methods and set in the constructor, so OutBalReport can use it without a
        /// null check.
        /// </summary>
        private ReportBuilder mBuilder;

        public OutstandingBalances()
        {
            mBuilder = new ReportBuilder();
        }

        /// <summary>
        /// The same dates go to the Report constructor for its header and to OutBalReport for the
        /// rows, and the status code is passed through unchanged.
        /// </summary>
        public Report OutstandingBalancesReport(DateTime pStartDate, DateTime pEndDate, int pReservationStatus)
        {
            List<string> lDescription = new List<string>();
            lDescription.Add("Reservations with outstanding balances for a specified period");
            lDescription.Add("This report creates a list of all reservations that fall between a user specified time period that have outstanding balances due.");
            lDescription.Add("The report includes No Show bookings with outstanding balances.");

            Report rReport = new Report("Reservations with outstanding balances for a specified period", lDescription, pStartDate, pEndDate);

            Report.Section sSection = mBuilder.NewSection();

            // Each data row and the totals row add nine cells in this order, so a new column needs
            // a matching cell at the same position in both places.
            sSection.Columns.Add(mBuilder.NewColumn("Folio"));
            sSection.Columns.Add(mBuilder.NewColumn("Product"));
            sSection.Columns.Add(mBuilder.NewColumn("Arrival Date"));
            sSection.Columns.Add(mBuilder.NewColumn("Departure Date"));
            sSection.Columns.Add(mBuilder.NewColumn("Guest"));
            sSection.Columns.Add(mBuilder.NewColumn("Booked By"));
            sSection.Columns.Add(mBuilder.NewColumn("Guest Balance", ReportBuilder.HorizontalAlignment.HorizontalAlignment_Right));
            sSection.Columns.Add(mBuilder.NewColumn("Company Balnce", ReportBuilder.HorizontalAlignment.HorizontalAlignment_Right));
            sSection.Columns.Add(mBuilder.NewColumn("Total", ReportBuilder.HorizontalAlignment.HorizontalAlignment_Right));

            // If OutBalReport hits an exception, it returns the rows built so far, so the section
            // can be partial or lack its totals row.
            sSection.Rows.AddRange(OutBalReport(pStartDate, pEndDate, pReservationStatus));

            rReport.AddSection(sSection);

            return rReport;
        }

        /// <summary>
        /// Returns the data rows followed by one totals row; exceptions inside the try are logged
        /// rather than thrown.
        /// </summary>
        private List<Report.Row> OutBalReport(DateTime pStartdate, DateTime pEndDate, int pReservationStatus)
        {
            List<Report.Row> lRows = new List<Report.Row>();

            string sSelect = "SELECT ReservationID," +
                                "(SELECT Name + ' -  ' + Description FROM GarletorProducts WITH (NOLOCK) WHERE (ProductID = RES.ProductID))," +
                                "DateArrival," +
                                "DateDepart,(SELECT TOP (1) ISNULL(Firstname,'') + ' - ' + ISNULL(Lastname,'') FROM " + GarletorCache.GetSharedTableName("SdContacts") + " WITH (NOLOCK) WHERE (ContactID = RES.ContactID))," +
                                "(SELECT Name FROM " + GarletorCache.GetSharedTableName("SdAccounts") + " WITH (NOLOCK) WHERE (AccountID = RES.Other_AccountID))," +
                                "(SELECT SUM(SdTransactions.Amount) FROM SdTransactions (NOLOCK) WHERE SdTransactions.ReservationID=ReservationID AND SdTransactions.Cancel_TransactionID IS NULL AND SdTransactions.AccountID IS NULL) AS guest," +
                                "(SELECT SUM(SdTransactions.Amount) FROM SdTransactions (NOLOCK) WHERE SdTransactions.ReservationID=ReservationID AND SdTransactions.Cancel_TransactionID IS NULL AND SdTransactions.AccountID IS NOT NULL) AS comp " +
                                "FROM SdReservations RES WITH (NOLOCK) " +
                                "WHERE DateArrival <= @DateDepart AND DateDepart >= @DateArrival";

            try
            {
                List<DBParam> parameters = new List<DBParam>();
                Report.Row row; DBParam dbParam;

                dbParam = new DBParam();
                dbParam.Name = "@DateDepart";
                dbParam.DBType = DbType.DateTime;
                dbParam.Value = pEndDate.Date;
                parameters.Add(dbParam);

                dbParam = new DBParam();
                dbParam.Name = "@DateArrival";
                dbParam.DBType = DbType.DateTime;
                dbParam.Value = pStartdate.Date;
                parameters.Add(dbParam);

                // Supplies the report rows; the dates are passed with their time of day intact.
                List<OutstandingBalanceReportData> lData = BelraBex.SdhReservation.GetOutstandingBalanceReportData(pStartdate, pEndDate, pReservationStatus);

                DataSet lDataSet = HelperClass.GetDataSet2(sSelect, parameters);
                DataTable lDataTable = HelperClass.GetDataSetTable(lDataSet);
              
                // These start at zero, so an empty result still yields a totals row of zeros.
                decimal lGuestTotal = 0; decimal lCompanyTotal = 0; decimal lTotal = 0;

                // A null or empty list skips the loop, but the totals row below is still added.
                if (!lData.ListIsNullOrEmpty())
                {
                    foreach (OutstandingBalanceReportData lStruct in lData)
                    {
                        // For example, guest 120.50 and company -20.50 give 100.00. Guest 50 and
                        // company -50 give 0, so that reservation is left out even though each
                        // side is nonzero.
                        decimal lRowTotal = lStruct.BalanceCompany + lStruct.BalanceGuest;

                        if (!lRowTotal.IsZero())
                        {
                            row = mBuilder.NewRow();

                            row.Cells.Add(mBuilder.NewCell(lStruct.ReservationID.ToString()));
                            // Only an empty string is replaced; any other value goes to NewCell as
                            // it is.
                            row.Cells.Add(mBuilder.NewCell(lStruct.ProductName == "" ? "Not Specified" : lStruct.ProductName));
                            row.Cells.Add(mBuilder.NewCell(lStruct.DateArrival.ToString()));
                            row.Cells.Add(mBuilder.NewCell(lStruct.DateDepart.ToString()));
                            row.Cells.Add(mBuilder.NewCell(lStruct.GuestName == "" ? "None" : lStruct.GuestName));
                            row.Cells.Add(mBuilder.NewCell(lStruct.Company == "" ? "<Guest>" : lStruct.Company));
                            // The format puts the venue currency symbol and a space before the
                            // amount, with digit grouping and two decimals. For example, 1234.5
                            // becomes the symbol followed by 1,234.50 under a culture that groups
                            // with commas. Any zero-valued balance is first replaced by a plain 0.
                            row.Cells.Add(mBuilder.NewCell((lStruct.BalanceGuest == 0 ? 0 : lStruct.BalanceGuest).ToString(GarletorCache.ActiveVenue.CurrencySymbol + " #,##0.00"), ReportBuilder.HorizontalAlignment.HorizontalAlignment_Right));
                            row.Cells.Add(mBuilder.NewCell((lStruct.BalanceCompany == 0 ? 0 : lStruct.BalanceCompany).ToString(GarletorCache.ActiveVenue.CurrencySymbol + " #,##0.00"), ReportBuilder.HorizontalAlignment.HorizontalAlignment_Right));
                            row.Cells.Add(mBuilder.NewCell((lRowTotal == 0 ? 0 : lRowTotal).ToString(GarletorCache.ActiveVenue.CurrencySymbol + " #,##0.00"), ReportBuilder.HorizontalAlignment.HorizontalAlignment_Right));

                            lRows.Add(row);

                            // Only rows that were emitted are added here, so the totals row
                            // matches the sum of the listed rows.
                            lGuestTotal += lStruct.BalanceGuest == 0 ? 0.00m : lStruct.BalanceGuest;
                            lCompanyTotal += lStruct.BalanceCompany == 0 ? 0.00m : lStruct.BalanceCompany;
                            lTotal += lRowTotal;
                        }
                        
                    }
                }

                // This row is built with different arguments from the data rows and added to the
                // list before its cells are filled. The cells still appear because the list holds
                // the same row object.
                row = mBuilder.NewRow(-1, Report.EntityTypeEnum.EntityTypeEnum_None, true);
                lRows.Add(row);

                // The label and five blanks fill the six text columns, so the three totals line up
                // under the balance columns.
                row.Cells.Add(mBuilder.NewCell("Totals:"));
                row.Cells.Add(mBuilder.NewCell(""));
                row.Cells.Add(mBuilder.NewCell(""));
                row.Cells.Add(mBuilder.NewCell(""));
                row.Cells.Add(mBuilder.NewCell(""));
                row.Cells.Add(mBuilder.NewCell(""));
                row.Cells.Add(mBuilder.NewCell(lGuestTotal.ToString(GarletorCache.ActiveVenue.CurrencySymbol + " #,##0.00"), ReportBuilder.HorizontalAlignment.HorizontalAlignment_Right));
                row.Cells.Add(mBuilder.NewCell(lCompanyTotal.ToString(GarletorCache.ActiveVenue.CurrencySymbol + " #,##0.00"), ReportBuilder.HorizontalAlignment.HorizontalAlignment_Right));
                row.Cells.Add(mBuilder.NewCell(lTotal.ToString(GarletorCache.ActiveVenue.CurrencySymbol + " #,##0.00"), ReportBuilder.HorizontalAlignment.HorizontalAlignment_Right));
            }
            catch (Exception ex)
            {
                // The error is logged and swallowed, and the caller gets the rows built up to that
                // point.
                Utils.WriteLog(ex, Utils.LogType.LogType_Error);
            }
            
            return lRows;
        }
    }
}
