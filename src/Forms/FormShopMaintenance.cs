/*
 * Edits the single shop record and its receipt-footer extras in the master SQLite database, and
 * shows a live preview of the footer while the user types. The constructor builds every control,
 * and the Load event then fills them from M_SHOP, M_SHOP_ADDR and M_SHOP_SNS. Each text box
 * redraws the preview on TextChanged and opens or closes the touch keyboard on Enter and Leave.
 * Saving validates the input, asks for confirmation and passes the trimmed values to
 * SaveShopDataCore, which upserts all three tables inside one transaction. The shop ID read at
 * load time is the key the save writes under, so loading must run before saving.
 */
using System;
using System.Data;
using System.Drawing;
using System.Text;
using System.Windows.Forms;
using ObtaFen.Net.Classes;
using ObtaFen.Net.Controls;

namespace ObtaFen.Net.Forms
{
    /// <summary>
    /// 店舗情報の保存・更新フォーム
    /// M_SHOP / M_SHOP_ADDR / M_SHOP_SNS テーブルを操作します。
    /// 住所・Instagram URL はレシート下部の印字（フッター）に使用されます。
    /// </summary>
    public class FormShopMaintenance : Form
    {
        /// <summary>
        /// Shows the shop ID that will be written on save; it is display only and cannot be edited.
        /// </summary>
        private Label _labelShopId;
        /// <summary>
        /// All text boxes are filled by LoadShopData, read on every keystroke by
        /// UpdateReceiptPreview, and read again by SaveShopData.
        /// </summary>
        private TextBox _textBoxName, _textBoxTel, _textBoxMail;
        private TextBox _textBoxOpenTime, _textBoxCloseTime, _textBoxFoundingDate, _textBoxInvoice;
        private TextBox _textBoxAddr1, _textBoxAddr2, _textBoxInstagram;
        /// <summary>
        /// The preview label is created after every text box the preview reads, so a non-null label
        /// means all of them exist.
        /// </summary>
        private Label _labelPreview;

        /// <summary>
        /// Starts at 1 so that saving against an empty M_SHOP inserts row 1; LoadShopData replaces
        /// it with the first stored ID.
        /// </summary>
        private int _shopId = 1;

        public FormShopMaintenance()
        {
            // Controls are created here, but their data is not loaded until the Load event fires,
            // once the window handle exists.
            BuildUi();
            Functions.RoundedCornersForm(this);
            // Localization runs after the data load, on the controls as they stand once loading
            // has finished.
            Load += (s, e) => { LoadShopData(); AppLocalizer.Apply(this); };
            // Closes the touch keyboard however the form is dismissed, not only through the back
            // button.
            FormClosing += (s, e) => TouchKeyboard.Close();
        }

        protected override CreateParams CreateParams
        {
            get
            {
                return base.CreateParams;
            }
        }

