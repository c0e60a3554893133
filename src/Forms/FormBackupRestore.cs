/*
 * Runs the backup and restore window: automatic backup at close, how many copies to keep, two
 * target folders, an on-demand backup, and a restore from a listed or picked ZIP. All settings,
 * detection, copying and restoring go through DatabaseBackupManager; this form only moves values
 * between its controls and those calls. LoadToUi and RefreshBackupList are the two refresh steps
 * that run after every action that may change stored settings or the files on disk. _entries and
 * the ListView item Tags hold the same entry objects, so a selected row leads straight to its ZIP
 * path. A successful restore ends with a restart of the whole application.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using ObtaFen.Net.Classes;
using ObtaFen.Net.Controls;

namespace ObtaFen.Net.Forms
{
    public class FormBackupRestore : Form
    {
        private Label     _lblHeader;
        private Button    _btnLang;
        private Label     _lblStatusSummary;
        private Label     _lblDetectInfo;

        private GroupBox  _grpSettings;
        private CheckBox  _chkAutoOnClose;
        private Label     _lblKeep;
        private NumericUpDown _numKeep;
        private Label     _lblKeepUnit;
        private Label     _lblP1;
        private TextBox   _txtPrimaryDir;
        private Button    _btnP1Auto;
        private Button    _btnP1Browse;
        private Label     _lblP2;
        private TextBox   _txtSecondaryDir;
        private Button    _btnP2Auto;
        private Button    _btnP2Browse;
        private Button    _btnSaveSettings;
        private Button    _btnBackupNow;

        private GroupBox  _grpRestore;
        private ListView  _lvBackups;
        private Button    _btnRefresh;
        private Button    _btnRestoreBrowse;
        private Button    _btnRestoreSelected;

        private Button _btnCloudBackup;

        private Button    _btnClose;

        /// <summary>
        /// Holds the entries from the last RefreshBackupList call, one per ListView row in the same
        /// order; it is replaced whole on each refresh, never edited in place.
        /// </summary>
        private List<BackupFileEntry> _entries = new List<BackupFileEntry>();

        public FormBackupRestore()
        {
            // Order matters: the controls must exist before ApplyLocalizedTexts sets their fonts
            // and texts, and LoadToUi writes into them. Calling either earlier would dereference
            // null fields.
            InitializeLayout();
            ObtaFen.Net.Classes.Functions.RoundedCornersForm(this);
            ApplyLocalizedTexts();
            LoadToUi();
            RefreshBackupList();
        }

        /// <summary>
        /// Picks one of four translations from the current language. Japanese is the default
        /// branch, so any language value other than the three listed shows the first argument.
        /// </summary>
        private static string L(string ja, string zhTw, string zhCn, string en)
        {
            switch (AppLocalizer.CurrentLanguage)
            {
                case AppLanguage.ZhTw: return zhTw;
                case AppLanguage.ZhCn: return zhCn;
                case AppLanguage.En:   return en;
                default:               return ja;
            }
        }

        /// <summary>
        /// Builds every control with absolute coordinates inside a 980x712 client area. Most texts
        /// are left empty here because ApplyLocalizedTexts fills them right after in the
        /// constructor.
        /// </summary>
        private void InitializeLayout()
        {
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.StartPosition = FormStartPosition.CenterScreen;
            this.ClientSize = new Size(980, 712);
            this.BackColor = Color.FromArgb(245, 247, 250);
            this.Font = new Font("Yu Gothic UI", 10F, FontStyle.Regular);

            // --- ヘッダー ---
            Panel pHeader = new Panel { Dock = DockStyle.Top, Height = 64, BackColor = Color.FromArgb(15, 23, 42) };
            // Docked to the bottom of the 64-pixel header, this 4-pixel panel forms the accent
            // strip under the title. The title and language button sit above it.
            Panel pGold = new Panel { Dock = DockStyle.Bottom, Height = 4, BackColor = Color.FromArgb(197, 160, 89) };

            _lblHeader = new Label
            {
                ForeColor = Color.White,
                Font = new Font("Yu Gothic UI", 14.5F, FontStyle.Bold),
                Location = new Point(22, 15),
                Size = new Size(760, 32)
            };
            _btnLang = MakeBtn("言語 / Lang", new Point(822, 14), new Size(138, 34),
                Color.FromArgb(30, 64, 175), Color.White);
            _btnLang.Name = "ButtonLanguage";
            // Switching language rebuilds every text on this form. LoadToUi also runs because the
            // status and detection lines are built with L, so they would otherwise stay in the old
            // language. RefreshBackupList runs again as well.
            _btnLang.Click += (s, e) =>
            {
                using (FormLanguagePicker picker = new FormLanguagePicker(AppLocalizer.CurrentLanguage))
                {
                    if (picker.ShowDialog(this) == DialogResult.OK)
                    {
                        // The choice is stored before the texts are reapplied, and the open forms
                        // are updated only after this form is done.
                        AppLocalizer.SaveToDatabase(picker.SelectedLanguage, "");
                        ApplyLocalizedTexts();
                        LoadToUi();
                        RefreshBackupList();
                        AppLocalizer.ApplyAllOpenForms();
                    }
                }
            };

            pHeader.Controls.Add(_lblHeader);
            pHeader.Controls.Add(_btnLang);
            pHeader.Controls.Add(pGold);
            this.Controls.Add(pHeader);

            // --- 現在のバックアップ状態サマリ ---
            Panel pStatus = new Panel
            {
                Location = new Point(20, 76),
                Size = new Size(940, 82),
                BackColor = Color.White,
                BorderStyle = BorderStyle.FixedSingle,
            };
            // The status panel starts at y=76, below the 64-pixel header. The bold summary line
            // sits above the smaller detection line that LoadToUi writes.
            _lblStatusSummary = new Label
            {
                Location = new Point(16, 10),
                Size = new Size(908, 28),
                Font = new Font("Yu Gothic UI", 10.8F, FontStyle.Bold),
                ForeColor = Color.FromArgb(15, 23, 42),
            };
            _lblDetectInfo = new Label
            {
                Location = new Point(16, 42),
                Size = new Size(908, 30),
                Font = new Font("Yu Gothic UI", 9.2F, FontStyle.Regular),
                ForeColor = Color.FromArgb(51, 65, 85),
            };
            pStatus.Controls.Add(_lblStatusSummary);
            pStatus.Controls.Add(_lblDetectInfo);
            this.Controls.Add(pStatus);

            // --- 自動バックアップ設定グループ ---
            _grpSettings = new GroupBox
            {
                Location = new Point(20, 168),
                Size = new Size(940, 218),
                Font = new Font("Yu Gothic UI", 10F, FontStyle.Bold),
                ForeColor = Color.FromArgb(15, 23, 42),
            };

            // When checked, it sets AutoBackupOnClose through SaveFromUi. Nothing happens at close
            // from this form itself; the flag is only stored.
            _chkAutoOnClose = new CheckBox
            {
                Location = new Point(18, 28),
                Size = new Size(650, 26),
                Font = new Font("Yu Gothic UI", 9.6F, FontStyle.Bold),
                ForeColor = Color.FromArgb(21, 128, 61),
            };

            _lblKeep = new Label
            {
                Location = new Point(672, 30),
                Size = new Size(134, 24),
                Font = new Font("Yu Gothic UI", 9.3F, FontStyle.Bold),
                TextAlign = ContentAlignment.MiddleRight,
            };
            // Keep-count limits are 5 to 365. The 60 is only a starting value, since LoadToUi
            // overwrites it with the stored count, clamped to this range.
            _numKeep = new NumericUpDown
            {
                Location = new Point(810, 28),
                Size = new Size(68, 28),
                Minimum = 5,
                Maximum = 365,
                Value = 60,
                Font = new Font("Yu Gothic UI", 10F, FontStyle.Bold),
            };
            _lblKeepUnit = new Label
            {
                Location = new Point(882, 30),
                Size = new Size(46, 24),
                Font = new Font("Yu Gothic UI", 9F, FontStyle.Regular),
                TextAlign = ContentAlignment.MiddleLeft,
            };

            _lblP1 = new Label
            {
                Location = new Point(18, 68),
                Size = new Size(226, 28),
                Font = new Font("Yu Gothic UI", 9.3F, FontStyle.Bold),
                TextAlign = ContentAlignment.MiddleLeft,
            };
            _txtPrimaryDir = new TextBox
            {
                Location = new Point(248, 68),
                Size = new Size(446, 28),
                Font = new Font("Consolas", 9.5F),
            };
            _btnP1Auto = MakeBtn("", new Point(702, 66), new Size(124, 30), Color.FromArgb(30, 64, 175), Color.White);
            // Puts the fixed token AUTO_MICROSD in place of a folder path. SaveFromUi stores it
            // trimmed as typed, like any other path.
            _btnP1Auto.Click += (s, e) => _txtPrimaryDir.Text = "AUTO_MICROSD";
            _btnP1Browse = MakeBtn("", new Point(832, 66), new Size(90, 30), Color.FromArgb(71, 85, 105), Color.White);
            _btnP1Browse.Click += (s, e) => BrowseFolderInto(_txtPrimaryDir);

            _lblP2 = new Label
            {
                Location = new Point(18, 108),
                Size = new Size(226, 28),
                Font = new Font("Yu Gothic UI", 9.3F, FontStyle.Bold),
                TextAlign = ContentAlignment.MiddleLeft,
            };
            _txtSecondaryDir = new TextBox
            {
                Location = new Point(248, 108),
                Size = new Size(446, 28),
                Font = new Font("Consolas", 9.5F),
            };
            _btnP2Auto = MakeBtn("", new Point(702, 106), new Size(124, 30), Color.FromArgb(30, 64, 175), Color.White);
            // Same as the primary auto button, but with the AUTO_CLOUD token for the secondary
            // target.
            _btnP2Auto.Click += (s, e) => _txtSecondaryDir.Text = "AUTO_CLOUD";
            _btnP2Browse = MakeBtn("", new Point(832, 106), new Size(90, 30), Color.FromArgb(71, 85, 105), Color.White);
            _btnP2Browse.Click += (s, e) => BrowseFolderInto(_txtSecondaryDir);

            _btnSaveSettings = MakeBtn("", new Point(248, 156), new Size(240, 42), Color.FromArgb(15, 23, 42), Color.White);
            // Saves first, then reloads from storage so the fields show what was actually stored
            // (trimmed paths, clamped count). The list is refreshed because changed folders change
            // which ZIPs are found.
            _btnSaveSettings.Click += (s, e) =>
            {
                SaveFromUi();
                LoadToUi();
                RefreshBackupList();
                MessageBox.Show(L("バックアップ設定を保存しました。", "已儲存備份設定。", "已保存备份设置。", "Backup settings saved."),
                    L("保存完了", "儲存完成", "保存完成", "Saved"), MessageBoxButtons.OK, MessageBoxIcon.Information);
            };
            // The manual backup uses what is on screen, because its handler saves the fields
            // before backing up.
            _btnBackupNow = MakeBtn("", new Point(602, 156), new Size(320, 42), Color.FromArgb(22, 128, 72), Color.White);
            _btnBackupNow.Click += BtnBackupNow_Click;

            _grpSettings.Controls.AddRange(new Control[]
            {
                _chkAutoOnClose, _lblKeep, _numKeep, _lblKeepUnit,
                _lblP1, _txtPrimaryDir, _btnP1Auto, _btnP1Browse,
                _lblP2, _txtSecondaryDir, _btnP2Auto, _btnP2Browse,
                _btnSaveSettings, _btnBackupNow,
            });
            this.Controls.Add(_grpSettings);

            // --- 復元グループ ---
            _grpRestore = new GroupBox
            {
                Location = new Point(20, 396),
                Size = new Size(940, 244),
                Font = new Font("Yu Gothic UI", 10F, FontStyle.Bold),
                ForeColor = Color.FromArgb(15, 23, 42),
            };

            // Single-select details view. The restore button reads only the first selected item,
            // and MultiSelect = false keeps that to at most one row.
            _lvBackups = new ListView
            {
                Location = new Point(18, 28),
                Size = new Size(904, 150),
                View = View.Details,
                FullRowSelect = true,
                GridLines = true,
                MultiSelect = false,
                Font = new Font("Yu Gothic UI", 9.5F, FontStyle.Regular),
            };
            // The four columns are date, source, file name and size, and their order must match
            // the subitems added in RefreshBackupList. Headers stay blank until
            // ApplyLocalizedTexts sets them by index. The widths add up to 880 of the 904-pixel
            // width, which leaves space for a vertical scrollbar.
            _lvBackups.Columns.Add("", 165);
            _lvBackups.Columns.Add("", 205);
            _lvBackups.Columns.Add("", 418);
            _lvBackups.Columns.Add("", 92, HorizontalAlignment.Right);

            _btnRefresh = MakeBtn("", new Point(18, 188), new Size(134, 40), Color.FromArgb(71, 85, 105), Color.White);
            // LoadToUi runs as well as the list refresh, so a card plugged in since the window
            // opened shows up in the detection line too.
            _btnRefresh.Click += (s, e) => { LoadToUi(); RefreshBackupList(); };
            _btnRestoreBrowse = MakeBtn("", new Point(162, 188), new Size(268, 40), Color.FromArgb(180, 83, 9), Color.White);
            _btnRestoreBrowse.Click += BtnRestoreBrowse_Click;
            _btnRestoreSelected = MakeBtn("", new Point(602, 188), new Size(320, 40), Color.FromArgb(185, 28, 28), Color.White);
            _btnRestoreSelected.Click += BtnRestoreSelected_Click;

            _grpRestore.Controls.AddRange(new Control[]
            {
                _lvBackups, _btnRefresh, _btnRestoreBrowse, _btnRestoreSelected
            });
            this.Controls.Add(_grpRestore);

            _btnCloudBackup = MakeBtn("", new Point(20, 654), new Size(460, 42), Color.FromArgb(5, 150, 105), Color.White);
            // After the cloud dialog closes, the form reloads so the encrypted-cloud part of the
            // status line reflects whatever cloud settings that dialog left behind.
            _btnCloudBackup.Click += (s, e) =>
            {
                using (FormCloudBackup dlg = new FormCloudBackup()) dlg.ShowDialog(this);
                LoadToUi();
                RefreshBackupList();
            };
            this.Controls.Add(_btnCloudBackup);

            // Close only closes this window. It does not save, so unsaved edits in the settings
            // group are lost.
            _btnClose = MakeBtn("", new Point(760, 654), new Size(200, 42), Color.FromArgb(15, 23, 42), Color.White);
            _btnClose.Click += (s, e) => this.Close();
            this.Controls.Add(_btnClose);
        }

        /// <summary>
        /// Sets fonts from the language's font family, then every visible text. The font sizes here
        /// replace the ones chosen in InitializeLayout. Buttons keep the fixed font from MakeBtn
        /// because their fonts are not reset here.
        /// </summary>
        private void ApplyLocalizedTexts()
        {
            string fontName = AppLocalizer.GetFontFamilyName(AppLocalizer.CurrentLanguage);
            this.Font = new Font(fontName, 10F, FontStyle.Regular);
            _lblHeader.Font = new Font(fontName, 14.5F, FontStyle.Bold);
            _lblStatusSummary.Font = new Font(fontName, 10.5F, FontStyle.Bold);
            _lblDetectInfo.Font = new Font(fontName, 9.2F, FontStyle.Regular);
            _grpSettings.Font = new Font(fontName, 10F, FontStyle.Bold);
            _grpRestore.Font = new Font(fontName, 10F, FontStyle.Bold);
            _chkAutoOnClose.Font = new Font(fontName, 9.5F, FontStyle.Bold);
            _lblKeep.Font = new Font(fontName, 9.2F, FontStyle.Bold);
            _lblP1.Font = new Font(fontName, 9.2F, FontStyle.Bold);
            _lblP2.Font = new Font(fontName, 9.2F, FontStyle.Bold);
            _lvBackups.Font = new Font(fontName, 9.5F, FontStyle.Regular);

            // Texts for the window title and header follow. Each L call takes Japanese,
            // Traditional Chinese, Simplified Chinese and English, in that order.
            this.Text = L("ObtaFen.Net DBバックアップ・復元管理",
                          "ObtaFen.Net 資料庫備份與還原管理",
                          "ObtaFen.Net 数据库备份与还原管理",
                          "ObtaFen.Net DB Backup / Restore Manager");

            _lblHeader.Text = L("ObtaFen.Net  DB自動バックアップ・代替機1クリック復元",
                                "ObtaFen.Net  資料庫自動備份・備用機一鍵還原",
                                "ObtaFen.Net  数据库自动备份・备用机一键还原",
                                "ObtaFen.Net  Auto DB Backup / 1-Click Restore");

            // The language button always keeps the bilingual prefix and adds the display name of
            // the current language, so it stays readable whichever language is active.
            _btnLang.Text = "言語 / " + AppLocalizer.GetLanguageDisplayName(AppLocalizer.CurrentLanguage);
            _grpSettings.Text = L(" 1. 自動バックアップ設定（Surface Go 2 microSD ＋ クラウド 2重保護） ",
                                  " 1. 自動備份設定（Surface Go 2 microSD ＋ 雲端雙重保護） ",
                                  " 1. 自动备份设置（Surface Go 2 microSD ＋ 云端双重保护） ",
                                  " 1. Auto Backup Settings (Surface Go 2 microSD + Cloud Dual Protection) ");

            _chkAutoOnClose.Text = L("毎日の締め処理（CLOSE）完了時に自動で安全バックアップを作成する（推奨）",
                                     "每日結帳關帳（CLOSE）完成時自動建立安全備份（建議開啟）",
                                     "每日结账关账（CLOSE）完成时自动创建安全备份（建议开启）",
                                     "Auto-create safe backup upon daily CLOSE (Recommended)");

            _lblKeep.Text = L("保持世代数：", "保留份數：", "保留份数：", "Keep Count:");
            _lblKeepUnit.Text = L("回分", "份", "份", "files");

            _lblP1.Text = L("保存先1（主・microSD）：", "儲存位置1（主・microSD）：", "保存位置1（主・microSD）：", "Primary (microSD):");
            _lblP2.Text = L("保存先2（副・クラウド）：", "儲存位置2（副・雲端）：", "保存位置2（副・云端）：", "Secondary (Cloud):");

            _btnP1Auto.Text = L("microSD自動", "自動偵測SD", "自动检测SD", "Auto microSD");
            _btnP2Auto.Text = L("クラウド自動", "自動偵測雲端", "自动检测云端", "Auto Cloud");
            _btnP1Browse.Text = L("参照...", "瀏覽...", "浏览...", "Browse...");
            _btnP2Browse.Text = L("参照...", "瀏覽...", "浏览...", "Browse...");
            _btnSaveSettings.Text = L("バックアップ設定を保存", "儲存備份設定", "保存备份设置", "Save Backup Settings");
            _btnBackupNow.Text = L("今すぐ手動バックアップを実行", "立即執行手動備份", "立即执行手动备份", "Run Manual Backup Now");

            _grpRestore.Text = L(" 2. 代替機への復元・過去バックアップからの復旧（ShopMaster.db・月次DB・店舗IDを一括復元） ",
                                 " 2. 備用機還原・從歷史備份恢復（ShopMaster.db・月結DB・店舖ID一併還原） ",
                                 " 2. 备用机还原・从历史备份恢复（ShopMaster.db・月结DB・店铺ID一并还原） ",
                                 " 2. Restore to Spare Tablet / From Backup (ShopMaster.db, Monthly DBs, Shop ID) ");

            // Columns are set by index, so their order must match the column creation in
            // InitializeLayout and the subitems in RefreshBackupList.
            _lvBackups.Columns[0].Text = L("作成日時", "建立時間", "创建时间", "Created At");
            _lvBackups.Columns[1].Text = L("保存元", "來源位置", "来源位置", "Source");
            _lvBackups.Columns[2].Text = L("バックアップファイル名", "備份檔案名稱", "备份文件名", "Backup File Name");
            _lvBackups.Columns[3].Text = L("サイズ", "大小", "大小", "Size");

            _btnRefresh.Text = L("一覧を更新", "重新整理", "刷新列表", "Refresh");
            _btnRestoreBrowse.Text = L("別のZIPを選択して復元...", "選擇其他ZIP還原...", "选择其他ZIP还原...", "Select Another ZIP...");
            _btnRestoreSelected.Text = L("選択したバックアップから復元", "從選取的備份還原", "从所选备份还原", "Restore Selected Backup");

            _btnCloudBackup.Text = L("☁ 暗号化クラウドバックアップ・復元（backup-cloud.example／ネット必須）", "☁ 加密雲端備份與還原（backup-cloud.example／須連網）", "☁ 加密云端备份与还原（backup-cloud.example／需联网）", "☁ Encrypted Cloud Backup & Restore (backup-cloud.example / Online)");

            _btnClose.Text = L("閉じる", "關閉", "关闭", "Close");
        }

        /// <summary>
        /// Every button in the window comes from here as a flat, borderless ButtonEx with the same
        /// rounded corners, hand cursor and bold font. The text is usually empty and set later by
        /// ApplyLocalizedTexts.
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
                Font = new Font("Yu Gothic UI", 9.3F, FontStyle.Bold),
                Cursor = Cursors.Hand,
                UseVisualStyleBackColor = false,
                FlatAppearance = { BorderSize = 0 }
            };
        }

        /// <summary>
        /// Writes the chosen folder into the given text box. It does not save anything; on cancel
        /// the box keeps its old text.
        /// </summary>
        private void BrowseFolderInto(TextBox tb)
        {
            using (FolderBrowserDialog fbd = new FolderBrowserDialog
            {
                Description = L("バックアップ保存先フォルダを選択してください",
                                "請選擇備份儲存資料夾",
                                "请选择备份保存文件夹",
                                "Select a backup destination folder"),
            })
            {
                if (fbd.ShowDialog(this) == DialogResult.OK)
                {
                    tb.Text = fbd.SelectedPath;
                }
            }
        }

        /// <summary>現在の設定値をUIに反映し、検出結果表示も更新する</summary>
        private void LoadToUi()
        {
            // Every call reads fresh from storage, so the form never holds settings of its own
            // between refreshes.
            BackupSettings s = DatabaseBackupManager.LoadSettings();
            _chkAutoOnClose.Checked = s.AutoBackupOnClose;
            _txtPrimaryDir.Text = s.PrimaryDir;
            _txtSecondaryDir.Text = s.SecondaryDir;
            // NumericUpDown throws when Value is outside Minimum..Maximum, so the stored count is
            // clamped first. For example, a stored 0 shows as 5, 400 shows as 365, and 60 shows
            // unchanged.
            _numKeep.Value = Math.Max(_numKeep.Minimum, Math.Min(_numKeep.Maximum, s.KeepGenerations));

            // A null or empty LastBackupSummary shows the not-yet-run hint. Otherwise the stored
            // summary is added after a localized prefix.
            _lblStatusSummary.Text = string.IsNullOrEmpty(s.LastBackupSummary)
                ? L("最終バックアップ：未実行（「今すぐ手動バックアップを実行」または締め処理で自動作成されます）",
                    "最後備份：尚未執行（點選「立即執行手動備份」或每日關帳時自動建立）",
                    "最后备份：尚未执行（点击「立即执行手动备份」或每日关账时自动创建）",
                    "Last Backup: Not yet run (click Run Manual Backup Now or close business day)")
                : L("最終バックアップ：", "最後備份：", "最后备份：", "Last Backup: ") + s.LastBackupSummary;

            // Detection runs on every refresh, whatever the saved paths are. An empty or null
            // result counts as not found. Only the removable path is shown in full; the cloud
            // entry just says ready.
            string removableDir = DatabaseBackupManager.DetectRemovableDriveBackupDir();
            string cloudDir = DatabaseBackupManager.DetectCloudSyncBackupDir();
            string removableText = string.IsNullOrEmpty(removableDir)
                ? L("microSD/USB：未挿入", "microSD/USB：未插入", "microSD/USB：未插入", "microSD/USB: Not Inserted")
                : L("microSD/USB：検出済み（" + removableDir + "）", "microSD/USB：已偵測（" + removableDir + "）", "microSD/USB：已检测（" + removableDir + "）", "microSD/USB: Ready (" + removableDir + ")");
            string cloudText = string.IsNullOrEmpty(cloudDir)
                ? L("クラウド同期フォルダ：未検出", "雲端同步資料夾：未偵測", "云端同步文件夹：未检测", "Cloud Folder: Not Found")
                : L("クラウド同期フォルダ：検出済み", "雲端同步資料夾：已偵測", "云端同步文件夹：已检测", "Cloud Folder: Ready");

            // The encrypted cloud counts as ON only when it is enabled and also has a passphrase.
            // Either one missing shows OFF.
            CloudBackupSettings cloudSettings = CloudBackupManager.LoadSettings();
            string encryptedText = (cloudSettings.Enabled && cloudSettings.HasPassphrase)
                ? L("暗号化クラウド(backup-cloud.example)：ON", "加密雲端(backup-cloud.example)：開啟", "加密云端(backup-cloud.example)：开启", "Encrypted Cloud: ON")
                : L("暗号化クラウド(backup-cloud.example)：OFF（ネット必須）", "加密雲端(backup-cloud.example)：關閉（須連網）", "加密云端(backup-cloud.example)：关闭（需联网）", "Encrypted Cloud: OFF (Online req.)");
                
            // Joins three independent checks, for example "microSD/USB: Not Inserted  |  Cloud
            // Folder: Ready  |  Encrypted Cloud: OFF (Online req.)".
            _lblDetectInfo.Text = removableText + "  |  " + cloudText + "  |  " + encryptedText;
        }

        /// <summary>
        /// Returns the settings it wrote, so callers can pass that object on without reading it
        /// again.
        /// </summary>
        private BackupSettings SaveFromUi()
        {
            // The settings are loaded first, and only the four edited fields are overwritten. Any
            // other stored values, such as the last backup summary, go back unchanged.
            BackupSettings s = DatabaseBackupManager.LoadSettings();
            s.AutoBackupOnClose = _chkAutoOnClose.Checked;
            s.PrimaryDir = _txtPrimaryDir.Text.Trim();
            s.SecondaryDir = _txtSecondaryDir.Text.Trim();
            s.KeepGenerations = (int)_numKeep.Value;
            DatabaseBackupManager.SaveSettings(s);
            return s;
        }

        private void RefreshBackupList()
        {
            _lvBackups.Items.Clear();
            // Searches with the stored settings, not the text boxes, so unsaved path edits do not
            // change the list. Rows appear in the order the manager returns.
            _entries = DatabaseBackupManager.FindAvailableBackups(DatabaseBackupManager.LoadSettings());
            foreach (BackupFileEntry entry in _entries)
            {
                ListViewItem item = new ListViewItem(entry.LastWriteTime.ToString("yyyy/MM/dd HH:mm:ss"));
                item.SubItems.Add(entry.SourceLabel);
                item.SubItems.Add(entry.FileName);
                item.SubItems.Add(entry.SizeText);
                // The Tag keeps the entry object itself, which is how the restore button gets
                // FullPath without parsing the row text.
                item.Tag = entry;
                _lvBackups.Items.Add(item);
            }
            // The first row is selected by default, so "Restore Selected" works at once. When no
            // backups are found, nothing is selected and that button shows the not-selected
            // notice.
            if (_lvBackups.Items.Count > 0)
            {
                _lvBackups.Items[0].Selected = true;
            }
        }

        private void BtnBackupNow_Click(object sender, EventArgs e)
        {
            // Saves the on-screen settings before backing up, so a manual backup always uses the
            // paths and keep count shown, even if Save was never pressed.
            BackupSettings s = SaveFromUi();
            Cursor.Current = Cursors.WaitCursor;
            try
            {
                // If this call throws, the finally block still resets the cursor and the exception
                // leaves the handler without a message box.
                BackupRunResult result = DatabaseBackupManager.CreateBackupNow(s);
                // Refreshes the UI before showing the result, so the new last-backup summary and
                // the new ZIP are already visible behind the message.
                LoadToUi();
                RefreshBackupList();
                if (result.Success)
                {
                    // The message lists the DB count, then one saved path per line. For example, a
                    // run that backed up 3 DBs to two folders lists two paths under "[Saved To]".
                    string msg = L(string.Format("DBバックアップが完了しました（対象DB：{0}件）。\n\n【保存先】\n", result.BackedUpDbCount),
                                   string.Format("資料庫備份已完成（對象DB：{0}個）。\n\n【儲存位置】\n", result.BackedUpDbCount),
                                   string.Format("数据库备份已完成（对象DB：{0}个）。\n\n【保存位置】\n", result.BackedUpDbCount),
                                   string.Format("DB backup completed ({0} DB files).\n\n[Saved To]\n", result.BackedUpDbCount))
                                 + string.Join("\n", result.SavedPaths);
                    // Warnings are appended after a blank line only when there are any, even
                    // though the backup counts as a success.
                    if (result.Warnings.Count > 0)
                    {
                        msg += "\n\n" + string.Join("\n", result.Warnings);
                    }
                    MessageBox.Show(msg, L("バックアップ完了", "備份完成", "备份完成", "Backup Complete"), MessageBoxButtons.OK, MessageBoxIcon.Information);
                }
                else
                {
                    MessageBox.Show(result.GetShortReport(), L("バックアップエラー", "備份錯誤", "备份错误", "Backup Error"), MessageBoxButtons.OK, MessageBoxIcon.Warning);
                }
            }
            finally
            {
                // The cursor goes back to default on every path out of the try, normal or thrown.
                Cursor.Current = Cursors.Default;
            }
        }

        private void BtnRestoreSelected_Click(object sender, EventArgs e)
        {
            // With no row selected, which includes an empty list, only an information box is shown
            // and nothing is restored.
            if (_lvBackups.SelectedItems.Count == 0)
            {
                MessageBox.Show(L("復元するバックアップを一覧から選択してください。",
                                  "請從清單中選擇要還原的備份檔案。",
                                  "请从列表中选择要还原的备份文件。",
                                  "Please select a backup from the list."),
                    L("未選択", "尚未選擇", "尚未选择", "Not Selected"), MessageBoxButtons.OK, MessageBoxIcon.Information);
                return;
            }
            // MultiSelect is off, so index 0 is the only selected row. The Tag was set to a
            // BackupFileEntry in RefreshBackupList.
            BackupFileEntry entry = (BackupFileEntry)_lvBackups.SelectedItems[0].Tag;
            ExecuteRestore(entry.FullPath);
        }

        private void BtnRestoreBrowse_Click(object sender, EventArgs e)
        {
            // The "All Files" filter lets any file through. Whether it is a usable backup is
            // decided by RestoreFromBackupZip, and a failure comes back as ErrorMessage.
            using (OpenFileDialog ofd = new OpenFileDialog
            {
                Title = L("復元するバックアップZIPを選択", "選擇要還原的備份ZIP", "选择要还原的备份ZIP", "Select Backup ZIP to Restore"),
                Filter = "ObtaFen Backup ZIP (*.zip)|*.zip|All Files (*.*)|*.*",
            })
            {
                if (ofd.ShowDialog(this) == DialogResult.OK)
                {
                    ExecuteRestore(ofd.FileName);
                }
            }
        }

        /// <summary>
        /// Both restore buttons end up here with a ZIP path: confirm, restore, report, then restart
        /// on success.
        /// </summary>
        private void ExecuteRestore(string zipPath)
        {
            DialogResult confirm = MessageBox.Show(
                L("選択したバックアップから店舗DB・売上DB・店舗IDを完全復元します。\n\n対象ファイル：\n" + zipPath + "\n\n※現在のDBは復元前に自動退避されます。\n実行してもよろしいですか？",
                  "即將從選取的備份完整還原店舖DB・營業DB與店舖ID。\n\n檔案：\n" + zipPath + "\n\n※目前的DB會在還原前自動備份留存。\n確定要執行嗎？",
                  "即将从所选备份完整还原店铺DB・营业DB与店铺ID。\n\n文件：\n" + zipPath + "\n\n※当前DB会在还原前自动备份留存。\n确定要执行吗？",
                  "Restore ShopMaster.db, monthly DBs, and Shop ID from:\n\n" + zipPath + "\n\n* Current DB files will be backed up automatically before overwriting.\nProceed?"),
                L("DB復元の確認", "確認還原資料庫", "确认还原数据库", "Confirm DB Restore"), MessageBoxButtons.YesNo, MessageBoxIcon.Warning);

            // Anything but Yes, including closing the box, cancels without touching any files.
            if (confirm != DialogResult.Yes) return;

            Cursor.Current = Cursors.WaitCursor;
            RestoreRunResult result;
            try
            {
                // result is assigned only here. If the restore throws, the finally resets the
                // cursor and the exception goes on, so the checks below never read an unassigned
                // result.
                result = DatabaseBackupManager.RestoreFromBackupZip(zipPath);
            }
            finally
            {
                Cursor.Current = Cursors.Default;
            }

            // On failure the manager's own error text is shown and the app keeps running on its
            // current data.
            if (!result.Success)
            {
                MessageBox.Show(result.ErrorMessage, L("復元エラー", "還原錯誤", "还原错误", "Restore Error"), MessageBoxButtons.OK, MessageBoxIcon.Error);
                return;
            }

            // The shop ID line and the pre-restore folder line appear only when the result fills
            // them. A restore with neither shows just the DB count and the restart notice.
            MessageBox.Show(
                 L(string.Format("DB復元が完了しました！\n\n・復元したDB数：{0}件", result.RestoredDbCount)
                   + (string.IsNullOrEmpty(result.RestoredShopId) ? "" : "\n・復元した店舗ID：" + result.RestoredShopId)
                   + (string.IsNullOrEmpty(result.PreRestoreBackupDir) ? "" : "\n・元のDBの退避先：" + result.PreRestoreBackupDir)
                   + "\n\n復元したデータを反映するため、アプリを再起動します。",
                   string.Format("資料庫還原完成！\n\n・還原DB數：{0}個", result.RestoredDbCount)
                   + (string.IsNullOrEmpty(result.RestoredShopId) ? "" : "\n・還原店舖ID：" + result.RestoredShopId)
                   + (string.IsNullOrEmpty(result.PreRestoreBackupDir) ? "" : "\n・原DB自動備份路徑：" + result.PreRestoreBackupDir)
                   + "\n\n系統將重新啟動以套用還原後的資料。",
                   string.Format("数据库还原完成！\n\n・还原DB数：{0}个", result.RestoredDbCount)
                   + (string.IsNullOrEmpty(result.RestoredShopId) ? "" : "\n・还原店铺ID：" + result.RestoredShopId)
                   + (string.IsNullOrEmpty(result.PreRestoreBackupDir) ? "" : "\n・原DB自动备份路径：" + result.PreRestoreBackupDir)
                   + "\n\n系统将重新启动以应用还原后的数据。",
                   string.Format("Database restore complete!\n\n- Restored DB files: {0}", result.RestoredDbCount)
                   + (string.IsNullOrEmpty(result.RestoredShopId) ? "" : "\n- Restored Shop ID: " + result.RestoredShopId)
                   + (string.IsNullOrEmpty(result.PreRestoreBackupDir) ? "" : "\n- Pre-restore backup: " + result.PreRestoreBackupDir)
                   + "\n\nThe application will now restart to load the restored data."),
                 L("復元完了", "還原完成", "还原完成", "Restore Complete"),
                MessageBoxButtons.OK, MessageBoxIcon.Information);

            try
            {
                // Application.Restart starts a new instance, and Environment.Exit(0) then ends
                // this process at once, so nothing that was loaded before the restore keeps
                // running.
                Application.Restart();
                Environment.Exit(0);
            }
            catch
            {
                // If the restart throws, the window just closes. The restored files stay in place,
                // and the rest of the running app carries on.
                this.Close();
            }
        }
    }
}
