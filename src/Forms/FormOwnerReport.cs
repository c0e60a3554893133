/*
 * The owner link and LINE screen, in four tabs: link settings (save folder, LINE, Slack, mail,
 * each with a test send), the daily business report (make, preview, save, send), the owner's
 * monthly pack (zip, mail attachment) and the official LINE broadcast (draft, send). All the work
 * goes to OwnerReportManager; BuildSettingsFromUi builds the settings from the screen and
 * SaveSettings saves them whole.
 */
using System;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using ObtaFen.Net.Classes;

namespace ObtaFen.Net.Forms
{
    /// <summary>
    /// オーナー連携・LINE：日報・月次PLサマリー／メール／公式LINE配信
    /// </summary>
    public class FormOwnerReport : Form
    {
        /// <summary>
        /// Blank text stands for the automatic cloud token both when the settings are built and in
        /// the folder preview, so an empty box never means an empty path.
        /// </summary>
        TextBox _txtFolder;
        Label _lblFolderResolved;
        CheckBox _chkAutoOnClose;
        /// <summary>
        /// The check boxes only record which channels are enabled; the test buttons send whatever
        /// the boxes say.
        /// </summary>
        CheckBox _chkLine, _chkLineBroadcast, _chkSlack, _chkSmtp, _chkSmtpSsl;
        TextBox _txtLineToken, _txtLineTarget, _txtSlackUrl;
        TextBox _txtSmtpHost, _txtSmtpUser, _txtSmtpPass, _txtSmtpFrom, _txtSmtpTo;
        NumericUpDown _numSmtpPort;
        /// <summary>
        /// Index 0, 1 or 2 maps to 0, 60 or 120 minutes, both when loading and when saving.
        /// </summary>
        ComboBox _cmbLiveInterval;

        /// <summary>
        /// Starts at the program's current business date when that parses as yyyyMMdd; otherwise it
        /// keeps the picker's default of today.
        /// </summary>
        DateTimePicker _dtpBusinessDate;
        TextBox _txtMemo, _txtDailyPreview;
        Label _lblDailyResult;
        /// <summary>最後に作成した日報（保存・送信の対象）</summary>
        DailyOwnerReport _report;

        /// <summary>
        /// Items are shown as yyyy/MM and turned back into yyyyMM before export.
        /// </summary>
        ComboBox _cmbMonth;
        CheckBox _chkPackMail;
        TextBox _txtPackResult;

        TextBox _txtBroadcast;

        /// <summary>
        /// These fonts are shared by every label, check box and text box the helper methods create.
        /// </summary>
        static readonly Font FontLabel = new Font("Yu Gothic UI", 9.6F, FontStyle.Bold);
        static readonly Font FontInput = new Font("Yu Gothic UI", 10F);

        public FormOwnerReport()
        {
            // KeyPreview lets the form see Escape even while a child control has focus, so Escape
            // closes the screen from any tab.
            KeyPreview = true;
            KeyDown += (s, e) => { if (e.KeyCode == Keys.Escape) Close(); };
            // BuildUi must run first, because LoadSettingsToUi and LoadMonths write into controls
            // it creates. Both loads wait until Load, when every control exists.
            BuildUi();
            Functions.RoundedCornersForm(this);
            Load += (s, e) =>
            {
                LoadSettingsToUi();
                LoadMonths();
            };
        }

        #region UI構築

