using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using DatabaseHandlers;
using DatabaseHandlers.DatabaseInterface;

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
        /// The SdlMonthRateDays column of the value for pAdults adults.
        /// </summary>
        internal static string adultsColumn(int pAdults)
        {
            return pAdults >= 9 ? "Adult9p" : "Adult" + Math.Max(1, pAdults);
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
    }
}
