/*
 * Builds the day-end debtor ledger report, and the list of transactions behind any one of its
 * rows, from the transactions in an AccountingReconStruct. DebtorprintReport scans the transaction
 * list once for each summed row. It filters each pass with the shared helpers transIsSales,
 * isExpenses, TransIsDebtor and IsFromDepositsLedger, splits the amounts by sign into DR and CR
 * sums, and appends labelled DebtorLedgerRow entries. Each entry's TagStruct records the row
 * description and, for the current day-end section, the recon ID. DebtorLedgerPrintReportSubItems
 * takes one of those rows back, reloads the report data for the recon ID, and lists each
 * transaction matching that row's tag description. The two methods are tied together only by those
 * description strings and the tag ReconID, so a change to one needs the same change in the other.
 */
using System;
using System.Collections.Generic;
using BelraBex.Structs;

namespace BelraBex
{
    public partial class DayEndAnalysisClass
    {
        /// <summary>
        /// Builds the debtor-ledger rows for one day-end in fixed order. The order is opening
        /// balance, deposit-ledger section, guest-ledger section, current day-end section, grand
        /// total, movement and closing balance. pReportData.Transactions may be null or empty;
        /// every sum then stays zero.
        /// </summary>
        public static DebtorLedgerModel DebtorprintReport(AccountingReconStruct pReportData, int pReconID)
        {
            // Any exception raised by the helpers, by formatting or by the decimal sums is passed
            // on to the caller, so the caller gets either a whole model or an exception and never
            // a half-built row list.
            try
            {
                // Rows are collected in display order. The same list instance goes into the
                // returned model on every path, so on the error returns the caller still gets a
                // non-null but empty Rows list.
                List<DebtorLedgerRow> items = new List<DebtorLedgerRow>();
                // Each row gets a fresh DebtorLedgerRow before its fields are set, so reusing this
                // variable never changes a row already added to the list.
                DebtorLedgerRow itm;

                // The labels are built before the range test, so every returned model, including
                // the error ones, carries the recon ID and date header.
                DebtorLedgerLabel labels = new DebtorLedgerLabel();
                // GuestLabel carries the recon ID as text, not a guest name.
                labels.GuestLabel = pReconID.ToString();
                // ToShortDateString uses the current culture, so the header date format follows
                // the machine or thread settings and not a fixed pattern.
                labels.Date = pReportData.ReconDate.ToShortDateString();
                // The report is built only for a recon ID at or above the first day-end that has
                // opening balances. A value of -1 is always rejected.
                if ((pReportData.MinReconID <= pReconID) && (pReconID != -1))
                {
                    // These hold the sum of the three section totals. They are declared inside the
                    // branch because they are used only when the report is built, and they feed
                    // both the Movement and the Closing Balance rows.
                    decimal GrandDR = 0;
                    decimal GrandCR = 0;

                    // The opening row is the only summed row whose figure comes straight from the
                    // report data and not from scanning Transactions.
                    itm = new DebtorLedgerRow();
                    itm.Header = "Opening Balance";
                    itm.RowNumber = 1;
                    itm.Description = "Opening Balance";
                    itm.FontBold = true;
                    TagStruct tag = new TagStruct();
                    tag.Description = "Opening Balance";
                    itm.Tag = tag;
                    // Summary rows set Folio and EffectiveDate to empty strings. Only the child
                    // rows built by DebtorLedgerPrintReportSubItems fill them with a reservation
                    // number and a date.
                    itm.Folio = "";
                    itm.EffectiveDate = "";
                    // A positive opening balance goes in the CR column, and zero or negative
                    // values go in DR. Amounts keep their sign rather than being made absolute, so
                    // a DR figure is shown negative.
                    if (pReportData.DebtorLedgerOpening > 0)
                    {
                        itm.DR = "";
                        itm.CR = formatStringForDayEnd(pReportData.DebtorLedgerOpening);
                    }
                    else
                    {
                        itm.DR = formatStringForDayEnd(pReportData.DebtorLedgerOpening);
                        itm.CR = "";
                    }
                    // The opening row is always the first entry in the list whenever the report is
                    // built.
                    items.Add(itm);

                    // Rows that carry only a RowNumber act as blank spacer lines between sections.
                    itm = new DebtorLedgerRow();
                    // FontBold is set on the spacer rows even though they carry no text, so a
                    // renderer that styles by this flag treats them like section breaks.
                    itm.RowNumber = 2;
                    itm.FontBold = true;
                    items.Add(itm);

                    itm = new DebtorLedgerRow();
                    itm.RowNumber = 3;
                    itm.Header = "Transferred from Deposit Ledger";
                    itm.Description = "Transferred from deposit Ledger";
                    tag = new TagStruct();
                    tag.Description = "Transferred from Deposit Ledger";
                    itm.Tag = tag;
                    itm.FontBold = true;
                    items.Add(itm);

                    // rowDR and rowCR hold the sums for one displayed row and are cleared after
                    // each row. tempDR and tempCR hold one section's sum and are cleared between
                    // sections. Decimal addition throws OverflowException on overflow, and the
                    // catch below passes that on.
                    decimal rowDR = 0;
                    decimal rowCR = 0;
                    decimal tempDR = 0;
                    decimal tempCR = 0;
                    // Each bucket splits by sign: amounts of zero or more add to the CR sum, and
                    // negative amounts add to the DR sum, so rowDR is never positive. Every
                    // section below follows the same pattern.
                    if ((pReportData.Transactions != null) && (pReportData.Transactions.Count > 0))
                    {
                        // Every summed row rescans the whole transaction list, so the work grows
                        // with the number of rows times the number of transactions.
                        for (int i = 0; i < pReportData.Transactions.Count; i++)
                        {
                            // Only payment-type transactions from earlier day-ends count here.
                            // There is no TransIsDebtor test. IsFromDepositsLedger decides whether
                            // an earlier payment lands here or in the guest-section payments.
                            if ((pReportData.Transactions[i].PaymentTypeID > 0) && (pReportData.Transactions[i].ReconID < pReconID))
                            {
                                // A transaction reaches this test only if it has a payment type
                                // and belongs to an earlier day-end. The test result then decides
                                // between this section and the guest Payments row further down.
                                if (IsFromDepositsLedger(pReportData.Transactions[i], pReconID))
                                {
                                    // Example: amounts 200, -50 and 0 give rowCR 200 (the zero
                                    // adds nothing) and rowDR -50.
                                    if (pReportData.Transactions[i].Amount >= 0)
                                    {
                                        rowCR += pReportData.Transactions[i].Amount;
                                    }
                                    else
                                    {
                                        rowDR += pReportData.Transactions[i].Amount;
                                    }
                                }
                            }
                        }
                    }

                    // The Deposits Applied row fills only DR, and its CR field is never assigned.
                    // The positive part of the same sum goes to the separate adjustments row.
                    itm = new DebtorLedgerRow();
                    itm.RowNumber = 4;
                    itm.Header = "Deposits Applied";
                    itm.Description = "Deposits Applied";
                    tag = new TagStruct();
                    tag.Description = "Deposits Applied";
                    // The tag flags are set here only for consumers of the tag.
                    // DebtorLedgerPrintReportSubItems selects children by tag description and
                    // ReconID, and doesn't read these flags.
                    tag.IsReversal = true;
                    itm.Tag = tag;
                    itm.Folio = "";
                    itm.EffectiveDate = "";
                    // The DR row is always shown, even at zero, while the adjustments row below
                    // appears only when the CR sum is non-zero. RowNumber values can therefore
                    // skip (for example 5) and don't match list positions.
                    itm.DR = formatStringForDayEnd(rowDR);
                    // Deposit-section rows leave tag.ReconID at its default, which is how the
                    // drill-down tells them apart from current day-end rows.
                    itm.FontBold = false;
                    items.Add(itm);
                    // rowDR goes into the section sum whether it is zero or not. rowCR is added
                    // only inside the non-zero branch below, which gives the same total because
                    // adding zero changes nothing.
                    tempDR += rowDR;

                    // Example: deposit payments of -300 and 40 give a Deposits Applied DR of -300,
                    // plus an adjustments row with a CR of 40.
                    if (rowCR != 0)
                    {
                        itm = new DebtorLedgerRow();
                        itm.RowNumber = 5;
                        itm.Header = "Deposits Applied Adjustments";
                        itm.Description = "Deposits Applied Adjustments";
                        tag = new TagStruct();
                        tag.Description = "Deposits Applied Adjustments";
                        tag.IsReversal = false;
                        itm.FontBold = false;
                        itm.Tag = tag;
                        itm.Folio = "";
                        itm.EffectiveDate = "";
                        itm.DR = "";
                        itm.CR = formatStringForDayEnd(rowCR);
                        items.Add(itm);
                        tempCR += rowCR;
                    }

                    // Clearing here keeps the deposit amounts out of the guest Sales row, which
                    // adds its own sums to the same variables.
                    rowDR = 0;
                    rowCR = 0;

                    // The section Total shows both signed sums side by side. Example: DR -300 and
                    // CR 40 are shown as -300 and 40, not netted to -260.
                    itm = new DebtorLedgerRow();
                    itm.RowNumber = 6;
                    itm.Header = "Total";
                    itm.Description = "Total";
                    tag = new TagStruct();
                    tag.Description = "Total";
                    itm.Tag = tag;
                    itm.Folio = "";
                    itm.EffectiveDate = "";
                    itm.DR = formatStringForDayEnd(tempDR);
                    itm.CR = formatStringForDayEnd(tempCR);
                    itm.FontBold = true;
                    items.Add(itm);
                    // Section totals feed the grand total. The opening balance is kept out of it
                    // and added only in the closing balance.
                    GrandDR += tempDR;
                    GrandCR += tempCR;

                    // This spacer separates the deposit section from the guest-ledger section.
                    itm = new DebtorLedgerRow();
                    itm.RowNumber = 7;
                    itm.FontBold = true;
                    items.Add(itm);

                    // The guest-ledger rows also leave tag.ReconID unset, so the drill-down treats
                    // them like the deposit rows: it passes false to TransIsDebtor and filters
                    // payments to earlier day-ends.
                    itm = new DebtorLedgerRow();
                    itm.Header = "Transferred from Guest Ledger";
                    itm.RowNumber = 8;
                    itm.Description = "Transferred from Guest Ledger";
                    tag = new TagStruct();
                    tag.Description = "Transferred from Guest Ledger";
                    itm.FontBold = true;
                    itm.Tag = tag;
                    items.Add(itm);

                    rowDR = 0;
                    rowCR = 0;
                    // The section totals must be cleared here. They were already added to GrandDR
                    // and GrandCR after the deposit section, and carrying them over would count
                    // the deposit amounts twice in the grand total.
                    tempDR = 0;
                    tempCR = 0;
                    // The same null and empty guard repeats before each scan, so a null
                    // Transactions list gives zero-valued rows instead of an exception.
                    if ((pReportData.Transactions != null) && (pReportData.Transactions.Count > 0))
                    {
                        for (int i = 0; i < pReportData.Transactions.Count; i++)
                        {
                            // Guest-ledger sales pass false to TransIsDebtor, while the current
                            // day-end section passes true for the same category. That flag is the
                            // only difference between the two sales filters.
                            if (transIsSales(pReportData.Transactions[i]) &&
                                TransIsDebtor(pReportData.Transactions[i], false, pReconID))
                            {
                                // Zero amounts take the CR branch but add nothing, so they don't
                                // affect either figure.
                                if (pReportData.Transactions[i].Amount >= 0)
                                {
                                    rowCR += pReportData.Transactions[i].Amount;
                                }
                                else
                                {
                                    rowDR += pReportData.Transactions[i].Amount;
                                }
                            }
                        }
                    }

                    // Sales rows show both the DR and the CR sum, unlike the payment and refund
                    // rows, which split the two signs into a main row and an adjustments row.
                    itm = new DebtorLedgerRow();
                    itm.Header = "Sales";
                    itm.RowNumber = 9;
                    itm.Description = "Sales";
                    itm.FontBold = false;
                    tag = new TagStruct();
                    tag.Description = "Sales";
                    itm.Tag = tag;
                    itm.Folio = "";
                    itm.EffectiveDate = "";
                    itm.DR = formatStringForDayEnd(rowDR);
                    itm.CR = formatStringForDayEnd(rowCR);
                    items.Add(itm);
                    // The Sales sums go into the guest section totals before rowDR and rowCR are
                    // cleared for the Expenses scan.
                    tempCR += rowCR;
                    tempDR += rowDR;
                    rowDR = 0;
                    rowCR = 0;

                    // Unlike the payment scans, the sales and expenses scans apply no ReconID test
                    // of their own. Which day-end a transaction belongs to is left entirely to
                    // TransIsDebtor with the false flag.
                    if ((pReportData.Transactions != null) && (pReportData.Transactions.Count > 0))
                    {
                        for (int i = 0; i < pReportData.Transactions.Count; i++)
                        {
                            // Refunds are excluded because they have their own row below. Without
                            // this test, a refund that also passes isExpenses would be summed
                            // twice.
                            if (isExpenses(pReportData.Transactions[i]) && 
                                !pReportData.Transactions[i].IsReFund && 
                                TransIsDebtor(pReportData.Transactions[i], false, pReconID))
                            {
                                // Example: guest expenses of -80 and -20 give rowDR -100 and rowCR
                                // 0, shown in the Expenses row as -100 and 0.
                                if (pReportData.Transactions[i].Amount >= 0)
                                {
                                    rowCR += pReportData.Transactions[i].Amount;
                                }
                                else
                                {
                                    rowDR += pReportData.Transactions[i].Amount;
                                }
                            }
                        }
                    }

                    // The Expenses row carries tag.IsExpense true. Its description "Expenses" is
                    // the key the drill-down uses to re-apply the isExpenses and not-refund
                    // filter.
                    itm = new DebtorLedgerRow();
                    itm.Header = "Expenses";
                    itm.RowNumber = 10;
                    itm.Description = "Expenses";
                    tag = new TagStruct();
                    tag.Description = "Expenses";
                    tag.IsExpense = true;
                    itm.Tag = tag;
                    itm.FontBold = false;
                    itm.Folio = "";
                    itm.EffectiveDate = "";
                    itm.DR = formatStringForDayEnd(rowDR);
                    itm.CR = formatStringForDayEnd(rowCR);
                    items.Add(itm);
                    tempCR += rowCR;
                    tempDR += rowDR;
                    rowDR = 0;
                    rowCR = 0;

                    // This scan repeats the deposit section's payment-type and ReconID tests and
                    // adds TransIsDebtor, so deposit-ledger payments need not be debtor
                    // transactions, while guest payments must be.
                    if ((pReportData.Transactions != null) && (pReportData.Transactions.Count > 0))
                    {
                        for (int i = 0; i < pReportData.Transactions.Count; i++)
                        {
                            // Same payment-type and earlier-day-end filter as the deposit rows,
                            // but limited to debtor transactions that don't come from the deposits
                            // ledger.
                            if ((pReportData.Transactions[i].PaymentTypeID > 0) && (pReportData.Transactions[i].ReconID < pReconID) &&
                                TransIsDebtor(pReportData.Transactions[i], false, pReconID))
                            {
                                // This IsFromDepositsLedger test has the opposite outcome to the
                                // deposit-section test, so an earlier payment that the helper
                                // classes as deposit-ledger is counted there and not again here.
                                if (!IsFromDepositsLedger(pReportData.Transactions[i], pReconID))
                                {
                                    if (pReportData.Transactions[i].Amount >= 0)
                                    {
                                        rowCR += pReportData.Transactions[i].Amount;
                                    }
                                    else
                                    {
                                        rowDR += pReportData.Transactions[i].Amount;
                                    }
                                }
                            }
                        }
                    }

                    // Like Deposits Applied, the guest Payments row fills only DR, and any
                    // positive payment sum moves to the adjustments row.
                    itm = new DebtorLedgerRow();
                    itm.RowNumber = 11;
                    itm.Header = "Payments";
                    itm.Description = "Payments";
                    tag = new TagStruct();
                    tag.Description = "Payments";
                    itm.FontBold = false;
                    // Here the main Payments tag gets IsReversal true and its adjustments tag
                    // false. The current day-end Payments rows set these flags the other way
                    // round.
                    tag.IsReversal = true;
                    itm.Tag = tag;
                    itm.Folio = "";
                    itm.EffectiveDate = "";
                    itm.DR = formatStringForDayEnd(rowDR);
                    items.Add(itm);
                    tempDR += rowDR;

                    // The adjustments row is added only for a non-zero CR sum, so RowNumber 12 can
                    // be missing from the list.
                    if (rowCR != 0)
                    {
                        itm = new DebtorLedgerRow();
                        itm.RowNumber = 12;
                        itm.Header = "Payments Adjustments";
                        itm.Description = "Payments Adjustments";
                        tag = new TagStruct();
                        tag.Description = "Payments Adjustments";
                        itm.FontBold = false;
                        tag.IsReversal = false;
                        itm.Tag = tag;
                        itm.Folio = "";
                        itm.EffectiveDate = "";
                        itm.DR = "";
                        itm.CR = formatStringForDayEnd(rowCR);
                        items.Add(itm);
                        tempCR += rowCR;
                    }

                    // Clearing before the refund scan keeps the payment sums out of the Refunds
                    // row. The section totals carry on into the Total at RowNumber 15.
                    rowDR = 0;
                    rowCR = 0;

                    // The refund test needs IsReFund and TransIsDebtor with false. The ReconID
                    // inequality keeps out refunds of this day-end, which the current-day Refunds
                    // row counts.
                    if ((pReportData.Transactions != null) && (pReportData.Transactions.Count > 0))
                    {
                        for (int i = 0; i < pReportData.Transactions.Count; i++)
                        {
                            // Refunds from any day-end other than the current one count here.
                            // Refunds of the current day-end are summed in the last section.
                            if (pReportData.Transactions[i].IsReFund &&
                                (pReportData.Transactions[i].ReconID != pReconID) &&
                                TransIsDebtor(pReportData.Transactions[i], false, pReconID))
                            {
                                // Example: refunds of 60 and -15 give rowCR 60 for the Refunds row
                                // and rowDR -15, which makes the adjustments row appear.
                                if (pReportData.Transactions[i].Amount >= 0)
                                {
                                    rowCR += pReportData.Transactions[i].Amount;
                                }
                                else
                                {
                                    rowDR += pReportData.Transactions[i].Amount;
                                }
                            }
                        }
                    }

                    // The Refunds row fills only CR. The negative refund sum is shown only through
                    // the adjustments row.
                    itm = new DebtorLedgerRow();
                    itm.Header = "Refunds";
                    itm.RowNumber = 13;
                    itm.Description = "Refunds";
                    tag = new TagStruct();
                    tag.Description = "Refunds";
                    tag.IsExpense = true;
                    itm.Tag = tag;
                    itm.FontBold = false;
                    itm.Folio = "";
                    itm.EffectiveDate = "";
                    itm.DR = "";
                    itm.CR = formatStringForDayEnd(rowCR);
                    items.Add(itm);
                    // The CR sum goes into the section total before the negative part is tested,
                    // so the Total CR includes every non-negative refund.
                    tempCR += rowCR;
                    // The adjustments row appears only when some refund amounts were negative.
                    if (rowDR != 0)
                    {
                        itm = new DebtorLedgerRow();
                        itm.RowNumber = 14;
                        itm.Header = "Refunds Adjustments";
                        itm.Description = "Refunds Adjustments";
                        tag = new TagStruct();
                        tag.Description = "Refunds Adjustments";
                        itm.FontBold = false;
                        tag.IsExpense = true;
                        itm.Tag = tag;
                        itm.Folio = "";
                        itm.EffectiveDate = "";
                        itm.DR = "";
                        itm.CR = formatStringForDayEnd(rowDR);
                        items.Add(itm);
                        // The negative refund sum goes into tempDR, so it lowers the section's DR
                        // total even though the row above shows the figure in its CR field.
                        tempDR += rowDR;
                    }

                    // Example: Sales -200/900, Expenses -100/0, Payments -50, no payment
                    // adjustments and Refunds 60 give a Total of DR -350 and CR 960.
                    itm = new DebtorLedgerRow();
                    itm.RowNumber = 15;
                    itm.Header = "Total";
                    itm.Description = "Total";
                    tag = new TagStruct();
                    tag.Description = "Total";
                    itm.FontBold = true;
                    itm.Tag = tag;
                    itm.Folio = "";
                    itm.EffectiveDate = "";
                    itm.DR = formatStringForDayEnd(tempDR);
                    itm.CR = formatStringForDayEnd(tempCR);
                    items.Add(itm);
                    // The guest section totals join the grand sums here, after the deposit totals
                    // already added at RowNumber 6.
                    GrandDR += tempDR;
                    GrandCR += tempCR;
                    // Same reset before the current day-end section, for the same reason: GrandDR
                    // and GrandCR already include these totals.
                    rowDR = 0;
                    rowCR = 0;
                    tempDR = 0;
                    tempCR = 0;

                    // This spacer separates the guest-ledger section from the current day-end
                    // section.
                    itm = new DebtorLedgerRow();
                    itm.RowNumber = 16;
                    itm.FontBold = true;
                    items.Add(itm);

                    // The header row is the first one to carry tag.ReconID. Every row from here to
                    // the end gets the same value.
                    itm = new DebtorLedgerRow();
                    itm.RowNumber = 17;
                    itm.Header = "Transferred to Debtors (AR) from current day end";
                    itm.Description = "Transferred to Debtors (AR) from current day end";
                    tag = new TagStruct();
                    tag.Description = "Transferred to Debtors (AR)";
                    itm.FontBold = true;
                    // The tag ReconID marks this row and every later one as belonging to the
                    // current day-end. DebtorLedgerPrintReportSubItems compares it to pReconID to
                    // pick the TransIsDebtor flag and the ReconID filter. Rows in the deposit and
                    // guest sections therefore leave it at its default.
                    tag.ReconID = pReconID;
                    itm.Tag = tag;
                    items.Add(itm);

                    // The current day-end section repeats the Sales, Expenses, Payments and
                    // Refunds scans, but passes true to TransIsDebtor, which picks the current
                    // day-end's debtor transactions.
                    if ((pReportData.Transactions != null) && (pReportData.Transactions.Count > 0))
                    {
                        for (int i = 0; i < pReportData.Transactions.Count; i++)
                        {
                            // A sales transaction can appear both here and in the guest Sales row
                            // only if TransIsDebtor accepts it for both flag values. The split
                            // between the two rows therefore rests entirely on that helper.
                            if (transIsSales(pReportData.Transactions[i]) &&
                                TransIsDebtor(pReportData.Transactions[i], true, pReconID))
                            {
                                if (pReportData.Transactions[i].Amount >= 0)
                                {
                                    rowCR += pReportData.Transactions[i].Amount;
                                }
                                else
                                {
                                    rowDR += pReportData.Transactions[i].Amount;
                                }
                            }
                        }
                    }

                    // Sales at RowNumber 18 has the same description as the guest Sales row. Only
                    // its tag.ReconID equal to pReconID lets the drill-down pass true to
                    // TransIsDebtor.
                    itm = new DebtorLedgerRow();
                    itm.Header = "Sales";
                    itm.RowNumber = 18;
                    itm.Description = "Sales";
                    itm.FontBold = false;
                    tag = new TagStruct();
                    tag.Description = "Sales";
                    // Any non-positive pReconID would fail the range test above, so a current-day
                    // row always ends up with a positive tag.ReconID, which the drill-down depends
                    // on.
                    tag.ReconID = pReconID;
                    itm.Tag = tag;
                    itm.Folio = "";
                    itm.EffectiveDate = "";
                    itm.DR = formatStringForDayEnd(rowDR);
                    itm.CR = formatStringForDayEnd(rowCR);
                    items.Add(itm);
                    tempCR += rowCR;
                    tempDR += rowDR;
                    rowDR = 0;
                    rowCR = 0;

                    // Example: current-day expenses of 30 and -70 give the Expenses row DR -70 and
                    // CR 30.
                    if ((pReportData.Transactions != null) && (pReportData.Transactions.Count > 0))
                    {
                        for (int i = 0; i < pReportData.Transactions.Count; i++)
                        {
                            // Refunds are excluded for the same reason as in the guest section:
                            // they are summed in their own row.
                            if (isExpenses(pReportData.Transactions[i]) &&
                                TransIsDebtor(pReportData.Transactions[i], true, pReconID) &&  !pReportData.Transactions[i].IsReFund) 
                            {
                                if (pReportData.Transactions[i].Amount >= 0)
                                {
                                    rowCR += pReportData.Transactions[i].Amount;
                                }
                                else
                                {
                                    rowDR += pReportData.Transactions[i].Amount;
                                }
                            }
                        }
                    }

                    // The tag takes both IsExpense and ReconID, so the drill-down re-applies the
                    // expense filter with the true flag for this row.
                    itm = new DebtorLedgerRow();
                    itm.Header = "Expenses";
                    itm.RowNumber = 19;
                    itm.Description = "Expenses";
                    itm.FontBold = false;
                    tag = new TagStruct();
                    tag.Description = "Expenses";
                    tag.IsExpense = true;
                    tag.ReconID = pReconID;
                    itm.Tag = tag;
                    itm.Folio = "";
                    itm.EffectiveDate = "";
                    itm.DR = formatStringForDayEnd(rowDR);
                    itm.CR = formatStringForDayEnd(rowCR);
                    items.Add(itm);
                    // The expense sums go into the current section totals before the payment scan
                    // reuses rowDR and rowCR.
                    tempDR += rowDR;
                    tempCR += rowCR;
                    rowDR = 0;
                    rowCR = 0;

                    // This payment scan has no earlier-day-end test, unlike the guest Payments
                    // scan. Which transactions count depends on TransIsDebtor with true and on
                    // IsReversal.
                    if ((pReportData.Transactions != null) && (pReportData.Transactions.Count > 0))
                    {
                        for (int i = 0; i < pReportData.Transactions.Count; i++)
                        {
                            // Deposit-ledger payments are left out here. The deposit section
                            // counts them only when they belong to an earlier day-end.
                            if (pReportData.Transactions[i].PaymentTypeID > 0 &&
                                !IsFromDepositsLedger(pReportData.Transactions[i], pReconID))
                            {
                                // Current-day payments also take reversals, even when
                                // TransIsDebtor is false. No ReconID test is applied in this loop.
                                if (TransIsDebtor(pReportData.Transactions[i], true, pReconID) || pReportData.Transactions[i].IsReversal)
                                {
                                    if (pReportData.Transactions[i].Amount >= 0)
                                    {
                                        rowCR += pReportData.Transactions[i].Amount;
                                    }
                                    else
                                    {
                                        rowDR += pReportData.Transactions[i].Amount;
                                    }
                                }
                            }
                        }
                    }

                    // The current Payments row fills only DR, like the guest one. Its tag sets
                    // IsReversal false, while the adjustments tag below sets it true.
                    itm = new DebtorLedgerRow();
                    itm.RowNumber = 20;
                    itm.Header = "Payments";
                    itm.Description = "Payments";
                    itm.FontBold = false;
                    tag = new TagStruct();
                    tag.Description = "Payments";
                    tag.ReconID = pReconID;
                    tag.IsReversal = false;
                    itm.Tag = tag;
                    itm.Folio = "";
                    itm.EffectiveDate = "";
                    itm.DR = formatStringForDayEnd(rowDR);
                    items.Add(itm);
                    tempDR += rowDR;

                    // Example: current payments of -400 and a reversal of 25 give the Payments row
                    // DR -400 and an adjustments row with CR 25.
                    if (rowCR != 0)
                    {
                        itm = new DebtorLedgerRow();
                        itm.RowNumber = 21;
                        itm.Header = "Payments Adjustments";
                        itm.Description = "Payments Adjustments";
                        itm.FontBold = false;
                        tag = new TagStruct();
                        tag.Description = "Payments Adjustments";
                        tag.ReconID = pReconID;
                        tag.IsReversal = true;
                        itm.Tag = tag;
                        itm.Folio = "";
                        itm.EffectiveDate = "";
                        itm.DR = "";
                        itm.CR = formatStringForDayEnd(rowCR);
                        items.Add(itm);
                        tempCR += rowCR;
                    }

                    rowDR = 0;
                    rowCR = 0;

                    // Because this scan has no ReconID test, a refund accepted by TransIsDebtor
                    // with true counts here even if it belongs to another day-end. The guest
                    // refund scan excludes only this day-end.
                    if ((pReportData.Transactions != null) && (pReportData.Transactions.Count > 0))
                    {
                        for (int i = 0; i < pReportData.Transactions.Count; i++)
                        {
                            // No ReconID test here; every refund that passes TransIsDebtor with
                            // true counts.
                            if (pReportData.Transactions[i].IsReFund && TransIsDebtor(pReportData.Transactions[i], true, pReconID))
                            {
                                if (pReportData.Transactions[i].Amount >= 0)
                                {
                                    rowCR += pReportData.Transactions[i].Amount;
                                }
                                else
                                {
                                    rowDR += pReportData.Transactions[i].Amount;
                                }
                            }
                        }
                    }

                    // The current Refunds row fills only CR. Its tag sets IsReversal false, and
                    // the adjustments tag sets it true.
                    itm = new DebtorLedgerRow();
                    itm.RowNumber = 22;
                    itm.Header = "Refunds";
                    itm.Description = "Refunds";
                    itm.FontBold = false;
                    tag = new TagStruct();
                    tag.Description = "Refunds";
                    tag.IsExpense = true;
                    tag.IsReversal = false;
                    tag.ReconID = pReconID;
                    itm.Tag = tag;
                    itm.Folio = "";
                    itm.EffectiveDate = "";
                    itm.DR = "";
                    itm.CR = formatStringForDayEnd(rowCR);
                    items.Add(itm);
                    tempCR += rowCR;
                    // Here the adjustments row shows the negative refund sum in its DR field. The
                    // guest Refunds Adjustments row shows the same kind of sum in CR.
                    if (rowDR != 0)
                    {
                        itm = new DebtorLedgerRow();
                        itm.RowNumber = 23;
                        itm.Header = "Refunds Adjustments";
                        itm.Description = "Refunds Adjustments";
                        tag = new TagStruct();
                        tag.Description = "Refunds Adjustments";
                        itm.FontBold = false;
                        tag.IsExpense = true;
                        tag.IsReversal = true;
                        tag.ReconID = pReconID;
                        itm.Tag = tag;
                        itm.Folio = "";
                        itm.EffectiveDate = "";
                        itm.DR = formatStringForDayEnd(rowDR);
                        items.Add(itm);
                        tempDR += rowDR;
                    }

                    // The current section Total uses the same pattern as the other two. Example:
                    // Sales -200/400 and Payments -100 give DR -300 and CR 400.
                    itm = new DebtorLedgerRow();
                    itm.RowNumber = 24;
                    itm.Header = "Total";
                    itm.Description = "Total";
                    tag = new TagStruct();
                    tag.Description = "Total";
                    itm.FontBold = true;
                    tag.ReconID = pReconID;
                    itm.Tag = tag;
                    itm.Folio = "";
                    itm.EffectiveDate = "";
                    itm.DR = formatStringForDayEnd(tempDR);
                    itm.CR = formatStringForDayEnd(tempCR);
                    items.Add(itm);
                    // After this line GrandDR and GrandCR hold the sum of all three section
                    // totals: deposits, guest ledger and current day-end.
                    GrandDR += tempDR;
                    // The opening balance is still not included. It is added only when the closing
                    // balance is computed.
                    GrandCR += tempCR;

                    // This spacer separates the last section total from the Grand Total row.
                    itm = new DebtorLedgerRow();
                    itm.RowNumber = 25;
                    itm.FontBold = true;
                    items.Add(itm);

                    // Example: deposit totals -300/40, guest totals -350/960 and current totals
                    // -300/400 give a Grand Total of DR -950 and CR 1400.
                    itm = new DebtorLedgerRow();
                    itm.RowNumber = 26;
                    itm.Header = "Grand Total";
                    itm.Description = "Grand Total";
                    itm.FontBold = true;
                    tag = new TagStruct();
                    tag.Description = "Grand Total";
                    tag.ReconID = pReconID;
                    itm.Folio = "";
                    itm.EffectiveDate = "";
                    // Both grand sums are shown unnetted. Netting happens only in the Movement
                    // row.
                    itm.DR = formatStringForDayEnd(GrandDR);
                    itm.CR = formatStringForDayEnd(GrandCR);
                    items.Add(itm);

                    itm = new DebtorLedgerRow();
                    itm.RowNumber = 27;
                    itm.FontBold = true;
                    items.Add(itm);

                    // Movement is GrandDR plus GrandCR. Since GrandDR is zero or below and GrandCR
                    // is zero or above, the result is the signed net change for the day-end.
                    itm = new DebtorLedgerRow();
                    itm.RowNumber = 28;
                    itm.Header = "Movement";
                    itm.Description = "Movement";
                    itm.FontBold = true;
                    tag = new TagStruct();
                    tag.Description = "Movement";
                    tag.ReconID = pReconID;
                    itm.Folio = "";
                    itm.EffectiveDate = "";
                    // DR sums hold negative amounts and CR sums positive ones, so adding them
                    // gives the signed net movement. Example: GrandDR -300 and GrandCR 500 give
                    // 200, shown in the CR column. A net of -150 would go to DR.
                    if (GrandDR + GrandCR >= 0)
                    {
                        // A net movement of exactly zero takes the CR branch, so a zero movement
                        // is shown in CR with DR left empty.
                        itm.DR = "";
                        itm.CR = formatStringForDayEnd((GrandDR + GrandCR));
                    }
                    else
                    {
                        itm.DR = formatStringForDayEnd((GrandDR + GrandCR));
                        itm.CR = "";
                    }
                    items.Add(itm);

                    itm = new DebtorLedgerRow();
                    itm.RowNumber = 29;
                    itm.FontBold = true;
                    items.Add(itm);

                    // The closing row is the last one added whenever the report is built.
                    itm = new DebtorLedgerRow();
                    itm.RowNumber = 30;
                    itm.Header = "Closing Balance";
                    itm.Description = "Closing Balance";
                    itm.FontBold = true;
                    tag = new TagStruct();
                    tag.Description = "Closing Balance";
                    tag.ReconID = pReconID;
                    itm.Folio = "";
                    itm.EffectiveDate = "";
                    // The closing balance is the opening balance plus the signed movement, placed
                    // by sign like the opening row. Example: an opening of -1000 and a movement of
                    // 200 give -800, shown as DR.
                    if (pReportData.DebtorLedgerOpening + GrandDR + GrandCR >= 0)
                    {
                        // Example: an opening of -1000 with GrandDR -950 and GrandCR 1400 gives
                        // -550, shown in DR. An opening of 500 with the same sums gives 950, shown
                        // in CR.
                        itm.DR = "";
                        itm.CR = formatStringForDayEnd(pReportData.DebtorLedgerOpening + GrandDR + GrandCR);
                    }
                    else
                    {
                        itm.DR = formatStringForDayEnd(pReportData.DebtorLedgerOpening + GrandDR + GrandCR);
                        itm.CR = "";
                    }
                    items.Add(itm);
                }
                else
                {
                    // When MinReconID > 0, this message wins even if pReconID is -1. If neither
                    // test matches (MinReconID of zero or less and pReconID below it), the method
                    // falls through and returns no rows with an empty error message.
                    if (pReportData.MinReconID > 0 )
                    {
                        // This error return still passes the labels and the empty items list, so a
                        // caller can show the header beside the message.
                        return new DebtorLedgerModel { Labels = labels, Rows = items, ErrorMessage =  "No information for this day-end. opening balances start on day-end number" + pReportData.MinReconID.ToString() };
                    }
                    if (pReconID == -1)
                    {
                        // This branch is reached only when MinReconID is zero or less, because a
                        // positive MinReconID has already returned above.
                        return new DebtorLedgerModel { Labels = labels, Rows = items, ErrorMessage = "No opening balance is set" };
                    }
                }
                // This success model is also reached from the else branch when neither error test
                // matched. In that case Rows is empty and ErrorMessage is string.Empty.
                DebtorLedgerModel list1 = new DebtorLedgerModel { Labels = labels, Rows = items, ErrorMessage = string.Empty };
                return list1;
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

      
        /// <summary>
        /// Lists the transactions behind one report row. The row is identified by its tag
        /// description and tag ReconID. Returns an empty list when nothing matches.
        /// </summary>
        public static List<DebtorLedgerRow> DebtorLedgerPrintReportSubItems(DebtorLedgerRow pItem, int pReconID)
        {
            // The child rows collected here are returned as a plain list with no header or total
            // rows, and in the order the matching transactions appear in the reloaded data.
            List<DebtorLedgerRow> items = new List<DebtorLedgerRow>();
            DebtorLedgerRow itm;
            // pTag holds the parent row's tag. Its Description picks the filter, and its ReconID
            // tells current day-end rows (equal to pReconID) from deposit and guest rows (zero or
            // less).
            TagStruct pTag = pItem.Tag;
            // Report data is loaded again for pReconID on every call instead of being taken from
            // the parent report.
            AccountingReconStruct ReportData = GarletorMonthEnds.GetDebtorLedgerReportData(pReconID);
            TagStruct tag = pItem.Tag;
            if (tag.Description == pTag.Description)
            {
                if ((pTag.ReconID > 0) && (tag.ReconID > 0) ||
                   ((pTag.ReconID <= 0) && (tag.ReconID <= 0)))
                {
                    // If the reloaded data has no transactions, no rows are built and an empty
                    // list is returned.
                    if ((ReportData.Transactions != null) && (ReportData.Transactions.Count > 0))
                    {
                        // Some filters differ from the report's: Payments has no TransIsDebtor
                        // test, Payments Adjustments needs only IsReversal and a payment type, and
                        // both deposit rows split on IsReversal and need an EffectiveDate on or
                        // before the recon date. Refunds and its adjustments also split on
                        // IsReversal instead of on sign.
                        for (int i = 0; i < ReportData.Transactions.Count; i++)
                        {
                            // Matching is by exact tag description, so these strings must stay in
                            // step with the Description values set in DebtorprintReport. Sales,
                            // Expenses and Refunds choose the TransIsDebtor flag by testing
                            // whether the tag ReconID equals pReconID. This reproduces the flag
                            // each report section used.
                            if (((pTag.Description == "Sales") &&
                                  transIsSales(ReportData.Transactions[i]) &&  
                                  TransIsDebtor(ReportData.Transactions[i], (pTag.ReconID == pReconID), pReconID)
                                  ) ||
                                ((pTag.Description == "Expenses") &&
                                 !ReportData.Transactions[i].IsReFund && 
                                 isExpenses(ReportData.Transactions[i]) && TransIsDebtor(ReportData.Transactions[i], (pTag.ReconID == pReconID), pReconID)
                                )
                                ||
                                ((pTag.Description == "Payments") && !IsFromDepositsLedger(ReportData.Transactions[i], pReconID) && (ReportData.Transactions[i].PaymentTypeID > 0)) ||
                                ((pTag.Description == "Payments Adjustments") && (ReportData.Transactions[i].IsReversal && (ReportData.Transactions[i].PaymentTypeID > 0)))
                                ||
                                ((pTag.Description == "Deposits Applied") && 
                                 !ReportData.Transactions[i].IsReversal && 
                                 IsFromDepositsLedger(ReportData.Transactions[i], pReconID) &&
                                 ReportData.Transactions[i].EffectiveDate <= ReportData.ReconDate)
                                ||
                                  ((pTag.Description == "Deposits Applied Adjustments") &&
                                   ReportData.Transactions[i].IsReversal &&
                                   IsFromDepositsLedger(ReportData.Transactions[i], pReconID) &&
                                  ReportData.Transactions[i].EffectiveDate <= ReportData.ReconDate)
                                ||

                                ((pTag.Description == "Refunds") && 
                                 ReportData.Transactions[i].IsReFund && 
                                 TransIsDebtor(ReportData.Transactions[i], (pTag.ReconID == pReconID), pReconID) && !ReportData.Transactions[i].IsReversal) ||
                                 ((pTag.Description == "Refunds Adjustments") &&
                                  ReportData.Transactions[i].IsReFund && 
                                  TransIsDebtor(ReportData.Transactions[i], (pTag.ReconID == pReconID), pReconID) && ReportData.Transactions[i].IsReversal)
                                )
                            {
                                // PaymentTypeID is checked first, so a transaction with both a
                                // payment type and an expense type is listed as a payment. The
                                // three branches build the same row and differ only in TransTypeID
                                // and in the ReconID filter.
                                if (ReportData.Transactions[i].PaymentTypeID > 0)
                                {
                                    // Only payment-type transactions get a ReconID filter. For
                                    // deposit and guest rows (tag ReconID <= 0) they must come
                                    // from an earlier day-end. For current rows they must belong
                                    // to this day-end or be reversals. Expense and charge
                                    // transactions below are listed without any ReconID test.
                                    if (((pTag.ReconID <= 0) && (ReportData.Transactions[i].ReconID < pReconID)) || ((pTag.ReconID == pReconID) && ((ReportData.Transactions[i].ReconID == pReconID) || ReportData.Transactions[i].IsReversal)))
                                    {
                                        // Payment-type children are built only after the ReconID
                                        // filter, so a transaction that matches its description
                                        // test but fails this filter adds no row.
                                        itm = new DebtorLedgerRow();
                                        // The two leading spaces indent the child text under its
                                        // parent row in the display.
                                        itm.Header = "  " + ReportData.Transactions[i].Description;
                                        itm.Description = "  " + ReportData.Transactions[i].Description;
                                        TagStruct t;
                                        t = new TagStruct();
                                        // Child tags read "<parent description> -
                                        // <TransactionID>", for example "Sales - 1234", and copy
                                        // the parent's ReconID.
                                        t.Description = pTag.Description + " - " + ReportData.Transactions[i].TransactionID.ToString();
                                        // The child tag takes the transaction's ReservationID and
                                        // AccountID, which the parent summary tags don't set.
                                        t.ReservationID = ReportData.Transactions[i].ReservationID;
                                        t.AccountID = ReportData.Transactions[i].AccountID;
                                        // Copying the parent's ReconID keeps the child in the same
                                        // section, so a child tag compares the same way as its
                                        // parent when a tag's ReconID is tested.
                                        t.ReconID = pTag.ReconID;
                                        itm.Tag = t;
                                        // Folio is left empty when the transaction has no
                                        // reservation (ReservationID of zero or less).
                                        itm.Folio = (ReportData.Transactions[i].ReservationID > 0) ? ReportData.Transactions[i].ReservationID.ToString() : string.Empty;
                                        // Child rows carry the transaction's own effective date,
                                        // while summary rows leave the field empty.
                                        itm.EffectiveDate = ReportData.Transactions[i].EffectiveDate.ToShortDateString();
                                        // Here only strictly positive amounts go to CR. A zero
                                        // amount is shown in the DR column, unlike the section
                                        // sums, where zero counts as CR.
                                        if (ReportData.Transactions[i].Amount > 0)
                                        {
                                            // Example: an amount of 75 gives CR 75. Amounts of -75
                                            // or 0 take the other branch and fill DR.
                                            itm.DR = "";
                                            itm.CR = formatStringForDayEnd(ReportData.Transactions[i].Amount);
                                        }
                                        else
                                        {
                                            itm.DR = formatStringForDayEnd(ReportData.Transactions[i].Amount);
                                            itm.CR = "";
                                        }
                                        // TransTypeID lets a consumer tell payment children from
                                        // expense and charge children, which this method builds in
                                        // the same way.
                                        itm.TransTypeID = tranType.payments;
                                        items.Add(itm);
                                    }
                                }
                                else if (ReportData.Transactions[i].ExpenseTypeID > 0)
                                {
                                    // This branch is reached only when PaymentTypeID is zero or
                                    // less and ExpenseTypeID is positive.
                                    itm = new DebtorLedgerRow();
                                    itm.Header = "  " + ReportData.Transactions[i].Description;
                                    itm.Description = "  " + ReportData.Transactions[i].Description;
                                    TagStruct t;
                                    t = new TagStruct();
                                    t.Description = pTag.Description + " - " + ReportData.Transactions[i].TransactionID.ToString();
                                    t.ReservationID = ReportData.Transactions[i].ReservationID;
                                    t.AccountID = ReportData.Transactions[i].AccountID;
                                    t.ReconID = pTag.ReconID;
                                    itm.Tag = t;
                                    itm.Folio = (ReportData.Transactions[i].ReservationID > 0) ? ReportData.Transactions[i].ReservationID.ToString() : string.Empty;
                                    itm.EffectiveDate = ReportData.Transactions[i].EffectiveDate.ToShortDateString();
                                    if (ReportData.Transactions[i].Amount > 0)
                                    {
                                        itm.DR = "";
                                        itm.CR = formatStringForDayEnd(ReportData.Transactions[i].Amount);
                                    }
                                    else
                                    {
                                        itm.DR = formatStringForDayEnd(ReportData.Transactions[i].Amount);
                                        itm.CR = "";
                                    }
                                    // Expense-typed children are tagged as expenses even when the
                                    // parent row is Sales or Refunds, because the type comes from
                                    // the transaction's IDs and not from the parent description.
                                    itm.TransTypeID = tranType.expenses;
                                    items.Add(itm);
                                }
                                else
                                {
                                    // This branch takes every matching transaction with neither a
                                    // positive payment type nor a positive expense type, for
                                    // example a sale under the Sales row.
                                    itm = new DebtorLedgerRow();
                                    itm.Header = "  " + ReportData.Transactions[i].Description;
                                    itm.Description = "  " + ReportData.Transactions[i].Description;
                                    TagStruct t;
                                    t = new TagStruct();
                                    t.Description = pTag.Description + " - " + ReportData.Transactions[i].TransactionID.ToString();
                                    t.ReservationID = ReportData.Transactions[i].ReservationID;
                                    t.AccountID = ReportData.Transactions[i].AccountID;
                                    t.ReconID = pTag.ReconID; ;
                                    itm.Tag = t;
                                    itm.Folio = (ReportData.Transactions[i].ReservationID > 0) ? ReportData.Transactions[i].ReservationID.ToString() : string.Empty;
                                    itm.EffectiveDate = ReportData.Transactions[i].EffectiveDate.ToShortDateString();
                                    if (ReportData.Transactions[i].Amount > 0)
                                    {
                                        itm.DR = "";
                                        itm.CR = formatStringForDayEnd(ReportData.Transactions[i].Amount);
                                    }
                                    else
                                    {
                                        itm.DR = formatStringForDayEnd(ReportData.Transactions[i].Amount);
                                        itm.CR = "";
                                    }
                                    // Everything that is neither a payment nor an expense is
                                    // marked as a charge.
                                    itm.TransTypeID = tranType.charges;
                                    items.Add(itm);
                                }
                            }
                        }
                    }
                }
            }
            // The list is empty when no transaction matched or the reloaded data had none. Callers
            // get an empty list rather than null.
            return items;
        }
    }
}
