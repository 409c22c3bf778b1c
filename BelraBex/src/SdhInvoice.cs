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
    /// A tax invoice (a row of SdInvoices) with its transactions (through SxInvoiceTransaction)
    /// and its signing by the fiscal device (ESD). A signed sale keeps the device's invoice code,
    /// number and fiscal code; every signing, also of credit notes and write-offs, is recorded in
    /// SdESDConfirmations.
    /// </summary>
    public partial class SdhInvoice
    {
        public int InvoiceID { get; set; }
        public DateTime IssueDate { get; set; }
        public int UserID { get; set; }
        public bool ESDPrinted { get; set; }
        public string ESDInvoiceCode { get; set; } = "";
        public string ESDInvoiceNumber { get; set; } = "";
        public string FiscalCode { get; set; } = "";
        /// <summary>
        /// The invoice's transactions whose link to it is not cancelled, in the order they were
        /// made.
        /// </summary>
        public List<SdhTransaction> Transactions { get; set; } = new List<SdhTransaction>();

        /// <summary>
        /// Loads the invoice; an ID of 0 or less, or one that does not exist, leaves it empty.
        /// </summary>
        public SdhInvoice(int pInvoiceID)
        {
            if (pInvoiceID <= 0)
                return;
            try
            {
                using (IDatabase lDB = DatabaseHandler.GetDatabaseHandler())
                {
                    lDB.CreateCommand("SELECT InvoiceID,IssueDate,UserID,ESDPrinted,ESDInvoiceCode,ESDInvoiceNumber,FiscalCode FROM SdInvoices WHERE InvoiceID=@InvoiceID");
                    lDB.AddParameter("@InvoiceID", DbType.Int32, pInvoiceID);
                    using (DbDataReader lReader = lDB.ExecuteReader())
                    {
                        if (!lReader.Read())
                            return;
                        InvoiceID = lDB.SQLGetId(lReader, 0);
                        IssueDate = lDB.SQLGetDateTime(lReader, 1);
                        UserID = lDB.SQLGetId(lReader, 2);
                        ESDPrinted = lDB.SQLGetBoolean(lReader, 3);
                        ESDInvoiceCode = lDB.SQLGetString(lReader, 4);
                        ESDInvoiceNumber = lDB.SQLGetString(lReader, 5);
                        FiscalCode = lDB.SQLGetString(lReader, 6);
                    }
                }
            }
            catch (Exception ex)
            {
                throw new Exception("Could not load invoice " + pInvoiceID.ToString(), ex);
            }
            Transactions = SdhTransaction.load(Enums.TransactionTypes.Income,
                " WHERE TransactionID IN (SELECT X.TransactionID FROM SxInvoiceTransaction X WHERE X.InvoiceID=@InvoiceID AND (X.IsCancelled IS NULL OR X.IsCancelled=@No)) ORDER BY TransactionID",
                new KeyValuePair<string, object>("@InvoiceID", InvoiceID), new KeyValuePair<string, object>("@No", false));
        }

        /// <summary>
        /// Writes the invoice's issue date and ESD state, and the quantities of its transactions.
        /// Only an invoice that exists can be saved; pMessage says why not.
        /// </summary>
        public bool SaveInvoice(int pUserID, out string pMessage)
        {
            pMessage = "";
            if (InvoiceID <= 0)
            {
                pMessage = "The invoice does not exist.";
                return false;
            }
            try
            {
                using (IDatabase lDB = DatabaseHandler.GetDatabaseHandler())
                {
                    lDB.CreateCommand("UPDATE SdInvoices SET IssueDate=@IssueDate,ESDPrinted=@ESDPrinted,ESDInvoiceCode=@Code,ESDInvoiceNumber=@Number,FiscalCode=@FiscalCode WHERE InvoiceID=@InvoiceID");
                    lDB.AddParameter("@IssueDate", DbType.DateTime, IssueDate);
                    lDB.AddParameter("@ESDPrinted", DbType.Boolean, ESDPrinted);
                    lDB.AddParameter("@Code", DbType.String, ESDInvoiceCode ?? "");
                    lDB.AddParameter("@Number", DbType.String, ESDInvoiceNumber ?? "");
                    lDB.AddParameter("@FiscalCode", DbType.String, FiscalCode ?? "");
                    lDB.AddParameter("@InvoiceID", DbType.Int32, InvoiceID);
                    if (lDB.ExecuteNonQuery() != 1)
                    {
                        pMessage = "Invoice " + InvoiceID.ToString() + " was not found.";
                        return false;
                    }
                    foreach (SdhTransaction lTran in Transactions)
                    {
                        lDB.CreateCommand("UPDATE SdTransactions SET Quantity=@Quantity WHERE TransactionID=@TransactionID");
                        lDB.AddParameter("@Quantity", DbType.Int16, (short)lTran.Quantity);
                        lDB.AddParameter("@TransactionID", DbType.Int32, lTran.TransactionID);
                        lDB.ExecuteNonQuery();
                    }
                }
            }
            catch (Exception ex)
            {
                pMessage = ex.Message;
                SBase.Utils.WriteLog(ex, SBase.Utils.LogType.Error);
                return false;
            }
            return true;
        }

        /// <summary>
        /// Sales issued since pStartDate that the device has not signed yet, oldest first.
        /// Pro-forma invoices are never signed.
        /// </summary>
        public static List<SdhInvoice> getUnsignedESDInvoices(DateTime pStartDate)
        {
            return loadInvoices("SELECT InvoiceID FROM SdInvoices WHERE (ESDPrinted IS NULL OR ESDPrinted=@No) AND (IsProforma IS NULL OR IsProforma=@No) AND IssueDate>=@StartDate ORDER BY InvoiceID", pStartDate);
        }

        /// <summary>
        /// Signed invoices cancelled since pStartDate whose credit note the device has not signed
        /// yet.
        /// </summary>
        public static List<SdhInvoice> getUnsignedESDCredNotes(DateTime pStartDate)
        {
            return loadInvoices("SELECT I.InvoiceID FROM SdInvoices I WHERE I.IsCancelled=@Yes AND I.ESDPrinted=@Yes AND I.CancelDate>=@StartDate" +
                " AND NOT EXISTS (SELECT C.ESDConfirmationID FROM SdESDConfirmations C WHERE C.InvoiceID=I.InvoiceID AND C.IsCreditNote=@Yes) ORDER BY I.InvoiceID", pStartDate);
        }

        /// <summary>
        /// Write-offs made since pStartDate against signed invoices that the device has not
        /// signed yet.
        /// </summary>
        public static List<SdhTransaction> getUnsignedESDWriteOffs(DateTime pStartDate)
        {
            return SdhTransaction.load(Enums.TransactionTypes.Income,
                " WHERE WriteOff_InvoiceID IN (SELECT I.InvoiceID FROM SdInvoices I WHERE I.ESDPrinted=@Yes) AND Cancel_TransactionID IS NULL AND DateCreated>=@StartDate" +
                " AND NOT EXISTS (SELECT C.ESDConfirmationID FROM SdESDConfirmations C WHERE C.WriteOff_TransactionID=SdTransactions.TransactionID) ORDER BY TransactionID",
                new KeyValuePair<string, object>("@Yes", true), new KeyValuePair<string, object>("@StartDate", pStartDate));
        }

        /// <summary>
        /// Records the device's reply to a signing. A sale (neither credit note nor write-off,
        /// pWriteOffTransID -1) also stores the code, number and fiscal code on the invoice and
        /// marks it printed, so credit notes and write-offs can refer back to it.
        /// </summary>
        public static bool UpdateESDConfirmation(int pInvoiceID, string pVerificationQRCode, string pInvoiceCode, string pInvoiceNumber, string pFiscalCode, bool pIsCreditNote, int pWriteOffTransID)
        {
            try
            {
                using (IDatabase lDB = DatabaseHandler.GetDatabaseHandler())
                {
                    lDB.CreateCommand("INSERT INTO SdESDConfirmations (InvoiceID,WriteOff_TransactionID,IsCreditNote,InvoiceCode,InvoiceNumber,FiscalCode,VerificationQRCode,DateSigned) VALUES (@InvoiceID," + (pWriteOffTransID > 0 ? "@WriteOffID" : "NULL") + ",@IsCreditNote,@Code,@Number,@FiscalCode,@QRCode,@DateSigned)");
                    lDB.AddParameter("@InvoiceID", DbType.Int32, pInvoiceID);
                    if (pWriteOffTransID > 0)
                        lDB.AddParameter("@WriteOffID", DbType.Int32, pWriteOffTransID);
                    lDB.AddParameter("@IsCreditNote", DbType.Boolean, pIsCreditNote);
                    lDB.AddParameter("@Code", DbType.String, pInvoiceCode ?? "");
                    lDB.AddParameter("@Number", DbType.String, pInvoiceNumber ?? "");
                    lDB.AddParameter("@FiscalCode", DbType.String, pFiscalCode ?? "");
                    lDB.AddParameter("@QRCode", DbType.String, pVerificationQRCode ?? "");
                    lDB.AddParameter("@DateSigned", DbType.DateTime, DateTime.Now);
                    if (lDB.ExecuteNonQuery() != 1)
                        return false;
                    if (pIsCreditNote || pWriteOffTransID > 0)
                        return true;

                    lDB.CreateCommand("UPDATE SdInvoices SET ESDPrinted=@Yes,ESDInvoiceCode=@Code,ESDInvoiceNumber=@Number,FiscalCode=@FiscalCode WHERE InvoiceID=@InvoiceID");
                    lDB.AddParameter("@Yes", DbType.Boolean, true);
                    lDB.AddParameter("@Code", DbType.String, pInvoiceCode ?? "");
                    lDB.AddParameter("@Number", DbType.String, pInvoiceNumber ?? "");
                    lDB.AddParameter("@FiscalCode", DbType.String, pFiscalCode ?? "");
                    lDB.AddParameter("@InvoiceID", DbType.Int32, pInvoiceID);
                    return lDB.ExecuteNonQuery() == 1;
                }
            }
            catch (Exception ex)
            {
                SBase.Utils.WriteLog(ex, SBase.Utils.LogType.Error);
                return false;
            }
        }

        static List<SdhInvoice> loadInvoices(string pSQL, DateTime pStartDate)
        {
            List<int> lIDs = new List<int>();
            try
            {
                using (IDatabase lDB = DatabaseHandler.GetDatabaseHandler())
                {
                    lDB.CreateCommand(pSQL);
                    if (pSQL.Contains("@Yes"))
                        lDB.AddParameter("@Yes", DbType.Boolean, true);
                    if (pSQL.Contains("@No"))
                        lDB.AddParameter("@No", DbType.Boolean, false);
                    lDB.AddParameter("@StartDate", DbType.DateTime, pStartDate);
                    using (DbDataReader lReader = lDB.ExecuteReader())
                    {
                        while (lReader.Read())
                            lIDs.Add(lDB.SQLGetId(lReader, 0));
                    }
                }
            }
            catch (Exception ex)
            {
                throw new Exception("Could not load the invoices to sign", ex);
            }
            List<SdhInvoice> lInvoices = new List<SdhInvoice>();
            foreach (int lID in lIDs)
                lInvoices.Add(new SdhInvoice(lID));
            return lInvoices;
        }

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
