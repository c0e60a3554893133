/*
 * Builds a borderless dashboard for the phone-link server: it shows QR codes for the order and
 * time-card URLs, starts and stops the server, edits its settings, previews or sends the owner's
 * mid-shift sales update, and lists recent phone events. The constructor builds every control
 * first, then subscribes to the server's activity event, and on Load auto-starts the server if
 * configured before filling the controls. RefreshServerUi is the single place that maps the
 * server's running state onto the badge, toggle button, URL boxes and QR images, so every action
 * that can change that state calls it afterwards. Owner-report settings are always loaded, changed
 * and saved whole through OwnerReportManager, so fields this screen does not show are kept.
 */
using System;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using ObtaFen.Net.Classes;

namespace ObtaFen.Net.Forms
{
    /// <summary>
    /// スマホ連動ハブ：店内WiFiハンディ注文QR／スタッフ打刻専用QR／LINE速報・サーバー設定のダッシュボード画面。
    /// </summary>
    public class FormMobileLinkHub : Form
    {
        Label _lblStatusBadge;
        PictureBox _picQrHandy;

        PictureBox _picQrTimeCard;

        TextBox _txtHandyUrl;

        TextBox _txtTimeCardUrl;

        Button _btnToggleServer;

        NumericUpDown _numPort;

        CheckBox _chkAutoStart;

        CheckBox _chkAutoPrint;

        CheckBox _chkAllowHandy;

        CheckBox _chkAllowTimeCard;

        TextBox _txtLivePreview;
        /// <summary>
        /// Its item index stands for the auto-send interval: 0 is off, 1 is 60 minutes, 2 is 120
        /// minutes; LoadSettingsToUi and both save paths convert between index and minutes.
        /// </summary>
        ComboBox _cmbLiveInterval;
        /// <summary>
        /// Filled only by RefreshActivityLog, which clears and rebuilds it on each call.
        /// </summary>
        ListBox _lstActivity;

        /// <summary>
        /// Either the server passed in or MobileLinkServer.Shared; the form holds no other server
        /// reference, so every button acts on this one instance.
        /// </summary>
        readonly MobileLinkServer _server;

        /// <summary>
        /// Passing no server binds the screen to the shared instance, so what it shows and changes
        /// is the same server the rest of the program uses.
        /// </summary>
        public FormMobileLinkHub(MobileLinkServer server = null)
        {
            _server = server ?? MobileLinkServer.Shared;
            // Key events reach the form before the focused child control, so Escape closes the
            // screen even while a text box or list has focus; the borderless window has no
            // title-bar close button.
            KeyPreview = true;
            KeyDown += (s, e) => { if (e.KeyCode == Keys.Escape) Close(); };

            BuildUi();
            Functions.RoundedCornersForm(this);

            // The subscription is removed when the form closes, so a long-lived shared server
            // keeps no reference to a closed form and never raises events into it.
            _server.ActivityLogged += Server_ActivityLogged;
            FormClosed += (s, e) => { _server.ActivityLogged -= Server_ActivityLogged; };

            // Settings and state are read on Load rather than in the constructor, so an auto-start
            // that happens here is already reflected when RefreshServerUi paints the badge and QR
            // codes; if the start does not succeed, the stopped state is shown.
            Load += (s, e) =>
            {
                if (!_server.IsRunning && _server.Settings.AutoStartOnLaunch)
                    _server.Start();
                LoadSettingsToUi();
                RefreshServerUi();
                RefreshLivePreview();
                RefreshActivityLog();
            };
        }

        /// <summary>
        /// The handler may run on whatever thread the server raises the event on, so it only queues
        /// the refresh onto the UI thread through BeginInvoke.
        /// </summary>
        void Server_ActivityLogged(object sender, EventArgs e)
        {
            // BeginInvoke needs a window handle, so events that arrive before the handle exists or
            // after disposal are dropped; the catch also drops a close that happens between this
            // check and the call.
            if (IsDisposed || !IsHandleCreated) return;
            try { BeginInvoke((Action)RefreshActivityLog); }
            catch { }
        }

        #region UI构築

