/*
 * Holds the screen's event handlers for soft-deleting and restoring categories, drawing combo
 * boxes, opening the touch keyboard, coloring action buttons, and running the hourly-rate tab.
 * Each write asks the user to confirm, then sets columns through DataAccess with parameterised
 * SQL. After a successful write it reloads the affected lists, so the grids and the edit panel
 * show the new state. The handlers read selection state that is set elsewhere: SelectedCategoryId,
 * SelectedHourlyRateId and the delete flags. Grid events are ignored while IsLoading is true, so a
 * reload does not switch the panel into edit mode.
 */
using System;
using System.Data;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using ObtaFen.Net.Classes;
namespace ObtaFen.Net.Forms
{
    public partial class FormItemMaintenance
    {
        // ==========================================
        // カテゴリ・共通イベント
        // ==========================================
        private void ButtonCatDelete_Click(object sender, EventArgs e)
        {
            TouchKeyboard.Close();
            // Returns silently when no category is selected or the selected one is already flagged
            // deleted (1), so a second delete does nothing.
            if (!SelectedCategoryId.HasValue || SelectedCategoryDeleteFlg == 1) return;

            int targetCatId = SelectedCategoryId.Value;
            string targetCatName = TextBoxCatName.Text.Trim();
            // Counts only live items (DELETE_FLG = 0) in the category. The count only changes the
            // wording of the warning; it never blocks the delete.
            int count = Extensions.ToInt32(DataAccess.SelectOne(
                "SELECT COUNT(*) FROM M_ITEM WHERE CATEGORY_ID = @CATEGORY_ID AND DELETE_FLG = 0",
                new System.Collections.Generic.List<System.Data.SQLite.SQLiteParameter>
                {
                    DataAccess.CreateParameter("@CATEGORY_ID", targetCatId)
                }));

            // With 2 live items the message names the category and says 2 items will stop
            // appearing on the menu screen. With 0 it is a plain confirmation showing the name and
            // ID.
            string msg = count > 0
                ? string.Format("カテゴリ「{0}」には有効な商品が {1}件 登録されています。\n削除するとメニュー画面に表示されなくなります。\nよろしいですか？", targetCatName, count)
                : string.Format("カテゴリ「{0}」（ID:{1}）を削除します。\nよろしいですか？", targetCatName, targetCatId);

            if (FormMessageBox.Show(msg, MessageBoxIcon.Question) != DialogResult.Yes) return;

            var catParams = new System.Collections.Generic.List<System.Data.SQLite.SQLiteParameter>
            {
                DataAccess.CreateParameter("@CATEGORY_ID", targetCatId)
            };
            // This is a soft delete: only the category's flag is set to 1. Its items keep their
            // CATEGORY_ID and their own DELETE_FLG.
            if (DataAccess.Execute(
                "UPDATE M_ITEM_CATEGORY SET DELETE_FLG = 1 WHERE CATEGORY_ID = @CATEGORY_ID",
                catParams))
            {
                FormMessageBox.Show("カテゴリ「" + targetCatName + "」を削除しました。", MessageBoxIcon.Asterisk);
                // The combos list only undeleted categories, so they are rebuilt first to drop the
                // removed one before the grids reload.
                LoadCategoryCombos();
                // When deleted rows are shown, the same category is reselected. Otherwise it is
                // hidden, so null is passed.
                ReadCategories(CheckBoxShowDeleted.Checked ? targetCatId : (int?)null);
                // Items reload after the combos so that the reselected filter value applies. The
                // current item is kept by ID, or the first row is chosen when none is selected.
                ReadItems(SelectedItemId);
            }
        }

