/*
 * Loads item categories and hourly rates from the database into two grids and drives a side panel
 * for each list. Both lists follow the same path: the Read method builds a query, filtered by
 * CheckBoxShowDeleted, binds the result, styles the rows, updates the count label and selects a
 * row. A selected row puts the panel into edit mode; an empty result or a missed id puts it into
 * new-entry mode. The shared IsLoading flag is held true while the code itself changes selections.
 * The Selected*Id and Selected*DeleteFlg fields record which entry the panel holds.
 */
using ObtaFen.Net.Classes;
using System.Data;
using System.Drawing;
using System.Linq;
using System.Text;
using System.Windows.Forms;

namespace ObtaFen.Net.Forms
{
    public partial class FormItemMaintenance : Form
    {
        #region "画面：大カテゴリ"

        /// <summary>
        /// 大カテゴリ一覧を取得してグリッドへ表示する
        /// 取得時点で表示用ステータスへ変換しておき、グリッド側は単純表示にする
        /// </summary>
        /// <param name="selectCategoryId">再表示後に選択状態にするカテゴリID</param>
        private void ReadCategories(int? selectCategoryId = null)
        {
            // The finally block always sets IsLoading back to false, even if the query or binding
            // throws.
            IsLoading = true;

            try
            {
                StringBuilder sb = new StringBuilder();
                sb.AppendLine("SELECT");
                sb.AppendLine("  C.CATEGORY_ID,");
                sb.AppendLine("  C.NAME,");
                // Only items that are not deleted are counted, so a category whose items are all
                // deleted shows 0.
                sb.AppendLine("  (SELECT COUNT(*) FROM M_ITEM I WHERE I.CATEGORY_ID = C.CATEGORY_ID AND I.DELETE_FLG = 0) AS ITEM_COUNT,");
                sb.AppendLine("  C.DELETE_FLG,");
                // The status text is produced in SQL, so the grid only displays it: flag 0 gives
                // the active label and any other value gives the deleted label.
                sb.AppendLine("  CASE WHEN C.DELETE_FLG = 0 THEN '有効' ELSE '削除済' END AS STATUS_TEXT");
                sb.AppendLine("FROM M_ITEM_CATEGORY AS C");
                // The always-true condition lets the optional filter below begin with AND whether
                // or not it is added.
                sb.AppendLine("WHERE 1 = 1");

                // With the checkbox off, deleted categories are left out; with it on, every
                // category is returned.
                if (!CheckBoxShowDeleted.Checked)
                {
                    sb.AppendLine("AND C.DELETE_FLG = 0");
                }

                // Active rows come first, then rows sort by id; for example, deleted id 1 with
                // active ids 2 and 3 shows as 2, 3, 1.
                sb.AppendLine("ORDER BY C.DELETE_FLG ASC, C.CATEGORY_ID ASC");

                // The later steps read the bound values through grid columns named COL_CAT_*, so
                // styling, counting and selection have to run after this binding.
                DataTable dt = DataAccess.Select(sb.ToString());
                DataGridViewCategories.DataSource = dt;

                // 削除済行は薄いグレー表示にする
                StyleCategoryRows();

                // 一覧データの件数を画面へ表示する
                UpdateCategoryCountLabel(dt);

                // 指定カテゴリがあれば再選択する。なければ先頭行を選択する
                DataGridViewRow target = null;
                // If the requested id is not in the result, for example a deleted category while
                // deleted rows are hidden, target stays null and the panel goes to new-entry mode
                // instead of the first row.
                if (selectCategoryId != null)
                {
                    target = DataGridViewCategories.Rows.Cast<DataGridViewRow>().FirstOrDefault(r => r.Cells["COL_CAT_ID"].Value.ToString().ToInt32() == selectCategoryId.Value);
                }
                else if (DataGridViewCategories.Rows.Count > 0)
                {
                    target = DataGridViewCategories.Rows[0];
                }

                // Clearing first leaves the target as the only selected row.
                DataGridViewCategories.ClearSelection();

                if (target != null)
                {
                    target.Selected = true;
                    // Setting CurrentCell also moves the grid's current row to the target and
                    // scrolls it into view.
                    DataGridViewCategories.CurrentCell = target.Cells["COL_CAT_NAME"];
                    SetCategoryEditMode(target);
                }
                else
                {
                    // This branch also covers an empty grid.
                    SetCategoryNewMode();
                }
            }
            finally
            {
                IsLoading = false;
            }
        }

