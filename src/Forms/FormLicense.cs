/*
 * Shows the device's licence or trial state and lets the user activate, renew, remove or
 * demo-reset a licence, in whichever of four languages is current. The constructor builds every
 * control once. ApplyLocalizedTexts then sets fonts and fixed captions, and RefreshStatusView asks
 * LicenseManager for a fresh status, stores it in CurrentStatus and redraws the status card,
 * device ID, QR image and close button from it. Keys arrive by typing, paste, file, or a scanner
 * whose closing Enter is caught in the key box, and each path ends in
 * ProcessScannedOrEnteredToken. Every successful licence change calls RefreshStatusView again, and
 * the close button returns OK only while the stored status allows the POS to run.
 */
using System;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using ObtaFen.Net.Classes;
using ObtaFen.Net.Controls;

namespace ObtaFen.Net.Forms
{
    public class FormLicense : Form
    {
        /// <summary>
        /// When true, the form is opened as a gate that must be passed. It sets the first
        /// ControlBox value, and it picks the "launch" wording of the close button when the status
        /// allows running.
        /// </summary>
        private readonly bool _requireActivation;
        /// <summary>
        /// When true and the status is GracePeriod, the close button becomes an amber "continue in
        /// grace period" button showing the grace days left. This case is checked before the
        /// _requireActivation wording, so it wins when both apply.
        /// </summary>
        private readonly bool _isStartupGraceNotice;
        private System.Windows.Forms.Label _lblHeader;
        private System.Windows.Forms.Button _btnLang;

        private System.Windows.Forms.Panel _statusCard;
        private System.Windows.Forms.Label _lblStatusBadge;
        private System.Windows.Forms.Label _lblStatusDetail;
        private System.Windows.Forms.Label _lblShopAndPlan;

        private System.Windows.Forms.GroupBox _deviceGroup;
        private System.Windows.Forms.TextBox _txtDeviceId;
        private System.Windows.Forms.Button _btnCopyId;
        private System.Windows.Forms.Label _lblDeviceNote;
        private System.Windows.Forms.PictureBox _picQr;

        private System.Windows.Forms.GroupBox _activateGroup;
        private System.Windows.Forms.Label _lblScanReady;
        private System.Windows.Forms.TextBox _txtLicenseKey;
        private System.Windows.Forms.Button _btnPasteKey;
        private System.Windows.Forms.Button _btnLoadFile;
        private System.Windows.Forms.Button _btnClearKey;
        private System.Windows.Forms.Button _btnActivate;

        private System.Windows.Forms.GroupBox _demoGroup;
        private System.Windows.Forms.Button _btnDeactivate;
        private System.Windows.Forms.Label _lblDeactNote;
        private System.Windows.Forms.Label _lblResetHint;
        private System.Windows.Forms.TextBox _txtResetCode;
        private System.Windows.Forms.Button _btnResetDemo;

        private System.Windows.Forms.Button _btnCloseOrContinue;

        /// <summary>
        /// Holds the last status returned by LicenseManager.Evaluate. Only RefreshStatusView sets
        /// it, so it is never null once the constructor has finished, and it decides the dialog
        /// result when the close button is used.
        /// </summary>
        public LicenseStatus CurrentStatus { get; private set; }

        /// <summary>
        /// InitializeLayout must run first because ApplyLocalizedTexts and RefreshStatusView write
        /// to the controls it creates. RefreshStatusView runs last so that the status-driven texts
        /// and the ControlBox value replace the layout defaults.
        /// </summary>
        public FormLicense(bool requireActivation = false, bool isStartupGraceNotice = false)
        {
            _requireActivation = requireActivation;
            _isStartupGraceNotice = isStartupGraceNotice;

            InitializeLayout();
            Functions.RoundedCornersForm(this);
            ApplyLocalizedTexts();
            RefreshStatusView();

            // Focusing and selecting the key box when the form is shown means a scanner's
            // keystrokes land in it at once and replace any leftover text instead of being
            // appended to it.
            Shown += (s, e) =>
            {
                if (_txtLicenseKey != null && !_txtLicenseKey.IsDisposed)
                {
                    _txtLicenseKey.Focus();
                    _txtLicenseKey.SelectAll();
                }
            };
        }

        /// <summary>
        /// Picks one of four ready-made strings by the current language; any language value not
        /// listed falls back to the Japanese text. All four arguments are built before the call, so
        /// every string.Format in a call site runs for all languages each time.
        /// </summary>
        private static string L(string ja, string zhTw, string zhCn, string en)
        {
            switch (AppLocalizer.CurrentLanguage)
            {
                case AppLanguage.ZhTw: return zhTw;
                case AppLanguage.ZhCn: return zhCn;
                case AppLanguage.En: return en;
                case AppLanguage.Ja:
                default: return ja;
            }
        }

