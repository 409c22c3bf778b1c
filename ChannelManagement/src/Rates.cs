/*
 * Moves room-rate setup between the local property data and booking channels. It builds rate pick
 * lists, reads a channel's current rate slots, uploads rates and their monthly values, creates
 * package-extra categories and products, manages rate rules and saves the venue's calendar display
 * rates. An instance is bound to one venue and one channel through the constructor, and its
 * instance methods read the venue-channel entry looked up there. UploadVenueChannelRates is the
 * main path: it checks package extras, calls UploadRate (rate name first, then month values),
 * sends per-rate channel info and only then rewrites the local rate tables. Every object sent to
 * or read from PMS2WEB travels as a BinaryFormatter byte array; downloaded arrays are read with
 * ChannelTypesBinder set as the binder.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using SBase;
using BelraBex;
using BelraBex.Enums;
using BelraBex.Structs;
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;
using SPMS2CRS;
using System.Data.SqlTypes;

namespace ChannelManagement
{
    /// <summary>
    /// Instance members work on the venue and channel given to the constructor; the static members
    /// take venue and channel IDs as parameters and use none of the fields.
    /// </summary>
    public class Rates
    {
        /// <summary>
        /// Entry from VenueChannels.GetVenueChannels whose channel ID matches; when none matches it
        /// holds FirstOrDefault's default. Several methods read its mChannel and mVenueChannel
        /// without a null check, so they need a matching entry.
        /// </summary>
        ChannelManagementStructs.VenueChannelInfo mVenueChannelInfo;
        int mVenueID;
        /// <summary>
        /// The own-website branch of UploadVenueChannelRates overwrites this with the looked-up
        /// channel's ID. Every later call on the same instance then uses that value.
        /// </summary>
        int mChannelID;
        /// <summary>
        /// Only copied into the ChannelManagerRateInfo sent by UploadVenueChannelRates; it defaults
        /// to -1 when the caller omits it.
        /// </summary>
        int mChannelPropertyID;

        /// <summary>
        /// Captures the IDs and resolves the venue-channel entry once, so later changes to the
        /// venue's channels are not seen by this instance.
        /// </summary>
        public Rates(int pVenueID, int pChannelID, int pChannelPropertyID = -1)
        {
            // A channel ID missing from the venue's list is not an error here. The failure shows
            // up later, when a method dereferences the entry's members.
            mVenueChannelInfo = ((VenueChannels.GetVenueChannels(pVenueID))).FirstOrDefault(C => C.mChannel.ChannelID == pChannelID);
            mVenueID = pVenueID;
            mChannelID = pChannelID;
            mChannelPropertyID = pChannelPropertyID;
        }

        /// <summary>
        /// Returns the rates a user may assign to this channel, as ID/text pairs for a drop-down.
        /// The first item is always the "&lt;None&gt;" entry.
        /// </summary>
        public List<ComboStruct> GetChannelRateSelection()
        {
            List<ComboStruct> lComboRateStruct = new List<ComboStruct>();
            // ID -1 is the "no rate" marker used throughout this class. GetVenueChannelRates maps
            // stored IDs of zero or less to -1, and UploadVenueChannelRates skips -1 slots.
            lComboRateStruct.Add(new ComboStruct { ID = -1, Text = "<None>" });
            // With no cached rate names the list holds only "<None>".
            if (SdlCache.RateNames != null)
            {
                foreach (BelraBex.SdhRateName lRateName in SdlCache.RateNames)
                {
                    // Inactive rate names are skipped, as is the one with ID 1.
                    if (lRateName.IsActive && lRateName.RateNameID != 1)
                    {
                        // Non-package rates pass straight through. A package rate is kept only
                        // when IsValidChannelPackage accepts it for this channel's own-website
                        // flag, which needs mVenueChannelInfo.mChannel to be set.
                        if (!lRateName.IsPackage || SdhRateNames.IsValidChannelPackage(lRateName.RateNameID, mVenueChannelInfo.mChannel.OwnWebsiteChannel))
                        {
                            // A rate is excluded when either its own ConfOnlyRate flag or the
                            // IsConfOnlyRate lookup marks it, so both sources must say no for it
                            // to appear.
                            if (!(lRateName.ConfOnlyRate || SdhRateNames.IsConfOnlyRate(lRateName.RateNameID)))
                            {
                                lComboRateStruct.Add(new ComboStruct { ID = lRateName.RateNameID, Text = lRateName.Name });
                            }
                        }
                    }
                }
            }

            return lComboRateStruct;
        }

        /// <summary>
        /// Builds the rate slots the UI shows for this channel. An own-website channel always gets
        /// exactly four slots with price texts. Another channel gets one slot per saved rate.
        /// Anything else gets a single slot holding the venue's default reservation rate.
        /// </summary>
        public List<RatesSetup> GetVenueChannelRates ()
        {
            List<RatesSetup> lRatesSetup = new List<RatesSetup>();
            try
            {
                // Reused for every slot; each branch sets it before use.
                int lRateID = -1;
                string mIncludedPriceText = string.Empty;
                string mIncludedPriceText2 = string.Empty;
                
                // The four-slot layout needs both the channel and the venue-channel row, and the
                // channel must be flagged as own website.
                if (mVenueChannelInfo.mChannel != null && mVenueChannelInfo.mVenueChannel != null && mVenueChannelInfo.mChannel.OwnWebsiteChannel)
                {
                    // Stored IDs of zero or below become -1, so the slot matches the "<None>" item
                    // of GetChannelRateSelection. For example, a stored 0 yields -1 and a stored
                    // 12 stays 12.
                    lRateID = mVenueChannelInfo.mVenueChannel.RateNameID <= 0 ? -1 : mVenueChannelInfo.mVenueChannel.RateNameID;
                    
                    // A null or empty included-price text becomes string.Empty, so the UI never
                    // receives null.
                    mIncludedPriceText = string.IsNullOrEmpty(mVenueChannelInfo.mVenueChannel.IncludedPriceText) ? string.Empty : mVenueChannelInfo.mVenueChannel.IncludedPriceText;
                    
                    // Slot names are fixed labels here; UploadVenueChannelRates later reads the
                    // four slots by position 0 to 3, not by name.
                    lRatesSetup.Add(new RatesSetup {  RateName = "Rate 1",PublictRateID = lRateID, IncludedPriceText = mIncludedPriceText});

                    // Slot 2 has its own text variable, while slots 3 and 4 reuse the first one.
                    // Each slot reads its text right before it is added, so no value leaks between
                    // slots.
                    lRateID = mVenueChannelInfo.mVenueChannel.RateNameID2 <= 0 ? -1 : mVenueChannelInfo.mVenueChannel.RateNameID2;
                    mIncludedPriceText2 = string.IsNullOrEmpty(mVenueChannelInfo.mVenueChannel.IncludedPriceText2) ? string.Empty : mVenueChannelInfo.mVenueChannel.IncludedPriceText2;
                    lRatesSetup.Add(new RatesSetup { RateName = "Rate 2", PublictRateID = lRateID, IncludedPriceText = mIncludedPriceText2 });

                    // Same normalisation for the third rate ID: zero or negative becomes -1.
                    lRateID = mVenueChannelInfo.mVenueChannel.RateNameID3 <= 0 ? -1 : mVenueChannelInfo.mVenueChannel.RateNameID3;

                    mIncludedPriceText = string.IsNullOrEmpty(mVenueChannelInfo.mVenueChannel.IncludedPriceText3) ? string.Empty : mVenueChannelInfo.mVenueChannel.IncludedPriceText3;

                    lRatesSetup.Add(new RatesSetup { RateName = "Rate 3", PublictRateID = lRateID, IncludedPriceText = mIncludedPriceText });

                    // Same normalisation for the fourth rate ID and its included-price text.
                    lRateID = mVenueChannelInfo.mVenueChannel.RateNameID4 <= 0 ? -1 : mVenueChannelInfo.mVenueChannel.RateNameID4;

                    mIncludedPriceText = string.IsNullOrEmpty(mVenueChannelInfo.mVenueChannel.IncludedPriceText4) ? string.Empty : mVenueChannelInfo.mVenueChannel.IncludedPriceText4;

                    lRatesSetup.Add(new RatesSetup { RateName = "Rate 4", PublictRateID = lRateID, IncludedPriceText = mIncludedPriceText });

                }
                else
                {
                    // Per-rate slots need a non-empty Rates list and a channel ID other than the
                    // OwnWebsite enum value. This is a separate test from the OwnWebsiteChannel
                    // flag checked above.
                    if (mVenueChannelInfo.mChannel != null && mVenueChannelInfo.mVenueChannel != null && !SdlCache.ListIsNullOrEmpty(mVenueChannelInfo.mVenueChannel.Rates) && mVenueChannelInfo.mChannel.ChannelID != (int)ChannelID.OwnWebsite)
                    {
                        // Slots follow the order of the Rates list, so their numbering mirrors
                        // that order.
                        foreach (VenueChannelRatesStruct lVenueChannelRate in mVenueChannelInfo.mVenueChannel.Rates)
                        {
                            lRateID = lVenueChannelRate.RateNameID <= 0 ? -1 : lVenueChannelRate.RateNameID;
                            // The label comes from the current count. The first rate gets "Rate 1"
                            // because Count is 0 before the add, the second gets "Rate 2", and so
                            // on. Non-other-channel slots carry no included-price text.
                            lRatesSetup.Add(new RatesSetup { RateName = "Rate " + (lRatesSetup.Count + 1).ToString(), PublictRateID = lRateID , IncludedPriceText = string.Empty});
                        }
                    }
                    else
                    {
                        // Fallback reached when the channel or venue-channel row is missing, when
                        // no rates are saved, or when the channel ID is OwnWebsite but the flag is
                        // false. The list is empty here, so the label is "Rate 1".
                        lRatesSetup.Add(new RatesSetup { RateName = "Rate " + (lRatesSetup.Count + 1).ToString(), PublictRateID = SdlCache.ActiveVenue.DefaultReservationRateNameID, IncludedPriceText = string.Empty });
                    }
                }

            }
            catch (Exception ex)
            {
                // Any failure is logged under the SQL log type and rethrown wrapped, so callers
                // never get a partial list.
                Utils.WriteLog(ex, Utils.LogType.SQL);
                throw new Exception("Could not Get Venue Channel Rates", ex);
            }
            
            return lRatesSetup;
        }

        /// <summary>
        /// Applies the user's rate slots to the channel. Validation problems come back as a
        /// ResponseStruct with Result false and a message. Unexpected exceptions are logged and
        /// rethrown wrapped. The own-website channel is handled by a separate branch that stores
        /// four fixed slots.
        /// </summary>
        public ResponseStruct UploadVenueChannelRates(List<RatesSetup> pRatesSetup, int pActiveUserID)
        {
            // Starts as success. Each early return replaces it with a specific failure, and the
            // end of the method turns it into a generic failure when saving did not finish.
            ResponseStruct lResult = new ResponseStruct { Result = true, MessageText = "Channel Rates uploaded successfully !" };
            try
            {
                int lPublicRateID;
                string lRateName;
                string lRateDescription;
                bool lIsPackageRate;
                bool lOkToContinue;

                // Tracks whether every remote step succeeded. When it ends false while lResult
                // still says success, the generic "Could not upload" message is returned.
                bool lIsOKToSave = true;                
                // Distinct rate IDs in first-seen order. For other channels this order becomes
                // DisplaySequence in SdVenueChannelRates. In both branches it also stops a rate
                // chosen in two slots from being uploaded twice.
                List<int> lRatesSaved = new List<int>();
                SdhMonthRates lMonthRates;
                // Declared once for the whole call, so a product whose GetTaxIDs returns null
                // keeps the taxed flag left by the previous product.
                bool lContainsTaxedExtra = false;
                List<int> lProdIDs ;
                // Reads the channel without a null check, so the constructor must have found a
                // matching venue-channel entry.
                if (!mVenueChannelInfo.mChannel.OwnWebsiteChannel)
                {
                    // Runs before any validation below, so an early return later in this branch
                    // leaves the channel's remote rates already removed.
                    SdlCache.PMS2WEB.RemoveChannelManagementRates(mChannelID, mVenueID);

                    #region Upload New Rates
                    // The two category IDs start at -1 so that createCRSPackageCategories looks
                    // them up, or creates them, on the first package. They are passed by ref, so
                    // later package slots reuse the IDs found.
                    bool lCreateNewProdCategories = false;
                    int lCRSExtrasProductTypeID = -1;
                    int lCRSExtrasTaxedProductTypeID = -1;
                    for (int i = 0; i < pRatesSetup.Count; i++)
                    {
                        // Slots left at "<None>" carry -1 and are skipped by the next check; no
                        // other value is filtered out here.
                        lPublicRateID = Convert.ToInt32(pRatesSetup[i].PublictRateID); ;                 
                        if (lPublicRateID != -1)
                        {
                            lRateName = SdhRateNames.GetRateName(lPublicRateID);
                            lRateDescription = SdhRateNames.getRateDescription(lPublicRateID);
                            // Only package rates get the extra-product checks and uploads below;
                            // other rates go straight to UploadRate.
                            lIsPackageRate = SdlCache.GetRateIsPackage(lPublicRateID);
                            if (lIsPackageRate)
                            {
                                // Extras are read from the current month's rate values only; other
                                // months are not inspected here.
                                lMonthRates = new SdhMonthRates();
                                lMonthRates.Load(lPublicRateID, DateTime.Now.Month, DateTime.Now.Year);
                                List<int> lPkgProductIDs = new List<int>();
                                if (lMonthRates.mRateVals != null)
                                {
                                    foreach (SdhMonthRates.kRateVals lRateVal in lMonthRates.mRateVals)
                                    {
                                        // Rows with a product ID of zero or more count as extra
                                        // products of the package.
                                        if (lRateVal.mProductID >= 0)
                                        {
                                            // A per-unit rate on any extra rejects the whole
                                            // upload. This path's message lists Per Person or
                                            // Sliding as the allowed types.
                                            if (lRateVal.mRateType == (int)SdlDB.RateTypeID.PerUnit)
                                            {
                                                lResult = new ResponseStruct { Result = false, MessageText = "Package rate selected has an invalid rate for the Extra product, " + SdhProducts.GetProductDescription(lRateVal.mProductID) + ".\nRates for the extras must be a Per Person or Sliding rate" };
                                                return lResult;
                                            }
                                            lPkgProductIDs.Add(lRateVal.mProductID);
                                        }
                                    }

                                    // At most four extras per package rate on this path; a package
                                    // with five extra rows returns this error. GetPackageProducts,
                                    // used by the own-website branch, allows ten.
                                    if (lPkgProductIDs.Count > 4)
                                    {
                                        lResult = new ResponseStruct { Result = false, MessageText = "Maximum 4 extra products per package permitted.\nPlease correct." };
                                        return lResult;
                                    }

                                    // Categories and products are only touched when the package
                                    // has at least one extra.
                                    if (lPkgProductIDs.Count > 0)
                                    {
                                        // Ensures both the untaxed and taxed "Package Extras"
                                        // categories exist on the channel side, filling the two
                                        // ref IDs.
                                        ResponseStruct lCRSCategoryReponse = createCRSPackageCategories(ref lCRSExtrasProductTypeID, ref lCRSExtrasTaxedProductTypeID, mChannelID);
                                        if (lCRSCategoryReponse.Result == false)
                                        {
                                            lResult = lCRSCategoryReponse;
                                            return lResult;
                                        }


                                        // Downloaded once per package rate. A null result means no
                                        // existing product can be matched, so every extra is
                                        // uploaded as new.
                                        SdlProduct[] lCRSProducts = loadProductsFromWeb();

                                        foreach (int lProdID in lPkgProductIDs)
                                        {
                                            SdhProduct lPMSProduct = SdhProducts.GetProduct(lProdID);
                                            // The extra must exist, be a non-accommodation
                                            // product, be active and carry the requested ID; any
                                            // other extra is silently skipped.
                                            if (lPMSProduct != null && SdlCache.IsNonAccommodation(lPMSProduct.ProductID) && lPMSProduct.IsActive && lPMSProduct.ProductID == lProdID)
                                            {
                                                // A product type with one or more tax IDs sends the
                                                // extra to the taxed category.
                                                lProdIDs = SdhTaxes.GetTaxIDs(lPMSProduct.ProductTypeID);
                                                if (lProdIDs != null)
                                                    lContainsTaxedExtra = lProdIDs.Count > 0;

                                                int lCRSProductTypeID = lContainsTaxedExtra ? lCRSExtrasTaxedProductTypeID : lCRSExtrasProductTypeID;

                                                // Assume the product is missing until the loop below
                                                // finds a channel product with the same category, a
                                                // code equal to the local name and the same
                                                // description.
                                                lCreateNewProdCategories = true;
                                                if (lCRSProducts != null)
                                                {
                                                    foreach (SdlProduct lCRSProduct in lCRSProducts)
                                                    {
                                                        if (lCRSProduct.ProductTypeID == lCRSProductTypeID && lCRSProduct.Code == lPMSProduct.Name && lCRSProduct.Description == lPMSProduct.Description)
                                                        {
                                                            lCreateNewProdCategories = false;
                                                            break;
                                                        }
                                                    }
                                                }


                                                // Only missing products are uploaded. A failed
                                                // upload ends the whole call with a message naming
                                                // the channel and the product.
                                                if (lCreateNewProdCategories && !uploadProductToCRSPackageCatrgory(lPMSProduct, mChannelID, lCRSProductTypeID, lContainsTaxedExtra))
                                                {
                                                    lResult = new ResponseStruct { Result = false, MessageText = "Could not upload " + mVenueChannelInfo.mChannel.Name + " Package Product, " + lPMSProduct.Name + " - " + lPMSProduct.ProductID + ", please try again !" };
                                                    return lResult;
                                                }
                                            }
                                        }
                                    }
                                }
                            }

                            // A rate already uploaded in an earlier slot is not uploaded again and
                            // counts as success. For slots [5, -1, 5, 8], rate 5 is uploaded once
                            // and rate 8 once.
                            if (!lRatesSaved.Contains(lPublicRateID))
                            {
                                lRatesSaved.Add(lPublicRateID);
                                // UploadRate sends the rate name and then its month values,
                                // returning false on a reported failure.
                                lOkToContinue = UploadRate(lPublicRateID);
                            }
                            else
                            {
                                lOkToContinue = true;
                            }

                            if (lOkToContinue)
                            {
                                // Sent for every non-empty slot, repeats included. It combines the
                                // venue-channel currency with the rate's name, description and
                                // package flags.
                                SdlVenueChannel.ChannelManagerRateInfo LChannelPublicRateInfo = new SdlVenueChannel.ChannelManagerRateInfo
                                                                                               {
                                                                                                   ChannelID = mChannelID,
                                                                                                   ChannelPropertyID = mChannelPropertyID,
                                                                                                   CurrencySymbol = SdlCache.CurrencyCodes.GetSymbol(mVenueChannelInfo.mVenueChannel.CurrencyNumber),
                                                                                                   CurrencyNumber = mVenueChannelInfo.mVenueChannel.CurrencyNumber,
                                                                                                   IsPackage = lIsPackageRate,
                                                                                                   IsPackageInclusive = SdhRateNames.IsPackageInclusive(lPublicRateID),
                                                                                                   RateDesc = lRateDescription,
                                                                                                   RateName = lRateName,
                                                                                                   RateNameID = lPublicRateID,
                                                                                                   VenueID = mVenueID
                                                                                               };

                                // The rate info crosses to PMS2WEB as a BinaryFormatter byte
                                // array; the using block only releases the stream after ToArray
                                // has copied its bytes.
                                byte[] Buffer;
                                using (MemoryStream MemStream = new MemoryStream())
                                {
                                    BinaryFormatter BinFormatter = new BinaryFormatter();
                                    BinFormatter.Serialize(MemStream, LChannelPublicRateInfo);
                                    Buffer = MemStream.ToArray();
                                }

                                // Success moves on to the next slot. Failure stops the loop and
                                // blocks the local save below.
                                if (SdlCache.PMS2WEB.UpdateChannelManagerRateInfo2(Buffer))
                                {
                                    continue;
                                }
                                else
                                {
                                    lIsOKToSave = false;
                                    break;
                                }
                            }
                            else
                            {
                                // A failed rate upload also stops the loop; slots after it are
                                // neither uploaded nor saved.
                                lIsOKToSave = false;
                                break;
                            }
                        }
                    }

                    // Local rows are rewritten only after every slot succeeded. With lRatesSaved
                    // [5, 8] the table gets (5, sequence 1) and (8, sequence 2) for this venue and
                    // channel.
                    if (lIsOKToSave)
                    {
                        // Remote rate codes are removed and the local rows deleted before the
                        // inserts, so the table holds exactly the distinct rates just uploaded.
                        SdlCache.PMS2WEB.RemoveChannelManagementRateCodes(mChannelID, mVenueID);
                        SdlCache.Execute("DELETE FROM SdVenueChannelRates WHERE VenueID=@VenueID AND ChannelID=@ChannelID", "@VenueID", mVenueID, "@ChannelID", mChannelID);
                        for (int i = 0; i < lRatesSaved.Count; i++)
                            SdlCache.Execute("INSERT INTO SdVenueChannelRates (VenueID,ChannelID,RateNameID,DisplaySequence) VALUES (@VenueID,@ChannelID,@RateNameID,@DisplaySequence)",
                                "@VenueID", mVenueID, "@ChannelID", mChannelID, "@RateNameID", lRatesSaved[i], "@DisplaySequence", i + 1);
                    }
                    #endregion Upload New Rates

                }
                else
                {
                    // The flag is always true at this point, so only the count is tested. The code
                    // below reads slots 0 to 3, so the list needs at least four entries; fewer
                    // causes an exception that the catch wraps.
                    if (lIsOKToSave && pRatesSetup.Count > 0) //Own Website
                    {
                        // The initializer also assigns the looked-up channel ID to mChannelID, so
                        // this call and later calls on the instance use that ID.
                        SdlVenueChannel lOWN_Website_VenueChannel = new SdlVenueChannel
                        {
                            CurrencyNumber = mVenueChannelInfo.mVenueChannel.CurrencyNumber,
                            CurrencySymbol = SdlCache.CurrencyCodes.GetSymbol(mVenueChannelInfo.mVenueChannel.CurrencyNumber),
                            ChannelID = mChannelID = Convert.ToInt32(mVenueChannelInfo.mChannel.ChannelID)
                        };
                        // The four slots map by position onto RateNameID to RateNameID4, each with
                        // its looked-up rate name.
                        lOWN_Website_VenueChannel.RateNameID = Convert.ToInt32(pRatesSetup[0].PublictRateID);
                        lOWN_Website_VenueChannel.RateName = SdhRateNames.GetRateName(lOWN_Website_VenueChannel.RateNameID);
                        lOWN_Website_VenueChannel.RateNameID2 = Convert.ToInt32(pRatesSetup[1].PublictRateID);
                        lOWN_Website_VenueChannel.RateName2 = SdhRateNames.GetRateName(lOWN_Website_VenueChannel.RateNameID2);
                        lOWN_Website_VenueChannel.RateNameID3 = Convert.ToInt32(pRatesSetup[2].PublictRateID);
                        lOWN_Website_VenueChannel.RateName3 = SdhRateNames.GetRateName(lOWN_Website_VenueChannel.RateNameID3);
                        lOWN_Website_VenueChannel.RateNameID4 = Convert.ToInt32(pRatesSetup[3].PublictRateID);
                        lOWN_Website_VenueChannel.RateName4 = SdhRateNames.GetRateName(lOWN_Website_VenueChannel.RateNameID4);


                        // A validation pass over every slot, before anything is uploaded, so a bad
                        // package slot fails the call without remote changes.
                        int lSelectedRateID = -1;
                        string lPackageTypeCombo;
                        for (int i = 0; i < pRatesSetup.Count; i++)
                        {
                            lSelectedRateID = pRatesSetup[i].PublictRateID;
                            lIsPackageRate = SdlCache.GetRateIsPackage(lSelectedRateID);

                            if (lIsPackageRate)
                            {
                                // A package rate in any slot needs an "included in public rate"
                                // text; an empty one returns a message naming the rate.
                                if (string.IsNullOrEmpty(pRatesSetup[i].IncludedPriceText))
                                {
                                    lPackageTypeCombo = SdhRateNames.GetRateName(lSelectedRateID);
                                    lResult = new ResponseStruct { Result = false, MessageText = "Please Include a Description for 'Included in public rate' when a Package Rate is Selected, " + lPackageTypeCombo + " !" };
                                    return lResult;
                                }

                                string lMessage = string.Empty;
                                // GetPackageProducts returns null with a message when an extra is
                                // invalid; either sign ends the call with that message.
                                List<int> lPackageProductIDs = GetPackageProducts(lSelectedRateID, out lMessage);
                                if (lPackageProductIDs == null || !string.IsNullOrEmpty(lMessage))
                                {
                                    lResult = new ResponseStruct { Result = false, MessageText = lMessage };
                                    return lResult;
                                }
                                if (lPackageProductIDs.Count > 0)
                                {
                                    // Both channel arguments hold the same ID here because of the
                                    // assignment in the initializer above.
                                    ResponseStruct lPkgProdRespone = UploadPackageProducts(lPackageProductIDs, mChannelID, lOWN_Website_VenueChannel.ChannelID);
                                    if (!lPkgProdRespone.Result)
                                    {
                                        lResult = new ResponseStruct { Result = false, MessageText = lPkgProdRespone.MessageText };
                                        return lResult;
                                    }
                                }
                            }
                        }


                        // Each included-price text is copied by slot, with null or empty stored as
                        // "".
                        if (!string.IsNullOrEmpty(pRatesSetup[0].IncludedPriceText))
                        {
                            lOWN_Website_VenueChannel.IncludedPriceText = pRatesSetup[0].IncludedPriceText;
                        }
                        else
                        {
                            lOWN_Website_VenueChannel.IncludedPriceText = "";
                        }

                        if (!string.IsNullOrEmpty(pRatesSetup[1].IncludedPriceText))
                        {
                            lOWN_Website_VenueChannel.IncludedPriceText2 = pRatesSetup[1].IncludedPriceText;
                        }
                        else
                        {
                            lOWN_Website_VenueChannel.IncludedPriceText2 = "";
                        }

                        if (!string.IsNullOrEmpty(pRatesSetup[2].IncludedPriceText))
                        {
                            lOWN_Website_VenueChannel.IncludedPriceText3 = pRatesSetup[2].IncludedPriceText;
                        }
                        else
                        {
                            lOWN_Website_VenueChannel.IncludedPriceText3 = "";
                        }
                        if (!string.IsNullOrEmpty(pRatesSetup[3].IncludedPriceText))
                        {
                            lOWN_Website_VenueChannel.IncludedPriceText4 = pRatesSetup[3].IncludedPriceText;
                        }
                        else
                        {
                            lOWN_Website_VenueChannel.IncludedPriceText4 = "";
                        }

                        // Every iteration assigns the flag, and the list is non-empty here, so it
                        // ends true unless an upload fails.
                        lOkToContinue = false;
                        for (int i = 0; i < pRatesSetup.Count; i++)
                        {
                            lPublicRateID = Convert.ToInt32(pRatesSetup[i].PublictRateID);

                            // Only positive IDs are uploaded, once each; "<None>", zero and
                            // repeats count as success. A failed upload breaks out with the flag
                            // false.
                            if (lPublicRateID > 0 && !lRatesSaved.Contains(lPublicRateID))
                            {
                                lRatesSaved.Add(lPublicRateID);
                                lOkToContinue = UploadRate(lPublicRateID);
                                if (!lOkToContinue) break;
                            }
                            else
                            {
                                lOkToContinue = true;
                            }
                        }

                        // The remote update runs only when every distinct rate uploaded.
                        if (lOkToContinue)
                        {
                            // Rate descriptions, not names, are sent with the channel record,
                            // together with the package flag of each of the four rates.
                            lRateName = SdhRateNames.getRateDescription(lOWN_Website_VenueChannel.RateNameID);
                            string lRateName2 = SdhRateNames.getRateDescription(lOWN_Website_VenueChannel.RateNameID2);
                            string lRateName3 = SdhRateNames.getRateDescription(lOWN_Website_VenueChannel.RateNameID3);
                            string lRateName4 = SdhRateNames.getRateDescription(lOWN_Website_VenueChannel.RateNameID4);

                            lIsPackageRate = SdlCache.GetRateIsPackage(lOWN_Website_VenueChannel.RateNameID);
                            bool lIsPackageRate2 = SdlCache.GetRateIsPackage(lOWN_Website_VenueChannel.RateNameID2);
                            bool lIsPackageRate3 = SdlCache.GetRateIsPackage(lOWN_Website_VenueChannel.RateNameID3);
                            bool lIsPackageRate4 = SdlCache.GetRateIsPackage(lOWN_Website_VenueChannel.RateNameID4);

                            // The own-website channel record is serialized whole, carrying
                            // currency, the four rate IDs and names, and the four price texts.
                            byte[] Buffer;
                            using (MemoryStream MemStream = new MemoryStream())
                            {
                                BinaryFormatter BinFormatter = new BinaryFormatter();
                                BinFormatter.Serialize(MemStream, lOWN_Website_VenueChannel);
                                Buffer = MemStream.ToArray();
                            }


                            // A false result marks the save as failed. On success the local
                            // SdVenueChannels row receives the same four IDs and texts.
                            if (!SdlCache.PMS2WEB.UpdateChannelVenueRateInfoOwnWebsite(Buffer, mChannelID, mVenueID, lRateName, lRateName2, lRateName3, lRateName4, lIsPackageRate, lIsPackageRate2, lIsPackageRate3, lIsPackageRate4))
                            {
                                lIsOKToSave = false;
                            }
                            else
                            {
                                SdlCache.Execute("UPDATE SdVenueChannels SET RateNameID=@RateNameID,RateNameID2=@RateNameID2,RateNameID3=@RateNameID3,RateNameID4=@RateNameID4," +
                                    "IncludedPriceText=@IncludedPriceText,IncludedPriceText2=@IncludedPriceText2,IncludedPriceText3=@IncludedPriceText3,IncludedPriceText4=@IncludedPriceText4 WHERE VenueID=@VenueID AND ChannelID=@ChannelID",
                                    "@RateNameID", lOWN_Website_VenueChannel.RateNameID, "@RateNameID2", lOWN_Website_VenueChannel.RateNameID2, "@RateNameID3", lOWN_Website_VenueChannel.RateNameID3, "@RateNameID4", lOWN_Website_VenueChannel.RateNameID4,
                                    "@IncludedPriceText", lOWN_Website_VenueChannel.IncludedPriceText, "@IncludedPriceText2", lOWN_Website_VenueChannel.IncludedPriceText2,
                                    "@IncludedPriceText3", lOWN_Website_VenueChannel.IncludedPriceText3, "@IncludedPriceText4", lOWN_Website_VenueChannel.IncludedPriceText4,
                                    "@VenueID", mVenueID, "@ChannelID", mChannelID);
                            }
                        }
                        else
                        {
                            // Reached when a rate upload failed; the row is left unchanged and the
                            // generic failure message follows.
                            lIsOKToSave = false;
                        }
                    }

                }

                // The activity entry is written only when lIsOKToSave ended true. An own-website
                // call with an empty list skips all work and still gets here with it true.
                if (lIsOKToSave)
                {
                    SdlActivityLog.AddActivity("User successfully uploaded channel rates.", ActivityCategory.ChannelOptions, -1, pActiveUserID);
                }
                else if (lResult.Result)
                {
                    // Only replaces a response that still reports success, so specific validation
                    // messages set earlier are kept.
                    lResult = new ResponseStruct { Result = false, MessageText = "Could not upload channel rates, please try again !" };
                }


            }
            catch (Exception ex)
            {
                // Logged under the SQL log type and rethrown wrapped; remote changes made before
                // the exception are not undone.
                Utils.WriteLog(ex, Utils.LogType.SQL);
                throw new Exception("Could not upload channel rates", ex);
            }

            return lResult;
        }

        /// <summary>
        /// Uploads a rate's month values without sending the rate name first. The per-row layout is
        /// chosen from mChannelID and the pOwnWebsiteChannel argument instead of the looked-up
        /// channel. An activity entry is written after the upload whether it succeeded or not.
        /// </summary>
        public bool UploadRateInfo(int pRateNameID, bool pOwnWebsiteChannel, int pActiveUserID)
        {
            // Rate IDs of zero or below, including the -1 "no rate" marker, return false without
            // any remote call.
            if (pRateNameID <= 0)
            {
                return false;
            }

            bool lUploadMonthRateValuesSucceeded = true;
            Byte[] Buffer;
            try
            {
                int lRateVals_Count = 0;
                SdhRate vRate_Vals;
                List<SdhMonthRates> lSdhMonthRates = new List<SdhMonthRates>();
                // Keeps only saved months from the current month onward. With the current month
                // being 5 of year Y, month 4 of Y is dropped while month 5 of Y and month 1 of
                // year Y+1 are kept.
                List<DateTime> lAllDatesUsed = SdhMonthRates.GetAccomSavedDates(pRateNameID);
                for (int i = 0; i < lAllDatesUsed.Count; i++)
                {
                    if (lAllDatesUsed[i].Year > DateTime.Now.Year || (lAllDatesUsed[i].Year == DateTime.Now.Year && lAllDatesUsed[i].Month >= DateTime.Now.Month))
                        lSdhMonthRates.Add(new SdhMonthRates(lAllDatesUsed[i].Month, lAllDatesUsed[i].Year, pRateNameID));
                }
                
                if (lSdhMonthRates != null)
                {
                    foreach (SdhMonthRates lSdhRate in lSdhMonthRates)
                    {
                        // Months without loaded values are skipped. The first row's month and year
                        // are checked again, so a loaded list must hold at least one row.
                        if (lSdhRate.mRateVals != null)
                        {
                            if (lSdhRate.mRateVals[0].mYear > DateTime.Now.Year || (lSdhRate.mRateVals[0].mYear == DateTime.Now.Year && lSdhRate.mRateVals[0].mMonth >= DateTime.Now.Month))
                            {
                                vRate_Vals = new SdhRate();

                                List<SdhRate.RateValues> lRate_RateValues = new List<SdhRate.RateValues>();
                                for (int i = 0; i < lSdhRate.mRateVals.Count; i++)
                                {
                                    // Only package rows or rows with a product ID of zero or less
                                    // are sent; rows for extra products of a plain rate are left
                                    // out.
                                    if (lSdhRate.mRateVals[i].mIsPackage || lSdhRate.mRateVals[i].mProductID <= 0)
                                    {
                                        bool lIsSingleSharing = false;
                                        bool lIsPerPerson = false;
                                        bool lIsPerUnit = false;
                                        // A channel ID of zero or less sends every price group.
                                        if (mChannelID <= 0)
                                        {
                                            lIsPerUnit = lIsPerPerson = lIsSingleSharing = true;
                                        }
                                        else if (pOwnWebsiteChannel)
                                        {
                                            // For the own website, per-unit and per-person prices
                                            // are always sent; single/sharing prices only for rows
                                            // whose product type ID is positive.
                                            lIsSingleSharing = lSdhRate.mRateVals[i].mProductTypeID > 0;
                                            lIsPerUnit = lIsPerPerson = true;
                                        }
                                        else
                                        {
                                            // For other channels, single/sharing and per-person
                                            // prices are always sent, and per-unit prices only for
                                            // rows whose product type ID is positive.
                                            lIsPerUnit = lSdhRate.mRateVals[i].mProductTypeID > 0;
                                            lIsSingleSharing = lIsPerPerson = true;     
                                        }

                                        SdhRate.RateValues lRateVal = new SdhRate.RateValues();
                                        lRateVal.mMonthRateID = lSdhRate.mRateVals[i].mMonthRateID;
                                        lRateVal.mProductID = lSdhRate.mRateVals[i].mProductID;
                                        lRateVal.mProductTypeID = lSdhRate.mRateVals[i].mProductTypeID;
                                        lRateVal.mVenueID = lSdhRate.mRateVals[i].mVenueID;
                                        lRateVal.mMonth = lSdhRate.mRateVals[i].mMonth;
                                        lRateVal.mYear = lSdhRate.mRateVals[i].mYear;
                                        lRateVal.mRateType = lSdhRate.mRateVals[i].mRateType;
                                        lRateVal.mRateNameID = lSdhRate.mRateVals[i].mRateNameID;
                                        lRateVal.mIsActive = lSdhRate.mRateVals[i].mIsActive;
                                        lRateVal.mIsPackage = lSdhRate.mRateVals[i].mIsPackage;
                                        // Each target array is sized from its source list. Groups
                                        // that are not copied stay all zero, since new decimal
                                        // arrays start at zero.
                                        lRateVal.mSingle = new decimal[lSdhRate.mRateVals[i].mAdult1.Count];
                                        lRateVal.mSharing = new decimal[lSdhRate.mRateVals[i].mAdult2.Count];
                                        lRateVal.mExtraAdult = new decimal[lSdhRate.mRateVals[i].mAdult3.Count];
                                        lRateVal.mAdult4 = new decimal[lSdhRate.mRateVals[i].mAdult4.Count];
                                        lRateVal.mAdult5 = new decimal[lSdhRate.mRateVals[i].mAdult5.Count];
                                        lRateVal.mAdult6 = new decimal[lSdhRate.mRateVals[i].mAdult6.Count];
                                        lRateVal.mAdult7 = new decimal[lSdhRate.mRateVals[i].mAdult7.Count];
                                        lRateVal.mAdult8 = new decimal[lSdhRate.mRateVals[i].mAdult8.Count];
                                        lRateVal.mAdult9p = new decimal[lSdhRate.mRateVals[i].mAdult9p.Count];
                                        lRateVal.mChild1 = new decimal[lSdhRate.mRateVals[i].mChild1.Count];
                                        lRateVal.mChild2 = new decimal[lSdhRate.mRateVals[i].mChild2.Count];
                                        lRateVal.mChild3 = new decimal[lSdhRate.mRateVals[i].mChild3.Count];
                                        lRateVal.mUnit = new decimal[lSdhRate.mRateVals[i].mUnit.Count];
                                        lRateVal.mAdultpp = new decimal[lSdhRate.mRateVals[i].mAdultpp.Count];
                                        lRateVal.mChild1pp = new decimal[lSdhRate.mRateVals[i].mChild1pp.Count];
                                        lRateVal.mChild2pp = new decimal[lSdhRate.mRateVals[i].mChild2pp.Count];
                                        lRateVal.mChild3pp = new decimal[lSdhRate.mRateVals[i].mChild3pp.Count];
                                        lRateVal.mQuantity = new int[lSdhRate.mRateVals[i].mQuantity.Count];
                                        if (lIsSingleSharing)
                                        {
                                            // Copies exactly the first 31 entries, so every source
                                            // list copied here needs at least 31 entries or the
                                            // indexing throws and the catch wraps it.
                                            for (lRateVals_Count = 0; lRateVals_Count < 31; lRateVals_Count++)
                                            {
                                                lRateVal.mSingle[lRateVals_Count] = lSdhRate.mRateVals[i].mAdult1[lRateVals_Count];
                                            }
                                            for (lRateVals_Count = 0; lRateVals_Count < 31; lRateVals_Count++)
                                            {
                                                lRateVal.mSharing[lRateVals_Count] = lSdhRate.mRateVals[i].mAdult2[lRateVals_Count];
                                            }
                                            for (lRateVals_Count = 0; lRateVals_Count < 31; lRateVals_Count++)
                                            {
                                                lRateVal.mExtraAdult[lRateVals_Count] = lSdhRate.mRateVals[i].mAdult3[lRateVals_Count];
                                            }
                                            for (lRateVals_Count = 0; lRateVals_Count < 31; lRateVals_Count++)
                                            {
                                                lRateVal.mAdult4[lRateVals_Count] = lSdhRate.mRateVals[i].mAdult4[lRateVals_Count];
                                            }
                                            for (lRateVals_Count = 0; lRateVals_Count < 31; lRateVals_Count++)
                                            {
                                                lRateVal.mAdult5[lRateVals_Count] = lSdhRate.mRateVals[i].mAdult5[lRateVals_Count];
                                            }
                                            for (lRateVals_Count = 0; lRateVals_Count < 31; lRateVals_Count++)
                                            {
                                                lRateVal.mAdult6[lRateVals_Count] = lSdhRate.mRateVals[i].mAdult6[lRateVals_Count];
                                            }
                                            for (lRateVals_Count = 0; lRateVals_Count < 31; lRateVals_Count++)
                                            {
                                                lRateVal.mAdult7[lRateVals_Count] = lSdhRate.mRateVals[i].mAdult7[lRateVals_Count];
                                            }
                                            for (lRateVals_Count = 0; lRateVals_Count < 31; lRateVals_Count++)
                                            {
                                                lRateVal.mAdult8[lRateVals_Count] = lSdhRate.mRateVals[i].mAdult8[lRateVals_Count];
                                            }
                                            for (lRateVals_Count = 0; lRateVals_Count < 31; lRateVals_Count++)
                                            {
                                                lRateVal.mAdult9p[lRateVals_Count] = lSdhRate.mRateVals[i].mAdult9p[lRateVals_Count];
                                            }
                                            for (lRateVals_Count = 0; lRateVals_Count < 31; lRateVals_Count++)
                                            {
                                                lRateVal.mChild1[lRateVals_Count] = lSdhRate.mRateVals[i].mChild1[lRateVals_Count];
                                            }
                                            for (lRateVals_Count = 0; lRateVals_Count < 31; lRateVals_Count++)
                                            {
                                                lRateVal.mChild2[lRateVals_Count] = lSdhRate.mRateVals[i].mChild2[lRateVals_Count];
                                            }
                                            for (lRateVals_Count = 0; lRateVals_Count < 31; lRateVals_Count++)
                                            {
                                                lRateVal.mChild3[lRateVals_Count] = lSdhRate.mRateVals[i].mChild3[lRateVals_Count];
                                            }
                                        }
                                        // Per-unit prices are copied under the same 31-entry rule
                                        // when the layout chosen above allows them.
                                        if (lIsPerUnit)
                                        {
                                            for (lRateVals_Count = 0; lRateVals_Count < 31; lRateVals_Count++)
                                            {
                                                lRateVal.mUnit[lRateVals_Count] = lSdhRate.mRateVals[i].mUnit[lRateVals_Count];
                                            }
                                        }
                                        // The four per-person lists are copied when the layout
                                        // allows them, under the same 31-entry rule.
                                        if (lIsPerPerson)
                                        {
                                            for (lRateVals_Count = 0; lRateVals_Count < 31; lRateVals_Count++)
                                            {
                                                lRateVal.mAdultpp[lRateVals_Count] = lSdhRate.mRateVals[i].mAdultpp[lRateVals_Count];
                                            }
                                            for (lRateVals_Count = 0; lRateVals_Count < 31; lRateVals_Count++)
                                            {
                                                lRateVal.mChild1pp[lRateVals_Count] = lSdhRate.mRateVals[i].mChild1pp[lRateVals_Count];
                                            }
                                            for (lRateVals_Count = 0; lRateVals_Count < 31; lRateVals_Count++)
                                            {
                                                lRateVal.mChild2pp[lRateVals_Count] = lSdhRate.mRateVals[i].mChild2pp[lRateVals_Count];
                                            }
                                            for (lRateVals_Count = 0; lRateVals_Count < 31; lRateVals_Count++)
                                            {
                                                lRateVal.mChild3pp[lRateVals_Count] = lSdhRate.mRateVals[i].mChild3pp[lRateVals_Count];
                                            }
                                        }
                                        // Quantities are copied for every sent row, whatever the
                                        // layout.
                                        for (lRateVals_Count = 0; lRateVals_Count < 31; lRateVals_Count++)
                                        {
                                            lRateVal.mQuantity[lRateVals_Count] = lSdhRate.mRateVals[i].mQuantity[lRateVals_Count];
                                        }
                                        lRate_RateValues.Add(lRateVal);
                                    }
                                }
                                // One SdhRate holds all selected rows of a single month, so each
                                // month is a separate upload.
                                vRate_Vals.mRateVals = lRate_RateValues.ToArray();

                                Buffer = null;
                                using (MemoryStream memStream = new MemoryStream())
                                {
                                    BinaryFormatter binFormatter = new BinaryFormatter();
                                    binFormatter.Serialize(memStream, vRate_Vals);
                                    Buffer = memStream.ToArray();
                                }

                                // The first month that fails stops the remaining months, and the
                                // method reports false.
                                if (!SdlCache.PMS2WEB.UploadRateInfo(Buffer))
                                {
                                    lUploadMonthRateValuesSucceeded = false;
                                    break;
                                }
                                else
                                {
                                    lUploadMonthRateValuesSucceeded = true;
                                }
                            }
                        }
                    }
                }

            }
            catch (Exception ex)
            {
                // Any exception is logged under the SQL log type and rethrown wrapped, so the
                // activity entry below is not written.
                lUploadMonthRateValuesSucceeded = false;
                Utils.WriteLog(ex, Utils.LogType.SQL);
                throw new Exception("Could not upload channel rates", ex);
            }
            // Reached after all months, including when an upload returned false, so the entry is
            // written in both cases.
            string lRateName = SdhRateNames.GetRateName(pRateNameID);
            string lProperty = string.Empty;
            if (mChannelID > 0)
                lProperty = ((BelraBex.Enums.ChannelID)mChannelID).ToString();

            SdlActivityLog.AddActivity("User successfully uploaded channel rates - " + lRateName + " to : " + lProperty, ActivityCategory.ChannelOptions, -1, pActiveUserID);

            return lUploadMonthRateValuesSucceeded;
        }

        /// <summary>
        /// Sends the active rules among the seven kinds in pData for one venue, channel and product
        /// type. It returns true without a remote call when none are active, and PMS2WEB's result
        /// otherwise.
        /// </summary>
        public static bool UploadRateRules(RateRules pData, int pVenueID, int pChannelID, int pActiveUserID)
        {
            
            List<RateRule> lRateRulesToSubmit = new List<RateRule>();
            try
            {
                List<RateRuleValues> lRules = new List<RateRuleValues>();
                // The seven rule kinds are read in a fixed order. Each must be non-null, since the
                // loop reads Active from every one.
                lRules.AddRange(new List<RateRuleValues>() 
                { 
                    pData.CloseRoom, 
                    pData.MinLengthOfStay,
                    pData.MaxLengthOfStay, 
                    pData.ClosedOnArrival, 
                    pData.ClosedOnDeparture,
                    pData.MinAdvance,
                    pData.MaxAdvance});


                foreach (RateRuleValues lRule in lRules)
                {
                    // Inactive rules are not sent at all, so this call cannot switch a rule off;
                    // DeActivateRateRules handles that.
                    if (!lRule.Active) continue;
                    RateRule lRateRule = new RateRule();
                    lRateRule.VenueID = pVenueID;
                    lRateRule.ChannelID = pChannelID;
                    lRateRule.ProductTypeID = pData.ProductTypeID;
                    lRateRule.PublicRateID = lRule.PublicRateID;
                    lRateRule.CompanyRateID = lRule.CompanyRateID;
                    lRateRule.FromDate = SqlDateTime.MinValue.Value;
                    lRateRule.ToDate = SqlDateTime.MaxValue.Value;
                    // The incoming integer rule type is cast straight to the RateRuleType enum
                    // without a range check.
                    lRateRule.Type = (SdlDB.RateRuleType)lRule.RuleType;
                    lRateRule.OffsetType = lRule.Advance;
                    lRateRule.Value = lRule.Value;
                    // These replace the SQL minimum and maximum dates set above, so the rule's own
                    // dates are what is sent.
                    lRateRule.FromDate = lRule.FromDate;
                    lRateRule.ToDate = lRule.ToDate;
                    lRateRule.IsActive = lRule.Active;
                    lRateRulesToSubmit.Add(lRateRule);
                }

                // The whole batch goes as one serialized list in a single call.
                if (lRateRulesToSubmit.Count > 0)
                {
                    byte[] Buffer  = null;
                    using (MemoryStream memStream = new MemoryStream())
                    {
                        BinaryFormatter binFormatter = new BinaryFormatter();
                        binFormatter.Serialize(memStream, lRateRulesToSubmit);
                        Buffer = memStream.ToArray();
                    }
                    return SdlCache.PMS2WEB.UploadRateRules(Buffer);
                }
            }
            catch (Exception ex)
            {
                Utils.WriteLog(ex, Utils.LogType.SQL);
                throw new Exception("Could not upload rate rules", ex);
            }
            return true;
        }

        /// <summary>
        /// Display form of a rule read back from the channel side. Value holds text formatted by
        /// GetUploadedRateRules, such as "Yes" or "3 Days", not the raw number.
        /// </summary>
        public class UploadedRateRule
        {
            public int RateRuleID;
            public int RuleType;
            public string RuleText;
            public string Value;
            public DateTime FromDate;
            public DateTime ToDate;
            public DateTime DateCreated;
            public int PublicRateID;
            public int CompanyRateID;
            public bool IsActive;
        }

        /// <summary>
        /// One RateRuleValues per rule kind, all applied to the single product type named by
        /// ProductTypeID.
        /// </summary>
        public class RateRules
        {
            public int ProductTypeID;
            public RateRuleValues CloseRoom;
            public RateRuleValues MinLengthOfStay;
            public RateRuleValues MaxLengthOfStay;
            public RateRuleValues ClosedOnArrival;
            public RateRuleValues ClosedOnDeparture;
            public RateRuleValues MinAdvance;
            public RateRuleValues MaxAdvance;
        }

        /// <summary>
        /// Incoming settings of one rule kind. Advance carries the offset code ("H", "D", "M", "Y")
        /// that is sent as the rule's OffsetType.
        /// </summary>
        public class RateRuleValues
        {
            public int RuleType;
            public bool Active;
            public int Value;
            public DateTime FromDate;
            public DateTime ToDate;
            public string Advance;
            public int PublicRateID;
            public int CompanyRateID;
        }
        
        /// <summary>
        /// Downloads the rules for a venue, channel and public rate, keeps those of one product
        /// type, orders them oldest first by DateCreated and turns each into display text.
        /// </summary>
        public static List<UploadedRateRule> GetUploadedRateRules(int pProductTypeID, int pPublicRateID, int pVenueID, int pChannelID)
        {
            List<UploadedRateRule> lReturnRules = new List<UploadedRateRule>();
            try
            {
                RateRule.Rule[] lRules = null;
                byte[] lBuffer = null;
                // A false result leaves lRules null, and the method then returns an empty list
                // instead of an error.
                if (SdlCache.PMS2WEB.GetVenueChannelRateRules(pVenueID, pChannelID, pPublicRateID, out lBuffer))
                {
                    System.IO.MemoryStream MemStream = new System.IO.MemoryStream(lBuffer);
                    // The binder set here on the formatter resolves the types inside the
                    // downloaded bytes.
                    BinaryFormatter BinFormatter = new BinaryFormatter { Binder = new ChannelTypesBinder() };
                    lRules = (RateRule.Rule[])BinFormatter.Deserialize(MemStream);
                    MemStream.Close();
                }

                if (lRules != null && lRules.Length > 0)
                {
                    foreach (RateRule.Rule lRule in lRules.Where(R => R.ProductTypeID == pProductTypeID).OrderBy(F => F.DateCreated).ToList())
                    {
                        UploadedRateRule lReturnRule = new UploadedRateRule();
                        lReturnRule.RuleType = lRule.RuleType;
                        lReturnRule.RateRuleID = lRule.RateRuleID;
                        lReturnRule.RuleText = getRuleType(lRule.RuleType);
                        string lValue = string.Empty;
                        // The three closed kinds are shown as flags: a value of 1 shows "Yes" and
                        // any other value shows "No".
                        if (lRule.RuleType == (int)SdlDB.RateRuleType.Closed || lRule.RuleType == (int)SdlDB.RateRuleType.ClosedOnArrival || lRule.RuleType == (int)SdlDB.RateRuleType.ClosedOnDeparture)
                        {
                            lValue = lRule.RuleValue == 1 ? "Yes" : "No";
                        }
                        else
                        {
                            if (!string.IsNullOrEmpty(lRule.OffsetType))
                            {
                                // Other kinds show the number with its unit; a value of 3 with
                                // offset "D" shows "3 Days". Without an offset code only the
                                // number is shown.
                                lValue = lRule.RuleValue + " " + getOffsetTypeString(lRule.OffsetType);
                            }
                            else
                            {
                                lValue = lRule.RuleValue.ToString();
                            }
                        }
                        lReturnRule.Value = lValue;
                        lReturnRule.FromDate = lRule.FromDate;
                        lReturnRule.ToDate = lRule.ToDate;
                        lReturnRule.DateCreated = lRule.DateCreated;
                        lReturnRule.PublicRateID = lRule.PublicRateID;
                        lReturnRule.CompanyRateID = lRule.CompanyRateID;
                        lReturnRule.IsActive = lRule.IsActive;
                        lReturnRules.Add(lReturnRule);
                    }
                }
            }
            catch (Exception ex)
            {
                Utils.WriteLog(ex, Utils.LogType.SQL);
                // Failures are logged and rethrown wrapped with the same message text as the
                // upload method.
                throw new Exception("Could not upload rate rules", ex);
            }
            return lReturnRules;
        }

        /// <summary>
        /// Removes the selected rules on the channel side. For online channels, the flag and
        /// maximum rules with a value of 1 or more are also re-sent with value 0 after the delete
        /// succeeds. It returns true when there was nothing to delete.
        /// </summary>
        public static bool DeActivateRateRules(List<int> pRateRuleIDs, int pPublicRateID, int pVenueID, int pChannelID, int pActiveUserID)
        {
            try
            {
                RateRule.Rule[] lRules = null;
                byte[] lBuffer = null;
                if (SdlCache.PMS2WEB.GetVenueChannelRateRules(pVenueID, pChannelID, pPublicRateID, out lBuffer))
                {
                    System.IO.MemoryStream MemStream = new System.IO.MemoryStream(lBuffer);
                    BinaryFormatter BinFormatter = new BinaryFormatter { Binder = new ChannelTypesBinder() };
                    lRules = (RateRule.Rule[])BinFormatter.Deserialize(MemStream);
                    MemStream.Close();
                }
                
                // Picks the downloaded rules whose IDs are in pRateRuleIDs; IDs not found are
                // ignored.
                List<RateRule.Rule> lRulesToDelete = lRules == null ? new List<RateRule.Rule>() : lRules.Where(R => pRateRuleIDs.Contains(R.RateRuleID)).ToList();
                if (lRules != null && lRules.Length > 0)
                {

                    List<RateRule.Rule> lRulesToUpdate = new List<RateRule.Rule>();
                    // For other channels every selected rule is deleted as-is; the reset logic
                    // below applies only to online channels.
                    if (SdlCache.IsOnlineChannel(pChannelID))
                    {

                        for (int i = 0; i < lRulesToDelete.Count; i++)
                        {
                            RateRule.Rule lRateRuleToUpdate = new RateRule.Rule();
                            switch (lRulesToDelete[i].RuleType)
                            {
                                case (int)SdlDB.RateRuleType.Closed:
                                case (int)SdlDB.RateRuleType.MaxLOS:
                                case (int)SdlDB.RateRuleType.ClosedOnArrival:
                                case (int)SdlDB.RateRuleType.ClosedOnDeparture:
                                case (int)SdlDB.RateRuleType.MaxAdvance:
                                    // A rule with a value of 1 or more is changed to value 0,
                                    // Updated false and ID -1, and queued for upload after the
                                    // delete.
                                    if (lRulesToDelete[i].RuleValue >= 1)
                                    {
                                        lRateRuleToUpdate = lRulesToDelete[i];
                                        lRateRuleToUpdate.RuleValue = 0;
                                        lRateRuleToUpdate.Updated = false;
                                        lRateRuleToUpdate.RateRuleID = -1;
                                        lRulesToUpdate.Add(lRateRuleToUpdate);
                                    }
                                    else if (!lRulesToDelete[i].Updated)
                                    {
                                        // A rule with a value below 1 that is not Updated is taken
                                        // off the delete list. The index steps back so the element
                                        // that moved into this position is not skipped; with items
                                        // [A, B, C] and A removed at index 0, B is checked next at
                                        // index 0.
                                        lRulesToDelete.Remove(lRulesToDelete[i]);
                                        i--;
                                    }
                                    break;
                                default:
                                    break;
                            }
                        }
                    }
                    
                    byte[] Buffer = null;
                    // Serialized only when something remains to delete, so Buffer stays null
                    // otherwise.
                    if (!SdlCache.ListIsNullOrEmpty(lRulesToDelete))
                    {
                        MemoryStream MemStream = new MemoryStream();
                        BinaryFormatter BinFormatter = new BinaryFormatter();
                        BinFormatter.Serialize(MemStream, lRulesToDelete);
                        // MemoryStream.ToArray still returns the written bytes after Close, so
                        // reading the buffer after closing works.
                        MemStream.Close();
                        Buffer = MemStream.ToArray();
                    }

                    // An empty delete list counts as success without a remote call. The second
                    // argument is true for channels that are not online.
                    bool lCanBeDeleted = SdlCache.ListIsNullOrEmpty(lRulesToDelete) || SdlCache.PMS2WEB.DeleteRateRules(Buffer, !SdlCache.IsOnlineChannel(pChannelID));

                    if (lCanBeDeleted)
                    {
                        // Reset rules are uploaded only after the delete succeeded, and their
                        // upload result becomes the return value.
                        if (!SdlCache.ListIsNullOrEmpty(lRulesToUpdate))
                        {
                            Buffer = null;
                            using (MemoryStream memStream = new MemoryStream())
                            {
                                BinaryFormatter binFormatter = new BinaryFormatter();
                                binFormatter.Serialize(memStream, lRulesToUpdate);
                                Buffer = memStream.ToArray();
                            }
                            return SdlCache.PMS2WEB.UploadRateRules(Buffer);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Utils.WriteLog(ex, Utils.LogType.SQL);
                throw new Exception("Could not upload rate rules", ex);
            }
            // Also reached when the delete returned false or no rules were downloaded, so true
            // does not prove anything was removed.
            return true;
        }

        /// <summary>
        /// Stores up to two rate IDs as the venue's calendar display setting, saves the venue and
        /// replaces the cached active venue. An empty or null list clears the setting.
        /// </summary>
        public static bool UpdateCalendarDisplayRates(List<int> pRateNameIDs, int pActiveUserID)
        {
            try
            {
                // Works on a fresh copy from the database rather than the cached venue, which is
                // replaced after saving.
                SdlVenueInfo lVenueInfo = SdlCache.ActiveVenueFromDB;

                if(pRateNameIDs != null && pRateNameIDs.Count > 0)
                {
                    // Only one or two IDs are stored, joined with commas: [4, 7] becomes "4,7".
                    // Three or more IDs leave the setting unchanged, but the venue is still saved.
                    if (pRateNameIDs.Count <= 2)
                    {
                        string lIDs = string.Empty;
                        for(int r = 0;r < pRateNameIDs.Count; r++)
                        {
                            if (r > 0)
                                lIDs += ",";
                            lIDs += pRateNameIDs[r].ToString();
                        }

                        if (!string.IsNullOrEmpty(lIDs))
                            lVenueInfo.CalendarDisplay = lIDs;
                    }
                }
                else if (!string.IsNullOrEmpty(lVenueInfo.CalendarDisplay))
                {
                    // Cleared only when a value exists; an already-empty setting is left as it is
                    // before the save.
                    lVenueInfo.CalendarDisplay = string.Empty;
                }

                lVenueInfo.Save();

                // The cache is updated only after Save returns, so a failed save leaves the
                // previous cached venue.
                SdlCache.ActiveVenue = lVenueInfo;
            }
            catch (Exception ex)
            {
                Utils.WriteLog(ex, Utils.LogType.SQL);
                throw new Exception("Could not Get Update alendar Display Rates", ex);
            }

            return true;
        }

        #region Private Methods
        /// <summary>
        /// Maps the one-letter offset codes to unit words; an unknown code, including empty, comes
        /// back unchanged.
        /// </summary>
        private static string getOffsetTypeString(string pOffsetType)
        {
            switch (pOffsetType)
            {
                case "H":
                    return "Hours";
                case "D":
                    return "Days";
                case "M":
                    return "Months";
                case "Y":
                    return "Years";
                default:
                    return pOffsetType;
            }
        }
        /// <summary>
        /// Gives the display label for a rule type; an unknown type yields an empty string.
        /// </summary>
        private static string getRuleType(int pRuleTypeID)
        {
            switch (pRuleTypeID)
            {
                case (int)SdlDB.RateRuleType.Closed:
                    return "Closed";
                case (int)SdlDB.RateRuleType.ClosedOnArrival:
                    return "Closed On Arrival";
                case (int)SdlDB.RateRuleType.ClosedOnDeparture:
                    return "Closed On Departure";
                case (int)SdlDB.RateRuleType.MaxLOS:
                    return "Max LOS";
                case (int)SdlDB.RateRuleType.MinLOS:
                    return "Min LOS";
                case (int)SdlDB.RateRuleType.MaxAdvance:
                    return "Max Advance";
                case (int)SdlDB.RateRuleType.MinAdvance:
                    return "Min Advance";
                default:
                    return string.Empty;

            }
        }
        /// <summary>
        /// Ensures both package-extra categories exist for the channel and returns their IDs
        /// through the refs. An ID that is already positive is trusted without a lookup, so the
        /// caller's value carries over between calls.
        /// </summary>
        private ResponseStruct createCRSPackageCategories(ref int pCRSExtrasProductTypeID, ref int pCRSExtrasTaxedProductTypeID, int pChannelID)
        {
            ResponseStruct lResponse =  new ResponseStruct { Result = true, MessageText = "" };
            if (pCRSExtrasProductTypeID <= 0)
            {
                // The category is first searched by its type name. The call's return value is
                // ignored, and only the ID it writes decides whether to create the category.
                SdlCache.PMS2WEB.ProductTypeExists(pChannelID, mVenueID, "Package Extras", -1, out pCRSExtrasProductTypeID);
                if (pCRSExtrasProductTypeID <= 0)
                {
                    // Creates the untaxed category when the lookup found none; zero or below means
                    // creation failed and the call returns at once.
                    pCRSExtrasProductTypeID = createCRSProdPackageCategory(pChannelID, false);

                    if (pCRSExtrasProductTypeID <= 0)
                    {
                        lResponse = new ResponseStruct { Result = false, MessageText = "Could not upload Package Products Category, please try again !" };
                        return lResponse;
                    }
                }
            }


            if (pCRSExtrasTaxedProductTypeID <= 0)
            {
                // The taxed category is handled the same way, so an untaxed failure stops before
                // the taxed one is tried.
                SdlCache.PMS2WEB.ProductTypeExists(pChannelID, mVenueID, "Package Extras (Taxed)", -1, out pCRSExtrasTaxedProductTypeID);
                if (pCRSExtrasTaxedProductTypeID <= 0)
                {
                    pCRSExtrasTaxedProductTypeID = createCRSProdPackageCategory(pChannelID, true);

                    if (pCRSExtrasTaxedProductTypeID <= 0)
                    {
                        lResponse = new ResponseStruct { Result = false, MessageText = "Could not upload Package Products Category, please try again !" };
                        return lResponse;
                    }
                }
            }
            return lResponse;
        }

        /// <summary>
        /// Uploads a new package-extra category and returns the ID reported by PMS2WEB. Callers
        /// treat an ID of zero or below as failure, since the call's boolean result is not checked.
        /// </summary>
        private int createCRSProdPackageCategory(int pChannelID, bool pTaxed)
        {
            int lCRSProductTypeID = -1;
            SdlProductType lCreateProdType = new SdlProductType();
            lCreateProdType.ChannelID = pChannelID;
            lCreateProdType.VenueID = mVenueID;
            // The type name must equal the name searched in createCRSPackageCategories, or later
            // calls would not find the category and would create it again.
            lCreateProdType.Type = pTaxed ? "Package Extras (Taxed)" : "Package Extras";
            lCreateProdType.Description = lCreateProdType.Type;
            lCreateProdType.Levy1Applied = false;
            lCreateProdType.Levy2Applied = false;
            lCreateProdType.Taxed = pTaxed;

            Byte[] ProdBuffer;
            using (MemoryStream MemStream = new System.IO.MemoryStream())
            {
                BinaryFormatter BinFormatter = new BinaryFormatter();
                BinFormatter.Serialize(MemStream, lCreateProdType);
                ProdBuffer = MemStream.ToArray();
            }

            SdlCache.PMS2WEB.UploadProductTypeInfo(ProdBuffer, out lCRSProductTypeID);

            return lCRSProductTypeID;
        }
        
        /// <summary>
        /// Uploads one local extra product into the given category and reports whether PMS2WEB
        /// accepted it. The new product ID returned by the call is not kept.
        /// </summary>
        private bool uploadProductToCRSPackageCatrgory(SdhProduct pPMSProd, int pChannelID, int pCRSProductTypeID, bool pTaxed)
        {
            SdlProduct lCRSProd = new SdlProduct();
            lCRSProd.ProductID = -1;
            lCRSProd.VenueID = mVenueID;
            lCRSProd.ChannelID = pChannelID;
            // Code takes the local product name, which is what the existence checks compare
            // against, together with the description and category.
            lCRSProd.Code = pPMSProd.Name;
            lCRSProd.Description = pPMSProd.Description;
            lCRSProd.DisplayOnWeb = false;
            // Package extras are created hidden from web display and limited to a quantity of one.
            lCRSProd.MaxQuantity = 1;
            lCRSProd.Type = pTaxed ? "Package Extras (Taxed)" : "Package Extras";
            lCRSProd.Price = Convert.ToDecimal(pPMSProd.Price);
            lCRSProd.ProductTypeID = pCRSProductTypeID;
            lCRSProd.PMSProductID = pPMSProd.ProductID;

            int vNewlyAddedProductID = -1;
            Byte[] Buffer;
            using (MemoryStream MemStream = new System.IO.MemoryStream())
            {
                BinaryFormatter BinFormatter = new BinaryFormatter();
                BinFormatter.Serialize(MemStream, lCRSProd);
                Buffer = MemStream.ToArray();
            }

            if (!SdlCache.PMS2WEB.UploadProductInfo(Buffer, out vNewlyAddedProductID))
            {
                return false;
            }

            return true;

        }

        /// <summary>
        /// Returns the extra product IDs of a package rate for the current month. It returns null
        /// with pMessage set when an extra uses a sliding rate or there are more than ten extras.
        /// With no rate values it returns an empty list and an empty message.
        /// </summary>
        public List<int> GetPackageProducts(int pRateNameID, out string pMessage)
        {
            pMessage = string.Empty;            
            List<int> lPackageProductIDs = new List<int>();
            
            SdhMonthRates lMonthRates = new SdhMonthRates();
            lMonthRates.Load(pRateNameID, DateTime.Now.Month, DateTime.Now.Year);;
            if (lMonthRates.mRateVals != null)
            {
                foreach (SdhMonthRates.kRateVals lRateVal in lMonthRates.mRateVals)
                {
                    // Rows with a product ID of zero or more count as extras, as in
                    // UploadVenueChannelRates.
                    if (lRateVal.mProductID >= 0)
                    {
                        // A sliding rate on any extra rejects the package; this path allows
                        // per-person and per-unit extras.
                        if (lRateVal.mRateType == (int)SdlDB.RateTypeID.Sliding)
                        {
                            pMessage = "Package rate selected has an invalid rate for the Extra product, " + SdhProducts.GetProductDescription(lRateVal.mProductID) + ".\nRates for the extras must be a Per Person or Per Unit rate";
                            return null;
                        }
                        lPackageProductIDs.Add(lRateVal.mProductID);
                    }
                }
                // Up to ten extras are allowed here; eleven rows return this message.
                if (lPackageProductIDs.Count > 10)
                {
                    pMessage = "Maximum 10 extra products per package permitted.\nPlease correct.";
                    return null;
                }

            }
            return lPackageProductIDs;
        }

        /// <summary>
        /// Uploads missing package extras for the own-website channel. Categories are created or
        /// found on pChannelID and products go to pOwnWebsiteChanneID. A failed product upload
        /// records its message and moves on, so the returned message names the last failure.
        /// </summary>
        public ResponseStruct UploadPackageProducts(List<int> pPackageProductIDs, int pChannelID, int pOwnWebsiteChanneID)
        {               
            ResponseStruct lResponse = new ResponseStruct { Result = true, MessageText = "" };

            int lCRSExtrasProductTypeID = -1;
            int lCRSExtrasTaxedProductTypeID = -1;
            bool lContainsTaxedExtra = false;
            bool lCreateNewProdCategories = false;
           //Creates package cats if it dont exit
            ResponseStruct lCategoryResponse = createCRSPackageCategories(ref lCRSExtrasProductTypeID, ref lCRSExtrasTaxedProductTypeID, pChannelID);
            // A category failure ends the call before any product work.
            if (!lCategoryResponse.Result)
            {
                return lCategoryResponse;
            }

            // A null download means every extra is treated as missing and uploaded.
            SdlProduct[] lCRSProducts = loadProductsFromWeb();

            foreach (int lProdID in pPackageProductIDs)
            {
                SdhProduct lPMSProduct = SdhProducts.GetProduct(lProdID);
                if (lPMSProduct != null && SdlCache.IsNonAccommodation(lPMSProduct.ProductID) && lPMSProduct.IsActive && lPMSProduct.ProductID == lProdID)
                {
                    List<int> lProdIDs = SdhTaxes.GetTaxIDs(lPMSProduct.ProductTypeID);
                    // The taxed flag is declared outside the loop, so a null tax list keeps the
                    // previous product's value.
                    if (lProdIDs != null)
                        lContainsTaxedExtra = lProdIDs.Count > 0;

                    int lCRSProductTypeID = lContainsTaxedExtra ? lCRSExtrasTaxedProductTypeID : lCRSExtrasProductTypeID;

                    lCreateNewProdCategories = true;
                    if (lCRSProducts != null)
                    {
                        foreach (SdlProduct lCRSProduct in lCRSProducts)
                        {
                            // A product counts as present when category, code (local name) and
                            // description all match.
                            if (lCRSProduct.ProductTypeID == lCRSProductTypeID && lCRSProduct.Code == lPMSProduct.Name && lCRSProduct.Description == lPMSProduct.Description)
                            {
                                lCreateNewProdCategories = false;
                                break;
                            }
                        }
                    }


                    // A failure overwrites the response but does not stop the loop, so later
                    // extras are still uploaded.
                    if (lCreateNewProdCategories && !uploadProductToCRSPackageCatrgory(lPMSProduct, pOwnWebsiteChanneID, lCRSProductTypeID, lContainsTaxedExtra))
                    {
                        lResponse = new ResponseStruct { Result = false, MessageText = "Could not upload Own Website Package Product, " + lPMSProduct.Name + " - " + lPMSProduct.ProductID + ", please try again !" };

                    }
                }
            }
            return lResponse;
        }

        /// <summary>
        /// Downloads the venue's products from the channel side. It returns null both when the call
        /// reports failure and when any exception occurs, so callers cannot tell the two apart.
        /// </summary>
        public SdlProduct[] loadProductsFromWeb()
        {
            SdlProduct[] lSdlProducts = null;
            try 
            {
                Byte[] lBuffer = null;

                if (SdlCache.PMS2WEB.DownloadVenueProducts(mVenueID, out lBuffer))
                {
                    using (MemoryStream MemStream = new System.IO.MemoryStream(lBuffer))
                    {
                        // The binder set here on the formatter resolves the product types found in
                        // the downloaded bytes.
                        BinaryFormatter BinFormatter = new BinaryFormatter { Binder = new ChannelTypesBinder() };
                        lSdlProducts = (SdlProduct[])BinFormatter.Deserialize(MemStream);
                    }
                }
            }
            catch
            {
                lSdlProducts = null;
            }

            return lSdlProducts;
        }

        #endregion



        /// <summary>
        /// Sends one rate name record for this venue and channel. It returns PMS2WEB's result, or
        /// false on any exception, including a null name or description, which Trim would reject.
        /// </summary>
        public bool UploadRateName(int pRateNameID)
        {
            try
            {
                string lRateName = SdhRateNames.GetRateName(pRateNameID);
                string lRateDescription = SdhRateNames.getRateDescription(pRateNameID);
                bool lIsPackageRate = SdlCache.GetRateIsPackage(pRateNameID);
                SPMS2CRS.SdhRateName lSdhRateName = new SPMS2CRS.SdhRateName();

                lSdhRateName.RateNameID = pRateNameID;
                lSdhRateName.Name = lRateName.Trim(); 
                lSdhRateName.Description = lRateDescription.Trim(); 
                // The month-rate and active flags are always set, and the internet and conf-only
                // flags are always cleared, whatever the local rate says.
                lSdhRateName.IsMonthRate = true;
                lSdhRateName.IsInternet = false;
                lSdhRateName.IsPackage = lIsPackageRate;
                lSdhRateName.HasChanged = true;
                lSdhRateName.IsActive = true;
                lSdhRateName.VenueID = mVenueID;
                lSdhRateName.ChannelID = mChannelID;
                lSdhRateName.ConfOnlyRate = false;
                byte[] Buffer;
                using (MemoryStream MemStream = new MemoryStream())
                {
                    BinaryFormatter BinFormatter = new BinaryFormatter();
                    BinFormatter.Serialize(MemStream, lSdhRateName);
                    Buffer = MemStream.ToArray();
                }
                return SdlCache.PMS2WEB.UploadRateName(Buffer);
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Uploads the rate name and then every month of values from the current month onward. It
        /// returns false for a non-positive ID, a failed name upload or a failed month. Unlike
        /// UploadRateInfo it picks the price layout from the looked-up channel and writes no
        /// activity entry.
        /// </summary>
        public bool UploadRate(int pRateNameID)
        {
            if (pRateNameID <= 0)
            {
                return false;
            }

            bool lUploadMonthRateValuesSucceeded = true;
            try
            {
                // The name must be accepted before any values are sent; a rejected name returns
                // false with nothing else uploaded.
                if (!UploadRateName(pRateNameID))
                    return false;

                int lRateVals_Count = 0;
                SdhRate vRate_Vals;
                List<SdhMonthRates> lSdhMonthRates = new List<SdhMonthRates>();
                List<DateTime> lAllDatesUsed = SdhMonthRates.GetAccomSavedDates(pRateNameID);
                for (int i = 0; i < lAllDatesUsed.Count; i++)
                {
                    // Only months from the current one onward are loaded, as in UploadRateInfo.
                    if (lAllDatesUsed[i].Year > DateTime.Now.Year || (lAllDatesUsed[i].Year == DateTime.Now.Year && lAllDatesUsed[i].Month >= DateTime.Now.Month))
                        lSdhMonthRates.Add(new SdhMonthRates(lAllDatesUsed[i].Month, lAllDatesUsed[i].Year, pRateNameID));
                }

                if (lSdhMonthRates != null)
                {
                    foreach (SdhMonthRates lSdhRate in lSdhMonthRates)
                    {
                        if (lSdhRate.mRateVals != null)
                        {
                            // A loaded month list must hold at least one row, since its first
                            // row's date is checked again here.
                            if (lSdhRate.mRateVals[0].mYear > DateTime.Now.Year || (lSdhRate.mRateVals[0].mYear == DateTime.Now.Year && lSdhRate.mRateVals[0].mMonth >= DateTime.Now.Month))
                            {
                                vRate_Vals = new SdhRate();
                                
                                List<SdhRate.RateValues> lRate_RateValues = new List<SdhRate.RateValues>();
                                for (int i = 0; i < lSdhRate.mRateVals.Count; i++)
                                {
                    
                                    // Rows sent are package rows or rows without a positive
                                    // product ID; plain-rate extra rows are left out.
                                    if (lSdhRate.mRateVals[i].mIsPackage || lSdhRate.mRateVals[i].mProductID <= 0)
                                    {
                                        bool lIsSingleSharing = false;
                                        bool lIsPerPerson = false;
                                        bool lIsPerUnit = false;
                                        // Without a looked-up channel every price group is sent.
                                        // The own-website and other-channel layouts match those in
                                        // UploadRateInfo.
                                        if (mVenueChannelInfo.mChannel == null)
                                        {
                                            lIsPerUnit = lIsPerPerson = lIsSingleSharing = true;
                                        }
                                        else if (mVenueChannelInfo.mChannel.OwnWebsiteChannel)
                                        {
                                            lIsSingleSharing = lSdhRate.mRateVals[i].mProductTypeID > 0;
                                            lIsPerUnit = lIsPerPerson = true;
                                        }
                                        else
                                        {
                                            lIsPerUnit = lSdhRate.mRateVals[i].mProductTypeID > 0;
                                            lIsSingleSharing = lIsPerPerson = true;                            

                                        }

                                        SdhRate.RateValues lRateVal = new SdhRate.RateValues();
                                        lRateVal.mMonthRateID = lSdhRate.mRateVals[i].mMonthRateID;
                                        lRateVal.mProductID = lSdhRate.mRateVals[i].mProductID;
                                        lRateVal.mProductTypeID = lSdhRate.mRateVals[i].mProductTypeID;
                                        lRateVal.mVenueID = lSdhRate.mRateVals[i].mVenueID;
                                        lRateVal.mMonth = lSdhRate.mRateVals[i].mMonth;
                                        lRateVal.mYear = lSdhRate.mRateVals[i].mYear;
                                        lRateVal.mRateType = lSdhRate.mRateVals[i].mRateType;
                                        lRateVal.mRateNameID = lSdhRate.mRateVals[i].mRateNameID;
                                        lRateVal.mIsActive = lSdhRate.mRateVals[i].mIsActive;
                                        lRateVal.mIsPackage = lSdhRate.mRateVals[i].mIsPackage;
                                        // Target arrays are sized from the source lists, and
                                        // groups not copied below stay all zero.
                                        lRateVal.mSingle = new decimal[lSdhRate.mRateVals[i].mAdult1.Count];
                                        lRateVal.mSharing = new decimal[lSdhRate.mRateVals[i].mAdult2.Count];
                                        lRateVal.mExtraAdult = new decimal[lSdhRate.mRateVals[i].mAdult3.Count];
                                        lRateVal.mAdult4 = new decimal[lSdhRate.mRateVals[i].mAdult4.Count];
                                        lRateVal.mAdult5 = new decimal[lSdhRate.mRateVals[i].mAdult5.Count];
                                        lRateVal.mAdult6 = new decimal[lSdhRate.mRateVals[i].mAdult6.Count];
                                        lRateVal.mAdult7 = new decimal[lSdhRate.mRateVals[i].mAdult7.Count];
                                        lRateVal.mAdult8 = new decimal[lSdhRate.mRateVals[i].mAdult8.Count];
                                        lRateVal.mAdult9p = new decimal[lSdhRate.mRateVals[i].mAdult9p.Count];
                                        lRateVal.mChild1 = new decimal[lSdhRate.mRateVals[i].mChild1.Count];
                                        lRateVal.mChild2 = new decimal[lSdhRate.mRateVals[i].mChild2.Count];
                                        lRateVal.mChild3 = new decimal[lSdhRate.mRateVals[i].mChild3.Count];
                                        lRateVal.mUnit = new decimal[lSdhRate.mRateVals[i].mUnit.Count];
                                        lRateVal.mAdultpp = new decimal[lSdhRate.mRateVals[i].mAdultpp.Count];
                                        lRateVal.mChild1pp = new decimal[lSdhRate.mRateVals[i].mChild1pp.Count];
                                        lRateVal.mChild2pp = new decimal[lSdhRate.mRateVals[i].mChild2pp.Count];
                                        lRateVal.mChild3pp = new decimal[lSdhRate.mRateVals[i].mChild3pp.Count];
                                        lRateVal.mQuantity = new int[lSdhRate.mRateVals[i].mQuantity.Count];
                                        if (lIsSingleSharing)
                                        {
                                            // Each copy loop reads the first 31 entries, so the
                                            // source lists need at least 31 entries or the catch
                                            // below wraps the exception.
                                            for (lRateVals_Count = 0; lRateVals_Count < 31; lRateVals_Count++)
                                            {
                                                lRateVal.mSingle[lRateVals_Count] = lSdhRate.mRateVals[i].mAdult1[lRateVals_Count];
                                            }
                                            for (lRateVals_Count = 0; lRateVals_Count < 31; lRateVals_Count++)
                                            {
                                                lRateVal.mSharing[lRateVals_Count] = lSdhRate.mRateVals[i].mAdult2[lRateVals_Count];
                                            }
                                            for (lRateVals_Count = 0; lRateVals_Count < 31; lRateVals_Count++)
                                            {
                                                lRateVal.mExtraAdult[lRateVals_Count] = lSdhRate.mRateVals[i].mAdult3[lRateVals_Count];
                                            }
                                            for (lRateVals_Count = 0; lRateVals_Count < 31; lRateVals_Count++)
                                            {
                                                lRateVal.mAdult4[lRateVals_Count] = lSdhRate.mRateVals[i].mAdult4[lRateVals_Count];
                                            }
                                            for (lRateVals_Count = 0; lRateVals_Count < 31; lRateVals_Count++)
                                            {
                                                lRateVal.mAdult5[lRateVals_Count] = lSdhRate.mRateVals[i].mAdult5[lRateVals_Count];
                                            }
                                            for (lRateVals_Count = 0; lRateVals_Count < 31; lRateVals_Count++)
                                            {
                                                lRateVal.mAdult6[lRateVals_Count] = lSdhRate.mRateVals[i].mAdult6[lRateVals_Count];
                                            }
                                            for (lRateVals_Count = 0; lRateVals_Count < 31; lRateVals_Count++)
                                            {
                                                lRateVal.mAdult7[lRateVals_Count] = lSdhRate.mRateVals[i].mAdult7[lRateVals_Count];
                                            }
                                            for (lRateVals_Count = 0; lRateVals_Count < 31; lRateVals_Count++)
                                            {
                                                lRateVal.mAdult8[lRateVals_Count] = lSdhRate.mRateVals[i].mAdult8[lRateVals_Count];
                                            }
                                            for (lRateVals_Count = 0; lRateVals_Count < 31; lRateVals_Count++)
                                            {
                                                lRateVal.mAdult9p[lRateVals_Count] = lSdhRate.mRateVals[i].mAdult9p[lRateVals_Count];
                                            }
                                            for (lRateVals_Count = 0; lRateVals_Count < 31; lRateVals_Count++)
                                            {
                                                lRateVal.mChild1[lRateVals_Count] = lSdhRate.mRateVals[i].mChild1[lRateVals_Count];
                                            }
                                            for (lRateVals_Count = 0; lRateVals_Count < 31; lRateVals_Count++)
                                            {
                                                lRateVal.mChild2[lRateVals_Count] = lSdhRate.mRateVals[i].mChild2[lRateVals_Count];
                                            }
                                            for (lRateVals_Count = 0; lRateVals_Count < 31; lRateVals_Count++)
                                            {
                                                lRateVal.mChild3[lRateVals_Count] = lSdhRate.mRateVals[i].mChild3[lRateVals_Count];
                                            }
                                        }
                                        // Per-unit prices are copied only when the layout allows
                                        // them, again the first 31 entries.
                                        if (lIsPerUnit)
                                        {
                                            for (lRateVals_Count = 0; lRateVals_Count < 31; lRateVals_Count++)
                                            {
                                                lRateVal.mUnit[lRateVals_Count] = lSdhRate.mRateVals[i].mUnit[lRateVals_Count];
                                            }
                                        }
                                        // Per-person prices are copied only when the layout allows
                                        // them.
                                        if (lIsPerPerson)
                                        {
                                            for (lRateVals_Count = 0; lRateVals_Count < 31; lRateVals_Count++)
                                            {
                                                lRateVal.mAdultpp[lRateVals_Count] = lSdhRate.mRateVals[i].mAdultpp[lRateVals_Count];
                                            }
                                            for (lRateVals_Count = 0; lRateVals_Count < 31; lRateVals_Count++)
                                            {
                                                lRateVal.mChild1pp[lRateVals_Count] = lSdhRate.mRateVals[i].mChild1pp[lRateVals_Count];
                                            }
                                            for (lRateVals_Count = 0; lRateVals_Count < 31; lRateVals_Count++)
                                            {
                                                lRateVal.mChild2pp[lRateVals_Count] = lSdhRate.mRateVals[i].mChild2pp[lRateVals_Count];
                                            }
                                            for (lRateVals_Count = 0; lRateVals_Count < 31; lRateVals_Count++)
                                            {
                                                lRateVal.mChild3pp[lRateVals_Count] = lSdhRate.mRateVals[i].mChild3pp[lRateVals_Count];
                                            }
                                        }
                                        // Quantities are always copied for every row that is sent.
                                        for (lRateVals_Count = 0; lRateVals_Count < 31; lRateVals_Count++)
                                        {
                                            lRateVal.mQuantity[lRateVals_Count] = lSdhRate.mRateVals[i].mQuantity[lRateVals_Count];
                                        }
                                        lRate_RateValues.Add(lRateVal);
                                    }
                                }
                                // Each month is sent as its own SdhRate, holding only the rows
                                // selected above.
                                vRate_Vals.mRateVals = lRate_RateValues.ToArray();
                                byte[] Buffer;
                                using (MemoryStream memStream = new MemoryStream())
                                {
                                    BinaryFormatter binFormatter = new BinaryFormatter();
                                    binFormatter.Serialize(memStream, vRate_Vals);
                                    Buffer = memStream.ToArray();
                                }

                                // The first failing month stops the loop, so later months are not
                                // sent and the method returns false.
                                if (!SdlCache.PMS2WEB.UploadRateInfo(Buffer))
                                {
                                    lUploadMonthRateValuesSucceeded = false;
                                    break;
                                }
                                else
                                {
                                    lUploadMonthRateValuesSucceeded = true;
                                }
                            }
                        }
                    }
                }

            }
            catch (Exception ex)
            {
                lUploadMonthRateValuesSucceeded = false;
                Utils.WriteLog(ex, Utils.LogType.SQL);
                // The wrapped exception takes its message from the resource lookup instead of
                // fixed text.
                throw new Exception(SdlResources.getValue("strNotSaveRate"), ex);
            }
            return lUploadMonthRateValuesSucceeded;
        }

    }
}
