using System;
using System.Collections.Generic;
using System.Data.SqlTypes;

namespace BelraBex.Enums
{
    public enum MonthEndFilter
    {
        All
    }
}

namespace BelraBex
{
    /// <summary>
    /// The month-ends (SdlMonthEnds): a month-end takes in the transactions of the day-ends up
    /// to its date (SdTransactions.MonthEndID, SdGoodsReceived.MonthEndID), and keeps its
    /// opening and closing balances; GLDateCreated is when its balances were generated.
    /// </summary>
    public class MonthEndAnalysisClass
    {
        public struct MonthEndDataTableModel
        {
            public string ID { get; set; }
            public string MonthEndDate { get; set; }
            public string OpeningBalance { get; set; }
            public string ClosingBalance { get; set; }
            public string GLDateCreated { get; set; }
        }

        /// <summary>
        /// The month-ends, newest first: 30 from row pFrom (1-based), or all for a negative pFrom.
        /// </summary>
        public static List<MonthEndDataTableModel> loadMonthEnds(int pFrom)
        {
            string lSql = "SELECT MonthEndID, MonthEndDate, OpeningBalance, ClosingBalance, GLDateCreated";
            lSql += pFrom >= 0 ? " FROM (SELECT ROW_NUMBER() OVER(ORDER BY MonthEndID DESC) AS RowNum, * FROM SdlMonthEnds) AS M WHERE RowNum >= @From AND RowNum < @To ORDER BY RowNum"
                : " FROM SdlMonthEnds ORDER BY MonthEndID DESC";
            return SdlCache.LoadList(lSql, (db, r) =>
            {
                DateTime lCreated = db.SQLGetDateTime(r, 4);
                return new MonthEndDataTableModel
                {
                    ID = db.SQLGetId(r, 0).ToString(),
                    MonthEndDate = db.SQLGetDateTime(r, 1).ToString(),
                    OpeningBalance = DayEndAnalysisClass.formatStringForDayEnd(db.SQLGetDecimal(r, 2)),
                    ClosingBalance = DayEndAnalysisClass.formatStringForDayEnd(db.SQLGetDecimal(r, 3)),
                    GLDateCreated = lCreated <= SqlDateTime.MinValue.Value ? "" : lCreated.ToString()
                };
            }, "@From", pFrom, "@To", pFrom + 30);
        }

        /// <summary>
        /// Generates the balances of the month-end (creating it at the end of last month when it
        /// does not exist, as the opening balances do): the given ones, or with both 0 the
        /// previous month-end's closing as opening and that plus its transactions as closing.
        /// </summary>
        public static bool GenerateBalances(int pMonthEndID, decimal pOpenBalance, decimal pCloseBalance)
        {
            if (pOpenBalance == 0 && pCloseBalance == 0)
            {
                object lOpening = SdlCache.Scalar("SELECT TOP 1 ClosingBalance FROM SdlMonthEnds WHERE MonthEndID<@ID ORDER BY MonthEndID DESC", "@ID", pMonthEndID);
                pOpenBalance = lOpening == null ? 0 : Convert.ToDecimal(lOpening);
                pCloseBalance = pOpenBalance + Convert.ToDecimal(SdlCache.Scalar("SELECT ISNULL(" + SdlMonthEnds.NetAmount + ", 0) FROM SdTransactions T WHERE T.MonthEndID=@ID", "@ID", pMonthEndID));
            }
            object[] lParams = { "@ID", pMonthEndID, "@Open", pOpenBalance, "@Close", pCloseBalance, "@Now", DateTime.Now, "@Date", getMonthEndDateTime(DateTime.Today.AddMonths(-1)) };
            if (SdlCache.Execute("UPDATE SdlMonthEnds SET OpeningBalance=@Open, ClosingBalance=@Close, GLDateCreated=@Now WHERE MonthEndID=@ID", lParams) == 0)
            {
                SdlCache.Execute("INSERT INTO SdlMonthEnds (MonthEndID, MonthEndDate, OpeningBalance, ClosingBalance, GLDateCreated) VALUES (@ID, @Date, @Open, @Close, @Now)", lParams);
            }
            return true;
        }

        /// <summary>
        /// Runs month-end pMonthEndID at pMonthEndDate: it takes in the transactions and goods
        /// received of the day-ends up to that date that no month-end has, and
        /// generates its balances. The report options say what the desktop prints with it.
        /// </summary>
        public static bool doMonthEnd(int pMonthEndID, DateTime pMonthEndDate, bool pDetailedRadioButton, Enums.MonthEndFilter pMonthEndFilter, bool pAccountSummaryButton, int pActiveUserID)
        {
            if (SdlCache.Scalar("SELECT MonthEndID FROM SdlMonthEnds WHERE MonthEndID=@ID", "@ID", pMonthEndID) != null)
            {
                throw new ApplicationException("Month-end #" + pMonthEndID + " has already been done.");
            }
            SdlCache.Execute("INSERT INTO SdlMonthEnds (MonthEndID, MonthEndDate) VALUES (@ID, @Date)", "@ID", pMonthEndID, "@Date", pMonthEndDate);
            SdlCache.Execute("UPDATE SdTransactions SET MonthEndID=@ID WHERE MonthEndID IS NULL AND SalesReconID IN (SELECT SalesReconID FROM SdSalesRecon WHERE SalesReconDate<=@Date)",
                "@ID", pMonthEndID, "@Date", pMonthEndDate);
            SdlCache.Execute("UPDATE SdGoodsReceived SET MonthEndID=@ID WHERE MonthEndID IS NULL AND SalesReconID IN (SELECT SalesReconID FROM SdSalesRecon WHERE SalesReconDate<=@Date)",
                "@ID", pMonthEndID, "@Date", pMonthEndDate);
            GenerateBalances(pMonthEndID, 0, 0);
            SdlActivityLog.AddActivity("User performed month end #" + pMonthEndID + " for " + pMonthEndDate.ToString("MMMM yyyy") + ".", Enums.ActivityCategory.DayEnd, pMonthEndID, pActiveUserID);
            return true;
        }