        /// <summary>
        /// Builds the fixed-size dialog as a dark header, four stacked blocks (status card, device
        /// ID with QR, key entry, demo management) and the bottom close button, and wires all event
        /// handlers. Most captions are left empty here and filled in by ApplyLocalizedTexts.
        /// </summary>
        private void InitializeLayout()
        {
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            // RefreshStatusView, called later in the constructor, always overwrites ControlBox
            // from the current status, so this value only holds until then.
            this.ControlBox = !_requireActivation;
            this.StartPosition = FormStartPosition.CenterScreen;
            this.ClientSize = new Size(920, 692);
            this.BackColor = Color.FromArgb(245, 247, 250);
            this.Font = new Font("Yu Gothic UI", 10F, FontStyle.Regular);

            // ヘッダー
            var header = new Panel { Dock = DockStyle.Top, Height = 64, BackColor = Color.FromArgb(15, 23, 42) };
            // The thin strip is docked to the bottom of the header panel and draws an accent line
            // under the title.
            var line = new Panel { Dock = DockStyle.Bottom, Height = 4, BackColor = Color.FromArgb(197, 160, 89) };
            _lblHeader = new System.Windows.Forms.Label
            {
                ForeColor = Color.White,
                Font = new Font("Yu Gothic UI", 15F, FontStyle.Bold),
                Location = new Point(22, 14),
                Size = new Size(720, 34),
            };

            _btnLang = CreateButton("言語 / Lang", new Point(762, 14), new Size(138, 34), Color.FromArgb(30, 64, 175), Color.White);
            _btnLang.Name = "ButtonLanguage";
            // After a language is picked it is saved, and this form rebuilds its captions and
            // status texts. The status texts are composed at refresh time in the old language, so
            // they must be rebuilt too. Other open forms are asked to reapply the language last.
            _btnLang.Click += (s, e) =>
            {
                using (var picker = new FormLanguagePicker(AppLocalizer.CurrentLanguage))
                {
                    if (picker.ShowDialog(this) == DialogResult.OK)
                    {
                        AppLocalizer.SaveToDatabase(picker.SelectedLanguage, "");
                        ApplyLocalizedTexts();
                        RefreshStatusView();
                        AppLocalizer.ApplyAllOpenForms();
                    }
                }
            };

            header.Controls.Add(_lblHeader);
            header.Controls.Add(_btnLang);
            header.Controls.Add(line);
            this.Controls.Add(header);

            // **【1. ステータスカード】**
            _statusCard = new Panel
            {
                Location = new Point(20, 78),
                Size = new Size(880, 108),
                BackColor = Color.White,
                BorderStyle = BorderStyle.FixedSingle,
            };
            _lblStatusBadge = new System.Windows.Forms.Label
            {
                Location = new Point(16, 12),
                Size = new Size(848, 28),
                Font = new Font("Yu Gothic UI", 12F, FontStyle.Bold),
                ForeColor = Color.FromArgb(15, 23, 42),
            };
            _lblShopAndPlan = new System.Windows.Forms.Label
            {
                Location = new Point(16, 42),
                Size = new Size(848, 22),
                Font = new Font("Yu Gothic UI", 9.5F, FontStyle.Bold),
                ForeColor = Color.FromArgb(71, 85, 105),
            };
            _lblStatusDetail = new System.Windows.Forms.Label
            {
                Location = new Point(16, 66),
                Size = new Size(848, 38),
                Font = new Font("Yu Gothic UI", 9.2F, FontStyle.Regular),
                ForeColor = Color.FromArgb(51, 65, 85),
            };
            _statusCard.Controls.Add(_lblStatusBadge);
            _statusCard.Controls.Add(_lblShopAndPlan);
            _statusCard.Controls.Add(_lblStatusDetail);
            this.Controls.Add(_statusCard);

            // **【2. 端末ID・QRコード表示】**
            _deviceGroup = new GroupBox
            {
                Location = new Point(20, 198),
                Size = new Size(880, 134),
                Font = new Font("Yu Gothic UI", 10F, FontStyle.Bold),
                ForeColor = Color.FromArgb(15, 23, 42),
            };

            // Read-only, so the ID can be selected and copied but not edited; its value is
            // replaced on every status refresh.
            _txtDeviceId = new TextBox
            {
                Location = new Point(18, 34),
                Size = new Size(340, 38),
                Font = new Font("Consolas", 17F, FontStyle.Bold),
                ReadOnly = true,
                BackColor = Color.FromArgb(241, 245, 249),
                ForeColor = Color.FromArgb(15, 23, 42),
                TextAlign = HorizontalAlignment.Center,
            };
            _btnCopyId = CreateButton("", new Point(372, 34), new Size(184, 38), Color.FromArgb(30, 64, 175), Color.White);
            // Any clipboard failure is swallowed, so the copy either shows the confirmation with
            // the ID or silently does nothing.
            _btnCopyId.Click += (s, e) =>
            {
                try
                {
                    Clipboard.SetText(_txtDeviceId.Text);
                    MessageBox.Show(L("端末IDをコピーしました。\n" + _txtDeviceId.Text, "已複製裝置ID。\n" + _txtDeviceId.Text, "已复制设备ID。\n" + _txtDeviceId.Text, "Device ID copied:\n" + _txtDeviceId.Text), L("コピー完了", "複製完成", "复制完成", "Copied"), MessageBoxButtons.OK, MessageBoxIcon.Information);
                }
                catch { }
            };
            _lblDeviceNote = new System.Windows.Forms.Label
            {
                Location = new Point(18, 82),
                Size = new Size(718, 42),
                Font = new Font("Yu Gothic UI", 8.8F, FontStyle.Regular),
                ForeColor = Color.FromArgb(71, 85, 105),
            };

            // The QR image is generated at 140 by 140 pixels, and Zoom mode scales it down to fit
            // the 104-pixel box while keeping it square.
            _picQr = new PictureBox
            {
                Location = new Point(756, 18),
                Size = new Size(104, 104),
                SizeMode = PictureBoxSizeMode.Zoom,
                BackColor = Color.White,
                BorderStyle = BorderStyle.FixedSingle,
            };

            _deviceGroup.Controls.Add(_txtDeviceId);
            _deviceGroup.Controls.Add(_btnCopyId);
            _deviceGroup.Controls.Add(_lblDeviceNote);
            _deviceGroup.Controls.Add(_picQr);
            this.Controls.Add(_deviceGroup);

            // **【3. ライセンス認証・QRスキャン入力またはファイル読込】**
            _activateGroup = new GroupBox
            {
                Location = new Point(20, 344),
                Size = new Size(880, 150),
                Font = new Font("Yu Gothic UI", 10F, FontStyle.Bold),
                ForeColor = Color.FromArgb(15, 23, 42),
            };

            _lblScanReady = new System.Windows.Forms.Label
            {
                Location = new Point(18, 22),
                Size = new Size(844, 22),
                Font = new Font("Yu Gothic UI", 8.8F, FontStyle.Bold),
                ForeColor = Color.FromArgb(21, 128, 61),
            };

            // Multiline, so pasted or file-loaded keys with line breaks fit. IME is disabled so
            // scanner keystrokes go straight in as characters instead of passing through an input
            // method.
            _txtLicenseKey = new TextBox
            {
                Location = new Point(18, 46),
                Size = new Size(844, 46),
                Multiline = true,
                ScrollBars = ScrollBars.Vertical,
                ImeMode = ImeMode.Disable,
                Font = new Font("Consolas", 9.5F, FontStyle.Regular),
            };
            // The handler acts only on Enter, and only when the text holds one of the recognised
            // key prefixes; any other Enter adds a new line as usual.
            _txtLicenseKey.KeyDown += TxtLicenseKey_KeyDown; // 2Dバーコードリーダー自動リターン対応

            _btnPasteKey = CreateButton("", new Point(18, 100), new Size(124, 38), Color.FromArgb(71, 85, 105), Color.White);
            // Replaces the key box content only when the clipboard holds text; clipboard errors
            // are ignored and leave the box unchanged.
            _btnPasteKey.Click += (s, e) =>
            {
                try
                {
                    if (Clipboard.ContainsText())
                    {
                        _txtLicenseKey.Text = Clipboard.GetText();
                    }
                }
                catch { }
            };

            _btnLoadFile = CreateButton("", new Point(150, 100), new Size(164, 38), Color.FromArgb(71, 85, 105), Color.White);
            // The file is read as UTF-8 and its whole content is placed in the key box unchanged.
            // Activation still needs Enter or the activate button, because setting Text this way
            // raises no KeyDown.
            _btnLoadFile.Click += (s, e) =>
            {
                using (var ofd = new OpenFileDialog())
                {
                    ofd.Title = L("ライセンスファイルを選択", "選擇授權檔案", "选择授权文件", "Select License File");
                    ofd.Filter = "License Files (*.lic;*.txt;*.key)|*.lic;*.txt;*.key|All Files (*.*)|*.*";
                    if (ofd.ShowDialog(this) == DialogResult.OK)
                    {
                        string content = File.ReadAllText(ofd.FileName, System.Text.Encoding.UTF8);
                        _txtLicenseKey.Text = content;
                    }
                }
            };

            _btnClearKey = CreateButton("", new Point(322, 100), new Size(92, 38), Color.FromArgb(148, 163, 184), Color.FromArgb(15, 23, 42));
            // Focus goes back to the key box so the next scan goes straight into it.
            _btnClearKey.Click += (s, e) => { _txtLicenseKey.Clear(); _txtLicenseKey.Focus(); };

            _btnActivate = CreateButton("", new Point(572, 100), new Size(290, 38), Color.FromArgb(22, 128, 72), Color.White);
            _btnActivate.Click += BtnActivate_Click;

            _activateGroup.Controls.AddRange(new Control[] { _lblScanReady, _txtLicenseKey, _btnPasteKey, _btnLoadFile, _btnClearKey, _btnActivate });
            this.Controls.Add(_activateGroup);

            // **【4. デモ機リセットコード復元エリア】**
            _demoGroup = new GroupBox
            {
                Location = new Point(20, 504),
                Size = new Size(880, 110),
                Font = new Font("Yu Gothic UI", 9.5F, FontStyle.Bold),
                ForeColor = Color.FromArgb(71, 85, 105),
            };

            _btnDeactivate = CreateButton("", new Point(18, 28), new Size(268, 34), Color.FromArgb(148, 163, 184), Color.FromArgb(15, 23, 42));
            _btnDeactivate.Click += BtnDeactivate_Click;

            _lblDeactNote = new System.Windows.Forms.Label
            {
                Location = new Point(298, 24),
                Size = new Size(564, 38),
                Font = new Font("Yu Gothic UI", 8.2F, FontStyle.Regular),
                ForeColor = Color.FromArgb(100, 116, 139),
            };

            _lblResetHint = new System.Windows.Forms.Label
            {
                Location = new Point(18, 72),
                Size = new Size(330, 24),
                Font = new Font("Yu Gothic UI", 8.8F, FontStyle.Regular),
                ForeColor = Color.FromArgb(71, 85, 105),
            };

            _txtResetCode = new TextBox
            {
                Location = new Point(352, 68),
                Size = new Size(346, 28),
                ImeMode = ImeMode.Disable,
                Font = new Font("Consolas", 9F, FontStyle.Regular),
            };
            // Enter in the reset box runs the same handler as the reset button. The key press is
            // suppressed, so no character or beep follows it.
            _txtResetCode.KeyDown += (s, e) =>
            {
                if (e.KeyCode == Keys.Return)
                {
                    e.SuppressKeyPress = true;
                    BtnResetDemo_Click(s, EventArgs.Empty);
                }
            };

            _btnResetDemo = CreateButton("", new Point(706, 66), new Size(156, 32), Color.FromArgb(180, 83, 9), Color.White);
            _btnResetDemo.Click += BtnResetDemo_Click;

            _demoGroup.Controls.AddRange(new Control[] { _btnDeactivate, _lblDeactNote, _lblResetHint, _txtResetCode, _btnResetDemo });
            this.Controls.Add(_demoGroup);

            // The caption and colour of this button are set by RefreshStatusView, because both
            // depend on the current status.
            _btnCloseOrContinue = CreateButton("", new Point(620, 630), new Size(280, 44), Color.FromArgb(15, 23, 42), Color.White);
            _btnCloseOrContinue.Click += (s, e) =>
            {
                // Maps the stored status to the dialog result: OK when the POS may run, otherwise
                // Cancel. The caller can therefore tell a pass from an exit by the result alone.
                DialogResult = (CurrentStatus != null && CurrentStatus.CanRunPos) ? DialogResult.OK : DialogResult.Cancel;
                Close();
            };
            this.Controls.Add(_btnCloseOrContinue);
        }

