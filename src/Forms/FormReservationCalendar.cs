/*
 * Shows one month of bookings on a till screen as two date grids, with days 1 to 16 on the left
 * and the rest on the right. Load and the month buttons always call GetReservationInfo before
 * CreateCalendar. CreateCalendar rebinds both grids, and ReDrawCalendarGrid then colours each row
 * and writes the booking text from the reservationDataTable that was just filled. Public holidays
 * come from a background fetch that starts once per process and is kept in static fields shared by
 * every instance. A tapped day opens the detail list, and a Yes result copies its check-in data
 * here and closes this form with OK.
 */
using System;
using System.Data;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using ObtaFen.Net.Classes;
using ObtaFen.Net.Classes.Controls;
using ObtaFen.Net.Controls;

namespace ObtaFen.Net.Forms
{
    public class FormReservationCalendar : Form
    {
        /// <summary>
        /// The check-in values are written only when the detail list returns Yes, together with
        /// CustomerInfo and CheckInCastStaffId; otherwise they keep these defaults.
        /// </summary>
        public int CheckInHeadCount { get; set; } = 1;
        public string CheckInCastStaffName { get; set; } = string.Empty;

        private DateTime selectMonth;        // 表示中の「月の1日」
        /// <summary>
        /// Holds the shown month's bookings. GetReservationInfo replaces it and SetReservationInfo
        /// filters it per day, so it must be reloaded before each CreateCalendar.
        /// </summary>
        private DataTable reservationDataTable;
        /// <summary>
        /// The business day as yyyyMMdd, set only in Load, so CellClick judges past days against
        /// the day the form opened even after the month changes.
        /// </summary>
        private string currentDate;

        /// <summary>
        /// Static, so the holiday fetch runs once per process and later forms reuse its result.
        /// cachedHolidays stays null until a finished or failed fetch is recorded.
        /// </summary>
        private static System.Threading.Tasks.Task<JpPublicHolidays.Holiday[]> holidaysTask;
        private static JpPublicHolidays.Holiday[] cachedHolidays;

        public FormReservationCalendar()
        {
            InitializeComponent();
            Functions.RoundedCornersForm(this);
            Initialize();
        }
        public FormCustomerSelect.CustomerInfo CustomerInfo { get; set; }
        public int CheckInCastStaffId { get; set; }
        private void FormReservationCalendar_Load(object sender, EventArgs e)
        {
            ItemMasterMigration.EnsureReservationTable();
            DateTime today = GetBusinessToday();
            selectMonth = new DateTime(today.Year, today.Month, 1);
            currentDate = today.ToString("yyyyMMdd");
            label1.Text = AppLocalizer.T(selectMonth.ToString("yyyy年MM月"));

            // Bookings must be loaded first, because CreateCalendar ends in ReDrawCalendarGrid,
            // which writes each day's booking text from reservationDataTable.
            GetReservationInfo();
            CreateCalendar();

            AppLocalizer.Apply(this);
        }

        private void ButtonLastMonth_Click(object sender, EventArgs e)
        {
            // AddMonths keeps day 1, so selectMonth stays the first of a month; reloading and
            // redrawing follow in the same order as Load.
            selectMonth = selectMonth.AddMonths(-1);
            label1.Text = AppLocalizer.T(selectMonth.ToString("yyyy年MM月"));

            GetReservationInfo();
            CreateCalendar();
        }

        private void ButtonNextMonth_Click(object sender, EventArgs e)
        {
            selectMonth = selectMonth.AddMonths(1);
            label1.Text = AppLocalizer.T(selectMonth.ToString("yyyy年MM月"));

            GetReservationInfo();
            CreateCalendar();
        }

        private void ButtonCancel_Click(object sender, EventArgs e)
        {
            this.Close();
        }

        /// <summary>
        /// Any selection is cleared at once, so a tapped row never stays highlighted over its day
        /// colours.
        /// </summary>
        private void DataGridView_SelectionChanged(object sender, EventArgs e)
        {
            ((DataGridView)sender).ClearSelection();
        }

        private void DataGridView_CellClick(object sender, DataGridViewCellEventArgs e)
        {
            // The header row and areas outside the columns report -1 here and carry no date.
            if (e.RowIndex < 0 || e.ColumnIndex < 0) return;

            var dgv = sender as DataGridView;
            if (dgv == null) return;

            // クリックされたのがどっち側か判定（左:1 / 右:2）
            var colName = dgv.Columns[e.ColumnIndex].Name.Contains("1") ? "CALENDAR_DATE1" : "CALENDAR_DATE2";
            // Each grid's column names end in its own suffix, so a name containing 1 means the
            // left grid, and the date and weekday of the same row are read from that grid.
            var weekdayCol = dgv.Columns[e.ColumnIndex].Name.Contains("1") ? "WEEKDAY1" : "WEEKDAY2";

            // CALENDAR_DATE holds SQLite's yyyy-MM-dd text, so dropping the dashes gives 8
            // characters; an empty or differently shaped value fails the length test and ends the
            // click.
            string rawDate = dgv.Rows[e.RowIndex].Cells[colName].Value?.ToString() ?? string.Empty;
            string selectedCalendarDate = rawDate.Replace("-", "");
            if (selectedCalendarDate.Length != 8) return;

            DateTime sel = DateTime.ParseExact(selectedCalendarDate, "yyyyMMdd", null);
            DateTime today = DateTime.ParseExact(currentDate, "yyyyMMdd", null);

            // The detail list is modal and is disposed by using. OK means bookings changed, so the
            // month is reloaded and then redrawn in the required order.
            using (var detailList = new FormReservationDetailList())
            {
                detailList.SelectDate = sel;
                // Compared with the load-time currentDate, so any day before it opens the list as
                // past.
                detailList.IsPastDate = (sel < today);
                detailList.LabelDate = $"{sel:yyyy年MM月dd日}" + 
                                       $"({dgv.Rows[e.RowIndex].Cells[weekdayCol].Value})";

                var r = detailList.ShowDialog(this);
                if (r == DialogResult.OK)
                {
                    GetReservationInfo();
                    CreateCalendar();
                }else if(r == DialogResult.Yes)
                {
                    // チェックインフォームへ遷移要求
                    CustomerInfo = detailList.CustomerInfo;
                    // All check-in values are copied before DialogResult is set, so they are
                    // already filled when this form reports OK.
                    CheckInHeadCount = detailList.CheckInHeadCount;
                    CheckInCastStaffId = detailList.CheckInCastStaffId;
                    CheckInCastStaffName = detailList.CheckInCastStaffName;
                    this.DialogResult = DialogResult.OK;
                    this.Close();
                    return;
                }
            }
        }

