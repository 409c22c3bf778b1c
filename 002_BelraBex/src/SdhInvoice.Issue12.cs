using System;
using System.Collections.Generic;
using System.Linq;

namespace BelraBex
{
    public partial class SdhInvoice
    {
        /// <summary>
        /// The invoice's transactions (their invoice lines not cancelled) and, with
        /// pCheckShowAllocations, the payments allocated to it, by date.
        /// </summary>
        public static List<Structs.AllocInvoiceTransDetail> LoadTransInvoicesView(SdhInvoice pInvoice, bool pCheckShowAllocations)
        {
            return SdlCache.LoadList("SELECT X.InvoiceID,T.TransactionID,T.DateEffective,ISNULL(T.Comments,''),X.Amount,X.IsAllocated," +
                "(SELECT P.Name FROM SdlProducts P WHERE P.ProductID=T.ProductID),(SELECT P.Name FROM SdlPaymentTypes P WHERE P.PaymentTypeID=T.PaymentTypeID)" +
                " FROM SxInvoiceTransaction X INNER JOIN SdTransactions T ON T.TransactionID=X.TransactionID WHERE X.InvoiceID=@ID AND (X.IsCancelled IS NULL OR X.IsCancelled=@No)" +
                (pCheckShowAllocations ? "" : " AND X.IsAllocated=@No") + " ORDER BY T.DateEffective,T.TransactionID",
                (db, r) => new Structs.AllocInvoiceTransDetail
                {
                    InvoiceID = db.SQLGetId(r, 0),
                    TransactionID = db.SQLGetId(r, 1),
                    DateEffective = db.SQLGetDateTime(r, 2),
                    Description = db.SQLGetString(r, 6).Length > 0 ? db.SQLGetString(r, 6) : db.SQLGetString(r, 7).Length > 0 ? db.SQLGetString(r, 7) : db.SQLGetString(r, 3),
                    Amount = db.SQLGetDecimal(r, 4),
                    IsAllocation = db.SQLGetBoolean(r, 5)
                }, "@ID", pInvoice.InvoiceID, "@No", false);
        }

        /// <summary>
        /// Moves the date of a transaction of the invoice; not once a day-end has taken it in.
        /// </summary>
        public static Structs.ResponseStruct InvoiceTransViewDateChange(Structs.UpdateInvoiceTransactionDate pData)
        {
            Structs.ResponseStruct lResponse = new Structs.ResponseStruct { ID = pData.TransactionID, CaptionText = "Transaction date" };
            lResponse.Result = SdlCache.Execute("UPDATE SdTransactions SET DateEffective=@Date WHERE TransactionID=@ID AND SalesReconID IS NULL" +
                " AND TransactionID IN (SELECT X.TransactionID FROM SxInvoiceTransaction X WHERE X.InvoiceID=@InvoiceID)",
                "@Date", pData.NewDate, "@ID", pData.TransactionID, "@InvoiceID", pData.InvoiceID) > 0;
            lResponse.MessageText = lResponse.Result ? "The transaction date was changed." : "The transaction is not on the invoice or a day-end has taken it in; its date was not changed.";
            return lResponse;
        }

        /// <summary>
        /// Takes the allocations of the payments in the invoice's Transactions off the invoice,
        /// or all its allocations when none is given.
        /// </summary>
        public static Structs.ResponseStruct RemoveAllocationViewInvoiceTrans(SdhInvoice pInvoice)
        {
            List<int> lIDs = (pInvoice.Transactions ?? new List<SdhTransaction>()).Select(t => t.TransactionID).ToList();
            List<object> lParams = new List<object> { "@ID", pInvoice.InvoiceID, "@Yes", true };
            for (int i = 0; i < lIDs.Count; i++)
            {
                lParams.AddRange(new object[] { "@T" + i, lIDs[i] });
            }
            int lRemoved = SdlCache.Execute("UPDATE SxInvoiceTransaction SET IsCancelled=@Yes WHERE InvoiceID=@ID AND IsAllocated=@Yes AND (IsCancelled IS NULL OR IsCancelled<>@Yes)" +
                (lIDs.Count > 0 ? " AND TransactionID IN (" + string.Join(",", Enumerable.Range(0, lIDs.Count).Select(i => "@T" + i)) + ")" : ""), lParams.ToArray());
            return new Structs.ResponseStruct { ID = pInvoice.InvoiceID, Result = lRemoved > 0, CaptionText = "Allocations", MessageText = lRemoved + " allocation(s) removed." };
        }
    }
}