        /// <summary>
        /// 削除済の大カテゴリ行を見分けやすく表示する
        /// </summary>
        private void StyleCategoryRows()
        {
            foreach (DataGridViewRow row in DataGridViewCategories.Rows)
            {
                // Only a flag of exactly 1 gets the grey treatment; every other value is styled as
                // active.
                int deleteFlg = row.Cells["COL_CAT_DELETE_FLG"].Value.ToString().ToInt32();

                if (deleteFlg == 1)
                {
                    // The selection colors are set as well, so a selected deleted row still reads
                    // as grey rather than taking the default highlight.
                    row.DefaultCellStyle.BackColor = Color.Gainsboro;
                    row.DefaultCellStyle.ForeColor = Color.DimGray;
                    row.DefaultCellStyle.SelectionBackColor = Color.LightGray;
                    row.DefaultCellStyle.SelectionForeColor = Color.DimGray;

                    // The cell-level style overrides the row's fore color for the status cell
                    // only.
                    row.Cells["COL_CAT_STATUS"].Style.ForeColor = Color.IndianRed;
                    row.Cells["COL_CAT_STATUS"].Style.SelectionForeColor = Color.IndianRed;
                }
                else
                {
                    row.Cells["COL_CAT_STATUS"].Style.ForeColor = Color.SeaGreen;
                    row.Cells["COL_CAT_STATUS"].Style.SelectionForeColor = Color.SeaGreen;
                }
            }
        }

        /// <summary>
        /// 大カテゴリ一覧の件数ラベルを更新する
        /// </summary>
        /// <param name="displayedTable">現在表示しているグリッドのデータ</param>
        private void UpdateCategoryCountLabel(DataTable displayedTable)
        {
            // A null table counts as 0. The totals below are queried separately, so they do not
            // depend on the checkbox; with 5 active and 2 deleted and the checkbox off, the label
            // shows 5 displayed, 5 active and 2 deleted.
            int displayedCount = displayedTable?.Rows.Count ?? 0;

            int activeCount = DataAccess.SelectOne("SELECT COUNT(*) FROM M_ITEM_CATEGORY WHERE DELETE_FLG = 0").ToInt32();
            int deletedCount = DataAccess.SelectOne("SELECT COUNT(*) FROM M_ITEM_CATEGORY WHERE DELETE_FLG = 1").ToInt32();

            LabelCatCount.Text = $"表示件数：{displayedCount}件 （全体：有効 {activeCount}件 / 削除済 {deletedCount}件）";
        }

        /// <summary>
        /// 大カテゴリの新規登録モードにする
        /// </summary>
        private void SetCategoryNewMode()
        {
            // A null id is what marks the panel as new-entry mode for the rest of the form.
            SelectedCategoryId = null;
            SelectedCategoryDeleteFlg = 0;

            // The caller's value is saved and restored rather than forced to false, because
            // ReadCategories calls this while already loading and resets the flag itself.
            bool saveIsLoading = IsLoading;
            IsLoading = true;

            // この2行は、SetCategoryNewModeの繰り返し発生を防ぐため必ず入れること
            DataGridViewCategories.ClearSelection();
            // The flag is restored straight after ClearSelection, so the field changes below run
            // with the caller's flag.
            IsLoading = saveIsLoading;

            PanelCatModeHeader.BackColor = Color.FromArgb(46, 117, 182);
            LabelCatMode.Text = "新規登録モード";
            LabelCatId.Text = "（自動採番）";
            LabelCatStatusValue.Text = "新規";
            LabelCatStatusValue.BackColor = Color.FromArgb(46, 117, 182);
            TextBoxCatName.Text = string.Empty;

            ButtonCatSave.Text = "登 録";
            // There is no stored record yet, so neither delete nor restore applies.
            ButtonCatDelete.Enabled = false;
            ButtonCatRestore.Enabled = false;
        }

