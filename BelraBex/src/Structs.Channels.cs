using System;

namespace BelraBex.Structs
{
    /// <summary>
    /// A rate offered on a channel: its place ("Rate 1"), the rate name and, on the own website,
    /// the text of what its price includes.
    /// </summary>
    public struct RatesSetup
    {
        public string RateName;
        public int PublictRateID;
        public string IncludedPriceText;
    }

    /// <summary>
    /// The four images of a room type.
    /// </summary>
    public struct RoomTypeImageStruct
    {
        public int ProductTypeID;
        public SdlImage Image1;
        public SdlImage Image2;
        public SdlImage Image3;
        public SdlImage Image4;
    }

    public struct SemperSpecial
    {
        public int SpecialID;
        public string Description;
    }

    public struct ComboStruct
    {
        public int ID;
        public string Text;
    }

    [Serializable]
    public struct VenueChannelRatesStruct
    {
        public int RateNameID;
    }
}
