using System;
using System.Drawing;
using System.Windows.Forms;
using ObtaFen.Net.Classes;
using ObtaFen.Net.Controls;

namespace ObtaFen.Net.Forms
{
    public partial class FormAttendanceRecord
    {
        private System.ComponentModel.IContainer components = null;
        private DataGridViewEx DataGridView1;
        private CheckBoxEx CheckBoxExAll;
        private ButtonEx ButtonExcel;
        private ButtonEx ButtonCancel;
        private ButtonEx ButtonSelectAll;
        private ButtonEx ButtonClearAll;
        private ComboBox ComboBoxTargetMonth;
        private DataGridViewCheckBoxColumn CheckedColumn;
        private DataGridViewTextBoxColumn ID;
        private DataGridViewTextBoxColumn NAME;
        private DataGridViewTextBoxColumn REAL_NAME;
        private DataGridViewTextBoxColumn STAFF_TYPE_TEXT;
        private DataGridViewTextBoxColumn WORK_DAYS;
        private DataGridViewTextBoxColumn WORK_HOURS;
        private WaitPanel WaitPanel1;
        private Panel HeaderPanel;
        private Panel HeaderAccent;
        private Label LabelTitle;
        private Label LabelSubtitle;
        private Panel ControlBarPanel;
        private Label LabelMonth;
        private Label LabelSelectionSummary;
        private Label FooterStatusLabel;

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.ComboBoxTargetMonth = new ComboBox();
            this.ButtonExcel = new ButtonEx();
            this.ButtonCancel = new ButtonEx();
            this.CheckBoxExAll = new CheckBoxEx();
            this.ButtonSelectAll = new ButtonEx();
            this.ButtonClearAll = new ButtonEx();
            this.DataGridView1 = new DataGridViewEx();
            this.CheckedColumn = new DataGridViewCheckBoxColumn();
            this.ID = new DataGridViewTextBoxColumn();
            this.NAME = new DataGridViewTextBoxColumn();
            this.REAL_NAME = new DataGridViewTextBoxColumn();
            this.STAFF_TYPE_TEXT = new DataGridViewTextBoxColumn();
            this.WORK_DAYS = new DataGridViewTextBoxColumn();
            this.WORK_HOURS = new DataGridViewTextBoxColumn();
            this.WaitPanel1 = new WaitPanel();
            this.HeaderPanel = new Panel();
            this.HeaderAccent = new Panel();
            this.LabelTitle = new Label();
            this.LabelSubtitle = new Label();
            this.ControlBarPanel = new Panel();
            this.LabelMonth = new Label();
            this.LabelSelectionSummary = new Label();
            this.FooterStatusLabel = new Label();

            ((System.ComponentModel.ISupportInitialize)(this.DataGridView1)).BeginInit();
            this.HeaderPanel.SuspendLayout();
            this.ControlBarPanel.SuspendLayout();
            this.SuspendLayout();

            // 
            // HeaderPanel
            // 
            this.HeaderPanel.BackColor = System.Drawing.Color.FromArgb(15, 23, 42);
            this.HeaderPanel.Dock = DockStyle.Top;
            this.HeaderPanel.Location = new Point(0, 0);
            this.HeaderPanel.Name = "HeaderPanel";
            this.HeaderPanel.Size = new Size(1120, 88);

            this.HeaderAccent.BackColor = System.Drawing.Color.FromArgb(37, 99, 235);
            this.HeaderAccent.Dock = DockStyle.Bottom;
            this.HeaderAccent.Height = 4;

            this.LabelTitle.Font = new System.Drawing.Font("Yu Gothic UI", 18F, System.Drawing.FontStyle.Bold);
            this.LabelTitle.ForeColor = System.Drawing.Color.White;
            this.LabelTitle.Location = new Point(24, 12);
            this.LabelTitle.Size = new Size(680, 36);
            this.LabelTitle.Text = "出勤簿 出力・月間勤怠ビュー";

            this.LabelSubtitle.Font = new System.Drawing.Font("Yu Gothic UI", 9.5F, System.Drawing.FontStyle.Regular);
            this.LabelSubtitle.ForeColor = System.Drawing.Color.FromArgb(148, 163, 184);
            this.LabelSubtitle.Location = new Point(26, 48);
            this.LabelSubtitle.Size = new Size(700, 22);
            this.LabelSubtitle.Text = "シフト予定・打刻時刻・応援（ヘルプ）所属を反映したA4縦1ページの綺麗なExcel出勤簿を出力します。";

