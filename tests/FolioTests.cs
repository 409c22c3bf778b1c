/*
 * Exercises folio operations of the web host: cancelling transactions, allocating payments to
 * invoices, moving charges between group and billing reservations, and invoice, credit note and
 * tip views. The constructor clears rows 12000-12099 in the listed columns and seeds a single
 * reservation 12000 and a group 12020 with its member 12021. Tests add transactions through Charge
 * and read balances back through the SearchFilter endpoint, so each step's balance depends on the
 * moves made before it. Two tests use the 13000 range rows set up by RatesTests instead.
 */
using System;
using System.Linq;
using Newtonsoft.Json.Linq;
using Xunit;

namespace Tests
{
    /// <summary>
    /// Folio transactions, allocations and invoice views of WEBController.cs over HTTP, on rows in the 12000 range.
    /// </summary>
    [Collection("WebHost")]
    public class FolioTests
    {
        /// <summary>
        /// The host comes from the "WebHost" collection fixture, whose tests run one after another.
        /// </summary>
        readonly WebHostProcess mHost;

        public FolioTests(WebHostFixture pFixture)
        {
            mHost = pFixture.Host;
            // Each "table.column" names the column whose values in 12000-12099 are deleted; a
            // transaction is cleared by its own ID or by its reservation's.
            Rows.Clear(12000, 12099, "SdReservations.ReservationID", "SdTransactions.ReservationID", "SdTransactions.TransactionID", "SdInvoices.InvoiceID", "SxInvoiceTransaction.InvoiceID", "SdActivityLog.ReferenceID",
                "SdlProductTypes.ProductTypeID", "SdlProducts.ProductID", "SdlRateNames.RateNameID", "SdlMonthRates.MonthRateID");
            Rows.Insert("SdReservations", "ReservationID, DateArrival, DateDepart, ReservationStatusID", Rows.V(12000, new DateTime(2032, 3, 1), new DateTime(2032, 3, 3), 1),
                Rows.V(12020, new DateTime(2032, 3, 1), new DateTime(2032, 3, 3), 1));
            // 12021 is a member of group 12020 through Group_ReservationID; the group move tests
            // rely on this link.
            Rows.Insert("SdReservations", "ReservationID, DateArrival, DateDepart, ReservationStatusID, Group_ReservationID", Rows.V(12021, new DateTime(2032, 3, 1), new DateTime(2032, 3, 3), 1, 12020));
        }

        /// <summary>
        /// Every charge is dated 1 March 2032; a negative amount with pPaymentType is a payment,
        /// and pLevySource names the transaction a levy belongs to.
        /// </summary>
        static void Charge(int pID, int pResID, decimal pAmount, object pLevySource = null, object pPaymentType = null)
        {
            Rows.Insert("SdTransactions", "TransactionID, ReservationID, Amount, LevySource_TransactionID, PaymentTypeID, DateEffective", Rows.V(pID, pResID, pAmount, pLevySource, pPaymentType, new DateTime(2032, 3, 1)));
        }

        decimal Balance(int pResID)
        {
            // Single requires the filter to return exactly one reservation.
            return (decimal)JArray.Parse(mHost.Post("SearchFilter", "{\"ReservationID\":" + pResID + "}")).Single()["Balance"];
        }

