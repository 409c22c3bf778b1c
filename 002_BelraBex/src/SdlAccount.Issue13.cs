using System;

namespace BelraBex
{
    public partial class SdlAccount
    {
        /// <summary>
        /// Whether the account's specials show by themselves when it is picked.
        /// </summary>
        public static bool GetSpecialAutoDisplay(int pAccountID)
        {
            return Convert.ToBoolean(SdlCache.Scalar("SELECT SpecialAutoDisplay FROM " + SdlCache.GetSharedTableName("SdAccounts") + " WHERE AccountID=@ID", "@ID", pAccountID) ?? false);
        }
    }
}
