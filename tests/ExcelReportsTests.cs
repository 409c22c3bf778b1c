/*
 * Checks three reports of the custom Excel form against data it seeds itself. The constructor
 * clears rows 16000-16099 and inserts users, tents, a levy, three stays and their transactions,
 * then logs in as the seeded clerk. Run opens the form, sets its date range and clicks generate,
 * and FormDriver.ClickForWorkbook gives back the path of the saved workbook. Each test then reads
 * cells at fixed rows and columns of that workbook. xUnit builds a new instance for each test, so
 * every test starts from the same rows.
 */
using System;
using System.Linq;
using System.Windows.Forms;
using ClosedXML.Excel;
using Xunit;
using ZenviDex;
using static Tests.FormDriver;

namespace Tests
{
    /// <summary>
    /// The custom Excel reports form (J51) as examples/ExcelReports opens it, on rows 16000-16099 in
    /// March 2041: three companies' stays in two tents, a levy and two payments on Alpha's.
    /// </summary>
    [Collection("Forms")]
    public class ExcelReportsTests
    {
        /// <summary>
        /// Each entry is "table.key column"; the constructor deletes the rows whose key lies in
        /// 16000-16099, so rows left behind by an earlier run cannot double the figures.
        /// </summary>
        static readonly string[] Keys = { "SdReservations.ReservationID", "SdTransactions.TransactionID", "SdContacts.ContactID", "SdAccounts.AccountID",
            "SdlProducts.ProductID", "SdlProductTypes.ProductTypeID", "SdlPaymentTypes.PaymentTypeID", "SxReservationContacts.ReservationID", "SdUsers.UserID" };

        public ExcelReportsTests()
        {
            foreach (string[] lKey in Keys.Select(k => k.Split('.')))
                Seed.Sql("DELETE FROM " + lKey[0] + " WHERE " + lKey[1] + " BETWEEN 16000 AND 16099");
            // The report runs as this user, who is logged in at the end of the constructor.
            Seed.Sql("INSERT INTO SdUsers (UserID, Username, IsActive) VALUES (16000, 'clerk16000', 1)");
            Seed.Sql("INSERT INTO SdlProductTypes (ProductTypeID, ProductTypeType, Name, IsActive) VALUES (16000, 0, 'Tents16000', 1), (16001, 1, 'Levies16001', 1)");
            Seed.Sql("INSERT INTO SdlProducts (ProductID, ProductTypeID, Name, IsActive) VALUES (16000, 16000, 'Tent A', 1), (16001, 16000, 'Tent B', 1), (16002, 16001, 'Levy', 1)");
            Seed.Sql("INSERT INTO SdContacts (ContactID, FirstName, LastName) VALUES (16000, 'Ann', 'Archer'), (16001, 'Ben', 'Baker'), (16002, 'Cal', 'Cooper')");
            Seed.Sql("INSERT INTO SdAccounts (AccountID, Name) VALUES (16000, 'Alpha Tours'), (16001, 'Beta Travel'), (16002, 'Gamma Safaris')");
            Seed.Sql("INSERT INTO SdlPaymentTypes (PaymentTypeID, Name, IsActive) VALUES (16000, 'Cash16000', 1), (16001, 'Card16001', 1)");
            // Bed nights are adults times nights: Alpha 2 × 3 = 6, Beta 1 × 10 = 10, Gamma 2 × 2 =
            // 4, the figures the ranking test expects.
            Stay(16000, 16000, 2, Mar(1), Mar(4));
            Stay(16001, 16001, 1, Mar(1), Mar(11));
            Stay(16002, 16000, 2, Mar(2), Mar(4));
            // The tent charges are 900, 500 and 2000; 16003 is Alpha's levy of 30; 16004 and 16005
            // are Alpha's payments by cash and card, banked on 1 and 2 March through @p0 and @p1.
            Seed.Sql("INSERT INTO SdTransactions (TransactionID, ReservationID, ProductID, Amount, PaymentTypeID, BankDate) VALUES " +
                "(16000, 16000, 16000, 900, NULL, NULL), (16001, 16001, 16001, 500, NULL, NULL), (16002, 16002, 16000, 2000, NULL, NULL), " +
                "(16003, 16000, 16002, 30, NULL, NULL), (16004, 16000, NULL, -500, 16000, @p0), (16005, 16000, NULL, -200, 16001, @p1)", Mar(1), Mar(2));
            ExcelReportsExample.Program.LogIn("clerk16000");
        }