        // J16: a transaction cancelled with its reason (and its levy with it) no longer counts in the
        // folio's balance; a second cancel is refused; the reason is in the reservation's activities.
        [Fact]
        public void CancelledTransactionLeavesTheBalance()
        {
            // 12002 is the levy of 12001, and 12003 is on another reservation, so the balance of
            // 12000 is 500 + 200 + 20 = 720.
            Charge(12000, 12000, 500m);
            Charge(12001, 12000, 200m);
            Charge(12002, 12000, 20m, 12001);
            Charge(12003, 12020, 80m);
            Assert.Equal(720m, Balance(12000));
            // Cancelling 12001 takes its levy with it, leaving 720 − 200 − 20 = 500.
            Assert.Equal("true", mHost.Post("CancelTransaction?pReason=Wrong%20room&pActiveUserID=-1", "{\"TransactionID\":12001}"));
            Assert.Equal(500m, Balance(12000));
            Assert.Equal("false", mHost.Post("CancelTransaction?pReason=Again&pActiveUserID=-1", "{\"TransactionID\":12001}"));
            // The levy row is marked with a cancelling transaction as well.
            Assert.True(Seed.Exists("SELECT COUNT(*) FROM SdTransactions WHERE TransactionID = 12002 AND Cancel_TransactionID IS NOT NULL"));

            // 12003 belongs to 12020, not to 12000, so only 12000 is cancelled and the balance
            // drops to 0.
            JObject lResult = JObject.Parse(mHost.Post("CancelReservationTransactions?pReason=Void&pReservationID=12000&pActiveUserID=-1", "[12000, 12003]"));
            Assert.Equal(new[] { 12000 }, lResult["Cancelled"].Select(t => (int)t));
            Assert.Equal(new[] { 12003 }, lResult["NotCancelled"].Select(t => (int)t));
            Assert.Equal(0m, Balance(12000));
            // The reason given at the first cancel is found among the activities whose ReferenceID
            // is the reservation.
            Assert.Contains(JArray.Parse(mHost.Post("ActivitiesLoadWeb?pCategoryID=-1&pUserID=-1", "[{\"ReferenceID\":12000}]")), a => ((string)a["Description"]).Contains("Wrong room"));
        }

        // J15/J16: a payment allocated to an invoice shows in its view with allocations, and is gone
        // once the allocation is removed; a charge cannot be allocated.
        [Fact]
        public void AllocationsSavedThenRemoved()
        {
            Rows.Insert("SdInvoices", "InvoiceID, ReservationID", Rows.V(12000, 12000));
            Charge(12010, 12000, 300m);
            Charge(12011, 12000, -300m, null, 1);
            Rows.Insert("SxInvoiceTransaction", "InvoiceID, TransactionID, Amount, IsAllocated, IsCancelled", Rows.V(12000, 12010, 300m, false, false));
            string lAllocation = "[{\"InvoiceID\":12000,\"TransactionID\":12011,\"Amount\":-300}]";
            // With allocations shown, the invoice view lists the charge and the allocated payment,
            // 2 lines; without them only the charge.
            Func<bool, int> lLines = pShow => JArray.Parse(mHost.Post("LoadTransInvoicesView?pCheckShowAllocations=" + pShow, "{\"InvoiceID\":12000}")).Count;

            Assert.Equal("true", mHost.Post("SaveAllocations?pActiveUserID=-1", lAllocation));
            Assert.Equal(new[] { 2, 1 }, new[] { lLines(true), lLines(false) });
            Assert.Equal("true", mHost.Post("RemoveAllocations?pActiveUserID=-1", lAllocation));
            Assert.Equal(1, lLines(true));
            // 12010 is a charge, not a payment, so allocating it is refused.
            Assert.Equal("false", mHost.Post("SaveAllocations?pActiveUserID=-1", "[{\"InvoiceID\":12000,\"TransactionID\":12010,\"Amount\":300}]"));

            Assert.Equal("true", mHost.Post("SaveAllocations?pActiveUserID=-1", lAllocation));
            // Removes the invoice's allocations through the invoice view, after which only the
            // charge line is left.
            Assert.True((bool)JObject.Parse(mHost.Post("RemoveAllocationViewInvoiceTrans", "{\"InvoiceID\":12000}"))["Result"]);
            Assert.Equal(1, lLines(true));

            Assert.True((bool)JObject.Parse(mHost.Post("InvoiceTransViewDateChange?pActiveUserID=-1", "{\"InvoiceID\":12000,\"TransactionID\":12010,\"NewDate\":\"2032-03-02\"}"))["Result"]);
            Assert.Equal(new DateTime(2032, 3, 2), (DateTime)JArray.Parse(mHost.Post("LoadTransInvoicesView?pCheckShowAllocations=false", "{\"InvoiceID\":12000}"))[0]["DateEffective"]);
            // Once the transaction has a SalesReconID its date can no longer be changed.
            Seed.Sql("UPDATE SdTransactions SET SalesReconID = 1 WHERE TransactionID = 12010");
            Assert.False((bool)JObject.Parse(mHost.Post("InvoiceTransViewDateChange?pActiveUserID=-1", "{\"InvoiceID\":12000,\"TransactionID\":12010,\"NewDate\":\"2032-03-03\"}"))["Result"]);
        }

