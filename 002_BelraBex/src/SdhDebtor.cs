using System.Collections.Generic;

namespace BelraBex
{
    /// <summary>
    /// A debtor's account as a statement shows it: an account (AccountID) or a reservation's
    /// folio (ReservationID), with its invoices, payments, expenses, the allocations of payments to
    /// invoices, and the commissions paid.
    /// </summary>
    public class SdhDebtor
    {
        public int AccountID { get; set; }
        public int ReservationID { get; set; }
        public List<Structs.DebtorInvoice> DebtorInvoices { get; set; }
        public List<Structs.DebtorTrans> DebtorPayments { get; set; }
        public List<Structs.DebtorTrans> DebtorExpenses { get; set; }
        public List<Structs.DebtorTrans> PaymentAllocations { get; set; }
        public List<Structs.DebtorCommTrans> DebtorCommisionsPaid { get; set; }
    }
}
