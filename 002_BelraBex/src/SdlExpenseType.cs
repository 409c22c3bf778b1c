using System;
using System.Collections.Generic;

namespace BelraBex
{
    /// <summary>
    /// An expense type of SdlExpenseTypes (charges that are not products or levies), with whether
    /// it is shown as a refund and whether transactions use it.
    /// </summary>
    public class SdlExpenseType
    {
        /// <summary>
        /// The expense types the program books itself; their rows are seeded with these IDs.
        /// </summary>
        public enum ExpenseTypeEnum
        {
            Forex = 24,
            BankCharges = 17,
            ExchangeLoss = 18,
            ExchangeGain = 19,
            InvRounding = 6
        }

        public int ExpenseTypeID { get; set; }
        public string Name { get; set; }
        public bool IsActive { get; set; }
        public bool ShowRefund { get; set; }
        public bool TransExist { get; set; }

        public static List<SdlExpenseType> LoadAll()
        {
            return SdlCache.LoadList("SELECT E.ExpenseTypeID,E.Name,E.IsActive,E.ShowRefund," +
                "CASE WHEN EXISTS (SELECT 1 FROM SdTransactions T WHERE T.ExpenseTypeID=E.ExpenseTypeID) THEN 1 ELSE 0 END " +
                "FROM SdlExpenseTypes E ORDER BY E.Name",
                (db, r) => new SdlExpenseType
                {
                    ExpenseTypeID = db.SQLGetId(r, 0),
                    Name = db.SQLGetString(r, 1),
                    IsActive = db.SQLGetBoolean(r, 2),
                    ShowRefund = db.SQLGetBoolean(r, 3),
                    TransExist = Convert.ToInt32(r.GetValue(4)) == 1
                });
        }
    }
}
