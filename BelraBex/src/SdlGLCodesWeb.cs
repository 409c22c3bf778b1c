/*
 * Builds the data for a screen that maps general-ledger account codes to products, purchases,
 * levies, payment types and expense types. The constructor loads the stored GL codes once into
 * mGLCodes and then derives TableData and ComboItems from them. getTableData takes items from
 * SdlCache, gets each item's matching code through getCodeInfo and getGLCode, and doSort fixes the
 * group order. getComboItems gathers the distinct account codes and descriptions offered for
 * selection.
 */
using BaseClasses;
using System;
using System.Collections.Generic;
using System.Linq;
using SBase;

namespace BelraBex {
    public class SdlGLCodesWeb {
        public struct Account {
            public string Name;
            public string Code;
            public string Type;
            public string ID;
        }

        /// <summary>
        /// Codes and Descriptions are deduplicated and sorted separately, so position i in one list
        /// does not match position i in the other.
        /// </summary>
        public struct GLAccountCombos {
            public List<string> Codes;
            public List<string> Descriptions;
        }

        /// <summary>
        /// Only one of InternalGUID and GLPastelID is set per row, depending on the venue's
        /// accounting system; the other stays null.
        /// </summary>
        public struct GLCodesTableRow {
            public string Name, GLAccount, GLAccountDescription, InternalGUID, GLPastelID, DefaultAccount, ReverseAccount, ProductTypeName;
            public int GLType, ID, RowFilter;
            public bool GenerateReversal;
        }

        /// <summary>
        /// Stored in GLCodesTableRow.RowFilter as an int; Other is shared by non-accommodation
        /// products and levies, which doSort separates by GLType.
        /// </summary>
        public enum RowFilter
        {
            Accom = 1,
            Other = 2,
            Payment = 3,
            Expense = 4,
            Purchases = 5
        }
        
        public List<GLCodesTableRow> TableData { get; set; }
        public GLAccountCombos ComboItems { get; set; }
        private List<SdlGLCode> mGLCodes = new List<SdlGLCode>();
        /// <summary>
        /// Blank code returned by getGLCode when nothing matches; one instance serves every
        /// unmatched row, and getCodeInfo only reads from it.
        /// </summary>
        private SdlGLCode mNewGLCode = new SdlGLCode();

        /// <summary>
        /// mGLCodes must be loaded before getTableData and getComboItems, since both read it.
        /// </summary>
        public SdlGLCodesWeb() {
            SdlGLCode gldata = new SdlGLCode();
            mGLCodes = gldata.loadall("");
            TableData = getTableData();
            ComboItems = getComboItems();
        }

