/*
 * Builds a fixed-size window that reads one month of per-store daily summaries from a shared
 * folder and shows them in three read-only grids and four headline figures. On open it reads the
 * saved sync settings and the list of available months. ReloadReport then asks GroupSyncManager
 * for that month's report, binds its store and helper rows, rolls the helper rows up into store
 * pairs and sums the totals. The month list, the folder buttons and the refresh button all end in
 * ReloadReport, and the last loaded report is kept for the Excel export. Setting changes are
 * written back as load, change one field, save steps, and a suppression flag keeps those handlers
 * quiet while the form fills its own controls.
 */
using System;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using ObtaFen.Net.Classes;

namespace ObtaFen.Net.Forms
{
    /// <summary>
    /// 系列店グループ共通リアルタイム・アグリゲーション画面
    /// （他店応援実績の集計確認・貸借精算明細の確認および手動Excel書出用）
    /// </summary>
    public class FormGroupDashboard : Form
    {
        /// <summary>
        /// Items are display text such as 2024年05月, and ParseSelectedYearMonth turns the selected
        /// text back into numbers, so the format built in LoadInitialData and the parsing there
        /// must stay in step.
        /// </summary>
        private ComboBox _cmbMonth;
        /// <summary>
        /// Read-only, so its text changes only from saved settings, the folder dialog or cloud
        /// detection; ReloadReport and the self-export both take their folder from it.
        /// </summary>
        private TextBox _txtFolder;
        private CheckBox _chkAutoOnClose;
        private Label _lblStatus;
        private Label _lblKpiStoresVal, _lblKpiSalesVal, _lblKpiGuestsVal, _lblKpiHelperVal;
        private TabControl _tabs;
        private DataGridView _gridStores, _gridHelpers, _gridPairs;

        /// <summary>
        /// Report last returned by LoadGroupMonthSummaries; it is null until the first
        /// ReloadReport, and the Excel export writes this object as loaded rather than reading the
        /// folder again.
        /// </summary>
        private GroupMonthReport _currentReport;
        /// <summary>
        /// True while LoadInitialData sets controls itself, so the month and checkbox handlers
        /// neither reload nor rewrite settings during that time.
        /// </summary>
        private bool _suppressEvents = false;

        public FormGroupDashboard()
        {
            InitializeLayout();
            Functions.RoundedCornersForm(this);
            // Loading waits for the Load event, so every control built above exists and the
            // settings are read once, just before the form first shows.
            this.Load += (s, e) => LoadInitialData();
        }

