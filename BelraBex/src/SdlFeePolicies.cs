/*
 * Holds the fee policies of one channel property and loads them from SdFeePolicies, ordered by
 * code, through SdlCache.LoadList.
 */
using System.Collections.Generic;

namespace BelraBex
{
    /// <summary>
    /// A fee policy (city tax, cleaning fee, …) of a channel property (SdFeePolicies), as the
    /// channel holds it.
    /// </summary>
    public class SdlFeePolicies
    {
        /// <summary>
        /// Not read from the row: LoadAll sets it to the pChannelPropertyID it filtered on.
        /// </summary>
        public int ChannelPropertyID;
        public string Code;
        public decimal Amount;
        public string ChargeFrequency;
        public string Condition;
        public string Coverage;
        public string PolicyType;
        public string Reserve;
        public string Type;

        /// <summary>
        /// Returns an empty list when the property has no policies.
        /// </summary>
        public static List<SdlFeePolicies> LoadAll(int pChannelPropertyID)
        {
            // The reader indexes 0 to 7 follow the SELECT's column order, so adding or moving a
            // column means shifting them.
            return SdlCache.LoadList("SELECT Code,Amount,ChargeFrequency,Condition,Coverage,PolicyType,Reserve,Type FROM SdFeePolicies WHERE ChannelPropertyID=@ChannelPropertyID ORDER BY Code",
                (db, r) => new SdlFeePolicies
                {
                    ChannelPropertyID = pChannelPropertyID,
                    Code = db.SQLGetString(r, 0),
                    Amount = db.SQLGetDecimal(r, 1),
                    ChargeFrequency = db.SQLGetString(r, 2),
                    Condition = db.SQLGetString(r, 3),
                    Coverage = db.SQLGetString(r, 4),
                    PolicyType = db.SQLGetString(r, 5),
                    Reserve = db.SQLGetString(r, 6),
                    Type = db.SQLGetString(r, 7)
                }, "@ChannelPropertyID", pChannelPropertyID);
        }
    }
}
