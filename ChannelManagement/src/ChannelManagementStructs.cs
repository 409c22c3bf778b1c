/*
 * Nested structs carry channel-management data between the venue's channel setup and the room
 * upload code. ChannelsStruct collects one channel's setup: the channel record, policies, images,
 * room types, promotions and the hotel code. VenueChannelInfos groups several VenueChannelInfo
 * records with their channel properties.
 */
using System;
using System.Collections.Generic;
using ChannelManagement.Classes;
using SPMS2CRS;

namespace ChannelManagement
{
	public class ChannelManagementStructs
	{
		#region Constructors
		public ChannelManagementStructs()
		{
		}
		#endregion

		public struct ChannelsStruct
        {
			#region Public Fields
			public VenueChannelInfo Channel;
            public List<Classes.WebRoomType.PolicySetup> Policies;
            public List<Classes.WebRoomType.PolicySetup> CancelPolicies;
            public List<BelraBex.SdlFeePolicies> FeePolicies;
            public List<BelraBex.SdlAttractions> Attractions;
            public BelraBex.SdlRestaurant Restaurant;
            public BelraBex.SdlVenueInfo VenueInfo;
            public List<int> SelectedRoomIDs;
            public List<BelraBex.Structs.RatesSetup> SelectedRates;

        
            public List<Classes.WebRoomType> WebRoomTypes;
            public List<BelraBex.SdlImage> GalleryImages;
            public List<Classes.BDCPromotion> Promotions;
            public List<Classes.SdlChannelVenueSpecial> VenueSpecials;
            public BelraBex.SdlImage WebsiteLogo;
            public List<BelraBex.Structs.RoomTypeImageStruct> RoomTypeImages;
            public List<Classes.BDCOpportunity> Opportunities;
            public Classes.ChannelProperty ChannelProperty;
            public List<Classes.WebRoomType> OnlineRoomTypes;
			public string HotelCode;
			#endregion

		}
        
        public struct ImageStruct
        {
            #region Public Fields
            public int ImageID;
            public string Base64Image;
			#endregion
		}
        
        /// <summary>
        /// Rooms.GetInternetRoomTypeDetails fills this from the first web room type whose
        /// ProductTypeID matches. BedSetups and Facilities reference that web room type's lists
        /// rather than copies of them.
        /// </summary>
        public struct InternetRoomTypeDetails
        {
            #region Public Fields
            public int ProductTypeID;
            public string Name;
            public string Description;
			public string ChildPolicy;
			public double FloorSize;
			public bool Smoking;
			public int BookingComRoomTypeID;
            public List<SPMS2CRS.SdlRoomType.RoomTypeBedSetup> BedSetups;
            public List<SPMS2CRS.SdlRoomType.RoomTypeFacility> Facilities;
			#endregion
		}
        
        public struct RateStruct
        {
            #region Public Fields
            public int RateNameID;
            public bool Display;
            public string RateName;
            public string RateDescription;
            public DateTime LastDate;
            public bool IsPackage;
            public string Channels;
			#endregion
		}
        
        /// <summary>
        /// Rooms.GetVenueChannelRooms builds one of these for each active, non-hidden product of an
        /// eligible accommodation type. Uploaded is true when the channel's linked product IDs
        /// contain ProductID. In UploadRoomsToChannel, Uploaded rows are linked to the channel, and
        /// non-uploaded rows with ProductID &gt; 0 are removed from it.
        /// </summary>
        public struct RoomsSetup
        {
            #region Public Fields
            public int ProductID;
            public int ProductTypeID;
            public string ProductName;
            public string ProductTypeName;
            public bool Uploaded;
			#endregion
		}
        
        /// <summary>
        /// The Rooms constructor keeps the first entry whose mChannel.ChannelID matches. If none
        /// matches, the default struct leaves mChannel null, so GetVenueChannelRooms returns an
        /// empty list.
        /// </summary>
        public struct VenueChannelInfo
        {
			#region Public Fields
			public SdlChannel mChannel;
            public SdlVenueChannel mVenueChannel;
            public List<int> ProductIDs;
			#endregion
		}
        
        public struct VenueChannelInfos
        {
			#region Public Fields
			public List<VenueChannelInfo> Channels;
			public List<Classes.ChannelProperty> ChannelProperties;
			#endregion
		}
    }
}
