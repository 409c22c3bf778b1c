using System;
using System.Collections.Generic;
using System.Linq;

namespace BelraBex
{
    public partial class SdhTransaction
    {
        public int ReservationID { get; set; }

        /// <summary>
        /// Cancels the transaction: a reversal (the amounts negated) is booked against it and each
        /// names the other in Cancel_TransactionID, so neither counts in a balance again; its
        /// levies go with it and its invoice lines are marked cancelled. False when it is unknown
        /// or already cancelled.
        /// </summary>
        public bool CancelTransaction(string pReason, int pActiveUserID)
        {
            List<int> lIDs = SdlCache.LoadList("SELECT TransactionID FROM SdTransactions WHERE (TransactionID=@ID OR LevySource_TransactionID=@ID) AND Cancel_TransactionID IS NULL ORDER BY TransactionID",
                (db, r) => db.SQLGetId(r, 0), "@ID", TransactionID);
            if (!lIDs.Contains(TransactionID))
            {
                return false;
            }
            foreach (int lID in lIDs)
            {
                int lReversal = SdlCache.NewID("SdTransactions", "TransactionID");
                object[] lParams = { "@ID", lID, "@New", lReversal, "@Reason", pReason ?? "", "@UserID", SdhReservation.Id(pActiveUserID), "@Now", DateTime.Now };
                SdlCache.Execute("INSERT INTO SdTransactions (TransactionID,ProductID,Amount,Tax1,Tax1Perc,Tax1_TaxID,Quantity,UnitPrice,PaymentTypeID,ExpenseTypeID,LevyID,AccountID,ContactID,ReservationID," +
                    "Conf_ReservationID,VenueID,Package_RateNameID,DateEffective,DateCreated,UserID,Comments,Cancel_TransactionID) SELECT @New,ProductID,-Amount,-Tax1,Tax1Perc,Tax1_TaxID,-Quantity,UnitPrice," +
                    "PaymentTypeID,ExpenseTypeID,LevyID,AccountID,ContactID,ReservationID,Conf_ReservationID,VenueID,Package_RateNameID,DateEffective,@Now,@UserID,@Reason,TransactionID FROM SdTransactions WHERE TransactionID=@ID", lParams);
                SdlCache.Execute("UPDATE SdTransactions SET Cancel_TransactionID=@New,ChangeReason=@Reason,Change_UserID=@UserID,DateChanged=@Now WHERE TransactionID=@ID", lParams);
                SdlCache.Execute("UPDATE SxInvoiceTransaction SET IsCancelled=@Yes WHERE TransactionID=@ID", "@Yes", true, "@ID", lID);
            }
            SdlActivityLog.AddActivity("User cancelled transaction " + TransactionID + ": " + pReason, Enums.ActivityCategory.Default,
                Convert.ToInt32(SdlCache.Scalar("SELECT ISNULL(ReservationID,-1) FROM SdTransactions WHERE TransactionID=@ID", "@ID", TransactionID)), pActiveUserID);
            return true;
        }

        /// <summary>
        /// Cancels each of the transactions that is on the reservation's folio and not cancelled yet.
        /// </summary>
        public static Structs.ReservationTransCanceledStruct CancelReservationTransactions(List<int> pTranIDs, string pReason, int pReservationID, int pActiveUserID)
        {
            Structs.ReservationTransCanceledStruct lResult = new Structs.ReservationTransCanceledStruct { Cancelled = new List<int>(), NotCancelled = new List<int>() };
            foreach (int lID in pTranIDs ?? new List<int>())
            {
                bool lOnFolio = SdlCache.Scalar("SELECT TransactionID FROM SdTransactions WHERE TransactionID=@ID AND ReservationID=@ResID", "@ID", lID, "@ResID", pReservationID) != null;
                (lOnFolio && new SdhTransaction(Enums.TransactionTypes.Income) { TransactionID = lID }.CancelTransaction(pReason, pActiveUserID) ? lResult.Cancelled : lResult.NotCancelled).Add(lID);
            }
            lResult.Result = lResult.NotCancelled.Count == 0;
            lResult.MessageText = lResult.Cancelled.Count + " transaction(s) cancelled" + (lResult.NotCancelled.Count > 0 ? ", " + lResult.NotCancelled.Count + " could not be cancelled." : ".");
            return lResult;
        }

