/*
 * Drives the time and attendance form through its controls to check listing, date filtering,
 * permission checks, editing and saving clock-outs, and report output. Before each test, the
 * constructor wipes and reseeds users 15000-15009 with three users, the manager's permissions and
 * four shifts around one fixed day, then logs the manager in. Helpers open the form on a chosen
 * employee, read grid cells as strings, edit a row's clock-out picker, and read the earliest
 * stored shift back from the database. Tests that remove or add permissions call LogIn again after
 * the change.
 */
using System;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using ClosedXML.Excel;
using SulUtils;
using Xunit;
using static Tests.FormDriver;

namespace Tests
{
    /// <summary>
    /// The time and attendance form (J50) as examples/TimeAndAttendance opens it, on users 15000-15009:
    /// 15000 the manager (T_AND_A_ACCESS, _MODIFY, _SAVE), 15001 and 15002 staff, in June 2030.
    /// </summary>
    [Collection("Forms")]
    public class TimeAndAttendanceTests
    {
        /// <summary>
        /// Every seeded shift and every picker value is an offset from this day, 10 June 2030.
        /// </summary>
        static readonly DateTime Day = new DateTime(2030, 6, 10);

        public TimeAndAttendanceTests()
        {
            // Clearing every table first stops rows from an earlier test, including user 15003
            // added by one test, from changing counts and reads.
            foreach (string lTable in new[] { "SdUsers", "SdTimeAndAttendance", "SxUserPermissions", "SdPosTabs", "SdActivityLog" })
                Seed.Sql("DELETE FROM " + lTable + " WHERE UserID BETWEEN 15000 AND 15009");
            Seed.Sql("INSERT INTO SdUsers (UserID, Username, Firstname, Lastname, IsActive, TimeAndAttendance, PerHourRate) VALUES " +
                "(15000, 'boss15000', 'Bea', 'Boss', 1, 0, 0), (15001, 'cook15001', 'Cid', 'Cook', 1, 1, 60), (15002, 'maid15002', 'Mia', 'Maid', 1, 1, 40)");
            Seed.Sql("INSERT INTO SxUserPermissions (UserID, PermissionID) VALUES (15000, 1), (15000, 2), (15000, 3)");
            // Shifts: 08:00-16:30 on the 10th, 09:00 on the 11th to 11:15 on the 12th, and
            // 09:00-10:00 on the 15th. Employee 15002 has an open shift from 07:00.
            Shift(15001, Day.AddHours(8), Day.AddHours(16.5));
            Shift(15001, Day.AddDays(1).AddHours(9), Day.AddDays(2).AddHours(11.25));
            Shift(15001, Day.AddDays(5).AddHours(9), Day.AddDays(5).AddHours(10));
            Shift(15002, Day.AddHours(7), null);
            TimeAndAttendanceExample.Program.LogIn("boss15000");
        }

        static void Shift(int pUserID, DateTime pIn, DateTime? pOut)
        {
            // An open shift has no clock-out and no clock-out user; a closed one records the
            // employee as the one who clocked out.
            Seed.Sql("INSERT INTO SdTimeAndAttendance (UserID, DateTimeClockin, DateTimeClockout, ClockOutUserID) VALUES (@p0, @p1, @p2, @p3)",
                pUserID, pIn, pOut, pOut == null ? null : (object)pUserID);
        }

        /// <summary>
        /// The form shown for 10-11 June and the employee pUserID.
        /// </summary>
        static SulTimeAndAttendance Open(int pUserID)
        {
            SulTimeAndAttendance lForm = new SulTimeAndAttendance();
            lForm.Show();
            Application.DoEvents();
            Find<DateTimePicker>(lForm, "startDatePicker").Value = Day;
            Find<DateTimePicker>(lForm, "endDatePicker").Value = Day.AddDays(1);
            ComboBox lUsers = Find<ComboBox>(lForm, "usersComboBox");
            // Picks the list entry whose text is the username. Only 15001 maps to its own name;
            // any other id selects maid15002.
            lUsers.SelectedItem = lUsers.Items.Cast<object>().Single(i => i.ToString() == (pUserID == 15001 ? "cook15001" : "maid15002"));
            return lForm;
        }

