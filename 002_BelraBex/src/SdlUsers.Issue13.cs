using System.Collections.Generic;
using System.Linq;
using System;

namespace BelraBex
{
    public partial class SdlUsers
    {
        /// <summary>
        /// "First Last" of the user; "" for an unknown user.
        /// </summary>
        public static string getUserFirstLastName(int pUserID)
        {
            return SdlCache.GetUserFirstLastName(pUserID);
        }
    }
}