        #region 営業日取得
        /// <summary>
        /// Prefers CommonProperties.CurrentDate when it is exactly 8 characters and parses as
        /// yyyyMMdd; any other value, including empty, falls back to DateTime.Today. Both results
        /// are at midnight, which lets ReDrawCalendarGridRow compare days with ==.
        /// </summary>
        private static DateTime GetBusinessToday()
        {
            if (!string.IsNullOrEmpty(CommonProperties.CurrentDate)
                && CommonProperties.CurrentDate.Length == 8
                && DateTime.TryParseExact(CommonProperties.CurrentDate, "yyyyMMdd",
                    null, System.Globalization.DateTimeStyles.None, out var biz))
                return biz;

            return DateTime.Today;
        }
        #endregion

        #region 初期設定
        /// <summary>
        /// Runs from the constructor after InitializeComponent, so the 20-point styles set here
        /// replace the designer's 12-point styles, and both grids share the same style objects.
        /// CellClick is wired here, while SelectionChanged is wired in the designer. The holiday
        /// fetch starts before the first Load.
        /// </summary>
        private void Initialize()
        {
            Functions.EnableDoubleBuffering(DataGridView1);
            Functions.EnableDoubleBuffering(DataGridView2);
            DataGridView1.CellClick += DataGridView_CellClick;
            DataGridView2.CellClick += DataGridView_CellClick;


            StartHolidayFetchSafely();

            DataGridViewCellStyle cellStyle1 = new DataGridViewCellStyle
            {
                Alignment = DataGridViewContentAlignment.MiddleCenter,
                BackColor = Color.FromArgb(75, 75, 75),
                Font = new Font("メイリオ", 20, FontStyle.Bold, GraphicsUnit.Point, 128),
                ForeColor = Color.WhiteSmoke,
                SelectionBackColor = Color.FromArgb(75, 75, 75),
                SelectionForeColor = Color.WhiteSmoke,
                WrapMode = DataGridViewTriState.True,
            };
            DataGridView1.ColumnHeadersDefaultCellStyle = cellStyle1;
            DataGridView2.ColumnHeadersDefaultCellStyle = cellStyle1;

            DataGridViewCellStyle cellStyle2 = new DataGridViewCellStyle
            {
                Alignment = DataGridViewContentAlignment.MiddleLeft,
                BackColor = System.Drawing.SystemColors.Window,
                Font = new Font("メイリオ", 20, FontStyle.Bold, GraphicsUnit.Point, 128),
                ForeColor = Color.Black,
                SelectionBackColor = Color.Transparent,
                SelectionForeColor = System.Drawing.SystemColors.ControlText,
                WrapMode = DataGridViewTriState.False,
            };
            DataGridView1.DefaultCellStyle = cellStyle2;
            DataGridView2.DefaultCellStyle = cellStyle2;
        }
        #endregion

        #region カレンダー再描画
        /// <summary>
        /// Called after CreateCalendar rebinds both grids, so every row is new and carries no
        /// styles from an earlier month.
        /// </summary>
        private void ReDrawCalendarGrid()
        {
            var businessToday = GetBusinessToday();
            string todayDash = businessToday.ToString("yyyy-MM-dd");

            // The business day gets a 22-point row font only while its month is shown. Days 1 to
            // 16 sit in DataGridView1, matching the split in CreateCalendar, so day 17 is looked
            // up in DataGridView2.
            if (selectMonth.Year == businessToday.Year && selectMonth.Month == businessToday.Month)
            {
                DataGridViewEx grid = businessToday.Day <= 16 ? DataGridView1 : DataGridView2;
                var col = (businessToday.Day <= 16) ? "CALENDAR_DATE1" : "CALENDAR_DATE2";

                var row = grid.Rows
                    .Cast<DataGridViewRow>()
                    .FirstOrDefault(r => string.Equals(r.Cells[col].Value?.ToString(), todayDash, StringComparison.Ordinal));
                if (row != null)
                {
                    row.DefaultCellStyle.Font = new Font("メイリオ", 22, FontStyle.Bold, GraphicsUnit.Point, 128);
                }
            }

            // Row i of the bound table is row i of the grid because the columns are NotSortable.
            // The dashes are stripped so the colour, holiday and booking lookups all get yyyyMMdd.
            var table1 = DataGridView1.DataSource as DataTable;
            if (table1 != null)
            {
                for (int i = 0; i < table1.Rows.Count; i++)
                {
                    var dr = table1.Rows[i];
                    ReDrawCalendarGridRow(DataGridView1, i, dr["WEEKDAY_ID"].ToString().ToInt32(), dr["CALENDAR_DATE"].ToString().Replace("-", ""), 1, businessToday);
                }
                DataGridView1.Invalidate();
            }
            var table2 = DataGridView2.DataSource as DataTable;
            if (table2 != null)
            {
                for (int i = 0; i < table2.Rows.Count; i++)
                {
                    var dr = table2.Rows[i];
                    ReDrawCalendarGridRow(DataGridView2, i, dr["WEEKDAY_ID"].ToString().ToInt32(), dr["CALENDAR_DATE"].ToString().Replace("-", ""), 2, businessToday);
                }
                DataGridView2.Invalidate();
            }
        }

