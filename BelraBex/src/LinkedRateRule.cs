using System.Linq;

namespace BelraBex
{
    /// <summary>
    /// A rule of SdlLinkedRateRules: a rate follows another rate (Linked_RateNameID), raised or
    /// lowered by a percentage or an amount.
    /// </summary>
    public partial class LinkedRateRule
    {
        public int RuleID { get; set; } = -1;
        public int Linked_RateNameID { get; set; } = -1;
        public bool IsPercentage { get; set; }
        public bool IsIncrease { get; set; }
        public decimal Value { get; set; }

        public LinkedRateRule(int pRuleID)
        {
            if (pRuleID <= 0)
                return;
            LinkedRateRule lRule = SdlCache.LoadList("SELECT RuleID,Linked_RateNameID,IsPercentage,IsIncrease,RuleValue FROM SdlLinkedRateRules WHERE RuleID=@RuleID",
                (db, r) => new LinkedRateRule(-1) { RuleID = db.SQLGetId(r, 0), Linked_RateNameID = db.SQLGetId(r, 1), IsPercentage = db.SQLGetBoolean(r, 2), IsIncrease = db.SQLGetBoolean(r, 3), Value = db.SQLGetDecimal(r, 4) },
                "@RuleID", pRuleID).FirstOrDefault();
            if (lRule != null)
            {
                RuleID = lRule.RuleID;
                Linked_RateNameID = lRule.Linked_RateNameID;
                IsPercentage = lRule.IsPercentage;
                IsIncrease = lRule.IsIncrease;
                Value = lRule.Value;
            }
        }

        /// <summary>
        /// The rule as the rates list shows it, e.g. "Rack + 10%" or "Rack - 50.00"; "" for no rule.
        /// </summary>
        public string GetRuleDisplayString()
        {
            if (RuleID <= 0)
                return "";
            return SdhRateNames.GetRateName(Linked_RateNameID) + (IsIncrease ? " + " : " - ") + (IsPercentage ? Value.ToString("0.##") + "%" : Value.ToString("0.00"));
        }
    }
}
