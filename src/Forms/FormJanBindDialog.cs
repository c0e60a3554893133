// ------------------------------------------------------------------------------
// File: FormJanBindDialog.cs
// Role: 未登録バーコード読取時の「紐付け」または「商品マスタ即時新規登録」ダイアログ。
// Edit date: 2026-06-01
// ------------------------------------------------------------------------------
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using ObtaFen.Net.Classes;
using ObtaFen.Net.Controls;

namespace ObtaFen.Net.Forms
{
    /// <summary>
    /// 未登録JANバーコードがスキャンされた際、商品マスタへの「紐付け」または「新規商品としてM_ITEMへ登録」を
    /// 同一ダイアログ内でインライン切替・入力できる統合ダイアログです。
    /// </summary>
    internal class FormJanBindDialog : Form
    {
        /// <summary>
        /// The two mode radio buttons are both placed directly on the form, so Windows Forms treats
        /// them as one group and checking one unchecks the other. Each one's CheckedChanged handler
        /// calls UpdateModePanels.
        /// </summary>
        private RadioButton _rbBindExisting;
        private RadioButton _rbCreateNew;

        /// <summary>
        /// These panels hold the bind-to-existing picker and the new-item fields. UpdateModePanels
        /// enables exactly one of them to match the checked radio button, so the inactive inputs
        /// cannot be edited.
        /// </summary>
        private Panel _pnlExisting;
        private Panel _pnlNew;

        /// <summary>
        /// Drop-down list of BindItem wrappers with the suggested item first. Its selection
        /// supplies SelectedItemId when the bind mode is confirmed.
        /// </summary>
        private ComboBox _cmbItems;

        /// <summary>
        /// Inputs for the new-item mode. The confirm handler reads them only when the create radio
        /// button is checked and copies them into the New* properties.
        /// </summary>
        private ComboBox _cmbNewCategory;
        private TextBox _txtNewName;
        private NumericUpDown _numNewPrice;
        private NumericUpDown _numNewCost;
        private NumericUpDown _numNewMinStock;
        private TextBox _txtNewSupplier;

        /// <summary>
        /// 新規作成モード（バーコードから商品マスタ即時作成して続行）が選択されたか。
        /// </summary>
        public bool IsCreateNewMode
        {
            // The null check keeps this false until the constructor has created the radio button.
            // Callers use it after an OK result to tell whether SelectedItemId or the New* values
            // were filled in.
            get { return _rbCreateNew != null && _rbCreateNew.Checked; }
        }

        /// <summary>
        /// 紐付け対象として選択された商品のマスタID（既存商品紐付け時）。
        /// </summary>
        public int SelectedItemId { get; private set; }

        /// <summary>
        /// 選択された新規カテゴリID。
        /// </summary>
        public int NewCategoryId { get; private set; }

        /// <summary>
        /// 入力された新規商品名。
        /// </summary>
        public string NewItemName { get; private set; }

        /// <summary>
        /// 入力された新規売価（円）。
        /// </summary>
        public int NewPrice { get; private set; }

        /// <summary>
        /// 入力された新規仕入単価（円）。
        /// </summary>
        public int NewCostPrice { get; private set; }

        /// <summary>
        /// 入力された新規発注閾値。
        /// </summary>
        public int NewMinStockQty { get; private set; }

        /// <summary>
        /// 入力された新規仕入先名。
        /// </summary>
        public string NewSupplierName { get; private set; }

        /// <summary>
        /// 現在の言語に応じてラベル文字列を返す。
        /// </summary>
        private static string L(string ja, string zhTw, string zhCn, string en)
        {
            // Picks one of the four literal strings by the current language. Any language value
            // other than the three listed, Japanese included, falls back to the ja argument.
            switch (AppLocalizer.CurrentLanguage)
            {
                case AppLanguage.ZhTw:
                    return zhTw;
                case AppLanguage.ZhCn:
                    return zhCn;
                case AppLanguage.En:
                    return en;
                default:
                    return ja;
            }
        }

