/*
 * Runs a modal dialog for picking or registering a till customer, backed by the M_CUSTOMER table
 * through DataAccess. ReadData fills ItemList1 for the chosen regular or delivery group. Selecting
 * a list item, or scanning a barcode, routes a DataRow through SetCustomerInfo, which fills the
 * side panel and the public CustomerDetail. Row ID 1 is special: choosing it unlocks the panel so
 * a new customer can be typed or prefilled from FormSmartOcrImport. ButtonAddCustomer_Click then
 * inserts the row, along with the kana, mail and image held in the pending fields, and reloads the
 * list.
 */
using ObtaFen.Net.Classes;
using ObtaFen.Net.Classes.Controls;
using ObtaFen.Net.Controls;
using NPOI.OpenXmlFormats.Dml;
using PhoneNumbers;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Data.SQLite;
using System.Drawing;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using WindowsInput;

namespace ObtaFen.Net.Forms
{
    public partial class FormCustomerSelect : Form
    {
        /// <summary>
        /// Raised by the KeyPress handler when a scanner terminator arrives; Initialize attaches
        /// the handler that runs ScanCompleted.
        /// </summary>
        private event EventHandler ScanComplete = null;
        /// <summary>
        /// True from the Shift+8 key-down that starts a scan until the CR or LF that ends it; while
        /// true, every KeyPress character is buffered.
        /// </summary>
        private bool ScanStart = false;
        /// <summary>
        /// Characters collected during a scan, including the prefix and the terminator;
        /// ScanCompleted empties it on both the match and no-match paths.
        /// </summary>
        private string Barcode = string.Empty;

        // スマート認識ボタン（デザイナーファイル非依存のプログラム生成）
        private ObtaFen.Net.Controls.ButtonEx _btnSmartCardScan;

        // 認識済み場合のみ保存ボタン押下時に使用（認識失敗時は null のまま）
        private byte[] _pendingCardImageBytes = null;


        /// <summary>
        /// InitializeComponent must run first, because the next call changes designer text boxes
        /// and adds a button to panelEx1. ReadData runs here before a caller can set IsDelivery, so
        /// the first list uses the non-delivery filter.
        /// </summary>
        public FormCustomerSelect()
        {
            InitializeComponent();
            InitializeCardScanButton();
            Functions.RoundedCornersForm(this);
            this.Initialize();
            this.ReadData();
        }

        protected override CreateParams CreateParams
        {
            get
            {

                return base.CreateParams;
            }
        }

        /// <summary>
        /// Filled by SetCustomerInfo and reset by Clear; ID stays 0 until a row has been chosen.
        /// </summary>
        public CustomerInfo CustomerDetail { get; set; } = new CustomerInfo();

        /// <summary>
        /// Becomes DELIVERY_FLG in ReadData; the radio handler overwrites it whenever the selection
        /// changes.
        /// </summary>
        public bool IsDelivery { get; set; }

        /// <summary>
        /// When the dialog opens in delivery mode, the regular-customer radio is disabled so the
        /// list cannot be switched back.
        /// </summary>
        private void FormCustomerSelect_Shown(object sender, EventArgs e)
        {
            RadioButtonExCustomer.Enabled = !IsDelivery;
        }

