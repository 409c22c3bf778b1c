using System.Collections.Generic;
using System;

namespace BelraBex
{
    /// <summary>
    /// The taxes charged on the products of a product type (SdlProductTypeTaxes).
    /// A reservation may carry its own selection of taxes (SxReservationTaxes) in place of its
    /// product type's.
    /// </summary>
    public partial class SdhTaxes
    {
        public static List<int> GetTaxIDs(int pProductTypeID)
        {
            return SdlCache.LoadList("SELECT TaxID FROM SdlProductTypeTaxes WHERE ProductTypeID=@ProductTypeID ORDER BY TaxID", (db, r) => db.SQLGetId(r, 0), "@ProductTypeID", pProductTypeID);
        }

        public static List<int> GetReservationTaxIDs(int pResID)
        {
            return SdlCache.LoadList("SELECT TaxID FROM SxReservationTaxes WHERE ReservationID=@ResID ORDER BY TaxID", (db, r) => db.SQLGetId(r, 0), "@ResID", pResID);
        }

        public static bool ReservervationTaxIDsSelected(int pResID)
        {
            return Convert.ToInt32(SdlCache.Scalar("SELECT COUNT(*) FROM SxReservationTaxes WHERE ReservationID=@ResID", "@ResID", pResID)) > 0;
        }

        /// <summary>
        /// Every tax, selected where the reservation's own selection (or, without one, the product
        /// type) has it.
        /// </summary>
        public static List<Structs.TaxInfo> GetTaxInfos(int pProductTypeID, int pReservationID)
        {
            List<int> lSelected = ReservervationTaxIDsSelected(pReservationID) ? GetReservationTaxIDs(pReservationID) : GetTaxIDs(pProductTypeID);
            return SdlCache.LoadList("SELECT TaxID,Name,IsDefault FROM SdlTaxes ORDER BY TaxID",
                (db, r) => new Structs.TaxInfo { TaxID = db.SQLGetId(r, 0), Name = db.SQLGetString(r, 1), IsDefault = db.SQLGetBoolean(r, 2), Selected = lSelected.Contains(db.SQLGetId(r, 0)) });
        }

        /// <summary>
        /// The taxes charged on the levy (SdlLevyTaxes).
        /// </summary>
        public static List<int> GetLevyTaxIDs(int pLevyID)
        {
            return SdlCache.LoadList("SELECT TaxID FROM SdlLevyTaxes WHERE LevyID=@LevyID ORDER BY TaxID", (db, r) => db.SQLGetId(r, 0), "@LevyID", pLevyID);
        }
    }
}
