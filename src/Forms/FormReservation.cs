/*
 * Edits one reservation of M_RESERVATION. FormReservationDetailList sets the properties before
 * ShowDialog: AddFlg 0 inserts a new row for ReservateDate, AddFlg 1 updates ReservateId. The
 * customer comes from FormCustomerSelect (or is typed for ご新規, CustomerId 1) and the cast from
 * FormCastPicker. Times are stored zero-padded as HH:mm because the list sorts START_TIME as text.
 * The dialog closes with OK only after the write succeeded.
 */
using System;
using System.Collections.Generic;
using System.Data.SQLite;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using ObtaFen.Net.Classes;
using ObtaFen.Net.Classes.Controls;
using ObtaFen.Net.Controls;

namespace ObtaFen.Net.Forms
{
    /// <summary>
    /// 予約の登録・変更
    /// </summary>
    public class FormReservation : Form
    {
        /// <summary>0:新規 1:変更</summary>
        public int AddFlg { get; set; }
        /// <summary>顧客ID（1:ご新規）</summary>
        public int CustomerId { get; set; } = 1;
        /// <summary>
        /// Key of the row to change. It is only used in the UPDATE's WHERE clause; the INSERT
        /// ignores it.
        /// </summary>
        public int ReservateId { get; set; }
        /// <summary>予約日（yyyyMMdd）</summary>
        public string ReservateDate { get; set; } = string.Empty;
        /// <summary>1:貸切</summary>
        public int PrivateFlg { get; set; }
        /// <summary>
        /// These properties work in both directions: Load copies them into the controls, and
        /// SaveReservation overwrites them with the edited values before the write runs. After a
        /// failed write they therefore already hold the typed values.
        /// </summary>
        public string CustomerName { get; set; } = string.Empty;
        public string CustomerTel { get; set; } = string.Empty;
        public string StartTime { get; set; } = string.Empty;
        public string EndTime { get; set; } = string.Empty;
        public string HeadCount { get; set; } = "1";
        public int CastStaffId { get; set; }
        public string Memo { get; set; } = string.Empty;

        /// <summary>
        /// Cached cast name, written to the row together with CastStaffId.
        /// </summary>
        private string castStaffName = string.Empty;

        private TitleBar TitleBar1;
        private Label LabelDate;
        private TextBox TextBoxName;
        private TextBox TextBoxTel;
        private ComboBox ComboBoxStart;
        private ComboBox ComboBoxEnd;
        private NumericUpDown NumericHeadCount;
        private CheckBox CheckBoxPrivate;
        private TextBox TextBoxCast;
        private TextBox TextBoxMemo;
        private ButtonEx ButtonCustomer;
        private ButtonEx ButtonCast;
        private ButtonEx ButtonOK;
        private ButtonEx ButtonBack;

        public FormReservation()
        {
            InitializeComponent();
            Functions.RoundedCornersForm(this);
        }

        #region イベントハンドラ
        /// <summary>
        /// Runs after the caller has set the properties, so every control is filled from them here,
        /// not in the constructor.
        /// </summary>
        private void FormReservation_Load(object sender, EventArgs e)
        {
            TitleBar1.Title = AddFlg == 0 ? "予約登録" : "予約変更";
            DateTime date;
            // A valid yyyyMMdd date is shown as yyyy/MM/dd with the weekday; anything unparseable
            // is shown as the raw string.
            LabelDate.Text = DateTime.TryParseExact(ReservateDate, "yyyyMMdd", null, System.Globalization.DateTimeStyles.None, out date)
                ? date.ToString("yyyy/MM/dd(ddd)") : ReservateDate;

            TextBoxName.Text = CustomerName;
            TextBoxTel.Text = CustomerTel;
            // NormalizeTime returns null for an unreadable time, so the raw text is kept and the
            // user sees what was stored.
            ComboBoxStart.Text = NormalizeTime(StartTime) ?? StartTime;
            ComboBoxEnd.Text = NormalizeTime(EndTime) ?? EndTime;
            // NumericUpDown throws if Value lies outside its 1–99 range, so the stored count is
            // clamped first: "0" becomes 1 and "150" becomes 99.
            NumericHeadCount.Value = Math.Max(1, Math.Min(99, Extensions.ToInt32(HeadCount ?? "1")));
            CheckBoxPrivate.Checked = PrivateFlg == 1;
            TextBoxMemo.Text = Memo;
            // A CastStaffId of 0 means no cast; any positive ID has its name looked up in M_STAFF.
            castStaffName = CastStaffId > 0
                ? DataAccess.SelectOne("SELECT NAME FROM M_STAFF WHERE ID = @ID",
                    new List<SQLiteParameter> { DataAccess.CreateParameter("@ID", CastStaffId) }, CommonProperties.MasterDatabase)
                : string.Empty;
            TextBoxCast.Text = castStaffName;

            AppLocalizer.Apply(this);
        }

