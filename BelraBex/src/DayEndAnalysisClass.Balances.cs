/*
 * Adds up monetary values from an AccountingExportStruct for the day-end accounting export:
 * transaction Amount and TaxAmount per GL code and tax percentage, and GRVInvoices totals per
 * supplier. Most transaction helpers share one filter: under CloseAndPost every transaction
 * counts, otherwise only those whose ReconID equals pReconID or that are reversals. Each method
 * zeroes its results first and then loops over the list. On an exception it logs through
 * Utils.WriteLog and keeps whatever partial sum it had reached. isExpense holds the expense rules
 * that getExpenseBalances applies per transaction.
 */
using SBase;
using System;
using BelraBex.Structs;
using BelraBex.Enums;
using System.Windows.Forms;

namespace BelraBex
{
    public partial class DayEndAnalysisClass
    {
        /// <summary>
        /// Sums Amount and TaxAmount of transactions whose GLCode and TaxPercentage both match
        /// exactly. Under CloseAndPost with pIsExpenseType true, pExludeOthers picks which half is
        /// kept: true keeps only transactions flagged ExcludeFromOthers, false keeps only unflagged
        /// ones. For non-expense calls, or any other accounting type, the flag is ignored.
        /// </summary>
        static void getBalances(string pSelectedGLCode, double pTaxPerc, out decimal balance, out decimal taxBalance, bool pIsExpenseType, bool pExludeOthers, AccountingExportStruct ReportData, ReportAccountingType AccountingType, int pReconID)
        {
            // Out values are set before the try so they are defined even when an exception is
            // caught partway through the loop.
            balance = 0;
            taxBalance = 0;
            try
            {
                if (ReportData.Transactions != null && ReportData.Transactions.Count > 0)
                {
                    for (int t = 0; t < ReportData.Transactions.Count; t++)
                    {
                        // Outside CloseAndPost, a transaction counts only if it belongs to this
                        // reconciliation or is a reversal, whatever its ReconID.
                        if ((AccountingType == ReportAccountingType.CloseAndPost) || (ReportData.Transactions[t].ReconID == pReconID) || (ReportData.Transactions[t].IsReversal))
                        {
                            // TaxPercentage is compared with exact double equality, so a stored
                            // 14.999 does not match a requested 15.
                            if (pSelectedGLCode == ReportData.Transactions[t].GLCode && pTaxPerc == ReportData.Transactions[t].TaxPercentage)
                            {
                                // Example: CloseAndPost, pIsExpenseType true, pExludeOthers false,
                                // transaction flagged ExcludeFromOthers: the inner test is false,
                                // so the transaction is skipped.
                                if (AccountingType != ReportAccountingType.CloseAndPost || (!pIsExpenseType || ((pExludeOthers && ReportData.Transactions[t].ExcludeFromOthers) || (!pExludeOthers && !ReportData.Transactions[t].ExcludeFromOthers))))
                                {
                                    balance = balance + ReportData.Transactions[t].Amount;
                                    taxBalance = taxBalance + ReportData.Transactions[t].TaxAmount;
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Utils.WriteLog(ex, Utils.LogType.ERROR);
            }
        }

        /// <summary>
        /// Sums Amount per GL code with no tax split and no tax-rate match. With pIsPayment false,
        /// every transaction passing the recon filter counts. With pIsPayment true, pIsDeposit
        /// keeps transactions effective after Balances.CloseDate; otherwise it keeps those on or
        /// before it. &amp;&amp; binds tighter than ||, so the condition reads as three
        /// alternatives.
        /// </summary>
        static void getBalances(string pSelectedGLCode, AccountingExportStruct ReportData, ReportAccountingType AccountingType, int pReconID, out decimal balance, bool pIsPayment = false, bool pIsDeposit = false)
        {
            balance = 0;
            try
            {
                if (ReportData.Transactions != null && ReportData.Transactions.Count > 0)
                {
                    for (int t = 0; t < ReportData.Transactions.Count; t++)
                    {
                        if ((AccountingType == ReportAccountingType.CloseAndPost) || (ReportData.Transactions[t].ReconID == pReconID) || (ReportData.Transactions[t].IsReversal))
                        {
                            // Full EffectiveDate values, time included, are compared here, unlike
                            // getPaymentBalances, which compares EffectiveDate.Date.
                            if (!pIsPayment || (pIsDeposit && ReportData.Balances.CloseDate < ReportData.Transactions[t].EffectiveDate || (!pIsDeposit && ReportData.Balances.CloseDate >= ReportData.Transactions[t].EffectiveDate)))
                            {
                                if (pSelectedGLCode == ReportData.Transactions[t].GLCode)
                                {
                                    balance = balance + ReportData.Transactions[t].Amount;
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Utils.WriteLog(ex, Utils.LogType.ERROR);
            }
        }

        /// <summary>
        /// Returns one total over GRVInvoices for the named supplier, or for every supplier when
        /// the name is null or empty. pDeliveryFee takes precedence over pDiscount. With neither
        /// set, the invoice Amount is summed.
        /// </summary>
        static decimal getGRVBalances(bool pDeliveryFee, bool pDiscount, string pSupplierName, AccountingExportStruct ReportData, ReportAccountingType AccountingType, int pReconID)
        {
            decimal ret = 0;
            try
            {
                if (ReportData.GRVInvoices != null && ReportData.GRVInvoices.Count > 0)
                {
                    for (int t = 0; t < ReportData.GRVInvoices.Count; t++)
                    {
                        if (string.IsNullOrEmpty(pSupplierName) || pSupplierName == ReportData.GRVInvoices[t].SupplierName)
                        {
                            if (pDeliveryFee)
                            {
                                ret = ret + ReportData.GRVInvoices[t].DeliveryFee;
                            }
                            else if (pDiscount)
                            {
                                ret = ret + ReportData.GRVInvoices[t].Discount;
                            }
                            else
                            {
                                ret = ret + ReportData.GRVInvoices[t].Amount;
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Utils.WriteLog(ex, Utils.LogType.ERROR);
            }
            return ret;
        }

        /// <summary>
        /// Computes per-line values from each invoice's Details and splits them into buckets.
        /// pGeneralExpense true gathers general-expense lines at gross, with their tax. With it
        /// false, pExclTax true gathers zero-rated lines at net and pExclTax false gathers taxed
        /// lines at gross with tax. Together the three calls cover every line once.
        /// </summary>
        static void getGRVBalances(bool pGeneralExpense, AccountingExportStruct ReportData, ReportAccountingType AccountingType, int pReconID, bool pExclTax, string pSupplierName, out decimal pBalance, out decimal pTaxBalance)
        {
            decimal lAmtExclTax = 0;
            decimal lTotLineAmtIncTax = 0;
            pBalance = 0;
            pTaxBalance = 0;
            try
            {
                if (ReportData.GRVInvoices != null && ReportData.GRVInvoices.Count > 0)
                {
                    for (int i = 0; i < ReportData.GRVInvoices.Count; i++)
                    {
                        if (string.IsNullOrEmpty(pSupplierName) || pSupplierName == ReportData.GRVInvoices[i].SupplierName)
                        {
                            // Details is indexed without a null check; an exception here is logged
                            // and leaves the sums partial.
                            for (int j = 0; j < ReportData.GRVInvoices[i].Details.Count; j++)
                            {
                                // Net value is UnitPrice times units kept (received minus
                                // returned) plus the line Discount. Example: UnitPrice 10, 5
                                // received, 1 returned, Discount 0 gives 40.
                                lAmtExclTax = ReportData.GRVInvoices[i].Details[j].UnitPrice * (ReportData.GRVInvoices[i].Details[j].UnitsReceived - ReportData.GRVInvoices[i].Details[j].UnitsReturned) + ReportData.GRVInvoices[i].Details[j].Discount;
                                // The multiplier is formed from TaxPercentage before the cast to
                                // decimal. Example: 40 at 15 percent gives 40 × 1.15 = 46, so the
                                // tax is 6.
                                lTotLineAmtIncTax = lAmtExclTax * (decimal)((((100 + ReportData.GRVInvoices[i].Details[j].TaxPercentage) / 100)));
                                // The product's cache lookup decides whether the line lands in the
                                // general-expense bucket or one of the two rate buckets.
                                bool isGenEx = SdlCache.IsGeneralExpense(ReportData.GRVInvoices[i].Details[j].ProductID);
                                // General-expense lines are taken at any tax rate, including zero,
                                // which then adds nothing to pTaxBalance.
                                if (pGeneralExpense & isGenEx)
                                {
                                    pBalance = pBalance + lTotLineAmtIncTax;
                                    pTaxBalance = pTaxBalance + (lTotLineAmtIncTax - lAmtExclTax);
                                }
                                else if (!pGeneralExpense && !isGenEx)
                                {
                                    // A zero-rated line's gross equals its net, so only the net is
                                    // added and the tax stays unchanged.
                                    if (pExclTax)
                                    {
                                        if (ReportData.GRVInvoices[i].Details[j].TaxPercentage == 0)
                                        {
                                            pBalance = pBalance + lAmtExclTax;
                                        }
                                    }
                                    else
                                    {
                                        if (ReportData.GRVInvoices[i].Details[j].TaxPercentage != 0)
                                        {
                                            pBalance = pBalance + lTotLineAmtIncTax;
                                            pTaxBalance = pTaxBalance + (lTotLineAmtIncTax - lAmtExclTax);
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Utils.WriteLog(ex, Utils.LogType.ERROR);
            }
        }

        /// <summary>
        /// Returns true when a transaction should count as an expense. Checks run in order and the
        /// first failing one returns false. isExpense has no try of its own; an exception here is
        /// caught by the caller.
        /// </summary>
        static bool isExpense(AccountingTransStruct pTran, AccountingExportStruct ReportData, ReportAccountingType AccountingType, int pReconID)
        {
            // Same recon filter as the other helpers, written as early returns.
            if (AccountingType != ReportAccountingType.CloseAndPost )
            {
                if (pTran.ReconID != pReconID)
                {
                    if (!pTran.IsReversal) 
                    {
                        return false;
                    }
                }
            }
            // A transaction needs a positive ExpenseTypeID and no positive PaymentTypeID; one
            // carrying a payment type is never an expense here.
            if (pTran.ExpenseTypeID <= 0 || pTran.PaymentTypeID > 0)
            {
                return false;
            }
            // CloseAndPost adds more exclusions: GL codes ending in " (Credit Note)", expense
            // types 26 and 6, refunds, and transactions not flagged ExcludeFromOthers.
            if (AccountingType == ReportAccountingType.CloseAndPost )
            {
                if (pTran.GLCode.EndsWith(" (Credit Note)"))
                {
                    return false;
                }
                if (pTran.ExpenseTypeID == 26)
                {
                    return false;
                }
                if (!pTran.ExcludeFromOthers)
                {
                    return false;
                }
                if (pTran.IsReFund)
                {
                    return false;
                }
                if (pTran.ExpenseTypeID == 6)
                {
                    return false;
                }
            }      
            // Expense type 24 is excluded under every accounting type.
            if (pTran.ExpenseTypeID == 24)
            {
                return false; 
            }
           
            
            return true;
        }
        /// <summary>
        /// Same GL code and exact tax-rate match as the first getBalances, but inclusion is decided
        /// wholly by isExpense.
        /// </summary>
        static void getExpenseBalances(string pSelectedGLCode, double pTaxPerc, out decimal balance, out decimal taxBalance, AccountingExportStruct ReportData, ReportAccountingType AccountingType, int pReconID)
        {
            balance = 0;
            taxBalance = 0;
            try
            {
                if (ReportData.Transactions != null && ReportData.Transactions.Count > 0)
                {
                    for (int t = 0; t < ReportData.Transactions.Count; t++)
                    {
                        if (isExpense(ReportData.Transactions[t], ReportData, AccountingType, pReconID))
                        {
                            if (pSelectedGLCode == ReportData.Transactions[t].GLCode && pTaxPerc == ReportData.Transactions[t].TaxPercentage)
                            {
                                balance = balance + ReportData.Transactions[t].Amount;
                                taxBalance = taxBalance + ReportData.Transactions[t].TaxAmount;
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Utils.WriteLog(ex, Utils.LogType.ERROR);
            }
        }

        /// <summary>
        /// Sums Amount and TaxAmount per GL code. pAllTaxes true ignores pTaxPerc. pPaymentsMade
        /// true keeps only PaymentTypeID 20 with no positive InvoiceID. pPaymentsMade false keeps
        /// everything else that is effective on or before the close date, so the two modes never
        /// count the same transaction.
        /// </summary>
        static void getPaymentBalances(string pSelectedGLCode, double pTaxPerc, out decimal balance, out decimal taxBalance, bool pPaymentsMade, bool pAllTaxes, bool pInvoiced, AccountingExportStruct ReportData, ReportAccountingType AccountingType, int pReconID)
        {
            balance = 0;
            taxBalance = 0;
            try
            {
                if (ReportData.Transactions != null && ReportData.Transactions.Count > 0)
                {
                    for (int t = 0; t < ReportData.Transactions.Count; t++)
                    {
                        if ((AccountingType == ReportAccountingType.CloseAndPost) || (ReportData.Transactions[t].ReconID == pReconID) || (ReportData.Transactions[t].IsReversal))
                        {
                            if (pSelectedGLCode == ReportData.Transactions[t].GLCode)
                            {
                                if (pAllTaxes || pTaxPerc == ReportData.Transactions[t].TaxPercentage)
                                {
                                    if (pPaymentsMade)
                                    {
                                        // With an invoice attached, the transaction belongs to the
                                        // other mode even if its payment type is 20.
                                        if (ReportData.Transactions[t].InvoiceID > 0)
                                        {
                                            continue;
                                        }
                                        if (ReportData.Transactions[t].PaymentTypeID != 20)
                                        {
                                            continue;
                                        }
                                    }
                                    else
                                    {
                                        if (ReportData.Transactions[t].PaymentTypeID == 20 && ReportData.Transactions[t].InvoiceID <= 0)
                                        {
                                            continue;
                                        }
                                        // Taking .Date drops the time of day. Example: if
                                        // CloseDate is midnight of day D, a transaction at 15:00
                                        // on D has date D, which is not later, so it is kept.
                                        if (ReportData.Balances.CloseDate < ReportData.Transactions[t].EffectiveDate.Date)
                                        {
                                            continue;
                                        }

                                    }
                                    // Reached only after every continue check above has passed for
                                    // this transaction.
                                    balance = balance + ReportData.Transactions[t].Amount;
                                    taxBalance = taxBalance + ReportData.Transactions[t].TaxAmount;
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Utils.WriteLog(ex, Utils.LogType.ERROR);
            }
        }
    }
}
