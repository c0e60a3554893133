/*
 * Saves, soft-deletes and restores staff fee rows in the M_CAST_FEE table from the fields on this
 * form. Each handler first closes the touch keyboard and reads the edited row from
 * SelectedCastFeeId, where no value means a new entry. It then asks for confirmation and runs a
 * parameterised SQL statement through DataAccess. When that reports success, it calls ReadCastFees
 * with the id to reselect. Deleting only sets DELETE_FLG to 1 and restoring sets it back to 0, so
 * rows are never physically removed.
 */
using ObtaFen.Net.Classes;
using System;
using System.Collections.Generic;
using System.Data.SQLite;
using System.Windows.Forms;

namespace ObtaFen.Net.Forms
{
    public partial class FormItemMaintenance : Form
    {
        /// <summary>
        /// Validates the inputs and runs the duplicate check. It then inserts when no row is
        /// selected or updates the selected one. Any failed check shows a warning and leaves the
        /// database untouched.
        /// </summary>
        private void ButtonCastFeeSave_Click(object sender, EventArgs e)
        {
            TouchKeyboard.Close();

            FormItemMaintenance.CategoryOption categoryOption = this.ComboBoxCastFeeType.SelectedItem as FormItemMaintenance.CategoryOption;

            // When no category is chosen, the save ends silently with no message.
            if (categoryOption == null)
                return;

            string name = this.TextBoxCastFeeName.Text.Trim();

            if (string.IsNullOrEmpty(name))
            {
                FormMessageBox.Show("表示名を入力してください。", MessageBoxIcon.Exclamation);
                return;
            }

            int price;

            // Thousands separators are stripped before parsing, so "1,500 " becomes 1500. Input
            // such as "0", "-5", "12.5" or empty text fails and shows the warning.
            if (!int.TryParse(this.TextBoxCastFeePrice.Text.Replace(",", "").Trim(), out price) || price <= 0)
            {
                FormMessageBox.Show("単価は1円以上の数値を入力してください。", MessageBoxIcon.Exclamation);
                return;
            }

            // The favourite flag is stored as an integer, 1 when ticked and 0 otherwise.
            int favorite = this.CheckBoxCastFeeFavorite.Checked ? 1 : 0;

            List<SQLiteParameter> dupeParameters = new List<SQLiteParameter>()
            {
                DataAccess.CreateParameter("@FEE_TYPE", categoryOption.Id),
                DataAccess.CreateParameter("@PRICE", price)
            };

            // Rows with DELETE_FLG = 1 are ignored here, so a soft-deleted entry's price can be
            // reused by a live row in the same category.
            string dupeCheckSql = "SELECT COUNT(*) FROM M_CAST_FEE WHERE FEE_TYPE = @FEE_TYPE AND PRICE = @PRICE AND DELETE_FLG = 0";

            // When editing, the row's own id is excluded. Otherwise, saving id 7 with its
            // unchanged price of 3000 in type 2 would count itself and be refused.
            if (this.SelectedCastFeeId.HasValue)
            {
                dupeCheckSql += " AND FEE_ID <> @FEE_ID";
                dupeParameters.Add(DataAccess.CreateParameter("@FEE_ID", this.SelectedCastFeeId.Value));
            }

            // Any count above zero blocks both the insert and the update paths.
            if (DataAccess.SelectOne(dupeCheckSql, dupeParameters, "").ToInt32() > 0)
            {
                FormMessageBox.Show(string.Format("種別「{0}」に同じ単価（{1:#,##0}円）が既に登録されています。", categoryOption.Name, price), MessageBoxIcon.Exclamation);
                return;
            }

            if (!this.SelectedCastFeeId.HasValue)
            {
                if (FormMessageBox.Show(string.Format("キャスト料金「{0}（{1:#,##0}円）」を新規登録します。\nよろしいですか？", name, price), MessageBoxIcon.Question) != DialogResult.Yes)
                    return;

                // TYPE_NAME stores the category's display name next to its id, and new rows always
                // start with DELETE_FLG = 0.
                bool execute = DataAccess.Execute("INSERT INTO M_CAST_FEE (FEE_TYPE, TYPE_NAME, ITEM_NAME, PRICE, FAVORITE, DELETE_FLG) VALUES (@FEE_TYPE, @TYPE_NAME, @ITEM_NAME, @PRICE, @FAVORITE, 0)", new List<SQLiteParameter>()
                {
                    DataAccess.CreateParameter("@FEE_TYPE", categoryOption.Id),
                    DataAccess.CreateParameter("@TYPE_NAME", categoryOption.Name),
                    DataAccess.CreateParameter("@ITEM_NAME", name),
                    DataAccess.CreateParameter("@PRICE", price),
                    DataAccess.CreateParameter("@FAVORITE", favorite)
                }, "");

                if (execute)
                {
                    // The new row's id is read as the largest FEE_ID in the table, so the reloaded
                    // list can select the entry just added.
                    int savedId = DataAccess.SelectOne("SELECT MAX(FEE_ID) FROM M_CAST_FEE", "").ToInt32();
                    FormMessageBox.Show(string.Format("キャスト料金「{0}（{1:#,##0}円）」を登録しました。", name, price), MessageBoxIcon.Asterisk);
                    this.ReadCastFees(savedId);
                }
            }
            else
            {
                if (FormMessageBox.Show(string.Format("キャスト料金「{0}（{1:#,##0}円）」を更新します。\nよろしいですか？", name, price), MessageBoxIcon.Question) != DialogResult.Yes)
                    return;

                // The id is captured before the update so the same row can be reselected after
                // ReadCastFees reloads the list.
                int feeCode = this.SelectedCastFeeId.Value;
                bool execute = DataAccess.Execute("UPDATE M_CAST_FEE SET FEE_TYPE = @FEE_TYPE, TYPE_NAME = @TYPE_NAME, ITEM_NAME = @ITEM_NAME, PRICE = @PRICE, FAVORITE = @FAVORITE WHERE FEE_ID = @FEE_ID", new List<SQLiteParameter>()
                {
                    DataAccess.CreateParameter("@FEE_ID", feeCode),
                    DataAccess.CreateParameter("@FEE_TYPE", categoryOption.Id),
                    DataAccess.CreateParameter("@TYPE_NAME", categoryOption.Name),
                    DataAccess.CreateParameter("@ITEM_NAME", name),
                    DataAccess.CreateParameter("@PRICE", price),
                    DataAccess.CreateParameter("@FAVORITE", favorite)
                }, "");

                if (execute)
                {
                    FormMessageBox.Show(string.Format("キャスト料金「{0}（{1:#,##0}円）」を更新しました。", name, price), MessageBoxIcon.Asterisk);
                    this.ReadCastFees(feeCode);
                }
            }
        }

