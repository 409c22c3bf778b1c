using System.Collections.Generic;
using System.Linq;
using CurrencyCodes;

namespace BelraBex
{
    public partial class SdlImage
    {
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