        /// <summary>
        /// Colour precedence is past days gray, then the business day pale yellow, then Sunday
        /// (WEEKDAY_ID 0) red and Saturday (6) blue. A public holiday then turns the row red, even
        /// on a Saturday, but holidays are not checked for past days or today. The suffix i picks
        /// this grid's CALENDAR_DATE and WEEKDAY column names.
        /// </summary>
        private void ReDrawCalendarGridRow(DataGridViewEx dgv, int index, int weekdayid, string date, int i, DateTime businessToday)
        {
            dgv.SuspendLayout();
            dgv.Rows[index].DefaultCellStyle.SelectionBackColor = Color.Transparent;

            var day = DateTime.ParseExact(date, "yyyyMMdd", null);
            bool isPast = day < businessToday;
            bool isToday = (day == businessToday);

            if (isPast)
            {
                dgv.Rows[index].DefaultCellStyle.BackColor = Color.FromArgb(205, 205, 205);
                dgv.Rows[index].DefaultCellStyle.SelectionBackColor = Color.FromArgb(205, 205, 205);
                dgv.Rows[index].Cells["CALENDAR_DATE" + i].Style.ForeColor = Color.DimGray;
                dgv.Rows[index].Cells["WEEKDAY" + i].Style.ForeColor = Color.DimGray;
            }
            else if (isToday)
            {
                dgv.Rows[index].DefaultCellStyle.BackColor = Color.FromArgb(255, 250, 220);
                dgv.Rows[index].DefaultCellStyle.SelectionBackColor = Color.FromArgb(255, 250, 220);
                dgv.Rows[index].Cells["CALENDAR_DATE" + i].Style.ForeColor = Color.DarkBlue;
                dgv.Rows[index].Cells["WEEKDAY" + i].Style.ForeColor = Color.DarkBlue;
            }
            else
            {
                switch (weekdayid)
                {
                    case 0:
                        dgv.Rows[index].DefaultCellStyle.BackColor = Color.LavenderBlush;
                        dgv.Rows[index].DefaultCellStyle.SelectionBackColor = Color.LavenderBlush;
                        dgv.Rows[index].Cells["CALENDAR_DATE" + i].Style.ForeColor = Color.Red;
                        dgv.Rows[index].Cells["WEEKDAY" + i].Style.ForeColor = Color.Red;
                        break;
                    case 6:
                        dgv.Rows[index].DefaultCellStyle.BackColor = Color.Lavender;
                        dgv.Rows[index].DefaultCellStyle.SelectionBackColor = Color.Lavender;
                        dgv.Rows[index].Cells["CALENDAR_DATE" + i].Style.ForeColor = Color.Blue;
                        dgv.Rows[index].Cells["WEEKDAY" + i].Style.ForeColor = Color.Blue;
                        break;
                }
                SetHoliDays(dgv, index, date, i);
            }

            // Bookings are written for every row, and isPast decides which statuses count.
            SetReservationInfo(dgv, index, date, i, isPast);
            dgv.ResumeLayout();
        }

