/*
 * Runs a borderless expense window that lists one month's receipts in a read-only grid on the left
 * and edits a single entry in a detail panel on the right. The whole layout is built once in the
 * constructor, and the Load handler then prepares the store, fills the grid and clears the editor.
 * Three pieces of state tie the handlers together: the shown month, the id being edited, and
 * either the stored image path or the captured image bytes. Selecting a grid row copies its
 * ExpenseRow into the editor, and a scan fills the editor as a new draft. Saving or deleting goes
 * through ExpenseManager and then reloads the grid.
 */
using System;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using ObtaFen.Net.Classes;
using ObtaFen.Net.Controls;

namespace ObtaFen.Net.Forms
{
    /// <summary>
    /// 経費管理・領収書ビューワー（スマホOCR登録データと自動連動）
    /// </summary>
    public class FormExpense : Form
    {
        /// <summary>
        /// Always the first day of a month, so that AddMonths from the navigation buttons never
        /// lands on a shortened month end.
        /// </summary>
        private DateTime _currentMonth;
        /// <summary>
        /// Zero means the editor holds a new draft. Any other value is the id passed to SaveExpense
        /// or DeleteExpense.
        /// </summary>
        private int _editingId; // 0=新規
        /// <summary>
        /// Holds the stored image path of the selected row. It is written back unchanged on save
        /// unless new bytes are pending.
        /// </summary>
        private string _currentImagePath = string.Empty;
        /// <summary>
        /// The month's rows as last loaded. Each grid row's Tag points to one of these items, and
        /// the summary totals are computed from them.
        /// </summary>
        private System.Collections.Generic.List<ExpenseRow> _rows = new System.Collections.Generic.List<ExpenseRow>();

        /// <summary>
        /// Image bytes captured by a scan that are not yet on disk. They are written only when the
        /// entry is saved, and the reset and row-select paths clear them.
        /// </summary>
        private byte[] _pendingImageBytes;

        // ======= UI 控件 =======
        private Label _lblTitle;
        private Label _lblMonth;
        private Label _lblSummary;
        private DataGridView _dgv;
        private ButtonEx _btnSmartOcr;
        private DateTimePicker _dtDate;
        private TextBox _txtVendor;
        private NumericUpDown _numAmount;
        private ComboBox _cmbTaxRate;
        private ComboBox _cmbCategory;
        private ComboBox _cmbPayMethod;
        private TextBox _txtInvoiceNo;
        private TextBox _txtMemo;
        private PictureBox _picReceipt;
        private ButtonEx _btnNew, _btnSave, _btnDelete, _btnClose;

        /// <summary>
        /// Takes an optional six-character year+month, for example "202403", which gives 1 March
        /// 2024. A month outside 1–12, such as "202413", or any other length falls back to the
        /// current month.
        /// </summary>
        public FormExpense(string initialYyyyMM = "")
        {
            // YYYYMM → DateTime 解析
            int _ye, _me;
            if (!string.IsNullOrWhiteSpace(initialYyyyMM) && initialYyyyMM.Length == 6
                && int.TryParse(initialYyyyMM.Substring(0, 4), out _ye)
                && int.TryParse(initialYyyyMM.Substring(4, 2), out _me)
                && _me >= 1 && _me <= 12)
                _currentMonth = new DateTime(_ye, _me, 1);
            else
                _currentMonth = new DateTime(DateTime.Today.Year, DateTime.Today.Month, 1);
            BuildUi();
            Functions.RoundedCornersForm(this);
            // The order matters here. The schema is ensured before the first query, and the draft
            // is reset last so that the editor starts empty even after the grid has been filled.
            Load += (s, e) => { ExpenseManager.EnsureExpenseSchema(); ReloadMonth(); StartNewDraft(); };
        }

        // =========================================================
        //   UI 構築
        // =========================================================
        private static string L(string ja, string zhTw, string zhCn, string en)
        {
            // Any language other than the three listed, including the default, returns the
            // Japanese text.
            switch (AppLocalizer.CurrentLanguage)
            {
                case AppLanguage.ZhTw: return zhTw;
                case AppLanguage.ZhCn: return zhCn;
                case AppLanguage.En: return en;
                default: return ja;
            }
        }

