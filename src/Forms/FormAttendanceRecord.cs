/*
 * Tallies one month's attendance per staff member into a grid and exports a sheet per chosen staff
 * member. Picking a month rebuilds a DataTable from that month's T_ATTENDANCE_RECORD rows joined
 * to the M_STAFF list, then binds it to the grid. The table's STATE column is the one record of
 * who is selected: the checkbox column, the select/clear buttons, the summary label and the export
 * loop all read or write it. _suppressEvents stops the month combo from rebuilding the list while
 * the combo is being filled.
 */
using System;
using System.Data;
using System.Windows.Forms;
using ObtaFen.Net.Classes;

namespace ObtaFen.Net.Forms
{
    public partial class FormAttendanceRecord : Form
    {
        /// <summary>
        /// True only while CreateDateList fills the month combo, so its SelectedIndexChanged
        /// handler skips the rebuild during that time.
        /// </summary>
        private bool _suppressEvents;

        public FormAttendanceRecord()
        {
            InitializeComponent();
            Functions.RoundedCornersForm(this);
            // Runs after InitializeComponent because it restyles grid columns and fills controls
            // that the designer code creates.
            Initialize();
        }

        private void Initialize()
        {
            DataGridView1.AutoGenerateColumns = false;
            Functions.EnableDoubleBuffering(DataGridView1);

            DataGridView1.ColumnHeadersDefaultCellStyle = new DataGridViewCellStyle
            {
                Alignment = DataGridViewContentAlignment.MiddleCenter,
                BackColor = System.Drawing.Color.FromArgb(30, 58, 95),
                Font = new System.Drawing.Font("Yu Gothic UI", 11F, System.Drawing.FontStyle.Bold),
                ForeColor = System.Drawing.Color.White,
                SelectionBackColor = System.Drawing.Color.FromArgb(30, 58, 95),
                SelectionForeColor = System.Drawing.Color.White
            };

            DataGridView1.DefaultCellStyle = new DataGridViewCellStyle
            {
                Alignment = DataGridViewContentAlignment.MiddleLeft,
                BackColor = System.Drawing.Color.White,
                Font = new System.Drawing.Font("Yu Gothic UI", 11F, System.Drawing.FontStyle.Regular),
                ForeColor = System.Drawing.Color.FromArgb(15, 23, 42),
                SelectionBackColor = System.Drawing.Color.FromArgb(219, 234, 254),
                SelectionForeColor = System.Drawing.Color.FromArgb(15, 23, 42)
            };

            DataGridView1.AlternatingRowsDefaultCellStyle = new DataGridViewCellStyle
            {
                BackColor = System.Drawing.Color.FromArgb(248, 250, 252)
            };

            CheckedColumn.DefaultCellStyle = new DataGridViewCellStyle { Alignment = DataGridViewContentAlignment.MiddleCenter };
            ID.DefaultCellStyle = new DataGridViewCellStyle { Alignment = DataGridViewContentAlignment.MiddleCenter };
            STAFF_TYPE_TEXT.DefaultCellStyle = new DataGridViewCellStyle { Alignment = DataGridViewContentAlignment.MiddleCenter };
            WORK_DAYS.DefaultCellStyle = new DataGridViewCellStyle { Alignment = DataGridViewContentAlignment.MiddleRight, Padding = new System.Windows.Forms.Padding(0, 0, 12, 0) };
            WORK_HOURS.DefaultCellStyle = new DataGridViewCellStyle { Alignment = DataGridViewContentAlignment.MiddleRight, Padding = new System.Windows.Forms.Padding(0, 0, 12, 0) };

            // The combo must be filled before SetStaffList, which reads the selected month to pick
            // the database file.
            CreateDateList();

            // Binding resets per-row styles, so StyleRows runs again whenever binding completes,
            // not only right after SetStaffList.
            DataGridView1.DataBindingComplete += (s, e) => StyleRows();
            SetStaffList();
        }

        private void CreateDateList()
        {
            // Setting SelectedIndex below raises SelectedIndexChanged; with the flag set, the
            // handler returns, and Initialize loads the list itself once styling is wired. The
            // finally block clears the flag even if GetAvailableYearMonths throws.
            _suppressEvents = true;
            try
            {
                ComboBoxTargetMonth.Items.Clear();
                foreach (string ym in TaxReportExporter.GetAvailableYearMonths())
                {
                    // Each value is expected as yyyyMM and is shown as yyyy年MM月; a value shorter
                    // than six characters would make Substring throw.
                    ComboBoxTargetMonth.Items.Add($"{ym.Substring(0, 4)}年{ym.Substring(4, 2)}月");
                }
                if (ComboBoxTargetMonth.Items.Count > 0)
                {
                    // The first entry is preselected; with no entries nothing is selected and
                    // GetSelectedYm falls back to the current month.
                    ComboBoxTargetMonth.SelectedIndex = 0;
                }
            }
            finally
            {
                _suppressEvents = false;
            }
        }

