/*
 * Maintains the sales catalogue on one form: products, categories, hourly charges and staff fees
 * each have a list grid and a detail panel, and a row of radio buttons picks which panel is shown.
 * Every tab follows the same cycle. A Read method fills the grid and can reselect an ID. A row
 * click puts the detail panel into edit mode and records the selected ID and delete flag. Save,
 * Delete or Restore then writes to SQLite through DataAccess and reloads. A null selected ID means
 * new-entry mode, so Save inserts instead of updating, and the shared IsLoading flag mutes change
 * handlers while code rather than the user changes controls.
 */
using ObtaFen.Net.Classes;
using ObtaFen.Net.ShortcutKey;
using System;
using System.Collections.Generic;
using System.Data.SQLite;
using System.Drawing;
using System.Windows.Forms;
using ObtaFen.Net.Classes.Controls;
using ObtaFen.Net.Classes.Controls.ExtendedListView;

namespace ObtaFen.Net.Forms
{
    /// <summary>
    /// 商品メンテメニュー
    /// 以下のタブを 1 フォーム内にまとめ、タブ切替で管理する。
    ///   商品マスタ          （M_ITEM）
    ///   カテゴリ管理        （M_ITEM_CATEGORY）
    ///   時間料金管理         （M_HOURLY_RATE）
    ///   キャスト料金管理
    /// </summary>
    public partial class FormItemMaintenance : Form
    {
        // ====================================================
        // 内部状態
        // ====================================================
        private bool IsLoading;

        // 商品マスタ
        private int? SelectedItemId;
        /// <summary>
        /// Mirrors the DELETE_FLG of the selected product, 1 for deleted and 0 otherwise. The
        /// delete handler returns early when it is 1 and the restore handler when it is 0, so each
        /// action only runs against a row in the opposite state.
        /// </summary>
        private int SelectedItemDeleteFlg;
        // カテゴリ管理
        private int? SelectedCategoryId;
        /// <summary>
        /// Same pairing for the category tab: the delete flag of the row whose ID is held in
        /// SelectedCategoryId.
        /// </summary>
        private int SelectedCategoryDeleteFlg;
        // 時間料金管理
        private int? SelectedHourlyRateId;
        /// <summary>
        /// Delete flag of the hourly charge held in SelectedHourlyRateId.
        /// </summary>
        private int SelectedHourlyRateDeleteFlg;
        // キャスト料金管理
        private int? SelectedCastFeeId;
        /// <summary>
        /// Delete flag of the staff fee held in SelectedCastFeeId.
        /// </summary>
        private int SelectedCastFeeDeleteFlg;
        // キャスト料金タブ
        private RadioButton RadioTabCastFee;
        /// <summary>
        /// These staff fee controls are built by BuildCastFeeTabUi, which Load calls before the fee
        /// type combo and the fee list are filled.
        /// </summary>
        private Panel PanelCastFeeTab;
        private DataGridView DataGridViewCastFee;
        private Label LabelCastFeeCount;
        private Panel PanelCastFeeDetail;
        private Panel PanelCastFeeModeHeader;
        private Label LabelCastFeeMode;
        private Label LabelCastFeeId;
        private Label LabelCastFeeStatusValue;
        private ComboBox ComboBoxCastFeeType;
        private TextBox TextBoxCastFeeName;
        private TextBox TextBoxCastFeePrice;
        private CheckBox CheckBoxCastFeeFavorite;
        private Label LabelCastFeeBarcode;
        private Button ButtonCastFeeNew;
        private Button ButtonCastFeeSave;
        private Button ButtonCastFeeDelete;
        private Button ButtonCastFeeRestore;

        // ★追加: JANコード入力用
        private Controls.TextBoxEx TextBoxItemJanCode;
        private Controls.ButtonEx ButtonItemJanCatalog;

