/*
 * Runs one refund from start to finish against the shared web host, using the SupportToolsTests
 * helpers to seed an overpaid reservation in the 14000 range. Each step depends on the database
 * state the previous call left, so the balance, eligibility, listing, refund and processed checks
 * must run in this order.
 */
using System.Linq;
using Newtonsoft.Json.Linq;
using Xunit;

namespace Tests
{
    /// <summary>
    /// Refunds (J17) over HTTP.
    /// </summary>
    [Collection("WebHost")]
    public class RefundsTests
    {
        /// <summary>
        /// Comes from the "WebHost" collection fixture; xUnit runs the tests in one collection one
        /// at a time, so they share this host and its database without overlapping.
        /// </summary>
        readonly WebHostProcess mHost;

        public RefundsTests(WebHostFixture pFixture)
        {
            mHost = pFixture.Host;
        }

        // J17: an overpaid reservation is listed for a refund, refunded, and then owes nothing.
        [Fact]
        public void RefundOfAnOverpayment()
        {
            SupportToolsTests.SetUpRows();
            Rows.Insert("SdReservations", "ReservationID, ReservationStatusID, DateArrival, DateDepart", Rows.V(14020, 3, SupportToolsTests.Day(3, 1), SupportToolsTests.Day(3, 2)));
            SupportToolsTests.Trans(14020, 14020, null, null, null, 100m, SupportToolsTests.Day(3, 1));
            // The 100 charge and the -150 payment net to -50, which the balance endpoint returns
            // as "-50.0000", with four decimal places.
            SupportToolsTests.Trans(14021, 14020, null, 1, null, -150m, SupportToolsTests.Day(3, 1));
            Assert.Equal("-50.0000", mHost.Get("GetRefundReservationBalance?pResID=14020"));
            Assert.Equal("true", mHost.Get("CheckRefund?pResID=14020"));
            Assert.Contains(JArray.Parse(mHost.Get("GetRefundReservations?pShowProcessed=false")), r => (int)r["ReservationID"] == 14020);
            // Refunding the 50 brings the balance to 0.0000, leaves a single refund transaction of
            // 50, and moves the reservation from the unprocessed refund list to the processed one.
            Assert.Equal("true", mHost.Get("CreateRefund?pResID=14020&pAccountID=0&pAmount=50&pRefundTypeID=1&pActiveUserID=14000&pTerminalID=T1&pConfID=0"));
            Assert.Equal("0.0000", mHost.Get("GetRefundReservationBalance?pResID=14020"));
            Assert.Equal(50m, (decimal)JArray.Parse(mHost.Get("GetRefundTransactions?pResID=14020")).Single()["Amount"]);
            Assert.DoesNotContain(JArray.Parse(mHost.Get("GetRefundReservations?pShowProcessed=false")), r => (int)r["ReservationID"] == 14020);
            Assert.True((bool)JArray.Parse(mHost.Get("GetRefundReservations?pShowProcessed=true")).Single(r => (int)r["ReservationID"] == 14020)["Processed"]);
        }
    }
}
