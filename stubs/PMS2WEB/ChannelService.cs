// Stand-in for the online channel service (BelraBex.SdlCache.PMS2WEB): the web side that takes a
// venue's rooms, room types, rates, rate rules, specials, images, policies and property data and
// passes them on to the booking channels (the own website, Booking.com, ...). It runs in process
// and talks to no network: each Upload/Save/Update/Link call keeps what it is handed under the
// venue, channel and ids it names; each Get/Download/Pull/...Exists/IsRoomOnline call answers from
// what is kept (false or empty when nothing is); Delete/Remove calls drop it. Payloads travel
// BinaryFormatter-serialized as the real service takes them, in the shared SPMS2CRS types.
// It is compiled into BelraBex, whose SdlCache.PMS2WEB hands out its one instance.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Runtime.Serialization.Formatters.Binary;
using SPMS2CRS;
using ImageStruct = SPMS2CRS.SdlImage.ImageStruct;

namespace PMS2WEB
{
    /// <summary>
    /// Keeps everything in lists and dictionaries on one instance, guarded by the single mLock
    /// object that nearly every public call takes. Incoming payloads are turned back into objects
    /// by read&lt;T&gt; with BinaryFormatter, and outgoing ones are produced by answer, which
    /// serializes only when there is something to return; otherwise it hands back null bytes and
    /// false. New ids for room types, rooms, product types, rules, specials, policies and
    /// properties all come from one counter, mLastID. Uploads mostly replace a kept record that has
    /// the same venue, channel and id key, so repeating a call updates the record rather than
    /// duplicating it.
    /// </summary>
    public class ChannelService
    {
        private readonly object mLock = new object();
        private int mLastID;
        private readonly List<SdlRoomType> mRoomTypes = new List<SdlRoomType>();
        private readonly List<SdlRoom> mRooms = new List<SdlRoom>();
        private readonly List<int[]> mRoomLinks = new List<int[]>();              // venue, channel, room
        private readonly List<int[]> mAvailabilityResets = new List<int[]>();     // venue, channel, product
        private readonly List<SdhRateName> mRateNames = new List<SdhRateName>();
        private readonly List<SdhRate.RateValues> mRateValues = new List<SdhRate.RateValues>();
        private readonly List<SdlVenueChannel.ChannelManagerRateInfo> mChannelRates = new List<SdlVenueChannel.ChannelManagerRateInfo>();
        private readonly Dictionary<string, object[]> mOwnWebsiteRates = new Dictionary<string, object[]>();
        private readonly List<RateRule.Rule> mRateRules = new List<RateRule.Rule>();
        private readonly List<SdlProductType> mProductTypes = new List<SdlProductType>();
        private readonly List<SdlProduct> mProducts = new List<SdlProduct>();
        private readonly List<ImageStruct> mImages = new List<ImageStruct>();
        private readonly List<ImageStruct> mGallery = new List<ImageStruct>();                      // TagID: the image, VenueID
        private readonly Dictionary<int, List<ImageStruct>> mPropertyGallery = new Dictionary<int, List<ImageStruct>>();
        private readonly List<SdlChannelVenueSpecial> mSpecials = new List<SdlChannelVenueSpecial>();
        private readonly Dictionary<string, byte[]> mAgents = new Dictionary<string, byte[]>();
        private readonly Dictionary<int, SdlVenue> mVenues = new Dictionary<int, SdlVenue>();
        private readonly Dictionary<int, SdlRestaurant> mRestaurants = new Dictionary<int, SdlRestaurant>();
        private readonly List<SdlAttractions> mAttractions = new List<SdlAttractions>();
        private readonly List<SdlDB.BDCUploadStruct> mProperties = new List<SdlDB.BDCUploadStruct>();
        private readonly List<SdlRoomType.PolicySetup> mPolicies = new List<SdlRoomType.PolicySetup>();
        private readonly List<object[]> mBookingComReports = new List<object[]>();

        private static byte[] bytes(object pValue)
        {
            using (MemoryStream lStream = new MemoryStream())
            {
                new BinaryFormatter().Serialize(lStream, pValue);
                return lStream.ToArray();
            }
        }