        private void InitializeLayout()
        {
            // ウィンドウ標準設定
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.StartPosition = FormStartPosition.CenterScreen;
            // Every child control uses absolute coordinates sized for this client area; the fixed
            // dialog border and the disabled maximize box keep that size from changing.
            this.ClientSize = new Size(1640, 960);
            this.BackColor = Color.FromArgb(241, 245, 249);
            this.Font = new Font("Yu Gothic UI", 10.5f, FontStyle.Regular);

            // ヘッダーパネル
            Panel pnlHeader = new Panel { Dock = DockStyle.Top, Height = 128, BackColor = Color.FromArgb(15, 23, 42) };
            Panel pnlBorderHeader = new Panel { Dock = DockStyle.Bottom, Height = 4, BackColor = Color.FromArgb(109, 40, 217) };
            
            Label lblTitle = new Label
            {
                Location = new Point(26, 12),
                Size = new Size(880, 36),
                Font = new Font("Yu Gothic UI", 18f, FontStyle.Bold),
                ForeColor = Color.White,
                Text = "系列店グループ 統括売上・応援（ヘルプ）貸借精算ダッシュボード"
            };
            pnlHeader.Controls.Add(lblTitle);

            Label lblDesc = new Label
            {
                Location = new Point(28, 46),
                Size = new Size(760, 22),
                Font = new Font("Yu Gothic UI", 9.5f, FontStyle.Regular),
                ForeColor = Color.FromArgb(148, 163, 184),
                Text = "OneDrive共有フォルダの日次JSONを集計し、店舗別実績と他店応援（ヘルプ）精算をリアルタイム一覧化します。"
            };
            pnlHeader.Controls.Add(lblDesc);

            // 年月選択
            Label lblMonthTitle = new Label
            {
                Location = new Point(28, 80),
                Size = new Size(92, 32),
                Font = new Font("Yu Gothic UI", 11f, FontStyle.Bold),
                ForeColor = Color.White,
                TextAlign = ContentAlignment.MiddleLeft,
                Text = "集計年月："
            };
            pnlHeader.Controls.Add(lblMonthTitle);

            _cmbMonth = new ComboBox
            {
                Location = new Point(122, 78),
                Size = new Size(176, 36),
                DropDownStyle = ComboBoxStyle.DropDownList,
                Font = new Font("Yu Gothic UI", 12f, FontStyle.Bold)
            };
            // The guard stops the SelectedIndex set in LoadInitialData from triggering a reload,
            // because that method reloads once itself afterwards; a pick made by the user reloads
            // at once.
            _cmbMonth.SelectedIndexChanged += (s, e) => { if (!_suppressEvents) ReloadReport(); };
            pnlHeader.Controls.Add(_cmbMonth);

            var btnRefresh = MakeBtn("再読込", new Point(312, 74), new Size(124, 42), Color.FromArgb(51, 65, 85), Color.White);
            // Re-reads the folder for the same month, so daily files added since the last load are
            // counted.
            btnRefresh.Click += (s, e) => ReloadReport();
            pnlHeader.Controls.Add(btnRefresh);

            var btnExport = MakeBtn("自店データを今すぐ書き出す", new Point(452, 74), new Size(276, 42), Color.FromArgb(30, 64, 175), Color.White);
            btnExport.Click += BtnExportSelf_Click;
            pnlHeader.Controls.Add(btnExport);

            var btnExcel = MakeBtn("グループ統括Excel出力 (.xlsx)", new Point(1084, 68), new Size(344, 48), Color.FromArgb(21, 128, 61), Color.White);
            btnExcel.Font = new Font("Yu Gothic UI", 12f, FontStyle.Bold);
            btnExcel.Click += BtnExportExcel_Click;
            pnlHeader.Controls.Add(btnExcel);

            var btnBack = MakeBtn("戻る", new Point(1446, 68), new Size(166, 48), Color.FromArgb(71, 85, 105), Color.White);
            btnBack.Font = new Font("Yu Gothic UI", 12f, FontStyle.Bold);
            btnBack.Click += (s, e) => Close();
            pnlHeader.Controls.Add(btnBack);

            pnlHeader.Controls.Add(pnlBorderHeader);
            this.Controls.Add(pnlHeader);

            // 共有フォルダパスパネル
            Panel pnlPath = new Panel { Location = new Point(22, 138), Size = new Size(1596, 54), BackColor = Color.White, BorderStyle = BorderStyle.FixedSingle };
            
            Label lblPathTitle = new Label
            {
                Location = new Point(14, 10),
                Size = new Size(156, 32),
                Font = new Font("Yu Gothic UI", 10.5f, FontStyle.Bold),
                ForeColor = Color.FromArgb(30, 41, 59),
                TextAlign = ContentAlignment.MiddleLeft,
                Text = "共有集計フォルダ："
            };
            pnlPath.Controls.Add(lblPathTitle);

            _txtFolder = new TextBox
            {
                Location = new Point(172, 10),
                Size = new Size(730, 32),
                ReadOnly = true,
                BackColor = Color.FromArgb(248, 250, 252),
                Font = new Font("Yu Gothic UI", 10f, FontStyle.Regular),
                BorderStyle = BorderStyle.FixedSingle
            };
            pnlPath.Controls.Add(_txtFolder);

            var btnBrowse = MakeBtn("フォルダ変更...", new Point(912, 8), new Size(150, 36), Color.FromArgb(71, 85, 105), Color.White);
            btnBrowse.Font = new Font("Yu Gothic UI", 9.5f, FontStyle.Bold);
            btnBrowse.Click += BtnBrowseFolder_Click;
            pnlPath.Controls.Add(btnBrowse);

            var btnAuto = MakeBtn("OneDrive既定", new Point(1070, 8), new Size(136, 36), Color.FromArgb(109, 40, 217), Color.White);
            btnAuto.Font = new Font("Yu Gothic UI", 9.5f, FontStyle.Bold);
            btnAuto.Click += BtnUseAutoCloud_Click;
            pnlPath.Controls.Add(btnAuto);

            _chkAutoOnClose = new CheckBox
            {
                Location = new Point(1224, 10),
                Size = new Size(360, 32),
                Font = new Font("Yu Gothic UI", 10f, FontStyle.Bold),
                ForeColor = Color.FromArgb(15, 23, 42),
                Text = "締め・バックアップ時に自動書き出し"
            };
            // Reads the current settings, changes only Enabled and saves, so the saved folder
            // choice is kept; the guard skips this while LoadInitialData sets Checked from those
            // same settings.
            _chkAutoOnClose.CheckedChanged += (s, e) => {
                if (!_suppressEvents) {
                    GroupSyncSettings cfg = GroupSyncManager.LoadSettings();
                    cfg.Enabled = _chkAutoOnClose.Checked;
                    GroupSyncManager.SaveSettings(cfg);
                }
            };
            pnlPath.Controls.Add(_chkAutoOnClose);

            this.Controls.Add(pnlPath);

            // KPIカード群 (4枚)
            int kpiY = 204;
            // Four cards 386 wide with a 17 px gap have left edges at 22, 425, 828 and 1231, so
            // the last one ends at 1617, in line with the path panel and tabs that span 22 to
            // 1618.
            int kpiW = 386;
            int kpiMargin = 17;
            // Only the value labels are kept in fields, because ReloadReport rewrites just those;
            // the titles and card panels never change after this point.
            _lblKpiStoresVal = CreateKpiCard("稼働店舗数 / 日次件数", "0 店舗", Color.FromArgb(30, 64, 175), new Point(22, kpiY), kpiW);
            _lblKpiSalesVal = CreateKpiCard("グループ総売上（税込）", "¥0", Color.FromArgb(21, 128, 61), new Point(22 + (kpiW + kpiMargin), kpiY), kpiW);
            _lblKpiGuestsVal = CreateKpiCard("グループ総組数 / 総客数", "0 組 / 0 名", Color.FromArgb(14, 116, 144), new Point(22 + (kpiW + kpiMargin) * 2, kpiY), kpiW);
            _lblKpiHelperVal = CreateKpiCard("応援スタッフ発生バック計", "¥0", Color.FromArgb(109, 40, 217), new Point(22 + (kpiW + kpiMargin) * 3, kpiY), kpiW);

            // 報告書タブ群
            _tabs = new TabControl
            {
                Location = new Point(22, 314),
                Size = new Size(1596, 600),
                Font = new Font("Yu Gothic UI", 11.5f, FontStyle.Bold)
            };

            TabPage tabStore = new TabPage("  1. 店舗別売上・コストサマリー  ") { BackColor = Color.White, Padding = new Padding(10) };
            _gridStores = CreateStyledGrid();
            SetupStoreColumns(_gridStores);
            tabStore.Controls.Add(_gridStores);
            _tabs.TabPages.Add(tabStore);

            TabPage tabSettle = new TabPage("  2. 店舗間 応援（ヘルプ）実績＆貸借精算  ") { BackColor = Color.White, Padding = new Padding(10) };
            // Helper detail goes in the top panel and the store-pair rollup below it;
            // IsSplitterFixed is false, so the user can drag the split.
            SplitContainer splitSettle = new SplitContainer { Dock = DockStyle.Fill, Orientation = Orientation.Horizontal, SplitterDistance = 250, IsSplitterFixed = false };
            
            GroupBox grpHelper = new GroupBox { Dock = DockStyle.Fill, Text = "個人別 応援稼働・発生バック明細（稼働店舗 × 所属元店舗）", Font = new Font("Yu Gothic UI", 10.5f, FontStyle.Bold) };
            _gridHelpers = CreateStyledGrid();
            SetupHelperColumns(_gridHelpers);
            grpHelper.Controls.Add(_gridHelpers);
            splitSettle.Panel1.Controls.Add(grpHelper);

            GroupBox grpPair = new GroupBox { Dock = DockStyle.Fill, Text = "店舗ペア別 貸借精算ロールアップ（稼働店 → 所属元店への精算基準額）", Font = new Font("Yu Gothic UI", 10.5f, FontStyle.Bold) };
            _gridPairs = CreateStyledGrid();
            SetupPairColumns(_gridPairs);
            grpPair.Controls.Add(_gridPairs);
            splitSettle.Panel2.Controls.Add(grpPair);

            tabSettle.Controls.Add(splitSettle);
            _tabs.TabPages.Add(tabSettle);

            this.Controls.Add(_tabs);

            // ステータスバー
            _lblStatus = new Label
            {
                Location = new Point(24, 922),
                Size = new Size(1592, 28),
                Font = new Font("Yu Gothic UI", 9.75f, FontStyle.Regular),
                ForeColor = Color.FromArgb(71, 85, 105),
                Text = ""
            };
            this.Controls.Add(_lblStatus);
        }