        void BuildUi()
        {
            // With no auto-scaling, every coordinate below is used as written in pixels.
            AutoScaleMode = AutoScaleMode.None;
            FormBorderStyle = FormBorderStyle.None;
            StartPosition = FormStartPosition.CenterParent;
            ShowInTaskbar = false;
            ClientSize = new Size(1100, 760);
            BackColor = Color.FromArgb(241, 245, 249);
            Font = FontInput;
            DoubleBuffered = true;
            // The borderless form draws its own 3-px frame. With a 1100×760 client area the
            // rectangle starts at (1,1) and is 1097×757, so the whole pen stays inside the window.
            Paint += (s, e) => { using (var pen = new Pen(Color.FromArgb(51, 65, 85), 3)) e.Graphics.DrawRectangle(pen, 1, 1, ClientSize.Width - 3, ClientSize.Height - 3); };

            // ===== ヘッダー =====
            Panel pnlHeader = new Panel { Location = new Point(2, 2), Size = new Size(1096, 72), BackColor = Color.FromArgb(22, 27, 32) };
            pnlHeader.Controls.Add(new Label { Location = new Point(24, 10), Size = new Size(820, 32), Font = new Font("Yu Gothic UI", 16.5F, FontStyle.Bold), ForeColor = Color.White, Text = "オーナー連携・LINE（日報・月次パック・公式LINE配信）" });
            pnlHeader.Controls.Add(new Label { Location = new Point(26, 43), Size = new Size(820, 22), Font = new Font("Yu Gothic UI", 9.5F), ForeColor = Color.FromArgb(148, 163, 184), Text = "日報・月次PLサマリー／メール／公式LINE配信　保存先フォルダ・LINE・Slack・メールへ共有します" });
            var btnExit = MakeBtn("✕ 閉じる", new Point(956, 16), new Size(122, 40), Color.FromArgb(51, 65, 85));
            btnExit.Click += (s, e) => Close();
            pnlHeader.Controls.Add(btnExit);
            Controls.Add(pnlHeader);

            // Fixed sizing gives each of the four tabs the same 200×36 header.
            var tab = new TabControl { Location = new Point(16, 86), Size = new Size(1068, 658), Font = new Font("Yu Gothic UI", 10.5F, FontStyle.Bold), ItemSize = new Size(200, 36), SizeMode = TabSizeMode.Fixed };
            tab.TabPages.Add(BuildSettingsTab());
            tab.TabPages.Add(BuildDailyTab());
            tab.TabPages.Add(BuildMonthlyTab());
            tab.TabPages.Add(BuildBroadcastTab());
            Controls.Add(tab);
        }