        void BuildUi()
        {
            // Layout uses fixed pixel positions with scaling turned off, so every Location and
            // Size below is in exact client pixels of the 1240 by 760 window.
            AutoScaleMode = AutoScaleMode.None;
            FormBorderStyle = FormBorderStyle.None;
            StartPosition = FormStartPosition.CenterParent;
            ShowInTaskbar = false;
            ClientSize = new Size(1240, 760);
            BackColor = Color.FromArgb(241, 245, 249);
            Font = new Font("Yu Gothic UI", 10F, FontStyle.Regular);
            DoubleBuffered = true;
            // The 3-pixel frame is drawn from (1,1) with width and height reduced by 3, which
            // keeps the whole pen stroke inside the client area; double buffering keeps this
            // repaint from flickering.
            Paint += (s, e) => { using (var pen = new Pen(Color.FromArgb(51, 65, 85), 3)) e.Graphics.DrawRectangle(pen, 1, 1, ClientSize.Width - 3, ClientSize.Height - 3); };

            // ===== ヘッダー =====
            Panel pnlHeader = new Panel { Location = new Point(2, 2), Size = new Size(1236, 72), BackColor = Color.FromArgb(22, 27, 32) };
            pnlHeader.Controls.Add(new PictureBox { Location = new Point(20, 16), Size = new Size(40, 40), SizeMode = PictureBoxSizeMode.Zoom, Image = PosVectorIcons.Create(PosVectorIcons.IconKind.Smartphone, 40, darkSurface: true) });
            pnlHeader.Controls.Add(new Label { Location = new Point(72, 10), Size = new Size(640, 32), Font = new Font("Yu Gothic UI", 16.5F, FontStyle.Bold), ForeColor = Color.White, Text = "スマホ連動ハブ（ハンディ注文・QR打刻・LINE速報）" });
            pnlHeader.Controls.Add(new Label { Location = new Point(74, 43), Size = new Size(660, 22), Font = new Font("Yu Gothic UI", 9.5F), ForeColor = Color.FromArgb(148, 163, 184), Text = "店内Wi-FiでiPhone / AndroidからQR接続（アプリ不要・サーバー維持費¥0）" });
            _lblStatusBadge = new Label { Location = new Point(770, 18), Size = new Size(310, 36), Font = new Font("Yu Gothic UI", 10.5F, FontStyle.Bold), ForeColor = Color.White, BackColor = Color.FromArgb(5, 122, 85), TextAlign = ContentAlignment.MiddleCenter, Text = "● 稼働中" };
            pnlHeader.Controls.Add(_lblStatusBadge);
            var btnExit = MakeBtn("✕ 閉じる", new Point(1096, 16), new Size(122, 40), Color.FromArgb(51, 65, 85), Color.White);
            btnExit.Click += (s, e) => Close();
            pnlHeader.Controls.Add(btnExit);
            Controls.Add(pnlHeader);

            // ===== カード① ハンディ注文QR =====
            var pnlHandy = MakeCard("① スマホハンディ注文 ＆ 全機能QR", Color.FromArgb(5, 150, 105), new Point(20, 88), new Size(368, 396));
            _picQrHandy = new PictureBox { Location = new Point(74, 48), Size = new Size(220, 220), SizeMode = PictureBoxSizeMode.Zoom, BackColor = Color.White, BorderStyle = BorderStyle.FixedSingle };
            pnlHandy.Controls.Add(_picQrHandy);
            pnlHandy.Controls.Add(new Label { Location = new Point(16, 276), Size = new Size(336, 40), Font = new Font("Yu Gothic UI", 9F), ForeColor = Color.FromArgb(71, 85, 105), Text = "座席確認・ドリンク/ボトル/フード追加注文・お会計依頼・出退勤打刻のすべてに対応（スタッフ端末用）" });
            _txtHandyUrl = new TextBox { Location = new Point(16, 322), Size = new Size(246, 28), ReadOnly = true, BackColor = Color.FromArgb(248, 250, 252), Font = new Font("Consolas", 8.8F), BorderStyle = BorderStyle.FixedSingle };
            pnlHandy.Controls.Add(_txtHandyUrl);
            var btnCopyHandy = MakeBtn("コピー", new Point(268, 320), new Size(84, 32), Color.FromArgb(30, 64, 175), Color.White);
            btnCopyHandy.Font = new Font("Yu Gothic UI", 9.5F, FontStyle.Bold);
            btnCopyHandy.Click += (s, e) => CopyUrlSafe(_txtHandyUrl.Text);
            pnlHandy.Controls.Add(btnCopyHandy);
            // Regenerating tokens is followed by RefreshServerUi, which reads HandyUrl and
            // TimeCardUrl again and redraws both QR images, so the screen shows the codes produced
            // after the reissue.
            var btnRegen = MakeBtn("セキュリティQRトークンを再発行（旧QR無効化）", new Point(16, 358), new Size(336, 28), Color.FromArgb(100, 116, 139), Color.White);
            btnRegen.Font = new Font("Yu Gothic UI", 8.8F, FontStyle.Bold);
            btnRegen.Click += (s, e) => { _server.RegenerateTokens(); RefreshServerUi(); FormMessageBox.Show("新しいQRトークンを発行しました。\n以前のQRコードは無効になります。", MessageBoxIcon.Information); };
            pnlHandy.Controls.Add(btnRegen);
            Controls.Add(pnlHandy);

            // ===== カード② 打刻QR =====
            var pnlTime = MakeCard("② スタッフ打刻・シフト確認 専用QR", Color.FromArgb(2, 132, 199), new Point(404, 88), new Size(368, 396));
            _picQrTimeCard = new PictureBox { Location = new Point(74, 48), Size = new Size(220, 220), SizeMode = PictureBoxSizeMode.Zoom, BackColor = Color.White, BorderStyle = BorderStyle.FixedSingle };
            pnlTime.Controls.Add(_picQrTimeCard);
            pnlTime.Controls.Add(new Label { Location = new Point(16, 276), Size = new Size(336, 40), Font = new Font("Yu Gothic UI", 9F), ForeColor = Color.FromArgb(71, 85, 105), Text = "出勤・退勤打刻と月間シフト確認のみ利用可能（注文画面は非表示）。当日限定トークンで店外不正打刻を防止。" });
            _txtTimeCardUrl = new TextBox { Location = new Point(16, 322), Size = new Size(246, 28), ReadOnly = true, BackColor = Color.FromArgb(248, 250, 252), Font = new Font("Consolas", 8.8F), BorderStyle = BorderStyle.FixedSingle };
            pnlTime.Controls.Add(_txtTimeCardUrl);
            var btnCopyTime = MakeBtn("コピー", new Point(268, 320), new Size(84, 32), Color.FromArgb(2, 132, 199), Color.White);
            btnCopyTime.Font = new Font("Yu Gothic UI", 9.5F, FontStyle.Bold);
            btnCopyTime.Click += (s, e) => CopyUrlSafe(_txtTimeCardUrl.Text);
            pnlTime.Controls.Add(btnCopyTime);
            pnlTime.Controls.Add(new Label { Location = new Point(16, 358), Size = new Size(336, 28), Font = new Font("Yu Gothic UI", 8.8F, FontStyle.Bold), ForeColor = Color.FromArgb(15, 118, 110), TextAlign = ContentAlignment.MiddleCenter, Text = "★ タイムカード画面の「スマホ打刻QR」からも開けます" });
            Controls.Add(pnlTime);

            // ===== カード③ サーバー制御・設定 =====
            var pnlCfg = MakeCard("店内Wi-Fiサーバー制御 ＆ オプション設定", Color.FromArgb(51, 65, 85), new Point(20, 498), new Size(752, 242));
            // Its text and colour are set again by RefreshServerUi; the values here only hold
            // until the first refresh on Load.
            _btnToggleServer = MakeBtn("サーバー停止", new Point(18, 48), new Size(164, 42), Color.FromArgb(185, 28, 28), Color.White);
            _btnToggleServer.Click += BtnToggleServer_Click;
            pnlCfg.Controls.Add(_btnToggleServer);
            pnlCfg.Controls.Add(new Label { Location = new Point(198, 56), Size = new Size(80, 26), Font = new Font("Yu Gothic UI", 9.5F, FontStyle.Bold), Text = "待受ポート：" });
            // The 1024 to 65500 range is also enforced by the clamp in LoadSettingsToUi, since
            // setting Value outside Minimum and Maximum throws.
            _numPort = new NumericUpDown { Location = new Point(282, 54), Size = new Size(92, 28), Minimum = 1024, Maximum = 65500, Value = 18080, Font = new Font("Yu Gothic UI", 10F, FontStyle.Bold) };
            pnlCfg.Controls.Add(_numPort);
            var btnSaveCfg = MakeBtn("設定を保存", new Point(576, 48), new Size(156, 42), Color.FromArgb(30, 64, 175), Color.White);
            btnSaveCfg.Click += BtnSaveCfg_Click;
            pnlCfg.Controls.Add(btnSaveCfg);
            _chkAutoStart = new CheckBox { Location = new Point(20, 102), Size = new Size(340, 28), Font = new Font("Yu Gothic UI", 10F, FontStyle.Bold), Text = "POS起動時にスマホ連動サーバーを自動開始" };
            _chkAutoPrint = new CheckBox { Location = new Point(378, 102), Size = new Size(358, 28), Font = new Font("Yu Gothic UI", 10F, FontStyle.Bold), Text = "スマホ注文受信時に58mm注文伝票を自動印刷" };
            _chkAllowHandy = new CheckBox { Location = new Point(20, 136), Size = new Size(340, 28), Font = new Font("Yu Gothic UI", 10F), Text = "スマホハンディ注文・呼出を受け付ける" };
            _chkAllowTimeCard = new CheckBox { Location = new Point(378, 136), Size = new Size(358, 28), Font = new Font("Yu Gothic UI", 10F), Text = "スマホからの出退勤打刻・シフト確認を許可" };
            pnlCfg.Controls.Add(_chkAutoStart);
            pnlCfg.Controls.Add(_chkAutoPrint);
            pnlCfg.Controls.Add(_chkAllowHandy);
            pnlCfg.Controls.Add(_chkAllowTimeCard);
            pnlCfg.Controls.Add(new Label { Location = new Point(20, 174), Size = new Size(712, 54), Font = new Font("Yu Gothic UI", 8.8F), ForeColor = Color.FromArgb(100, 116, 139), Text = "※ POSと同じ店内Wi-Fiに接続されたスマホからアクセスできます（インターネット不要・月額サーバー費¥0）。\r\n※ 初回起動時にWindowsセキュリティの警告が出た場合は「プライベートネットワーク」を許可してください。" });
            Controls.Add(pnlCfg);

            // ===== カード④ 営業中リアルタイム速報プレビュー =====
            var pnlLive = MakeCard("③ 営業中オーナーLINE速報（オンライン専用）", Color.FromArgb(6, 199, 85), new Point(788, 88), new Size(432, 396));
            _txtLivePreview = new TextBox { Location = new Point(16, 46), Size = new Size(400, 206), Multiline = true, ReadOnly = true, ScrollBars = ScrollBars.Vertical, BackColor = Color.FromArgb(248, 250, 252), Font = new Font("Yu Gothic UI", 9.2F), BorderStyle = BorderStyle.FixedSingle };
            pnlLive.Controls.Add(_txtLivePreview);
            pnlLive.Controls.Add(new Label { Location = new Point(16, 264), Size = new Size(156, 28), Font = new Font("Yu Gothic UI", 9.5F, FontStyle.Bold), Text = "営業中自動速報間隔：", TextAlign = ContentAlignment.MiddleLeft });
            _cmbLiveInterval = new ComboBox { Location = new Point(174, 262), Size = new Size(242, 30), DropDownStyle = ComboBoxStyle.DropDownList, Font = new Font("Yu Gothic UI", 9.8F, FontStyle.Bold) };
            // Item order matters: the index is converted to minutes as 0, 60 and 120.
            _cmbLiveInterval.Items.AddRange(new object[] { "OFF（手動送信のみ）", "1時間ごとに自動送信", "2時間ごとに自動送信" });
            pnlLive.Controls.Add(_cmbLiveInterval);
            var btnSendLiveNow = MakeBtn("営業中速報を今すぐオーナーLINE送信", new Point(16, 302), new Size(400, 42), Color.FromArgb(6, 199, 85), Color.White);
            btnSendLiveNow.Font = new Font("Yu Gothic UI", 10.8F, FontStyle.Bold);
            btnSendLiveNow.Click += BtnSendLiveNow_Click;
            pnlLive.Controls.Add(btnSendLiveNow);
            var btnRefreshLive = MakeBtn("最新状況に更新", new Point(16, 352), new Size(194, 32), Color.FromArgb(71, 85, 105), Color.White);
            btnRefreshLive.Font = new Font("Yu Gothic UI", 9.2F, FontStyle.Bold);
            btnRefreshLive.Click += (s, e) => RefreshLivePreview();
            pnlLive.Controls.Add(btnRefreshLive);
            var btnLineSettings = MakeBtn("LINEトークン設定を開く", new Point(222, 352), new Size(194, 32), Color.FromArgb(30, 64, 175), Color.White);
            btnLineSettings.Font = new Font("Yu Gothic UI", 9.2F, FontStyle.Bold);
            // After the dialog closes, LoadSettingsToUi rereads both settings sources, so an
            // interval changed in that dialog shows here, but unsaved edits to the port and
            // checkboxes on this screen are also replaced by the saved values.
            btnLineSettings.Click += (s, e) => { using (var f = new FormOwnerReport()) f.ShowDialog(this); LoadSettingsToUi(); };
            pnlLive.Controls.Add(btnLineSettings);
            Controls.Add(pnlLive);

            // ===== カード⑤ 受信アクティビティログ =====
            var pnlLog = MakeCard("リアルタイム受信ログ（注文・呼出・スマホ打刻）", Color.FromArgb(217, 119, 6), new Point(788, 498), new Size(432, 242));
            _lstActivity = new ListBox { Location = new Point(16, 46), Size = new Size(400, 180), Font = new Font("Yu Gothic UI", 9F), BorderStyle = BorderStyle.FixedSingle, BackColor = Color.FromArgb(248, 250, 252), HorizontalScrollbar = true };
            pnlLog.Controls.Add(_lstActivity);
            Controls.Add(pnlLog);
        }

