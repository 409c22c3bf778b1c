/*
 * Builds the indented detail rows shown beneath one row of the accounting summary export, and
 * holds the helpers that total their figures. GetCloseAndPostAccountingSummarySubItems packs the
 * close balances, loads the export data and passes it to
 * AccountingSummaryExportPrintReportSubItems; for other summary types that method loads its own
 * data. The parent row's tag selects one of two paths. One path filters ledger transactions by GL
 * code, reconciliation scope, close-date side, payment and expense flags and tax rate. The other
 * groups goods-received invoices by supplier. The getBalances, getGRVBalances and getSalesBalances
 * overloads sum amounts over the same loaded data under their own filters, and isSales decides
 * which transactions count as sales.
 */
using System;
using System.Collections.Generic;
using SBase;
using Structs = BelraBex.Structs;
using Enums = BelraBex.Enums;

namespace BelraBex
{
    public partial class DayEndAnalysisClass
    {
        #region Close And Post Accounting Summary

        /// <summary>
        /// Entry point for the close-and-post summary type. It wraps the close date, previous close
        /// date, debtor and opening and closing balances in a balances struct. That struct is sent,
        /// with the reconciliation ID and export date, to GetAccountingExportData. The loaded data
        /// then goes to the shared sub-row builder, so the result is whatever list that builder
        /// returns.
        /// </summary>
        public static List<AccountingSummaryExportRow> GetCloseAndPostAccountingSummarySubItems(AccountingSummaryExportRow pItem, int pReconID, DateTime pCloseDate, decimal pClosingBalance, string pDebtor, decimal pOpeningBalance, DateTime pPrevCloseDate, DateTime pDateExported)
        {
            Structs.AccountingExportBalances lBalances = new Structs.AccountingExportBalances();
            lBalances.CloseDate = pCloseDate;
            lBalances.ClosingBalance = pClosingBalance;
            lBalances.Debtor = pDebtor;
            lBalances.OpeningBalance = pOpeningBalance;
            lBalances.PrevCloseDate = pPrevCloseDate;

            // Later decisions read lData.Balances from this returned struct, not the parameters
            // above. That includes the close-date comparisons and the debtor text.
            Structs.AccountingExportStruct lReportdata = SdlAccountingExports.GetAccountingExportData(pReconID, lBalances, pDateExported);
            Enums.ReportAccountingType AccountingType = Enums.ReportAccountingType.CloseAndPost;

            // The loaded data must be passed explicitly. The builder reads pReportData only when
            // the type is CloseAndPost, and otherwise fetches its own.
            return AccountingSummaryExportPrintReportSubItems(pItem, pReconID, AccountingType, lReportdata);
        }

