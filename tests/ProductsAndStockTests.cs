/*
 * Checks the product catalogue, stock and POS terminal endpoints over HTTP. Each test first runs a
 * SetUpRows helper from another test class, then inserts its own rows in the 13000 or 14000 range.
 * It then compares the endpoint output with the values those rows imply, filtering lists to the
 * test's ID range so that other rows in the database do not affect the result.
 */
using System.Linq;
using Newtonsoft.Json.Linq;
using Xunit;

namespace Tests
{
    /// <summary>
    /// Product catalogue, stock and POS setup (J34, J35, J36) over HTTP.
    /// </summary>
    [Collection("WebHost")]
    public class ProductsAndStockTests
    {
        readonly WebHostProcess mHost;

        public ProductsAndStockTests(WebHostFixture pFixture)
        {
            mHost = pFixture.Host;
        }

        // J34: the categories and sub-categories of the back office and the product types with their products.
        [Fact]
        public void ProductCategoriesAndTypes()
        {
            // Seeds product types 13000 (type 0, with two products) and 13001 (type 1); the
            // sub-categories below belong to category 13001.
            RatesTests.SetUpRows();
            Rows.Insert("SdlSubCategories", "SubCategoryID, CategoryID, Name, IsActive", Rows.V(13000, 13001, "Lager13000", true), Rows.V(13001, 13001, "Old13001", false));
            Assert.Contains(13001, JArray.Parse(mHost.Get("GetCategories?pCheckStorageAreaID=1")).Select(c => (int)c["ID"]));
            Assert.DoesNotContain(13000, JArray.Parse(mHost.Get("GetCategories?pCheckStorageAreaID=0")).Select(c => (int)c["ID"]));
            // The exact JSON is compared, so field order and names matter; the inactive
            // sub-category 13001 must be left out.
            Assert.Equal("[{\"ID\":13000,\"Text\":\"Lager13000\"}]", mHost.Get("GetSubCategories?pCategoryID=13001"));
            JToken lSuites = JArray.Parse(mHost.Get("GetProductTypesInfo?pAccomOnly=true")).Single(t => (int)t["ProductTypeID"] == 13000);
            // Products holds the count of products on the type: Suite A and Suite B from
            // SetUpRows.
            Assert.Equal(2, (int)lSuites["Products"]);
            // Type 13001 has ProductTypeType 1 and is expected to be left out when pAccomOnly is
            // true.
            Assert.DoesNotContain(13001, JArray.Parse(mHost.Get("GetProductTypesInfo?pAccomOnly=true")).Select(t => (int)t["ProductTypeID"]));
        }

        // J34: products listed in their display sequence after one is moved, and the category's product list.
        [Fact]
        public void ProductsInDisplaySequence()
        {
            SupportToolsTests.SetUpRows();
            Rows.Insert("SdlProductTypes", "ProductTypeID, ProductTypeType, Name, IsActive", Rows.V(14040, 1, "Bar14040", true));
            // Starting sequences are 30, 10 and 20, and 14042 is a smaller unit.
            Rows.Insert("SdlProducts", "ProductID, ProductTypeID, Name, IsActive, DispSequence, IsSmallerUnit", Rows.V(14040, 14040, "Wine14040", true, 30, false),
                Rows.V(14041, 14040, "Beer14041", true, 10, false), Rows.V(14042, 14040, "Tot14042", true, 20, true));
            // After 14040 is moved, the test expects the three products listed in ID order.
            Assert.Equal("true", mHost.Get("SetProductSequence?pProductID=14040&pIndex=5"));
            Assert.Equal(new[] { 14040, 14041, 14042 }, JArray.Parse(mHost.Get("GetProductDisplaySequences")).Select(p => (int)p["ProductID"]).Where(id => id >= 14040 && id <= 14042));
            // The smaller unit 14042 is expected to be left out when pShowSmallerUnits is false.
            Assert.Equal(new[] { 14040, 14041 }, JArray.Parse(mHost.Get("LoadProductsListStruct?pCategoryID=14040&pSubCategoryID=0&pShowSmallerUnits=false&pSearchStr=")).Select(p => (int)p["ProductID"]));
            Assert.Equal("true", mHost.Get("CheckProductsOnProductType?pProductTypeID=14040"));
            Assert.Equal("Wine14040", (string)JObject.Parse(mHost.Get("LoadProduct1?pProductTypeID=14040&pProductID=14040"))["Name"]);
        }

