/*
 * Builds the Guest Ledger day-end report. GuestLedgerPrintReport turns one day-end's transaction
 * list into a fixed sequence of summary rows: opening balance, transfers to debtors, sales,
 * expenses, deposits applied, payments per payment type, refunds, total, movement and closing
 * balance. GuestLedgerPrintReportSubItems expands one of those summary rows into its individual
 * transactions. Both first strip the same debtor transactions from the list, then sort the rest
 * into categories with the shared predicates TransIsDebtor, TransIsInHouse, TransIsRefund,
 * CheckPayment and the small type tests. Amounts keep their sign, so movement is CR plus DR and
 * the closing balance is the opening balance plus that movement. The summary row's TagStruct is
 * what the sub-item method matches against, so the two methods must stay in step.
 */
namespace BelraBex
{
    using System;
    using System.Collections.Generic;

    public partial class DayEndAnalysisClass
    {
        /// <summary>
        /// Creates all the rows for the Guest Ledger Report when printing.
        /// </summary>
        /// <param name="pReportData">
        /// The report data.
        /// </param>
        /// <param name="pReconID">
        /// The recon id.
        /// </param>
        /// <returns>
        /// The Guest Ledger report model.
        /// </returns>
        public static GuestLedgerModel GuestLedgerPrintReport(Structs.AccountingReconStruct pReportData, int pReconID)
        {
            // Rows are appended in display order. Each kind of row carries a fixed RowNumber from
            // 1 to 19, so RowNumber identifies the kind of row rather than its position, and
            // several payment rows can share 10 or 11.
            var lRows = new List<GuestLedgerRow>();
            GuestLedgerRow lGuestLedgerRow;
            // Going by the error messages below, MinReconID is the day-end where opening balances
            // start, with -1 meaning none is set. It decides whether this day-end can be reported
            // at all.
            int lMinReconID = pReportData.MinReconID;
            GuestLedgerLabel lDayEndLabel;
            lDayEndLabel = new GuestLedgerLabel();
            // The labels are filled before the checks, so every returned model carries the date
            // and the day-end number, including the error ones.
            lDayEndLabel.Date = pReportData.ReconDate.ToShortDateString();
            lDayEndLabel.GuestLabel = pReconID.ToString();
            try
            {
                // Reporting only goes ahead when an opening balance exists (MinReconID is not -1)
                // and this day-end is not earlier than it. For example, MinReconID 40 with
                // pReconID 45 builds rows, while pReconID 35 takes the else branch.
                if (lMinReconID <= pReconID && lMinReconID != -1)
                {
                    if (lMinReconID <= pReconID)
                    {
                        // Removes each transaction that TransIsDebtor flags for the current
                        // day-end or that IsFromDepositsLedger flags, unless TransIsDebtor also
                        // flags it in the later-transfer sense. The removal acts on the caller's
                        // own List<T>. With day-end 50, a transaction logged in 50 and moved to
                        // debtors in 50 is dropped, while one logged in 48 and moved in 50 stays
                        // and is counted as a transfer to debtors. This must run before every loop
                        // below, since they all read the filtered list.
                        pReportData.Transactions.RemoveAll(
                            T => (TransIsDebtor(T, true, pReconID) || IsFromDepositsLedger(T, pReconID)) && !TransIsDebtor(T, false, pReconID));
                        decimal lTotalDRBalance = 0M;
                        decimal lTotalCRBalance = 0M;
                        lGuestLedgerRow = new GuestLedgerRow();
                        lGuestLedgerRow.Header = "Opening Balance";
                        lGuestLedgerRow.Description = "Opening Balance";
                        TagStruct lOpeningBalanceTag = new TagStruct();
                        lGuestLedgerRow.RowNumber = 1;
                        lOpeningBalanceTag.Description = "Opening Balance";
                        lGuestLedgerRow.Tag = lOpeningBalanceTag;
                        lGuestLedgerRow.FontBold = true;
                        lGuestLedgerRow.Folio = string.Empty;
                        lGuestLedgerRow.EffectiveDate = string.Empty;
                        // A positive opening balance is shown as credit, and anything else, zero
                        // included, as debit. The value keeps its sign in either column.
                        if (pReportData.InHouseLedgerOpening > 0)
                        {
                            lGuestLedgerRow.DR = string.Empty;
                            lGuestLedgerRow.CR = formatStringForDayEnd(pReportData.InHouseLedgerOpening);
                        }
                        else
                        {
                            lGuestLedgerRow.DR = formatStringForDayEnd(pReportData.InHouseLedgerOpening);
                            lGuestLedgerRow.CR = string.Empty;
                        }

                        lRows.Add(lGuestLedgerRow);

                        // Empty row:
                        lGuestLedgerRow = new GuestLedgerRow();
                        // Spacer rows carry only a RowNumber and FontBold; their text and amount
                        // fields are left unset.
                        lGuestLedgerRow.RowNumber = 2;
                        lGuestLedgerRow.FontBold = true;
                        lRows.Add(lGuestLedgerRow);

                        // Sums the transactions that transTransfToDebtorsAR accepts. Zero or
                        // positive amounts go to CR and negatives to DR, so DR totals are negative
                        // numbers; for example, +30 and -80 give CR 30 and DR -80.
                        decimal lTransfTotalDr = 0M;
                        decimal lTransfTotalCr = 0M;
                        if (pReportData.Transactions != null && pReportData.Transactions.Count > 0)
                        {
                            for (int i = 0; i < pReportData.Transactions.Count; i++)
                            {
                                if (transTransfToDebtorsAR(pReportData.Transactions[i], pReconID))
                                {
                                    if (pReportData.Transactions[i].Amount >= 0M)
                                    {
                                        lTransfTotalCr += pReportData.Transactions[i].Amount;
                                    }
                                    else
                                    {
                                        lTransfTotalDr += pReportData.Transactions[i].Amount;
                                    }
                                }
                            }
                        }

                        // Transfered to Debtors (AR):
                        lGuestLedgerRow = new GuestLedgerRow();
                        lGuestLedgerRow.Header = "Transfered to Debtors (AR)";
                        lGuestLedgerRow.Description = "Transfered to Debtors (AR)";
                        lGuestLedgerRow.RowNumber = 3;
                        TagStruct lTransfTag = new TagStruct();
                        lTransfTag.Description = "Transfered to Debtors (AR)";
                        lGuestLedgerRow.Tag = lTransfTag;
                        lGuestLedgerRow.Folio = string.Empty;
                        lGuestLedgerRow.EffectiveDate = string.Empty;
                        lGuestLedgerRow.FontBold = false;
                        lGuestLedgerRow.DR = formatStringForDayEnd(lTransfTotalDr);
                        lGuestLedgerRow.CR = formatStringForDayEnd(lTransfTotalCr);
                        lRows.Add(lGuestLedgerRow);

                        // The running totals keep their signs, so the later movement is simply CR
                        // plus DR.
                        lTotalDRBalance += lTransfTotalDr;
                        lTotalCRBalance += lTransfTotalCr;

                        // Emtpy Row:
                        lGuestLedgerRow = new GuestLedgerRow();
                        lGuestLedgerRow.RowNumber = 4;
                        lGuestLedgerRow.FontBold = true;
                        lRows.Add(lGuestLedgerRow);

                        // Sales are transactions with neither an expense type nor a payment type
                        // that TransIsInHouse also accepts for this day-end, summed with the same
                        // sign split as above.
                        var lSalesDR = 0M;
                        var lSalesCR = 0M;
                        if (pReportData.Transactions != null && pReportData.Transactions.Count > 0)
                        {
                            for (int i = 0; i < pReportData.Transactions.Count; i++)
                            {
                                if (transIsSales(pReportData.Transactions[i]) && TransIsInHouse(pReportData.Transactions[i], pReconID))
                                {
                                    if (pReportData.Transactions[i].Amount >= 0M)
                                    {
                                        lSalesCR += pReportData.Transactions[i].Amount;
                                    }
                                    else
                                    {
                                        lSalesDR += pReportData.Transactions[i].Amount;
                                    }
                                }
                            }
                        }

                        // Sales
                        lGuestLedgerRow = new GuestLedgerRow();
                        lGuestLedgerRow.Header = "Sales";
                        lGuestLedgerRow.Description = "Sales";
                        lGuestLedgerRow.RowNumber = 5;
                        var lSalesTag = new TagStruct();
                        lSalesTag.Description = "Sales";
                        lGuestLedgerRow.FontBold = false;
                        lGuestLedgerRow.Tag = lSalesTag;
                        lGuestLedgerRow.Folio = string.Empty;
                        lGuestLedgerRow.EffectiveDate = string.Empty;
                        lGuestLedgerRow.DR = formatStringForDayEnd(lSalesDR);
                        lGuestLedgerRow.CR = formatStringForDayEnd(lSalesCR);
                        lRows.Add(lGuestLedgerRow);

                        lTotalDRBalance += lSalesDR;
                        lTotalCRBalance += lSalesCR;

                        // Expenses are in-house transactions with a positive ExpenseTypeID, minus
                        // those TransIsRefund claims. This way refunds are counted once, in the
                        // refund rows further down.
                        var lExpenseCRBalance = 0M;
                        var lExpenseDRBalance = 0M;
                        if (pReportData.Transactions != null && pReportData.Transactions.Count > 0)
                        {
                            for (int i = 0; i < pReportData.Transactions.Count; i++)
                            {
                                if (isExpenses(pReportData.Transactions[i])
                                    && !TransIsRefund(pReportData.Transactions[i], pReconID) && TransIsInHouse(pReportData.Transactions[i], pReconID))
                                {
                                    if (pReportData.Transactions[i].Amount >= 0M)
                                    {
                                        lExpenseCRBalance += pReportData.Transactions[i].Amount;
                                    }
                                    else
                                    {
                                        lExpenseDRBalance += pReportData.Transactions[i].Amount;
                                    }
                                }
                            }
                        }

                        // Expenses
                        lGuestLedgerRow = new GuestLedgerRow();
                        lGuestLedgerRow.Header = "Expenses";
                        lGuestLedgerRow.Description = "Expenses";
                        lGuestLedgerRow.FontBold = false;
                        lGuestLedgerRow.RowNumber = 6;
                        var lExpenseTag = new TagStruct();
                        lExpenseTag.Description = "Expenses";
                        lExpenseTag.IsExpense = true;
                        lGuestLedgerRow.Tag = lExpenseTag;
                        lGuestLedgerRow.Folio = string.Empty;
                        lGuestLedgerRow.EffectiveDate = string.Empty;
                        lGuestLedgerRow.DR = formatStringForDayEnd(lExpenseDRBalance);
                        // CR is only filled when a positive expense sum exists, whereas DR is
                        // always formatted, even as zero.
                        if (lExpenseCRBalance != 0)
                        {
                            lGuestLedgerRow.CR = formatStringForDayEnd(lExpenseCRBalance);
                        }

                        lRows.Add(lGuestLedgerRow);
                        lTotalDRBalance += lExpenseDRBalance;
                        lTotalCRBalance += lExpenseCRBalance;

                        // Deposits applied use TransIsDepositApplied with both the current and
                        // previous recon dates, and leave out deposits-ledger transactions.
                        // Positive amounts are collected in lDepositDRBalance and negative ones in
                        // lDepositCRBalance. The row and totals below swap them back, so positives
                        // still land in the CR column and the CR total.
                        var lDepositDRBalance = 0M;
                        var lDepositCRBalance = 0M;
                        if (pReportData.Transactions != null && pReportData.Transactions.Count > 0)
                        {
                            for (int i = 0; i < pReportData.Transactions.Count; i++)
                            {
                                if (TransIsDepositApplied(pReportData.Transactions[i], pReconID, pReportData.ReconDate, pReportData.PrevReconDate)
                                && !IsFromDepositsLedger(pReportData.Transactions[i], pReconID))
                                {
                                    if (pReportData.Transactions[i].Amount >= 0M)
                                    {
                                        lDepositDRBalance += pReportData.Transactions[i].Amount;
                                    }
                                    else
                                    {
                                        lDepositCRBalance += pReportData.Transactions[i].Amount;
                                    }
                                }
                            }
                        }

                        // Deposit:
                        lGuestLedgerRow = new GuestLedgerRow();
                        lGuestLedgerRow.Header = "Deposits Applied";
                        lGuestLedgerRow.Description = "Deposits Applied";
                        lGuestLedgerRow.FontBold = false;
                        lGuestLedgerRow.RowNumber = 7;
                        var lDepositTag = new TagStruct();
                        lDepositTag.Description = "Deposits Applied";
                        lDepositTag.IsDeposit = true;
                        lDepositTag.isPayment = true;
                        lDepositTag.IsReversal = false;
                        lGuestLedgerRow.Tag = lDepositTag;
                        lGuestLedgerRow.Folio = string.Empty;
                        lGuestLedgerRow.EffectiveDate = string.Empty;
                        // DR shows the negative sum, while CR is only filled when a positive sum
                        // exists.
                        lGuestLedgerRow.DR = formatStringForDayEnd(lDepositCRBalance);
                        if (lDepositDRBalance != 0)
                        {
                            lGuestLedgerRow.CR = formatStringForDayEnd(lDepositDRBalance);
                        }

                        lRows.Add(lGuestLedgerRow);
                        lTotalCRBalance += lDepositDRBalance;
                        lTotalDRBalance += lDepositCRBalance;

                        // Payment:
                        if (dayEndContainsPayments(pReportData, pReconID))
                        {
                            // The spacer and the bold Payments header are added once when
                            // dayEndContainsPayments finds any qualifying payment. That test also
                            // admits earlier day-end transactions under deposit rules, so the
                            // header rests on a broader check than the per-type loop below.
                            lGuestLedgerRow = new GuestLedgerRow();
                            lGuestLedgerRow.RowNumber = 8;
                            lGuestLedgerRow.FontBold = true;
                            lRows.Add(lGuestLedgerRow);

                            lGuestLedgerRow = new GuestLedgerRow();
                            lGuestLedgerRow.Header = "Payments";
                            lGuestLedgerRow.Description = "Payments";
                            lGuestLedgerRow.FontBold = true;
                            lGuestLedgerRow.RowNumber = 9;
                            var lPaymentTag = new TagStruct();
                            lPaymentTag.Description = "Payments";
                            lGuestLedgerRow.Tag = lPaymentTag;
                            lRows.Add(lGuestLedgerRow);
                            // Holds the payment type IDs already reported, so each type gets at
                            // most one pair of rows however many of its transactions pass
                            // CheckPayment.
                            var lDonePayments = new List<int>();

                            lDepositDRBalance = 0M;
                            lDepositCRBalance = 0M;
                            if (pReportData.Transactions != null && pReportData.Transactions.Count > 0)
                            {
                                for (int i = 0; i < pReportData.Transactions.Count; i++)
                                {
                                    // A transaction only triggers its type's rows if it passes
                                    // CheckPayment in non-deposit mode: logged in this day-end,
                                    // dated on or before the recon date, and not moved to debtors
                                    // here. The amounts shown come from the whole type, not from
                                    // this transaction.
                                    if (CheckPayment(
                                        pReportData.Transactions[i],
                                        false,
                                        pReconID,
                                        pReportData.ReconDate,
                                        pReportData.PrevReconDate) && !lDonePayments.Contains(pReportData.Transactions[i].PaymentTypeID))
                                    {
                                        lDonePayments.Add(pReportData.Transactions[i].PaymentTypeID);
                                        decimal lCrAmount, lDrAmount;
                                        lDepositDRBalance = 0M;
                                        lDepositCRBalance = 0M;
                                        // Works out the whole day's balance for this payment type
                                        // in one pass, using the same day-end rules as
                                        // CheckPayment for payments.
                                        getPaymentTypeBalance(pReportData, pReconID, pReportData.Transactions[i].PaymentTypeID, out lCrAmount, out lDrAmount);

                                        // A positive sum for the type becomes a row named after
                                        // the type's description plus " Adjustments", tagged as a
                                        // reversal and shown in CR. With amounts +20, -100 and
                                        // -50, this row shows 20.
                                        if (lCrAmount != 0)
                                        {
                                            lGuestLedgerRow = new GuestLedgerRow();
                                            lGuestLedgerRow.RowNumber = 10;
                                            lGuestLedgerRow.Header = pReportData.Transactions[i].PaymentTypeDescription + " Adjustments";
                                            lGuestLedgerRow.Description = pReportData.Transactions[i].PaymentTypeDescription + " Adjustments";
                                            lPaymentTag = new TagStruct();
                                            lPaymentTag.Description = pReportData.Transactions[i].PaymentTypeDescription;
                                            lPaymentTag.PaymentTypeID = pReportData.Transactions[i].PaymentTypeID;
                                            lPaymentTag.IsReversal = true;
                                            lPaymentTag.isPayment = true;
                                            lPaymentTag.IsDeposit = false;
                                            lGuestLedgerRow.FontBold = false;
                                            lGuestLedgerRow.Tag = lPaymentTag;
                                            lGuestLedgerRow.Folio = string.Empty;
                                            lGuestLedgerRow.EffectiveDate = string.Empty;
                                            lGuestLedgerRow.DR = string.Empty;
                                            lGuestLedgerRow.CR = formatStringForDayEnd(lCrAmount);
                                            lRows.Add(lGuestLedgerRow);

                                            lTotalCRBalance += lCrAmount;
                                        }

                                        // The negative sum becomes the plain payment-type row in
                                        // DR, tagged as a non-reversal payment; in the same
                                        // example it shows -150. A type whose two sums are both
                                        // zero gets no row at all.
                                        if (lDrAmount != 0)
                                        {
                                            lGuestLedgerRow = new GuestLedgerRow();
                                            lGuestLedgerRow.RowNumber = 11;
                                            lGuestLedgerRow.Header = pReportData.Transactions[i].PaymentTypeDescription;
                                            lGuestLedgerRow.Description = pReportData.Transactions[i].PaymentTypeDescription;
                                            lPaymentTag = new TagStruct();
                                            lPaymentTag.Description = pReportData.Transactions[i].PaymentTypeDescription;
                                            lPaymentTag.PaymentTypeID = pReportData.Transactions[i].PaymentTypeID;
                                            lPaymentTag.IsReversal = false;
                                            lPaymentTag.isPayment = true;
                                            lPaymentTag.IsDeposit = false;
                                            lGuestLedgerRow.FontBold = false;
                                            lGuestLedgerRow.Tag = lPaymentTag;
                                            lGuestLedgerRow.Folio = string.Empty;
                                            lGuestLedgerRow.EffectiveDate = string.Empty;
                                            lGuestLedgerRow.DR = formatStringForDayEnd(lDrAmount);
                                            lGuestLedgerRow.CR = string.Empty;
                                            lRows.Add(lGuestLedgerRow);

                                            lTotalDRBalance += lDrAmount;
                                        }
                                    }
                                }
                            }
                        }

                        // Refunds are split by IsReversal alone, not by sign. Non-reversal refunds
                        // sum into lRefundCrAmount and reversal refunds into lRefundDrAmount.
                        decimal lRefundCrAmount = 0M;
                        decimal lRefundDrAmount = 0M;
                        if (pReportData.Transactions != null && pReportData.Transactions.Count > 0)
                        {
                            for (int i = 0; i < pReportData.Transactions.Count; i++)
                            {
                                if (TransIsRefund(
                                    pReportData.Transactions[i],
                                    pReconID))
                                {
                                    if (pReportData.Transactions[i].IsReversal)
                                    {
                                        lRefundDrAmount += pReportData.Transactions[i].Amount;
                                    }
                                    else
                                    {
                                        lRefundCrAmount += pReportData.Transactions[i].Amount;
                                    }
                                }
                            }
                        }

                        // Refund:
                        if (lRefundCrAmount != 0)
                        {
                            // Each refund row is added only when its sum is non-zero. Both refund
                            // rows are shown in CR and added to the CR total whatever their sign.
                            lGuestLedgerRow = new GuestLedgerRow();
                            lGuestLedgerRow.RowNumber = 12;
                            lGuestLedgerRow.Header = "Refunds";
                            lGuestLedgerRow.Description = "Refunds";
                            var lRefundTag = new TagStruct();
                            lRefundTag.Description = "Refunds";
                            lRefundTag.IsExpense = true;
                            lRefundTag.IsReversal = false;
                            lGuestLedgerRow.Tag = lRefundTag;
                            lGuestLedgerRow.Folio = string.Empty;
                            lGuestLedgerRow.EffectiveDate = string.Empty;
                            lGuestLedgerRow.FontBold = false;
                            lGuestLedgerRow.DR = string.Empty;
                            lGuestLedgerRow.CR = formatStringForDayEnd(lRefundCrAmount);
                            lRows.Add(lGuestLedgerRow);
                            lTotalCRBalance += lRefundCrAmount;
                        }

                        // The Description "Refunds Adjustments" is what
                        // GuestLedgerPrintReportSubItems matches to list only reversal refunds.
                        if (lRefundDrAmount != 0)
                        {
                            lGuestLedgerRow = new GuestLedgerRow();
                            lGuestLedgerRow.RowNumber = 13;
                            lGuestLedgerRow.Header = "Refunds Adjustments";
                            lGuestLedgerRow.Description = "Refunds Adjustments";
                            lGuestLedgerRow.FontBold = false;
                            var lRefundAdjustmentTag = new TagStruct();
                            lRefundAdjustmentTag.Description = "Refunds Adjustments";
                            lRefundAdjustmentTag.IsExpense = true;
                            lRefundAdjustmentTag.IsReversal = true;
                            lGuestLedgerRow.Tag = lRefundAdjustmentTag;
                            lGuestLedgerRow.Folio = string.Empty;
                            lGuestLedgerRow.EffectiveDate = string.Empty;
                            lGuestLedgerRow.DR = string.Empty;
                            lGuestLedgerRow.CR = formatStringForDayEnd(lRefundDrAmount);
                            lRows.Add(lGuestLedgerRow);
                            lTotalCRBalance += lRefundDrAmount;
                        }

                        // Empty Row:
                        lGuestLedgerRow = new GuestLedgerRow();
                        lGuestLedgerRow.FontBold = true;
                        lGuestLedgerRow.RowNumber = 14;
                        lRows.Add(lGuestLedgerRow);

                        // Total:
                        lGuestLedgerRow = new GuestLedgerRow();
                        // Total shows the signed CR and DR running totals side by side, for
                        // example CR 500 and DR -320.
                        lGuestLedgerRow.RowNumber = 15;
                        lGuestLedgerRow.Header = "Total";
                        lGuestLedgerRow.Description = "Total";
                        lGuestLedgerRow.FontBold = true;
                        lGuestLedgerRow.Tag = new TagStruct { Description = "Total" };
                        lGuestLedgerRow.Folio = string.Empty;
                        lGuestLedgerRow.EffectiveDate = string.Empty;
                        lGuestLedgerRow.DR = formatStringForDayEnd(lTotalDRBalance);
                        lGuestLedgerRow.CR = formatStringForDayEnd(lTotalCRBalance);
                        lRows.Add(lGuestLedgerRow);

                        // Empty Row:
                        lGuestLedgerRow = new GuestLedgerRow();
                        lGuestLedgerRow.FontBold = true;
                        lGuestLedgerRow.RowNumber = 16;
                        lRows.Add(lGuestLedgerRow);

                        // Movement:
                        lGuestLedgerRow = new GuestLedgerRow();
                        lGuestLedgerRow.RowNumber = 17;
                        lGuestLedgerRow.Header = "Movement";
                        lGuestLedgerRow.Description = "Movement";
                        lGuestLedgerRow.Tag = new TagStruct { Description = "Movement" };
                        lGuestLedgerRow.FontBold = true;
                        lGuestLedgerRow.Folio = string.Empty;
                        lGuestLedgerRow.EffectiveDate = string.Empty;
                        // Movement is the net of those totals. It goes in CR when zero or positive
                        // and in DR otherwise, so CR 500 and DR -320 give CR 180.
                        if (lTotalCRBalance + lTotalDRBalance >= 0)
                        {
                            lGuestLedgerRow.DR = string.Empty;
                            lGuestLedgerRow.CR = formatStringForDayEnd(lTotalCRBalance + lTotalDRBalance);
                        }
                        else
                        {
                            lGuestLedgerRow.DR = formatStringForDayEnd(lTotalCRBalance + lTotalDRBalance);
                            lGuestLedgerRow.CR = string.Empty;
                        }

                        lRows.Add(lGuestLedgerRow);

                        // Empty Row:
                        lGuestLedgerRow = new GuestLedgerRow();
                        lGuestLedgerRow.FontBold = true;
                        lGuestLedgerRow.RowNumber = 18;
                        lRows.Add(lGuestLedgerRow);

                        // Closing Balance:
                        lGuestLedgerRow = new GuestLedgerRow();
                        lGuestLedgerRow.RowNumber = 19;
                        lGuestLedgerRow.Header = "Closing Balance";
                        lGuestLedgerRow.Description = "Closing Balance";
                        lGuestLedgerRow.Tag = new TagStruct { Description = "Closing Balance" };
                        lGuestLedgerRow.FontBold = true;
                        lGuestLedgerRow.Folio = string.Empty;
                        lGuestLedgerRow.EffectiveDate = string.Empty;
                        // Closing balance adds the movement to the opening balance under the same
                        // CR/DR rule. For example, opening -1000 plus movement 180 gives DR -820.
                        if (pReportData.InHouseLedgerOpening + (lTotalCRBalance + lTotalDRBalance) >= 0)
                        {
                            lGuestLedgerRow.DR = string.Empty;
                            lGuestLedgerRow.CR = formatStringForDayEnd(pReportData.InHouseLedgerOpening + (lTotalCRBalance + lTotalDRBalance));
                        }
                        else
                        {
                            lGuestLedgerRow.DR = formatStringForDayEnd(pReportData.InHouseLedgerOpening + (lTotalCRBalance + lTotalDRBalance));
                            lGuestLedgerRow.CR = string.Empty;
                        }

                        lRows.Add(lGuestLedgerRow);
                    }
                }
                else
                {
                    // Reached when MinReconID is -1 or greater than pReconID. A positive
                    // MinReconID later than this day-end returns no rows and an error naming it,
                    // with the number appended straight after the text.
                    if (lMinReconID > 0)
                    {
                        var lModel = new GuestLedgerModel { Labels = lDayEndLabel, Rows = lRows, ErrorMessage = "No information for this day-end. opening balances start on day-end number" + lMinReconID };
                        return lModel;
                    }

                    // -1 means no opening balance exists at all. Any other MinReconID that failed
                    // the test above, such as 0 with a negative pReconID, falls through to the
                    // empty model with no error.
                    if (lMinReconID == -1)
                    {
                        var lModel = new GuestLedgerModel { Labels = lDayEndLabel, Rows = lRows, ErrorMessage = "No opening balance is set" };
                        return lModel;
                    }
                }

                // Successful runs also return here, with the built rows and an empty error
                // message.
                return new GuestLedgerModel { Labels = lDayEndLabel, Rows = lRows, ErrorMessage = string.Empty };
            }
            catch (Exception lEx)
            {
                throw lEx;
            }
        }