        private void BuildUi()
        {
            // The label and input fonts use the family for the current language. Buttons from
            // MakeBtn and a few inputs set their own fixed fonts instead.
            var ff = AppLocalizer.GetFontFamilyName(AppLocalizer.CurrentLanguage);

            // With no border, the close button in the header is the visible way to shut the
            // window.
            FormBorderStyle = FormBorderStyle.None;
            StartPosition = FormStartPosition.CenterScreen;
            ShowInTaskbar = false;
            ClientSize = new Size(1240, 760);
            BackColor = Color.FromArgb(245, 247, 250);
            Font = new Font(ff, 10f, FontStyle.Regular);

            // ヘッダー
            var header = new Panel { Dock = DockStyle.Top, Height = 58, BackColor = Color.FromArgb(15, 23, 42) };
            _lblTitle = new Label
            {
                Location = new Point(22, 10),
                Size = new Size(920, 38),
                ForeColor = Color.White,
                Font = new Font(ff, 14.5f, FontStyle.Bold),
                TextAlign = ContentAlignment.MiddleLeft,
                Text = L("ObtaFen.Net  領収書・経費管理（税理士提出Excel / 会計CSV自動連動）", "ObtaFen.Net  收據與費用管理（自動連動稅務Excel / 會計CSV）", "ObtaFen.Net  收据与费用管理（自动联动税务Excel / 会计CSV）", "ObtaFen.Net  Receipt / Expense Manager (Synced to Tax Report)")
            };
            _btnClose = MakeBtn(L("閉じる", "關閉", "关闭", "Close"), new Point(1060, 10), new Size(158, 38), Color.FromArgb(71, 85, 105), Color.White);
            _btnClose.Click += (s, e) => this.Close();
            header.Controls.Add(_lblTitle); header.Controls.Add(_btnClose);
            Controls.Add(header);

            // 月ナビ
            var navP = new Panel { Location = new Point(20, 68), Size = new Size(1200, 56), BackColor = Color.White, BorderStyle = BorderStyle.FixedSingle };
            var btnPrev = MakeBtn(L("◀ 前月", "◀ 上月", "◀ 上月", "< Prev"), new Point(12, 9), new Size(106, 36), Color.FromArgb(71, 85, 105), Color.White);
            // Stepping back from January moves to December of the previous year, because AddMonths
            // carries the year.
            btnPrev.Click += (s, e) => { _currentMonth = _currentMonth.AddMonths(-1); ReloadMonth(); StartNewDraft(); };
            _lblMonth = new Label { Location = new Point(124, 9), Size = new Size(158, 36), Font = new Font(ff, 13f, FontStyle.Bold), ForeColor = Color.FromArgb(15, 23, 42), TextAlign = ContentAlignment.MiddleCenter };
            var btnNext = MakeBtn(L("翌月 ▶", "下月 ▶", "下月 ▶", "Next >"), new Point(288, 9), new Size(106, 36), Color.FromArgb(71, 85, 105), Color.White);
            btnNext.Click += (s, e) => { _currentMonth = _currentMonth.AddMonths(1); ReloadMonth(); StartNewDraft(); };
            _lblSummary = new Label { Location = new Point(414, 9), Size = new Size(772, 36), Font = new Font(ff, 11.2f, FontStyle.Bold), ForeColor = Color.FromArgb(30, 64, 175), TextAlign = ContentAlignment.MiddleRight };
            navP.Controls.AddRange(new Control[] { btnPrev, _lblMonth, btnNext, _lblSummary });
            Controls.Add(navP);

            // 左リスト
            _dgv = new DataGridView
            {
                Location = new Point(20, 136), Size = new Size(680, 604),
                AllowUserToAddRows = false, AllowUserToDeleteRows = false, AllowUserToResizeRows = false,
                AutoGenerateColumns = false, BackgroundColor = Color.White, BorderStyle = BorderStyle.FixedSingle,
                ColumnHeadersHeight = 38, ColumnHeadersHeightSizeMode = DataGridViewColumnHeadersHeightSizeMode.DisableResizing,
                EnableHeadersVisualStyles = false, MultiSelect = false, ReadOnly = true, RowHeadersVisible = false,
                SelectionMode = DataGridViewSelectionMode.FullRowSelect,
            };
            _dgv.RowTemplate.Height = 36;
            _dgv.ColumnHeadersDefaultCellStyle = new DataGridViewCellStyle
            {
                BackColor = Color.FromArgb(30, 41, 59), ForeColor = Color.White,
                Font = new Font(ff, 9.5f, FontStyle.Bold), Alignment = DataGridViewContentAlignment.MiddleCenter
            };
            _dgv.DefaultCellStyle = new DataGridViewCellStyle
            {
                BackColor = Color.White, ForeColor = Color.FromArgb(15, 23, 42),
                Font = new Font(ff, 9.5f, FontStyle.Regular),
                SelectionBackColor = Color.FromArgb(219, 234, 254), SelectionForeColor = Color.FromArgb(15, 23, 42)
            };
            _dgv.AlternatingRowsDefaultCellStyle = new DataGridViewCellStyle { BackColor = Color.FromArgb(248, 250, 252) };
            _dgv.Columns.Add(MakeCol("COL_DATE", L("日付", "日期", "日期", "Date"), 96, DataGridViewContentAlignment.MiddleCenter));
            _dgv.Columns.Add(MakeCol("COL_CAT", L("勘定科目", "科目", "科目", "Account"), 100, DataGridViewContentAlignment.MiddleCenter));
            _dgv.Columns.Add(MakeCol("COL_VENDOR", L("支払先", "商戶", "商户", "Vendor"), 154, DataGridViewContentAlignment.MiddleLeft));
            _dgv.Columns.Add(MakeCol("COL_AMT", L("金額", "金額", "金额", "Amount"), 98, DataGridViewContentAlignment.MiddleRight));
            _dgv.Columns.Add(MakeCol("COL_TAX", L("税率", "稅率", "税率", "Tax"), 56, DataGridViewContentAlignment.MiddleCenter));
            _dgv.Columns.Add(MakeCol("COL_INV", L("インボイス", "發票號", "发票号", "Invoice"), 158, DataGridViewContentAlignment.MiddleCenter));
            _dgv.SelectionChanged += Dgv_SelectionChanged;
            Controls.Add(_dgv);

            // 右詳細
            var detail = new Panel { Location = new Point(714, 136), Size = new Size(506, 604), BackColor = Color.White, BorderStyle = BorderStyle.FixedSingle };
            _btnSmartOcr = MakeBtn(L("領収書・レシート読込（スマホ / Slack / 画像 / QR）", "收據OCR讀取（手機 / Slack / 圖片 / QR）", "收据OCR读取（手机 / Slack / 图片 / QR）", "Scan Receipt (Phone / Slack / Image / QR)"),
                new Point(16, 14), new Size(472, 48), Color.FromArgb(37, 99, 235), Color.White);
            _btnSmartOcr.Font = new Font(ff, 10.5f, FontStyle.Bold);
            _btnSmartOcr.Click += BtnSmartOcr_Click;
            detail.Controls.Add(_btnSmartOcr);

            // inW is used as the left x of every input column, not as a width. lblW is the width
            // of each caption label.
            int y = 74, lblW = 112, inW = 130;
            AddLbl(detail, L("利用日：", "日期：", "日期：", "Date:"), 10, y, lblW, ff);
            _dtDate = new DateTimePicker { Location = new Point(inW, y), Size = new Size(156, 30), Format = DateTimePickerFormat.Custom, CustomFormat = "yyyy/MM/dd", Font = new Font(ff, 10f, FontStyle.Bold) };
            detail.Controls.Add(_dtDate);
            AddLbl(detail, L("支払：", "付款：", "付款：", "Pay:"), 290, y, 60, ff);
            _cmbPayMethod = new ComboBox { Location = new Point(354, y), Size = new Size(134, 30), DropDownStyle = ComboBoxStyle.DropDownList, Font = new Font(ff, 10f) };
            // Stored payment methods are matched against these items by exact text when a row is
            // loaded. Text that does not match falls back to the first item.
            _cmbPayMethod.Items.AddRange(new object[] { "現金", "クレジット", "振込" });
            _cmbPayMethod.SelectedIndex = 0;
            detail.Controls.Add(_cmbPayMethod);

            y += 40;
            AddLbl(detail, L("支払先 *：", "商戶 *：", "商户 *：", "Vendor *:"), 10, y, lblW, ff);
            _txtVendor = new TextBox { Location = new Point(inW, y), Size = new Size(358, 30), Font = new Font(ff, 10.5f, FontStyle.Bold), MaxLength = 80 };
            detail.Controls.Add(_txtVendor);

            y += 40;
            AddLbl(detail, L("金額(税込)：", "金額(含稅)：", "金额(含税)：", "Amount (¥):"), 10, y, lblW, ff);
            // Minimum and Maximum bound every amount the form shows. Loaded and scanned amounts
            // are clamped into 0–10,000,000 before assignment.
            _numAmount = new NumericUpDown { Location = new Point(inW, y), Size = new Size(160, 32), Font = new Font("Segoe UI", 12f, FontStyle.Bold), Minimum = 0, Maximum = 10000000, Increment = 100, ThousandsSeparator = true, TextAlign = HorizontalAlignment.Right };
            detail.Controls.Add(_numAmount);
            AddLbl(detail, L("税率：", "稅率：", "税率：", "Tax:"), 294, y, 56, ff);
            _cmbTaxRate = new ComboBox { Location = new Point(354, y), Size = new Size(134, 30), DropDownStyle = ComboBoxStyle.DropDownList, Font = new Font(ff, 9.8f) };
            // The item order is the index mapping used when loading and saving: 0 is 10%, 1 is 8%
            // and 2 is 0%.
            _cmbTaxRate.Items.AddRange(new object[] { "10%", "8% (軽減)", "0% (非課税)" });
            _cmbTaxRate.SelectedIndex = 0;
            detail.Controls.Add(_cmbTaxRate);

            y += 42;
            AddLbl(detail, L("勘定科目：", "科目：", "科目：", "Account:"), 10, y, lblW, ff);
            _cmbCategory = new ComboBox { Location = new Point(inW, y), Size = new Size(200, 30), DropDownStyle = ComboBoxStyle.DropDownList, Font = new Font(ff, 10f, FontStyle.Bold) };
            // Categories are matched against this list by exact text. Unknown text selects index
            // 0.
            _cmbCategory.Items.AddRange(SmartOcrManager.ExpenseAccountCategories);
            _cmbCategory.SelectedIndex = 0;
            detail.Controls.Add(_cmbCategory);

            y += 40;
            AddLbl(detail, L("インボイス：", "發票號：", "发票号：", "Invoice No:"), 10, y, lblW, ff);
            _txtInvoiceNo = new TextBox { Location = new Point(inW, y), Size = new Size(220, 30), Font = new Font("Consolas", 10.5f, FontStyle.Bold), MaxLength = 16 };
            detail.Controls.Add(_txtInvoiceNo);

            y += 40;
            AddLbl(detail, L("摘要・メモ：", "摘要：", "摘要：", "Memo:"), 10, y, lblW, ff);
            _txtMemo = new TextBox { Location = new Point(inW, y), Size = new Size(358, 30), Font = new Font(ff, 10f), MaxLength = 120 };
            detail.Controls.Add(_txtMemo);

            y += 42;
            // y has reached 318 at this point (74+40+40+42+40+40+42), so the preview ends at 484,
            // above the button row at 536.
            _picReceipt = new PictureBox { Location = new Point(16, y), Size = new Size(472, 166), SizeMode = PictureBoxSizeMode.Zoom, BackColor = Color.FromArgb(241, 245, 249), BorderStyle = BorderStyle.FixedSingle };
            detail.Controls.Add(_picReceipt);

            int by = 536;
            _btnNew = MakeBtn(L("新規入力", "新增", "新建", "New"), new Point(16, by), new Size(124, 48), Color.FromArgb(71, 85, 105), Color.White);
            _btnNew.Click += (s, e) => StartNewDraft();
            _btnDelete = MakeBtn(L("削除", "刪除", "删除", "Delete"), new Point(150, by), new Size(116, 48), Color.FromArgb(185, 28, 28), Color.White);
            _btnDelete.Click += BtnDelete_Click;
            _btnSave = MakeBtn(L("経費を保存", "儲存費用", "保存费用", "Save Expense"), new Point(276, by), new Size(212, 48), Color.FromArgb(22, 128, 72), Color.White);
            _btnSave.Click += BtnSave_Click;
            detail.Controls.AddRange(new Control[] { _btnNew, _btnDelete, _btnSave });

            Controls.Add(detail);
        }