        /// <summary>画面を構築します。</summary>
        private void BuildUi()
        {
            // Scaling is turned off, so the fixed pixel coordinates below are used exactly as
            // written on a 1918 by 1278 client area.
            this.AutoScaleMode = AutoScaleMode.None;
            this.BackColor = Color.FromArgb(173, 164, 156);
            this.ClientSize = new Size(1918, 1278);
            this.ControlBox = false;
            this.FormBorderStyle = FormBorderStyle.FixedSingle;
            this.ShowInTaskbar = false;
            this.StartPosition = FormStartPosition.CenterScreen;
            this.Font = new Font("メイリオ", 13F);

            var labelTitle = new Label
            {
                Dock = DockStyle.Top,
                Height = 46,
                BackColor = Color.Black,
                ForeColor = Color.WhiteSmoke,
                Font = new Font("メイリオ", 16F, FontStyle.Bold),
                Text = "  店舗情報メンテナンス",
                TextAlign = ContentAlignment.MiddleLeft
            };
            this.Controls.Add(labelTitle);

            var labelDesc = new Label
            {
                Location = new Point(32, 74),
                Size = new Size(1856, 44),
                Font = new Font("メイリオ", 14.5F, FontStyle.Bold),
                ForeColor = Color.Black,
                Text = "店舗の基本情報・住所・インボイス登録番号・Instagram URL（レシート印字用）を編集します。",
                TextAlign = ContentAlignment.MiddleLeft
            };
            this.Controls.Add(labelDesc);

            // ===== 左カラム：基本情報 =====
            var panelLeft = new Panel
            {
                BackColor = Color.FromArgb(147, 131, 120),
                Location = new Point(32, 152),
                Size = new Size(912, 974)
            };
            panelLeft.Controls.Add(CreateSectionHeader("基本情報（M_SHOP）", 912));

            // Rows start at 78 so they sit below the 48-pixel section header docked at the top of
            // the panel.
            int y = 78;
            const int rowHeight = 96;

            AddCaption(panelLeft, "店舗ID：", y);
            _labelShopId = new Label
            {
                Location = new Point(254, y),
                Size = new Size(220, 44),
                Font = new Font("メイリオ", 16F, FontStyle.Bold),
                ForeColor = Color.White,
                Text = "1",
                TextAlign = ContentAlignment.MiddleLeft
            };
            panelLeft.Controls.Add(_labelShopId);

            // The shop ID row is shorter (74) because it holds a label, not an input; the rows
            // that follow step by rowHeight.
            y += 74;
            AddCaption(panelLeft, "店舗名 *：", y);
            _textBoxName = AddInputTextBox(panelLeft, y, 610, 60);

            y += rowHeight;
            AddCaption(panelLeft, "電話番号 *：", y);
            _textBoxTel = AddInputTextBox(panelLeft, y, 420, 30);

            y += rowHeight;
            AddCaption(panelLeft, "メール：", y);
            _textBoxMail = AddInputTextBox(panelLeft, y, 610, 100);

            y += rowHeight;
            AddCaption(panelLeft, "営業時間：", y);
            _textBoxOpenTime = AddInputTextBox(panelLeft, y, 160, 10);
            _textBoxOpenTime.TextAlign = HorizontalAlignment.Center;
            var lbl = new Label
            {
                Location = new Point(422, y),
                Size = new Size(44, 46),
                Font = new Font("メイリオ", 16F, FontStyle.Bold),
                ForeColor = Color.WhiteSmoke,
                Text = "～",
                TextAlign = ContentAlignment.MiddleCenter
            };
            panelLeft.Controls.Add(lbl);
            // Built by hand rather than with AddInputTextBox because it sits beside the opening
            // time at x 474, not at the shared input column 254.
            _textBoxCloseTime = new TextBox
            {
                Location = new Point(474, y),
                Size = new Size(160, 46),
                Font = new Font("メイリオ", 16F, FontStyle.Bold),
                TextAlign = HorizontalAlignment.Center,
                MaxLength = 10
            };
            // Wired like the other inputs so that it also opens the keyboard and refreshes the
            // preview.
            WireTextBoxEvents(_textBoxCloseTime);
            panelLeft.Controls.Add(_textBoxCloseTime);
            var labelHourExample = new Label
            {
                Location = new Point(254, y + 50),
                Size = new Size(620, 30),
                Font = new Font("メイリオ", 11F, FontStyle.Bold),
                ForeColor = Color.LightYellow,
                Text = "※「20:00」「5:00」形式で入力（開店時刻は営業日の自動切替に使用）"
            };
            panelLeft.Controls.Add(labelHourExample);

            // The extra 16 pixels make room for the hint label at y + 50, which is 30 high. With
            // the hours row at y = 440, the hint ends at 520 and the founding-date row starts at
            // 552.
            y += rowHeight + 16;
            AddCaption(panelLeft, "開業日：", y);
            _textBoxFoundingDate = AddInputTextBox(panelLeft, y, 300, 20);
            var labelFoundingDateExample = new Label
            {
                Location = new Point(564, y + 4),
                Size = new Size(280, 38),
                Font = new Font("メイリオ", 11.5F, FontStyle.Bold),
                ForeColor = Color.WhiteSmoke,
                Text = "例：2024/04/01",
                TextAlign = ContentAlignment.MiddleLeft
            };
            panelLeft.Controls.Add(labelFoundingDateExample);

            y += rowHeight;
            AddCaption(panelLeft, "インボイス番号：", y);
            _textBoxInvoice = AddInputTextBox(panelLeft, y, 460, 30);
            var lblInvoiceEx = new Label
            {
                Location = new Point(254, y + 50),
                Size = new Size(620, 30),
                Font = new Font("メイリオ", 11F, FontStyle.Bold),
                ForeColor = Color.LightYellow,
                Text = "※例：T1234567890123（入力すると領収書に「登録番号：…」を印字）"
            };
            panelLeft.Controls.Add(lblInvoiceEx);

            this.Controls.Add(panelLeft);

            // ===== 右カラム：住所・SNS とレシートプレビュー =====
            var panelRight = new Panel
            {
                BackColor = Color.FromArgb(147, 131, 120),
                Location = new Point(974, 152),
                Size = new Size(920, 974)
            };
            panelRight.Controls.Add(CreateSectionHeader("住所・SNS・レシートフッタープレビュー", 920));

            // Starts 4 pixels lower than the left column. Instagram lands at y2 = 270, its hint
            // ends at 350, and the preview caption follows at 392.
            int y2 = 82;
            AddCaption(panelRight, "住所 1行目：", y2);
            _textBoxAddr1 = AddInputTextBox(panelRight, y2, 620, 100);

            y2 += 92;
            AddCaption(panelRight, "住所 2行目：", y2);
            _textBoxAddr2 = AddInputTextBox(panelRight, y2, 620, 100);

            y2 += 96;
            AddCaption(panelRight, "Instagram URL：", y2);
            _textBoxInstagram = AddInputTextBox(panelRight, y2, 620, 200);
            var lblInstaEx = new Label
            {
                Location = new Point(254, y2 + 50),
                Size = new Size(620, 30),
                Font = new Font("メイリオ", 11F, FontStyle.Bold),
                ForeColor = Color.LightYellow,
                Text = "※URLを入力するとお買上票・領収書の下部にInstagram QRコードを印字します"
            };
            panelRight.Controls.Add(lblInstaEx);

            var labelPrevCap = new Label
            {
                Location = new Point(36, 392),
                Size = new Size(848, 36),
                Font = new Font("メイリオ", 14F, FontStyle.Bold),
                ForeColor = Color.WhiteSmoke,
                Text = "■ レシート下部 印字イメージ",
                TextAlign = ContentAlignment.MiddleLeft
            };
            panelRight.Controls.Add(labelPrevCap);

            var panelPreview = new Panel
            {
                Location = new Point(136, 438),
                Size = new Size(648, 496),
                BackColor = Color.White,
                BorderStyle = BorderStyle.FixedSingle,
                Padding = new Padding(24)
            };
            // Fills the padded white panel, so its text wraps inside a 600-pixel-wide area that
            // reads like a receipt.
            _labelPreview = new Label
            {
                Dock = DockStyle.Fill,
                Font = new Font("メイリオ", 14.5F, FontStyle.Bold),
                ForeColor = Color.Black,
                BackColor = Color.White,
                TextAlign = ContentAlignment.TopLeft
            };
            panelPreview.Controls.Add(_labelPreview);
            panelRight.Controls.Add(panelPreview);

            this.Controls.Add(panelRight);

            // ===== ボタン =====
            var buttonSave = CreateActionButton("保 存", new Point(1364, 1154), new Size(300, 86), Color.FromArgb(46, 117, 182), 18F);
            // Only the save button leads to SaveShopData; closing the form without it discards the
            // edits.
            buttonSave.Click += (s, e) => SaveShopData();
            this.Controls.Add(buttonSave);

            var buttonBack = CreateActionButton("戻 る", new Point(1688, 1154), new Size(206, 86), Color.DimGray, 16F);
            buttonBack.Click += (s, e) => { TouchKeyboard.Close(); this.Close(); };
            this.Controls.Add(buttonBack);
        }

