/*
 * Checks the web host's venue set-up actions over HTTP against a shared database. Rows are seeded
 * straight into the database with Seed and Rows, the fixture's running host is queried, and its
 * JSON or text replies are checked. The currency and logo rows are removed in finally blocks, and
 * the stored forex date is read back at the end.
 */
using System.Linq;
using Newtonsoft.Json.Linq;
using Xunit;

namespace Tests
{
    /// <summary>
    /// Venue setup: forex and the logo (J33) over HTTP.
    /// </summary>
    [Collection("WebHost")]
    public class VenueSetupTests
    {
        readonly WebHostProcess mHost;

        public VenueSetupTests(WebHostFixture pFixture)
        {
            mHost = pFixture.Host;
        }

        // J33: the currency codes still free for forex set-up, a set-up currency, and the venue's forex date.
        [Fact]
        public void ForexCurrenciesAndDate()
        {
            RatesTests.SetUpRows();
            // Clears any row left by an earlier interrupted run, so the insert cannot collide.
            Seed.Sql("DELETE FROM SdlCurrencies WHERE CurrencyID = 13000");
            Rows.Insert("SdlCurrencies", "CurrencyID, CurrencyNumber, Name, Symbol, ExchangeRate", Rows.V(13000, 978, "Euro13000", "E", 0.05m));
            try
            {
                // Currency number 978 is now used by the inserted row, so it must be missing from
                // the free codes, while 840 should still be listed.
                var lCodes = JArray.Parse(mHost.Get("GetForexSetupCurrencyCodes?pIncludeVenueDefault=true")).Select(c => (int)c["Number"]).ToList();
                Assert.DoesNotContain(978, lCodes);
                Assert.Contains(840, lCodes);
                Assert.Equal("Euro13000", (string)JObject.Parse(mHost.Get("GetCurrency?pCurrencyID=13000"))["Name"]);
            }
            finally
            {
                Seed.Sql("DELETE FROM SdlCurrencies WHERE CurrencyID = 13000");
            }
            Assert.Equal("true", mHost.Get("SetVenueForexDate?pForexDate=" + RatesTests.D(11, 5)));
            // The venue's logo comes as the bitmap its data URL names.
            var lLogo = new BelraBex.SdlImage { Image = new System.Drawing.Bitmap(2, 2) };
            // Saving gives the image its ImageID, which the venue row then refers to.
            lLogo.Save();
            Seed.Sql("UPDATE SdVenues SET Logo_ImageID = @p0 WHERE VenueID = 1", lLogo.ImageID);
            try
            {
                // The reply is a JSON string, so it is parsed before the data URL prefix is
                // checked.
                Assert.StartsWith("data:image/bmp;base64,Qk", (string)JToken.Parse(mHost.Get("GetVenueLogo")));
            }
            finally
            {
                // The venue's reference is cleared before the image is deleted.
                Seed.Sql("UPDATE SdVenues SET Logo_ImageID = NULL WHERE VenueID = 1");
                lLogo.Delete();
            }
            // Reads the venue row directly to confirm the date set over HTTP was stored.
            Assert.True(Seed.Exists("SELECT COUNT(*) FROM SdVenues WHERE VenueID = 1 AND ForexDate = '2033-11-05'"));
        }
    }
}
