/*
 * Builds the order list for a till sale and hands it back to the caller through ResultData when OK
 * is pressed. Items enter one shared DataTable (Data) by four routes: a barcode typed into the
 * form, a double-click on a menu tile, a manual-price tile, or the cast picker in the grid. Every
 * added item goes through AddItemRowToGrid. That method merges duplicate lines, keeps a single
 * hourly-rate line, renumbers NO and rebinds DataGridView1. The EventSkip flag keeps category
 * loading quiet until the form has been shown. Barcode holds keystrokes between key presses until
 * SetItem uses and clears them.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SQLite;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using ObtaFen.Net.Classes.Controls;
using ObtaFen.Net.Controls;
using ObtaFen.Net.Forms;

namespace ObtaFen.Net.Classes
{
    public partial class FormMenu : Form
    {
        /// <summary>
        /// Category passed to AccordionItems1.Initialize in FormMenu_Shown, so it must be set
        /// before the form is shown.
        /// </summary>
        public string DefaultCategoryName { get; set; } = string.Empty;
        /// <summary>
        /// Only ButtonOK_Click assigns this. After any other close it stays the empty table created
        /// here.
        /// </summary>
        public DataTable ResultData { get; set; } = new DataTable();
        /// <summary>
        /// Starts true and is set true again in Initialize. It is cleared only in FormMenu_Shown
        /// and AccordionItems1_Expanded, so selection changes raised while the accordion
        /// initializes do not load items.
        /// </summary>
        private bool EventSkip = true;
        /// <summary>
        /// Order lines bound to DataGridView1. This query has the same column list as SetItem's
        /// lookup (V_ITEM_LIST plus NO, COUNT, TOTAL, CAST_STAFF_ID, CAST_STAFF_NAME), so rows from
        /// either table can be imported into the other.
        /// </summary>
        private DataTable Data = DataAccess.Select("SELECT 0 AS NO, *, 1 AS COUNT, PRICE AS TOTAL, 0 AS CAST_STAFF_ID, '' AS CAST_STAFF_NAME FROM V_ITEM_LIST WHERE BARCODE = ''", "");
        /// <summary>
        /// Characters collected by FormMenu_KeyPress, or a tile barcode set by a double-click.
        /// SetItem always resets it.
        /// </summary>
        private string Barcode = string.Empty;

        /// <summary>
        /// InitializeComponent must run before Initialize, because Initialize replaces the
        /// designer's grid styles and wires handlers onto DataGridView1.
        /// </summary>
        public FormMenu()
        {
            InitializeComponent();
            Functions.RoundedCornersForm(this);
            Initialize();
        }

        /// <summary>
        /// 配達フラグ
        /// </summary>
        public bool IsDelivery { get; set; } = false;

        /// <summary>
        /// 既定の担当キャストID
        /// </summary>
        public int DefaultCastStaffId { get; set; } = 0;

        #region 外部イベント（バーコードスキャナー）

        /// <summary>
        /// スキャン完了イベント
        /// </summary>
        private event EventHandler ScanComplete;
        #endregion

        /// <summary>
        /// Closes without setting DialogResult or ResultData, so the caller sees no order list.
        /// </summary>
        private void TitleBar_CloseClick(object sender, EventArgs e)
        {
            this.Close();
            this.Dispose();
        }

        /// <summary>
        /// The accordion is initialized with the delivery flag and default category before
        /// EventSkip is lowered. Any SelectedChanged it raises during setup is therefore ignored.
        /// </summary>
        private void FormMenu_Shown(object sender, EventArgs e)
        {
            this.AccordionItems1.Initialize(this.IsDelivery, this.DefaultCategoryName);
            AppLocalizer.Apply(this);
            this.EventSkip = false;
        }

        /// <summary>
        /// 商品選択画面のキー押下
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void FormMenu_KeyPress(object sender, KeyPressEventArgs e)
        {
            // KeyPreview is set in the designer, so the form sees each key before child controls.
            // Every unhandled key is appended to Barcode and then marked handled.
            if (!e.Handled)
            {
                this.Barcode += e.KeyChar.ToString();   // スキャナーから送られてくるバーコードを取得
                // A CR or LF ends the scan. The character is already in Barcode, and SetItem trims
                // a trailing '\r' or '\n' before the lookup.
                if (e.KeyChar == '\n' || e.KeyChar == '\r')
                {
                    e.Handled = true;
                    this.ScanComplete?.Invoke(this, EventArgs.Empty);  // バーコード（商品情報）取得処理
                }
                else if (this.Barcode.Length.Equals(12))
                {
                    e.Handled = true;
                    this.ScanComplete?.Invoke(this, EventArgs.Empty);  // バーコード（商品情報）取得処理
                }
                // Set on every path, so typed characters never reach the focused control.
                e.Handled = true;
            }
        }

        /// <summary>
        /// スキャンした商品情報をグリッドに設定
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ScanCompleted(object sender, EventArgs e)
        {
            // Runs the same lookup-and-add path that a tile double-click uses.
            this.SetItem();
        }

        private void AccordionItems1_SelectedChanged(object sender, EventArgs e)
        {
            // 初期化処理中はスキップ
            if (this.EventSkip) return;
            // The sender is assumed to be an ExpandRadioButton. A radio whose Checked is false
            // returns here, so only the newly checked button triggers a load.
            var radio = (ExpandRadioButton)sender;
            if (!radio.Checked) return;

            LoadMenuItems(radio.Detail.CategoryId.ToInt32(), radio.Detail.SubId.ToInt32());
        }
        /// <summary>
        /// 指定したカテゴリ・サブIDの商品を表示
        /// </summary>
        /// <param name="categoryId"></param>
        /// <param name="subId"></param>
        private void LoadMenuItems(int categoryId, int subId)
        {
            // FAVORITE DESC puts favourites first, then items by price and name. The manual-price
            // tile is inserted at index 0 afterwards, so it always comes before all of them.
            const string SELECT_SQL = "SELECT * FROM V_ITEM_LIST WHERE CATEGORY_ID = @CATEGORY_ID AND SUB_ID = @SUB_ID ORDER BY FAVORITE DESC, PRICE, ITEM_NAME";
            var parameters = new List<SQLiteParameter> { DataAccess.CreateParameter("@CATEGORY_ID", categoryId), DataAccess.CreateParameter("@SUB_ID", subId) };

            var dt = DataAccess.Select(SELECT_SQL, parameters);
            InsertManualPriceTileRow(dt, categoryId, subId);

            // Mode is set before DataSource, so the list builds its tiles in Menu mode.
            this.ItemList1.Mode = ItemList.mode.Menu;
            this.ItemList1.DataSource = dt;
        }

        /// <summary>
        /// 選択中のカテゴリ／サブカテゴリの先頭に「金額入力」用のタイルを差し込む
        /// </summary>
        private void InsertManualPriceTileRow(DataTable dt, int categoryId, int subId)
        {
            // An empty category gets no manual-price tile, because the category and sub names are
            // copied from row 0.
            if (dt == null || dt.Rows.Count == 0) return;

            // カテゴリ名・サブ名は元データ（先頭行）から流用し、商品名はここで組み立てる。
            string categoryName = dt.Rows[0]["NAME"].ToString();
            string subName = dt.Rows[0]["SUB_NAME"].ToString();

            string productName, tileName;
            // These branches pick the tile label. Hourly rate (94) and food (97) use the sub name,
            // cast drink (1/2) uses a fixed label, and everything else uses the category name.
            if (categoryId == 94)
            {
                // 時間料金はサブカテゴリ名を含める
                productName = "【時間料金・" + subName + "】金額入力";
            }
            else if (categoryId == 97)                                  // フードメニュー
            {
                productName = "【" + subName + "】金額入力";
            }
            else if (categoryId == 1 && subId == 2)                     // キャストドリンク
            {
                productName = "【キャストドリンク】金額入力";
            }
            else                                                        // その他
            {
                productName = "【" + categoryName + "】金額入力";
            }

            var newRow = dt.NewRow();
            newRow["CATEGORY_ID"] = categoryId;
            newRow["NAME"] = categoryName;
            newRow["SUB_ID"] = subId;
            newRow["SUB_NAME"] = subName;
            // ITEM_ID 999999 and a zero price mark this as a pseudo item, not a real product.
            newRow["ITEM_ID"] = 999999;
            newRow["ITEM_NAME"] = productName;
            newRow["PRICE"] = 0;
            // The MANUAL_ prefix is how the favourite and double-click handlers recognise this
            // tile. For example, categoryId 97 with subId 3 gives "MANUAL_097_003".
            newRow["BARCODE"] = $"MANUAL_{categoryId:000}_{subId:000}";
            newRow["NORMAL"] = 1;
            newRow["DELIVERY"] = 0;
            newRow["FAVORITE"] = 0;
            dt.Rows.InsertAt(newRow, 0);
        }

        private void AccordionItems1_Expanded(object sender, EventArgs e)
        {
            // Expanding the accordion also lifts the skip, even if Shown has not run yet.
            this.EventSkip = false;
        }

        /// <summary>
        /// データグリッドのセルに入った時
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void DataGridView1_CellEnter(object sender, DataGridViewCellEventArgs e)
        {
        }

        /// <summary>
        /// 一覧のセルクリック時
        /// - 削除ボタン列クリック時
        /// </summary>
        private void DataGridView1_CellContentClick(object sender, DataGridViewCellEventArgs e)
        {
            // Header clicks give negative indexes and are ignored.
            if (e.RowIndex < 0 || e.ColumnIndex < 0) return;

            // 削除ボタン列
            if (this.DataGridView1.Columns[e.ColumnIndex].Name.Equals("DELETE"))
            {
                // Grid columns are NotSortable, so the grid row index is used directly as the Data
                // row index. The bounds check guards against a click landing after the row is
                // gone.
                if (e.RowIndex < this.Data.Rows.Count)
                {
                    this.Data.Rows.RemoveAt(e.RowIndex);
                    // RemoveAt removes the row outright, so the remaining rows are renumbered
                    // 1..n. AcceptChanges then keeps every row in the Unchanged state.
                    for (int i = 0; i < this.Data.Rows.Count; i++) this.Data.Rows[i]["NO"] = i + 1;
                    this.Data.AcceptChanges();
                    this.DataGridView1.DataSource = this.Data;
                }
                return;
            }
        }

        /// <summary>
        /// 一覧の指定行の担当キャスト選択ドロップダウンを開く（キャスト必須商品は未選択不可）
        /// </summary>
        private void ShowRowCastPicker(int rowIndex)
        {
            // Called from the CellClick handler added in Initialize. CAST_STAFF_NAME is read-only
            // in the grid, so this picker is the only way to edit it.
            if (rowIndex < 0 || rowIndex >= this.Data.Rows.Count) return;
            int catId = this.Data.Rows[rowIndex]["CATEGORY_ID"].ToString().ToInt32();
            // A DBNull SUB_ID is read as 0, which makes IsCastRequiredItem false unless the
            // category is 97.
            int subId = this.Data.Rows[rowIndex]["SUB_ID"] == DBNull.Value ? 0 : this.Data.Rows[rowIndex]["SUB_ID"].ToString().ToInt32();
            // 時間料金カテゴリ（94）はドロップダウン無し
            if (catId == 94) return;

            int currentId = this.Data.Rows[rowIndex]["CAST_STAFF_ID"] == DBNull.Value ? 0 : this.Data.Rows[rowIndex]["CAST_STAFF_ID"].ToString().ToInt32();
            string itemName = this.Data.Rows[rowIndex]["ITEM_NAME"]?.ToString() ?? string.Empty;
            // Only food and cast-drink lines must keep a cast. Other lines may pick "none" in the
            // picker.
            bool allowNone = !IsCastRequiredItem(catId, subId);

            // The current staff id is passed so the picker can open on it. Cancelling leaves the
            // row unchanged.
            using (var frm = new FormCastPicker("【" + itemName + "】 担当キャスト選択", allowNone, currentId))
            {
                if (frm.ShowDialog(this) == DialogResult.OK)
                {
                    UpdateRowCast(rowIndex, frm.SelectedStaffId, frm.SelectedStaffName);
                }
            }
        }

        /// <summary>
        /// Updates the row in place and does not merge it with another line that now has the same
        /// barcode, cast and price. Refresh repaints the cells because the binding is not reset.
        /// </summary>
        private void UpdateRowCast(int rowIndex, int staffId, string staffName)
        {
            if (rowIndex < 0 || rowIndex >= this.Data.Rows.Count) return;
            this.Data.Rows[rowIndex]["CAST_STAFF_ID"] = staffId;
            this.Data.Rows[rowIndex]["CAST_STAFF_NAME"] = staffName ?? string.Empty;
            this.Data.AcceptChanges();
            this.DataGridView1.Refresh();
        }

        /// <summary>
        /// お気に入りボタンクリック時
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ItemList1_Favorite_Click(object sender, EventArgs e)
        {
            // The sender is assumed to be an ItemPanel. Its DetailData row supplies the keys for
            // the master-table update below.
            ItemPanel pnl = (ItemPanel)sender;
            if (pnl.DetailData == null) return;
            // 金額入力タイルはお気に入り登録不可
            if (pnl.DetailData["BARCODE"].ToString().StartsWith("MANUAL_", StringComparison.OrdinalIgnoreCase)) return;
            // The panel's IsFavorite state is written as 1 or 0 to the table chosen by the
            // branches below.
            int checkValue = pnl.IsFavorite == true ? 1 : 0;

            int catId    = pnl.DetailData["CATEGORY_ID"].ToString().ToInt32();
            int subId    = pnl.DetailData["SUB_ID"].ToString().ToInt32();

            // Each kind of tile lives in a different master table. Hourly rates use RATE_ID, food
            // and cast drinks use FEE_ID, and ITEM_ID is read for both.
            if (catId == 94)
            {
                // 時間料金：M_HOURLY_RATE を更新
                int rateId = pnl.DetailData["ITEM_ID"].ToString().ToInt32();
                string updateSql = "UPDATE M_HOURLY_RATE SET FAVORITE = @FAVORITE WHERE RATE_ID = @RATE_ID";
                DataAccess.Execute(updateSql, new List<SQLiteParameter> {
                    DataAccess.CreateParameter("@FAVORITE", checkValue),
                    DataAccess.CreateParameter("@RATE_ID",  rateId) });
            }
            else if (catId == 97 || (catId == 1 && subId == 2))
            {
                // フードメニュー / キャストドリンク：M_CAST_FEE を更新
                int feeId = pnl.DetailData["ITEM_ID"].ToString().ToInt32();
                string updateSql = "UPDATE M_CAST_FEE SET FAVORITE = @FAVORITE WHERE FEE_ID = @FEE_ID";
                DataAccess.Execute(updateSql, new List<SQLiteParameter> {
                    DataAccess.CreateParameter("@FAVORITE", checkValue),
                    DataAccess.CreateParameter("@FEE_ID",   feeId) });
            }
            else if (subId == 0)
            {
                // 売り出し商品・仕入れ商品（SUB_ID=0）：CATEGORY_ID + PRICEで更新
                int price = pnl.DetailData["PRICE"].ToString().ToInt32();
                string updateSql = "UPDATE M_ITEM SET FAVORITE = @FAVORITE WHERE CATEGORY_ID = @CATEGORY_ID AND PRICE = @PRICE AND DELETE_FLG = 0";
                DataAccess.Execute(updateSql, new List<SQLiteParameter> {
                    DataAccess.CreateParameter("@FAVORITE",    checkValue),
                    DataAccess.CreateParameter("@CATEGORY_ID", catId),
                    DataAccess.CreateParameter("@PRICE",       price) });
            }
            else
            {
                // 通常商品：ITEM_IDで更新
                int itemId = pnl.DetailData["ITEM_ID"].ToString().ToInt32();
                string updateSql = "UPDATE M_ITEM SET FAVORITE = @FAVORITE WHERE ITEM_ID = @ITEM_ID";
                DataAccess.Execute(updateSql, new List<SQLiteParameter> {
                    DataAccess.CreateParameter("@FAVORITE", checkValue),
                    DataAccess.CreateParameter("@ITEM_ID",  itemId) });
            }
            // The reload re-runs the FAVORITE DESC ordering, so the tile moves to its new place at
            // once.
            LoadMenuItems(catId, subId);
        }

        /// <summary>
        /// ダブルクリック時
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ItemList1_Item_DoubleClick(object sender, EventArgs e)
        {
            ItemPanel pnl = (ItemPanel)sender;
            if (pnl.DetailData == null) return;

            // 金額入力タイルはバーコードスキャンを経由せず、直接入力フォームを開く
            string barcodeOfTile = pnl.DetailData["BARCODE"].ToString();
            // Manual tiles have no real barcode in V_ITEM_LIST, so they skip the lookup.
            if (barcodeOfTile.StartsWith("MANUAL_", StringComparison.OrdinalIgnoreCase))
            {
                AddManualPriceItem(pnl.DetailData);
                return;
            }

            // This overwrites anything the scanner has buffered. SetItem then looks up this
            // barcode and clears the field.
            this.Barcode = barcodeOfTile;
            this.SetItem();
        }

        /// <summary>
        /// 金額入力タイル押下時の処理:
        /// - カテゴリ名を引数にしてFormPriceInputを表示（調整のみ切替トグル有効）
        /// - 担当キャストが必要な商品の場合は担当キャストを選択
        ///   （フード・キャストドリンク）
        /// - 入力された金額で行を一覧に追加
        /// </summary>
        private void AddManualPriceItem(DataRow templateRow)
        {
            if (templateRow == null) return;
            int catId = templateRow["CATEGORY_ID"].ToString().ToInt32();
            int subId = templateRow["SUB_ID"].ToString().ToInt32();
            string categoryName = templateRow["NAME"].ToString();
            string subName = templateRow["SUB_NAME"].ToString();

            // A line is an adjustment when its category is named 調整 or its id is 3. Adjustment is
            // also the only case where the price form gets the plus/minus toggle.
            bool isAdjust = (categoryName == "調整") || (catId == 3);

            // 金額入力フォームのタイトルと初期商品名:
            // - 時間料金: 【時間料金（xxx）】 金額入力 → 時間料金（無制限）／時間料金（１時間）
            // - フード   : 【<サブ名>】 金額入力 → <サブ名>
            // - ドリンク : 【キャストドリンク】 金額入力 → キャストドリンク
            // - 調整     : 【調整】 金額入力（＋／－切替可） → 調整
            // - その他   : 【<カテゴリ名>】 金額入力 → 【<カテゴリ名>】
            string formTitle;           // 金額入力フォームのタイトル（情報提示）
            string initialItemName;     // 金額入力フォーム初期の商品名欄
            // The hourly branch is tested first, so categories 94, 97 and 1/2 never reach the
            // adjustment check even if named 調整.
            if (catId == 94)
            {
                formTitle = "【時間料金（" + subName + "）】 金額入力";
                initialItemName = (subId == 2) ? "時間料金（無制限）" : "時間料金（１時間）";
            }
            else if (catId == 97)                                       // フードメニュー
            {
                formTitle = "【" + subName + "】 金額入力";
                initialItemName = subName;
            }
            else if (catId == 1 && subId == 2)                          // キャストドリンク
            {
                formTitle = "【キャストドリンク】 金額入力";
                initialItemName = "キャストドリンク";
            }
            else if (isAdjust)                                          // 調整
            {
                formTitle = "【調整】 金額入力（＋／－切替可）";
                initialItemName = "調整";
            }
            else                                                        // その他
            {
                formTitle = "【" + categoryName + "】 金額入力";
                initialItemName = "【" + categoryName + "】";
            }

            int price;
            string itemName;
            using (FormPriceInput frm = new FormPriceInput(formTitle, initialItemName, isAdjust))
            {
                // Cancelling the price form adds nothing.
                if (frm.ShowDialog(this) != DialogResult.OK) return;
                price = frm.EnteredPrice;
                itemName = frm.EnteredItemName;
            }

            // 調整の商品名は金額の符号で決定
            if (isAdjust && itemName == "調整")
            {
                itemName = (price < 0) ? "マイナス調整" : "プラス調整";
            }
            else if (itemName == "【" + categoryName + "】")        // その他カテゴリのデフォルト商品名には金額を付加
            {
                itemName = $"【{categoryName}】 {price:#,##0}";
            }

            int targetCastId = 0;
            string targetCastName = string.Empty;
            // For food and cast drinks a cast must be chosen, with no "none" option. Cancelling
            // the picker abandons the whole entry.
            if (IsCastRequiredItem(catId, subId))
            {
                // 金額入力後の商品名と金額で担当者選択タイトルを表示
                using (FormCastPicker castPicker = new FormCastPicker(
                    $"【{itemName}（{price:#,##0}円）】 担当キャスト選択", false, 0))
                {
                    if (castPicker.ShowDialog(this) != DialogResult.OK) return;
                    targetCastId = castPicker.SelectedStaffId;
                    targetCastName = castPicker.SelectedStaffName;
                }
            }

            // バーコード: カテゴリID(3桁)+サブID(3桁)+符号(M:プラス/N:マイナス)+金額の絶対値
            string priceFlag = (price < 0) ? "N" : "M";
            // Worked example: category 3, sub 0, price -500 gives "003000N500". The same category,
            // sub and price always give the same barcode, so repeated manual entries merge into
            // one line in AddItemRowToGrid.
            string generatedBarcode =
                $"{catId:000}{subId:000}{priceFlag}{Math.Abs(price)}";

            // The row is created from Data itself, so AddItemRowToGrid adds it directly rather
            // than importing it.
            var newRow = this.Data.NewRow();
            newRow["NO"] = 0;                       // AddItemRowToGrid側で連番を振り直すが念のため
            newRow["CATEGORY_ID"] = catId;
            newRow["NAME"] = categoryName;
            newRow["SUB_ID"] = subId;
            newRow["SUB_NAME"] = subName;
            newRow["ITEM_ID"] = 999999;              // 通常商品と区別するための擬似値
            newRow["ITEM_NAME"] = itemName;
            newRow["PRICE"] = price;
            newRow["BARCODE"] = generatedBarcode;
            newRow["NORMAL"] = 1;
            newRow["DELIVERY"] = 0;
            newRow["FAVORITE"] = 0;
            newRow["COUNT"] = 1;
            newRow["TOTAL"] = price;
            newRow["CAST_STAFF_ID"] = targetCastId;
            newRow["CAST_STAFF_NAME"] = targetCastName;

            AddItemRowToGrid(newRow, catId, generatedBarcode, price, targetCastId, targetCastName);
        }

        /// <summary>
        /// 指定カテゴリ（フード／キャストドリンク）が担当キャスト必須か。
        /// </summary>
        private static bool IsCastRequiredItem(int categoryId, int subId)
        {
            return (categoryId == 97)                            // フードメニュー
                || (categoryId == 1 && subId == 2);             // キャストドリンク
        }

        /// <summary>
        /// BARCODEから商品情報を取得してグリッドに挿入
        /// </summary>
        private void SetItem()
        {
            // Trailing CR and LF characters are stripped before the lookup.
            string barcodeText = this.Barcode.TrimEnd('\r', '\n');

            const string QUERY = "SELECT 0 AS NO, *, 1 AS COUNT, PRICE AS TOTAL, 0 AS CAST_STAFF_ID, '' AS CAST_STAFF_NAME FROM V_ITEM_LIST WHERE BARCODE = @BARCODE";
            var parameters = new List<SQLiteParameter> { DataAccess.CreateParameter("@BARCODE", barcodeText) };
            var dt = DataAccess.Select(QUERY, parameters);

            // Only the first matching row is used. An unknown barcode adds nothing and just clears
            // the buffer at the end.
            if (!dt.Rows.Count.Equals(0))
            {
                DataRow dr = dt.Rows[0];
                int catId = dr["CATEGORY_ID"].ToString().ToInt32();
                int subId = dr["SUB_ID"].ToString().ToInt32();
                int price = dr["PRICE"].ToString().ToInt32();
                string itemName = dr["ITEM_NAME"].ToString();

                // 担当キャスト必須の商品は、金額入力ボタンと同様のドロップダウンを開いて CAST を確定させる。
                // （時間料金・調整・その他はドロップダウン無し。）
                int targetCastId = 0;
                string targetCastName = string.Empty;
                if (IsCastRequiredItem(catId, subId))
                {
                    using (FormCastPicker castPicker = new FormCastPicker(
                        $"【{itemName}（{price:#,##0}円）】 担当キャスト選択", false, 0))
                    {
                        // Cancelling the cast picker drops the scan and also clears the buffer, so
                        // the next scan starts fresh.
                        if (castPicker.ShowDialog(this) != DialogResult.OK)
                        {
                            this.Barcode = string.Empty;
                            return;
                        }
                        targetCastId = castPicker.SelectedStaffId;
                        targetCastName = castPicker.SelectedStaffName;
                    }
                }

                // 数量・合計のNULLを許可
                if (dt.Columns.Contains("COUNT")) dt.Columns["COUNT"].AllowDBNull = true;
                if (dt.Columns.Contains("TOTAL")) dt.Columns["TOTAL"].AllowDBNull = true;

                AddItemRowToGrid(dr, catId, barcodeText, price, targetCastId, targetCastName);
            }

            // Reached on both the not-found and the added paths.
            this.Barcode = string.Empty;
        }

        /// <summary>
        /// 指定した行(src)を一覧(this.Data)に追加。時間料金カテゴリは既存行を削除し常に1行に。
        /// その他は「同一バーコード + 同一キャスト + 同一価格」が既にあればCOUNT・TOTALを更新。
        /// 金額入力（ManualPrice）からもそのまま呼び出す。
        /// </summary>
        private void AddItemRowToGrid(DataRow src, int catId, string barcode, int price, int targetCastId, string targetCastName)
        {
            // 時間料金：既存の時間料金行（CATEGORY_ID == 94）をすべて削除して常に1行にする
            if (catId == 94)
            {
                // The loop runs backwards so RemoveAt does not shift the indexes of rows still to
                // be checked.
                for (int i = this.Data.Rows.Count - 1; i >= 0; i--)
                {
                    if (this.Data.Rows[i]["CATEGORY_ID"].ToString().ToInt32() == 94)
                        this.Data.Rows.RemoveAt(i);
                }
                // Hourly lines carry no quantity, total or cast. These values are set on src
                // before the copy, so they carry into Data.
                src["COUNT"] = DBNull.Value;
                src["TOTAL"] = DBNull.Value;
                src["CAST_STAFF_ID"] = 0;
                src["CAST_STAFF_NAME"] = string.Empty;
                // 同じTableの行ならそのままAdd、異なるTable由来ならImportRowで移す。
                if ((object)src.Table == (object)this.Data) this.Data.Rows.Add(src);
                else this.Data.ImportRow(src);
                // The rows are renumbered because the removals above can leave gaps in NO.
                foreach (DataRow dataRow in this.Data.Rows)
                    dataRow["NO"] = this.Data.Rows.IndexOf(dataRow) + 1;
            }
            else
            {
                // 同一バーコードかつ同一キャストかつ同一価格があればCOUNT・TOTALを更新
                bool alreadyExists = false;
                // The merge key is barcode, cast and price, so the same item for two different
                // casts stays as two lines.
                foreach (DataRow dataRow in this.Data.Rows)
                {
                    int rowCastId = dataRow["CAST_STAFF_ID"] == DBNull.Value ? 0 : dataRow["CAST_STAFF_ID"].ToString().ToInt32();
                    int rowPrice = dataRow["PRICE"] == DBNull.Value ? 0 : dataRow["PRICE"].ToString().ToInt32();

                    if (dataRow["BARCODE"].ToString().Equals(barcode)
                        && rowCastId == targetCastId
                        && rowPrice == price)
                    {
                        // TOTAL is recalculated rather than added to. For example, a 700 line
                        // going from COUNT 2 to 3 gets TOTAL 2100.
                        int updCount = dataRow["COUNT"].ToString().ToInt32() + 1;
                        dataRow["COUNT"] = updCount;
                        dataRow["TOTAL"] = rowPrice * updCount;
                        alreadyExists = true;
                        break;
                    }
                }
                if (!alreadyExists)
                {
                    src["CAST_STAFF_ID"] = targetCastId;
                    src["CAST_STAFF_NAME"] = targetCastName;
                    // 同上: 別TableのRowはImportRowで移す。
                    if ((object)src.Table == (object)this.Data) this.Data.Rows.Add(src);
                    else this.Data.ImportRow(src);
                    foreach (DataRow dataRow in this.Data.Rows)
                        dataRow["NO"] = this.Data.Rows.IndexOf(dataRow) + 1;
                }
            }

            // The grid is rebound and scrolled to the last row on every path, including when an
            // earlier line was merged.
            this.Data.AcceptChanges();
            this.DataGridView1.DataSource = this.Data;
            if (this.DataGridView1.Rows.Count > 0)
                this.DataGridView1.FirstDisplayedScrollingRowIndex = this.DataGridView1.Rows.Count - 1;
        }

        private void ItemList1_SelectedChanged(object sender, EventArgs e)
        {
        }

        private void ButtonCancel_Click(object sender, EventArgs e)
        {
            // Setting DialogResult closes the modal dialog without touching ResultData.
            this.DialogResult = DialogResult.Cancel;
        }

        private void ButtonOK_Click(object sender, EventArgs e)
        {
            // Hands back the same DataTable reference, not a copy. It already holds the committed
            // rows with NO, COUNT, TOTAL and cast columns.
            this.ResultData = this.Data;
            this.DialogResult = DialogResult.OK;
        }

        private void Initialize()
        {
            // Columns come only from the designer, which binds them by DataPropertyName (NO,
            // ITEM_NAME, CAST_STAFF_NAME, PRICE, COUNT, TOTAL).
            this.DataGridView1.AutoGenerateColumns = false;
            // Hourly rows added directly to Data, not only imported ones, need null COUNT and
            // TOTAL.
            if (this.Data.Columns.Contains("COUNT")) this.Data.Columns["COUNT"].AllowDBNull = true;
            if (this.Data.Columns.Contains("TOTAL")) this.Data.Columns["TOTAL"].AllowDBNull = true;
            // 担当キャスト列が無ければ追加
            if (!this.Data.Columns.Contains("CAST_STAFF_ID")) this.Data.Columns.Add("CAST_STAFF_ID", typeof(int));
            if (!this.Data.Columns.Contains("CAST_STAFF_NAME")) this.Data.Columns.Add("CAST_STAFF_NAME", typeof(string));
            // 担当キャスト列: セルクリックでドロップダウン
            this.DataGridView1.CellClick += (s, e) =>
            {
                if (e.RowIndex >= 0 && e.ColumnIndex >= 0
                    && this.DataGridView1.Columns[e.ColumnIndex].Name == "CAST_STAFF_NAME")
                    ShowRowCastPicker(e.RowIndex);
            };
            this.EventSkip = true;
            // ScanComplete is raised only from FormMenu_KeyPress. This subscription routes it to
            // SetItem.
            this.ScanComplete += (s, e) => { ScanCompleted(this, new EventArgs()); };

            // These styles replace the designer's header and cell styles, with larger bold fonts,
            // because Initialize runs after InitializeComponent.
            DataGridViewCellStyle dataGridViewCellStyle = new DataGridViewCellStyle()
            {
                Alignment = DataGridViewContentAlignment.MiddleCenter,
                BackColor = Color.FromArgb(75, 75, 75),
                Font = new Font("メイリオ", 16F, FontStyle.Bold, GraphicsUnit.Point, 128),
                ForeColor = Color.WhiteSmoke,
                SelectionBackColor = Color.FromArgb(75, 75, 75),
                SelectionForeColor = Color.WhiteSmoke,
                WrapMode = DataGridViewTriState.True
            };
            this.DataGridView1.ColumnHeadersDefaultCellStyle = dataGridViewCellStyle;

            DataGridViewCellStyle CELL = new DataGridViewCellStyle()
            {
                Alignment = DataGridViewContentAlignment.MiddleLeft,
                BackColor = SystemColors.Window,
                Font = new Font("メイリオ", 14.25F, FontStyle.Bold, GraphicsUnit.Point, 128),
                ForeColor = Color.Black,
                SelectionBackColor = Color.Transparent,
                SelectionForeColor = SystemColors.ControlText,
                WrapMode = DataGridViewTriState.False,
            };
            // The designer's alternating-row and per-column styles stay in effect on top of this
            // default.
            this.DataGridView1.DefaultCellStyle = CELL;
        }
    }
}