        TabPage BuildSettingsTab()
        {
            var p = new TabPage("連携設定") { BackColor = Color.White };

            // 保存先フォルダ
            AddLabel(p, "保存先フォルダ：", 16, 16, 130);
            _txtFolder = AddText(p, 150, 14, 560);
            // The preview also updates when LoadSettingsToUi or the auto button sets the text, not
            // only when the user types.
            _txtFolder.TextChanged += (s, e) => RefreshFolderPreview();
            var btnBrowse = MakeBtn("参照…", new Point(720, 12), new Size(96, 32), Color.FromArgb(71, 85, 105));
            btnBrowse.Click += BtnBrowse_Click;
            p.Controls.Add(btnBrowse);
            var btnAuto = MakeBtn("自動（クラウド）", new Point(824, 12), new Size(150, 32), Color.FromArgb(71, 85, 105));
            // Only the token is written to the box; ResolveOwnerDirectory turns it into a real
            // path for the preview label and the monthly pack.
            btnAuto.Click += (s, e) => _txtFolder.Text = OwnerReportManager.AutoCloudToken;
            p.Controls.Add(btnAuto);
            _lblFolderResolved = new Label { Location = new Point(150, 46), Size = new Size(880, 22), Font = new Font("Yu Gothic UI", 9F), ForeColor = Color.FromArgb(100, 116, 139) };
            p.Controls.Add(_lblFolderResolved);
            _chkAutoOnClose = AddCheck(p, "締め（CLOSE）時に日報を自動で保存・送信する", 16, 72, 520);

            // LINE
            AddSection(p, "LINE（オーナー通知・公式LINE配信）", 106, Color.FromArgb(6, 199, 85));
            _chkLine = AddCheck(p, "日報をオーナーLINEへ送信する", 16, 138, 320);
            _chkLineBroadcast = AddCheck(p, "公式LINE テキスト一斉配信を許可する", 350, 138, 340);
            AddLabel(p, "営業中速報：", 700, 140, 100);
            // A drop-down list admits only these three entries. Before Load nothing is selected
            // (index −1), which BuildSettingsFromUi also maps to 0 minutes.
            _cmbLiveInterval = new ComboBox { Location = new Point(800, 137), Size = new Size(230, 28), DropDownStyle = ComboBoxStyle.DropDownList, Font = FontInput };
            _cmbLiveInterval.Items.AddRange(new object[] { "OFF（手動送信のみ）", "1時間ごとに自動送信", "2時間ごとに自動送信" });
            p.Controls.Add(_cmbLiveInterval);
            AddLabel(p, "アクセストークン：", 16, 174, 140);
            _txtLineToken = AddText(p, 160, 172, 380);
            _txtLineToken.UseSystemPasswordChar = true;
            AddLabel(p, "送信先ID：", 560, 174, 90);
            _txtLineTarget = AddText(p, 650, 172, 250);
            var btnTestLine = MakeBtn("LINEテスト送信", new Point(910, 168), new Size(130, 32), Color.FromArgb(6, 199, 85));
            btnTestLine.Click += (s, e) =>
            {
                string err;
                // The test uses the unsaved input on screen; err is filled by the call and is
                // shown only when it fails.
                ShowTestResult(OwnerReportManager.SendLineOwnerPush(BuildSettingsFromUi(), "【テスト送信】オーナー連携の接続確認です。", out err), "LINE", err);
            };
            p.Controls.Add(btnTestLine);

            // Slack
            AddSection(p, "Slack（Incoming Webhook）", 214, Color.FromArgb(74, 21, 75));
            _chkSlack = AddCheck(p, "日報をSlackへ送信する", 16, 246, 260);
            AddLabel(p, "Webhook URL：", 280, 248, 120);
            _txtSlackUrl = AddText(p, 400, 246, 500);
            var btnTestSlack = MakeBtn("Slackテスト送信", new Point(910, 242), new Size(130, 32), Color.FromArgb(74, 21, 75));
            btnTestSlack.Click += (s, e) =>
            {
                string err;
                // Only the URL box, untrimmed, is used here, so the Slack check box has no effect
                // on the test.
                ShowTestResult(OwnerReportManager.SendSlackWebhook(_txtSlackUrl.Text, "【テスト送信】オーナー連携の接続確認です。", out err), "Slack", err);
            };
            p.Controls.Add(btnTestSlack);

            // メール
            AddSection(p, "メール（SMTP）", 288, Color.FromArgb(30, 64, 175));
            _chkSmtp = AddCheck(p, "日報をメールで送信する", 16, 320, 260);
            _chkSmtpSsl = AddCheck(p, "SSL/TLS を使う", 280, 320, 200);
            AddLabel(p, "SMTPサーバー：", 16, 356, 130);
            _txtSmtpHost = AddText(p, 150, 354, 330);
            AddLabel(p, "ポート：", 500, 356, 70);
            // The range matches valid TCP ports, and 587 is the initial value until saved settings
            // are loaded.
            _numSmtpPort = new NumericUpDown { Location = new Point(570, 354), Size = new Size(100, 28), Minimum = 1, Maximum = 65535, Value = 587, Font = FontInput };
            p.Controls.Add(_numSmtpPort);
            AddLabel(p, "ユーザー：", 16, 392, 130);
            _txtSmtpUser = AddText(p, 150, 390, 330);
            AddLabel(p, "パスワード：", 500, 392, 100);
            _txtSmtpPass = AddText(p, 600, 390, 300);
            _txtSmtpPass.UseSystemPasswordChar = true;
            AddLabel(p, "差出人：", 16, 428, 130);
            _txtSmtpFrom = AddText(p, 150, 426, 330);
            AddLabel(p, "宛先：", 500, 428, 100);
            _txtSmtpTo = AddText(p, 600, 426, 300);
            var btnTestMail = MakeBtn("メールテスト送信", new Point(910, 422), new Size(130, 32), Color.FromArgb(30, 64, 175));
            btnTestMail.Click += (s, e) =>
            {
                string err;
                // A null attachment path sends the test mail without a file.
                ShowTestResult(OwnerReportManager.SendSmtpEmail(BuildSettingsFromUi(), "【テスト送信】オーナー連携", "オーナー連携の接続確認です。", null, out err), "メール", err);
            };
            p.Controls.Add(btnTestMail);
            p.Controls.Add(new Label { Location = new Point(16, 470), Size = new Size(1020, 60), Font = new Font("Yu Gothic UI", 9F), ForeColor = Color.FromArgb(100, 116, 139), Text = "※ 宛先は「,」「;」区切りで複数指定できます。トークン・パスワードは暗号化して保存します。\r\n※ テスト送信は保存前の入力内容で行います。オフライン時は送信できません。" });

            var btnSave = MakeBtn("設定を保存", new Point(840, 550), new Size(200, 44), Color.FromArgb(15, 23, 42));
            btnSave.Click += (s, e) =>
            {
                // The whole object built from the screen is saved, so every field on this tab is
                // written at once.
                OwnerReportManager.SaveSettings(BuildSettingsFromUi());
                FormMessageBox.Show("オーナー連携設定を保存しました。", MessageBoxIcon.Information);
            };
            p.Controls.Add(btnSave);
            return p;
        }