        // 新規登録完了スパークメッセージ用ラベル
        private Label LabelQuickFeedback;
        // カテゴリ選択ピンボタン用コンテナ
        private FlowLayoutPanel FlowCategoryButtons;
        // 仕入・在庫設定用
        private NumericUpDown NumericItemCostPrice;
        /// <summary>
        /// Minimum stock quantity used for the stock alert. Save casts its Value to int, which
        /// drops any fraction, and uses 0 when the control is null.
        /// </summary>
        private NumericUpDown NumericItemMinStock;
        /// <summary>
        /// When this is unchecked or null, Save writes STOCK_MANAGE_FLG as 0.
        /// </summary>
        private Controls.CheckBoxEx CheckBoxItemStockManage;
        // ★追加: 高度な設定のアコーディオントグル
        private Controls.ButtonEx ButtonToggleAdvanced;
        private System.Windows.Forms.Panel PanelAdvancedSettings;
        /// <summary>
        /// Starts false, so the advanced settings panel begins in its collapsed state.
        /// </summary>
        private bool IsAdvancedExpanded = false;

        // ====================================================
        // 画面コントロール
        // ====================================================
        private System.ComponentModel.IContainer components;
        private ObtaFen.Net.Classes.Controls.TitleBar TitleBar1;
        private Controls.RadioButtonEx RadioTabItem;
        private Controls.RadioButtonEx RadioTabCategory;
        private Controls.RadioButtonEx RadioTabHourly;
        private Label LabelFilterCategory;
        private ComboBox ComboBoxFilterCategory;
        private Controls.TextBoxEx TextBoxSearch;
        private Controls.ButtonEx ButtonSearch;
        private Controls.ButtonEx ButtonClearSearch;
        private Controls.CheckBoxEx CheckBoxShowDeleted;
        private Controls.ButtonEx ButtonClose;

        // 商品マスタタブ
        private Panel PanelItemTab;
        private Controls.DataGridViewEx DataGridViewItems;
        private DataGridViewTextBoxColumn COL_ITEM_ID;
        private DataGridViewTextBoxColumn COL_ITEM_CATEGORY;
        private DataGridViewTextBoxColumn COL_ITEM_NAME;
        private DataGridViewTextBoxColumn COL_ITEM_PRICE;
        private DataGridViewTextBoxColumn COL_ITEM_DELIVERY;
        private DataGridViewTextBoxColumn COL_ITEM_FAVORITE;
        private DataGridViewTextBoxColumn COL_ITEM_STATUS;
        private DataGridViewTextBoxColumn COL_ITEM_CATEGORY_ID;
        private DataGridViewTextBoxColumn COL_ITEM_NORMAL_FLG;
        private DataGridViewTextBoxColumn COL_ITEM_DELIVERY_FLG;
        private DataGridViewTextBoxColumn COL_ITEM_FAVORITE_FLG;
        private DataGridViewTextBoxColumn COL_ITEM_DELETE_FLG;
        private Label LabelItemCount;
        private Controls.PanelEx PanelItemDetail;
        private Controls.PanelEx PanelItemModeHeader;
        private Label LabelItemMode;
        private Label LabelItemIdCaption;
        private Label LabelItemId;
        private Label LabelItemStatusCaption;
        private Label LabelItemStatusValue;
        private Label LabelItemCategoryCaption;
        private ComboBox ComboBoxItemCategory;
        private Label LabelItemNameCaption;
        private Controls.TextBoxEx TextBoxItemName;
        private Label LabelItemPriceCaption;
        private Controls.TextBoxEx TextBoxItemPrice;
        private Label LabelItemPriceUnit;
        private Controls.ButtonEx ButtonPricePlus100;
        private Controls.ButtonEx ButtonPricePlus500;
        private Controls.ButtonEx ButtonPricePlus1000;
        private Controls.ButtonEx ButtonPricePlus10000;
        private Controls.ButtonEx ButtonPriceClear;
        private Label LabelOptionCaption;
        private Controls.CheckBoxEx CheckBoxItemNormal;
        private Controls.CheckBoxEx CheckBoxItemDelivery;
        private Controls.CheckBoxEx CheckBoxItemFavorite;
        private Label LabelBarcodeCaption;
        private Label LabelItemBarcode;
        private Label LabelItemNote;
        private Controls.ButtonEx ButtonItemNew;
        private Controls.ButtonEx ButtonItemSave;
        private Controls.ButtonEx ButtonItemDelete;
        private Controls.ButtonEx ButtonItemRestore;

