using System;
using System.Data.SqlTypes;
using System.Globalization;

namespace SBase
{
    public static partial class Utils
    {
        /// <summary>
        /// Columns of a HistoryForecastReport result set (one per day), by position.
        /// </summary>
        public enum UpcomingEnum
        {
            dEnd = 0
        }

        public enum HistoryReport
        {
            Sold = 1,
            Comp = 2,
            OutOFService = 3,
            Revenue = 4,
            ArrivalCount = 5,
            SingleCount = 6,
            DepturCount = 7,
            GroupCount = 8,
            Total = 9,
            rm_available = 10
        }

        /// <summary>
        /// Columns of the in-house guest balance query, by position.
        /// </summary>
        public enum InhouseGuestReport
        {
            ContactID,
            ReservationID,
            RoomNo,
            RoomDescription,
            Arrival,
            Depart,
            BalanceGuest,
            BalanceCompany
        }

        // Readers of a value taken from a DataRow. NULL (DBNull or null) reads as "", 0, -1 for an
        // id, the SQL Server minimum date and false, as the IDatabase readers do.

        public static string SQLObjectGetString(object pValue)
        {
            return isNull(pValue) ? "" : Convert.ToString(pValue, CultureInfo.InvariantCulture);
        }

        public static decimal SQLObjectGetDecimal(object pValue)
        {
            return isNull(pValue) ? 0 : Convert.ToDecimal(pValue, CultureInfo.InvariantCulture);
        }

        public static int SQLObjectGetId(object pValue)
        {
            return isNull(pValue) ? -1 : Convert.ToInt32(pValue, CultureInfo.InvariantCulture);
        }

        public static DateTime SQLObjectGetDateTime(object pValue)
        {
            return isNull(pValue) ? SqlDateTime.MinValue.Value : Convert.ToDateTime(pValue, CultureInfo.InvariantCulture);
        }

        public static bool SQLGetObjectBoolean(object pValue)
        {
            return !isNull(pValue) && Convert.ToBoolean(pValue, CultureInfo.InvariantCulture);
        }

        private static bool isNull(object pValue)
        {
            return pValue == null || pValue == DBNull.Value;
        }
    }
}