        // J16: a charge master takes the group's charges and gives them back; chosen transactions
        // move between billing accounts, payments staying put.
        [Fact]
        public void GroupAndBillingAccountMoves()
        {
            Charge(12030, 12021, 150m);
            Charge(12031, 12021, -50m, null, 1);
            // With a charge master the group reservation takes the member's 150 charge, while the
            // −50 payment stays on 12021.
            Assert.Equal("true", mHost.Post("ChangeGroupAllocation?pGroupResID=12020&pChargeMaster=true&pActiveUserID=-1", ""));
            Assert.Equal(new[] { 150m, -50m }, new[] { Balance(12020), Balance(12021) });
            Assert.Equal("true", mHost.Post("ChangeGroupAllocation?pGroupResID=12020&pChargeMaster=false&pActiveUserID=-1", ""));
            // Giving the charges back leaves 12020 at 0 and 12021 at 150 − 50 = 100.
            Assert.Equal(new[] { 0m, 100m }, new[] { Balance(12020), Balance(12021) });

            Assert.Equal("true", mHost.Post("SplitBillingAccountTransactions?pActiveUserID=-1", "{\"ReservationID\":12021,\"To_ReservationID\":12000,\"TransactionIDs\":[12030]}"));
            // The payment 12031 moves to the group reservation even though the charge master has
            // been turned off.
            Assert.Equal("true", mHost.Post("ReAllocateTransToBillingAccount?pOrigionalReservationID=12021&pActiveUserID=-1", "{\"ReservationID\":12020,\"TransactionIDs\":[12031]}"));
            Assert.Equal(new[] { 150m, -50m, 0m }, new[] { Balance(12000), Balance(12020), Balance(12021) });
            // 12031 is no longer on 12021, so moving it again is refused.
            Assert.Equal("false", mHost.Post("ReAllocateTransToBillingAccount?pOrigionalReservationID=12021&pActiveUserID=-1", "{\"ReservationID\":12020,\"TransactionIDs\":[12031]}"));
        }

        // J16: a room charge moved between folios (split off, to the charge master and back) stays
        // its stay's night, so generating the day's transactions does not charge the night again.
        [Fact]
        public void MovedRoomChargeStaysTheStaysNight()
        {
            // Yesterday's night is one that the day-end run would charge if it found it uncharged.
            DateTime lDay = DateTime.Today.AddDays(-1);
            Rows.Insert("SdlProductTypes", "ProductTypeID, ProductTypeType, Name, IsActive", Rows.V(12040, 0, "Rooms12040", true));
            Rows.Insert("SdlProducts", "ProductID, ProductTypeID, Name, IsActive", Rows.V(12040, 12040, "Room12040", true));
            Rows.Insert("SdlRateNames", "RateNameID, Name, IsActive", Rows.V(12040, "Rack12040", true));
            // A month rate for the room type with an adult rate of 100 on yesterday's day.
            Rows.Insert("SdlMonthRates", "MonthRateID, RateNameID, ProductTypeID, RateMonth, RateYear", Rows.V(12040, 12040, 12040, lDay.Month, lDay.Year));
            Rows.Insert("SdlMonthRateDays", "MonthRateID, RateDay, Adultpp", Rows.V(12040, lDay.Day, 100m));
            // Reservation 12041 in group 12020 stays from yesterday to today, so its only night is
            // yesterday.
            Rows.Insert("SdReservations", "ReservationID, IsActive, ReservationStatusID, NoShow, ProductID, RateNameID, Adults, Child1, Child2, Child3, IsConfRoom, ChargeMaster, TempStorage, DateArrival, DateDepart, Group_ReservationID",
                Rows.V(12041, true, 2, false, 12040, 12040, 1, 0, 0, 0, false, false, false, lDay, DateTime.Today, 12020));
            // The night's charge records its own reservation as the one it came from.
            Rows.Insert("SdTransactions", "TransactionID, ReservationID, TransferedFrom_ReservationID, ProductID, Amount, DateEffective", Rows.V(12040, 12041, 12041, 12040, 100m, lDay));
            // Each entry is "endpoint|body", split at the bar; the charge master moves send an
            // empty body.
            foreach (string lMove in new[] { "SplitBillingAccountTransactions?pActiveUserID=-1|{\"ReservationID\":12041,\"To_ReservationID\":12021,\"TransactionIDs\":[12040]}",
                "ChangeGroupAllocation?pGroupResID=12020&pChargeMaster=true&pActiveUserID=-1|", "ChangeGroupAllocation?pGroupResID=12020&pChargeMaster=false&pActiveUserID=-1|",
                "ChangeGroupAllocation?pGroupResID=12020&pChargeMaster=true&pActiveUserID=-1|", "SplitBillingAccountTransactions?pActiveUserID=-1|{\"ReservationID\":12020,\"To_ReservationID\":12000,\"TransactionIDs\":[12040]}" })
            {
                Assert.Equal("true", mHost.Post(lMove.Split('|')[0], lMove.Split('|')[1]));
                // The day-end run follows every move, so a night charge lost in any move would
                // appear after it.
                mHost.Get("DayEndGenTransButton?pActiveUserID=-1");
                // COUNT(*) − 1 is zero exactly while one transaction for product 12040 exists;
                // lMove names the move in the failure message.
                Assert.False(Seed.Exists("SELECT COUNT(*) - 1 FROM SdTransactions WHERE ProductID = 12040"), lMove);
            }
        }

