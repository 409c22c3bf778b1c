/*
 * Loads, looks up and updates products of SdlProducts. LoadAll reads every product and works out
 * two flags in SQL. The second constructor either copies a product from SdlCache.Products or
 * starts a new one with ProductID -1. The SdhProducts methods answer questions by id from the
 * cached products and product types. The other static methods each run one statement for prices,
 * counts, stock, display order, room status and filtered or deleted lists. Only
 * UpdateProductStatus opens its own connection and wraps failures.
 */
using System;
using System.Collections.Generic;
using System.Data;
using DatabaseHandlers;
using DatabaseHandlers.DatabaseInterface;
using SBase;
using System.Linq;

namespace BelraBex
{
    /// <summary>
    /// A product of SdlProducts (a room, a conference room or an item for sale), with whether
    /// transactions or goods received already refer to it.
    /// </summary>
    public partial class SdhProduct
    {
        public int ProductID { get; set; }
        public int ProductTypeID { get; set; }
        public string Name { get; set; }
        public string Description { get; set; }
        public bool IsActive { get; set; }
        public bool StockItem { get; set; }
        public bool CanBePurchased { get; set; }
        public bool NeverSold { get; set; }
        public bool TransExist { get; set; }
        public bool Purchased { get; set; }

        public static List<SdhProduct> LoadAll()
        {
            // Each EXISTS subquery yields 1 when at least one transaction or goods-received line
            // names the product and 0 otherwise, so TransExist and Purchased come out as plain
            // flags. Description is read last, at column 9, and rows come ordered by DispSequence,
            // then Name.
            return SdlCache.LoadList("SELECT P.ProductID,P.ProductTypeID,P.Name,P.IsActive,P.StockItem,P.CanBePurchased,P.NeverSold," +
                "CASE WHEN EXISTS (SELECT 1 FROM SdTransactions T WHERE T.ProductID=P.ProductID) THEN 1 ELSE 0 END," +
                "CASE WHEN EXISTS (SELECT 1 FROM SdGoodsReceivedDetails G WHERE G.ProductID=P.ProductID) THEN 1 ELSE 0 END,P.Description " +
                "FROM SdlProducts P ORDER BY P.DispSequence,P.Name",
                (db, r) => new SdhProduct
                {
                    ProductID = db.SQLGetId(r, 0),
                    ProductTypeID = db.SQLGetId(r, 1),
                    Name = db.SQLGetString(r, 2),
                    IsActive = db.SQLGetBoolean(r, 3),
                    StockItem = db.SQLGetBoolean(r, 4),
                    CanBePurchased = db.SQLGetBoolean(r, 5),
                    NeverSold = db.SQLGetBoolean(r, 6),
                    TransExist = Convert.ToInt32(r.GetValue(7)) == 1,
                    Purchased = Convert.ToInt32(r.GetValue(8)) == 1,
                    Description = db.SQLGetString(r, 9)
                });
        }

        /// <summary>
        /// Sets the housekeeping status of a room; true when the product was found.
        /// </summary>
        public static bool UpdateProductStatus(int pProductID, int pProductStatusID)
        {
            try
            {
                using (IDatabase db = DatabaseHandler.GetDatabaseHandler(""))
                {
                    db.CreateCommand("UPDATE SdlProducts SET ProductStatusID=@ProductStatusID WHERE ProductID=@ProductID");
                    db.AddParameter("@ProductStatusID", DbType.Int32, pProductStatusID);
                    db.AddParameter("@ProductID", DbType.Int32, pProductID);
                    // ExecuteNonQuery counts changed rows, so an unknown ProductID gives 0 and
                    // false rather than an error.
                    return db.ExecuteNonQuery() == 1;
                }
            }
            catch (Exception ex)
            {
                // Any failure, including one while opening the connection, is logged and then
                // rethrown wrapped with the product id, so callers get an Exception whose
                // InnerException holds the cause.
                Utils.WriteLog(ex, Utils.LogType.DataAccess);
                throw new Exception("Could not update the status of ProductID=" + pProductID.ToString(), ex);
            }
        }

        public SdhProduct()
        {
        }

        /// <summary>
        /// The product pProductID as SdlProducts holds it; a new product of type pProductTypeID
        /// (ProductID -1, active) when pProductID is below 1 or not stored.
        /// </summary>
        public SdhProduct(int pProductTypeID, int pProductID)
        {
            // An id of 0 or below skips the lookup. A positive id missing from SdlCache.Products
            // also gives null, and so a new product.
            SdhProduct lProduct = pProductID > 0 ? SdhProducts.GetProduct(pProductID) : null;
            if (lProduct == null)
            {
                // The new product has ProductID -1, IsActive true and every other field at its
                // default. Its channel fields then read from no row, e.g. Price 0 and image ids
                // -1.
                ProductID = -1;
                ProductTypeID = pProductTypeID;
                IsActive = true;
                return;
            }
            // Only the columns LoadAll fills are copied. The channel fields are not copied; they
            // load from the database on first use through this object's own ProductID.
            ProductID = lProduct.ProductID;
            ProductTypeID = lProduct.ProductTypeID;
            Name = lProduct.Name;
            Description = lProduct.Description;
            IsActive = lProduct.IsActive;
            StockItem = lProduct.StockItem;
            CanBePurchased = lProduct.CanBePurchased;
            NeverSold = lProduct.NeverSold;
            TransExist = lProduct.TransExist;
            Purchased = lProduct.Purchased;
        }