        private void ButtonCatRestore_Click(object sender, EventArgs e)
        {
            TouchKeyboard.Close();
            // Only a selected category whose flag is not 0 can be restored.
            if (!SelectedCategoryId.HasValue || SelectedCategoryDeleteFlg == 0) return;

            int targetCatId = SelectedCategoryId.Value;
            string targetCatName = TextBoxCatName.Text.Trim();
            string msg = string.Format("削除済のカテゴリ「{0}」（ID:{1}）を復元します。\nよろしいですか？", targetCatName, targetCatId);

            if (FormMessageBox.Show(msg, MessageBoxIcon.Question) != DialogResult.Yes) return;

            var catParams = new System.Collections.Generic.List<System.Data.SQLite.SQLiteParameter>
            {
                DataAccess.CreateParameter("@CATEGORY_ID", targetCatId)
            };
            if (DataAccess.Execute(
                "UPDATE M_ITEM_CATEGORY SET DELETE_FLG = 0 WHERE CATEGORY_ID = @CATEGORY_ID",
                catParams))
            {
                FormMessageBox.Show("カテゴリ「" + targetCatName + "」を復元しました。", MessageBoxIcon.Asterisk);
                LoadCategoryCombos();
                // A restored category is visible whatever the show-deleted box says, so its ID is
                // always reselected.
                ReadCategories(targetCatId);
                ReadItems(SelectedItemId);
            }
        }

        private void ComboBox_DrawItem(object sender, DrawItemEventArgs e)
        {
            // Index -1 arrives when there is no item to draw, and indexing Items with it would
            // throw.
            if (e.Index < 0) return;
            var cb = (ComboBox)sender;
            e.DrawBackground();
            string text = cb.Items[e.Index].ToString();
            // A disabled combo draws its text in the system GrayText color instead of the item's
            // fore color.
            Color textColor = cb.Enabled ? e.ForeColor : System.Drawing.SystemColors.GrayText;

            TextRenderer.DrawText(e.Graphics, text, e.Font, e.Bounds, textColor, TextFormatFlags.VerticalCenter);
            e.DrawFocusRectangle();
        }

        private void TextBox_Enter(object sender, EventArgs e)
        {
            // Entering any text box that shares this handler opens the on-screen keyboard, and
            // leaving it closes the keyboard again.
            TouchKeyboard.Open(200);
        }

        private void TextBox_Leave(object sender, EventArgs e)
        {
            TouchKeyboard.Close();
        }

        /// <summary>
        /// 操作系ボタンの有効/無効が切り替わるたびに背景色を塗り分ける。
        /// 無効 = DarkGray、有効 = 削除／復元それぞれの色。
        /// </summary>
        private void ActionButton_EnabledChanged(object sender, EventArgs e)
        {
            // This handler is shared by the delete and restore buttons of all three tabs; a sender
            // that is not a Button is ignored.
            var btn = sender as Button;
            if (btn == null) return;

            if (!btn.Enabled)
            {
                // Every disabled button turns DarkGray, whatever its group. The early return keeps
                // the active colors from overriding it.
                btn.BackColor = System.Drawing.Color.DarkGray;
                return;
            }

            // An enabled button that belongs to neither group keeps its current color.
            if (btn == ButtonItemDelete || btn == ButtonCatDelete || btn == ButtonHourlyDelete)
            {
                btn.BackColor = DeleteButtonActiveColor;
            }
            else if (btn == ButtonItemRestore || btn == ButtonCatRestore || btn == ButtonHourlyRestore)
            {
                btn.BackColor = RestoreButtonActiveColor;
            }
        }

        // ==========================================
        // 時間料金タブ イベント
        // ==========================================
        /// <summary>行クリックで編集モードへ。</summary>
        private void DataGridViewHourly_CellClick(object sender, DataGridViewCellEventArgs e)
        {
            // RowIndex is -1 for header clicks. Clicks during a reload are ignored so that
            // programmatic selection does not change the mode.
            if (IsLoading || e.RowIndex < 0) return;
            SetHourlyEditMode(DataGridViewHourly.Rows[e.RowIndex]);
        }

        /// <summary>矢印キー移動でも編集モードへ。</summary>
        private void DataGridViewHourly_SelectionChanged(object sender, EventArgs e)
        {
            // Selection also changes while the list reloads; this guard stops those changes from
            // resetting the edit panel.
            if (IsLoading) return;
            if (DataGridViewHourly.SelectedRows.Count > 0)
            {
                SetHourlyEditMode(DataGridViewHourly.SelectedRows[0]);
            }
        }

