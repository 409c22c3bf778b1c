using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using ChannelManagement;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Xunit;

namespace Tests
{
    /// <summary>
    /// The channel management actions of 006 (J49) over HTTP, on venue 1 with rows seeded in the
    /// 7100-7199 range: its room types Deluxe 7101 and Standard 7102 with a room each, rates 7101-7104
    /// and its channels, the own website (1) and Booking.com (84). What is sent goes to the channel
    /// service's stand-in in the web host and is read back from it.
    /// </summary>
    [Collection("WebHost")]
    public class ChannelTests
    {
        readonly WebHostProcess mHost;

        public ChannelTests(WebHostFixture pFixture)
        {
            mHost = pFixture.Host;
            foreach (string lTable in new[] { "SdlProductTypes.ProductTypeID", "SdlProducts.ProductID", "SdlRateNames.RateNameID", "SdlMonthRates.RateNameID" })
                Seed.Sql("DELETE FROM " + lTable.Split('.')[0] + " WHERE " + lTable.Split('.')[1] + " BETWEEN 7100 AND 7199");
            Seed.Sql("DELETE FROM SdVenueChannels WHERE VenueID = 1");
            Seed.Sql("DELETE FROM SdActivityLog WHERE UserID = 7100");
            Seed.Sql("DELETE FROM SdVenueChannelRates WHERE VenueID = 1");
            Seed.Sql("INSERT INTO SdlProductTypes (ProductTypeID, ProductTypeType, IsActive, Is24Hours, Name, VenueID) VALUES (7101, 0, 1, 1, 'Deluxe', 1), (7102, 0, 1, 1, 'Standard', 1)");
            Seed.Sql("INSERT INTO SdlProducts (ProductID, ProductTypeID, IsActive, IsHidden, Name, Description, VenueID, DispSequence) VALUES (7101, 7101, 1, 0, 'D1', 'Deluxe 1', 1, 1), (7102, 7102, 1, 0, 'S1', 'Standard 1', 1, 2)");
            Seed.Sql("INSERT INTO SdlRateNames (RateNameID, Name, IsActive, IsPackage, IsMonthRate, ConfOnlyRate, PackageInclusive) VALUES " +
                "(7101, 'Rack 7101', 1, 0, 1, 0, 0), (7102, 'Half board 7102', 1, 1, 1, 0, 0), (7103, 'All in 7103', 1, 1, 1, 0, 1), (7104, 'Conference 7104', 1, 0, 1, 1, 0)");
            Seed.Sql("INSERT INTO SdVenueChannels (VenueID, ChannelID, CurrencyNumber, RateNameID, RateNameID2, RateNameID3, RateNameID4, IncludedPriceText) VALUES " +
                "(1, 1, 710, 7101, 7102, -1, -1, 'Breakfast'), (1, 84, 978, NULL, NULL, NULL, NULL, NULL)");
            Seed.Sql("INSERT INTO SdVenueChannelRates (VenueID, ChannelID, RateNameID, DisplaySequence) VALUES (1, 84, 7103, 1), (1, 84, 7101, 2)");
        }

        string Post(string pAction, string pJson = "")
        {
            return mHost.Post(pAction, pJson);
        }

        static string Png()
        {
            using (Bitmap lBitmap = new Bitmap(4, 3))
            using (MemoryStream lStream = new MemoryStream())
            {
                lBitmap.SetPixel(1, 1, Color.Red);
                lBitmap.Save(lStream, ImageFormat.Png);
                return Convert.ToBase64String(lStream.ToArray());
            }
        }

        static JObject RoomType(int pProductTypeID, string pDescription, string pHotelCode)
        {
            return new JObject { ["VenueID"] = 1, ["ProductTypeID"] = pProductTypeID, ["Name"] = "Web " + pProductTypeID, ["Description"] = pDescription, ["BookingComHotelCode"] = pHotelCode,
                ["Facilities"] = new JArray(new JObject { ["FacilityID"] = 3, ["Description"] = "Balcony " + pProductTypeID }) };
        }

        JObject Pull(string pHotelCode)
        {
            return JObject.Parse(mHost.Get("PullBookingComHotel?pVenueID=1&pChannelPropertyID=-1&pHotelCode=" + pHotelCode));
        }