        private static T read<T>(byte[] pBytes)
        {
            using (MemoryStream lStream = new MemoryStream(pBytes))
            {
                return (T)new BinaryFormatter().Deserialize(lStream);
            }
        }

        private bool answer(object pValue, bool pAny, out byte[] pBytes)
        {
            pBytes = pAny ? bytes(pValue) : null;
            return pAny;
        }

        private static string key(params object[] pParts)
        {
            return string.Join("|", pParts);
        }

        // Rooms and room types

        public bool UploadRoomTypeInfo(byte[] pBytes)
        {
            lock (mLock)
            {
                SdlRoomType lType = read<SdlRoomType>(pBytes);
                SdlRoomType lKept = mRoomTypes.Find(t => t.VenueID == lType.VenueID && t.ProductTypeID == lType.ProductTypeID);
                lType.RoomTypeID = lKept != null ? lKept.RoomTypeID : ++mLastID;
                if (lType.BookingComHotelCode == null && lKept != null)
                    lType.BookingComHotelCode = lKept.BookingComHotelCode;
                mRoomTypes.Remove(lKept);
                mRoomTypes.Add(lType);
                return true;
            }
        }

        public bool UploadRoomTypeInfoFromChannel(byte[] pBytes)
        {
            return UploadRoomTypeInfo(pBytes);
        }

        public bool DownloadRoomTypes(int pVenueID, ref byte[] pBytes)
        {
            lock (mLock)
            {
                SdlRoomType[] lTypes = mRoomTypes.Where(t => t.VenueID == pVenueID).ToArray();
                return answer(lTypes, lTypes.Length > 0, out pBytes);
            }
        }

        public bool ProductTypeExists(int pChannelID, int pVenueID, string pType, int pProductTypeID, out int pWebProductTypeID)
        {
            lock (mLock)
            {
                SdlProductType lType = mProductTypes.Find(t => t.ChannelID == pChannelID && t.VenueID == pVenueID && t.Type == pType && (pProductTypeID <= 0 || t.ProductTypeID == pProductTypeID));
                pWebProductTypeID = lType == null ? -1 : lType.ProductTypeID;
                return lType != null;
            }
        }

        public bool UploadRoomInfo(byte[] pBytes)
        {
            lock (mLock)
            {
                SdlRoom lRoom = read<SdlRoom>(pBytes);
                SdlRoom lKept = mRooms.Find(r => r.VenueID == lRoom.VenueID && (r.RoomID == lRoom.RoomID || r.ProductID == lRoom.ProductID));
                lRoom.RoomID = lKept != null ? lKept.RoomID : ++mLastID;
                mRooms.Remove(lKept);
                mRooms.Add(lRoom);
                return true;
            }
        }

        public bool DownloadRooms(int pVenueID, out byte[] pBytes)
        {
            lock (mLock)
            {
                SdlRoom[] lRooms = mRooms.Where(r => r.VenueID == pVenueID).ToArray();
                return answer(lRooms, lRooms.Length > 0, out pBytes);
            }
        }

        public bool DeleteVenueRoom(int pRoomID, int pVenueID)
        {
            lock (mLock)
            {
                mRoomLinks.RemoveAll(l => l[0] == pVenueID && l[2] == pRoomID);
                return mRooms.RemoveAll(r => r.VenueID == pVenueID && r.RoomID == pRoomID) > 0;
            }
        }

        /// <summary>
        /// Links the venue's room to the channel; a room not kept yet (-1) is found by its product.
        /// </summary>
        public bool LinkRoomToChannel(int pVenueID, int pChannelID, int pRoomID, int pProductID)
        {
            lock (mLock)
            {
                SdlRoom lRoom = mRooms.Find(r => r.VenueID == pVenueID && (pRoomID > 0 ? r.RoomID == pRoomID : r.ProductID == pProductID));
                if (lRoom == null)
                    return false;
                if (!mRoomLinks.Exists(l => l[0] == pVenueID && l[1] == pChannelID && l[2] == lRoom.RoomID))
                    mRoomLinks.Add(new[] { pVenueID, pChannelID, lRoom.RoomID });
                return true;
            }
        }