        private void ComboBoxHourlyPlan_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (IsLoading) return;

            // プラン変更時、表示名が未入力／既定値のままなら既定値へ同期し、コードをライブ更新する。
            var opt = ComboBoxHourlyPlan.SelectedItem as CategoryOption;
            if (opt != null)
            {
                string cur = TextBoxHourlyName.Text.Trim();
                // Only an empty name or one of the two default names is replaced, so a name typed
                // by staff survives a plan change. For example, with "時間料金（１時間）" in the box,
                // switching to plan Id 2 gives "時間料金（無制限）", and any other Id gives the one-hour
                // name.
                if (string.IsNullOrEmpty(cur) || cur == "時間料金（１時間）" || cur == "時間料金（無制限）")
                {
                    TextBoxHourlyName.Text = (opt.Id == 2) ? "時間料金（無制限）" : "時間料金（１時間）";
                }
            }
            // The barcode preview refreshes even when no plan is selected.
            UpdateHourlyBarcodePreview();
        }

        /// <summary>単価クイックボタン：現在値に加算。</summary>
        private void ButtonHourlyPriceQuickAdd_Click(object sender, EventArgs e)
        {
            var btn = sender as Button;
            if (btn == null || btn.Tag == null) return;

            // Each quick button's Tag holds its increment. For example, Tag 1000 on a field
            // showing "2,500" produces 3500.
            int add = System.Convert.ToInt32(btn.Tag);
            long cur = Extensions.ToInt32(TextBoxHourlyPrice.Text.Replace(",", "")); // 既存欄が空なら0
            long next = cur + add;
            if (next > 99999999L) next = 99999999L; // 桁あふれ防止
            // The sum is written back without separators; commas are stripped when reading, so a
            // formatted value still adds correctly.
            TextBoxHourlyPrice.Text = next.ToString();
        }

        private void ButtonHourlyPriceClear_Click(object sender, EventArgs e)
        {
            // The value "0" fails the save check, so a price must be entered again before saving.
            TextBoxHourlyPrice.Text = "0";
        }

        private void ButtonHourlyNew_Click(object sender, EventArgs e)
        {
            SetHourlyNewMode();
            TextBoxHourlyPrice.Focus();
        }

