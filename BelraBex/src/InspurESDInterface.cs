using Newtonsoft.Json.Linq;
using SBase;
using System;
using System.Collections.Generic;
using System.IO.Ports;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;

namespace BelraBex
{
    /// <summary>
    /// Holds no state of its own. Every method is static, and each call builds its own request and
    /// connection, so calls share only the venue settings and database records they read and write.
    /// </summary>
    public class InspurESDInterface
    {
        /// <summary>
        /// Chooses the transport passed down to doRequest. Both public entry points fix it to
        /// Network, and doRequest only sends anything for Network, so Serial always yields an empty
        /// reply.
        /// </summary>
        public enum ConnectionType
        {
            Serial,
            Network
        }

        /// <summary>
        /// Cast to int and sent as the PaymentMode field, so the member order fixes the values the
        /// device receives: Cash 0, Card 1, Cheque 2, EFT 3. Reordering the members changes the
        /// request.
        /// </summary>
        enum PaymentMode
        {
            Cash,
            Card,
            Cheque,
            EFT
        }

        /// <summary>
        /// Sent as an int in the SaleType field: Cash 0, Credit 1. signInvoice always sends Cash.
        /// </summary>
        enum SaleType
        {
            Cash,
            Credit
        }

        /// <summary>
        /// Sent as an int in the TransactionType field: Normal 0, CreditNote 1, DebitNote 2.
        /// signInvoice assigns only Normal or CreditNote.
        /// </summary>
        enum TransactionType
        {
            Normal,
            CreditNote,
            DebitNote
        }