        public bool RemoveWebRoomsFromChannel(int pVenueID, int pChannelID, int pRoomID, bool pRemoveRoom, bool pRemoveRoomType)
        {
            lock (mLock)
            {
                return mRoomLinks.RemoveAll(l => l[0] == pVenueID && l[1] == pChannelID && l[2] == pRoomID) > 0;
            }
        }

        public bool GetWebRoomProductIdsLinkedToChannel(int pVenueID, int pChannelID, out byte[] pBytes)
        {
            lock (mLock)
            {
                List<int> lProductIDs = mRooms.Where(r => r.VenueID == pVenueID && mRoomLinks.Exists(l => l[0] == pVenueID && l[1] == pChannelID && l[2] == r.RoomID)).Select(r => r.ProductID).ToList();
                return answer(lProductIDs, lProductIDs.Count > 0, out pBytes);
            }
        }

        public bool IsRoomOnline(int pVenueID, int pProductID)
        {
            lock (mLock)
            {
                return mRooms.Exists(r => r.VenueID == pVenueID && r.ProductID == pProductID && mRoomLinks.Exists(l => l[0] == pVenueID && l[2] == r.RoomID));
            }
        }

        public bool ResetAvailabilityNew(int pVenueID, int pChannelID, int pProductID)
        {
            lock (mLock)
            {
                mAvailabilityResets.Add(new[] { pVenueID, pChannelID, pProductID });
                return true;
            }
        }

        /// <summary>
        /// The facilities of every room type kept.
        /// </summary>
        public bool GetAllRoomTypeFacilities(out byte[] pBytes)
        {
            lock (mLock)
            {
                List<SdlRoomType.RoomTypeFacility> lFacilities = mRoomTypes.Where(t => t.Facilities != null).SelectMany(t => t.Facilities)
                    .GroupBy(f => f.Description).Select(g => g.First()).ToList();
                return answer(lFacilities, lFacilities.Count > 0, out pBytes);
            }
        }

        // Rates and rate rules

        public bool UploadRateName(byte[] pBytes)
        {
            lock (mLock)
            {
                SdhRateName lRate = read<SdhRateName>(pBytes);
                mRateNames.RemoveAll(r => r.VenueID == lRate.VenueID && r.ChannelID == lRate.ChannelID && r.RateNameID == lRate.RateNameID);
                mRateNames.Add(lRate);
                return true;
            }
        }

        public bool UploadRateInfo(byte[] pBytes)
        {
            lock (mLock)
            {
                foreach (SdhRate.RateValues lValues in read<SdhRate>(pBytes).mRateVals)
                {
                    mRateValues.RemoveAll(v => v.mVenueID == lValues.mVenueID && v.mRateNameID == lValues.mRateNameID && v.mProductTypeID == lValues.mProductTypeID
                        && v.mProductID == lValues.mProductID && v.mMonth == lValues.mMonth && v.mYear == lValues.mYear);
                    mRateValues.Add(lValues);
                }
                return true;
            }
        }

        public bool UpdateChannelManagerRateInfo2(byte[] pBytes)
        {
            lock (mLock)
            {
                SdlVenueChannel.ChannelManagerRateInfo lRate = read<SdlVenueChannel.ChannelManagerRateInfo>(pBytes);
                mChannelRates.RemoveAll(r => r.VenueID == lRate.VenueID && r.ChannelID == lRate.ChannelID && r.RateNameID == lRate.RateNameID);
                mChannelRates.Add(lRate);
                return true;
            }
        }

        public bool RemoveChannelManagementRates(int pChannelID, int pVenueID)
        {
            lock (mLock)
            {
                return mChannelRates.RemoveAll(r => r.VenueID == pVenueID && r.ChannelID == pChannelID) > 0;
            }
        }

        /// <summary>
        /// Drops the channel's rate names that none of its channel manager rates uses any more.
        /// </summary>
        public bool RemoveChannelManagementRateCodes(int pChannelID, int pVenueID)
        {
            lock (mLock)
            {
                mRateNames.RemoveAll(n => n.VenueID == pVenueID && n.ChannelID == pChannelID && !mChannelRates.Exists(r => r.VenueID == pVenueID && r.ChannelID == pChannelID && r.RateNameID == n.RateNameID));
                return true;
            }
        }