        private void ButtonCustomer_Click(object sender, EventArgs e)
        {
            using (var f = new FormCustomerSelect())
            {
                // Cancel, a missing detail or an ID of 0 or less leave everything unchanged.
                if (f.ShowDialog(this) != DialogResult.OK || f.CustomerDetail == null || f.CustomerDetail.ID <= 0) return;
                CustomerId = f.CustomerDetail.ID;
                // ご新規（ID 1）は入力済みのお名前・電話番号を残す
                if (CustomerId > 1 || !string.IsNullOrWhiteSpace(f.CustomerDetail.NAME)) TextBoxName.Text = f.CustomerDetail.NAME;
                if (CustomerId > 1 || !string.IsNullOrWhiteSpace(f.CustomerDetail.TEL)) TextBoxTel.Text = f.CustomerDetail.TEL;
            }
        }

        private void ButtonCast_Click(object sender, EventArgs e)
        {
            // The current CastStaffId is passed to the picker. On OK the picker's ID replaces it,
            // and an ID of 0 or less also clears the name.
            using (var f = new FormCastPicker("担当キャスト選択", true, CastStaffId))
            {
                if (f.ShowDialog(this) != DialogResult.OK) return;
                CastStaffId = f.SelectedStaffId;
                castStaffName = CastStaffId > 0 ? f.SelectedStaffName ?? string.Empty : string.Empty;
                TextBoxCast.Text = castStaffName;
            }
        }

        private void ButtonOK_Click(object sender, EventArgs e)
        {
            // The dialog closes only when the write succeeded; otherwise it stays open with the
            // input intact.
            if (SaveReservation())
            {
                DialogResult = DialogResult.OK;
                Close();
            }
        }

        private void ButtonBack_Click(object sender, EventArgs e)
        {
            DialogResult = DialogResult.Cancel;
            Close();
        }
        #endregion

        #region メソッド
        /// <summary>
        /// 入力を検証し M_RESERVATION へ登録・更新する。書き込みに成功した時だけtrue
        /// </summary>
        private bool SaveReservation()
        {
            // Checks run in order (name, start, end). The first failure warns and returns false
            // before any property is changed.
            string name = TextBoxName.Text.Trim();
            if (string.IsNullOrEmpty(name))
            {
                FormMessageBox.Show("お客様名を入力してください。", MessageBoxIcon.Warning);
                return false;
            }
            string start = NormalizeTime(ComboBoxStart.Text);
            // The start time must be present and valid. The end time may be empty: "" passes
            // because only null is refused, and ComboBoxEnd offers an empty item.
            if (start == null || start.Length == 0)
            {
                FormMessageBox.Show("開始時刻を「19:00」の形式で入力してください。", MessageBoxIcon.Warning);
                return false;
            }
            string end = NormalizeTime(ComboBoxEnd.Text);
            if (end == null)
            {
                FormMessageBox.Show("終了時刻を「21:00」の形式で入力してください。", MessageBoxIcon.Warning);
                return false;
            }

            CustomerName = name;
            // Keeps digits only: "03-1234-5678" is stored as "0312345678".
            CustomerTel = new string(TextBoxTel.Text.Where(char.IsDigit).ToArray());
            StartTime = start;
            EndTime = end;
            HeadCount = ((int)NumericHeadCount.Value).ToString();
            PrivateFlg = CheckBoxPrivate.Checked ? 1 : 0;
            Memo = TextBoxMemo.Text.Trim();

            var parameters = new List<SQLiteParameter>
            {
                DataAccess.CreateParameter("@CUSTOMER_ID", CustomerId),
                DataAccess.CreateParameter("@RESERVATION_DATE", ReservateDate),
                DataAccess.CreateParameter("@START_TIME", StartTime),
                DataAccess.CreateParameter("@END_TIME", EndTime),
                DataAccess.CreateParameter("@HEADCOUNT", (int)NumericHeadCount.Value),
                DataAccess.CreateParameter("@CUSTOMER_NAME", CustomerName),
                DataAccess.CreateParameter("@CUSTOMER_TEL", CustomerTel),
                DataAccess.CreateParameter("@PRIVATE_FLG", PrivateFlg),
                DataAccess.CreateParameter("@CAST_STAFF_ID", CastStaffId),
                DataAccess.CreateParameter("@CAST_STAFF_NAME", castStaffName ?? string.Empty),
                DataAccess.CreateParameter("@MEMO", Memo),
                DataAccess.CreateParameter("@RESERVATION_ID", ReservateId),
            };
            // The INSERT fixes STATUS and DELETE_FLG at 0. The UPDATE leaves both columns
            // untouched and changes only the edited fields of the row matching @RESERVATION_ID.
            string sql = AddFlg == 0
                ? @"INSERT INTO M_RESERVATION
    (CUSTOMER_ID, RESERVATION_DATE, START_TIME, END_TIME, HEADCOUNT, CUSTOMER_NAME, CUSTOMER_TEL, STATUS, PRIVATE_FLG, CAST_STAFF_ID, CAST_STAFF_NAME, MEMO, DELETE_FLG)
VALUES
    (@CUSTOMER_ID, @RESERVATION_DATE, @START_TIME, @END_TIME, @HEADCOUNT, @CUSTOMER_NAME, @CUSTOMER_TEL, 0, @PRIVATE_FLG, @CAST_STAFF_ID, @CAST_STAFF_NAME, @MEMO, 0)"
                : @"UPDATE M_RESERVATION SET
    CUSTOMER_ID = @CUSTOMER_ID, RESERVATION_DATE = @RESERVATION_DATE, START_TIME = @START_TIME, END_TIME = @END_TIME,
    HEADCOUNT = @HEADCOUNT, CUSTOMER_NAME = @CUSTOMER_NAME, CUSTOMER_TEL = @CUSTOMER_TEL, PRIVATE_FLG = @PRIVATE_FLG,
    CAST_STAFF_ID = @CAST_STAFF_ID, CAST_STAFF_NAME = @CAST_STAFF_NAME, MEMO = @MEMO
WHERE RESERVATION_ID = @RESERVATION_ID";
            return DataAccess.Execute(sql, parameters, CommonProperties.MasterDatabase);
        }