        /// <summary>
        /// コンストラクタ。
        /// </summary>
        /// <param name="janCode">スキャンしたJANコード文字列。</param>
        /// <param name="items">紐付け選択用の現在稼働中の全商品マスタコレクション。</param>
        /// <param name="catalogEntry">JANカタログ（同梱＋呼出し元が補完した辞書）から取得された商品詳細情報（null可）。</param>
        /// <param name="categories">カテゴリID、カテゴリ名のリスト（新規登録用）。</param>
        /// <param name="apiNote">公式API検索時の追加メッセージ（null/空可）。</param>
        public FormJanBindDialog(string janCode, List<InventoryItemRow> items, JanCatalogEntry catalogEntry = null, List<KeyValuePair<int, string>> categories = null, string apiNote = "")
        {
            // The font family follows the current language and is reused by nearly every control
            // below, so all localized text renders in one family. The numeric inputs use Segoe UI
            // instead.
            string fontFamily = AppLocalizer.GetFontFamilyName(AppLocalizer.CurrentLanguage);
            // Borderless window centered on its owner. Every child control below is positioned
            // with absolute coordinates inside this 760 by 560 client area.
            this.FormBorderStyle = FormBorderStyle.None;
            this.StartPosition = FormStartPosition.CenterParent;
            this.ShowInTaskbar = false;
            this.ClientSize = new Size(760, 560);
            this.BackColor = Color.FromArgb(245, 247, 250);
            this.Font = new Font(fontFamily, 10.5f, FontStyle.Regular);
            Functions.RoundedCornersForm(this);

            // Dark title bar docked to the top. Its 52-pixel height is why the info panel starts
            // at y 66.
            Label lblTitle = new Label
            {
                Dock = DockStyle.Top,
                Height = 52,
                BackColor = Color.FromArgb(15, 23, 42),
                ForeColor = Color.White,
                Font = new Font(fontFamily, 13.5f, FontStyle.Bold),
                Text = L(
                    "未登録バーコードの紐付け / 新規商品登録",
                    "未登錄條碼綁定 / 即時新增商品",
                    "未注册条码绑定 / 即时新增商品",
                    "Unregistered Barcode: Bind / Register New Item"),
                TextAlign = ContentAlignment.MiddleCenter
            };
            this.Controls.Add(lblTitle);

            // A non-null catalog entry switches the info panel to green colors and catalog text.
            // Without an entry the panel is yellow and shows the raw barcode.
            bool hasDetailMatch = catalogEntry != null;
            Panel pnlInfo = new Panel
            {
                Location = new Point(24, 66),
                Size = new Size(712, 82),
                BackColor = hasDetailMatch ? Color.FromArgb(236, 253, 245) : Color.FromArgb(254, 249, 195),
                BorderStyle = BorderStyle.FixedSingle
            };

            // The headline has three cases: an entry fetched from the online API, an entry found
            // in the local JAN catalog, or no entry, in which case the scanned code is shown in
            // brackets.
            Label lblScanned = new Label
            {
                Location = new Point(14, 8),
                Size = new Size(684, 30),
                ForeColor = hasDetailMatch ? Color.FromArgb(6, 95, 70) : Color.FromArgb(146, 64, 14),
                Font = new Font(fontFamily, 11.2f, FontStyle.Bold),
                Text = hasDetailMatch
                    ? (catalogEntry.FromOnlineApi
                        ? L("✓ 公式API自動取得＆辞書登録：" + catalogEntry.ItemName, "✓ 官方API自動取得並存檔：" + catalogEntry.ItemName, "✓ 官方API自动获取并存档：" + catalogEntry.ItemName, "API Auto-Fetched / Cached: " + catalogEntry.ItemName)
                        : L("✓ JAN辞書ヒット：" + catalogEntry.ItemName, "✓ JAN字典命中：" + catalogEntry.ItemName, "✓ JAN词典命中：" + catalogEntry.ItemName, "JAN Catalog Match: " + catalogEntry.ItemName))
                    : L("未登録バーコード：[" + janCode + "]（JAN辞書該当なし）", "未登錄條碼：[" + janCode + "]（JAN字典無資料）", "未注册条码：[" + janCode + "]（JAN词典无数据）", "Unregistered Barcode: [" + janCode + "] (Not in JAN Catalog)")
            };
            // With a catalog entry, the second line shows the JAN, the entry's detail summary and,
            // for API results, the source name in brackets. Without an entry, a non-blank apiNote
            // replaces the localized default hint.
            Label lblDetail = new Label
            {
                Location = new Point(14, 42),
                Size = new Size(684, 30),
                ForeColor = Color.FromArgb(51, 65, 85),
                Font = new Font(fontFamily, 9.8f, FontStyle.Regular),
                Text = hasDetailMatch
                    ? "JAN: " + janCode + "  |  " + catalogEntry.DetailSummary + (catalogEntry.FromOnlineApi ? "  [" + catalogEntry.ApiSourceName + "]" : "")
                    : (!string.IsNullOrWhiteSpace(apiNote)
                        ? apiNote + "。既存商品へ紐付けるか、下で新規登録できます。"
                        : L(
                            "既存商品へ紐付けるか、下のフォームで新規商品として登録できます。",
                            "可綁定至既有商品，或於下方直接新增商品。",
                            "可绑定到现有商品，或在下方直接新增商品。",
                            "Bind to an existing item or register as a new item below."))
            };

            pnlInfo.Controls.Add(lblScanned);
            pnlInfo.Controls.Add(lblDetail);
            this.Controls.Add(pnlInfo);

            // The suggested item ID drives three things: the bind radio text, which item is listed
            // first and starred, and whether create mode is preselected. A value of zero or less
            // is treated as no suggestion.
            int suggestedItemId = JanCatalogManager.SuggestBestMatchingItemId(catalogEntry, items);
            // Create mode can only be chosen when at least one category exists, and this flag also
            // gates the default. For example, a catalog hit with suggestion 0 and three categories
            // preselects create mode, while a suggestion of 42 or an empty category list keeps
            // bind mode.
            bool hasCategories = categories != null && categories.Count > 0;

            // JAN情報があり、類似商品候補がなく、カテゴリがある場合のみ「新規作成モード」を初期選択
            bool defaultCreateNew = hasDetailMatch && suggestedItemId <= 0 && hasCategories;

            // --- モード切替セクション ---
            _rbBindExisting = new RadioButton
            {
                Location = new Point(24, 162),
                Size = new Size(712, 30),
                Font = new Font(fontFamily, 11.0f, FontStyle.Bold),
                ForeColor = Color.FromArgb(15, 23, 42),
                Text = suggestedItemId > 0
                    ? L("既存の商品マスタへJANを紐付ける（類似商品を自動候補表示）", "綁定至既有商品主檔（已自動選出相似商品）", "绑定到现有商品主档（已自动选出相似商品）", "Bind JAN to Existing Product (Best Match Pre-Selected)")
                    : L("既存の商品マスタへJANを紐付ける", "綁定至既有商品主檔", "绑定到现有商品主档", "Bind JAN to Existing Product"),
                Checked = !defaultCreateNew
            };
            // The handler is attached after Checked is set in the initializer, so no event fires
            // during construction. The final UpdateModePanels call sets the initial panel state
            // instead.
            _rbBindExisting.CheckedChanged += (s, e) => UpdateModePanels();
            this.Controls.Add(_rbBindExisting);

            _pnlExisting = new Panel
            {
                Location = new Point(24, 196),
                Size = new Size(712, 62),
                BackColor = Color.White,
                BorderStyle = BorderStyle.FixedSingle
            };

            // DropDownList style lets the user pick only from the list, so SelectedItem is either
            // a BindItem or null.
            _cmbItems = new ComboBox
            {
                Location = new Point(14, 12),
                Size = new Size(682, 36),
                DropDownStyle = ComboBoxStyle.DropDownList,
                Font = new Font(fontFamily, 11.0f, FontStyle.Bold)
            };

            // Builds the display order: the suggested item first if it is found in items, then
            // every other row in its original order. For example, IDs 5, 9, 12 with suggestion 9
            // become 9, 5, 12.
            List<InventoryItemRow> orderedItems = new List<InventoryItemRow>();
            if (items != null)
            {
                if (suggestedItemId > 0)
                {
                    // FirstOrDefault takes only the first row carrying the suggested ID. The loop
                    // below skips every row with that ID, so the suggested item is listed once.
                    InventoryItemRow matched = items.FirstOrDefault(x => x.ItemId == suggestedItemId);
                    if (matched != null)
                    {
                        orderedItems.Add(matched);
                    }
                }
                foreach (InventoryItemRow dr in items)
                {
                    if (dr.ItemId != suggestedItemId)
                    {
                        orderedItems.Add(dr);
                    }
                }
            }

            // Each row is wrapped so the combo box displays BindItem.ToString, and the row
            // matching the suggestion is flagged for the star.
            foreach (InventoryItemRow dr in orderedItems)
            {
                _cmbItems.Items.Add(new BindItem(dr, dr.ItemId == suggestedItemId));
            }
            // Selecting index 0 preselects the suggested item when there is one. With an empty
            // item list nothing is selected, and confirming in bind mode then does nothing.
            if (_cmbItems.Items.Count > 0)
            {
                _cmbItems.SelectedIndex = 0;
            }

            _pnlExisting.Controls.Add(_cmbItems);
            this.Controls.Add(_pnlExisting);

            // Disabled when there are no categories, because the confirm handler requires a
            // selected category before it accepts a new item.
            _rbCreateNew = new RadioButton
            {
                Location = new Point(24, 272),
                Size = new Size(712, 30),
                Font = new Font(fontFamily, 11.0f, FontStyle.Bold),
                ForeColor = Color.FromArgb(22, 101, 52),
                Text = L("このまま商品マスタ（M_ITEM）へ新規登録して続行する（在庫管理ON）", "直接新增至商品主檔（M_ITEM）並繼續（啟用庫存管理）", "直接新增至商品主档（M_ITEM）并继续（启用库存管理）", "Register as New Product in Master (M_ITEM) with Stock Tracking ON"),
                Checked = defaultCreateNew,
                Enabled = hasCategories
            };
            _rbCreateNew.CheckedChanged += (s, e) => UpdateModePanels();
            this.Controls.Add(_rbCreateNew);

            // Tall enough for three input rows plus the hint line at y 134.
            _pnlNew = new Panel
            {
                Location = new Point(24, 306),
                Size = new Size(712, 168),
                BackColor = Color.White,
                BorderStyle = BorderStyle.FixedSingle
            };

            Label lblCat = new Label
            {
                Location = new Point(12, 14),
                Size = new Size(110, 30),
                Font = new Font(fontFamily, 9.8f, FontStyle.Bold),
                TextAlign = ContentAlignment.MiddleRight,
                Text = L("カテゴリ：", "分類：", "分类：", "Category:")
            };
            // Filled below from the categories list in its given order, each pair wrapped as a
            // CatEntry.
            _cmbNewCategory = new ComboBox
            {
                Location = new Point(126, 14),
                Size = new Size(210, 32),
                DropDownStyle = ComboBoxStyle.DropDownList,
                Font = new Font(fontFamily, 10.5f, FontStyle.Regular)
            };

            // Walks all categories looking for the suggested ID. If several share it the last
            // index wins, and if none matches the first category stays selected. For example, keys
            // 3, 7, 9 with suggestion 7 select index 1.
            int suggestedCategoryId = JanCatalogManager.SuggestCategoryId(catalogEntry, categories);
            int selectedCategoryIndex = 0;
            if (categories != null)
            {
                for (int i = 0; i < categories.Count; i++)
                {
                    _cmbNewCategory.Items.Add(new CatEntry(categories[i].Key, categories[i].Value));
                    if (categories[i].Key == suggestedCategoryId)
                    {
                        selectedCategoryIndex = i;
                    }
                }
            }
            if (_cmbNewCategory.Items.Count > 0)
            {
                _cmbNewCategory.SelectedIndex = selectedCategoryIndex;
            }

            Label lblName = new Label
            {
                Location = new Point(12, 56),
                Size = new Size(110, 30),
                Font = new Font(fontFamily, 9.8f, FontStyle.Bold),
                TextAlign = ContentAlignment.MiddleRight,
                Text = L("商品名 *：", "商品名稱 *：", "商品名称 *：", "Item Name *:")
            };
            // Prefilled with the catalog item name when there is an entry, so the user only
            // confirms or edits it. The 100-character limit bounds what can reach NewItemName.
            _txtNewName = new TextBox
            {
                Location = new Point(126, 56),
                Size = new Size(566, 32),
                Font = new Font(fontFamily, 10.8f, FontStyle.Bold),
                MaxLength = 100,
                Text = catalogEntry != null ? catalogEntry.ItemName : string.Empty
            };

            Label lblPrice = new Label
            {
                Location = new Point(12, 98),
                Size = new Size(110, 30),
                Font = new Font(fontFamily, 9.8f, FontStyle.Bold),
                TextAlign = ContentAlignment.MiddleRight,
                Text = L("売価(円)：", "售價(圓)：", "售价(元)：", "Price (¥):")
            };
            // Whole-yen values from 0 to 10,000,000, a range that fits an int when the confirm
            // handler casts it. The arrows step the price by 500 and the cost below by 100, so 0
            // goes to 500 then 1,000.
            _numNewPrice = new NumericUpDown
            {
                Location = new Point(126, 98),
                Size = new Size(135, 32),
                Font = new Font("Segoe UI", 11.5f, FontStyle.Bold),
                Minimum = 0,
                Maximum = 10000000,
                Increment = 500,
                ThousandsSeparator = true,
                TextAlign = HorizontalAlignment.Right
            };

            Label lblCost = new Label
            {
                Location = new Point(268, 98),
                Size = new Size(110, 30),
                Font = new Font(fontFamily, 9.8f, FontStyle.Bold),
                TextAlign = ContentAlignment.MiddleRight,
                Text = L("仕入単価：", "進貨單價：", "进货单价：", "Unit Cost:")
            };
            _numNewCost = new NumericUpDown
            {
                Location = new Point(382, 98),
                Size = new Size(135, 32),
                Font = new Font("Segoe UI", 11.5f, FontStyle.Bold),
                Minimum = 0,
                Maximum = 10000000,
                Increment = 100,
                ThousandsSeparator = true,
                TextAlign = HorizontalAlignment.Right
            };

            Label lblMin = new Label
            {
                Location = new Point(522, 98),
                Size = new Size(88, 30),
                Font = new Font(fontFamily, 9.5f, FontStyle.Bold),
                TextAlign = ContentAlignment.MiddleRight,
                Text = L("発注閾値：", "安全庫存：", "安全库存：", "Min Qty:")
            };
            // The reorder threshold starts at 2 and ranges from 0 to 999.
            _numNewMinStock = new NumericUpDown
            {
                Location = new Point(614, 98),
                Size = new Size(78, 32),
                Font = new Font("Segoe UI", 11.5f, FontStyle.Bold),
                Minimum = 0,
                Maximum = 999,
                Value = 2,
                TextAlign = HorizontalAlignment.Right
            };

            Label lblSup = new Label
            {
                Location = new Point(342, 14),
                Size = new Size(88, 30),
                Font = new Font(fontFamily, 9.8f, FontStyle.Bold),
                TextAlign = ContentAlignment.MiddleRight,
                Text = L("仕入先：", "供應商：", "供应商：", "Supplier:")
            };
            // Supplier sits on the top row beside the category. It is optional and trimmed on
            // confirm, so an untouched box yields an empty NewSupplierName.
            _txtNewSupplier = new TextBox
            {
                Location = new Point(434, 14),
                Size = new Size(258, 32),
                Font = new Font(fontFamily, 10.2f, FontStyle.Regular),
                MaxLength = 60
            };

            Label lblHint = new Label
            {
                Location = new Point(126, 134),
                Size = new Size(566, 24),
                ForeColor = Color.FromArgb(100, 116, 139),
                Font = new Font(fontFamily, 8.8f, FontStyle.Regular),
                Text = L(
                    "※ 登録後すぐにそのまま入荷・棚卸処理へ戻ります（売価は後から商品マスタで変更可能）",
                    "※ 登錄後立即返回進貨／盤點畫面（售價日後可於商品主檔修改）",
                    "※ 注册后立即返回进货／盘点界面（售价日后可在商品主档修改）",
                    "* Returns directly to receiving / stocktake after creation.")
            };

            // All new-item controls live inside _pnlNew, so disabling that one panel disables them
            // together.
            _pnlNew.Controls.AddRange(new Control[] {
                lblCat, _cmbNewCategory, lblSup, _txtNewSupplier,
                lblName, _txtNewName,
                lblPrice, _numNewPrice, lblCost, _numNewCost, lblMin, _numNewMinStock,
                lblHint
            });
            this.Controls.Add(_pnlNew);

            // --- 下部ボタン ---
            ButtonEx btnConfirm = new ButtonEx
            {
                Text = L("決定して続行", "確認並繼續", "确认并继续", "Confirm / Continue"),
                Location = new Point(210, 492),
                Size = new Size(260, 50),
                BackColor = Color.FromArgb(22, 128, 72),
                ForeColor = Color.White,
                CornerRadius = 18,
                FlatStyle = FlatStyle.Flat,
                Font = new Font(fontFamily, 12f, FontStyle.Bold),
                Cursor = Cursors.Hand,
                UseVisualStyleBackColor = false
            };
            btnConfirm.FlatAppearance.BorderSize = 0;
            btnConfirm.Click += (s, e) =>
            {
                // Only the checked radio button decides which set of result properties is filled.
                // The other set keeps its default values, for example SelectedItemId stays 0 in
                // create mode.
                if (_rbCreateNew.Checked)
                {
                    // 新規登録バリデーション
                    string inputName = _txtNewName.Text.Trim();
                    // The name has already been trimmed, so a name made only of spaces is rejected
                    // and focus returns to the name box for correction.
                    if (string.IsNullOrEmpty(inputName))
                    {
                        FormMessageBox.Show(L("商品名を入力してください。", "請輸入商品名稱。", "请输入商品名称。", "Please enter a product name."), MessageBoxIcon.Exclamation);
                        _txtNewName.Focus();
                        return;
                    }

                    // SelectedItem is null when the category list is empty. After the warning the
                    // dialog stays open.
                    CatEntry cat = _cmbNewCategory.SelectedItem as CatEntry;
                    if (cat == null)
                    {
                        FormMessageBox.Show(L("カテゴリを選択してください。", "請選擇分類。", "请选择分类。", "Please select a category."), MessageBoxIcon.Exclamation);
                        return;
                    }

                    // Result properties are assigned only after both checks pass, immediately
                    // before the dialog closes with OK.
                    NewCategoryId = cat.Id;
                    NewItemName = inputName;
                    NewPrice = (int)_numNewPrice.Value;
                    NewCostPrice = (int)_numNewCost.Value;
                    NewMinStockQty = (int)_numNewMinStock.Value;
                    NewSupplierName = _txtNewSupplier.Text.Trim();

                    this.DialogResult = DialogResult.OK;
                    this.Close();
                }
                else
                {
                    // 既存紐付けバリデーション
                    BindItem selectedBindItem = _cmbItems.SelectedItem as BindItem;
                    // With no selection the click does nothing and the dialog stays open.
                    // Otherwise only the chosen row's ItemId is returned.
                    if (selectedBindItem != null)
                    {
                        SelectedItemId = selectedBindItem.Item.ItemId;
                        this.DialogResult = DialogResult.OK;
                        this.Close();
                    }
                }
            };
            this.Controls.Add(btnConfirm);

            ButtonEx btnCancel = new ButtonEx
            {
                Text = L("キャンセル", "取消", "取消", "Cancel"),
                Location = new Point(490, 492),
                Size = new Size(190, 50),
                BackColor = Color.FromArgb(100, 116, 139),
                ForeColor = Color.White,
                CornerRadius = 18,
                FlatStyle = FlatStyle.Flat,
                Font = new Font(fontFamily, 11.5f, FontStyle.Bold),
                Cursor = Cursors.Hand,
                UseVisualStyleBackColor = false
            };
            btnCancel.FlatAppearance.BorderSize = 0;
            btnCancel.Click += (s, e) =>
            {
                // Cancel leaves every result property at its default, so only an OK result carries
                // data for the caller.
                this.DialogResult = DialogResult.Cancel;
                this.Close();
            };
            this.Controls.Add(btnCancel);

            // Applies the initial enabled state once, since setting Checked in the initializers
            // ran no handler.
            UpdateModePanels();
        }