        /// <summary>
        /// Each getCodeInfo call passes one real ID and -1 for the rest, so getGLCode searches by
        /// that ID alone. Products gather in three lists appended ahead of the other kinds, though
        /// doSort decides the final order.
        /// </summary>
        private List<GLCodesTableRow> getTableData() {
            GLCodesTableRow row = new GLCodesTableRow();
            List<GLCodesTableRow> rows = new List<GLCodesTableRow>();
            List<GLCodesTableRow> products = new List<GLCodesTableRow>();
            List<GLCodesTableRow> nonAccomProducts = new List<GLCodesTableRow>();
            List<GLCodesTableRow> purchaseProducts = new List<GLCodesTableRow>();
            foreach (SdhProduct product in SdlCache.Products) {
                // A non-accommodation product gets an Other row when it has transactions, or is
                // active and not NeverSold, and may also get a Purchases row, so one product can
                // appear twice: once looked up by ProductID, once by Purchase_ProductID.
                if (SdlCache.IsNonAccommodation(product.ProductID)) {
                    if (product.TransExist || (product.IsActive && !product.NeverSold)) {
                        row = getCodeInfo(product.ProductID, -1, -1, -1, -1);
                        row.Name = product.Name;
                        row.GLType = (int)Structs.GLTypes.Products;
                        row.ID = product.ProductID;
                        row.RowFilter = (int)RowFilter.Other;
                        row.ProductTypeName = SdhProducts.GetProductTypeName(product.ProductID);
                        nonAccomProducts.Add(row);
                    }
                    // Purchase rows need PastelExludeSuppliersGRVs off, a ProductID of at least
                    // 1000, and the product either purchased already or active and purchasable.
                    if (!SdlCache.ActiveVenue.PastelExludeSuppliersGRVs && product.ProductID >= 1000 &&
                       (product.Purchased || (product.IsActive && product.CanBePurchased))) {

                        row = getCodeInfo(-1, -1, -1, -1, product.ProductID);
                        row.Name = product.Name + " (Purchases)";
                        row.GLType = (int)Structs.GLTypes.Products;
                        row.ID = product.ProductID;
                        row.RowFilter = (int)RowFilter.Purchases;
                        row.ProductTypeName = SdhProducts.GetProductTypeName(product.ProductID);
                        purchaseProducts.Add(row);
                    }
                }
                else if (product.TransExist || product.IsActive) {
                    row = getCodeInfo(product.ProductID, -1, -1, -1, -1);
                    row.Name = product.Name;
                    row.GLType = (int)Structs.GLTypes.Products;
                    row.ID = product.ProductID;
                    row.RowFilter = (int)RowFilter.Accom;
                    row.ProductTypeName = SdhProducts.GetProductTypeName(product.ProductID);
                    products.Add(row);
                }
            }
            if (!SdlCache.ListIsNullOrEmpty(products)) {
                rows.AddRange(products);
            }
            if (!SdlCache.ListIsNullOrEmpty(nonAccomProducts)) {
                rows.AddRange(nonAccomProducts);
            }
            if (!SdlCache.ListIsNullOrEmpty(purchaseProducts)) {
                rows.AddRange(purchaseProducts);
            }

            foreach (Structs.LevyInfo levy in SdlCache.Levies) {
                if (levy.mTransExist || levy.mIsActive) {
                    row = getCodeInfo(-1, -1, -1, levy.mLevyID, -1);
                    row.Name = levy.mName;
                    row.GLType = (int)Structs.GLTypes.Levies;
                    row.ID = levy.mLevyID;
                    row.RowFilter = (int)RowFilter.Other;
                    rows.Add(row);
                }
            }
            foreach (SdlPaymentType pt in SdlCache.PaymentTypes) {
                if (pt.TransExist || pt.IsActive) {
                    row = getCodeInfo(-1, pt.PaymentTypeID, -1, -1, -1);
                    row.Name = pt.Name;
                    row.GLType = (int)Structs.GLTypes.PayTypes;
                    row.ID = pt.PaymentTypeID;
                    row.RowFilter = (int)RowFilter.Payment;
                    rows.Add(row);
                }
            }
            foreach (SdlExpenseType et in SdlCache.ExpenseTypes) {
                if (et.TransExist || et.IsActive) {
                    row = getCodeInfo(-1, -1, et.ExpenseTypeID, -1, -1);
                    row.Name = et.Name;
                    row.GLType = (int)Structs.GLTypes.ExpenseTypes;
                    row.ID = et.ExpenseTypeID;
                    row.RowFilter = (int)RowFilter.Expense;
                    rows.Add(row);
                }
            }

            rows = doSort(rows);
            return rows;
        }

        /// <summary>
        /// Fixed group order: accommodation, other products, purchases, levies, payment types,
        /// expense types; Where keeps each group's original order. Every row from getTableData
        /// lands in exactly one group, because RowFilter Other rows only ever have GLType Products
        /// or Levies.
        /// </summary>
        private List<GLCodesTableRow> doSort(List<GLCodesTableRow> pRows) {
            List<GLCodesTableRow> rows = new List<GLCodesTableRow>();
            rows.AddRange(pRows.Where(R => R.RowFilter == (int)RowFilter.Accom).ToList());
            rows.AddRange(pRows.Where(R => R.RowFilter == (int)RowFilter.Other && R.GLType == (int)Structs.GLTypes.Products).ToList());
            rows.AddRange(pRows.Where(R => R.RowFilter == (int)RowFilter.Purchases).ToList());
            rows.AddRange(pRows.Where(R => R.RowFilter == (int)RowFilter.Other && R.GLType == (int)Structs.GLTypes.Levies).ToList());
            rows.AddRange(pRows.Where(R => R.RowFilter == (int)RowFilter.Payment).ToList());
            rows.AddRange(pRows.Where(R => R.RowFilter == (int)RowFilter.Expense).ToList());
            return rows;
        }