        /// <summary>
        /// Docks to the top of its panel, so it is always the first 48 pixels, whatever width is
        /// passed in.
        /// </summary>
        private static Label CreateSectionHeader(string text, int width)
        {
            return new Label
            {
                Dock = DockStyle.Top,
                Height = 48,
                BackColor = Color.FromArgb(75, 75, 75),
                ForeColor = Color.WhiteSmoke,
                Font = new Font("メイリオ", 16.5F, FontStyle.Bold),
                Text = text,
                TextAlign = ContentAlignment.MiddleCenter
            };
        }

        /// <summary>
        /// Captions are right-aligned in a 230-wide box ending at x 246, just left of the input
        /// column at 254.
        /// </summary>
        private static void AddCaption(Control parent, string text, int y)
        {
            var lbl = new Label
            {
                Location = new Point(16, y),
                Size = new Size(230, 46),
                Font = new Font("メイリオ", 14.5F, FontStyle.Bold),
                ForeColor = Color.WhiteSmoke,
                Text = text,
                TextAlign = ContentAlignment.MiddleRight
            };
            parent.Controls.Add(lbl);
        }

        /// <summary>
        /// Every input gets the shared column, height and font. The maxLength argument sets the
        /// character limit for each field, for example 60 for the name and 200 for the Instagram
        /// URL.
        /// </summary>
        private TextBox AddInputTextBox(Control parent, int y, int width, int maxLength)
        {
            var tb = new TextBox
            {
                Location = new Point(254, y),
                Size = new Size(width, 46),
                Font = new Font("メイリオ", 15.5F, FontStyle.Bold),
                MaxLength = maxLength
            };
            WireTextBoxEvents(tb);
            parent.Controls.Add(tb);
            return tb;
        }

