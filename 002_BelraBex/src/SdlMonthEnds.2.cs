using System;
using System.Collections.Generic;

namespace BelraBex
{
    public partial class SdlMonthEnds
    {
        // An accommodation charge is a product of a ProductTypeType 0 type.
        internal const string IsAccommodation = "ProductID IN (SELECT P.ProductID FROM SdlProducts P INNER JOIN SdlProductTypes PT ON PT.ProductTypeID=P.ProductTypeID WHERE PT.ProductTypeType=0)";

        // What the transactions T add to the guests' balance: sales and levies and expenses less payments.
        internal const string NetAmount = "SUM(CASE WHEN T.PaymentTypeID IS NOT NULL THEN -T.Amount ELSE T.Amount END)";

        /// <summary>
        /// Records day-end pReconID on pReconDate: it takes in every transaction no day-end has
        /// taken, up to the end of pReconDate, accommodation up to the end of pReconDate only when
        /// pIncludeAccomm (else up to the day before), and stores its totals; the opening balance
        /// is the previous day-end's closing, the closing that plus sales and expenses less
        /// payments. With pDoClosingStock the day-end also closes the stock (SdClosingStock).
        /// </summary>
        public static void UpdateDayEndID(int pReconID, bool pIncludeAccomm, DateTime pReconDate, int pCreatedUserID, bool pDoClosingStock)
        {
            if (SdlCache.Scalar("SELECT SalesReconID FROM SdSalesRecon WHERE SalesReconID=@ID", "@ID", pReconID) != null)
            {
                throw new ApplicationException("Day-end #" + pReconID + " has already been done.");
            }
            DateTime lEnd = pReconDate.Date.AddDays(1);
            SdlCache.Execute("UPDATE SdTransactions SET SalesReconID=@ID WHERE SalesReconID IS NULL AND DateEffective<(CASE WHEN " + IsAccommodation + " THEN @AccomEnd ELSE @End END)",
                "@ID", pReconID, "@AccomEnd", pIncludeAccomm ? lEnd : lEnd.AddDays(-1), "@End", lEnd);
            object lOpening = SdlCache.Scalar("SELECT TOP 1 ClosingBalance FROM SdSalesRecon WHERE SalesReconID<@ID ORDER BY SalesReconID DESC", "@ID", pReconID);
            SdlCache.Execute("INSERT INTO SdSalesRecon (SalesReconID, SalesReconDate, OpeningBalance, TotalSales, TotalExpenses, TotalPayments, DayEndTotal, ClosingBalance, CreatedUserID, CreatedDate)" +
                " SELECT @ID, @Date, @Opening, ISNULL(SUM(CASE WHEN T.PaymentTypeID IS NULL AND T.ExpenseTypeID IS NULL THEN T.Amount END), 0)," +
                " ISNULL(SUM(CASE WHEN T.ExpenseTypeID IS NOT NULL THEN T.Amount END), 0), ISNULL(SUM(CASE WHEN T.PaymentTypeID IS NOT NULL THEN T.Amount END), 0)," +
                " ISNULL(" + NetAmount + ", 0), @Opening + ISNULL(" + NetAmount + ", 0), @UserID, @Now FROM SdTransactions T WHERE T.SalesReconID=@ID",
                "@ID", pReconID, "@Date", pReconDate, "@Opening", lOpening == null ? 0m : Convert.ToDecimal(lOpening), "@UserID", pCreatedUserID, "@Now", DateTime.Now);
            if (pDoClosingStock)
            {
                SdlCache.Execute("INSERT INTO SdClosingStock (DayEndID) VALUES (@ID)", "@ID", pReconID);
            }
        }

        /// <summary>
        /// Whether payments or expenses on company accounts, in effect by pMonthEndDate and not
        /// reversed, are still not allocated to an invoice; pAccID gives those accounts' IDs,
        /// comma-separated.
        /// </summary>
        public static bool UnallocatedPaymentsOrExpensesExist(DateTime pMonthEndDate, out string pAccID)
        {
            List<int> lAccounts = SdlCache.LoadList("SELECT DISTINCT T.AccountID FROM SdTransactions T WHERE T.AccountID IS NOT NULL AND (T.PaymentTypeID IS NOT NULL OR T.ExpenseTypeID IS NOT NULL)" +
                " AND T.Cancel_TransactionID IS NULL AND T.DateEffective<=@Date AND NOT EXISTS (SELECT X.TransactionID FROM SxInvoiceTransaction X WHERE X.TransactionID=T.TransactionID" +
                " AND X.IsAllocated=" + DatabaseHandlers.DatabaseHandler.SQLBoolean(true) + " AND (X.IsCancelled IS NULL OR X.IsCancelled=" +
                DatabaseHandlers.DatabaseHandler.SQLBoolean(false) + ")) ORDER BY T.AccountID",
                (db, r) => db.SQLGetId(r, 0), "@Date", pMonthEndDate);
            pAccID = string.Join(",", lAccounts.ConvertAll(a => a.ToString()));
            return lAccounts.Count > 0;
        }
    }
}