        private string GetSelectedYm()
        {
            if (ComboBoxTargetMonth.SelectedItem == null)
            {
                return DateTime.Today.ToString("yyyyMM");
            }
            // Strips the 年 and 月 markers that CreateDateList added, turning yyyy年MM月 back into
            // yyyyMM.
            return ComboBoxTargetMonth.SelectedItem.ToString().Replace("年", string.Empty).Replace("月", string.Empty);
        }

        private void SetStaffList()
        {
            ItemMasterMigration.EnsureStaffBackColumns("");
            string ym = GetSelectedYm();
            // Attendance is stored in one database file per month, named from yyyyMM; if that file
            // is missing, every staff member shows zero days.
            string dbName = $"{ym}.db";
            System.Collections.Generic.Dictionary<int, int> days = new System.Collections.Generic.Dictionary<int, int>();
            System.Collections.Generic.Dictionary<int, double> hours = new System.Collections.Generic.Dictionary<int, double>();

            if (System.IO.File.Exists(Functions.GetDatabaseFilePath(dbName)))
            {
                try
                {
                    // IFNULL turns NULL columns into empty strings, so the blank checks below
                    // handle both cases.
                    string sql = "SELECT STAFF_ID, IFNULL(ENTER_TIME, '') AS ENTER_TIME, IFNULL(ENTER_DATETIME, '') AS ENT, IFNULL(EXIT_DATETIME, '') AS EXT, IFNULL(TOTAL, '') AS TOT FROM T_ATTENDANCE_RECORD WHERE SUBSTR(DATE, 1, 6) = @YM";
                    System.Collections.Generic.List<System.Data.SQLite.SQLiteParameter> ps = new System.Collections.Generic.List<System.Data.SQLite.SQLiteParameter>();
                    ps.Add(DataAccess.CreateParameter("@YM", ym));
                    DataTable recs = DataAccess.Select(sql, ps, dbName);

                    foreach (DataRow r in recs.Rows)
                    {
                        string enterTime = r["ENTER_TIME"]?.ToString() ?? string.Empty;
                        string enter = r["ENT"]?.ToString() ?? string.Empty;
                        string exit = r["EXT"]?.ToString() ?? string.Empty;
                        string total = r["TOT"]?.ToString() ?? string.Empty;

                        // A row counts only if it has an entry time, an entry datetime or a total;
                        // the exit time alone does not make it a work day.
                        if (string.IsNullOrWhiteSpace(enterTime) && string.IsNullOrWhiteSpace(enter) && string.IsNullOrWhiteSpace(total))
                        {
                            continue;
                        }

                        int sid = Convert.ToInt32(r["STAFF_ID"]);
                        // Each row that counts adds one day for its staff ID.
                        days[sid] = days.ContainsKey(sid) ? days[sid] + 1 : 1;

                        double h = 0;
                        // A total in h:mm form takes priority, e.g. "7:30" gives 7 + 30/60 = 7.5
                        // hours. If it contains a colon but fails to parse, the row adds 0 hours
                        // and the entry/exit times are not tried.
                        if (!string.IsNullOrWhiteSpace(total) && total.Contains(":"))
                        {
                            string[] parts = total.Trim().Split(':');
                            if (parts.Length >= 2 && int.TryParse(parts[0], out int hh) && int.TryParse(parts[1], out int mm))
                            {
                                h = Math.Max(0, hh + mm / 60.0);
                            }
                        }
                        else if (DateTime.TryParse(enter, out DateTime d1) && DateTime.TryParse(exit, out DateTime d2) && d2 > d1)
                        {
                            TimeSpan sp = d2 - d1;
                            h = sp.TotalHours;
                        }
                        hours[sid] = (hours.ContainsKey(sid) ? hours[sid] : 0) + h;
                    }
                }
                catch (Exception ex)
                {
                    FormMessageBox.Show($"出勤データの読み込みに失敗しました。表示される日数・時間は正しくない可能性があります。\n{ex.Message}", MessageBoxIcon.Error);
                }
            }

            // The staff master is read in a separate call from the monthly attendance query.
            // Records whose STAFF_ID has no undeleted M_STAFF row never appear in the grid.
            DataTable staffs = DataAccess.Select(
                "SELECT ID, NAME, IFNULL(REAL_NAME, '') AS REAL_NAME, IFNULL(STAFF_TYPE, 0) AS STAFF_TYPE, IFNULL(HOME_SHOP_NAME, '') AS HOME_SHOP_NAME FROM M_STAFF WHERE DELETE_FLG = 0 ORDER BY ID ASC", "");

            var dt = new DataTable();
            // STATE holds 1 or 0 to match the checkbox column's TrueValue and FalseValue;
            // STAFF_TYPE is kept but not shown, so StyleRows can read it.
            dt.Columns.Add("STATE", typeof(int));
            dt.Columns.Add("ID", typeof(int));
            dt.Columns.Add("NAME", typeof(string));
            dt.Columns.Add("REAL_NAME", typeof(string));
            dt.Columns.Add("STAFF_TYPE", typeof(int));
            dt.Columns.Add("STAFF_TYPE_TEXT", typeof(string));
            dt.Columns.Add("WORK_DAYS", typeof(int));
            dt.Columns.Add("WORK_HOURS_TEXT", typeof(string));

            foreach (DataRow s in staffs.Rows)
            {
                int sid = Convert.ToInt32(s["ID"]);
                int stype = Convert.ToInt32(s["STAFF_TYPE"]);
                string home = s["HOME_SHOP_NAME"]?.ToString() ?? string.Empty;
                // Type 1 is shown with its home shop name in parentheses, or with a fixed label
                // when none is stored; any other value is shown as the own-shop label.
                string typeText = stype == 1 ? (string.IsNullOrWhiteSpace(home) ? "応援（ヘルプ）" : "応援（" + home + "）") : "自店";
                int d = days.ContainsKey(sid) ? days[sid] : 0;
                // Hours are rounded to two places, so the grid shows, e.g., 12.5 as "12.50 h".
                double h = hours.ContainsKey(sid) ? Math.Round(hours[sid], 2) : 0;

                DataRow row = dt.NewRow();
                // Staff who worked at least one day start out selected; everyone else starts
                // unselected.
                row["STATE"] = d > 0 ? 1 : 0;
                row["ID"] = sid;
                row["NAME"] = s["NAME"]?.ToString() ?? string.Empty;
                row["REAL_NAME"] = s["REAL_NAME"]?.ToString() ?? string.Empty;
                row["STAFF_TYPE"] = stype;
                row["STAFF_TYPE_TEXT"] = typeText;
                row["WORK_DAYS"] = d;
                // Staff with no days show a dash instead of "0.00 h".
                row["WORK_HOURS_TEXT"] = d > 0 ? string.Format("{0:0.00} h", h) : "—";
                dt.Rows.Add(row);
            }

            DataGridView1.DataSource = dt;
            StyleRows();
            UpdateSelectionSummary();
        }