        /// <summary>
        /// Returns the detail rows for parent row pItem. pReportData is used only for CloseAndPost,
        /// so callers of other types can leave it at its default empty struct. Any exception inside
        /// the main body is logged and the rows built up to that point are returned. A failure
        /// therefore yields a short or empty list rather than an error.
        /// </summary>
        public static List<AccountingSummaryExportRow> AccountingSummaryExportPrintReportSubItems(AccountingSummaryExportRow pItem, int pReconID, Enums.ReportAccountingType AccountingType, Structs.AccountingExportStruct pReportData = new Structs.AccountingExportStruct())
        {
            Structs.AccountingExportStruct lData = new Structs.AccountingExportStruct();
            if (AccountingType == Enums.ReportAccountingType.CloseAndPost)
            {
                lData = pReportData;
            }
            else
            {
                // Every non-close-and-post type reloads its data by type and reconciliation ID,
                // ignoring pReportData entirely.
                lData = SdlMonthEnds.GetAcountingSummaryData(AccountingType, pReconID);
            }

            // The folio text is reset to empty before each row that uses it. This stops a
            // reservation number from leaking onto the next row.
            String pFolio = String.Empty;
            List<AccountingSummaryExportRow> lSubRows = new List<AccountingSummaryExportRow>();
            try
            {
                AccountingSummaryExportRow lAccSummExpRow;
                // The parent's tag drives every filter below: the GL code, the payment, deposit
                // and payment-made flags, the sales and expense section flags, ExcludeOthers and
                // the tax percentage.
                TagStruct pTag = pItem.Tag;
                TagStruct lTag = new TagStruct();

                // Records invoices that already produced (or were checked for) a row, so each
                // invoice yields at most one sub-row.
                List<int> lInoiceIDs = new List<int>();
                List<Double> TaxPercs = new List<double>();
                // Holds distinct positive invoice IDs, filled only for close-and-post, where the
                // invoice branch checks membership.
                List<int> lSalesInvoiceIDs = new List<int>();

                // Declared outside the loop, so once an active venue has been seen its info is
                // kept for later deposit rows in this call.
                SdlVenueInfo lvenueinfo = null;
                // The parent's tax text is parsed with the current culture. An empty or unparsable
                // value leaves 0, because the catch swallows the conversion error. This rate
                // labels and filters the invoice rows.
                Double lTaxPerc = 0.0;
                try
                {
                    if (!String.IsNullOrEmpty(pItem.TaxPercentage))
                        lTaxPerc = Convert.ToDouble(pItem.TaxPercentage);
                }
                catch { }
                
                if (lData.Transactions != null && lData.Transactions.Count > 0)
                {
                    for (int i = 0; i < lData.Transactions.Count; i++)
                    {
                        if (!TaxPercs.Contains(lData.Transactions[i].TaxPercentage))
                            TaxPercs.Add(lData.Transactions[i].TaxPercentage);

                        // Only close-and-post collects invoice IDs here. For other types the list
                        // stays empty.
                        if (AccountingType == Enums.ReportAccountingType.CloseAndPost && lData.Transactions[i].InvoiceID > 0)
                        {
                            if (!lSalesInvoiceIDs.Contains(lData.Transactions[i].InvoiceID))
                                lSalesInvoiceIDs.Add(lData.Transactions[i].InvoiceID);
                        }
                    }
                }

                if (TaxPercs.Count <= 0)
                {
                    TaxPercs.Add(0);// incase none exist use 0
                }

                // Any GL code other than the suppliers code takes the ledger-transaction path. The
                // suppliers code switches to goods-received invoices grouped by supplier.
                if (pTag.GLCode != mSuppliersGLCode)
                {
                    if (lData.Transactions != null && lData.Transactions.Count > 0)
                    {
                        for (int i = 0; i < lData.Transactions.Count; i++)
                        {
                            // Scope rule: close-and-post considers every loaded transaction, while
                            // other types keep only those in this reconciliation or flagged as
                            // reversals. The same rule is repeated in the TagStruct getBalances
                            // overload and in isSales.
                            if (AccountingType == Enums.ReportAccountingType.CloseAndPost || (lData.Transactions[i].ReconID == pReconID || lData.Transactions[i].IsReversal))
                            {
                                // Only transactions posted to the parent row's GL code can become
                                // its sub-rows.
                                if (lData.Transactions[i].GLCode == pTag.GLCode)
                                {
                                    // Branch order matters. For close-and-post, an invoiced
                                    // transaction always lands here, even if it is a payment or
                                    // expense, so the branches below see only uninvoiced ones. For
                                    // other types, invoiced transactions fall through to the
                                    // payment, expense or charge branches.
                                    if (lData.Transactions[i].InvoiceID > 0 && AccountingType == Enums.ReportAccountingType.CloseAndPost)// GetLedger Transaction
                                    {
                                        // Invoice rows require a parent that is not payment-made,
                                        // and whose sales and expense section flags both equal
                                        // this transaction's classification by isSales and
                                        // isExpense.
                                        if (!pTag.IsPaymentMade && pTag.IsSalesSection == isSales(lData.Transactions[i], pReconID, AccountingType) && (pTag.IsExpenseSection == isExpense(lData.Transactions[i], lData, AccountingType, pReconID) && (lSalesInvoiceIDs != null && lSalesInvoiceIDs.Count > 0 && lSalesInvoiceIDs.Contains(lData.Transactions[i].InvoiceID))))
                                        {
                                            // Because && binds tighter than ||, this reads as
                                            // three alternatives. The parent is not a payment; or
                                            // it is a deposit and the effective day is after the
                                            // close date; or it is not a deposit and the effective
                                            // day is on or before it. Example: close 31 March,
                                            // effective 1 April passes only under deposit parents.
                                            if (!pTag.IsPayment || (pTag.IsDeposit && lData.Balances.CloseDate < lData.Transactions[i].EffectiveDate.Date || !pTag.IsDeposit && lData.Balances.CloseDate >= lData.Transactions[i].EffectiveDate.Date))
                                            {
                                                // Only the first qualifying transaction of an
                                                // invoice builds the row, because getBalances
                                                // already totals all of the invoice's transactions.
                                                // The ID is recorded before the zero check, so an
                                                // invoice netting to zero is not retried by its
                                                // later transactions.
                                                if (!lInoiceIDs.Contains(lData.Transactions[i].InvoiceID))
                                                {
                                                    lInoiceIDs.Add(lData.Transactions[i].InvoiceID);

                                                    decimal Bal, TaxBal;
                                                    Bal = 0;
                                                    TaxBal = 0;

                                                    // Totals every transaction on this GL code and
                                                    // invoice at the parent's parsed rate lTaxPerc, not
                                                    // the transaction's own rate. It applies the parent
                                                    // tag's payment and expense filters, so transactions
                                                    // at other rates add nothing.
                                                    getBalances(lData.Transactions[i].GLCode, lData.Transactions[i].InvoiceID, pTag, lTaxPerc, lData, AccountingType, pReconID, out Bal, out TaxBal);

                                                    // The sign flip depends only on the first
                                                    // transaction found for the invoice and is applied
                                                    // to the whole invoice total.
                                                    if (lData.Transactions[i].AdjustNegativeAmount)
                                                    {
                                                        Bal *= -1;
                                                        TaxBal *= -1;
                                                    }

                                                    // An invoice whose filtered total is zero produces
                                                    // no row.
                                                    if (Bal != 0)
                                                    {
                                                        lAccSummExpRow = new AccountingSummaryExportRow();
                                                        // The two leading spaces indent the sub-row under
                                                        // its parent. The label is the invoice ID and the
                                                        // invoice date in the current culture's short date
                                                        // format.
                                                        lAccSummExpRow.Debtor = "  " + lData.Transactions[i].InvoiceID + " - " + lData.Transactions[i].InvoiceDate.ToShortDateString();
                                                        lTag = new TagStruct
                                                        {
                                                            GLCode = pTag.GLCode,
                                                            InvoiceID = lData.Transactions[i].InvoiceID,
                                                        };
                                                        // Payment flags are copied from the parent only when
                                                        // the first transaction is a payment; otherwise they
                                                        // keep their defaults.
                                                        if (lData.Transactions[i].PaymentTypeID > 0)
                                                        {
                                                            lTag.IsPayment = true;
                                                            lTag.IsDeposit = pTag.IsDeposit;
                                                            lTag.IsPaymentMade = pTag.IsPaymentMade;
                                                            lTag.IsInvoiced = pTag.IsInvoiced;
                                                        }
                                                        lTag.ExcludeOthers = pTag.ExcludeOthers;
                                                        lTag.IsExpense = pTag.IsExpense;
                                                        lTag.TaxPercentage = lTaxPerc;
                                                        lAccSummExpRow.Tag = lTag;
                                                        lAccSummExpRow.GLCode = lData.Transactions[i].GLCode.ToString();
                                                        lAccSummExpRow.GLDescription = lData.Transactions[i].GLDescription.ToString();
                                                        lAccSummExpRow.Folio = string.Empty;
                                                        lAccSummExpRow.EffectiveDate = string.Empty;
                                                        lAccSummExpRow.BankDate = string.Empty;
                                                        lAccSummExpRow.CaptureDate = string.Empty;
                                                        // Bal already includes tax, so excluding tax is a
                                                        // subtraction. Bal 115 and TaxBal 15 show ExclTax
                                                        // 100, Tax 15, InclTax 115.
                                                        lAccSummExpRow.ExclTax = formatStringForDayEnd(Bal - TaxBal);
                                                        lAccSummExpRow.Tax = formatStringForDayEnd(TaxBal);
                                                        lAccSummExpRow.InclTax = formatStringForDayEnd(Bal);
                                                        // The row shows the parent's rate, which is the same
                                                        // rate used to total the invoice.
                                                        lAccSummExpRow.TaxPercentage = formatStringForDayEnd(Convert.ToDecimal(lTaxPerc));
                                                        // The row type comes from the first transaction. A
                                                        // payment type wins over an expense type, and
                                                        // anything else is a charge.
                                                        if (lData.Transactions[i].PaymentTypeID > 0)
                                                        {
                                                            lAccSummExpRow.TransTypeID = tranType.payments;
                                                        }
                                                        else if (lData.Transactions[i].ExpenseTypeID > 0)
                                                        {
                                                            lAccSummExpRow.TransTypeID = tranType.expenses;
                                                        }
                                                        else
                                                        {
                                                            lAccSummExpRow.TransTypeID = tranType.charges;
                                                        }
                                                        lSubRows.Add(lAccSummExpRow);// add the invoices
                                                    }
                                                }
                                            }
                                        }
                                    }
                                    else if (lData.Transactions[i].PaymentTypeID > 0)// GetLedger Transaction
                                    {
                                        // A payment transaction is listed only under a payment
                                        // parent, and only when it falls on that parent's side of
                                        // the close date. The rule is the same deposit/non-deposit
                                        // split as for invoices, using the date part of the
                                        // effective date.
                                        if (pTag.IsPayment && (pTag.IsDeposit && lData.Balances.CloseDate < lData.Transactions[i].EffectiveDate.Date || !pTag.IsDeposit && lData.Balances.CloseDate >= lData.Transactions[i].EffectiveDate.Date))
                                        {
                                            // The two parent kinds split payments between them.
                                            // Payment-made parents keep only uninvoiced
                                            // transactions of payment type 20. Other parents keep
                                            // every payment except uninvoiced type 20. Example:
                                            // type 20 with no invoice appears only under
                                            // payment-made; type 3 appears only under the others.
                                            if (pTag.IsPaymentMade)
                                            {
                                                if (lData.Transactions[i].InvoiceID > 0 || lData.Transactions[i].PaymentTypeID != 20)
                                                {
                                                    continue;
                                                }
                                            }
                                            else
                                            {
                                                if (lData.Transactions[i].PaymentTypeID == 20 && lData.Transactions[i].InvoiceID <= 0)
                                                {
                                                    continue;
                                                }
                                            }

                                            // The stored amount is shown as is, except that
                                            // close-and-post honours the transaction's
                                            // negative-amount flag.
                                            decimal Bal = lData.Transactions[i].Amount;
                                            if (AccountingType == Enums.ReportAccountingType.CloseAndPost && lData.Transactions[i].AdjustNegativeAmount)
                                            {
                                                Bal *= -1;
                                            }
                                            pFolio = string.Empty;
                                            // The folio is the reservation number when one exists,
                                            // otherwise blank.
                                            if (lData.Transactions[i].ReservationID > 0)
                                            {
                                                pFolio = lData.Transactions[i].ReservationID.ToString();
                                            }

                                            String lDebtor = lData.Balances.Debtor;
                                            // Deposit rows show the active venue's deposit code in
                                            // place of the debtor, when that code is set.
                                            // Otherwise they fall back to the balances debtor.
                                            if (pTag.IsDeposit)
                                            {
                                                if (SdlCache.ActiveVenue != null)
                                                {
                                                    lvenueinfo = SdlCache.ActiveVenue;
                                                }

                                                if (lvenueinfo != null && !String.IsNullOrEmpty(lvenueinfo.PastelDepositCode))
                                                {
                                                    lDebtor = lvenueinfo.PastelDepositCode;
                                                }
                                            }

                                            lAccSummExpRow = new AccountingSummaryExportRow();
                                            lAccSummExpRow.Debtor = "  " + lDebtor;
                                            // The sub-row's deposit flag is recomputed from this
                                            // transaction rather than copied from the parent. The
                                            // comparison uses the full effective date-time,
                                            // whereas the filter above uses only its date part.
                                            lTag = new TagStruct
                                            {
                                                GLCode = pTag.GLCode,
                                                TransactionID = lData.Transactions[i].TransactionID,
                                                ReservationID = lData.Transactions[i].ReservationID,
                                                AccountID = lData.Transactions[i].AccountID,
                                                IsPayment = true,
                                                IsDeposit = lData.Balances.CloseDate < lData.Transactions[i].EffectiveDate,
                                                IsPaymentMade = pTag.IsPaymentMade,
                                                IsInvoiced = pTag.IsInvoiced,
                                            };
                                            lAccSummExpRow.Tag = lTag;
                                            lAccSummExpRow.GLCode = lData.Transactions[i].GLCode;
                                            lAccSummExpRow.GLDescription = lData.Transactions[i].Description;
                                            lAccSummExpRow.Folio = pFolio;
                                            lAccSummExpRow.EffectiveDate = lData.Transactions[i].EffectiveDate.ToShortDateString();
                                            lAccSummExpRow.BankDate = lData.Transactions[i].BankDate.ToShortDateString();
                                            lAccSummExpRow.CaptureDate = lData.Transactions[i].CreatedDate.ToShortDateString();
                                            // Payment rows carry their amount only in TotalCredit,
                                            // with every tax column blank.
                                            lAccSummExpRow.ExclTax = string.Empty;
                                            lAccSummExpRow.Tax = string.Empty;
                                            lAccSummExpRow.InclTax = string.Empty;
                                            lAccSummExpRow.TaxPercentage = string.Empty;
                                            lAccSummExpRow.TotalCredit = formatStringForDayEnd(Bal);
                                            lAccSummExpRow.TransTypeID = tranType.payments;
                                            lSubRows.Add(lAccSummExpRow);
                                        }
                                    }
                                    else if (lData.Transactions[i].ExpenseTypeID > 0)// GetLedger Transaction
                                    {
                                        // Expense rows need matching sales and expense section
                                        // flags. Close-and-post additionally requires the
                                        // transaction's ExcludeFromOthers to equal the parent's
                                        // ExcludeOthers; other types skip that check.
                                        if (pTag.IsSalesSection == isSales(lData.Transactions[i], pReconID, AccountingType)
                                            && (pTag.IsExpenseSection == isExpense(lData.Transactions[i], lData, AccountingType, pReconID))
                                            && (AccountingType != Enums.ReportAccountingType.CloseAndPost || ((pTag.ExcludeOthers && lData.Transactions[i].ExcludeFromOthers) || (!pTag.ExcludeOthers && !lData.Transactions[i].ExcludeFromOthers))))
                                        {
                                            pFolio = string.Empty;
                                            if (lData.Transactions[i].ReservationID > 0)
                                            {
                                                pFolio = lData.Transactions[i].ReservationID.ToString();
                                            }

                                            // A parent with no tax percentage text lists each
                                            // expense amount as a credit. Excl and tax are left
                                            // blank, and InclTax and TaxPercentage are not
                                            // assigned.
                                            if (String.IsNullOrEmpty(pItem.TaxPercentage))
                                            {
                                                decimal Bal = lData.Transactions[i].Amount;
                                                if (AccountingType == Enums.ReportAccountingType.CloseAndPost && lData.Transactions[i].AdjustNegativeAmount)
                                                {
                                                    Bal *= -1;
                                                }

                                                lAccSummExpRow = new AccountingSummaryExportRow();
                                                lAccSummExpRow.Debtor = "  " + lData.Balances.Debtor;
                                                lTag = new TagStruct
                                                {
                                                    GLCode = pTag.GLCode,
                                                    TransactionID = lData.Transactions[i].TransactionID,
                                                    ReservationID = lData.Transactions[i].ReservationID,
                                                    AccountID = lData.Transactions[i].AccountID,
                                                    ExcludeOthers = pTag.ExcludeOthers,
                                                    IsExpense = pTag.IsExpense,
                                                    TaxPercentage = lData.Transactions[i].TaxPercentage,
                                                };
                                                lAccSummExpRow.Tag = lTag;
                                                lAccSummExpRow.GLCode = lData.Transactions[i].GLCode;
                                                lAccSummExpRow.GLDescription = lData.Transactions[i].Description;
                                                lAccSummExpRow.Folio = pFolio;
                                                lAccSummExpRow.EffectiveDate = lData.Transactions[i].EffectiveDate.ToShortDateString();
                                                lAccSummExpRow.BankDate = string.Empty;
                                                lAccSummExpRow.CaptureDate = lData.Transactions[i].CreatedDate.ToShortDateString();
                                                lAccSummExpRow.ExclTax = string.Empty;
                                                lAccSummExpRow.Tax = string.Empty;
                                                lAccSummExpRow.TotalCredit = formatStringForDayEnd(Bal);
                                                lAccSummExpRow.TransTypeID = tranType.expenses;
                                                lSubRows.Add(lAccSummExpRow);
                                            }
                                            else if (lData.Transactions[i].TaxPercentage == pTag.TaxPercentage)
                                            {
                                                // A parent with a tax percentage lists only expenses
                                                // at exactly its tag rate. This is a double equality
                                                // against pTag.TaxPercentage, not the parsed text,
                                                // and the amounts are split into excl, tax and incl.
                                                decimal Bal, TaxBal;
                                                Bal = lData.Transactions[i].Amount;
                                                TaxBal = lData.Transactions[i].TaxAmount;
                                                if (AccountingType == Enums.ReportAccountingType.CloseAndPost && lData.Transactions[i].AdjustNegativeAmount)
                                                {
                                                    Bal *= -1;
                                                    TaxBal *= -1;
                                                }
                                                lAccSummExpRow = new AccountingSummaryExportRow();
                                                lAccSummExpRow.Debtor = "  " + lData.Balances.Debtor;
                                                lTag = new TagStruct
                                                {
                                                    GLCode = pTag.GLCode,
                                                    TransactionID = lData.Transactions[i].TransactionID,
                                                    ReservationID = lData.Transactions[i].ReservationID,
                                                    AccountID = lData.Transactions[i].AccountID,
                                                    TaxPercentage = lData.Transactions[i].TaxPercentage,
                                                };
                                                lAccSummExpRow.Tag = lTag;
                                                lAccSummExpRow.GLCode = lData.Transactions[i].GLCode;
                                                lAccSummExpRow.GLDescription = lData.Transactions[i].Description;
                                                lAccSummExpRow.Folio = pFolio;
                                                lAccSummExpRow.EffectiveDate = lData.Transactions[i].EffectiveDate.ToShortDateString();
                                                lAccSummExpRow.BankDate = string.Empty;
                                                lAccSummExpRow.CaptureDate = lData.Transactions[i].CreatedDate.ToShortDateString();
                                                lAccSummExpRow.ExclTax = formatStringForDayEnd(Bal - TaxBal);
                                                lAccSummExpRow.Tax = formatStringForDayEnd(TaxBal);
                                                lAccSummExpRow.InclTax = formatStringForDayEnd(Bal);
                                                lAccSummExpRow.TaxPercentage = formatStringForDayEnd(Convert.ToDecimal(lData.Transactions[i].TaxPercentage));
                                                lAccSummExpRow.TransTypeID = tranType.expenses;
                                                lSubRows.Add(lAccSummExpRow);
                                            }
                                        }
                                    }
                                    else if (lData.Transactions[i].TaxPercentage == pTag.TaxPercentage)
                                    {
                                        // Remaining transactions (not payments, not expenses, and
                                        // for close-and-post not invoiced) are listed as charges
                                        // at exactly the parent's tag rate. No section check or
                                        // sign flip is applied.
                                        pFolio = string.Empty;
                                        if (lData.Transactions[i].ReservationID > 0)
                                        {
                                            pFolio = lData.Transactions[i].ReservationID.ToString();
                                        }

                                        lAccSummExpRow = new AccountingSummaryExportRow();
                                        lAccSummExpRow.Debtor = "  " + lData.Balances.Debtor;
                                        lTag = new TagStruct
                                        {
                                            GLCode = pTag.GLCode,
                                            TransactionID = lData.Transactions[i].TransactionID,
                                            ReservationID = lData.Transactions[i].ReservationID,
                                            AccountID = lData.Transactions[i].AccountID,
                                            TaxPercentage = lData.Transactions[i].TaxPercentage,
                                        };
                                        lAccSummExpRow.Tag = lTag;
                                        lAccSummExpRow.GLCode = lData.Transactions[i].GLCode;
                                        lAccSummExpRow.GLDescription = lData.Transactions[i].Description;
                                        lAccSummExpRow.Folio = pFolio;
                                        lAccSummExpRow.EffectiveDate = lData.Transactions[i].EffectiveDate.ToShortDateString();
                                        lAccSummExpRow.BankDate = string.Empty;
                                        lAccSummExpRow.CaptureDate = lData.Transactions[i].CreatedDate.ToShortDateString();
                                        // Amount includes tax: 230 with tax 30 shows ExclTax 200,
                                        // Tax 30, InclTax 230.
                                        lAccSummExpRow.ExclTax = formatStringForDayEnd(lData.Transactions[i].Amount - lData.Transactions[i].TaxAmount);
                                        lAccSummExpRow.Tax = formatStringForDayEnd(lData.Transactions[i].TaxAmount);
                                        lAccSummExpRow.InclTax = formatStringForDayEnd(lData.Transactions[i].Amount);
                                        lAccSummExpRow.TaxPercentage = formatStringForDayEnd(Convert.ToDecimal(lData.Transactions[i].TaxPercentage));
                                        lAccSummExpRow.TransTypeID = tranType.charges;
                                        lSubRows.Add(lAccSummExpRow);
                                    }
                                }
                            }
                        }
                    }
                }
                else//Suppliers
                {
                    // Produces one row per distinct supplier name, in order of first appearance.
                    // List.Contains compares names with case-sensitive equality, so differently
                    // cased names become separate rows.
                    List<string> SupplierNames = new List<string>();
                    if (lData.GRVInvoices != null && lData.GRVInvoices.Count > 0)
                    {
                        for (int i = 0; i < lData.GRVInvoices.Count; i++)
                        {
                            if (!SupplierNames.Contains(lData.GRVInvoices[i].SupplierName))
                            {
                                SupplierNames.Add(lData.GRVInvoices[i].SupplierName);

                                decimal Bal, TaxBal;
                                Bal = 0;
                                TaxBal = 0;

                                // The parent row's label text picks the total, checked in order so
                                // the first match wins. General Expenses gives tax-inclusive
                                // general-expense lines. C.O.S. gives non-general lines,
                                // zero-rated only if the label contains EXCL in any case. Delivery
                                // Fee and Discount sum those invoice fields. No match leaves Bal
                                // 0, so no row. A null label throws and is logged by the outer
                                // catch.
                                if (pItem.Debtor.Contains("General Expenses"))
                                    getGRVBalances(true, false, lData.GRVInvoices[i].SupplierName, out Bal, out TaxBal, lData);
                                else if (pItem.Debtor.Contains("C.O.S."))
                                    getGRVBalances(false, pItem.Debtor.ToUpper().Contains("EXCL"), lData.GRVInvoices[i].SupplierName, out Bal, out TaxBal, lData);
                                else if (pItem.Debtor.Contains("Delivery Fee"))
                                    Bal = getGRVBalances(true, false, lData.GRVInvoices[i].SupplierName, lData);
                                else if (pItem.Debtor.Contains("Discount"))
                                    Bal = getGRVBalances(false, true, lData.GRVInvoices[i].SupplierName, lData);

                                // Suppliers whose selected total is zero are left out.
                                if (Bal != 0)
                                {
                                    lAccSummExpRow = new AccountingSummaryExportRow();
                                    lAccSummExpRow.Debtor = string.Empty;
                                    // The tag keeps the suppliers GL code, the supplier name and
                                    // the parent label, which together identify which supplier
                                    // total this row came from.
                                    lTag = new TagStruct
                                    {
                                        GLCode = mSuppliersGLCode,
                                        SupplierName = lData.GRVInvoices[i].SupplierName,
                                        Parent = pItem.Debtor,
                                    };
                                    lAccSummExpRow.Tag = lTag;
                                    lAccSummExpRow.GLCode = string.Empty;
                                    lAccSummExpRow.GLDescription = lData.GRVInvoices[i].SupplierName;
                                    lAccSummExpRow.Folio = string.Empty;
                                    lAccSummExpRow.EffectiveDate = string.Empty;
                                    lAccSummExpRow.BankDate = string.Empty;
                                    lAccSummExpRow.CaptureDate = string.Empty;
                                    // Only Tax and TotalCredit carry figures on supplier rows, and
                                    // TransTypeID is not assigned.
                                    lAccSummExpRow.ExclTax = string.Empty;
                                    lAccSummExpRow.Tax = formatStringForDayEnd(TaxBal);
                                    lAccSummExpRow.InclTax = string.Empty;
                                    lAccSummExpRow.TaxPercentage = string.Empty;
                                    lAccSummExpRow.TotalCredit = formatStringForDayEnd(Bal);
                                    lSubRows.Add(lAccSummExpRow);
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception ex) { Utils.WriteLog(ex, Utils.LogType.General); }
            // On an exception, this returns only the rows added before the failure.
            return lSubRows;
        }

        /// <summary>
        /// Sums Amount and TaxAmount over transactions matching the GL code, invoice ID and exact
        /// tax rate. Unlike the TagStruct overload, it has no reconciliation scope check. Both
        /// outputs are zero when there are no transactions, and an exception leaves the partial
        /// sums after logging.
        /// </summary>
        private static void getBalances(string pSelectedGLCode, int pInvoiceID, bool pIsPayment, bool pIsDeposit, double pTaxPerc, out decimal balance, out decimal taxBalance, bool pIsExpenseType, bool pExludeOthers, Structs.AccountingExportStruct reportData)
        {
            balance = 0;
            taxBalance = 0;
            try
            {
                if (reportData.Transactions != null && reportData.Transactions.Count > 0)
                {
                    for (int i = 0; i < reportData.Transactions.Count; i++)
                    {
                        // The close-date side filter applies only when pIsPayment is set. Deposits
                        // take effective days after the close date, and everything else takes days
                        // on or before it.
                        if (!pIsPayment || (pIsDeposit && reportData.Balances.CloseDate < reportData.Transactions[i].EffectiveDate.Date || !pIsDeposit && reportData.Balances.CloseDate >= reportData.Transactions[i].EffectiveDate.Date))
                        {

                            if (pSelectedGLCode == reportData.Transactions[i].GLCode && pInvoiceID == reportData.Transactions[i].InvoiceID && pTaxPerc == reportData.Transactions[i].TaxPercentage)
                            {
                                // For expense types, this keeps only transactions whose
                                // ExcludeFromOthers equals pExludeOthers. Example: pExludeOthers
                                // false skips a transaction flagged true. Non-expense types keep
                                // every match.
                                if (!(pIsExpenseType && (!pExludeOthers && reportData.Transactions[i].ExcludeFromOthers || pExludeOthers && !reportData.Transactions[i].ExcludeFromOthers)))
                                {
                                    balance += reportData.Transactions[i].Amount;
                                    taxBalance += reportData.Transactions[i].TaxAmount;
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception ex) { Utils.WriteLog(ex, Utils.LogType.General); }
        }

        /// <summary>
        /// Totals one invoice for the invoice rows. It applies the same scope rule as the caller:
        /// other summary types count only this reconciliation and reversals. Payment tags count
        /// only transactions on their side of the close date, compared by the date part of the effective date.
        /// </summary>
        private static void getBalances(string pSelectedGLCode, int pInvoiceID, TagStruct pTag, double pTaxPerc, Structs.AccountingExportStruct ReportData, Enums.ReportAccountingType AccountingType, int pReconID, out decimal balance, out decimal taxBalance)
        {
            // The outputs are zeroed before the try, so callers get defined values even when the
            // loop throws partway.
            balance = 0;
            taxBalance = 0;
            try
            {
                if (ReportData.Transactions != null && ReportData.Transactions.Count > 0)
                {
                    for (int i = 0; i < ReportData.Transactions.Count; i++)
                    {
                        if (AccountingType == Enums.ReportAccountingType.CloseAndPost || (ReportData.Transactions[i].ReconID == pReconID || ReportData.Transactions[i].IsReversal))
                        {
                            if (pSelectedGLCode == ReportData.Transactions[i].GLCode && pInvoiceID == ReportData.Transactions[i].InvoiceID && pTaxPerc == ReportData.Transactions[i].TaxPercentage)
                            {
                                // For a payment tag, transactions on the wrong side of the close
                                // date are skipped before the type-20 rule is applied.
                                if (pTag.IsPayment)
                                {
                                    if ((pTag.IsDeposit && ReportData.Balances.CloseDate < ReportData.Transactions[i].EffectiveDate.Date || !pTag.IsDeposit && ReportData.Balances.CloseDate >= ReportData.Transactions[i].EffectiveDate.Date))
                                    {
                                    }
                                    else
                                    {
                                        continue;
                                    }

                                    // Only close-and-post applies the type-20 rule. A payment-made
                                    // tag skips invoiced type-20 payments; any other payment tag
                                    // skips uninvoiced type-20 payments.
                                    if (AccountingType == Enums.ReportAccountingType.CloseAndPost)
                                    {
                                        if (pTag.IsPaymentMade)
                                        {
                                            if ((ReportData.Transactions[i].PaymentTypeID == 20 && ReportData.Transactions[i].InvoiceID > 0))
                                            {
                                                continue;
                                            }
                                        }
                                        else
                                        {
                                            if (ReportData.Transactions[i].PaymentTypeID == 20 && ReportData.Transactions[i].InvoiceID <= 0)
                                            {
                                                continue;
                                            }
                                        }
                                    }
                                }

                                // When the tag is an expense, only transactions whose
                                // ExcludeFromOthers equals the tag's ExcludeOthers are added.
                                // Non-expense tags add every matching transaction.
                                if (!(pTag.IsExpense && pTag.ExcludeOthers != ReportData.Transactions[i].ExcludeFromOthers))
                                {
                                    balance += ReportData.Transactions[i].Amount;
                                    taxBalance += ReportData.Transactions[i].TaxAmount;
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception ex) { Utils.WriteLog(ex, Utils.LogType.General); }
        }

        /// <summary>
        /// Totals non-payment transactions in this reconciliation or reversals, matching the GL
        /// code and exact tax rate. pIsExpenseType selects expense-type transactions; otherwise it
        /// selects non-expense ones. Besides the net and tax totals, it splits amounts into a
        /// credit sum and a debit sum.
        /// </summary>
        private static void getBalances(string pSelectedGLCode, double pTaxPerc, out decimal balance, out decimal taxBalance, bool pIsExpenseType, bool pExludeOthers, out decimal pCR, out decimal pDR, Structs.AccountingExportStruct reportdata, int pReconID)
        {
            pCR = 0;
            pDR = 0;
            balance = 0;
            taxBalance = 0;

            try
            {
                if (reportdata.Transactions != null && reportdata.Transactions.Count > 0)
                {

                    for (int i = 0; i < reportdata.Transactions.Count; i++)
                    {
                        // This overload always restricts to the given reconciliation plus
                        // reversals, with no close-and-post exception.
                        if (reportdata.Transactions[i].ReconID == pReconID || reportdata.Transactions[i].IsReversal)
                        {
                            if (reportdata.Transactions[i].PaymentTypeID <= 0 && pSelectedGLCode == reportdata.Transactions[i].GLCode && pTaxPerc == reportdata.Transactions[i].TaxPercentage)
                            {
                                if (pIsExpenseType && reportdata.Transactions[i].ExpenseTypeID > 0 || !pIsExpenseType && reportdata.Transactions[i].ExpenseTypeID <= 0)
                                {
                                    balance = balance + reportdata.Transactions[i].Amount;
                                    taxBalance = taxBalance + reportdata.Transactions[i].TaxAmount;
                                    // Zero and positive amounts go to pCR, and negative amounts to
                                    // pDR, which stays negative. Amounts 100, -30 and 0 give
                                    // balance 70, pCR 100 and pDR -30.
                                    if (reportdata.Transactions[i].Amount >= 0)
                                        pCR = pCR + reportdata.Transactions[i].Amount;
                                    else
                                        pDR = pDR + reportdata.Transactions[i].Amount;
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception ex) { Utils.WriteLog(ex, Utils.LogType.General); }
        }

        /// <summary>
        /// Applies the same credit/debit split to a caller-supplied list with no filtering. A null
        /// or empty list returns all zeros, and there is no exception handling here.
        /// </summary>
        private static void getBalances(List<Structs.AccountingTransStruct> pTrans, out decimal balance, out decimal taxBalance, out decimal pCR, out decimal pDR)
        {
            pCR = 0;
            pDR = 0;
            balance = 0;
            taxBalance = 0;

            if (pTrans == null || pTrans.Count <= 0)
                return;

            for (int i = 0; i < pTrans.Count; i++)
            {
                balance = balance + pTrans[i].Amount;
                taxBalance = taxBalance + pTrans[i].TaxAmount;
                if (pTrans[i].Amount >= 0)
                    pCR = pCR + pTrans[i].Amount;
                else
                    pDR = pDR + pTrans[i].Amount;
            }
        }

        /// <summary>
        /// Sums one field of the goods-received invoices for a supplier: DeliveryFee, Discount, or
        /// Amount when neither flag is set. Errors are logged and the partial total is returned.
        /// </summary>
        private static decimal getGRVBalances(bool pDeliveryFee, bool pDiscount, string pSupplierName, Structs.AccountingExportStruct reportdata)
        {
            decimal lTotal = 0;
            try
            {
                if (reportdata.GRVInvoices != null && reportdata.GRVInvoices.Count > 0)
                {
                    for (int i = 0; i < reportdata.GRVInvoices.Count; i++)
                    {
                        // A null or empty supplier name totals across every supplier.
                        if (string.IsNullOrEmpty(pSupplierName) || pSupplierName == reportdata.GRVInvoices[i].SupplierName)
                        {
                            // If both flags are set, the delivery fee wins, because it is tested
                            // first.
                            if (pDeliveryFee)
                                lTotal += reportdata.GRVInvoices[i].DeliveryFee;
                            else if (pDiscount)
                                lTotal += reportdata.GRVInvoices[i].Discount;
                            else
                                lTotal += reportdata.GRVInvoices[i].Amount;
                        }
                    }
                }
            }
            catch (Exception ex) { Utils.WriteLog(ex, Utils.LogType.General); }

            return lTotal;
        }

        /// <summary>
        /// Totals goods-received detail lines for a supplier, split by whether the product is a
        /// general expense. pBalance receives tax-inclusive or tax-exclusive sums depending on
        /// pExclTax, and pTaxBalance receives the tax part. Errors are logged, leaving partial
        /// sums.
        /// </summary>
        private static void getGRVBalances(bool pGeneralExpense, bool pExclTax, string pSupplierName, out decimal pBalance, out decimal pTaxBalance, Structs.AccountingExportStruct reportdata)
        {
            decimal Amount = 0;
            decimal TotalAmount = 0;
            pBalance = 0;
            pTaxBalance = 0;

            try
            {
                if (reportdata.GRVInvoices != null && reportdata.GRVInvoices.Count > 0)
                {
                    for (int i = 0; i < reportdata.GRVInvoices.Count; i++)
                    {
                        if (string.IsNullOrEmpty(pSupplierName) || pSupplierName == reportdata.GRVInvoices[i].SupplierName)
                        {
                            for (int j = 0; j < reportdata.GRVInvoices[i].Details.Count; j++)
                            {
                                // This is the net line value after returns, plus the line discount
                                // as stored. Unit price 10, 5 received, 1 returned and Discount 2
                                // give Amount 42.
                                Amount = reportdata.GRVInvoices[i].Details[j].UnitPrice * (reportdata.GRVInvoices[i].Details[j].UnitsReceived - reportdata.GRVInvoices[i].Details[j].UnitsReturned) + reportdata.GRVInvoices[i].Details[j].Discount;
                                // Scales the net value by (100 + rate) / 100 to get the
                                // tax-inclusive value. The tax part later is TotalAmount minus
                                // Amount.
                                TotalAmount = Amount * (decimal)((100 + reportdata.GRVInvoices[i].Details[j].TaxPercentage) / 100);

                                // Each detail line is classified by its product through the cache,
                                // not by the invoice.
                                bool lIsGeneralExpense = SdlCache.IsGeneralExpense(reportdata.GRVInvoices[i].Details[j].ProductID);

                                // General-expense mode adds every general-expense line
                                // tax-inclusive, whatever its rate. Non-general mode ignores
                                // general-expense lines.
                                if (pGeneralExpense && lIsGeneralExpense)
                                {
                                    pBalance += TotalAmount;
                                    pTaxBalance += TotalAmount - Amount;
                                }
                                else if (!pGeneralExpense && !lIsGeneralExpense)
                                {
                                    // The excl-tax variant adds only zero-rated lines, at their
                                    // net value, and adds no tax.
                                    if (pExclTax)
                                    {
                                        if (reportdata.GRVInvoices[i].Details[j].TaxPercentage == 0)
                                        {
                                            pBalance += Amount;
                                        }
                                    }
                                    else
                                    {
                                        // The incl-tax variant adds only taxed lines. Together the
                                        // two C.O.S. variants split non-general lines by whether
                                        // they carry tax.
                                        if (reportdata.GRVInvoices[i].Details[j].TaxPercentage != 0)
                                        {
                                            pBalance += TotalAmount;
                                            pTaxBalance += TotalAmount - Amount;
                                        }

                                    }
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception ex) { Utils.WriteLog(ex, Utils.LogType.General); }
        }

        /// <summary>
        /// Decides whether a transaction counts as a sale, testing exclusions in order. For
        /// non-close-and-post types it checks reconciliation scope first, then excludes payments,
        /// then expenses, then levies. Anything left is a sale.
        /// </summary>
        private static bool isSales(Structs.AccountingTransStruct pTran, int pReconID, Enums.ReportAccountingType pAccountingType)
        {
            if (pAccountingType != Enums.ReportAccountingType.CloseAndPost && pTran.ReconID != pReconID && !pTran.IsReversal)
            {
                return false;
            }
            else if (pTran.PaymentTypeID > 0)
            {
                // Payments are never sales, for any summary type.
                return false;
            }
            else if (pAccountingType == Enums.ReportAccountingType.CloseAndPost && (pTran.ExpenseTypeID > 0 && pTran.ExpenseTypeID != 26 || pTran.GLCode.EndsWith(" (Credit Note)")))
            {
                // Under close-and-post, expense types other than 26 are not sales, nor are GL
                // codes ending in the credit note suffix. An expense of type 26 can therefore
                // still count as a sale.
                return false;
            }
            else if (pAccountingType != Enums.ReportAccountingType.CloseAndPost && pTran.ExpenseTypeID > 0)
            {
                // Outside close-and-post, every expense type is excluded, including 26.
                return false;
            }
            else if (pTran.LevyID > 0)
            {
                // Levy transactions are never sales.
                return false;
            }
            return true;
        }

        /// <summary>
        /// Sums Amount and TaxAmount for sales transactions on one GL code at one exact tax rate.
        /// Both outputs are zero when nothing matches, and an exception logs and leaves the partial
        /// sums.
        /// </summary>
        private static void getSalesBalances(string pSelectedGLCode, double pTaxPerc, out decimal balance, out decimal taxBalance, Structs.AccountingExportStruct ReportData, Enums.ReportAccountingType AccountingType, int pReconID)
        {
            balance = 0;
            taxBalance = 0;
            try
            {
                if (ReportData.Transactions != null && ReportData.Transactions.Count > 0)
                {

                    for (int i = 0; i < ReportData.Transactions.Count; i++)
                    {
                        // Scope and sale classification come entirely from isSales, so any change
                        // there changes these totals too.
                        if (isSales(ReportData.Transactions[i], pReconID, AccountingType))
                        {
                            // The tax rate must match exactly as a double; 15.0 and 15.000001 are
                            // different buckets.
                            if (pSelectedGLCode == ReportData.Transactions[i].GLCode && pTaxPerc == ReportData.Transactions[i].TaxPercentage)
                            {
                                balance = balance + ReportData.Transactions[i].Amount;
                                taxBalance = taxBalance + ReportData.Transactions[i].TaxAmount;
                            }
                        }
                    }
                }
            }
            catch (Exception ex) { Utils.WriteLog(ex, Utils.LogType.General); }
        }
        #endregion
    }
}
