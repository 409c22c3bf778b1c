using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using DatabaseHandlers;
using DatabaseHandlers.DatabaseInterface;
using System.Linq;

namespace BelraBex
{
    /// <summary>
    /// The rate values of one rate name for one month: a row per product type (accommodation) or
    /// per product (extras of a package), from SdlMonthRates, with each day's values from SdlMonthRateDays.
    /// </summary>
    public partial class SdhMonthRates
    {
        public partial class kRateVals
        {
            public int mRateNameID;
            public int mProductTypeID;
            public int mProductID;
            /// <summary>
            /// Text shown for this part of a package on invoices; may hold HTML.
            /// </summary>
            public string mInvoiceDescription;

            /// <summary>
            /// The day values by kind, in the order of dayColumns.
            /// </summary>
            internal List<decimal>[] kinds()
            {
                return new[] { mAdult1, mAdult2, mAdult3, mAdult4, mAdult5, mAdult6, mAdult7, mAdult8, mAdult9p, mChild1, mChild2, mChild3, mUnit, mAdultpp, mChild1pp, mChild2pp, mChild3pp };
            }
        }

        /// <summary>
        /// The SdlMonthRateDays columns of a day's values by kind (a row per month rate and RateDay 1-31).
        /// </summary>
        internal const string dayColumns = "Adult1,Adult2,Adult3,Adult4,Adult5,Adult6,Adult7,Adult8,Adult9p,Child1,Child2,Child3,Unit,Adultpp,Child1pp,Child2pp,Child3pp";

        /// <summary>
        /// The price of a night of the rate for the product type and the guests, by the month rate's
        /// type: per unit the Unit value; per person Adultpp an adult plus Child1pp..Child3pp a child
        /// of that kind; sliding the value for the adults (Adult1..Adult9p) plus Child1..Child3 a
        /// child of that kind. 0 when the rate has no value for the night.
        /// </summary>
        internal static decimal nightRate(int pRateNameID, int pProductTypeID, DateTime pNight, int pAdults, int pChild1, int pChild2, int pChild3)
        {
            return SdlCache.LoadList("SELECT M.RateType," + dayColumns + " FROM SdlMonthRates M INNER JOIN SdlMonthRateDays D ON D.MonthRateID=M.MonthRateID WHERE M.RateNameID=@RateNameID AND M.ProductTypeID=@ProductTypeID AND M.RateMonth=@Month AND M.RateYear=@Year AND D.RateDay=@Day ORDER BY M.MonthRateID",
                (db, r) =>
                {
                    Func<int, decimal> lValue = i => db.SQLGetDecimal(r, 1 + i);
                    switch (db.SQLGetId(r, 0))
                    {
                        case (int)SPMS2CRS.SdlDB.RateTypeID.PerUnit:
                            return lValue(12);
                        case (int)SPMS2CRS.SdlDB.RateTypeID.Sliding:
                            return lValue(Math.Min(9, Math.Max(1, pAdults)) - 1) + lValue(9) * pChild1 + lValue(10) * pChild2 + lValue(11) * pChild3;
                        default:
                            return lValue(13) * pAdults + lValue(14) * pChild1 + lValue(15) * pChild2 + lValue(16) * pChild3;
                    }
                }, "@RateNameID", pRateNameID, "@ProductTypeID", pProductTypeID, "@Month", pNight.Month, "@Year", pNight.Year, "@Day", pNight.Day).FirstOrDefault();
        }

        /// <summary>
        /// Null until a month is loaded; a loaded month without values gives an empty list.
        /// </summary>
        public List<kRateVals> mRateVals;

        public SdhMonthRates()
        {
        }

        public SdhMonthRates(int pMonth, int pYear, int pRateNameID)
        {
            Load(pRateNameID, pMonth, pYear);
        }

