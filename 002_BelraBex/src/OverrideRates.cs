using System.Collections.Generic;
using System.Linq;
using System;

namespace BelraBex
{
    /// <summary>
    /// The nightly rates of a stay: the rate's value for the room's type on the night, or the amount
    /// put in its place for the reservation (SdOverrideRates).
    /// </summary>
    public partial class OverrideRates
    {
        public class Item
        {
            public DateTime Date { get; set; }
            public decimal RateAmount { get; set; }
            public decimal Amount { get; set; }
            public bool IsOverride { get; set; }
        }

        /// <summary>
        /// One item a night from pDateArrival to the reservation's departure (one night without a
        /// reservation). The night's rate is the day's value for pAdults adults (Adult9p for 9 or more).
        /// </summary>
        public static List<Item> GetOverrideRatesList(int pRateNameID, DateTime pDateArrival, int pProductID, int pAdults, int pResID)
        {
            SdhReservation lRes = new SdhReservation(pResID);
            int lNights = lRes.ReservationID > 0 ? Math.Max(1, (lRes.DateDeparture.Date - pDateArrival.Date).Days) : 1;
            object lType = SdlCache.Scalar("SELECT ProductTypeID FROM SdlProducts WHERE ProductID=@ProductID", "@ProductID", pProductID);
            Dictionary<DateTime, decimal> lOverrides = SdlCache.LoadList("SELECT RateDate,Amount FROM SdOverrideRates WHERE ReservationID=@ResID",
                (db, r) => new KeyValuePair<DateTime, decimal>(db.SQLGetDateTime(r, 0).Date, db.SQLGetDecimal(r, 1)), "@ResID", pResID).ToDictionary(k => k.Key, k => k.Value);
            List<Item> lItems = new List<Item>();
            for (int i = 0; i < lNights; i++)
            {
                DateTime lDate = pDateArrival.Date.AddDays(i);
                object lAmount = SdlCache.Scalar("SELECT D." + SdhMonthRates.adultsColumn(pAdults) + " FROM SdlMonthRates M INNER JOIN SdlMonthRateDays D ON D.MonthRateID=M.MonthRateID WHERE M.RateNameID=@RateNameID AND M.ProductTypeID=@TypeID AND M.RateMonth=@Month AND M.RateYear=@Year AND D.RateDay=@Day",
                    "@RateNameID", pRateNameID, "@TypeID", lType, "@Month", lDate.Month, "@Year", lDate.Year, "@Day", lDate.Day);
                Item lItem = new Item { Date = lDate, RateAmount = lAmount == null ? 0 : Convert.ToDecimal(lAmount) };
                lItem.IsOverride = lOverrides.ContainsKey(lDate);
                lItem.Amount = lItem.IsOverride ? lOverrides[lDate] : lItem.RateAmount;
                lItems.Add(lItem);
            }
            return lItems;
        }
    }
}
