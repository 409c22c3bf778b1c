using System;
using System.Collections.Generic;
using DatabaseHandlers;

namespace BelraBex
{
    public partial class SdhTransaction
    {
        // The expense types that are refunds paid back to the guest.
        internal static readonly string RefundTypes = "(SELECT E.ExpenseTypeID FROM SdlExpenseTypes E WHERE E.ShowRefund=" + DatabaseHandler.SQLBoolean(true) +
            " OR E.ExpenseTypeID=" + ((int)SdlExpenseType.ExTypeRefund).ToString() + ")";

        /// <summary>
        /// Pays pAmount back on the reservation (or the account) as a refund of expense type
        /// pRefundTypeID, which raises the balance by pAmount.
        /// </summary>
        public static bool createRefund(int pResID, int pAccountID, decimal pAmount, int pRefundTypeID, int pActiveUserID, string pTerminalID, int pConfID)
        {
            return addTransaction(pResID, pAccountID, pRefundTypeID, Math.Abs(pAmount), "Refund", pActiveUserID, pTerminalID, pConfID);
        }

        /// <summary>
        /// Charges the cancellation fee pAmount on the reservation (or the account).
        /// </summary>
        public static void CreateCancellationFee(int pResID, int pAccountID, decimal pAmount, int pActiveUserID, string pTerminalID, int pConfID)
        {
            addTransaction(pResID, pAccountID, (int)SdlExpenseType.ExpenseTypeEnum.CancellationFee, pAmount, "Cancellation fee", pActiveUserID, pTerminalID, pConfID);
        }

        private static bool addTransaction(int pResID, int pAccountID, int pExpenseTypeID, decimal pAmount, string pComments, int pUserID, string pTerminalID, int pConfID)
        {
            DateTime lNow = DateTime.Now;
            return SdlCache.Execute("INSERT INTO SdTransactions (TransactionID,ExpenseTypeID,Amount,Tax1,Quantity,UnitPrice,DateEffective,BankDate,DateCreated,Comments,ReservationID,AccountID,Conf_ReservationID,POSTerminalIDs,VenueID,UserID,ContactID)" +
                " VALUES (@ID,@ExpenseTypeID,@Amount,0,1,@Amount,@Now,@Now,@Now,@Comments,@ResID,@AccountID,@ConfID,@TerminalID,@VenueID,@UserID,(SELECT R.ContactID FROM SdReservations R WHERE R.ReservationID=@ResID))",
                "@ID", SdlCache.NewID("SdTransactions", "TransactionID"), "@ExpenseTypeID", pExpenseTypeID, "@Amount", pAmount, "@Now", lNow, "@Comments", pComments,
                "@ResID", pResID > 0 ? (object)pResID : null, "@AccountID", pAccountID > 0 ? (object)pAccountID : null, "@ConfID", pConfID > 0 ? (object)pConfID : null,
                "@TerminalID", pTerminalID, "@VenueID", SdlCache.ActiveVenue == null ? null : (object)SdlCache.ActiveVenue.VenueID, "@UserID", pUserID) == 1;
        }

        /// <summary>
        /// The refunds on the reservation that are not cancelled.
        /// </summary>
        public static List<Structs.RefundTransactions> GetRefundTransactions(int pResID)
        {
            return SdlCache.LoadList("SELECT TransactionID,DateEffective,Comments,Amount FROM SdTransactions WHERE ReservationID=@ResID AND Cancel_TransactionID IS NULL AND ExpenseTypeID IN " + RefundTypes + " ORDER BY TransactionID",
                (db, r) => new Structs.RefundTransactions { TransactionID = db.SQLGetId(r, 0), DateEffective = db.SQLGetDateTime(r, 1), Comments = db.SQLGetString(r, 2), Amount = db.SQLGetDecimal(r, 3) },
                "@ResID", pResID);
        }

        /// <summary>
        /// What the reservation owes: its transactions that are not cancelled summed (charges
        /// positive, payments negative), so an overpayment is below zero.
        /// </summary>
        public static decimal GetRefundReservationBalance(int pResID)
        {
            return Convert.ToDecimal(SdlCache.Scalar("SELECT ISNULL(SUM(Amount),0) FROM SdTransactions WHERE ReservationID=@ResID AND Cancel_TransactionID IS NULL", "@ResID", pResID));
        }

        // Transactions of a reservation that lack the reservation's guest.
        const string ToFix = " FROM SdTransactions WHERE ContactID IS NULL AND ReservationID IN (SELECT R.ReservationID FROM SdReservations R WHERE R.ContactID IS NOT NULL)";

        public static int CountTransactionsToFix()
        {
            return Convert.ToInt32(SdlCache.Scalar("SELECT COUNT(*)" + ToFix));
        }

        /// <summary>
        /// Gives each transaction to fix its reservation's guest, recording who changed it.
        /// </summary>
        public static bool FixTransactions(int pActiveUserID)
        {
            SdlCache.Execute("UPDATE SdTransactions SET ContactID=(SELECT R.ContactID FROM SdReservations R WHERE R.ReservationID=SdTransactions.ReservationID)," +
                "Change_UserID=@UserID,DateChanged=@Now,ChangeReason='Fix transactions' WHERE TransactionID IN (SELECT TransactionID" + ToFix + ")", "@UserID", pActiveUserID, "@Now", DateTime.Now);
            return CountTransactionsToFix() == 0;
        }

        /// <summary>
        /// The charge pRevenueID with its product; TransactionID -1 when there is no such charge.
        /// </summary>
        public static Structs.RevenueDetails GetRevenueDetails(int pRevenueID)
        {
            List<Structs.RevenueDetails> lList = SdlCache.LoadList("SELECT T.TransactionID,T.ProductID,P.Name,T.Quantity,T.UnitPrice,T.Amount,T.Tax1,T.DateEffective FROM SdTransactions T" +
                " LEFT JOIN SdlProducts P ON P.ProductID=T.ProductID WHERE T.TransactionID=@ID",
                (db, r) => new Structs.RevenueDetails { TransactionID = db.SQLGetId(r, 0), ProductID = db.SQLGetId(r, 1), ProductName = db.SQLGetString(r, 2),
                    Quantity = r.IsDBNull(3) ? 0 : Convert.ToInt32(r.GetValue(3)), UnitPrice = db.SQLGetDecimal(r, 4), Amount = db.SQLGetDecimal(r, 5), Tax = db.SQLGetDecimal(r, 6), DateEffective = db.SQLGetDateTime(r, 7) },
                "@ID", pRevenueID);
            return lList.Count > 0 ? lList[0] : new Structs.RevenueDetails { TransactionID = -1 };
        }
    }
}