        /// <summary>
        /// "19:00"・"1900"・"9:00"・"９時"などを "HH:mm" にそろえる。空は ""、読めない時刻は null
        /// </summary>
        public static string NormalizeTime(string input)
        {
            // Input is first passed through NormalizeBarcode, with null treated as "". An empty
            // result counts as "no time" and gives "", not null.
            string s = InventoryManager.NormalizeBarcode(input ?? string.Empty);
            if (s.Length == 0) return string.Empty;
            // With a separator, the text before it is the hour and the digits after it are the
            // minute. "19:30" gives 19 and 30. "9時" gives parts "9" and "", the empty minute stays
            // 0, and the result is "09:00".
            string[] parts = s.Split(':', '：', '.', '時');
            string digits = new string(s.Where(char.IsDigit).ToArray());
            int hour, minute = 0;
            if (parts.Length >= 2)
            {
                if (!int.TryParse(parts[0].Trim(), out hour)) return null;
                string m = new string(parts[1].Where(char.IsDigit).ToArray());
                if (m.Length > 0 && !int.TryParse(m, out minute)) return null;
            }
            else if (digits.Length == s.Length && digits.Length >= 1 && digits.Length <= 4)
            {
                // Only reached for 1–4 pure digits. Up to two digits are the hour alone ("9" →
                // 09:00). Three or four digits split at the hundreds ("930" → 09:30, "1900" →
                // 19:00). Five digits such as "12345" fall to the else branch and give null.
                int v = int.Parse(digits);
                hour = digits.Length <= 2 ? v : v / 100;
                minute = digits.Length <= 2 ? 0 : v % 100;
            }
            else return null;
            // Out-of-range values are refused: "2500" (hour 25) and "1960" (minute 60) both give
            // null.
            if (hour < 0 || hour > 23 || minute < 0 || minute > 59) return null;
            return hour.ToString("00") + ":" + minute.ToString("00");
        }
        #endregion

