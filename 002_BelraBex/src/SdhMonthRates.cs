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
    /// per product (extras of a package), from SdlMonthRates.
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
                    lDB.CreateCommand("SELECT RateNameID,ProductTypeID,ProductID,InvoiceDescription FROM SdlMonthRates WHERE RateNameID=@RateNameID AND RateMonth=@Month AND RateYear=@Year ORDER BY MonthRateID");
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
                                mMonth = pMonth, mYear = pYear
                            });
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
