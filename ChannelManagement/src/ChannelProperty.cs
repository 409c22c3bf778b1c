/*
 * Acts as a client-side bridge between local venue, room-type and image records and a remote
 * channel service reached through SdlCache.PMS2WEB. Each outgoing call maps local objects to
 * transfer structs, serializes them with BinaryFormatter into a byte array and passes the bytes to
 * the remote method. Calls that read data back deserialize through SPMS2CRS.ChannelTypesBinder and
 * map the results to local classes. Image uploads save the local image and the product type's
 * image slot before the remote call, so the remote side receives the stored image ids. Several
 * methods catch exceptions, log them through Utils.WriteLog and return false, but
 * UploadBookingComVenueInfo, UploadGalleryImages, UploadGalleryImage, UploadRoomTypeImage,
 * LoadGalleryImages and SaveChannelPropertyInfo have no handler, so their exceptions reach the
 * caller.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;
using SBase;
using BelraBex;
using BelraBex.Enums;
using static SPMS2CRS.SdlDB;

namespace ChannelManagement
{
    /// <summary>
    /// Stateless static class with no fields, so every call depends only on its arguments and on
    /// local and remote data stores.
    /// </summary>
    public class ChannelProperty
    {

        /// <summary>
        /// Always returns a ChannelsStruct, even when the pull fails, so callers must check
        /// pMessage rather than the result; on failure the struct keeps default members, or is
        /// partly filled if an exception stopped it midway.
        /// </summary>
        public static ChannelManagementStructs.ChannelsStruct PullBookingComHotel(int pVenueID, int pChannelPropertyID, string pHotelCode, out string pMessage)
        {
            pMessage = string.Empty;
            var _outStruct = new ChannelManagementStructs.ChannelsStruct();
            try
            {
                byte[] bytes;
                // The remote call writes the property data into bytes and reports success through
                // its return value; its own message goes straight into pMessage.
                if (BelraBex.SdlCache.PMS2WEB.PullBookingComHotel(pVenueID, pHotelCode, out bytes, out pMessage))
                {
                    PropertyInfoStruct _propertyInfoStruct = new PropertyInfoStruct();
                    using (var memStream = new MemoryStream(bytes))
                    {
                        // The binder resolves the type names in the incoming stream to local
                        // types; the serializing paths below create their formatters without it.
                        var binForm = new BinaryFormatter { Binder = new SPMS2CRS.ChannelTypesBinder() };
                        _propertyInfoStruct = (PropertyInfoStruct)binForm.Deserialize(memStream);
                    }

                    // The remote property record is mapped first; its id and hotel code are then
                    // replaced with the caller's values, so the result always carries the
                    // arguments the caller passed in.
                    _outStruct.ChannelProperty = ChannelManagement.Classes.ChannelProperty.Map(_propertyInfoStruct.ChannelProperty);
                    _outStruct.ChannelProperty.ChannelPropertyID = pChannelPropertyID;
                    _outStruct.ChannelProperty.HotelCode = pHotelCode;
                    _outStruct.HotelCode = pHotelCode;
                    _outStruct.Channel = VenueChannels.GetVenueChannel(pVenueID, 84);
                    _outStruct.VenueInfo = new BelraBex.SdlVenueInfo(pVenueID);
                    _outStruct.CancelPolicies = new List<Classes.WebRoomType.PolicySetup>();
                    // Each remote RoomRateSetups entry becomes one cancel policy, in the same
                    // order; a null list throws and ends in the catch block.
                    for (int i = 0; i < _propertyInfoStruct.RoomRateSetups.Count; i++)
                    {
                        _outStruct.CancelPolicies.Add(Classes.WebRoomType.PolicySetup.Map(_propertyInfoStruct.RoomRateSetups[i]));
                    }

                    // WebRoomTypes comes from local data and OnlineRoomTypes from the remote
                    // rooms, so the caller receives both lists side by side.
                    _outStruct.WebRoomTypes = Rooms.GetWebRoomTypes(pVenueID);

                    _outStruct.OnlineRoomTypes = new List<Classes.WebRoomType>();
                    for (int j = 0; j < _propertyInfoStruct.Rooms.Count; j++)
                    {
                        _outStruct.OnlineRoomTypes.Add(Classes.WebRoomType.Map(_propertyInfoStruct.Rooms[j]));
                    }

                    _outStruct.Restaurant = BelraBex.SdlRestaurant.Map(_propertyInfoStruct.Restaurant);

                    // The locally stored fee policies for this channel property form the master
                    // list, and the remote values are merged into it by Code.
                    _outStruct.FeePolicies = BelraBex.SdlFeePolicies.LoadAll(pChannelPropertyID);
                    if (!BelraBex.SdlCache.ListIsNullOrEmpty(_outStruct.FeePolicies))
                    {
                        for (int i = 0; i < _outStruct.FeePolicies.Count; i++)
                        {
                            // Every field is cleared before matching, so a local policy with no
                            // remote counterpart ends up with a zero amount and empty strings
                            // rather than its stored values.
                            _outStruct.FeePolicies[i].Amount = 0;
                            _outStruct.FeePolicies[i].ChargeFrequency = string.Empty;
                            _outStruct.FeePolicies[i].Condition = string.Empty;
                            _outStruct.FeePolicies[i].Coverage = string.Empty;
                            _outStruct.FeePolicies[i].PolicyType = string.Empty;
                            _outStruct.FeePolicies[i].Reserve = string.Empty;
                            _outStruct.FeePolicies[i].Type = string.Empty;

                            if (!BelraBex.SdlCache.ListIsNullOrEmpty(_propertyInfoStruct.FeePolicies))
                            {
                                for (int j = 0; j < _propertyInfoStruct.FeePolicies.Count; j++)
                                {
                                    // The first remote policy with the same Code wins, because
                                    // break stops the search; for example, local codes A and B
                                    // with remote code B only leave A cleared and give B the
                                    // remote amount and texts.
                                    if (_outStruct.FeePolicies[i].Code == _propertyInfoStruct.FeePolicies[j].Code)
                                    {
                                        _outStruct.FeePolicies[i].Amount = _propertyInfoStruct.FeePolicies[j].Amount;
                                        _outStruct.FeePolicies[i].ChargeFrequency = _propertyInfoStruct.FeePolicies[j].ChargeFrequency;
                                        _outStruct.FeePolicies[i].Condition = _propertyInfoStruct.FeePolicies[j].Condition;
                                        _outStruct.FeePolicies[i].Coverage = _propertyInfoStruct.FeePolicies[j].Coverage;
                                        _outStruct.FeePolicies[i].PolicyType = _propertyInfoStruct.FeePolicies[j].PolicyType;
                                        _outStruct.FeePolicies[i].Reserve = _propertyInfoStruct.FeePolicies[j].Reserve;
                                        _outStruct.FeePolicies[i].Type = _propertyInfoStruct.FeePolicies[j].Type;
                                        break;
                                    }
                                }
                            }
                        }
                    }
                }
                else
                {
                    // The generic text is used only when the remote call gave no message of its
                    // own.
                    if (string.IsNullOrEmpty(pMessage))
                        pMessage = "Error pulling Booking.com hotel";
                }
            }
            catch (Exception ex)
            {
                // The exception text replaces any earlier message; whatever was filled into
                // _outStruct before the throw is still returned.
                pMessage = ex.Message;
                Utils.WriteLog(ex, Utils.LogType.Both);
            }

            return _outStruct;
        }

        /// <summary>
        /// pChannelProperty is replaced with the version the remote side returns, but only on
        /// success; on failure it keeps the caller's object. There is no try block, so
        /// serialization or remote errors propagate.
        /// </summary>
        public static bool UploadBookingComVenueInfo(ref Classes.ChannelProperty pChannelProperty, string pGeneralFirstname, string pGeneralLastname, List<string> pPaymentTypes, int pActiveUserID, out string pMessage)
        {

            pMessage = string.Empty;

            // Contact names and payment types travel only in the upload struct; just
            // ChannelProperty is read back afterwards.
            var _inStruct = new BDCUploadStruct()
            {
                VenueID = pChannelProperty.VenueID,
                GeneralFirstname = pGeneralFirstname,
                GeneralLastname = pGeneralLastname,
                PaymentTypes = pPaymentTypes,
                ChannelProperty = Classes.ChannelProperty.Map(pChannelProperty)
            };

            byte[] bytes = null;
            using (var memStream = new MemoryStream())
            {
                var binForm = new BinaryFormatter();
                binForm.Serialize(memStream, _inStruct);
                bytes = memStream.ToArray();
            }

            // bytes is passed by ref: the remote method replaces the buffer with its response,
            // which is then deserialized as a BDCUploadStruct in place of the request.
            bool _success = BelraBex.SdlCache.PMS2WEB.UploadBookingComVenueInfo1(ref bytes, out pMessage);
            if (_success)
            {
                // The activity entry is written before the response is deserialized, so it is
                // already logged if that deserialization throws.
                SdlActivityLog.AddActivity("User successfully uploaded Booking.Com details.", ActivityCategory.UI, -1, pActiveUserID);
                using (var memStream = new MemoryStream(bytes))
                {
                    var binForm = new BinaryFormatter { Binder = new SPMS2CRS.ChannelTypesBinder() };
                    _inStruct = (BDCUploadStruct)binForm.Deserialize(memStream);
                }

                pChannelProperty = Classes.ChannelProperty.Map(_inStruct.ChannelProperty);
            }
            return _success;
        }

        /// <summary>
        /// Each SdlImage becomes one ImageStruct with TagID taken from ImageID and Tag2ID from
        /// BDCTagID; an empty list is still serialized and sent, and a null list throws.
        /// </summary>
        public static bool UploadGalleryImages(List<BelraBex.SdlImage> pImages, int pVenueID, int pChannelPropertyID)
        {
            var _inSTruct = new List<SPMS2CRS.SdlImage.ImageStruct>();
            for (int i = 0; i < pImages.Count; i++)
            {
                // Unlike the room-type images, gallery structs leave the table and field names
                // unset, so only the channel property id passed with the upload identifies the
                // target.
                _inSTruct.Add(new SPMS2CRS.SdlImage.ImageStruct()
                {
                    Image = pImages[i].Image,
                    Tag2ID = pImages[i].BDCTagID,
                    TagID = pImages[i].ImageID,
                    VenueID = pVenueID,
                    IsMain = pImages[i].IsMain
                });
            }

            byte[] bytes = null;
            using (var memStream = new MemoryStream())
            {
                var binForm = new BinaryFormatter();
                binForm.Serialize(memStream, _inSTruct);
                bytes = memStream.ToArray();
            }

            return BelraBex.SdlCache.PMS2WEB.UploadGalleryImages(bytes, pChannelPropertyID);
        }

        /// <summary>
        /// Returns false both when the remote call reports failure and when it throws, so callers
        /// cannot tell these cases apart.
        /// </summary>
        public static bool DeleteGalleryImages(int pVenueID, int pChannelPropertyID)
        {
            try
            {
                return BelraBex.SdlCache.PMS2WEB.DeleteGalleryImageInfos(pVenueID, pChannelPropertyID);
            }
            catch (Exception ex)
            {
                Utils.WriteLog(ex, Utils.LogType.Both);
            }
            return false;
        }



        /// <summary>
        /// Single-image form of UploadGalleryImages with the same field mapping; the image is
        /// serialized as one struct rather than a list.
        /// </summary>
        public static bool UploadGalleryImage(BelraBex.SdlImage pImage, int pVenueID, int pChannelPropertyID)
        {
            var _inStruct = new SPMS2CRS.SdlImage.ImageStruct()
            {
                Image = pImage.Image,
                Tag2ID = pImage.BDCTagID,
                TagID = pImage.ImageID,
                VenueID = pVenueID,
                IsMain = pImage.IsMain,
            };
            byte[] bytes = null;
            using (var memStream = new MemoryStream())
            {
                var binForm = new BinaryFormatter();
                binForm.Serialize(memStream, _inStruct);
                bytes = memStream.ToArray();
            }

            return BelraBex.SdlCache.PMS2WEB.UploadGalleryImageInfo1(bytes, pChannelPropertyID);
        }

        /// <summary>
        /// Handles one room-type image slot named by pImageFieldName, expected to be Image1 to
        /// Image4. An image with data is saved locally, linked to the product type and uploaded; a
        /// null image, or one without data, clears the slot, deletes the local image and removes
        /// the remote image info.
        /// </summary>
        public static bool UploadRoomTypeImage(BelraBex.SdlImage pImage, int pVenueID, int pProductTypeID, string pImageFieldName)
        {
            // The default struct is replaced in the upload branch and never used in the clear
            // branch.
            var _inStruct = new SPMS2CRS.SdlImage.ImageStruct();

            // The product type is fetched before branching because both branches change its image
            // slots and save it.
            BelraBex.SdhProductType _productType = BelraBex.SdlCache.GetProductType(pProductTypeID);
            if (pImage != null && pImage.Image != null)
            {
                // Save runs before ImageID is read, so the slot below receives the id the image
                // has after saving.
                pImage.Save();

                string _imageFieldName = string.Empty;
                // Any other field name matches no case: no slot changes and _imageFieldName stays
                // empty, yet the product type is still saved and the image is still uploaded with
                // that name.
                switch (pImageFieldName)
                {
                    case "Image1":
                        _productType.Image1ID = pImage.ImageID;
                        _imageFieldName = "BDCImage1TagID";
                        break;
                    case "Image2":
                        _productType.Image2ID = pImage.ImageID;
                        _imageFieldName = "BDCImage2TagID";
                        break;
                    case "Image3":
                        _productType.Image3ID = pImage.ImageID;
                        _imageFieldName = "BDCImage3TagID";
                        break;
                    case "Image4":
                        _productType.Image4ID = pImage.ImageID;
                        _imageFieldName = "BDCImage4TagID";
                        break;
                }
                                

                // Stops before the upload when the product type cannot be saved, so the remote
                // side is not told about an image whose slot was not stored locally.
                if (!_productType.Save())
                        return false;

                // The struct names the remote table, key field and slot columns, so the remote
                // side can place the image; for "Image3" the tag field is BDCImage3TagID and the
                // flag field IsMain3.
                _inStruct = new SPMS2CRS.SdlImage.ImageStruct()
                {
                    Image = pImage.Image,
                    TableName = "SdRoomTypes",
                    ImageFieldName = pImageFieldName,
                    VenueID = pVenueID,
                    TagID = pProductTypeID,
                    TagFieldName = "ProductTypeID",
                    Tag2ID = pImage.BDCTagID,
                    Tag2FieldName = _imageFieldName,
                    IsMainFieldName = "IsMain" + pImageFieldName.Replace("Image", ""),
                    IsMain = pImage.IsMain
                };

                byte[] bytes;
                using (var memStream = new MemoryStream())
                {
                    var binForm = new BinaryFormatter();
                    binForm.Serialize(memStream, _inStruct);
                    bytes = memStream.ToArray();
                }

                // The upload branch returns here, so the remote delete below only runs after the
                // clear branch.
                return BelraBex.SdlCache.PMS2WEB.UploadImageInfoNew(bytes);

            }
            else 
            {
                // -1 marks an empty slot; only a positive stored id leads to clearing the slot and
                // deleting the local image.
                int _imageID = -1;
                switch (pImageFieldName)
                {
                    case "Image1":
                        _imageID = _productType.Image1ID;
                        if (_imageID > 0)
                            _productType.Image1ID = -1;
                        break;
                    case "Image2":
                        _imageID = _productType.Image2ID;
                        if (_imageID > 0)
                            _productType.Image2ID = -1;
                        break;
                    case "Image3":
                        _imageID = _productType.Image3ID;
                        if (_imageID > 0)
                            _productType.Image3ID = -1;
                        break;
                    case "Image4":
                        _imageID = _productType.Image4ID;
                        if (_imageID > 0)
                            _productType.Image4ID = -1;
                        break;
                }
                if (_imageID > 0)
                {
                    var _image = new BelraBex.SdlImage(_imageID);
                    _image.Delete();
                }
                // The result of this Save is ignored, and the remote delete runs whether or not it
                // succeeded.
                _productType.Save();
            }

            // Runs even when the slot held no image, so the remote image info for this slot is
            // removed in every clear.
            return BelraBex.SdlCache.PMS2WEB.DeleteImageInfo("SdRoomTypes", pImageFieldName, pVenueID, pProductTypeID, "ProductTypeID");

        }

        /// <summary>
        /// Returns an empty list when the remote call reports failure or sends no images; there is
        /// no try block, so deserialization errors reach the caller.
        /// </summary>
        public static List<BelraBex.SdlImage> LoadGalleryImages(int pVenueID, int pChannelPropertyID)
        {
            var _outStruct = new List<BelraBex.SdlImage>();

            List<SPMS2CRS.SdlImage.ImageStruct> _imageStructs = new List<SPMS2CRS.SdlImage.ImageStruct>();
            byte[] bytes = null;
            if (BelraBex.SdlCache.PMS2WEB.GetGalleryImages(pVenueID, pChannelPropertyID, out bytes))
            {
                using (var memStream = new MemoryStream(bytes))
                {
                    var binForm = new BinaryFormatter { Binder = new SPMS2CRS.ChannelTypesBinder() };
                    // The remote side sends an array of ImageStruct, so the stream is cast to an
                    // array before it is turned into a list.
                    _imageStructs = ((SPMS2CRS.SdlImage.ImageStruct[])binForm.Deserialize(memStream)).ToList();
                }

                if (!BelraBex.SdlCache.ListIsNullOrEmpty(_imageStructs))
                {
                    for (int i = 0; i < _imageStructs.Count; i++)
                    {
                        _outStruct.Add(BelraBex.SdlImage.Map(_imageStructs[i]));
                    }
                }
            }

            return _outStruct;
        }



        /// <summary>
        /// Only ChannelProperty is set on the transfer struct; its other members keep their
        /// defaults. pChannelPropertyID stays -1 unless the remote call assigns an id.
        /// </summary>
        public static bool SaveChannelPropertyInfo(Classes.ChannelProperty pChannelProperty, out string pMessage, out int pChannelPropertyID)
        {

            pChannelPropertyID = -1;
            pMessage = string.Empty;
            PropertyInfoStruct _propertyInfoStruct = new PropertyInfoStruct()
            {
                ChannelProperty = Classes.ChannelProperty.Map(pChannelProperty),
            };

            byte[] bytes = null;
            using (var memStream = new MemoryStream())
            {
                var binForm = new BinaryFormatter();
                binForm.Serialize(memStream, _propertyInfoStruct);
                bytes = memStream.ToArray();
            }
            return BelraBex.SdlCache.PMS2WEB.UploadChannelPropertyInfo(bytes, out pMessage, out pChannelPropertyID);
        }


        /// <summary>
        /// A null or empty list returns false without calling the remote side, the same result as a
        /// failed save or an exception.
        /// </summary>
        public static bool SaveVenueAttractions(List<BelraBex.SdlAttractions> pAttractions)
        {
            try
            {
                if (!BelraBex.SdlCache.ListIsNullOrEmpty(pAttractions))
                {
                    var _atttractStruc = new List<SPMS2CRS.SdlAttractions>();
                    for (int i = 0; i < pAttractions.Count; i++)
                    {
                        // Each local attraction is mapped to its transfer type one by one, in
                        // order, before the whole list is serialized as one payload.
                        _atttractStruc.Add(BelraBex.SdlAttractions.Map(pAttractions[i]));
                    }

                    byte[] bytes = null;
                    using (var memStream = new MemoryStream())
                    {
                        var binForm = new BinaryFormatter();
                        binForm.Serialize(memStream, _atttractStruc);
                        bytes = memStream.ToArray();
                    }

                    return BelraBex.SdlCache.PMS2WEB.SaveVenueAttractions(bytes);
                }
            }
            catch (Exception ex)
            {
                Utils.WriteLog(ex, Utils.LogType.Both);
            }
            return false;
        }


        /// <summary>
        /// The venue id is passed into the mapping, so the restaurant struct carries it to the
        /// remote side.
        /// </summary>
        public static bool SaveVenueRestaurant(BelraBex.SdlRestaurant pRestaurant, int pVenueID)
        {
            try
            {
                byte[] bytes = null;
                SPMS2CRS.SdlRestaurant _restaurantStruc = BelraBex.SdlRestaurant.Map(pRestaurant, pVenueID);

                using (var memStream = new MemoryStream())
                {
                    var binForm = new BinaryFormatter();
                    binForm.Serialize(memStream, _restaurantStruc);
                    bytes = memStream.ToArray();
                }
                return BelraBex.SdlCache.PMS2WEB.UploadVenueRestaurant1(bytes);
            }
            catch (Exception ex)
            {
                Utils.WriteLog(ex, Utils.LogType.Both);
            }
            return false;
        }

        /// <summary>
        /// Passes the remote result and message straight through; an exception returns false with
        /// its message in pMessage.
        /// </summary>
        public static bool RemoveRoomTypeFromProperty(int pChannelPropertyID, int pProductTypeID, out string pMessage)
        {
            pMessage = string.Empty;
            try
            {
                return BelraBex.SdlCache.PMS2WEB.RemoveRoomTypeFromProperty(pChannelPropertyID, pProductTypeID, out pMessage);
            }
            catch (Exception ex)
            {
                pMessage = ex.Message;Utils.WriteLog(ex, Utils.LogType.Both);
            }
            return false;
        }
       

        /// <summary>
        /// Processes the four image slots in the same way, then uploads the room type and finally
        /// the queued images. A slot with image data is saved locally, linked to the product type
        /// and queued. An empty slot has its local image deleted, its id reset to -1 and its remote
        /// image info removed at once, and none of these steps is undone if a later one fails.
        /// </summary>
        public static bool UploadRoomTypeInfo(Classes.WebRoomType pWebRoomType, BelraBex.Structs.RoomTypeImageStruct pImages, out string pMessage)
        {
            pMessage = string.Empty;
            try
            {
                List<SPMS2CRS.SdlImage.ImageStruct> _imageStructs = new List<SPMS2CRS.SdlImage.ImageStruct>();
                // Fetched once and changed by all four slot blocks, then saved once after them, so
                // all slot changes are stored together.
                BelraBex.SdhProductType _productType = BelraBex.SdlCache.GetProductType(pWebRoomType.ProductTypeID);


                if (pImages.Image1 != null && pImages.Image1.Image != null)
                {
                    // The image is saved before ImageID is copied into the slot, so the product
                    // type receives the id as it stands after saving.
                    pImages.Image1.Save();
                    _productType.Image1ID = pImages.Image1.ImageID;
                    _imageStructs.Add(new SPMS2CRS.SdlImage.ImageStruct()
                    {
                        Image = pImages.Image1.Image,
                        TableName = "SdRoomTypes",
                        ImageFieldName = "Image1",
                        VenueID = pWebRoomType.VenueID,
                        TagID = pWebRoomType.ProductTypeID,
                        TagFieldName = "ProductTypeID",
                        Tag2ID = pImages.Image1.BDCTagID,
                        Tag2FieldName = "BDCImage1TagID",
                        IsMainFieldName = "IsMain1",
                        IsMain = pImages.Image1.IsMain
                    });
                }
                else
                {
                    // Only a positive stored id has a local image to delete; the remote delete
                    // below runs either way.
                    if (_productType.Image1ID > 0)
                    {
                        var _image = new BelraBex.SdlImage(_productType.Image1ID);
                        _image.Delete();
                        _productType.Image1ID = -1;
                    }
                    // This remote delete runs during slot processing, before the room type itself
                    // is uploaded.
                    BelraBex.SdlCache.PMS2WEB.DeleteImageInfo("SdRoomTypes", "Image1", pWebRoomType.VenueID, pWebRoomType.ProductTypeID, "ProductTypeID");
                }

                if (pImages.Image2 != null && pImages.Image2.Image != null)
                {
                    pImages.Image2.Save();
                    _productType.Image2ID = pImages.Image2.ImageID;
                    _imageStructs.Add(new SPMS2CRS.SdlImage.ImageStruct()
                    {
                        Image = pImages.Image2.Image,
                        TableName = "SdRoomTypes",
                        ImageFieldName = "Image2",
                        VenueID = pWebRoomType.VenueID,
                        TagID = pWebRoomType.ProductTypeID,
                        TagFieldName = "ProductTypeID",
                        Tag2ID = pImages.Image2.BDCTagID,
                        Tag2FieldName = "BDCImage2TagID",
                        IsMainFieldName = "IsMain2",
                        IsMain = pImages.Image2.IsMain
                    });
                }
                else
                {
                    if (_productType.Image2ID > 0)
                    {
                        var _image = new BelraBex.SdlImage(_productType.Image2ID);
                        _image.Delete();
                        _productType.Image2ID = -1;
                    }
                    BelraBex.SdlCache.PMS2WEB.DeleteImageInfo("SdRoomTypes", "Image2", pWebRoomType.VenueID, pWebRoomType.ProductTypeID, "ProductTypeID");
                }

                if (pImages.Image3 != null && pImages.Image3.Image != null)
                {
                    pImages.Image3.Save();
                    _productType.Image3ID = pImages.Image3.ImageID;
                    _imageStructs.Add(new SPMS2CRS.SdlImage.ImageStruct()
                    {
                        Image = pImages.Image3.Image,
                        TableName = "SdRoomTypes",
                        ImageFieldName = "Image3",
                        VenueID = pWebRoomType.VenueID,
                        TagID = pWebRoomType.ProductTypeID,
                        TagFieldName = "ProductTypeID",
                        Tag2ID = pImages.Image3.BDCTagID,
                        Tag2FieldName = "BDCImage3TagID",
                        IsMainFieldName = "IsMain3",
                        IsMain = pImages.Image3.IsMain
                    });
                }
                else
                {
                    if (_productType.Image3ID > 0)
                    {
                        var _image = new BelraBex.SdlImage(_productType.Image3ID);
                        _image.Delete();
                        _productType.Image3ID = -1;
                    }
                    BelraBex.SdlCache.PMS2WEB.DeleteImageInfo("SdRoomTypes", "Image3", pWebRoomType.VenueID, pWebRoomType.ProductTypeID, "ProductTypeID");
                }

                if (pImages.Image4 != null && pImages.Image4.Image != null)
                {
                    pImages.Image4.Save();
                    _productType.Image4ID = pImages.Image4.ImageID;
                    _imageStructs.Add(new SPMS2CRS.SdlImage.ImageStruct()
                    {
                        Image = pImages.Image4.Image,
                        TableName = "SdRoomTypes",
                        ImageFieldName = "Image4",
                        VenueID = pWebRoomType.VenueID,
                        TagID = pWebRoomType.ProductTypeID,
                        TagFieldName = "ProductTypeID",
                        Tag2ID = pImages.Image4.BDCTagID,
                        Tag2FieldName = "BDCImage4TagID",
                        IsMainFieldName = "IsMain4",
                        IsMain = pImages.Image4.IsMain
                    });
                }
                else
                {
                    if (_productType.Image4ID > 0)
                    {
                        var _image = new BelraBex.SdlImage(_productType.Image4ID);
                        _image.Delete();
                        _productType.Image4ID = -1;
                    }
                    BelraBex.SdlCache.PMS2WEB.DeleteImageInfo("SdRoomTypes", "Image4", pWebRoomType.VenueID, pWebRoomType.ProductTypeID, "ProductTypeID");
                }

                // The result of Save is ignored; the room type upload below proceeds regardless.
                _productType.Save();

                byte[] bytes = null;

                // The room type is sent before its images, and the images are only sent if this
                // upload succeeds.
                var _inStruct = Classes.WebRoomType.Map(pWebRoomType);
                using (var memStream = new MemoryStream())
                {
                    var binForm = new BinaryFormatter();
                    binForm.Serialize(memStream, _inStruct);
                    bytes = memStream.ToArray();
                }

                // On failure the method returns before any image is uploaded, although the local
                // images, the product type and any remote deletions have already been stored.
                if (!BelraBex.SdlCache.PMS2WEB.UploadRoomTypeInfo(bytes))
                {
                    pMessage = "Error uploading roomtype";
                    return false;
                }

                // The byte array is reused for the image list, which may be empty when every slot
                // was cleared.
                using (var memStream = new MemoryStream())
                {
                    var binForm = new BinaryFormatter();
                    binForm.Serialize(memStream, _imageStructs);
                    bytes = memStream.ToArray();
                }

                // pMessage is passed by ref, so the remote method can set the message that the
                // caller sees.
                return BelraBex.SdlCache.PMS2WEB.UploadRoomTypeImages(bytes, ref pMessage);
            }
            catch (Exception ex)
            {
                pMessage = ex.Message;Utils.WriteLog(ex, Utils.LogType.Both);
            }
            return false;
        }

        /// <summary>
        /// The activity entry is written only when the remote removal succeeds; pPropertyName is
        /// used only in that log text.
        /// </summary>
        public static bool RemoveChannelProperty(int pChannelPropertyID, int pVenueID, string pPropertyName, int pActiveUserID)
        {
            bool _success = false;
            try
            {
                _success = BelraBex.SdlCache.PMS2WEB.RemoveChannelProperty(pChannelPropertyID, pVenueID);
                if (_success)
                {
                    SdlActivityLog.AddActivity("User removed channel property: '" + pPropertyName + "'", ActivityCategory.UI, -1, pActiveUserID);
                }
            }
            catch (Exception ex)
            {
                Utils.WriteLog(ex, Utils.LogType.Both);
            }
            return _success;
        }

        /// <summary>
        /// pOldHotelCode is used only in the activity text; the remote call receives just the new
        /// code, and failures or exceptions return false without a log entry.
        /// </summary>
        public static bool UpdatePropertyHotelcode(int pChannelPropertyID, int pVenueID, string pPropertyName, string pOldHotelCode, string pHotelCode, int pActiveUserID)
        {
            bool _success = false;
            try
            {
                _success = BelraBex.SdlCache.PMS2WEB.UpdatePropertyHotelcode(pChannelPropertyID, pVenueID, pHotelCode);
                if (_success)
                {
                    SdlActivityLog.AddActivity("User updated channel property hotelcode for '" + pPropertyName + "' from '" + pOldHotelCode + "' to '" + pHotelCode + "'", ActivityCategory.UI, -1, pActiveUserID);
                }
            }
            catch (Exception ex)
            {
                Utils.WriteLog(ex, Utils.LogType.Both);
            }
            return _success;
        }
      

    }


}
