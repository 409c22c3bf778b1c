/*
 * Checks over HTTP that taxes chosen for a reservation replace the taxes of its product type. It
 * seeds product type 13000 with tax 13000 and adds reservation tax 13001 partway through. The test
 * reads the selected taxes before and after that insert.
 */
using System;
using System.Linq;
using Newtonsoft.Json.Linq;
using Xunit;

namespace Tests
{
    /// <summary>
    /// Taxes (J23) over HTTP.
    /// </summary>
    [Collection("WebHost")]
    public class TaxesTests
    {
        readonly WebHostProcess mHost;

        public TaxesTests(WebHostFixture pFixture)
        {
            mHost = pFixture.Host;
        }

        // J23: a reservation with its own taxes selected reads them in place of its product type's.
        [Fact]
        public void ReservationSelectedTaxIDs()
        {
            RatesTests.SetUpRows();
            Rows.Insert("SdlTaxes", "TaxID, Name, IsDefault", Rows.V(13000, "VAT13000", true), Rows.V(13001, "Tourism13001", false));
            Rows.Insert("SdlProductTypeTaxes", "ProductTypeID, TaxID", Rows.V(13000, 13000));
            // Asks for the tax list of product type 13000 as seen by reservation r, keeping only
            // the IDs of entries flagged Selected.
            Func<int, int[]> lSelected = r => JArray.Parse(mHost.Get("GetTaxInfos?pProductTypeID=13000&pReservationID=" + r)).Where(t => (bool)t["Selected"]).Select(t => (int)t["TaxID"]).ToArray();
            // No SxReservationTaxes row exists yet, so the reservation has no taxes of its own.
            Assert.Equal("false", mHost.Get("ReservationTaxIDsSelected?pResID=13000"));
            // With none of its own, the reservation's selection falls back to the product type's
            // tax 13000.
            Assert.Equal(new[] { 13000 }, lSelected(13000));
            Rows.Insert("SxReservationTaxes", "ReservationID, TaxID", Rows.V(13000, 13001));
            Assert.Equal("true", mHost.Get("ReservationTaxIDsSelected?pResID=13000"));
            Assert.Equal("[13001]", mHost.Get("GetReservationTaxIDs?pResID=13000"));
            // Once the reservation has tax 13001, product type tax 13000 is no longer selected.
            Assert.Equal(new[] { 13001 }, lSelected(13000));
        }
    }
}