        /// <summary>
        /// This function brings the sub items for the Guest Ledger Summary (Ex. In Sales: Room Charge, Accomodation)
        /// </summary>
        /// <param name="pItem">
        /// The p item.
        /// </param>
        /// <param name="pReconID">
        /// The p recon id.
        /// </param>
        /// <returns>
        /// The List of <see cref="GuestLedgerRow"/>.
        /// </returns>
        public static List<GuestLedgerRow> GuestLedgerPrintReportSubItems(GuestLedgerRow pItem, int pReconID)
        {
            // Loads this day-end's data again. The debtor filtering done in GuestLedgerPrintReport
            // is applied to this copy as well before the rows are built.
            Structs.AccountingReconStruct lReportData = GarletorMonthEnds.GetGuestLedgerReportData(pReconID);
            // Returns an empty list when the reloaded data has no transactions or when the tag
            // matches no category.
            var lRows = new List<GuestLedgerRow>();
            GuestLedgerRow lGuestLedgerRow;
            // Only the parent row's tag drives the selection. Its Description, and for payment
            // rows its isPayment, IsDeposit and PaymentTypeID, must be exactly as
            // GuestLedgerPrintReport set them, because the tests below compare literal strings.
            TagStruct lCurrentItemTag = pItem.Tag;
            if (pItem.Tag.Description == lCurrentItemTag.Description)
            {
                if (lReportData.Transactions != null && lReportData.Transactions.Count > 0)
                {
                    // This is the same filter as in GuestLedgerPrintReport, so the listed
                    // transactions come from the same set the summary totals did.
                    lReportData.Transactions.RemoveAll(
                        T => (TransIsDebtor(T, true, pReconID) || IsFromDepositsLedger(T, pReconID)) && !TransIsDebtor(T, false, pReconID));
                    for (int i = 0; i < lReportData.Transactions.Count; i++)
                    {
                        // Picks the parent category's transactions with the same predicates its
                        // summary total used. Payment tags go through CheckPayment in non-deposit
                        // mode, and the Deposits Applied tag uses TransIsDepositApplied and
                        // excludes deposits-ledger items. "Refunds" takes non-reversal refunds and
                        // "Refunds Adjustments" reversal ones. A tag whose Description matches
                        // none of these and whose isPayment is false yields nothing.
                        if ((lCurrentItemTag.Description == "Transfered to Debtors (AR)" && transTransfToDebtorsAR(lReportData.Transactions[i], pReconID))
                            || (lCurrentItemTag.Description == "Sales" && transIsSales(lReportData.Transactions[i]) && TransIsInHouse(lReportData.Transactions[i], pReconID))
                            || (lCurrentItemTag.Description == "Expenses" && isExpenses(lReportData.Transactions[i])
                            && !TransIsRefund(
                                lReportData.Transactions[i],
                                pReconID) && TransIsInHouse(lReportData.Transactions[i], pReconID))
                            || (lCurrentItemTag.isPayment && (
                                                                    (!lCurrentItemTag.IsDeposit && CheckPayment(lReportData.Transactions[i], lCurrentItemTag.IsDeposit, pReconID, lReportData.ReconDate, lReportData.PrevReconDate))
                                                                    || ((lCurrentItemTag.IsDeposit && TransIsDepositApplied(lReportData.Transactions[i], pReconID, lReportData.ReconDate, lReportData.PrevReconDate))
                                                                    && (!IsFromDepositsLedger(lReportData.Transactions[i], pReconID))))
                                                                    )
                             || (lCurrentItemTag.Description == "Refunds" && TransIsRefund(lReportData.Transactions[i], pReconID)
                            && !lReportData.Transactions[i].IsReversal) || (lCurrentItemTag.Description == "Refunds Adjustments"
                            && TransIsRefund(
                                lReportData.Transactions[i],
                                pReconID)
                            && lReportData.Transactions[i].IsReversal))
                        {
                            // Each selected transaction is listed as one of three kinds, checked
                            // in order: a positive PaymentTypeID makes it a payment, else a
                            // positive ExpenseTypeID makes it an expense, else it is a charge.
                            // TransTypeID records which.
                            if (lReportData.Transactions[i].PaymentTypeID > 0)
                            {
                                // A tag without a positive PaymentTypeID accepts any payment type,
                                // while a per-type payment tag lists only its own type; tag type 3
                                // skips a type 5 transaction. Both the Adjustments row and the
                                // plain row of a type therefore list all of that type's qualifying
                                // transactions, positive and negative.
                                if (lCurrentItemTag.PaymentTypeID <= 0 || lCurrentItemTag.PaymentTypeID == lReportData.Transactions[i].PaymentTypeID)
                                {
                                    lGuestLedgerRow = new GuestLedgerRow();
                                    lGuestLedgerRow.Header = lReportData.Transactions[i].Description;
                                    lGuestLedgerRow.Description = lReportData.Transactions[i].Description;

                                    var lTag = new TagStruct();
                                    // The child tag's Description joins the parent category and
                                    // the TransactionID, for example "Sales - 1234". It also
                                    // carries the transaction's reservation and account IDs.
                                    lTag.Description = lCurrentItemTag.Description + " - " + lReportData.Transactions[i].TransactionID.ToString();
                                    lTag.ReservationID = lReportData.Transactions[i].ReservationID;
                                    lTag.AccountID = lReportData.Transactions[i].AccountID;
                                    lGuestLedgerRow.Tag = lTag;
                                    // Folio stays empty unless the transaction has a positive
                                    // ReservationID.
                                    var lResID = string.Empty;
                                    if (lReportData.Transactions[i].ReservationID > 0)
                                    {
                                        lResID = lReportData.Transactions[i].ReservationID.ToString();
                                    }

                                    lGuestLedgerRow.Folio = lResID;
                                    lGuestLedgerRow.EffectiveDate = lReportData.Transactions[i].EffectiveDate.ToShortDateString();
                                    // Unlike the summary totals, a zero amount here goes to DR,
                                    // since only amounts above zero go to CR.
                                    if (lReportData.Transactions[i].Amount > 0)
                                    {
                                        lGuestLedgerRow.DR = string.Empty;
                                        lGuestLedgerRow.CR = formatStringForDayEnd(lReportData.Transactions[i].Amount);
                                    }
                                    else
                                    {
                                        lGuestLedgerRow.DR = formatStringForDayEnd(lReportData.Transactions[i].Amount);
                                        lGuestLedgerRow.CR = string.Empty;
                                    }
                                    lGuestLedgerRow.TransTypeID = tranType.payments;

                                    lRows.Add(lGuestLedgerRow);
                                }
                            }
                            else if (lReportData.Transactions[i].ExpenseTypeID > 0)
                            {
                                // Expense-typed transactions are built the same way but marked as
                                // expenses, and there is no per-type filter for them.
                                lGuestLedgerRow = new GuestLedgerRow();
                                lGuestLedgerRow.Header = lReportData.Transactions[i].Description;
                                lGuestLedgerRow.Description = lReportData.Transactions[i].Description;
                                var lTag = new TagStruct();
                                lTag.Description = lCurrentItemTag.Description + " - " + lReportData.Transactions[i].TransactionID.ToString();
                                lTag.ReservationID = lReportData.Transactions[i].ReservationID;
                                lTag.AccountID = lReportData.Transactions[i].AccountID;
                                lGuestLedgerRow.Tag = lTag;
                                var lResID = string.Empty;
                                if (lReportData.Transactions[i].ReservationID > 0)
                                {
                                    lResID = lReportData.Transactions[i].ReservationID.ToString();
                                }

                                lGuestLedgerRow.Folio = lResID;
                                lGuestLedgerRow.EffectiveDate = lReportData.Transactions[i].EffectiveDate.ToShortDateString();
                                if (lReportData.Transactions[i].Amount > 0)
                                {
                                    lGuestLedgerRow.DR = string.Empty;
                                    lGuestLedgerRow.CR = formatStringForDayEnd(lReportData.Transactions[i].Amount);
                                }
                                else
                                {
                                    lGuestLedgerRow.DR = formatStringForDayEnd(lReportData.Transactions[i].Amount);
                                    lGuestLedgerRow.CR = string.Empty;
                                }
                                lGuestLedgerRow.TransTypeID = tranType.expenses;

                                lRows.Add(lGuestLedgerRow);
                            }
                            else
                            {
                                // Transactions with neither a positive payment type nor a positive
                                // expense type, such as sales, are marked as charges.
                                lGuestLedgerRow = new GuestLedgerRow();
                                lGuestLedgerRow.Header = lReportData.Transactions[i].Description;
                                lGuestLedgerRow.Description = lReportData.Transactions[i].Description;
                                var lTag = new TagStruct();
                                lTag.Description = lCurrentItemTag.Description + " - " + lReportData.Transactions[i].TransactionID.ToString();
                                lTag.ReservationID = lReportData.Transactions[i].ReservationID;
                                lTag.AccountID = lReportData.Transactions[i].AccountID;
                                lGuestLedgerRow.Tag = lTag;
                                var lResID = string.Empty;
                                if (lReportData.Transactions[i].ReservationID > 0)
                                {
                                    lResID = lReportData.Transactions[i].ReservationID.ToString();
                                }

                                lGuestLedgerRow.Folio = lResID;
                                lGuestLedgerRow.EffectiveDate = lReportData.Transactions[i].EffectiveDate.ToShortDateString();
                                if (lReportData.Transactions[i].Amount > 0)
                                {
                                    lGuestLedgerRow.DR = string.Empty;
                                    lGuestLedgerRow.CR = formatStringForDayEnd(lReportData.Transactions[i].Amount);
                                }
                                else
                                {
                                    lGuestLedgerRow.DR = formatStringForDayEnd(lReportData.Transactions[i].Amount);
                                    lGuestLedgerRow.CR = string.Empty;
                                }
                                lGuestLedgerRow.TransTypeID = tranType.charges;

                                lRows.Add(lGuestLedgerRow);
                            }
                        }
                    }
                }
            }

            // Rows come back in the order of the transaction list, with no spacer or total rows.
            return lRows;
        }

