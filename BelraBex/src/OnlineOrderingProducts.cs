using System;
using System.Collections.Generic;
using DatabaseHandlers;

namespace BelraBex
{
    /// <summary>
    /// A modifier a product can be sold with (SdlProductModifiers).
    /// </summary>
    public class SellingOptions
    {
        public int ModifierID { get; set; }
        public int ProductID { get; set; }
        public string Name { get; set; }
        public decimal Price { get; set; }
    }

    /// <summary>
    /// A product of the online catalogue: a sales product of SdlProducts with its row in
    /// OnlineOrderingProducts, whose name, description and price (when set) stand for the
    /// product's own online. Image is the picture as base64, loaded only when asked for.
    /// </summary>
    public partial class OnlineOrderingProduct
    {
        public struct SelectedOnlineOrderCategories
        {
            public int CategoryID { get; set; }
            public string Name { get; set; }
            public bool Selected { get; set; }
        }

        public struct EditedOnlineOrderingProductModel
        {
            public int ProductID { get; set; }
            public string Name { get; set; }
            public string Description { get; set; }
            public decimal Price { get; set; }
            public int DispSequence { get; set; }
        }

        public int ProductID { get; set; }
        public int CategoryID { get; set; }
        public int SubCategoryID { get; set; }
        public string Name { get; set; }
        public string Description { get; set; }
        public decimal Price { get; set; }
        public bool IsActive { get; set; }
        public int DispSequence { get; set; }
        public string Image { get; set; }

        /// <summary>
        /// The active sales categories, each marked when the POS terminal sells it (SdPosTerminalCategories).
        /// </summary>
        public static List<SelectedOnlineOrderCategories> GetOnlineOrderingSelectedCategories(int pTerminalID)
        {
            return SdlCache.LoadList("SELECT PT.ProductTypeID, PT.Name, (SELECT COUNT(*) FROM SdPosTerminalCategories TC WHERE TC.CategoryID=PT.ProductTypeID AND TC.POSTerminalID=@TerminalID)" +
                " FROM SdlProductTypes PT WHERE PT.ProductTypeType=1 AND PT.IsActive=" + DatabaseHandler.SQLBoolean(true) + " ORDER BY PT.Name",
                (db, r) => new SelectedOnlineOrderCategories { CategoryID = db.SQLGetId(r, 0), Name = db.SQLGetString(r, 1), Selected = Convert.ToInt32(r.GetValue(2)) > 0 },
                "@TerminalID", pTerminalID);
        }

        /// <summary>
        /// Saves the online name, description, price and display sequence of a product, putting
        /// it in the online catalogue (active) when it is not there yet. False for an unknown product.
        /// </summary>
        public static bool SaveOnlineOrderingProductChange(EditedOnlineOrderingProductModel pProduct)
        {
            if (SdlCache.Scalar("SELECT ProductID FROM SdlProducts WHERE ProductID=@ID", "@ID", pProduct.ProductID) == null)
            {
                return false;
            }
            object[] lParams = { "@ID", pProduct.ProductID, "@Name", pProduct.Name ?? "", "@Description", pProduct.Description ?? "", "@Price", pProduct.Price, "@Sequence", pProduct.DispSequence };
            if (SdlCache.Execute("UPDATE OnlineOrderingProducts SET Name=@Name, Description=@Description, Price=@Price, DispSequence=@Sequence WHERE ProductID=@ID", lParams) == 0)
            {
                SdlCache.Execute("INSERT INTO OnlineOrderingProducts (ProductID, Name, Description, Price, DispSequence, IsActive) VALUES (@ID, @Name, @Description, @Price, @Sequence, " +
                    DatabaseHandler.SQLBoolean(true) + ")", lParams);
            }
            return true;
        }

        /// <summary>
        /// Takes the product off the online store (pDeactivate) or puts it back; false when it is
        /// not in the online catalogue.
        /// </summary>
        public static bool DeactivateOnlineOrderingProduct(bool pDeactivate, EditedOnlineOrderingProductModel pProduct)
        {
            return SdlCache.Execute("UPDATE OnlineOrderingProducts SET IsActive=" + DatabaseHandler.SQLBoolean(!pDeactivate) + " WHERE ProductID=@ID", "@ID", pProduct.ProductID) > 0;
        }

        /// <summary>
        /// The active modifiers of the product, by name.
        /// </summary>
        public static List<SellingOptions> GetProductModifiers(int pProductID)
        {
            return SdlCache.LoadList("SELECT ModifierID, ProductID, Name, Price FROM SdlProductModifiers WHERE ProductID=@ID AND IsActive=" + DatabaseHandler.SQLBoolean(true) + " ORDER BY Name",
                (db, r) => new SellingOptions { ModifierID = db.SQLGetId(r, 0), ProductID = db.SQLGetId(r, 1), Name = db.SQLGetString(r, 2), Price = db.SQLGetDecimal(r, 3) },
                "@ID", pProductID);
        }
    }

