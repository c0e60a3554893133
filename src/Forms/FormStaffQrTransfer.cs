/*
 * Shows one modal dialog in either of two fixed modes. In issue mode the constructor encodes the
 * given payload into QR text through GroupSyncManager and shows it as a bitmap and a text preview.
 * The print, save and copy buttons all reuse that one encoded string or its bitmap. In import mode
 * every change to the input box decodes the text again, and ImportedPayload holds a payload only
 * while the current text decodes. The confirm button and the Enter key close with OK only in that
 * state, and the static Show methods build, run and dispose the form.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using ObtaFen.Net.Classes;

namespace ObtaFen.Net.Forms
{
    /// <summary>
    /// 応援（ヘルプ）スタッフ登録QRコードの発行・読込・プレビュー確認ダイアログ。
    /// 発行モードとインポートモードを兼ねます。
    /// </summary>
    public class FormStaffQrTransfer : Form
    {
        /// <summary>
        /// Fixed for the form's lifetime. It picks which controls InitializeLayout creates, so
        /// fields that belong to the other mode stay null.
        /// </summary>
        private readonly bool _isIssueMode;
        /// <summary>
        /// Set only in issue mode; import mode passes null.
        /// </summary>
        private readonly StaffQrPayload _issuePayload;

        private Label _lblTitle;
        private Label _lblPrivacyBanner;
        private PictureBox _picQr; // 発行モード用
        private TextBox _txtQrInput; // インポートモード用
        /// <summary>
        /// Exists only in import mode, as do _txtQrInput and _btnSecondary; issue mode leaves all
        /// three null.
        /// </summary>
        private Label _lblParseStatus;
        private Panel _cardPreview;
        private Label _lblPreviewBody;
        /// <summary>
        /// Exists only in issue mode.
        /// </summary>
        private Button _btnPrintReceipt;
        /// <summary>
        /// _btnPrimary, _btnCopyOrPaste and _btnClose are shared by both modes, and each mode gives
        /// them different captions and handlers.
        /// </summary>
        private Button _btnPrimary;
        private Button _btnSecondary;
        private Button _btnCopyOrPaste;
        private Button _btnClose;

        /// <summary>
        /// インポート成功時にパースされたペイロード
        /// </summary>
        public StaffQrPayload ImportedPayload { get; private set; }

        /// <summary>
        /// Empty until PopulateIssueView runs and never set in import mode; the print and copy
        /// handlers return early while it is empty.
        /// </summary>
        private string _encodedQrText = string.Empty;

        private FormStaffQrTransfer(bool isIssueMode, StaffQrPayload payload)
        {
            // Both fields must be assigned before InitializeLayout, which branches on
            // _isIssueMode.
            _isIssueMode = isIssueMode;
            _issuePayload = payload;
            InitializeLayout();
            Functions.RoundedCornersForm(this);
            if (_isIssueMode)
            {
                // Runs after InitializeLayout because it writes into _picQr and _lblPreviewBody,
                // which exist only once the issue layout is built.
                PopulateIssueView();
            }
            else
            {
                // Focus waits for Shown so the box is visible and can take focus. A scanner that
                // types its input then goes straight into the box, and SelectAll lets a new scan
                // replace the old text.
                this.Shown += (s, e) => { if (_txtQrInput != null && !_txtQrInput.IsDisposed) { _txtQrInput.Focus(); _txtQrInput.SelectAll(); } };
            }
        }

        /// <summary>
        /// 応援スタッフ引継用QRコードを発行表示するダイアログを開きます。
        /// </summary>
        public static void ShowIssueDialog(IWin32Window owner, StaffQrPayload payload)
        {
            // The using block disposes the form, and with it the QR bitmap, once the modal loop
            // ends; nothing is returned to the caller.
            using (var dlg = new FormStaffQrTransfer(true, payload))
            {
                dlg.ShowDialog(owner);
            }
        }

        /// <summary>
        /// 応援スタッフ登録QRデータを読み込み・確認を行うダイアログを開きます。
        /// </summary>
        public static bool ShowImportDialog(IWin32Window owner, out StaffQrPayload imported)
        {
            // Assigned first so the out value is null on every path that returns false.
            imported = null;
            using (var dlg = new FormStaffQrTransfer(false, null))
            {
                // Closing with the X button or キャンセル leaves the result at Cancel, so only the
                // confirm button, or Enter after a successful decode, reaches this branch.
                if (dlg.ShowDialog(owner) == DialogResult.OK && dlg.ImportedPayload != null)
                {
                    // Read before the using block disposes the form.
                    imported = dlg.ImportedPayload;
                    return true;
                }
            }
            return false;
        }

        private void InitializeLayout()
        {
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.StartPosition = FormStartPosition.CenterParent;
            // Issue mode is 80 pixels taller to fit the 290-pixel QR box and the button row at y
            // 488.
            this.ClientSize = new Size(760, _isIssueMode ? 620 : 540);
            this.BackColor = Color.FromArgb(245, 247, 250);
            this.Font = new Font("Yu Gothic UI", 10F, FontStyle.Regular);

            // ── ヘッダーエリア ──
            var headerPanel = new Panel { Dock = DockStyle.Top, Height = 64, BackColor = Color.FromArgb(15, 23, 42) };
            var headerUnderline = new Panel { Dock = DockStyle.Bottom, Height = 4, BackColor = _isIssueMode ? Color.FromArgb(109, 40, 217) : Color.FromArgb(13, 148, 136) };
            _lblTitle = new Label
            {
                ForeColor = Color.White,
                Font = new Font("Yu Gothic UI", 14.5F, FontStyle.Bold),
                Location = new Point(22, 16),
                Size = new Size(700, 32),
                Text = _isIssueMode
                    ? "応援（ヘルプ）スタッフ登録QR 発行  —  系列店へ1秒引き渡し"
                    : "応援（ヘルプ）スタッフ登録QR 読込  —  2Dスキャナ / 貼付"
            };
            headerPanel.Controls.Add(_lblTitle);
            // The underline docks to the header's bottom edge and the header docks to the form's
            // top, so the absolutely placed controls start below y 64.
            headerPanel.Controls.Add(headerUnderline);
            this.Controls.Add(headerPanel);

            // ── プライバシー保護ステータスバナー ──
            _lblPrivacyBanner = new Label
            {
                Location = new Point(24, 78),
                Size = new Size(712, 36),
                BackColor = Color.FromArgb(236, 253, 245),
                ForeColor = Color.FromArgb(21, 128, 61),
                Font = new Font("Yu Gothic UI", 9.75F, FontStyle.Bold),
                TextAlign = ContentAlignment.MiddleCenter,
                BorderStyle = BorderStyle.FixedSingle,
                Text = "🔒 プライバシー保護：本名・電話番号・生年月日などの個人情報はQRコードに含まれません。"
            };
            this.Controls.Add(_lblPrivacyBanner);

            if (_isIssueMode)
            {
                // ── 発行モードのUI ──
                _picQr = new PictureBox
                {
                    Location = new Point(28, 128),
                    Size = new Size(290, 290),
                    BackColor = Color.White,
                    BorderStyle = BorderStyle.FixedSingle,
                    SizeMode = PictureBoxSizeMode.Zoom
                };
                this.Controls.Add(_picQr);

                _cardPreview = new Panel
                {
                    Location = new Point(336, 128),
                    Size = new Size(400, 290),
                    BackColor = Color.White,
                    BorderStyle = BorderStyle.FixedSingle
                };
                _lblPreviewBody = new Label
                {
                    Location = new Point(16, 14),
                    Size = new Size(368, 260),
                    Font = new Font("Yu Gothic UI", 10.5F, FontStyle.Regular),
                    ForeColor = Color.FromArgb(30, 41, 59)
                };
                _cardPreview.Controls.Add(_lblPreviewBody);
                this.Controls.Add(_cardPreview);

                var lblInstruction = new Label
                {
                    Location = new Point(28, 430),
                    Size = new Size(708, 44),
                    ForeColor = Color.FromArgb(71, 85, 105),
                    Font = new Font("Yu Gothic UI", 9.5F, FontStyle.Regular),
                    Text = "※「レシート印刷」で紙の引継票を出してキャストへ渡すか、ヘルプ先POS『従業員メンテナンス』→「応援QR読込」でスキャンしてください。"
                };
                this.Controls.Add(lblInstruction);

                // All four issue buttons work from _encodedQrText or the bitmap set by
                // PopulateIssueView, and none of them sets a DialogResult.
                _btnPrintReceipt = MakeBtn("レシート印刷", new Point(28, 488), new Size(188, 50), Color.FromArgb(21, 128, 61), Color.White);
                _btnPrintReceipt.Click += BtnPrintReceipt_Click;
                this.Controls.Add(_btnPrintReceipt);

                _btnPrimary = MakeBtn("PNG保存", new Point(226, 488), new Size(172, 50), Color.FromArgb(30, 64, 175), Color.White);
                _btnPrimary.Click += BtnSavePng_Click;
                this.Controls.Add(_btnPrimary);

                _btnCopyOrPaste = MakeBtn("文字列コピー", new Point(408, 488), new Size(172, 50), Color.FromArgb(109, 40, 217), Color.White);
                _btnCopyOrPaste.Click += BtnCopyQrText_Click;
                this.Controls.Add(_btnCopyOrPaste);

                _btnClose = MakeBtn("閉じる", new Point(590, 488), new Size(146, 50), Color.FromArgb(100, 116, 139), Color.White);
                _btnClose.Click += (s, e) => this.Close();
                this.Controls.Add(_btnClose);
            }
            else
            {
                // ── インポートモードのUI ──
                var lblInputHeader = new Label
                {
                    Location = new Point(24, 126),
                    Size = new Size(712, 26),
                    Font = new Font("Yu Gothic UI", 10.5F, FontStyle.Bold),
                    ForeColor = Color.FromArgb(15, 23, 42),
                    Text = "2DスキャナでQRコードを読み取るか、「クリップボードから貼付」を押してください："
                };
                this.Controls.Add(lblInputHeader);

                _txtQrInput = new TextBox
                {
                    Location = new Point(24, 156),
                    Size = new Size(518, 66),
                    Multiline = true,
                    ImeMode = ImeMode.Disable,
                    Font = new Font("Consolas", 10F, FontStyle.Regular),
                    BorderStyle = BorderStyle.FixedSingle
                };
                // Parses on every change, including each character a scanner types. The status
                // therefore passes through error states until the whole text has arrived, then
                // switches to success.
                _txtQrInput.TextChanged += (s, e) => { ParseAndPreviewInput(); };
                _txtQrInput.KeyDown += (s, e) =>
                {
                    // Enterキー押下時も確定ボタンを押したとみなす（リーダー直接入力に対応）
                    if (e.KeyCode == Keys.Return && ImportedPayload != null)
                    {
                        e.Handled = true;
                        // OK is the result ShowImportDialog requires before it hands out
                        // ImportedPayload.
                        this.DialogResult = DialogResult.OK;
                        this.Close();
                    }
                };
                this.Controls.Add(_txtQrInput);

                _btnCopyOrPaste = MakeBtn("クリップボードから貼付", new Point(552, 156), new Size(184, 30), Color.FromArgb(30, 64, 175), Color.White);
                _btnCopyOrPaste.Font = new Font("Yu Gothic UI", 9.5F, FontStyle.Bold);
                _btnCopyOrPaste.Click += (s, e) =>
                {
                    // Clipboard access can throw, for example when another process holds the
                    // clipboard. Any failure is swallowed and the box keeps its text.
                    try
                    {
                        if (Clipboard.ContainsText())
                        {
                            // Trim drops surrounding whitespace and line breaks. Assigning Text
                            // raises TextChanged, which parses and previews the pasted string.
                            _txtQrInput.Text = Clipboard.GetText().Trim();
                        }
                    }
                    catch { }
                };
                this.Controls.Add(_btnCopyOrPaste);

                _btnSecondary = MakeBtn("クリア", new Point(552, 192), new Size(184, 30), Color.FromArgb(100, 116, 139), Color.White);
                _btnSecondary.Font = new Font("Yu Gothic UI", 9.5F, FontStyle.Bold);
                _btnSecondary.Click += (s, e) =>
                {
                    // Clearing raises TextChanged, so ParseAndPreviewInput takes its empty branch
                    // and resets the payload, the button and both labels.
                    _txtQrInput.Clear();
                    _txtQrInput.Focus();
                };
                this.Controls.Add(_btnSecondary);

                _lblParseStatus = new Label
                {
                    Location = new Point(24, 232),
                    Size = new Size(712, 26),
                    Font = new Font("Yu Gothic UI", 9.75F, FontStyle.Bold),
                    ForeColor = Color.FromArgb(71, 85, 105),
                    Text = "待機中：MPNSTAFF|v1|... 形式のQRスキャン待ち"
                };
                this.Controls.Add(_lblParseStatus);

                _cardPreview = new Panel
                {
                    Location = new Point(24, 266),
                    Size = new Size(712, 186),
                    BackColor = Color.White,
                    BorderStyle = BorderStyle.FixedSingle
                };
                _lblPreviewBody = new Label
                {
                    Location = new Point(16, 14),
                    Size = new Size(680, 158),
                    Font = new Font("Yu Gothic UI", 10.5F, FontStyle.Regular),
                    ForeColor = Color.FromArgb(100, 116, 139),
                    Text = "読み取り成功時、ここに登録内容（源氏名・所属元店舗・各種バック条件）がプレビュー表示されます。"
                };
                _cardPreview.Controls.Add(_lblPreviewBody);
                this.Controls.Add(_cardPreview);

                _btnPrimary = MakeBtn("この内容で入力欄にセット", new Point(24, 470), new Size(340, 50), Color.FromArgb(13, 148, 136), Color.White);
                // Stays disabled until ParseAndPreviewInput decodes a payload.
                _btnPrimary.Enabled = false;
                _btnPrimary.Click += (s, e) =>
                {
                    // A second check besides Enabled, so OK is never returned without a payload.
                    if (ImportedPayload == null) return;
                    this.DialogResult = DialogResult.OK;
                    this.Close();
                };
                this.Controls.Add(_btnPrimary);

                _btnClose = MakeBtn("キャンセル", new Point(556, 470), new Size(180, 50), Color.FromArgb(100, 116, 139), Color.White);
                // A plain Close leaves the result as Cancel, so ShowImportDialog returns false.
                _btnClose.Click += (s, e) => this.Close();
                this.Controls.Add(_btnClose);
            }
        }

        private void PopulateIssueView()
        {
            // The same encoded string feeds the bitmap, the receipt and the clipboard copy, so all
            // three outputs carry identical data.
            _encodedQrText = GroupSyncManager.EncodeStaffQr(_issuePayload);
            // The new bitmap is assigned before the old one is disposed, so the PictureBox never
            // points at a freed image. On the first call the old image is null and ?. skips
            // disposal.
            var oldImg = _picQr.Image;
            _picQr.Image = GroupSyncManager.RenderQrBitmap(_encodedQrText, 280);
            oldImg?.Dispose();

            // N0 prints the amounts as whole numbers with group separators, so 15000 shows as
            // 15,000 under a comma-grouping culture. For drink and bottle, a rate above zero shows
            // both the rate and the fixed amount: rate 10 with amount 500 gives 10% / 定額 500円. A
            // rate of zero or below shows only the fixed amount.
            _lblPreviewBody.Text =
                $"【登録区分】 応援（ヘルプ）用データ\r\n" +
                $"【所属元店舗】 {_issuePayload.HomeShopName}\r\n" +
                $"【源氏名】 {_issuePayload.StageName}\r\n" +
                "────────────────────\r\n" +
                $"・本指名バック ： {_issuePayload.NominationBack:N0} 円\r\n" +
                $"・場内指名バック： {_issuePayload.JonaiBack:N0} 円\r\n" +
                $"・同伴バック  ： {_issuePayload.DohanBack:N0} 円\r\n" +
                (_issuePayload.DrinkBackRate > 0 ? $"・ドリンク還元 ： {_issuePayload.DrinkBackRate}% / 定額 {_issuePayload.DrinkBackAmount:N0}円\r\n" : $"・ドリンク定額 ： {_issuePayload.DrinkBackAmount:N0}円\r\n") +
                (_issuePayload.BottleBackRate > 0 ? $"・ボトル還元  ： {_issuePayload.BottleBackRate}% / 定額 {_issuePayload.BottleBackAmount:N0}円\r\n" : $"・ボトル定額 ： {_issuePayload.BottleBackAmount:N0}円\r\n") +
                $"・発行日時   ： {_issuePayload.IssuedAt}";
        }

        /// <summary>
        /// Every call rewrites ImportedPayload, the confirm button and both labels together, so no
        /// payload outlives an edit that breaks the text.
        /// </summary>
        private void ParseAndPreviewInput()
        {
            string input = _txtQrInput.Text;
            // Whitespace-only input counts as empty and returns to the waiting state instead of
            // showing a decode error.
            if (string.IsNullOrWhiteSpace(input))
            {
                ImportedPayload = null;
                _btnPrimary.Enabled = false;
                _lblParseStatus.ForeColor = Color.FromArgb(71, 85, 105);
                _lblParseStatus.Text = "待機中：MPNSTAFF|v1|... 形式のQRスキャン待ち";
                _lblPreviewBody.ForeColor = Color.FromArgb(100, 116, 139);
                _lblPreviewBody.Text = "読み取り成功時、ここに登録内容（源氏名・所属元店舗・各種バック条件）がプレビュー表示されます。";
                return;
            }

            // The text is passed untrimmed. Pasted text arrives trimmed, but typed or scanned text
            // does not.
            if (GroupSyncManager.TryDecodeStaffQr(input, out StaffQrPayload payload, out string err))
            {
                ImportedPayload = payload;
                _btnPrimary.Enabled = true;
                _lblParseStatus.ForeColor = Color.FromArgb(21, 128, 61);
                _lblParseStatus.Text = "✔ 読み取り成功！「この内容で入力欄にセット」を押して登録してください。";
                _lblPreviewBody.ForeColor = Color.FromArgb(15, 23, 42);
                // Unlike the issue view, this preview always shows both the rate and the fixed
                // amount, even when a rate is zero, and adds SourceShopId next to the shop name.
                _lblPreviewBody.Text =
                    $"● 登録区分： 応援（ヘルプ）として受入   ／   所属元店舗： {payload.HomeShopName}（{payload.SourceShopId}）\r\n" +
                    $"● 源氏名 ： {payload.StageName}\r\n" +
                    $"● バック単価： 本指名 {payload.NominationBack:N0}円 ／ 場内 {payload.JonaiBack:N0}円 ／ 同伴 {payload.DohanBack:N0}円\r\n" +
                    $"● ドリンク： {payload.DrinkBackRate}%（定額時 {payload.DrinkBackAmount:N0}円）  ／  ボトル： {payload.BottleBackRate}%（定額時 {payload.BottleBackAmount:N0}円）";
            }
            else
            {
                // err from TryDecodeStaffQr is shown as it is, after the cross mark.
                ImportedPayload = null;
                _btnPrimary.Enabled = false;
                _lblParseStatus.ForeColor = Color.FromArgb(185, 28, 28);
                _lblParseStatus.Text = "× " + err;
                _lblPreviewBody.ForeColor = Color.FromArgb(100, 116, 139);
                _lblPreviewBody.Text = "正しい応援スタッフQR（MPNSTAFF|v1|...）を読み取ってください。";
            }
        }

        private void BtnPrintReceipt_Click(object sender, EventArgs e)
        {
            // In issue mode the constructor sets both values, so this guard returns early only
            // outside issue mode or before PopulateIssueView.
            if (_issuePayload == null || string.IsNullOrEmpty(_encodedQrText)) return;
            // The printer check runs before the ticket is created, and it decides which success
            // message appears.
            bool isPrinterReady = Print.IsExistsPrinter();
            bool issued = Print.CreateHelperStaffQrTicket(_issuePayload, _encodedQrText);
            // With a printer the printed message appears, and without one the preview-image
            // message appears. A ticket that fails shows no message.
            if (issued && isPrinterReady)
            {
                FormMessageBox.Show("応援スタッフ引継票をレシートプリンタへ出力しました。", MessageBoxIcon.Information);
            }
            else if (issued)
            {
                FormMessageBox.Show("プリンタ未設定のため、デスクトップの「応援QRチケット」フォルダにプレビュー画像を出力しました。", MessageBoxIcon.Information);
            }
        }

        private void BtnSavePng_Click(object sender, EventArgs e)
        {
            // The image is null in import mode or before a bitmap is set, and ?. covers both
            // cases.
            if (_picQr?.Image == null) return;
            using (SaveFileDialog sfd = new SaveFileDialog())
            {
                sfd.Filter = "PNG画像 (*.png)|*.png";
                // The default name joins the stage name with today's date as eight digits, year
                // then month then day.
                sfd.FileName = $"HelperQR_{_issuePayload.StageName}_{DateTime.Now:yyyyMMdd}.png";
                if (sfd.ShowDialog(this) == DialogResult.OK)
                {
                    // Saves the bitmap rendered in PopulateIssueView, not a capture of the
                    // on-screen box.
                    _picQr.Image.Save(sfd.FileName, System.Drawing.Imaging.ImageFormat.Png);
                    FormMessageBox.Show("応援スタッフ登録QR画像を保存しました。", MessageBoxIcon.Information);
                }
            }
        }

        private void BtnCopyQrText_Click(object sender, EventArgs e)
        {
            if (string.IsNullOrEmpty(_encodedQrText)) return;
            // The copied string is the same encoded text that the QR bitmap carries.
            Clipboard.SetText(_encodedQrText);
            FormMessageBox.Show("QR文字列をクリップボードにコピーしました。", MessageBoxIcon.Information);
        }

        private static Button MakeBtn(string text, Point loc, Size size, Color bg, Color fg)
        {
            // The flat style with a zero border width lets BackColor fill the whole button. Each
            // call creates its own Font.
            return new Button
            {
                Text = text,
                Location = loc,
                Size = size,
                BackColor = bg,
                ForeColor = fg,
                FlatStyle = FlatStyle.Flat,
                Font = new Font("Yu Gothic UI", 10.5F, FontStyle.Bold),
                Cursor = Cursors.Hand,
                FlatAppearance = { BorderSize = 0 }
            };
        }

        protected override void Dispose(bool disposing)
        {
            // The PictureBox does not dispose its Image, so the rendered QR bitmap is disposed
            // here. In import mode _picQr is null and this step is skipped.
            if (disposing)
            {
                if (_picQr?.Image != null)
                {
                    _picQr.Image.Dispose();
                    // Cleared so the control, which base.Dispose frees next, no longer refers to
                    // the freed bitmap.
                    _picQr.Image = null;
                }
            }
            base.Dispose(disposing);
        }
    }
}
