/*
 * Builds a borderless modal dialog that edits six integration settings. The constructor loads the
 * stored settings once, prefills a text box for each value, and stacks the rows downward from a
 * running y coordinate. Clicking save trims every box, writes all six values back in a single call
 * and closes with OK. Clicking cancel closes with Cancel and writes nothing.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using ObtaFen.Net.Classes;
using ObtaFen.Net.Controls;

namespace ObtaFen.Net.Forms
{
    /// <summary>Gemini OCR / Slack連携 接続設定画面</summary>
    internal class FormOcrSlackSettings : Form
    {
        /// <summary>
        /// These boxes are created in the constructor and read only by the save handler, so each
        /// one must be assigned before that handler can run.
        /// </summary>
        private TextBox _txtGemini, _txtSlackToken, _txtSlackCardCh, _txtSlackRecCh, _txtYahooClientId, _txtJanLookupAppId;

        public FormOcrSlackSettings()
        {
            string fontFam = AppLocalizer.GetFontFamilyName(AppLocalizer.CurrentLanguage);
            this.FormBorderStyle = FormBorderStyle.None;
            this.StartPosition = FormStartPosition.CenterParent;
            this.ShowInTaskbar = false;
            this.ClientSize = new Size(720, 560);
            this.BackColor = Color.FromArgb(245, 247, 250);
            this.Font = new Font(fontFam, 10f, FontStyle.Regular);
            Functions.RoundedCornersForm(this);

            Label topTitle = new Label { Dock = DockStyle.Top, Height = 50, BackColor = Color.FromArgb(15, 23, 42), ForeColor = Color.White, Font = new Font(fontFam, 13f, FontStyle.Bold), Text = "  OCR（Gemini AI） / Slack写真連携 / 公式JAN照会API 設定", TextAlign = ContentAlignment.MiddleLeft };
            this.Controls.Add(topTitle);

            // Settings are loaded before any box is created so that each box starts with its
            // stored value; AddTxt turns a null value into an empty box.
            var cur = SmartOcrManager.LoadSettings();
            // Rows start at 66, just below the 50-pixel title bar, and each row adds its own
            // height plus spacing to curY.
            int curY = 66;

            AddLbl("Gemini APIキー（任意）：", 20, curY, 220, fontFam);
            // The key and token boxes pass true to mask their text with the system password
            // character; the two channel ID boxes pass false and stay readable.
            _txtGemini = AddTxt(246, curY, 444, cur.GeminiApiKey, true); curY += 36;
            this.Controls.Add(new Label { Location = new Point(246, curY), Size = new Size(444, 34), Font = new Font(fontFam, 8.5f, FontStyle.Regular), ForeColor = Color.FromArgb(71, 85, 105), Text = "※ 未設定時は無料のWindows標準日本語OCRで完全オフライン動作します。" }); 
            curY += 40;

            AddLbl("Slack Bot Token：", 20, curY, 220, fontFam);
            _txtSlackToken = AddTxt(246, curY, 444, cur.SlackBotToken, true); curY += 42;

            AddLbl("名刺用 チャンネルID：", 20, curY, 220, fontFam);
            // Channel ID boxes are 220 wide, so the hint label placed at x 474 sits 8 pixels past
            // their right edge (246 + 220 = 466).
            _txtSlackCardCh = AddTxt(246, curY, 220, cur.SlackCardChannelId, false);
            this.Controls.Add(new Label { Location = new Point(474, curY+4), Size = new Size(216, 26), ForeColor = Color.Gray, Font = new Font(fontFam, 8.8f), Text = "例: C0123456789" }); curY += 42;

            AddLbl("領収書用 チャンネルID：", 20, curY, 220, fontFam);
            _txtSlackRecCh = AddTxt(246, curY, 220, cur.SlackReceiptChannelId, false);
            this.Controls.Add(new Label { Location = new Point(474, curY+4), Size = new Size(216, 26), ForeColor = Color.Gray, Font = new Font(fontFam, 8.8f), Text = "※1つだけでも兼用可" }); curY += 40;

            this.Controls.Add(new Label { Location = new Point(28, curY), Size = new Size(664, 36), Font = new Font(fontFam, 8.4f, FontStyle.Regular), ForeColor = Color.FromArgb(71, 85, 105), Text = "Slack App権限：channels:history / groups:history / files:read / reactions:write（ボットを /invite して使用）" });
            curY += 44;

            AddLbl("Yahoo!ショッピング Client ID：", 20, curY, 220, fontFam);
            _txtYahooClientId = AddTxt(246, curY, 444, cur.YahooClientId, true); curY += 42;
            AddLbl("JANCODE LOOKUP App ID：", 20, curY, 220, fontFam);
            _txtJanLookupAppId = AddTxt(246, curY, 444, cur.JanLookupAppId, true); curY += 38;
            this.Controls.Add(new Label { Location = new Point(28, curY), Size = new Size(664, 40), Font = new Font(fontFam, 8.5f, FontStyle.Regular), ForeColor = Color.FromArgb(21, 128, 61), Text = "※ 未登録JANスキャン時のみオンライン公式APIで1件照会し、jan_catalog.dbへ自動差分登録します。\n   オフライン時・未設定時はローカル14,332件のオフライン辞書のみで待機時間0秒動作します。" });

            // The buttons use a fixed y of 490 rather than curY. After the last row curY is 390,
            // so the 40-pixel note ends at 430, above the buttons.
            ButtonEx btnSave = new ButtonEx { Text = "設定を保存", Location = new Point(270, 490), Size = new Size(210, 48), BackColor = Color.FromArgb(22, 128, 72), ForeColor = Color.White, CornerRadius = 18, FlatStyle = FlatStyle.Flat, Font = new Font(fontFam, 11f, FontStyle.Bold), Cursor = Cursors.Hand, UseVisualStyleBackColor = false };
            btnSave.FlatAppearance.BorderSize = 0;
            btnSave.Click += (s, e) =>
            {
                // The whole settings object is replaced, so a blank box saves an empty string for
                // that value; trimming drops stray spaces around pasted keys.
                SmartOcrManager.SaveSettings(new OcrIntegrationSettings { GeminiApiKey = _txtGemini.Text.Trim(), SlackBotToken = _txtSlackToken.Text.Trim(), SlackCardChannelId = _txtSlackCardCh.Text.Trim(), SlackReceiptChannelId = _txtSlackRecCh.Text.Trim(), YahooClientId = _txtYahooClientId.Text.Trim(), JanLookupAppId = _txtJanLookupAppId.Text.Trim() });
                // Setting DialogResult to OK lets a caller that used ShowDialog tell a save apart
                // from a cancel.
                DialogResult = DialogResult.OK;
                Close();
            };

            ButtonEx btnCancel = new ButtonEx { Text = "キャンセル", Location = new Point(498, 490), Size = new Size(192, 48), BackColor = Color.FromArgb(100, 116, 139), ForeColor = Color.White, CornerRadius = 18, FlatStyle = FlatStyle.Flat, Font = new Font(fontFam, 11f, FontStyle.Bold), Cursor = Cursors.Hand, UseVisualStyleBackColor = false };
            btnCancel.FlatAppearance.BorderSize = 0;
            // Cancel leaves the stored settings unchanged and discards anything typed in the
            // boxes.
            btnCancel.Click += (s, e) => { DialogResult = DialogResult.Cancel; Close(); };

            this.Controls.Add(btnSave); this.Controls.Add(btnCancel);
        }
        /// <summary>
        /// Labels are 220 wide from x 20 and right-aligned, so their text ends at x 240, 6 pixels
        /// left of the boxes at 246.
        /// </summary>
        private void AddLbl(string text, int x, int y, int w, string fam) { this.Controls.Add(new Label { Text = text, Location = new Point(x, y), Size = new Size(w, 30), Font = new Font(fam, 9.8f, FontStyle.Bold), TextAlign = ContentAlignment.MiddleRight }); }
        private TextBox AddTxt(int x, int y, int w, string val, bool mask)
        {
            // Every box is 30 pixels tall, which matches the label height so each label and box
            // line up on the same row.
            TextBox txt = new TextBox { Location = new Point(x, y), Size = new Size(w, 30), Font = new Font("Consolas", 10.5f, FontStyle.Regular), Text = val ?? string.Empty, UseSystemPasswordChar = mask };
            this.Controls.Add(txt); return txt;
        }
    }
}
