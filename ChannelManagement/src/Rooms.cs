using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.Serialization.Formatters.Binary;
using SBase;
using BelraBex;
using BelraBex.Structs;
using static ChannelManagement.ChannelManagementStructs;

namespace ChannelManagement
{
    public class Rooms
    {
        #region Variables

        private VenueChannelInfo mVenueChannelInfo;
        private int mVenueID;
        private int mChannelID;
        private List<SPMS2CRS.SdlRoom> mWebRooms;
        private List<SPMS2CRS.SdlRoomType> mWebRoomTypes;
        #endregion
        #region Public methods

        /// <summary>
        /// Retrieves a list of rooms from the web/live server for this venue
        /// </summary>
        /// <param name="pVenueID">The venue ID for which rooms are required</param>
        /// <returns>a list of webrooms</returns>
        public static List<SPMS2CRS.SdlRoom> GetRoomsFromWeb(int pVenueID)
        {
            SPMS2CRS.SdlRoom[] AllRooms = null;
            try
            {
                byte[] arrRooms = null;
                if (SdlCache.PMS2WEB.DownloadRooms(pVenueID, out arrRooms))
                {
                    using (MemoryStream ms = new MemoryStream(arrRooms))
                    {
                        BinaryFormatter bf = new BinaryFormatter { Binder = new SPMS2CRS.ChannelTypesBinder() };
                        AllRooms = (SPMS2CRS.SdlRoom[])bf.Deserialize(ms);
                    }
                }
            }
            catch (Exception E)
            {
                Utils.WriteLog(E, Utils.LogType.FullLog);
                throw new Exception("Could not Get Rooms from web", E);
            }

            if (AllRooms != null)
                return AllRooms.ToList();

            return new List<SPMS2CRS.SdlRoom>();
        }

        /// <summary>
        /// Retrieves a list of room types from the web/live server for this venue
        /// </summary>
        /// <param name="pVenueID">The venue ID for which rooms are required</param>
        /// <returns>a list of webroom types</returns>
        public static List<SPMS2CRS.SdlRoomType> GetRoomTypesFromWeb(int pVenueID)
        {
            SPMS2CRS.SdlRoomType[] AllRooms = null;
            try
            {
                byte[] arrRooms = null;
                if (SdlCache.PMS2WEB.DownloadRoomTypes(pVenueID, ref arrRooms))
                {
                    using (MemoryStream ms = new MemoryStream(arrRooms))
                    {
                        BinaryFormatter bf = new BinaryFormatter { Binder = new SPMS2CRS.ChannelTypesBinder() };
                        AllRooms = (SPMS2CRS.SdlRoomType[])bf.Deserialize(ms);
                    }
                }
            }
            catch (Exception E)
            {
                Utils.WriteLog(E, Utils.LogType.FullLog);
                throw new Exception("Could not Get Room types from web", E);
            }

            if (AllRooms != null)
                return AllRooms.ToList();

            return new List<SPMS2CRS.SdlRoomType>();
        }

        

        /// <summary>
        /// Gets the latest room type details from web and maps it to a class of web room types
        /// </summary>
        /// <param name="pVenueID">The venue ID of the venue</param>
        /// <returns>A list of the web room types</returns>
        public static List<Classes.WebRoomType> GetWebRoomTypes(int pVenueID)
        {
            List<SPMS2CRS.SdlRoomType> webRoomTypes = GetRoomTypesFromWeb(pVenueID).ToList();
            List<Classes.WebRoomType> ralvotecWebRoomTypes = new List<Classes.WebRoomType>();
            if (!SdlCache.ListIsNullOrEmpty(webRoomTypes))
            {
                for (int i = 0; i < webRoomTypes.Count; i ++)
                {
                    ralvotecWebRoomTypes.Add(Classes.WebRoomType.Map(webRoomTypes[i]));
                }
            }

            return ralvotecWebRoomTypes;
        }