        static DateTime Mar(int pDay)
        {
            return new DateTime(2041, 3, pDay);
        }

        /// <summary>
        /// An active stay of contact and company pID in a tent, booked by the company.
        /// </summary>
        static void Stay(int pID, int pTent, int pAdults, DateTime pArrive, DateTime pDepart)
        {
            // @p0 is used three times, so the reservation, its guest and its booking company all
            // share pID.
            Seed.Sql("INSERT INTO SdReservations (ReservationID, ContactID, Other_AccountID, ProductID, Adults, DateArrival, DateDepart, IsActive, NoShow) VALUES (@p0, @p0, @p0, @p1, @p2, @p3, @p4, 1, 0)",
                pID, pTent, pAdults, pArrive, pDepart);
            // Links the guest to the stay; the activity schedule lists these guests by name.
            Seed.Sql("INSERT INTO SxReservationContacts (ReservationID, ContactID) VALUES (@p0, @p0)", pID);
        }

        /// <summary>
        /// The report run through the form for the range, and its workbook read back.
        /// </summary>
        static XLWorkbook Run(SolberexExcelForm.ReportName pReport, DateTime pStart, DateTime pEnd)
        {
            // The form is disposed once the workbook path has been read; the workbook itself is
            // loaded from the file.
            using (SolberexExcelForm lForm = new SolberexExcelForm(pReport))
            {
                lForm.Show();
                // Lets the shown form handle its pending messages before its date pickers are set.
                Application.DoEvents();
                Find<DateTimePicker>(lForm, "startDatePicker").Value = pStart;
                Find<DateTimePicker>(lForm, "endDatePicker").Value = pEnd;
                return new XLWorkbook(ClickForWorkbook(Find<Button>(lForm, "generateButton")));
            }
        }

        /// <summary>
        /// Rows pFrom to pTo are inclusive, so rows 7 to 10 give four cells; a missing cell reads
        /// as "".
        /// </summary>
        static string[] Column(IXLWorksheet pSheet, int pCol, int pFrom, int pTo)
        {
            return Enumerable.Range(pFrom, pTo - pFrom + 1).Select(r => pSheet.Cell(r, pCol).GetString()).ToArray();
        }

        [Fact]
        public void TopTourOperatorsRanksTheCompaniesByBedNightsAndByRevenue()
        {
            using (XLWorkbook lBook = Run(SolberexExcelForm.ReportName.TopTourOperators, Mar(1), Mar(31)))
            {
                IXLWorksheet lBeds = lBook.Worksheet(1), lRevenue = lBook.Worksheet(2);
                Assert.Equal("BOOKING COMPANY", lBeds.Cell(6, 1).GetString());
                // The fourth, empty cell shows that only the three seeded companies are listed.
                Assert.Equal(new[] { "Beta Travel", "Alpha Tours", "Gamma Safaris", "" }, Column(lBeds, 1, 7, 10));
                Assert.Equal(new[] { "10", "6", "4" }, Column(lBeds, 3, 7, 9));
                Assert.Equal(new[] { "Gamma Safaris", "Alpha Tours", "Beta Travel" }, Column(lRevenue, 1, 7, 9));
                // Alpha's 900 leaves out its 30 levy, and the total checked next is 2000 + 900 +
                // 500 = 3400.
                Assert.Equal(new[] { "2000", "900", "500" }, Column(lRevenue, 5, 7, 9));
                Assert.Equal(3400, lRevenue.Cell(10, 5).GetDouble());
                // The average rate per person is the total revenue over the total pax.
                Assert.Equal("Average Rate p/p", lRevenue.Cell(12, 5).GetString());
                // The rate is checked to six decimal places against the pax total in column 2.
                Assert.Equal(3400 / lRevenue.Cell(10, 2).GetDouble(), lRevenue.Cell(12, 6).GetDouble(), 6);
            }
        }