        /// <summary>
        /// 大カテゴリ編集モードにする
        /// </summary>
        /// <param name="row">選択行</param>
        private void SetCategoryEditMode(DataGridViewRow row)
        {
            // A null name cell becomes an empty string; the id and flag cells are parsed through
            // ToInt32.
            int categoryId = row.Cells["COL_CAT_ID"].Value.ToString().ToInt32();
            string name = row.Cells["COL_CAT_NAME"].Value?.ToString() ?? string.Empty;
            int deleteFlg = row.Cells["COL_CAT_DELETE_FLG"].Value.ToString().ToInt32();

            // These fields are the panel's record of which category is being edited.
            SelectedCategoryId = categoryId;
            SelectedCategoryDeleteFlg = deleteFlg;

            if (deleteFlg == 0)
            {
                PanelCatModeHeader.BackColor = Color.FromArgb(75, 75, 75);
                LabelCatMode.Text = "編集モード（有効）";
                LabelCatStatusValue.Text = "有効";
                LabelCatStatusValue.BackColor = Color.SeaGreen;
            }
            else
            {
                PanelCatModeHeader.BackColor = Color.FromArgb(140, 75, 75);
                LabelCatMode.Text = "編集モード（削除済）";
                LabelCatStatusValue.Text = "削除済";
                LabelCatStatusValue.BackColor = Color.IndianRed;
            }

            LabelCatId.Text = categoryId.ToString();
            TextBoxCatName.Text = name;

            ButtonCatSave.Text = "更 新";
            // Delete is enabled only for flag 0 and Restore only for flag 1, so any other flag
            // leaves both disabled.
            ButtonCatDelete.Enabled = deleteFlg == 0;
            ButtonCatRestore.Enabled = deleteFlg == 1;
        }

        #endregion

        #region "画面：時間料金マスター"

        /// <summary>
        /// 時間料金画面の料金区分コンボボックスを初期化する
        /// 料金区分
        /// 1：１時間
        /// 2：無制限
        /// </summary>
        private void LoadHourlyPlanCombo()
        {
            // The flag is saved and restored, so this method can run inside a refresh without
            // ending it early.
            bool saveIsLoading = IsLoading;
            IsLoading = true;

            try
            {
                ComboBoxHourlyPlan.Items.Clear();
                // Each option's Id has to match a PLAN_TYPE value, because SetHourlyEditMode
                // passes the row's plan type to SelectCategoryOption on this combo.
                ComboBoxHourlyPlan.Items.Add(new CategoryOption { Id = 1, Name = "１時間" });
                ComboBoxHourlyPlan.Items.Add(new CategoryOption { Id = 2, Name = "無制限" });

                // The combo starts on the first option, Id 1.
                ComboBoxHourlyPlan.SelectedIndex = 0;
            }
            finally
            {
                IsLoading = saveIsLoading;
            }
        }

        /// <summary>
        /// 時間料金一覧を取得してグリッドへ表示する
        /// </summary>
        /// <param name="selectRateId">再表示後に選択状態にする時間料金ID</param>
        private void ReadHourlyRates(int? selectRateId = null)
        {
            // As in ReadCategories, the finally block always returns IsLoading to false.
            IsLoading = true;

            try
            {
                StringBuilder sb = new StringBuilder();
                sb.AppendLine("SELECT");
                sb.AppendLine("  RATE_ID,");
                sb.AppendLine("  PLAN_TYPE,");
                sb.AppendLine("  PLAN_NAME,");
                sb.AppendLine("  ITEM_NAME,");
                sb.AppendLine("  PRICE,");
                // Mapping NULL to 0 here means the favorite cell always holds a number when it is
                // parsed for styling and editing.
                sb.AppendLine("  IFNULL(FAVORITE, 0) AS FAVORITE,");
                sb.AppendLine("  DELETE_FLG,");
                // Only a value of exactly 1 shows a star; 0 and NULL both show a dash.
                sb.AppendLine("  CASE WHEN IFNULL(FAVORITE, 0) = 1 THEN '★' ELSE '―' END AS FAVORITE_TEXT,");
                sb.AppendLine("  CASE WHEN DELETE_FLG = 0 THEN '有効' ELSE '削除済' END AS STATUS_TEXT");
                sb.AppendLine("FROM M_HOURLY_RATE");
                sb.AppendLine("WHERE 1 = 1");

                if (!CheckBoxShowDeleted.Checked)
                {
                    sb.AppendLine("AND DELETE_FLG = 0");
                }

                // Active rows come first, then by plan type, then cheapest first, with ties broken
                // by id.
                sb.AppendLine("ORDER BY DELETE_FLG ASC, PLAN_TYPE ASC, PRICE ASC, RATE_ID ASC");

                DataTable dt = DataAccess.Select(sb.ToString());
                DataGridViewHourly.DataSource = dt;

                StyleHourlyRows();
                UpdateHourlyCountLabel(dt);

                DataGridViewRow target = null;
                // A missed id leads to new-entry mode here as well, not to the first row.
                if (selectRateId != null)
                {
                    target = DataGridViewHourly.Rows.Cast<DataGridViewRow>().FirstOrDefault(r => r.Cells["COL_HOURLY_ID"].Value.ToString().ToInt32() == selectRateId.Value);
                }
                else if (DataGridViewHourly.Rows.Count > 0)
                {
                    target = DataGridViewHourly.Rows[0];
                }

                DataGridViewHourly.ClearSelection();

                if (target != null)
                {
                    target.Selected = true;
                    // COL_HOURLY_NAME is used as the current cell, so the grid moves to and shows
                    // the target row.
                    DataGridViewHourly.CurrentCell = target.Cells["COL_HOURLY_NAME"];
                    SetHourlyEditMode(target);
                }
                else
                {
                    SetHourlyNewMode();
                }
            }
            finally
            {
                IsLoading = false;
            }
        }

