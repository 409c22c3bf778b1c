namespace BelraBex.Enums
{
    /// <summary>
    /// The booking channels by their SdlChannels.ChannelID.
    /// </summary>
    public enum ChannelID
    {
        OwnWebsite = 1,
        Booking = 84
    }

    /// <summary>
    /// SdlSpecial.SpecialID of the specials the own channel offers.
    /// </summary>
    public enum ChannelVenueSpecialId
    {
        ActiveRate = 1,
        AdvanceDeposit = 2,
        AdvanceDepPercentage = 3
    }

    /// <summary>
    /// SdhProductType.ProductTypeType values (ProductTypeType) as the int the property holds.
    /// </summary>
    public static class ProductTypeTypes
    {
        public const int Accommodation = (int)ProductTypeType.Room;
    }
}