        /// <summary>
        /// Uploads the policies to booking.com and Updates the website which uses the same data.
        /// </summary>
        /// <param name="pPolicies">The policies to be uploaded</param>
        /// <param name="pToBookingCom">bool value which determines wether or not to upload to booking.com too. Uploads can only carry on if PMS2WEB approval was given.</param>
        /// <param name="pVenueID">The venue where policies belong to.</param>
        /// <param name="pMessage">This is set to failed websites or the booking.com details that have failed if any of these fail</param>
        /// <returns>True if above operations were successful.  Remember PMS2WEB uploads will fail if this is false.</returns>
        public static bool UploadPolicySetups(List<Classes.WebRoomType.PolicySetup> pPolicies, bool pToBookingCom, int pVenueID, int pChannelPropertyID, out string pMessage)
        {
            pMessage = string.Empty;
            List<SPMS2CRS.SdlRoomType.PolicySetup> pm2webpolicies = new List<SPMS2CRS.SdlRoomType.PolicySetup>();
            if (!SdlCache.ListIsNullOrEmpty(pPolicies))
            {
                for (int i = 0; i < pPolicies.Count; i ++)
                {
                    pm2webpolicies.Add(Classes.WebRoomType.PolicySetup.Map(pPolicies[i]));
                }
            }
            
            SPMS2CRS.SdlDB.BDCUploadStruct BDCUploadInfo = new SPMS2CRS.SdlDB.BDCUploadStruct();
            BDCUploadInfo.VenueID = pVenueID;
            BDCUploadInfo.UploadInfoToBookingCom = pToBookingCom;
            BDCUploadInfo.RoomTypeRateSetup = pm2webpolicies;
            byte[] arrUpload = null;
            using (MemoryStream ms = new MemoryStream())
            {
                BinaryFormatter bf = new BinaryFormatter();
                bf.Serialize(ms, BDCUploadInfo);
                arrUpload = ms.ToArray();
            }

            return SdlCache.PMS2WEB.UploadPolicySetups1(arrUpload, pChannelPropertyID, out pMessage);
        }
        
        /// <summary>
        /// Retrieves the saved images for room types on PMS for this venue 
        /// </summary>
        /// <returns>A list of product type images embader in a room type image Struct</returns>
        public static List<BelraBex.Structs.RoomTypeImageStruct> GetRoomTypeImages()
        {
            List<BelraBex.Structs.RoomTypeImageStruct> Types = new List<RoomTypeImageStruct>();
            try
            {
                try
                {
                    foreach (SdhProductType Type in SdlCache.ProductTypes)
                    {
                        if (Type.IsActive
                            && Type.ProductTypeType == BelraBex.Enums.ProductTypeTypes.Accommodation)
                        {
                            SdlImage Image1 = Type.Image1ID <= 0 ? null : new SdlImage(Type.Image1ID);
                            SdlImage Image2 = Type.Image2ID <= 0 ? null : new SdlImage(Type.Image2ID);
                            SdlImage Image3 = Type.Image3ID <= 0 ? null : new SdlImage(Type.Image3ID);
                            SdlImage Image4 = Type.Image4ID <= 0 ? null : new SdlImage(Type.Image4ID);

                            Types.Add(new RoomTypeImageStruct
                            {
                                ProductTypeID = Type.ProductTypeID,
                                Image1 = Image1,
                                Image2 = Image2,
                                Image3 = Image3,
                                Image4 = Image4
                            });
                        }
                    }
                }
                catch
                {
                }
            }
            catch (Exception E)
            {
                Utils.WriteLog(E, Utils.LogType.FullLog);
                throw new Exception("Could not load Room types images", E);
            }
            return Types;
        }

        /// <summary>
        /// Retrieves all the available Facility option from PMS live web
        /// </summary>
        /// <returns>A list of room type facilities</returns>
        public static List<SPMS2CRS.SdlRoomType.RoomTypeFacility> GetAllRoomTypeFacilities()
        {
            List<SPMS2CRS.SdlRoomType.RoomTypeFacility> Facilities = new List<SPMS2CRS.SdlRoomType.RoomTypeFacility>();
            try
            {
                byte[] arrRates = null;
                if (SdlCache.PMS2WEB.GetAllRoomTypeFacilities(out arrRates))
                {
                    MemoryStream ms = new MemoryStream(arrRates);
                    BinaryFormatter bf = new BinaryFormatter { Binder = new SPMS2CRS.ChannelTypesBinder() };
                    Facilities = (List<SPMS2CRS.SdlRoomType.RoomTypeFacility>)bf.Deserialize(ms);
                    ms.Close();
                    if(Facilities!=null && Facilities.Count>0)
                        Facilities = Facilities.OrderBy(F => F.Description).ToList();
                }
            }
            catch (Exception E)
            {
                Utils.WriteLog(E, Utils.LogType.FullLog);
                throw new Exception("Could not load Room types images", E);
            }
            return Facilities;
        }