        /// <summary>
        /// Puts the group on a charge master (pChargeMaster) or takes it off: the charges of the
        /// group's reservations move to the master's folio, or those moved there go back to the
        /// reservation they came from. Payments stay where they are.
        /// </summary>
        public static void ChangeGroupAllocation(int pGroupResID, bool pChargeMaster, int pActiveUserID)
        {
            SdlCache.Execute("UPDATE SdReservations SET ChargeMaster=@CM WHERE ReservationID=@G OR Group_ReservationID=@G", "@CM", pChargeMaster, "@G", pGroupResID);
            if (pChargeMaster)
            {
                SdlCache.Execute("UPDATE SdTransactions SET TransferedFrom_ReservationID=ISNULL(TransferedFrom_ReservationID,ReservationID),ReservationID=@G WHERE PaymentTypeID IS NULL AND Cancel_TransactionID IS NULL" +
                    " AND ReservationID IN (SELECT ReservationID FROM SdReservations WHERE Group_ReservationID=@G AND ReservationID<>@G)", "@G", pGroupResID);
            }
            else
            {
                SdlCache.Execute("UPDATE SdTransactions SET ReservationID=TransferedFrom_ReservationID WHERE ReservationID=@G AND TransferedFrom_ReservationID IS NOT NULL", "@G", pGroupResID);
            }
            SdlActivityLog.AddActivity("User " + (pChargeMaster ? "set" : "removed") + " the group's charge master", Enums.ActivityCategory.Default, pGroupResID, pActiveUserID);
        }

        /// <summary>
        /// Moves the chosen transactions of the reservation to the master or chosen reservation.
        /// </summary>
        public static bool SplitBillingAccountTransactions(Structs.SplitTransData pData, int pActiveUserID)
        {
            return move(pData.TransactionIDs, pData.ReservationID, pData.To_ReservationID, pActiveUserID);
        }

        /// <summary>
        /// Moves the chosen transactions (a refund or deposit) of the original reservation to the
        /// chosen reservation.
        /// </summary>
        public static bool ReAllocateTransactionsToBillingAccount(Structs.ReAllocateTransData pData, int pOrigionalReservationID, int pActiveUserID)
        {
            return move(pData.TransactionIDs, pOrigionalReservationID, pData.ReservationID, pActiveUserID);
        }

        static bool move(List<int> pTranIDs, int pFromResID, int pToResID, int pActiveUserID)
        {
            if (pTranIDs == null || pTranIDs.Count == 0 || pToResID <= 0 || pFromResID == pToResID)
            {
                return false;
            }
            List<object> lParams = new List<object> { "@From", pFromResID, "@To", pToResID };
            for (int i = 0; i < pTranIDs.Count; i++)
            {
                lParams.AddRange(new object[] { "@T" + i, pTranIDs[i] });
            }
            int lMoved = SdlCache.Execute("UPDATE SdTransactions SET ReservationID=@To,TransferedFrom_ReservationID=ISNULL(TransferedFrom_ReservationID,@From) WHERE ReservationID=@From AND TransactionID IN (" +
                string.Join(",", Enumerable.Range(0, pTranIDs.Count).Select(i => "@T" + i)) + ")", lParams.ToArray());
            if (lMoved > 0)
            {
                SdlActivityLog.AddActivity("User moved " + lMoved + " transaction(s) to reservation " + pToResID, Enums.ActivityCategory.Default, pFromResID, pActiveUserID);
            }
            return lMoved > 0;
        }
    }
}
