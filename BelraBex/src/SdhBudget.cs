using System.Collections.Generic;
using System.Linq;
using System;

namespace BelraBex
{
    /// <summary>
    /// A budget line (SdBudgets): an amount for a ledger account in a month.
    /// </summary>
    public partial class SdhBudget
    {
        public int BudgetID { get; set; }
        public string Name { get; set; }
        public int BudgetYear { get; set; }
        public int BudgetMonth { get; set; }
        public string GLAccount { get; set; }
        public decimal Amount { get; set; }
    }
}