        // =========================================================
        //   ロジック
        // =========================================================
        private void ReloadMonth(int selectExpenseId = 0)
        {
            // The month key passed to the query, for example "202403" for March 2024.
            string yyyymm = _currentMonth.ToString("yyyyMM");
            _lblMonth.Text = _currentMonth.ToString("yyyy年MM月");
            _rows = ExpenseManager.GetExpensesByMonth(yyyymm);
            // Clearing and adding rows can raise SelectionChanged. The Tag is set right after each
            // Add so the handler can read the row back.
            _dgv.Rows.Clear();
            int selIdx = -1;
            foreach (var r in _rows)
            {
                // The cell order follows the column order. An amount of 12345 shows as "¥12,345",
                // a rate of 8 shows as "8%", and an empty invoice number shows a dash.
                int idx = _dgv.Rows.Add(r.ExpenseDate, r.AccountCategory, r.VendorName,
                    string.Format("¥{0:N0}", r.Amount), string.Format("{0}%", r.TaxRate),
                    string.IsNullOrEmpty(r.InvoiceRegNo) ? "—" : r.InvoiceRegNo);
                _dgv.Rows[idx].Tag = r;
                // Records the grid index of the id to reselect. An id of 0 selects nothing.
                if (selectExpenseId > 0 && r.ExpenseId == selectExpenseId) selIdx = idx;
            }
            // The total and counts come from the raw rows, not from the formatted cells. A row
            // counts as invoiced when its invoice number is non-empty.
            long total = _rows.Sum(x => x.Amount);
            int invCount = _rows.Count(x => !string.IsNullOrEmpty(x.InvoiceRegNo));
            _lblSummary.Text = L(
                string.Format("月間経費合計：¥{0:N0}　（{1}件 ／ インボイス登録済 {2}件）", total, _rows.Count, invCount),
                string.Format("本月費用合計：¥{0:N0}　（{1}筆 ／ 具發票號 {2}筆）", total, _rows.Count, invCount),
                string.Format("本月费用合计：¥{0:N0}　（{1}条 ／ 含发票号 {2}条）", total, _rows.Count, invCount),
                string.Format("Monthly Total: ¥{0:N0} ({1} items / {2} with Invoice No)", total, _rows.Count, invCount));

            // Selecting the row raises SelectionChanged, which loads that entry into the editor.
            if (selIdx >= 0) { _dgv.ClearSelection(); _dgv.Rows[selIdx].Selected = true; }
        }