        /// <summary>
        /// Adds a card panel straight to the form at the given point and returns only its value
        /// label, so the caller can update the number later while the title and accent strip stay
        /// as built.
        /// </summary>
        private Label CreateKpiCard(string title, string initialVal, Color accentColor, Point loc, int width)
        {
            Panel pnl = new Panel
            {
                Location = loc,
                Size = new Size(width, 96),
                BackColor = Color.White,
                BorderStyle = BorderStyle.FixedSingle
            };

            // The accent strip docks to the top at 5 px, and both labels start at y 12 or lower,
            // so they sit below it.
            Panel pnlAccent = new Panel { Dock = DockStyle.Top, Height = 5, BackColor = accentColor };
            Label lblTitle = new Label
            {
                Location = new Point(14, 12),
                Size = new Size(width - 28, 22),
                Font = new Font("Yu Gothic UI", 9.75f, FontStyle.Bold),
                ForeColor = Color.FromArgb(100, 116, 139),
                Text = title
            };
            Label lblVal = new Label
            {
                Location = new Point(14, 38),
                Size = new Size(width - 28, 44),
                Font = new Font("Yu Gothic UI", 18f, FontStyle.Bold),
                ForeColor = Color.FromArgb(15, 23, 42),
                Text = initialVal
            };

            pnl.Controls.Add(lblVal);
            pnl.Controls.Add(lblTitle);
            pnl.Controls.Add(pnlAccent);
            this.Controls.Add(pnl);

            return lblVal;
        }

