using System.Collections.Generic;
using DatabaseHandlers;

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

        /// <summary>
        /// An SQL expression, never NULL, for what was allocated from debtor accounts to the
        /// invoices of a reservation between two dates (whole days): payments on an account, not
        /// on the reservation, linked to those invoices by an allocation in SxInvoiceTransaction.
        /// pReservationID is an SQL expression for the reservation, pFrom and pTo the names of
        /// date parameters; pConference takes the invoices of a conference (Conf_ReservationID).
        /// </summary>
        public static string GetDebtorAlloctionSQL(bool pConference, string pFrom, string pTo, string pReservationID)
        {
            return "SELECT ISNULL(SUM(DX.Amount), 0) FROM SxInvoiceTransaction DX" +
                " INNER JOIN SdInvoices DI ON DI.InvoiceID=DX.InvoiceID" +
                " INNER JOIN SdTransactions DT ON DT.TransactionID=DX.TransactionID" +
                " WHERE DX.IsAllocated=" + DatabaseHandler.SQLBoolean(true) + " AND DX.IsCancelled=" + DatabaseHandler.SQLBoolean(false) +
                " AND DT.PaymentTypeID IS NOT NULL AND DT.Cancel_TransactionID IS NULL AND DT.ReservationID IS NULL" +
                " AND DI." + (pConference ? "Conf_ReservationID" : "ReservationID") + "=" + pReservationID +
                " AND DX.DateCreated>=" + pFrom + " AND DX.DateCreated<DATEADD(DAY, 1, " + pTo + ")";
        }
    }
}