        private void StartNewDraft()
        {
            // Resets the id and both image sources, so a later save inserts a new row with no
            // image unless a scan supplies one.
            _editingId = 0; _currentImagePath = string.Empty; _pendingImageBytes = null;
            _dgv.ClearSelection();
            _dtDate.Value = DateTime.Today;
            _txtVendor.Text = string.Empty;
            _numAmount.Value = 0;
            _cmbTaxRate.SelectedIndex = 0;
            _cmbCategory.SelectedIndex = 0;
            _cmbPayMethod.SelectedIndex = 0;
            _txtInvoiceNo.Text = string.Empty;
            _txtMemo.Text = string.Empty;
            SetReceiptPreview(null);
        }

        private void Dgv_SelectionChanged(object sender, EventArgs e)
        {
            // Runs on every selection change, including those raised while the grid is refilled.
            // An empty selection or a row without a Tag leaves the editor as it is.
            if (_dgv.SelectedRows.Count == 0) return;
            var r = _dgv.SelectedRows[0].Tag as ExpenseRow;
            if (r == null) return;

            _editingId = r.ExpenseId;
            _currentImagePath = r.ImagePath ?? string.Empty;
            // Drops bytes from an earlier scan so they are not saved against this existing row.
            _pendingImageBytes = null;

            DateTime dt;
            // A date that does not parse leaves the picker on its previous value.
            if (DateTime.TryParse(r.ExpenseDate, out dt)) _dtDate.Value = dt;
            _txtVendor.Text = r.VendorName;
            // Clamped to the control's range. For example, a stored amount of 12,000,000 shows as
            // 10,000,000, because assigning a value outside the range would throw.
            _numAmount.Value = Math.Max(_numAmount.Minimum, Math.Min(_numAmount.Maximum, r.Amount));
            // A stored 8 selects index 1 and 0 selects index 2. Any other rate, such as 5, shows
            // as 10% and is saved back as 10.
            _cmbTaxRate.SelectedIndex = r.TaxRate == 8 ? 1 : (r.TaxRate == 0 ? 2 : 0);
            int catIdx = _cmbCategory.Items.IndexOf(r.AccountCategory);
            _cmbCategory.SelectedIndex = catIdx >= 0 ? catIdx : 0;
            int payIdx = _cmbPayMethod.Items.IndexOf(r.PaymentMethod);
            _cmbPayMethod.SelectedIndex = payIdx >= 0 ? payIdx : 0;
            _txtInvoiceNo.Text = r.InvoiceRegNo;
            _txtMemo.Text = r.Memo;

            // An empty result means there is nothing to show, and the preview is cleared.
            string full = ExpenseManager.ResolveStoredImagePath(_currentImagePath);
            if (!string.IsNullOrEmpty(full))
            {
                try
                {
                    // The file is read fully into memory, so no file handle stays open. The Bitmap
                    // copy keeps the image valid after the stream and the decoded image are
                    // disposed. Any read or decode failure just blanks the preview.
                    using (var ms = new MemoryStream(File.ReadAllBytes(full)))
                    using (var img = Image.FromStream(ms))
                        SetReceiptPreview(new Bitmap(img));
                }
                catch { SetReceiptPreview(null); }
            }
            else SetReceiptPreview(null);
        }

