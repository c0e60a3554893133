/*
 * Lets staff keep a list of promotional campaigns, each with a title, a message, a date range, an
 * optional fixed or percentage coupon and an enabled flag, all stored and read through
 * CampaignManager. The constructor builds the controls, applies the current language, loads the
 * list and opens an empty draft. Picking a list row copies that campaign into the editor and
 * records its id in _editingId, while Save and Test Print both read the editor back through
 * BuildDraftItem. UpdateDiscountControlsState is the one place that ties the chosen discount type
 * to the amount range, unit label, coupon code and barcode image, so every path that changes the
 * type ends by calling it.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using ObtaFen.Net.Classes;

namespace ObtaFen.Net.Forms
{
    /// <summary>
    /// キャンペーン・割引クーポン登録／管理画面。
    /// ・ヘッダー右上の言語切替ボタンで、即座に言語を切替可能。
    /// ・キャンペーンは登録した開始日〜終了日までの期間中のみ、お買上票(明細票)の末尾へ自動印字される。
    /// ・割引種別が定額／割引率の場合はクーポンコードが自動採番され、CODE128バーコードのプレビューを表示する。
    /// ・多言語対応（言語切替時はアプリ全体の再起動を行わず、即座に再翻訳・再描画）。
    /// </summary>
    public class FormCampaign : Form
    {
        private Label _lblHeader;
        private System.Windows.Forms.Button _btnLang;
        private GroupBox _grpList;
        private ListView _lvCampaigns;
        private System.Windows.Forms.Button _btnNew;
        private System.Windows.Forms.Button _btnDelete;
        private GroupBox _grpEditor;
        private Label _lblTitle;
        private TextBox _txtTitle;
        private Label _lblBody;
        private TextBox _txtBody;
        private Label _lblPeriod;
        private DateTimePicker _dtStart;
        private Label _lblTilde;
        private DateTimePicker _dtEnd;
        private Label _lblPeriodNote;
        private Label _lblDiscount;
        private RadioButton _rbNotice;
        private RadioButton _rbFixed;
        private RadioButton _rbPercent;
        private NumericUpDown _numDiscount;
        private Label _lblDiscountUnit;
        private Label _lblCouponCodeTitle;
        private TextBox _txtCouponCode;
        private PictureBox _picBarcode;
        private CheckBox _chkEnabled;
        private System.Windows.Forms.Button _btnTestPrint;
        private System.Windows.Forms.Button _btnSave;
        private System.Windows.Forms.Button _btnClose;

        /// <summary>現在編集中のキャンペーンID（0=新規）</summary>
        private int _editingId = 0;
        /// <summary>一覧キャッシュ</summary>
        private List<CampaignItem> _items = new List<CampaignItem>();

        /// <summary>コンストラクタ：レイアウトと多言語テキストを初期化する。</summary>
        public FormCampaign()
        {
            // InitializeLayout must run first because the three calls after it all write to
            // controls it creates. ReloadList is called without an id, so no row is selected and
            // the editor that StartNewDraft prepares stays a new, unsaved campaign.
            this.InitializeLayout();
            Functions.RoundedCornersForm(this);
            this.ApplyLocalizedTexts();
            this.ReloadList();
            this.StartNewDraft();
        }

        // ============================================================
        //  UI レイアウト
        // ============================================================

        /// <summary>4言語から現在言語の文字列を選択するヘルパー。</summary>
        private static string L(string ja, string zhTw, string zhCn, string en)
        {
            // Any language value other than the three listed falls through to the ja argument,
            // which is why every caller passes the Japanese text first.
            switch (AppLocalizer.CurrentLanguage)
            {
                case AppLanguage.ZhTw: return zhTw;
                case AppLanguage.ZhCn: return zhCn;
                case AppLanguage.En:   return en;
                default:               return ja;
            }
        }

        /// <summary>画面コンポーネントの生成・配置を行う。</summary>
        private void InitializeLayout()
        {
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.StartPosition = FormStartPosition.CenterScreen;
            // Every Location and Size below is hard-coded against this client size, and
            // FixedDialog with no maximize keeps the window from being resized around them.
            this.ClientSize = new Size(1080, 720);
            this.BackColor = Color.FromArgb(245, 247, 250);
            this.Font = new Font("Yu Gothic UI", 10F, FontStyle.Regular);

            // ヘッダー帯（紺系）＋言語切替ボタン
            Panel pnlHeader = new Panel
            {
                Dock = DockStyle.Top,
                Height = 64,
                BackColor = Color.FromArgb(15, 23, 42)
            };
            // Docked to the bottom of the header panel, so it draws a thin accent line under the
            // header text and language button.
            Panel pnlGold = new Panel
            {
                Dock = DockStyle.Bottom,
                Height = 4,
                BackColor = Color.FromArgb(197, 160, 89)
            };
            // Created without text, because ApplyLocalizedTexts sets the header caption and its
            // font for the current language.
            this._lblHeader = new Label
            {
                ForeColor = Color.White,
                Font = new Font("Yu Gothic UI", 14.5F, FontStyle.Bold),
                Location = new Point(22, 15),
                Size = new Size(860, 34)
            };
            // The placeholder caption is replaced by ApplyLocalizedTexts with the display name of
            // the current language.
            this._btnLang = MakeBtn("言語 / Lang", new Point(920, 14), new Size(140, 34),
                Color.FromArgb(30, 64, 175), Color.White);
            this._btnLang.Name = "ButtonLanguage";
            // Opens the picker modally and changes nothing unless it returns OK, so cancelling
            // leaves the stored language and every text as they were.
            this._btnLang.Click += delegate
            {
                using (FormLanguagePicker dlg = new FormLanguagePicker(AppLocalizer.CurrentLanguage))
                {
                    if (dlg.ShowDialog(this) == DialogResult.OK)
                    {
                        // 再起動を行わず、アプリ全体の表示言語を即座に切り替える
                        AppLocalizer.SaveToDatabase(dlg.SelectedLanguage, "");
                        // This form's texts and fonts are refreshed, then the list is rebuilt with
                        // the current campaign reselected so its localized status and discount
                        // labels change too. Reselecting the row reloads the editor from the
                        // stored copy of that campaign.
                        this.ApplyLocalizedTexts();
                        this.ReloadList(this._editingId);
                        // Other open forms are updated only after this form has refreshed itself.
                        AppLocalizer.ApplyAllOpenForms();
                    }
                }
            };
            pnlHeader.Controls.Add(this._lblHeader);
            pnlHeader.Controls.Add(this._btnLang);
            pnlHeader.Controls.Add(pnlGold);
            this.Controls.Add(pnlHeader);

            // --- 左側：登録済み一覧 ---
            this._grpList = new GroupBox
            {
                Location = new Point(20, 78),
                Size = new Size(492, 566),
                Font = new Font("Yu Gothic UI", 10F, FontStyle.Bold),
                ForeColor = Color.FromArgb(15, 23, 42)
            };
            // MultiSelect is off so the editor always maps to at most one campaign, and
            // HideSelection is off so the chosen row stays highlighted while focus is in the
            // editor fields.
            this._lvCampaigns = new ListView
            {
                Location = new Point(14, 28),
                Size = new Size(464, 476),
                View = View.Details,
                FullRowSelect = true,
                GridLines = true,
                MultiSelect = false,
                HideSelection = false,
                Font = new Font("Yu Gothic UI", 9.2F, FontStyle.Regular)
            };
            // Headers start empty and are filled by index 0 to 3 in ApplyLocalizedTexts.
            // ReloadList adds sub-items in the same order (status, title, period, discount/code),
            // so the three places must stay in step.
            this._lvCampaigns.Columns.Add("", 66);
            this._lvCampaigns.Columns.Add("", 152);
            this._lvCampaigns.Columns.Add("", 120);
            this._lvCampaigns.Columns.Add("", 108);
            this._lvCampaigns.SelectedIndexChanged += new EventHandler(this.LvCampaigns_SelectedIndexChanged);
            // Label text comes from ApplyLocalizedTexts; clicking it discards whatever is in the
            // editor and starts a fresh draft.
            this._btnNew = MakeBtn("", new Point(14, 514), new Size(224, 40),
                Color.FromArgb(30, 64, 175), Color.White);
            this._btnNew.Click += delegate { this.StartNewDraft(); };
            // Deletion is driven by _editingId rather than by the list selection.
            this._btnDelete = MakeBtn("", new Point(254, 514), new Size(224, 40),
                Color.FromArgb(185, 28, 28), Color.White);
            this._btnDelete.Click += new EventHandler(this.BtnDelete_Click);
            this._grpList.Controls.AddRange(new Control[] { this._lvCampaigns, this._btnNew, this._btnDelete });
            this.Controls.Add(this._grpList);

            // --- 右側：編集パネル（期間・内容・割引・バーコード） ---
            this._grpEditor = new GroupBox
            {
                Location = new Point(526, 78),
                Size = new Size(534, 566),
                Font = new Font("Yu Gothic UI", 10F, FontStyle.Bold),
                ForeColor = Color.FromArgb(15, 23, 42)
            };
            this._lblTitle = new Label { Location = new Point(18, 30), Size = new Size(498, 22), Font = new Font("Yu Gothic UI", 9.3F, FontStyle.Bold) };
            this._txtTitle = new TextBox { Location = new Point(18, 54), Size = new Size(498, 30), Font = new Font("Yu Gothic UI", 10.5F, FontStyle.Bold) };
            // Opens an on-screen keyboard each time the field gains focus, as the body field does
            // below.
            this._txtTitle.Enter += delegate { TouchKeyboard.Open(150); };
            this._lblBody = new Label { Location = new Point(18, 92), Size = new Size(498, 22), Font = new Font("Yu Gothic UI", 9.3F, FontStyle.Bold) };
            this._txtBody = new TextBox
            {
                Location = new Point(18, 116),
                Size = new Size(498, 92),
                Multiline = true,
                ScrollBars = ScrollBars.Vertical,
                Font = new Font("Yu Gothic UI", 9.8F, FontStyle.Regular)
            };
            this._txtBody.Enter += delegate { TouchKeyboard.Open(150); };
            // 期間入力は DateTimePicker による日付選択
            this._lblPeriod = new Label { Location = new Point(18, 218), Size = new Size(498, 22), Font = new Font("Yu Gothic UI", 9.3F, FontStyle.Bold) };
            // Short format shows only a date, and BuildDraftItem keeps only the date part, so no
            // time of day reaches a stored campaign.
            this._dtStart = new DateTimePicker { Location = new Point(18, 242), Size = new Size(216, 30), Format = DateTimePickerFormat.Short, Font = new Font("Yu Gothic UI", 10F) };
            this._lblTilde = new Label { Text = "〜", Location = new Point(238, 244), Size = new Size(34, 26), TextAlign = ContentAlignment.MiddleCenter, Font = new Font("Yu Gothic UI", 11F, FontStyle.Bold) };
            this._dtEnd = new DateTimePicker { Location = new Point(276, 242), Size = new Size(216, 30), Format = DateTimePickerFormat.Short, Font = new Font("Yu Gothic UI", 10F) };
            // Caption set by ApplyLocalizedTexts; the amber colour matches the test print button.
            this._lblPeriodNote = new Label { Location = new Point(18, 276), Size = new Size(498, 22), Font = new Font("Yu Gothic UI", 8.4F, FontStyle.Regular), ForeColor = Color.FromArgb(180, 83, 9) };
            this._lblDiscount = new Label { Location = new Point(18, 306), Size = new Size(498, 22), Font = new Font("Yu Gothic UI", 9.3F, FontStyle.Bold) };
            // Notice Only starts checked so a fresh form shows no amount, no code and no barcode.
            this._rbNotice = new RadioButton { Location = new Point(20, 332), Size = new Size(162, 26), Font = new Font("Yu Gothic UI", 9.2F, FontStyle.Bold), Checked = true };
            this._rbFixed = new RadioButton { Location = new Point(186, 332), Size = new Size(162, 26), Font = new Font("Yu Gothic UI", 9.2F, FontStyle.Bold) };
            this._rbPercent = new RadioButton { Location = new Point(352, 332), Size = new Size(164, 26), Font = new Font("Yu Gothic UI", 9.2F, FontStyle.Bold) };
            // All three buttons share one handler. When the choice moves, both the button being
            // cleared and the one being set raise CheckedChanged, so UpdateDiscountControlsState
            // can run twice per click; it handles that because it works only from the current
            // Checked state.
            this._rbNotice.CheckedChanged += new EventHandler(this.DiscountType_Changed);
            this._rbFixed.CheckedChanged += new EventHandler(this.DiscountType_Changed);
            this._rbPercent.CheckedChanged += new EventHandler(this.DiscountType_Changed);
            // These are only starting values; UpdateDiscountControlsState resets Maximum and
            // Increment for each discount type.
            this._numDiscount = new NumericUpDown
            {
                Location = new Point(20, 364),
                Size = new Size(140, 30),
                Minimum = 0,
                Maximum = 1000000,
                Increment = 100,
                ThousandsSeparator = true,
                Font = new Font("Yu Gothic UI", 10.5F, FontStyle.Bold)
            };
            // Text depends on the discount type, so only UpdateDiscountControlsState sets it.
            this._lblDiscountUnit = new Label { Location = new Point(166, 366), Size = new Size(64, 26), Font = new Font("Yu Gothic UI", 10F, FontStyle.Bold), TextAlign = ContentAlignment.MiddleLeft };
            this._lblCouponCodeTitle = new Label { Location = new Point(236, 366), Size = new Size(124, 26), Font = new Font("Yu Gothic UI", 9.2F, FontStyle.Bold), TextAlign = ContentAlignment.MiddleRight };
            // Read-only, so a code only ever comes from CampaignManager.GenerateNextCouponCode or
            // from a stored campaign.
            this._txtCouponCode = new TextBox
            {
                Location = new Point(364, 364),
                Size = new Size(152, 30),
                ReadOnly = true,
                BackColor = Color.FromArgb(241, 245, 249),
                Font = new Font("Consolas", 11F, FontStyle.Bold),
                TextAlign = HorizontalAlignment.Center
            };
            // バーコードプレビュー（CODE128）
            this._picBarcode = new PictureBox
            {
                Location = new Point(18, 402),
                Size = new Size(498, 66),
                SizeMode = PictureBoxSizeMode.Zoom,
                BackColor = Color.White,
                BorderStyle = BorderStyle.FixedSingle
            };
            // Checked by default, so a new campaign is saved enabled unless the box is cleared.
            // Disabled campaigns are shown grey in the list.
            this._chkEnabled = new CheckBox
            {
                Location = new Point(18, 476),
                Size = new Size(498, 26),
                Font = new Font("Yu Gothic UI", 9.6F, FontStyle.Bold),
                ForeColor = Color.FromArgb(21, 128, 61),
                Checked = true
            };
            // Prints whatever is in the editor without saving it first.
            this._btnTestPrint = MakeBtn("", new Point(18, 514), new Size(238, 40),
                Color.FromArgb(180, 83, 9), Color.White);
            this._btnTestPrint.Click += new EventHandler(this.BtnTestPrint_Click);
            // Runs validation and then stores the editor contents as a new or updated campaign.
            this._btnSave = MakeBtn("", new Point(272, 514), new Size(244, 40),
                Color.FromArgb(22, 128, 72), Color.White);
            this._btnSave.Click += new EventHandler(this.BtnSave_Click);
            this._grpEditor.Controls.AddRange(new Control[] {
                this._lblTitle, this._txtTitle,
                this._lblBody, this._txtBody,
                this._lblPeriod, this._dtStart, this._lblTilde, this._dtEnd,
                this._lblPeriodNote,
                this._lblDiscount, this._rbNotice, this._rbFixed, this._rbPercent,
                this._numDiscount, this._lblDiscountUnit,
                this._lblCouponCodeTitle, this._txtCouponCode, this._picBarcode,
                this._chkEnabled, this._btnTestPrint, this._btnSave
            });
            this.Controls.Add(this._grpEditor);

            this._btnClose = MakeBtn("", new Point(860, 660), new Size(200, 44),
                Color.FromArgb(15, 23, 42), Color.White);
            // Closes at once; unsaved editor changes are not stored.
            this._btnClose.Click += delegate { this.Close(); };
            this.Controls.Add(this._btnClose);
        }

        /// <summary>現在選択言語に合わせて全テキストを更新する（フォント含む）。</summary>
        private void ApplyLocalizedTexts()
        {
            // The form, header, both group boxes and the list get the font family AppLocalizer
            // gives for the current language, at the sizes InitializeLayout used. Controls given
            // their own Font in InitializeLayout, such as the editor labels and buttons, keep the
            // font they were created with.
            string font = AppLocalizer.GetFontFamilyName(AppLocalizer.CurrentLanguage);
            this.Font = new Font(font, 10F, FontStyle.Regular);
            this._lblHeader.Font = new Font(font, 14.5F, FontStyle.Bold);
            this._grpList.Font = new Font(font, 10F, FontStyle.Bold);
            this._grpEditor.Font = new Font(font, 10F, FontStyle.Bold);
            this._lvCampaigns.Font = new Font(font, 9.2F, FontStyle.Regular);

            // The window caption, header and list captions follow the current language through L.
            this.Text = L("ObtaFen.Net キャンペーン・割引クーポン管理",
                          "ObtaFen.Net 活動與折扣優惠券管理",
                          "ObtaFen.Net 活动与折扣优惠券管理",
                          "ObtaFen.Net Campaigns / Discount Coupons");
            this._lblHeader.Text = L("ObtaFen.Net  キャンペーン・割引クーポン登録（お買上票末尾に自動印字）",
                                     "ObtaFen.Net  活動公告與折扣優惠券（自動列印於消費明細底部）",
                                     "ObtaFen.Net  活动公告与折扣优惠券（自动打印于消费明细底部）",
                                     "ObtaFen.Net  Campaigns / Coupons (Auto-Printed on Purchase Slip)");
            // 言語ボタン：現在の言語名を表示
            this._btnLang.Text = "言語 / " + AppLocalizer.GetLanguageDisplayName(AppLocalizer.CurrentLanguage);

            this._grpList.Text = L(" 登録済みキャンペーン一覧 ",
                                   " 已登錄活動清單 ",
                                   " 已注册活动列表 ",
                                   " Registered Campaigns ");
            this._lvCampaigns.Columns[0].Text = L("状態", "狀態", "状态", "Status");
            this._lvCampaigns.Columns[1].Text = L("キャンペーン名", "活動名稱", "活动名称", "Campaign Title");
            this._lvCampaigns.Columns[2].Text = L("有効期間", "有效期間", "有效期间", "Valid Period");
            this._lvCampaigns.Columns[3].Text = L("割引 / コード", "折扣 / 代碼", "折扣 / 代码", "Discount / Code");
            this._btnNew.Text = L("＋ 新規キャンペーン作成", "＋ 新增活動", "＋ 新建活动", "+ New Campaign");
            this._btnDelete.Text = L("選択キャンペーンを削除", "刪除選取活動", "删除所选活动", "Delete Selected");

            this._grpEditor.Text = L(" キャンペーン内容・期間・クーポンバーコード設定 ",
                                     " 活動內容・期間・優惠券條碼設定 ",
                                     " 活动内容・期间・优惠券条码设置 ",
                                     " Campaign Details / Period / Coupon Barcode ");
            this._lblTitle.Text = L("キャンペーン名（お買上票に見出し印字・割引明細名になります）：",
                                    "活動名稱（印於明細標題與折扣項目名稱）：",
                                    "活动名称（印于明细标题与折扣项目名称）：",
                                    "Campaign Title (Printed Header / Discount Line Name):");
            this._lblBody.Text = L("掲載内容（お買上票の末尾に印字されるメッセージ・複数行可）：",
                                   "活動內容（列印於明細底部的說明文字・可換行）：",
                                   "活动内容（打印于明细底部的说明文字・可换行）：",
                                   "Receipt Message Body (Printed at Bottom of Purchase Slip):");
            this._lblPeriod.Text = L("有効期間（開始日 〜 終了日）：", "有效期間（開始日 〜 結束日）：", "有效期间（开始日 〜 结束日）：", "Valid Period (Start Date - End Date):");
            this._lblPeriodNote.Text = L("※期間内のみお買上票へ自動印字され、クーポンバーコードも期間内のみ利用可能です。",
                                         "※僅於期間內自動印於明細，且優惠券條碼亦僅限期間內掃描使用。",
                                         "※仅在期间内自动印于明细，且优惠券条码亦仅限期间内扫描使用。",
                                         "* Auto-printed on purchase slips and redeemable via barcode ONLY within this period.");
            this._lblDiscount.Text = L("割引クーポンバーコード設定（POSでバーコード読取すると自動割引）：",
                                       "折扣優惠券條碼設定（於POS掃描條碼自動折扣）：",
                                       "折扣优惠券条码设置（在POS扫描条码自动折扣）：",
                                       "Discount Coupon Barcode (Scan on POS to Auto-Add Discount):");
            this._rbNotice.Text = L("告知のみ（バーコードなし）", "僅公告（無條碼）", "仅公告（无条码）", "Notice Only");
            this._rbFixed.Text = L("定額割引（円引き）", "定額折抵（日圓）", "定额减免（日元）", "Fixed Amount (¥)");
            this._rbPercent.Text = L("割引率（％引き）", "百分比折扣（%）", "百分比折扣（%）", "Percentage (%)");
            this._lblCouponCodeTitle.Text = L("バーコード値：", "條碼代碼：", "条码代码：", "Barcode Code:");
            this._chkEnabled.Text = L("このキャンペーンを有効にする（OFFにすると印字・クーポン利用ともに停止）",
                                      "啟用此活動（取消勾選將同時停止列印與條碼使用）",
                                      "启用此活动（取消勾选将同时停止打印与条码使用）",
                                      "Enable this campaign (Uncheck to pause printing / redemption)");

            this._btnTestPrint.Text = L("58mmテスト印字（お買上票）", "58mm測試列印（明細）", "58mm测试打印（明细）", "58mm Test Print");
            this._btnSave.Text = L("キャンペーンを保存", "儲存活動", "保存活动", "Save Campaign");
            this._btnClose.Text = L("閉じる", "關閉", "关闭", "Close");

            // Called last because the unit label is the only text that depends on the discount
            // type. With a coupon type selected and an empty code box, this call also generates a
            // code.
            this.UpdateDiscountControlsState();
        }

        // ============================================================
        //  共通UIヘルパー
        // ============================================================

        /// <summary>角丸のボタン（ButtonEx）を生成する。</summary>
        private static System.Windows.Forms.Button MakeBtn(string text, Point loc, Size size, Color back, Color fore)
        {
            // Every button on the screen is built here so they share the corner radius, borderless
            // flat style, bold font and hand cursor. Callers pass empty text for buttons that
            // ApplyLocalizedTexts labels later.
            return new ObtaFen.Net.Controls.ButtonEx
            {
                Text = text,
                Location = loc,
                Size = size,
                BackColor = back,
                ForeColor = fore,
                CornerRadius = 18,
                FlatStyle = FlatStyle.Flat,
                Font = new Font("Yu Gothic UI", 9.5F, FontStyle.Bold),
                Cursor = Cursors.Hand,
                UseVisualStyleBackColor = false,
                FlatAppearance = { BorderSize = 0 }
            };
        }

        // ============================================================
        //  一覧・編集制御
        // ============================================================

        /// <summary>DBからキャンペーン一覧を読み直し、ListViewへ表示する。</summary>
        private void ReloadList(int keepSelectionId = 0)
        {
            // Clearing the rows drops the selection and raises SelectedIndexChanged with nothing
            // selected. That handler returns early, so the editor keeps its contents.
            this._lvCampaigns.Items.Clear();
            // _items is replaced by a fresh copy each time. Each row's Tag holds its CampaignItem,
            // and the selection handler reads from that Tag.
            this._items = CampaignManager.GetAllCampaigns("");
            // Today is read once so every row is judged against the same day, even if the loop
            // runs past midnight.
            DateTime today = DateTime.Today;
            foreach (CampaignItem it in this._items)
            {
                ListViewItem li = new ListViewItem(it.GetStatusLabelLocalized(today));
                li.SubItems.Add(it.Title);
                // Only month and day are shown, so a period that crosses a year end shows no year
                // on either side.
                li.SubItems.Add(string.Format("{0:MM/dd}〜{1:MM/dd}", it.StartDate, it.EndDate));
                // For a coupon, the code is appended in parentheses after the localized discount
                // label so cashiers can match it to the printed barcode.
                li.SubItems.Add(it.IsCoupon ? (it.GetDiscountLabelLocalized() + " (" + it.CouponCode + ")") : it.GetDiscountLabelLocalized());
                li.Tag = it;
                // Order matters: a disabled campaign, or one whose end date is before today, is
                // grey even if today lies inside its range. Only enabled, unfinished campaigns
                // reach IsActiveOn. Green means active today, and anything else is blue, which the
                // inline label calls not yet started. For example, an enabled campaign that ended
                // yesterday is grey.
                if (!it.Enabled || today > it.EndDate.Date)
                {
                    li.ForeColor = Color.Gray;
                }
                else if (it.IsActiveOn(today))
                {
                    li.ForeColor = Color.FromArgb(21, 128, 61); // 募集中=緑
                }
                else
                {
                    li.ForeColor = Color.FromArgb(30, 64, 175); // 未開始=青
                }
                this._lvCampaigns.Items.Add(li);
                // Setting Selected raises SelectedIndexChanged, so the editor is refilled from
                // this freshly loaded item. The default id of 0 never matches because the test
                // needs a positive id.
                if (keepSelectionId > 0 && it.CampaignId == keepSelectionId)
                {
                    li.Selected = true;
                }
            }
        }

        /// <summary>新規登録の下書き状態（フォームを初期化）にする。</summary>
        private void StartNewDraft()
        {
            // 0 marks an unsaved campaign. BuildDraftItem copies it into CampaignId, and Delete
            // refuses to act while it is 0.
            this._editingId = 0;
            // Clearing the selection raises the selection handler, which returns early, so it
            // cannot overwrite the fields reset below.
            this._lvCampaigns.SelectedItems.Clear();
            this._txtTitle.Text = string.Empty;
            this._txtBody.Text = string.Empty;
            // 日付の初期値（開始=当日、終了=30日後）
            this._dtStart.Value = DateTime.Today;
            // The default window starts today and ends 30 days later.
            this._dtEnd.Value = DateTime.Today.AddDays(30);
            // If Notice Only was already checked, no CheckedChanged fires, which is why
            // UpdateDiscountControlsState is also called directly below. The code box is cleared,
            // so a later switch to a coupon type draws a new code.
            this._rbNotice.Checked = true;
            this._numDiscount.Value = 0;
            this._txtCouponCode.Text = string.Empty;
            this._chkEnabled.Checked = true;
            this.UpdateDiscountControlsState();
            this._txtTitle.Focus();
        }

        /// <summary>一覧からキャンペーンを選択した際、編集フォームへ内容を展開する。</summary>
        private void LvCampaigns_SelectedIndexChanged(object sender, EventArgs e)
        {
            // This is reached whenever the list is cleared or deselected. Leaving the editor
            // untouched here lets ReloadList and StartNewDraft clear the selection without wiping
            // fields.
            if (this._lvCampaigns.SelectedItems.Count == 0)
            {
                return;
            }
            // Every row gets its CampaignItem as Tag in ReloadList, so this cast always finds one.
            CampaignItem it = (CampaignItem)this._lvCampaigns.SelectedItems[0].Tag;
            this._editingId = it.CampaignId;
            this._txtTitle.Text = it.Title;
            this._txtBody.Text = it.Body;
            // 選択範囲外の日付は当日に置き換える
            this._dtStart.Value = (it.StartDate < this._dtStart.MinDate) ? DateTime.Today : it.StartDate;
            this._dtEnd.Value = (it.EndDate < this._dtEnd.MinDate) ? DateTime.Today : it.EndDate;
            // Setting the radios raises CheckedChanged. UpdateDiscountControlsState may then clear
            // the code box (Notice Only) or fill an empty one with a generated code, so the stored
            // code is written afterwards to replace whatever those events left.
            this._rbNotice.Checked = (it.DiscountType == CampaignDiscountType.NoticeOnly);
            this._rbFixed.Checked = (it.DiscountType == CampaignDiscountType.FixedAmount);
            this._rbPercent.Checked = (it.DiscountType == CampaignDiscountType.PercentRate);
            this._txtCouponCode.Text = it.CouponCode;
            this._chkEnabled.Checked = it.Enabled;
            // Run again once the stored code is in place so the barcode preview shows it, and so
            // Maximum matches this type before the value is assigned.
            this.UpdateDiscountControlsState();
            // The stored value is clamped into the range just set because NumericUpDown rejects
            // values outside Minimum to Maximum. For example, a stored percentage of 150 shows as
            // 100 and a negative amount as 0.
            this._numDiscount.Value = Math.Max(this._numDiscount.Minimum, Math.Min(this._numDiscount.Maximum, it.DiscountValue));
        }

        /// <summary>割引種別ラジオの変更に応じて、割引額入力欄・クーポンコード欄の入力可否・見出しを更新する。</summary>
        private void DiscountType_Changed(object sender, EventArgs e)
        {
            this.UpdateDiscountControlsState();
        }

        /// <summary>割引種別に応じた入力欄の有効/無効状態と見出し、バーコードプレビューを更新する。</summary>
        private void UpdateDiscountControlsState()
        {
            // Notice Only clears the code, so switching coupon to notice and back to coupon
            // produces a newly generated code rather than the earlier one.
            if (this._rbNotice.Checked)
            {
                this._numDiscount.Enabled = false;
                this._lblDiscountUnit.Text = "";
                this._txtCouponCode.Text = "";
                this.SetBarcodePreview(null);
                return;
            }
            if (this._rbFixed.Checked)
            {
                this._numDiscount.Enabled = true;
                // A fixed amount may go up to 1,000,000 in steps of 500. A zero amount becomes
                // 1000, so switching from Notice Only, where the value is 0, shows 1000.
                this._numDiscount.Maximum = 1000000;
                this._numDiscount.Increment = 500;
                if (this._numDiscount.Value <= 0)
                {
                    this._numDiscount.Value = 1000;
                }
                this._lblDiscountUnit.Text = L("円引き", "日圓", "日元", "JPY OFF");
                // A code is generated only when the box is empty, so switching directly between
                // Fixed and Percent keeps the same code and barcode.
                if (string.IsNullOrWhiteSpace(this._txtCouponCode.Text))
                {
                    this._txtCouponCode.Text = CampaignManager.GenerateNextCouponCode("");
                }
                this.SetBarcodePreview(this._txtCouponCode.Text);
                return;
            }
            // 率割引
            this._numDiscount.Enabled = true;
            // A percentage is capped at 100 in steps of 5. A zero value or one above 100 becomes
            // 10; this is checked before Maximum is lowered, since that would clamp it to 100.
            if (this._numDiscount.Value <= 0 || this._numDiscount.Value > 100)
            {
                this._numDiscount.Value = 10;
            }
            this._numDiscount.Maximum = 100;
            this._numDiscount.Increment = 5;
            this._lblDiscountUnit.Text = L("％引き", "% OFF", "% OFF", "% OFF");
            if (string.IsNullOrWhiteSpace(this._txtCouponCode.Text))
            {
                this._txtCouponCode.Text = CampaignManager.GenerateNextCouponCode("");
            }
            this.SetBarcodePreview(this._txtCouponCode.Text);
        }

        /// <summary>バーコードプレビューを更新する（null/空なら解除）。</summary>
        private void SetBarcodePreview(string code)
        {
            // The old image is detached before it is disposed so the PictureBox never holds a
            // disposed bitmap. Each call creates a new bitmap, so this keeps earlier ones from
            // piling up.
            if (this._picBarcode.Image != null)
            {
                Image old = this._picBarcode.Image;
                this._picBarcode.Image = null;
                old.Dispose();
            }
            if (!string.IsNullOrWhiteSpace(code))
            {
                // The 420x80 bitmap is scaled by Zoom to fit the 498x66 box while keeping its
                // aspect ratio. A null or blank code leaves the box empty.
                this._picBarcode.Image = CampaignManager.CreateCouponBarcodeBitmap(code, 420, 80);
            }
        }

        /// <summary>現在の入力内容から一時的なCampaignItemを組み立てる（保存／テスト印字の共通処理）。</summary>
        private CampaignItem BuildDraftItem()
        {
            // Fixed wins if checked, then Percent; anything else counts as Notice Only.
            CampaignDiscountType dt = this._rbFixed.Checked ? CampaignDiscountType.FixedAmount :
                                      (this._rbPercent.Checked ? CampaignDiscountType.PercentRate : CampaignDiscountType.NoticeOnly);
            // Title and body are trimmed and both dates keep only their date part. Notice Only
            // forces a value of 0 and an empty code, so a notice carries no leftover discount. The
            // int cast loses nothing because the spinner has no decimal places set.
            return new CampaignItem
            {
                CampaignId = this._editingId,
                Title = this._txtTitle.Text.Trim(),
                Body = this._txtBody.Text.Trim(),
                StartDate = this._dtStart.Value.Date,
                EndDate = this._dtEnd.Value.Date,
                DiscountType = dt,
                DiscountValue = (dt == CampaignDiscountType.NoticeOnly) ? 0 : (int)this._numDiscount.Value,
                CouponCode = (dt == CampaignDiscountType.NoticeOnly) ? string.Empty : this._txtCouponCode.Text.Trim(),
                Enabled = this._chkEnabled.Checked
            };
        }

        /// <summary>保存ボタン：入力内容をDBへ保存する（新規/更新）。</summary>
        private void BtnSave_Click(object sender, EventArgs e)
        {
            // Checks run in order, and each failure shows a warning in the current language and
            // returns before anything is stored.
            CampaignItem it = this.BuildDraftItem();
            if (string.IsNullOrWhiteSpace(it.Title))
            {
                MessageBox.Show(L("キャンペーン名を入力してください。", "請輸入活動名稱。", "请输入活动名称。", "Please enter a campaign title."),
                    L("入力確認", "輸入確認", "输入确认", "Validation"), MessageBoxButtons.OK, MessageBoxIcon.Warning);
                this._txtTitle.Focus();
                return;
            }
            // Equal start and end dates pass, giving a one-day campaign.
            if (it.EndDate < it.StartDate)
            {
                MessageBox.Show(L("終了日は開始日以降の日付を指定してください。", "結束日期不可早於開始日期。", "结束日期不能早于开始日期。", "End date must be on or after the start date."),
                    L("入力確認", "輸入確認", "输入确认", "Validation"), MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return;
            }

            // _editingId takes the returned id, so a later Save or Delete in this session refers
            // to this record.
            int id = CampaignManager.SaveCampaign(it, "");
            this._editingId = id;
            // The code box and preview are set from the draft. ReloadList(id) then reselects the
            // saved row, which refills the editor from the stored copy.
            this._txtCouponCode.Text = it.CouponCode;
            this.SetBarcodePreview(it.CouponCode);
            this.ReloadList(id);
            MessageBox.Show(L("キャンペーンを保存しました。", "已儲存活動設定。", "已保存活动设置。", "Campaign saved."),
                L("保存完了", "儲存完成", "保存完成", "Saved"), MessageBoxButtons.OK, MessageBoxIcon.Information);
        }

        /// <summary>削除ボタン：選択中のキャンペーンを削除する。</summary>
        private void BtnDelete_Click(object sender, EventArgs e)
        {
            // A positive _editingId exists only after a row is selected or a save succeeds.
            // StartNewDraft resets it to 0.
            if (this._editingId <= 0)
            {
                MessageBox.Show(L("削除するキャンペーンを一覧から選択してください。", "請從清單中選擇要刪除的活動。", "请从列表中选择要删除的活动。", "Please select a campaign to delete."),
                    L("未選択", "尚未選擇", "尚未选择", "Not Selected"), MessageBoxButtons.OK, MessageBoxIcon.Information);
                return;
            }
            // The prompt quotes the title box, which may hold unsaved edits rather than the stored
            // title. Any answer other than Yes stops here.
            if (MessageBox.Show(
                    L("キャンペーン「" + this._txtTitle.Text + "」を削除しますか？", "確定要刪除活動「" + this._txtTitle.Text + "」嗎？", "确定要删除活动「" + this._txtTitle.Text + "」吗？", "Delete campaign \"" + this._txtTitle.Text + "\"?"),
                    L("削除確認", "刪除確認", "删除确认", "Confirm Delete"), MessageBoxButtons.YesNo, MessageBoxIcon.Question) != DialogResult.Yes)
            {
                return;
            }
            // After deletion, the list reloads with nothing selected and the editor is reset, so
            // _editingId no longer points at the removed record.
            CampaignManager.DeleteCampaign(this._editingId, "");
            this.ReloadList();
            this.StartNewDraft();
        }

        /// <summary>58mmテスト印字ボタン：入力中の内容で明細票（キャンペーンブロック）を試し印刷する。</summary>
        private void BtnTestPrint_Click(object sender, EventArgs e)
        {
            // Uses the unsaved editor contents with no validation, so a blank title or an end date
            // before the start still prints.
            CampaignItem it = this.BuildDraftItem();
            // A blank title replaces both title and body with fixed Japanese sample text, whatever
            // the current language and even if a body was typed.
            if (string.IsNullOrWhiteSpace(it.Title))
            {
                it.Title = "サンプルキャンペーン";
                it.Body = "次回ご来店時にお会計より割引いたします。";
            }
            // The using block disposes the printer object once PrintOrPreview returns.
            using (ReceiptDirectPrinter p = Print.BuildCampaignTestSlip(it))
            {
                // The file name is fixed, so every test print uses the same path in the temp
                // folder.
                string tempPath = Path.Combine(Path.GetTempPath(), "ObtaFenNet_CampaignTest.png");
                p.PrintOrPreview("キャンペーンテスト印字", tempPath, true);
            }
        }
    }
}