        /// <summary>
        /// Each card is a white bordered panel with a 5-pixel coloured stripe docked to its top and
        /// a title label inset 14 pixels from both sides; for a 368-pixel card the label is 368 -
        /// 28 = 340 pixels wide.
        /// </summary>
        static Panel MakeCard(string title, Color stripe, Point loc, Size sz)
        {
            return new Panel
            {
                Location = loc,
                Size = sz,
                BackColor = Color.White,
                BorderStyle = BorderStyle.FixedSingle,
                Controls =
                {
                    new Panel { Dock = DockStyle.Top, Height = 5, BackColor = stripe },
                    new Label { Location = new Point(14, 12), Size = new Size(sz.Width - 28, 26), Font = new Font("Yu Gothic UI", 10.8F, FontStyle.Bold), ForeColor = Color.FromArgb(15, 23, 42), Text = title }
                }            };
        }

        /// <summary>
        /// Every button is flat and borderless with a hand cursor; callers that need a smaller
        /// caption replace Font after this returns.
        /// </summary>
        static Button MakeBtn(string text, Point loc, Size sz, Color bg, Color fg)
        {
            var b = new Button
            {
                Text = text,
                Location = loc,
                Size = sz,
                BackColor = bg,
                ForeColor = fg,
                FlatStyle = FlatStyle.Flat,
                Font = new Font("Yu Gothic UI", 10F, FontStyle.Bold),
                Cursor = Cursors.Hand
            };
            b.FlatAppearance.BorderSize = 0;
            return b;
        }

