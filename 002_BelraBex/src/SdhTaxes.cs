using System.Collections.Generic;

namespace BelraBex
{
    /// <summary>
    /// The taxes charged on the products of a product type (SdlProductTypeTaxes).
    /// </summary>
    public partial class SdhTaxes
    {
        public static List<int> GetTaxIDs(int pProductTypeID)
        {
            return SdlCache.LoadList("SELECT TaxID FROM SdlProductTypeTaxes WHERE ProductTypeID=@ProductTypeID ORDER BY TaxID", (db, r) => db.SQLGetId(r, 0), "@ProductTypeID", pProductTypeID);
        }
    }
}