        /// <summary>
        /// Whether the month of pCompareMonthDate may be closed: it is not closed yet and the
        /// day-end has been done up to its last day; with preCheck, the balances have also been
        /// generated once (the opening balances). MessageText says what blocks the close.
        /// </summary>
        public static Structs.ResponseStruct allowMonthEndPreCheckLoadData(DateTime pCompareMonthDate, bool preCheck)
        {
            List<string> lBlocks = new List<string>();
            DateTime lEnd = getMonthEndDateTime(pCompareMonthDate);
            if (preCheck && SBase.Utils.CountRows("SdlMonthEnds", " WHERE GLDateCreated IS NOT NULL") == 0)
            {
                lBlocks.Add("The opening balances have not been generated.");
            }
            if (GetLastMonthEndDate() >= lEnd.Date)
            {
                lBlocks.Add(lEnd.ToString("MMMM yyyy") + " has already been closed.");
            }
            if (DayEndAnalysisClass.getLastDayEndDate().Date < lEnd.Date)
            {
                lBlocks.Add("The day-end has not been done up to " + lEnd.ToString("dd MMMM yyyy") + ".");
            }
            return response(lBlocks);
        }

        /// <summary>
        /// Whether nothing left open in the month of pCompareMonthDate blocks its close: POS tabs
        /// opened by its end and still open, and payments or expenses on accounts not allocated.
        /// With preCheck it is the check before the run.
        /// </summary>
        public static Structs.ResponseStruct allowMonthEndNotPreCheckLoadData(DateTime pCompareMonthDate, bool preCheck)
        {
            List<string> lBlocks = new List<string>();
            DateTime lEnd = getMonthEndDateTime(pCompareMonthDate);
            int lTabs = SBase.Utils.CountRows("SdPosTabs", lEnd, "WHERE DateCreated <= @Date AND Closed=" + DatabaseHandlers.DatabaseHandler.SQLBoolean(false), "@Date");
            if (lTabs > 0)
            {
                lBlocks.Add(lTabs + " POS tab(s) opened by " + lEnd.ToString("dd MMMM yyyy") + " are still open.");
            }
            string lAccounts;
            if (SdlMonthEnds.UnallocatedPaymentsOrExpensesExist(lEnd, out lAccounts))
            {
                lBlocks.Add("Payments or expenses are not allocated on account(s) " + lAccounts + ".");
            }
            Structs.ResponseStruct lResponse = response(lBlocks);
            lResponse.CaptionText = preCheck ? "Month-end pre-check" : "Month-end";
            return lResponse;
        }

        /// <summary>
        /// The end of the month to close next: the month after the last month-end, else the
        /// month of the first day-end, else this month.
        /// </summary>
        public static DateTime getCurrentMonthEndDate()
        {
            DateTime lLast = GetLastMonthEndDate();
            if (lLast > SqlDateTime.MinValue.Value)
            {
                return getMonthEndDateTime(new DateTime(lLast.Year, lLast.Month, 1).AddMonths(1));
            }
            object lFirst = SdlCache.Scalar("SELECT TOP 1 SalesReconDate FROM SdSalesRecon ORDER BY SalesReconID");
            return getMonthEndDateTime(lFirst == null ? DateTime.Today : Convert.ToDateTime(lFirst));
        }

        /// <summary>
        /// The last second of pDate's month.
        /// </summary>
        public static DateTime getMonthEndDateTime(DateTime pDate)
        {
            return new DateTime(pDate.Year, pDate.Month, DateTime.DaysInMonth(pDate.Year, pDate.Month), 23, 59, 59);
        }

        /// <summary>
        /// The date of the last month-end; SqlDateTime.MinValue with none.
        /// </summary>
        public static DateTime GetLastMonthEndDate()
        {
            object lDate = SdlCache.Scalar("SELECT TOP 1 MonthEndDate FROM SdlMonthEnds ORDER BY MonthEndID DESC");
            return lDate == null ? SqlDateTime.MinValue.Value : Convert.ToDateTime(lDate);
        }

        private static Structs.ResponseStruct response(List<string> pBlocks)
        {
            Structs.ResponseStruct lResponse = new Structs.ResponseStruct();
            lResponse.Result = pBlocks.Count == 0;
            lResponse.CaptionText = "Month-end";
            lResponse.MessageText = string.Join("\n", pBlocks);
            return lResponse;
        }
    }
}