        /// <summary>
        /// Rebuilds the fonts with the family for the current language and sets every fixed
        /// caption. Buttons and text boxes got their own fonts when they were created, so they keep
        /// those; only the labels, group captions and the form default change here.
        /// Status-dependent texts are left to RefreshStatusView.
        /// </summary>
        private void ApplyLocalizedTexts()
        {
            // The family comes from AppLocalizer for the current language, and a new Font object
            // is created for each control on every call.
            string fontFamily = AppLocalizer.GetFontFamilyName(AppLocalizer.CurrentLanguage);
            this.Font = new Font(fontFamily, 10F, FontStyle.Regular);
            _lblHeader.Font = new Font(fontFamily, 14.5F, FontStyle.Bold);
            _lblStatusBadge.Font = new Font(fontFamily, 11.8F, FontStyle.Bold);
            _lblShopAndPlan.Font = new Font(fontFamily, 9.4F, FontStyle.Bold);
            _lblStatusDetail.Font = new Font(fontFamily, 9.1F, FontStyle.Regular);
            _deviceGroup.Font = new Font(fontFamily, 9.8F, FontStyle.Bold);
            _activateGroup.Font = new Font(fontFamily, 9.8F, FontStyle.Bold);
            _demoGroup.Font = new Font(fontFamily, 9.4F, FontStyle.Bold);
            _lblScanReady.Font = new Font(fontFamily, 8.7F, FontStyle.Bold);
            _lblDeviceNote.Font = new Font(fontFamily, 8.7F, FontStyle.Regular);
            _lblDeactNote.Font = new Font(fontFamily, 8.2F, FontStyle.Regular);
            _lblResetHint.Font = new Font(fontFamily, 8.7F, FontStyle.Regular);

            this.Text = L("ObtaFen.Net ライセンス認証・管理", "ObtaFen.Net 授權認證與管理", "ObtaFen.Net 授权认证与管理", "ObtaFen.Net License Activation");
            _lblHeader.Text = L("ObtaFen.Net  ライセンス認証・更新管理", "ObtaFen.Net  授權認證・續約管理", "ObtaFen.Net  授权认证・续费管理", "ObtaFen.Net  License Activation / Renewal");
            // The language button shows the current language's display name after a fixed
            // bilingual prefix.
            _btnLang.Text = "言語 / " + AppLocalizer.GetLanguageDisplayName(AppLocalizer.CurrentLanguage);

            _deviceGroup.Text = L(" 1. この端末の固有ID（発行担当者へLINE・メール等でお伝えください） ",
                                  " 1. 本機專屬裝置ID（請透過LINE或信箱提供給發行窗口） ",
                                  " 1. 本机专属设备ID（请通过LINE或邮件提供给发行人员） ",
                                  " 1. This Device ID (Send via LINE / Email to your provider) ");
            _btnCopyId.Text = L("端末IDをコピー", "複製裝置ID", "复制设备ID", "Copy Device ID");
            _lblDeviceNote.Text = L("※ 右のQRコードをスマホ管理ツールで読み取るか、端末IDをコピーしてLINEで送信してください。\n※ ライセンスキーはこの端末専用です（他PCへコピーしても起動できません）。",
                                    "※ 請用手機管理工具掃描右側QR碼，或複製裝置ID透過LINE傳送。\n※ 授權碼僅限本機使用（複製到其他電腦將無法啟動）。",
                                    "※ 请用手机管理工具扫描右侧二维码，或复制设备ID通过LINE发送。\n※ 授权码仅限本机使用（复制到其他电脑将无法启动）。",
                                    "* Scan the QR code on the right or copy the Device ID to request a license.\n* Licenses are locked to this device and cannot be copied to another PC.");

            _activateGroup.Text = L(" 2. QRスキャン（2Dリーダーで自動認証）または ライセンスキー入力 ",
                                    " 2. 掃描QR碼（2D掃描器自動認證）或 輸入授權金鑰 ",
                                    " 2. 扫描二维码（2D扫描器自动认证）或 输入授权密钥 ",
                                    " 2. Scan QR Code (2D Scanner Auto-Activate) or Enter License Key ");
            _lblScanReady.Text = L("● 2Dバーコードリーダー待機中：スマホのライセンスQR（またはデモ初期化QR）を「ピッ」とスキャンすると自動実行されます",
                                   "● 2D掃描器待機中：直接掃描手機上的授權QR碼（或展示機重置QR碼）即可自動完成",
                                   "● 2D扫描器待机中：直接扫描手机上的授权二维码（或演示机重置二维码）即可自动完成",
                                   "● 2D Scanner Ready: Scan the License QR (or Demo Reset QR) on your phone to activate automatically");
            _btnPasteKey.Text = L("貼り付け", "貼上", "粘贴", "Paste");
            _btnLoadFile.Text = L(".licファイル読込", "讀取 .lic 檔案", "读取 .lic 文件", "Load .lic File");
            _btnClearKey.Text = L("クリア", "清除", "清除", "Clear");
            _btnActivate.Text = L("ライセンス認証・更新を実行", "執行授權認證 / 續約", "执行授权认证 / 续费", "Activate / Renew License");

            _demoGroup.Text = L(" 3. デモ機管理・認証前の状態に戻す（管理者専用） ",
                                " 3. 展示機管理・恢復未認證初始狀態（管理員專用） ",
                                " 3. 演示机管理・恢复未认证初始状态（管理员专用） ",
                                " 3. Demo Unit Management / Reset to Pre-Activation (Admin Only) ");
            _btnDeactivate.Text = L("認証キーを解除（未認証状態へ）", "解除授權金鑰（恢復未認證）", "解除授权密钥（恢复未认证）", "Deactivate Key (Unactivated)");
            _lblDeactNote.Text = L("※「認証キー解除」はライセンスのみ削除します（試用日数はリセットされません）。\n※デモ機を再利用する場合は管理ツールで「デモ初期化コード」を発行してください。",
                                   "※「解除授權金鑰」僅刪除金鑰（不會重置試用天數）。\n※展示機重複使用時，請從管理工具發行「展示機重置碼」。",
                                   "※「解除授权密钥」仅删除密钥（不会重置试用天数）。\n※演示机重复使用时，请从管理工具发行「演示机重置码」。",
                                   "* Deactivate removes the license only (trial days are preserved).\n* Use an Admin Demo Reset Code / QR to reset a demo unit back to a fresh 14-day trial.");
            _lblResetHint.Text = L("デモ機完全初期化コード（試用14日間もリセット）：",
                                   "展示機完整重置碼（同步重置14天試用）：",
                                   "演示机完整重置码（同步重置14天试用）：",
                                   "Admin Demo Reset Code (Resets 14-day Trial):");
            _btnResetDemo.Text = L("デモ初期化実行", "執行展示機重置", "执行演示机重置", "Run Demo Reset");
        }