        TabPage BuildDailyTab()
        {
            var p = new TabPage("日報") { BackColor = Color.White };
            AddLabel(p, "営業日：", 16, 18, 80);
            _dtpBusinessDate = new DateTimePicker { Location = new Point(96, 14), Size = new Size(180, 30), Format = DateTimePickerFormat.Custom, CustomFormat = "yyyy/MM/dd", Font = FontInput };
            DateTime bd;
            // A null CurrentDate becomes an empty string, which fails the exact yyyyMMdd parse and
            // leaves the picker unchanged.
            if (DateTime.TryParseExact(CommonProperties.CurrentDate ?? "", "yyyyMMdd", null, System.Globalization.DateTimeStyles.None, out bd)) _dtpBusinessDate.Value = bd;
            p.Controls.Add(_dtpBusinessDate);
            AddLabel(p, "店長メモ：", 16, 58, 80);
            _txtMemo = new TextBox { Location = new Point(96, 56), Size = new Size(420, 120), Multiline = true, ScrollBars = ScrollBars.Vertical, Font = FontInput };
            p.Controls.Add(_txtMemo);
            var btnBuild = MakeBtn("日報を作成（プレビュー）", new Point(96, 190), new Size(420, 44), Color.FromArgb(30, 64, 175));
            btnBuild.Click += (s, e) => BuildDailyPreview();
            p.Controls.Add(btnBuild);
            var btnSend = MakeBtn("保存・送信", new Point(96, 244), new Size(420, 44), Color.FromArgb(5, 150, 105));
            btnSend.Click += BtnSaveAndSend_Click;
            p.Controls.Add(btnSend);
            _lblDailyResult = new Label { Location = new Point(16, 300), Size = new Size(500, 300), Font = new Font("Yu Gothic UI", 9.6F), ForeColor = Color.FromArgb(15, 23, 42) };
            p.Controls.Add(_lblDailyResult);
            _txtDailyPreview = new TextBox { Location = new Point(536, 14), Size = new Size(508, 590), Multiline = true, ReadOnly = true, ScrollBars = ScrollBars.Vertical, BackColor = Color.FromArgb(248, 250, 252), Font = FontInput };
            p.Controls.Add(_txtDailyPreview);
            return p;
        }

