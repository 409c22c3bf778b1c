/*
 * Loads every budget line from SdBudgets, ordered by year, then month, then name.
 */
using System.Collections.Generic;
using System.Linq;
using System;

namespace BelraBex
{
    public partial class SdhBudgets
    {
        public static List<SdhBudget> LoadAll()
        {
            // Year and month are read with SQLGetZeroId, unlike BudgetID.
            return SdlCache.LoadList("SELECT BudgetID,Name,BudgetYear,BudgetMonth,GLAccount,Amount FROM SdBudgets ORDER BY BudgetYear,BudgetMonth,Name",
                (db, r) => new SdhBudget { BudgetID = db.SQLGetId(r, 0), Name = db.SQLGetString(r, 1), BudgetYear = db.SQLGetZeroId(r, 2), BudgetMonth = db.SQLGetZeroId(r, 3), GLAccount = db.SQLGetString(r, 4), Amount = db.SQLGetDecimal(r, 5) });
        }
    }
}