        private void WireTextBoxEvents(TextBox tb)
        {
            // Opens the touch keyboard when the box gains focus; Leave closes it again, so moving
            // between boxes closes and then reopens it.
            tb.Enter += (s, e) => TouchKeyboard.Open(200);
            tb.Leave += (s, e) => TouchKeyboard.Close();
            // Rebuilds the whole preview on any edit, including the programmatic edits
            // LoadShopData makes while filling the boxes.
            tb.TextChanged += (s, e) => UpdateReceiptPreview();
        }

        private static Button CreateActionButton(string text, Point location, Size size, Color backColor, float fontSize)
        {
            var btn = new ButtonEx
            {
                Text = text,
                Location = location,
                Size = size,
                BackColor = backColor,
                ForeColor = Color.WhiteSmoke,
                FlatStyle = FlatStyle.Flat,
                Font = new Font("メイリオ", fontSize, FontStyle.Bold),
                Cursor = Cursors.Hand,
                UseVisualStyleBackColor = false
            };
            // Removing the flat border leaves only the solid back colour as the button face.
            btn.FlatAppearance.BorderSize = 0;
            return btn;
        }

        /// <summary>
        /// 店舗情報を読み込んで画面に表示します。
        /// </summary>
        public void LoadShopData(string dbname = "")
        {
            // An empty or null argument falls back to the master database, so the Load event reads
            // the same database that SaveShopData writes to.
            string database = string.IsNullOrEmpty(dbname) ? CommonProperties.MasterDatabase : dbname;
            // Runs before any SELECT so that the three tables exist before they are read.
            ItemMasterMigration.EnsureCoreMasterSchema(database);

            // Only the lowest-ID shop row is used; any other rows are ignored.
            DataTable dataTable = DataAccess.Select("SELECT * FROM M_SHOP ORDER BY ID LIMIT 1", database);
            if (dataTable.Rows.Count > 0)
            {
                DataRow row = dataTable.Rows[0];
                // The row's ID is kept as the save key, so a later save updates this row instead
                // of inserting a new one.
                _shopId = row["ID"].ToString().ToInt32();
                if (_shopId <= 0) _shopId = 1; // 安全策
                _labelShopId.Text = _shopId.ToString();
                _textBoxName.Text = row["NAME"]?.ToString() ?? string.Empty;
                _textBoxTel.Text = row["TEL"]?.ToString() ?? string.Empty;
                // Each optional column is read only if the table has it, and a missing column
                // shows as an empty box.
                _textBoxMail.Text = dataTable.Columns.Contains("MAIL") ? row["MAIL"]?.ToString() ?? string.Empty : string.Empty;
                _textBoxOpenTime.Text = dataTable.Columns.Contains("OPEN_TIME") ? row["OPEN_TIME"]?.ToString() ?? string.Empty : string.Empty;
                _textBoxCloseTime.Text = dataTable.Columns.Contains("CLOSE_TIME") ? row["CLOSE_TIME"]?.ToString() ?? string.Empty : string.Empty;
                _textBoxFoundingDate.Text = dataTable.Columns.Contains("FOUNDING_DATE") ? row["FOUNDING_DATE"]?.ToString() ?? string.Empty : string.Empty;
                _textBoxInvoice.Text = dataTable.Columns.Contains("INVOICE") ? row["INVOICE"]?.ToString() ?? string.Empty : string.Empty;
            }
            else
            {
                // With no shop row, ID 1 and the default hours 20:00 to 5:00 are shown. The other
                // boxes keep whatever they held, which is empty on first load.
                _shopId = 1;
                _labelShopId.Text = "1";
                _textBoxOpenTime.Text = "20:00";
                _textBoxCloseTime.Text = "5:00";
            }

            // 住所（M_SHOP_ADDR：ADDR_ID 1～2）
            DataTable addrTable = DataAccess.Select(
                "SELECT ADDR_ID, ADDR_TEXT FROM M_SHOP_ADDR ORDER BY ADDR_ID", database);
            // Both address boxes are cleared first, so an address ID with no row shows as empty.
            _textBoxAddr1.Text = string.Empty;
            _textBoxAddr2.Text = string.Empty;
            // Rows are matched by ADDR_ID: 1 fills the first line, 2 fills the second, and any
            // other ID is ignored. The DELETE_FLG column is not checked, because a flagged row was
            // saved with empty text.
            foreach (DataRow r in addrTable.Rows)
            {
                int addrId = r["ADDR_ID"].ToString().ToInt32();
                if (addrId == 1) _textBoxAddr1.Text = r["ADDR_TEXT"]?.ToString() ?? string.Empty;
                else if (addrId == 2) _textBoxAddr2.Text = r["ADDR_TEXT"]?.ToString() ?? string.Empty;
            }

            // Instagram URL（M_SHOP_SNS：SNS_TYPE = 2）
            string insta = DataAccess.SelectOne(
                "SELECT SNS_TEXT FROM M_SHOP_SNS WHERE SNS_TYPE = 2 ORDER BY SNS_ID LIMIT 1", database);
            // A missing row gives null, which shows as an empty box and leads the preview to
            // report no QR code.
            _textBoxInstagram.Text = insta ?? string.Empty;

            // Called once more at the end so the preview also reflects the address and Instagram
            // fields, whichever fields changed.
            UpdateReceiptPreview();
        }