        /// <summary>
        /// The unit price of the product's latest goods received, 0 when it was never received.
        /// </summary>
        public static decimal GetProductLastPrice(int pProductID)
        {
            // The LEFT JOIN keeps received lines that have no matching SdGoodsReceived row. The
            // newest DateReceived wins, and on equal dates the higher GoodsReceivedDetailID wins,
            // e.g. two lines on the same day with ids 40 and 41 give the price of 41.
            object lPrice = SdlCache.Scalar("SELECT TOP 1 D.UnitPrice FROM SdGoodsReceivedDetails D LEFT JOIN SdGoodsReceived R ON R.OrderNumber=D.OrderNumber" +
                " WHERE D.ProductID=@ProductID ORDER BY R.DateReceived DESC, D.GoodsReceivedDetailID DESC", "@ProductID", pProductID);
            // A product with no received line gives no row and a null result, which is read as 0.
            return lPrice == null ? 0 : Convert.ToDecimal(lPrice);
        }

        /// <summary>
        /// True when products of the product type exist.
        /// </summary>
        public static bool CheckProductsOnProductType(int pProductTypeID)
        {
            // COUNT(*) always returns one row, and every product of the type counts, active or
            // not.
            return Convert.ToInt32(SdlCache.Scalar("SELECT COUNT(*) FROM SdlProducts WHERE ProductTypeID=@ProductTypeID", "@ProductTypeID", pProductTypeID)) > 0;
        }

        /// <summary>
        /// The products in their display sequence (then name).
        /// </summary>
        public static List<Structs.ProductDisplaySequence> GetProductDisplaySequences()
        {
            // Rows sharing a DispSequence fall back to Name order, the same order LoadAll uses.
            return SdlCache.LoadList("SELECT ProductID,ProductTypeID,Name,DispSequence FROM SdlProducts ORDER BY DispSequence,Name",
                (db, r) => new Structs.ProductDisplaySequence { ProductID = db.SQLGetId(r, 0), ProductTypeID = db.SQLGetId(r, 1), Name = db.SQLGetString(r, 2), DisplaySequence = db.SQLGetZeroId(r, 3) });
        }

        /// <summary>
        /// Puts the product at display place pIndex; false when it is not stored.
        /// </summary>
        public static bool SetProductSequence(int pProductID, int pIndex)
        {
            // pIndex is stored as given and no other product is shifted, so two products can share
            // a DispSequence and then sort by Name.
            return SdlCache.Execute("UPDATE SdlProducts SET DispSequence=@Index WHERE ProductID=@ProductID", "@Index", pIndex, "@ProductID", pProductID) == 1;
        }
    }

    /// <summary>
    /// Questions about a product answered from its product type in SdlCache.
    /// </summary>
    public partial class SdhProducts
    {
        /// <summary>
        /// The product's name, or "" for a product not in SdlCache.Products.
        /// </summary>
        public static string GetProductName(int pProductID)
        {
            SdhProduct lProduct = SdlCache.Products.Find(p => p.ProductID == pProductID);
            return lProduct == null ? "" : lProduct.Name;
        }

        /// <summary>
        /// Same cached lookup as GetProductName, giving "" when the product is not in
        /// SdlCache.Products.
        /// </summary>
        public static string GetProductDescription(int pProductID)
        {
            SdhProduct lProduct = SdlCache.Products.Find(p => p.ProductID == pProductID);
            return lProduct == null ? "" : lProduct.Description;
        }

        public static string GetProductTypeName(int pProductID)
        {
            SdhProductType lType = getProductType(pProductID);
            return lType == null ? "" : lType.Name;
        }

        /// <summary>
        /// False both when the type is not 24-hour and when the product's type is not found.
        /// </summary>
        public static bool Is24Hours(int pProductID)
        {
            SdhProductType lType = getProductType(pProductID);
            return lType != null && lType.Is24Hours;
        }

        /// <summary>
        /// True only for a found type whose ProductTypeType is 2.
        /// </summary>
        public static bool IsConference(int pProductID)
        {
            SdhProductType lType = getProductType(pProductID);
            return lType != null && lType.IsConference;
        }

        /// <summary>
        /// Two lookups: first the type id the cache holds for the product, then the type with that
        /// id in SdlCache.ProductTypes. The result is null when no type matches.
        /// </summary>
        private static SdhProductType getProductType(int pProductID)
        {
            int lTypeID = SdlCache.GetProductTypeID(pProductID);
            return SdlCache.ProductTypes.Find(t => t.ProductTypeID == lTypeID);
        }
    }

    public partial class SdhProducts
    {
        public static List<SdhProduct> LoadAll()
        {
            return SdhProduct.LoadAll();
        }