        #endregion

        #region UI反映

        /// <summary>
        /// Copies saved values into the controls without touching the server's running state.
        /// </summary>
        void LoadSettingsToUi()
        {
            var cfg = _server.Settings;
            // The saved port is clamped into the control's range because an out-of-range Value
            // throws; a stored 80 shows as 1024 and 70000 as 65500.
            _numPort.Value = Math.Max(1024, Math.Min(65500, cfg.Port));
            _chkAutoStart.Checked = cfg.AutoStartOnLaunch;
            _chkAutoPrint.Checked = cfg.AutoPrintOrderSlip;
            _chkAllowHandy.Checked = cfg.AllowHandyOrder;
            _chkAllowTimeCard.Checked = cfg.AllowMobileTimeCard;

            var rpt = OwnerReportManager.LoadSettings();
            // Saved minutes are bucketed down: 180 gives index 2, 90 gives index 1, 30 gives index
            // 0. Saving converts back to exactly 0, 60 or 120, so a stored 90 becomes 60 after the
            // next save.
            _cmbLiveInterval.SelectedIndex = rpt.LineLiveReportIntervalMinutes >= 120 ? 2 : rpt.LineLiveReportIntervalMinutes >= 60 ? 1 : 0;
        }

        /// <summary>
        /// The running branch fills the URLs and QR images from the server; the stopped branch puts
        /// placeholder text in the URL boxes, which CopyUrlSafe refuses to copy because it does not
        /// start with http.
        /// </summary>
        void RefreshServerUi()
        {
            if (_server.IsRunning)
            {
                _lblStatusBadge.BackColor = Color.FromArgb(5, 122, 85);
                // The badge shows the port the server is actually using, ActivePort, next to
                // LocalIp, rather than the value in the port box.
                _lblStatusBadge.Text = "● 稼働中  " + _server.LocalIp + ":" + _server.ActivePort;
                _btnToggleServer.BackColor = Color.FromArgb(185, 28, 28);
                _btnToggleServer.Text = "サーバー停止";
                _txtHandyUrl.Text = _server.HandyUrl;
                _txtTimeCardUrl.Text = _server.TimeCardUrl;
                SetQrImage(_picQrHandy, _server.HandyUrl);
                SetQrImage(_picQrTimeCard, _server.TimeCardUrl);
            }
            else
            {
                _lblStatusBadge.BackColor = Color.FromArgb(100, 116, 139);
                _lblStatusBadge.Text = "● 停止中";
                _btnToggleServer.BackColor = Color.FromArgb(5, 150, 105);
                _btnToggleServer.Text = "サーバー開始";
                _txtHandyUrl.Text = "（サーバー開始でQRとURLを表示）";
                _txtTimeCardUrl.Text = "（サーバー開始でQRとURLを表示）";
                ClearQrImage(_picQrHandy);
                ClearQrImage(_picQrTimeCard);
            }
        }