        /// <summary>
        /// Keeps the own website's venue channel (its four rates) with the rates' descriptions and
        /// package flags.
        /// </summary>
        public bool UpdateChannelVenueRateInfoOwnWebsite(byte[] pBytes, int pChannelID, int pVenueID, string pRateDesc, string pRateDesc2, string pRateDesc3, string pRateDesc4,
            bool pIsPackage, bool pIsPackage2, bool pIsPackage3, bool pIsPackage4)
        {
            lock (mLock)
            {
                mOwnWebsiteRates[key(pVenueID, pChannelID)] = new object[] { read<SdlVenueChannel>(pBytes), pRateDesc, pRateDesc2, pRateDesc3, pRateDesc4, pIsPackage, pIsPackage2, pIsPackage3, pIsPackage4 };
                return true;
            }
        }

        /// <summary>
        /// Keeps each rule, given as RateRule (new) or as RateRule.Rule (RateRuleID -1 for a new one).
        /// </summary>
        public bool UploadRateRules(byte[] pBytes)
        {
            lock (mLock)
            {
                object lRules = read<object>(pBytes);
                List<RateRule.Rule> lNew = lRules is List<RateRule> lGiven
                    ? lGiven.Select(r => new RateRule.Rule { RateRuleID = -1, VenueID = r.VenueID, ChannelID = r.ChannelID, ProductTypeID = r.ProductTypeID, RuleType = (int)r.Type, RuleValue = r.Value,
                        OffsetType = r.OffsetType, FromDate = r.FromDate, ToDate = r.ToDate, PublicRateID = r.PublicRateID, CompanyRateID = r.CompanyRateID, IsActive = r.IsActive }).ToList()
                    : (List<RateRule.Rule>)lRules;
                foreach (RateRule.Rule lRule in lNew)
                {
                    RateRule.Rule lKept = lRule;
                    if (lKept.RateRuleID <= 0)
                    {
                        lKept.RateRuleID = ++mLastID;
                        lKept.DateCreated = DateTime.Now;
                    }
                    mRateRules.RemoveAll(r => r.RateRuleID == lKept.RateRuleID);
                    mRateRules.Add(lKept);
                }
                return true;
            }
        }

        public bool GetVenueChannelRateRules(int pVenueID, int pChannelID, int pPublicRateID, out byte[] pBytes)
        {
            lock (mLock)
            {
                RateRule.Rule[] lRules = mRateRules.Where(r => r.VenueID == pVenueID && r.ChannelID == pChannelID && r.PublicRateID == pPublicRateID).ToArray();
                return answer(lRules, lRules.Length > 0, out pBytes);
            }
        }

        /// <summary>
        /// Drops the rules given (pDelete), or keeps them as no longer active.
        /// </summary>
        public bool DeleteRateRules(byte[] pBytes, bool pDelete)
        {
            lock (mLock)
            {
                foreach (RateRule.Rule lRule in read<List<RateRule.Rule>>(pBytes))
                {
                    int i = mRateRules.FindIndex(r => r.RateRuleID == lRule.RateRuleID);
                    if (i < 0)
                        continue;
                    if (pDelete)
                        mRateRules.RemoveAt(i);
                    else
                    {
                        RateRule.Rule lKept = mRateRules[i];
                        lKept.IsActive = false;
                        lKept.Updated = true;
                        mRateRules[i] = lKept;
                    }
                }
                return true;
            }
        }

        // Products and specials

        public bool UploadProductTypeInfo(byte[] pBytes, out int pProductTypeID)
        {
            lock (mLock)
            {
                SdlProductType lType = read<SdlProductType>(pBytes);
                lType.ProductTypeID = ++mLastID;
                mProductTypes.Add(lType);
                pProductTypeID = lType.ProductTypeID;
                return true;
            }
        }

        public bool UploadProductInfo(byte[] pBytes, out int pProductID)
        {
            lock (mLock)
            {
                SdlProduct lProduct = read<SdlProduct>(pBytes);
                mProducts.RemoveAll(p => p.ProductID == lProduct.ProductID);
                if (lProduct.ProductID <= 0)
                    lProduct.ProductID = ++mLastID;
                mProducts.Add(lProduct);
                pProductID = lProduct.ProductID;
                return true;
            }
        }