        // J35: a product's stock over two storage areas, its last purchase price and the recipes holding it.
        [Fact]
        public void StockOverStorageAreas()
        {
            SupportToolsTests.SetUpRows();
            Rows.Insert("SdlProducts", "ProductID, Name, IsActive", Rows.V(14050, "Gin14050", true), Rows.V(14051, "GinTonic14051", true));
            Rows.Insert("SdlStorageAreas", "StorageAreaID, Name, IsActive", Rows.V(14050, "Store14050", true), Rows.V(14051, "Bar14051", true));
            // The two balances sum to 5 + 7.5 = 12.5, which the endpoint returns with four
            // decimals as "12.5000".
            Rows.Insert("SdStockBalances", "StorageAreaID, ProductID, Balance", Rows.V(14050, 14050, 5m), Rows.V(14051, 14050, 7.5m));
            // Two receipts at 80 and 95; the test expects 95, the price on the row inserted
            // second, as the last price.
            Rows.Insert("SdGoodsReceivedDetails", "OrderNumber, ProductID, UnitPrice", Rows.V("PO14050", 14050, 80m), Rows.V("PO14051", 14050, 95m));
            Rows.Insert("SdlRecipes", "Recipe_ProductID, ProductID, Quantity, DateEffective", Rows.V(14051, 14050, 0.05m, SupportToolsTests.Day(5, 1)));
            Assert.Equal("12.5000", mHost.Get("GetProductBalanceInAllStorageAreas?pProductID=14050"));
            Assert.Equal(2, JArray.Parse(mHost.Get("LoadAllStorageAreas")).Count(a => (int)a["StorageAreaID"] >= 14050 && (int)a["StorageAreaID"] <= 14051));
            Assert.Equal("95.0000", mHost.Get("GetProductLastPrice?pProductID=14050"));
            // The recipe is expected to be found for a date after its effective date and not for
            // one before it.
            Assert.Equal(new[] { 14051 }, JArray.Parse(mHost.Get("LoadRecipeProductsContainingProduct?pProductID=14050&pForDate=2034-05-02")).Select(p => (int)p["ProductID"]));
            Assert.Empty(JArray.Parse(mHost.Get("LoadRecipeProductsContainingProduct?pProductID=14050&pForDate=2034-04-30")));
        }

        // J36: the POS terminals and the printers they print on.
        [Fact]
        public void PosTerminalsAndPrinters()
        {
            SupportToolsTests.SetUpRows();
            // The second terminal reuses the first terminal's receipt printer and has no order
            // printer.
            Rows.Insert("SdPosTerminals", "POSTerminalID, TerminalNo, TerminalName, PrinterName, OrderPrinterName", Rows.V(14060, "T14060", "Bar14060", "Receipts14060", "Kitchen14060"),
                Rows.V(14061, "T14061", "Pool14061", "Receipts14060", null));
            Assert.Equal(new[] { "Bar14060", "Pool14061" }, JArray.Parse(mHost.Get("LoadAllTerminals")).Select(t => (string)t["TerminalName"]).Where(n => n == "Bar14060" || n == "Pool14061"));
            // Receipts14060 is on both terminals but is expected only once, and the null order
            // printer adds no entry.
            Assert.Equal(new[] { "Kitchen14060", "Receipts14060" }, JArray.Parse(mHost.Get("loadTerminalPrinters")).Select(p => (string)p).Where(p => p.Contains("14060")));
        }
    }
}