        /// <summary>
        /// This function calculate the is debtor transaction. To generate, this function need to be run twice,
        /// one for the transaction of that day end related, and the second for the transaction that was added
        /// later.
        /// </summary>
        /// <param name="pTran">
        /// The p tran.
        /// </param>
        /// <param name="pFromCurrentDayEnd">
        /// The p from current day end.
        /// </param>
        /// <param name="pReconID">
        /// The p recon id.
        /// </param>
        /// <returns>
        /// The is debtor.
        /// </returns>
        public static bool TransIsDebtor(
            Structs.AccountingTransStruct pTran,
            bool pFromCurrentDayEnd,
            int pReconID)
        {
            // With pFromCurrentDayEnd true, the method asks whether the transaction was logged in
            // this day-end and moved to debtors in it. With false, it asks whether the transaction
            // was logged elsewhere but moved to debtors in this day-end. When DebtorsDayEnd equals
            // the day-end the two answers exclude each other: with day-end 50, ReconID 50 gives
            // true/false and ReconID 48 gives false/true.
            if (pTran.DebtorsDayEnd == pReconID)
            {
                // Transaction was transfered to debtors
                if (pFromCurrentDayEnd && pTran.ReconID == pReconID)
                {
                    // Logged in this day end from Current day end
                    return true;
                }

                if (!pFromCurrentDayEnd && pTran.ReconID != pReconID)
                {
                    // Logged in another day end day-end from Previous day end
                    return true;
                }
                else
                {
                    return false;
                }
            }
            else
            {
                // In current mode, a reversal counts as debtors if it was moved to debtors in an
                // earlier day-end or has no reservation, for example DebtorsDayEnd 45 with day-end
                // 50. The single & evaluates both operands, which gives the same result here as
                // &&.
                if (pTran.IsReversal & pFromCurrentDayEnd)
                {
                    // Consider a refund Transaction added in Debtors:

                    if ((pTran.DebtorsDayEnd > 0 && pTran.DebtorsDayEnd < pReconID) || pTran.ReservationID <= 0)
                    {
                        // OneChanges: This refund from current day end has a direct relation to any account
                        // other than a guest, so, it is a debtors, not refund.

                        // Refunds in T_ARtransactions are guarenteed of be only ones in debtors o doesn't even have
                        // day info, but if they do have, Debtors day-end must be lower that our day-end
                        return true;
                    }
                }

                // In both modes, a transaction never sent to debtors, with no reservation and
                // logged in this day-end, counts as debtors. The report's RemoveAll keeps these
                // because the later-transfer test accepts them too. transTransfToDebtorsAR then
                // counts them as transfers unless IsFromDepositsLedger flags them.
                if (pTran.DebtorsDayEnd == 0 && pTran.ReservationID <= 0 && pTran.ReconID == pReconID)
                {
                    return true;
                }
                else
                {
                    return false;
                }
            }
        }