        public bool DownloadVenueProducts(int pVenueID, out byte[] pBytes)
        {
            lock (mLock)
            {
                SdlProduct[] lProducts = mProducts.Where(p => p.VenueID == pVenueID).ToArray();
                return answer(lProducts, lProducts.Length > 0, out pBytes);
            }
        }

        public bool DeleteVenueProducts(int pVenueID)
        {
            lock (mLock)
            {
                mProducts.RemoveAll(p => p.VenueID == pVenueID);
                return true;
            }
        }

        /// <summary>
        /// The kinds of specials the booking pages offer.
        /// </summary>
        public bool DownloadSpecials(out byte[] pBytes)
        {
            SdlSpecial[] lSpecials = Enum.GetValues(typeof(BelraBex.Enums.ChannelVenueSpecialId)).Cast<BelraBex.Enums.ChannelVenueSpecialId>()
                .Select(s => new SdlSpecial { SpecialID = (int)s, Description = s.ToString() }).ToArray();
            return answer(lSpecials, true, out pBytes);
        }

        /// <summary>
        /// Keeps the specials given as the venue's specials on the channel, in place of those kept.
        /// </summary>
        public bool UploadChannelVenueSpecials(int pChannelID, int pVenueID, byte[] pBytes)
        {
            lock (mLock)
            {
                mSpecials.RemoveAll(s => s.VenueID == pVenueID && s.ChannelID == pChannelID);
                foreach (SdlChannelVenueSpecial lSpecial in read<SdlChannelVenueSpecial[]>(pBytes))
                {
                    lSpecial.ChannelVenueSpecialID = ++mLastID;
                    mSpecials.Add(lSpecial);
                }
                return true;
            }
        }

        public bool DownloadVenueSpecials(int pVenueID, out byte[] pBytes)
        {
            lock (mLock)
            {
                SdlChannelVenueSpecial[] lSpecials = mSpecials.Where(s => s.VenueID == pVenueID).ToArray();
                return answer(lSpecials, lSpecials.Length > 0, out pBytes);
            }
        }

        public bool UploadSemperChannelAgents(int pVenueID, int pChannelID, byte[] pBytes)
        {
            lock (mLock)
            {
                mAgents[key(pVenueID, pChannelID)] = pBytes;
                return true;
            }
        }

        public bool GetSemperChannelAgents(int pVenueID, int pChannelID, out byte[] pBytes)
        {
            lock (mLock)
            {
                return mAgents.TryGetValue(key(pVenueID, pChannelID), out pBytes);
            }
        }

        // Images

        private bool keepImage(ImageStruct pImage)
        {
            mImages.RemoveAll(i => i.VenueID == pImage.VenueID && i.TableName == pImage.TableName && i.ImageFieldName == pImage.ImageFieldName && i.TagID == pImage.TagID);
            mImages.Add(pImage);
            return true;
        }

        public bool UploadImageInfo(byte[] pImage, string pTableName, string pFieldName, int pVenueID, int pTagID, string pTagFieldName)
        {
            lock (mLock)
            {
                return keepImage(new ImageStruct { Image = read<Image>(pImage), TableName = pTableName, ImageFieldName = pFieldName, VenueID = pVenueID, TagID = pTagID, TagFieldName = pTagFieldName });
            }
        }

        public bool UploadImageInfo(byte[] pImage, string pTableName, string pFieldName, int pVenueID)
        {
            return UploadImageInfo(pImage, pTableName, pFieldName, pVenueID, pVenueID, "VenueID");
        }

        public bool UploadImageInfoNew(byte[] pBytes)
        {
            lock (mLock)
            {
                return keepImage(read<ImageStruct>(pBytes));
            }
        }

        public bool UploadRoomTypeImages(byte[] pBytes, ref string pMessage)
        {
            lock (mLock)
            {
                read<List<ImageStruct>>(pBytes).ForEach(i => keepImage(i));
                return true;
            }
        }