            this.ButtonCancel.BackColor = System.Drawing.Color.FromArgb(71, 85, 105);
            this.ButtonCancel.Cursor = Cursors.Hand;
            this.ButtonCancel.FlatAppearance.BorderSize = 0;
            this.ButtonCancel.FlatStyle = FlatStyle.Flat;
            this.ButtonCancel.Font = new System.Drawing.Font("Yu Gothic UI", 11.5F, System.Drawing.FontStyle.Bold);
            this.ButtonCancel.ForeColor = System.Drawing.Color.White;
            this.ButtonCancel.Location = new Point(940, 20);
            this.ButtonCancel.Name = "ButtonCancel";
            this.ButtonCancel.Size = new Size(156, 46);
            this.ButtonCancel.Text = "戻 る";
            this.ButtonCancel.UseVisualStyleBackColor = false;
            this.ButtonCancel.Click += new System.EventHandler(this.ButtonCancel_Click);

            this.HeaderPanel.Controls.Add(this.LabelTitle);
            this.HeaderPanel.Controls.Add(this.LabelSubtitle);
            this.HeaderPanel.Controls.Add(this.ButtonCancel);
            this.HeaderPanel.Controls.Add(this.HeaderAccent);

            // 
            // ControlBarPanel
            // 
            this.ControlBarPanel.BackColor = System.Drawing.Color.White;
            this.ControlBarPanel.BorderStyle = BorderStyle.FixedSingle;
            this.ControlBarPanel.Location = new Point(22, 102);
            this.ControlBarPanel.Size = new Size(1076, 76);

            this.LabelMonth.Font = new System.Drawing.Font("Yu Gothic UI", 11.5F, System.Drawing.FontStyle.Bold);
            this.LabelMonth.ForeColor = System.Drawing.Color.FromArgb(30, 41, 59);
            this.LabelMonth.Location = new Point(16, 20);
            this.LabelMonth.Size = new Size(98, 36);
            this.LabelMonth.Text = "対象年月：";
            this.LabelMonth.TextAlign = ContentAlignment.MiddleLeft;

            this.ComboBoxTargetMonth.DropDownStyle = ComboBoxStyle.DropDownList;
            this.ComboBoxTargetMonth.Font = new System.Drawing.Font("Yu Gothic UI", 12F, System.Drawing.FontStyle.Bold);
            this.ComboBoxTargetMonth.FormattingEnabled = true;
            this.ComboBoxTargetMonth.Location = new Point(116, 20);
            this.ComboBoxTargetMonth.Name = "ComboBoxTargetMonth";
            this.ComboBoxTargetMonth.Size = new Size(164, 36);
            this.ComboBoxTargetMonth.SelectedIndexChanged += new System.EventHandler(this.ComboBoxTargetMonth_SelectedIndexChanged);

            this.ButtonSelectAll.BackColor = System.Drawing.Color.FromArgb(226, 232, 240);
            this.ButtonSelectAll.Cursor = Cursors.Hand;
            this.ButtonSelectAll.FlatAppearance.BorderSize = 0;
            this.ButtonSelectAll.FlatStyle = FlatStyle.Flat;
            this.ButtonSelectAll.Font = new System.Drawing.Font("Yu Gothic UI", 10F, System.Drawing.FontStyle.Bold);
            this.ButtonSelectAll.ForeColor = System.Drawing.Color.FromArgb(15, 23, 42);
            this.ButtonSelectAll.Location = new Point(296, 19);
            this.ButtonSelectAll.Size = new Size(96, 38);
            this.ButtonSelectAll.Text = "全選択";
            this.ButtonSelectAll.UseVisualStyleBackColor = false;
            this.ButtonSelectAll.Click += new System.EventHandler(this.ButtonSelectAll_Click);

            this.ButtonClearAll.BackColor = System.Drawing.Color.FromArgb(241, 245, 249);
            this.ButtonClearAll.Cursor = Cursors.Hand;
            this.ButtonClearAll.FlatAppearance.BorderSize = 0;
            this.ButtonClearAll.FlatStyle = FlatStyle.Flat;
            this.ButtonClearAll.Font = new System.Drawing.Font("Yu Gothic UI", 10F, System.Drawing.FontStyle.Bold);
            this.ButtonClearAll.ForeColor = System.Drawing.Color.FromArgb(71, 85, 105);
            this.ButtonClearAll.Location = new Point(400, 19);
            this.ButtonClearAll.Size = new Size(96, 38);
            this.ButtonClearAll.Text = "全解除";
            this.ButtonClearAll.UseVisualStyleBackColor = false;
            this.ButtonClearAll.Click += new System.EventHandler(this.ButtonClearAll_Click);

