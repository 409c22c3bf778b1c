using System;
using System.Collections.Generic;
using ResStatus = BelraBex.Enums.ResStatus;

namespace BelraBex
{
    /// <summary>
    /// Support tools: each reverse undoes the last close of its kind on the tables the close
    /// recorded it in, and answers the ID it reversed (-1 when there is nothing to reverse);
    /// the clear tools drop data the venue no longer keeps.
    /// </summary>
    public partial class SemperSupport
    {
        static int lastID(string pSql)
        {
            object lID = SdlCache.Scalar(pSql);
            return lID == null ? -1 : Convert.ToInt32(lID);
        }

        /// <summary>
        /// Undoes the last day-end (SdlMonthEnds.UpdateDayEndID): its transactions and goods
        /// received are no longer taken in, its stock close and its row go. A day-end that a
        /// month-end took in is not reversed.
        /// </summary>
        public static int ReverseLastDayEnd()
        {
            int lID = lastID("SELECT MAX(SalesReconID) FROM SdSalesRecon");
            if (lID < 0)
                return -1;
            if (Convert.ToInt32(SdlCache.Scalar("SELECT (SELECT COUNT(*) FROM SdTransactions WHERE SalesReconID=@ID AND MonthEndID IS NOT NULL)+(SELECT COUNT(*) FROM SdGoodsReceived WHERE SalesReconID=@ID AND MonthEndID IS NOT NULL)", "@ID", lID)) > 0)
                throw new ApplicationException("Day-end #" + lID + " is part of a month-end: reverse the month-end first.");
            SdlCache.Execute("UPDATE SdTransactions SET SalesReconID=NULL WHERE SalesReconID=@ID", "@ID", lID);
            SdlCache.Execute("UPDATE SdGoodsReceived SET SalesReconID=NULL WHERE SalesReconID=@ID", "@ID", lID);
            SdlCache.Execute("DELETE FROM SdClosingStock WHERE DayEndID=@ID", "@ID", lID);
            SdlCache.Execute("DELETE FROM SdSalesRecon WHERE SalesReconID=@ID", "@ID", lID);
            return lID;
        }

        /// <summary>
        /// Undoes the last month-end (MonthEndAnalysisClass.doMonthEnd).
        /// </summary>
        public static int ReverseLastMonthEnd()
        {
            int lID = lastID("SELECT MAX(MonthEndID) FROM SdlMonthEnds");
            if (lID < 0)
                return -1;
            SdlCache.Execute("UPDATE SdTransactions SET MonthEndID=NULL WHERE MonthEndID=@ID", "@ID", lID);
            SdlCache.Execute("UPDATE SdGoodsReceived SET MonthEndID=NULL WHERE MonthEndID=@ID", "@ID", lID);
            SdlCache.Execute("DELETE FROM SdlMonthEnds WHERE MonthEndID=@ID", "@ID", lID);
            return lID;
        }

        /// <summary>
        /// Undoes the last stock close of a day-end; answers that day-end's ID.
        /// </summary>
        public static int ReverseLastStockClose()
        {
            int lID = lastID("SELECT MAX(DayEndID) FROM SdClosingStock");
            if (lID >= 0)
                SdlCache.Execute("DELETE FROM SdClosingStock WHERE DayEndID=@ID", "@ID", lID);
            return lID;
        }

        /// <summary>
        /// Undoes the last GL balances (MonthEndAnalysisClass.GenerateBalances) of a month-end.
        /// </summary>
        public static int ReverseLastGLRecon()
        {
            int lID = lastID("SELECT MAX(MonthEndID) FROM SdlMonthEnds WHERE GLDateCreated IS NOT NULL");
            if (lID >= 0)
                SdlCache.Execute("UPDATE SdlMonthEnds SET GLDateCreated=NULL,OpeningBalance=NULL,ClosingBalance=NULL WHERE MonthEndID=@ID", "@ID", lID);
            return lID;
        }

        /// <summary>
        /// True when the last accounting export was posted to the accounting system.
        /// </summary>
        public static bool LastCloseHasExportDate()
        {
            return SdlCache.Scalar("SELECT DateExported FROM GarletorAccountingExports WHERE AccountingExportID=(SELECT MAX(AccountingExportID) FROM GarletorAccountingExports)") != null;
        }

        /// <summary>
        /// Undoes the last accounting export (SdlAccountingExports.Create and Close).
        /// </summary>
        public static int ReverseLastAccountingClose()
        {
            int lID = lastID("SELECT MAX(AccountingExportID) FROM GarletorAccountingExports");
            if (lID < 0)
                return -1;
            foreach (string lTable in new[] { "SdTransactions", "SdInvoices", "SxInvoiceTransaction", "SdGoodsReceived" })
                SdlCache.Execute("UPDATE " + lTable + " SET Pastel_ExportID=NULL WHERE Pastel_ExportID=@ID", "@ID", lID);
            SdlCache.Execute("DELETE FROM GarletorAccountingExports WHERE AccountingExportID=@ID", "@ID", lID);
            return lID;
        }