        static string[][] Rows(SulTimeAndAttendance pForm)
        {
            // Each row becomes its cell values passed through Convert.ToString, so null cells read
            // as empty strings.
            return Find<DataGridView>(pForm, "dataGridView").Rows.Cast<DataGridViewRow>()
                .Select(r => r.Cells.Cast<DataGridViewCell>().Select(c => Convert.ToString(c.Value)).ToArray()).ToArray();
        }

        /// <summary>
        /// Ticks the row, opens its clock-out picker and sets the picker to pOut.
        /// </summary>
        static void EditClockOut(SulTimeAndAttendance pForm, int pRow, DateTime pOut)
        {
            DataGridView lGrid = Find<DataGridView>(pForm, "dataGridView");
            // Column 2 is the tick box and column 5 the clock-out cell. Clicking the clock-out
            // cell brings up the grid's second picker, which must be shown and enabled before its
            // value is set.
            ClickCell(lGrid, 2, pRow);
            ClickCell(lGrid, 5, pRow);
            DateTimePicker lPicker = lGrid.Controls.OfType<DateTimePicker>().ElementAt(1);
            Assert.True(lPicker.Visible && lPicker.Enabled);
            lPicker.Value = pOut;
        }

        static DateTime? ClockOut(int pUserID, out int pChanger)
        {
            using (var db = DatabaseHandlers.DatabaseHandler.GetDatabaseHandler())
            {
                // Ordering by clock-in makes the single Read return the user's earliest shift. The
                // changer is the changed clock-out user when set, otherwise the original clock-out
                // user.
                db.CreateCommand("SELECT DateTimeClockout, CASE WHEN ChangedClockOutUserID IS NULL THEN ClockOutUserID ELSE ChangedClockOutUserID END FROM SdTimeAndAttendance WHERE UserID = " + pUserID + " ORDER BY DateTimeClockin");
                using (var r = db.ExecuteReader())
                {
                    r.Read();
                    pChanger = db.SQLGetId(r, 1);
                    return r.IsDBNull(0) ? (DateTime?)null : r.GetDateTime(0);
                }
            }
        }

        [Fact]
        public void ListsTheEmployeesShiftsOfTheRangeWithTotals()
        {
            using (SulTimeAndAttendance lForm = Open(15001))
            {
                string[][] lRows = Rows(lForm);
                // Columns 3 to 6 hold name, clock-in, clock-out and total. 08:00 to 16:30 gives 8
                // H 30 M, and 09:00 on the 11th to 11:15 on the 12th gives 26 H 15 M.
                Assert.Equal(new[] { "Cid Cook", "10/06/2030 08:00:00", "10/06/2030 16:30:00", "8 H, 30 M" }, lRows[0].Skip(3).Take(4));
                Assert.Equal(new[] { "Cid Cook", "11/06/2030 09:00:00", "12/06/2030 11:15:00", "26 H, 15 M" }, lRows[1].Skip(3).Take(4));
                // The last two columns are rate and pay: 8.5 hours at 60 is 510.00, and 26.25
                // hours at 60 is 1575.00.
                Assert.Equal(new[] { "60.00", "510.00" }, lRows[0].Skip(12));
                Assert.Equal(new[] { "60.00", "1575.00" }, lRows[1].Skip(12));
                // The shift on the 15th lies past the 11 June end date, so only two rows are
                // listed.
                Assert.Equal(2, lRows.Length);
            }
        }

        [Fact]
        public void AUserWithoutAccessIsToldAndTheFormCloses()
        {
            // The constructor logged in before this delete, so LogIn runs again to act as the
            // manager without permission 1.
            Seed.Sql("DELETE FROM SxUserPermissions WHERE UserID = 15000 AND PermissionID = 1");
            TimeAndAttendanceExample.Program.LogIn("boss15000");
            using (SulTimeAndAttendance lForm = new SulTimeAndAttendance())
            {
                Do(lForm.Show, DialogResult.OK);
                Application.DoEvents();
                Assert.False(lForm.Visible);
            }
        }