            this.CheckBoxExAll.AutoSize = false;
            this.CheckBoxExAll.BackColor = System.Drawing.Color.White;
            this.CheckBoxExAll.CheckAlign = ContentAlignment.MiddleLeft;
            this.CheckBoxExAll.Cursor = Cursors.Hand;
            this.CheckBoxExAll.Font = new System.Drawing.Font("Yu Gothic UI", 11F, System.Drawing.FontStyle.Bold);
            this.CheckBoxExAll.ForeColor = System.Drawing.Color.FromArgb(30, 41, 59);
            this.CheckBoxExAll.GlyphSize = 24;
            this.CheckBoxExAll.Location = new Point(512, 18);
            this.CheckBoxExAll.Name = "CheckBoxExAll";
            this.CheckBoxExAll.Size = new Size(184, 40);
            this.CheckBoxExAll.Text = "  全員一括出力";
            this.CheckBoxExAll.UseVisualStyleBackColor = false;
            this.CheckBoxExAll.CheckedChanged += new System.EventHandler(this.CheckBoxExAll_CheckedChanged);

            this.ButtonExcel.BackColor = System.Drawing.Color.FromArgb(21, 128, 61);
            this.ButtonExcel.Cursor = Cursors.Hand;
            this.ButtonExcel.FlatAppearance.BorderSize = 0;
            this.ButtonExcel.FlatStyle = FlatStyle.Flat;
            this.ButtonExcel.Font = new System.Drawing.Font("Yu Gothic UI", 12F, System.Drawing.FontStyle.Bold);
            this.ButtonExcel.ForeColor = System.Drawing.Color.White;
            this.ButtonExcel.Location = new Point(796, 13);
            this.ButtonExcel.Name = "ButtonExcel";
            this.ButtonExcel.Size = new Size(264, 50);
            this.ButtonExcel.Text = "A4出勤簿 Excel出力";
            this.ButtonExcel.UseVisualStyleBackColor = false;
            this.ButtonExcel.Click += new System.EventHandler(this.ButtonExcel_Click);

            this.ControlBarPanel.Controls.Add(this.LabelMonth);
            this.ControlBarPanel.Controls.Add(this.ComboBoxTargetMonth);
            this.ControlBarPanel.Controls.Add(this.ButtonSelectAll);
            this.ControlBarPanel.Controls.Add(this.ButtonClearAll);
            this.ControlBarPanel.Controls.Add(this.CheckBoxExAll);
            this.ControlBarPanel.Controls.Add(this.ButtonExcel);

            // 
            // DataGridView1
            // 
            this.DataGridView1.AllowUserToAddRows = false;
            this.DataGridView1.AllowUserToDeleteRows = false;
            this.DataGridView1.AllowUserToResizeRows = false;
            this.DataGridView1.AutoGenerateColumns = false;
            this.DataGridView1.BackgroundColor = System.Drawing.Color.White;
            this.DataGridView1.BorderStyle = BorderStyle.FixedSingle;
            this.DataGridView1.ColumnHeadersHeight = 46;
            this.DataGridView1.ColumnHeadersHeightSizeMode = DataGridViewColumnHeadersHeightSizeMode.DisableResizing;
            this.DataGridView1.Columns.AddRange(new DataGridViewColumn[] { this.CheckedColumn, this.ID, this.NAME, this.REAL_NAME, this.STAFF_TYPE_TEXT, this.WORK_DAYS, this.WORK_HOURS });
            this.DataGridView1.EnableHeadersVisualStyles = false;
            this.DataGridView1.GridColor = System.Drawing.Color.FromArgb(226, 232, 240);
            this.DataGridView1.Location = new Point(22, 190);
            this.DataGridView1.MultiSelect = false;
            this.DataGridView1.Name = "DataGridView1";
            this.DataGridView1.RowHeadersVisible = false;
            this.DataGridView1.RowTemplate.Height = 46;
            this.DataGridView1.SelectionMode = DataGridViewSelectionMode.FullRowSelect;
            this.DataGridView1.Size = new Size(1076, 534);
            this.DataGridView1.CellContentClick += new DataGridViewCellEventHandler(this.DataGridView1_CellContentClick);
            this.DataGridView1.CellValueChanged += new DataGridViewCellEventHandler(this.DataGridView1_CellValueChanged);
            this.DataGridView1.CurrentCellDirtyStateChanged += new System.EventHandler(this.DataGridView1_CurrentCellDirtyStateChanged);

            // DataGridView Columns
            this.CheckedColumn.DataPropertyName = "STATE";
            this.CheckedColumn.FalseValue = 0;
            this.CheckedColumn.HeaderText = "選択";
            this.CheckedColumn.Name = "CheckedColumn";
            this.CheckedColumn.TrueValue = 1;
            this.CheckedColumn.Width = 72;

