using System;
using System.Collections.Generic;
using System.Data.SqlTypes;
using DatabaseHandlers;
using ResStatus = BelraBex.Enums.ResStatus;

namespace BelraBex
{
    /// <summary>
    /// The accounting exports (GarletorAccountingExports): Create opens one (or adds to the open
    /// one) and takes in, by Pastel_ExportID, the transactions, invoices, allocations and goods
    /// received not exported yet up to a date; Close closes it; SdlPastelSageExport posts it.
    /// </summary>
    public partial class SdlAccountingExports
    {
        static object openExportID()
        {
            return SdlCache.Scalar("SELECT MAX(AccountingExportID) FROM GarletorAccountingExports WHERE DateClosed IS NULL");
        }

        /// <summary>
        /// The exports, newest first: 30 from row pFrom (1-based), or all for a negative pFrom.
        /// </summary>
        public static List<Structs.AccountingExportData> loadAccountsExported(int pFrom)
        {
            string lSql = "SELECT AccountingExportID,DateCreated,DateClosed,DateExported,OpenBalance,CloseBalance";
            lSql += pFrom >= 0 ? " FROM (SELECT ROW_NUMBER() OVER(ORDER BY AccountingExportID DESC) AS RowNum, * FROM GarletorAccountingExports) AS E WHERE RowNum >= @From AND RowNum < @To ORDER BY RowNum"
                : " FROM GarletorAccountingExports ORDER BY AccountingExportID DESC";
            return SdlCache.LoadList(lSql, (db, r) => new Structs.AccountingExportData
            {
                AccountingExportID = db.SQLGetId(r, 0), DateCreated = db.SQLGetDateTime(r, 1), DateClosed = db.SQLGetDateTime(r, 2),
                DateExported = db.SQLGetDateTime(r, 3), OpenBalance = db.SQLGetDecimal(r, 4), CloseBalance = db.SQLGetDecimal(r, 5)
            }, "@From", pFrom, "@To", pFrom + 30);
        }

        /// <summary>
        /// Takes everything not exported yet, up to the end of pCreateDate, into the open export,
        /// opening one (at the previous export's closing balance) when none is open.
        /// </summary>
        public static bool Create(DateTime pCreateDate, int pActiveUserID)
        {
            object lOpen = openExportID();
            int lID;
            if (lOpen == null)
            {
                lID = Convert.ToInt32(SdlCache.Scalar("SELECT ISNULL(MAX(AccountingExportID),0)+1 FROM GarletorAccountingExports"));
                SdlCache.Execute("INSERT INTO GarletorAccountingExports (AccountingExportID,OpenBalance,CloseBalance,DateCreated,CreatedUserID)" +
                    " SELECT @ID,ISNULL(MAX(CloseBalance),0),ISNULL(MAX(CloseBalance),0),@Now,@UserID FROM GarletorAccountingExports WHERE AccountingExportID=@ID-1",
                    "@ID", lID, "@Now", DateTime.Now, "@UserID", pActiveUserID);
            }
            else
            {
                lID = Convert.ToInt32(lOpen);
            }
            DateTime lEnd = pCreateDate.Date.AddDays(1);
            SdlCache.Execute("UPDATE SdTransactions SET Pastel_ExportID=@ID WHERE Pastel_ExportID IS NULL AND DateEffective<@End", "@ID", lID, "@End", lEnd);
            SdlCache.Execute("UPDATE SdInvoices SET Pastel_ExportID=@ID WHERE Pastel_ExportID IS NULL AND IssueDate<@End", "@ID", lID, "@End", lEnd);
            SdlCache.Execute("UPDATE SxInvoiceTransaction SET Pastel_ExportID=@ID WHERE Pastel_ExportID IS NULL AND DateCreated<@End", "@ID", lID, "@End", lEnd);
            SdlCache.Execute("UPDATE SdGoodsReceived SET Pastel_ExportID=@ID WHERE Pastel_ExportID IS NULL AND DateReceived<@End", "@ID", lID, "@End", lEnd);
            setCloseBalance(lID);
            return true;
        }