        /// <summary>
        /// A form left to the finalizer after the refusal ends the example's process with a GDI+ error.
        /// </summary>
        [Fact]
        public void TheExampleDisposesTheFormItRefused()
        {
            Seed.Sql("DELETE FROM SxUserPermissions WHERE UserID = 15000 AND PermissionID = 1");
            SulTimeAndAttendance lForm = null;
            // The Windows Forms timer ticks on the UI thread while messages are processed during
            // Main. It keeps the first open SulTimeAndAttendance it finds, so that form can be
            // checked after Main returns.
            using (Timer lTimer = new Timer { Interval = 50 })
            {
                lTimer.Tick += (s, e) => lForm = lForm ?? Application.OpenForms.OfType<SulTimeAndAttendance>().FirstOrDefault();
                lTimer.Start();
                // Main is private and static, so it is invoked through reflection with the
                // username as its only argument.
                Do(() => typeof(TimeAndAttendanceExample.Program).GetMethod("Main", BindingFlags.NonPublic | BindingFlags.Static).Invoke(null, new object[] { new[] { "boss15000" } }), DialogResult.OK);
            }
            Assert.True(lForm.IsDisposed);
        }

        [Fact]
        public void PickingTheDatesReloadsTheList()
        {
            using (SulTimeAndAttendance lForm = Open(15001))
            {
                // Moving the start to the 11th drops the 10th's shift, and moving the end to the
                // 15th adds that day's 09:00 shift. Column 4 is the clock-in.
                Find<DateTimePicker>(lForm, "startDatePicker").Value = Day.AddDays(1);
                Assert.Equal(new[] { "11/06/2030 09:00:00" }, Rows(lForm).Select(r => r[4]));
                Find<DateTimePicker>(lForm, "endDatePicker").Value = Day.AddDays(5);
                Assert.Equal(new[] { "11/06/2030 09:00:00", "15/06/2030 09:00:00" }, Rows(lForm).Select(r => r[4]));
            }
        }

        [Fact]
        public void ARowTickedWithTheMouseIsSaved()
        {
            // Under en-US, the grid's 10/06/2030 would read as 6 October, so this checks that the
            // save keeps 10 June.
            System.Threading.Thread.CurrentThread.CurrentCulture = new System.Globalization.CultureInfo("en-US"); // a month-first machine
            using (SulTimeAndAttendance lForm = Open(15001))
            {
                DataGridView lGrid = Find<DataGridView>(lForm, "dataGridView");
                MouseClickCell(lGrid, 2, 0);
                Button lSave = Find<Button>(lForm, "ClockOutButton");
                lSave.Focus(); // as the mouse on Save takes the focus from the grid
                Assert.True(Convert.ToBoolean(lGrid[2, 0].Value));
                Click(lSave, DialogResult.Yes);
            }
            // The manager's activity log entry of category 100 ends with the employee's name.
            Assert.True(Seed.Exists("SELECT COUNT(*) FROM SdActivityLog WHERE UserID = 15000 AND ActivityCategoryID = 100 AND Description LIKE '%Cid Cook'"));
            // the grid's day-first times are saved as they were
            Assert.Equal(Day.AddHours(16.5), ClockOut(15001, out int lChanger));
        }

        [Fact]
        public void AUserWithoutSaveCannotSaveATickedRow()
        {
            Seed.Sql("DELETE FROM SxUserPermissions WHERE UserID = 15000 AND PermissionID = 3");
            TimeAndAttendanceExample.Program.LogIn("boss15000");
            using (SulTimeAndAttendance lForm = Open(15001))
            {
                MouseClickCell(Find<DataGridView>(lForm, "dataGridView"), 2, 0);
                // Without permission 3, the save button stays disabled even when a row is ticked.
                Assert.False(Find<Button>(lForm, "ClockOutButton").Enabled);
            }
        }