        /// <summary>
        /// Every button is a rounded ButtonEx with radius 18, flat style and no border. It is
        /// returned as a plain Button, so callers use only the standard members.
        /// </summary>
        private static Button CreateButton(string text, Point loc, Size size, Color back, Color fore)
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
                Font = new Font("Yu Gothic UI", 9.5F, FontStyle.Bold),
                Cursor = Cursors.Hand,
                UseVisualStyleBackColor = false,
                FlatAppearance = { BorderSize = 0 },
            };
        }

        /// <summary>
        /// Re-reads the licence state and redraws everything that depends on it: the device ID and
        /// its QR, card colours and badge by status kind, the shop/plan line, the detail message,
        /// whether deactivation is allowed, and the close button's wording, colour and ControlBox.
        /// It must be called after any change to the stored licence, as the activate, deactivate
        /// and reset paths do.
        /// </summary>
        private void RefreshStatusView()
        {
            // Evaluate is called anew each time instead of reusing CurrentStatus, so changes
            // LicenseManager has just stored are picked up.
            CurrentStatus = LicenseManager.Evaluate();
            _txtDeviceId.Text = CurrentStatus.DeviceId;

            // 端末ID QR描画
            try
            {
                // The old QR image is detached from the PictureBox before it is disposed, so the
                // control never holds a disposed image. If generating the new one then throws, the
                // box stays empty.
                if (_picQr.Image != null)
                {
                    Image oldImg = _picQr.Image;
                    _picQr.Image = null;
                    oldImg.Dispose();
                }
                _picQr.Image = QrCodeGenerator.ForInstagram(CurrentStatus.DeviceId, 140, 140);
            }
            catch { }

            // These defaults apply when the kind matches no case below: a white card, dark badge
            // text, and a badge that keeps whatever text it had before.
            Color cardBg = Color.White;
            Color badgeFore = Color.FromArgb(15, 23, 42);

            switch (CurrentStatus.Kind)
            {
                case LicenseStatusKind.ValidPermanent:
                    cardBg = Color.FromArgb(236, 253, 245);
                    badgeFore = Color.FromArgb(21, 128, 61);
                    _lblStatusBadge.Text = L("● 正規ライセンス認証済み（無期限・買い切り）",
                                             "● 已通過正式授權（無期限・買斷）",
                                             "● 已通过正式授权（无期限・买断）",
                                             "● Licensed (Permanent / Buyout)");
                    break;
                case LicenseStatusKind.ValidActive:
                    // Fourteen days or fewer switches to the amber warning look. For example,
                    // DaysRemaining 14 gives the pale amber card with brown text, while 15 gives
                    // the green card; GetLocalizedStatusMessage uses the same boundary.
                    cardBg = CurrentStatus.DaysRemaining <= 14 ? Color.FromArgb(255, 251, 235) : Color.FromArgb(236, 253, 245);
                    badgeFore = CurrentStatus.DaysRemaining <= 14 ? Color.FromArgb(180, 83, 9) : Color.FromArgb(21, 128, 61);
                    // Payload?.ExpiresDate yields null when there is no payload, and string.Format
                    // then leaves the date slot as empty text.
                    _lblStatusBadge.Text = L(string.Format("● 正規ライセンス認証済み（有効期限：{0:yyyy/MM/dd} / 残り{1}日）", CurrentStatus.Payload?.ExpiresDate, CurrentStatus.DaysRemaining),
                                             string.Format("● 已通過正式授權（到期日：{0:yyyy/MM/dd} / 剩餘{1}天）", CurrentStatus.Payload?.ExpiresDate, CurrentStatus.DaysRemaining),
                                             string.Format("● 已通过正式授权（到期日：{0:yyyy/MM/dd} / 剩余{1}天）", CurrentStatus.Payload?.ExpiresDate, CurrentStatus.DaysRemaining),
                                             string.Format("● Active License (Expires: {0:yyyy/MM/dd} / {1} days left)", CurrentStatus.Payload?.ExpiresDate, CurrentStatus.DaysRemaining));
                    break;
                case LicenseStatusKind.GracePeriod:
                    cardBg = Color.FromArgb(254, 242, 242);
                    badgeFore = Color.FromArgb(185, 28, 28);
                    _lblStatusBadge.Text = L(string.Format("▲ ライセンス期限超過・猶予稼働中（猶予残り {0} 日）", CurrentStatus.GraceDaysRemaining),
                                             string.Format("▲ 授權已逾期・寬限期運作中（寬限剩餘 {0} 天）", CurrentStatus.GraceDaysRemaining),
                                             string.Format("▲ 授权已逾期・宽限期运行中（宽限剩余 {0} 天）", CurrentStatus.GraceDaysRemaining),
                                             string.Format("▲ License Overdue - Grace Period ({0} grace days left)", CurrentStatus.GraceDaysRemaining));
                    break;
                case LicenseStatusKind.TrialActive:
                    cardBg = Color.FromArgb(239, 246, 255);
                    badgeFore = Color.FromArgb(30, 64, 175);
                    _lblStatusBadge.Text = L(string.Format("◆ 試用モード稼働中（残り {0} 日 / {1:yyyy/MM/dd} まで）", CurrentStatus.DaysRemaining, CurrentStatus.TrialEndsDate),
                                             string.Format("◆ 試用模式運作中（剩餘 {0} 天 / 至 {1:yyyy/MM/dd}）", CurrentStatus.DaysRemaining, CurrentStatus.TrialEndsDate),
                                             string.Format("◆ 试用模式运行中（剩余 {0} 天 / 至 {1:yyyy/MM/dd}）", CurrentStatus.DaysRemaining, CurrentStatus.TrialEndsDate),
                                             string.Format("◆ Trial Mode Active ({0} days left / Ends {1:yyyy/MM/dd})", CurrentStatus.DaysRemaining, CurrentStatus.TrialEndsDate));
                    break;
                case LicenseStatusKind.TrialExpired:
                    cardBg = Color.FromArgb(254, 242, 242);
                    badgeFore = Color.FromArgb(185, 28, 28);
                    _lblStatusBadge.Text = L("× 試用期間終了（ライセンス認証が必要です）", "× 試用期已結束（需要進行授權認證）", "× 试用期已结束（需要进行授权认证）", "× Trial Expired (License Activation Required)");
                    break;
                case LicenseStatusKind.Expired:
                    cardBg = Color.FromArgb(254, 242, 242);
                    badgeFore = Color.FromArgb(185, 28, 28);
                    _lblStatusBadge.Text = L("× ライセンス有効期限切れ（更新キーを入力してください）", "× 授權已過期（請輸入續約金鑰或掃描QR碼）", "× 授权已过期（请输入续费密钥或扫描二维码）", "× License Expired (Please Scan or Enter Renewal Key)");
                    break;
                case LicenseStatusKind.InvalidDevice:
                    cardBg = Color.FromArgb(254, 242, 242);
                    badgeFore = Color.FromArgb(185, 28, 28);
                    _lblStatusBadge.Text = L("× 端末不一致（この端末では使用できないライセンスです）", "× 裝置不符（此授權不適用於本機）", "× 设备不符（此授权不适用于本机）", "× Device Mismatch (License Not Valid on This PC)");
                    break;
                case LicenseStatusKind.ClockTampered:
                    cardBg = Color.FromArgb(254, 242, 242);
                    badgeFore = Color.FromArgb(185, 28, 28);
                    _lblStatusBadge.Text = L("× PC日時異常を検知しました", "× 偵測到電腦系統時間異常", "× 检测到电脑系统时间异常", "× System Clock Rollback Detected");
                    break;
            }

            _statusCard.BackColor = cardBg;
            _lblStatusBadge.ForeColor = badgeFore;

            // With a payload, the line shows shop, plan and licence number. Without one (trial or
            // unlicensed), it repeats the device ID instead.
            if (CurrentStatus.Payload != null)
            {
                _lblShopAndPlan.Text = L("登録店舗：" + CurrentStatus.Payload.ShopName + "   |   プラン：" + CurrentStatus.Payload.GetPlanDisplayName() + "   |   管理番号：" + CurrentStatus.Payload.LicenseNo,
                                         "登錄店舖：" + CurrentStatus.Payload.ShopName + "   |   方案：" + CurrentStatus.Payload.GetPlanDisplayName() + "   |   編號：" + CurrentStatus.Payload.LicenseNo,
                                         "注册店铺：" + CurrentStatus.Payload.ShopName + "   |   方案：" + CurrentStatus.Payload.GetPlanDisplayName() + "   |   编号：" + CurrentStatus.Payload.LicenseNo,
                                         "Shop: " + CurrentStatus.Payload.ShopName + "   |   Plan: " + CurrentStatus.Payload.GetPlanDisplayName() + "   |   No: " + CurrentStatus.Payload.LicenseNo);
            }
            else
            {
                _lblShopAndPlan.Text = L("登録店舗：未登録（試用モード）   |   端末ID：" + CurrentStatus.DeviceId,
                                         "登錄店舖：尚未登錄（試用模式）   |   裝置ID：" + CurrentStatus.DeviceId,
                                         "注册店铺：尚未注册（试用模式）   |   设备ID：" + CurrentStatus.DeviceId,
                                         "Shop: Unregistered (Trial Mode)   |   Device ID: " + CurrentStatus.DeviceId);
            }

            // The detail text is built by GetLocalizedStatusMessage in the current language, so a
            // language change needs this method to run again.
            _lblStatusDetail.Text = GetLocalizedStatusMessage(CurrentStatus);

            // Only a stored licence can be removed, so the button is disabled whenever the status
            // carries no payload.
            _btnDeactivate.Enabled = (CurrentStatus.Payload != null);

            // When running is allowed, the title-bar close is shown and the button text follows a
            // fixed order: grace notice at startup first, then the activation-gate wording, then
            // plain Close. Otherwise the title-bar close is hidden, so the only way out is this
            // button, which then returns Cancel.
            if (CurrentStatus.CanRunPos)
            {
                ControlBox = true;
                if (_isStartupGraceNotice && CurrentStatus.Kind == LicenseStatusKind.GracePeriod)
                {
                    _btnCloseOrContinue.Text = L(string.Format("猶予期間で営業を続行（残{0}日）", CurrentStatus.GraceDaysRemaining),
                                                 string.Format("於寬限期繼續營業（剩{0}天）", CurrentStatus.GraceDaysRemaining),
                                                 string.Format("在宽限期继续营业（剩{0}天）", CurrentStatus.GraceDaysRemaining),
                                                 string.Format("Continue in Grace Period ({0}d left)", CurrentStatus.GraceDaysRemaining));
                    _btnCloseOrContinue.BackColor = Color.FromArgb(180, 83, 9);
                }
                else if (_requireActivation)
                {
                    _btnCloseOrContinue.Text = L("認証完了・POSを起動する", "認證完成・啟動POS", "认证完成・启动POS", "Launch ObtaFen.Net");
                    _btnCloseOrContinue.BackColor = Color.FromArgb(22, 128, 72);
                }
                else
                {
                    _btnCloseOrContinue.Text = L("閉じる", "關閉", "关闭", "Close");
                    _btnCloseOrContinue.BackColor = Color.FromArgb(15, 23, 42);
                }
            }
            else
            {
                ControlBox = false;
                _btnCloseOrContinue.Text = L("アプリを終了する", "結束應用程式", "退出应用程序", "Exit Application");
                _btnCloseOrContinue.BackColor = Color.FromArgb(100, 116, 139);
            }
        }

        /// <summary>
        /// Builds the longer explanation line for the status card from the same status fields. For
        /// any kind not handled here, it falls back to the message carried by the status itself.
        /// </summary>
        private static string GetLocalizedStatusMessage(LicenseStatus st)
        {
            switch (st.Kind)
            {
                case LicenseStatusKind.ValidPermanent:
                    return L("正規ライセンス認証済み（無期限・買い切り）",
                             "已完成正式授權（無期限・買斷）",
                             "已完成正式授权（无期限・买断）",
                             "Permanent license verified.");
                case LicenseStatusKind.ValidActive:
                    // This uses the same 14-day boundary as the badge colours: 15 days left gives
                    // the plain expiry line, and 14 or fewer gives the renewal reminder with the
                    // remaining count.
                    if (st.DaysRemaining > 14)
                        return L(string.Format("正規ライセンス認証済み（有効期限：{0:yyyy/MM/dd}）", st.Payload?.ExpiresDate),
                                 string.Format("已完成正式授權（到期日：{0:yyyy/MM/dd}）", st.Payload?.ExpiresDate),
                                 string.Format("已完成正式授权（到期日：{0:yyyy/MM/dd}）", st.Payload?.ExpiresDate),
                                 string.Format("Active license verified (Valid until {0:yyyy/MM/dd}).", st.Payload?.ExpiresDate));
                    else
                        return L(string.Format("ライセンス有効期限まで残り {0} 日です（{1:yyyy/MM/dd} まで）。更新キーをご準備ください。", st.DaysRemaining, st.Payload?.ExpiresDate),
                                 string.Format("距離授權到期僅剩 {0} 天（至 {1:yyyy/MM/dd}），請準備續約金鑰。", st.DaysRemaining, st.Payload?.ExpiresDate),
                                 string.Format("距离授权到期仅剩 {0} 天（至 {1:yyyy/MM/dd}），请准备续费密钥。", st.DaysRemaining, st.Payload?.ExpiresDate),
                                 string.Format("License expires in {0} days ({1:yyyy/MM/dd}). Please prepare a renewal key.", st.DaysRemaining, st.Payload?.ExpiresDate));
                case LicenseStatusKind.GracePeriod:
                    return L(string.Format("有効期限（{0:yyyy/MM/dd}）を過ぎています。猶予期間中（残り {1} 日）のため営業継続可能です。", st.Payload?.ExpiresDate, st.GraceDaysRemaining),
                             string.Format("授權已過期（{0:yyyy/MM/dd}）。目前處於寬限期（剩餘 {1} 天），仍可繼續營業。", st.Payload?.ExpiresDate, st.GraceDaysRemaining),
                             string.Format("授权已过期（{0:yyyy/MM/dd}）。当前处于宽限期（剩余 {1} 天），仍可继续营业。", st.Payload?.ExpiresDate, st.GraceDaysRemaining),
                             string.Format("License expired on {0:yyyy/MM/dd}. Operating in grace period ({1} days remaining).", st.Payload?.ExpiresDate, st.GraceDaysRemaining));
                case LicenseStatusKind.TrialActive:
                    return L(string.Format("試用モードで稼働中です（残り {0} 日 / {1:yyyy/MM/dd} まで）。正規導入時はQRスキャンまたはキー入力してください。", st.DaysRemaining, st.TrialEndsDate),
                             string.Format("目前為試用模式（剩餘 {0} 天 / 至 {1:yyyy/MM/dd}）。正式導入時請掃描QR碼或輸入授權金鑰。", st.DaysRemaining, st.TrialEndsDate),
                             string.Format("当前为试用模式（剩余 {0} 天 / 至 {1:yyyy/MM/dd}）。正式启用时请扫描二维码或输入授权密钥。", st.DaysRemaining, st.TrialEndsDate),
                             string.Format("Running in 14-day trial mode ({0} days left until {1:yyyy/MM/dd}). Scan QR or enter key to activate.", st.DaysRemaining, st.TrialEndsDate));
                case LicenseStatusKind.TrialExpired:
                    return L(string.Format("14日間の試用期間（{0:yyyy/MM/dd} まで）が終了しました。ライセンスQRをスキャンするかキーを入力してください。", st.TrialEndsDate),
                             string.Format("14天試用期（至 {0:yyyy/MM/dd}）已結束。請掃描授權QR碼或輸入金鑰以繼續使用。", st.TrialEndsDate),
                             string.Format("14天试用期（至 {0:yyyy/MM/dd}）已结束。请扫描授权二维码或输入密钥以继续使用。", st.TrialEndsDate),
                             string.Format("Your 14-day trial ended on {0:yyyy/MM/dd}. Scan a license QR or enter a key to continue.", st.TrialEndsDate));
                case LicenseStatusKind.Expired:
                    return L(string.Format("ライセンスの有効期限（{0:yyyy/MM/dd}）および猶予期間が終了しました。更新QRをスキャンしてください。", st.Payload?.ExpiresDate),
                             string.Format("授權到期日（{0:yyyy/MM/dd}）與寬限期皆已結束，請掃描續約QR碼。", st.Payload?.ExpiresDate),
                             string.Format("授权到期日（{0:yyyy/MM/dd}）与宽限期均已结束，请扫描续费二维码。", st.Payload?.ExpiresDate),
                             string.Format("License ({0:yyyy/MM/dd}) and grace period have ended. Scan a renewal QR to continue.", st.Payload?.ExpiresDate));
                case LicenseStatusKind.InvalidDevice:
                    // Both the device the licence is bound to and this device's ID are shown, so
                    // the two can be compared side by side.
                    return L("このライセンスキーは別端末（" + st.Payload?.DeviceId + "）専用のため、本端末（" + st.DeviceId + "）では使用できません。",
                             "此授權碼僅限其他裝置（" + st.Payload?.DeviceId + "），無法在本機（" + st.DeviceId + "）使用。",
                             "此授权码仅限其他设备（" + st.Payload?.DeviceId + "），无法在本机（" + st.DeviceId + "）使用。",
                             "This license is bound to " + st.Payload?.DeviceId + " and cannot be used on " + st.DeviceId + ".");
                case LicenseStatusKind.ClockTampered:
                    return L("PCの日時が過去に戻されています。Windowsの時刻を正しく合わせてから再起動してください。",
                             "偵測到Windows系統時間被調回過去，請校正時間後重新啟動。",
                             "检测到Windows系统时间被调回过去，请校正时间后重新启动。",
                             "Windows system clock appears rolled back. Please correct the date/time and restart.");
                default:
                    return st.Message;
            }
        }

        // 2Dバーコードリーダーが末尾に自動でリターンキーを押してきた瞬間に呼ばれるイベントハンドラ
        private void TxtLicenseKey_KeyDown(object sender, KeyEventArgs e)
        {
            // Every other key passes through untouched.
            if (e.KeyCode != Keys.Return) return;

            // 現在入力ボックスに有効なトークンが入力されているか判定
            string input = LicenseManager.ExtractLicenseToken(_txtLicenseKey.Text);
            // Text holding no token leaves the Enter alone, so it simply inserts a new line in the
            // multiline box.
            if (string.IsNullOrEmpty(input)) return;

            // ライセンスキー形式（MPN1. または MPN2）である場合は「認証ボタン」が押されたものとしてスキャンを完全に完結させる
            if (input.StartsWith("MPN2", StringComparison.OrdinalIgnoreCase) || input.StartsWith("MPN1.", StringComparison.Ordinal))
            {
                // Suppressing the key stops a line break from being added to the key text. The
                // full raw box text, not the extracted token, is passed on, just as the activate
                // button does. The two prefix tests differ: "MPN2" matches in any letter case with
                // no dot after it, while "MPN1." must match exactly.
                e.SuppressKeyPress = true;
                ProcessScannedOrEnteredToken(_txtLicenseKey.Text);
            }
        }

        /// <summary>
        /// The button path skips the prefix check and sends whatever is in the box, so malformed
        /// input is reported through LicenseManager's message.
        /// </summary>
        private void BtnActivate_Click(object sender, EventArgs e)
        {
            ProcessScannedOrEnteredToken(_txtLicenseKey.Text);
        }

        /// <summary>
        /// Handles text that was scanned, typed, pasted or loaded. A token that verifies and
        /// carries type "RST" is treated as a demo reset and never reaches activation. Every other
        /// input, including text that fails verification here, is passed to ActivateLicense, whose
        /// own message reports failures.
        /// </summary>
        private void ProcessScannedOrEnteredToken(string rawText)
        {
            LicensePayload payload;
            string tType;
            if (LicenseManager.TryParseAndVerifyToken(rawText, out payload, out tType))
            {
                // 完全初期化トークン（MPN2 RST / Admin Demo Reset Code）
                if (payload.TokenType == "RST")
                {
                    // A reset discards the licence and restarts the trial, so it needs an explicit
                    // Yes before anything changes.
                    DialogResult confirm = MessageBox.Show(
                        L("管理者用の「デモ機完全初期化QR」を読み取りました。\nこの端末を認証前の初期状態（試用14日間リセット）に戻しますか？",
                          "已讀取管理員專用「展示機完整重置QR碼」。\n確定要將本機恢復為未認證初始狀態（重置14天試用）嗎？",
                          "已读取管理员专用「演示机完整重置二维码」。\n确定要将本机恢复为未认证初始状态（重置14天试用）吗？",
                          "Admin Demo Reset QR detected.\nReset this unit back to unactivated initial state (fresh 14-day trial)?"),
                        L("デモ機初期化の確認", "確認重置展示機", "确认重置演示机", "Confirm Demo Reset"),
                        MessageBoxButtons.YesNo, MessageBoxIcon.Question);
                    if (confirm == DialogResult.Yes)
                    {
                        LicenseStatus resetSt;
                        string resetMsg;
                        // The reset call gets the raw text again rather than the parsed payload,
                        // so it does its own verification.
                        if (LicenseManager.ResetToPreActivationWithAdminCode(rawText, out resetSt, out resetMsg))
                        {
                            _txtLicenseKey.Clear();
                            // The status is refreshed before the message box, so the card behind
                            // the dialog already shows the reset state.
                            RefreshStatusView();
                            MessageBox.Show(
                                L("デモ機を認証前の初期状態へリセットしました。\n状態：" + resetSt.GetShortSummary(),
                                  "已將展示機重置為未認證初始狀態。\n狀態：" + resetSt.GetShortSummary(),
                                  "已将演示机重置为未认证初始状态。\n状态：" + resetSt.GetShortSummary(),
                                  "Demo unit reset complete.\nStatus: " + resetSt.GetShortSummary()),
                                L("デモ機初期化完了", "重置完成", "重置完成", "Demo Reset Complete"),
                                MessageBoxButtons.OK, MessageBoxIcon.Information);
                        }
                        else
                        {
                            MessageBox.Show(resetMsg, L("デモ機初期化エラー", "重置錯誤", "重置错误", "Demo Reset Error"),
                                            MessageBoxButtons.OK, MessageBoxIcon.Warning);
                        }
                    }
                    // This is reached whether the reset was confirmed, declined or failed.
                    // Returning here keeps a reset token from ever being passed to
                    // ActivateLicense.
                    _txtLicenseKey.Focus();
                    return;
                }
            }

            // 通常の有効期限延長・新規認証キー処理
            LicenseStatus st;
            string msg;
            if (LicenseManager.ActivateLicense(rawText, out st, out msg))
            {
                // On success, the key box is cleared so the next scan starts empty, and the status
                // view is redrawn before the confirmation appears.
                _txtLicenseKey.Clear();
                RefreshStatusView();
                MessageBox.Show(
                    L("ライセンス認証が完了しました。\n\n店舗名：" + st.Payload?.ShopName + "\nプラン：" + st.Payload?.GetPlanDisplayName() + "\n状態：" + st.GetShortSummary(),
                      "授權認證完成！\n\n店舖：" + st.Payload?.ShopName + "\n方案：" + st.Payload?.GetPlanDisplayName() + "\n狀態：" + st.GetShortSummary(),
                      "授权认证完成！\n\n店铺：" + st.Payload?.ShopName + "\n方案：" + st.Payload?.GetPlanDisplayName() + "\n状态：" + st.GetShortSummary(),
                      "License activated!\n\nShop: " + st.Payload?.ShopName + "\nPlan: " + st.Payload?.GetPlanDisplayName() + "\nStatus: " + st.GetShortSummary()),
                    L("認証完了", "認證完成", "认证完成", "Activation Complete"),
                    MessageBoxButtons.OK, MessageBoxIcon.Information);
            }
            else
            {
                MessageBox.Show(msg, L("ライセンス認証エラー", "授權認證錯誤", "授权认证错误", "Activation Error"),
                                MessageBoxButtons.OK, MessageBoxIcon.Warning);
                // On failure, the text is selected so the next scan or paste replaces it rather
                // than being appended to it.
                _txtLicenseKey.SelectAll();
                _txtLicenseKey.Focus();
            }
        }

        /// <summary>
        /// Removes the stored licence after a Yes while keeping the trial state. After the refresh,
        /// the close button changes to Exit if the new status no longer allows the POS to run.
        /// </summary>
        private void BtnDeactivate_Click(object sender, EventArgs e)
        {
            DialogResult confirm = MessageBox.Show(
                L("この端末に登録されているライセンスキーを解除し、未認証状態へ戻します。\nよろしいですか？\n（※試用期間はリセットされません）",
                  "將解除本機已登錄的授權金鑰並恢復為未認證狀態。\n確定要執行嗎？（※不會重置試用天數）",
                  "将解除本机已注册的授权密钥并恢复为未认证状态。\n确定要执行吗？（※不会重置试用天数）",
                  "Remove the active license key from this device?\n(* Trial days will NOT be reset.)"),
                L("認証解除の確認", "確認解除授權", "确认解除授权", "Confirm Deactivation"),
                MessageBoxButtons.YesNo, MessageBoxIcon.Question);
            if (confirm != DialogResult.Yes) return;

            // The view is refreshed right after removal, so the badge, shop line and deactivate
            // button all reflect the missing licence.
            LicenseManager.DeactivateLicenseKeepTrial();
            RefreshStatusView();
            MessageBox.Show(
                L("ライセンス認証を解除しました。", "已解除授權認證。", "已解除授权认证。", "License deactivated."),
                L("解除完了", "解除完成", "解除完成", "Deactivated"),
                MessageBoxButtons.OK, MessageBoxIcon.Information);
        }

        /// <summary>
        /// Resets the unit using a typed or pasted admin code. With a blank box, it first tries the
        /// clipboard. The reset call then runs even if the box is still blank, and LicenseManager
        /// rejects that case with its own message.
        /// </summary>
        private void BtnResetDemo_Click(object sender, EventArgs e)
        {
            if (string.IsNullOrWhiteSpace(_txtResetCode.Text))
            {
                try
                {
                    if (Clipboard.ContainsText())
                    {
                        // Clipboard text is taken only when it contains one of the two key
                        // markers, so unrelated clipboard text never ends up in the reset box.
                        if (Clipboard.GetText().Contains("MPN1.") || Clipboard.GetText().Contains("MPN2"))
                            _txtResetCode.Text = Clipboard.GetText();
                    }
                }
                catch { }
            }

            LicenseStatus resetSt;
            string resetMsg;
            // Only a successful reset clears the code box; on failure the code stays in place so
            // it can be corrected.
            if (LicenseManager.ResetToPreActivationWithAdminCode(_txtResetCode.Text, out resetSt, out resetMsg))
            {
                _txtResetCode.Clear();
                RefreshStatusView();
                MessageBox.Show(
                    L("デモ機を認証前の初期状態へリセットしました。\n状態：" + resetSt.GetShortSummary(),
                      "已將展示機重置為未認證初始狀態。\n狀態：" + resetSt.GetShortSummary(),
                      "已将演示机重置为未认证初始状态。\n状态：" + resetSt.GetShortSummary(),
                      "Demo unit reset complete.\nStatus: " + resetSt.GetShortSummary()),
                    L("デモ機初期化完了", "重置完成", "重置完成", "Demo Reset Complete"),
                    MessageBoxButtons.OK, MessageBoxIcon.Information);
            }
            else
            {
                MessageBox.Show(resetMsg, L("デモ機初期化エラー", "重置錯誤", "重置错误", "Demo Reset Error"),
                                MessageBoxButtons.OK, MessageBoxIcon.Warning);
            }
        }
    }
}
