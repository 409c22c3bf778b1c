/*
 * Shows time-and-attendance clock records for a date range and user in a grid, lets permitted
 * users correct clock-in and clock-out times through time pickers laid over the cells, and saves
 * the ticked rows or exports the records to Excel. The constructor fills the user filter and then
 * calls LoadList, which reads the records from the server, adds one grid row per record and keeps
 * an as-loaded copy of each in mTAAUsers. Until that first load ends, mIgnoreEvents holds off the
 * filter, grid-click, picker and report handlers. When a clock cell is clicked, dtp or dtp1 is
 * laid over it, and the picker's change handler writes the new time and the recomputed total back
 * into the current row. Save deep-copies mTAAUsers, applies the ticked rows' grid times to the
 * copy, compares the copy with the loaded values to record who changed what, and saves each
 * record.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using System.Data.SqlTypes;
using System.Globalization;
using System.Runtime.Serialization;
using System.IO;
using SdlBase;
using SdlBase.LordaliaWCF;
using ShMSOffice;

namespace SulUtils
{
    public partial class SulTimeAndAttendance : FormTemplate
    {
        /// <summary>
        /// Scratch rectangle shared by the click, scroll and resize handlers; each one overwrites
        /// it with a cell's display area before sizing a picker from it.
        /// </summary>
        Rectangle rectangle;
        /// <summary>
        /// Starts true so that events raised during construction (the combo selection in LoadUsers,
        /// picker value changes) do not reload the grid; LoadList sets it false only after a
        /// complete load.
        /// </summary>
        bool mIgnoreEvents = true;
        /// <summary>
        /// dtp is laid over the clock-in cells (column 4) and dtp1 over the clock-out cells (column
        /// 5); each is created once and moved for every click.
        /// </summary>
        DateTimePicker dtp;
        DateTimePicker dtp1;
        /// <summary>
        /// One copy per grid row, holding the values as loaded from the server. Save compares
        /// against these to detect edits, and the Excel report reads them, so grid edits that were
        /// not saved never reach the report.
        /// </summary>
        List<TimeAndAttendance> mTAAUsers;
        // The grid's times are written day first ("dd/MM/yyyy HH:mm:ss") and are read back so,
        // whatever the machine's culture.
        static readonly IFormatProvider mGridDateFormat = CultureInfo.GetCultureInfo("en-GB");
        /// <summary>
        /// A new Excel view is created for each report run and replaces the previous one.
        /// </summary>
        SulExcelApplication1 mExcelView;

        public SulTimeAndAttendance()
        {
            InitializeComponent();

            dtp = new DateTimePicker();
            dtp1 = new DateTimePicker();
            // Adding the pickers as children of the grid puts their Location in grid coordinates,
            // the same space GetCellDisplayRectangle returns, so a cell's rectangle can be used
            // directly.
            dataGridView.Controls.Add(dtp);
            dtp.Visible = false;
            dtp.Format = DateTimePickerFormat.Time;
            // An edit is taken when the picker's value changes: .NET raises TextChanged with
            // ValueChanged, Mono raises ValueChanged alone.
            dtp.ValueChanged += new EventHandler(dtp_TextChange);

            dataGridView.Controls.Add(dtp1);
            dtp1.Visible = false;
            dtp1.Format = DateTimePickerFormat.Time;
            dtp1.ValueChanged += new EventHandler(dtp1_TextChange);

            // Save starts disabled; only a checkbox click in the grid enables it, and only for
            // users with T_AND_A_SAVE.
            ClockOutButton.Enabled = false;
            ExcelRadioButton.Checked = true;
            if (!SdlCache.ActiveUserMayExecute((int)Enums.SystemPermissions.T_AND_A_SAVE))
                ClockOutButton.Enabled = false;

            // Both format choices are hidden, while Excel stays checked, so Generate Report always
            // goes to the Excel path.
            pdfRadio.Visible = false;
            ExcelRadioButton.Visible = false;

            // Users must load before the list, because LoadList reads the combo's selected item to
            // decide which user's rows to show.
            LoadUsers();
            LoadList();
        }

        #region --<< Private stuff
        /// <summary>
        /// Combo item pairing a user ID with the text shown; ToString supplies that text, and an
        /// mID of -1 stands for all users.
        /// </summary>
        struct ComboStruct
        {
            public int mID;
            public string mDesc;

            public override string ToString()
            {
                return (mDesc);
            }
        }

        /// <summary>
        /// Fills the user filter with an "&lt; ALL &gt;" entry, selected by default, followed by
        /// every active user whose TimeAndAttendance flag is set.
        /// </summary>
        void LoadUsers()
        {
            usersComboBox.BeginUpdate();
            usersComboBox.Items.Clear();

            // cs is a struct, so each Items.Add stores a copy; reusing and changing cs inside the
            // loop leaves the items already added unchanged.
            ComboStruct cs;
            cs.mID = -1;
            cs.mDesc = "< ALL >";
            usersComboBox.Items.Add(cs);
            // Selection matches by value equality of the struct fields, so the stored "< ALL >"
            // copy is the one selected.
            usersComboBox.SelectedItem = cs;

            foreach (SdlUser u in SdlCache.Users)
            {
                if (u.IsActive)
                {
                    if (u.TimeAndAttendance)
                    {
                        cs.mID = u.UserID;
                        cs.mDesc = u.LoginName;

                        usersComboBox.Items.Add(cs);
                    }
                }
            }

            usersComboBox.EndUpdate();
        }

        /// <summary>
        /// Rebuilds the grid and mTAAUsers from the server for the picker range, keeping only the
        /// selected user's records when one is chosen. Every row gets computed total time and wage
        /// plus read-only flags that depend on the active user's permissions.
        /// </summary>
        void LoadList()
        {
            // Both picker Values carry a time of day as well as a date, and they are passed as
            // they are.
            List<TimeAndAttendance> tempList = SdlDB.DBServer.LoadAllClockedInUsers(startDatePicker.Value, endDatePicker.Value);
            mTAAUsers = new List<TimeAndAttendance>();
            // On a null result the method returns before the grid is cleared and before
            // mIgnoreEvents is lowered; mTAAUsers is already empty at that point.
            if (tempList == null) return;
            SdlUser userList;
            int mUserID = -1;

            dataGridView.Rows.Clear();
            if (usersComboBox.SelectedItem != null)
            {
                ComboStruct comboHolder = (ComboStruct)usersComboBox.SelectedItem;
                // A positive ID filters to that user; "< ALL >" has -1, so mUserID stays -1 and
                // every record is shown.
                if (comboHolder.mID > 0)
                    mUserID = comboHolder.mID;
            }
            decimal totalwage = 0;

            foreach (TimeAndAttendance TAA in tempList)
            {
                TimeAndAttendance copy = new TimeAndAttendance();
                string totalTime = "";
                // The wage is reset for each record so that a user without a rate, or an open
                // record, shows an empty wage and not the previous row's wage.
                totalwage = 0;

                DateTime ClockedIn = TAA.DateTimeClockin;
                DateTime ClockedOut;
                // A clock-out equal to SqlDateTime.MaxValue marks a record that is still clocked
                // in. Its span is measured to now, but the displayed total is forced to 0 H, 0 M
                // and no wage is worked out.
                if ((SqlDateTime)TAA.DateTimeClockout == SqlDateTime.MaxValue)
                    ClockedOut = DateTime.Now;
                else
                    ClockedOut = TAA.DateTimeClockout;

                // Whole days are folded into the hours: a span of 1 day 2 h 30 min gives days = 24
                // and hours = 26, shown as "26 H, 30 M". A negative span leaves days at 0.
                TimeSpan ts = ClockedOut - ClockedIn;
                int days = 0;
                if (ts.Days > 0)
                    days = ts.Days * 24;
                int hours = 0;
                hours = ts.Hours + days;
                if ((SqlDateTime)TAA.DateTimeClockout == SqlDateTime.MaxValue)
                    totalTime = string.Format("{0} H, {1} M", 0, 0);
                else
                    totalTime = string.Format("{0} H, {1} M", hours, ts.Minutes);

                // Each record costs one server call to load its user, which supplies the hourly
                // rate.
                userList = SdlDB.DBServer.LoadUser(TAA.UserID);
                if (userList.PerHourRate > 0)
                {
                    // Wage = total minutes / 60 × rate, in decimal: 7 H 45 M at a rate of 12.00
                    // gives 465 / 60 = 7.75, and 7.75 × 12 = 93.00.
                    if (userList.PerHourRate.ToString() != "" && (SqlDateTime)TAA.DateTimeClockout != SqlDateTime.MaxValue)
                        totalwage = (Convert.ToDecimal(hours * 60 + ts.Minutes) / 60) * userList.PerHourRate;
                }
                if (mUserID > 0)
                {
                    if (TAA.UserID == mUserID)
                    {
                        
                        // The argument order follows the designer's fourteen columns: hidden time
                        // ID, hidden user ID, unticked checkbox, name, clock in, clock out, total,
                        // clock-out user, original in, original out, changed-in user, changed-out
                        // user, rate, wage. The times are written day first, which matches
                        // mGridDateFormat when they are read back.
                        dataGridView.Rows.Add(TAA.TimeAndAttendanceID, TAA.UserID, false,
                            SdlCache.GetUserFirstLastName(TAA.UserID), TAA.DateTimeClockin.ToString("dd/MM/yyyy HH:mm:ss"),
                            ((SqlDateTime)TAA.DateTimeClockout == SqlDateTime.MaxValue ? string.Empty : TAA.DateTimeClockout.ToString("dd/MM/yyyy HH:mm:ss")), totalTime,
                            SdlCache.GetUserFirstLastName(TAA.ClockOutUserID),
                            ((SqlDateTime)TAA.OriginalClockInDate == SqlDateTime.MinValue ? string.Empty : TAA.OriginalClockInDate.ToString("dd/MM/yyyy HH:mm:ss")),
                            ((SqlDateTime)TAA.OriginalClockOutDate == SqlDateTime.MaxValue ? string.Empty : TAA.OriginalClockOutDate.ToString("dd/MM/yyyy HH:mm:ss")),
                            SdlCache.GetUserFirstLastName(TAA.ChangedClockInUserID),
                            SdlCache.GetUserFirstLastName(TAA.ChangedClockOutUserID),
                            userList.PerHourRate.ToString() != "" ? userList.PerHourRate.ToString("0.00") : string.Empty,
                            totalwage != 0 ? totalwage.ToString("0.00") : ""
                            );
                        // The copy is built field by field from the loaded record, so later edits
                        // to the grid never change it.
                        copy.TimeAndAttendanceID = TAA.TimeAndAttendanceID;
                        copy.UserID = TAA.UserID;
                        copy.DateTimeClockin = TAA.DateTimeClockin;
                        copy.DateTimeClockout = TAA.DateTimeClockout;
                        copy.ClockOutUserID = TAA.ClockOutUserID;
                        copy.OriginalClockInDate = TAA.OriginalClockInDate;
                        copy.OriginalClockOutDate = TAA.OriginalClockOutDate;
                        copy.ChangedClockInUserID = TAA.ChangedClockInUserID;
                        copy.ChangedClockOutUserID = TAA.ChangedClockOutUserID;
                        mTAAUsers.Add(copy);
                        // These flags apply per row to the row just added (the last row), which is
                        // why they must follow Rows.Add directly.
                        if (!SdlCache.ActiveUserMayExecute((int)Enums.SystemPermissions.T_AND_A_SAVE))
                            dataGridView.Rows[(dataGridView.Rows.Count - 1)].Cells[2].ReadOnly = true;
                        if (!SdlCache.ActiveUserMayExecute((int)Enums.SystemPermissions.T_AND_A_MODIFY))
                        {
                            dataGridView.Rows[(dataGridView.Rows.Count - 1)].Cells[4].ReadOnly = true;
                            dataGridView.Rows[(dataGridView.Rows.Count - 1)].Cells[5].ReadOnly = true;
                        }
                        // Rate and wage cells are always read-only, because the designer leaves
                        // those two columns editable.
                        dataGridView.Rows[(dataGridView.Rows.Count - 1)].Cells[12].ReadOnly = true;
                        dataGridView.Rows[(dataGridView.Rows.Count - 1)].Cells[13].ReadOnly = true;
                    }
                }
                else
                {
                    // The same row layout, flags and copy as in the filtered branch, applied to
                    // every record.
                    dataGridView.Rows.Add(TAA.TimeAndAttendanceID, TAA.UserID, false,
                            SdlCache.GetUserFirstLastName(TAA.UserID), TAA.DateTimeClockin.ToString("dd/MM/yyyy HH:mm:ss"),
                            ((SqlDateTime)TAA.DateTimeClockout == SqlDateTime.MaxValue ? string.Empty : TAA.DateTimeClockout.ToString("dd/MM/yyyy HH:mm:ss")), totalTime,
                            SdlCache.GetUserFirstLastName(TAA.ClockOutUserID),
                            ((SqlDateTime)TAA.OriginalClockInDate == SqlDateTime.MinValue ? string.Empty : TAA.OriginalClockInDate.ToString("dd/MM/yyyy HH:mm:ss")),
                            ((SqlDateTime)TAA.OriginalClockOutDate == SqlDateTime.MaxValue ? string.Empty : TAA.OriginalClockOutDate.ToString("dd/MM/yyyy HH:mm:ss")),
                            SdlCache.GetUserFirstLastName(TAA.ChangedClockInUserID),
                            SdlCache.GetUserFirstLastName(TAA.ChangedClockOutUserID),
                            userList.PerHourRate.ToString() != "" ? userList.PerHourRate.ToString("0.00") : string.Empty,
                            totalwage != 0 ? totalwage.ToString("0.00") : "");
                    copy.TimeAndAttendanceID = TAA.TimeAndAttendanceID;
                    copy.UserID = TAA.UserID;
                    copy.DateTimeClockin = TAA.DateTimeClockin;
                    copy.DateTimeClockout = TAA.DateTimeClockout;
                    copy.ClockOutUserID = TAA.ClockOutUserID;
                    copy.OriginalClockInDate = TAA.OriginalClockInDate;
                    copy.OriginalClockOutDate = TAA.OriginalClockOutDate;
                    copy.ChangedClockInUserID = TAA.ChangedClockInUserID;
                    copy.ChangedClockOutUserID = TAA.ChangedClockOutUserID;

                    mTAAUsers.Add(copy);
                    if (!SdlCache.ActiveUserMayExecute((int)Enums.SystemPermissions.T_AND_A_SAVE))
                        dataGridView.Rows[(dataGridView.Rows.Count - 1)].Cells[2].ReadOnly = true;
                    if (!SdlCache.ActiveUserMayExecute((int)Enums.SystemPermissions.T_AND_A_MODIFY))
                    {
                        dataGridView.Rows[(dataGridView.Rows.Count - 1)].Cells[4].ReadOnly = true;
                        dataGridView.Rows[(dataGridView.Rows.Count - 1)].Cells[5].ReadOnly = true;
                    }
                    dataGridView.Rows[(dataGridView.Rows.Count - 1)].Cells[12].ReadOnly = true;
                    dataGridView.Rows[(dataGridView.Rows.Count - 1)].Cells[13].ReadOnly = true;
                }
            }
            // Rows are ordered by the hidden time ID column; Save later sorts mTAAUsers by the
            // same ID.
            dataGridView.Sort(dataGridView.Columns[0], System.ComponentModel.ListSortDirection.Ascending);
            // Only from here on do the filter, grid, picker and report handlers act.
            mIgnoreEvents = false;
        }

        /// <summary>
        /// Makes an independent copy by a DataContractSerializer round trip through memory. T must
        /// be serializable that way, or WriteObject throws.
        /// </summary>
        private static T DeepCopy<T>(T item)
        {
            DataContractSerializer serializer = new DataContractSerializer(typeof(T));
            MemoryStream memoryStream = new MemoryStream();
            serializer.WriteObject(memoryStream, item);
            memoryStream.Seek(0, SeekOrigin.Begin);
            T result = (T)serializer.ReadObject(memoryStream);
            memoryStream.Close();
            return result;
        }

        /// <summary>
        /// Puts the cell's date and time into the picker, as .NET's DateTimePicker.Text takes the
        /// cell's text (Mono's takes only the time the picker shows); an empty cell gives now.
        /// </summary>
        private static void setPickerValue(DateTimePicker pPicker, object pCellValue)
        {
            pPicker.Value = pCellValue.ToString() == "" ? DateTime.Now : Convert.ToDateTime(pCellValue, mGridDateFormat);
        }
        #endregion --End of private stuff>>

        #region --<< Control Events
        /// <summary>
        /// Saves the ticked rows. After one confirmation, it compares each edited copy with its
        /// loaded original, fills in the original times and the IDs of the users who made changes,
        /// refuses clock-outs for users with open POS tabs, and saves and logs each record before
        /// the form closes.
        /// </summary>
        private void ClockOutButton_Click(object sender, EventArgs e)
        {
            // With nothing loaded there is nothing to compare against, so the click does nothing.
            if (mTAAUsers == null || mTAAUsers.Count <= 0) return;
            List<string> iDChanged = new List<string>();
            List<TimeAndAttendance> taaUserChanged = new List<TimeAndAttendance>();
            mTAAUsers = mTAAUsers.OrderBy(t => t.TimeAndAttendanceID).ToList<TimeAndAttendance>();
            // Edits go into this copy so that mTAAUsers keeps the loaded values as the baseline
            // for the comparison below.
            List<TimeAndAttendance> taaUserCopy = DeepCopy(mTAAUsers);
            for (int row = 0; row < dataGridView.Rows.Count; row++)
            {
                foreach (TimeAndAttendance taa in taaUserCopy)
                {
                    // A row matches a copy only when both the time ID and the user ID agree and
                    // the row's checkbox is ticked; unticked rows are never saved.
                    if (dataGridView.Rows[row].Cells[0].Value.ToString() == taa.TimeAndAttendanceID.ToString() &&
                        dataGridView.Rows[row].Cells[1].Value.ToString() == taa.UserID.ToString() &&
                        Convert.ToBoolean(dataGridView.Rows[row].Cells[2].Value))
                    {
                        SdlUser suser = SdlCache.GetUserFromUserID(Convert.ToInt32(dataGridView.Rows[row].Cells[1].Value.ToString()));
                        iDChanged.Add(suser.Firstname + " " + suser.Lastname);
                        // Cells hold either the day-first text written by LoadList or a DateTime
                        // written back by a picker; Convert.ToDateTime with the en-GB provider
                        // accepts both.
                        taa.DateTimeClockin = Convert.ToDateTime(dataGridView.Rows[row].Cells[4].Value, mGridDateFormat);
                        // The clock-out is copied here only for records that already had one; a
                        // still-open record that was given a clock-out is handled further down,
                        // where it is treated as a clock-out.
                        if (dataGridView.Rows[row].Cells[5].Value.ToString() != "" && (SqlDateTime)taa.DateTimeClockout != SqlDateTime.MaxValue)
                            taa.DateTimeClockout = Convert.ToDateTime(dataGridView.Rows[row].Cells[5].Value, mGridDateFormat);
                        taaUserChanged.Add(taa);
                        break;
                    }
                }

            }
            // A ticked row that matched no copy leaves the list empty, and the "No users
            // selected." message is shown.
            if (taaUserChanged.Count > 0)
            {
                string users = "";
                foreach (string s in iDChanged)
                    users = users + s + ",\n";
                // The user names are listed one per line, and No is the default button, so
                // pressing Enter cancels without saving.
                DialogResult dr = MessageBox.Show(this, "The following user(s) " + users + " clock in/out times has been changed. Continue?", "Semper", MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button2);
                if (dr == DialogResult.No)
                    return;
                foreach (TimeAndAttendance taa in taaUserChanged)
                {
                    foreach (TimeAndAttendance taaUser in mTAAUsers)
                    {
                        // Pairs the edited copy with its loaded original by time ID and user ID,
                        // then finds that record's grid row to read the clock-out cell again.
                        if (taaUser.TimeAndAttendanceID == taa.TimeAndAttendanceID && taaUser.UserID == taa.UserID)
                        {
                            for (int row = 0; row < dataGridView.Rows.Count; row++)
                            {
                                if (dataGridView.Rows[row].Cells[0].Value.ToString() == taa.TimeAndAttendanceID.ToString() &&
                                        dataGridView.Rows[row].Cells[1].Value.ToString() == taa.UserID.ToString())
                                {
                                    // When the clock-in moved, the first loaded clock-in is kept
                                    // as the original; MinValue means none is recorded yet, so an
                                    // earlier original is never overwritten. The active user is
                                    // stamped as the one who changed it.
                                    if (taa.DateTimeClockin != taaUser.DateTimeClockin)
                                    {
                                        if ((SqlDateTime)taa.OriginalClockInDate == SqlDateTime.MinValue)
                                            taa.OriginalClockInDate = taaUser.DateTimeClockin;
                                        taa.ChangedClockInUserID = SdlCache.ActiveUserID;
                                    }
                                    else if (taa.ChangedClockInUserID != taaUser.ChangedClockInUserID)
                                        taa.ChangedClockInUserID = SdlCache.ActiveUserID;

                                    // An open record (clock-out still MaxValue) that now has a
                                    // clock-out cell is treated as a clock-out by the active user,
                                    // and OriginalClockOutDate records when that happened.
                                    if (dataGridView.Rows[row].Cells[5].Value.ToString() != "" && (SqlDateTime)taa.DateTimeClockout == SqlDateTime.MaxValue)
                                    {
                                        taa.DateTimeClockout = Convert.ToDateTime(dataGridView.Rows[row].Cells[5].Value, mGridDateFormat);
                                        taa.OriginalClockOutDate = DateTime.Now;
                                        taa.ClockOutUserID = SdlCache.ActiveUserID;

                                        // Counts this user's POS tabs that are not closed; any
                                        // such tab blocks the clock-out.
                                        if (SdlDB.DBServer.CountRows("SdPOSTabs", "WHERE UserID=" + SdlDB.SQLSetIdParm(taa.UserID) + " AND Closed=" + SdlDB.SQLBoolean(false)) > 0)
                                        {
                                            MessageBox.Show(this, SdlCache.GetUserFirstLastName(taa.UserID) + " has open tables in POS.\nPlease close the tables before Clocking out.", "Semper", MessageBoxButtons.OK, MessageBoxIcon.Error);
                                            // continue moves on to the next grid row, so this
                                            // record is not saved, while the other ticked records
                                            // still are.
                                            continue;
                                        }
                                    }
                                    else if (taa.DateTimeClockout != taaUser.DateTimeClockout)
                                    {
                                        // For a record that was already closed, the same
                                        // keep-first-original rule applies, using MaxValue as the
                                        // "none yet" marker for the original clock-out.
                                        if ((SqlDateTime)taa.OriginalClockOutDate == SqlDateTime.MaxValue)
                                            taa.OriginalClockOutDate = taaUser.DateTimeClockout;
                                        taa.ChangedClockOutUserID = SdlCache.ActiveUserID;
                                    }
                                    else if (taa.ChangedClockOutUserID != taaUser.ChangedClockOutUserID)
                                        taa.ChangedClockOutUserID = SdlCache.ActiveUserID;
                                    // An activity entry is written only when the save reports
                                    // success.
                                    if (SdlDB.DBServer.SaveUserTimeAndAttendance(taa, true))
                                    {
                                        SdlDB.DBServer.AddActivity(SdlCache.GetUserFirstLastName(SdlCache.ActiveUserID) + " changed Time & Attendance Clockin/out times for " + SdlCache.GetUserFirstLastName(taa.UserID),
                                            Enums.ActivityCategory.TIMEANDATTENDANCE, SdlCache.ActiveUserID, SdlCache.ActiveUserID);
                                    }
                                    // The record's row has been handled, so the row search stops;
                                    // the next break ends the search of the originals for this
                                    // record.
                                    break;
                                }
                            }
                            break;
                        }
                    }
                }
                // The form closes after all ticked records are processed, including when some were
                // skipped for open tabs or failed to save.
                Close();
            }
            else
            {
                MessageBox.Show(this, "No users selected.", "Semper", MessageBoxButtons.OK, MessageBoxIcon.Information);
            }
        }
        /// <summary>
        /// A new user filter reloads the grid once the first load is over.
        /// </summary>
        private void usersComboBox_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (mIgnoreEvents) return;

            LoadList();
        }

        /// <summary>
        /// Wired to both CloseUp and ValueChanged, so one date pick can reload the grid more than
        /// once.
        /// </summary>
        private void startDatePicker_CloseUp(object sender, EventArgs e)
        {
            if (mIgnoreEvents) return;
            LoadList();
        }

        private void endDatePicker_CloseUp(object sender, EventArgs e)
        {
            if (mIgnoreEvents) return;
            LoadList();
        }

        /// <summary>
        /// Hides both pickers, then handles the clicked cell. For a clock column it lays the
        /// matching picker over the cell, enabled only when the row is ticked and the user has
        /// T_AND_A_MODIFY. For the checkbox column it toggles the tick and enables or disables
        /// Save.
        /// </summary>
        private void dataGridView_CellClick(object sender, DataGridViewCellEventArgs e)
        {
            if (mIgnoreEvents) return;
            dtp.Visible = false;
            dtp1.Visible = false;

            // Header clicks (RowIndex -1) and an empty grid are ignored before any cell is read.
            if (dataGridView.Rows == null || dataGridView.Rows.Count <= 0) return;
            if (e.RowIndex < 0) return;
            string CellValue = dataGridView.Rows[e.RowIndex].Cells[1].Value.ToString();

            if (dataGridView.Columns[e.ColumnIndex].Name == "clockIn" ||
                dataGridView.Columns[e.ColumnIndex].Name == "clockOut")
            {
                for (int i = 0; i < dataGridView.Rows.Count; i++)
                {
                    if (i == e.RowIndex)
                    {

                        // The picker's enabled state follows the clicked row's tick; the branches
                        // further down then show the picker, and they disable it again when
                        // T_AND_A_MODIFY is missing.
                        if (Convert.ToBoolean(dataGridView.Rows[i].Cells[2].Value) == false)
                        {
                            dtp.Enabled = false;
                            dtp1.Enabled = false;
                        }
                        else
                        {
                            dtp.Enabled = true;
                            dtp1.Enabled = true;
                        }
                    }
                }
            }
            else if (dataGridView.Columns[e.ColumnIndex].Name == "checkbox")
            {
                // totalRows gains one for a newly ticked row and loses one for each unticked row
                // visited, and Save is enabled when the total is above -rowCount. With three
                // unticked rows, ticking row 1 gives -1 + 1 = 0 > -3, so Save is enabled;
                // unticking the only ticked row visits all three as unticked, giving -3, which is
                // not above -3, so Save is disabled.
                int totalRows = 0;
                for (int i = 0; i < dataGridView.Rows.Count; i++)
                {
                    DataGridView dgv = (DataGridView)sender;
                    DataGridViewCell cell = dgv[e.ColumnIndex, e.RowIndex];
                    bool v = false;
                    if (e.RowIndex == i)
                    {
                        // The designer makes the checkbox column read-only, so the tick is toggled
                        // here in code; a null or empty value counts as unticked, and the click
                        // ticks it.
                        if (cell.Value != null && !string.IsNullOrEmpty(cell.Value.ToString()))
                            v = !Convert.ToBoolean(cell.Value);

                        if (v)
                        {
                            dgv.Rows[i].Cells[2].Value = true;
                            // Without T_AND_A_SAVE the row is ticked but never counted, and the
                            // Save button stays disabled below.
                            if (!SdlCache.ActiveUserMayExecute((int)Enums.SystemPermissions.T_AND_A_SAVE))
                                break;
                            totalRows += 1;
                            break;
                        }
                        else
                        {
                            dgv.Rows[i].Cells[2].Value = false;
                        }
                    }
                    if (Convert.ToBoolean(dgv.Rows[i].Cells[2].Value) == false)
                        totalRows -= 1;
                }
                int getTotalRows = dataGridView.Rows.Count * -1;

                if (totalRows > getTotalRows && SdlCache.ActiveUserMayExecute((int)Enums.SystemPermissions.T_AND_A_SAVE))
                    ClockOutButton.Enabled = true;
                else
                    ClockOutButton.Enabled = false;
            }

            // Without T_AND_A_MODIFY the picker is still shown over the clicked clock cell so the
            // full time is visible, but it is disabled.
            if (!SdlCache.ActiveUserMayExecute((int)Enums.SystemPermissions.T_AND_A_MODIFY))
            {
                if (dataGridView.Columns[e.ColumnIndex].Name == "clockOut")
                {
                    if (dataGridView.Rows[e.RowIndex].Cells[1].Value.ToString() == CellValue)
                    {
                        rectangle = dataGridView.GetCellDisplayRectangle(e.ColumnIndex, e.RowIndex, true);
                        dtp1.Size = new Size(rectangle.Width, rectangle.Height);
                        dtp1.Location = new Point(rectangle.X, rectangle.Y);
                        dtp1.Visible = true;
                        dtp1.Enabled = false;
                        // The handler is detached while the cell's value is loaded into the
                        // picker, so that showing a time is not taken as an edit; removal works
                        // with a new delegate because delegates compare by target and method.
                        dtp1.ValueChanged -= new System.EventHandler(this.dtp1_TextChange);
                        setPickerValue(dtp1, dataGridView.Rows[e.RowIndex].Cells[5].Value);
                        dtp1.ValueChanged += new System.EventHandler(this.dtp1_TextChange);
                    }
                }
                if (dataGridView.Columns[e.ColumnIndex].Name == "clockIn")
                {
                    if (dataGridView.Rows[e.RowIndex].Cells[1].Value.ToString() == CellValue)
                    {
                        rectangle = dataGridView.GetCellDisplayRectangle(e.ColumnIndex, e.RowIndex, true);
                        dtp.Size = new Size(rectangle.Width, rectangle.Height);
                        dtp.Location = new Point(rectangle.X, rectangle.Y);
                        dtp.Visible = true;
                        dtp.Enabled = false;
                        dtp.ValueChanged -= new System.EventHandler(this.dtp_TextChange);
                        setPickerValue(dtp, dataGridView.Rows[e.RowIndex].Cells[4].Value);
                        dtp.ValueChanged += new System.EventHandler(this.dtp_TextChange);
                    }
                }
            }
            else
            {
                // With T_AND_A_MODIFY the picker keeps the enabled state chosen above from the
                // row's tick.
                if (dataGridView.Columns[e.ColumnIndex].Name == "clockOut")
                {
                    rectangle = dataGridView.GetCellDisplayRectangle(e.ColumnIndex, e.RowIndex, true);
                    dtp1.Size = new Size(rectangle.Width, rectangle.Height);
                    dtp1.Location = new Point(rectangle.X, rectangle.Y);
                    dtp1.Visible = true;
                    dtp1.ValueChanged -= new System.EventHandler(this.dtp1_TextChange);
                    setPickerValue(dtp1, dataGridView.Rows[e.RowIndex].Cells[5].Value);
                    dtp1.ValueChanged += new System.EventHandler(this.dtp1_TextChange);
                }
                if (dataGridView.Columns[e.ColumnIndex].Name == "clockIn")
                {
                    rectangle = dataGridView.GetCellDisplayRectangle(e.ColumnIndex, e.RowIndex, true);
                    dtp.Size = new Size(rectangle.Width, rectangle.Height);
                    dtp.Location = new Point(rectangle.X, rectangle.Y);
                    dtp.Visible = true;
                    dtp.ValueChanged -= new System.EventHandler(this.dtp_TextChange);
                    setPickerValue(dtp, dataGridView.Rows[e.RowIndex].Cells[4].Value);
                    dtp.ValueChanged += new System.EventHandler(this.dtp_TextChange);
                }

            }
        }
        /// <summary>
        /// Applies a clock-out picker change to the current row. If the new clock-out is earlier
        /// than the clock-in, the clock-in is pulled back to match it. The clock-out cell then
        /// takes the picker's DateTime and the total is recomputed in the same "H, M" form as
        /// LoadList.
        /// </summary>
        void dtp1_TextChange(object sender, EventArgs e)
        {
            if (mIgnoreEvents) return;
            DateTime mClockin = Convert.ToDateTime(dataGridView.CurrentRow.Cells[4].Value, mGridDateFormat);
            DateTime mClockOut = this.dtp1.Value;
            if (mClockOut < mClockin)
            {
                // Setting dtp.Value here also raises dtp's ValueChanged, whose handler is
                // attached.
                dtp.Value = mClockOut;
                dataGridView.CurrentRow.Cells[4].Value = dtp.Value;
            }
            DateTime dtpval = this.dtp1.Value;
            string months = "";
            // The cell now holds a DateTime instead of day-first text; the later conversions
            // accept both.
            dataGridView.CurrentCell.Value = this.dtp1.Value;
            TimeSpan ts;
            if ((SqlDateTime)dtpval != SqlDateTime.MaxValue)
                ts = dtpval - Convert.ToDateTime(dataGridView.CurrentRow.Cells[4].Value, mGridDateFormat);
            else
                ts = DateTime.Now - mClockin;
            // Example: clock-in 08:15 and clock-out 17:40 on the same day give 9 H, 25 M; a span
            // of 1 day 1 h gives 25 H.
            int days = 0;
            if (ts.Days > 0)
                days = ts.Days * 24;
            int hours = 0;
            hours = ts.Hours + days;
            months = string.Format("{0} H, {1} M", hours, ts.Minutes);
            dataGridView.CurrentRow.Cells[6].Value = months;
        }
        /// <summary>
        /// Applies a clock-in picker change to the current row. When a clock-out exists and is
        /// earlier than the new clock-in, the clock-out is pushed forward to match it, and the
        /// total is recomputed. When there is no clock-out, only the clock-in cell is written and
        /// the total stays as it was.
        /// </summary>
        void dtp_TextChange(object sender, EventArgs e)
        {
            if (mIgnoreEvents) return;
            DateTime mClockin = this.dtp.Value;
            if (dataGridView.CurrentRow.Cells[5].Value != null && dataGridView.CurrentRow.Cells[5].Value.ToString() != "")
            {
                DateTime mClockOut = Convert.ToDateTime(dataGridView.CurrentRow.Cells[5].Value, mGridDateFormat);
                if (mClockin > mClockOut)
                {
                    dtp1.Value = mClockin;
                    dataGridView.CurrentRow.Cells[5].Value = dtp1.Value;
                }
                DateTime dtpval = Convert.ToDateTime(dataGridView.CurrentRow.Cells[5].Value, mGridDateFormat);
                string months = "";
                dataGridView.CurrentCell.Value = this.dtp.Value;
                TimeSpan ts;
                if ((SqlDateTime)dtpval != SqlDateTime.MaxValue)
                    ts = dtpval - dtp.Value;
                else
                    ts = DateTime.Now - mClockin;
                int days = 0;
                if (ts.Days > 0)
                    days = ts.Days * 24;
                int hours = 0;
                hours = ts.Hours + days;
                months = string.Format("{0} H, {1} M", hours, ts.Minutes);
                dataGridView.CurrentRow.Cells[6].Value = months;

            }
            else
                dataGridView.CurrentCell.Value = this.dtp.Value;
        }
        private void GenerateReportButton_Click(object sender, EventArgs e)
        {
            if (mIgnoreEvents) return;
            // The PDF option is hidden and never checked, so this runs the Excel report whenever
            // Excel is selected.
            if (!pdfRadio.Checked && ExcelRadioButton.Checked)
                DoExcelReport();
        }

        /// <summary>
        /// Builds an Excel sheet from mTAAUsers: a title in row 1, a description in row 2, bold
        /// headers in row 4, and one row per record from row 5 on, with the same totals and wage
        /// rule as the grid.
        /// </summary>
        void DoExcelReport()
        {
            Cursor oldCursor = Cursor;
            Cursor = Cursors.WaitCursor;
            mExcelView = new SulExcelApplication1("Time & Attendance");
            List<TimeAndAttendance> mTime = mTAAUsers;
            SdlUser user;
            decimal totalwage = 0;
            int oY = 1;
            int oX = 1;
            try
            {
                mExcelView.setCellValue(oY++, oX, "Time & Attendance");
                mExcelView.setCellValue(oY, oX, "this report lists all clocked in/out info for users within the selected dates.");
                oY += 2;
                mExcelView.setRowFontBold(oY);

                mExcelView.setColWidth(oX, 25);
                mExcelView.setColFontSize(oX, 8);
                mExcelView.setColAlignment(oX, HorizontalAlignment.Left);
                mExcelView.setCellValue(oY, oX, "Employee Name");
                oX++;

                mExcelView.setColWidth(oX, 25);
                mExcelView.setColFontSize(oX, 8);
                mExcelView.setColAlignment(oX, HorizontalAlignment.Left);
                mExcelView.setCellValue(oY, oX, "Clock In");
                // The date columns are given a month-first format, while the values themselves are
                // written as text with DateTime.ToString() in the current culture.
                mExcelView.setColFormat(oX, "MM/dd/yyyy HH:mm:ss");
                oX++;

                mExcelView.setColWidth(oX, 25);
                mExcelView.setColFontSize(oX, 8);
                mExcelView.setColAlignment(oX, HorizontalAlignment.Left);
                mExcelView.setCellValue(oY, oX, "Clock Out");
                mExcelView.setColFormat(oX, "MM/dd/yyyy HH:mm:ss");
                oX++;

                mExcelView.setColWidth(oX, 25);
                mExcelView.setColFontSize(oX, 8);
                mExcelView.setColAlignment(oX, HorizontalAlignment.Center);
                mExcelView.setCellValue(oY, oX, "Total Time");
                oX++;

                mExcelView.setColWidth(oX, 25);
                mExcelView.setColFontSize(oX, 8);
                mExcelView.setColAlignment(oX, HorizontalAlignment.Left);
                mExcelView.setCellValue(oY, oX, "Clock Out User");
                oX++;

                mExcelView.setColWidth(oX, 25);
                mExcelView.setColFontSize(oX, 8);
                mExcelView.setColAlignment(oX, HorizontalAlignment.Left);
                mExcelView.setCellValue(oY, oX, "Original Clock In");
                mExcelView.setColFormat(oX, "MM/dd/yyyy HH:mm:ss");
                oX++;

                mExcelView.setColWidth(oX, 25);
                mExcelView.setColFontSize(oX, 8);
                mExcelView.setColAlignment(oX, HorizontalAlignment.Left);
                mExcelView.setCellValue(oY, oX, "Original Clock Out");
                mExcelView.setColFormat(oX, "MM/dd/yyyy HH:mm:ss");
                oX++;

                mExcelView.setColWidth(oX, 25);
                mExcelView.setColFontSize(oX, 8);
                mExcelView.setColAlignment(oX, HorizontalAlignment.Left);
                mExcelView.setCellValue(oY, oX, "Changed Clock In User");
                oX++;

                mExcelView.setColWidth(oX, 25);
                mExcelView.setColFontSize(oX, 8);
                mExcelView.setColAlignment(oX, HorizontalAlignment.Left);
                mExcelView.setCellValue(oY, oX, "Changed Clock Out User");
                oX++;

                mExcelView.setColWidth(oX, 20);
                mExcelView.setColFontSize(oX, 8);
                mExcelView.setColAlignment(oX, HorizontalAlignment.Right);
                mExcelView.setCellValue(oY, oX, "Rate Per Hour");
                oX++;

                mExcelView.setColWidth(oX, 20);
                mExcelView.setColFontSize(oX, 8);
                mExcelView.setColAlignment(oX, HorizontalAlignment.Right);
                mExcelView.setCellValue(oY, oX, "Total Wage");

                // With no records, the headers are built but Excel is never shown.
                if (mTime != null && mTime.Count > 0)
                {

                    foreach (TimeAndAttendance ta in mTime)
                    {
                        oX = 1;
                        totalwage = 0;
                        oY++;

                        mExcelView.setCellValue(oY, oX++, SdlCache.GetUserFirstLastName(ta.UserID));
                        mExcelView.setCellValue(oY, oX++, ta.DateTimeClockin.ToString());
                        mExcelView.setCellValue(oY, oX++, ((SqlDateTime)ta.DateTimeClockout == SqlDateTime.MaxValue ? string.Empty : ta.DateTimeClockout.ToString()));


                        string totalTime = "";
                        DateTime ClockedIn = ta.DateTimeClockin;
                        DateTime ClockedOut;
                        if ((SqlDateTime)ta.DateTimeClockout == SqlDateTime.MaxValue)
                            ClockedOut = DateTime.Now;
                        else
                            ClockedOut = ta.DateTimeClockout;
                        // An open record is measured to now; the text is empty when hours and
                        // minutes are both zero.
                        TimeSpan ts = ClockedOut - ClockedIn;
                        if (ts.Hours == 0 && ts.Minutes == 0)
                            totalTime = "";
                        else
                            totalTime = string.Format("{0} hours, {1} minutes", ts.Hours, ts.Minutes);
                        mExcelView.setCellValue(oY, oX++, totalTime);
                        // The wage uses hours with whole days folded in: 1 day 3 h 0 min at 10.00
                        // gives 27 × 60 / 60 × 10 = 270.00.
                        int days = 0;
                        if (ts.Days > 0)
                            days = ts.Days * 24;
                        int hours = 0;
                        hours = ts.Hours + days;
                        user = SdlDB.DBServer.LoadUser(ta.UserID);
                        if (user.PerHourRate > 0)
                        {
                            if (user.PerHourRate.ToString() != "" && (SqlDateTime)ta.DateTimeClockout != SqlDateTime.MaxValue)
                                totalwage = (Convert.ToDecimal(hours * 60 + ts.Minutes) / 60) * user.PerHourRate;
                        }

                        mExcelView.setCellValue(oY, oX++, SdlCache.GetUserFirstLastName(ta.ClockOutUserID));
                        mExcelView.setCellValue(oY, oX++, ((SqlDateTime)ta.OriginalClockInDate == SqlDateTime.MinValue ? string.Empty : ta.OriginalClockInDate.ToString()));

                        mExcelView.setCellValue(oY, oX++, ((SqlDateTime)ta.OriginalClockOutDate == SqlDateTime.MaxValue ? string.Empty : ta.OriginalClockOutDate.ToString()));
                        mExcelView.setCellValue(oY, oX++, SdlCache.GetUserFirstLastName(ta.ChangedClockInUserID));
                        mExcelView.setCellValue(oY, oX++, SdlCache.GetUserFirstLastName(ta.ChangedClockOutUserID));
                        mExcelView.setColAlignment(oX, HorizontalAlignment.Right);
                        // Rate and wage are prefixed with the venue's currency symbol, unlike the
                        // grid, which shows bare numbers.
                        mExcelView.setCellValue(oY, oX++, user.PerHourRate.ToString() != "" ? SdlCache.ActiveVenueCurrencySymbol + user.PerHourRate.ToString("0.00") : string.Empty);
                        mExcelView.setColAlignment(oX, HorizontalAlignment.Right);
                        mExcelView.setCellValue(oY, oX++, totalwage != 0 ? SdlCache.ActiveVenueCurrencySymbol + totalwage.ToString("0.00") : "");
                    }
                    mExcelView.showExcel();
                }
                Cursor = oldCursor;

            }
            catch (Exception ex)
            {
                // The exception is wrapped with the same message and rethrown, so the caller sees
                // both.
                throw new Exception(ex.Message, ex);
            }
        }

        /// <summary>
        /// Keeps the pickers' size and place in step with the clock-in (4) and clock-out (5) cells
        /// after a resize. Each pass overwrites the last, so the rectangles of the final row are
        /// the ones that remain.
        /// </summary>
        private void dataGridView_ColumnWidthChanged(object sender, DataGridViewColumnEventArgs e)
        {
            for (int row = 0; row < dataGridView.Rows.Count; row++)
            {
                rectangle = dataGridView.GetCellDisplayRectangle(4, row, true);
                dtp.Size = new Size(rectangle.Width, rectangle.Height);
                dtp.Location = new Point(rectangle.X, rectangle.Y);

                rectangle = dataGridView.GetCellDisplayRectangle(5, row, true);
                dtp1.Size = new Size(rectangle.Width, rectangle.Height);
                dtp1.Location = new Point(rectangle.X, rectangle.Y);
            }
        }

        private void closeButton_Click(object sender, EventArgs e)
        {
            Close();
        }
        #endregion --End of Control Events>>

        private void SulTimeAndAttendance_Load(object sender, EventArgs e)
        {
            // The access check runs on Load with this form as owner; if it fails, the form closes,
            // though the constructor has already loaded the data.
            if (!SdlCache.ActiveUserMayExecute((int)Enums.SystemPermissions.T_AND_A_ACCESS, this))
                Close();
        }

        /// <summary>
        /// Same repositioning as after a column resize, so a visible picker follows the grid as it
        /// scrolls; GetCellDisplayRectangle returns an empty rectangle for cells out of view.
        /// </summary>
        private void dataGridView_Scroll(object sender, ScrollEventArgs e)
        {
            for (int row = 0; row < dataGridView.Rows.Count; row++)
            {
                rectangle = dataGridView.GetCellDisplayRectangle(4, row, true);
                dtp.Size = new Size(rectangle.Width, rectangle.Height);
                dtp.Location = new Point(rectangle.X, rectangle.Y);

                rectangle = dataGridView.GetCellDisplayRectangle(5, row, true);
                dtp1.Size = new Size(rectangle.Width, rectangle.Height);
                dtp1.Location = new Point(rectangle.X, rectangle.Y);
            }
        }
    }
}