        /// <summary>
        /// 時間料金行の色分け
        /// 削除済は薄いグレー表示にし、赤色ステータスで識別する
        /// お気に入りは★列を強調する
        /// </summary>
        private void StyleHourlyRows()
        {
            foreach (DataGridViewRow row in DataGridViewHourly.Rows)
            {
                int deleteFlg = row.Cells["COL_HOURLY_DELETE_FLG"].Value.ToString().ToInt32();
                // The favorite flag is read for every row but applied only to active rows, so a
                // deleted favorite stays grey.
                int favoriteFlg = row.Cells["COL_HOURLY_FAVORITE_FLG"].Value.ToString().ToInt32();

                if (deleteFlg == 1)
                {
                    row.DefaultCellStyle.BackColor = Color.Gainsboro;
                    row.DefaultCellStyle.ForeColor = Color.DimGray;
                    row.DefaultCellStyle.SelectionBackColor = Color.LightGray;
                    row.DefaultCellStyle.SelectionForeColor = Color.DimGray;

                    // This red status color overrides the grey row fore color for the status cell.
                    row.Cells["COL_HOURLY_STATUS"].Style.ForeColor = Color.IndianRed;
                    row.Cells["COL_HOURLY_STATUS"].Style.SelectionForeColor = Color.IndianRed;
                }
                else
                {
                    row.Cells["COL_HOURLY_STATUS"].Style.ForeColor = Color.SeaGreen;
                    row.Cells["COL_HOURLY_STATUS"].Style.SelectionForeColor = Color.SeaGreen;

                    // Only the star cell is recolored; the rest of the row keeps its default
                    // colors.
                    if (favoriteFlg == 1)
                    {
                        row.Cells["COL_HOURLY_FAVORITE"].Style.ForeColor = Color.DarkOrange;
                        row.Cells["COL_HOURLY_FAVORITE"].Style.SelectionForeColor = Color.DarkOrange;
                    }
                }
            }
        }

        /// <summary>
        /// 時間料金一覧の件数ラベルを更新する
        /// </summary>
        /// <param name="displayedTable">現在表示しているグリッドのデータ</param>
        private void UpdateHourlyCountLabel(DataTable displayedTable)
        {
            // The totals are counted from the whole table, independent of what the grid shows.
            int displayedCount = displayedTable?.Rows.Count ?? 0;

            int activeCount = DataAccess.SelectOne("SELECT COUNT(*) FROM M_HOURLY_RATE WHERE DELETE_FLG = 0").ToInt32();
            int deletedCount = DataAccess.SelectOne("SELECT COUNT(*) FROM M_HOURLY_RATE WHERE DELETE_FLG = 1").ToInt32();

            LabelHourlyCount.Text = $"表示件数：{displayedCount}件 （全体：有効 {activeCount}件 / 削除済 {deletedCount}件）";
        }

        /// <summary>
        /// 時間料金の新規登録モードにする
        /// </summary>
        private void SetHourlyNewMode()
        {
            // A null id makes the barcode preview below show its placeholder.
            SelectedHourlyRateId = null;
            SelectedHourlyRateDeleteFlg = 0;

            // The combo reset also runs under IsLoading, so both programmatic changes happen while
            // the flag is raised.
            bool saveIsLoading = IsLoading;
            IsLoading = true;

            // この2行は、SetHourlyNewModeの繰り返し発生を防ぐため必ず入れること
            DataGridViewHourly.ClearSelection();
            // Plan 1 is selected so that it matches the default name set below.
            SelectCategoryOption(ComboBoxHourlyPlan, 1);

            IsLoading = saveIsLoading;

            PanelHourlyModeHeader.BackColor = Color.FromArgb(46, 117, 182);
            LabelHourlyMode.Text = "新規登録モード";
            LabelHourlyId.Text = "（自動採番）";
            LabelHourlyStatusValue.Text = "新規";
            LabelHourlyStatusValue.BackColor = Color.FromArgb(46, 117, 182);

            // New entries start as the one-hour plan at price 0, and favorite is off.
            TextBoxHourlyName.Text = "時間料金（１時間）";
            TextBoxHourlyPrice.Text = "0";
            CheckBoxHourlyFavorite.Checked = false;

            // This runs after the id was cleared, so the preview shows the auto-issue text.
            UpdateHourlyBarcodePreview();

            ButtonHourlySave.Text = "登 録";
            ButtonHourlyDelete.Enabled = false;
            ButtonHourlyRestore.Enabled = false;
        }