        /// <summary>
        /// 選択ラジオボタンの状態に合わせて、入力パネルの有効/無効をインライン切り替えする。
        /// </summary>
        private void UpdateModePanels()
        {
            // Runs twice per mode switch, once for each radio button's CheckedChanged, with the
            // same result both times. The null checks let it run before every control has been
            // created.
            bool isCreateNew = _rbCreateNew != null && _rbCreateNew.Checked;

            if (_pnlExisting != null)
            {
                _pnlExisting.Enabled = !isCreateNew;
            }
            if (_pnlNew != null)
            {
                _pnlNew.Enabled = isCreateNew;
            }
        }

        /// <summary>
        /// コンボボックス内に表示する商品項目。
        /// </summary>
        private class BindItem
        {
            /// <summary>
            /// The wrapped row, which the confirm handler reads for its ItemId.
            /// </summary>
            public InventoryItemRow Item { get; }
            private readonly bool _recommended;

            /// <summary>
            /// コンストラクタ。
            /// </summary>
            /// <param name="item">商品データ。</param>
            /// <param name="recommended">類似照合で最適候補と判定されたか。</param>
            public BindItem(InventoryItemRow item, bool recommended)
            {
                // The recommended flag only affects the star in ToString and plays no part in
                // which item is returned.
                Item = item;
                _recommended = recommended;
            }