        /// <summary>
        /// Builds one row per day of selectMonth and splits the rows over the grids. Every month
        /// has at least 28 days, so lastDayNumber is always 16 and the right grid gets 12 to 15
        /// rows, for example 15 for a 31-day month.
        /// </summary>
        private void CreateCalendar()
        {
            var first = new DateTime(selectMonth.Year, selectMonth.Month, 1);
            var last = first.AddMonths(1).AddDays(-1);

            var prms = new System.Collections.Generic.List<System.Data.SQLite.SQLiteParameter>
        {
            DataAccess.CreateParameter("@FIRST_DAY", first.ToString("yyyy-MM-dd")),
            DataAccess.CreateParameter("@LAST_DAY",  last.ToString("yyyy-MM-dd"))
        };

            // The recursive CTE starts at @FIRST_DAY and adds one day while the previous date is
            // below @LAST_DAY, so both ends are included. STRFTIME('%w') numbers Sunday 0 and
            // Saturday 6, the values ReDrawCalendarGridRow switches on.
            var allDays = DataAccess.Select(@"
                WITH RECURSIVE CALENDAR AS (
                    SELECT DATE(@FIRST_DAY) AS CALENDAR_DATE
                    UNION ALL
                    SELECT DATE(CALENDAR_DATE, '+1 DAY')
                    FROM CALENDAR
                    WHERE CALENDAR_DATE < DATE(@LAST_DAY)
                )
                SELECT STRFTIME('%w', CALENDAR_DATE) AS WEEKDAY_ID,
                       CALENDAR_DATE,
                       CASE STRFTIME('%w', CALENDAR_DATE)
                           WHEN '0' THEN '日'
                           WHEN '1' THEN '月'
                           WHEN '2' THEN '火'
                           WHEN '3' THEN '水'
                           WHEN '4' THEN '木'
                           WHEN '5' THEN '金'
                           WHEN '6' THEN '土'
                       END AS WEEKDAY
                FROM CALENDAR;", prms);

            // Clone copies only the column layout, so ImportRow fills two empty tables that share
            // the query's schema.
            var grid1Table = allDays.Clone();
            var grid2Table = allDays.Clone();

            int lastDayNumber = last.Day > 16 ? 16 : last.Day;

            for (int i = 0; i < allDays.Rows.Count; i++)
            {
                if (i < lastDayNumber)
                    grid1Table.ImportRow(allDays.Rows[i]);
                else
                    grid2Table.ImportRow(allDays.Rows[i]);
            }

            DataGridView1.DataSource = grid1Table;
            DataGridView2.DataSource = grid2Table;

            ReDrawCalendarGrid();
        }
        #endregion

        /// <summary>
        /// A date found in the holiday list recolours the row like a Sunday, stopping at the first
        /// match. While the fetch is still running, each call may wait up to 300 ms. An empty list
        /// leaves the weekday colours unchanged.
        /// </summary>
        private void SetHoliDays(DataGridView dgv, int index, string date, int i)
        {
            var hollydays = TryGetHolidaysSafely();
            if (hollydays == null || hollydays.Length == 0)
                return;

            foreach (var hollyday in hollydays)
            {
                if (hollyday.Date.ToString("yyyyMMdd").Equals(date, StringComparison.Ordinal))
                {
                    dgv.Rows[index].DefaultCellStyle.BackColor = Color.LavenderBlush;
                    dgv.Rows[index].DefaultCellStyle.SelectionBackColor = Color.LavenderBlush;
                    dgv.Rows[index].Cells["CALENDAR_DATE" + i].Style.ForeColor = Color.Red;
                    dgv.Rows[index].Cells["WEEKDAY" + i].Style.ForeColor = Color.Red;
                    return;
                }
            }
        }

        #region 予約情報取得
        private void GetReservationInfo()
        {
            // Both bounds are yyyyMMdd text for the first and last day of selectMonth, the same
            // format SetReservationInfo matches RESERVATION_DATE against. A null result becomes an
            // empty table, so later code can test Rows.Count.
            var startDate = new DateTime(selectMonth.Year, selectMonth.Month, 1).ToString("yyyyMMdd");
            var daysInMonth = DateTime.DaysInMonth(selectMonth.Year, selectMonth.Month); // 28〜31
            var endDate = new DateTime(selectMonth.Year, selectMonth.Month, daysInMonth).ToString("yyyyMMdd");

            reservationDataTable = DataAccess.Select(
                @"SELECT * FROM M_RESERVATION
          WHERE DELETE_FLG = 0
            AND RESERVATION_DATE BETWEEN @FIRST_DAY AND @LAST_DAY
          ORDER BY RESERVATION_DATE, START_TIME, RESERVATION_ID",
                new System.Collections.Generic.List<System.Data.SQLite.SQLiteParameter>
                {
            DataAccess.CreateParameter("@FIRST_DAY", startDate),
            DataAccess.CreateParameter("@LAST_DAY",  endDate),
                },
                CommonProperties.MasterDatabase) ?? new System.Data.DataTable();
        }

        /// <summary>セルに予約情報を表示（件数表示付き）</summary>
        private void SetReservationInfo(
     DataGridView dgv,
     int rowIndex,
     string date,
     int dayColumn,
     bool isPast)
        {
            if (reservationDataTable == null || reservationDataTable.Rows.Count == 0)
                return;

            // Past days count every booking whose status is not Arrived, while today and later
            // count only Reserved ones. OrderBy is stable, so bookings with equal time keys keep
            // the query's START_TIME and RESERVATION_ID order.
            var list = reservationDataTable.AsEnumerable()
                .Where(row =>
                {
                    if (!string.Equals(row["RESERVATION_DATE"]?.ToString(), date, StringComparison.Ordinal))
                        return false;

                    var status = Convert.ToInt32(row["STATUS"]);
                    return isPast ? (status != (int)ReservationStatus.Arrived)
                                  : (status == (int)ReservationStatus.Reserved);
                })
                .OrderBy(row => NormalizeTimeSortKey(row["START_TIME"]?.ToString()))
                .ToList();

            if (list.Count == 0)
            {
                return;
            }

            // Only the earliest booking is spelled out. PRIVATE_FLG 1 adds the end time and the 貸切
            // marker.
            var row0 = list[0];
            var isPrivate = Convert.ToInt32(row0["PRIVATE_FLG"]) == 1;
            var start = FormatTimeString(row0["START_TIME"]?.ToString());
            var end = FormatTimeString(row0["END_TIME"]?.ToString());
            var name = row0["CUSTOMER_NAME"]?.ToString() ?? string.Empty;
            var head = row0["HEADCOUNT"]?.ToString() ?? "1";
            // CAST_STAFF_NAME is read only when the query returned that column; without it, no
            // staff part is shown.
            var castName = reservationDataTable.Columns.Contains("CAST_STAFF_NAME")
                ? (row0["CAST_STAFF_NAME"]?.ToString() ?? string.Empty)
                : "";

            var castPart = string.IsNullOrWhiteSpace(castName) ? "" : $" [{castName}]";

            var text = isPrivate
                ? $"{start}～{end} 貸切 {name}様 {head}名{castPart}"
                : $"{start} {name}様 {head}名{castPart}";

            // The remaining bookings are only counted: with three matches the text ends in 他2件.
            if (list.Count > 1) text += $" 他{list.Count - 1}件";

            var dr = dgv.Rows[rowIndex].Cells["RESERVATION_CONTENT" + dayColumn];
            dr.Value = text;

            // Past days are always gray, whatever the booking type.
            dr.Style.ForeColor = isPast
                ? Color.DimGray
                : (isPrivate ? Color.Crimson : Color.DarkGreen);
            dr.Style.Alignment = DataGridViewContentAlignment.MiddleLeft;

            dr.Style.Font = new Font("メイリオ", 16, FontStyle.Bold, GraphicsUnit.Point, 128);
        }
        #endregion

        /// <summary>
        /// Starts the fetch only when there is neither a result nor a running task, so later forms
        /// reuse it. A failure inside the task yields an empty array, and a failure to start caches
        /// an empty array, so no later form tries again.
        /// </summary>
        private void StartHolidayFetchSafely()
        {
            if (cachedHolidays != null || holidaysTask != null) return;

            try
            {
                holidaysTask = System.Threading.Tasks.Task.Run(async () =>
                {
                    try
                    {
                        return await JpPublicHolidays.PublicHolidays
                            .Get()
                            .ConfigureAwait(false);
                    }
                    catch
                    {
                        return new JpPublicHolidays.Holiday[0];
                    }
                });
            }
            catch
            {
                cachedHolidays = new JpPublicHolidays.Holiday[0];
            }
        }

        // 最大300msだけ待つ
        private static JpPublicHolidays.Holiday[] TryGetHolidaysSafely()
        {
            // A cached array, even an empty one, is returned at once.
            if (cachedHolidays != null) return cachedHolidays;

            var t = holidaysTask;
            // With no task started, an empty array is returned without caching.
            if (t == null) return new JpPublicHolidays.Holiday[0];

            try
            {
                // A finished task is cached at once: its result, or an empty array if it faulted
                // or was cancelled.
                if (t.IsCompleted)
                {
                    cachedHolidays = (t.Status == System.Threading.Tasks.TaskStatus.RanToCompletion)
                        ? (t.Result ?? new JpPublicHolidays.Holiday[0])
                        : new JpPublicHolidays.Holiday[0];
                    return cachedHolidays;
                }

                // Otherwise the UI thread blocks for up to 300 ms. A task that finishes in time is
                // cached; if it does not, an uncached empty array is returned and the next call
                // waits again.
                if (t.Wait(300))
                {
                    cachedHolidays = (t.Status == System.Threading.Tasks.TaskStatus.RanToCompletion)
                        ? (t.Result ?? new JpPublicHolidays.Holiday[0])
                        : new JpPublicHolidays.Holiday[0];
                    return cachedHolidays;
                }
            }
            catch
            {
                // An exception from Wait or Result caches an empty array, so no further waits
                // happen.
                cachedHolidays = new JpPublicHolidays.Holiday[0];
            }

            return new JpPublicHolidays.Holiday[0];
        }

        /// <summary>
        /// Keys compare as strings, so keys of equal length order like times: 9:30 becomes 0930 and
        /// sorts before 1510. The 9999 fallback puts blank or digit-free times after any four-digit
        /// time.
        /// </summary>
        public static string NormalizeTimeSortKey(string input)
        {
            if (string.IsNullOrWhiteSpace(input))
                return "9999"; // null/空は最後に回す

            // 数字だけ抽出（":" や "." などを除去）
            var digits = new string(input.Where(char.IsDigit).ToArray());

            if (digits.Length == 0)
                return "9999"; // 数字が無いものは最後に回す

            // 4桁未満は先頭を0で埋めて4桁にそろえる
            return digits.PadLeft(4, '0'); // 例: "930" -> "0930", "1510" -> "1510"
        }

        /// <summary>
        /// Reads the digits as HHMM, so 830 gives hour 8 and minute 30, shown as 8:30, and 1900
        /// gives 19:00. Text with no digits fails TryParse and comes back trimmed.
        /// </summary>
        public static string FormatTimeString(string input)
        {
            if (string.IsNullOrWhiteSpace(input))
                return string.Empty;

            // 数字だけ抽出（例: "19:00" → "1900", "8.30" → "830"）
            var digitsOnly = new string(input.Where(char.IsDigit).ToArray());

            if (!int.TryParse(digitsOnly, out var value))
                return (input ?? string.Empty).Trim(); // 変換できなければ元文字列（TrimのみOK）

            // 100で割って時（0〜23）、余りで分（0〜59）
            int hour = value / 100;
            int minute = value % 100;

            return $"{hour}:{minute:D2}";
        }

        #region デザイナー
        /// <summary>
        /// components is disposed only when it has been created.
        /// </summary>
        private System.ComponentModel.IContainer components = null;
        private TitleBar TitleBar1;
        private ButtonEx ButtonLastMonth;
        private ButtonEx ButtonNextMonth;
        private Label label1;
        private ButtonEx ButtonCancel;
        private PanelEx PanelEx1;
        /// <summary>
        /// DataGridView1 is docked left and DataGridView2 right, each 923 px wide inside PanelEx1.
        /// </summary>
        private DataGridViewEx DataGridView1;
        private DataGridViewEx DataGridView2;
        private DataGridViewTextBoxColumn CALENDAR_DATE2;
        private DataGridViewTextBoxColumn WEEKDAY2;
        /// <summary>
        /// The calendar query has no RESERVATION_CONTENT column, so these cells hold only what
        /// SetReservationInfo writes. The hidden ENTER_DATETIME and EXIT_DATETIME columns have no
        /// query column either.
        /// </summary>
        private DataGridViewTextBoxColumn RESERVATION_CONTENT2;
        /// <summary>
        /// WEEKDAY_ID stays hidden, and ReDrawCalendarGrid reads the weekday from the bound table
        /// instead.
        /// </summary>
        private DataGridViewTextBoxColumn WEEKDAY_ID2;
        private DataGridViewTextBoxColumn ENTER_DATETIME2;
        private DataGridViewTextBoxColumn EXIT_DATETIME2;
        private DataGridViewTextBoxColumn CALENDAR_DATE1;
        private DataGridViewTextBoxColumn WEEKDAY1;
        private DataGridViewTextBoxColumn RESERVATION_CONTENT1;
        private DataGridViewTextBoxColumn WEEKDAY_ID1;
        private DataGridViewTextBoxColumn ENTER_DATETIME1;
        private DataGridViewTextBoxColumn EXIT_DATETIME1;

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Builds both grids with the same columns, binding CALENDAR_DATE, WEEKDAY and WEEKDAY_ID
        /// by DataPropertyName. The column names differ only by the 1 or 2 suffix that CellClick
        /// and the redraw code rely on. The 12-point styles set here are replaced in Initialize.
        /// </summary>
        private void InitializeComponent()
        {
            var headerStyle1 = new DataGridViewCellStyle();
            var defaultStyle1 = new DataGridViewCellStyle();
            var rowsStyle1 = new DataGridViewCellStyle();
            var dateStyle1 = new DataGridViewCellStyle();
            var weekdayStyle1 = new DataGridViewCellStyle();
            var contentStyle1 = new DataGridViewCellStyle();
            var headerStyle2 = new DataGridViewCellStyle();
            var defaultStyle2 = new DataGridViewCellStyle();
            var rowsStyle2 = new DataGridViewCellStyle();
            var dateStyle2 = new DataGridViewCellStyle();
            var weekdayStyle2 = new DataGridViewCellStyle();
            var contentStyle2 = new DataGridViewCellStyle();
            var resources = new System.ComponentModel.ComponentResourceManager(typeof(FormReservationCalendar));
            this.label1 = new Label();
            this.PanelEx1 = new PanelEx();
            this.DataGridView1 = new DataGridViewEx();
            this.CALENDAR_DATE1 = new DataGridViewTextBoxColumn();
            this.WEEKDAY1 = new DataGridViewTextBoxColumn();
            this.RESERVATION_CONTENT1 = new DataGridViewTextBoxColumn();
            this.WEEKDAY_ID1 = new DataGridViewTextBoxColumn();
            this.ENTER_DATETIME1 = new DataGridViewTextBoxColumn();
            this.EXIT_DATETIME1 = new DataGridViewTextBoxColumn();
            this.DataGridView2 = new DataGridViewEx();
            this.CALENDAR_DATE2 = new DataGridViewTextBoxColumn();
            this.WEEKDAY2 = new DataGridViewTextBoxColumn();
            this.RESERVATION_CONTENT2 = new DataGridViewTextBoxColumn();
            this.WEEKDAY_ID2 = new DataGridViewTextBoxColumn();
            this.ENTER_DATETIME2 = new DataGridViewTextBoxColumn();
            this.EXIT_DATETIME2 = new DataGridViewTextBoxColumn();
            this.ButtonCancel = new ButtonEx();
            this.ButtonNextMonth = new ButtonEx();
            this.ButtonLastMonth = new ButtonEx();
            this.TitleBar1 = new TitleBar();
            this.PanelEx1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)this.DataGridView1).BeginInit();
            ((System.ComponentModel.ISupportInitialize)this.DataGridView2).BeginInit();
            this.SuspendLayout();
            // 
            // label1
            // 
            this.label1.Font = new Font("メイリオ", 22F, FontStyle.Bold);
            this.label1.Location = new Point(803, 53);
            this.label1.Name = "label1";
            this.label1.Size = new Size(320, 55);
            this.label1.TabIndex = 3;
            this.label1.Text = "9999/99";
            this.label1.TextAlign = ContentAlignment.MiddleCenter;
            // 
            // PanelEx1
            // 
            this.PanelEx1.Controls.Add(this.DataGridView1);
            this.PanelEx1.Controls.Add(this.DataGridView2);
            this.PanelEx1.Location = new Point(40, 125);
            this.PanelEx1.Name = "PanelEx1";
            this.PanelEx1.Size = new Size(1846, 849);
            this.PanelEx1.TabIndex = 83;
            // 
            // DataGridView1
            // 
            this.DataGridView1.AllowUserToAddRows = false;
            this.DataGridView1.AllowUserToDeleteRows = false;
            this.DataGridView1.AllowUserToResizeColumns = false;
            this.DataGridView1.AllowUserToResizeRows = false;
            this.DataGridView1.BackgroundColor = Color.FromArgb(162, 172, 161);
            this.DataGridView1.BorderStyle = BorderStyle.None;
            this.DataGridView1.CellBorderStyle = DataGridViewCellBorderStyle.Sunken;
            headerStyle1.Alignment = DataGridViewContentAlignment.MiddleCenter;
            headerStyle1.BackColor = Color.FromArgb(75, 75, 75);
            headerStyle1.Font = new Font("メイリオ", 12F);
            headerStyle1.ForeColor = Color.WhiteSmoke;
            headerStyle1.SelectionBackColor = Color.FromArgb(75, 75, 75);
            headerStyle1.SelectionForeColor = Color.WhiteSmoke;
            headerStyle1.WrapMode = DataGridViewTriState.True;
            this.DataGridView1.ColumnHeadersDefaultCellStyle = headerStyle1;
            this.DataGridView1.ColumnHeadersHeight = 48;
            this.DataGridView1.ColumnHeadersHeightSizeMode = DataGridViewColumnHeadersHeightSizeMode.DisableResizing;
            this.DataGridView1.Columns.AddRange(new DataGridViewColumn[] {
                this.CALENDAR_DATE1,
                this.WEEKDAY1,
                this.RESERVATION_CONTENT1,
                this.WEEKDAY_ID1,
                this.ENTER_DATETIME1,
                this.EXIT_DATETIME1});
            defaultStyle1.Alignment = DataGridViewContentAlignment.MiddleLeft;
            defaultStyle1.BackColor = SystemColors.Window;
            defaultStyle1.Font = new Font("メイリオ", 12F);
            defaultStyle1.ForeColor = Color.Black;
            defaultStyle1.SelectionBackColor = Color.Transparent;
            defaultStyle1.SelectionForeColor = SystemColors.ControlText;
            defaultStyle1.WrapMode = DataGridViewTriState.False;
            this.DataGridView1.DefaultCellStyle = defaultStyle1;
            this.DataGridView1.Dock = DockStyle.Left;
            this.DataGridView1.EnableHeadersVisualStyles = false;
            this.DataGridView1.Location = new Point(0, 0);
            this.DataGridView1.MultiSelect = false;
            this.DataGridView1.Name = "DataGridView1";
            this.DataGridView1.RowHeadersVisible = false;
            rowsStyle1.BackColor = Color.WhiteSmoke;
            rowsStyle1.ForeColor = Color.Black;
            rowsStyle1.SelectionBackColor = Color.FromArgb(192, 192, 255);
            this.DataGridView1.RowsDefaultCellStyle = rowsStyle1;
            this.DataGridView1.RowTemplate.Height = 50;
            this.DataGridView1.SelectionMode = DataGridViewSelectionMode.FullRowSelect;
            this.DataGridView1.Size = new Size(923, 849);
            this.DataGridView1.TabIndex = 5;
            this.DataGridView1.SelectionChanged += new EventHandler(this.DataGridView_SelectionChanged);
            // 
            // CALENDAR_DATE1
            // 
            this.CALENDAR_DATE1.DataPropertyName = "CALENDAR_DATE";
            dateStyle1.Alignment = DataGridViewContentAlignment.MiddleCenter;
            this.CALENDAR_DATE1.DefaultCellStyle = dateStyle1;
            this.CALENDAR_DATE1.HeaderText = "日付";
            this.CALENDAR_DATE1.Name = "CALENDAR_DATE1";
            this.CALENDAR_DATE1.ReadOnly = true;
            this.CALENDAR_DATE1.Resizable = DataGridViewTriState.False;
            this.CALENDAR_DATE1.SortMode = DataGridViewColumnSortMode.NotSortable;
            this.CALENDAR_DATE1.Width = 270;
            // 
            // WEEKDAY1
            // 
            this.WEEKDAY1.DataPropertyName = "WEEKDAY";
            weekdayStyle1.Alignment = DataGridViewContentAlignment.MiddleCenter;
            this.WEEKDAY1.DefaultCellStyle = weekdayStyle1;
            this.WEEKDAY1.HeaderText = "曜日";
            this.WEEKDAY1.Name = "WEEKDAY1";
            this.WEEKDAY1.ReadOnly = true;
            this.WEEKDAY1.SortMode = DataGridViewColumnSortMode.NotSortable;
            this.WEEKDAY1.Width = 80;
            // 
            // RESERVATION_CONTENT1
            // 
            this.RESERVATION_CONTENT1.DataPropertyName = "RESERVATION_CONTENT";
            contentStyle1.Alignment = DataGridViewContentAlignment.MiddleCenter;
            contentStyle1.Format = "HH:mm";
            contentStyle1.NullValue = null;
            this.RESERVATION_CONTENT1.DefaultCellStyle = contentStyle1;
            this.RESERVATION_CONTENT1.HeaderText = "予約内容";
            this.RESERVATION_CONTENT1.Name = "RESERVATION_CONTENT1";
            this.RESERVATION_CONTENT1.ReadOnly = true;
            this.RESERVATION_CONTENT1.SortMode = DataGridViewColumnSortMode.NotSortable;
            this.RESERVATION_CONTENT1.Width = 573;
            // 
            // WEEKDAY_ID1
            // 
            this.WEEKDAY_ID1.DataPropertyName = "WEEKDAY_ID";
            this.WEEKDAY_ID1.HeaderText = "曜日ID";
            this.WEEKDAY_ID1.Name = "WEEKDAY_ID1";
            this.WEEKDAY_ID1.ReadOnly = true;
            this.WEEKDAY_ID1.Visible = false;
            // 
            // ENTER_DATETIME1
            // 
            this.ENTER_DATETIME1.DataPropertyName = "ENTER_DATETIME";
            this.ENTER_DATETIME1.HeaderText = "ENTER_DATETIME";
            this.ENTER_DATETIME1.Name = "ENTER_DATETIME1";
            this.ENTER_DATETIME1.Visible = false;
            // 
            // EXIT_DATETIME1
            // 
            this.EXIT_DATETIME1.DataPropertyName = "EXIT_DATETIME";
            this.EXIT_DATETIME1.HeaderText = "EXIT_DATETIME";
            this.EXIT_DATETIME1.Name = "EXIT_DATETIME1";
            this.EXIT_DATETIME1.Visible = false;
            // 
            // DataGridView2
            // 
            this.DataGridView2.AllowUserToAddRows = false;
            this.DataGridView2.AllowUserToDeleteRows = false;
            this.DataGridView2.AllowUserToResizeColumns = false;
            this.DataGridView2.AllowUserToResizeRows = false;
            this.DataGridView2.BackgroundColor = Color.FromArgb(162, 172, 161);
            this.DataGridView2.BorderStyle = BorderStyle.None;
            this.DataGridView2.CellBorderStyle = DataGridViewCellBorderStyle.Sunken;
            headerStyle2.Alignment = DataGridViewContentAlignment.MiddleCenter;
            headerStyle2.BackColor = Color.FromArgb(75, 75, 75);
            headerStyle2.Font = new Font("メイリオ", 12F);
            headerStyle2.ForeColor = Color.WhiteSmoke;
            headerStyle2.SelectionBackColor = Color.FromArgb(75, 75, 75);
            headerStyle2.SelectionForeColor = Color.WhiteSmoke;
            headerStyle2.WrapMode = DataGridViewTriState.True;
            this.DataGridView2.ColumnHeadersDefaultCellStyle = headerStyle2;
            this.DataGridView2.ColumnHeadersHeight = 48;
            this.DataGridView2.ColumnHeadersHeightSizeMode = DataGridViewColumnHeadersHeightSizeMode.DisableResizing;
            this.DataGridView2.Columns.AddRange(new DataGridViewColumn[] {
                this.CALENDAR_DATE2,
                this.WEEKDAY2,
                this.RESERVATION_CONTENT2,
                this.WEEKDAY_ID2,
                this.ENTER_DATETIME2,
                this.EXIT_DATETIME2});
            defaultStyle2.Alignment = DataGridViewContentAlignment.MiddleLeft;
            defaultStyle2.BackColor = SystemColors.Window;
            defaultStyle2.Font = new Font("メイリオ", 12F);
            defaultStyle2.ForeColor = Color.Black;
            defaultStyle2.SelectionBackColor = Color.Transparent;
            defaultStyle2.SelectionForeColor = SystemColors.ControlText;
            defaultStyle2.WrapMode = DataGridViewTriState.False;
            this.DataGridView2.DefaultCellStyle = defaultStyle2;
            this.DataGridView2.Dock = DockStyle.Right;
            this.DataGridView2.EnableHeadersVisualStyles = false;
            this.DataGridView2.Location = new Point(923, 0);
            this.DataGridView2.MultiSelect = false;
            this.DataGridView2.Name = "DataGridView2";
            this.DataGridView2.RowHeadersVisible = false;
            rowsStyle2.BackColor = Color.WhiteSmoke;
            rowsStyle2.ForeColor = Color.Black;
            rowsStyle2.SelectionBackColor = Color.FromArgb(192, 192, 255);
            this.DataGridView2.RowsDefaultCellStyle = rowsStyle2;
            this.DataGridView2.RowTemplate.Height = 50;
            this.DataGridView2.SelectionMode = DataGridViewSelectionMode.FullRowSelect;
            this.DataGridView2.Size = new Size(923, 849);
            this.DataGridView2.TabIndex = 6;
            this.DataGridView2.SelectionChanged += new EventHandler(this.DataGridView_SelectionChanged);
            // 
            // CALENDAR_DATE2
            // 
            this.CALENDAR_DATE2.DataPropertyName = "CALENDAR_DATE";
            dateStyle2.Alignment = DataGridViewContentAlignment.MiddleCenter;
            this.CALENDAR_DATE2.DefaultCellStyle = dateStyle2;
            this.CALENDAR_DATE2.HeaderText = "日付";
            this.CALENDAR_DATE2.Name = "CALENDAR_DATE2";
            this.CALENDAR_DATE2.ReadOnly = true;
            this.CALENDAR_DATE2.Resizable = DataGridViewTriState.False;
            this.CALENDAR_DATE2.SortMode = DataGridViewColumnSortMode.NotSortable;
            this.CALENDAR_DATE2.Width = 270;
            // 
            // WEEKDAY2
            // 
            this.WEEKDAY2.DataPropertyName = "WEEKDAY";
            weekdayStyle2.Alignment = DataGridViewContentAlignment.MiddleCenter;
            this.WEEKDAY2.DefaultCellStyle = weekdayStyle2;
            this.WEEKDAY2.HeaderText = "曜日";
            this.WEEKDAY2.Name = "WEEKDAY2";
            this.WEEKDAY2.ReadOnly = true;
            this.WEEKDAY2.SortMode = DataGridViewColumnSortMode.NotSortable;
            this.WEEKDAY2.Width = 80;
            // 
            // RESERVATION_CONTENT2
            // 
            this.RESERVATION_CONTENT2.DataPropertyName = "RESERVATION_CONTENT";
            contentStyle2.Alignment = DataGridViewContentAlignment.MiddleCenter;
            contentStyle2.Format = "HH:mm";
            contentStyle2.NullValue = null;
            this.RESERVATION_CONTENT2.DefaultCellStyle = contentStyle2;
            this.RESERVATION_CONTENT2.HeaderText = "予約内容";
            this.RESERVATION_CONTENT2.Name = "RESERVATION_CONTENT2";
            this.RESERVATION_CONTENT2.ReadOnly = true;
            this.RESERVATION_CONTENT2.SortMode = DataGridViewColumnSortMode.NotSortable;
            this.RESERVATION_CONTENT2.Width = 573;
            // 
            // WEEKDAY_ID2
            // 
            this.WEEKDAY_ID2.DataPropertyName = "WEEKDAY_ID";
            this.WEEKDAY_ID2.HeaderText = "曜日ID";
            this.WEEKDAY_ID2.Name = "WEEKDAY_ID2";
            this.WEEKDAY_ID2.ReadOnly = true;
            this.WEEKDAY_ID2.Visible = false;
            // 
            // ENTER_DATETIME2
            // 
            this.ENTER_DATETIME2.DataPropertyName = "ENTER_DATETIME";
            this.ENTER_DATETIME2.HeaderText = "ENTER_DATETIME";
            this.ENTER_DATETIME2.Name = "ENTER_DATETIME2";
            this.ENTER_DATETIME2.Visible = false;
            // 
            // EXIT_DATETIME2
            // 
            this.EXIT_DATETIME2.DataPropertyName = "EXIT_DATETIME";
            this.EXIT_DATETIME2.HeaderText = "EXIT_DATETIME";
            this.EXIT_DATETIME2.Name = "EXIT_DATETIME2";
            this.EXIT_DATETIME2.Visible = false;
            // 
            // ButtonCancel
            // 
            this.ButtonCancel.BackColor = Color.DimGray;
            this.ButtonCancel.FlatAppearance.BorderColor = Color.FromArgb(128, 128, 255);
            this.ButtonCancel.FlatAppearance.BorderSize = 0;
            this.ButtonCancel.FlatAppearance.MouseDownBackColor = Color.FromArgb(192, 192, 255);
            this.ButtonCancel.FlatStyle = FlatStyle.Flat;
            this.ButtonCancel.Font = new Font("メイリオ", 14.25F, FontStyle.Bold, GraphicsUnit.Point, 128);
            this.ButtonCancel.ForeColor = Color.WhiteSmoke;
            this.ButtonCancel.Image = (Image)resources.GetObject("ButtonCancel.Image");
            this.ButtonCancel.ImageAlign = ContentAlignment.TopCenter;
            this.ButtonCancel.Location = new Point(1682, 992);
            this.ButtonCancel.Name = "ButtonCancel";
            this.ButtonCancel.Size = new Size(200, 80);
            this.ButtonCancel.TabIndex = 82;
            this.ButtonCancel.Text = "戻 る";
            this.ButtonCancel.TextAlign = ContentAlignment.BottomCenter;
            this.ButtonCancel.UseVisualStyleBackColor = false;
            this.ButtonCancel.Click += new EventHandler(this.ButtonCancel_Click);
            // 
            // ButtonNextMonth
            // 
            this.ButtonNextMonth.BackColor = Color.DimGray;
            this.ButtonNextMonth.FlatAppearance.BorderSize = 0;
            this.ButtonNextMonth.FlatStyle = FlatStyle.Flat;
            this.ButtonNextMonth.Font = new Font("メイリオ", 22F, FontStyle.Bold);
            this.ButtonNextMonth.ForeColor = Color.WhiteSmoke;
            this.ButtonNextMonth.Location = new Point(1129, 53);
            this.ButtonNextMonth.Name = "ButtonNextMonth";
            this.ButtonNextMonth.Size = new Size(55, 55);
            this.ButtonNextMonth.TabIndex = 2;
            this.ButtonNextMonth.Text = "▶";
            this.ButtonNextMonth.UseVisualStyleBackColor = false;
            this.ButtonNextMonth.Click += new EventHandler(this.ButtonNextMonth_Click);
            // 
            // ButtonLastMonth
            // 
            this.ButtonLastMonth.BackColor = Color.DimGray;
            this.ButtonLastMonth.FlatAppearance.BorderSize = 0;
            this.ButtonLastMonth.FlatStyle = FlatStyle.Flat;
            this.ButtonLastMonth.Font = new Font("メイリオ", 22F, FontStyle.Bold);
            this.ButtonLastMonth.ForeColor = Color.WhiteSmoke;
            this.ButtonLastMonth.Location = new Point(742, 53);
            this.ButtonLastMonth.Name = "ButtonLastMonth";
            this.ButtonLastMonth.Size = new Size(55, 55);
            this.ButtonLastMonth.TabIndex = 1;
            this.ButtonLastMonth.Text = "◀";
            this.ButtonLastMonth.UseVisualStyleBackColor = false;
            this.ButtonLastMonth.Click += new EventHandler(this.ButtonLastMonth_Click);
            // 
            // TitleBar1
            // 
            this.TitleBar1.BackColor = Color.Black;
            this.TitleBar1.CloseVisible = false;
            this.TitleBar1.Dock = DockStyle.Top;
            this.TitleBar1.Icon = (Image)resources.GetObject("TitleBar1.Icon");
            this.TitleBar1.Location = new Point(0, 0);
            this.TitleBar1.Name = "TitleBar1";
            this.TitleBar1.Padding = new Padding(4, 0, 4, 0);
            this.TitleBar1.Size = new Size(1918, 40);
            this.TitleBar1.SwitchOn = false;
            this.TitleBar1.TabIndex = 0;
            this.TitleBar1.TilteColor = Color.Black;
            this.TitleBar1.TilteForeColor = Color.WhiteSmoke;
            this.TitleBar1.TimeVisible = true;
            this.TitleBar1.Title = "予約カレンダー";
            this.TitleBar1.ZoomVisible = false;
            // 
            // FormReservationCalendar
            // 
            this.AutoScaleMode = AutoScaleMode.None;
            this.BackColor = Color.FromArgb(181, 195, 187);
            this.ClientSize = new Size(1918, 1278);
            this.ControlBox = false;
            this.Controls.Add(this.PanelEx1);
            this.Controls.Add(this.ButtonCancel);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.ButtonNextMonth);
            this.Controls.Add(this.ButtonLastMonth);
            this.Controls.Add(this.TitleBar1);
            this.Font = new Font("メイリオ", 12F);
            this.FormBorderStyle = FormBorderStyle.FixedSingle;
            this.Margin = new Padding(5, 6, 5, 6);
            this.Name = "FormReservationCalendar";
            this.ShowInTaskbar = false;
            this.StartPosition = FormStartPosition.CenterScreen;
            this.Load += new EventHandler(this.FormReservationCalendar_Load);
            this.PanelEx1.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)this.DataGridView1).EndInit();
            ((System.ComponentModel.ISupportInitialize)this.DataGridView2).EndInit();
            this.ResumeLayout(false);
        }
        #endregion

    }
}