        /// <summary>
        /// Signs one document, then catches up on the backlog. pExpTransID is passed on as the
        /// credit-note marker: above zero means a credit note with negated amounts. pTran is passed
        /// on as the write-off transaction. A plain sale therefore passes a value of zero or below
        /// and null. Nothing happens when the invoice has no transactions or when the status
        /// request gets no parsable reply. The results of the backlog signings are ignored.
        /// </summary>
        public static void SignInvoice(SdhInvoice pInvoice, int pExpTransID, SdhTransaction pTran, SdlVenueInfo pActiveVenue)
        {
            if (SdlCache.ListIsNullOrEmpty(pInvoice.Transactions))
                return;

            ConnectionType selectedConnectionType = ConnectionType.Network;
            // The status reply is not inspected here; any parsable reply counts as the device
            // being reachable. Network is fixed above, so the status check and every signing below
            // use TCP.
            if (getESDStatus(pActiveVenue, selectedConnectionType) != null)
            {
                // The backlog runs only after the given document is signed. If the device rejects
                // it or cannot be reached, every other unsigned document waits for a later call.
                if (signInvoice(pActiveVenue, pInvoice, pExpTransID, pTran, selectedConnectionType))
                {
                    // Unsigned invoices from the venue's ESD start date onward are re-sent as
                    // normal sales; -1 marks them as not being credit notes.
                    List<SdhInvoice> _invoices = SdhInvoice.getUnsignedESDInvoices(pActiveVenue.ESDStartDate);
                    if (!SdlCache.ListIsNullOrEmpty(_invoices))
                    {
                        foreach (SdhInvoice _invoice in _invoices)
                        {
                            signInvoice(pActiveVenue, _invoice, -1, null, selectedConnectionType);
                        }
                    }

                    // Credit notes are re-sent with marker 1. This makes signInvoice negate each
                    // item and refer to the original invoice's ESD code and number.
                    _invoices = SdhInvoice.getUnsignedESDCredNotes(pActiveVenue.ESDStartDate);
                    if (!SdlCache.ListIsNullOrEmpty(_invoices))
                    {
                        foreach (SdhInvoice _invoice in _invoices)
                        {
                            signInvoice(pActiveVenue, _invoice, 1, null, selectedConnectionType);
                        }
                    }

                    List<SdhTransaction> _writeoffs = SdhInvoice.getUnsignedESDWriteOffs(pActiveVenue.ESDStartDate);
                    if (!SdlCache.ListIsNullOrEmpty(_writeoffs))
                    {
                        foreach (SdhTransaction _writeoff in _writeoffs)
                        {
                            // A write-off is a transaction, not an invoice, so the invoice it
                            // refers to is loaded by WriteOff_InvoiceID. The write-off itself then
                            // supplies the single item that is sent.
                            SdhInvoice _invoice = new SdhInvoice(_writeoff.WriteOff_InvoiceID);
                            signInvoice(pActiveVenue, _invoice, -1, _writeoff, selectedConnectionType);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Builds the sign request for one document, sends it with command 0x02, and stores the
        /// returned codes through UpdateESDConfirmation, returning that result. It returns false
        /// when a write-off amount is positive, or when the reply cannot be cut out or lacks
        /// VerificationQRCode, InvoiceCode or InvoiceNumber. A document with no sendable items is
        /// instead marked printed and saved locally, and the save result is returned.
        /// </summary>
        static bool signInvoice(SdlVenueInfo pActiveVenue, SdhInvoice pInvoice, int pCreditNoteTransID, SdhTransaction pWriteOffTran, ConnectionType pConnectionType)
        {
            // Command 0x02 in the frame header selects signing; getESDStatus uses 0x01 for status.
            Byte commandID = 0x02;
            // Any positive credit-note marker, or any write-off, makes this a credit note. For
            // example, (-1, null) gives Normal, while (1, null) and (-1, writeOff) both give
            // CreditNote.
            TransactionType TranType = ((pCreditNoteTransID <= 0) && (pWriteOffTran == null)) ? TransactionType.Normal : TransactionType.CreditNote;
            SaleType selectedSaleType = SaleType.Cash;
            PaymentMode selectedPaymentType = PaymentMode.Cash;

            // IssueTime is the invoice issue date as 14 digits, from year down to seconds.
            // LocalPurchaseOrder carries the local invoice ID, and Cashier carries the display
            // name of the invoice's user.
            var data = new JObject
            {
                {"PosSerialNumber", pActiveVenue.ESDPosSerialNumber },
                {"PosVendor", pActiveVenue.ESDPosVendor },
                {"PosModel",  "1.0" },
                {"PosSoftVersion", "IS-100" },
                {"IssueTime", pInvoice.IssueDate.ToString("yyyyMMddHHmmss") },
                {"TransactionType", (int)TranType },
                {"PaymentMode", (int)selectedPaymentType},
                {"SaleType", (int)selectedSaleType },
                {"LocalPurchaseOrder", pInvoice.InvoiceID.ToString() },
                {"Cashier", SdlCache.UserDisplayName(pInvoice.UserID) }
            };
            // A credit note points back to the signed original through the ESD invoice code and
            // number stored when that original was signed. The memo tells a write-off apart from
            // an ordinary credit note.
            if ((TranType == TransactionType.CreditNote) || (TranType == TransactionType.DebitNote))
            {
                data["OriginalInvoiceCode"] = pInvoice.ESDInvoiceCode;
                data["OriginalInvoiceNumber"] = pInvoice.ESDInvoiceNumber;
                if (pWriteOffTran != null)
                {
                    data["Memo"] = ("Write off of Invoice #" + pInvoice.InvoiceID.ToString());
                }
                else
                {
                    data["Memo"] = ("Credit Note of Invoice #" + pInvoice.InvoiceID.ToString());
                }
            }
            // The levy definitions are needed to sort each levy transaction into insurance,
            // tourism or VAT.
            List<Structs.LevyInfo> pLevies = SdhLevies.LoadAll();
            JArray JsonItems = new JArray();
            if (pWriteOffTran != null)
            {
                // Only write-offs with a zero or negative amount are sent. A positive one returns
                // false without contacting the device, so it stays unsigned.
                if (pWriteOffTran.Amount > 0)
                {
                    return false;
                }

                JArray taxLabels = new JArray();
                // For a write-off the label depends only on Tax1: zero gives exempt D, anything
                // else gives standard A.
                if (pWriteOffTran.Tax1 == 0)
                {
                    taxLabels.Add("D");
                }
                else
                {
                    taxLabels.Add("A");
                }

                // The amount is sent net of tax, rounded to cents, with its stored sign and no
                // credit-note negation. For example, Amount -116.00 with Tax1 -16.00 gives -100.00
                // under label A.
                decimal _tot = roundDecimal(pWriteOffTran.Amount - pWriteOffTran.Tax1);
                decimal _unitTot = _tot;
                var item = new JObject
                    {
                        {"ItemId", pWriteOffTran.TransactionID },
                        {"Description", pWriteOffTran.Comments },
                        {"Quantity", 1},
                        {"UnitPrice", _unitTot },
                        {"TaxLabels", taxLabels },
                        {"TotalAmount", _tot },
                        {"isTaxInclusive", false }
                    };
                JsonItems.Add(item);
            }
            else
            {
                // Each non-levy transaction with a non-negative amount becomes one item. Levy
                // lines and negative lines are never items themselves.
                for (int i = 0; i < pInvoice.Transactions.Count; i++)
                {
                    if ((pInvoice.Transactions[i].LevyID <= 0) && (pInvoice.Transactions[i].Amount >= 0))
                    {
                        decimal InsAmount = 0, TourAmount = 0, VatAmount = 0;
                        // Levy lines are linked to their item through LevySource_TransactionID, so
                        // this inner scan sums, by kind, the levies charged on item i. Each levy
                        // line counts toward at most one kind, tried in the order insurance,
                        // tourism, VAT. A kind matches by a name or description containing the
                        // word, or by a percentage of 3, 1.5 or 16. A levy line whose ID is not
                        // among the loaded levies adds nothing.
                        for (int l = 0; l < pInvoice.Transactions.Count; l++)
                        {
                            if ((pInvoice.Transactions[l].LevyID > 0) && (pInvoice.Transactions[l].LevySource_TransactionID == pInvoice.Transactions[i].TransactionID))
                            {
                                for (int k = 0; k < pLevies.Count; k++)
                                {
                                    if (pLevies[k].mLevyID == pInvoice.Transactions[l].LevyID)
                                    {
                                        if (pLevies[k].mName.ToLower().Contains("insurance") || pLevies[k].mDescription.ToLower().Contains("insurance") || (pLevies[k].mAmount == 3 && pLevies[k].mAmountType == Enums.LevyAmountTypes.Percentage))
                                        {
                                            InsAmount += pInvoice.Transactions[l].Amount;
                                        }
                                        else if (pLevies[k].mName.ToLower().Contains("tourism") || pLevies[k].mDescription.ToLower().Contains("tourism") || (pLevies[k].mAmount == 1.5 && pLevies[k].mAmountType == Enums.LevyAmountTypes.Percentage))
                                        {
                                            TourAmount += pInvoice.Transactions[l].Amount;
                                        }
                                        else if (pLevies[k].mName.ToLower().Contains("vat") || pLevies[k].mDescription.ToLower().Contains("vat") || (pLevies[k].mAmount == 16 && pLevies[k].mAmountType == Enums.LevyAmountTypes.Percentage))
                                        {
                                            VatAmount += pInvoice.Transactions[l].Amount;
                                        }
                                        // The search stops at the first definition with a matching
                                        // ID, whether or not it fell into a kind.
                                        break;
                                    }
                                }
                            }
                        }

                        JArray taxLabels = new JArray();

                        if (TourAmount > 0)
                        {
                            taxLabels.Add("T");
                        }
                        if (InsAmount > 0)
                        {
                            taxLabels.Add("I");
                        }
                        // D is chosen only when both the item's own Tax1 and its linked VAT levies
                        // sum to zero. Any non-zero value in either gives A.
                        if ((pInvoice.Transactions[i].Tax1 == 0) && (VatAmount == 0))
                        {
                            taxLabels.Add("D");
                        }
                        else
                        {
                            taxLabels.Add("A");
                        }

                        // A quantity of zero or below is raised to 1 on the in-memory transaction.
                        // The request itself always sends quantity 1, with the whole line total as
                        // the unit price.
                        if (pInvoice.Transactions[i].Quantity <= 0)
                            pInvoice.Transactions[i].Quantity = 1;
                        // Linked levy amounts are not added into the item total; only Amount minus
                        // Tax1 is sent. For a credit note both prices are negated. For example,
                        // Amount 232.00 with Tax1 32.00 gives 200.00, sent as -200.00.
                        decimal _tot = roundDecimal(pInvoice.Transactions[i].Amount - pInvoice.Transactions[i].Tax1);
                        decimal _unitTot = _tot;
                        var item = new JObject
                            {
                                {"ItemId", pInvoice.Transactions[i].TransactionID },
                                {"Description", pInvoice.Transactions[i].Comments },
                                {"Quantity", 1},
                                {"UnitPrice", (pCreditNoteTransID > 0 ? -1 : 1) * _unitTot },
                                {"TaxLabels", taxLabels },
                                {"TotalAmount", (pCreditNoteTransID > 0 ? -1 : 1) * _tot },
                                {"isTaxInclusive", false }
                            };
                        JsonItems.Add(item);
                    }
                }
            }
            data["Items"] = JsonItems;

            // When there are no items, for example an invoice holding only levy or negative lines,
            // the device is not contacted. The invoice is flagged ESDPrinted and saved, and the
            // save result is returned.
            if ((JsonItems == null) || (JsonItems.Count <= 0))
            {
                pInvoice.ESDPrinted = true;
                string pMessage;
                return pInvoice.SaveInvoice(pInvoice.UserID, out pMessage);
            }
            else
            {
                // On a machine where IsLordaliaPC is true, the device is never contacted. The
                // request is logged, and a fixed canned reply is logged and parsed in place of a
                // real response, so the save path can run without hardware.
                if (SdlCache.IsLordaliaPC())
                {
                    Utils.WriteLog(SdlCache.ConvertJsonToString(data), Utils.LogType.Comms);
                    Utils.WriteLog("{\"TPIN\":\t\"1000000001\",\t\"TaxpayerName\":\t\"SAMPLE TRADERS PLC\",\t\"BuyerTPIN\":\t\"\",\t\"BuyerName\":\t\"\",\t\"Addreess\":\t\"\",\t\"ESDTime\":\t\"20200317142043\",\t\"TerminalID\":\t\"010300000075\",\t\"InvoiceCode\":\t\"000200110000\",\t\"InvoiceNumber\":\t\"00019201\",\t\"FiscalCode\":\t\"14420305045000470002\",\t\"TalkTime\":\t\"\",\t\"Operator\":\t\"\",\t\"TaxItems\":\t[{\t\t\t\"TaxLabel\":\t\"A\",\t\t\t\"CategoryName\":\t\"STANDARD RATED\",\t\t\t\"Rate\":\t0.16,\t\t\t\"TaxAmount\":\t137.93\t\t}],\t\"TotalAmount\":\t1000,\t\"VerificationUrl\":\t\"http://efd.zra.org.zm:8097/search/invoiceInspection/invoiceVerification?x=%7B%22INV%22%3A%7B%22IC%22%3A%22000200110000%22%2C%22IN%22%3A%2200019201%22%2C%22TPIN%22%3A%221000000001%22%2C%22MACH%22%3A%22010300000075%22%2C%22DATE%22%3A%2220200317142043%22%2C%22AMT%22%3A%220000001000.00%22%2C%22FSC%22%3A%2214420305045000470002%22%7D%7D\",\t\"VerificationQRCode\":\t\"R0lGODdhHQEdAbMAAAAAAAAAqgCqAACqqqoAAKoAqqqqAKqqqlVVVVVV/1X/VVX///9VVf9V////Vf///ywAAAAAHQEdAQAE/xDISau99+nNe+0eBoDcV1IhRm5i66YSPJ7qCpq23eZu7/9AXE4jvIl4KFpMaUEGe7Ios+hcDkk73XPLBV5ZyVVWHCaWH2Ns98iUgmtf6hfNJq/veOtV/s5oJ25mcGp5Z0WHdXtnc3SDRoWQT4x8gn52eo2YaY+RgZkzfU1zlEObMpGOjJ6IqFWglaKhrJierqajP661baqXsb2rhqivnMSbx4u8cbnAn7ehu9DNp8nAs8bDulPCjqSk1Km4PtrSvtPgtM3X6GvksNfrf+m+z4rj8tiA+Ofb+vyfwVrt66cpEcCBy+5ZY2ZOGaF5vZAphBXtXTWL/h4Sm3SxmMSCGf8PJgRJMp8ljezgcYPiUKRGbwYrluqYcqXJmxxDxpPVUWU3g15awgzHM6RMdzMnulz6TahNdkiDFi35ESe+oSeLTWs69RfTp+JKBsw69gXBm1Vl1nPWkyZCeyzLUWwZFWzXukqrpv331ahTv3K1Xo0ZFm1bnXbnNuzqkypQtyOtLlaM8q1HwpGhWt5JWTBjm429coUruXJgtYfjRgSdunRfiK/N3j3L+VztskhRK83pGHDn2lgN/xyueunWxJ4764YtdTVior+RB6/5PGvz2JonJ7c9bO1yr7n/MmdNXDTD6NXB012/sDv07dlJ4x2fXi9569IxK2fv3L167fElRZ//WJudx1Z9j6UX4Hd8HegfbxudBeF8EQZ2nX3llTWdZcf5959pL0G2n4WtUdcbbBPSdl+F/Ql3R4okvnfUYDLyp4p3hZnoIos3rtgFjOiRxWFhOJ6mjn49IljeaALu+GOO4n0IH5FIzhgZkxRiiCKUn20BZGxMYqmib1O2J6SZTq7YYGhPZhZlmCJeVqORaHpIYIx3BukacPkpGCVufwbapZ14AIrnnn3miZ2gehraKKMOEgqJo4seSimffloKKaaKsilpoZsmimimj2pqaqmoVqrnpwKdquqrnI7aqaiX0vpmNg1SOWeISyaIH5k6rqXljuHlauyaBkI4bGhWYiQJ/40nEjvksdRyt5uuvxa315Vc2KKmhNNWK26SxSnrq2zOuuatl9BKOxuA48aLrZTrZotupM1Gel2AwxYr77sjpvtlvfcK62Me+fKLXJbnMmtjkQHLqS2SnoJKJ2mxfnlhwwuD6ya3eVF8sMURE0wpw70qqeiC4UpcsMgqT2qjyZCibK/DF+PLJcYGGhxzIQl7nKrN5mW4s8twAttuvwWmPCCPtwm9XcX2DjzmljkTzLR2W4M4dWsbHrqx0jnv27LWHJOJs8AtRw3w1z+fa/WgPAZN99pw31xi00+HvWrPcQYHsXHzdp130WdG7DbbXI9cddsdZy212a6ibXTl7f5r7v+1ZUde8uTJ1ry03KLTE+e/bXp98sygcz706Je/bjrZmusL89MMzqsjhZtPTCrhs2Nde+plyv7525QbjzTpmAdfd+3pJp14k3Mzbv2ryL6XvO0k60w3y853KDzw1297fIuC3+6ewiHv6n2L1b8v/+LWTr89oez7Pj348h2dP+Lq4ovPynW1drROf/SSWvy+gzf6iU9K97PT/wxnPjClDXe3Ytc/Gtgt1nUuZv+jmavGZj9REe+BEwQc7chnQRA+jHl/cxrUTNjBDX7rbp4rXgujxUBbfU+BoeoeCg8YhHz5bX4wdFmt2lfC3wFNgDeMXhL9tUN3nY+Flttf5o7EKg3/qXB82evb6aC4wmCN8W29W18GEQg9xVWJWmLCYRmBCLIHrfFlc7Sh2t54rDhK0X38axL+7lhB1IHtjPzwI/e0GD4ufsqLTHxeHw+ZR565bpEAzNgLtRfFXC2Lko9rpNgQBju9OTGHA7SiJy8IwS/OMHaYjKAGy+dDXmEQjWQ0ZRPZuMVRCrGAHDzlHjnpwknKMH2wDCEwQydHHgZRjMN0pjF12cpIijCG0VJkMGcVySeiiYrg9KAtZfXKbCKyiktEoDfhd7Z2Sk6UyqOaJL1WQXma8ZJU1GbgzlnPvf3wm0SEJDVP6D9x6tButPydQBPYOFjac5n4hFwlsWhQZX6Q/5sDdRweb5lQRloSo/d6oPSqSUBfmjNu1uRbJs9p0T+CsZcfLWdI77g7iIaSnqwMIwBrqkePyo+nOD2mRgtJUzqij4aAhKkgQUlSVZLQgBd1Kh9julBFBjKQTzXkRLOqUrzd06f062c0i1jQac5zeQotKi6bydB4JhGZJVUdHPnpSqJhlZQfc6NDmTo4q5Y1pmHtZCoJ2lBogjSLbaVoT88KVBZus6mEDaphyYnYkcoSrDlV6mWlGlF4mZSyah3nZi3byRQSU5ouZewmUQur0toUsvuU4TUxadcCDrGwO30mbGepRN0ZFYmXfOzgcoe8Wv70tXA9q+FMu0vOxpV6Xf81rlcJydKjJXeht9WrTxFbWVzllbbyCuxek9q864lUfawa30PjJd6bHve7183lTNm6Tuj+c1ztze1a+xdVv94XrXaELzONld9Y6TOt+yXXfFPbnTRW1ZUHftYIh1pXgxKvwY4ELX1dW8eNapjBFX4niFEqYXZOuHvDfW0608RbB6oYuVM93IO7SdcWS9e7yvsqi0us4BVfOMY6XrGOxareGo74ubX9rxFjy+MeBhfCA15qZ0185B3LdIEv9myVuZvlo065x10Gr5YPGmYnP/ep2+vuRIn2ybFima35NDKArRxhspo1yLZ15xUj61g5N5bPan6pgFP6WS53eLbYjS7/b3VK5A/39sTN7St6/Wle6n45jZosL3BBmlzSjvWIqRxydZ2XabeOl7WNRfRvp/vZNGe40asrrjAjHePBUvq92LQzgUOcKlCrD8/wjCWv7StXTfu3ozKVdDElq+tHV5moY/a1m+Vb4FpzONe2JnGzRxpnBF9xtp1msipnTGttc/W7xNWuaoMd7hWyGtuTNvewu83RPq85oKVU7q1Vje5835XQxc41vVcKcCnXm9/8Bey1xazuJAd809sW9xERTmyDE3yy+XW4DtvsXop7WtB7hvKnp7jacZdcni5O8MfXHXIajzyZJf/3ZIHd8heFV6OinnahT07he8sa1YUDcob//4xXZrfU2cL2ObKvmu9jVxzNftZtteWtdIgzndRCB+h/6+tjVLIyxexeeKBZDuatF13G+A77ol+NVJBbHcbkTTjS05vYdOP66RJM+7OzLnfmSiq7h6tzztXZdqju+uUnDTCVA1/jxBv+7RuOe8X9PkitM1vwcCf8rGV2Z83SvfFX/i2bz/5jd4vd0mfOYaxrrsYxI5ThihW4dc++erS7PvMLjr3uiW76ZeP9l5qu/cq5bmHQQ/vy4h586EWMveJ7KJzM532RfT/6J3vb9g9Xfqj/avFzb9n5QMf65ice2o3f2H31Rbnqy29o2Ud74dLmtMTlrP7rJ7rDBt43+2Mu9f/525jqK6No08dLKndr24db96dwBVd6A2hy4id/Ood8EYh96DRX6Kd/SlY644RpfAd52Qd+dedb/dZfvwaCw9eBx6d7K1ctynZweYaAIqiA26V3ZMZ8YEdV3Ndu9baCQSd5KchtMbhKFziBqaaBSDd253V9QHho3Kd8GtNzjvd5JRh81EZ7ood7TwiAdCaFzVV7jGaFCeaEs6eF2pdevFNRbAd8lfaAudd1LseFUVZq4oJhwTZ2SwhvQgWHU5hjVaiGHiiETRZmjfaDUJhsTMWCoPd6SNh0goVz/AdnSnV1i5eFbreIbPhY0rd831eHV2h5ZfdtPVhumgeBHYd6uzX/cxbodinnZan3f+7lfYxnfaJIdtD3cBREf6SHgrhof0HYgvq1gRJFTTSXdMKYhgQIimqHWTBXgIjnXBGHYrroigFUJ6f3c4ZIhERUf1GYWdS4gKOGbDxIgthojdq4hbJljB6miNnofwHIjK24jQVXfaXIhkvWjHb4VvHWhbi3ilWUgpkYP9lmcztHjwL4eHdIjNMoWusnjhi3i+GXWvL4jA04jCfIiwx5jQLpfgo5gXTIehTJjr84eauGYxU4aJ1wc9LoYLqlU36XhKSoiQh5gwoGi+BmXIC3XL0If4Uokxy4jMAIabRYfjI5iAZIkoiYkjm5eSy5jluFj6dljkjW/4fHaHFCJl8tiY4JOGfxd3FBmYww6ZJWRnFHyWM62FRXaVYZJ5VhGYkoSZZ8tYcQ53RHp47kmI9dyYrpyIgcyY2HN4/I+JMQyZbs5ZAYmXvC9Y1zh4F4WYRhmIoSqW/2aJUv2GvJN5nmt3aceHsXOXBOt16U2XuOx5lRJokqeIjBGIK4BWsgyJjq5mqNaYOm+X6SR26OdpCbZYk4OIK2CJekGZFVaZKG+ZZDqIwT6W+WeYaRl1F6SH0raZm+qJoZCIPJyZXLqZNK6ZzW5o3aRolQ6WHVeY7SiYcPOWduSJzklH7f6Z1FOX582X3nF5VAiZ7p2Z6/GZivaZ+tyZvHif+dWph/Slh47ReXiBmgZnaKISmfrLWVMqeezImW+hmd+NmPw0aI7NmMh1l1BMpzT0mUSGmNyLmGEYqTDvqUGWp2/Qmgj6iR5MmUlYiOPCmZ3XhYq6mX+kiF0deJm9hGN+qhRligt9mjaHifCKmjrwedHkmjZgmkOwqiWjmgQ4eVzambMbme7fiBmbmRM9h5MVqblXmJcMmPdeafbnlpT7qZbVmY9VilsTiK1ClyWbp48TWYkQmbFimebXqi23mmBapVqEinakqbnjmleSqnavqiUuqPSmqngYqgbQij+YmhpwmmC6mojQieIRp1rSacxbhYoxWHlZqg7Ql1sriWXtr/oHgZkMHpexcKqm+YqqGJpL0Jq7Kamihal4Oao2tqoCJ6qnZ5gEvHos7IcUkKoUOKo+65oZ6qqo6If12KX9UogYFoplFVhnPKer7Ipw4od8QnrQ23j7FprdnZosCJedMpmv+Jp7OYpo26pJ94dxHpq4m5l60CmKX5ZXJZkDcJho9aqDtpl0cnh2nJhO6ImvRak2SoUmBZn601jvSKql8ImgeKqXzolQobsLnJpIbKpP8qsc0nsJ8po9OalOmqliqZqSQapL8KlMIHkgvameEasZg5sQ1rlIKJq+EYoYBnd8NIl+Cor0coiCy7n56os2WGsvF6kh7bpHUqoLOZopcZ/61/ebScd7FK+6fA6rIMa29Qu3ueN69UOavgeqv185Ua+o53qbUJ+bOQGJ4Sep22Wpw2anQIO7dJu7NReqkVOp4Ky50fSoEex7EAO6GfmlhyyLd0K7d1W7Qqy58vSZqFO4Y7SKWQOYvwKqYwy6rm6YWHS4FlmbNCCZJluZVhapN65rdC23efC7GoWrnR+IrN2q6dW6bQmrasWay02pSnNrlkN3VvirZzaZylGrk+6JRwC6eauruSK6mj+qNCurEQC5auSbXkarOAO5qRmqx+KbWAJrLIe7Bri6Xd25DIurTCmrF/yJ2iarZDebxxGrbw2Lu/O65u6qrrupsxe75dm/+RY8uPgFqIJYq63yu1JeusufuchFmOj3uR7Suo8NmXl1u/DByshEm0xFq+HDuWD2zA0ojApKvA3xrB5jvAbduADHinU0l+Ffx1PovBlluRbCqGxna8Bqt4RPqPicq1QrrACXu9qquYcyi45Gt8rxurV4q2N1uDDmyk9aqKLyuWQbinT2y00PueurvDh9qBC+rEA6ujsKi8TDycaEqyPEzC7JuLeeuMdqfEU+y1FUu8rfexXLmyyrq093i/gVvAJGm5ziu8rlt1dNe3mOituXuWpoa5tBuKU8u5g0utfWzICayi/IukfHbHjXy2B0nEAFyw+LrJzOqT2ovFM1rEniv/yvs3kDIYkjMMwbVoxE7qp4RrnXoLtD0stqNsv/Bbutc6kqZatYf8tgSLxKwMqa5sm1/6sjSZvwyavbkMnOh7wZycSKBrxsrJr2BsuPJ7vxpXy7ycvqS6r1UMud9crrLrrk0oyJuKt32ayaZ7u1ubzeNcxy/MuGEspZprsg2cq0vZyforrP27wStcto6WlX1rwwHcxXk3nZdMg6L7urFrzyZ8nnlMs7JZye7MtgRNvdpJwx0pkjwasjnsdRn9mByKtHtXzcicxk0M0C2swudqtZyaiMALx+UZvhBdrbCnoGc6vSu6uPEJ06b8yZ4cyVuqzQbttipqzRjL0tTs0tA8rLwWSsUzna+7zM9Oe6+kPNF5ydNHDc4ti5gcTMeI/LfLO7g4nbQobLzQKMw4q8vqS9aSK8JnDbvSfLa1u7ofvKsdO7NZ28wdmsT+GtNAPZ5ejMpSbIqIuqU6fLpMK9iTir8ITXJm3bqFybyaPLSlq3GVF7V4ba5bm9iWrZnaqtQGKcS7zNnNBsWL9WahnYf7TNqxjNWT/MHazLMlWdJTCdeSDc9k27y47NWdFAEAOw==\"}", Utils.LogType.Comms);
                    JObject responseDataJObject = JObject.Parse("{\"TPIN\":\t\"1000000001\",\t\"TaxpayerName\":\t\"SAMPLE TRADERS PLC\",\t\"BuyerTPIN\":\t\"\",\t\"BuyerName\":\t\"\",\t\"Addreess\":\t\"\",\t\"ESDTime\":\t\"20200317142043\",\t\"TerminalID\":\t\"010300000075\",\t\"InvoiceCode\":\t\"000200110000\",\t\"InvoiceNumber\":\t\"00019201\",\t\"FiscalCode\":\t\"14420305045000470002\",\t\"TalkTime\":\t\"\",\t\"Operator\":\t\"\",\t\"TaxItems\":\t[{\t\t\t\"TaxLabel\":\t\"A\",\t\t\t\"CategoryName\":\t\"STANDARD RATED\",\t\t\t\"Rate\":\t0.16,\t\t\t\"TaxAmount\":\t137.93\t\t}],\t\"TotalAmount\":\t1000,\t\"VerificationUrl\":\t\"http://efd.zra.org.zm:8097/search/invoiceInspection/invoiceVerification?x=%7B%22INV%22%3A%7B%22IC%22%3A%22000200110000%22%2C%22IN%22%3A%2200019201%22%2C%22TPIN%22%3A%221000000001%22%2C%22MACH%22%3A%22010300000075%22%2C%22DATE%22%3A%2220200317142043%22%2C%22AMT%22%3A%220000001000.00%22%2C%22FSC%22%3A%2214420305045000470002%22%7D%7D\",\t\"VerificationQRCode\":\t\"R0lGODdhHQEdAbMAAAAAAAAAqgCqAACqqqoAAKoAqqqqAKqqqlVVVVVV/1X/VVX///9VVf9V////Vf///ywAAAAAHQEdAQAE/xDISau99+nNe+0eBoDcV1IhRm5i66YSPJ7qCpq23eZu7/9AXE4jvIl4KFpMaUEGe7Ios+hcDkk73XPLBV5ZyVVWHCaWH2Ns98iUgmtf6hfNJq/veOtV/s5oJ25mcGp5Z0WHdXtnc3SDRoWQT4x8gn52eo2YaY+RgZkzfU1zlEObMpGOjJ6IqFWglaKhrJierqajP661baqXsb2rhqivnMSbx4u8cbnAn7ehu9DNp8nAs8bDulPCjqSk1Km4PtrSvtPgtM3X6GvksNfrf+m+z4rj8tiA+Ofb+vyfwVrt66cpEcCBy+5ZY2ZOGaF5vZAphBXtXTWL/h4Sm3SxmMSCGf8PJgRJMp8ljezgcYPiUKRGbwYrluqYcqXJmxxDxpPVUWU3g15awgzHM6RMdzMnulz6TahNdkiDFi35ESe+oSeLTWs69RfTp+JKBsw69gXBm1Vl1nPWkyZCeyzLUWwZFWzXukqrpv331ahTv3K1Xo0ZFm1bnXbnNuzqkypQtyOtLlaM8q1HwpGhWt5JWTBjm429coUruXJgtYfjRgSdunRfiK/N3j3L+VztskhRK83pGHDn2lgN/xyueunWxJ4764YtdTVior+RB6/5PGvz2JonJ7c9bO1yr7n/MmdNXDTD6NXB012/sDv07dlJ4x2fXi9569IxK2fv3L167fElRZ//WJudx1Z9j6UX4Hd8HegfbxudBeF8EQZ2nX3llTWdZcf5959pL0G2n4WtUdcbbBPSdl+F/Ql3R4okvnfUYDLyp4p3hZnoIos3rtgFjOiRxWFhOJ6mjn49IljeaALu+GOO4n0IH5FIzhgZkxRiiCKUn20BZGxMYqmib1O2J6SZTq7YYGhPZhZlmCJeVqORaHpIYIx3BukacPkpGCVufwbapZ14AIrnnn3miZ2gehraKKMOEgqJo4seSimffloKKaaKsilpoZsmimimj2pqaqmoVqrnpwKdquqrnI7aqaiX0vpmNg1SOWeISyaIH5k6rqXljuHlauyaBkI4bGhWYiQJ/40nEjvksdRyt5uuvxa315Vc2KKmhNNWK26SxSnrq2zOuuatl9BKOxuA48aLrZTrZotupM1Gel2AwxYr77sjpvtlvfcK62Me+fKLXJbnMmtjkQHLqS2SnoJKJ2mxfnlhwwuD6ya3eVF8sMURE0wpw70qqeiC4UpcsMgqT2qjyZCibK/DF+PLJcYGGhxzIQl7nKrN5mW4s8twAttuvwWmPCCPtwm9XcX2DjzmljkTzLR2W4M4dWsbHrqx0jnv27LWHJOJs8AtRw3w1z+fa/WgPAZN99pw31xi00+HvWrPcQYHsXHzdp130WdG7DbbXI9cddsdZy212a6ibXTl7f5r7v+1ZUde8uTJ1ry03KLTE+e/bXp98sygcz706Je/bjrZmusL89MMzqsjhZtPTCrhs2Nde+plyv7525QbjzTpmAdfd+3pJp14k3Mzbv2ryL6XvO0k60w3y853KDzw1297fIuC3+6ewiHv6n2L1b8v/+LWTr89oez7Pj348h2dP+Lq4ovPynW1drROf/SSWvy+gzf6iU9K97PT/wxnPjClDXe3Ytc/Gtgt1nUuZv+jmavGZj9REe+BEwQc7chnQRA+jHl/cxrUTNjBDX7rbp4rXgujxUBbfU+BoeoeCg8YhHz5bX4wdFmt2lfC3wFNgDeMXhL9tUN3nY+Flttf5o7EKg3/qXB82evb6aC4wmCN8W29W18GEQg9xVWJWmLCYRmBCLIHrfFlc7Sh2t54rDhK0X38axL+7lhB1IHtjPzwI/e0GD4ufsqLTHxeHw+ZR565bpEAzNgLtRfFXC2Lko9rpNgQBju9OTGHA7SiJy8IwS/OMHaYjKAGy+dDXmEQjWQ0ZRPZuMVRCrGAHDzlHjnpwknKMH2wDCEwQydHHgZRjMN0pjF12cpIijCG0VJkMGcVySeiiYrg9KAtZfXKbCKyiktEoDfhd7Z2Sk6UyqOaJL1WQXma8ZJU1GbgzlnPvf3wm0SEJDVP6D9x6tButPydQBPYOFjac5n4hFwlsWhQZX6Q/5sDdRweb5lQRloSo/d6oPSqSUBfmjNu1uRbJs9p0T+CsZcfLWdI77g7iIaSnqwMIwBrqkePyo+nOD2mRgtJUzqij4aAhKkgQUlSVZLQgBd1Kh9julBFBjKQTzXkRLOqUrzd06f062c0i1jQac5zeQotKi6bydB4JhGZJVUdHPnpSqJhlZQfc6NDmTo4q5Y1pmHtZCoJ2lBogjSLbaVoT88KVBZus6mEDaphyYnYkcoSrDlV6mWlGlF4mZSyah3nZi3byRQSU5ouZewmUQur0toUsvuU4TUxadcCDrGwO30mbGepRN0ZFYmXfOzgcoe8Wv70tXA9q+FMu0vOxpV6Xf81rlcJydKjJXeht9WrTxFbWVzllbbyCuxek9q864lUfawa30PjJd6bHve7183lTNm6Tuj+c1ztze1a+xdVv94XrXaELzONld9Y6TOt+yXXfFPbnTRW1ZUHftYIh1pXgxKvwY4ELX1dW8eNapjBFX4niFEqYXZOuHvDfW0608RbB6oYuVM93IO7SdcWS9e7yvsqi0us4BVfOMY6XrGOxareGo74ubX9rxFjy+MeBhfCA15qZ0185B3LdIEv9myVuZvlo065x10Gr5YPGmYnP/ep2+vuRIn2ybFima35NDKArRxhspo1yLZ15xUj61g5N5bPan6pgFP6WS53eLbYjS7/b3VK5A/39sTN7St6/Wle6n45jZosL3BBmlzSjvWIqRxydZ2XabeOl7WNRfRvp/vZNGe40asrrjAjHePBUvq92LQzgUOcKlCrD8/wjCWv7StXTfu3ozKVdDElq+tHV5moY/a1m+Vb4FpzONe2JnGzRxpnBF9xtp1msipnTGttc/W7xNWuaoMd7hWyGtuTNvewu83RPq85oKVU7q1Vje5835XQxc41vVcKcCnXm9/8Bey1xazuJAd809sW9xERTmyDE3yy+XW4DtvsXop7WtB7hvKnp7jacZdcni5O8MfXHXIajzyZJf/3ZIHd8heFV6OinnahT07he8sa1YUDcob//4xXZrfU2cL2ObKvmu9jVxzNftZtteWtdIgzndRCB+h/6+tjVLIyxexeeKBZDuatF13G+A77ol+NVJBbHcbkTTjS05vYdOP66RJM+7OzLnfmSiq7h6tzztXZdqju+uUnDTCVA1/jxBv+7RuOe8X9PkitM1vwcCf8rGV2Z83SvfFX/i2bz/5jd4vd0mfOYaxrrsYxI5ThihW4dc++erS7PvMLjr3uiW76ZeP9l5qu/cq5bmHQQ/vy4h586EWMveJ7KJzM532RfT/6J3vb9g9Xfqj/avFzb9n5QMf65ice2o3f2H31Rbnqy29o2Ud74dLmtMTlrP7rJ7rDBt43+2Mu9f/525jqK6No08dLKndr24db96dwBVd6A2hy4id/Ood8EYh96DRX6Kd/SlY644RpfAd52Qd+dedb/dZfvwaCw9eBx6d7K1ctynZweYaAIqiA26V3ZMZ8YEdV3Ndu9baCQSd5KchtMbhKFziBqaaBSDd253V9QHho3Kd8GtNzjvd5JRh81EZ7ood7TwiAdCaFzVV7jGaFCeaEs6eF2pdevFNRbAd8lfaAudd1LseFUVZq4oJhwTZ2SwhvQgWHU5hjVaiGHiiETRZmjfaDUJhsTMWCoPd6SNh0goVz/AdnSnV1i5eFbreIbPhY0rd831eHV2h5ZfdtPVhumgeBHYd6uzX/cxbodinnZan3f+7lfYxnfaJIdtD3cBREf6SHgrhof0HYgvq1gRJFTTSXdMKYhgQIimqHWTBXgIjnXBGHYrroigFUJ6f3c4ZIhERUf1GYWdS4gKOGbDxIgthojdq4hbJljB6miNnofwHIjK24jQVXfaXIhkvWjHb4VvHWhbi3ilWUgpkYP9lmcztHjwL4eHdIjNMoWusnjhi3i+GXWvL4jA04jCfIiwx5jQLpfgo5gXTIehTJjr84eauGYxU4aJ1wc9LoYLqlU36XhKSoiQh5gwoGi+BmXIC3XL0If4Uokxy4jMAIabRYfjI5iAZIkoiYkjm5eSy5jluFj6dljkjW/4fHaHFCJl8tiY4JOGfxd3FBmYww6ZJWRnFHyWM62FRXaVYZJ5VhGYkoSZZ8tYcQ53RHp47kmI9dyYrpyIgcyY2HN4/I+JMQyZbs5ZAYmXvC9Y1zh4F4WYRhmIoSqW/2aJUv2GvJN5nmt3aceHsXOXBOt16U2XuOx5lRJokqeIjBGIK4BWsgyJjq5mqNaYOm+X6SR26OdpCbZYk4OIK2CJekGZFVaZKG+ZZDqIwT6W+WeYaRl1F6SH0raZm+qJoZCIPJyZXLqZNK6ZzW5o3aRolQ6WHVeY7SiYcPOWduSJzklH7f6Z1FOX582X3nF5VAiZ7p2Z6/GZivaZ+tyZvHif+dWph/Slh47ReXiBmgZnaKISmfrLWVMqeezImW+hmd+NmPw0aI7NmMh1l1BMpzT0mUSGmNyLmGEYqTDvqUGWp2/Qmgj6iR5MmUlYiOPCmZ3XhYq6mX+kiF0deJm9hGN+qhRligt9mjaHifCKmjrwedHkmjZgmkOwqiWjmgQ4eVzambMbme7fiBmbmRM9h5MVqblXmJcMmPdeafbnlpT7qZbVmY9VilsTiK1ClyWbp48TWYkQmbFimebXqi23mmBapVqEinakqbnjmleSqnavqiUuqPSmqngYqgbQij+YmhpwmmC6mojQieIRp1rSacxbhYoxWHlZqg7Ql1sriWXtr/oHgZkMHpexcKqm+YqqGJpL0Jq7Kamihal4Oao2tqoCJ6qnZ5gEvHos7IcUkKoUOKo+65oZ6qqo6If12KX9UogYFoplFVhnPKer7Ipw4od8QnrQ23j7FprdnZosCJedMpmv+Jp7OYpo26pJ94dxHpq4m5l60CmKX5ZXJZkDcJho9aqDtpl0cnh2nJhO6ImvRak2SoUmBZn601jvSKql8ImgeKqXzolQobsLnJpIbKpP8qsc0nsJ8po9OalOmqliqZqSQapL8KlMIHkgvameEasZg5sQ1rlIKJq+EYoYBnd8NIl+Cor0coiCy7n56os2WGsvF6kh7bpHUqoLOZopcZ/61/ebScd7FK+6fA6rIMa29Qu3ueN69UOavgeqv185Ua+o53qbUJ+bOQGJ4Sep22Wpw2anQIO7dJu7NReqkVOp4Ky50fSoEex7EAO6GfmlhyyLd0K7d1W7Qqy58vSZqFO4Y7SKWQOYvwKqYwy6rm6YWHS4FlmbNCCZJluZVhapN65rdC23efC7GoWrnR+IrN2q6dW6bQmrasWay02pSnNrlkN3VvirZzaZylGrk+6JRwC6eauruSK6mj+qNCurEQC5auSbXkarOAO5qRmqx+KbWAJrLIe7Bri6Xd25DIurTCmrF/yJ2iarZDebxxGrbw2Lu/O65u6qrrupsxe75dm/+RY8uPgFqIJYq63yu1JeusufuchFmOj3uR7Suo8NmXl1u/DByshEm0xFq+HDuWD2zA0ojApKvA3xrB5jvAbduADHinU0l+Ffx1PovBlluRbCqGxna8Bqt4RPqPicq1QrrACXu9qquYcyi45Gt8rxurV4q2N1uDDmyk9aqKLyuWQbinT2y00PueurvDh9qBC+rEA6ujsKi8TDycaEqyPEzC7JuLeeuMdqfEU+y1FUu8rfexXLmyyrq093i/gVvAJGm5ziu8rlt1dNe3mOituXuWpoa5tBuKU8u5g0utfWzICayi/IukfHbHjXy2B0nEAFyw+LrJzOqT2ovFM1rEniv/yvs3kDIYkjMMwbVoxE7qp4RrnXoLtD0stqNsv/Bbutc6kqZatYf8tgSLxKwMqa5sm1/6sjSZvwyavbkMnOh7wZycSKBrxsrJr2BsuPJ7vxpXy7ycvqS6r1UMud9crrLrrk0oyJuKt32ayaZ7u1ubzeNcxy/MuGEspZprsg2cq0vZyforrP27wStcto6WlX1rwwHcxXk3nZdMg6L7urFrzyZ8nnlMs7JZye7MtgRNvdpJwx0pkjwasjnsdRn9mByKtHtXzcicxk0M0C2swudqtZyaiMALx+UZvhBdrbCnoGc6vSu6uPEJ06b8yZ4cyVuqzQbttipqzRjL0tTs0tA8rLwWSsUzna+7zM9Oe6+kPNF5ydNHDc4ti5gcTMeI/LfLO7g4nbQobLzQKMw4q8vqS9aSK8JnDbvSfLa1u7ofvKsdO7NZ28wdmsT+GtNAPZ5ejMpSbIqIuqU6fLpMK9iTir8ITXJm3bqFybyaPLSlq3GVF7V4ba5bm9iWrZnaqtQGKcS7zNnNBsWL9WahnYf7TNqxjNWT/MHazLMlWdJTCdeSDc9k27y47NWdFAEAOw==\"}");
                    // The same three fields are required here as on the device path below before
                    // anything is stored.
                    if (responseDataJObject["VerificationQRCode"] != null && responseDataJObject["InvoiceCode"] != null && responseDataJObject["InvoiceNumber"] != null)
                    {
                        int writeOffId = pWriteOffTran != null ? pWriteOffTran.TransactionID : -1;
                        // The credit-note flag is true only when the marker is above zero. A
                        // write-off is therefore stored with false and its own transaction ID, and
                        // every other document is stored with -1.
                        return SdhInvoice.UpdateESDConfirmation(pInvoice.InvoiceID, responseDataJObject["VerificationQRCode"].ToString(), responseDataJObject["InvoiceCode"].ToString(), responseDataJObject["InvoiceNumber"].ToString(), responseDataJObject["FiscalCode"].ToString(), pCreditNoteTransID > 0, writeOffId);
                    }

                    return false;
                }

                // One framed request is sent and one reply is read; an empty string means no reply
                // or a failure that doRequest has already logged.
                string responseData = doRequest(pActiveVenue, data, pConnectionType, commandID);
                // The reply must hold a '{' after its first byte and a later '}'. A reply that
                // begins directly with '{' fails this test and returns false.
                if (!string.IsNullOrEmpty(responseData) && (responseData.IndexOf("{") > 0) && (responseData.LastIndexOf("}") > responseData.IndexOf("{")))
                {
                    // The JSON is cut out from the first '{' to the last '}', which drops the
                    // frame bytes before it and any bytes after it.
                    int startPos = responseData.IndexOf("{");
                    responseData = responseData.Substring(startPos);
                    responseData = responseData.Substring(0, responseData.LastIndexOf("}") + 1);

                    // JObject.Parse throws if the cut-out text is not valid JSON. There is no
                    // catch in this method or in SignInvoice.
                    JObject responseDataJObject = JObject.Parse(responseData);
                    if ((responseDataJObject["VerificationQRCode"] != null) && (responseDataJObject["InvoiceCode"] != null) && (responseDataJObject["InvoiceNumber"] != null))
                    {
                        int writeOffId = pWriteOffTran != null ? pWriteOffTran.TransactionID : -1;
                        return SdhInvoice.UpdateESDConfirmation(pInvoice.InvoiceID, responseDataJObject["VerificationQRCode"].ToString(), responseDataJObject["InvoiceCode"].ToString(), responseDataJObject["InvoiceNumber"].ToString(), responseDataJObject["FiscalCode"].ToString(), pCreditNoteTransID > 0, writeOffId);
                    }
                }
                return false;
            }
        }

        /// <summary>
        /// Rounds to cents with halves going away from zero. For example, 2.345 gives 2.35 and
        /// -2.345 gives -2.35, whereas the default banker's rounding would give 2.34 for the first.
        /// </summary>
        static decimal roundDecimal(decimal pAmount)
        {
            return decimal.Round(pAmount, 2, MidpointRounding.AwayFromZero);
        }

        public static bool CheckESDStatus(SdlVenueInfo pActiveVenue, out string pMessage)
        {
            // This default message is returned, with false, when the status call gives nothing or
            // throws before the checks below.
            pMessage = "Could not retrieve status from device";
            try
            {
                ConnectionType selectedConnectionType = ConnectionType.Network;
                JObject statusJson = getESDStatus(pActiveVenue, selectedConnectionType);
                List<string> _taxLabels = new List<string>();
                if (statusJson != null)
                {
                    // Labels are gathered from every Category entry of every TaxInfo entry,
                    // skipping empty values and duplicates.
                    if (statusJson["TaxInfo"] != null)
                    {
                        foreach (JToken jToken in statusJson["TaxInfo"])
                        {
                            if (jToken[@"Category"] != null)
                            {
                                foreach (JToken innerToken in jToken[@"Category"])
                                {
                                    string _label = innerToken[@"TaxLabel"] == null ? "" : innerToken[@"TaxLabel"].ToString();
                                    if (!string.IsNullOrEmpty(_label) && !_taxLabels.Contains(_label))
                                    {
                                        _taxLabels.Add(_label);
                                    }
                                }
                            }
                        }
                    }
                }

                if (statusJson == null)
                    return false;

                // From here on, an empty message means success. Each required label that is
                // missing appends one line.
                pMessage = string.Empty;

                if (!_taxLabels.Contains("A"))
                {
                    if (!string.IsNullOrEmpty(pMessage))
                        pMessage = pMessage + "\r\n";
                    pMessage = pMessage + "Standard tax rate";
                }
                if (!_taxLabels.Contains("D"))
                {
                    if (!string.IsNullOrEmpty(pMessage))
                        pMessage = pMessage + "\r\n";
                    pMessage = pMessage + "Exempt tax rate";
                }
                if (!_taxLabels.Contains("I"))
                {
                    if (!string.IsNullOrEmpty(pMessage))
                        pMessage = pMessage + "\r\n";
                    pMessage = pMessage + "Insurance tax rate";
                }
                if (!_taxLabels.Contains("T"))
                {
                    if (!string.IsNullOrEmpty(pMessage))
                        pMessage = pMessage + "\r\n";
                    pMessage = pMessage + "Tourism tax rate";
                }

                if (!string.IsNullOrEmpty(pMessage))
                {
                    // The heading is added only when at least one rate is missing, so a full set
                    // leaves the message empty.
                    pMessage = "Property not registered for the following tax rates:\r\n" + pMessage;
                }
            }
            catch (Exception ex)
            {
                // Exceptions are logged, not rethrown. The result then depends on the message as
                // it stood at the time of the throw.
                Utils.WriteLog(ex, Utils.LogType.SystemError);
            }

            return string.IsNullOrEmpty(pMessage);
        }

        /// <summary>
        /// Sends a status request with command 0x01 that carries only the POS identity fields. It
        /// returns the parsed reply, or null when no reply with a '{' after its first byte and a
        /// later '}' comes back. SignInvoice uses a non-null result only as a reachability check,
        /// and CheckESDStatus reads its TaxInfo.
        /// </summary>
        static JObject getESDStatus(SdlVenueInfo pActiveVenue, ConnectionType pConnectionType)
        {
            Byte commandID = 0x01;
            var data = new JObject {
                {"PosSerialNumber", pActiveVenue.ESDPosSerialNumber },
                {"PosVendor", pActiveVenue.ESDPosVendor },
                {"PosModel",  "1.0" },
                {"PosSoftVersion", "IS-100" },
            };

            // When IsLordaliaPC is true, the device is not contacted here either. The request and
            // a fixed reply are logged, and the fixed reply is parsed and returned.
            if (SdlCache.IsLordaliaPC())
            {
                Utils.WriteLog(SdlCache.ConvertJsonToString(data), Utils.LogType.Comms);
                Utils.WriteLog("{\"HardwareVersion\":\t\"2.0\",\t\"SoftwareVersion\":\t\"1.033-22\",\t\"SerialNumber\":\t\"100100001827\",\t\"Manufacture\":\t\"Inspur\",\t\"Model\":\t\"IS-100\",\t\"TPIN\":\t\"1000000001\",\t\"TaxpayerName\":\t\"SAMPLE TRADERS PLC\",\t\"Addreess\":\t\"12 Sample Avenue\",\t\"ESDTime\":\t\"20200302160707\",\t\"TerminalID\":\t\"010300000075\",\t\"isInitialized\":\ttrue,\t\"isLocked\":\tfalse,\t\"MonitoringInfo\":\t{\t\t\t\t\t\"OfflineNum\":\t0,\t\t\"SingleAmount\":\t0,\t\t\"MonthlyInvoiceQuantity\":\t0,\t\t\"MonthlyCreditNoteAmount\":\t0,\t\t\"InvoiceHoldingQuantity\":\t10,\t\t\"RemainThreshold\":\t20,\t\t\"MonthlyCreditNoteNum\":\t0\t},\t\"TaxInfo\":\t[{\t\t\t\"TaxType\":\t\"01\",\t\t\t\"Category\":\t[{\t\t\t\t\t\"CategoryId\":\t1,\t\t\t\t\t\"TaxLabel\":\t\"A\",\t\t\t\t\t\"TaxName\":\t\"STANDARD RATED\",\t\t\t\t\t\"TaxRate\":\t0.16,\t\t\t\t\t\"EffectiveDate\":\t\"2018-01-10\",\t\t\t\t\t\"ExpiredDate\":\t\"2021-01-01\"\t\t\t\t}, {\t\t\t\t\t\"CategoryId\":\t2,\t\t\t\t\t\"TaxLabel\":\t\"B\",\t\t\t\t\t\"TaxName\":\t\"MTVs\",\t\t\t\t\t\"TaxRate\":\t0.16,\t\t\t\t\t\"EffectiveDate\":\t\"2018-01-10\",\t\t\t\t\t\"ExpiredDate\":\t\"2021-01-01\"\t\t\t\t}, {\t\t\t\t\t\"CategoryId\":\t3,\t\t\t\t\t\"TaxLabel\":\t\"C1\",\t\t\t\t\t\"TaxName\":\t\"EXPORT\",\t\t\t\t\t\"TaxRate\":\t0,\t\t\t\t\t\"EffectiveDate\":\t\"2018-01-10\",\t\t\t\t\t\"ExpiredDate\":\t\"2021-01-01\"\t\t\t\t}, {\t\t\t\t\t\"CategoryId\":\t4,\t\t\t\t\t\"TaxLabel\":\t\"C2\",\t\t\t\t\t\"TaxName\":\t\"PRIVILEGED PERSONS\",\t\t\t\t\t\"TaxRate\":\t0,\t\t\t\t\t\"EffectiveDate\":\t\"2018-01-10\",\t\t\t\t\t\"ExpiredDate\":\t\"2021-01-01\"\t\t\t\t}, {\t\t\t\t\t\"CategoryId\":\t5,\t\t\t\t\t\"TaxLabel\":\t\"C3\",\t\t\t\t\t\"TaxName\":\t\"ZERO RATED\",\t\t\t\t\t\"TaxRate\":\t0,\t\t\t\t\t\"EffectiveDate\":\t\"2018-01-01\",\t\t\t\t\t\"ExpiredDate\":\t\"2021-01-01\"\t\t\t\t}, {\t\t\t\t\t\"CategoryId\":\t6,\t\t\t\t\t\"TaxLabel\":\t\"D\",\t\t\t\t\t\"TaxName\":\t\"EXEMPT\",\t\t\t\t\t\"TaxRate\":\t0,\t\t\t\t\t\"EffectiveDate\":\t\"2018-01-01\",\t\t\t\t\t\"ExpiredDate\":\t\"2021-01-01\"\t\t\t\t}]\t\t}]}", Utils.LogType.Comms);
                JObject responseDataJObject = JObject.Parse("{\"HardwareVersion\":\t\"2.0\",\t\"SoftwareVersion\":\t\"1.033-22\",\t\"SerialNumber\":\t\"100100001827\",\t\"Manufacture\":\t\"Inspur\",\t\"Model\":\t\"IS-100\",\t\"TPIN\":\t\"1000000001\",\t\"TaxpayerName\":\t\"SAMPLE TRADERS PLC\",\t\"Addreess\":\t\"12 Sample Avenue\",\t\"ESDTime\":\t\"20200302160707\",\t\"TerminalID\":\t\"010300000075\",\t\"isInitialized\":\ttrue,\t\"isLocked\":\tfalse,\t\"MonitoringInfo\":\t{\t\t\t\t\t\"OfflineNum\":\t0,\t\t\"SingleAmount\":\t0,\t\t\"MonthlyInvoiceQuantity\":\t0,\t\t\"MonthlyCreditNoteAmount\":\t0,\t\t\"InvoiceHoldingQuantity\":\t10,\t\t\"RemainThreshold\":\t20,\t\t\"MonthlyCreditNoteNum\":\t0\t},\t\"TaxInfo\":\t[{\t\t\t\"TaxType\":\t\"01\",\t\t\t\"Category\":\t[{\t\t\t\t\t\"CategoryId\":\t1,\t\t\t\t\t\"TaxLabel\":\t\"A\",\t\t\t\t\t\"TaxName\":\t\"STANDARD RATED\",\t\t\t\t\t\"TaxRate\":\t0.16,\t\t\t\t\t\"EffectiveDate\":\t\"2018-01-10\",\t\t\t\t\t\"ExpiredDate\":\t\"2021-01-01\"\t\t\t\t}, {\t\t\t\t\t\"CategoryId\":\t2,\t\t\t\t\t\"TaxLabel\":\t\"B\",\t\t\t\t\t\"TaxName\":\t\"MTVs\",\t\t\t\t\t\"TaxRate\":\t0.16,\t\t\t\t\t\"EffectiveDate\":\t\"2018-01-10\",\t\t\t\t\t\"ExpiredDate\":\t\"2021-01-01\"\t\t\t\t}, {\t\t\t\t\t\"CategoryId\":\t3,\t\t\t\t\t\"TaxLabel\":\t\"C1\",\t\t\t\t\t\"TaxName\":\t\"EXPORT\",\t\t\t\t\t\"TaxRate\":\t0,\t\t\t\t\t\"EffectiveDate\":\t\"2018-01-10\",\t\t\t\t\t\"ExpiredDate\":\t\"2021-01-01\"\t\t\t\t}, {\t\t\t\t\t\"CategoryId\":\t4,\t\t\t\t\t\"TaxLabel\":\t\"C2\",\t\t\t\t\t\"TaxName\":\t\"PRIVILEGED PERSONS\",\t\t\t\t\t\"TaxRate\":\t0,\t\t\t\t\t\"EffectiveDate\":\t\"2018-01-10\",\t\t\t\t\t\"ExpiredDate\":\t\"2021-01-01\"\t\t\t\t}, {\t\t\t\t\t\"CategoryId\":\t5,\t\t\t\t\t\"TaxLabel\":\t\"C3\",\t\t\t\t\t\"TaxName\":\t\"ZERO RATED\",\t\t\t\t\t\"TaxRate\":\t0,\t\t\t\t\t\"EffectiveDate\":\t\"2018-01-01\",\t\t\t\t\t\"ExpiredDate\":\t\"2021-01-01\"\t\t\t\t}, {\t\t\t\t\t\"CategoryId\":\t6,\t\t\t\t\t\"TaxLabel\":\t\"D\",\t\t\t\t\t\"TaxName\":\t\"EXEMPT\",\t\t\t\t\t\"TaxRate\":\t0,\t\t\t\t\t\"EffectiveDate\":\t\"2018-01-01\",\t\t\t\t\t\"ExpiredDate\":\t\"2021-01-01\"\t\t\t\t}]\t\t}]}");
                // Runs only when the venue has no terminal ID yet. The venue is reloaded by
                // VenueID, given the reply's TerminalID (or an empty string when absent), and
                // saved. The reload replaces only the local parameter, so the object the caller
                // passed in keeps its empty ESDTerminalID. The network path below does not store a
                // terminal ID.
                if (string.IsNullOrEmpty(pActiveVenue.ESDTerminalID))
                {
                    pActiveVenue = new SdlVenueInfo(pActiveVenue.VenueID);
                    pActiveVenue.ESDTerminalID = responseDataJObject["TerminalID"] == null ? "" : responseDataJObject["TerminalID"].ToString();
                    pActiveVenue.Save();
                }

                return responseDataJObject;
            }

            string responseData = doRequest(pActiveVenue, data, pConnectionType, commandID);
            // The reply is cut out exactly as in signInvoice. Invalid JSON between the braces
            // throws from JObject.Parse, which CheckESDStatus catches and SignInvoice does not.
            if (!string.IsNullOrEmpty(responseData) && (responseData.IndexOf("{") > 0) && (responseData.LastIndexOf("}") > responseData.IndexOf("{")))
            {
                int startPos = responseData.IndexOf("{");
                responseData = responseData.Substring(startPos);
                responseData = responseData.Substring(0, responseData.LastIndexOf("}") + 1);

                JObject responseDataJObject = JObject.Parse(responseData);
                return responseDataJObject;
            }

            return null;
        }

        /// <summary>
        /// Sends one framed request and returns the reply as a UTF-8 string. It returns an empty
        /// string when the transport is not Network, the connection fails or nothing arrives. Every
        /// request is logged before sending and every non-empty reply after it, and exceptions are
        /// logged instead of thrown.
        /// </summary>
        static string doRequest(SdlVenueInfo pActiveVenue, JObject pData, ConnectionType pConnectionType, Byte pCommandID)
        {
            string jsonData = SdlCache.ConvertJsonToString(pData);
            Utils.WriteLog(jsonData, Utils.LogType.Comms);
            string responseData = string.Empty;
            // Only Network is handled. For Serial no bytes are sent and the empty string is
            // returned.
            if (pConnectionType == ConnectionType.Network)
            {
                try
                {
                    // The frame is 0x1A 0x5D, the command byte, the body length as a 4-byte
                    // big-endian integer, the UTF-8 JSON, then a 2-byte check value over all
                    // preceding bytes. For a 300-byte body, the length bytes are 00 00 01 2C and
                    // the frame is 3 + 4 + 300 + 2 = 309 bytes.
                    byte[] jsonBytes = Encoding.UTF8.GetBytes(jsonData);
                    byte[] dataLength = BitConverter.GetBytes(jsonBytes.Length);
                    // BitConverter uses machine byte order, so on little-endian machines the bytes
                    // are reversed to put the most significant byte first.
                    if (BitConverter.IsLittleEndian)
                        Array.Reverse(dataLength);

                    List<byte> dataArr = new List<byte>();
                    dataArr.Add(0x1a);
                    dataArr.Add(0x5d);
                    dataArr.Add(pCommandID);

                    for (int i = 0; i < dataLength.Length; i++)
                    {
                        dataArr.Add(dataLength[i]);
                    }
                    for (int i = 0; i < jsonBytes.Length; i++)
                    {
                        dataArr.Add(jsonBytes[i]);
                    }
                    // The check value covers the header, length and body. It must be computed
                    // after those are added and before it is appended.
                    byte[] crc = cal_crc(dataArr.ToArray(), dataArr.ToArray().Length);
                    // cal_crc returns two bytes in machine order, so reversing them on a
                    // little-endian machine sends the high byte first.
                    if (BitConverter.IsLittleEndian)
                        Array.Reverse(crc);
                    for (int i = 0; i < crc.Length; i++)
                    {
                        dataArr.Add(crc[i]);
                    }

                    // ESDHostName must be a literal IP address. IPAddress.Parse throws on anything
                    // else, which lands in the catch below and yields an empty reply.
                    IPAddress ipAddress = IPAddress.Parse(pActiveVenue.ESDHostName);
                    IPEndPoint endPoint = new IPEndPoint(ipAddress, pActiveVenue.ESDPort);
                    using (Socket socket = new Socket(ipAddress.AddressFamily, SocketType.Stream, ProtocolType.Tcp))
                    {
                        socket.Connect(endPoint);
                        socket.Send(dataArr.ToArray());
                        // This waits, at most 30 s, until the device has sent at least one byte
                        // or closed the connection. The 500 ms pause then lets the rest of the
                        // reply arrive, because the reply is read in one Receive sized to whatever
                        // is available at that moment. Any part of the reply that arrives after
                        // the pause is not read.
                        socket.Poll(30000000, SelectMode.SelectRead);
                        Thread.Sleep(500);

                        // socket.Available is the number of bytes buffered at this moment. When it
                        // is zero the array is empty and the reply string stays empty.
                        byte[] data = new byte[socket.Available];
                        socket.Receive(data);
                        responseData = Encoding.UTF8.GetString(data);
                        // Shutdown runs after the read, and the using block then closes the
                        // socket, so each request uses a fresh connection.
                        socket.Shutdown(SocketShutdown.Both);
                    }
                }
                catch (Exception ex)
                {
                    Utils.WriteLog(ex, Utils.LogType.Comms);
                }
            }
            if (!string.IsNullOrEmpty(responseData))
            {
                Utils.WriteLog(responseData, Utils.LogType.Comms);
            }
            return responseData;
        }

        /// <summary>
        /// Computes a 16-bit check value bit by bit over the first len bytes of ptr, starting from
        /// a zero register. It uses the constant 0x18005, which is 0x8005 plus the bit above bit
        /// 15. Each byte is taken from its most to its least significant bit.
        /// </summary>
        static byte[] cal_crc(byte[] ptr, int len)
        {
            int crc = 0;
            for (int i = 0; i < len; i++)
            {
                // The mask data steps through 0x80, 0x40 and on down to 0x01, giving eight steps
                // per byte; halving 0x01 gives zero and ends the loop.
                for (Byte data = 0x80; data != 0; data /= 2)
                {
                    // The register is shifted left one place, and the constant is XORed in when
                    // bit 15 was set before the shift. The constant is XORed in a second time when
                    // the current message bit is set.
                    if ((crc & 0x8000) != 0)
                    {
                        crc = crc * 2;
                        crc = crc ^ 0x18005;
                    }
                    else
                    {
                        crc = crc * 2;
                    }
                    if ((ptr[i] & data) != 0)
                    {
                        crc = crc ^ 0x18005;
                    }
                }
            }

            // BitConverter returns four bytes for an int, so the copy always runs. It keeps the
            // first two bytes, which on a little-endian machine are the low 16 bits, low byte
            // first.
            byte[] crcArr = BitConverter.GetBytes(crc);
            byte[] crcArrVal = new byte[2];
            if ((crcArr != null) && (crcArr.Length > 2))
            {
                for (int j = 0; j < 2; j++)
                {
                    crcArrVal[j] = crcArr[j];
                }
            }
            return crcArrVal;
        }

        /// <summary>
        /// Opens the port with ASCII encoding and a 3-second read timeout, then attaches
        /// serialPort_DataReceived. That handler has an empty body, so arriving data is not read by
        /// it.
        /// </summary>
        static void startListening(SerialPort pSerialPort)
        {
            pSerialPort.Encoding = Encoding.ASCII;
            pSerialPort.Open();
            pSerialPort.ReadTimeout = 3000;
            pSerialPort.DataReceived += new SerialDataReceivedEventHandler(serialPort_DataReceived);
        }

        static void serialPort_DataReceived(object sender, SerialDataReceivedEventArgs e)
        { }

        /// <summary>
        /// Sends the string as ASCII bytes, where Encoding.ASCII replaces any non-ASCII character
        /// with '?'. The request is logged after the attempt whether or not Send threw, and send
        /// failures are only logged.
        /// </summary>
        static void sendSocketData(Socket pSocket, string pData)
        {
            try
            {
                pSocket.Send(Encoding.ASCII.GetBytes(pData));
            }
            catch (Exception ex)
            {
                Utils.WriteLog(ex, Utils.LogType.Comms);
            }

            Utils.WriteLog("RequestData: " + pData, Utils.LogType.Comms);
        }

        /// <summary>
        /// Reads at most 1024 bytes, and only when some are already available; otherwise it returns
        /// an empty string at once, without waiting. The whole 1024-byte buffer is decoded, so a
        /// shorter reply is followed by NUL characters in the returned and logged string.
        /// </summary>
        static string getSocketData(Socket pSocket)
        {
            string data = string.Empty;
            try
            {
                if (pSocket.Available > 0)
                {
                    byte[] _data = new byte[1024];
                    pSocket.Receive(_data);
                    data = Encoding.ASCII.GetString(_data);
                    Utils.WriteLog("ResponseData: " + data, Utils.LogType.Comms);
                }
            }
            catch (Exception ex)
            {
                Utils.WriteLog(ex, Utils.LogType.Comms);
            }

            return data;
        }
    }
}
