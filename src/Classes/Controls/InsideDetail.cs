/*
 * The slip panel, shown by Inside beside the seat button strip (RadioButtonList). In the new
 * state, choosing the seat, party size and customer and stamping writes the slip to T_INVOICE and
 * then raises Stamp_Click, on which Inside adds a button (the write comes first, as selecting the
 * button re-enters Read). On an open slip it handles orders (FormMenu), seat moves, party size,
 * customer, nomination, estimate, discard and checkout (FormAccounting), and merges the lines in
 * T_DETAIL by the rules of MobileLinkServer.HandleOrderPost. Dispose_Click, Accounting_Click and
 * SeatChanged are raised only for an open slip with a button, while InvoiceNumber points at it.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SQLite;
using System.Drawing;
using System.Globalization;
using System.Linq;
using System.Windows.Forms;
using ObtaFen.Net.Controls;
using ObtaFen.Net.Forms;

namespace ObtaFen.Net.Classes.Controls
{
    /// <summary>
    /// Slip state lives both in the fields and properties below and in T_INVOICE and T_DETAIL of
    /// CommonProperties.CurrentDatabase. Each write to an open slip ends in Read, which reloads
    /// every field from those tables, so the tables decide what is shown.
    /// </summary>
    public class InsideDetail : UserControl
    {
        #region properties
        /// <summary>顧客ID（1 = ご新規）</summary>
        public string CustomerID { get; set; }
        /// <summary>席ボタンの表示文字</summary>
        public string DisplayText { get; set; }
        /// <summary>読込中は自身の変更イベントを抑止する</summary>
        public bool EventSkip { get; set; }
        /// <summary>伝票番号（yyyyMMdd + 3桁）</summary>
        public string InvoiceNumber { get; set; }
        /// <summary>配達（席種別3）</summary>
        public bool IsDelivery { get; set; }
        /// <summary>打刻済みの伝票を表示中</summary>
        public bool IsStarted { get; set; }
        /// <summary>直前の席移動前の席種別</summary>
        public int LastSeatType { get; set; }
        /// <summary>支払方法（会計前は null）</summary>
        public string PaymentType { get; set; }
        /// <summary>
        /// A slip always has at least one person: Read raises a stored 0 to 1, and ShowState clamps
        /// the shown value to 1–99.
        /// </summary>
        public int PeopleCount { get; set; } = 1;
        public string SeatName { get; set; } = string.Empty;
        public string SeatShortName { get; set; } = string.Empty;
        /// <summary>M_SEAT.TYPE_ID（1 立ち呑み, 2 テイクアウト, 3 配達, 4 カウンター, 5 テーブル）</summary>
        public int SeatType { get; set; }
        /// <summary>来店日時（yyyy/MM/dd(ddd) HH:mm、ja-JP）</summary>
        public string VisitTime { get; set; }
        #endregion

        #region events
        public event EventHandler Stamp_Click;
        public event EventHandler Dispose_Click;
        public event EventHandler SeatChanged;
        public event EventHandler PeopleCountChanged;
        public event EventHandler Accounting_Click;
        #endregion

        /// <summary>RadioButtonList の伝票ボタン数</summary>
        private const int MaxSlips = 19;
        /// <summary>クーポン割引行のカテゴリ（在庫・料金系 1-97 と重ならない値）</summary>
        private const int CouponCategoryId = 98;

        /// <summary>
        /// A fixed ja-JP culture makes the "(ddd)" in VisitTime a Japanese weekday whatever the
        /// machine culture is; ShowState parses the same text back through
        /// HourlyRateHelper.TryParseVisitTime.
        /// </summary>
        private static readonly CultureInfo JaJp = CultureInfo.GetCultureInfo("ja-JP");

        /// <summary>
        /// The customer, female count and nomination fields are written to T_INVOICE by Stamp and
        /// are refilled from it by Read.
        /// </summary>
        private string _customerName = string.Empty;
        private string _customerCompany = string.Empty;
        private string _customerTel = string.Empty;
        private int _femaleCount;
        private int _nominationStaffId;
        private string _nominationStaffName = string.Empty;
        /// <summary>
        /// Kept parallel to _cbSeat.Items, because the seat handler looks up _seats by the combo
        /// box's SelectedIndex; LoadSeats rebuilds both together.
        /// </summary>
        private List<Functions.SeatList> _seats = new List<Functions.SeatList>();

        /// <summary>
        /// Child controls are created here but laid out and wired in the constructor.
        /// </summary>
        private readonly DataGridViewEx _grid = new DataGridViewEx();
        private readonly ComboBoxEx _cbSeat = new ComboBoxEx();
        private readonly NumericUpDown _numPeople = new NumericUpDown();
        private readonly NumericUpDown _numFemale = new NumericUpDown();
        private readonly Label _lblInvoice = new Label();
        private readonly Label _lblVisit = new Label();
        private readonly Label _lblCustomer = new Label();
        private readonly Label _lblNomination = new Label();
        private readonly Label _lblSubtotal = new Label();
        private readonly ButtonEx _btnCustomer;
        private readonly ButtonEx _btnNomination;
        private readonly ButtonEx _btnStamp;
        private readonly ButtonEx _btnOrder;
        private readonly ButtonEx _btnEstimate;
        private readonly ButtonEx _btnAccounting;
        private readonly ButtonEx _btnDispose;

        /// <summary>
        /// The layout uses fixed pixel positions for a 1920 by 948 panel: the detail grid on the
        /// left and slip fields and buttons from x = 1250.
        /// </summary>
        public InsideDetail()
        {
            // 明細一覧（左）
            _grid.Location = new Point(20, 16);
            _grid.Size = new Size(1200, 840);
            // Only the columns added through AddColumn appear, each bound by DataPropertyName to a
            // column of the T_DETAIL query in Read.
            _grid.AutoGenerateColumns = false;
            _grid.AllowUserToAddRows = false;
            _grid.AllowUserToDeleteRows = false;
            _grid.AllowUserToResizeRows = false;
            // The grid stays read-only for typing, but its button columns still raise
            // CellContentClick, which handles service and delete.
            _grid.ReadOnly = true;
            _grid.RowHeadersVisible = false;
            _grid.SelectionMode = DataGridViewSelectionMode.FullRowSelect;
            _grid.BackgroundColor = Color.WhiteSmoke;
            _grid.RowTemplate.Height = 44;
            _grid.ColumnHeadersHeight = 44;
            _grid.ColumnHeadersHeightSizeMode = DataGridViewColumnHeadersHeightSizeMode.DisableResizing;
            _grid.ColumnHeadersDefaultCellStyle = new DataGridViewCellStyle { BackColor = Color.FromArgb(75, 75, 75), ForeColor = Color.WhiteSmoke, Alignment = DataGridViewContentAlignment.MiddleCenter, Font = new Font("メイリオ", 13F, FontStyle.Bold) };
            AddColumn(new DataGridViewTextBoxColumn(), "ITEM_NAME", "品名", 440, DataGridViewContentAlignment.MiddleLeft);
            AddColumn(new DataGridViewTextBoxColumn(), "CAST_STAFF_NAME", "担当", 160, DataGridViewContentAlignment.MiddleLeft);
            AddColumn(new DataGridViewTextBoxColumn { DefaultCellStyle = { Format = "N0" } }, "PRICE", "単価", 130, DataGridViewContentAlignment.MiddleRight);
            AddColumn(new DataGridViewTextBoxColumn(), "NOW_AMOUNT", "数量", 80, DataGridViewContentAlignment.MiddleRight);
            AddColumn(new DataGridViewTextBoxColumn { DefaultCellStyle = { Format = "N0" } }, "TOTAL_AMOUNT", "金額", 150, DataGridViewContentAlignment.MiddleRight);
            // SERVICE_TEXT is computed in Read's query from SERVICE_FLG and shown as the button
            // caption.
            AddColumn(new DataGridViewButtonColumn { FlatStyle = FlatStyle.Flat }, "SERVICE_TEXT", "サービス", 120, DataGridViewContentAlignment.MiddleCenter);
            // A null field leaves the column unbound and names it "DELETE", the name
            // Grid_CellContentClick checks.
            AddColumn(new DataGridViewButtonColumn { Text = "削除", UseColumnTextForButtonValue = true, FlatStyle = FlatStyle.Flat }, null, "削除", 100, DataGridViewContentAlignment.MiddleCenter);
            _grid.CellContentClick += Grid_CellContentClick;
            Controls.Add(_grid);

            _lblSubtotal.Location = new Point(20, 866);
            _lblSubtotal.Size = new Size(1200, 60);
            _lblSubtotal.Font = new Font("メイリオ", 22F, FontStyle.Bold);
            _lblSubtotal.TextAlign = ContentAlignment.MiddleRight;
            Controls.Add(_lblSubtotal);

            // 伝票情報（右）
            int x = 1250;
            _lblInvoice.Location = new Point(x, 16);
            _lblInvoice.Size = new Size(650, 50);
            _lblInvoice.Font = new Font("メイリオ", 18F, FontStyle.Bold);
            _lblInvoice.BackColor = Color.FromArgb(65, 72, 76);
            _lblInvoice.ForeColor = Color.WhiteSmoke;
            _lblInvoice.TextAlign = ContentAlignment.MiddleCenter;
            Controls.Add(_lblInvoice);

            AddCaption("■ 席", 86);
            _cbSeat.Name = "ComboBoxSeat";
            _cbSeat.Location = new Point(x + 150, 82);
            _cbSeat.Size = new Size(500, 40);
            _cbSeat.DropDownStyle = ComboBoxStyle.DropDownList;
            _cbSeat.Font = new Font("メイリオ", 16F, FontStyle.Bold);
            _cbSeat.SelectedIndexChanged += CbSeat_SelectedIndexChanged;
            Controls.Add(_cbSeat);

            AddCaption("■ 人数", 146);
            // People allow 1 or more and females 0 or more; both controls share
            // Number_ValueChanged.
            SetupNumber(_numPeople, new Point(x + 150, 142), 1);
            _numPeople.Name = "NumericPeople";
            AddCaption("女性", 146, x + 350);
            SetupNumber(_numFemale, new Point(x + 450, 142), 0);

            AddCaption("■ 来店", 206);
            _lblVisit.Location = new Point(x + 150, 206);
            _lblVisit.Size = new Size(500, 40);
            Controls.Add(_lblVisit);

            AddCaption("■ お客様", 266);
            _lblCustomer.Location = new Point(x + 150, 266);
            _lblCustomer.Size = new Size(330, 40);
            _lblCustomer.AutoEllipsis = true;
            Controls.Add(_lblCustomer);
            _btnCustomer = AddButton("ButtonCustomer", "お客様選択", new Rectangle(x + 490, 258, 160, 52), Color.FromArgb(92, 154, 161), (s, e) => SelectCustomer());

            AddCaption("■ 指名", 326);
            _lblNomination.Location = new Point(x + 150, 326);
            _lblNomination.Size = new Size(330, 40);
            Controls.Add(_lblNomination);
            _btnNomination = AddButton("ButtonNomination", "指名選択", new Rectangle(x + 490, 318, 160, 52), Color.FromArgb(92, 154, 161), (s, e) => SelectNomination());

            // 操作ボタン
            _btnStamp = AddButton("ButtonStamp", "打 刻", new Rectangle(x, 420, 650, 90), Color.FromArgb(46, 117, 182), (s, e) => Stamp());
            _btnOrder = AddButton("ButtonOrder", "注 文", new Rectangle(x, 530, 650, 90), Color.FromArgb(46, 117, 182), (s, e) => Order());
            // The estimate prints the slip InvoiceNumber points at; ShowState enables this button
            // only for an open slip.
            _btnEstimate = AddButton("ButtonEstimate", "見 積", new Rectangle(x, 640, 315, 80), Color.FromArgb(110, 110, 110), (s, e) => Print.CreateEstimate(InvoiceNumber));
            _btnDispose = AddButton("ButtonDispose", "破 棄", new Rectangle(x + 335, 640, 315, 80), Color.FromArgb(192, 64, 64), (s, e) => DisposeSlip());
            _btnAccounting = AddButton("ButtonAccounting", "会 計", new Rectangle(x, 740, 650, 120), Color.FromArgb(214, 120, 30), (s, e) => Accounting());

            Name = "InsideDetail";
            Size = new Size(1920, 948);
            // Called with IsStarted false, so only the stamp button starts enabled.
            ShowState();
        }

        #region layout helpers
        private void AddColumn(DataGridViewColumn col, string field, string header, int width, DataGridViewContentAlignment align)
        {
            col.DataPropertyName = field;
            col.Name = field ?? "DELETE";
            col.HeaderText = header;
            col.Width = width;
            col.SortMode = DataGridViewColumnSortMode.NotSortable;
            col.DefaultCellStyle.Alignment = align;
            col.DefaultCellStyle.Font = new Font("メイリオ", 13F, FontStyle.Bold);
            _grid.Columns.Add(col);
        }

        private void AddCaption(string text, int y, int x = 1250)
        {
            Controls.Add(new Label { Text = text, Location = new Point(x, y), Size = new Size(140, 40), Font = new Font("メイリオ", 14F, FontStyle.Bold) });
        }

        private void SetupNumber(NumericUpDown num, Point location, int minimum)
        {
            num.Location = location;
            num.Size = new Size(180, 40);
            num.Font = new Font("メイリオ", 16F, FontStyle.Bold);
            num.Minimum = minimum;
            // The upper bound of 99 matches the clamp in ShowState, so setting Value there never
            // goes out of range.
            num.Maximum = 99;
            num.TextAlign = HorizontalAlignment.Center;
            // ValueChanged also fires when code sets Value, which is why code that updates these
            // controls holds EventSkip.
            num.ValueChanged += Number_ValueChanged;
            Controls.Add(num);
        }

        private ButtonEx AddButton(string name, string text, Rectangle bounds, Color color, EventHandler click)
        {
            var btn = new ButtonEx
            {
                Name = name,
                Text = text,
                Bounds = bounds,
                BackColor = color,
                ForeColor = Color.White,
                Font = new Font("メイリオ", 18F, FontStyle.Bold),
                // 角丸を大きくして自前描画（使用不可時はグレー）
                CornerRadius = 16,
            };
            btn.Click += click;
            Controls.Add(btn);
            return btn;
        }
        #endregion

        #region public methods
        /// <summary>
        /// 起動時と、日締めの後に終了しなかったとき（FormPos）に呼ばれる。未会計のまま残った伝票の
        /// 席ボタンを作り直し、席の空き状況を開いている伝票から作り直す。
        /// </summary>
        public void Initialize()
        {
            // Open slips are those not checked out, not discarded and not uncollected, in
            // slip-number order, which also sets the order of the buttons.
            DataTable dt = DataAccess.Select("SELECT INVOICE_ID, SEAT_TEXT FROM T_INVOICE WHERE ACCOUNTED = 0 AND DELETE_FLG = 0 AND UNCOLLECTED = 0 ORDER BY INVOICE_ID", CommonProperties.CurrentDatabase);
            // Every seat is first reset to empty, so an occupied status left over from an earlier
            // run does not stay once its slip is closed.
            DataAccess.Execute("UPDATE M_SEAT SET STATUS = '空席' WHERE STATUS <> '空席'", "");
            foreach (DataRow dr in dt.Rows)
            {
                // Seats are marked for every open slip, even though buttons are made for at most
                // MaxSlips of them; with 25 open slips, 25 seats are occupied but 19 buttons
                // appear.
                SetSeatStatus(dr["SEAT_TEXT"].ToString(), true);
            }

            // 席ボタンは19個まで
            foreach (DataRow dr in dt.Rows.Cast<DataRow>().Take(MaxSlips))
            {
                // Read loads the slip before the event, so the handler adding the button sees this
                // control showing that slip.
                Read(dr["INVOICE_ID"].ToString());
                Stamp_Click?.Invoke(this, EventArgs.Empty);
            }
            // With open slips, the panel is left showing the last slip read rather than the new
            // state.
            if (dt.Rows.Count == 0) Clear();
        }

        /// <summary>
        /// 新規入力状態に戻す
        /// </summary>
        public void Clear()
        {
            // EventSkip stops LoadSeats, which sets the seat index, and ShowState, which sets the
            // number values, from running handlers that write to the database.
            EventSkip = true;
            InvoiceNumber = null;
            IsStarted = false;
            VisitTime = null;
            PaymentType = null;
            PeopleCount = 1;
            _femaleCount = 0;
            // Customer id "1" is the walk-in customer, shown as ご新規 and skipped by
            // CreateDisplayText and by Stamp's last-visit update.
            CustomerID = "1";
            _customerName = "ご新規";
            _customerCompany = string.Empty;
            _customerTel = string.Empty;
            _nominationStaffId = 0;
            _nominationStaffName = string.Empty;
            LastSeatType = 0;
            // Passing null selects the first free seat and applies it, or clears the seat when
            // none is free.
            LoadSeats(null);
            _grid.DataSource = null;
            _lblSubtotal.Text = string.Empty;
            ShowState();
            EventSkip = false;
        }

        /// <summary>
        /// 伝票を読み込んで表示する（何度呼んでも同じ結果）
        /// </summary>
        public void Read(string invoiceNumber)
        {
            DataTable dt = DataAccess.Select("SELECT * FROM T_INVOICE WHERE INVOICE_ID = @INVOICE_ID", InvoiceParam(invoiceNumber), CommonProperties.CurrentDatabase);
            // An unknown number returns with the panel unchanged, not even InvoiceNumber.
            if (dt.Rows.Count == 0) return;
            DataRow r = dt.Rows[0];

            // InvoiceNumber is set before the closed check so the Dispose_Click handler knows
            // which button to remove.
            InvoiceNumber = invoiceNumber;
            // 閉店処理で未収金になった等、開いていない伝票のボタンは取り除く
            if (r["ACCOUNTED"].ToString().ToInt32() != 0 || r["DELETE_FLG"].ToString().ToInt32() != 0 || r["UNCOLLECTED"].ToString().ToInt32() != 0)
            {
                IsStarted = true;
                Dispose_Click?.Invoke(this, EventArgs.Empty);
                return;
            }

            EventSkip = true;
            IsStarted = true;
            SeatType = r["SEAT_TYPE"].ToString().ToInt32();
            SeatName = r["SEAT_TEXT"].ToString();
            SeatShortName = r["SEAT_SHORT_TEXT"].ToString();
            IsDelivery = SeatType == 3;
            // A stored 0 or unparsable count is raised to 1.
            PeopleCount = Math.Max(1, r["PEOPLE_COUNT"].ToString().ToInt32());
            _femaleCount = r["FEMALE_COUNT"].ToString().ToInt32();
            CustomerID = r["CUSTOMER_ID"].ToString();
            _customerName = r["CUSTOMER_NAME"].ToString();
            _customerCompany = r["CUSTOMER_COMPANY"].ToString();
            _customerTel = r["CUSTOMER_TEL"].ToString();
            _nominationStaffId = r["NOMINATION_STAFF_ID"].ToString().ToInt32();
            _nominationStaffName = r["NOMINATION_STAFF_NAME"].ToString();
            VisitTime = r["VISIT_TIME"].ToString();
            // An empty PAYMENT_TYPE stays null, so null means not yet checked out.
            PaymentType = string.IsNullOrEmpty(r["PAYMENT_TYPE"].ToString()) ? null : r["PAYMENT_TYPE"].ToString();
            DisplayText = CreateDisplayText();
            // The slip's own seat is occupied and so absent from the free-seat list; LoadSeats
            // puts it first so the combo box can show it.
            LoadSeats(SeatName);

            // Free rows (CATEGORY_ID -1) and deleted rows are hidden; DETAIL_NO order keeps the
            // grid row index equal to the table row index.
            DataTable detail = DataAccess.Select(
                "SELECT *, CASE WHEN SERVICE_FLG = 1 THEN 'サービス' ELSE '－' END AS SERVICE_TEXT FROM T_DETAIL WHERE INVOICE_ID = @INVOICE_ID AND CATEGORY_ID <> -1 AND DELETE_FLG = 0 ORDER BY DETAIL_NO",
                InvoiceParam(invoiceNumber), CommonProperties.CurrentDatabase);
            _grid.DataSource = detail;
            // 小計（サービス・時間料金・手数料を除く）
            int subtotal = detail.Rows.Cast<DataRow>()
                .Where(d => d["SERVICE_FLG"].ToString().ToInt32() == 0 && !new[] { 93, 94, 95 }.Contains(d["CATEGORY_ID"].ToString().ToInt32()))
                .Sum(d => d["TOTAL_AMOUNT"].ToString().ToInt32());
            // Hourly-rate rows (category 94) get their quantity and total only at checkout, so the
            // label notes this when one is present.
            bool hasHourly = detail.Rows.Cast<DataRow>().Any(d => d["CATEGORY_ID"].ToString().ToInt32() == 94);
            // For example, lines of 8,000 and 1,500 and a coupon row of -800 give "小計 8,700 円";
            // coupon rows are negative and are not excluded.
            _lblSubtotal.Text = "小計 " + subtotal.ToString("N0") + " 円" + (hasHourly ? "（時間料金は会計時に計算）" : string.Empty);
            ShowState();
            EventSkip = false;
        }

        /// <summary>
        /// お客様・人数・指名を設定する。未打刻なら入力欄に反映、打刻済みなら伝票を更新する。
        /// </summary>
        public void SetCustomerInfo(FormCustomerSelect.CustomerInfo info, int headCount, int nominationStaffId)
        {
            // ID 0 は未選択
            if (info == null || info.ID == 0) return;
            // Reached only for a chosen customer, because ID 0, meaning nothing chosen, returned
            // above.
            CustomerID = info.ID.ToString();
            _customerName = info.NAME ?? string.Empty;
            _customerCompany = info.COMPANY ?? string.Empty;
            _customerTel = info.TEL ?? string.Empty;
            // A headCount of 0 leaves the party size unchanged; SelectCustomer always passes 0 for
            // both counts.
            if (headCount > 0) PeopleCount = headCount;
            // The nomination name is looked up in M_STAFF by id; an id of 0 or less keeps the
            // current nomination.
            if (nominationStaffId > 0) SetNomination(nominationStaffId, DataAccess.SelectOne("SELECT NAME FROM M_STAFF WHERE ID = @ID", new List<SQLiteParameter> { DataAccess.CreateParameter("@ID", nominationStaffId) }));

            // On an open slip, only the customer columns and UPDATE_TIME are written, and Read
            // then reloads every field from the row.
            if (IsStarted)
            {
                DataAccess.Execute("UPDATE T_INVOICE SET CUSTOMER_ID = @CID, CUSTOMER_NAME = @NAME, CUSTOMER_COMPANY = @COMPANY, CUSTOMER_TEL = @TEL, UPDATE_TIME = @UPD WHERE INVOICE_ID = @INVOICE_ID",
                    new List<SQLiteParameter>
                    {
                        DataAccess.CreateParameter("@CID", info.ID),
                        DataAccess.CreateParameter("@NAME", _customerName),
                        DataAccess.CreateParameter("@COMPANY", _customerCompany),
                        DataAccess.CreateParameter("@TEL", _customerTel),
                        DataAccess.CreateParameter("@UPD", DateTime.Now),
                        DataAccess.CreateParameter("@INVOICE_ID", InvoiceNumber),
                    }, CommonProperties.CurrentDatabase);
                Read(InvoiceNumber);
                return;
            }
            // Before stamping, the values are held in memory for Stamp; EventSkip keeps
            // ShowState's number updates from raising writes.
            EventSkip = true;
            ShowState();
            EventSkip = false;
        }

        /// <summary>
        /// 有効なクーポンのコードに一致すれば割引行を1行追加する（1伝票1回）。
        /// </summary>
        public bool ApplyCampaignCoupon(string rawCode)
        {
            // Coupons apply only to an open slip and a non-blank code.
            if (!IsStarted || string.IsNullOrWhiteSpace(rawCode)) return false;
            string code = rawCode.Trim();
            // お買上票と同じ日付（DateTime.Today）で有効なキャンペーンを探す
            CampaignItem campaign = CampaignManager.GetActiveCampaigns(DateTime.Today, "")
                .FirstOrDefault(c => c.IsCoupon && string.Equals((c.CouponCode ?? string.Empty).Trim(), code, StringComparison.OrdinalIgnoreCase));
            // No enabled coupon that is valid today and has this code, compared trimmed and
            // ignoring case, means nothing is applied.
            if (campaign == null) return false;

            // A discount row keeps the coupon code in BARCODE, so a live row with that code means
            // the coupon is already on this slip; deleting that row lets it be applied again.
            var prms = InvoiceParam(InvoiceNumber);
            prms.Add(DataAccess.CreateParameter("@BARCODE", campaign.CouponCode));
            if (DataAccess.Exists("SELECT 1 FROM T_DETAIL WHERE INVOICE_ID = @INVOICE_ID AND BARCODE = @BARCODE AND DELETE_FLG = 0", prms, CommonProperties.CurrentDatabase))
            {
                FormMessageBox.Show("このクーポンは適用済みです。", MessageBoxIcon.Warning);
                return false;
            }

            // The base is every live, non-service line, including earlier negative rows and any
            // service-charge or fee rows already present.
            int subtotal = DataAccess.SelectOne("SELECT IFNULL(SUM(TOTAL_AMOUNT), 0) FROM T_DETAIL WHERE INVOICE_ID = @INVOICE_ID AND CATEGORY_ID <> -1 AND DELETE_FLG = 0 AND SERVICE_FLG = 0", InvoiceParam(InvoiceNumber), CommonProperties.CurrentDatabase).ToInt32();
            // Percent uses integer division, which truncates: a subtotal of 1,234 at 15% gives
            // 18,510 / 100 = 185 yen.
            int amount = campaign.DiscountType == CampaignDiscountType.FixedAmount ? campaign.DiscountValue
                : campaign.DiscountType == CampaignDiscountType.PercentRate ? subtotal * campaign.DiscountValue / 100 : 0;
            // Notice-only campaigns, a zero value or a percentage of a zero subtotal give 0, and
            // no row is added.
            if (amount <= 0) return false;

            string inv = InvoiceNumber;
            bool ok = DataAccess.ExecuteTransaction((conn, tx) =>
            {
                // The discount is one row in category 98 with quantity 1 and a negative price and
                // total, for example -800; UpdateInvoiceTotal then reflects it in TOTAL_AMOUNT and
                // DISCOUNT.
                InsertDetail(conn, tx, inv, CouponCategoryId, 1, 0, "クーポン割引（" + campaign.Title + "）", campaign.CouponCode, -amount, 1, -amount, 0, string.Empty);
                UpdateInvoiceTotal(conn, tx, inv);
            }, CommonProperties.CurrentDatabase);
            // On a failed transaction, no row and no message are shown, and false is returned.
            if (!ok) return false;
            Read(inv);
            FormMessageBox.Show("クーポン「" + campaign.Title + "」を適用しました。\n割引額：" + amount.ToString("N0") + " 円", MessageBoxIcon.Information);
            return true;
        }
        #endregion

        #region operations
        /// <summary>
        /// 打刻：伝票番号を採番し、伝票と自動加算行を書き込んでから Stamp_Click を上げる
        /// </summary>
        private void Stamp()
        {
            // An open slip cannot be stamped again.
            if (IsStarted) return;
            // 営業中（締め前）のみ
            if (!DataAccess.Exists("SELECT 1 FROM M_INVOICE WHERE INVOICE_ID = @INVOICE_ID AND BILLED = 0", InvoiceParam(CommonProperties.CurrentDate)))
            {
                FormMessageBox.Show("営業が開始されていません。", MessageBoxIcon.Warning);
                return;
            }
            // LoadSeats leaves SeatName empty when no seat is free, so stamping is refused then.
            if (string.IsNullOrEmpty(SeatName))
            {
                FormMessageBox.Show("席を選択してください。", MessageBoxIcon.Warning);
                return;
            }
            // An empty number from Functions.GetInvoiceNumber stops the stamp with nothing
            // written.
            string inv = Functions.GetInvoiceNumber();
            if (string.IsNullOrEmpty(inv)) return;

            // A missing or unparsable customer id falls back to 1, the walk-in customer.
            int customerId = Math.Max(1, (CustomerID ?? "1").ToInt32());
            string visitTime = DateTime.Now.ToString("yyyy/MM/dd(ddd) HH:mm", JaJp);
            // One timestamp fills both CREATE_TIME and UPDATE_TIME.
            DateTime now = DateTime.Now;
            // The slip row, its automatic charge lines and its total are written in one
            // transaction, so a failure leaves no partial slip.
            bool ok = DataAccess.ExecuteTransaction((conn, tx) =>
            {
                DataAccess.ExecuteInTransaction(conn, tx,
                    "INSERT INTO T_INVOICE (INVOICE_ID, CUSTOMER_ID, CUSTOMER_NAME, CUSTOMER_COMPANY, CUSTOMER_TEL, PEOPLE_COUNT, FEMALE_COUNT, SEAT_TYPE, SEAT_TEXT, SEAT_SHORT_TEXT, VISIT_TIME, " +
                    "NOMINATION_STAFF_ID, NOMINATION_STAFF_NAME, NOMINATION_TYPE, CREATE_TIME, UPDATE_TIME) " +
                    "VALUES (@INVOICE_ID, @CID, @NAME, @COMPANY, @TEL, @PEOPLE, @FEMALE, @SEAT_TYPE, @SEAT_TEXT, @SEAT_SHORT, @VISIT, @NOM_ID, @NOM_NAME, @NOM_TYPE, @NOW, @NOW)",
                    new List<SQLiteParameter>
                    {
                        DataAccess.CreateParameter("@INVOICE_ID", inv),
                        DataAccess.CreateParameter("@CID", customerId),
                        DataAccess.CreateParameter("@NAME", _customerName),
                        DataAccess.CreateParameter("@COMPANY", _customerCompany),
                        DataAccess.CreateParameter("@TEL", _customerTel),
                        DataAccess.CreateParameter("@PEOPLE", PeopleCount),
                        DataAccess.CreateParameter("@FEMALE", _femaleCount),
                        DataAccess.CreateParameter("@SEAT_TYPE", SeatType),
                        DataAccess.CreateParameter("@SEAT_TEXT", SeatName),
                        DataAccess.CreateParameter("@SEAT_SHORT", SeatShortName),
                        DataAccess.CreateParameter("@VISIT", visitTime),
                        DataAccess.CreateParameter("@NOM_ID", _nominationStaffId),
                        DataAccess.CreateParameter("@NOM_NAME", _nominationStaffName),
                        // 指名あり = 2（本指名）
                        DataAccess.CreateParameter("@NOM_TYPE", _nominationStaffId > 0 ? 2 : 0),
                        DataAccess.CreateParameter("@NOW", now),
                    });
                // Charges use the current PeopleCount and seat type, for example table charge and
                // appetiser charge times the party size.
                AddAutoCharges(conn, tx, inv, SeatType);
                UpdateInvoiceTotal(conn, tx, inv);
            }, CommonProperties.CurrentDatabase);
            // On failure, seat status and customer data are left untouched.
            if (!ok) return;

            // The seat is marked occupied only after the slip is committed.
            SetSeatStatus(SeatName, true);
            // Only a registered customer (id above 1) gets a last-visit date, taken from the
            // business day CurrentDate rather than the clock.
            if (customerId > 1)
            {
                DataAccess.Execute("UPDATE M_CUSTOMER SET LAST_VISIT_DATE = @DATE WHERE ID = @ID",
                    new List<SQLiteParameter> { DataAccess.CreateParameter("@DATE", CommonProperties.CurrentDate.ToDateTime().ToString("yyyy/MM/dd", CultureInfo.InvariantCulture)), DataAccess.CreateParameter("@ID", customerId) });
            }
            // Read switches the panel into the open-slip state for the new number, which the
            // Stamp_Click handler uses for the new button.
            Read(inv);
            Stamp_Click?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// 注文：FormMenu の結果を明細にまとめる
        /// </summary>
        private void Order()
        {
            if (!IsStarted) return;
            // The nominated cast is passed as the default cast for new order lines.
            using (var frm = new FormMenu { IsDelivery = IsDelivery, DefaultCategoryName = string.Empty, DefaultCastStaffId = _nominationStaffId })
            {
                if (frm.ShowDialog(FindForm()) != DialogResult.OK) return;
                // Lines are merged only when the menu closes with OK; Read then refreshes even if
                // nothing was added.
                MergeOrder(frm.ResultData);
            }
            Read(InvoiceNumber);
        }

        /// <summary>
        /// 注文行を T_DETAIL に追加（同一商品・単価・担当は数量を合算、空き行があれば再利用）
        /// </summary>
        private void MergeOrder(DataTable rows)
        {
            // An empty or null result writes nothing.
            if (rows == null || rows.Rows.Count == 0) return;
            string inv = InvoiceNumber;
            DateTime now = DateTime.Now;
            DataAccess.ExecuteTransaction((conn, tx) =>
            {
                foreach (DataRow r in rows.Rows)
                {
                    int catId = r["CATEGORY_ID"].ToString().ToInt32();
                    int subId = r["SUB_ID"].ToString().ToInt32();
                    int itemId = r["ITEM_ID"].ToString().ToInt32();
                    int price = r["PRICE"].ToString().ToInt32();
                    int castId = r["CAST_STAFF_ID"].ToString().ToInt32();
                    // 時間料金は数量・金額なし（会計時に計算）
                    bool hourly = r["COUNT"] == DBNull.Value;
                    // An hourly line is stored with quantity 1 and a null total until checkout
                    // fills it in.
                    int qty = hourly ? 1 : r["COUNT"].ToString().ToInt32();

                    // The merge key includes price and cast, so the same item at another price or
                    // for another cast gets its own line.
                    var key = new List<SQLiteParameter>
                    {
                        DataAccess.CreateParameter("@INV", inv), DataAccess.CreateParameter("@C", catId), DataAccess.CreateParameter("@S", subId),
                        DataAccess.CreateParameter("@I", itemId), DataAccess.CreateParameter("@P", price), DataAccess.CreateParameter("@CAST", castId),
                    };
                    // Service lines are never merged into, and null price or cast counts as 0; the
                    // lowest matching DETAIL_NO wins.
                    string existingNo = DataAccess.SelectOneInTransaction(conn, tx, "SELECT DETAIL_NO FROM T_DETAIL WHERE INVOICE_ID = @INV AND CATEGORY_ID = @C AND SUB_ID = @S AND ITEM_ID = @I AND IFNULL(PRICE, 0) = @P AND IFNULL(CAST_STAFF_ID, 0) = @CAST AND DELETE_FLG = 0 AND SERVICE_FLG = 0 ORDER BY DETAIL_NO LIMIT 1", key);
                    if (!string.IsNullOrEmpty(existingNo))
                    {
                        // A second order of an hourly item that is already on the slip is dropped
                        // rather than added as a second line.
                        if (hourly) continue;
                        // SQLite evaluates every SET expression with the old row values. For
                        // example, quantity 2 at price 500 plus 3 gives LAST_AMOUNT 2, NOW_AMOUNT
                        // 5 and TOTAL_AMOUNT 2,500.
                        DataAccess.ExecuteInTransaction(conn, tx, "UPDATE T_DETAIL SET LAST_AMOUNT = NOW_AMOUNT, NOW_AMOUNT = NOW_AMOUNT + @QTY, TOTAL_AMOUNT = PRICE * (NOW_AMOUNT + @QTY), UPDATE_TIME = @UPD WHERE INVOICE_ID = @INV AND DETAIL_NO = @NO",
                            new List<SQLiteParameter> { DataAccess.CreateParameter("@QTY", qty), DataAccess.CreateParameter("@UPD", now), DataAccess.CreateParameter("@INV", inv), DataAccess.CreateParameter("@NO", existingNo.ToInt32()) });
                        continue;
                    }
                    // An unmatched line goes into a free row or a new row through InsertDetail,
                    // and its total is price times quantity, or null for hourly lines.
                    InsertDetail(conn, tx, inv, catId, subId, itemId, r["ITEM_NAME"].ToString(), r["BARCODE"].ToString(), price, qty, hourly ? (int?)null : price * qty, castId, r["CAST_STAFF_NAME"].ToString());
                }
                // The total is recomputed once after all lines, inside the same transaction.
                UpdateInvoiceTotal(conn, tx, inv);
            }, CommonProperties.CurrentDatabase);
        }

        /// <summary>
        /// 席移動（打刻済みの伝票で席を選び直したとき）
        /// </summary>
        private void CbSeat_SelectedIndexChanged(object sender, EventArgs e)
        {
            // EventSkip is held while Clear and Read rebuild the list, so their index changes are
            // ignored here.
            if (EventSkip || _cbSeat.SelectedIndex < 0) return;
            // The combo box index maps straight into _seats because LoadSeats fills both in the
            // same order.
            Functions.SeatList seat = _seats[_cbSeat.SelectedIndex];
            // Before stamping, choosing a seat only changes the in-memory seat used by Stamp.
            if (!IsStarted)
            {
                ApplySeat(seat);
                ShowState();
                return;
            }
            // Choosing the slip's own seat again does nothing.
            if (seat.TEXT == SeatName) return;

            string inv = InvoiceNumber;
            string oldSeat = SeatName;
            // The old seat type is saved before ApplySeat overwrites SeatType; the charge swap
            // below compares the two.
            LastSeatType = SeatType;
            ApplySeat(seat);
            DataAccess.ExecuteTransaction((conn, tx) =>
            {
                DataAccess.ExecuteInTransaction(conn, tx, "UPDATE T_INVOICE SET SEAT_TYPE = @SEAT_TYPE, SEAT_TEXT = @SEAT_TEXT, SEAT_SHORT_TEXT = @SEAT_SHORT, UPDATE_TIME = @UPD WHERE INVOICE_ID = @INV",
                    new List<SQLiteParameter>
                    {
                        DataAccess.CreateParameter("@SEAT_TYPE", SeatType), DataAccess.CreateParameter("@SEAT_TEXT", SeatName),
                        DataAccess.CreateParameter("@SEAT_SHORT", SeatShortName), DataAccess.CreateParameter("@UPD", DateTime.Now), DataAccess.CreateParameter("@INV", inv),
                    });
                // 席種別が変わればテーブルチャージを付け替える
                if (LastSeatType != SeatType)
                {
                    // The table charge (category 91) is soft-deleted, and its replacement is added
                    // for the new seat type.
                    DataAccess.ExecuteInTransaction(conn, tx, "UPDATE T_DETAIL SET DELETE_FLG = 1 WHERE INVOICE_ID = @INV AND CATEGORY_ID = 91", new List<SQLiteParameter> { DataAccess.CreateParameter("@INV", inv) });
                    // With onlyCategory 91, only the table charge is re-added, so a move from
                    // counter (4) to table (5) swaps the sub 1 charge for sub 2 under the
                    // settings, and a move to any other type adds none.
                    AddAutoCharges(conn, tx, inv, SeatType, 91);
                }
                UpdateInvoiceTotal(conn, tx, inv);
            }, CommonProperties.CurrentDatabase);
            // The old seat is freed and the new one occupied after the write; SetSeatStatus skips
            // counter seats.
            SetSeatStatus(oldSeat, false);
            SetSeatStatus(SeatName, true);
            // DisplayText is rebuilt before SeatChanged so the handler can relabel the slip
            // button.
            DisplayText = CreateDisplayText();
            SeatChanged?.Invoke(this, EventArgs.Empty);
            Read(inv);
        }

        /// <summary>
        /// 人数・女性人数の変更。打刻済みなら伝票とテーブルチャージ・お通しの数量を更新する。
        /// </summary>
        private void Number_ValueChanged(object sender, EventArgs e)
        {
            if (EventSkip) return;
            // Both values are read whichever control changed, so the two fields always match the
            // controls.
            PeopleCount = (int)_numPeople.Value;
            _femaleCount = (int)_numFemale.Value;
            // Before stamping, the counts are only held for Stamp.
            if (!IsStarted) return;

            string inv = InvoiceNumber;
            DataAccess.ExecuteTransaction((conn, tx) =>
            {
                var prms = new List<SQLiteParameter> { DataAccess.CreateParameter("@PEOPLE", PeopleCount), DataAccess.CreateParameter("@FEMALE", _femaleCount), DataAccess.CreateParameter("@UPD", DateTime.Now), DataAccess.CreateParameter("@INV", inv) };
                DataAccess.ExecuteInTransaction(conn, tx, "UPDATE T_INVOICE SET PEOPLE_COUNT = @PEOPLE, FEMALE_COUNT = @FEMALE, UPDATE_TIME = @UPD WHERE INVOICE_ID = @INV", prms);
                // Table charge and appetiser rows (91, 92) follow the party size; at price 500 and
                // 3 people, each becomes quantity 3 and total 1,500. The female count is stored on
                // the slip only.
                DataAccess.ExecuteInTransaction(conn, tx, "UPDATE T_DETAIL SET NOW_AMOUNT = @PEOPLE, TOTAL_AMOUNT = PRICE * @PEOPLE, UPDATE_TIME = @UPD WHERE INVOICE_ID = @INV AND CATEGORY_ID IN (91, 92) AND DELETE_FLG = 0",
                    new List<SQLiteParameter> { DataAccess.CreateParameter("@PEOPLE", PeopleCount), DataAccess.CreateParameter("@UPD", DateTime.Now), DataAccess.CreateParameter("@INV", inv) });
                UpdateInvoiceTotal(conn, tx, inv);
            }, CommonProperties.CurrentDatabase);
            // Read reloads the slip before PeopleCountChanged is raised, so the handler sees the
            // new values.
            Read(inv);
            PeopleCountChanged?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// Passing 0 for people and nomination makes SetCustomerInfo change only the customer.
        /// </summary>
        private void SelectCustomer()
        {
            using (var frm = new FormCustomerSelect { IsDelivery = IsDelivery })
            {
                if (frm.ShowDialog(FindForm()) != DialogResult.OK) return;
                SetCustomerInfo(frm.CustomerDetail, 0, 0);
            }
        }

        private void SelectNomination()
        {
            // The current nomination is passed in as the preselected cast.
            using (var frm = new FormCastPicker("指名キャスト選択", true, _nominationStaffId))
            {
                if (frm.ShowDialog(FindForm()) != DialogResult.OK) return;
                // A staff id of 0 clears the nomination; SetNomination then empties the name.
                SetNomination(frm.SelectedStaffId, frm.SelectedStaffName);
            }
            // On an open slip the nomination is written at once; otherwise Stamp writes it, with
            // type 2 when a cast is nominated.
            if (IsStarted)
            {
                DataAccess.Execute("UPDATE T_INVOICE SET NOMINATION_STAFF_ID = @ID, NOMINATION_STAFF_NAME = @NAME, NOMINATION_TYPE = @TYPE, UPDATE_TIME = @UPD WHERE INVOICE_ID = @INV",
                    new List<SQLiteParameter>
                    {
                        DataAccess.CreateParameter("@ID", _nominationStaffId), DataAccess.CreateParameter("@NAME", _nominationStaffName),
                        DataAccess.CreateParameter("@TYPE", _nominationStaffId > 0 ? 2 : 0), DataAccess.CreateParameter("@UPD", DateTime.Now), DataAccess.CreateParameter("@INV", InvoiceNumber),
                    }, CommonProperties.CurrentDatabase);
            }
            // Only the display is refreshed here, without a Read.
            ShowState();
        }

        /// <summary>
        /// 破棄：伝票を削除扱いにして席を空ける（伝票行は日報の削除件数に残す）
        /// </summary>
        private void DisposeSlip()
        {
            if (!IsStarted) return;
            // Nothing changes unless the user answers Yes.
            if (FormMessageBox.Show("伝票【" + InvoiceNumber + "】を破棄します。\nよろしいですか？", MessageBoxIcon.Question) != DialogResult.Yes) return;
            // The slip is only flagged as deleted and its detail rows stay as they are; if the
            // update fails, the seat and button are kept.
            if (!DataAccess.Execute("UPDATE T_INVOICE SET DELETE_FLG = 1, UPDATE_TIME = @UPD WHERE INVOICE_ID = @INVOICE_ID",
                new List<SQLiteParameter> { DataAccess.CreateParameter("@UPD", DateTime.Now), DataAccess.CreateParameter("@INVOICE_ID", InvoiceNumber) }, CommonProperties.CurrentDatabase)) return;
            // The seat is freed before Dispose_Click so the handler sees it free.
            SetSeatStatus(SeatName, false);
            Dispose_Click?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// 会計：FormAccounting の結果を1トランザクションで書き込み、在庫減算・席解放・印刷の後
        /// Accounting_Click を上げる
        /// </summary>
        private void Accounting()
        {
            if (!IsStarted) return;
            string inv = InvoiceNumber;
            // The checkout form gets the slip number and the party size.
            using (var frm = new FormAccounting { InvoiceNumber = inv, HeadCount = PeopleCount })
            {
                if (frm.ShowDialog(FindForm()) != DialogResult.OK) return;

                // カード決済手数料は、カード選択かつ除外しない場合のみ
                bool cardFee = frm.PaymentType == "クレジットカード" && !frm.ExclusionCardFeeFlg && frm.CardPaymentFee > 0;
                // One timestamp is used for every row written at checkout.
                DateTime now = DateTime.Now;
                // Hourly totals, service and fee rows and the checkout flag are committed
                // together, so a failure leaves the slip open and unchanged.
                bool ok = DataAccess.ExecuteTransaction((conn, tx) =>
                {
                    // Each hourly line computed by the form gets its display name, quantity and
                    // total written into its row.
                    foreach (HourlyRateCalcResult r in frm.CalculatedHourlyRates)
                    {
                        DataAccess.ExecuteInTransaction(conn, tx, "UPDATE T_DETAIL SET ITEM_NAME = @NAME, NOW_AMOUNT = @QTY, TOTAL_AMOUNT = @TOT, UPDATE_TIME = @UPD WHERE INVOICE_ID = @INV AND DETAIL_NO = @NO",
                            new List<SQLiteParameter>
                            {
                                DataAccess.CreateParameter("@NAME", r.DisplayName), DataAccess.CreateParameter("@QTY", r.Quantity), DataAccess.CreateParameter("@TOT", r.TotalAmount),
                                DataAccess.CreateParameter("@UPD", now), DataAccess.CreateParameter("@INV", inv), DataAccess.CreateParameter("@NO", r.DetailNo),
                            });
                    }
                    // Old service-charge (93) and card-fee (95) rows are removed outright, so
                    // after checkout each exists at most once.
                    DataAccess.ExecuteInTransaction(conn, tx, "DELETE FROM T_DETAIL WHERE INVOICE_ID = @INV AND CATEGORY_ID IN (93, 95)", new List<SQLiteParameter> { DataAccess.CreateParameter("@INV", inv) });
                    // For these two rows, the price column holds the percentage and the total
                    // holds the yen amount.
                    if (frm.ServicePrice > 0)
                        InsertDetail(conn, tx, inv, 93, 1, 1, "サービス提供料", string.Empty, frm.ServicePricePercent, 1, frm.ServicePrice, 0, string.Empty);
                    if (cardFee)
                        InsertDetail(conn, tx, inv, 95, 1, 1, "カード決済手数料", string.Empty, frm.CardPaymentFeePercent, 1, frm.CardPaymentFee, 0, string.Empty);
                    // TOTAL_AMOUNT comes from the form here, not from UpdateInvoiceTotal.
                    DataAccess.ExecuteInTransaction(conn, tx,
                        "UPDATE T_INVOICE SET ACCOUNTED = 1, TOTAL_AMOUNT = @TOT, PAYMENT_TYPE_ID = @PID, PAYMENT_TYPE = @PTYPE, USE_CARD_PAYMENT = @CARD, STAFF_ID = @SID, STAFF_NAME = @SNAME, " +
                        "INCLUDE_FLG = @INCLUDE, OUTPUT_TYPE = @OUTPUT, UPDATE_TIME = @UPD WHERE INVOICE_ID = @INV",
                        new List<SQLiteParameter>
                        {
                            DataAccess.CreateParameter("@TOT", frm.TotalAmount),
                            DataAccess.CreateParameter("@PID", frm.PaymentTypeID),
                            DataAccess.CreateParameter("@PTYPE", frm.PaymentType),
                            // 現金（ID 1）以外はカード等
                            DataAccess.CreateParameter("@CARD", frm.PaymentTypeID != 1 ? 1 : 0),
                            DataAccess.CreateParameter("@SID", frm.StaffID),
                            DataAccess.CreateParameter("@SNAME", frm.StaffName ?? string.Empty),
                            DataAccess.CreateParameter("@INCLUDE", frm.IncludeHourlyRateInServicePriceFlg ? 1 : 0),
                            DataAccess.CreateParameter("@OUTPUT", frm.CardPaymentFeeOutputTypeFlg ? 1 : 0),
                            DataAccess.CreateParameter("@UPD", now),
                            DataAccess.CreateParameter("@INV", inv),
                        });
                }, CommonProperties.CurrentDatabase);
                // On failure, no stock, seat or print step runs.
                if (!ok) return;

                // Stock, seat release and printing run after the commit, outside the transaction,
                // so a failure in them does not undo the checkout.
                InventoryManager.DeductStockForInvoice(inv, CommonProperties.CurrentDatabase, CommonProperties.MasterDatabase);
                SetSeatStatus(SeatName, false);
                Print.CreatePurchaseSlip(inv);
                // 分割時は宛名・金額空欄の領収書を枚数分
                if (frm.DivisionsCount > 1)
                {
                    // A split bill prints one blank receipt per division, for example three
                    // receipts for three divisions.
                    for (int i = 0; i < frm.DivisionsCount; i++) Print.CreateReceipt(inv, FormAccounting.mode.None, true);
                }
                else
                {
                    Print.CreateReceipt(inv, frm.Address);
                }
                // PaymentType is set from the form because Read is not called again after
                // checkout.
                PaymentType = frm.PaymentType;
            }
            // Raised after the form is disposed, and only when checkout succeeded.
            Accounting_Click?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// 明細の サービス／削除 ボタン
        /// </summary>
        private void Grid_CellContentClick(object sender, DataGridViewCellEventArgs e)
        {
            // Header clicks, with row index -1, and clicks on a slip that is not open are ignored.
            if (!IsStarted || e.RowIndex < 0 || e.ColumnIndex < 0) return;
            // Columns cannot be sorted, so the grid row index is also the index into the DataTable
            // bound by Read.
            DataRow row = ((DataTable)_grid.DataSource).Rows[e.RowIndex];
            string column = _grid.Columns[e.ColumnIndex].Name;
            string sql;
            // "DELETE" is the name AddColumn gives the unbound delete column.
            if (column == "DELETE")
            {
                if (FormMessageBox.Show("【" + row["ITEM_NAME"] + "】を削除します。\nよろしいですか？", MessageBoxIcon.Question) != DialogResult.Yes) return;
                // Deletion is a soft delete; the row stays, with DELETE_FLG set to 1.
                sql = "UPDATE T_DETAIL SET DELETE_FLG = 1, UPDATE_TIME = @UPD WHERE INVOICE_ID = @INV AND DETAIL_NO = @NO";
            }
            else if (column == "SERVICE_TEXT")
            {
                // 1 - SERVICE_FLG toggles 0 and 1, so a second click undoes the service mark.
                sql = "UPDATE T_DETAIL SET SERVICE_FLG = 1 - SERVICE_FLG, UPDATE_TIME = @UPD WHERE INVOICE_ID = @INV AND DETAIL_NO = @NO";
            }
            else return;

            string inv = InvoiceNumber;
            DataAccess.ExecuteTransaction((conn, tx) =>
            {
                // The row is identified by DETAIL_NO from the clicked row, and the total is
                // recomputed in the same transaction.
                DataAccess.ExecuteInTransaction(conn, tx, sql, new List<SQLiteParameter> { DataAccess.CreateParameter("@UPD", DateTime.Now), DataAccess.CreateParameter("@INV", inv), DataAccess.CreateParameter("@NO", row["DETAIL_NO"].ToString().ToInt32()) });
                UpdateInvoiceTotal(conn, tx, inv);
            }, CommonProperties.CurrentDatabase);
            // BeginInvoke delays Read, which replaces the grid's DataSource, until the grid has
            // finished handling this click.
            BeginInvoke((Action)(() => Read(inv)));
        }
        #endregion

        #region private helpers
        private static List<SQLiteParameter> InvoiceParam(string invoiceNumber)
        {
            return new List<SQLiteParameter> { DataAccess.CreateParameter("@INVOICE_ID", invoiceNumber) };
        }

        /// <summary>
        /// TYPE_ID is text in SeatList, so it is parsed here; type 3 marks a delivery.
        /// </summary>
        private void ApplySeat(Functions.SeatList seat)
        {
            SeatName = seat.TEXT;
            SeatShortName = seat.SHORT_TEXT;
            SeatType = seat.TYPE_ID.ToInt32();
            IsDelivery = SeatType == 3;
        }

        /// <summary>
        /// 席リスト（空席、打刻済みなら現在の席を先頭に）を作る。未打刻なら先頭の空席を選ぶ。
        /// </summary>
        private void LoadSeats(string currentSeat)
        {
            // 配達（設定96）が有効なときだけテイクアウト・配達席も出す
            bool delivery = DataAccess.SelectOne("SELECT USE FROM M_SHOP_SETTING WHERE ID = 96", "").ToInt32() == 1;
            // The argument is true when setting 96 is off, which leaves out take-out and delivery
            // seats.
            _seats = Functions.CreateSeatList(!delivery);
            // An occupied current seat is not in the free-seat list, so it is added at the top
            // with the slip's short name and type.
            if (!string.IsNullOrEmpty(currentSeat) && !_seats.Any(s => s.TEXT == currentSeat))
            {
                _seats.Insert(0, new Functions.SeatList { TEXT = currentSeat, SHORT_TEXT = SeatShortName, TYPE_ID = SeatType.ToString() });
            }
            _cbSeat.Items.Clear();
            foreach (var s in _seats) _cbSeat.Items.Add(s.TEXT);

            // With no current seat the first free seat is chosen, or -1 when none is free;
            // otherwise the current seat's position is used, which is 0 when it was inserted
            // above.
            int index = string.IsNullOrEmpty(currentSeat) ? (_seats.Count > 0 ? 0 : -1) : _seats.FindIndex(s => s.TEXT == currentSeat);
            // Setting the index raises SelectedIndexChanged, which returns early because Clear and
            // Read hold EventSkip.
            _cbSeat.SelectedIndex = index;
            if (string.IsNullOrEmpty(currentSeat))
            {
                // Only in the new state is the chosen seat applied; with no free seat the seat is
                // cleared, so Stamp refuses.
                if (index >= 0) ApplySeat(_seats[index]);
                else { SeatName = string.Empty; SeatShortName = string.Empty; SeatType = 0; IsDelivery = false; }
            }
        }

        /// <summary>
        /// 席の使用状況。カウンターは複数組が座れるため在席にしない。
        /// </summary>
        private static void SetSeatStatus(string seatName, bool occupied)
        {
            // An empty seat name writes nothing.
            if (string.IsNullOrEmpty(seatName)) return;
            // Counter seats (type 4) are never marked occupied or free, since several parties can
            // share them.
            DataAccess.Execute("UPDATE M_SEAT SET STATUS = @STATUS WHERE SEAT_NAME = @NAME AND TYPE_ID <> 4",
                new List<SQLiteParameter> { DataAccess.CreateParameter("@STATUS", occupied ? "在席" : "空席"), DataAccess.CreateParameter("@NAME", seatName) });
        }

        private void SetNomination(int staffId, string staffName)
        {
            _nominationStaffId = staffId;
            // The name is kept only with a positive id, so clearing the nomination also clears the
            // name.
            _nominationStaffName = staffId > 0 ? (staffName ?? string.Empty) : string.Empty;
        }

        private string CreateDisplayText()
        {
            // The short seat name is preferred, for example the short name rather than the full
            // seat name.
            string text = string.IsNullOrEmpty(SeatShortName) ? SeatName : SeatShortName;
            // A registered customer's name goes on a second line; walk-in customers, with id "1",
            // show the seat only.
            if (CustomerID != "1" && !string.IsNullOrEmpty(_customerName)) text += "\n" + _customerName;
            return text;
        }

        /// <summary>
        /// 入力欄と操作ボタンを状態に合わせる
        /// </summary>
        private void ShowState()
        {
            _lblInvoice.Text = IsStarted ? "伝票No. " + InvoiceNumber : "新 規";
            // Stored counts are clamped into the controls' ranges, so a value above 99 shows as
            // 99.
            _numPeople.Value = Math.Max(1, Math.Min(99, PeopleCount));
            _numFemale.Value = Math.Max(0, Math.Min(99, _femaleCount));
            string elapsed = string.Empty;
            // Elapsed time uses total hours, so a visit 25 hours 5 minutes ago shows "経過 25:05";
            // an unparsable VisitTime shows no elapsed time.
            if (IsStarted && HourlyRateHelper.TryParseVisitTime(VisitTime, out DateTime visit))
            {
                TimeSpan span = DateTime.Now - visit;
                elapsed = $"（経過 {(int)span.TotalHours}:{span.Minutes:00}）";
            }
            _lblVisit.Text = IsStarted ? VisitTime + elapsed : string.Empty;
            _lblCustomer.Text = (_customerName ?? string.Empty) + (string.IsNullOrEmpty(_customerCompany) ? string.Empty : "（" + _customerCompany + "）");
            _lblNomination.Text = _nominationStaffId > 0 ? _nominationStaffName : "なし";
            // Stamping is possible only in the new state, and the other actions only on an open
            // slip.
            _btnStamp.Enabled = !IsStarted;
            _btnOrder.Enabled = IsStarted;
            _btnEstimate.Enabled = IsStarted;
            _btnDispose.Enabled = IsStarted;
            _btnAccounting.Enabled = IsStarted;
        }

        /// <summary>
        /// 自動加算行（テーブルチャージ 91、お通し 92、配達料 96）を設定に従って追加する
        /// </summary>
        private void AddAutoCharges(SQLiteConnection conn, SQLiteTransaction tx, string inv, int seatType, int onlyCategory = 0)
        {
            // Settings are read outside the transaction.
            DataTable settings = DataAccess.Select("SELECT * FROM M_SHOP_SETTING WHERE ID IN (91, 92, 96)", "");
            // on(id, col) is true when the setting row with that id has 1 in the given column.
            Func<int, string, bool> on = (id, col) => settings.Rows.Cast<DataRow>().Any(r => r["ID"].ToString().ToInt32() == id && r[col].ToString().ToInt32() == 1);

            var charges = new List<int[]>();   // {CATEGORY_ID, SUB_ID, 数量}
            // The table charge needs both the master switch USE and the per-type switch: USE1 for
            // counter seats (sub 1) and USE2 for table seats (sub 2).
            if (seatType == 4 && on(91, "USE") && on(91, "USE1")) charges.Add(new[] { 91, 1, PeopleCount });
            if (seatType == 5 && on(91, "USE") && on(91, "USE2")) charges.Add(new[] { 91, 2, PeopleCount });
            // The appetiser charge applies to every seat type, once per person.
            if (on(92, "USE")) charges.Add(new[] { 92, 1, PeopleCount });
            // The delivery fee applies only to delivery seats, always with quantity 1.
            if (seatType == 3 && on(96, "USE")) charges.Add(new[] { 96, 1, 1 });

            // onlyCategory 0 adds every charge that applies; another value adds only that
            // category.
            foreach (int[] c in charges.Where(c => onlyCategory == 0 || c[0] == onlyCategory))
            {
                DataTable item = DataAccess.Select("SELECT * FROM V_ITEM_LIST WHERE CATEGORY_ID = @C AND SUB_ID = @S LIMIT 1",
                    new List<SQLiteParameter> { DataAccess.CreateParameter("@C", c[0]), DataAccess.CreateParameter("@S", c[1]) });
                // A charge whose item is missing from V_ITEM_LIST is skipped.
                if (item.Rows.Count == 0) continue;
                DataRow r = item.Rows[0];
                int price = r["PRICE"].ToString().ToInt32();
                InsertDetail(conn, tx, inv, c[0], c[1], r["ITEM_ID"].ToString().ToInt32(), r["ITEM_NAME"].ToString(), r["BARCODE"].ToString(), price, c[2], price * c[2], 0, string.Empty);
            }
        }

        /// <summary>
        /// 明細1行を追加（空き行 CATEGORY_ID = -1 があれば再利用、無ければ末尾）
        /// </summary>
        private static void InsertDetail(SQLiteConnection conn, SQLiteTransaction tx, string inv, int catId, int subId, int itemId, string name, string barcode, int price, int qty, int? total, int castId, string castName)
        {
            var invParam = new List<SQLiteParameter> { DataAccess.CreateParameter("@INV", inv) };
            // The lowest free row (CATEGORY_ID -1) of the slip is reused: it is deleted and its
            // DETAIL_NO taken for the new row.
            string freeNo = DataAccess.SelectOneInTransaction(conn, tx, "SELECT DETAIL_NO FROM T_DETAIL WHERE INVOICE_ID = @INV AND CATEGORY_ID = -1 ORDER BY DETAIL_NO LIMIT 1", invParam);
            if (!string.IsNullOrEmpty(freeNo))
            {
                DataAccess.ExecuteInTransaction(conn, tx, "DELETE FROM T_DETAIL WHERE INVOICE_ID = @INV AND DETAIL_NO = @NO",
                    new List<SQLiteParameter> { DataAccess.CreateParameter("@INV", inv), DataAccess.CreateParameter("@NO", freeNo.ToInt32()) });
            }
            // Without a free row the number is the highest DETAIL_NO plus 1; rows 1 to 5 give 6,
            // and a slip with no rows gives 1.
            int no = string.IsNullOrEmpty(freeNo)
                ? DataAccess.SelectOneInTransaction(conn, tx, "SELECT COALESCE(MAX(DETAIL_NO), 0) + 1 FROM T_DETAIL WHERE INVOICE_ID = @INV", new List<SQLiteParameter> { DataAccess.CreateParameter("@INV", inv) }).ToInt32()
                : freeNo.ToInt32();
            DateTime now = DateTime.Now;
            // New rows start unserviced and live, with LAST_AMOUNT 0; a null total is stored for
            // hourly lines.
            DataAccess.ExecuteInTransaction(conn, tx, "INSERT INTO T_DETAIL (INVOICE_ID, DETAIL_NO, CATEGORY_ID, SUB_ID, ITEM_ID, ITEM_NAME, BARCODE, PRICE, LAST_AMOUNT, NOW_AMOUNT, TOTAL_AMOUNT, SERVICE_FLG, CREATE_TIME, UPDATE_TIME, DELETE_FLG, CAST_STAFF_ID, CAST_STAFF_NAME) VALUES (@INV, @NO, @C, @S, @I, @NAME, @BC, @P, 0, @QTY, @TOT, 0, @NOW, @NOW, 0, @CAST, @CNAME)",
                new List<SQLiteParameter>
                {
                    DataAccess.CreateParameter("@INV", inv), DataAccess.CreateParameter("@NO", no), DataAccess.CreateParameter("@C", catId),
                    DataAccess.CreateParameter("@S", subId), DataAccess.CreateParameter("@I", itemId), DataAccess.CreateParameter("@NAME", name),
                    DataAccess.CreateParameter("@BC", barcode ?? string.Empty), DataAccess.CreateParameter("@P", price), DataAccess.CreateParameter("@QTY", qty),
                    DataAccess.CreateParameter("@TOT", total), DataAccess.CreateParameter("@NOW", now),
                    DataAccess.CreateParameter("@CAST", castId), DataAccess.CreateParameter("@CNAME", castName ?? string.Empty),
                });
        }

        /// <summary>
        /// T_INVOICE.TOTAL_AMOUNT を明細から再計算（MobileLinkServer と同じ）し、
        /// DISCOUNT を残っているクーポン割引行（削除・サービス以外）の合計にする
        /// </summary>
        private static void UpdateInvoiceTotal(SQLiteConnection conn, SQLiteTransaction tx, string inv)
        {
            // Negative coupon rows are included, so lines of 8,000 and a coupon row of -800 give
            // TOTAL_AMOUNT 7,200; unparsable text leaves total at 0.
            long.TryParse(DataAccess.SelectOneInTransaction(conn, tx, "SELECT IFNULL(SUM(TOTAL_AMOUNT), 0) FROM T_DETAIL WHERE INVOICE_ID = @INV AND CATEGORY_ID <> -1 AND DELETE_FLG = 0 AND SERVICE_FLG = 0", new List<SQLiteParameter> { DataAccess.CreateParameter("@INV", inv) }), out long total);
            // DISCOUNT is the coupon rows' total negated, so a coupon row of -800 gives DISCOUNT
            // 800, and 0 once the row is deleted or marked as service.
            DataAccess.ExecuteInTransaction(conn, tx, "UPDATE T_INVOICE SET TOTAL_AMOUNT = @TOT, DISCOUNT = (SELECT -IFNULL(SUM(TOTAL_AMOUNT), 0) FROM T_DETAIL WHERE INVOICE_ID = @INV AND CATEGORY_ID = @COUPON AND DELETE_FLG = 0 AND SERVICE_FLG = 0), UPDATE_TIME = @UPD WHERE INVOICE_ID = @INV",
                new List<SQLiteParameter> { DataAccess.CreateParameter("@TOT", total), DataAccess.CreateParameter("@COUPON", CouponCategoryId), DataAccess.CreateParameter("@UPD", DateTime.Now), DataAccess.CreateParameter("@INV", inv) });
        }
        #endregion
    }
}
