namespace SulUtils
{
    partial class SulTimeAndAttendance
    {
        private System.ComponentModel.IContainer components = null;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        private void InitializeComponent()
        {
            this.label1 = new System.Windows.Forms.Label();
            this.startDatePicker = new System.Windows.Forms.DateTimePicker();
            this.label2 = new System.Windows.Forms.Label();
            this.label3 = new System.Windows.Forms.Label();
            this.endDatePicker = new System.Windows.Forms.DateTimePicker();
            this.label4 = new System.Windows.Forms.Label();
            this.usersComboBox = new System.Windows.Forms.ComboBox();
            this.GenerateReportButton = new System.Windows.Forms.Button();
            this.pdfRadio = new System.Windows.Forms.RadioButton();
            this.ExcelRadioButton = new System.Windows.Forms.RadioButton();
            this.ClockOutButton = new System.Windows.Forms.Button();
            this.closeButton = new System.Windows.Forms.Button();
            this.dataGridView = new System.Windows.Forms.DataGridView();
            this.TimeID = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.userID = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.checkbox = new System.Windows.Forms.DataGridViewCheckBoxColumn();
            this.employeeName = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.clockIn = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.clockOut = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.totalTime = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.clockOutUser = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.originalClockIn = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.originalClockOut = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.changedClockInUser = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.changedClockOutUser = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.rateperhour = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.totalrate = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.label5 = new System.Windows.Forms.Label();
            ((System.ComponentModel.ISupportInitialize)(this.dataGridView)).BeginInit();
            this.SuspendLayout();
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(12, 9);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(0, 13);
            this.label1.TabIndex = 1;
            this.label1.UseMnemonic = false;
            // 
            // startDatePicker
            // 
            this.startDatePicker.Location = new System.Drawing.Point(71, 490);
            this.startDatePicker.Name = "startDatePicker";
            this.startDatePicker.Size = new System.Drawing.Size(169, 20);
            this.startDatePicker.TabIndex = 2;
            this.startDatePicker.CloseUp += new System.EventHandler(this.startDatePicker_CloseUp);
            this.startDatePicker.ValueChanged += new System.EventHandler(this.startDatePicker_CloseUp);
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Location = new System.Drawing.Point(7, 494);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(61, 13);
            this.label2.TabIndex = 3;
            this.label2.Text = "Start Date :";
            // 
            // label3
            // 
            this.label3.AutoSize = true;
            this.label3.Location = new System.Drawing.Point(10, 519);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(58, 13);
            this.label3.TabIndex = 4;
            this.label3.Text = "End Date :";
            // 
            // endDatePicker
            // 
            this.endDatePicker.Location = new System.Drawing.Point(71, 516);
            this.endDatePicker.Name = "endDatePicker";
            this.endDatePicker.Size = new System.Drawing.Size(169, 20);
            this.endDatePicker.TabIndex = 5;
            this.endDatePicker.CloseUp += new System.EventHandler(this.endDatePicker_CloseUp);
            this.endDatePicker.ValueChanged += new System.EventHandler(this.endDatePicker_CloseUp);
            // 
            // label4
            // 
            this.label4.AutoSize = true;
            this.label4.Location = new System.Drawing.Point(244, 494);
            this.label4.Name = "label4";
            this.label4.Size = new System.Drawing.Size(61, 13);
            this.label4.TabIndex = 6;
            this.label4.Text = "Username :";
            // 
            // usersComboBox
            // 
            this.usersComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.usersComboBox.FormattingEnabled = true;
            this.usersComboBox.Location = new System.Drawing.Point(311, 490);
            this.usersComboBox.Name = "usersComboBox";
            this.usersComboBox.Size = new System.Drawing.Size(159, 21);
            this.usersComboBox.TabIndex = 7;
            this.usersComboBox.SelectedIndexChanged += new System.EventHandler(this.usersComboBox_SelectedIndexChanged);
            // 
            // GenerateReportButton
            // 
            this.GenerateReportButton.Location = new System.Drawing.Point(247, 515);
            this.GenerateReportButton.Name = "GenerateReportButton";
            this.GenerateReportButton.Size = new System.Drawing.Size(114, 21);
            this.GenerateReportButton.TabIndex = 8;
            this.GenerateReportButton.Text = "Generate Report";
            this.GenerateReportButton.UseVisualStyleBackColor = true;
            this.GenerateReportButton.Click += new System.EventHandler(this.GenerateReportButton_Click);
            // 
            // pdfRadio
            // 
            this.pdfRadio.AutoSize = true;
            this.pdfRadio.Location = new System.Drawing.Point(247, 517);
            this.pdfRadio.Name = "pdfRadio";
            this.pdfRadio.Size = new System.Drawing.Size(46, 17);
            this.pdfRadio.TabIndex = 9;
            this.pdfRadio.TabStop = true;
            this.pdfRadio.Text = "PDF";
            this.pdfRadio.UseVisualStyleBackColor = true;
            // 
            // ExcelRadioButton
            // 
            this.ExcelRadioButton.AutoSize = true;
            this.ExcelRadioButton.Location = new System.Drawing.Point(299, 517);
            this.ExcelRadioButton.Name = "ExcelRadioButton";
            this.ExcelRadioButton.Size = new System.Drawing.Size(51, 17);
            this.ExcelRadioButton.TabIndex = 10;
            this.ExcelRadioButton.TabStop = true;
            this.ExcelRadioButton.Text = "Excel";
            this.ExcelRadioButton.UseVisualStyleBackColor = true;
            // 
            // ClockOutButton
            // 
            this.ClockOutButton.Location = new System.Drawing.Point(1213, 509);
            this.ClockOutButton.Name = "ClockOutButton";
            this.ClockOutButton.Size = new System.Drawing.Size(73, 27);
            this.ClockOutButton.TabIndex = 11;
            this.ClockOutButton.Text = "Save";
            this.ClockOutButton.UseVisualStyleBackColor = true;
            this.ClockOutButton.Click += new System.EventHandler(this.ClockOutButton_Click);
            // 
            // closeButton
            // 
            this.closeButton.Location = new System.Drawing.Point(1292, 509);
            this.closeButton.Name = "closeButton";
            this.closeButton.Size = new System.Drawing.Size(68, 27);
            this.closeButton.TabIndex = 12;
            this.closeButton.Text = "Close";
            this.closeButton.UseVisualStyleBackColor = true;
            this.closeButton.Click += new System.EventHandler(this.closeButton_Click);
            // 
            // dataGridView
            // 
            this.dataGridView.AllowUserToAddRows = false;
            this.dataGridView.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.dataGridView.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
            this.TimeID,
            this.userID,
            this.checkbox,
            this.employeeName,
            this.clockIn,
            this.clockOut,
            this.totalTime,
            this.clockOutUser,
            this.originalClockIn,
            this.originalClockOut,
            this.changedClockInUser,
            this.changedClockOutUser,
            this.rateperhour,
            this.totalrate});
            this.dataGridView.Location = new System.Drawing.Point(12, 32);
            this.dataGridView.Name = "dataGridView";
            this.dataGridView.RowHeadersVisible = false;
            this.dataGridView.RowHeadersWidthSizeMode = System.Windows.Forms.DataGridViewRowHeadersWidthSizeMode.DisableResizing;
            this.dataGridView.Size = new System.Drawing.Size(1348, 450);
            this.dataGridView.TabIndex = 13;
            this.dataGridView.CellClick += new System.Windows.Forms.DataGridViewCellEventHandler(this.dataGridView_CellClick);
            this.dataGridView.ColumnWidthChanged += new System.Windows.Forms.DataGridViewColumnEventHandler(this.dataGridView_ColumnWidthChanged);
            this.dataGridView.Scroll += new System.Windows.Forms.ScrollEventHandler(this.dataGridView_Scroll);
            // 
            // TimeID
            // 
            this.TimeID.HeaderText = "Time ID";
            this.TimeID.Name = "TimeID";
            this.TimeID.ReadOnly = true;
            this.TimeID.Visible = false;
            // 
            // userID
            // 
            this.userID.HeaderText = "User ID";
            this.userID.Name = "userID";
            this.userID.ReadOnly = true;
            this.userID.Visible = false;
            // 
            // checkbox
            // 
            this.checkbox.FillWeight = 50F;
            this.checkbox.HeaderText = "";
            this.checkbox.Name = "checkbox";
            this.checkbox.ReadOnly = true;
            this.checkbox.Width = 40;
            // 
            // employeeName
            // 
            this.employeeName.HeaderText = "Employee Name";
            this.employeeName.Name = "employeeName";
            this.employeeName.ReadOnly = true;
            this.employeeName.Width = 130;
            // 
            // clockIn
            // 
            this.clockIn.HeaderText = "Clock In";
            this.clockIn.Name = "clockIn";
            this.clockIn.ReadOnly = true;
            this.clockIn.Resizable = System.Windows.Forms.DataGridViewTriState.True;
            this.clockIn.Width = 120;
            // 
            // clockOut
            // 
            this.clockOut.HeaderText = "Clock Out";
            this.clockOut.Name = "clockOut";
            this.clockOut.ReadOnly = true;
            this.clockOut.Resizable = System.Windows.Forms.DataGridViewTriState.True;
            this.clockOut.Width = 120;
            // 
            // totalTime
            // 
            this.totalTime.HeaderText = "Total Time";
            this.totalTime.Name = "totalTime";
            this.totalTime.ReadOnly = true;
            this.totalTime.Width = 80;
            // 
            // clockOutUser
            // 
            this.clockOutUser.HeaderText = "Clock Out User";
            this.clockOutUser.Name = "clockOutUser";
            this.clockOutUser.ReadOnly = true;
            this.clockOutUser.Width = 120;
            // 
            // originalClockIn
            // 
            this.originalClockIn.HeaderText = "Original Clock In";
            this.originalClockIn.Name = "originalClockIn";
            this.originalClockIn.ReadOnly = true;
            this.originalClockIn.Width = 120;
            // 
            // originalClockOut
            // 
            this.originalClockOut.HeaderText = "Original Clock Out";
            this.originalClockOut.Name = "originalClockOut";
            this.originalClockOut.ReadOnly = true;
            this.originalClockOut.Width = 120;
            // 
            // changedClockInUser
            // 
            this.changedClockInUser.HeaderText = "Changed Clock In User";
            this.changedClockInUser.Name = "changedClockInUser";
            this.changedClockInUser.ReadOnly = true;
            this.changedClockInUser.Width = 145;
            // 
            // changedClockOutUser
            // 
            this.changedClockOutUser.HeaderText = "Changed Clock Out User";
            this.changedClockOutUser.Name = "changedClockOutUser";
            this.changedClockOutUser.ReadOnly = true;
            this.changedClockOutUser.Width = 150;
            // 
            // rateperhour
            // 
            this.rateperhour.HeaderText = "Rate Per Hour";
            this.rateperhour.Name = "rateperhour";
            this.rateperhour.Width = 98;
            // 
            // totalrate
            // 
            this.totalrate.HeaderText = "Total Wage";
            this.totalrate.Name = "totalrate";
            // 
            // label5
            // 
            this.label5.AutoSize = true;
            this.label5.Location = new System.Drawing.Point(12, 9);
            this.label5.Name = "label5";
            this.label5.Size = new System.Drawing.Size(207, 13);
            this.label5.TabIndex = 14;
            this.label5.Text = "Select users to change Clock In/Out times";
            // 
            // SulTimeAndAttendance
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(1372, 541);
            this.Controls.Add(this.label5);
            this.Controls.Add(this.dataGridView);
            this.Controls.Add(this.closeButton);
            this.Controls.Add(this.ClockOutButton);
            this.Controls.Add(this.ExcelRadioButton);
            this.Controls.Add(this.pdfRadio);
            this.Controls.Add(this.GenerateReportButton);
            this.Controls.Add(this.usersComboBox);
            this.Controls.Add(this.label4);
            this.Controls.Add(this.endDatePicker);
            this.Controls.Add(this.label3);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.startDatePicker);
            this.Controls.Add(this.label1);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MaximumSize = new System.Drawing.Size(1378, 570);
            this.MinimizeBox = false;
            this.MinimumSize = new System.Drawing.Size(1378, 570);
            this.Name = "SulTimeAndAttendance";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "Time And Attendance";
            this.Load += new System.EventHandler(this.SulTimeAndAttendance_Load);
            ((System.ComponentModel.ISupportInitialize)(this.dataGridView)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.DateTimePicker startDatePicker;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.DateTimePicker endDatePicker;
        private System.Windows.Forms.Label label4;
        private System.Windows.Forms.ComboBox usersComboBox;
        private System.Windows.Forms.Button GenerateReportButton;
        private System.Windows.Forms.RadioButton pdfRadio;
        private System.Windows.Forms.RadioButton ExcelRadioButton;
        private System.Windows.Forms.Button ClockOutButton;
        private System.Windows.Forms.Button closeButton;
        private System.Windows.Forms.DataGridView dataGridView;
        private System.Windows.Forms.Label label5;
        private System.Windows.Forms.DataGridViewTextBoxColumn TimeID;
        private System.Windows.Forms.DataGridViewTextBoxColumn userID;
        private System.Windows.Forms.DataGridViewCheckBoxColumn checkbox;
        private System.Windows.Forms.DataGridViewTextBoxColumn employeeName;
        private System.Windows.Forms.DataGridViewTextBoxColumn clockIn;
        private System.Windows.Forms.DataGridViewTextBoxColumn clockOut;
        private System.Windows.Forms.DataGridViewTextBoxColumn totalTime;
        private System.Windows.Forms.DataGridViewTextBoxColumn clockOutUser;
        private System.Windows.Forms.DataGridViewTextBoxColumn originalClockIn;
        private System.Windows.Forms.DataGridViewTextBoxColumn originalClockOut;
        private System.Windows.Forms.DataGridViewTextBoxColumn changedClockInUser;
        private System.Windows.Forms.DataGridViewTextBoxColumn changedClockOutUser;
        private System.Windows.Forms.DataGridViewTextBoxColumn rateperhour;
        private System.Windows.Forms.DataGridViewTextBoxColumn totalrate;
    }
}