        private void StyleRows()
        {
            foreach (DataGridViewRow row in DataGridView1.Rows)
            {
                // Reads values from the bound DataRowView rather than the cells, because
                // STAFF_TYPE has no grid column.
                DataRowView dv = row.DataBoundItem as DataRowView;
                if (dv != null)
                {
                    int stype = Convert.ToInt32(dv["STAFF_TYPE"]);
                    int days = Convert.ToInt32(dv["WORK_DAYS"]);

                    if (stype == 1)
                    {
                        row.DefaultCellStyle.BackColor = System.Drawing.Color.FromArgb(245, 243, 255);
                        row.Cells["STAFF_TYPE_TEXT"].Style.ForeColor = System.Drawing.Color.FromArgb(109, 40, 217);
                        row.Cells["STAFF_TYPE_TEXT"].Style.SelectionForeColor = System.Drawing.Color.FromArgb(109, 40, 217);
                    }

                    if (days == 0)
                    {
                        row.Cells["WORK_DAYS"].Style.ForeColor = System.Drawing.Color.FromArgb(148, 163, 184);
                        // Cells are looked up by column Name; the WORK_HOURS column is bound to
                        // the WORK_HOURS_TEXT data field.
                        row.Cells["WORK_HOURS"].Style.ForeColor = System.Drawing.Color.FromArgb(148, 163, 184);
                    }
                    else
                    {
                        row.Cells["WORK_DAYS"].Style.ForeColor = System.Drawing.Color.FromArgb(21, 128, 61);
                        row.Cells["WORK_HOURS"].Style.ForeColor = System.Drawing.Color.FromArgb(15, 23, 42);
                    }
                }
            }
        }

