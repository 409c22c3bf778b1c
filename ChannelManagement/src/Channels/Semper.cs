/*
 * Moves a venue's channel setup between the local property system and a web booking service
 * reached through SdlCache.PMS2WEB. The setup covers room types, extra products, logo and gallery
 * images, guest field settings, specials and agents. Uploads serialize objects with
 * BinaryFormatter into byte arrays, and downloads are deserialized through ChannelTypesBinder into
 * nested structs the caller can edit. Get methods merge local cache records (SdlCache.Products,
 * ProductTypes, ActiveVenueFromDB) with web data. Upload methods push the edited structs back and
 * also save local image, product, product type and venue records. Only GetAgents and UploadAgents
 * use the venue and channel IDs stored by the constructor; every other method is static and takes
 * the venue ID as a parameter.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Runtime.Serialization.Formatters.Binary;
using SBase;
using BelraBex;
using BelraBex.Enums;
using BelraBex.Structs;
using BelraBex.Views;
using SPMS2CRS;
using ImageStruct = ChannelManagement.ChannelManagementStructs.ImageStruct;
using SdlImage = BelraBex.SdlImage;
using ProductTypeTypes = BelraBex.Enums.ProductTypeTypes;

namespace ChannelManagement.Channels
{
  /// <summary>
  /// Groups the channel's edit structs with the methods that read and write them. Most methods log
  /// an exception and rethrow it wrapped with a channel-specific message. GetAllRoomTypeFacilities
  /// and GetPolicySetups only log it and return whatever they had built.
  /// </summary>
  public class Lordalia
  {
    /// <summary>
    /// Editable room type as built by GetRoomTypes and consumed by UploadRoomTypes. Images travel
    /// as base64 strings. Each ImageNChanged flag decides whether UploadRoomTypes touches that
    /// image slot at all.
    /// </summary>
    public struct RoomTypeDetails
    {
      public int ProductTypeID;
      public string Name;
      public string Description;
      public string ChildPolicy;
      /// <summary>
      /// UploadRoomTypes sends the room type's info only when this is above zero. GetRoomTypes
      /// always returns 0 here, so the caller has to set it.
      /// </summary>
      public int RoomCount;
      public int MaxGuests;
      public int MaxAdults;
      public int MaxChild1;
      public int MaxChild2;
      public int MaxChild3;
      /// <summary>
      /// An empty or null string together with Image1Changed deletes the image on the web and
      /// locally. A non-empty string replaces it.
      /// </summary>
      public string Image1;
      /// <summary>
      /// When false, UploadRoomTypes leaves slot 1 untouched, whatever Image1 holds.
      /// </summary>
      public bool Image1Changed;
      public string Image2;
      public bool Image2Changed;
      public string Image3;
      public bool Image3Changed;
      public string Image4;
      public bool Image4Changed;
      public string VideoLink;
      /// <summary>
      /// Only the time part reaches the web, as "HH:mm". The full value is saved on the local
      /// product type.
      /// </summary>
      public DateTime DisplayDateTime;
      public bool AlwaysVisible;
      public bool Smoking;
      public double FloorSize;
      /// <summary>
      /// Passed to the web room type as the same list reference. It is not copied.
      /// </summary>
      public List<SdlRoomType.RoomTypeFacility> Facilities;
    }

    /// <summary>
    /// Editable extra product as built by GetExtraProducts and consumed by UploadExtraProducts.
    /// ProductID links it to the local product.
    /// </summary>
    public struct ExtraProductDetails
    {
      public int ProductID;
      /// <summary>
      /// GetExtraProducts always sets -1. UploadExtraProducts fills it from the web upload and uses
      /// it as the key for the product's web images.
      /// </summary>
      public int CRS_ProductID;
      public string Name;
      public string Description;
      public decimal UnitPrice;
      public int MaxQuantity;
      /// <summary>
      /// Empty means the image is removed on upload. Unlike room types, there is no changed flag,
      /// so all four slots are processed every time.
      /// </summary>
      public string Image1;
      public string Image2;
      public string Image3;
      public string Image4;
    }

    /// <summary>
    /// Venue logo plus gallery images, each carrying a local ImageID and a base64 bitmap.
    /// </summary>
    public struct LordaliaChannelImages // Semper
    {
      /// <summary>
      /// An empty Base64Image makes UploadImages delete the current logo, if the venue has one.
      /// </summary>
      public ImageStruct LogoImage;
      /// <summary>
      /// GetImages pads this list to at least 16 entries. UploadImages skips entries whose
      /// Base64Image is empty.
      /// </summary>
      public List<ImageStruct> GalleryImages;
    }

    /// <summary>
    /// Enforce/Show flag pairs for each guest field. UploadEnforcedFieldSettings writes every flag
    /// to both the local venue and the web venue.
    /// </summary>
    public struct LordaliaGuestFieldSettings
    {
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
    /// One special as edited for upload or listed for display. GetActiveSpecials overwrites
    /// Description with display text that includes dates and voucher.
    /// </summary>
    public struct LordaliaActiveSpecial
    {
      public int SpecialID;
      public string Description;
      public DateTime StartDate;
      public DateTime EndDate;
      /// <summary>
      /// Value1 and Value2 are carried as plain objects between the web special and this struct
      /// without being read.
      /// </summary>
      public object Value1;
      public object Value2;
      public string Voucher;
      /// <summary>
      /// When above zero on a special whose SpecialID is ActiveRate, UploadSpecials uploads this
      /// rate before the special.
      /// </summary>
      public int RateNameID;
    }

    /// <summary>
    /// Looked up once in the constructor by channel ID. It holds the type's default value when the
    /// venue has no entry for that channel.
    /// </summary>
    private ChannelManagementStructs.VenueChannelInfo mVenueChannelInfo;
    /// <summary>
    /// Used together with mChannelID by the instance methods GetAgents and UploadAgents.
    /// </summary>
    private int mVenueID = 0;
    private int mChannelID = 0;

    /// <summary>
    /// Constructor
    /// </summary>
    /// <param name="pVenueID"></param>
    /// <param name="pChannelID"></param>
    public Lordalia(int pVenueID, int pChannelID)
    {
      // FirstOrDefault keeps construction from throwing when the channel is not linked to the
      // venue.
      mVenueChannelInfo = VenueChannels.GetVenueChannels(pVenueID).FirstOrDefault(C => C.mChannel.ChannelID == pChannelID);
      mVenueID = pVenueID;
      mChannelID = pChannelID;
    }

    /// <summary>
    /// This function returns all Semper channel agent details for the specified channel
    /// </summary>
    /// <returns></returns>
    public List<SdlAgent> GetAgents()
    {
      // Stays empty when the download call fails or returns no bytes, so callers always get a
      // list.
      List<SdlAgent> AgentList = new List<SdlAgent>();
      byte[] AgentBytes = null;
      // Agents are fetched per venue and channel, using the IDs stored by the constructor.
      if (SdlCache.PMS2WEB.GetSemperChannelAgents(mVenueID, mChannelID, out AgentBytes))
      {
        if (AgentBytes != null)
        {
          using (var AgentStream = new MemoryStream(AgentBytes))
          {
            BinaryFormatter bin = new BinaryFormatter { Binder = new ChannelTypesBinder() };
            // The bytes must hold a List<SdlAgent>. The result is sorted by Name for display.
            AgentList = ((List<SdlAgent>)bin.Deserialize(AgentStream)).OrderBy(A => A.Name).ToList();
          }
        }
      }
      return AgentList;
    }

    /// <summary>
    /// Upload specials to web
    /// </summary>
    /// <param name="pSpecials"></param>
    /// <param name="pVenueID"></param>
    /// <param name="pChannelID"></param>
    /// <returns></returns>
    public static ResponseStruct UploadSpecials(List<LordaliaActiveSpecial> pSpecials, int pVenueID, int pChannelID, int pActiveUserID)
    {
      // Starts as success; the validation and upload steps below can replace it with a failure.
      ResponseStruct Response = new ResponseStruct { Result = true, MessageText = "Specials uploaded successfully !" };
      try
      {
        // Validate for packages
        string RateValidation = string.Empty;
        // Collects only the specials that passed the rate checks. Rejected specials are left out,
        // not uploaded with an error.
        List <SdlChannelVenueSpecial> SpecialsToUpload = new List<SdlChannelVenueSpecial>();
        // One Rates helper is shared by every special in the loop, so package and rate uploads
        // reuse the same venue/channel context.
        Rates R = new Rates(pVenueID, pChannelID, -1);
        foreach (LordaliaActiveSpecial Special in pSpecials)
        {
          // ChannelID is set to -1 here. That same value is later passed as the first channel
          // argument to UploadPackageProducts.
          SdlChannelVenueSpecial SpecialToAdd = new SdlChannelVenueSpecial()
          {
            VenueID = pVenueID,
            ChannelID = -1,
            ChannelVenueSpecialID = -1,
            SpecialID = Special.SpecialID,
            Description = Special.Description,
            StartDate = Special.StartDate,
            EndDate = Special.EndDate,
            Value1 = Special.Value1,
            Value2 = Special.Value2,
            Voucher = Special.Voucher,
            RateNameID = Special.RateNameID
          };

          // Validate if rate is package
          if (SpecialToAdd.RateNameID > 0 && SpecialToAdd.SpecialID == (int)ChannelVenueSpecialId.ActiveRate)
          {
            // Check if rate is package
            if (SdlCache.GetRateIsPackage(SpecialToAdd.RateNameID))
            {
              // Get products that are not avaialble in semper channel
              string ProductValidation = string.Empty;
              // The out string carries a validation message, and the list holds the package
              // products to add to the channel before the rate.
              List<int> ProductsNotInChannel = R.GetPackageProducts(SpecialToAdd.RateNameID, out ProductValidation);
              // A null list or any validation text rejects this special. Its description and the
              // message are added as one line to RateValidation.
              if (ProductsNotInChannel == null || !string.IsNullOrEmpty(ProductValidation))
              {
                // Each rejected special adds one line. For example, two rejected packages produce
                // a two-line failure message.
                RateValidation += ("'" + SpecialToAdd.Description + "' could not be uploaded as '" + ProductValidation + "'\n");
              }
              else
              {
                // Add not available products to channel, and then add rate
                if ((ProductsNotInChannel.Count == 0 || R.UploadPackageProducts(ProductsNotInChannel, SpecialToAdd.ChannelID, pChannelID).Result) && R.UploadRate(SpecialToAdd.RateNameID))
                {
                  // Reached only when no products were missing or they uploaded successfully, and
                  // UploadRate then returned true. The && short-circuit skips UploadRate when the
                  // product upload fails.
                  SpecialsToUpload.Add(SpecialToAdd);
                }
              }
            }
            else
            {
              // Just upload rate
              if (R.UploadRate(SpecialToAdd.RateNameID))
              {
                // A non-package rate needs only UploadRate to succeed for the special to be kept.
                SpecialsToUpload.Add(SpecialToAdd);
              }
            }
          }
          else
          {
            // Specials that are not ActiveRate or carry no rate go through without any rate check.
            SpecialsToUpload.Add(SpecialToAdd);
          }
        }

        // List a rate's validation messages below specials message
        if (!string.IsNullOrEmpty(RateValidation))
        {
          // Processing continues after this: the specials that passed are still serialized and
          // uploaded, and the rejection lines become the failure message.
          Response = new ResponseStruct()
          {
            Result = false,
            MessageText = RateValidation
          };
        }

        // Serialize specials and upload to web
        byte[] DataToUpload;
        using (var ms = new MemoryStream())
        {
          BinaryFormatter bin = new BinaryFormatter();
          // All accepted specials go up as one SdlChannelVenueSpecial array in a single call, even
          // when that array is empty.
          bin.Serialize(ms, SpecialsToUpload.ToArray());
          DataToUpload = ms.ToArray();
        }
        // If this call fails, its message replaces any rate validation text built above.
        if (!SdlCache.PMS2WEB.UploadChannelVenueSpecials(-1, pVenueID, DataToUpload))
        {
          Response = new ResponseStruct() { Result = false, MessageText = "Could not upload specials !" };
        }
        // Log user activity
        if (Response.Result)
        {
          // Logged only when no special was rejected and the upload call succeeded.
          SdlActivityLog.AddActivity("User successfully uploaded specials", ActivityCategory.Input, -1, pActiveUserID);
        }
      }
      catch (System.Exception Exc)
      {
        Utils.WriteLog(Exc);
        // Any exception, including those from Rates or the web calls, reaches the caller as an
        // exception rather than as a false Response.
        throw new System.Exception("Could not upload Specials for semper channel", Exc);
      }
      return Response;
    }

    /// <summary>
    /// Upload extra products to web
    /// </summary>
    /// <param name="pExtraProducts"></param>
    /// <param name="pVenueID"></param>
    /// <returns></returns>
    public static ResponseStruct UploadExtraProducts(List<ExtraProductDetails> pExtraProducts, int pVenueID, int pActiveUserID)
    {
      // Web products for the venue are deleted first and then recreated from the list. If the
      // delete call returns false, nothing is sent and this success response is returned.
      ResponseStruct Response = new ResponseStruct { Result = true, MessageText = "Extra Products details uploaded successfully !" };
      try
      {
        // Delete extra products from web and recreate them
        if (SdlCache.PMS2WEB.DeleteVenueProducts(pVenueID))
        {
          // Products are handled in list order, and the first failure stops the loop, so later
          // products are not recreated on the web.
          for (int i = 0; i < pExtraProducts.Count; i++)
          {
            // ExtraProductDetails is a struct, so this is a copy. Setting CRS_ProductID below
            // changes only the copy, never the caller's list element.
            ExtraProductDetails ProductDetails = pExtraProducts[i];
            // Entries without a local product are skipped.
            if (ProductDetails.ProductID > 0)
            {
              // Create web product
              SdlProduct Product = new SdlProduct();
              Product.VenueID = pVenueID;
              // The web Code is the local product name. GetExtraProducts matches web products back
              // to local ones by Code == Name, so both sides depend on this.
              Product.Code = SdhProducts.GetProductName(ProductDetails.ProductID);
              Product.Type = SdhProducts.GetProductTypeName(ProductDetails.ProductID);
              if (!String.IsNullOrEmpty(ProductDetails.Description))
              {
                // A null or empty description is not sent; the field keeps SdlProduct's default.
                Product.Description = ProductDetails.Description.Trim();
              }
              Product.Price = ProductDetails.UnitPrice;
              Product.MaxQuantity = ProductDetails.MaxQuantity;


              // Upload web product
              byte[] DataToUpload;
              using (var ms = new MemoryStream())
              {
                BinaryFormatter bin = new BinaryFormatter();
                bin.Serialize(ms, Product);
                DataToUpload = ms.ToArray();
              }
              // Stays -1 unless the upload succeeds and returns the new web product ID.
              int NewCRSProductID = -1;
              if (!SdlCache.PMS2WEB.UploadProductInfo(DataToUpload, out NewCRSProductID))
              {
                // On failure, the break below skips this product's images and every product after
                // it.
                Response = new ResponseStruct() { Result = false, MessageText = "Could not upload extra products, Failed while Uploading Extra" + Product.Code + ", please try again !" };
              }
              else
              {
                // This new ID is what the image upload and delete calls below use as the web key
                // for this product.
                ProductDetails.CRS_ProductID = NewCRSProductID;
              }

              // Upload Images
              if (!Response.Result)
              {
                break;
              }

              if (Response.Result)
              {
                // Local product record whose four image IDs are updated below and saved once after
                // all slots are processed.
                SdhProduct SdhProduct = SdhProducts.GetProduct(ProductDetails.ProductID);
                // An empty slot removes the web image for this product. If a local image exists,
                // it is deleted and the ID is reset to -1.
                if (String.IsNullOrEmpty(ProductDetails.Image1))
                {
                  SdlCache.PMS2WEB.DeleteImageInfo("SdProducts", "Image1", pVenueID, ProductDetails.CRS_ProductID, "ProductID");
                  if (SdhProduct.Image1ID > 0)
                  {
                    SdlImage CurrentImage = new SdlImage(SdhProduct.Image1ID);
                    CurrentImage.Delete();
                    SdhProduct.Image1ID = -1;
                  }
                }
                else
                {
                  using (var ms = new MemoryStream())
                  {
                    BinaryFormatter bin = new BinaryFormatter();
                    // The base64 string is decoded to a bitmap and that bitmap object is
                    // serialized for the web call.
                    bin.Serialize(ms, ProductDetails.Image1.Base64StringToBitmap());
                    DataToUpload = ms.ToArray();
                  }
                  // A failed image upload sets the failure response but does not stop the
                  // remaining slots or the local save. The loop only stops after SdhProduct.Save.
                  if (!SdlCache.PMS2WEB.UploadImageInfo(DataToUpload, "SdProducts", "Image1", pVenueID, ProductDetails.CRS_ProductID, "ProductID"))
                  {
                    Response = new ResponseStruct() { Result = false, MessageText = "Could not upload extra product, " + ProductDetails.Name + " image 1, please try again !" };
                  }
                  // Built from the current local ID, so the existing local image record is reused.
                  // The ImageID read after Save is stored back on the product.
                  SdlImage Image = new SdlImage(SdhProduct.Image1ID);
                  Image.Image = ProductDetails.Image1.Base64StringToBitmap();
                  Image.Save();
                  SdhProduct.Image1ID = Image.ImageID;
                }
                // Slot 2 follows the same delete-or-upload steps as slot 1.
                if (String.IsNullOrEmpty(ProductDetails.Image2))
                {
                  SdlCache.PMS2WEB.DeleteImageInfo("SdProducts", "Image2", pVenueID, ProductDetails.CRS_ProductID, "ProductID");
                  if (SdhProduct.Image2ID > 0)
                  {
                    SdlImage CurrentImage = new SdlImage(SdhProduct.Image2ID);
                    CurrentImage.Delete();
                    SdhProduct.Image2ID = -1;
                  }
                }
                else
                {
                  using (var ms = new MemoryStream())
                  {
                    BinaryFormatter bin = new BinaryFormatter();
                    bin.Serialize(ms, ProductDetails.Image2.Base64StringToBitmap());
                    DataToUpload = ms.ToArray();
                  }
                  if (!SdlCache.PMS2WEB.UploadImageInfo(DataToUpload, "SdProducts", "Image2", pVenueID, ProductDetails.CRS_ProductID, "ProductID"))
                  {
                    Response = new ResponseStruct() { Result = false, MessageText = "Could not upload extra product, " + ProductDetails.Name + " image 2, please try again !" };
                  }
                  SdlImage Image = new SdlImage(SdhProduct.Image2ID);
                  Image.Image = ProductDetails.Image2.Base64StringToBitmap();
                  Image.Save();
                  SdhProduct.Image2ID = Image.ImageID;
                }
                // Slot 3 follows the same delete-or-upload steps as slot 1.
                if (String.IsNullOrEmpty(ProductDetails.Image3))
                {
                  SdlCache.PMS2WEB.DeleteImageInfo("SdProducts", "Image3", pVenueID, ProductDetails.CRS_ProductID, "ProductID");
                  if (SdhProduct.Image3ID > 0)
                  {
                    SdlImage CurrentImage = new SdlImage(SdhProduct.Image3ID);
                    CurrentImage.Delete();
                    SdhProduct.Image3ID = -1;
                  }
                }
                else
                {
                  using (var ms = new MemoryStream())
                  {
                    BinaryFormatter bin = new BinaryFormatter();
                    bin.Serialize(ms, ProductDetails.Image3.Base64StringToBitmap());
                    DataToUpload = ms.ToArray();
                  }
                  if (!SdlCache.PMS2WEB.UploadImageInfo(DataToUpload, "SdProducts", "Image3", pVenueID, ProductDetails.CRS_ProductID, "ProductID"))
                  {
                    Response = new ResponseStruct() { Result = false, MessageText = "Could not upload extra product, " + ProductDetails.Name + " image 3, please try again !" };
                  }
                  SdlImage Image = new SdlImage(SdhProduct.Image3ID);
                  Image.Image = ProductDetails.Image3.Base64StringToBitmap();
                  Image.Save();
                  SdhProduct.Image3ID = Image.ImageID;
                }
                // Slot 4 follows the same delete-or-upload steps as slot 1.
                if (String.IsNullOrEmpty(ProductDetails.Image4))
                {
                  SdlCache.PMS2WEB.DeleteImageInfo("SdProducts", "Image4", pVenueID, ProductDetails.CRS_ProductID, "ProductID");
                  if (SdhProduct.Image4ID > 0)
                  {
                    SdlImage CurrentImage = new SdlImage(SdhProduct.Image4ID);
                    CurrentImage.Delete();
                    SdhProduct.Image4ID = -1;
                  }
                }
                else
                {
                  using (var ms = new MemoryStream())
                  {
                    BinaryFormatter bin = new BinaryFormatter();
                    bin.Serialize(ms, ProductDetails.Image4.Base64StringToBitmap());
                    DataToUpload = ms.ToArray();
                  }
                  if (!SdlCache.PMS2WEB.UploadImageInfo(DataToUpload, "SdProducts", "Image4", pVenueID, ProductDetails.CRS_ProductID, "ProductID"))
                  {
                    Response = new ResponseStruct() { Result = false, MessageText = "Could not upload extra product, " + ProductDetails.Name + " image 4, please try again !" };
                  }
                  SdlImage Image = new SdlImage(SdhProduct.Image4ID);
                  Image.Image = ProductDetails.Image4.Base64StringToBitmap();
                  Image.Save();
                  SdhProduct.Image4ID = Image.ImageID;
                }
                // Saves all four updated image IDs at once, even when one of the image uploads
                // above failed.
                SdhProduct.Save();
              }
              if (!Response.Result)
              {
                break;
              }
            }
          }
        }
        // Log user activity
        if (Response.Result)
        {
          // Logged only when every product and image upload succeeded.
          SdlActivityLog.AddActivity("User successfully uploaded extra products details (Internet)", ActivityCategory.Input, -1, pActiveUserID);
        }
      }
      catch (System.Exception Exc)
      {
        Utils.WriteLog(Exc);
        throw new System.Exception("Could not upload Extra Products for semper channel", Exc);
      }
      return Response;
    }

    /// <summary>
    /// Upload room types to web
    /// </summary>
    /// <param name="pRoomTypes"></param>
    /// <param name="pVenueID"></param>
    /// <returns></returns>
    public static ResponseStruct UploadRoomTypes(List<RoomTypeDetails> pRoomTypes, int pVenueID)
    {
      // Success carries an empty message. The first pass uploads room type info, and the second
      // pass updates local product types and images.
      ResponseStruct Response = new ResponseStruct { Result = true, MessageText = "" };
      try
      {
        // Downloaded once so each room type updates its existing web record instead of always
        // creating a new one.
        List<SdlRoomType> RoomTypesFromWeb = Rooms.GetRoomTypesFromWeb(pVenueID).ToList();

        // upload room types
        foreach (RoomTypeDetails R in pRoomTypes)
        {
          // Room types without a product type or with RoomCount at zero or below are not sent to
          // the web. They are still processed in the image pass below.
          if (R.ProductTypeID > 0 && R.RoomCount > 0)
          {
            // Scans local products for one with this product type. The room type is uploaded only
            // if such a product exists, and only once.
            foreach (SdhProduct P in SdlCache.Products)
            {
              if (R.ProductTypeID == P.ProductTypeID)
              {
                if (R.RoomCount <= 0)
                {
                  break;
                }

                // When the web already has this product type, that object is reused, so fields not
                // set here keep their downloaded values.
                SdlRoomType RoomTypeToUpload = RoomTypesFromWeb.Find(RT => RT.ProductTypeID == P.ProductTypeID) ?? new SdlRoomType();
                // Always reset to 0 on every upload.
                RoomTypeToUpload.DisplaySequence = 0;
                RoomTypeToUpload.ProductTypeID = R.ProductTypeID;
                RoomTypeToUpload.ProductTypeName = SdhProductTypes.getName(R.ProductTypeID);
                RoomTypeToUpload.ChildPolicy = R.ChildPolicy;
                // MaxGuests becomes the overall MaxPax. The adult and child limits are sent
                // separately.
                RoomTypeToUpload.MaxPax = R.MaxGuests;
                RoomTypeToUpload.MaxPaxAdults = R.MaxAdults;
                RoomTypeToUpload.MaxPaxChild1 = R.MaxChild1;
                RoomTypeToUpload.MaxPaxChild2 = R.MaxChild2;
                RoomTypeToUpload.MaxPaxChild3 = R.MaxChild3;

                // Only the time of day is sent; for example, a value at 14:30 on any date is sent
                // as "14:30".
                RoomTypeToUpload.DisplayTime = R.DisplayDateTime.ToString("HH:mm");
                RoomTypeToUpload.AlwaysVisible = R.AlwaysVisible;

                RoomTypeToUpload.ProductTypeDescription = R.Description;
                RoomTypeToUpload.VideoLink = R.VideoLink;
                RoomTypeToUpload.VenueID = pVenueID;

                RoomTypeToUpload.Smoking = R.Smoking;
                RoomTypeToUpload.FloorSize = R.FloorSize;
                RoomTypeToUpload.Facilities = R.Facilities;

                byte[] DataToUpload;
                using (var ms = new MemoryStream())
                {
                  BinaryFormatter bin = new BinaryFormatter();
                  bin.Serialize(ms, RoomTypeToUpload);
                  DataToUpload = ms.ToArray();
                }
                // A failed upload stops both this product loop and, through the check below, the
                // outer room type loop.
                if (!SdlCache.PMS2WEB.UploadRoomTypeInfo(DataToUpload))
                {
                  Response = new ResponseStruct() { Result = false, MessageText = "Could not upload room types, please try again !" };
                  break;
                }
                // Stops after the first matching product, so each room type is sent once however
                // many products share its type.
                break;
              }
            }
          }
          if (!Response.Result)
          {
            break;
          }
        }

        // Upload room type images
        foreach (RoomTypeDetails R in pRoomTypes)
        {
          // Runs for every room type with a product type, even when the info pass above failed or
          // the room type was skipped there.
          if (R.ProductTypeID > 0)
          {
            byte[] DataToUpload;
            // Local product type that receives the edited values and new image IDs, then is saved
            // at the end of this block.
            SdhProductType ProductType = SdhProductTypes.getProductType(R.ProductTypeID);
            ProductType.MaxPax = R.MaxGuests;
            ProductType.InternetDescription = R.Description;
            ProductType.DisplayDateTime = R.DisplayDateTime;
            ProductType.AlwaysVisible = R.AlwaysVisible;
            ProductType.ChildPolicy = R.ChildPolicy;
            ProductType.VideoLink = R.VideoLink;

            // Slots not flagged as changed keep both their web image and local image ID.
            if (R.Image1Changed)
            {
              if (!String.IsNullOrEmpty(R.Image1))
              {
                using (var ms = new MemoryStream())
                {
                  BinaryFormatter bin = new BinaryFormatter();
                  bin.Serialize(ms, R.Image1.Base64StringToBitmap());
                  DataToUpload = ms.ToArray();
                }
                // On failure, this break exits the room type loop. ProductType.Save is skipped for
                // this room type, and the later room types are not processed.
                if (!SdlCache.PMS2WEB.UploadImageInfo(DataToUpload, "SdRoomTypes", "Image1", pVenueID, R.ProductTypeID, "ProductTypeID"))
                {
                  Response = new ResponseStruct() { Result = false, MessageText = "Could not upload room type, " + R.Name + " image 1, please try again !" };
                  break;
                }
                // The local image is written only after the web upload succeeds, reusing the
                // existing local image ID when there is one.
                SdlImage Image = new SdlImage(ProductType.Image1ID);
                Image.Image = R.Image1.Base64StringToBitmap();
                Image.Save();
                ProductType.Image1ID = Image.ImageID;
              }
              else
              {
                // An empty string on a changed slot removes the web image. If a local image
                // exists, it is deleted and the ID is reset to -1.
                SdlCache.PMS2WEB.DeleteImageInfo("SdRoomTypes", "Image1", pVenueID, R.ProductTypeID, "ProductTypeID");
                if (ProductType.Image1ID > 0)
                {
                  SdlImage Image = new SdlImage(ProductType.Image1ID);
                  Image.Delete();
                  ProductType.Image1ID = -1;
                }
              }
            }
            if (R.Image2Changed)
            {
              if (!String.IsNullOrEmpty(R.Image2))
              {
                using (var ms = new MemoryStream())
                {
                  BinaryFormatter bin = new BinaryFormatter();
                  bin.Serialize(ms, R.Image2.Base64StringToBitmap());
                  DataToUpload = ms.ToArray();
                }
                if (!SdlCache.PMS2WEB.UploadImageInfo(DataToUpload, "SdRoomTypes", "Image2", pVenueID, R.ProductTypeID, "ProductTypeID"))
                {
                  Response = new ResponseStruct() { Result = false, MessageText = "Could not upload room type, " + R.Name + " image 2, please try again !" };
                  break;
                }
                SdlImage Image = new SdlImage(ProductType.Image2ID);
                Image.Image = R.Image2.Base64StringToBitmap();
                Image.Save();
                ProductType.Image2ID = Image.ImageID;
              }
              else
              {
                SdlCache.PMS2WEB.DeleteImageInfo("SdRoomTypes", "Image2", pVenueID, R.ProductTypeID, "ProductTypeID");
                if (ProductType.Image2ID > 0)
                {
                  SdlImage Image = new SdlImage(ProductType.Image2ID);
                  Image.Delete();
                  ProductType.Image2ID = -1;
                }
              }
            }
            if (R.Image3Changed)
            {
              if (!String.IsNullOrEmpty(R.Image3))
              {
                using (var ms = new MemoryStream())
                {
                  BinaryFormatter bin = new BinaryFormatter();
                  bin.Serialize(ms, R.Image3.Base64StringToBitmap());
                  DataToUpload = ms.ToArray();
                }
                if (!SdlCache.PMS2WEB.UploadImageInfo(DataToUpload, "SdRoomTypes", "Image3", pVenueID, R.ProductTypeID, "ProductTypeID"))
                {
                  Response = new ResponseStruct() { Result = false, MessageText = "Could not upload room type, " + R.Name + " image 3, please try again !" };
                  break;
                }
                SdlImage Image = new SdlImage(ProductType.Image3ID);
                Image.Image = R.Image3.Base64StringToBitmap();
                Image.Save();
                ProductType.Image3ID = Image.ImageID;
              }
              else
              {
                SdlCache.PMS2WEB.DeleteImageInfo("SdRoomTypes", "Image3", pVenueID, R.ProductTypeID, "ProductTypeID");
                if (ProductType.Image3ID > 0)
                {
                  SdlImage Image = new SdlImage(ProductType.Image3ID);
                  Image.Delete();
                  ProductType.Image3ID = -1;
                }
              }
            }
            if (R.Image4Changed)
            {
              if (!String.IsNullOrEmpty(R.Image4))
              {
                using (var ms = new MemoryStream())
                {
                  BinaryFormatter bin = new BinaryFormatter();
                  bin.Serialize(ms, R.Image4.Base64StringToBitmap());
                  DataToUpload = ms.ToArray();
                }
                if (!SdlCache.PMS2WEB.UploadImageInfo(DataToUpload, "SdRoomTypes", "Image4", pVenueID, R.ProductTypeID, "ProductTypeID"))
                {
                  Response = new ResponseStruct() { Result = false, MessageText = "Could not upload room type, " + R.Name + " image 4, please try again !" };
                  break;
                }
                SdlImage Image = new SdlImage(ProductType.Image4ID);
                Image.Image = R.Image4.Base64StringToBitmap();
                Image.Save();
                ProductType.Image4ID = Image.ImageID;
              }
              else
              {
                SdlCache.PMS2WEB.DeleteImageInfo("SdRoomTypes", "Image4", pVenueID, R.ProductTypeID, "ProductTypeID");
                if (ProductType.Image4ID > 0)
                {
                  SdlImage Image = new SdlImage(ProductType.Image4ID);
                  Image.Delete();
                  ProductType.Image4ID = -1;
                }
              }
            }
            // Saves the edited fields and any new or cleared image IDs for this room type.
            ProductType.Save();
          }
        }
      }
      catch (System.Exception Exc)
      {
        Utils.WriteLog(Exc);
        throw new System.Exception("Could not upload Room Types semper channel", Exc);
      }
      return Response;
    }

    /// <summary>
    /// Upload Main and gallery images
    /// </summary>
    /// <param name="pImages"></param>
    /// <param name="pVenueID"></param>
    /// <returns></returns>
    public static ResponseStruct UploadImages(LordaliaChannelImages pImages, int pVenueID) // Semper
    {
      // The logo is handled first and the gallery second. The gallery is replaced only when the
      // logo step succeeded.
      ResponseStruct Response = new ResponseStruct { Result = true, MessageText = "Images Uploaded Successfully !" };
      try
      {
        // The local venue record comes from the cache's active venue; pVenueID is used only for
        // the web calls.
        SdlVenueInfo OriginalVenue = SdlCache.ActiveVenueFromDB;

        // Upload Logo
        if (!String.IsNullOrEmpty(pImages.LogoImage.Base64Image))
        {
          // Reuses the logo's existing local image ID, and the saved ID becomes the venue's
          // MainImageID.
          SdlImage LogoImage = new SdlImage(pImages.LogoImage.ImageID);
          LogoImage.Image = pImages.LogoImage.Base64Image.Base64StringToBitmap();
          LogoImage.Save();
          OriginalVenue.MainImageID = LogoImage.ImageID;

          // Data to upload
          byte[] pDataToUpload;
          using (var ms = new System.IO.MemoryStream())
          {
            BinaryFormatter bin = new BinaryFormatter();
            // The web receives the bitmap held by the saved local image, not the base64 text.
            bin.Serialize(ms, LogoImage.Image);
            pDataToUpload = ms.ToArray();
            ms.Close();
          }
          // The venue main image call has no record key arguments, unlike the product and room
          // type image calls.
          if (!SdlCache.PMS2WEB.UploadImageInfo(pDataToUpload, "SdVenues", "MainImage", pVenueID))
          {
            Response = new ResponseStruct() { Result = false, MessageText = "Could upload main image, please try again !" };
          }
        }
        else if (OriginalVenue.MainImageID > 0)
        {
          // No logo supplied while one exists: the local image is deleted, MainImageID is reset to
          // -1, and the web copy is removed.
          SdlImage LogoImage = new SdlImage(OriginalVenue.MainImageID);
          LogoImage.Delete();
          OriginalVenue.MainImageID = -1;

          // Update web to match
          SdlCache.PMS2WEB.DeleteImageInfo("SdVenues", "MainImage", pVenueID);
        }
        // Update venue info with new image ids
        OriginalVenue.Save();

        // Upload Gallery Images
        if (Response.Result)
        {
          // The web gallery and all local gallery images are deleted before any new ones are
          // created. A failure partway therefore leaves only the images uploaded before it.
          SdlCache.PMS2WEB.DeleteGalleryImageInfo(pVenueID);
          SdlImage.DeleteGalleryImages();

          // Iterate gallery images to create them
          foreach (ImageStruct GalleryImageToUpload in pImages.GalleryImages)
          {
            // Blank entries, such as the padding GetImages adds, are skipped rather than uploaded.
            if (!String.IsNullOrEmpty(GalleryImageToUpload.Base64Image))
            {
              // Create local images
              SdlImage GalleryImage = new SdlImage(GalleryImageToUpload.ImageID);
              GalleryImage.Image = GalleryImageToUpload.Base64Image.Base64StringToBitmap();
              // The gallery flag must be set before Save so that LoadGalleryImages and
              // DeleteGalleryImages include this image.
              GalleryImage.IsGalleryImage = true;
              // Saved locally first so its ImageID can be sent with the web upload.
              GalleryImage.Save();

              // Data to upload
              byte[] pDataToUpload;
              using (var ms = new System.IO.MemoryStream())
              {
                BinaryFormatter bin = new BinaryFormatter();
                bin.Serialize(ms, GalleryImage.Image);
                pDataToUpload = ms.ToArray();
              }
              // Each gallery image is sent separately with its local image ID.
              if (!SdlCache.PMS2WEB.UploadGalleryImageInfo(pDataToUpload, pVenueID, GalleryImage.ImageID))
              {
                Response = new ResponseStruct() { Result = false, MessageText = "Could not upload Gallery Images, please try again !" };
              }
              if (!Response.Result)
              {
                // Stops at the first failed gallery upload; the remaining images are not created
                // locally or on the web.
                break;
              }
            }
          }
        }
      }
      catch (System.Exception Exc)
      {
        Utils.WriteLog(Exc);
        throw new System.Exception("Could not upload Main and Gallery Images for semper channel", Exc);
      }
      return Response;
    }

    /// <summary>
    /// Upload enforced field settings to web
    /// </summary>
    /// <param name="pData"></param>
    /// <param name="pVenueID"></param>
    /// <returns></returns>
    public static ResponseStruct UploadEnforcedFieldSettings(LordaliaGuestFieldSettings pData, int pVenueID)
    {
      // Starts as failure and becomes success only when the web venue upload returns true.
      ResponseStruct Response = new ResponseStruct() { Result = false, MessageText = "Could upload Enforced field settings, please try again !" };
      try
      {
        // Update local proporties
        SdlVenueInfo LocalVenue = SdlCache.ActiveVenueFromDB;
        // The local venue is saved before the web is contacted, so the local settings persist even
        // when the web upload fails.
        LocalVenue.EnforceOnlineModeOfTravel = pData.EnforceModeOfTravel;
        LocalVenue.EnforceOnlineBusinessSource = pData.EnforceBusinessSource;
        LocalVenue.EnforceOnlineTelNo = pData.EnforceTelNo;
        LocalVenue.EnforceOnlineMobileNo = pData.EnforceMobileNo;
        LocalVenue.EnforceOnlineAddress = pData.EnforceAddress;
        LocalVenue.EnforceOnlineNationality = pData.EnforceNationality;
        LocalVenue.EnforceOnlineIDPassport = pData.EnforceIDPassport;

        LocalVenue.ShowOnlineModeOfTravel = pData.ShowModeOfTravel;
        LocalVenue.ShowOnlineBusinessSource = pData.ShowBusinessSource;
        LocalVenue.ShowOnlineTelNo = pData.ShowTelNo;
        LocalVenue.ShowOnlineMobileNo = pData.ShowMobileNo;
        LocalVenue.ShowOnlineAddress = pData.ShowAddress;
        LocalVenue.ShowOnlineNationality = pData.ShowNationality;
        LocalVenue.ShowOnlineIDPassport = pData.ShowIDPassport;
        // Saves the seven Enforce and seven Show flags to the local venue record.
        LocalVenue.Save();

        // Get current web venue
        byte[] CurrentWebVenueDetails = null;
        // Fallback when the download fails: a new web venue that carries only the VenueID plus the
        // flags set below.
        SdlVenue NewWebVenue = new SdlVenue() { VenueID = pVenueID };
        if (SdlCache.PMS2WEB.DownloadVenue(pVenueID, out CurrentWebVenueDetails))
        {
          using (var ms = new MemoryStream(CurrentWebVenueDetails))
          {
            BinaryFormatter bin = new BinaryFormatter { Binder = new ChannelTypesBinder() };
            // Starting from the downloaded venue keeps its other web fields unchanged when the
            // whole venue is uploaded again.
            NewWebVenue = (SdlVenue)bin.Deserialize(ms);
          }
        }
        // Update necessary properties
        NewWebVenue.EnforceModeOfTravel = pData.EnforceModeOfTravel;
        // The same Enforce/Show values that were just saved locally are copied onto the web venue.
        NewWebVenue.EnforceBusinessSource = pData.EnforceBusinessSource;
        NewWebVenue.EnforceTelNo = pData.EnforceTelNo;
        NewWebVenue.EnforceMobileNo = pData.EnforceMobileNo;
        NewWebVenue.EnforceAddress = pData.EnforceAddress;
        NewWebVenue.EnforceNationality = pData.EnforceNationality;
        NewWebVenue.EnforceIDPassport = pData.EnforceIDPassport;

        NewWebVenue.ShowModeOfTravel = pData.ShowModeOfTravel;
        NewWebVenue.ShowBusinessSource = pData.ShowBusinessSource;
        NewWebVenue.ShowTelNo = pData.ShowTelNo;
        NewWebVenue.ShowMobileNo = pData.ShowMobileNo;
        NewWebVenue.ShowAddress = pData.ShowAddress;
        NewWebVenue.ShowNationality = pData.ShowNationality;
        NewWebVenue.ShowIDPassport = pData.ShowIDPassport;

        // Upload new web venue
        byte[] NewWebVenueDetailBytes;
        using (var ms = new System.IO.MemoryStream())
        {
          BinaryFormatter bin = new BinaryFormatter();
          // The complete SdlVenue is serialized and uploaded, not just the changed flags.
          bin.Serialize(ms, NewWebVenue);
          NewWebVenueDetailBytes = ms.ToArray();
        }
        if (SdlCache.PMS2WEB.UploadVenueInfoNew(NewWebVenueDetailBytes))
        {
          // Called only after a successful web upload.
          LocalVenue.UpdateCRSActive(true);
          // Success carries an empty message.
          Response = new ResponseStruct() { Result = true, MessageText = "" };
        }
      }
      catch (System.Exception Exc)
      {
        Utils.WriteLog(Exc);
        throw new System.Exception("Could not upload Venue Info New for semper channel", Exc);
      }
      return Response;
    }

    /// <summary>
    /// Upload agent details to web
    /// </summary>
    /// <param name="pAgents"></param>
    /// <returns></returns>
    public ResponseStruct UploadAgents(List<SdlAgent> pAgents)
    {
      // Agents go up first; their rates are uploaded only after the agent upload succeeds.
      ResponseStruct Response = new ResponseStruct { Result = true, MessageText = "Agent Details uploaded successfully !" };
      try
      {
        // Upload agents based on venue ID
        byte[] DataToUpload;
        using (var ms = new MemoryStream())
        {
          BinaryFormatter bin = new BinaryFormatter();
          // The whole list goes up in one call for the venue and channel stored by the
          // constructor.
          bin.Serialize(ms, pAgents);
          DataToUpload = ms.ToArray();
        }
        if (SdlCache.PMS2WEB.UploadSemperChannelAgents(mVenueID, mChannelID, DataToUpload))
        {
          if (DataToUpload != null)
          {
            // One Rates helper serves every agent, using the stored venue and channel IDs.
            Rates R = new Rates(mVenueID, mChannelID, -1);
            foreach (SdlAgent Agent in pAgents)
            {
              // Agents without a rate need no rate upload.
              if (Agent.RateNameID > 0)
              {
                if (SdlCache.GetRateIsPackage(Agent.RateNameID))
                {
                  string RateValidation = string.Empty;
                  // For a package rate, the out string carries validation text and the list holds
                  // the products to add to the channel first.
                  List<int> RatesNotInChannel = R.GetPackageProducts(Agent.RateNameID, out RateValidation);
                  // The rate is uploaded only when the list is non-null, there is no validation
                  // text, and either no products are missing or the product upload succeeded.
                  if (RatesNotInChannel != null && string.IsNullOrEmpty(RateValidation) && (RatesNotInChannel.Count == 0 || R.UploadPackageProducts(RatesNotInChannel, mChannelID, mChannelID).Result))
                  {
                    // UploadRate results are not checked here, so a failed rate upload still
                    // returns the success response.
                    R.UploadRate(Agent.RateNameID);
                  }
                }
                else
                {
                  // A non-package rate is uploaded directly.
                  R.UploadRate(Agent.RateNameID);
                } 
              }
            }
          }
        }
        else
        {
          // Only a failed agent upload turns the response into a failure.
          Response = new ResponseStruct { Result = false, MessageText = "Could not upload Agent details !" };
        }
      }
      catch (System.Exception Exc)
      {
        Utils.WriteLog(Exc);
        throw new System.Exception("Could not upload Agent details for semper channel", Exc);
      }
      return Response;
    }

    /// <summary>
    /// Get room types from cus crs
    /// </summary>
    /// <param name="pVenueID"></param>
    /// <returns></returns>
    public static List<RoomTypeDetails> GetRoomTypes(int pVenueID)
    {
      // One entry per active accommodation product type in the local cache. Web data fills in
      // fields where the web already has that room type.
      List<RoomTypeDetails> RoomList = new List<RoomTypeDetails>();
      try
      {
        // Get web room types details to compare with, uses web to download images from
        List<RoomTypeImageStruct> RoomTypeImageList = Rooms.GetRoomTypeImages();
        // Looked up by ProductTypeID for each local product type to decide which values come from
        // the web.
        List<SdlRoomType> WebRoomTypes = Rooms.GetRoomTypesFromWeb(pVenueID).ToList();
        // With no cached product types the result is an empty list.
        if (SdlCache.ProductTypes != null)
        {
          foreach (SdhProductType PT in SdlCache.ProductTypes)
          {
            // Ensure production type is active and is an accommodation type
            if (PT.IsActive && PT.ProductTypeType == ProductTypeTypes.Accommodation)
            {
              // Get room type images from RoomTypeImageList
              RoomTypeImageStruct RTI = RoomTypeImageList.Find(R => R.ProductTypeID == PT.ProductTypeID);
              // web room type
              SdlRoomType WebRoom = WebRoomTypes.Find(R => R.ProductTypeID == PT.ProductTypeID);
              // RoomCount is always 0 here, so UploadRoomTypes skips the info upload until the
              // caller sets a positive count.
              RoomTypeDetails Room;
              // Not on the web yet: description and child policy come from the local type, and the
              // adult/child limits, smoking and floor size start at zero or false.
              if (WebRoom == null)
              {
                Room = new RoomTypeDetails()
                {
                  ProductTypeID = PT.ProductTypeID,
                  Name = PT.Name,
                  RoomCount = 0,

                  Description = PT.Description,
                  ChildPolicy = PT.ChildPolicy,
                  MaxGuests = PT.MaxPax,
                  MaxAdults = 0,
                  MaxChild1 = 0,
                  MaxChild2 = 0,
                  MaxChild3 = 0,
                  Image1 = RTI.Image1 == null || RTI.Image1.ImageThumb == null ? null : RTI.Image1.ImageThumb.ToBase64String(),
                  Image2 = RTI.Image2 == null || RTI.Image2.ImageThumb == null ? null : RTI.Image2.ImageThumb.ToBase64String(),
                  Image3 = RTI.Image3 == null || RTI.Image3.ImageThumb == null ? null : RTI.Image3.ImageThumb.ToBase64String(),
                  Image4 = RTI.Image4 == null || RTI.Image4.ImageThumb == null ? null : RTI.Image4.ImageThumb.ToBase64String(),
                  VideoLink = PT.VideoLink,
                  DisplayDateTime = PT.DisplayDateTime,
                  AlwaysVisible = PT.AlwaysVisible,

                  Smoking = false,
                  FloorSize = 0,
                  Facilities = new List<SdlRoomType.RoomTypeFacility>(),
                };
              }
              else
              {
                // Already on the web: description, child policy, the adult and child limits,
                // smoking, floor size and facilities come from the web. MaxGuests, video link,
                // display time and visibility always come from the local type.
                Room = new RoomTypeDetails()
                {
                  ProductTypeID = PT.ProductTypeID,
                  Name = PT.Name,
                  RoomCount = 0,

                  // Web data
                  Description = WebRoom.ProductTypeDescription,
                  ChildPolicy = WebRoom.ChildPolicy,
                  MaxGuests = PT.MaxPax,
                  MaxAdults = WebRoom.MaxPaxAdults,
                  MaxChild1 = WebRoom.MaxPaxChild1,
                  MaxChild2 = WebRoom.MaxPaxChild2,
                  MaxChild3 = WebRoom.MaxPaxChild3,
                  Image1 = RTI.Image1 == null || RTI.Image1.ImageThumb == null ? null : RTI.Image1.ImageThumb.ToBase64String(),
                  Image2 = RTI.Image2 == null || RTI.Image2.ImageThumb == null ? null : RTI.Image2.ImageThumb.ToBase64String(),
                  Image3 = RTI.Image3 == null || RTI.Image3.ImageThumb == null ? null : RTI.Image3.ImageThumb.ToBase64String(),
                  Image4 = RTI.Image4 == null || RTI.Image4.ImageThumb == null ? null : RTI.Image4.ImageThumb.ToBase64String(),
                  VideoLink = PT.VideoLink,
                  DisplayDateTime = PT.DisplayDateTime,
                  AlwaysVisible = PT.AlwaysVisible,

                  Smoking = WebRoom.Smoking,
                  FloorSize = WebRoom.FloorSize,
                  Facilities = WebRoom.Facilities
                };
              }
              // Images in both branches are base64 thumbnails, or null when the slot has no image
              // or thumbnail.
              RoomList.Add(Room);
            }
          }
        }
      }
      catch (System.Exception Exc)
      {
        Utils.WriteLog(Exc);
        throw new System.Exception("Could not get Room types for semper channel", Exc);
      }
      return RoomList;
    }

    /// <summary>
    /// Get extra products from cus crs
    /// </summary>
    /// <param name="pVenueID"></param>
    /// <returns></returns>
    public static List<ExtraProductDetails> GetExtraProducts(int pVenueID)
    {
      // Lists local extra products with their web price, description and maximum quantity where a
      // web match exists.
      List<ExtraProductDetails> Products = new List<ExtraProductDetails>();
      try
      {
        // With no cached products, the web is not queried and the result is empty.
        if (SdlCache.Products != null)
        {
          // Downloaded once and searched for each local product.
          List<SdlProduct> WebProducts = GetExtraProductsWeb(pVenueID);
          foreach (SdhProduct P in SdlCache.Products)
          {
            // Only active, non-accommodation products flagged as own-website products are listed.
            if (SdlCache.IsNonAccommodation(P.ProductID) && P.IsActive && P.OwnWebsiteProduct)
            {
              // Matched by web Code against the local product Name, which is how
              // UploadExtraProducts sets Code. The first match wins.
              SdlProduct webProduct = WebProducts.FirstOrDefault(e => e.Code == P.Name);
              if (webProduct == null)
              {
                // Without a match, an empty SdlProduct supplies the default description, price and
                // quantity.
                webProduct = new SdlProduct();
              }

              // Images are read from the local image records by the product's four image IDs and
              // converted to base64.
              Products.Add(new ExtraProductDetails()
              {
                ProductID = P.ProductID,
                CRS_ProductID = -1, // Always send up itme as new due to risk of updating a shared product CRS translates the product
                Name = P.Name,
                Description = webProduct.Description,
                UnitPrice = webProduct.Price,
                MaxQuantity = webProduct.MaxQuantity,
                Image1 = SdlImage.GetBitmap(P.Image1ID).ToBase64String(),
                Image2 = SdlImage.GetBitmap(P.Image2ID).ToBase64String(),
                Image3 = SdlImage.GetBitmap(P.Image3ID).ToBase64String(),
                Image4 = SdlImage.GetBitmap(P.Image4ID).ToBase64String()
              });
            }
          }
        }
      }
      catch (System.Exception Exc)
      {
        Utils.WriteLog(Exc);
        throw new System.Exception("Could not get extra products for semper channel", Exc);
      }
      return Products;
    }

    /// <summary>
    /// Get extra products for web
    /// </summary>
    /// <param name="pVenueID"></param>
    /// <returns></returns>
    public static List<SdlProduct> GetExtraProductsWeb(int pVenueID)
    {
      // Empty when the download call fails or returns no bytes.
      List<SdlProduct> Products = new List<SdlProduct>();
      try
      {
        byte[] ProductBytes = null;
        if (SdlCache.PMS2WEB.DownloadVenueProducts(pVenueID, out ProductBytes))
        {
          if (ProductBytes != null)
          {
            using (var ms = new MemoryStream(ProductBytes))
            {
              BinaryFormatter bin = new BinaryFormatter { Binder = new ChannelTypesBinder() };
              // The downloaded bytes must hold an SdlProduct array, which is converted to a list.
              Products = ((SdlProduct[])bin.Deserialize(ms)).ToList();
            }
          }
        }
      }
      catch (System.Exception Exc)
      {
        Utils.WriteLog(Exc);
        throw new System.Exception("Could not get extra products web", Exc);
      }
      return Products;
    }

    /// <summary>
    /// Get images for semper channel
    /// </summary>
    /// <param name="pVenueID"></param>
    /// <returns></returns>
    public static LordaliaChannelImages GetImages(int pVenueID)
    {
      // The gallery list is created before the try so it is never null.
      LordaliaChannelImages Images = new LordaliaChannelImages();
      Images.GalleryImages = new List<ImageStruct>();
      try
      {
        // The logo is loaded from the active venue's MainImageID, not from pVenueID.
        Images.LogoImage = new ImageStruct() { ImageID = SdlCache.ActiveVenueFromDB.MainImageID, Base64Image = new SdlImage(SdlCache.ActiveVenueFromDB.MainImageID).Image.ToBase64String() };
        // Each local gallery image becomes an entry carrying its ImageID and base64 bitmap.
        foreach (SdlImage GalleryImage in SdlImage.LoadGalleryImages())
        {
          Images.GalleryImages.Add(new ImageStruct() { ImageID = GalleryImage.ImageID, Base64Image = GalleryImage.Image.ToBase64String() });
        }

        // Pads the gallery to 16 slots; for example, 5 stored images get 11 blank entries, while
        // more than 16 are returned without padding or trimming.
        if (Images.GalleryImages.Count <= 16)
        {
          int MissingCount = 16 - Images.GalleryImages.Count;
          for (int i = 0; i < MissingCount; i++)
          {
            // Blank slots carry ImageID -1 and an empty string; UploadImages skips them.
            Images.GalleryImages.Add(new ImageStruct() { ImageID = -1, Base64Image = String.Empty });
          }
        }
      }
      catch (System.Exception Exc)
      {
        Utils.WriteLog(Exc);
        throw new System.Exception("Could not get images for semper channel", Exc);
      }
      return Images;
    }

    /// <summary>
    /// Get all specials for semper channel
    /// </summary>
    /// <param name="pVenueID"></param>
    /// <returns></returns>
    public static List<BelraBex.Structs.SemperSpecial> GetAllSpecials(int pVenueID)
    {
      // Returns the full list of special types offered by the web, holding only ID and
      // description.
      List<SemperSpecial> AllSpecialList = new List<SemperSpecial>();
      try
      {
        List<SPMS2CRS.SdlSpecial> Specials = new List<SPMS2CRS.SdlSpecial>();
        byte[] SpecialBytes = null;
        // This download takes no venue argument; pVenueID is not passed on.
        if (SdlCache.PMS2WEB.DownloadSpecials(out SpecialBytes))
        {
          using (var ms = new MemoryStream(SpecialBytes))
          {
            BinaryFormatter bin = new BinaryFormatter { Binder = new ChannelTypesBinder() };
            // The bytes must hold an SdlSpecial array.
            Specials = ((SPMS2CRS.SdlSpecial[])bin.Deserialize(ms)).ToList();
          }
          if (Specials != null && Specials.Count > 0)
          {
            foreach (SPMS2CRS.SdlSpecial Special in Specials)
            {
              // Only SpecialID and Description are copied into each SemperSpecial.
              AllSpecialList.Add(new SemperSpecial()
              {
                SpecialID = Special.SpecialID,
                Description = Special.Description
              });
            }
          }
        }
      }
      catch (System.Exception Exc)
      {
        Utils.WriteLog(Exc);
        throw new System.Exception("Could not get all specials for semper channel", Exc);
      }
      return AllSpecialList;
    }

    /// <summary>
    /// Get sdl channel venue specials for web
    /// </summary>
    /// <param name="pVenueID"></param>
    /// <returns></returns>
    public static List<SdlChannelVenueSpecial> GetSdlChannelVenueSpecials(int pVenueID)
    {
      // Empty when the download fails or returns no bytes. This method has no try block, so
      // exceptions reach the caller unwrapped.
      List<SdlChannelVenueSpecial> ActiveSpecials = new List<SdlChannelVenueSpecial>();
      byte[] SpecialBytes = null;
      if (SdlCache.PMS2WEB.DownloadVenueSpecials(pVenueID, out SpecialBytes))
      {
        if (SpecialBytes != null)
        {
          using (var ms = new MemoryStream(SpecialBytes))
          {
            BinaryFormatter bin = new BinaryFormatter { Binder = new ChannelTypesBinder() };
            // Sorted by SpecialID, highest first, before being returned.
            ActiveSpecials = ((SdlChannelVenueSpecial[])bin.Deserialize(ms)).OrderByDescending(S => S.SpecialID).ToList();
          }
        }
      }
      return ActiveSpecials;
    }

    /// <summary>
    /// Get web specials
    /// </summary>
    /// <param name="pVenueID"></param>
    /// <returns></returns>
    public static List<ChannelManagement.Classes.SdlChannelVenueSpecial> GetWebSpecials(int pVenueID)
    {
      // Reuses the sorted download and maps each special to the ChannelManagement class, keeping
      // that order.
      List<SdlChannelVenueSpecial> ActiveSpecials = GetSdlChannelVenueSpecials(pVenueID);
      List<Classes.SdlChannelVenueSpecial> WebVenueSpecialList = new List<Classes.SdlChannelVenueSpecial>();
      // A null or empty download returns an empty list.
      if (!SdlCache.ListIsNullOrEmpty(ActiveSpecials))
      {
        for (int i = 0; i < ActiveSpecials.Count; i++)
        {
          WebVenueSpecialList.Add(ChannelManagement.Classes.SdlChannelVenueSpecial.Map(ActiveSpecials[i]));
        }
      }
      return WebVenueSpecialList;
    }

    /// <summary>
    /// Get all room types facilities for semper channel
    /// </summary>
    /// <returns></returns>
    public static List<ChannelManagement.Classes.WebRoomType.RoomTypeFacility> GetAllRoomTypeFacilities()
    {
      // Returns web room type facilities mapped to the ChannelManagement class.
      List<ChannelManagement.Classes.WebRoomType.RoomTypeFacility> MappedFacilityList = new List<Classes.WebRoomType.RoomTypeFacility>();
      try
      {
        List<SdlRoomType.RoomTypeFacility> FacilityList = new List<SdlRoomType.RoomTypeFacility>();
        byte[] FacilityBytes = null;
        // When the call fails, FacilityList stays empty and an empty list is returned.
        if (SdlCache.PMS2WEB.GetAllRoomTypeFacilities(out FacilityBytes))
        {
          using (var ms = new MemoryStream(FacilityBytes))
          {
            BinaryFormatter bin = new BinaryFormatter { Binder = new ChannelTypesBinder() };
            FacilityList = (List<SdlRoomType.RoomTypeFacility>)bin.Deserialize(ms);
          }
        }
        if (!SdlCache.ListIsNullOrEmpty(FacilityList))
        {
          for (int i = 0; i < FacilityList.Count; i++)
          {
            MappedFacilityList.Add(ChannelManagement.Classes.WebRoomType.RoomTypeFacility.Map(FacilityList[i]));
          }
        }
      }
      catch (System.Exception Exc)
      {
        // Only logged, so a failure returns whatever was mapped before it, possibly an empty list.
        Utils.WriteLog(Exc);
      }
      return MappedFacilityList;
    }

    /// <summary>
    /// Get active specials for semper channel
    /// </summary>
    /// <param name="pVenueID"></param>
    /// <returns></returns>
    public static List<LordaliaActiveSpecial> GetActiveSpecials(int pVenueID) // Semper
    {
      // Builds display entries for the venue's current specials, using the sorted download from
      // GetSdlChannelVenueSpecials.
      List<LordaliaActiveSpecial> ActiveSpecials = new List<LordaliaActiveSpecial>();
      try
      {
        // Get all active specials for the selected venue
        List<SdlChannelVenueSpecial> Specials = GetSdlChannelVenueSpecials(pVenueID);
        // No specials, or a null list, gives an empty result.
        if (Specials != null && Specials.Count > 0)
        {
          foreach (SdlChannelVenueSpecial Special in Specials)
          {
            // All fields are copied, then Description is replaced below with display text.
            LordaliaActiveSpecial ActiveSpecial = new LordaliaActiveSpecial()
            {
              SpecialID = Special.SpecialID,
              Description = Special.Description,
              StartDate = Special.StartDate,
              EndDate = Special.EndDate,
              Value1 = Special.Value1,
              Value2 = Special.Value2,
              Voucher = Special.Voucher,
              RateNameID = Special.RateNameID
            };
            // Most specials show their date range, formatted "dd MMMM yyyy" (day, full month name,
            // year). The two advance deposit types show no dates.
            if(Special.SpecialID != (int)ChannelVenueSpecialId.AdvanceDeposit && Special.SpecialID != (int)ChannelVenueSpecialId.AdvanceDepPercentage)
            {
              // The voucher suffix is added only when a voucher code is present.
              ActiveSpecial.Description = Special.Description + " between " + Special.StartDate.ToString("dd MMMM yyyy") + " and " + Special.EndDate.ToString("dd MMMM yyyy") + (string.IsNullOrEmpty(Special.Voucher) ? "" : " - Voucher code: " + Special.Voucher);
            }
            else
            {
              ActiveSpecial.Description = Special.Description + (string.IsNullOrEmpty(Special.Voucher) ? "" : " - Voucher code: " + Special.Voucher);
            }
            ActiveSpecials.Add(ActiveSpecial);
          }
        }
      }
      catch (System.Exception Exc)
      {
        Utils.WriteLog(Exc);
        throw new System.Exception("Could not get active specials for semper channel", Exc);
      }
      return ActiveSpecials;
    }

    /// <summary>
    /// Get policy setups for web
    /// </summary>
    /// <param name="pVenueID"></param>
    /// <param name="pChannelPropertyID"></param>
    /// <returns></returns>
    public static List<ChannelManagement.Classes.WebRoomType.PolicySetup> GetPolicySetups(int pVenueID, int pChannelPropertyID)
    {
      // Returns web policy setups for the venue and channel property, mapped to the
      // ChannelManagement class.
      List<ChannelManagement.Classes.WebRoomType.PolicySetup> FinalPolicySetupList = new List<ChannelManagement.Classes.WebRoomType.PolicySetup>();
      try
      {
        byte[] PolicySetupBytes;
        // When this call returns false, nothing is deserialized and an empty list is returned.
        if (SdlCache.PMS2WEB.GetPolicySetups1(pVenueID, pChannelPropertyID, out PolicySetupBytes))
        {
          List<SdlRoomType.PolicySetup> PolicySetup = null;
          using (var ms = new MemoryStream(PolicySetupBytes))
          {
            BinaryFormatter bin = new BinaryFormatter { Binder = new ChannelTypesBinder() };
            PolicySetup = (List<SdlRoomType.PolicySetup>)bin.Deserialize(ms);
          }
          // A null or empty setup list maps to an empty result.
          if (!SdlCache.ListIsNullOrEmpty(PolicySetup))
          {
            for (int i = 0; i < PolicySetup.Count; i++)
            {
              FinalPolicySetupList.Add(ChannelManagement.Classes.WebRoomType.PolicySetup.Map(PolicySetup[i]));
            }
          }
        }
      }
      catch (System.Exception Exc)
      {
        // Only logged, so callers get an empty or partly filled list instead of an exception.
        Utils.WriteLog(Exc);
      }
      return FinalPolicySetupList;
    }
  }
}
