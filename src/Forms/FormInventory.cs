/*
 * Runs one full-screen inventory form. It has five tab panels that share the same pixel area below
 * a row of tab buttons and five KPI cards. ReloadAllData reads all items, the low-stock summary
 * and recent logs from InventoryManager, fills the KPI labels and refreshes every tab's grid in
 * one pass. Every action that writes stock (purchase, stocktake commit, settings save, binding an
 * unknown barcode) ends by calling it, so the tabs stay in step. Stocktake counts live only in
 * memory until committed, and the _isLoading flag keeps selection and checkbox handlers from
 * starting nested refreshes during a reload.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Printing;
using System.Linq;
using System.Windows.Forms;
using ObtaFen.Net.Classes;
using ObtaFen.Net.Classes.Controls;
using ObtaFen.Net.Controls;

namespace ObtaFen.Net.Forms
{
    /// <summary>
    /// The five tabs are the five Panels built in BuildUi. SwitchTab shows one of them by index: 0
    /// alert, 1 purchase, 2 stocktake, 3 stock list, 4 history. Every tab button and
    /// UpdateTabButtonStyles rely on that same order.
    /// </summary>
    public class FormInventory : Form
    {
        /* ------------------------------------------------------------ *
         * タブ式（5画面）：                                             *
         *   要発注リスト / 仕入れ登録 / バーコード棚卸 / 在庫設定 / 履歴    *
         * ------------------------------------------------------------ */

        public int InitialTabIndex { get; set; } = -1;

        private ObtaFen.Net.Classes.Controls.TitleBar _titleBar;
        private ButtonEx _btnTabAlert;
        private ButtonEx _btnTabPurchase;
        private ButtonEx _btnTabStocktake;
        private ButtonEx _btnTabStockList;
        private ButtonEx _btnTabHistory;
        private ButtonEx _btnClose;

        // ---------- KPI カード ----------
        private Label _lblKpiManagedVal;
        private Label _lblKpiOutVal;
        private Label _lblKpiLowVal;
        private Label _lblKpiValuationVal;
        private Label _lblKpiMonthPurchaseVal;
        /// <summary>
        /// Only the out-of-stock and low-stock cards are kept as fields because ReloadAllData
        /// recolours them. Each turns red or orange when its count is above zero and slate
        /// otherwise.
        /// </summary>
        private PanelEx _kpiCardOut;
        private PanelEx _kpiCardLow;

        // ---------- 画面コンテナ ----------
        private Panel _panelAlert;
        private Panel _panelPurchase;
        private Panel _panelStocktake;
        private Panel _panelStockList;
        private Panel _panelHistory;

        // ---------- タブ1：要発注リスト ----------
        private DataGridViewEx _dgvAlert;
        private Label _lblAlertSummary;
        private ButtonEx _btnAlertToPurchase;
        private ButtonEx _btnAlertPrintSlip;
        private ButtonEx _btnAlertExportExcel;

        // ---------- タブ2：仕入れ登録 ----------
        private TextBoxEx _txtPurScan;
        private ButtonEx _btnPurScanGo;
        private Label _lblPurScanStatus;
        private ComboBox _cmbPurItem;
        private DateTimePicker _dtpPurDate;
        private NumericUpDown _numPurQty;
        private NumericUpDown _numPurUnitCost;
        private Label _lblPurTotalCost;
        private TextBoxEx _txtPurSupplier;
        private TextBoxEx _txtPurMemo;
        private ButtonEx _btnPurSubmit;
        private DataGridViewEx _dgvPurToday;

        // ---------- タブ3：バーコード棚卸 ----------
        private TextBoxEx _txtCntScan;
        private ButtonEx _btnCntScanGo;
        private CheckBoxEx _chkCntAutoPlusOne;
        private Label _lblCntScanStatus;
        private ButtonEx _btnCntLoadAllManaged;
        private ButtonEx _btnCntLoadZero;
        private ButtonEx _btnCntClear;
        private ButtonEx _btnCntCommit;
        private DataGridViewEx _dgvStocktake;
        private Label _lblCntDiffSummary;
        /// <summary>
        /// In-memory stocktake session. Scans and hand edits change only these entries, and nothing
        /// reaches stock until BtnCntCommit_Click passes the list to ApplyStocktake.
        /// LoadStocktakeItems and the clear button replace or empty it, discarding counts made so
        /// far.
        /// </summary>
        private List<StocktakeEntry> _stocktakeEntries = new List<StocktakeEntry>();

        // ---------- タブ4：在庫設定・閾値一覧 ----------
        private TextBoxEx _txtListSearch;
        private CheckBoxEx _chkListManagedOnly;
        private ButtonEx _btnListSearch;
        private ButtonEx _btnListExportExcel;
        private DataGridViewEx _dgvStockList;
        private Label _lblEditItemTitle;
        private TextBoxEx _txtEditJan;
        private CheckBoxEx _chkEditManage;
        private NumericUpDown _numEditStock;
        private NumericUpDown _numEditMin;
        private NumericUpDown _numEditTarget;
        private NumericUpDown _numEditCost;
        private TextBoxEx _txtEditSupplier;
        private ButtonEx _btnEditSave;
        /// <summary>
        /// Id of the item loaded in the edit panel; 0 means none yet. BtnEditSave_Click does
        /// nothing while it is 0 or less, and RefreshStockListGrid uses it to reselect the same row
        /// after a refresh.
        /// </summary>
        private int _editingItemId = 0;

        // ---------- タブ5：履歴 ----------
        private ButtonEx _btnHistPurchase;
        private ButtonEx _btnHistStock;
        private DataGridViewEx _dgvHistory;
        /// <summary>
        /// Chooses which log RefreshHistoryGrid shows: true for purchases, false for stock
        /// movements and stocktakes. It starts true, so the history tab first shows purchases.
        /// </summary>
        private bool _histShowPurchase = true;

        // ---------- データキャッシュ ----------
        private int _activeTabIndex;
        /// <summary>
        /// True only while ReloadAllData runs. DgvStockList_SelectionChanged and the managed-only
        /// checkbox handler return early while it is set, because the reload already refreshes the
        /// list and loads the editor itself.
        /// </summary>
        private bool _isLoading;
        /// <summary>
        /// Every item from the last reload. It feeds the purchase combo and is handed to the
        /// barcode binding dialog. The stock list grid does not use it and queries with its own
        /// filters.
        /// </summary>
        private List<InventoryItemRow> _allItemsCache = new List<InventoryItemRow>();
        /// <summary>
        /// Items from the last low-stock summary. It drives the alert tab badge, the initial tab
        /// choice, the receipt slip and the alert export.
        /// </summary>
        private List<InventoryItemRow> _alertItemsCache = new List<InventoryItemRow>();

        public FormInventory(int initialTabIndex = -1)
        {
            // Only the UI is built here. Data loading waits for the Load event, so InitialTabIndex
            // may still be changed after construction and before the form is shown.
            this.InitialTabIndex = initialTabIndex;
            BuildUi();
            Functions.RoundedCornersForm(this);
        }

        protected override CreateParams CreateParams
        {
            get
            {
                return base.CreateParams;
            }
        }

        private void BuildUi()
        {
            // Lays every control out at fixed pixel positions on a 1918 by 1280 client area.
            // AutoScaleMode None keeps those coordinates from being rescaled. SuspendLayout and
            // ResumeLayout(false) bracket the work so layout is not recomputed as each control is
            // added.
            this.SuspendLayout();
            this.AutoScaleMode = AutoScaleMode.None;
            this.ClientSize = new Size(1918, 1280);
            this.BackColor = Color.FromArgb(173, 164, 156);
            this.Font = new Font("メイリオ", 11F, FontStyle.Regular);
            this.FormBorderStyle = FormBorderStyle.None;
            this.StartPosition = FormStartPosition.CenterScreen;
            this.ShowInTaskbar = false;
            this.Name = "FormInventory";
            this.Text = "仕入れ・在庫・バーコード棚卸";

            // ===================================================
            // タイトルバー
            // ===================================================
            _titleBar = new TitleBar
            {
                Dock = DockStyle.Top,
                Height = 40,
                BackColor = Color.Black,
                TilteColor = Color.Black,
                TilteForeColor = Color.WhiteSmoke,
                Title = "仕入れ・在庫・バーコード棚卸",
                CloseVisible = false,
                ZoomVisible = false,
                TimeVisible = true
            };
            // The title bar is docked to the top at 40 high, which is why the tab buttons below
            // start at y 54.
            this.Controls.Add(_titleBar);

            // ===================================================
            // タブナビゲーション
            // ===================================================
            int navY = 54;
            int navH = 56;

            // Each tab button only calls SwitchTab with its index. The indexes must match the
            // panel checks in SwitchTab and the button array order in UpdateTabButtonStyles.
            _btnTabAlert = MakeTabBtn("要発注リスト", 24, navY, 260, navH,
                () => SwitchTab(0));
            _btnTabPurchase = MakeTabBtn("バーコード仕入れ", 294, navY, 250, navH,
                () => SwitchTab(1));
            _btnTabStocktake = MakeTabBtn("バーコード棚卸", 554, navY, 240, navH,
                () => SwitchTab(2));
            _btnTabStockList = MakeTabBtn("在庫一覧・閾値設定", 804, navY, 260, navH,
                () => SwitchTab(3));
            _btnTabHistory = MakeTabBtn("仕入・入出庫履歴", 1074, navY, 240, navH,
                () => SwitchTab(4));

            _btnClose = new ButtonEx
            {
                Text = "戻る",
                Location = new Point(1714, navY),
                Size = new Size(180, navH),
                BackColor = Color.DimGray,
                ForeColor = Color.WhiteSmoke,
                Font = new Font("メイリオ", 13F, FontStyle.Bold),
                Cursor = Cursors.Hand,
                UseVisualStyleBackColor = false
            };
            // Closes the on-screen keyboard before closing the form, in case a text field opened
            // it. FormClosing also closes it for any other way the form is closed.
            _btnClose.Click += (s, e) => { TouchKeyboard.Close(); Close(); };

            this.Controls.AddRange(new Control[] {
                _btnTabAlert, _btnTabPurchase, _btnTabStocktake, _btnTabStockList, _btnTabHistory, _btnClose
            });

            // ===================================================
            // KPI カード（横並び5枚）
            // ===================================================
            int kpiY = 122;
            int kpiW = 364;
            int kpiGap = 13;
            int kpiX = 24;

            // Cards are 364 wide with a 13 gap starting at x 24. The five cards therefore span x
            // 24 to 24 + 5×364 + 4×13 = 1896, inside the 1918-wide client.
            MakeKpiCard("在庫管理品目", out _lblKpiManagedVal, kpiX, kpiY, kpiW, 88, Color.FromArgb(62, 74, 84));
            kpiX += kpiW + kpiGap;

            _kpiCardOut = MakeKpiCard("欠品 (在庫0以下)", out _lblKpiOutVal, kpiX, kpiY, kpiW, 88, Color.FromArgb(62, 74, 84));
            kpiX += kpiW + kpiGap;

            _kpiCardLow = MakeKpiCard("要発注 (閾値割れ)", out _lblKpiLowVal, kpiX, kpiY, kpiW, 88, Color.FromArgb(62, 74, 84));
            kpiX += kpiW + kpiGap;

            MakeKpiCard("現在庫 評価額合計", out _lblKpiValuationVal, kpiX, kpiY, kpiW, 88, Color.FromArgb(46, 95, 130));
            kpiX += kpiW + kpiGap;

            MakeKpiCard("今月仕入合計", out _lblKpiMonthPurchaseVal, kpiX, kpiY, kpiW, 88, Color.FromArgb(52, 110, 82));

            // ===================================================
            // 各タブ画面（コンテナパネル）
            // ===================================================
            var tabBounds = new Rectangle(24, 224, 1870, 1034);
            // All five panels get the same bounds, x 24 to 1894 and y 224 to 1258, and start
            // hidden. They overlap exactly, and SwitchTab makes one visible at a time.
            _panelAlert = BuildAlertTab(tabBounds);
            _panelPurchase = BuildPurchaseTab(tabBounds);
            _panelStocktake = BuildStocktakeTab(tabBounds);
            _panelStockList = BuildStockListTab(tabBounds);
            _panelHistory = BuildHistoryTab(tabBounds);

            this.Controls.AddRange(new Control[] {
                _panelAlert, _panelPurchase, _panelStocktake, _panelStockList, _panelHistory
            });

            // The schema check and first data load run on Load, after all controls exist, so every
            // refresh method can rely on its grids and labels.
            this.Load += FormInventory_Load;
            this.FormClosing += (s, e) => { TouchKeyboard.Close(); };
            this.ResumeLayout(false);
        }

        private ButtonEx MakeTabBtn(string text, int x, int y, int w, int h, Action onClick)
        {
            // This grey is only the initial look. UpdateTabButtonStyles recolours every tab button
            // after each reload and tab switch.
            var b = new ButtonEx
            {
                Text = text,
                Location = new Point(x, y),
                Size = new Size(w, h),
                BackColor = Color.FromArgb(95, 90, 86),
                ForeColor = Color.WhiteSmoke,
                Font = new Font("メイリオ", 12.5f, FontStyle.Bold),
                Cursor = Cursors.Hand,
                UseVisualStyleBackColor = false
            };
            b.Click += (s, e) => onClick();
            return b;
        }

        private PanelEx MakeKpiCard(string caption, out Label valLabel, int x, int y, int w, int h, Color bg)
        {
            // Adds the card straight to the form and hands back its value label through the out
            // parameter. Callers that only need the label can ignore the returned panel. The value
            // shows 0 until ReloadAllData fills it.
            var card = new PanelEx
            {
                Location = new Point(x, y),
                Size = new Size(w, h),
                BackColor = bg
            };

            var capLbl = new Label
            {
                Text = caption,
                Location = new Point(14, 8),
                Size = new Size(w - 28, 26),
                ForeColor = Color.Gainsboro,
                Font = new Font("メイリオ", 10.5f, FontStyle.Bold),
                TextAlign = ContentAlignment.MiddleLeft
            };

            valLabel = new Label
            {
                Text = "0",
                Location = new Point(14, 34),
                Size = new Size(w - 28, 46),
                ForeColor = Color.White,
                Font = new Font("Segoe UI", 21F, FontStyle.Bold),
                TextAlign = ContentAlignment.MiddleRight
            };

            card.Controls.Add(capLbl);
            card.Controls.Add(valLabel);
            this.Controls.Add(card);
            return card;
        }
        /* ================================================================
         *  タブ1：要発注リスト（欠品は赤、閾値割れは黄で警告）
         * ================================================================ */
        private Panel BuildAlertTab(Rectangle bounds)
        {
            // The panel starts hidden like the other tabs. FormInventory_Load picks which one
            // SwitchTab shows first.
            var panel = new Panel { Bounds = bounds, BackColor = Color.Transparent, Visible = false };

            // ---------- 上部アクションバー ----------
            var topBar = new PanelEx
            {
                Location = new Point(0, 0),
                Size = new Size(bounds.Width, 78),
                BackColor = Color.FromArgb(147, 131, 120)
            };

            _lblAlertSummary = new Label
            {
                Location = new Point(18, 12),
                Size = new Size(880, 54),
                ForeColor = Color.WhiteSmoke,
                Font = new Font("メイリオ", 13F, FontStyle.Bold),
                TextAlign = ContentAlignment.MiddleLeft,
                Text = "閾値割れ商品を確認しています..."
            };

            // Sends the selected alert row to the purchase tab with its recommended quantity
            // prefilled. Double-clicking a row does the same.
            _btnAlertToPurchase = MakeActionBtn("選択商品を仕入登録へ", 920, 13, 290, 52, Color.FromArgb(46, 117, 182));
            _btnAlertToPurchase.Click += BtnAlertToPurchase_Click;

            _btnAlertPrintSlip = MakeActionBtn("発注メモ印刷 (レシート)", 1226, 13, 300, 52, Color.FromArgb(204, 112, 28));
            _btnAlertPrintSlip.Click += BtnAlertPrintSlip_Click;

            _btnAlertExportExcel = MakeActionBtn("発注リストExcel出力", 1542, 13, 308, 52, Color.FromArgb(46, 134, 92));
            _btnAlertExportExcel.Click += BtnAlertExportExcel_Click;

            topBar.Controls.AddRange(new Control[] { _lblAlertSummary, _btnAlertToPurchase, _btnAlertPrintSlip, _btnAlertExportExcel });
            panel.Controls.Add(topBar);

            // ---------- グリッド ----------
            _dgvAlert = CreateStyledGrid(new Rectangle(0, 92, bounds.Width, bounds.Height - 92));
            _dgvAlert.Columns.Add(MakeCol("COL_A_STATUS", "状態", 100, DataGridViewContentAlignment.MiddleCenter));
            _dgvAlert.Columns.Add(MakeCol("COL_A_SUPPLIER", "仕入先", 210, DataGridViewContentAlignment.MiddleLeft));
            _dgvAlert.Columns.Add(MakeCol("COL_A_CAT", "カテゴリ", 160, DataGridViewContentAlignment.MiddleLeft));
            _dgvAlert.Columns.Add(MakeCol("COL_A_NAME", "商品名", 390, DataGridViewContentAlignment.MiddleLeft));
            _dgvAlert.Columns.Add(MakeCol("COL_A_JAN", "JANコード", 190, DataGridViewContentAlignment.MiddleCenter));
            _dgvAlert.Columns.Add(MakeCol("COL_A_STOCK", "現在庫", 110, DataGridViewContentAlignment.MiddleRight));
            _dgvAlert.Columns.Add(MakeCol("COL_A_MIN", "発注閾値", 110, DataGridViewContentAlignment.MiddleRight));
            _dgvAlert.Columns.Add(MakeCol("COL_A_REC", "推奨発注数", 130, DataGridViewContentAlignment.MiddleRight));
            _dgvAlert.Columns.Add(MakeCol("COL_A_COST", "仕入単価", 150, DataGridViewContentAlignment.MiddleRight));
            _dgvAlert.Columns.Add(MakeCol("COL_A_EST", "概算仕入額", 180, DataGridViewContentAlignment.MiddleRight));

            // Header double-clicks arrive with RowIndex -1 and are ignored. The handler then reads
            // SelectedRows rather than the clicked index.
            _dgvAlert.CellDoubleClick += (s, e) =>
            {
                if (e.RowIndex >= 0) BtnAlertToPurchase_Click(s, EventArgs.Empty);
            };

            panel.Controls.Add(_dgvAlert);
            return panel;
        }
        /* ================================================================
         *  タブ2：仕入れ登録（左入力フォーム / 右側に最近の仕入れ履歴）
         * ================================================================ */
        private Panel BuildPurchaseTab(Rectangle bounds)
        {
            var panel = new Panel { Bounds = bounds, BackColor = Color.Transparent, Visible = false };

            // ---------- 左：入力フォーム ----------
            var left = new PanelEx
            {
                Location = new Point(0, 0),
                Size = new Size(740, bounds.Height),
                BackColor = Color.FromArgb(147, 131, 120)
            };

            var leftTitle = new PanelEx
            {
                Location = new Point(20, 20),
                Size = new Size(700, 52),
                BackColor = Color.FromArgb(46, 117, 182)
            };
            leftTitle.Controls.Add(new Label
            {
                Dock = DockStyle.Fill,
                Text = "バーコード仕入れ登録（入庫）",
                ForeColor = Color.White,
                Font = new Font("メイリオ", 14.5f, FontStyle.Bold),
                TextAlign = ContentAlignment.MiddleCenter
            });
            left.Controls.Add(leftTitle);


            // ---- スキャン入力欄 ----
            int y = 90;
            left.Controls.Add(MakeFieldLabel("バーコード読取：", 20, y, 175));
            // The scan box has IME disabled so scanner keystrokes arrive as plain characters.
            // Enter is caught in TxtPurScan_KeyDown to submit the scan.
            _txtPurScan = new TextBoxEx
            {
                Location = new Point(202, y),
                Size = new Size(370, 44),
                Font = new Font("Consolas", 16F, FontStyle.Bold),
                ImeMode = ImeMode.Disable,
                BorderStyle = BorderStyle.FixedSingle
            };
            _txtPurScan.KeyDown += TxtPurScan_KeyDown;

            _btnPurScanGo = MakeActionBtn("検索", 582, y, 138, 44, Color.FromArgb(62, 74, 84));
            _btnPurScanGo.Click += (s, e) => HandlePurchaseBarcodeScan();

            left.Controls.Add(_txtPurScan);
            left.Controls.Add(_btnPurScanGo);

            y += 52;
            _lblPurScanStatus = new Label
            {
                Location = new Point(28, y),
                Size = new Size(690, 42),
                ForeColor = Color.LightYellow,
                Font = new Font("メイリオ", 10.5f, FontStyle.Bold),
                Text = "※ スキャナーでボトルのJANコードを読み取るか、下のリストから商品を選択してください。",
                TextAlign = ContentAlignment.MiddleLeft
            };
            left.Controls.Add(_lblPurScanStatus);

            y += 54;
            left.Controls.Add(MakeFieldLabel("対象商品 *：", 20, y, 175));
            _cmbPurItem = new ComboBox
            {
                Location = new Point(202, y + 2),
                Size = new Size(518, 42),
                DropDownStyle = ComboBoxStyle.DropDownList,
                Font = new Font("メイリオ", 13F, FontStyle.Bold)
            };
            _cmbPurItem.SelectedIndexChanged += CmbPurItem_SelectedIndexChanged;
            left.Controls.Add(_cmbPurItem);

            y += 64;
            left.Controls.Add(MakeFieldLabel("仕入日：", 20, y, 175));
            _dtpPurDate = new DateTimePicker
            {
                Location = new Point(202, y + 4),
                Size = new Size(240, 38),
                Font = new Font("メイリオ", 13F, FontStyle.Bold),
                Format = DateTimePickerFormat.Custom,
                CustomFormat = "yyyy/MM/dd",
                Value = DateTime.Today
            };
            left.Controls.Add(_dtpPurDate);

            y += 62;
            left.Controls.Add(MakeFieldLabel("入荷数量 *：", 20, y, 175));
            // Quantity runs 1 to 9999. The quick-add buttons and the alert hand-off both cap at
            // Maximum, since assigning Value outside this range throws.
            _numPurQty = new NumericUpDown
            {
                Location = new Point(202, y + 2),
                Size = new Size(160, 42),
                Font = new Font("Segoe UI", 16F, FontStyle.Bold),
                Minimum = 1,
                Maximum = 9999,
                Value = 1,
                TextAlign = HorizontalAlignment.Right
            };
            _numPurQty.ValueChanged += (s, e) => UpdatePurchaseTotalLabel();
            left.Controls.Add(_numPurQty);

            // +1 / +6 / +12 / +24 クイック加算ボタン
            int qBtnX = 376;
            // Quick-add buttons sit 86 px apart from x 376, so +1, +6, +12 and +24 land at 376,
            // 462, 548 and 634.
            foreach (int q in new[] { 1, 6, 12, 24 })
            {
                int capturedQ = q;
                var qBtn = MakeActionBtn($"+{q}", qBtnX, y + 2, 78, 40, Color.DimGray);
                qBtn.Font = new Font("Segoe UI", 11F, FontStyle.Bold);
                qBtn.Click += (s, e) =>
                {
                    // Capped at Maximum. For example, at 9990 pressing +24 gives Math.Min(9999,
                    // 10014) = 9999 instead of an out-of-range exception.
                    _numPurQty.Value = Math.Min(_numPurQty.Maximum, _numPurQty.Value + capturedQ);
                };
                left.Controls.Add(qBtn);
                qBtnX += 86;
            }

            y += 66;
            left.Controls.Add(MakeFieldLabel("仕入単価：", 20, y, 175));
            // Arrows step by 100. The range 0 to 10,000,000 is also what
            // CmbPurItem_SelectedIndexChanged clamps an item's cost into.
            _numPurUnitCost = new NumericUpDown
            {
                Location = new Point(202, y + 2),
                Size = new Size(210, 42),
                Font = new Font("Segoe UI", 16F, FontStyle.Bold),
                Minimum = 0,
                Maximum = 10000000,
                Increment = 100,
                ThousandsSeparator = true,
                TextAlign = HorizontalAlignment.Right
            };
            _numPurUnitCost.ValueChanged += (s, e) => UpdatePurchaseTotalLabel();
            left.Controls.Add(_numPurUnitCost);

            _lblPurTotalCost = new Label
            {
                Location = new Point(424, y + 2),
                Size = new Size(296, 42),
                ForeColor = Color.Khaki,
                Font = new Font("メイリオ", 13.5F, FontStyle.Bold),
                TextAlign = ContentAlignment.MiddleRight,
                Text = "合計：¥0"
            };
            left.Controls.Add(_lblPurTotalCost);

            y += 66;
            left.Controls.Add(MakeFieldLabel("仕入先：", 20, y, 175));
            _txtPurSupplier = new TextBoxEx
            {
                Location = new Point(202, y),
                Size = new Size(518, 42),
                Font = new Font("メイリオ", 13F, FontStyle.Bold),
                BorderStyle = BorderStyle.FixedSingle,
                MaxLength = 60
            };
            // The supplier and memo boxes open the on-screen keyboard when focused. The submit
            // handler closes it again.
            _txtPurSupplier.Enter += (s, e) => TouchKeyboard.Open(200);
            left.Controls.Add(_txtPurSupplier);

            y += 62;
            left.Controls.Add(MakeFieldLabel("メモ：", 20, y, 175));
            _txtPurMemo = new TextBoxEx
            {
                Location = new Point(202, y),
                Size = new Size(518, 42),
                Font = new Font("メイリオ", 12.5F, FontStyle.Regular),
                BorderStyle = BorderStyle.FixedSingle,
                MaxLength = 100
            };
            _txtPurMemo.Enter += (s, e) => TouchKeyboard.Open(200);
            left.Controls.Add(_txtPurMemo);

            y += 74;
            _btnPurSubmit = MakeActionBtn("仕入れを登録（在庫に加算）", 60, y, 620, 74, Color.FromArgb(46, 134, 92));
            _btnPurSubmit.Font = new Font("メイリオ", 16F, FontStyle.Bold);
            _btnPurSubmit.Click += BtnPurSubmit_Click;
            left.Controls.Add(_btnPurSubmit);

            panel.Controls.Add(left);

            // ---------- 右：最近の仕入れ履歴 ----------
            var rightTitle = new Label
            {
                Location = new Point(764, 0),
                Size = new Size(bounds.Width - 764, 42),
                ForeColor = Color.Black,
                Font = new Font("メイリオ", 14F, FontStyle.Bold),
                Text = "最近の仕入れ履歴",
                TextAlign = ContentAlignment.MiddleLeft
            };
            panel.Controls.Add(rightTitle);

            // The right-hand grid is filled by RefreshRecentPurchasesGrid with up to 150 purchase
            // log rows.
            _dgvPurToday = CreateStyledGrid(new Rectangle(764, 46, bounds.Width - 764, bounds.Height - 46));
            _dgvPurToday.Columns.Add(MakeCol("COL_P_DATE", "仕入日", 120, DataGridViewContentAlignment.MiddleCenter));
            _dgvPurToday.Columns.Add(MakeCol("COL_P_NAME", "商品名", 300, DataGridViewContentAlignment.MiddleLeft));
            _dgvPurToday.Columns.Add(MakeCol("COL_P_QTY", "数量", 80, DataGridViewContentAlignment.MiddleRight));
            _dgvPurToday.Columns.Add(MakeCol("COL_P_UCOST", "仕入単価", 120, DataGridViewContentAlignment.MiddleRight));
            _dgvPurToday.Columns.Add(MakeCol("COL_P_TCOST", "仕入合計", 140, DataGridViewContentAlignment.MiddleRight));
            _dgvPurToday.Columns.Add(MakeCol("COL_P_SUPP", "仕入先", 180, DataGridViewContentAlignment.MiddleLeft));
            _dgvPurToday.Columns.Add(MakeCol("COL_P_MEMO", "メモ", 160, DataGridViewContentAlignment.MiddleLeft));

            panel.Controls.Add(_dgvPurToday);
            return panel;
        }
        /* ================================================================
         *  タブ3：バーコード棚卸（連続スキャンしてピッで実棚 +1）
         * ================================================================ */
        private Panel BuildStocktakeTab(Rectangle bounds)
        {
            var panel = new Panel { Bounds = bounds, BackColor = Color.Transparent, Visible = false };

            // ---------- 上部コントロールバー ----------
            var topBar = new PanelEx
            {
                Location = new Point(0, 0),
                Size = new Size(bounds.Width, 128),
                BackColor = Color.FromArgb(147, 131, 120)
            };

            topBar.Controls.Add(MakeFieldLabel("棚卸スキャン：", 14, 16, 160));
            _txtCntScan = new TextBoxEx
            {
                Location = new Point(180, 16),
                Size = new Size(340, 44),
                Font = new Font("Consolas", 16F, FontStyle.Bold),
                ImeMode = ImeMode.Disable,
                BorderStyle = BorderStyle.FixedSingle
            };
            _txtCntScan.KeyDown += TxtCntScan_KeyDown;

            _btnCntScanGo = MakeActionBtn("読取", 530, 16, 100, 44, Color.FromArgb(46, 117, 182));
            _btnCntScanGo.Click += (s, e) => HandleStocktakeBarcodeScan();

            // Starts checked. When checked, each scan counts one bottle: a new entry starts at 1
            // and a repeat scan adds 1. When unchecked, a new entry copies the book quantity and
            // repeat scans only move the highlight.
            _chkCntAutoPlusOne = new CheckBoxEx
            {
                Location = new Point(650, 18),
                Size = new Size(420, 40),
                Text = "  連続スキャンモード（ピッで実棚 +1）",
                Checked = true,
                ForeColor = Color.WhiteSmoke,
                BackColor = Color.FromArgb(147, 131, 120),
                Font = new Font("メイリオ", 12F, FontStyle.Bold),
                GlyphSize = 22
            };

            // The two load buttons differ only in the starting actual count: the book value, or 0
            // for a full count from scratch.
            _btnCntLoadAllManaged = MakeActionBtn("管理対象を読込(帳簿値)", 1084, 16, 250, 44, Color.DimGray);
            _btnCntLoadAllManaged.Click += (s, e) => LoadStocktakeItems(false);

            _btnCntLoadZero = MakeActionBtn("0本から棚卸開始", 1346, 16, 210, 44, Color.DimGray);
            _btnCntLoadZero.Click += (s, e) => LoadStocktakeItems(true);

            _btnCntClear = MakeActionBtn("クリア", 1568, 16, 110, 44, Color.FromArgb(140, 75, 75));
            // Empties only the in-memory session. Nothing has been written to stock before commit,
            // so this discards uncommitted counts.
            _btnCntClear.Click += (s, e) => { _stocktakeEntries.Clear(); RefreshStocktakeGrid(); };

            _btnCntCommit = MakeActionBtn("棚卸を確定反映", 1690, 16, 164, 44, Color.FromArgb(46, 134, 92));
            _btnCntCommit.Click += BtnCntCommit_Click;

            _lblCntScanStatus = new Label
            {
                Location = new Point(22, 72),
                Size = new Size(1180, 42),
                ForeColor = Color.LightYellow,
                Font = new Font("メイリオ", 11.5F, FontStyle.Bold),
                Text = "※ スキャナーでボトルを連続スキャンすると実棚数が +1 されます。表の「実棚数」セルは直接手修正も可能です。",
                TextAlign = ContentAlignment.MiddleLeft
            };

            _lblCntDiffSummary = new Label
            {
                Location = new Point(1210, 72),
                Size = new Size(644, 42),
                ForeColor = Color.White,
                Font = new Font("メイリオ", 12.5F, FontStyle.Bold),
                TextAlign = ContentAlignment.MiddleRight,
                Text = "対象：0品目 / 差異あり：0品目"
            };

            topBar.Controls.AddRange(new Control[] {
                _txtCntScan, _btnCntScanGo, _chkCntAutoPlusOne, _btnCntLoadAllManaged,
                _btnCntLoadZero, _btnCntClear, _btnCntCommit, _lblCntScanStatus, _lblCntDiffSummary
            });
            panel.Controls.Add(topBar);

            // ---------- グリッド（実棚数のみ編集可） ----------
            _dgvStocktake = CreateStyledGrid(new Rectangle(0, 142, bounds.Width, bounds.Height - 142));
            // The grid is made editable, but every column except the actual count is passed
            // readOnly true. That leaves column index 4 as the only user-editable cell, and
            // DgvStocktake_CellEndEdit relies on that index.
            _dgvStocktake.ReadOnly = false;
            _dgvStocktake.Columns.Add(MakeCol("COL_C_CAT", "カテゴリ", 170, DataGridViewContentAlignment.MiddleLeft, true));
            _dgvStocktake.Columns.Add(MakeCol("COL_C_NAME", "商品名", 420, DataGridViewContentAlignment.MiddleLeft, true));
            _dgvStocktake.Columns.Add(MakeCol("COL_C_JAN", "JANコード", 210, DataGridViewContentAlignment.MiddleCenter, true));
            _dgvStocktake.Columns.Add(MakeCol("COL_C_BOOK", "帳簿在庫", 140, DataGridViewContentAlignment.MiddleRight, true));

            var colActual = MakeCol("COL_C_ACTUAL", "実棚数 (編集可)", 170, DataGridViewContentAlignment.MiddleRight, false);
            colActual.DefaultCellStyle.BackColor = Color.FromArgb(255, 252, 224);
            colActual.DefaultCellStyle.Font = new Font("Segoe UI", 13F, FontStyle.Bold);
            _dgvStocktake.Columns.Add(colActual);

            _dgvStocktake.Columns.Add(MakeCol("COL_C_DIFF", "差異 (実-帳)", 150, DataGridViewContentAlignment.MiddleRight, true));
            _dgvStocktake.Columns.Add(MakeCol("COL_C_COST", "仕入単価", 150, DataGridViewContentAlignment.MiddleRight, true));
            _dgvStocktake.Columns.Add(MakeCol("COL_C_DIFFCOST", "差異金額", 180, DataGridViewContentAlignment.MiddleRight, true));

            _dgvStocktake.CellEndEdit += DgvStocktake_CellEndEdit;
            panel.Controls.Add(_dgvStocktake);
            return panel;
        }
        /* ================================================================
         *  タブ4：在庫設定・閾値一覧
         * ================================================================ */
        private Panel BuildStockListTab(Rectangle bounds)
        {
            var panel = new Panel { Bounds = bounds, BackColor = Color.Transparent, Visible = false };

            // ---------- 上部検索・Excel出力バー ----------
            var topBar = new PanelEx
            {
                Location = new Point(0, 0),
                Size = new Size(1230, 68),
                BackColor = Color.FromArgb(147, 131, 120)
            };

            // The search bar is 1230 wide to match the list grid beneath it. The edit panel takes
            // the space to the right.
            topBar.Controls.Add(MakeFieldLabel("検索：", 10, 12, 80));
            _txtListSearch = new TextBoxEx
            {
                Location = new Point(94, 14),
                Size = new Size(320, 40),
                Font = new Font("メイリオ", 12.5F, FontStyle.Regular),
                BorderStyle = BorderStyle.FixedSingle
            };
            // Enter in the search box refreshes the list. SuppressKeyPress keeps the key from
            // reaching the text box.
            _txtListSearch.KeyDown += (s, e) => { if (e.KeyCode == Keys.Enter) { e.SuppressKeyPress = true; RefreshStockListGrid(); } };

            _chkListManagedOnly = new CheckBoxEx
            {
                Location = new Point(428, 14),
                Size = new Size(240, 40),
                Text = "  在庫管理対象のみ",
                Checked = false,
                ForeColor = Color.WhiteSmoke,
                BackColor = Color.FromArgb(147, 131, 120),
                Font = new Font("メイリオ", 11.5F, FontStyle.Bold),
                GlyphSize = 22
            };
            // Ignored during reload, because ReloadAllData refreshes the list itself.
            _chkListManagedOnly.CheckedChanged += (s, e) => { if (!_isLoading) RefreshStockListGrid(); };

            _btnListSearch = MakeActionBtn("検索", 680, 12, 120, 44, Color.DimGray);
            _btnListSearch.Click += (s, e) => RefreshStockListGrid();

            _btnListExportExcel = MakeActionBtn("在庫一覧Excel出力", 950, 12, 260, 44, Color.FromArgb(46, 134, 92));
            _btnListExportExcel.Click += BtnListExportExcel_Click;

            topBar.Controls.AddRange(new Control[] { _txtListSearch, _chkListManagedOnly, _btnListSearch, _btnListExportExcel });
            panel.Controls.Add(topBar);

            // ---------- 左：在庫一覧グリッド ----------
            _dgvStockList = CreateStyledGrid(new Rectangle(0, 80, 1230, bounds.Height - 80));
            _dgvStockList.Columns.Add(MakeCol("COL_L_ID", "ID", 64, DataGridViewContentAlignment.MiddleCenter));
            _dgvStockList.Columns.Add(MakeCol("COL_L_CAT", "カテゴリ", 120, DataGridViewContentAlignment.MiddleLeft));
            _dgvStockList.Columns.Add(MakeCol("COL_L_NAME", "商品名", 280, DataGridViewContentAlignment.MiddleLeft));
            _dgvStockList.Columns.Add(MakeCol("COL_L_JAN", "JANコード", 155, DataGridViewContentAlignment.MiddleCenter));
            _dgvStockList.Columns.Add(MakeCol("COL_L_STATUS", "状態", 88, DataGridViewContentAlignment.MiddleCenter));
            _dgvStockList.Columns.Add(MakeCol("COL_L_STOCK", "現在庫", 88, DataGridViewContentAlignment.MiddleRight));
            _dgvStockList.Columns.Add(MakeCol("COL_L_MIN", "閾値", 80, DataGridViewContentAlignment.MiddleRight));
            _dgvStockList.Columns.Add(MakeCol("COL_L_COST", "仕入単価", 110, DataGridViewContentAlignment.MiddleRight));
            _dgvStockList.Columns.Add(MakeCol("COL_L_SUPP", "仕入先", 155, DataGridViewContentAlignment.MiddleLeft));

            // Selection loads the item into the right-hand editor unless a reload is running.
            _dgvStockList.SelectionChanged += DgvStockList_SelectionChanged;
            panel.Controls.Add(_dgvStockList);

            // ---------- 右：商品編集フォーム ----------
            var right = new PanelEx
            {
                Location = new Point(1250, 0),
                Size = new Size(620, bounds.Height),
                BackColor = Color.FromArgb(147, 131, 120)
            };

            var rightTitle = new PanelEx
            {
                Location = new Point(20, 20),
                Size = new Size(580, 52),
                BackColor = Color.FromArgb(75, 75, 75)
            };
            _lblEditItemTitle = new Label
            {
                Dock = DockStyle.Fill,
                Text = "商品を選択してください",
                ForeColor = Color.White,
                Font = new Font("メイリオ", 13.5F, FontStyle.Bold),
                TextAlign = ContentAlignment.MiddleCenter
            };
            rightTitle.Controls.Add(_lblEditItemTitle);
            right.Controls.Add(rightTitle);

            int ey = 96;
            _chkEditManage = new CheckBoxEx
            {
                Location = new Point(40, ey),
                Size = new Size(540, 44),
                Text = "  この商品を在庫管理・閾値アラートの対象にする",
                ForeColor = Color.LightYellow,
                BackColor = Color.FromArgb(147, 131, 120),
                Font = new Font("メイリオ", 12.5F, FontStyle.Bold),
                GlyphSize = 24
            };
            right.Controls.Add(_chkEditManage);

            ey += 60;
            right.Controls.Add(MakeFieldLabel("JANコード：", 18, ey, 165));
            _txtEditJan = new TextBoxEx
            {
                Location = new Point(190, ey),
                Size = new Size(396, 44),
                Font = new Font("Consolas", 15F, FontStyle.Bold),
                ImeMode = ImeMode.Disable,
                BorderStyle = BorderStyle.FixedSingle,
                MaxLength = 32
            };
            // Enter is swallowed here, so unlike the scan boxes it triggers no action from this
            // field.
            _txtEditJan.KeyDown += (s, e) => { if (e.KeyCode == Keys.Enter) { e.SuppressKeyPress = true; } };
            right.Controls.Add(_txtEditJan);

            ey += 64;
            right.Controls.Add(MakeFieldLabel("現在庫数：", 18, ey, 165));
            // Stock allows -9999 to 99999, so negative stock can be shown and entered. The
            // threshold and target boxes start at 0.
            _numEditStock = MakeNumBox(190, ey, 170, -9999, 99999, 0);
            right.Controls.Add(_numEditStock);

            ey += 64;
            right.Controls.Add(MakeFieldLabel("発注閾値：", 18, ey, 165));
            _numEditMin = MakeNumBox(190, ey, 170, 0, 9999, 0);
            right.Controls.Add(_numEditMin);
            right.Controls.Add(new Label
            {
                Location = new Point(372, ey + 4),
                Size = new Size(220, 36),
                ForeColor = Color.LightYellow,
                Font = new Font("メイリオ", 10F, FontStyle.Regular),
                Text = "※ この本数以下で要発注警告",
                TextAlign = ContentAlignment.MiddleLeft
            });

            ey += 64;
            right.Controls.Add(MakeFieldLabel("標準在庫数：", 18, ey, 165));
            _numEditTarget = MakeNumBox(190, ey, 170, 0, 9999, 0);
            right.Controls.Add(_numEditTarget);
            right.Controls.Add(new Label
            {
                Location = new Point(372, ey + 4),
                Size = new Size(220, 36),
                ForeColor = Color.WhiteSmoke,
                Font = new Font("メイリオ", 10F, FontStyle.Regular),
                Text = "※ 推奨発注数の算出目標",
                TextAlign = ContentAlignment.MiddleLeft
            });

            ey += 64;
            right.Controls.Add(MakeFieldLabel("仕入単価：", 18, ey, 165));
            // Cost uses MakeNumBox's optional increment to step by 100, matching the purchase unit
            // cost box.
            _numEditCost = MakeNumBox(190, ey, 220, 0, 10000000, 0, 100);
            right.Controls.Add(_numEditCost);

            ey += 64;
            right.Controls.Add(MakeFieldLabel("仕入先：", 18, ey, 165));
            _txtEditSupplier = new TextBoxEx
            {
                Location = new Point(190, ey),
                Size = new Size(396, 44),
                Font = new Font("メイリオ", 13F, FontStyle.Bold),
                BorderStyle = BorderStyle.FixedSingle,
                MaxLength = 60
            };
            _txtEditSupplier.Enter += (s, e) => TouchKeyboard.Open(200);
            right.Controls.Add(_txtEditSupplier);

            ey += 78;
            _btnEditSave = MakeActionBtn("在庫・閾値設定を保存", 60, ey, 500, 72, Color.FromArgb(46, 117, 182));
            _btnEditSave.Font = new Font("メイリオ", 15F, FontStyle.Bold);
            _btnEditSave.Click += BtnEditSave_Click;
            right.Controls.Add(_btnEditSave);

            panel.Controls.Add(right);
            return panel;
        }
        /* ================================================================
         *  タブ5：履歴（仕入履歴 / 入出庫・棚卸履歴 切替）
         * ================================================================ */
        private Panel BuildHistoryTab(Rectangle bounds)
        {
            var panel = new Panel { Bounds = bounds, BackColor = Color.Transparent, Visible = false };

            var topBar = new PanelEx
            {
                Location = new Point(0, 0),
                Size = new Size(bounds.Width, 68),
                BackColor = Color.FromArgb(147, 131, 120)
            };

            _btnHistPurchase = MakeActionBtn("仕入れ履歴", 18, 12, 220, 44, Color.FromArgb(46, 117, 182));
            // Each history button sets the view flag and rebuilds the grid. RefreshHistoryGrid
            // also repaints both buttons to show which is active.
            _btnHistPurchase.Click += (s, e) => { _histShowPurchase = true; RefreshHistoryGrid(); };

            _btnHistStock = MakeActionBtn("入出庫・棚卸履歴", 252, 12, 240, 44, Color.DimGray);
            _btnHistStock.Click += (s, e) => { _histShowPurchase = false; RefreshHistoryGrid(); };

            topBar.Controls.AddRange(new Control[] { _btnHistPurchase, _btnHistStock });
            panel.Controls.Add(topBar);

            // No columns are added here. RefreshHistoryGrid rebuilds them for whichever log is
            // chosen.
            _dgvHistory = CreateStyledGrid(new Rectangle(0, 80, bounds.Width, bounds.Height - 80));
            panel.Controls.Add(_dgvHistory);

            return panel;
        }

        private void FormInventory_Load(object sender, EventArgs e)
        {
            // The schema call comes first, so everything ReloadAllData reads is read after it.
            ItemMasterMigration.EnsureInventorySchema();
            ReloadAllData();

            // A negative InitialTabIndex means no tab was requested. The alert tab then opens when
            // anything is below threshold, and the purchase tab otherwise. For example, 0 alert
            // items gives index 1.
            int targetIndex = InitialTabIndex;
            if (targetIndex < 0)
            {
                targetIndex = _alertItemsCache.Count > 0 ? 0 : 1;
            }
            SwitchTab(targetIndex);

            // Localisation is applied last, after the grids, labels and tab captions hold their
            // data.
            AppLocalizer.Apply(this);
        }

        private void ReloadAllData()
        {
            // Refreshes caches, KPI labels and every tab grid in one pass. _isLoading is cleared
            // in finally, so an exception from a query does not leave the selection and checkbox
            // handlers muted.
            _isLoading = true;
            try
            {
                _allItemsCache = InventoryManager.GetAllItems();
                var summary = InventoryManager.GetLowStockAlertSummary();
                _alertItemsCache = summary.Items;

                // KPIs count only items flagged for stock management. Valuation sums
                // ValuationAmount into a long.
                var managedItems = _allItemsCache.Where(x => x.StockManageFlg).ToList();
                long totalValuation = managedItems.Sum(x => x.ValuationAmount);
                // The month key is today's yyyyMM. The month total sums only the logs returned, at
                // most 500, so a month with more purchases than that shows a partial sum.
                string thisMonthKey = DateTime.Today.ToString("yyyyMM");
                var monthLogs = InventoryManager.GetPurchaseLogs("", thisMonthKey, 500);
                long monthPurchaseTotal = monthLogs.Sum(x => x.TotalCost);

                _lblKpiManagedVal.Text = $"{managedItems.Count:N0}";
                _lblKpiOutVal.Text = $"{summary.OutOfStockCount:N0}";
                _lblKpiLowVal.Text = $"{summary.LowStockCount:N0}";
                _lblKpiValuationVal.Text = $"¥{totalValuation:N0}";
                _lblKpiMonthPurchaseVal.Text = $"¥{monthPurchaseTotal:N0}";

                // The two alert cards turn red and orange only while their counts are above zero,
                // and otherwise return to slate.
                _kpiCardOut.BackColor = summary.OutOfStockCount > 0 ? Color.FromArgb(182, 52, 46) : Color.FromArgb(62, 74, 84);
                _kpiCardLow.BackColor = summary.LowStockCount > 0 ? Color.FromArgb(204, 112, 28) : Color.FromArgb(62, 74, 84);

                // The summary read above is passed in rather than fetched again, so the alert grid
                // and the KPI counts come from the same read.
                RefreshAlertGrid(summary);
                RefreshPurchaseItemCombo();
                RefreshRecentPurchasesGrid();
                RefreshStockListGrid();
                RefreshHistoryGrid();
                // Tab styles are refreshed last because the alert tab's badge uses
                // _alertItemsCache, which is set at the top of this method.
                UpdateTabButtonStyles();
            }
            finally
            {
                _isLoading = false;
            }
        }

        private void SwitchTab(int index)
        {
            // Shows exactly one panel, and an index outside 0 to 4 hides them all. Focus moves to
            // the scan box on the purchase and stocktake tabs so the next scan lands there without
            // a tap.
            _activeTabIndex = index;
            _panelAlert.Visible = (index == 0);
            _panelPurchase.Visible = (index == 1);
            _panelStocktake.Visible = (index == 2);
            _panelStockList.Visible = (index == 3);
            _panelHistory.Visible = (index == 4);

            UpdateTabButtonStyles();

            if (index == 1) _txtPurScan.Focus();
            if (index == 2) _txtCntScan.Focus();
        }

        private void UpdateTabButtonStyles()
        {
            // Only the alert tab changes its text: the caption is translated, then suffixed with
            // the alert count, e.g. 3 items gives "要発注リスト (3)" in Japanese. Its colour has four
            // states: red when active with alerts, blue when active without, orange when inactive
            // with alerts, grey otherwise. Other tabs are blue when active and grey otherwise.
            ButtonEx[] tabs = { _btnTabAlert, _btnTabPurchase, _btnTabStocktake, _btnTabStockList, _btnTabHistory };
            for (int i = 0; i < tabs.Length; i++)
            {
                if (i == 0)
                {
                    string baseText = AppLocalizer.T("要発注リスト");
                    tabs[i].Text = (_alertItemsCache.Count > 0) ? $"{baseText} ({_alertItemsCache.Count})" : baseText;
                    if (_activeTabIndex == 0)
                        tabs[i].BackColor = (_alertItemsCache.Count > 0) ? Color.FromArgb(192, 65, 42) : Color.FromArgb(46, 117, 182);
                    else
                        tabs[i].BackColor = (_alertItemsCache.Count > 0) ? Color.FromArgb(204, 112, 28) : Color.FromArgb(95, 90, 86);
                }
                else
                {
                    tabs[i].BackColor = (i == _activeTabIndex) ? Color.FromArgb(46, 117, 182) : Color.FromArgb(95, 90, 86);
                }
            }
        }
        private void RefreshAlertGrid(LowStockAlertSummary summary)
        {
            // Rows follow the order of summary.Items.
            _dgvAlert.Rows.Clear();

            foreach (var item in summary.Items)
            {
                // Values are added in column order, and a blank supplier shows as a dash.
                int idx = _dgvAlert.Rows.Add(
                    AppLocalizer.T(item.StatusText),
                    string.IsNullOrWhiteSpace(item.SupplierName) ? "—" : item.SupplierName,
                    item.CategoryName,
                    item.ItemName,
                    item.JanCode,
                    item.StockQty,
                    item.MinStockQty,
                    item.RecommendedOrderQty,
                    $"¥{item.CostPrice:N0}",
                    $"¥{item.EstimatedOrderCost:N0}"
                );
                // The Tag holds the item so BtnAlertToPurchase_Click can read its id and
                // recommended quantity back.
                _dgvAlert.Rows[idx].Tag = item;

                // Out-of-stock rows are pink with a dark-red status. All other listed rows are
                // pale yellow with an orange status.
                if (item.IsOutOfStock)
                {
                    _dgvAlert.Rows[idx].DefaultCellStyle.BackColor = Color.FromArgb(255, 224, 224);
                    _dgvAlert.Rows[idx].Cells[0].Style.ForeColor = Color.DarkRed;
                    _dgvAlert.Rows[idx].Cells[0].Style.Font = new Font("メイリオ", 11F, FontStyle.Bold);
                }
                else
                {
                    _dgvAlert.Rows[idx].DefaultCellStyle.BackColor = Color.FromArgb(255, 245, 214);
                    _dgvAlert.Rows[idx].Cells[0].Style.ForeColor = Color.DarkOrange;
                    _dgvAlert.Rows[idx].Cells[0].Style.Font = new Font("メイリオ", 11F, FontStyle.Bold);
                }
            }

            // The estimated total covers every listed item. The "none" message is chosen only by
            // LowStockCount being 0, and the Japanese message presents the out-of-stock count as
            // part of the low-stock count. Example: 5 low, 2 out and estimates summing to 48,000
            // give "要発注：5品目（うち欠品 2品目） / 概算仕入合計：¥48,000".
            long totalEstCost = summary.Items.Sum(x => x.EstimatedOrderCost);
            if (summary.LowStockCount == 0)
            {
                _lblAlertSummary.Text = AppLocalizer.T("現在、発注閾値を割っている商品はありません。");
                _lblAlertSummary.ForeColor = Color.LightGreen;
            }
            else
            {
                _lblAlertSummary.Text = (AppLocalizer.CurrentLanguage == AppLanguage.Japanese)
                    ? $"要発注：{summary.LowStockCount}品目（うち欠品 {summary.OutOfStockCount}品目） / 概算仕入合計：¥{totalEstCost:N0}"
                    : $"{AppLocalizer.T("要発注")}: {summary.LowStockCount} ({AppLocalizer.T("欠品")}: {summary.OutOfStockCount}) / ¥{totalEstCost:N0}";
                _lblAlertSummary.ForeColor = Color.LightYellow;
            }
        }
        private void RefreshPurchaseItemCombo()
        {
            // Rebuilds the list from _allItemsCache and tries to keep the previous item by id.
            // Combo index i equals cache index i because items are added in cache order. If the
            // old item is gone, the first item is picked, and an empty cache leaves nothing
            // selected. Items.Clear drops the selection, so the reassignment raises
            // SelectedIndexChanged and reloads cost and supplier from the item, replacing any
            // typed values.
            int keepItemId = (_cmbPurItem.SelectedItem as ItemComboEntry)?.Item.ItemId ?? 0;
            _cmbPurItem.Items.Clear();

            int selectedIndex = -1;
            for (int i = 0; i < _allItemsCache.Count; i++)
            {
                var item = _allItemsCache[i];
                _cmbPurItem.Items.Add(new ItemComboEntry(item));
                if (item.ItemId == keepItemId) selectedIndex = i;
            }

            if (selectedIndex >= 0) _cmbPurItem.SelectedIndex = selectedIndex;
            else if (_cmbPurItem.Items.Count > 0) _cmbPurItem.SelectedIndex = 0;
        }

        /// <summary>
        /// Wraps an item for the combo box, and ToString is the text shown. Example: category A,
        /// name B, JAN 123 and stock 3 show as "[A] B [123] (在庫:3)". A blank JAN drops the
        /// bracketed code.
        /// </summary>
        private class ItemComboEntry
        {
            public InventoryItemRow Item { get; }
            public ItemComboEntry(InventoryItemRow item) { Item = item; }
            public override string ToString()
            {
                string jan = string.IsNullOrWhiteSpace(Item.JanCode) ? "" : " [" + Item.JanCode + "]";
                return $"[{Item.CategoryName}] {Item.ItemName}{jan} (在庫:{Item.StockQty})";
            }
        }

        private void RefreshRecentPurchasesGrid()
        {
            // Refills the grid with up to 150 purchase log rows on every reload.
            _dgvPurToday.Rows.Clear();
            var logs = InventoryManager.GetPurchaseLogs("", "", 150);
            foreach (var p in logs)
            {
                _dgvPurToday.Rows.Add(
                    p.PurchaseDate,
                    p.ItemName,
                    p.Qty,
                    $"¥{p.UnitCost:N0}",
                    $"¥{p.TotalCost:N0}",
                    p.SupplierName,
                    p.Memo
                );
            }
        }
        private void RefreshStockListGrid()
        {
            // Queries again with the search text and managed-only flag instead of reading the
            // cache. After refilling, it reselects the item being edited if it is still listed,
            // otherwise the first row, and loads that item into the editor. With no rows the
            // editor keeps its old contents. The editor is loaded here directly because the
            // selection handler is muted during reloads.
            int keepItemId = _editingItemId;
            string keyword = _txtListSearch.Text.Trim();
            bool managedOnly = _chkListManagedOnly.Checked;
            var items = InventoryManager.GetAllItems("", managedOnly, keyword);

            _dgvStockList.Rows.Clear();

            int reselectRow = -1;
            foreach (var it in items)
            {
                int idx = _dgvStockList.Rows.Add(
                    it.ItemId,
                    it.CategoryName,
                    it.ItemName,
                    it.JanCode,
                    AppLocalizer.T(it.StatusText),
                    it.StockManageFlg ? it.StockQty.ToString() : "—",
                    it.StockManageFlg ? it.MinStockQty.ToString() : "—",
                    $"¥{it.CostPrice:N0}",
                    it.SupplierName
                );
                _dgvStockList.Rows[idx].Tag = it;

                // Out of stock takes precedence over low stock for the row colour, using the same
                // pink and yellow as the alert grid.
                if (it.IsOutOfStock)
                {
                    _dgvStockList.Rows[idx].DefaultCellStyle.BackColor = Color.FromArgb(255, 224, 224);
                }
                else if (it.IsLowStock)
                {
                    _dgvStockList.Rows[idx].DefaultCellStyle.BackColor = Color.FromArgb(255, 245, 214);
                }

                if (it.ItemId == keepItemId) reselectRow = idx;
            }

            if (reselectRow >= 0)
            {
                _dgvStockList.ClearSelection();
                _dgvStockList.Rows[reselectRow].Selected = true;
                LoadItemIntoEditor(_dgvStockList.Rows[reselectRow].Tag as InventoryItemRow);
            }
            else if (_dgvStockList.Rows.Count > 0)
            {
                _dgvStockList.Rows[0].Selected = true;
                LoadItemIntoEditor(_dgvStockList.Rows[0].Tag as InventoryItemRow);
            }
        }
        private void RefreshHistoryGrid()
        {
            // Highlights the chosen log button, then clears both columns and rows because the two
            // logs have different columns. Each view shows up to 300 entries, and localisation is
            // reapplied to the grid after every rebuild.
            _btnHistPurchase.BackColor = _histShowPurchase ? Color.FromArgb(46, 117, 182) : Color.DimGray;
            _btnHistStock.BackColor = !_histShowPurchase ? Color.FromArgb(46, 117, 182) : Color.DimGray;

            _dgvHistory.Columns.Clear();
            _dgvHistory.Rows.Clear();

            if (_histShowPurchase)
            {
                _dgvHistory.Columns.Add(MakeCol("H_PDATE", "仕入日", 140, DataGridViewContentAlignment.MiddleCenter));
                _dgvHistory.Columns.Add(MakeCol("H_PNAME", "商品名", 380, DataGridViewContentAlignment.MiddleLeft));
                _dgvHistory.Columns.Add(MakeCol("H_PJAN", "JANコード", 190, DataGridViewContentAlignment.MiddleCenter));
                _dgvHistory.Columns.Add(MakeCol("H_PQTY", "数量", 100, DataGridViewContentAlignment.MiddleRight));
                _dgvHistory.Columns.Add(MakeCol("H_PUCOST", "仕入単価", 140, DataGridViewContentAlignment.MiddleRight));
                _dgvHistory.Columns.Add(MakeCol("H_PTCOST", "仕入合計", 160, DataGridViewContentAlignment.MiddleRight));
                _dgvHistory.Columns.Add(MakeCol("H_PSUPP", "仕入先", 240, DataGridViewContentAlignment.MiddleLeft));
                _dgvHistory.Columns.Add(MakeCol("H_PMEMO", "メモ", 340, DataGridViewContentAlignment.MiddleLeft));

                var logs = InventoryManager.GetPurchaseLogs("", "", 300);
                foreach (var p in logs)
                {
                    _dgvHistory.Rows.Add(p.PurchaseDate, p.ItemName, p.JanCode, p.Qty, $"¥{p.UnitCost:N0}", $"¥{p.TotalCost:N0}", p.SupplierName, p.Memo);
                }
            }
            else
            {
                _dgvHistory.Columns.Add(MakeCol("H_STIME", "日時", 210, DataGridViewContentAlignment.MiddleCenter));
                _dgvHistory.Columns.Add(MakeCol("H_STYPE", "種別", 110, DataGridViewContentAlignment.MiddleCenter));
                _dgvHistory.Columns.Add(MakeCol("H_SNAME", "商品名", 380, DataGridViewContentAlignment.MiddleLeft));
                _dgvHistory.Columns.Add(MakeCol("H_SDELTA", "増減", 110, DataGridViewContentAlignment.MiddleRight));
                _dgvHistory.Columns.Add(MakeCol("H_SBEFORE", "変更前", 110, DataGridViewContentAlignment.MiddleRight));
                _dgvHistory.Columns.Add(MakeCol("H_SAFTER", "変更後", 110, DataGridViewContentAlignment.MiddleRight));
                _dgvHistory.Columns.Add(MakeCol("H_SREF", "参照番号", 210, DataGridViewContentAlignment.MiddleCenter));
                _dgvHistory.Columns.Add(MakeCol("H_SMEMO", "備考", 420, DataGridViewContentAlignment.MiddleLeft));

                var hist = InventoryManager.GetStockHistory("", 300);
                foreach (var h in hist)
                {
                    // Positive deltas get a plus sign and negatives keep their own minus: 3 shows
                    // +3, -2 shows -2, 0 shows 0. Zero and above are green, below zero red.
                    // Cells[3] is the delta column.
                    string deltaStr = h.DeltaQty > 0 ? $"+{h.DeltaQty}" : $"{h.DeltaQty}";
                    int idx = _dgvHistory.Rows.Add(h.EventTime, h.EventType, h.ItemName, deltaStr, h.BeforeQty, h.AfterQty, h.RefId, h.Memo);
                    _dgvHistory.Rows[idx].Cells[3].Style.ForeColor = h.DeltaQty >= 0 ? Color.SeaGreen : Color.Firebrick;
                    _dgvHistory.Rows[idx].Cells[3].Style.Font = new Font("Segoe UI", 11F, FontStyle.Bold);
                }
            }

            AppLocalizer.Apply(_dgvHistory);
        }
        private void BtnAlertToPurchase_Click(object sender, EventArgs e)
        {
            // Acts on the single selected row, since MultiSelect is off, and rows without an item
            // tag are ignored. It switches tabs first, then selects the item. A recommended
            // quantity of 0 or less leaves the current quantity unchanged.
            if (_dgvAlert.SelectedRows.Count == 0) return;
            var item = _dgvAlert.SelectedRows[0].Tag as InventoryItemRow;
            if (item == null) return;

            SwitchTab(1);
            SelectPurchaseItemById(item.ItemId, item.RecommendedOrderQty);
        }

        private void BtnAlertPrintSlip_Click(object sender, EventArgs e)
        {
            // Works from the cached alert list rather than the grid, so it reflects the last
            // reload.
            if (_alertItemsCache.Count == 0)
            {
                FormMessageBox.Show("現在、閾値割れ商品はありません。", MessageBoxIcon.Information);
                return;
            }
            InventoryManager.PrintRestockOrderSlip(_alertItemsCache);
        }

        private void BtnAlertExportExcel_Click(object sender, EventArgs e)
        {
            if (_alertItemsCache.Count == 0)
            {
                FormMessageBox.Show("出力するデータがありません。", MessageBoxIcon.Information);
                return;
            }
            // Writes the cached alert list to the chosen xlsx path, and cancelling the dialog
            // writes nothing. The suggested file name carries today's date as yyyyMMdd.
            using (var sfd = new SaveFileDialog())
            {
                sfd.Filter = "Excel ブック (*.xlsx)|*.xlsx";
                sfd.FileName = $"発注推奨リスト_{DateTime.Today:yyyyMMdd}.xlsx";
                if (sfd.ShowDialog(this) == DialogResult.OK)
                {
                    InventoryManager.ExportRestockOrderExcel(_alertItemsCache, sfd.FileName);
                    FormMessageBox.Show("出力しました。", MessageBoxIcon.Information);
                }
            }
        }
        private void TxtPurScan_KeyDown(object sender, KeyEventArgs e)
        {
            // Enter submits the scan. SuppressKeyPress keeps the key from reaching the text box.
            if (e.KeyCode == Keys.Enter)
            {
                e.SuppressKeyPress = true;
                HandlePurchaseBarcodeScan();
            }
        }

        private void HandlePurchaseBarcodeScan()
        {
            // The box is cleared right after reading, so every scan, failed or not, leaves it
            // empty for the next one. A code that normalises to nothing is dropped without a
            // message.
            string normalized = InventoryManager.NormalizeBarcode(_txtPurScan.Text);
            _txtPurScan.Text = string.Empty;
            if (string.IsNullOrEmpty(normalized)) return;

            InventoryItemRow found = InventoryManager.FindItemByBarcode(normalized);
            // An unknown code opens the binding dialog. After a successful bind, data is reloaded
            // before selecting, because the combo only holds items present at the last reload.
            if (found == null)
            {
                found = PromptBindUnknownJan(normalized);
                if (found == null)
                {
                    _lblPurScanStatus.ForeColor = Color.Orange;
                    _lblPurScanStatus.Text = "未登録コード：" + normalized;
                    _txtPurScan.Focus();
                    return;
                }
                ReloadAllData();
            }

            // Null keeps the current quantity. Selecting the item also loads its cost and supplier
            // through SelectedIndexChanged.
            SelectPurchaseItemById(found.ItemId, null);
            _lblPurScanStatus.ForeColor = Color.LightGreen;
            _lblPurScanStatus.Text = $"✓ 読取成功：{found.ItemName}（現在庫：{found.StockQty} / 閾値：{found.MinStockQty}）";

            // Focus moves to the quantity with its text selected, so typing a number replaces it.
            _numPurQty.Focus();
            _numPurQty.Select(0, _numPurQty.Text.Length);
        }

        private void SelectPurchaseItemById(int itemId, int? overrideQty)
        {
            // Finds the combo entry by id, and an id not in the combo changes nothing. overrideQty
            // is applied only when above 0 and is capped at 9999, e.g. 12000 becomes 9999.
            for (int i = 0; i < _cmbPurItem.Items.Count; i++)
            {
                if (_cmbPurItem.Items[i] is ItemComboEntry entry && entry.Item.ItemId == itemId)
                {
                    _cmbPurItem.SelectedIndex = i;
                    if (overrideQty.HasValue && overrideQty.Value > 0)
                        _numPurQty.Value = Math.Min(_numPurQty.Maximum, overrideQty.Value);
                    break;
                }
            }
        }

        private void CmbPurItem_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (!(_cmbPurItem.SelectedItem is ItemComboEntry entry)) return;
            
            // The item's cost is clamped into 0 to 10,000,000 before assigning, since
            // NumericUpDown throws on out-of-range values; a cost of 12,000,000 shows as
            // 10,000,000. A null supplier becomes an empty box.
            _numPurUnitCost.Value = Math.Max(_numPurUnitCost.Minimum, Math.Min(_numPurUnitCost.Maximum, entry.Item.CostPrice));
            _txtPurSupplier.Text = entry.Item.SupplierName ?? string.Empty;
            UpdatePurchaseTotalLabel();
        }

        private void UpdatePurchaseTotalLabel()
        {
            // Multiplies as long. At the limits, 9999 × 10,000,000 = 99,990,000,000, far past
            // int's 2,147,483,647.
            long total = (long)_numPurQty.Value * (long)_numPurUnitCost.Value;
            _lblPurTotalCost.Text = $"合計：¥{total:N0}";
        }

        private void BtnPurSubmit_Click(object sender, EventArgs e)
        {
            // Reads the form and records the purchase. On success it reports it, resets quantity
            // to 1, clears the memo and reloads everything. The reload rebuilds the combo, which
            // resets cost and supplier from the item. On failure the form is left as it was for
            // another try.
            TouchKeyboard.Close();
            if (!(_cmbPurItem.SelectedItem is ItemComboEntry entry))
            {
                FormMessageBox.Show("対象商品を選択してください。", MessageBoxIcon.Warning);
                return;
            }

            // The casts cannot overflow: quantity is at most 9999 and cost at most 10,000,000,
            // both below int's maximum.
            int qty = (int)_numPurQty.Value;
            int unitCost = (int)_numPurUnitCost.Value;
            string supplier = _txtPurSupplier.Text.Trim();
            string memo = _txtPurMemo.Text.Trim();
            // The date is sent as yyyy/MM/dd text, the same format the picker shows.
            string pDate = _dtpPurDate.Value.ToString("yyyy/MM/dd");

            bool ok = InventoryManager.RecordPurchase(
                entry.Item.ItemId, qty, unitCost, supplier, pDate, memo
            );

            if (ok)
            {
                _lblPurScanStatus.ForeColor = Color.LightGreen;
                // The total uses a long product, e.g. 6 at 1,500 reports "仕入合計 ¥9,000".
                _lblPurScanStatus.Text = $"✓ 仕入登録完了：{entry.Item.ItemName} ＋{qty}" +
                                         $"（仕入合計 ¥{(long)qty * unitCost:N0}）";
                _numPurQty.Value = 1;
                _txtPurMemo.Text = string.Empty;
                ReloadAllData();
                _txtPurScan.Focus();
            }
        }

        private void TxtCntScan_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.KeyCode == Keys.Enter)
            {
                e.SuppressKeyPress = true;
                HandleStocktakeBarcodeScan();
            }
        }

        private void HandleStocktakeBarcodeScan()
        {
            // Uses the same lookup and binding path as the purchase scan, then updates the session
            // list instead of writing stock. Reloading after a bind leaves the session untouched.
            string normalized = InventoryManager.NormalizeBarcode(_txtCntScan.Text);
            _txtCntScan.Text = string.Empty;
            if (string.IsNullOrEmpty(normalized)) return;

            InventoryItemRow found = InventoryManager.FindItemByBarcode(normalized);
            if (found == null)
            {
                found = PromptBindUnknownJan(normalized);
                if (found == null)
                {
                    _lblCntScanStatus.ForeColor = Color.Orange;
                    _lblCntScanStatus.Text = "未登録コード：" + normalized;
                    _txtCntScan.Focus();
                    return;
                }
                ReloadAllData();
            }

            // Entries are matched by item id, not by the scanned text.
            var targetEntry = _stocktakeEntries.FirstOrDefault(x => x.ItemId == found.ItemId);
            if (targetEntry == null)
            {
                // A new entry is inserted at the top, so the newest item appears first. Example
                // with auto +1 on and book stock 5: the first scan gives actual 1 and diff -4, and
                // four more scans give 5 and diff 0.
                targetEntry = new StocktakeEntry
                {
                    ItemId = found.ItemId,
                    CategoryName = found.CategoryName,
                    ItemName = found.ItemName,
                    JanCode = found.JanCode,
                    BookQty = found.StockQty,
                    ActualQty = _chkCntAutoPlusOne.Checked ? 1 : found.StockQty,
                    CostPrice = found.CostPrice
                };
                _stocktakeEntries.Insert(0, targetEntry);
            }
            else if (_chkCntAutoPlusOne.Checked)
            {
                targetEntry.ActualQty += 1;
            }

            RefreshStocktakeGrid(found.ItemId);
            // The status line shows the entry's DiffQty with a plus sign when positive.
            string diffStr = targetEntry.DiffQty > 0 ? $"+{targetEntry.DiffQty}" : $"{targetEntry.DiffQty}";
            _lblCntScanStatus.ForeColor = Color.LightGreen;
            _lblCntScanStatus.Text = $"✓ 棚卸読取：{targetEntry.ItemName}（実棚：{targetEntry.ActualQty} / 帳簿：{targetEntry.BookQty} / 差異：{diffStr}）";
            _txtCntScan.Focus();
        }

        private void LoadStocktakeItems(bool useZeroActual)
        {
            // Only managed items are loaded. Unmanaged items can still join the session by being
            // scanned.
            var managed = InventoryManager.GetAllItems("", true);
            // Replaces the whole session, discarding earlier counts. With useZeroActual every
            // actual starts at 0, so an item with book 4 shows -4 until counted, and auto-mode
            // scans then add 1 each. Otherwise actual equals book and only edited or scanned items
            // differ.
            _stocktakeEntries = managed.Select(x => new StocktakeEntry
            {
                ItemId = x.ItemId,
                CategoryName = x.CategoryName,
                ItemName = x.ItemName,
                JanCode = x.JanCode,
                BookQty = x.StockQty,
                ActualQty = useZeroActual ? 0 : x.StockQty,
                CostPrice = x.CostPrice
            }).ToList();

            RefreshStocktakeGrid();
            _lblCntScanStatus.ForeColor = Color.LightYellow;
            _lblCntScanStatus.Text = useZeroActual
                ? $"管理対象 {_stocktakeEntries.Count}品目を実棚0で読込ました。バーコードを連続スキャンしてください。"
                : $"管理対象 {_stocktakeEntries.Count}品目を帳簿在庫で読込ました。差異のある実棚数を編集またはスキャンしてください。";
            _txtCntScan.Focus();
        }

        private void RefreshStocktakeGrid(int? highlightItemId = null)
        {
            // Rebuilds the grid from the session list, counting entries whose DiffQty is not zero
            // and summing their DiffCost.
            _dgvStocktake.Rows.Clear();
            int diffCount = 0;
            long totalDiffCost = 0;
            int matchRow = -1;

            foreach (var entry in _stocktakeEntries)
            {
                string dStr = entry.DiffQty > 0 ? $"+{entry.DiffQty}" : $"{entry.DiffQty}";
                // Amounts print with an explicit sign before the yen mark: -1500 shows as -¥1,500,
                // 2000 as +¥2,000, and 0 as ¥0.
                string dcStr = entry.DiffCost > 0 ? $"+¥{entry.DiffCost:N0}" : (entry.DiffCost < 0 ? $"-¥{Math.Abs(entry.DiffCost):N0}" : "¥0");

                int idx = _dgvStocktake.Rows.Add(
                    entry.CategoryName,
                    entry.ItemName,
                    entry.JanCode,
                    entry.BookQty,
                    entry.ActualQty,
                    dStr,
                    $"¥{entry.CostPrice:N0}",
                    dcStr
                );
                // The Tag carries the entry itself, so hand edits change the same object the
                // session list holds.
                _dgvStocktake.Rows[idx].Tag = entry;

                if (entry.DiffQty != 0)
                {
                    diffCount++;
                    totalDiffCost += entry.DiffCost;
                    // Cells[5] is the diff column: red for a shortfall and green for a surplus.
                    _dgvStocktake.Rows[idx].Cells[5].Style.ForeColor = entry.DiffQty < 0 ? Color.Firebrick : Color.SeaGreen;
                    _dgvStocktake.Rows[idx].Cells[5].Style.Font = new Font("Segoe UI", 12F, FontStyle.Bold);
                }

                if (highlightItemId.HasValue && entry.ItemId == highlightItemId.Value)
                {
                    matchRow = idx;
                }
            }

            // The given item's row is selected and made the first visible row. Without an id, no
            // row is chosen here.
            if (matchRow >= 0)
            {
                _dgvStocktake.ClearSelection();
                _dgvStocktake.Rows[matchRow].Selected = true;
                _dgvStocktake.FirstDisplayedScrollingRowIndex = Math.Max(0, matchRow);
            }

            string diffCostStr = totalDiffCost > 0 ? $"+¥{totalDiffCost:N0}" : (totalDiffCost < 0 ? $"-¥{Math.Abs(totalDiffCost):N0}" : "¥0");
            _lblCntDiffSummary.Text = $"対象：{_stocktakeEntries.Count}品目 / 差異あり：{diffCount}品目 / 差異金額：{diffCostStr}";
        }

        private void DgvStocktake_CellEndEdit(object sender, DataGridViewCellEventArgs e)
        {
            // Only the actual-count column, index 4, is handled. A null cell counts as 0. Text
            // that is not an integer leaves the entry unchanged, and the rebuild puts the old
            // number back. Negative input is raised to 0, e.g. -3 becomes 0.
            if (e.RowIndex >= 0 && e.ColumnIndex == 4)
            {
                var row = _dgvStocktake.Rows[e.RowIndex];
                if (row.Tag is StocktakeEntry entry)
                {
                    string inputStr = row.Cells[4].Value?.ToString() ?? "0";
                    if (int.TryParse(inputStr.Trim(), out int parsedVal))
                    {
                        entry.ActualQty = Math.Max(0, parsedVal);
                    }
                    // The grid is rebuilt so the diff, diff cost and summary follow the new count,
                    // after the edit has ended: rows cannot be cleared while it is still ending.
                    BeginInvoke((Action)(() => RefreshStocktakeGrid(entry.ItemId)));
                }
            }
        }

        private void BtnCntCommit_Click(object sender, EventArgs e)
        {
            // Refuses an empty session and does nothing when no entry differs from book.
            if (_stocktakeEntries.Count == 0)
            {
                FormMessageBox.Show("棚卸対象の商品がありません。", MessageBoxIcon.Warning);
                return;
            }

            // Counted once and used both for the no-difference check and for the confirmation
            // text.
            int diffCount = _stocktakeEntries.Count(x => x.DiffQty != 0);
            if (diffCount == 0)
            {
                FormMessageBox.Show("帳簿在庫との差異はありません。", MessageBoxIcon.Information);
                return;
            }

            // Continues only on an explicit Yes; any other result aborts with the session intact.
            if (FormMessageBox.Show(
                $"差異のある {diffCount}品目 の現在庫を実棚数で更新します。\nよろしいですか？",
                MessageBoxIcon.Question) != DialogResult.Yes)
            {
                return;
            }

            // The whole list goes in, matching and differing entries alike, with a fixed memo. The
            // count shown is whatever ApplyStocktake returns.
            int done = InventoryManager.ApplyStocktake(_stocktakeEntries, "バーコード実地棚卸");
            FormMessageBox.Show($"{done}品目 の棚卸結果を在庫へ反映しました。", MessageBoxIcon.Information);
            
            // The session is cleared and all data reloaded, so the next session starts from the
            // updated book quantities.
            _stocktakeEntries.Clear();
            RefreshStocktakeGrid();
            ReloadAllData();
        }
        private void DgvStockList_SelectionChanged(object sender, EventArgs e)
        {
            // Ignored during reload, when RefreshStockListGrid loads the editor itself, and when
            // nothing is selected.
            if (_isLoading) return;
            if (_dgvStockList.SelectedRows.Count == 0) return;
            LoadItemIntoEditor(_dgvStockList.SelectedRows[0].Tag as InventoryItemRow);
        }

        private void LoadItemIntoEditor(InventoryItemRow item)
        {
            // A null item is ignored, and the previous item stays loaded. The id is recorded for
            // saving.
            if (item == null) return;
            _editingItemId = item.ItemId;

            _lblEditItemTitle.Text = $"[{item.ItemId}] {item.ItemName}";
            _chkEditManage.Checked = item.StockManageFlg;
            _txtEditJan.Text = item.JanCode ?? string.Empty;
            // Each number is clamped into its box's range first because NumericUpDown rejects
            // out-of-range values. For example, stock 120000 shows as 99999 and a threshold of -1
            // shows as 0.
            _numEditStock.Value = Math.Max(_numEditStock.Minimum, Math.Min(_numEditStock.Maximum, item.StockQty));
            _numEditMin.Value = Math.Max(_numEditMin.Minimum, Math.Min(_numEditMin.Maximum, item.MinStockQty));
            _numEditTarget.Value = Math.Max(_numEditTarget.Minimum, Math.Min(_numEditTarget.Maximum, item.TargetStockQty));
            _numEditCost.Value = Math.Max(_numEditCost.Minimum, Math.Min(_numEditCost.Maximum, item.CostPrice));
            _txtEditSupplier.Text = item.SupplierName ?? string.Empty;
        }

        private void BtnEditSave_Click(object sender, EventArgs e)
        {
            // Sends every editor field for the loaded item, including the stock count, as one
            // update. On success it reloads all data, and through _editingItemId the list
            // reselects the same item. On failure nothing is refreshed.
            TouchKeyboard.Close();
            if (_editingItemId <= 0) return;

            bool ok = InventoryManager.UpdateItemInventorySettings(
                itemId: _editingItemId,
                janCode: _txtEditJan.Text,
                costPrice: (int)_numEditCost.Value,
                stockManage: _chkEditManage.Checked,
                minStockQty: (int)_numEditMin.Value,
                targetStockQty: (int)_numEditTarget.Value,
                supplierName: _txtEditSupplier.Text,
                overrideStockQty: (int)_numEditStock.Value
            );

            if (ok)
            {
                FormMessageBox.Show("在庫・閾値設定を保存しました。", MessageBoxIcon.Information);
                ReloadAllData();
            }
        }

        private void BtnListExportExcel_Click(object sender, EventArgs e)
        {
            // Queries again with the current search text and filter, so the file matches what the
            // list would show now. An empty result stops before the save dialog opens.
            var items = InventoryManager.GetAllItems("", _chkListManagedOnly.Checked, _txtListSearch.Text.Trim());
            if (items.Count == 0)
            {
                FormMessageBox.Show("出力するデータがありません。", MessageBoxIcon.Information);
                return;
            }
            using (var sfd = new SaveFileDialog())
            {
                sfd.Filter = "Excel ブック (*.xlsx)|*.xlsx";
                sfd.FileName = $"在庫・棚卸評価一覧_{DateTime.Today:yyyyMMdd}.xlsx";
                if (sfd.ShowDialog(this) == DialogResult.OK)
                {
                    InventoryManager.ExportInventoryValuationExcel(items, sfd.FileName);
                    FormMessageBox.Show("出力しました。", MessageBoxIcon.Information);
                }
            }
        }
        // ==========================================
        // 未登録バーコードの商品紐付けダイアログ呼出ヘルパー
        // ==========================================
        private InventoryItemRow PromptBindUnknownJan(string scannedCode)
        {
            string statusMsg;
            // Looks the code up through JanCatalogManager, which also fills statusMsg. The result
            // goes to the binding dialog along with the cached items and active categories.
            var matchedCatalog = JanCatalogManager.FindByJanWithOnlineFallback(scannedCode, out statusMsg);
            var activeCategories = InventoryManager.GetActiveCategories();

            using (var dlg = new FormJanBindDialog(scannedCode, _allItemsCache, matchedCatalog, activeCategories, statusMsg))
            {
                if (dlg.ShowDialog(this) == DialogResult.OK)
                {
                    // In create mode, a new item is built from the dialog's values with the
                    // scanned code attached.
                    if (dlg.IsCreateNewMode)
                    {
                        return InventoryManager.CreateItemFromCatalog(
                            dlg.NewCategoryId,
                            dlg.NewItemName,
                            dlg.NewPrice,
                            scannedCode,
                            dlg.NewCostPrice,
                            dlg.NewMinStockQty,
                            dlg.NewSupplierName,
                            true);
                    }
                    else if (dlg.SelectedItemId > 0)
                    {
                        bool ok = InventoryManager.BindJanCodeToItem(dlg.SelectedItemId, scannedCode, true);
                        if (ok)
                        {
                            return InventoryManager.FindItemByBarcode(scannedCode);
                        }
                    }
                }
            }
            // Null covers a cancelled dialog, nothing picked, or a failed bind. Callers then show
            // the code as unregistered.
            return null;
        }
        // ==========================================
        // コントロールビルド用ヘルパーメソッド
        // ==========================================
        private static Label MakeFieldLabel(string text, int x, int y, int w)
        {
            // Right-aligned, 42 high captions that line up against the inputs placed just to their
            // right.
            return new Label
            {
                Text = text,
                Location = new Point(x, y),
                Size = new Size(w, 42),
                ForeColor = Color.WhiteSmoke,
                Font = new Font("メイリオ", 13F, FontStyle.Bold),
                TextAlign = ContentAlignment.MiddleRight
            };
        }

        private static ButtonEx MakeActionBtn(string text, int x, int y, int w, int h, Color bg)
        {
            // Shared style for every action button. Callers adjust font or colour afterwards where
            // needed.
            return new ButtonEx
            {
                Text = text,
                Location = new Point(x, y),
                Size = new Size(w, h),
                BackColor = bg,
                ForeColor = Color.WhiteSmoke,
                Font = new Font("メイリオ", 12F, FontStyle.Bold),
                Cursor = Cursors.Hand,
                UseVisualStyleBackColor = false
            };
        }

        private static NumericUpDown MakeNumBox(int x, int y, int w, int min, int max, int val, int inc = 1)
        {
            // Adds 2 to y so the box sits level with its 42-high label, as the purchase boxes do
            // by hand.
            return new NumericUpDown
            {
                Location = new Point(x, y + 2),
                Size = new Size(w, 42),
                Font = new Font("Segoe UI", 15F, FontStyle.Bold),
                Minimum = min,
                Maximum = max,
                Value = val,
                Increment = inc,
                ThousandsSeparator = true,
                TextAlign = HorizontalAlignment.Right
            };
        }

        private static DataGridViewEx CreateStyledGrid(Rectangle bounds)
        {
            var grid = new DataGridViewEx
            {
                Bounds = bounds,
                AllowUserToAddRows = false,
                AllowUserToDeleteRows = false,
                AllowUserToResizeRows = false,
                AutoGenerateColumns = false,
                BackgroundColor = Color.FromArgb(147, 131, 120),
                BorderStyle = BorderStyle.None,
                ColumnHeadersHeight = 46,
                ColumnHeadersHeightSizeMode = DataGridViewColumnHeadersHeightSizeMode.DisableResizing,
                EnableHeadersVisualStyles = false,
                MultiSelect = false,
                ReadOnly = true,
                RowHeadersVisible = false,
                SelectionMode = DataGridViewSelectionMode.FullRowSelect,
                RowTemplate = { Height = 44 },
                ColumnHeadersDefaultCellStyle = new DataGridViewCellStyle
                {
                    BackColor = Color.FromArgb(75, 75, 75),
                    ForeColor = Color.WhiteSmoke,
                    Font = new Font("メイリオ", 12F, FontStyle.Bold),
                    Alignment = DataGridViewContentAlignment.MiddleCenter,
                    SelectionBackColor = Color.FromArgb(75, 75, 75),
                    SelectionForeColor = Color.WhiteSmoke
                },
                DefaultCellStyle = new DataGridViewCellStyle
                {
                    BackColor = Color.White,
                    ForeColor = Color.Black,
                    Font = new Font("メイリオ", 11.5F, FontStyle.Regular),
                    SelectionBackColor = Color.FromArgb(204, 224, 244),
                    SelectionForeColor = Color.Black
                },
                AlternatingRowsDefaultCellStyle = new DataGridViewCellStyle
                {
                    BackColor = Color.FromArgb(245, 244, 240)
                }
            };
            // Double buffering is enabled because these grids are cleared and refilled on every
            // reload.
            Functions.EnableDoubleBuffering(grid);
            return grid;
        }

        private static DataGridViewTextBoxColumn MakeCol(string name, string header,
            int width, DataGridViewContentAlignment align, bool readOnly = true)
        {
            // Columns cannot be sorted, so rows always keep the order the refresh methods add them
            // in. The newest-first stocktake list and the per-row Tag lookups rely on this.
            return new DataGridViewTextBoxColumn
            {
                Name = name,
                HeaderText = header,
                Width = width,
                ReadOnly = readOnly,
                SortMode = DataGridViewColumnSortMode.NotSortable,
                DefaultCellStyle = new DataGridViewCellStyle
                {
                    Alignment = align,
                    Padding = new Padding(6, 0, 6, 0)
                }
            };
        }
    }
}