        TabPage BuildMonthlyTab()
        {
            var p = new TabPage("月次パック") { BackColor = Color.White };
            AddLabel(p, "対象月：", 16, 18, 80);
            _cmbMonth = new ComboBox { Location = new Point(96, 14), Size = new Size(160, 30), DropDownStyle = ComboBoxStyle.DropDownList, Font = new Font("Yu Gothic UI", 11F, FontStyle.Bold) };
            p.Controls.Add(_cmbMonth);
            _chkPackMail = AddCheck(p, "作成後にzipをメールで送信する", 280, 16, 320);
            var btnPack = MakeBtn("オーナー月次パックを作成", new Point(620, 10), new Size(300, 40), Color.FromArgb(5, 150, 105));
            btnPack.Click += BtnPack_Click;
            p.Controls.Add(btnPack);
            p.Controls.Add(new Label { Location = new Point(16, 58), Size = new Size(1020, 44), Font = new Font("Yu Gothic UI", 9F), ForeColor = Color.FromArgb(100, 116, 139), Text = "経営サマリー・税理士提出用7シート・系列店集計・出勤簿・会計仕訳CSV（弥生/freee/MF）を1フォルダにまとめ、zipを作成します。" });
            _txtPackResult = new TextBox { Location = new Point(16, 106), Size = new Size(1028, 498), Multiline = true, ReadOnly = true, ScrollBars = ScrollBars.Both, WordWrap = false, BackColor = Color.FromArgb(248, 250, 252), Font = FontInput };
            p.Controls.Add(_txtPackResult);
            return p;
        }

        TabPage BuildBroadcastTab()
        {
            var p = new TabPage("公式LINE配信") { BackColor = Color.White };
            p.Controls.Add(new Label { Location = new Point(16, 12), Size = new Size(1020, 24), Font = FontLabel, Text = "公式LINEの友だち全員へテキストを一斉配信します（連携設定で一斉配信を許可してください）。" });
            _txtBroadcast = new TextBox { Location = new Point(16, 44), Size = new Size(1028, 490), Multiline = true, ScrollBars = ScrollBars.Vertical, Font = FontInput };
            p.Controls.Add(_txtBroadcast);
            var btnDraft = MakeBtn("下書きを作成（キャンペーン反映）", new Point(16, 550), new Size(320, 44), Color.FromArgb(71, 85, 105));
            // The draft's line breaks are first collapsed to \n and then widened to \r\n, so the
            // multiline box breaks every line without doubling the existing CRLFs; "a\r\nb\nc"
            // becomes "a\r\nb\r\nc".
            btnDraft.Click += (s, e) => _txtBroadcast.Text = OwnerReportManager.BuildOfficialLineCampaignDraft().Replace("\r\n", "\n").Replace("\n", "\r\n");
            p.Controls.Add(btnDraft);
            var btnSend = MakeBtn("公式LINEで一斉配信", new Point(764, 550), new Size(280, 44), Color.FromArgb(6, 199, 85));
            // The send handler asks for confirmation first, and the text is sent exactly as it
            // stands in the box.
            btnSend.Click += BtnBroadcast_Click;
            p.Controls.Add(btnSend);
            return p;
        }

        #endregion

        #region 設定

        void LoadSettingsToUi()
        {
            var st = OwnerReportManager.LoadSettings();
            _txtFolder.Text = st.OwnerFolderDir;
            _chkAutoOnClose.Checked = st.AutoSendOnClose;
            _chkLine.Checked = st.LineOwnerNotifyEnabled;
            _chkLineBroadcast.Checked = st.LineBroadcastEnabled;
            // Minutes are bucketed downward: 150 selects 120, 90 selects 60 and 30 selects OFF.
            // Saving again therefore stores 120, 60 or 0.
            _cmbLiveInterval.SelectedIndex = st.LineLiveReportIntervalMinutes >= 120 ? 2 : st.LineLiveReportIntervalMinutes >= 60 ? 1 : 0;
            _txtLineToken.Text = st.LineChannelAccessToken;
            _txtLineTarget.Text = st.LineOwnerTargetId;
            _chkSlack.Checked = st.SlackNotifyEnabled;
            _txtSlackUrl.Text = st.SlackWebhookUrl;
            _chkSmtp.Checked = st.SmtpNotifyEnabled;
            _txtSmtpHost.Text = st.SmtpHost;
            // The stored port is clamped to 1–65535 before it is assigned, because NumericUpDown
            // rejects a value outside its range; a stored 0 shows as 1 and 70000 as 65535.
            _numSmtpPort.Value = Math.Max(1, Math.Min(65535, st.SmtpPort));
            _chkSmtpSsl.Checked = st.SmtpEnableSsl;
            _txtSmtpUser.Text = st.SmtpUser;
            _txtSmtpPass.Text = st.SmtpPassword;
            _txtSmtpFrom.Text = st.SmtpFrom;
            _txtSmtpTo.Text = st.SmtpTo;
            // Called explicitly so the label is correct even if the folder text did not change.
            RefreshFolderPreview();
        }

