using System;
using System.Collections.Generic;
using System.Linq;
using DatabaseHandlers;

namespace BelraBex
{
    public partial class SdhProduct
    {
        public SdhProduct()
        {
        }

        /// <summary>
        /// The product pProductID as SdlProducts holds it; a new product of type pProductTypeID
        /// (ProductID -1, active) when pProductID is below 1 or not stored.
        /// </summary>
        public SdhProduct(int pProductTypeID, int pProductID)
        {
            SdhProduct lProduct = pProductID > 0 ? SdhProducts.GetProduct(pProductID) : null;
            if (lProduct == null)
            {
                ProductID = -1;
                ProductTypeID = pProductTypeID;
                IsActive = true;
                return;
            }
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
            object lPrice = SdlCache.Scalar("SELECT TOP 1 D.UnitPrice FROM SdGoodsReceivedDetails D LEFT JOIN SdGoodsReceived R ON R.OrderNumber=D.OrderNumber" +
                " WHERE D.ProductID=@ProductID ORDER BY R.DateReceived DESC, D.GoodsReceivedDetailID DESC", "@ProductID", pProductID);
            return lPrice == null ? 0 : Convert.ToDecimal(lPrice);
        }

        /// <summary>
        /// True when products of the product type exist.
        /// </summary>
        public static bool CheckProductsOnProductType(int pProductTypeID)
        {
            return Convert.ToInt32(SdlCache.Scalar("SELECT COUNT(*) FROM SdlProducts WHERE ProductTypeID=@ProductTypeID", "@ProductTypeID", pProductTypeID)) > 0;
        }

        /// <summary>
        /// The products in their display sequence (then name).
        /// </summary>
        public static List<Structs.ProductDisplaySequence> GetProductDisplaySequences()
        {
            return SdlCache.LoadList("SELECT ProductID,ProductTypeID,Name,DispSequence FROM SdlProducts ORDER BY DispSequence,Name",
                (db, r) => new Structs.ProductDisplaySequence { ProductID = db.SQLGetId(r, 0), ProductTypeID = db.SQLGetId(r, 1), Name = db.SQLGetString(r, 2), DisplaySequence = db.SQLGetZeroId(r, 3) });
        }

        /// <summary>
        /// Puts the product at display place pIndex; false when it is not stored.
        /// </summary>
        public static bool SetProductSequence(int pProductID, int pIndex)
        {
            return SdlCache.Execute("UPDATE SdlProducts SET DispSequence=@Index WHERE ProductID=@ProductID", "@Index", pIndex, "@ProductID", pProductID) == 1;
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
            return Convert.ToDecimal(SdlCache.Scalar("SELECT ISNULL(SUM(Balance),0) FROM SdStockBalances WHERE ProductID=@ProductID", "@ProductID", pProductID));
        }

        /// <summary>
        /// The active products of category (product type) pCategoryID and sub-category
        /// pSubCategoryID (either below 1: any) whose name or description holds pSearchStr;
        /// smaller units only when pShowSmallerUnits.
        /// </summary>
        public static List<Structs.ProductsList> LoadProductsListStruct(int pCategoryID, int pSubCategoryID, bool pShowSmallerUnits, string pSearchStr)
        {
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
            string lInactive = "=" + DatabaseHandler.SQLBoolean(false);
            Func<string, string, List<Structs.DeletedProductsList>> lLoad = (sql, type) =>
                SdlCache.LoadList(sql, (db, r) => new Structs.DeletedProductsList { ID = db.SQLGetId(r, 0), Name = db.SQLGetString(r, 1), Type = type });
            if (pProduct)
            {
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
            return lList;
        }
    }
}