        // カテゴリ管理タブ
        private Panel PanelCategoryTab;
        private Controls.DataGridViewEx DataGridViewCategories;
        private DataGridViewTextBoxColumn COL_CAT_ID;
        private DataGridViewTextBoxColumn COL_CAT_NAME;
        private DataGridViewTextBoxColumn COL_CAT_ITEM_COUNT;
        private DataGridViewTextBoxColumn COL_CAT_STATUS;
        private DataGridViewTextBoxColumn COL_CAT_DELETE_FLG;
        private Label LabelCatCount;
        private Controls.PanelEx PanelCatDetail;
        private Controls.PanelEx PanelCatModeHeader;
        private Label LabelCatMode;
        private Label LabelCatIdCaption;
        private Label LabelCatId;
        private Label LabelCatStatusCaption;
        private Label LabelCatStatusValue;
        private Label LabelCatNameCaption;
        private Controls.TextBoxEx TextBoxCatName;
        private Label LabelCatNote;
        private Controls.ButtonEx ButtonCatNew;
        private Controls.ButtonEx ButtonCatSave;
        private Controls.ButtonEx ButtonCatDelete;
        private Controls.ButtonEx ButtonCatRestore;

        // 時間料金管理タブ
        private Panel PanelHourlyTab;
        private Controls.DataGridViewEx DataGridViewHourly;
        private DataGridViewTextBoxColumn COL_HOURLY_ID;
        private DataGridViewTextBoxColumn COL_HOURLY_PLAN;
        private DataGridViewTextBoxColumn COL_HOURLY_NAME;
        private DataGridViewTextBoxColumn COL_HOURLY_PRICE;
        private DataGridViewTextBoxColumn COL_HOURLY_FAVORITE;
        private DataGridViewTextBoxColumn COL_HOURLY_STATUS;
        private DataGridViewTextBoxColumn COL_HOURLY_PLAN_TYPE;
        private DataGridViewTextBoxColumn COL_HOURLY_FAVORITE_FLG;
        private DataGridViewTextBoxColumn COL_HOURLY_DELETE_FLG;
        private Label LabelHourlyCount;
        private Controls.PanelEx PanelHourlyDetail;
        private Controls.PanelEx PanelHourlyModeHeader;
        private Label LabelHourlyMode;
        private Label LabelHourlyIdCaption;
        private Label LabelHourlyId;
        private Label LabelHourlyStatusCaption;
        private Label LabelHourlyStatusValue;
        private Label LabelHourlyPlanCaption;
        private ComboBox ComboBoxHourlyPlan;
        private Label LabelHourlyNameCaption;
        private Controls.TextBoxEx TextBoxHourlyName;
        private Label LabelHourlyPriceCaption;
        private Controls.TextBoxEx TextBoxHourlyPrice;
        private Label LabelHourlyPriceUnit;
        private Controls.ButtonEx ButtonHourlyPlus500;
        private Controls.ButtonEx ButtonHourlyPlus1000;
        private Controls.ButtonEx ButtonHourlyPlus5000;
        private Controls.ButtonEx ButtonHourlyPlus10000;
        private Controls.ButtonEx ButtonHourlyPriceClear;
        private Label LabelHourlyOptionCaption;
        private Controls.CheckBoxEx CheckBoxHourlyFavorite;
        private Label LabelHourlyBarcodeCaption;
        private Label LabelHourlyBarcode;
        private Label LabelHourlyNote;
        private Controls.ButtonEx ButtonHourlyNew;
        private Controls.ButtonEx ButtonHourlySave;
        private Controls.ButtonEx ButtonHourlyDelete;
        private Controls.ButtonEx ButtonHourlyRestore;

        // 削除／復元ボタンの有効時の配色
        private readonly Color DeleteButtonActiveColor = Color.FromArgb(180, 70, 70);
        /// <summary>
        /// Colours used for the delete and restore buttons while they are enabled.
        /// </summary>
        private readonly Color RestoreButtonActiveColor = Color.FromArgb(56, 138, 96);

