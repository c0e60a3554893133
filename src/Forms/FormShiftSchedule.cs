/*
 * Builds and edits a monthly staff shift roster with one row per staff member and one column per
 * day, backed by the M_SHIFT table. LoadMonth reads the month's rows into the in-memory _cellData
 * dictionary, keyed "staffId_day", and rebuilds the grid. Cell clicks and the time dialog then
 * change only that dictionary, and RecalculateAndStyleGrid redraws every cell and total from it.
 * SaveShiftTimeEntries replaces the whole month in one transaction. ExportShiftExcel reads the
 * saved rows back from the database, not from the screen, so the screen saves any unsaved edits
 * before it exports.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SQLite;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using ObtaFen.Net.Classes;
using ObtaFen.Net.Controls;
using NPOI.HSSF.UserModel;
using NPOI.SS.UserModel;
using NPOI.SS.Util;
using NPOI.XSSF.UserModel;
using HorizontalAlignment = NPOI.SS.UserModel.HorizontalAlignment;

namespace ObtaFen.Net.Forms
{
    /// <summary>
    /// 月間シフト表の作成・編集フォーム（キャスト × 日）。
    ///
    /// 【操作方法】
    /// 画面上部のスタンプ（入力モード）を選んでから、下のシフト表のマスを
    /// クリックすると、選択中のシフト文字をそのマスへ入力/上書きできます。
    ///   例）「休」スタンプを選んで対象キャストの休みの日をクリック
    ///       →「20:00-LAST」スタンプを選んで出勤する日をクリック
    ///
    /// 保存：画面の「保存」ボタン、またはExcel出力時に保存されます。
    /// </summary>
    public class FormShiftSchedule : Form
    {
        /// <summary>
        /// Year and month shown on screen; LoadMonth sets them, and every day loop, key and query
        /// string is built from them.
        /// </summary>
        private int _year;
        private int _month;
        /// <summary>
        /// Set by any cell edit and cleared only by a successful load or save; month navigation,
        /// "今月" and "戻る" ask for confirmation while it is true.
        /// </summary>
        private bool _isDirty;
        /// <summary>
        /// True while LoadMonth rebuilds columns and rows, so cell click and double-click handlers
        /// ignore events raised during the rebuild; it is reset in a finally block.
        /// </summary>
        private bool _suppressEvents;

        /// <summary>「時間指定入力」スタンプ選択中は null（クリックで時間入力ダイアログを開く）。</summary>
        private Tuple<string, string, string> _activeStamp /* 出勤 / 退勤 / 表示文字 */;

        /// <summary>閉店時刻（M_SHOP.CLOSE_TIME）：LAST の退勤時刻計算に使用。</summary>
        private string _shopCloseTime = "05:00";

        /// <summary>
        /// Holds every stamp button so SelectStamp can recolour all of them whenever the active
        /// stamp changes.
        /// </summary>
        private readonly List<Button> _stampButtons = new List<Button>();

        /// <summary>
        /// Staff shown in the grid, in display order; each is an ID paired with the display name,
        /// which may carry a retired suffix. RecalculateAndStyleGrid reports the list's count as
        /// the number of staff.
        /// </summary>
        private readonly List<Tuple<int /* STAFF_ID */, string>> _staffRows =
            new List<Tuple<int, string>>();

        private Label _labelMonth;
        private DataGridView _grid;
        private Label _labelSummary;

        /// <summary>"STAFF_ID_DAY" → セルの時間選択値（保存時に M_SHIFT（START_TIME/END_TIME/SHIFT_TEXT）へ反映）</summary>
        private readonly Dictionary<string, ShiftTimeEntry> _cellData = new Dictionary<string, ShiftTimeEntry>();

        /// <summary>
        /// Indexed by (int)DayOfWeek, where Sunday is 0 in .NET, so the array must start with
        /// Sunday.
        /// </summary>
        private static readonly string[] DayOfWeekJa = { "日", "月", "火", "水", "木", "金", "土" };

        /// <summary>
        /// Starts on the current month. The data load waits for the Load event, after BuildUi has
        /// created every control that LoadMonth writes into.
        /// </summary>
        public FormShiftSchedule()
        {
            DateTime today = DateTime.Today;
            _year = today.Year;
            _month = today.Month;

            BuildUi();

            Functions.RoundedCornersForm(this);

            // The shift table is ensured before the first query. Localisation runs after LoadMonth
            // so that it also reaches the grid columns and labels the load has just built.
            Load += (s, e) =>
            {
                ItemMasterMigration.EnsureShiftTable("");
                LoadMonth(_year, _month);
                AppLocalizer.Apply(this);
            };

            // The on-screen keyboard is closed on every close path, including ones that bypass the
            // "戻る" button.
            FormClosing += (s, e) => TouchKeyboard.Close();
        }

        protected override CreateParams CreateParams
        {
            get
            {
                return base.CreateParams;
            }
        }

        #region UI構築

        /// <summary>
        /// Lays out the form with fixed pixel positions on a 1918×1278 client area; AutoScaleMode
        /// is None, so nothing is rescaled for DPI. The grid starts empty until LoadMonth fills it.
        /// </summary>
        private void BuildUi()
        {
            AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
            BackColor = Color.FromArgb(173, 164, 156);
            ClientSize = new Size(1918, 1278);
            ControlBox = false;
            FormBorderStyle = FormBorderStyle.FixedSingle;
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterScreen;
            Font = new Font("メイリオ", 11f);

            // ---- ヘッダー ----
            Label headerTitle = new Label
            {
                Dock = DockStyle.Top,
                Height = 44,
                BackColor = Color.Black,
                ForeColor = Color.WhiteSmoke,
                Font = new Font("メイリオ", 16f, FontStyle.Bold),
                Text = "  月間シフト表作成（出勤・退勤時間管理）",
                TextAlign = ContentAlignment.MiddleLeft
            };
            Controls.Add(headerTitle);

            // ---- 月ナビゲーション ----
            Button buttonPrev = CreateButton("◀ 前月", new Point(24, 58), new Size(126, 56), Color.DimGray, 13.5f);
            // Each navigation button goes through ConfirmDiscardIfDirty first, because loading a
            // month clears _cellData and would drop unsaved edits.
            buttonPrev.Click += (s, e) => NavigateMonth(-1);
            Controls.Add(buttonPrev);

            _labelMonth = new Label
            {
                Location = new Point(158, 58),
                Size = new Size(220, 56),
                BackColor = Color.FromArgb(65, 72, 76),
                ForeColor = Color.WhiteSmoke,
                Font = new Font("メイリオ", 17f, FontStyle.Bold),
                TextAlign = ContentAlignment.MiddleCenter
            };
            Controls.Add(_labelMonth);

            Button buttonNext = CreateButton("翌月 ▶", new Point(386, 58), new Size(126, 56), Color.DimGray, 13.5f);
            buttonNext.Click += (s, e) => NavigateMonth(1);
            Controls.Add(buttonNext);

            Button buttonToday = CreateButton("今 月", new Point(522, 58), new Size(96, 56),
                Color.FromArgb(95, 115, 130), 13f);
            buttonToday.Click += (s, e) =>
            {
                if (!ConfirmDiscardIfDirty()) return;
                LoadMonth(DateTime.Today.Year, DateTime.Today.Month);
            };
            Controls.Add(buttonToday);

            // ---- 右上アクション ----
            Button buttonSave = CreateButton("保 存", new Point(1224, 58), new Size(200, 56),
                Color.FromArgb(46, 117, 182), 15f);
            // Passing true shows a success or failure message; the export path calls the same
            // method with false and shows its own message instead.
            buttonSave.Click += (s, e) => SaveCurrentMonth(true);
            Controls.Add(buttonSave);

            Button buttonExport = CreateButton("Excel出力 (.xlsx)", new Point(1436, 58), new Size(242, 56),
                Color.FromArgb(46, 139, 87), 14f);
            // The export saves unsaved edits first, because the workbook is built from database
            // rows, not from the grid.
            buttonExport.Click += (s, e) => ExportCurrentMonthExcel();
            Controls.Add(buttonExport);

            Button buttonClose = CreateButton("戻 る", new Point(1690, 58), new Size(204, 56), Color.DimGray, 15f);
            // Returning early when the user declines keeps both the form and the keyboard open.
            buttonClose.Click += (s, e) =>
            {
                if (!ConfirmDiscardIfDirty()) return;
                TouchKeyboard.Close();
                Close();
            };
            Controls.Add(buttonClose);

            // ---- スタンプ（入力モード）パネル ----
            Panel stampPanel = new Panel
            {
                BackColor = Color.FromArgb(65, 72, 76),
                Location = new Point(24, 126),
                Size = new Size(1870, 62)
            };

            stampPanel.Controls.Add(new Label
            {
                Text = "入力モード：",
                Location = new Point(6, 0),
                Size = new Size(134, 62),
                Font = new Font("メイリオ", 12f, FontStyle.Bold),
                ForeColor = Color.WhiteSmoke,
                TextAlign = ContentAlignment.MiddleRight
            });

            // 表示文字, データ（出勤.退勤.表示文字）
            Tuple<string, Tuple<string, string, string>>[] stamps =
            {
                Tuple.Create("時間指定入力", (Tuple<string, string, string>)null),   // 特別：ダイアログを開く（null の場合はクリックでダイアログ）
                Tuple.Create("20:00-LAST", Tuple.Create("20:00", "LAST", "20:00-LAST")),
                Tuple.Create("20:00-01:00", Tuple.Create("20:00", "01:00", "20:00-01:00")),
                Tuple.Create("20:00-02:00", Tuple.Create("20:00", "02:00", "20:00-02:00")),
                Tuple.Create("21:00-LAST", Tuple.Create("21:00", "LAST", "21:00-LAST")),
                Tuple.Create("21:00-02:00", Tuple.Create("21:00", "02:00", "21:00-02:00")),
                Tuple.Create("22:00-LAST", Tuple.Create("22:00", "LAST", "22:00-LAST")),
                Tuple.Create("休", Tuple.Create("", "", "休")),                       // 特別：休み
                Tuple.Create("消去", Tuple.Create("", "", "")),                       // 特別：クリア
            };

            // Running x position inside the stamp panel; each button advances it by its width plus
            // an 8px gap.
            int sx = 148;
            // Button widths follow the rule in the comment above: the dialog stamp gets 150,
            // labels of 10 or more characters get 132, labels of 5 or more get 124, and shorter
            // ones get 74. For the list here that gives 150 + 6×132 + 2×74 plus nine 8px gaps,
            // leaving sx at 1310.
            foreach (Tuple<string, Tuple<string, string, string>> stamp in stamps)
            {
                // 固定ボタン幅は"時間指定入力"(150px) に合わせ、文字数に応じて少し狭く/広く調整する。
                int width = stamp.Item2 == null ? 150 : (stamp.Item1.Length >= 10 ? 132 : (stamp.Item1.Length >= 5 ? 124 : 74));

                // The Tag holds the stamp's start/end/text tuple, or null for the time-entry
                // stamp. SelectStamp reads it back to decide which button to highlight.
                ButtonEx b = new ButtonEx
                {
                    Text = stamp.Item1,
                    Tag = stamp.Item2,
                    Location = new Point(sx, 8),
                    Size = new Size(width, 46),
                    FlatStyle = FlatStyle.Flat,
                    Font = new Font("メイリオ", 10.5f, FontStyle.Bold),
                    Cursor = Cursors.Hand,
                    UseVisualStyleBackColor = false
                };
                b.FlatAppearance.BorderSize = 0;

                // Copied into a local inside the loop so each Click handler captures its own stamp
                // value.
                Tuple<string, string, string> stampVal = stamp.Item2;
                b.Click += (s, e) => SelectStamp(stampVal);

                _stampButtons.Add(b);
                stampPanel.Controls.Add(b);
                sx += width + 8;
            }

            // The hint label starts right after the last button. With sx at 1310 its width is 1864
            // − 1310 − 10 = 544, and it is never narrower than 220.
            stampPanel.Controls.Add(new Label
            {
                Text = "※「時間指定入力」で出勤・退勤時刻を細かく設定（ダブルクリックでも開けます）",
                Location = new Point(sx + 6, 0),
                Size = new Size(Math.Max(220, 1864 - sx - 10), 62),
                Font = new Font("メイリオ", 9.5f, FontStyle.Bold),
                ForeColor = Color.LightYellow,
                TextAlign = ContentAlignment.MiddleLeft
            });

            Controls.Add(stampPanel);

            // ---- グリッド（選んだスタンプで一括入力 / ダブルクリックで時間指定）----
            _grid = new DataGridView
            {
                Location = new Point(24, 198),
                Size = new Size(1870, 1004),
                AllowUserToAddRows = false,
                AllowUserToDeleteRows = false,
                AllowUserToResizeRows = false,
                AllowUserToResizeColumns = false,
                BackgroundColor = Color.FromArgb(147, 131, 120),
                BorderStyle = System.Windows.Forms.BorderStyle.None,
                ColumnHeadersHeight = 52,
                ColumnHeadersHeightSizeMode = DataGridViewColumnHeadersHeightSizeMode.DisableResizing,
                EnableHeadersVisualStyles = false,
                MultiSelect = false,
                ReadOnly = true,
                RowHeadersVisible = false,
                SelectionMode = DataGridViewSelectionMode.CellSelect
            };
            // Rows are 52px high so the wrapped two-line shift text fits inside one cell.
            _grid.RowTemplate.Height = 52;
            _grid.ColumnHeadersDefaultCellStyle = new DataGridViewCellStyle
            {
                Alignment = DataGridViewContentAlignment.MiddleCenter,
                BackColor = Color.FromArgb(75, 75, 75),
                Font = new Font("メイリオ", 9.5f, FontStyle.Bold),
                ForeColor = Color.WhiteSmoke,
                WrapMode = DataGridViewTriState.True
            };
            _grid.DefaultCellStyle = new DataGridViewCellStyle
            {
                Alignment = DataGridViewContentAlignment.MiddleCenter,
                Font = new Font("メイリオ", 8.25f, FontStyle.Bold),
                ForeColor = Color.Black,
                BackColor = Color.White,
                SelectionBackColor = Color.FromArgb(204, 224, 248),
                SelectionForeColor = Color.Black,
                WrapMode = DataGridViewTriState.True
            };
            // The grid repaints every cell's value and style on each edit, so double buffering
            // reduces flicker during those repaints.
            Functions.EnableDoubleBuffering(_grid);
            // The grid is ReadOnly, so all changes go through these two handlers and never through
            // in-place text editing.
            _grid.CellClick += Grid_CellClick;
            _grid.CellDoubleClick += Grid_CellDoubleClick;
            Controls.Add(_grid);

            // ---- サマリー ----
            _labelSummary = new Label
            {
                Location = new Point(24, 1212),
                Size = new Size(1870, 46),
                BackColor = Color.FromArgb(65, 72, 76),
                ForeColor = Color.WhiteSmoke,
                Font = new Font("メイリオ", 12.5f, FontStyle.Bold),
                TextAlign = ContentAlignment.MiddleLeft,
                Padding = new Padding(14, 0, 0, 0)
            };
            Controls.Add(_labelSummary);

            // Starts in time-entry mode with the first button highlighted, so a single click opens
            // the time dialog until another stamp is chosen.
            SelectStamp(null);
        }

        /// <summary>
        /// ButtonEx is used as a Button with the shared flat look; only text, position, size,
        /// colour and font size differ between callers.
        /// </summary>
        private static Button CreateButton(string text, Point loc, Size size, Color bg, float fontSize)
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

        /// <summary>
        /// Stores the chosen stamp and recolours every button; the selected one is orange with
        /// white text and the rest are light grey.
        /// </summary>
        private void SelectStamp(Tuple<string, string, string> value)
        {
            _activeStamp = value;

            foreach (Button b in _stampButtons)
            {
                Tuple<string, string, string> v = b.Tag as Tuple<string, string, string>;
                // Tuple.Equals compares element by element, so a button counts as selected when
                // its tuple has the same values. The null-null case selects the time-entry button.
                bool selected = (v == null && _activeStamp == null)
                                || (v != null && _activeStamp != null && v.Equals(_activeStamp));

                b.BackColor = selected ? Color.FromArgb(217, 119, 6) : Color.FromArgb(232, 236, 240);
                b.ForeColor = selected ? Color.White : Color.Black;
                b.FlatAppearance.BorderColor = selected ? Color.White : Color.Gray;
            }
        }

        #endregion

        #region 月ナビゲーション

        /// <summary>
        /// Month arithmetic is done with DateTime so that moving back from January or forward from
        /// December changes the year correctly.
        /// </summary>
        private void NavigateMonth(int delta)
        {
            if (!ConfirmDiscardIfDirty()) return;

            // Day 1 is always valid, so AddMonths never has to clamp a day that the target month
            // lacks.
            DateTime dt = new DateTime(_year, _month, 1).AddMonths(delta);
            LoadMonth(dt.Year, dt.Month);
        }

        /// <summary>
        /// Returns true when nothing is unsaved. Otherwise it returns true only when the user
        /// answers Yes, and the callers abort when it returns false.
        /// </summary>
        private bool ConfirmDiscardIfDirty()
        {
            if (!_isDirty) return true;
            return FormMessageBox.Show("変更内容が保存されていません。\n保存せずに移動してもよろしいですか？",
                MessageBoxIcon.Question) == DialogResult.Yes;
        }

        #endregion

        #region 読込

        /// <summary>
        /// Reads the first shop's closing time, trimmed. A blank value or any exception falls back
        /// to "05:00", so hour totals can still be calculated when M_SHOP is missing or empty.
        /// </summary>
        private static string LoadShopCloseTime(string dbname)
        {
            try
            {
                // Only the row with the lowest ID is used, even when M_SHOP holds several shops.
                string v = DataAccess.SelectOne("SELECT CLOSE_TIME FROM M_SHOP ORDER BY ID LIMIT 1", dbname);
                if (!string.IsNullOrWhiteSpace(v)) return v.Trim();
            }
            catch { }
            return "05:00";
        }

        /// <summary>
        /// Public and able to take a database name. An empty name resolves to the master database
        /// both for the shift table check and for every query below.
        /// </summary>
        public void LoadMonth(int year, int month, string dbname = "")
        {
            // The closing time is reloaded each time because LAST end times in the hour totals
            // depend on it.
            string db = string.IsNullOrEmpty(dbname) ? CommonProperties.MasterDatabase : dbname;
            ItemMasterMigration.EnsureShiftTable(db);
            _shopCloseTime = LoadShopCloseTime(db);

            // Everything below rebuilds the grid, so click events are muted until the finally
            // block restores them.
            _suppressEvents = true;
            try
            {
                _year = year;
                _month = month;

                // Four-digit year plus two-digit month, matching the YM key that
                // SaveShiftTimeEntries writes, so a month-3 value ends in "03".
                string ym = string.Format("{0:0000}{1:00}", _year, _month);
                _labelMonth.Text = string.Format("{0}年{1:00}月", _year, _month);

                // The month length drives the day columns, and through them the valid range of day
                // numbers read back from column names.
                int daysInMonth = DateTime.DaysInMonth(_year, _month);

                // ① この月のシフトを読み込む（時間・文字ともに M_SHIFT から）
                _cellData.Clear();
                // Collects staff with real content this month, meaning a start time or shift text.
                // It is used below to keep retired staff on the roster when they still have
                // shifts.
                HashSet<int> staffIdsWithShift = new HashSet<int>();

                // IFNULL turns missing times into empty strings, so a loaded entry never carries a
                // database null into the time comparisons.
                const string queryShift = "SELECT DAY, STAFF_ID, SHIFT_TEXT, IFNULL(START_TIME, '') AS START_TIME, IFNULL(END_TIME, '') AS END_TIME FROM M_SHIFT WHERE YM = @YM";
                List<SQLiteParameter> params1 = new List<SQLiteParameter>();
                params1.Add(DataAccess.CreateParameter("@YM", ym));
                DataTable dt = DataAccess.Select(queryShift, params1, db);
                foreach (DataRow row in dt.Rows)
                {
                    int day = Extensions.ToInt32(row["DAY"].ToString());
                    int staffId = Extensions.ToInt32(row["STAFF_ID"].ToString());

                    ShiftTimeEntry entry = new ShiftTimeEntry
                    {
                        Day = day,
                        StaffId = staffId,
                        StartTime = row["START_TIME"]?.ToString() ?? string.Empty,
                        EndTime = row["END_TIME"]?.ToString() ?? string.Empty,
                        ShiftText = row["SHIFT_TEXT"]?.ToString() ?? string.Empty,
                    };

                    // Keys are "staffId_day", for example "12_5" for staff 12 on day 5. A
                    // duplicate database row for the same cell overwrites the earlier one, so the
                    // last row read wins.
                    _cellData[string.Format("{0}_{1}", staffId, day)] = entry;

                    // An entry with only an end time, or with everything blank, is kept in
                    // _cellData but does not count as having a shift here.
                    if (!string.IsNullOrWhiteSpace(entry.StartTime) || !string.IsNullOrWhiteSpace(entry.ShiftText))
                        staffIdsWithShift.Add(staffId);
                }

                // ② キャスト一覧：在籍スタッフに加え、退職済みでも本月にシフト入力のあるスタッフは名簿に表示する
                _staffRows.Clear();
                // Sorting by DELETE_FLG puts active staff first and then flagged staff, each group
                // in ID order.
                DataTable dtStaff = DataAccess.Select("SELECT ID, NAME, IFNULL(DELETE_FLG, 0) AS DELETE_FLG FROM M_STAFF ORDER BY DELETE_FLG ASC, ID ASC", db);
                foreach (DataRow row in dtStaff.Rows)
                {
                    int id = Extensions.ToInt32(row["ID"].ToString());
                    int del = Extensions.ToInt32(row["DELETE_FLG"].ToString());
                    // A staff member with any non-zero flag is listed only if they have a shift
                    // this month. The retired suffix is added only when the flag is exactly 1.
                    if (del == 0 || staffIdsWithShift.Contains(id))
                        _staffRows.Add(Tuple.Create(id, del == 1 ? row["NAME"].ToString() + "（退職）" : row["NAME"].ToString()));
                }

                // ③ グリッド構築
                _grid.Columns.Clear();
                _grid.Rows.Clear();

                _grid.Columns.Add(new DataGridViewTextBoxColumn
                {
                    Name = "STAFF_NAME",
                    HeaderText = "キャスト名",
                    Width = 148,
                    Frozen = true,
                    SortMode = DataGridViewColumnSortMode.NotSortable,
                    DefaultCellStyle =
                    {
                        Alignment = DataGridViewContentAlignment.MiddleLeft,
                        Padding = new Padding(6, 0, 0, 0),
                        Font = new Font("メイリオ", 10.5f, FontStyle.Bold),
                        BackColor = Color.FromArgb(244, 244, 246)
                    }
                });

                // Spreads about 1572px across the days, but never below 46px. A 31-day month gives
                // 1572/31 = 50px per column and a 28-day month gives 56px.
                int dayColWidth = Math.Max(46, 1572 / daysInMonth);
                for (int d = 1; d <= daysInMonth; d++)
                {
                    DateTime dtCell = new DateTime(_year, _month, d);
                    string dow = DayOfWeekJa[(int)dtCell.DayOfWeek];

                    DataGridViewTextBoxColumn col = new DataGridViewTextBoxColumn
                    {
                        Name = "DAY_" + d,
                        HeaderText = string.Format("{0}\n({1})", d, dow),
                        Width = dayColWidth,
                        SortMode = DataGridViewColumnSortMode.NotSortable,
                    };

                    // Saturday and Sunday headers are coloured blue and red; body cells are
                    // coloured later by RecalculateAndStyleGrid.
                    if (dtCell.DayOfWeek == DayOfWeek.Saturday)
                        col.HeaderCell.Style.BackColor = Color.FromArgb(52, 101, 164);
                    else if (dtCell.DayOfWeek == DayOfWeek.Sunday)
                        col.HeaderCell.Style.BackColor = Color.FromArgb(175, 65, 65);

                    _grid.Columns.Add(col);
                }

                _grid.Columns.Add(new DataGridViewTextBoxColumn
                {
                    Name = "WORK_DAYS",
                    HeaderText = "出勤\n日数",
                    Width = 64,
                    SortMode = DataGridViewColumnSortMode.NotSortable,
                    DefaultCellStyle =
                    {
                        Alignment = DataGridViewContentAlignment.MiddleCenter,
                        Font = new Font("メイリオ", 9.5f, FontStyle.Bold),
                        BackColor = Color.FromArgb(236, 242, 248)
                    }
                });
                _grid.Columns.Add(new DataGridViewTextBoxColumn
                {
                    Name = "WORK_HOURS",
                    HeaderText = "合計\n時間",
                    Width = 76,
                    SortMode = DataGridViewColumnSortMode.NotSortable,
                    DefaultCellStyle =
                    {
                        Alignment = DataGridViewContentAlignment.MiddleCenter,
                        Font = new Font("メイリオ", 9.5f, FontStyle.Bold),
                        BackColor = Color.FromArgb(232, 244, 238)
                    }
                });

                // Each staff row's Tag holds the staff ID; the click handlers and
                // RecalculateAndStyleGrid read it to build the _cellData key.
                foreach (Tuple<int, string> staff in _staffRows)
                {
                    int rowIndex = _grid.Rows.Add();
                    DataGridViewRow row = _grid.Rows[rowIndex];
                    // A positive ID here is what lets a row pass the Tag > 0 check in the click
                    // handlers.
                    row.Tag = staff.Item1;
                    row.Cells["STAFF_NAME"].Value = staff.Item2;
                }

                // 出勤人数（集計）行
                int summaryRowIndex = _grid.Rows.Add();
                DataGridViewRow summaryRow = _grid.Rows[summaryRowIndex];
                // A Tag of -1 marks the totals row, so the click handlers skip it.
                // RecalculateAndStyleGrid treats the last row as this summary row, so it must be
                // added after all staff rows.
                summaryRow.Tag = -1;
                summaryRow.DefaultCellStyle.BackColor = Color.FromArgb(228, 234, 240);
                summaryRow.DefaultCellStyle.Font = new Font("メイリオ", 9.5f, FontStyle.Bold);
                summaryRow.Cells["STAFF_NAME"].Value = "出勤人数 合計";

                // Fills the cell values, colours and totals for the newly built grid from
                // _cellData.
                RecalculateAndStyleGrid();
                // Reset after the rebuild because the loaded data now matches the database.
                _isDirty = false;
            }
            finally
            {
                // Runs even if a query throws, so the grid does not stay unresponsive to clicks.
                _suppressEvents = false;
            }
        }

        #endregion

        #region セル操作（スタンプクリック／ダブルクリックで時間指定ダイアログ）

        /// <summary>
        /// In stamp mode, a click writes the active stamp into the clicked day cell, or removes the
        /// entry when clicked again. In time-entry mode, a click opens the dialog instead.
        /// </summary>
        private void Grid_CellClick(object sender, DataGridViewCellEventArgs e)
        {
            // Column 0 is the frozen name column and negative rows are headers, so neither can be
            // edited.
            if (_suppressEvents || e.RowIndex < 0 || e.ColumnIndex <= 0) return;

            DataGridViewRow row = _grid.Rows[e.RowIndex];
            // Skips the summary row, whose Tag is -1.
            if (row.Tag == null || (int)row.Tag <= 0) return;

            string colName = _grid.Columns[e.ColumnIndex].Name;
            if (!colName.StartsWith("DAY_")) return;

            int staffId = (int)row.Tag;
            // Day columns are named "DAY_" plus the day number, so taking the text from index 4
            // gives the day; "DAY_17" gives 17.
            int day = Extensions.ToInt32(colName.Substring(4));
            string staffName = row.Cells["STAFF_NAME"].Value?.ToString() ?? string.Empty;

            // A null active stamp means the time-entry button is selected.
            if (_activeStamp == null)
            {
                // 「時間指定入力」スタンプ選択中 → シングルクリックで時間入力ダイアログを開く
                OpenTimePickerForCell(staffId, staffName, day);
                return;
            }

            // A missing key leaves current null, which the condition below treats as an empty
            // cell.
            string key = string.Format("{0}_{1}", staffId, day);
            ShiftTimeEntry current;
            _cellData.TryGetValue(key, out current);

            // 既に同じ値なら消去（トグル）
            if (current != null &&
                current.StartTime == _activeStamp.Item1 &&
                current.EndTime == _activeStamp.Item2 &&
                current.ShiftText == _activeStamp.Item3 ||
                string.IsNullOrEmpty(_activeStamp.Item1) && string.IsNullOrEmpty(_activeStamp.Item3))
            {
                // Reached in two cases: clicking the same stamp a second time on a cell that
                // already holds all three of its values, or using the clear stamp, whose start and
                // text are both empty, which removes the entry on every click. The && parts bind
                // tighter than ||, which gives this grouping.
                _cellData.Remove(key);
            }
            else
            {
                // Any other stamp replaces whatever the cell held, including a custom time entry
                // from the dialog. The off stamp stores empty times with its text only.
                _cellData[key] = new ShiftTimeEntry
                {
                    Day = day,
                    StaffId = staffId,
                    StartTime = _activeStamp.Item1,
                    EndTime = _activeStamp.Item2,
                    ShiftText = _activeStamp.Item3
                };
            }

            // Marks the month unsaved, then recalculates so that totals, colours and the unsaved
            // note in the summary label update at once.
            _isDirty = true;
            RecalculateAndStyleGrid();
        }

        /// <summary>
        /// A double-click opens the time dialog in any stamp mode, with the same row and column
        /// checks as a single click.
        /// </summary>
        private void Grid_CellDoubleClick(object sender, DataGridViewCellEventArgs e)
        {
            if (_suppressEvents || e.RowIndex < 0 || e.ColumnIndex <= 0) return;

            DataGridViewRow row = _grid.Rows[e.RowIndex];
            if (row.Tag == null || (int)row.Tag <= 0) return;

            string colName = _grid.Columns[e.ColumnIndex].Name;
            if (!colName.StartsWith("DAY_")) return;

            int staffId = (int)row.Tag;
            int day = Extensions.ToInt32(colName.Substring(4));
            string staffName = row.Cells["STAFF_NAME"].Value?.ToString() ?? string.Empty;
            OpenTimePickerForCell(staffId, staffName, day);
        }

        /// <summary>
        /// Opens the time dialog prefilled with the cell's current entry, if any, and applies the
        /// result. Cancel leaves both the cell and the dirty flag unchanged.
        /// </summary>
        private void OpenTimePickerForCell(int staffId, string staffName, int day)
        {
            string key = string.Format("{0}_{1}", staffId, day);
            ShiftTimeEntry existing;
            _cellData.TryGetValue(key, out existing);

            // Built only to get the weekday for the dialog title; day is always within the current
            // month because it comes from a day column.
            DateTime d = new DateTime(_year, _month, day);
            string title = string.Format("{0}　{1}月{2}日({3}) シフト時間入力",
                staffName, _month, day, DayOfWeekJa[(int)d.DayOfWeek]);

            // The close time is passed to the dialog so it can work with LAST end times the same
            // way the hour totals do.
            using (FormShiftTimeDialog dlg = new FormShiftTimeDialog(title, existing, _shopCloseTime))
            {
                if (dlg.ShowDialog(this) == DialogResult.OK)
                {
                    // OK with no result entry means the user cleared the cell.
                    if (dlg.ResultEntry == null)
                    {
                        _cellData.Remove(key);
                    }
                    else
                    {
                        // Day and staff are set here from the clicked cell, so the stored entry
                        // always matches its dictionary key whatever the dialog returned.
                        dlg.ResultEntry.Day = day;
                        dlg.ResultEntry.StaffId = staffId;
                        _cellData[key] = dlg.ResultEntry;
                    }

                    _isDirty = true;
                    RecalculateAndStyleGrid();
                }
            }
        }

        /// <summary>出勤者数と出勤日数・合計時間集計、および各セルのスタイルを再計算する。</summary>
        private void RecalculateAndStyleGrid()
        {
            // Returns early while no month has been loaded; once LoadMonth runs, the grid holds at
            // least the summary row.
            if (_grid.Rows.Count == 0) return;

            int daysInMonth = DateTime.DaysInMonth(_year, _month);
            // Relies on the layout from LoadMonth: staff rows first, then the summary row last.
            int summaryRowIndex = _grid.Rows.Count - 1;
            // Index 0 is unused so that dayTotals[d] lines up with day d.
            int[] dayTotals = new int[daysInMonth + 1];
            int totalWorkDays = 0;
            double totalHours = 0;

            for (int r = 0; r < summaryRowIndex; r++)
            {
                DataGridViewRow row = _grid.Rows[r];
                // Every row above the summary row is a staff row whose Tag is an int ID, so this
                // cast holds for them.
                int staffId = (int)row.Tag;
                int rowDays = 0;
                double rowHours = 0;

                for (int d = 1; d <= daysInMonth; d++)
                {
                    DataGridViewCell cell = row.Cells["DAY_" + d];
                    ShiftTimeEntry entry;
                    _cellData.TryGetValue(string.Format("{0}_{1}", staffId, d), out entry);
                    DateTime dt = new DateTime(_year, _month, d);

                    // Only working entries add to the day count, the per-day headcount and the
                    // hours. Off and empty cells add nothing.
                    if (entry != null && entry.IsWorking)
                    {
                        rowDays++;
                        dayTotals[d]++;
                        totalWorkDays++;

                        double h = entry.CalcHours(_shopCloseTime);
                        rowHours += h;
                        totalHours += h;
                    }

                    // The cell text is rewritten on every recalculation from _cellData, so the
                    // grid never holds its own copy of the data.
                    cell.Value = entry != null ? entry.ToGridDisplay() : string.Empty;

                    // The checks run in order dohan, then off, then working, so an entry that is
                    // dohan gets the dohan colours even if it also counts as working.
                    if (entry != null && entry.IsDohan)
                    {
                        cell.Style.BackColor = Color.FromArgb(255, 232, 195);
                        cell.Style.ForeColor = Color.FromArgb(140, 60, 0);
                    }
                    else if (entry != null && entry.IsOff)
                    {
                        cell.Style.BackColor = Color.FromArgb(232, 232, 232);
                        cell.Style.ForeColor = Color.DimGray;
                    }
                    else if (entry != null && entry.IsWorking)
                    {
                        cell.Style.BackColor = Color.FromArgb(222, 245, 228);
                        cell.Style.ForeColor = Color.FromArgb(20, 85, 45);
                    }
                    else
                    {
                        // Empty cells fall back to a light weekend tint, so Saturdays and Sundays
                        // stay visible in empty rows.
                        cell.Style.ForeColor = Color.Black;
                        if (dt.DayOfWeek == DayOfWeek.Saturday)
                            cell.Style.BackColor = Color.FromArgb(236, 244, 255);
                        else if (dt.DayOfWeek == DayOfWeek.Sunday)
                            cell.Style.BackColor = Color.FromArgb(255, 238, 238);
                        else
                            cell.Style.BackColor = Color.White;
                    }
                }

                row.Cells["WORK_DAYS"].Value = string.Format("{0}日", rowDays);
                // The "0.#" format shows at most one decimal and drops a trailing zero, so 8.0
                // hours shows as "8h" and 7.5 as "7.5h".
                row.Cells["WORK_HOURS"].Value = string.Format("{0:0.#}h", rowHours);
            }

            // 集計行
            DataGridViewRow summaryRow = _grid.Rows[summaryRowIndex];
            // Each day's summary cell shows how many staff work that day.
            for (int d = 1; d <= daysInMonth; d++)
                summaryRow.Cells["DAY_" + d].Value = dayTotals[d].ToString();

            // The "延" total is the sum of all staff work days, which also equals the sum of the
            // per-day headcounts.
            summaryRow.Cells["WORK_DAYS"].Value = string.Format("{0}延", totalWorkDays);
            summaryRow.Cells["WORK_HOURS"].Value = string.Format("{0:0.#}h", totalHours);

            // The staff count includes retired staff shown because they have shifts. The
            // close-time note tells the reader what LAST was counted as when summing hours.
            _labelSummary.Text = AppLocalizer.T(string.Format("{0}年{1:00}月 シフト状況：対象スタッフ {2}名 ／ 延べ出勤 {3}人日 ／ 合計時間 {4:0.#}時間（LAST={5}換算）",
                _year, _month, _staffRows.Count, totalWorkDays, totalHours, _shopCloseTime)
                + (_isDirty ? "  （※未保存の変更あり）" : ""));
        }

        #endregion

        #region 保存

        /// <summary>
        /// Writes the current month's entries to the master database and returns whether the write
        /// succeeded. On success it clears the dirty flag and redraws the summary label.
        /// </summary>
        private bool SaveCurrentMonth(bool showMessage)
        {
            // The on-screen keyboard is closed before a message box can appear.
            TouchKeyboard.Close();
            string ym = string.Format("{0:0000}{1:00}", _year, _month);

            // Entries with neither a start time nor shift text are left out. Such a cell is
            // therefore stored as no row, and after a reload it is an empty cell.
            List<ShiftTimeEntry> entries = _cellData.Values
                .Where(e => !string.IsNullOrWhiteSpace(e.StartTime) || !string.IsNullOrWhiteSpace(e.ShiftText))
                .ToList();

            // The save always goes to the master database, whatever database name LoadMonth was
            // last given.
            bool ret = SaveShiftTimeEntries(CommonProperties.MasterDatabase, ym, entries);

            if (ret)
            {
                // The recalculation after clearing the flag removes the unsaved note from the
                // summary label.
                _isDirty = false;
                RecalculateAndStyleGrid();
                if (showMessage)
                    FormMessageBox.Show(string.Format("{0}年{1:00}月のシフト表を保存しました。", _year, _month),
                        MessageBoxIcon.Asterisk);
            }
            else if (showMessage)
            {
                FormMessageBox.Show("シフト表の保存に失敗しました。", MessageBoxIcon.Hand);
            }

            return ret;
        }

        /// <summary>
        /// Replaces every M_SHIFT row for the given YM with the supplied entries inside one
        /// transaction. Either the whole month is rewritten, or the delete and inserts are rolled
        /// back together.
        /// </summary>
        public static bool SaveShiftTimeEntries(string masterDbName, string ym, List<ShiftTimeEntry> entries)
        {
            // Makes sure the table exists before the DELETE, so the first save on a new database
            // does not fail.
            ItemMasterMigration.EnsureShiftTable(masterDbName);

            // The result of ExecuteTransaction is returned directly as the save result.
            return DataAccess.ExecuteTransaction((conn, tx) =>
            {
                // Deleting the month first makes the save a full replace, so cells removed on
                // screen also disappear from the database. An empty entry list leaves the month
                // with no rows.
                DataAccess.ExecuteInTransaction(conn, tx,
                    "DELETE FROM M_SHIFT WHERE YM = @YM",
                    new List<SQLiteParameter> { DataAccess.CreateParameter("@YM", ym) });

                // One INSERT per entry. The stored SHIFT_TEXT comes from ToCanonicalText rather
                // than the raw ShiftText, and a null time is written as an empty string.
                foreach (ShiftTimeEntry entry in entries)
                {
                    DataAccess.ExecuteInTransaction(conn, tx,
                        "INSERT INTO M_SHIFT (YM, DAY, STAFF_ID, SHIFT_TEXT, START_TIME, END_TIME, MEMO) VALUES (@YM, @DAY, @STAFF_ID, @SHIFT_TEXT, @START_TIME, @END_TIME, '')",
                        new List<SQLiteParameter>
                        {
                            DataAccess.CreateParameter("@YM", ym),
                            DataAccess.CreateParameter("@DAY", entry.Day),
                            DataAccess.CreateParameter("@STAFF_ID", entry.StaffId),
                            DataAccess.CreateParameter("@SHIFT_TEXT", entry.ToCanonicalText()),
                            DataAccess.CreateParameter("@START_TIME", entry.StartTime ?? string.Empty),
                            DataAccess.CreateParameter("@END_TIME", entry.EndTime ?? string.Empty)
                        });
                }
            }, masterDbName, true);
        }

        #endregion

        #region Excel出力

        /// <summary>
        /// Exports the shown month to a fixed file on the desktop, saving first if there are
        /// unsaved edits.
        /// </summary>
        private void ExportCurrentMonthExcel()
        {
            // Without this save, the workbook would show the last saved data and not the grid,
            // because ExportShiftExcel reads from the database.
            if (_isDirty)
            {
                if (!SaveCurrentMonth(false))
                {
                    FormMessageBox.Show("保存に失敗したためExcel出力を中止しました。", MessageBoxIcon.Hand);
                    return;
                }
            }

            try
            {
                // Files go into a "シフト表" folder on the current user's desktop, created on first
                // use.
                string exportFolder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.DesktopDirectory), "シフト表");
                if (!Directory.Exists(exportFolder))
                    Directory.CreateDirectory(exportFolder);

                // One file per month named by year and month. A repeat export of the same month
                // overwrites the earlier file, because the stream is opened with FileMode.Create.
                string path = Path.Combine(exportFolder, string.Format("シフト表_{0:0000}{1:00}.xlsx", _year, _month));

                // Any exception from the build or the file write is caught below, logged and shown
                // to the user.
                ExportShiftExcel(CommonProperties.MasterDatabase, _year, _month, path);

                FormMessageBox.Show("Excelシフト表を出力しました。\n" + path, MessageBoxIcon.Asterisk);
            }
            catch (Exception ex)
            {
                AppLogger.Error("シフト表Excel出力に失敗しました", ex);
                FormMessageBox.Show("Excel出力に失敗しました。\n" + ex.Message, MessageBoxIcon.Hand);
            }
        }

        /// <summary>
        /// 指定年月のシフト表を罫線・色付きの .xlsx としてExcel出力する。
        /// 色分けは次のとおり：出勤=緑／同伴=黄／休=グレー／土曜=青／日曜=赤／集計=水色。
        /// </summary>
        public static void ExportShiftExcel(string masterDbName, int year, int month, string outputPath)
        {
            // Reads the month from the database on its own and does not use any form state, so it
            // can be called without the form. The roster and totals follow the same rules as the
            // screen.
            ItemMasterMigration.EnsureShiftTable(masterDbName);

            string ym = string.Format("{0:0000}{1:00}", year, month);
            int daysInMonth = DateTime.DaysInMonth(year, month);
            // Hours here use the same close-time lookup and "05:00" fallback as the screen, so the
            // totals agree.
            string shopCloseTime = LoadShopCloseTime(masterDbName);
            // The shop name is used only in the title; a blank value is replaced with a generic
            // label.
            string shopName = DataAccess.SelectOne("SELECT NAME FROM M_SHOP ORDER BY ID LIMIT 1", masterDbName);
            if (string.IsNullOrWhiteSpace(shopName))
                shopName = "店舗";

            // この月のシフトを読み込む
            Dictionary<string, ShiftTimeEntry> cellData = new Dictionary<string, ShiftTimeEntry>();
            // The loading below mirrors LoadMonth: the same query, the "staffId_day" keys and the
            // rule that only start time or text counts as a shift.
            HashSet<int> staffIdsWithShift = new HashSet<int>();

            const string queryShift = "SELECT DAY, STAFF_ID, SHIFT_TEXT, IFNULL(START_TIME, '') AS START_TIME, IFNULL(END_TIME, '') AS END_TIME FROM M_SHIFT WHERE YM = @YM";
            List<SQLiteParameter> params1 = new List<SQLiteParameter>();
            params1.Add(DataAccess.CreateParameter("@YM", ym));
            DataTable tableShift = DataAccess.Select(queryShift, params1, masterDbName);
            foreach (DataRow row in tableShift.Rows)
            {
                int day = Extensions.ToInt32(row["DAY"].ToString());
                int staffId = Extensions.ToInt32(row["STAFF_ID"].ToString());

                ShiftTimeEntry entry = new ShiftTimeEntry
                {
                    Day = day,
                    StaffId = staffId,
                    StartTime = row["START_TIME"]?.ToString() ?? string.Empty,
                    EndTime = row["END_TIME"]?.ToString() ?? string.Empty,
                    ShiftText = row["SHIFT_TEXT"]?.ToString() ?? string.Empty,
                };

                cellData[string.Format("{0}_{1}", staffId, day)] = entry;

                if (!string.IsNullOrWhiteSpace(entry.StartTime) || !string.IsNullOrWhiteSpace(entry.ShiftText))
                    staffIdsWithShift.Add(staffId);
            }

            // キャスト一覧（退職済みでも本月にシフト入力のあるスタッフは含める）
            List<Tuple<int, string>> staffRows = new List<Tuple<int, string>>();
            // Same roster rule as the screen: active staff first, and flagged staff only when they
            // have a shift this month.
            DataTable dtStaff = DataAccess.Select("SELECT ID, NAME, IFNULL(DELETE_FLG, 0) AS DELETE_FLG FROM M_STAFF ORDER BY DELETE_FLG ASC, ID ASC", masterDbName);
            foreach (DataRow row in dtStaff.Rows)
            {
                int id = Extensions.ToInt32(row["ID"].ToString());
                int del = Extensions.ToInt32(row["DELETE_FLG"].ToString());
                if (del == 0 || staffIdsWithShift.Contains(id))
                    staffRows.Add(Tuple.Create(id, del == 1 ? row["NAME"].ToString() + "（退職）" : row["NAME"].ToString()));
            }

            // The .xlsx format is produced by NPOI's XSSF workbook, which matches the file
            // extension used by the caller.
            XSSFWorkbook workbook = new XSSFWorkbook();
            ISheet sheet = workbook.CreateSheet(string.Format("{0}年{1:00}月シフト", year, month));

            // Four fonts and a fixed set of styles are created once and reused for every cell, so
            // the workbook holds the same few styles however many staff or days there are.
            IFont titleFont = workbook.CreateFont();
            titleFont.FontName = "メイリオ";
            titleFont.FontHeightInPoints = 14;
            titleFont.IsBold = true;

            IFont headerFont = workbook.CreateFont();
            headerFont.FontName = "メイリオ";
            headerFont.FontHeightInPoints = 8.5;
            headerFont.IsBold = true;
            headerFont.Color = IndexedColors.White.Index;

            IFont dayFont = workbook.CreateFont();
            dayFont.FontName = "メイリオ";
            dayFont.FontHeightInPoints = 8;

            IFont metaFont = workbook.CreateFont();
            metaFont.FontName = "メイリオ";
            metaFont.FontHeightInPoints = 8;
            metaFont.IsBold = true;

            // The title style has no border or fill, unlike the grid styles built below.
            ICellStyle titleStyle = workbook.CreateCellStyle();
            titleStyle.SetFont(titleFont);
            titleStyle.VerticalAlignment = VerticalAlignment.Center;

            // Header, name, working, dohan, off, weekend and totals cells each get their own fill
            // colour from the indexed palette, matching the colours listed in the method summary.
            ICellStyle headerStyle = CreateBorderedStyle(workbook, headerFont, IndexedColors.Grey80Percent.Index, HorizontalAlignment.Center);
            ICellStyle headerSatStyle = CreateBorderedStyle(workbook, headerFont, IndexedColors.RoyalBlue.Index, HorizontalAlignment.Center);
            ICellStyle headerSunStyle = CreateBorderedStyle(workbook, headerFont, IndexedColors.DarkRed.Index, HorizontalAlignment.Center);
            ICellStyle staffNameStyle = CreateBorderedStyle(workbook, metaFont, IndexedColors.Grey25Percent.Index, HorizontalAlignment.Left);
            ICellStyle normalCellStyle = CreateBorderedStyle(workbook, dayFont, IndexedColors.White.Index, HorizontalAlignment.Center);
            ICellStyle dutyCellStyle = CreateBorderedStyle(workbook, metaFont, IndexedColors.LightGreen.Index, HorizontalAlignment.Center);
            ICellStyle dohanCellStyle = CreateBorderedStyle(workbook, metaFont, IndexedColors.LightYellow.Index, HorizontalAlignment.Center);
            ICellStyle leaveCellStyle = CreateBorderedStyle(workbook, dayFont, IndexedColors.Grey25Percent.Index, HorizontalAlignment.Center);
            ICellStyle satCellStyle = CreateBorderedStyle(workbook, dayFont, IndexedColors.PaleBlue.Index, HorizontalAlignment.Center);
            ICellStyle sunCellStyle = CreateBorderedStyle(workbook, dayFont, IndexedColors.Rose.Index, HorizontalAlignment.Center);
            ICellStyle metaValueStyle = CreateBorderedStyle(workbook, metaFont, IndexedColors.LightCornflowerBlue.Index, HorizontalAlignment.Center);

            // Sheet columns are 0 for names, 1 to daysInMonth for days, then work days and hours.
            // A 30-day month puts totals in columns 31 and 32.
            int summaryCol = daysInMonth + 1;
            int hoursCol = daysInMonth + 2;

            // Sheet rows are 0 for the title, 1 and 2 for day number and weekday headers, staff
            // from row 3, and the totals row last.
            IRow titleRow = sheet.CreateRow(0);
            titleRow.HeightInPoints = 28;
            ICell titleCell = titleRow.CreateCell(0);
            titleCell.SetCellValue(string.Format("{0}　{1}年{2}月 シフト表（出勤・退勤）", shopName, year, month));
            titleCell.CellStyle = titleStyle;
            // The title spans from column 0 to the hours column, the full table width.
            sheet.AddMergedRegion(new CellRangeAddress(0, 0, 0, hoursCol));

            // Day numbers and weekday names go in two header rows.
            IRow dayRow = sheet.CreateRow(1);
            dayRow.HeightInPoints = 19;
            IRow dayOfWeekRow = sheet.CreateRow(2);
            dayOfWeekRow.HeightInPoints = 17;

            ICell nameHeader = dayRow.CreateCell(0);
            nameHeader.SetCellValue("キャスト名");
            nameHeader.CellStyle = headerStyle;
            ICell nameHeaderSub = dayOfWeekRow.CreateCell(0);
            nameHeaderSub.SetCellValue("");
            nameHeaderSub.CellStyle = headerStyle;
            // The name header is merged down rows 1 and 2. The empty cell below still gets the
            // header style so its borders and fill are drawn.
            sheet.AddMergedRegion(new CellRangeAddress(1, 2, 0, 0));

            for (int day = 1; day <= daysInMonth; day++)
            {
                DateTime d = new DateTime(year, month, day);
                string dowStr = DayOfWeekJa[(int)d.DayOfWeek];
                // Weekend headers use blue or red fills, and the same style is applied to both the
                // day cell and the weekday cell.
                ICellStyle hStyle = d.DayOfWeek == DayOfWeek.Saturday ? headerSatStyle :
                    (d.DayOfWeek == DayOfWeek.Sunday ? headerSunStyle : headerStyle);

                ICell dayHeaderCell = dayRow.CreateCell(day);
                dayHeaderCell.SetCellValue(day);
                dayHeaderCell.CellStyle = hStyle;

                ICell dowHeaderCell = dayOfWeekRow.CreateCell(day);
                dowHeaderCell.SetCellValue(dowStr);
                dowHeaderCell.CellStyle = hStyle;
            }

            ICell summaryHeader = dayRow.CreateCell(summaryCol);
            summaryHeader.SetCellValue("出勤数");
            summaryHeader.CellStyle = headerStyle;
            ICell summaryHeaderSub = dayOfWeekRow.CreateCell(summaryCol);
            summaryHeaderSub.SetCellValue("");
            summaryHeaderSub.CellStyle = headerStyle;
            // The totals headers are merged the same way as the name header.
            sheet.AddMergedRegion(new CellRangeAddress(1, 2, summaryCol, summaryCol));

            ICell hoursHeader = dayRow.CreateCell(hoursCol);
            hoursHeader.SetCellValue("合計(h)");
            hoursHeader.CellStyle = headerStyle;
            ICell hoursHeaderSub = dayOfWeekRow.CreateCell(hoursCol);
            hoursHeaderSub.SetCellValue("");
            hoursHeaderSub.CellStyle = headerStyle;
            sheet.AddMergedRegion(new CellRangeAddress(1, 2, hoursCol, hoursCol));

            // Index 0 is unused so that dayTotals[day] lines up with the day column number.
            int[] dayTotals = new int[daysInMonth + 1];
            int totalWorkDays = 0;
            double totalHours = 0;

            // Staff rows start at 3, after the title and two header rows. After the loop, rowIndex
            // points to the row for the totals.
            int rowIndex = 3;
            foreach (Tuple<int, string> staff in staffRows)
            {
                IRow dataRow = sheet.CreateRow(rowIndex++);
                dataRow.HeightInPoints = 28;

                ICell nameCell = dataRow.CreateCell(0);
                nameCell.SetCellValue(staff.Item2);
                nameCell.CellStyle = staffNameStyle;

                int rowDays = 0;
                double rowHours = 0;
                for (int day = 1; day <= daysInMonth; day++)
                {
                    ShiftTimeEntry entry;
                    cellData.TryGetValue(string.Format("{0}_{1}", staff.Item1, day), out entry);

                    string cellText = entry != null ? entry.ToGridDisplay() : string.Empty;

                    ICell cell = dataRow.CreateCell(day);
                    cell.SetCellValue(cellText);

                    DateTime d = new DateTime(year, month, day);

                    // Dohan is checked first and counted as a working day with hours here
                    // explicitly, so a dohan entry is counted whether or not it also reports
                    // IsWorking.
                    if (entry != null && entry.IsDohan)
                    {
                        cell.CellStyle = dohanCellStyle;
                        rowDays++;
                        dayTotals[day]++;
                        totalWorkDays++;
                        double h = entry.CalcHours(shopCloseTime);
                        rowHours += h;
                        totalHours += h;
                    }
                    else if (entry != null && entry.IsWorking)
                    {
                        cell.CellStyle = dutyCellStyle;
                        rowDays++;
                        dayTotals[day]++;
                        totalWorkDays++;

                        double h = entry.CalcHours(shopCloseTime);
                        rowHours += h;
                        totalHours += h;
                    }
                    else if (entry != null && entry.IsOff)
                    {
                        // Off cells are styled only and add nothing to the counts.
                        cell.CellStyle = leaveCellStyle;
                    }
                    else
                    {
                        // Empty cells get the weekend fill on Saturdays and Sundays, and a plain
                        // white style otherwise.
                        if (d.DayOfWeek == DayOfWeek.Saturday)
                            cell.CellStyle = satCellStyle;
                        else if (d.DayOfWeek == DayOfWeek.Sunday)
                            cell.CellStyle = sunCellStyle;
                        else
                            cell.CellStyle = normalCellStyle;
                    }
                }

                // Totals are written as numbers, not text, so spreadsheet formulas can use them.
                ICell workDaysCell = dataRow.CreateCell(summaryCol);
                workDaysCell.SetCellValue(rowDays);
                workDaysCell.CellStyle = metaValueStyle;

                ICell workHoursCell = dataRow.CreateCell(hoursCol);
                // Rounded to one decimal; Math.Round uses banker's rounding, so a half-way value
                // can round differently than the grid's "0.#" text.
                workHoursCell.SetCellValue(Math.Round(rowHours, 1));
                workHoursCell.CellStyle = metaValueStyle;
            }

            // The totals row follows straight after the last staff row. With no staff, it lands at
            // row 3.
            IRow summaryRow = sheet.CreateRow(rowIndex);
            summaryRow.HeightInPoints = 24;
            ICell summaryLabel = summaryRow.CreateCell(0);
            summaryLabel.SetCellValue("出勤人数 合計");
            summaryLabel.CellStyle = metaValueStyle;

            for (int day = 1; day <= daysInMonth; day++)
            {
                ICell c = summaryRow.CreateCell(day);
                c.SetCellValue(dayTotals[day]);
                c.CellStyle = metaValueStyle;
            }

            ICell summaryTotalCell = summaryRow.CreateCell(summaryCol);
            summaryTotalCell.SetCellValue(totalWorkDays);
            summaryTotalCell.CellStyle = metaValueStyle;

            ICell summaryHoursCell = summaryRow.CreateCell(hoursCol);
            summaryHoursCell.SetCellValue(Math.Round(totalHours, 1));
            summaryHoursCell.CellStyle = metaValueStyle;

            // NPOI widths are in 1/256 of a character, so these give about 15 characters for
            // names, 7 per day, 8 for work days and 9 for hours.
            sheet.SetColumnWidth(0, 3840);
            for (int day = 1; day <= daysInMonth; day++)
                sheet.SetColumnWidth(day, 1792);
            sheet.SetColumnWidth(summaryCol, 2048);
            sheet.SetColumnWidth(hoursCol, 2304);


            // A4 1枚に収める（1ページ幅×1ページ高さ、横向き）
            sheet.FitToPage = true;
            // Landscape A4 because a month of day columns is wider than it is tall.
            sheet.PrintSetup.Landscape = true;
            // Paper size code 9 is A4 (NPOI's PaperSize enum counts one lower, for SetPaperSize).
            sheet.PrintSetup.PaperSize = 9; // A4

            // With FitToPage on, a width and height of 1 each scale the whole sheet onto a single
            // printed page.
            sheet.PrintSetup.FitWidth = (short)1;
            sheet.PrintSetup.FitHeight = (short)1;

            // Creates the target folder when it is missing, so callers other than the form can
            // pass any path. A bare file name has no folder part and is written to the current
            // directory.
            string folder = Path.GetDirectoryName(outputPath);
            if (!string.IsNullOrEmpty(folder) && !Directory.Exists(folder))
                Directory.CreateDirectory(folder);

            // The stream is closed by the using block before the workbook itself is closed.
            using (FileStream stream = new FileStream(outputPath, FileMode.Create, FileAccess.Write))
                workbook.Write(stream);

            // Releases the workbook after it has been written.
            workbook.Close();
        }

        /// <summary>
        /// シフト罫線付きスタイルを作成する（薄い格子線・色は "黒で細く囲む"）。
        /// </summary>
        private static ICellStyle CreateBorderedStyle(IWorkbook wb, IFont font, short fillColor, HorizontalAlignment align)
        {
            // Every grid cell gets thin borders on all four sides, vertical centring and wrapped
            // text; font, fill and horizontal alignment vary by caller.
            ICellStyle style = wb.CreateCellStyle();
            style.SetFont(font);
            style.Alignment = align;
            style.VerticalAlignment = VerticalAlignment.Center;
            style.WrapText = true;
            style.BorderTop = NPOI.SS.UserModel.BorderStyle.Thin;
            style.BorderBottom = NPOI.SS.UserModel.BorderStyle.Thin;
            style.BorderLeft = NPOI.SS.UserModel.BorderStyle.Thin;
            style.BorderRight = NPOI.SS.UserModel.BorderStyle.Thin;

            // A white fill is skipped altogether, so those cells have no fill pattern and show the
            // sheet background, which prints as white.
            if (fillColor != IndexedColors.White.Index)
            {
                style.FillForegroundColor = fillColor;
                style.FillPattern = FillPattern.SolidForeground;
            }

            return style;
        }
        #endregion
    }
}