        static void setCloseBalance(int pID)
        {
            SdlCache.Execute("UPDATE GarletorAccountingExports SET CloseBalance=ISNULL(OpenBalance,0)+(SELECT ISNULL(SUM(T.Amount),0) FROM SdTransactions T WHERE T.Pastel_ExportID=@ID AND T.Cancel_TransactionID IS NULL)" +
                " WHERE AccountingExportID=@ID", "@ID", pID);
        }

        /// <summary>
        /// Closes the open export on pExportDate; false when none is open.
        /// </summary>
        public static bool Close(DateTime pExportDate, int pActiveUserID)
        {
            object lOpen = openExportID();
            if (lOpen == null)
            {
                return false;
            }
            setCloseBalance(Convert.ToInt32(lOpen));
            return SdlCache.Execute("UPDATE GarletorAccountingExports SET DateClosed=@Date,ClosedUserID=@UserID WHERE AccountingExportID=@ID",
                "@Date", pExportDate, "@UserID", pActiveUserID, "@ID", Convert.ToInt32(lOpen)) == 1;
        }

        /// <summary>
        /// Closes the open export as exported without posting it; false when none is open.
        /// </summary>
        public static bool SkipAccountingExport()
        {
            object lOpen = openExportID();
            if (lOpen == null)
            {
                return false;
            }
            DateTime lNow = DateTime.Now;
            return SdlCache.Execute("UPDATE GarletorAccountingExports SET DateClosed=@Now,DateExported=@Now WHERE AccountingExportID=@ID", "@Now", lNow, "@ID", Convert.ToInt32(lOpen)) == 1;
        }

        /// <summary>
        /// Works every export's balances out again in order: each opens at the previous one's
        /// closing (the first at 0) and closes at that plus its transactions.
        /// </summary>
        public static bool RecalcBalances()
        {
            decimal lBalance = 0;
            foreach (int lID in SdlCache.LoadList("SELECT AccountingExportID FROM GarletorAccountingExports ORDER BY AccountingExportID", (db, r) => db.SQLGetId(r, 0)))
            {
                SdlCache.Execute("UPDATE GarletorAccountingExports SET OpenBalance=@Open WHERE AccountingExportID=@ID", "@Open", lBalance, "@ID", lID);
                setCloseBalance(lID);
                lBalance = Convert.ToDecimal(SdlCache.Scalar("SELECT CloseBalance FROM GarletorAccountingExports WHERE AccountingExportID=@ID", "@ID", lID));
            }
            return true;
        }

        /// <summary>
        /// True when every product, payment type, expense type and levy on the export's
        /// transactions has a GL account; otherwise false with pMessage naming those without.
        /// </summary>
        public static bool ValidateGLCodes(ref string pMessage, int pExportID)
        {
            const string lTrans = " FROM SdTransactions T WHERE T.Pastel_ExportID=@ID AND T.Cancel_TransactionID IS NULL AND T.";
            const string lNoGL = " NOT IN (SELECT G.{0} FROM SdlGLCodes G WHERE G.{0} IS NOT NULL AND G.GLAccount IS NOT NULL AND LTRIM(G.GLAccount)<>'')";
            List<string> lMissing = new List<string>();
            foreach (string[] lKind in new[] { new[] { "ProductID", "SdlProducts", "Name", "Product" }, new[] { "PaymentTypeID", "SdlPaymentTypes", "Name", "Payment type" },
                new[] { "ExpenseTypeID", "SdlExpenseTypes", "Name", "Expense type" }, new[] { "LevyID", "SdlLevies", "Name", "Levy" } })
            {
                lMissing.AddRange(SdlCache.LoadList("SELECT X." + lKind[2] + " FROM " + lKind[1] + " X WHERE X." + lKind[0] + " IN (SELECT T." + lKind[0] + lTrans + lKind[0] + " IS NOT NULL)" +
                    " AND X." + lKind[0] + string.Format(lNoGL, lKind[0]) + " ORDER BY X." + lKind[2], (db, r) => lKind[3] + ": " + db.SQLGetString(r, 0), "@ID", pExportID));
            }
            if (lMissing.Count == 0)
            {
                return true;
            }
            pMessage = "No GL code is set for:\n" + string.Join("\n", lMissing);
            return false;
        }