        /// <summary>
        /// Checks the plan, name and price, and rejects a live rate that has the same plan and
        /// price. It then inserts when no rate is selected, or updates the selected one, with a
        /// confirmation in each case.
        /// </summary>
        private void ButtonHourlySave_Click(object sender, EventArgs e)
        {
            TouchKeyboard.Close();

            var opt = ComboBoxHourlyPlan.SelectedItem as CategoryOption;
            if (opt == null) { FormMessageBox.Show("プランを選択してください。", MessageBoxIcon.Exclamation); return; }

            string newName = TextBoxHourlyName.Text.Trim();
            if (string.IsNullOrEmpty(newName))
            {
                FormMessageBox.Show("表示名を入力してください。", MessageBoxIcon.Exclamation);
                TextBoxHourlyName.Focus();
                return;
            }

            int newPrice;
            // Commas are stripped before parsing, so "1,200" becomes 1200. Blank, non-numeric,
            // zero, negative or out-of-int-range input all produce the same message.
            if (!int.TryParse(TextBoxHourlyPrice.Text.Replace(",", "").Trim(), out newPrice) || newPrice <= 0)
            {
                FormMessageBox.Show("単価は1円以上の数値を入力してください。", MessageBoxIcon.Exclamation);
                TextBoxHourlyPrice.Focus();
                return;
            }

            int newFavorite = CheckBoxHourlyFavorite.Checked ? 1 : 0;

            // プラン＋単価の重複チェック（編集時は自身を除外）。
            var dupParams = new System.Collections.Generic.List<System.Data.SQLite.SQLiteParameter>
            {
                DataAccess.CreateParameter("@PLAN_TYPE", opt.Id),
                DataAccess.CreateParameter("@PRICE", newPrice)
            };
            // Deleted rates are excluded, so a live rate may share its plan and price with a
            // soft-deleted one. When editing, the rate's own RATE_ID is excluded, so saving
            // unchanged values is not reported as a duplicate.
            string dupSql = "SELECT COUNT(*) FROM M_HOURLY_RATE WHERE PLAN_TYPE = @PLAN_TYPE AND PRICE = @PRICE AND DELETE_FLG = 0";
            if (SelectedHourlyRateId.HasValue)
            {
                dupSql += " AND RATE_ID <> @RATE_ID";
                dupParams.Add(DataAccess.CreateParameter("@RATE_ID", SelectedHourlyRateId.Value));
            }

            DataTable dtDup = DataAccess.Select(dupSql, dupParams);
            // The row count is checked before the COUNT value in the first cell is read.
            if (dtDup.Rows.Count > 0 && Extensions.ToInt32(dtDup.Rows[0][0].ToString()) > 0)
            {
                FormMessageBox.Show(string.Format("プラン「{0}」に同じ単価（{1:#,##0}円）が既に登録されています。", opt.Name, newPrice), MessageBoxIcon.Exclamation);
                return;
            }

            // No selected rate ID means the panel is in new mode, so this branch inserts.
            if (!SelectedHourlyRateId.HasValue)
            {
                if (FormMessageBox.Show(string.Format("時間料金「{0}（{1:#,##0}円）」を新規登録します。\nよろしいですか？", newName, newPrice), MessageBoxIcon.Question) != DialogResult.Yes) return;

                var insParams = new System.Collections.Generic.List<System.Data.SQLite.SQLiteParameter>
                {
                    DataAccess.CreateParameter("@PLAN_TYPE", opt.Id),
                    DataAccess.CreateParameter("@PLAN_NAME", opt.Name),
                    DataAccess.CreateParameter("@ITEM_NAME", newName),
                    DataAccess.CreateParameter("@PRICE", newPrice),
                    DataAccess.CreateParameter("@FAVORITE", newFavorite)
                };
                if (DataAccess.Execute(
                    "INSERT INTO M_HOURLY_RATE (PLAN_TYPE, PLAN_NAME, ITEM_NAME, PRICE, FAVORITE, DELETE_FLG) VALUES (@PLAN_TYPE, @PLAN_NAME, @ITEM_NAME, @PRICE, @FAVORITE, 0)",
                    insParams))
                {
                    // The highest RATE_ID after the insert is taken as the new row's ID, so the
                    // reloaded list can select it.
                    int newId = Extensions.ToInt32(
                        DataAccess.SelectOne("SELECT MAX(RATE_ID) FROM M_HOURLY_RATE"));
                    FormMessageBox.Show(string.Format("時間料金「{0}（{1:#,##0}円）」を登録しました。", newName, newPrice), MessageBoxIcon.Asterisk);
                    ReadHourlyRates(newId);
                }
            }
            else
            {
                if (FormMessageBox.Show(string.Format("時間料金「{0}（{1:#,##0}円）」を更新します。\nよろしいですか？", newName, newPrice), MessageBoxIcon.Question) != DialogResult.Yes) return;

                int targetId = SelectedHourlyRateId.Value;
                var updParams = new System.Collections.Generic.List<System.Data.SQLite.SQLiteParameter>
                {
                    DataAccess.CreateParameter("@RATE_ID", targetId),
                    DataAccess.CreateParameter("@PLAN_TYPE", opt.Id),
                    DataAccess.CreateParameter("@PLAN_NAME", opt.Name),
                    DataAccess.CreateParameter("@ITEM_NAME", newName),
                    DataAccess.CreateParameter("@PRICE", newPrice),
                    DataAccess.CreateParameter("@FAVORITE", newFavorite)
                };
                // PLAN_NAME is copied from the combo option's name at save time. DELETE_FLG is not
                // touched, so editing a deleted rate leaves it deleted.
                if (DataAccess.Execute(
                    "UPDATE M_HOURLY_RATE SET PLAN_TYPE = @PLAN_TYPE, PLAN_NAME = @PLAN_NAME, ITEM_NAME = @ITEM_NAME, PRICE = @PRICE, FAVORITE = @FAVORITE WHERE RATE_ID = @RATE_ID",
                    updParams))
                {
                    FormMessageBox.Show(string.Format("時間料金「{0}（{1:#,##0}円）」を更新しました。", newName, newPrice), MessageBoxIcon.Asterisk);
                    ReadHourlyRates(targetId);
                }
            }
        }