        /// <summary>
        /// The trans transf to debtors AR.
        /// </summary>
        /// <param name="pTran">
        /// The p tran.
        /// </param>
        /// <param name="pReconID">
        /// The p recon id.
        /// </param>
        /// <returns>
        /// The trans transf to debtors AR.
        /// </returns>
        private static bool transTransfToDebtorsAR(Structs.AccountingTransStruct pTran, int pReconID)
        {
            // A transfer to debtors is a later-transfer debtor in TransIsDebtor's sense that is
            // not from the deposits ledger. TransIsInHouse also relies on this to rule
            // transactions out.
            return TransIsDebtor(pTran, false, pReconID) && !IsFromDepositsLedger(pTran, pReconID);
        }

        /// <summary>
        /// The trans is sales.
        /// </summary>
        /// <param name="pTran">
        /// The p tran.
        /// </param>
        /// <returns>
        /// The trans is sales.
        /// </returns>
        private static bool transIsSales(Structs.AccountingTransStruct pTran)
        {
            // Sales are whatever carries neither a positive expense type nor a positive payment
            // type, and callers add the in-house test themselves.
            return (pTran.ExpenseTypeID <= 0 && pTran.PaymentTypeID <= 0);
        }

        /// <summary>
        /// The trans is refund.
        /// </summary>
        /// <param name="pTran">
        /// The p tran.
        /// </param>
        /// <param name="pReconID">
        /// The p recon id.
        /// </param>
        /// <returns>
        /// The trans is refund.
        /// </returns>
        public static bool TransIsRefund(Structs.AccountingTransStruct pTran, int pReconID)
        {
            // A refund must carry IsReFund, be in house, not have been moved to debtors in this
            // day-end, and not be a current-day-end debtor. The report uses this to keep refunds
            // out of Expenses and to fill the refund rows.
            return (pTran.IsReFund && TransIsInHouse(pTran, pReconID) && pTran.DebtorsDayEnd != pReconID
                    && !TransIsDebtor(pTran, true, pReconID));
        }

