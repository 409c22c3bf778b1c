using System.Collections.Generic;
using System.Linq;
using System;

namespace BelraBex
{
    public partial class SdlUsers
    {
        /// <summary>
        /// "First Last" of the user, read afresh; "" for an unknown user.
        /// </summary>
        public static string getUserFirstLastName(int pUserID)
        {
            SdlUser lUser = LoadAll().FirstOrDefault(u => u.UserID == pUserID);
            return lUser == null ? "" : ((lUser.FirstName ?? "") + " " + (lUser.LastName ?? "")).Trim();
        }
    }
}