        // J15: a reservation's invoices view, counts and credit note rules; an invoice date before the last day-end is not valid.
        [Fact]
        public void InvoicesViewAndCreditNotes()
        {
            RatesTests.SetUpRows();
            RatesTests.Reservation(13200, 13000, new DateTime(2033, 8, 1), new DateTime(2033, 8, 2));
            // Invoice 13200 is an open guest invoice; 13201 is on account 13000 but cancelled.
            Rows.Insert("SdInvoices", "InvoiceID, ReservationID, AccountID, IssueDate, IsCancelled", Rows.V(13200, 13200, null, new DateTime(2033, 8, 2), false), Rows.V(13201, 13200, 13000, new DateTime(2033, 8, 2), true));
            Rows.Insert("SdTransactions", "TransactionID, ReservationID, ProductID, Amount, DateEffective", Rows.V(13200, 13200, 13000, 100m, new DateTime(2033, 8, 1)));
            Rows.Insert("SxInvoiceTransaction", "InvoiceID, TransactionID, IsAllocated", Rows.V(13200, 13200, false));
            JToken lInvoice = JArray.Parse(mHost.Get("LoadInvoicesView?pID=13200&pIsAccount=false&pIsGroup=false&pShowCancel=false")).Single();
            Assert.Equal(new object[] { 13200, 100m }, new object[] { (int)lInvoice["InvoiceID"], (decimal)lInvoice["Amount"] });
            // Showing cancelled invoices adds 13201 to the list.
            Assert.Equal(2, JArray.Parse(mHost.Get("LoadInvoicesView?pID=13200&pIsAccount=false&pIsGroup=false&pShowCancel=true")).Count);
            // The cancelled 13201 is not counted, so there is one guest invoice and no account
            // invoice.
            Assert.Equal(new[] { "1", "0" }, new[] { mHost.Get("CountGuestInvoicesOnReservation?pResID=13200"), mHost.Get("CountAccountInvoicesOnReservation?pResID=13200") });
            Assert.Equal("true", mHost.Get("IsAccommodationChargeInvoiced?pResID=13200"));
            Assert.Equal(13200, (int)JObject.Parse(mHost.Get("LoadInvoice1?pInvID=13200"))["Transactions"].Single()["TransactionID"]);

            // A cancelled invoice may not get a credit note.
            Assert.Equal(new[] { "true", "false" }, new[] { mHost.Get("MayCreditNoteInvoice?pInvoiceID=13200&pActiveUserID=1"), mHost.Get("MayCreditNoteInvoice?pInvoiceID=13201&pActiveUserID=1") });
            // A negative transaction pointing at invoice 13200 through CreditNote_InvoiceID is its
            // credit note, so a second is not allowed.
            Rows.Insert("SdTransactions", "TransactionID, ReservationID, Amount, DateEffective, CreditNote_InvoiceID", Rows.V(13201, 13200, -100m, new DateTime(2033, 8, 3), 13200));
            Assert.Equal("true", mHost.Get("CreditNoteExistsOnInvoice?pInvoiceID=13200"));
            Assert.Equal("false", mHost.Get("MayCreditNoteInvoice?pInvoiceID=13200&pActiveUserID=1"));

            // A day-end on 10 August 2033 makes 9 August an invalid invoice date and 10 August a
            // valid one.
            Rows.Insert("SdSalesRecon", "SalesReconID, SalesReconDate", Rows.V(13999, new DateTime(2033, 8, 10)));
            try
            {
                Assert.Equal(new[] { "false", "true" }, new[] { mHost.Get("IsValidInvoiceDate?pDateTime=" + RatesTests.D(8, 9)), mHost.Get("IsValidInvoiceDate?pDateTime=" + RatesTests.D(8, 10)) });
            }
            finally
            {
                // The day-end row is deleted even when the assert fails, so later tests are not
                // held to this date.
                Seed.Sql("DELETE FROM SdSalesRecon WHERE SalesReconID = 13999");
            }
        }

