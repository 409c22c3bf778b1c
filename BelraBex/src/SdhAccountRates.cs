/*
 * Reads the links between company accounts and rates in SxAccountRates. An instance is bound to
 * one account and answers whether a given rate is linked to it. The static list goes the other
 * way, giving all accounts linked to one rate, by name.
 */
using System.Collections.Generic;
using System.Linq;
using System;

namespace BelraBex
{
    /// <summary>
    /// The company accounts that may book a rate (SxAccountRates).
    /// </summary>
    public partial class SdhAccountRates
    {
        public struct AccountRateVals
        {
            public int AccountID;
            public string AccountName;
            public int RateNameID;
        }

        private readonly int mAccountID;

        public SdhAccountRates(int pAccountID)
        {
            mAccountID = pAccountID;
        }

        public bool RateOnAccount(int pRateNameID)
        {
            // Any count above zero gives true, so duplicate links still answer true.
            return Convert.ToInt32(SdlCache.Scalar("SELECT COUNT(*) FROM SxAccountRates WHERE AccountID=@AccountID AND RateNameID=@RateNameID", "@AccountID", mAccountID, "@RateNameID", pRateNameID)) > 0;
        }

        public static List<AccountRateVals> GetAccountRatesList(int pRateNameID)
        {
            // The LEFT JOIN keeps links whose account is missing from the shared accounts table.
            // RateNameID is filled from the argument, not read from the row.
            return SdlCache.LoadList("SELECT R.AccountID,A.Name FROM SxAccountRates R LEFT JOIN " + SdlCache.GetSharedTableName("SdAccounts") + " A ON A.AccountID=R.AccountID WHERE R.RateNameID=@RateNameID ORDER BY A.Name",
                (db, r) => new AccountRateVals { AccountID = db.SQLGetId(r, 0), AccountName = db.SQLGetString(r, 1), RateNameID = pRateNameID }, "@RateNameID", pRateNameID);
        }
    }
}
