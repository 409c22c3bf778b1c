using System.Collections.Generic;
using System;

namespace BelraBex
{
    public partial class SdhInvoice
    {
        public SdhInvoice()
        {
        }

        public SdhInvoice LoadInvoice1(int pInvoiceID)
        {
            return new SdhInvoice(pInvoiceID);
        }

        /// <summary>
        /// An invoice may not be dated before the last day-end: that day is closed.
        /// </summary>
        public static bool IsValidInvoiceDate(DateTime pDateTime)
        {
            return pDateTime.Date >= DayEndAnalysisClass.getLastDayEndDate().Date;
        }

        /// <summary>
        /// A stored invoice that is neither cancelled nor a pro forma and carries no credit note
        /// that stands.
        /// </summary>
        public static bool MayCreditNoteInvoice(int pInvoiceID, int pActiveUserID)
        {
            return Convert.ToInt32(SdlCache.Scalar("SELECT COUNT(*) FROM SdInvoices I WHERE I.InvoiceID=@ID AND (I.IsCancelled IS NULL OR I.IsCancelled=@No) AND (I.IsProforma IS NULL OR I.IsProforma=@No)" +
                " AND NOT EXISTS (SELECT 1 FROM SdTransactions T WHERE T.CreditNote_InvoiceID=I.InvoiceID AND T.Cancel_TransactionID IS NULL)", "@ID", pInvoiceID, "@No", false)) > 0;
        }

        /// <summary>
        /// The invoices of an account (pIsAccount), of a reservation, or of a group reservation
        /// and its rooms (pIsGroup); cancelled ones only with pShowCancel.
        /// </summary>
        public static List<Structs.InvoiceViewStruct> LoadInvoicesView(int pID, bool pIsAccount, bool pIsGroup, bool pShowCancel)
        {
            string lWhere = pIsAccount ? "I.AccountID=@ID" : pIsGroup ? "(I.ReservationID=@ID OR I.ReservationID IN (SELECT R.ReservationID FROM SdReservations R WHERE R.Group_ReservationID=@ID))" : "I.ReservationID=@ID";
            return SdlCache.LoadList("SELECT I.InvoiceID,I.IssueDate,I.AccountID,I.ReservationID,I.IsCancelled,I.IsProforma,I.Comments," +
                "(SELECT SUM(T.Amount) FROM SxInvoiceTransaction X JOIN SdTransactions T ON T.TransactionID=X.TransactionID WHERE X.InvoiceID=I.InvoiceID AND (X.IsCancelled IS NULL OR X.IsCancelled=@No)) " +
                "FROM SdInvoices I WHERE " + lWhere + (pShowCancel ? "" : " AND (I.IsCancelled IS NULL OR I.IsCancelled=@No)") + " ORDER BY I.InvoiceID",
                (db, r) => new Structs.InvoiceViewStruct
                {
                    InvoiceID = db.SQLGetId(r, 0), IssueDate = db.SQLGetDateTime(r, 1), AccountID = db.SQLGetId(r, 2), ReservationID = db.SQLGetId(r, 3),
                    IsCancelled = db.SQLGetBoolean(r, 4), IsProforma = db.SQLGetBoolean(r, 5), Comments = db.SQLGetString(r, 6), Amount = db.SQLGetDecimal(r, 7)
                }, "@ID", pID, "@No", false);
        }

        private static int countOnReservation(int pResID, string pAccount)
        {
            return Convert.ToInt32(SdlCache.Scalar("SELECT COUNT(*) FROM SdInvoices WHERE ReservationID=@ResID AND (IsCancelled IS NULL OR IsCancelled=@No) AND AccountID IS " + pAccount, "@ResID", pResID, "@No", false));
        }

        /// <summary>
        /// The reservation's invoices that stand, made out to an account.
        /// </summary>
        public static int CountAccountInvoicesOnReservation(int pResID)
        {
            return countOnReservation(pResID, "NOT NULL");
        }

        public static int CountGuestInvoicesOnReservation(int pResID)
        {
            return countOnReservation(pResID, "NULL");
        }
    }
}