        /// <summary>
        /// Get the details of a single product type from live web to be displayed in the internet room types tab
        /// </summary>
        /// <param name="pVenueID">The venue which holds the product type</param>
        /// <param name="pProductTypeID">The product type id which has the details</param>
        /// <returns>A structure with the details of a single product type as saved in live web</returns>
        public static InternetRoomTypeDetails GetInternetRoomTypeDetails(int pVenueID, int pProductTypeID)
        {
            InternetRoomTypeDetails Details = new InternetRoomTypeDetails();
            SPMS2CRS.SdlRoomType Room = new SPMS2CRS.SdlRoomType();
            try
            {
                Room = GetRoomTypesFromWeb(pVenueID).First(RT => RT.ProductTypeID == pProductTypeID);

                Details = new InternetRoomTypeDetails {ProductTypeID = Room.ProductTypeID, Name = Room.ProductTypeName, Description = Room.ProductTypeDescription, Smoking = Room.Smoking,FloorSize = Room.FloorSize, BookingComRoomTypeID = Room.BookingComRoomTypeID, BedSetups = Room.BedSetups, ChildPolicy = Room.ChildPolicy, Facilities = Room.Facilities};
			}
			catch (Exception E)
            {
                Utils.WriteLog(E, Utils.LogType.FullLog);
                throw new Exception("Could not load Room types images", E);
            }
            return Details;
        }
        #endregion

        #region Constructors
        /// <summary>
        /// Initialise the object with venueID and channel ID
        /// </summary>
        /// <param name="pVenueID">The venue ID for which details are required</param>
        /// <param name="pChannelID">The channel ID for which details are required</param>
        public Rooms(int pVenueID, int pChannelID)
        {
            mVenueChannelInfo = VenueChannels.GetVenueChannels(pVenueID).FirstOrDefault(C => C.mChannel.ChannelID == pChannelID);
            mVenueID = pVenueID;
            mChannelID = pChannelID;
        }
        #endregion