        /// <summary>
        /// Soft-deletes the selected row after confirmation; with no selection the click does
        /// nothing.
        /// </summary>
        private void ButtonCastFeeDelete_Click(object sender, EventArgs e)
        {
            TouchKeyboard.Close();
            if (!this.SelectedCastFeeId.HasValue)
                return;

            int feeCode = this.SelectedCastFeeId.Value;
            string name = this.TextBoxCastFeeName.Text.Trim();
            // The price appears in the prompt exactly as typed, without parsing or reformatting,
            // unlike the save prompts.
            string price = this.TextBoxCastFeePrice.Text.Trim();

            if (FormMessageBox.Show("キャスト料金「" + name + "（" + price + "円）」を削除します。\nよろしいですか？", MessageBoxIcon.Question) != DialogResult.Yes)
                return;

            List<SQLiteParameter> parameters = new List<SQLiteParameter>()
            {
                DataAccess.CreateParameter("@FEE_ID", feeCode)
            };

            if (DataAccess.Execute("UPDATE M_CAST_FEE SET DELETE_FLG = 1 WHERE FEE_ID = @FEE_ID", parameters, ""))
            {
                int? selectId;

                // With deleted rows hidden, the row drops out of the reloaded list, so nothing is
                // reselected. When deleted rows are shown, the same row stays selected.
                if (!this.CheckBoxShowDeleted.Checked)
                {
                    selectId = null;
                }
                else
                {
                    selectId = feeCode;
                }
                this.ReadCastFees(selectId);
            }
        }

        /// <summary>
        /// Clears DELETE_FLG on the selected row after confirmation and reselects it; with no
        /// selection the click does nothing.
        /// </summary>
        private void ButtonCastFeeRestore_Click(object sender, EventArgs e)
        {
            TouchKeyboard.Close();
            if (!this.SelectedCastFeeId.HasValue)
                return;

            int feeCode = this.SelectedCastFeeId.Value;
            string name = this.TextBoxCastFeeName.Text.Trim();

            if (FormMessageBox.Show("キャスト料金「" + name + "」を復元します。\nよろしいですか？", MessageBoxIcon.Question) != DialogResult.Yes)
                return;

            List<SQLiteParameter> parameters = new List<SQLiteParameter>()
            {
                DataAccess.CreateParameter("@FEE_ID", feeCode)
            };

            List<SQLiteParameter> dupeParameters = new List<SQLiteParameter>()
            {
                DataAccess.CreateParameter("@FEE_ID", feeCode)
            };

            if (DataAccess.SelectOne("SELECT COUNT(*) FROM M_CAST_FEE a JOIN M_CAST_FEE b ON a.FEE_TYPE = b.FEE_TYPE AND a.PRICE = b.PRICE WHERE a.FEE_ID = @FEE_ID AND b.FEE_ID <> @FEE_ID AND b.DELETE_FLG = 0", dupeParameters, "").ToInt32() > 0)
            {
                FormMessageBox.Show("同じ種別に同じ単価のキャスト料金が既に登録されています。", MessageBoxIcon.Exclamation);
                return;
            }

            if (DataAccess.Execute("UPDATE M_CAST_FEE SET DELETE_FLG = 0 WHERE FEE_ID = @FEE_ID", parameters, ""))
            {
                this.ReadCastFees(feeCode);
            }
        }

        /// <summary>
        /// Disposes the designer's component container only on an explicit dispose, then lets the
        /// base form release its own resources.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && this.components != null)
                this.components.Dispose();
            base.Dispose(disposing);
        }
    }
}
