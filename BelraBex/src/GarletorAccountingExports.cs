/*
 * Assembles the data for one closed accounting export. It first reads the export's opening and
 * closing balances, then calls the section loaders in a fixed order: tax invoices, payments,
 * payment allocations, expense allocations, credit notes, supplier invoices, suppliers, taxes and
 * debtors. Each section's raw JSON records are copied unchanged into the out JObject under a
 * section key. Most sections are also flattened into AccountingTransStruct rows on the returned
 * struct, one row per invoice line or per qualifying record. Supplier invoices are instead
 * summarised per invoice and joined with goods-received detail lines. Every section runs inside
 * one try block, so a failure stops all later sections but keeps what was already built.
 */
using System;
using System.Collections.Generic;
using System.Data.Common;
using DatabaseHandlers;
using DatabaseHandlers.DatabaseInterface;
using Newtonsoft.Json.Linq;
using SBase;

namespace BelraBex
{
    public partial class SdlAccountingExports
    {
        /// <summary>
        /// Returns the flattened transactions and balances, and passes the raw records grouped by
        /// section back through pAccountingData. Both results are created before any work starts,
        /// so the caller gets non-null objects even when loading fails part way. Failures are
        /// logged rather than thrown.
        /// </summary>
        private static Structs.AccountingExportStruct getAccountingExportData(int pExportID, out JObject pAccountingData)
        {
            Structs.AccountingExportStruct tmpRet = new Structs.AccountingExportStruct();
            // Assigned before the try so the out parameter is set on every path, including when an
            // exception is caught below.
            pAccountingData = new JObject();

            try
            {
                String takeOnTransactionDate;
                // Shared buffer that each loader fills by ref. It is replaced with a new list
                // before every later section, so records from one section are never read as
                // another's.
                List<JObject> linqResponse = new List<JObject>();

                // Transactions and Balances are created up front so they exist even if every
                // section below fails. Later sections only append to Transactions.
                tmpRet.Transactions = new List<Structs.AccountingTransStruct>();
                tmpRet.Balances = new Structs.AccountingExportBalances();

                #region Fetch Balances

                // The balance lookup has its own try, so a failed query is logged and the export
                // continues with whatever values the new balances object started with.
                try
                {
                    using (IDatabase db = DatabaseHandler.GetDatabaseHandler(""))
                    {
                        string szSQL = @"SELECT OpenBalance, CloseBalance, DateClosed FROM GarletorAccountingExports WHERE AccountingExportID=" + pExportID.ToString();
                        db.CreateCommand(szSQL, null);

                        using (DbDataReader reader = db.ExecuteReader())
                        {
                            // Only the first row is read. When the ID matches no row, the balances
                            // are left as created and no error is raised.
                            if (reader.Read())
                            {
                                tmpRet.Balances.OpeningBalance = db.SQLGetDecimal(reader, 0);
                                tmpRet.Balances.ClosingBalance = db.SQLGetDecimal(reader, 1);
                                tmpRet.Balances.CloseDate = db.SQLGetDateTime(reader, 2);
                            }
                        }
                    }
                }
                catch (Exception balanceException)
                {
                    Utils.WriteLog(balanceException, Utils.LogType.EXCEPTION);
                }
                // Set outside the inner try, so the debtor control account is taken from the
                // active venue even when the balance query failed.
                tmpRet.Balances.Debtor = GarletorCache.ActiveVenue.PastelDebtorControlAccount;
                #endregion
                #region Tax Invoices
                // Tax invoice records come back with a Lines array. pExportID is given in both ID
                // positions, as in the other loader calls below.
                TaxInvoices(false, ref linqResponse, true, pExportID, pExportID, out takeOnTransactionDate, -1);

                JArray invoices = new JArray();

                // Copies the records as they are, so the JSON output carries the full invoice
                // objects, Lines included, alongside the flattened rows.
                foreach (JObject jObject in linqResponse)
                {
                    invoices.Add(jObject);
                }

                pAccountingData["TaxInvoices"] = invoices;

                // Produces one transaction per invoice line, not per invoice. The header fields
                // (InvoiceID, DueDate, Debtor) repeat on every line, while amounts, tax, GL code
                // and dates come from the line. An invoice with lines of 100 and 50 yields two
                // rows with those totals. A record without Lines makes the foreach throw, which
                // ends the whole export at the outer catch.
                foreach (JObject jObject in linqResponse)
                {
                    foreach (JToken tok in jObject["Lines"])
                    {
                        Structs.AccountingTransStruct tmpData = new Structs.AccountingTransStruct();

                        // Every field uses the same pattern. A missing key yields null from the
                        // JObject indexer, and the field then gets a fallback (-1,
                        // DateTime.MinValue, 0 or an empty string) instead of being converted.
                        tmpData.InvoiceID = jObject["InvoiceID"] != null ? Convert.ToInt32(jObject["InvoiceID"]) : -1;
                        // For these rows the invoice date is the record's DueDate, whereas payment
                        // rows below derive it from IssueDateString.
                        tmpData.InvoiceDate = jObject["DueDate"] != null ? Convert.ToDateTime(jObject["DueDate"]) : DateTime.MinValue;
                        tmpData.CreatedDate = tok["Created"] != null ? Convert.ToDateTime(tok["Created"]) : DateTime.MinValue;
                        tmpData.BankDate = tok["BankDate"] != null ? Convert.ToDateTime(tok["BankDate"]) : DateTime.MinValue;
                        tmpData.EffectiveDate = tok["Effective"] != null ? Convert.ToDateTime(tok["Effective"]) : DateTime.MinValue;
                        tmpData.Description = jObject["Debtor"] != null ? jObject["Debtor"].ToString() : string.Empty;
                        tmpData.GLCode = tok["Code"] != null ? tok["Code"].ToString() : string.Empty;
                        tmpData.GLDescription = tok["Description"] != null ? tok["Description"].ToString() : string.Empty;
                        tmpData.TaxAmount = tok["Tax"] != null ? Convert.ToDecimal(tok["Tax"]) : 0;
                        // TaxPercentage comes from the line's TaxPercentageNonDivided value and is
                        // kept as a double, while the amounts are decimal.
                        tmpData.TaxPercentage = tok["TaxPercentageNonDivided"] != null ? Convert.ToDouble(tok["TaxPercentageNonDivided"]) : 0;
                        tmpData.Amount = tok["Total"] != null ? Convert.ToDecimal(tok["Total"]) : 0;
                        tmpData.ExpenseTypeID = tok["ExpenseTypeID"] != null ? Convert.ToInt32(tok["ExpenseTypeID"]) : -1;
                        tmpData.PaymentTypeID = tok["PaymentTypeID"] != null ? Convert.ToInt32(tok["PaymentTypeID"]) : -1;
                        tmpData.TransactionID = tok["TransactionID"] != null ? Convert.ToInt32(tok["TransactionID"]) : -1;
                        tmpData.LevyID = tok["LevyID"] != null ? Convert.ToInt32(tok["LevyID"]) : -1;
                        // These two flags differ by section. Invoice lines get false and true
                        // here. Payments, allocations and credit notes set AdjustNegativeAmount to
                        // true, and expense allocations set both to false.
                        tmpData.AdjustNegativeAmount = false;
                        tmpData.ExcludeFromOthers = true;

                        tmpRet.Transactions.Add(tmpData);
                    }
                }
                #endregion
                #region Payments
                // Fresh list so the payment loader starts empty. When PastelExcludePayments is
                // set, the loader is skipped but an empty Payments array is still written.
                linqResponse = new List<JObject>();
                if (!GarletorCache.ActiveVenue.PastelExcludePayments)
                {
                    Payments(false, ref linqResponse, pExportID, pExportID, out takeOnTransactionDate, -1);
                }

                invoices = new JArray();

                foreach (JObject jObject in linqResponse)
                {
                    invoices.Add(jObject);
                }

                pAccountingData["Payments"] = invoices;

                // Each payment becomes at most one row. PaymentTypeID is tested first, so a record
                // with both IDs positive is treated as a payment. A record with neither ID
                // positive appears in the JSON but yields no transaction; a missing ID converts to
                // 0 and falls through both tests.
                foreach (JObject jObject in linqResponse)
                {
                    if (Convert.ToInt32(jObject["PaymentTypeID"]) > 0)
                    {
                        Structs.AccountingTransStruct tmpData = new Structs.AccountingTransStruct();

                        tmpData.InvoiceID = jObject["InvoiceID"] != null ? Convert.ToInt32(jObject["InvoiceID"]) : -1;

                        // The issue date is parsed by hand as day/month/year split on '/'. Part 0
                        // is the day, part 1 the month and part 2 the year, so parts 7, 3 and a
                        // year give day 7 of month 3 in that year.
                        try
                        {
                            if (jObject["IssueDateString"] != null)
                            {
                                string[] dateParts = jObject["IssueDateString"].ToString().Split('/');

                                // Fewer than three parts, or any empty or zero part, leaves
                                // DateTime.MinValue rather than building a date from incomplete
                                // values.
                                if (dateParts != null && dateParts.Length > 2)
                                {
                                    int tmpYear = !String.IsNullOrEmpty(dateParts[2]) ? Convert.ToInt32(dateParts[2]) : 0;
                                    int tmpMonth = !String.IsNullOrEmpty(dateParts[1]) ? Convert.ToInt32(dateParts[1]) : 0;
                                    int tmpDay = !String.IsNullOrEmpty(dateParts[0]) ? Convert.ToInt32(dateParts[0]) : 0;

                                    if (tmpYear > 0 && tmpMonth > 0 && tmpDay > 0)
                                    {
                                        tmpData.InvoiceDate = new DateTime(tmpYear, tmpMonth, tmpDay);
                                    }
                                    else
                                    {
                                        tmpData.InvoiceDate = DateTime.MinValue;
                                    }
                                }
                                else
                                {
                                    tmpData.InvoiceDate = DateTime.MinValue;
                                }                                
                            }
                            else
                            {
                                tmpData.InvoiceDate = DateTime.MinValue;
                            }
                        }
                        catch (Exception issueDateException)
                        {
                            // Non-numeric parts make Convert.ToInt32 throw, and an impossible
                            // combination such as month 13 makes the DateTime constructor throw.
                            // Both land here, so one bad date is logged without dropping the row
                            // or the section.
                            tmpData.InvoiceDate = DateTime.MinValue;
                            Utils.WriteLog(issueDateException, Utils.LogType.EXCEPTION);
                        }
                        
                        // Unlike invoice lines, these dates come from the payment record itself:
                        // DateEffective, Date as the bank date, and DateCreated.
                        tmpData.EffectiveDate = jObject["DateEffective"] != null ? Convert.ToDateTime(jObject["DateEffective"]) : DateTime.MinValue;
                        tmpData.BankDate = jObject["Date"] != null ? Convert.ToDateTime(jObject["Date"]) : DateTime.MinValue;
                        tmpData.CreatedDate = jObject["DateCreated"] != null ? Convert.ToDateTime(jObject["DateCreated"]) : DateTime.MinValue;
                        // Payment rows put the debtor name into CompanyName and the payment's
                        // Reference into Description, whereas invoice lines put the debtor into
                        // Description.
                        tmpData.CompanyName = jObject["Debtor"] != null ? jObject["Debtor"].ToString() : string.Empty;
                        tmpData.Description = jObject["Reference"] != null ? jObject["Reference"].ToString() : string.Empty;
                        tmpData.GLCode = jObject["GLCode"] != null ? jObject["GLCode"].ToString() : string.Empty;
                        tmpData.GLDescription = jObject["GLDesc"] != null ? jObject["GLDesc"].ToString() : string.Empty;
                        tmpData.TaxAmount = jObject["Tax"] != null ? Convert.ToDecimal(jObject["Tax"]) : 0;
                        tmpData.Amount = jObject["Total"] != null ? Convert.ToDecimal(jObject["Total"]) : 0;
                        tmpData.PaymentTypeID = jObject["PaymentTypeID"] != null ? Convert.ToInt32(jObject["PaymentTypeID"]) : -1;
                        tmpData.ReservationID = jObject["ResID"] != null ? Convert.ToInt32(jObject["ResID"]) : -1;
                        tmpData.TransactionID = jObject["TransactionID"] != null ? Convert.ToInt32(jObject["TransactionID"]) : -1;
                        // ExcludeFromOthers is not assigned for payment rows, so it keeps the
                        // value the new instance starts with.
                        tmpData.AdjustNegativeAmount = true;

                        tmpRet.Transactions.Add(tmpData);
                    }
                    else if (Convert.ToInt32(jObject["ExpenseTypeID"]) > 0)
                    {
                        // Expense-type records reach this branch only when PaymentTypeID is not
                        // positive. They are parsed the same way as payments but mapped
                        // differently.
                        Structs.AccountingTransStruct tmpData = new Structs.AccountingTransStruct();

                        tmpData.InvoiceID = jObject["InvoiceID"] != null ? Convert.ToInt32(jObject["InvoiceID"]) : -1;

                        // Same day/month/year parsing and fallbacks as the payment branch above,
                        // so the same inputs give the same InvoiceDate.
                        try
                        {
                            if (jObject["IssueDateString"] != null)
                            {
                                string[] dateParts = jObject["IssueDateString"].ToString().Split('/');

                                if (dateParts != null && dateParts.Length > 2)
                                {
                                    int tmpYear = !String.IsNullOrEmpty(dateParts[2]) ? Convert.ToInt32(dateParts[2]) : 0;
                                    int tmpMonth = !String.IsNullOrEmpty(dateParts[1]) ? Convert.ToInt32(dateParts[1]) : 0;
                                    int tmpDay = !String.IsNullOrEmpty(dateParts[0]) ? Convert.ToInt32(dateParts[0]) : 0;

                                    if (tmpYear > 0 && tmpMonth > 0 && tmpDay > 0)
                                    {
                                        tmpData.InvoiceDate = new DateTime(tmpYear, tmpMonth, tmpDay);
                                    }
                                    else
                                    {
                                        tmpData.InvoiceDate = DateTime.MinValue;
                                    }
                                }
                                else
                                {
                                    tmpData.InvoiceDate = DateTime.MinValue;
                                }
                            }
                            else
                            {
                                tmpData.InvoiceDate = DateTime.MinValue;
                            }
                        }
                        catch (Exception issueDateException)
                        {
                            tmpData.InvoiceDate = DateTime.MinValue;
                            Utils.WriteLog(issueDateException, Utils.LogType.EXCEPTION);
                        }

                        // This branch sets no BankDate or CompanyName, and the debtor goes into
                        // Description.
                        tmpData.EffectiveDate = jObject["DateEffective"] != null ? Convert.ToDateTime(jObject["DateEffective"]) : DateTime.MinValue;
                        tmpData.CreatedDate = jObject["DateCreated"] != null ? Convert.ToDateTime(jObject["DateCreated"]) : DateTime.MinValue;
                        tmpData.Description = jObject["Debtor"] != null ? jObject["Debtor"].ToString() : string.Empty;
                        tmpData.GLCode = jObject["GLCode"] != null ? jObject["GLCode"].ToString() : string.Empty;
                        tmpData.GLDescription = jObject["GLDesc"] != null ? jObject["GLDesc"].ToString() : string.Empty;
                        tmpData.TaxAmount = jObject["Tax"] != null ? Convert.ToDecimal(jObject["Tax"]) : 0;
                        tmpData.Amount = jObject["Total"] != null ? Convert.ToDecimal(jObject["Total"]) : 0;
                        tmpData.ExpenseTypeID = jObject["ExpenseTypeID"] != null ? Convert.ToInt32(jObject["ExpenseTypeID"]) : -1;
                        // The refund flag is looked up in the cache by expense type. A
                        // non-positive type skips the lookup and counts as not a refund.
                        tmpData.IsReFund = tmpData.ExpenseTypeID > 0 ? GarletorCache.IsRefund(tmpData.ExpenseTypeID) : false;
                        tmpData.TransactionID = jObject["TransactionID"] != null ? Convert.ToInt32(jObject["TransactionID"]) : -1;
                        tmpData.AdjustNegativeAmount = true;
                        tmpData.ExcludeFromOthers = false;

                        tmpRet.Transactions.Add(tmpData);
                    }
                }
                #endregion
                #region Payment Allocations
                // Allocations are skipped under the same PastelExcludePayments setting as
                // payments. This loader is the only one here called with true as its first
                // argument.
                linqResponse = new List<JObject>();
                if (!GarletorCache.ActiveVenue.PastelExcludePayments)
                {
                    PaymentAllocations(true, ref linqResponse, pExportID, pExportID, out takeOnTransactionDate, -1);
                }

                invoices = new JArray();

                foreach (JObject jObject in linqResponse)
                {
                    invoices.Add(jObject);
                }

                pAccountingData["PaymentAllocations"] = invoices;

                // Only records with a positive PaymentTypeID become rows. Unlike payments, there
                // is no expense-type branch and no issue-date parsing, so InvoiceDate is not set
                // for allocation rows.
                foreach (JObject jObject in linqResponse)
                {
                    if (Convert.ToInt32(jObject["PaymentTypeID"]) > 0)
                    {
                        Structs.AccountingTransStruct tmpData = new Structs.AccountingTransStruct();

                        tmpData.InvoiceID = jObject["InvoiceID"] != null ? Convert.ToInt32(jObject["InvoiceID"]) : -1;
                        tmpData.EffectiveDate = jObject["DateEffective"] != null ? Convert.ToDateTime(jObject["DateEffective"]) : DateTime.MinValue;
                        tmpData.BankDate = jObject["Date"] != null ? Convert.ToDateTime(jObject["Date"]) : DateTime.MinValue;
                        tmpData.CreatedDate = jObject["DateCreated"] != null ? Convert.ToDateTime(jObject["DateCreated"]) : DateTime.MinValue;
                        tmpData.CompanyName = jObject["Debtor"] != null ? jObject["Debtor"].ToString() : string.Empty;
                        // Description carries the allocation's Comments, where payment rows carry
                        // a Reference.
                        tmpData.Description = jObject["Comments"] != null ? jObject["Comments"].ToString() : string.Empty;
                        tmpData.GLCode = jObject["GLCode"] != null ? jObject["GLCode"].ToString() : string.Empty;
                        tmpData.GLDescription = jObject["GLDesc"] != null ? jObject["GLDesc"].ToString() : string.Empty;
                        tmpData.TaxAmount = jObject["Tax"] != null ? Convert.ToDecimal(jObject["Tax"]) : 0;
                        tmpData.Amount = jObject["Total"] != null ? Convert.ToDecimal(jObject["Total"]) : 0;
                        tmpData.PaymentTypeID = jObject["PaymentTypeID"] != null ? Convert.ToInt32(jObject["PaymentTypeID"]) : -1;
                        tmpData.ReservationID = jObject["ResID"] != null ? Convert.ToInt32(jObject["ResID"]) : -1;
                        tmpData.TransactionID = jObject["TransactionID"] != null ? Convert.ToInt32(jObject["TransactionID"]) : -1;
                        tmpData.AdjustNegativeAmount = true;

                        tmpRet.Transactions.Add(tmpData);
                    }
                }
                #endregion
                #region Expenses

                // Expense allocations are loaded whatever the payment exclusion setting is, and
                // every record yields exactly one row.
                linqResponse = new List<JObject>();
                ExpenseAllocations(false, ref linqResponse, pExportID, pExportID, out takeOnTransactionDate, -1);

                invoices = new JArray();

                foreach (JObject jObject in linqResponse)
                {
                    invoices.Add(jObject);
                }

                pAccountingData["ExpenseAllocations"] = invoices;

                foreach (JObject jObject in linqResponse)
                {
                    Structs.AccountingTransStruct tmpData = new Structs.AccountingTransStruct();

                    tmpData.EffectiveDate = jObject["DateEffective"] != null ? Convert.ToDateTime(jObject["DateEffective"]) : DateTime.MinValue;
                    tmpData.InvoiceID = jObject["InvoiceID"] != null ? Convert.ToInt32(jObject["InvoiceID"]) : -1;
                    // The record's Date fills both InvoiceDate and CreatedDate. No BankDate is set
                    // for these rows.
                    tmpData.InvoiceDate = jObject["Date"] != null ? Convert.ToDateTime(jObject["Date"]) : DateTime.MinValue;
                    tmpData.Description = jObject["Debtor"] != null ? jObject["Debtor"].ToString() : string.Empty;
                    tmpData.GLCode = jObject["GLCode"] != null ? jObject["GLCode"].ToString() : string.Empty;
                    tmpData.GLDescription = jObject["GLDesc"] != null ? jObject["GLDesc"].ToString() : string.Empty;
                    tmpData.TaxAmount = jObject["Tax"] != null ? Convert.ToDecimal(jObject["Tax"]) : 0;
                    tmpData.TaxPercentage = jObject["TaxPercentageNonDivided"] != null ? Convert.ToDouble(jObject["TaxPercentageNonDivided"]) : 0;
                    tmpData.Amount = jObject["Total"] != null ? Convert.ToDecimal(jObject["Total"]) : 0;
                    tmpData.CreatedDate = jObject["Date"] != null ? Convert.ToDateTime(jObject["Date"]) : DateTime.MinValue;
                    tmpData.ExpenseTypeID = jObject["ExpenseTypeID"] != null ? Convert.ToInt32(jObject["ExpenseTypeID"]) : -1;
                    // Same refund lookup as expense-type payments: only a positive ExpenseTypeID
                    // is checked in the cache.
                    tmpData.IsReFund = tmpData.ExpenseTypeID > 0 ? GarletorCache.IsRefund(tmpData.ExpenseTypeID) : false;
                    tmpData.TransactionID = jObject["TransactionID"] != null ? Convert.ToInt32(jObject["TransactionID"]) : -1;
                    tmpData.AdjustNegativeAmount = false;
                    tmpData.ExcludeFromOthers = false;

                    tmpRet.Transactions.Add(tmpData);

                }
                #endregion
                #region Credit Notes

                linqResponse = new List<JObject>();
                List<JObject> linqResponse2 = new List<JObject>();
                // Credit notes, like tax invoices, carry a Lines array and are flattened into one
                // row per line.
                CreditNotes(false, ref linqResponse, ref linqResponse2, true, pExportID, pExportID, out takeOnTransactionDate, -1);

                invoices = new JArray();

                foreach (JObject jObject in linqResponse)
                {
                    invoices.Add(jObject);
                }

                pAccountingData["CreditNotes"] = invoices;

                foreach (JObject jObject in linqResponse)
                {
                    foreach (JToken tok in jObject["Lines"])
                    {
                        Structs.AccountingTransStruct tmpData = new Structs.AccountingTransStruct();

                        tmpData.InvoiceID = jObject["InvoiceID"] != null ? Convert.ToInt32(jObject["InvoiceID"]) : -1;
                        tmpData.InvoiceDate = jObject["DueDate"] != null ? Convert.ToDateTime(jObject["DueDate"]) : DateTime.MinValue;
                        // The effective date is read from the line's "Effective" value, falling
                        // back to DateTime.MinValue when it is absent.
                        tmpData.EffectiveDate = tok["Effective"] != null ? Convert.ToDateTime(tok["Effective"]) : DateTime.MinValue;
                        tmpData.Description = jObject["Debtor"] != null ? jObject["Debtor"].ToString() : string.Empty;
                        // The suffix is added only when the code or description exists, so a
                        // missing value stays empty instead of becoming ' (Credit Note)' on its
                        // own. The suffix keeps credit-note lines apart from invoice lines that
                        // share a GL code.
                        tmpData.GLCode = tok["Code"] != null ? tok["Code"].ToString() + " (Credit Note)" : string.Empty;
                        tmpData.GLDescription = tok["Description"] != null ? tok["Description"].ToString() + " (Credit Note)" : string.Empty;
                        tmpData.TaxAmount = tok["Tax"] != null ? Convert.ToDecimal(tok["Tax"]) : 0;
                        tmpData.TaxPercentage = tok["TaxPercentageNonDivided"] != null ? Convert.ToDouble(tok["TaxPercentageNonDivided"]) : 0;
                        tmpData.Amount = tok["Total"] != null ? Convert.ToDecimal(tok["Total"]) : 0;
                        tmpData.CreatedDate = tok["Created"] != null ? Convert.ToDateTime(tok["Created"]) : DateTime.MinValue;
                        // A missing, zero or negative line ExpenseTypeID falls back to 24.
                        // ExpenseTypeID is therefore always positive here, and the refund lookup
                        // on the next line always runs.
                        tmpData.ExpenseTypeID = tok["ExpenseTypeID"] != null && Convert.ToInt32(tok["ExpenseTypeID"]) > 0 ? Convert.ToInt32(tok["ExpenseTypeID"]) : 24;
                        tmpData.IsReFund = tmpData.ExpenseTypeID > 0 ? GarletorCache.IsRefund(tmpData.ExpenseTypeID) : false;
                        // TransactionID comes from the credit note header, not the line, so every
                        // line of one credit note shares it. LevyID still comes from the line.
                        tmpData.TransactionID = jObject["TransactionID"] != null ? Convert.ToInt32(jObject["TransactionID"]) : -1;
                        tmpData.LevyID = tok["LevyID"] != null ? Convert.ToInt32(tok["LevyID"]) : -1;
                        tmpData.AdjustNegativeAmount = true;
                        tmpData.ExcludeFromOthers = false;

                        tmpRet.Transactions.Add(tmpData);
                    }
                }
                #endregion
                #region Supplier Invoices
                linqResponse = new List<JObject>();
                // Supplier invoices are not turned into transaction rows. Each record becomes one
                // summary entry whose totals are summed over its Lines.
                SupplierInvoices(false, ref linqResponse, pExportID, pExportID, out takeOnTransactionDate, -1);

                invoices = new JArray();

                foreach (JObject jObject in linqResponse)
                {
                    invoices.Add(jObject);
                }

                pAccountingData["SupplierInvoices"] = invoices;
                List<Structs.AccountingGRVInvoices> GrvInvoices = new List<Structs.AccountingGRVInvoices>();
                List<string> GrvOrderNumbers = new List<string>();
                foreach (JObject jObject in linqResponse)
                {
                    decimal amount = 0;
                    decimal itemAmount = 0;
                    decimal taxAmount = 0;
                    // Sums the line Total, Exclusive and Tax values. A line missing one of these
                    // converts to 0, and a record without Lines throws in the foreach.
                    foreach (JToken tok in jObject["Lines"])
                    {
                        amount += Convert.ToDecimal(tok["Total"]);
                        itemAmount += Convert.ToDecimal(tok["Exclusive"]);
                        taxAmount += Convert.ToDecimal(tok["Tax"]);
                    }
                    // TaxPerc is recovered from the tax-inclusive total as 100 / (amount / tax -
                    // 1). For an amount of 115 and tax of 15: 115/15 is 7.667, minus 1 is 6.667,
                    // and 100 divided by that is 15. Zero tax gives 0. If amount equals tax the
                    // divisor is zero, and decimal division throws into the outer catch.
                    Structs.AccountingGRVInvoices tmpData = new Structs.AccountingGRVInvoices()
                    {
                        Discount = jObject["Discount"] != null ? Convert.ToDecimal(jObject["Discount"]) : 0,
                        DeliveryFee = jObject["DeliveryFee"] != null ? Convert.ToDecimal(jObject["DeliveryFee"]) : 0,
                        Amount = amount,
                        TaxAmount = taxAmount,
                        TaxPerc = taxAmount != 0 ? 100 / ((amount / taxAmount) - 1) : 0,
                        Reference = jObject["OrderNumber"] != null ? jObject["OrderNumber"].ToString() : string.Empty,
                        SupplierName = jObject["SupplierName"] != null ? jObject["SupplierName"].ToString() : string.Empty,
                        InvoiceDate = jObject["Date"] != null ? Convert.ToDateTime(jObject["Date"]) : DateTime.MinValue,
                        OrderNumber = jObject["InvoiceNumber"] != null ? jObject["InvoiceNumber"].ToString() : string.Empty
                    };
                    // The OrderNumber value stored in Reference is collected, so all
                    // goods-received details can be loaded in one call below.
                    GrvOrderNumbers.Add(tmpData.Reference);
                    GrvInvoices.Add(tmpData);
                }
                #region Grv Line Items
                tmpRet.GRVInvoices = new List<Structs.AccountingGRVInvoices>();
                // With no supplier invoices, the detail loader is not called and GRVInvoices stays
                // an empty list.
                if (GrvInvoices != null && GrvInvoices.Count > 0)
                {
                    List<Structs.DetailsStruct> details = GoodsReceivedDetails.LoadGoodsReceivedDetails(GrvOrderNumbers);
                    // Each invoice gets its own new Details list holding every detail whose
                    // OrderNumber equals the invoice's Reference. Invoices that share a reference
                    // each receive the same matching details, and an invoice with no match keeps
                    // an empty list.
                    for (int i = 0; i < GrvInvoices.Count; i++)
                    {
                        Structs.AccountingGRVInvoices tmpGrvInvoice = GrvInvoices[i];
                        tmpGrvInvoice.Details = new List<Structs.DetailsStruct>();

                        if (details != null && details.Count > 0)
                        {
                            for (int j = 0; j < details.Count; j++)
                            {
                                if (details[j].OrderNumber == GrvInvoices[i].Reference)
                                {
                                    tmpGrvInvoice.Details.Add(details[j]);
                                }
                            }
                        }

                        // The local copy that received Details is what gets added, so the returned
                        // list is built from these entries in the same order as GrvInvoices.
                        tmpRet.GRVInvoices.Add(tmpGrvInvoice);
                    }
                }
                #endregion
                #endregion
                #region Suppliers
                linqResponse = new List<JObject>();
                // Suppliers are exported as JSON only. This loader takes the CloseAndPost
                // accounting type where the other loaders take -1.
                Suppliers(false, ref linqResponse, pExportID, pExportID, out takeOnTransactionDate, Enums.ReportAccountingType.CloseAndPost);

                invoices = new JArray();

                foreach (JObject jObject in linqResponse)
                {
                    invoices.Add(jObject);
                }

                pAccountingData["Suppliers"] = invoices;
                #endregion
                #region Taxes
                invoices = new JArray();
                // Taxes writes straight into the JArray passed by ref, so no intermediate list is
                // copied.
                Taxes(ref invoices);
                pAccountingData["Taxes"] = invoices;
                #endregion
                #region Debtors
                linqResponse = new List<JObject>();
                invoices = new JArray();
                // Debtors are exported as JSON only, and the call takes no trailing type argument.
                Debtors(false, ref linqResponse, pExportID, pExportID, out takeOnTransactionDate);

                foreach (JObject jObject in linqResponse)
                {
                    invoices.Add(jObject);
                }

                pAccountingData["Debtors"] = invoices;
                #endregion

                // These trailer values are written last, so they are present only when every
                // section above succeeded; an exception skips them.
                pAccountingData["SetExportDate"] = false;
                pAccountingData["ExportID"] = pExportID;
                pAccountingData["AccountingType"] = 3;
            }
            catch (Exception ex)
            {
                // A failure in any section lands here and is logged, not rethrown. The caller then
                // receives partial results: rows and JSON keys from earlier sections, with later
                // ones absent.
                Utils.WriteLog(ex, Utils.LogType.EXCEPTION);
            }

            return tmpRet;
        }
    }
}
