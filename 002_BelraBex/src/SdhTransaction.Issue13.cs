using System.Collections.Generic;
using System;

namespace BelraBex
{
    public partial class SdhTransaction
    {
        private const string accomCharges = "FROM SdTransactions T INNER JOIN SdlProducts P ON P.ProductID=T.ProductID INNER JOIN SdlProductTypes PT ON PT.ProductTypeID=P.ProductTypeID" +
            " WHERE T.ReservationID=@ResID AND PT.ProductTypeType=@Room AND T.Cancel_TransactionID IS NULL";

        /// <summary>
        /// The transactions that carry a tip, paid out or not as pTipPaid asks, within the dates
        /// when pAddDates.
        /// </summary>
        public static List<Structs.TipInfo> GetTipTransactions(bool pTipPaid, bool pAddDates, DateTime pStartDate, DateTime pEndDate)
        {
            return SdlCache.LoadList("SELECT T.TransactionID,T.ReservationID,T.UserID,U.Firstname,U.Lastname,T.DateEffective,T.TipAmount,T.TipPaid FROM SdTransactions T LEFT JOIN SdUsers U ON U.UserID=T.UserID" +
                " WHERE T.TipAmount<>0 AND T.Cancel_TransactionID IS NULL AND T.TipPaid=@TipPaid" + (pAddDates ? " AND T.DateEffective>=@Start AND T.DateEffective<@End" : "") + " ORDER BY T.DateEffective,T.TransactionID",
                (db, r) => new Structs.TipInfo
                {
                    TransactionID = db.SQLGetId(r, 0), ReservationID = db.SQLGetId(r, 1), UserID = db.SQLGetId(r, 2),
                    UserName = (db.SQLGetString(r, 3) + " " + db.SQLGetString(r, 4)).Trim(), DateEffective = db.SQLGetDateTime(r, 5), TipAmount = db.SQLGetDecimal(r, 6), TipPaid = db.SQLGetBoolean(r, 7)
                }, "@TipPaid", pTipPaid, "@Start", pStartDate.Date, "@End", pEndDate.Date.AddDays(1));
        }

        /// <summary>
        /// True when a room charge of the reservation stands on an invoice that is not cancelled.
        /// </summary>
        public static bool IsAccommodationChargeInvoiced(int pResID)
        {
            return Convert.ToInt32(SdlCache.Scalar("SELECT COUNT(*) " + accomCharges + " AND EXISTS (SELECT 1 FROM SxInvoiceTransaction X JOIN SdInvoices I ON I.InvoiceID=X.InvoiceID" +
                " WHERE X.TransactionID=T.TransactionID AND (X.IsCancelled IS NULL OR X.IsCancelled=@No) AND (I.IsCancelled IS NULL OR I.IsCancelled=@No))", "@ResID", pResID, "@Room", (int)Enums.ProductTypeType.Room, "@No", false)) > 0;
        }

        /// <summary>
        /// Puts the reservation in room pProductID and moves its room charges that are not yet
        /// invoiced onto that room. False when the reservation is not found.
        /// </summary>
        public static bool AllocateAccommodation(int pResID, int pProductID, int pActiveUserID)
        {
            if (SdlCache.Execute("UPDATE SdReservations SET ProductID=@ProductID WHERE ReservationID=@ResID", "@ProductID", pProductID, "@ResID", pResID) != 1)
                return false;
            SdlCache.Execute("UPDATE SdTransactions SET ProductID=@ProductID,Change_UserID=@UserID,DateChanged=@Now WHERE TransactionID IN (SELECT T.TransactionID " + accomCharges +
                " AND NOT EXISTS (SELECT 1 FROM SxInvoiceTransaction X WHERE X.TransactionID=T.TransactionID AND (X.IsCancelled IS NULL OR X.IsCancelled=@No)))",
                "@ProductID", pProductID, "@UserID", pActiveUserID, "@Now", DateTime.Now, "@ResID", pResID, "@Room", (int)Enums.ProductTypeType.Room, "@No", false);
            return true;
        }
    }
}
