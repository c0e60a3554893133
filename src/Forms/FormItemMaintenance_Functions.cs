/*
 * Holds the form's setup and list-loading helpers. They configure the grids, switch which tab
 * panel is visible, rebuild the category combo boxes while keeping their selections, and load the
 * item list before putting the edit panel into edit or new mode. While they change selections they
 * set the shared IsLoading flag, so guarded grid and combo events skip their work.
 * LoadCategoryCombos and SetItemNewMode restore the flag's previous value so they can run inside
 * another load; ReadItems always clears it at the end. ReadItems builds its SQL from the
 * show-deleted box, the filter combo and the search text, so the combos must be rebuilt first
 * whenever categories change.
 */
using System;
using System.Data;
using System.Data.SQLite;
using System.Drawing;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using ObtaFen.Net.Classes;
using System.Collections.Generic;
namespace ObtaFen.Net.Forms
{
    public partial class FormItemMaintenance
    {
        // ==========================================
        // 共通・初期化処理
        // ==========================================
        private void Initialize()
        {
            // Auto-generation is off, so binding a DataTable fills only the grids' own columns,
            // which the code looks up by names such as COL_ITEM_ID.
            DataGridViewItems.AutoGenerateColumns = false;
            DataGridViewCategories.AutoGenerateColumns = false;
            DataGridViewHourly.AutoGenerateColumns = false;

            // DataGridView のダブルバッファ有効化（ちらつき防止・再描画高速化）
            Functions.EnableDoubleBuffering(DataGridViewItems);
            Functions.EnableDoubleBuffering(DataGridViewCategories);
            Functions.EnableDoubleBuffering(DataGridViewHourly);
        }

        private void UpdateTabVisibility()
        {
            // Each tab radio button shows its own panel. The checked button's text turns
            // WhiteSmoke and the others turn black.
            bool isItem = RadioTabItem.Checked;
            bool isCat = RadioTabCategory.Checked;
            bool isHourly = RadioTabHourly.Checked;
            // The cast-fee radio button and panel are null-checked, so the method works whether or
            // not they were created.
            bool isCastFee = RadioTabCastFee != null && RadioTabCastFee.Checked;

            PanelItemTab.Visible = isItem;
            PanelCategoryTab.Visible = isCat;
            PanelHourlyTab.Visible = isHourly;
            if (PanelCastFeeTab != null) PanelCastFeeTab.Visible = isCastFee;

            // 絞り込み操作群は商品タブ専用
            LabelFilterCategory.Visible = isItem;
            ComboBoxFilterCategory.Visible = isItem;
            TextBoxSearch.Visible = isItem;
            ButtonSearch.Visible = isItem;
            ButtonClearSearch.Visible = isItem;

            RadioTabItem.ForeColor = isItem ? Color.WhiteSmoke : Color.Black;
            RadioTabCategory.ForeColor = isCat ? Color.WhiteSmoke : Color.Black;
            RadioTabHourly.ForeColor = isHourly ? Color.WhiteSmoke : Color.Black;
            if (RadioTabCastFee != null) RadioTabCastFee.ForeColor = isCastFee ? Color.WhiteSmoke : Color.Black;

            // 背景色も切り替える（Mono は FlatAppearance.CheckedBackColor を描かず、選択タブの白文字が見えない）
            RadioTabItem.BackColor = isItem ? Color.FromArgb(75, 75, 75) : Color.Gainsboro;
            RadioTabCategory.BackColor = isCat ? Color.FromArgb(75, 75, 75) : Color.Gainsboro;
            RadioTabHourly.BackColor = isHourly ? Color.FromArgb(75, 75, 75) : Color.Gainsboro;
            if (RadioTabCastFee != null) RadioTabCastFee.BackColor = isCastFee ? Color.FromArgb(75, 75, 75) : Color.Gainsboro;
        }

