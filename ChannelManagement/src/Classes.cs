/*
 * Defines the back-office forms of the channel service's room types, policies, channel properties
 * and specials, and converts them with static Map methods. Each Map copies field by field, so a
 * field added to one side must be added to every direction that exists. Facility lists are
 * converted element by element, and a null list becomes an empty one. SdlChannelVenueSpecial and
 * RoomTypeFacility map only from the service types. WebRoomType, PolicySetup and ChannelProperty
 * map both ways.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace ChannelManagement.Classes
{
    /// <summary>
    /// A room type as the channel service holds it, in the form the back office shows and edits.
    /// </summary>
    public class WebRoomType
    {
        /// <summary>
        /// Starts at -1 when a WebRoomType is created directly, and Map overwrites it with the
        /// service's value.
        /// </summary>
        public int RoomTypeID = -1;
        public int VenueID;
        public int ProductTypeID;
        public string Name;
        public string Description;
        public string ChildPolicy;
        public int MaxPax;
        public int MaxPaxAdults;
        public bool Smoking;
        public double FloorSize;
        public int BookingComRoomTypeID;
        public string BookingComHotelCode;
        /// <summary>
        /// Set to an empty list so that a room type built in code can take facilities without a
        /// null check.
        /// </summary>
        public List<RoomTypeFacility> Facilities = new List<RoomTypeFacility>();

        /// <summary>
        /// Renames ProductTypeName and ProductTypeDescription to Name and Description. A null
        /// Facilities list from the service becomes an empty list here, so callers can enumerate
        /// the result without a null check.
        /// </summary>
        public static WebRoomType Map(SPMS2CRS.SdlRoomType pRoomType)
        {
            return new WebRoomType
            {
                RoomTypeID = pRoomType.RoomTypeID,
                VenueID = pRoomType.VenueID,
                ProductTypeID = pRoomType.ProductTypeID,
                Name = pRoomType.ProductTypeName,
                Description = pRoomType.ProductTypeDescription,
                ChildPolicy = pRoomType.ChildPolicy,
                MaxPax = pRoomType.MaxPax,
                MaxPaxAdults = pRoomType.MaxPaxAdults,
                Smoking = pRoomType.Smoking,
                FloorSize = pRoomType.FloorSize,
                BookingComRoomTypeID = pRoomType.BookingComRoomTypeID,
                BookingComHotelCode = pRoomType.BookingComHotelCode,
                Facilities = (pRoomType.Facilities ?? new List<SPMS2CRS.SdlRoomType.RoomTypeFacility>()).Select(RoomTypeFacility.Map).ToList()
            };
        }

        /// <summary>
        /// Reverses the mapping above. Facilities are rebuilt inline because RoomTypeFacility has
        /// no Map back to the service type. A null list again becomes an empty one.
        /// </summary>
        public static SPMS2CRS.SdlRoomType Map(WebRoomType pRoomType)
        {
            return new SPMS2CRS.SdlRoomType
            {
                RoomTypeID = pRoomType.RoomTypeID,
                VenueID = pRoomType.VenueID,
                ProductTypeID = pRoomType.ProductTypeID,
                ProductTypeName = pRoomType.Name,
                ProductTypeDescription = pRoomType.Description,
                ChildPolicy = pRoomType.ChildPolicy,
                MaxPax = pRoomType.MaxPax,
                MaxPaxAdults = pRoomType.MaxPaxAdults,
                Smoking = pRoomType.Smoking,
                FloorSize = pRoomType.FloorSize,
                BookingComRoomTypeID = pRoomType.BookingComRoomTypeID,
                BookingComHotelCode = pRoomType.BookingComHotelCode,
                Facilities = (pRoomType.Facilities ?? new List<RoomTypeFacility>()).Select(f => new SPMS2CRS.SdlRoomType.RoomTypeFacility { FacilityID = f.FacilityID, Description = f.Description }).ToList()
            };
        }

        /// <summary>
        /// A cancellation or payment policy of a room type under a channel property.
        /// </summary>
        public class PolicySetup
        {
            /// <summary>
            /// Starts at -1 on a policy created in code, as RoomTypeID does.
            /// </summary>
            public int PolicySetupID = -1;
            public int VenueID;
            public int ChannelPropertyID;
            public int ProductTypeID;
            public string PolicyCode;
            public string Description;
            /// <summary>
            /// True for a cancellation policy and false for a payment policy, which keeps both
            /// kinds in a single list.
            /// </summary>
            public bool IsCancelPolicy;

            /// <summary>
            /// Copies the same seven fields that the reverse Map below copies back.
            /// </summary>
            public static PolicySetup Map(SPMS2CRS.SdlRoomType.PolicySetup pPolicy)
            {
                return new PolicySetup { PolicySetupID = pPolicy.PolicySetupID, VenueID = pPolicy.VenueID, ChannelPropertyID = pPolicy.ChannelPropertyID, ProductTypeID = pPolicy.ProductTypeID,
                    PolicyCode = pPolicy.PolicyCode, Description = pPolicy.Description, IsCancelPolicy = pPolicy.IsCancelPolicy };
            }

            public static SPMS2CRS.SdlRoomType.PolicySetup Map(PolicySetup pPolicy)
            {
                return new SPMS2CRS.SdlRoomType.PolicySetup { PolicySetupID = pPolicy.PolicySetupID, VenueID = pPolicy.VenueID, ChannelPropertyID = pPolicy.ChannelPropertyID, ProductTypeID = pPolicy.ProductTypeID,
                    PolicyCode = pPolicy.PolicyCode, Description = pPolicy.Description, IsCancelPolicy = pPolicy.IsCancelPolicy };
            }
        }

        /// <summary>
        /// Carries only FacilityID and Description, the two fields both mappings of WebRoomType
        /// read and write.
        /// </summary>
        public class RoomTypeFacility
        {
            public int FacilityID;
            public string Description;

            public static RoomTypeFacility Map(SPMS2CRS.SdlRoomType.RoomTypeFacility pFacility)
            {
                return new RoomTypeFacility { FacilityID = pFacility.FacilityID, Description = pFacility.Description };
            }
        }
    }

    /// <summary>
    /// A property of the venue on a booking channel (a Booking.com hotel), named by its hotel code.
    /// </summary>
    public class ChannelProperty
    {
        /// <summary>
        /// Starts at -1 on a property created in code, and Map overwrites it.
        /// </summary>
        public int ChannelPropertyID = -1;
        public int VenueID;
        public string Name;
        public string HotelCode;

        /// <summary>
        /// Copies all four fields, so a round trip through both Map methods gives back the same
        /// values.
        /// </summary>
        public static ChannelProperty Map(SPMS2CRS.ChannelProperty pProperty)
        {
            return new ChannelProperty { ChannelPropertyID = pProperty.ChannelPropertyID, VenueID = pProperty.VenueID, Name = pProperty.Name, HotelCode = pProperty.HotelCode };
        }

        public static SPMS2CRS.ChannelProperty Map(ChannelProperty pProperty)
        {
            return new SPMS2CRS.ChannelProperty { ChannelPropertyID = pProperty.ChannelPropertyID, VenueID = pProperty.VenueID, Name = pProperty.Name, HotelCode = pProperty.HotelCode };
        }
    }

    /// <summary>
    /// A special of the venue on a channel as the back office shows it.
    /// </summary>
    public class SdlChannelVenueSpecial
    {
        public int ChannelVenueSpecialID;
        public int VenueID;
        public int ChannelID;
        public int SpecialID;
        public string Description;
        public DateTime StartDate;
        public DateTime EndDate;
        /// <summary>
        /// Value1 and Value2 are assigned as plain object references, so their runtime type is
        /// whatever the service supplies.
        /// </summary>
        public object Value1;
        public object Value2;
        public string Voucher;
        public int RateNameID;

        /// <summary>
        /// Converts only from the service type; nothing here turns this class back into a service
        /// special.
        /// </summary>
        public static SdlChannelVenueSpecial Map(SPMS2CRS.SdlChannelVenueSpecial pSpecial)
        {
            return new SdlChannelVenueSpecial
            {
                ChannelVenueSpecialID = pSpecial.ChannelVenueSpecialID, VenueID = pSpecial.VenueID, ChannelID = pSpecial.ChannelID, SpecialID = pSpecial.SpecialID,
                Description = pSpecial.Description, StartDate = pSpecial.StartDate, EndDate = pSpecial.EndDate, Value1 = pSpecial.Value1, Value2 = pSpecial.Value2,
                Voucher = pSpecial.Voucher, RateNameID = pSpecial.RateNameID
            };
        }
    }

    /// <summary>
    /// A Booking.com promotion of a property.
    /// </summary>
    public class BDCPromotion
    {
    }

    /// <summary>
    /// A Booking.com opportunity (a suggestion to improve a property).
    /// </summary>
    public class BDCOpportunity
    {
    }
}
