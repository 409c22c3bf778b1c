using System;
using System.Collections.Generic;

namespace BelraBex
{
    /// <summary>
    /// A payment (TransactionID) allocated to an invoice for Amount: a line of SxInvoiceTransaction
    /// marked IsAllocated and IsPayment.
    /// </summary>
    public partial class Allocation
    {
        public int InvoiceID { get; set; }
        public int TransactionID { get; set; }
        public decimal Amount { get; set; }
    }

    public partial class AllocationsClass
    {
        /// <summary>
        /// Allocates each payment to its invoice. False when one is neither a payment nor an invoice
        /// that exists.
        /// </summary>
        public static bool SaveAllocations(List<Allocation> pAllocations, int pActiveUserID)
        {
            foreach (Allocation lAllocation in pAllocations)
            {
                if (SdlCache.Scalar("SELECT TransactionID FROM SdTransactions WHERE TransactionID=@T AND PaymentTypeID IS NOT NULL AND Cancel_TransactionID IS NULL", "@T", lAllocation.TransactionID) == null
                    || SdlCache.Scalar("SELECT InvoiceID FROM SdInvoices WHERE InvoiceID=@I", "@I", lAllocation.InvoiceID) == null)
                {
                    return false;
                }
            }
            foreach (Allocation lAllocation in pAllocations)
            {
                SdlCache.Execute("INSERT INTO SxInvoiceTransaction (InvoiceID,TransactionID,Amount,IsAllocated,IsPayment,IsCancelled,DateCreated) VALUES (@I,@T,@Amount,@Yes,@Yes,@No,@Now)",
                    "@I", lAllocation.InvoiceID, "@T", lAllocation.TransactionID, "@Amount", lAllocation.Amount, "@Yes", true, "@No", false, "@Now", DateTime.Now);
                SdlActivityLog.AddActivity("User allocated payment " + lAllocation.TransactionID + " to invoice " + lAllocation.InvoiceID, Enums.ActivityCategory.Default, lAllocation.InvoiceID, pActiveUserID);
            }
            return true;
        }

        /// <summary>
        /// Takes each payment's allocation off its invoice (the line is kept, marked cancelled).
        /// </summary>
        public static bool RemoveAllocations(List<Allocation> pAllocations, int pActiveUserID)
        {
            int lRemoved = 0;
            foreach (Allocation lAllocation in pAllocations)
            {
                lRemoved += SdlCache.Execute("UPDATE SxInvoiceTransaction SET IsCancelled=@Yes WHERE InvoiceID=@I AND TransactionID=@T AND IsAllocated=@Yes AND (IsCancelled IS NULL OR IsCancelled<>@Yes)",
                    "@I", lAllocation.InvoiceID, "@T", lAllocation.TransactionID, "@Yes", true);
            }
            return lRemoved > 0;
        }
    }
}
