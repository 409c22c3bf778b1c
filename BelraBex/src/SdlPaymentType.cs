/*
 * Loads every payment type from SdlPaymentTypes in name order and flags each one with whether any
 * transaction uses it.
 */
using System;
using System.Collections.Generic;

namespace BelraBex
{
    /// <summary>
    /// A payment type of SdlPaymentTypes (cash, card, EFT, ...), with whether transactions use it.
    /// </summary>
    public class SdlPaymentType
    {
        public int PaymentTypeID { get; set; }
        public string Name { get; set; }
        public bool IsActive { get; set; }
        /// <summary>
        /// True when at least one SdTransactions row has this PaymentTypeID. The query's fourth
        /// column holds 1 or 0, and 1 maps to true.
        /// </summary>
        public bool TransExist { get; set; }

        public static List<SdlPaymentType> LoadAll()
        {
            return SdlCache.LoadList("SELECT P.PaymentTypeID,P.Name,P.IsActive," +
                "CASE WHEN EXISTS (SELECT 1 FROM SdTransactions T WHERE T.PaymentTypeID=P.PaymentTypeID) THEN 1 ELSE 0 END " +
                "FROM SdlPaymentTypes P ORDER BY P.Name",
                (db, r) => new SdlPaymentType
                {
                    PaymentTypeID = db.SQLGetId(r, 0),
                    Name = db.SQLGetString(r, 1),
                    IsActive = db.SQLGetBoolean(r, 2),
                    TransExist = Convert.ToInt32(r.GetValue(3)) == 1
                });
        }
    }
}