        /// <summary>
        /// The new image is assigned before the old one is disposed, so the PictureBox never holds
        /// a disposed image; if generation throws, the old image stays in place.
        /// </summary>
        static void SetQrImage(PictureBox pic, string url)
        {
            try
            {
                var old = pic.Image;
                // A 210 by 210 image in the 220-pixel Zoom box leaves a small white margin around
                // the code.
                pic.Image = QrCodeGenerator.ForInstagram(url, 210, 210);
                if (old != null) old.Dispose();
            }
            catch { }
        }

        /// <summary>
        /// Uses the same assign-then-dispose order as SetQrImage, so the box is empty before the
        /// old bitmap is freed.
        /// </summary>
        static void ClearQrImage(PictureBox pic)
        {
            var old = pic.Image;
            pic.Image = null;
            if (old != null) old.Dispose();
        }

        /// <summary>
        /// Only builds and displays the current snapshot text; nothing is sent and no settings are
        /// saved.
        /// </summary>
        void RefreshLivePreview()
        {
            var snap = OwnerReportManager.BuildLiveMidShiftSnapshot();
            _txtLivePreview.Text = snap.FormatLineMessage();
        }

        /// <summary>
        /// Shows at most the first 30 events in the order GetRecentEvents returns them, each
        /// formatted like "[21:05:33] message"; with no events a single placeholder line is shown
        /// instead.
        /// </summary>
        void RefreshActivityLog()
        {
            var events = _server.GetRecentEvents();
            // BeginUpdate and EndUpdate suspend repainting so the clear and up to 30 additions
            // redraw the list once.
            _lstActivity.BeginUpdate();
            _lstActivity.Items.Clear();
            if (events.Count == 0)
            {
                _lstActivity.Items.Add("まだスマホからの受信履歴はありません。");
            }
            else
            {
                foreach (var ev in events.Take(30))
                    _lstActivity.Items.Add(string.Format("[{0:HH:mm:ss}] {1}", ev.Timestamp, ev.Message));
            }
            _lstActivity.EndUpdate();
        }