        /// <summary>
        /// レシート下部に印字されるイメージをプレビュー表示します。
        /// </summary>
        private void UpdateReceiptPreview()
        {
            // Guards against TextChanged firing while BuildUi is still creating controls, before
            // the label exists.
            if (_labelPreview == null) return;

            // Lines are built in receipt order. For example, name "ABC", tel "03-1", addr1 "Tokyo"
            // and an empty invoice give the separator, "ABC", "TEL：03-1" and "Tokyo", then a blank
            // line, then the QR or no-QR line.
            var sb = new StringBuilder();
            sb.AppendLine("------------------------------------");
            sb.AppendLine(string.IsNullOrWhiteSpace(_textBoxName.Text) ? "（店舗名未入力）" : _textBoxName.Text.Trim());
            // The TEL line is always printed, even when the number is empty; only the address and
            // invoice lines are skipped when blank.
            sb.AppendLine("TEL：" + _textBoxTel.Text.Trim());
            if (!string.IsNullOrWhiteSpace(_textBoxAddr1.Text)) sb.AppendLine(_textBoxAddr1.Text.Trim());
            if (!string.IsNullOrWhiteSpace(_textBoxAddr2.Text)) sb.AppendLine(_textBoxAddr2.Text.Trim());
            if (!string.IsNullOrWhiteSpace(_textBoxInvoice.Text)) sb.AppendLine("登録番号：" + _textBoxInvoice.Text.Trim());
            sb.AppendLine();
            // Only whether the URL is present matters; the URL text itself never appears in the
            // preview.
            if (!string.IsNullOrWhiteSpace(_textBoxInstagram.Text))
            {
                sb.AppendLine("      [ ■■■■ Instagram QR ■■■■ ]");
                sb.AppendLine("                 Instagram");
            }
            else
            {
                sb.AppendLine("（Instagram QRコード印字なし）");
            }

            _labelPreview.Text = sb.ToString();
        }

