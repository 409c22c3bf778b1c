/*
 * Turns reservation, transaction and debtor data into HTML fragments and splices them into
 * document template text. DoBookmarks fills the transaction, message and two PDF table
 * placeholders and the PayAccount and PayDeposit words, while DoStatementBookmarks fills only
 * [Transactions], using a debtor ledger, plus the same two link words. The table renderers build
 * every cell through getTableData and pass free text through htmlText, and the mayShow helpers
 * turn per-document-type venue switches into yes or no answers. Every renderer reads the venue
 * captured by the constructor, and each PDF renderer sets mResCurrencyInfo and mShowLocalRates at
 * its start, which the rest of that same render then reads. Payment links and the pre-check-in
 * link read the cached active venue again at call time instead.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlTypes;
using SBase;
using Enums = BelraBex.Enums;
using System.Linq;
using System.Net;

namespace BelraBex {
    /// <summary>
    /// Builds the HTML fragments that replace placeholders in document templates. The venue is
    /// captured once in the constructor, so one instance renders against the venue that was active
    /// when it was created, even if the cached active venue changes later.
    /// </summary>
    public class BookmarkClass {
        /// <summary>
        /// Used by nearly every renderer for currency symbol, flags and messages. It is assigned
        /// only in the constructor.
        /// </summary>
        SdlVenueInfo mActiveVenue;
        /// <summary>
        /// Filled only when the active venue has foreign currency switched on, and only by the two
        /// PDF renderers. getExchangeVlaue reads it, so those renderers must load it before any
        /// converted amount is formatted.
        /// </summary>
        Structs.ResExchangeCurrencyInfo mResCurrencyInfo;
        /// <summary>
        /// Set by each PDF renderer on every call. It decides whether the local price columns
        /// appear or are swapped for a single blank cell.
        /// </summary>
        bool mShowLocalRates = true;

        /// <summary>
        /// Reloads every venue into the shared cache on each construction before reading the active
        /// venue. The load must come first so the active venue is taken from the fresh list.
        /// </summary>
        public BookmarkClass() {
            // Any exception from the venue load escapes the constructor, so no instance is created
            // and the cache keeps whatever it held before the failed load.
            SdlCache.Venues = SdlVenues.LoadAll();
            // The renderers and getReference read this field, but the payment and pre-check-in
            // URLs read SdlCache.ActiveVenue again when they are built. The venue id inside a
            // link's reference text and the one in its venueid parameter therefore come from two
            // separate reads.
            mActiveVenue = SdlCache.ActiveVenue;
        }

        /// <summary>
        /// Converts a local amount with the reservation's rate and symbol. mResCurrencyInfo must
        /// already be loaded by the calling renderer.
        /// </summary>
        string getExchangeVlaue(decimal pValue) {
            // Every caller in this class sits inside an ActivateForeignCurrency check, the same
            // flag under which the PDF renderers load mResCurrencyInfo. The rate used here
            // therefore belongs to the reservation of the render that is running, as long as that
            // renderer loaded it first.
            return getExchangeMoneyString(pValue, mResCurrencyInfo.CurrencyRate, mResCurrencyInfo.CurrencySymbol);
        }
        /// <summary>
        /// Multiplies by the rate and formats with en-US grouping and two decimals. For example
        /// 1500 at rate 0.055 gives "82.50". The symbol argument never reaches the output, so the
        /// returned text carries no currency sign.
        /// </summary>
        static string getExchangeMoneyString(decimal pValue, decimal pRate, string pAltCurrSymbol) {
            if (string.IsNullOrEmpty(pAltCurrSymbol)) {
                if (SdhCurrencies.GetVenueAltCurrency()?.Symbol == null) {
                    var s = SdlCache.ActiveVenue.CurrencySymbol;
                }
            }
            // A zero value or a rate of zero or below skips the multiplication, so the amount
            // comes back unconverted, in local units.
            if (pValue != 0 && pRate > 0) {
                // For example 2000 at rate 0.5 becomes 1000, which the format below prints as
                // 1,000.00. A negative amount such as -500 at the same rate gives -250.00, so the
                // sign of payments carries through the conversion.
                pValue = pValue * pRate;
            }
            // A fixed culture keeps the comma as thousands separator and the dot as decimal point
            // whatever the server locale is.
            return pValue.ToString("N", new System.Globalization.CultureInfo("en-US"));
        }

        /// <summary>
        /// Replaces the transaction and message placeholders, then the payment link words. The
        /// plain placeholders PayAccount and PayDeposit carry no brackets, so any matching text in
        /// the template is replaced too.
        /// </summary>
        public string DoBookmarks(string pText, Enums.HTMLDocType pHTMLDocType, SdhReservation pRes, List<SdhTransaction.sTransDispInfo> pTrans, int pAccID, int pCntID, int pInvoiceID) {
            // The bracketed [Transactions] placeholder is replaced first. [TransactionsPDF] and
            // [TransactionsPDF2] contain other text, not that string, so this order cannot damage
            // them.
            pText = pText.Replace("[Transactions]", getTransactions(pHTMLDocType, pTrans));
            // getMessages runs before Replace looks for [Messages], so its work, including
            // constructing the invoice when pInvoiceID is positive, happens even when the template
            // has no such placeholder.
            pText = pText.Replace("[Messages]", getMessages(pHTMLDocType, pRes, pInvoiceID));
            // Both PDF renderers iterate pTrans without a null check, so pTrans must not be null
            // here. They also need pRes for the currency lookup.
            pText = pText.Replace("[TransactionsPDF]", getTransactionsPDF(pHTMLDocType, pTrans, pRes));
            // Both PDF renderers are always invoked, because each argument is built before Replace
            // searches for its placeholder. Any exception they throw is outside the try block
            // below, so it reaches the caller and no text is returned. The second call recomputes
            // mShowLocalRates and, with foreign currency on, fetches mResCurrencyInfo again for
            // the same reservation.
            pText = pText.Replace("[TransactionsPDF2]", getTransactionsPDF2(pHTMLDocType, pTrans, pRes));

            // If any part of link building throws, the error is logged and both link placeholders
            // are blanked. The document is still produced, just without payment links.
            try {
                // If an account is given, the contact id is sent as -1, so the receiving page gets
                // either an account or a contact, never both. The description includes a
                // timestamp, so each render makes a new reference.
                string tempUrl = SdlCache.GetBankingGETUrl() + "?description=" + getReference("Payment", pRes.ReservationID) + "&resid=" + pRes.ReservationID.ToString() + "&accid=" + pAccID.ToString() + "&cntid=" + (pAccID > 0 ? -1 : pCntID).ToString() + "&download=false&venueid=" + SdlCache.ActiveVenue.VenueID.ToString();
                // Only spaces are escaped. Other characters in the reference go into the query
                // string as they are.
                tempUrl = tempUrl.ToString().Replace(" ", "%20");
                // Every occurrence of the bare word PayAccount becomes a span holding an anchor
                // whose href is wrapped in single quotes. The query carries description, resid,
                // accid, cntid, download=false and venueid in that order, and the visible link
                // text is always Here.
                pText = pText.Replace("PayAccount", "<span>Click <a href='" + tempUrl + "'><u>Here</u></a></span>");

                // A deposit of zero or less removes the deposit link rather than offering to pay
                // nothing.
                if (pRes.DepositAmount <= 0) {
                    pText = pText.Replace("PayDeposit", "");
                } else {
                    // The deposit link is billed to the reservation's agent. If there is no agent,
                    // it falls back to the reservation contact, unlike the account link above,
                    // which uses the method's parameters.
                    tempUrl = SdlCache.GetBankingGETUrl() + "?description=" + getReference("Deposit", pRes.ReservationID) + "&resid=" + pRes.ReservationID.ToString() + "&accid=" + pRes.AgentID.ToString() + "&cntid=" + (pRes.AgentID > 0 ? -1 : pRes.ContactID).ToString() + "&download=false&venueid=" + SdlCache.ActiveVenue.VenueID.ToString();
                    // The same space escaping as for the account link. For example a reference
                    // such as Deposit - Folio 812 - 3142305 reaches the query as
                    // Deposit%20-%20Folio%20812%20-%203142305.
                    tempUrl = tempUrl.ToString().Replace(" ", "%20");
                    // The amount is added with two fixed decimals and no grouping, for example
                    // 1250.5 becomes "1250.50".
                    pText = pText.Replace("PayDeposit", "<span>Click <a href='" + tempUrl + "&amount=" + pRes.DepositAmount.ToString("0.00") + "'><u>Here</u></a></span>");
                }
            } catch (Exception E) {
                // The exception is written under the DBError log type whatever actually threw
                // inside the link building, including a failure in GetBankingGETUrl or in reading
                // the reservation's fields.
                Utils.WriteLog(E, Utils.LogType.DBError);
                // If the exception came after PayAccount was already replaced, for example while
                // building the deposit URL, this Replace finds nothing and the account link stays
                // in the text; only the deposit word is then blanked.
                pText = pText.Replace("PayAccount", "");
                pText = pText.Replace("PayDeposit", "");
            }
            // The link words are replaced after the tables and messages were inserted, so
            // PayAccount or PayDeposit appearing inside a venue message or a transaction
            // description is turned into a link as well.
            return pText;
        }

        /// <summary>
        /// Builds the pre-check-in link for the current environment. The placeholder is left in
        /// place when no active super user exists, because the link needs one login name.
        /// </summary>
        string getCheckInUrl(string pText, SdhReservation pRes, int pContactID) {
            // The environment is read on every call, so the base address follows the current
            // setting, not a value fixed when the instance was created.
            Enums.Environment myEnvironment = SdlVenueInfo.GetEnvironment();
            String myServiceUrl = "https://localhost:50868/self-service";

            // Every environment, including unknown values through default, resolves to a concrete
            // base address, so myServiceUrl is never left at its initial value by accident.
            switch (myEnvironment) {
                case Enums.Environment.Local:
                    myServiceUrl = "https://localhost:50868/self-service";
                    break;
                case Enums.Environment.Demo:
                    myServiceUrl = "https://internal.example/WebAppsDemo/self-service";
                    break;
                case Enums.Environment.Debug:
                    myServiceUrl = "https://internal.example/WebAppsDebug/self-service";
                    break;
                case Enums.Environment.Live:
                    myServiceUrl = "https://services.example/WebApps/self-service";
                    break;
                case Enums.Environment.Beta:
                    myServiceUrl = "https://internal.example/WebAppsBeta/self-service";
                    break;
                // Any environment value not listed above gets the same base address as Live.
                default:
                    myServiceUrl = "https://services.example/WebApps/self-service";
                    break;
            }

            // Only active super users count. The first one in load order is put in the link.
            var S = SdlUsers.LoadAllSuperUsers().Where(U => U.IsActive).ToList();

            // With no active super user, pText comes back unchanged and still contains PreCheckIn.
            if (S != null && S.Count > 0) {
                // The venue id comes from SdlCache.ActiveVenue at call time, not from mActiveVenue
                // captured in the constructor, so the two can differ if the active venue changed
                // in between.
                string venueID = "venueID=" + SdlCache.ActiveVenue.VenueID.ToString();

                // Each query part is built as name=value and the parts are joined with ampersands
                // below. Values go in exactly as ToString gives them, with no escaping of any
                // character.
                string username = "username=" + S[0].LoginName.ToString();

                string resID = "resID=" + pRes.ReservationID.ToString();

                // pContactID is passed through unchecked, so a zero or negative id still appears
                // in the link.
                string contactID = "contactID=" + pContactID.ToString();

                // The flag is always 1 here, so every link this method builds is a pre-check-in
                // link.
                string isPreCheckIn = "isPreCheckIn=" + "1";

                // The five parts follow a single question mark in a fixed order: venue, user name,
                // reservation, contact, flag. The visible link text is Pre-Check-In Now,
                // underlined.
                string strCheckIn = "<span>Click <a href='" + myServiceUrl + "?" + venueID + "&" + username + "&" + resID + "&" + contactID + "&" + isPreCheckIn + "'>" + "<u>Pre-Check-In Now</u></a></span>";

                // Replace swaps every occurrence of the bare word, including any occurrence inside
                // a longer word in the template.
                pText = pText.Replace("PreCheckIn", strCheckIn);
            }

            return pText;
        }

        /// <summary>
        /// Statement version of DoBookmarks. The ledger comes from pDebtor, and the links are built
        /// the same way except for a few differences noted below. pBalance and pUnAllocated are
        /// passed by value, so the totals worked out inside are not returned to the caller.
        /// </summary>
        public string DoStatementBookmarks(string pText, Enums.HTMLDocType pHTMLDocType, SdhReservation pRes, List<SdhTransaction.sTransDispInfo> pTrans, decimal pBalance, decimal pUnAllocated, SdhDebtor pDebtor, DateTime pStartDate, DateTime pEndDate, SdhHTMLDoc.StatementType pStatementType) {
            // The pBalance and pUnAllocated values passed in are zeroed inside the ledger renderer
            // before use, so whatever the caller passes makes no difference to the rendered table.
            pText = pText.Replace("[Transactions]", getStatementTransactions(pHTMLDocType, pTrans, pBalance, pUnAllocated, pDebtor, pStartDate, pEndDate, pStatementType));

            // Only link building is guarded here. An exception from the ledger renderer above has
            // already left the method before this point.
            try {
                // Unlike DoBookmarks, the account link here takes its account from the debtor.
                // A debtor with an account sends cntid -1; otherwise the reservation contact is
                // used.
                string tempUrl = SdlCache.GetBankingGETUrl() + "?description=" + getReference("Payment", pRes.ReservationID) + "&resid=" + pRes.ReservationID.ToString() + "&accid=" + pDebtor.AccountID.ToString() + "&cntid=" + (pDebtor.AccountID > 0 ? -1 : pRes.ContactID).ToString() + "&download=false&venueid=" + SdlCache.ActiveVenue.VenueID.ToString();
                tempUrl = tempUrl.ToString().Replace(" ", "%20");
                // A null pDebtor makes the account URL line throw, so the catch below blanks both
                // link words, while the ledger, which is only a header for a null debtor, has
                // already been inserted.
                pText = pText.Replace("PayAccount", "<span>Click <a href='" + tempUrl + "'><u>Here</u></a></span>");

                // A missing deposit removes the deposit link. The deposit link here carries the
                // amount, as the one in DoBookmarks does.
                if (pRes.DepositAmount <= 0) {
                    pText = pText.Replace("PayDeposit", "");
                } else {
                    // The deposit link ignores the debtor and bills the reservation's agent, or
                    // its contact when there is no agent, exactly as DoBookmarks does.
                    tempUrl = SdlCache.GetBankingGETUrl() + "?description=" + getReference("Deposit", pRes.ReservationID) + "&resid=" + pRes.ReservationID.ToString() + "&accid=" + pRes.AgentID.ToString() + "&cntid=" + (pRes.AgentID > 0 ? -1 : pRes.ContactID).ToString() + "&download=false&venueid=" + SdlCache.ActiveVenue.VenueID.ToString();
                    tempUrl = tempUrl.ToString().Replace(" ", "%20");
                    pText = pText.Replace("PayDeposit", "<span>Click <a href='" + tempUrl + "&amount=" + pRes.DepositAmount.ToString("0.00") + "'><u>Here</u></a></span>");
                }
            } catch (Exception E) {
                Utils.WriteLog(E, Utils.LogType.DBError);
                // As in DoBookmarks, blanking both words after a partial success leaves any link
                // already inserted in place; only words still present are removed.
                pText = pText.Replace("PayAccount", "");
                pText = pText.Replace("PayDeposit", "");
            }
            // Unlike DoBookmarks, the [Messages], [TransactionsPDF] and [TransactionsPDF2]
            // placeholders are left in the text untouched, as is any PreCheckIn word.
            return pText;
        }

        /// <summary>
        /// Renders the statement ledger. Sections come in this order: invoices with their allocated
        /// payments, unallocated payments, uninvoiced expenses, and then, for all statement types
        /// except Current, invoices with allocations and paid commissions. A running balance is
        /// kept across invoices, payments and expenses.
        /// </summary>
        string getStatementTransactions(Enums.HTMLDocType pHTMLDocType, List<SdhTransaction.sTransDispInfo> pTrans, decimal pBalance, decimal pUnAllocated, SdhDebtor pDebtor, DateTime pStartDate, DateTime pEndDate, SdhHTMLDoc.StatementType pStatementType) {
            // The same table styling is shared by every renderer in this class.
            string colourMain = "#eeeeee";
            string colourHeader = "##000000";

            // table-layout fixed makes the renderer size columns from the header widths below
            // rather than from cell contents, so long descriptions wrap instead of widening their
            // column.
            string result = "<table border=\"0\" cellpadding=\"3\" cellspacing=\"1\" style=\"table-layout: fixed; background-color:" + colourMain + "; width:100%\">";

            result += "<tbody>";
            result += "<tr style=\"border-bottom: 2px\">";
            // The five header widths add up to exactly 100 percent: 20 + 14 + 34 + 16 + 16.
            result = result + "<th style=\"background-color:" + colourHeader + "; font-family: Arial, Helvetica, sans-serif; text-align:left; vertical-align:middle; width:20%\"><span style=\"color:" + colourHeader + "\">Date</span></th>";
            result = result + "<th style=\"background-color:" + colourHeader + "; font-family: Arial, Helvetica, sans-serif; text-align:left; vertical-align:middle; width:14%\"><span style=\"color:" + colourHeader + "\">Invoice #</span></th>";
            result = result + "<th style=\"background-color:" + colourHeader + "; font-family: Arial, Helvetica, sans-serif; text-align:left; vertical-align:middle; width:34%\"><span style=\"color:" + colourHeader + "\">Description</span></th>";
            result = result + "<th style=\"background-color:" + colourHeader + "; font-family: Arial, Helvetica, sans-serif; text-align:right; vertical-align:middle; width:16%\"><span style=\"color:" + colourHeader + "\">Amount</span></th>";
            result = result + "<th style=\"background-color:" + colourHeader + "; font-family: Arial, Helvetica, sans-serif; text-align:right; vertical-align:middle; width:16%\"><span style=\"color:" + colourHeader + "\">Balance</span></th>";
            result += "</tr>";

            // The incoming totals are discarded and rebuilt from zero. Because they are value
            // parameters, the results stay local to this method.
            pBalance = 0;
            pUnAllocated = 0;
            // allocAmnt is scratch space shared by every section below, and each section resets it
            // to zero before summing its allocations.
            decimal allocAmnt = 0;

            // With no debtor, only the header row is produced, and the closing tbody and table
            // tags are not added.
            if (pDebtor != null) {
                // useComma is first assigned after the invoice loop and before anything reads it,
                // so it needs no starting value here.
                bool useComma;
                // Filled by the allocation section for each invoice listed there. Nothing in this
                // method reads it afterwards.
                List<int> usedInvoiceIDs = new List<int>();

                // Running balance shown in the last column. It carries through the invoice,
                // payment and expense sections in that order.
                decimal aBalance = 0;

                // A null invoice list skips the whole invoice section and also stops the spacer
                // row that would otherwise sit before the payments.
                if (pDebtor.DebtorInvoices != null) {
                    for (int i = 0; i < pDebtor.DebtorInvoices.Count; i++) {
                        Structs.DebtorInvoice S = pDebtor.DebtorInvoices[i];

                        // For an account-level statement (account set, no reservation), Current
                        // statements skip invoices whose balance rounds to zero at two decimals.
                        if (pDebtor.AccountID > 0 && pDebtor.ReservationID <= 0 && mayNotShow(S.balance, pStatementType)) {
                            // A hidden zero-balance invoice also stays out of pBalance, since that
                            // total is added later in the same iteration, which this continue
                            // skips.
                            continue;
                        }

                        // Only invoices with a positive id and a date inside the statement window
                        // are listed. Date filtering applies to every statement type through
                        // mayNotShow.
                        if (!mayNotShow(S.mDate, pStartDate, pEndDate, pStatementType) && S.mInvoiceID > 0) {
                            decimal paymentAmnt = 0;

                            // Adds up every allocation against this invoice, so the amount can be
                            // shown net on account statements.
                            if (pDebtor.PaymentAllocations != null) {
                                // An invoice with no allocations keeps paymentAmnt at zero, so its
                                // displayed amount is simply its total.
                                foreach (Structs.DebtorTrans PA in pDebtor.PaymentAllocations) {
                                    if (PA.mInvoiceID == S.mInvoiceID) {
                                        paymentAmnt += PA.mAmount;
                                    }
                                }
                            }

                            decimal amount = S.mTotal;
                            // On account-level statements the invoice is shown net of allocations,
                            // for example a 1000 total with -400 allocated shows 600. On other
                            // statements the full total is shown, and the allocations follow as
                            // separate rows.
                            if (pDebtor.AccountID > 0 && pDebtor.ReservationID <= 0) {
                                amount = amount + paymentAmnt;
                            }

                            // The running balance takes the invoice amount as shown, net or gross.
                            aBalance += amount;

                            // The invoice label row holds a single cell, so the label occupies
                            // only the Date column of the five-column table.
                            result += "<tr>";
                            result += getTableData("Invoice " + S.mInvoiceID.ToString(), true, "left", 1);
                            result += "</tr>";
                            result += "<tr>";
                            // A date equal to SqlDateTime.MinValue prints as an empty cell. Any
                            // other date prints as a two-digit day, the full month name and a
                            // two-digit year, in the current culture.
                            result += getTableData(S.mDate != SqlDateTime.MinValue.Value ? S.mDate.ToString("dd MMMM yy") : "", true, "left", 1);
                            result += getTableData(S.mInvoiceID.ToString(), true, "center", 1);
                            // Both the description and the voucher are encoded, and the voucher is
                            // added in parentheses only when it has text.
                            result += getTableData(htmlText(S.mDescription) + (string.IsNullOrEmpty(S.mVoucher) ? "" : " (" + htmlText(S.mVoucher) + ")"), true, "left", 1);
                            // The 0.00 pattern gives two decimals with no grouping and no currency
                            // symbol. Its decimal separator comes from the current culture, unlike
                            // the fixed en-US format used for converted amounts.
                            result += getTableData(amount.ToString("0.00"), true, "right", 1);
                            result += getTableData(aBalance.ToString("0.00"), true, "right", 1);
                            result += "</tr>";

                            // Each allocation row adds its amount to the running balance, except on
                            // account-level statements, where the invoice amount is already net of it.
                            if (pDebtor.PaymentAllocations != null) {
                                foreach (Structs.DebtorTrans PA in pDebtor.PaymentAllocations) {
                                    if (PA.mInvoiceID == S.mInvoiceID) {
                                        if (!(pDebtor.AccountID > 0 && pDebtor.ReservationID <= 0)) {
                                            // Example on a reservation statement: invoice total
                                            // 1000 makes aBalance 1000, then allocations of -400
                                            // and -100 bring it to 600 and then 500, one row each.
                                            aBalance += PA.mAmount;
                                        }
                                        result += "<tr>";
                                        // Each allocation row leaves the invoice number cell blank
                                        // and shows the allocation with its own stored sign,
                                        // unlike the breakdown section further down, which
                                        // reverses it.
                                        result += getTableData(PA.mDate != SqlDateTime.MinValue.Value ? PA.mDate.ToString("dd MMMM yy") : "", true, "left", 1);
                                        result += getTableData("", true, "center", 1);
                                        result += getTableData(htmlText(PA.mDescription), true, "left", 1);
                                        result += getTableData(PA.mAmount.ToString("0.00"), true, "right", 1);
                                        result += getTableData(aBalance.ToString("0.00"), true, "right", 1);

                                        result += "</tr>";
                                    }
                                }
                            }
                            // The statement balance uses the invoice's own balance field, not the
                            // displayed amount, so it can differ from aBalance.
                            pBalance += S.balance;
                        }
                    }
                }

                // Reused as a "section heading already written" flag for each section below.
                useComma = false;

                // A blank spacer row separates payments from invoices, but only when there are
                // invoices.
                if (pDebtor.DebtorPayments != null) {
                    // The spacer is written whenever the invoice list exists, even if it is empty
                    // or every invoice in it was filtered out.
                    if (pDebtor.DebtorInvoices != null) {
                        result += "<tr>";
                        // Five empty cells, one under each header column.
                        result += "<td></td>";
                        result += "<td></td>";
                        result += "<td></td>";
                        result += "<td></td>";
                        result += "<td></td>";
                        result += "</tr>";
                    }
                    // Payments are walked in list order, and each one is checked against every
                    // allocation, so the work grows with payments times allocations.
                    for (int j = 0; j < pDebtor.DebtorPayments.Count; j++) {
                        Structs.DebtorTrans D = pDebtor.DebtorPayments[j];

                        // Adds up allocations that point at this payment's transaction, across all
                        // invoices.
                        allocAmnt = 0;

                        if (pDebtor.PaymentAllocations != null) {
                            for (int k = 0; k < pDebtor.PaymentAllocations.Count; k++) {
                                if (pDebtor.PaymentAllocations[k].mTransactionID == D.mTransactionID) {
                                    // Allocations are matched by transaction id alone, whatever
                                    // invoice they point at, so a payment split across two
                                    // invoices has both parts summed here.
                                    allocAmnt += pDebtor.PaymentAllocations[k].mAmount;
                                }
                            }
                        }

                        // Fully allocated payments are skipped, because they already appeared
                        // under their invoices. Partially allocated ones show only the unallocated
                        // remainder.
                        if (allocAmnt == D.mAmount) {
                            // The test is exact equality. A payment of -500 with -600 allocated is
                            // not skipped, and its row shows a remainder of 100.00.
                            continue;
                        }

                        // The allocation check comes first, so a fully allocated payment is
                        // skipped whatever its date. The date filter then applies only to payments
                        // with something left over.
                        if (mayNotShow(D.mDate, pStartDate, pEndDate, pStatementType)) {
                            continue;
                        }

                        // The section heading is written just before the first payment that passes
                        // both filters, so a section with nothing to show has no heading.
                        if (!useComma) {
                            useComma = true;
                            result += "<tr>";
                            result += getTableData("Unallocated Payments", true, "left", 1);
                            result += "</tr>";
                        }

                        // Only the unallocated part of the payment is added to aBalance, because
                        // the allocated part was already counted under its invoice. For example,
                        // payment -500 with -200 allocated shows -300 and adds -300 to the balance.
                        aBalance += D.mAmount - allocAmnt;
                        result += "<tr>";
                        result += getTableData(D.mDate != SqlDateTime.MinValue.Value ? D.mDate.ToString("dd MMMM yy") : "", true, "left", 1);
                        result += getTableData("", true, "center", 1);
                        result += getTableData(htmlText(D.mDescription), true, "left", 1);
                        // The amount cell shows the same remainder that was just added to
                        // aBalance, so the balance column always follows the amounts shown.
                        result += getTableData((D.mAmount - allocAmnt).ToString("0.00"), true, "right", 1);
                        result += getTableData(aBalance.ToString("0.00"), true, "right", 1);

                        result += "</tr>";

                        // Only the unallocated part goes into the statement and unallocated
                        // totals.
                        pBalance += D.mAmount + (allocAmnt * -1);
                        // pBalance and pUnAllocated receive the same remainder; D.mAmount +
                        // (allocAmnt * -1) equals D.mAmount - allocAmnt. For example -500 with
                        // -200 allocated adds -300 to both.
                        pUnAllocated += D.mAmount + (allocAmnt * -1);
                    }
                }

                // Reset so the expense section writes its own heading before its first row.
                useComma = false;

                // Unlike payments, the spacer row here is added whenever an expense list exists,
                // even if it is empty.
                if (pDebtor.DebtorExpenses != null) {
                    result += "<tr>";
                    result += "<td></td>";
                    result += "<td></td>";
                    result += "<td></td>";
                    result += "<td></td>";
                    result += "<td></td>";
                    result += "</tr>";
                    // Expenses go through the same steps as payments: sum of allocations by
                    // transaction id, skip when fully allocated, date filter, heading, row, then
                    // totals.
                    for (int j = 0; j < pDebtor.DebtorExpenses.Count; j++) {
                        Structs.DebtorTrans D = pDebtor.DebtorExpenses[j];

                        allocAmnt = 0;

                        if (pDebtor.PaymentAllocations != null) {
                            for (int k = 0; k < pDebtor.PaymentAllocations.Count; k++) {
                                if (pDebtor.PaymentAllocations[k].mTransactionID == D.mTransactionID) {
                                    allocAmnt += pDebtor.PaymentAllocations[k].mAmount;
                                }
                            }
                        }

                        // Same rule as payments: an expense that is fully allocated is covered
                        // under its invoice and is left out here.
                        if (allocAmnt == D.mAmount) {
                            // For example an expense of 300 with 300 allocated disappears here,
                            // while 300 with 100 allocated shows 200.00.
                            continue;
                        }

                        if (mayNotShow(D.mDate, pStartDate, pEndDate, pStatementType)) {
                            continue;
                        }

                        if (!useComma) {
                            useComma = true;
                            result += "<tr>";
                            result += getTableData("Uninvoiced Expenses", true, "left", 1);
                            result += "</tr>";
                        }

                        // The expense remainder moves the running balance exactly as a payment
                        // remainder does, so a positive expense raises it and a negative one
                        // lowers it.
                        aBalance += D.mAmount - allocAmnt;
                        result += "<tr>";
                        result += getTableData(D.mDate != SqlDateTime.MinValue.Value ? D.mDate.ToString("dd MMMM yy") : "", true, "left", 1);
                        result += getTableData("", true, "center", 1);
                        result += getTableData(htmlText(D.mDescription), true, "left", 1);
                        result += getTableData((D.mAmount - allocAmnt).ToString("0.00"), true, "right", 1);
                        result += getTableData(aBalance.ToString("0.00"), true, "right", 1);

                        result += "</tr>";

                        pBalance += D.mAmount + (allocAmnt * -1);
                        // Uninvoiced expense remainders count towards pUnAllocated as well, so
                        // that total is not limited to payments.
                        pUnAllocated += D.mAmount + (allocAmnt * -1);
                    }
                }

                // Current statements leave out the allocation breakdown and commission sections
                // altogether.
                if (pStatementType != SdhHTMLDoc.StatementType.Current) {
                    // Reset again; from here on useComma marks whether the shared heading of the
                    // allocation breakdown has been written.
                    useComma = false;

                    if (pDebtor.DebtorInvoices != null) {
                        for (int j = 0; j < pDebtor.DebtorInvoices.Count; j++) {
                            // Every invoice is scanned here, including those left out of the first
                            // section by date, zero balance or id. Only the dates of the payments
                            // and expenses are filtered below.
                            Structs.DebtorInvoice DI = pDebtor.DebtorInvoices[j];

                            // Marks whether this invoice's heading row has been written, so it
                            // shows once before its first allocated payment or expense.
                            bool useComma2 = false;

                            if (pDebtor.DebtorPayments != null) {
                                for (int i = 0; i < pDebtor.DebtorPayments.Count; i++) {
                                    Structs.DebtorTrans DT = pDebtor.DebtorPayments[i];

                                    // Here allocAmnt holds only the part of this payment allocated
                                    // to this invoice, unlike the payment section above, which
                                    // summed across all invoices.
                                    allocAmnt = 0;

                                    if (pDebtor.PaymentAllocations != null) {
                                        for (int k = 0; k < pDebtor.PaymentAllocations.Count; k++) {
                                            // Only allocations that link this payment to this
                                            // particular invoice are counted.
                                            if (pDebtor.PaymentAllocations[k].mTransactionID == DT.mTransactionID && DI.mInvoiceID == pDebtor.PaymentAllocations[k].mInvoiceID) {
                                                allocAmnt += pDebtor.PaymentAllocations[k].mAmount;
                                            }
                                        }
                                    }

                                    // Payments with nothing allocated to this invoice are skipped.
                                    if (allocAmnt == 0) {
                                        // For example, a payment allocated only to invoice 7 is
                                        // skipped for every other invoice in the outer loop and
                                        // listed once, under invoice 7.
                                        continue;
                                    }

                                    if (mayNotShow(DT.mDate, pStartDate, pEndDate, pStatementType)) {
                                        continue;
                                    }

                                    // The section heading is shared by payments and expenses, so
                                    // it is written once for the whole section.
                                    if (!useComma) {
                                        useComma = true;
                                        result += "<tr>";
                                        result += getTableData("Invoices with allocated Payments or Expenses", true, "left", 1);
                                        result += "</tr>";
                                    }

                                    // usedInvoiceIDs gains each invoice id once, even when several
                                    // payments and expenses are allocated to the same invoice.
                                    if (!usedInvoiceIDs.Contains(DI.mInvoiceID)) {
                                        usedInvoiceIDs.Add(DI.mInvoiceID);
                                    }

                                    if (!useComma2) {
                                        useComma2 = true;
                                        result += "<tr>";
                                        result += getTableData(DI.mDate != SqlDateTime.MinValue.Value ? DI.mDate.ToString("dd MMMM yy") : "", true, "left", 1);
                                        result += getTableData(DI.mInvoiceID.ToString(), true, "center", 1);
                                        result += getTableData(htmlText(DI.mDescription) + (string.IsNullOrEmpty(DI.mVoucher) ? "" : " (" + htmlText(DI.mVoucher) + ")"), true, "left", 1);
                                        // The invoice row shows its full total and leaves the
                                        // balance cell blank. Nothing in this breakdown changes
                                        // aBalance, pBalance or pUnAllocated.
                                        result += getTableData(DI.mTotal.ToString("0.00"), true, "right", 1);
                                        result += getTableData("", true, "right", 1);
                                        result += "</tr>";
                                    }

                                    // Shows the full payment amount, followed by one row for each
                                    // allocation to this invoice.
                                    result += "<tr>";
                                    result += getTableData(DT.mDate != SqlDateTime.MinValue.Value ? DT.mDate.ToString("dd MMMM yy") : "", true, "left", 1);
                                    result += getTableData("", true, "center", 1);
                                    result += getTableData(htmlText(DT.mDescription), true, "left", 1);
                                    // The payment row shows its full amount, not the part
                                    // allocated to this invoice. A -500 payment split 300 and 200
                                    // across two invoices shows -500.00 under both.
                                    result += getTableData(DT.mAmount.ToString("0.00"), true, "right", 1);
                                    result += getTableData("", true, "right", 1);
                                    result += "</tr>";

                                    // A second scan of all allocations writes one row per matching
                                    // allocation, so two allocations of the same payment to the
                                    // same invoice give two rows.
                                    if (pDebtor.PaymentAllocations != null) {
                                        for (int k = 0; k < pDebtor.PaymentAllocations.Count; k++) {
                                            Structs.DebtorTrans PA = pDebtor.PaymentAllocations[k];

                                            if (PA.mTransactionID == DT.mTransactionID && DI.mInvoiceID == PA.mInvoiceID) {
                                                result += "<tr>";
                                                result += getTableData("", true, "left", 1);
                                                result += getTableData("", true, "center", 1);
                                                result += getTableData("Allocated to Invoice " + PA.mInvoiceID.ToString(), true, "left", 1);
                                                // The allocation is shown with its sign reversed,
                                                // for example a -200 allocation shows as 200.00
                                                // against the invoice.
                                                result += getTableData((PA.mAmount * -1).ToString("0.00"), true, "right", 1);
                                                result += getTableData("", true, "right", 1);
                                                result += "</tr>";
                                            }
                                        }
                                    }
                                }
                            }

                            // Same layout as the payment block above, but for expenses. It shares
                            // the invoice heading flag, so an invoice heading is never repeated.
                            if (pDebtor.DebtorExpenses != null) {
                                for (int i = 0; i < pDebtor.DebtorExpenses.Count; i++) {
                                    Structs.DebtorTrans DT = pDebtor.DebtorExpenses[i];

                                    allocAmnt = 0;

                                    if (pDebtor.PaymentAllocations != null) {
                                        for (int k = 0; k < pDebtor.PaymentAllocations.Count; k++) {
                                            if (pDebtor.PaymentAllocations[k].mTransactionID == DT.mTransactionID && DI.mInvoiceID == pDebtor.PaymentAllocations[k].mInvoiceID) {
                                                allocAmnt += pDebtor.PaymentAllocations[k].mAmount;
                                            }
                                        }
                                    }

                                    // Expenses with nothing allocated to this invoice are skipped,
                                    // just as payments are above.
                                    if (allocAmnt == 0) {
                                        continue;
                                    }

                                    if (mayNotShow(DT.mDate, pStartDate, pEndDate, pStatementType)) {
                                        continue;
                                    }

                                    if (!useComma) {
                                        useComma = true;
                                        result += "<tr>";
                                        result += getTableData("Invoices with allocated Payments or Expenses", true, "left", 1);
                                        result += "</tr>";
                                    }

                                    if (!usedInvoiceIDs.Contains(DI.mInvoiceID)) {
                                        usedInvoiceIDs.Add(DI.mInvoiceID);
                                    }

                                    if (!useComma2) {
                                        useComma2 = true;
                                        result += "<tr>";
                                        result += getTableData(DI.mDate != SqlDateTime.MinValue.Value ? DI.mDate.ToString("dd MMMM yy") : "", true, "left", 1);
                                        result += getTableData(DI.mInvoiceID.ToString(), true, "center", 1);
                                        result += getTableData(htmlText(DI.mDescription) + (string.IsNullOrEmpty(DI.mVoucher) ? "" : " (" + htmlText(DI.mVoucher) + ")"), true, "left", 1);
                                        result += getTableData(DI.mTotal.ToString("0.00"), true, "right", 1);
                                        result += getTableData("", true, "right", 1);
                                        result += "</tr>";
                                    }

                                    result += "<tr>";
                                    result += getTableData(DT.mDate != SqlDateTime.MinValue.Value ? DT.mDate.ToString("dd MMMM yy") : "", true, "left", 1);
                                    result += getTableData("", true, "center", 1);
                                    result += getTableData(htmlText(DT.mDescription), true, "left", 1);
                                    // The expense row shows its full amount, followed by one row
                                    // per allocation to this invoice, with the allocation's sign
                                    // reversed.
                                    result += getTableData(DT.mAmount.ToString("0.00"), true, "right", 1);
                                    result += getTableData("", true, "right", 1);
                                    result += "</tr>";

                                    if (pDebtor.PaymentAllocations != null) {
                                        for (int k = 0; k < pDebtor.PaymentAllocations.Count; k++) {
                                            Structs.DebtorTrans PA = pDebtor.PaymentAllocations[k];

                                            if (PA.mTransactionID == DT.mTransactionID && DI.mInvoiceID == PA.mInvoiceID) {
                                                result += "<tr>";
                                                result += getTableData("", true, "left", 1);
                                                result += getTableData("", true, "center", 1);
                                                result += getTableData("Allocated to Invoice " + PA.mInvoiceID.ToString(), true, "left", 1);
                                                result += getTableData((PA.mAmount * -1).ToString("0.00"), true, "right", 1);
                                                result += getTableData("", true, "right", 1);
                                                result += "</tr>";
                                            }
                                        }
                                    }
                                }
                            }
                        }

                    }

                    // Reset so the commission section writes its own heading before its first
                    // listed row.
                    useComma = false;

                    // A null commission list skips this section entirely. It is only reached for
                    // statement types other than Current.
                    if (pDebtor.DebtorCommisionsPaid != null) {
                        for (int j = 0; j < pDebtor.DebtorCommisionsPaid.Count; j++) {
                            Structs.DebtorCommTrans D = pDebtor.DebtorCommisionsPaid[j];

                            // Only commissions marked paid are listed, and they are filtered by
                            // their paid date. Their shown date is the transaction date instead.
                            if (!D.mIsPaid) {
                                continue;
                            }

                            // For Custom statements the paid date must fall in the window, so a
                            // commission transacted before the window but paid inside it is
                            // listed, showing its earlier transaction date.
                            if (mayNotShow(D.mDatePaid, pStartDate, pEndDate, pStatementType)) {
                                continue;
                            }

                            if (!useComma) {
                                useComma = true;
                                result += "<tr>";
                                result += getTableData("Commission Transactions Paid", true, "left", 1);
                                result += "</tr>";
                            }

                            result += "<tr>";
                            result += getTableData(D.mDate != SqlDateTime.MinValue.Value ? D.mDate.ToString("dd MMMM yy") : "", true, "left", 1);
                            result += getTableData("", true, "center", 1);
                            result += getTableData(htmlText(D.mDescription), true, "left", 1);
                            // Commission amounts are left-aligned and do not change the running
                            // balance or the statement totals.
                            result += getTableData(D.mAmount.ToString("0.00"), true, "left", 1);
                            // The balance cell is left empty for commission rows.
                            result += getTableData("", true, "left", 1);
                            result += "</tr>";
                        }
                    }
                }

                result += "</tbody>";
                result += "</table>";
            }
            return result;
        }

        /// <summary>
        /// Used only for Current statements: an amount that rounds to zero at two decimals is
        /// hidden. For example 0.004 is hidden, 0.005 rounds to 0.01 and is shown. Other statement
        /// types never hide by amount.
        /// </summary>
        bool mayNotShow(decimal pAmount, SdhHTMLDoc.StatementType pStatementType) {
            if (pStatementType == SdhHTMLDoc.StatementType.Current) {
                // decimal.Round with two places uses banker's rounding, so a midpoint goes to the
                // even digit: 0.005 becomes 0.00 and is hidden, while 0.015 becomes 0.02 and is
                // shown.
                if (decimal.Round(pAmount, 2) == 0) {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Custom statements show only dates from the start day through the end day, inclusive at
        /// day level. Current statements hide anything dated after now. Other types show every
        /// date.
        /// </summary>
        public bool mayNotShow(DateTime pDate, DateTime pStartDate, DateTime pEndDate, SdhHTMLDoc.StatementType pStatementType) {
            if (pStatementType == SdhHTMLDoc.StatementType.Custom) {
                // Both sides are cut to their date part, so times never matter. For example an
                // item at 23:59 on the end day is shown, and one at 00:01 on the day after is
                // hidden.
                if ((pDate.Date > pEndDate.Date) || (pDate.Date < pStartDate.Date)) {
                    return true;
                }
            } else if (pStatementType == SdhHTMLDoc.StatementType.Current) {
                // The date part is compared with the full current time, so anything dated today is
                // shown.
                if (pDate.Date > DateTime.Now) {
                    // Example: an item dated tomorrow has a midnight later than now and is hidden.
                    // One dated today at 23:00 becomes today's midnight, which is not later than
                    // now, so it is shown.
                    return true;
                }
            }
            // Any statement type other than Custom and Current reaches here and shows every date.
            return false;
        }

        /// <summary>
        /// Payment reference text. The venue id is followed directly by the local HHmmss time, for
        /// example "Deposit - Folio 812 - 3142305" for venue 3 at 14:23:05. It is not unique across
        /// renders within the same second.
        /// </summary>
        string getReference(string pType, int pReservationID) {
            // A zero or negative reservation id drops the Folio part, for example Payment -
            // 3142305 for venue 3 at 14:23:05.
            if (pReservationID > 0) {
                // HH always gives two digits, so the time is always the last six characters, and
                // the venue id is whatever comes before them after the final dash.
                return pType + " - Folio " + pReservationID.ToString() + " - " + mActiveVenue.VenueID.ToString() + DateTime.Now.ToString("HHmmss");
            } else {
                return pType + " - " + mActiveVenue.VenueID.ToString() + DateTime.Now.ToString("HHmmss");
            }
        }

        /// <summary>
        /// Makes one table cell. pShowBorder is not used. The value is inserted as raw HTML, so
        /// callers must encode any free text themselves (see htmlText).
        /// </summary>
        string getTableData(string pValue, bool pShowBorder, string pAlign, int colspan = 1) {
            // pAlign is lowercased before use, so Right and right give the same cell, and a null
            // pAlign would throw. The colspan is written as given, with no check against the
            // table's column count.
            return "<td colspan=\"" + colspan.ToString() + "\" style=\"vertical-align:top; font-family: Arial, Helvetica, sans-serif; word-wrap: break-all; white-space: normal; text-align:" + pAlign.ToLower() + ";\">" + pValue + "</td>";
        }
        /// <summary>
        /// Same as getTableData, except the default span is 2 columns.
        /// </summary>
        string getTableData2(string pValue, bool pShowBorder, string pAlign, int colspan = 2) {
            // Every call in this class passes 2 explicitly, so the default span is never relied
            // on.
            return "<td colspan=\"" + colspan.ToString() + "\" style=\"vertical-align:top; font-family: Arial, Helvetica, sans-serif; word-wrap: break-all; white-space: normal; text-align:" + pAlign.ToLower() + ";\">" + pValue + "</td>";
        }

        /// <summary>
        /// Encodes user or database text before it goes into cells. Package descriptions and venue
        /// messages are inserted without encoding, so they may contain markup.
        /// </summary>
        string htmlText(string pValue) {
            // WebUtility.HtmlEncode turns characters such as <, > and & into entities, so a
            // description such as Bed & Breakfast shows as text with its ampersand intact.
            return WebUtility.HtmlEncode(pValue);
        }

        /// <summary>
        /// Renders the plain transaction table for [Transactions]: charges and levies first, then
        /// payments and expenses, with a tax and grand total footer. The footer always appears,
        /// with zero totals if there are no rows.
        /// </summary>
        string getTransactions(Enums.HTMLDocType pHTMLDocType, List<SdhTransaction.sTransDispInfo> pTrans) {
            string colourMain = "#eeeeee";
            string colourHeader = "##000000";

            string result = "<table border=\"0\" cellpadding=\"3\" cellspacing=\"1\" style=\"table-layout: fixed; background-color:" + colourMain + "; width:100%\">";

            result += "<tbody>";
            result += "<tr>";
            // The six header widths add up to exactly 100 percent: 14 + 36 + 5 + 16 + 13 + 16.
            result = result + "<th style=\"background-color:" + colourHeader + "; font-family: Arial, Helvetica, sans-serif; text-align:left; vertical-align:middle; width:14%\"><span style=\"color:" + colourHeader + "\">Date</span></th>";
            result = result + "<th style=\"background-color:" + colourHeader + "; font-family: Arial, Helvetica, sans-serif; text-align:left; vertical-align:middle; width:36%\"><span style=\"color:" + colourHeader + "\">Description</span></th>";
            result = result + "<th style=\"background-color:" + colourHeader + "; font-family: Arial, Helvetica, sans-serif; text-align:center; vertical-align:middle; width:5%\"><span style=\"color:" + colourHeader + "\">Qty</span></th>";
            result = result + "<th style=\"background-color:" + colourHeader + "; font-family: Arial, Helvetica, sans-serif; text-align:right; vertical-align:middle; width:16%\"><span style=\"color:" + colourHeader + "\">Unit Price</span></th>";
            // The tax column heading comes from the default tax name in SdlCache rather than fixed
            // text.
            result = result + "<th style=\"background-color:" + colourHeader + "; font-family: Arial, Helvetica, sans-serif; text-align:right; vertical-align:middle; width:13%\"><span style=\"color:" + colourHeader + "\">" + SdlCache.GetDefaultTaxName() + "</span></th>";
            result = result + "<th style=\"background-color:" + colourHeader + "; font-family: Arial, Helvetica, sans-serif; text-align:right; vertical-align:middle; width:16%\"><span style=\"color:" + colourHeader + "\">Total</span></th>";
            result += "</tr>";

            decimal taxTot = 0;
            decimal totalTot = 0;
            // ShowNothing starts false and turns true once any row is written. It decides only
            // whether the spacer row appears between the two passes.
            bool ShowNothing = false;
            // When package summarising is configured with a negative value, or when the venue does
            // not summarise packages, every line shows its own description instead of the
            // rate-name package details.
            bool ShowSummary = mActiveVenue.ConfInvoiceSetup != null && mActiveVenue.ConfInvoiceSetup.ConfPackagesSummariseBy < 0;
            bool ShowAll = !mActiveVenue.InvoiceSummarisePackages;

            // A null list skips both passes, so the table holds only the header and a footer with
            // zero totals.
            if (pTrans != null) {
                // One cache of monthly rate values per table. It reloads only when the package id
                // changes, so consecutive lines of the same package reuse it even if their months
                // differ.
                SdhMonthRates SRV = new SdhMonthRates();

                foreach (SdhTransaction.sTransDispInfo T in pTrans) {
                    // First pass: product and levy lines. A second pass over the same list adds
                    // payments and expenses, so the charge rows always come first whatever the
                    // input order.
                    if (T.mProductID > 0 || T.mLevyID > 0) {
                        // Each charge row has six cells in header order: date, description,
                        // quantity, unit price, tax and total.
                        result += "<tr>";
                        // mDateEffectiveShort is used as already formatted, so charges are dated
                        // by effective date.
                        result += getTableData(T.mDateEffectiveShort, true, "left", 1);

                        string desc = "";

                        // Worked choice: with packages summarised (ShowAll false) and
                        // ConfPackagesSummariseBy at zero or above (ShowSummary false), a line
                        // with package id 0 or more goes to the else branch and gets rate-name
                        // details, while a line with package id -1 always comes here.
                        if ((T.mPackageID < 0) || ShowAll || ShowSummary) {
                            if (T.mPackageID > 0) {
                                // The product type decides below whether the package text is
                                // matched by product id or by product type.
                                int transProductTypeID = SdlCache.GetProductTypeID(T.mProductID);

                                // Relies on mRateVals having at least one element after a load. An
                                // empty result would throw on index 0 for the next line.
                                if (SRV.mRateVals == null || SRV.mRateVals[0].mRateNameID != T.mPackageID) {
                                    SRV.Load(T.mPackageID, T.mDateEffective.Month, T.mDateEffective.Year);
                                }

                                string tempDesc = "";

                                // Package id 1 and levy lines never take the per-product invoice
                                // description.
                                if (T.mPackageID > 1 && mayShowPackageDetails(pHTMLDocType) && T.mLevyID <= 0) {
                                    if (SdlCache.IsTypeNonAccommodation(transProductTypeID)) {
                                        // Non-accommodation products match by product id;
                                        // accommodation matches by product type. FirstOrDefault
                                        // followed by .mInvoiceDescription needs a match to exist,
                                        // or it throws.
                                        tempDesc = SRV.mRateVals.FirstOrDefault(p => p.mProductID == T.mProductID).mInvoiceDescription;
                                    } else { 
                                        // Accommodation lines take the first rate value whose
                                        // product type matches, so two accommodation products of
                                        // the same type get the same invoice description.
                                        tempDesc = SRV.mRateVals.FirstOrDefault(p => p.mProductTypeID == transProductTypeID).mInvoiceDescription;
                                    }
                                }

                                // A package description is shown under the encoded line
                                // description in bold, and is inserted as raw HTML.
                                if (!string.IsNullOrEmpty(tempDesc)) {
                                    // The line's own description is shown first, bold and on its
                                    // own line, followed by the package invoice description.
                                    desc += "<b>" + htmlText(T.mDescription) + "</b><br>";
                                    desc += tempDesc;
                                } else {
                                    desc += htmlText(T.mDescription);
                                }
                            } else {
                                // A package id of zero or below shows only the encoded line
                                // description, with no package text.
                                desc += htmlText(T.mDescription);
                            }
                        } else {
                            String myPackDetails = "";
                            // Summarised packages take the details of the first matching rate name
                            // that is a package and has details.
                            if (mayShowPackageDetails(pHTMLDocType) && T.mLevyID <= 0 && SdlCache.RateNames != null) {
                                foreach (SdhRateName X in SdlCache.RateNames) {
                                    if (X.RateNameID == T.mRateNameID) {
                                        if (X.IsPackage) {
                                            if (!string.IsNullOrEmpty(X.PackageDetails)) {
                                                myPackDetails = X.PackageDetails;
                                                break;
                                            }
                                        }
                                    }
                                }
                            }

                            if (myPackDetails.Length > 0) {
                                desc += "<b>" + htmlText(T.mDescription) + "</b><br>";
                                desc += myPackDetails;
                            } else {
                                desc += htmlText(T.mDescription);
                            }
                        }

                        result += getTableData(desc, true, "left", 1);
                        // An empty format string gives the default numeric form, so quantity has
                        // no grouping or fixed number of decimals.
                        result += getTableData(T.mQuantity.ToString(""), true, "center", 1);
                        // The venue currency symbol is part of the custom format string. For
                        // example, symbol "R" gives 1234.5 as "R1,234.50".
                        result += getTableData(T.mUnitPrice.ToString(mActiveVenue.CurrencySymbol + "##,###0.00"), true, "right", 1);
                        result += getTableData(T.mTax.ToString(mActiveVenue.CurrencySymbol + "##,###0.00"), true, "right", 1);
                        result += getTableData(T.mAmount.ToString(mActiveVenue.CurrencySymbol + "##,###0.00"), true, "right", 1);

                        // Totals cover every rendered row, including payments, so the footer shows
                        // the net of charges and payments.
                        taxTot += T.mTax;
                        // Both totals add the raw line values, so a charge of 115 with tax 15 adds
                        // 15 to taxTot and 115 to totalTot.
                        totalTot += T.mAmount;
                        ShowNothing = true;
                        result += "</tr>";
                    }
                }

                // A spacer row separates charges from payments, only if at least one charge was
                // shown.
                if (ShowNothing) {
                    result += "<tr>";
                    // The spacer cell spans all six columns.
                    result += getTableData("&nbsp;", false, "left", 6);
                    result += "</tr>";
                }

                foreach (SdhTransaction.sTransDispInfo T in pTrans) {
                    // The same line can appear in both passes if it has a product or levy id and
                    // also a payment or expense type.
                    if (T.mPaymentTypeID > 0 || T.mExpenseTypeID > 0) {
                        // Payment and expense rows have the same six cells as charge rows, so the
                        // footer lines up under both.
                        result += "<tr>";

                        // Payments are dated by bank date, expenses by effective date.
                        if (T.mPaymentTypeID > 0) {
                            result += getTableData(T.mBankDateShort, true, "left", 1);
                        } else {
                            result += getTableData(T.mDateEffectiveShort, true, "left", 1);
                        }

                        string desc = "";

                        // The description rules repeat those of the charge pass, so a payment or
                        // expense line with a package id is described the same way a charge would
                        // be, apart from the package id check noted below.
                        if ((T.mPackageID < 0) || ShowAll || ShowSummary) {
                            if (T.mPackageID > 0) {
                                int transProductTypeID = SdlCache.GetProductTypeID(T.mProductID);

                                if (SRV.mRateVals == null || SRV.mRateVals[0].mRateNameID != T.mPackageID) {
                                    SRV.Load(T.mPackageID, T.mDateEffective.Month, T.mDateEffective.Year);
                                }

                                string tempDesc = "";

                                // Unlike the charge pass, this pass has no package id above 1
                                // check, so package 1 can still get an invoice description here.
                                if (mayShowPackageDetails(pHTMLDocType) && T.mLevyID <= 0) {
                                    if (SdlCache.IsTypeNonAccommodation(transProductTypeID)) {
                                        tempDesc = SRV.mRateVals.FirstOrDefault(p => p.mProductID == T.mProductID).mInvoiceDescription;
                                    } else {
                                        tempDesc = SRV.mRateVals.FirstOrDefault(p => p.mProductTypeID == transProductTypeID).mInvoiceDescription;
                                    }
                                }

                                if (!string.IsNullOrEmpty(tempDesc)) {
                                    desc += "<b>" + htmlText(T.mDescription) + "</b><br>";
                                    desc += tempDesc;
                                } else {
                                    desc += htmlText(T.mDescription);
                                }
                            } else {
                                desc += htmlText(T.mDescription);
                            }
                        } else {
                            String myPackDetails = "";
                            // As in the charge pass, levy lines never get rate-name package
                            // details.
                            if (mayShowPackageDetails(pHTMLDocType) && T.mLevyID <= 0 && SdlCache.RateNames != null) {
                                foreach (SdhRateName X in SdlCache.RateNames) {
                                    if (X.RateNameID == T.mRateNameID) {
                                        if (X.IsPackage) {
                                            if (!string.IsNullOrEmpty(X.PackageDetails)) {
                                                myPackDetails = X.PackageDetails;
                                                break;
                                            }
                                        }
                                    }
                                }
                            }

                            if (myPackDetails.Length > 0) {
                                desc += "<b>" + htmlText(T.mDescription) + "</b><br>";
                                desc += myPackDetails;
                            } else {
                                desc += htmlText(T.mDescription);
                            }
                        }

                        // Payments and expenses fill the quantity and unit price columns from
                        // their own fields, formatted exactly like charges.
                        result += getTableData(desc, true, "left", 1);
                        result += getTableData(T.mQuantity.ToString(""), true, "center", 1);
                        result += getTableData(T.mUnitPrice.ToString(mActiveVenue.CurrencySymbol + "##,###0.00"), true, "right", 1);
                        result += getTableData(T.mTax.ToString(mActiveVenue.CurrencySymbol + "##,###0.00"), true, "right", 1);
                        result += getTableData(T.mAmount.ToString(mActiveVenue.CurrencySymbol + "##,###0.00"), true, "right", 1);

                        taxTot += T.mTax;
                        // Payment amounts go into the same totals as charges, so charges of 1150
                        // and a payment of -1000 leave a footer total of 150.00.
                        totalTot += T.mAmount;
                        ShowNothing = true;
                        result += "</tr>";
                    }
                }
            }

            result += "<tr>";
            result = result + "<th colspan=\"4\" style=\"background-color:" + colourHeader + "\"></th>";
            // Tax and grand total sit under the tax and total columns; colspan 4 covers the first
            // four columns.
            result = result + "<th style=\"background-color:" + colourHeader + "; text-align:right; font-family: Arial, Helvetica, sans-serif; vertical-align:middle;><span style=\"color:" + colourHeader + "\">" + taxTot.ToString(mActiveVenue.CurrencySymbol + "##,###0.00") + "</span></th>";
            // The grand total uses the same symbol-prefixed pattern as the rows, for example
            // R150.00 for a net of 150 when the symbol is R.
            result = result + "<th style=\"background-color:" + colourHeader + "; text-align:right; font-family: Arial, Helvetica, sans-serif; vertical-align:middle;><span style=\"color:" + colourHeader + "\">" + totalTot.ToString(mActiveVenue.CurrencySymbol + "##,###0.00") + "</span></th>";
            result += "</tr>";

            result += "</tbody>";
            result += "</table>";

            return result;
        }

        /// <summary>
        /// PDF invoice table for [TransactionsPDF]: product rows with levies and tax, then expenses
        /// and payments, a balance row and an optional summary. Column count depends on three
        /// flags: local rates shown, any levy present, and foreign currency active. Every row must
        /// produce the same count.
        /// </summary>
        string getTransactionsPDF(Enums.HTMLDocType pHTMLDocType, List<SdhTransaction.sTransDispInfo> pTrans, SdhReservation pRes) {
            string colourMain = "#eeeeee";
            string colourHeader = "##000000";

            // includeLocalCurrencyRate ends up true when any line has non-zero mLevies, and then
            // adds the Levy (Excl) column, with a matching value or blank cell in every row.
            bool includeLocalCurrencyRate = false;

            // Exchange info must be loaded before getExchangeVlaue or the currency column header
            // is used below.
            if (mActiveVenue.ActivateForeignCurrency) {
                // The exchange info is fetched on every call, so one DoBookmarks run fetches it
                // once for each PDF renderer.
                mResCurrencyInfo = ApplyExchangeRate.GetExchangeCurrencyInfo(pRes.ReservationID);
            }

            // A levy column is added when any transaction carries levies. pTrans is read here
            // before the null checks further down.
            foreach (SdhTransaction.sTransDispInfo T in pTrans) {
                // The loop stops at the first line with non-zero levies; when every line has zero
                // levies the flag stays false and the levy column is left out.
                includeLocalCurrencyRate = (T.mLevies != 0);
                if (includeLocalCurrencyRate) {
                    break;
                }
            }

            // Local prices are hidden only when foreign currency is active and the reservation
            // asks to leave them out. In that case the currency column carries the amounts.
            mShowLocalRates = (mActiveVenue.ActivateForeignCurrency && pRes.ExcludeLocalPricePDF) ? false : true;

            string result = "<table border=\"0\" cellpadding=\"3\" cellspacing=\"1\" style=\"table-layout: fixed; background-color:" + colourMain + "; width:100%\">";

            result += "<tbody>";
            result += "<tr>";

            // Description width changes so the header widths add to 100%. For example, with levies
            // and currency: 12+32+12+10+12+12+10.
            if (mShowLocalRates) {
                // Shown-local widths: with currency and levies 12+32+12+10+12+12+10; with
                // currency, no levies 12+42+12+12+12+10; with levies, no currency
                // 12+42+12+10+12+12 plus a 0 percent column; neither 12+52+12+12+12 plus the 0
                // percent column. Each sums to 100.
                result = result + "<th style=\"background-color:" + colourHeader + "; font-family: Arial, Helvetica, sans-serif; text-align:left; vertical-align:middle; border-bottom:solid; width:12%\"><span style=\"color:" + colourHeader + "\">Date</span></th>";
                if (mActiveVenue.ActivateForeignCurrency) {
                    if (includeLocalCurrencyRate) {
                        result = result + "<th style=\"background-color:" + colourHeader + "; font-family: Arial, Helvetica, sans-serif; text-align:left; vertical-align:middle; border-bottom:solid; width:32%\"><span style=\"color:" + colourHeader + "\">Description</span></th>";
                    } else {
                        result = result + "<th style=\"background-color:" + colourHeader + "; font-family: Arial, Helvetica, sans-serif; text-align:left; vertical-align:middle; border-bottom:solid; width:42%\"><span style=\"color:" + colourHeader + "\">Description</span></th>";
                    }
                } else {
                    if (includeLocalCurrencyRate) {
                        result = result + "<th style=\"background-color:" + colourHeader + "; font-family: Arial, Helvetica, sans-serif; text-align:left; vertical-align:middle; border-bottom:solid; width:42%\"><span style=\"color:" + colourHeader + "\">Description</span></th>";
                    } else {
                        result = result + "<th style=\"background-color:" + colourHeader + "; font-family: Arial, Helvetica, sans-serif; text-align:left; vertical-align:middle; border-bottom:solid; width:52%\"><span style=\"color:" + colourHeader + "\">Description</span></th>";
                    }
                }
                result = result + "<th style=\"background-color:" + colourHeader + "; font-family: Arial, Helvetica, sans-serif; text-align:right; vertical-align:middle; border-bottom:solid; width:12%\"><span style=\"color:" + colourHeader + "\">Price (Excl)</span></th>";
                if (includeLocalCurrencyRate) {
                    result = result + "<th style=\"background-color:" + colourHeader + "; font-family: Arial, Helvetica, sans-serif; text-align:right; vertical-align:middle; border-bottom:solid; width:10%\"><span style=\"color:" + colourHeader + "\">Levy (Excl)</span></th>";
                }
                result = result + "<th style=\"background-color:" + colourHeader + "; font-family: Arial, Helvetica, sans-serif; text-align:right; vertical-align:middle; border-bottom:solid; width:12%\"><span style=\"color:" + colourHeader + "\">" + SdlCache.GetDefaultTaxName() + "</span></th>";
                result = result + "<th style=\"background-color:" + colourHeader + "; font-family: Arial, Helvetica, sans-serif; text-align:right; vertical-align:middle; border-bottom:solid; width:12%\"><span style=\"color:" + colourHeader + "\">Total Price</span></th>";
            } else {
                // Local prices can only be hidden when foreign currency is on, so this layout
                // always gets the 10 percent currency column: 12 + 60 + 18 + 10.
                result = result + "<th style=\"background-color:" + colourHeader + "; font-family: Arial, Helvetica, sans-serif; text-align:left; vertical-align:middle; border-bottom:solid; width:12%\"><span style=\"color:" + colourHeader + "\">Date</span></th>";
                result = result + "<th style=\"background-color:" + colourHeader + "; font-family: Arial, Helvetica, sans-serif; text-align:left; vertical-align:middle; border-bottom:solid; width:60%\"><span style=\"color:" + colourHeader + "\">Description</span></th>";
                result = result + "<th style=\"background-color:" + colourHeader + "; font-family: Arial, Helvetica, sans-serif; text-align:right; vertical-align:middle; border-bottom:solid; width:18%\"><span style=\"color:" + colourHeader + "\">&nbsp</span></th>";
            }

            // The currency column is always emitted, at 0% width when unused, so every row keeps a
            // fixed final cell.
            if (mActiveVenue.ActivateForeignCurrency) {
                // The column heading is the currency code looked up from the reservation's
                // currency number.
                result = result + "<th style=\"background-color:" + colourHeader + "; font-family: Arial, Helvetica, sans-serif; text-align:right; vertical-align:middle; border-bottom:solid; width:10%\"><span style=\"color:" + colourHeader + "\">" + SdlCache.CurrencyCodes.GetCode(mResCurrencyInfo.CurrencyNumber) + "</span></th>";
            } else {
                result = result + "<th style=\"background-color:" + colourHeader + "; font-family: Arial, Helvetica, sans-serif; text-align:right; vertical-align:middle; border-bottom:solid; width:0%\"><span style=\"color:" + colourHeader + "\"></span></th>";
            }

            result += "</tr>";

            // tT is product totals: 1 net, 2 levy net, 3 tax including levy tax, 4 gross including
            // levies. tP is expenses, tPay is payments, each with net, tax and gross.
            decimal tT1 = 0;
            decimal tT2 = 0;
            decimal tT3 = 0;
            decimal tT4 = 0;

            decimal tP1 = 0;
            decimal tP2 = 0;
            decimal tP3 = 0;

            decimal tPay1 = 0;
            decimal tPay2 = 0;
            decimal tPay3 = 0;

            // tL1 and tL2 add up the net and tax of each levy row written in the summary block.
            decimal tL1 = 0;
            decimal tL2 = 0;

            decimal tAcc1 = 0;

            // tSubT1 to tSubT3 combine expenses and payments as net, tax and gross. tTotal is the
            // balance row, and tSub1 to tSub3 are the tax, sub-total and balance of the summary
            // block.
            decimal tSubT1 = 0;
            decimal tSubT2 = 0;
            decimal tSubT3 = 0;

            decimal tTotal = 0;

            decimal tSub1 = 0;
            decimal tSub2 = 0;
            decimal tSub3 = 0;

            // ShowAcc marks that a product row was written and gates the product sub-total and the
            // spacer after it. ShowExp does the same for expense and payment rows.
            bool ShowAcc = false;
            bool ShowExp = false;
            // Package description rules match getTransactions: ShowAll when the venue does not
            // summarise packages, ShowSummary when the summarise-by setting is negative.
            bool ShowAll = !mActiveVenue.InvoiceSummarisePackages;
            bool ShowSummary = mActiveVenue.ConfInvoiceSetup != null && mActiveVenue.ConfInvoiceSetup.ConfPackagesSummariseBy < 0;


            if (pTrans != null) {
                SdhMonthRates SRV = new SdhMonthRates();

                foreach (SdhTransaction.sTransDispInfo T in pTrans) {
                    // Only product lines appear here. Levies are folded into their product's row
                    // through mLevies, and payments and expenses come later.
                    if (T.mProductID > 0) {
                        // A product row is Date, Description, then either the local price cells or
                        // one blank cell, then the currency cell, matching the header in each
                        // layout.
                        result += "<tr>";
                        result += getTableData(T.mDateEffectiveShort, true, "left", 1);

                        string desc = "";

                        if ((T.mPackageID < 0) || ShowAll || ShowSummary) {
                            if (T.mPackageID > 0) {
                                int transProductTypeID = SdlCache.GetProductTypeID(T.mProductID);

                                // Same rate cache rule as in getTransactions: reload on package
                                // change, and index 0 must exist.
                                if (SRV.mRateVals == null || SRV.mRateVals[0].mRateNameID != T.mPackageID) {
                                    SRV.Load(T.mPackageID, T.mDateEffective.Month, T.mDateEffective.Year);
                                }

                                string tempDesc = "";

                                // Unlike getTransactions, no mLevyID test is made here or in the
                                // rate-name branch below, so package text can be added to any
                                // product line.
                                if (T.mPackageID > 1 && mayShowPackageDetails(pHTMLDocType)) {
                                    if (SdlCache.IsTypeNonAccommodation(transProductTypeID)) {
                                        tempDesc = SRV.mRateVals.FirstOrDefault(p => p.mProductID == T.mProductID).mInvoiceDescription;
                                    } else { 
                                        tempDesc = SRV.mRateVals.FirstOrDefault(p => p.mProductTypeID == transProductTypeID).mInvoiceDescription;
                                    }
                                }
                                
                                if (!string.IsNullOrEmpty(tempDesc)) {
                                    desc += "<b>" + htmlText(T.mDescription) + "</b><br>";
                                    desc += tempDesc;
                                } else {
                                    desc += htmlText(T.mDescription);
                                }
                            } else {
                                desc += htmlText(T.mDescription);
                            }
                        } else {
                            String myPackDetails = "";
                            if (mayShowPackageDetails(pHTMLDocType) && SdlCache.RateNames != null) {
                                foreach (SdhRateName X in SdlCache.RateNames) {
                                    if (X.RateNameID == T.mRateNameID) {
                                        if (X.IsPackage) {
                                            if (!string.IsNullOrEmpty(X.PackageDetails)) {
                                                myPackDetails = X.PackageDetails;
                                                break;
                                            }
                                        }
                                    }
                                }
                            }

                            if (myPackDetails.Length > 0) {
                                desc += "<b>" + htmlText(T.mDescription) + "</b><br>";
                                desc += myPackDetails;
                            } else {
                                desc += htmlText(T.mDescription);
                            }
                        }

                        if (mShowLocalRates) {
                            result += getTableData(desc, true, "left", 1);
                            // Net is amount minus tax. The tax cell adds levy tax, and the total
                            // adds levies. For example, amount 115, tax 15, levies 11.5 with levy
                            // tax 1.5 shows 100, 10, 16.50 and 126.50.
                            result += getTableData((SdlCache.FormatToCurrencyString(T.mAmount - T.mTax)), true, "right", 1);
                            if (includeLocalCurrencyRate) {
                                // The levy cell shows levy net, levies minus levy tax, and is
                                // written only when the levy column exists, so every row keeps the
                                // header's cell count.
                                result += getTableData((SdlCache.FormatToCurrencyString(T.mLevies - T.mLevyTaxes)), true, "right", 1);
                            }
                            result += getTableData((SdlCache.FormatToCurrencyString(T.mTax + T.mLevyTaxes)), true, "right", 1);
                            result += getTableData(SdlCache.FormatToCurrencyString(T.mAmount + T.mLevies), true, "right", 1);
                        } else {
                            result += getTableData(desc, true, "left", 1);
                            // With local rates hidden, one blank cell stands in for the price
                            // columns so the row still lines up with the three-column header.
                            result += getTableData("&nbsp;", false, "left", 1);
                        }
                        if (mActiveVenue.ActivateForeignCurrency) {
                            // Converts the gross including levies, the same figure as the local
                            // Total Price cell.
                            result += getTableData(getExchangeVlaue(T.mAmount + T.mLevies), true, "right", 1);
                        } else {
                            // Without foreign currency an empty cell fills the 0 percent currency
                            // column.
                            result += getTableData("", false, "right", 1);
                        }
                        // With the amounts in the example above, tT1 grows by 100, tT2 by 10, tT3
                        // by 16.50 and tT4 by 126.50.
                        tT1 += T.mAmount - T.mTax;
                        tT2 += T.mLevies - T.mLevyTaxes;
                        tT3 += T.mTax + T.mLevyTaxes;
                        tT4 += T.mAmount + T.mLevies;
                        ShowAcc = true;
                        result += "</tr>";
                    }
                }

                // A product sub-total row is shown only if there were product rows and the venue
                // turns sub-totals on.
                if (ShowAcc && mActiveVenue.ShowSubTotals) {
                    result += "<tr>";
                    if (mShowLocalRates) {
                        // The cells line up with the header: a blank under Date, the label under
                        // Description, then net, levy net if present, tax and gross.
                        result = result + "<th colspan=\"1\" style=\"background-color:" + colourHeader + "\"></th>";
                        result = result + "<th style=\"text-align:right; background-color:" + colourHeader + "\">Sub-Total</th>";
                        result = result + "<th style=\"background-color:" + colourHeader + "; text-align:right; font-family: Arial, Helvetica, sans-serif; vertical-align:middle;><span style=\"color:" + colourHeader + "\">" + SdlCache.FormatToCurrencyString(tT1) + "</span></th>";
                        if (includeLocalCurrencyRate) {
                            result = result + "<th style=\"background-color:" + colourHeader + "; text-align:right; font-family: Arial, Helvetica, sans-serif; vertical-align:middle;><span style=\"color:" + colourHeader + "\">" + SdlCache.FormatToCurrencyString(tT2) + "</span></th>";
                        }
                        result = result + "<th style=\"background-color:" + colourHeader + "; text-align:right; font-family: Arial, Helvetica, sans-serif; vertical-align:middle;><span style=\"color:" + colourHeader + "\">" + SdlCache.FormatToCurrencyString(tT3) + "</span></th>";
                        result = result + "<th style=\"background-color:" + colourHeader + "; text-align:right; font-family: Arial, Helvetica, sans-serif; vertical-align:middle;><span style=\"color:" + colourHeader + "\">" + SdlCache.FormatToCurrencyString(tT4) + "</span></th>";
                    } else {
                        // With local prices hidden, the label sits in the blank price column after
                        // a two-column gap, and only the converted gross is shown.
                        result = result + "<th colspan=\"2\" style=\"background-color:" + colourHeader + "\"></th>";
                        result = result + "<th style=\"text-align:right; background-color:" + colourHeader + "\">Sub-Total</th>";
                    }
                    if (mActiveVenue.ActivateForeignCurrency) {
                        result = result + "<th style=\"background-color:" + colourHeader + "; text-align:right; font-family: Arial, Helvetica, sans-serif; vertical-align:middle;><span style=\"color:" + colourHeader + "\">" + getExchangeVlaue(tT4) + "</span></th>";
                    } else {
                        result = result + "<th style=\"background-color:" + colourHeader + "\"></th>";
                    }
                    result += "</tr>";
                } else {
                    // When no sub-total is due, an empty row is written in its place.
                    result += "<tr>";
                    result += "</tr>";
                }
                if (ShowAcc) {
                    result += "<tr>";
                    // Spacer spans 7 columns, the widest layout, whatever columns are actually
                    // present.
                    result += getTableData("&nbsp;", false, "left", 7);
                    result += "</tr>";
                }
            }

            // A new rate cache for the expense and payment passes, shared by both.
            if (pTrans != null) {
                SdhMonthRates SRV = new SdhMonthRates();

                foreach (SdhTransaction.sTransDispInfo T in pTrans) {
                    // Expenses come before payments, each in its own pass over the full list, so
                    // input order matters only within each group.
                    if (T.mExpenseTypeID > 0) {
                        result += "<tr>";

                        // Always true inside this block, so expense rows are dated by effective
                        // date.
                        if (T.mExpenseTypeID > 0) {
                            result += getTableData(T.mDateEffectiveShort, true, "left", 1);
                        }

                        string desc = "";

                        if ((T.mPackageID < 0) || ShowAll || ShowSummary) {
                            if (T.mPackageID > 0) {
                                int transProductTypeID = SdlCache.GetProductTypeID(T.mProductID);

                                if (SRV.mRateVals == null || SRV.mRateVals[0].mRateNameID != T.mPackageID) {
                                    SRV.Load(T.mPackageID, T.mDateEffective.Month, T.mDateEffective.Year);
                                }

                                string tempDesc = "";

                                // Expense and payment lines can still take package text when they
                                // carry a positive package id and the product lookup finds a
                                // match.
                                if (mayShowPackageDetails(pHTMLDocType) && T.mLevyID <= 0) {
                                    if (SdlCache.IsTypeNonAccommodation(transProductTypeID)) {
                                        tempDesc = SRV.mRateVals.FirstOrDefault(p => p.mProductID == T.mProductID).mInvoiceDescription;
                                    } else {
                                        tempDesc = SRV.mRateVals.FirstOrDefault(p => p.mProductTypeID == transProductTypeID).mInvoiceDescription;
                                    }
                                }

                                if (!string.IsNullOrEmpty(tempDesc)) {
                                    desc += "<b>" + htmlText(T.mDescription) + "</b><br>";
                                    desc += tempDesc;
                                } else {
                                    desc += htmlText(T.mDescription);
                                }
                            } else {
                                desc += htmlText(T.mDescription);
                            }
                        } else {
                            String myPackDetails = "";
                            if (mayShowPackageDetails(pHTMLDocType) && T.mLevyID <= 0 && SdlCache.RateNames != null) {
                                foreach (SdhRateName X in SdlCache.RateNames) {
                                    if (X.RateNameID == T.mRateNameID) {
                                        if (X.IsPackage) {
                                            if (!string.IsNullOrEmpty(X.PackageDetails)) {
                                                myPackDetails = X.PackageDetails;
                                                break;
                                            }
                                        }
                                    }
                                }
                            }

                            if (myPackDetails.Length > 0) {
                                desc += "<b>" + htmlText(T.mDescription) + "</b><br>";
                                desc += myPackDetails;
                            } else {
                                desc += htmlText(T.mDescription);
                            }
                        }

                        // Expense rows show net, tax and gross from the expense itself, with no
                        // levies added to any figure.
                        if (mShowLocalRates) {
                            result += getTableData(desc, true, "left", 1);
                            result += getTableData((SdlCache.FormatToCurrencyString(T.mAmount - T.mTax)), true, "right", 1);
                            // A blank levy cell keeps expense rows aligned with the levy column.
                            // Expenses carry no levies.
                            if (includeLocalCurrencyRate) {
                                result += getTableData("&nbsp;", false, "left", 1);
                            }
                            // The tax cell has no levy tax added, unlike product rows.
                            result += getTableData(SdlCache.FormatToCurrencyString(T.mTax), true, "right", 1);
                            result += getTableData(SdlCache.FormatToCurrencyString(T.mAmount), true, "right", 1);
                        } else {
                            result += getTableData(desc, true, "left", 1);
                            result += getTableData("&nbsp;", false, "left", 1);
                        }
                        if (mActiveVenue.ActivateForeignCurrency) {
                            // The converted figure is the expense gross, without levies.
                            result += getTableData(getExchangeVlaue(T.mAmount), true, "right", 1);
                        } else {
                            result += getTableData("", false, "right", 1);
                        }

                        // tP1 to tP3 collect expense net, tax and gross.
                        tP1 += T.mAmount - T.mTax;
                        tP2 += T.mTax;
                        tP3 += T.mAmount;

                        // Expense net is collected separately for the "Expenses Excl" summary
                        // line.
                        tAcc1 += T.mAmount - T.mTax;


                        ShowExp = true;
                        result += "</tr>";
                    }
                }

                // Payments get their own pass after all expenses, so they are listed below every
                // expense.
                foreach (SdhTransaction.sTransDispInfo T in pTrans) {
                    if (T.mPaymentTypeID > 0) {
                        result += "<tr>";

                        // Always true here, so payment rows use the bank date.
                        if (T.mPaymentTypeID > 0) {
                            result += getTableData(T.mBankDateShort, true, "left", 1);
                        } else {
                            result += getTableData(T.mDateEffectiveShort, true, "left", 1);
                        }

                        string desc = "";

                        if ((T.mPackageID < 0) || ShowAll || ShowSummary) {
                            if (T.mPackageID > 0) {
                                int transProductTypeID = SdlCache.GetProductTypeID(T.mProductID);

                                if (SRV.mRateVals == null || SRV.mRateVals[0].mRateNameID != T.mPackageID) {
                                    SRV.Load(T.mPackageID, T.mDateEffective.Month, T.mDateEffective.Year);
                                }

                                string tempDesc = "";

                                if (mayShowPackageDetails(pHTMLDocType) && T.mLevyID <= 0) {
                                    if (SdlCache.IsTypeNonAccommodation(transProductTypeID)) {
                                        tempDesc = SRV.mRateVals.FirstOrDefault(p => p.mProductID == T.mProductID).mInvoiceDescription;
                                    } else {
                                        tempDesc = SRV.mRateVals.FirstOrDefault(p => p.mProductTypeID == transProductTypeID).mInvoiceDescription;
                                    }
                                }

                                if (!string.IsNullOrEmpty(tempDesc)) {
                                    desc += "<b>" + htmlText(T.mDescription) + "</b><br>";
                                    desc += tempDesc;
                                } else {
                                    desc += htmlText(T.mDescription);
                                }
                            } else {
                                desc += htmlText(T.mDescription);
                            }
                        } else {
                            String myPackDetails = "";
                            if (mayShowPackageDetails(pHTMLDocType) && T.mLevyID <= 0 && SdlCache.RateNames != null) {
                                foreach (SdhRateName X in SdlCache.RateNames) {
                                    if (X.RateNameID == T.mRateNameID) {
                                        if (X.IsPackage) {
                                            if (!string.IsNullOrEmpty(X.PackageDetails)) {
                                                myPackDetails = X.PackageDetails;
                                                break;
                                            }
                                        }
                                    }
                                }
                            }

                            if (myPackDetails.Length > 0) {
                                desc += "<b>" + htmlText(T.mDescription) + "</b><br>";
                                desc += myPackDetails;
                            } else {
                                desc += htmlText(T.mDescription);
                            }
                        }

                        if (mShowLocalRates) {
                            result += getTableData(desc, true, "left", 1);
                            result += getTableData((SdlCache.FormatToCurrencyString(T.mAmount - T.mTax)), true, "right", 1);
                            if (includeLocalCurrencyRate) {
                                result += getTableData("&nbsp;", false, "left", 1);
                            }
                            result += getTableData(SdlCache.FormatToCurrencyString(T.mTax), true, "right", 1);
                            result += getTableData(SdlCache.FormatToCurrencyString(T.mAmount), true, "right", 1);
                        } else {
                            result += getTableData(desc, true, "left", 1);
                            result += getTableData("&nbsp;", false, "left", 1);
                        }
                        if (mActiveVenue.ActivateForeignCurrency) {
                            // For example a payment stored as -500 at rate 0.055 shows -27.50 in
                            // the currency column.
                            result += getTableData(getExchangeVlaue(T.mAmount), true, "right", 1);
                        } else {
                            result += getTableData("", false, "right", 1);
                        }

                        // tPay3, the gross of all payments, later appears on its own as the
                        // Payments line of the summary.
                        tPay1 += T.mAmount - T.mTax;
                        tPay2 += T.mTax;
                        tPay3 += T.mAmount;

                        // ShowExp is shared with the expense pass, so either kind of row brings
                        // the second sub-total.
                        ShowExp = true;
                        result += "</tr>";
                    }
                }

                // The second sub-total combines expenses and payments. With payments stored as
                // negatives it nets them, for example expenses 200 and payments -500 gives -300.
                tSubT1 += tP1 + tPay1;
                tSubT2 += tP2 + tPay2;
                tSubT3 += tPay3 + tP3;

                // This sub-total row needs at least one expense or payment row and the venue's
                // ShowSubTotals switch.
                if (ShowExp && mActiveVenue.ShowSubTotals) {
                    result += "<tr>";
                    if (mShowLocalRates) {
                        result = result + "<th colspan=\"1\" style=\"background-color:" + colourHeader + "\"></th>";
                        result = result + "<th colspan=\"1\" style=\"font-style: bold; text-align:right; background-color:" + colourHeader + "\">Sub-Total</th>";
                        result = result + "<th style=\"background-color:" + colourHeader + "; text-align:right; font-family: Arial, Helvetica, sans-serif; vertical-align:middle;><span style=\"color:" + colourHeader + "\">" + SdlCache.FormatToCurrencyString(tSubT1) + "</span></th>";
                        // The levy cell in this row is blank, since expenses and payments carry no
                        // levy net.
                        if (includeLocalCurrencyRate) {
                            result = result + "<th style=\"background-color:" + colourHeader + "; text-align:right; font-family: Arial, Helvetica, sans-serif; vertical-align:middle;><span style=\"color:" + colourHeader + "\">&nbsp</span></th>";
                        }
                        result = result + "<th style=\"background-color:" + colourHeader + "; text-align:right; font-family: Arial, Helvetica, sans-serif; vertical-align:middle;><span style=\"color:" + colourHeader + "\">" + SdlCache.FormatToCurrencyString(tSubT2) + "</span></th>";
                        result = result + "<th style=\"background-color:" + colourHeader + "; text-align:right; font-family: Arial, Helvetica, sans-serif; vertical-align:middle;><span style=\"color:" + colourHeader + "\">" + SdlCache.FormatToCurrencyString(tSubT3) + "</span></th>";
                    } else {
                        result = result + "<th colspan=\"2\" style=\"background-color:" + colourHeader + "\"></th>";
                        result = result + "<th style=\"font-style: bold; text-align:right; background-color:" + colourHeader + "\">Sub-Total</th>";
                    }
                    if (mActiveVenue.ActivateForeignCurrency) {
                        result = result + "<th style=\"background-color:" + colourHeader + "; text-align:right; font-family: Arial, Helvetica, sans-serif; vertical-align:middle;><span style=\"color:" + colourHeader + "\">" + getExchangeVlaue(tSubT3) + "</span></th>";
                    } else {
                        result = result + "<th style=\"background-color:" + colourHeader + "\"></th>";
                    }
                    result += "</tr>";
                } else {
                    // An empty row takes the place of the sub-total when it is not due.
                    result += "<tr>";
                    result += "</tr>";
                }
            }

            // Balance is product gross plus the expense and payment sub-total.
            tTotal += tT4 + tSubT3;

            // Cell counts match the header: with local prices, three blanks, a levy blank if
            // present, the label, the value and the currency cell give 7 or 6; hidden, two blanks,
            // the label and the currency cell give 4.
            result += "<tr>";
            if (mShowLocalRates) {
                result = result + "<th colspan=\"3\" style=\"border-top:solid; background-color:" + colourHeader + "\"></th>";
                if (includeLocalCurrencyRate) {
                    result = result + "<th colspan=\"1\" style=\"border-top:solid; background-color:" + colourHeader + "\"></th>";
                }
                result = result + "<th style=\"background-color:" + colourHeader + "; text-align:right; font-family: Arial, Helvetica, sans-serif; vertical-align:middle; border-top:solid; border-bottom:solid;><span style=\"color:" + colourHeader + "\">Balance</span></th>";
                // Example: product gross 126.50 with expenses 200 and payments -500 gives 126.50 +
                // (200 - 500) = -173.50.
                result = result + "<th style=\"background-color:" + colourHeader + "; text-align:right; font-family: Arial, Helvetica, sans-serif; vertical-align:middle; border-top:solid; border-bottom:solid;><span style=\"color:" + colourHeader + "\">" + SdlCache.FormatToCurrencyString(tTotal) + "</span></th>";
            } else {
                result = result + "<th colspan=\"2\" style=\"border-top:solid; background-color:" + colourHeader + "\"></th>";
                result = result + "<th style=\"background-color:" + colourHeader + "; text-align:right; font-family: Arial, Helvetica, sans-serif; vertical-align:middle; border-top:solid; border-bottom:solid;><span style=\"color:" + colourHeader + "\">Balance</span></th>";
            }
            if (mActiveVenue.ActivateForeignCurrency) {
                result = result + "<th style=\"background-color:" + colourHeader + "; text-align:right; font-family: Arial, Helvetica, sans-serif; vertical-align:middle; border-top:solid; border-bottom:solid;><span style=\"color:" + colourHeader + "\">" + getExchangeVlaue(tTotal) + "</span></th>";
            } else {
                result = result + "<th style=\"border-top:solid; background-color:" + colourHeader + "\"></th>";
            }
            result += "</tr>";
            

            // The summary block restates the balance as sales, expenses, levies, tax, sub-total,
            // payments and final balance.
            if (mActiveVenue.ShowSummary) {
                // Sales Excl shows tT1, the product net without levies or tax.
                result += "<tr>";
                if (mShowLocalRates) {
                    result = result + "<th colspan=\"3\" style=\"background-color:" + colourHeader + "\"></th>";
                    if (includeLocalCurrencyRate) {
                        result = result + "<th colspan=\"1\" style=\"background-color:" + colourHeader + "\"></th>";
                    }
                    result = result + "<th style=\"background-color:" + colourHeader + "; text-align:right; font-family: Arial, Helvetica, sans-serif; vertical-align:middle;><span style=\"color:" + colourHeader + "\">Sales Excl</span></th>";
                    result = result + "<th style=\"background-color:" + colourHeader + "; text-align:right; font-family: Arial, Helvetica, sans-serif; vertical-align:middle;><span style=\"color:" + colourHeader + "\">" + SdlCache.FormatToCurrencyString(tT1) + "</span></th>";
                } else {
                    result = result + "<th colspan=\"2\" style=\"background-color:" + colourHeader + "\"></th>";
                    result = result + "<th style=\"background-color:" + colourHeader + "; text-align:right; font-family: Arial, Helvetica, sans-serif; vertical-align:middle;><span style=\"color:" + colourHeader + "\">Sales Excl</span></th>";
                }
                if (mActiveVenue.ActivateForeignCurrency) {
                    result = result + "<th style=\"background-color:" + colourHeader + "; text-align:right; font-family: Arial, Helvetica, sans-serif; vertical-align:middle;><span style=\"color:" + colourHeader + "\">" + getExchangeVlaue(tT1) + "</span></th>";
                } else {
                    result = result + "<th style=\"background-color:" + colourHeader + "\"></th>";
                }
                result += "</tr>";

                result += "<tr>";
                if (mShowLocalRates) {
                    result = result + "<th colspan=\"2\" style=\"background-color:" + colourHeader + "\"></th>";
                    if (includeLocalCurrencyRate) {
                        result = result + "<th colspan=\"1\" style=\"background-color:" + colourHeader + "\"></th>";
                    }
                    // Here the label spans two columns after a two-column gap, so the row still
                    // covers 7 columns with a levy column or 6 without.
                    result = result + "<th colspan=\"2\" style=\"background-color:" + colourHeader + "; text-align:right; font-family: Arial, Helvetica, sans-serif; vertical-align:middle;><span style=\"color:" + colourHeader + "\">Expenses Excl</span></th>";
                    // tAcc1 equals tP1, since both grow by the same net amount for each expense
                    // row.
                    result = result + "<th style=\"background-color:" + colourHeader + "; text-align:right; font-family: Arial, Helvetica, sans-serif; vertical-align:middle;><span style=\"color:" + colourHeader + "\">" + SdlCache.FormatToCurrencyString(tAcc1) + "</span></th>";
                } else {
                    result = result + "<th colspan=\"2\" style=\"background-color:" + colourHeader + "\"></th>";
                    result = result + "<th style=\"background-color:" + colourHeader + "; text-align:right; font-family: Arial, Helvetica, sans-serif; vertical-align:middle;><span style=\"color:" + colourHeader + "\">Expenses Excl</span></th>";
                }
                if (mActiveVenue.ActivateForeignCurrency) {
                    result = result + "<th style=\"background-color:" + colourHeader + "; text-align:right; font-family: Arial, Helvetica, sans-serif; vertical-align:middle;><span style=\"color:" + colourHeader + "\">" + getExchangeVlaue(tAcc1) + "</span></th>";
                } else {
                    result = result + "<th style=\"background-color:" + colourHeader + "\"></th>";
                }
                result += "</tr>";

                // Collects one entry per distinct levy id across all transactions. Each levy's net
                // and tax are added up from every line, with a nested rescan of the whole list for
                // each new id.
                if (pTrans != null) {
                    Levy lL;
                    List<Levy> Levies = new List<Levy>();
                    List<int> LevesUsed = new List<int>();

                    foreach (SdhTransaction.sTransDispInfo T2 in pTrans) {
                        foreach (SdhTransaction A in T2.mTransacts) {
                            // LevesUsed stops a levy id being handled twice, because the inner
                            // rescan already covers every line for that id.
                            if (A.LevyID > 0 && !LevesUsed.Contains(A.LevyID)) {
                                lL = new Levy();
                                lL.LevyID = A.LevyID;
                                LevesUsed.Add(A.LevyID);
                                foreach (SdhTransaction.sTransDispInfo T3 in pTrans) {
                                    foreach (SdhTransaction X in T3.mTransacts) {
                                        if (X.LevyID == A.LevyID) {
                                            // Example: two lines each carrying the same levy with
                                            // amount 11.50 and tax 1.50 give Amount 20.00 and
                                            // LevyTax 3.00.
                                            lL.Amount += X.Amount;
                                            lL.Amount -= X.Tax1;
                                            lL.LevyTax += X.Tax1;
                                        }
                                    }
                                }
                                // Levies that net to zero or below are left out of the summary.
                                // Their tax still counts through tT3.
                                if (lL.Amount > 0) {
                                    Levies.Add(lL);
                                }
                            }
                        }
                    }

                    // Levy rows appear in order of each levy id's first appearance in the list.
                    foreach (Levy L in Levies) {
                        result += "<tr style=\"overflow:hidden; font-weight: bold;\">";
                        if (mShowLocalRates) {
                            // With local prices the cells are a blank, a blank under the levy
                            // column if present, another blank, the name over two columns and the
                            // net: 7 or 6 with the currency cell.
                            result += getTableData("&nbsp;", false, "right", 1);
                            if (includeLocalCurrencyRate) {
                                result += getTableData("&nbsp;", false, "right", 1);

                            }
                            result += getTableData("&nbsp;", false, "right", 1);
                            // The levy name spans two columns so the amount lands in the total
                            // column.
                            result += getTableData2(SdhLevies.GetLevyName(L.LevyID), false, "right", 2);
                            result += getTableData((SdlCache.FormatToCurrencyString(L.Amount)), true, "right", 1);
                        } else {
                            result += getTableData2("&nbsp;", false, "right", 2);
                            // With local prices hidden the row shows the levy name and, when
                            // foreign currency is on, only its converted net.
                            result += getTableData(SdhLevies.GetLevyName(L.LevyID), false, "right", 1);
                        }
                        if (mActiveVenue.ActivateForeignCurrency) {
                            result += getTableData(getExchangeVlaue((L.Amount)), true, "right", 1);
                        } else {
                            result += getTableData("", false, "right", 1);
                        }

                        tL1 += L.Amount;
                        tL2 += L.LevyTax;

                        ShowAcc = true;
                        result += "</tr>";
                    }
                }

                // tSub1 is all tax (products with levy tax, expenses, payments). tSub2 adds sales
                // net, expense net and levy net to that tax. tSub3 then adds payments. Expense net
                // is counted both in tAcc1 and inside tSubT2's expense tax path, so changes to the
                // sub-totals must keep these sums in step.
                tSub1 += tT3 + tSubT2;
                // Example: sales net 100 with tax 15, expenses net 200 with no tax, levy net 10
                // with no levy tax and payments -500 give tSub1 15, tSub2 100 + 200 + 10 + 15 =
                // 325 and tSub3 325 - 500 = -175; the balance row shows 125 + (200 - 500) = -175
                // for the same data.
                tSub2 += tT1 + tAcc1 + tL1 + tSub1;
                tSub3 += tSub2 + tPay3;

                // The tax line appears only when total tax is positive.
                if (tSub1 > 0) {
                    result += "<tr>";
                    if (mShowLocalRates) {
                        result = result + "<th colspan=\"3\" style=\"background-color:" + colourHeader + "\"></th>";
                        if (includeLocalCurrencyRate) {
                            result = result + "<th colspan=\"1\" style=\"background-color:" + colourHeader + "\"></th>";
                        }
                        result = result + "<th style=\"background-color:" + colourHeader + "; text-align:right; font-family: Arial, Helvetica, sans-serif; vertical-align:middle;><span style=\"color:" + colourHeader + "\">" + SdlCache.GetDefaultTaxName() + "</span></th>";
                        result = result + "<th style=\"background-color:" + colourHeader + "; text-align:right; font-family: Arial, Helvetica, sans-serif; vertical-align:middle;><span style=\"color:" + colourHeader + "\">" + SdlCache.FormatToCurrencyString(tSub1) + "</span></th>";
                    } else {
                        result = result + "<th colspan=\"2\" style=\"background-color:" + colourHeader + "\"></th>";
                        result = result + "<th style=\"background-color:" + colourHeader + "; text-align:right; font-family: Arial, Helvetica, sans-serif; vertical-align:middle;><span style=\"color:" + colourHeader + "\">" + SdlCache.GetDefaultTaxName() + "</span></th>";
                    }
                    if (mActiveVenue.ActivateForeignCurrency) {
                        result = result + "<th style=\"background-color:" + colourHeader + "; text-align:right; font-family: Arial, Helvetica, sans-serif; vertical-align:middle;><span style=\"color:" + colourHeader + "\">" + getExchangeVlaue(tSub1) + "</span></th>";
                    } else {
                        result = result + "<th style=\"background-color:" + colourHeader + "\"></th>";
                    }
                    result += "</tr>";
                } else {
                    // An empty row stands in when total tax is zero or below.
                    result += "<tr>";
                    result += "</tr>";
                }

                result += "<tr>";
                if (mShowLocalRates) {
                    result = result + "<th colspan=\"3\" style=\"background-color:" + colourHeader + "\"></th>";
                    if (includeLocalCurrencyRate) {
                        result = result + "<th colspan=\"1\" style=\"background-color:" + colourHeader + "\"></th>";
                    }
                    result = result + "<th style=\"background-color:" + colourHeader + "; text-align:right; font-family: Arial, Helvetica, sans-serif; vertical-align:middle; border-top:solid;><span style=\"color:" + colourHeader + "\">Sub-Total </ span ></ th > ";
                    // The sub-total is tSub2, everything before payments.
                    result = result + "<th style=\"background-color:" + colourHeader + "; text-align:right; font-family: Arial, Helvetica, sans-serif; vertical-align:middle; border-top:solid;><span style=\"color:" + colourHeader + "\">" + SdlCache.FormatToCurrencyString(tSub2) + "</span></th>";
                } else {
                    result = result + "<th colspan=\"2\" style=\"background-color:" + colourHeader + "\"></th>";
                    result = result + "<th style=\"background-color:" + colourHeader + "; text-align:right; font-family: Arial, Helvetica, sans-serif; vertical-align:middle; border-top:solid;><span style=\"color:" + colourHeader + "\">Sub-Total </ span ></ th > ";
                }
                if (mActiveVenue.ActivateForeignCurrency) {
                    result = result + "<th style=\"background-color:" + colourHeader + "; text-align:right; font-family: Arial, Helvetica, sans-serif; vertical-align:middle; border-top:solid;><span style=\"color:" + colourHeader + "\">" + getExchangeVlaue(tSub2) + "</span></th>";
                } else {
                    result = result + "<th style=\"background-color:" + colourHeader + "\"></th>";
                }
                result += "</tr>";

                result += "<tr>";
                if (mShowLocalRates) {
                    result = result + "<th colspan=\"3\" style=\"background-color:" + colourHeader + "\"></th>";
                    if (includeLocalCurrencyRate) {
                        result = result + "<th colspan=\"1\" style=\"background-color:" + colourHeader + "\"></th>";
                    }
                    result = result + "<th style=\"background-color:" + colourHeader + "; text-align:right; font-family: Arial, Helvetica, sans-serif; vertical-align:middle; border-bottom:solid;><span style=\"color:" + colourHeader + "\">Payments</ span ></ th > ";
                    // Payments shows tPay3, the gross of all payment rows, with its stored sign.
                    result = result + "<th style=\"background-color:" + colourHeader + "; text-align:right; font-family: Arial, Helvetica, sans-serif; vertical-align:middle; border-bottom:solid;><span style=\"color:" + colourHeader + "\">" + SdlCache.FormatToCurrencyString(tPay3) + "</span></th>";
                } else {
                    result = result + "<th colspan=\"2\" style=\"background-color:" + colourHeader + "\"></th>";
                    result = result + "<th style=\"background-color:" + colourHeader + "; text-align:right; font-family: Arial, Helvetica, sans-serif; vertical-align:middle; border-bottom:solid;><span style=\"color:" + colourHeader + "\">Payments</ span ></ th > ";
                }
                if (mActiveVenue.ActivateForeignCurrency) {
                    result = result + "<th style=\"background-color:" + colourHeader + "; text-align:right; font-family: Arial, Helvetica, sans-serif; vertical-align:middle; border-bottom:solid;><span style=\"color:" + colourHeader + "\">" + getExchangeVlaue(tPay3) + "</span></th>";
                } else {
                    result = result + "<th style=\"background-color:" + colourHeader + "\"></th>";
                }
                result += "</tr>";

                result += "<tr>";
                if (mShowLocalRates) {
                    result = result + "<th colspan=\"3\" style=\"background-color:" + colourHeader + "\"></th>";
                    if (includeLocalCurrencyRate) {
                        result = result + "<th colspan=\"1\" style=\"background-color:" + colourHeader + "\"></th>";
                    }
                    result = result + "<th style=\"background-color:" + colourHeader + "; text-align:right; font-family: Arial, Helvetica, sans-serif; vertical-align:middle; border-bottom:solid;><span style=\"color:" + colourHeader + "\">Balance</span></th>";
                    // The final balance tSub3 is the sub-total plus payments.
                    result = result + "<th style=\"background-color:" + colourHeader + "; text-align:right; font-family: Arial, Helvetica, sans-serif; vertical-align:middle; border-bottom:solid;><span style=\"color:" + colourHeader + "\">" + SdlCache.FormatToCurrencyString(tSub3) + "</span></th>";
                } else {
                    result = result + "<th colspan=\"2\" style=\"background-color:" + colourHeader + "\"></th>";
                    result = result + "<th style=\"background-color:" + colourHeader + "; text-align:right; font-family: Arial, Helvetica, sans-serif; vertical-align:middle; border-bottom:solid;><span style=\"color:" + colourHeader + "\">Balance</span></th>";
                }
                if (mActiveVenue.ActivateForeignCurrency) {
                    result = result + "<th style=\"background-color:" + colourHeader + "; text-align:right; font-family: Arial, Helvetica, sans-serif; vertical-align:middle; border-bottom:solid;><span style=\"color:" + colourHeader + "\">" + getExchangeVlaue(tSub3) + "</span></th>";
                } else {
                    result = result + "<th style=\"background-color:" + colourHeader + "\"></th>";
                }
                result += "</tr>";
            }

            result += "</tbody>";
            result += "</table>";

            return result;
        }

        /// <summary>
        /// Simpler PDF layout for [TransactionsPDF2]: only net and inclusive price columns, no levy
        /// or tax columns. Totals and summary are worked out the same way as in getTransactionsPDF.
        /// </summary>
        string getTransactionsPDF2(Enums.HTMLDocType pHTMLDocType, List<SdhTransaction.sTransDispInfo> pTrans, SdhReservation pRes) {
            string colourMain = "#eeeeee";
            string colourHeader = "##000000";

            if (mActiveVenue.ActivateForeignCurrency) {
                // Loaded on every call, under the same flag that guards every converted cell and
                // the currency heading below.
                mResCurrencyInfo = ApplyExchangeRate.GetExchangeCurrencyInfo(pRes.ReservationID);
            }

            // Starts true but is overwritten by the first transaction. With an empty list it stays
            // true. Nothing in this method reads it afterwards.
            bool includeLocalCurrencyRate = true;

            foreach (SdhTransaction.sTransDispInfo T in pTrans) {
                includeLocalCurrencyRate = (T.mLevies != 0);
                if (includeLocalCurrencyRate) {
                    break;
                }
            }

            // Set the same way as in getTransactionsPDF. It chooses between the four-column and
            // three-column local layouts.
            mShowLocalRates = (mActiveVenue.ActivateForeignCurrency && pRes.ExcludeLocalPricePDF) ? false : true;

            string result = "<table border=\"0\" cellpadding=\"3\" cellspacing=\"1\" style=\"table-layout: fixed; background-color:" + colourMain + "; width:100%\">";

            result += "<tbody>";
            result += "<tr>";

            if (mShowLocalRates) {
                // Shown-local widths: 12 + 50 + 18 + 10 plus the currency column at 10 gives 100.
                // Without foreign currency that column is 0 and the rest add up to 90.
                result = result + "<th style=\"background-color:" + colourHeader + "; font-family: Arial, Helvetica, sans-serif; text-align:left; vertical-align:middle; border-bottom:solid; width:12%\"><span style=\"color:" + colourHeader + "\">Date</span></th>";
                result = result + "<th style=\"background-color:" + colourHeader + "; font-family: Arial, Helvetica, sans-serif; text-align:left; vertical-align:middle; border-bottom:solid; width:50%\"><span style=\"color:" + colourHeader + "\">Description</span></th>";
                result = result + "<th style=\"background-color:" + colourHeader + "; font-family: Arial, Helvetica, sans-serif; text-align:right; vertical-align:middle; border-bottom:solid; width:18%\"><span style=\"color:" + colourHeader + "\">Price (Excl)</span></th>";
                result = result + "<th style=\"background-color:" + colourHeader + "; font-family: Arial, Helvetica, sans-serif; text-align:right; vertical-align:middle; border-bottom:solid; width:10%\"><span style=\"color:" + colourHeader + "\">Price (Incl)</span></th>";
            } else {
                // The hidden layout is the same as in getTransactionsPDF: 12 + 60 + 18 plus the 10
                // percent currency column.
                result = result + "<th style=\"background-color:" + colourHeader + "; font-family: Arial, Helvetica, sans-serif; text-align:left; vertical-align:middle; border-bottom:solid; width:12%\"><span style=\"color:" + colourHeader + "\">Date</span></th>";
                result = result + "<th style=\"background-color:" + colourHeader + "; font-family: Arial, Helvetica, sans-serif; text-align:left; vertical-align:middle; border-bottom:solid; width:60%\"><span style=\"color:" + colourHeader + "\">Description</span></th>";
                result = result + "<th style=\"background-color:" + colourHeader + "; font-family: Arial, Helvetica, sans-serif; text-align:right; vertical-align:middle; border-bottom:solid; width:18%\"><span style=\"color:" + colourHeader + "\">&nbsp</span></th>";
            }

            if (mActiveVenue.ActivateForeignCurrency) {
                result = result + "<th style=\"background-color:" + colourHeader + "; font-family: Arial, Helvetica, sans-serif; text-align:right; vertical-align:middle; border-bottom:solid; width:10%\"><span style=\"color:" + colourHeader + "\">" + SdlCache.CurrencyCodes.GetCode(mResCurrencyInfo.CurrencyNumber) + "</span></th>";
            } else {
                result = result + "<th style=\"background-color:" + colourHeader + "; font-family: Arial, Helvetica, sans-serif; text-align:right; vertical-align:middle; border-bottom:solid; width:0%\"><span style=\"color:" + colourHeader + "\"></span></th>";
            }

            result += "</tr>";

            // The totals mirror getTransactionsPDF, including tT2, tT3 and tL1, which feed the
            // summary even though no levy or tax column is shown.
            decimal tT1 = 0;
            decimal tT2 = 0;
            decimal tT3 = 0;
            decimal tT4 = 0;

            decimal tP1 = 0;
            decimal tP2 = 0;
            decimal tP3 = 0;

            decimal tPay1 = 0;
            decimal tPay2 = 0;
            decimal tPay3 = 0;

            decimal tL1 = 0;
            decimal tL2 = 0;

            decimal tAcc1 = 0;

            decimal tSubT1 = 0;
            decimal tSubT2 = 0;
            decimal tSubT3 = 0;

            decimal tTotal = 0;

            decimal tSub1 = 0;
            decimal tSub2 = 0;
            decimal tSub3 = 0;

            bool ShowAcc = false;
            bool ShowExp = false;
           
            // The assignments are swapped compared with the other renderers. Because the two are
            // only OR-ed together in the description test, the result is the same.
            bool ShowAll = mActiveVenue.ConfInvoiceSetup != null && mActiveVenue.ConfInvoiceSetup.ConfPackagesSummariseBy < 0;
            bool ShowSummary = !mActiveVenue.InvoiceSummarisePackages;


            if (pTrans != null) {
                SdhMonthRates SRV = new SdhMonthRates();

                foreach (SdhTransaction.sTransDispInfo T in pTrans) {
                    // Product rows have Date, Description, net and inclusive price, then the
                    // currency cell: five cells, matching the header.
                    if (T.mProductID > 0) {
                        result += "<tr>";
                        result += getTableData(T.mDateEffectiveShort, true, "left", 1);

                        string desc = "";

                        if ((T.mPackageID < 0) || ShowAll || ShowSummary) {
                            if (T.mPackageID > 0) {
                                int transProductTypeID = SdlCache.GetProductTypeID(T.mProductID);

                                if (SRV.mRateVals == null || SRV.mRateVals[0].mRateNameID != T.mPackageID) {
                                    SRV.Load(T.mPackageID, T.mDateEffective.Month, T.mDateEffective.Year);
                                }

                                string tempDesc = "";

                                if (T.mPackageID > 1 && mayShowPackageDetails(pHTMLDocType)) {
                                    if (SdlCache.IsTypeNonAccommodation(transProductTypeID)) {
                                        tempDesc = SRV.mRateVals.FirstOrDefault(p => p.mProductID == T.mProductID).mInvoiceDescription;
                                    } else {
                                        tempDesc = SRV.mRateVals.FirstOrDefault(p => p.mProductTypeID == transProductTypeID).mInvoiceDescription;
                                    }
                                }

                                if (!string.IsNullOrEmpty(tempDesc)) {
                                    desc += "<b>" + htmlText(T.mDescription) + "</b><br>";
                                    desc += tempDesc;
                                } else {
                                    desc += htmlText(T.mDescription);
                                }
                            } else {
                                desc += htmlText(T.mDescription);
                            }
                        } else {
                            String myPackDetails = "";
                            if (mayShowPackageDetails(pHTMLDocType) && SdlCache.RateNames != null) {
                                foreach (SdhRateName X in SdlCache.RateNames) {
                                    if (X.RateNameID == T.mRateNameID) {
                                        if (X.IsPackage) {
                                            if (!string.IsNullOrEmpty(X.PackageDetails)) {
                                                myPackDetails = X.PackageDetails;
                                                break;
                                            }
                                        }
                                    }
                                }
                            }

                            if (myPackDetails.Length > 0) {
                                desc += "<b>" + htmlText(T.mDescription) + "</b><br>";
                                desc += myPackDetails;
                            } else {
                                desc += htmlText(T.mDescription);
                            }
                        }

                        if (mShowLocalRates) {
                            result += getTableData(desc, true, "left", 1);
                            result += getTableData((SdlCache.FormatToCurrencyString(T.mAmount - T.mTax)), true, "right", 1);
                            // Inclusive price here adds levies to the amount. The net column
                            // leaves levies out entirely.
                            result += getTableData(SdlCache.FormatToCurrencyString(T.mAmount + T.mLevies), true, "right", 1);
                        } else {
                            result += getTableData(desc, true, "left", 1);
                            result += getTableData("&nbsp;", false, "left", 1);
                        }
                        if (mActiveVenue.ActivateForeignCurrency) {
                            result += getTableData(getExchangeVlaue(T.mAmount + T.mLevies), true, "right", 1);
                        } else {
                            result += getTableData("", false, "right", 1);
                        }
                        // Net excludes tax and levies while tT4 includes both, so the two
                        // sub-total figures differ by tax plus levies: 100 and 126.50 for the
                        // earlier example.
                        tT1 += T.mAmount - T.mTax;
                        tT2 += T.mLevies - T.mLevyTaxes;
                        tT3 += T.mTax + T.mLevyTaxes;
                        tT4 += T.mAmount + T.mLevies;
                        ShowAcc = true;
                        result += "</tr>";
                    }
                }

                if (ShowAcc && mActiveVenue.ShowSubTotals) {
                    result += "<tr>";
                    if (mShowLocalRates) {
                        result = result + "<th colspan=\"1\" style=\"background-color:" + colourHeader + "\"></th>";
                        result = result + "<th style=\"text-align:right; background-color:" + colourHeader + "\">Sub-Total</th>";
                        // The sub-total row shows net under Price (Excl) and gross under Price
                        // (Incl), after a blank cell and the label.
                        result = result + "<th style=\"background-color:" + colourHeader + "; text-align:right; font-family: Arial, Helvetica, sans-serif; vertical-align:middle;><span style=\"color:" + colourHeader + "\">" + SdlCache.FormatToCurrencyString(tT1) + "</span></th>";
                        result = result + "<th style=\"background-color:" + colourHeader + "; text-align:right; font-family: Arial, Helvetica, sans-serif; vertical-align:middle;><span style=\"color:" + colourHeader + "\">" + SdlCache.FormatToCurrencyString(tT4) + "</span></th>";
                    } else {
                        result = result + "<th colspan=\"2\" style=\"background-color:" + colourHeader + "\"></th>";
                        result = result + "<th style=\"text-align:right; background-color:" + colourHeader + "\">Sub-Total</th>";
                    }
                    if (mActiveVenue.ActivateForeignCurrency) {
                        result = result + "<th style=\"background-color:" + colourHeader + "; text-align:right; font-family: Arial, Helvetica, sans-serif; vertical-align:middle;><span style=\"color:" + colourHeader + "\">" + getExchangeVlaue(tT4) + "</span></th>";
                    } else {
                        result = result + "<th style=\"background-color:" + colourHeader + "\"></th>";
                    }
                    result += "</tr>";
                } else {
                    result += "<tr>";
                    result += "</tr>";
                }
                if (ShowAcc) {
                    result += "<tr>";
                    // Spacer spans 5 columns, the widest layout of this table.
                    result += getTableData("&nbsp;", false, "left", 5);
                    result += "</tr>";
                }
            }

            if (pTrans != null) {
                SdhMonthRates SRV = new SdhMonthRates();

                foreach (SdhTransaction.sTransDispInfo T in pTrans) {
                    // The expense and payment passes keep the order of getTransactionsPDF: all
                    // expenses first, then all payments.
                    if (T.mExpenseTypeID > 0) {
                        result += "<tr>";

                        if (T.mExpenseTypeID > 0) {
                            result += getTableData(T.mDateEffectiveShort, true, "left", 1);
                        }

                        string desc = "";

                        if ((T.mPackageID < 0) || ShowAll || ShowSummary) {
                            if (T.mPackageID > 0) {
                                int transProductTypeID = SdlCache.GetProductTypeID(T.mProductID);

                                if (SRV.mRateVals == null || SRV.mRateVals[0].mRateNameID != T.mPackageID) {
                                    SRV.Load(T.mPackageID, T.mDateEffective.Month, T.mDateEffective.Year);
                                }

                                string tempDesc = "";

                                if (mayShowPackageDetails(pHTMLDocType) && T.mLevyID <= 0) {
                                    if (SdlCache.IsTypeNonAccommodation(transProductTypeID)) {
                                        tempDesc = SRV.mRateVals.FirstOrDefault(p => p.mProductID == T.mProductID).mInvoiceDescription;
                                    } else {
                                        tempDesc = SRV.mRateVals.FirstOrDefault(p => p.mProductTypeID == transProductTypeID).mInvoiceDescription;
                                    }
                                }

                                if (!string.IsNullOrEmpty(tempDesc)) {
                                    desc += "<b>" + htmlText(T.mDescription) + "</b><br>";
                                    desc += tempDesc;
                                } else {
                                    desc += htmlText(T.mDescription);
                                }
                            } else {
                                desc += htmlText(T.mDescription);
                            }
                        } else {
                            String myPackDetails = "";
                            if (mayShowPackageDetails(pHTMLDocType) && T.mLevyID <= 0 && SdlCache.RateNames != null) {
                                foreach (SdhRateName X in SdlCache.RateNames) {
                                    if (X.RateNameID == T.mRateNameID) {
                                        if (X.IsPackage) {
                                            if (!string.IsNullOrEmpty(X.PackageDetails)) {
                                                myPackDetails = X.PackageDetails;
                                                break;
                                            }
                                        }
                                    }
                                }
                            }

                            if (myPackDetails.Length > 0) {
                                desc += "<b>" + htmlText(T.mDescription) + "</b><br>";
                                desc += myPackDetails;
                            } else {
                                desc += htmlText(T.mDescription);
                            }
                        }

                        if (mShowLocalRates) {
                            result += getTableData(desc, true, "left", 1);
                            result += getTableData((SdlCache.FormatToCurrencyString(T.mAmount - T.mTax)), true, "right", 1);
                            // The expense inclusive price is the plain amount, since expenses
                            // carry no levies.
                            result += getTableData(SdlCache.FormatToCurrencyString(T.mAmount), true, "right", 1);
                        } else {
                            result += getTableData(desc, true, "left", 1);
                            result += getTableData("&nbsp;", false, "left", 1);
                        }
                        if (mActiveVenue.ActivateForeignCurrency) {
                            result += getTableData(getExchangeVlaue(T.mAmount), true, "right", 1);
                        } else {
                            result += getTableData("", false, "right", 1);
                        }

                        tP1 += T.mAmount - T.mTax;
                        tP2 += T.mTax;
                        tP3 += T.mAmount;

                        tAcc1 += T.mAmount - T.mTax;


                        ShowExp = true;
                        result += "</tr>";
                    }
                }

                foreach (SdhTransaction.sTransDispInfo T in pTrans) {
                    if (T.mPaymentTypeID > 0) {
                        result += "<tr>";

                        if (T.mPaymentTypeID > 0) {
                            result += getTableData(T.mBankDateShort, true, "left", 1);
                        } else {
                            result += getTableData(T.mDateEffectiveShort, true, "left", 1);
                        }

                        string desc = "";

                        if ((T.mPackageID < 0) || ShowAll || ShowSummary) {
                            if (T.mPackageID > 0) {
                                int transProductTypeID = SdlCache.GetProductTypeID(T.mProductID);

                                if (SRV.mRateVals == null || SRV.mRateVals[0].mRateNameID != T.mPackageID) {
                                    SRV.Load(T.mPackageID, T.mDateEffective.Month, T.mDateEffective.Year);
                                }

                                string tempDesc = "";

                                if (mayShowPackageDetails(pHTMLDocType) && T.mLevyID <= 0) {
                                    if (SdlCache.IsTypeNonAccommodation(transProductTypeID)) {
                                        tempDesc = SRV.mRateVals.FirstOrDefault(p => p.mProductID == T.mProductID).mInvoiceDescription;
                                    } else {
                                        tempDesc = SRV.mRateVals.FirstOrDefault(p => p.mProductTypeID == transProductTypeID).mInvoiceDescription;
                                    }
                                }

                                if (!string.IsNullOrEmpty(tempDesc)) {
                                    desc += "<b>" + htmlText(T.mDescription) + "</b><br>";
                                    desc += tempDesc;
                                } else {
                                    desc += htmlText(T.mDescription);
                                }
                            } else {
                                desc += htmlText(T.mDescription);
                            }
                        } else {
                            String myPackDetails = "";
                            if (mayShowPackageDetails(pHTMLDocType) && T.mLevyID <= 0 && SdlCache.RateNames != null) {
                                foreach (SdhRateName X in SdlCache.RateNames) {
                                    if (X.RateNameID == T.mRateNameID) {
                                        if (X.IsPackage) {
                                            if (!string.IsNullOrEmpty(X.PackageDetails)) {
                                                myPackDetails = X.PackageDetails;
                                                break;
                                            }
                                        }
                                    }
                                }
                            }

                            if (myPackDetails.Length > 0) {
                                desc += "<b>" + htmlText(T.mDescription) + "</b><br>";
                                desc += myPackDetails;
                            } else {
                                desc += htmlText(T.mDescription);
                            }
                        }

                        if (mShowLocalRates) {
                            result += getTableData(desc, true, "left", 1);
                            result += getTableData((SdlCache.FormatToCurrencyString(T.mAmount - T.mTax)), true, "right", 1);
                            result += getTableData(SdlCache.FormatToCurrencyString(T.mAmount), true, "right", 1);
                        } else {
                            result += getTableData(desc, true, "left", 1);
                            result += getTableData("&nbsp;", false, "left", 1);
                        }
                        if (mActiveVenue.ActivateForeignCurrency) {
                            result += getTableData(getExchangeVlaue(T.mAmount), true, "right", 1);
                        } else {
                            result += getTableData("", false, "right", 1);
                        }

                        // tPay3 becomes the Payments line of the summary.
                        tPay1 += T.mAmount - T.mTax;
                        tPay2 += T.mTax;
                        tPay3 += T.mAmount;

                        ShowExp = true;
                        result += "</tr>";
                    }
                }

                tSubT1 += tP1 + tPay1;
                tSubT2 += tP2 + tPay2;
                // tSubT2, the expense and payment tax, has no column here but still enters tSub1
                // below.
                tSubT3 += tPay3 + tP3;

                if (ShowExp && mActiveVenue.ShowSubTotals) {
                    result += "<tr>";
                    if (mShowLocalRates) {
                        result = result + "<th colspan=\"1\" style=\"background-color:" + colourHeader + "\"></th>";
                        result = result + "<th colspan=\"1\" style=\"font-style: bold; text-align:right; background-color:" + colourHeader + "\">Sub-Total</th>";
                        result = result + "<th style=\"background-color:" + colourHeader + "; text-align:right; font-family: Arial, Helvetica, sans-serif; vertical-align:middle;><span style=\"color:" + colourHeader + "\">" + SdlCache.FormatToCurrencyString(tSubT1) + "</span></th>";
                        // Net goes under Price (Excl) and gross under Price (Incl), matching the
                        // product sub-total.
                        result = result + "<th style=\"background-color:" + colourHeader + "; text-align:right; font-family: Arial, Helvetica, sans-serif; vertical-align:middle;><span style=\"color:" + colourHeader + "\">" + SdlCache.FormatToCurrencyString(tSubT3) + "</span></th>";
                    } else {
                        result = result + "<th colspan=\"2\" style=\"background-color:" + colourHeader + "\"></th>";
                        result = result + "<th style=\"font-style: bold; text-align:right; background-color:" + colourHeader + "\">Sub-Total</th>";
                    }
                    if (mActiveVenue.ActivateForeignCurrency) {
                        result = result + "<th style=\"background-color:" + colourHeader + "; text-align:right; font-family: Arial, Helvetica, sans-serif; vertical-align:middle;><span style=\"color:" + colourHeader + "\">" + getExchangeVlaue(tSubT3) + "</span></th>";
                    } else {
                        result = result + "<th style=\"background-color:" + colourHeader + "\"></th>";
                    }
                    result += "</tr>";
                } else {
                    result += "<tr>";
                    result += "</tr>";
                }
            }

            // The balance is product gross with levies plus expenses and payments, as in
            // getTransactionsPDF.
            tTotal += tT4 + tSubT3;

            result += "<tr>";
            if (mShowLocalRates) {
                // Two blank columns, the label, the value and the currency cell make five cells,
                // one per header column.
                result = result + "<th colspan=\"2\" style=\"border-top:solid; background-color:" + colourHeader + "\"></th>";
                result = result + "<th style=\"background-color:" + colourHeader + "; text-align:right; font-family: Arial, Helvetica, sans-serif; vertical-align:middle; border-top:solid; border-bottom:solid;><span style=\"color:" + colourHeader + "\">Balance</span></th>";
                result = result + "<th style=\"background-color:" + colourHeader + "; text-align:right; font-family: Arial, Helvetica, sans-serif; vertical-align:middle; border-top:solid; border-bottom:solid;><span style=\"color:" + colourHeader + "\">" + SdlCache.FormatToCurrencyString(tTotal) + "</span></th>";
            } else {
                result = result + "<th colspan=\"2\" style=\"border-top:solid; background-color:" + colourHeader + "\"></th>";
                result = result + "<th style=\"background-color:" + colourHeader + "; text-align:right; font-family: Arial, Helvetica, sans-serif; vertical-align:middle; border-top:solid; border-bottom:solid;><span style=\"color:" + colourHeader + "\">Balance</span></th>";
            }
            if (mActiveVenue.ActivateForeignCurrency) {
                result = result + "<th style=\"background-color:" + colourHeader + "; text-align:right; font-family: Arial, Helvetica, sans-serif; vertical-align:middle; border-top:solid; border-bottom:solid;><span style=\"color:" + colourHeader + "\">" + getExchangeVlaue(tTotal) + "</span></th>";
            } else {
                result = result + "<th style=\"background-color:" + colourHeader + "\"></th>";
            }
            result += "</tr>";

            if (mActiveVenue.ShowSummary) {
                result += "<tr>";
                if (mShowLocalRates) {
                    result = result + "<th colspan=\"2\" style=\"background-color:" + colourHeader + "\"></th>";
                    result = result + "<th style=\"background-color:" + colourHeader + "; text-align:right; font-family: Arial, Helvetica, sans-serif; vertical-align:middle;><span style=\"color:" + colourHeader + "\">Sales Excl</span></th>";
                    result = result + "<th style=\"background-color:" + colourHeader + "; text-align:right; font-family: Arial, Helvetica, sans-serif; vertical-align:middle;><span style=\"color:" + colourHeader + "\">" + SdlCache.FormatToCurrencyString(tT1) + "</span></th>";
                } else {
                    result = result + "<th colspan=\"2\" style=\"background-color:" + colourHeader + "\"></th>";
                    result = result + "<th style=\"background-color:" + colourHeader + "; text-align:right; font-family: Arial, Helvetica, sans-serif; vertical-align:middle;><span style=\"color:" + colourHeader + "\">Sales Excl</span></th>";
                }
                if (mActiveVenue.ActivateForeignCurrency) {
                    result = result + "<th style=\"background-color:" + colourHeader + "; text-align:right; font-family: Arial, Helvetica, sans-serif; vertical-align:middle;><span style=\"color:" + colourHeader + "\">" + getExchangeVlaue(tT1) + "</span></th>";
                } else {
                    result = result + "<th style=\"background-color:" + colourHeader + "\"></th>";
                }
                result += "</tr>";

                result += "<tr>";
                if (mShowLocalRates) {
                    // One blank cell and a two-column label give the same five-cell width as the
                    // other summary rows.
                    result = result + "<th colspan=\"1\" style=\"background-color:" + colourHeader + "\"></th>";
                    result = result + "<th colspan=\"2\" style=\"background-color:" + colourHeader + "; text-align:right; font-family: Arial, Helvetica, sans-serif; vertical-align:middle;><span style=\"color:" + colourHeader + "\">Expenses Excl</span></th>";
                    result = result + "<th style=\"background-color:" + colourHeader + "; text-align:right; font-family: Arial, Helvetica, sans-serif; vertical-align:middle;><span style=\"color:" + colourHeader + "\">" + SdlCache.FormatToCurrencyString(tAcc1) + "</span></th>";
                } else {
                    result = result + "<th colspan=\"2\" style=\"background-color:" + colourHeader + "\"></th>";
                    result = result + "<th style=\"background-color:" + colourHeader + "; text-align:right; font-family: Arial, Helvetica, sans-serif; vertical-align:middle;><span style=\"color:" + colourHeader + "\">Expenses Excl</span></th>";
                }
                if (mActiveVenue.ActivateForeignCurrency) {
                    result = result + "<th style=\"background-color:" + colourHeader + "; text-align:right; font-family: Arial, Helvetica, sans-serif; vertical-align:middle;><span style=\"color:" + colourHeader + "\">" + getExchangeVlaue(tAcc1) + "</span></th>";
                } else {
                    result = result + "<th style=\"background-color:" + colourHeader + "\"></th>";
                }
                result += "</tr>";

                if (pTrans != null) {
                    Levy lL;
                    List<Levy> Levies = new List<Levy>();
                    List<int> LevesUsed = new List<int>();

                    foreach (SdhTransaction.sTransDispInfo T2 in pTrans) {
                        // The levy list is built exactly as in getTransactionsPDF, and here its
                        // rows appear only in the summary.
                        foreach (SdhTransaction A in T2.mTransacts) {
                            if (A.LevyID > 0 && !LevesUsed.Contains(A.LevyID)) {
                                lL = new Levy();
                                lL.LevyID = A.LevyID;
                                LevesUsed.Add(A.LevyID);
                                foreach (SdhTransaction.sTransDispInfo T3 in pTrans) {
                                    foreach (SdhTransaction X in T3.mTransacts) {
                                        if (X.LevyID == A.LevyID) {
                                            lL.Amount += X.Amount;
                                            lL.Amount -= X.Tax1;
                                            lL.LevyTax += X.Tax1;
                                        }
                                    }
                                }
                                if (lL.Amount > 0) {
                                    Levies.Add(lL);
                                }
                            }
                        }
                    }

                    foreach (Levy L in Levies) {
                        result += "<tr style=\"font-weight: bold;\">";
                        if (mShowLocalRates) {
                            // One blank cell, the name over two columns and the net make four
                            // cells before the currency cell.
                            result += getTableData("&nbsp;", false, "right", 1);
                            result += getTableData2(SdhLevies.GetLevyName(L.LevyID), false, "right", 2);
                            result += getTableData((SdlCache.FormatToCurrencyString(L.Amount)), true, "right", 1);
                        } else {
                            result += getTableData2("&nbsp;", false, "right", 2);
                            result += getTableData(SdhLevies.GetLevyName(L.LevyID), false, "right", 1);
                        }
                        if (mActiveVenue.ActivateForeignCurrency) {
                            result += getTableData(getExchangeVlaue((L.Amount)), true, "right", 1);
                        } else {
                            result += getTableData("", false, "right", 1);
                        }

                        tL1 += L.Amount;
                        tL2 += L.LevyTax;

                        ShowAcc = true;
                        result += "</tr>";
                    }
                }

                // The summary arithmetic is identical to getTransactionsPDF, so the same inputs
                // give the same tax, sub-total and balance, even though this table has no tax
                // column.
                tSub1 += tT3 + tSubT2;
                tSub2 += tT1 + tAcc1 + tL1 + tSub1;
                tSub3 += tSub2 + tPay3;

                if (tSub1 > 0) {
                    result += "<tr>";
                    if (mShowLocalRates) {
                        result = result + "<th colspan=\"2\" style=\"background-color:" + colourHeader + "\"></th>";
                        result = result + "<th style=\"background-color:" + colourHeader + "; text-align:right; font-family: Arial, Helvetica, sans-serif; vertical-align:middle;><span style=\"color:" + colourHeader + "\">" + SdlCache.GetDefaultTaxName() + "</span></th>";
                        result = result + "<th style=\"background-color:" + colourHeader + "; text-align:right; font-family: Arial, Helvetica, sans-serif; vertical-align:middle;><span style=\"color:" + colourHeader + "\">" + SdlCache.FormatToCurrencyString(tSub1) + "</span></th>";
                    } else {
                        result = result + "<th colspan=\"2\" style=\"background-color:" + colourHeader + "\"></th>";
                        result = result + "<th style=\"background-color:" + colourHeader + "; text-align:right; font-family: Arial, Helvetica, sans-serif; vertical-align:middle;><span style=\"color:" + colourHeader + "\">" + SdlCache.GetDefaultTaxName() + "</span></th>";
                    }
                    if (mActiveVenue.ActivateForeignCurrency) {
                        result = result + "<th style=\"background-color:" + colourHeader + "; text-align:right; font-family: Arial, Helvetica, sans-serif; vertical-align:middle;><span style=\"color:" + colourHeader + "\">" + getExchangeVlaue(tSub1) + "</span></th>";
                    } else {
                        result = result + "<th style=\"background-color:" + colourHeader + "\"></th>";
                    }
                    result += "</tr>";
                } else {
                    result += "<tr>";
                    result += "</tr>";
                }

                result += "<tr>";
                if (mShowLocalRates) {
                    result = result + "<th colspan=\"2\" style=\"background-color:" + colourHeader + "\"></th>";
                    result = result + "<th style=\"background-color:" + colourHeader + "; text-align:right; font-family: Arial, Helvetica, sans-serif; vertical-align:middle; border-top:solid;><span style=\"color:" + colourHeader + "\">Sub-Total </ span ></ th > ";
                    result = result + "<th style=\"background-color:" + colourHeader + "; text-align:right; font-family: Arial, Helvetica, sans-serif; vertical-align:middle; border-top:solid;><span style=\"color:" + colourHeader + "\">" + SdlCache.FormatToCurrencyString(tSub2) + "</span></th>";
                } else {
                    result = result + "<th colspan=\"2\" style=\"background-color:" + colourHeader + "\"></th>";
                    result = result + "<th style=\"background-color:" + colourHeader + "; text-align:right; font-family: Arial, Helvetica, sans-serif; vertical-align:middle; border-top:solid;><span style=\"color:" + colourHeader + "\">Sub-Total </ span ></ th > ";
                }
                if (mActiveVenue.ActivateForeignCurrency) {
                    result = result + "<th style=\"background-color:" + colourHeader + "; text-align:right; font-family: Arial, Helvetica, sans-serif; vertical-align:middle; border-top:solid;><span style=\"color:" + colourHeader + "\">" + getExchangeVlaue(tSub2) + "</span></th>";
                } else {
                    result = result + "<th style=\"background-color:" + colourHeader + "\"></th>";
                }
                result += "</tr>";

                result += "<tr>";
                if (mShowLocalRates) {
                    result = result + "<th colspan=\"2\" style=\"background-color:" + colourHeader + "\"></th>";
                    result = result + "<th style=\"background-color:" + colourHeader + "; text-align:right; font-family: Arial, Helvetica, sans-serif; vertical-align:middle; border-bottom:solid;><span style=\"color:" + colourHeader + "\">Payments</ span ></ th > ";
                    result = result + "<th style=\"background-color:" + colourHeader + "; text-align:right; font-family: Arial, Helvetica, sans-serif; vertical-align:middle; border-bottom:solid;><span style=\"color:" + colourHeader + "\">" + SdlCache.FormatToCurrencyString(tPay3) + "</span></th>";
                } else {
                    result = result + "<th colspan=\"2\" style=\"background-color:" + colourHeader + "\"></th>";
                    result = result + "<th style=\"background-color:" + colourHeader + "; text-align:right; font-family: Arial, Helvetica, sans-serif; vertical-align:middle; border-bottom:solid;><span style=\"color:" + colourHeader + "\">Payments</ span ></ th > ";
                }
                if (mActiveVenue.ActivateForeignCurrency) {
                    result = result + "<th style=\"background-color:" + colourHeader + "; text-align:right; font-family: Arial, Helvetica, sans-serif; vertical-align:middle; border-bottom:solid;><span style=\"color:" + colourHeader + "\">" + getExchangeVlaue(tPay3) + "</span></th>";
                } else {
                    result = result + "<th style=\"background-color:" + colourHeader + "\"></th>";
                }
                result += "</tr>";

                result += "<tr>";
                if (mShowLocalRates) {
                    result = result + "<th colspan=\"2\" style=\"background-color:" + colourHeader + "\"></th>";
                    result = result + "<th style=\"background-color:" + colourHeader + "; text-align:right; font-family: Arial, Helvetica, sans-serif; vertical-align:middle; border-bottom:solid;><span style=\"color:" + colourHeader + "\">Balance</span></th>";
                    result = result + "<th style=\"background-color:" + colourHeader + "; text-align:right; font-family: Arial, Helvetica, sans-serif; vertical-align:middle; border-bottom:solid;><span style=\"color:" + colourHeader + "\">" + SdlCache.FormatToCurrencyString(tSub3) + "</span></th>";
                } else {
                    result = result + "<th colspan=\"2\" style=\"background-color:" + colourHeader + "\"></th>";
                    result = result + "<th style=\"background-color:" + colourHeader + "; text-align:right; font-family: Arial, Helvetica, sans-serif; vertical-align:middle; border-bottom:solid;><span style=\"color:" + colourHeader + "\">Balance</span></th>";
                }
                if (mActiveVenue.ActivateForeignCurrency) {
                    result = result + "<th style=\"background-color:" + colourHeader + "; text-align:right; font-family: Arial, Helvetica, sans-serif; vertical-align:middle; border-bottom:solid;><span style=\"color:" + colourHeader + "\">" + getExchangeVlaue(tSub3) + "</span></th>";
                } else {
                    result = result + "<th style=\"background-color:" + colourHeader + "\"></th>";
                }
                result += "</tr>";
            }

            result += "</tbody>";
            result += "</table>";

            return result;
        }

        /// <summary>
        /// Running total for one levy across a document: net amount (gross minus tax) and its tax.
        /// </summary>
        struct Levy {
            public int LevyID;
            /// <summary>
            /// Amount holds levy gross minus tax, summed over every detail with this levy id. As a
            /// struct, new Levy() starts with zero id, amount and tax.
            /// </summary>
            public decimal Amount;
            public decimal LevyTax;
        }

        /// <summary>
        /// Builds the venue message block for [Messages]: the message for the document type, then
        /// ESD details, banking details and cancellation policy. Sections are separated by double
        /// breaks, and newlines are turned into &lt;br&gt;.
        /// </summary>
        string getMessages(Enums.HTMLDocType pHTMLDocType, SdhReservation pRes, int pInvoiceID) {
            string result = "";
            // usedComma records that something has been written, so each later section is preceded
            // by two line breaks.
            bool usedComma = false;

            // Only the message for the given document type is added; types not listed add nothing
            // here but can still get ESD, banking and cancellation sections.
            switch (pHTMLDocType) {
                case Enums.HTMLDocType.TaxInvoice:
                case Enums.HTMLDocType.CasualTaxInvoice:
                    if (mActiveVenue.InvoiceMessage != null) {
                        // usedComma is always false at this point. The check keeps every section
                        // written the same way.
                        if (usedComma) {
                            result += "<br>";
                            result += "<br>";
                        }
                        usedComma = true;
                        // Venue messages are inserted as entered, without encoding, so any markup
                        // in them renders.
                        result += mActiveVenue.InvoiceMessage;
                    }
                    break;
                case Enums.HTMLDocType.ProFormaInvoice:
                case Enums.HTMLDocType.CasualProFormaInvoice:
                    if (mActiveVenue.ProFormaMessage != null) {
                        if (usedComma) {
                            result += "<br>";
                            result += "<br>";
                        }
                        usedComma = true;
                        result += mActiveVenue.ProFormaMessage;
                    }
                    break;
                case Enums.HTMLDocType.DepositInvoice:
                    if (mActiveVenue.DepositMessage != null) {
                        // The deposit amount and date come from the reservation, which this method
                        // reads only for deposit invoices.
                        decimal depAmount = pRes.DepositAmount;
                        DateTime depDate = pRes.DepositDate;

                        string depMess = mActiveVenue.DepositMessage;

                        // Fills #amount# with the venue symbol, a space and two decimals, for
                        // example "R 1500.00". #date# is filled with the full weekday date.
                        depMess = depMess.Replace("#amount#", depAmount.ToString(mActiveVenue.CurrencySymbol + " 0.00"));
                        // The date placeholder is filled with the weekday, two-digit day, month
                        // name and four-digit year.
                        depMess = depMess.Replace("#date#", depDate.ToString("dddd dd MMMM yyyy"));

                        if (usedComma) {
                            result += "<br>";
                            result += "<br>";
                        }
                        usedComma = true;
                        result += depMess;
                    }
                    break;
                case Enums.HTMLDocType.Waitlist:
                    if (mActiveVenue.WaitlistMessage != null) {
                        if (usedComma) {
                            result += "<br>";
                            result += "<br>";
                        }
                        usedComma = true;
                        result += mActiveVenue.WaitlistMessage;
                    }
                    break;
                case Enums.HTMLDocType.Quotation:
                    if (mActiveVenue.QuotationMessage != null) {
                        if (usedComma) {
                            result += "<br>";
                            result += "<br>";
                        }
                        usedComma = true;
                        result += mActiveVenue.QuotationMessage;
                    }
                    break;
                default:
                    break;
            }

            // ESD details are added only for a saved invoice when the venue's ESD is active with
            // device id 2.
            if (pInvoiceID > 0) {
                // An SdhInvoice is constructed from the id whenever a positive id is passed,
                // before the ESD switches are checked.
                SdhInvoice tempInvoice = new SdhInvoice(pInvoiceID);

                if (mActiveVenue.ESDActive
                        && mActiveVenue.ESDDeviceID == 2 /* Only send invoice data if ESD device ID is equal to 2 */
                        && tempInvoice != null) {

                    if (usedComma) {
                        result += "<br>";
                        result += "<br>";
                    }
                    usedComma = true;

                    // Each line is added only if its value is present.
                    string esdMessage = "<b>ESD Information</b>";

                    if (!string.IsNullOrEmpty(mActiveVenue.ESDTerminalID)) {
                        // A tab separates each label from its value; in HTML it renders as
                        // ordinary white space.
                        esdMessage += "<br/>Terminal ID :\t" + mActiveVenue.ESDTerminalID;
                    }

                    if (!string.IsNullOrEmpty(tempInvoice.ESDInvoiceCode)) {
                        esdMessage += "<br/>Invoice Code :\t" + tempInvoice.ESDInvoiceCode;
                    }

                    if (!string.IsNullOrEmpty(tempInvoice.ESDInvoiceNumber)) {
                        esdMessage += "<br/>Invoice Num :\t" + tempInvoice.ESDInvoiceNumber;
                    }

                    if (!string.IsNullOrEmpty(tempInvoice.FiscalCode)) {
                        esdMessage += "<br/>Fiscal Code :\t" + tempInvoice.FiscalCode;
                    }

                    if (esdMessage != null && esdMessage != "ESD Information") { result += esdMessage; }
                }
            }

            // The banking heading is written whenever the document type allows it, even if no bank
            // fields are set.
            if (mayShowBankingDetails(pHTMLDocType)) {
                if (usedComma) {
                    result += "<br>";
                    result += "<br>";
                }
                usedComma = true;

                string bankdetails = "<b>Banking Details</b>";
                // Each banking line is added only when its venue field has text.
                if (!string.IsNullOrEmpty(mActiveVenue.BankAccountHolder)) { bankdetails += "<br/>Account Holder :\t" + mActiveVenue.BankAccountHolder; }
                if (!string.IsNullOrEmpty(mActiveVenue.BankName)) { bankdetails += "<br/>Bank Name :\t" + mActiveVenue.BankName; }
                if (!string.IsNullOrEmpty(mActiveVenue.BankBranchName)) { bankdetails += "<br/>Branch :\t" + mActiveVenue.BankBranchName; }
                if (!string.IsNullOrEmpty(mActiveVenue.BankBranchCode)) { bankdetails += "<br/>Branch Code :\t" + mActiveVenue.BankBranchCode; }
                if (!string.IsNullOrEmpty(mActiveVenue.BankAccountNumber)) { bankdetails += "<br/>Account Number :\t" + mActiveVenue.BankAccountNumber; }
                if (!string.IsNullOrEmpty(mActiveVenue.BankSwiftCode)) { bankdetails += "<br/>Swift Code :\t" + mActiveVenue.BankSwiftCode; }

                if (bankdetails != null && bankdetails != "Banking Details") { result += bankdetails; }
            }

            // The policy needs both the document switch and non-null policy text; an empty policy
            // string still writes the heading.
            if (mayShowCancellationPolicy(pHTMLDocType) && mActiveVenue.CancellationPolicy != null) {
                if (usedComma) {
                    result += "<br>";
                    result += "<br>";
                }
                usedComma = true;
                // The policy follows its bold heading on a new line and is inserted without
                // encoding.
                result += "<b>Cancellation Policy</b><br/>" + mActiveVenue.CancellationPolicy;
            }

            // The replacement runs last so newlines in venue-entered messages and policy render as
            // line breaks.
            return result.Replace("\n", "<br>");
        }

        /// <summary>
        /// Each document type has its own venue switch. Casual invoices share the switches of their
        /// non-casual type. Any other type returns false.
        /// </summary>
        bool mayShowBankingDetails(Enums.HTMLDocType pHTMLDocType) {
            // Each && pair binds before the ||, so each line pairs one document type with its own
            // switch, and the first true pair makes the whole test true.
            if (pHTMLDocType == Enums.HTMLDocType.DepositInvoice && mActiveVenue.DepositBanking ||
                pHTMLDocType == Enums.HTMLDocType.ProFormaInvoice && mActiveVenue.ProFormaBanking ||
                pHTMLDocType == Enums.HTMLDocType.CasualProFormaInvoice && mActiveVenue.ProFormaBanking ||
                pHTMLDocType == Enums.HTMLDocType.Quotation && mActiveVenue.QuotationBanking ||
                pHTMLDocType == Enums.HTMLDocType.TaxInvoice && mActiveVenue.InvoiceBanking ||
                pHTMLDocType == Enums.HTMLDocType.CasualTaxInvoice && mActiveVenue.InvoiceBanking ||
                pHTMLDocType == Enums.HTMLDocType.Waitlist && mActiveVenue.WaitlistBanking) {
                return true;
            }
            // Statements and any document type not listed always get false.
            return false;
        }

        /// <summary>
        /// Same mapping as banking details, using the cancellation switches.
        /// </summary>
        bool mayShowCancellationPolicy(Enums.HTMLDocType pHTMLDocType) {
            // CasualProFormaInvoice and CasualTaxInvoice reuse the ProForma and Invoice cancel
            // switches.
            if (pHTMLDocType == Enums.HTMLDocType.DepositInvoice && mActiveVenue.DepositCancel ||
                pHTMLDocType == Enums.HTMLDocType.ProFormaInvoice && mActiveVenue.ProFormaCancel ||
                pHTMLDocType == Enums.HTMLDocType.CasualProFormaInvoice && mActiveVenue.ProFormaCancel ||
                pHTMLDocType == Enums.HTMLDocType.Quotation && mActiveVenue.QuotationCancel ||
                pHTMLDocType == Enums.HTMLDocType.TaxInvoice && mActiveVenue.InvoiceCancel ||
                pHTMLDocType == Enums.HTMLDocType.CasualTaxInvoice && mActiveVenue.InvoiceCancel ||
                pHTMLDocType == Enums.HTMLDocType.Waitlist && mActiveVenue.WaitlistCancel) {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Same mapping, using the package-detail switches. It controls whether package
        /// descriptions are added to line descriptions.
        /// </summary>
        bool mayShowPackageDetails(Enums.HTMLDocType pHTMLDocType) {
            // When this is false the renderers skip both the per-product and the rate-name package
            // text, so lines show only their own encoded description.
            if (pHTMLDocType == Enums.HTMLDocType.DepositInvoice && mActiveVenue.DepositPackage ||
                pHTMLDocType == Enums.HTMLDocType.ProFormaInvoice && mActiveVenue.ProFormaPackage ||
                pHTMLDocType == Enums.HTMLDocType.CasualProFormaInvoice && mActiveVenue.ProFormaPackage ||
                pHTMLDocType == Enums.HTMLDocType.Quotation && mActiveVenue.QuotationPackage ||
                pHTMLDocType == Enums.HTMLDocType.TaxInvoice && mActiveVenue.InvoicePackage ||
                pHTMLDocType == Enums.HTMLDocType.CasualTaxInvoice && mActiveVenue.InvoicePackage ||
                pHTMLDocType == Enums.HTMLDocType.Waitlist && mActiveVenue.WaitlistPackage) {
                return true;
            }
            return false;
        }
    }
}
