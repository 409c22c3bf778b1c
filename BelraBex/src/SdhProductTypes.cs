using System.Collections.Generic;

namespace BelraBex
{
    public partial class SdhProductTypes
    {
        /// <summary>
        /// The active sub-categories of a category (a product type).
        /// </summary>
        public static List<Structs.ComboStruct> GetSubCategories(int pCategoryID)
        {
            return SdlCache.LoadList("SELECT SubCategoryID,Name FROM SdlSubCategories WHERE CategoryID=@ID AND IsActive=@Yes ORDER BY DispSequence,Name",
                (db, r) => new Structs.ComboStruct { ID = db.SQLGetId(r, 0), Text = db.SQLGetString(r, 1) }, "@ID", pCategoryID, "@Yes", true);
        }

        /// <summary>
        /// The active categories (product types other than rooms); for a stock check
        /// (pCheckStorageAreaID above 0) only those holding stock items.
        /// </summary>
        public static List<Structs.ComboStruct> GetCategories(int pCheckStorageAreaID)
        {
            return SdlCache.LoadList("SELECT T.ProductTypeID,T.Name FROM SdlProductTypes T WHERE T.IsActive=@Yes AND T.ProductTypeType<>@Room" +
                (pCheckStorageAreaID > 0 ? " AND EXISTS (SELECT 1 FROM SdlProducts P WHERE P.ProductTypeID=T.ProductTypeID AND P.StockItem=@Yes)" : "") + " ORDER BY T.Name",
                (db, r) => new Structs.ComboStruct { ID = db.SQLGetId(r, 0), Text = db.SQLGetString(r, 1) }, "@Yes", true, "@Room", (int)Enums.ProductTypeType.Room);
        }

        /// <summary>
        /// Every product type (only the room types with pAccomOnly) with its number of products.
        /// </summary>
        public static List<Structs.ProductTypeInfo> GetProductTypesInfo(bool pAccomOnly)
        {
            return SdlCache.LoadList("SELECT T.ProductTypeID,T.Name,T.ProductTypeType,T.IsActive,(SELECT COUNT(*) FROM SdlProducts P WHERE P.ProductTypeID=T.ProductTypeID) FROM SdlProductTypes T" +
                (pAccomOnly ? " WHERE T.ProductTypeType=@Room" : "") + " ORDER BY T.Name",
                (db, r) => new Structs.ProductTypeInfo { ProductTypeID = db.SQLGetId(r, 0), Name = db.SQLGetString(r, 1), ProductTypeType = db.SQLGetZeroId(r, 2), IsActive = db.SQLGetBoolean(r, 3), Products = db.SQLGetZeroId(r, 4) },
                "@Room", (int)Enums.ProductTypeType.Room);
        }

        /// <summary>
        /// The product types of SdlCache, only the active ones with pActiveOnly and only rooms
        /// (accommodation) with pAccommodationOnly.
        /// </summary>
        public static List<SdhProductType> GetProductTypes(bool pActiveOnly, bool pAccommodationOnly)
        {
            return SdlCache.ProductTypes.FindAll(t => (!pActiveOnly || t.IsActive) && (!pAccommodationOnly || t.IsAccommodation));
        }

        /// <summary>
        /// Reads the product types again from the database.
        /// </summary>
        public static bool Reload()
        {
            SdlCache.ReloadProductTypes();
            return SdlCache.ProductTypes != null;
        }
    }
}