        #region フォーム内のコントロールの宣言
        /// <summary>
        /// Rows are placed top-down by AddRow from y 120. The time lists hold 48 half-hour steps,
        /// 00:00 to 23:30: i = 19 gives 09:30. The end list has an extra empty first item so the
        /// end time can be left blank. The memo box is made 110 high after AddRow, because AddRow
        /// sets every input to 40.
        /// </summary>
        private void InitializeComponent()
        {
            var font = new Font("メイリオ", 14.25F, FontStyle.Bold, GraphicsUnit.Point, 128);
            var panelColor = Color.FromArgb(243, 244, 246);
            SuspendLayout();

            TitleBar1 = new TitleBar
            {
                BackColor = Color.Black,
                CloseVisible = true,
                Dock = DockStyle.Top,
                Name = "TitleBar1",
                Padding = new Padding(4, 0, 4, 0),
                Size = new Size(860, 40),
                TilteColor = Color.Black,
                TilteForeColor = Color.WhiteSmoke,
                TimeVisible = false,
                Title = "予約登録",
                ZoomVisible = false
            };
            TitleBar1.CloseClick += ButtonBack_Click;

            LabelDate = new Label { Location = new Point(36, 56), Size = new Size(780, 50), Font = new Font("メイリオ", 20F, FontStyle.Bold), TextAlign = ContentAlignment.MiddleLeft };

            int y = 120;
            TextBoxName = new TextBox { Font = font, MaxLength = 50 };
            ButtonCustomer = CreateButton("顧客選択", Color.FromArgb(59, 130, 246));
            ButtonCustomer.Click += ButtonCustomer_Click;
            AddRow("お客様名", ref y, TextBoxName, ButtonCustomer);
            TextBoxTel = new TextBox { Font = font, MaxLength = 20 };
            AddRow("電話番号", ref y, TextBoxTel, null);

            string[] times = Enumerable.Range(0, 48).Select(i => (i / 2).ToString("00") + ":" + (i % 2 * 30).ToString("00")).ToArray();
            ComboBoxStart = new ComboBox { Font = font, MaxDropDownItems = 12 };
            ComboBoxStart.Items.AddRange(times);
            ComboBoxEnd = new ComboBox { Font = font, MaxDropDownItems = 12 };
            ComboBoxEnd.Items.Add(string.Empty);
            ComboBoxEnd.Items.AddRange(times);
            AddRow("開始時刻", ref y, ComboBoxStart, null);
            AddRow("終了時刻", ref y, ComboBoxEnd, null);

            NumericHeadCount = new NumericUpDown { Font = font, Minimum = 1, Maximum = 99, Value = 1 };
            CheckBoxPrivate = new CheckBox { Font = font, Text = "貸切", AutoSize = true };
            AddRow("人数", ref y, NumericHeadCount, CheckBoxPrivate);

            TextBoxCast = new TextBox { Font = font, ReadOnly = true, BackColor = Color.White };
            ButtonCast = CreateButton("キャスト選択", Color.FromArgb(124, 58, 237));
            ButtonCast.Click += ButtonCast_Click;
            AddRow("担当キャスト", ref y, TextBoxCast, ButtonCast);

            TextBoxMemo = new TextBox { Font = font, Multiline = true, MaxLength = 200, ScrollBars = ScrollBars.Vertical };
            AddRow("備考", ref y, TextBoxMemo, null);
            TextBoxMemo.Height = 110;

            ButtonBack = CreateButton("戻る", Color.FromArgb(100, 116, 139));
            ButtonBack.SetBounds(420, 700, 190, 70);
            ButtonBack.Click += ButtonBack_Click;
            ButtonOK = CreateButton("登録", Color.FromArgb(22, 163, 74));
            ButtonOK.SetBounds(630, 700, 190, 70);
            ButtonOK.Click += ButtonOK_Click;
            Controls.AddRange(new Control[] { LabelDate, ButtonBack, ButtonOK });

            AutoScaleMode = AutoScaleMode.None;
            BackColor = panelColor;
            ClientSize = new Size(860, 800);
            FormBorderStyle = FormBorderStyle.None;
            StartPosition = FormStartPosition.CenterParent;
            Name = "FormReservation";
            Controls.Add(TitleBar1);
            Load += FormReservation_Load;
            ResumeLayout(false);
        }

        /// <summary>
        /// 見出しラベル＋入力欄（＋右側のボタン）を1行配置
        /// </summary>
        private void AddRow(string caption, ref int y, Control input, Control side)
        {
            Controls.Add(new Label { Text = caption, Location = new Point(36, y), Size = new Size(180, 44), Font = new Font("メイリオ", 13F, FontStyle.Bold), TextAlign = ContentAlignment.MiddleLeft });
            // The input is 600 wide when alone, or 380 when a side control follows at x 620. The
            // rows land at y 120, 184, 248, 312, 376, 440 and 504, so the 110-high memo ends at
            // 616, above the buttons at 700.
            input.SetBounds(220, y + 2, side == null ? 600 : 380, 40);
            Controls.Add(input);
            if (side != null)
            {
                side.SetBounds(620, y, 200, 44);
                Controls.Add(side);
            }
            y += 64;
        }

        /// <summary>
        /// Flat, borderless and with a hand cursor. UseVisualStyleBackColor is false so that the
        /// given back colour is painted.
        /// </summary>
        private static ButtonEx CreateButton(string text, Color back)
        {
            var b = new ButtonEx
            {
                Text = text,
                BackColor = back,
                ForeColor = Color.WhiteSmoke,
                FlatStyle = FlatStyle.Flat,
                Font = new Font("メイリオ", 14.25F, FontStyle.Bold),
                Cursor = Cursors.Hand,
                UseVisualStyleBackColor = false
            };
            b.FlatAppearance.BorderSize = 0;
            return b;
        }
        #endregion
    }
}
