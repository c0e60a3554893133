/*
 * Builds a fixed-layout modal dialog that edits one shift entry: start and end times sit in paired
 * hour and minute combo boxes, which the preset buttons and the LAST check box write to, and each
 * change re-runs UpdatePreview to show the span and its hours. The constructor creates all
 * controls, loads the initial values from the passed entry, and only then hooks the combo change
 * events and draws the preview once. Each action button sets DialogResult before closing: OK with
 * a new entry for confirm or day off, OK with null for clear, and Cancel without touching
 * ResultEntry. Callers read ResultEntry only after checking the result.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using ObtaFen.Net.Controls;
using ObtaFen.Net.Classes;

namespace ObtaFen.Net.Forms
{
    /// <summary>
    /// シフト表：時間帯入力ダイアログ
    /// </summary>
    public class FormShiftTimeDialog : Form
    {
        private ComboBox _cbStartHour;
        private ComboBox _cbStartMin;
        private ComboBox _cbEndHour;
        private ComboBox _cbEndMin;
        private CheckBox _chkLast;
        private CheckBox _chkDohan;
        private Label _lblHoursPreview;
        /// <summary>
        /// Fixed for the dialog's lifetime; it appears in the LAST check box text and is passed to
        /// CalcHours on every preview.
        /// </summary>
        private readonly string _shopCloseTime;

        /// <summary>
        /// Stays null unless confirm or day off sets it, so a null value with DialogResult.OK means
        /// clear, while with Cancel it means nothing was chosen.
        /// </summary>
        public ShiftTimeEntry ResultEntry { get; private set; }

        public FormShiftTimeDialog(string title, ShiftTimeEntry current, string shopCloseTime)
        {
            // A blank or whitespace close time falls back to "05:00", so the label and the hour
            // calculation always get a value.
            _shopCloseTime = string.IsNullOrWhiteSpace(shopCloseTime) ? "05:00" : shopCloseTime;
            FormBorderStyle = FormBorderStyle.FixedSingle;
            // Removes the title-bar buttons; every action button below sets DialogResult itself
            // before calling Close.
            ControlBox = false;
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterParent;
            BackColor = Color.FromArgb(173, 164, 156);
            ClientSize = new Size(760, 560);
            Font = new Font("メイリオ", 13F, FontStyle.Bold);

            // タイトル
            var lblTitle = new Label
            {
                Dock = DockStyle.Top,
                Height = 50,
                BackColor = Color.FromArgb(65, 72, 76),
                ForeColor = Color.WhiteSmoke,
                Font = new Font("メイリオ", 15F, FontStyle.Bold),
                Text = title,
                TextAlign = ContentAlignment.MiddleCenter,
            };
            Controls.Add(lblTitle);

            // === 出勤時刻 ===
            Controls.Add(new Label { Text = "■ 出勤時刻", Location = new Point(24, 62), Size = new Size(160, 34), ForeColor = Color.Black });
            _cbStartHour = CreateHourCombo(new Point(196, 60));
            Controls.Add(_cbStartHour);
            Controls.Add(new Label { Text = "時", Location = new Point(282, 62), Size = new Size(34, 34), TextAlign = ContentAlignment.MiddleLeft });
            _cbStartMin = CreateMinCombo(new Point(320, 60));
            Controls.Add(_cbStartMin);
            Controls.Add(new Label { Text = "分", Location = new Point(406, 62), Size = new Size(34, 34), TextAlign = ContentAlignment.MiddleLeft });

            // 時刻プリセットボタン（出勤）
            string[] startPresets = { "18:00", "19:00", "19:30", "20:00", "20:30", "21:00", "21:30", "22:00", "22:30", "23:00" };
            // Presets wrap once sx reaches 700: with a step of 144 from 24 a row holds x = 24,
            // 168, 312, 456, 600, and the sixth would land at 744, so the ten presets fill two
            // rows of five at y 108 and 158.
            int sx = 24;
            int sy = 108;
            foreach (var preset in startPresets)
            {
                if (sx >= 700) { sx = 24; sy += 50; }
                // Each click handler captures its own preset string.
                var p = preset;
                var btn = CreatePresetBtn(p, new Point(sx, sy), new Size(134, 42));
                btn.Click += (s, e) => { SetComboTime(_cbStartHour, _cbStartMin, p); UpdatePreview(); };
                Controls.Add(btn);
                sx += 144;
            }

            // === 退勤時刻 ===
            Controls.Add(new Label { Text = "■ 退勤時刻", Location = new Point(24, 216), Size = new Size(160, 34), ForeColor = Color.Black });
            _cbEndHour = CreateHourCombo(new Point(196, 214));
            Controls.Add(_cbEndHour);
            Controls.Add(new Label { Text = "時", Location = new Point(282, 216), Size = new Size(34, 34), TextAlign = ContentAlignment.MiddleLeft });
            _cbEndMin = CreateMinCombo(new Point(320, 214));
            Controls.Add(_cbEndMin);
            Controls.Add(new Label { Text = "分", Location = new Point(406, 216), Size = new Size(34, 34), TextAlign = ContentAlignment.MiddleLeft });

            _chkLast = new CheckBox
            {
                Text = "LAST（閉店 " + _shopCloseTime + "）",
                Location = new Point(458, 214),
                Size = new Size(270, 38),
                Font = new Font("メイリオ", 13F, FontStyle.Bold),
                ForeColor = Color.Black,
            };
            // The end combos are only disabled, not cleared, so unticking LAST brings back the end
            // time they held before.
            _chkLast.CheckedChanged += (s, e) =>
            {
                _cbEndHour.Enabled = !_chkLast.Checked;
                _cbEndMin.Enabled = !_chkLast.Checked;
                UpdatePreview();
            };
            Controls.Add(_chkLast);

            // 退勤時刻プリセットボタン
            string[] endPresets = { "23:00", "00:00", "01:00", "02:00", "03:00", "04:00", "05:00", "LAST" };
            // With a step of 180, a row holds x = 24, 204, 384, 564 before 744 wraps, so the eight
            // end presets form two rows of four at y 262 and 312.
            int ex = 24;
            int ey = 262;
            foreach (var preset in endPresets)
            {
                if (ex >= 700) { ex = 24; ey += 50; }
                var p = preset;
                var btn = CreatePresetBtn(p, new Point(ex, ey), new Size(170, 42));
                btn.Click += (s, e) =>
                {
                    // The LAST preset only ticks the box and leaves the end combos as they are;
                    // any other preset unticks it first, which re-enables the combos through the
                    // CheckedChanged handler.
                    if (p == "LAST")
                    {
                        _chkLast.Checked = true;
                    }
                    else
                    {
                        _chkLast.Checked = false;
                        SetComboTime(_cbEndHour, _cbEndMin, p);
                    }
                    UpdatePreview();
                };
                Controls.Add(btn);
                ex += 180;
            }

            // 同伴あり
            _chkDohan = new CheckBox
            {
                Text = "同伴あり",
                Location = new Point(24, 376),
                Size = new Size(180, 40),
                Font = new Font("メイリオ", 14F, FontStyle.Bold),
                ForeColor = Color.FromArgb(140, 50, 0),
            };
            Controls.Add(_chkDohan);

            _lblHoursPreview = new Label
            {
                Location = new Point(220, 374),
                Size = new Size(516, 44),
                BackColor = Color.White,
                BorderStyle = BorderStyle.FixedSingle,
                Font = new Font("メイリオ", 14F, FontStyle.Bold),
                ForeColor = Color.FromArgb(30, 90, 50),
                TextAlign = ContentAlignment.MiddleCenter,
            };
            Controls.Add(_lblHoursPreview);

            // 操作ボタン
            var btnOk = CreateActionBtn("確 定", new Point(24, 466), new Size(216, 66), Color.FromArgb(46, 117, 182));
            btnOk.Click += (s, e) =>
            {
                // Built from the two-digit item texts, for example "21" and "30" give "21:30";
                // SetComboTime has already made sure both combos hold a selection.
                string start = $"{_cbStartHour.SelectedItem}:{_cbStartMin.SelectedItem}";
                // With LAST ticked the end is the literal "LAST", so a confirmed entry can read
                // StartTime "21:30", EndTime "LAST" and, with 同伴あり ticked, ShiftText "同伴
                // 21:30-LAST".
                string end = _chkLast.Checked ? "LAST" : $"{_cbEndHour.SelectedItem}:{_cbEndMin.SelectedItem}";
                ResultEntry = new ShiftTimeEntry
                {
                    StartTime = start,
                    EndTime = end,
                    ShiftText = _chkDohan.Checked ? ("同伴 " + start + "-" + end) : (start + "-" + end),
                };
                DialogResult = DialogResult.OK;
                Close();
            };
            Controls.Add(btnOk);

            var btnOff = CreateActionBtn("休 にする", new Point(256, 466), new Size(150, 66), Color.FromArgb(110, 110, 110));
            btnOff.Click += (s, e) =>
            {
                // A day off stores empty start and end times with the text 休, and ignores the 同伴あり
                // box and the selected times.
                ResultEntry = new ShiftTimeEntry { StartTime = "", EndTime = "", ShiftText = "休" };
                DialogResult = DialogResult.OK;
                Close();
            };
            Controls.Add(btnOff);

            var btnClear = CreateActionBtn("消 去", new Point(422, 466), new Size(136, 66), Color.FromArgb(180, 70, 70));
            btnClear.Click += (s, e) =>
            {
                // Clear reports OK as well, so only the null ResultEntry tells it apart from
                // confirm or day off.
                ResultEntry = null;
                DialogResult = DialogResult.OK;
                Close();
            };
            Controls.Add(btnClear);

            var btnCancel = CreateActionBtn("キャンセル", new Point(574, 466), new Size(162, 66), Color.DimGray);
            btnCancel.Click += (s, e) => { DialogResult = DialogResult.Cancel; Close(); };
            Controls.Add(btnCancel);

            // 初期値
            SetComboTime(_cbStartHour, _cbStartMin, !string.IsNullOrWhiteSpace(current?.StartTime) ? current.StartTime : "20:00");
            // LAST is matched case-insensitively. The end combos are still set to 02:00, so
            // unticking LAST shows a usable time instead of an empty selection.
            if (current != null && string.Equals(current.EndTime, "LAST", StringComparison.OrdinalIgnoreCase))
            {
                SetComboTime(_cbEndHour, _cbEndMin, "02:00");
                _chkLast.Checked = true;
            }
            else if (current != null && !string.IsNullOrWhiteSpace(current.EndTime))
            {
                SetComboTime(_cbEndHour, _cbEndMin, current.EndTime);
                _chkLast.Checked = false;
            }
            else
            {
                // An entry without an end time, or no entry at all, opens with LAST ticked.
                SetComboTime(_cbEndHour, _cbEndMin, "02:00");
                _chkLast.Checked = true;
            }
            _chkDohan.Checked = current?.IsDohan == true;

            // Hooked only after the initial values are loaded, so loading them does not redraw the
            // preview for each combo; the call below draws it once.
            _cbStartHour.SelectedIndexChanged += (s, e) => UpdatePreview();
            _cbStartMin.SelectedIndexChanged += (s, e) => UpdatePreview();
            _cbEndHour.SelectedIndexChanged += (s, e) => UpdatePreview();
            _cbEndMin.SelectedIndexChanged += (s, e) => UpdatePreview();

            UpdatePreview();

            Functions.RoundedCornersForm(this);
        }

        private static ComboBox CreateHourCombo(Point loc)
        {
            var cb = new ComboBox
            {
                DropDownStyle = ComboBoxStyle.DropDownList,
                Location = loc,
                Size = new Size(80, 38),
                Font = new Font("メイリオ", 14F, FontStyle.Bold),
            };
            // Items run from "00" to "23", and SetComboTime selects by this same two-digit text,
            // so the two formats must stay in step.
            for (int i = 0; i < 24; i++) cb.Items.Add(i.ToString("00"));
            return cb;
        }

        private static ComboBox CreateMinCombo(Point loc)
        {
            var cb = new ComboBox
            {
                DropDownStyle = ComboBoxStyle.DropDownList,
                Location = loc,
                Size = new Size(80, 38),
                Font = new Font("メイリオ", 14F, FontStyle.Bold),
            };
            // Only quarter hours exist; SetComboTime rounds any other minute down to one of these.
            cb.Items.AddRange(new object[] { "00", "15", "30", "45" });
            return cb;
        }

        private static void SetComboTime(ComboBox cbH, ComboBox cbM, string hhmm)
        {
            if (ShiftTimeEntry.TryParseTimeOfDay(hhmm, out var ts))
            {
                string h = ts.Hours.ToString("00");
                // Rounds down to the quarter hour: 21:40 gives 40 / 15 = 2, then 2 × 15 = 30,
                // which selects "30".
                int mi = (ts.Minutes / 15) * 15;
                string m = mi.ToString("00");
                cbH.SelectedItem = h;
                cbM.SelectedItem = m;
            }
            // If parsing fails, these fill only empty combos with 20 and 00; a combo that already
            // had a selection keeps it, so a bad string leaves the earlier time in place.
            if (cbH.SelectedIndex < 0) cbH.SelectedItem = "20";
            if (cbM.SelectedIndex < 0) cbM.SelectedItem = "00";
        }

        private static Button CreatePresetBtn(string text, Point loc, Size size)
        {
            return new ButtonEx
            {
                Text = text,
                Location = loc,
                Size = size,
                BackColor = Color.FromArgb(245, 245, 248),
                ForeColor = Color.Black,
                FlatStyle = FlatStyle.Flat,
                Font = new Font("メイリオ", 12.5F, FontStyle.Bold),
                Cursor = Cursors.Hand,
                UseVisualStyleBackColor = false,
                FlatAppearance = { BorderSize = 0 },
            };
        }

        private static Button CreateActionBtn(string text, Point loc, Size size, Color bg)
        {
            return new ButtonEx
            {
                Text = text,
                Location = loc,
                Size = size,
                BackColor = bg,
                ForeColor = Color.White,
                FlatStyle = FlatStyle.Flat,
                Font = new Font("メイリオ", 14.5F, FontStyle.Bold),
                Cursor = Cursors.Hand,
                UseVisualStyleBackColor = false,
                FlatAppearance = { BorderSize = 0 },
            };
        }

        private void UpdatePreview()
        {
            // Skips the update while the start combos are still empty during construction.
            if (_cbStartHour.SelectedItem == null || _cbStartMin.SelectedItem == null) return;
            string start = $"{_cbStartHour.SelectedItem}:{_cbStartMin.SelectedItem}";
            string end = _chkLast.Checked ? "LAST" : $"{_cbEndHour.SelectedItem}:{_cbEndMin.SelectedItem}";
            var entry = new ShiftTimeEntry { StartTime = start, EndTime = end };
            // Hours come from CalcHours with the dialog's close time, so a LAST end is measured up
            // to that time.
            double h = entry.CalcHours(_shopCloseTime);
            // The "0.##" format shows at most two decimals and drops trailing zeros, so 6.5 prints
            // as "6.5" and 7.0 as "7".
            _lblHoursPreview.Text = AppLocalizer.T($"{start} ～ {end}\u3000（実働 {h:0.##} 時間）");
        }
    }
}