        /// <summary>
        /// Every test button, the daily send and the monthly pack read the current screen through
        /// this method, so unsaved edits take effect without pressing Save.
        /// </summary>
        OwnerReportSettings BuildSettingsFromUi()
        {
            return new OwnerReportSettings
            {
                AutoSendOnClose = _chkAutoOnClose.Checked,
                OwnerFolderDir = string.IsNullOrWhiteSpace(_txtFolder.Text) ? OwnerReportManager.AutoCloudToken : _txtFolder.Text.Trim(),
                LineOwnerNotifyEnabled = _chkLine.Checked,
                LineBroadcastEnabled = _chkLineBroadcast.Checked,
                LineLiveReportIntervalMinutes = _cmbLiveInterval.SelectedIndex == 2 ? 120 : _cmbLiveInterval.SelectedIndex == 1 ? 60 : 0,
                LineChannelAccessToken = _txtLineToken.Text.Trim(),
                LineOwnerTargetId = _txtLineTarget.Text.Trim(),
                SlackNotifyEnabled = _chkSlack.Checked,
                SlackWebhookUrl = _txtSlackUrl.Text.Trim(),
                SmtpNotifyEnabled = _chkSmtp.Checked,
                SmtpHost = _txtSmtpHost.Text.Trim(),
                SmtpPort = (int)_numSmtpPort.Value,
                SmtpEnableSsl = _chkSmtpSsl.Checked,
                SmtpUser = _txtSmtpUser.Text.Trim(),
                SmtpPassword = _txtSmtpPass.Text,
                SmtpFrom = _txtSmtpFrom.Text.Trim(),
                SmtpTo = _txtSmtpTo.Text.Trim()
            };
        }

        void RefreshFolderPreview()
        {
            // The untrimmed text is handed to ResolveOwnerDirectory, and blank text is treated as
            // the auto token, the same rule BuildSettingsFromUi uses.
            string dir = OwnerReportManager.ResolveOwnerDirectory(string.IsNullOrWhiteSpace(_txtFolder.Text) ? OwnerReportManager.AutoCloudToken : _txtFolder.Text);
            _lblFolderResolved.Text = "保存先：" + dir;
        }

        void BtnBrowse_Click(object sender, EventArgs e)
        {
            using (var dlg = new FolderBrowserDialog { Description = "日報・月次パックの保存先フォルダを選択してください。" })
            {
                // Passing this form as owner keeps the folder dialog modal over the report screen.
                if (dlg.ShowDialog(this) == DialogResult.OK) _txtFolder.Text = dlg.SelectedPath;
            }
        }

        /// <summary>
        /// err appears only in the failure message; a success message names just the channel.
        /// </summary>
        static void ShowTestResult(bool ok, string channel, string err)
        {
            if (ok) FormMessageBox.Show(channel + "へテスト送信しました。", MessageBoxIcon.Information);
            else FormMessageBox.Show(channel + "送信できませんでした：\n" + err, MessageBoxIcon.Warning);
        }

        #endregion

        #region 日報・月次パック・一斉配信

