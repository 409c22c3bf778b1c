using System;
using System.Collections.Generic;
using System.Linq;
using DatabaseHandlers;
using ResStatus = BelraBex.Enums.ResStatus;

namespace BelraBex
{
    public partial class SdhReservation
    {
        // The guest's name of reservation R, and what R owes (transactions not cancelled).
        static string guestName { get { string c = SdlCache.GetSharedTableName("SdContacts"); return "(SELECT ISNULL(C.FirstName,'')+' '+ISNULL(C.LastName,'') FROM " + c + " C WHERE C.ContactID=R.ContactID)"; } }
        const string Balance = "(SELECT ISNULL(SUM(T.Amount),0) FROM SdTransactions T WHERE T.ReservationID=R.ReservationID AND T.Cancel_TransactionID IS NULL)";
        const string ProductName = "(SELECT P.Name FROM SdlProducts P WHERE P.ProductID=R.ProductID)";

        /// <summary>
        /// Invoices, on pInvDate, each checked-out reservation's transactions that are on no
        /// invoice yet: one invoice per reservation.
        /// </summary>
        public static bool InvoiceAllHistory(DateTime pInvDate, int pActiveUserID)
        {
            return invoiceAll(ResStatus.CheckedOut, pInvDate, pActiveUserID);
        }

        /// <summary>
        /// The same for the cancelled reservations, whose transactions are cancellation fees.
        /// </summary>
        public static bool InvoiceAllHistoryCancellationFees(DateTime pInvDate, int pActiveUserID)
        {
            return invoiceAll(ResStatus.Cancelled, pInvDate, pActiveUserID);
        }

        static bool invoiceAll(ResStatus pStatus, DateTime pInvDate, int pUserID)
        {
            const string lOpen = " FROM SdTransactions T WHERE T.Cancel_TransactionID IS NULL AND NOT EXISTS (SELECT 1 FROM SxInvoiceTransaction X WHERE X.TransactionID=T.TransactionID AND (X.IsCancelled IS NULL OR X.IsCancelled=0))";
            List<int[]> lRes = SdlCache.LoadList("SELECT R.ReservationID,R.ContactID FROM SdReservations R WHERE R.ReservationStatusID=@Status AND EXISTS (SELECT 1" + lOpen + " AND T.ReservationID=R.ReservationID) ORDER BY R.ReservationID",
                (db, r) => new[] { db.SQLGetId(r, 0), db.SQLGetId(r, 1) }, "@Status", (int)pStatus);
            foreach (int[] lR in lRes)
            {
                int lInvoiceID = SdlCache.NewID("SdInvoices", "InvoiceID");
                DateTime lNow = DateTime.Now;
                SdlCache.Execute("INSERT INTO SdInvoices (InvoiceID,DateCreated,IssueDate,ReservationID,ContactID,IsCancelled,IsProforma,UserID) VALUES (@ID,@Now,@Date,@ResID,@ContactID,0,0,@UserID)",
                    "@ID", lInvoiceID, "@Now", lNow, "@Date", pInvDate, "@ResID", lR[0], "@ContactID", lR[1] > 0 ? (object)lR[1] : null, "@UserID", pUserID);
                SdlCache.Execute("INSERT INTO SxInvoiceTransaction (InvoiceID,TransactionID,Amount,IsAllocated,IsCancelled,DateCreated,IsPayment) SELECT @ID,T.TransactionID,T.Amount,0,0,@Now," +
                    "CASE WHEN T.PaymentTypeID IS NULL THEN 0 ELSE 1 END" + lOpen + " AND T.ReservationID=@ResID", "@ID", lInvoiceID, "@Now", lNow, "@ResID", lR[0]);
            }
            return true;
        }

        /// <summary>
        /// The reservations the guest overpaid (balance below zero) and, with pShowProcessed,
        /// also those already refunded.
        /// </summary>
        public static List<Structs.RefundReservations> GetRefundReservations(bool pShowProcessed)
        {
            string lRefunded = "EXISTS (SELECT 1 FROM SdTransactions F WHERE F.ReservationID=R.ReservationID AND F.Cancel_TransactionID IS NULL AND F.ExpenseTypeID IN " + SdhTransaction.RefundTypes + ")";
            return SdlCache.LoadList("SELECT R.ReservationID," + guestName + ",R.DateArrival,R.DateDepart," + Balance + ",CASE WHEN " + lRefunded + " THEN 1 ELSE 0 END FROM SdReservations R" +
                " WHERE " + Balance + "<0" + (pShowProcessed ? " OR " + lRefunded : "") + " ORDER BY R.ReservationID",
                (db, r) => new Structs.RefundReservations { ReservationID = db.SQLGetId(r, 0), GuestName = db.SQLGetString(r, 1).Trim(), DateArrival = db.SQLGetDateTime(r, 2),
                    DateDeparture = db.SQLGetDateTime(r, 3), Balance = db.SQLGetDecimal(r, 4), Processed = Convert.ToInt32(r.GetValue(5)) == 1 });
        }

        /// <summary>
        /// True when the guest overpaid the reservation, so a refund is due.
        /// </summary>
        public static bool CheckRefund(int pResID)
        {
            return SdhTransaction.GetRefundReservationBalance(pResID) < 0;
        }