        /// <summary>
        /// AutoGenerateColumns is off, so only the columns added by the Setup methods appear,
        /// however many properties the bound rows have; ReadOnly, together with the disabled add
        /// and delete rows, makes each grid display-only.
        /// </summary>
        private static DataGridView CreateStyledGrid()
        {
            var g = new DataGridView
            {
                Dock = DockStyle.Fill,
                AllowUserToAddRows = false,
                AllowUserToDeleteRows = false,
                ReadOnly = true,
                RowHeadersVisible = false,
                AutoGenerateColumns = false,
                BackgroundColor = Color.White,
                BorderStyle = BorderStyle.None,
                EnableHeadersVisualStyles = false,
                SelectionMode = DataGridViewSelectionMode.FullRowSelect,
                ColumnHeadersHeight = 42,
                GridColor = Color.FromArgb(226, 232, 240),
                RowTemplate = { Height = 36 }
            };
            g.ColumnHeadersDefaultCellStyle = new DataGridViewCellStyle
            {
                BackColor = Color.FromArgb(30, 58, 95),
                ForeColor = Color.White,
                Font = new Font("Yu Gothic UI", 10.5f, FontStyle.Bold),
                Alignment = DataGridViewContentAlignment.MiddleCenter
            };
            g.DefaultCellStyle = new DataGridViewCellStyle
            {
                Font = new Font("Yu Gothic UI", 10.5f, FontStyle.Regular),
                ForeColor = Color.FromArgb(15, 23, 42),
                SelectionBackColor = Color.FromArgb(219, 234, 254),
                SelectionForeColor = Color.FromArgb(15, 23, 42)
            };
            g.AlternatingRowsDefaultCellStyle = new DataGridViewCellStyle
            {
                BackColor = Color.FromArgb(248, 250, 252)
            };
            Functions.EnableDoubleBuffering(g);
            return g;
        }

