/*
 * Builds the Meal Plan report. The public method writes the description lines, creates one section
 * with its column headers, and fills it with rows that the private method reads from the database.
 * A flag switches both steps together between two layouts: a detailed one with one row per
 * effective date, product and reservation plus guest details, and a summary one with one row per
 * product. The columns chosen in the first step must match the cells built in the second. The
 * private method queries non-cancelled transactions for meal-category products in the chosen days,
 * turns each result row into cells, keeps running totals and ends with a totals row.
 */
using System;
using System.Data;
using System.Collections.Generic;
using DatabaseHandlers;
using BelraBex;

namespace TorteBex.FrontDesk
{
	/// <summary>
	/// Holds one report builder, created in the constructor, which both methods use to make the
	/// section, its columns, rows and cells; no other state is kept between calls.
	/// </summary>
	public class MealPlan
    {
        #region Fields (1)

        // Fields
        private ReportBuilder mBuilder;
        #endregion Fields

        #region Constructors (1)

        // Constructors

        public MealPlan()
        {
            this.mBuilder = new ReportBuilder();
        }

        #endregion Constructors

        #region Methods (1)

        // Public Methods 
        public Report MealPlanReport(DateTime pStartDate, DateTime pEndDate, bool pDetailed)
        {
            // Only the third description line differs between the two layouts; the title, the
            // second line and the last line are identical.
            List<String> tmpDescription = new List<String>();
            if (pDetailed)
            {
                tmpDescription.Add("Meal Plan");
                tmpDescription.Add("This report lists products sold per Meal Category in between the user selected period.");
                tmpDescription.Add("The total quantity sold per Meal Category is displayed on the report.");
                tmpDescription.Add("Items are sorted according to the effective dates of the transactions.");
            }
            else
            {
                tmpDescription.Add("Meal Plan");
                tmpDescription.Add("This report lists products sold per Meal Category in between the user selected period.");
                tmpDescription.Add("This report displays the total quantity per meal category sold in between the user selected period");
                tmpDescription.Add("Items are sorted according to the effective dates of the transactions.");
            }
            //Temporary header
            Report tmpReport = new Report("Meal Plan", tmpDescription, pStartDate, pEndDate);
            //Temporary section
            Report.Section tmpSection = this.mBuilder.NewSection();
            //Add columns to the section header
            if (pDetailed)
            {
                // Nine detailed columns, in the same order as the cells PlanReport adds to each
                // data row and to its totals row; adding, removing or reordering a column here
                // needs the same change there, or values land under the wrong heading.
                tmpSection.Columns.Add(this.mBuilder.NewColumn("Effective Date", true, false, "", "", 0, 0, 0, ReportBuilder.HorizontalAlignment.Left));
                tmpSection.Columns.Add(this.mBuilder.NewColumn("Product Description", true, false, "", "", 0, 0, 0, ReportBuilder.HorizontalAlignment.Left));
                tmpSection.Columns.Add(this.mBuilder.NewColumn("Meal Category", true, false, "", "", 0, 0, 0, ReportBuilder.HorizontalAlignment.Left));
                tmpSection.Columns.Add(this.mBuilder.NewColumn("Room Number", true, false, "", "", 0, 0, 0, ReportBuilder.HorizontalAlignment.Left));
                tmpSection.Columns.Add(this.mBuilder.NewColumn("Folio", true, false, "", "", 0, 0, 0, ReportBuilder.HorizontalAlignment.Left));
                tmpSection.Columns.Add(this.mBuilder.NewColumn("First Name", true, false, "", "", 0, 0, 0, ReportBuilder.HorizontalAlignment.Left));
                tmpSection.Columns.Add(this.mBuilder.NewColumn("Last Name", true, false, "", "", 0, 0, 0, ReportBuilder.HorizontalAlignment.Left));
                tmpSection.Columns.Add(this.mBuilder.NewColumn("Quantity", true, false, "", "", 0, 0, 0, ReportBuilder.HorizontalAlignment.Center));
                tmpSection.Columns.Add(this.mBuilder.NewColumn("Amount", true, false, "", "", 0, 0, 0, ReportBuilder.HorizontalAlignment.Right));
            }
            else
            {
                // Four summary columns, matching the four cells of each summary data row and of
                // the summary totals row.
                tmpSection.Columns.Add(this.mBuilder.NewColumn("Product Description", true, false, "", "", 0, 0, 0, ReportBuilder.HorizontalAlignment.Left));
                tmpSection.Columns.Add(this.mBuilder.NewColumn("Meal Category", true, false, "", "", 0, 0, 0, ReportBuilder.HorizontalAlignment.Left));
                tmpSection.Columns.Add(this.mBuilder.NewColumn("Quantity", true, false, "", "", 0, 0, 0, ReportBuilder.HorizontalAlignment.Center));
                tmpSection.Columns.Add(this.mBuilder.NewColumn("Amount", true, false, "", "", 0, 0, 0, ReportBuilder.HorizontalAlignment.Right));
            }
                
            //Add the rows to the section
            tmpSection.Rows.AddRange(this.PlanReport(pStartDate, pEndDate, pDetailed));

            tmpReport.AddSection(tmpSection);
            return tmpReport;
        }
        #endregion Methods

