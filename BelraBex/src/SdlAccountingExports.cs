/*
 * Builds tax-invoice JSON objects for an external accounting service and, when asked, posts them
 * and stores the IDs that come back. When the start export ID is 1, it first emits one "Opening
 * Balance" line per invoice. That line totals the invoice's live transaction amounts up to the
 * closed accounting date. A second query then joins invoices to their transactions and GL codes,
 * and the rows, ordered by invoice, are folded into one object per invoice with one line per row.
 * Customer, item and tax identifiers come from SdlPastelMappings, and venue defaults on
 * SdlCache.ActiveVenue fill any gaps. Posting sends each object to "TaxInvoice/Save" and links the
 * returned ID back to its invoice through addLink, stopping at the first failure.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using DatabaseHandlers;
using DatabaseHandlers.DatabaseInterface;
using Newtonsoft.Json.Linq;
using SBase;
using BelraBex.Enums;
using ExpenseTypeEnum = BelraBex.SdlExpenseType.ExpenseTypeEnum;

namespace BelraBex
{
    public partial class SdlAccountingExports
    {
        /// <summary>
        /// Returns true when both queries and any posting succeed. pObjList is replaced by a new
        /// list, so whatever the caller passed in is dropped. pMessage is set only on posting
        /// failures. An exception is logged and gives false with pMessage empty, and pObjList then
        /// holds whatever invoices were built before the failure. pStartExportID and pExportID
        /// bound the range through getIDString. A pAccountID of 1 or more limits the export to one
        /// account; the default -1 takes all. pIsDetailedReport chooses one line per transaction
        /// with audit fields instead of grouped lines.
        /// </summary>
        public static bool TaxInvoices(bool pDoPost, ref List<JObject> pObjList, bool pIsDetailedReport, int pStartExportID, int pExportID, out string pMessage, int pAccountID = -1)
        {
            // The posting flag goes into the static mIsPost before any work, so it is shared
            // across calls, and it is also tested locally before posting at the end.
            mIsPost = pDoPost;
            pMessage = "";
            JObject _obj = new JObject();
            JObject _child = new JObject();
            pObjList = new List<JObject>();
            JArray _ja = new JArray();
            string _sql = "";
            List<InvDetail> _idList = new List<InvDetail>();
            // The resolved account and contact table names are spliced into both queries as text,
            // since table names cannot be passed as parameters.
            string _syTable = SdlCache.GetSharedTableName("SdAccounts");
            string _shTable = SdlCache.GetSharedTableName("SdContacts");

            try
            {
                using (IDatabase _db = DatabaseHandler.GetDatabaseHandler())
                {
                    // Opening balances are built only for a range starting at export 1, and only
                    // for invoices whose Pastel_ExportID equals 1. The line query below requires
                    // Pastel_ExportID>1, so each invoice lands in only one of the two passes.
                    if (pStartExportID == 1)
                    {
                        // Read by index below: 0 invoice ID, 2 issue date, 3 comments, 4
                        // customer's mapped ID (by account, else by reservation and contact), 5
                        // the invoice's own mapping, 7 account name or contact full name, 8
                        // contact, 9 account, 10 export ID, 11 account number, 12 balance, 13
                        // customer guid, 14 invoice guid. The balance sums non-cancelled links
                        // that are unallocated, or that were allocated on or before @Date to a
                        // transaction whose effective date (expense) or bank date (payment) is
                        // also on or before @Date.
                        _sql = "SELECT I.InvoiceID" +
                            ",I.DateCreated" +
                            ",I.IssueDate" +
                            ",I.Comments" +
                            ",isnull((SELECT TOP 1 SdlPastelMappings.Pastel_InternalID FROM SdlPastelMappings WHERE SdlPastelMappings.Pastel_InternalID IS NOT NULL AND SdlPastelMappings.AccountID = I.AccountID), (SELECT TOP 1 SdlPastelMappings.Pastel_InternalID FROM SdlPastelMappings WHERE SdlPastelMappings.ReservationID = I.ReservationID and SdlPastelMappings.contactid = I.contactid))" +
                            ",(SELECT TOP 1 SdlPastelMappings.Pastel_InternalID FROM SdlPastelMappings WHERE SdlPastelMappings.InvoiceID = I.InvoiceID)" +
                            ",I.ReservationID" +
                            ",ISNULL((SELECT Name FROM " + _syTable + " WHERE " + _syTable + ".AccountID = I.AccountID),(SELECT(ISNULL(FirstName, '') + ' ' + ISNULL(LastName, '')) FROM " + _shTable + " WHERE " + _shTable + ".ContactID = I.ContactID))" +
                            ",I.ContactID" +
                            ",I.AccountID" +
                            ",I.Pastel_ExportID" +
                            ",(SELECT AccountNumber FROM " + _syTable + " WHERE " + _syTable + ".AccountID=I.AccountID)" +
                            ",(SELECT SUM(SxInvoiceTransaction.Amount) FROM SxInvoiceTransaction " +
                                "WHERE SxInvoiceTransaction.IsCancelled=" + DatabaseHandler.SQLBoolean(false) +
                                " AND SxInvoiceTransaction.InvoiceID=I.InvoiceID" +
                                " AND (SxInvoiceTransaction.IsAllocated=" + DatabaseHandler.SQLBoolean(false) +
                                 " OR (SxInvoiceTransaction.IsAllocated=" + DatabaseHandler.SQLBoolean(true) +
                                      " and SxInvoiceTransaction.DateCreated<=@Date" +
                                      " AND SxInvoiceTransaction.TransactionID in (select TransactionID from SdTransactions where ((ExpenseTypeID is not null and DateEffective<=@Date) or (PaymentTypeID is not null and BankDate<=@Date)))))" +
                                    ")" +
                            ",isnull((SELECT TOP 1 SdlPastelMappings.InternalGuid FROM SdlPastelMappings WHERE SdlPastelMappings.InternalGuid IS NOT NULL AND SdlPastelMappings.AccountID = I.AccountID), (SELECT TOP 1 SdlPastelMappings.InternalGuid FROM SdlPastelMappings WHERE SdlPastelMappings.ReservationID = I.ReservationID and SdlPastelMappings.contactid = I.contactid))" +
                            ",(SELECT TOP 1 SdlPastelMappings.InternalGuid FROM SdlPastelMappings WHERE SdlPastelMappings.InvoiceID = I.InvoiceID)" +
                            " FROM SdInvoices" +
                            " I WHERE " + getIDString("I", pStartExportID, pExportID) + exludeUploaded("InvoiceID", "I.InvoiceID") + (pAccountID > 0 ? " AND I.AccountID=" + pAccountID.ToString() : "") + " AND I.Pastel_ExportID = " + pStartExportID.ToString();

                        _db.CreateCommand(_sql);
                        // A zero timeout is passed; in ADO.NET a CommandTimeout of 0 means the
                        // command waits without limit.
                        _db.SetCommandTimeout(0);
                        // @Date is the closed accounting date for the starting export, and only
                        // the opening-balance query uses it.
                        _db.AddParameter("@Date", DbType.DateTime, GetClosedAccountingDate(pStartExportID), ParameterDirection.Input);

                        using (DbDataReader _dr = _db.ExecuteReader())
                        {
                            while (_dr.Read())
                            {
                                int _id = _db.SQLGetId(_dr, 0);
                                _child = new JObject();
                                _child["InvoiceID"] = _id.ToString();
                                _child["DueDate"] = _db.SQLGetDateTime(_dr, 2);
                                // Both DueDate and Date take the issue date from column 2; the
                                // creation date in column 1 is never read.
                                _child["Date"] = _child["DueDate"];
                                // The reference is the invoice ID joined to its comments, for
                                // example "1042 / Late checkout", passed through trimName.
                                _child["Reference"] = trimName(_child["InvoiceID"] + " / " + _db.SQLGetString(_dr, 3));
                                int _cid = _db.SQLGetId(_dr, 4);
                                Guid _cg = _db.SQLGetGuid(_dr, 13);
                                string _debtor = _db.SQLGetString(_dr, 7);
                                // The customer is chosen in this order: the mapped customer ID
                                // first; the venue's guest control account instead when summary
                                // posting is on and the invoice has a contact; then the cash-sale
                                // account if the ID is still 0 or negative. The guid follows the
                                // same path but is checked on its own, so for example a mapped ID
                                // can be paired with the cash-sale guid when the guid mapping is
                                // empty.
                                if (SdlCache.ActiveVenue.PostSummary && _db.SQLGetId(_dr, 8) > 0)
                                {
                                    _cid = SdlCache.ActiveVenue.PastelGuestControlID;
                                    _cg = SdlCache.ActiveVenue.PastelDebtorControlGuid;
                                }
                                if (_cid <= 0)
                                {
                                    _cid = SdlCache.ActiveVenue.PastelCashSaleID;
                                }
                                if (SdlCache.GuidIsNullOrEmpty(_cg))
                                {
                                    _cg = SdlCache.ActiveVenue.PastelCashSaleGuid;
                                }
                                if (string.IsNullOrEmpty(_debtor))
                                {
                                    // Invoices with neither an account name nor a contact name are
                                    // labelled as cash sales.
                                    _debtor = "Cash Sales";
                                }
                                _child["CustomerId"] = _cid;
                                _child["CustomerGuid"] = _cg;
                                int _ex = _db.SQLGetId(_dr, 5);
                                // Any non-positive invoice mapping becomes 0.
                                _child["ID"] = (_ex > 0 ? _ex : 0);
                                _child["InternalGuid"] = _db.SQLGetGuid(_dr, 14);

                                _child["ResID"] = _db.SQLGetId(_dr, 6).ToString();
                                _child["Debtor"] = _debtor;
                                _child["AccID"] = _db.SQLGetId(_dr, 9).ToString();
                                _child["Pastel_ExportID"] = _db.SQLGetId(_dr, 10).ToString();
                                _child["AccountNumber"] = _db.SQLGetString(_dr, 11);
                                _child["Inclusive"] = true;
                                InvDetail _id1 = new InvDetail();
                                _id1.InvoiceID = (int)(_child["InvoiceID"]);
                                _id1.Pastel_ExportID = (int)(_child["Pastel_ExportID"]);
                                _idList.Add(_id1);

                                _child["Lines"] = new JArray();
                                _ja = new JArray();

                                // The opening balance is a single untaxed line. For example, a
                                // balance of 250.00 gives Total, UnitPriceInclusive,
                                // UnitPriceExclusive and Exclusive all equal to 250.00, with
                                // quantity 1, Tax 0 and tax code NONE, against the venue's
                                // PastelCreateItem selection.
                                _obj = new JObject();
                                _obj["LineType"] = 1;
                                _obj["Description"] = "Opening Balance";
                                _obj["Quantity"] = 1;
                                _obj["TaxTypeId"] = 0;
                                _obj["TaxTypeCode"] = "NONE";
                                _obj["SelectionId"] = SdlCache.ActiveVenue.PastelCreateItemID;
                                _obj["SelectionGuid"] = SdlCache.ActiveVenue.PastelCreateItemGuid;
                                _obj["Total"] = _db.SQLGetDecimal(_dr, 12);
                                _obj["UnitPriceInclusive"] = _obj["Total"];
                                _obj["UnitPriceExclusive"] = _obj["Total"];
                                _obj["Exclusive"] = _obj["UnitPriceExclusive"];
                                _obj["Tax"] = 0;
                                _obj["TaxPercentageNonDivided"] = 0;
                                _obj["TaxPercentage"] = 0;
                                _obj["IsCharge"] = true;
                                _obj["Code"] = "Undefined";
                                _obj["pIsAccom"] = false;
                                _obj["TaxID"] = -1;
                                _ja.Add(_obj);


                                _child["Lines"] = _ja;
                                pObjList.Add(_child);
                            }
                        }
                    }

                    // Columns 0 to 11 mirror the opening query's header columns. Then come 12, the
                    // GL description; 13, the quantity (summed unless detailed); 14, the tax type;
                    // and 15, the mapped item ID found through any expense type, product or levy
                    // sharing this GL account, restricted to open mappings (CloseID null). Prices
                    // follow at 16 to 20, and the split of the allocated amount at 21 to 23.
                    _sql = "SELECT I.InvoiceID" +
                    ",I.DateCreated" +
                    ",I.IssueDate" +
                    ",I.Comments" +
                    ",isnull((SELECT TOP 1 SdlPastelMappings.Pastel_InternalID FROM SdlPastelMappings WHERE SdlPastelMappings.Pastel_InternalID IS NOT NULL AND SdlPastelMappings.AccountID = I.AccountID), (SELECT TOP 1 SdlPastelMappings.Pastel_InternalID FROM SdlPastelMappings WHERE SdlPastelMappings.ReservationID = I.ReservationID and SdlPastelMappings.contactid = I.contactid))" +
                    ",(SELECT TOP 1 SdlPastelMappings.Pastel_InternalID FROM SdlPastelMappings WHERE SdlPastelMappings.InvoiceID = I.InvoiceID)" +
                    ",I.ReservationID" +
                    ",ISNULL((SELECT Name FROM " + _syTable + " WHERE " + _syTable + ".AccountID = I.AccountID),(SELECT(ISNULL(FirstName, '') + ' ' + ISNULL(LastName, '')) FROM " + _shTable + " WHERE " + _shTable + ".ContactID = I.ContactID))" +
                    ",I.ContactID" +
                    ",I.AccountID" +
                    ",I.Pastel_ExportID" +
                    ",(SELECT AccountNumber FROM " + _syTable + " WHERE " + _syTable + ".AccountID=I.AccountID)" +
                    ",G.GLAccountDescription," + (pIsDetailedReport ? "T.Quantity" : "SUM(T.Quantity)") + ",T.TaxTypeID" +
                    ",(SELECT TOP 1 SdlPastelMappings.Pastel_InternalID FROM SdlPastelMappings WHERE " +
                                    "((SdlPastelMappings.ExpenseTypeID IN (SELECT G2.ExpenseTypeID FROM SdlGLCodes G2 WITH (NOLOCK) WHERE G.GLAccount=G2.GLAccount))" +
                                    "OR (SdlPastelMappings.ProductID IN (SELECT G2.ProductID FROM SdlGLCodes G2 WITH (NOLOCK) WHERE G.GLAccount=G2.GLAccount))" +
                                    "OR (SdlPastelMappings.LevyID IN (SELECT G2.LevyID FROM SdlGLCodes G2 WITH (NOLOCK) WHERE G.GLAccount=G2.GLAccount))" +
                        ") AND SdlPastelMappings.CloseID IS NULL)";

                    // In summary posting without detail, unit prices are derived from totals. For
                    // example, amounts summing to 300 over a quantity of 3 give a unit price of
                    // 100, while NULLIF turns a zero quantity into NULL instead of a
                    // divide-by-zero error.
                    if ((!pIsDetailedReport) && (SdlCache.ActiveVenue.PostSummary))
                    {
                        _sql += ",(sum(T.Amount)/NULLIF(sum(T.Quantity),0))" +
                            ",sum(T.Amount)" +
                            ",((sum(T.Amount)-sum(Tax1))/NULLIF(sum(T.Quantity),0))" +
                                ",(sum(T.Amount)-sum(T.Tax1))" +
                                ",sum(T.Tax1)";
                    }
                    else
                    {
                        // Otherwise the unit price is T.UnitPrice and the total is UnitPrice times
                        // Quantity, summed per group unless detailed. The exclusive figures
                        // subtract Tax1.
                        _sql += ",T.UnitPrice" +
                            "," + (pIsDetailedReport ? "(T.UnitPrice*T.Quantity)" : "sum(T.UnitPrice*T.Quantity)") +
                            ",(T.UnitPrice-T.Tax1)" +
                            "," + (pIsDetailedReport ? "((T.UnitPrice*T.Quantity)-T.Tax1)" +
                                ",T.Tax1" : "(sum(T.UnitPrice*T.Quantity)-sum(T.Tax1))" +
                                ",sum(T.Tax1)"
                            );
                    }
                    // Columns 21 to 23 split the linked X.Amount, treated as tax-inclusive, by
                    // Tax1Perc using tax = amount × perc / (100 + perc). With 115 at 15%, tax is
                    // 15 and the exclusive part is 100. These columns price the allocated lines.
                    if (!pIsDetailedReport)
                    {
                        _sql += ",sum(X.Amount)" +
                        ",(sum(X.Amount)-(sum(X.Amount)*(cast(T.Tax1Perc as decimal(12,2))/(100+cast(T.Tax1Perc as decimal(12,2)))))) " +
                        ",(sum(X.Amount)*(cast(T.Tax1Perc as decimal(12,2))/(100+cast(T.Tax1Perc as decimal(12,2))))) ";
                    }
                    else
                    {
                        _sql += ",X.Amount,(X.Amount-(X.Amount*(cast(T.Tax1Perc as decimal(12,2))/(100+cast(T.Tax1Perc as decimal(12,2)))))) " +
                        ",(X.Amount*(cast(T.Tax1Perc as decimal(12,2))/(100+cast(T.Tax1Perc as decimal(12,2))))) ";
                    }
                    // Column 24 is the rate and 25 the GL account code. Column 26 is true when the
                    // GL account's first product belongs to a product type other than Accom, and
                    // false when there is no product. Column 27 is the tax ID, and 28 is the
                    // allocation flag that picks the pricing columns.
                    _sql += ",T.Tax1Perc,G.GLAccount" +
                    ",ISNULL(CASE WHEN ISNULL((SELECT TOP 1 SdlGLCodes.ProductID FROM SdlGLCodes" +
                            " WHERE SdlGLCodes.GLAccount = G.GLAccount" +
                            "), -1) IN (SELECT SdlProducts.ProductID" +
                            " FROM SdlProducts WHERE SdlProducts.ProductTypeID" +
                            " NOT IN (SELECT SdlProductTypes.ProductTypeID FROM SdlProductTypes WHERE SdlProductTypes.ProductTypeType = " + ((int)ProductTypeEnum.Accom).ToString() + ")) THEN " +
                            DatabaseHandler.SQLBoolean(true) + " ELSE " + DatabaseHandler.SQLBoolean(false) + " END, " + DatabaseHandler.SQLBoolean(false) + "),T.Tax1_TaxID,X.IsAllocated";

                    // Detailed mode adds columns 29 to 39, which pushes the three mapping columns
                    // from 29–31 to 40–42. That is why the reader chooses those indices by
                    // pIsDetailedReport.
                    if (pIsDetailedReport)
                    {
                        _sql += ",X.DateCreated" +
                        ",T.DateCreated" +
                        ",T.DateEffective" +
                        ",T.Comments" +
                        ",T.ProductID" +
                        ",ISNULL((SELECT " + _syTable + ".Name FROM " + _syTable + " WHERE " + _syTable + ".AccountID = T.AccountID), " +
                                  "(SELECT ISNULL(FirstName, '') + ' ' + ISNULL(LastName, '') FROM " + _shTable + " WHERE " + _shTable + ".ContactID = T.ContactID))" +
                        ",T.ExpenseTypeID" +
                        ",T.PaymentTypeID" +
                        ",T.TransactionID" +
                        ",T.BankDate" +
                        ",T.LevyID";
                    }

                    // Rows come from three kinds of link, all on invoices past export 1: any
                    // product or levy transaction; unallocated links to non-refund expense types
                    // other than Forex, BankCharges, ExchangeLoss, ExchangeGain and InvRounding;
                    // and allocated, non-cancelled links of those same expense types to
                    // uncancelled transactions whose link export ID matches the invoice's. The
                    // LEFT JOIN matches GL codes by product, levy or expense type. Several matches
                    // repeat a transaction, and no match leaves the GL fields NULL, which later
                    // become "Undefined".
                    _sql += ",(SELECT TOP 1 SdlPastelMappings.InternalGuid FROM SdlPastelMappings WHERE SdlPastelMappings.GLAccount=G.GLAccount AND SdlPastelMappings.CloseID IS NULL)" +
                        ",(SELECT TOP 1 SdlPastelMappings.InternalCode FROM SdlPastelMappings WHERE SdlPastelMappings.TaxID=T.Tax1_TaxID)" +
                        ",isnull((SELECT TOP 1 SdlPastelMappings.InternalGuid FROM SdlPastelMappings WHERE SdlPastelMappings.InternalGuid IS NOT NULL AND SdlPastelMappings.AccountID = I.AccountID), (SELECT TOP 1 SdlPastelMappings.InternalGuid FROM SdlPastelMappings WHERE SdlPastelMappings.ReservationID = I.ReservationID and SdlPastelMappings.contactid = I.contactid))" +
                        " FROM SdInvoices" +
                        " I INNER JOIN SxInvoiceTransaction X ON X.InvoiceID=I.InvoiceID" +
                        " INNER JOIN SdTransactions T ON T.TransactionID=X.TransactionID" +
                        " LEFT OUTER JOIN SdlGLCodes G ON T.ProductID=G.ProductID" +
                        " OR T.LevyID=G.LevyID" +
                        " OR T.ExpenseTypeID=G.ExpenseTypeID" +
                        " WHERE " + getIDString("I", pStartExportID, pExportID) + exludeUploaded("InvoiceID", "I.InvoiceID") + (pAccountID > 0 ? " AND I.AccountID=" + pAccountID.ToString() : "") + " AND I.Pastel_ExportID>1" +
                     " AND ((T.ProductID IS NOT NULL OR T.LevyID IS NOT NULL) OR ((T.ExpenseTypeID IS NOT NULL) AND T.ExpenseTypeID IN (SELECT SdlExpenseTypes.ExpenseTypeID FROM SdlExpenseTypes WHERE SdlExpenseTypes.ShowRefund=" + DatabaseHandler.SQLBoolean(false) + ") " +
                     " AND T.ExpenseTypeID<>" + ((int)ExpenseTypeEnum.Forex).ToString() +
                     " AND T.ExpenseTypeID<>" + ((int)ExpenseTypeEnum.BankCharges).ToString() +
                     " AND T.ExpenseTypeID<>" + ((int)ExpenseTypeEnum.ExchangeLoss).ToString() +
                     " AND T.ExpenseTypeID<>" + ((int)ExpenseTypeEnum.ExchangeGain).ToString() +
                     " AND T.ExpenseTypeID<>" + ((int)ExpenseTypeEnum.InvRounding).ToString() +
                     " AND X.IsAllocated = " + DatabaseHandler.SQLBoolean(false) +
                     ") OR ((T.ExpenseTypeID IS NOT NULL) AND T.Cancel_TransactionID IS NULL AND T.ExpenseTypeID IN (SELECT SdlExpenseTypes.ExpenseTypeID FROM SdlExpenseTypes WHERE SdlExpenseTypes.ShowRefund=" + DatabaseHandler.SQLBoolean(false) + ") " +
                     " AND T.ExpenseTypeID<>" + ((int)ExpenseTypeEnum.Forex).ToString() +
                     " AND T.ExpenseTypeID<>" + ((int)ExpenseTypeEnum.BankCharges).ToString() +
                     " AND T.ExpenseTypeID<>" + ((int)ExpenseTypeEnum.ExchangeLoss).ToString() +
                     " AND T.ExpenseTypeID<>" + ((int)ExpenseTypeEnum.ExchangeGain).ToString() +
                     " AND T.ExpenseTypeID<>" + ((int)ExpenseTypeEnum.InvRounding).ToString() +
                     " AND X.IsAllocated = " + DatabaseHandler.SQLBoolean(true) +
                     " AND X.IsCancelled = " + DatabaseHandler.SQLBoolean(false) +
                     " AND X.Pastel_ExportID = I.Pastel_ExportID)" +
                     ")";

                    // Grouping merges rows that share the invoice, GL account, tax ID, rate, tax
                    // type, link amount and allocation flag. Links with different amounts
                    // therefore stay separate lines. When summary posting is off, UnitPrice and
                    // Tax1 are also keys, so only identically priced transactions merge.
                    if (!pIsDetailedReport)
                    {
                        _sql += " GROUP BY I.InvoiceID" +
                        ",I.DateCreated" +
                        ",I.IssueDate" +
                        ",I.Comments" +
                        ",I.AccountID" +
                        ",I.ReservationID" +
                        ",I.ContactID" +
                        ",I.Pastel_ExportID" +
                        ",G.GLAccount" +
                        ",G.GLAccountDescription" +
                        ",T.Tax1_TaxID";
                        if (!SdlCache.ActiveVenue.PostSummary)
                        {
                            _sql += ",T.UnitPrice" +
                            ",T.Tax1";
                        }
                        _sql += ",T.Tax1Perc" +
                            ",T.TaxTypeID" +
                            ",X.Amount" +
                            ",X.IsAllocated";
                    }
                    // This ordering is required. The reader starts a new invoice object whenever
                    // the ID changes, so unordered rows would split one invoice into several
                    // objects.
                    _sql += " ORDER BY I.InvoiceID";

                    // Holds the invoice currently being filled; -1 means none has been started
                    // yet.
                    int _kInvoiceID = -1;
                    _db.CreateCommand(_sql);
                    _db.SetCommandTimeout(0);
                    using (DbDataReader _dr = _db.ExecuteReader())
                    {
                        while (_dr.Read())
                        {
                            int _InvoiceID = _db.SQLGetId(_dr, 0);

                            // When the ID changes, the previous invoice, if any, receives its
                            // collected lines and is added to the list. A fresh header is then
                            // built from this row.
                            if (_kInvoiceID != _InvoiceID)
                            {
                                if (_kInvoiceID > 0)
                                {
                                    _child["Lines"] = _ja;
                                    pObjList.Add(_child);
                                }

                                _kInvoiceID = _InvoiceID;
                                // A fresh array per invoice matters because _ja is what gets
                                // attached at flush time; reusing it would carry the previous
                                // invoice's lines over.
                                _ja = new JArray();
                                _child = new JObject();
                                _child["InvoiceID"] = _InvoiceID.ToString();
                                _child["DueDate"] = _db.SQLGetDateTime(_dr, 2);
                                _child["Date"] = _child["DueDate"];
                                _child["Reference"] = trimName(_child["InvoiceID"] + " / " + _db.SQLGetString(_dr, 3));
                                int _cid = _db.SQLGetId(_dr, 4);
                                // The customer guid sits at 42 in detailed mode and 31 otherwise,
                                // following the column shift.
                                Guid _cg = _db.SQLGetGuid(_dr, (pIsDetailedReport ? 42 : 31));
                                string _debtor = _db.SQLGetString(_dr, 7);
                                // This uses the same fallback order as the opening pass: mapping,
                                // then guest control when summary posting is on and there is a
                                // contact, then cash sale. ID and guid are checked separately.
                                if (SdlCache.ActiveVenue.PostSummary && _db.SQLGetId(_dr, 8) > 0)
                                {
                                    _cid = SdlCache.ActiveVenue.PastelGuestControlID;
                                    _cg = SdlCache.ActiveVenue.PastelDebtorControlGuid;
                                }
                                if (_cid <= 0)
                                {
                                    _cid = SdlCache.ActiveVenue.PastelCashSaleID;
                                }
                                if (SdlCache.GuidIsNullOrEmpty(_cg))
                                {
                                    _cg = SdlCache.ActiveVenue.PastelCashSaleGuid;
                                }
                                if (string.IsNullOrEmpty(_debtor))
                                {
                                    _debtor = "Cash Sales";
                                }
                                _child["CustomerId"] = _cid;
                                _child["CustomerGuid"] = _cg;

                                int _ex = _db.SQLGetId(_dr, 5);
                                _child["ID"] = (_ex > 0 ? _ex : 0);
                                _child["ResID"] = _db.SQLGetId(_dr, 6).ToString();
                                _child["Debtor"] = _debtor;
                                // ContactID is added only to objects from this pass, not to
                                // opening-balance objects.
                                _child["ContactID"] = _db.SQLGetId(_dr, 8).ToString();
                                _child["AccID"] = _db.SQLGetId(_dr, 9).ToString();
                                _child["Pastel_ExportID"] = _db.SQLGetId(_dr, 10).ToString();
                                _child["AccountNumber"] = _db.SQLGetString(_dr, 11);
                                _child["Inclusive"] = true;
                                InvDetail _id = new InvDetail();
                                _id.InvoiceID = (int)(_child["InvoiceID"]);
                                _id.Pastel_ExportID = (int)(_child["Pastel_ExportID"]);
                                _idList.Add(_id);

                                _child["Lines"] = new JArray();
                            }

                            // The allocation flag decides pricing. Allocated links use the
                            // tax-split amount columns 21 to 23 with quantity 1, and unallocated
                            // ones use the transaction prices at 16 to 20.
                            bool _isAccExp = _dr.GetBoolean(28);

                            _obj = new JObject();

                            _obj["LineType"] = 1;

                            _obj["Description"] = _db.SQLGetString(_dr, 12);
                            if (string.IsNullOrEmpty(_obj["Description"].ToString()))
                            {
                                _obj["Description"] = "Undefined";
                            }

                            if (_isAccExp)
                            {
                                _obj["Quantity"] = 1;
                            }
                            else if (pIsDetailedReport)
                            {
                                // The detailed quantity is read as a 16-bit integer, with NULL
                                // giving 0. The grouped quantity is a SUM and is read through
                                // SQLGetId.
                                _obj["Quantity"] = (_dr.IsDBNull(13) ? 0 : _dr.GetInt16(13));
                            }
                            else
                            {
                                _obj["Quantity"] = _db.SQLGetId(_dr, 13);
                            }

                            int _tid = _db.SQLGetId(_dr, 14);

                            _obj["SelectionId"] = _db.SQLGetId(_dr, 15);
                            // The item guid position shifts with detail mode: 40 when detailed, 29
                            // when grouped.
                            _obj["SelectionGuid"] = _db.SQLGetGuid(_dr, pIsDetailedReport ? 40 : 29);
                            if (_isAccExp)
                            {
                                _obj["UnitPriceInclusive"] = _db.SQLGetDecimal(_dr, 21);
                                _obj["Total"] = _obj["UnitPriceInclusive"];
                                _obj["UnitPriceExclusive"] = _db.SQLGetDecimal(_dr, 22);
                                _obj["Exclusive"] = _obj["UnitPriceExclusive"];
                                _obj["Tax"] = _db.SQLGetDecimal(_dr, 23);
                            }
                            else
                            {
                                _obj["UnitPriceInclusive"] = _db.SQLGetDecimal(_dr, 16);
                                _obj["Total"] = _db.SQLGetDecimal(_dr, 17);
                                _obj["UnitPriceExclusive"] = _db.SQLGetDecimal(_dr, 18);
                                _obj["Exclusive"] = _db.SQLGetDecimal(_dr, 19);
                                _obj["Tax"] = _db.SQLGetDecimal(_dr, 20);
                            }
                            _obj["TaxPercentageNonDivided"] = Convert.ToDouble((_dr.IsDBNull(24) ? 0 : _dr.GetDouble(24)));
                            // For example, a Tax1Perc of 15 gives TaxPercentageNonDivided 15 and
                            // TaxPercentage 0.15; a NULL rate gives 0 for both.
                            _obj["TaxPercentage"] = Convert.ToDouble(_obj["TaxPercentageNonDivided"]) / 100.0;
                            // getTaxTypeID receives the transaction's tax type ID together with
                            // the undivided rate.
                            _obj["TaxTypeId"] = getTaxTypeID(_tid, Convert.ToDouble(_obj["TaxPercentageNonDivided"]));
                            _obj["TaxTypeCode"] = _db.SQLGetString(_dr, (pIsDetailedReport ? 41 : 30));
                            _obj["Code"] = _db.SQLGetString(_dr, 25);
                            _obj["IsCharge"] = true;
                            // The column 26 flag is read as an ID and converted, so any nonzero
                            // value becomes true.
                            _obj["pIsAccom"] = Convert.ToBoolean(_db.SQLGetId(_dr, 26));
                            _obj["TaxID"] = _db.SQLGetId(_dr, 27);
                            if (string.IsNullOrEmpty(_obj["Code"].ToString()))
                            {
                                _obj["Code"] = "Undefined";
                            }

                            // Detailed lines carry audit fields. Created takes the link's creation
                            // date for allocated rows and the transaction's creation date
                            // otherwise.
                            if (pIsDetailedReport)
                            {
                                if (_isAccExp)
                                {
                                    _obj["Created"] = _db.SQLGetDateTime(_dr, 29);
                                }
                                else
                                {
                                    _obj["Created"] = _db.SQLGetDateTime(_dr, 30);
                                }
                                _obj["Effective"] = _db.SQLGetDateTime(_dr, 31);
                                _obj["Comments"] = _db.SQLGetString(_dr, 32);
                                _obj["ProductID"] = _db.SQLGetId(_dr, 33);
                                _obj["AllocatedTo"] = _db.SQLGetString(_dr, 34);
                                _obj["ExpenseTypeID"] = _db.SQLGetId(_dr, 35).ToString();
                                _obj["PaymentTypeID"] = _db.SQLGetId(_dr, 36).ToString();
                                _obj["TransactionID"] = _db.SQLGetId(_dr, 37).ToString();
                                _obj["BankDate"] = _db.SQLGetDateTime(_dr, 38);
                                _obj["LevyID"] = _db.SQLGetId(_dr, 39).ToString();
                            }

                            _ja.Add(_obj);
                        }
                        // After the last row, the final invoice is still only in _child and has to
                        // be added here; an empty result adds nothing.
                        if (_kInvoiceID > 0)
                        {
                            _child["Lines"] = _ja;
                            pObjList.Add(_child);
                        }
                    }
                }

                // Posting runs only when pDoPost is set and the venue's accounting system is not
                // Sage. The built objects are returned in pObjList either way.
                if ((pDoPost) && SdlCache.ActiveVenue.AccountingSystem != (int)SdlCache.AcctSystem.Sage)
                {
                    foreach (JObject o in pObjList)
                    {
                        if (((JArray)o["Lines"]).Count > 0)
                        {
                            string e = "";
                            // Each invoice is sent after passing through fixSageQTYBug. On
                            // failure, the response text becomes pMessage and the method returns
                            // at once. Invoices posted and linked earlier in the loop stay as they
                            // are.
                            if (!getWebResponse("TaxInvoice/Save", fixSageQTYBug(o), ref e, pExportID))
                            {
                                pMessage = e;
                                return false;
                            }
                            else
                            {
                                // On success, the response text in e is parsed as JSON and its ID
                                // is stored as the invoice's Pastel_InternalID through addLink.
                                // Both queries later read that mapping back as column 5, the
                                // invoice's own ID.
                                _child = JObject.Parse(e);
                                AddLinkStruct _links = initStruct();
                                _links.UpdateFieldName = "Pastel_InternalID";
                                _links.Pastel_InternalID = (int)_child["ID"];
                                _links.InvoiceID = (int)o["InvoiceID"];
                                if (!addLink(_links))
                                {
                                    pMessage = "Could not map object";
                                    return false;
                                }
                            }
                        }
                    }
                }

            }
            catch (Exception x)
            {
                // Any exception from the queries, the reader casts or the response parsing is
                // logged and reported as false, with pMessage left empty.
                Utils.WriteLog(x, Utils.LogType.Error);
                return false;
            }
            return true;
        }
    }
}
