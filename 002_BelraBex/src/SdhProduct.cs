using System;
using System.Collections.Generic;
using System.Data;
using DatabaseHandlers;
using DatabaseHandlers.DatabaseInterface;
using SBase;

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
                    return db.ExecuteNonQuery() == 1;
                }
            }
            catch (Exception ex)
            {
                Utils.WriteLog(ex, Utils.LogType.DataAccess);
                throw new Exception("Could not update the status of ProductID=" + pProductID.ToString(), ex);
            }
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

        public static bool Is24Hours(int pProductID)
        {
            SdhProductType lType = getProductType(pProductID);
            return lType != null && lType.Is24Hours;
        }

        public static bool IsConference(int pProductID)
        {
            SdhProductType lType = getProductType(pProductID);
            return lType != null && lType.IsConference;
        }

        private static SdhProductType getProductType(int pProductID)
        {
            int lTypeID = SdlCache.GetProductTypeID(pProductID);
            return SdlCache.ProductTypes.Find(t => t.ProductTypeID == lTypeID);
        }
    }
}