        // A property saved is pulled by its hotel code with its room types, policies and the venue's
        // restaurant; it follows a new hotel code and is gone once removed.
        [Fact]
        public void ChannelPropertySavedIsPulledByItsHotelCode()
        {
            JObject lSaved = JObject.Parse(Post("SaveChannelPropertyInfo", "{\"VenueID\":1,\"Name\":\"Hotel 7100\",\"HotelCode\":\"H7100\"}"));
            Assert.True((bool)lSaved["Result"]);
            int lID = (int)lSaved["ID"];
            Assert.False((bool)JObject.Parse(Post("SaveChannelPropertyInfo", "{\"VenueID\":1,\"Name\":\"Other\",\"HotelCode\":\"H7100\"}"))["Result"]);
            Assert.True((bool)JObject.Parse(Post("UploadRoomTypeInfo", new JArray(RoomType(7101, "Sea view", "H7100"), new JObject { ["ProductTypeID"] = 7101 }).ToString()))["Result"]);
            Assert.True((bool)JObject.Parse(Post("UploadPolicySetups?pToBookingCom=true&pVenueID=1&pChannelPropertyID=" + lID, "[{\"ProductTypeID\":7101,\"PolicyCode\":\"NR7100\",\"IsCancelPolicy\":true}]"))["Result"]);
            Assert.Equal("true", Post("SaveVenueRestaurant?pVenueID=1", "{\"Name\":\"Bistro 7100\",\"Description\":\"Lunch and dinner\"}"));

            JObject lPulled = Pull("H7100");
            Assert.Equal("Hotel 7100", (string)lPulled["ChannelProperty"]["Name"]);
            Assert.Equal("Sea view", (string)lPulled["OnlineRoomTypes"].Single()["Description"]);
            Assert.Equal("NR7100", (string)lPulled["CancelPolicies"].Single()["PolicyCode"]);
            Assert.Equal("Bistro 7100", (string)lPulled["Restaurant"]["Name"]);

            Assert.Equal("true", Post("UpdatePropertyHotelcode?pChannelPropertyID=" + lID + "&pVenueID=1&pPropertyName=Hotel%207100&pOldHotelCode=H7100&pHotelCode=H7101&pActiveUserID=7100"));
            Assert.Null(Pull("H7100")["ChannelProperty"]);
            Assert.Equal(7101, (int)Pull("H7101")["OnlineRoomTypes"].Single()["ProductTypeID"]);
            Assert.True((bool)JObject.Parse(Post("RemoveRoomTypeFromProperty?pChannelPropertyID=" + lID + "&pProductTypeID=7101"))["Result"]);
            Assert.Empty(Pull("H7101")["OnlineRoomTypes"]);

            Assert.Equal("true", Post("RemoveChannelProperty?pChannelPropertyID=" + lID + "&pVenueID=1&pPropertyName=Hotel%207100&pActiveUserID=7100"));
            Assert.Null(Pull("H7101")["ChannelProperty"]);
            Assert.True(Seed.Exists("SELECT COUNT(*) FROM SdActivityLog WHERE UserID = 7100 AND Description = 'User removed channel property: ''Hotel 7100'''"));
        }

        // A room type sent with an image is read back from the channel service, and the own
        // channel shows it with the image kept in the back office.
        [Fact]
        public void RoomTypeUploadedIsReadBackWithItsImage()
        {
            string lPng = Png();
            Assert.True((bool)JObject.Parse(Post("UploadRoomTypeInfo", new JArray(RoomType(7102, "Garden view", null),
                new JObject { ["ProductTypeID"] = 7102, ["Image1"] = new JObject { ["Base64Image"] = lPng, ["BDCTagID"] = 7 } }).ToString()))["Result"]);

            JObject lDetails = JObject.Parse(mHost.Get("GetInternetRoomTypeDetails?pVenueID=1&pProductTypeID=7102"));
            Assert.Equal("Garden view", (string)lDetails["Description"]);
            Assert.Equal("Balcony 7102", (string)lDetails["Facilities"].Single()["Description"]);
            Assert.Contains("Balcony 7102", mHost.Get("GetAllRoomTypeFacilities"));

            JToken lOwn = JArray.Parse(mHost.Get("GetLordaliaChannelRoomTypes?pVenueID=1")).Single(t => (int)t["ProductTypeID"] == 7102);
            Assert.Equal("Garden view", (string)lOwn["Description"]);
            Assert.False(string.IsNullOrEmpty((string)lOwn["Image1"]));
            Assert.Null(JArray.Parse(mHost.Get("GetLordaliaChannelRoomTypes?pVenueID=1")).Single(t => (int)t["ProductTypeID"] == 7101)["Image1"]);
            Assert.True(Seed.Exists("SELECT COUNT(*) FROM SdlProductTypes T INNER JOIN SdImages I ON I.ImageID = T.Image1ID WHERE T.ProductTypeID = 7102 AND I.BDCTagID = 7"));

            // The own channel's room types screen sends a room type that is not on the web yet.
            Seed.Sql("INSERT INTO SdlProductTypes (ProductTypeID, ProductTypeType, IsActive, Is24Hours, Name, VenueID) VALUES (7103, 0, 1, 1, 'Family', 1)");
            Seed.Sql("INSERT INTO SdlProducts (ProductID, ProductTypeID, IsActive, IsHidden, Name, Description, VenueID, DispSequence) VALUES (7103, 7103, 1, 0, 'F1', 'Family 1', 1, 3)");
            Assert.True((bool)JObject.Parse(Post("UploadLordaliaChannelRoomTypes?pVenueID=1&pActiveUserID=7100", "[{\"ProductTypeID\":7103,\"RoomCount\":1,\"Description\":\"Family room\"}]"))["Result"]);
            Assert.Equal("Family room", (string)JObject.Parse(mHost.Get("GetInternetRoomTypeDetails?pVenueID=1&pProductTypeID=7103"))["Description"]);
        }