        /// <summary>
        /// 時間料金の編集モードにする
        /// </summary>
        /// <param name="row">選択行</param>
        private void SetHourlyEditMode(DataGridViewRow row)
        {
            // All values come from the bound cells; only the name tolerates a null cell, and it
            // becomes an empty string.
            int rateId = row.Cells["COL_HOURLY_ID"].Value.ToString().ToInt32();
            int planType = row.Cells["COL_HOURLY_PLAN_TYPE"].Value.ToString().ToInt32();
            string name = row.Cells["COL_HOURLY_NAME"].Value?.ToString() ?? string.Empty;
            int price = row.Cells["COL_HOURLY_PRICE"].Value.ToString().ToInt32();
            int favoriteFlg = row.Cells["COL_HOURLY_FAVORITE_FLG"].Value.ToString().ToInt32();
            int deleteFlg = row.Cells["COL_HOURLY_DELETE_FLG"].Value.ToString().ToInt32();

            // These fields hold the rate being edited, and the barcode preview reads the id.
            SelectedHourlyRateId = rateId;
            SelectedHourlyRateDeleteFlg = deleteFlg;

            if (deleteFlg == 0)
            {
                PanelHourlyModeHeader.BackColor = Color.FromArgb(75, 75, 75);
                LabelHourlyMode.Text = "編集モード（有効）";
                LabelHourlyStatusValue.Text = "有効";
                LabelHourlyStatusValue.BackColor = Color.SeaGreen;
            }
            else
            {
                PanelHourlyModeHeader.BackColor = Color.FromArgb(140, 75, 75);
                LabelHourlyMode.Text = "編集モード（削除済）";
                LabelHourlyStatusValue.Text = "削除済";
                LabelHourlyStatusValue.BackColor = Color.IndianRed;
            }

            // The plan combo is changed under IsLoading, and the caller's flag is restored
            // afterwards.
            bool saveIsLoading = IsLoading;
            IsLoading = true;
            SelectCategoryOption(ComboBoxHourlyPlan, planType);
            IsLoading = saveIsLoading;

            LabelHourlyId.Text = rateId.ToString();
            TextBoxHourlyName.Text = name;
            TextBoxHourlyPrice.Text = price.ToString();
            CheckBoxHourlyFavorite.Checked = favoriteFlg == 1;

            // The preview reads both SelectedHourlyRateId and the combo, so it has to run after
            // both are set.
            UpdateHourlyBarcodePreview();

            ButtonHourlySave.Text = "更 新";
            // As with categories, only flag 0 enables Delete and only flag 1 enables Restore.
            ButtonHourlyDelete.Enabled = deleteFlg == 0;
            ButtonHourlyRestore.Enabled = deleteFlg == 1;
        }

        /// <summary>
        /// 時間料金の商品バーコードプレビューを更新する
        /// </summary>
        private void UpdateHourlyBarcodePreview()
        {
            // Without a rate id there is no number to build, so a placeholder is shown instead.
            if (SelectedHourlyRateId == null)
            {
                LabelHourlyBarcode.Text = "（登録時に自動発行）";
                return;
            }

            CategoryOption planOption = ComboBoxHourlyPlan.SelectedItem as CategoryOption;
            // With no option selected, the plan type falls back to 1.
            int planType = planOption?.Id ?? 1;

            // The barcode is "094", then the plan type padded to three digits, then the rate id
            // padded to six; plan 2 with rate 15 gives 094002000015. The widths are minimums, so
            // an id above 999999 gives a longer code.
            LabelHourlyBarcode.Text = $"094{planType:000}{SelectedHourlyRateId.Value:000000}";
        }

        #endregion
    }
}
