/*
 * The app update screen (システム設定 → アップデート確認), on UpdateManager's API as it is: shows
 * the current version, saves the manifest URL (latest.json) and the check at start, checks for an
 * update, refuses to install during business, makes a safety backup before updating, downloads
 * and checks SHA-256 (with a progress bar), closes the app once the installer starts, and updates
 * by hand from an installer on a USB drive or the like.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using ObtaFen.Net.Classes;
using ObtaFen.Net.Controls;

namespace ObtaFen.Net.Forms
{
    /// <summary>
    /// アプリ内アップデート画面
    /// </summary>
    public class FormAppUpdate : Form
    {
        private Label _lblCurrent, _lblStatus, _lblProgress;
        private TextBox _txtUrl, _txtNotes;
        private CheckBox _chkAutoCheck;
        private Button _btnSave, _btnCheck, _btnInstall, _btnManual, _btnClose;
        private ProgressBar _progress;

        /// <summary>直近の確認で見つかった新バージョンのマニフェスト（無ければ null）。</summary>
        private AppUpdateManifest _manifest;

        /// <summary>ダウンロード・起動中は閉じられないようにする。</summary>
        private bool _busy;

        /// <summary>
        /// The layout is built first so that LoadToUi has controls to fill with the saved settings.
        /// </summary>
        public FormAppUpdate()
        {
            InitializeLayout();
            Functions.RoundedCornersForm(this);
            LoadToUi();
        }

        private void InitializeLayout()
        {
            this.AutoScaleMode = AutoScaleMode.None;
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.StartPosition = FormStartPosition.CenterParent;
            this.ClientSize = new Size(900, 640);
            this.BackColor = Color.FromArgb(241, 245, 249);
            this.Font = new Font("メイリオ", 10F);
            this.Text = "ObtaFen.Net アップデート";

            Panel topBar = new Panel { Dock = DockStyle.Top, Height = 64, BackColor = Color.FromArgb(15, 23, 42) };
            Label header = new Label { Location = new Point(22, 8), Size = new Size(850, 30), Font = new Font("メイリオ", 14F, FontStyle.Bold), ForeColor = Color.White, Text = "⬆ アプリのアップデート" };
            Label headerSub = new Label { Location = new Point(24, 38), Size = new Size(850, 20), Font = new Font("メイリオ", 8.8F), ForeColor = Color.FromArgb(148, 163, 184), Text = "更新は閉店（CLOSE）後に行ってください。インストール前にDBの安全バックアップを自動作成します。" };
            topBar.Controls.Add(header);
            topBar.Controls.Add(headerSub);
            topBar.Controls.Add(new Panel { Dock = DockStyle.Bottom, Height = 4, BackColor = Color.FromArgb(37, 99, 235) });
            this.Controls.Add(topBar);

            GroupBox grpConfig = new GroupBox { Location = new Point(20, 76), Size = new Size(860, 150), Font = new Font("メイリオ", 10F, FontStyle.Bold), BackColor = Color.White, Text = " 1. 現在のバージョン・配信設定 " };
            _lblCurrent = new Label { Location = new Point(18, 28), Size = new Size(820, 26), Font = new Font("メイリオ", 10.5F, FontStyle.Bold), ForeColor = Color.FromArgb(30, 64, 175) };
            Label lblUrl = new Label { Location = new Point(18, 62), Size = new Size(190, 28), Font = new Font("メイリオ", 9.4F, FontStyle.Bold), TextAlign = ContentAlignment.MiddleLeft, Text = "配信URL（latest.json）：" };
            _txtUrl = new TextBox { Location = new Point(210, 62), Size = new Size(628, 28), Font = new Font("Consolas", 9.5F), ImeMode = ImeMode.Disable };
            _chkAutoCheck = new CheckBox { Location = new Point(18, 102), Size = new Size(500, 28), Font = new Font("メイリオ", 9.4F, FontStyle.Bold), Text = "起動時に新しいバージョンを自動で確認する" };
            _btnSave = MakeBtn("配信設定を保存", new Point(608, 98), new Size(230, 40), Color.FromArgb(15, 23, 42));
            _btnSave.Click += BtnSave_Click;
            grpConfig.Controls.AddRange(new Control[] { _lblCurrent, lblUrl, _txtUrl, _chkAutoCheck, _btnSave });
            this.Controls.Add(grpConfig);

            GroupBox grpUpdate = new GroupBox { Location = new Point(20, 236), Size = new Size(860, 324), Font = new Font("メイリオ", 10F, FontStyle.Bold), BackColor = Color.White, Text = " 2. 更新の確認・インストール " };
            _btnCheck = MakeBtn("更新を確認", new Point(18, 28), new Size(230, 44), Color.FromArgb(37, 99, 235));
            _btnCheck.Click += BtnCheck_Click;
            _lblStatus = new Label { Location = new Point(262, 28), Size = new Size(576, 44), Font = new Font("メイリオ", 9.6F, FontStyle.Bold), TextAlign = ContentAlignment.MiddleLeft, Text = "「更新を確認」を押すと配信サーバーへ最新バージョンを照会します。" };
            _txtNotes = new TextBox { Location = new Point(18, 82), Size = new Size(820, 120), Multiline = true, ReadOnly = true, ScrollBars = ScrollBars.Vertical, Font = new Font("メイリオ", 9.2F), BackColor = Color.FromArgb(248, 250, 252) };
            _progress = new ProgressBar { Location = new Point(18, 212), Size = new Size(820, 22), Minimum = 0, Maximum = 100 };
            _lblProgress = new Label { Location = new Point(18, 236), Size = new Size(820, 24), Font = new Font("メイリオ", 9F), ForeColor = Color.FromArgb(71, 85, 105) };
            _btnInstall = MakeBtn("ダウンロードしてインストール", new Point(18, 266), new Size(380, 44), Color.FromArgb(5, 150, 105));
            _btnInstall.Enabled = false;
            _btnInstall.Click += BtnInstall_Click;
            _btnManual = MakeBtn("USB等のインストーラーから手動更新", new Point(458, 266), new Size(380, 44), Color.FromArgb(180, 83, 9));
            _btnManual.Click += BtnManual_Click;
            grpUpdate.Controls.AddRange(new Control[] { _btnCheck, _lblStatus, _txtNotes, _progress, _lblProgress, _btnInstall, _btnManual });
            this.Controls.Add(grpUpdate);

            _btnClose = MakeBtn("閉じる", new Point(680, 578), new Size(200, 44), Color.FromArgb(51, 65, 85));
            _btnClose.Click += (s, e) => Close();
            this.Controls.Add(_btnClose);

            // Closing is cancelled while busy, including from the title bar. LaunchAndExit clears
            // the flag before Application.Exit so the exit itself is not blocked.
            this.FormClosing += (s, e) => { if (_busy) e.Cancel = true; };
        }

        /// <summary>
        /// Builds a rounded, borderless ButtonEx typed as Button. The FlatAppearance initializer
        /// sets BorderSize on the button's existing appearance object.
        /// </summary>
        private static Button MakeBtn(string text, Point loc, Size size, Color back)
        {
            return new ButtonEx
            {
                Text = text,
                Location = loc,
                Size = size,
                BackColor = back,
                ForeColor = Color.White,
                CornerRadius = 18,
                FlatStyle = FlatStyle.Flat,
                Font = new Font("メイリオ", 9.6F, FontStyle.Bold),
                Cursor = Cursors.Hand,
                UseVisualStyleBackColor = false,
                FlatAppearance = { BorderSize = 0 }
            };
        }

        /// <summary>
        /// Called again after saving so the fields show what was actually stored, for example the
        /// default URL after a blank entry.
        /// </summary>
        private void LoadToUi()
        {
            AppUpdateSettings s = UpdateManager.LoadSettings();
            _lblCurrent.Text = "現在のバージョン：v" + UpdateManager.GetCurrentVersion();
            _txtUrl.Text = s.ManifestUrl ?? string.Empty;
            _chkAutoCheck.Checked = s.AutoCheckOnStartup;
        }

        /// <summary>空欄なら既定の配信URLに戻して保存する。</summary>
        private void BtnSave_Click(object sender, EventArgs e)
        {
            // A blank URL is replaced by the default, and any other URL is trimmed before saving.
            AppUpdateSettings s = new AppUpdateSettings
            {
                ManifestUrl = string.IsNullOrWhiteSpace(_txtUrl.Text) ? UpdateManager.DefaultManifestUrl : _txtUrl.Text.Trim(),
                AutoCheckOnStartup = _chkAutoCheck.Checked
            };
            UpdateManager.SaveSettings(s);
            LoadToUi();
            FormMessageBox.Show("アップデートの配信設定を保存しました。", MessageBoxIcon.Information);
        }

        /// <summary>画面の配信URLで照会する（保存前の接続確認も兼ねる）。</summary>
        private async void BtnCheck_Click(object sender, EventArgs e)
        {
            // The buttons are disabled before the await so a second click cannot start another
            // check or an install while this one runs.
            SetBusy(true);
            // The previous result is cleared first, so a failed or no-update check cannot leave a
            // stale manifest for Install.
            _manifest = null;
            _btnInstall.Enabled = false;
            _lblStatus.Text = "配信サーバーへ照会しています...";
            _txtNotes.Text = string.Empty;
            try
            {
                AppUpdateCheckResult r = await UpdateManager.CheckForUpdateAsync(_txtUrl.Text);
                _lblStatus.Text = r.Message;
                // Green when an update exists, dark when up to date, red when the check failed.
                _lblStatus.ForeColor = r.Success ? (r.HasUpdate ? Color.FromArgb(5, 150, 105) : Color.FromArgb(15, 23, 42)) : Color.FromArgb(185, 28, 28);
                // The release notes are shown whenever a manifest came back, even with no update.
                // Only HasUpdate stores it as the manifest to install.
                if (r.Success && r.Manifest != null)
                {
                    AppUpdateManifest m = r.Manifest;
                    _txtNotes.Text = "配布バージョン：v" + UpdateManager.NormalizeVersionString(m.Version)
                        + (string.IsNullOrEmpty(m.ReleasedAt) ? "" : "（公開日：" + m.ReleasedAt + "）")
                        + "\r\nサイズ：" + CloudBackupManager.FormatBytes(m.FileSizeBytes)
                        + "\r\nSHA-256：" + (string.IsNullOrEmpty(m.Sha256) ? "（検証なし）" : m.Sha256)
                        + "\r\n\r\n" + (m.Notes ?? string.Empty).Replace("\n", "\r\n");
                    if (r.HasUpdate)
                    {
                        _manifest = m;
                    }
                }
            }
            finally
            {
                SetBusy(false);
                // Runs in finally, so the buttons come back even when the check throws. Install is
                // enabled only when a newer manifest was kept.
                _btnInstall.Enabled = _manifest != null;
            }
        }

        private async void BtnInstall_Click(object sender, EventArgs e)
        {
            // It returns before SetBusy, so declining or a refused install leaves the buttons as
            // they were.
            if (_manifest == null || !ConfirmBeforeInstall("v" + UpdateManager.NormalizeVersionString(_manifest.Version) + " をダウンロードしてインストールします。"))
            {
                return;
            }
            SetBusy(true);
            try
            {
                _lblProgress.Text = "インストーラーをダウンロードしています...";
                // Progress is created on the UI thread, so its callback runs there and may touch
                // the controls. The value is clamped to the bar's 0–100 range (105 → 100), while
                // the label shows the raw percentage.
                Progress<int> prog = new Progress<int>(p =>
                {
                    _progress.Value = Math.Max(0, Math.Min(100, p));
                    _lblProgress.Text = "ダウンロード中... " + p + "%";
                });
                AppUpdateDownloadResult d = await UpdateManager.DownloadAndVerifyInstallerAsync(_manifest, prog);
                // On failure it returns after the message, and the finally block clears the busy
                // state.
                if (!d.Success)
                {
                    _lblProgress.Text = "ダウンロード失敗";
                    FormMessageBox.Show(d.ErrorMessage, MessageBoxIcon.Error);
                    return;
                }
                _lblProgress.Text = "ダウンロード・検証完了（SHA-256：" + d.ComputedSha256 + "）";
                // On a successful launch the app exits. Otherwise the finally block re-enables the
                // screen after the error message.
                LaunchAndExit(d.DownloadedFilePath);
            }
            finally
            {
                SetBusy(false);
            }
        }

        /// <summary>
        /// The manual path skips the download and hash check but goes through the same open-shop
        /// check, confirmation and backup before launching.
        /// </summary>
        private void BtnManual_Click(object sender, EventArgs e)
        {
            string path;
            using (OpenFileDialog dlg = new OpenFileDialog { Title = "インストーラーを選択", Filter = "インストーラー (*.exe)|*.exe|すべてのファイル (*.*)|*.*" })
            {
                if (dlg.ShowDialog(this) != DialogResult.OK) return;
                path = dlg.FileName;
            }
            if (!ConfirmBeforeInstall("選択したインストーラーで更新します。\n" + path)) return;
            LaunchAndExit(path);
        }

        /// <summary>
        /// 営業中（当日の未精算伝票あり）はインストールを拒否し、確認後に更新前の安全バックアップを作る。
        /// バックアップに失敗した場合は続行するか確認する。
        /// </summary>
        private bool ConfirmBeforeInstall(string message)
        {
            // The open-shop check comes before the confirmation and the backup, so nothing is
            // written while slips are open.
            if (UpdateManager.IsShopCurrentlyOpen())
            {
                FormMessageBox.Show("営業中（未精算の伝票があります）のため更新できません。\n閉店（CLOSE）処理の後に更新してください。", MessageBoxIcon.Warning);
                return false;
            }
            if (FormMessageBox.Show(message + "\n更新中はアプリが終了します。よろしいですか？", MessageBoxIcon.Question) != DialogResult.Yes)
            {
                return false;
            }
            _lblProgress.Text = "更新前の安全バックアップを作成しています...";
            // Refresh paints the label now, because the backup blocks the UI thread until it
            // returns.
            Refresh();
            BackupRunResult b = UpdateManager.CreatePreUpdateSafetyBackup();
            _lblProgress.Text = "安全バックアップ：" + b.GetShortReport();
            // A backup that reports failure, or that saved no files, counts as failed. The user
            // may still choose to continue without it.
            if (!b.Success || b.SavedPaths.Count == 0)
            {
                return FormMessageBox.Show("更新前の安全バックアップに失敗しました。\n" + b.GetShortReport() + "\nバックアップなしで更新を続けますか？", MessageBoxIcon.Question) == DialogResult.Yes;
            }
            return true;
        }

        /// <summary>インストーラーを無音モードで起動し、インストールの妨げにならないようアプリを終了する。</summary>
        private void LaunchAndExit(string installerPath)
        {
            if (!UpdateManager.LaunchSilentInstaller(installerPath, out string err))
            {
                FormMessageBox.Show("インストーラーを起動できませんでした。\n" + err, MessageBoxIcon.Error);
                return;
            }
            FormMessageBox.Show("インストーラーを起動しました。アプリを終了します。\n更新完了後に自動で再起動します。", MessageBoxIcon.Information);
            // Cleared before Application.Exit because the FormClosing handler cancels closing
            // while busy.
            _busy = false;
            Application.Exit();
        }

        /// <summary>
        /// One switch for every action button, including Close, and the cursor. Install comes back
        /// only when a manifest is held.
        /// </summary>
        private void SetBusy(bool busy)
        {
            _busy = busy;
            _btnCheck.Enabled = !busy;
            _btnInstall.Enabled = !busy && _manifest != null;
            _btnManual.Enabled = !busy;
            _btnSave.Enabled = !busy;
            _btnClose.Enabled = !busy;
            Cursor = busy ? Cursors.WaitCursor : Cursors.Default;
        }
    }
}
