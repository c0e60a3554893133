/*
 * Runs a borderless dialog that gathers one document image or text, sends it through
 * SmartOcrManager, and fills an editable set of customer or expense fields chosen by _mode. On
 * Load the dialog checks the network and starts a LocalPhoneCaptureServer when a local IP exists.
 * The server's URL is shown as a QR code, and a starting tab is picked. Phone uploads, Slack
 * downloads and picked files all go through ProcessImageBytesAsync, while pasted or scanned text
 * goes through ParseRawTextIntoFields. Both end in PopulateCustomerFields or
 * PopulateExpenseFields. Apply copies the edited controls into CustomerResult or ExpenseResult,
 * marks any Slack message the image came from, and closes. Closing always disposes the capture
 * server.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Threading.Tasks;
using System.Windows.Forms;
using ObtaFen.Net.Classes;
using ObtaFen.Net.Controls;

namespace ObtaFen.Net.Forms
{
    /// <summary>
    /// 名刺・免許証/領収書 スマート取込フォーム（Wi-Fi QR受信・画像OCR・Slack・手動テキスト対応の自己完結型UI）
    /// </summary>
    public class FormSmartOcrImport : Form
    {
        // メインレイアウト部品
        private readonly SmartOcrMode _mode;
        /// <summary>
        /// Result of the latest DetectNetworkEnvironment call, replaced on every refresh; its Mode,
        /// LocalIpAddress and CanUseGeminiAi drive the badges, whether the capture server starts,
        /// and which tab opens first.
        /// </summary>
        private NetworkCaptureStatus _netStatus;
        /// <summary>
        /// Null until a refresh finds a local IP; each refresh disposes the previous instance
        /// through StopWifiServer before creating a new one, so only one listener exists at a time.
        /// </summary>
        private LocalPhoneCaptureServer? _captureServer;

        private Label _lblTitle = null!;
        private Label _lblNetBadge = null!;
        private Label _lblOcrBadge = null!;
        private ButtonEx _btnConfig = null!;

        // 取込方法タブUI
        private ButtonEx _btnTabWifi = null!, _btnTabSlack = null!, _btnTabFile = null!, _btnTabQr = null!;
        private Panel _pnlTabWifi = null!, _pnlTabSlack = null!, _pnlTabFile = null!, _pnlTabQr = null!;
        /// <summary>
        /// Index of the visible tab as set by SwitchTab: 0 Wi-Fi, 1 Slack, 2 file, 3 QR/text.
        /// </summary>
        private int _activeTab = 0;

        // Wi-Fiタブ
        private PictureBox _picQr = null!;
        private Label _lblWifiStatus = null!;
        private TextBox _txtWifiUrl = null!;

        // Slackタブ
        private ListView _lvSlack = null!;
        private ButtonEx _btnSlackRefresh = null!, _btnSlackImportSelected = null!;
        private Label _lblSlackStatus = null!;
        /// <summary>
        /// The Slack message behind the image now in the fields; BtnApply_Click marks it as
        /// imported. The phone and file paths set it back to null so Apply does not mark an
        /// unrelated message.
        /// </summary>
        private SlackPhotoEntry? _importedSlackEntry;

        // ファイル・QRタブ
        private ButtonEx _btnPickFile = null!;
        private Label _lblFileHint = null!;
        private TextBox _txtQrInput = null!;
        private ButtonEx _btnParseQr = null!;

        // プレビュー・結果表示
        private PictureBox _picPreview = null!;
        private Label _lblEngineUsed = null!;
        private CheckBox _chkSaveImage = null!;

        // 編集対象フィールド類（顧客登録）
        private ComboBox _cmbDocType = null!;
        /// <summary>
        /// Customer controls exist only in CustomerRegistration mode and expense controls only in
        /// the other mode; the unbuilt group stays null, so every method that touches them branches
        /// on _mode first.
        /// </summary>
        private TextBox _txtCustName = null!, _txtCustKana = null!, _txtCustCompany = null!, _txtCustBirthday = null!;
        private TextBox _txtCustTel = null!, _txtCustAddress = null!, _txtCustMail = null!, _txtCustRemarks = null!;

        // 編集対象フィールド類（経費）
        private TextBox _txtExpDate = null!, _txtExpVendor = null!;
        private NumericUpDown _numExpAmount = null!;
        private ComboBox _cmbExpTaxRate = null!, _cmbExpCategory = null!, _cmbExpPayMethod = null!;
        private TextBox _txtExpInvoiceNo = null!, _txtExpMemo = null!;

        // 結果
        public CustomerCardOcrResult? CustomerResult { get; private set; }
        public ReceiptExpenseOcrResult? ExpenseResult { get; private set; }
        /// <summary>
        /// Holds the last image handed to ProcessImageBytesAsync; it is stored before OCR runs, so
        /// it survives an OCR failure, and a later text parse does not clear it.
        /// </summary>
        public byte[]? CapturedImageBytes { get; private set; }
        /// <summary>
        /// Read at the moment the caller asks, so it reflects any automatic unchecking done when a
        /// driver licence was detected or selected.
        /// </summary>
        public bool SaveImageRequested => _chkSaveImage?.Checked == true;

        private ButtonEx _btnApply = null!;
        private ButtonEx _btnCancel = null!;

        /// <summary>
        /// All controls are built here, so every field is non-null before Load; network detection
        /// and the capture server wait for the Load event.
        /// </summary>
        public FormSmartOcrImport(SmartOcrMode mode)
        {
            _mode = mode;
            BuildUi();
            Functions.RoundedCornersForm(this);
            Load += FormSmartOcrImport_Load;
            // Apply and Cancel both end in Close, so this handler disposes the phone listener
            // however the dialog ends.
            FormClosing += (s, e) =>
            {
                StopWifiServer();
            };
        }

        /// <summary>
        /// Picks one of four literal strings by AppLocalizer.CurrentLanguage; any language other
        /// than ZhTw, ZhCn or En falls back to the Japanese text, e.g. a default value returns ja.
        /// </summary>
        private static string L(string ja, string zhTw, string zhCn, string en)
        {
            return AppLocalizer.CurrentLanguage switch
            {
                AppLanguage.ZhTw => zhTw,
                AppLanguage.ZhCn => zhCn,
                AppLanguage.En => en,
                _ => ja
            };
        }

        /// <summary>
        /// Lays out every control with fixed pixel positions on a 1160×760 client area: a header, a
        /// badge strip, four tab buttons over four overlapping panels on the left, a preview and
        /// field panel on the right, and the action buttons at the bottom.
        /// </summary>
        private void BuildUi()
        {
            string fam = AppLocalizer.GetFontFamilyName(AppLocalizer.CurrentLanguage);

            // ウィンドウ枠（最小化・最大化・閉じる列）を出さないためBorderStyleをNoneに設定
            this.FormBorderStyle = FormBorderStyle.None;
            this.StartPosition = FormStartPosition.CenterParent;
            this.ShowInTaskbar = false;
            this.ClientSize = new Size(1160, 760);
            this.BackColor = Color.FromArgb(245, 247, 250);
            this.Font = new Font(fam, 10F, FontStyle.Regular);

            // ヘッダー
            Panel hdr = new Panel { Dock = DockStyle.Top, Height = 58, BackColor = Color.FromArgb(15, 23, 42) };
            _lblTitle = new Label
            {
                Location = new Point(20, 10),
                Size = new Size(880, 38),
                ForeColor = Color.White,
                Font = new Font(fam, 14F, FontStyle.Bold),
                TextAlign = ContentAlignment.MiddleLeft,
                Text = _mode == SmartOcrMode.CustomerRegistration
                    ? L("名刺・運転免許証 スマート取込（顧客登録 入力補助）", "名片・駕照 智慧匯入（顧客登錄輔助）", "名片・驾照 智能导入（顾客注册辅助）", "Smart Import: Business Card / Driver License")
                    : L("領収書・レシート スマート取込（経費入力補助）", "收據・發票 智慧匯入（費用登錄輔助）", "收据・发票 智能导入（费用录入辅助）", "Smart Import: Receipt / Invoice Expense")
            };

            // Opens the OCR/Slack settings dialog; BtnConfig_Click reruns network detection only
            // when that dialog returns OK.
            _btnConfig = MakeBtn(L("OCR・Slack設定", "OCR・Slack設定", "OCR・Slack设置", "OCR / Slack Setup"), new Point(944, 11), new Size(196, 36), Color.FromArgb(51, 65, 85), Color.White);
            _btnConfig.Click += BtnConfig_Click;

            hdr.Controls.Add(_lblTitle);
            hdr.Controls.Add(_btnConfig);
            this.Controls.Add(hdr);

            // バッジ帯
            Panel pnlBadges = new Panel { Location = new Point(20, 68), Size = new Size(1120, 42), BackColor = Color.White, BorderStyle = BorderStyle.FixedSingle };
            _lblNetBadge = new Label
            {
                Location = new Point(12, 6),
                Size = new Size(580, 28),
                Font = new Font(fam, 9.8F, FontStyle.Bold),
                TextAlign = ContentAlignment.MiddleLeft
            };
            _lblOcrBadge = new Label
            {
                Location = new Point(600, 6),
                Size = new Size(506, 28),
                Font = new Font(fam, 9.5F, FontStyle.Bold),
                ForeColor = Color.FromArgb(30, 64, 175),
                TextAlign = ContentAlignment.MiddleRight
            };
            pnlBadges.Controls.Add(_lblNetBadge);
            pnlBadges.Controls.Add(_lblOcrBadge);
            this.Controls.Add(pnlBadges);

            // 取込方法タブバー
            int tabY = 120;
            _btnTabWifi = MakeBtn(L("スマホ(Wi-Fi)", "手機(Wi-Fi)", "手机(Wi-Fi)", "Phone Wi-Fi"), new Point(20, tabY), new Size(126, 40), Color.FromArgb(37, 99, 235), Color.White);
            _btnTabSlack = MakeBtn(L("Slack取込", "Slack匯入", "Slack导入", "Slack"), new Point(151, tabY), new Size(126, 40), Color.FromArgb(100, 116, 139), Color.White);
            _btnTabFile = MakeBtn(L("画像ファイル", "圖片檔案", "图片文件", "Image File"), new Point(282, tabY), new Size(126, 40), Color.FromArgb(100, 116, 139), Color.White);
            _btnTabQr = MakeBtn(L("QR / テキスト", "QR / 文字", "QR / 文本", "QR / Text"), new Point(413, tabY), new Size(127, 40), Color.FromArgb(100, 116, 139), Color.White);

            // These indexes must match the ones SwitchTab uses for panel visibility and button
            // colouring, and the ones RefreshNetworkAndAutoSelectTab passes when it picks a
            // starting tab.
            _btnTabWifi.Click += (s, e) => SwitchTab(0);
            _btnTabSlack.Click += (s, e) => SwitchTab(1);
            _btnTabFile.Click += (s, e) => SwitchTab(2);
            _btnTabQr.Click += (s, e) => SwitchTab(3);

            this.Controls.AddRange(new Control[] { _btnTabWifi, _btnTabSlack, _btnTabFile, _btnTabQr });

            // 各タブパネル
            Rectangle tabRect = new Rectangle(20, 168, 520, 512);
            _pnlTabWifi = BuildWifiTab(tabRect, fam);
            _pnlTabSlack = BuildSlackTab(tabRect, fam);
            _pnlTabFile = BuildFileTab(tabRect, fam);
            _pnlTabQr = BuildQrTab(tabRect, fam);

            this.Controls.AddRange(new Control[] { _pnlTabWifi, _pnlTabSlack, _pnlTabFile, _pnlTabQr });

            // プレビュー＆入力フィールド編集領域
            Panel pnlRight = new Panel
            {
                Location = new Point(556, 120),
                Size = new Size(584, 560),
                BackColor = Color.White,
                BorderStyle = BorderStyle.FixedSingle
            };

            _picPreview = new PictureBox
            {
                Location = new Point(16, 14),
                Size = new Size(216, 136),
                SizeMode = PictureBoxSizeMode.Zoom,
                BackColor = Color.FromArgb(241, 245, 249),
                BorderStyle = BorderStyle.FixedSingle
            };
            pnlRight.Controls.Add(_picPreview);

            _lblEngineUsed = new Label
            {
                Location = new Point(244, 16),
                Size = new Size(324, 52),
                Font = new Font(fam, 9.5F, FontStyle.Bold),
                ForeColor = Color.FromArgb(21, 128, 61),
                Text = L("左側のいずれかの方法で名刺・免許証・領収書を読み込んでください。", "請從左側任一方式讀取圖片或條碼。", "请从左侧任一方式读取图片或条码。", "Capture or load an image / QR on the left.")
            };
            pnlRight.Controls.Add(_lblEngineUsed);

            // Starts checked; in customer mode it can be turned off by the doc-type combo or by
            // PopulateCustomerFields, and the caller reads it through SaveImageRequested.
            _chkSaveImage = new CheckBox
            {
                Location = new Point(244, 82),
                Size = new Size(324, 54),
                Font = new Font(fam, 9.2F, FontStyle.Bold),
                ForeColor = Color.FromArgb(51, 65, 85),
                Checked = true,
                Text = _mode == SmartOcrMode.CustomerRegistration
                    ? L("画像をPOS内へ保存する（運転免許証検出時は個人情報保護のため自動OFF）", "將圖片儲存於POS（偵測到駕照時自動關閉保護隱私）", "将图片保存于POS（检测到驾照时自动关闭保护隐私）", "Save image locally (auto-OFF for Driver License)")
                    : L("領収書画像をPOS内へ証憑保存する（DB\\Receipts）", "將收據圖片存檔於POS（DB\\Receipts）", "将收据图片存档于POS（DB\\Receipts）", "Archive receipt image locally (DB\\Receipts)")
            };
            pnlRight.Controls.Add(_chkSaveImage);

            // Only one field group is created, which is why the other group's fields stay null for
            // the dialog's lifetime.
            if (_mode == SmartOcrMode.CustomerRegistration)
            {
                BuildCustomerFields(pnlRight, fam);
            }
            else
            {
                BuildExpenseFields(pnlRight, fam);
            }

            this.Controls.Add(pnlRight);

            // アクションボタン
            _btnApply = MakeBtn(L("この内容を入力欄へ反映", "套用至輸入欄位", "应用至输入栏位", "Apply to Form"), new Point(670, 694), new Size(276, 50), Color.FromArgb(22, 128, 72), Color.White);
            // Apply builds the result from whatever the user has edited in the controls, not from
            // the raw OCR result.
            _btnApply.Click += BtnApply_Click;

            _btnCancel = MakeBtn(L("キャンセル", "取消", "取消", "Cancel"), new Point(960, 694), new Size(180, 50), Color.FromArgb(100, 116, 139), Color.White);
            // Cancel closes without touching CustomerResult or ExpenseResult, so both stay null.
            _btnCancel.Click += (s, e) => { this.DialogResult = DialogResult.Cancel; this.Close(); };

            this.Controls.Add(_btnApply);
            this.Controls.Add(_btnCancel);
        }

        // ----------------------------------------------------
        // タブパネル ビルダー
        // ----------------------------------------------------
        private Panel BuildWifiTab(Rectangle rect, string fam)
        {
            // Builds the phone-capture panel: instructions, a QR image, the read-only URL box and
            // a status label, all filled later by RefreshNetworkAndAutoSelectTab and
            // OnPhoneImageReceived.
            Panel p = new Panel { Bounds = rect, BackColor = Color.White, BorderStyle = BorderStyle.FixedSingle };

            Label lblDesc = new Label
            {
                Location = new Point(18, 14),
                Size = new Size(484, 56),
                Font = new Font(fam, 9.8F, FontStyle.Bold),
                ForeColor = Color.FromArgb(30, 41, 59),
                Text = L("① 同じ店内Wi-Fiに接続したスマホのカメラで下のQRコードを読み取る\n② 撮影して「POSへ送信」を押すと自動で右側に文字入力されます",
                         "① 用同一店內Wi-Fi的手機相機掃描下方QR碼\n② 拍照後按「傳送至POS」即自動辨識填入右側",
                         "① 用同一店内Wi-Fi的手机相机扫描下方二维码\n② 拍照后按「发送至POS」即自动识别填入右侧",
                         "1. Scan QR with phone on same shop Wi-Fi.\n2. Take photo and tap Send to POS for instant OCR.")
            };

            // Receives the bitmap from GenerateQrBitmap through SetQrBitmap, which disposes any
            // earlier image first.
            _picQr = new PictureBox
            {
                Location = new Point(120, 78),
                Size = new Size(280, 280),
                SizeMode = PictureBoxSizeMode.Zoom,
                BackColor = Color.White,
                BorderStyle = BorderStyle.FixedSingle
            };

            // Read-only so the capture URL can be selected and copied but not edited; it holds
            // CaptureUrl, or is empty when no local IP was found.
            _txtWifiUrl = new TextBox
            {
                Location = new Point(24, 370),
                Size = new Size(472, 30),
                ReadOnly = true,
                BackColor = Color.FromArgb(241, 245, 249),
                Font = new Font("Consolas", 10.5F, FontStyle.Bold),
                TextAlign = HorizontalAlignment.Center
            };

            _lblWifiStatus = new Label
            {
                Location = new Point(18, 410),
                Size = new Size(484, 86),
                Font = new Font(fam, 9.5F, FontStyle.Regular),
                ForeColor = Color.FromArgb(71, 85, 105),
                TextAlign = ContentAlignment.TopCenter
            };

            p.Controls.AddRange(new Control[] { lblDesc, _picQr, _txtWifiUrl, _lblWifiStatus });
            return p;
        }

        private Panel BuildSlackTab(Rectangle rect, string fam)
        {
            // Builds the Slack panel: a refresh button, an import button, a single-select list of
            // photo entries and a status label used by both Slack methods.
            Panel p = new Panel { Bounds = rect, BackColor = Color.White, BorderStyle = BorderStyle.FixedSingle };

            Label lblDesc = new Label
            {
                Location = new Point(16, 12),
                Size = new Size(488, 44),
                Font = new Font(fam, 9.4F, FontStyle.Bold),
                ForeColor = Color.FromArgb(30, 41, 59),
                Text = L("スマホ版Slackへ投稿された写真を直接取得（iPhoneテザリング・外出先からもOK）\n取込完了すると自動で ✅ スタンプを付けて二重登録を防止します。",
                         "直接取得手機Slack上傳的照片（支援iPhone熱點與外出拍攝）\n匯入完成後自動加上 ✅ 避免重複登錄。",
                         "直接获取手机Slack上传的照片（支持iPhone热点和外出拍摄）\n导入完成后自动加上 ✅ 防止重复录入。",
                         "Pull photos directly from Slack channel (works over iPhone hotspot / anywhere).\nAuto-adds check reaction after import.")
            };

            _btnSlackRefresh = MakeBtn(L("最新一覧を取得", "重新取得清單", "刷新列表", "Refresh Slack"), new Point(16, 62), new Size(200, 38), Color.FromArgb(37, 99, 235), Color.White);
            // LoadSlackPhotosAsync disables this button while the fetch runs and re-enables it in
            // its finally block, which prevents overlapping fetches from this button.
            _btnSlackRefresh.Click += async (s, e) => await LoadSlackPhotosAsync();

            _btnSlackImportSelected = MakeBtn(L("選択写真をOCR読込", "OCR讀取選取照片", "OCR读取所选照片", "OCR Selected"), new Point(228, 62), new Size(276, 38), Color.FromArgb(22, 128, 72), Color.White);
            _btnSlackImportSelected.Click += async (s, e) => await ImportSelectedSlackPhotoAsync();

            // MultiSelect is off, so ImportSelectedSlackPhotoAsync can always use SelectedItems[0]
            // as the single choice.
            _lvSlack = new ListView
            {
                Location = new Point(16, 110),
                Size = new Size(488, 344),
                View = View.Details,
                FullRowSelect = true,
                GridLines = true,
                MultiSelect = false,
                Font = new Font(fam, 9.5F, FontStyle.Regular)
            };
            _lvSlack.Columns.Add(L("状態", "狀態", "状态", "State"), 72);
            _lvSlack.Columns.Add(L("投稿日時", "時間", "时间", "Posted"), 96);
            _lvSlack.Columns.Add(L("ファイル名 / メモ", "檔名 / 備註", "文件名 / 备注", "File / Note"), 300);
            // Double-clicking a row takes the same path as the import button; a double-click on
            // empty space returns early because nothing is selected.
            _lvSlack.DoubleClick += async (s, e) => await ImportSelectedSlackPhotoAsync();

            _lblSlackStatus = new Label
            {
                Location = new Point(16, 462),
                Size = new Size(488, 38),
                Font = new Font(fam, 9.0F, FontStyle.Bold),
                ForeColor = Color.FromArgb(71, 85, 105)
            };

            p.Controls.AddRange(new Control[] { lblDesc, _btnSlackRefresh, _btnSlackImportSelected, _lvSlack, _lblSlackStatus });
            return p;
        }

        private Panel BuildFileTab(Rectangle rect, string fam)
        {
            // Builds the file panel, with only a hint label and the button that opens the file
            // picker.
            Panel p = new Panel { Bounds = rect, BackColor = Color.White, BorderStyle = BorderStyle.FixedSingle };

            _lblFileHint = new Label
            {
                Location = new Point(24, 36),
                Size = new Size(472, 120),
                Font = new Font(fam, 10.5F, FontStyle.Bold),
                ForeColor = Color.FromArgb(30, 41, 59),
                TextAlign = ContentAlignment.MiddleCenter,
                Text = L("Surface本体カメラで撮った写真（ピクチャフォルダ）や\nUSB・OneDriveから取り込んだ画像ファイルを選択してOCR解析します。\n（Wi-Fiなし・完全オフラインで動作します）",
                         "選取Surface相機拍攝的照片或本機圖片進行OCR辨識。\n（無需Wi-Fi，完全離線運作）",
                         "选择Surface相机拍摄的照片或本机图片进行OCR识别。\n（无需Wi-Fi，完全离线运行）",
                         "Select a photo taken with Surface camera or saved on PC.\n(Works 100% offline without Wi-Fi)")
            };

            _btnPickFile = MakeBtn(L("画像ファイルを選択してOCR開始", "選取圖片檔案並開始OCR", "选择图片文件并开始OCR", "Choose Image File / Run OCR"), new Point(76, 188), new Size(368, 66), Color.FromArgb(37, 99, 235), Color.White);
            _btnPickFile.Font = new Font(fam, 11.5F, FontStyle.Bold);
            _btnPickFile.Click += BtnPickFile_Click;

            p.Controls.Add(_lblFileHint);
            p.Controls.Add(_btnPickFile);
            return p;
        }

        private Panel BuildQrTab(Rectangle rect, string fam)
        {
            // Builds the text panel, whose hint text depends on mode and whose multiline box feeds
            // ParseRawTextIntoFields.
            Panel p = new Panel { Bounds = rect, BackColor = Color.White, BorderStyle = BorderStyle.FixedSingle };

            Label lblDesc = new Label
            {
                Location = new Point(16, 14),
                Size = new Size(488, 66),
                Font = new Font(fam, 9.5F, FontStyle.Bold),
                ForeColor = Color.FromArgb(30, 41, 59),
                Text = _mode == SmartOcrMode.CustomerRegistration
                    ? L("2Dリーダーで名刺QR（vCard / MECARD / MPNCARD）を読むか、\nスマホでコピーした名刺・免許証テキストを貼り付けて「解析」を押してください。",
                        "使用2D掃描器讀取名片QR碼，或貼上文字後按「解析」。",
                        "使用2D扫描器读取名片二维码，或粘贴文本后按「解析」。",
                        "Scan a vCard / MECARD / MPNCARD QR with 2D scanner, or paste text and click Parse.")
                    : L("2Dリーダーで経費QR（MPNEXP）を読むか、\nスマホでコピーした領収書テキストを貼り付けて「解析」を押してください。",
                        "使用2D掃描器讀取費用QR碼，或貼上收據文字後按「解析」。",
                        "使用2D扫描器读取费用二维码，或粘贴收据文本后按「解析」。",
                        "Scan an MPNEXP QR with 2D scanner, or paste receipt text and click Parse.")
            };

            _txtQrInput = new TextBox
            {
                Location = new Point(16, 86),
                Size = new Size(488, 344),
                Multiline = true,
                ScrollBars = ScrollBars.Vertical,
                Font = new Font(fam, 10F, FontStyle.Regular)
            };

            _btnParseQr = MakeBtn(L("テキスト / QR内容を解析", "解析文字 / QR內容", "解析文本 / 二维码内容", "Parse Text / QR"), new Point(116, 444), new Size(288, 48), Color.FromArgb(37, 99, 235), Color.White);
            // Reads the whole box when clicked; blank or whitespace-only text does nothing, so the
            // fields keep their current values.
            _btnParseQr.Click += (s, e) => ParseRawTextIntoFields(_txtQrInput.Text);

            p.Controls.AddRange(new Control[] { lblDesc, _txtQrInput, _btnParseQr });
            return p;
        }

        private void BuildCustomerFields(Panel card, string fam)
        {
            // Each row moves curY down by 40–42 pixels; labels sit at lblX and inputs at txtX,
            // except for paired rows that place a second label and input further right.
            int curY = 164;
            int lblX = 14;
            int lblW = 114;
            int txtX = 136;
            int txtW = 430;

            AddRowLabel(card, L("書類種別：", "證件類型：", "证件类型：", "Doc Type:"), lblX, curY, lblW, fam);
            _cmbDocType = new ComboBox
            {
                Location = new Point(txtX, curY),
                Size = new Size(180, 30),
                DropDownStyle = ComboBoxStyle.DropDownList,
                Font = new Font(fam, 10F, FontStyle.Bold)
            };
            // Index 0 must be the business card and index 1 the licence; PopulateCustomerFields
            // selects by index, and the handler below compares the item text exactly.
            _cmbDocType.Items.AddRange(new object[] { "名刺", "運転免許証" });
            _cmbDocType.SelectedIndex = 0;
            // This handler only ever unchecks the save box; switching back to the business card
            // leaves it off until the user or PopulateCustomerFields checks it again.
            _cmbDocType.SelectedIndexChanged += (s, e) =>
            {
                if (_cmbDocType.SelectedItem?.ToString() == "運転免許証")
                {
                    _chkSaveImage.Checked = false;
                }
            };
            card.Controls.Add(_cmbDocType);
            curY += 40;

            AddRowLabel(card, L("氏名 *：", "姓名 *：", "姓名 *：", "Name *:"), lblX, curY, lblW, fam);
            // The last argument makes the text bold; name and phone are built bold.
            _txtCustName = AddRowText(card, txtX, curY, 210, fam, true);
            AddRowLabel(card, L("カナ：", "片假名：", "片假名：", "Kana:"), 350, curY, 56, fam);
            _txtCustKana = AddRowText(card, 408, curY, 158, fam, false);
            curY += 42;

            AddRowLabel(card, L("会社名：", "公司名稱：", "公司名称：", "Company:"), lblX, curY, lblW, fam);
            _txtCustCompany = AddRowText(card, txtX, curY, txtW, fam, false);
            curY += 42;

            AddRowLabel(card, L("生年月日：", "生日：", "生日：", "Birthday:"), lblX, curY, lblW, fam);
            _txtCustBirthday = AddRowText(card, txtX, curY, 170, fam, false);
            AddRowLabel(card, L("電話番号：", "電話：", "电话：", "Phone:"), 312, curY, 86, fam);
            _txtCustTel = AddRowText(card, 400, curY, 166, fam, true);
            curY += 42;

            AddRowLabel(card, L("住所：", "地址：", "地址：", "Address:"), lblX, curY, lblW, fam);
            _txtCustAddress = AddRowText(card, txtX, curY, txtW, fam, false);
            curY += 42;

            AddRowLabel(card, L("メール：", "電子郵件：", "电子邮箱：", "Email:"), lblX, curY, lblW, fam);
            _txtCustMail = AddRowText(card, txtX, curY, txtW, fam, false);
            curY += 42;

            AddRowLabel(card, L("役職・備考：", "職稱・備註：", "职称・备注：", "Title / Note:"), lblX, curY, lblW, fam);
            _txtCustRemarks = AddRowText(card, txtX, curY, txtW, fam, false);
        }

        private void BuildExpenseFields(Panel card, string fam)
        {
            // Builds the expense rows 44 pixels apart; the combo item orders here are what
            // PopulateExpenseFields and BtnApply_Click rely on when they map values to indexes.
            int curY = 166;
            int lblX = 12;
            int lblW = 122;
            int txtX = 142;
            int txtW = 424;

            AddRowLabel(card, L("利用日：", "日期：", "日期：", "Date:"), lblX, curY, lblW, fam);
            _txtExpDate = AddRowText(card, txtX, curY, 160, fam, true);
            // Starts with today's date; PopulateExpenseFields uses the same format when OCR
            // returns no date.
            _txtExpDate.Text = DateTime.Today.ToString("yyyy/MM/dd");

            AddRowLabel(card, L("支払方法：", "付款方式：", "付款方式：", "Payment:"), 312, curY, 92, fam);
            _cmbExpPayMethod = new ComboBox
            {
                Location = new Point(408, curY),
                Size = new Size(158, 30),
                DropDownStyle = ComboBoxStyle.DropDownList,
                Font = new Font(fam, 10F, FontStyle.Regular)
            };
            // A payment method from OCR is selected only if it equals one of these strings
            // exactly; anything else falls back to index 0.
            _cmbExpPayMethod.Items.AddRange(new object[] { "現金", "クレジット", "振込" });
            _cmbExpPayMethod.SelectedIndex = 0;
            card.Controls.Add(_cmbExpPayMethod);
            curY += 44;

            AddRowLabel(card, L("支払先 *：", "收款商戶 *：", "收款商户 *：", "Vendor *:"), lblX, curY, lblW, fam);
            _txtExpVendor = AddRowText(card, txtX, curY, txtW, fam, true);
            curY += 44;

            AddRowLabel(card, L("金額(税込)：", "金額(含稅)：", "金额(含税)：", "Amount (¥):"), lblX, curY, lblW, fam);
            // Range 0 to 10,000,000 in steps of 100 with no decimal places; PopulateExpenseFields
            // clamps OCR amounts into this range before assigning, because NumericUpDown.Value
            // throws outside Minimum..Maximum.
            _numExpAmount = new NumericUpDown
            {
                Location = new Point(txtX, curY),
                Size = new Size(180, 32),
                Font = new Font("Segoe UI", 12F, FontStyle.Bold),
                Minimum = 0,
                Maximum = 10000000,
                Increment = 100,
                ThousandsSeparator = true,
                TextAlign = HorizontalAlignment.Right
            };
            card.Controls.Add(_numExpAmount);

            AddRowLabel(card, L("税率区分：", "稅率：", "税率：", "Tax Rate:"), 328, curY, 86, fam);
            _cmbExpTaxRate = new ComboBox
            {
                Location = new Point(418, curY),
                Size = new Size(148, 30),
                DropDownStyle = ComboBoxStyle.DropDownList,
                Font = new Font(fam, 10F, FontStyle.Regular)
            };
            // Order is tied to the rate mapping: index 0 means 10, index 1 means 8 and index 2
            // means 0, both when filling from OCR and when building the result.
            _cmbExpTaxRate.Items.AddRange(new object[] { "10%", "8% (軽減)", "0% (非課税)" });
            _cmbExpTaxRate.SelectedIndex = 0;
            card.Controls.Add(_cmbExpTaxRate);
            curY += 44;

            AddRowLabel(card, L("勘定科目：", "會計科目：", "会计科目：", "Account:"), lblX, curY, lblW, fam);
            _cmbExpCategory = new ComboBox
            {
                Location = new Point(txtX, curY),
                Size = new Size(210, 30),
                DropDownStyle = ComboBoxStyle.DropDownList,
                Font = new Font(fam, 10F, FontStyle.Bold)
            };
            // ExpenseAccountCategories must contain at least one item, because setting
            // SelectedIndex to 0 on an empty ComboBox throws ArgumentOutOfRangeException.
            _cmbExpCategory.Items.AddRange(SmartOcrManager.ExpenseAccountCategories);
            _cmbExpCategory.SelectedIndex = 0;
            card.Controls.Add(_cmbExpCategory);
            curY += 44;

            AddRowLabel(card, L("インボイス番号：", "統一發票編號：", "发票登记号：", "Invoice No:"), lblX, curY, lblW, fam);
            _txtExpInvoiceNo = AddRowText(card, txtX, curY, 240, fam, false);
            // A fixed-pitch font keeps each character of the invoice number in its own column.
            _txtExpInvoiceNo.Font = new Font("Consolas", 11F, FontStyle.Bold);
            curY += 44;

            AddRowLabel(card, L("摘要・メモ：", "摘要・備註：", "摘要・备注：", "Memo:"), lblX, curY, lblW, fam);
            _txtExpMemo = AddRowText(card, txtX, curY, txtW, fam, false);
        }

        // ----------------------------------------------------
        // 動作制御ロジック
        // ----------------------------------------------------
        private void FormSmartOcrImport_Load(object? sender, EventArgs e)
        {
            // Detection runs on Load, not in the constructor, so badge text and tab choice are
            // applied to controls that already exist.
            RefreshNetworkAndAutoSelectTab();
        }

        private void RefreshNetworkAndAutoSelectTab()
        {
            // Detects the network, updates both badges, starts a fresh phone listener when a local
            // IP exists, and selects a starting tab; it runs on Load and again after settings are
            // saved. The old listener is disposed first so a rerun never leaves two servers bound.
            StopWifiServer();

            // ネットワーク環境の判定
            _netStatus = SmartOcrManager.DetectNetworkEnvironment(false);
            var settings = SmartOcrManager.LoadSettings();

            // バッジ表示更新
            if (_netStatus.Mode == NetworkCaptureMode.ShopWiFiLan)
            {
                _lblNetBadge.ForeColor = Color.FromArgb(21, 128, 61);
                _lblNetBadge.Text = L(
                    "● 店内Wi-Fi接続中 (" + _netStatus.LocalIpAddress + ") → スマホ撮影モードを自動選択",
                    "● 已連線店內Wi-Fi (" + _netStatus.LocalIpAddress + ") → 自動選擇手機拍攝",
                    "● 已连接店内Wi-Fi (" + _netStatus.LocalIpAddress + ") → 自动选择手机拍摄",
                    "● Shop Wi-Fi Connected (" + _netStatus.LocalIpAddress + ") -> Phone Camera Ready");
            }
            else if (_netStatus.Mode == NetworkCaptureMode.IphoneTethering)
            {
                _lblNetBadge.ForeColor = Color.FromArgb(180, 83, 9);
                _lblNetBadge.Text = L(
                    "▲ iPhoneテザリング検出 (" + _netStatus.LocalIpAddress + ") → Slack / 画像・QR取込を自動選択",
                    "▲ 偵測到iPhone熱點 (" + _netStatus.LocalIpAddress + ") → 自動選擇Slack / 檔案・QR",
                    "▲ 检测到iPhone热点 (" + _netStatus.LocalIpAddress + ") → 自动选择Slack / 文件・QR",
                    "▲ iPhone Hotspot (" + _netStatus.LocalIpAddress + ") -> Auto-switched to Slack / File / QR");
            }
            else
            {
                _lblNetBadge.ForeColor = Color.FromArgb(100, 116, 139);
                _lblNetBadge.Text = L(
                    "○ オフライン（Wi-Fiなし）→ 画像ファイル / 2DリーダーQRを自動選択",
                    "○ 離線模式（無Wi-Fi）→ 自動選擇圖片檔案 / 2D條碼讀取",
                    "○ 离线模式（无Wi-Fi）→ 自动选择图片文件 / 2D扫码",
                    "○ Offline (No Wi-Fi) -> Auto-switched to Image File / 2D QR");
            }

            // The OCR badge only reports which engine is available; the actual engine choice
            // happens inside the SmartOcrManager analysis calls.
            _lblOcrBadge.Text = _netStatus.CanUseGeminiAi
                ? L("OCR：Gemini AI OCR（超高精度）", "OCR：Gemini AI（超高精度）", "OCR：Gemini AI（超高精度）", "OCR: Gemini Vision AI")
                : L("OCR：Windows標準日本語OCR（無料・オフライン）", "OCR：Windows內建OCR（免費離線）", "OCR：Windows内置OCR（免费离线）", "OCR: Windows Built-in OCR (Free / Offline)");

            // ローカルIPが取得できた場合のみローカル受信サーバーを起動
            if (!string.IsNullOrEmpty(_netStatus.LocalIpAddress))
            {
                // The server is bound to the detected local address and told the mode, so the
                // phone page it serves matches this dialog.
                _captureServer = new LocalPhoneCaptureServer(_netStatus.LocalIpAddress, _mode);
                // ImageReceived is subscribed, and the URL and QR shown, only after Start reports
                // success; on failure no URL is published and no image can arrive from the phone.
                if (_captureServer.Start())
                {
                    _captureServer.ImageReceived += OnPhoneImageReceived;
                    _txtWifiUrl.Text = _captureServer.CaptureUrl;
                    SetQrBitmap(SmartOcrManager.GenerateQrBitmap(_captureServer.CaptureUrl, 260));
                    _lblWifiStatus.Text = _netStatus.Mode == NetworkCaptureMode.IphoneTethering
                        ? L("※ iPhoneテザリング親機からは接続が制限される場合があります。\n届かない場合は「Slack取込」または「画像ファイル / QR」タブをご利用ください。",
                            "※ iPhone熱點本機可能受限，若無法連線請改用「Slack匯入」或「圖片檔案」。",
                            "※ iPhone热点本机可能受限，若无法连接请改用「Slack导入」或「图片文件」。",
                            "* iPhone hotspot host may block local HTTP. Use Slack or Image File tab if unreachable.")
                        : L("待機中... スマホから送信されると自動でOCR解析を開始します。",
                            "等待中... 手機傳送後將自動開始OCR辨識。",
                            "等待中... 手机发送后将自动开始OCR识别。",
                            "Waiting... OCR starts automatically once sent from phone.");
                }
                else
                {
                    // The URL box and QR image are cleared and the status text explains the
                    // failure; the other tabs remain usable.
                    _txtWifiUrl.Text = string.Empty;
                    SetQrBitmap(null);
                    _lblWifiStatus.Text = L("ローカルポート待機に失敗しました。画像ファイルまたはSlack取込をご利用ください。",
                        "本機連接埠啟動失敗，請改用圖片檔案或Slack匯入。",
                        "本机端口启动失败，请改用图片文件或Slack导入。",
                        "Local port unavailable. Use Slack or Image File tab.");
                }
            }
            else
            {
                // With no local IP there is no URL, so the box and QR image are cleared, and
                // SetQrBitmap(null) disposes the previous QR bitmap.
                _txtWifiUrl.Text = string.Empty;
                SetQrBitmap(null);
                _lblWifiStatus.Text = L("Wi-Fi / LAN接続が検出されませんでした。\n「画像ファイル」または「QR / テキスト」タブをご利用ください。",
                    "未偵測到Wi-Fi，請使用「圖片檔案」或「QR / 文字」。",
                    "未检测到Wi-Fi，请使用「图片文件」或「QR / 文本」。",
                    "No Wi-Fi detected. Please use Image File or QR / Text tab.");
            }

            // 状態に基づく自動タブ選択
            if (_netStatus.Mode == NetworkCaptureMode.ShopWiFiLan)
            {
                // Shop LAN opens the Wi-Fi tab. Tethering opens the Slack tab only when Slack is
                // configured for this mode; otherwise it opens the file tab. The QR/text tab is
                // never chosen automatically.
                SwitchTab(0);
            }
            else if (_netStatus.Mode == NetworkCaptureMode.IphoneTethering && settings.HasSlackFor(_mode))
            {
                SwitchTab(1);
            }
            else
            {
                SwitchTab(2);
            }
        }

        private void SwitchTab(int idx)
        {
            // Shows exactly one panel and colours its button with the active colour, while the
            // other three buttons get the inactive colour.
            _activeTab = idx;
            _pnlTabWifi.Visible = (idx == 0);
            _pnlTabSlack.Visible = (idx == 1);
            _pnlTabFile.Visible = (idx == 2);
            _pnlTabQr.Visible = (idx == 3);

            ButtonEx[] tabs = { _btnTabWifi, _btnTabSlack, _btnTabFile, _btnTabQr };
            for (int i = 0; i < tabs.Length; i++)
            {
                // The active colour is the same one _btnTabWifi is created with, so the first
                // SwitchTab call from Load leaves the bar consistent.
                tabs[i].BackColor = (i == idx) ? Color.FromArgb(37, 99, 235) : Color.FromArgb(100, 116, 139);
            }

            // Slackタブ表示時に自動で写真一覧を取得
            if (idx == 1 && _slackPhotos.Count == 0)
            {
                var cfg = SmartOcrManager.LoadSettings();
                if (cfg.HasSlackFor(_mode))
                {
                    // The task is discarded so SwitchTab returns at once; LoadSlackPhotosAsync
                    // updates the list and status label itself when it finishes.
                    _ = LoadSlackPhotosAsync();
                }
            }
            else if (idx == 3)
            {
                // Focus moves to the text box so pasted or scanned input goes straight into it
                // without a click.
                _txtQrInput.Focus();
            }
        }

        private void OnPhoneImageReceived(byte[] jpegBytes)
        {
            // Raised by the capture server when a phone upload arrives; the work is posted to the
            // UI thread with BeginInvoke because it updates controls. The IsDisposed check and the
            // empty catch stop a late upload from throwing after the form is gone, since
            // BeginInvoke throws when the window handle no longer exists.
            if (this.IsDisposed) return;
            try
            {
                this.BeginInvoke((System.Threading.ThreadStart)(async () =>
                {
                    // An image sent from the phone is not from Slack, so any remembered Slack
                    // entry is cleared; otherwise Apply would mark that message.
                    _importedSlackEntry = null;
                    _lblWifiStatus.ForeColor = Color.FromArgb(21, 128, 61);
                    _lblWifiStatus.Text = L("✓ スマホから写真を受信しました！OCR解析中...", "✓ 已收到手機照片！正在OCR辨識...", "✓ 已收到手机照片！正在OCR识别...", "Photo received from phone! Running OCR...");
                    await ProcessImageBytesAsync(jpegBytes);
                }));
            }
            catch { }
        }

        /// <summary>
        /// Lets the user pick a local image, read whole into memory, and passes the bytes to
        /// ProcessImageBytesAsync; cancelling the dialog changes nothing.
        /// </summary>
        private async void BtnPickFile_Click(object? sender, EventArgs e)
        {
            using OpenFileDialog ofd = new OpenFileDialog
            {
                Filter = "画像ファイル (*.jpg;*.jpeg;*.png;*.bmp)|*.jpg;*.jpeg;*.png;*.bmp|すべてのファイル (*.*)|*.*",
                InitialDirectory = Environment.GetFolderPath(Environment.SpecialFolder.MyPictures)
            };
            if (ofd.ShowDialog(this) == DialogResult.OK)
            {
                // As with phone uploads, clearing the Slack entry keeps Apply from marking a
                // message the image did not come from.
                _importedSlackEntry = null;
                byte[] bytes = File.ReadAllBytes(ofd.FileName);
                await ProcessImageBytesAsync(bytes);
            }
        }

        // --- Slack 取込処理 ---
        private async Task LoadSlackPhotosAsync()
        {
            // Fetches recent Slack photo entries and fills the list. The manager returns a tuple:
            // Item1 is the entry list and Item2 an error message, which is empty on success.
            _lblSlackStatus.ForeColor = Color.FromArgb(30, 64, 175);
            _lblSlackStatus.Text = L("Slackから最新の写真を取得中...", "正在從Slack取得最新照片...", "正在从Slack获取最新照片...", "Fetching recent photos from Slack...");
            _btnSlackRefresh.Enabled = false;

            try
            {
                var resTuple = await SmartOcrManager.FetchRecentSlackPhotosAsync(_mode, 25);
                _slackPhotos = resTuple.Item1;
                // The list view is cleared before the error check, so on an error the view is
                // empty while _slackPhotos still holds whatever Item1 returned.
                _lvSlack.Items.Clear();

                if (!string.IsNullOrEmpty(resTuple.Item2))
                {
                    _lblSlackStatus.ForeColor = Color.Firebrick;
                    _lblSlackStatus.Text = resTuple.Item2;
                    return;
                }

                foreach (var ph in _slackPhotos)
                {
                    // Entries already marked are still listed and can still be imported; they are
                    // only greyed. BtnApply_Click skips re-marking them.
                    string stateStr = ph.AlreadyImported ? "✓ 済" : "未取込";
                    string displayName = string.IsNullOrWhiteSpace(ph.Comment) ? ph.FileName : ph.FileName + " (" + ph.Comment + ")";
                    ListViewItem lvi = new ListViewItem(stateStr);
                    lvi.SubItems.Add(ph.PostedAtText);
                    lvi.SubItems.Add(displayName);
                    // The entry object is kept in Tag so ImportSelectedSlackPhotoAsync can read it
                    // back from the selected row.
                    lvi.Tag = ph;
                    lvi.ForeColor = ph.AlreadyImported ? Color.Gray : Color.FromArgb(15, 23, 42);
                    _lvSlack.Items.Add(lvi);
                }

                _lblSlackStatus.ForeColor = Color.FromArgb(21, 128, 61);
                _lblSlackStatus.Text = L(
                    string.Format("取得完了：{0}件（写真を選んで「OCR読込」またはダブルクリック）", _slackPhotos.Count),
                    string.Format("取得完成：{0}筆（點選後按OCR讀取或雙擊）", _slackPhotos.Count),
                    string.Format("获取完成：{0}条（点选后按OCR读取或双击）", _slackPhotos.Count),
                    string.Format("Loaded {0} photo(s). Double-click or press OCR Selected.", _slackPhotos.Count));
            }
            finally
            {
                // The finally block re-enables the button after success, after the early error
                // return, or after an exception from the fetch.
                _btnSlackRefresh.Enabled = true;
            }
        }

        private async Task ImportSelectedSlackPhotoAsync()
        {
            // Downloads the selected Slack photo, runs OCR on it and remembers the entry for
            // marking on Apply; with no selection, or a row without an entry in Tag, it returns
            // silently.
            if (_lvSlack.SelectedItems.Count == 0) return;
            var entry = _lvSlack.SelectedItems[0].Tag as SlackPhotoEntry;
            if (entry == null) return;

            _lblSlackStatus.ForeColor = Color.FromArgb(30, 64, 175);
            _lblSlackStatus.Text = L("Slackから写真をダウンロードしてOCR解析中...", "正在從Slack下載照片並進行OCR...", "正在从Slack下载照片并进行OCR...", "Downloading from Slack and running OCR...");
            _btnSlackImportSelected.Enabled = false;

            try
            {
                byte[] bytes = await SmartOcrManager.DownloadSlackImageBytesAsync(entry.DownloadUrl);
                // A null or empty download counts as failure; the fields, preview and remembered
                // entry stay unchanged.
                if (bytes == null || bytes.Length == 0)
                {
                    _lblSlackStatus.ForeColor = Color.Firebrick;
                    _lblSlackStatus.Text = L("Slack画像のダウンロードに失敗しました（files:read権限を確認してください）。", "下載失敗（請確認files:read權限）。", "下载失败（请确认files:read权限）。", "Download failed (check files:read scope).");
                    return;
                }

                // Set only after a successful download and before OCR, so Apply can mark this
                // message even if the user edits the fields first.
                _importedSlackEntry = entry; // 反映時に取込済みマークを付けるため保持
                await ProcessImageBytesAsync(bytes);
                _lblSlackStatus.ForeColor = Color.FromArgb(21, 128, 61);
                _lblSlackStatus.Text = L("✓ Slack写真のOCR解析が完了しました！右側で確認して反映してください。", "✓ Slack照片OCR完成！請於右側確認後套用。", "✓ Slack照片OCR完成！请在右侧确认后应用。", "Slack photo OCR complete! Review and apply on the right.");
            }
            finally
            {
                _btnSlackImportSelected.Enabled = true;
            }
        }

        // --- 画像解釈・自動フィールド分配 ---
        private async Task ProcessImageBytesAsync(byte[] imageBytes)
        {
            // Shared end point for every image source; empty input is ignored so the current
            // fields and preview stay.
            if (imageBytes == null || imageBytes.Length == 0) return;
            // Stored before preview and OCR, so the caller can save the image even when decoding
            // or analysis fails later.
            this.CapturedImageBytes = imageBytes;

            // プレビュー表示
            try
            {
                // The decoded image is copied into a new Bitmap inside the using block; a GDI+
                // image loaded from a stream needs that stream kept open, so the copy lets the
                // MemoryStream be disposed. Undecodable bytes only skip the preview, and OCR still
                // runs.
                using (var ms = new MemoryStream(imageBytes))
                using (Image img = Image.FromStream(ms))
                {
                    SetPreviewBitmap(new Bitmap(img));
                }
            }
            catch { }

            _lblEngineUsed.ForeColor = Color.FromArgb(180, 83, 9);
            _lblEngineUsed.Text = L("OCR文字認識を実行中...", "正在執行OCR文字辨識...", "正在执行OCR文字识别...", "Running OCR...");

            // The analysis calls take a file path, so the bytes go to a uniquely named temp file
            // built from a fresh GUID; the finally block deletes it whether OCR succeeds or
            // throws.
            string tempFile = Path.Combine(Path.GetTempPath(), "mpn_ocr_" + Guid.NewGuid().ToString("N") + ".jpg");
            try
            {
                File.WriteAllBytes(tempFile, imageBytes);
                // Mode decides which analysis runs and which field group is filled; only that
                // group exists on this form.
                if (_mode == SmartOcrMode.CustomerRegistration)
                {
                    CustomerCardOcrResult cus = await SmartOcrManager.AnalyzeCustomerCardImageAsync(tempFile);
                    PopulateCustomerFields(cus);
                }
                else
                {
                    ReceiptExpenseOcrResult exp = await SmartOcrManager.AnalyzeReceiptImageAsync(tempFile);
                    PopulateExpenseFields(exp);
                }
            }
            finally
            {
                // Deletion errors are swallowed so they cannot hide an exception from the OCR call
                // itself.
                try { if (File.Exists(tempFile)) File.Delete(tempFile); } catch { }
            }
        }

        private void ParseRawTextIntoFields(string rawText)
        {
            // Parses pasted or scanned text with the same parsers the OCR path feeds into, with no
            // image and no temp file; CapturedImageBytes and the preview keep what the last image
            // set.
            if (string.IsNullOrWhiteSpace(rawText)) return;
            if (_mode == SmartOcrMode.CustomerRegistration)
            {
                CustomerCardOcrResult cus = SmartOcrManager.ParseBusinessCardOrLicense(rawText);
                // Gives the status label a source name when the parser leaves EngineUsed empty.
                if (string.IsNullOrEmpty(cus.EngineUsed)) cus.EngineUsed = "QR / テキスト解析";
                PopulateCustomerFields(cus);
            }
            else
            {
                ReceiptExpenseOcrResult exp = SmartOcrManager.ParseReceiptExpense(rawText);
                if (string.IsNullOrEmpty(exp.EngineUsed)) exp.EngineUsed = "QR / テキスト解析";
                PopulateExpenseFields(exp);
            }
        }

        private void PopulateCustomerFields(CustomerCardOcrResult r)
        {
            // Copies a customer result into the controls; null strings become empty so stale
            // values from an earlier scan are overwritten, not kept.
            if (r == null) return;
            // Choosing index 1 fires the combo handler, which unchecks the save box; the next line
            // then sets the box explicitly, so a business-card result checks it again.
            _cmbDocType.SelectedIndex = (r.IsDriversLicense == true) ? 1 : 0;
            // A licence result always switches image saving off; a card result always switches it
            // on, even if the user had unchecked it.
            _chkSaveImage.Checked = !r.IsDriversLicense;

            _txtCustName.Text = r.Name ?? string.Empty;
            _txtCustKana.Text = r.Kana ?? string.Empty;
            _txtCustCompany.Text = r.Company ?? string.Empty;
            _txtCustBirthday.Text = r.Birthday ?? string.Empty;
            _txtCustTel.Text = r.Tel ?? string.Empty;
            _txtCustAddress.Text = r.Address ?? string.Empty;
            _txtCustMail.Text = r.Mail ?? string.Empty;
            _txtCustRemarks.Text = r.Remarks ?? string.Empty;

            _lblEngineUsed.ForeColor = Color.FromArgb(21, 128, 61);
            _lblEngineUsed.Text = L(
                "✓ 解析完了（" + r.DocSubType + " / " + r.EngineUsed + "）\n必要に応じて修正し「反映」を押してください。",
                "✓ 辨識完成（" + r.DocSubType + " / " + r.EngineUsed + "）\n確認修改後請按「套用」。",
                "✓ 识别完成（" + r.DocSubType + " / " + r.EngineUsed + "）\n确认修改后请按「应用」。",
                "OCR Complete (" + r.DocSubType + " / " + r.EngineUsed + "). Review and click Apply.");
        }

        private void PopulateExpenseFields(ReceiptExpenseOcrResult r)
        {
            if (r == null) return;
            // A blank OCR date falls back to today in the same yyyy/MM/dd format the field starts
            // with.
            _txtExpDate.Text = string.IsNullOrWhiteSpace(r.ExpenseDate) ? DateTime.Today.ToString("yyyy/MM/dd") : r.ExpenseDate;
            _txtExpVendor.Text = r.VendorName ?? string.Empty;
            // Clamps the OCR amount into the control's range before assigning, e.g. -500 becomes 0
            // and 12,000,000 becomes 10,000,000, because an out-of-range Value throws.
            _numExpAmount.Value = Math.Max(_numExpAmount.Minimum, Math.Min(_numExpAmount.Maximum, (decimal)r.Amount));
            // Maps the rate to the combo order: 8 → index 1, 0 → index 2, and any other value,
            // e.g. 10 or 5, → index 0, which Apply then reads back as 10.
            _cmbExpTaxRate.SelectedIndex = (r.TaxRate == 8) ? 1 : ((r.TaxRate == 0) ? 2 : 0);

            // An unknown or null category gives -1 from Array.IndexOf and falls back to the first
            // category.
            int catIdx = Array.IndexOf(SmartOcrManager.ExpenseAccountCategories, r.AccountCategory);
            _cmbExpCategory.SelectedIndex = catIdx >= 0 ? catIdx : 0;

            // Items.IndexOf compares with Equals, so only an exact string match is selected; null
            // or unmatched text selects index 0.
            int payIdx = _cmbExpPayMethod.Items.IndexOf(r.PaymentMethod);
            _cmbExpPayMethod.SelectedIndex = payIdx >= 0 ? payIdx : 0;

            _txtExpInvoiceNo.Text = r.InvoiceRegNo ?? string.Empty;
            _txtExpMemo.Text = r.Memo ?? string.Empty;

            _lblEngineUsed.ForeColor = Color.FromArgb(21, 128, 61);
            _lblEngineUsed.Text = L(
                "✓ 解析完了（" + r.EngineUsed + "）\n金額・日付・インボイス番号を確認して反映してください。",
                "✓ 辨識完成（" + r.EngineUsed + "）\n請確認金額、日期與發票編號後套用。",
                "✓ 识别完成（" + r.EngineUsed + "）\n请确认金额、日期与发票号后应用。",
                "OCR Complete (" + r.EngineUsed + "). Review amount, date, and invoice no.");
        }

        private void BtnApply_Click(object? sender, EventArgs e)
        {
            // Builds the result from the edited controls with text trimmed; phone and invoice
            // numbers also pass through the SmartOcrManager normalisers, and a missing combo
            // selection falls back to a fixed default item.
            if (_mode == SmartOcrMode.CustomerRegistration)
            {
                // DocSubType is the chosen combo text, so the caller receives the Japanese item
                // string whatever the UI language is.
                CustomerResult = new CustomerCardOcrResult
                {
                    DocSubType = _cmbDocType.SelectedItem?.ToString() ?? "名刺",
                    Name = _txtCustName.Text.Trim(),
                    Kana = _txtCustKana.Text.Trim(),
                    Company = _txtCustCompany.Text.Trim(),
                    Birthday = _txtCustBirthday.Text.Trim(),
                    Tel = SmartOcrManager.NormalizePhone(_txtCustTel.Text.Trim()),
                    Address = _txtCustAddress.Text.Trim(),
                    Mail = _txtCustMail.Text.Trim(),
                    Remarks = _txtCustRemarks.Text.Trim()
                };
            }
            else
            {
                // Reverses the mapping used when filling: index 1 → 8, index 2 → 0, anything else
                // → 10. The amount cast to int is exact because the control has no decimal places.
                int rate = (_cmbExpTaxRate.SelectedIndex == 1) ? 8 : ((_cmbExpTaxRate.SelectedIndex == 2) ? 0 : 10);
                ExpenseResult = new ReceiptExpenseOcrResult
                {
                    ExpenseDate = _txtExpDate.Text.Trim(),
                    VendorName = _txtExpVendor.Text.Trim(),
                    Amount = (int)_numExpAmount.Value,
                    TaxRate = rate,
                    AccountCategory = _cmbExpCategory.SelectedItem?.ToString() ?? "消耗品費",
                    PaymentMethod = _cmbExpPayMethod.SelectedItem?.ToString() ?? "現金",
                    InvoiceRegNo = SmartOcrManager.NormalizeInvoiceRegNo(_txtExpInvoiceNo.Text.Trim()),
                    Memo = _txtExpMemo.Text.Trim()
                };
            }

            // Slack取込済みにマーク
            if (_importedSlackEntry != null && !_importedSlackEntry.AlreadyImported)
            {
                // Marks only an entry that came from Slack and was not already marked; the call's
                // task is discarded, so the dialog closes without waiting for it, and the outcome
                // is not observed here.
                var c = _importedSlackEntry;
                _ = SmartOcrManager.MarkSlackMessageImportedAsync(c.ChannelId, c.MessageTs);
            }

            // Setting DialogResult before Close lets the caller of ShowDialog see OK, and closing
            // disposes the phone listener through the FormClosing handler.
            this.DialogResult = DialogResult.OK;
            this.Close();
        }

        private void BtnConfig_Click(object? sender, EventArgs e)
        {
            // Only an OK from the settings dialog triggers a refresh, which rebuilds the listener,
            // QR, badges and tab choice from the new settings.
            using var fm = new FormOcrSlackSettings();
            if (fm.ShowDialog(this) == DialogResult.OK)
            {
                RefreshNetworkAndAutoSelectTab();
            }
        }

        private void StopWifiServer()
        {
            // Disposes and forgets the current listener; any exception from Dispose is swallowed
            // so closing or refreshing always continues. It is safe to call when no server exists.
            if (_captureServer != null)
            {
                try { _captureServer.Dispose(); } catch { }
                _captureServer = null;
            }
        }

        private void SetQrBitmap(Bitmap? bmp)
        {
            // Detaches the old QR image from the PictureBox before disposing it, so the control
            // never holds a disposed image; the PictureBox owns the bitmap it is given, and null
            // just clears it.
            if (_picQr.Image != null)
            {
                Image old = _picQr.Image;
                _picQr.Image = null;
                old.Dispose();
            }
            _picQr.Image = bmp;
        }

        private void SetPreviewBitmap(Bitmap bmp)
        {
            // Same detach-then-dispose order as SetQrBitmap, here for the preview image that
            // ProcessImageBytesAsync replaces on every new capture.
            if (_picPreview.Image != null)
            {
                Image old = _picPreview.Image;
                _picPreview.Image = null;
                old.Dispose();
            }
            _picPreview.Image = bmp;
        }

        // UI補助メソッド
        private static void AddRowLabel(Control parent, string text, int x, int y, int w, string fam)
        {
            // Adds a right-aligned bold label 30 pixels high, so it lines up with the input placed
            // at the same y.
            parent.Controls.Add(new Label
            {
                Text = text,
                Location = new Point(x, y),
                Size = new Size(w, 30),
                Font = new Font(fam, 9.5F, FontStyle.Bold),
                ForeColor = Color.FromArgb(30, 41, 59),
                TextAlign = ContentAlignment.MiddleRight
            });
        }

        private static TextBox AddRowText(Control parent, int x, int y, int w, string fam, bool bold)
        {
            // Creates a single-line text box at the given spot, adds it to the parent and returns
            // it so the caller can keep it in a field.
            var t = new TextBox
            {
                Location = new Point(x, y),
                Size = new Size(w, 30),
                Font = new Font(fam, 10F, bold ? FontStyle.Bold : FontStyle.Regular)
            };
            parent.Controls.Add(t);
            return t;
        }

        private static ButtonEx MakeBtn(string text, Point loc, Size size, Color back, Color fore)
        {
            // Creates every rounded flat button with the same style and a fixed font family
            // independent of fam; a caller that needs another font, such as the file-pick button,
            // replaces Font afterwards.
            return new ButtonEx
            {
                Text = text,
                Location = loc,
                Size = size,
                BackColor = back,
                ForeColor = fore,
                CornerRadius = 18,
                FlatStyle = FlatStyle.Flat,
                Font = new Font("Yu Gothic UI", 9.8F, FontStyle.Bold),
                Cursor = Cursors.Hand,
                UseVisualStyleBackColor = false,
                FlatAppearance = { BorderSize = 0 }
            };
        }

        // Slackから取得した写真一覧
        private List<SlackPhotoEntry> _slackPhotos = new List<SlackPhotoEntry>();
    }
}