    /// <summary>
    /// The online catalogue and the display sequence of its categories and sub-categories
    /// (OnlineOrderingDisplaySequences: a category row has SubCategoryID 0). A category is a
    /// sales product type (ProductTypeType 1).
    /// </summary>
    public partial class OnlineOrderingProducts
    {
        public struct OnlineOrderingCategory
        {
            public int CategoryID { get; set; }
            public int SubCategoryID { get; set; }
            public string Name { get; set; }
            public int DispSequence { get; set; }
        }

        /// <summary>
        /// The online catalogue in display sequence: the active products, or all with pViewInactive;
        /// with their pictures when pImages.
        /// </summary>
        public static List<OnlineOrderingProduct> LoadOnlineOrderingProducts(bool pImages, bool pViewInactive)
        {
            return SdlCache.LoadList("SELECT P.ProductID, P.ProductTypeID, P.SubCategoryID, ISNULL(NULLIF(O.Name,''),P.Name), ISNULL(NULLIF(O.Description,''),P.Description), ISNULL(O.Price,P.Price)," +
                " O.IsActive, O.DispSequence" + (pImages ? ", O.Image" : "") + " FROM OnlineOrderingProducts O INNER JOIN SdlProducts P ON P.ProductID=O.ProductID" +
                (pViewInactive ? "" : " WHERE O.IsActive=" + DatabaseHandler.SQLBoolean(true)) + " ORDER BY O.DispSequence, P.Name",
                (db, r) => new OnlineOrderingProduct
                {
                    ProductID = db.SQLGetId(r, 0),
                    CategoryID = db.SQLGetId(r, 1),
                    SubCategoryID = db.SQLGetId(r, 2),
                    Name = db.SQLGetString(r, 3),
                    Description = db.SQLGetString(r, 4),
                    Price = db.SQLGetDecimal(r, 5),
                    IsActive = db.SQLGetBoolean(r, 6),
                    DispSequence = r.IsDBNull(7) ? 0 : Convert.ToInt32(r.GetValue(7)),
                    Image = pImages && !r.IsDBNull(8) ? Convert.ToBase64String((byte[])r.GetValue(8)) : null
                });
        }

        /// <summary>
        /// The active sales categories by name.
        /// </summary>
        public static List<OnlineOrderingCategory> LoadOnlineOrderingProductCategories()
        {
            return loadCategories("", " ORDER BY PT.Name");
        }

        /// <summary>
        /// The active sales categories in their online display sequence.
        /// </summary>
        public static List<OnlineOrderingCategory> LoadOnlineOrderingDisplaySequenceCategories()
        {
            return loadCategories("", " ORDER BY 4, PT.Name");
        }

        /// <summary>
        /// The categories the online store shows: those with an active online product, in display sequence.
        /// </summary>
        public static List<OnlineOrderingCategory> LoadOnlineOrderingProductCategoriesDisplay()
        {
            return loadCategories(" AND PT.ProductTypeID IN (SELECT P.ProductTypeID FROM SdlProducts P INNER JOIN OnlineOrderingProducts O ON O.ProductID=P.ProductID WHERE O.IsActive=" +
                DatabaseHandler.SQLBoolean(true) + ")", " ORDER BY 4, PT.Name");
        }

        /// <summary>
        /// The active sub-categories of the category pSubCategoryID names, in their online display sequence.
        /// </summary>
        public static List<OnlineOrderingCategory> getSubCategoryItems(int pSubCategoryID)
        {
            return SdlCache.LoadList("SELECT S.CategoryID, S.SubCategoryID, S.Name, ISNULL((SELECT TOP 1 D.DispSequence FROM OnlineOrderingDisplaySequences D WHERE D.SubCategoryID=S.SubCategoryID), 0)" +
                " FROM SdlSubCategories S WHERE S.CategoryID=@ID AND S.IsActive=" + DatabaseHandler.SQLBoolean(true) + " ORDER BY 4, S.Name",
                (db, r) => new OnlineOrderingCategory { CategoryID = db.SQLGetId(r, 0), SubCategoryID = db.SQLGetId(r, 1), Name = db.SQLGetString(r, 2), DispSequence = Convert.ToInt32(r.GetValue(3)) },
                "@ID", pSubCategoryID);
        }

        private static List<OnlineOrderingCategory> loadCategories(string pAnd, string pOrder)
        {
            return SdlCache.LoadList("SELECT PT.ProductTypeID, 0, PT.Name, ISNULL((SELECT TOP 1 D.DispSequence FROM OnlineOrderingDisplaySequences D WHERE D.CategoryID=PT.ProductTypeID AND D.SubCategoryID=0), 0)" +
                " FROM SdlProductTypes PT WHERE PT.ProductTypeType=1 AND PT.IsActive=" + DatabaseHandler.SQLBoolean(true) + pAnd + pOrder,
                (db, r) => new OnlineOrderingCategory { CategoryID = db.SQLGetId(r, 0), SubCategoryID = 0, Name = db.SQLGetString(r, 2), DispSequence = Convert.ToInt32(r.GetValue(3)) });
        }

        public struct SaveCategories
        {
            public int CategoryID { get; set; }
            public int SubCategoryID { get; set; }
            public int DispSequence { get; set; }
        }

