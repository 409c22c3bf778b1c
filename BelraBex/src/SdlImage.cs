using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Runtime.Serialization;
using BelraBex.Views;
using System.Linq;
using CurrencyCodes;

namespace BelraBex
{
    /// <summary>
    /// A picture of SdImages: a room type's or product's image, the venue's logo or one of its
    /// gallery images, with the tag a channel gave it (BDCTagID).
    /// </summary>
    [DataContract]
    public partial class SdlImage
    {
        [DataMember]
        public int ImageID { get; set; } = -1;
        [DataMember]
        public int BDCTagID { get; set; }
        [DataMember]
        public bool IsMain { get; set; }
        [DataMember]
        public bool IsGalleryImage { get; set; }

        public Image Image { get; set; }

        /// <summary>
        /// The image at most 150 pixels wide.
        /// </summary>
        public Image ImageThumb
        {
            get
            {
                if (Image == null || Image.Width <= 150)
                    return Image;
                return new Bitmap(Image, 150, Math.Max(1, Image.Height * 150 / Image.Width));
            }
        }

        /// <summary>
        /// The image as base-64 PNG, as the web API carries it (the only form of it in JSON).
        /// </summary>
        [DataMember]
        public string Base64Image
        {
            get { return Image.ToBase64String(); }
            set { Image = value.Base64StringToBitmap(); }
        }

        public SdlImage()
        {
        }

        /// <summary>
        /// The stored image; an empty one for an id not stored (such as -1).
        /// </summary>
        public SdlImage(int pImageID)
        {
            List<SdlImage> lImages = load("ImageID=@ImageID", "@ImageID", pImageID);
            if (lImages.Count > 0)
            {
                ImageID = lImages[0].ImageID;
                BDCTagID = lImages[0].BDCTagID;
                IsMain = lImages[0].IsMain;
                IsGalleryImage = lImages[0].IsGalleryImage;
                Image = lImages[0].Image;
            }
        }

        /// <summary>
        /// Stores the image: a new row when it has no id yet, else its row.
        /// </summary>
        public bool Save()
        {
            byte[] lBytes = ImageExtensions.ToBytes(Image);
            if (ImageID > 0 && Convert.ToInt32(SdlCache.Scalar("SELECT COUNT(*) FROM SdImages WHERE ImageID=@ImageID", "@ImageID", ImageID)) > 0)
            {
                SdlCache.Execute("UPDATE SdImages SET Image=@Image,BDCTagID=@BDCTagID,IsMain=@IsMain,IsGalleryImage=@IsGalleryImage WHERE ImageID=@ImageID",
                    "@Image", lBytes, "@BDCTagID", BDCTagID, "@IsMain", IsMain, "@IsGalleryImage", IsGalleryImage, "@ImageID", ImageID);
            }
            else
            {
                ImageID = SdlSequence.GetNextValue("SdImages");
                SdlCache.Execute("INSERT INTO SdImages (ImageID,Image,BDCTagID,IsMain,IsGalleryImage) VALUES (@ImageID,@Image,@BDCTagID,@IsMain,@IsGalleryImage)",
                    "@ImageID", ImageID, "@Image", lBytes, "@BDCTagID", BDCTagID, "@IsMain", IsMain, "@IsGalleryImage", IsGalleryImage);
            }
            return true;
        }

        public bool Delete()
        {
            return Convert.ToInt32(SdlCache.Execute("DELETE FROM SdImages WHERE ImageID=@ImageID", "@ImageID", ImageID)) == 1;
        }

        public static SdlImage Map(SPMS2CRS.SdlImage.ImageStruct pImage)
        {
            return new SdlImage { ImageID = pImage.TagID, BDCTagID = pImage.Tag2ID, IsMain = pImage.IsMain, Image = pImage.Image };
        }

        /// <summary>
        /// The stored image, or null for an id not stored.
        /// </summary>
        public static Image GetBitmap(int pImageID)
        {
            return pImageID <= 0 ? null : new SdlImage(pImageID).Image;
        }

        public static List<SdlImage> LoadGalleryImages()
        {
            return load("IsGalleryImage=@IsGalleryImage", "@IsGalleryImage", true);
        }

        public static void DeleteGalleryImages()
        {
            SdlCache.Execute("DELETE FROM SdImages WHERE IsGalleryImage=@IsGalleryImage", "@IsGalleryImage", true);
        }

        private static List<SdlImage> load(string pWhere, params object[] pParams)
        {
            return SdlCache.LoadList("SELECT ImageID,BDCTagID,IsMain,IsGalleryImage,Image FROM SdImages WHERE " + pWhere + " ORDER BY ImageID",
                (db, r) => new SdlImage
                {
                    ImageID = db.SQLGetId(r, 0),
                    BDCTagID = db.SQLGetZeroId(r, 1),
                    IsMain = db.SQLGetBoolean(r, 2),
                    IsGalleryImage = db.SQLGetBoolean(r, 3),
                    Image = r.IsDBNull(4) ? null : ImageExtensions.FromBytes((byte[])r.GetValue(4))
                }, pParams);
        }

        /// <summary>
        /// The picture as BMP bytes (GetVenueLogo hands them on as image/bmp); null for no picture.
        /// </summary>
        public static byte[] ConvertToByteArray(System.Drawing.Image pImage)
        {
            if (pImage == null)
                return null;
            using (System.IO.MemoryStream lStream = new System.IO.MemoryStream())
            {
                pImage.Save(lStream, System.Drawing.Imaging.ImageFormat.Bmp);
                return lStream.ToArray();
            }
        }
    }
}

namespace BelraBex.Views
{
    /// <summary>
    /// Images to and from the base-64 PNG text that the web side carries.
    /// </summary>
    public static class ImageExtensions
    {
        /// <summary>
        /// The picture the text holds; null for empty text.
        /// </summary>
        public static Bitmap Base64StringToBitmap(this string pBase64)
        {
            return string.IsNullOrEmpty(pBase64) ? null : FromBytes(Convert.FromBase64String(pBase64));
        }

        /// <summary>
        /// The picture as base-64 PNG; null for no picture.
        /// </summary>
        public static string ToBase64String(this Image pImage)
        {
            return pImage == null ? null : Convert.ToBase64String(ToBytes(pImage));
        }

        public static byte[] ToBytes(Image pImage)
        {
            if (pImage == null)
                return null;
            using (MemoryStream lStream = new MemoryStream())
            {
                pImage.Save(lStream, ImageFormat.Png);
                return lStream.ToArray();
            }
        }

        public static Bitmap FromBytes(byte[] pBytes)
        {
            using (MemoryStream lStream = new MemoryStream(pBytes))
            using (Bitmap lBitmap = new Bitmap(lStream))
            {
                return new Bitmap(lBitmap);
            }
        }
    }
}
