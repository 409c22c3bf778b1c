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
        /// reservation). The night's rate is the day's price for pAdults adults and the reservation's
        /// children (none without a reservation), by the month rate's type (SdhMonthRates.nightRate).
        /// </summary>
        public static List<Item> GetOverrideRatesList(int pRateNameID, DateTime pDateArrival, int pProductID, int pAdults, int pResID)
        {
            SdhReservation lRes = new SdhReservation(pResID);
            int lNights = lRes.ReservationID > 0 ? Math.Max(1, (lRes.DateDeparture.Date - pDateArrival.Date).Days) : 1;
            int lType = Convert.ToInt32(SdlCache.Scalar("SELECT ProductTypeID FROM SdlProducts WHERE ProductID=@ProductID", "@ProductID", pProductID) ?? -1);
            int[] lChildren = SdlCache.LoadList("SELECT Child1,Child2,Child3 FROM SdReservations WHERE ReservationID=@ResID",
                (db, r) => new[] { Convert.ToInt32(r[0]), Convert.ToInt32(r[1]), Convert.ToInt32(r[2]) }, "@ResID", pResID).FirstOrDefault() ?? new int[3];
            Dictionary<DateTime, decimal> lOverrides = SdlCache.LoadList("SELECT RateDate,Amount FROM SdOverrideRates WHERE ReservationID=@ResID",
                (db, r) => new KeyValuePair<DateTime, decimal>(db.SQLGetDateTime(r, 0).Date, db.SQLGetDecimal(r, 1)), "@ResID", pResID).ToDictionary(k => k.Key, k => k.Value);
            List<Item> lItems = new List<Item>();
            for (int i = 0; i < lNights; i++)
            {
                DateTime lDate = pDateArrival.Date.AddDays(i);
                Item lItem = new Item { Date = lDate, RateAmount = SdhMonthRates.nightRate(pRateNameID, lType, lDate, pAdults, lChildren[0], lChildren[1], lChildren[2]) };
                lItem.IsOverride = lOverrides.ContainsKey(lDate);
                lItem.Amount = lItem.IsOverride ? lOverrides[lDate] : lItem.RateAmount;
                lItems.Add(lItem);
            }
            return lItems;
        }
    }
}
