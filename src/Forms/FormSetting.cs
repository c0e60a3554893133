/*
 * Shows and saves the shop's settings: seat and table charges, starter fee, service fee,
 * card-payment surcharge, delivery fee, on-screen keyboard, staff drink and bottle commission
 * mode, timed reminder slips, the female hourly-fee exemption, display language and receipt
 * printer. Loading starts in the constructor: Initialize resets the six numeric boxes to zero,
 * builds the extra panels at runtime, then ReadData fills every control from M_SHOP_SETTING rows
 * 91–96, M_SYSTEM_FEE and the setting classes. Saving happens only through ButtonOK, where
 * WriteData writes the same rows and classes back. The test-print button and the campaign, backup,
 * licence and update shortcuts act at once, whether or not the form is later saved.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.Windows.Forms;
using ObtaFen.Net.Classes;
using ObtaFen.Net.Controls;

namespace ObtaFen.Net.Forms
{
    public partial class FormSetting : Form
    {
        /// <summary>
        /// Controls created in BuildLanguageSettingPanel rather than the designer; they stay null
        /// until it runs, which is why later methods check them before use.
        /// </summary>
        private RadioButtonEx _rbLangJa;
        private RadioButtonEx _rbLangZhTw;
        private RadioButtonEx _rbLangZhCn;
        private RadioButtonEx _rbLangEn;
        private RadioButtonEx _rbFemaleExemptOff;
        private RadioButtonEx _rbFemaleExemptOn;
        private ComboBox _cmbReceiptPrinter;
        private ButtonEx _btnTestPrint;
        private Label _lblPrinterStatus;
        private Label _lblLicenseSummary;
        private ButtonEx _btnLicenseManage;

        /// <summary>
        /// Initialize runs after InitializeComponent because it reads from, and writes to, the
        /// designer controls; it also hits the database, so building this form runs that database
        /// work.
        /// </summary>
        public FormSetting()
        {
            InitializeComponent();
            Functions.RoundedCornersForm(this);

            Initialize();
        }

        /// <summary>
        /// Only the Off radio of each pair has a handler: On and Off share a parent panel, so
        /// checking On unchecks Off, and the handler fires in both directions. Disabling
        /// Panel_TableCharge greys the counter and table checkboxes and amounts together.
        /// </summary>
        private void RadioButtonEx_TableChargeOff_CheckedChanged(object sender, EventArgs e)
        {
            Panel_TableCharge.Enabled = !RadioButtonEx_TableChargeOff.Checked;
        }

        private void RadioButtonEx_AppetizerOff_CheckedChanged(object sender, EventArgs e)
        {
            Panel_Appetizer.Enabled = !RadioButtonEx_AppetizerOff.Checked;
        }

        /// <summary>
        /// The hourly-rate checkbox sits in panelEx3, outside Panel_ServiceFee, so it is enabled
        /// and disabled separately from the panel.
        /// </summary>
        private void RadioButtonEx_ServiceFeeOff_CheckedChanged(object sender, EventArgs e)
        {
            Panel_ServiceFee.Enabled = !RadioButtonEx_ServiceFeeOff.Checked;
            CheckBoxEx_HourlyRateOption.Enabled = !RadioButtonEx_ServiceFeeOff.Checked;
        }

        /// <summary>
        /// As with the service fee, the receipt-output checkbox lives in panelEx5 and not in
        /// Panel_PaymentFee, so its state is set on its own line.
        /// </summary>
        private void RadioButtonEx_PaymentFeeOff_CheckedChanged(object sender, EventArgs e)
        {
            Panel_PaymentFee.Enabled = !RadioButtonEx_PaymentFeeOff.Checked;
            CheckBoxEx_PaymentFeeOption.Enabled = !RadioButtonEx_PaymentFeeOff.Checked;
        }

        private void RadioButtonEx_DeliveryOff_CheckedChanged(object sender, EventArgs e)
        {
            Panel_Delivery.Enabled = !RadioButtonEx_DeliveryOff.Checked;
        }

        /// <summary>
        /// Shared Enter handler for all six numeric boxes; together with the Leave handler below,
        /// it shows the touch keyboard only while one of them has focus.
        /// </summary>
        private void NumericUpDown_Enter(object sender, EventArgs e)
        {
            TouchKeyboard.Open(200);
        }

        private void NumericUpDown_Leave(object sender, EventArgs e)
        {
            TouchKeyboard.Close();
        }

        /// <summary>
        /// Every setting is written before the form closes; Cancel below closes without writing,
        /// but anything the test-print button or the shortcut dialogs saved stays saved.
        /// </summary>
        private void ButtonOK_Click(object sender, EventArgs e)
        {
            WriteData();

            Close();
            Dispose();
        }

        private void ButtonCancel_Click(object sender, EventArgs e)
        {
            Close();
            Dispose();
        }

        /// <summary>
        /// Hides each NumericUpDown's built-in spin buttons (its first child control) and zeroes
        /// the values before ReadData, so a fee with no row in M_SYSTEM_FEE shows 0 rather than a
        /// designer default.
        /// </summary>
        private void Initialize()
        {
            NumericUpDown_Counter.Controls[0].Visible = false;
            NumericUpDown_Table.Controls[0].Visible = false;
            NumericUpDown_Appetizer.Controls[0].Visible = false;
            NumericUpDown_ServiceFee.Controls[0].Visible = false;
            NumericUpDown_PaymentFee.Controls[0].Visible = false;
            NumericUpDown_Delivery.Controls[0].Visible = false;

            NumericUpDown_Counter.UpDownAlign = LeftRightAlignment.Left;
            NumericUpDown_Table.UpDownAlign = LeftRightAlignment.Left;
            NumericUpDown_Appetizer.UpDownAlign = LeftRightAlignment.Left;
            NumericUpDown_ServiceFee.UpDownAlign = LeftRightAlignment.Left;
            NumericUpDown_PaymentFee.UpDownAlign = LeftRightAlignment.Left;
            NumericUpDown_Delivery.UpDownAlign = LeftRightAlignment.Left;

            NumericUpDown_Counter.Value = 0M;
            NumericUpDown_Table.Value = 0M;
            NumericUpDown_Appetizer.Value = 0M;
            NumericUpDown_ServiceFee.Value = 0M;
            NumericUpDown_PaymentFee.Value = 0M;
            NumericUpDown_Delivery.Value = 0M;

            // The runtime panels must exist before AppLocalizer.Apply gets the form, so they are
            // built first; ReadData sits between them and fills only the designer controls.
            BuildLanguageSettingPanel();
            ReadData();
            AppLocalizer.Apply(this);
        }

        /// <summary>
        /// 言語選択と端末ID/ライセンス表示をパネル化する。
        /// </summary>
        private void BuildLanguageSettingPanel()
        {
            // Builds three panels that the designer does not hold: the female-exemption panel at
            // the left of the row at y=932 (below the designer panels, which end at y=914), the
            // language and printer panel beside it, and a licence bar at y=1132 beside the save
            // and back buttons. Each panel is its own radio group, so the two exemption radios and
            // the four language radios do not uncheck each other.
            PanelEx panelEx = new PanelEx
            {
                BackColor = Color.FromArgb(147, 131, 120),
                Font = new Font("メイリオ", 14.25F, FontStyle.Bold),
                Location = new Point(28, 932),
                Name = "panelExFemaleExempt",
                Size = new Size(918, 176)
            };

            Label labelTitle = new Label
            {
                BackColor = Color.FromArgb(75, 75, 75),
                Dock = DockStyle.Top,
                Font = new Font("メイリオ", 17F, FontStyle.Bold),
                ForeColor = Color.WhiteSmoke,
                Size = new Size(918, 42),
                Text = "男女来店時 女性時間料金除外",
                TextAlign = ContentAlignment.MiddleCenter
            };
            panelEx.Controls.Add(labelTitle);

            _rbFemaleExemptOff = new RadioButtonEx
            {
                AutoSize = false,
                Location = new Point(24, 54),
                Size = new Size(400, 40),
                Text = "OFF（全員に時間料金を適用）",
                Font = new Font("メイリオ", 13.5F, FontStyle.Bold)
            };
            _rbFemaleExemptOn = new RadioButtonEx
            {
                AutoSize = false,
                Location = new Point(440, 54),
                Size = new Size(454, 40),
                Text = "ON（男女混合時は女性を除外）",
                Font = new Font("メイリオ", 13.5F, FontStyle.Bold)
            };
            panelEx.Controls.Add(_rbFemaleExemptOff);
            panelEx.Controls.Add(_rbFemaleExemptOn);

            Label labelDesc = new Label
            {
                Font = new Font("メイリオ", 11F, FontStyle.Bold),
                ForeColor = Color.WhiteSmoke,
                Location = new Point(24, 106),
                Size = new Size(870, 56),
                Text = "※男女混合来店時は女性の時間料金を除外します（女性のみ来店時は全員に適用）。\r\n※席詳細の「うち女性」人数で自動計算されます（1時間制・無制限プラン対応）。",
                TextAlign = ContentAlignment.MiddleLeft
            };
            panelEx.Controls.Add(labelDesc);

            // The exemption state comes from FemaleHourlyExemptSetting, not M_SHOP_SETTING; both
            // radios are set explicitly so exactly one is checked whatever the designer default.
            bool female = FemaleHourlyExemptSetting.Load();
            _rbFemaleExemptOn.Checked = female;
            _rbFemaleExemptOff.Checked = !female;
            Controls.Add(panelEx);

            PanelEx panelExLang = new PanelEx
            {
                BackColor = Color.FromArgb(147, 131, 120),
                Font = new Font("メイリオ", 14.25F, FontStyle.Bold),
                Location = new Point(972, 932),
                Name = "panelExLang",
                Size = new Size(918, 176)
            };
            Label titleLang = new Label
            {
                BackColor = Color.FromArgb(75, 75, 75),
                Dock = DockStyle.Top,
                Font = new Font("メイリオ", 17F, FontStyle.Bold),
                ForeColor = Color.WhiteSmoke,
                Size = new Size(918, 42),
                Text = "表示言語・レシートプリンター",
                TextAlign = ContentAlignment.MiddleCenter
            };
            panelExLang.Controls.Add(titleLang);

            _rbLangJa = new RadioButtonEx
            {
                AutoSize = false,
                Location = new Point(20, 52),
                Size = new Size(200, 38),
                Text = "日本語",
                Font = new Font("メイリオ", 14F, FontStyle.Bold)
            };
            _rbLangZhTw = new RadioButtonEx
            {
                AutoSize = false,
                Location = new Point(230, 52),
                Size = new Size(220, 38),
                Text = "繁體中文",
                Font = new Font("Microsoft JhengHei UI", 14F, FontStyle.Bold)
            };
            _rbLangZhCn = new RadioButtonEx
            {
                AutoSize = false,
                Location = new Point(460, 52),
                Size = new Size(220, 38),
                Text = "简体中文",
                Font = new Font("Microsoft YaHei UI", 14F, FontStyle.Bold)
            };
            _rbLangEn = new RadioButtonEx
            {
                AutoSize = false,
                Location = new Point(690, 52),
                Size = new Size(208, 38),
                Text = "English",
                Font = new Font("Segoe UI", 14F, FontStyle.Bold)
            };
            panelExLang.Controls.Add(_rbLangJa);
            panelExLang.Controls.Add(_rbLangZhTw);
            panelExLang.Controls.Add(_rbLangZhCn);
            panelExLang.Controls.Add(_rbLangEn);

            Label labelPrinter = new Label
            {
                Location = new Point(20, 102),
                Size = new Size(156, 40),
                ForeColor = Color.WhiteSmoke,
                Font = new Font("メイリオ", 13F, FontStyle.Bold),
                Text = "プリンター：",
                TextAlign = ContentAlignment.MiddleRight
            };
            _cmbReceiptPrinter = new ComboBox
            {
                Location = new Point(180, 104),
                Size = new Size(526, 38),
                DropDownStyle = ComboBoxStyle.DropDownList,
                Font = new Font("メイリオ", 12F, FontStyle.Bold)
            };
            _btnTestPrint = new ButtonEx
            {
                Text = "テスト印刷",
                Location = new Point(720, 100),
                Size = new Size(176, 44),
                BackColor = Color.FromArgb(46, 134, 92),
                ForeColor = Color.WhiteSmoke,
                Font = new Font("メイリオ", 12F, FontStyle.Bold),
                Cursor = Cursors.Hand,
                UseVisualStyleBackColor = false
            };
            // Saves the current combo choice first, so the test slip goes to the printer on
            // screen; this writes the printer setting at once, even if the form is later closed
            // with Cancel. An empty target means the slip was only rendered as a preview. When
            // PrintTestSlip returns false, nothing is shown here.
            _btnTestPrint.Click += (s, ev) =>
            {
                SaveSelectedPrinterSetting();
                string target;
                if (ReceiptDirectPrinter.PrintTestSlip(out target))
                {
                    string t = string.IsNullOrEmpty(target) ? "プレビュー（PNG表示）" : target;
                    FormMessageBox.Show("テスト印刷を実行しました。\n出力先：" + t, MessageBoxIcon.Asterisk);
                }
            };
            panelExLang.Controls.Add(labelPrinter);
            panelExLang.Controls.Add(_cmbReceiptPrinter);
            panelExLang.Controls.Add(_btnTestPrint);

            _lblPrinterStatus = new Label
            {
                Location = new Point(20, 148),
                Size = new Size(876, 24),
                ForeColor = Color.LightYellow,
                Font = new Font("メイリオ", 9.5F, FontStyle.Bold),
                TextAlign = ContentAlignment.MiddleLeft
            };
            panelExLang.Controls.Add(_lblPrinterStatus);
            // Called only after _lblPrinterStatus exists, because PopulatePrinterCombo writes the
            // detection status into that label.
            PopulatePrinterCombo();

            // If the stored language matches none of the four values, no radio is checked;
            // WriteData then falls back to Japanese.
            AppLanguage current = AppLocalizer.LoadFromDatabase();
            _rbLangJa.Checked = current == AppLanguage.Ja;
            _rbLangZhTw.Checked = current == AppLanguage.ZhTw;
            _rbLangZhCn.Checked = current == AppLanguage.ZhCn;
            _rbLangEn.Checked = current == AppLanguage.En;
            Controls.Add(panelExLang);

            PanelEx panelExLicense = new PanelEx
            {
                BackColor = Color.FromArgb(24, 34, 54),
                Location = new Point(28, 1132),
                Name = "panelExLicenseBar",
                Size = new Size(1300, 86)
            };
            _lblLicenseSummary = new Label
            {
                Location = new Point(14, 10),
                Size = new Size(392, 66),
                ForeColor = Color.FromArgb(245, 215, 145),
                Font = new Font("メイリオ", 10F, FontStyle.Bold),
                TextAlign = ContentAlignment.MiddleLeft
            };

            ButtonEx btnCampaign = new ButtonEx
            {
                Text = "キャンペーン・クーポン",
                Location = new Point(412, 16),
                Size = new Size(222, 54),
                BackColor = Color.FromArgb(180, 83, 9),
                ForeColor = Color.WhiteSmoke,
                CornerRadius = 16,
                Font = new Font("メイリオ", 11.5F, FontStyle.Bold),
                Cursor = Cursors.Hand,
                UseVisualStyleBackColor = false
            };
            // Each shortcut opens its dialog modally, owned by this form, and disposes it through
            // using once it closes.
            btnCampaign.Click += (s, ev) =>
            {
                using (FormCampaign dlg = new FormCampaign()) { dlg.ShowDialog(this); }
            };
            ButtonEx btnBackup = new ButtonEx
            {
                Text = "DBバックアップ・復元",
                Location = new Point(642, 16),
                Size = new Size(214, 54),
                BackColor = Color.FromArgb(30, 126, 78),
                ForeColor = Color.WhiteSmoke,
                CornerRadius = 16,
                Font = new Font("メイリオ", 11.5F, FontStyle.Bold),
                Cursor = Cursors.Hand,
                UseVisualStyleBackColor = false
            };
            btnBackup.Click += (s, ev) =>
            {
                using (FormBackupRestore dlg = new FormBackupRestore()) { dlg.ShowDialog(this); }
            };

            _btnLicenseManage = new ButtonEx
            {
                Text = "ライセンス認証",
                Location = new Point(864, 16),
                Size = new Size(202, 54),
                BackColor = Color.FromArgb(197, 160, 89),
                ForeColor = Color.FromArgb(15, 23, 42),
                CornerRadius = 16,
                Font = new Font("メイリオ", 11.5F, FontStyle.Bold),
                Cursor = Cursors.Hand,
                UseVisualStyleBackColor = false
            };
            // After the licence dialog closes, this bar is refreshed, and so is the licence banner
            // of every FormPos still open and not disposed, so an activation shows everywhere
            // without a restart.
            _btnLicenseManage.Click += (s, ev) =>
            {
                using (FormLicense dlg = new FormLicense(false, false))
                {
                    dlg.ShowDialog(this);
                }
                RefreshLicenseBarText();
                foreach (Form open in Application.OpenForms)
                {
                    FormPos pos = open as FormPos;
                    if (pos != null && !pos.IsDisposed) { pos.EnsureAndRefreshLicenseBanner(); }
                }
            };
            ButtonEx btnUpdate = new ButtonEx
            {
                Text = "アップデート確認",
                Location = new Point(1074, 16),
                Size = new Size(212, 54),
                BackColor = Color.FromArgb(37, 99, 235),
                ForeColor = Color.White,
                CornerRadius = 16,
                Font = new Font("メイリオ", 11.5F, FontStyle.Bold),
                Cursor = Cursors.Hand,
                UseVisualStyleBackColor = false
            };
            btnUpdate.Click += (s, ev) =>
            {
                using (FormAppUpdate dlg = new FormAppUpdate())
                {
                    dlg.ShowDialog(this);
                }
            };
            panelExLicense.Controls.Add(_lblLicenseSummary);
            panelExLicense.Controls.Add(btnCampaign);
            panelExLicense.Controls.Add(btnBackup);
            panelExLicense.Controls.Add(_btnLicenseManage);
            panelExLicense.Controls.Add(btnUpdate);
            Controls.Add(panelExLicense);

            RefreshLicenseBarText();
            // AppLocalizer.LanguageChanged is static, so the handler is removed on FormClosed;
            // otherwise the event would keep this form referenced after it closes. The IsDisposed
            // check guards against a language change firing while the form is being torn down.
            EventHandler onLangChanged = (s, ev) =>
            {
                if (!IsDisposed) { RefreshLicenseBarText(); }
            };
            AppLocalizer.LanguageChanged += onLangChanged;
            FormClosed += (s, ev) => { AppLocalizer.LanguageChanged -= onLangChanged; };
        }

        /// <summary>
        /// 端末ID・バージョン・ライセンス状態をバーに再描画する（言語に応じてフォント切替）。
        /// </summary>
        private void RefreshLicenseBarText()
        {
            // Two lines are written into the label: version and licence summary, then the device
            // ID with a caption in the current language. The font family is switched per language
            // so the text renders in a face that suits its script.
            if (_lblLicenseSummary == null) { return; }
            LicenseStatus st = LicenseManager.Evaluate();
            string version = UpdateManager.GetCurrentVersion();
            AppLanguage language = AppLocalizer.CurrentLanguage;
            string fontFamily = AppLocalizer.GetFontFamilyName(language);
            _lblLicenseSummary.Font = new Font(fontFamily, 10.5F, FontStyle.Bold);
            if (language == AppLanguage.ZhTw)
            {
                _lblLicenseSummary.Text = "v" + version + " | " + st.GetShortSummary() + "\r\n裝置ID：" + st.DeviceId;
                return;
            }
            if (language == AppLanguage.ZhCn)
            {
                _lblLicenseSummary.Text = "v" + version + " | " + st.GetShortSummary() + "\r\n设备ID：" + st.DeviceId;
                return;
            }
            if (language == AppLanguage.En)
            {
                _lblLicenseSummary.Text = "v" + version + " | " + st.GetShortSummary() + "\r\nDevice ID: " + st.DeviceId;
                return;
            }
            // Japanese is the fallback for every language value not tested above.
            _lblLicenseSummary.Text = "v" + version + " | " + st.GetShortSummary() + "\r\n端末ID：" + st.DeviceId;
        }

        /// <summary>
        /// 端末にインストールされているプリンターを ComboBox に列挙する。
        /// </summary>
        private void PopulatePrinterCombo()
        {
            // Entries are ordered as: auto-detect first (Value empty), then each installed printer
            // by name, then the preview-only sentinel last. Because auto-detect is index 0, it is
            // also the choice whenever the saved value matches no entry.
            if (_cmbReceiptPrinter == null) { return; }
            _cmbReceiptPrinter.Items.Clear();
            _cmbReceiptPrinter.Items.Add(new PrinterComboOption { Value = "", Label = "自動検出（レシート機 → 既定プリンター）" });

            bool fromRegistry;
            string regError;
            List<string> installed = ReceiptDirectPrinter.GetInstalledPrinterNames(out fromRegistry, out regError);
            foreach (string name in installed)
            {
                _cmbReceiptPrinter.Items.Add(new PrinterComboOption { Value = name, Label = name });
            }
            _cmbReceiptPrinter.Items.Add(new PrinterComboOption { Value = "__PREVIEW_ONLY__", Label = "プレビューのみ（PNG表示）" });

            // The saved name is matched case-insensitively. For example, a saved "RECEIPT-A" still
            // selects an installed "Receipt-A"; a printer that has since been removed matches
            // nothing and leaves index 0 selected.
            string saved = ReceiptPrinterSetting.Load();
            int selectIndex = 0;
            for (int i = 0; i < _cmbReceiptPrinter.Items.Count; i++)
            {
                PrinterComboOption opt = _cmbReceiptPrinter.Items[i] as PrinterComboOption;
                if (opt != null && string.Equals(opt.Value, saved, StringComparison.OrdinalIgnoreCase))
                {
                    selectIndex = i;
                    break;
                }
            }
            _cmbReceiptPrinter.SelectedIndex = selectIndex;

            if (_lblPrinterStatus != null)
            {
                // When the printer list came from the registry fallback, a warning is shown
                // instead of the current target. Otherwise the status shows the printer that
                // ReceiptDirectPrinter resolves to, or "preview" when that name is empty, plus the
                // count of printers found.
                if (fromRegistry)
                {
                    _lblPrinterStatus.ForeColor = Color.Gold;
                    _lblPrinterStatus.Text = "※ Print Spooler 未応答のためレジストリから検出（印刷不可時は services.msc で Print Spooler を開始）";
                }
                else
                {
                    string current = ReceiptDirectPrinter.GetReceiptPrinterName();
                    _lblPrinterStatus.ForeColor = Color.WhiteSmoke;
                    _lblPrinterStatus.Text = string.IsNullOrEmpty(current)
                        ? "現在の出力先：プレビュー（PNG表示）"
                        : string.Format("現在の出力先：{0}（検出プリンター：{1}台）", current, installed.Count);
                }
            }
        }

        private void SaveSelectedPrinterSetting()
        {
            // Stores the Value of the selected entry, not its label; when nothing is selected, or
            // the combo was never built, nothing is written.
            PrinterComboOption opt = _cmbReceiptPrinter?.SelectedItem as PrinterComboOption;
            if (opt != null)
            {
                ReceiptPrinterSetting.Save(opt.Value);
            }
        }

        /// <summary>
        /// Each M_SHOP_SETTING row carries an on/off flag in USE. Row 91 adds counter and table
        /// flags in USE1 and USE2, and rows 94 and 95 keep a checkbox in CONDITIONS. A USE value
        /// other than 0 or 1 leaves both radios unchecked, and a later save then writes 0.
        /// </summary>
        private void ReadData()
        {
            string sql = "SELECT * FROM M_SHOP_SETTING WHERE ID BETWEEN 91 AND 96 ORDER BY ID";

            using (DataTable dt = DataAccess.Select(sql))
            {
                foreach (DataRow dr in dt.Rows)
                {
                    int id = dr["ID"].ToString().ToInt32();
                    int use = dr["USE"].ToString().ToInt32();

                    switch (id)
                    {
                        case 91:
                            // テーブルチャージ
                            RadioButtonEx_TableChargeOff.Checked = use.Equals(0);
                            RadioButtonEx_TableChargeOn.Checked = use.Equals(1);
                            CheckBoxEx_Counter.Checked = dr["USE1"].ToString().ToInt32().Equals(1);
                            CheckBoxEx_Table.Checked = dr["USE2"].ToString().ToInt32().Equals(1);

                            break;

                        case 92:
                            // お通し
                            RadioButtonEx_AppetizerOff.Checked = use.Equals(0);
                            RadioButtonEx_AppetizerOn.Checked = use.Equals(1);

                            break;

                        case 93:
                            // サービス料金
                            RadioButtonEx_ServiceFeeOff.Checked = use.Equals(0);
                            RadioButtonEx_ServiceFeeOn.Checked = use.Equals(1);
                            break;

                        case 94:
                            // 時間料金はサービス料から除外
                            CheckBoxEx_HourlyRateOption.Checked = dr["CONDITIONS"].ToString().ToInt32().Equals(1);

                            break;

                        case 95:
                            // カード決済手数料
                            RadioButtonEx_PaymentFeeOff.Checked = use.Equals(0);
                            RadioButtonEx_PaymentFeeOn.Checked = use.Equals(1);
                            CheckBoxEx_PaymentFeeOption.Checked = dr["CONDITIONS"].ToString().ToInt32().Equals(1);
                            break;

                        case 96:
                            // 配達
                            RadioButtonEx_DeliveryOff.Checked = use.Equals(0);
                            RadioButtonEx_DeliveryOn.Checked = use.Equals(1);
                            break;
                    }
                }
            }

            // Amounts are keyed by FEE_TYPE_ID (the same 91–96 as the setting rows) and
            // FEE_SUB_ID. Type 91 has two subs, 1 for counter and 2 for table, while type 94 has
            // no amount and is never matched. Unknown pairs are skipped.
            string feeSql = "SELECT * FROM M_SYSTEM_FEE WHERE FEE_TYPE_ID BETWEEN 91 AND 96 ORDER BY FEE_TYPE_ID, FEE_SUB_ID";
            using (DataTable dtFee = DataAccess.Select(feeSql))
            {
                foreach (DataRow dr in dtFee.Rows)
                {
                    int feeType = dr["FEE_TYPE_ID"].ToString().ToInt32();
                    int feeSub = dr["FEE_SUB_ID"].ToString().ToInt32();
                    int price = dr["PRICE"].ToString().ToInt32();

                    if (feeType == 91 && feeSub == 1)
                    {
                        // Stored prices are clamped to each box's range, because
                        // NumericUpDown.Value throws when set outside Minimum..Maximum. For
                        // example, 15000 in the counter row shows as 10000, the designer maximum.
                        // The service and payment boxes keep the control's default range of
                        // 0..100, so a stored 150 shows as 100.
                        NumericUpDown_Counter.Value = ClampToNumeric(NumericUpDown_Counter, price);
                    }
                    else if (feeType == 91 && feeSub == 2)
                    {
                        NumericUpDown_Table.Value = ClampToNumeric(NumericUpDown_Table, price);
                    }
                    else if (feeType == 92 && feeSub == 1)
                    {
                        NumericUpDown_Appetizer.Value = ClampToNumeric(NumericUpDown_Appetizer, price);
                    }
                    else if (feeType == 93 && feeSub == 1)
                    {
                        NumericUpDown_ServiceFee.Value = ClampToNumeric(NumericUpDown_ServiceFee, price);
                    }
                    else if (feeType == 95 && feeSub == 1)
                    {
                        NumericUpDown_PaymentFee.Value = ClampToNumeric(NumericUpDown_PaymentFee, price);
                    }
                    else if (feeType == 96 && feeSub == 1)
                    {
                        NumericUpDown_Delivery.Value = ClampToNumeric(NumericUpDown_Delivery, price);
                    }
                }
            }

            // The keyboard, commission and reminder settings come from their own setting classes,
            // not from the tables above. Each pair of radios is set both ways so the designer's
            // defaults (On, rate, rate, On) are overridden.
            bool touchKeyboard = TouchKeyboard.LoadSetting();
            RadioButtonEx_TouchKeyboardOn.Checked = touchKeyboard;
            RadioButtonEx_TouchKeyboardOff.Checked = !touchKeyboard;

            // キャストバックモード
            BackCalcSetting backSetting = BackCalcSetting.Load();
            RadioButtonEx_DrinkBackFlat.Checked = backSetting.DrinkIsFlat;
            RadioButtonEx_DrinkBackRate.Checked = !backSetting.DrinkIsFlat;
            // The drink and bottle radios sit in separate sub-panels, so they form two independent
            // groups and one choice does not clear the other.
            RadioButtonEx_BottleBackFlat.Checked = backSetting.BottleIsFlat;
            RadioButtonEx_BottleBackRate.Checked = !backSetting.BottleIsFlat;

            // 終了10分前 自動ご案内
            bool timeGuide = TimeGuideSetting.Load();
            RadioButtonEx_TimeGuideOn.Checked = timeGuide;
            RadioButtonEx_TimeGuideOff.Checked = !timeGuide;
        }

        /// <summary>
        /// Returns val limited to the control's Minimum..Maximum; a value already in range passes
        /// through unchanged, such as 500 in 0..10000.
        /// </summary>
        private static decimal ClampToNumeric(NumericUpDown ctrl, decimal val)
        {
            if (val < ctrl.Minimum) { return ctrl.Minimum; }
            if (val > ctrl.Maximum) { return ctrl.Maximum; }
            return val;
        }

        /// <summary>
        /// Rows are updated in a fixed order: the six M_SHOP_SETTING rows, then the six
        /// M_SYSTEM_FEE prices, then the setting classes, the printer and, last, the language,
        /// whose change re-localizes every open form. Each statement runs separately through
        /// DataAccess.Execute.
        /// </summary>
        private void WriteData()
        {
            System.Text.StringBuilder sql = new System.Text.StringBuilder();
            System.Collections.Generic.List<System.Data.SQLite.SQLiteParameter> sp = new System.Collections.Generic.List<System.Data.SQLite.SQLiteParameter>();
            sql.AppendLine("UPDATE M_SHOP_SETTING");
            sql.AppendLine("SET");
            sql.AppendLine("USE = @USE,");
            sql.AppendLine("USE1 = @USE1,");
            sql.AppendLine("USE2 = @USE2,");
            sql.AppendLine("USE3 = @USE3,");
            sql.AppendLine("VALUE1_FROM = @VALUE1_FROM,");
            sql.AppendLine("VALUE1_TO = @VALUE1_TO,");
            sql.AppendLine("VALUE2_FROM = @VALUE2_FROM,");
            sql.AppendLine("VALUE2_TO = @VALUE2_TO,");
            sql.AppendLine("VALUE3_FROM = @VALUE3_FROM,");
            sql.AppendLine("VALUE3_TO = @VALUE3_TO,");
            sql.AppendLine("CONDITIONS = @CONDITIONS");
            // A single UPDATE with every column bound is reused for all six IDs. Columns a row
            // does not use are set to NULL, so any value stored there is cleared. An UPDATE only
            // changes rows that already exist: a missing ID updates nothing.
            sql.AppendLine("WHERE ID = @ID");

            for (int index = 91; index <= 96; index++)
            {
                // The parameter list is cleared each pass so one ID's values never carry into the
                // next statement.
                sp.Clear();
                switch (index)
                {
                    case 91:
                        // テーブルチャージ
                        sp.Add(DataAccess.CreateParameter("@ID", index));
                        sp.Add(DataAccess.CreateParameter("@USE", RadioButtonEx_TableChargeOn.Checked ? 1 : 0));
                        sp.Add(DataAccess.CreateParameter("@USE1", CheckBoxEx_Counter.Checked ? 1 : 0));
                        sp.Add(DataAccess.CreateParameter("@USE2", CheckBoxEx_Table.Checked ? 1 : 0));
                        sp.Add(DataAccess.CreateParameter("@USE3", DBNull.Value));
                        sp.Add(DataAccess.CreateParameter("@VALUE1_FROM", DBNull.Value));
                        sp.Add(DataAccess.CreateParameter("@VALUE1_TO", DBNull.Value));
                        sp.Add(DataAccess.CreateParameter("@VALUE2_FROM", DBNull.Value));
                        sp.Add(DataAccess.CreateParameter("@VALUE2_TO", DBNull.Value));
                        sp.Add(DataAccess.CreateParameter("@VALUE3_FROM", DBNull.Value));
                        sp.Add(DataAccess.CreateParameter("@VALUE3_TO", DBNull.Value));
                        sp.Add(DataAccess.CreateParameter("@CONDITIONS", DBNull.Value));

                        break;

                    case 92:
                        // お通し
                        sp.Add(DataAccess.CreateParameter("@ID", index));
                        sp.Add(DataAccess.CreateParameter("@USE", RadioButtonEx_AppetizerOn.Checked ? 1 : 0));
                        sp.Add(DataAccess.CreateParameter("@USE1", DBNull.Value));
                        sp.Add(DataAccess.CreateParameter("@USE2", DBNull.Value));
                        sp.Add(DataAccess.CreateParameter("@USE3", DBNull.Value));
                        sp.Add(DataAccess.CreateParameter("@VALUE1_FROM", DBNull.Value));
                        sp.Add(DataAccess.CreateParameter("@VALUE1_TO", DBNull.Value));
                        sp.Add(DataAccess.CreateParameter("@VALUE2_FROM", DBNull.Value));
                        sp.Add(DataAccess.CreateParameter("@VALUE2_TO", DBNull.Value));
                        sp.Add(DataAccess.CreateParameter("@VALUE3_FROM", DBNull.Value));
                        sp.Add(DataAccess.CreateParameter("@VALUE3_TO", DBNull.Value));
                        sp.Add(DataAccess.CreateParameter("@CONDITIONS", DBNull.Value));
                        break;

                    case 93:
                        // サービス料金
                        sp.Add(DataAccess.CreateParameter("@ID", index));
                        sp.Add(DataAccess.CreateParameter("@USE", RadioButtonEx_ServiceFeeOn.Checked ? 1 : 0));
                        sp.Add(DataAccess.CreateParameter("@USE1", DBNull.Value));
                        sp.Add(DataAccess.CreateParameter("@USE2", DBNull.Value));
                        sp.Add(DataAccess.CreateParameter("@USE3", DBNull.Value));
                        sp.Add(DataAccess.CreateParameter("@VALUE1_FROM", DBNull.Value));
                        sp.Add(DataAccess.CreateParameter("@VALUE1_TO", DBNull.Value));
                        sp.Add(DataAccess.CreateParameter("@VALUE2_FROM", DBNull.Value));
                        sp.Add(DataAccess.CreateParameter("@VALUE2_TO", DBNull.Value));
                        sp.Add(DataAccess.CreateParameter("@VALUE3_FROM", DBNull.Value));
                        sp.Add(DataAccess.CreateParameter("@VALUE3_TO", DBNull.Value));
                        sp.Add(DataAccess.CreateParameter("@CONDITIONS", DBNull.Value));
                        break;

                    case 94:
                        // 時間料金はサービス料から除外
                        sp.Add(DataAccess.CreateParameter("@ID", index));
                        // Row 94 keeps its state only in CONDITIONS; USE is always written as 0.
                        sp.Add(DataAccess.CreateParameter("@USE", 0));
                        sp.Add(DataAccess.CreateParameter("@USE1", DBNull.Value));
                        sp.Add(DataAccess.CreateParameter("@USE2", DBNull.Value));
                        sp.Add(DataAccess.CreateParameter("@USE3", DBNull.Value));
                        sp.Add(DataAccess.CreateParameter("@VALUE1_FROM", DBNull.Value));
                        sp.Add(DataAccess.CreateParameter("@VALUE1_TO", DBNull.Value));
                        sp.Add(DataAccess.CreateParameter("@VALUE2_FROM", DBNull.Value));
                        sp.Add(DataAccess.CreateParameter("@VALUE2_TO", DBNull.Value));
                        sp.Add(DataAccess.CreateParameter("@VALUE3_FROM", DBNull.Value));
                        sp.Add(DataAccess.CreateParameter("@VALUE3_TO", DBNull.Value));
                        sp.Add(DataAccess.CreateParameter("@CONDITIONS", CheckBoxEx_HourlyRateOption.Checked ? 1 : 0));
                        break;

                    case 95:
                        // カード決済手数料
                        sp.Add(DataAccess.CreateParameter("@ID", index));
                        sp.Add(DataAccess.CreateParameter("@USE", RadioButtonEx_PaymentFeeOn.Checked ? 1 : 0));
                        sp.Add(DataAccess.CreateParameter("@USE1", DBNull.Value));
                        sp.Add(DataAccess.CreateParameter("@USE2", DBNull.Value));
                        sp.Add(DataAccess.CreateParameter("@USE3", DBNull.Value));
                        sp.Add(DataAccess.CreateParameter("@VALUE1_FROM", DBNull.Value));
                        sp.Add(DataAccess.CreateParameter("@VALUE1_TO", DBNull.Value));
                        sp.Add(DataAccess.CreateParameter("@VALUE2_FROM", DBNull.Value));
                        sp.Add(DataAccess.CreateParameter("@VALUE2_TO", DBNull.Value));
                        sp.Add(DataAccess.CreateParameter("@VALUE3_FROM", DBNull.Value));
                        sp.Add(DataAccess.CreateParameter("@VALUE3_TO", DBNull.Value));
                        sp.Add(DataAccess.CreateParameter("@CONDITIONS", CheckBoxEx_PaymentFeeOption.Checked ? 1 : 0));
                        break;

                    case 96:
                        sp.Add(DataAccess.CreateParameter("@ID", index));
                        sp.Add(DataAccess.CreateParameter("@USE", RadioButtonEx_DeliveryOn.Checked ? 1 : 0));
                        sp.Add(DataAccess.CreateParameter("@USE1", DBNull.Value));
                        sp.Add(DataAccess.CreateParameter("@USE2", DBNull.Value));
                        sp.Add(DataAccess.CreateParameter("@USE3", DBNull.Value));
                        sp.Add(DataAccess.CreateParameter("@VALUE1_FROM", DBNull.Value));
                        sp.Add(DataAccess.CreateParameter("@VALUE1_TO", DBNull.Value));
                        sp.Add(DataAccess.CreateParameter("@VALUE2_FROM", DBNull.Value));
                        sp.Add(DataAccess.CreateParameter("@VALUE2_TO", DBNull.Value));
                        sp.Add(DataAccess.CreateParameter("@VALUE3_FROM", DBNull.Value));
                        sp.Add(DataAccess.CreateParameter("@VALUE3_TO", DBNull.Value));
                        sp.Add(DataAccess.CreateParameter("@CONDITIONS", DBNull.Value));
                        break;
                }

                DataAccess.Execute(sql.ToString(), sp);
            }

            // 数値項目は M_SYSTEM_FEE に保存
            UpdateSystemFee(91, 1, NumericUpDown_Counter.Value);
            UpdateSystemFee(91, 2, NumericUpDown_Table.Value);
            UpdateSystemFee(92, 1, NumericUpDown_Appetizer.Value);
            UpdateSystemFee(93, 1, NumericUpDown_ServiceFee.Value);
            UpdateSystemFee(95, 1, NumericUpDown_PaymentFee.Value);
            UpdateSystemFee(96, 1, NumericUpDown_Delivery.Value);

            TouchKeyboard.SaveSetting(RadioButtonEx_TouchKeyboardOn.Checked);
            BackCalcSetting.Save(RadioButtonEx_DrinkBackFlat.Checked, RadioButtonEx_BottleBackFlat.Checked);
            TimeGuideSetting.Save(RadioButtonEx_TimeGuideOn.Checked);
            // The exemption radios are built at runtime, so they are checked for null before
            // saving; the printer choice is saved again here, which also covers a save made
            // without a test print.
            if (_rbFemaleExemptOn != null)
            {
                FemaleHourlyExemptSetting.Save(_rbFemaleExemptOn.Checked);
            }
            SaveSelectedPrinterSetting();

            // Defaults to Japanese and is overridden by the first checked language radio, so
            // having none checked stores Japanese.
            AppLanguage language = AppLanguage.Ja;
            if (_rbLangZhTw != null && _rbLangZhTw.Checked) { language = AppLanguage.ZhTw; }
            else if (_rbLangZhCn != null && _rbLangZhCn.Checked) { language = AppLanguage.ZhCn; }
            else if (_rbLangEn != null && _rbLangEn.Checked) { language = AppLanguage.En; }
            AppLocalizer.SaveToDatabase(language);
            // Run after the language is stored, so every open form, this one included,
            // re-localizes to the saved language.
            AppLocalizer.ApplyAllOpenForms();
        }

        /// <summary>
        /// The decimal is cast to int before binding, so any fraction is dropped: 1234.9 is stored
        /// as 1234. Only rows that already have the given FEE_TYPE_ID and FEE_SUB_ID are updated.
        /// </summary>
        private void UpdateSystemFee(int feeTypeId, int feeSubId, decimal price)
        {
            string sql = "UPDATE M_SYSTEM_FEE SET PRICE = @PRICE WHERE FEE_TYPE_ID = @FEE_TYPE_ID AND FEE_SUB_ID = @FEE_SUB_ID";
            System.Collections.Generic.List<System.Data.SQLite.SQLiteParameter> sp = new System.Collections.Generic.List<System.Data.SQLite.SQLiteParameter>
            {
                DataAccess.CreateParameter("@PRICE", (int)price),
                DataAccess.CreateParameter("@FEE_TYPE_ID", feeTypeId),
                DataAccess.CreateParameter("@FEE_SUB_ID", feeSubId)
            };
            DataAccess.Execute(sql, sp);
        }

        /// <summary>
        /// One printer combo entry: Value is what ReceiptPrinterSetting stores (a printer name,
        /// empty for auto-detect, or the preview sentinel), and ToString returns Label because the
        /// ComboBox displays an item's ToString.
        /// </summary>
        private class PrinterComboOption
        {
            public string Value { get; set; }
            public string Label { get; set; }

            public override string ToString()
            {
                return Label;
            }
        }
    }
}
