/*
 * Runs the staff time clock screen. Loading first makes sure every active staff member has an
 * attendance row for the working date in that month's database file. It then builds the two
 * half-month calendar grids, fills the staff list sorted by clock status and shift, and reads the
 * selected person's month into the calendars. Clock-in and clock-out write the current time into
 * the calendar row for CurrentDate, and UpdateData saves that row and its total. CurrentDate,
 * StaffID and StaffName are shared by every step, along with the shift and helper maps that
 * SetStaffList rebuilds. The calendars must exist before ReadData or UpdateData runs, because both
 * find their rows in the grids.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Data.SQLite;
using System.Drawing;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using ObtaFen.Net.Classes;
using ObtaFen.Net.Controls;

namespace ObtaFen.Net.Forms
{
    /// <summary>タイムカード用フォーム</summary>
    public class FormTimeCard : Form
    {
        /// <summary>
        /// Maps staff ID to that person's shift on the working date and is rebuilt on every
        /// SetStaffList call. It holds only entries whose start, end or shift text is non-blank.
        /// Sorting, row text, cell painting and the banner all read it, so it must be loaded before
        /// any of them runs.
        /// </summary>
        private readonly Dictionary<int, ShiftTimeEntry> _todayShiftMap = new Dictionary<int, ShiftTimeEntry>();
        /// <summary>応援スタッフの所属店舗（M_STAFF.HOME_SHOP_NAME）。</summary>
        private readonly Dictionary<int, string> _helperStaffMap = new Dictionary<int, string>();
        /// <summary>
        /// Stays null until EnsureSelectedShiftBanner creates it. That method also creates the two
        /// extra buttons below.
        /// </summary>
        private Label _labelSelectedShiftBanner;
        /// <summary>
        /// Stays hidden unless the business date differs from the system date;
        /// UpdateDateModeToggleButton decides this.
        /// </summary>
        private ButtonEx _btnToggleDateMode;
        /// <summary>
        /// Opens the mobile link dialog, then reloads attendance when the dialog closes.
        /// </summary>
        private ButtonEx _btnMobileQr;
        /// <summary>
        /// False means stamps go to the system date and true means they go to the business date.
        /// Only the toggle button's click flips it; the flag also chooses the date word shown in
        /// the banner.
        /// </summary>
        private bool _useBusinessDateMode;

        #region  Dispose
        private IContainer components;
        /// <summary>
        /// Releases the designer container only when it has been assigned, then lets the base form
        /// dispose its controls.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }

            base.Dispose(disposing);
        }
        #endregion

        #region  InitializeComponent
        /// <summary>
        /// Lays out three grids: the staff list on the left and two calendar halves. The calendar
        /// columns end in 1 or 2 so the halves can be told apart, yet both bind the same query
        /// columns. STAFF_ID and ORIGINAL_NAME in the staff list are hidden but bound, and they are
        /// the cells the click and paint handlers read. Initialize later replaces these header and
        /// cell styles and the staff row height.
        /// </summary>
        private void InitializeComponent()
        {
            var dataGridViewCellStyle1 = new DataGridViewCellStyle();
            var dataGridViewCellStyle3 = new DataGridViewCellStyle();
            var dataGridViewCellStyle4 = new DataGridViewCellStyle();
            var dataGridViewCellStyle5 = new DataGridViewCellStyle();
            var dataGridViewCellStyle6 = new DataGridViewCellStyle();
            var dataGridViewCellStyle7 = new DataGridViewCellStyle();
            var dataGridViewCellStyle8 = new DataGridViewCellStyle();
            var dataGridViewCellStyle9 = new DataGridViewCellStyle();
            var dataGridViewCellStyle10 = new DataGridViewCellStyle();
            var dataGridViewCellStyle11 = new DataGridViewCellStyle();
            var dataGridViewCellStyle12 = new DataGridViewCellStyle();
            var dataGridViewCellStyle13 = new DataGridViewCellStyle();
            var dataGridViewCellStyle14 = new DataGridViewCellStyle();
            var dataGridViewCellStyle15 = new DataGridViewCellStyle();
            var dataGridViewCellStyle16 = new DataGridViewCellStyle();
            var dataGridViewCellStyle17 = new DataGridViewCellStyle();
            var dataGridViewCellStyle18 = new DataGridViewCellStyle();
            var dataGridViewCellStyle19 = new DataGridViewCellStyle();
            var dataGridViewCellStyle20 = new DataGridViewCellStyle();
            var dataGridViewCellStyle21 = new DataGridViewCellStyle();
            var dataGridViewCellStyle22 = new DataGridViewCellStyle();
            var resources = new ComponentResourceManager(typeof(FormTimeCard));
            DataGridView1 = new DataGridViewEx();
            STAFF_NAME = new DataGridViewTextBoxColumn();
            STAFF_ID = new DataGridViewTextBoxColumn();
            ORIGINAL_NAME = new DataGridViewTextBoxColumn();
            ENTER_TIME = new DataGridViewTextBoxColumn();
            EXIT_TIME = new DataGridViewTextBoxColumn();
            STATUS = new DataGridViewTextBoxColumn();
            DataGridView2 = new DataGridViewEx();
            CALENDAR_DATE1 = new DataGridViewTextBoxColumn();
            WEEKDAY1 = new DataGridViewTextBoxColumn();
            ENTER_TIME1 = new DataGridViewTextBoxColumn();
            EXIT_TIME1 = new DataGridViewTextBoxColumn();
            TOTAL1 = new DataGridViewTextBoxColumn();
            WEEKDAY_ID1 = new DataGridViewTextBoxColumn();
            ENTER_DATETIME1 = new DataGridViewTextBoxColumn();
            EXIT_DATETIME1 = new DataGridViewTextBoxColumn();
            DataGridView3 = new DataGridViewEx();
            CALENDAR_DATE2 = new DataGridViewTextBoxColumn();
            WEEKDAY2 = new DataGridViewTextBoxColumn();
            ENTER_TIME2 = new DataGridViewTextBoxColumn();
            EXIT_TIME2 = new DataGridViewTextBoxColumn();
            TOTAL2 = new DataGridViewTextBoxColumn();
            WEEKDAY_ID2 = new DataGridViewTextBoxColumn();
            ENTER_DATETIME2 = new DataGridViewTextBoxColumn();
            EXIT_DATETIME2 = new DataGridViewTextBoxColumn();
            ButtonExcel = new ButtonEx();
            ButtonCancel = new ButtonEx();
            ButtonExit = new ButtonEx();
            ButtonEnter = new ButtonEx();
            TitleBar1 = new Classes.Controls.TitleBar();
            ((ISupportInitialize)DataGridView1).BeginInit();
            ((ISupportInitialize)DataGridView2).BeginInit();
            ((ISupportInitialize)DataGridView3).BeginInit();
            SuspendLayout();
            // 
            // DataGridView1
            // 
            DataGridView1.AllowUserToAddRows = false;
            DataGridView1.AllowUserToDeleteRows = false;
            DataGridView1.AllowUserToResizeColumns = false;
            DataGridView1.AllowUserToResizeRows = false;
            dataGridViewCellStyle1.BackColor = Color.Lavender;
            DataGridView1.AlternatingRowsDefaultCellStyle = dataGridViewCellStyle1;
            DataGridView1.BackgroundColor = Color.FromArgb(147, 131, 120);
            DataGridView1.BorderStyle = BorderStyle.None;
            dataGridViewCellStyle3.Alignment = DataGridViewContentAlignment.MiddleCenter;
            dataGridViewCellStyle3.BackColor = Color.FromArgb(75, 75, 75);
            dataGridViewCellStyle3.Font = new Font("メイリオ", 12F, FontStyle.Regular, GraphicsUnit.Point, 128);
            dataGridViewCellStyle3.ForeColor = Color.WhiteSmoke;
            dataGridViewCellStyle3.SelectionBackColor = Color.FromArgb(75, 75, 75);
            dataGridViewCellStyle3.SelectionForeColor = Color.WhiteSmoke;
            dataGridViewCellStyle3.WrapMode = DataGridViewTriState.True;
            DataGridView1.ColumnHeadersDefaultCellStyle = dataGridViewCellStyle3;
            DataGridView1.ColumnHeadersHeight = 48;
            DataGridView1.Columns.AddRange(new DataGridViewColumn[] { STAFF_NAME, STAFF_ID, ORIGINAL_NAME, ENTER_TIME, EXIT_TIME, STATUS });
            dataGridViewCellStyle4.Alignment = DataGridViewContentAlignment.MiddleLeft;
            dataGridViewCellStyle4.BackColor = SystemColors.Window;
            dataGridViewCellStyle4.Font = new Font("メイリオ", 12F, FontStyle.Regular, GraphicsUnit.Point, 128);
            dataGridViewCellStyle4.ForeColor = Color.Black;
            dataGridViewCellStyle4.SelectionBackColor = Color.Transparent;
            dataGridViewCellStyle4.SelectionForeColor = SystemColors.ControlText;
            dataGridViewCellStyle4.WrapMode = DataGridViewTriState.False;
            DataGridView1.DefaultCellStyle = dataGridViewCellStyle4;
            DataGridView1.EnableHeadersVisualStyles = false;
            DataGridView1.Location = new Point(18, 72);
            DataGridView1.MultiSelect = false;
            DataGridView1.Name = "DataGridView1";
            DataGridView1.RowHeadersVisible = false;
            dataGridViewCellStyle5.BackColor = Color.WhiteSmoke;
            dataGridViewCellStyle5.ForeColor = Color.Black;
            dataGridViewCellStyle5.SelectionBackColor = Color.Beige;
            DataGridView1.RowsDefaultCellStyle = dataGridViewCellStyle5;
            DataGridView1.RowTemplate.Height = 96;
            DataGridView1.RowTemplate.ReadOnly = true;
            DataGridView1.SelectionMode = DataGridViewSelectionMode.FullRowSelect;
            DataGridView1.Size = new Size(312, 1182);
            DataGridView1.TabIndex = 77;
            DataGridView1.CellMouseClick += DataGridView1_CellMouseClick;
            // 
            // STAFF_NAME
            // 
            STAFF_NAME.DataPropertyName = "STAFF_NAME";
            dataGridViewCellStyle6.Alignment = DataGridViewContentAlignment.MiddleCenter;
            dataGridViewCellStyle6.WrapMode = DataGridViewTriState.True;
            STAFF_NAME.DefaultCellStyle = dataGridViewCellStyle6;
            STAFF_NAME.HeaderText = "スタッフ";
            STAFF_NAME.Name = "STAFF_NAME";
            STAFF_NAME.ReadOnly = true;
            STAFF_NAME.Resizable = DataGridViewTriState.False;
            STAFF_NAME.SortMode = DataGridViewColumnSortMode.NotSortable;
            STAFF_NAME.Width = 290;
            // 
            // STAFF_ID
            // 
            STAFF_ID.DataPropertyName = "STAFF_ID";
            STAFF_ID.HeaderText = "STAFF_ID";
            STAFF_ID.Name = "STAFF_ID";
            STAFF_ID.Visible = false;
            // 
            // ORIGINAL_NAME
            // 
            ORIGINAL_NAME.DataPropertyName = "ORIGINAL_NAME";
            ORIGINAL_NAME.HeaderText = "ORIGINAL_NAME";
            ORIGINAL_NAME.Name = "ORIGINAL_NAME";
            ORIGINAL_NAME.Visible = false;
            // 
            // ENTER_TIME
            // 
            ENTER_TIME.HeaderText = "ENTER_TIME";
            ENTER_TIME.Name = "ENTER_TIME";
            ENTER_TIME.Visible = false;
            // 
            // EXIT_TIME
            // 
            EXIT_TIME.HeaderText = "EXIT_TIME";
            EXIT_TIME.Name = "EXIT_TIME";
            EXIT_TIME.Visible = false;
            // 
            // STATUS
            // 
            STATUS.HeaderText = "STATUS";
            STATUS.Name = "STATUS";
            STATUS.Visible = false;
            // 
            // DataGridView2
            // 
            DataGridView2.AllowUserToAddRows = false;
            DataGridView2.AllowUserToDeleteRows = false;
            DataGridView2.AllowUserToResizeColumns = false;
            DataGridView2.AllowUserToResizeRows = false;
            DataGridView2.BackgroundColor = Color.FromArgb(147, 131, 120);
            DataGridView2.BorderStyle = BorderStyle.None;
            DataGridView2.CellBorderStyle = DataGridViewCellBorderStyle.Sunken;
            dataGridViewCellStyle7.Alignment = DataGridViewContentAlignment.MiddleCenter;
            dataGridViewCellStyle7.BackColor = Color.FromArgb(75, 75, 75);
            dataGridViewCellStyle7.Font = new Font("メイリオ", 12F, FontStyle.Regular, GraphicsUnit.Point, 128);
            dataGridViewCellStyle7.ForeColor = Color.WhiteSmoke;
            dataGridViewCellStyle7.SelectionBackColor = Color.FromArgb(75, 75, 75);
            dataGridViewCellStyle7.SelectionForeColor = Color.WhiteSmoke;
            dataGridViewCellStyle7.WrapMode = DataGridViewTriState.True;
            DataGridView2.ColumnHeadersDefaultCellStyle = dataGridViewCellStyle7;
            DataGridView2.ColumnHeadersHeight = 48;
            DataGridView2.Columns.AddRange(new DataGridViewColumn[] { CALENDAR_DATE1, WEEKDAY1, ENTER_TIME1, EXIT_TIME1, TOTAL1, WEEKDAY_ID1, ENTER_DATETIME1, EXIT_DATETIME1 });
            dataGridViewCellStyle8.Alignment = DataGridViewContentAlignment.MiddleLeft;
            dataGridViewCellStyle8.BackColor = SystemColors.Window;
            dataGridViewCellStyle8.Font = new Font("メイリオ", 12F, FontStyle.Regular, GraphicsUnit.Point, 128);
            dataGridViewCellStyle8.ForeColor = Color.Black;
            dataGridViewCellStyle8.SelectionBackColor = Color.Transparent;
            dataGridViewCellStyle8.SelectionForeColor = SystemColors.ControlText;
            dataGridViewCellStyle8.WrapMode = DataGridViewTriState.False;
            DataGridView2.DefaultCellStyle = dataGridViewCellStyle8;
            DataGridView2.EnableHeadersVisualStyles = false;
            DataGridView2.Location = new Point(348, 180);
            DataGridView2.MultiSelect = false;
            DataGridView2.Name = "DataGridView2";
            DataGridView2.RowHeadersVisible = false;
            dataGridViewCellStyle9.BackColor = Color.WhiteSmoke;
            dataGridViewCellStyle9.ForeColor = Color.Black;
            dataGridViewCellStyle9.SelectionBackColor = Color.FromArgb(192, 192, 255);
            DataGridView2.RowsDefaultCellStyle = dataGridViewCellStyle9;
            DataGridView2.RowTemplate.Height = 64;
            DataGridView2.SelectionMode = DataGridViewSelectionMode.FullRowSelect;
            DataGridView2.Size = new Size(774, 1074);
            DataGridView2.TabIndex = 80;
            DataGridView2.CellContentClick += DataGridView2_CellContentClick;
            DataGridView2.SelectionChanged += DataGridView_SelectionChanged;
            // 
            // CALENDAR_DATE1
            // 
            CALENDAR_DATE1.DataPropertyName = "CALENDAR_DATE";
            dataGridViewCellStyle10.Alignment = DataGridViewContentAlignment.MiddleCenter;
            CALENDAR_DATE1.DefaultCellStyle = dataGridViewCellStyle10;
            CALENDAR_DATE1.HeaderText = "日付";
            CALENDAR_DATE1.Name = "CALENDAR_DATE1";
            CALENDAR_DATE1.ReadOnly = true;
            CALENDAR_DATE1.Resizable = DataGridViewTriState.False;
            CALENDAR_DATE1.SortMode = DataGridViewColumnSortMode.NotSortable;
            CALENDAR_DATE1.Width = 270;
            // 
            // WEEKDAY1
            // 
            WEEKDAY1.DataPropertyName = "WEEKDAY";
            dataGridViewCellStyle11.Alignment = DataGridViewContentAlignment.MiddleCenter;
            WEEKDAY1.DefaultCellStyle = dataGridViewCellStyle11;
            WEEKDAY1.HeaderText = "曜日";
            WEEKDAY1.Name = "WEEKDAY1";
            WEEKDAY1.ReadOnly = true;
            WEEKDAY1.SortMode = DataGridViewColumnSortMode.NotSortable;
            WEEKDAY1.Width = 80;
            // 
            // ENTER_TIME1
            // 
            ENTER_TIME1.DataPropertyName = "ENTER_TIME";
            dataGridViewCellStyle12.Alignment = DataGridViewContentAlignment.MiddleCenter;
            dataGridViewCellStyle12.Format = "HH:mm";
            dataGridViewCellStyle12.NullValue = null;
            ENTER_TIME1.DefaultCellStyle = dataGridViewCellStyle12;
            ENTER_TIME1.HeaderText = "出勤";
            ENTER_TIME1.Name = "ENTER_TIME1";
            ENTER_TIME1.ReadOnly = true;
            ENTER_TIME1.SortMode = DataGridViewColumnSortMode.NotSortable;
            ENTER_TIME1.Width = 140;
            // 
            // EXIT_TIME1
            // 
            EXIT_TIME1.DataPropertyName = "EXIT_TIME";
            dataGridViewCellStyle13.Alignment = DataGridViewContentAlignment.MiddleCenter;
            dataGridViewCellStyle13.Format = "HH:mm";
            dataGridViewCellStyle13.NullValue = null;
            EXIT_TIME1.DefaultCellStyle = dataGridViewCellStyle13;
            EXIT_TIME1.HeaderText = "退勤";
            EXIT_TIME1.Name = "EXIT_TIME1";
            EXIT_TIME1.ReadOnly = true;
            EXIT_TIME1.SortMode = DataGridViewColumnSortMode.NotSortable;
            EXIT_TIME1.Width = 140;
            // 
            // TOTAL1
            // 
            TOTAL1.DataPropertyName = "TOTAL";
            dataGridViewCellStyle14.Alignment = DataGridViewContentAlignment.MiddleCenter;
            TOTAL1.DefaultCellStyle = dataGridViewCellStyle14;
            TOTAL1.HeaderText = "合計";
            TOTAL1.Name = "TOTAL1";
            TOTAL1.ReadOnly = true;
            TOTAL1.SortMode = DataGridViewColumnSortMode.NotSortable;
            TOTAL1.Width = 140;
            // 
            // WEEKDAY_ID1
            // 
            WEEKDAY_ID1.DataPropertyName = "WEEKDAY_ID";
            WEEKDAY_ID1.HeaderText = "曜日ID";
            WEEKDAY_ID1.Name = "WEEKDAY_ID1";
            WEEKDAY_ID1.ReadOnly = true;
            WEEKDAY_ID1.Visible = false;
            // 
            // ENTER_DATETIME1
            // 
            ENTER_DATETIME1.DataPropertyName = "ENTER_DATETIME";
            ENTER_DATETIME1.HeaderText = "ENTER_DATETIME";
            ENTER_DATETIME1.Name = "ENTER_DATETIME1";
            ENTER_DATETIME1.Visible = false;
            // 
            // EXIT_DATETIME1
            // 
            EXIT_DATETIME1.DataPropertyName = "EXIT_DATETIME";
            EXIT_DATETIME1.HeaderText = "EXIT_DATETIME";
            EXIT_DATETIME1.Name = "EXIT_DATETIME1";
            EXIT_DATETIME1.Visible = false;
            // 
            // DataGridView3
            // 
            DataGridView3.AllowUserToAddRows = false;
            DataGridView3.AllowUserToDeleteRows = false;
            DataGridView3.AllowUserToResizeColumns = false;
            DataGridView3.AllowUserToResizeRows = false;
            DataGridView3.BackgroundColor = Color.FromArgb(147, 131, 120);
            DataGridView3.BorderStyle = BorderStyle.None;
            DataGridView3.CellBorderStyle = DataGridViewCellBorderStyle.Sunken;
            dataGridViewCellStyle15.Alignment = DataGridViewContentAlignment.MiddleCenter;
            dataGridViewCellStyle15.BackColor = Color.FromArgb(75, 75, 75);
            dataGridViewCellStyle15.Font = new Font("メイリオ", 12F, FontStyle.Regular, GraphicsUnit.Point, 128);
            dataGridViewCellStyle15.ForeColor = Color.WhiteSmoke;
            dataGridViewCellStyle15.SelectionBackColor = Color.FromArgb(75, 75, 75);
            dataGridViewCellStyle15.SelectionForeColor = Color.WhiteSmoke;
            dataGridViewCellStyle15.WrapMode = DataGridViewTriState.True;
            DataGridView3.ColumnHeadersDefaultCellStyle = dataGridViewCellStyle15;
            DataGridView3.ColumnHeadersHeight = 48;
            DataGridView3.Columns.AddRange(new DataGridViewColumn[] { CALENDAR_DATE2, WEEKDAY2, ENTER_TIME2, EXIT_TIME2, TOTAL2, WEEKDAY_ID2, ENTER_DATETIME2, EXIT_DATETIME2 });
            dataGridViewCellStyle16.Alignment = DataGridViewContentAlignment.MiddleLeft;
            dataGridViewCellStyle16.BackColor = SystemColors.Window;
            dataGridViewCellStyle16.Font = new Font("メイリオ", 12F, FontStyle.Regular, GraphicsUnit.Point, 128);
            dataGridViewCellStyle16.ForeColor = Color.Black;
            dataGridViewCellStyle16.SelectionBackColor = Color.Transparent;
            dataGridViewCellStyle16.SelectionForeColor = SystemColors.ControlText;
            dataGridViewCellStyle16.WrapMode = DataGridViewTriState.False;
            DataGridView3.DefaultCellStyle = dataGridViewCellStyle16;
            DataGridView3.EnableHeadersVisualStyles = false;
            DataGridView3.Location = new Point(1116, 180);
            DataGridView3.MultiSelect = false;
            DataGridView3.Name = "DataGridView3";
            DataGridView3.RowHeadersVisible = false;
            dataGridViewCellStyle17.BackColor = Color.WhiteSmoke;
            dataGridViewCellStyle17.ForeColor = Color.Black;
            dataGridViewCellStyle17.SelectionBackColor = Color.FromArgb(192, 192, 255);
            DataGridView3.RowsDefaultCellStyle = dataGridViewCellStyle17;
            DataGridView3.RowTemplate.Height = 64;
            DataGridView3.SelectionMode = DataGridViewSelectionMode.FullRowSelect;
            DataGridView3.Size = new Size(774, 1074);
            DataGridView3.TabIndex = 83;
            DataGridView3.SelectionChanged += DataGridView_SelectionChanged;
            // 
            // CALENDAR_DATE2
            // 
            CALENDAR_DATE2.DataPropertyName = "CALENDAR_DATE";
            dataGridViewCellStyle18.Alignment = DataGridViewContentAlignment.MiddleCenter;
            CALENDAR_DATE2.DefaultCellStyle = dataGridViewCellStyle18;
            CALENDAR_DATE2.HeaderText = "日付";
            CALENDAR_DATE2.Name = "CALENDAR_DATE2";
            CALENDAR_DATE2.ReadOnly = true;
            CALENDAR_DATE2.Resizable = DataGridViewTriState.False;
            CALENDAR_DATE2.SortMode = DataGridViewColumnSortMode.NotSortable;
            CALENDAR_DATE2.Width = 270;
            // 
            // WEEKDAY2
            // 
            WEEKDAY2.DataPropertyName = "WEEKDAY";
            dataGridViewCellStyle19.Alignment = DataGridViewContentAlignment.MiddleCenter;
            WEEKDAY2.DefaultCellStyle = dataGridViewCellStyle19;
            WEEKDAY2.HeaderText = "曜日";
            WEEKDAY2.Name = "WEEKDAY2";
            WEEKDAY2.ReadOnly = true;
            WEEKDAY2.SortMode = DataGridViewColumnSortMode.NotSortable;
            WEEKDAY2.Width = 80;
            // 
            // ENTER_TIME2
            // 
            ENTER_TIME2.DataPropertyName = "ENTER_TIME";
            dataGridViewCellStyle20.Alignment = DataGridViewContentAlignment.MiddleCenter;
            dataGridViewCellStyle20.Format = "HH:mm";
            dataGridViewCellStyle20.NullValue = null;
            ENTER_TIME2.DefaultCellStyle = dataGridViewCellStyle20;
            ENTER_TIME2.HeaderText = "出勤";
            ENTER_TIME2.Name = "ENTER_TIME2";
            ENTER_TIME2.ReadOnly = true;
            ENTER_TIME2.SortMode = DataGridViewColumnSortMode.NotSortable;
            ENTER_TIME2.Width = 140;
            // 
            // EXIT_TIME2
            // 
            EXIT_TIME2.DataPropertyName = "EXIT_TIME";
            dataGridViewCellStyle21.Alignment = DataGridViewContentAlignment.MiddleCenter;
            dataGridViewCellStyle21.Format = "HH:mm";
            dataGridViewCellStyle21.NullValue = null;
            EXIT_TIME2.DefaultCellStyle = dataGridViewCellStyle21;
            EXIT_TIME2.HeaderText = "退勤";
            EXIT_TIME2.Name = "EXIT_TIME2";
            EXIT_TIME2.ReadOnly = true;
            EXIT_TIME2.SortMode = DataGridViewColumnSortMode.NotSortable;
            EXIT_TIME2.Width = 140;
            // 
            // TOTAL2
            // 
            TOTAL2.DataPropertyName = "TOTAL";
            dataGridViewCellStyle22.Alignment = DataGridViewContentAlignment.MiddleCenter;
            TOTAL2.DefaultCellStyle = dataGridViewCellStyle22;
            TOTAL2.HeaderText = "合計";
            TOTAL2.Name = "TOTAL2";
            TOTAL2.ReadOnly = true;
            TOTAL2.SortMode = DataGridViewColumnSortMode.NotSortable;
            TOTAL2.Width = 140;
            // 
            // WEEKDAY_ID2
            // 
            WEEKDAY_ID2.DataPropertyName = "WEEKDAY_ID";
            WEEKDAY_ID2.HeaderText = "曜日ID";
            WEEKDAY_ID2.Name = "WEEKDAY_ID2";
            WEEKDAY_ID2.ReadOnly = true;
            WEEKDAY_ID2.Visible = false;
            // 
            // ENTER_DATETIME2
            // 
            ENTER_DATETIME2.DataPropertyName = "ENTER_DATETIME";
            ENTER_DATETIME2.HeaderText = "ENTER_DATETIME";
            ENTER_DATETIME2.Name = "ENTER_DATETIME2";
            ENTER_DATETIME2.Visible = false;
            // 
            // EXIT_DATETIME2
            // 
            EXIT_DATETIME2.DataPropertyName = "EXIT_DATETIME";
            EXIT_DATETIME2.HeaderText = "EXIT_DATETIME";
            EXIT_DATETIME2.Name = "EXIT_DATETIME2";
            EXIT_DATETIME2.Visible = false;
            // 
            // ButtonExcel
            // 
            ButtonExcel.BackColor = Color.DimGray;
            ButtonExcel.FlatAppearance.BorderColor = Color.FromArgb(128, 128, 255);
            ButtonExcel.FlatAppearance.BorderSize = 0;
            ButtonExcel.FlatAppearance.MouseDownBackColor = Color.FromArgb(192, 192, 255);
            ButtonExcel.FlatStyle = FlatStyle.Flat;
            ButtonExcel.Font = new Font("メイリオ", 14.25F, FontStyle.Bold, GraphicsUnit.Point, 128);
            ButtonExcel.ForeColor = Color.WhiteSmoke;
            ButtonExcel.Image = (Image)resources.GetObject("ButtonExcel.Image");
            ButtonExcel.ImageAlign = ContentAlignment.TopCenter;
            ButtonExcel.Location = new Point(1470, 72);
            ButtonExcel.Name = "ButtonExcel";
            ButtonExcel.Size = new Size(204, 90);
            ButtonExcel.TabIndex = 82;
            ButtonExcel.Text = "出 力";
            ButtonExcel.TextAlign = ContentAlignment.BottomCenter;
            ButtonExcel.UseVisualStyleBackColor = false;
            ButtonExcel.Click += ButtonExcel_Click;
            // 
            // ButtonCancel
            // 
            ButtonCancel.BackColor = Color.DimGray;
            ButtonCancel.FlatAppearance.BorderColor = Color.FromArgb(128, 128, 255);
            ButtonCancel.FlatAppearance.BorderSize = 0;
            ButtonCancel.FlatAppearance.MouseDownBackColor = Color.FromArgb(192, 192, 255);
            ButtonCancel.FlatStyle = FlatStyle.Flat;
            ButtonCancel.Font = new Font("メイリオ", 14.25F, FontStyle.Bold, GraphicsUnit.Point, 128);
            ButtonCancel.ForeColor = Color.WhiteSmoke;
            ButtonCancel.Image = (Image)resources.GetObject("ButtonCancel.Image");
            ButtonCancel.ImageAlign = ContentAlignment.TopCenter;
            ButtonCancel.Location = new Point(1686, 72);
            ButtonCancel.Name = "ButtonCancel";
            ButtonCancel.Size = new Size(204, 90);
            ButtonCancel.TabIndex = 81;
            ButtonCancel.Text = "戻 る";
            ButtonCancel.TextAlign = ContentAlignment.BottomCenter;
            ButtonCancel.UseVisualStyleBackColor = false;
            ButtonCancel.Click += ButtonCancel_Click;
            // 
            // ButtonExit
            // 
            ButtonExit.BackColor = Color.DimGray;
            ButtonExit.FlatAppearance.BorderColor = Color.FromArgb(128, 128, 255);
            ButtonExit.FlatAppearance.BorderSize = 0;
            ButtonExit.FlatAppearance.MouseDownBackColor = Color.FromArgb(192, 192, 255);
            ButtonExit.FlatStyle = FlatStyle.Flat;
            ButtonExit.Font = new Font("メイリオ", 18F, FontStyle.Bold);
            ButtonExit.ForeColor = Color.WhiteSmoke;
            ButtonExit.Image = (Image)resources.GetObject("ButtonExit.Image");
            ButtonExit.ImageAlign = ContentAlignment.MiddleLeft;
            ButtonExit.Location = new Point(564, 72);
            ButtonExit.Name = "ButtonExit";
            ButtonExit.Padding = new Padding(20, 0, 0, 0);
            ButtonExit.Size = new Size(204, 90);
            ButtonExit.TabIndex = 79;
            ButtonExit.Text = "    退 勤  ";
            ButtonExit.TextAlign = ContentAlignment.MiddleRight;
            ButtonExit.UseVisualStyleBackColor = false;
            ButtonExit.Click += ButtonExit_Click;
            // 
            // ButtonEnter
            // 
            ButtonEnter.BackColor = Color.DimGray;
            ButtonEnter.FlatAppearance.BorderColor = Color.FromArgb(128, 128, 255);
            ButtonEnter.FlatAppearance.BorderSize = 0;
            ButtonEnter.FlatAppearance.MouseDownBackColor = Color.FromArgb(192, 192, 255);
            ButtonEnter.FlatStyle = FlatStyle.Flat;
            ButtonEnter.Font = new Font("メイリオ", 18F, FontStyle.Bold);
            ButtonEnter.ForeColor = Color.WhiteSmoke;
            ButtonEnter.Image = (Image)resources.GetObject("ButtonEnter.Image");
            ButtonEnter.ImageAlign = ContentAlignment.MiddleLeft;
            ButtonEnter.Location = new Point(348, 72);
            ButtonEnter.Name = "ButtonEnter";
            ButtonEnter.Padding = new Padding(20, 0, 0, 0);
            ButtonEnter.Size = new Size(204, 90);
            ButtonEnter.TabIndex = 78;
            ButtonEnter.Text = "出 勤  ";
            ButtonEnter.TextAlign = ContentAlignment.MiddleRight;
            ButtonEnter.UseVisualStyleBackColor = false;
            ButtonEnter.Click += ButtonEnter_Click;
            // 
            // TitleBar1
            // 
            TitleBar1.BackColor = Color.Black;
            TitleBar1.CloseVisible = false;
            TitleBar1.Dock = DockStyle.Top;
            TitleBar1.Icon = (Image)resources.GetObject("TitleBar1.Icon");
            TitleBar1.Location = new Point(0, 0);
            TitleBar1.Name = "TitleBar1";
            TitleBar1.Padding = new Padding(4, 0, 4, 0);
            TitleBar1.Size = new Size(1918, 40);
            TitleBar1.SwitchOn = false;
            TitleBar1.TabIndex = 0;
            TitleBar1.TilteColor = Color.Black;
            TitleBar1.TilteForeColor = Color.WhiteSmoke;
            TitleBar1.TimeVisible = true;
            TitleBar1.Title = "タイムカード";
            TitleBar1.ZoomVisible = false;
            // 
            // FormTimeCard
            // 
            AutoScaleMode = AutoScaleMode.None;
            BackColor = Color.FromArgb(173, 164, 156);
            ClientSize = new Size(1918, 1278);
            ControlBox = false;
            Controls.Add(DataGridView3);
            Controls.Add(ButtonExcel);
            Controls.Add(ButtonCancel);
            Controls.Add(ButtonExit);
            Controls.Add(ButtonEnter);
            Controls.Add(DataGridView1);
            Controls.Add(TitleBar1);
            Controls.Add(DataGridView2);
            DoubleBuffered = true;
            Font = new Font("メイリオ", 12F, FontStyle.Regular, GraphicsUnit.Point, 128);
            FormBorderStyle = FormBorderStyle.FixedSingle;
            Name = "FormTimeCard";
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterScreen;
            Load += FormTimeCard_Load;
            ((ISupportInitialize)DataGridView1).EndInit();
            ((ISupportInitialize)DataGridView2).EndInit();
            ((ISupportInitialize)DataGridView3).EndInit();
            ResumeLayout(false);

        }

        private Classes.Controls.TitleBar TitleBar1;
        /// <summary>
        /// Staff list; its STAFF_NAME column is drawn entirely by DataGridView1_CellPainting.
        /// </summary>
        private DataGridViewEx DataGridView1;
        private ButtonEx ButtonEnter;
        private ButtonEx ButtonExit;
        /// <summary>
        /// First half of the month (day 1 to 15 or 16), bound to the CreateCalendar(true) result.
        /// </summary>
        private DataGridViewEx DataGridView2;
        private ButtonEx ButtonCancel;
        private ButtonEx ButtonExcel;
        /// <summary>
        /// Second half of the month, bound to the CreateCalendar(false) result.
        /// </summary>
        private DataGridViewEx DataGridView3;
        /// <summary>
        /// Column names with suffix 1 belong to DataGridView2 and suffix 2 to DataGridView3. Code
        /// builds names such as "ENTER_TIME" + part, so the suffixes must stay in step with these
        /// names.
        /// </summary>
        private DataGridViewTextBoxColumn CALENDAR_DATE1;
        private DataGridViewTextBoxColumn WEEKDAY1;
        private DataGridViewTextBoxColumn ENTER_TIME1;
        private DataGridViewTextBoxColumn EXIT_TIME1;
        private DataGridViewTextBoxColumn TOTAL1;
        private DataGridViewTextBoxColumn WEEKDAY_ID1;
        private DataGridViewTextBoxColumn ENTER_DATETIME1;
        private DataGridViewTextBoxColumn EXIT_DATETIME1;
        private DataGridViewTextBoxColumn CALENDAR_DATE2;
        private DataGridViewTextBoxColumn WEEKDAY2;
        private DataGridViewTextBoxColumn ENTER_TIME2;
        private DataGridViewTextBoxColumn EXIT_TIME2;
        private DataGridViewTextBoxColumn TOTAL2;
        private DataGridViewTextBoxColumn WEEKDAY_ID2;
        private DataGridViewTextBoxColumn ENTER_DATETIME2;
        private DataGridViewTextBoxColumn EXIT_DATETIME2;
        private DataGridViewTextBoxColumn STAFF_NAME;
        private DataGridViewTextBoxColumn STAFF_ID;
        private DataGridViewTextBoxColumn ORIGINAL_NAME;
        private DataGridViewTextBoxColumn ENTER_TIME;
        private DataGridViewTextBoxColumn EXIT_TIME;
        private DataGridViewTextBoxColumn STATUS;
        #endregion

        #region  Constructor
        public FormTimeCard()
        {
            // Controls must exist before Initialize restyles them and adds the banner and extra
            // buttons.
            InitializeComponent();
            Functions.RoundedCornersForm(this);
            // Leaves both clock buttons disabled; only ReadData or a clock action enables them.
            Initialize();
        }
        #endregion

        #region  Property
        /// <summary>指定日</summary>
        public string CurrentDate { get; set; }

        /// <summary>スタッフID</summary>
        public string StaffID { get; set; }

        /// <summary>スタッフ名</summary>
        public string StaffName { get; set; }
        #endregion

        #region  Event
        /// <summary>
        /// FormLoad
        /// </summary>
        private void FormTimeCard_Load(object sender, EventArgs e)
        {
            // Load falls back to today as yyyyMMdd, so every later step can assume CurrentDate is
            // set.
            if (string.IsNullOrWhiteSpace(CurrentDate))
            {
                CurrentDate = DateTime.Now.ToString("yyyyMMdd");
            }
            // Gives each active staff member a T_ATTENDANCE_RECORD row for the date. UpdateData
            // only issues an UPDATE, so without this row a clock-in would save nothing.
            EnsureAttendanceRowsForDate(CurrentDate);
            // Both calendar halves must be bound before SetStaffList, because its ReadData call
            // looks up rows in them.
            CreateCalendar(true);
            CreateCalendar(false);
            // An empty ID makes SetStaffList select the top-ranked staff member and read that
            // person's month.
            SetStaffList("");
            UpdateDateModeToggleButton();
            // Runs last, after all dynamically added controls have been created and filled.
            AppLocalizer.Apply(this);
        }

        /// <summary>
        /// 出勤
        /// </summary>
        private void ButtonEnter_Click(object sender, EventArgs e)
        {
            // Calendar cells hold SQLite DATE() strings, so yyyyMMdd is converted to the dashed
            // form; for example 20240305 becomes 2024-03-05.
            string date = CurrentDate.ToDateTime().ToString("yyyy-MM-dd");
            // When no calendar row matches, no cell is set; UpdateData then also finds no row and
            // saves nothing.
            if (TryFindCalendarRow(date, out DataGridViewRow targetRow, out bool isFirstGrid))
            {
                string part = isFirstGrid ? "1" : "2";
                // Stores the full timestamp in the current culture's default format. UpdateData
                // parses it back with Convert.ToDateTime, so both sides must use the same culture.
                targetRow.Cells["ENTER_DATETIME" + part].Value = DateTime.Now.ToString();
                targetRow.Cells["ENTER_TIME" + part].Value = DateTime.Now.ToString("HH:mm");
            }

            // Saves the row and computes TOTAL, which stays empty until an exit time also exists.
            UpdateData();
            ButtonEnter.Enabled = false;
            ButtonExit.Enabled = true;

            // Passing the ID refreshes statuses and keeps the same person selected. With a
            // non-empty ID, SetStaffList skips ReadData, so the calendar keeps the values just
            // written.
            SetStaffList(StaffID);
            _ = FormMessageBox.Show("【" + StaffName + "さん】\nおはようございます\n本日もよろしくお願いします", FormMessageBox.InfoMode.Hello);
        }

        /// <summary>
        /// 退勤
        /// </summary>
        private void ButtonExit_Click(object sender, EventArgs e)
        {
            // Same lookup as clock-in, but fills the exit cells.
            string date = CurrentDate.ToDateTime().ToString("yyyy-MM-dd");
            if (TryFindCalendarRow(date, out DataGridViewRow targetRow, out bool isFirstGrid))
            {
                string part = isFirstGrid ? "1" : "2";
                targetRow.Cells["EXIT_DATETIME" + part].Value = DateTime.Now.ToString();
                targetRow.Cells["EXIT_TIME" + part].Value = DateTime.Now.ToString("HH:mm");
            }

            UpdateData();
            // ButtonEnter is left untouched. Everywhere Exit gets enabled, Enter has already been
            // disabled, either by clock-in or by ReadData.
            ButtonExit.Enabled = false;

            // The refreshed list moves this person into the clocked-out rank.
            SetStaffList(StaffID);
            _ = FormMessageBox.Show("【" + StaffName + "さん】\n本日もお疲れ様でした", FormMessageBox.InfoMode.Goobye);
        }

        /// <summary>
        /// 戻る
        /// </summary>
        private void ButtonCancel_Click(object sender, EventArgs e)
        {
            Close();
            // Disposes right after closing, so this instance cannot be shown again.
            Dispose();
        }

        /// <summary>
        /// 出勤記録
        /// </summary>
        private void ButtonExcel_Click(object sender, EventArgs e)
        {
            // Shows the attendance record form modally; the using block disposes it once the user
            // closes it.
            using (var form = new FormAttendanceRecord())
            {
                _ = form.ShowDialog();
            }
        }

        /// <summary>
        /// セルクリック
        /// </summary>
        private void DataGridView1_CellMouseClick(object sender, DataGridViewCellMouseEventArgs e)
        {
            // Header clicks report index -1 and are ignored.
            if (e.RowIndex < 0 || e.ColumnIndex < 0)
            {
                return;
            }

            // Reads the hidden bound cells. STAFF_NAME cannot be used because ReDrawGridRow
            // overwrites it with status and shift lines.
            StaffID = DataGridView1.Rows[e.RowIndex].Cells["STAFF_ID"].Value.ToString();
            StaffName = DataGridView1.Rows[e.RowIndex].Cells["ORIGINAL_NAME"].Value.ToString();

            // Reloads the month for the newly chosen person and sets the clock buttons from that
            // person's row for today.
            ReadData();
            UpdateSelectedShiftBanner();
            // Forces a repaint because the custom painter highlights the row whose ID equals
            // StaffID, not the grid's selected row.
            DataGridView1.Invalidate();
        }

        /// <summary>
        /// カレンダーセルクリック
        /// </summary>
        private void DataGridView2_CellContentClick(object sender, DataGridViewCellEventArgs e)
        {
        }

        /// <summary>
        /// セル変更時
        /// </summary>
        private void DataGridView_SelectionChanged(object sender, EventArgs e)
        {
            ((DataGridView)sender).ClearSelection();
        }
        #endregion

        #region  Private Function
        /// <summary>
        /// 初期化
        /// </summary>
        private void Initialize()
        {
            // Columns come only from the designer, so extra DataTable columns do not add grid
            // columns.
            DataGridView1.AutoGenerateColumns = false;
            Functions.EnableDoubleBuffering(DataGridView1);
            Functions.EnableDoubleBuffering(DataGridView2);
            Functions.EnableDoubleBuffering(DataGridView3);

            // 共通スタイル
            var columnHeaderStyle = new DataGridViewCellStyle()
            {
                Alignment = DataGridViewContentAlignment.MiddleCenter,
                BackColor = Color.FromArgb(75, 75, 75),
                Font = new Font("メイリオ", 20, FontStyle.Bold, GraphicsUnit.Point, 128),
                ForeColor = Color.WhiteSmoke,
                SelectionBackColor = Color.FromArgb(75, 75, 75),
                SelectionForeColor = Color.WhiteSmoke,
                WrapMode = DataGridViewTriState.True
            };
            // One style instance is shared by all three grids, so changing it later changes all of
            // them.
            DataGridView1.ColumnHeadersDefaultCellStyle = columnHeaderStyle;
            DataGridView2.ColumnHeadersDefaultCellStyle = columnHeaderStyle;
            DataGridView3.ColumnHeadersDefaultCellStyle = columnHeaderStyle;

            var cellStyle = new DataGridViewCellStyle()
            {
                Alignment = DataGridViewContentAlignment.MiddleLeft,
                BackColor = SystemColors.Window,
                Font = new Font("メイリオ", 20, FontStyle.Bold, GraphicsUnit.Point, 128),
                ForeColor = Color.Black,
                SelectionBackColor = Color.Transparent,
                SelectionForeColor = SystemColors.ControlText,
                WrapMode = DataGridViewTriState.False
            };
            DataGridView1.DefaultCellStyle = cellStyle;
            DataGridView2.DefaultCellStyle = cellStyle;
            DataGridView3.DefaultCellStyle = cellStyle;

            // 104 pixels fits the three painted text bands, the lowest of which ends 98 pixels
            // below the row top.
            DataGridView1.RowTemplate.Height = 104;
            // Unsubscribing first keeps the painter from being attached twice if Initialize ever
            // runs again.
            DataGridView1.CellPainting -= DataGridView1_CellPainting;
            DataGridView1.CellPainting += DataGridView1_CellPainting;
            // Creates the banner and the two extra buttons once, before Load sets their text and
            // layout.
            EnsureSelectedShiftBanner();

            // Both stay disabled until ReadData finds today's row for a selected staff member.
            ButtonEnter.Enabled = false;
            ButtonExit.Enabled = false;
        }

        /// <summary>対象日付について全アクティブスタッフの勤怠行を確保する。</summary>
        private void EnsureAttendanceRowsForDate(string targetDate)
        {
            // A blank date is a no-op.
            if (string.IsNullOrWhiteSpace(targetDate))
            {
                return;
            }

            // Rows go into the month file chosen from the business date, and that file is created
            // first if missing.
            var targetDatabase = GetTargetDatabaseName();
            // Active staff are those with DELETE_FLG 0. This query passes no database name, unlike
            // the attendance queries.
            var staffRows = DataAccess.Select("SELECT * FROM M_STAFF WHERE DELETE_FLG = 0");
            foreach (DataRow staffRow in staffRows.Rows)
            {
                var staffId = staffRow["ID"].ToString().ToInt32();
                // Checks each person separately, so the cost is two queries per staff member when
                // a row is missing.
                var exists = DataAccess.Exists(
                    "SELECT 1 FROM T_ATTENDANCE_RECORD WHERE DATE = @DATE AND STAFF_ID = @STAFF_ID",
                    new List<SQLiteParameter>
                    {
                        DataAccess.CreateParameter("@DATE", targetDate),
                        DataAccess.CreateParameter("@STAFF_ID", staffId)
                    },
                    targetDatabase);

                // Inserts only missing rows, so re-running after a date toggle or after the QR
                // dialog never duplicates rows or overwrites times already stamped.
                if (!exists)
                {
                    // Only ID, date and name are set; time and total columns start with whatever
                    // the table defaults are.
                    DataAccess.Execute(
                        "INSERT INTO T_ATTENDANCE_RECORD(STAFF_ID, DATE, STAFF_NAME) VALUES(@STAFF_ID, @DATE, @STAFF_NAME)",
                        new List<SQLiteParameter>
                        {
                            DataAccess.CreateParameter("@STAFF_ID", staffId),
                            DataAccess.CreateParameter("@DATE", targetDate),
                            DataAccess.CreateParameter("@STAFF_NAME", staffRow["NAME"].ToString())
                        },
                        targetDatabase);
                }
            }
        }

        /// <summary>
        /// スタッフ一覧を表示
        /// </summary>
        private void SetStaffList(string staffid = "")
        {
            string bizDate = ResolveBusinessDate();
            var database = GetTargetDatabaseName();
            // The shift and helper maps must be filled before sorting, row drawing and the banner
            // read them.
            LoadTodayShiftMap(bizDate);

            // Reads the list for the working date from the month file, not from the system date.
            var dt = DataAccess.Select(
            "SELECT * FROM V_ATTENDANCE_RECORD WHERE DATE = @DATE",
            new List<SQLiteParameter> { DataAccess.CreateParameter("@DATE", bizDate) },
            database);

            // When there are fewer than two rows, the sort returns the same table unchanged.
            var sorted = BuildSortedStaffTable(dt);
            // Rebinding recreates the rows, so statuses and heights must be redrawn afterwards.
            DataGridView1.DataSource = sorted;
            // With nobody listed, the method stops after refreshing the banner; ReadData is not
            // called, so the calendars keep their previous values.
            if (sorted.Rows.Count.Equals(0))
            {
                UpdateSelectedShiftBanner();
                return;
            }

            ReDrawGrid();

            // Without an ID, the first sorted row is selected. That is the highest rank, for
            // example someone currently clocked in.
            if (string.IsNullOrEmpty(staffid))
            {
                StaffID = sorted.Rows[0]["STAFF_ID"].ToString();
                StaffName = sorted.Rows[0]["ORIGINAL_NAME"].ToString();
                ReadData();
            }
            else
            {
                StaffID = staffid;
                // If the ID is no longer listed, StaffID is kept but no row is selected.
                var target = DataGridView1.Rows.Cast<DataGridViewRow>().FirstOrDefault(r => r.Cells["STAFF_ID"].Value.ToString().Equals(StaffID));
                if (target != null)
                {
                    target.Selected = true;
                }
            }

            // The banner is refreshed for whoever StaffID now names, whichever branch ran.
            UpdateSelectedShiftBanner();
            DataGridView1.Invalidate();
        }

        /// <summary>
        /// 対象DB名を取得
        /// </summary>
        private string GetTargetDatabaseName()
        {
            string bizDate = ResolveBusinessDate();
            // The first six characters name the file; for example 20240305 gives 202403.db. A
            // shorter value falls back to the current system month.
            string fileName = (bizDate.Length >= 6 ? bizDate.Substring(0, 6) : DateTime.Now.ToString("yyyyMM")) + ".db";
            // Makes sure the file exists before any query touches it.
            BusinessDayHelper.EnsureTransactionDbFile(fileName);
            return fileName;
        }

        /// <summary>カレンダー行を指定日付（yyyy-MM-dd）で検索する。</summary>
        private bool TryFindCalendarRow(string ymdDash, out DataGridViewRow row, out bool isFirstGrid)
        {
            // Compares strings ordinally against yyyy-MM-dd, searching the first half before the
            // second.
            row = DataGridView2.Rows.Cast<DataGridViewRow>()
                .FirstOrDefault(r =>
                    string.Equals(r.Cells["CALENDAR_DATE1"].Value?.ToString(), ymdDash, StringComparison.Ordinal));
            if (row != null)
            {
                isFirstGrid = true;
                return true;
            }

            // isFirstGrid is false whenever the first grid has no match, even if the second grid
            // has none either; callers must check the return value first.
            row = DataGridView3.Rows.Cast<DataGridViewRow>()
                .FirstOrDefault(r =>
                    string.Equals(r.Cells["CALENDAR_DATE2"].Value?.ToString(), ymdDash, StringComparison.Ordinal));
            isFirstGrid = false;
            return row != null;
        }

        /// <summary>
        /// 列を再描画
        /// </summary>
        private void ReDrawGrid()
        {
            // Assumes grid row i shows table row i. That holds because the visible column is not
            // sortable.
            var dt = (DataTable)DataGridView1.DataSource;

            foreach (DataRow dr in dt.Rows)
            {
                var index = dt.Rows.IndexOf(dr);
                // Rebinding resets row heights to the template, so each row is set back to 104
                // here.
                DataGridView1.Rows[index].Height = 104;
                ReDrawGridRow(index, dr["STATUS"].ToString().ToInt32());
            }
        }

        /// <summary>
        /// 行を再描画
        /// </summary>
        private void ReDrawGridRow(int index, int status)
        {
            // Takes the ID and name from the hidden bound cells of this grid row.
            var rowStaffId = DataGridView1.Rows[index].Cells["STAFF_ID"].Value.ToString().ToInt32();
            var name = DataGridView1.Rows[index].Cells["ORIGINAL_NAME"].Value.ToString();
            var shift = GetShiftForStaff(rowStaffId);

            var color = Color.Black;
            // Status 0 means not in, 1 working and 2 clocked out; any other value stays black.
            switch (status)
            {
                case 0:
                    // Greyed only when the person has not clocked in and the shift is a day off.
                    color = shift != null && shift.IsOff ? Color.FromArgb(130, 130, 130) : Color.Black;
                    break;
                case 1:
                    color = Color.Blue;
                    break;
                case 2:
                    color = Color.Red;
                    break;
            }

            // The selection color is set to the same value, so a selected row keeps its status
            // color.
            DataGridView1.Rows[index].DefaultCellStyle.ForeColor = color;
            DataGridView1.Rows[index].DefaultCellStyle.SelectionForeColor = color;
            string statusLabel = GetStatusLabel(status);
            string shiftLine = FormatShiftLineForList(shift);
            // The text takes the form name, newline, status label, then a shift line only when one
            // exists, for example name, 【出勤中】, 予定 18:00〜23:00.
            DataGridView1.Rows[index].Cells["STAFF_NAME"].Value =
                string.IsNullOrEmpty(shiftLine)
                    ? name + "\n" + statusLabel
                    : name + "\n" + statusLabel + "\n" + shiftLine;
        }

        /// <summary>
        /// Reads CurrentDate without changing it; the system date is used only while CurrentDate is
        /// blank.
        /// </summary>
        private string ResolveBusinessDate()
        {
            if (!string.IsNullOrWhiteSpace(CurrentDate))
            {
                return CurrentDate;
            }

            return DateTime.Now.ToString("yyyyMMdd");
        }

        /// <summary>当日の M_SHIFT をスタッフID でマップする。</summary>
        private void LoadTodayShiftMap(string bizDate)
        {
            // Both maps are cleared before any early return, so a failed or skipped load leaves
            // them empty rather than holding the previous date's data.
            _todayShiftMap.Clear();
            _helperStaffMap.Clear();
            if (string.IsNullOrWhiteSpace(bizDate))
            {
                return;
            }

            // The working date supplies the keys for M_SHIFT: 20240305 gives YM 202403 and DAY 5.
            var d = bizDate.ToDateTime();
            string ym = d.ToString("yyyyMM");
            int day = d.Day;
            var masterDb = CommonProperties.MasterDatabase;
            // Without a master database path no shifts or helpers are loaded, and every staff
            // member shows as having no shift.
            if (string.IsNullOrWhiteSpace(masterDb))
            {
                return;
            }

            try
            {
                // Adds the needed staff columns first, then collects helper staff.
                ItemMasterMigration.EnsureStaffBackColumns(masterDb);
                var helperByStaff = DataAccess.Select(
                    "SELECT ID, IFNULL(HOME_SHOP_NAME, '') AS HOME_SHOP_NAME FROM M_STAFF WHERE IFNULL(STAFF_TYPE, 0) = 1",
                    masterDb);
                foreach (DataRow hr in helperByStaff.Rows)
                {
                    int id = hr["ID"].ToString().ToInt32();
                    // A null shop name becomes an empty string, which the badge code treats as "no
                    // shop given".
                    _helperStaffMap[id] = (hr["HOME_SHOP_NAME"]?.ToString() ?? string.Empty).Trim();
                }
            }
            catch
            {
                // 応援列未用意
            }

            // Kept in a separate try, so a failure while loading helpers does not stop shifts from
            // loading.
            try
            {
                ItemMasterMigration.EnsureShiftTable(masterDb);
                string sql = "SELECT STAFF_ID, SHIFT_TEXT, IFNULL(START_TIME, '') AS START_TIME, IFNULL(END_TIME, '') AS END_TIME "
                           + "FROM M_SHIFT WHERE YM = @YM AND DAY = @DAY";
                var ps = new List<SQLiteParameter>
                {
                    DataAccess.CreateParameter("@YM", ym),
                    DataAccess.CreateParameter("@DAY", day)
                };
                var dt = DataAccess.Select(sql, ps, masterDb);
                foreach (DataRow dr in dt.Rows)
                {
                    int sid = dr["STAFF_ID"].ToString().ToInt32();
                    var entry = new ShiftTimeEntry
                    {
                        Day = day,
                        StaffId = sid,
                        ShiftText = dr["SHIFT_TEXT"].ToString(),
                        StartTime = dr["START_TIME"].ToString(),
                        EndTime = dr["END_TIME"].ToString()
                    };
                    // A row whose three fields are all blank is ignored, so that person counts as
                    // having no shift.
                    if (!string.IsNullOrWhiteSpace(entry.StartTime)
                        || !string.IsNullOrWhiteSpace(entry.EndTime)
                        || !string.IsNullOrWhiteSpace(entry.ShiftText))
                    {
                        // The indexer lets a later row for the same staff member replace an
                        // earlier one.
                        _todayShiftMap[sid] = entry;
                    }
                }
            }
            catch
            {
                // シフト未作成など
            }
        }

        private ShiftTimeEntry GetShiftForStaff(int staffId)
        {
            // Returns null when the person has no usable shift that day.
            return _todayShiftMap.TryGetValue(staffId, out var s) ? s : null;
        }

        /// <summary>出勤中 → 出勤予定あり → 予定なし → 退勤済 → 公休（同順位は開始時刻昇順）。</summary>
        private DataTable BuildSortedStaffTable(DataTable rawDt)
        {
            // A null table or a table with one row is returned as it is.
            if (rawDt == null || rawDt.Rows.Count <= 1)
            {
                return rawDt;
            }

            // Ranks are 0 working, 1 not in with a working shift, 2 not in otherwise, 3 clocked
            // out, 4 not in with a day off, and 5 any other status. The off and working tests come
            // from ShiftTimeEntry.
            var ordered = rawDt.AsEnumerable()
                .OrderBy(r =>
                {
                    int status = r["STATUS"].ToString().ToInt32();
                    int staffId = r["STAFF_ID"].ToString().ToInt32();
                    var shift = GetShiftForStaff(staffId);
                    if (status == 1)
                    {
                        return 0;
                    }

                    if (status == 0)
                    {
                        if (shift != null && shift.IsOff)
                        {
                            return 4;
                        }

                        if (shift != null && shift.IsWorking)
                        {
                            return 1;
                        }

                        // Covers a not-in person with no shift or with a shift that is neither off
                        // nor working.
                        return 2;
                    }

                    if (status == 2)
                    {
                        return 3;
                    }

                    return 5;
                })
                .ThenBy(r =>
                {
                    int staffId = r["STAFF_ID"].ToString().ToInt32();
                    var shift = GetShiftForStaff(staffId);
                    if (shift != null && !string.IsNullOrWhiteSpace(shift.StartTime)
                        && ShiftTimeEntry.TryParseTimeOfDay(shift.StartTime, out TimeSpan ts))
                    {
                        return ts;
                    }

                    return TimeSpan.MaxValue;
                })
                .ThenBy(r => r["STAFF_ID"].ToString().ToInt32());

            // Clone copies only the schema; ImportRow then copies each row's values in sorted
            // order.
            var sorted = rawDt.Clone();
            foreach (var row in ordered)
            {
                sorted.ImportRow(row);
            }

            return sorted;
        }

        private void EnsureSelectedShiftBanner()
        {
            // Creation happens once; later calls return at once because the label already exists.
            if (_labelSelectedShiftBanner != null)
            {
                return;
            }

            _labelSelectedShiftBanner = new Label
            {
                Name = "LabelSelectedShiftBanner",
                Location = new Point(786, 72),
                Size = new Size(490, 90),
                BackColor = Color.FromArgb(248, 249, 250),
                ForeColor = Color.FromArgb(30, 41, 59),
                Font = new Font("メイリオ", 14F, FontStyle.Bold),
                BorderStyle = BorderStyle.FixedSingle,
                TextAlign = ContentAlignment.MiddleLeft,
                Padding = new Padding(14, 4, 14, 4),
                Text = string.Empty
            };
            // BringToFront keeps the label above the designer controls it sits next to.
            Controls.Add(_labelSelectedShiftBanner);
            _labelSelectedShiftBanner.BringToFront();

            // Starts hidden; UpdateDateModeToggleButton shows and positions it when the business
            // date differs from today.
            _btnToggleDateMode = new ButtonEx
            {
                Name = "ButtonToggleDateMode",
                Location = new Point(1284, 72),
                Size = new Size(170, 90),
                BackColor = Color.FromArgb(51, 65, 85),
                ForeColor = Color.White,
                Font = new Font("メイリオ", 11.5F, FontStyle.Bold),
                FlatStyle = FlatStyle.Flat,
                CornerRadius = 10,
                Cursor = Cursors.Hand,
                Visible = false,
                UseVisualStyleBackColor = false
            };
            _btnToggleDateMode.FlatAppearance.BorderSize = 0;
            _btnToggleDateMode.Click += (s, e) =>
            {
                // Each click switches between the business date and the system date.
                _useBusinessDateMode = !_useBusinessDateMode;
                string systemDate = DateTime.Now.ToString("yyyyMMdd");
                // A blank business date falls back to the system date, so the toggle then lands on
                // today either way.
                string busDate = !string.IsNullOrWhiteSpace(CommonProperties.CurrentDate) ? CommonProperties.CurrentDate : systemDate;

                CurrentDate = _useBusinessDateMode ? busDate : systemDate;
                // Reloads in the same order as Load: rows, both calendar halves, the list, then
                // the month data.
                EnsureAttendanceRowsForDate(CurrentDate);
                CreateCalendar(true);
                CreateCalendar(false);
                // With a non-empty ID, SetStaffList does not read the month, so ReadData is called
                // explicitly on the next line.
                SetStaffList(StaffID);
                ReadData();
                // Updates the button text so it shows the target of the next click.
                UpdateDateModeToggleButton();
            };
            Controls.Add(_btnToggleDateMode);
            _btnToggleDateMode.BringToFront();

            _btnMobileQr = new ButtonEx
            {
                Name = "ButtonMobileQr",
                Location = new Point(1296, 72),
                Size = new Size(162, 90),
                BackColor = Color.FromArgb(15, 118, 110),
                ForeColor = Color.White,
                Font = new Font("メイリオ", 11.5F, FontStyle.Bold),
                FlatStyle = FlatStyle.Flat,
                CornerRadius = 10,
                Cursor = Cursors.Hand,
                Text = "スマホ\n打刻QR",
                UseVisualStyleBackColor = false
            };
            _btnMobileQr.FlatAppearance.BorderSize = 0;
            _btnMobileQr.Click += (s, e) =>
            {
                // Opens the dialog modally with the shared MobileLinkServer instance and disposes
                // it when it closes.
                using (var form = new FormMobileLinkHub(Classes.MobileLinkServer.Shared))
                {
                    form.ShowDialog(this);
                }

                // Records may have changed while the dialog was open, so rows, the list and the
                // calendars are reloaded for the same staff member.
                EnsureAttendanceRowsForDate(CurrentDate);
                SetStaffList(StaffID);
                ReadData();
            };
            Controls.Add(_btnMobileQr);
            _btnMobileQr.BringToFront();
        }

        private void UpdateDateModeToggleButton()
        {
            EnsureSelectedShiftBanner();
            // Guards against any of the three controls failing to exist.
            if (_btnToggleDateMode == null || _labelSelectedShiftBanner == null || _btnMobileQr == null)
            {
                return;
            }

            string systemDate = DateTime.Now.ToString("yyyyMMdd");
            string busDate = CommonProperties.CurrentDate;
            // True whenever a business date is set and differs from today, in either direction.
            // For example, business date 20240304 with system date 20240305 shows the toggle.
            bool isBizDayAhead = !string.IsNullOrWhiteSpace(busDate) && busDate != systemDate;

            // Without the toggle, the banner widens to 500 pixels and the QR button takes the
            // right-hand slot.
            if (!isBizDayAhead)
            {
                _btnToggleDateMode.Visible = false;
                _labelSelectedShiftBanner.Location = new Point(786, 72);
                _labelSelectedShiftBanner.Size = new Size(500, 90);
                _btnMobileQr.Location = new Point(1296, 72);
                _btnMobileQr.Size = new Size(162, 90);
                return;
            }

            // With the toggle, the banner shrinks to 346 pixels so the QR button and the toggle
            // fit beside it.
            _labelSelectedShiftBanner.Location = new Point(786, 72);
            _labelSelectedShiftBanner.Size = new Size(346, 90);
            _btnMobileQr.Location = new Point(1140, 72);
            _btnMobileQr.Size = new Size(148, 90);
            _btnToggleDateMode.Location = new Point(1296, 72);
            _btnToggleDateMode.Size = new Size(162, 90);
            _btnToggleDateMode.Visible = true;
            // The color and text describe the current mode and where the next click will switch
            // to.
            if (_useBusinessDateMode)
            {
                _btnToggleDateMode.BackColor = Color.FromArgb(180, 83, 9);
                _btnToggleDateMode.Text = $"営業日打刻中\n本日({systemDate.ToDateTime():MM/dd})へ";
            }
            else
            {
                _btnToggleDateMode.BackColor = Color.FromArgb(51, 65, 85);
                _btnToggleDateMode.Text = $"本日({systemDate.ToDateTime():MM/dd})\n営業日({busDate.ToDateTime():MM/dd})へ";
            }
        }

        private void UpdateSelectedShiftBanner()
        {
            EnsureSelectedShiftBanner();
            if (_labelSelectedShiftBanner == null)
            {
                return;
            }

            // With nobody selected the banner is blank.
            if (string.IsNullOrWhiteSpace(StaffID))
            {
                _labelSelectedShiftBanner.Text = string.Empty;
                return;
            }

            int sid = StaffID.ToInt32();
            var shift = GetShiftForStaff(sid);
            // Shows the working date as MM/dd, for example 03/05.
            string dayS = ResolveBusinessDate().ToDateTime().ToString("MM/dd");
            string n = StaffName ?? string.Empty;
            // Helpers get a suffix, with their shop name in it only when one is stored.
            if (_helperStaffMap.TryGetValue(sid, out string home))
            {
                n = string.IsNullOrWhiteSpace(home) ? n + "【応援】" : n + "【応援:" + home + "】";
            }

            const string nLabel = "さん";
            // The language picks the wording; any language other than the three handled falls
            // through to Japanese.
            var cur = AppLocalizer.CurrentLanguage;
            string dateMode = _useBusinessDateMode ? "営業日" : "本日";
            string dateModeZhTw = _useBusinessDateMode ? "營業日" : "今日";
            string dateModeZhCn = _useBusinessDateMode ? "营业日" : "今日";
            string dateModeEn = _useBusinessDateMode ? "Biz Date" : "Today";

            // No usable shift is shown as "not registered", in neutral colors.
            if (shift == null)
            {
                _labelSelectedShiftBanner.BackColor = Color.FromArgb(248, 249, 250);
                _labelSelectedShiftBanner.ForeColor = Color.FromArgb(51, 65, 85);
                if (cur == AppLanguage.ZhTw)
                {
                    _labelSelectedShiftBanner.Text = n + "  （" + dayS + " " + dateModeZhTw + "）\n今日排班：尚未登錄";
                }
                else if (cur == AppLanguage.ZhCn)
                {
                    _labelSelectedShiftBanner.Text = n + "  （" + dayS + " " + dateModeZhCn + "）\n今日排班：尚未录入";
                }
                else if (cur == AppLanguage.En)
                {
                    _labelSelectedShiftBanner.Text = n + "  (" + dayS + " " + dateModeEn + ")" + "\nToday's Shift: Not scheduled";
                }
                else
                {
                    _labelSelectedShiftBanner.Text =
                        n + " " + nLabel + " （" + dayS + " " + dateMode + "）\n本日の出勤予定：シフト未登録";
                }

                return;
            }

            // A day off is shown with muted colors and no time range.
            if (shift.IsOff)
            {
                _labelSelectedShiftBanner.BackColor = Color.FromArgb(241, 245, 249);
                _labelSelectedShiftBanner.ForeColor = Color.FromArgb(100, 116, 139);
                if (cur == AppLanguage.ZhTw)
                {
                    _labelSelectedShiftBanner.Text = n + "  （" + dayS + " " + dateModeZhTw + "）\n今日排班：公休";
                }
                else if (cur == AppLanguage.ZhCn)
                {
                    _labelSelectedShiftBanner.Text = n + "  （" + dayS + " " + dateModeZhCn + "）\n今日排班：公休";
                }
                else if (cur == AppLanguage.En)
                {
                    _labelSelectedShiftBanner.Text = n + "  (" + dayS + " " + dateModeEn + ")" + "\nToday's Shift: Day OFF";
                }
                else
                {
                    _labelSelectedShiftBanner.Text =
                        n + " " + nLabel + " （" + dayS + " " + dateMode + "）\n本日の出勤予定：本日休み（公休）";
                }

                return;
            }

            // The time range falls back to the shift text when there is no start time.
            string timeRange = FormatShiftTimeRange(shift);
            // The special shift type gets its own warm color and star prefix; any other working
            // shift is shown in green.
            if (shift.IsDohan)
            {
                _labelSelectedShiftBanner.BackColor = Color.FromArgb(255, 247, 237);
                _labelSelectedShiftBanner.ForeColor = Color.FromArgb(194, 65, 12);
                if (cur == AppLanguage.ZhTw)
                {
                    _labelSelectedShiftBanner.Text = n + "  （" + dayS + " " + dateModeZhTw + "）\n今日排班：★同伴 " + timeRange;
                }
                else if (cur == AppLanguage.ZhCn)
                {
                    _labelSelectedShiftBanner.Text = n + "  （" + dayS + " " + dateModeZhCn + "）\n今日排班：★同伴 " + timeRange;
                }
                else if (cur == AppLanguage.En)
                {
                    _labelSelectedShiftBanner.Text = n + "  (" + dayS + " " + dateModeEn + ")" + "\nToday's Shift: ★Dohan " + timeRange;
                }
                else
                {
                    _labelSelectedShiftBanner.Text =
                        n + " " + nLabel + " （" + dayS + " " + dateMode + "）\n本日の出勤予定：★同伴  " + timeRange;
                }
            }
            else
            {
                _labelSelectedShiftBanner.BackColor = Color.FromArgb(236, 253, 245);
                _labelSelectedShiftBanner.ForeColor = Color.FromArgb(6, 95, 70);
                if (cur == AppLanguage.ZhTw)
                {
                    _labelSelectedShiftBanner.Text = n + "  （" + dayS + " " + dateModeZhTw + "）\n今日排班：預定 " + timeRange;
                }
                else if (cur == AppLanguage.ZhCn)
                {
                    _labelSelectedShiftBanner.Text = n + "  （" + dayS + " " + dateModeZhCn + "）\n今日排班：预定 " + timeRange;
                }
                else if (cur == AppLanguage.En)
                {
                    _labelSelectedShiftBanner.Text = n + "  (" + dayS + " " + dateModeEn + ")" + "\nToday's Shift: " + timeRange;
                }
                else
                {
                    _labelSelectedShiftBanner.Text =
                        n + " " + nLabel + " （" + dayS + " " + dateMode + "）\n本日の出勤予定：" + timeRange;
                }
            }
        }

        /// <summary>
        /// Draws the whole STAFF_NAME cell by hand: background, selection strip, bottom border,
        /// then name, status and shift bands.
        /// </summary>
        private void DataGridView1_CellPainting(object sender, DataGridViewCellPaintingEventArgs e)
        {
            if (e.RowIndex < 0 || e.ColumnIndex < 0)
            {
                return;
            }

            // Only this column is visible, so every other column is left to default painting.
            if (!DataGridView1.Columns[e.ColumnIndex].Name.Equals("STAFF_NAME"))
            {
                return;
            }

            var row = DataGridView1.Rows[e.RowIndex];
            var staffId = row.Cells["STAFF_ID"].Value.ToString().ToInt32();
            var originalName = row.Cells["ORIGINAL_NAME"].Value.ToString();
            // Status comes from the bound DataRowView because the grid's STATUS column is not
            // bound. Without a bound row, status is treated as 0.
            var drv = row.DataBoundItem as DataRowView;
            int status = drv != null ? drv["STATUS"].ToString().ToInt32() : 0;
            var shift = GetShiftForStaff(staffId);
            // Selection follows StaffID, not the grid's own selected row.
            var isSelected = !string.IsNullOrEmpty(StaffID) && StaffID.ToInt32() == staffId;
            // A day-off look applies only while the person has not clocked in.
            var isOff = shift != null && shift.IsOff && status == 0;

            // Handled suppresses default painting, so nothing appears unless it is drawn below.
            e.Handled = true;
            var bounds = e.CellBounds;

            Color backColor;
            if (isSelected)
            {
                backColor = Color.FromArgb(227, 242, 253);
            }
            else if (isOff)
            {
                backColor = Color.FromArgb(243, 244, 246);
            }
            else
            {
                // Odd rows use Lavender to keep the alternating stripes that default painting
                // would otherwise give.
                backColor = (e.RowIndex % 2 == 1) ? Color.Lavender : Color.WhiteSmoke;
            }

            using (var bg = new SolidBrush(backColor))
            {
                e.Graphics.FillRectangle(bg, bounds);
            }

            if (isSelected)
            {
                using (var indicator = new SolidBrush(Color.FromArgb(29, 78, 216)))
                {
                    // A 6 pixel strip on the left edge marks the selected person.
                    e.Graphics.FillRectangle(indicator, bounds.Left, bounds.Top, 6, bounds.Height);
                }
            }

            using (var borderPen = new Pen(Color.FromArgb(215, 215, 220)))
            {
                e.Graphics.DrawLine(borderPen, bounds.Left, bounds.Bottom - 1, bounds.Right - 1, bounds.Bottom - 1);
            }

            var nameColor = isOff ? Color.FromArgb(130, 136, 145) : Color.FromArgb(15, 23, 42);
            // Text moves 2 pixels further right when selected, to clear the strip.
            int textX = isSelected ? bounds.Left + 12 : bounds.Left + 10;

            // The name band is 36 pixels tall, starting 8 pixels below the row top; its width
            // leaves 8 pixels of right margin.
            var nameRect = new Rectangle(textX, bounds.Top + 8, bounds.Width - (textX - bounds.Left) - 8, 36);
            var textFlags = TextFormatFlags.EndEllipsis | TextFormatFlags.NoPrefix | TextFormatFlags.VerticalCenter;
            using (var nameFont = new Font("メイリオ", 17, FontStyle.Bold))
            {
                TextRenderer.DrawText(e.Graphics, originalName, nameFont, nameRect, nameColor, textFlags);
            }

            string statusText = GetStatusLabel(status);
            Color statusColor;
            switch (status)
            {
                case 1:
                    statusColor = Color.FromArgb(29, 78, 216);
                    break;
                case 2:
                    statusColor = Color.FromArgb(220, 38, 38);
                    break;
                default:
                    statusColor = isOff ? Color.FromArgb(148, 163, 184) : Color.FromArgb(55, 65, 81);
                    break;
            }

            bool hasShift = shift != null;
            // With a shift, the status takes a 24 pixel band at 46 to leave room for the shift
            // line; without one, a 32 pixel band at 50 centres it in the space left.
            var statusRect = hasShift
                ? new Rectangle(textX, bounds.Top + 46, bounds.Width - (textX - bounds.Left) - 8, 24)
                : new Rectangle(textX, bounds.Top + 50, bounds.Width - (textX - bounds.Left) - 8, 32);
            using (var statusFont = new Font("メイリオ", 10.5F, FontStyle.Bold))
            {
                TextRenderer.DrawText(e.Graphics, statusText, statusFont, statusRect, statusColor, TextFormatFlags.NoPrefix | TextFormatFlags.VerticalCenter);
                // The helper badge is drawn right-aligned in the same band as the status, so a
                // long badge is cut with an ellipsis.
                if (_helperStaffMap.TryGetValue(staffId, out string helperHome))
                {
                    string helperBadge = string.IsNullOrWhiteSpace(helperHome) ? "【応援】" : ("【応援:" + helperHome + "】");
                    TextRenderer.DrawText(e.Graphics, helperBadge, statusFont, statusRect, Color.FromArgb(109, 40, 217), TextFormatFlags.EndEllipsis | TextFormatFlags.NoPrefix | TextFormatFlags.Right | TextFormatFlags.VerticalCenter);
                }
            }

            if (hasShift)
            {
                string shiftLine = FormatShiftLineForList(shift);
                // Day off is slate, the special shift orange, and any other shift teal.
                Color shiftColor = shift.IsOff
                    ? Color.FromArgb(148, 163, 184)
                    : (shift.IsDohan ? Color.FromArgb(194, 65, 12) : Color.FromArgb(15, 118, 110));
                // The shift band runs from 72 to 98 pixels below the row top, inside the 104 pixel
                // row.
                var shiftRect = new Rectangle(textX, bounds.Top + 72, bounds.Width - (textX - bounds.Left) - 8, 26);
                using (var shiftFont = new Font("メイリオ", 10.5F, shift.IsOff ? FontStyle.Regular : FontStyle.Bold))
                {
                    TextRenderer.DrawText(
                        e.Graphics,
                        shiftLine,
                        shiftFont,
                        shiftRect,
                        shiftColor,
                        TextFormatFlags.EndEllipsis | TextFormatFlags.NoPrefix | TextFormatFlags.VerticalCenter);
                }
            }
        }

        /// <summary>
        /// Status 1 and 2 get their own labels; 0 and any unknown value get the not-in label.
        /// </summary>
        private static string GetStatusLabel(int status)
        {
            AppLanguage lang = AppLocalizer.CurrentLanguage;
            switch (status)
            {
                case 1:
                    if (lang == AppLanguage.ZhTw || lang == AppLanguage.ZhCn)
                    {
                        return "【上班中】";
                    }

                    if (lang == AppLanguage.En)
                    {
                        return "[Working]";
                    }

                    return "【出勤中】";
                case 2:
                    if (lang == AppLanguage.ZhTw)
                    {
                        return "【已下班】";
                    }

                    if (lang == AppLanguage.ZhCn)
                    {
                        return "【已下班】";
                    }

                    if (lang == AppLanguage.En)
                    {
                        return "[Clocked Out]";
                    }

                    return "【退勤済】";
                default:
                    if (lang == AppLanguage.ZhTw || lang == AppLanguage.ZhCn)
                    {
                        return "【未上班】";
                    }

                    if (lang == AppLanguage.En)
                    {
                        return "[Not In]";
                    }

                    return "【未出勤】";
            }
        }

        /// <summary>
        /// Start and end give "18:00〜23:00", start alone gives "18:00〜", and no start gives the
        /// shift text, even when an end time exists.
        /// </summary>
        private static string FormatShiftTimeRange(ShiftTimeEntry shift)
        {
            if (shift == null)
            {
                return string.Empty;
            }

            if (!string.IsNullOrWhiteSpace(shift.StartTime))
            {
                if (!string.IsNullOrWhiteSpace(shift.EndTime))
                {
                    return shift.StartTime + "〜" + shift.EndTime;
                }

                return shift.StartTime + "〜";
            }

            return shift.ShiftText ?? string.Empty;
        }

        /// <summary>
        /// Returns an empty string for no shift, which callers treat as "leave out the shift line".
        /// </summary>
        private static string FormatShiftLineForList(ShiftTimeEntry shift)
        {
            if (shift == null)
            {
                return string.Empty;
            }

            var lang = AppLocalizer.CurrentLanguage;
            if (shift.IsOff)
            {
                if (lang == AppLanguage.ZhTw || lang == AppLanguage.ZhCn)
                {
                    return "今日公休";
                }

                if (lang == AppLanguage.En)
                {
                    return "Day OFF";
                }

                return "本日休み";
            }

            string range = FormatShiftTimeRange(shift);
            // The special shift keeps the same Japanese prefix in every language.
            if (shift.IsDohan)
            {
                return "★同伴 " + range;
            }

            if (lang == AppLanguage.ZhTw)
            {
                return "排班 " + range;
            }

            if (lang == AppLanguage.ZhCn)
            {
                return "排班 " + range;
            }

            if (lang == AppLanguage.En)
            {
                return "Shift " + range;
            }

            return "予定 " + range;
        }
        /// <summary>
        /// カレンダー生成
        /// </summary>
        private void CreateCalendar(bool IsFirstPart)
        {
            // Builds a recursive CTE that produces one row per day from the start date to the end
            // date, both included.
            var sqlSb = new StringBuilder();
            sqlSb.AppendLine("WITH RECURSIVE CALENDAR AS");
            sqlSb.AppendLine("(");
            // The placeholders sit inside SQL string literals, so they are filled by text
            // replacement below rather than bound as parameters.
            sqlSb.AppendLine(" SELECT DISTINCT DATE('@START_DATE') AS CALENDAR_DATE");
            sqlSb.AppendLine(" UNION ALL");
            sqlSb.AppendLine(" SELECT");
            sqlSb.AppendLine("  DATE(CALENDAR_DATE, '+1 DAY') AS CALENDAR_DATE");
            sqlSb.AppendLine(" FROM CALENDAR");
            // Recursion stops once the previous day reaches the end date, which makes the end date
            // the last row.
            sqlSb.AppendLine(" WHERE CALENDAR_DATE < DATE('@END_DATE')");
            sqlSb.AppendLine(")");
            sqlSb.AppendLine("SELECT");
            // %w yields 0 for Sunday through 6 for Saturday. ReDrawCalendarGridRow colors rows
            // from this value.
            sqlSb.AppendLine(" STRFTIME('%w', CALENDAR_DATE) AS WEEKDAY_ID,");
            sqlSb.AppendLine(" CALENDAR_DATE,");
            sqlSb.AppendLine(" CASE STRFTIME('%w', CALENDAR_DATE)");
            sqlSb.AppendLine(" WHEN '0' THEN '日'");
            sqlSb.AppendLine(" WHEN '1' THEN '月'");
            sqlSb.AppendLine(" WHEN '2' THEN '火'");
            sqlSb.AppendLine(" WHEN '3' THEN '水'");
            sqlSb.AppendLine(" WHEN '4' THEN '木'");
            sqlSb.AppendLine(" WHEN '5' THEN '金'");
            sqlSb.AppendLine(" WHEN '6' THEN '土'");
            sqlSb.AppendLine(" ELSE ''");
            sqlSb.AppendLine(" END AS WEEKDAY,");
            // Time columns start empty; ReadData fills them for the selected staff member.
            sqlSb.AppendLine(" '' AS ENTER_TIME,");
            sqlSb.AppendLine(" '' AS EXIT_TIME,");
            sqlSb.AppendLine(" '' AS ENTER_DATETIME,");
            sqlSb.AppendLine(" '' AS EXIT_DATETIME,");
            sqlSb.AppendLine(" '' AS TOTAL");
            sqlSb.AppendLine("FROM CALENDAR");

            var sql = sqlSb.ToString();

            if (IsFirstPart)
            {
                sql = sql.Replace("@START_DATE", CurrentDate.ToDateTime().BeginOfMonth().ToString("yyyy-MM-dd"));
                // Months with 31 days get 16 days in the first half; other months get 15.
                if (CurrentDate.ToDateTime().EndOfMonth().Day.Equals(31))
                {
                    // The day in the format string is literal text, so this always yields the 16th
                    // of the month, for example 2024-03-16.
                    sql = sql.Replace("@END_DATE", CurrentDate.ToDateTime().EndOfMonth().ToString("yyyy-MM-16"));
                }
                else
                {
                    sql = sql.Replace("@END_DATE", CurrentDate.ToDateTime().EndOfMonth().ToString("yyyy-MM-15"));
                }

                // Runs on the default connection, since the query needs no table.
                DataGridView2.DataSource = DataAccess.Select(sql);
                DataGridView2.Invalidate();
            }
            else
            {
                // Starts the second half right after the first: 17th for 31-day months, otherwise
                // 16th. For example, February 2024 splits into 1–15 and 16–29, and March into 1–16
                // and 17–31.
                if (CurrentDate.ToDateTime().EndOfMonth().Day.Equals(31))
                {
                    sql = sql.Replace("@START_DATE", CurrentDate.ToDateTime().BeginOfMonth().ToString("yyyy-MM-17"));
                }
                else
                {
                    sql = sql.Replace("@START_DATE", CurrentDate.ToDateTime().BeginOfMonth().ToString("yyyy-MM-16"));
                }

                sql = sql.Replace("@END_DATE", CurrentDate.ToDateTime().EndOfMonth().ToString("yyyy-MM-dd"));

                DataGridView3.DataSource = DataAccess.Select(sql);
                DataGridView3.Invalidate();
            }

            // Runs after each half is built. On the first call the second grid may still have no
            // source, which ReDrawCalendarGrid checks for.
            ReDrawCalendarGrid();
        }

        /// <summary>
        /// データ取得
        /// </summary>
        private void ReadData()
        {
            // 初期化
            foreach (DataGridViewRow dr in DataGridView2.Rows)
            {
                // Clears both halves first so values from the previous staff member never remain
                // on days that have no record.
                dr.Cells["ENTER_TIME1"].Value = string.Empty;
                dr.Cells["EXIT_TIME1"].Value = string.Empty;
                dr.Cells["ENTER_DATETIME1"].Value = string.Empty;
                dr.Cells["EXIT_DATETIME1"].Value = string.Empty;
                dr.Cells["TOTAL1"].Value = string.Empty;
            }
            foreach (DataGridViewRow dr in DataGridView3.Rows)
            {
                dr.Cells["ENTER_TIME2"].Value = string.Empty;
                dr.Cells["EXIT_TIME2"].Value = string.Empty;
                dr.Cells["ENTER_DATETIME2"].Value = string.Empty;
                dr.Cells["EXIT_DATETIME2"].Value = string.Empty;
                dr.Cells["TOTAL2"].Value = string.Empty;
            }

            // Matches the yyyyMM prefix of the stored yyyyMMdd dates, for example 202403.
            string sql = "SELECT * FROM T_ATTENDANCE_RECORD WHERE SUBSTR(DATE,1,6) = @YEAR_MONTH AND STAFF_ID = @STAFF_ID";
            var parameters = new List<SQLiteParameter>
            {
                DataAccess.CreateParameter("@YEAR_MONTH", CurrentDate.Substring(0, 6)),
                DataAccess.CreateParameter("@STAFF_ID", StaffID)
            };

            // Reads from the month file chosen by the business date, the same file UpdateData
            // writes to.
            string targetDB = GetTargetDatabaseName();

            foreach (DataRow dr in DataAccess.Select(sql, parameters, targetDB).Rows)
            {
                // Converts the stored yyyyMMdd date to the dashed form the calendar cells hold.
                var date = dr["DATE"].ToString().ToDateTime().ToString("yyyy-MM-dd");
                if (TryFindCalendarRow(date, out DataGridViewRow targetRow, out bool isFirstGrid))
                {
                    string part = isFirstGrid ? "1" : "2";
                    targetRow.Cells["ENTER_TIME" + part].Value = dr["ENTER_TIME"].ToString();
                    targetRow.Cells["EXIT_TIME" + part].Value = dr["EXIT_TIME"].ToString();
                    targetRow.Cells["ENTER_DATETIME" + part].Value = dr["ENTER_DATETIME"].ToString();
                    targetRow.Cells["EXIT_DATETIME" + part].Value = dr["EXIT_DATETIME"].ToString();
                    targetRow.Cells["TOTAL" + part].Value = dr["TOTAL"].ToString();

                    // Only the row for the working date decides which clock buttons are enabled.
                    // If that row is missing, the buttons keep their current state.
                    if (dr["DATE"].ToString().Equals(CurrentDate))
                    {
                        // No times enables clock-in, an entry alone enables clock-out, and both
                        // times disable both buttons. An exit time with no entry matches none of
                        // these and changes nothing.
                        if (string.IsNullOrEmpty(dr["ENTER_TIME"].ToString()) && string.IsNullOrEmpty(dr["EXIT_TIME"].ToString()))
                        {
                            ButtonEnter.Enabled = true;
                            ButtonExit.Enabled = false;
                        }
                        else if (!string.IsNullOrEmpty(dr["ENTER_TIME"].ToString()) && string.IsNullOrEmpty(dr["EXIT_TIME"].ToString()))
                        {
                            ButtonEnter.Enabled = false;
                            ButtonExit.Enabled = true;
                        }
                        else if (!string.IsNullOrEmpty(dr["ENTER_TIME"].ToString()) && !string.IsNullOrEmpty(dr["EXIT_TIME"].ToString()))
                        {
                            ButtonEnter.Enabled = false;
                            ButtonExit.Enabled = false;
                        }
                    }
                }
            }

            // Reapplies today's highlight and the weekend colors after the cell values change.
            ReDrawCalendarGrid();
        }

        /// <summary>
        /// カレンダー列を再描画
        /// </summary>
        private void ReDrawCalendarGrid()
        {
            var currentDate = CurrentDate.ToDateTime();
            // Days 1 to 15 (16 in 31-day months) are looked up in the first grid and later days in
            // the second. If no row matches, nothing is highlighted.
            if (currentDate.Day <= (currentDate.EndOfMonth().Day.Equals(31) ? 16 : 15))
            {
                var targetRow = DataGridView2.Rows.Cast<DataGridViewRow>().FirstOrDefault(r => r.Cells["CALENDAR_DATE1"].Value.Equals(CurrentDate.ToDateTime().ToString("yyyy-MM-dd")));
                if (targetRow != null)
                {
                    targetRow.Selected = true;
                    // Today's row gets a larger bold font and green time text so it stands out.
                    targetRow.DefaultCellStyle.Font = new Font("メイリオ", 26, FontStyle.Bold, GraphicsUnit.Point, 128);
                    targetRow.Cells["ENTER_TIME1"].Style.ForeColor = Color.DarkOliveGreen;
                    targetRow.Cells["EXIT_TIME1"].Style.ForeColor = Color.DarkOliveGreen;
                }
            }
            else
            {
                var targetRow = DataGridView3.Rows.Cast<DataGridViewRow>().FirstOrDefault(r => r.Cells["CALENDAR_DATE2"].Value.Equals(CurrentDate.ToDateTime().ToString("yyyy-MM-dd")));
                if (targetRow != null)
                {
                    targetRow.Selected = true;
                    targetRow.DefaultCellStyle.Font = new Font("メイリオ", 26, FontStyle.Bold, GraphicsUnit.Point, 128);
                    targetRow.Cells["ENTER_TIME2"].Style.ForeColor = Color.DarkOliveGreen;
                    targetRow.Cells["EXIT_TIME2"].Style.ForeColor = Color.DarkOliveGreen;
                }
            }

            // Every row of the first half gets its weekend coloring.
            foreach (DataRow dr in ((DataTable)DataGridView2.DataSource).Rows)
            {
                ReDrawCalendarGridRow(((DataTable)DataGridView2.DataSource).Rows.IndexOf(dr), dr["WEEKDAY_ID"].ToString().ToInt32(), true);
            }
            DataGridView2.Invalidate();

            // The second half may not be bound yet during the first CreateCalendar call.
            if (DataGridView3.DataSource == null)
            {
                return;
            }

            foreach (DataRow dr in ((DataTable)DataGridView3.DataSource).Rows)
            {
                ReDrawCalendarGridRow(((DataTable)DataGridView3.DataSource).Rows.IndexOf(dr), dr["WEEKDAY_ID"].ToString().ToInt32(), false);
            }
            DataGridView3.Invalidate();
        }

        /// <summary>
        /// カレンダー行を再描画
        /// </summary>
        private void ReDrawCalendarGridRow(int index, int weekdayid, bool IsFirstPart)
        {
            if (IsFirstPart)
            {
                // Selection color is cleared, so only weekends below get a tinted selection.
                DataGridView2.Rows[index].DefaultCellStyle.SelectionBackColor = Color.Transparent;
                // Saturday (6) gets lavender with blue text and Sunday (0) lavender-blush with red
                // text; weekdays keep the default style.
                switch (weekdayid)
                {
                    case 6:
                        DataGridView2.Rows[index].DefaultCellStyle.BackColor = Color.Lavender;
                        DataGridView2.Rows[index].DefaultCellStyle.SelectionBackColor = Color.Lavender;
                        DataGridView2.Rows[index].Cells["CALENDAR_DATE1"].Style.ForeColor = Color.Blue;
                        DataGridView2.Rows[index].Cells["CALENDAR_DATE1"].Style.SelectionForeColor = Color.Blue;
                        DataGridView2.Rows[index].Cells["WEEKDAY1"].Style.ForeColor = Color.Blue;
                        DataGridView2.Rows[index].Cells["WEEKDAY1"].Style.SelectionForeColor = Color.Blue;
                        break;
                    case 0:
                        DataGridView2.Rows[index].DefaultCellStyle.BackColor = Color.LavenderBlush;
                        DataGridView2.Rows[index].DefaultCellStyle.SelectionBackColor = Color.LavenderBlush;
                        DataGridView2.Rows[index].Cells["CALENDAR_DATE1"].Style.ForeColor = Color.Red;
                        DataGridView2.Rows[index].Cells["CALENDAR_DATE1"].Style.SelectionForeColor = Color.Red;
                        DataGridView2.Rows[index].Cells["WEEKDAY1"].Style.ForeColor = Color.Red;
                        DataGridView2.Rows[index].Cells["WEEKDAY1"].Style.SelectionForeColor = Color.Red;
                        break;
                }
            }
            else
            {
                DataGridView3.Rows[index].DefaultCellStyle.SelectionBackColor = Color.Transparent;
                switch (weekdayid)
                {
                    case 6:
                        DataGridView3.Rows[index].DefaultCellStyle.BackColor = Color.Lavender;
                        DataGridView3.Rows[index].DefaultCellStyle.SelectionBackColor = Color.Lavender;
                        DataGridView3.Rows[index].Cells["CALENDAR_DATE2"].Style.ForeColor = Color.Blue;
                        DataGridView3.Rows[index].Cells["CALENDAR_DATE2"].Style.SelectionForeColor = Color.Blue;
                        DataGridView3.Rows[index].Cells["WEEKDAY2"].Style.ForeColor = Color.Blue;
                        DataGridView3.Rows[index].Cells["WEEKDAY2"].Style.SelectionForeColor = Color.Blue;
                        break;
                    case 0:
                        DataGridView3.Rows[index].DefaultCellStyle.BackColor = Color.LavenderBlush;
                        DataGridView3.Rows[index].DefaultCellStyle.SelectionBackColor = Color.LavenderBlush;
                        DataGridView3.Rows[index].Cells["CALENDAR_DATE2"].Style.ForeColor = Color.Red;
                        DataGridView3.Rows[index].Cells["CALENDAR_DATE2"].Style.SelectionForeColor = Color.Red;
                        DataGridView3.Rows[index].Cells["WEEKDAY2"].Style.ForeColor = Color.Red;
                        DataGridView3.Rows[index].Cells["WEEKDAY2"].Style.SelectionForeColor = Color.Red;
                        break;
                }
            }
        }

        /// <summary>
        /// データ保存
        /// </summary>
        private void UpdateData()
        {
            var date = CurrentDate.ToDateTime().ToString("yyyy-MM-dd");
            // Without a calendar row for the working date, nothing is saved.
            if (!TryFindCalendarRow(date, out DataGridViewRow targetRow, out bool isFirstGrid))
            {
                return;
            }

            var targetDataTable = isFirstGrid ? (DataTable)DataGridView2.DataSource : (DataTable)DataGridView3.DataSource;
            string part = isFirstGrid ? "1" : "2";

            // 更新
            var sbSql = new StringBuilder();
            var parameters = new List<SQLiteParameter>();
            sbSql.AppendLine("UPDATE T_ATTENDANCE_RECORD");
            sbSql.AppendLine("SET");
            sbSql.AppendLine("ENTER_TIME = @ENTER_TIME,");
            sbSql.AppendLine("EXIT_TIME = @EXIT_TIME,");
            sbSql.AppendLine("ENTER_DATETIME = @ENTER_DATETIME,");
            sbSql.AppendLine("EXIT_DATETIME = @EXIT_DATETIME,");
            sbSql.AppendLine("TOTAL = @TOTAL");
            sbSql.AppendLine("WHERE STAFF_ID = @STAFF_ID");
            sbSql.AppendLine("AND DATE = @DATE");
            parameters.Add(DataAccess.CreateParameter("@STAFF_ID", StaffID));
            // The date is kept as yyyyMMdd, the same form EnsureAttendanceRowsForDate inserted, so
            // the WHERE clause matches that row.
            parameters.Add(DataAccess.CreateParameter("@DATE", CurrentDate));
            parameters.Add(DataAccess.CreateParameter("@ENTER_TIME", targetRow.Cells["ENTER_TIME" + part].Value));
            parameters.Add(DataAccess.CreateParameter("@EXIT_TIME", targetRow.Cells["EXIT_TIME" + part].Value));
            parameters.Add(DataAccess.CreateParameter("@ENTER_DATETIME", targetRow.Cells["ENTER_DATETIME" + part].Value));
            parameters.Add(DataAccess.CreateParameter("@EXIT_DATETIME", targetRow.Cells["EXIT_DATETIME" + part].Value));
            // Missing cells become empty strings, and an empty string on either side means no
            // total is computed.
            string startTime = targetRow.Cells["ENTER_DATETIME" + part].Value?.ToString() ?? string.Empty;
            string endTime = targetRow.Cells["EXIT_DATETIME" + part].Value?.ToString() ?? string.Empty;
            if (!string.IsNullOrEmpty(startTime) && !string.IsNullOrEmpty(endTime))
            {
                // Parses with the current culture, matching the DateTime.Now.ToString() values
                // written by the clock handlers.
                var dtStart = Convert.ToDateTime(startTime);
                var ts = Convert.ToDateTime(endTime) - dtStart;
                // A negative span, where exit is earlier than entry, is reported as 00:00.
                if (ts.TotalMinutes < 0)
                {
                    ts = TimeSpan.Zero;
                }

                // Hours come from TotalHours, so spans of a day or more keep growing past 24. For
                // example, entering at 18:00 and leaving at 02:30 the next day gives 08:30.
                int hours = (int)ts.TotalHours;
                string total = hours.ToString("00") + ":" + ts.Minutes.ToString("00");
                targetRow.Cells["TOTAL" + part].Value = total;
                parameters.Add(DataAccess.CreateParameter("@TOTAL", total));
            }
            else
            {
                // An empty total is stored while either time is missing.
                parameters.Add(DataAccess.CreateParameter("@TOTAL", string.Empty));
            }

            string targetDB = GetTargetDatabaseName();
            // Updates only the row for this staff member and working date, in the month file of
            // the business date.
            DataAccess.Execute(sbSql.ToString(), parameters, targetDB);

            // Marks the bound rows as unchanged after the save.
            targetDataTable.AcceptChanges();
            ReDrawCalendarGrid();
        }
        #endregion
    }
}