            this.ID.DataPropertyName = "ID";
            this.ID.HeaderText = "ID";
            this.ID.Name = "ID";
            this.ID.ReadOnly = true;
            this.ID.Width = 72;

            this.NAME.DataPropertyName = "NAME";
            this.NAME.HeaderText = "源氏名";
            this.NAME.Name = "NAME";
            this.NAME.ReadOnly = true;
            this.NAME.Width = 220;

            this.REAL_NAME.DataPropertyName = "REAL_NAME";
            this.REAL_NAME.HeaderText = "本名";
            this.REAL_NAME.Name = "REAL_NAME";
            this.REAL_NAME.ReadOnly = true;
            this.REAL_NAME.Width = 200;

            this.STAFF_TYPE_TEXT.DataPropertyName = "STAFF_TYPE_TEXT";
            this.STAFF_TYPE_TEXT.HeaderText = "所属区分";
            this.STAFF_TYPE_TEXT.Name = "STAFF_TYPE_TEXT";
            this.STAFF_TYPE_TEXT.ReadOnly = true;
            this.STAFF_TYPE_TEXT.Width = 210;

            this.WORK_DAYS.DataPropertyName = "WORK_DAYS";
            this.WORK_DAYS.HeaderText = "出勤日数";
            this.WORK_DAYS.Name = "WORK_DAYS";
            this.WORK_DAYS.ReadOnly = true;
            this.WORK_DAYS.Width = 130;

            this.WORK_HOURS.DataPropertyName = "WORK_HOURS_TEXT";
            this.WORK_HOURS.HeaderText = "実働合計";
            this.WORK_HOURS.Name = "WORK_HOURS";
            this.WORK_HOURS.ReadOnly = true;
            this.WORK_HOURS.Width = 152;

            // 
            // LabelSelectionSummary
            // 
            this.LabelSelectionSummary.Font = new System.Drawing.Font("Yu Gothic UI", 10.5F, System.Drawing.FontStyle.Bold);
            this.LabelSelectionSummary.ForeColor = System.Drawing.Color.FromArgb(30, 64, 175);
            this.LabelSelectionSummary.Location = new Point(24, 734);
            this.LabelSelectionSummary.Size = new Size(420, 30);
            this.LabelSelectionSummary.TextAlign = ContentAlignment.MiddleLeft;
            this.LabelSelectionSummary.Text = "選択中：0名";

            this.FooterStatusLabel.Font = new System.Drawing.Font("Yu Gothic UI", 9.75F, System.Drawing.FontStyle.Regular);
            this.FooterStatusLabel.ForeColor = System.Drawing.Color.FromArgb(71, 85, 105);
            this.FooterStatusLabel.Location = new Point(450, 734);
            this.FooterStatusLabel.Size = new Size(646, 30);
            this.FooterStatusLabel.TextAlign = ContentAlignment.MiddleRight;
            this.FooterStatusLabel.Text = "出力先：デスクトップ\\出勤簿\\出勤簿_yyyyMM_<源氏名>.xlsx";

            // 
            // WaitPanel1
            // 
            this.WaitPanel1.BackColor = System.Drawing.Color.SlateGray;
            this.WaitPanel1.Font = new System.Drawing.Font("メイリオ", 12F);
            this.WaitPanel1.Location = new Point(340, 290);
            this.WaitPanel1.MessageText = "しばらくお待ちください";
            this.WaitPanel1.Name = "WaitPanel1";
            this.WaitPanel1.Size = new Size(441, 183);
            this.WaitPanel1.TitleText = "出力中";
            this.WaitPanel1.Visible = false;

            // 
            // Form
            // 
            this.AutoScaleMode = AutoScaleMode.None;
            this.BackColor = System.Drawing.Color.FromArgb(241, 245, 249);
            this.ClientSize = new Size(1120, 774);
            this.ControlBox = false;
            this.Controls.Add(this.WaitPanel1);
            this.Controls.Add(this.FooterStatusLabel);
            this.Controls.Add(this.LabelSelectionSummary);
            this.Controls.Add(this.DataGridView1);
            this.Controls.Add(this.ControlBarPanel);
            this.Controls.Add(this.HeaderPanel);
            this.DoubleBuffered = true;
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.Name = "FormAttendanceRecord";
            this.ShowInTaskbar = false;
            this.StartPosition = FormStartPosition.CenterScreen;

            ((System.ComponentModel.ISupportInitialize)(this.DataGridView1)).EndInit();
            this.HeaderPanel.ResumeLayout(false);
            this.ControlBarPanel.ResumeLayout(false);
            this.ResumeLayout(false);
        }
    }
}
