using System;
using System.Collections.Generic;

namespace BelraBex
{
    public partial class SdhMonthRates
    {
        /// <summary>
        /// The values of one row for each day of the month (31 places), by rate kind.
        /// </summary>
        public partial class kRateVals
        {
            public int mMonthRateID, mVenueID, mMonth, mYear, mRateType;
            public bool mIsActive = true, mIsPackage;
            public List<decimal> mAdult1 = days(), mAdult2 = days(), mAdult3 = days(), mAdult4 = days(), mAdult5 = days(), mAdult6 = days(), mAdult7 = days(), mAdult8 = days(), mAdult9p = days();
            public List<decimal> mChild1 = days(), mChild2 = days(), mChild3 = days(), mUnit = days(), mAdultpp = days(), mChild1pp = days(), mChild2pp = days(), mChild3pp = days();
            public List<int> mQuantity = new List<int>(new int[31]);

            private static List<decimal> days()
            {
                return new List<decimal>(new decimal[31]);
            }
        }

        /// <summary>
        /// The first day of each month that holds rates of the rate name, earliest first.
        /// </summary>
        public static List<DateTime> GetAccomSavedDates(int pRateNameID)
        {
            return SdlCache.LoadList("SELECT DISTINCT RateYear,RateMonth FROM SdlMonthRates WHERE RateNameID=@RateNameID ORDER BY RateYear,RateMonth",
                (db, r) => new DateTime(db.SQLGetId(r, 0), db.SQLGetId(r, 1), 1), "@RateNameID", pRateNameID);
        }
    }
}
