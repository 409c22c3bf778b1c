using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Data.SqlTypes;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using DatabaseHandlers;
using DatabaseHandlers.DatabaseInterface;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using SBase;
using ExpenseTypeEnum = BelraBex.SdlExpenseType.ExpenseTypeEnum;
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
        // The longest reference or name the accounting system takes.
        private const int mMaxNameLength = 100;

        // Set from pDoPost by each export section: while posting, records already sent are left
        // out (see exludeUploaded).
        private static bool mIsPost;

        /// <summary>
        /// An invoice taken into an export, with the export it belongs to.
        /// </summary>
        private struct InvDetail
        {
            public int InvoiceID;
            public int Pastel_ExportID;
        }

        /// <summary>
        /// A link to store in SdlPastelMappings: the accounting system's id Pastel_InternalID, in
        /// the column UpdateFieldName, for the record whose KeyFieldName column holds KeyID. An
        /// empty KeyFieldName means the invoice InvoiceID.
        /// </summary>
        private struct AddLinkStruct
        {
            public int InvoiceID;
            public int Pastel_InternalID;
            public string UpdateFieldName;
            public string KeyFieldName;
            public int KeyID;
        }

        #region Export data

        /// <summary>
        /// The close-and-post data of one accounting export (getAccountingExportData) with the
        /// balances the caller shows. Balances the caller leaves unset keep the stored ones, and an
        /// export that has no close date yet is taken up to pDateExported.
        /// </summary>
        public static Structs.AccountingExportStruct GetAccountingExportData(int pExportID, Structs.AccountingExportBalances pBalances, DateTime pDateExported)
        {
            JObject _data;
            Structs.AccountingExportStruct _ret = getAccountingExportData(pExportID, out _data);
            if (pBalances.CloseDate > SqlDateTime.MinValue.Value)
            {
                _ret.Balances.CloseDate = pBalances.CloseDate;
            }
            else if (_ret.Balances.CloseDate <= SqlDateTime.MinValue.Value)
            {
                _ret.Balances.CloseDate = pDateExported;
            }
            if (pBalances.PrevCloseDate > SqlDateTime.MinValue.Value)
            {
                _ret.Balances.PrevCloseDate = pBalances.PrevCloseDate;
            }
            if (pBalances.OpeningBalance != 0 || pBalances.ClosingBalance != 0)
            {
                _ret.Balances.OpeningBalance = pBalances.OpeningBalance;
                _ret.Balances.ClosingBalance = pBalances.ClosingBalance;
            }
            if (!string.IsNullOrEmpty(pBalances.Debtor))
            {
                _ret.Balances.Debtor = pBalances.Debtor;
            }
            return _ret;
        }

        /// <summary>
        /// The date accounting export pExportID was closed, or now while it is still open.
        /// </summary>
        public static DateTime GetClosedAccountingDate(int pExportID)
        {
            using (IDatabase _db = DatabaseHandler.GetDatabaseHandler())
            {
                _db.CreateCommand("SELECT DateClosed FROM GarletorAccountingExports WHERE AccountingExportID=@ExportID");
                _db.AddParameter("@ExportID", DbType.Int32, pExportID);
                object _date = _db.ExecuteScalar();
                return (_date == null || _date == DBNull.Value) ? DateTime.Now : Convert.ToDateTime(_date);
            }
        }

        #endregion

        #region Export sections

        /// <summary>
        /// The payments and refunds of exports pStartExportID to pExportID (of one account when
        /// pAccountID is above 0), one receipt each. With pDoPost they are sent to the accounting
        /// system too, except those already sent. False with pMessage when that fails.
        /// </summary>
        public static bool Payments(bool pDoPost, ref List<JObject> pObjList, int pStartExportID, int pExportID, out string pMessage, int pAccountID = -1)
        {
            mIsPost = pDoPost;
            pMessage = "";
            try
            {
                string _sql = "SELECT T.TransactionID,T.PaymentTypeID,T.ExpenseTypeID,T.ReservationID,T.AccountID,T.ContactID" +
                    ",T.DateEffective,T.BankDate,T.DateCreated,T.Comments,T.Amount,T.Tax1," + debtorSQL("T") +
                    ",G.GLAccount,G.GLAccountDescription" +
                    ",(SELECT TOP 1 X.InvoiceID FROM SxInvoiceTransaction X WHERE X.TransactionID=T.TransactionID AND X.IsCancelled=" + DatabaseHandler.SQLBoolean(false) + " ORDER BY X.InvoiceID)" +
                    ",(SELECT TOP 1 I.IssueDate FROM SdInvoices I INNER JOIN SxInvoiceTransaction X ON X.InvoiceID=I.InvoiceID WHERE X.TransactionID=T.TransactionID AND X.IsCancelled=" + DatabaseHandler.SQLBoolean(false) + " ORDER BY X.InvoiceID)" +
                    "," + customerSQL("T") + "," + accountSQL("G.GLAccount") + "," + linkSQL("TransactionID", "T.TransactionID") +
                    " FROM SdTransactions T" +
                    " LEFT OUTER JOIN SdlGLCodes G ON T.PaymentTypeID=G.PaymentTypeID OR T.ExpenseTypeID=G.ExpenseTypeID" +
                    " WHERE T.Pastel_ExportID>=@StartID AND T.Pastel_ExportID<=@ExportID AND T.Cancel_TransactionID IS NULL" +
                    " AND (T.PaymentTypeID IS NOT NULL OR T.ExpenseTypeID IN (SELECT SdlExpenseTypes.ExpenseTypeID FROM SdlExpenseTypes WHERE SdlExpenseTypes.ShowRefund=" + DatabaseHandler.SQLBoolean(true) + "))" +
                    (pAccountID > 0 ? " AND T.AccountID=@AccountID" : "") + exludeUploaded("TransactionID", "T.TransactionID") +
                    " ORDER BY T.TransactionID";
                pObjList = loadRows(_sql, new string[] { "TransactionID", "PaymentTypeID", "ExpenseTypeID", "ResID", "AccID", "ContactID",
                    "DateEffective", "Date", "DateCreated", "Comments", "Total", "Tax", "Debtor",
                    "GLCode", "GLDesc", "InvoiceID", "IssueDate", "CustomerId", "BankAccountId", "ID" }, pStartExportID, pExportID, pAccountID);
                foreach (JObject _o in pObjList)
                {
                    setCustomer(_o);
                    _o["Reference"] = trimName(_o["TransactionID"] + " / " + _o["Comments"]);
                    // The invoice's issue date travels as day/month/year text.
                    if (_o["IssueDate"] != null)
                    {
                        _o["IssueDateString"] = ((DateTime)_o["IssueDate"]).ToString("dd/MM/yyyy", CultureInfo.InvariantCulture);
                    }
                }
                if (pDoPost && SdlCache.ActiveVenue.AccountingSystem != (int)SdlCache.AcctSystem.Sage)
                {
                    return postObjects("CustomerReceipt/Save", pObjList, pExportID, "TransactionID", "TransactionID", out pMessage);
                }
            }
            catch (Exception x)
            {
                pMessage = x.Message;
                Utils.WriteLog(x, Utils.LogType.Error);
                return false;
            }
            return true;
        }

        /// <summary>
        /// The payments allocated to invoices in exports pStartExportID to pExportID (of one account
        /// when pAccountID is above 0). Detailed, one row per allocated payment with its dates,
        /// payment type and GL account; otherwise one row per invoice with the total allocated.
        /// </summary>
        public static bool PaymentAllocations(bool pIsDetailedReport, ref List<JObject> pObjList, int pStartExportID, int pExportID, out string pMessage, int pAccountID = -1)
        {
            pMessage = "";
            try
            {
                string _sql = "SELECT X.InvoiceID,T.TransactionID,T.PaymentTypeID,T.ReservationID,T.AccountID,T.ContactID" +
                    ",T.DateEffective,T.BankDate,X.DateCreated,T.Comments,X.Amount," + debtorSQL("T") +
                    ",G.GLAccount,G.GLAccountDescription," + customerSQL("T") +
                    "," + linkSQL("InvoiceID", "X.InvoiceID") + "," + linkSQL("TransactionID", "T.TransactionID") +
                    " FROM SxInvoiceTransaction X" +
                    " INNER JOIN SdTransactions T ON T.TransactionID=X.TransactionID" +
                    " LEFT OUTER JOIN SdlGLCodes G ON T.PaymentTypeID=G.PaymentTypeID" +
                    " WHERE X.IsAllocated=" + DatabaseHandler.SQLBoolean(true) + " AND X.IsCancelled=" + DatabaseHandler.SQLBoolean(false) +
                    " AND T.PaymentTypeID IS NOT NULL AND X.Pastel_ExportID>=@StartID AND X.Pastel_ExportID<=@ExportID" +
                    (pAccountID > 0 ? " AND T.AccountID=@AccountID" : "") +
                    " ORDER BY X.InvoiceID,T.TransactionID";
                pObjList = loadRows(_sql, new string[] { "InvoiceID", "TransactionID", "PaymentTypeID", "ResID", "AccID", "ContactID",
                    "DateEffective", "Date", "DateCreated", "Comments", "Total", "Debtor",
                    "GLCode", "GLDesc", "CustomerId", "InvoiceDocumentId", "PaymentDocumentId" }, pStartExportID, pExportID, pAccountID);
                pObjList.ForEach(setCustomer);
                if (!pIsDetailedReport)
                {
                    pObjList = pObjList.GroupBy(o => Convert.ToInt32(o["InvoiceID"])).Select(g => new JObject
                    {
                        ["InvoiceID"] = g.Key,
                        ["CustomerId"] = g.First()["CustomerId"],
                        ["Debtor"] = g.First()["Debtor"],
                        ["InvoiceDocumentId"] = g.First()["InvoiceDocumentId"],
                        ["Total"] = g.Sum(o => Convert.ToDecimal(o["Total"]))
                    }).ToList();
                }
            }
            catch (Exception x)
            {
                pMessage = x.Message;
                Utils.WriteLog(x, Utils.LogType.Error);
                return false;
            }
            return true;
        }

        /// <summary>
        /// The expenses of exports pStartExportID to pExportID that are kept off the tax invoices
        /// (foreign exchange, bank charges, exchange gains and losses, invoice rounding), one
        /// customer adjustment each. With pDoPost they are sent to the accounting system too,
        /// except those already sent.
        /// </summary>
        public static bool ExpenseAllocations(bool pDoPost, ref List<JObject> pObjList, int pStartExportID, int pExportID, out string pMessage, int pAccountID = -1)
        {
            mIsPost = pDoPost;
            pMessage = "";
            try
            {
                string _sql = "SELECT T.TransactionID,T.ExpenseTypeID,T.ReservationID,T.AccountID,T.ContactID" +
                    ",T.DateEffective,T.DateCreated,T.Comments,T.Amount,T.Tax1,T.Tax1Perc,T.TaxTypeID," + debtorSQL("T") +
                    ",G.GLAccount,G.GLAccountDescription" +
                    ",(SELECT TOP 1 X.InvoiceID FROM SxInvoiceTransaction X WHERE X.TransactionID=T.TransactionID AND X.IsCancelled=" + DatabaseHandler.SQLBoolean(false) + " ORDER BY X.InvoiceID)" +
                    "," + customerSQL("T") + "," + accountSQL("G.GLAccount") + "," + linkSQL("TransactionID", "T.TransactionID") +
                    " FROM SdTransactions T" +
                    " LEFT OUTER JOIN SdlGLCodes G ON T.ExpenseTypeID=G.ExpenseTypeID" +
                    " WHERE T.Pastel_ExportID>=@StartID AND T.Pastel_ExportID<=@ExportID AND T.Cancel_TransactionID IS NULL" +
                    " AND T.ExpenseTypeID IN (" + ((int)ExpenseTypeEnum.Forex).ToString() + "," + ((int)ExpenseTypeEnum.BankCharges).ToString() +
                    "," + ((int)ExpenseTypeEnum.ExchangeLoss).ToString() + "," + ((int)ExpenseTypeEnum.ExchangeGain).ToString() + "," + ((int)ExpenseTypeEnum.InvRounding).ToString() + ")" +
                    (pAccountID > 0 ? " AND T.AccountID=@AccountID" : "") + exludeUploaded("TransactionID", "T.TransactionID") +
                    " ORDER BY T.TransactionID";
                pObjList = loadRows(_sql, new string[] { "TransactionID", "ExpenseTypeID", "ResID", "AccID", "ContactID",
                    "DateEffective", "Date", "Comments", "Total", "Tax", "TaxPercentageNonDivided", "TaxTypeID", "Debtor",
                    "GLCode", "GLDesc", "InvoiceID", "CustomerId", "SelectionId", "ID" }, pStartExportID, pExportID, pAccountID);
                foreach (JObject _o in pObjList)
                {
                    setCustomer(_o);
                    _o["Reference"] = trimName(_o["TransactionID"] + " / " + _o["Comments"]);
                    _o["Exclusive"] = Convert.ToDecimal(_o["Total"]) - Convert.ToDecimal(_o["Tax"]);
                    _o["TaxPercentage"] = Convert.ToDouble(_o["TaxPercentageNonDivided"]) / 100.0;
                    _o["TaxTypeId"] = getTaxTypeID(_o["TaxTypeID"] != null ? Convert.ToInt32(_o["TaxTypeID"]) : -1, Convert.ToDouble(_o["TaxPercentageNonDivided"]));
                }
                if (pDoPost && SdlCache.ActiveVenue.AccountingSystem != (int)SdlCache.AcctSystem.Sage)
                {
                    return postObjects("CustomerAdjustment/Save", pObjList, pExportID, "TransactionID", "TransactionID", out pMessage);
                }
            }
            catch (Exception x)
            {
                pMessage = x.Message;
                Utils.WriteLog(x, Utils.LogType.Error);
                return false;
            }
            return true;
        }

        /// <summary>
        /// The credit notes whose credit-note transactions fall in exports pStartExportID to
        /// pExportID, one document each with the credited items as lines (merged per GL account and
        /// tax rate unless detailed). pLineRows gets the rows behind them, one per credited item.
        /// With pDoPost they are sent to the accounting system too, except those already sent.
        /// </summary>
        public static bool CreditNotes(bool pDoPost, ref List<JObject> pObjList, ref List<JObject> pLineRows, bool pIsDetailedReport, int pStartExportID, int pExportID, out string pMessage, int pAccountID = -1)
        {
            mIsPost = pDoPost;
            pMessage = "";
            pObjList = new List<JObject>();
            try
            {
                string _notRefund = "(SELECT SdlExpenseTypes.ExpenseTypeID FROM SdlExpenseTypes WHERE SdlExpenseTypes.ShowRefund=" + DatabaseHandler.SQLBoolean(false) + ")";
                string _sql = "SELECT C.CreditNote_InvoiceID,C.TransactionID,I.IssueDate,C.ReservationID,C.AccountID,C.ContactID,C.Comments," + debtorSQL("C") +
                    "," + customerSQL("C") + "," + linkSQL("InvoiceID", "C.CreditNote_InvoiceID") +
                    ",T.DateEffective,T.DateCreated,T.Amount,T.Tax1,T.Tax1Perc,T.TaxTypeID,T.Tax1_TaxID,T.ExpenseTypeID,T.LevyID,T.ProductID" +
                    ",G.GLAccount,G.GLAccountDescription," + accountSQL("G.GLAccount") + ",T.TransactionID" +
                    " FROM SdTransactions C" +
                    " INNER JOIN SdInvoices I ON I.InvoiceID=C.CreditNote_InvoiceID" +
                    " INNER JOIN SxInvoiceTransaction X ON X.InvoiceID=I.InvoiceID AND X.IsCancelled=" + DatabaseHandler.SQLBoolean(false) +
                    " INNER JOIN SdTransactions T ON T.TransactionID=X.TransactionID AND T.TransactionID<>C.TransactionID AND T.Cancel_TransactionID IS NULL" +
                    " LEFT OUTER JOIN SdlGLCodes G ON T.ProductID=G.ProductID OR T.LevyID=G.LevyID OR T.ExpenseTypeID=G.ExpenseTypeID" +
                    " WHERE C.Pastel_ExportID>=@StartID AND C.Pastel_ExportID<=@ExportID AND C.Cancel_TransactionID IS NULL" +
                    " AND (T.ProductID IS NOT NULL OR T.LevyID IS NOT NULL OR (T.ExpenseTypeID IN " + _notRefund +
                    " AND T.ExpenseTypeID NOT IN (" + ((int)ExpenseTypeEnum.Forex).ToString() + "," + ((int)ExpenseTypeEnum.BankCharges).ToString() +
                    "," + ((int)ExpenseTypeEnum.ExchangeLoss).ToString() + "," + ((int)ExpenseTypeEnum.ExchangeGain).ToString() + "," + ((int)ExpenseTypeEnum.InvRounding).ToString() + ")))" +
                    (pAccountID > 0 ? " AND C.AccountID=@AccountID" : "") + exludeUploaded("InvoiceID", "C.CreditNote_InvoiceID") +
                    " ORDER BY C.CreditNote_InvoiceID,T.TransactionID";
                string[] _header = { "InvoiceID", "TransactionID", "DueDate", "ResID", "AccID", "ContactID", "Comments", "Debtor", "CustomerId", "ID" };
                string[] _line = { "Effective", "Created", "Total", "Tax", "TaxPercentageNonDivided", "TaxTypeID", "TaxID", "ExpenseTypeID", "LevyID", "ProductID",
                    "Code", "Description", "SelectionId", "LineTransactionID" };
                pLineRows = loadRows(_sql, _header.Concat(_line).ToArray(), pStartExportID, pExportID, pAccountID);
                foreach (IGrouping<int, JObject> _note in pLineRows.GroupBy(r => Convert.ToInt32(r["InvoiceID"])))
                {
                    JObject _doc = new JObject();
                    foreach (string _key in _header.Where(k => _note.First()[k] != null))
                    {
                        _doc[_key] = _note.First()[_key];
                    }
                    setCustomer(_doc);
                    _doc["Date"] = _doc["DueDate"];
                    _doc["Reference"] = trimName(_doc["InvoiceID"] + " / " + _doc["Comments"]);
                    _doc["Inclusive"] = true;
                    JArray _lines = new JArray();
                    foreach (JObject _row in _note)
                    {
                        JObject _l = _lines.OfType<JObject>().FirstOrDefault(l => !pIsDetailedReport && (string)l["Code"] == (string)_row["Code"] &&
                            Convert.ToDouble(l["TaxPercentageNonDivided"]) == Convert.ToDouble(_row["TaxPercentageNonDivided"]));
                        if (_l != null)
                        {
                            _l["Total"] = Convert.ToDecimal(_l["Total"]) + Convert.ToDecimal(_row["Total"]);
                            _l["Tax"] = Convert.ToDecimal(_l["Tax"]) + Convert.ToDecimal(_row["Tax"]);
                        }
                        else
                        {
                            _l = new JObject();
                            foreach (string _key in _line.Where(k => _row[k] != null))
                            {
                                _l[_key] = _row[_key];
                            }
                            _l["Date"] = _l["Effective"];
                            _l["LineType"] = 1;
                            _l["Quantity"] = 1;
                            _l["IsCharge"] = true;
                            _l["TaxPercentage"] = Convert.ToDouble(_l["TaxPercentageNonDivided"]) / 100.0;
                            _l["TaxTypeId"] = getTaxTypeID(_l["TaxTypeID"] != null ? Convert.ToInt32(_l["TaxTypeID"]) : -1, Convert.ToDouble(_l["TaxPercentageNonDivided"]));
                            if (string.IsNullOrEmpty((string)_l["Code"]))
                            {
                                _l["Code"] = "Undefined";
                            }
                            if (string.IsNullOrEmpty((string)_l["Description"]))
                            {
                                _l["Description"] = "Undefined";
                            }
                            _lines.Add(_l);
                        }
                        _l["UnitPriceInclusive"] = _l["Total"];
                        _l["Exclusive"] = Convert.ToDecimal(_l["Total"]) - Convert.ToDecimal(_l["Tax"]);
                        _l["UnitPriceExclusive"] = _l["Exclusive"];
                    }
                    _doc["Lines"] = _lines;
                    pObjList.Add(_doc);
                }
                if (pDoPost && SdlCache.ActiveVenue.AccountingSystem != (int)SdlCache.AcctSystem.Sage)
                {
                    return postObjects("CustomerReturn/Save", pObjList, pExportID, "InvoiceID", "InvoiceID", out pMessage);
                }
            }
            catch (Exception x)
            {
                pMessage = x.Message;
                Utils.WriteLog(x, Utils.LogType.Error);
                return false;
            }
            return true;
        }

        /// <summary>
        /// The supplier invoices (goods received) of exports pStartExportID to pExportID (of one
        /// supplier when pSupplierID is above 0) with their lines, none when the venue keeps
        /// supplier GRVs out of the export. With pDoPost they are sent to the accounting system
        /// too, except those already sent.
        /// </summary>
        public static bool SupplierInvoices(bool pDoPost, ref List<JObject> pObjList, int pStartExportID, int pExportID, out string pMessage, int pSupplierID = -1)
        {
            mIsPost = pDoPost;
            pMessage = "";
            pObjList = new List<JObject>();
            if (SdlCache.ActiveVenue.PastelExludeSuppliersGRVs)
            {
                return true;
            }
            try
            {
                string _sql = "SELECT R.GoodsReceivedID,R.OrderNumber,R.InvoiceNumber,R.DateReceived,R.Discount,R.DeliveryFee,S.Name,R.SupplierID" +
                    "," + linkSQL("SupplierID", "R.SupplierID") + "," + linkSQL("GoodsReceivedID", "R.GoodsReceivedID") +
                    " FROM SdGoodsReceived R LEFT OUTER JOIN SdSuppliers S ON S.SupplierID=R.SupplierID" +
                    " WHERE R.Pastel_ExportID>=@StartID AND R.Pastel_ExportID<=@ExportID" +
                    (pSupplierID > 0 ? " AND R.SupplierID=@AccountID" : "") + exludeUploaded("GoodsReceivedID", "R.GoodsReceivedID") +
                    " ORDER BY R.GoodsReceivedID";
                pObjList = loadRows(_sql, new string[] { "GoodsReceivedID", "OrderNumber", "InvoiceNumber", "Date", "Discount", "DeliveryFee", "SupplierName",
                    "SupplierID", "SupplierId", "ID" }, pStartExportID, pExportID, pSupplierID);
                List<Structs.DetailsStruct> _details = GoodsReceivedDetails.LoadGoodsReceivedDetails(pObjList.Select(o => (string)o["OrderNumber"]).ToList());
                foreach (JObject _o in pObjList)
                {
                    _o["Reference"] = trimName((string)_o["OrderNumber"]);
                    _o["Inclusive"] = false;
                    JArray _lines = new JArray();
                    foreach (Structs.DetailsStruct _d in _details.Where(d => d.OrderNumber == (string)_o["OrderNumber"]))
                    {
                        // The same net and inclusive values as the day-end GRV balances.
                        decimal _units = _d.UnitsReceived - _d.UnitsReturned;
                        decimal _exclusive = Math.Round(_d.UnitPrice * _units + _d.Discount, 2);
                        decimal _total = Math.Round(_exclusive * (decimal)((100 + _d.TaxPercentage) / 100), 2);
                        _lines.Add(new JObject
                        {
                            ["LineType"] = 1,
                            ["ProductID"] = _d.ProductID,
                            ["Description"] = (string)_o["OrderNumber"],
                            ["Quantity"] = _units,
                            ["SelectionId"] = SdlCache.ActiveVenue.PastelSupplierItemID,
                            ["SelectionGuid"] = SdlCache.ActiveVenue.PastelSupplierItemGuid,
                            ["UnitPriceExclusive"] = _d.UnitPrice,
                            ["UnitPriceInclusive"] = _units != 0 ? Math.Round(_total / _units, 2) : _total,
                            ["Exclusive"] = _exclusive,
                            ["Total"] = _total,
                            ["Tax"] = _total - _exclusive,
                            ["TaxPercentageNonDivided"] = _d.TaxPercentage,
                            ["TaxPercentage"] = _d.TaxPercentage / 100.0,
                            ["TaxTypeId"] = getTaxTypeID(SdlCache.ActiveVenue.PastelSupplierTaxID, _d.TaxPercentage)
                        });
                    }
                    _o["Lines"] = _lines;
                }
                if (pDoPost && SdlCache.ActiveVenue.AccountingSystem != (int)SdlCache.AcctSystem.Sage)
                {
                    return postObjects("SupplierInvoice/Save", pObjList, pExportID, "GoodsReceivedID", "GoodsReceivedID", out pMessage);
                }
            }
            catch (Exception x)
            {
                pMessage = x.Message;
                Utils.WriteLog(x, Utils.LogType.Error);
                return false;
            }
            return true;
        }

        /// <summary>
        /// The suppliers of the goods received in closings pStartExportID to pExportID of the kind
        /// pAccountingType (day ends, month ends or accounting exports). With pDoPost they are sent
        /// to the accounting system too, except those already sent.
        /// </summary>
        public static bool Suppliers(bool pDoPost, ref List<JObject> pObjList, int pStartExportID, int pExportID, out string pMessage, Enums.ReportAccountingType pAccountingType)
        {
            mIsPost = pDoPost;
            pMessage = "";
            pObjList = new List<JObject>();
            if (SdlCache.ActiveVenue.PastelExludeSuppliersGRVs)
            {
                return true;
            }
            try
            {
                string _field = pAccountingType == Enums.ReportAccountingType.DayEnd ? "SalesReconID" : (pAccountingType == Enums.ReportAccountingType.MonthEnd ? "MonthEndID" : "Pastel_ExportID");
                string _sql = "SELECT S.SupplierID,S.Name," + linkSQL("SupplierID", "S.SupplierID") +
                    " FROM SdSuppliers S WHERE S.SupplierID IN (SELECT R.SupplierID FROM SdGoodsReceived R WHERE R." + _field + ">=@StartID AND R." + _field + "<=@ExportID)" +
                    exludeUploaded("SupplierID", "S.SupplierID") + " ORDER BY S.Name";
                pObjList = loadRows(_sql, new string[] { "SupplierID", "Name", "ID" }, pStartExportID, pExportID);
                foreach (JObject _o in pObjList)
                {
                    _o["Name"] = trimName((string)_o["Name"]);
                }
                if (pDoPost && SdlCache.ActiveVenue.AccountingSystem != (int)SdlCache.AcctSystem.Sage)
                {
                    return postObjects("Supplier/Save", pObjList, pExportID, "SupplierID", "SupplierID", out pMessage);
                }
            }
            catch (Exception x)
            {
                pMessage = x.Message;
                Utils.WriteLog(x, Utils.LogType.Error);
                return false;
            }
            return true;
        }

        /// <summary>
        /// The venue's taxes with the tax types they are mapped to in the accounting system.
        /// </summary>
        public static void Taxes(ref JArray pTaxes)
        {
            pTaxes = new JArray();
            try
            {
                foreach (JObject _o in loadRows("SELECT TaxID,Pastel_InternalID,InternalCode,InternalGuid FROM SdlPastelMappings WHERE TaxID IS NOT NULL ORDER BY TaxID",
                    new string[] { "TaxID", "ID", "Code", "Guid" }, -1, -1))
                {
                    pTaxes.Add(_o);
                }
            }
            catch (Exception x)
            {
                Utils.WriteLog(x, Utils.LogType.Error);
            }
        }

        /// <summary>
        /// The debtor accounts with invoices or transactions in exports pStartExportID to pExportID,
        /// as customers of the accounting system. With pDoPost they are sent to it too, except
        /// those already sent.
        /// </summary>
        public static bool Debtors(bool pDoPost, ref List<JObject> pObjList, int pStartExportID, int pExportID, out string pMessage)
        {
            mIsPost = pDoPost;
            pMessage = "";
            try
            {
                string _syTable = SdlCache.GetSharedTableName("SdAccounts");
                string _sql = "SELECT A.AccountID,A.Name,A.AccountNumber," + linkSQL("AccountID", "A.AccountID") +
                    " FROM " + _syTable + " A WHERE (A.AccountID IN (SELECT I.AccountID FROM SdInvoices I WHERE I.Pastel_ExportID>=@StartID AND I.Pastel_ExportID<=@ExportID)" +
                    " OR A.AccountID IN (SELECT T.AccountID FROM SdTransactions T WHERE T.Pastel_ExportID>=@StartID AND T.Pastel_ExportID<=@ExportID))" +
                    exludeUploaded("AccountID", "A.AccountID") + " ORDER BY A.Name";
                pObjList = loadRows(_sql, new string[] { "AccID", "Name", "AccountNumber", "ID" }, pStartExportID, pExportID);
                foreach (JObject _o in pObjList)
                {
                    _o["Name"] = trimName((string)_o["Name"]);
                }
                if (pDoPost && SdlCache.ActiveVenue.AccountingSystem != (int)SdlCache.AcctSystem.Sage)
                {
                    return postObjects("Customer/Save", pObjList, pExportID, "AccountID", "AccID", out pMessage);
                }
            }
            catch (Exception x)
            {
                pMessage = x.Message;
                Utils.WriteLog(x, Utils.LogType.Error);
                return false;
            }
            return true;
        }

        #endregion

        #region Helpers

        /// <summary>
        /// Runs pSql, giving it @StartID, @ExportID and @AccountID where it uses them, and returns
        /// one object per row with column i under pKeys[i]. NULL columns are left out, so readers
        /// find them missing.
        /// </summary>
        private static List<JObject> loadRows(string pSql, string[] pKeys, int pStartExportID, int pExportID, int pAccountID = -1)
        {
            List<JObject> _rows = new List<JObject>();
            using (IDatabase _db = DatabaseHandler.GetDatabaseHandler())
            {
                _db.CreateCommand(pSql);
                _db.SetCommandTimeout(0);
                if (pSql.Contains("@StartID"))
                {
                    _db.AddParameter("@StartID", DbType.Int32, pStartExportID);
                }
                if (pSql.Contains("@ExportID"))
                {
                    _db.AddParameter("@ExportID", DbType.Int32, pExportID);
                }
                if (pSql.Contains("@AccountID"))
                {
                    _db.AddParameter("@AccountID", DbType.Int32, pAccountID);
                }
                using (DbDataReader _dr = _db.ExecuteReader())
                {
                    while (_dr.Read())
                    {
                        JObject _row = new JObject();
                        for (int i = 0; i < pKeys.Length; i++)
                        {
                            if (!_dr.IsDBNull(i))
                            {
                                _row[pKeys[i]] = new JValue(_dr.GetValue(i));
                            }
                        }
                        _rows.Add(_row);
                    }
                }
            }
            return _rows;
        }

        /// <summary>
        /// SQL for the debtor's name of the row pAlias: its account's name, else its contact's
        /// full name.
        /// </summary>
        private static string debtorSQL(string pAlias)
        {
            string _syTable = SdlCache.GetSharedTableName("SdAccounts");
            string _shTable = SdlCache.GetSharedTableName("SdContacts");
            return "ISNULL((SELECT Name FROM " + _syTable + " WHERE " + _syTable + ".AccountID = " + pAlias + ".AccountID)" +
                ",(SELECT ISNULL(FirstName, '') + ' ' + ISNULL(LastName, '') FROM " + _shTable + " WHERE " + _shTable + ".ContactID = " + pAlias + ".ContactID))";
        }

        /// <summary>
        /// SQL for the accounting system's customer of the row pAlias, as TaxInvoices finds it: the
        /// one mapped to its account, else the one mapped to its reservation's contact.
        /// </summary>
        private static string customerSQL(string pAlias)
        {
            return "isnull((SELECT TOP 1 SdlPastelMappings.Pastel_InternalID FROM SdlPastelMappings WHERE SdlPastelMappings.Pastel_InternalID IS NOT NULL AND SdlPastelMappings.AccountID = " + pAlias + ".AccountID)" +
                ", (SELECT TOP 1 SdlPastelMappings.Pastel_InternalID FROM SdlPastelMappings WHERE SdlPastelMappings.ReservationID = " + pAlias + ".ReservationID and SdlPastelMappings.contactid = " + pAlias + ".contactid))";
        }

        /// <summary>
        /// SQL for the accounting system's id already stored for the record whose pFieldName
        /// mapping column equals pDBField (NULL while there is none).
        /// </summary>
        private static string linkSQL(string pFieldName, string pDBField)
        {
            return "(SELECT TOP 1 SdlPastelMappings.Pastel_InternalID FROM SdlPastelMappings WHERE SdlPastelMappings." + pFieldName + "=" + pDBField + ")";
        }

        /// <summary>
        /// SQL for the accounting system's account mapped to the GL account pGLField.
        /// </summary>
        private static string accountSQL(string pGLField)
        {
            return "(SELECT TOP 1 SdlPastelMappings.Pastel_InternalID FROM SdlPastelMappings WHERE SdlPastelMappings.GLAccount=" + pGLField + " AND SdlPastelMappings.CloseID IS NULL)";
        }

        /// <summary>
        /// Sets the customer of pDoc as TaxInvoices does: under PostSummary a guest's document goes
        /// to the guest control customer, one with no mapped customer to the cash-sale customer,
        /// and one with no debtor is named "Cash Sales". ID is 0 while nothing is linked yet.
        /// </summary>
        private static void setCustomer(JObject pDoc)
        {
            if (SdlCache.ActiveVenue.PostSummary && Convert.ToInt32(pDoc["ContactID"]) > 0)
            {
                pDoc["CustomerId"] = SdlCache.ActiveVenue.PastelGuestControlID;
            }
            if (Convert.ToInt32(pDoc["CustomerId"]) <= 0)
            {
                pDoc["CustomerId"] = SdlCache.ActiveVenue.PastelCashSaleID;
            }
            if (string.IsNullOrWhiteSpace((string)pDoc["Debtor"]))
            {
                pDoc["Debtor"] = "Cash Sales";
            }
            if (pDoc["ID"] == null)
            {
                pDoc["ID"] = 0;
            }
        }

        /// <summary>
        /// Sends each document of pObjList that has lines, or is not made of lines, to pMethod, and
        /// links the id in the reply to the record whose pKeyFieldName mapping column holds the
        /// document's pKeyName value. The first failure stops the run with the reply in pMessage;
        /// documents already sent keep their links.
        /// </summary>
        private static bool postObjects(string pMethod, List<JObject> pObjList, int pExportID, string pKeyFieldName, string pKeyName, out string pMessage)
        {
            pMessage = "";
            foreach (JObject _doc in pObjList)
            {
                JArray _lines = _doc["Lines"] as JArray;
                if (_lines != null && _lines.Count == 0)
                {
                    continue;
                }
                string _response = "";
                if (!getWebResponse(pMethod, fixSageQTYBug(_doc), ref _response, pExportID))
                {
                    pMessage = _response;
                    return false;
                }
                AddLinkStruct _link = initStruct();
                _link.UpdateFieldName = "Pastel_InternalID";
                _link.Pastel_InternalID = (int)JObject.Parse(_response)["ID"];
                _link.KeyFieldName = pKeyFieldName;
                _link.KeyID = Convert.ToInt32(_doc[pKeyName]);
                if (!addLink(_link))
                {
                    pMessage = "Could not map object";
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// SQL condition: the export ID of the table pAlias lies from pStartExportID to pExportID.
        /// </summary>
        private static string getIDString(string pAlias, int pStartExportID, int pExportID)
        {
            return pAlias + ".Pastel_ExportID>=" + pStartExportID.ToString() + " AND " + pAlias + ".Pastel_ExportID<=" + pExportID.ToString();
        }

        /// <summary>
        /// While posting, an SQL condition that leaves out the records already sent: those whose
        /// pFieldName mapping column, pDBField in the query, has a link in SdlPastelMappings. Empty
        /// otherwise. Both names are fixed in code.
        /// </summary>
        private static string exludeUploaded(string pFieldName, string pDBField)
        {
            if (!mIsPost)
            {
                return "";
            }
            return " AND " + pDBField + " NOT IN (SELECT SdlPastelMappings." + pFieldName + " FROM SdlPastelMappings WHERE SdlPastelMappings." + pFieldName + " IS NOT NULL AND SdlPastelMappings.Pastel_InternalID > 0)";
        }

        /// <summary>
        /// pName without surrounding spaces, cut to the longest the accounting system takes.
        /// </summary>
        private static string trimName(string pName)
        {
            string _name = (pName ?? "").Trim();
            return _name.Length > mMaxNameLength ? _name.Substring(0, mMaxNameLength) : _name;
        }

        /// <summary>
        /// The accounting system's tax type of a line: the venue's zero-rated type at 0%, else
        /// pTaxTypeID.
        /// </summary>
        private static int getTaxTypeID(int pTaxTypeID, double pTaxPerc)
        {
            return pTaxPerc == 0 ? SdlCache.ActiveVenue.PastelZeroTaxItemID : pTaxTypeID;
        }

        /// <summary>
        /// A copy of pDocument for the accounting system, which prices a line as its quantity
        /// times a unit price rounded to cents. A line whose total that would miss, or that has no
        /// quantity, is sent as one unit at its total.
        /// </summary>
        private static JObject fixSageQTYBug(JObject pDocument)
        {
            JObject _doc = (JObject)pDocument.DeepClone();
            JArray _lines = _doc["Lines"] as JArray;
            if (_lines == null)
            {
                return _doc;
            }
            foreach (JObject _line in _lines.OfType<JObject>())
            {
                decimal _qty = Convert.ToDecimal(_line["Quantity"]);
                decimal _total = Math.Round(Convert.ToDecimal(_line["Total"]), 2);
                if (_qty == 1 || (_qty != 0 && Math.Round(Convert.ToDecimal(_line["UnitPriceInclusive"]), 2) * _qty == _total))
                {
                    continue;
                }
                _line["Quantity"] = 1;
                _line["UnitPriceInclusive"] = _line["Total"];
                _line["UnitPriceExclusive"] = _line["Exclusive"];
            }
            return _doc;
        }

        /// <summary>
        /// Posts pData as JSON to pMethod (as "TaxInvoice/Save") of the accounting system's web API,
        /// found at the venue's WebService address, for company PastelCompanyID, signed in with the
        /// venue's Sage user. pResponse gets the reply, or what went wrong. With pNeedsID the reply
        /// must carry the saved record's ID. Failures are logged with pExportID.
        /// </summary>
        private static bool getWebResponse(string pMethod, JObject pData, ref string pResponse, int pExportID, bool pNeedsID = true)
        {
            SdlVenueInfo _venue = SdlCache.ActiveVenue;
            try
            {
                if (string.IsNullOrWhiteSpace(_venue.WebService))
                {
                    throw new InvalidOperationException("No web address is set for the accounting system");
                }
                HttpWebRequest _request = (HttpWebRequest)WebRequest.Create(_venue.WebService.Trim().TrimEnd('/') + "/" + pMethod + "?companyid=" + _venue.PastelCompanyID.ToString());
                _request.Method = "POST";
                _request.ContentType = "application/json";
                _request.Accept = "application/json";
                _request.Headers[HttpRequestHeader.Authorization] = "Basic " + Convert.ToBase64String(Encoding.UTF8.GetBytes(_venue.SageUserName + ":" + _venue.SagePassword));
                byte[] _body = Encoding.UTF8.GetBytes(pData.ToString(Formatting.None));
                using (Stream _stream = _request.GetRequestStream())
                {
                    _stream.Write(_body, 0, _body.Length);
                }
                using (WebResponse _reply = _request.GetResponse())
                using (StreamReader _reader = new StreamReader(_reply.GetResponseStream()))
                {
                    pResponse = _reader.ReadToEnd();
                }
                if (pNeedsID && JObject.Parse(pResponse)["ID"] == null)
                {
                    throw new InvalidDataException("The accounting system's reply has no ID: " + pResponse);
                }
                return true;
            }
            catch (WebException x) when (x.Response != null)
            {
                using (StreamReader _reader = new StreamReader(x.Response.GetResponseStream()))
                {
                    pResponse = _reader.ReadToEnd();
                }
                if (string.IsNullOrEmpty(pResponse))
                {
                    pResponse = x.Message;
                }
            }
            catch (Exception x)
            {
                pResponse = x.Message;
            }
            Utils.WriteLog("Accounting export " + pExportID.ToString() + ": " + pMethod + " failed: " + pResponse, Utils.LogType.Comms);
            return false;
        }

        /// <summary>
        /// Stores pLink in SdlPastelMappings: sets the row of its record, or adds one. False when
        /// that fails. UpdateFieldName and KeyFieldName are column names fixed in code.
        /// </summary>
        private static bool addLink(AddLinkStruct pLink)
        {
            string _key = string.IsNullOrEmpty(pLink.KeyFieldName) ? "InvoiceID" : pLink.KeyFieldName;
            int _keyID = string.IsNullOrEmpty(pLink.KeyFieldName) ? pLink.InvoiceID : pLink.KeyID;
            try
            {
                using (IDatabase _db = DatabaseHandler.GetDatabaseHandler())
                {
                    _db.CreateCommand("UPDATE SdlPastelMappings SET " + pLink.UpdateFieldName + "=@Value WHERE " + _key + "=@KeyID");
                    _db.AddParameter("@Value", DbType.Int32, pLink.Pastel_InternalID);
                    _db.AddParameter("@KeyID", DbType.Int32, _keyID);
                    if (_db.ExecuteNonQuery() == 0)
                    {
                        _db.CreateCommand("INSERT INTO SdlPastelMappings (" + _key + "," + pLink.UpdateFieldName + ") VALUES (@KeyID,@Value)");
                        _db.AddParameter("@Value", DbType.Int32, pLink.Pastel_InternalID);
                        _db.AddParameter("@KeyID", DbType.Int32, _keyID);
                        _db.ExecuteNonQuery();
                    }
                }
                return true;
            }
            catch (Exception x)
            {
                Utils.WriteLog(x, Utils.LogType.Error);
                return false;
            }
        }

        /// <summary>
        /// A link with no record, id or column set yet.
        /// </summary>
        private static AddLinkStruct initStruct()
        {
            AddLinkStruct _link = new AddLinkStruct();
            _link.InvoiceID = -1;
            _link.Pastel_InternalID = -1;
            _link.KeyID = -1;
            _link.UpdateFieldName = "";
            _link.KeyFieldName = "";
            return _link;
        }

        #endregion

        /// <summary>
        /// The open mappings (not yet closed) of the products, levies and expense types take the
        /// ledger accounts their GL codes now name. pError says why not when it fails.
        /// </summary>
        public static bool UpdateMapping(int pActiveUserID, ref string pError)
        {
            try
            {
                foreach (string lKey in new[] { "ProductID", "LevyID", "ExpenseTypeID" })
                {
                    SdlCache.Execute("UPDATE SdlPastelMappings SET GLAccount=(SELECT MAX(G.GLAccount) FROM SdlGLCodes G WHERE G." + lKey + "=SdlPastelMappings." + lKey + ")" +
                        " WHERE CloseID IS NULL AND " + lKey + " IS NOT NULL AND EXISTS (SELECT 1 FROM SdlGLCodes G WHERE G." + lKey + "=SdlPastelMappings." + lKey + ")");
                }
                return true;
            }
            catch (Exception ex)
            {
                pError = ex.Message;
                return false;
            }
        }

        /// <summary>
        /// The date of the last accounting close; SQL's least date when none was closed.
        /// </summary>
        public static DateTime GetLastClosedAccountingDate()
        {
            object lDate = SdlCache.Scalar("SELECT MAX(DateClosed) FROM GarletorAccountingExports");
            return lDate == null ? System.Data.SqlTypes.SqlDateTime.MinValue.Value : Convert.ToDateTime(lDate);
        }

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
