/*
 * These tests drive the cash-up and cash-up management actions over HTTP for user 11100 and two
 * payment types, one cash and one card. The constructor runs before each test; it clears the 11100
 * to 11199 rows and seeds the user and both payment types. Payment inserts transactions, and
 * CashUp asks the server to cash up with an amount on hand and returns the new cash-up ID. Each
 * test creates payments, cashes up and then reads the totals back through the lookup and
 * management actions.
 */
using System;
using System.Linq;
using Newtonsoft.Json.Linq;
using Xunit;

namespace Tests
{
    /// <summary>
    /// Cash-up and cash-up management over HTTP: payments of user 11100 in the 11100 range.
    /// </summary>
    [Collection("WebHost")]
    public class CashupTests
    {
        readonly WebHostProcess mHost;

        /// <summary>
        /// xUnit makes a new instance per test, so every test starts with no transactions or
        /// cash-ups for user 11100.
        /// </summary>
        public CashupTests(WebHostFixture pFixture)
        {
            mHost = pFixture.Host;
            Rows.Clear(11100, 11199, "SdTransactions.TransactionID", "SdUsers.UserID", "SdlPaymentTypes.PaymentTypeID", "SdCashups.UserID");
            Rows.Insert("SdUsers", "UserID, Username, Firstname, Lastname, IsActive", Rows.V(11100, "cas", "Cas", "Hier", true));
            Rows.Insert("SdlPaymentTypes", "PaymentTypeID, Name, IsActive", Rows.V(11100, "Cash11100", true), Rows.V(11101, "Card11101", true));
        }

        // A payment of pAmount (stored negative) that user 11100 took now.
        static void Payment(int pID, int pType, decimal pAmount)
        {
            // The amount is stored negative, and both dates are now so that today's cash-up and
            // management queries pick the payment up.
            Rows.Insert("SdTransactions", "TransactionID, PaymentTypeID, Amount, DateEffective, DateCreated, UserID", Rows.V(pID, pType, -pAmount, DateTime.Now, DateTime.Now, 11100));
        }

        int CashUp(decimal pOnHand)
        {
            // pCashUpID=-1 asks for a new cash-up; the reply must confirm the check and carries
            // the new ID.
            JObject lCheck = JObject.Parse(mHost.Get("doCashUpCheck?pUserID=11100&ptotalCashOnHand=" + pOnHand + "&pCashUpID=-1"));
            Assert.True((bool)lCheck["doCashupChecked"]);
            return (int)lCheck["cashUpID"];
        }

        // J06: a cash-up totals the user's two payments by payment type and marks them cashed up.
        [Fact]
        public void CashUpTotalsTheUsersPayments()
        {
            Payment(11100, 11100, 150m);
            Payment(11101, 11101, 320m);
            Assert.Equal("true", mHost.Get("CashupButtonEnabled?pUserID=11100"));
            // The user's outstanding amount is both payments together: 150 + 320 = 470.
            Assert.Equal(470m, (decimal)JArray.Parse(mHost.Get("LoadCashUpUsers")).Single(u => (int)u["UserID"] == 11100)["Amount"]);
            // Cash on hand is listed per payment type, so the cash type shows only its 150.
            Assert.Equal(150m, (decimal)JArray.Parse(mHost.Get("PopulateCashOnHand")).Single(p => (int)p["PaymentTypeID"] == 11100)["Amount"]);

            int lID = CashUp(150m);
            // After the cash-up nothing is outstanding, and a further doCashUp answers Result
            // false.
            Assert.Equal("false", mHost.Get("AnyOutstandingCashups?pUserID=11100"));
            Assert.False((bool)JObject.Parse(mHost.Get("doCashUp?pUserID=11100"))["Result"]);
            Assert.Contains("Cas Hier", JArray.Parse(mHost.Get("loadCashupSearchUserComboBox")).Select(u => (string)u["Name"]));
            int lCons = int.Parse(mHost.Get("getNewConsolidatedCashupNumber"));
            // The cash-up is linked to a freshly numbered consolidated cash-up.
            Assert.Equal("true", mHost.Get("addConsolidatedID?pConsCashUpID=" + lCons + "&pCashUpID=" + lID + "&pActiveUserID=11100"));
            // Linking the same cash-up again is expected to fail with an error status, which
            // surfaces as HttpRequestException.
            Assert.Throws<System.Net.Http.HttpRequestException>(() => mHost.Get("addConsolidatedID?pConsCashUpID=" + lCons + "&pCashUpID=" + lID + "&pActiveUserID=11100"));
        }

        // J07: cash-up management reads the cash-up back, per user and day and per payment type.
        [Fact]
        public void CashUpManagementReadsTheCashUpBack()
        {
            Payment(11100, 11100, 150m);
            Payment(11101, 11101, 320m);
            int lID = CashUp(140m);

            // The body lists the user IDs; cash on hand is the 140 entered, while the total is 470
            // from both payments.
            JToken lCashup = JArray.Parse(mHost.Post("loadPerUserCashUp?pUserID=-1&pUserDesc=&pDate=" + DateTime.Today.ToString("yyyy-MM-dd"), "[11100]")).Single();
            Assert.Equal(new object[] { lID, "Cas Hier", 140m, 470m }, new object[] { (int)lCashup["CashupID"], (string)lCashup["UserName"], (decimal)lCashup["CashOnHand"], (decimal)lCashup["TotalAmount"] });
            // Asking for the previous day returns no cash-up.
            Assert.Empty(JArray.Parse(mHost.Post("loadPerUserCashUp?pUserID=11100&pUserDesc=Cas&pDate=" + DateTime.Today.AddDays(-1).ToString("yyyy-MM-dd"), "[]")));
            // Each detail line reads payment type, amount and number of transactions.
            Assert.Equal(new[] { "Cash11100 150 1", "Card11101 320 1" },
                JArray.Parse(mHost.Get("loadDetailedCashUpManagement?pcashUpID=" + lID)).Select(d => (string)d["PaymentType"] + " " + (decimal)d["Amount"] + " " + (int)d["Transactions"]));
            Assert.Contains(11100, JArray.Parse(mHost.Get("loadCashupManagementUsers")).Select(u => (int)u["UserID"]));
        }

        // A second cash-up takes only the payments after the first.
        [Fact]
        public void SecondCashUpTakesOnlyLaterPayments()
        {
            // The first cash-up takes the 150 cash payment, so the second can include only the two
            // payments that follow.
            Payment(11100, 11100, 150m);
            CashUp(150m);
            Payment(11101, 11100, 60m);
            Payment(11102, 11101, 15m);
            int lSecond = CashUp(60m);

            // The second cash-up shows only the later 60 cash and 15 card payments.
            Assert.Equal(new[] { "Cash11100 60", "Card11101 15" }, JArray.Parse(mHost.Get("loadDetailedCashUpManagement?pcashUpID=" + lSecond)).Select(d => (string)d["PaymentType"] + " " + (decimal)d["Amount"]));
        }
    }
}