        public bool DeleteImageInfo(string pTableName, string pFieldName, int pVenueID, int pTagID, string pTagFieldName)
        {
            lock (mLock)
            {
                return mImages.RemoveAll(i => i.VenueID == pVenueID && i.TableName == pTableName && i.ImageFieldName == pFieldName && i.TagID == pTagID) > 0;
            }
        }

        public bool DeleteImageInfo(string pTableName, string pFieldName, int pVenueID)
        {
            return DeleteImageInfo(pTableName, pFieldName, pVenueID, pVenueID, "VenueID");
        }

        public bool UploadGalleryImageInfo(byte[] pImage, int pVenueID, int pImageID)
        {
            lock (mLock)
            {
                mGallery.RemoveAll(i => i.VenueID == pVenueID && i.TagID == pImageID);
                mGallery.Add(new ImageStruct { Image = read<Image>(pImage), VenueID = pVenueID, TagID = pImageID });
                return true;
            }
        }

        public bool DeleteGalleryImageInfo(int pVenueID)
        {
            lock (mLock)
            {
                mGallery.RemoveAll(i => i.VenueID == pVenueID);
                return true;
            }
        }

        public bool UploadGalleryImages(byte[] pBytes, int pChannelPropertyID)
        {
            lock (mLock)
            {
                mPropertyGallery[pChannelPropertyID] = read<List<ImageStruct>>(pBytes);
                return true;
            }
        }

        public bool UploadGalleryImageInfo1(byte[] pBytes, int pChannelPropertyID)
        {
            lock (mLock)
            {
                ImageStruct lImage = read<ImageStruct>(pBytes);
                if (!mPropertyGallery.ContainsKey(pChannelPropertyID))
                    mPropertyGallery[pChannelPropertyID] = new List<ImageStruct>();
                mPropertyGallery[pChannelPropertyID].RemoveAll(i => i.TagID == lImage.TagID);
                mPropertyGallery[pChannelPropertyID].Add(lImage);
                return true;
            }
        }

        public bool GetGalleryImages(int pVenueID, int pChannelPropertyID, out byte[] pBytes)
        {
            lock (mLock)
            {
                List<ImageStruct> lImages;
                ImageStruct[] lFound = mPropertyGallery.TryGetValue(pChannelPropertyID, out lImages) ? lImages.Where(i => i.VenueID == pVenueID).ToArray() : new ImageStruct[0];
                return answer(lFound, lFound.Length > 0, out pBytes);
            }
        }

        public bool DeleteGalleryImageInfos(int pVenueID, int pChannelPropertyID)
        {
            lock (mLock)
            {
                List<ImageStruct> lImages;
                return mPropertyGallery.TryGetValue(pChannelPropertyID, out lImages) && lImages.RemoveAll(i => i.VenueID == pVenueID) > 0;
            }
        }

        // The venue and its channel properties

        public bool UploadVenueInfoNew(byte[] pBytes)
        {
            lock (mLock)
            {
                SdlVenue lVenue = read<SdlVenue>(pBytes);
                mVenues[lVenue.VenueID] = lVenue;
                return true;
            }
        }

        public bool DownloadVenue(int pVenueID, out byte[] pBytes)
        {
            lock (mLock)
            {
                SdlVenue lVenue;
                return answer(mVenues.TryGetValue(pVenueID, out lVenue) ? lVenue : null, lVenue != null, out pBytes);
            }
        }

        public bool UploadVenueRestaurant1(byte[] pBytes)
        {
            lock (mLock)
            {
                SdlRestaurant lRestaurant = read<SdlRestaurant>(pBytes);
                mRestaurants[lRestaurant.VenueID] = lRestaurant;
                return true;
            }
        }

        public bool SaveVenueAttractions(byte[] pBytes)
        {
            lock (mLock)
            {
                List<SdlAttractions> lAttractions = read<List<SdlAttractions>>(pBytes);
                mAttractions.RemoveAll(a => lAttractions.Exists(n => n.VenueID == a.VenueID));
                mAttractions.AddRange(lAttractions);
                return true;
            }
        }