        #endregion

        #region ボタン動作

        /// <summary>
        /// Start reports failure through its return value, and then LastError supplies the text for
        /// the message box; the UI is refreshed in every branch so the badge and button follow the
        /// actual outcome.
        /// </summary>
        void BtnToggleServer_Click(object sender, EventArgs e)
        {
            if (_server.IsRunning)
            {
                _server.Stop();
            }
            else
            {
                if (!_server.Start())
                    FormMessageBox.Show("スマホ連動サーバーを起動できませんでした。\n" + _server.LastError, MessageBoxIcon.Error);
            }
            RefreshServerUi();
        }

        /// <summary>
        /// Server settings are rebuilt from the controls alone, so any MobileLinkSettings member
        /// not set in this initializer takes the type's default rather than its saved value. Report
        /// settings, by contrast, are loaded, changed in one field and saved, which keeps the
        /// fields this screen does not show.
        /// </summary>
        void BtnSaveCfg_Click(object sender, EventArgs e)
        {
            var cfg = new MobileLinkSettings
            {
                AutoStartOnLaunch = _chkAutoStart.Checked,
                Port = (int)_numPort.Value,
                AutoPrintOrderSlip = _chkAutoPrint.Checked,
                AllowHandyOrder = _chkAllowHandy.Checked,
                AllowMobileTimeCard = _chkAllowTimeCard.Checked
            };
            _server.ApplySettings(cfg);

            var rpt = OwnerReportManager.LoadSettings();
            // Inverse of the mapping in LoadSettingsToUi: index 2 gives 120, index 1 gives 60, and
            // anything else, including -1 when nothing is selected, gives 0.
            rpt.LineLiveReportIntervalMinutes = _cmbLiveInterval.SelectedIndex == 2 ? 120 : _cmbLiveInterval.SelectedIndex == 1 ? 60 : 0;
            OwnerReportManager.SaveSettings(rpt);

            // Refreshing after ApplySettings makes the badge, URLs and QR codes follow whatever
            // the server now reports.
            RefreshServerUi();
            FormMessageBox.Show("スマホ連動・営業中LINE速報の設定を保存しました。", MessageBoxIcon.Information);
        }