        private void LoadCategoryCombos()
        {
            // The previous flag value is restored in finally instead of being set to false, so
            // calling this from inside another load keeps that load's guard in place.
            bool prevIsLoading = IsLoading;
            IsLoading = true;
            try
            {
                // 各コンボの現在ID（ロード前の選択値）を保持
                int? prevFilterId = (ComboBoxFilterCategory.SelectedItem as CategoryOption)?.Id;
                int? prevItemCatId = (ComboBoxItemCategory.SelectedItem as CategoryOption)?.Id;

                DataTable dtCats = DataAccess.Select("SELECT CATEGORY_ID, NAME FROM M_ITEM_CATEGORY WHERE DELETE_FLG = 0 ORDER BY CATEGORY_ID");

                ComboBoxFilterCategory.Items.Clear();
                // The filter combo starts with an entry whose Id is 0. ReadItems and
                // SetItemNewMode treat an Id of 0 or below as no filter. The item combo has no
                // such entry.
                ComboBoxFilterCategory.Items.Add(new CategoryOption { Id = 0, Name = "すべて" });

                ComboBoxItemCategory.Items.Clear();

                foreach (DataRow row in dtCats.Rows)
                {
                    int id = Extensions.ToInt32(row["CATEGORY_ID"].ToString());
                    string name = row["NAME"].ToString();
                    ComboBoxFilterCategory.Items.Add(new CategoryOption { Id = id, Name = name });
                    ComboBoxItemCategory.Items.Add(new CategoryOption { Id = id, Name = name });
                }

                // If the previous filter category is gone, for example just deleted, the fallback
                // selects index 0, which is the "すべて" entry.
                SelectCategoryOption(ComboBoxFilterCategory, prevFilterId ?? 0);
                // With no previous item category, for example on first load, the first live
                // category is chosen.
                if (prevItemCatId.HasValue)
                {
                    SelectCategoryOption(ComboBoxItemCategory, prevItemCatId.Value);
                }
                else if (ComboBoxItemCategory.Items.Count > 0)
                {
                    ComboBoxItemCategory.SelectedIndex = 0;
                }

                RebuildCategoryPillButtons();
            }
            finally
            {
                IsLoading = prevIsLoading;
            }
        }

        /// <summary>
        /// Selects by ID with a linear scan. When the ID is not found it falls back to the first
        /// entry, and it leaves the selection unchanged only when the combo is empty.
        /// </summary>
        private void SelectCategoryOption(ComboBox combo, int categoryId)
        {
            for (int i = 0; i < combo.Items.Count; i++)
            {
                var opt = combo.Items[i] as CategoryOption;
                if (opt != null && opt.Id == categoryId)
                {
                    combo.SelectedIndex = i;
                    return;
                }
            }
            if (combo.Items.Count > 0) combo.SelectedIndex = 0;
        }