        #region Private methods
        /// <summary>
        /// Checks from product types who own it if it was send for upload from others
        /// </summary>
        /// <param name="pProdTypeID">The product type ID to be checked against web room types list</param>
        /// <returns>True if room type is linked to a different property</returns>
        private bool isRoomOnOtherProperty(int pProdTypeID)
        {
            string ownerId = "";
            if (mVenueChannelInfo.mChannel.ChannelID != 84)
                return false;

            if (mWebRoomTypes != null)
            {
                foreach (SPMS2CRS.SdlRoomType type in mWebRoomTypes)
                {
                    if (type.ProductTypeID == pProdTypeID)
                    {
                        if (mVenueChannelInfo.mChannel.ChannelID == 84 && !string.IsNullOrEmpty(type.BookingComHotelCode) && type.BookingComHotelCode != ownerId) // if room type has been locked to other property but not to this one
                            return true;
                        return false;
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// Retrieves all rooms on the channel live website as being linked to the provided venue and channel ID(s)
        /// </summary>
        /// <returns>A list of integers which contain the productIDs which are on live site</returns>
        private List<int> getRoomsLinkedToChannelProductIds()
        {
            List<int> P2C = null;
            try
            {
                byte[] P2Carr = null;
                if (SdlCache.PMS2WEB.GetWebRoomProductIdsLinkedToChannel(mVenueID, mChannelID ,out P2Carr))
                {
                    using (MemoryStream ms = new MemoryStream(P2Carr))
                    {
                        BinaryFormatter bf = new BinaryFormatter { Binder = new SPMS2CRS.ChannelTypesBinder() };
                        P2C = (List<int>)bf.Deserialize(ms);
                    }
                }
            }
            catch (Exception E)
            {
                Utils.WriteLog(E, Utils.LogType.FullLog);
                throw new Exception("Could not Get Rooms Linked To Channel ProductIds", E);
            }

            return P2C;
        }


        /// <summary>
        /// Uploads the room types details from ralvotec to live web
        /// </summary>
        /// <param name="pUpdate">Parameter whetherd to update or add</param>
        /// <param name="pProductTypeID">The product type ID to be uploaded</param>
        /// <returns>ResponseStruct of the result for upload</returns>
        private ResponseStruct uploadRoomType(bool pUpdate, int pProductTypeID)
        {
            ResponseStruct Response = new ResponseStruct { Result = true };

            SPMS2CRS.SdlRoomType RoomType = new SPMS2CRS.SdlRoomType();
            RoomType.VenueID = mVenueID;
            RoomType.ProductTypeID = pProductTypeID;
            RoomType.ProductTypeName = SdhProductTypes.getName(pProductTypeID);
            RoomType.MaxPax = SdlCache.GetMaxPax(pProductTypeID);
			if (pUpdate)
            {
                SPMS2CRS.SdlRoomType RT = mWebRoomTypes.FirstOrDefault(R => R.ProductTypeID == pProductTypeID);

                RoomType.RoomTypeID = RT != null && RT.ProductTypeID > 0 ? RT.RoomTypeID : -1;
                RoomType.IsDorm = RT != null && RT.ProductTypeID > 0 ? RT.IsDorm : false; ;
            }

            if (RoomType.ProductTypeID > 0)
            {
                byte[] arrRooms;
                using (MemoryStream ms = new MemoryStream())
                {
                    BinaryFormatter bf = new BinaryFormatter();
                    bf.Serialize(ms, RoomType);
                    arrRooms = ms.ToArray();
                }

                if (!SdlCache.PMS2WEB.UploadRoomTypeInfoFromChannel(arrRooms))
                {
                    Response = new ResponseStruct { Result = false, MessageText = "Could not upload room type, Failed while uploading room type - " + RoomType.ProductTypeName + ", please try again !" };
                }
            }
            return Response;
        }
        #endregion Private methods
        #region Public methods

        /// <summary>
        /// Retrieves all product types available for booking from cloud storage then merges the result in the same style as website
        /// and then it checks against availability of live web for possibility to wether or not enable each one and still get titles of all
        /// </summary>
        /// <returns>A list fo room setups containing details of all product types</returns>
        public List<ChannelManagementStructs.RoomsSetup> GetVenueChannelRooms()
        {
            List<ChannelManagementStructs.RoomsSetup> Rooms = new List<ChannelManagementStructs.RoomsSetup>();
            try
            {
                if (mVenueChannelInfo.mChannel != null)
                {
                    mWebRooms = GetRoomsFromWeb(mVenueID);
                    mWebRoomTypes = GetRoomTypesFromWeb(mVenueID);
                    var ProdIDs = getRoomsLinkedToChannelProductIds();
                    if (SdlCache.ProductTypes != null)
                    {
                        foreach (var ProdType in SdlCache.ProductTypes) // checks synchronised properties
                        {
                            if (ProdType.IsActive && ProdType.ProductTypeType == BelraBex.Enums.ProductTypeTypes.Accommodation && ((!ProdType.Is24Hours && mVenueChannelInfo.mChannel.OwnWebsiteChannel) || ProdType.Is24Hours))
                            {
                                if(mVenueChannelInfo.mChannel.ChannelID != 84 || !isRoomOnOtherProperty(ProdType.ProductTypeID))
                                { 
                                    if (SdlCache.Products != null)
                                    {
                                        foreach (var Prod in SdlCache.Products) // checks synchronised properties inner beds
                                        {
                                            if (Prod.IsActive && Prod.ProductTypeID == ProdType.ProductTypeID && !Prod.IsHidden)
                                            {
                                                Rooms.Add(new RoomsSetup
                                                {
                                                    ProductID = Prod.ProductID,
                                                    ProductTypeID = Prod.ProductTypeID,
                                                    ProductName = Prod.Name,
                                                    ProductTypeName = ProdType.Name,
                                                    Uploaded = ProdIDs != null && ProdIDs.Contains(Prod.ProductID)
                                                });
                                            }
                                        }
					                }
					            }
                            }
					    }
                    }
                }
            }
            catch (Exception E)
            {
                Utils.WriteLog(E, Utils.LogType.FullLog);
                throw new Exception("Could not Get Venue Channel Rooms", E);
            }
            return Rooms;
        }

        /// <summary>
        /// Uploads given information to live website and sends an activity log to pms
        /// </summary>
        /// <param name="pData">The room information to be uploading</param>
        /// <param name="pActiveUserID">The userID of the user who is uploading</param>
        /// <returns>The status and message for the upload with true meaning successful</returns>
        public ResponseStruct UploadRoomsToChannel(List<ChannelManagementStructs.RoomsSetup> pData, int pActiveUserID)
        {
            ResponseStruct Response = new ResponseStruct { Result = true, MessageText = "Details uploaded successfully !" };
            bool Result = true;
            try
            {
                int RoomID = -1;
                List<int> RoomTypeList = new List<int>();
                mWebRooms = GetRoomsFromWeb(mVenueID);
                mWebRoomTypes = GetRoomTypesFromWeb(mVenueID);
                foreach (RoomsSetup D in pData)
                {
                    foreach (var P in SdlCache.Products)
                    {
                        RoomID = -1;
                        if (SdlCache.IsAccommodation(P.ProductID))
                        {
                            if (!P.IsActive)
                            {
                                SPMS2CRS.SdlRoom WR = mWebRooms.FirstOrDefault(R => R.ProductID == P.ProductID);
                                if(WR != null && WR.ProductID > 0)
                                {
                                    if (isRoomOnOtherProperty(WR.ProductTypeID))
                                    {
                                        RoomID = -1;
                                    }
                                    else
                                    {
                                        RoomID = WR.RoomID;
                                        var st1 = WR.ShowCRS;
                                        var st2 = WR.ShowWebsite;
                                        var st3 = WR.ShowIntegrator;
                                    }
                                }
                                if (RoomID > 0)
                                {
                                    if (!SdlCache.PMS2WEB.DeleteVenueRoom(RoomID, mVenueID))
                                    {
                                        Response = new ResponseStruct { Result = false, MessageText = "Could not upload rooms, Failed at removing Room " + P.Name + ", please try again !" };
                                        Result = false;
                                    }
                                }
                            }
                            if (D.ProductID == P.ProductID)
                            {
                                if (!mVenueChannelInfo.mChannel.OwnWebsiteChannel
                                    && mVenueChannelInfo.mChannel.ChannelID != 84
                                    && !RoomTypeList.Contains(P.ProductTypeID)) // if not our website upload room type undernith
                                {
                                    if (mWebRoomTypes.Any(R => R.ProductTypeID == P.ProductTypeID))
                                    {
                                        ResponseStruct UploadResult = uploadRoomType(true, P.ProductTypeID);
                                        Response = UploadResult;
                                        Result = UploadResult.Result;
                                    }
                                    else
                                    {
                                        ResponseStruct UploadResult = uploadRoomType(false, P.ProductTypeID);
                                        Response = UploadResult;
                                        Result = UploadResult.Result;
                                    }
                                    RoomTypeList.Add(P.ProductTypeID);
                                }

                                if (Result)
                                {
                                    SPMS2CRS.SdlRoom Room = new SPMS2CRS.SdlRoom();
                                    SPMS2CRS.SdlRoom WR = mWebRooms.FirstOrDefault(R => R.ProductID == P.ProductID);
                                    if(WR != null && WR.ProductID > 0)
                                    {
                                        if (isRoomOnOtherProperty(WR.ProductTypeID))
                                        {
                                            RoomID = -1;
                                        }
                                        else
                                        {
                                            RoomID = WR.RoomID;
                                            var st1 = WR.ShowCRS;
                                            var st2 = WR.ShowWebsite;
                                            var st3 = WR.ShowIntegrator;
                                        }
                                    }
                                    Room.RoomID = RoomID;
                                    Room.DispSequence = P.DisplaySequence;
                                    Room.ProductID = P.ProductID;
                                    Room.ProductTypeID = P.ProductTypeID;
                                    Room.ProductName = P.Name;
                                    Room.Description = P.Description;
                                    Room.VenueID = mVenueID;
                                    byte[] arrRooms;
                                    using (MemoryStream ms = new MemoryStream())
                                    {
                                        BinaryFormatter bf = new BinaryFormatter();
                                        bf.Serialize(ms, Room);
                                        arrRooms = ms.ToArray();
                                    }

                                    if (!SdlCache.PMS2WEB.UploadRoomInfo(arrRooms))
                                    {
                                        Response = new ResponseStruct { Result = false, MessageText = "Could not upload rooms, Failed at Uploading Room " + Room.ProductName + ", please try again !" };
                                        Result = false;
                                    }
                                }
                            }
                            if (!Result)
                                break;
                        }
                    }
                    if (!Result)
                        break;
                }

                if (Result)
                {
                    mWebRooms = GetRoomsFromWeb(mVenueID);
                    int Channel = mVenueChannelInfo.mChannel.ChannelID;
                    RoomTypeList = new List<int>();
                    foreach (RoomsSetup D in pData)
                    {
                        RoomID = -1;
                        if (D.Uploaded)
                        {
                            SPMS2CRS.SdlRoom WR = mWebRooms.FirstOrDefault(R => R.ProductID == D.ProductID);
                            if(WR != null && WR.ProductID > 0)
                            {
                                if (isRoomOnOtherProperty(WR.ProductTypeID))
                                {
                                    RoomID = -1;
                                }
                                else
                                {
                                    RoomID = WR.RoomID;
                                    var st1 = WR.ShowCRS;
                                    var st2 = WR.ShowWebsite;
                                    var st3 = WR.ShowIntegrator;
                                }
                            }
                            if (!SdlCache.PMS2WEB.LinkRoomToChannel(mVenueID, Channel, RoomID, D.ProductID))
                            {
                                Response = new ResponseStruct { Result = false, MessageText = "Could not upload rooms for " + mVenueChannelInfo.mChannel.Name + ", please try again !" };
                                Result = false;  
                            }
                        }
                        else if (D.ProductID > 0)
                        {
                            SPMS2CRS.SdlRoom WR = mWebRooms.FirstOrDefault(R => R.ProductID == D.ProductID);
                            if(WR != null && WR.ProductID > 0)
                            {
                                if (isRoomOnOtherProperty(WR.ProductTypeID))
                                {
                                    RoomID = -1;
                                }
                                else
                                {
                                    RoomID = WR.RoomID;
                                    var st1 = WR.ShowCRS;
                                    var st2 = WR.ShowWebsite;
                                    var st3 = WR.ShowIntegrator;
                                }
                            }
                            if (RoomID > 0)
                            {
                                SdlCache.PMS2WEB.RemoveWebRoomsFromChannel(mVenueID, Channel, RoomID, false, false);
                            }    
                        }

                        if (!Result)
                            break;

                        if (!mVenueChannelInfo.mChannel.OwnWebsiteChannel)
                        {
                            int TypeID = SdlCache.GetProductTypeID(D.ProductID);
                            if (!RoomTypeList.Contains(TypeID))
                            {
                                SdlCache.PMS2WEB.ResetAvailabilityNew(mVenueID, Channel, D.ProductID);
                                RoomTypeList.Add(TypeID);
                            }
                        }
                    }
                }

                if (Result)
                {
                    SdlActivityLog.AddActivity("User successfully uploaded Venue Room details (Internet)", BelraBex.Enums.ActivityCategory.Internet, -1, pActiveUserID);
                    if (!mVenueChannelInfo.mChannel.OwnWebsiteChannel && mVenueChannelInfo.mChannel.ChannelID != 84)
                        Response = new ResponseStruct { Result = true, MessageText = "Details uploaded successfully !" };
                }
            }
            catch (Exception E)
            {
                Utils.WriteLog(E, Utils.LogType.FullLog);
                throw new Exception("Could not Upload Rooms To Channel", E);
            }
            return Response;
        }
        #endregion
    }
}