        /// <summary>
        /// The interval choice is saved before sending, so a manual send also stores the current
        /// selection, and the same settings object is passed to the send call.
        /// </summary>
        void BtnSendLiveNow_Click(object sender, EventArgs e)
        {
            var rpt = OwnerReportManager.LoadSettings();
            rpt.LineLiveReportIntervalMinutes = _cmbLiveInterval.SelectedIndex == 2 ? 120 : _cmbLiveInterval.SelectedIndex == 1 ? 60 : 0;
            OwnerReportManager.SaveSettings(rpt);

            string err;
            LiveMidShiftSnapshot snap;
            // Both branches show the returned snapshot, so the preview displays the message
            // content whether or not it was delivered; on failure err carries the reason shown to
            // the user.
            if (OwnerReportManager.SendLiveStatusToOwnerLine(false, out err, out snap, rpt))
            {
                _txtLivePreview.Text = snap.FormatLineMessage();
                FormMessageBox.Show("✔ 営業中リアルタイム速報をオーナーLINEへ送信しました！", MessageBoxIcon.Information);
            }
            else
            {
                _txtLivePreview.Text = snap.FormatLineMessage();
                FormMessageBox.Show("LINE送信できませんでした：\n" + err + "\n\n右下の「LINEトークン設定を開く」から設定を確認してください。", MessageBoxIcon.Warning);
            }
        }

        /// <summary>
        /// Copies only text beginning with http, case-insensitive, so the placeholder shown while
        /// the server is stopped, or an empty box, does nothing and shows no message.
        /// </summary>
        static void CopyUrlSafe(string url)
        {
            if (string.IsNullOrWhiteSpace(url) || !url.StartsWith("http", StringComparison.OrdinalIgnoreCase))
                return;
            // Clipboard access can throw when another process holds the clipboard; in that case
            // nothing is copied and no message appears.
            try
            {
                Clipboard.SetText(url);
                FormMessageBox.Show("URLをクリップボードにコピーしました。\n" + url, MessageBoxIcon.Information);
            }
            catch { }
        }

        #endregion
    }
}
