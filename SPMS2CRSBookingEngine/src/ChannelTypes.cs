using System;
using System.Collections.Generic;

namespace SPMS2CRS
{
    // The records the venue's back office and the online channel service exchange. They travel
    // binary-serialized (BinaryFormatter) both ways, so both ends use these one definitions and
    // each stays [Serializable].

    /// <summary>
    /// A room type as the channel service holds it for a venue.
    /// </summary>
    [Serializable]
    public partial class SdlRoomType
    {
        public int RoomTypeID = -1;
        public int VenueID;
        public int ProductTypeID;
        public string ProductTypeName;
        public string ProductTypeDescription;
        public string ChildPolicy;
        public int MaxPax;
        public int MaxPaxAdults;
        public int MaxPaxChild1;
        public int MaxPaxChild2;
        public int MaxPaxChild3;
        public bool IsDorm;
        public bool Smoking;
        public double FloorSize;
        public int BookingComRoomTypeID;
        public string BookingComHotelCode;
        public int DisplaySequence;
        public string DisplayTime;
        public bool AlwaysVisible;
        public string VideoLink;
        public List<RoomTypeBedSetup> BedSetups;
        public List<RoomTypeFacility> Facilities;

        /// <summary>
        /// A cancellation or payment policy of a room type under a channel property.
        /// </summary>
        [Serializable]
        public class PolicySetup
        {
            public int PolicySetupID = -1;
            public int VenueID;
            public int ChannelPropertyID;
            public int ProductTypeID;
            public string PolicyCode;
            public string Description;
            public bool IsCancelPolicy;
        }

        [Serializable]
        public class RoomTypeFacility
        {
            public int FacilityID;
            public string Description;
        }

        [Serializable]
        public class RoomTypeBedSetup
        {
            public string BedType;
            public int Quantity;
        }
    }

    /// <summary>
    /// A room (a product of a room type) as the channel service holds it.
    /// </summary>
    [Serializable]
    public class SdlRoom
    {
        public int RoomID = -1;
        public int VenueID;
        public int ProductID;
        public int ProductTypeID;
        public string ProductName;
        public string Description;
        public int DispSequence;
        public bool ShowCRS;
        public bool ShowWebsite;
        public bool ShowIntegrator;
    }

    /// <summary>
    /// The venue's online settings: which guest fields the booking pages ask for and enforce.
    /// </summary>
    [Serializable]
    public partial class SdlVenue
    {
        public int VenueID;
        public bool EnforceModeOfTravel;
        public bool ShowModeOfTravel;
        public bool EnforceBusinessSource;
        public bool ShowBusinessSource;
        public bool EnforceTelNo;
        public bool ShowTelNo;
        public bool EnforceMobileNo;
        public bool ShowMobileNo;
        public bool EnforceAddress;
        public bool ShowAddress;
        public bool EnforceNationality;
        public bool ShowNationality;
        public bool EnforceIDPassport;
        public bool ShowIDPassport;
    }

    /// <summary>
    /// A property of the venue on a booking channel (a Booking.com hotel), named by its hotel code.
    /// </summary>
    [Serializable]
    public class ChannelProperty
    {
        public int ChannelPropertyID = -1;
        public int VenueID;
        public string Name;
        public string HotelCode;
    }

    /// <summary>
    /// A fee policy (city tax, cleaning fee, …) of a channel property.
    /// </summary>
    [Serializable]
    public class FeePolicy
    {
        public string Code;
        public decimal Amount;
        public string ChargeFrequency;
        public string Condition;
        public string Coverage;
        public string PolicyType;
        public string Reserve;
        public string Type;
    }

    [Serializable]
    public class SdlRestaurant
    {
        public int VenueID;
        public string Name;
        public string Description;
    }

    [Serializable]
    public class SdlAttractions
    {
        public int VenueID;
        public string Name;
        public string Description;
    }

    public partial class SdlDB
    {
        public enum RateTypeID
        {
            PerPerson = 0,
            PerUnit = 1,
            Sliding = 2
        }

        public enum RateRuleType
        {
            Closed = 1,
            ClosedOnArrival = 2,
            ClosedOnDeparture = 3,
            MinLOS = 4,
            MaxLOS = 5,
            MinAdvance = 6,
            MaxAdvance = 7
        }

        /// <summary>
        /// What is sent for a channel property: its details, payment types and the room type
        /// policies, and whether they go on to Booking.com too.
        /// </summary>
        [Serializable]
        public struct BDCUploadStruct
        {
            public int VenueID;
            public string GeneralFirstname;
            public string GeneralLastname;
            public List<string> PaymentTypes;
            public ChannelProperty ChannelProperty;
            public bool UploadInfoToBookingCom;
            public List<SdlRoomType.PolicySetup> RoomTypeRateSetup;
        }

