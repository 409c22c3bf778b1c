using System;

namespace BelraBex
{
    public partial class SdlMonthEnds
    {
        /// <summary>
        /// Whether closing pExportID of kind pReportAccountingType may be exported to the
        /// accounting system: the venue has one, the closing exists, an accounting export is
        /// closed and neither is exported yet. pMessage says why not.
        /// </summary>
        public static bool CanExport(Enums.ReportAccountingType pReportAccountingType, int pExportID, out string pMessage)
        {
            pMessage = "";
            SdlVenueInfo lVenue = SdlCache.ActiveVenue;
            if (lVenue == null || lVenue.AccountingSystem <= 0)
            {
                pMessage = "No accounting system is set up for the venue.";
                return false;
            }
            string lSql;
            switch (pReportAccountingType)
            {
                case Enums.ReportAccountingType.DayEnd:
                    lSql = "SELECT CASE WHEN DateExported IS NULL THEN 0 ELSE 1 END, 1 FROM SdSalesRecon WHERE SalesReconID=@ID";
                    break;
                case Enums.ReportAccountingType.MonthEnd:
                    lSql = "SELECT 0, 1 FROM SdlMonthEnds WHERE MonthEndID=@ID";
                    break;
                default:
                    lSql = "SELECT CASE WHEN DateExported IS NULL THEN 0 ELSE 1 END, CASE WHEN DateClosed IS NULL THEN 0 ELSE 1 END FROM GarletorAccountingExports WHERE AccountingExportID=@ID";
                    break;
            }
            int[] lState = SdlCache.LoadList(lSql, (db, r) => new[] { Convert.ToInt32(r.GetValue(0)), Convert.ToInt32(r.GetValue(1)) }, "@ID", pExportID).Find(s => true);
            if (lState == null)
                pMessage = "Closing #" + pExportID + " does not exist.";
            else if (lState[1] == 0)
                pMessage = "Accounting export #" + pExportID + " is not closed yet.";
            else if (lState[0] == 1)
                pMessage = "Closing #" + pExportID + " has already been exported.";
            return pMessage.Length == 0;
        }
    }
}