        /// <summary>
        /// 店舗情報を保存（入力チェック・確認・保存）します。
        /// </summary>
        private void SaveShopData()
        {
            // Closes the keyboard first so that it does not cover the message boxes that follow.
            TouchKeyboard.Close();

            // Every value is trimmed once here. The same trimmed strings are validated and saved,
            // so surrounding spaces are never stored.
            string name = _textBoxName.Text.Trim();
            string tel = _textBoxTel.Text.Trim();
            string mail = _textBoxMail.Text.Trim();
            string openTime = _textBoxOpenTime.Text.Trim();
            string closeTime = _textBoxCloseTime.Text.Trim();
            string foundingDate = _textBoxFoundingDate.Text.Trim();
            string invoice = _textBoxInvoice.Text.Trim();
            string addr1 = _textBoxAddr1.Text.Trim();
            string addr2 = _textBoxAddr2.Text.Trim();
            string instaUrl = _textBoxInstagram.Text.Trim();

            // 入力チェック
            if (string.IsNullOrEmpty(name))
            {
                // Name and telephone are the only required fields; each check focuses the failing
                // box and stops before any database work.
                FormMessageBox.Show("店舗名を入力してください。", MessageBoxIcon.Warning);
                _textBoxName.Focus();
                return;
            }
            if (string.IsNullOrEmpty(tel))
            {
                FormMessageBox.Show("電話番号を入力してください。", MessageBoxIcon.Warning);
                _textBoxTel.Focus();
                return;
            }
            // Only the parse result matters; the parsed value in dummyDt is discarded and the
            // original text is what gets saved.
            DateTime dummyDt;
            // An empty time is allowed and is saved as empty. A non-empty time must be accepted by
            // DateTime.TryParse under the current culture, as "20:00" is.
            if (!string.IsNullOrEmpty(openTime) && !DateTime.TryParse(openTime, out dummyDt))
            {
                FormMessageBox.Show("開店時刻は「20:00」のような時刻形式で入力してください。", MessageBoxIcon.Warning);
                _textBoxOpenTime.Focus();
                return;
            }
            if (!string.IsNullOrEmpty(closeTime) && !DateTime.TryParse(closeTime, out dummyDt))
            {
                FormMessageBox.Show("閉店時刻は「5:00」のような時刻形式で入力してください。", MessageBoxIcon.Warning);
                _textBoxCloseTime.Focus();
                return;
            }

            // 保存確認ダイアログ
            if (FormMessageBox.Show("店舗情報を保存します。\nよろしいですか？", MessageBoxIcon.Question) != DialogResult.Yes)
            {
                // Any answer other than Yes leaves every field as entered, so the user can keep
                // editing.
                return;
            }

            // Always writes to the master database, not the optional database that LoadShopData
            // can be given.
            if (SaveShopDataCore(CommonProperties.MasterDatabase,
                _shopId, name, tel, mail, openTime, closeTime, foundingDate, invoice, addr1, addr2, instaUrl))
            {
                FormMessageBox.Show("店舗情報を保存しました。\n次回のレシート印刷等から新しい内容が反映されます。", MessageBoxIcon.Information);
                // DialogResult OK is set only on success, so a caller showing the form modally can
                // tell that a save happened.
                this.DialogResult = DialogResult.OK;
                this.Close();
            }
            else
            {
                FormMessageBox.Show("店舗情報の保存に失敗しました。", MessageBoxIcon.Error);
            }
        }