        /// <summary>
        /// The trans is in house.
        /// </summary>
        /// <param name="pTran">
        /// The p tran.
        /// </param>
        /// <param name="pReconID">
        /// The p recon id.
        /// </param>
        /// <returns>
        /// The trans is in house.
        /// </returns>
        public static bool TransIsInHouse(Structs.AccountingTransStruct pTran, int pReconID)
        {
            // If it's debtor, then however it's recorded, It is for sure NOT in house:
            if (transTransfToDebtorsAR(pTran, pReconID))
            {
                return false;
            }

            // If it doesn't have reservation ID, for SURE, it's NOT in house:
            if (pTran.ReservationID <= 0) // In house transactions always have Reservation ID
            {
                return false;
            }

            // Reached only with a reservation. A transaction not yet sent to debtors by this
            // day-end (DebtorsDayEnd 0 or later) and logged in this day-end is in house. For
            // example, with day-end 50, DebtorsDayEnd 0 or 52 and ReconID 50 both qualify.
            if (pTran.DebtorsDayEnd == 0 || pTran.DebtorsDayEnd > pReconID)
            {
                // Now it's:
                // 1 - It's DIRECTLY related to a Reservation
                // 2 - It's not transfered to debtors, this is guarenteed by the above: transTransfToDebtorsAR(pTran, pReconID)
                if (pTran.ReconID == pReconID)
                {
                    // Created in this day-end from this day-end itself
                    return true;
                }
            }

            // 1 - This transaction is a guest transaction, not debtors, this is guarenteed
            // 2 - If this transaction already has day-end relation with any day-end
            // 3 - So, if the transaction is a reversal in: transactions (its refund, if belongs to a Guest, or Move)and not in the Debtors (not for sure if Debtors means AR ledger, doesn't have AR day-end)
            if (pTran.IsReversal && !TransIsDebtor(pTran, true, pReconID))
            {
                return true;
            }
            else
            {
                // So a non-reversal with a reservation that was logged in another day-end is not
                // in house. For example, ReconID 48 with DebtorsDayEnd 0 and day-end 50 returns
                // false.
                return false;
            }
        }