        // Gallery images sent for a property are loaded back for it, not for another, until deleted.
        [Fact]
        public void GalleryImagesAreKeptPerProperty()
        {
            string lPng = Png();
            Assert.Equal("true", Post("UploadGalleryImages?pVenueID=1&pChannelPropertyID=7150",
                new JArray(new JObject { ["ImageID"] = 7150, ["BDCTagID"] = 1, ["IsMain"] = true, ["Base64Image"] = lPng }, new JObject { ["ImageID"] = 7151, ["BDCTagID"] = 2, ["Base64Image"] = lPng }).ToString()));
            JArray lImages = JArray.Parse(mHost.Get("LoadGalleryImages?pVenueID=1&pChannelPropertyID=7150"));
            Assert.Equal(new[] { 7150, 7151 }, lImages.Select(i => (int)i["ImageID"]));
            Assert.True((bool)lImages[0]["IsMain"]);
            Assert.False(string.IsNullOrEmpty((string)lImages[1]["Base64Image"]));
            Assert.Equal("[]", mHost.Get("LoadGalleryImages?pVenueID=1&pChannelPropertyID=7151"));
            Assert.Equal("true", Post("DeleteGalleryImages?pVenueID=1&pChannelPropertyID=7150"));
            Assert.Equal("[]", mHost.Get("LoadGalleryImages?pVenueID=1&pChannelPropertyID=7150"));
        }

        // Policies sent for a property are the own channel's policies of that property only.
        [Fact]
        public void PoliciesAreListedForTheirPropertyOnly()
        {
            Assert.True((bool)JObject.Parse(Post("UploadPolicySetups?pToBookingCom=false&pVenueID=1&pChannelPropertyID=7160",
                "[{\"ProductTypeID\":7101,\"PolicyCode\":\"FLEX\",\"Description\":\"Free cancellation\"},{\"ProductTypeID\":7102,\"PolicyCode\":\"NR\",\"IsCancelPolicy\":true}]"))["Result"]);
            JArray lPolicies = JArray.Parse(mHost.Get("GetLordaliaChannelPolicySetups?pVenueID=1&pChannelPropertyID=7160"));
            Assert.Equal(new[] { "FLEX", "NR" }, lPolicies.Select(p => (string)p["PolicyCode"]));
            Assert.Equal("[]", mHost.Get("GetLordaliaChannelPolicySetups?pVenueID=1&pChannelPropertyID=7161"));
        }

