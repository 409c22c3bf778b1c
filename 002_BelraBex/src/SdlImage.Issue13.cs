using System.Collections.Generic;
using System.Linq;
using CurrencyCodes;

namespace BelraBex
{
    public partial class SdlImage
    {
        /// <summary>
        /// The picture as PNG bytes; null for no picture.
        /// </summary>
        public static byte[] ConvertToByteArray(System.Drawing.Image pImage)
        {
            return BelraBex.Views.ImageExtensions.ToBytes(pImage);
        }
    }
}
