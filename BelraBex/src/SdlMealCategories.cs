using System.Collections.Generic;

namespace BelraBex
{
    /// <summary>
    /// A meal category of SdlMealCategories (breakfast, lunch, ...), which SdlProducts.MealCategoryID
    /// refers to.
    /// </summary>
    public class SdlMealCategory
    {
        public int MealCategoryID { get; set; }
        public string Description { get; set; }
        public bool IsActive { get; set; }

        public static List<SdlMealCategory> LoadAll()
        {
            return SdlCache.LoadList("SELECT MealCategoryID,Description,IsActive FROM SdlMealCategories ORDER BY MealCategoryID",
                (db, r) => new SdlMealCategory
                {
                    MealCategoryID = db.SQLGetId(r, 0),
                    Description = db.SQLGetString(r, 1),
                    IsActive = db.SQLGetBoolean(r, 2)
                });
        }
    }

    public class SdlMealCategories
    {
        /// <summary>
        /// The description of the meal category, or "" for one not in SdlCache.MealCategories.
        /// </summary>
        public static string GetMealDescription(int pMealCategoryID)
        {
            SdlMealCategory lCategory = SdlCache.MealCategories.Find(m => m.MealCategoryID == pMealCategoryID);
            return lCategory == null ? "" : lCategory.Description;
        }
    }
}
