/*
 * Builds a spreadsheet of invoice line items for accounts over a date range and then displays it.
 * Generate opens a new ClosedXML sheet, formats a text column and a currency column, writes a
 * title block, and builds SQL join and filter fragments that getInvTransactions splices into its
 * query. getInvTransactions then writes each invoice as a bold header, one row per line item and a
 * bold total row. The two methods share the mRow and mCol cursor fields, so getInvTransactions
 * keeps writing below the rows Generate has already filled.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using DatabaseHandlers;
using BelraBex;
using SBase;
using ShMSOffice;

namespace TorteBex.Companies
{
    public class ActiveCompanyInvoices
    {
        #region Declid
        /// <summary>
        /// Replaced by a new sheet on each Generate call, so rows from an earlier report are never
        /// mixed in.
        /// </summary>
        ClosedXML mExcelView;
        /// <summary>
        /// One-based column cursor; every row writes column 1 for text and column 2 for amounts.
        /// </summary>
        int mCol = 1;
        /// <summary>
        /// One-based row cursor that only moves down; each write uses it and then advances it.
        /// </summary>
        int mRow = 1;

        #endregion

        #region Generate
        /// <summary>
        /// Returns the result of getInvTransactions. An exception from that step escapes before
        /// showExcel runs, so the sheet is shown only after all rows are written.
        /// </summary>
        public bool Generate(DateTime pStartDate, DateTime pEndDate, bool pByEffective)
        {
            mExcelView = new ClosedXML("DetailedActiveAccountInvoices");
            // Resetting both cursors makes a repeated call start at the top-left of the new sheet
            // instead of where the last report stopped.
            mCol = mRow = 1;

            mCol = 1;
            // Column 1 uses text format "@" and width 40 for labels and comments; column 2 below
            // uses the sheet's currency format, right aligned, for amounts.
            mExcelView.setColFontSize(mCol, 8);
            mExcelView.setColWidth(mCol, 40);
            mExcelView.setColFormat(mCol, "@");
            mExcelView.setColAlignment(mCol, HorizontalAlignment.Left);

            mCol++;
            mExcelView.setColFontSize(mCol, 8);
            mExcelView.setColWidth(mCol, 15);
            mExcelView.setColFormat(mCol, mExcelView.getCurrencyFormat());
            mExcelView.setColAlignment(mCol, HorizontalAlignment.Right);

            // Row 1 holds the venue name in bold 10 point.
            mCol = 1;
            mExcelView.setRowFontBold(mRow);
            mExcelView.setRowFontSize(mRow, 10);
            mExcelView.setCellValue(mRow, mCol, GarletorCache.ActiveVenue.Name);

            // Two increments leave row 2 blank, so the title lands on row 3 and the "Generated on"
            // line on row 4.
            mRow++;
            mRow++;
            mCol = 1;
            mExcelView.setRowFontBold(mRow);
            mExcelView.setCellValue(mRow, mCol, "Active Company Invoices: " + pStartDate.Date.ToString("dd/MM/yyyy") + " to " + pEndDate.Date.ToString("dd/MM/yyyy"));
            mRow++;
            mExcelView.setRowFontBold(mRow);
            mExcelView.setCellValue(mRow, mCol, "Generated on " + DateTime.Now.ToString("dd/MM/yyyy  HH:mm:ss"));
            mRow++;
            // Row 5 is left empty, and the explanatory text then fills rows 6 to 10.
            mExcelView.setCellValue(mRow, mCol, "");
            mRow++;
            mExcelView.setCellValue(mRow, mCol, "This report lists all details contained on all invoices issued to all companies between a user defined time period. Invoices are listed in ascending order of Invoice number.");
            mRow++;
            mExcelView.setCellValue(mRow, mCol, "The report may be produced by Effective or Creation date.");
            mRow++;
            mExcelView.setCellValue(mRow, mCol, "Effective date is the date the invoice becomes effective and is normally the same as the capture date (i.e. the date the invoice was created), but may be changed to reflect a more accurate date.");
            mRow++;
            mExcelView.setCellValue(mRow, mCol, "The capture date may not be changed and is the date the invoice was created.");
            mRow++;
            mExcelView.setCellValue(mRow, mCol, "The report indicates each item that was on each of these invoices as well as their amounts and the total for each individual invoice.");

            // Moves to row 11, where the first invoice header is written with no blank row above
            // it.
            mRow++;
            // WhereStr begins with " AND " because getInvTransactions appends it directly after
            // the date filter.
            string WhereStr = "";
            string JoinStr =
                " LEFT OUTER JOIN " + GarletorCache.GetSharedTableName("SdAccounts") +
                " (NOLOCK) " +
                " ON " + GarletorCache.GetSharedTableName("SdAccounts") + ".AccountID = SdInvoices.AccountID" +
                " LEFT OUTER JOIN GarletorAccountTypes (NOLOCK) " +
                " ON " + GarletorCache.GetSharedTableName("SdAccounts") + ".AccountTypeID = GarletorAccountTypes.AccountTypeID " +
                "";

            // The accounts table is outer-joined, but these conditions test its AccountTypeID, so
            // an invoice with no matching account row fails the <> tests and is excluded along
            // with types 2 and 7.
            WhereStr = " AND " +
            " SdInvoices.AccountID IS NOT NULL " +
            " AND " + GarletorCache.GetSharedTableName("SdAccounts") + ".AccountTypeID <> " + 2 +
            " AND " + GarletorCache.GetSharedTableName("SdAccounts") + ".AccountTypeID <> " + 7 +
            "";

            // Passing false selects invoices that are not cancelled and also makes
            // getInvTransactions drop cancelled invoice-transaction links.
            bool lResult = getInvTransactions(pStartDate, pEndDate, WhereStr, JoinStr, false, pByEffective);
            mExcelView.showExcel();
            return lResult;
        }
        #endregion

        /// <summary>
        /// Runs a single query and streams its rows into the sheet, using a change of InvoiceID to
        /// start a new invoice block and flush the previous total.
        /// </summary>
        private bool getInvTransactions(DateTime pStartDate, DateTime pEndDate, string pWhereStr, string pJoinStr, bool pIsCancelled, bool pByEffective)
        {
            Boolean Result = false;
            Decimal TempAmount = 0;
            int LastID = 0;
            int InvID = 0;
            Decimal TotAmt = 0;
            String filterData = "";

            // pByEffective filters on IssueDate; otherwise the filter uses DateCreated.
            if (pByEffective)
                filterData = " SdInvoices.IssueDate >=@StartDate AND SdInvoices.IssueDate <=@EndDate ";
            else
                filterData = " SdInvoices.DateCreated >=@StartDate AND SdInvoices.DateCreated  <=@EndDate ";

            try
            {
                // Rows are read by position: 0 InvoiceID, 1 invoice comments, 2 DateCreated, 3
                // creator name, 7 transaction comments, 8 amount. Both subselects are named
                // UserName, so only position tells them apart. Ordering by InvoiceID first keeps
                // each invoice's lines together, which the group-break loop below needs.
                String SQLQuery =
                        "SELECT " +
                        "SdInvoices.InvoiceID, " +
                        "SdInvoices.Comments, " +
                        "SdInvoices.DateCreated, " +
                        " (SELECT (SdUsers.Firstname + ' ' + SdUsers.LastName) FROM SdUsers (NOLOCK) WHERE SdUsers.UserID=SdInvoices.UserID) AS UserName, " +
                        "SdInvoices.CancelDate, " +
                        " (SELECT (SdUsers.Firstname + ' ' + SdUsers.LastName) FROM SdUsers (NOLOCK) WHERE SdUsers.UserID=SdInvoices.Cancel_UserID) AS UserName, " +
                        "SdInvoices.CancelReason, " +
                        "SdTransactions.Comments, " +
                        "SxInvoiceTransaction.Amount " +
                        "FROM SdTransactions " +
                        "INNER JOIN SxInvoiceTransaction (NOLOCK) ON SxInvoiceTransaction.TransactionID = SdTransactions.TransactionID " +
                        "INNER JOIN SdInvoices (NOLOCK) ON SdInvoices.InvoiceID = SxInvoiceTransaction.InvoiceID" +
                         pJoinStr +
                        " WHERE SdInvoices.IsCancelled =  " + DatabaseHandler.SQLBoolean(pIsCancelled) +
                        " AND " + filterData + ""

                    + pWhereStr +
                    ((!pIsCancelled) ? " AND SxInvoiceTransaction.IsCancelled = " + DatabaseHandler.SQLBoolean(false) : "") +
                     " ORDER BY SdInvoices.InvoiceID," +
                     "SdTransactions.ProductID," +
                     "SdTransactions.LevyID, " +
                      "SdTransactions.ExpenseTypeID," +
                      "SdTransactions.PaymentTypeID";


                List<Structs.DBParam> Params = new List<Structs.DBParam>();
                Structs.DBParam PBParam;

                PBParam = new Structs.DBParam();
                PBParam.Name = "@StartDate";
                PBParam.DBType = System.Data.DbType.DateTime;
                // The start is truncated to midnight, so the whole first day is included.
                PBParam.Value = pStartDate.Date;
                Params.Add(PBParam);

                PBParam = new Structs.DBParam();
                PBParam.Name = "@EndDate";
                PBParam.DBType = System.Data.DbType.DateTime;
                // Sets the end to the last second of the end day. For example, 31/03/2024 14:00
                // becomes 31/03/2024 23:59:59, so the inclusive <= keeps every invoice from that
                // day.
                PBParam.Value = pEndDate.Date.AddDays(1).AddSeconds(-1);
                Params.Add(PBParam);

                System.Data.DataTable SQLResult = HelperClass.GetDataSetTable(HelperClass.GetDataSet2(SQLQuery, Params));

                foreach (System.Data.DataRow dr in SQLResult.Rows)
                {
                    // LastID starts at 0, so the first row always counts as a new invoice.
                    InvID = Utils.SQLObjectGetId(dr[0]);

                    if (InvID != LastID)
                    {
                        // No total is owed before the first invoice, so this block only closes off
                        // a previous group.
                        if (LastID != 0)
                        {
                            mCol = 1;
                            mExcelView.setRowFontBold(mRow);
                            mExcelView.setCellValue(mRow, mCol, "Total");
                            mCol++;
                            mExcelView.setCellValue(mRow, mCol, TotAmt);
                            mCol++;

                            TotAmt = 0;

                            // Two increments leave one blank row between an invoice's total and
                            // the next invoice header.
                            mRow++;
                            mRow++;
                        }


                        mCol = 1;
                        mExcelView.setRowFontBold(mRow);
                        mExcelView.setRowFontSize(mRow, 9);
                        mExcelView.setCellValue(mRow, mCol, "Invoice No. " + InvID);

                        mRow++;

                        // The second header line combines the invoice comments, its creation date
                        // and the creator's name, whichever date the report filters on.
                        mExcelView.setCellValue(mRow, mCol, Utils.SQLObjectGetString(dr[1]).Trim() + " - Generated on : " + Utils.SQLObjectGetDateTime(dr[2]).ToString("dd/MM/yyyy") + " - By: " + Utils.SQLObjectGetString(dr[3]).Trim());

                        mCol = 1;
                        mRow++;
                    }

                    mCol = 1;
                    mExcelView.setCellValue(mRow, mCol, Utils.SQLObjectGetString(dr[7]).Trim());
                    mCol++;
                    TempAmount = Utils.SQLObjectGetDecimal(dr[8]);
                    mExcelView.setCellValue(mRow, mCol, TempAmount);
                    mCol++;
                    // Example: lines of 100.00 and 50.50 on one invoice give TotAmt 150.50 in that
                    // invoice's Total row.
                    TotAmt += Utils.SQLObjectGetDecimal(dr[8]);

                    mRow++;

                    LastID = InvID;
                }

                // The loop only writes a total when the ID changes, so the last invoice's total is
                // flushed here. An empty result writes nothing below the title block.
                if (LastID != 0)
                {
                    mCol = 1;
                    mExcelView.setRowFontBold(mRow);
                    mExcelView.setCellValue(mRow, mCol, "Total");
                    mCol++;
                    mExcelView.setCellValue(mRow, mCol, TotAmt);
                    mCol++;

                    TotAmt = 0;

                    mRow++;
                    mRow++;
                }

                Result = true;
            }
            catch (Exception ex)
            {
                // The exception is wrapped with its own message and rethrown, so this method only
                // ever returns true to its caller.
                Result = false;
                throw new Exception(ex.Message, ex);
            }

            return Result;
        }
    }
}
