/*
 * Builds the detail rows behind one line of the day-end trial balance, and the lists of deposit
 * payments for the same accounting period. TrailBalancePrintReportSubItems loads the accounting
 * summary data once for the given accounting type and reconciliation ID. It reads the tag of the
 * selected summary row and then either walks the transactions, making one child row per invoice,
 * payment, expense or charge, or, for the suppliers GL code, makes one row per supplier from the
 * GRV invoices. AccountingSummaryDeposits lists deposit payments in one of two ways. OnHand rows
 * come from the in-memory transactions, and the other report types come from a SQL query over the
 * transactions table. Both paths end with a total row. The private get…Transactions helpers filter
 * the same transaction list by type, GL code, tax percentage and reconciliation.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using DatabaseHandlers;
using DatabaseHandlers.DatabaseInterface;
namespace BelraBex
{
    public partial class DayEndAnalysisClass
    {
        ///<summary>
        ///<para>Funcion : TrailBalancePrintReportSubItems</para>
        ///<para>Prints the Sub-Items used in the Day End Trail Balance Report</para>
        ///</summary>
        public static List<DayEndAnalysisClass.TrailBalanceRow> TrailBalancePrintReportSubItems(DayEndAnalysisClass.TrailBalanceRow pItem, int pReconID, Enums.ReportAccountingType AccountingType)
        {
            // Holds the reservation number shown as the folio. It is reset to empty before each
            // row that uses it, so a value from an earlier transaction never carries over.
            string TransFolio = string.Empty;
            // The child rows returned to the caller. The list is empty when nothing matches, and
            // it is returned as is on the CloseAndPost early exit.
            List<DayEndAnalysisClass.TrailBalanceRow> tList = new List<DayEndAnalysisClass.TrailBalanceRow>();
            try
            {
                // Loaded once per call. Its Transactions, GRVInvoices and Balances (CloseDate,
                // Debtor) drive every branch below, so all rows come from the same snapshot of the
                // period.
                Structs.AccountingExportStruct ReportData = GarletorMonthEnds.GetAcountingSummaryData(AccountingType, pReconID);

                DayEndAnalysisClass.TrailBalanceRow nrow;
                // The tag of the summary row being expanded. Its GLCode, IsPayment, IsDeposit,
                // IsExpense, ExcludeOthers and TaxPercentage decide which transactions turn into
                // child rows and how they are shown.
                DayEndAnalysisClass.TagStruct TagStr = pItem.Tag;
                // Used only in the CloseAndPost invoice path, so that several transactions of one
                // invoice collapse into a single row.
                List<int> ProccesedInvoices = new List<int>();      // List of invoice ids that have been processed already to ensure no duplicates are added
                // Stays null until the transaction walk starts. It is then filled with each
                // invoice ID seen in CloseAndPost mode.
                List<int> ProcessedTransactionIds = null;               // Transactions Ids that have been processed already to avoid duplication
                // Filled lazily from the cache the first time a deposit row needs the deposit
                // code, then reused for the rest of the loop.
                SdlVenueInfo venue = null;

                double TaxPerc = 0.00;
                try
                {
                     if (pItem.TaxPercentage != null && !string.IsNullOrEmpty(pItem.TaxPercentage))
                         TaxPerc = Convert.ToDouble(pItem.TaxPercentage);
                }
                catch
                { }

                /* Extract Debtor Sub-GL Items
                ==================================================================*/
                DayEndAnalysisClass.TagStruct Tstruct = pItem.Tag;
                if ((TagStr.GLCode == pItem.Tag.GLCode) && (TagStr.TaxPercentage == pItem.Tag.TaxPercentage))     // Verifying that the TAX % is the same for the matching item
                {
                    // Payments Sub GLCodes
                    if ((!TagStr.IsPayment) || ((Tstruct = pItem.Tag).IsPayment && (TagStr.IsDeposit == Tstruct.IsDeposit)))
                    {
                        {
                            // If its a Pastel Export then by virtue of the fact the GL Code is already processed just ignore
                            if ((AccountingType == Enums.ReportAccountingType.CloseAndPost) && !((TagStr.ExcludeOthers && (Tstruct = pItem.Tag).ExcludeOthers) || (!TagStr.ExcludeOthers && !Tstruct.ExcludeOthers))) return tList;

                            if (TagStr.IsExpense == pItem.Tag.IsExpense)// Ignore Product Items if its an Expense
                            {
                                // The suppliers GL code takes its figures from the GRV invoices in
                                // the else branch below, not from the transaction list.
                                if (TagStr.GLCode != mSuppliersGLCode)// Ignore Suppliers as this is processed seperately
                                {
                                    // A new list on each call, so invoice IDs from earlier reports
                                    // never leak into this one.
                                    ProcessedTransactionIds = new List<int>();
                                    // Get Invoice IDs
                                    if (ReportData.Transactions != null && ReportData.Transactions.Count > 0)
                                    {
                                        // Single pass over the transactions. Each one that passes
                                        // the reconciliation and GL filters goes to at most one
                                        // branch: invoice, payment, expense or charge. The order
                                        // of the else-if chain sets that precedence.
                                        for (int i = 0; i < ReportData.Transactions.Count; i++)
                                        {
                                            // Build List of Invoice Ids
                                            if ((AccountingType == Enums.ReportAccountingType.CloseAndPost) && (ReportData.Transactions[i].InvoiceID > 0) && !ProcessedTransactionIds.Contains(ReportData.Transactions[i].InvoiceID))
                                                ProcessedTransactionIds.Add(ReportData.Transactions[i].InvoiceID);

                                            // Keeps only this reconciliation's transactions, plus
                                            // reversals from any reconciliation.
                                            if ((ReportData.Transactions[i].ReconID == pReconID) || ReportData.Transactions[i].IsReversal)
                                            {
                                                // Only transactions posted to the same GL code as
                                                // the selected summary row become its children.
                                                if (ReportData.Transactions[i].GLCode == TagStr.GLCode)
                                                {
                                                    // In CloseAndPost mode, a transaction that belongs
                                                    // to an invoice is reported as one aggregated
                                                    // invoice row, not line by line.
                                                    if ((ReportData.Transactions[i].InvoiceID > 0) && (AccountingType == Enums.ReportAccountingType.CloseAndPost))
                                                    {
                                                        if ((ProcessedTransactionIds != null) && (ProcessedTransactionIds.Count > 0) && ProcessedTransactionIds.Contains(ReportData.Transactions[i].InvoiceID))
                                                        {
                                                            // Worked example: with close date D and a payment
                                                            // effective on D+1, a payment-tag row skips it and a
                                                            // deposit-tag row keeps it. If the payment is
                                                            // effective on D, the reverse holds. Only the date
                                                            // part of EffectiveDate is compared.
                                                            if (TagStr.IsPayment && TagStr.IsDeposit && (ReportData.Balances.CloseDate >= ReportData.Transactions[i].EffectiveDate.Date))
                                                                continue; // Ignore Deposits not effective after the close date
                                                            else if (TagStr.IsPayment && !TagStr.IsDeposit && (ReportData.Balances.CloseDate < ReportData.Transactions[i].EffectiveDate.Date))
                                                                continue; // Ignore Payments effective after the close date

                                                            // Only the first transaction seen for an invoice
                                                            // makes a row. Later transactions of the same
                                                            // invoice are skipped here.
                                                            if (!ProccesedInvoices.Contains(ReportData.Transactions[i].InvoiceID))
                                                            {
                                                                decimal amount = 0;
                                                                decimal tax = 0;

                                                                // The invoice is marked before its totals are
                                                                // fetched. An invoice whose total comes back as zero
                                                                // is therefore not looked at again, even though it
                                                                // adds no row.
                                                                ProccesedInvoices.Add(ReportData.Transactions[i].InvoiceID);

                                                                // getBalances returns, through its out parameters,
                                                                // the amount and tax for this GL code and invoice,
                                                                // using the tag's payment, deposit, expense and
                                                                // exclusion flags, the parsed percentage and the
                                                                // report data. Only a nonzero amount produces a row.
                                                                getBalances(ReportData.Transactions[i].GLCode, ReportData.Transactions[i].InvoiceID, TagStr.IsPayment,TagStr.IsDeposit, TaxPerc, out amount, out tax, TagStr.IsExpense, TagStr.ExcludeOthers, ReportData);
                                                                if (amount != 0)
                                                                {
                                                                    // Reverse Value
                                                                    if ((AccountingType == Enums.ReportAccountingType.CloseAndPost) && ReportData.Transactions[i].AdjustNegativeAmount)
                                                                    {
                                                                        // AdjustNegativeAmount in CloseAndPost mode flips
                                                                        // the sign of the amount and the tax together, which
                                                                        // keeps ExclTax = amount - tax consistent.
                                                                        amount = amount * -1;
                                                                        tax = tax * -1;
                                                                    }

                                                                    nrow = new DayEndAnalysisClass.TrailBalanceRow();

                                                                    // The debtor column shows the invoice number and the
                                                                    // invoice's short date, joined by " - ".
                                                                    nrow.Debtor = ReportData.Transactions[i].InvoiceID.ToString() + " - " + ReportData.Transactions[i].InvoiceDate.ToShortDateString();

                                                                    TagStruct newtag = new TagStruct();
                                                                    newtag.GLCode = TagStr.GLCode;
                                                                    newtag.InvoiceID = ReportData.Transactions[i].InvoiceID;
                                                                    // The child tag is marked as a payment only when
                                                                    // this transaction has a payment type. The deposit
                                                                    // flag is then inherited from the summary row's tag.
                                                                    if (ReportData.Transactions[i].PaymentTypeID > 0)
                                                                    {
                                                                        newtag.IsPayment = true;
                                                                        newtag.IsDeposit = TagStr.IsDeposit;
                                                                    }
                                                                    newtag.ExcludeOthers = TagStr.ExcludeOthers;
                                                                    newtag.IsExpense = TagStr.IsExpense;
                                                                    // The tag carries the percentage parsed from the
                                                                    // summary row, not the transaction's own percentage.
                                                                    newtag.TaxPercentage = TaxPerc;
                                                                    nrow.Tag = newtag;

                                                                    nrow.GLCode = ReportData.Transactions[i].GLCode.ToString();
                                                                    nrow.GLDescription = ReportData.Transactions[i].GLDescription.ToString();
                                                                    nrow.Folio = string.Empty;
                                                                    nrow.EffectiveDate = string.Empty;
                                                                    nrow.BankDate = string.Empty;
                                                                    nrow.CaptureDate = string.Empty;
                                                                    // Excluding-tax value is derived from the totals.
                                                                    // For example, an amount of 115 with tax of 15 shows
                                                                    // 100 excl, 15 tax and 115 incl.
                                                                    nrow.ExclTax = formatStringForDayEnd(amount - tax);
                                                                    nrow.Tax = formatStringForDayEnd(tax);
                                                                    nrow.InclTax = formatStringForDayEnd(amount);
                                                                    nrow.TaxPercentage = formatStringForDayEnd(Convert.ToDecimal(TaxPerc));
                                                                    // The column is picked by the sign of this
                                                                    // transaction's own Amount, not by the aggregated
                                                                    // amount. Only one of TrailBalanceDR and
                                                                    // TrailBalanceCR is assigned, and the other keeps
                                                                    // its default.
                                                                    if (ReportData.Transactions[i].Amount > 0)
                                                                    {
                                                                        nrow.TrailBalanceDR = string.Empty;
                                                                        nrow.TrailBalanceCR = formatStringForDayEnd(amount);
                                                                    }
                                                                    else
                                                                        nrow.TrailBalanceDR = formatStringForDayEnd(amount);

                                                                    // Type precedence: a payment type wins over an
                                                                    // expense type, and anything with neither is treated
                                                                    // as a charge.
                                                                    if (ReportData.Transactions[i].PaymentTypeID > 0)
                                                                        nrow.TransTypeID = DayEndAnalysisClass.tranType.payments;
                                                                    else if (ReportData.Transactions[i].ExpenseTypeID > 0)
                                                                        nrow.TransTypeID = DayEndAnalysisClass.tranType.expenses;
                                                                    else
                                                                        nrow.TransTypeID = DayEndAnalysisClass.tranType.charges;

                                                                    tList.Add(nrow);
                                                                }
                                                            }
                                                        }
                                                    }
                                                    else if (ReportData.Transactions[i].PaymentTypeID > 0)
                                                    {
                                                        // Besides the deposit date rule, a summary row whose
                                                        // tag is not a payment drops every payment
                                                        // transaction here. Payment lines appear only under
                                                        // payment summary rows.
                                                        if ((TagStr.IsPayment && TagStr.IsDeposit && (ReportData.Balances.CloseDate >= ReportData.Transactions[i].EffectiveDate.Date)) || !TagStr.IsPayment)
                                                            continue; // Ignore Deposits not effective after the close date
                                                        else if (TagStr.IsPayment && !TagStr.IsDeposit && (ReportData.Balances.CloseDate < ReportData.Transactions[i].EffectiveDate.Date))
                                                            continue; // Ignore Payments effective after the close date

                                                        // The transaction amount is taken as stored, with
                                                        // the same CloseAndPost sign reversal used in the
                                                        // invoice path.
                                                        decimal amount = ReportData.Transactions[i].Amount;
                                                        if ((AccountingType == Enums.ReportAccountingType.CloseAndPost) && ReportData.Transactions[i].AdjustNegativeAmount)
                                                            amount = amount * -1;

                                                        TransFolio = string.Empty;
                                                        if (ReportData.Transactions[i].ReservationID > 0)
                                                            TransFolio = ReportData.Transactions[i].ReservationID.ToString();

                                                        // The period's default debtor. For deposit rows it
                                                        // is replaced by the venue's deposit code when one
                                                        // is set.
                                                        string sDebtor = ReportData.Balances.Debtor;

                                                        if (TagStr.IsDeposit)
                                                        {
                                                            // The active venue is read from the cache at most
                                                            // once per call.
                                                            if (venue == null)
                                                                venue = GarletorCache.ActiveVenue;

                                                            if ((venue != null) && !string.IsNullOrEmpty(venue.PastelDepositCode))
                                                                sDebtor = venue.PastelDepositCode;
                                                        }
                                                        nrow = new DayEndAnalysisClass.TrailBalanceRow();

                                                        nrow.Debtor = sDebtor;

                                                        TagStruct newtag = new TagStruct();
                                                        newtag.GLCode = TagStr.GLCode;
                                                        newtag.TransactionID = ReportData.Transactions[i].TransactionID;
                                                        newtag.ReservationID = ReportData.Transactions[i].ReservationID;
                                                        newtag.AccountID = ReportData.Transactions[i].AccountID;
                                                        newtag.IsPayment= true;
                                                        // Recomputed from this transaction's dates. It is
                                                        // true when the effective date and time lie after
                                                        // the close date, so the child tag records which
                                                        // side of the close it falls on.
                                                        newtag.IsDeposit = ReportData.Balances.CloseDate < ReportData.Transactions[i].EffectiveDate;
                                                        nrow.Tag = newtag;

                                                        nrow.GLCode = ReportData.Transactions[i].GLCode;
                                                        nrow.GLDescription = ReportData.Transactions[i].Description;
                                                        nrow.Folio = TransFolio;
                                                        nrow.EffectiveDate = ReportData.Transactions[i].EffectiveDate.ToShortDateString();
                                                        nrow.BankDate = ReportData.Transactions[i].BankDate.ToShortDateString();
                                                        nrow.CaptureDate = ReportData.Transactions[i].CreatedDate.ToShortDateString();
                                                        // Payment rows carry no tax split. Only the dates,
                                                        // folio and DR/CR amount are filled.
                                                        nrow.ExclTax = string.Empty;
                                                        nrow.Tax = string.Empty;
                                                        nrow.InclTax = string.Empty;
                                                        nrow.TaxPercentage = string.Empty;
                                                        if (ReportData.Transactions[i].Amount > 0)
                                                        {
                                                            nrow.TrailBalanceDR = string.Empty;
                                                            nrow.TrailBalanceCR = formatStringForDayEnd(amount);
                                                        }
                                                        else
                                                            nrow.TrailBalanceDR = formatStringForDayEnd(amount);

                                                        // Payment rows are always typed as payments,
                                                        // whatever the summary row's flags.
                                                        nrow.TransTypeID = DayEndAnalysisClass.tranType.payments;
                                                        tList.Add(nrow);
                                                    }
                                                    else if (ReportData.Transactions[i].ExpenseTypeID > 0)
                                                    {
                                                        // Expense transactions produce rows only under an
                                                        // expense summary row. Because of the else-if chain,
                                                        // they never fall through to the charges branch
                                                        // below.
                                                        if (TagStr.IsExpense)
                                                        {
                                                            TransFolio = string.Empty;
                                                            if (ReportData.Transactions[i].ReservationID > 0)
                                                                TransFolio = ReportData.Transactions[i].ReservationID.ToString();

                                                            // With no tax percentage on the summary row, each
                                                            // expense is shown as one gross amount, with excl
                                                            // and tax left blank.
                                                            if ((pItem.TaxPercentage == null) || string.IsNullOrEmpty(pItem.TaxPercentage))
                                                            {
                                                                // The transaction's Amount is used as the gross
                                                                // value, flipped for CloseAndPost transactions
                                                                // flagged AdjustNegativeAmount.
                                                                decimal amount = ReportData.Transactions[i].Amount;
                                                                if ((AccountingType == Enums.ReportAccountingType.CloseAndPost) && ReportData.Transactions[i].AdjustNegativeAmount)
                                                                    amount = amount * -1;

                                                                nrow = new DayEndAnalysisClass.TrailBalanceRow();

                                                                nrow.Debtor = ReportData.Balances.Debtor;
                                                                TagStruct newtag = new TagStruct();
                                                                newtag.GLCode = TagStr.GLCode;
                                                                newtag.TransactionID = ReportData.Transactions[i].TransactionID;
                                                                newtag.ReservationID = ReportData.Transactions[i].ReservationID;
                                                                newtag.AccountID = ReportData.Transactions[i].AccountID;
                                                                newtag.ExcludeOthers = TagStr.ExcludeOthers;
                                                                newtag.IsExpense = TagStr.IsExpense;
                                                                // The child tag keeps the transaction's own tax
                                                                // percentage, along with the exclusion and expense
                                                                // flags of the parent.
                                                                newtag.TaxPercentage = ReportData.Transactions[i].TaxPercentage;
                                                                nrow.Tag = newtag;

                                                                nrow.GLCode = ReportData.Transactions[i].GLCode;
                                                                nrow.GLDescription = ReportData.Transactions[i].Description;
                                                                nrow.Folio = TransFolio;
                                                                nrow.EffectiveDate = ReportData.Transactions[i].EffectiveDate.ToShortDateString();
                                                                nrow.BankDate = string.Empty;
                                                                nrow.CaptureDate = ReportData.Transactions[i].CreatedDate.ToShortDateString();
                                                                nrow.ExclTax = string.Empty;
                                                                nrow.Tax = string.Empty;
                                                                nrow.InclTax = formatStringForDayEnd(amount);
                                                                nrow.TaxPercentage = string.Empty;
                                                                if (ReportData.Transactions[i].Amount > 0)
                                                                {
                                                                    nrow.TrailBalanceDR = string.Empty;
                                                                    nrow.TrailBalanceCR = formatStringForDayEnd(amount);
                                                                }
                                                                else
                                                                    nrow.TrailBalanceDR = formatStringForDayEnd(amount);

                                                                nrow.TransTypeID = DayEndAnalysisClass.tranType.expenses;
                                                                tList.Add(nrow);
                                                            }
                                                            else
                                                            {
                                                                // Only expenses whose percentage exactly equals the
                                                                // tag's percentage (a double compared with ==) are
                                                                // listed under a summary row that has a percentage.
                                                                if (ReportData.Transactions[i].TaxPercentage == TagStr.TaxPercentage)
                                                                {

                                                                    decimal amount = ReportData.Transactions[i].Amount;
                                                                    // The tax comes straight from the transaction's
                                                                    // TaxAmount and is flipped together with the amount,
                                                                    // so the excl/tax/incl split stays consistent.
                                                                    decimal tax = ReportData.Transactions[i].TaxAmount;
                                                                    if ((AccountingType == Enums.ReportAccountingType.CloseAndPost) && ReportData.Transactions[i].AdjustNegativeAmount)
                                                                    {
                                                                        amount = amount * -1;
                                                                        tax = tax * -1;
                                                                    }

                                                                    nrow = new DayEndAnalysisClass.TrailBalanceRow();

                                                                    nrow.Debtor = ReportData.Balances.Debtor;
                                                                    TagStruct newtag = new TagStruct();
                                                                    newtag.GLCode = TagStr.GLCode;
                                                                    newtag.TransactionID = ReportData.Transactions[i].TransactionID;
                                                                    newtag.ReservationID = ReportData.Transactions[i].ReservationID;
                                                                    newtag.AccountID = ReportData.Transactions[i].AccountID;
                                                                    // Unlike the no-percentage case above, this tag sets
                                                                    // no ExcludeOthers or IsExpense values.
                                                                    newtag.TaxPercentage = ReportData.Transactions[i].TaxPercentage;
                                                                    nrow.Tag = newtag;

                                                                    nrow.GLCode = ReportData.Transactions[i].GLCode;
                                                                    nrow.GLDescription = ReportData.Transactions[i].Description;
                                                                    nrow.Folio = TransFolio;
                                                                    nrow.EffectiveDate = ReportData.Transactions[i].EffectiveDate.ToShortDateString();
                                                                    nrow.BankDate = string.Empty;
                                                                    nrow.CaptureDate = ReportData.Transactions[i].CreatedDate.ToShortDateString();
                                                                    nrow.ExclTax = formatStringForDayEnd(amount - tax);
                                                                    nrow.Tax = formatStringForDayEnd(tax);
                                                                    nrow.InclTax = formatStringForDayEnd(amount);
                                                                    nrow.TaxPercentage = formatStringForDayEnd(Convert.ToDecimal(ReportData.Transactions[i].TaxPercentage));
                                                                    if (ReportData.Transactions[i].Amount > 0)
                                                                    {
                                                                        nrow.TrailBalanceDR = string.Empty;
                                                                        nrow.TrailBalanceCR = formatStringForDayEnd(amount);
                                                                    }
                                                                    else
                                                                        nrow.TrailBalanceDR = formatStringForDayEnd(amount);

                                                                    nrow.TransTypeID = DayEndAnalysisClass.tranType.expenses;
                                                                    tList.Add(nrow);
                                                                }
                                                            }
                                                        }
                                                    }
                                                    else if (!TagStr.IsExpense && (ReportData.Transactions[i].TaxPercentage == TagStr.TaxPercentage))
                                                    {
                                                        // The folio shows the reservation number when there
                                                        // is one, otherwise it stays blank.
                                                        TransFolio = string.Empty;
                                                        if (ReportData.Transactions[i].ReservationID > 0)
                                                            TransFolio = ReportData.Transactions[i].ReservationID.ToString();

                                                        //despite the reservation or its status, the product or charge is added to the report
                                                        nrow = new DayEndAnalysisClass.TrailBalanceRow();

                                                        // Charge rows always use the period's default
                                                        // debtor. The deposit code override applies only to
                                                        // payment rows.
                                                        nrow.Debtor = ReportData.Balances.Debtor;

                                                        TagStruct newtag = new TagStruct();
                                                        newtag.GLCode = TagStr.GLCode;
                                                        newtag.TransactionID = ReportData.Transactions[i].TransactionID;
                                                        newtag.ReservationID = ReportData.Transactions[i].ReservationID;
                                                        newtag.AccountID = ReportData.Transactions[i].AccountID;
                                                        newtag.TaxPercentage = ReportData.Transactions[i].TaxPercentage;
                                                        nrow.Tag = newtag;

                                                        nrow.GLCode = ReportData.Transactions[i].GLCode;
                                                        nrow.GLDescription = ReportData.Transactions[i].Description;
                                                        nrow.Folio = TransFolio;
                                                        nrow.EffectiveDate = ReportData.Transactions[i].EffectiveDate.ToShortDateString();
                                                        nrow.BankDate = string.Empty;
                                                        nrow.CaptureDate = ReportData.Transactions[i].CreatedDate.ToShortDateString();
                                                        // The transaction's amounts are used as stored here.
                                                        // AdjustNegativeAmount is not applied in this
                                                        // branch, so excl, tax, incl and DR/CR all reflect
                                                        // the raw sign.
                                                        nrow.ExclTax = formatStringForDayEnd(ReportData.Transactions[i].Amount - ReportData.Transactions[i].TaxAmount);
                                                        nrow.Tax = formatStringForDayEnd(ReportData.Transactions[i].TaxAmount);
                                                        nrow.InclTax = formatStringForDayEnd(ReportData.Transactions[i].Amount);
                                                        nrow.TaxPercentage = formatStringForDayEnd(Convert.ToDecimal(ReportData.Transactions[i].TaxPercentage));
                                                        if (ReportData.Transactions[i].Amount > 0)
                                                        {
                                                            nrow.TrailBalanceDR = string.Empty;
                                                            nrow.TrailBalanceCR = formatStringForDayEnd(ReportData.Transactions[i].Amount);
                                                        }
                                                        else
                                                            nrow.TrailBalanceDR = formatStringForDayEnd(ReportData.Transactions[i].Amount);

                                                        // Anything reaching this branch is typed as a
                                                        // charge.
                                                        nrow.TransTypeID = DayEndAnalysisClass.tranType.charges;
                                                        tList.Add(nrow);
                                                    }
                                                }
                                            }
                                        }
                                    }
                                }
                                else    // Add Suppliers Items
                                {
                                    // Dedupes by supplier name with ordinal, case-sensitive string
                                    // equality. Names differing only in case count as different
                                    // suppliers.
                                    List<string> ProccesedSupplierInvoices = new List<string>();      // List of invoice ids that have been processed already to ensure no duplicates are added
                                    // Add Supplier Items from the GRVs
                                    if (ReportData.GRVInvoices != null && ReportData.GRVInvoices.Count > 0)
                                    {
                                        for (Int32 i = 0; i < ReportData.GRVInvoices.Count; i++)
                                        {
                                            // Only the first GRV invoice per supplier triggers a
                                            // lookup. The getGRVBalances calls take the supplier
                                            // name, so the totals cover the supplier, not this
                                            // single invoice.
                                            if (!ProccesedSupplierInvoices.Contains(ReportData.GRVInvoices[i].SupplierName))
                                            {
                                                ProccesedSupplierInvoices.Add(ReportData.GRVInvoices[i].SupplierName);
                                                decimal amount = 0;
                                                decimal tax = 0;

                                                // The summary row's debtor text picks the
                                                // calculation. The tests run in order and the first
                                                // substring match wins. The checks are
                                                // case-sensitive, except the "EXCL" test on the
                                                // C.O.S. line, which upper-cases the text first.
                                                if (pItem.Debtor.Contains("General Expenses"))
                                                    getGRVBalances(true, false, ReportData.GRVInvoices[i].SupplierName, out amount, out tax, ReportData);
                                                else if (pItem.Debtor.Contains("C.O.S."))
                                                    getGRVBalances(false, pItem.Debtor.ToUpper().Contains("EXCL"), ReportData.GRVInvoices[i].SupplierName, out amount, out tax, ReportData);
                                                else if (pItem.Debtor.Contains("Delivery Fee"))
                                                    amount = getGRVBalances(true, false, ReportData.GRVInvoices[i].SupplierName, ReportData);
                                                else if (pItem.Debtor.Contains("Discount"))
                                                    amount = getGRVBalances(false, true, ReportData.GRVInvoices[i].SupplierName, ReportData);

                                                // A summary text that matches none of the four
                                                // labels leaves the amount at 0, so that supplier
                                                // adds no row.
                                                if (amount != 0)
                                                {
                                                    nrow = new DayEndAnalysisClass.TrailBalanceRow();
                                                    nrow.Debtor = string.Empty;

                                                    TagStruct newtag = new TagStruct();
                                                    // The tag records the supplier and the parent
                                                    // summary text, so a further drill-down from this
                                                    // row can repeat the same lookup.
                                                    newtag.GLCode = mSuppliersGLCode;
                                                    newtag.SupplierName = ReportData.GRVInvoices[i].SupplierName;
                                                    newtag.Parent = pItem.Debtor;
                                                    nrow.Tag = newtag;

                                                    // Supplier rows have no GL code of their own. The
                                                    // supplier name goes in the description column
                                                    // instead.
                                                    nrow.GLCode = string.Empty;
                                                    nrow.GLDescription = ReportData.GRVInvoices[i].SupplierName;
                                                    nrow.Folio = string.Empty;
                                                    nrow.EffectiveDate = string.Empty;
                                                    nrow.BankDate = string.Empty;
                                                    nrow.CaptureDate = string.Empty;
                                                    nrow.ExclTax = string.Empty;
                                                    // Only the tax column and the DR/CR amount are
                                                    // filled for supplier rows. The excl and incl
                                                    // columns stay blank.
                                                    nrow.Tax = formatStringForDayEnd(tax);
                                                    nrow.InclTax = string.Empty;
                                                    nrow.TaxPercentage = string.Empty;
                                                    // Here the column follows the sign of the supplier
                                                    // total itself: a positive total is a credit, and
                                                    // zero or below is a debit.
                                                    if (amount > 0)
                                                    {
                                                        nrow.TrailBalanceDR = string.Empty;
                                                        nrow.TrailBalanceCR = formatStringForDayEnd(amount);
                                                    }
                                                    else
                                                        nrow.TrailBalanceDR = formatStringForDayEnd(amount);

                                                    tList.Add(nrow);
                                                }
                                            }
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
                // Failures are passed on to the caller. This differs from
                // AccountingSummaryDeposits, which logs and returns what it has.
                throw ex;
            }
            // Returns rows in the order the transactions or GRV invoices were visited.
            return tList;
        }

        /// <summary>
        /// Returns this reconciliation's product transactions (ProductID &gt; 0), plus reversals,
        /// on the given GL code at exactly the given tax percentage. It returns null, not an empty
        /// list, when the report has no transactions at all.
        /// </summary>
        private static List<Structs.AccountingTransStruct> getProductTransactions(string pSelectedGLCode, double pTaxPerc, Structs.AccountingExportStruct reportdata, int pReconID)
        {
            if (reportdata.Transactions != null && reportdata.Transactions.Count > 0)
            {
                // The ToList call runs the filter at once, so the result is a separate list that
                // is not affected by later changes to reportdata.Transactions.
                List<Structs.AccountingTransStruct> transtructs = reportdata.Transactions.Where(T => ((T.ReconID == pReconID) || T.IsReversal) && (T.ProductID > 0) && (pSelectedGLCode == T.GLCode) && (pTaxPerc == T.TaxPercentage)).ToList();
                return transtructs;
            }

            return null;
        }

        /// <summary>
        /// Same filter as getProductTransactions, but it selects levy transactions (LevyID &gt; 0).
        /// Null is returned when there are no transactions, and an empty list when none match.
        /// </summary>
        private static List<Structs.AccountingTransStruct> getLevyTransactions(string pSelectedGLCode, double pTaxPerc, Structs.AccountingExportStruct reportdata, int pReconID)
        {
            if (reportdata.Transactions != null && reportdata.Transactions.Count > 0)
            {
                List<Structs.AccountingTransStruct> transtructs = reportdata.Transactions.Where(T => ((T.ReconID == pReconID) || T.IsReversal) && (T.LevyID > 0) && (pSelectedGLCode == T.GLCode) && (pTaxPerc == T.TaxPercentage)).ToList();
                return transtructs;
            }

            return null;
        }

        /// <summary>
        /// Same filter shape, selecting expense transactions (ExpenseTypeID &gt; 0) except expense
        /// type 24. Null when the report holds no transactions.
        /// </summary>
        private static List<Structs.AccountingTransStruct> getExpenseTransactions(string pSelectedGLCode, double pTaxPerc, Structs.AccountingExportStruct reportdata, int pReconID)
        {
            if (reportdata.Transactions != null && reportdata.Transactions.Count > 0)
            {
                List<Structs.AccountingTransStruct> transtructs = reportdata.Transactions.Where(T => ((T.ReconID == pReconID) || T.IsReversal) && (T.ExpenseTypeID > 0) && (T.ExpenseTypeID != 24) && (pSelectedGLCode == T.GLCode) && (pTaxPerc == T.TaxPercentage)).ToList();
                return transtructs;
            }

            return null;
        }

        /// <summary>
        /// Selects payment transactions on the given GL code and tax percentage. pIsDeposits
        /// decides which side of the close date is kept. Null when there are no transactions.
        /// </summary>
        private static List<Structs.AccountingTransStruct> getPaymentTransactions(string pSelectedGLCode, bool pIsDeposits, double pTaxPerc, Structs.AccountingExportStruct reportdata, int pReconID)
        {
            if (reportdata.Transactions != null && reportdata.Transactions.Count > 0)
            {
                // Deposits are payments effective strictly after CloseDate, and ordinary payments
                // are those effective on or before it. The comparison uses full date and time
                // values, so each payment falls on exactly one side.
                List<Structs.AccountingTransStruct> transtructs = reportdata.Transactions.Where(T => ((T.ReconID == pReconID) || T.IsReversal) && (T.PaymentTypeID > 0) && (pSelectedGLCode == T.GLCode) && ((pIsDeposits && (reportdata.Balances.CloseDate < T.EffectiveDate)) || (!pIsDeposits && (reportdata.Balances.CloseDate >= T.EffectiveDate))) && (pTaxPerc == T.TaxPercentage)).ToList();
                return transtructs;
            }

            return null;
        }

        /// <summary>
        /// Lists deposit payment rows for the period and appends a bold total row. OnHand uses the
        /// loaded transactions, and other report types query the database. Errors are logged and
        /// the rows built so far are returned.
        /// </summary>
        public static List<AccountingSummaryDepositsModel> AccountingSummaryDeposits(Structs.AccountingExportStruct ReportData, AccountingSummaryDepositsReportType pReportType, Enums.ReportAccountingType AccountingType, int pReconID)
        {
            // Holds the detail rows in order, followed by the "Total" row when the body completes.
            List<AccountingSummaryDepositsModel> retlist = new List<AccountingSummaryDepositsModel>();
            try
            {
                // With no loaded transactions, an empty list comes back with no total row, and no
                // database handle is opened, even for the SQL-based report types.
                if ((ReportData.Transactions != null) && (ReportData.Transactions.Count > 0))
                {
                    AccountingSummaryDepositsModel row;
                    // Running sum of the listed amounts, shown in the total row.
                    decimal TotalCash = 0;
                    // The handle is disposed when the block ends, including after an exception,
                    // which the outer catch then logs.
                    using (IDatabase dbHand = DatabaseHandler.GetDatabaseHandler(""))
                    {
                        if (pReportType == AccountingSummaryDepositsReportType.OnHand)
                        {
                            string folio = string.Empty;

                            // Get Deposit Payment Collections
                            for (int i = 0; i < ReportData.Transactions.Count; i++)
                            {
                                // OnHand keeps payments already banked on or before the close date
                                // but effective after it. For example, with close date D, a
                                // payment banked on D-2 and effective on D+5 is listed. One banked
                                // on D+1 is not.
                                if (((pReportType == AccountingSummaryDepositsReportType.OnHand) && (ReportData.Transactions[i].PaymentTypeID > 0) && (ReportData.Transactions[i].EffectiveDate > ReportData.Balances.CloseDate) && (ReportData.Transactions[i].BankDate <= ReportData.Balances.CloseDate)) || 
                                     ((pReportType == AccountingSummaryDepositsReportType.Historically) && (ReportData.Transactions[i].PaymentTypeID > 0) && (ReportData.Transactions[i].EffectiveDate <= ReportData.Balances.CloseDate) && (ReportData.Transactions[i].BankDate < ReportData.Transactions[i].EffectiveDate)))
                                {
                                    // The total adds raw amounts, while each row shows the
                                    // formatted value.
                                    TotalCash = TotalCash + ReportData.Transactions[i].Amount;
                                    // The folio shows the reservation number when there is one,
                                    // otherwise it is blank.
                                    folio = "";
                                    if (ReportData.Transactions[i].ReservationID > 0)
                                        folio = ReportData.Transactions[i].ReservationID.ToString();

                                    row = new AccountingSummaryDepositsModel();
                                    row.Folio = folio;
                                    // The tag carries the transaction ID as text, so a selected
                                    // row can be traced back to its transaction.
                                    row.Tag = ReportData.Transactions[i].TransactionID.ToString();
                                    row.EffectiveDate = ReportData.Transactions[i].EffectiveDate.ToShortDateString();
                                    row.BankDate = ReportData.Transactions[i].BankDate.ToShortDateString();
                                    row.CaptureDate = ReportData.Transactions[i].CreatedDate.ToShortDateString();
                                    row.PaymentDescription = ReportData.Transactions[i].Description;
                                    // A company name, when present, takes the place of the guest
                                    // name. Only one of the two is set on a row.
                                    if (!string.IsNullOrEmpty(ReportData.Transactions[i].CompanyName))
                                        row.CompanyName = ReportData.Transactions[i].CompanyName;
                                    else
                                        row.GuestName = ReportData.Transactions[i].GuestName;

                                    row.Amount = formatStringForDayEnd(ReportData.Transactions[i].Amount);
                                    row.FontBold = false;
                                    retlist.Add(row);
                                }
                            }
                        }
                        else
                        {
                            // The column order here must match the reader's indexes below: 0
                            // reservation, 1 transaction, 2 effective date, 3 bank date, 4 created
                            // date, 5 comments, 6 account name, 7 contact name, 8 amount. Only
                            // payment transactions tied to a reservation are selected.
                            string cmdClause = " SELECT T.ReservationID,T.TransactionID,T.DateEffective,T.BankDate,T.DateCreated,T.Comments," +
                                                     "(SELECT ISNULL(A.Name,'') FROM " + GarletorCache.GetSharedTableName("SdAccounts") + " A (NOLOCK) WHERE A.AccountID=T.AccountID)," +
                                                     "(SELECT ISNULL(FirstName,'') + ' ' + ISNULL(LastName,'') FROM " + GarletorCache.GetSharedTableName("SdContacts") + " C (NOLOCK) WHERE C.ContactID=T.ContactID)," +
                                                     "T.Amount FROM " + GarletorCache.GetSharedTableName("SdTransactions") + " T (NOLOCK) WHERE T.PaymentTypeID IS NOT NULL" +
                                                     " AND ReservationID IS NOT NULL AND ";

                            // Historically: payments effective after @StartDate and on or before
                            // @Date. A NULL @StartDate drops the lower bound. Both sides pass
                            // through SQLSetDateNoTimeStr, so they are compared the same way.
                            if (pReportType == AccountingSummaryDepositsReportType.Historically)
                                cmdClause = cmdClause + "((@StartDate IS NULL) OR ((@StartDate IS NOT NULL) AND (" + SQLSetDateNoTimeStr("T.DateEffective") + ">" + SQLSetDateNoTimeStr("@StartDate") + "))) AND " + SQLSetDateNoTimeStr("T.DateEffective") + "<=" + SQLSetDateNoTimeStr("@Date");
                            else  // OnHand Deposits
                                cmdClause = cmdClause + SQLSetDateNoTimeStr("T.DateEffective") + ">" + SQLSetDateNoTimeStr("@Date");

                            //-------------------------------------------------------
                            if (AccountingType == Enums.ReportAccountingType.DayEnd)
                                cmdClause = cmdClause + getExportIDString("T.SalesReconID", pReportType, pReconID);
                            if (AccountingType == Enums.ReportAccountingType.MonthEnd)
                                cmdClause = cmdClause + getExportIDString("T.MonthEndID", pReportType, pReconID);
                            if (AccountingType == Enums.ReportAccountingType.CloseAndPost)
                                cmdClause = cmdClause + getExportIDString("T.Pastel_ExportID", pReportType, pReconID);
                            //-------------------------------------------------------

                            // Historically - Collections between 2 Dates: use the previous close date as the start date
                            if (pReportType == AccountingSummaryDepositsReportType.Historically)
                            {
                                // A known previous close date is passed directly as the lower
                                // bound.
                                if (ReportData.Balances.PrevCloseDate>DateTime.MinValue)
                                    dbHand.AddParameter("@StartDate", DbType.DateTime, ReportData.Balances.PrevCloseDate.Date, ParameterDirection.Input);
                                else
                                {
                                    // With no previous close date loaded, a T-SQL prelude declares
                                    // @StartDate and sets it from the table that belongs to the
                                    // accounting type.
                                    string PrevCloseCmd = string.Empty;
                                    string IDColName = string.Empty;
                                    string CloseDateColName = string.Empty;
                                    string TableName = string.Empty;
                                    if (AccountingType == Enums.ReportAccountingType.DayEnd)
                                    {
                                        IDColName = "SalesReconID";
                                        CloseDateColName = "SalesReconDate";
                                        TableName = "SdSalesRecon";
                                    }
                                    if (AccountingType == Enums.ReportAccountingType.MonthEnd)
                                    {
                                        IDColName = "MonthEndID";
                                        CloseDateColName = "MonthEndDate";
                                        TableName = "GarletorMonthEnds";
                                    }
                                    if (AccountingType == Enums.ReportAccountingType.CloseAndPost)
                                    {
                                        IDColName = "AccountingExportID";
                                        CloseDateColName = "DateClosed";
                                        TableName = "GarletorAccountingExports";
                                    }

                                    // The prelude picks the close date of the record with the
                                    // highest ID below pReconID. If no such record exists,
                                    // @StartDate stays NULL and the Historically filter has no
                                    // lower bound.
                                    PrevCloseCmd = "DECLARE @StartDate AS DATETIME; " +
                                                   "SET @StartDate = (SELECT TOP 1("+ CloseDateColName +") FROM "+ TableName +" (NOLOCK) WHERE "+ IDColName +" < "+ pReconID.ToString() +" ORDER BY "+ IDColName +" DESC); ";
                                    // The prelude must come first so that @StartDate is declared
                                    // before the main SELECT refers to it.
                                    cmdClause = PrevCloseCmd + cmdClause;
                                }
                            }

                            dbHand.CreateCommand(cmdClause, null);
                            // @Date is the date part of the close date and is used by both the
                            // Historically and the OnHand conditions.
                            dbHand.AddParameter("@Date", DbType.DateTime, ReportData.Balances.CloseDate.Date, ParameterDirection.Input);
                            using (var dr = dbHand.ExecuteReader())
                            {
                                while (dr.Read())
                                {
                                    // Reservation ID 0 or below gives a blank folio, the same rule
                                    // as the in-memory path.
                                    var ResID = dbHand.SQLGetId(dr, 0);
                                    row = new AccountingSummaryDepositsModel();
                                    row.Folio = ResID > 0 ? ResID.ToString() : "";
                                    row.Tag = dbHand.SQLGetId(dr, 1).ToString();
                                    row.EffectiveDate = dbHand.SQLGetDateTime(dr, 2).ToShortDateString();
                                    row.BankDate = dbHand.SQLGetDateTime(dr, 3).ToShortDateString();
                                    row.CaptureDate = dbHand.SQLGetDateTime(dr, 4).ToShortDateString();
                                    row.PaymentDescription = dbHand.SQLGetString(dr, 5);
                                    // A non-empty account name is shown as the company, otherwise
                                    // the contact's name is shown as the guest.
                                    if (!string.IsNullOrEmpty(dbHand.SQLGetString(dr, 6)))
                                        row.CompanyName = dbHand.SQLGetString(dr, 6);
                                    else
                                        row.GuestName = dbHand.SQLGetString(dr, 7);

                                    // Column 8 is read twice: once for the shown amount and once
                                    // for the running total.
                                    row.Amount = formatStringForDayEnd(dbHand.SQLGetDecimal(dr, 8));
                                    row.FontBold = false;
                                    retlist.Add(row);
                                    TotalCash = TotalCash + dbHand.SQLGetDecimal(dr, 8);
                                }
                            }

                        }
                        // Total Payments Row
                        row = new AccountingSummaryDepositsModel();
                        // The total row is appended in both paths and marked bold. Its text
                        // columns are blanked so that only the amount shows.
                        row.Folio = "Total";
                        row.Tag = "Total Sales";
                        row.FontBold = true;
                        row.EffectiveDate = string.Empty;
                        row.BankDate = string.Empty;
                        row.CaptureDate = string.Empty;
                        row.PaymentDescription = string.Empty;
                        row.CompanyName = string.Empty;
                        row.GuestName = string.Empty;
                        // The total is the sum of the listed rows' amounts. With no matching
                        // payments it shows zero.
                        row.Amount = formatStringForDayEnd(TotalCash);
                        retlist.Add(row);
                    }
                }
            }
            catch (Exception ex)
            {
                // Errors are logged, not rethrown. The caller then gets whatever rows were added
                // before the failure, possibly without the total row.
                SBase.Utils.WriteLog(ex, SBase.Utils.LogType.ERROR);
            }
            // Returns the detail rows followed by the total row. The list is empty when there were
            // no transactions or when a failure happened before any row was added.
            return retlist;
        }

    }
}