        private void ButtonHourlyDelete_Click(object sender, EventArgs e)
        {
            TouchKeyboard.Close();
            // Only a selection is required. The confirmation shows the price text as it appears in
            // the box.
            if (!SelectedHourlyRateId.HasValue) return;

            int targetId = SelectedHourlyRateId.Value;
            string targetName = TextBoxHourlyName.Text.Trim();
            string priceText = TextBoxHourlyPrice.Text.Trim();
            if (FormMessageBox.Show("時間料金「" + targetName + "（" + priceText + "円）」を削除します。\nよろしいですか？", MessageBoxIcon.Question) != DialogResult.Yes) return;

            var delParams = new System.Collections.Generic.List<System.Data.SQLite.SQLiteParameter>
            {
                DataAccess.CreateParameter("@RATE_ID", targetId)
            };
            if (DataAccess.Execute(
                "UPDATE M_HOURLY_RATE SET DELETE_FLG = 1 WHERE RATE_ID = @RATE_ID",
                delParams))
            {
                FormMessageBox.Show("時間料金「" + targetName + "」を削除しました。", MessageBoxIcon.Asterisk);
                // Follows the category delete: the row is reselected only if deleted rows are
                // being shown, otherwise null is passed.
                ReadHourlyRates(CheckBoxShowDeleted.Checked ? targetId : (int?)null);
            }
        }

        private void ButtonHourlyRestore_Click(object sender, EventArgs e)
        {
            TouchKeyboard.Close();
            if (!SelectedHourlyRateId.HasValue) return;

            int targetId = SelectedHourlyRateId.Value;
            string targetName = TextBoxHourlyName.Text.Trim();
            // A live rate with the same plan and price as this one blocks the restore, as in save.
            var dupParams = new System.Collections.Generic.List<System.Data.SQLite.SQLiteParameter>
            {
                DataAccess.CreateParameter("@RATE_ID", targetId)
            };
            int dupCount = Extensions.ToInt32(DataAccess.SelectOne(
                "SELECT COUNT(*) FROM M_HOURLY_RATE h WHERE h.DELETE_FLG = 0 AND h.RATE_ID <> @RATE_ID AND EXISTS (SELECT 1 FROM M_HOURLY_RATE t WHERE t.RATE_ID = @RATE_ID AND t.PLAN_TYPE = h.PLAN_TYPE AND t.PRICE = h.PRICE)",
                dupParams));
            if (dupCount > 0)
            {
                FormMessageBox.Show("同じプラン・単価の時間料金が既に登録されているため、復元できません。", MessageBoxIcon.Exclamation);
                return;
            }

            if (FormMessageBox.Show("時間料金「" + targetName + "」を復元します。\nよろしいですか？", MessageBoxIcon.Question) != DialogResult.Yes) return;

            var restoreParams = new System.Collections.Generic.List<System.Data.SQLite.SQLiteParameter>
            {
                DataAccess.CreateParameter("@RATE_ID", targetId)
            };
            if (DataAccess.Execute(
                "UPDATE M_HOURLY_RATE SET DELETE_FLG = 0 WHERE RATE_ID = @RATE_ID",
                restoreParams))
            {
                FormMessageBox.Show("時間料金「" + targetName + "」を復元しました。", MessageBoxIcon.Asterisk);
                // The restored rate is always visible, so its ID is reselected.
                ReadHourlyRates(targetId);
            }
        }
    }
}
