namespace BelraBex
{
    public partial class SdlMonthEnds
    {
        /// <summary>
        /// Corrects the opening balance and the debtor ledger's opening of a closing (SdSalesRecon);
        /// false for an unknown closing.
        /// </summary>
        public static bool UpdateReconBalances(int pReconID, decimal pOpeningBalance, decimal pDebtorLedgerOpening)
        {
            return SdlCache.Execute("UPDATE " + SdlCache.GetSharedTableName("SdSalesRecon") + " SET OpeningBalance=@Opening,DebtorLedger_Opening=@Debtor WHERE SalesReconID=@ID",
                "@Opening", pOpeningBalance, "@Debtor", pDebtorLedgerOpening, "@ID", pReconID) == 1;
        }
    }
}