        // ====================================================
        // コンストラクタ
        // ====================================================
        public FormItemMaintenance()
        {
            this.InitializeComponent();
            // Runs after the designer controls exist. Save still null-checks each inventory
            // control and falls back to an empty string or 0.
            this.InitializeItemInventoryControls();
            Classes.Functions.RoundedCornersForm(this);
            this.Initialize();
        }

        protected override CreateParams CreateParams => base.CreateParams;

        private void FormItemMaintenance_Load(object sender, EventArgs e)
        {
            // ★在庫管理対応: 旧 M_ITEM に存在しない JAN/仕入値/在庫テーブルを補完する
            ItemMasterMigration.EnsureMigrated();
            // Runs before LoadCastFeeTypeCombo and ReadCastFees, the two calls that fill the staff
            // fee tab.
            BuildCastFeeTabUi();
            LoadCategoryCombos();
            LoadHourlyPlanCombo();
            LoadCastFeeTypeCombo();
            // Each list is read once with no ID to reselect. Products pass true, the same flag
            // used after a new product is inserted. UpdateTabVisibility runs last and shows only
            // the checked tab's panel.
            ReadItems(null, true);
            ReadCategories();
            ReadHourlyRates();
            ReadCastFees();
            UpdateTabVisibility();
        }

        private void FormItemMaintenance_FormClosing(object sender, FormClosingEventArgs e)
        {
            // Closing the form by any route also dismisses the on-screen keyboard, so the keyboard
            // never outlives the form.
            TouchKeyboard.Close();
        }

        private void ButtonClose_Click(object sender, EventArgs e)
        {
            TouchKeyboard.Close();
            this.Close();
            // Dispose follows Close so the form's controls are released at once.
            this.Dispose();
        }

        // ====================================================
        // タブ切替
        // ====================================================
        private void RadioTab_CheckedChanged(object sender, EventArgs e)
        {
            var radio = sender as RadioButton;
            // CheckedChanged fires for the radio being unchecked as well as for the one being
            // checked. Only the checked one continues, so the panels switch once per tab change.
            if (radio == null || !radio.Checked) return;
            TouchKeyboard.Close();
            UpdateTabVisibility();
        }

        // ====================================================
        // 商品マスタ ── 絞込 ＋ 一覧読込
        // ====================================================
        private void ComboBoxFilterCategory_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Ignored while IsLoading is set. This is how ButtonClearSearch_Click resets this
            // combo without causing a second reload.
            if (IsLoading) return;
            ReadItems(null, false);
        }

        private void ButtonSearch_Click(object sender, EventArgs e)
        {
            TouchKeyboard.Close();
            ReadItems(null, false);
        }

        private void ButtonClearSearch_Click(object sender, EventArgs e)
        {
            TouchKeyboard.Close();
            // Clearing the text and resetting the combo would otherwise reach ReadItems through
            // the filter handler. Muting them leaves a single reload at the end. The filter goes
            // back to index 0 only when the combo has entries.
            IsLoading = true;
            TextBoxSearch.Text = string.Empty;
            if (ComboBoxFilterCategory.Items.Count > 0)
                ComboBoxFilterCategory.SelectedIndex = 0;
            IsLoading = false;
            ReadItems(null, false);
        }