        /// <summary>
        /// A channel property as the channel holds it, with its room types and policies.
        /// </summary>
        [Serializable]
        public struct PropertyInfoStruct
        {
            public ChannelProperty ChannelProperty;
            public List<SdlRoomType.PolicySetup> RoomRateSetups;
            public List<SdlRoomType> Rooms;
            public SdlRestaurant Restaurant;
            public List<FeePolicy> FeePolicies;
        }
    }

    public class SdlImage
    {
        /// <summary>
        /// An image and where it belongs: the table, the image column and the record (TagID in
        /// TagFieldName), with the channel's own tag (Tag2ID in Tag2FieldName).
        /// </summary>
        [Serializable]
        public struct ImageStruct
        {
            public System.Drawing.Image Image;
            public int VenueID;
            public string TableName;
            public string ImageFieldName;
            public int TagID;
            public string TagFieldName;
            public int Tag2ID;
            public string Tag2FieldName;
            public bool IsMain;
            public string IsMainFieldName;
        }
    }

    [Serializable]
    public class SdhRateName
    {
        public int RateNameID;
        public int VenueID;
        public int ChannelID;
        public string Name;
        public string Description;
        public bool IsMonthRate;
        public bool IsInternet;
        public bool IsPackage;
        public bool HasChanged;
        public bool IsActive;
        public bool ConfOnlyRate;
    }

    /// <summary>
    /// The rate values of one month of a rate: per product type (or package product), per day.
    /// </summary>
    [Serializable]
    public class SdhRate
    {
        public RateValues[] mRateVals;

        [Serializable]
        public class RateValues
        {
            public int mMonthRateID;
            public int mProductID;
            public int mProductTypeID;
            public int mVenueID;
            public int mMonth;
            public int mYear;
            public int mRateType;
            public int mRateNameID;
            public bool mIsActive;
            public bool mIsPackage;
            public decimal[] mSingle, mSharing, mExtraAdult, mAdult4, mAdult5, mAdult6, mAdult7, mAdult8, mAdult9p;
            public decimal[] mChild1, mChild2, mChild3, mUnit, mAdultpp, mChild1pp, mChild2pp, mChild3pp;
            public int[] mQuantity;
        }
    }

    /// <summary>
    /// A rule (closed, min/max stay, min/max advance) for a room type on a rate of a channel.
    /// </summary>
    [Serializable]
    public class RateRule
    {
        public int VenueID;
        public int ChannelID;
        public int ProductTypeID;
        public int PublicRateID;
        public int CompanyRateID;
        public DateTime FromDate;
        public DateTime ToDate;
        public SdlDB.RateRuleType Type;
        public string OffsetType;
        public int Value;
        public bool IsActive;

        /// <summary>
        /// A rule as the channel service keeps it. RateRuleID -1 is a rule not kept yet.
        /// </summary>
        [Serializable]
        public struct Rule
        {
            public int RateRuleID;
            public int VenueID;
            public int ChannelID;
            public int ProductTypeID;
            public int RuleType;
            public int RuleValue;
            public string OffsetType;
            public DateTime FromDate;
            public DateTime ToDate;
            public DateTime DateCreated;
            public int PublicRateID;
            public int CompanyRateID;
            public bool IsActive;
            public bool Updated;
        }
    }

    /// <summary>
    /// A product (extra) offered online; ProductID -1 until the channel service keeps it.
    /// </summary>
    [Serializable]
    public class SdlProduct
    {
        public int ProductID = -1;
        public int VenueID;
        public int ChannelID;
        public int ProductTypeID;
        public int PMSProductID;
        public string Code;
        public string Description;
        public string Type;
        public decimal Price;
        public int MaxQuantity;
        public bool DisplayOnWeb;
    }

    [Serializable]
    public class SdlProductType
    {
        public int ProductTypeID = -1;
        public int VenueID;
        public int ChannelID;
        public string Type;
        public string Description;
        public bool Levy1Applied;
        public bool Levy2Applied;
        public bool Taxed;
    }

    /// <summary>
    /// A kind of special the booking pages offer (an active rate, an advance deposit, …).
    /// </summary>
    [Serializable]
    public class SdlSpecial
    {
        public int SpecialID;
        public string Description;
    }

    /// <summary>
    /// A special of a venue on a channel, for a period, with its values and voucher code.
    /// </summary>
    [Serializable]
    public class SdlChannelVenueSpecial
    {
        public int ChannelVenueSpecialID = -1;
        public int VenueID;
        public int ChannelID;
        public int SpecialID;
        public string Description;
        public DateTime StartDate;
        public DateTime EndDate;
        public object Value1;
        public object Value2;
        public string Voucher;
        public int RateNameID;
    }

    /// <summary>
    /// A booking channel: the venue's own website or a channel such as Booking.com.
    /// </summary>
    [Serializable]
    public class SdlChannel
    {
        public int ChannelID;
        public string Name;
        public bool OwnWebsiteChannel;
    }
}
