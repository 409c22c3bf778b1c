/*
 * Builds the day-end accounting summary export: header labels from the opening and closing
 * balances, then an ordered list of display rows. The row sections run in this order: Sales with
 * Levies, Expenses with Credit Notes, Total Revenue, Payments (Deposits, Other Payments, Payments
 * Made), and, for CloseAndPost, Other and Grand Total. Supplier purchase (GRV) rows follow. Each
 * section is staged in scratch lists and copied into the final list only when it holds more than
 * its fixed header, spacer and total rows. Amounts come from the partial class's balance helpers,
 * called once per distinct GL code and tax rate. Running totals are carried forward into Total
 * Revenue and Grand Total.
 */
using BaseClasses;
using System;
using System.Collections.Generic;
using System.Linq;

namespace BelraBex
{
    #region Report Classes

    public partial class DayEndAnalysisClass
    {
        #region Accounting Summary Export

        /// <summary>
        /// Returns a model whose Labels hold the formatted balances, close date and recon number,
        /// and whose Rows hold the report lines in display order. pReconID is written into the
        /// labels and passed to every filter and balance helper. AccountingType switches several
        /// filters, decides which sections appear and decides whether AdjustNegativeAmount flips
        /// signs. If there are no transactions and no GRV invoices, Rows is an empty list and only
        /// the labels are filled.
        /// </summary>
        public static AccountingSummaryExportModel AccountingSummaryExportPrintReport(Structs.AccountingExportStruct ReportData, int pReconID, Enums.ReportAccountingType AccountingType)
        {
            // The model stays empty until the very end of the try block, so if anything throws
            // before then, no partly built model is returned.
            var retValue = new AccountingSummaryExportModel();
            // rows is the final output list, and the only list that ends up in the model. rows2
            // and subRows are staging lists. A section or subsection is built in one of them and
            // copied into rows (or into rows2) only if it gained detail lines beyond its fixed
            // rows.
            var rows = new List<AccountingSummaryExportRow>();
            var rows2 = new List<AccountingSummaryExportRow>();
            var subRows = new List<AccountingSummaryExportRow>();
            var row = new AccountingSummaryExportRow();

            var labels = new AccountingSummaryExportLabel();

            // A single TagStruct variable is reused. Each row gets a freshly constructed tag
            // before assignment, so rows never share tag state through this variable.
            DayEndAnalysisClass.TagStruct tag;

            try
            {
                // Both balances go through the same formatter used for every amount cell in the
                // rows, so labels and rows format numbers the same way.
                labels.OpenBalanceLabel = formatStringForDayEnd(ReportData.Balances.OpeningBalance);
                labels.CloseBalanceLabel = formatStringForDayEnd(ReportData.Balances.ClosingBalance);
                // The close date is rendered as a two-digit day, abbreviated month name and
                // four-digit year, using the current culture's month names.
                labels.CloseDateLabel = ReportData.Balances.CloseDate.ToString("dd MMM yyyy");
                labels.CloseNoLabel = pReconID.ToString();

                // The transaction-driven sections (Sales through Grand Total) are built only when
                // there is at least one transaction or GRV invoice. When only GRV invoices exist,
                // this block still runs and produces the fixed rows, such as Total Revenue with
                // zero amounts.
                if ((ReportData.Transactions != null && ReportData.Transactions.Count > 0) || // Sales / Expenses / Payments 
                    ReportData.GRVInvoices != null && ReportData.GRVInvoices.Count > 0)         // Purchases
                {
                    // The venue is read once here and read again inside the deposit loop if it was
                    // null, so a venue that becomes available later can still supply the deposit
                    // name.
                    var activeVenue = GarletorCache.ActiveVenue;
                    // taxPercents collects every distinct tax rate found on the transactions, in
                    // first-seen order. Each per-GL-code loop below asks the balance helper once
                    // per rate, so one GL code can produce one row per rate.
                    List<Double> taxPercents = new List<Double>(); ;
                    List<Int32> invTrans = new List<Int32>(); ;

                    if (ReportData.Transactions != null && ReportData.Transactions.Count > 0)
                    {
                        // Example: transactions with rates 15, 15 and 0 give taxPercents = [15,
                        // 0]. Every qualifying GL code is then queried at 15 and at 0, and rows
                        // are kept only for the rates whose included amount is non-zero.
                        for (int i = 0; i < ReportData.Transactions.Count; i++)
                        {
                            if (!taxPercents.Contains(ReportData.Transactions[i].TaxPercentage))
                            {
                                taxPercents.Add(ReportData.Transactions[i].TaxPercentage);
                            }
                            // Invoice IDs are gathered only for CloseAndPost, only when positive,
                            // and without duplicates.
                            if (AccountingType == Enums.ReportAccountingType.CloseAndPost &&
                                ReportData.Transactions[i].InvoiceID > 0 &&
                                !invTrans.Contains(ReportData.Transactions[i].InvoiceID))
                            {
                                invTrans.Add(ReportData.Transactions[i].InvoiceID);
                            }
                        }
                    }

                    // With no transactions (the GRV-only case), a single 0% rate is added so that
                    // the rate loops still run exactly once.
                    if (taxPercents.Count <= 0) taxPercents.Add(0);

                    rows2 = new List<AccountingSummaryExportRow>();
                    subRows = new List<AccountingSummaryExportRow>();

                    // A bold row with an empty GL code and no amounts serves as a blank spacer
                    // line. The same pattern appears before each section.
                    row = new AccountingSummaryExportRow();

                    tag = new DayEndAnalysisClass.TagStruct();
                    tag.GLCode = string.Empty;

                    row.FontBold = true;
                    row.Tag = tag;
                    rows2.Add(row);
                    // allSalesTotal and allSalesTax accumulate the included and tax amounts of the
                    // Sales/Levies section and the Expenses/Credit Notes section. Their sum forms
                    // the Total Revenue row, and allSalesTotal alone seeds grandTotal.
                    decimal allSalesTotal = 0, allSalesTax = 0;

                    // The Sales header is the second fixed row in rows2 after the spacer, which is
                    // why the copy check below requires more than two rows.
                    row = new AccountingSummaryExportRow();
                    row.Debtor = "Sales";

                    tag = new DayEndAnalysisClass.TagStruct();
                    tag.GLCode = "Sales";

                    row.Tag = tag;

                    row.FontBold = true;
                    rows2.Add(row);

                    // usedGLSales makes each GL code contribute rows only once per section.
                    // salesTotal and salesTax are the running section totals and are shared with
                    // the Levies part that follows.
                    var usedGLSales = new List<string>();
                    var salesTotal = decimal.Zero;
                    var salesTax = decimal.Zero;
                    var salesExcl = decimal.Zero;

                    if (ReportData.Transactions != null && ReportData.Transactions.Count > 0)
                    {
                        for (int i = 0; i < ReportData.Transactions.Count; i++)
                        {
                            // isSales decides, per transaction, whether it belongs in the Sales
                            // section for this recon and accounting type. Transactions it rejects
                            // are skipped before any GL code is recorded.
                            if (!isSales(ReportData.Transactions[i], pReconID, AccountingType)) continue;

                            // Only the first qualifying transaction of a GL code triggers the
                            // balance lookup. That same transaction's GLDescription, ExpenseTypeID
                            // and AdjustNegativeAmount are then used for all of that GL code's
                            // rows.
                            if (!usedGLSales.Contains(ReportData.Transactions[i].GLCode))
                            {
                                usedGLSales.Add(ReportData.Transactions[i].GLCode);

                                for (int j = 0; j < taxPercents.Count; j++)
                                {
                                    var incl = decimal.Zero;
                                    var tax = decimal.Zero;

                                    // getSalesBalances fills incl (amount including tax) and tax
                                    // for one GL code at one rate. It receives the whole report
                                    // data, accounting type and recon ID so it can apply its own
                                    // selection.
                                    getSalesBalances(ReportData.Transactions[i].GLCode, taxPercents[j], out incl, out tax,
                                        ReportData, AccountingType, pReconID);

                                    // Rate and GL code combinations with a zero included amount
                                    // produce no row and add nothing to the totals.
                                    if (incl != decimal.Zero)
                                    {
                                        // Only in CloseAndPost, and only when the GL code's first
                                        // qualifying transaction has AdjustNegativeAmount set, are
                                        // both included and tax amounts negated. Example: incl
                                        // 115, tax 15 becomes -115 and -15.
                                        if (
                                            (AccountingType == Enums.ReportAccountingType.CloseAndPost) &&
                                            ReportData.Transactions[i].AdjustNegativeAmount)
                                        {
                                            incl *= decimal.MinusOne;
                                            tax *= decimal.MinusOne;
                                        }
                                        // Section totals are built from the possibly negated
                                        // values, so the Total Sales row matches the sum of the
                                        // displayed detail rows.
                                        salesTotal += incl;
                                        salesTax += tax;

                                        row = new AccountingSummaryExportRow();
                                        row.Debtor = ReportData.Balances.Debtor;

                                        // The tag marks the row as belonging to the Sales section.
                                        // It records the rate, GL code and whether the source
                                        // transaction has an expense type. ExcludeOthers is set to
                                        // true on this row.
                                        tag = new DayEndAnalysisClass.TagStruct();
                                        tag.TaxPercentage = taxPercents[j];
                                        tag.ExcludeOthers = true;
                                        tag.IsExpense = ReportData.Transactions[i].ExpenseTypeID > 0;
                                        tag.GLCode = ReportData.Transactions[i].GLCode;
                                        tag.IsSalesSection = true;

                                        row.Tag = tag;

                                        row.GLCode = ReportData.Transactions[i].GLCode;
                                        row.GLDescription = ReportData.Transactions[i].GLDescription;
                                        row.Folio = string.Empty;
                                        row.EffectiveDate = string.Empty;
                                        row.BankDate = string.Empty;
                                        row.CaptureDate = string.Empty;
                                        // Excluding-tax is derived rather than fetched. Example:
                                        // incl 115 and tax 15 give ExclTax 100. After a sign flip,
                                        // -115 and -15 give -100.
                                        row.ExclTax = formatStringForDayEnd(incl - tax);
                                        row.Tax = formatStringForDayEnd(tax);
                                        row.InclTax = formatStringForDayEnd(incl);
                                        // The rate is held as a double, so it is converted to
                                        // decimal before going through the same formatter as the
                                        // money columns.
                                        row.TaxPercentage = formatStringForDayEnd(Convert.ToDecimal(taxPercents[j]));
                                        row.FontBold = false;
                                        rows2.Add(row);

                                    }
                                }
                            }
                        }
                    }

                    // rows2 always starts with the spacer and the Sales header. More than two rows
                    // means at least one sales line exists. Otherwise the whole block, spacer
                    // included, is dropped.
                    if (rows2.Count > 2)
                    {
                        for (int i = 0; i < rows2.Count; i++)
                        {
                            rows.Add(rows2[i]);
                        }
                    }

                    // The Levies block starts with just its header, so one detail line is enough
                    // for it to be shown (the check below is Count > 1).
                    rows2 = new List<AccountingSummaryExportRow>();
                    row = new AccountingSummaryExportRow();
                    row.Debtor = "Levies";

                    tag = new DayEndAnalysisClass.TagStruct();
                    tag.GLCode = "Levies";

                    row.Tag = tag;

                    row.FontBold = true;
                    rows2.Add(row);

                    // The GL code set is reset, so a GL code already shown under Sales can appear
                    // again under Levies if it passes the levy filter.
                    usedGLSales = new List<string>();

                    if (ReportData.Transactions != null && ReportData.Transactions.Count > 0)
                    {
                        for (int i = 0; i < ReportData.Transactions.Count; i++)
                        {
                            // A transaction qualifies as a levy when all of these hold. First,
                            // CloseAndPost is used or the transaction belongs to this recon or is
                            // a reversal. Second, it has no payment type. Third, in CloseAndPost
                            // its expense type is none or 26 and its GL code does not end with "
                            // (Credit Note)"; otherwise its expense type must be none. Fourth, it
                            // has a positive LevyID. Fifth, its GL code is not yet used.
                            if ((AccountingType == Enums.ReportAccountingType.CloseAndPost ||
                                 ReportData.Transactions[i].ReconID == pReconID ||
                                 ReportData.Transactions[i].IsReversal) &&
                                  (ReportData.Transactions[i].PaymentTypeID <= 0) &&
                                  (AccountingType != Enums.ReportAccountingType.CloseAndPost || ((ReportData.Transactions[i].ExpenseTypeID <= 0 || ReportData.Transactions[i].ExpenseTypeID == 26) && !ReportData.Transactions[i].GLCode.EndsWith(" (Credit Note)")))
                                  && (AccountingType == Enums.ReportAccountingType.CloseAndPost || (ReportData.Transactions[i].ExpenseTypeID <= 0))
                                  &&
                                ReportData.Transactions[i].LevyID > 0 &&
                                !usedGLSales.Contains(ReportData.Transactions[i].GLCode)
                                )
                            {
                                usedGLSales.Add(ReportData.Transactions[i].GLCode);

                                for (int j = 0; j < taxPercents.Count; j++)
                                {
                                    var incl = decimal.Zero;
                                    var tax = decimal.Zero;

                                    var isExpense = ReportData.Transactions[i].ExpenseTypeID > 0;

                                    // getBalances is called with the expense flag from the first
                                    // qualifying transaction and true for its sixth argument. It
                                    // fills incl and tax for the GL code at this rate.
                                    getBalances(ReportData.Transactions[i].GLCode, taxPercents[j], out incl, out tax, isExpense, true, ReportData, AccountingType, pReconID);

                                    if (incl != decimal.Zero)
                                    {
                                        if (
                                            (AccountingType == Enums.ReportAccountingType.CloseAndPost) &&
                                            ReportData.Transactions[i].AdjustNegativeAmount)
                                        {
                                            incl *= decimal.MinusOne;
                                            tax *= decimal.MinusOne;
                                        }

                                        // Levy amounts are added into the same salesTotal and
                                        // salesTax as sales lines, so Total Sales covers both
                                        // Sales and Levies.
                                        salesTotal += incl;
                                        salesTax += tax;

                                        row = new AccountingSummaryExportRow();
                                        row.Debtor = ReportData.Balances.Debtor;

                                        tag = new DayEndAnalysisClass.TagStruct();
                                        tag.TaxPercentage = taxPercents[j];
                                        tag.GLCode = ReportData.Transactions[i].GLCode;
                                        tag.ExcludeOthers = true;
                                        tag.IsExpense = ReportData.Transactions[i].ExpenseTypeID > 0;

                                        row.Tag = tag;

                                        row.GLCode = ReportData.Transactions[i].GLCode;
                                        row.GLDescription = ReportData.Transactions[i].GLDescription;
                                        row.Folio = string.Empty;
                                        row.EffectiveDate = string.Empty;
                                        row.BankDate = string.Empty;
                                        row.CaptureDate = string.Empty;
                                        row.ExclTax = formatStringForDayEnd(incl - tax);
                                        row.Tax = formatStringForDayEnd(tax);
                                        row.InclTax = formatStringForDayEnd(incl);
                                        row.TaxPercentage = formatStringForDayEnd(Convert.ToDecimal(taxPercents[j]));
                                        row.FontBold = false;
                                        rows2.Add(row);
                                    }
                                }
                            }
                        }
                    }

                    // The combined Sales plus Levies totals are carried into the report-wide
                    // accumulators before salesTotal is reused for Expenses.
                    allSalesTotal += salesTotal;
                    allSalesTax += salesTax;

                    // Levies is copied into rows only when at least one levy line was added after
                    // its header.
                    if (rows2.Count > 1)
                    {
                        for (int i = 0; i < rows2.Count; i++)
                        {
                            rows.Add(rows2[i]);
                        }
                    }

                    rows2 = new List<AccountingSummaryExportRow>();

                    // The Total row for Sales/Levies is emitted only when the combined included
                    // amount is non-zero. A section whose lines cancel out to zero therefore shows
                    // lines but no total.
                    if (salesTotal != decimal.Zero)
                    {
                        row = new AccountingSummaryExportRow();
                        row.Debtor = "Total";

                        tag = new DayEndAnalysisClass.TagStruct();
                        tag.GLCode = "Total Sales";

                        row.Tag = tag;

                        row.FontBold = true;
                        row.GLCode = string.Empty;
                        row.GLDescription = string.Empty;
                        row.Folio = string.Empty;
                        row.EffectiveDate = string.Empty;
                        row.BankDate = string.Empty;
                        row.CaptureDate = string.Empty;

                        row.ExclTax = formatStringForDayEnd(salesTotal - salesTax);
                        row.Tax = formatStringForDayEnd(salesTax);
                        row.InclTax = formatStringForDayEnd(salesTotal);
                        row.TaxPercentage = string.Empty;
                        row.TotalCredit = formatStringForDayEnd(salesExcl);

                        rows.Add(row);
                    }

                    // The Expenses block mirrors Sales: a spacer and a header, so it also needs
                    // more than two rows to be copied.
                    row = new AccountingSummaryExportRow();

                    tag = new DayEndAnalysisClass.TagStruct();
                    tag.GLCode = string.Empty;

                    row.Tag = tag;
                    row.FontBold = true;
                    rows2.Add(row);

                    row = new AccountingSummaryExportRow();
                    row.Debtor = "Expenses";

                    tag = new DayEndAnalysisClass.TagStruct();
                    tag.GLCode = "Expenses";

                    row.FontBold = true;
                    row.Tag = tag;
                    rows2.Add(row);

                    // salesTotal and salesTax are reset for Expenses, while allSalesTotal keeps
                    // the Sales/Levies amounts added above. salesExcl is not reset here.
                    usedGLSales = new List<string>();
                    salesTotal = decimal.Zero;
                    salesTax = decimal.Zero;

                    if (ReportData.Transactions != null && ReportData.Transactions.Count > 0)
                    {
                        for (int i = 0; i < ReportData.Transactions.Count; i++)
                        {
                            // isExpense receives the whole report data as well as the transaction,
                            // so its decision can depend on more than the single transaction.
                            if (isExpense(ReportData.Transactions[i], ReportData, AccountingType, pReconID)
                                &&
                                !usedGLSales.Contains(ReportData.Transactions[i].GLCode))
                            {
                                usedGLSales.Add(ReportData.Transactions[i].GLCode);

                                for (int j = 0; j < taxPercents.Count; j++)
                                {
                                    var incl = decimal.Zero;
                                    var tax = decimal.Zero;
                                    // getExpenseBalances fills incl and tax for one GL code at one
                                    // rate, in the same way getSalesBalances does for sales.
                                    getExpenseBalances(ReportData.Transactions[i].GLCode, taxPercents[j], out incl, out tax, ReportData, AccountingType, pReconID);

                                    if (incl != decimal.Zero)
                                    {
                                        if (
                                            (AccountingType == Enums.ReportAccountingType.CloseAndPost) &&
                                            ReportData.Transactions[i].AdjustNegativeAmount)
                                        {
                                            incl *= decimal.MinusOne;
                                            tax *= decimal.MinusOne;
                                        }

                                        salesTotal += incl;
                                        salesTax += tax;

                                        row = new AccountingSummaryExportRow();
                                        row.Debtor = ReportData.Balances.Debtor;

                                        tag = new DayEndAnalysisClass.TagStruct();
                                        tag.GLCode = ReportData.Transactions[i].GLCode;
                                        tag.ExcludeOthers = true;
                                        tag.IsExpense = ReportData.Transactions[i].ExpenseTypeID > 0;
                                        // The expense tag sets IsExpenseSection and ExcludeOthers.
                                        // IsExpense still comes from the transaction's own expense
                                        // type.
                                        tag.IsExpenseSection = true;

                                        tag.TaxPercentage = taxPercents[j];
                                        row.Tag = tag;

                                        row.GLCode = ReportData.Transactions[i].GLCode;
                                        row.GLDescription = ReportData.Transactions[i].GLDescription;
                                        row.Folio = string.Empty;
                                        row.EffectiveDate = string.Empty;
                                        row.BankDate = string.Empty;
                                        row.CaptureDate = string.Empty;
                                        row.ExclTax = formatStringForDayEnd(incl - tax);
                                        row.Tax = formatStringForDayEnd(tax);
                                        row.InclTax = formatStringForDayEnd(incl);
                                        row.TaxPercentage = formatStringForDayEnd(Convert.ToDecimal(taxPercents[j]));
                                        row.FontBold = false;
                                        rows2.Add(row);

                                    }
                                }
                            }
                        }
                    }


                    // Credit Notes are built only when the type is not CloseAndPost. They are
                    // staged in subRows and merged into the Expenses block, not shown as a
                    // separate top-level section.
                    if (AccountingType != Enums.ReportAccountingType.CloseAndPost)
                    {
                        row = new AccountingSummaryExportRow();
                        row.Debtor = "C/N";

                        tag = new DayEndAnalysisClass.TagStruct();
                        tag.GLCode = "Credit Notes";

                        row.Tag = tag;

                        row.FontBold = true;
                        subRows.Add(row);

                        usedGLSales = new List<string>();

                        if (ReportData.Transactions != null && ReportData.Transactions.Count > 0)
                        {
                            for (int i = 0; i < ReportData.Transactions.Count; i++)
                            {
                                // Since CloseAndPost never reaches this branch, in practice a
                                // transaction must belong to this recon or be a reversal, and it
                                // must have expense type 24.
                                if ((AccountingType == Enums.ReportAccountingType.CloseAndPost ||
                                     ReportData.Transactions[i].ReconID == pReconID ||
                                     ReportData.Transactions[i].IsReversal) &&
                                    ((ReportData.Transactions[i].ExpenseTypeID == 24) &&
                                     !usedGLSales.Contains(ReportData.Transactions[i].GLCode)
                                     ))
                                {
                                    usedGLSales.Add(ReportData.Transactions[i].GLCode);

                                    for (int j = 0; j < taxPercents.Count; j++)
                                    {
                                        var incl = decimal.Zero;
                                        var tax = decimal.Zero;

                                        // Credit notes always call getBalances with true for both
                                        // flags, regardless of the transaction's own expense type.
                                        getBalances(ReportData.Transactions[i].GLCode, taxPercents[j], out incl, out tax, true, true, ReportData, AccountingType, pReconID);

                                        if (incl != decimal.Zero)
                                        {
                                            if (
                                                (AccountingType == Enums.ReportAccountingType.CloseAndPost) &&
                                                ReportData.Transactions[i].AdjustNegativeAmount)
                                            {
                                                incl *= decimal.MinusOne;
                                                tax *= decimal.MinusOne;
                                            }
                                            // Credit note amounts add to the Expenses running
                                            // totals, so Total Expenses includes them.
                                            salesTotal += incl;
                                            salesTax += tax;

                                            row = new AccountingSummaryExportRow();
                                            row.Debtor = ReportData.Balances.Debtor;

                                            tag = new DayEndAnalysisClass.TagStruct();
                                            tag.GLCode = ReportData.Transactions[i].GLCode;
                                            tag.TaxPercentage = taxPercents[j];
                                            // Only IsCreditNote, GL code and rate are set on this
                                            // tag. ExcludeOthers and IsExpense keep their default
                                            // values.
                                            tag.IsCreditNote = true;

                                            row.Tag = tag;

                                            row.GLCode = ReportData.Transactions[i].GLCode;
                                            row.GLDescription = ReportData.Transactions[i].GLDescription;
                                            row.Folio = string.Empty;
                                            row.EffectiveDate = string.Empty;
                                            row.BankDate = string.Empty;
                                            row.CaptureDate = string.Empty;
                                            row.ExclTax = formatStringForDayEnd(incl - tax);
                                            row.Tax = formatStringForDayEnd(tax);
                                            row.InclTax = formatStringForDayEnd(incl);
                                            row.TaxPercentage = formatStringForDayEnd(Convert.ToDecimal(taxPercents[j]));
                                            row.FontBold = false;
                                            subRows.Add(row);

                                        }
                                    }
                                }
                            }
                        }

                        // The Credit Notes header is added only if at least one credit note line
                        // follows it.
                        if (subRows.Count > 1)
                        {
                            for (int i = 0; i < subRows.Count; i++)
                            {
                                rows2.Add(subRows[i]);
                            }
                        }

                        subRows = new List<AccountingSummaryExportRow>();
                    }

                    // The Expenses block is copied when there is at least one expense line or a
                    // merged credit-note subsection, since either pushes it past its two fixed
                    // rows.
                    if (rows2.Count > 2)
                    {
                        for (int i = 0; i < rows2.Count; i++)
                        {
                            rows.Add(rows2[i]);
                        }
                    }

                    rows2 = new List<AccountingSummaryExportRow>();

                    // Expenses totals are also added into the report-wide accumulators, so Total
                    // Revenue is Sales plus Levies plus Expenses (and Credit Notes).
                    allSalesTotal += salesTotal;
                    allSalesTax += salesTax;

                    // As with Sales, the Total Expenses row appears only for a non-zero sum.
                    if (salesTotal != decimal.Zero)
                    {
                        row = new AccountingSummaryExportRow();
                        row.Debtor = "Total";

                        tag = new DayEndAnalysisClass.TagStruct();
                        tag.GLCode = "Total Expenses";

                        row.Tag = tag;

                        row.FontBold = true;
                        row.GLCode = string.Empty;
                        row.GLDescription = string.Empty;
                        row.Folio = string.Empty;
                        row.EffectiveDate = string.Empty;
                        row.BankDate = string.Empty;
                        row.CaptureDate = string.Empty;
                        row.ExclTax = formatStringForDayEnd(salesTotal - salesTax);
                        row.Tax = formatStringForDayEnd(salesTax);
                        row.InclTax = formatStringForDayEnd(salesTotal);

                        rows.Add(row);
                    }

                    // This spacer and the Total Revenue row are always added once the block runs,
                    // even when every section above was dropped. In that case they show zeros.
                    row = new AccountingSummaryExportRow();
                    row.Debtor = string.Empty;

                    tag = new DayEndAnalysisClass.TagStruct();
                    tag.GLCode = string.Empty;

                    row.FontBold = true;

                    row.Tag = tag;
                    rows.Add(row);

                    // Example: Sales/Levies 1200 incl / 150 tax and Expenses 230 / 30 give Total
                    // Revenue 1430 incl, 180 tax, 1250 excl.
                    row = new AccountingSummaryExportRow();
                    row.Debtor = "Total Revenue";

                    tag = new DayEndAnalysisClass.TagStruct();
                    tag.GLCode = "Total Revenue";

                    row.Tag = tag;

                    row.FontBold = true;
                    row.GLCode = string.Empty;
                    row.GLDescription = string.Empty;
                    row.Folio = string.Empty;
                    row.EffectiveDate = string.Empty;
                    row.BankDate = string.Empty;
                    row.CaptureDate = string.Empty;
                    row.ExclTax = formatStringForDayEnd(allSalesTotal - allSalesTax);
                    row.Tax = formatStringForDayEnd(allSalesTax);
                    row.InclTax = formatStringForDayEnd(allSalesTotal);
                    rows.Add(row);

                    // grandTotal starts from the included revenue. Payment totals and, in
                    // CloseAndPost, the Other total are added later. It is only displayed in the
                    // CloseAndPost Grand Total row.
                    var grandTotal = decimal.Zero;

                    grandTotal += allSalesTotal;

                    #region Payments

                    // The spacer before Payments goes straight into rows and is not staged, so it
                    // appears even if the Payments block is later dropped.
                    row = new AccountingSummaryExportRow();
                    row.Debtor = string.Empty;

                    tag = new DayEndAnalysisClass.TagStruct();
                    tag.GLCode = string.Empty;

                    row.FontBold = true;

                    row.Tag = tag;
                    rows.Add(row);

                    // allPaymentsTotal sums the Deposits and Other Payments totals. The Payments
                    // Made totals are not added to it.
                    decimal allPaymentsTotal = 0;

                    // The Payments header starts rows2. Subsections are staged in subRows and
                    // merged into rows2 only when they have lines.
                    row = new AccountingSummaryExportRow();
                    row.Debtor = "Payments";

                    tag = new DayEndAnalysisClass.TagStruct();
                    tag.GLCode = "Payments";

                    row.Tag = tag;

                    row.FontBold = true;
                    rows2.Add(row);

                    // The Deposits subsection is built in subRows: its header, any deposit lines,
                    // then a Total Deposits row that is always appended.
                    row = new AccountingSummaryExportRow();
                    row.Debtor = "Deposits";

                    tag = new DayEndAnalysisClass.TagStruct();
                    tag.GLCode = "Deposits Received";

                    row.Tag = tag;

                    row.FontBold = true;
                    subRows.Add(row);

                    // salesExcl is reset here and reused as the running credit total for Deposits
                    // and then for Other Payments. salesTotal and salesTax are cleared but not
                    // used by these two subsections.
                    usedGLSales = new List<string>();
                    salesExcl = decimal.Zero;
                    salesTotal = decimal.Zero;
                    salesTax = decimal.Zero;
                    var totalAmount = decimal.Zero;

                    if (ReportData.Transactions != null && ReportData.Transactions.Count > 0)
                    {
                        for (int i = 0; i < ReportData.Transactions.Count; i++)
                        {
                            // A deposit must meet all of these: it is in scope (CloseAndPost, this
                            // recon, or a reversal); its payment type is positive and not 20; its
                            // effective date is strictly after the balances' close date; and its
                            // GL code has not been used yet.
                            if ((AccountingType == Enums.ReportAccountingType.CloseAndPost ||
                                 ReportData.Transactions[i].ReconID == pReconID ||
                                 ReportData.Transactions[i].IsReversal) &&
                                  (ReportData.Transactions[i].PaymentTypeID > 0 &&
                                   ReportData.Transactions[i].PaymentTypeID != 20 &&
                                   !(ReportData.Transactions[i].EffectiveDate <= ReportData.Balances.CloseDate) &&
                                   !usedGLSales.Contains(ReportData.Transactions[i].GLCode)))
                            {
                                var depName = ReportData.Balances.Debtor;

                                if (activeVenue == null) activeVenue = GarletorCache.ActiveVenue;
                                // The deposit line's Debtor is the venue's PastelDepositCode when
                                // a venue exists and that code is non-empty. Otherwise it is the
                                // balances' Debtor.
                                if (activeVenue != null && !string.IsNullOrEmpty(activeVenue.PastelDepositCode)) depName = activeVenue.PastelDepositCode;

                                usedGLSales.Add(ReportData.Transactions[i].GLCode);

                                totalAmount = decimal.Zero;
                                // This getBalances overload returns a single total through
                                // totalAmount and has no tax split. Deposit lines therefore show
                                // only a TotalCredit value.
                                getBalances(ReportData.Transactions[i].GLCode, ReportData, AccountingType, pReconID, out totalAmount, true, true);

                                if (totalAmount != decimal.Zero)
                                {
                                    // The sign flip here applies only in CloseAndPost, and only to
                                    // the single total.
                                    if (
                                        (AccountingType == Enums.ReportAccountingType.CloseAndPost) &&
                                        ReportData.Transactions[i].AdjustNegativeAmount)
                                    {
                                        totalAmount *= decimal.MinusOne;
                                    }
                                    // Example: deposits of 200 and -50 on two GL codes give
                                    // salesExcl 150, which becomes Total Deposits and is added to
                                    // allPaymentsTotal.
                                    salesExcl += totalAmount;

                                    row = new AccountingSummaryExportRow();
                                    row.Debtor = depName;

                                    tag = new DayEndAnalysisClass.TagStruct();
                                    tag.GLCode = ReportData.Transactions[i].GLCode;
                                    tag.IsDeposit = true;
                                    tag.IsPayment = true;

                                    row.Tag = tag;

                                    row.GLCode = ReportData.Transactions[i].GLCode;
                                    row.GLDescription = ReportData.Transactions[i].GLDescription;
                                    row.Folio = string.Empty;
                                    row.EffectiveDate = string.Empty;
                                    row.BankDate = string.Empty;
                                    row.CaptureDate = string.Empty;
                                    row.ExclTax = string.Empty;
                                    row.Tax = string.Empty;
                                    row.InclTax = string.Empty;
                                    row.TaxPercentage = string.Empty;
                                    row.TotalCredit = formatStringForDayEnd(totalAmount);
                                    row.FontBold = false;
                                    subRows.Add(row);
                                }

                            }
                        }
                    }

                    // Total Deposits is always appended, so subRows has at least two rows. The
                    // check below requires more than two before Deposits joins rows2.
                    row = new AccountingSummaryExportRow();
                    row.Debtor = "Total";

                    tag = new DayEndAnalysisClass.TagStruct();
                    tag.GLCode = "Total Deposits";

                    row.Tag = tag;

                    row.FontBold = true;
                    row.GLCode = string.Empty;
                    row.GLDescription = string.Empty;
                    row.Folio = string.Empty;
                    row.EffectiveDate = string.Empty;
                    row.BankDate = string.Empty;
                    row.CaptureDate = string.Empty;
                    row.ExclTax = string.Empty;
                    row.Tax = string.Empty;
                    row.InclTax = string.Empty;
                    row.TaxPercentage = string.Empty;
                    row.TotalCredit = formatStringForDayEnd(salesExcl);
                    subRows.Add(row);
                    allPaymentsTotal += salesExcl;

                    if (subRows.Count > 2)
                    {
                        for (int i = 0; i < subRows.Count; i++)
                        {
                            rows2.Add(subRows[i]);
                        }
                    }

                    subRows = new List<AccountingSummaryExportRow>();

                    // Other Payments is staged the same way as Deposits, in a fresh subRows list.
                    row = new AccountingSummaryExportRow();
                    row.Debtor = "Other Payments";

                    tag = new DayEndAnalysisClass.TagStruct();
                    tag.GLCode = "Other Payments Received";

                    row.Tag = tag;

                    row.FontBold = true;
                    subRows.Add(row);

                    usedGLSales = new List<string>();
                    salesExcl = decimal.Zero;
                    salesTotal = decimal.Zero;
                    salesTax = decimal.Zero;

                    if (ReportData.Transactions != null && ReportData.Transactions.Count > 0)
                    {
                        for (int i = 0; i < ReportData.Transactions.Count; i++)
                        {
                            // Other payments must be in scope, have a positive payment type, and
                            // have an effective date on or before the close date, which is the
                            // complement of the deposit date test. In CloseAndPost, payment type
                            // 20 is admitted only when it carries a positive InvoiceID. The GL
                            // code must not have been used yet.
                            if ((AccountingType == Enums.ReportAccountingType.CloseAndPost ||
                                 ReportData.Transactions[i].ReconID == pReconID ||
                                 ReportData.Transactions[i].IsReversal) &&
                                  (ReportData.Transactions[i].PaymentTypeID > 0)
                                  &&
                                  (AccountingType != Enums.ReportAccountingType.CloseAndPost || (ReportData.Transactions[i].PaymentTypeID != 20 || ReportData.Transactions[i].InvoiceID > 0)) &&
                                  !(ReportData.Transactions[i].EffectiveDate > ReportData.Balances.CloseDate) &&
                                  !usedGLSales.Contains(ReportData.Transactions[i].GLCode)
                                )
                            {
                                usedGLSales.Add(ReportData.Transactions[i].GLCode);

                                totalAmount = decimal.Zero;
                                var paymentTax = decimal.Zero;
                                // getPaymentBalances is called once per GL code with rate 0, not
                                // once per rate. Only the included total is shown, as TotalCredit,
                                // and paymentTax is not displayed.
                                getPaymentBalances(ReportData.Transactions[i].GLCode, 0, out totalAmount, out paymentTax, false, true, true, ReportData, AccountingType, pReconID);

                                if (totalAmount != decimal.Zero)
                                {
                                    if (
                                        (AccountingType == Enums.ReportAccountingType.CloseAndPost) &&
                                        ReportData.Transactions[i].AdjustNegativeAmount)
                                    {
                                        totalAmount *= decimal.MinusOne;
                                    }
                                    salesExcl += totalAmount;

                                    row = new AccountingSummaryExportRow();
                                    row.Debtor = ReportData.Balances.Debtor;

                                    tag = new DayEndAnalysisClass.TagStruct();
                                    tag.GLCode = ReportData.Transactions[i].GLCode;
                                    tag.IsDeposit = false;
                                    tag.IsPayment = true;
                                    // Other payment rows are tagged as invoiced payments
                                    // (IsPayment and IsInvoiced true), which distinguishes them
                                    // from Payments Made rows.
                                    tag.IsInvoiced = true;
                                    tag.IsPaymentMade = false;

                                    row.Tag = tag;
                                    row.GLCode = ReportData.Transactions[i].GLCode;
                                    row.GLDescription = ReportData.Transactions[i].GLDescription;
                                    row.Folio = string.Empty;
                                    row.EffectiveDate = string.Empty;
                                    row.BankDate = string.Empty;
                                    row.CaptureDate = string.Empty;
                                    row.ExclTax = string.Empty;
                                    row.Tax = string.Empty;
                                    row.InclTax = string.Empty;
                                    row.TaxPercentage = string.Empty;
                                    row.TotalCredit = formatStringForDayEnd(totalAmount);
                                    row.FontBold = false;
                                    subRows.Add(row);
                                }
                            }
                        }
                    }

                    row = new AccountingSummaryExportRow();
                    row.Debtor = "Total";

                    tag = new DayEndAnalysisClass.TagStruct();
                    tag.GLCode = "Total Other Payments";

                    row.Tag = tag;

                    row.FontBold = true;
                    row.GLCode = string.Empty;
                    row.GLDescription = string.Empty;
                    row.Folio = string.Empty;
                    row.EffectiveDate = string.Empty;
                    row.BankDate = string.Empty;
                    row.CaptureDate = string.Empty;
                    row.ExclTax = string.Empty;
                    row.Tax = string.Empty;
                    row.InclTax = string.Empty;
                    row.TaxPercentage = string.Empty;
                    row.TotalCredit = formatStringForDayEnd(salesExcl);
                    subRows.Add(row);
                    allPaymentsTotal += salesExcl;

                    // When Deposits was already merged (rows2 holds more than the Payments
                    // header), a spacer separates it from Other Payments.
                    if (subRows.Count > 2)
                    {
                        if (rows2.Count > 1)
                        {
                            row = new AccountingSummaryExportRow();
                            row.Debtor = string.Empty;

                            tag = new DayEndAnalysisClass.TagStruct();
                            tag.GLCode = string.Empty;

                            row.Tag = tag;

                            row.FontBold = true;
                            rows2.Add(row);
                        }
                        for (int i = 0; i < subRows.Count; i++)
                        {
                            rows2.Add(subRows[i]);
                        }
                    }

                    // Total Payments is added to rows2 unconditionally. Together with the Payments
                    // header, rows2 therefore always has at least two rows at this point.
                    subRows = new List<AccountingSummaryExportRow>();
                    row = new AccountingSummaryExportRow();
                    row.Debtor = "Total Payments";

                    tag = new DayEndAnalysisClass.TagStruct();
                    tag.GLCode = "Total Payments";

                    row.Tag = tag;

                    row.FontBold = true;
                    row.GLCode = string.Empty;
                    row.GLDescription = string.Empty;
                    row.Folio = string.Empty;
                    row.EffectiveDate = string.Empty;
                    row.BankDate = string.Empty;
                    row.CaptureDate = string.Empty;
                    row.ExclTax = string.Empty;
                    row.Tax = string.Empty;
                    row.InclTax = string.Empty;
                    row.TaxPercentage = string.Empty;
                    row.TotalCredit = formatStringForDayEnd(allPaymentsTotal);
                    rows2.Add(row);

                    // Example: Deposits 150 and Other Payments 500 give allPaymentsTotal 650, so
                    // grandTotal becomes 1430 + 650 = 2080 in the running example.
                    grandTotal += allPaymentsTotal;

                    // Payments Made is built in one of two branches. They differ in the scope
                    // filter and in the row-count threshold used for merging into rows2.
                    if (AccountingType == Enums.ReportAccountingType.CloseAndPost)
                    {
                        // Because rows2 already holds at least the header and Total Payments, this
                        // spacer is added, making the minimum subRows size three (spacer, header,
                        // total).
                        if (rows2.Count > 1)
                        {
                            row = new AccountingSummaryExportRow();
                            row.Debtor = string.Empty;

                            tag = new DayEndAnalysisClass.TagStruct();
                            tag.GLCode = string.Empty;

                            row.Tag = tag;

                            row.FontBold = true;
                            subRows.Add(row);
                        }
                        row = new AccountingSummaryExportRow();
                        row.Debtor = "Payments Made";

                        tag = new DayEndAnalysisClass.TagStruct();
                        tag.GLCode = "Payments Made";

                        row.Tag = tag;

                        row.FontBold = true;
                        subRows.Add(row);

                        usedGLSales = new List<string>();
                        salesTotal = decimal.Zero;
                        salesTax = decimal.Zero;

                        if (ReportData.Transactions != null && ReportData.Transactions.Count > 0)
                        {
                            for (int i = 0; i < ReportData.Transactions.Count; i++)
                            {
                                // Payments Made are transactions with payment type 20 and no
                                // positive InvoiceID. In this branch, every such transaction is in
                                // scope because the type is CloseAndPost.
                                if ((AccountingType == Enums.ReportAccountingType.CloseAndPost ||
                                     ReportData.Transactions[i].ReconID == pReconID ||
                                     ReportData.Transactions[i].IsReversal) &&
                                   (ReportData.Transactions[i].PaymentTypeID == 20 && ReportData.Transactions[i].InvoiceID <= 0
                                     && !usedGLSales.Contains(ReportData.Transactions[i].GLCode)))
                                {
                                    usedGLSales.Add(ReportData.Transactions[i].GLCode);

                                    for (int j = 0; j < taxPercents.Count; j++)
                                    {
                                        var incl = decimal.Zero;
                                        var tax = decimal.Zero;

                                        // getPaymentBalances is called per rate here, with flags
                                        // (true, false, false) instead of the (false, true, true)
                                        // used for Other Payments. Each line therefore shows incl,
                                        // tax and a derived excl.
                                        getPaymentBalances(ReportData.Transactions[i].GLCode, taxPercents[j], out incl, out tax, true, false, false, ReportData, AccountingType, pReconID);

                                        if (incl != decimal.Zero)
                                        {
                                            // This flip depends only on AdjustNegativeAmount,
                                            // whatever the accounting type, and negates only incl.
                                            // ExclTax is then computed from the negated incl and
                                            // the original tax.
                                            if (ReportData.Transactions[i].AdjustNegativeAmount)
                                            {
                                                incl *= decimal.MinusOne;
                                            }
                                            // The Payments Made total feeds only its own Total
                                            // row. It does not change allPaymentsTotal or
                                            // grandTotal.
                                            salesTotal += incl;

                                            row = new AccountingSummaryExportRow();
                                            row.Debtor = ReportData.Balances.Debtor;

                                            tag = new DayEndAnalysisClass.TagStruct()
                                            {
                                                GLCode = ReportData.Transactions[i].GLCode,
                                                IsPayment = true,
                                                IsInvoiced = false,
                                                IsPaymentMade = true
                                            };

                                            row.Tag = tag;

                                            row.GLCode = ReportData.Transactions[i].GLCode;
                                            row.GLDescription = ReportData.Transactions[i].GLDescription;
                                            row.Folio = string.Empty;
                                            row.EffectiveDate = string.Empty;
                                            row.BankDate = string.Empty;
                                            row.CaptureDate = string.Empty;
                                            row.ExclTax = formatStringForDayEnd(incl - tax);
                                            row.Tax = formatStringForDayEnd(tax);
                                            row.InclTax = formatStringForDayEnd(incl);
                                            row.TaxPercentage = formatStringForDayEnd(Convert.ToDecimal(taxPercents[j]));
                                            row.FontBold = false;
                                            subRows.Add(row);

                                        }
                                    }
                                }
                            }
                        }

                        // The Total Payments Made row fills only InclTax. Tax and ExclTax are left
                        // blank.
                        row = new AccountingSummaryExportRow();
                        row.Debtor = "Total";

                        tag = new DayEndAnalysisClass.TagStruct();
                        tag.GLCode = "Total Payments Made";

                        row.Tag = tag;

                        row.FontBold = true;
                        row.GLCode = string.Empty;
                        row.GLDescription = string.Empty;
                        row.Folio = string.Empty;
                        row.EffectiveDate = string.Empty;
                        row.BankDate = string.Empty;
                        row.CaptureDate = string.Empty;
                        row.ExclTax = string.Empty;
                        row.Tax = string.Empty;
                        row.InclTax = formatStringForDayEnd(salesTotal);
                        subRows.Add(row);

                        // Merging requires at least one Payments Made line. With the spacer
                        // present, that means more than three rows; without it, more than two.
                        if ((rows2.Count > 1 && subRows.Count > 3) ||
                            (rows2.Count <= 1 && subRows.Count > 2)
                            )
                        {
                            for (int i = 0; i < subRows.Count; i++)
                            {
                                rows2.Add(subRows[i]);
                            }
                        }

                        subRows = new List<AccountingSummaryExportRow>();
                    }
                    else
                    {
                        // In this branch no spacer is put in subRows up front. If there is at
                        // least one line, a spacer is added to rows2 just before merging.
                        row = new AccountingSummaryExportRow();
                        row.Debtor = "Payments Made";

                        tag = new DayEndAnalysisClass.TagStruct();
                        tag.GLCode = "Payments Made";

                        row.Tag = tag;

                        row.FontBold = true;
                        subRows.Add(row);

                        usedGLSales = new List<string>();
                        salesTotal = decimal.Zero;
                        salesTax = decimal.Zero;

                        if (ReportData.Transactions != null && ReportData.Transactions.Count > 0)
                        {
                            for (int i = 0; i < ReportData.Transactions.Count; i++)
                            {
                                // Here the scope is limited to this recon or reversals. Otherwise
                                // the payment-type-20, no-invoice and unused-GL-code rules match
                                // the CloseAndPost branch.
                                if ((
                                     ReportData.Transactions[i].ReconID == pReconID ||
                                     ReportData.Transactions[i].IsReversal) &&
                                  (ReportData.Transactions[i].PaymentTypeID == 20 && ReportData.Transactions[i].InvoiceID <= 0 &&
                                      !usedGLSales.Contains(ReportData.Transactions[i].GLCode)))
                                {
                                    usedGLSales.Add(ReportData.Transactions[i].GLCode);

                                    for (int j = 0; j < taxPercents.Count; j++)
                                    {
                                        var incl = decimal.Zero;
                                        var tax = decimal.Zero;
                                        getPaymentBalances(ReportData.Transactions[i].GLCode, taxPercents[j], out incl, out tax, true, false, false, ReportData, AccountingType, pReconID);

                                        if (incl != decimal.Zero)
                                        {
                                            if (ReportData.Transactions[i].AdjustNegativeAmount)
                                            {
                                                incl *= decimal.MinusOne;
                                            }
                                            salesTotal += incl;

                                            row = new AccountingSummaryExportRow();
                                            row.Debtor = ReportData.Balances.Debtor;

                                            tag = new DayEndAnalysisClass.TagStruct()
                                            {
                                                GLCode = ReportData.Transactions[i].GLCode,
                                                IsPayment = true,
                                                IsInvoiced = false,
                                                IsPaymentMade = true
                                            };

                                            row.Tag = tag;
                                            row.GLCode = ReportData.Transactions[i].GLCode;
                                            row.GLDescription = ReportData.Transactions[i].GLDescription;
                                            row.Folio = string.Empty;
                                            row.EffectiveDate = string.Empty;
                                            row.BankDate = string.Empty;
                                            row.CaptureDate = string.Empty;
                                            row.ExclTax = formatStringForDayEnd(incl - tax);
                                            row.Tax = formatStringForDayEnd(tax);
                                            row.InclTax = formatStringForDayEnd(incl);
                                            row.TaxPercentage = formatStringForDayEnd(Convert.ToDecimal(taxPercents[j]));
                                            row.FontBold = false;

                                            subRows.Add(row);
                                        }
                                    }
                                }
                            }
                        }

                        // No Total Payments Made row is added in this branch, so a single line
                        // beyond the header is enough to merge.
                        if (subRows.Count > 1)
                        {
                            if (rows2.Count > 1)
                            {
                                row = new AccountingSummaryExportRow();
                                row.Debtor = string.Empty;

                                tag = new DayEndAnalysisClass.TagStruct();
                                tag.GLCode = string.Empty;

                                row.Tag = tag;

                                row.FontBold = true;
                                rows2.Add(row);
                            }
                            for (int i = 0; i < subRows.Count; i++)
                            {
                                rows2.Add(subRows[i]);
                            }
                        }

                        subRows = new List<AccountingSummaryExportRow>();
                    }

                    // Since rows2 always has the header and Total Payments, the Payments block
                    // reaches rows only when at least one subsection or spacer was merged into it.
                    if (rows2.Count > 2)
                    {
                        for (int i = 0; i < rows2.Count; i++)
                        {
                            rows.Add(rows2[i]);
                        }
                    }

                    rows2 = new List<AccountingSummaryExportRow>();
                    #endregion

                    // The Other section and the Grand Total exist only for CloseAndPost.
                    if (AccountingType == Enums.ReportAccountingType.CloseAndPost)
                    {
                        row = new AccountingSummaryExportRow();
                        row.Debtor = string.Empty;

                        tag = new DayEndAnalysisClass.TagStruct();
                        tag.GLCode = string.Empty;

                        row.Tag = tag;
                        row.FontBold = true;
                        rows2.Add(row);

                        row = new AccountingSummaryExportRow();
                        row.Debtor = "Other";

                        tag = new DayEndAnalysisClass.TagStruct();
                        tag.GLCode = "Other";

                        row.Tag = tag;
                        row.FontBold = true;
                        rows2.Add(row);

                        // The Other block starts with a spacer and a header, and Total Other is
                        // always appended, so the copy check below needs more than three rows.
                        var used = new List<string>();

                        salesTotal = decimal.Zero;
                        salesTax = decimal.Zero;

                        if (ReportData.Transactions != null && ReportData.Transactions.Count > 0)
                        {
                            for (int i = 0; i < ReportData.Transactions.Count; i++)
                            {
                                // Other lines are expense transactions not flagged
                                // ExcludeFromOthers, one per GL code. The scope test is always
                                // true here because this block only runs for CloseAndPost.
                                if ((AccountingType == Enums.ReportAccountingType.CloseAndPost ||
                                    ReportData.Transactions[i].ReconID == pReconID ||
                                    ReportData.Transactions[i].IsReversal) &&
                                    (ReportData.Transactions[i].ExpenseTypeID > 0 &&
                                    !ReportData.Transactions[i].ExcludeFromOthers &&
                                    !used.Contains(ReportData.Transactions[i].GLCode)))
                                {
                                    used.Add(ReportData.Transactions[i].GLCode);

                                    for (int j = 0; j < taxPercents.Count; j++)
                                    {
                                        var incl = decimal.Zero;
                                        var tax = decimal.Zero;
                                        var isExpense = ReportData.Transactions[i].ExpenseTypeID > 0;

                                        // getBalances is called with false as its sixth argument,
                                        // where the Levies and Credit Notes sections pass true.
                                        getBalances(ReportData.Transactions[i].GLCode, taxPercents[j], out incl, out tax, isExpense, false, ReportData, AccountingType, pReconID);

                                        // This test is the same as a non-zero check. Zero rate
                                        // combinations are skipped.
                                        if (incl < decimal.Zero || incl > decimal.Zero)
                                        {
                                            if (
                                                (AccountingType == Enums.ReportAccountingType.CloseAndPost) &&
                                                ReportData.Transactions[i].AdjustNegativeAmount)
                                            {
                                                incl *= decimal.MinusOne;
                                                tax *= decimal.MinusOne;
                                            }

                                            salesTotal += incl;
                                            salesTax += tax;

                                            row = new AccountingSummaryExportRow();
                                            row.Debtor = ReportData.Balances.Debtor;

                                            tag = new DayEndAnalysisClass.TagStruct();
                                            tag.GLCode = ReportData.Transactions[i].GLCode;
                                            // Rows in this section are tagged with ExcludeOthers
                                            // false, where the Sales, Levies and Expenses rows are
                                            // tagged true.
                                            tag.ExcludeOthers = false;
                                            tag.IsExpense = ReportData.Transactions[i].ExpenseTypeID > 0;
                                            tag.TaxPercentage = taxPercents[j];

                                            row.Tag = tag;

                                            row.GLCode = ReportData.Transactions[i].GLCode;
                                            row.GLDescription = ReportData.Transactions[i].GLDescription;
                                            row.Folio = string.Empty;
                                            row.EffectiveDate = string.Empty;
                                            row.BankDate = string.Empty;
                                            row.CaptureDate = string.Empty;
                                            row.ExclTax = formatStringForDayEnd(incl - tax);
                                            row.Tax = formatStringForDayEnd(tax);
                                            row.InclTax = formatStringForDayEnd(incl);
                                            row.TaxPercentage = formatStringForDayEnd(Convert.ToDecimal(taxPercents[j]));
                                            row.FontBold = false;
                                            rows2.Add(row);

                                        }
                                    }
                                }
                            }
                        }

                        row = new AccountingSummaryExportRow();
                        row.Debtor = "Total Other";

                        tag = new DayEndAnalysisClass.TagStruct();
                        tag.GLCode = "Total Other";

                        row.Tag = tag;

                        row.FontBold = true;
                        row.GLCode = string.Empty;
                        row.GLDescription = string.Empty;
                        row.Folio = string.Empty;
                        row.EffectiveDate = string.Empty;
                        row.BankDate = string.Empty;
                        row.CaptureDate = string.Empty;
                        row.ExclTax = formatStringForDayEnd(salesTotal - salesTax);
                        row.Tax = formatStringForDayEnd(salesTax);
                        row.InclTax = formatStringForDayEnd(salesTotal);
                        rows2.Add(row);

                        // Total Other is added to grandTotal even if the Other block is later
                        // dropped for having no lines. In that case it adds zero.
                        grandTotal += salesTotal;

                        // At least one Other line is needed beyond the spacer, header and Total
                        // Other rows.
                        if (rows2.Count > 3)
                        {
                            for (int i = 0; i < rows2.Count; i++)
                            {
                                rows.Add(rows2[i]);
                            }
                        }

                        rows2 = new List<AccountingSummaryExportRow>();

                        row = new AccountingSummaryExportRow();
                        row.Debtor = string.Empty;

                        tag = new DayEndAnalysisClass.TagStruct();
                        tag.GLCode = string.Empty;

                        row.FontBold = true;
                        row.Tag = tag;
                        rows.Add(row);

                        // Grand Total shows only an included amount. Example: revenue 1430 +
                        // payments 650 + Other 100 give 2180.
                        row = new AccountingSummaryExportRow();
                        row.Debtor = "Grand Total";

                        tag = new DayEndAnalysisClass.TagStruct();
                        tag.GLCode = "Grand Total";

                        row.Tag = tag;

                        row.FontBold = true;
                        row.FontBold = true;
                        row.GLCode = string.Empty;
                        row.GLDescription = string.Empty;
                        row.Folio = string.Empty;
                        row.EffectiveDate = string.Empty;
                        row.BankDate = string.Empty;
                        row.CaptureDate = string.Empty;
                        row.ExclTax = string.Empty;
                        row.Tax = string.Empty;
                        row.InclTax = formatStringForDayEnd(grandTotal);
                        rows.Add(row);
                    }


                    // This trailing spacer is always added at the end of the transaction-driven
                    // block. It separates those sections from the GRV rows below.
                    row = new AccountingSummaryExportRow();
                    row.Debtor = string.Empty;

                    tag = new DayEndAnalysisClass.TagStruct();
                    tag.GLCode = string.Empty;

                    row.Tag = tag;
                    row.FontBold = true;
                    rows.Add(row);


                }

                // GRV rows go directly into rows, without staging. Each row appears only if its
                // amount is non-zero, and every row is tagged with mSuppliersGLCode and an empty
                // supplier name.
                if (ReportData.GRVInvoices != null && ReportData.GRVInvoices.Count > 0)
                {
                    var totalAmount = decimal.Zero;

                    // Supplier total
                    totalAmount = decimal.Zero;
                    // This is the decimal-returning overload with flags (false, false) and an
                    // empty supplier name.
                    totalAmount = getGRVBalances(false, false, string.Empty, ReportData, AccountingType, pReconID);

                    if (totalAmount != decimal.Zero)
                    {
                        row = new AccountingSummaryExportRow();
                        // The supplier heading row uses mSuppliersGLCode as its Debtor text and
                        // shows the amount as TotalCredit.
                        row.Debtor = mSuppliersGLCode;

                        tag = new DayEndAnalysisClass.TagStruct();
                        tag.GLCode = mSuppliersGLCode;
                        tag.SupplierName = string.Empty;
                        row.Tag = tag;
                        row.FontBold = true;
                        row.GLCode = string.Empty;
                        row.GLDescription = string.Empty;
                        row.Folio = string.Empty;
                        row.EffectiveDate = string.Empty;
                        row.BankDate = string.Empty;
                        row.CaptureDate = string.Empty;
                        row.ExclTax = string.Empty;
                        row.Tax = string.Empty;
                        row.InclTax = string.Empty;
                        row.TaxPercentage = string.Empty;
                        row.TotalCredit = formatStringForDayEnd(totalAmount);
                        rows.Add(row);
                    }

                    totalAmount = decimal.Zero;

                    var totTax = decimal.Zero;

                    // The out-parameter overload gives a total and its tax. Its fifth argument,
                    // false here and true for the next row, selects between the two cost-of-sales
                    // rows.
                    getGRVBalances(false, ReportData, AccountingType, pReconID, false, string.Empty, out totalAmount, out totTax);

                    if (totalAmount != decimal.Zero)
                    {
                        row = new AccountingSummaryExportRow();
                        row.Debtor = "+ C.O.S. (Incl.)";

                        tag = new DayEndAnalysisClass.TagStruct();
                        tag.GLCode = mSuppliersGLCode;
                        tag.SupplierName = string.Empty;
                        row.Tag = tag;
                        row.FontBold = false;
                        row.GLCode = string.Empty;
                        row.GLDescription = string.Empty;
                        row.Folio = string.Empty;
                        row.EffectiveDate = string.Empty;
                        row.BankDate = string.Empty;
                        row.CaptureDate = string.Empty;
                        row.ExclTax = string.Empty;
                        row.Tax = formatStringForDayEnd(totTax);
                        row.InclTax = string.Empty;
                        row.TaxPercentage = string.Empty;
                        row.TotalCredit = formatStringForDayEnd(totalAmount);
                        rows.Add(row);
                    }


                    totalAmount = decimal.Zero;
                    totTax = decimal.Zero;

                    // For the excluding-tax cost-of-sales row, TotalCredit is the total minus its
                    // tax and Tax is the literal "0.00". Example: a total of 115 with tax 15 shows
                    // 100.
                    getGRVBalances(false, ReportData, AccountingType, pReconID, true, string.Empty, out totalAmount, out totTax);

                    if (totalAmount != decimal.Zero)
                    {
                        row = new AccountingSummaryExportRow();
                        row.Debtor = "+ C.O.S. (Excl.)";

                        tag = new DayEndAnalysisClass.TagStruct();
                        tag.GLCode = mSuppliersGLCode;
                        tag.SupplierName = string.Empty;
                        row.Tag = tag;
                        row.FontBold = false;
                        row.GLCode = string.Empty;
                        row.GLDescription = string.Empty;
                        row.Folio = string.Empty;
                        row.EffectiveDate = string.Empty;
                        row.BankDate = string.Empty;
                        row.CaptureDate = string.Empty;
                        row.ExclTax = string.Empty;
                        row.Tax = "0.00";
                        row.InclTax = string.Empty;
                        row.TaxPercentage = string.Empty;
                        row.TotalCredit = formatStringForDayEnd(totalAmount - totTax);
                        rows.Add(row);
                    }

                    // General expenses
                    totalAmount = decimal.Zero;
                    totTax = decimal.Zero;

                    // Here the first flag is true and the fifth argument is false. The row shows
                    // the tax and the total returned.
                    getGRVBalances(true, ReportData, AccountingType, pReconID, false, string.Empty, out totalAmount, out totTax);

                    if (totalAmount != decimal.Zero)
                    {
                        row = new AccountingSummaryExportRow();
                        row.Debtor = "+ General Expenses";

                        tag = new DayEndAnalysisClass.TagStruct();
                        tag.GLCode = mSuppliersGLCode;
                        tag.SupplierName = string.Empty;
                        row.Tag = tag;
                        row.GLCode = string.Empty;
                        row.GLDescription = string.Empty;
                        row.Folio = string.Empty;
                        row.EffectiveDate = string.Empty;
                        row.BankDate = string.Empty;
                        row.CaptureDate = string.Empty;
                        row.ExclTax = string.Empty;
                        row.Tax = formatStringForDayEnd(totTax);
                        row.InclTax = string.Empty;
                        row.TaxPercentage = string.Empty;
                        row.TotalCredit = formatStringForDayEnd(totalAmount);
                        row.FontBold = false;
                        rows.Add(row);
                    }

                    totalAmount = decimal.Zero;
                    // The Delivery Fee row uses the decimal overload with flags (true, false).
                    totalAmount = getGRVBalances(true, false, string.Empty, ReportData, AccountingType, pReconID);

                    if (totalAmount != decimal.Zero)
                    {
                        row = new AccountingSummaryExportRow();
                        row.Debtor = "+ Delivery Fee";

                        tag = new DayEndAnalysisClass.TagStruct();
                        tag.GLCode = mSuppliersGLCode;
                        tag.SupplierName = string.Empty;
                        row.Tag = tag;
                        row.GLCode = string.Empty;
                        row.GLDescription = string.Empty;
                        row.Folio = string.Empty;
                        row.EffectiveDate = string.Empty;
                        row.BankDate = string.Empty;
                        row.CaptureDate = string.Empty;
                        row.ExclTax = string.Empty;
                        row.Tax = string.Empty;
                        row.InclTax = string.Empty;
                        row.TaxPercentage = string.Empty;
                        row.TotalCredit = formatStringForDayEnd(totalAmount);
                        row.FontBold = false;
                        rows.Add(row);
                    }

                    // Discount
                    totalAmount = decimal.Zero;
                    // The decimal overload with flags (false, true) supplies the discount amount.
                    totalAmount = getGRVBalances(false, true, string.Empty, ReportData, AccountingType, pReconID);

                    if (totalAmount != decimal.Zero)
                    {
                        row = new AccountingSummaryExportRow();
                        row.Debtor = "+ Discount";

                        tag = new DayEndAnalysisClass.TagStruct();
                        tag.GLCode = mSuppliersGLCode;
                        tag.SupplierName = string.Empty;
                        row.Tag = tag;
                        row.GLCode = string.Empty;
                        row.GLDescription = string.Empty;
                        row.Folio = string.Empty;
                        row.EffectiveDate = string.Empty;
                        row.BankDate = string.Empty;
                        row.CaptureDate = string.Empty;
                        row.ExclTax = string.Empty;
                        row.Tax = string.Empty;
                        row.InclTax = string.Empty;
                        row.TaxPercentage = string.Empty;
                        row.TotalCredit = formatStringForDayEnd(totalAmount);
                        row.FontBold = false;
                        rows.Add(row);
                    }

                }

                // Labels and Rows are set together only after every section has been built.
                retValue.Labels = labels;
                retValue.Rows = rows;

            }
            catch (Exception ex)
            {
                // Any failure is rethrown to the caller, so no partial model leaves this method.
                throw ex;
            }

            // Returns the model. In the rethrow case this line is not reached.
            return retValue;
        }

        #endregion

    }

    #endregion
}
