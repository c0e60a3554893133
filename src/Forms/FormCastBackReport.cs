/*
 * Drives a two-tab form. One tab shows per-staff commission totals and their line items for a
 * month or a single business day. The other shows monthly payroll rows, with actions for
 * adjustments, settings, Excel export and printing. The month combo is the shared input:
 * GetSelectedYm turns its text back into a yyyyMM key, which names the monthly database file and
 * the payroll month, and changing it reloads the day list, the commission report and the payroll.
 * Calculation, storage, export and printing are handed to CastBackCalculator, PayrollManager and
 * Print, while this form keeps the latest results in three lists bound to grids. Data loads only
 * from the Shown handler, after schema checks and grid setup, and _suppressEvents stops combo
 * changes made by code from firing reloads partway through.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using ObtaFen.Net.Classes;

namespace ObtaFen.Net.Forms
{
    /// <summary>
    /// Both tabs live on one borderless form. The payroll section and its extra top-bar controls
    /// are built in code on top of the designer layout instead of in a separate form.
    /// </summary>
    public class FormCastBackReport : Form
    {
        /// <summary>
        /// Set while code fills or selects combo items, so their SelectedIndexChanged handlers
        /// return at once. Each setter clears it in a finally block, and the caller then does a
        /// single reload itself.
        /// </summary>
        private bool _suppressEvents;
        /// <summary>
        /// True while the payroll tab is shown. It decides the title text, what ApplyTabVisualState
        /// shows and which reload ButtonReload runs.
        /// </summary>
        private bool _isPayrollTab;
        private System.Windows.Forms.Button _btnTabBack;
        private System.Windows.Forms.Button _btnTabPayroll;
        private System.Windows.Forms.Label _labelRoundUnit;
        private System.Windows.Forms.ComboBox _comboRoundUnit;
        private System.Windows.Forms.Panel _panelPayrollSection;
        private System.Windows.Forms.DataGridView _dgvPayroll;
        private System.Windows.Forms.Label _labelPayrollTotal;

        private System.ComponentModel.IContainer components;
        private ObtaFen.Net.Classes.Controls.TitleBar TitleBar1;
        private System.Windows.Forms.Panel PanelTop;
        private System.Windows.Forms.Label LabelMonth;
        private System.Windows.Forms.ComboBox ComboBoxMonth;
        private System.Windows.Forms.Label LabelDay;
        private System.Windows.Forms.ComboBox ComboBoxDay;
        private ObtaFen.Net.Controls.ButtonEx ButtonReload;
        private ObtaFen.Net.Controls.ButtonEx ButtonExportCsv;
        private ObtaFen.Net.Controls.ButtonEx ButtonPrintSlip;
        private ObtaFen.Net.Controls.ButtonEx ButtonClose;
        private System.Windows.Forms.Panel PanelSummarySection;
        private System.Windows.Forms.Label LabelSummaryHeader;
        private System.Windows.Forms.DataGridView DataGridViewSummary;
        private System.Windows.Forms.Label LabelGrandTotal;
        private System.Windows.Forms.Panel PanelDetailSection;
        private System.Windows.Forms.Label LabelDetailHeader;
        private System.Windows.Forms.DataGridView DataGridViewDetails;

        /// <summary>
        /// Latest commission result for the selected month or day. The CSV export and the
        /// grand-total label read this list, and ShowDetailsForStaff filters _details by the
        /// selected row's StaffId.
        /// </summary>
        private List<CastBackSummary> _summaries = new List<CastBackSummary>();
        private List<CastBackDetailRow> _details = new List<CastBackDetailRow>();
        /// <summary>
        /// Latest payroll result bound to _dgvPayroll. Exports, printing and the total label use
        /// it, so they reflect the month and rounding unit of the most recent ReloadPayroll.
        /// </summary>
        private List<PayrollStaffRow> _payrollRows = new List<PayrollStaffRow>();

        /// <summary>
        /// Order matters here. _isPayrollTab must be set before InitializePayrollTabUi, because its
        /// final ApplyTabVisualState call reads it to pick the visible tab. InitializeComponent
        /// must run first, because the payroll UI moves and adds to controls it creates. No data is
        /// read in the constructor; loading waits for the Shown event.
        /// </summary>
        public FormCastBackReport(bool startOnPayrollTab = false)
        {
            _isPayrollTab = startOnPayrollTab;
            InitializeComponent();
            // Replaces the designer title so the title bar matches the starting tab; SwitchTab
            // rewrites it on every tab change.
            TitleBar1.Title = startOnPayrollTab ? "給与計算・明細" : "キャストバック集計";
            InitializePayrollTabUi();
            Functions.RoundedCornersForm(this);
        }

        protected override CreateParams CreateParams
        {
            get
            {
                return base.CreateParams;
            }
        }

        /// <summary>
        /// Adds the tab buttons, the rounding selector and the whole payroll section to the
        /// designer layout. It also shifts the designer's top-bar controls to the right to make
        /// room for the tab buttons on the left.
        /// </summary>
        private void InitializePayrollTabUi()
        {
            _btnTabBack = new System.Windows.Forms.Button()
            {
                Text = "バック集計",
                Font = new Font("メイリオ", 13.5f, FontStyle.Bold),
                FlatStyle = FlatStyle.Flat,
                Location = new Point(14, 14),
                Size = new Size(166, 48),
                Cursor = Cursors.Hand
            };
            _btnTabBack.FlatAppearance.BorderSize = 0;
            // Both tab buttons go through SwitchTab, which also recomputes the data of the tab
            // being shown.
            _btnTabBack.Click += delegate
            {
                SwitchTab(false);
            };

            _btnTabPayroll = new System.Windows.Forms.Button()
            {
                Text = "給与計算・明細",
                Font = new Font("メイリオ", 13.5f, FontStyle.Bold),
                FlatStyle = FlatStyle.Flat,
                Location = new Point(186, 14),
                Size = new Size(196, 48),
                Cursor = Cursors.Hand
            };
            _btnTabPayroll.FlatAppearance.BorderSize = 0;
            _btnTabPayroll.Click += delegate
            {
                SwitchTab(true);
            };

            // The month controls move from x=18/116 to 402/494 and the day controls to 698/790,
            // which leaves x 14 to 382 free for the two tab buttons.
            LabelMonth.Location = new Point(402, 22);
            ComboBoxMonth.Location = new Point(494, 16);
            ComboBoxMonth.Size = new Size(188, 40);
            LabelDay.Location = new Point(698, 22);
            ComboBoxDay.Location = new Point(790, 16);
            ComboBoxDay.Size = new Size(206, 40);

            // Placed at the same spot as LabelDay, and _comboRoundUnit overlaps ComboBoxDay.
            // ApplyTabVisualState shows only one of each pair, so on the payroll tab the rounding
            // selector takes the day selector's place.
            _labelRoundUnit = new System.Windows.Forms.Label()
            {
                AutoSize = true,
                Font = new Font("メイリオ", 14f, FontStyle.Bold),
                Location = new Point(698, 22),
                Text = "丸め：",
                Visible = false
            };

            _comboRoundUnit = new System.Windows.Forms.ComboBox()
            {
                DropDownStyle = ComboBoxStyle.DropDownList,
                Font = new Font("メイリオ", 13.5f, FontStyle.Bold),
                Location = new Point(768, 16),
                Size = new Size(228, 40),
                Visible = false
            };
            // The item order must match GetSelectedRoundUnit and the Shown handler: index 0 is 1
            // minute, index 1 is 15 minutes and index 2 is 30 minutes.
            _comboRoundUnit.Items.AddRange(new object[] { "1分単位（厳密）", "15分単位（切捨て）", "30分単位（切捨て）" });
            // A user change is saved at once as the stored rounding unit, and payroll is
            // recomputed with it. The Shown handler sets the saved index under _suppressEvents, so
            // restoring the value neither saves it back nor reloads before the month list exists.
            _comboRoundUnit.SelectedIndexChanged += delegate
            {
                if (_suppressEvents) return;
                PayrollManager.SaveRoundUnitMinutes(GetSelectedRoundUnit(), "");
                ReloadPayroll();
            };

            // The right-hand buttons are repositioned for the new layout. The close button keeps
            // its designer spot and ends at x=1858, inside the 1878-wide top panel.
            ButtonReload.Location = new Point(1012, 14);
            ButtonReload.Size = new Size(124, 48);
            ButtonExportCsv.Location = new Point(1162, 14);
            ButtonExportCsv.Size = new Size(176, 48);
            ButtonPrintSlip.Location = new Point(1352, 14);
            ButtonPrintSlip.Size = new Size(306, 48);
            ButtonClose.Location = new Point(1674, 14);
            ButtonClose.Size = new Size(184, 48);

            PanelTop.Controls.Add(_btnTabBack);
            PanelTop.Controls.Add(_btnTabPayroll);
            PanelTop.Controls.Add(_labelRoundUnit);
            PanelTop.Controls.Add(_comboRoundUnit);

            // Uses the same left and top as the summary section, and 144+1114=1258 equals the
            // detail section's bottom (778+480). When shown, it covers exactly the area of both
            // commission panels.
            _panelPayrollSection = new System.Windows.Forms.Panel()
            {
                BackColor = Color.White,
                BorderStyle = BorderStyle.FixedSingle,
                Location = new Point(20, 144),
                Size = new Size(1878, 1114),
                Visible = false
            };

            var labelPayrollHeader = new System.Windows.Forms.Label()
            {
                BackColor = Color.FromArgb(44, 62, 80),
                Dock = DockStyle.Top,
                ForeColor = Color.White,
                Font = new Font("メイリオ", 14f, FontStyle.Bold),
                Height = 46,
                TextAlign = ContentAlignment.MiddleLeft,
                Padding = new Padding(14, 0, 0, 0),
                Text = "■ 月次給与計算・明細一覧（行をダブルクリックまたは「手当・前借調整」で月別調整が可能）"
            };

            var panelPayActions = new System.Windows.Forms.Panel()
            {
                BackColor = Color.FromArgb(244, 247, 250),
                Dock = DockStyle.Top,
                Height = 66,
                Padding = new Padding(12, 8, 12, 8)
            };

            // Opens the same adjustment dialog as double-clicking a payroll row.
            var btnAdj = CreateActionButton("手当・前借調整", Color.FromArgb(79, 70, 229), new Point(14, 9), new Size(192, 48));
            btnAdj.Click += delegate
            {
                EditSelectedPayrollAdjustment();
            };

            // Edits the stored attendance-bonus settings; saving them triggers a payroll
            // recompute.
            var btnAttendBonus = CreateActionButton("皆勤手当・遅刻判定", Color.FromArgb(180, 83, 9), new Point(216, 9), new Size(224, 48));
            btnAttendBonus.Click += delegate
            {
                ShowAttendanceBonusConfigDialog();
            };

            var btnExportLedger = CreateActionButton("月次給与一覧Excel", Color.FromArgb(21, 128, 61), new Point(450, 9), new Size(226, 48));
            btnExportLedger.Click += delegate
            {
                ExportPayrollLedgerExcel();
            };

            var btnExportPersonal = CreateActionButton("個人別明細Excel", Color.FromArgb(15, 118, 110), new Point(686, 9), new Size(216, 48));
            btnExportPersonal.Click += delegate
            {
                ExportPersonalPayslipsExcel();
            };

            var btnPrintPayslip = CreateActionButton("選択者 給与明細印刷", Color.FromArgb(194, 65, 12), new Point(912, 9), new Size(246, 48));
            btnPrintPayslip.Click += delegate
            {
                PrintSelectedPayslip();
            };

            var labelPayTip = new System.Windows.Forms.Label()
            {
                AutoSize = true,
                Font = new Font("メイリオ", 10.5f, FontStyle.Regular),
                ForeColor = Color.FromArgb(71, 85, 105),
                Location = new Point(1174, 21),
                Text = "※ 遅刻・欠勤はシフト表と自動比較（罰金天引きなし／皆勤手当プラス評価）"
            };

            panelPayActions.Controls.Add(btnAdj);
            panelPayActions.Controls.Add(btnAttendBonus);
            panelPayActions.Controls.Add(btnExportLedger);
            panelPayActions.Controls.Add(btnExportPersonal);
            panelPayActions.Controls.Add(btnPrintPayslip);
            panelPayActions.Controls.Add(labelPayTip);

            _labelPayrollTotal = new System.Windows.Forms.Label()
            {
                BackColor = Color.FromArgb(236, 242, 239),
                Dock = DockStyle.Bottom,
                ForeColor = Color.FromArgb(20, 45, 35),
                Font = new Font("メイリオ", 14f, FontStyle.Bold),
                Height = 52,
                TextAlign = ContentAlignment.MiddleLeft,
                Padding = new Padding(14, 0, 0, 0),
                Text = "全体合計：-"
            };

            // A read-only grid with single full-row selection, so CurrentRow identifies at most
            // one PayrollStaffRow for the adjustment and print actions. Its columns are created by
            // SetupGrids in the Shown handler.
            _dgvPayroll = new System.Windows.Forms.DataGridView()
            {
                AllowUserToAddRows = false,
                AllowUserToDeleteRows = false,
                AllowUserToResizeRows = false,
                AutoGenerateColumns = false,
                BackgroundColor = Color.White,
                BorderStyle = BorderStyle.None,
                ColumnHeadersHeight = 52,
                ColumnHeadersHeightSizeMode = DataGridViewColumnHeadersHeightSizeMode.DisableResizing,
                Dock = DockStyle.Fill,
                MultiSelect = false,
                ReadOnly = true,
                RowHeadersVisible = false,
                SelectionMode = DataGridViewSelectionMode.FullRowSelect
            };
            _dgvPayroll.RowTemplate.Height = 46;
            // Double-clicking a column header gives RowIndex -1, which is ignored, so only data
            // rows open the dialog.
            _dgvPayroll.CellDoubleClick += delegate (object s, DataGridViewCellEventArgs e)
            {
                if (e.RowIndex >= 0)
                {
                    EditSelectedPayrollAdjustment();
                }
            };
            Net.Classes.Functions.EnableDoubleBuffering(_dgvPayroll);

            // WinForms docks children from the last added to the first. The bottom total label and
            // the header therefore dock first, the action strip sits below the header, and the
            // grid, added first, fills what remains.
            _panelPayrollSection.Controls.Add(_dgvPayroll);
            _panelPayrollSection.Controls.Add(panelPayActions);
            _panelPayrollSection.Controls.Add(labelPayrollHeader);
            _panelPayrollSection.Controls.Add(_labelPayrollTotal);
            Controls.Add(_panelPayrollSection);
            // Raises the payroll panel above the summary and detail panels it overlaps, so
            // visibility alone decides which tab's content is seen.
            _panelPayrollSection.BringToFront();

            // Applies the starting tab's colours and visibility before the form is first shown.
            ApplyTabVisualState();
        }

        /// <summary>
        /// The nested FlatAppearance initializer sets BorderSize on the button's existing
        /// FlatAppearance object, because that property can only be read, not replaced.
        /// </summary>
        private static System.Windows.Forms.Button CreateActionButton(string text, Color bg, Point loc, Size size)
        {
            return new System.Windows.Forms.Button()
            {
                Text = text,
                BackColor = bg,
                ForeColor = Color.White,
                FlatStyle = FlatStyle.Flat,
                Font = new Font("メイリオ", 13f, FontStyle.Bold),
                Location = loc,
                Size = size,
                Cursor = Cursors.Hand,
                FlatAppearance = { BorderSize = 0 }
            };
        }

        /// <summary>
        /// Public, so callers can switch tabs. It always recomputes the data of the tab being shown
        /// for the current month, and leaves the hidden tab's data as it was.
        /// </summary>
        public void SwitchTab(bool toPayroll)
        {
            _isPayrollTab = toPayroll;
            TitleBar1.Title = _isPayrollTab ? "給与計算・明細" : "キャストバック集計";
            ApplyTabVisualState();

            if (_isPayrollTab)
            {
                ReloadPayroll();
            }
            else
            {
                ReloadReport();
            }
        }

        /// <summary>
        /// Changes only colours and visibility and never loads data, so it can run during
        /// construction before any grid has columns.
        /// </summary>
        private void ApplyTabVisualState()
        {
            Color activeBg = Color.FromArgb(30, 58, 138);
            Color inactiveBg = Color.FromArgb(203, 213, 225);
            Color activeFg = Color.White;
            Color inactiveFg = Color.FromArgb(51, 65, 85);

            // The active tab button gets a dark blue background with white text; the other gets
            // light grey with dark text.
            _btnTabBack.BackColor = _isPayrollTab ? inactiveBg : activeBg;
            _btnTabBack.ForeColor = _isPayrollTab ? inactiveFg : activeFg;
            _btnTabPayroll.BackColor = _isPayrollTab ? activeBg : inactiveBg;
            _btnTabPayroll.ForeColor = _isPayrollTab ? activeFg : inactiveFg;

            // 期間切替は明細（キャストバック）タブでのみ表示し、給与計算タブでは対象月のみを使用する
            LabelDay.Visible = !_isPayrollTab;
            ComboBoxDay.Visible = !_isPayrollTab;

            // CSV export and slip printing act on the commission summary, so they are hidden on
            // the payroll tab, which has its own action strip.
            ButtonExportCsv.Visible = !_isPayrollTab;
            ButtonPrintSlip.Visible = !_isPayrollTab;

            _labelRoundUnit.Visible = _isPayrollTab;
            _comboRoundUnit.Visible = _isPayrollTab;

            PanelSummarySection.Visible = !_isPayrollTab;
            PanelDetailSection.Visible = !_isPayrollTab;
            _panelPayrollSection.Visible = _isPayrollTab;
        }

        /// <summary>
        /// Maps the combo index to minutes: index 1 gives 15 and index 2 gives 30. Anything else
        /// gives 1 minute, including no selection (-1) and a null combo before the payroll UI
        /// exists.
        /// </summary>
        private int GetSelectedRoundUnit()
        {
            if (_comboRoundUnit == null) return 1;
            if (_comboRoundUnit.SelectedIndex == 1) return 15;
            if (_comboRoundUnit.SelectedIndex == 2) return 30;
            return 1;
        }

        /// <summary>
        /// Runs once, after the form first appears. The schema checks come first so the commission
        /// and payroll queries find their columns and tables. Grid columns are created before any
        /// list is bound, because AutoGenerateColumns is off.
        /// </summary>
        private void FormCastBackReport_Shown(object sender, EventArgs e)
        {
            ItemMasterMigration.EnsureStaffBackColumns("");
            ItemMasterMigration.EnsurePayrollTables("");
            SetupGrids();

            _suppressEvents = true;
            try
            {
                // A stored value of 30 selects index 2 and 15 selects index 1. Any other stored
                // value falls back to index 0, the 1-minute unit.
                int savedUnit = PayrollManager.LoadRoundUnitMinutes("");
                _comboRoundUnit.SelectedIndex = savedUnit == 30 ? 2 : (savedUnit == 15 ? 1 : 0);
            }
            finally
            {
                _suppressEvents = false;
            }

            // Fills the month list, then performs the first load of the day list, the report and
            // the payroll.
            LoadMonthList();
        }

        /// <summary>
        /// Builds all grid columns once. Each column's DataPropertyName equals its Name, so the
        /// styling code can index cells by the bound property name, such as "NetPay".
        /// </summary>
        private void SetupGrids()
        {
            Functions.EnableDoubleBuffering(DataGridViewSummary);
            Functions.EnableDoubleBuffering(DataGridViewDetails);

            // These shared style objects go to both commission grids; the payroll grid gets its
            // own smaller-font pair further down.
            var headerStyle = new DataGridViewCellStyle()
            {
                Alignment = DataGridViewContentAlignment.MiddleCenter,
                BackColor = Color.FromArgb(65, 72, 76),
                Font = new Font("メイリオ", 13f, FontStyle.Bold),
                ForeColor = Color.WhiteSmoke
            };
            var cellStyle = new DataGridViewCellStyle()
            {
                Alignment = DataGridViewContentAlignment.MiddleLeft,
                Font = new Font("メイリオ", 13f, FontStyle.Bold),
                ForeColor = Color.Black,
                SelectionBackColor = Color.FromArgb(215, 232, 248),
                SelectionForeColor = Color.Black
            };

            DataGridViewSummary.ColumnHeadersDefaultCellStyle = headerStyle;
            DataGridViewSummary.DefaultCellStyle = cellStyle;
            DataGridViewSummary.EnableHeadersVisualStyles = false;
            DataGridViewSummary.Columns.Clear();
            AddCol(DataGridViewSummary, "StaffName", "キャスト名", 148, DataGridViewContentAlignment.MiddleLeft, null);
            AddCol(DataGridViewSummary, "StaffTypeLabel", "所属区分", 174, DataGridViewContentAlignment.MiddleCenter, null);
            // "N0" shows counts with digit grouping and "C0" shows amounts as currency without
            // decimals, both in the current culture.
            AddCol(DataGridViewSummary, "HonShimeiCount", "本指名", 78, DataGridViewContentAlignment.MiddleRight, "N0");
            AddCol(DataGridViewSummary, "JonaiCount", "場内", 74, DataGridViewContentAlignment.MiddleRight, "N0");
            AddCol(DataGridViewSummary, "DohanCount", "同伴", 74, DataGridViewContentAlignment.MiddleRight, "N0");
            AddCol(DataGridViewSummary, "NominationUnitText", "指名単価(本/場/同)", 175, DataGridViewContentAlignment.MiddleCenter, null);
            AddCol(DataGridViewSummary, "NominationBack", "指名バック", 132, DataGridViewContentAlignment.MiddleRight, "C0");
            AddCol(DataGridViewSummary, "DrinkSales", "ドリンク売上", 132, DataGridViewContentAlignment.MiddleRight, "C0");
            AddCol(DataGridViewSummary, "DrinkRateText", "率/定額", 84, DataGridViewContentAlignment.MiddleCenter, null);
            AddCol(DataGridViewSummary, "DrinkBack", "ドリンクバック", 140, DataGridViewContentAlignment.MiddleRight, "C0");
            AddCol(DataGridViewSummary, "BottleSales", "ボトル売上", 132, DataGridViewContentAlignment.MiddleRight, "C0");
            AddCol(DataGridViewSummary, "BottleRateText", "率/定額", 84, DataGridViewContentAlignment.MiddleCenter, null);
            AddCol(DataGridViewSummary, "BottleBack", "ボトルバック", 132, DataGridViewContentAlignment.MiddleRight, "C0");
            AddCol(DataGridViewSummary, "TotalBack", "バック合計", 164, DataGridViewContentAlignment.MiddleRight, "C0");

            DataGridViewDetails.ColumnHeadersDefaultCellStyle = headerStyle;
            DataGridViewDetails.DefaultCellStyle = cellStyle;
            DataGridViewDetails.EnableHeadersVisualStyles = false;
            DataGridViewDetails.Columns.Clear();
            AddCol(DataGridViewDetails, "BusinessDate", "営業日", 150, DataGridViewContentAlignment.MiddleCenter, null);
            AddCol(DataGridViewDetails, "InvoiceId", "請求No.", 190, DataGridViewContentAlignment.MiddleCenter, null);
            AddCol(DataGridViewDetails, "CustomerName", "顧客名", 240, DataGridViewContentAlignment.MiddleLeft, null);
            AddCol(DataGridViewDetails, "KindLabel", "区分", 160, DataGridViewContentAlignment.MiddleCenter, null);
            AddCol(DataGridViewDetails, "Description", "内容", 600, DataGridViewContentAlignment.MiddleLeft, null);
            AddCol(DataGridViewDetails, "SalesAmount", "対象売上", 220, DataGridViewContentAlignment.MiddleRight, "C0");
            AddCol(DataGridViewDetails, "BackAmount", "バック額", 220, DataGridViewContentAlignment.MiddleRight, "C0");

            var payHeaderStyle = new DataGridViewCellStyle()
            {
                Alignment = DataGridViewContentAlignment.MiddleCenter,
                BackColor = Color.FromArgb(44, 62, 80),
                Font = new Font("メイリオ", 11.5f, FontStyle.Bold),
                ForeColor = Color.WhiteSmoke
            };
            var payCellStyle = new DataGridViewCellStyle()
            {
                Alignment = DataGridViewContentAlignment.MiddleLeft,
                Font = new Font("メイリオ", 11.5f, FontStyle.Bold),
                ForeColor = Color.Black,
                SelectionBackColor = Color.FromArgb(215, 232, 248),
                SelectionForeColor = Color.Black
            };

            _dgvPayroll.ColumnHeadersDefaultCellStyle = payHeaderStyle;
            _dgvPayroll.DefaultCellStyle = payCellStyle;
            _dgvPayroll.EnableHeadersVisualStyles = false;
            _dgvPayroll.Columns.Clear();
            AddCol(_dgvPayroll, "StaffName", "氏名", 120, DataGridViewContentAlignment.MiddleLeft, null);
            AddCol(_dgvPayroll, "StaffTypeLabel", "区分", 74, DataGridViewContentAlignment.MiddleCenter, null);
            AddCol(_dgvPayroll, "WorkDays", "出勤日", 66, DataGridViewContentAlignment.MiddleRight, "N0");
            AddCol(_dgvPayroll, "WorkTimeText", "実働時間", 86, DataGridViewContentAlignment.MiddleCenter, null);
            AddCol(_dgvPayroll, "NightTimeText", "深夜時間", 86, DataGridViewContentAlignment.MiddleCenter, null);
            AddCol(_dgvPayroll, "LateAbsentSummary", "遅刻・欠勤", 98, DataGridViewContentAlignment.MiddleCenter, null);
            AddCol(_dgvPayroll, "HourlyWage", "時給", 82, DataGridViewContentAlignment.MiddleRight, "C0");
            AddCol(_dgvPayroll, "BaseWage", "基本給", 98, DataGridViewContentAlignment.MiddleRight, "C0");
            AddCol(_dgvPayroll, "NightAllowance", "深夜手当", 92, DataGridViewContentAlignment.MiddleRight, "C0");
            AddCol(_dgvPayroll, "BackTotal", "バック計", 96, DataGridViewContentAlignment.MiddleRight, "C0");
            AddCol(_dgvPayroll, "TransportTotal", "交通費", 82, DataGridViewContentAlignment.MiddleRight, "C0");
            AddCol(_dgvPayroll, "PerfectAttendanceBonus", "皆勤手当", 92, DataGridViewContentAlignment.MiddleRight, "C0");
            AddCol(_dgvPayroll, "ManualAllowance", "その他手当", 98, DataGridViewContentAlignment.MiddleRight, "C0");
            AddCol(_dgvPayroll, "GrossPay", "総支給額", 104, DataGridViewContentAlignment.MiddleRight, "C0");
            AddCol(_dgvPayroll, "WithholdingTax", "源泉税", 84, DataGridViewContentAlignment.MiddleRight, "C0");
            AddCol(_dgvPayroll, "WelfareTotal", "厚生費", 82, DataGridViewContentAlignment.MiddleRight, "C0");
            AddCol(_dgvPayroll, "ManualDeduction", "前借・控除", 98, DataGridViewContentAlignment.MiddleRight, "C0");
            AddCol(_dgvPayroll, "NetPay", "差引支給額", 112, DataGridViewContentAlignment.MiddleRight, "C0");
            AddCol(_dgvPayroll, "AdjustMemo", "備考", 120, DataGridViewContentAlignment.MiddleLeft, null);

            // In Fill mode, the widths given above act as proportions through FillWeight and as
            // lower bounds through MinimumWidth. The payroll widths add up to 1770, so its 19
            // columns fit the 1878-wide panel and share the extra space.
            DataGridViewSummary.AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.Fill;
            DataGridViewDetails.AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.Fill;
            _dgvPayroll.AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.Fill;

            UiAutoScaler.EnsureGridHeadersFit(DataGridViewSummary);
            UiAutoScaler.EnsureGridHeadersFit(DataGridViewDetails);
            UiAutoScaler.EnsureGridHeadersFit(_dgvPayroll);
        }

        /// <summary>
        /// Creates one text column bound to the property of the same name. MinimumWidth is at least
        /// 60 and FillWeight at least 40, so a width of 50 would give a minimum of 60 and a weight
        /// of 50. Every width used here is 66 or more, so the minimum and weight both equal the
        /// width. Format is set only when one is given, so text columns show their raw values.
        /// </summary>
        private static void AddCol(System.Windows.Forms.DataGridView dgv, string prop, string header, int width, DataGridViewContentAlignment align, string format)
        {
            var col = new DataGridViewTextBoxColumn()
            {
                Name = prop,
                DataPropertyName = prop,
                HeaderText = header,
                Width = width,
                MinimumWidth = Math.Max(60, width),
                FillWeight = Math.Max(40, width),
                DefaultCellStyle = new DataGridViewCellStyle() { Alignment = align }
            };
            if (!string.IsNullOrEmpty(format))
            {
                col.DefaultCellStyle.Format = format;
            }
            dgv.Columns.Add(col);
        }

        /// <summary>
        /// Lists every month that has a database file, plus the current month, so the list is never
        /// empty even before any data exists.
        /// </summary>
        private void LoadMonthList()
        {
            _suppressEvents = true;
            try
            {
                ComboBoxMonth.Items.Clear();
                var months = new HashSet<string>();
                foreach (string file in Functions.GetDatabasesFileList())
                {
                    // Only six-character numeric names count as month files; other database files
                    // are skipped.
                    string name = Path.GetFileNameWithoutExtension(file);
                    int dummy;
                    if (name.Length == 6 && int.TryParse(name, out dummy))
                    {
                        months.Add(name);
                    }
                }
                string currentYm = DateTime.Now.ToString("yyyyMM");
                // The HashSet drops the duplicate when the current month already has a file.
                months.Add(currentYm);

                // Fixed-length digit strings sort ordinally in time order, so descending order
                // puts the newest month first and index 0 selects it. Each key is shown as its
                // first four digits, then 年, then the next two digits, then 月, which GetSelectedYm
                // reverses.
                foreach (string ym in months.OrderByDescending(x => x, StringComparer.Ordinal))
                {
                    ComboBoxMonth.Items.Add(ym.Substring(0, 4) + "年" + ym.Substring(4, 2) + "月");
                }
                if (ComboBoxMonth.Items.Count > 0)
                {
                    ComboBoxMonth.SelectedIndex = 0;
                }
            }
            finally
            {
                _suppressEvents = false;
            }

            // The reloads run once here, after suppression ends, instead of from each
            // SelectedIndexChanged raised while the list was being rebuilt.
            LoadDaysForSelectedMonth();
            ReloadReport();
            ReloadPayroll();
        }

        /// <summary>
        /// Strips 年 and 月 from the shown item to get back the six-digit key. With no selection or a
        /// malformed item, it falls back to the current month, so callers get a yyyyMM string
        /// rather than null.
        /// </summary>
        private string GetSelectedYm()
        {
            if (ComboBoxMonth.SelectedItem != null)
            {
                string ym = ComboBoxMonth.SelectedItem.ToString().Replace("年", "").Replace("月", "");
                int dummy;
                if (ym.Length == 6 && int.TryParse(ym, out dummy))
                {
                    return ym;
                }
            }
            return DateTime.Now.ToString("yyyyMM");
        }

        /// <summary>
        /// Each month's data lives in its own database file, named by the month key followed by
        /// .db.
        /// </summary>
        private string GetSelectedDbFileName()
        {
            return GetSelectedYm() + ".db";
        }

        /// <summary>
        /// Rebuilds the day list for the selected month. Index 0 is always the whole-month entry;
        /// the other entries are business days read from that month's database, newest first.
        /// </summary>
        private void LoadDaysForSelectedMonth()
        {
            _suppressEvents = true;
            try
            {
                ComboBoxDay.Items.Clear();
                ComboBoxDay.Items.Add("全期間（月間）");
                string dbFile = GetSelectedDbFileName();
                if (!string.IsNullOrEmpty(dbFile) && File.Exists(Functions.GetDatabaseFilePath(dbFile)))
                {
                    // The first eight characters of INVOICE_ID serve as the business day. Only
                    // invoices that are not deleted and are either accounted or uncollected
                    // contribute a day. If the month has no file, only the whole-month entry
                    // remains.
                    var table = DataAccess.Select("SELECT DISTINCT SUBSTR(INVOICE_ID, 1, 8) AS BDAY FROM T_INVOICE WHERE DELETE_FLG = 0 AND (ACCOUNTED = 1 OR UNCOLLECTED = 1) ORDER BY BDAY DESC", dbFile);
                    foreach (DataRow dataRow in table.Rows)
                    {
                        string day = dataRow["BDAY"].ToString();
                        // Keys of any other length are skipped. An eight-character key is shown as
                        // four, two and two characters separated by slashes, which ReloadReport
                        // strips again.
                        if (day.Length == 8)
                        {
                            ComboBoxDay.Items.Add(day.Substring(0, 4) + "/" + day.Substring(4, 2) + "/" + day.Substring(6, 2));
                        }
                    }
                }
                // Always resets to the whole-month entry, so changing the month never keeps a day
                // from another month.
                ComboBoxDay.SelectedIndex = 0;
            }
            finally
            {
                _suppressEvents = false;
            }
        }

        /// <summary>
        /// Recomputes the commission report for the selected month, limited to one business day
        /// when a day is chosen. It then binds the summary grid, restyles rows, fills the total
        /// label and shows details for the first staff member.
        /// </summary>
        private void ReloadReport()
        {
            string dbFile = GetSelectedDbFileName();
            // The current month is always in the list, so its file may not exist yet. In that case
            // both grids are cleared and the total label reports that there is no data.
            if (string.IsNullOrEmpty(dbFile) || !File.Exists(Functions.GetDatabaseFilePath(dbFile)))
            {
                _summaries = new List<CastBackSummary>();
                _details = new List<CastBackDetailRow>();
                DataGridViewSummary.DataSource = null;
                DataGridViewDetails.DataSource = null;
                LabelGrandTotal.Text = "対象データがありません。";
                return;
            }

            // Null means the whole month. Index 0 is the whole-month entry, so only indexes above
            // 0 pass a day key, with the slashes removed.
            string businessDay = null;
            if (ComboBoxDay.SelectedIndex > 0 && ComboBoxDay.SelectedItem != null)
            {
                businessDay = ComboBoxDay.SelectedItem.ToString().Replace("/", "");
            }

            // A single call returns both the per-staff summaries and the per-line details,
            // computed from the master database, the month file and the optional day.
            CastBackCalculationResult result = CastBackCalculator.Calculate(CommonProperties.MasterDatabase, dbFile, businessDay);
            _summaries = result.Summaries;
            _details = result.Details;

            // Setting DataSource to null first makes the grid drop its old rows and bind the new
            // list from scratch.
            DataGridViewSummary.DataSource = null;
            DataGridViewSummary.DataSource = _summaries;

            // Row styles must be reapplied after every rebind, because binding recreates the rows.
            // Rows with StaffType 1 get a pale background and a coloured type label, which stays
            // coloured when selected.
            foreach (DataGridViewRow row in DataGridViewSummary.Rows)
            {
                var s = row.DataBoundItem as CastBackSummary;
                if (s != null && s.StaffType == 1)
                {
                    row.DefaultCellStyle.BackColor = Color.FromArgb(245, 243, 255);
                    row.Cells["StaffTypeLabel"].Style.ForeColor = Color.FromArgb(109, 40, 217);
                    row.Cells["StaffTypeLabel"].Style.SelectionForeColor = Color.FromArgb(109, 40, 217);
                }
            }

            int nominationSum = _summaries.Sum(s => s.NominationBack);
            int drinkSum = _summaries.Sum(s => s.DrinkBack);
            int bottleSum = _summaries.Sum(s => s.BottleBack);
            int totalSum = _summaries.Sum(s => s.TotalBack);
            int honSum = _summaries.Sum(s => s.HonShimeiCount);
            int jonaiSum = _summaries.Sum(s => s.JonaiCount);
            int dohanSum = _summaries.Sum(s => s.DohanCount);

            // The nomination total adds the three counts, so HonShimeiCount 3, JonaiCount 2 and
            // DohanCount 1 give 6 in all.
            LabelGrandTotal.Text = string.Format("全体合計：指名 {0}本（本{1}・場内{2}・同伴{3}）", honSum + jonaiSum + dohanSum, honSum, jonaiSum, dohanSum)
                + string.Format("／ 指名バック {0:C0} ／ ドリンクバック {1:C0} ／ ボトルバック {2:C0} ／ 総合計 {3:C0}", nominationSum, drinkSum, bottleSum, totalSum);

            // The first row is selected and its details are shown directly, so the detail grid
            // matches the top row right after a reload. With no rows, the detail grid and its
            // header are reset.
            if (_summaries.Count > 0)
            {
                DataGridViewSummary.Rows[0].Selected = true;
                ShowDetailsForStaff(_summaries[0]);
            }
            else
            {
                DataGridViewDetails.DataSource = null;
                LabelDetailHeader.Text = "■ 選択キャストの明細内訳";
            }
        }

        /// <summary>
        /// Filters the cached _details by StaffId into a new list, so it reads no database; a null
        /// summary clears the grid. The header's total comes from summary.TotalBack, not from
        /// summing the listed rows.
        /// </summary>
        private void ShowDetailsForStaff(CastBackSummary summary)
        {
            if (summary == null)
            {
                DataGridViewDetails.DataSource = null;
                LabelDetailHeader.Text = "■ 選択キャストの明細内訳";
                return;
            }

            var rows = _details.Where(d => d.StaffId == summary.StaffId).ToList();
            DataGridViewDetails.DataSource = null;
            DataGridViewDetails.DataSource = rows;
            LabelDetailHeader.Text = string.Format("■ {0} の明細内訳（{1}件 ／ バック合計 {2:C0}）", summary.StaffName, rows.Count, summary.TotalBack);
        }

        /// <summary>
        /// Uses CurrentRow, so it returns null when the grid is empty or unbound.
        /// </summary>
        private CastBackSummary GetSelectedSummary()
        {
            if (DataGridViewSummary.CurrentRow == null) return null;
            return DataGridViewSummary.CurrentRow.DataBoundItem as CastBackSummary;
        }

        /// <summary>
        /// A new month changes both the database file and the payroll month, so the day list, the
        /// report and the payroll are all rebuilt. Changes made by code are ignored.
        /// </summary>
        private void ComboBoxMonth_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (_suppressEvents) return;
            LoadDaysForSelectedMonth();
            ReloadReport();
            ReloadPayroll();
        }

        /// <summary>
        /// Only the commission report depends on the day; payroll is monthly, so it is not
        /// recomputed.
        /// </summary>
        private void ComboBoxDay_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (_suppressEvents) return;
            ReloadReport();
        }

        /// <summary>
        /// Recomputes only the tab that is currently visible.
        /// </summary>
        private void ButtonReload_Click(object sender, EventArgs e)
        {
            if (_isPayrollTab)
            {
                ReloadPayroll();
            }
            else
            {
                ReloadReport();
            }
        }

        /// <summary>
        /// Recomputes payroll for the selected month and rounding unit, binds it, restyles rows and
        /// writes the summary line. The null check covers calls made before the payroll grid
        /// exists.
        /// </summary>
        private void ReloadPayroll()
        {
            if (_dgvPayroll == null) return;
            string ym = GetSelectedYm();
            int roundMin = GetSelectedRoundUnit();
            _payrollRows = PayrollManager.CalculateMonthlyPayroll(ym, roundMin, "");

            _dgvPayroll.DataSource = null;
            _dgvPayroll.DataSource = _payrollRows;

            // 行の色付け（自店スタッフ行・差引支給列・遅刻/皆勤列強調）
            foreach (DataGridViewRow row in _dgvPayroll.Rows)
            {
                var d = row.DataBoundItem as PayrollStaffRow;
                if (d == null) continue;
                if (d.StaffType == 1)
                {
                    row.DefaultCellStyle.BackColor = Color.FromArgb(245, 243, 255);
                    row.Cells["StaffTypeLabel"].Style.ForeColor = Color.FromArgb(109, 40, 217);
                }
                // Late or absent counts above zero turn the cell red. A clean record turns green
                // only when the staff member had scheduled shift days, so staff with no shifts
                // keep the default look.
                if (_dgvPayroll.Columns.Contains("LateAbsentSummary"))
                {
                    if (d.LateCount > 0 || d.AbsentCount > 0)
                    {
                        row.Cells["LateAbsentSummary"].Style.ForeColor = Color.FromArgb(185, 28, 28);
                        row.Cells["LateAbsentSummary"].Style.BackColor = Color.FromArgb(254, 242, 242);
                    }
                    else if (d.ScheduledShiftDays > 0)
                    {
                        row.Cells["LateAbsentSummary"].Style.ForeColor = Color.FromArgb(5, 150, 105);
                        row.Cells["LateAbsentSummary"].Style.BackColor = Color.FromArgb(236, 253, 245);
                    }
                }
                if (_dgvPayroll.Columns.Contains("PerfectAttendanceBonus") && d.PerfectAttendanceBonus > 0)
                {
                    row.Cells["PerfectAttendanceBonus"].Style.ForeColor = Color.FromArgb(5, 150, 105);
                    row.Cells["PerfectAttendanceBonus"].Style.BackColor = Color.FromArgb(236, 253, 245);
                }
                if (_dgvPayroll.Columns.Contains("NetPay"))
                {
                    row.Cells["NetPay"].Style.BackColor = Color.FromArgb(232, 244, 253);
                    row.Cells["NetPay"].Style.ForeColor = Color.FromArgb(15, 23, 42);
                }
            }

            long grossSum = _payrollRows.Sum(r => r.GrossPay);
            long dedSum = _payrollRows.Sum(r => r.TotalDeduction);
            long netSum = _payrollRows.Sum(r => r.NetPay);
            // The wage total widens BaseWage and NightAllowance to long before adding each pair.
            long wageSum = _payrollRows.Sum(r => (long)r.BaseWage + (long)r.NightAllowance);
            long backSum = _payrollRows.Sum(r => r.BackTotal);
            long perfectBonusSum = _payrollRows.Sum(r => r.PerfectAttendanceBonus);
            int lateSum = _payrollRows.Sum(r => r.LateCount);
            int absentSum = _payrollRows.Sum(r => r.AbsentCount);

            // The bonus part appears only when some bonus was paid. For example, 5 rows with unit
            // 15, 2 late and 1 absent start the line with 対象 5名（15分丸め／遅刻2・欠勤1）. The deduction
            // total is shown with a leading minus.
            string bonusSuffix = perfectBonusSum > 0 ? string.Format(" ／ 皆勤手当計 {0:C0}", perfectBonusSum) : string.Empty;
            _labelPayrollTotal.Text = string.Format("対象 {0}名（{1}分丸め／遅刻{2}・欠勤{3}）／ 時給・深夜計 {4:C0} ／ バック計 {5:C0}{6} ／ 総支給計 {7:C0} ／ 控除計 -{8:C0} ／ 差引支給合計 {9:C0}",
                _payrollRows.Count, roundMin, lateSum, absentSum, wageSum, backSum, bonusSuffix, grossSum, dedSum, netSum);
            UiAutoScaler.EnsureGridHeadersFit(_dgvPayroll);
        }

        /// <summary>
        /// Returns null when the payroll grid is missing, empty or has no current row.
        /// </summary>
        private PayrollStaffRow GetSelectedPayrollRow()
        {
            if (_dgvPayroll == null || _dgvPayroll.CurrentRow == null) return null;
            return _dgvPayroll.CurrentRow.DataBoundItem as PayrollStaffRow;
        }

        /// <summary>
        /// Opens the adjustment dialog for the current payroll row. Payroll is recomputed only when
        /// the dialog saved, so the grid then shows values calculated after the save.
        /// </summary>
        private void EditSelectedPayrollAdjustment()
        {
            var row = GetSelectedPayrollRow();
            if (row == null)
            {
                FormMessageBox.Show("調整するスタッフを選択してください。", MessageBoxIcon.Asterisk);
                return;
            }
            string ym = GetSelectedYm();
            if (ShowAdjustmentDialog(ym, row))
            {
                ReloadPayroll();
            }
        }

        /// <summary>皆勤手当・遅刻判定の設定ダイアログ（ホワイト設計／法令準拠）</summary>
        private void ShowAttendanceBonusConfigDialog()
        {
            // The stored settings seed the controls; nothing is written unless the dialog closes
            // with OK.
            var cfg = PayrollManager.LoadAttendanceBonusSettings("");
            // The using block disposes the dialog and its controls, so every value is read inside
            // it, right after ShowDialog returns.
            using (var dlg = new Form())
            {
                dlg.Text = "皆勤手当・遅刻判定設定（ホワイト設計・法令準拠）";
                dlg.FormBorderStyle = FormBorderStyle.FixedDialog;
                dlg.StartPosition = FormStartPosition.CenterParent;
                dlg.MaximizeBox = false;
                dlg.MinimizeBox = false;
                dlg.ClientSize = new Size(640, 404);
                dlg.BackColor = Color.White;
                dlg.Font = new Font("メイリオ", 11f, FontStyle.Regular);

                var labelInfo = new System.Windows.Forms.Label()
                {
                    BackColor = Color.FromArgb(236, 253, 245),
                    ForeColor = Color.FromArgb(6, 95, 70),
                    Font = new Font("メイリオ", 9.5f, FontStyle.Bold),
                    Location = new Point(20, 16),
                    Size = new Size(600, 74),
                    Padding = new Padding(12, 8, 12, 8),
                    BorderStyle = BorderStyle.FixedSingle,
                    Text = "■ 法令準拠（ホワイト設計）\n労働基準法トラブルを防ぐため「罰金の自動天引き」は行いません。\nシフト表との自動比較で遅刻・欠勤回数を可視化し、「皆勤手当（プラス評価）」で自然に遅刻を抑止します。"
                };

                var checkEnable = new System.Windows.Forms.CheckBox()
                {
                    Text = "皆勤手当を自動付与する（遅刻0回・欠勤0回・自店スタッフ対象）",
                    Font = new Font("メイリオ", 11f, FontStyle.Bold),
                    ForeColor = Color.FromArgb(30, 58, 138),
                    Location = new Point(22, 108),
                    Size = new Size(596, 30),
                    Checked = cfg.PerfectBonusEnabled
                };

                var labelAmount = new System.Windows.Forms.Label() { Text = "皆勤手当額（円）：", Location = new Point(24, 154), Size = new Size(240, 32), TextAlign = ContentAlignment.MiddleLeft };
                // Stored values are clamped into each control's range before being assigned,
                // because NumericUpDown throws when Value lies outside Minimum and Maximum. A
                // stored amount of 600000 would show as 500000, and pressing OK would save 500000.
                var numAmount = new System.Windows.Forms.NumericUpDown()
                {
                    Location = new Point(272, 152),
                    Size = new Size(180, 34),
                    Minimum = 0,
                    Maximum = 500000,
                    Increment = 1000,
                    ThousandsSeparator = true,
                    TextAlign = HorizontalAlignment.Right,
                    ImeMode = ImeMode.Disable,
                    Value = Math.Max(0, Math.Min(500000, cfg.PerfectBonusAmount))
                };

                var labelMinDays = new System.Windows.Forms.Label() { Text = "支給条件の最低出勤日数（日以上）：", Location = new Point(24, 204), Size = new Size(244, 32), TextAlign = ContentAlignment.MiddleLeft };
                // Between 1 and 31 days, the most a month can have.
                var numMinDays = new System.Windows.Forms.NumericUpDown()
                {
                    Location = new Point(272, 202),
                    Size = new Size(120, 34),
                    Minimum = 1,
                    Maximum = 31,
                    TextAlign = HorizontalAlignment.Right,
                    ImeMode = ImeMode.Disable,
                    Value = Math.Max(1, Math.Min(31, cfg.PerfectBonusMinDays))
                };

                var labelGrace = new System.Windows.Forms.Label() { Text = "遅刻カウント猶予時間（分までセーフ）：", Location = new Point(24, 254), Size = new Size(244, 32), TextAlign = ContentAlignment.MiddleLeft };
                // Grace ranges from 0 to 60 minutes.
                var numGrace = new System.Windows.Forms.NumericUpDown()
                {
                    Location = new Point(272, 252),
                    Size = new Size(120, 34),
                    Minimum = 0,
                    Maximum = 60,
                    TextAlign = HorizontalAlignment.Right,
                    ImeMode = ImeMode.Disable,
                    Value = Math.Max(0, Math.Min(60, cfg.LateGraceMinutes))
                };
                var labelGraceTip = new System.Windows.Forms.Label()
                {
                    Text = "※ 例：5分設定 → 20:00予定に対し 20:06以降の打刻を遅刻カウント",
                    ForeColor = Color.FromArgb(100, 116, 139),
                    Font = new Font("メイリオ", 9f, FontStyle.Regular),
                    Location = new Point(24, 294),
                    Size = new Size(592, 24)
                };

                var btnOk = new System.Windows.Forms.Button()
                {
                    Text = "設定を保存",
                    BackColor = Color.FromArgb(5, 150, 105),
                    ForeColor = Color.White,
                    FlatStyle = FlatStyle.Flat,
                    Font = new Font("メイリオ", 12f, FontStyle.Bold),
                    Location = new Point(352, 336),
                    Size = new Size(134, 46),
                    DialogResult = DialogResult.OK
                };
                btnOk.FlatAppearance.BorderSize = 0;

                var btnCancel = new System.Windows.Forms.Button()
                {
                    Text = "キャンセル",
                    BackColor = Color.FromArgb(148, 163, 184),
                    ForeColor = Color.White,
                    FlatStyle = FlatStyle.Flat,
                    Font = new Font("メイリオ", 12f, FontStyle.Bold),
                    Location = new Point(496, 336),
                    Size = new Size(124, 46),
                    DialogResult = DialogResult.Cancel
                };
                btnCancel.FlatAppearance.BorderSize = 0;

                dlg.Controls.AddRange(new System.Windows.Forms.Control[]
                {
                    labelInfo, checkEnable,
                    labelAmount, numAmount,
                    labelMinDays, numMinDays,
                    labelGrace, numGrace, labelGraceTip,
                    btnOk, btnCancel
                });
                // Enter saves and Escape cancels, both through the buttons' DialogResult values.
                dlg.AcceptButton = btnOk;
                dlg.CancelButton = btnCancel;

                if (dlg.ShowDialog(this) == DialogResult.OK)
                {
                    // All four settings are saved together, and payroll is recomputed straight
                    // away so the bonus and late figures follow the new rules.
                    PayrollManager.SaveAttendanceBonusSettings(new AttendanceBonusSettings()
                    {
                        PerfectBonusEnabled = checkEnable.Checked,
                        PerfectBonusAmount = (int)numAmount.Value,
                        PerfectBonusMinDays = (int)numMinDays.Value,
                        LateGraceMinutes = (int)numGrace.Value
                    }, "");
                    ReloadPayroll();
                }
            }
        }

        /// <summary>月別のその他手当・前借/日払い控除を入力する調整ダイアログ</summary>
        private bool ShowAdjustmentDialog(string ym, PayrollStaffRow row)
        {
            // A six-character key is shown as year 年 month 月; any other key is shown as given.
            string ymDisplay = ym.Length == 6 ? ym.Substring(0, 4) + "年" + ym.Substring(4, 2) + "月" : ym;
            using (var dlg = new Form())
            {
                dlg.Text = "月別給与調整（" + ymDisplay + "：" + row.StaffName + "）";
                dlg.FormBorderStyle = FormBorderStyle.FixedDialog;
                dlg.StartPosition = FormStartPosition.CenterParent;
                dlg.MaximizeBox = false;
                dlg.MinimizeBox = false;
                dlg.ClientSize = new Size(580, 412);
                dlg.BackColor = Color.White;
                dlg.Font = new Font("メイリオ", 11.5f, FontStyle.Regular);

                var labelTitle = new System.Windows.Forms.Label()
                {
                    Text = row.StaffName + "（" + ymDisplay + "）のその他手当・前借/日払い控除",
                    Font = new Font("メイリオ", 12.5f, FontStyle.Bold),
                    ForeColor = Color.FromArgb(30, 58, 138),
                    Location = new Point(24, 16),
                    Size = new Size(532, 30)
                };

                var labelAttendInfo = new System.Windows.Forms.Label()
                {
                    BackColor = Color.FromArgb(248, 250, 252),
                    BorderStyle = BorderStyle.FixedSingle,
                    ForeColor = Color.FromArgb(51, 65, 85),
                    Font = new Font("メイリオ", 9.5f, FontStyle.Bold),
                    Location = new Point(24, 52),
                    Size = new Size(532, 38),
                    TextAlign = ContentAlignment.MiddleLeft,
                    Padding = new Padding(10, 0, 10, 0),
                    Text = string.Format("シフト比勤怠：遅刻 {0}回（計{1}分） ／ 欠勤 {2}回 ／ 皆勤手当 {3:C0}",
                        row.LateCount, row.LateTotalMinutes, row.AbsentCount, row.PerfectAttendanceBonus)
                };

                var labelAllow = new System.Windows.Forms.Label() { Text = "その他手当（円）：", Location = new Point(24, 106), Size = new Size(196, 34), TextAlign = ContentAlignment.MiddleLeft };
                // The allowance and deduction start from the row's current values, clamped to 0
                // through 5,000,000, because an out-of-range Value would throw.
                var numAllow = new System.Windows.Forms.NumericUpDown()
                {
                    Location = new Point(226, 104),
                    Size = new Size(200, 36),
                    Minimum = 0,
                    Maximum = 5000000,
                    Increment = 1000,
                    ThousandsSeparator = true,
                    TextAlign = HorizontalAlignment.Right,
                    ImeMode = ImeMode.Disable,
                    Value = Math.Max(0, Math.Min(5000000, row.ManualAllowance))
                };

                var labelDed = new System.Windows.Forms.Label() { Text = "前借・日払い控除（円）：", Location = new Point(24, 158), Size = new Size(196, 34), TextAlign = ContentAlignment.MiddleLeft };
                var numDed = new System.Windows.Forms.NumericUpDown()
                {
                    Location = new Point(226, 156),
                    Size = new Size(200, 36),
                    Minimum = 0,
                    Maximum = 5000000,
                    Increment = 1000,
                    ThousandsSeparator = true,
                    TextAlign = HorizontalAlignment.Right,
                    ImeMode = ImeMode.Disable,
                    Value = Math.Max(0, Math.Min(5000000, row.ManualDeduction))
                };

                var labelDedTip = new System.Windows.Forms.Label()
                {
                    Text = "※ 控除欄は前借・日払い等の精算用です。法令遵守のうえ店舗責任でご入力ください。",
                    ForeColor = Color.FromArgb(100, 116, 139),
                    Font = new Font("メイリオ", 8.8f, FontStyle.Regular),
                    Location = new Point(24, 198),
                    Size = new Size(532, 24)
                };

                var labelMemo = new System.Windows.Forms.Label() { Text = "備考・メモ：", Location = new Point(24, 234), Size = new Size(196, 34), TextAlign = ContentAlignment.MiddleLeft };
                // MaxLength limits the typed memo to 100 characters, and a null memo is shown as
                // empty.
                var txtMemo = new System.Windows.Forms.TextBox()
                {
                    Location = new Point(226, 232),
                    Size = new Size(330, 36),
                    MaxLength = 100,
                    Text = row.AdjustMemo ?? string.Empty
                };

                var btnOk = new System.Windows.Forms.Button()
                {
                    Text = "保存する",
                    BackColor = Color.FromArgb(37, 99, 235),
                    ForeColor = Color.White,
                    FlatStyle = FlatStyle.Flat,
                    Font = new Font("メイリオ", 13f, FontStyle.Bold),
                    Location = new Point(288, 336),
                    Size = new Size(134, 48),
                    DialogResult = DialogResult.OK
                };
                btnOk.FlatAppearance.BorderSize = 0;

                var btnCancel = new System.Windows.Forms.Button()
                {
                    Text = "キャンセル",
                    BackColor = Color.FromArgb(148, 163, 184),
                    ForeColor = Color.White,
                    FlatStyle = FlatStyle.Flat,
                    Font = new Font("メイリオ", 13f, FontStyle.Bold),
                    Location = new Point(432, 336),
                    Size = new Size(124, 48),
                    DialogResult = DialogResult.Cancel
                };
                btnCancel.FlatAppearance.BorderSize = 0;

                dlg.Controls.AddRange(new System.Windows.Forms.Control[] { labelTitle, labelAttendInfo, labelAllow, numAllow, labelDed, numDed, labelDedTip, labelMemo, txtMemo, btnOk, btnCancel });
                dlg.AcceptButton = btnOk;
                dlg.CancelButton = btnCancel;

                if (dlg.ShowDialog(this) == DialogResult.OK)
                {
                    // Saves against the month key and StaffId rather than the grid row, which ties
                    // the values to that staff member for that month.
                    PayrollManager.SaveAdjustment(ym, row.StaffId, (int)numAllow.Value, (int)numDed.Value, txtMemo.Text, "");
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Exports the rows already on screen instead of recomputing them, together with the
        /// current month and rounding unit. The returned path is shown to the user; any exception
        /// is logged and reported instead of propagating.
        /// </summary>
        private void ExportPayrollLedgerExcel()
        {
            if (_payrollRows == null || _payrollRows.Count == 0)
            {
                FormMessageBox.Show("出力する給与データがありません。", MessageBoxIcon.Asterisk);
                return;
            }
            try
            {
                string ym = GetSelectedYm();
                int roundMin = GetSelectedRoundUnit();
                // The rounding unit passed here matches the rows, because changing either the unit
                // or the month recomputes _payrollRows first.
                string path = PayrollManager.ExportMonthlyPayrollExcel(ym, _payrollRows, roundMin, null);
                FormMessageBox.Show("月次給与一覧Excelを出力しました。\n" + path, MessageBoxIcon.Asterisk);
            }
            catch (Exception ex)
            {
                AppLogger.Error("Payroll ledger Excel export failed", ex);
                FormMessageBox.Show("月次給与一覧Excelの出力に失敗しました。", MessageBoxIcon.Hand);
            }
        }

        /// <summary>
        /// Uses the same guard, inputs and error handling as the ledger export, but calls the
        /// per-person payslip export.
        /// </summary>
        private void ExportPersonalPayslipsExcel()
        {
            if (_payrollRows == null || _payrollRows.Count == 0)
            {
                FormMessageBox.Show("出力する給与データがありません。", MessageBoxIcon.Asterisk);
                return;
            }
            try
            {
                string ym = GetSelectedYm();
                int roundMin = GetSelectedRoundUnit();
                string path = PayrollManager.ExportPersonalPayslipsExcel(ym, _payrollRows, roundMin, null);
                FormMessageBox.Show("個人別給与明細Excelを出力しました。\n" + path, MessageBoxIcon.Asterisk);
            }
            catch (Exception ex)
            {
                AppLogger.Error("Personal payslips Excel export failed", ex);
                FormMessageBox.Show("個人別給与明細Excelの出力に失敗しました。", MessageBoxIcon.Hand);
            }
        }

        /// <summary>
        /// Prints one payslip for the current payroll row, using the selected month and rounding
        /// unit. Print errors are logged and shown instead of thrown.
        /// </summary>
        private void PrintSelectedPayslip()
        {
            var row = GetSelectedPayrollRow();
            if (row == null)
            {
                FormMessageBox.Show("印刷するスタッフを選択してください。", MessageBoxIcon.Asterisk);
                return;
            }
            try
            {
                PayrollManager.PrintPersonalPayslip(GetSelectedYm(), row, GetSelectedRoundUnit());
            }
            catch (Exception ex)
            {
                AppLogger.Error("Personal payslip print failed", ex);
                FormMessageBox.Show("給与明細の印刷に失敗しました。", MessageBoxIcon.Hand);
            }
        }

        /// <summary>
        /// Keeps the detail grid in step with the summary selection; with no current row, the
        /// detail grid is cleared.
        /// </summary>
        private void DataGridViewSummary_SelectionChanged(object sender, EventArgs e)
        {
            ShowDetailsForStaff(GetSelectedSummary());
        }

        /// <summary>
        /// Writes the cached summaries to a CSV file in a folder on the desktop, creating the
        /// folder if it is missing.
        /// </summary>
        private void ButtonExportCsv_Click(object sender, EventArgs e)
        {
            if (_summaries.Count == 0)
            {
                FormMessageBox.Show("出力するデータがありません。", MessageBoxIcon.Asterisk);
                return;
            }
            try
            {
                string folder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.DesktopDirectory), "キャストバック集計");
                if (!Directory.Exists(folder))
                {
                    Directory.CreateDirectory(folder);
                }
                // The month part strips 年 and 月 without the six-digit check that GetSelectedYm
                // does. The day part is the eight-digit key, or ALL for the whole month, so a
                // whole-month export is named キャストバック_<month>_ALL.csv.
                string ym = ComboBoxMonth.SelectedItem != null ? ComboBoxMonth.SelectedItem.ToString().Replace("年", "").Replace("月", "") : DateTime.Today.ToString("yyyyMM");
                string day = ComboBoxDay.SelectedIndex > 0 ? ComboBoxDay.SelectedItem.ToString().Replace("/", "") : "ALL";
                string path = Path.Combine(folder, "キャストバック_" + ym + "_" + day + ".csv");

                var sb = new StringBuilder();
                sb.AppendLine("キャストID,キャスト名,本指名,場内指名,同伴,本指名単価,場内単価,同伴単価,指名バック,ドリンク売上,ドリンク設定,ドリンクバック,ボトル売上,ボトル設定,ボトルバック,バック合計");
                foreach (CastBackSummary s in _summaries)
                {
                    // Only the staff name is quoted, with inner quotes doubled, so a name like A"B
                    // is written as "A""B". The 16 values line up with the 16 header columns.
                    sb.AppendLine(string.Format("{0},\"{1}\",{2},{3},{4},{5},{6},{7},{8},{9},{10},{11},{12},{13},{14},{15}",
                        s.StaffId, s.StaffName.Replace("\"", "\"\""), s.HonShimeiCount, s.JonaiCount, s.DohanCount,
                        s.NominationUnitBack, s.JonaiUnitBack, s.DohanUnitBack, s.NominationBack,
                        s.DrinkSales, s.DrinkRateText, s.DrinkBack, s.BottleSales, s.BottleRateText, s.BottleBack, s.TotalBack));
                }
                // UTF8Encoding(true) writes a byte order mark, which lets spreadsheet programs
                // detect UTF-8 for the Japanese text. File.WriteAllText replaces any existing file
                // with the same name.
                File.WriteAllText(path, sb.ToString(), new UTF8Encoding(true));
                FormMessageBox.Show("CSVを出力しました。\n" + path, MessageBoxIcon.Asterisk);
            }
            catch (Exception ex)
            {
                AppLogger.Error("CastBack CSV export failed", ex);
                FormMessageBox.Show("CSV出力に失敗しました。", MessageBoxIcon.Hand);
            }
        }

        /// <summary>
        /// Prints a slip for the selected summary row. The period is the chosen day, or the month
        /// text followed by （全期間） for the whole month.
        /// </summary>
        private void ButtonPrintSlip_Click(object sender, EventArgs e)
        {
            var s = GetSelectedSummary();
            if (s == null)
            {
                FormMessageBox.Show("印刷するキャストを選択してください。", MessageBoxIcon.Asterisk);
                return;
            }
            string monthText = ComboBoxMonth.SelectedItem != null ? ComboBoxMonth.SelectedItem.ToString() : string.Empty;
            string periodText = ComboBoxDay.SelectedIndex > 0 && ComboBoxDay.SelectedItem != null ? ComboBoxDay.SelectedItem.ToString() : monthText + "（全期間）";
            Print.CreateCastBackSlip(periodText, s.StaffName, s.HonShimeiCount, s.JonaiCount, s.DohanCount, s.NominationBack, s.DrinkSales, s.DrinkBack, s.BottleSales, s.BottleBack, s.TotalBack);
        }

        /// <summary>
        /// Shared by the close button and the title bar's close click.
        /// </summary>
        private void ButtonClose_Click(object sender, EventArgs e)
        {
            Close();
        }

        /// <summary>
        /// Disposes the designer components container. The controls are children of the form and
        /// are disposed with it by base.Dispose.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Builds the commission layout: the title bar, a top panel with month, day and action
        /// controls, a summary panel and a detail panel. The constructor and InitializePayrollTabUi
        /// later override several positions and the title set here. The title bar is added last, so
        /// it docks first at the top. Inside each panel, the grid added first fills the space left
        /// by its docked labels. The Shown handler is hooked here, and that handler is where all
        /// data loading starts.
        /// </summary>
        private void InitializeComponent()
        {
            TitleBar1 = new ObtaFen.Net.Classes.Controls.TitleBar();
            PanelTop = new System.Windows.Forms.Panel();
            LabelMonth = new System.Windows.Forms.Label();
            ComboBoxMonth = new System.Windows.Forms.ComboBox();
            LabelDay = new System.Windows.Forms.Label();
            ComboBoxDay = new System.Windows.Forms.ComboBox();
            ButtonReload = new ObtaFen.Net.Controls.ButtonEx();
            ButtonExportCsv = new ObtaFen.Net.Controls.ButtonEx();
            ButtonPrintSlip = new ObtaFen.Net.Controls.ButtonEx();
            ButtonClose = new ObtaFen.Net.Controls.ButtonEx();
            PanelSummarySection = new System.Windows.Forms.Panel();
            LabelSummaryHeader = new System.Windows.Forms.Label();
            DataGridViewSummary = new System.Windows.Forms.DataGridView();
            LabelGrandTotal = new System.Windows.Forms.Label();
            PanelDetailSection = new System.Windows.Forms.Panel();
            LabelDetailHeader = new System.Windows.Forms.Label();
            DataGridViewDetails = new System.Windows.Forms.DataGridView();
            PanelTop.SuspendLayout();
            PanelSummarySection.SuspendLayout();
            PanelDetailSection.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)DataGridViewSummary).BeginInit();
            ((System.ComponentModel.ISupportInitialize)DataGridViewDetails).BeginInit();
            SuspendLayout();

            TitleBar1.BackColor = Color.Black;
            TitleBar1.CloseVisible = true;
            TitleBar1.Dock = DockStyle.Top;
            TitleBar1.Location = new Point(0, 0);
            TitleBar1.Name = "TitleBar1";
            TitleBar1.Padding = new Padding(4, 0, 4, 0);
            TitleBar1.Size = new Size(1918, 40);
            TitleBar1.TilteColor = Color.Black;
            TitleBar1.TilteForeColor = Color.WhiteSmoke;
            TitleBar1.TimeVisible = true;
            TitleBar1.Title = "キャスト指名・ドリンクバック集計";
            TitleBar1.ZoomVisible = false;
            TitleBar1.CloseClick += ButtonClose_Click;

            PanelTop.BackColor = Color.FromArgb(240, 244, 242);
            PanelTop.BorderStyle = BorderStyle.FixedSingle;
            PanelTop.Location = new Point(20, 54);
            PanelTop.Size = new Size(1878, 76);

            LabelMonth.AutoSize = true;
            LabelMonth.Font = new Font("メイリオ", 14f, FontStyle.Bold);
            LabelMonth.Location = new Point(18, 22);
            LabelMonth.Text = "対象月：";

            ComboBoxMonth.DropDownStyle = ComboBoxStyle.DropDownList;
            ComboBoxMonth.Font = new Font("メイリオ", 14f, FontStyle.Bold);
            ComboBoxMonth.Location = new Point(116, 16);
            ComboBoxMonth.Size = new Size(210, 40);
            ComboBoxMonth.SelectedIndexChanged += ComboBoxMonth_SelectedIndexChanged;

            LabelDay.AutoSize = true;
            LabelDay.Font = new Font("メイリオ", 14f, FontStyle.Bold);
            LabelDay.Location = new Point(350, 22);
            LabelDay.Text = "対象日：";

            ComboBoxDay.DropDownStyle = ComboBoxStyle.DropDownList;
            ComboBoxDay.Font = new Font("メイリオ", 14f, FontStyle.Bold);
            ComboBoxDay.Location = new Point(448, 16);
            ComboBoxDay.Size = new Size(240, 40);
            ComboBoxDay.SelectedIndexChanged += ComboBoxDay_SelectedIndexChanged;

            ButtonReload.BackColor = Color.FromArgb(70, 130, 180);
            ButtonReload.ForeColor = Color.White;
            ButtonReload.FlatStyle = FlatStyle.Flat;
            ButtonReload.FlatAppearance.BorderSize = 0;
            ButtonReload.Font = new Font("メイリオ", 13.5f, FontStyle.Bold);
            ButtonReload.Location = new Point(710, 14);
            ButtonReload.Size = new Size(140, 48);
            ButtonReload.Text = "再集計";
            ButtonReload.Click += ButtonReload_Click;

            ButtonExportCsv.BackColor = Color.FromArgb(46, 139, 87);
            ButtonExportCsv.ForeColor = Color.White;
            ButtonExportCsv.FlatStyle = FlatStyle.Flat;
            ButtonExportCsv.FlatAppearance.BorderSize = 0;
            ButtonExportCsv.Font = new Font("メイリオ", 13.5f, FontStyle.Bold);
            ButtonExportCsv.Location = new Point(1176, 14);
            ButtonExportCsv.Size = new Size(190, 48);
            ButtonExportCsv.Text = "CSV出力";
            ButtonExportCsv.Click += ButtonExportCsv_Click;

            ButtonPrintSlip.BackColor = Color.FromArgb(190, 110, 40);
            ButtonPrintSlip.ForeColor = Color.White;
            ButtonPrintSlip.FlatStyle = FlatStyle.Flat;
            ButtonPrintSlip.FlatAppearance.BorderSize = 0;
            ButtonPrintSlip.Font = new Font("メイリオ", 13.5f, FontStyle.Bold);
            ButtonPrintSlip.Location = new Point(1382, 14);
            ButtonPrintSlip.Size = new Size(276, 48);
            ButtonPrintSlip.Text = "選択キャスト明細印刷";
            ButtonPrintSlip.Click += ButtonPrintSlip_Click;

            ButtonClose.BackColor = Color.FromArgb(95, 105, 110);
            ButtonClose.ForeColor = Color.White;
            ButtonClose.FlatStyle = FlatStyle.Flat;
            ButtonClose.FlatAppearance.BorderSize = 0;
            ButtonClose.Font = new Font("メイリオ", 13.5f, FontStyle.Bold);
            ButtonClose.Location = new Point(1674, 14);
            ButtonClose.Size = new Size(184, 48);
            ButtonClose.Text = "閉じる";
            ButtonClose.Click += ButtonClose_Click;

            PanelTop.Controls.Add(LabelMonth);
            PanelTop.Controls.Add(ComboBoxMonth);
            PanelTop.Controls.Add(LabelDay);
            PanelTop.Controls.Add(ComboBoxDay);
            PanelTop.Controls.Add(ButtonReload);
            PanelTop.Controls.Add(ButtonExportCsv);
            PanelTop.Controls.Add(ButtonPrintSlip);
            PanelTop.Controls.Add(ButtonClose);

            PanelSummarySection.BackColor = Color.White;
            PanelSummarySection.BorderStyle = BorderStyle.FixedSingle;
            PanelSummarySection.Location = new Point(20, 144);
            PanelSummarySection.Size = new Size(1878, 620);

            LabelSummaryHeader.BackColor = Color.FromArgb(55, 72, 85);
            LabelSummaryHeader.Dock = DockStyle.Top;
            LabelSummaryHeader.ForeColor = Color.White;
            LabelSummaryHeader.Font = new Font("メイリオ", 14f, FontStyle.Bold);
            LabelSummaryHeader.Height = 44;
            LabelSummaryHeader.TextAlign = ContentAlignment.MiddleLeft;
            LabelSummaryHeader.Padding = new Padding(14, 0, 0, 0);
            LabelSummaryHeader.Text = "■ キャスト別バック集計一覧（行を選択すると下に詳細内訳を表示）";

            LabelGrandTotal.BackColor = Color.FromArgb(236, 242, 239);
            LabelGrandTotal.Dock = DockStyle.Bottom;
            LabelGrandTotal.ForeColor = Color.FromArgb(20, 45, 35);
            LabelGrandTotal.Font = new Font("メイリオ", 14f, FontStyle.Bold);
            LabelGrandTotal.Height = 48;
            LabelGrandTotal.TextAlign = ContentAlignment.MiddleLeft;
            LabelGrandTotal.Padding = new Padding(14, 0, 0, 0);

            DataGridViewSummary.AllowUserToAddRows = false;
            DataGridViewSummary.AllowUserToDeleteRows = false;
            DataGridViewSummary.AllowUserToResizeRows = false;
            DataGridViewSummary.AutoGenerateColumns = false;
            DataGridViewSummary.BackgroundColor = Color.White;
            DataGridViewSummary.BorderStyle = BorderStyle.None;
            DataGridViewSummary.ColumnHeadersHeight = 48;
            DataGridViewSummary.ColumnHeadersHeightSizeMode = DataGridViewColumnHeadersHeightSizeMode.DisableResizing;
            DataGridViewSummary.Dock = DockStyle.Fill;
            DataGridViewSummary.MultiSelect = false;
            DataGridViewSummary.ReadOnly = true;
            DataGridViewSummary.RowHeadersVisible = false;
            DataGridViewSummary.RowTemplate.Height = 48;
            DataGridViewSummary.SelectionMode = DataGridViewSelectionMode.FullRowSelect;
            DataGridViewSummary.SelectionChanged += DataGridViewSummary_SelectionChanged;

            PanelSummarySection.Controls.Add(DataGridViewSummary);
            PanelSummarySection.Controls.Add(LabelSummaryHeader);
            PanelSummarySection.Controls.Add(LabelGrandTotal);

            PanelDetailSection.BackColor = Color.White;
            PanelDetailSection.BorderStyle = BorderStyle.FixedSingle;
            PanelDetailSection.Location = new Point(20, 778);
            PanelDetailSection.Size = new Size(1878, 480);

            LabelDetailHeader.BackColor = Color.FromArgb(65, 85, 75);
            LabelDetailHeader.Dock = DockStyle.Top;
            LabelDetailHeader.ForeColor = Color.White;
            LabelDetailHeader.Font = new Font("メイリオ", 14f, FontStyle.Bold);
            LabelDetailHeader.Height = 44;
            LabelDetailHeader.TextAlign = ContentAlignment.MiddleLeft;
            LabelDetailHeader.Padding = new Padding(14, 0, 0, 0);
            LabelDetailHeader.Text = "■ 選択キャストの明細内訳";

            DataGridViewDetails.AllowUserToAddRows = false;
            DataGridViewDetails.AllowUserToDeleteRows = false;
            DataGridViewDetails.AllowUserToResizeRows = false;
            DataGridViewDetails.AutoGenerateColumns = false;
            DataGridViewDetails.BackgroundColor = Color.White;
            DataGridViewDetails.BorderStyle = BorderStyle.None;
            DataGridViewDetails.ColumnHeadersHeight = 44;
            DataGridViewDetails.ColumnHeadersHeightSizeMode = DataGridViewColumnHeadersHeightSizeMode.DisableResizing;
            DataGridViewDetails.Dock = DockStyle.Fill;
            DataGridViewDetails.MultiSelect = false;
            DataGridViewDetails.ReadOnly = true;
            DataGridViewDetails.RowHeadersVisible = false;
            DataGridViewDetails.RowTemplate.Height = 42;
            DataGridViewDetails.SelectionMode = DataGridViewSelectionMode.FullRowSelect;

            PanelDetailSection.Controls.Add(DataGridViewDetails);
            PanelDetailSection.Controls.Add(LabelDetailHeader);

            AutoScaleMode = AutoScaleMode.None;
            BackColor = Color.FromArgb(181, 195, 187);
            ClientSize = new Size(1918, 1278);
            FormBorderStyle = FormBorderStyle.None;
            StartPosition = FormStartPosition.CenterScreen;
            Controls.Add(PanelDetailSection);
            Controls.Add(PanelSummarySection);
            Controls.Add(PanelTop);
            Controls.Add(TitleBar1);
            Shown += FormCastBackReport_Shown;

            PanelTop.ResumeLayout(false);
            PanelTop.PerformLayout();
            PanelSummarySection.ResumeLayout(false);
            PanelDetailSection.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)DataGridViewSummary).EndInit();
            ((System.ComponentModel.ISupportInitialize)DataGridViewDetails).EndInit();
            ResumeLayout(false);
        }
    }
}