            /// <summary>
            /// 表示用テキストを生成。
            /// </summary>
            public override string ToString()
            {
                // Example: a recommended row in category Drinks named Green Tea priced 1200
                // displays as "★ [Drinks] Green Tea (¥1,200)". N0 uses the current culture's digit
                // grouping.
                string prefix = _recommended ? "★ " : "";
                return string.Format("{0}[{1}] {2} (¥{3:N0})", prefix, Item.CategoryName, Item.ItemName, Item.Price);
            }
        }

        /// <summary>
        /// カテゴリコンボボックス項目。
        /// </summary>
        private class CatEntry
        {
            /// <summary>
            /// カテゴリID。
            /// </summary>
            public int Id { get; }

            /// <summary>
            /// カテゴリ名。
            /// </summary>
            public string Name { get; }

            /// <summary>
            /// コンストラクタ。
            /// </summary>
            /// <param name="id">カテゴリID。</param>
            /// <param name="name">カテゴリ名。</param>
            public CatEntry(int id, string name)
            {
                // Id is what the confirm handler copies to NewCategoryId, while Name is used only
                // for display.
                Id = id;
                Name = name;
            }

            /// <summary>
            /// 表示用テキストを生成。
            /// </summary>
            public override string ToString()
            {
                // The category combo box shows only the name, never the ID.
                return Name;
            }
        }
    }
}
