using System;

namespace BelraBex
{
    public partial class SdlAccountingExports
    {
        /// <summary>
        /// The open mappings (not yet closed) of the products, levies and expense types take the
        /// ledger accounts their GL codes now name. pError says why not when it fails.
        /// </summary>
        public static bool UpdateMapping(int pActiveUserID, ref string pError)
        {
            try
            {
                foreach (string lKey in new[] { "ProductID", "LevyID", "ExpenseTypeID" })
                {
                    SdlCache.Execute("UPDATE SdlPastelMappings SET GLAccount=(SELECT MAX(G.GLAccount) FROM SdlGLCodes G WHERE G." + lKey + "=SdlPastelMappings." + lKey + ")" +
                        " WHERE CloseID IS NULL AND " + lKey + " IS NOT NULL AND EXISTS (SELECT 1 FROM SdlGLCodes G WHERE G." + lKey + "=SdlPastelMappings." + lKey + ")");
                }
                return true;
            }
            catch (Exception ex)
            {
                pError = ex.Message;
                return false;
            }
        }

        /// <summary>
        /// The date of the last accounting close; SQL's least date when none was closed.
        /// </summary>
        public static DateTime GetLastClosedAccountingDate()
        {
            object lDate = SdlCache.Scalar("SELECT MAX(DateClosed) FROM GarletorAccountingExports");
            return lDate == null ? System.Data.SqlTypes.SqlDateTime.MinValue.Value : Convert.ToDateTime(lDate);
        }
    }
}