        /// <summary>
        /// Name and DataPropertyName are both set to prop, so each column binds to the row property
        /// of that exact name and can also be found by it. The format is applied only when given:
        /// C0 shows currency with no decimals, N0 groups thousands and 0.00 keeps two decimals.
        /// </summary>
        private static void AddCol(DataGridView dgv, string prop, string header, int width, DataGridViewContentAlignment align, string fmt = null)
        {
            var col = new DataGridViewTextBoxColumn
            {
                Name = prop,
                DataPropertyName = prop,
                HeaderText = header,
                Width = width,
                DefaultCellStyle = new DataGridViewCellStyle { Alignment = align }
            };
            if (!string.IsNullOrEmpty(fmt)) col.DefaultCellStyle.Format = fmt;
            dgv.Columns.Add(col);
        }

        /// <summary>
        /// These property names must match the row objects in GroupMonthReport.StoreRows, which
        /// ReloadReport binds to this grid.
        /// </summary>
        private static void SetupStoreColumns(DataGridView g)
        {
            AddCol(g, "ShopId", "店舗ID", 104, DataGridViewContentAlignment.MiddleCenter);
            AddCol(g, "ShopName", "店舗名", 204, DataGridViewContentAlignment.MiddleLeft);
            AddCol(g, "OperatingDays", "稼働日", 82, DataGridViewContentAlignment.MiddleRight, "N0");
            AddCol(g, "GroupCount", "組数", 78, DataGridViewContentAlignment.MiddleRight, "N0");
            AddCol(g, "PeopleCount", "客数", 78, DataGridViewContentAlignment.MiddleRight, "N0");
            AddCol(g, "TotalSalesTaxIncl", "総売上(税込)", 152, DataGridViewContentAlignment.MiddleRight, "C0");
            AddCol(g, "CashSales", "現金売上", 136, DataGridViewContentAlignment.MiddleRight, "C0");
            AddCol(g, "CardSales", "カード等", 136, DataGridViewContentAlignment.MiddleRight, "C0");
            AddCol(g, "UncollectedSales", "未収金", 122, DataGridViewContentAlignment.MiddleRight, "C0");
            AddCol(g, "CastBackTotal", "キャストバック", 138, DataGridViewContentAlignment.MiddleRight, "C0");
            AddCol(g, "ExpenseTotal", "経費計", 122, DataGridViewContentAlignment.MiddleRight, "C0");
            AddCol(g, "PurchaseTotal", "仕入計", 122, DataGridViewContentAlignment.MiddleRight, "C0");
        }

        /// <summary>
        /// By the header text the work shop is the borrowing store and the home shop the lending
        /// one; the same two names key the pair grouping in ReloadReport.
        /// </summary>
        private static void SetupHelperColumns(DataGridView g)
        {
            AddCol(g, "WorkShopName", "稼働店舗（借入側）", 200, DataGridViewContentAlignment.MiddleLeft);
            AddCol(g, "HomeShopName", "所属元店舗（貸出側）", 200, DataGridViewContentAlignment.MiddleLeft);
            AddCol(g, "StageName", "源氏名", 160, DataGridViewContentAlignment.MiddleLeft);
            AddCol(g, "WorkDays", "出勤日", 82, DataGridViewContentAlignment.MiddleRight, "N0");
            AddCol(g, "WorkHours", "実働(h)", 92, DataGridViewContentAlignment.MiddleRight, "0.00");
            AddCol(g, "HonShimeiCount", "本指名", 82, DataGridViewContentAlignment.MiddleRight, "N0");
            AddCol(g, "JonaiCount", "場内", 76, DataGridViewContentAlignment.MiddleRight, "N0");
            AddCol(g, "DohanCount", "同伴", 76, DataGridViewContentAlignment.MiddleRight, "N0");
            AddCol(g, "NominationBack", "指名バック", 135, DataGridViewContentAlignment.MiddleRight, "C0");
            AddCol(g, "DrinkBack", "ドリンクバック", 140, DataGridViewContentAlignment.MiddleRight, "C0");
            AddCol(g, "BottleBack", "ボトルバック", 135, DataGridViewContentAlignment.MiddleRight, "C0");
            AddCol(g, "TotalBack", "バック合計", 160, DataGridViewContentAlignment.MiddleRight, "C0");
        }