        public void Load(int pRateNameID, int pMonth, int pYear)
        {
            List<kRateVals> lRateVals = new List<kRateVals>();
            try
            {
                using (IDatabase lDB = DatabaseHandler.GetDatabaseHandler())
                {
                    lDB.CreateCommand("SELECT RateNameID,ProductTypeID,ProductID,InvoiceDescription,MonthRateID,VenueID,RateType,IsActive,IsPackage FROM SdlMonthRates WHERE RateNameID=@RateNameID AND RateMonth=@Month AND RateYear=@Year ORDER BY MonthRateID");
                    lDB.AddParameter("@RateNameID", DbType.Int32, pRateNameID);
                    lDB.AddParameter("@Month", DbType.Int32, pMonth);
                    lDB.AddParameter("@Year", DbType.Int32, pYear);
                    using (DbDataReader lReader = lDB.ExecuteReader())
                    {
                        while (lReader.Read())
                        {
                            lRateVals.Add(new kRateVals
                            {
                                mRateNameID = lDB.SQLGetId(lReader, 0),
                                mProductTypeID = lDB.SQLGetId(lReader, 1),
                                mProductID = lDB.SQLGetId(lReader, 2),
                                mInvoiceDescription = lDB.SQLGetString(lReader, 3),
                                mMonthRateID = lDB.SQLGetId(lReader, 4), mVenueID = lDB.SQLGetId(lReader, 5), mRateType = lDB.SQLGetId(lReader, 6),
                                mIsActive = lDB.SQLGetBoolean(lReader, 7), mIsPackage = lDB.SQLGetBoolean(lReader, 8),
                                mMonth = pMonth, mYear = pYear
                            });
                        }
                    }
                    lDB.CreateCommand("SELECT D.MonthRateID,RateDay,Quantity," + dayColumns + " FROM SdlMonthRateDays D INNER JOIN SdlMonthRates M ON M.MonthRateID=D.MonthRateID WHERE M.RateNameID=@RateNameID AND M.RateMonth=@Month AND M.RateYear=@Year");
                    lDB.AddParameter("@RateNameID", DbType.Int32, pRateNameID);
                    lDB.AddParameter("@Month", DbType.Int32, pMonth);
                    lDB.AddParameter("@Year", DbType.Int32, pYear);
                    using (DbDataReader lReader = lDB.ExecuteReader())
                    {
                        while (lReader.Read())
                        {
                            int lMonthRateID = lDB.SQLGetId(lReader, 0);
                            kRateVals lRow = lRateVals.Find(r => r.mMonthRateID == lMonthRateID);
                            int lDay = lDB.SQLGetId(lReader, 1) - 1;
                            lRow.mQuantity[lDay] = lDB.SQLGetId(lReader, 2);
                            List<decimal>[] lKinds = lRow.kinds();
                            for (int i = 0; i < lKinds.Length; i++)
                                lKinds[i][lDay] = lDB.SQLGetDecimal(lReader, 3 + i);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                throw new Exception("Could not load the rates of rate name " + pRateNameID.ToString() + " for " + pMonth.ToString() + "/" + pYear.ToString(), ex);
            }
            mRateVals = lRateVals;
        }

        /// <summary>
        /// For the rates calendar: each month of pYear and whether the rate has rates in it.
        /// </summary>
        public static List<object> CheckYearForMonthRates(int pRateNameID, int pYear)
        {
            List<int> lMonths = SdlCache.LoadList("SELECT DISTINCT RateMonth FROM SdlMonthRates WHERE RateNameID=@RateNameID AND RateYear=@Year",
                (db, r) => db.SQLGetId(r, 0), "@RateNameID", pRateNameID, "@Year", pYear);
            return Enumerable.Range(1, 12).Select(m => (object)new { Month = m, HasRates = lMonths.Contains(m) }).ToList();
        }

        private const string accomRows = "ProductTypeID>0", productRows = "ProductID>0";

        /// <summary>
        /// Puts the rates of the rate in the month of pFromDate into the month of pRatesDate, in
        /// place of the rates there: the accommodation rows (per product type) when pIsAccom,
        /// otherwise the product rows. With pRetainPattern each day takes the value of a day of
        /// the same weekday in the source month; without it the source's same day of the month.
        /// </summary>
        public static Structs.ResponseStruct CopyFromOtherMonth(DateTime pRatesDate, DateTime pFromDate, bool pRetainPattern, int pRateNameID, bool pIsAccom, int pActiveUserID)
        {
            string lKind = pIsAccom ? accomRows : productRows;
            List<kRateVals> lRows = new SdhMonthRates(pFromDate.Month, pFromDate.Year, pRateNameID).mRateVals.FindAll(r => (pIsAccom ? r.mProductTypeID : r.mProductID) > 0);
            if (lRows.Count == 0)
                return new Structs.ResponseStruct { Result = false, MessageText = "There are no rates in " + pFromDate.ToString("MMMM yyyy") + " to copy." };

            SdlCache.Execute("DELETE FROM SdlMonthRates WHERE RateNameID=@RateNameID AND RateMonth=@Month AND RateYear=@Year AND " + lKind,
                "@RateNameID", pRateNameID, "@Month", pRatesDate.Month, "@Year", pRatesDate.Year);
            int lShift = ((int)new DateTime(pRatesDate.Year, pRatesDate.Month, 1).DayOfWeek - (int)new DateTime(pFromDate.Year, pFromDate.Month, 1).DayOfWeek + 7) % 7;
            foreach (kRateVals lRow in lRows)
            {
                int lID = SdlCache.NewID("SdlMonthRates", "MonthRateID");
                SdlCache.Execute("INSERT INTO SdlMonthRates (MonthRateID,RateNameID,ProductTypeID,ProductID,RateMonth,RateYear,InvoiceDescription,VenueID,RateType,IsActive,IsPackage) VALUES (@ID,@RateNameID,@ProductTypeID,@ProductID,@Month,@Year,@Description,@VenueID,@RateType,@IsActive,@IsPackage)",
                    "@ID", lID, "@RateNameID", pRateNameID, "@ProductTypeID", lRow.mProductTypeID > 0 ? (object)lRow.mProductTypeID : null,
                    "@ProductID", lRow.mProductID > 0 ? (object)lRow.mProductID : null, "@Month", pRatesDate.Month, "@Year", pRatesDate.Year, "@Description", lRow.mInvoiceDescription,
                    "@VenueID", lRow.mVenueID > 0 ? (object)lRow.mVenueID : null, "@RateType", lRow.mRateType, "@IsActive", lRow.mIsActive, "@IsPackage", lRow.mIsPackage);
                List<decimal>[] lKinds = lRow.kinds();
                for (int lDay = 0; lDay < 31; lDay++)
                {
                    int lFrom = pRetainPattern ? lDay + lShift : lDay;
                    while (pRetainPattern && lFrom >= DateTime.DaysInMonth(pFromDate.Year, pFromDate.Month))
                        lFrom -= 7;
                    List<object> lParams = new List<object> { "@ID", lID, "@Day", lDay + 1, "@Quantity", lRow.mQuantity[lFrom] };
                    for (int i = 0; i < lKinds.Length; i++)
                        lParams.AddRange(new object[] { "@V" + i, lKinds[i][lFrom] });
                    SdlCache.Execute("INSERT INTO SdlMonthRateDays (MonthRateID,RateDay,Quantity," + dayColumns + ") VALUES (@ID,@Day,@Quantity," + string.Join(",", lKinds.Select((k, i) => "@V" + i)) + ")", lParams.ToArray());
                }
            }
            return new Structs.ResponseStruct { ID = pRateNameID, Result = true, MessageText = lRows.Count + " rates copied." };
        }

        /// <summary>
        /// Takes the product's (or, without one, the product type's) rows of the rate out of every month.
        /// </summary>
        public bool RemoveMonthRates(int pProductID, int pProductTypeID, int pRateNameID, int pActiveUserID)
        {
            return SdlCache.Execute("DELETE FROM SdlMonthRates WHERE RateNameID=@RateNameID AND " + (pProductID > 0 ? "ProductID=@ID" : "ProductTypeID=@ID"),
                "@RateNameID", pRateNameID, "@ID", pProductID > 0 ? pProductID : pProductTypeID) > 0;
        }

        /// <summary>
        /// A month without rates gets an empty row to fill in: per active accommodation product type
        /// for a room rate, per active product of the other types for a product rate.
        /// </summary>
        public static void CheckForEmptyRates(ref SdhMonthRates pMonthRates, int pRateNameID, int pMonth, int pYear)
        {
            if (pMonthRates.mRateVals != null && pMonthRates.mRateVals.Count > 0)
                return;
            bool lProductRate = Convert.ToBoolean(SdlCache.Scalar("SELECT IsProductRate FROM SdlRateNames WHERE RateNameID=@RateNameID", "@RateNameID", pRateNameID) ?? false);
            string lSql = lProductRate
                ? "SELECT -1,P.ProductID FROM SdlProducts P JOIN SdlProductTypes T ON T.ProductTypeID=P.ProductTypeID WHERE P.IsActive=@IsActive AND T.ProductTypeType<>0 ORDER BY P.ProductID"
                : "SELECT ProductTypeID,-1 FROM SdlProductTypes WHERE IsActive=@IsActive AND ProductTypeType=0 ORDER BY ProductTypeID";
            pMonthRates.mRateVals = SdlCache.LoadList(lSql, (db, r) => new kRateVals
            {
                mMonthRateID = -1, mRateNameID = pRateNameID, mProductTypeID = db.SQLGetId(r, 0), mProductID = db.SQLGetId(r, 1), mMonth = pMonth, mYear = pYear
            }, "@IsActive", true);
        }
    }
}
