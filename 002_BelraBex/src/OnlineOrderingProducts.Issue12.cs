using System;
using System.Collections.Generic;
using DatabaseHandlers;

namespace BelraBex
{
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

    public partial class OnlineOrderingProducts
    {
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
}