        /// <summary>
        /// Calculate if in the Trans it's Expenses.
        /// </summary>
        /// <param name="pTran">
        /// The trans.
        /// </param>
        /// <returns>
        /// The is expenses.
        /// </returns>
        private static bool isExpenses(Structs.AccountingTransStruct pTran)
        {
            // Only ExpenseTypeID is tested, so a transaction carrying both an expense type and a
            // payment type counts here as well.
            return (pTran.ExpenseTypeID > 0);
        }

        /// <summary>
        /// The day end contains payments.
        /// </summary>
        /// <param name="pReportData">
        /// The p report data.
        /// </param>
        /// <param name="pReconID">
        /// The p recon id.
        /// </param>
        /// <returns>
        /// The day end contains payments.
        /// </returns>
        private static bool dayEndContainsPayments(Structs.AccountingReconStruct pReportData, int pReconID)
        {
            // Returns on the first non-zero transaction that CheckPayment accepts. The second
            // argument is ReconID < pReconID, so transactions logged in an earlier day-end are
            // tested with the deposit rules and the rest with the payment rules.
            if (pReportData.Transactions != null && pReportData.Transactions.Count > 0)
            {
                for (int i = 0; i < pReportData.Transactions.Count; i++)
                {
                    // Zero amounts are skipped, so they cannot by themselves produce the Payments
                    // header.
                    if (pReportData.Transactions[i].Amount != 0M)
                    {
                        if (CheckPayment(pReportData.Transactions[i], pReportData.Transactions[i].ReconID < pReconID, pReconID, pReportData.ReconDate, pReportData.PrevReconDate))
                        {
                            return true;
                        }
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// This function calculate the rules to know if we should print this payment or not.
        /// </summary>
        /// <param name="pTran">
        /// The p tran.
        /// </param>
        /// <param name="pIsDeposit">
        /// The p is deposit.
        /// </param>
        /// <param name="pReconID">
        /// The p recon id.
        /// </param>
        /// <param name="pReconDate">
        /// The p recon date.
        /// </param>
        /// <param name="pPrevReconDate">
        /// The p prev recon date.
        /// </param>
        /// <returns>
        /// The check payment.
        /// </returns>
        public static bool CheckPayment(
            Structs.AccountingTransStruct pTran,
            bool pIsDeposit,
            int pReconID,
            DateTime pReconDate,
            DateTime pPrevReconDate)
        {
            // Transactions without a positive payment type are never payments, in either mode.
            if (pTran.PaymentTypeID <= 0)
            {
                return false;
            }

            if (pTran.DebtorsDayEnd == pReconID)
            {
                // When someone transfers a transaction creates another transaction in Debtors, so if the
                // DebtorsDayEnd is the same as our day end, that means that this is something in Debtors not
                // In the house.
                // Bug: 2053 revealed this, deposits were calculated as well if transfered to debtors
                return false;
            }

            // Deposit mode accepts a transaction only if it was logged in an earlier day-end, is
            // dated no later than pReconDate, and is either dated after pPrevReconDate or a
            // reversal. Take day-end 50, previous date the 10th and recon date the 11th: a day-end
            // 49 item dated the 11th passes, one dated the 9th passes only as a reversal, and one
            // dated the 12th fails.
            if (pIsDeposit)
            {
                // When this function is for deposits:
                // 1 - All transactions from another day end only
                if (pTran.ReconID >= pReconID)
                {
                    return false;
                }

                // 2 - All transactions before today
                if (pTran.EffectiveDate > pReconDate)
                {
                    return false;
                }

                // 3 - All transactions from same day does not count
                if (pTran.EffectiveDate <= pPrevReconDate && !pTran.IsReversal)
                {
                    return false;
                }
            }
            else
            {
                // Only payment which has the same daend credited from guest ledger,
                if (pTran.ReconID != pReconID)
                {
                    return false;
                }

                // Only payment which has current date or prior, so they are from the same day credited from guest ledger
                if (pTran.EffectiveDate > pReconDate)
                {
                    return false;
                }
            }

            // Payment mode, used by the report's per-type loop and by
            // GuestLedgerPrintReportSubItems, accepts only this day-end's own transactions dated
            // on or before the recon date. For example, a day-end 50 item dated the 11th passes
            // with a recon date of the 11th.
            return true;
        }

        /// <summary>
        /// The get payment type balance.
        /// </summary>
        /// <param name="pReportData">
        /// The p report data.
        /// </param>
        /// <param name="pReconID">
        /// The p recon id.
        /// </param>
        /// <param name="pPaymentTypeID">
        /// The p payment type id.
        /// </param>
        /// <param name="pCrAmount">
        /// The p cr amount.
        /// </param>
        /// <param name="pDrAmount">
        /// The p dr amount.
        /// </param>
        private static void getPaymentTypeBalance(
            Structs.AccountingReconStruct pReportData,
            int pReconID,
            int pPaymentTypeID,
            out decimal pCrAmount,
            out decimal pDrAmount)
        {
            // Both outputs start at zero, so a null list or a type with no qualifying transactions
            // returns 0 and 0, and the caller adds no rows for it.
            pCrAmount = 0M;
            pDrAmount = 0M;

            if (pReportData.Transactions != null)
            {
                for (int i = 0; i < pReportData.Transactions.Count; i++)
                {
                    // Only transactions logged in this day-end are accepted here, as in
                    // CheckPayment. Transactions moved to debtors
                    // in this day-end and those dated after the recon date are left out.
                    if (pReportData.Transactions[i].PaymentTypeID == pPaymentTypeID
                        && pReportData.Transactions[i].ReconID == pReconID
                        && pReportData.Transactions[i].DebtorsDayEnd != pReconID
                        && pReportData.Transactions[i].EffectiveDate <= pReportData.ReconDate)
                    {
                        // Zero or positive amounts go to pCrAmount and negatives to pDrAmount, so
                        // pDrAmount is never positive. For example, +20, -100 and -50 give 20 and
                        // -150.
                        if (pReportData.Transactions[i].Amount >= 0)
                        {
                            pCrAmount = pCrAmount + pReportData.Transactions[i].Amount;
                        }
                        else
                        {
                            pDrAmount = pDrAmount + pReportData.Transactions[i].Amount;
                        }
                    }
                }
            }
        }
    }
}