        private void UpdateSelectionSummary()
        {
            // The count comes from the DataTable, not the grid, so a checkbox edit changes it only
            // after the edit is committed to the row.
            DataTable dt = DataGridView1.DataSource as DataTable;
            if (dt == null) return;

            if (CheckBoxExAll.Checked)
            {
                // In bulk mode the label shows every row in the table, although the export then
                // skips staff with zero days.
                LabelSelectionSummary.Text = $"出力対象：全員一括（全 {dt.Rows.Count} 名）";
                return;
            }

            int count = 0;
            foreach (DataRow r in dt.Rows)
            {
                if (Convert.ToInt32(r["STATE"]) == 1) count++;
            }
            LabelSelectionSummary.Text = $"選択中：{count} 名 / 全 {dt.Rows.Count} 名";
        }

        private void ComboBoxTargetMonth_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (_suppressEvents) return;
            SetStaffList();
        }

        private void CheckBoxExAll_CheckedChanged(object sender, EventArgs e)
        {
            UpdateSelectionSummary();
        }

        private void ButtonSelectAll_Click(object sender, EventArgs e)
        {
            SetAllRowsChecked(1);
        }

        private void ButtonClearAll_Click(object sender, EventArgs e)
        {
            SetAllRowsChecked(0);
        }

        private void SetAllRowsChecked(int state)
        {
            DataTable dt = DataGridView1.DataSource as DataTable;
            if (dt == null) return;

            foreach (DataRow r in dt.Rows)
            {
                // Writes STATE in the table directly, so no cell edit events fire; the summary is
                // updated explicitly below.
                r["STATE"] = state;
            }
            DataGridView1.Refresh();
            UpdateSelectionSummary();
        }

        private void DataGridView1_CurrentCellDirtyStateChanged(object sender, EventArgs e)
        {
            // A checkbox click first leaves the cell dirty without changing the row. Committing at
            // once pushes the value into STATE and raises CellValueChanged, so the summary follows
            // each click. Column 0 is CheckedColumn.
            if (DataGridView1.IsCurrentCellDirty && DataGridView1.CurrentCell != null && DataGridView1.CurrentCell.ColumnIndex == 0)
            {
                DataGridView1.CommitEdit(DataGridViewDataErrorContexts.Commit);
            }
        }

        private void DataGridView1_CellValueChanged(object sender, DataGridViewCellEventArgs e)
        {
            // Row index -1 is the header row.
            if (e.RowIndex < 0) return;
            UpdateSelectionSummary();
        }

        private void DataGridView1_CellContentClick(object sender, DataGridViewCellEventArgs e)
        {
            if (e.RowIndex < 0 || e.ColumnIndex != 0) return;
            DataGridView1.EndEdit();
            UpdateSelectionSummary();
        }

        private void ButtonExcel_Click(object sender, EventArgs e)
        {
            string ym = GetSelectedYm();

            DataTable dt = DataGridView1.DataSource as DataTable;
            if (dt == null || dt.Rows.Count == 0)
            {
                FormMessageBox.Show("出力対象スタッフがいません。", MessageBoxIcon.Exclamation);
                return;
            }

            bool allOut = CheckBoxExAll.Checked;
            int exported = 0;

            this.Cursor = Cursors.WaitCursor;
            WaitPanel1.Visible = true;
            // Forces a repaint so the wait panel and cursor appear before the export loop blocks
            // the UI thread.
            this.Refresh();

            try
            {
                for (int i = 0; i < dt.Rows.Count; i++)
                {
                    // In bulk mode every row is considered; otherwise only rows with STATE 1 are.
                    if (!allOut && Convert.ToInt32(dt.Rows[i]["STATE"]) != 1) continue;

                    int staffId = Convert.ToInt32(dt.Rows[i]["ID"]);
                    int days = Convert.ToInt32(dt.Rows[i]["WORK_DAYS"]);
                    // In bulk mode staff with no work days are skipped, while staff picked by hand
                    // are exported even with zero days.
                    if (allOut && days == 0) continue;
                    if (days <= 0 && allOut) continue;

                    // Called once per staff member, with the month as yyyyMM and the ID as a
                    // string.
                    Print.CreateAttendanceRecord(ym, staffId.ToString());
                    exported++;
                }
            }
            finally
            {
                // Runs even if an export throws, so the wait panel and cursor are always restored;
                // the exception still propagates and the result message is skipped.
                WaitPanel1.Visible = false;
                this.Cursor = Cursors.Default;
            }

            if (exported > 0)
            {
                FormMessageBox.Show($"A4出勤簿Excel（{exported}名分）を出力しました。", MessageBoxIcon.Information);
            }
            else
            {
                FormMessageBox.Show("対象月の出力対象データがありません。", MessageBoxIcon.Warning);
            }
        }

        private void ButtonCancel_Click(object sender, EventArgs e)
        {
            Close();
            Dispose();
        }
    }
}