        /// <summary>
        /// Bound to the anonymous rows built in ReloadReport, so these names must match the
        /// properties chosen there; the headers mark the work shop as the paying side and the home
        /// shop as the billing side.
        /// </summary>
        private static void SetupPairColumns(DataGridView g)
        {
            AddCol(g, "WorkShopName", "稼働店舗（支払側）", 320, DataGridViewContentAlignment.MiddleLeft);
            AddCol(g, "HomeShopName", "所属元店舗（請求側）", 320, DataGridViewContentAlignment.MiddleLeft);
            AddCol(g, "HelperCount", "応援人数", 130, DataGridViewContentAlignment.MiddleRight, "N0");
            AddCol(g, "WorkDays", "延べ応援日", 140, DataGridViewContentAlignment.MiddleRight, "N0");
            AddCol(g, "WorkHours", "合計時間(h)", 150, DataGridViewContentAlignment.MiddleRight, "0.00");
            AddCol(g, "TotalBack", "発生バック総額", 210, DataGridViewContentAlignment.MiddleRight, "C0");
        }

        /// <summary>
        /// Fills the checkbox, the folder and the month list from saved state with the handlers
        /// suppressed, then loads the report exactly once.
        /// </summary>
        private void LoadInitialData()
        {
            _suppressEvents = true;
            try
            {
                GroupSyncSettings cfg = GroupSyncManager.LoadSettings();
                _chkAutoOnClose.Checked = cfg.Enabled;
                // The stored GroupDir may be the AUTO_CLOUD marker written by
                // BtnUseAutoCloud_Click, so it goes through ResolveGroupDirectory before it is
                // shown; an empty result makes ReloadReport show the missing-folder warning.
                _txtFolder.Text = GroupSyncManager.ResolveGroupDirectory(cfg.GroupDir);

                // Clearing first keeps the list from gaining duplicates if this runs again.
                _cmbMonth.Items.Clear();
                var months = TaxReportExporter.GetAvailableYearMonths();
                foreach (var ym in months)
                {
                    // Each value is read as four digits of year followed by two of month, so
                    // 202405 becomes 2024年05月.
                    _cmbMonth.Items.Add($"{ym.Substring(0, 4)}年{ym.Substring(4, 2)}月");
                }
                // With no months the list has no selection, and ParseSelectedYearMonth falls back
                // to the current month; otherwise the first month returned is preselected.
                if (_cmbMonth.Items.Count > 0)
                {
                    _cmbMonth.SelectedIndex = 0;
                }
            }
            finally
            {
                // Reset in finally, so a failure while reading settings or months cannot leave the
                // handlers muted for the rest of the form's life.
                _suppressEvents = false;
            }

            // Runs after the flag is cleared, so this is the single load at startup, even when the
            // month list is empty.
            ReloadReport();
        }

        /// <summary>
        /// Starts from today's year and month and replaces them only when the selected text, with 年
        /// and 月 removed, is exactly six digits. For example, 2024年05月 becomes 202405, which gives
        /// year 2024 and month 5; any other text keeps today's values.
        /// </summary>
        private void ParseSelectedYearMonth(out int year, out int month)
        {
            year = DateTime.Today.Year;
            month = DateTime.Today.Month;

            if (_cmbMonth.SelectedItem != null)
            {
                string raw = _cmbMonth.SelectedItem.ToString().Replace("年", "").Replace("月", "");
                if (raw.Length == 6 && int.TryParse(raw.Substring(0, 4), out int y) && int.TryParse(raw.Substring(4, 2), out int m))
                {
                    year = y;
                    month = m;
                }
            }
        }