        private void BtnSmartOcr_Click(object sender, EventArgs e)
        {
            using (var frm = new FormSmartOcrImport(SmartOcrMode.ExpenseReceipt))
            {
                // Nothing changes unless the dialog returns OK with a result.
                if (frm.ShowDialog(this) != DialogResult.OK || frm.ExpenseResult == null) return;
                // Resetting first makes _editingId 0, so a scan always becomes a new entry and
                // never overwrites the row that was selected.
                StartNewDraft();
                var r = frm.ExpenseResult;
                DateTime dt;
                if (DateTime.TryParse(r.ExpenseDate, out dt)) _dtDate.Value = dt;
                _txtVendor.Text = r.VendorName ?? string.Empty;
                _numAmount.Value = Math.Max(_numAmount.Minimum, Math.Min(_numAmount.Maximum, r.Amount));
                _cmbTaxRate.SelectedIndex = r.TaxRate == 8 ? 1 : (r.TaxRate == 0 ? 2 : 0);
                int catIdx = _cmbCategory.Items.IndexOf(r.AccountCategory);
                _cmbCategory.SelectedIndex = catIdx >= 0 ? catIdx : 0;
                int payIdx = _cmbPayMethod.Items.IndexOf(r.PaymentMethod);
                _cmbPayMethod.SelectedIndex = payIdx >= 0 ? payIdx : 0;
                _txtInvoiceNo.Text = r.InvoiceRegNo ?? string.Empty;
                _txtMemo.Text = r.Memo ?? string.Empty;

                // Bytes are kept only when the dialog asked to save the image and actually
                // captured some.
                if (frm.SaveImageRequested && frm.CapturedImageBytes != null && frm.CapturedImageBytes.Length > 0)
                {
                    _pendingImageBytes = frm.CapturedImageBytes;
                    // A decode failure leaves the preview blank but keeps the bytes, so they are
                    // still written on save.
                    try { using (var ms = new MemoryStream(_pendingImageBytes)) using (var img = Image.FromStream(ms)) SetReceiptPreview(new Bitmap(img)); } catch { }
                }
            }
        }

