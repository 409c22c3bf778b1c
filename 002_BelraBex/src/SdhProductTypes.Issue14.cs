using System.Collections.Generic;

namespace BelraBex
{
    public partial class SdhProductTypes
    {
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
