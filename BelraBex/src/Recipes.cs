using System;
using System.Collections.Generic;

namespace BelraBex
{
    /// <summary>
    /// Recipes (SdlRecipes): the products (ProductID) a recipe product (Recipe_ProductID) is made
    /// of, each line in force from DateEffective.
    /// </summary>
    public partial class Recipes
    {
        /// <summary>
        /// The recipe products that hold pProductID in a line in force on pForDate.
        /// </summary>
        public static List<SdhProduct> LoadRecipeProductsContainingProduct(int pProductID, DateTime pForDate)
        {
            List<int> lIDs = SdlCache.LoadList("SELECT DISTINCT Recipe_ProductID FROM SdlRecipes WHERE ProductID=@ProductID AND (DateEffective IS NULL OR DateEffective<=@Date)",
                (db, r) => db.SQLGetId(r, 0), "@ProductID", pProductID, "@Date", pForDate);
            return SdhProduct.LoadAll().FindAll(p => lIDs.Contains(p.ProductID));
        }
    }
}