        /// <summary>
        /// KeyPreview is on, so this sees keys before the focused control does. Shift+8 marks the
        /// start of a scanner burst, and the character it produces arrives next in KeyPress and is
        /// buffered with the rest.
        /// </summary>
        private void FormCustomerSelect_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.KeyData.HasFlag(Keys.Shift) && e.KeyCode == Keys.D8)
            {
                this.ScanStart = true;
            }
        }

        // 電話番号整形ユーティリティ
        private PhoneNumberUtil phoneNumberUtil = PhoneNumberUtil.GetInstance();

        /// <summary>
        /// Skips keys a control has already handled.
        /// </summary>
        private void FormCustomerSelect_KeyPress(object sender, KeyPressEventArgs e)
        {
            if (!e.Handled)
            {
                if (ScanStart)
                {
                    // The terminator is appended before the check below, which is why
                    // ScanCompleted trims '\r' and '\n' from the buffer.
                    Barcode += e.KeyChar.ToString();
                    if (e.KeyChar == '\n' || e.KeyChar == '\r')
                    {
                        // Marking the terminator handled keeps the Enter that ends a scan from
                        // also running a search.
                        e.Handled = true;
                        this.ScanStart = false;

                        // Removes the prefix character buffered from the Shift+8 press that
                        // started the scan.
                        this.Barcode = this.Barcode.TrimStart('(');
                        this.ScanComplete?.Invoke(this, EventArgs.Empty);
                    }
                }
                else
                {
                    if (e.KeyChar == '\n' || e.KeyChar == '\r')
                    {
                        // Outside a scan, Enter anywhere on the form runs the name search.
                        this.ButtonSearch.PerformClick();
                    }
                }
            }
        }

        /// <summary>
        /// Looks the scanned code up against the customer ID in its padded barcode form, and loads
        /// the first match into the panel.
        /// </summary>
        private void ScanCompleted(object sender, EventArgs e)
        {
            //バッファ内の CR・LF を除去する
            string barcode = this.Barcode.Trim('\r', '\n');

            // Builds the barcode by left-padding ID with zeros and keeping the last 11 characters.
            // For ID 42 the joined string is "00000000000042" and the result is "00000000042".
            string strQuery = "SELECT *" +
                ", SUBSTR('000000000000' || ID, -11, 11) AS BARCODE " +
                "FROM M_CUSTOMER " +
                "WHERE BARCODE = @BARCODE";

            List<SQLiteParameter> param = new List<SQLiteParameter>()
            {
                DataAccess.CreateParameter("@BARCODE", barcode)
            };

            DataTable dt = DataAccess.Select(strQuery, param);

            // No match leaves the panel and CustomerDetail unchanged; only the buffer is reset.
            if (dt.Rows.Count.Equals(0))
            {
                this.Barcode = string.Empty;
                return;
            }

            this.SetCustomerInfo(dt.Rows[0]);
            this.Barcode = string.Empty;
        }

        private void TitleBar1_CloseClick(object sender, EventArgs e)
        {
            this.DialogResult = DialogResult.Cancel;
        }

        private void ButtonOK_Click(object sender, EventArgs e)
        {
            this.DialogResult = DialogResult.OK;
        }

        private void ButtonCancel_Click(object sender, EventArgs e)
        {
            this.DialogResult = DialogResult.Cancel;
        }

        private void ButtonSearch_Click(object sender, EventArgs e)
        {
            this.ReadData(TextBoxSearch.Text);
        }

        /// <summary>
        /// Inserts a customer from the panel fields after a confirmation prompt, saves any kept
        /// card image, and then rebuilds the combos and the list.
        /// </summary>
        private void ButtonAddCustomer_Click(object sender, EventArgs e)
        {
            string company = string.Empty;
            string birthday = string.Empty;
            string remarks = string.Empty;

            // A name is the only required field; the user is sent back to it when it is blank or
            // whitespace.
            if (string.IsNullOrWhiteSpace(TextBoxName.Text))
            {
                FormMessageBox.Show("顧客名を入力してください。", MessageBoxIcon.Information);
                TextBoxName.Focus();
                return;
            }

            if (!TextBoxCompany.Text.Equals(string.Empty))
            {
                company = TextBoxCompany.Text;
            }

            // A birthday is stored only when year, month and day are all chosen, joined as
            // year/month/day without zero padding. SetCustomerInfo reads it back with
            // DateTime.Parse.
            if (!comboBox1.Text.Equals(string.Empty) && !comboBox2.Text.Equals(string.Empty) && !comboBox3.Text.Equals(string.Empty))
            {
                birthday = comboBox1.Text + "/" + comboBox2.Text + "/" + comboBox3.Text;
            }

            if (!TextBoxRemarks.Text.Equals(string.Empty))
            {
                remarks = TextBoxRemarks.Text;
            }

            string address = TextBoxAddress.Text.Trim();

            DialogResult dr = FormMessageBox.Show("顧客を新規追加します。\nよろしいですか？", MessageBoxIcon.Question);

            if (dr == DialogResult.Yes)
            {
                string strQuery = "INSERT INTO M_CUSTOMER(NAME, KANA, COMPANY, BIRTHDAY, ADDRESS, TEL, MAIL, REMARKS, LAST_VISIT_DATE) " +
                    "VALUES(@NAME, @KANA, @COMPANY, @BIRTHDAY, @ADDRESS, @TEL, @MAIL, @REMARKS, '')";

                // Kana and mail have no input box on this form, so they come only from the last
                // card scan and are otherwise empty strings.
                List<SQLiteParameter> param = new List<SQLiteParameter>()
                {
                    DataAccess.CreateParameter("@NAME", TextBoxName.Text.Trim()),
                    DataAccess.CreateParameter("@KANA", _pendingCardKana),
                    DataAccess.CreateParameter("@COMPANY", company),
                    DataAccess.CreateParameter("@BIRTHDAY", birthday),
                    DataAccess.CreateParameter("@ADDRESS", address),
                    DataAccess.CreateParameter("@TEL", TextBoxTel.Text.Trim()),
                    DataAccess.CreateParameter("@MAIL", _pendingCardMail),
                    DataAccess.CreateParameter("@REMARKS", remarks)
                };

                DataAccess.Execute(strQuery, param);

                // 名刺画像を保存（スマート認識成功時のみ・スキップ/失敗時は null → 保存なし）
                if (_pendingCardImageBytes != null && _pendingCardImageBytes.Length > 0)
                {
                    // Runs after the insert and receives the trimmed name and the document type
                    // from the scan.
                    ExpenseManager.SaveCustomerCardImage(_pendingCardImageBytes, TextBoxName.Text.Trim(), _pendingCardDocType);
                }

                // pending をすべてクリアしてから Initialize → ReadData を呼ぶ
                _pendingCardKana   = string.Empty;
                _pendingCardMail   = string.Empty;
                _pendingCardDocType= "名刺";
                _pendingCardImageBytes = null;

                // Initialize refills the combos and reattaches the single ScanComplete handler.
                // ReadData clears the panel and reloads the list, so the new row appears.
                this.Initialize();
                this.ReadData();
            }
        }

        /// <summary>
        /// Fires for both radios when the selection moves: once for the one being unchecked and
        /// once for the one being checked.
        /// </summary>
        private void RadioButtonEx_CheckedChanged(object sender, EventArgs e)
        {
            this.IsDelivery = RadioButtonExDelivery.Checked;

            // IsDelivery is already updated above, so returning on the unchecked radio means only
            // one reload happens per switch.
            if (!(sender as RadioButtonEx).Checked)
            {
                return;
            }

            ReadData();
        }

        private void TextBoxSearch_Enter(object sender, EventArgs e)
        {
            Classes.TouchKeyboard.Open(200);
        }

        private void TextBoxSearch_Leave(object sender, EventArgs e)
        {
            Classes.TouchKeyboard.Close();
        }

        /// <summary>
        /// Writes the panel's current IsFavorite state as 1 or 0, then reloads the list so the
        /// ORDER BY FAVORITE DESC sort moves the row.
        /// </summary>
        private void ItemList1_Favorite_Click(object sender, EventArgs e)
        {
            var item = (ItemPanel)sender;

            var strQuery = "UPDATE" +
                " M_CUSTOMER" +
                " SET" +
                " FAVORITE = @FAVORITE" +
                " WHERE" +
                " ID = @ID";

            var param = new List<SQLiteParameter>()
            {
                DataAccess.CreateParameter("@FAVORITE", item.IsFavorite ? 1 : 0),
                DataAccess.CreateParameter("@ID", item.DetailData["ID"].ToString().ToInt32())
            };

            DataAccess.Execute(strQuery, param);

            this.ReadData();
        }

        private void ItemList1_Item_DoubleClick(object sender, EventArgs e)
        {
            this.DialogResult = DialogResult.OK;
        }

        /// <summary>
        /// The selected panel's DetailData is the DataRow bound by ReadData, so it carries every
        /// M_CUSTOMER column plus BARCODE.
        /// </summary>
        private void ItemList1_SelectedChanged(object sender, EventArgs e)
        {
            this.SetCustomerInfo((sender as ItemPanel).DetailData);
        }

        /// <summary>
        /// Reformats the phone box while the user types, whether the change comes from a key press
        /// or from code.
        /// </summary>
        private void TextBoxTel_TextChanged(object sender, EventArgs e)
        {
            int selectionStart = TextBoxTel.SelectionStart;

            // Removes every non-digit first, so hyphens added by an earlier pass do not count
            // towards the 11-digit limit.
            var str = Regex.Replace(TextBoxTel.Text, @"\D", "");

            if (str.Length > 11)
            {
                str = str.Substring(0, 11); // 最大11文字に制限
            }

            var format = this.FormatTel(str);

            // Setting Text raises this event again, but the second pass produces the same string
            // and stops here. For example, "0312345678" is formatted to "03-1234-5678", and
            // stripping that gives the same digits back.
            if (TextBoxTel.Text != format)
            {
                TextBoxTel.Text = format;
                // The second assignment overwrites this one, so after any reformat the caret sits
                // at the end of the text.
                TextBoxTel.SelectionStart = selectionStart + (format.Length - TextBoxTel.Text.Length);
                TextBoxTel.SelectionStart = TextBoxTel.Text.Length;
            }
        }


        private void comboBox_DrawItem(object sender, DrawItemEventArgs e)
        {
            // Index is -1 when there is no item to draw, so nothing is painted.
            if (e.Index < 0) return;

            e.DrawBackground();

            string text = ((ComboBox)sender).Items[e.Index].ToString();
            TextRenderer.DrawText(e.Graphics, text, e.Font, e.Bounds, e.ForeColor);

            e.DrawFocusRectangle();
        }

        /// <summary>
        /// Fills the birthday combos and attaches the scan handler; it is called from the
        /// constructor and again after each insert.
        /// </summary>
        private void Initialize()
        {
            this.comboBox1.Items.Clear();
            this.comboBox2.Items.Clear();
            this.comboBox3.Items.Clear();

            // Years run from 1900 to the current year inclusive; the count Year − 1899 makes the
            // last value the current year.
            this.comboBox1.Items.AddRange(Enumerable.Range(1900, DateTime.Now.Year - 1899).Select(y => y.ToString()).ToArray());

            this.comboBox2.Items.AddRange(Enumerable.Range(1, 12).Select(m => m.ToString()).ToArray());

            this.comboBox3.Items.AddRange(Enumerable.Range(1, 31).Select(d => d.ToString()).ToArray());

            // The handler discards the sender and event args it receives and calls ScanCompleted
            // with a new EventArgs.
            this.ScanComplete = null;
            this.ScanComplete += delegate (object s, EventArgs e)
            { 
                this.ScanCompleted(this, new EventArgs()); 
            };
        }

        /// <summary>
        /// Empties the displayed fields and CustomerDetail; ID 0 marks that no customer is
        /// selected.
        /// </summary>
        private void Clear()
        {
            this.TextBoxName.Text = string.Empty;
            this.TextBoxCompany.Text = string.Empty;
            this.TextBoxTel.Text = string.Empty;
            this.TextBoxRemarks.Text = string.Empty;
            this.TextBoxLastVisitDate.Text = string.Empty;
            this.TextBoxAddress.Text = string.Empty;

            this.CustomerDetail.ID = 0;
            this.CustomerDetail.NAME = string.Empty;
            this.CustomerDetail.COMPANY = string.Empty;
            this.CustomerDetail.BIRTHDAY = string.Empty;
            this.CustomerDetail.TEL = string.Empty;
            this.CustomerDetail.REMARKS = string.Empty;
            this.CustomerDetail.LAST_VISIT = string.Empty;
            this.CustomerDetail.ADDRESS = string.Empty;
        }

        /// <summary>
        /// Reloads the list for the current IsDelivery group, filtered by a name or kana prefix,
        /// after clearing the panel.
        /// </summary>
        private void ReadData(string searchstring = "")
        {
            this.Clear();

            // AND binds tighter than OR, so the row with ID 1 is always returned whatever the
            // delete flag, group or keyword. The favourite sort then puts favourites first,
            // followed by name and then ID.
            string strQuery = "SELECT *" +
                ", SUBSTR('000000000000' || ID, -11, 11) AS BARCODE " +

                "FROM M_CUSTOMER " +
                "WHERE DELETE_FLG = 0" +
                " AND DELIVERY_FLG = @DELIVERY_FLG" +
                " AND (KANA LIKE @KEYWORD OR NAME LIKE @KEYWORD)" +
                " OR ID = 1" +
                " ORDER BY FAVORITE DESC, NAME, ID";


            List<SQLiteParameter> param = new List<SQLiteParameter>()
            {
              DataAccess.CreateParameter("@DELIVERY_FLG", IsDelivery ? 1 : 0),
              DataAccess.CreateParameter("@KEYWORD", searchstring.Trim() + "%"),
            };


            ItemList1.Mode = ItemList.mode.Customer;
            // ItemList1 builds its panels from this table; their DetailData rows feed
            // SetCustomerInfo.
            ItemList1.DataSource = DataAccess.Select(strQuery, param);
        }

        /// <summary>
        /// The add button and the birthday combos are enabled only while a new customer is being
        /// entered.
        /// </summary>
        private void SetControlEnable(bool enabled)
        {
            this.ButtonAddCustomer.Enabled = enabled;

            this.comboBox1.Enabled = enabled;
            this.comboBox2.Enabled = enabled;
            this.comboBox3.Enabled = enabled;
        }

        private void SetTextBoxReadOnly(bool isReadOnly)
        {
            this.TextBoxName.ReadOnly = isReadOnly;
            this.TextBoxCompany.ReadOnly = isReadOnly;
            this.TextBoxTel.ReadOnly = isReadOnly;
            this.TextBoxRemarks.ReadOnly = isReadOnly;
            this.TextBoxAddress.ReadOnly = isReadOnly;
        }

        /// <summary>
        /// Loads a row into the panel and CustomerDetail. ID 1 switches to entry mode with blank
        /// editable fields; any other ID shows the stored values read-only.
        /// </summary>
        private void SetCustomerInfo(DataRow dr)
        {
            this.CustomerDetail.ID = dr["ID"].ToString().ToInt32();

            if (dr["ID"].ToString().ToInt32() == 1)
            {
                this.SetControlEnable(true);
                this.SetTextBoxReadOnly(false);

                this.TextBoxName.Text =  string.Empty;
                this.TextBoxCompany.Text = string.Empty;

                // Index -1 leaves year, month and day unselected, so ButtonAddCustomer_Click
                // stores no birthday unless all three are chosen.
                this.comboBox1.SelectedIndex = -1;
                this.comboBox2.SelectedIndex = -1;
                this.comboBox3.SelectedIndex = -1;

                this.TextBoxTel.Text = string.Empty;
                this.TextBoxRemarks.Text = string.Empty;
                this.TextBoxLastVisitDate.Text = string.Empty;
                this.TextBoxAddress.Text = string.Empty;


                this.CustomerDetail.NAME = string.Empty;
                this.CustomerDetail.COMPANY = string.Empty;
                this.CustomerDetail.BIRTHDAY = string.Empty;
                this.CustomerDetail.TEL = string.Empty;
                this.CustomerDetail.REMARKS = string.Empty;
                this.CustomerDetail.LAST_VISIT = string.Empty;
                this.CustomerDetail.ADDRESS = string.Empty;
            }
            else
            {
                this.SetControlEnable(false);
                this.SetTextBoxReadOnly(true);

                this.TextBoxName.Text = dr["NAME"].ToString();
                this.TextBoxCompany.Text = dr["COMPANY"].ToString();
                if (!dr["BIRTHDAY"].ToString().Equals(string.Empty))
                {
                    // DateTime.Parse uses the current culture; a non-empty BIRTHDAY it cannot read
                    // throws FormatException here.
                    DateTime dt = DateTime.Parse(dr["BIRTHDAY"].ToString());
                    comboBox1.Text = dt.Year.ToString();
                    comboBox2.Text = dt.Month.ToString();
                    comboBox3.Text = dt.Day.ToString();
                }
                else
                {
                    comboBox1.SelectedIndex = -1;
                    comboBox2.SelectedIndex = -1;
                    comboBox3.SelectedIndex = -1;
                }
                // Only the displayed value is formatted; CustomerDetail.TEL below keeps the raw
                // column text.
                this.TextBoxTel.Text = this.FormatTel(dr["TEL"].ToString());
                this.TextBoxRemarks.Text = dr["REMARKS"].ToString();
                this.TextBoxLastVisitDate.Text = dr["LAST_VISIT_DATE"].ToString();
                this.TextBoxAddress.Text = dr["ADDRESS"].ToString();

                this.CustomerDetail.NAME = dr["NAME"].ToString();
                this.CustomerDetail.COMPANY = dr["COMPANY"].ToString();
                this.CustomerDetail.BIRTHDAY = dr["BIRTHDAY"].ToString();
                this.CustomerDetail.TEL = dr["TEL"].ToString();
                this.CustomerDetail.REMARKS = dr["REMARKS"].ToString();
                this.CustomerDetail.LAST_VISIT = dr["LAST_VISIT_DATE"].ToString();
                this.CustomerDetail.ADDRESS = dr["ADDRESS"].ToString();
            }
        }

        /// <summary>
        /// Returns the number in Japanese national format, or the input unchanged when it is blank
        /// or cannot be parsed.
        /// </summary>
        private string FormatTel(string tel)
        {
            string formatted = tel;

            try
            {
                // 入力が国番号無しで来ていても "JP" 指定で解析する
                if (!string.IsNullOrWhiteSpace(tel))
                {
                    // The "JP" region lets numbers without a country code, such as a leading 0
                    // trunk prefix, be read as Japanese; a leading + with a country code takes
                    // precedence over it.
                    PhoneNumber number = phoneNumberUtil.Parse(tel, "JP");
                    // 国内フォーマットで整形
                    formatted = phoneNumberUtil.Format(number, PhoneNumberFormat.NATIONAL);
                }
            }
            catch (NumberParseException)
            {
                // パースに失敗した場合は入力文字をそのまま返す
            }

            return formatted;
        }

        // ===========================================================
        // 名刺カードスキャン関連
        // ===========================================================

        // 認識データ一時保管
        private string _pendingCardKana = string.Empty;
        /// <summary>
        /// Like the kana above, these are filled only by a successful card scan and are reset after
        /// each insert.
        /// </summary>
        private string _pendingCardMail = string.Empty;
        /// <summary>
        /// Passed to SaveCustomerCardImage; it falls back to 名刺 when the scan supplies no subtype.
        /// </summary>
        private string _pendingCardDocType = "名刺";

        /// <summary>
        /// スマート認識ボタンを動的・プログラム上で生成（デザイナーファイル非依存）。
        /// </summary>
        private void InitializeCardScanButton()
        {
            // 入力欄の最大文字数を設定
            TextBoxName.MaxLength = 40;
            // These run after InitializeComponent, so they replace the designer limits for these
            // boxes (company and address were 25).
            TextBoxCompany.MaxLength = 60;
            TextBoxAddress.MaxLength = 120;
            TextBoxRemarks.MaxLength = 160;

            // The button sits left of ButtonAddCustomer in panelEx1 and shares its top position
            // and height.
            _btnSmartCardScan = new ObtaFen.Net.Controls.ButtonEx
            {
                Text = "名刺・免許証読込",
                Location = new System.Drawing.Point(30, 441),
                Size = new System.Drawing.Size(292, 66),
                BackColor = System.Drawing.Color.FromArgb(37, 99, 235),
                ForeColor = System.Drawing.Color.White,
                CornerRadius = 18,
                FlatStyle = System.Windows.Forms.FlatStyle.Flat,
                Font = new System.Drawing.Font("メイリオ", 13.5f, System.Drawing.FontStyle.Bold),
                Cursor = System.Windows.Forms.Cursors.Hand,
                UseVisualStyleBackColor = false
            };
            _btnSmartCardScan.FlatAppearance.BorderSize = 0;
            _btnSmartCardScan.Click += BtnSmartCardScan_Click;
            panelEx1.Controls.Add(_btnSmartCardScan);
        }

        /// <summary>
        /// FormSmartOcrImport を起動し、認識データを顧客登録フォームに反映して最終確認を促す
        /// </summary>
        private void BtnSmartCardScan_Click(object sender, EventArgs e)
        {
            // Disposing the OCR form at the end of the using block is safe, because its results
            // are copied into fields before the block ends.
            using (var frm = new FormSmartOcrImport(SmartOcrMode.CustomerCard))
            {
                // Results are applied only on OK with a non-null CustomerResult; cancelling leaves
                // the panel and the pending values untouched.
                if (frm.ShowDialog(this) == DialogResult.OK)
                {
                    if (frm.CustomerResult != null)
                    {
                        var r = frm.CustomerResult;
                        
                        // UIの編集モード切り替え
                        this.SetControlEnable(true);
                        this.SetTextBoxReadOnly(false);
                        // Setting TextBoxTel.Text below raises TextBoxTel_TextChanged, which
                        // strips and reformats the value again.
                        this.TextBoxRemarks.ReadOnly = false; // 備考は常時編集可
                        
                        // 認識結果を反映
                        this.TextBoxName.Text = r.Name ?? string.Empty;
                        this.TextBoxCompany.Text = r.Company ?? string.Empty;
                        this.TextBoxTel.Text = this.FormatTel(r.Tel ?? string.Empty);
                        this.TextBoxAddress.Text = r.Address ?? string.Empty;
                        this.TextBoxRemarks.Text = r.Remarks ?? string.Empty;

                        // 誕生日のコンボボックス(年月日)への直接展開
                        if (!string.IsNullOrWhiteSpace(r.Birthday) && DateTime.TryParse(r.Birthday, out DateTime dt))
                        {
                            // Reached only when the OCR birthday parses; otherwise the combos keep
                            // whatever they showed before.
                            this.comboBox1.Text = dt.Year.ToString();
                            this.comboBox2.Text = dt.Month.ToString();
                            this.comboBox3.Text = dt.Day.ToString();
                        }

                        // 非表示項目（読みガナ・メール・書類区分）と画像保存
                        this._pendingCardKana    = r.Kana ?? string.Empty;
                        this._pendingCardMail    = r.Mail ?? string.Empty;
                        this._pendingCardDocType = r.DocSubType ?? "名刺";
                        // The image bytes are kept only when the user asked to save the image;
                        // null makes ButtonAddCustomer_Click skip the image save.
                        this._pendingCardImageBytes = frm.SaveImageRequested ? frm.CapturedImageBytes : null;
                    }
                }
            }
        }

        /// <summary>
        /// Holds the selected customer's values, with one field per M_CUSTOMER column; LAST_VISIT
        /// holds LAST_VISIT_DATE.
        /// </summary>
        public class CustomerInfo
        {
            public int ID;
            public string NAME;
            public string COMPANY;
            public string BIRTHDAY;
            public string TEL;
            public string ADDRESS;
            public string REMARKS;
            public string LAST_VISIT;
        }
    }


}