        private int keepProperty(SdlDB.BDCUploadStruct pProperty)
        {
            ChannelProperty lProperty = pProperty.ChannelProperty;
            int i = mProperties.FindIndex(p => p.ChannelProperty.ChannelPropertyID == lProperty.ChannelPropertyID);
            if (lProperty.ChannelPropertyID <= 0 || i < 0)
            {
                lProperty.ChannelPropertyID = ++mLastID;
                mProperties.Add(pProperty);
            }
            else
            {
                if (pProperty.PaymentTypes == null)
                {
                    pProperty.PaymentTypes = mProperties[i].PaymentTypes;
                    pProperty.GeneralFirstname = mProperties[i].GeneralFirstname;
                    pProperty.GeneralLastname = mProperties[i].GeneralLastname;
                }
                mProperties[i] = pProperty;
            }
            return lProperty.ChannelPropertyID;
        }

        public bool UploadChannelPropertyInfo(byte[] pBytes, out string pMessage, out int pChannelPropertyID)
        {
            lock (mLock)
            {
                ChannelProperty lProperty = read<SdlDB.PropertyInfoStruct>(pBytes).ChannelProperty;
                pMessage = string.Empty;
                pChannelPropertyID = -1;
                if (string.IsNullOrEmpty(lProperty.HotelCode) || mProperties.Exists(p => p.ChannelProperty.HotelCode == lProperty.HotelCode && p.ChannelProperty.ChannelPropertyID != lProperty.ChannelPropertyID))
                {
                    pMessage = "Hotel code '" + lProperty.HotelCode + "' is empty or used by another property";
                    return false;
                }
                pChannelPropertyID = keepProperty(new SdlDB.BDCUploadStruct { VenueID = lProperty.VenueID, ChannelProperty = lProperty });
                return true;
            }
        }

        public bool UploadBookingComVenueInfo1(ref byte[] pBytes, out string pMessage)
        {
            lock (mLock)
            {
                SdlDB.BDCUploadStruct lUpload = read<SdlDB.BDCUploadStruct>(pBytes);
                pMessage = string.Empty;
                keepProperty(lUpload);
                pBytes = bytes(lUpload);
                return true;
            }
        }

        /// <summary>
        /// The property of the venue with the hotel code, with its policies, the room types under
        /// its hotel code and the venue's restaurant.
        /// </summary>
        public bool PullBookingComHotel(int pVenueID, string pHotelCode, out byte[] pBytes, out string pMessage)
        {
            lock (mLock)
            {
                pBytes = null;
                pMessage = string.Empty;
                int i = mProperties.FindIndex(p => p.VenueID == pVenueID && p.ChannelProperty.HotelCode == pHotelCode);
                if (i < 0)
                {
                    pMessage = "No property with hotel code '" + pHotelCode + "'";
                    return false;
                }
                ChannelProperty lProperty = mProperties[i].ChannelProperty;
                SdlRestaurant lRestaurant;
                mRestaurants.TryGetValue(pVenueID, out lRestaurant);
                pBytes = bytes(new SdlDB.PropertyInfoStruct
                {
                    ChannelProperty = lProperty,
                    RoomRateSetups = mPolicies.Where(p => p.ChannelPropertyID == lProperty.ChannelPropertyID).ToList(),
                    Rooms = mRoomTypes.Where(t => t.VenueID == pVenueID && t.BookingComHotelCode == pHotelCode).ToList(),
                    Restaurant = lRestaurant,
                    FeePolicies = new List<FeePolicy>()
                });
                return true;
            }
        }

        public bool UpdatePropertyHotelcode(int pChannelPropertyID, int pVenueID, string pHotelCode)
        {
            lock (mLock)
            {
                SdlDB.BDCUploadStruct lProperty = mProperties.Find(p => p.VenueID == pVenueID && p.ChannelProperty.ChannelPropertyID == pChannelPropertyID);
                if (lProperty.ChannelProperty == null)
                    return false;
                mRoomTypes.Where(t => t.VenueID == pVenueID && t.BookingComHotelCode == lProperty.ChannelProperty.HotelCode).ToList().ForEach(t => t.BookingComHotelCode = pHotelCode);
                lProperty.ChannelProperty.HotelCode = pHotelCode;
                return true;
            }
        }