        [Fact]
        public void SaveStoresTheEditedClockOutAndWhoChangedIt()
        {
            using (SulTimeAndAttendance lForm = Open(15001))
            {
                // Moving the clock-out from 16:30 to 17:00 makes the 08:00 shift 9 H 0 M before
                // anything is saved.
                EditClockOut(lForm, 0, Day.AddHours(17));
                Assert.Equal("9 H, 0 M", Rows(lForm)[0][6]);
                Click(Find<Button>(lForm, "ClockOutButton"), DialogResult.Yes);
            }
            Assert.Equal(Day.AddHours(17), ClockOut(15001, out int lChanger));
            // The manager who saved is recorded as the changer, not the employee who first clocked
            // out.
            Assert.Equal(15000, lChanger);
            Assert.True(Seed.Exists("SELECT COUNT(*) FROM SdActivityLog WHERE UserID = 15000 AND ActivityCategoryID = 100 AND Description LIKE '%Cid Cook'"));

            // a second edit, by another manager, records that manager
            Seed.Sql("INSERT INTO SdUsers (UserID, Username, Firstname, Lastname, IsActive, TimeAndAttendance) VALUES (15003, 'head15003', 'Hal', 'Head', 1, 0)");
            // User 15003 falls in the 15000-15009 range, so the next test's constructor removes it
            // again.
            Seed.Sql("INSERT INTO SxUserPermissions (UserID, PermissionID) VALUES (15003, 1), (15003, 2), (15003, 3)");
            TimeAndAttendanceExample.Program.LogIn("head15003");
            using (SulTimeAndAttendance lForm = Open(15001))
            {
                EditClockOut(lForm, 0, Day.AddHours(18));
                Click(Find<Button>(lForm, "ClockOutButton"), DialogResult.Yes);
            }
            Assert.Equal(Day.AddHours(18), ClockOut(15001, out lChanger));
            Assert.Equal(15003, lChanger);
        }

        // The total shown after a clock-in is changed runs to the row's clock-out, though its clock-out picker was never opened.
        [Fact]
        public void ChangingAClockInShowsTheTotalToTheRowsClockOut()
        {
            using (SulTimeAndAttendance lForm = Open(15001))
            {
                DataGridView lGrid = Find<DataGridView>(lForm, "dataGridView");
                ClickCell(lGrid, 2, 0);
                ClickCell(lGrid, 4, 0);
                // The grid's first picker is the clock-in. 08:30 up to the stored 16:30 clock-out
                // gives 8 H 0 M.
                lGrid.Controls.OfType<DateTimePicker>().ElementAt(0).Value = Day.AddHours(8.5);
                Assert.Equal("8 H, 0 M", Rows(lForm)[0][6]);
            }
        }

        [Fact]
        public void ClockOutIsRefusedWhileAPOSTabIsOpen()
        {
            // While the tab for 15002 is open (Closed = 0), the save leaves the open shift's
            // clock-out null.
            Seed.Sql("INSERT INTO SdPosTabs (UserID, Closed, DateCreated) VALUES (15002, 0, @p0)", Day);
            using (SulTimeAndAttendance lForm = Open(15002))
            {
                EditClockOut(lForm, 0, Day.AddHours(15));
                Click(Find<Button>(lForm, "ClockOutButton"), DialogResult.Yes, DialogResult.OK);
            }
            Assert.Null(ClockOut(15002, out int lChanger));

            // Once the tab is closed, the same edit saves 15:00 and records the manager as the
            // changer.
            Seed.Sql("UPDATE SdPosTabs SET Closed = 1 WHERE UserID = 15002");
            using (SulTimeAndAttendance lForm = Open(15002))
            {
                EditClockOut(lForm, 0, Day.AddHours(15));
                Click(Find<Button>(lForm, "ClockOutButton"), DialogResult.Yes);
            }
            Assert.Equal(Day.AddHours(15), ClockOut(15002, out lChanger));
            Assert.Equal(15000, lChanger);
        }

        [Fact]
        public void GenerateReportWritesTheListedRows()
        {
            using (SulTimeAndAttendance lForm = Open(15001))
            {
                string lFile = ClickForWorkbook(Find<Button>(lForm, "GenerateReportButton"));
                using (XLWorkbook lBook = new XLWorkbook(lFile))
                {
                    IXLWorksheet lSheet = lBook.Worksheet(1);
                    Assert.Equal("Employee Name", lSheet.Cell(4, 1).GetString());
                    // Row 4 holds the headers, rows 5 and 6 the two listed shifts, and row 7 is
                    // empty. In the report, totals are written out in words rather than as 8 H, 30
                    // M.
                    Assert.Equal(new[] { "Cid Cook", "Cid Cook", "" }, new[] { 5, 6, 7 }.Select(r => lSheet.Cell(r, 1).GetString()));
                    Assert.Equal("8 hours, 30 minutes", lSheet.Cell(5, 4).GetString());
                    Assert.Contains("1575", lSheet.Cell(6, 11).GetString());
                }
            }
        }
    }
}
