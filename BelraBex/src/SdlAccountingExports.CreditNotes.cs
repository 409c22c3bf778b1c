/*
 * Turns credit-note transactions into grouped, GL-coded JSON credit-note documents for the
 * accounting export, and looks up mapped accounting IDs for invoices and exports. CreditNotesNew
 * loads the credit-note transactions behind the export's line items and removes duplicates. It
 * then sums them per tax rate and GL account, using mapsToGLAccount to match each transaction to
 * its mapping. It builds one credit-note JSON object and either posts it through getWebResponse or
 * leaves it in pObjList for the caller, depending on the venue's accounting system.
 * TaxInvoiceNumber and getSageID read single values from SdlPastelMappings and fall back to an
 * empty string or 0 when nothing is found or an error occurs.
 */
using BaseClasses;
using Newtonsoft.Json.Linq;
using System;
using Newtonsoft.Json;
using System.Resources;
using System.Windows.Forms;
using System.Collections.Generic;
using System.Linq;
using System.Data.Common;
using DatabaseHandlers.DatabaseInterface;

namespace BelraBex
{
    public partial class SdlAccountingExports
    {
        /// <summary>
        /// Returns the accounting-side identifier stored for an invoice, as a string, or an empty
        /// string when there is none. Errors are logged rather than thrown, so callers only ever
        /// see a string.
        /// </summary>
        public static string TaxInvoiceNumber(int pInvoiceID, int pAccountingSystem)
        {
            string _return = string.Empty;

            try
            {
                string _sql = "";
                // System 1 reads the integer Pastel_InternalID matched on InvoiceID; system 2
                // reads the InternalGuid matched on Post_InvoiceID. Any other system value returns
                // immediately without touching the database.
                switch (pAccountingSystem)
                {
                    case 1:
                        _sql = "SELECT TOP 1 SdlPastelMappings.Pastel_InternalID FROM SdlPastelMappings WITH (NOLOCK) WHERE SdlPastelMappings.InvoiceID = " + pInvoiceID.ToString();
                        break;
                    case 2:
                        _sql = "SELECT TOP 1 SdlPastelMappings.InternalGuid FROM SdlPastelMappings WITH (NOLOCK) WHERE SdlPastelMappings.Post_InvoiceID = " + pInvoiceID.ToString();
                        break;
                    default:
                        return string.Empty;
                }
                using (IDatabase _db = DatabaseHandlers.DatabaseHandler.GetDatabaseHandler(""))
                {
                    _db.CreateCommand(_sql);
                    using (DbDataReader reader = _db.ExecuteReader())
                    {
                        // Only the first row is read because of TOP 1. When there is no row,
                        // _return keeps its empty-string default.
                        if (reader.Read())
                        {
                            switch (pAccountingSystem)
                            {
                                case 1:
                                    // An id of zero or less is treated as no mapping and yields an
                                    // empty string rather than "0".
                                    int _id = _db.SQLGetId(reader, 0);
                                    _return = _id > 0 ? _id.ToString() : string.Empty;
                                    break;
                                case 2:
                                    Guid _guid = _db.SQLGetGuid(reader, 0);
                                    // A null or empty Guid also yields an empty string, so both
                                    // systems report "not mapped" the same way.
                                    _return = !SdlCache.GuidIsNullOrEmpty(_guid) ? _guid.ToString() : string.Empty;
                                    break;
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // The exception is logged and swallowed, so a failed query returns whatever
                // _return held, normally an empty string.
                SBase.Utils.WriteLog(ex, SBase.Utils.LogType.Fatal);
            }

            return _return;
        }

        /// <summary>
        /// Builds one credit-note JSON object from the export's credit-note transactions. For
        /// systems other than 2 it also posts that object. Returns false with pMessage set only
        /// when posting fails or an exception occurs. An export with no credit-note lines or no
        /// matching transactions returns true with an empty pObjList.
        /// </summary>
        public static bool CreditNotesNew(Structs.AccountingPostData pData, List<PastelMapping> pMappings, ref List<JObject> pObjList, out string pMessage)
        {
            JObject _jsonCredNoteObject;
            JObject _jsonLineObject;
            pMessage = "";
            List<Structs.AccountingLineItem> _lineItems;
            List<Structs.AccountingLineItem> _workItems = new List<Structs.AccountingLineItem>();
            // The incoming list is always replaced, so callers get only this call's objects even
            // when they passed a populated list.
            pObjList = new List<JObject>();
            try
            {
                // ToList makes a local copy, so the zero-rate item added below does not change
                // pData.LineItems.
                _lineItems = pData.LineItems.Where(li => li.CredNoteTransIds != null && li.CredNoteTransIds.Count > 0).ToList();

                if (!SdlCache.ListIsNullOrEmpty(_lineItems))
                {
                    #region Fecth Credit Note Transactions
                    List<SdhTransaction> _trans = new List<SdhTransaction>();
                    List<SdhTransaction> _tempTrans;

                    for (int i = 0; i < _lineItems.Count; i++)
                    {
                        if (!SdlCache.ListIsNullOrEmpty(_lineItems[i].CredNoteTransIds))
                        {
                            // Joins the ids into a comma-separated SQL list, e.g. ids 12 and 15
                            // become "12 , 15".
                            string _ids = string.Empty;
                            for (int j = 0; j < _lineItems[i].CredNoteTransIds.Count; j++)
                            {
                                if (!string.IsNullOrEmpty(_ids))
                                {
                                    _ids += " , ";
                                }
                                _ids += _lineItems[i].CredNoteTransIds[j];
                            }

                            // Selects live transactions on the invoices referenced as
                            // CreditNote_InvoiceID by the given transactions. It excludes the
                            // given ids themselves and keeps only product and levy rows, plus
                            // expense-type rows whose type is not ShowRefund and not in the listed
                            // exclusions.
                            string _sql = " (NOLOCK) WHERE TransactionID IN (SELECT TransactionID FROM SxInvoiceTransaction (NOLOCK) WHERE InvoiceID IN (SELECT CreditNote_InvoiceID FROM SdTransactions (NOLOCK) WHERE TransactionID IN ( " + _ids + " ) AND Cancel_TransactionID IS NULL) AND IsCancelled = " + DatabaseHandlers.DatabaseHandler.SQLBoolean(false) + ") AND TransactionID NOT IN ( " + _ids + " ) AND Cancel_TransactionID IS NULL AND ((ProductID IS NOT NULL) OR (LevyID IS NOT NULL) OR ((ExpenseTypeID IS NOT NULL) AND SdTransactions.ExpenseTypeID IN (SELECT SdlExpenseTypes.ExpenseTypeID FROM SdlExpenseTypes WHERE SdlExpenseTypes.ShowRefund=" + DatabaseHandlers.DatabaseHandler.SQLBoolean(false) + ") AND SdTransactions.ExpenseTypeID<>24 AND SdTransactions.ExpenseTypeID<>17 AND SdTransactions.ExpenseTypeID<>18 AND SdTransactions.ExpenseTypeID<>19 AND SdTransactions.ExpenseTypeID<>6))";
                            SdhTransaction _transObj = new SdhTransaction(Enums.TransactionTypes.Income);
                            _tempTrans = _transObj.LoadTransactions(_sql);
                            if (!SdlCache.ListIsNullOrEmpty(_tempTrans))
                            {
                                for (int t = 0; t < _tempTrans.Count; t++)
                                {
                                    // Separate line items can point at the same credit note, so
                                    // transactions are kept only once by TransactionId.
                                    if (!_trans.Any(tr => tr.TransactionId == _tempTrans[t].TransactionId))
                                    {
                                        _trans.Add(_tempTrans[t]);
                                    }
                                }
                            }
                        }
                    }
                    #endregion

                    if (!SdlCache.ListIsNullOrEmpty(_trans))
                    {
                        //Adding the 0% for Non Taxable Items OR Not Show on Menu as they will be Taxable
                        if (!_lineItems.Any(tr => tr.TaxPerc == 0))
                        {
                            // Zero-rate transactions are grouped only when some line item has rate
                            // 0, so a zero-rate placeholder is added when none exists. It uses the
                            // venue's zero-tax item and TaxID -1.
                            _lineItems.Add(new Structs.AccountingLineItem
                            {
                                TaxPerc = 0,
                                TaxTypeID = SdlCache.ActiveVenue.PastelZeroTaxItemID,
                                TaxID = -1
                            });
                        }
                        // Tracks rates already handled, so two line items with the same TaxPerc
                        // produce their GL groups only once.
                        List<double> _doneTax = new List<double>();

                        for (int i = 0; i < _lineItems.Count; i++)
                        {
                            if (!_doneTax.Contains(_lineItems[i].TaxPerc))
                            {
                                _doneTax.Add(_lineItems[i].TaxPerc);
                                // Reset per tax rate, so one GL account can yield one work item
                                // per rate but never two at the same rate.
                                List<string> _doneGl = new List<string>();
                                for (int t = 0; t < _trans.Count; t++)
                                {
                                    List<PastelMapping> _tmp = null;

                                    // The rate comparison is exact double equality between the
                                    // transaction's Tax1Perc and the line item's TaxPerc.
                                    if (_trans[t].Tax1Perc == _lineItems[i].TaxPerc)
                                    {
                                        if (_trans[t].ProductID > 0)
                                        {
                                            // A product maps by ProductGuid, a levy by LevyGuid
                                            // and an expense type by ExpenseTypeID, in that
                                            // priority. mapsToGLAccount uses the same order. Only
                                            // the first mapping found is used.
                                            _tmp = pMappings.Where(m => m.InternalGuid == _trans[t].ProductGuid).ToList();
                                            // Transactions with no mapping are skipped and never
                                            // exported. Transactions whose GL account was already
                                            // summed at this rate are skipped to avoid double
                                            // counting.
                                            if (SdlCache.ListIsNullOrEmpty(_tmp) || _doneGl.Contains(_tmp[0].GLAccount))
                                            {
                                                continue;
                                            }
                                        }
                                        else if (_trans[t].LevyID > 0)
                                        {
                                            _tmp = pMappings.Where(m => m.InternalGuid == _trans[t].LevyGuid).ToList();
                                            if (SdlCache.ListIsNullOrEmpty(_tmp) || _doneGl.Contains(_tmp[0].GLAccount))
                                            {
                                                continue;
                                            }
                                        }
                                        else if (_trans[t].ExpenseTypeID > 0)
                                        {
                                            _tmp = pMappings.Where(m => m.ExpenseTypeID == _trans[t].ExpenseTypeID).ToList();
                                            if (SdlCache.ListIsNullOrEmpty(_tmp) || _doneGl.Contains(_tmp[0].GLAccount))
                                            {
                                                continue;
                                            }
                                        }
                                        else
                                        {
                                            // A transaction with none of the three ids has no
                                            // mapping route and is ignored.
                                            continue;
                                        }


                                        // The GL account is marked done before summing, so later
                                        // transactions mapping to it at this rate hit the continue
                                        // above.
                                        _doneGl.Add(_tmp[0].GLAccount);
                                        List<SdhTransaction> _tempList = null;
                                        if (_trans[t].ProductID > 0)
                                        {
                                            // All transactions at the same rate that map to the
                                            // same GL account are summed, including other
                                            // products, levies or expense types that were skipped
                                            // above.
                                            _tempList = _trans.Where(tr => tr.Tax1Perc == _lineItems[i].TaxPerc && mapsToGLAccount(tr, pMappings, _tmp[0].GLAccount)).ToList();
                                        }
                                        else if (_trans[t].LevyID > 0)
                                        {
                                            _tempList = _trans.Where(tr => tr.Tax1Perc == _lineItems[i].TaxPerc && mapsToGLAccount(tr, pMappings, _tmp[0].GLAccount)).ToList();
                                        }
                                        else if (_trans[t].ExpenseTypeID > 0)
                                        {
                                            _tempList = _trans.Where(tr => tr.Tax1Perc == _lineItems[i].TaxPerc && mapsToGLAccount(tr, pMappings, _tmp[0].GLAccount)).ToList();
                                        }
                                        // The list always contains at least the current
                                        // transaction, since it matched both the rate and the GL
                                        // account.
                                        if (!SdlCache.ListIsNullOrEmpty(_tempList))
                                        {
                                            Structs.AccountingLineItem _item;
                                            _item = new Structs.AccountingLineItem();
                                            _item.Amount = 0;
                                            _item.TaxAmount = 0;
                                            _item.TaxID = _lineItems[i].TaxID;
                                            _item.TaxTypeID = _lineItems[i].TaxTypeID;
                                            _item.GLCode = _tmp[0].GLAccount;
                                            _item.Pastel_InternalID = _tmp[0].Pastel_InternalID;
                                            _item.TaxPerc = _trans[t].Tax1Perc;
                                            _item.ExpenseTypeID = _tmp[0].ExpenseTypeID;

                                            // Example: at rate 0.15, a product row (amount 115,
                                            // tax 15) and a levy row (amount 23, tax 3) on the
                                            // same GL account give Amount 138, TaxAmount 18 and
                                            // AmountExl 120.
                                            for (int y = 0; y < _tempList.Count; y++)
                                            {
                                                _item.TaxAmount += _tempList[y].Tax1;
                                                _item.Amount += _tempList[y].Amount;
                                            }
                                            // Amounts are tax-inclusive, so the exclusive value is
                                            // derived by subtracting the summed tax.
                                            _item.AmountExl = _item.Amount - _item.TaxAmount;
                                            _workItems.Add(_item);
                                        }
                                    }
                                }
                            }
                        }
                    }
                    else
                    {
                        // No credit-note transactions were found, so nothing is built or posted
                        // and the call counts as a success.
                        return true;
                    }

                    // Header fields come from the export and the active venue's debtor settings.
                    // Every work item becomes one line of this single credit note.
                    JArray _linesArray = new JArray();
                    _jsonCredNoteObject = new JObject();
                    _jsonCredNoteObject["Date"] = new JValue(pData.ExportDate);
                    // The due date is the same as the export date.
                    _jsonCredNoteObject["DueDate"] = _jsonCredNoteObject["Date"];
                    _jsonCredNoteObject["Reference"] = trimName(pData.ExportID.ToString());
                    _jsonCredNoteObject["CustomerId"] = SdlCache.ActiveVenue.PastelGuestControlID;
                    _jsonCredNoteObject["Debtor"] = SdlCache.ActiveVenue.PastelDebtorControlAccount;
                    _jsonCredNoteObject["CustomerGuid"] = SdlCache.ActiveVenue.PastelDebtorControlGuid;
                    _jsonCredNoteObject["ID"] = 0;
                    _jsonCredNoteObject["Inclusive"] = new JValue(true);
                    _jsonCredNoteObject["Lines"] = new JArray();

                    for (int i = 0; i < _workItems.Count; ++i)
                    {
                        Structs.AccountingLineItem x = _workItems[i];
                        _jsonLineObject = new JObject();

                        _jsonLineObject["LineType"] = 1;
                        _jsonLineObject["Description"] = x.GLCode;
                        // An empty GL code would give an empty description, so "Undefined" is used
                        // instead.
                        if (string.IsNullOrEmpty(_jsonLineObject["Description"].ToString()))
                        {
                            _jsonLineObject["Description"] = "Undefined";
                        }
                        _jsonLineObject["Quantity"] = 1;
                        int _taxTypeID = x.TaxTypeID;
                        _jsonLineObject["SelectionId"] = x.Pastel_InternalID;
                        _jsonLineObject["SelectionGuid"] = x.InternalGuid;
                        _jsonLineObject["UnitPriceInclusive"] = x.Amount;
                        _jsonLineObject["Total"] = _jsonLineObject["UnitPriceInclusive"];
                        _jsonLineObject["UnitPriceExclusive"] = x.AmountExl;
                        _jsonLineObject["Exclusive"] = _jsonLineObject["UnitPriceExclusive"];
                        _jsonLineObject["Tax"] = x.TaxAmount;
                        // The stored rate is a fraction, so 0.15 becomes 15 here and TaxPercentage
                        // divides it back to 0.15.
                        _jsonLineObject["TaxPercentageNonDivided"] = Convert.ToDouble(x.TaxPerc) * 100;
                        _jsonLineObject["TaxPercentage"] = Convert.ToDouble(_jsonLineObject["TaxPercentageNonDivided"]) / 100;
                        // The tax type sent is worked out from the item's tax type and the
                        // whole-number percentage, e.g. 15. The TaxID field below keeps the item's
                        // own value.
                        _jsonLineObject["TaxTypeId"] = getTaxTypeID(_taxTypeID, Convert.ToDouble(_jsonLineObject["TaxPercentageNonDivided"]));
                        _jsonLineObject["TaxTypeCode"] = x.TaxTypeCode;
                        _jsonLineObject["Code"] = x.GLCode;
                        _jsonLineObject["ExpenseTypeID"] = x.ExpenseTypeID;
                        _jsonLineObject["IsCharge"] = new JValue(true);
                        _jsonLineObject["TaxID"] = _taxTypeID;

                        // When the resolved tax type is the venue's zero-tax item, the line is
                        // sent untaxed: exclusive equals inclusive, tax and percentages become 0
                        // and the code becomes "NONE". For example, an amount of 100 stays 100 on
                        // both sides.
                        if ((int)(_jsonLineObject["TaxTypeId"]) == SdlCache.ActiveVenue.PastelZeroTaxItemID)
                        {
                            _jsonLineObject["UnitPriceExclusive"] = _jsonLineObject["UnitPriceInclusive"];
                            _jsonLineObject["Exclusive"] = _jsonLineObject["UnitPriceExclusive"];
                            _jsonLineObject["Tax"] = 0m;
                            _jsonLineObject["TaxPercentageNonDivided"] = 0d;
                            _jsonLineObject["TaxPercentage"] = 0d;
                            _jsonLineObject["TaxTypeCode"] = "NONE";
                        }
                        // Code is checked separately from Description because the zero-tax branch
                        // above does not touch it.
                        if (string.IsNullOrEmpty(_jsonLineObject["Code"].ToString()))
                        {
                            _jsonLineObject["Code"] = "Undefined";
                        }

                        _linesArray.Add(_jsonLineObject);
                    }
                    _jsonCredNoteObject["Lines"] = _linesArray;
                    pObjList.Add(_jsonCredNoteObject);

                    // For accounting system 2 nothing is posted here, and the objects are only
                    // handed back through pObjList.
                    if (SdlCache.ActiveVenue.AccountingSystem != 2)
                    {
                        foreach (JObject _cred in pObjList)
                        {
                            if (((JArray)_cred["Lines"]).Count > 0)
                            {
                                string _response = "";
                                // Credit notes with no lines are not sent. The first failed post
                                // stops the loop and returns its response text as the message.
                                if (!getWebResponse("CustomerReturn/Save", fixSageQTYBug(_cred), ref _response, pData.ExportID, false))
                                {
                                    pMessage = _response;
                                    return false;
                                }
                            }
                        }
                    }
                }
            }
            catch (System.Exception ex)
            {
                // Any exception, including a failed database load, ends the call with the
                // exception message and a false result.
                pMessage = ex.Message;
                SBase.Utils.WriteLog(ex, SBase.Utils.LogType.Fatal);
                return false;
            }
            return true;
        }

        /// <summary>
        /// True when the transaction's first mapping, found by product, levy or expense type in
        /// that priority, has the given GL account. Returns false when the transaction has none of
        /// these ids or no mapping matches.
        /// </summary>
        private static bool mapsToGLAccount(SdhTransaction pTrans, List<PastelMapping> pMappings, string pGLAccount)
        {
            List<PastelMapping> _map = null;
            if (pTrans.ProductID > 0)
            {
                _map = pMappings.Where(m => m.InternalGuid == pTrans.ProductGuid).ToList();
            }
            else if (pTrans.LevyID > 0)
            {
                _map = pMappings.Where(m => m.InternalGuid == pTrans.LevyGuid).ToList();
            }
            else if (pTrans.ExpenseTypeID > 0)
            {
                _map = pMappings.Where(m => m.ExpenseTypeID == pTrans.ExpenseTypeID).ToList();
            }
            return !SdlCache.ListIsNullOrEmpty(_map) && _map[0].GLAccount == pGLAccount;
        }


        #region Pastel ID Functions
        /// <summary>
        /// Returns the Pastel_InternalID mapped to an export id in the named column. It returns 0
        /// when no row is found, when the stored id is negative or when the query fails, so the
        /// result is never negative.
        /// </summary>
        private static int getSageID(int pExportID, string pFieldName)
        {
            int _return = -1;
            try
            {
                using (IDatabase _db = DatabaseHandlers.DatabaseHandler.GetDatabaseHandler(""))
                {
                    // pFieldName is inserted directly as the column name, so it must name an
                    // existing SdlPastelMappings column.
                    string _sql = "SELECT TOP 1 SdlPastelMappings.Pastel_InternalID FROM SdlPastelMappings WHERE SdlPastelMappings." + pFieldName + " = " + pExportID.ToString();
                    _db.CreateCommand(_sql);
                    using (DbDataReader reader = _db.ExecuteReader())
                    {
                        if (reader.Read())
                        {
                            _return = _db.SQLGetId(reader, 0);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                SBase.Utils.WriteLog(ex, SBase.Utils.LogType.Fatal);
            }
            // The -1 start value marks "not found", so that case, like any negative id, is turned
            // into 0 here.
            if (_return >= 0)
            {
                return _return;
            }
            return 0;
        }
        #endregion
    }
}
