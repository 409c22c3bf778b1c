using System;
using System.Collections.Generic;
using System.Linq;

namespace BelraBex
{
    public partial class SdlMonthEnds
    {
        // An accommodation charge is a product of a ProductTypeType 0 type.
        internal const string IsAccommodation = "ProductID IN (SELECT P.ProductID FROM SdlProducts P INNER JOIN SdlProductTypes PT ON PT.ProductTypeID=P.ProductTypeID WHERE PT.ProductTypeType=0)";

        // What the transactions T add to the balance: charges are positive and payments negative.
        internal const string NetAmount = "SUM(T.Amount)";

        /// <summary>
        /// Records day-end pReconID at the end of pReconDate: it takes in every transaction and goods
        /// received no day-end has taken, up to the end of pReconDate, accommodation up to the end of pReconDate only when
        /// pIncludeAccomm (else up to the day before), and stores its totals; the opening balance
        /// is the previous day-end's closing, the closing that plus every amount taken in
        /// (payments are negative). With pDoClosingStock the day-end also closes the stock (SdClosingStock).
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
            SdlCache.Execute("UPDATE SdGoodsReceived SET SalesReconID=@ID WHERE SalesReconID IS NULL AND DateReceived<@End", "@ID", pReconID, "@End", lEnd);
            object lOpening = SdlCache.Scalar("SELECT TOP 1 ClosingBalance FROM SdSalesRecon WHERE SalesReconID<@ID ORDER BY SalesReconID DESC", "@ID", pReconID);
            SdlCache.Execute("INSERT INTO SdSalesRecon (SalesReconID, SalesReconDate, OpeningBalance, TotalSales, TotalExpenses, TotalPayments, DayEndTotal, ClosingBalance, CreatedUserID, CreatedDate)" +
                " SELECT @ID, @Date, @Opening, ISNULL(SUM(CASE WHEN T.PaymentTypeID IS NULL AND T.ExpenseTypeID IS NULL THEN T.Amount END), 0)," +
                " ISNULL(SUM(CASE WHEN T.ExpenseTypeID IS NOT NULL THEN T.Amount END), 0), ISNULL(SUM(CASE WHEN T.PaymentTypeID IS NOT NULL THEN T.Amount END), 0)," +
                " ISNULL(" + NetAmount + ", 0), @Opening + ISNULL(" + NetAmount + ", 0), @UserID, @Now FROM SdTransactions T WHERE T.SalesReconID=@ID",
                "@ID", pReconID, "@Date", lEnd.AddSeconds(-1), "@Opening", lOpening == null ? 0m : Convert.ToDecimal(lOpening), "@UserID", pCreatedUserID, "@Now", DateTime.Now);
            if (pDoClosingStock)
            {
                SdlCache.Execute("INSERT INTO SdClosingStock (DayEndID) VALUES (@ID)", "@ID", pReconID);
            }
            // The trial balance columns: the opening is the previous day-end's TB closing, the revenue, non-revenue
            // (other payments) and deposits the totals of this day-end's trial balance, the closing their sum.
            List<DayEndAnalysisClass.TrailBalanceRow> lTrial = DayEndAnalysisClass.TrailBalanceReport(GetAcountingSummaryData(Enums.ReportAccountingType.DayEnd, pReconID), pReconID, Enums.ReportAccountingType.DayEnd).Rows;
            object lTBOpening = SdlCache.Scalar("SELECT TOP 1 TB_Closing FROM SdSalesRecon WHERE SalesReconID<@ID ORDER BY SalesReconID DESC", "@ID", pReconID);
            decimal[] lTB = { lTBOpening == null ? 0m : Convert.ToDecimal(lTBOpening), trialTotal(lTrial, "Total Revenue"), trialTotal(lTrial, "Total Other Payments"), trialTotal(lTrial, "Total Deposits") };
            SdlCache.Execute("UPDATE SdSalesRecon SET TB_Opening=@Opening, TB_Revenue=@Revenue, TB_NonRevenue=@NonRevenue, TB_Deposit=@Deposit, TB_Closing=@Closing WHERE SalesReconID=@ID",
                "@Opening", lTB[0], "@Revenue", lTB[1], "@NonRevenue", lTB[2], "@Deposit", lTB[3], "@Closing", lTB[0] + lTB[1] + lTB[2] + lTB[3], "@ID", pReconID);
            // Once the ledgers have opening balances, each day-end carries them on: the debtors
            // ledger opens at the previous closing, and every ledger closes at what its report
            // for this day-end comes to.
            List<decimal> lDebtorOpening = SdlCache.LoadList("SELECT TOP 1 ISNULL(DebtorLedger_Closing, DebtorLedger_Opening) FROM SdSalesRecon WHERE SalesReconID<@ID AND DebtorLedger_Opening IS NOT NULL" +
                " AND SalesReconID=(SELECT MAX(P.SalesReconID) FROM SdSalesRecon P WHERE P.SalesReconID<@ID)", (db, r) => db.SQLGetDecimal(r, 0), "@ID", pReconID);
            if (lDebtorOpening.Count > 0)
            {
                SdlCache.Execute("UPDATE SdSalesRecon SET DebtorLedger_Opening=@Opening WHERE SalesReconID=@ID", "@Opening", lDebtorOpening[0], "@ID", pReconID);
                SdlCache.Execute("UPDATE SdSalesRecon SET DepositLedger_Closing=@Deposit, InHouseLedger_Closing=@InHouse, DebtorLedger_Closing=@Debtor WHERE SalesReconID=@ID",
                    "@Deposit", closingBalance(DayEndAnalysisClass.DepositLedgerPrintReport(GetDepositLedgerReportData(pReconID), pReconID).Rows.ConvertAll(r => new[] { r.OBHeader, r.CR, r.DR })),
                    "@InHouse", closingBalance(DayEndAnalysisClass.GuestLedgerPrintReport(GetGuestLedgerReportData(pReconID), pReconID).Rows.ConvertAll(r => new[] { r.Header, r.CR, r.DR })),
                    "@Debtor", closingBalance(DayEndAnalysisClass.DebtorprintReport(GetDebtorLedgerReportData(pReconID), pReconID).Rows.ConvertAll(r => new[] { r.Header, r.CR, r.DR })),
                    "@ID", pReconID);
            }
        }

        /// <summary>
        /// What the trial balance's total row pTotal comes to, its DR (negative) plus its CR; 0 without that row.
        /// </summary>
        static decimal trialTotal(List<DayEndAnalysisClass.TrailBalanceRow> pRows, string pTotal)
        {
            DayEndAnalysisClass.TrailBalanceRow lRow = pRows.Find(r => r.Tag.GLCode == pTotal);
            return new[] { lRow.TrailBalanceDR, lRow.TrailBalanceCR }.Sum(a => string.IsNullOrEmpty(a) ? 0m : decimal.Parse(a, System.Globalization.NumberStyles.Number, new System.Globalization.CultureInfo("en-US")));
        }

        /// <summary>
        /// The "Closing Balance" of a ledger report's rows (header, CR, DR), CR when not below
        /// zero and DR when it is; null without one.
        /// </summary>
        static object closingBalance(List<string[]> pRows)
        {
            string[] lRow = pRows == null ? null : pRows.Find(r => r[0] == "Closing Balance");
            string lAmount = lRow == null ? null : !string.IsNullOrEmpty(lRow[1]) ? lRow[1] : lRow[2];
            return string.IsNullOrEmpty(lAmount) ? null : (object)decimal.Parse(lAmount, System.Globalization.NumberStyles.Number, new System.Globalization.CultureInfo("en-US"));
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
