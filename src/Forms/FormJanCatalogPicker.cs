/*
 * A modal picker that builds its layout in code, lists catalog entries from JanCatalogManager in a
 * grid and returns the chosen JanCatalogEntry through SelectedEntry with DialogResult.OK. The
 * constructor calls BuildUi first to create the controls, then ApplyLocalizedTexts to fill in
 * their texts, then LoadGenres to fill the genre list, and then runs a search. A genre change,
 * Enter in the keyword box or the Search button all call RunSearch. RunSearch rebuilds the grid
 * and stores each entry in its row's Tag. CommitSelection reads that Tag back from the single
 * selected row.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using ObtaFen.Net.Controls;
using ObtaFen.Net.Classes;

namespace ObtaFen.Net.Forms
{
    public class FormJanCatalogPicker : Form
    {
        private Label _lblTitle;
        private Label _lblGenre;
        private ComboBox _cmbGenre;
        private Label _lblKeyword;
        private TextBox _txtKeyword;
        private ButtonEx _btnSearch;
        private Label _lblStatus;
        private DataGridView _dgv;
        private ButtonEx _btnSelect;
        private ButtonEx _btnCancel;

        /// <summary>
        /// Set only in CommitSelection, from the selected row's Tag. It stays null when the dialog
        /// is cancelled or closed in any other way.
        /// </summary>
        public JanCatalogEntry SelectedEntry { get; private set; }

        /// <summary>
        /// A keyword that is empty or only whitespace is ignored; any other keyword is trimmed
        /// before it fills the box. BuildUi must run before the other steps because they all use
        /// the fields it creates.
        /// </summary>
        public FormJanCatalogPicker(string initialKeyword = "")
        {
            BuildUi();
            ApplyLocalizedTexts();
            // LoadGenres moves SelectedIndex from -1 to 0, which fires SelectedIndexChanged and
            // runs a search while the keyword is still empty. The RunSearch call below then
            // searches again with the prefilled keyword.
            LoadGenres();
            if (!string.IsNullOrWhiteSpace(initialKeyword))
            {
                _txtKeyword.Text = initialKeyword.Trim();
            }
            RunSearch();
            Functions.RoundedCornersForm(this);
        }

        /// <summary>
        /// Returns one of the four given literals for the current language; any language other than
        /// ZhTw, ZhCn or En falls back to the ja argument. Every caller must pass the texts in the
        /// order ja, zhTw, zhCn, en.
        /// </summary>
        private static string L(string ja, string zhTw, string zhCn, string en)
        {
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
            // With no border there is no caption bar or close box, so the shown code closes the
            // dialog only through CommitSelection or the Cancel button.
            this.FormBorderStyle = FormBorderStyle.None;
            this.StartPosition = FormStartPosition.CenterParent;
            this.ShowInTaskbar = false;
            this.ClientSize = new Size(1020, 680);
            this.BackColor = Color.FromArgb(245, 247, 250);
            this.Font = new Font("Yu Gothic UI", 10.5F);

            var top = new Panel { Dock = DockStyle.Top, Height = 56, BackColor = Color.FromArgb(15, 23, 42) };
            _lblTitle = new Label
            {
                Location = new Point(16, 8),
                Size = new Size(760, 40),
                ForeColor = Color.White,
                Font = new Font("Yu Gothic UI", 14F, FontStyle.Bold),
                TextAlign = ContentAlignment.MiddleLeft
            };
            // Opens FormOcrSlackSettings modally, owned by this dialog; the using block disposes
            // it once it closes. No search is rerun afterwards.
            var btnApiSetup = MakeBtn(L("公式API設定", "官方API設定", "官方API设置", "Online API Setup"), new Point(806, 10), new Size(194, 36), Color.FromArgb(51, 65, 85), Color.White);
            btnApiSetup.Click += (_, __) =>
            {
                using (var frm = new FormOcrSlackSettings())
                {
                    frm.ShowDialog(this);
                }
            };
            top.Controls.Add(_lblTitle);
            top.Controls.Add(btnApiSetup);
            Controls.Add(top);

            var filterPanel = new Panel
            {
                Location = new Point(20, 70),
                Size = new Size(980, 62),
                BackColor = Color.White,
                BorderStyle = BorderStyle.FixedSingle
            };
            _lblGenre = new Label
            {
                Location = new Point(12, 14),
                Size = new Size(88, 32),
                Font = new Font("Yu Gothic UI", 10F, FontStyle.Bold),
                TextAlign = ContentAlignment.MiddleRight
            };
            // DropDownList allows only listed genres to be chosen; item 0 is always the localized
            // "All" entry from LoadGenres.
            _cmbGenre = new ComboBox
            {
                Location = new Point(104, 14),
                Size = new Size(165, 32),
                DropDownStyle = ComboBoxStyle.DropDownList,
                Font = new Font("Yu Gothic UI", 10.5F)
            };
            // Fires on every change, including the one made by code in LoadGenres.
            _cmbGenre.SelectedIndexChanged += (_, __) => RunSearch();

            _lblKeyword = new Label
            {
                Location = new Point(280, 14),
                Size = new Size(118, 32),
                Font = new Font("Yu Gothic UI", 10F, FontStyle.Bold),
                TextAlign = ContentAlignment.MiddleRight
            };
            _txtKeyword = new TextBox
            {
                Location = new Point(402, 14),
                Size = new Size(416, 32),
                Font = new Font("Yu Gothic UI", 11.5F)
            };
            _txtKeyword.KeyDown += (_, e) =>
            {
                if (e.KeyCode == Keys.Enter)
                {
                    // Handles Enter here and keeps the keystroke from being passed on to the text
                    // box.
                    e.SuppressKeyPress = true;
                    RunSearch();
                }
            };
            // Empty for now; ApplyLocalizedTexts sets this text and the other blank button and
            // header texts.
            _btnSearch = MakeBtn("", new Point(828, 11), new Size(138, 38), Color.FromArgb(37, 99, 235), Color.White);
            _btnSearch.Click += (_, __) => RunSearch();
            filterPanel.Controls.AddRange(new Control[] { _lblGenre, _cmbGenre, _lblKeyword, _txtKeyword, _btnSearch });
            Controls.Add(filterPanel);

            _lblStatus = new Label
            {
                Location = new Point(24, 138),
                Size = new Size(972, 26),
                ForeColor = Color.FromArgb(51, 65, 85),
                Font = new Font("Yu Gothic UI", 9.8F, FontStyle.Bold),
                TextAlign = ContentAlignment.MiddleLeft
            };
            Controls.Add(_lblStatus);

            // Read-only, single-row FullRowSelect mode means SelectedRows holds at most one row,
            // which CommitSelection relies on. Columns are added by hand because
            // AutoGenerateColumns is off.
            _dgv = new DataGridView
            {
                Location = new Point(20, 168),
                Size = new Size(980, 428),
                AllowUserToAddRows = false,
                AllowUserToDeleteRows = false,
                AllowUserToResizeRows = false,
                AutoGenerateColumns = false,
                BackgroundColor = Color.White,
                BorderStyle = BorderStyle.FixedSingle,
                ColumnHeadersHeight = 38,
                ColumnHeadersHeightSizeMode = DataGridViewColumnHeadersHeightSizeMode.DisableResizing,
                EnableHeadersVisualStyles = false,
                MultiSelect = false,
                ReadOnly = true,
                RowHeadersVisible = false,
                SelectionMode = DataGridViewSelectionMode.FullRowSelect
            };
            _dgv.RowTemplate.Height = 36;
            _dgv.ColumnHeadersDefaultCellStyle = new DataGridViewCellStyle
            {
                BackColor = Color.FromArgb(30, 41, 59),
                ForeColor = Color.White,
                Font = new Font("Yu Gothic UI", 10F, FontStyle.Bold),
                Alignment = DataGridViewContentAlignment.MiddleCenter
            };
            _dgv.DefaultCellStyle = new DataGridViewCellStyle
            {
                BackColor = Color.White,
                ForeColor = Color.FromArgb(15, 23, 42),
                Font = new Font("Yu Gothic UI", 10F),
                SelectionBackColor = Color.FromArgb(219, 234, 254),
                SelectionForeColor = Color.FromArgb(15, 23, 42)
            };
            _dgv.AlternatingRowsDefaultCellStyle = new DataGridViewCellStyle
            {
                BackColor = Color.FromArgb(248, 250, 252)
            };
            // This column order must match the order of values in RunSearch's Rows.Add and the
            // indexes 0 to 5 used in ApplyLocalizedTexts. The widths add up to 960 pixels, 20 less
            // than the grid's 980.
            _dgv.Columns.Add(MakeCol("COL_JAN", "", 150, DataGridViewContentAlignment.MiddleCenter));
            _dgv.Columns.Add(MakeCol("COL_GENRE", "", 110, DataGridViewContentAlignment.MiddleCenter));
            _dgv.Columns.Add(MakeCol("COL_NAME", "", 405, DataGridViewContentAlignment.MiddleLeft));
            _dgv.Columns.Add(MakeCol("COL_VOL", "", 85, DataGridViewContentAlignment.MiddleCenter));
            _dgv.Columns.Add(MakeCol("COL_ALC", "", 70, DataGridViewContentAlignment.MiddleCenter));
            _dgv.Columns.Add(MakeCol("COL_MAKER", "", 140, DataGridViewContentAlignment.MiddleLeft));
            _dgv.CellDoubleClick += (_, e) =>
            {
                // RowIndex is -1 for the column header, so a double-click there does nothing. A
                // double-click on a cell has already selected its full row.
                if (e.RowIndex >= 0)
                {
                    CommitSelection();
                }
            };
            Controls.Add(_dgv);

            _btnSelect = MakeBtn("", new Point(590, 612), new Size(230, 48), Color.FromArgb(22, 128, 72), Color.White);
            _btnSelect.Click += (_, __) => CommitSelection();
            _btnCancel = MakeBtn("", new Point(834, 612), new Size(166, 48), Color.FromArgb(100, 116, 139), Color.White);
            _btnCancel.Click += (_, __) =>
            {
                // Leaves SelectedEntry as it is, which is null because a successful commit would
                // already have closed the dialog.
                this.DialogResult = DialogResult.Cancel;
                this.Close();
            };
            Controls.Add(_btnSelect);
            Controls.Add(_btnCancel);
        }

        /// <summary>
        /// Must run after BuildUi, because it writes to the created controls and indexes columns 0
        /// to 5.
        /// </summary>
        private void ApplyLocalizedTexts()
        {
            var family = AppLocalizer.GetFontFamilyName(AppLocalizer.CurrentLanguage);
            // Replaces the form font from BuildUi with the language's family at 10 pt. Controls
            // that were given their own Font in BuildUi keep it; only the title is rebuilt here,
            // at 13.5 pt.
            this.Font = new Font(family, 10F);
            _lblTitle.Font = new Font(family, 13.5F, FontStyle.Bold);
            _lblTitle.Text = L("オフラインお酒JAN辞書検索（DB\\jan_catalog.db）",
                "離線酒類JAN字典搜尋（DB\\jan_catalog.db）",
                "离线酒类JAN词典搜索（DB\\jan_catalog.db）",
                "Offline Liquor JAN Catalog Search (DB\\jan_catalog.db)");
            _lblGenre.Text = L("ジャンル：", "分類：", "分类：", "Genre:");
            _lblKeyword.Text = L("商品名 / JAN：", "商品名稱 / JAN：", "商品名称 / JAN：", "Name / JAN:");
            _btnSearch.Text = L("検索", "搜尋", "搜索", "Search");
            _dgv.Columns[0].HeaderText = L("JANコード", "JAN條碼", "JAN条码", "JAN Code");
            _dgv.Columns[1].HeaderText = L("ジャンル", "分類", "分类", "Genre");
            _dgv.Columns[2].HeaderText = L("商品名", "商品名稱", "商品名称", "Product Name");
            _dgv.Columns[3].HeaderText = L("容量", "容量", "容量", "Volume");
            _dgv.Columns[4].HeaderText = L("度数", "酒精度", "酒精度", "ABV");
            _dgv.Columns[5].HeaderText = L("メーカー", "廠商", "厂商", "Maker");
            _btnSelect.Text = L("この商品を選択", "選取此商品", "选择此商品", "Select Product");
            _btnCancel.Text = L("キャンセル", "取消", "取消", "Cancel");
        }

        private void LoadGenres()
        {
            _cmbGenre.Items.Clear();
            // Clearing resets SelectedIndex to -1, so setting it to 0 below always counts as a
            // change and triggers a search.
            _cmbGenre.Items.Add(L("すべて", "全部", "全部", "All"));
            foreach (var genre in JanCatalogManager.GetGenres())
            {
                _cmbGenre.Items.Add(genre);
            }
            _cmbGenre.SelectedIndex = 0;
        }

        private void RunSearch()
        {
            // The grid is cleared before the availability check, so no rows from an earlier search
            // remain when the database is missing.
            _dgv.Rows.Clear();
            if (!JanCatalogManager.IsAvailable())
            {
                _lblStatus.ForeColor = Color.Firebrick;
                _lblStatus.Text = L("JAN辞書DB（DB\\jan_catalog.db）が見つかりません。",
                    "找不到JAN字典資料庫（DB\\jan_catalog.db）。",
                    "未找到JAN词典数据库（DB\\jan_catalog.db）。",
                    "JAN catalog database (DB\\jan_catalog.db) was not found.");
                // The early return means the total count is not read and the status keeps the red
                // warning.
                return;
            }

            // Index 0 ("All") or -1 gives an empty genre, meaning no genre filter. For example,
            // selecting item 3 passes that item's text as the genre.
            var genre = _cmbGenre.SelectedIndex > 0 ? _cmbGenre.SelectedItem.ToString() : string.Empty;
            // The keyword is trimmed, so leading and trailing spaces never reach Search.
            var results = JanCatalogManager.Search(_txtKeyword.Text.Trim(), genre, 120);
            foreach (var entry in results)
            {
                var row = _dgv.Rows.Add(
                    entry.JanCode,
                    entry.Genre,
                    entry.ItemName,
                    entry.Volume,
                    entry.Alcohol,
                    entry.MakerName);
                // Keeping the entry object in Tag lets CommitSelection return it without reading
                // the cell text back.
                _dgv.Rows[row].Tag = entry;
            }

            // The total comes from a separate call from the results. N0 adds the current culture's
            // group separators; in English, for example, 12345 shows as "12,345".
            var total = JanCatalogManager.GetTotalCount();
            // Resets the color in case an earlier search turned it red.
            _lblStatus.ForeColor = Color.FromArgb(51, 65, 85);
            _lblStatus.Text = L(
                $"辞書収録数：{total:N0}件 ／ 表示：{results.Count:N0}件（ダブルクリックまたは選択ボタンで反映）",
                $"字典收錄數：{total:N0}筆 ／ 顯示：{results.Count:N0}筆（雙擊或按選取鍵套用）",
                $"词典收录数：{total:N0}条 ／ 显示：{results.Count:N0}条（双击或按选择键应用）",
                $"Catalog Total: {total:N0} / Showing: {results.Count:N0} (Double-click or press Select)");
        }

        private void CommitSelection()
        {
            if (_dgv.SelectedRows.Count == 0)
            {
                // With an empty grid or no selection, nothing happens and the dialog stays open.
                return;
            }

            // The as-cast yields null for a row whose Tag is not a JanCatalogEntry. The property
            // is set before the check, so in that case it ends up null and the dialog stays open.
            SelectedEntry = _dgv.SelectedRows[0].Tag as JanCatalogEntry;
            if (SelectedEntry == null)
            {
                return;
            }

            this.DialogResult = DialogResult.OK;
            this.Close();
        }

        /// <summary>
        /// Gives every button the same look: flat with no border, bold font, hand cursor and a
        /// ButtonEx CornerRadius of 18. Only the text, position, size and colors differ.
        /// </summary>
        private static ButtonEx MakeBtn(string text, Point loc, Size size, Color back, Color fore)
        {
            return new ButtonEx
            {
                Text = text,
                Location = loc,
                Size = size,
                BackColor = back,
                ForeColor = fore,
                CornerRadius = 18,
                FlatStyle = FlatStyle.Flat,
                Font = new Font("Yu Gothic UI", 10.5F, FontStyle.Bold),
                Cursor = Cursors.Hand,
                UseVisualStyleBackColor = false,
                FlatAppearance = { BorderSize = 0 }
            };
        }

        /// <summary>
        /// Each column is read-only and cannot be sorted, so rows stay in the order Search returned
        /// them. Cell text gets 6 pixels of padding on the left and right.
        /// </summary>
        private static DataGridViewTextBoxColumn MakeCol(string name, string header, int width, DataGridViewContentAlignment align)
        {
            return new DataGridViewTextBoxColumn
            {
                Name = name,
                HeaderText = header,
                Width = width,
                ReadOnly = true,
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