        [Fact]
        public void ReservationsRevenueHasARowPerBookingWithItsPaymentsAndATotalsRow()
        {
            using (XLWorkbook lBook = Run(SolberexExcelForm.ReportName.ReservationsRevenueReport, Mar(1), Mar(31)))
            {
                IXLWorksheet lSheet = lBook.Worksheet(1);
                // The header row has one column per payment type from column 19, then the
                // outstanding column; the empty fourth cell ends the list.
                Assert.Equal(new[] { "Cash16000", "Card16001", "Total Outstanding", "" }, Enumerable.Range(19, 4).Select(c => lSheet.Cell(8, c).GetString()));
                Assert.Equal(new[] { "Alpha Tours", "Beta Travel", "Gamma Safaris", "" }, Column(lSheet, 1, 10, 13));
                // Alpha in row 10: 900 accommodation, 30 levy, 930 in total, −500 cash, −200 card,
                // and 930 − 700 = 230 outstanding.
                Assert.Equal(new[] { "900", "30", "930", "-500", "-200", "230" }, new[] { 8, 16, 17, 19, 20, 21 }.Select(c => lSheet.Cell(10, c).GetString()));
                // Beta has no payments, so both payment cells are empty and all its 500 is
                // outstanding.
                Assert.Equal(new[] { "", "", "500" }, Column(lSheet, 21, 11, 11).Prepend(lSheet.Cell(11, 20).GetString()).Prepend(lSheet.Cell(11, 19).GetString()));
                Assert.Equal("Total:", lSheet.Cell(13, 4).GetString());
                // The totals row adds the columns: 3400 accommodation, and 3400 + 30 − 500 − 200 =
                // 2730 outstanding.
                Assert.Equal(new[] { 3400.0, -500, -200, 2730 }, new[] { 8, 19, 20, 21 }.Select(c => lSheet.Cell(13, c).GetDouble()));
            }
        }

        [Fact]
        public void ActivityScheduleHasASheetPerDayWithTheGuestsInHouse()
        {
            using (XLWorkbook lBook = Run(SolberexExcelForm.ReportName.ActivitySchedule, Mar(1), Mar(3)))
            {
                // One sheet per day from start to end inclusive, each named by its date as
                // dd-MM-yyyy.
                Assert.Equal(new[] { "01-03-2041", "02-03-2041", "03-03-2041" }, lBook.Worksheets.Select(w => w.Name));
                IXLWorksheet lFirst = lBook.Worksheet(1), lSecond = lBook.Worksheet(2);
                // On 1 March Alpha's 2 and Beta's 1 are in house; Gamma arrives on the 2nd and
                // makes 5.
                Assert.Equal(3, lFirst.Cell(8, 2).GetDouble());
                Assert.Equal(5, lSecond.Cell(8, 2).GetDouble());
                Assert.Equal("Tents16000", lFirst.Cell(11, 1).GetString());
                // Names are sorted before comparing, so the order of the rows is not asserted.
                Assert.Equal(new[] { "Ann Archer", "Ben Baker" }, Column(lFirst, 2, 12, 13).OrderBy(n => n));
                // Only two guests are in on the first day, so row 14 is empty.
                Assert.Equal("", lFirst.Cell(14, 2).GetString());
                Assert.Equal(new[] { "Ann Archer", "Ben Baker", "Cal Cooper" }, Column(lSecond, 2, 12, 14).OrderBy(n => n));
            }
        }

        [Fact]
        public void ActivityScheduleTrimsARangeLongerThan256Days()
        {
            // A stay covering the whole of 2043 gives every day of the range guests in house.
            Stay(16003, 16001, 1, new DateTime(2043, 1, 1), new DateTime(2044, 1, 10));
            using (XLWorkbook lBook = Run(SolberexExcelForm.ReportName.ActivitySchedule, new DateTime(2043, 1, 1), new DateTime(2043, 12, 31)))
            {
                // 1 January plus 255 days is 13 September 2043, the 256th sheet; the heading shows
                // the trimmed end date.
                Assert.Equal(256, lBook.Worksheets.Count);
                Assert.Equal("13-09-2043", lBook.Worksheets.Last().Name);
                Assert.Equal("Activity Schedule for 01/01/2043 to 13/09/2043", lBook.Worksheet(1).Cell(2, 1).GetString());
            }
        }
    }
}