        /// <summary>
        /// Saves the online name, description, price, display sequence, state and picture of each
        /// product of the catalogue (putting it in when it is not there). False for an unknown product.
        /// </summary>
        public static bool SaveProductsList(List<OnlineOrderingProduct> pProduct)
        {
            foreach (OnlineOrderingProduct lProduct in pProduct)
            {
                if (!OnlineOrderingProduct.SaveOnlineOrderingProductChange(new OnlineOrderingProduct.EditedOnlineOrderingProductModel
                    { ProductID = lProduct.ProductID, Name = lProduct.Name, Description = lProduct.Description, Price = lProduct.Price, DispSequence = lProduct.DispSequence }))
                {
                    return false;
                }
                SdlCache.Execute("UPDATE OnlineOrderingProducts SET IsActive=@Active" + (lProduct.Image == null ? "" : ",Image=@Image") + " WHERE ProductID=@ID",
                    "@Active", lProduct.IsActive, "@Image", lProduct.Image == null ? null : Convert.FromBase64String(lProduct.Image), "@ID", lProduct.ProductID);
            }
            return true;
        }

        /// <summary>
        /// The online display sequence of the categories.
        /// </summary>
        public static bool SaveDisplaySequenceCategories(List<SaveCategories> pCategoryDisplay)
        {
            foreach (SaveCategories lCategory in pCategoryDisplay)
            {
                saveSequence(lCategory.CategoryID, 0, lCategory.DispSequence);
            }
            return true;
        }

        /// <summary>
        /// The online display sequence of the sub-categories.
        /// </summary>
        public static bool SaveDisplaySequenceSubCategories(List<SaveCategories> pSubCategoryDisplay)
        {
            foreach (SaveCategories lCategory in pSubCategoryDisplay)
            {
                saveSequence(lCategory.CategoryID, lCategory.SubCategoryID, lCategory.DispSequence);
            }
            return true;
        }

        static void saveSequence(int pCategoryID, int pSubCategoryID, int pSequence)
        {
            object[] lParams = { "@C", pCategoryID, "@S", pSubCategoryID, "@Seq", pSequence };
            if (SdlCache.Execute("UPDATE OnlineOrderingDisplaySequences SET DispSequence=@Seq WHERE CategoryID=@C AND SubCategoryID=@S", lParams) == 0)
            {
                SdlCache.Execute("INSERT INTO OnlineOrderingDisplaySequences (CategoryID,SubCategoryID,DispSequence) VALUES (@C,@S,@Seq)", lParams);
            }
        }
    }

    public partial class OnlineOrderingProduct
    {
        /// <summary>
        /// A product added from the online catalogue: a new sales product of the category
        /// (CategoryID, a product type) and sub-category, with its online picture (base64).
        /// </summary>
        public class OnlineOrderingProd
        {
            public int CategoryID { get; set; }
            public int SubCategoryID { get; set; }
            public string Name { get; set; }
            public string Description { get; set; }
            public decimal Price { get; set; }
            public string Image { get; set; }
        }

        /// <summary>
        /// Makes the product (SdlProducts) and puts it in the online catalogue, active; its ProductID.
        /// </summary>
        public static int SaveAddedProd(OnlineOrderingProd pProduct)
        {
            int lID = SdlCache.NewID("SdlProducts", "ProductID");
            SdlCache.Execute("INSERT INTO SdlProducts (ProductID,ProductTypeID,SubCategoryID,Name,Description,Price,IsActive) VALUES (@ID,@Type,@Sub,@Name,@Description,@Price,@Yes)",
                "@ID", lID, "@Type", pProduct.CategoryID, "@Sub", SdhReservation.Id(pProduct.SubCategoryID), "@Name", pProduct.Name, "@Description", pProduct.Description, "@Price", pProduct.Price, "@Yes", true);
            SdlCache.Execute("INSERT INTO OnlineOrderingProducts (ProductID,Name,Description,Price,IsActive,DispSequence,Image) VALUES (@ID,@Name,@Description,@Price,@Yes,0,@Image)",
                "@ID", lID, "@Name", pProduct.Name, "@Description", pProduct.Description, "@Price", pProduct.Price, "@Yes", true,
                "@Image", string.IsNullOrEmpty(pProduct.Image) ? null : Convert.FromBase64String(pProduct.Image));
            return lID;
        }

        /// <summary>
        /// The POS terminal sells exactly the categories marked Selected.
        /// </summary>
        public static bool SaveCategoryToTerminal(List<Structs.CategoryStoragePrinter> pCat, int pTerminalID)
        {
            SdlCache.Execute("DELETE FROM SdPosTerminalCategories WHERE POSTerminalID=@T", "@T", pTerminalID);
            foreach (Structs.CategoryStoragePrinter lCategory in pCat.FindAll(c => c.Selected))
            {
                SdlCache.Execute("INSERT INTO SdPosTerminalCategories (POSTerminalID,CategoryID) VALUES (@T,@C)", "@T", pTerminalID, "@C", lCategory.CategoryID);
            }
            return true;
        }
    }
}