        /// <summary>
        /// The product's stock over all storage areas (SdStockBalances).
        /// </summary>
        public static decimal GetCurrentBalanceInAllStorageAreas(int pProductID)
        {
            // ISNULL turns the SUM over no rows into 0, so a product with no balances gives 0.
            return Convert.ToDecimal(SdlCache.Scalar("SELECT ISNULL(SUM(Balance),0) FROM SdStockBalances WHERE ProductID=@ProductID", "@ProductID", pProductID));
        }

        /// <summary>
        /// The active products of category (product type) pCategoryID and sub-category
        /// pSubCategoryID (either below 1: any) whose name or description holds pSearchStr;
        /// smaller units only when pShowSmallerUnits.
        /// </summary>
        public static List<Structs.ProductsList> LoadProductsListStruct(int pCategoryID, int pSubCategoryID, bool pShowSmallerUnits, string pSearchStr)
        {
            // Each filter is added only when asked for: pCategoryID or pSubCategoryID above 0,
            // pShowSmallerUnits false (a null IsSmallerUnit counts as not smaller), and a
            // non-empty pSearchStr. The search text is wrapped in %, so "tea" matches any name or
            // description containing tea. All three parameters are passed every time, whether or
            // not the SQL uses them.
            return SdlCache.LoadList("SELECT P.ProductID,P.Name,P.Description,P.ProductTypeID,PT.Name,P.SubCategoryID,P.Price,P.StockItem,P.IsSmallerUnit,P.IsActive" +
                " FROM SdlProducts P LEFT JOIN SdlProductTypes PT ON PT.ProductTypeID=P.ProductTypeID WHERE P.IsActive=" + DatabaseHandler.SQLBoolean(true) +
                (pCategoryID > 0 ? " AND P.ProductTypeID=@CategoryID" : "") + (pSubCategoryID > 0 ? " AND P.SubCategoryID=@SubCategoryID" : "") +
                (pShowSmallerUnits ? "" : " AND (P.IsSmallerUnit IS NULL OR P.IsSmallerUnit=" + DatabaseHandler.SQLBoolean(false) + ")") +
                (string.IsNullOrEmpty(pSearchStr) ? "" : " AND (P.Name LIKE @Search OR P.Description LIKE @Search)") + " ORDER BY P.DispSequence,P.Name",
                (db, r) => new Structs.ProductsList
                {
                    ProductID = db.SQLGetId(r, 0), Name = db.SQLGetString(r, 1), Description = db.SQLGetString(r, 2), CategoryID = db.SQLGetId(r, 3),
                    CategoryName = db.SQLGetString(r, 4), SubCategoryID = db.SQLGetId(r, 5), Price = db.SQLGetDecimal(r, 6), StockItem = db.SQLGetBoolean(r, 7),
                    IsSmallerUnit = db.SQLGetBoolean(r, 8), IsActive = db.SQLGetBoolean(r, 9)
                }, "@CategoryID", pCategoryID, "@SubCategoryID", pSubCategoryID, "@Search", "%" + pSearchStr + "%");
        }

        /// <summary>
        /// The deleted (inactive) products, categories (product types) and sub-categories, each
        /// kind when asked for; products that are smaller units only with pIsSmallerUnits.
        /// </summary>
        public static List<Structs.DeletedProductsList> LoadDeletedProductsListStruct(bool pProduct, bool pCategory, bool pSubCategory, bool pIsSmallerUnits)
        {
            List<Structs.DeletedProductsList> lList = new List<Structs.DeletedProductsList>();
            // Every kind uses the same inactive test: IsActive equal to the database's false
            // value.
            string lInactive = "=" + DatabaseHandler.SQLBoolean(false);
            // lLoad runs a two-column (id, name) query and tags each row with the given Type text,
            // so all three kinds share one row shape.
            Func<string, string, List<Structs.DeletedProductsList>> lLoad = (sql, type) =>
                SdlCache.LoadList(sql, (db, r) => new Structs.DeletedProductsList { ID = db.SQLGetId(r, 0), Name = db.SQLGetString(r, 1), Type = type });
            if (pProduct)
            {
                // pIsSmallerUnits picks one set. True lists only smaller units; false lists only
                // products whose IsSmallerUnit is false or null, so the two sets are never mixed.
                lList.AddRange(lLoad("SELECT ProductID,Name FROM SdlProducts WHERE IsActive" + lInactive + " AND " + (pIsSmallerUnits ? "IsSmallerUnit=" + DatabaseHandler.SQLBoolean(true)
                    : "(IsSmallerUnit IS NULL OR IsSmallerUnit=" + DatabaseHandler.SQLBoolean(false) + ")") + " ORDER BY Name", "Product"));
            }
            if (pCategory)
            {
                lList.AddRange(lLoad("SELECT ProductTypeID,Name FROM SdlProductTypes WHERE IsActive" + lInactive + " ORDER BY Name", "Category"));
            }
            if (pSubCategory)
            {
                lList.AddRange(lLoad("SELECT SubCategoryID,Name FROM SdlSubCategories WHERE IsActive" + lInactive + " ORDER BY Name", "SubCategory"));
            }
            // Kinds come in the order products, categories, sub-categories, each sorted by Name.
            // With all three flags false the list is empty.
            return lList;
        }
    }
}