        #region Methods (1)

        // Private Methods (1) 
        //Get all the information
        private List<Report.Row> PlanReport(DateTime pStartdate, DateTime pEndDate, bool pDetailed)
        {
            // Rows are collected in query order, and the list is returned even when the query
            // fails, then holding only the rows built before the failure.
            List<Report.Row> tmpRowList = new List<Report.Row>();

            String pReport = "";
            if (pDetailed)
            {
                // Detailed query: amount and quantity are summed per effective date, reservation
                // product, transaction product and reservation, so two transactions for the same
                // product on one reservation and effective date become one row. The inner join to
                // reservations drops transactions without one. The columns are read by position
                // below, so this order is binding: product, meal category, amount, quantity, name
                // of the reservation's product, reservation, effective date, contact.
                pReport = @"SELECT  SdTransactions.ProductID,
                                    (SELECT MealCategoryID from SdlProducts (nolock) WHERE SdTransactions.ProductID = SdlProducts.ProductID) as mealCategory,
                                    SUM(SdTransactions.Amount),
                                    SUM(SdTransactions.Quantity),
                                    (SELECT RM.Name FROM SdlProducts RM WHERE RM.ProductID=SdReservations.ProductID),
                                    SdTransactions.ReservationID,
                                    SdTransactions.DateEffective,
                                    (SELECT ContactID FROM SdReservations (nolock) WHERE ReservationID=SdTransactions.ReservationID)
                            FROM SdTransactions (nolock)
                            INNER JOIN SdlProducts (nolock) ON (SdTransactions.ProductID = SdlProducts.ProductID)
                            INNER JOIN SdReservations (nolock) ON SdReservations.ReservationID = SdTransactions.ReservationID
                            WHERE SdTransactions.DateEffective >= @DateArrival AND SdTransactions.DateEffective < @DateDepart
                            AND SdTransactions.ProductID IS NOT NULL AND SdTransactions.Cancel_TransactionID IS NULL 
                            AND SdlProducts.MealCategoryID > 0
                            GROUP BY SdTransactions.DateEffective,SdReservations.ProductID, SdTransactions.ProductID,SdTransactions.ReservationID
                            ORDER BY SdTransactions.DateEffective";
            }
            else
            {
                // Summary query: grouping by product alone gives each product once, with its total
                // amount and quantity over the whole period, ordered by meal category. There is no
                // join to reservations here, so the explicit ReservationID IS NOT NULL test is
                // what keeps out transactions without a reservation.
                pReport = @"SELECT SdTransactions.ProductID,
                                   (SELECT MealCategoryID from SdlProducts (nolock) WHERE SdTransactions.ProductID = SdlProducts.ProductID) as mealCategory,
                                   SUM(SdTransactions.Amount),
                                   SUM(SdTransactions.Quantity)
                            FROM SdTransactions (nolock)
                            INNER JOIN SdlProducts (nolock) ON (SdTransactions.ProductID = SdlProducts.ProductID)
                            WHERE SdTransactions.DateEffective >= @DateArrival AND SdTransactions.DateEffective < @DateDepart
                            AND SdTransactions.ProductID IS NOT NULL AND SdTransactions.Cancel_TransactionID IS NULL
                            AND SdTransactions.ReservationID IS NOT NULL
                            AND SdlProducts.MealCategoryID > 0
                            GROUP BY SdTransactions.ProductID
                            ORDER BY mealcategory";
            }
            // Any exception from the query, a lookup or formatting is caught and logged below
            // instead of reaching the caller.
            try
            {
                //Parameters
                List<Structs.DBParam> pParameters = new List<Structs.DBParam>();
                Report.Row tmpRow;
                int x;
                // Defaults for the per-row values; each is overwritten from the result row before
                // use, while the two totals start at zero and grow over the whole run.
                DateTime pDateEffective = DateTime.Today;
                int pProductID = -1;
                int pMealCatID = -1;
                int pReservationID = -1;
                int pContactId = -1;
                String pContactName = "";
                decimal pAmount = 0;
                int pQuantity = 0;
                decimal pTotalAmnt = 0;
                int pTotalQuantity = 0;
                Structs.DBParam param = new Structs.DBParam();
                // Parameter names must match the @DateArrival and @DateDepart placeholders used in
                // both query texts.
                param.Name = "@DateArrival";
                param.DBType = System.Data.DbType.DateTime;
                // Only the date part is passed; the end bound is midnight after the end day and
                // is compared exclusively, so the whole end day is counted.
                param.Value = pStartdate.Date;
                pParameters.Add(param);
                param = new Structs.DBParam();
                param.Name = "@DateDepart";
                param.DBType = System.Data.DbType.DateTime;
                // With start and end on the same day, the window is exactly that day: from its
                // midnight up to, but not including, the next midnight.
                param.Value = pEndDate.Date.AddDays(1);
                pParameters.Add(param);
                // The result table comes from these two helper calls; the loop below relies on its
                // rows arriving in the query's ORDER BY order.
                DataSet dset = HelperClass.GetDataSet2(pReport, pParameters);
                DataTable dt = HelperClass.GetDataSetTable(dset);
                foreach (DataRow dRow in dt.Rows)
                {
                    if (pDetailed)
                    {
                        // x walks the result columns by position, one increment per read, so the
                        // reads must follow the SELECT order of the detailed query exactly.
                        x = 0;
                        pProductID = SBase.Utils.SQLObjectGetId(dRow[x++]);
                        pMealCatID = SBase.Utils.SQLObjectGetId(dRow[x++]);
                        pAmount = SBase.Utils.SQLObjectGetDecimal(dRow[x++]);
                        pQuantity = SBase.Utils.SQLObjectGetId(dRow[x++]);
                        // Despite the variable name, the fifth column holds the Name of the
                        // product linked to the reservation; trimmed, it fills the Room Number
                        // column.
                        pContactName = SBase.Utils.SQLObjectGetString(dRow[x++]);
                        pReservationID = SBase.Utils.SQLObjectGetId(dRow[x++]);
                        pDateEffective = SBase.Utils.SQLObjectGetDateTime(dRow[x++]);
                        pContactId = SBase.Utils.SQLObjectGetId(dRow[x++]);

                        // Totals grow with every data row added, so the totals row equals the sum
                        // of the rows shown above it.
                        pTotalAmnt += pAmount;
                        pTotalQuantity += pQuantity;

                        // Data rows are created with the third argument false; only the totals row
                        // sets it to true.
                        tmpRow = this.mBuilder.NewRow(-1, Report.EntityTypeEnum.Unknown, false, false, "", "", 0, 0);
                        // The effective date is printed as day, month and four-digit year, and any
                        // time part is dropped.
                        tmpRow.Cells.Add(this.mBuilder.NewCell(pDateEffective.ToString("dd/MM/yyyy"), -1, Report.EntityTypeEnum.Unknown, false, false, "", "", 0, ReportBuilder.HorizontalAlignment.Left));
                        tmpRow.Cells.Add(this.mBuilder.NewCell(BelraBex.SdhProducts.GetProductDescription(pProductID), -1, Report.EntityTypeEnum.Unknown, false, false, "", "", 0, ReportBuilder.HorizontalAlignment.Left));
                        tmpRow.Cells.Add(this.mBuilder.NewCell(BelraBex.SdlMealCategories.GetMealDescription(pMealCatID), -1, Report.EntityTypeEnum.Unknown, false, false, "", "", 0, ReportBuilder.HorizontalAlignment.Left));
                        tmpRow.Cells.Add(this.mBuilder.NewCell(pContactName.Trim(), -1, Report.EntityTypeEnum.Unknown, false, false, "", "", 0, ReportBuilder.HorizontalAlignment.Left));
                        // A reservation id of -1 is shown as an empty Folio cell instead of the
                        // number.
                        tmpRow.Cells.Add(this.mBuilder.NewCell((pReservationID == -1) ? "" : pReservationID.ToString(), -1, Report.EntityTypeEnum.Unknown, false, false, "", "", 0, ReportBuilder.HorizontalAlignment.Left));
                        // First and last name are looked up from the contact id in the last query
                        // column, with one pair of lookups per row.
                        tmpRow.Cells.Add(this.mBuilder.NewCell(SdlContact.GetFirstName(pContactId), -1, Report.EntityTypeEnum.Unknown, false, false, "", "", 0, ReportBuilder.HorizontalAlignment.Left));
                        tmpRow.Cells.Add(this.mBuilder.NewCell(SdlContact.GetLastName(pContactId), -1, Report.EntityTypeEnum.Unknown, false, false, "", "", 0, ReportBuilder.HorizontalAlignment.Left));
                        tmpRow.Cells.Add(this.mBuilder.NewCell(pQuantity.ToString(), -1, Report.EntityTypeEnum.Unknown, false, false, "", "", 0, ReportBuilder.HorizontalAlignment.Center));
                        // The amount is printed as the venue's currency symbol, a space and two
                        // decimals with group separators, so 1234.5 becomes the symbol followed by
                        // " 1,234.50"; the separators follow the current culture.
                        tmpRow.Cells.Add(this.mBuilder.NewCell(pAmount.ToString(SdlCache.ActiveVenue.CurrencySymbol + " #,##0.00"), -1, Report.EntityTypeEnum.Unknown, false, false, "", "", 0, ReportBuilder.HorizontalAlignment.Right));
                        tmpRowList.Add(tmpRow);
                    }
                    else
                    {
                        // Summary rows use only the first four query columns, read from the same
                        // positions as in the detailed branch.
                        x = 0;
                        pProductID = SBase.Utils.SQLObjectGetId(dRow[x++]);
                        pMealCatID = SBase.Utils.SQLObjectGetId(dRow[x++]);
                        pAmount = SBase.Utils.SQLObjectGetDecimal(dRow[x++]);
                        pQuantity = SBase.Utils.SQLObjectGetId(dRow[x++]);
                        pTotalAmnt += pAmount;
                        pTotalQuantity += pQuantity;

                        tmpRow = this.mBuilder.NewRow(-1, Report.EntityTypeEnum.Unknown, false, false, "", "", 0, 0);
                        tmpRow.Cells.Add(this.mBuilder.NewCell(BelraBex.SdhProducts.GetProductDescription(pProductID), -1, Report.EntityTypeEnum.Unknown, false, false, "", "", 0, ReportBuilder.HorizontalAlignment.Left));
                        tmpRow.Cells.Add(this.mBuilder.NewCell(BelraBex.SdlMealCategories.GetMealDescription(pMealCatID), -1, Report.EntityTypeEnum.Unknown, false, false, "", "", 0, ReportBuilder.HorizontalAlignment.Left));
                        tmpRow.Cells.Add(this.mBuilder.NewCell(pQuantity.ToString(), -1, Report.EntityTypeEnum.Unknown, false, false, "", "", 0, ReportBuilder.HorizontalAlignment.Center));
                        tmpRow.Cells.Add(this.mBuilder.NewCell(pAmount.ToString(SdlCache.ActiveVenue.CurrencySymbol + " #,##0.00"), -1, Report.EntityTypeEnum.Unknown, false, false, "", "", 0, ReportBuilder.HorizontalAlignment.Right));
                        tmpRowList.Add(tmpRow);
                    }
                }

                // The totals row is appended after the loop, so it comes last; it is added even
                // when the query returned no rows, then showing 0 and a zero amount.
                if (pDetailed)
                {
                    // A row consisting of the totals
                    tmpRow = this.mBuilder.NewRow(-1, Report.EntityTypeEnum.Unknown, true, false, "", "", 0, 0);
                    tmpRowList.Add(tmpRow);
                    tmpRow.Cells.Add(this.mBuilder.NewCell("", -1, Report.EntityTypeEnum.Unknown, false, false, "", "", 0, ReportBuilder.HorizontalAlignment.Left));
                    tmpRow.Cells.Add(this.mBuilder.NewCell("", -1, Report.EntityTypeEnum.Unknown, false, false, "", "", 0, ReportBuilder.HorizontalAlignment.Left));
                    tmpRow.Cells.Add(this.mBuilder.NewCell("", -1, Report.EntityTypeEnum.Unknown, false, false, "", "", 0, ReportBuilder.HorizontalAlignment.Left));
                    tmpRow.Cells.Add(this.mBuilder.NewCell("", -1, Report.EntityTypeEnum.Unknown, false, false, "", "", 0, ReportBuilder.HorizontalAlignment.Left));
                    tmpRow.Cells.Add(this.mBuilder.NewCell("", -1, Report.EntityTypeEnum.Unknown, false, false, "", "", 0, ReportBuilder.HorizontalAlignment.Left));
                    tmpRow.Cells.Add(this.mBuilder.NewCell("", -1, Report.EntityTypeEnum.Unknown, false, false, "", "", 0, ReportBuilder.HorizontalAlignment.Left));
                    // Six blank cells put the label under Last Name and the two totals under
                    // Quantity and Amount, nine cells in all to match the nine detailed columns.
                    tmpRow.Cells.Add(this.mBuilder.NewCell("Totals", -1, Report.EntityTypeEnum.Unknown, false, false, "", "", 0, ReportBuilder.HorizontalAlignment.Left));
                    tmpRow.Cells.Add(this.mBuilder.NewCell(pTotalQuantity.ToString(), -1, Report.EntityTypeEnum.Unknown, false, false, "", "", 0, ReportBuilder.HorizontalAlignment.Center));
                    tmpRow.Cells.Add(this.mBuilder.NewCell(pTotalAmnt.ToString(SdlCache.ActiveVenue.CurrencySymbol + " #,##0.00"), -1, Report.EntityTypeEnum.Unknown, false, false, "", "", 0, ReportBuilder.HorizontalAlignment.Right));
                }
                else
                {
                    // A row consisting of the totals
                    tmpRow = this.mBuilder.NewRow(-1, Report.EntityTypeEnum.Unknown, true, false, "", "", 0, 0);
                    tmpRowList.Add(tmpRow);
                    // One blank cell under Product Description, the label under Meal Category,
                    // then the two totals: four cells for the four summary columns.
                    tmpRow.Cells.Add(this.mBuilder.NewCell("", -1, Report.EntityTypeEnum.Unknown, false, false, "", "", 0, ReportBuilder.HorizontalAlignment.Left));
                    tmpRow.Cells.Add(this.mBuilder.NewCell("Totals", -1, Report.EntityTypeEnum.Unknown, false, false, "", "", 0, ReportBuilder.HorizontalAlignment.Left));
                    tmpRow.Cells.Add(this.mBuilder.NewCell(pTotalQuantity.ToString(), -1, Report.EntityTypeEnum.Unknown, false, false, "", "", 0, ReportBuilder.HorizontalAlignment.Center));
                    tmpRow.Cells.Add(this.mBuilder.NewCell(pTotalAmnt.ToString(SdlCache.ActiveVenue.CurrencySymbol + " #,##0.00"), -1, Report.EntityTypeEnum.Unknown, false, false, "", "", 0, ReportBuilder.HorizontalAlignment.Right));
                }
            }
            catch (Exception exc)
            {
                // The failure is logged at Notify level and swallowed; the report is still built
                // from the rows made so far, which may lack the totals row.
                SBase.Utils.WriteLog(exc, SBase.Utils.LogType.Notify);
            }
            return tmpRowList;
        }

        #endregion Methods
    }
}
