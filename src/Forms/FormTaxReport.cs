/*
 * Shows one month of sales, tax, unpaid-bill and staff-bonus figures and writes them out as files.
 * On load the form lists the available months, selects the first, and asks TaxReportExporter for
 * that month's TaxMonthlyReportData, which it keeps in _currentData. The six KPI labels and four
 * grids are all refilled from that one object on every reload. Month changes come from the combo
 * box, the previous/next buttons or the recalculate button, and every path ends in
 * LoadSelectedMonth. The Excel and journal CSV exports write whatever _currentData holds, so they
 * always match the last loaded month, while the older analysis export ignores the selected month
 * entirely.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using ObtaFen.Net.Classes;
using ObtaFen.Net.Controls;

namespace ObtaFen.Net.Forms
{
    /// <summary>
    /// 売上集計・税理士提出帳票（月次集計表・伝票明細・未収金明細）。消費税10%一律。
    /// </summary>
    public class FormTaxReport : Form
    {
        /// <summary>
        /// Items are display strings in "yyyy/MM" form, and item i stands for _availableYms[i]; the
        /// two lists must stay in step because every lookup goes through SelectedIndex.
        /// </summary>
        private ComboBox _cbMonth;
        /// <summary>
        /// Checked by default, so ExportJournalCsv falls back to this format whenever neither of
        /// the other two buttons is checked.
        /// </summary>
        private RadioButtonEx _rbYayoi;
        private RadioButtonEx _rbFreee;
        private RadioButtonEx _rbMf;
        /// <summary>
        /// Each KPI field holds the value label inside its card, as returned by AddKpiCard, so a
        /// reload only rewrites Text and leaves the card and its header alone.
        /// </summary>
        private Label _lblKpiTotal;
        private Label _lblKpiTax;
        private Label _lblKpiCash;
        private Label _lblKpiCard;
        private Label _lblKpiUncollected;
        private Label _lblKpiBack;
        private Label _lblFooter;
        private DataGridView _gridDaily;
        private DataGridView _gridInvoices;
        private DataGridView _gridUncollected;
        private DataGridView _gridStaff;

        /// <summary>
        /// Null until the first LoadSelectedMonth gets past its index check, for example when no
        /// months are listed; both data exports return early while it is null.
        /// </summary>
        private TaxMonthlyReportData _currentData;
        /// <summary>
        /// Set while the combo items are rebuilt or selected by code, so SelectedIndexChanged does
        /// not start a load for a temporary or unintended index.
        /// </summary>
        private bool _suppressMonthEvent;
        /// <summary>
        /// Raw "yyyyMM" keys that run parallel to the combo items; StepMonth may add keys that the
        /// exporter did not return.
        /// </summary>
        private List<string> _availableYms = new List<string>();

        public FormTaxReport()
        {
            // Runs before the Load handler is attached, so every field the handler uses already
            // exists; data loading waits until the form is shown.
            BuildUi();
            Functions.RoundedCornersForm(this);

            Load += delegate
            {
                // PopulateMonths suppresses the change event, so the explicit LoadSelectedMonth on
                // the next line is what fills the screen the first time.
                PopulateMonths();
                LoadSelectedMonth();
                // Applied last so it reaches the grid columns that LoadSelectedMonth has just
                // created.
                AppLocalizer.Apply(this);
            };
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
            // With scaling off, every Location and Size below is an absolute pixel value inside
            // the fixed 1918×1278 client area.
            AutoScaleMode = AutoScaleMode.None;
            BackColor = Color.FromArgb(173, 164, 156);
            ClientSize = new Size(1918, 1278);
            ControlBox = false;
            FormBorderStyle = FormBorderStyle.FixedSingle;
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterScreen;
            Font = new Font("メイリオ", 12f, FontStyle.Regular);

            var lblTitle = new Label
            {
                Dock = DockStyle.Top,
                Height = 46,
                BackColor = Color.Black,
                ForeColor = Color.WhiteSmoke,
                Font = new Font("メイリオ", 16f, FontStyle.Bold),
                Text = "  売上集計・税理士提出帳票（消費税10%一律）",
                TextAlign = ContentAlignment.MiddleLeft
            };
            // The title is docked to the top at 46 px, and the hand-placed controls start at y 60
            // so they sit below it.
            Controls.Add(lblTitle);

            // ---------- Top controls row ----------
            var btnPrev = MakeBtn("◀ 前月", new Point(28, 60), new Size(124, 62), Color.DimGray, 13f);
            // Moves by calendar month rather than by list index, so it can also reach a month that
            // is not yet in the list.
            btnPrev.Click += delegate { StepMonth(-1); };
            Controls.Add(btnPrev);

            _cbMonth = new ComboBox
            {
                DropDownStyle = ComboBoxStyle.DropDownList,
                Location = new Point(162, 68),
                Size = new Size(216, 46),
                Font = new Font("メイリオ", 17f, FontStyle.Bold)
            };
            _cbMonth.SelectedIndexChanged += delegate
            {
                // Only loads when the index change came from the user or from StepMonth's final
                // assignment.
                if (!_suppressMonthEvent)
                {
                    LoadSelectedMonth();
                }
            };
            Controls.Add(_cbMonth);

            var btnNext = MakeBtn("翌月 ▶", new Point(388, 60), new Size(124, 62), Color.DimGray, 13f);
            btnNext.Click += delegate { StepMonth(1); };
            Controls.Add(btnNext);

            var btnRefresh = MakeBtn("再集計", new Point(526, 60), new Size(138, 62), Color.FromArgb(71, 85, 105), 13.5f);
            // Reloads the current month from the database without changing the selection.
            btnRefresh.Click += delegate { LoadSelectedMonth(); };
            Controls.Add(btnRefresh);

            var lblHint = new Label
            {
                Location = new Point(684, 68),
                Size = new Size(670, 46),
                BackColor = Color.FromArgb(156, 146, 138),
                ForeColor = Color.WhiteSmoke,
                Font = new Font("メイリオ", 11.5f, FontStyle.Bold),
                TextAlign = ContentAlignment.MiddleCenter,
                Text = "※ 経費・領収書入力／オーナー連携／系列店管理は「管理メニュー」から開けます"
            };
            Controls.Add(lblHint);

            var btnExcel = MakeBtn("税理士Excel出力", new Point(1376, 60), new Size(294, 62), Color.FromArgb(46, 139, 87), 14.5f);
            btnExcel.Click += delegate { ExportExcel(); };
            Controls.Add(btnExcel);

            var btnClose = MakeBtn("戻 る", new Point(1684, 60), new Size(206, 62), Color.DimGray, 15f);
            btnClose.Click += delegate { Close(); };
            Controls.Add(btnClose);

            // ---------- KPI Cards ----------
            int x = 28;
            // Six cards sit at x = 28, 341, 654, 967, 1280 and 1593 (a step of w + gap = 313). The
            // last one ends at 1891, which lines up with the right edge of the panel and tabs
            // below (28 + 1862 = 1890).
            int w = 298;
            int gap = 15;

            _lblKpiTotal = AddKpiCard("月間売上合計（税込）", new Point(x, 138), new Size(w, 108), Color.FromArgb(45, 72, 102));
            x += w + gap;
            _lblKpiTax = AddKpiCard("税抜売上 / 消費税(10%)", new Point(x, 138), new Size(w, 108), Color.FromArgb(60, 74, 86));
            x += w + gap;
            _lblKpiCash = AddKpiCard("現金売上", new Point(x, 138), new Size(w, 108), Color.FromArgb(52, 92, 74));
            x += w + gap;
            _lblKpiCard = AddKpiCard("クレジット等売上", new Point(x, 138), new Size(w, 108), Color.FromArgb(72, 82, 104));
            x += w + gap;
            _lblKpiUncollected = AddKpiCard("未収金発生 / 月末残高", new Point(x, 138), new Size(w, 108), Color.FromArgb(132, 74, 64));
            x += w + gap;
            _lblKpiBack = AddKpiCard("キャストバック合計", new Point(x, 138), new Size(w, 108), Color.FromArgb(118, 86, 52));

            // ---------- 会計ソフト仕訳CSV ----------
            var pnlAcct = new PanelEx { Location = new Point(28, 260), Size = new Size(1862, 76), BackColor = Color.FromArgb(147, 131, 120) };
            pnlAcct.Controls.Add(new Label { Text = "会計ソフト仕訳CSV：", Location = new Point(16, 16), Size = new Size(240, 44), Font = new Font("メイリオ", 14.5f, FontStyle.Bold), ForeColor = Color.WhiteSmoke, TextAlign = ContentAlignment.MiddleRight });
            // Only the checked state is read, and only at export time, so changing the format does
            // not reload any data.
            _rbYayoi = new RadioButtonEx { AutoSize = false, Checked = true, Location = new Point(266, 18), Size = new Size(176, 40), Text = "弥生会計", Font = new Font("メイリオ", 14.5f, FontStyle.Bold) };
            _rbFreee = new RadioButtonEx { AutoSize = false, Location = new Point(450, 18), Size = new Size(186, 40), Text = "freee会計", Font = new Font("メイリオ", 14.5f, FontStyle.Bold) };
            _rbMf    = new RadioButtonEx { AutoSize = false, Location = new Point(644, 18), Size = new Size(256, 40), Text = "マネーフォワード", Font = new Font("メイリオ", 14.5f, FontStyle.Bold) };
            pnlAcct.Controls.Add(_rbYayoi); pnlAcct.Controls.Add(_rbFreee); pnlAcct.Controls.Add(_rbMf);
            // Exports in the format of whichever radio button is checked when it is clicked.
            var btnCsv = MakeBtn("会計仕訳CSV出力 (.csv)", new Point(926, 10), new Size(340, 56), Color.FromArgb(46, 117, 182), 14f);
            btnCsv.Click += delegate { ExportJournalCsv(); };
            pnlAcct.Controls.Add(btnCsv);
            var btnLegacy = MakeBtn("従来の分析帳票出力", new Point(1560, 10), new Size(284, 56), Color.FromArgb(90, 96, 102), 13f);
            btnLegacy.Click += delegate { ExportLegacyAnalysis(); };
            pnlAcct.Controls.Add(btnLegacy);
            Controls.Add(pnlAcct);

            // ---------- Tabs ----------
            var tab = new TabControl
            {
                Location = new Point(28, 350),
                Size = new Size(1862, 858),
                Font = new Font("メイリオ", 13.5f, FontStyle.Bold),
                ItemSize = new Size(240, 44),
                SizeMode = TabSizeMode.Fixed
            };

            var tabDaily = new TabPage("月次売上集計表") { BackColor = Color.FromArgb(147, 131, 120) };
            // Each grid is created once here; its columns and rows are rebuilt on every month
            // load.
            _gridDaily = CreatePreviewGrid();
            tabDaily.Controls.Add(_gridDaily);
            tab.TabPages.Add(tabDaily);

            var tabInvoice = new TabPage("伝票別売上明細") { BackColor = Color.FromArgb(147, 131, 120) };
            _gridInvoices = CreatePreviewGrid();
            tabInvoice.Controls.Add(_gridInvoices);
            tab.TabPages.Add(tabInvoice);

            var tabUncollected = new TabPage("未収金(売掛)残高") { BackColor = Color.FromArgb(147, 131, 120) };
            _gridUncollected = CreatePreviewGrid();
            tabUncollected.Controls.Add(_gridUncollected);
            tab.TabPages.Add(tabUncollected);

            var tabStaff = new TabPage("勤怠・バック集計") { BackColor = Color.FromArgb(147, 131, 120) };
            _gridStaff = CreatePreviewGrid();
            tabStaff.Controls.Add(_gridStaff);
            tab.TabPages.Add(tabStaff);

            Controls.Add(tab);

            // ---------- Footer ----------
            _lblFooter = new Label
            {
                Location = new Point(28, 1218),
                Size = new Size(1862, 44),
                BackColor = Color.FromArgb(65, 72, 76),
                ForeColor = Color.WhiteSmoke,
                Font = new Font("メイリオ", 11.5f, FontStyle.Bold),
                TextAlign = ContentAlignment.MiddleLeft,
                Padding = new Padding(14, 0, 0, 0),
                Text = "※消費税は標準税率10%一律（内税・1円未満切捨て）で算出します。出力ファイルは税理士・会計ソフト提出用に日本語で生成されます。"
            };
            Controls.Add(_lblFooter);
        }

        /// <summary>
        /// Builds a card from a coloured caption strip and a large value label, places it on the
        /// form, and hands back the value label so LoadSelectedMonth can set its text.
        /// </summary>
        private Label AddKpiCard(string caption, Point loc, Size size, Color headerColor)
        {
            var card = new PanelEx
            {
                Location = loc,
                Size = size,
                BackColor = Color.FromArgb(245, 245, 248)
            };

            var header = new Label
            {
                Dock = DockStyle.Top,
                Height = 36,
                BackColor = headerColor,
                ForeColor = Color.WhiteSmoke,
                Font = new Font("メイリオ", 11.5f, FontStyle.Bold),
                Text = caption,
                TextAlign = ContentAlignment.MiddleCenter
            };

            var valueLbl = new Label
            {
                Dock = DockStyle.Fill,
                Font = new Font("メイリオ", 14.5f, FontStyle.Bold),
                ForeColor = Color.Black,
                Text = "0",
                TextAlign = ContentAlignment.MiddleCenter
            };

            // The Fill label is added before the Top header. WinForms docks later-added controls
            // first, so the header claims its 36 px strip and the value fills the space below it.
            // In the other order the value would cover the header.
            card.Controls.Add(valueLbl);
            card.Controls.Add(header);
            // The card goes straight onto the form at loc, not into a container, so callers must
            // supply absolute positions.
            Controls.Add(card);

            return valueLbl;
        }

        /// <summary>
        /// Builds a display-only grid that fills its tab page: no adding, deleting or row resizing,
        /// and whole-row selection.
        /// </summary>
        private static DataGridView CreatePreviewGrid()
        {
            var grid = new DataGridView
            {
                Dock = DockStyle.Fill,
                Font = new Font("メイリオ", 13f, FontStyle.Bold),
                AllowUserToAddRows = false,
                AllowUserToDeleteRows = false,
                AllowUserToResizeRows = false,
                AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.Fill,
                ReadOnly = true,
                RowHeadersVisible = false,
                MultiSelect = false,
                SelectionMode = DataGridViewSelectionMode.FullRowSelect,
                BackgroundColor = Color.FromArgb(147, 131, 120),
                BorderStyle = BorderStyle.None,
                EnableHeadersVisualStyles = false,
                ColumnHeadersHeight = 52,
                ColumnHeadersHeightSizeMode = DataGridViewColumnHeadersHeightSizeMode.DisableResizing,
                RowTemplate = { Height = 44 }
            };
            grid.ColumnHeadersDefaultCellStyle = new DataGridViewCellStyle
            {
                Alignment = DataGridViewContentAlignment.MiddleCenter,
                BackColor = Color.FromArgb(65, 72, 78),
                ForeColor = Color.WhiteSmoke,
                SelectionBackColor = Color.FromArgb(65, 72, 78),
                SelectionForeColor = Color.WhiteSmoke,
                Font = new Font("メイリオ", 13f, FontStyle.Bold),
                WrapMode = DataGridViewTriState.False
            };
            grid.DefaultCellStyle = new DataGridViewCellStyle
            {
                Alignment = DataGridViewContentAlignment.MiddleRight,
                BackColor = Color.White,
                ForeColor = Color.Black,
                Font = new Font("メイリオ", 13f, FontStyle.Bold),
                SelectionBackColor = Color.FromArgb(215, 232, 248),
                SelectionForeColor = Color.Black
            };
            // Reduces flicker when a grid is cleared and refilled on every month change.
            Functions.EnableDoubleBuffering(grid);
            return grid;
        }

        private static ButtonEx MakeBtn(string text, Point loc, Size size, Color bg, float fontSize)
        {
            return new ButtonEx
            {
                Text = text,
                Location = loc,
                Size = size,
                BackColor = bg,
                ForeColor = Color.WhiteSmoke,
                FlatStyle = FlatStyle.Flat,
                Font = new Font("メイリオ", fontSize, FontStyle.Bold),
                Cursor = Cursors.Hand,
                UseVisualStyleBackColor = false,
                FlatAppearance = { BorderSize = 0 }
            };
        }

        private void PopulateMonths()
        {
            _suppressMonthEvent = true;
            try
            {
                // Each entry must be at least six characters in "yyyyMM" form, or the Substring
                // calls below throw.
                _availableYms = TaxReportExporter.GetAvailableYearMonths();
                _cbMonth.Items.Clear();
                foreach (string ym in _availableYms)
                {
                    _cbMonth.Items.Add(ym.Substring(0, 4) + "/" + ym.Substring(4, 2));
                }

                if (_cbMonth.Items.Count > 0)
                {
                    // Selects the first entry returned; the flag is set, so no load happens here.
                    _cbMonth.SelectedIndex = 0;
                }
            }
            finally
            {
                // Clears the flag even if the exporter throws, so later user selections still
                // trigger loads.
                _suppressMonthEvent = false;
            }
        }

        /// <summary>
        /// Moves the selection by whole calendar months, adding the target month to the list when
        /// it is missing, and relies on the change event to do the load.
        /// </summary>
        private void StepMonth(int deltaMonths)
        {
            if (_cbMonth.SelectedIndex < 0 || _availableYms.Count == 0)
            {
                return;
            }

            string current = _availableYms[_cbMonth.SelectedIndex];
            // Builds the first day of the current month. AddMonths carries the year, so December +
            // 1 becomes January of the next year and January − 1 becomes December of the previous
            // year.
            DateTime cur = new DateTime(int.Parse(current.Substring(0, 4)), int.Parse(current.Substring(4, 2)), 1);
            DateTime target = cur.AddMonths(deltaMonths);
            string targetYm = target.ToString("yyyyMM");

            int idx = _availableYms.IndexOf(targetYm);
            if (idx < 0)
            {
                // Clearing the items resets the selection and could fire a load for a stale index,
                // so events are held off during the rebuild.
                _suppressMonthEvent = true;
                _availableYms.Insert(0, targetYm);
                // The keys are fixed-width digits, so a descending ordinal sort puts them in
                // newest-first order; the insert position above does not matter because of this
                // sort.
                _availableYms = _availableYms.OrderByDescending(x => x, StringComparer.Ordinal).ToList();
                _cbMonth.Items.Clear();
                foreach (string ym in _availableYms)
                {
                    _cbMonth.Items.Add(ym.Substring(0, 4) + "/" + ym.Substring(4, 2));
                }
                // Looks the index up again because the sort moved the new key.
                idx = _availableYms.IndexOf(targetYm);
                // Cleared before the assignment below, so that assignment's change event does the
                // load.
                _suppressMonthEvent = false;
            }

            // This method never loads directly; setting SelectedIndex raises SelectedIndexChanged,
            // which calls LoadSelectedMonth.
            _cbMonth.SelectedIndex = idx;
        }

        private void LoadSelectedMonth()
        {
            // The second test guards against the combo and _availableYms falling out of step.
            if (_cbMonth.SelectedIndex < 0 || _cbMonth.SelectedIndex >= _availableYms.Count)
            {
                return;
            }

            string ym = _availableYms[_cbMonth.SelectedIndex];
            // Replaces the whole snapshot; the grids, the KPIs and both data exports all read only
            // this object.
            _currentData = TaxReportExporter.LoadMonthlyData(CommonProperties.MasterDatabase, ym);

            // "#,##0" groups thousands with no decimals, so 1234567 shows as ¥1,234,567. The \n
            // splits the card into two lines, with the group and guest counts in parentheses.
            _lblKpiTotal.Text = string.Format("¥{0:#,##0}\n({1} / {2})",
                _currentData.TotalSalesTaxIncl, _currentData.TotalGroups, _currentData.TotalGuests);
            _lblKpiTax.Text = string.Format("¥{0:#,##0}\nTax ¥{1:#,##0}",
                _currentData.TotalSalesTaxExcl, _currentData.TotalTax10);
            _lblKpiCash.Text = string.Format("¥{0:#,##0}", _currentData.TotalCashSales);
            _lblKpiCard.Text = string.Format("¥{0:#,##0}", _currentData.TotalCardSales);
            // The top line is the uncollected amount raised this month; the figure in parentheses
            // is the open balance, matching the card's two-part caption.
            _lblKpiUncollected.Text = string.Format("¥{0:#,##0}\n(¥{1:#,##0})",
                _currentData.TotalUncollectedSales, _currentData.TotalOpenUncollectedBalance);
            _lblKpiBack.Text = string.Format("¥{0:#,##0}", _currentData.TotalStaffBack);

            // Each binding reads only _currentData and its own grid, so the order of these four
            // calls does not matter.
            BindDailyGrid();
            BindInvoiceGrid();
            BindUncollectedGrid();
            BindStaffGrid();

            // Reapplied because the grids now have freshly created columns. The header fitting
            // runs afterwards so it measures the text that is actually shown.
            AppLocalizer.Apply(this);
            UiAutoScaler.EnsureAllGridHeadersFit(this);
        }

        private void BindDailyGrid()
        {
            // Columns are dropped and re-added on every load, so header text always starts again
            // from the source strings before localization.
            _gridDaily.Columns.Clear();
            _gridDaily.Rows.Clear();
            AddCol(_gridDaily, "営業日", 150, DataGridViewContentAlignment.MiddleCenter);
            AddCol(_gridDaily, "組数", 86, DataGridViewContentAlignment.MiddleRight);
            AddCol(_gridDaily, "客数", 86, DataGridViewContentAlignment.MiddleRight);
            AddCol(_gridDaily, "現金売上", 165, DataGridViewContentAlignment.MiddleRight);
            AddCol(_gridDaily, "クレジット等", 170, DataGridViewContentAlignment.MiddleRight);
            AddCol(_gridDaily, "未収(売掛)", 160, DataGridViewContentAlignment.MiddleRight);
            AddCol(_gridDaily, "値引額", 130, DataGridViewContentAlignment.MiddleRight);
            AddCol(_gridDaily, "売上合計(税込)", 195, DataGridViewContentAlignment.MiddleRight);
            AddCol(_gridDaily, "税抜売上", 165, DataGridViewContentAlignment.MiddleRight);
            AddCol(_gridDaily, "消費税(10%)", 165, DataGridViewContentAlignment.MiddleRight, true);

            foreach (DailyTaxSummaryRow d in _currentData.DailyRows)
            {
                // Skips only days with both zero groups and zero sales; a day with sales but no
                // groups, or groups but no sales, still gets a row.
                if (d.GroupCount == 0 && d.TotalSalesTaxIncl == 0)
                {
                    continue;
                }

                _gridDaily.Rows.Add(
                    d.DateValue.ToString("yyyy/MM/dd"),
                    d.GroupCount.ToString("N0"),
                    d.GuestCount.ToString("N0"),
                    d.CashSales.ToString("N0"),
                    d.CardSales.ToString("N0"),
                    d.UncollectedSales.ToString("N0"),
                    d.DiscountTotal.ToString("N0"),
                    d.TotalSalesTaxIncl.ToString("N0"),
                    d.SalesTaxExcl.ToString("N0"),
                    d.TaxAmount10.ToString("N0"));
            }

            // The total row uses the month totals from the data object rather than summing the
            // rows shown. It is appended even when no day rows exist, and the index returned by
            // Rows.Add is used to tint it.
            int totalRow = _gridDaily.Rows.Add(
                "月間合計",
                _currentData.TotalGroups.ToString("N0"),
                _currentData.TotalGuests.ToString("N0"),
                _currentData.TotalCashSales.ToString("N0"),
                _currentData.TotalCardSales.ToString("N0"),
                _currentData.TotalUncollectedSales.ToString("N0"),
                _currentData.TotalDiscount.ToString("N0"),
                _currentData.TotalSalesTaxIncl.ToString("N0"),
                _currentData.TotalSalesTaxExcl.ToString("N0"),
                _currentData.TotalTax10.ToString("N0"));

            _gridDaily.Rows[totalRow].DefaultCellStyle.BackColor = Color.FromArgb(224, 236, 248);
        }

        private void BindInvoiceGrid()
        {
            _gridInvoices.Columns.Clear();
            _gridInvoices.Rows.Clear();
            AddCol(_gridInvoices, "伝票番号", 170, DataGridViewContentAlignment.MiddleCenter);
            AddCol(_gridInvoices, "営業日", 130, DataGridViewContentAlignment.MiddleCenter);
            AddCol(_gridInvoices, "お客様名", 210, DataGridViewContentAlignment.MiddleLeft);
            AddCol(_gridInvoices, "人数", 76, DataGridViewContentAlignment.MiddleRight);
            AddCol(_gridInvoices, "座席", 120, DataGridViewContentAlignment.MiddleCenter);
            AddCol(_gridInvoices, "決済区分", 150, DataGridViewContentAlignment.MiddleCenter);
            AddCol(_gridInvoices, "値引額", 120, DataGridViewContentAlignment.MiddleRight);
            AddCol(_gridInvoices, "税込売上", 160, DataGridViewContentAlignment.MiddleRight);
            AddCol(_gridInvoices, "税抜金額", 160, DataGridViewContentAlignment.MiddleRight);
            AddCol(_gridInvoices, "消費税(10%)", 150, DataGridViewContentAlignment.MiddleRight);
            AddCol(_gridInvoices, "会計担当", 140, DataGridViewContentAlignment.MiddleCenter, true);

            // One row per slip, unfiltered and in the order the data object supplies them.
            foreach (InvoiceJournalRow r in _currentData.InvoiceRows)
            {
                _gridInvoices.Rows.Add(
                    r.InvoiceId,
                    r.BusinessDate,
                    r.CustomerName,
                    r.PeopleCount.ToString(),
                    r.SeatText,
                    r.PaymentTypeLabel,
                    r.Discount.ToString("N0"),
                    r.TotalAmount.ToString("N0"),
                    r.AmountTaxExcl.ToString("N0"),
                    r.TaxAmount10.ToString("N0"),
                    r.StaffName);
            }
        }

        private void BindUncollectedGrid()
        {
            _gridUncollected.Columns.Clear();
            _gridUncollected.Rows.Clear();
            AddCol(_gridUncollected, "発生月", 110, DataGridViewContentAlignment.MiddleCenter);
            AddCol(_gridUncollected, "営業日", 140, DataGridViewContentAlignment.MiddleCenter);
            AddCol(_gridUncollected, "伝票番号", 180, DataGridViewContentAlignment.MiddleCenter);
            AddCol(_gridUncollected, "お客様名", 250, DataGridViewContentAlignment.MiddleLeft);
            AddCol(_gridUncollected, "電話番号", 190, DataGridViewContentAlignment.MiddleCenter);
            AddCol(_gridUncollected, "未収金額(税込)", 190, DataGridViewContentAlignment.MiddleRight);
            AddCol(_gridUncollected, "税抜金額", 180, DataGridViewContentAlignment.MiddleRight);
            AddCol(_gridUncollected, "消費税(10%)", 160, DataGridViewContentAlignment.MiddleRight);
            AddCol(_gridUncollected, "会計担当", 160, DataGridViewContentAlignment.MiddleCenter, true);

            // Lists the open uncollected bills. The first column shows each bill's source month,
            // which can be told apart from the report month.
            foreach (InvoiceJournalRow r in _currentData.OpenUncollectedRows)
            {
                _gridUncollected.Rows.Add(
                    r.SourceMonthYm,
                    r.BusinessDate,
                    r.InvoiceId,
                    r.CustomerName,
                    r.CustomerTel,
                    r.TotalAmount.ToString("N0"),
                    r.AmountTaxExcl.ToString("N0"),
                    r.TaxAmount10.ToString("N0"),
                    r.StaffName);
            }
        }

        /// <summary>
        /// One row per staff member, in the order the data object supplies them; the money columns
        /// are grouped, the counts are not.
        /// </summary>
        private void BindStaffGrid()
        {
            _gridStaff.Columns.Clear();
            _gridStaff.Rows.Clear();
            AddCol(_gridStaff, "ID", 72, DataGridViewContentAlignment.MiddleCenter);
            AddCol(_gridStaff, "源氏名", 165, DataGridViewContentAlignment.MiddleLeft);
            AddCol(_gridStaff, "本名", 165, DataGridViewContentAlignment.MiddleLeft);
            AddCol(_gridStaff, "出勤日", 96, DataGridViewContentAlignment.MiddleRight);
            AddCol(_gridStaff, "実働(h)", 110, DataGridViewContentAlignment.MiddleRight);
            AddCol(_gridStaff, "同伴", 82, DataGridViewContentAlignment.MiddleRight);
            AddCol(_gridStaff, "本指名", 94, DataGridViewContentAlignment.MiddleRight);
            AddCol(_gridStaff, "場内", 82, DataGridViewContentAlignment.MiddleRight);
            AddCol(_gridStaff, "指名バック", 145, DataGridViewContentAlignment.MiddleRight);
            AddCol(_gridStaff, "ドリンクバック", 160, DataGridViewContentAlignment.MiddleRight);
            AddCol(_gridStaff, "ボトルバック", 150, DataGridViewContentAlignment.MiddleRight);
            AddCol(_gridStaff, "バック合計", 155, DataGridViewContentAlignment.MiddleRight, true);

            foreach (StaffPayrollSummaryRow r in _currentData.StaffRows)
            {
                _gridStaff.Rows.Add(
                    r.StaffId.ToString(),
                    r.StaffName,
                    r.RealName,
                    r.WorkDays.ToString(),
                    r.WorkHours.ToString("0.00"),
                    r.DohanCount.ToString(),
                    r.MainNomCount.ToString(),
                    r.InHouseNomCount.ToString(),
                    r.NominationBack.ToString("N0"),
                    r.DrinkBack.ToString("N0"),
                    r.BottleBack.ToString("N0"),
                    r.TotalBack.ToString("N0"));
            }
        }

        /// <summary>
        /// Every column fills in proportion to its nominal width. Example: width 150 gives
        /// FillWeight 150 and MinimumWidth round(67.5) = 68. Width 250 gives round(112.5) = 112,
        /// because Math.Round rounds halves to even. Width 72 gives round(32.4) = 32, which is
        /// raised to the 44 floor.
        /// </summary>
        private static void AddCol(DataGridView g, string header, int width, DataGridViewContentAlignment align, bool fill = false)
        {
            var col = new DataGridViewTextBoxColumn
            {
                HeaderText = header,
                Width = width,
                FillWeight = Math.Max(40, width),
                MinimumWidth = Math.Max(44, (int)Math.Round(width * 0.45)),
                AutoSizeMode = DataGridViewAutoSizeColumnMode.Fill,
                ReadOnly = true,
                SortMode = DataGridViewColumnSortMode.NotSortable,
                DefaultCellStyle = new DataGridViewCellStyle { Alignment = align }
            };
            g.Columns.Add(col);
        }

        private void ExportExcel()
        {
            // No month has loaded yet, for example because no months were listed; nothing is
            // exported.
            if (_currentData == null)
            {
                return;
            }

            try
            {
                // Saves to a subfolder on the desktop, created when missing; the CSV export uses
                // the same folder.
                string folder = Path.Combine(
                    Environment.GetFolderPath(Environment.SpecialFolder.DesktopDirectory), "税理士提出資料");
                if (!Directory.Exists(folder))
                {
                    Directory.CreateDirectory(folder);
                }

                // The month is part of the file name, so each month gets its own workbook.
                string path = Path.Combine(folder, "税理士提出用_月次帳票_" + _currentData.YearMonth + ".xlsx");
                TaxReportExporter.ExportTaxExcel(_currentData, path);
                FormMessageBox.Show("税理士提出用Excelを出力しました。\n" + path, MessageBoxIcon.Information);
            }
            catch (Exception ex)
            {
                AppLogger.Error("税理士提出用Excel出力に失敗しました", ex);
                FormMessageBox.Show("Excel出力に失敗しました。\n" + ex.Message, MessageBoxIcon.Error);
            }
        }

        /// <summary>会計ソフト向け仕訳CSV（弥生/freee/MF）。</summary>
        private void ExportJournalCsv()
        {
            if (_currentData == null)
            {
                return;
            }
            try
            {
                // Starts from the default format and label; the label also goes into the file
                // name.
                var fmt = AccountingCsvFormat.Yayoi;
                string fmtLabel = "弥生会計";
                if (_rbFreee.Checked) { fmt = AccountingCsvFormat.Freee; fmtLabel = "freee会計"; }
                else if (_rbMf.Checked) { fmt = AccountingCsvFormat.MoneyForward; fmtLabel = "マネーフォワード"; }

                string folder = Path.Combine(
                    Environment.GetFolderPath(Environment.SpecialFolder.DesktopDirectory), "税理士提出資料");
                if (!Directory.Exists(folder)) Directory.CreateDirectory(folder);
                // The format label in the name keeps different formats for the same month in
                // separate files.
                string path = Path.Combine(folder, "会計仕訳_" + fmtLabel + "_" + _currentData.YearMonth + ".csv");

                // Returns the number of journal rows written. A zero result shows an information
                // message instead of the success message.
                int n = TaxReportExporter.ExportJournalCsv(_currentData, fmt, path);
                if (n == 0)
                {
                    FormMessageBox.Show("出力するデータがありません。", MessageBoxIcon.Information);
                    return;
                }
                FormMessageBox.Show("CSVを出力しました。\n" + path, MessageBoxIcon.Information);
            }
            catch (Exception ex)
            {
                AppLogger.Error("会計仕訳CSV出力に失敗しました", ex);
                FormMessageBox.Show("CSV出力に失敗しました。\n" + ex.Message, MessageBoxIcon.Error);
            }
        }

        /// <summary>
        /// Takes nothing from this form: it reads neither _currentData nor the selected month, so
        /// the result does not depend on the combo box.
        /// </summary>
        private void ExportLegacyAnalysis()
        {
            try
            {
                Print.CreateAnalysisForm();
                FormMessageBox.Show("出力しました。", MessageBoxIcon.Information);
            }
            catch (Exception ex)
            {
                AppLogger.Error("従来の分析帳票出力に失敗しました", ex);
                // Failures are logged and reported the same way as the other exports.
                FormMessageBox.Show("Excel出力に失敗しました。\n" + ex.Message, MessageBoxIcon.Error);
            }
        }
    }
}
