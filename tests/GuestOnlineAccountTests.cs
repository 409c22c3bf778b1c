/*
 * Checks the guest online account and survey endpoints over HTTP, on the 13000-range rows that
 * RatesTests.SetUpRows clears and seeds. The single test builds a reservation with two
 * transactions and an active online account. It then reads the client account, checks the guest
 * out twice, and reads the account again. Last, it seeds a survey with two answers and reads it
 * back by review ID and by survey ID.
 */
using System;
using System.Linq;
using Newtonsoft.Json.Linq;
using Xunit;

namespace Tests
{
    /// <summary>
    /// The guest online account and surveys (J25) over HTTP.
    /// </summary>
    [Collection("WebHost")]
    public class GuestOnlineAccountTests
    {
        readonly WebHostProcess mHost;

        public GuestOnlineAccountTests(WebHostFixture pFixture)
        {
            mHost = pFixture.Host;
        }

        // J25: the guest online account's client account for a reservation and contact, its check-out, and a survey by review ID.
        [Fact]
        public void GuestOnlineAccountAndSurvey()
        {
            // SetUpRows clears the online account, transaction, survey and answer tables in the
            // 13000 range before seeding, so a rerun does not clash on keys; it also seeds contact
            // 13000, whose name and email the account must return.
            RatesTests.SetUpRows();
            RatesTests.Reservation(13400, 13000, new DateTime(2033, 10, 1), new DateTime(2033, 10, 4));
            Rows.Insert("SdGuestOnlineAccounts", "ReservationID, ContactID, IsActive", Rows.V(13400, 13000, true));
            // The expected Balance of 180 is the sum of these two amounts: 300 + (-120).
            Rows.Insert("SdTransactions", "TransactionID, ReservationID, Amount, DateEffective", Rows.V(13400, 13400, 300m, new DateTime(2033, 10, 1)), Rows.V(13401, 13400, -120m, new DateTime(2033, 10, 2)));
            JObject lAccount = JObject.Parse(mHost.Get("GOSLoadClientAccount?pResID=13400&pContactID=13000"));
            Assert.Equal(new object[] { "Gina Guest", "gina@example.test", 180m, true }, new object[] { (string)lAccount["GuestName"], (string)lAccount["EmailAddress"], (decimal)lAccount["Balance"], (bool)lAccount["IsActive"] });
            // The array elements are evaluated left to right, so the first call checks the guest
            // out and returns "true", and the repeat on the same reservation and contact is
            // expected to return "false".
            Assert.Equal(new[] { "true", "false" }, new[] { mHost.Get("GOSCheckOut?pResID=13400&pContactID=13000"), mHost.Get("GOSCheckOut?pResID=13400&pContactID=13000") });
            Assert.False((bool)JObject.Parse(mHost.Get("GOSLoadClientAccount?pResID=13400&pContactID=13000"))["IsActive"]);

            Rows.Insert("SdSurveys", "SurveyID, BDCReviewID, ReservationID, ContactID, Score, Comments", Rows.V(13400, "bdc-13400", 13400, 13000, 8.5m, "Lovely"));
            Rows.Insert("SdSurveyAnswers", "SurveyID, Question, Score", Rows.V(13400, "Cleanliness", 9), Rows.V(13400, "Staff", 8));
            JObject lSurvey = JObject.Parse(mHost.Get("GetSurvey?pBDCReviewID=bdc-13400"));
            // Answers are joined in the order the endpoint returns them, so this also checks that
            // Cleanliness comes before Staff.
            Assert.Equal(new object[] { 13400, "Gina Guest", "Cleanliness 9,Staff 8" }, new object[] { (int)lSurvey["SurveyID"], (string)lSurvey["GuestName"], string.Join(",", lSurvey["Answers"].Select(a => a["Question"] + " " + a["Score"])) });
            Assert.Equal("bdc-13400", (string)JObject.Parse(mHost.Get("GetSurvey1?pSurveyID=13400"))["BDCReviewID"]);
        }
    }
}