        public bool RemoveChannelProperty(int pChannelPropertyID, int pVenueID)
        {
            lock (mLock)
            {
                mPolicies.RemoveAll(p => p.ChannelPropertyID == pChannelPropertyID);
                mPropertyGallery.Remove(pChannelPropertyID);
                return mProperties.RemoveAll(p => p.VenueID == pVenueID && p.ChannelProperty.ChannelPropertyID == pChannelPropertyID) > 0;
            }
        }

        public bool RemoveRoomTypeFromProperty(int pChannelPropertyID, int pProductTypeID, out string pMessage)
        {
            lock (mLock)
            {
                pMessage = string.Empty;
                SdlDB.BDCUploadStruct lProperty = mProperties.Find(p => p.ChannelProperty.ChannelPropertyID == pChannelPropertyID);
                SdlRoomType lType = lProperty.ChannelProperty == null ? null
                    : mRoomTypes.Find(t => t.VenueID == lProperty.VenueID && t.ProductTypeID == pProductTypeID && t.BookingComHotelCode == lProperty.ChannelProperty.HotelCode);
                if (lType == null)
                {
                    pMessage = "The room type is not on the property";
                    return false;
                }
                lType.BookingComHotelCode = null;
                mPolicies.RemoveAll(p => p.ChannelPropertyID == pChannelPropertyID && p.ProductTypeID == pProductTypeID);
                return true;
            }
        }

        /// <summary>
        /// Keeps the policies given as the property's policies, in place of those kept.
        /// </summary>
        public bool UploadPolicySetups1(byte[] pBytes, int pChannelPropertyID, out string pMessage)
        {
            lock (mLock)
            {
                SdlDB.BDCUploadStruct lUpload = read<SdlDB.BDCUploadStruct>(pBytes);
                pMessage = string.Empty;
                mPolicies.RemoveAll(p => p.VenueID == lUpload.VenueID && p.ChannelPropertyID == pChannelPropertyID);
                foreach (SdlRoomType.PolicySetup lPolicy in lUpload.RoomTypeRateSetup ?? new List<SdlRoomType.PolicySetup>())
                {
                    lPolicy.PolicySetupID = ++mLastID;
                    lPolicy.VenueID = lUpload.VenueID;
                    lPolicy.ChannelPropertyID = pChannelPropertyID;
                    mPolicies.Add(lPolicy);
                }
                return true;
            }
        }

        public bool GetPolicySetups1(int pVenueID, int pChannelPropertyID, out byte[] pBytes)
        {
            lock (mLock)
            {
                List<SdlRoomType.PolicySetup> lPolicies = mPolicies.Where(p => p.VenueID == pVenueID && p.ChannelPropertyID == pChannelPropertyID).ToList();
                return answer(lPolicies, lPolicies.Count > 0, out pBytes);
            }
        }

        /// <summary>
        /// Keeps a no-show report of a Booking.com reservation.
        /// </summary>
        public bool UploadBookingComReports(DateTime pDateDeparture, decimal pAmount, string pWebResNumber, int pReservationID, int pVenueID, int pReportType)
        {
            lock (mLock)
            {
                mBookingComReports.Add(new object[] { pDateDeparture, pAmount, pWebResNumber, pReservationID, pVenueID, pReportType });
                return true;
            }
        }

        private readonly List<string[]> mGuestReviews = new List<string[]>();   // venue, reservation number, review

        /// <summary>
        /// Keeps a guest's review of a Booking.com reservation, as the channel hands it on.
        /// </summary>
        public bool UploadGuestReview(int pVenueID, string pWebResNumber, string pReview)
        {
            lock (mLock)
            {
                mGuestReviews.Add(new[] { pVenueID.ToString(), pWebResNumber, pReview });
                return true;
            }
        }

        /// <summary>
        /// The reviews kept for the venue (reservation number, review); false when there are none.
        /// </summary>
        public bool DownloadGuestReviews(int pVenueID, out List<string[]> pReviews)
        {
            lock (mLock)
            {
                pReviews = mGuestReviews.Where(r => r[0] == pVenueID.ToString()).Select(r => new[] { r[1], r[2] }).ToList();
                return pReviews.Count > 0;
            }
        }
    }
}