        private void TextBoxSearch_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.KeyCode == Keys.Return)
            {
                // SuppressKeyPress stops Enter from reaching the text box, so no character or beep
                // follows the search.
                e.SuppressKeyPress = true;
                TouchKeyboard.Close();
                ReadItems(null, false);
            }
        }

        private void CheckBoxShowDeleted_CheckedChanged(object sender, EventArgs e)
        {
            if (IsLoading) return;
            // The show-deleted box filters all four lists, so each is reloaded. Each current
            // selection is passed back in so the same row stays selected if it is still listed.
            ReadItems(SelectedItemId, false);
            ReadCategories(SelectedCategoryId);
            ReadHourlyRates(SelectedHourlyRateId);
            ReadCastFees(SelectedCastFeeId);
        }

        // ====================================================
        // 商品マスタ ── DataGridView 行クリック（編集モード遷移）
        // ====================================================
        private void DataGridViewItems_CellClick(object sender, DataGridViewCellEventArgs e)
        {
            // RowIndex is -1 for the header row, which has no record to open.
            if (IsLoading || e.RowIndex < 0) return;
            SetItemEditMode(DataGridViewItems.Rows[e.RowIndex]);
        }

        private void DataGridViewItems_SelectionChanged(object sender, EventArgs e)
        {
            // Skipped while IsLoading is set. Keyboard moves arrive here and clicks also arrive
            // through CellClick; both end in SetItemEditMode.
            if (IsLoading) return;
            if (DataGridViewItems.SelectedRows.Count > 0)
                SetItemEditMode(DataGridViewItems.SelectedRows[0]);
        }

        private void ComboBoxItemCategory_SelectedIndexChanged(object sender, EventArgs e)
        {
            // The category pill buttons and the barcode preview both depend on the chosen
            // category, so both refresh on every change.
            UpdateCategoryPillSelection();
            UpdateBarcodePreview();
        }

        private void TextBoxItemPrice_KeyPress(object sender, KeyPressEventArgs e)
        {
            // Only digits and control keys such as Backspace get through. Pasted text is not
            // filtered here, which is why Save parses the price again.
            if (!Char.IsControl(e.KeyChar) && !Char.IsDigit(e.KeyChar))
                e.Handled = true;
        }

        private void ButtonPriceQuickAdd_Click(object sender, EventArgs e)
        {
            var button = sender as Button;
            if (button == null || button.Tag == null) return;
            // Each quick-add button carries its increment in Tag. Commas are stripped before
            // parsing, and the sum is done in long and then capped. For example, with 99,999,500
            // showing, +1000 gives 100000500, which is cut to 99999999 and written back without
            // commas.
            int addValue = Convert.ToInt32(button.Tag);
            long current = Extensions.ToInt32(TextBoxItemPrice.Text.Replace(",", ""));
            long newValue = current + addValue;
            if (newValue > 99999999) newValue = 99999999;
            TextBoxItemPrice.Text = newValue.ToString();
        }

        private void ButtonPriceClear_Click(object sender, EventArgs e)
        {
            // Resets to "0" rather than to empty text, because an empty box would fail Save's
            // price parse.
            TextBoxItemPrice.Text = "0";
        }

        private void ButtonItemNew_Click(object sender, EventArgs e)
        {
            SetItemNewMode();
            TextBoxItemName.Focus();
        }

        private void ButtonItemSave_Click(object sender, EventArgs e)
        {
            TouchKeyboard.Close();

            // Validation runs in the order category, name, price and stops at the first failure. A
            // missing category, or one with an Id of 0 or below, is refused.
            var category = ComboBoxItemCategory.SelectedItem as CategoryOption;
            if (category == null || category.Id <= 0)
            {
                FormMessageBox.Show("カテゴリを選択してください。\nカテゴリがない場合は「カテゴリ管理」から追加してください。", MessageBoxIcon.Warning);
                return;
            }

            string itemName = TextBoxItemName.Text.Trim();
            if (string.IsNullOrEmpty(itemName))
            {
                FormMessageBox.Show("商品名を入力してください。", MessageBoxIcon.Warning);
                TextBoxItemName.Focus();
                return;
            }

            int priceVal;
            // Commas are removed before parsing, so "1,500" is accepted as 1500. Text beyond int
            // range fails TryParse and is refused in the same way as a negative value.
            if (!int.TryParse(TextBoxItemPrice.Text.Trim().Replace(",", ""), out priceVal) || priceVal < 0)
            {
                FormMessageBox.Show("価格は0以上の数値で入力してください。", MessageBoxIcon.Warning);
                TextBoxItemPrice.Focus();
                return;
            }

            int normalFlg = CheckBoxItemNormal.Checked ? 1 : 0;
            int deliveryFlg = CheckBoxItemDelivery.Checked ? 1 : 0;
            int favoriteFlg = CheckBoxItemFavorite.Checked ? 1 : 0;
            // ★JANコード・仕入値・在庫管理値を取得
            string janCode = InventoryManager.NormalizeBarcode(TextBoxItemJanCode?.Text ?? "");
            int costPrice  = NumericItemCostPrice  != null ? (int)NumericItemCostPrice.Value  : 0;
            int stockManageFlg = (CheckBoxItemStockManage != null && CheckBoxItemStockManage.Checked) ? 1 : 0;
            int minStockQty    = NumericItemMinStock    != null ? (int)NumericItemMinStock.Value    : 0;

            // No selected ID means new-entry mode, so this branch inserts. Otherwise the else
            // branch updates the selected row.
            if (!SelectedItemId.HasValue)
            {
                // Called before each write so that the four inventory columns named in the SQL are
                // present.
                ItemMasterMigration.EnsureInventorySchema();
                var parameters = new List<SQLiteParameter>
                {
                    DataAccess.CreateParameter("@CATEGORY_ID", category.Id),
                    DataAccess.CreateParameter("@ITEM_NAME", itemName),
                    DataAccess.CreateParameter("@PRICE", priceVal),
                    DataAccess.CreateParameter("@NORMAL", normalFlg),
                    DataAccess.CreateParameter("@DELIVERY", deliveryFlg),
                    DataAccess.CreateParameter("@FAVORITE", favoriteFlg),
                    // ★追加
                    DataAccess.CreateParameter("@JAN_CODE",        janCode),
                    DataAccess.CreateParameter("@COST_PRICE",       costPrice),
                    DataAccess.CreateParameter("@STOCK_MANAGE_FLG", stockManageFlg),
                    DataAccess.CreateParameter("@MIN_STOCK_QTY",    minStockQty)
                };
                // New products always start with DELETE_FLG 0, that is, on sale.
                var sql = "INSERT INTO M_ITEM "
                        + "(CATEGORY_ID, ITEM_NAME, PRICE, NORMAL, DELIVERY, FAVORITE, DELETE_FLG, JAN_CODE, COST_PRICE, STOCK_MANAGE_FLG, MIN_STOCK_QTY) "
                        + "VALUES "
                        + "(@CATEGORY_ID, @ITEM_NAME, @PRICE, @NORMAL, @DELIVERY, @FAVORITE, 0, @JAN_CODE, @COST_PRICE, @STOCK_MANAGE_FLG, @MIN_STOCK_QTY)";
                // When Execute returns false, nothing is reloaded, so the panel keeps what the
                // user typed.
                if (DataAccess.Execute(sql, parameters))
                {
                    // After the reload, the editor's category combo is set back to the category
                    // just used and the pills are synced, so a run of entries in one category
                    // needs no reselection. The category list is reread because it carries an item
                    // count column.
                    int savedCategoryId = category.Id;
                    InventoryManager.NotifyStockChanged();  // ★追加
                    ReadItems(null, true);
                    SelectCategoryOption(ComboBoxItemCategory, savedCategoryId);
                    UpdateCategoryPillSelection();
                    ReadCategories(SelectedCategoryId);
                    // ★変更: ダイアログを出さずスパークメッセージで通知 (新規モードへ戻る = 続けて入力可能)
                    //   登録完了メッセージにはユーザが入力した商品名のみ表示
                    ShowQuickFeedback(string.Format("✓ 「{0}（{1:N0}円）」を登録しました！続けて登録できます", itemName, priceVal), true);
                    TextBoxItemName.Focus();
                }
            }
            else
            {
                int itemId = SelectedItemId.Value;
                ItemMasterMigration.EnsureInventorySchema();
                var parameters = new List<SQLiteParameter>
                {
                    DataAccess.CreateParameter("@ITEM_ID", itemId),
                    DataAccess.CreateParameter("@CATEGORY_ID", category.Id),
                    DataAccess.CreateParameter("@ITEM_NAME", itemName),
                    DataAccess.CreateParameter("@PRICE", priceVal),
                    DataAccess.CreateParameter("@NORMAL", normalFlg),
                    DataAccess.CreateParameter("@DELIVERY", deliveryFlg),
                    DataAccess.CreateParameter("@FAVORITE", favoriteFlg),
                    // ★追加
                    DataAccess.CreateParameter("@JAN_CODE",         janCode),
                    DataAccess.CreateParameter("@COST_PRICE",        costPrice),
                    DataAccess.CreateParameter("@STOCK_MANAGE_FLG",  stockManageFlg),
                    DataAccess.CreateParameter("@MIN_STOCK_QTY",     minStockQty)
                };
                var sql = "UPDATE M_ITEM SET CATEGORY_ID = @CATEGORY_ID, ITEM_NAME = @ITEM_NAME, PRICE = @PRICE,"
                        + " NORMAL = @NORMAL, DELIVERY = @DELIVERY, FAVORITE = @FAVORITE,"
                        + " JAN_CODE = @JAN_CODE, COST_PRICE = @COST_PRICE,"
                        + " STOCK_MANAGE_FLG = @STOCK_MANAGE_FLG, MIN_STOCK_QTY = @MIN_STOCK_QTY"
                        + " WHERE ITEM_ID = @ITEM_ID";
                if (DataAccess.Execute(sql, parameters))
                {
                    InventoryManager.NotifyStockChanged();  // ★追加
                    // Reloading with itemId keeps the edited row selected after the refresh.
                    ReadItems(itemId, false);
                    ReadCategories(SelectedCategoryId);
                    // ★変更: 更新完了メッセージにもユーザが入力した商品名のみ表示
                    ShowQuickFeedback(string.Format("✓ 「{0}（{1:N0}円）」を更新しました", itemName, priceVal), true);
                }
            }
        }

        private void ButtonItemDelete_Click(object sender, EventArgs e)
        {
            TouchKeyboard.Close();
            // Returns without a prompt when nothing is selected or the row is already deleted.
            if (!SelectedItemId.HasValue || SelectedItemDeleteFlg == 1) return;

            int itemId = SelectedItemId.Value;
            string itemName = TextBoxItemName.Text.Trim();
            var result = FormMessageBox.Show(
                string.Format("商品「{0}」（ID:{1}）を削除します。\nよろしいですか？", itemName, itemId),
                MessageBoxIcon.Question);
            if (result != System.Windows.Forms.DialogResult.Yes) return;

            var parameters = new List<SQLiteParameter>
            {
                DataAccess.CreateParameter("@ITEM_ID", itemId)
            };
            // Soft delete: the row stays in M_ITEM with DELETE_FLG set to 1, which Restore later
            // sets back to 0.
            if (DataAccess.Execute("UPDATE M_ITEM SET DELETE_FLG = 1 WHERE ITEM_ID = @ITEM_ID", parameters))
            {
                FormMessageBox.Show(string.Format("商品「{0}」を削除しました。", itemName), MessageBoxIcon.Information);
                // The deleted row is reselected only when deleted rows are shown. Otherwise it has
                // left the list, so null is passed.
                ReadItems(CheckBoxShowDeleted.Checked ? (int?)itemId : null, false);
                ReadCategories(SelectedCategoryId);
            }
        }

        private void ButtonItemRestore_Click(object sender, EventArgs e)
        {
            TouchKeyboard.Close();
            // Returns without a prompt when nothing is selected or the row is not deleted.
            if (!SelectedItemId.HasValue || SelectedItemDeleteFlg == 0) return;

            int itemId = SelectedItemId.Value;
            string itemName = TextBoxItemName.Text.Trim();
            var result = FormMessageBox.Show(
                string.Format("削除済の商品「{0}」（ID:{1}）を販売状態に復元します。\nよろしいですか？", itemName, itemId),
                MessageBoxIcon.Question);
            if (result != System.Windows.Forms.DialogResult.Yes) return;

            var parameters = new List<SQLiteParameter>
            {
                DataAccess.CreateParameter("@ITEM_ID", itemId)
            };
            if (DataAccess.Execute("UPDATE M_ITEM SET DELETE_FLG = 0 WHERE ITEM_ID = @ITEM_ID", parameters))
            {
                FormMessageBox.Show(string.Format("商品「{0}」を復元しました。", itemName), MessageBoxIcon.Information);
                // A restored row is listed whether or not deleted rows are shown, so its ID is
                // always reselected.
                ReadItems(itemId, false);
                ReadCategories(SelectedCategoryId);
            }
        }

        // ====================================================
        // カテゴリ管理
        // ====================================================
        private void DataGridViewCategories_CellClick(object sender, DataGridViewCellEventArgs e)
        {
            if (IsLoading || e.RowIndex < 0) return;
            SetCategoryEditMode(DataGridViewCategories.Rows[e.RowIndex]);
        }

        private void DataGridViewCategories_SelectionChanged(object sender, EventArgs e)
        {
            if (IsLoading) return;
            if (DataGridViewCategories.SelectedRows.Count > 0)
                SetCategoryEditMode(DataGridViewCategories.SelectedRows[0]);
        }

        private void ButtonCatNew_Click(object sender, EventArgs e)
        {
            SetCategoryNewMode();
            TextBoxCatName.Focus();
        }

        private void ButtonCatSave_Click(object sender, EventArgs e)
        {
            TouchKeyboard.Close();

            string categoryName = TextBoxCatName.Text.Trim();
            if (string.IsNullOrEmpty(categoryName))
            {
                FormMessageBox.Show("カテゴリ名を入力してください。", MessageBoxIcon.Warning);
                TextBoxCatName.Focus();
                return;
            }

            // Unlike products, categories ask for confirmation on both insert and update.
            if (!SelectedCategoryId.HasValue)
            {
                var confirm = FormMessageBox.Show(
                    string.Format("カテゴリ「{0}」を新規登録します。\nよろしいですか？", categoryName),
                    MessageBoxIcon.Question);
                if (confirm != System.Windows.Forms.DialogResult.Yes) return;

                var parameters = new List<SQLiteParameter>
                {
                    DataAccess.CreateParameter("@NAME", categoryName)
                };
                if (DataAccess.Execute("INSERT INTO M_ITEM_CATEGORY (NAME, DELETE_FLG) VALUES (@NAME, 0)", parameters))
                {
                    // The new ID is taken as the highest CATEGORY_ID after the insert. IFNULL
                    // turns the NULL from an empty table into 0.
                    int newCategoryId = Extensions.ToInt32(DataAccess.SelectOne("SELECT IFNULL(MAX(CATEGORY_ID), 0) FROM M_ITEM_CATEGORY"));
                    FormMessageBox.Show(string.Format("カテゴリ「{0}」（ID:{1}）を登録しました。", categoryName, newCategoryId), MessageBoxIcon.Information);
                    // The category combos are rebuilt so the new name appears in the product
                    // filter and editor. The product list is reread with its current selection
                    // kept.
                    LoadCategoryCombos();
                    ReadCategories(newCategoryId);
                    ReadItems(SelectedItemId, false);
                }
            }
            else
            {
                int catId = SelectedCategoryId.Value;
                var confirm = FormMessageBox.Show(
                    string.Format("カテゴリ「{0}」（ID:{1}）を更新します。\nよろしいですか？", categoryName, catId),
                    MessageBoxIcon.Question);
                if (confirm != System.Windows.Forms.DialogResult.Yes) return;

                var parameters = new List<SQLiteParameter>
                {
                    DataAccess.CreateParameter("@CATEGORY_ID", catId),
                    DataAccess.CreateParameter("@NAME", categoryName)
                };
                if (DataAccess.Execute("UPDATE M_ITEM_CATEGORY SET NAME = @NAME WHERE CATEGORY_ID = @CATEGORY_ID", parameters))
                {
                    FormMessageBox.Show(string.Format("カテゴリ「{0}」（ID:{1}）を更新しました。", categoryName, catId), MessageBoxIcon.Information);
                    // A renamed category reaches the combos and the product grid's category column
                    // only through these reloads.
                    LoadCategoryCombos();
                    ReadCategories(catId);
                    ReadItems(SelectedItemId, false);
                }
            }
        }
    }
}