        /// <summary>
        /// Copies account, description, default and reversal fields from the matching code; the
        /// caller fills name, type, ID and filter.
        /// </summary>
        private GLCodesTableRow getCodeInfo(int pProductID, int pPaymentID, int pExpenseID, int pLevyID, int pPurchase_ProductID) {
            SdlGLCode g = getGLCode(pProductID, pPaymentID, pExpenseID, pLevyID, pPurchase_ProductID);
            GLCodesTableRow row = new GLCodesTableRow();
            row.GLAccount = g.GLAccount;
            row.GLAccountDescription = g.GLAccountDescription;
            // Xero venues get the GUID as text, or an empty string when none is set; any other
            // system is treated as Pastel, where a negative GLPastelID shows as empty.
            if (SdlCache.ActiveVenue.AccountingSystem == (int)Structs.AccountingSystems.Xero) {
                if (!SdlCache.GuidIsNullOrEmpty(g.InternalGUID)) {
                    row.InternalGUID = g.InternalGUID.ToString();
                }
                else {
                    row.InternalGUID = "";
                }
            }
            else {//Pastel
                if (g.GLPastelID < 0) {
                    row.GLPastelID = "";
                }
                else {
                    row.GLPastelID = g.GLPastelID.ToString();
                }
            }
            row.DefaultAccount = g.DefaultAccount;
            row.GenerateReversal = g.GenerateReversal;
            row.ReverseAccount = g.ReverseAccount;
            return row;
        }

        /// <summary>
        /// Starts from the blank mNewGLCode and lets each positive ID replace it with the first
        /// code matching that field, so with several positive IDs the last check wins. For (-1, 7,
        /// -1, -1, -1) it searches PaymentTypeID == 7; if Find returns null, the ?? hands back
        /// mNewGLCode, so callers never get null.
        /// </summary>
        private SdlGLCode getGLCode(int pProductID, int pPaymentID, int pExpenseID, int pLevyID, int pPurchase_ProductID) {
            SdlGLCode foundCode = mNewGLCode;
            if (pProductID > 0) {
                foundCode = mGLCodes.Find(G => G.ProductID == pProductID);
            }
            if (pPaymentID > 0) {
                foundCode = mGLCodes.Find(G => G.PaymentTypeID == pPaymentID);
            }
            if (pExpenseID > 0) {
                foundCode = mGLCodes.Find(G => G.ExpenseTypeID == pExpenseID);
            }
            if (pLevyID > 0) {
                foundCode = mGLCodes.Find(G => G.LevyID == pLevyID);
            }
            if (pPurchase_ProductID > 0) {
                foundCode = mGLCodes.Find(G => G.Purchase_ProductID == pPurchase_ProductID);
            }
            return foundCode ?? mNewGLCode;
        }

        /// <summary>
        /// When pXeroAccounts is given it is used directly, so accounts added below are appended to
        /// the caller's list; the constructor passes nothing, so the list starts empty.
        /// </summary>
        private GLAccountCombos getComboItems(List<Account> pXeroAccounts = null) {
            GLAccountCombos comboItems = new GLAccountCombos();
            comboItems.Codes = new List<string>();
            comboItems.Descriptions = new List<string>();
            List<Account> accounts = new List<Account>();
            if (pXeroAccounts != null) {
                accounts = pXeroAccounts;
            }
            try {
                if (!SdlCache.ListIsNullOrEmpty(mGLCodes)) {
                    for (int i = 0; i < mGLCodes.Count; i++) {
                        // A code's account is added when the list is empty or either its code or
                        // its description is missing. With {4000, Sales} present, GLAccount 4000
                        // described as Bar Sales is added because the description is new; the next
                        // loop removes duplicates.
                        if (SdlCache.ListIsNullOrEmpty(accounts) ||
                            (!accounts.Any(A => A.Code == mGLCodes[i].GLAccount) ||
                            !accounts.Any(A => A.Name == mGLCodes[i].GLAccountDescription))) {

                            accounts.Add(new Account {
                                Code = mGLCodes[i].GLAccount,
                                Name = mGLCodes[i].GLAccountDescription
                            });
                        }
                    }
                }
                if (!SdlCache.ListIsNullOrEmpty(accounts)) {
                    for (int i = 0; i < accounts.Count; i++) {
                        if (!comboItems.Codes.Contains(accounts[i].Code)) {
                            comboItems.Codes.Add(accounts[i].Code);
                        }
                        if (!comboItems.Descriptions.Contains(accounts[i].Name)) {
                            comboItems.Descriptions.Add(accounts[i].Name);
                        }
                    }
                }
                // A blank entry is always added so a row can show no account; after sorting it
                // precedes every non-empty string.
                if (!comboItems.Codes.Contains(string.Empty)) {
                    comboItems.Codes.Add(string.Empty);
                }
                if (!comboItems.Descriptions.Contains(string.Empty)) {
                    comboItems.Descriptions.Add(string.Empty);
                }
            }
            catch (Exception e) {
                // Errors are logged, not thrown, so whatever was collected so far is still sorted
                // and returned.
                Utils.WriteLog(e);
            }
            comboItems.Codes = comboItems.Codes.OrderBy(c => c).ToList();
            comboItems.Descriptions = comboItems.Descriptions.OrderBy(d => d).ToList();
            return comboItems;
        }
    }
}
