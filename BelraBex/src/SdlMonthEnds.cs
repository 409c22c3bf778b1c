/*
 * Reads the data behind the closing reports. GetAcountingSummaryData gives the balances and
 * transactions of one day-end, month-end or accounting export. getLedgerData, behind the three
 * ledger-report getters, gives a day-end's ledger openings and every transaction its guest, debtor
 * and deposit ledgers look at. Both build their transaction lists with loadTransactions, which
 * turns SdTransactions rows into AccountingTransStruct values with their invoice, names, GL code
 * and payment type. UpdateDayEndID calls these after it has tagged the day-end's transactions.
 * UpdateReconBalances corrects a day-end's openings, and CanExport checks whether a closing may go
 * to the accounting system.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using DatabaseHandlers;
using DatabaseHandlers.DatabaseInterface;

namespace BelraBex
{
    /// <summary>
    /// The data of the closing reports. A day-end is a row of SdSalesRecon and a month-end a row
    /// of SdlMonthEnds; a transaction belongs to the closing that took it in through
    /// SdTransactions.SalesReconID and MonthEndID, and to the closings that moved it into the
    /// debtors or in-house ledger through DebtorsDayEnd and InHouseDayEnd.
    /// </summary>
    public partial class SdlMonthEnds
    {
        /// <summary>
        /// The transactions and balances of one day-end or month-end for the accounting summary
        /// and trial balance; goods received come only with a close-and-post export, which is the
        /// accounting export of that ID, taken up to now while it is still open.
        /// </summary>
        public static Structs.AccountingExportStruct GetAcountingSummaryData(Enums.ReportAccountingType pAccountingType, int pReconID)
        {
            // The lists and balances start empty, so callers get non-null members even when the
            // closing is not found.
            Structs.AccountingExportStruct lData = new Structs.AccountingExportStruct();
            lData.Transactions = new List<Structs.AccountingTransStruct>();
            lData.GRVInvoices = new List<Structs.AccountingGRVInvoices>();
            lData.Balances = new Structs.AccountingExportBalances();

            // The three closing tables have the same shape under different column names. Any kind
            // other than DayEnd and MonthEnd reads the accounting exports, whose balance columns
            // are OpenBalance and CloseBalance.
            string lTable, lIDColumn, lDateColumn, lOpeningColumn, lClosingColumn;
            switch (pAccountingType)
            {
                case Enums.ReportAccountingType.DayEnd:
                    lTable = "SdSalesRecon"; lIDColumn = "SalesReconID"; lDateColumn = "SalesReconDate"; lOpeningColumn = "OpeningBalance"; lClosingColumn = "ClosingBalance";
                    break;
                case Enums.ReportAccountingType.MonthEnd:
                    lTable = "SdlMonthEnds"; lIDColumn = "MonthEndID"; lDateColumn = "MonthEndDate"; lOpeningColumn = "OpeningBalance"; lClosingColumn = "ClosingBalance";
                    break;
                default:
                    lTable = "GarletorAccountingExports"; lIDColumn = "AccountingExportID"; lDateColumn = "DateClosed"; lOpeningColumn = "OpenBalance"; lClosingColumn = "CloseBalance";
                    break;
            }

            try
            {
                using (IDatabase lDB = DatabaseHandler.GetDatabaseHandler())
                {
                    // The fourth column is the date of the closing with the next lower ID.
                    // "Previous" therefore goes by ID, not by date: for ID 42 it is the row with
                    // the highest ID below 42.
                    lDB.CreateCommand("SELECT C." + lDateColumn + ",C." + lOpeningColumn + ",C." + lClosingColumn +
                        ",(SELECT TOP 1 P." + lDateColumn + " FROM " + lTable + " P WHERE P." + lIDColumn + "<C." + lIDColumn + " ORDER BY P." + lIDColumn + " DESC)" +
                        " FROM " + lTable + " C WHERE C." + lIDColumn + "=@ID");
                    lDB.AddParameter("@ID", DbType.Int32, pReconID);
                    using (DbDataReader lReader = lDB.ExecuteReader())
                    {
                        // For an unknown ID no row is read and Balances keeps its defaults; no
                        // error is raised.
                        if (lReader.Read())
                        {
                            lData.Balances.CloseDate = lDB.SQLGetDateTime(lReader, 0);
                            lData.Balances.OpeningBalance = lDB.SQLGetDecimal(lReader, 1);
                            lData.Balances.ClosingBalance = lDB.SQLGetDecimal(lReader, 2);
                            // The first closing has no predecessor, so PrevCloseDate is
                            // DateTime.MinValue.
                            lData.Balances.PrevCloseDate = lReader.IsDBNull(3) ? DateTime.MinValue : lReader.GetDateTime(3);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                throw new Exception("Could not load the closing " + pReconID.ToString(), ex);
            }
            // The debtor control account comes from the active venue, or "" when no venue is
            // active.
            lData.Balances.Debtor = SdlCache.ActiveVenue != null ? SdlCache.ActiveVenue.PastelDebtorControlAccount : "";

            if (pAccountingType == Enums.ReportAccountingType.DayEnd || pAccountingType == Enums.ReportAccountingType.MonthEnd)
            {
                string lReconColumn = pAccountingType == Enums.ReportAccountingType.DayEnd ? "SalesReconID" : "MonthEndID";
                // The filter has no @Date, so loadTransactions adds no date parameters and the
                // MinValue dates are ignored.
                lData.Transactions = loadTransactions(lReconColumn, "T." + lReconColumn + "=@ID", pReconID, DateTime.MinValue, DateTime.MinValue);
            }
            else
                lData = SdlAccountingExports.GetAccountingExportData(pReconID, lData.Balances, DateTime.Now);
            return lData;
        }

        /// <summary>
        /// The three ledger getters each call getLedgerData with the same ID, so for one day-end
        /// they return equal data.
        /// </summary>
        public static Structs.AccountingReconStruct GetGuestLedgerReportData(int pReconID)
        {
            return getLedgerData(pReconID);
        }

        public static Structs.AccountingReconStruct GetDebtorLedgerReportData(int pReconID)
        {
            return getLedgerData(pReconID);
        }

        public static Structs.AccountingReconStruct GetDepositLedgerReportData(int pReconID)
        {
            return getLedgerData(pReconID);
        }

        /// <summary>
        /// The ledger openings of a day-end with every transaction the guest, debtor and deposit
        /// ledgers of that day-end look at: those it took in, those it moved into the debtors or
        /// in-house ledger, and the payments that fell due in its period (after the previous
        /// day-end's date, up to its own). MinReconID is the first day-end with opening balances,
        /// -1 when none has them.
        /// </summary>
        static Structs.AccountingReconStruct getLedgerData(int pReconID)
        {
            // The ledger openings and the debtor closing come from DayEndAnalysisClass. The rest
            // of the struct is filled here.
            Structs.AccountingReconStruct lBalances = DayEndAnalysisClass.GetAccountingLedgerBalances(pReconID);
            Structs.AccountingReconStruct lData = new Structs.AccountingReconStruct();
            lData.OpeningBalance = lBalances.OpeningBalance;
            lData.DepositLedgerOpening = lBalances.DepositLedgerOpening;
            lData.InHouseLedgerOpening = lBalances.InHouseLedgerOpening;
            lData.DebtorLedgerOpening = lBalances.DebtorLedgerOpening;
            lData.DebtorLedgerClosing = lBalances.DebtorLedgerClosing;
            // These defaults are what an unknown day-end returns.
            lData.MinReconID = -1;
            lData.PrevReconDate = DateTime.MinValue;
            lData.Transactions = new List<Structs.AccountingTransStruct>();
            // Transactions are loaded only when the day-end row exists; otherwise the list stays
            // empty.
            bool lFound = false;
            try
            {
                using (IDatabase lDB = DatabaseHandler.GetDatabaseHandler())
                {
                    // The second column is the previous day-end's date, picked by next lower ID.
                    // The third is the lowest day-end whose DebtorLedger_Opening is set, which is
                    // the same for any day-end asked about.
                    lDB.CreateCommand("SELECT R.SalesReconDate,(SELECT TOP 1 P.SalesReconDate FROM SdSalesRecon P WHERE P.SalesReconID<R.SalesReconID ORDER BY P.SalesReconID DESC)" +
                        ",(SELECT MIN(M.SalesReconID) FROM SdSalesRecon M WHERE M.DebtorLedger_Opening IS NOT NULL) FROM SdSalesRecon R WHERE R.SalesReconID=@ID");
                    lDB.AddParameter("@ID", DbType.Int32, pReconID);
                    using (DbDataReader lReader = lDB.ExecuteReader())
                    {
                        if (lReader.Read())
                        {
                            lFound = true;
                            lData.ReconDate = lDB.SQLGetDateTime(lReader, 0);
                            // For the first day-end PrevReconDate stays MinValue, which
                            // loadTransactions raises to the smallest SQL datetime.
                            if (!lReader.IsDBNull(1))
                                lData.PrevReconDate = lReader.GetDateTime(1);
                            lData.MinReconID = lDB.SQLGetId(lReader, 2);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                throw new Exception("Could not load day-end " + pReconID.ToString(), ex);
            }
            // A transaction qualifies if this day-end took it in, moved it into the debtors or
            // in-house ledger, or, for payments only, if its effective date falls after the
            // previous day-end's date and up to this one's. A row matching several conditions
            // still appears once.
            if (lFound)
                lData.Transactions = loadTransactions("SalesReconID",
                    "(T.SalesReconID=@ID OR T.DebtorsDayEnd=@ID OR T.InHouseDayEnd=@ID OR (T.PaymentTypeID IS NOT NULL AND T.DateEffective>@PrevDate AND T.DateEffective<=@Date))",
                    pReconID, lData.PrevReconDate, lData.ReconDate);
            return lData;
        }

        /// <summary>
        /// Reads the transactions pWhere selects (SdTransactions as T), with pReconColumn as
        /// their ReconID. GLCode is the account that SdlGLCodes maps the product, levy, payment
        /// type or expense type to. A reversal is the later transaction of a cancelled pair, the
        /// two pointing at each other through Cancel_TransactionID.
        /// </summary>
        static List<Structs.AccountingTransStruct> loadTransactions(string pReconColumn, string pWhere, int pID, DateTime pPrevDate, DateTime pDate)
        {
            List<Structs.AccountingTransStruct> lTrans = new List<Structs.AccountingTransStruct>();
            // Account and contact tables are named through SdlCache.GetSharedTableName rather than
            // written in directly.
            string lAccounts = SdlCache.GetSharedTableName("SdAccounts");
            string lContacts = SdlCache.GetSharedTableName("SdContacts");
            // Both invoice subqueries use this text, so InvoiceID and InvoiceDate come from the
            // same invoice: the non-cancelled link with the lowest InvoiceID.
            string lInvoiceLink = " FROM SxInvoiceTransaction X INNER JOIN SdInvoices I ON I.InvoiceID=X.InvoiceID WHERE X.TransactionID=T.TransactionID AND (X.IsCancelled IS NULL OR X.IsCancelled=@No) ORDER BY X.InvoiceID";
            // Matches a mapping row whose product, levy, payment type or expense type equals the
            // transaction's. Null IDs on the transaction match nothing.
            string lGLCode = " FROM SdlGLCodes G WHERE G.ProductID=T.ProductID OR G.LevyID=T.LevyID OR G.PaymentTypeID=T.PaymentTypeID OR G.ExpenseTypeID=T.ExpenseTypeID";
            try
            {
                using (IDatabase lDB = DatabaseHandler.GetDatabaseHandler())
                {
                    // The description falls back to the product's name when Comments is null or
                    // empty. The guest name is first and last name joined by a space, trimmed when
                    // read so a missing part leaves no stray space.
                    lDB.CreateCommand("SELECT T.TransactionID,T." + pReconColumn + ",T.DebtorsDayEnd,T.InHouseDayEnd,T.AccountID,T.ReservationID" +
                        ",(SELECT TOP 1 X.InvoiceID" + lInvoiceLink + ")" +
                        ",(SELECT TOP 1 I.IssueDate" + lInvoiceLink + ")" +
                        ",T.ProductID,T.PaymentTypeID,T.ExpenseTypeID,T.LevyID,T.DateCreated,T.BankDate,T.DateEffective" +
                        ",ISNULL(NULLIF(T.Comments,''),(SELECT P.Name FROM SdlProducts P WHERE P.ProductID=T.ProductID))" +
                        ",(SELECT A.Name FROM " + lAccounts + " A WHERE A.AccountID=T.AccountID)" +
                        ",(SELECT ISNULL(C.FirstName,'') + ' ' + ISNULL(C.LastName,'') FROM " + lContacts + " C WHERE C.ContactID=T.ContactID)" +
                        ",(SELECT TOP 1 G.GLAccount" + lGLCode + "),(SELECT TOP 1 G.GLAccountDescription" + lGLCode + ")" +
                        ",T.Amount,T.Tax1,T.Tax1Perc,T.Cancel_TransactionID" +
                        " FROM SdTransactions T WHERE " + pWhere + " ORDER BY T.TransactionID");
                    // @No is the "not cancelled" value used inside lInvoiceLink.
                    lDB.AddParameter("@No", DbType.Boolean, false);
                    lDB.AddParameter("@ID", DbType.Int32, pID);
                    // The date parameters are added only when the filter uses them, as
                    // getLedgerData's does.
                    if (pWhere.Contains("@Date"))
                    {
                        // SqlDateTime.MinValue is the smallest value SQL Server's datetime type
                        // takes. DateTime.MinValue lies below it, so the previous date is raised
                        // to that floor.
                        lDB.AddParameter("@PrevDate", DbType.DateTime, pPrevDate < System.Data.SqlTypes.SqlDateTime.MinValue.Value ? System.Data.SqlTypes.SqlDateTime.MinValue.Value : pPrevDate);
                        lDB.AddParameter("@Date", DbType.DateTime, pDate);
                    }
                    using (DbDataReader lReader = lDB.ExecuteReader())
                    {
                        while (lReader.Read())
                        {
                            Structs.AccountingTransStruct lTran = new Structs.AccountingTransStruct();
                            lTran.TransactionID = lDB.SQLGetId(lReader, 0);
                            lTran.ReconID = lDB.SQLGetZeroId(lReader, 1);
                            lTran.DebtorsDayEnd = lDB.SQLGetZeroId(lReader, 2);
                            lTran.InHouseDayEnd = lDB.SQLGetZeroId(lReader, 3);
                            lTran.AccountID = lDB.SQLGetId(lReader, 4);
                            lTran.ReservationID = lDB.SQLGetId(lReader, 5);
                            lTran.InvoiceID = lDB.SQLGetId(lReader, 6);
                            lTran.InvoiceDate = lDB.SQLGetDateTime(lReader, 7);
                            lTran.ProductID = lDB.SQLGetId(lReader, 8);
                            lTran.PaymentTypeID = lDB.SQLGetId(lReader, 9);
                            lTran.ExpenseTypeID = lDB.SQLGetId(lReader, 10);
                            lTran.LevyID = lDB.SQLGetId(lReader, 11);
                            lTran.CreatedDate = lDB.SQLGetDateTime(lReader, 12);
                            lTran.BankDate = lDB.SQLGetDateTime(lReader, 13);
                            lTran.EffectiveDate = lDB.SQLGetDateTime(lReader, 14);
                            lTran.Description = lDB.SQLGetString(lReader, 15);
                            lTran.CompanyName = lDB.SQLGetString(lReader, 16);
                            lTran.GuestName = lDB.SQLGetString(lReader, 17).Trim();
                            lTran.GLCode = lDB.SQLGetString(lReader, 18);
                            lTran.GLDescription = lDB.SQLGetString(lReader, 19);
                            lTran.Amount = lDB.SQLGetDecimal(lReader, 20);
                            lTran.TaxAmount = lDB.SQLGetDecimal(lReader, 21);
                            lTran.TaxPercentage = lReader.IsDBNull(22) ? 0 : Convert.ToDouble(lReader.GetValue(22));
                            int lCancelID = lDB.SQLGetId(lReader, 23);
                            // Of a cancelled pair, only the transaction with the higher ID counts
                            // as the reversal. If 100 and 105 point at each other, 105 sees 100 <
                            // 105 and is the reversal; 100 sees 105 > 100 and is not.
                            lTran.IsReversal = lCancelID > 0 && lCancelID < lTran.TransactionID;
                            lTran.PaymentTypeDescription = "";
                            // The loop does not stop at a match, so if two cached payment types
                            // share an ID, the last one's name is used.
                            if (lTran.PaymentTypeID > 0 && SdlCache.PaymentTypes != null)
                            {
                                foreach (SdlPaymentType lType in SdlCache.PaymentTypes)
                                {
                                    if (lType.PaymentTypeID == lTran.PaymentTypeID)
                                        lTran.PaymentTypeDescription = lType.Name;
                                }
                            }
                            // IsReFund is set only for expense transactions, from the expense type
                            // through SdlCache.IsRefund.
                            if (lTran.ExpenseTypeID > 0)
                                lTran.IsReFund = SdlCache.IsRefund(lTran.ExpenseTypeID);
                            // The last fallback is the payment type's name, which is "" for
                            // anything that is not a payment.
                            if (string.IsNullOrEmpty(lTran.Description))
                                lTran.Description = lTran.PaymentTypeDescription;
                            lTrans.Add(lTran);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                throw new Exception("Could not load the transactions of closing " + pID.ToString(), ex);
            }
            return lTrans;
        }

        /// <summary>
        /// Corrects the opening balance and the debtor ledger's opening of a closing (SdSalesRecon);
        /// false for an unknown closing.
        /// </summary>
        public static bool UpdateReconBalances(int pReconID, decimal pOpeningBalance, decimal pDebtorLedgerOpening)
        {
            // The result is true only when exactly one row changed, so an unknown ID gives false.
            return SdlCache.Execute("UPDATE " + SdlCache.GetSharedTableName("SdSalesRecon") + " SET OpeningBalance=@Opening,DebtorLedger_Opening=@Debtor WHERE SalesReconID=@ID",
                "@Opening", pOpeningBalance, "@Debtor", pDebtorLedgerOpening, "@ID", pReconID) == 1;
        }

        /// <summary>
        /// Whether closing pExportID of kind pReportAccountingType may be exported to the
        /// accounting system: the venue has one, the closing exists, an accounting export is
        /// closed and neither is exported yet. pMessage says why not.
        /// </summary>
        public static bool CanExport(Enums.ReportAccountingType pReportAccountingType, int pExportID, out string pMessage)
        {
            // The message is built up in pMessage. An empty message at the end means the export
            // may proceed.
            pMessage = "";
            SdlVenueInfo lVenue = SdlCache.ActiveVenue;
            // An AccountingSystem of zero or below counts as no accounting system.
            if (lVenue == null || lVenue.AccountingSystem <= 0)
            {
                pMessage = "No accounting system is set up for the venue.";
                return false;
            }
            string lSql;
            switch (pReportAccountingType)
            {
                case Enums.ReportAccountingType.DayEnd:
                    // Each query returns two flags: exported (1 when exported) and closed (1 when
                    // closed). A day-end counts as closed once its row exists.
                    lSql = "SELECT CASE WHEN DateExported IS NULL THEN 0 ELSE 1 END, 1 FROM SdSalesRecon WHERE SalesReconID=@ID";
                    break;
                case Enums.ReportAccountingType.MonthEnd:
                    // Month-ends always read as closed and not exported, so for them only
                    // existence is checked.
                    lSql = "SELECT 0, 1 FROM SdlMonthEnds WHERE MonthEndID=@ID";
                    break;
                default:
                    // Accounting exports report both flags from their DateExported and DateClosed
                    // columns.
                    lSql = "SELECT CASE WHEN DateExported IS NULL THEN 0 ELSE 1 END, CASE WHEN DateClosed IS NULL THEN 0 ELSE 1 END FROM GarletorAccountingExports WHERE AccountingExportID=@ID";
                    break;
            }
            // Find(s => true) takes the first row, or null when no row exists.
            int[] lState = SdlCache.LoadList(lSql, (db, r) => new[] { Convert.ToInt32(r.GetValue(0)), Convert.ToInt32(r.GetValue(1)) }, "@ID", pExportID).Find(s => true);
            // The checks run in order (missing, then not closed, then already exported), so an
            // export that is both unclosed and exported gets only the "not closed" message.
            if (lState == null)
                pMessage = "Closing #" + pExportID + " does not exist.";
            else if (lState[1] == 0)
                pMessage = "Accounting export #" + pExportID + " is not closed yet.";
            else if (lState[0] == 1)
                pMessage = "Closing #" + pExportID + " has already been exported.";
            // True exactly when no check set a message.
            return pMessage.Length == 0;
        }
    }

    /// <summary>
    /// The same closings under the other name the code uses.
    /// </summary>
    public class GarletorMonthEnds : SdlMonthEnds
    {
    }
}