        /// <summary>
        /// 店舗情報（M_SHOP・M_SHOP_ADDR・M_SHOP_SNS）をトランザクションで保存する共通処理。
        /// </summary>
        public static bool SaveShopDataCore(string dbName, int shopId,
            string name, string tel, string mail, string openTime, string closeTime,
            string foundingDate, string invoice, string addr1, string addr2, string instaUrl)
        {
            // Creates the tables outside the transaction so that the upserts below can assume they
            // exist; the result of ExecuteTransaction becomes the method's return value.
            ItemMasterMigration.EnsureCoreMasterSchema(dbName);
            return DataAccess.ExecuteTransaction((conn, tx) =>
            {
                // --- M_SHOP（INSERT or UPDATE） ---
                string countShopStr = DataAccess.SelectOneInTransaction(conn, tx,
                    "SELECT COUNT(*) FROM M_SHOP WHERE ID = @ID",
                    new System.Collections.Generic.List<System.Data.SQLite.SQLiteParameter>
                    { DataAccess.CreateParameter("@ID", shopId) });
                // Counting inside the transaction means the existence check and the write that
                // follows use the same connection and transaction.
                int countShop = countShopStr.ToInt32();

                var paramsShop = new System.Collections.Generic.List<System.Data.SQLite.SQLiteParameter>
                {
                    DataAccess.CreateParameter("@ID", shopId),
                    DataAccess.CreateParameter("@NAME", name),
                    DataAccess.CreateParameter("@TEL", tel),
                    DataAccess.CreateParameter("@MAIL", mail),
                    DataAccess.CreateParameter("@OPEN_TIME", openTime),
                    DataAccess.CreateParameter("@CLOSE_TIME", closeTime),
                    DataAccess.CreateParameter("@FOUNDING_DATE", foundingDate),
                    DataAccess.CreateParameter("@INVOICE", invoice)
                };

                // Both statements use this single parameter list; UPDATE uses @ID only in its
                // WHERE clause, and INSERT writes it as the key.
                if (countShop > 0)
                {
                    DataAccess.ExecuteInTransaction(conn, tx,
                        "UPDATE M_SHOP SET NAME = @NAME, TEL = @TEL, MAIL = @MAIL, OPEN_TIME = @OPEN_TIME, CLOSE_TIME = @CLOSE_TIME, FOUNDING_DATE = @FOUNDING_DATE, INVOICE = @INVOICE WHERE ID = @ID",
                        paramsShop);
                }
                else
                {
                    DataAccess.ExecuteInTransaction(conn, tx,
                        "INSERT INTO M_SHOP (ID, NAME, TEL, MAIL, OPEN_TIME, CLOSE_TIME, FOUNDING_DATE, INVOICE) VALUES (@ID, @NAME, @TEL, @MAIL, @OPEN_TIME, @CLOSE_TIME, @FOUNDING_DATE, @INVOICE)",
                        paramsShop);
                }

                // --- M_SHOP_ADDR（ADDR_ID 1：住所1行目 / 2：住所2行目。空欄なら削除フラグ=1） ---
                UpsertAddress(conn, tx, shopId, 1, addr1);
                // Address rows are upserted after the shop row, and each address line gets its own
                // fixed ADDR_ID.
                UpsertAddress(conn, tx, shopId, 2, addr2);

                // --- Instagram URL（M_SHOP_SNS：SNS_TYPE = 2） ---
                UpsertInstagram(conn, tx, shopId, instaUrl);
            }, dbName, true);
        }