        private void BtnSave_Click(object sender, EventArgs e)
        {
            string vendor = _txtVendor.Text.Trim();
            // The cast is safe because the control's range fits in an int.
            int amount = (int)_numAmount.Value;
            if (string.IsNullOrEmpty(vendor))
            {
                FormMessageBox.Show(L("支払先を入力してください。", "請輸入商戶名稱。", "请输入商户名称。", "Please enter the vendor name."), MessageBoxIcon.Warning); _txtVendor.Focus(); return;
            }
            // Zero is the value a fresh draft starts with, so an untouched amount is rejected
            // here.
            if (amount <= 0)
            {
                FormMessageBox.Show(L("金額を1円以上で入力してください。", "請輸入大於0的金額。", "请输入大于0的金额。", "Please enter an amount greater than 0."), MessageBoxIcon.Warning); _numAmount.Focus(); return;
            }

            // The same formatted date is used both for the row and when naming the saved image.
            string dateStr = _dtDate.Value.ToString("yyyy/MM/dd");
            string imgPath = _currentImagePath;
            // The image is written before the row so that the returned path can be stored in it.
            // Without pending bytes, the existing path is kept.
            if (_pendingImageBytes != null && _pendingImageBytes.Length > 0)
                imgPath = ExpenseManager.SaveReceiptImage(_pendingImageBytes, dateStr, vendor, amount);

            // This is the reverse of the load mapping: index 1 gives 8, index 2 gives 0, and
            // anything else gives 10.
            int taxRate = _cmbTaxRate.SelectedIndex == 1 ? 8 : (_cmbTaxRate.SelectedIndex == 2 ? 0 : 10);
            var r = new ExpenseRow
            {
                ExpenseId = _editingId,
                ExpenseDate = dateStr,
                VendorName = vendor,
                Amount = amount,
                TaxRate = taxRate,
                AccountCategory = (_cmbCategory.SelectedItem != null ? _cmbCategory.SelectedItem.ToString() : "消耗品費"),
                PaymentMethod = (_cmbPayMethod.SelectedItem != null ? _cmbPayMethod.SelectedItem.ToString() : "現金"),
                InvoiceRegNo = _txtInvoiceNo.Text.Trim(),
                Memo = _txtMemo.Text.Trim(),
                ImagePath = imgPath,
            };
            // An id of 0 in the row asks for an insert. A non-positive return value shows no
            // message and leaves the editor as it is.
            int newId = ExpenseManager.SaveExpense(r);
            if (newId > 0)
            {
                // The view follows the saved date. For example, editing a March entry and changing
                // it to 2024/04/15 switches the grid to April and selects the saved row.
                _currentMonth = new DateTime(_dtDate.Value.Year, _dtDate.Value.Month, 1);
                ReloadMonth(newId);
                FormMessageBox.Show(L("経費を保存しました。", "已儲存費用。", "已保存费用。", "Expense saved."), MessageBoxIcon.Information);
            }
        }