        public void ReloadReport()
        {
            ParseSelectedYearMonth(out int year, out int month);
            // An empty folder string is still handed to LoadGroupMonthSummaries, and the status
            // step below reports that case on its own.
            string gDir = _txtFolder.Text.Trim();

            _currentReport = GroupSyncManager.LoadGroupMonthSummaries(gDir, year, month);

            // Setting DataSource to null first drops the previous binding before the new list is
            // attached; the columns stay because they were added by hand.
            _gridStores.DataSource = null;
            _gridStores.DataSource = _currentReport.StoreRows;

            _gridHelpers.DataSource = null;
            _gridHelpers.DataSource = _currentReport.HelperRows;

            // Rolls the helper rows up per pair of work shop and home shop; HelperCount counts
            // distinct stage names, so a person with several rows counts once. For example, rows
            // of 3 days, 10.5 h and 30,000 plus 2 days, 6.25 h and 12,000 for one name, and 1 day,
            // 4 h and 5,000 for another, give 2 helpers, 6 days, 20.75 h and 47,000.
            var pairRows = _currentReport.HelperRows
                .GroupBy(x => new { x.WorkShopName, x.HomeShopName })
                .Select(g => new
                {
                    WorkShopName = g.Key.WorkShopName,
                    HomeShopName = g.Key.HomeShopName,
                    HelperCount = g.Select(x => x.StageName).Distinct().Count(),
                    WorkDays = g.Sum(x => x.WorkDays),
                    WorkHours = Math.Round(g.Sum(x => x.WorkHours), 2),
                    TotalBack = g.Sum(x => x.TotalBack)
                })
                .OrderBy(x => x.WorkShopName)
                .ThenBy(x => x.HomeShopName)
                .ToList();

            // Sorted by work shop and then home shop, so all pairs for one paying store are listed
            // together.
            _gridPairs.DataSource = null;
            _gridPairs.DataSource = pairRows;

            // The sales, group and guest totals come from the store rows, while the back total
            // below is the sum of the helper rows' TotalBack values.
            long totalSales = _currentReport.StoreRows.Sum(x => x.TotalSalesTaxIncl);
            int totalGroups = _currentReport.StoreRows.Sum(x => x.GroupCount);
            int totalPeople = _currentReport.StoreRows.Sum(x => x.PeopleCount);
            // Casting each value to long makes Sum add in 64 bits, so a month of large amounts
            // cannot overflow an int sum.
            long totalBack = _currentReport.HelperRows.Sum(x => (long)x.TotalBack);

            // Shows the number of store rows against the number of daily files loaded; for
            // example, 3 stores and 87 files give 3 店舗 / 87 日次.
            _lblKpiStoresVal.Text = $"{_currentReport.StoreRows.Count} 店舗 / {_currentReport.LoadedFileCount} 日次";
            // C0 formats with the current culture's currency symbol and no decimals.
            _lblKpiSalesVal.Text = $"{totalSales:C0}";
            _lblKpiGuestsVal.Text = $"{totalGroups:N0} 組 / {totalPeople:N0} 名";
            _lblKpiHelperVal.Text = $"{totalBack:C0}";

            // Checked in this order: a missing folder wins even when a report came back, then a
            // zero file count, then the success line with the folder, month and row counts.
            string folderPath = _txtFolder.Text.Trim();
            if (string.IsNullOrEmpty(folderPath))
            {
                _lblStatus.Text = "⚠ OneDrive共有フォルダが未検出です。「フォルダ変更...」でグループ共通フォルダを指定してください。";
            }
            else if (_currentReport.LoadedFileCount == 0)
            {
                _lblStatus.Text = $"共有フォルダ内に {year}年{month:00}月 の日次集計ファイルがまだありません。「自店データを今すぐ書き出す」または各店舗の日次締めで自動生成されます。";
            }
            else
            {
                _lblStatus.Text = $"✔ {folderPath} より {year}年{month:00}月 データを集計しました（{_currentReport.StoreRows.Count}店舗 / 応援明細 {_currentReport.HelperRows.Count}件）。";
            }
        }

        /// <summary>
        /// Cancelling the dialog changes nothing; on OK the chosen path replaces only GroupDir in
        /// the saved settings, and then the textbox and the report are updated.
        /// </summary>
        private void BtnBrowseFolder_Click(object sender, EventArgs e)
        {
            using (var fbd = new FolderBrowserDialog())
            {
                fbd.Description = "全系列店で共有する OneDrive / ネットワークフォルダを選択してください";
                // The dialog opens at the current folder only when that folder still exists, so a
                // stale path is not used as the start point.
                if (!string.IsNullOrWhiteSpace(_txtFolder.Text) && Directory.Exists(_txtFolder.Text))
                {
                    fbd.SelectedPath = _txtFolder.Text;
                }
                if (fbd.ShowDialog(this) == DialogResult.OK)
                {
                    GroupSyncSettings cfg = GroupSyncManager.LoadSettings();
                    cfg.GroupDir = fbd.SelectedPath;
                    GroupSyncManager.SaveSettings(cfg);
                    _txtFolder.Text = fbd.SelectedPath;
                    ReloadReport();
                }
            }
        }

