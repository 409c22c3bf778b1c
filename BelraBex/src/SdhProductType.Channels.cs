/*
 * Gives each product type a set of channel fields that are read lazily. The first access to any
 * wrapped property runs one query on SdlProductTypes by ProductTypeID and keeps the row in
 * mOnline. After that, gets and sets change memory only, until Save writes every one of these
 * fields back. SdhProductTypes resolves ids through SdlCache.GetProductType and turns a null
 * result into an empty name.
 */
using System;
using System.Linq;

namespace BelraBex
{
    /// <summary>
    /// What the channels show of a product type: its online texts, guests, display time and four
    /// images. Read from its SdlProductTypes row on first use.
    /// </summary>
    public partial class SdhProductType
    {
        private class Online
        {
            public string Description, ChildPolicy, VideoLink, InternetDescription;
            public int MaxPax;
            public DateTime DisplayDateTime;
            public bool AlwaysVisible;
            /// <summary>
            /// -1 marks a missing image. These ids and the other defaults hold when the type has no
            /// row.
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
                    // With no row, the fallback new Online() is kept, so the query runs at most
                    // once per object. DisplayDateTime then stays DateTime.MinValue and the texts
                    // stay null.
                    mOnline = SdlCache.LoadList("SELECT Description,ChildPolicy,VideoLink,InternetDescription,MaxPax,DisplayDateTime,AlwaysVisible,Image1ID,Image2ID,Image3ID,Image4ID FROM SdlProductTypes WHERE ProductTypeID=@ProductTypeID",
                        (db, r) => new Online
                        {
                            Description = db.SQLGetString(r, 0),
                            ChildPolicy = db.SQLGetString(r, 1),
                            VideoLink = db.SQLGetString(r, 2),
                            InternetDescription = db.SQLGetString(r, 3),
                            MaxPax = db.SQLGetZeroId(r, 4),
                            DisplayDateTime = db.SQLGetDateTime(r, 5),
                            AlwaysVisible = db.SQLGetBoolean(r, 6),
                            Image1ID = db.SQLGetId(r, 7),
                            Image2ID = db.SQLGetId(r, 8),
                            Image3ID = db.SQLGetId(r, 9),
                            Image4ID = db.SQLGetId(r, 10)
                        }, "@ProductTypeID", ProductTypeID).FirstOrDefault() ?? new Online();
                }
                return mOnline;
            }
        }

        public string Description { get { return online.Description; } set { online.Description = value; } }
        public string ChildPolicy { get { return online.ChildPolicy; } set { online.ChildPolicy = value; } }
        public string VideoLink { get { return online.VideoLink; } set { online.VideoLink = value; } }
        public string InternetDescription { get { return online.InternetDescription; } set { online.InternetDescription = value; } }
        public int MaxPax { get { return online.MaxPax; } set { online.MaxPax = value; } }
        public DateTime DisplayDateTime { get { return online.DisplayDateTime; } set { online.DisplayDateTime = value; } }
        public bool AlwaysVisible { get { return online.AlwaysVisible; } set { online.AlwaysVisible = value; } }
        public int Image1ID { get { return online.Image1ID; } set { online.Image1ID = value; } }
        public int Image2ID { get { return online.Image2ID; } set { online.Image2ID = value; } }
        public int Image3ID { get { return online.Image3ID; } set { online.Image3ID = value; } }
        public int Image4ID { get { return online.Image4ID; } set { online.Image4ID = value; } }

        /// <summary>
        /// Writes the online texts, guests, display time and images to its row; false when the
        /// product type is not stored.
        /// </summary>
        public bool Save()
        {
            // Reading online loads the row first if nothing was touched, so saving an untouched
            // type writes its stored values back unchanged.
            Online o = online;
            // DateTime.MinValue, the value of a DisplayDateTime that was never set or loaded, is
            // written as null; any other time is written as is. Only exactly one changed row gives
            // true, so an unstored ProductTypeID gives false.
            return Convert.ToInt32(SdlCache.Execute("UPDATE SdlProductTypes SET Description=@Description,ChildPolicy=@ChildPolicy,VideoLink=@VideoLink,InternetDescription=@InternetDescription,MaxPax=@MaxPax," +
                "DisplayDateTime=@DisplayDateTime,AlwaysVisible=@AlwaysVisible,Image1ID=@Image1ID,Image2ID=@Image2ID,Image3ID=@Image3ID,Image4ID=@Image4ID WHERE ProductTypeID=@ProductTypeID",
                "@Description", o.Description, "@ChildPolicy", o.ChildPolicy, "@VideoLink", o.VideoLink, "@InternetDescription", o.InternetDescription, "@MaxPax", o.MaxPax,
                "@DisplayDateTime", o.DisplayDateTime == DateTime.MinValue ? null : (object)o.DisplayDateTime, "@AlwaysVisible", o.AlwaysVisible,
                "@Image1ID", o.Image1ID, "@Image2ID", o.Image2ID, "@Image3ID", o.Image3ID, "@Image4ID", o.Image4ID, "@ProductTypeID", ProductTypeID)) == 1;
        }
    }

    /// <summary>
    /// Product types of SdlCache by id.
    /// </summary>
    public partial class SdhProductTypes
    {
        public static SdhProductType getProductType(int pProductTypeID)
        {
            return SdlCache.GetProductType(pProductTypeID);
        }

        /// <summary>
        /// The product type's name, or "" for one not in SdlCache.ProductTypes.
        /// </summary>
        public static string getName(int pProductTypeID)
        {
            SdhProductType lType = getProductType(pProductTypeID);
            return lType == null ? "" : lType.Name;
        }
    }
}