        /// <summary>M_SHOP_ADDR を INSERT or UPDATE（削除済みの場合は再有効化）</summary>
        private static void UpsertAddress(System.Data.SQLite.SQLiteConnection conn,
            System.Data.SQLite.SQLiteTransaction tx, int shopId, int addrId, string addrText)
        {
            // Checks for a row with this shop ID and address ID to decide between UPDATE and
            // INSERT, so repeated saves never add duplicate rows.
            string countStr = DataAccess.SelectOneInTransaction(conn, tx,
                "SELECT COUNT(*) FROM M_SHOP_ADDR WHERE SHOP_ID = @SHOP_ID AND ADDR_ID = @ADDR_ID",
                new System.Collections.Generic.List<System.Data.SQLite.SQLiteParameter>
                {
                    DataAccess.CreateParameter("@SHOP_ID", shopId),
                    DataAccess.CreateParameter("@ADDR_ID", addrId)
                });
            int count = countStr.ToInt32();

            var p = new System.Collections.Generic.List<System.Data.SQLite.SQLiteParameter>
            {
                DataAccess.CreateParameter("@SHOP_ID", shopId),
                DataAccess.CreateParameter("@ADDR_ID", addrId),
                DataAccess.CreateParameter("@ADDR_TEXT", addrText ?? string.Empty),
                DataAccess.CreateParameter("@DELETE_FLG", string.IsNullOrEmpty(addrText) ? 1 : 0)
            };

            if (count > 0)
            {
                DataAccess.ExecuteInTransaction(conn, tx,
                    "UPDATE M_SHOP_ADDR SET ADDR_TEXT = @ADDR_TEXT, DELETE_FLG = @DELETE_FLG WHERE SHOP_ID = @SHOP_ID AND ADDR_ID = @ADDR_ID", p);
            }
            else
            {
                DataAccess.ExecuteInTransaction(conn, tx,
                    "INSERT INTO M_SHOP_ADDR (SHOP_ID, ADDR_ID, ADDR_TEXT, DELETE_FLG) VALUES (@SHOP_ID, @ADDR_ID, @ADDR_TEXT, @DELETE_FLG)", p);
            }
        }

        /// <summary>M_SHOP_SNS（SNS_TYPE=2：Instagram）を INSERT or UPDATE（空欄なら削除フラグ=1）</summary>
        private static void UpsertInstagram(System.Data.SQLite.SQLiteConnection conn,
            System.Data.SQLite.SQLiteTransaction tx, int shopId, string url)
        {
            // The count is taken over every SNS_TYPE 2 row, without a shop filter. One existing
            // row of any shop therefore means UPDATE, and that UPDATE sets every type-2 row.
            string countStr = DataAccess.SelectOneInTransaction(conn, tx,
                "SELECT COUNT(*) FROM M_SHOP_SNS WHERE SNS_TYPE = 2", null);
            int count = countStr.ToInt32();

            var p = new System.Collections.Generic.List<System.Data.SQLite.SQLiteParameter>
            {
                DataAccess.CreateParameter("@SHOP_ID", shopId),
                DataAccess.CreateParameter("@SNS_TEXT", url ?? string.Empty),
                DataAccess.CreateParameter("@DELETE_FLG", string.IsNullOrEmpty(url) ? 1 : 0)
            };

            // As with addresses, an empty URL is kept as a row with DELETE_FLG 1, so LoadShopData
            // reads it back as an empty string.
            if (count > 0)
            {
                DataAccess.ExecuteInTransaction(conn, tx,
                    "UPDATE M_SHOP_SNS SET SNS_TEXT = @SNS_TEXT, DELETE_FLG = @DELETE_FLG WHERE SNS_TYPE = 2", p);
            }
            else
            {
                // A new row always gets SNS_ID 1 and SNS_TYPE 2, which matches the lowest-SNS_ID,
                // type-2 row that LoadShopData reads.
                DataAccess.ExecuteInTransaction(conn, tx,
                    "INSERT INTO M_SHOP_SNS (SHOP_ID, SNS_ID, SNS_TYPE, SNS_TEXT, DELETE_FLG) VALUES (@SHOP_ID, 1, 2, @SNS_TEXT, @DELETE_FLG)", p);
            }
        }
    }
}