        // ==========================================
        // 商品タブ
        // ==========================================
        /// <summary>
        /// 商品一覧を再読込し、指定IDの行を選択状態にする。<paramref name="selectItemId"/> が null の場合は
        /// 先頭行を選択して編集モードにする。新規登録モードで再読込したい場合（登録直後のフォーカス戻し）は
        /// <paramref name="startInNewMode"/> を true にする。
        /// </summary>
        private void ReadItems(int? selectItemId = null, bool startInNewMode = false)
        {
            // Unlike LoadCategoryCombos, this sets the flag to false unconditionally in finally.
            IsLoading = true;
            try
            {
                StringBuilder sb = new StringBuilder();
                List<SQLiteParameter> parameters = new List<SQLiteParameter>();

                // Runs before the SELECT, which reads the JAN_CODE, COST_PRICE, STOCK_MANAGE_FLG
                // and MIN_STOCK_QTY columns.
                ItemMasterMigration.EnsureInventorySchema();

                sb.AppendLine("SELECT");
                sb.AppendLine("  I.ITEM_ID,");
                sb.AppendLine("  I.CATEGORY_ID,");
                // The LEFT JOIN keeps items whose category row is missing; they are listed under
                // the placeholder name. Soft-deleted categories still join and show their name.
                sb.AppendLine("  IFNULL(C.NAME, '（未分類）') AS CATEGORY_NAME,");
                sb.AppendLine("  I.ITEM_NAME,");
                sb.AppendLine("  I.PRICE,");
                // NORMAL defaults to 1 and the other flags to 0, so a null column reads as a
                // normal item with no delivery, favorite or stock management.
                sb.AppendLine("  IFNULL(I.NORMAL, 1) AS NORMAL,");
                sb.AppendLine("  IFNULL(I.DELIVERY, 0) AS DELIVERY,");
                sb.AppendLine("  IFNULL(I.FAVORITE, 0) AS FAVORITE,");
                sb.AppendLine("  IFNULL(I.JAN_CODE, '') AS JAN_CODE,");
                sb.AppendLine("  IFNULL(I.COST_PRICE, 0) AS COST_PRICE,");
                sb.AppendLine("  IFNULL(I.STOCK_MANAGE_FLG, 0) AS STOCK_MANAGE_FLG,");
                sb.AppendLine("  IFNULL(I.MIN_STOCK_QTY, 0) AS MIN_STOCK_QTY,");
                sb.AppendLine("  I.DELETE_FLG,");
                sb.AppendLine("  CASE WHEN IFNULL(I.DELIVERY, 0) = 1 THEN '○' ELSE '―' END AS DELIVERY_TEXT,");
                sb.AppendLine("  CASE WHEN IFNULL(I.FAVORITE, 0) = 1 THEN '★' ELSE '―' END AS FAVORITE_TEXT,");
                sb.AppendLine("  CASE WHEN I.DELETE_FLG = 0 THEN '販売中' ELSE '削除済' END AS STATUS_TEXT");
                sb.AppendLine("FROM M_ITEM AS I");
                sb.AppendLine("LEFT JOIN M_ITEM_CATEGORY AS C ON C.CATEGORY_ID = I.CATEGORY_ID");
                // The constant condition lets each optional filter below be appended with AND.
                sb.AppendLine("WHERE 1 = 1");

                if (!CheckBoxShowDeleted.Checked)
                {
                    sb.AppendLine("AND I.DELETE_FLG = 0");
                }

                var selectedCatFilter = ComboBoxFilterCategory.SelectedItem as CategoryOption;
                if (selectedCatFilter != null && selectedCatFilter.Id > 0)
                {
                    sb.AppendLine("AND I.CATEGORY_ID = @FILTER_CAT_ID");
                    parameters.Add(DataAccess.CreateParameter("@FILTER_CAT_ID", selectedCatFilter.Id));
                }

                string keyword = TextBoxSearch.Text.Trim();
                if (!string.IsNullOrEmpty(keyword))
                {
                    sb.AppendLine("AND (I.ITEM_NAME LIKE @KEYWORD OR IFNULL(I.JAN_CODE, '') LIKE @KEYWORD OR CAST(I.ITEM_ID AS TEXT) LIKE @KEYWORD)");
                    // The keyword is wrapped in % for a substring match against the name, the JAN
                    // code and the ID as text. For example, "12" matches items 12, 112 and 120.
                    parameters.Add(DataAccess.CreateParameter("@KEYWORD", "%" + keyword + "%"));
                }

                // Live items sort before deleted ones, then by category, with favorites first,
                // then cheaper items first, and ID breaks ties.
                sb.AppendLine("ORDER BY I.DELETE_FLG ASC, I.CATEGORY_ID ASC, I.FAVORITE DESC, I.PRICE ASC, I.ITEM_ID ASC");

                DataTable dt = DataAccess.Select(sb.ToString(), parameters);
                DataGridViewItems.DataSource = dt;

                // Styling runs after binding because it works on the rows created from the new
                // DataSource.
                StyleItemRows();
                UpdateItemCountLabel(dt);

                // 先頭行（または指定 ID 行）を選択状態にする。商品が 1 件も無い
                // 場合でも編集欄が空のまますぐ編集できるよう新規モードへ切り替える。
                // startInNewMode=true の場合は新規モードのまま表示する。
                DataGridViewRow targetRow = null;
                if (!startInNewMode)
                {
                    if (selectItemId.HasValue)
                    {
                        // If the requested ID is filtered out or deleted, no row matches,
                        // targetRow stays null and the panel falls into new mode.
                        targetRow = DataGridViewItems.Rows.Cast<DataGridViewRow>()
                            .FirstOrDefault(r => Extensions.ToInt32(r.Cells["COL_ITEM_ID"].Value.ToString()) == selectItemId.Value);
                    }
                    else if (DataGridViewItems.Rows.Count > 0)
                    {
                        targetRow = DataGridViewItems.Rows[0];
                    }
                }

                // 先に既存選択を解除してから対象行を選択する。
                DataGridViewItems.ClearSelection();

                if (targetRow != null)
                {
                    targetRow.Selected = true;
                    // Setting CurrentCell to the name cell makes the grid's current row match the
                    // highlighted one.
                    DataGridViewItems.CurrentCell = targetRow.Cells["COL_ITEM_NAME"];
                    // 編集モードへ切替。
                    SetItemEditMode(targetRow);
                }
                else
                {
                    SetItemNewMode();
                }
            }
            finally
            {
                IsLoading = false;
            }
        }