        /// <summary>
        /// True when every account on the transactions of the open export has an account number in
        /// the accounting system; otherwise false with pMessage naming those without.
        /// </summary>
        public static bool ValidateAccountData(out string pMessage)
        {
            List<string> lMissing = SdlAccount.withoutAccountNumber("T.Cancel_TransactionID IS NULL AND T.Pastel_ExportID IN" +
                " (SELECT E.AccountingExportID FROM GarletorAccountingExports E WHERE E.DateClosed IS NULL)", 0);
            pMessage = lMissing.Count == 0 ? "" : "No account number is set for:\n" + string.Join("\n", lMissing);
            return lMissing.Count == 0;
        }

        /// <summary>
        /// The provisional and confirmed reservations that should have arrived before pExportDate.
        /// </summary>
        public static int CountNoshowReservations(DateTime pExportDate)
        {
            return Convert.ToInt32(SdlCache.Scalar("SELECT COUNT(*) FROM SdReservations WHERE ReservationStatusID IN (@Provisional,@Confirmed) AND (NoShow IS NULL OR NoShow=" +
                DatabaseHandler.SQLBoolean(false) + ") AND DateArrival<@Date", "@Provisional", (int)ResStatus.Provisional, "@Confirmed", (int)ResStatus.Confirmed, "@Date", pExportDate.Date));
        }

        /// <summary>
        /// The in-house reservations that should have departed before pExportDate.
        /// </summary>
        public static int CountCheckedInReservations(DateTime pExportDate)
        {
            return Convert.ToInt32(SdlCache.Scalar("SELECT COUNT(*) FROM SdReservations WHERE ReservationStatusID=@InHouse AND DateDepart<@Date",
                "@InHouse", (int)ResStatus.InHouse, "@Date", pExportDate.Date));
        }

        /// <summary>
        /// The products linked to item 0 of the accounting system.
        /// </summary>
        public static int CheckZeroIDsOnProducts()
        {
            return Convert.ToInt32(SdlCache.Scalar("SELECT COUNT(*) FROM SdlPastelMappings WHERE ProductID IS NOT NULL AND Pastel_InternalID=0"));
        }

        /// <summary>
        /// True when every active product is linked to an item of the accounting system.
        /// </summary>
        public static bool CheckPastelIDsOnProducts()
        {
            return Convert.ToInt32(SdlCache.Scalar("SELECT COUNT(*) FROM SdlProducts P WHERE P.IsActive=" + DatabaseHandler.SQLBoolean(true) +
                " AND NOT EXISTS (SELECT 1 FROM SdlPastelMappings M WHERE M.ProductID=P.ProductID AND M.Pastel_InternalID>0)")) == 0;
        }

        /// <summary>
        /// Drops the links to the documents and customers posted to the online accounting system,
        /// so that the exports can be posted again (to a new company); the setup links to GL
        /// accounts, items and taxes stay.
        /// </summary>
        public static void ClearMBO()
        {
            SdlCache.Execute("DELETE FROM SdlPastelMappings WHERE InvoiceID IS NOT NULL OR TransactionID IS NOT NULL OR AccountID IS NOT NULL OR SupplierID IS NOT NULL" +
                " OR GoodsReceivedID IS NOT NULL OR ReservationID IS NOT NULL OR Post_InvoiceID IS NOT NULL");
            SdlCache.Execute("UPDATE GarletorAccountingExports SET DateExported=NULL");
        }
    }
}
