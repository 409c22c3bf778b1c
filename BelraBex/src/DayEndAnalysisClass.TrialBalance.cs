/*
 * Builds the rows of a day-end trial balance for one reconciliation close. A single static method
 * walks reportdata.Transactions several times, and each pass feeds one report section: sales and
 * levies, expenses with optional credit notes, deposit and other payments, and finally three
 * ledger movement lines. Each pass groups transactions by GL code in first-seen order, gets the
 * matching transactions from a section-specific filter, and lets getBalances reduce them to
 * inclusive, tax, credit and debit amounts. Section running totals are reset between sections
 * while report-wide totals keep growing, so the Totals and Grand Total rows depend on the sections
 * being built in this order.
 */
using System;

namespace BelraBex
{
    public partial class DayEndAnalysisClass
    {
        /// <summary>
        /// Returns a TrailBalanceModel whose Rows are in display order: headers, detail rows,
        /// spacer rows and total rows. Every call returns Labels and the original reportdata.
        /// ErrorMessage is set only when no row was produced, which happens only when
        /// reportdata.Transactions is null or empty. An exception raised while building is
        /// rethrown, so the caller gets either a full model or an exception.
        /// </summary>
        public static TrailBalanceModel TrailBalanceReport(
            Structs.AccountingExportStruct reportdata, int pReconID, Enums.ReportAccountingType AccountingType)
        {
            // Rows are only ever appended, so the order of the sections below is the order they
            // appear in the report.
            var rows = new System.Collections.Generic.List<TrailBalanceRow>();

            // The labels are built before the try block, so even the "No data to display" result
            // carries the close date and the reconciliation number.
            var labels = new TrailBalanceLabel()
            {
                Date = reportdata.Balances.CloseDate.ToShortDateString(),
                CloseNumber = pReconID.ToString()
            };

            try
            {
                // Everything that fills rows is inside this guard. With no transactions, rows
                // stays empty and the method falls through to the error result at the end.
                if (reportdata.Transactions != null && reportdata.Transactions.Count > 0)
                {
                    #region Variables
                    // TrailBalanceDR and TrailBalanceCR are per-section running totals. Each
                    // section adds to them, shows them in its total row, and then resets them to
                    // zero.
                    decimal TrailBalanceDR = 0;
                    decimal TrailBalanceCR = 0;

                    // _TrailBalanceCR and _TrailBalanceDR are report-wide totals. The sales,
                    // expense and payment sections fold their section totals into these, and the
                    // Totals and Grand Total rows read them.
                    decimal _TrailBalanceCR = 0;
                    decimal _TrailBalanceDR = 0;

                    // The active venue is read once here and is only used to choose the account
                    // shown on deposit rows.
                    var _venue = GarletorCache.ActiveVenue;

                    // Every GL code is reported once per distinct tax percentage. For example,
                    // transactions on GL 4000 at 15% and at 0% can produce two sales rows for
                    // 4000, one for each rate.
                    System.Collections.Generic.List<double> TaxPercentages = new System.Collections.Generic.List<double>();
                    var InvoiceIDs = new System.Collections.Generic.List<int>();

                    if (reportdata.Transactions != null && reportdata.Transactions.Count > 0)
                    {
                        // Percentages are collected in the order they first appear, and that order
                        // becomes the row order within each GL code.
                        for (int x = 0; x < reportdata.Transactions.Count; x++)
                        {
                            if (!TaxPercentages.Contains(reportdata.Transactions[x].TaxPercentage))
                            {
                                TaxPercentages.Add(reportdata.Transactions[x].TaxPercentage);
                            }

                            if (AccountingType == Enums.ReportAccountingType.CloseAndPost && reportdata.Transactions[x].InvoiceID > 0 && !InvoiceIDs.Contains(reportdata.Transactions[x].InvoiceID))
                            {
                                InvoiceIDs.Add(reportdata.Transactions[x].InvoiceID);
                            }
                        }
                    }

                    if (TaxPercentages.Count <= 0)
                    {
                        TaxPercentages.Add(0);
                    }
                    
                    var PostRows = new System.Collections.Generic.List<TrailBalanceRow>();
                    // SoeRows buffers a whole group (header, detail rows and sometimes a total) so
                    // that the group can be copied into rows only when it holds real detail rows,
                    // and dropped otherwise.
                    var SoeRows = new System.Collections.Generic.List<TrailBalanceRow>();
                    #endregion

                    // Leading spacer row. It gets an empty TagStruct so that consumers reading Tag
                    // on every row find one here.
                    rows.Add(new TrailBalanceRow() { GLCode = String.Empty, Tag = new TagStruct(), FontBold = true });

                    #region Product Category Brk SO#13004
                    // OverallInclTax and OverallTax are revenue totals covering sales, levies,
                    // expenses and credit notes. GrandTotalInclTax later adds the payment totals
                    // on top of them.
                    decimal OverallInclTax = 0;
                    decimal OverallTax = 0;
                    decimal GrandTotalInclTax = 0;

                    // The section header is added even when no detail rows follow it. Only the
                    // section total row further down is conditional.
                    rows.Add(new TrailBalanceRow()
                    {
                        Debtor = "Sales",
                        Tag = new TagStruct() { GLCode = "Sales" },
                        FontBold = true
                    });

                    // GLCodes marks which codes this pass has already handled. Each later pass
                    // builds a new list, so every pass visits every code again.
                    var GLCodes = new System.Collections.Generic.List<string>();
                    decimal _OverallInclTax = 0;
                    decimal _OverallTax = 0;
                    // _paymentsTotal collects the inclusive payment amounts of one payment group.
                    // It is reset before each group.
                    decimal _paymentsTotal = 0;

                    if (reportdata.Transactions != null && reportdata.Transactions.Count > 0)
                    {
                        for (int x = 0; x < reportdata.Transactions.Count; x++)
                        {
                            // Only the first transaction carrying a GL code triggers work. Later
                            // transactions with the same code are skipped here, because the filter
                            // helpers gather all of that code's transactions themselves.
                            if (!GLCodes.Contains(reportdata.Transactions[x].GLCode))
                            {
                                GLCodes.Add(reportdata.Transactions[x].GLCode);

                                for (int i = 0; i < TaxPercentages.Count; i++)
                                {
                                    // getProductTransactions returns this code's sales
                                    // transactions at this tax rate for the close. Its result is
                                    // only consumed through getBalances.
                                    var Trans = getProductTransactions(reportdata.Transactions[x].GLCode, TaxPercentages[i], reportdata, pReconID);

                                    decimal _TCR = 0;
                                    decimal _TDR = 0;
                                    decimal TotalIncl = 0;
                                    decimal TotalTax = 0;

                                    // getBalances reduces the filtered transactions to four
                                    // totals: inclusive amount, tax, credit and debit. All four
                                    // are needed because the row shows both the tax split and the
                                    // debit/credit columns.
                                    getBalances(Trans, out TotalIncl, out TotalTax, out _TCR, out _TDR);

                                    // A code/rate combination with nothing in any of the three
                                    // amounts produces no row. This keeps empty rate pairs out of
                                    // the report.
                                    if (TotalIncl == 0 && _TCR == 0 && _TDR == 0)
                                    {
                                        continue;
                                    }


                                    // Sales add to the same _OverallInclTax and _OverallTax
                                    // accumulators that the levies pass uses, so the Total Sales
                                    // row covers both.
                                    _OverallInclTax += TotalIncl;
                                    _OverallTax += TotalTax;

                                    var row = new TrailBalanceRow();
                                    row.Debtor = reportdata.Balances.Debtor;
                                    var tag = new TagStruct();
                                    tag.TaxPercentage = TaxPercentages[i];
                                    // Sales rows are tagged as non-expense with ExcludeOthers set,
                                    // along with the code and the rate. The tag is how a row is
                                    // traced back to its GL code and rate.
                                    tag.ExcludeOthers = true;
                                    tag.IsExpense = false;
                                    tag.GLCode = reportdata.Transactions[x].GLCode;
                                    row.Tag = tag;
                                    row.FontBold = false;
                                    row.GLCode = reportdata.Transactions[x].GLCode;
                                    row.GLDescription = reportdata.Transactions[x].GLDescription;
                                    row.Folio = String.Empty;
                                    row.EffectiveDate = String.Empty;
                                    row.BankDate = String.Empty;
                                    row.CaptureDate = String.Empty;
                                    // The exclusive amount is derived rather than summed. For
                                    // example, inclusive 115.00 with tax 15.00 shows 100.00.
                                    row.ExclTax = formatStringForDayEnd(TotalIncl - TotalTax);
                                    row.Tax = formatStringForDayEnd(TotalTax);
                                    row.InclTax = formatStringForDayEnd(TotalIncl);
                                    // Tax percentages are held as double, so they are converted to
                                    // decimal before formatting like the money columns.
                                    row.TaxPercentage = formatStringForDayEnd(Convert.ToDecimal(TaxPercentages[i]));
                                    row.TrailBalanceDR = formatStringForDayEnd(_TDR);
                                    row.TrailBalanceCR = formatStringForDayEnd(_TCR);

                                    // Debit and credit are added to the section totals only for
                                    // rows that are actually emitted. Skipped combinations are all
                                    // zero anyway, so they would add nothing.
                                    TrailBalanceCR += _TCR;
                                    TrailBalanceDR += _TDR;
                                    
                                    rows.Add(row);
                                }
                            }
                        }
                    }

                    if (PostRows.Count > 2)
                    {
                        for (int x = 0; x < PostRows.Count; x++)
                        {
                            rows.Add(PostRows[x]);
                        }
                    }
                    PostRows.Clear();
                    #endregion


                    #region Levies
                    // The Levies header goes straight into rows and always appears, even when no
                    // levy rows follow it.
                    rows.Add(new TrailBalanceRow()
                    {
                        Debtor = "Levies",
                        Tag = new TagStruct() { GLCode = "Levies" },
                        FontBold = true
                    });

                    GLCodes = new System.Collections.Generic.List<string>();
                    if (reportdata.Transactions != null && reportdata.Transactions.Count > 0)
                    {
                        for (int x = 0; x < reportdata.Transactions.Count; x++)
                        {
                            if (!GLCodes.Contains(reportdata.Transactions[x].GLCode))
                            {
                                GLCodes.Add(reportdata.Transactions[x].GLCode);

                                for (int i = 0; i < TaxPercentages.Count; i++)
                                {
                                    // getLevyTransactions plays the same role for levies that
                                    // getProductTransactions plays for sales, using the same code
                                    // and rate pairing.
                                    var Trans = getLevyTransactions(reportdata.Transactions[x].GLCode, TaxPercentages[i], reportdata, pReconID);

                                    decimal _TCR = 0;
                                    decimal _TDR = 0;
                                    decimal TotalIncl = 0;
                                    decimal TotalTax = 0;

                                    getBalances(Trans, out TotalIncl, out TotalTax, out _TCR, out _TDR);

                                    // Unlike the other passes, the levy pass tests only the
                                    // inclusive amount. A levy combination with a zero inclusive
                                    // total is dropped whatever its credit and debit values are.
                                    if (TotalIncl == 0)
                                    {
                                        continue;
                                    }

                                    _OverallInclTax += TotalIncl;
                                    _OverallTax += TotalTax;

                                    var row = new TrailBalanceRow();
                                    row.Debtor = reportdata.Balances.Debtor;

                                    var tag = new TagStruct();
                                    tag.TaxPercentage = TaxPercentages[i];
                                    tag.GLCode = reportdata.Transactions[x].GLCode;
                                    tag.ExcludeOthers = true;
                                    tag.IsExpense = false;
                                    row.Tag = tag;

                                    row.FontBold = false;
                                    row.GLCode = reportdata.Transactions[x].GLCode;
                                    row.GLDescription = reportdata.Transactions[x].GLDescription;
                                    row.Folio = String.Empty;
                                    row.EffectiveDate = String.Empty;
                                    row.BankDate = String.Empty;
                                    row.CaptureDate = String.Empty;
                                    row.ExclTax = formatStringForDayEnd(TotalIncl - TotalTax);
                                    row.Tax = formatStringForDayEnd(TotalTax);
                                    row.InclTax = formatStringForDayEnd(TotalIncl);
                                    row.TaxPercentage = formatStringForDayEnd(Convert.ToDecimal(TaxPercentages[i]));
                                    row.TrailBalanceDR = formatStringForDayEnd(_TDR);
                                    row.TrailBalanceCR = formatStringForDayEnd(_TCR);

                                    TrailBalanceCR += _TCR;
                                    TrailBalanceDR += _TDR;


                                    rows.Add(row);
                                }
                            }
                        }
                    }

                    // At this point the revenue totals hold sales plus levies. Expenses are added
                    // to them later, after their own pass.
                    OverallTax += _OverallTax;
                    OverallInclTax += _OverallInclTax;

                    if (PostRows.Count > 1)
                    {
                        for (int x = 0; x < PostRows.Count; x++)
                        {
                            rows.Add(PostRows[x]);
                        }
                    }
                    PostRows.Clear();
                    #endregion


                    #region Sales Totals SO#13004
                    // The shared total row appears only if sales or levies left something non-zero
                    // in the inclusive amount, the debit or the credit.
                    if (_OverallInclTax != 0 ||
                        TrailBalanceDR != 0 ||
                            TrailBalanceCR != 0)
                    {
                        var row = new TrailBalanceRow();
                        row.Debtor = "Total";
                        row.Tag = new TagStruct() { GLCode = "Total Sales" };
                        row.FontBold = true;
                        row.GLCode = String.Empty;
                        row.GLDescription = String.Empty;
                        row.Folio = String.Empty;
                        row.EffectiveDate = String.Empty;
                        row.BankDate = String.Empty;
                        row.CaptureDate = String.Empty;
                        // For example, an inclusive total of 230.00 with tax of 30.00 across sales
                        // and levies shows 200.00 exclusive.
                        row.ExclTax = formatStringForDayEnd(_OverallInclTax - _OverallTax);
                        row.Tax = formatStringForDayEnd(_OverallTax);
                        row.InclTax = formatStringForDayEnd(_OverallInclTax);
                        row.TaxPercentage = String.Empty;
                        row.TrailBalanceDR = formatStringForDayEnd(TrailBalanceDR);
                        row.TrailBalanceCR = formatStringForDayEnd(TrailBalanceCR);

                        rows.Add(row);
                    }

                    // The sales section's debit and credit are folded into the report-wide totals
                    // before the section totals are cleared for expenses.
                    _TrailBalanceDR += TrailBalanceDR;
                    _TrailBalanceCR += TrailBalanceCR;
                    #endregion

                    #region Totals
                    TrailBalanceCR = 0;
                    TrailBalanceDR = 0;
                    #endregion


                    // This spacer row leaves Tag at its default, unlike the leading spacer row.
                    rows.Add(new TrailBalanceRow() { GLCode = String.Empty, FontBold = true });

                    #region Expenses
                    rows.Add(new TrailBalanceRow()
                    {
                        Debtor = "Expenses",
                        Tag = new TagStruct() { GLCode = "Expenses" },
                        FontBold = true
                    });

                    GLCodes = new System.Collections.Generic.List<string>();

                    // The per-section inclusive and tax totals restart here, so Total Expenses
                    // excludes sales and levies. The revenue totals above keep their values.
                    _OverallInclTax = 0;
                    _OverallTax = 0;

                    if (reportdata.Transactions != null && reportdata.Transactions.Count > 0)
                    {
                        for (int x = 0; x < reportdata.Transactions.Count; x++)
                        {
                            if (!GLCodes.Contains(reportdata.Transactions[x].GLCode))
                            {
                                GLCodes.Add(reportdata.Transactions[x].GLCode);

                                for (int i = 0; i < TaxPercentages.Count; i++)
                                {
                                    // getExpenseTransactions returns this code's expense
                                    // transactions at this rate. Its result goes through the same
                                    // getBalances reduction as sales.
                                    var Trans = getExpenseTransactions(reportdata.Transactions[x].GLCode,
                                        TaxPercentages[i], reportdata, pReconID);

                                    decimal _TCR = 0;
                                    decimal _TDR = 0;
                                    decimal TotalIncl = 0;
                                    decimal TotalTax = 0;

                                    getBalances(Trans, out TotalIncl, out TotalTax, out _TCR, out _TDR);

                                    if (TotalIncl == 0 && _TCR == 0 && _TDR == 0)
                                    {
                                        continue;
                                    }


                                    _OverallInclTax += TotalIncl;
                                    _OverallTax += TotalTax;

                                    var row = new TrailBalanceRow();
                                    row.Debtor = reportdata.Balances.Debtor;
                                    row.FontBold = false;
                                    var tag = new TagStruct();
                                    tag.GLCode = reportdata.Transactions[x].GLCode;
                                    tag.ExcludeOthers = true;
                                    // Expense rows are flagged IsExpense only when the
                                    // transaction's ExpenseTypeID is positive. The flag comes from
                                    // the first transaction seen for the code.
                                    tag.IsExpense = reportdata.Transactions[x].ExpenseTypeID > 0;
                                    tag.TaxPercentage = TaxPercentages[i];
                                    row.Tag = tag;
                                    row.GLCode = reportdata.Transactions[x].GLCode;
                                    row.GLDescription = reportdata.Transactions[x].GLDescription;
                                    row.Folio = String.Empty;
                                    row.EffectiveDate = String.Empty;
                                    row.BankDate = String.Empty;
                                    row.CaptureDate = String.Empty;
                                    row.ExclTax = formatStringForDayEnd(TotalIncl - TotalTax);
                                    row.Tax = formatStringForDayEnd(TotalTax);
                                    row.InclTax = formatStringForDayEnd(TotalIncl);
                                    row.TaxPercentage = formatStringForDayEnd(Convert.ToDecimal(TaxPercentages[i]));
                                    row.TrailBalanceDR = formatStringForDayEnd(_TDR);
                                    row.TrailBalanceCR = formatStringForDayEnd(_TCR);

                                    // Expense debits and credits start from zero because the
                                    // section totals were reset after the sales section.
                                    TrailBalanceDR += _TDR;
                                    TrailBalanceCR += _TCR;

                                    rows.Add(row);
                                }
                            }
                        }
                    }

                    #region Credit Notes
                    // Credit notes are reported only when the run is not CloseAndPost. Their
                    // header and rows are buffered in SoeRows so the whole group can be dropped
                    // when it is empty.
                    if (AccountingType != Enums.ReportAccountingType.CloseAndPost)
                    {
                        var CRow = new TrailBalanceRow();
                        CRow.Debtor = "C/N";
                        CRow.Tag = new TagStruct() { GLCode = "Credit Notes" };
                        CRow.FontBold = true;
                        SoeRows.Add(CRow);

                        // Credit notes keep their own list of seen codes, so a code already
                        // reported as an expense can still get a credit-note row.
                        GLCodes = new System.Collections.Generic.List<string>();


                        if (reportdata.Transactions != null && reportdata.Transactions.Count > 0)
                        {
                            for (int x = 0; x < reportdata.Transactions.Count; x++)
                            {
                                // Only transactions belonging to this close, or reversals from any
                                // close, are considered for credit notes.
                                if (reportdata.Transactions[x].ReconID == pReconID || reportdata.Transactions[x].IsReversal)
                                {
                                    // Of those transactions, only ones with ExpenseTypeID 24
                                    // become credit-note rows. Every other type is skipped before
                                    // its GL code is marked as seen.
                                    if (reportdata.Transactions[x].ExpenseTypeID != 24)
                                    {
                                        continue;
                                    }

                                    if (!GLCodes.Contains(reportdata.Transactions[x].GLCode))
                                    {
                                        GLCodes.Add(reportdata.Transactions[x].GLCode);

                                        for (int i = 0; i < TaxPercentages.Count; i++)
                                        {
                                            decimal _TCR = 0;
                                            decimal _TDR = 0;
                                            decimal TotalIncl = 0;
                                            decimal TotalTax = 0;
                                            // This getBalances overload takes the GL code, the
                                            // rate and the report data and does its own filtering,
                                            // so no separate filter helper is called. The two true
                                            // flags are passed exactly as given.
                                            getBalances(reportdata.Transactions[x].GLCode, TaxPercentages[i], out TotalIncl, out TotalTax, true, true, out _TCR, out _TDR, reportdata, pReconID);


                                            if (TotalIncl == 0 && _TCR == 0 && _TDR == 0)
                                            {
                                                continue;
                                            }


                                            // Credit notes add into the expense accumulators and
                                            // the expense debit/credit totals, so Total Expenses
                                            // includes them.
                                            _OverallInclTax += TotalIncl;
                                            _OverallTax += TotalTax;

                                            var row = new TrailBalanceRow();
                                            row.Debtor = reportdata.Balances.Debtor;
                                            row.FontBold = false;
                                            // The credit-note tag sets only the code and the rate.
                                            // ExcludeOthers and IsExpense keep their default
                                            // values.
                                            row.Tag = new TagStruct()
                                            {
                                                GLCode = reportdata.Transactions[x].GLCode,
                                                TaxPercentage = TaxPercentages[i]
                                            };
                                            row.GLCode = reportdata.Transactions[x].GLCode;
                                            row.GLDescription = reportdata.Transactions[x].GLDescription;
                                            row.Folio = String.Empty;
                                            row.EffectiveDate = String.Empty;
                                            row.BankDate = String.Empty;
                                            row.CaptureDate = String.Empty;
                                            row.ExclTax = formatStringForDayEnd(TotalIncl - TotalTax);
                                            row.Tax = formatStringForDayEnd(TotalTax);
                                            row.InclTax = formatStringForDayEnd(TotalIncl);
                                            row.TaxPercentage = formatStringForDayEnd(Convert.ToDecimal(TaxPercentages[i]));
                                            row.TrailBalanceDR = formatStringForDayEnd(_TDR);
                                            row.TrailBalanceCR = formatStringForDayEnd(_TCR);

                                            TrailBalanceDR += _TDR;
                                            TrailBalanceCR += _TCR;

                                            SoeRows.Add(row);
                                        }
                                    }
                                }
                            }
                        }
                        // A count above 1 means the header plus at least one credit-note row. A
                        // header with no rows under it is discarded.
                        if (SoeRows.Count > 1)
                        {
                            for (int x = 0; x < SoeRows.Count; x++)
                            {
                                rows.Add(SoeRows[x]);
                            }
                        }

                        // The buffer is cleared so the payment groups can reuse it.
                        SoeRows.Clear();
                    }
                    #endregion

                    if (PostRows.Count > 2)
                    {
                        for (int x = 0; x < PostRows.Count; x++)
                        {
                            rows.Add(PostRows[x]);
                        }
                    }
                    PostRows.Clear();

                    // The revenue totals now cover sales, levies, expenses and credit notes, in
                    // whatever signs getBalances produced.
                    OverallTax += _OverallTax;
                    OverallInclTax += _OverallInclTax;

                    // Total Expenses appears under the same rule as Total Sales: only when
                    // something in the section is non-zero.
                    if (_OverallInclTax != 0 ||
                        TrailBalanceDR != 0 ||
                            TrailBalanceCR != 0)
                    {
                        var row = new TrailBalanceRow();
                        row.Debtor = "Total";
                        row.Tag = new TagStruct() { GLCode = "Total Expenses" };
                        row.FontBold = true;
                        row.GLCode = String.Empty;
                        row.GLDescription = String.Empty;
                        row.Folio = String.Empty;
                        row.EffectiveDate = String.Empty;
                        row.BankDate = String.Empty;
                        row.CaptureDate = String.Empty;
                        row.ExclTax = formatStringForDayEnd(_OverallInclTax - _OverallTax);
                        row.Tax = formatStringForDayEnd(_OverallTax);
                        row.InclTax = formatStringForDayEnd(_OverallInclTax);
                        row.TaxPercentage = String.Empty;
                        row.TrailBalanceDR = formatStringForDayEnd(TrailBalanceDR);
                        row.TrailBalanceCR = formatStringForDayEnd(TrailBalanceCR);

                        rows.Add(row);
                    }
                    #endregion

                    #region Sub Total
                    // Expense debits and credits are folded into the report-wide totals, and the
                    // section totals are cleared for the payment groups.
                    _TrailBalanceDR += TrailBalanceDR;
                    _TrailBalanceCR += TrailBalanceCR;

                    TrailBalanceCR = 0;
                    TrailBalanceDR = 0;

                    rows.Add(new TrailBalanceRow() { GLCode = String.Empty, FontBold = true });

                    // Total Revenue always appears. It combines the revenue inclusive and tax
                    // totals with the report-wide debit and credit collected so far from sales,
                    // levies and expenses.
                    var R = new TrailBalanceRow();
                    R.Debtor = "Total Revenue";
                    R.Tag = new TagStruct() { GLCode = "Total Revenue" };
                    R.FontBold = true;
                    R.GLCode = String.Empty;
                    R.GLDescription = String.Empty;
                    R.Folio = String.Empty;
                    R.EffectiveDate = String.Empty;
                    R.BankDate = String.Empty;
                    R.CaptureDate = String.Empty;
                    R.ExclTax = formatStringForDayEnd(OverallInclTax - OverallTax);
                    R.Tax = formatStringForDayEnd(OverallTax);
                    R.InclTax = formatStringForDayEnd(OverallInclTax);
                    R.TaxPercentage = String.Empty;
                    R.TrailBalanceDR = formatStringForDayEnd(_TrailBalanceDR);
                    R.TrailBalanceCR = formatStringForDayEnd(_TrailBalanceCR);
                    rows.Add(R);

                    // The grand inclusive total starts from the revenue total. The payment totals
                    // are added after the payment groups.
                    GrandTotalInclTax += OverallInclTax;

                    rows.Add(new TrailBalanceRow() { GLCode = String.Empty, FontBold = true });
                    #endregion

                    #region Payments

                    // an_overallInclTax sums the inclusive totals of the deposit group and the
                    // other-payment group, for the grand total.
                    var an_overallInclTax = 0M;


                    // The Payments header goes directly into rows and is always shown. The deposit
                    // and other-payment groups below it are conditional.
                    var PayRow = new TrailBalanceRow()
                    {
                        FontBold = true,
                        Debtor = "Payments",
                        Tag = new TagStruct() { GLCode = "Payments" },
                    };
                    rows.Add(PayRow);

                    // TotalCR and TotalDR collect the debit and credit of both payment groups for
                    // the Total Payments row.
                    var TotalCR = 0M;
                    var TotalDR = 0M;

                    // The deposit header is buffered with its rows and its total, so the group
                    // appears only when at least one deposit row exists.
                    var DepositRow = new TrailBalanceRow()
                    {
                        Debtor = "Deposits",
                        Tag = new TagStruct() { GLCode = "Deposits Received" },
                        FontBold = true,
                    };
                    SoeRows.Add(DepositRow);

                    GLCodes = new System.Collections.Generic.List<string>();

                    _OverallInclTax = 0;
                    _OverallTax = 0;

                    _paymentsTotal = 0;

                    if (reportdata.Transactions != null && reportdata.Transactions.Count > 0)
                    {
                        for (int x = 0; x < reportdata.Transactions.Count; x++)
                        {

                            if (!GLCodes.Contains(reportdata.Transactions[x].GLCode))
                            {
                                // Deposit rows show the venue's PastelDepositCode when the active
                                // venue has a non-empty one. Otherwise they show the balance
                                // debtor.
                                var debtorAccount = reportdata.Balances.Debtor;
                                if (_venue != null && !String.IsNullOrEmpty(_venue.PastelDepositCode))
                                {
                                    debtorAccount = _venue.PastelDepositCode;
                                }

                                GLCodes.Add(reportdata.Transactions[x].GLCode);

                                // Deposits and other payments differ in the boolean passed to
                                // getPaymentTransactions: true here, false in the other-payment
                                // pass. The rate argument is fixed at 0, so payments are not split
                                // by tax percentage.
                                var Trans = getPaymentTransactions(reportdata.Transactions[x].GLCode, true, 0, reportdata, pReconID);

                                decimal _TCR = 0;
                                decimal _TDR = 0;
                                decimal TotalIncl = 0;
                                decimal TotalTax = 0;

                                getBalances(Trans, out TotalIncl, out TotalTax, out _TCR, out _TDR);

                                if (TotalIncl == 0 && _TCR == 0 && _TDR == 0)
                                {
                                    continue;
                                }

                                // In CloseAndPost runs, a transaction flagged AdjustNegativeAmount
                                // flips the inclusive total only. For example, an inclusive amount
                                // of 500 adds -500 to _paymentsTotal, but the row's debit and
                                // credit columns still show getBalances' values.
                                if (AccountingType == Enums.ReportAccountingType.CloseAndPost && reportdata.Transactions[x].AdjustNegativeAmount)
                                {
                                    TotalIncl = TotalIncl * -1;
                                }

                                _paymentsTotal += TotalIncl;

                                var row = new TrailBalanceRow();
                                row.Debtor = debtorAccount;
                                row.FontBold = false;
                                row.Tag = new TagStruct()
                                {
                                    GLCode = reportdata.Transactions[x].GLCode,
                                    IsDeposit = true,
                                    IsPayment = true
                                };
                                row.GLCode = reportdata.Transactions[x].GLCode;
                                row.GLDescription = reportdata.Transactions[x].GLDescription;
                                row.GLCode = String.Empty;
                                row.GLDescription = String.Empty;
                                row.Folio = String.Empty;
                                row.EffectiveDate = String.Empty;
                                row.BankDate = String.Empty;
                                row.CaptureDate = String.Empty;
                                // Payment rows leave the tax columns empty and show only the debit
                                // and credit amounts.
                                row.ExclTax = String.Empty;
                                row.Tax = String.Empty;
                                row.InclTax = String.Empty;
                                row.TaxPercentage = String.Empty;
                                row.TrailBalanceDR = formatStringForDayEnd(_TDR);
                                row.TrailBalanceCR = formatStringForDayEnd(_TCR);

                                TrailBalanceDR += _TDR;
                                TrailBalanceCR += _TCR;
                                SoeRows.Add(row);
                            }
                        }
                    }

                    #region Deposits Total
                    // The deposit total row is always added to the buffer. Whether it is shown is
                    // decided by the count check further down.
                    var R_DepositTotal = new TrailBalanceRow();
                    R_DepositTotal.Debtor = "Total";
                    R_DepositTotal.Tag = new TagStruct() { GLCode = "Total Deposits" };
                    R_DepositTotal.FontBold = true;
                    R_DepositTotal.GLCode = String.Empty;
                    R_DepositTotal.GLDescription = String.Empty;
                    R_DepositTotal.Folio = String.Empty;
                    R_DepositTotal.EffectiveDate = String.Empty;
                    R_DepositTotal.BankDate = String.Empty;
                    R_DepositTotal.CaptureDate = String.Empty;
                    R_DepositTotal.ExclTax = String.Empty;
                    R_DepositTotal.Tax = String.Empty;
                    R_DepositTotal.InclTax = String.Empty;
                    R_DepositTotal.TaxPercentage = String.Empty;
                    R_DepositTotal.TrailBalanceDR = formatStringForDayEnd(TrailBalanceDR);
                    R_DepositTotal.TrailBalanceCR = formatStringForDayEnd(TrailBalanceCR);
                    SoeRows.Add(R_DepositTotal);
                    #endregion


                    // Deposit debits and credits feed both the report-wide totals and the Total
                    // Payments row.
                    _TrailBalanceDR += TrailBalanceDR;
                    _TrailBalanceCR += TrailBalanceCR;
                    TotalDR += TrailBalanceDR;
                    TotalCR += TrailBalanceCR;

                    TrailBalanceCR = 0;
                    TrailBalanceDR = 0;

                    an_overallInclTax += _paymentsTotal;


                    #region Payments Notes
                    // A count above 2 means header, total and at least one deposit row. A header
                    // and total with nothing between them are dropped.
                    if (SoeRows.Count > 2)
                    {
                        for (int x = 0; x < SoeRows.Count; x++)
                        {
                            rows.Add(SoeRows[x]);
                        }
                    }
                    SoeRows.Clear();

                    var OtherPayRow = new TrailBalanceRow()
                    {
                        Debtor = "Other Payments",
                        Tag = new TagStruct() { GLCode = "Other Payments Received" },
                        FontBold = true
                    };
                    // The other-payments group reuses the cleared buffer with the same header,
                    // rows and total layout.
                    SoeRows.Add(OtherPayRow);

                    GLCodes = new System.Collections.Generic.List<string>();

                    _OverallInclTax = 0;
                    _OverallTax = 0;

                    _paymentsTotal = 0;

                    if (reportdata.Transactions != null && reportdata.Transactions.Count > 0)
                    {
                        for (int x = 0; x < reportdata.Transactions.Count; x++)
                        {
                            if (!GLCodes.Contains(reportdata.Transactions[x].GLCode))
                            {
                                GLCodes.Add(reportdata.Transactions[x].GLCode);

                                // Same pass as the deposits, with false as the flag. Codes seen
                                // during the deposit pass are processed again because GLCodes was
                                // recreated.
                                var Trans = getPaymentTransactions(reportdata.Transactions[x].GLCode, false, 0, reportdata, pReconID);

                                decimal _TCR = 0;
                                decimal _TDR = 0;
                                decimal TotalIncl = 0;
                                decimal TotalTax = 0;

                                getBalances(Trans, out TotalIncl, out TotalTax, out _TCR, out _TDR);

                                if (TotalIncl == 0 && _TCR == 0 && _TDR == 0)
                                {
                                    continue;
                                }

                                if (AccountingType == Enums.ReportAccountingType.CloseAndPost && reportdata.Transactions[x].AdjustNegativeAmount)
                                {
                                    TotalIncl = TotalIncl * -1;
                                }

                                _paymentsTotal += TotalIncl;

                                var row = new TrailBalanceRow();
                                // Other-payment rows always show the balance debtor and do not use
                                // the venue deposit code.
                                row.Debtor = reportdata.Balances.Debtor;
                                row.FontBold = false;
                                row.Tag = new TagStruct()
                                {
                                    GLCode = reportdata.Transactions[x].GLCode,
                                    IsDeposit = false,
                                    IsPayment = true
                                };
                                // Unlike deposit rows, other-payment rows keep the GL code and
                                // description in their visible columns.
                                row.GLCode = reportdata.Transactions[x].GLCode;
                                row.GLDescription = reportdata.Transactions[x].GLDescription;
                                row.Folio = String.Empty;
                                row.EffectiveDate = String.Empty;
                                row.BankDate = String.Empty;
                                row.CaptureDate = String.Empty;
                                row.ExclTax = String.Empty;
                                row.Tax = String.Empty;
                                row.InclTax = String.Empty;
                                row.TaxPercentage = String.Empty;
                                row.TrailBalanceDR = formatStringForDayEnd(_TDR);
                                row.TrailBalanceCR = formatStringForDayEnd(_TCR);

                                TrailBalanceDR += _TDR;
                                TrailBalanceCR += _TCR;
                                SoeRows.Add(row);
                            }
                        }
                    }

                    #region Other Payments Total
                    var R_OtherPaymentTotal = new TrailBalanceRow();
                    R_OtherPaymentTotal.Debtor = "Total";
                    R_OtherPaymentTotal.Tag = new TagStruct() { GLCode = "Total Other Payments" };
                    R_OtherPaymentTotal.FontBold = true;
                    R_OtherPaymentTotal.GLCode = String.Empty;
                    R_OtherPaymentTotal.GLDescription = String.Empty;
                    R_OtherPaymentTotal.Folio = String.Empty;
                    R_OtherPaymentTotal.EffectiveDate = String.Empty;
                    R_OtherPaymentTotal.BankDate = String.Empty;
                    R_OtherPaymentTotal.CaptureDate = String.Empty;
                    R_OtherPaymentTotal.ExclTax = String.Empty;
                    R_OtherPaymentTotal.Tax = String.Empty;
                    R_OtherPaymentTotal.InclTax = String.Empty;
                    R_OtherPaymentTotal.TaxPercentage = String.Empty;
                    R_OtherPaymentTotal.TrailBalanceDR = formatStringForDayEnd(TrailBalanceDR);
                    R_OtherPaymentTotal.TrailBalanceCR = formatStringForDayEnd(TrailBalanceCR);
                    SoeRows.Add(R_OtherPaymentTotal);
                    #endregion

                    // These totals are accumulated even when the group is not shown, but a hidden
                    // group has no rows and therefore contributes zero.
                    _TrailBalanceDR += TrailBalanceDR;
                    _TrailBalanceCR += TrailBalanceCR;
                    TotalDR += TrailBalanceDR;
                    TotalCR += TrailBalanceCR;

                    TrailBalanceCR = 0;
                    TrailBalanceDR = 0;

                    an_overallInclTax += _paymentsTotal;

                    // The other-payment group is shown under the same rule as the deposit group:
                    // header, total and at least one row.
                    if (SoeRows.Count > 2)
                    {
                        if (PostRows.Count > 1)
                        {
                            rows.Add(new TrailBalanceRow() { GLCode = String.Empty, FontBold = true });
                        }

                        for (int x = 0; x < SoeRows.Count; x++)
                        {
                            rows.Add(SoeRows[x]);
                        }
                    }

                    SoeRows.Clear();
                    #endregion


                    #region Payment Totals
                    // Total Payments is always shown, even when both payment groups were dropped,
                    // in which case it shows zero amounts.
                    var R_PaymentTotal = new TrailBalanceRow();
                    R_PaymentTotal.Debtor = "Total Payments";
                    R_PaymentTotal.Tag = new TagStruct() { GLCode = "Total Payments" };
                    R_PaymentTotal.FontBold = true;
                    R_PaymentTotal.GLCode = String.Empty;
                    R_PaymentTotal.GLDescription = String.Empty;
                    R_PaymentTotal.Folio = String.Empty;
                    R_PaymentTotal.EffectiveDate = String.Empty;
                    R_PaymentTotal.BankDate = String.Empty;
                    R_PaymentTotal.CaptureDate = String.Empty;
                    R_PaymentTotal.ExclTax = String.Empty;
                    R_PaymentTotal.Tax = String.Empty;
                    R_PaymentTotal.InclTax = String.Empty;
                    R_PaymentTotal.TaxPercentage = String.Empty;
                    R_PaymentTotal.TrailBalanceDR = formatStringForDayEnd(TotalDR);
                    R_PaymentTotal.TrailBalanceCR = formatStringForDayEnd(TotalCR);
                    rows.Add(R_PaymentTotal);
                    #endregion

                    // Grand inclusive total = revenue inclusive total + deposit inclusive total +
                    // other-payment inclusive total, after any AdjustNegativeAmount flips.
                    GrandTotalInclTax += an_overallInclTax;

                    if (PostRows.Count > 2)
                    {
                        for (int x = 0; x < PostRows.Count; x++)
                        {
                            rows.Add(PostRows[x]);
                        }
                    }
                    PostRows.Clear();
                    #endregion

                    rows.Add(new TrailBalanceRow() { GLCode = String.Empty, FontBold = true });

                    #region Overall Totals Row
                    // The Totals row pairs the revenue inclusive and tax figures with the
                    // report-wide debit and credit of the sales, expense and payment sections.
                    var R_Totals = new TrailBalanceRow();
                    R_Totals.Debtor = "Totals";
                    R_Totals.Tag = new TagStruct() { GLCode = "Totals" };
                    R_Totals.FontBold = true;
                    R_Totals.GLCode = String.Empty;
                    R_Totals.GLDescription = String.Empty;
                    R_Totals.Folio = String.Empty;
                    R_Totals.EffectiveDate = String.Empty;
                    R_Totals.BankDate = String.Empty;
                    R_Totals.CaptureDate = String.Empty;
                    R_Totals.ExclTax = formatStringForDayEnd(OverallInclTax - OverallTax);
                    R_Totals.Tax = formatStringForDayEnd(OverallTax);
                    R_Totals.InclTax = formatStringForDayEnd(OverallInclTax);
                    R_Totals.TaxPercentage = String.Empty;
                    R_Totals.TrailBalanceDR = formatStringForDayEnd(_TrailBalanceDR);
                    R_Totals.TrailBalanceCR = formatStringForDayEnd(_TrailBalanceCR);
                    rows.Add(R_Totals);
                    #endregion

                    rows.Add(new TrailBalanceRow() { GLCode = String.Empty, FontBold = true });

                    // The ledger movement lines reuse the section totals from zero. They are not
                    // folded into the report-wide totals; the two are only combined in the Grand
                    // Total row.
                    TrailBalanceDR = TrailBalanceCR = 0;

                    #region Ledger Movement
                    rows.Add(new TrailBalanceRow()
                    {
                        Debtor = "Ledger Movement",
                        Tag = new TagStruct() { GLCode = "Ledger Movement" },
                        FontBold = true
                    });

                    // In the ledger passes, _depositsCR accumulates transaction amounts and
                    // _depositsDR accumulates tax amounts. The ledger rows read them as inclusive
                    // and tax values.
                    var _depositsCR = 0M;
                    var _depositsDR = 0M;

                    for (int x = 0; x < reportdata.Transactions.Count; x++)
                    {
                        // Only non-reversal payment transactions attached to some reconciliation
                        // (ReconID and PaymentTypeID both positive) count toward the deposit
                        // ledger.
                        if (!(reportdata.Transactions[x].ReconID > 0 && reportdata.Transactions[x].PaymentTypeID > 0 && !reportdata.Transactions[x].IsReversal))
                        {
                            continue;
                        }

                        // Applied deposits reduce the ledger and received deposits increase it.
                        // Applied is tested first, so a transaction matching both is counted as
                        // applied.
                        if (TransIsDepositApplied(reportdata.Transactions[x], pReconID, reportdata.Balances.CloseDate, reportdata.Balances.PrevCloseDate))
                        {
                            _depositsCR += (-1) * reportdata.Transactions[x].Amount;
                            _depositsDR += (-1) * reportdata.Transactions[x].TaxAmount;
                        }
                        else if (TransIsDepositReceived(reportdata.Transactions[x], pReconID, reportdata.Balances.CloseDate, reportdata.Balances.PrevCloseDate))
                        {
                            _depositsCR += reportdata.Transactions[x].Amount;
                            _depositsDR += reportdata.Transactions[x].TaxAmount;
                        }
                    }

                    // The inclusive, tax and exclusive columns are filled before the sign handling
                    // below, so they show the raw sums.
                    var depositLedgerRow = new TrailBalanceRow()
                    {
                        Debtor = "Deposit Ledger",
                        Tag = new TagStruct() { GLCode = "Deposit Ledger" },
                        FontBold = true,
                        GLCode = String.Empty,
                        GLDescription = String.Empty,
                        Folio = String.Empty,
                        EffectiveDate = String.Empty,
                        BankDate = String.Empty,
                        CaptureDate = String.Empty,
                        ExclTax = formatStringForDayEnd(_depositsCR - _depositsDR),
                        Tax = formatStringForDayEnd(_depositsDR),
                        InclTax = formatStringForDayEnd(_depositsCR),
                        TaxPercentage = String.Empty
                    };
                    // A non-positive sum goes to the credit column as a positive value. For
                    // example, -150 shows 150 credit. A positive sum is negated into the debit
                    // column: 200 is added to TrailBalanceDR as -200. A sum of exactly zero takes
                    // the credit branch.
                    if (_depositsCR <= 0)
                    {
                        depositLedgerRow.TrailBalanceDR = String.Empty;
                        _depositsCR = (-1) * _depositsCR;
                        TrailBalanceCR += _depositsCR;
                        depositLedgerRow.TrailBalanceCR = formatStringForDayEnd(_depositsCR);
                    }
                    else
                    {
                        _depositsCR = (-1) * _depositsCR;
                        TrailBalanceDR += _depositsCR;
                        depositLedgerRow.TrailBalanceDR = formatStringForDayEnd(_depositsCR);
                    }
                    rows.Add(depositLedgerRow);

                    // Both sums restart for the guest ledger pass.
                    _depositsCR = 0;
                    _depositsDR = 0;

                    for (int x = 0; x < reportdata.Transactions.Count; x++)
                    {
                        // Transactions that TransIsDebtor matches with the true flag never count
                        // toward the guest ledger.
                        if (TransIsDebtor(reportdata.Transactions[x], true, pReconID))
                        {
                            continue;
                        }

                        // The branches are tested in order and the first match wins.
                        // Non-deposit-ledger debtor transactions reduce the guest ledger; in-house
                        // non-payments, qualifying payments and refunds increase it.
                        if (!IsFromDepositsLedger(reportdata.Transactions[x], pReconID) && TransIsDebtor(reportdata.Transactions[x], false, pReconID))
                        {
                            _depositsCR += (-1) * reportdata.Transactions[x].Amount;
                            _depositsDR += (-1) * reportdata.Transactions[x].TaxAmount;
                        }
                        else if (reportdata.Transactions[x].PaymentTypeID <= 0 && TransIsInHouse(reportdata.Transactions[x], pReconID))
                        {
                            _depositsCR += reportdata.Transactions[x].Amount;
                            _depositsDR += reportdata.Transactions[x].TaxAmount;
                        }
                        else if (!IsFromDepositsLedger(reportdata.Transactions[x], pReconID) && reportdata.Transactions[x].PaymentTypeID > 0)
                        {
                            // A payment that is not from the deposit ledger counts only if it is
                            // an applied deposit for this close window or if CheckPayment accepts
                            // it with the false flag.
                            if (TransIsDepositApplied(reportdata.Transactions[x], pReconID, reportdata.Balances.CloseDate, reportdata.Balances.PrevCloseDate) ||
                                CheckPayment(reportdata.Transactions[x], false, pReconID, reportdata.Balances.CloseDate, reportdata.Balances.PrevCloseDate))
                            {
                                _depositsCR += reportdata.Transactions[x].Amount;
                                _depositsDR += reportdata.Transactions[x].TaxAmount;
                            }
                        }
                        else if (TransIsRefund(reportdata.Transactions[x], pReconID))
                        {
                            _depositsCR += reportdata.Transactions[x].Amount;
                            _depositsDR += reportdata.Transactions[x].TaxAmount;
                        }
                    }

                    var guestLedgerRow = new TrailBalanceRow()
                    {
                        Debtor = "Guest Ledger",
                        Tag = new TagStruct() { GLCode = "Guest Ledger" },
                        FontBold = true,
                        GLCode = String.Empty,
                        GLDescription = String.Empty,
                        Folio = String.Empty,
                        EffectiveDate = String.Empty,
                        BankDate = String.Empty,
                        CaptureDate = String.Empty,
                        ExclTax = formatStringForDayEnd(_depositsCR - _depositsDR),
                        Tax = formatStringForDayEnd(_depositsDR),
                        InclTax = formatStringForDayEnd(_depositsCR),
                        TaxPercentage = String.Empty
                    };
                    // Same sign rule as the deposit ledger row: a non-positive sum goes into the
                    // credit column as a positive value, and a positive sum is negated into the
                    // debit column.
                    if (_depositsCR <= 0)
                    {
                        guestLedgerRow.TrailBalanceDR = String.Empty;
                        _depositsCR = (-1) * _depositsCR;
                        TrailBalanceCR += _depositsCR;
                        guestLedgerRow.TrailBalanceCR = formatStringForDayEnd(_depositsCR);
                    }
                    else
                    {
                        _depositsCR = (-1) * _depositsCR;
                        TrailBalanceDR += _depositsCR;
                        guestLedgerRow.TrailBalanceDR = formatStringForDayEnd(_depositsCR);
                    }
                    rows.Add(guestLedgerRow);


                    _depositsCR = 0;
                    _depositsDR = 0;


                    // The AR ledger pass adds every matching transaction with its own sign and
                    // never subtracts.
                    for (int x = 0; x < reportdata.Transactions.Count; x++)
                    {
                        // Transactions from reconciliations later than this one are left out of
                        // the AR ledger.
                        if (reportdata.Transactions[x].ReconID > pReconID)
                        {
                            continue;
                        }

                        // Debtor transactions under either flag, deposit-ledger transactions and
                        // payment reversals all add their amount and tax the same way. The split
                        // into branches only decides whether a transaction qualifies.
                        if (TransIsDebtor(reportdata.Transactions[x], false, pReconID))
                        {
                            _depositsCR += reportdata.Transactions[x].Amount;
                            _depositsDR += reportdata.Transactions[x].TaxAmount;
                        }
                        else if (TransIsDebtor(reportdata.Transactions[x], true, pReconID))
                        {
                            _depositsCR += reportdata.Transactions[x].Amount;
                            _depositsDR += reportdata.Transactions[x].TaxAmount;
                        }
                        else if (IsFromDepositsLedger(reportdata.Transactions[x], pReconID))
                        {
                            _depositsCR += reportdata.Transactions[x].Amount;
                            _depositsDR += reportdata.Transactions[x].TaxAmount;
                        }
                        else if (reportdata.Transactions[x].PaymentTypeID > 0 && reportdata.Transactions[x].IsReversal)
                        {
                            _depositsCR += reportdata.Transactions[x].Amount;
                            _depositsDR += reportdata.Transactions[x].TaxAmount;
                        }
                    }


                    var arLedgerRow = new TrailBalanceRow()
                    {
                        Debtor = "AR Ledger",
                        Tag = new TagStruct() { GLCode = "AR Ledger" },
                        FontBold = true,
                        GLCode = String.Empty,
                        GLDescription = String.Empty,
                        Folio = String.Empty,
                        EffectiveDate = String.Empty,
                        BankDate = String.Empty,
                        CaptureDate = String.Empty,
                        ExclTax = formatStringForDayEnd(_depositsCR - _depositsDR),
                        Tax = formatStringForDayEnd(_depositsDR),
                        InclTax = formatStringForDayEnd(_depositsCR),
                        TaxPercentage = String.Empty
                    };
                    // Same sign rule as the other two ledger rows.
                    if (_depositsCR <= 0)
                    {
                        arLedgerRow.TrailBalanceDR = String.Empty;
                        _depositsCR = (-1) * _depositsCR;
                        TrailBalanceCR += _depositsCR;
                        arLedgerRow.TrailBalanceCR = formatStringForDayEnd(_depositsCR);
                    }
                    else
                    {
                        _depositsCR = (-1) * _depositsCR;
                        TrailBalanceDR += _depositsCR;
                        arLedgerRow.TrailBalanceDR = formatStringForDayEnd(_depositsCR);
                    }
                    rows.Add(arLedgerRow);

                    // The ledger Total row shows the combined debit and credit of the deposit,
                    // guest and AR ledger rows as placed by the sign rule.
                    rows.Add(new TrailBalanceRow()
                    {
                        Debtor = "Total",
                        Tag = new TagStruct() { GLCode = "Total" },
                        FontBold = true,
                        GLCode = String.Empty,
                        GLDescription = String.Empty,
                        Folio = String.Empty,
                        EffectiveDate = String.Empty,
                        BankDate = String.Empty,
                        CaptureDate = String.Empty,
                        ExclTax = String.Empty,
                        Tax = String.Empty,
                        InclTax = String.Empty,
                        TaxPercentage = String.Empty,
                        TrailBalanceDR = formatStringForDayEnd(TrailBalanceDR),
                        TrailBalanceCR = formatStringForDayEnd(TrailBalanceCR)
                    });

                    rows.Add(new TrailBalanceRow() { GLCode = String.Empty, FontBold = true });

                    // Grand Total combines the report-wide debit and credit with the ledger
                    // movement debit and credit. Its inclusive column is the revenue-plus-payments
                    // grand total, and the exclusive and tax columns are left empty.
                    rows.Add(new TrailBalanceRow()
                    {
                        Debtor = "Grand Total",
                        Tag = new TagStruct() { GLCode = "Grand Total" },
                        FontBold = true,
                        GLCode = String.Empty,
                        GLDescription = String.Empty,
                        Folio = String.Empty,
                        EffectiveDate = String.Empty,
                        BankDate = String.Empty,
                        CaptureDate = String.Empty,
                        ExclTax = String.Empty,
                        Tax = String.Empty,
                        InclTax = formatStringForDayEnd(GrandTotalInclTax),
                        TaxPercentage = String.Empty,
                        TrailBalanceDR = formatStringForDayEnd(_TrailBalanceDR + TrailBalanceDR),
                        TrailBalanceCR = formatStringForDayEnd(TrailBalanceCR + _TrailBalanceCR)
                    });
                    #endregion
                }

            }
            catch (System.Exception ex)
            {
                throw ex;
            }


            // Rows is non-empty whenever transactions existed, because the leading spacer row is
            // always added in that case.
            if (rows.Count > 0)
            {
                return new TrailBalanceModel()
                {
                    Labels = labels,
                    Rows = rows,
                    Reportdata = reportdata
                };
            }

            // Reached only when there were no transactions. The caller gets an empty row list with
            // the error text set.
            return new TrailBalanceModel()
            {
                Labels = labels,
                Rows = rows,
                Reportdata = reportdata,
                ErrorMessage = "No data to display"
            };
        }
    }
}