        /// <summary>商品一覧の行を削除済／お気に入り等の色で塗り分ける。</summary>
        private void StyleItemRows()
        {
            foreach (DataGridViewRow row in DataGridViewItems.Rows)
            {
                // A deleted row is fully grayed with an IndianRed status. A live row gets a
                // SeaGreen status, and its star is orange only when it is a favorite.
                int deleted = Extensions.ToInt32(row.Cells["COL_ITEM_DELETE_FLG"].Value.ToString());
                int fav = Extensions.ToInt32(row.Cells["COL_ITEM_FAVORITE_FLG"].Value.ToString());
                if (deleted == 1)
                {
                    row.DefaultCellStyle.BackColor = System.Drawing.Color.Gainsboro;
                    row.DefaultCellStyle.ForeColor = System.Drawing.Color.DimGray;
                    row.DefaultCellStyle.SelectionBackColor = System.Drawing.Color.LightGray;
                    row.DefaultCellStyle.SelectionForeColor = System.Drawing.Color.DimGray;
                    row.Cells["COL_ITEM_STATUS"].Style.ForeColor = System.Drawing.Color.IndianRed;
                    row.Cells["COL_ITEM_STATUS"].Style.SelectionForeColor = System.Drawing.Color.IndianRed;
                }
                else
                {
                    row.Cells["COL_ITEM_STATUS"].Style.ForeColor = System.Drawing.Color.SeaGreen;
                    row.Cells["COL_ITEM_STATUS"].Style.SelectionForeColor = System.Drawing.Color.SeaGreen;
                    if (fav == 1)
                    {
                        row.Cells["COL_ITEM_FAVORITE"].Style.ForeColor = System.Drawing.Color.DarkOrange;
                        row.Cells["COL_ITEM_FAVORITE"].Style.SelectionForeColor = System.Drawing.Color.DarkOrange;
                    }
                }
            }
        }

        /// <summary>現在の絞り込み表示件数／商品マスタ全体の件数を表示する。</summary>
        private void UpdateItemCountLabel(DataTable displayedTable)
        {
            // The displayed count follows the filters, while the two totals ignore them and come
            // from separate queries. For example, the label can read 5 displayed, 40 live and 3
            // deleted.
            int displayed = displayedTable != null ? displayedTable.Rows.Count : 0;
            int total = Extensions.ToInt32(DataAccess.SelectOne("SELECT COUNT(*) FROM M_ITEM WHERE DELETE_FLG = 0"));
            int deleted = Extensions.ToInt32(DataAccess.SelectOne("SELECT COUNT(*) FROM M_ITEM WHERE DELETE_FLG = 1"));
            LabelItemCount.Text = string.Format("表示件数：{0}件 （全体：販売中 {1}件 / 削除済 {2}件）", displayed, total, deleted);
        }

        private void SetItemNewMode()
        {
            // Clearing the ID and setting the delete flag to 0 leaves no row as the edit target.
            SelectedItemId = null;
            SelectedItemDeleteFlg = 0;
            bool prevIsLoading = IsLoading;
            // ClearSelection raises selection events, so the flag is raised around it and handlers
            // guarded by IsLoading skip it. Restoring the previous value keeps a running ReadItems
            // guarded.
            IsLoading = true;
            DataGridViewItems.ClearSelection();
            IsLoading = prevIsLoading;

            // 見出しパネルを「新規登録」モードへ
            PanelItemModeHeader.BackColor = Color.FromArgb(37, 99, 235);
            LabelItemMode.Text = "＋ 新規商品を登録";
            LabelItemId.Text = "（自動採番）";
            LabelItemStatusValue.Text = "新規";
            // The header panel and the status badge use the same color, which marks new mode.
            LabelItemStatusValue.BackColor = Color.FromArgb(37, 99, 235);

            // 新規追加時は、絞り込みで分類が選択されていれば登録欄へ引き継ぐ
            var selectedCatFilter = ComboBoxFilterCategory.SelectedItem as CategoryOption;
            // A category chosen in the filter is carried into the new item. "すべて" (Id 0) or no
            // selection falls back to the first category.
            if (selectedCatFilter != null && selectedCatFilter.Id > 0)
            {
                SelectCategoryOption(ComboBoxItemCategory, selectedCatFilter.Id);
            }
            else if (ComboBoxItemCategory.Items.Count > 0)
            {
                ComboBoxItemCategory.SelectedIndex = 0;
            }

            // 分類ボタンの強調を新規選択（絞り込み／先頭）に同期する
            UpdateCategoryPillSelection();

            TextBoxItemName.Text = string.Empty;
            TextBoxItemPrice.Text = "0";
            CheckBoxItemNormal.Checked = true;
            CheckBoxItemDelivery.Checked = false;
            CheckBoxItemFavorite.Checked = false;
            // The inventory field controls are null-checked before they are reset.
            if (TextBoxItemJanCode != null) TextBoxItemJanCode.Text = string.Empty;
            if (NumericItemCostPrice != null) NumericItemCostPrice.Value = 0m;
            if (NumericItemMinStock != null) NumericItemMinStock.Value = 0m;
            if (CheckBoxItemStockManage != null) CheckBoxItemStockManage.Checked = false;

            UpdateBarcodePreview();
            UpdateItemActionLayout(true, false);
            UpdateAdvancedToggleLabel();

            // Shows a guidance message for the input order of category, name and price, and says
            // that tapping the list switches to editing.
            ShowQuickFeedback("①カテゴリ → ②商品名 → ③価格 を入力して登録（左の一覧をタップすると編集）", false);
        }
    }
}
