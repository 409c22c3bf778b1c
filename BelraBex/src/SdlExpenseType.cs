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
        /// The expense types the program books itself or that the reservation reports treat
        /// apart; their rows are seeded with these IDs. The reservation reports keep Levy (1) and
        /// the four types 2 to 5 out of their expenses: they sum Levy alone (shown as commission)
        /// and the four together (shown as refunds); Discount (7) has a column of its own.
        /// </summary>
        public enum ExpenseTypeEnum
        {
            Forex = 24,
            BankCharges = 17,
            ExchangeLoss = 18,
            ExchangeGain = 19,
            InvRounding = 6,
            Levy = 1,
            Deposit = 2,
            PaymentAdjustment = 3,
            DepositAdjustment = 4,
            OutstandingAllocationAdjustment = 5,
            Discount = 7,
            CancellationFee = 25
        }

        // The names ReservationByRate gives these types.
        public const ExpenseTypeEnum ExTypeRefund = ExpenseTypeEnum.Levy;
        public const ExpenseTypeEnum ExTypeCommission = ExpenseTypeEnum.Deposit;
        public const ExpenseTypeEnum ExTypeTaxable = ExpenseTypeEnum.PaymentAdjustment;
        public const ExpenseTypeEnum ExTypeGratuityTaxable = ExpenseTypeEnum.DepositAdjustment;
        public const ExpenseTypeEnum ExTypeGratuityNonTaxable = ExpenseTypeEnum.OutstandingAllocationAdjustment;
        public const ExpenseTypeEnum ExTypeDiscount = ExpenseTypeEnum.Discount;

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