        void BuildDailyPreview()
        {
            // The finally block restores the cursor even if building the report throws.
            Cursor = Cursors.WaitCursor;
            try
            {
                // The date is formatted as yyyyMMdd, the same form CurrentDate is parsed from. The
                // result replaces _report, the object later saved and sent.
                _report = OwnerReportManager.BuildDailyOwnerReport(CommonProperties.MasterDatabase, "", _dtpBusinessDate.Value.ToString("yyyyMMdd"), _txtMemo.Text);
                // Line endings are normalised to \r\n so the multiline preview box breaks each
                // line.
                _txtDailyPreview.Text = _report.FormatReportText().Replace("\r\n", "\n").Replace("\n", "\r\n");
                // Clears the previous send result so it is not read as belonging to the new
                // report.
                _lblDailyResult.Text = string.Empty;
            }
            finally { Cursor = Cursors.Default; }
        }

        void BtnSaveAndSend_Click(object sender, EventArgs e)
        {
            // 日付・メモを変えた後でも送るのは画面の内容になるよう作り直す
            BuildDailyPreview();
            Cursor = Cursors.WaitCursor;
            DailySendSummaryResult res;
            // If dispatch throws, the cursor is still restored and the exception leaves before any
            // message is built.
            try { res = OwnerReportManager.SaveAndDispatchDailyReport(_report, BuildSettingsFromUi()); }
            finally { Cursor = Cursors.Default; }

            // On success the line gives the full text-file path and, on the next line, only the
            // HTML file name. On failure it shows just the failure note.
            string msg = res.SavedToFolder ? "保存：" + res.SavedTextPath + "\n　　　" + Path.GetFileName(res.SavedHtmlPath) : "フォルダ保存：失敗";
            // Channels that sent are joined with ・, and "なし" is shown when none did.
            msg += "\n送信：" + (res.SentChannels.Count > 0 ? string.Join("・", res.SentChannels) : "なし");
            if (res.Warnings.Count > 0) msg += "\n\n注意：\n" + string.Join("\n", res.Warnings);
            _lblDailyResult.Text = msg;
            // Any warning switches the dialog to the warning icon; the same text also stays in the
            // result label.
            FormMessageBox.Show("営業日報を処理しました。\n" + msg, res.Warnings.Count > 0 ? MessageBoxIcon.Warning : MessageBoxIcon.Information);
        }

        void LoadMonths()
        {
            _cmbMonth.Items.Clear();
            // Each yyyyMM string becomes yyyy/MM by inserting a slash after the first four
            // characters.
            foreach (string ym in TaxReportExporter.GetAvailableYearMonths())
                _cmbMonth.Items.Add(ym.Substring(0, 4) + "/" + ym.Substring(4, 2));
            // With no months available the selection stays at −1, which BtnPack_Click checks for.
            if (_cmbMonth.Items.Count > 0) _cmbMonth.SelectedIndex = 0;
        }

        void BtnPack_Click(object sender, EventArgs e)
        {
            if (_cmbMonth.SelectedIndex < 0)
            {
                FormMessageBox.Show("対象月のデータがありません。", MessageBoxIcon.Information);
                return;
            }
            // Removing the slash restores the yyyyMM form the export expects.
            string ym = _cmbMonth.SelectedItem.ToString().Replace("/", "");
            Cursor = Cursors.WaitCursor;
            MonthlyOwnerPackResult pack;
            // The target folder comes from the screen, not the saved settings, and the auto token
            // is resolved to a real path first.
            try { pack = OwnerReportManager.ExportMonthlyOwnerPack(CommonProperties.MasterDatabase, ym, OwnerReportManager.ResolveOwnerDirectory(BuildSettingsFromUi().OwnerFolderDir)); }
            finally { Cursor = Cursors.Default; }

            if (!pack.Success)
            {
                _txtPackResult.Text = pack.ErrorMessage;
                FormMessageBox.Show(pack.ErrorMessage, MessageBoxIcon.Error);
                return;
            }
            // Only file names are listed under the zip and folder paths, one per line.
            string text = "zip：" + pack.ZipPath + "\r\nフォルダ：" + pack.PackFolder + "\r\n\r\n" + string.Join("\r\n", pack.GeneratedFiles.Select(Path.GetFileName));
            if (_chkPackMail.Checked)
            {
                string err;
                // The subject uses the month as displayed, in yyyy/MM form.
                string subj = "【オーナー月次資料】" + _cmbMonth.SelectedItem;
                bool ok = OwnerReportManager.SendSmtpEmail(BuildSettingsFromUi(), subj, "オーナー月次資料を添付します。\n" + Path.GetFileName(pack.ZipPath), pack.ZipPath, out err);
                // A mail failure is recorded only in this text; the dialog below still reports
                // that the pack was created.
                text += "\r\n\r\nメール送信：" + (ok ? "送信済" : "失敗 " + err);
            }
            _txtPackResult.Text = text;
            FormMessageBox.Show("オーナー月次パックを作成しました。\n" + pack.ZipPath, MessageBoxIcon.Information);
        }

