using System;

namespace SPMS2CRS
{
    /// <summary>
    /// The agreement under which a venue sells on a channel.
    /// </summary>
    public partial class ChannelContracts
    {
        [Serializable]
        public struct ContractDetailsStruct
        {
            public int VenueID;
            public int ChannelID;
            public DateTime ContractStartDate;
            public decimal CommissionPercentage;
            public string AgreedBy;
            public bool Accepted;
        }
    }
}
