/*
 * Shows one day's reservations from M_RESERVATION in a grid and lets staff add, edit, check in,
 * cancel, reset or soft-delete them. The caller sets LabelDate, SelectDate and IsPastDate before
 * showing the form. Load then fills the grid through UpdateView, which reloads
 * reservationDetailDataTable and rebuilds every row via CreateReservationDetailList. Each status
 * button runs one UPDATE keyed by the current row's RESERVATION_ID and then calls UpdateView
 * again, while UpdateActionButtonStates keeps the buttons in step with the selected row's status
 * and the past-date flag. Checking in closes the form with DialogResult.Yes after filling
 * CustomerInfo and the CheckIn properties for the caller to read; Back closes with OK.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Data.SQLite;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Linq;
using System.Windows.Forms;
using ObtaFen.Net.Classes;
using ObtaFen.Net.Classes.Controls;
using ObtaFen.Net.Controls;
using PhoneNumbers;

namespace ObtaFen.Net.Forms
{
    /// <summary>
    /// Modal reservation list for a single date. The grid is filled row by row from
    /// reservationDetailDataTable rather than bound to it, so the table stays the source for
    /// columns the grid does not show.
    /// </summary>
    public class FormReservationDetailList : Form
    {
        /// <summary>
        /// Text shown in label1 on Load. It is only read there, so it must be set before the form
        /// is shown.
        /// </summary>
        private string labelDate;
        /// <summary>
        /// Date whose reservations are listed. It is formatted as yyyyMMdd both for the query and
        /// for FormReservation, so that format must match RESERVATION_DATE.
        /// </summary>
        private DateTime selectDate;
        /// <summary>
        /// Last result of UpdateView. It is looked up by RESERVATION_ID for the values the grid
        /// lacks, such as CAST_STAFF_ID, CAST_STAFF_NAME, MEMO and the raw phone number.
        /// </summary>
        private DataTable reservationDetailDataTable;

        /// <summary>
        /// Shared libphonenumber instance used only by FormatTel.
        /// </summary>
        private readonly PhoneNumberUtil phoneNumberUtil = PhoneNumberUtil.GetInstance();

        // ===== チェックイン結果（YESで閉じた時に呼び出し元が読む）=====
        public int CheckInHeadCount { get; set; } = 1;

        /// <summary>
        /// InitializeComponent must run first, because Initialize reads and resizes the designer's
        /// controls and columns and then adds the restore and delete buttons.
        /// </summary>
        public FormReservationDetailList()
        {
            InitializeComponent();
            Initialize();
            // Runs after Initialize, so the form already has its final 1460×920 client size when
            // this call is made.
            Functions.RoundedCornersForm(this);
        }

        public string LabelDate
        {
            set { labelDate = value; }
        }

        public DateTime SelectDate
        {
            set { selectDate = value; }
        }

        /// <summary>
        /// Read both on Load and on each selection change. When true it turns off every button
        /// except Back and blocks double-click editing.
        /// </summary>
        public bool IsPastDate { get; set; }

        public FormCustomerSelect.CustomerInfo CustomerInfo { get; set; }

        /// <summary>
        /// Cast staff carried over from the checked-in reservation. It is 0 with an empty name when
        /// the table has no such columns or no row matched.
        /// </summary>
        public int CheckInCastStaffId { get; set; }
        public string CheckInCastStaffName { get; set; } = string.Empty;


        #region イベントハンドラ
        private void FormReservationDetailList_Load(object sender, EventArgs e)
        {
            // Called before UpdateView so that its work on the reservation table comes before the
            // first SELECT from M_RESERVATION.
            ItemMasterMigration.EnsureReservationTable("");

            label1.Text = labelDate;

            // New bookings are only allowed for today or later; the row buttons stay off until a
            // row is selected.
            AddNewReservationButton.Enabled = !IsPastDate;

            // 操作ボタンは DataGridView 選択時に UpdateActionButtonStates で制御する
            VisitedButton.Enabled = false;
            ButtonCancel.Enabled = false;
            if (_btnRestore != null) _btnRestore.Enabled = false;
            if (_btnDelete != null) _btnDelete.Enabled = false;

            // Fills the grid and selects row 0, which in turn sets the row buttons through
            // UpdateActionButtonStates.
            UpdateView();

            AppLocalizer.Apply(this);
        }

        /// <summary>
        /// Opens FormReservation in new mode for selectDate and reloads the list only when that
        /// dialog returns OK.
        /// </summary>
        private void AddNewReservationButton_Click(object sender, EventArgs e)
        {
            using (var form = new FormReservation())
            {
                form.AddFlg = 0; // 新規
                form.CustomerId = 1; // 新規予約
                form.ReservateDate = selectDate.ToString("yyyyMMdd"); // 予約日
                
                var result = form.ShowDialog(this);

                if (result == DialogResult.OK)
                {
                    UpdateView();
                }
            }
        }
        /// <summary>
        /// Marks the selected reservation as visited (STATUS 1) and hands the check-in to the
        /// caller. The database is updated before CustomerInfo is built and the form closes, so the
        /// status is already written by the time the caller reacts to Yes.
        /// </summary>
        private void VisitedButton_Click(object sender, EventArgs e)
        {
            var row = DataGridView1.CurrentRow;
            if (row == null) return;

            if (FormMessageBox.Show("対象予約を来店済にしてPOS席へ反映します。\nよろしいですか？", MessageBoxIcon.Question) == DialogResult.Yes)
            {
                // Reads the ID from the hidden RESERVATION_ID1 column, which
                // CreateReservationDetailList fills from the table row.
                int id = Convert.ToInt32(row.Cells["RESERVATION_ID1"].Value);

                // 来店済みに更新
                DataAccess.Execute(
                    "UPDATE M_RESERVATION SET STATUS = 1 WHERE RESERVATION_ID = @ID",
                    new List<SQLiteParameter> { DataAccess.CreateParameter("@ID", id) },
                    CommonProperties.MasterDatabase);

                // 顧客情報を取得してCustomerInfoに設定
                int customerId = Convert.ToInt32(row.Cells["CUSTOMER_ID1"].Value);
                // These fallbacks are only used when no customer row is found. An empty name cell
                // becomes ご新規.
                string reservationName = row.Cells["NAME1"].Value?.ToString() ?? "ご新規";
                string reservationTel = row.Cells["TEL1"].Value?.ToString() ?? string.Empty;
                // A null cell counts as "1", and anything below 1 is raised to 1, so "0" gives a
                // head count of 1.
                int reservationHeadCount = Math.Max(1, Extensions.ToInt32(row.Cells["HEADCOUNT1"].Value?.ToString() ?? "1"));
                // Cast staff are not kept in grid cells, so they are read from the data table row
                // with the same ID. The Contains checks give 0 or an empty string when those
                // columns are absent.
                var reservationRow = reservationDetailDataTable.AsEnumerable()
                    .FirstOrDefault(r => Convert.ToInt32(r["RESERVATION_ID"]) == id);
                int reservationCastStaffId = reservationRow != null && reservationDetailDataTable.Columns.Contains("CAST_STAFF_ID")
                    ? Extensions.ToInt32(reservationRow["CAST_STAFF_ID"].ToString())
                    : 0;
                string reservationCastStaffName = reservationRow != null && reservationDetailDataTable.Columns.Contains("CAST_STAFF_NAME")
                    ? reservationRow["CAST_STAFF_NAME"]?.ToString() ?? string.Empty
                    : string.Empty;

                // Only customer IDs above 1 are looked up in M_CUSTOMER. For 1 or below an empty
                // table sends the code to the fallback branch that uses the reservation's own name
                // and phone.
                var customerData = customerId > 1
                    ? DataAccess.Select(
                        "SELECT * FROM M_CUSTOMER WHERE ID = @CUSTOMER_ID",
                        new List<SQLiteParameter> { DataAccess.CreateParameter("@CUSTOMER_ID", customerId) },
                        string.Empty)
                    : new DataTable();

                // A fresh object is built on every check-in, so nothing from an earlier call
                // carries over.
                CustomerInfo = new FormCustomerSelect.CustomerInfo();
                if (customerData.Rows.Count > 0)
                {
                    var custRow = customerData.Rows[0];
                    CustomerInfo.ID = Extensions.ToInt32(custRow["ID"].ToString());
                    CustomerInfo.NAME = custRow["NAME"]?.ToString() ?? reservationName;
                    CustomerInfo.COMPANY = custRow["COMPANY"]?.ToString() ?? string.Empty;
                    CustomerInfo.BIRTHDAY = custRow["BIRTHDAY"]?.ToString() ?? string.Empty;
                    CustomerInfo.TEL = custRow["TEL"]?.ToString() ?? reservationTel;
                    CustomerInfo.REMARKS = custRow["REMARKS"]?.ToString() ?? string.Empty;
                    CustomerInfo.LAST_VISIT = custRow["LAST_VISIT_DATE"]?.ToString() ?? string.Empty;
                }
                else
                {
                    // Falls back to customer ID 1, the same ID that AddNewReservationButton_Click
                    // gives a new booking, along with the name and phone from the grid row.
                    CustomerInfo.ID = 1;
                    CustomerInfo.NAME = reservationName;
                    CustomerInfo.TEL = reservationTel;
                    CustomerInfo.COMPANY = string.Empty;
                    CustomerInfo.BIRTHDAY = string.Empty;
                    CustomerInfo.REMARKS = string.Empty;
                    CustomerInfo.LAST_VISIT = string.Empty;
                }

                // These three values and CustomerInfo are what the caller reads after the Yes
                // result.
                CheckInHeadCount = reservationHeadCount;
                CheckInCastStaffId = reservationCastStaffId;
                CheckInCastStaffName = reservationCastStaffName;

                // DialogResult.Yesで閉じて呼び出し元にチェックイン処理を委譲
                DialogResult = DialogResult.Yes;
                // Closing here skips UpdateView, because the form's work ends with the check-in.
                Close();
            }
        }


        /// <summary>
        /// Sets STATUS to 2. The reload re-sorts by STATUS, so the row moves below the reservations
        /// that have not arrived and the selection resets to row 0.
        /// </summary>
        private void CancelButton_Click(object sender, EventArgs e)
        {
            var row = DataGridView1.CurrentRow;
            if (row == null) return;

            if (FormMessageBox.Show("対象予約をキャンセルにします。\nよろしいですか？", MessageBoxIcon.Question) == DialogResult.Yes)
            {
                int id = Convert.ToInt32(row.Cells["RESERVATION_ID1"].Value);

                // キャンセルに更新
                DataAccess.Execute(
                    "UPDATE M_RESERVATION SET STATUS = 2 WHERE RESERVATION_ID = @ID",
                    new List<SQLiteParameter> { DataAccess.CreateParameter("@ID", id) },
                    CommonProperties.MasterDatabase);

                UpdateView();
            }
        }

        /// <summary>
        /// Sets STATUS back to 0. The button is only enabled for rows whose status is not 0.
        /// </summary>
        private void RestoreStatusButton_Click(object sender, EventArgs e)
        {
            var row = DataGridView1.CurrentRow;
            if (row == null) return;

            if (FormMessageBox.Show("対象予約のステータスを「未到着」に戻します。\nよろしいですか？", MessageBoxIcon.Question) == DialogResult.Yes)
            {
                int id = Convert.ToInt32(row.Cells["RESERVATION_ID1"].Value);
                DataAccess.Execute(
                    "UPDATE M_RESERVATION SET STATUS = 0 WHERE RESERVATION_ID = @ID",
                    new List<SQLiteParameter> { DataAccess.CreateParameter("@ID", id) },
                    CommonProperties.MasterDatabase);

                UpdateView();
            }
        }

        /// <summary>
        /// Soft delete: DELETE_FLG 1 keeps the record but UpdateView's WHERE DELETE_FLG = 0 hides
        /// it. The confirmation names the guest from the NAME1 cell, which is empty when that cell
        /// is null.
        /// </summary>
        private void DeleteReservationButton_Click(object sender, EventArgs e)
        {
            var row = DataGridView1.CurrentRow;
            if (row == null) return;

            string reservationName = row.Cells["NAME1"].Value?.ToString() ?? string.Empty;

            if (FormMessageBox.Show("「" + reservationName + "様」の予約を削除します。\nよろしいですか？", MessageBoxIcon.Question) == DialogResult.Yes)
            {
                int id = Convert.ToInt32(row.Cells["RESERVATION_ID1"].Value);
                DataAccess.Execute(
                    "UPDATE M_RESERVATION SET DELETE_FLG = 1 WHERE RESERVATION_ID = @ID",
                    new List<SQLiteParameter> { DataAccess.CreateParameter("@ID", id) },
                    CommonProperties.MasterDatabase);

                UpdateView();
            }
        }

        /// <summary>
        /// OK tells the caller the list was only closed, as opposed to Yes from a check-in.
        /// </summary>
        private void BackButton_Click(object sender, EventArgs e)
        {
            DialogResult = DialogResult.OK;
            Close();
        }

        /// <summary>
        /// Clicks on the header row arrive with RowIndex -1 and are ignored. Any cell click
        /// refreshes the buttons for that row.
        /// </summary>
        private void DataGridView1_CellClick(object sender, DataGridViewCellEventArgs e)
        {
            if (e.RowIndex < 0) return;
            UpdateActionButtonStates(e.RowIndex);
        }

        /// <summary>
        /// With no valid row every row button is turned off. Otherwise the status rules apply: only
        /// not-arrived rows can be checked in or cancelled, only other statuses can be reset, and
        /// delete works for any status. A past date turns all of them off.
        /// </summary>
        private void UpdateActionButtonStates(int rowIndex)
        {
            if (rowIndex < 0 || rowIndex >= DataGridView1.Rows.Count)
            {
                VisitedButton.Enabled = false;
                ButtonCancel.Enabled = false;
                if (_btnRestore != null) _btnRestore.Enabled = false;
                if (_btnDelete != null) _btnDelete.Enabled = false;
                return;
            }

            // STATUS_ID1 holds the integer status written by CreateReservationDetailList, and
            // DBNull is read as 0. A status outside 0–2 still counts as non-zero here, so such a
            // row can be reset.
            int status = DataGridView1.Rows[rowIndex].Cells["STATUS_ID1"].Value is DBNull
                ? 0
                : Convert.ToInt32(DataGridView1.Rows[rowIndex].Cells["STATUS_ID1"].Value);

            VisitedButton.Enabled = !IsPastDate && status == 0;
            ButtonCancel.Enabled = !IsPastDate && status == 0;
            if (_btnRestore != null) _btnRestore.Enabled = !IsPastDate && status != 0;
            if (_btnDelete != null) _btnDelete.Enabled = !IsPastDate;
        }
        /// <summary>
        /// Opens FormReservation in edit mode (AddFlg 1) for the double-clicked row. The values
        /// come from the data table row matched by ID, not from the grid text. Past dates and
        /// header clicks return early.
        /// </summary>
        private void DataGridView1_CellDoubleClick(object sender, DataGridViewCellEventArgs e)
        {
            if (e.RowIndex < 0 || IsPastDate) return;
            object idVal = DataGridView1.Rows[e.RowIndex].Cells["RESERVATION_ID1"].Value;
            if (idVal == null) return;

            int targetId = Convert.ToInt32(idVal);
            var row = reservationDetailDataTable.AsEnumerable()
                .FirstOrDefault(r => Convert.ToInt32(r["RESERVATION_ID"]) == targetId);
            if (row == null) return;

            using (var form = new FormReservation())
            {
                form.AddFlg = 1;
                form.CustomerId = Extensions.ToInt32(row["CUSTOMER_ID"].ToString());
                form.ReservateId = targetId;
                form.ReservateDate = selectDate.ToString("yyyyMMdd");
                form.PrivateFlg = Extensions.ToInt32(row["PRIVATE_FLG"].ToString());
                form.CustomerName = row["CUSTOMER_NAME"]?.ToString() ?? string.Empty;
                // The phone is passed already formatted, the same as in the grid's TEL1 column.
                form.CustomerTel = FormatTel(row["CUSTOMER_TEL"]?.ToString() ?? string.Empty);
                form.StartTime = row["START_TIME"]?.ToString() ?? string.Empty;
                form.EndTime = row["END_TIME"]?.ToString() ?? string.Empty;
                form.HeadCount = row["HEADCOUNT"]?.ToString() ?? "1";
                // Missing CAST_STAFF_ID or MEMO columns give 0 or an empty string, so the form
                // still opens.
                form.CastStaffId = reservationDetailDataTable.Columns.Contains("CAST_STAFF_ID")
                    ? Extensions.ToInt32(row["CAST_STAFF_ID"].ToString()) : 0;
                form.Memo = reservationDetailDataTable.Columns.Contains("MEMO")
                    ? row["MEMO"]?.ToString() ?? string.Empty : string.Empty;

                if (form.ShowDialog(this) == DialogResult.OK)
                    UpdateView();
            }
        }

        /// <summary>
        /// Created in Initialize instead of the designer, which is why every use of these two
        /// buttons checks them for null.
        /// </summary>
        private Controls.ButtonEx _btnRestore;
        private Controls.ButtonEx _btnDelete;
        #endregion

        #region メソッド
        /// <summary>
        /// Runs after InitializeComponent and overrides its layout. It sets the grid's fonts and
        /// widths, adds the CAST1 and MEMO1 columns, and creates the bottom-left restore and delete
        /// buttons.
        /// </summary>
        private void Initialize()
        {
            // ── フォームサイズ: 1460 × 920 ──
            ClientSize = new Size(1460, 920);

            // ── TitleBar ──
            TitleBar1.Size = new Size(1460, 40);

            // ── 日付ラベル ──
            label1.Location = new Point(36, 62);
            label1.Size = new Size(460, 85);
            label1.TextAlign = ContentAlignment.MiddleLeft;

            // ── 上部ボタン: 新規予約 / 来店済 / キャンセル (h85, y=62) ──
            AddNewReservationButton.Location = new Point(784, 62);
            VisitedButton.Location = new Point(1004, 62);
            ButtonCancel.Location = new Point(1224, 62);

            // ── DataGridView ──
            DataGridView1.Location = new Point(36, 166);
            // The fixed columns add up to 185+220+190+86+150+175 = 1006 px. That leaves about 382
            // px of this 1388 px width for the filling MEMO1 column, which never shrinks below its
            // 220 px minimum.
            DataGridView1.Size = new Size(1388, 636);

            // ── 下部ボタン: 戻る ──
            BackButton.Location = new Point(1224, 820);
            BackButton.Size = new Size(200, 80);

            // Turns on double buffering for the grid, which is cleared and refilled on every
            // UpdateView.
            Functions.EnableDoubleBuffering(DataGridView1);

            // ── Header (h52) ──
            DataGridViewCellStyle headerStyle = new DataGridViewCellStyle();
            headerStyle.Alignment = DataGridViewContentAlignment.MiddleCenter;
            headerStyle.BackColor = Color.FromArgb(75, 75, 75);
            headerStyle.Font = new Font("メイリオ", 14F, FontStyle.Bold, GraphicsUnit.Point, ((byte)(128)));
            headerStyle.ForeColor = Color.WhiteSmoke;
            headerStyle.SelectionBackColor = Color.FromArgb(75, 75, 75);
            headerStyle.SelectionForeColor = Color.WhiteSmoke;
            headerStyle.WrapMode = DataGridViewTriState.False;
            DataGridView1.ColumnHeadersDefaultCellStyle = headerStyle;
            DataGridView1.ColumnHeadersHeight = 52;
            DataGridView1.ColumnHeadersHeightSizeMode = DataGridViewColumnHeadersHeightSizeMode.DisableResizing;

            // ── Row / Cell (Font 15, Bold) ──
            DataGridViewCellStyle cellStyle = new DataGridViewCellStyle();
            cellStyle.Alignment = DataGridViewContentAlignment.MiddleLeft;
            cellStyle.BackColor = SystemColors.Window;
            cellStyle.Font = new Font("メイリオ", 15F, FontStyle.Bold, GraphicsUnit.Point, ((byte)(128)));
            cellStyle.ForeColor = Color.Black;
            cellStyle.SelectionBackColor = Color.FromArgb(215, 232, 248);
            cellStyle.SelectionForeColor = Color.Black;
            cellStyle.WrapMode = DataGridViewTriState.False;
            DataGridView1.DefaultCellStyle = cellStyle;

            // Design側の列名に合わせてヘッダー/幅を設定
            DataGridView1.Columns["TIME1"].HeaderText = "時間";
            DataGridView1.Columns["NAME1"].HeaderText = "お客様名";
            DataGridView1.Columns["TEL1"].HeaderText = "電話番号";
            DataGridView1.Columns["HEADCOUNT1"].HeaderText = "人数";
            DataGridView1.Columns["STATUS1"].HeaderText = "ステータス";
            DataGridView1.Columns["TIME1"].Width = 185;
            DataGridView1.Columns["NAME1"].Width = 220;
            DataGridView1.Columns["TEL1"].Width = 190;
            DataGridView1.Columns["HEADCOUNT1"].Width = 86;
            DataGridView1.Columns["STATUS1"].Width = 150;

            DataGridView1.Columns["TIME1"].DefaultCellStyle.Font = new Font("メイリオ", 14.5F, FontStyle.Bold);
            DataGridView1.Columns["NAME1"].DefaultCellStyle.Font = new Font("メイリオ", 15F, FontStyle.Bold);
            DataGridView1.Columns["TEL1"].DefaultCellStyle.Font = new Font("メイリオ", 13.5F, FontStyle.Bold);
            DataGridView1.Columns["HEADCOUNT1"].DefaultCellStyle.Font = new Font("メイリオ", 14.5F, FontStyle.Bold);
            DataGridView1.Columns["STATUS1"].DefaultCellStyle.Font = new Font("メイリオ", 14F, FontStyle.Bold);

            // The Contains checks add each column only once. CreateReservationDetailList checks
            // for the same names before writing to them.
            if (!DataGridView1.Columns.Contains("CAST1"))
            {
                DataGridView1.Columns.Add(new DataGridViewTextBoxColumn()
                {
                    Name = "CAST1",
                    HeaderText = "担当キャスト",
                    Width = 175,
                    ReadOnly = true,
                    Resizable = DataGridViewTriState.False,
                    SortMode = DataGridViewColumnSortMode.NotSortable,
                    DefaultCellStyle = new DataGridViewCellStyle
                    {
                        Alignment = DataGridViewContentAlignment.MiddleCenter,
                        Font = new Font("メイリオ", 14F, FontStyle.Bold)
                    }
                });
            }
            if (!DataGridView1.Columns.Contains("MEMO1"))
            {
                DataGridView1.Columns.Add(new DataGridViewTextBoxColumn()
                {
                    Name = "MEMO1",
                    HeaderText = "備考",
                    AutoSizeMode = DataGridViewAutoSizeColumnMode.Fill,
                    MinimumWidth = 220,
                    ReadOnly = true,
                    Resizable = DataGridViewTriState.False,
                    SortMode = DataGridViewColumnSortMode.NotSortable,
                    DefaultCellStyle = new DataGridViewCellStyle
                    {
                        Alignment = DataGridViewContentAlignment.MiddleLeft,
                        Font = new Font("メイリオ", 13F, FontStyle.Bold)
                    }
                });
            }

            // ── 未到着に戻すボタン（緑） ──
            _btnRestore = new Controls.ButtonEx
            {
                Text = "未到着に戻す",
                Location = new Point(36, 820),
                Size = new Size(220, 80),
                BackColor = Color.FromArgb(56, 138, 96),
                ForeColor = Color.WhiteSmoke,
                FlatStyle = FlatStyle.Flat,
                Font = new Font("メイリオ", 14.25F, FontStyle.Bold),
                Cursor = Cursors.Hand,
                UseVisualStyleBackColor = false,
                Enabled = false
            };
            _btnRestore.FlatAppearance.BorderSize = 0;
            _btnRestore.FlatAppearance.MouseDownBackColor = Color.FromArgb(40, 110, 74);
            _btnRestore.Click += RestoreStatusButton_Click;
            // Added straight to Controls with its Click wired here. It starts disabled until a row
            // is selected.
            this.Controls.Add(_btnRestore);

            _btnDelete = new Controls.ButtonEx
            {
                Text = "予 約 削 除",
                Location = new Point(276, 820),
                Size = new Size(200, 80),
                BackColor = Color.FromArgb(180, 70, 70),
                ForeColor = Color.WhiteSmoke,
                FlatStyle = FlatStyle.Flat,
                Font = new Font("メイリオ", 14.25F, FontStyle.Bold),
                Cursor = Cursors.Hand,
                UseVisualStyleBackColor = false,
                Enabled = false
            };
            _btnDelete.FlatAppearance.BorderSize = 0;
            _btnDelete.FlatAppearance.MouseDownBackColor = Color.FromArgb(150, 50, 50);
            _btnDelete.Click += DeleteReservationButton_Click;
            this.Controls.Add(_btnDelete);
        }

        /// <summary>
        /// Appends one grid row per table row, in the table's order: status, then start time, then
        /// ID. The caller must clear the grid first. Afterwards row 0 is selected, or every button
        /// is disabled when there are no rows.
        /// </summary>
        private void CreateReservationDetailList()
        {
            foreach (DataRow row in reservationDetailDataTable.Rows)
            {
                int rowIndex = DataGridView1.Rows.Add();
                DataGridViewRow gridRow = DataGridView1.Rows[rowIndex];

                gridRow.Cells["RESERVATION_ID1"].Value = row["RESERVATION_ID"];
                gridRow.Cells["CUSTOMER_ID1"].Value = row["CUSTOMER_ID"];

                string start = FormReservationCalendar.FormatTimeString(row["START_TIME"]?.ToString());
                string end = FormReservationCalendar.FormatTimeString(row["END_TIME"]?.ToString());
                // An empty formatted end time shows only the start. Otherwise the start and end
                // are joined with ～.
                gridRow.Cells["TIME1"].Value = string.IsNullOrEmpty(end) ? start : start + "～" + end;
                gridRow.Cells["NAME1"].Value = row["CUSTOMER_NAME"]?.ToString() ?? string.Empty;
                gridRow.Cells["TEL1"].Value = FormatTel(row["CUSTOMER_TEL"]?.ToString() ?? string.Empty);
                gridRow.Cells["HEADCOUNT1"].Value = row["HEADCOUNT"];

                // Maps 0, 1 and 2 to the localized 未到着, 来店済 and キャンセル in orange, green and red.
                // Any other value leaves STATUS1 blank, but the number is still stored in
                // STATUS_ID1.
                int statusVal = row["STATUS"] is DBNull ? 0 : Convert.ToInt32(row["STATUS"]);
                switch (statusVal)
                {
                    case 0:
                        gridRow.Cells["STATUS1"].Value = AppLocalizer.T("未到着");
                        gridRow.Cells["STATUS1"].Style.ForeColor = Color.DarkOrange;
                        break;
                    case 1:
                        gridRow.Cells["STATUS1"].Value = AppLocalizer.T("来店済");
                        gridRow.Cells["STATUS1"].Style.ForeColor = Color.SeaGreen;
                        break;
                    case 2:
                        gridRow.Cells["STATUS1"].Value = AppLocalizer.T("キャンセル");
                        gridRow.Cells["STATUS1"].Style.ForeColor = Color.Crimson;
                        break;
                }
                gridRow.Cells["STATUS_ID1"].Value = statusVal;

                gridRow.Cells["PRIVATE_FLG"].Value = row["PRIVATE_FLG"];
                if (DataGridView1.Columns.Contains("CAST1"))
                    gridRow.Cells["CAST1"].Value = reservationDetailDataTable.Columns.Contains("CAST_STAFF_NAME") ? row["CAST_STAFF_NAME"]?.ToString() ?? string.Empty : string.Empty;
                if (DataGridView1.Columns.Contains("MEMO1"))
                {
                    // A PRIVATE_FLG of 1 puts 【貸切】 in front of the memo, so the memo 窓側 is shown
                    // as 【貸切】窓側.
                    string privatePrefix = Convert.ToInt32(row["PRIVATE_FLG"]) == 1 ? "【貸切】" : "";
                    string memo = reservationDetailDataTable.Columns.Contains("MEMO") ? row["MEMO"]?.ToString() ?? string.Empty : string.Empty;
                    gridRow.Cells["MEMO1"].Value = privatePrefix + memo;
                }
            }

            // 初期選択
            if (DataGridView1.Rows.Count > 0)
            {
                DataGridView1.Rows[0].Selected = true;
                // Updates the buttons for the preselected row, since setting Selected does not
                // raise CellClick.
                UpdateActionButtonStates(0);
            }
            else
            {
                UpdateActionButtonStates(-1);
            }
        }

        /// <summary>
        /// Parses the number as Japanese and returns it in national format, so 0312345678 becomes
        /// 03-1234-5678. Blank input, or input that throws NumberParseException, is returned
        /// unchanged.
        /// </summary>
        private string FormatTel(string tel)
        {
            string formatted = tel;
            try
            {
                if (!string.IsNullOrWhiteSpace(tel))
                {
                    PhoneNumber number = phoneNumberUtil.Parse(tel, "JP");
                    formatted = phoneNumberUtil.Format(number, PhoneNumberFormat.NATIONAL);
                }
            }
            catch (NumberParseException)
            {
            }
            return formatted;
        }

        // 表示を更新
        private void UpdateView()
        {
            // Rows not yet arrived (STATUS 0) come first. Within a status they are ordered by
            // START_TIME, and RESERVATION_ID breaks ties so the order stays stable.
            var sql = "SELECT * FROM M_RESERVATION WHERE DELETE_FLG = 0 AND RESERVATION_DATE = @RESERVATION_DATE ORDER BY STATUS ASC, START_TIME ASC, RESERVATION_ID ASC";
            var parameters = new List<SQLiteParameter>();
            parameters.Add(DataAccess.CreateParameter("@RESERVATION_DATE", selectDate.ToString("yyyyMMdd")));

            // A null result becomes an empty table, so the Rows.Count check and later lookups
            // still work.
            reservationDetailDataTable = DataAccess.Select(sql, parameters, CommonProperties.MasterDatabase) ?? new DataTable();
            // Old rows are cleared before the empty-day check, so a day left with no reservations
            // shows an empty grid and disabled buttons.
            DataGridView1.Rows.Clear();
            if (reservationDetailDataTable.Rows.Count == 0)
            {
                UpdateActionButtonStates(-1);
                return;
            }
            CreateReservationDetailList();
        }
        #endregion

        #region フォーム内のコントロールの宣言
        private System.ComponentModel.IContainer components = null;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Designer layout. Initialize later overrides its widths, fonts and header style. The TIME
        /// through STATUS columns are created here but never added to the grid; only the columns
        /// added through AddRange and Initialize are shown.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(FormReservationDetailList));
            DataGridViewCellStyle dataGridViewCellStyle4 = new DataGridViewCellStyle();
            DataGridViewCellStyle dataGridViewCellStyle5 = new DataGridViewCellStyle();
            DataGridViewCellStyle dataGridViewCellStyle6 = new DataGridViewCellStyle();
            DataGridViewCellStyle dataGridViewCellStyle1 = new DataGridViewCellStyle();
            DataGridViewCellStyle dataGridViewCellStyle2 = new DataGridViewCellStyle();
            DataGridViewCellStyle dataGridViewCellStyle7 = new DataGridViewCellStyle();
            DataGridViewCellStyle dataGridViewCellStyle8 = new DataGridViewCellStyle();
            DataGridViewCellStyle dataGridViewCellStyle9 = new DataGridViewCellStyle();
            DataGridViewCellStyle dataGridViewCellStyle10 = new DataGridViewCellStyle();
            DataGridViewCellStyle dataGridViewCellStyle11 = new DataGridViewCellStyle();
            DataGridViewCellStyle dataGridViewCellStyle12 = new DataGridViewCellStyle();
            DataGridViewCellStyle dataGridViewCellStyle13 = new DataGridViewCellStyle();
            DataGridViewCellStyle dataGridViewCellStyle14 = new DataGridViewCellStyle();
            DataGridViewCellStyle dataGridViewCellStyle15 = new DataGridViewCellStyle();
            this.label1 = new System.Windows.Forms.Label();
            this.AddNewReservationButton = new ObtaFen.Net.Controls.ButtonEx();
            this.VisitedButton = new ObtaFen.Net.Controls.ButtonEx();
            this.ButtonCancel = new ObtaFen.Net.Controls.ButtonEx();
            this.BackButton = new ObtaFen.Net.Controls.ButtonEx();
            this.TitleBar1 = new ObtaFen.Net.Classes.Controls.TitleBar();
            this.TIME = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.CUSTOMER_NAME = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.CUSTOMER_TEL = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.HEADCOUNT = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.STATUS = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.DataGridView1 = new ObtaFen.Net.Controls.DataGridViewEx();
            this.TIME1 = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.NAME1 = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.TEL1 = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.HEADCOUNT1 = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.STATUS1 = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.RESERVATION_ID1 = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.CUSTOMER_ID1 = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.STATUS_ID1 = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.PRIVATE_FLG = new System.Windows.Forms.DataGridViewTextBoxColumn();
            ((System.ComponentModel.ISupportInitialize)(this.DataGridView1)).BeginInit();
            this.SuspendLayout();
            // 
            // label1
            // 
            this.label1.Font = new System.Drawing.Font("メイリオ", 22F, System.Drawing.FontStyle.Bold);
            this.label1.Location = new System.Drawing.Point(36, 62);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(460, 85);
            this.label1.TabIndex = 85;
            this.label1.Text = "9999年99月99日(?)";
            this.label1.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // AddNewReservationButton
            // 
            this.AddNewReservationButton.BackColor = System.Drawing.Color.DimGray;
            this.AddNewReservationButton.FlatAppearance.BorderColor = System.Drawing.Color.FromArgb(((int)(((byte)(128)))), ((int)(((byte)(128)))), ((int)(((byte)(255)))));
            this.AddNewReservationButton.FlatAppearance.BorderSize = 0;
            this.AddNewReservationButton.FlatAppearance.MouseDownBackColor = System.Drawing.Color.FromArgb(((int)(((byte)(192)))), ((int)(((byte)(192)))), ((int)(((byte)(255)))));
            this.AddNewReservationButton.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.AddNewReservationButton.Font = new System.Drawing.Font("メイリオ", 14.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(128)));
            this.AddNewReservationButton.ForeColor = System.Drawing.Color.WhiteSmoke;
            this.AddNewReservationButton.Image = ((System.Drawing.Image)(resources.GetObject("AddNewReservationButton.Image")));
            this.AddNewReservationButton.ImageAlign = System.Drawing.ContentAlignment.TopCenter;
            this.AddNewReservationButton.Location = new System.Drawing.Point(784, 62);
            this.AddNewReservationButton.Name = "AddNewReservationButton";
            this.AddNewReservationButton.Size = new System.Drawing.Size(200, 85);
            this.AddNewReservationButton.TabIndex = 84;
            this.AddNewReservationButton.Text = "新 規 予 約";
            this.AddNewReservationButton.TextAlign = System.Drawing.ContentAlignment.BottomCenter;
            this.AddNewReservationButton.UseVisualStyleBackColor = false;
            this.AddNewReservationButton.Click += new System.EventHandler(this.AddNewReservationButton_Click);
            // 
            // VisitedButton
            // 
            this.VisitedButton.BackColor = System.Drawing.Color.DimGray;
            this.VisitedButton.FlatAppearance.BorderColor = System.Drawing.Color.FromArgb(((int)(((byte)(128)))), ((int)(((byte)(128)))), ((int)(((byte)(255)))));
            this.VisitedButton.FlatAppearance.BorderSize = 0;
            this.VisitedButton.FlatAppearance.MouseDownBackColor = System.Drawing.Color.FromArgb(((int)(((byte)(192)))), ((int)(((byte)(192)))), ((int)(((byte)(255)))));
            this.VisitedButton.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.VisitedButton.Font = new System.Drawing.Font("メイリオ", 14.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(128)));
            this.VisitedButton.ForeColor = System.Drawing.Color.WhiteSmoke;
            this.VisitedButton.Image = ((System.Drawing.Image)(resources.GetObject("VisitedButton.Image")));
            this.VisitedButton.ImageAlign = System.Drawing.ContentAlignment.TopCenter;
            this.VisitedButton.Location = new System.Drawing.Point(1004, 62);
            this.VisitedButton.Name = "VisitedButton";
            this.VisitedButton.Size = new System.Drawing.Size(200, 85);
            this.VisitedButton.TabIndex = 84;
            this.VisitedButton.Text = "来 店 済";
            this.VisitedButton.TextAlign = System.Drawing.ContentAlignment.BottomCenter;
            this.VisitedButton.UseVisualStyleBackColor = false;
            this.VisitedButton.Click += new System.EventHandler(this.VisitedButton_Click);
            // 
            // ButtonCancel
            // 
            this.ButtonCancel.BackColor = System.Drawing.Color.DimGray;
            this.ButtonCancel.FlatAppearance.BorderColor = System.Drawing.Color.FromArgb(((int)(((byte)(128)))), ((int)(((byte)(128)))), ((int)(((byte)(255)))));
            this.ButtonCancel.FlatAppearance.BorderSize = 0;
            this.ButtonCancel.FlatAppearance.MouseDownBackColor = System.Drawing.Color.FromArgb(((int)(((byte)(192)))), ((int)(((byte)(192)))), ((int)(((byte)(255)))));
            this.ButtonCancel.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.ButtonCancel.Font = new System.Drawing.Font("メイリオ", 14.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(128)));
            this.ButtonCancel.ForeColor = System.Drawing.Color.WhiteSmoke;
            this.ButtonCancel.Image = ((System.Drawing.Image)(resources.GetObject("ButtonCancel.Image")));
            this.ButtonCancel.ImageAlign = System.Drawing.ContentAlignment.TopCenter;
            this.ButtonCancel.Location = new System.Drawing.Point(1224, 62);
            this.ButtonCancel.Name = "ButtonCancel";
            this.ButtonCancel.Size = new System.Drawing.Size(200, 85);
            this.ButtonCancel.TabIndex = 84;
            this.ButtonCancel.Text = "キ ャ ン セ ル";
            this.ButtonCancel.TextAlign = System.Drawing.ContentAlignment.BottomCenter;
            this.ButtonCancel.UseVisualStyleBackColor = false;
            this.ButtonCancel.Click += new System.EventHandler(this.CancelButton_Click);
            // 
            // BackButton
            // 
            this.BackButton.BackColor = System.Drawing.Color.DimGray;
            this.BackButton.FlatAppearance.BorderColor = System.Drawing.Color.FromArgb(((int)(((byte)(128)))), ((int)(((byte)(128)))), ((int)(((byte)(255)))));
            this.BackButton.FlatAppearance.BorderSize = 0;
            this.BackButton.FlatAppearance.MouseDownBackColor = System.Drawing.Color.FromArgb(((int)(((byte)(192)))), ((int)(((byte)(192)))), ((int)(((byte)(255)))));
            this.BackButton.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.BackButton.Font = new System.Drawing.Font("メイリオ", 14.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(128)));
            this.BackButton.ForeColor = System.Drawing.Color.WhiteSmoke;
            this.BackButton.Image = ((System.Drawing.Image)(resources.GetObject("BackButton.Image")));
            this.BackButton.ImageAlign = System.Drawing.ContentAlignment.TopCenter;
            this.BackButton.Location = new System.Drawing.Point(1224, 820);
            this.BackButton.Name = "BackButton";
            this.BackButton.Size = new System.Drawing.Size(200, 80);
            this.BackButton.TabIndex = 83;
            this.BackButton.Text = "戻 る";
            this.BackButton.TextAlign = System.Drawing.ContentAlignment.BottomCenter;
            this.BackButton.UseVisualStyleBackColor = false;
            this.BackButton.Click += new System.EventHandler(this.BackButton_Click);
            // 
            // TitleBar1
            // 
            this.TitleBar1.BackColor = System.Drawing.Color.Black;
            this.TitleBar1.CloseVisible = false;
            this.TitleBar1.Dock = System.Windows.Forms.DockStyle.Top;
            this.TitleBar1.Icon = ((System.Drawing.Image)(resources.GetObject("TitleBar1.Icon")));
            this.TitleBar1.Location = new System.Drawing.Point(0, 0);
            this.TitleBar1.Name = "TitleBar1";
            this.TitleBar1.Padding = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.TitleBar1.Size = new System.Drawing.Size(1460, 40);
            this.TitleBar1.SwitchOn = false;
            this.TitleBar1.TabIndex = 1;
            this.TitleBar1.TilteColor = System.Drawing.Color.Black;
            this.TitleBar1.TilteForeColor = System.Drawing.Color.WhiteSmoke;
            this.TitleBar1.TimeVisible = false;
            this.TitleBar1.Title = "予約明細一覧";
            this.TitleBar1.ZoomVisible = false;
            // 
            // TIME
            // 
            this.TIME.DataPropertyName = "TIME";
            dataGridViewCellStyle4.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleCenter;
            this.TIME.DefaultCellStyle = dataGridViewCellStyle4;
            this.TIME.HeaderText = "時間";
            this.TIME.Name = "TIME";
            this.TIME.ReadOnly = true;
            this.TIME.Resizable = System.Windows.Forms.DataGridViewTriState.False;
            this.TIME.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
            // 
            // CUSTOMER_NAME
            // 
            this.CUSTOMER_NAME.DataPropertyName = "CUSTOMER_NAME";
            dataGridViewCellStyle5.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleCenter;
            this.CUSTOMER_NAME.DefaultCellStyle = dataGridViewCellStyle5;
            this.CUSTOMER_NAME.HeaderText = "お客様名";
            this.CUSTOMER_NAME.Name = "CUSTOMER_NAME";
            this.CUSTOMER_NAME.ReadOnly = true;
            this.CUSTOMER_NAME.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
            // 
            // CUSTOMER_TEL
            // 
            this.CUSTOMER_TEL.DataPropertyName = "CUSTOMER_TEL";
            dataGridViewCellStyle6.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleCenter;
            dataGridViewCellStyle6.NullValue = null;
            this.CUSTOMER_TEL.DefaultCellStyle = dataGridViewCellStyle6;
            this.CUSTOMER_TEL.HeaderText = "電話番号";
            this.CUSTOMER_TEL.Name = "CUSTOMER_TEL";
            this.CUSTOMER_TEL.ReadOnly = true;
            this.CUSTOMER_TEL.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
            // 
            // HEADCOUNT
            // 
            this.HEADCOUNT.DataPropertyName = "HEADCOUNT";
            this.HEADCOUNT.HeaderText = "人数";
            this.HEADCOUNT.Name = "HEADCOUNT";
            this.HEADCOUNT.ReadOnly = true;
            this.HEADCOUNT.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
            // 
            // STATUS
            // 
            this.STATUS.DataPropertyName = "STATUS";
            this.STATUS.HeaderText = "ステータス";
            this.STATUS.Name = "STATUS";
            this.STATUS.ReadOnly = true;
            this.STATUS.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
            // 
            // DataGridView1
            // 
            this.DataGridView1.AllowUserToAddRows = false;
            this.DataGridView1.AllowUserToDeleteRows = false;
            this.DataGridView1.AllowUserToResizeColumns = false;
            this.DataGridView1.AllowUserToResizeRows = false;
            this.DataGridView1.BackgroundColor = System.Drawing.Color.FromArgb(((int)(((byte)(147)))), ((int)(((byte)(131)))), ((int)(((byte)(120)))));
            this.DataGridView1.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.DataGridView1.CellBorderStyle = System.Windows.Forms.DataGridViewCellBorderStyle.Sunken;
            dataGridViewCellStyle7.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleCenter;
            dataGridViewCellStyle7.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(75)))), ((int)(((byte)(75)))), ((int)(((byte)(75)))));
            dataGridViewCellStyle7.Font = new System.Drawing.Font("メイリオ", 12F);
            dataGridViewCellStyle7.ForeColor = System.Drawing.Color.WhiteSmoke;
            dataGridViewCellStyle7.SelectionBackColor = System.Drawing.Color.FromArgb(((int)(((byte)(75)))), ((int)(((byte)(75)))), ((int)(((byte)(75)))));
            dataGridViewCellStyle7.SelectionForeColor = System.Drawing.Color.WhiteSmoke;
            dataGridViewCellStyle7.WrapMode = System.Windows.Forms.DataGridViewTriState.True;
            this.DataGridView1.ColumnHeadersDefaultCellStyle = dataGridViewCellStyle7;
            this.DataGridView1.ColumnHeadersHeight = 52;
            this.DataGridView1.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.DisableResizing;
            this.DataGridView1.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
            this.TIME1,
            this.NAME1,
            this.TEL1,
            this.HEADCOUNT1,
            this.STATUS1,
            this.RESERVATION_ID1,
            this.CUSTOMER_ID1,
            this.STATUS_ID1,
            this.PRIVATE_FLG});
            dataGridViewCellStyle8.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleLeft;
            dataGridViewCellStyle8.BackColor = System.Drawing.SystemColors.Window;
            dataGridViewCellStyle8.Font = new System.Drawing.Font("メイリオ", 12F);
            dataGridViewCellStyle8.ForeColor = System.Drawing.Color.Black;
            dataGridViewCellStyle8.SelectionBackColor = System.Drawing.Color.Transparent;
            dataGridViewCellStyle8.SelectionForeColor = System.Drawing.SystemColors.ControlText;
            dataGridViewCellStyle8.WrapMode = System.Windows.Forms.DataGridViewTriState.False;
            this.DataGridView1.DefaultCellStyle = dataGridViewCellStyle8;
            this.DataGridView1.EnableHeadersVisualStyles = false;
            this.DataGridView1.Location = new System.Drawing.Point(36, 166);
            this.DataGridView1.MultiSelect = false;
            this.DataGridView1.Name = "DataGridView1";
            this.DataGridView1.RowHeadersVisible = false;
            dataGridViewCellStyle9.BackColor = System.Drawing.Color.WhiteSmoke;
            dataGridViewCellStyle9.ForeColor = System.Drawing.Color.Black;
            dataGridViewCellStyle9.SelectionBackColor = System.Drawing.Color.FromArgb(((int)(((byte)(192)))), ((int)(((byte)(192)))), ((int)(((byte)(255)))));
            this.DataGridView1.RowsDefaultCellStyle = dataGridViewCellStyle9;
            this.DataGridView1.RowTemplate.Height = 50;
            this.DataGridView1.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.FullRowSelect;
            this.DataGridView1.Size = new System.Drawing.Size(1388, 636);
            this.DataGridView1.TabIndex = 86;
            this.DataGridView1.CellClick += new System.Windows.Forms.DataGridViewCellEventHandler(this.DataGridView1_CellClick);
            this.DataGridView1.CellDoubleClick += new System.Windows.Forms.DataGridViewCellEventHandler(this.DataGridView1_CellDoubleClick);
            // 
            // TIME1
            // 
            this.TIME1.DataPropertyName = "TIME";
            dataGridViewCellStyle10.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleCenter;
            this.TIME1.DefaultCellStyle = dataGridViewCellStyle10;
            this.TIME1.HeaderText = "時間";
            this.TIME1.Name = "TIME1";
            this.TIME1.ReadOnly = true;
            this.TIME1.Resizable = System.Windows.Forms.DataGridViewTriState.False;
            this.TIME1.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
            this.TIME1.Width = 250;
            // 
            // NAME1
            // 
            this.NAME1.DataPropertyName = "NAME";
            dataGridViewCellStyle11.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleCenter;
            this.NAME1.DefaultCellStyle = dataGridViewCellStyle11;
            this.NAME1.HeaderText = "お客様名";
            this.NAME1.Name = "NAME1";
            this.NAME1.ReadOnly = true;
            this.NAME1.Resizable = System.Windows.Forms.DataGridViewTriState.False;
            this.NAME1.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
            this.NAME1.Width = 233;
            // 
            // TEL1
            // 
            this.TEL1.DataPropertyName = "TEL";
            dataGridViewCellStyle12.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleCenter;
            dataGridViewCellStyle12.NullValue = null;
            this.TEL1.DefaultCellStyle = dataGridViewCellStyle12;
            this.TEL1.HeaderText = "電話番号";
            this.TEL1.Name = "TEL1";
            this.TEL1.ReadOnly = true;
            this.TEL1.Resizable = System.Windows.Forms.DataGridViewTriState.False;
            this.TEL1.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
            this.TEL1.Width = 250;
            // 
            // HEADCOUNT1
            // 
            this.HEADCOUNT1.DataPropertyName = "HEADCOUNT";
            dataGridViewCellStyle13.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleCenter;
            dataGridViewCellStyle13.NullValue = null;
            this.HEADCOUNT1.DefaultCellStyle = dataGridViewCellStyle13;
            this.HEADCOUNT1.HeaderText = "人数";
            this.HEADCOUNT1.Name = "HEADCOUNT1";
            this.HEADCOUNT1.ReadOnly = true;
            this.HEADCOUNT1.Resizable = System.Windows.Forms.DataGridViewTriState.False;
            this.HEADCOUNT1.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
            this.HEADCOUNT1.Width = 80;
            // 
            // STATUS1
            // 
            this.STATUS1.DataPropertyName = "STATUS";
            dataGridViewCellStyle14.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleCenter;
            dataGridViewCellStyle14.NullValue = null;
            this.STATUS1.DefaultCellStyle = dataGridViewCellStyle14;
            this.STATUS1.HeaderText = "ステータス";
            this.STATUS1.Name = "STATUS1";
            this.STATUS1.ReadOnly = true;
            this.STATUS1.Resizable = System.Windows.Forms.DataGridViewTriState.False;
            this.STATUS1.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
            this.STATUS1.Width = 203;
            // 
            // RESERVATION_ID1
            // 
            this.RESERVATION_ID1.DataPropertyName = "RESERVATION_ID";
            dataGridViewCellStyle15.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleCenter;
            this.RESERVATION_ID1.DefaultCellStyle = dataGridViewCellStyle15;
            this.RESERVATION_ID1.HeaderText = "予約ID";
            this.RESERVATION_ID1.Name = "RESERVATION_ID1";
            this.RESERVATION_ID1.ReadOnly = true;
            this.RESERVATION_ID1.Resizable = System.Windows.Forms.DataGridViewTriState.False;
            this.RESERVATION_ID1.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
            this.RESERVATION_ID1.Visible = false;
            // 
            // CUSTOMER_ID1
            // 
            this.CUSTOMER_ID1.DataPropertyName = "CUSTOMER_ID";
            dataGridViewCellStyle1.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleCenter;
            this.CUSTOMER_ID1.DefaultCellStyle = dataGridViewCellStyle1;
            this.CUSTOMER_ID1.HeaderText = "顧客ID";
            this.CUSTOMER_ID1.Name = "CUSTOMER_ID1";
            this.CUSTOMER_ID1.ReadOnly = true;
            this.CUSTOMER_ID1.Resizable = System.Windows.Forms.DataGridViewTriState.False;
            this.CUSTOMER_ID1.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
            this.CUSTOMER_ID1.Visible = false;
            // 
            // STATUS_ID1
            // 
            this.STATUS_ID1.DataPropertyName = "STATUS_ID";
            dataGridViewCellStyle2.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleCenter;
            this.STATUS_ID1.DefaultCellStyle = dataGridViewCellStyle2;
            this.STATUS_ID1.HeaderText = "ステータスID";
            this.STATUS_ID1.Name = "STATUS_ID1";
            this.STATUS_ID1.ReadOnly = true;
            this.STATUS_ID1.Resizable = System.Windows.Forms.DataGridViewTriState.False;
            this.STATUS_ID1.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
            this.STATUS_ID1.Visible = false;
            // 
            // PRIVATE_FLG
            // 
            this.PRIVATE_FLG.DataPropertyName = "PRIVATE_FLG";
            this.PRIVATE_FLG.HeaderText = "貸切有無";
            this.PRIVATE_FLG.Name = "PRIVATE_FLG";
            this.PRIVATE_FLG.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
            this.PRIVATE_FLG.Visible = false;
            // 
            // FormReservationDetailList
            // 
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
            this.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(173)))), ((int)(((byte)(164)))), ((int)(((byte)(156)))));
            this.ClientSize = new System.Drawing.Size(1460, 920);
            this.ControlBox = false;
            this.Controls.Add(this.DataGridView1);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.AddNewReservationButton);
            this.Controls.Add(this.VisitedButton);
            this.Controls.Add(this.ButtonCancel);
            this.Controls.Add(this.BackButton);
            this.Controls.Add(this.TitleBar1);
            this.Font = new System.Drawing.Font("メイリオ", 12F);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
            this.Margin = new System.Windows.Forms.Padding(5, 6, 5, 6);
            this.Name = "FormReservationDetailList";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "FormReservationDetailList";
            this.Load += new System.EventHandler(this.FormReservationDetailList_Load);
            ((System.ComponentModel.ISupportInitialize)(this.DataGridView1)).EndInit();
            this.ResumeLayout(false);

        }

        private ObtaFen.Net.Classes.Controls.TitleBar TitleBar1;
        private ObtaFen.Net.Controls.ButtonEx BackButton;
        private ObtaFen.Net.Controls.ButtonEx ButtonCancel;
        private ObtaFen.Net.Controls.ButtonEx VisitedButton;
        private System.Windows.Forms.Label label1;
        private ObtaFen.Net.Controls.ButtonEx AddNewReservationButton;
        private System.Windows.Forms.DataGridViewTextBoxColumn TIME;
        private System.Windows.Forms.DataGridViewTextBoxColumn CUSTOMER_NAME;
        private System.Windows.Forms.DataGridViewTextBoxColumn CUSTOMER_TEL;
        private System.Windows.Forms.DataGridViewTextBoxColumn HEADCOUNT;
        private System.Windows.Forms.DataGridViewTextBoxColumn STATUS;
        /// <summary>
        /// Holds the visible TIME1 to STATUS1 columns, the hidden RESERVATION_ID1, CUSTOMER_ID1,
        /// STATUS_ID1 and PRIVATE_FLG columns, and the CAST1 and MEMO1 columns added in Initialize.
        /// </summary>
        private ObtaFen.Net.Controls.DataGridViewEx DataGridView1;
        private System.Windows.Forms.DataGridViewTextBoxColumn TIME1;
        private System.Windows.Forms.DataGridViewTextBoxColumn NAME1;
        private System.Windows.Forms.DataGridViewTextBoxColumn TEL1;
        private System.Windows.Forms.DataGridViewTextBoxColumn HEADCOUNT1;
        private System.Windows.Forms.DataGridViewTextBoxColumn STATUS1;
        /// <summary>
        /// Hidden key read by every row action and by double-click editing to find the reservation.
        /// </summary>
        private System.Windows.Forms.DataGridViewTextBoxColumn RESERVATION_ID1;
        private System.Windows.Forms.DataGridViewTextBoxColumn CUSTOMER_ID1;
        /// <summary>
        /// Hidden integer status that UpdateActionButtonStates reads, because STATUS1 holds only
        /// the localized text.
        /// </summary>
        private System.Windows.Forms.DataGridViewTextBoxColumn STATUS_ID1;
        private System.Windows.Forms.DataGridViewTextBoxColumn PRIVATE_FLG;
        #endregion
    }
}