        void BtnBroadcast_Click(object sender, EventArgs e)
        {
            // Only Yes proceeds. No, or closing the dialog from its title bar, cancels the
            // broadcast.
            if (FormMessageBox.Show("公式LINEの友だち全員へ配信します。よろしいですか？", MessageBoxIcon.Question) != DialogResult.Yes) return;
            string err;
            // The broadcast uses the settings on screen, so the permission check box applies
            // before it is saved.
            if (OwnerReportManager.SendLineBroadcastText(BuildSettingsFromUi(), _txtBroadcast.Text, out err))
                FormMessageBox.Show("公式LINEで一斉配信しました。", MessageBoxIcon.Information);
            else
                FormMessageBox.Show("配信できませんでした：\n" + err, MessageBoxIcon.Warning);
        }

        #endregion

        #region 部品

        static Label AddLabel(Control parent, string text, int x, int y, int w)
        {
            // Labels are a fixed 26 px high, with the text vertically centred and left-aligned.
            var l = new Label { Location = new Point(x, y), Size = new Size(w, 26), Font = FontLabel, Text = text, TextAlign = ContentAlignment.MiddleLeft };
            parent.Controls.Add(l);
            return l;
        }

        /// <summary>
        /// Each helper adds its control to the parent and returns it, so the caller can keep a
        /// field for reading values later.
        /// </summary>
        static TextBox AddText(Control parent, int x, int y, int w)
        {
            var t = new TextBox { Location = new Point(x, y), Size = new Size(w, 28), Font = FontInput };
            parent.Controls.Add(t);
            return t;
        }

        static CheckBox AddCheck(Control parent, string text, int x, int y, int w)
        {
            var c = new CheckBox { Location = new Point(x, y), Size = new Size(w, 28), Font = FontLabel, Text = text };
            parent.Controls.Add(c);
            return c;
        }

        static void AddSection(Control parent, string text, int y, Color color)
        {
            // Draws a full-width coloured band as a section header; the two leading spaces pad the
            // text away from the left edge.
            parent.Controls.Add(new Label { Location = new Point(16, y), Size = new Size(1024, 26), Font = new Font("Yu Gothic UI", 10.5F, FontStyle.Bold), ForeColor = Color.White, BackColor = color, Text = "  " + text, TextAlign = ContentAlignment.MiddleLeft });
        }

        static Button MakeBtn(string text, Point loc, Size sz, Color bg)
        {
            var b = new Button
            {
                Text = text,
                Location = loc,
                Size = sz,
                BackColor = bg,
                ForeColor = Color.White,
                FlatStyle = FlatStyle.Flat,
                Font = new Font("Yu Gothic UI", 10F, FontStyle.Bold),
                Cursor = Cursors.Hand
            };
            // A zero-width border makes the flat button a plain block of its background colour.
            b.FlatAppearance.BorderSize = 0;
            return b;
        }

        #endregion
    }
}