        private void BtnUseAutoCloud_Click(object sender, EventArgs e)
        {
            string detected = GroupSyncManager.DetectCloudGroupSyncDir();
            // With no cloud folder detected it warns and returns, leaving the settings and the
            // shown folder unchanged.
            if (string.IsNullOrEmpty(detected))
            {
                FormMessageBox.Show("OneDriveまたはGoogleドライブフォルダが見つかりませんでした。\n「フォルダ変更...」から手動指定してください。", MessageBoxIcon.Warning);
                return;
            }
            GroupSyncSettings cfg = GroupSyncManager.LoadSettings();
            // Saves the AUTO_CLOUD marker rather than the detected path. The next LoadInitialData
            // passes that marker through ResolveGroupDirectory, while the textbox shows the path
            // found now.
            cfg.GroupDir = "AUTO_CLOUD";
            GroupSyncManager.SaveSettings(cfg);
            _txtFolder.Text = detected;
            ReloadReport();
        }

        /// <summary>
        /// Writes the summary for CommonProperties.CurrentDate, taken from the master and current
        /// databases, into the shown folder. On success it reloads so the new file is counted; on
        /// failure it shows the returned error and leaves the report as it was.
        /// </summary>
        private void BtnExportSelf_Click(object sender, EventArgs e)
        {
            string target = _txtFolder.Text.Trim();
            if (string.IsNullOrEmpty(target))
            {
                FormMessageBox.Show("先に共有集計フォルダを指定してください。", MessageBoxIcon.Warning);
                return;
            }

            var res = GroupSyncManager.ExportDailySummary(
                CommonProperties.MasterDatabase,
                CommonProperties.CurrentDatabase,
                CommonProperties.CurrentDate,
                target);

            if (res.Success)
            {
                FormMessageBox.Show($"本日の自店集計を書き出しました。\nファイル: {Path.GetFileName(res.OutputPath)}\n売上: {res.Summary.TotalSalesTaxIncl:C0} / 応援スタッフ: {res.Summary.HelperRecords.Count}名", MessageBoxIcon.Information);
                ReloadReport();
            }
            else
            {
                FormMessageBox.Show(res.ErrorMessage, MessageBoxIcon.Error);
            }
        }

        /// <summary>
        /// Does nothing until a report has been loaded, and it writes the report held in
        /// _currentReport rather than reading the folder again.
        /// </summary>
        private void BtnExportExcel_Click(object sender, EventArgs e)
        {
            if (_currentReport == null) return;

            using (SaveFileDialog sfd = new SaveFileDialog())
            {
                sfd.Filter = "Excelブック (*.xlsx)|*.xlsx";
                // The default name uses the report's own year and month, with the month padded to
                // two digits, so 2024 and 5 give グループ統括集計_202405.xlsx.
                sfd.FileName = $"グループ統括集計_{_currentReport.Year}{_currentReport.Month:00}.xlsx";
                if (sfd.ShowDialog(this) == DialogResult.OK)
                {
                    GroupSyncManager.ExportGroupExcel(_currentReport, sfd.FileName);
                    FormMessageBox.Show($"グループ統括Excelを出力しました。\n{sfd.FileName}", MessageBoxIcon.Information);
                }
            }
        }

        /// <summary>
        /// Shared flat style for the header and path buttons; callers replace Font where a larger
        /// or smaller label is needed.
        /// </summary>
        private static Button MakeBtn(string text, Point loc, Size size, Color bg, Color fg)
        {
            return new Button
            {
                Text = text,
                Location = loc,
                Size = size,
                BackColor = bg,
                ForeColor = fg,
                FlatStyle = FlatStyle.Flat,
                Font = new Font("Yu Gothic UI", 10.5f, FontStyle.Bold),
                Cursor = Cursors.Hand,
                FlatAppearance = { BorderSize = 0 }
            };
        }
    }
}