        // J16: tips not yet paid within the dates, and the room charges that are not invoiced moving with the reservation's room.
        [Fact]
        public void TipsAndAccommodationAllocation()
        {
            RatesTests.SetUpRows();
            Rows.Insert("SdUsers", "UserID, Username, Firstname, Lastname, IsActive", Rows.V(13000, "w", "Wes", "Waiter", true));
            Rows.Insert("SdTransactions", "TransactionID, Amount, TipAmount, TipPaid, UserID, DateEffective", Rows.V(13300, 40m, 5m, false, 13000, new DateTime(2033, 9, 1)),
                Rows.V(13301, 40m, 6m, true, 13000, new DateTime(2033, 9, 1)), Rows.V(13302, 40m, 7m, false, 13000, new DateTime(2033, 10, 1)));
            // 13301 is already paid and 13302 falls in October, so only 13300 is returned for
            // September.
            JToken lTip = JArray.Parse(mHost.Get("GetTipTransactions?pTipPaid=false&pAddDates=true&pStartDate=" + RatesTests.D(9, 1) + "&pEndDate=" + RatesTests.D(9, 30))).Single();
            Assert.Equal(new object[] { 13300, 5m, "Wes Waiter" }, new object[] { (int)lTip["TransactionID"], (decimal)lTip["TipAmount"], (string)lTip["UserName"] });

            RatesTests.Reservation(13300, 13000, new DateTime(2033, 9, 1), new DateTime(2033, 9, 3));
            Rows.Insert("SdTransactions", "TransactionID, ReservationID, ProductID, Amount, DateEffective", Rows.V(13303, 13300, 13000, 900m, new DateTime(2033, 9, 1)), Rows.V(13304, 13300, 13000, 900m, new DateTime(2033, 9, 2)));
            Rows.Insert("SdInvoices", "InvoiceID, ReservationID, IssueDate", Rows.V(13300, 13300, new DateTime(2033, 9, 2)));
            // Only the night of 1 September (13303) is invoiced.
            Rows.Insert("SxInvoiceTransaction", "InvoiceID, TransactionID, IsAllocated", Rows.V(13300, 13303, false));
            // The room moves to product 13001; the invoiced 13303 keeps product 13000, while the
            // uninvoiced 13304 moves with the room.
            Assert.Equal("true", mHost.Get("AllocateAccommodation?pResID=13300&pProductID=13001&pActiveUserID=1"));
            Assert.Equal("13001", mHost.Get("GetReservationProductID?pResID=13300"));
            Assert.True(Seed.Exists("SELECT COUNT(*) FROM SdTransactions WHERE TransactionID = 13303 AND ProductID = 13000"));
            Assert.True(Seed.Exists("SELECT COUNT(*) FROM SdTransactions WHERE TransactionID = 13304 AND ProductID = 13001"));
        }
    }
}
