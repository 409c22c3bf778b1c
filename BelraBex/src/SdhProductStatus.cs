using System;

namespace BelraBex
{
    public partial class SdhProductStatus
    {
        /// <summary>
        /// True when no room is in the status, so it may be deactivated.
        /// </summary>
        public static bool MayDeactivate(int pProductStatusID)
        {
            return Convert.ToInt32(SdlCache.Scalar("SELECT COUNT(*) FROM SdlProducts WHERE ProductStatusID=@ID", "@ID", pProductStatusID)) == 0;
        }
    }
}
