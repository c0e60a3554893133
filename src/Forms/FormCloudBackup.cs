/*
 * Builds a fixed-layout dialog for encrypted cloud backup: it edits the backup settings, uploads
 * on demand, lists stored backups and restores a chosen one. The constructor first creates every
 * control with empty captions. ApplyLocalizedTexts then fills in captions and fonts through L, and
 * LoadToUi copies the stored settings and the online and licence state into the form. Each action
 * rebuilds a settings object from the current inputs with BuildSettingsFromUi and passes it to
 * CloudBackupManager. Upload and restore run inside FormCloudTransferProgress.RunModal. Fetched
 * entries sit in _cloudEntries in the same order as the ListView rows, and restore finds the
 * chosen entry by row index.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using ObtaFen.Net.Classes;
using ObtaFen.Net.Controls;

namespace ObtaFen.Net.Forms
{
    /// <summary>
    /// クラウドバックアップ（暗号化・ワンクリック復元）専用画面
    /// </summary>
    public class FormCloudBackup : Form
    {
        /// <summary>
        /// Every control field starts as null! and only InitializeLayout assigns it, so no other
        /// method may run before InitializeLayout has finished.
        /// </summary>
        private Label _lblHeader = null!, _lblHeaderSub = null!, _lblPrereqBanner = null!, _lblStatusLine = null!;
        private GroupBox _grpConfig = null!, _grpHistory = null!;

        private CheckBox _chkEnabled = null!, _chkAutoOnClose = null!;
        private Label _lblPass = null!, _lblPassWarn = null!, _lblEndpoint = null!;
        private TextBox _txtPass = null!, _txtEndpoint = null!;
        private CheckBox _chkShowPass = null!;
        private Button _btnSave = null!, _btnUploadNow = null!;

        private ListView _lvCloud = null!;
        private Button _btnFetchList = null!, _btnRestoreCloud = null!, _btnClose = null!;

        /// <summary>
        /// Holds the entries from the latest list fetch. Entry i always matches ListView row i
        /// because FetchCloudListSafe clears and refills both in the same pass.
        /// </summary>
        private List<CloudBackupEntry> _cloudEntries = new List<CloudBackupEntry>();

        /// <summary>
        /// The call order matters: ApplyLocalizedTexts and LoadToUi write into controls that exist
        /// only after InitializeLayout, and captions must be set before the status line is built.
        /// </summary>
        public FormCloudBackup()
        {
            InitializeLayout();
            Functions.RoundedCornersForm(this);
            ApplyLocalizedTexts();
            LoadToUi();
        }

        /// <summary>
        /// Picks one of four caption variants from AppLocalizer.CurrentLanguage. Any language
        /// outside ZhTw, ZhCn and En, including the default, falls back to the first (Japanese)
        /// argument, so every call must pass all four strings.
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

        private void InitializeLayout()
        {
            // Scaling is off because every control below is placed with absolute pixel coordinates
            // inside a fixed 1020x720 client area; scaling would shift them out of line.
            this.AutoScaleMode = AutoScaleMode.None;
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.StartPosition = FormStartPosition.CenterParent;
            this.ClientSize = new Size(1020, 720);
            this.BackColor = Color.FromArgb(241, 245, 249);
            this.Font = new Font("Yu Gothic UI", 10F, FontStyle.Regular);

            Panel topBar = new Panel { Dock = DockStyle.Top, Height = 68, BackColor = Color.FromArgb(15, 23, 42) };
            // The 4-pixel strip docks to the bottom of the top bar, while the two header labels
            // use fixed locations above it.
            Panel marker = new Panel { Dock = DockStyle.Bottom, Height = 4, BackColor = Color.FromArgb(16, 185, 129) };
            _lblHeader = new Label { Location = new Point(22, 9), Size = new Size(860, 30), Font = new Font("Yu Gothic UI", 14.5F, FontStyle.Bold), ForeColor = Color.White };
            _lblHeaderSub = new Label { Location = new Point(24, 40), Size = new Size(880, 20), Font = new Font("Yu Gothic UI", 8.8F), ForeColor = Color.FromArgb(148, 163, 184) };
            topBar.Controls.Add(_lblHeader);
            topBar.Controls.Add(_lblHeaderSub);
            topBar.Controls.Add(marker);
            this.Controls.Add(topBar);

            // The prerequisite banner and the status pane sit at fixed Y offsets (80 and 150). The
            // two group boxes start below them at 204 and 438, so changing one height means moving
            // everything beneath it.
            Panel prereqPane = new Panel { Location = new Point(20, 80), Size = new Size(980, 62), BackColor = Color.FromArgb(255, 251, 235), BorderStyle = BorderStyle.FixedSingle };
            Panel prereqAccent = new Panel { Dock = DockStyle.Left, Width = 7, BackColor = Color.FromArgb(217, 119, 6) };
            _lblPrereqBanner = new Label { Location = new Point(18, 6), Size = new Size(950, 50), Font = new Font("Yu Gothic UI", 9.4F, FontStyle.Bold), ForeColor = Color.FromArgb(146, 64, 14), TextAlign = ContentAlignment.MiddleLeft };
            prereqPane.Controls.Add(_lblPrereqBanner);
            prereqPane.Controls.Add(prereqAccent);
            this.Controls.Add(prereqPane);

            Panel statusPane = new Panel { Location = new Point(20, 150), Size = new Size(980, 44), BackColor = Color.White, BorderStyle = BorderStyle.FixedSingle };
            _lblStatusLine = new Label { Location = new Point(14, 8), Size = new Size(952, 26), Font = new Font("Yu Gothic UI", 9.6F, FontStyle.Bold), ForeColor = Color.FromArgb(15, 23, 42), TextAlign = ContentAlignment.MiddleLeft };
            statusPane.Controls.Add(_lblStatusLine);
            this.Controls.Add(statusPane);

            _grpConfig = new GroupBox { Location = new Point(20, 204), Size = new Size(980, 224), Font = new Font("Yu Gothic UI", 10F, FontStyle.Bold), ForeColor = Color.FromArgb(15, 23, 42), BackColor = Color.White };

            _chkEnabled = new CheckBox { Location = new Point(18, 28), Size = new Size(440, 26), Font = new Font("Yu Gothic UI", 9.6F, FontStyle.Bold), ForeColor = Color.FromArgb(5, 150, 105) };
            _chkAutoOnClose = new CheckBox { Location = new Point(468, 28), Size = new Size(494, 26), Font = new Font("Yu Gothic UI", 9.5F, FontStyle.Bold), ForeColor = Color.FromArgb(30, 64, 175) };

            _lblPass = new Label { Location = new Point(18, 66), Size = new Size(216, 28), Font = new Font("Yu Gothic UI", 9.4F, FontStyle.Bold), TextAlign = ContentAlignment.MiddleLeft };
            // IME input is disabled and the text is masked by default, so the passphrase is typed
            // as plain characters and stays hidden until the show-text box is ticked.
            _txtPass = new TextBox { Location = new Point(238, 66), Size = new Size(340, 28), Font = new Font("Consolas", 10F), ImeMode = ImeMode.Disable, UseSystemPasswordChar = true };
            _chkShowPass = new CheckBox { Location = new Point(588, 68), Size = new Size(126, 24), Font = new Font("Yu Gothic UI", 9F) };
            // Ticking the checkbox clears UseSystemPasswordChar, which reveals the passphrase;
            // unticking masks it again.
            _chkShowPass.CheckedChanged += (s, e) => _txtPass.UseSystemPasswordChar = !_chkShowPass.Checked;
            _lblPassWarn = new Label { Location = new Point(238, 98), Size = new Size(724, 24), Font = new Font("Yu Gothic UI", 8.6F, FontStyle.Bold), ForeColor = Color.FromArgb(185, 28, 28), TextAlign = ContentAlignment.MiddleLeft };

            _lblEndpoint = new Label { Location = new Point(18, 128), Size = new Size(216, 28), Font = new Font("Yu Gothic UI", 9.3F, FontStyle.Bold), TextAlign = ContentAlignment.MiddleLeft };
            _txtEndpoint = new TextBox { Location = new Point(238, 128), Size = new Size(470, 28), Font = new Font("Consolas", 9.5F), ImeMode = ImeMode.Disable };

            // Buttons are created with empty text because ApplyLocalizedTexts assigns their
            // captions later.
            _btnSave = MakeBtn("", new Point(238, 168), new Size(230, 42), Color.FromArgb(15, 23, 42), Color.White);
            _btnSave.Click += BtnSave_Click;
            _btnUploadNow = MakeBtn("", new Point(576, 168), new Size(384, 42), Color.FromArgb(5, 150, 105), Color.White);
            _btnUploadNow.Click += BtnUploadNow_Click;

            _grpConfig.Controls.AddRange(new Control[] { _chkEnabled, _chkAutoOnClose, _lblPass, _txtPass, _chkShowPass, _lblPassWarn, _lblEndpoint, _txtEndpoint, _btnSave, _btnUploadNow });
            this.Controls.Add(_grpConfig);

            _grpHistory = new GroupBox { Location = new Point(20, 438), Size = new Size(980, 214), Font = new Font("Yu Gothic UI", 10F, FontStyle.Bold), ForeColor = Color.FromArgb(15, 23, 42), BackColor = Color.White };
            _lvCloud = new ListView { Location = new Point(18, 28), Size = new Size(944, 124), View = View.Details, FullRowSelect = true, GridLines = true, MultiSelect = false, Font = new Font("Yu Gothic UI", 9.5F) };
            // The three column headers start blank and are named in ApplyLocalizedTexts. The third
            // column is right-aligned for the size text.
            _lvCloud.Columns.Add("", 210);
            _lvCloud.Columns.Add("", 570);
            _lvCloud.Columns.Add("", 130, HorizontalAlignment.Right);

            _btnFetchList = MakeBtn("", new Point(18, 162), new Size(230, 40), Color.FromArgb(30, 64, 175), Color.White);
            _btnFetchList.Click += BtnFetchList_Click;
            _btnRestoreCloud = MakeBtn("", new Point(576, 162), new Size(386, 40), Color.FromArgb(185, 28, 28), Color.White);
            _btnRestoreCloud.Click += BtnRestoreCloud_Click;

            _grpHistory.Controls.AddRange(new Control[] { _lvCloud, _btnFetchList, _btnRestoreCloud });
            this.Controls.Add(_grpHistory);

            _btnClose = MakeBtn("", new Point(800, 664), new Size(200, 42), Color.FromArgb(51, 65, 85), Color.White);
            // Closing only dismisses the dialog; unsaved edits in the settings box are not stored.
            _btnClose.Click += (s, e) => Close();
            this.Controls.Add(_btnClose);
        }

        private void ApplyLocalizedTexts()
        {
            // Fonts are rebuilt from the family for the current language and replace the ones set
            // in InitializeLayout. Buttons, text boxes, the list view and the smaller labels keep
            // their earlier fonts, or inherit from the form where they set none.
            string fontFam = AppLocalizer.GetFontFamilyName(AppLocalizer.CurrentLanguage);
            this.Font = new Font(fontFam, 10f);
            _lblHeader.Font = new Font(fontFam, 14.2F, FontStyle.Bold);
            _lblHeaderSub.Font = new Font(fontFam, 8.8F);
            _lblPrereqBanner.Font = new Font(fontFam, 9.3F, FontStyle.Bold);
            _lblStatusLine.Font = new Font(fontFam, 9.5F, FontStyle.Bold);
            _grpConfig.Font = new Font(fontFam, 10F, FontStyle.Bold);
            _grpHistory.Font = new Font(fontFam, 10F, FontStyle.Bold);
            _chkEnabled.Font = new Font(fontFam, 9.5F, FontStyle.Bold);
            _chkAutoOnClose.Font = new Font(fontFam, 9.4F, FontStyle.Bold);

            this.Text = L("ObtaFen.Net 暗号化クラウドバックアップ（cloudvault.example）", "ObtaFen.Net 加密雲端備份（cloudvault.example）", "ObtaFen.Net 加密云端备份（cloudvault.example）", "ObtaFen.Net Encrypted Cloud Backup (cloudvault.example)");
            _lblHeader.Text = L("☁ ゼロ知識 AES-256 暗号化クラウドバックアップ・代替機復元", "☁ 零知識 AES-256 加密雲端備份・備用機還原", "☁ 零知识 AES-256 加密云端备份・备用机还原", "☁ Zero-Knowledge AES-256 Cloud Backup & Restore");
            _lblHeaderSub.Text = L("店舗端末内で暗号化してからクラウドへ退避（最新10世代自動管理）。水没・盗難時も代替機へワンクリック復旧できます。", "於平板端完成加密後再上傳雲端（自動保留最新10份），泡水或失竊時可於備用機一鍵還原。", "在平板端完成加密后再上传云端（自动保留最新10份），进水或丢失时可在备用机一键还原。", "Encrypted on-device before upload (keeps latest 10 snapshots). Instant 1-click recovery on replacement tablets.");

            _lblPrereqBanner.Text = L("【前提条件：インターネット接続（Wi-Fi等）が必須です】 ※オフライン時は自動スキップし、ローカル／microSD保護のみ実行します。\n⚠ アップロード／復元中は、完了するまでタブレットの電源を切ったり Wi-Fi を切断しないでください。", "【前提條件：必須連接網際網路（Wi-Fi等）】※離線時會自動略過，僅執行本機／microSD 保護。\n⚠ 上傳／還原期間請勿關閉平板電源或中斷 Wi-Fi 連線。", "【前提条件：必须连接互联网（Wi-Fi等）】※离线时自动跳过，仅执行本地／microSD 保护。\n⚠ 上传／还原期间请勿关闭平板电源或断开 Wi-Fi 连接。", "[PREREQUISITE: Internet connection (Wi-Fi) required] Offline stores automatically skip cloud sync and keep local/microSD backup.\n⚠ DO NOT power off the tablet or disconnect Wi-Fi while uploading or restoring.");

            _grpConfig.Text = L(" 1. クラウド暗号化バックアップ設定（店舗ID＝2Dライセンス番号で自動隔離・別ID管理不要） ", " 1. 雲端加密備份設定（自動以 2D 授權編號作為店舖ID隔離） ", " 1. 云端加密备份设置（自动以 2D 授权编号作为店铺ID隔离） ", " 1. Cloud Encryption Settings (Auto-isolated by 2D LicenseNo) ");
            _chkEnabled.Text = L("暗号化クラウドバックアップを有効にする（ネット必須）", "啟用加密雲端備份（須連網）", "启用加密云端备份（需联网）", "Enable encrypted cloud backup (Internet req.)");
            _chkAutoOnClose.Text = L("毎日の締め処理（CLOSE）時にオンラインなら自動アップロード", "每日結帳關帳（CLOSE）時若在線則自動上傳", "每日结账关账（CLOSE）时若在线则自动上传", "Auto-upload upon daily CLOSE when online");
            _lblPass.Text = L("復元パスワード（8文字以上）：", "還原密碼（8字以上）：", "还原密码（8位以上）：", "Restore Passphrase (8+ chars):");
            _chkShowPass.Text = L("文字を表示", "顯示密碼", "显示密码", "Show text");
            _lblPassWarn.Text = L("※ 超重要：運営者でも復号できない仕様のため、復元パスワードは必ず紙等に控えて大切に保管してください！", "※ 極重要：連營運方也無法解密，請務必妥善抄寫保管您的還原密碼！", "※ 极重要：连运营方也无法解密，请务必妥善记录保管您的还原密码！", "* CRITICAL: Zero-knowledge encryption means even support cannot recover a lost passphrase. Write it down safely!");
            _lblEndpoint.Text = L("接続先クラウドURL：", "雲端備份伺服器URL：", "云端备份服务器URL：", "Cloud Endpoint URL:");
            _btnSave.Text = L("クラウド設定を保存", "儲存雲端設定", "保存云端设置", "Save Cloud Settings");
            _btnUploadNow.Text = L("☁ 今すぐ暗号化クラウドへバックアップ", "☁ 立即加密備份至雲端", "☁ 立即加密备份至云端", "☁ Encrypt & Upload Now");

            _grpHistory.Text = L(" 2. クラウド保管履歴（最新10世代）＆ 代替機への復号・ワンクリック復元 ", " 2. 雲端備份歷史（最新10份）與備用機解密一鍵還原 ", " 2. 云端备份历史（最新10份）与备用机解密一键还原 ", " 2. Cloud Backup History (Latest 10) & 1-Click Decrypt Restore ");
            _lvCloud.Columns[0].Text = L("アップロード日時", "上傳時間", "上传时间", "Uploaded At");
            _lvCloud.Columns[1].Text = L("暗号化ファイル名（.mpbak）", "加密備份檔名（.mpbak）", "加密备份文件名（.mpbak）", "Encrypted File (.mpbak)");
            _lvCloud.Columns[2].Text = L("サイズ", "大小", "大小", "Size");
            _btnFetchList.Text = L("クラウド履歴を取得", "取得雲端清單", "获取云端列表", "Refresh Cloud List");
            _btnRestoreCloud.Text = L("選択したクラウド履歴から復号・復元", "從選取的雲端備份解密還原", "从所选云端备份解密还原", "Decrypt & Restore Selected");
            _btnClose.Text = L("閉じる", "關閉", "关闭", "Close");
        }

        private void LoadToUi()
        {
            // Fills the inputs from stored settings and rebuilds the one-line status. It runs
            // again after save and upload so the line shows what is now stored.
            CloudBackupSettings s = CloudBackupManager.LoadSettings();
            _chkEnabled.Checked = s.Enabled;
            _chkAutoOnClose.Checked = s.AutoUploadOnClose;
            _txtPass.Text = s.Passphrase ?? string.Empty;
            // A missing or whitespace endpoint is shown as the built-in default URL, the same
            // fallback that BuildSettingsFromUi applies.
            _txtEndpoint.Text = string.IsNullOrWhiteSpace(s.EndpointUrl) ? "https://backup.cloudvault.example" : s.EndpointUrl;

            // A non-null OverrideOnlineForTest wins over the live check.
            // OwnerReportManager.IsOnline is called only when the override is null.
            bool online = CloudBackupManager.OverrideOnlineForTest ?? OwnerReportManager.IsOnline();
            // Only the licence number is used here. The other two outputs are discarded, and
            // licenseNo is shown only when the call returns true.
            bool licOk = CloudBackupManager.TryGetAuthorizedLicense(out string licenseNo, out _, out string _);

            string state = online
                ? L("● オンライン接続OK", "● 網路在線OK", "● 网络在线OK", "● Online OK")
                : L("▲ オフライン（クラウド利用不可・ネット接続が必要）", "▲ 離線（需連網方可使用雲端）", "▲ 离线（需联网方可使用云端）", "▲ Offline (Internet required)");
            string licState = licOk
                ? L("店舗ID（LicenseNo）：" + licenseNo, "店舖ID（LicenseNo）：" + licenseNo, "店铺ID（LicenseNo）：" + licenseNo, "Shop ID (LicenseNo): " + licenseNo)
                : L("未認証／体験版（正規ライセンスが必要）", "未認證／試用版（需正式授權）", "未认证／试用版（需正式授权）", "Unlicensed / Trial (Paid license req.)");
            string lastLine = string.IsNullOrWhiteSpace(s.LastSummary)
                ? L("最終クラウド送信：未実行", "最後雲端上傳：尚未執行", "最后云端上传：尚未执行", "Last cloud upload: Never")
                : L("最終：", "最後：", "最后：", "Last: ") + s.LastSummary;

            _lblStatusLine.Text = state + "   ｜   " + licState + "   ｜   " + lastLine;
            // The line turns green only when the tablet is online and licensed; either failure
            // turns it red.
            _lblStatusLine.ForeColor = (online && licOk) ? Color.FromArgb(6, 95, 70) : Color.FromArgb(153, 27, 27);
        }

        private CloudBackupSettings BuildSettingsFromUi()
        {
            // The stored settings are read so that LastSummary carries over. The form has no field
            // for it, and without this line every save would blank it.
            CloudBackupSettings current = CloudBackupManager.LoadSettings();
            CloudBackupSettings s = new CloudBackupSettings();
            s.Enabled = _chkEnabled.Checked;
            s.AutoUploadOnClose = _chkAutoOnClose.Checked;
            // Surrounding spaces are trimmed, so a passphrase typed as " abcdefgh " is stored and
            // checked as the 8 characters "abcdefgh".
            s.Passphrase = (_txtPass.Text ?? string.Empty).Trim();
            // Whitespace-only input falls back to the default URL. Otherwise the text is trimmed,
            // then trailing slashes go, so "host/api// " becomes "host/api/" after Trim and
            // "host/api" after TrimEnd.
            s.EndpointUrl = string.IsNullOrWhiteSpace(_txtEndpoint.Text) ? "https://backup.cloudvault.example" : _txtEndpoint.Text.Trim().TrimEnd('/');
            s.LastSummary = current.LastSummary;
            return s;
        }

        private void BtnSave_Click(object sender, EventArgs e)
        {
            var s = BuildSettingsFromUi();
            // The passphrase is checked only when backup is being enabled. A disabled
            // configuration can be saved with any passphrase, even an empty one, and HasPassphrase
            // decides what counts as valid.
            if (s.Enabled && !s.HasPassphrase)
            {
                MessageBox.Show(L("暗号化クラウドバックアップを有効にするには、8文字以上の復元パスワードを入力してください。",
                                  "啟用雲端備份前，請輸入至少 8 字元的還原密碼。",
                                  "启用云端备份前，请输入至少 8 位还原密码。",
                                  "Please enter a restore passphrase of at least 8 characters."),
                                L("入力確認", "輸入確認", "输入确认", "Validation"), MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return;
            }
            // Saves first, then reloads so the status line reflects the stored values before the
            // confirmation appears.
            CloudBackupManager.SaveSettings(s);
            LoadToUi();
            MessageBox.Show(L("クラウド暗号化バックアップ設定を保存しました。\n※復元パスワードは必ず紙等に控えて保管してください。",
                              "已儲存雲端加密備份設定。\n※請務必妥善保管您的還原密碼。",
                              "已保存云端加密备份设置。\n※请务必妥善保管您的还原密码。",
                              "Cloud backup settings saved.\n* Be sure to store your restore passphrase safely."),
                            L("保存完了", "儲存完成", "保存完成", "Saved"), MessageBoxButtons.OK, MessageBoxIcon.Information);
        }

        private void BtnUploadNow_Click(object sender, EventArgs e)
        {
            CloudBackupSettings cfg = BuildSettingsFromUi();
            // Manual upload demands a valid passphrase even when the enable box is unticked.
            if (!cfg.HasPassphrase)
            {
                MessageBox.Show(L("復元パスワードを8文字以上入力してから実行してください。", "請先輸入至少 8 字元的還原密碼。", "请先输入至少 8 位还原密码。", "Please enter at least 8 characters for your passphrase."),
                                L("パスワード未設定", "尚未設定密碼", "密码未设置", "Passphrase Required"), MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return;
            }
            // Settings are stored before the Yes/No prompt, so they stay saved even if the user
            // then cancels the upload.
            CloudBackupManager.SaveSettings(cfg);

            if (MessageBox.Show(L("現在の全データベースを端末内で AES-256 暗号化し、クラウド（cloudvault.example）へアップロードします。\n\n【ご注意】\n・前提条件：インターネット接続が必要です\n・アップロード完了までタブレットの電源を切らないでください\n\n実行してよろしいですか？",
                                "即將將目前所有資料庫於本機進行 AES-256 加密並上傳至雲端（cloudvault.example）。\n\n【注意事項】\n・前提條件：需連接網路\n・上傳完成前請勿關閉平板電源\n\n確定要執行嗎？",
                                "即将将当前所有数据库在本地进行 AES-256 加密并上传至云端（cloudvault.example）。\n\n【注意事项】\n・前提条件：需连接网络\n・上传完成前请勿关闭平板电源\n\n确定要执行吗？",
                                "Encrypt all databases locally with AES-256 and upload to the cloud (cloudvault.example)?\n\n* Prerequisite: Internet connection required.\n* DO NOT power off the tablet until upload completes."),
                              L("クラウド暗号化バックアップ実行", "執行雲端加密備份", "执行云端加密备份", "Run Encrypted Cloud Backup"), MessageBoxButtons.YesNo, MessageBoxIcon.Information) != DialogResult.Yes)
            {
                return;
            }

            // RunModal supplies the progress callback to the lambda and returns a result with
            // Success and Message. The upload gets the settings built above and null as its second
            // argument.
            var r = FormCloudTransferProgress.RunModal(this,
                L("☁ クラウド暗号化バックアップ送信中", "☁ 雲端加密備份上傳中", "☁ 云端加密备份上传中", "☁ Uploading Encrypted Cloud Backup"),
                prog => CloudBackupManager.UploadBackupAsync(cfg, null, prog));

            // Rebuilds the status line from the settings as now stored, whether or not the upload
            // succeeded.
            LoadToUi();
            MessageBox.Show(r.Message, r.Success ? L("送信完了", "上傳完成", "上传完成", "Upload Complete") : L("送信できませんでした", "上傳未完成", "上传未完成", "Upload Failed"),
                MessageBoxButtons.OK, r.Success ? MessageBoxIcon.Information : MessageBoxIcon.Warning);

            // The list is refreshed only after a successful upload, so the new backup appears
            // without a separate fetch.
            if (r.Success)
            {
                FetchCloudListSafe();
            }
        }

        private void BtnFetchList_Click(object sender, EventArgs e)
        {
            FetchCloudListSafe();
        }

        /// <summary>
        /// async void, so callers do not wait for it. Anything the awaited call throws is not
        /// caught here, and the finally block only re-enables the button.
        /// </summary>
        private async void FetchCloudListSafe()
        {
            CloudBackupSettings cfg = BuildSettingsFromUi();

            // Disabling the fetch button stops a second fetch from starting while this one is
            // awaited. Fetches triggered after an upload go through the same guard.
            _btnFetchList.Enabled = false;
            try
            {
                CloudBackupListResult listOut = await CloudBackupManager.ListCloudBackupsAsync(cfg);
                // Both lists are cleared before Success is checked. A failed fetch therefore
                // leaves an empty list, and restore then stops at the not-selected check.
                _lvCloud.Items.Clear();
                _cloudEntries.Clear();

                // On failure the server or manager message is shown as is, and the empty list
                // remains.
                if (!listOut.Success)
                {
                    MessageBox.Show(listOut.ErrorMessage, L("クラウド履歴取得エラー", "無法取得雲端清單", "无法获取云端列表", "Cloud List Error"),
                        MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    return;
                }

                _cloudEntries.AddRange(listOut.Entries);
                foreach (var ent in _cloudEntries)
                {
                    string displayTime = ent.UploadedAt;
                    // Timestamps that parse are converted to local time and shortened to minutes.
                    // Any that fail to parse are shown exactly as received.
                    if (DateTime.TryParse(ent.UploadedAt, out DateTime parsed))
                    {
                        displayTime = parsed.ToLocalTime().ToString("yyyy/MM/dd HH:mm");
                    }
                    var li = new ListViewItem(displayTime);
                    li.SubItems.Add(ent.FileName);
                    li.SubItems.Add(ent.SizeText);
                    _lvCloud.Items.Add(li);
                }
                if (_lvCloud.Items.Count > 0)
                {
                    // Selecting the first row gives restore a default choice as soon as entries
                    // arrive.
                    _lvCloud.Items[0].Selected = true;
                }
            }
            finally
            {
                // The button is re-enabled on every exit path, including the early return after a
                // failed fetch.
                _btnFetchList.Enabled = true;
            }
        }

        private void BtnRestoreCloud_Click(object sender, EventArgs e)
        {
            // MultiSelect is off, so at most one index is selected, and restore uses only the
            // first.
            if (_lvCloud.SelectedIndices.Count == 0)
            {
                MessageBox.Show(L("復元したいクラウド履歴を一覧から選択してください（先に「クラウド履歴を取得」を押してください）。",
                                  "請先從清單中選擇要還原的雲端備份（請先點選「取得雲端清單」）。",
                                  "请先从列表中选择要还原的云端备份（请先点击「获取云端列表」）。",
                                  "Please select a cloud backup from the list first."),
                                L("未選択", "未選取", "未选择", "Not Selected"), MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return;
            }

            CloudBackupSettings cfg = BuildSettingsFromUi();
            string pass = cfg.Passphrase;

            // Restore only requires a non-blank passphrase, unlike upload and save, which go
            // through HasPassphrase. The settings are not saved here.
            if (string.IsNullOrWhiteSpace(pass))
            {
                MessageBox.Show(L("上の「復元パスワード」欄に、バックアップ時のパスワードを入力してから復元を実行してください。",
                                  "請先於上方「還原密碼」欄位輸入備份當時的密碼後再執行還原。",
                                  "请先在上方「还原密码」栏输入备份当时的密码后再执行还原。",
                                  "Please enter your backup passphrase in the Passphrase box above first."),
                                L("パスワード必要", "需要密碼", "需要密码", "Passphrase Required"), MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return;
            }

            // The row index maps straight into _cloudEntries because both were filled in the same
            // loop during the last fetch.
            CloudBackupEntry selected = _cloudEntries[_lvCloud.SelectedIndices[0]];

            if (MessageBox.Show(L("クラウド上の暗号化バックアップ「" + selected.FileName + "」をダウンロード・復号して現在のDBへ復元します。\n\n※現在のDBは復元前に自動で緊急退避されます。\n⚠ 復元完了までタブレットの電源を切ったり、Wi-Fiを切断しないでください。\n\n実行しますか？",
                                "即將下載並解密雲端備份「" + selected.FileName + "」以還原目前資料庫。\n\n※還原前會自動備份現有資料庫。\n⚠ 還原完成前請勿關閉平板電源或中斷 Wi-Fi。\n\n確定執行嗎？",
                                "即将下载并解密云端备份「" + selected.FileName + "」以还原当前数据库。\n\n※还原前会自动备份现有数据库。\n⚠ 还原完成前请勿关闭平板电源或断开 Wi-Fi。\n\n确定执行吗？",
                                "Download, decrypt, and restore '" + selected.FileName + "'?\n\n* Current DBs are backed up automatically first.\n* DO NOT power off or disconnect Wi-Fi during restore."),
                              L("クラウド復元の最終確認", "雲端還原最終確認", "云端还原最终确认", "Confirm Cloud Restore"), MessageBoxButtons.YesNo, MessageBoxIcon.Warning) != DialogResult.Yes)
            {
                return;
            }

            // The passphrase typed in the form is passed separately along with the chosen file
            // name; whether it is correct only comes out inside DownloadAndRestoreAsync.
            var r = FormCloudTransferProgress.RunModal(this,
                L("☁ クラウドから暗号化バックアップを復号・復元中", "☁ 正在從雲端解密並還原備份", "☁ 正在从云端解密并还原备份", "☁ Downloading & Restoring Cloud Backup"),
                prog => CloudBackupManager.DownloadAndRestoreAsync(cfg, selected.FileName, pass, prog));

            if (r.Success)
            {
                // If RestoreResult is null the count shows 0. The message asks for a restart but
                // does not trigger one.
                MessageBox.Show(L($"クラウドからの復元が完了しました！（DB {r.RestoreResult?.RestoredDbCount ?? 0}件復元）\n安全にデータを反映するため、POSアプリを再起動してください。",
                                  $"雲端還原已完成！（還原 {r.RestoreResult?.RestoredDbCount ?? 0} 個資料庫）\n請重新啟動 POS 程式以套用最新資料。",
                                  $"云端还原已完成！（还原 {r.RestoreResult?.RestoredDbCount ?? 0} 个数据库）\n请重新启动 POS 软件以应用最新数据。",
                                  $"Cloud restore completed ({r.RestoreResult?.RestoredDbCount ?? 0} DBs restored).\nPlease restart ObtaFen.Net."),
                                L("復元完了", "還原完成", "还原完成", "Restore Complete"), MessageBoxButtons.OK, MessageBoxIcon.Information);
            }
            else
            {
                // The failure text comes from ErrorMessage, while the upload path shows Message.
                MessageBox.Show(r.ErrorMessage, L("復元エラー", "還原錯誤", "还原错误", "Restore Failed"), MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        /// <summary>
        /// Makes a flat ButtonEx with an 18-pixel corner radius and no border.
        /// UseVisualStyleBackColor is false so the given back colour is drawn instead of the system
        /// style.
        /// </summary>
        private static Button MakeBtn(string text, Point loc, Size size, Color back, Color fore)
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
                Font = new Font("Yu Gothic UI", 9.4F, FontStyle.Bold),
                Cursor = Cursors.Hand,
                UseVisualStyleBackColor = false,
                FlatAppearance = { BorderSize = 0 }
            };
        }
    }
}