        // A channel's rates upload carries each day's values of the rate's months to the channel
        // service. The service's stand-in keeps rate values with no action that reads them back,
        // so the upload runs here, and the test reads what this process's stand-in keeps.
        [Fact]
        public void ChannelRatesUploadCarriesTheDayValues()
        {
            Seed.Sql("INSERT INTO SdlMonthRates (MonthRateID, RateNameID, ProductTypeID, RateMonth, RateYear, VenueID, RateType) VALUES (7101, 7101, 7101, 12, 2033, 1, 2)");
            Seed.Sql("INSERT INTO SdlMonthRateDays (MonthRateID, RateDay, Adult1, Adult2, Unit, Quantity) VALUES (7101, 1, 1200, 300, 900, 2)");
            Assert.True(new Rates(1, 84).UploadVenueChannelRates(new List<BelraBex.Structs.RatesSetup> { new BelraBex.Structs.RatesSetup { PublictRateID = 7101 } }, 7100).Result);
            var lKept = (List<SPMS2CRS.SdhRate.RateValues>)BelraBex.SdlCache.PMS2WEB.GetType().GetField("mRateValues", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(BelraBex.SdlCache.PMS2WEB);
            SPMS2CRS.SdhRate.RateValues lValues = lKept.Single(v => v.mVenueID == 1 && v.mRateNameID == 7101);
            Assert.Equal(new object[] { 7101, 2, 1200m, 300m, 900m, 2 }, new object[] { lValues.mMonthRateID, lValues.mRateType, lValues.mSingle[0], lValues.mSharing[0], lValues.mUnit[0], lValues.mQuantity[0] });
        }

        // The own website offers its four rates with what their price includes; another channel
        // the rates set for it. The rooms offered on a channel are the accommodation rooms.
        [Fact]
        public void ChannelRatesAndRoomsFollowTheVenueChannel()
        {
            JArray lOwn = JArray.Parse(mHost.Get("GetVenueChannelRates?pVenueID=1&pChannelID=1"));
            Assert.Equal(new[] { 7101, 7102, -1, -1 }, lOwn.Select(r => (int)r["PublictRateID"]));
            Assert.Equal(new[] { "Breakfast", "", "", "" }, lOwn.Select(r => (string)r["IncludedPriceText"]));
            Assert.Equal(new[] { 7103, 7101 }, JArray.Parse(mHost.Get("GetVenueChannelRates?pVenueID=1&pChannelID=84")).Select(r => (int)r["PublictRateID"]));

            JArray lRooms = JArray.Parse(mHost.Get("GetVenueChannelRooms?pVenueID=1&pChannelID=1"));
            Assert.Equal(new[] { "D1", "S1" }, lRooms.Where(r => (int)r["ProductID"] >= 7100 && (int)r["ProductID"] < 7200).Select(r => (string)r["ProductName"]));
        }

        // The rates uploaded to a channel are read back for it: on a channel manager channel those
        // chosen, on the own website its four rates with what their price includes.
        [Fact]
        public void UploadedChannelRatesAreReadBack()
        {
            Assert.True((bool)JObject.Parse(Post("UploadVenueChannelRates?pVenueID=1&pChannelID=84&pActiveUserID=7100", "[{\"PublictRateID\":7101},{\"PublictRateID\":-1}]"))["Result"]);
            Assert.Equal(new[] { 7101 }, JArray.Parse(mHost.Get("GetVenueChannelRates?pVenueID=1&pChannelID=84")).Select(r => (int)r["PublictRateID"]));
            Assert.True((bool)JObject.Parse(Post("UploadVenueChannelRates?pVenueID=1&pChannelID=1&pActiveUserID=7100",
                "[{\"PublictRateID\":-1},{\"PublictRateID\":7101,\"IncludedPriceText\":\"Dinner\"},{\"PublictRateID\":-1},{\"PublictRateID\":-1}]"))["Result"]);
            JArray lOwn = JArray.Parse(mHost.Get("GetVenueChannelRates?pVenueID=1&pChannelID=1"));
            Assert.Equal(new[] { -1, 7101, -1, -1 }, lOwn.Select(r => (int)r["PublictRateID"]));
            Assert.Equal(new[] { "", "Dinner", "", "" }, lOwn.Select(r => (string)r["IncludedPriceText"]));
        }

        // Details of a venue that is not there are not saved, and the upload answers so.
        [Fact]
        public void VenueDetailsOfAnUnknownVenueAreNotUploaded()
        {
            JObject lResponse = JObject.Parse(Post("UploadVenueDetails?pActiveUserID=7100", "{\"VenueID\":7199,\"Name\":\"Nowhere 7199\"}"));
            Assert.False((bool)lResponse["Result"]);
            Assert.Equal("Could not upload venue details, please try again !", (string)lResponse["MessageText"]);
        }

        // A package is offered on the own website, but on a channel manager channel only when its
        // price includes its extras; a conference-only rate is offered on neither.
        [Fact]
        public void PackagesGoToOtherChannelsOnlyWhenInclusive()
        {
            Func<int, int[]> lOffered = c => JArray.Parse(mHost.Get("GetChannelRateSelection?pVenueID=1&pChannelID=" + c)).Select(r => (int)r["ID"]).Where(id => id >= 7100 && id < 7200).OrderBy(id => id).ToArray();
            Assert.Equal(new[] { 7101, 7102, 7103 }, lOffered(1));
            Assert.Equal(new[] { 7101, 7103 }, lOffered(84));
        }

        // A package rate with no extras in this month's rates goes up with the own channel's
        // active-rate special for it, and with an agent at it. The stand-in keeps rate names with no
        // action that reads them back, so the agents' upload runs here.
        [Fact]
        public void PackageRateWithoutExtrasGoesUpWithItsSpecialAndAgent()
        {
            JObject lResponse = JObject.Parse(Post("UploadLordaliaChannelSpecials?pVenueID=1&pChannelID=1&pActiveUserID=7100",
                "[{\"SpecialID\":1,\"Description\":\"Half board 7102\",\"StartDate\":\"2031-01-01\",\"EndDate\":\"2031-12-31\",\"RateNameID\":7102}]"));
            Assert.True((bool)lResponse["Result"]);
            Assert.Equal(7102, (int)JArray.Parse(mHost.Get("GetLordaliaChannelActiveSpecials?pVenueID=1")).Single()["RateNameID"]);

            BelraBex.SdlCache.ResetAll();
            Assert.True(new ChannelManagement.Channels.Lordalia(1, 1).UploadAgents(new List<BelraBex.SdlAgent> { new BelraBex.SdlAgent { AgentID = 7102, Name = "Tours 7102", RateNameID = 7102 } }).Result);
            var lRateNames = (List<SPMS2CRS.SdhRateName>)BelraBex.SdlCache.PMS2WEB.GetType().GetField("mRateNames", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(BelraBex.SdlCache.PMS2WEB);
            Assert.Contains(lRateNames, r => r.VenueID == 1 && r.ChannelID == 1 && r.RateNameID == 7102);
        }

        // Rate rules sent for a room type are listed for it and not for another; deactivating one on
        // a channel manager channel sends an open rule in its place, while on the own website it is
        // deleted.
        [Fact]
        public void DeactivatedRateRulesAreReopenedOnChannelManagersOnly()
        {
            Func<int, Rates.RateRuleValues> lRule = t => new Rates.RateRuleValues { RuleType = t, Active = true, Value = 1, PublicRateID = 7101, Advance = "D",
                FromDate = new DateTime(2031, 1, 1), ToDate = new DateTime(2031, 12, 31) };
            Rates.RateRules lRules = new Rates.RateRules { ProductTypeID = 7101, CloseRoom = lRule((int)SPMS2CRS.SdlDB.RateRuleType.Closed),
                MinLengthOfStay = lRule((int)SPMS2CRS.SdlDB.RateRuleType.MinLOS), MaxLengthOfStay = new Rates.RateRuleValues(), ClosedOnArrival = new Rates.RateRuleValues(),
                ClosedOnDeparture = new Rates.RateRuleValues(), MinAdvance = new Rates.RateRuleValues(), MaxAdvance = new Rates.RateRuleValues() };
            Func<int, int, JArray> lUploaded = (t, c) => JArray.Parse(mHost.Get("GetUploadedRateRules?pProductTypeID=" + t + "&pPublicRateID=7101&pVenueID=1&pChannelID=" + c));
            foreach (int lChannel in new[] { 1, 84 })
            {
                Assert.Equal("true", mHost.Post("UploadRateRules?pVenueID=1&pChannelID=" + lChannel + "&pActiveUserID=7100", JsonConvert.SerializeObject(lRules)));
                Assert.Equal(new[] { "Closed: Yes", "Min LOS: 1 Days" }, lUploaded(7101, lChannel).Select(r => r["RuleText"] + ": " + r["Value"]));
                Assert.Empty(lUploaded(7102, lChannel));
                Assert.Equal("true", mHost.Post("DeActivateRateRules?pPublicRateID=7101&pVenueID=1&pChannelID=" + lChannel + "&pActiveUserID=7100",
                    new JArray(lUploaded(7101, lChannel).Select(r => r["RateRuleID"])).ToString()));
            }
            Assert.Empty(lUploaded(7101, 1));
            Assert.Equal(new[] { "Closed: Yes: False", "Min LOS: 1 Days: False", "Closed: No: True" }, lUploaded(7101, 84).Select(r => r["RuleText"] + ": " + r["Value"] + ": " + (bool)r["IsActive"]));
        }
    }
}