        /// <summary>
        /// Drops the stock balances and stock closes; sales are counted against stock afresh.
        /// </summary>
        public static bool ClearStock()
        {
            SdlCache.Execute("DELETE FROM SdStockBalances");
            SdlCache.Execute("DELETE FROM SdClosingStock");
            SdlCache.Execute("UPDATE SdTransactions SET StockUpdated=0 WHERE StockUpdated=1");
            return true;
        }

        /// <summary>
        /// Drops the checked-out and cancelled reservations that departed before pHistoryDate,
        /// with their guests, transactions and invoices.
        /// </summary>
        public static bool ClearHistory(DateTime pHistoryDate)
        {
            const string lRes = "(SELECT R.ReservationID FROM SdReservations R WHERE R.ReservationStatusID IN (@Out,@Cancelled) AND R.DateDepart<@Date)";
            object[] lParams = { "@Out", (int)ResStatus.CheckedOut, "@Cancelled", (int)ResStatus.Cancelled, "@Date", pHistoryDate.Date };
            SdlCache.Execute("DELETE FROM SxInvoiceTransaction WHERE InvoiceID IN (SELECT I.InvoiceID FROM SdInvoices I WHERE I.ReservationID IN " + lRes + ")", lParams);
            SdlCache.Execute("DELETE FROM SdInvoices WHERE ReservationID IN " + lRes, lParams);
            SdlCache.Execute("DELETE FROM SdTransactions WHERE ReservationID IN " + lRes, lParams);
            SdlCache.Execute("DELETE FROM SxReservationContacts WHERE ReservationID IN " + lRes, lParams);
            SdlCache.Execute("DELETE FROM SdReservations WHERE ReservationStatusID IN (@Out,@Cancelled) AND DateDepart<@Date", lParams);
            return true;
        }

        /// <summary>
        /// Makes the commission of each agent reservation departing from pStartDate to pEndDate
        /// what the agent's CommissionPerc of its accommodation comes to, adding a commission
        /// transaction (on the agent's account) for any difference.
        /// </summary>
        public static bool VerifyCommisions(DateTime pStartDate, DateTime pEndDate, int pActiveUser)
        {
            string lAccounts = SdlCache.GetSharedTableName("SdAccounts");
            int lCommission = (int)SdlExpenseType.ExTypeCommission;
            List<object[]> lRes = SdlCache.LoadList("SELECT R.ReservationID,R.Agent_AccountID,A.CommissionPerc," +
                "(SELECT ISNULL(SUM(T.Amount),0) FROM SdTransactions T WHERE T.ReservationID=R.ReservationID AND T.Cancel_TransactionID IS NULL AND T." + SdlMonthEnds.IsAccommodation + ")," +
                "(SELECT ISNULL(SUM(T.Amount),0) FROM SdTransactions T WHERE T.ReservationID=R.ReservationID AND T.Cancel_TransactionID IS NULL AND T.ExpenseTypeID=@Commission)" +
                " FROM SdReservations R INNER JOIN " + lAccounts + " A ON A.AccountID=R.Agent_AccountID WHERE A.CommissionPerc>0 AND R.ReservationStatusID<>@Cancelled AND R.DateDepart>=@Start AND R.DateDepart<@End",
                (db, r) => new object[] { db.SQLGetId(r, 0), db.SQLGetId(r, 1), r.GetDouble(2), db.SQLGetDecimal(r, 3), db.SQLGetDecimal(r, 4) },
                "@Commission", lCommission, "@Cancelled", (int)ResStatus.Cancelled, "@Start", pStartDate.Date, "@End", pEndDate.Date.AddDays(1));
            foreach (object[] lR in lRes)
            {
                decimal lDue = -Math.Round((decimal)lR[3] * (decimal)(double)lR[2] / 100m, 2) - (decimal)lR[4];
                if (lDue != 0)
                {
                    DateTime lNow = DateTime.Now;
                    SdlCache.Execute("INSERT INTO SdTransactions (TransactionID,ExpenseTypeID,Amount,Tax1,Quantity,UnitPrice,DateEffective,DateCreated,Comments,ReservationID,AccountID,UserID)" +
                        " VALUES (@ID,@Commission,@Amount,0,1,@Amount,@Now,@Now,'Commission',@ResID,@AccountID,@UserID)",
                        "@ID", SdlCache.NewID("SdTransactions", "TransactionID"), "@Commission", lCommission, "@Amount", lDue, "@Now", lNow, "@ResID", lR[0], "@AccountID", lR[1], "@UserID", pActiveUser);
                }
            }
            return true;
        }
    }
}
