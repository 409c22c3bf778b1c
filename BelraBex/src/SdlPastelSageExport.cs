using System;
using System.Collections.Generic;
using Newtonsoft.Json.Linq;

namespace BelraBex
{
    /// <summary>
    /// Posts one accounting export to the accounting system's web API (the venue's WebService,
    /// company PastelCompanyID): its customers, suppliers, tax invoices, credit notes, receipts,
    /// adjustments and supplier invoices, each not sent before. The export is marked exported
    /// when all went through; otherwise Message says what the accounting system answered.
    /// </summary>
    public partial class SdlPastelSageExport
    {
        private readonly int mExportID;

        public string Message { get; private set; }

        public SdlPastelSageExport(int pAccountingExportID)
        {
            mExportID = pAccountingExportID;
            Message = "";
        }

        public bool DoExport()
        {
            string lMessage = "";
            List<JObject> lDocs = null, lLines = null;
            int id = mExportID;
            bool lDone = SdlAccountingExports.Debtors(true, ref lDocs, id, id, out lMessage)
                && SdlAccountingExports.Suppliers(true, ref lDocs, id, id, out lMessage, Enums.ReportAccountingType.CloseAndPost)
                && SdlAccountingExports.TaxInvoices(true, ref lDocs, false, id, id, out lMessage)
                && SdlAccountingExports.CreditNotes(true, ref lDocs, ref lLines, false, id, id, out lMessage)
                && SdlAccountingExports.Payments(true, ref lDocs, id, id, out lMessage)
                && SdlAccountingExports.ExpenseAllocations(true, ref lDocs, id, id, out lMessage)
                && SdlAccountingExports.SupplierInvoices(true, ref lDocs, id, id, out lMessage);
            Message = lMessage;
            if (lDone)
            {
                SdlCache.Execute("UPDATE GarletorAccountingExports SET DateExported=@Now WHERE AccountingExportID=@ID", "@Now", DateTime.Now, "@ID", id);
            }
            return lDone;
        }
    }
}
