/*
 * Gives each product a set of channel fields that are read lazily. The first access to any wrapped
 * property runs one query on SdlProducts by ProductID and keeps the row in mOnline, so later gets
 * and sets change memory only. Save writes back just the four image ids, so changes to IsHidden,
 * OwnWebsiteProduct, DisplaySequence or Price stay in memory. GetProduct searches the cached
 * SdlCache.Products list, not the database.
 */
using System;
using System.Linq;

namespace BelraBex
{
    /// <summary>
    /// What the channels show of a product: its place, price, whether the own website sells it
    /// and four images. Read from its SdlProducts row on first use.
    /// </summary>
    public partial class SdhProduct
    {
        private class Online
        {
            public bool IsHidden, OwnWebsiteProduct;
            public int DisplaySequence;
            public decimal Price;
            /// <summary>
            /// When no row is found these -1 defaults hold, so an unstored product reads as having
            /// no images while the other fields read false or 0.
            /// </summary>
            public int Image1ID = -1, Image2ID = -1, Image3ID = -1, Image4ID = -1;
        }

        private Online mOnline;

        private Online online
        {
            get
            {
                if (mOnline == null)
                {
                    // FirstOrDefault takes the row if there is one. With no row, the fallback new
                    // Online() keeps the defaults, and because mOnline is then set, this object
                    // never repeats the query.
                    mOnline = SdlCache.LoadList("SELECT IsHidden,OwnWebsiteProduct,DispSequence,Price,Image1ID,Image2ID,Image3ID,Image4ID FROM SdlProducts WHERE ProductID=@ProductID",
                        (db, r) => new Online
                        {
                            IsHidden = db.SQLGetBoolean(r, 0),
                            OwnWebsiteProduct = db.SQLGetBoolean(r, 1),
                            DisplaySequence = db.SQLGetZeroId(r, 2),
                            Price = db.SQLGetDecimal(r, 3),
                            Image1ID = db.SQLGetId(r, 4),
                            Image2ID = db.SQLGetId(r, 5),
                            Image3ID = db.SQLGetId(r, 6),
                            Image4ID = db.SQLGetId(r, 7)
                        }, "@ProductID", ProductID).FirstOrDefault() ?? new Online();
                }
                return mOnline;
            }
        }

        public bool IsHidden { get { return online.IsHidden; } set { online.IsHidden = value; } }
        public bool OwnWebsiteProduct { get { return online.OwnWebsiteProduct; } set { online.OwnWebsiteProduct = value; } }
        public int DisplaySequence { get { return online.DisplaySequence; } set { online.DisplaySequence = value; } }
        public decimal Price { get { return online.Price; } set { online.Price = value; } }
        public int Image1ID { get { return online.Image1ID; } set { online.Image1ID = value; } }
        public int Image2ID { get { return online.Image2ID; } set { online.Image2ID = value; } }
        public int Image3ID { get { return online.Image3ID; } set { online.Image3ID = value; } }
        public int Image4ID { get { return online.Image4ID; } set { online.Image4ID = value; } }

        /// <summary>
        /// Writes the product's images to its row; false when the product is not stored.
        /// </summary>
        public bool Save()
        {
            // Reading online here loads the row first if no property was touched, so an untouched
            // product writes back the ids it already has.
            Online o = online;
            // True only when exactly one row changed; a ProductID with no row changes none and
            // gives false.
            return Convert.ToInt32(SdlCache.Execute("UPDATE SdlProducts SET Image1ID=@Image1ID,Image2ID=@Image2ID,Image3ID=@Image3ID,Image4ID=@Image4ID WHERE ProductID=@ProductID",
                "@Image1ID", o.Image1ID, "@Image2ID", o.Image2ID, "@Image3ID", o.Image3ID, "@Image4ID", o.Image4ID, "@ProductID", ProductID)) == 1;
        }
    }

    public partial class SdhProducts
    {
        /// <summary>
        /// The product of SdlCache.Products, or null.
        /// </summary>
        public static SdhProduct GetProduct(int pProductID)
        {
            return SdlCache.Products.Find(p => p.ProductID == pProductID);
        }
    }
}
