using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using DatabaseHandlers;
using DatabaseHandlers.DatabaseInterface;
using System.Linq;

namespace BelraBex
{
    /// <summary>
    /// A transaction on a folio or account (a row of SdTransactions): a charge for a product, a
    /// levy, a payment or an expense. Amount includes the tax Tax1.
    /// </summary>
    public partial class SdhTransaction
    {
        /// <summary>
        /// One line of a document as it is shown: the transactions behind it (mTransacts) summed,
        /// with their levies (mLevies, tax mLevyTaxes) kept apart from the line's own amount.
        /// </summary>
        public struct sTransDispInfo
        {
            public DateTime mDateEffective;
            public string mDateEffectiveShort;
            public string mBankDateShort;
            public string mDescription;
            public int mProductID;
            public int mLevyID;
            public int mPaymentTypeID;
            public int mExpenseTypeID;
            public int mRateNameID;
            /// <summary>
            /// The rate name of the package the line belongs to, or 0 or less when it is none.
            /// </summary>
            public int mPackageID;
            public int mQuantity;
            public decimal mUnitPrice;
            public decimal mAmount;
            public decimal mTax;
            public decimal mLevies;
            public decimal mLevyTaxes;
            public List<SdhTransaction> mTransacts;
        }

        Enums.TransactionTypes mTransactionType;

        public SdhTransaction(Enums.TransactionTypes pTransactionType)
        {
            mTransactionType = pTransactionType;
        }

        public int TransactionID { get; set; }
        public int TransactionId { get { return TransactionID; } set { TransactionID = value; } }
        public int ProductID { get; set; }
        public int LevyID { get; set; }
        public int ExpenseTypeID { get; set; }
        public decimal Amount { get; set; }
        public decimal Tax1 { get; set; }
        public double Tax1Perc { get; set; }
        public int Quantity { get; set; }
        public string Comments { get; set; }
        /// <summary>
        /// For a levy, the transaction it was levied on.
        /// </summary>
        public int LevySource_TransactionID { get; set; }
        /// <summary>
        /// For a write-off, the invoice it writes off.
        /// </summary>
        public int WriteOff_InvoiceID { get; set; }
        /// <summary>
        /// The accounting-system GUIDs of the product and the levy, from SdlPastelMappings.
        /// </summary>
        public Guid ProductGuid { get; set; }
        public Guid LevyGuid { get; set; }

        /// <summary>
        /// Loads the transactions that pSQL selects: the text after "FROM SdTransactions", for
        /// example " (NOLOCK) WHERE ...". Columns in it are unqualified or qualified with
        /// SdTransactions.
        /// </summary>
        public List<SdhTransaction> LoadTransactions(string pSQL)
        {
            return load(mTransactionType, pSQL);
        }

        internal static List<SdhTransaction> load(Enums.TransactionTypes pTransactionType, string pSQL, params KeyValuePair<string, object>[] pParameters)
        {
            List<SdhTransaction> lTrans = new List<SdhTransaction>();
            try
            {
                using (IDatabase lDB = DatabaseHandler.GetDatabaseHandler())
                {
                    lDB.CreateCommand("SELECT TransactionID,ProductID,LevyID,ExpenseTypeID,Amount,Tax1,Tax1Perc,Quantity,Comments,LevySource_TransactionID,WriteOff_InvoiceID," +
                        "(SELECT TOP 1 M.InternalGuid FROM SdlPastelMappings M WHERE M.ProductID=SdTransactions.ProductID AND M.CloseID IS NULL)," +
                        "(SELECT TOP 1 M.InternalGuid FROM SdlPastelMappings M WHERE M.LevyID=SdTransactions.LevyID AND M.CloseID IS NULL)" +
                        " FROM SdTransactions" + pSQL);
                    foreach (KeyValuePair<string, object> lParameter in pParameters)
                        lDB.AddParameter(lParameter.Key, lParameter.Value is DateTime ? DbType.DateTime : lParameter.Value is bool ? DbType.Boolean : DbType.Int32, lParameter.Value);
                    using (DbDataReader lReader = lDB.ExecuteReader())
                    {
                        while (lReader.Read())
                        {
                            lTrans.Add(new SdhTransaction(pTransactionType)
                            {
                                TransactionID = lDB.SQLGetId(lReader, 0),
                                ProductID = lDB.SQLGetId(lReader, 1),
                                LevyID = lDB.SQLGetId(lReader, 2),
                                ExpenseTypeID = lDB.SQLGetId(lReader, 3),
                                Amount = lDB.SQLGetDecimal(lReader, 4),
                                Tax1 = lDB.SQLGetDecimal(lReader, 5),
                                Tax1Perc = lReader.IsDBNull(6) ? 0 : Convert.ToDouble(lReader.GetValue(6)),
                                Quantity = lReader.IsDBNull(7) ? 0 : Convert.ToInt32(lReader.GetValue(7)),
                                Comments = lDB.SQLGetString(lReader, 8),
                                LevySource_TransactionID = lDB.SQLGetId(lReader, 9),
                                WriteOff_InvoiceID = lDB.SQLGetId(lReader, 10),
                                ProductGuid = lDB.SQLGetGuid(lReader, 11),
                                LevyGuid = lDB.SQLGetGuid(lReader, 12)
                            });
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                throw new Exception("Could not load transactions", ex);
            }
            return lTrans;
        }

        /// <summary>
        /// True when the folio holds a room charge (a product of a room type) that is neither
        /// zero nor cancelled.
        /// </summary>
        public static bool AccomChargeExist(int pReservationID)
        {
            if (pReservationID <= 0)
                return false;
            try
            {
                using (IDatabase lDB = DatabaseHandler.GetDatabaseHandler())
                {
                    lDB.CreateCommand("SELECT COUNT(*) FROM SdTransactions T INNER JOIN SdlProducts P ON P.ProductID=T.ProductID INNER JOIN SdlProductTypes PT ON PT.ProductTypeID=P.ProductTypeID" +
                        " WHERE T.ReservationID=@ReservationID AND PT.ProductTypeType=@Room AND T.Amount<>0 AND T.Cancel_TransactionID IS NULL");
                    lDB.AddParameter("@ReservationID", DbType.Int32, pReservationID);
                    lDB.AddParameter("@Room", DbType.Int32, (int)Enums.ProductTypeType.Room);
                    return Convert.ToInt32(lDB.ExecuteScalar()) > 0;
                }
            }
            catch (Exception ex)
            {
                throw new Exception("Could not check the room charges of reservation " + pReservationID.ToString(), ex);
            }
        }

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