        private void BtnDelete_Click(object sender, EventArgs e)
        {
            // Does nothing for a new draft, since there is no stored row to delete.
            if (_editingId <= 0) return;
            if (FormMessageBox.Show(L("選択中の経費を削除しますか？", "確定要刪除此筆費用嗎？", "确定要删除此条费用吗？", "Delete the selected expense?"), MessageBoxIcon.Question) == DialogResult.Yes)
            {
                ExpenseManager.DeleteExpense(_editingId);
                // The reload passes no id, so nothing is reselected, and the editor is then
                // cleared to a new draft.
                ReloadMonth(); StartNewDraft();
            }
        }

        private void SetReceiptPreview(Bitmap bmp)
        {
            // The image is detached before it is disposed, so the box never holds a disposed
            // image. The box takes ownership of the new bitmap, and null just clears it.
            if (_picReceipt.Image != null) { var old = _picReceipt.Image; _picReceipt.Image = null; old.Dispose(); }
            _picReceipt.Image = bmp;
        }

        private static void AddLbl(Control parent, string text, int x, int y, int w, string fam)
        {
            // Labels are right-aligned at a fixed height of 30, so their text ends next to the
            // input that starts at the same y.
            parent.Controls.Add(new Label { Text = text, Location = new Point(x, y), Size = new Size(w, 30), Font = new Font(fam, 9.5f, FontStyle.Bold), TextAlign = ContentAlignment.MiddleRight });
        }

        private static ButtonEx MakeBtn(string text, Point loc, Size size, Color back, Color fore)
        {
            // Every button gets the same rounded, flat style and a fixed font, whatever the
            // current language.
            return new ButtonEx { Text = text, Location = loc, Size = size, BackColor = back, ForeColor = fore, CornerRadius = 18, FlatStyle = FlatStyle.Flat, Font = new Font("Yu Gothic UI", 9.8f, FontStyle.Bold), Cursor = Cursors.Hand, UseVisualStyleBackColor = false, FlatAppearance = { BorderSize = 0 } };
        }

        private static DataGridViewTextBoxColumn MakeCol(string name, string header, int width, DataGridViewContentAlignment align)
        {
            // Sorting is disabled, so row order stays as returned by GetExpensesByMonth and each
            // row keeps its Tag.
            return new DataGridViewTextBoxColumn { Name = name, HeaderText = header, Width = width, ReadOnly = true, SortMode = DataGridViewColumnSortMode.NotSortable, DefaultCellStyle = new DataGridViewCellStyle { Alignment = align, Padding = new Padding(5, 0, 5, 0) } };
        }
    }
}