        /// <summary>
        /// The cancelled reservations, with pFutureChecked only those that would arrive today or later.
        /// </summary>
        public static List<Structs.CancelledReservations> GetCancelledReservationStruct(bool pFutureChecked)
        {
            return SdlCache.LoadList("SELECT R.ReservationID," + guestName + ",R.DateArrival,R.DateDepart,R.CancelDate,R.CancelReason,R.Restored_ReservationID FROM SdReservations R" +
                " WHERE R.ReservationStatusID=@Cancelled" + (pFutureChecked ? " AND R.DateArrival>=@Today" : "") + " ORDER BY R.DateArrival,R.ReservationID",
                (db, r) => new Structs.CancelledReservations { ReservationID = db.SQLGetId(r, 0), GuestName = db.SQLGetString(r, 1).Trim(), DateArrival = db.SQLGetDateTime(r, 2),
                    DateDeparture = db.SQLGetDateTime(r, 3), CancelDate = db.SQLGetDateTime(r, 4), CancelReason = db.SQLGetString(r, 5), RestoredID = db.SQLGetId(r, 6) },
                "@Cancelled", (int)ResStatus.Cancelled, "@Today", DateTime.Today);
        }

        /// <summary>
        /// Records that cancelled reservation pResID was restored as reservation pRestoredID.
        /// </summary>
        public static void UpdateRestoredID(int pResID, int pRestoredID)
        {
            SdlCache.Execute("UPDATE SdReservations SET Restored_ReservationID=@RestoredID WHERE ReservationID=@ResID", "@RestoredID", pRestoredID, "@ResID", pResID);
        }

        /// <summary>
        /// The provisional and confirmed reservations not marked no-show that should have arrived:
        /// on pArrivalDate with pByArrivalDate, else by it; with pByBalance only those owing.
        /// </summary>
        public static IEnumerable<Structs.NoShowReservations> NoShowsReservations(bool pByArrivalDate, bool pByBalance, DateTime pArrivalDate)
        {
            return SdlCache.LoadList("SELECT R.ReservationID," + guestName + "," + ProductName + ",R.DateArrival,R.DateDepart," + Balance + " FROM SdReservations R" +
                " WHERE R.ReservationStatusID IN (@Provisional,@Confirmed) AND (R.NoShow IS NULL OR R.NoShow=" + DatabaseHandler.SQLBoolean(false) + ") AND R.DateArrival<@End" +
                (pByArrivalDate ? " AND R.DateArrival>=@Day" : "") + (pByBalance ? " AND " + Balance + ">0" : "") + " ORDER BY R.DateArrival,R.ReservationID",
                (db, r) => new Structs.NoShowReservations { ReservationID = db.SQLGetId(r, 0), GuestName = db.SQLGetString(r, 1).Trim(), ProductName = db.SQLGetString(r, 2),
                    DateArrival = db.SQLGetDateTime(r, 3), DateDeparture = db.SQLGetDateTime(r, 4), Balance = db.SQLGetDecimal(r, 5) },
                "@Provisional", (int)ResStatus.Provisional, "@Confirmed", (int)ResStatus.Confirmed, "@Day", pArrivalDate.Date, "@End", pArrivalDate.Date.AddDays(1));
        }

        /// <summary>
        /// The provisional and confirmed reservations arriving on pArrivalDate; with
        /// pCheckAllGuests only those with a guest for every adult.
        /// </summary>
        public static IEnumerable<Structs.ReadyForCheckInReservations> loadReadyForCheckInReservations(DateTime pArrivalDate, bool pCheckAllGuests)
        {
            const string lGuests = "(SELECT COUNT(*) FROM SxReservationContacts X WHERE X.ReservationID=R.ReservationID)";
            return SdlCache.LoadList("SELECT R.ReservationID," + guestName + "," + ProductName + ",R.DateArrival,R.DateDepart,R.ReservationStatusID," + lGuests + " FROM SdReservations R" +
                " WHERE R.ReservationStatusID IN (@Provisional,@Confirmed) AND R.DateArrival>=@Day AND R.DateArrival<@End" + (pCheckAllGuests ? " AND " + lGuests + ">=R.Adults" : "") +
                " ORDER BY R.ReservationID",
                (db, r) => new Structs.ReadyForCheckInReservations { ReservationID = db.SQLGetId(r, 0), GuestName = db.SQLGetString(r, 1).Trim(), ProductName = db.SQLGetString(r, 2),
                    DateArrival = db.SQLGetDateTime(r, 3), DateDeparture = db.SQLGetDateTime(r, 4), ReservationStatusID = db.SQLGetId(r, 5), Guests = Convert.ToInt32(r.GetValue(6)) },
                "@Provisional", (int)ResStatus.Provisional, "@Confirmed", (int)ResStatus.Confirmed, "@Day", pArrivalDate.Date, "@End", pArrivalDate.Date.AddDays(1));
        }

        /// <summary>
        /// The in-house reservations departing on pDepartureDate, with what each owes.
        /// </summary>
        public static IEnumerable<Structs.ReadyForCheckOutReservations> loadReadyForCheckOutReservations(DateTime pDepartureDate)
        {
            return SdlCache.LoadList("SELECT R.ReservationID," + guestName + "," + ProductName + ",R.DateDepart," + Balance + " FROM SdReservations R" +
                " WHERE R.ReservationStatusID=@InHouse AND R.DateDepart>=@Day AND R.DateDepart<@End ORDER BY R.ReservationID",
                (db, r) => new Structs.ReadyForCheckOutReservations { ReservationID = db.SQLGetId(r, 0), GuestName = db.SQLGetString(r, 1).Trim(), ProductName = db.SQLGetString(r, 2),
                    DateDeparture = db.SQLGetDateTime(r, 3), Balance = db.SQLGetDecimal(r, 4) },
                "@InHouse", (int)ResStatus.InHouse, "@Day", pDepartureDate.Date, "@End", pDepartureDate.Date.AddDays(1));
        }
    }
}
