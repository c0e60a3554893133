/*
 * Builds a borderless modal dialog that lets the user pick one of four display languages. The
 * constructor lays out a title, one button per language, a note and a cancel button. Clicking a
 * language button stores that language in SelectedLanguage and closes with OK. Cancel closes with
 * Cancel and leaves SelectedLanguage at the value passed in, so callers read it after ShowDialog
 * returns in either case.
 */
using System;
using System.Data.SQLite;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using ObtaFen.Net.Controls;

namespace ObtaFen.Net.Classes
{
    // ==========================================
    // 言語選択ダイアログ
    // ==========================================
    public class FormLanguagePicker : Form
    {
        public AppLanguage SelectedLanguage { get; private set; }

        public FormLanguagePicker(AppLanguage current)
        {
            this.SelectedLanguage = current;
            this.FormBorderStyle = FormBorderStyle.None;
            this.ControlBox = false;
            this.ShowInTaskbar = false;
            this.StartPosition = FormStartPosition.CenterParent;
            this.BackColor = Color.FromArgb(62, 68, 72);
            this.ClientSize = new Size(480, 500);

            Label title = new Label
            {
                Dock = DockStyle.Top, Height = 56,
                BackColor = Color.Black,
                ForeColor = Color.WhiteSmoke,
                Font = new Font("Segoe UI", 15F, FontStyle.Bold),
                Text = "Language / 表示言語 / 語言",
                TextAlign = ContentAlignment.MiddleCenter
            };
            this.Controls.Add(title);

            // Each tuple holds the language, its button label and the font family that label is
            // drawn in, so every label uses its own font rather than the form's.
            var items = new[]
            {
                Tuple.Create(AppLanguage.Ja,   "日本語 (Japanese)",       "メイリオ"),
                Tuple.Create(AppLanguage.ZhTw, "繁體中文 (注音 / 台灣)",  "Microsoft JhengHei UI"),
                Tuple.Create(AppLanguage.ZhCn, "简体中文 (拼音 / 中国)",  "Microsoft YaHei UI"),
                Tuple.Create(AppLanguage.En,   "English",                "Segoe UI")
            };
            // Buttons start below the 56-pixel title and step 78 pixels (68 high plus a 10-pixel
            // gap), giving tops of 74, 152, 230 and 308. The last one ends at 376, above the note
            // at 392.
            int y = 74;
            foreach (var it in items)
            {
                // The language passed in gets a check-mark prefix and a green background, so the
                // active choice stands out from the grey ones.
                bool cur = (it.Item1 == current);
                // Appends a marker only when AppLocalizer reports true for this language;
                // otherwise the label has no suffix.
                string iminote = AppLocalizer.IsInputLanguageInstalled(it.Item1) ? "  [IME OK]" : "";
                var b = new ButtonEx
                {
                    Text = (cur ? "✓  " : "") + it.Item2 + iminote,
                    Location = new Point(34, y),
                    Size = new Size(412, 68),
                    BackColor = cur ? Color.FromArgb(46, 134, 92) : Color.FromArgb(95, 102, 108),
                    ForeColor = Color.WhiteSmoke,
                    Font = new Font(it.Item3, 14F, FontStyle.Bold),
                    Cursor = Cursors.Hand,
                    UseVisualStyleBackColor = false
                };
                b.FlatAppearance.MouseDownBackColor = Color.FromArgb(70, 160, 115);
                // Copied into a local so each click handler keeps its own language value.
                AppLanguage picked = it.Item1;
                b.Click += (s, e) =>
                {
                    this.SelectedLanguage = picked;
                    // Setting DialogResult gives ShowDialog its return value; Close then ends the
                    // modal loop.
                    this.DialogResult = DialogResult.OK;
                    this.Close();
                };
                this.Controls.Add(b);
                y += 78;
            }

            Label note = new Label
            {
                Location = new Point(24, 392),
                Size = new Size(432, 36),
                ForeColor = Color.LightYellow,
                Font = new Font("Segoe UI", 9.5F, FontStyle.Regular),
                Text = "※ Windows IMEも自動連動（Win+Space / タッチ手書き切替可）",
                TextAlign = ContentAlignment.MiddleCenter
            };
            this.Controls.Add(note);

            var cancel = new ButtonEx
            {
                Text = "Cancel / 戻る",
                Location = new Point(150, 436),
                Size = new Size(180, 46),
                BackColor = Color.DimGray,
                ForeColor = Color.WhiteSmoke,
                Font = new Font("Segoe UI", 12.5F, FontStyle.Bold),
                Cursor = Cursors.Hand,
                UseVisualStyleBackColor = false
            };
            // Only DialogResult changes here, so SelectedLanguage still holds the constructor's
            // value.
            cancel.Click += (s, e) => { this.DialogResult = DialogResult.Cancel; this.Close(); };
            this.Controls.Add(cancel);

            Functions.RoundedCornersForm(this);
        }
    }
}
