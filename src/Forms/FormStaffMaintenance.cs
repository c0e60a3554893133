/*
 * Lists staff from M_STAFF in a grid and edits one staff member at a time in a side panel: retire,
 * restore, insert and update, including back-pay and payroll settings, plus QR hand-off of a
 * helper's back settings between shops. ReadData builds a filtered SELECT, binds it, styles rows,
 * refreshes counts and then picks a row; SetEditMode copies that row into the inputs, and
 * SetNewMode clears them when no row is picked. SelectedStaffId and SelectedDeleteFlg decide
 * whether saving inserts or updates and which of retire or restore applies. IsLoading and
 * IsUpdatingDateCombo stop event handlers from re-entering while the code itself changes the grid
 * or the date combos. Drink and bottle backs show either a rate or a flat amount, depending on
 * BackCalcSetting, and the hidden half of each pair lives in cached fields so saving writes it
 * back unchanged.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Data.SQLite;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using ObtaFen.Net.Classes;
using ObtaFen.Net.Classes.Controls;
using ObtaFen.Net.Controls;

namespace ObtaFen.Net.Forms
{
    /// <summary>
    /// 従業員メンテナンス画面
    /// </summary>
    public class FormStaffMaintenance : Form
    {
        /// <summary>
        /// True while ReadData rebinds the grid and, briefly, while SetNewMode clears the
        /// selection. The grid's selection and click handlers and the filter checkbox handler
        /// return early during that time, so each intermediate selection does not call SetEditMode.
        /// </summary>
        private bool IsLoading = false;
        /// <summary>
        /// True while InitializeDateCombos, UpdateDayComboItems or SetDateCombos change combo items
        /// or selections. It makes the year/month SelectedIndexChanged handlers return instead of
        /// rebuilding the day list in the middle of a programmatic change.
        /// </summary>
        private bool IsUpdatingDateCombo = false;

        /// <summary>
        /// Null means new-entry mode, and ButtonSave then inserts. Otherwise it holds the ID that
        /// save updates and that retire and restore act on; SetEditMode sets it from the row and
        /// SetNewMode resets it.
        /// </summary>
        private int? SelectedStaffId = null;
        /// <summary>
        /// DELETE_FLG of the selected row: 0 for active, 1 for retired. It guards the retire and
        /// restore handlers so each runs only in its matching state.
        /// </summary>
        private int SelectedDeleteFlg = 0;
        /// <summary>
        /// Copied from BackCalcSetting in ApplyBackCalcModeUi. When true, NumericDrinkBackRate
        /// holds a yen amount rather than a percent, and the drink rate comes from _cachedDrinkRate
        /// instead.
        /// </summary>
        private bool _drinkIsFlat = false;
        private bool _bottleIsFlat = false;
        /// <summary>
        /// Hold the half of each drink/bottle pair that is not on screen. SetEditMode loads them
        /// from the row, SetNewMode resets them to the defaults shown here, and QR import replaces
        /// them; save and QR issue write them out as-is. Example: in flat drink mode with a stored
        /// rate of 15 and amount of 300, the box shows 300, this field keeps 15, and saving writes
        /// rate 15 with the box value as the amount.
        /// </summary>
        private int _cachedDrinkRate = 10;
        private int _cachedDrinkAmount = 200;
        private int _cachedBottleRate = 10;
        private int _cachedBottleAmount = 1000;

        /// <summary>
        /// The payroll inputs are built in InitializePayrollControls rather than by the designer.
        /// Save and edit paths check them for null and fall back to wage 0, transport 0, tax 0,
        /// welfare 0 and night premium 1.
        /// </summary>
        private System.Windows.Forms.NumericUpDown NumericHourlyWage;
        private System.Windows.Forms.NumericUpDown NumericTransportDaily;
        private System.Windows.Forms.NumericUpDown NumericTaxRate;
        private System.Windows.Forms.NumericUpDown NumericWelfareFeeDaily;
        private ObtaFen.Net.Controls.CheckBoxEx CheckBoxNightPremium;

        /// <summary>
        /// Colours restored by ActionButton_EnabledChanged when retire or restore is re-enabled,
        /// because disabling repaints the button DarkGray.
        /// </summary>
        private readonly Color DeleteButtonActiveColor = Color.FromArgb(180, 70, 70);
        private readonly Color RestoreButtonActiveColor = Color.FromArgb(56, 138, 96);

        /// <summary>
        /// 従業員メンテナンス画面を初期化する
        /// </summary>
        public FormStaffMaintenance()
        {
            // Order matters here. The designer creates DataGridViewStaff and PanelDetail, which
            // the payroll step extends, and Initialize ends in SetNewMode, which writes to the
            // payroll controls, so those controls must already exist. At this point _drinkIsFlat
            // is still false; the Load handler later applies the real mode and then rebinds.
            InitializeComponent();
            InitializePayrollControls();
            ObtaFen.Net.Classes.Functions.RoundedCornersForm(this);
            Initialize();
        }


        /// <summary>
        /// Create Param
        /// </summary>
        protected override CreateParams CreateParams
        {
            get
            {
                // Returns the base parameters unchanged.
                return base.CreateParams;
            }
        }

        #region プライベート イベント
        /// <summary>
        /// LOAD
        /// </summary>
        private void FormStaffMaintenance_Load(object sender, EventArgs e)
        {
            // Runs before the first ReadData, because ReadData's SELECT names the staff back-pay
            // columns.
            ItemMasterMigration.EnsureStaffBackColumns();
            // Must run before ReadData, because SetEditMode and SetNewMode read the flat flags and
            // clamp to the Maximum set here.
            ApplyBackCalcModeUi();
            // Binds the list and selects the first row, or falls back to new mode when the list is
            // empty.
            ReadData();
            AppLocalizer.Apply(this);
            // Fits the grid headers after localization has been applied to the form.
            UiAutoScaler.EnsureGridHeadersFit(DataGridViewStaff);
        }

        /// <summary>
        /// ドリンク率・ボトル率の入力欄を、設定の計算方法（率／定額）に合わせる。
        /// スタッフテーブルには率と金額の両方が保存されているため、DB側の変更は不要。
        /// </summary>
        private void ApplyBackCalcModeUi()
        {
            // Switches each of the two boxes between a 0–100000 yen range in steps of 100 and a
            // 0–100 percent range in steps of 1. Lowering Maximum to 100 pulls any larger current
            // Value down to 100, which is why the later loaders clamp against Maximum again.
            var s = BackCalcSetting.Load();
            _drinkIsFlat = s.DrinkIsFlat;
            _bottleIsFlat = s.BottleIsFlat;

            // ドリンク
            if (_drinkIsFlat)
            {
                LabelDrinkRateCaption.Text = "ドリンク定額：";
                LabelDrinkRateUnit.Text = "円";
                NumericDrinkBackRate.Maximum = 100000;
                NumericDrinkBackRate.Increment = 100;
            }
            else
            {
                LabelDrinkRateCaption.Text = "ドリンク率：";
                LabelDrinkRateUnit.Text = "%";
                NumericDrinkBackRate.Maximum = 100;
                NumericDrinkBackRate.Increment = 1;
            }

            // ボトル
            if (_bottleIsFlat)
            {
                LabelBottleRateCaption.Text = "ボトル定額：";
                LabelBottleRateUnit.Text = "円";
                NumericBottleBackRate.Maximum = 100000;
                NumericBottleBackRate.Increment = 100;
            }
            else
            {
                LabelBottleRateCaption.Text = "ボトル率：";
                LabelBottleRateUnit.Text = "%";
                NumericBottleBackRate.Maximum = 100;
                NumericBottleBackRate.Increment = 1;
            }

            // 本指名 / 場内 は常に金額ベースで表示
        }

        /// <summary>
        /// FormClosing
        /// </summary>
        private void FormStaffMaintenance_FormClosing(object sender, FormClosingEventArgs e)
        {
            // Closes the touch keyboard however the form is closed, not only through the back
            // button.
            TouchKeyboard.Close();
        }
        #endregion

        #region ボタン系イベント
        /// <summary>
        /// 戻るボタンクリック
        /// </summary>
        private void ButtonClose_Click(object sender, EventArgs e)
        {
            // Hides the keyboard, then closes and disposes the form.
            TouchKeyboard.Close();
            Close();
            Dispose();
        }

        /// <summary>
        /// 検索ボタンクリック
        /// </summary>
        private void ButtonSearch_Click(object sender, EventArgs e)
        {
            TouchKeyboard.Close();
            // Re-runs the query with the current keyword and filters. No ID is passed, so the
            // first row becomes the selection.
            ReadData();
        }

        /// <summary>
        /// クリアボタンクリック
        /// </summary>
        private void ButtonClearSearch_Click(object sender, EventArgs e)
        {
            TouchKeyboard.Close();
            // Empties the keyword before reloading, so only the two checkbox filters remain.
            TextBoxSearch.Text = string.Empty;
            ReadData();
        }

        /// <summary>
        /// 検索欄でEnter
        /// </summary>
        private void TextBoxSearch_KeyDown(object sender, KeyEventArgs e)
        {
            // TextBoxSearch is multiline, so SuppressKeyPress keeps Return from adding a line
            // break while it triggers the search.
            if (e.KeyCode == Keys.Return)
            {
                e.SuppressKeyPress = true;
                TouchKeyboard.Close();
                ReadData();
            }
        }

        /// <summary>
        /// 退職者表示チェック変更
        /// </summary>
        private void CheckBoxShowDeleted_CheckedChanged(object sender, EventArgs e)
        {
            // Handles both the show-retired checkbox and the helpers-only checkbox, and ignores
            // changes made while a load is running.
            if (IsLoading)
            {
                return;
            }

            // Reloads while trying to keep the current staff member selected. If the new filter
            // hides that row, ReadData finds no match and switches to new mode.
            ReadData(SelectedStaffId);
        }

        /// <summary>
        /// グリッドのセルクリック
        /// </summary>
        private void DataGridViewStaff_CellClick(object sender, DataGridViewCellEventArgs e)
        {
            // A RowIndex of -1 is the header row.
            if (IsLoading || e.RowIndex < 0)
            {
                return;
            }

            // SelectionChanged does not fire when an already-selected row is clicked again, so
            // this reloads that row and discards unsaved edits in the panel.
            SetEditMode(DataGridViewStaff.Rows[e.RowIndex]);
        }

        /// <summary>
        /// グリッド選択変更
        /// </summary>
        private void DataGridViewStaff_SelectionChanged(object sender, EventArgs e)
        {
            if (IsLoading)
            {
                return;
            }

            // MultiSelect is off, so at most one row is ever selected.
            if (DataGridViewStaff.SelectedRows.Count > 0)
            {
                SetEditMode(DataGridViewStaff.SelectedRows[0]);
            }
        }

        /// <summary>
        /// テキストボックスフォーカス時 キーボード表示
        /// </summary>
        private void TextBox_Enter(object sender, EventArgs e)
        {
            TouchKeyboard.Open(200);
        }

        /// <summary>
        /// テキストボックスフォーカスアウト時 キーボード非表示
        /// </summary>
        private void TextBox_Leave(object sender, EventArgs e)
        {
            TouchKeyboard.Close();
        }

        /// <summary>
        /// 生年月日 設定する / しない 切替時
        /// </summary>
        private void CheckBoxBirthday_CheckedChanged(object sender, EventArgs e)
        {
            // Only enables or disables the combos; the selected date stays put so it can return
            // when the box is checked again.
            UpdateBirthDateControlState();
        }

        /// <summary>
        /// 入社日 設定する / しない 切替時
        /// </summary>
        private void CheckBoxEntryDate_CheckedChanged(object sender, EventArgs e)
        {
            UpdateEntryDateControlState();
        }

        /// <summary>
        /// 生年月日 年月変更時 日付再調整
        /// </summary>
        private void ComboBoxBirthYearMonth_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Skips the rebuild when the change came from code, such as SetDateCombos.
            if (IsUpdatingDateCombo)
            {
                return;
            }

            // Rebuilds the day list to match the month length of the chosen year and month.
            UpdateDayComboItems(ComboBoxBirthYear, ComboBoxBirthMonth, ComboBoxBirthDay);
        }

        /// <summary>
        /// 入社日 年月変更時 日付再調整
        /// </summary>
        private void ComboBoxEntryYearMonth_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (IsUpdatingDateCombo)
            {
                return;
            }

            UpdateDayComboItems(ComboBoxEntryYear, ComboBoxEntryMonth, ComboBoxEntryDay);
        }

        /// <summary>
        /// 入社日 今日設定ボタン
        /// </summary>
        private void ButtonEntryToday_Click(object sender, EventArgs e)
        {
            // Checking the box fires its CheckedChanged handler, which enables the entry-date
            // combos.
            CheckBoxEntryDate.Checked = true;
            // Fills the entry-date combos with today's date.
            SetDateCombos(ComboBoxEntryYear, ComboBoxEntryMonth, ComboBoxEntryDay, DateTime.Today);
        }

        /// <summary>
        /// コンボボックスのアイテムを中央揃えで描画
        /// </summary>
        private void ComboBoxDate_DrawItem(object sender, DrawItemEventArgs e)
        {
            // An Index of -1 means there is no item to draw, for example when nothing is selected.
            if (e.Index < 0) return;

            var combo = (ComboBox)sender;
            e.DrawBackground();

            string itemText = combo.Items[e.Index].ToString();
            // Owner drawing skips the default disabled look, so disabled combos get gray text
            // here.
            Color textColor = combo.Enabled ? e.ForeColor : SystemColors.GrayText;

            // Draws the item text centred both ways inside the item bounds.
            TextRenderer.DrawText(
                e.Graphics,
                itemText,
                e.Font,
                e.Bounds,
                textColor,
                TextFormatFlags.HorizontalCenter | TextFormatFlags.VerticalCenter);

            e.DrawFocusRectangle();
        }

        /// <summary>
        /// 新規作成ボタン
        /// </summary>
        private void ButtonNew_Click(object sender, EventArgs e)
        {
            // Clears the panel for a new entry and puts the cursor in the name box.
            SetNewMode();
            TextBoxName.Focus();
        }

        /// <summary>
        /// 登録／更新ボタン
        /// </summary>
        private void ButtonSave_Click(object sender, EventArgs e)
        {
            TouchKeyboard.Close();

            // The stage name is required after trimming, so a name made only of spaces is rejected
            // before any dialog or database access.
            string name = TextBoxName.Text.Trim();
            if (string.IsNullOrEmpty(name))
            {
                FormMessageBox.Show("源氏名を入力してください。", MessageBoxIcon.Warning);
                TextBoxName.Focus();
                return;
            }

            // Real name and phone are optional and are stored trimmed, possibly as empty strings.
            string realName = TextBoxRealName.Text.Trim();
            string tel = TextBoxTel.Text.Trim();

            // An unchecked birthday is stored as an empty string. SetEditMode reads that back as
            // "not set", because TryParseDate fails on it.
            string birthday = string.Empty;
            // Each date is validated only when its checkbox is on, and every validation happens
            // before any confirmation is asked.
            if (CheckBoxBirthday.Checked && !TryGetDateString(ComboBoxBirthYear, ComboBoxBirthMonth, ComboBoxBirthDay, out birthday))
            {
                FormMessageBox.Show("生年月日が正しくありません。", MessageBoxIcon.Warning);
                return;
            }

            string entryDate = string.Empty;
            if (CheckBoxEntryDate.Checked && !TryGetDateString(ComboBoxEntryYear, ComboBoxEntryMonth, ComboBoxEntryDay, out entryDate))
            {
                FormMessageBox.Show("入社日が正しくありません。", MessageBoxIcon.Warning);
                return;
            }

            // A null SelectedStaffId means new-entry mode, so this branch inserts.
            if (SelectedStaffId == null)
            {
                // A same-name match only triggers a warning. Answering Yes still registers the new
                // staff member, and only active staff are compared.
                if (ExistsSameNameStaff(name, null))
                {
                    if (FormMessageBox.Show(string.Format("同じ氏名「{0}」の在籍従業員が既に登録されています。\nこのまま新規登録してもよろしいですか？", name), MessageBoxIcon.Question) != DialogResult.Yes)
                    {
                        return;
                    }
                }
                else if (FormMessageBox.Show(string.Format("従業員「{0}」を新規登録します。\nよろしいですか？", name), MessageBoxIcon.Question) != DialogResult.Yes)
                {
                    return;
                }

                // The ID is computed again at save time as MAX(ID)+1, rather than taken from the
                // preview shown in LabelStaffId.
                int newId = GetNextStaffId();

                // Index 1 means helper; any other index, including -1, is saved as own-shop staff
                // (0).
                int staffType = ComboBoxStaffType.SelectedIndex == 1 ? 1 : 0;
                // A home shop name is stored only for helpers; own-shop staff always get an empty
                // string.
                string homeShopName = (staffType == 1) ? TextBoxHomeShop.Text.Trim() : string.Empty;

                int nominationBack = (int)NumericNominationBack.Value;
                int jonaiBack = (int)NumericJonaiBack.Value;
                int dohanBack = (int)NumericDohanBack.Value;
                // For each pair, the on-screen box supplies whichever half the current mode shows
                // and the cache supplies the other. Example: in rate mode with the box at 12, the
                // drink rate is 12 and the amount keeps _cachedDrinkAmount, such as 200.
                int drinkRate = _drinkIsFlat ? _cachedDrinkRate : (int)NumericDrinkBackRate.Value;
                int drinkAmount = _drinkIsFlat ? (int)NumericDrinkBackRate.Value : _cachedDrinkAmount;
                int bottleRate = _bottleIsFlat ? _cachedBottleRate : (int)NumericBottleBackRate.Value;
                int bottleAmount = _bottleIsFlat ? (int)NumericBottleBackRate.Value : _cachedBottleAmount;
                // Each null control falls back to the same default that the SELECT uses for a NULL
                // column.
                int hourlyWage = (NumericHourlyWage != null) ? (int)NumericHourlyWage.Value : 0;
                int nightPremiumFlg = (CheckBoxNightPremium != null) ? (CheckBoxNightPremium.Checked ? 1 : 0) : 1;
                int transportDaily = (NumericTransportDaily != null) ? (int)NumericTransportDaily.Value : 0;
                // The tax rate is stored as an integer in hundredths of a percent, so 10.21
                // becomes 1021. The control has two decimal places, so the product is already
                // whole before rounding.
                int taxRateX100 = (NumericTaxRate != null) ? (int)Math.Round(NumericTaxRate.Value * 100m) : 0;
                int welfareFeeDaily = (NumericWelfareFeeDaily != null) ? (int)NumericWelfareFeeDaily.Value : 0;
                // Every value is passed as a parameter; none of the text typed by the user is
                // spliced into the SQL.
                List<SQLiteParameter> parameters = new List<SQLiteParameter>
                {
                    DataAccess.CreateParameter("@ID", newId),
                    DataAccess.CreateParameter("@NAME", name),
                    DataAccess.CreateParameter("@REAL_NAME", realName),
                    DataAccess.CreateParameter("@TEL", tel),
                    DataAccess.CreateParameter("@BIRTHDAY", birthday),
                    DataAccess.CreateParameter("@ENTRY_DATE", entryDate),
                    DataAccess.CreateParameter("@DELETE_FLG", 0),
                    DataAccess.CreateParameter("@STAFF_TYPE", staffType),
                    DataAccess.CreateParameter("@HOME_SHOP_NAME", homeShopName),
                    DataAccess.CreateParameter("@NOMINATION_BACK_AMOUNT", nominationBack),
                    DataAccess.CreateParameter("@JONAI_BACK_AMOUNT", jonaiBack),
                    DataAccess.CreateParameter("@DOHAN_BACK_AMOUNT", dohanBack),
                    DataAccess.CreateParameter("@DRINK_BACK_RATE", drinkRate),
                    DataAccess.CreateParameter("@BOTTLE_BACK_RATE", bottleRate),
                    DataAccess.CreateParameter("@DRINK_BACK_AMOUNT", drinkAmount),
                    DataAccess.CreateParameter("@BOTTLE_BACK_AMOUNT", bottleAmount),
                    DataAccess.CreateParameter("@HOURLY_WAGE", hourlyWage),
                    DataAccess.CreateParameter("@NIGHT_PREMIUM_FLG", nightPremiumFlg),
                    DataAccess.CreateParameter("@TRANSPORT_DAILY", transportDaily),
                    DataAccess.CreateParameter("@TAX_RATE_X100", taxRateX100),
                    DataAccess.CreateParameter("@WELFARE_FEE_DAILY", welfareFeeDaily)
                };
                // DELETE_FLG is always 0 here, so new staff are always created active.
                string insertSql = @"
INSERT INTO M_STAFF
(
    ID,
    NAME,
    REAL_NAME,
    TEL,
    BIRTHDAY,
    ENTRY_DATE,
    DELETE_FLG,
    STAFF_TYPE,
    HOME_SHOP_NAME,
    NOMINATION_BACK_AMOUNT,
    JONAI_BACK_AMOUNT,
    DOHAN_BACK_AMOUNT,
    DRINK_BACK_RATE,
    BOTTLE_BACK_RATE,
    DRINK_BACK_AMOUNT,
    BOTTLE_BACK_AMOUNT,
    HOURLY_WAGE,
    NIGHT_PREMIUM_FLG,
    TRANSPORT_DAILY,
    TAX_RATE_X100,
    WELFARE_FEE_DAILY
)
VALUES
(
    @ID,
    @NAME,
    @REAL_NAME,
    @TEL,
    @BIRTHDAY,
    @ENTRY_DATE,
    @DELETE_FLG,
    @STAFF_TYPE,
    @HOME_SHOP_NAME,
    @NOMINATION_BACK_AMOUNT,
    @JONAI_BACK_AMOUNT,
    @DOHAN_BACK_AMOUNT,
    @DRINK_BACK_RATE,
    @BOTTLE_BACK_RATE,
    @DRINK_BACK_AMOUNT,
    @BOTTLE_BACK_AMOUNT,
    @HOURLY_WAGE,
    @NIGHT_PREMIUM_FLG,
    @TRANSPORT_DAILY,
    @TAX_RATE_X100,
    @WELFARE_FEE_DAILY
)";

                // When Execute returns false, nothing is shown here and the form keeps its inputs.
                bool result = DataAccess.Execute(insertSql, parameters);

                if (result)
                {
                    FormMessageBox.Show(string.Format("従業員「{0}」（ID:{1}）を登録しました。", name, newId), MessageBoxIcon.Information);
                    // Reloads with the new ID selected, so the panel switches to edit mode for the
                    // record just created.
                    ReadData(newId);
                }
            }
            else
            {
                // Update branch: the target is the row selected in the grid.
                int targetId = SelectedStaffId.Value;

                // Passing the own ID excludes this row, so keeping the same name does not count as
                // a duplicate.
                if (ExistsSameNameStaff(name, targetId))
                {
                    if (FormMessageBox.Show(string.Format("同じ氏名「{0}」の在籍従業員が別に登録されています。\nこのまま更新してもよろしいですか？", name), MessageBoxIcon.Question) != DialogResult.Yes)
                    {
                        return;
                    }
                }
                else if (FormMessageBox.Show(string.Format("従業員「{0}」（ID:{1}）の情報を更新します。\nよろしいですか？", name, targetId), MessageBoxIcon.Question) != DialogResult.Yes)
                {
                    return;
                }

                // The derived values follow exactly the same rules as in the insert branch.
                int staffType = ComboBoxStaffType.SelectedIndex == 1 ? 1 : 0;
                string homeShopName = (staffType == 1) ? TextBoxHomeShop.Text.Trim() : string.Empty;

                int nominationBack = (int)NumericNominationBack.Value;
                int jonaiBack = (int)NumericJonaiBack.Value;
                int dohanBack = (int)NumericDohanBack.Value;
                int drinkRate = _drinkIsFlat ? _cachedDrinkRate : (int)NumericDrinkBackRate.Value;
                int drinkAmount = _drinkIsFlat ? (int)NumericDrinkBackRate.Value : _cachedDrinkAmount;
                int bottleRate = _bottleIsFlat ? _cachedBottleRate : (int)NumericBottleBackRate.Value;
                int bottleAmount = _bottleIsFlat ? (int)NumericBottleBackRate.Value : _cachedBottleAmount;
                int hourlyWage = (NumericHourlyWage != null) ? (int)NumericHourlyWage.Value : 0;
                int nightPremiumFlg = (CheckBoxNightPremium != null) ? (CheckBoxNightPremium.Checked ? 1 : 0) : 1;
                int transportDaily = (NumericTransportDaily != null) ? (int)NumericTransportDaily.Value : 0;
                int taxRateX100 = (NumericTaxRate != null) ? (int)Math.Round(NumericTaxRate.Value * 100m) : 0;
                int welfareFeeDaily = (NumericWelfareFeeDaily != null) ? (int)NumericWelfareFeeDaily.Value : 0;
                // This list has no DELETE_FLG, so an update never changes a row's active or
                // retired state.
                List<SQLiteParameter> parameters = new List<SQLiteParameter>
                {
                    DataAccess.CreateParameter("@ID", targetId),
                    DataAccess.CreateParameter("@NAME", name),
                    DataAccess.CreateParameter("@REAL_NAME", realName),
                    DataAccess.CreateParameter("@TEL", tel),
                    DataAccess.CreateParameter("@BIRTHDAY", birthday),
                    DataAccess.CreateParameter("@ENTRY_DATE", entryDate),
                    DataAccess.CreateParameter("@STAFF_TYPE", staffType),
                    DataAccess.CreateParameter("@HOME_SHOP_NAME", homeShopName),
                    DataAccess.CreateParameter("@NOMINATION_BACK_AMOUNT", nominationBack),
                    DataAccess.CreateParameter("@JONAI_BACK_AMOUNT", jonaiBack),
                    DataAccess.CreateParameter("@DOHAN_BACK_AMOUNT", dohanBack),
                    DataAccess.CreateParameter("@DRINK_BACK_RATE", drinkRate),
                    DataAccess.CreateParameter("@BOTTLE_BACK_RATE", bottleRate),
                    DataAccess.CreateParameter("@DRINK_BACK_AMOUNT", drinkAmount),
                    DataAccess.CreateParameter("@BOTTLE_BACK_AMOUNT", bottleAmount),
                    DataAccess.CreateParameter("@HOURLY_WAGE", hourlyWage),
                    DataAccess.CreateParameter("@NIGHT_PREMIUM_FLG", nightPremiumFlg),
                    DataAccess.CreateParameter("@TRANSPORT_DAILY", transportDaily),
                    DataAccess.CreateParameter("@TAX_RATE_X100", taxRateX100),
                    DataAccess.CreateParameter("@WELFARE_FEE_DAILY", welfareFeeDaily)
                };
                string updateSql = @"
UPDATE M_STAFF
SET
    NAME = @NAME,
    REAL_NAME = @REAL_NAME,
    TEL = @TEL,
    BIRTHDAY = @BIRTHDAY,
    ENTRY_DATE = @ENTRY_DATE,
    STAFF_TYPE = @STAFF_TYPE,
    HOME_SHOP_NAME = @HOME_SHOP_NAME,
    NOMINATION_BACK_AMOUNT = @NOMINATION_BACK_AMOUNT,
    JONAI_BACK_AMOUNT = @JONAI_BACK_AMOUNT,
    DOHAN_BACK_AMOUNT = @DOHAN_BACK_AMOUNT,
    DRINK_BACK_RATE = @DRINK_BACK_RATE,
    BOTTLE_BACK_RATE = @BOTTLE_BACK_RATE,
    DRINK_BACK_AMOUNT = @DRINK_BACK_AMOUNT,
    BOTTLE_BACK_AMOUNT = @BOTTLE_BACK_AMOUNT,
    HOURLY_WAGE = @HOURLY_WAGE,
    NIGHT_PREMIUM_FLG = @NIGHT_PREMIUM_FLG,
    TRANSPORT_DAILY = @TRANSPORT_DAILY,
    TAX_RATE_X100 = @TAX_RATE_X100,
    WELFARE_FEE_DAILY = @WELFARE_FEE_DAILY
WHERE ID = @ID";

                // Only after a successful update is the stage name copied into today's attendance
                // rows.
                bool result = DataAccess.Execute(updateSql, parameters);

                if (result)
                {
                    // 当日の出勤レコードに保存されているスタッフ名もあわせて更新
                    SyncTodayAttendanceStaffName(targetId, name);

                    FormMessageBox.Show(string.Format("従業員「{0}」（ID:{1}）を更新しました。", name, targetId), MessageBoxIcon.Information);
                    // Reloads with the same ID selected, so the grid and panel show the stored
                    // values.
                    ReadData(targetId);
                }
            }
        }

        /// <summary>
        /// 退職(削除)ボタン
        /// </summary>
        private void ButtonDelete_Click(object sender, EventArgs e)
        {
            TouchKeyboard.Close();

            // Retiring needs a selected, currently active row. The button is also disabled
            // otherwise, and this guard repeats that rule.
            if (SelectedStaffId == null || SelectedDeleteFlg == 1)
            {
                return;
            }

            int targetId = SelectedStaffId.Value;
            // The name comes from the text box, which may hold unsaved edits, and is used only in
            // the messages.
            string name = TextBoxName.Text.Trim();

            if (FormMessageBox.Show(string.Format("従業員「{0}」（ID:{1}）を退職（削除）状態にします。\nよろしいですか？", name, targetId), MessageBoxIcon.Question) != DialogResult.Yes)
            {
                return;
            }

            List<SQLiteParameter> parameters = new List<SQLiteParameter>
            {
                DataAccess.CreateParameter("@ID", targetId)
            };

            // A soft delete: the row stays in M_STAFF with DELETE_FLG set to 1, and restore can
            // undo it.
            string sql = "UPDATE M_STAFF SET DELETE_FLG = 1 WHERE ID = @ID";
            bool result = DataAccess.Execute(sql, parameters);

            if (result)
            {
                FormMessageBox.Show(string.Format("従業員「{0}」を退職（削除）状態にしました。", name), MessageBoxIcon.Information);

                // When retired staff are shown, the same row stays selected, now in retired state.
                // Otherwise it disappears from the list and the first row is selected.
                if (CheckBoxShowDeleted.Checked)
                {
                    ReadData(targetId);
                }
                else
                {
                    ReadData();
                }
            }
        }

        /// <summary>
        /// 復元ボタン
        /// </summary>
        private void ButtonRestore_Click(object sender, EventArgs e)
        {
            TouchKeyboard.Close();

            // Restoring needs a selected row that is currently retired.
            if (SelectedStaffId == null || SelectedDeleteFlg == 0)
            {
                return;
            }

            int targetId = SelectedStaffId.Value;
            string name = TextBoxName.Text.Trim();

            if (FormMessageBox.Show(string.Format("退職済の従業員「{0}」（ID:{1}）を在籍状態に復元します。\nよろしいですか？", name, targetId), MessageBoxIcon.Question) != DialogResult.Yes)
            {
                return;
            }

            List<SQLiteParameter> parameters = new List<SQLiteParameter>
            {
                DataAccess.CreateParameter("@ID", targetId)
            };

            // Clears the retired flag; no other column changes.
            string sql = "UPDATE M_STAFF SET DELETE_FLG = 0 WHERE ID = @ID";
            bool result = DataAccess.Execute(sql, parameters);

            if (result)
            {
                FormMessageBox.Show(string.Format("従業員「{0}」を在籍状態に復元しました。", name), MessageBoxIcon.Information);
                // The restored row is visible under any filter that showed it before, so it is
                // selected again.
                ReadData(targetId);
            }
        }

        /// <summary>
        /// ボタン disable 時の見た目制御
        /// </summary>
        private void ActionButton_EnabledChanged(object sender, EventArgs e)
        {
            // Wired only to the retire and restore buttons: a disabled button turns DarkGray, and
            // an enabled one gets its own colour back.
            Button btn = sender as Button;
            if (btn == null)
            {
                return;
            }

            if (!btn.Enabled)
            {
                btn.BackColor = Color.DarkGray;
                return;
            }

            if (btn == ButtonDelete)
            {
                btn.BackColor = DeleteButtonActiveColor;
            }
            else if (btn == ButtonRestore)
            {
                btn.BackColor = RestoreButtonActiveColor;
            }
        }
        #endregion

        #region プライベート メソッド
        /// <summary>
        /// 初期化処理
        /// </summary>
        private void Initialize()
        {
            // With auto-generation off, the grid shows only its defined columns. The extra payroll
            // columns from the query are still reachable through each row's DataBoundItem.
            DataGridViewStaff.AutoGenerateColumns = false;
            Functions.EnableDoubleBuffering(DataGridViewStaff);

            // Birth years run from 1930 to this year and entry years from 1980 to next year. Both
            // lists run newest first.
            InitializeDateCombos(ComboBoxBirthYear, ComboBoxBirthMonth, ComboBoxBirthDay, 1930, DateTime.Today.Year);
            InitializeDateCombos(ComboBoxEntryYear, ComboBoxEntryMonth, ComboBoxEntryDay, 1980, DateTime.Today.Year + 1);

            // SetNewMode runs last, so its date and number defaults land on combos and controls
            // that are already set up.
            BuildStaffLanguageButton();
            SetNewMode();
        }

        /// <summary>
        /// 言語切り替えボタン（動的生成）
        /// </summary>
        private ObtaFen.Net.Controls.ButtonEx _btnStaffLanguage;
        /// <summary>
        /// Adds a language button to the form at a fixed spot. When a language is picked, it saves
        /// the choice, refreshes this button's label, and re-applies text to every open form and
        /// then to this one.
        /// </summary>
        private void BuildStaffLanguageButton()
        {
            _btnStaffLanguage = new ObtaFen.Net.Controls.ButtonEx
            {
                Name = "ButtonLanguage",
                Location = new System.Drawing.Point(1494, 62),
                Size = new System.Drawing.Size(176, 76),
                BackColor = System.Drawing.Color.FromArgb(196, 218, 236),
                ForeColor = System.Drawing.Color.FromArgb(20, 55, 95),
                Font = new System.Drawing.Font("メイリオ", 11.5F, System.Drawing.FontStyle.Bold),
                Cursor = System.Windows.Forms.Cursors.Hand,
                UseVisualStyleBackColor = false,
                TextAlign = System.Drawing.ContentAlignment.MiddleCenter
            };
            _btnStaffLanguage.Click += (s, e) =>
            {
                ObtaFen.Net.Classes.TouchKeyboard.Close();
                // The picker starts on the current language and is disposed when the block ends.
                using (var picker = new ObtaFen.Net.Classes.FormLanguagePicker(ObtaFen.Net.Classes.AppLocalizer.CurrentLanguage))
                {
                    if (picker.ShowDialog(this) == System.Windows.Forms.DialogResult.OK)
                    {
                        ObtaFen.Net.Classes.AppLocalizer.SaveToDatabase(picker.SelectedLanguage);
                        UpdateStaffLanguageBadge();
                        ObtaFen.Net.Classes.AppLocalizer.ApplyAllOpenForms();
                        ObtaFen.Net.Classes.AppLocalizer.Apply(this);
                    }
                }
            };
            this.Controls.Add(_btnStaffLanguage);
            UpdateStaffLanguageBadge();
        }

        private void UpdateStaffLanguageBadge()
        {
            // Guards against calls made before the button exists or after it has been disposed.
            if (_btnStaffLanguage == null || _btnStaffLanguage.IsDisposed) return;
            var family = ObtaFen.Net.Classes.AppLocalizer.GetFontFamilyName(ObtaFen.Net.Classes.AppLocalizer.CurrentLanguage);
            // Uses a font family that suits the current language and shows that language's native
            // name under a fixed bilingual caption.
            _btnStaffLanguage.Font = new System.Drawing.Font(family, 11F, System.Drawing.FontStyle.Bold);
            string nativeName = ObtaFen.Net.Classes.AppLocalizer.GetLanguageDisplayName(ObtaFen.Net.Classes.AppLocalizer.CurrentLanguage);
            _btnStaffLanguage.Text = "言語 / Lang\n" + nativeName;
        }

        /// <summary>
        /// 日付コンボ初期化
        /// </summary>
        private void InitializeDateCombos(ComboBox yearCombo, ComboBox monthCombo, ComboBox dayCombo, int startYear, int endYear)
        {
            // The day list starts with a fixed 31 entries; the real month length is applied when
            // SetDateCombos or UpdateDayComboItems runs.
            IsUpdatingDateCombo = true;

            yearCombo.Items.Clear();
            for (int y = endYear; y >= startYear; y--)
            {
                // Years and months are zero-padded text, and SetDateCombos and TryGetDateString
                // depend on that same padding to find and parse items.
                yearCombo.Items.Add(y.ToString("0000"));
            }

            monthCombo.Items.Clear();
            for (int m = 1; m <= 12; m++)
            {
                monthCombo.Items.Add(m.ToString("00"));
            }

            dayCombo.Items.Clear();
            for (int d = 1; d <= 31; d++)
            {
                dayCombo.Items.Add(d.ToString("00"));
            }

            IsUpdatingDateCombo = false;
        }

        /// <summary>
        /// スタッフ一覧表示
        /// </summary>
        private void ReadData(int? selectStaffId = null)
        {
            // IsLoading covers the whole rebind, and the finally block clears it even if the query
            // throws.
            IsLoading = true;

            try
            {
                System.Text.StringBuilder sql = new System.Text.StringBuilder();
                List<SQLiteParameter> parameters = new List<SQLiteParameter>();

                sql.AppendLine("SELECT");
                sql.AppendLine("  ID,");
                sql.AppendLine("  NAME,");
                // IFNULL turns missing text into empty strings, so the grid cells and SetEditMode
                // get "" rather than DBNull.
                sql.AppendLine("  IFNULL(REAL_NAME, '') AS REAL_NAME,");
                sql.AppendLine("  IFNULL(TEL, '') AS TEL,");
                sql.AppendLine("  IFNULL(BIRTHDAY, '') AS BIRTHDAY,");
                sql.AppendLine("  IFNULL(ENTRY_DATE, '') AS ENTRY_DATE,");
                sql.AppendLine("  DELETE_FLG,");
                sql.AppendLine("  IFNULL(STAFF_TYPE, 0) AS STAFF_TYPE,");
                sql.AppendLine("  IFNULL(HOME_SHOP_NAME, '') AS HOME_SHOP_NAME,");
                // Builds the display text for the staff type: a helper from shop X shows 応援（X）, a
                // helper with a blank shop shows 応援（ヘルプ）, and everyone else shows 自店.
                sql.AppendLine("  CASE WHEN IFNULL(STAFF_TYPE, 0) = 1 THEN CASE WHEN TRIM(IFNULL(HOME_SHOP_NAME, '')) <> '' THEN '応援（' || HOME_SHOP_NAME || '）' ELSE '応援（ヘルプ）' END ELSE '自店' END AS STAFF_TYPE_TEXT,");
                // These defaults match the values SetNewMode puts in the inputs, so rows with NULL
                // columns look the same as a fresh entry.
                sql.AppendLine("  IFNULL(NOMINATION_BACK_AMOUNT, 1000) AS NOMINATION_BACK_AMOUNT,");
                sql.AppendLine("  IFNULL(JONAI_BACK_AMOUNT, 500) AS JONAI_BACK_AMOUNT,");
                sql.AppendLine("  IFNULL(DOHAN_BACK_AMOUNT, 2000) AS DOHAN_BACK_AMOUNT,");
                sql.AppendLine("  IFNULL(DRINK_BACK_RATE, 10) AS DRINK_BACK_RATE,");
                sql.AppendLine("  IFNULL(BOTTLE_BACK_RATE, 10) AS BOTTLE_BACK_RATE,");
                sql.AppendLine("  IFNULL(DRINK_BACK_AMOUNT, 200) AS DRINK_BACK_AMOUNT,");
                sql.AppendLine("  IFNULL(BOTTLE_BACK_AMOUNT, 1000) AS BOTTLE_BACK_AMOUNT,");
                sql.AppendLine("  IFNULL(HOURLY_WAGE, 0) AS HOURLY_WAGE,");
                sql.AppendLine("  IFNULL(NIGHT_PREMIUM_FLG, 1) AS NIGHT_PREMIUM_FLG,");
                sql.AppendLine("  IFNULL(TRANSPORT_DAILY, 0) AS TRANSPORT_DAILY,");
                sql.AppendLine("  IFNULL(TAX_RATE_X100, 0) AS TAX_RATE_X100,");
                sql.AppendLine("  IFNULL(WELFARE_FEE_DAILY, 0) AS WELFARE_FEE_DAILY,");
                sql.AppendLine("  CASE WHEN DELETE_FLG = 0 THEN '在籍' ELSE '退職' END AS STATUS_TEXT");
                sql.AppendLine("FROM M_STAFF");
                // WHERE 1 = 1 lets every optional filter below be appended as an AND clause.
                sql.AppendLine("WHERE 1 = 1");

                if (!CheckBoxShowDeleted.Checked)
                {
                    sql.AppendLine("AND DELETE_FLG = 0");
                }

                // Restricts the list to helpers, treating a NULL STAFF_TYPE as own-shop staff.
                if (CheckBoxHelpersOnly != null && CheckBoxHelpersOnly.Checked)
                {
                    sql.AppendLine("AND IFNULL(STAFF_TYPE, 0) = 1");
                }

                string keyword = TextBoxSearch.Text.Trim();
                if (!string.IsNullOrEmpty(keyword))
                {
                    // The keyword is matched as a substring of the name, real name, phone, home
                    // shop or ID text. For example, 12 matches IDs 12 and 112 as well as any phone
                    // number containing 12.
                    sql.AppendLine("AND (NAME LIKE @KEYWORD OR IFNULL(REAL_NAME, '') LIKE @KEYWORD OR IFNULL(TEL, '') LIKE @KEYWORD OR IFNULL(HOME_SHOP_NAME, '') LIKE @KEYWORD OR CAST(ID AS TEXT) LIKE @KEYWORD)");
                    parameters.Add(DataAccess.CreateParameter("@KEYWORD", "%" + keyword + "%"));
                }

                // Active staff come first and retired staff after them, each group in ID order.
                sql.AppendLine("ORDER BY DELETE_FLG ASC, ID ASC");

                DataTable table = DataAccess.Select(sql.ToString(), parameters);
                // Binding replaces all rows, so row styles are applied again on the next line.
                DataGridViewStaff.DataSource = table;

                StyleGridRows();
                // Passes the bound table so the shown count matches the grid.
                UpdateCountLabel(table);

                DataGridViewRow targetRow = null;

                if (selectStaffId != null)
                {
                    // Looks up the requested ID among the bound rows; the result is null when the
                    // current filters hide it.
                    targetRow = DataGridViewStaff.Rows.Cast<DataGridViewRow>()
                        .FirstOrDefault(r => r.Cells["COL_ID"].Value.ToString().ToInt32() == selectStaffId.Value);
                }
                else if (DataGridViewStaff.Rows.Count > 0)
                {
                    targetRow = DataGridViewStaff.Rows[0];
                }

                // Clears the selection that binding applies by default, so only the chosen row
                // ends up selected.
                DataGridViewStaff.ClearSelection();

                if (targetRow != null)
                {
                    targetRow.Selected = true;
                    // Makes the chosen row current through a visible column.
                    DataGridViewStaff.CurrentCell = targetRow.Cells["COL_NAME"];
                    // Called directly because IsLoading suppresses SelectionChanged during the
                    // rebind.
                    SetEditMode(targetRow);
                }
                else
                {
                    SetNewMode();
                }
            }
            finally
            {
                IsLoading = false;
            }
        }

        /// <summary>
        /// 行の見た目
        /// </summary>
        private void StyleGridRows()
        {
            // Styles every row after each bind. Retired rows are grayed with red status text.
            // Active rows get green status text, and active helpers also get a tinted background
            // and coloured type text.
            foreach (DataGridViewRow row in DataGridViewStaff.Rows)
            {
                int deleteFlg = row.Cells["COL_DELETE_FLG"].Value.ToString().ToInt32();
                int staffType = row.Cells["COL_STAFF_TYPE"].Value != null ? row.Cells["COL_STAFF_TYPE"].Value.ToString().ToInt32() : 0;

                if (deleteFlg == 1)
                {
                    row.DefaultCellStyle.BackColor = Color.Gainsboro;
                    row.DefaultCellStyle.ForeColor = Color.DimGray;
                    row.DefaultCellStyle.SelectionBackColor = Color.LightGray;
                    row.DefaultCellStyle.SelectionForeColor = Color.DimGray;
                    row.Cells["COL_STATUS"].Style.ForeColor = Color.IndianRed;
                    row.Cells["COL_STATUS"].Style.SelectionForeColor = Color.IndianRed;
                }
                else
                {
                    row.Cells["COL_STATUS"].Style.ForeColor = Color.SeaGreen;
                    row.Cells["COL_STATUS"].Style.SelectionForeColor = Color.SeaGreen;

                    if (staffType == 1)
                    {
                        row.DefaultCellStyle.BackColor = Color.FromArgb(245, 243, 255);
                        row.Cells["COL_STAFF_TYPE_TEXT"].Style.ForeColor = Color.FromArgb(109, 40, 217);
                        row.Cells["COL_STAFF_TYPE_TEXT"].Style.SelectionForeColor = Color.FromArgb(109, 40, 217);
                    }
                }
            }
        }

        /// <summary>
        /// 件数表示
        /// </summary>
        private void UpdateCountLabel(DataTable displayedTable)
        {
            // The shown count reflects the filtered table, while the three totals come from
            // separate COUNT queries that ignore the search and checkboxes. Example: searching for
            // one name might show "1名" next to totals of 20 active, 3 helpers and 5 retired.
            int displayedCount = displayedTable == null ? 0 : displayedTable.Rows.Count;

            int activeCount = ObtaFen.Net.Classes.Extensions.ToInt32(ObtaFen.Net.Classes.DataAccess.SelectOne("SELECT COUNT(*) FROM M_STAFF WHERE DELETE_FLG = 0"));
            int helperCount = ObtaFen.Net.Classes.Extensions.ToInt32(ObtaFen.Net.Classes.DataAccess.SelectOne("SELECT COUNT(*) FROM M_STAFF WHERE DELETE_FLG = 0 AND IFNULL(STAFF_TYPE, 0) = 1"));
            int deletedCount = ObtaFen.Net.Classes.Extensions.ToInt32(ObtaFen.Net.Classes.DataAccess.SelectOne("SELECT COUNT(*) FROM M_STAFF WHERE DELETE_FLG = 1"));

            LabelCount.Text = string.Format("表示件数：{0}名 （全体：在籍 {1}名 [うち応援 {2}名] / 退職 {3}名）", displayedCount, activeCount, helperCount, deletedCount);
        }

        /// <summary>
        /// 新規モード
        /// </summary>
        private void SetNewMode()
        {
            // 入力欄に触る前に、既存の選択を外して選択変更イベントを止める
            SelectedStaffId = null;
            // Resetting both fields first makes the next save insert and blocks retire and
            // restore.
            SelectedDeleteFlg = 0;

            // Saves and restores the old IsLoading value instead of forcing it to false, because
            // ReadData calls this method while its own load is still in progress.
            bool oldLoading = IsLoading;
            IsLoading = true;
            DataGridViewStaff.ClearSelection();
            IsLoading = oldLoading;

            PanelModeHeader.BackColor = Color.FromArgb(46, 117, 182);
            LabelMode.Text = AppLocalizer.T("新規登録モード");
            // Previews the next ID. The real ID is computed again at save time.
            LabelStaffId.Text = string.Format("（自動採番：{0}）", GetNextStaffId());
            LabelStatusValue.Text = AppLocalizer.T("新規");
            LabelStatusValue.BackColor = Color.FromArgb(46, 117, 182);

            TextBoxName.Text = string.Empty;
            TextBoxRealName.Text = string.Empty;
            TextBoxTel.Text = string.Empty;
            // Setting the index fires the type handler only if it actually changes, so
            // UpdateStaffTypeUi is also called directly.
            ComboBoxStaffType.SelectedIndex = 0;
            TextBoxHomeShop.Text = string.Empty;
            UpdateStaffTypeUi();

            // The birthday starts unchecked, with 1990-01-01 parked in the disabled combos.
            CheckBoxBirthday.Checked = false;
            SetDateCombos(ComboBoxBirthYear, ComboBoxBirthMonth, ComboBoxBirthDay, new DateTime(1990, 1, 1));
            UpdateBirthDateControlState();

            // The entry date starts checked and set to today.
            CheckBoxEntryDate.Checked = true;
            SetDateCombos(ComboBoxEntryYear, ComboBoxEntryMonth, ComboBoxEntryDay, DateTime.Today);
            UpdateEntryDateControlState();

            // Resets the hidden halves of each pair, so values left over from the last selected
            // staff member are not saved with a new one.
            _cachedDrinkRate = 10;
            _cachedDrinkAmount = 200;
            _cachedBottleRate = 10;
            _cachedBottleAmount = 1000;
            NumericNominationBack.Value = 1000;
            NumericJonaiBack.Value = 500;
            NumericDohanBack.Value = 2000;
            // Puts the amount or the rate in each box, depending on the current mode.
            NumericDrinkBackRate.Value = _drinkIsFlat ? _cachedDrinkAmount : _cachedDrinkRate;
            NumericBottleBackRate.Value = _bottleIsFlat ? _cachedBottleAmount : _cachedBottleRate;
            if (NumericHourlyWage != null) { NumericHourlyWage.Value = 0; }
            if (NumericTransportDaily != null) { NumericTransportDaily.Value = 0; }
            if (NumericTaxRate != null) { NumericTaxRate.Value = 0; }
            if (NumericWelfareFeeDaily != null) { NumericWelfareFeeDaily.Value = 0; }
            // Night premium starts on, matching the SELECT default of 1.
            if (CheckBoxNightPremium != null) { CheckBoxNightPremium.Checked = true; }

            ButtonSave.Text = AppLocalizer.T("登 録");
            // Neither retire nor restore applies to an unsaved entry.
            ButtonDelete.Enabled = false;
            ButtonRestore.Enabled = false;
        }

        /// <summary>
        /// 編集モード
        /// </summary>
        private void SetEditMode(DataGridViewRow row)
        {
            // COL_ID and COL_DELETE_FLG are read without a null check; the text columns fall back
            // to empty strings.
            int id = row.Cells["COL_ID"].Value.ToString().ToInt32();
            string name = row.Cells["COL_NAME"].Value?.ToString() ?? string.Empty;
            string realName = row.Cells["COL_REAL_NAME"].Value?.ToString() ?? string.Empty;
            string tel = row.Cells["COL_TEL"].Value?.ToString() ?? string.Empty;
            string birthday = row.Cells["COL_BIRTHDAY"].Value?.ToString() ?? string.Empty;
            string entryDate = row.Cells["COL_ENTRY_DATE"].Value?.ToString() ?? string.Empty;
            int deleteFlg = row.Cells["COL_DELETE_FLG"].Value.ToString().ToInt32();
            int staffType = row.Cells["COL_STAFF_TYPE"].Value != null ? row.Cells["COL_STAFF_TYPE"].Value.ToString().ToInt32() : 0;
            string homeShopName = row.Cells["COL_HOME_SHOP"].Value?.ToString() ?? string.Empty;

            SelectedStaffId = id;
            SelectedDeleteFlg = deleteFlg;

            // Header colour and status label show whether the record is active or retired.
            if (deleteFlg == 0)
            {
                PanelModeHeader.BackColor = Color.FromArgb(75, 75, 75);
                LabelMode.Text = AppLocalizer.T("編集モード（在籍）");
                LabelStatusValue.Text = AppLocalizer.T("在籍");
                LabelStatusValue.BackColor = Color.SeaGreen;
            }
            else
            {
                PanelModeHeader.BackColor = Color.FromArgb(140, 75, 75);
                LabelMode.Text = AppLocalizer.T("編集モード（退職済）");
                LabelStatusValue.Text = AppLocalizer.T("退職済");
                LabelStatusValue.BackColor = Color.IndianRed;
            }

            LabelStaffId.Text = id.ToString();
            TextBoxName.Text = name;
            TextBoxRealName.Text = realName;
            TextBoxTel.Text = tel;
            // Sets the staff type combo from the row; any type other than 1 is shown as own-shop
            // staff.
            ComboBoxStaffType.SelectedIndex = (staffType == 1) ? 1 : 0;
            TextBoxHomeShop.Text = homeShopName;
            UpdateStaffTypeUi();

            // A birthday that is empty or cannot be parsed is shown as unset, with a placeholder
            // date in the disabled combos.
            if (TryParseDate(birthday, out DateTime birthDate))
            {
                CheckBoxBirthday.Checked = true;
                SetDateCombos(ComboBoxBirthYear, ComboBoxBirthMonth, ComboBoxBirthDay, birthDate);
            }
            else
            {
                CheckBoxBirthday.Checked = false;
                SetDateCombos(ComboBoxBirthYear, ComboBoxBirthMonth, ComboBoxBirthDay, new DateTime(1990, 1, 1));
            }
            UpdateBirthDateControlState();

            // An unset entry date shows today in the disabled combos, but saving stores it as
            // empty unless the box is checked.
            if (TryParseDate(entryDate, out DateTime joinDate))
            {
                CheckBoxEntryDate.Checked = true;
                SetDateCombos(ComboBoxEntryYear, ComboBoxEntryMonth, ComboBoxEntryDay, joinDate);
            }
            else
            {
                CheckBoxEntryDate.Checked = false;
                SetDateCombos(ComboBoxEntryYear, ComboBoxEntryMonth, ComboBoxEntryDay, DateTime.Today);
            }
            UpdateEntryDateControlState();

            // Null cells fall back to the same defaults the SELECT applies, so these values are
            // always filled.
            int nomination = row.Cells["COL_NOMINATION_BACK"].Value != null ? row.Cells["COL_NOMINATION_BACK"].Value.ToString().ToInt32() : 1000;
            int jonai = row.Cells["COL_JONAI_BACK"].Value != null ? row.Cells["COL_JONAI_BACK"].Value.ToString().ToInt32() : 500;
            int dohan = row.Cells["COL_DOHAN_BACK"].Value != null ? row.Cells["COL_DOHAN_BACK"].Value.ToString().ToInt32() : 2000;
            int drinkRate = row.Cells["COL_DRINK_RATE"].Value != null ? row.Cells["COL_DRINK_RATE"].Value.ToString().ToInt32() : 10;
            int bottleRate = row.Cells["COL_BOTTLE_RATE"].Value != null ? row.Cells["COL_BOTTLE_RATE"].Value.ToString().ToInt32() : 10;
            int drinkAmount = row.Cells["COL_DRINK_AMOUNT"].Value != null ? row.Cells["COL_DRINK_AMOUNT"].Value.ToString().ToInt32() : 200;
            int bottleAmount = row.Cells["COL_BOTTLE_AMOUNT"].Value != null ? row.Cells["COL_BOTTLE_AMOUNT"].Value.ToString().ToInt32() : 1000;
            // Caches all four drink/bottle values, so the half not shown survives a later save or
            // QR issue.
            _cachedDrinkRate = drinkRate;
            _cachedDrinkAmount = drinkAmount;
            _cachedBottleRate = bottleRate;
            _cachedBottleAmount = bottleAmount;

            // Values are clamped because NumericUpDown.Value throws outside its Minimum and
            // Maximum. Example: in rate mode the Maximum is 100, so a stored rate of 150 shows as
            // 100.
            NumericNominationBack.Value = Math.Max(0, Math.Min(100000, nomination));
            NumericJonaiBack.Value = Math.Max(0, Math.Min(100000, jonai));
            NumericDohanBack.Value = Math.Max(0, Math.Min(100000, dohan));
            NumericDrinkBackRate.Value = _drinkIsFlat ? Math.Max(0, Math.Min((int)NumericDrinkBackRate.Maximum, drinkAmount)) : Math.Max(0, Math.Min((int)NumericDrinkBackRate.Maximum, drinkRate));
            NumericBottleBackRate.Value = _bottleIsFlat ? Math.Max(0, Math.Min((int)NumericBottleBackRate.Maximum, bottleAmount)) : Math.Max(0, Math.Min((int)NumericBottleBackRate.Maximum, bottleRate));
            // The payroll values have no hidden grid columns, so they are read from the bound
            // DataRowView, but only if the query returned that column.
            DataRowView drvEdit = row.DataBoundItem as DataRowView;
            if (drvEdit != null)
            {
                if (NumericHourlyWage != null && drvEdit.Row.Table.Columns.Contains("HOURLY_WAGE")) { NumericHourlyWage.Value = Math.Max(0, Math.Min(50000, drvEdit.Row["HOURLY_WAGE"].ToString().ToInt32())); }
                if (NumericTransportDaily != null && drvEdit.Row.Table.Columns.Contains("TRANSPORT_DAILY")) { NumericTransportDaily.Value = Math.Max(0, Math.Min(20000, drvEdit.Row["TRANSPORT_DAILY"].ToString().ToInt32())); }
                // Converts hundredths back to a percentage with two decimals, e.g. 1021 becomes
                // 10.21, then clamps it to the control's range of 0 to 50.
                if (NumericTaxRate != null && drvEdit.Row.Table.Columns.Contains("TAX_RATE_X100")) { NumericTaxRate.Value = Math.Max(0m, Math.Min(50m, (decimal)drvEdit.Row["TAX_RATE_X100"].ToString().ToInt32() / 100m)); }
                if (NumericWelfareFeeDaily != null && drvEdit.Row.Table.Columns.Contains("WELFARE_FEE_DAILY")) { NumericWelfareFeeDaily.Value = Math.Max(0, Math.Min(20000, drvEdit.Row["WELFARE_FEE_DAILY"].ToString().ToInt32())); }
                // Any value other than 0 turns the night premium on.
                if (CheckBoxNightPremium != null && drvEdit.Row.Table.Columns.Contains("NIGHT_PREMIUM_FLG")) { CheckBoxNightPremium.Checked = (drvEdit.Row["NIGHT_PREMIUM_FLG"].ToString().ToInt32() != 0); }
            }

            ButtonSave.Text = AppLocalizer.T("更 新");
            // Exactly one of retire and restore is enabled, depending on the row's state.
            ButtonDelete.Enabled = (deleteFlg == 0);
            ButtonRestore.Enabled = (deleteFlg == 1);
        }
        private void ComboBoxStaffType_SelectedIndexChanged(object sender, EventArgs e) { UpdateStaffTypeUi(); }

        /// <summary>
        /// Only helpers can edit the home shop box, and the box is grayed out for own-shop staff.
        /// </summary>
        private void UpdateStaffTypeUi()
        {
            bool isHelper = ComboBoxStaffType.SelectedIndex == 1;
            TextBoxHomeShop.Enabled = isHelper;
            TextBoxHomeShop.BackColor = isHelper ? Color.White : Color.Gainsboro;
        }

        /// <summary>
        /// 応援QR発行（貸出）
        /// 入力中のスタッフ名とバック設定をQRにして、応援先の店舗で読み込めるようにする。
        /// </summary>
        private void ButtonIssueHelpQr_Click(object sender, EventArgs e)
        {
            TouchKeyboard.Close();

            string stageName = TextBoxName.Text.Trim();
            // Only a stage name is required, so a QR can be issued from unsaved input in new mode.
            if (string.IsNullOrEmpty(stageName))
            {
                FormMessageBox.Show("QR発行するスタッフを選択するか、源氏名を入力してください。", MessageBoxIcon.Warning);
                return;
            }

            // A helper with a home shop keeps that shop name in the QR; otherwise the current
            // shop's name is used.
            string targetShop = (ComboBoxStaffType.SelectedIndex == 1 && !string.IsNullOrWhiteSpace(TextBoxHomeShop.Text))
                ? TextBoxHomeShop.Text.Trim()
                : ObtaFen.Net.Classes.GroupSyncManager.GetCurrentShopName();

            // The payload is built from what is on screen, not from the database, using the same
            // rate/amount split as save.
            ObtaFen.Net.Classes.StaffQrPayload payload = new ObtaFen.Net.Classes.StaffQrPayload
            {
                SourceShopId = ObtaFen.Net.Classes.GroupSyncManager.GetCurrentShopId(),
                HomeShopName = targetShop,
                StageName = stageName,
                NominationBack = (int)NumericNominationBack.Value,
                JonaiBack = (int)NumericJonaiBack.Value,
                DohanBack = (int)NumericDohanBack.Value,
                DrinkBackRate = _drinkIsFlat ? _cachedDrinkRate : (int)NumericDrinkBackRate.Value,
                DrinkBackAmount = _drinkIsFlat ? (int)NumericDrinkBackRate.Value : _cachedDrinkAmount,
                BottleBackRate = _bottleIsFlat ? _cachedBottleRate : (int)NumericBottleBackRate.Value,
                BottleBackAmount = _bottleIsFlat ? (int)NumericBottleBackRate.Value : _cachedBottleAmount,
                IssuedAt = DateTime.Now.ToString("yyyy-MM-dd HH:mm")
            };

            FormStaffQrTransfer.ShowIssueDialog(this, payload);
        }

        /// <summary>
        /// 応援QR読込（受入）
        /// 読み込んだ内容を新規登録モードの入力欄へ反映する。
        /// </summary>
        private void ButtonImportHelpQr_Click(object sender, EventArgs e)
        {
            TouchKeyboard.Close();

            ObtaFen.Net.Classes.StaffQrPayload imported;
            // A cancelled dialog or a null payload leaves the panel untouched.
            if (!FormStaffQrTransfer.ShowImportDialog(this, out imported) || imported == null)
            {
                return;
            }

            // Switches to new mode first, so an import never overwrites the staff member currently
            // selected.
            SetNewMode();
            TextBoxName.Text = imported.StageName;
            // Imported staff are always registered as helpers.
            ComboBoxStaffType.SelectedIndex = 1;
            // Falls back to the source shop ID when the payload carries no home shop name.
            TextBoxHomeShop.Text = string.IsNullOrWhiteSpace(imported.HomeShopName) ? imported.SourceShopId : imported.HomeShopName;
            UpdateStaffTypeUi();

            // The full pairs from the payload go into the cache, so the half that is not shown is
            // kept on save.
            _cachedDrinkRate = imported.DrinkBackRate;
            _cachedDrinkAmount = imported.DrinkBackAmount;
            _cachedBottleRate = imported.BottleBackRate;
            _cachedBottleAmount = imported.BottleBackAmount;
            // Clamped against the control ranges, as in SetEditMode, because the payload values
            // come from another shop.
            NumericNominationBack.Value = Math.Max(0, Math.Min(100000, imported.NominationBack));
            NumericJonaiBack.Value = Math.Max(0, Math.Min(100000, imported.JonaiBack));
            NumericDohanBack.Value = Math.Max(0, Math.Min(100000, imported.DohanBack));
            NumericDrinkBackRate.Value = _drinkIsFlat ? Math.Max(0, Math.Min((int)NumericDrinkBackRate.Maximum, imported.DrinkBackAmount)) : Math.Max(0, Math.Min((int)NumericDrinkBackRate.Maximum, imported.DrinkBackRate));
            NumericBottleBackRate.Value = _bottleIsFlat ? Math.Max(0, Math.Min((int)NumericBottleBackRate.Maximum, imported.BottleBackAmount)) : Math.Max(0, Math.Min((int)NumericBottleBackRate.Maximum, imported.BottleBackRate));

            // Nothing is stored yet; the record is written only when the user presses save, which
            // receives focus here.
            FormMessageBox.Show("応援QRから「" + imported.StageName + "（元店舗：" + TextBoxHomeShop.Text + "）」を読み込みました。\n内容を確認して「登 録」ボタンを押してください。", MessageBoxIcon.Information);
            ButtonSave.Focus();
        }
        /// <summary>
        /// 生年月日コンボ 状態更新
        /// </summary>
        private void UpdateBirthDateControlState()
        {
            bool enabled = CheckBoxBirthday.Checked;
            ComboBoxBirthYear.Enabled = enabled;
            ComboBoxBirthMonth.Enabled = enabled;
            ComboBoxBirthDay.Enabled = enabled;
        }

        /// <summary>
        /// 入社日コンボ 状態更新
        /// </summary>
        private void UpdateEntryDateControlState()
        {
            bool enabled = CheckBoxEntryDate.Checked;
            ComboBoxEntryYear.Enabled = enabled;
            ComboBoxEntryMonth.Enabled = enabled;
            ComboBoxEntryDay.Enabled = enabled;
        }

        /// <summary>
        /// 年月変更時の日付再生成
        /// </summary>
        private void UpdateDayComboItems(ComboBox yearCombo, ComboBox monthCombo, ComboBox dayCombo)
        {
            // Leaves the day list alone until both a year and a month are selected.
            if (yearCombo.SelectedItem == null || monthCombo.SelectedItem == null)
            {
                return;
            }

            int year = yearCombo.SelectedItem.ToString().ToInt32();
            int month = monthCombo.SelectedItem.ToString().ToInt32();

            if (year <= 0 || month < 1 || month > 12)
            {
                return;
            }

            // Keeps the chosen day, clamped to the new month length. Example: with day 31
            // selected, changing the month to 02 gives 28 days in 2023, so 28 is selected; in 2024
            // it gives 29.
            int currentDay = dayCombo.SelectedItem != null ? dayCombo.SelectedItem.ToString().ToInt32() : 1;
            int daysInMonth = DateTime.DaysInMonth(year, month);

            // Blocks re-entry while the day items are replaced.
            IsUpdatingDateCombo = true;

            dayCombo.Items.Clear();
            for (int d = 1; d <= daysInMonth; d++)
            {
                dayCombo.Items.Add(d.ToString("00"));
            }

            int selectDay = Math.Min(Math.Max(currentDay, 1), daysInMonth);
            dayCombo.SelectedItem = selectDay.ToString("00");

            IsUpdatingDateCombo = false;
        }

        /// <summary>
        /// コンボボックスに日付を設定
        /// </summary>
        private void SetDateCombos(ComboBox yearCombo, ComboBox monthCombo, ComboBox dayCombo, DateTime date)
        {
            // Sets the whole date while the year/month handlers are blocked, then rebuilds the
            // days itself.
            IsUpdatingDateCombo = true;

            string yearText = date.Year.ToString("0000");
            // A year outside the initial range, such as a birth year before 1930 read from the
            // database, is appended to the end of the list so it can still be selected.
            if (!yearCombo.Items.Contains(yearText))
            {
                yearCombo.Items.Add(yearText);
            }
            yearCombo.SelectedItem = yearText;

            monthCombo.SelectedItem = date.Month.ToString("00");

            // The day list is rebuilt for this exact month, so the day selected next always has a
            // matching item.
            int daysInMonth = DateTime.DaysInMonth(date.Year, date.Month);
            dayCombo.Items.Clear();
            for (int d = 1; d <= daysInMonth; d++)
            {
                dayCombo.Items.Add(d.ToString("00"));
            }

            dayCombo.SelectedItem = date.Day.ToString("00");

            IsUpdatingDateCombo = false;
        }

        /// <summary>
        /// コンボボックスから yyyy/MM/dd を作成
        /// </summary>
        private bool TryGetDateString(ComboBox yearCombo, ComboBox monthCombo, ComboBox dayCombo, out string formattedDate)
        {
            formattedDate = string.Empty;

            // Fails when any of the three combos has no selection.
            if (yearCombo.SelectedItem == null || monthCombo.SelectedItem == null || dayCombo.SelectedItem == null)
            {
                return false;
            }

            int year = yearCombo.SelectedItem.ToString().ToInt32();
            int month = monthCombo.SelectedItem.ToString().ToInt32();
            int day = dayCombo.SelectedItem.ToString().ToInt32();

            // Rejects years before 1900 and checks the day against the real month length. Example:
            // 2023, 02, 29 fails, while 2024, 02, 29 passes.
            if (year < 1900 || month < 1 || month > 12 || day < 1 || day > DateTime.DaysInMonth(year, month))
            {
                return false;
            }

            // Built through a DateTime, so the output is zero-padded with the pattern yyyy/MM/dd,
            // e.g. 2024, 2, 9 becomes 2024/02/09.
            formattedDate = new DateTime(year, month, day).ToString("yyyy/MM/dd");
            return true;
        }

        /// <summary>
        /// 文字列日付をできるだけ柔軟に解釈
        /// 対応例: yyyy/MM/dd, yyyy/M/d, yyyy-MM-dd, yyyy-M-d, yyyyMMdd + Date.TryParse
        /// </summary>
        private bool TryParseDate(string value, out DateTime result)
        {
            result = DateTime.MinValue;

            // Null, empty or blank text counts as "not set".
            if (string.IsNullOrWhiteSpace(value))
            {
                return false;
            }

            string text = value.Trim();

            // Covers slash, hyphen and compact forms, both with and without zero padding.
            string[] formats = new string[]
            {
                "yyyy/MM/dd",
                "yyyy/M/d",
                "yyyy-MM-dd",
                "yyyy-M-d",
                "yyyyMMdd"
            };

            // Exact formats are tried first with the invariant culture; the plain parse after it
            // uses the current culture.
            if (DateTime.TryParseExact(
                text,
                formats,
                System.Globalization.CultureInfo.InvariantCulture,
                System.Globalization.DateTimeStyles.None,
                out result))
            {
                return true;
            }

            if (DateTime.TryParse(text, out result))
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// 次の従業員IDを取得
        /// </summary>
        private int GetNextStaffId()
        {
            // MAX(ID)+1, with IFNULL making the first ID 1 when the table is empty.
            int nextId = ObtaFen.Net.Classes.Extensions.ToInt32(
                DataAccess.SelectOne("SELECT IFNULL(MAX(ID), 0) + 1 FROM M_STAFF"));

            // Any result that is not positive falls back to 1.
            if (nextId <= 0)
            {
                return 1;
            }

            return nextId;
        }

        /// <summary>
        /// 在籍スタッフの同名重複チェック
        /// </summary>
        private bool ExistsSameNameStaff(string name, int? excludeId)
        {
            // Exact name match among active staff only, optionally excluding one ID, so that
            // retired namesakes never trigger the warning.
            List<SQLiteParameter> parameters = new List<SQLiteParameter>
            {
                DataAccess.CreateParameter("@NAME", name)
            };

            string sql = "SELECT ID FROM M_STAFF WHERE DELETE_FLG = 0 AND NAME = @NAME";

            if (excludeId != null)
            {
                sql += " AND ID <> @ID";
                parameters.Add(DataAccess.CreateParameter("@ID", excludeId.Value));
            }

            DataTable table = DataAccess.Select(sql, parameters);
            return table.Rows.Count > 0;
        }

        /// <summary>
        /// 時給・交通費・源泉率・厚生費、および深夜割増チェックを従業員情報エリアへ追加生成し、
        /// 従業員マスタ一覧に時給列を追加する。
        /// </summary>
        private void InitializePayrollControls()
        {
            // Adds the hourly-wage column only once, placing it before the status column if there
            // is one and at the end otherwise. Its format shows 1500 as 1,500円.
            if (DataGridViewStaff != null && !DataGridViewStaff.Columns.Contains("COL_HOURLY_WAGE"))
            {
                DataGridViewTextBoxColumn col = new DataGridViewTextBoxColumn();
                col.Name = "COL_HOURLY_WAGE";
                col.DataPropertyName = "HOURLY_WAGE";
                col.HeaderText = "時給";
                col.Width = 115;
                col.FillWeight = 115;
                col.MinimumWidth = 76;
                col.AutoSizeMode = DataGridViewAutoSizeColumnMode.Fill;
                col.ReadOnly = true;
                col.SortMode = DataGridViewColumnSortMode.NotSortable;
                col.DefaultCellStyle = new DataGridViewCellStyle();
                col.DefaultCellStyle.Alignment = DataGridViewContentAlignment.MiddleRight;
                col.DefaultCellStyle.Format = "#,##0円";
                int insertIndex = DataGridViewStaff.Columns.Contains("COL_STATUS") ? DataGridViewStaff.Columns["COL_STATUS"].Index : DataGridViewStaff.Columns.Count;
                DataGridViewStaff.Columns.Insert(insertIndex, col);
            }

            if (DataGridViewStaff != null)
            {
                // Turns the visible columns into fill columns weighted by these numbers. Each
                // minimum width is half the weight, but never less than 46: 58 gives 46, and 170
                // gives 85.
                Dictionary<string, int> colWidths = new Dictionary<string, int>();
                colWidths.Add("COL_ID", 58);
                colWidths.Add("COL_NAME", 170);
                colWidths.Add("COL_STAFF_TYPE_TEXT", 118);
                colWidths.Add("COL_REAL_NAME", 132);
                colWidths.Add("COL_TEL", 142);
                colWidths.Add("COL_BIRTHDAY", 126);
                colWidths.Add("COL_ENTRY_DATE", 126);
                colWidths.Add("COL_HOURLY_WAGE", 116);
                colWidths.Add("COL_STATUS", 82);
                foreach (KeyValuePair<string, int> kv in colWidths)
                {
                    if (!DataGridViewStaff.Columns.Contains(kv.Key)) { continue; }
                    DataGridViewColumn column = DataGridViewStaff.Columns[kv.Key];
                    column.AutoSizeMode = DataGridViewAutoSizeColumnMode.Fill;
                    column.FillWeight = kv.Value;
                    column.MinimumWidth = Math.Max(46, (int)Math.Round(kv.Value * 0.5));
                }
            }

            // The note label is hidden, and the payroll rows take its place in the panel.
            LabelNote.Visible = false;

            Label lblHourly = new Label();
            lblHourly.Text = "基本時給：";
            lblHourly.Location = new Point(24, 750);
            lblHourly.Size = new Size(156, 38);
            lblHourly.ForeColor = Color.FromArgb(254, 240, 138);
            lblHourly.Font = new Font("メイリオ", 13.5F, FontStyle.Bold);
            lblHourly.TextAlign = ContentAlignment.MiddleRight;

            // The hourly wage runs from 0 to 50000 in steps of 100, the same range SetEditMode
            // clamps to.
            NumericHourlyWage = new NumericUpDown();
            NumericHourlyWage.Name = "NumericHourlyWage";
            NumericHourlyWage.Location = new Point(190, 750);
            NumericHourlyWage.Size = new Size(134, 38);
            NumericHourlyWage.Font = new Font("メイリオ", 13.5F, FontStyle.Bold);
            NumericHourlyWage.ImeMode = ImeMode.Disable;
            NumericHourlyWage.Minimum = 0;
            NumericHourlyWage.Maximum = 50000;
            NumericHourlyWage.Increment = 100;
            NumericHourlyWage.ThousandsSeparator = true;
            NumericHourlyWage.TextAlign = HorizontalAlignment.Right;

            Label lblHourlyUnit = new Label();
            lblHourlyUnit.Text = "円";
            lblHourlyUnit.Location = new Point(328, 750);
            lblHourlyUnit.Size = new Size(34, 38);
            lblHourlyUnit.ForeColor = Color.WhiteSmoke;
            lblHourlyUnit.Font = new Font("メイリオ", 13F, FontStyle.Bold);
            lblHourlyUnit.TextAlign = ContentAlignment.MiddleLeft;

            Label lblTransport = new Label();
            lblTransport.Text = "交通費/日：";
            lblTransport.Location = new Point(368, 750);
            lblTransport.Size = new Size(142, 38);
            lblTransport.ForeColor = Color.WhiteSmoke;
            lblTransport.Font = new Font("メイリオ", 13F, FontStyle.Bold);
            lblTransport.TextAlign = ContentAlignment.MiddleRight;

            // Daily transport runs from 0 to 20000, the range SetEditMode clamps to.
            NumericTransportDaily = new NumericUpDown();
            NumericTransportDaily.Name = "NumericTransportDaily";
            NumericTransportDaily.Location = new Point(516, 750);
            NumericTransportDaily.Size = new Size(126, 38);
            NumericTransportDaily.Font = new Font("メイリオ", 13.5F, FontStyle.Bold);
            NumericTransportDaily.ImeMode = ImeMode.Disable;
            NumericTransportDaily.Minimum = 0;
            NumericTransportDaily.Maximum = 20000;
            NumericTransportDaily.Increment = 100;
            NumericTransportDaily.ThousandsSeparator = true;
            NumericTransportDaily.TextAlign = HorizontalAlignment.Right;

            Label lblTransportUnit = new Label();
            lblTransportUnit.Text = "円";
            lblTransportUnit.Location = new Point(646, 750);
            lblTransportUnit.Size = new Size(36, 38);
            lblTransportUnit.ForeColor = Color.WhiteSmoke;
            lblTransportUnit.Font = new Font("メイリオ", 13F, FontStyle.Bold);
            lblTransportUnit.TextAlign = ContentAlignment.MiddleLeft;

            Label lblTaxRate = new Label();
            lblTaxRate.Text = "源泉率：";
            lblTaxRate.Location = new Point(24, 796);
            lblTaxRate.Size = new Size(156, 38);
            lblTaxRate.ForeColor = Color.WhiteSmoke;
            lblTaxRate.Font = new Font("メイリオ", 13.5F, FontStyle.Bold);
            lblTaxRate.TextAlign = ContentAlignment.MiddleRight;

            // Tax rate from 0 to 50 with two decimals and steps of 0.5; it is saved multiplied by
            // 100.
            NumericTaxRate = new NumericUpDown();
            NumericTaxRate.Name = "NumericTaxRate";
            NumericTaxRate.Location = new Point(190, 796);
            NumericTaxRate.Size = new Size(134, 38);
            NumericTaxRate.Font = new Font("メイリオ", 13.5F, FontStyle.Bold);
            NumericTaxRate.ImeMode = ImeMode.Disable;
            NumericTaxRate.DecimalPlaces = 2;
            NumericTaxRate.Minimum = 0;
            NumericTaxRate.Maximum = 50;
            NumericTaxRate.Increment = 0.5m;
            NumericTaxRate.TextAlign = HorizontalAlignment.Right;

            Label lblTaxRateUnit = new Label();
            lblTaxRateUnit.Text = "%";
            lblTaxRateUnit.Location = new Point(328, 796);
            lblTaxRateUnit.Size = new Size(34, 38);
            lblTaxRateUnit.ForeColor = Color.WhiteSmoke;
            lblTaxRateUnit.Font = new Font("メイリオ", 13F, FontStyle.Bold);
            lblTaxRateUnit.TextAlign = ContentAlignment.MiddleLeft;

            Label lblWelfare = new Label();
            lblWelfare.Text = "厚生費/日：";
            lblWelfare.Location = new Point(368, 796);
            lblWelfare.Size = new Size(142, 38);
            lblWelfare.ForeColor = Color.WhiteSmoke;
            lblWelfare.Font = new Font("メイリオ", 13F, FontStyle.Bold);
            lblWelfare.TextAlign = ContentAlignment.MiddleRight;

            // Daily welfare fee from 0 to 20000, the range SetEditMode clamps to.
            NumericWelfareFeeDaily = new NumericUpDown();
            NumericWelfareFeeDaily.Name = "NumericWelfareFeeDaily";
            NumericWelfareFeeDaily.Location = new Point(516, 796);
            NumericWelfareFeeDaily.Size = new Size(126, 38);
            NumericWelfareFeeDaily.Font = new Font("メイリオ", 13.5F, FontStyle.Bold);
            NumericWelfareFeeDaily.ImeMode = ImeMode.Disable;
            NumericWelfareFeeDaily.Minimum = 0;
            NumericWelfareFeeDaily.Maximum = 20000;
            NumericWelfareFeeDaily.Increment = 100;
            NumericWelfareFeeDaily.ThousandsSeparator = true;
            NumericWelfareFeeDaily.TextAlign = HorizontalAlignment.Right;

            Label lblWelfareUnit = new Label();
            lblWelfareUnit.Text = "円";
            lblWelfareUnit.Location = new Point(646, 796);
            lblWelfareUnit.Size = new Size(36, 38);
            lblWelfareUnit.ForeColor = Color.WhiteSmoke;
            lblWelfareUnit.Font = new Font("メイリオ", 13F, FontStyle.Bold);
            lblWelfareUnit.TextAlign = ContentAlignment.MiddleLeft;

            // 深夜割増チェックは他のチェック欄と同じ CheckBoxEx を使う
            CheckBoxNightPremium = new ObtaFen.Net.Controls.CheckBoxEx();
            // The night-premium checkbox starts checked, the same default as the SELECT and
            // SetNewMode.
            CheckBoxNightPremium.Location = new Point(190, 842);
            CheckBoxNightPremium.Size = new Size(496, 38);
            CheckBoxNightPremium.Text = "  深夜割増（22:00〜翌5:00 ＋25%）を適用";
            CheckBoxNightPremium.Checked = true;
            CheckBoxNightPremium.ForeColor = System.Drawing.Color.LightYellow;
            CheckBoxNightPremium.BackColor = System.Drawing.Color.FromArgb(147, 131, 120);
            CheckBoxNightPremium.Font = new Font("メイリオ", 12F, FontStyle.Bold);
            CheckBoxNightPremium.GlyphSize = 22;
            CheckBoxNightPremium.UseVisualStyleBackColor = false;

            // All new payroll controls go into the detail panel, alongside the designer's inputs.
            PanelDetail.Controls.AddRange(new Control[] {
                lblHourly, NumericHourlyWage, lblHourlyUnit,
                lblTransport, NumericTransportDaily, lblTransportUnit,
                lblTaxRate, NumericTaxRate, lblTaxRateUnit,
                lblWelfare, NumericWelfareFeeDaily, lblWelfareUnit, CheckBoxNightPremium
            });

            // Moves the four main action buttons below the payroll rows, and the two QR buttons
            // below those (growing the panel to hold them), overriding the positions the designer
            // set.
            ButtonNew.Location = new Point(36, 892);
            ButtonNew.Size = new Size(316, 60);
            ButtonSave.Location = new Point(374, 892);
            ButtonSave.Size = new Size(316, 60);
            ButtonDelete.Location = new Point(36, 960);
            ButtonDelete.Size = new Size(316, 60);
            ButtonRestore.Location = new Point(374, 960);
            ButtonRestore.Size = new Size(316, 60);
            ButtonIssueHelpQr.Location = new Point(36, 1028);
            ButtonImportHelpQr.Location = new Point(374, 1028);
            PanelDetail.Height = 1100;
        }

        /// <summary>
        /// Copies a renamed stage name into T_ATTENDANCE_RECORD for this staff ID on the current
        /// business date only, in the database named by CommonProperties.CurrentDatabase. It does
        /// nothing when no database or date is set or the database file is missing, and rows on
        /// earlier dates keep the old name.
        /// </summary>
        private void SyncTodayAttendanceStaffName(int staffId, string newName) { if (string.IsNullOrEmpty(CommonProperties.CurrentDatabase) || string.IsNullOrEmpty(CommonProperties.CurrentDate)) { return; } string dbPath = Functions.GetDatabaseFilePath(CommonProperties.CurrentDatabase); if (!System.IO.File.Exists(dbPath)) { return; } List<SQLiteParameter> parameters = new List<SQLiteParameter> { DataAccess.CreateParameter("@STAFF_NAME", newName), DataAccess.CreateParameter("@STAFF_ID", staffId), DataAccess.CreateParameter("@DATE", CommonProperties.CurrentDate) }; DataAccess.Execute("UPDATE T_ATTENDANCE_RECORD SET STAFF_NAME = @STAFF_NAME WHERE STAFF_ID = @STAFF_ID AND DATE = @DATE", parameters, CommonProperties.CurrentDatabase); }
        #endregion

        #region Windows フォーム デザイナー
        /// <summary>
        /// Component container that Dispose releases.
        /// </summary>
        private System.ComponentModel.IContainer components = null;
        private ObtaFen.Net.Classes.Controls.TitleBar TitleBar1;
        private System.Windows.Forms.Label LabelSearch;
        private ObtaFen.Net.Controls.TextBoxEx TextBoxSearch;
        private ObtaFen.Net.Controls.ButtonEx ButtonSearch;
        private ObtaFen.Net.Controls.ButtonEx ButtonClearSearch;
        private ObtaFen.Net.Controls.CheckBoxEx CheckBoxShowDeleted;
        /// <summary>
        /// Shares the show-retired handler, so toggling it reloads while trying to keep the current
        /// selection.
        /// </summary>
        private ObtaFen.Net.Controls.CheckBoxEx CheckBoxHelpersOnly;
        private ObtaFen.Net.Controls.ButtonEx ButtonClose;
        /// <summary>
        /// Read-only, single-select, full-row grid; ReadData binds a DataTable to it.
        /// </summary>
        private ObtaFen.Net.Controls.DataGridViewEx DataGridViewStaff;
        private System.Windows.Forms.DataGridViewTextBoxColumn COL_ID;
        private System.Windows.Forms.DataGridViewTextBoxColumn COL_NAME;
        private System.Windows.Forms.DataGridViewTextBoxColumn COL_STAFF_TYPE_TEXT;
        private System.Windows.Forms.DataGridViewTextBoxColumn COL_REAL_NAME;
        private System.Windows.Forms.DataGridViewTextBoxColumn COL_TEL;
        private System.Windows.Forms.DataGridViewTextBoxColumn COL_BIRTHDAY;
        private System.Windows.Forms.DataGridViewTextBoxColumn COL_ENTRY_DATE;
        private System.Windows.Forms.DataGridViewTextBoxColumn COL_STATUS;
        /// <summary>
        /// Hidden columns that hold the flags and back amounts SetEditMode reads from each row.
        /// </summary>
        private System.Windows.Forms.DataGridViewTextBoxColumn COL_DELETE_FLG;
        private System.Windows.Forms.DataGridViewTextBoxColumn COL_STAFF_TYPE;
        private System.Windows.Forms.DataGridViewTextBoxColumn COL_HOME_SHOP;
        private System.Windows.Forms.DataGridViewTextBoxColumn COL_NOMINATION_BACK;
        private System.Windows.Forms.DataGridViewTextBoxColumn COL_JONAI_BACK;
        private System.Windows.Forms.DataGridViewTextBoxColumn COL_DOHAN_BACK;
        private System.Windows.Forms.DataGridViewTextBoxColumn COL_DRINK_RATE;
        private System.Windows.Forms.DataGridViewTextBoxColumn COL_BOTTLE_RATE;
        private System.Windows.Forms.DataGridViewTextBoxColumn COL_DRINK_AMOUNT;
        private System.Windows.Forms.DataGridViewTextBoxColumn COL_BOTTLE_AMOUNT;
        private System.Windows.Forms.Label LabelCount;
        private ObtaFen.Net.Controls.PanelEx PanelDetail;
        private ObtaFen.Net.Controls.PanelEx PanelModeHeader;
        private System.Windows.Forms.Label LabelMode;
        private System.Windows.Forms.Label LabelIdCaption;
        private System.Windows.Forms.Label LabelStaffId;
        private System.Windows.Forms.Label LabelStatusCaption;
        private System.Windows.Forms.Label LabelStatusValue;
        private System.Windows.Forms.Label LabelNameCaption;
        private ObtaFen.Net.Controls.TextBoxEx TextBoxName;
        private System.Windows.Forms.Label LabelRealNameCaption;
        private ObtaFen.Net.Controls.TextBoxEx TextBoxRealName;
        private System.Windows.Forms.Label LabelTelCaption;
        private ObtaFen.Net.Controls.TextBoxEx TextBoxTel;
        private System.Windows.Forms.Label LabelBirthCaption;
        private ObtaFen.Net.Controls.CheckBoxEx CheckBoxBirthday;
        private System.Windows.Forms.ComboBox ComboBoxBirthYear;
        private System.Windows.Forms.Label LabelBirthYearUnit;
        private System.Windows.Forms.ComboBox ComboBoxBirthMonth;
        private System.Windows.Forms.Label LabelBirthMonthUnit;
        private System.Windows.Forms.ComboBox ComboBoxBirthDay;
        private System.Windows.Forms.Label LabelBirthDayUnit;
        private System.Windows.Forms.Label LabelEntryCaption;
        private ObtaFen.Net.Controls.CheckBoxEx CheckBoxEntryDate;
        private ObtaFen.Net.Controls.ButtonEx ButtonEntryToday;
        private System.Windows.Forms.ComboBox ComboBoxEntryYear;
        private System.Windows.Forms.Label LabelEntryYearUnit;
        private System.Windows.Forms.ComboBox ComboBoxEntryMonth;
        private System.Windows.Forms.Label LabelEntryMonthUnit;
        private System.Windows.Forms.ComboBox ComboBoxEntryDay;
        private System.Windows.Forms.Label LabelEntryDayUnit;
        private System.Windows.Forms.Label LabelNominationCaption;
        private System.Windows.Forms.NumericUpDown NumericNominationBack;
        private System.Windows.Forms.Label LabelNominationUnit;
        private System.Windows.Forms.Label LabelJonaiCaption;
        private System.Windows.Forms.NumericUpDown NumericJonaiBack;
        private System.Windows.Forms.Label LabelJonaiUnit;
        private System.Windows.Forms.Label LabelDohanCaption;
        private System.Windows.Forms.NumericUpDown NumericDohanBack;
        private System.Windows.Forms.Label LabelDohanUnit;
        private System.Windows.Forms.Label LabelDrinkRateCaption;
        private System.Windows.Forms.NumericUpDown NumericDrinkBackRate;
        private System.Windows.Forms.Label LabelDrinkRateUnit;
        private System.Windows.Forms.Label LabelBottleRateCaption;
        private System.Windows.Forms.NumericUpDown NumericBottleBackRate;
        private System.Windows.Forms.Label LabelBottleRateUnit;
        private System.Windows.Forms.Label LabelStaffTypeCaption;
        private System.Windows.Forms.ComboBox ComboBoxStaffType;
        private System.Windows.Forms.Label LabelHomeShopCaption;
        private ObtaFen.Net.Controls.TextBoxEx TextBoxHomeShop;
        private System.Windows.Forms.Label LabelNote;
        private ObtaFen.Net.Controls.ButtonEx ButtonNew;
        private ObtaFen.Net.Controls.ButtonEx ButtonSave;
        private ObtaFen.Net.Controls.ButtonEx ButtonDelete;
        private ObtaFen.Net.Controls.ButtonEx ButtonRestore;
        private ObtaFen.Net.Controls.ButtonEx ButtonIssueHelpQr;
        private ObtaFen.Net.Controls.ButtonEx ButtonImportHelpQr;

        /// <summary>
        /// 使用中のリソースをすべてクリーンアップする
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            // Releases the component container only during an explicit dispose, then defers to the
            // base class.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Creates the designer controls and wires their events. Some values set here are later
        /// changed in code, such as the 100000 Maximum on the drink and bottle boxes, which
        /// ApplyBackCalcModeUi narrows, and the button positions, which InitializePayrollControls
        /// moves.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(FormStaffMaintenance));
            System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle1 = new System.Windows.Forms.DataGridViewCellStyle();
            System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle2 = new System.Windows.Forms.DataGridViewCellStyle();
            System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle3 = new System.Windows.Forms.DataGridViewCellStyle();
            System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle4 = new System.Windows.Forms.DataGridViewCellStyle();
            System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle5 = new System.Windows.Forms.DataGridViewCellStyle();
            System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle6 = new System.Windows.Forms.DataGridViewCellStyle();
            System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle7 = new System.Windows.Forms.DataGridViewCellStyle();
            System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle8 = new System.Windows.Forms.DataGridViewCellStyle();
            System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle9 = new System.Windows.Forms.DataGridViewCellStyle();
            this.TitleBar1 = new ObtaFen.Net.Classes.Controls.TitleBar();
            this.LabelSearch = new System.Windows.Forms.Label();
            this.TextBoxSearch = new ObtaFen.Net.Controls.TextBoxEx();
            this.ButtonSearch = new ObtaFen.Net.Controls.ButtonEx();
            this.ButtonClearSearch = new ObtaFen.Net.Controls.ButtonEx();
            this.CheckBoxShowDeleted = new ObtaFen.Net.Controls.CheckBoxEx();
            this.ButtonClose = new ObtaFen.Net.Controls.ButtonEx();
            this.DataGridViewStaff = new ObtaFen.Net.Controls.DataGridViewEx();
            this.COL_ID = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.COL_NAME = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.COL_STAFF_TYPE_TEXT = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.COL_REAL_NAME = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.COL_TEL = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.COL_BIRTHDAY = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.COL_ENTRY_DATE = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.COL_STATUS = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.COL_DELETE_FLG = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.COL_STAFF_TYPE = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.COL_HOME_SHOP = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.COL_NOMINATION_BACK = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.COL_JONAI_BACK = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.COL_DOHAN_BACK = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.COL_DRINK_RATE = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.COL_BOTTLE_RATE = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.COL_DRINK_AMOUNT = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.COL_BOTTLE_AMOUNT = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.CheckBoxHelpersOnly = new ObtaFen.Net.Controls.CheckBoxEx();
            this.LabelCount = new System.Windows.Forms.Label();
            this.PanelDetail = new ObtaFen.Net.Controls.PanelEx();
            this.PanelModeHeader = new ObtaFen.Net.Controls.PanelEx();
            this.LabelMode = new System.Windows.Forms.Label();
            this.LabelIdCaption = new System.Windows.Forms.Label();
            this.LabelStaffId = new System.Windows.Forms.Label();
            this.LabelStatusCaption = new System.Windows.Forms.Label();
            this.LabelStatusValue = new System.Windows.Forms.Label();
            this.LabelNameCaption = new System.Windows.Forms.Label();
            this.TextBoxName = new ObtaFen.Net.Controls.TextBoxEx();
            this.LabelRealNameCaption = new System.Windows.Forms.Label();
            this.TextBoxRealName = new ObtaFen.Net.Controls.TextBoxEx();
            this.LabelTelCaption = new System.Windows.Forms.Label();
            this.TextBoxTel = new ObtaFen.Net.Controls.TextBoxEx();
            this.LabelBirthCaption = new System.Windows.Forms.Label();
            this.CheckBoxBirthday = new ObtaFen.Net.Controls.CheckBoxEx();
            this.ComboBoxBirthYear = new System.Windows.Forms.ComboBox();
            this.LabelBirthYearUnit = new System.Windows.Forms.Label();
            this.ComboBoxBirthMonth = new System.Windows.Forms.ComboBox();
            this.LabelBirthMonthUnit = new System.Windows.Forms.Label();
            this.ComboBoxBirthDay = new System.Windows.Forms.ComboBox();
            this.LabelBirthDayUnit = new System.Windows.Forms.Label();
            this.LabelEntryCaption = new System.Windows.Forms.Label();
            this.CheckBoxEntryDate = new ObtaFen.Net.Controls.CheckBoxEx();
            this.ButtonEntryToday = new ObtaFen.Net.Controls.ButtonEx();
            this.ComboBoxEntryYear = new System.Windows.Forms.ComboBox();
            this.LabelEntryYearUnit = new System.Windows.Forms.Label();
            this.ComboBoxEntryMonth = new System.Windows.Forms.ComboBox();
            this.LabelEntryMonthUnit = new System.Windows.Forms.Label();
            this.ComboBoxEntryDay = new System.Windows.Forms.ComboBox();
            this.LabelEntryDayUnit = new System.Windows.Forms.Label();
            this.LabelNominationCaption = new System.Windows.Forms.Label();
            this.NumericNominationBack = new System.Windows.Forms.NumericUpDown();
            this.LabelNominationUnit = new System.Windows.Forms.Label();
            this.LabelJonaiCaption = new System.Windows.Forms.Label();
            this.NumericJonaiBack = new System.Windows.Forms.NumericUpDown();
            this.LabelJonaiUnit = new System.Windows.Forms.Label();
            this.LabelDohanCaption = new System.Windows.Forms.Label();
            this.NumericDohanBack = new System.Windows.Forms.NumericUpDown();
            this.LabelDohanUnit = new System.Windows.Forms.Label();
            this.LabelDrinkRateCaption = new System.Windows.Forms.Label();
            this.NumericDrinkBackRate = new System.Windows.Forms.NumericUpDown();
            this.LabelDrinkRateUnit = new System.Windows.Forms.Label();
            this.LabelBottleRateCaption = new System.Windows.Forms.Label();
            this.NumericBottleBackRate = new System.Windows.Forms.NumericUpDown();
            this.LabelBottleRateUnit = new System.Windows.Forms.Label();
            this.LabelStaffTypeCaption = new System.Windows.Forms.Label();
            this.ComboBoxStaffType = new System.Windows.Forms.ComboBox();
            this.LabelHomeShopCaption = new System.Windows.Forms.Label();
            this.TextBoxHomeShop = new ObtaFen.Net.Controls.TextBoxEx();
            this.LabelNote = new System.Windows.Forms.Label();
            this.ButtonNew = new ObtaFen.Net.Controls.ButtonEx();
            this.ButtonSave = new ObtaFen.Net.Controls.ButtonEx();
            this.ButtonDelete = new ObtaFen.Net.Controls.ButtonEx();
            this.ButtonRestore = new ObtaFen.Net.Controls.ButtonEx();
            this.ButtonIssueHelpQr = new ObtaFen.Net.Controls.ButtonEx();
            this.ButtonImportHelpQr = new ObtaFen.Net.Controls.ButtonEx();
            ((System.ComponentModel.ISupportInitialize)(this.DataGridViewStaff)).BeginInit();
            this.PanelDetail.SuspendLayout();
            this.PanelModeHeader.SuspendLayout();
            this.SuspendLayout();
            //
            // TitleBar1
            //
            this.TitleBar1.BackColor = System.Drawing.Color.Black;
            this.TitleBar1.CloseVisible = false;
            this.TitleBar1.Dock = System.Windows.Forms.DockStyle.Top;
            this.TitleBar1.Icon = ((System.Drawing.Image)(resources.GetObject("TitleBar1.Icon")));
            this.TitleBar1.Location = new System.Drawing.Point(0, 0);
            this.TitleBar1.Name = "TitleBar1";
            this.TitleBar1.Padding = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.TitleBar1.Size = new System.Drawing.Size(1918, 40);
            this.TitleBar1.SwitchOn = false;
            this.TitleBar1.TabIndex = 0;
            this.TitleBar1.TilteColor = System.Drawing.Color.Black;
            this.TitleBar1.TilteForeColor = System.Drawing.Color.WhiteSmoke;
            this.TitleBar1.TimeVisible = true;
            this.TitleBar1.Title = "従業員メンテナンス";
            this.TitleBar1.ZoomVisible = false;
            //
            // LabelSearch
            //
            this.LabelSearch.Font = new System.Drawing.Font("メイリオ", 15.75F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(128)));
            this.LabelSearch.ForeColor = System.Drawing.Color.Black;
            this.LabelSearch.Location = new System.Drawing.Point(12, 86);
            this.LabelSearch.Name = "LabelSearch";
            this.LabelSearch.Size = new System.Drawing.Size(108, 44);
            this.LabelSearch.TabIndex = 1;
            this.LabelSearch.Text = "検索：";
            this.LabelSearch.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            //
            // TextBoxSearch
            //
            this.TextBoxSearch.BackColor = System.Drawing.Color.White;
            this.TextBoxSearch.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.TextBoxSearch.Font = new System.Drawing.Font("メイリオ", 15.75F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(128)));
            this.TextBoxSearch.ForeColor = System.Drawing.Color.Black;
            this.TextBoxSearch.Location = new System.Drawing.Point(124, 86);
            this.TextBoxSearch.MaxLength = 30;
            this.TextBoxSearch.Multiline = true;
            this.TextBoxSearch.Name = "TextBoxSearch";
            this.TextBoxSearch.Size = new System.Drawing.Size(284, 46);
            this.TextBoxSearch.TabIndex = 2;
            this.TextBoxSearch.Enter += new System.EventHandler(this.TextBox_Enter);
            this.TextBoxSearch.KeyDown += new System.Windows.Forms.KeyEventHandler(this.TextBoxSearch_KeyDown);
            this.TextBoxSearch.Leave += new System.EventHandler(this.TextBox_Leave);
            //
            // ButtonSearch
            //
            this.ButtonSearch.BackColor = System.Drawing.Color.DimGray;
            this.ButtonSearch.Cursor = System.Windows.Forms.Cursors.Hand;
            this.ButtonSearch.FlatAppearance.BorderColor = System.Drawing.Color.FromArgb(128, 128, 255);
            this.ButtonSearch.FlatAppearance.BorderSize = 0;
            this.ButtonSearch.FlatAppearance.MouseDownBackColor = System.Drawing.Color.FromArgb(192, 192, 255);
            this.ButtonSearch.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.ButtonSearch.Font = new System.Drawing.Font("メイリオ", 14.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(128)));
            this.ButtonSearch.ForeColor = System.Drawing.Color.WhiteSmoke;
            this.ButtonSearch.Image = ((System.Drawing.Image)(resources.GetObject("ButtonSearch.Image")));
            this.ButtonSearch.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.ButtonSearch.Location = new System.Drawing.Point(420, 84);
            this.ButtonSearch.Name = "ButtonSearch";
            this.ButtonSearch.Padding = new System.Windows.Forms.Padding(12, 0, 8, 0);
            this.ButtonSearch.Size = new System.Drawing.Size(136, 50);
            this.ButtonSearch.TabIndex = 3;
            this.ButtonSearch.Text = "検 索";
            this.ButtonSearch.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            this.ButtonSearch.UseVisualStyleBackColor = false;
            this.ButtonSearch.Click += new System.EventHandler(this.ButtonSearch_Click);
            //
            // ButtonClearSearch
            //
            this.ButtonClearSearch.BackColor = System.Drawing.Color.DimGray;
            this.ButtonClearSearch.Cursor = System.Windows.Forms.Cursors.Hand;
            this.ButtonClearSearch.FlatAppearance.BorderColor = System.Drawing.Color.FromArgb(128, 128, 255);
            this.ButtonClearSearch.FlatAppearance.BorderSize = 0;
            this.ButtonClearSearch.FlatAppearance.MouseDownBackColor = System.Drawing.Color.FromArgb(192, 192, 255);
            this.ButtonClearSearch.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.ButtonClearSearch.Font = new System.Drawing.Font("メイリオ", 14.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(128)));
            this.ButtonClearSearch.ForeColor = System.Drawing.Color.WhiteSmoke;
            this.ButtonClearSearch.Location = new System.Drawing.Point(568, 84);
            this.ButtonClearSearch.Name = "ButtonClearSearch";
            this.ButtonClearSearch.Size = new System.Drawing.Size(116, 50);
            this.ButtonClearSearch.TabIndex = 4;
            this.ButtonClearSearch.Text = "クリア";
            this.ButtonClearSearch.UseVisualStyleBackColor = false;
            this.ButtonClearSearch.Click += new System.EventHandler(this.ButtonClearSearch_Click);
            //
            // CheckBoxShowDeleted
            //
            this.CheckBoxShowDeleted.AutoSize = false;
            this.CheckBoxShowDeleted.BackColor = System.Drawing.Color.FromArgb(173, 164, 156);
            this.CheckBoxShowDeleted.CheckAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.CheckBoxShowDeleted.Cursor = System.Windows.Forms.Cursors.Hand;
            this.CheckBoxShowDeleted.Font = new System.Drawing.Font("メイリオ", 15F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(128)));
            this.CheckBoxShowDeleted.ForeColor = System.Drawing.Color.Black;
            this.CheckBoxShowDeleted.GlyphSize = 26;
            this.CheckBoxShowDeleted.Location = new System.Drawing.Point(716, 86);
            this.CheckBoxShowDeleted.Name = "CheckBoxShowDeleted";
            this.CheckBoxShowDeleted.Size = new System.Drawing.Size(260, 46);
            this.CheckBoxShowDeleted.TabIndex = 5;
            this.CheckBoxShowDeleted.Text = "  退職者も表示";
            this.CheckBoxShowDeleted.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.CheckBoxShowDeleted.UseVisualStyleBackColor = false;
            this.CheckBoxShowDeleted.CheckedChanged += new System.EventHandler(this.CheckBoxShowDeleted_CheckedChanged);
            //
            // CheckBoxHelpersOnly
            //
            this.CheckBoxHelpersOnly.AutoSize = false;
            this.CheckBoxHelpersOnly.BackColor = System.Drawing.Color.FromArgb(173, 164, 156);
            this.CheckBoxHelpersOnly.CheckAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.CheckBoxHelpersOnly.Cursor = System.Windows.Forms.Cursors.Hand;
            this.CheckBoxHelpersOnly.Font = new System.Drawing.Font("メイリオ", 15F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(128)));
            this.CheckBoxHelpersOnly.ForeColor = System.Drawing.Color.Black;
            this.CheckBoxHelpersOnly.GlyphSize = 26;
            this.CheckBoxHelpersOnly.Location = new System.Drawing.Point(990, 86);
            this.CheckBoxHelpersOnly.Name = "CheckBoxHelpersOnly";
            this.CheckBoxHelpersOnly.Size = new System.Drawing.Size(230, 46);
            this.CheckBoxHelpersOnly.TabIndex = 10;
            this.CheckBoxHelpersOnly.Text = "  応援のみ表示";
            this.CheckBoxHelpersOnly.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.CheckBoxHelpersOnly.UseVisualStyleBackColor = false;
            this.CheckBoxHelpersOnly.CheckedChanged += new System.EventHandler(this.CheckBoxShowDeleted_CheckedChanged);
            //
            // ButtonClose
            //
            this.ButtonClose.BackColor = System.Drawing.Color.DimGray;
            this.ButtonClose.Cursor = System.Windows.Forms.Cursors.Hand;
            this.ButtonClose.FlatAppearance.BorderColor = System.Drawing.Color.FromArgb(128, 128, 255);
            this.ButtonClose.FlatAppearance.BorderSize = 0;
            this.ButtonClose.FlatAppearance.MouseDownBackColor = System.Drawing.Color.FromArgb(192, 192, 255);
            this.ButtonClose.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.ButtonClose.Font = new System.Drawing.Font("メイリオ", 14.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(128)));
            this.ButtonClose.ForeColor = System.Drawing.Color.WhiteSmoke;
            this.ButtonClose.Image = ((System.Drawing.Image)(resources.GetObject("ButtonClose.Image")));
            this.ButtonClose.ImageAlign = System.Drawing.ContentAlignment.TopCenter;
            this.ButtonClose.Location = new System.Drawing.Point(1690, 64);
            this.ButtonClose.Name = "ButtonClose";
            this.ButtonClose.Padding = new System.Windows.Forms.Padding(0, 6, 0, 4);
            this.ButtonClose.Size = new System.Drawing.Size(204, 90);
            this.ButtonClose.TabIndex = 6;
            this.ButtonClose.Text = "戻 る";
            this.ButtonClose.TextAlign = System.Drawing.ContentAlignment.BottomCenter;
            this.ButtonClose.UseVisualStyleBackColor = false;
            this.ButtonClose.Click += new System.EventHandler(this.ButtonClose_Click);
            //
            // DataGridViewStaff
            //
            this.DataGridViewStaff.AllowUserToAddRows = false;
            this.DataGridViewStaff.AllowUserToDeleteRows = false;
            this.DataGridViewStaff.AllowUserToResizeColumns = false;
            this.DataGridViewStaff.AllowUserToResizeRows = false;
            dataGridViewCellStyle1.BackColor = System.Drawing.Color.Lavender;
            this.DataGridViewStaff.AlternatingRowsDefaultCellStyle = dataGridViewCellStyle1;
            this.DataGridViewStaff.BackgroundColor = System.Drawing.Color.FromArgb(147, 131, 120);
            this.DataGridViewStaff.BorderStyle = System.Windows.Forms.BorderStyle.None;
            dataGridViewCellStyle2.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleCenter;
            dataGridViewCellStyle2.BackColor = System.Drawing.Color.FromArgb(75, 75, 75);
            dataGridViewCellStyle2.Font = new System.Drawing.Font("メイリオ", 16F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(128)));
            dataGridViewCellStyle2.ForeColor = System.Drawing.Color.WhiteSmoke;
            dataGridViewCellStyle2.SelectionBackColor = System.Drawing.Color.FromArgb(75, 75, 75);
            dataGridViewCellStyle2.SelectionForeColor = System.Drawing.Color.WhiteSmoke;
            dataGridViewCellStyle2.WrapMode = System.Windows.Forms.DataGridViewTriState.False;
            this.DataGridViewStaff.AutoSizeColumnsMode = System.Windows.Forms.DataGridViewAutoSizeColumnsMode.Fill;
            this.DataGridViewStaff.ColumnHeadersDefaultCellStyle = dataGridViewCellStyle2;
            this.DataGridViewStaff.ColumnHeadersHeight = 58;
            this.DataGridViewStaff.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
            this.COL_ID,
            this.COL_NAME,
            this.COL_STAFF_TYPE_TEXT,
            this.COL_REAL_NAME,
            this.COL_TEL,
            this.COL_BIRTHDAY,
            this.COL_ENTRY_DATE,
            this.COL_STATUS,
            this.COL_DELETE_FLG,
            this.COL_STAFF_TYPE,
            this.COL_HOME_SHOP,
            this.COL_NOMINATION_BACK,
            this.COL_JONAI_BACK,
            this.COL_DOHAN_BACK,
            this.COL_DRINK_RATE,
            this.COL_BOTTLE_RATE,
            this.COL_DRINK_AMOUNT,
            this.COL_BOTTLE_AMOUNT});
            dataGridViewCellStyle8.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleLeft;
            dataGridViewCellStyle8.BackColor = System.Drawing.SystemColors.Window;
            dataGridViewCellStyle8.Font = new System.Drawing.Font("メイリオ", 16F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(128)));
            dataGridViewCellStyle8.ForeColor = System.Drawing.Color.Black;
            dataGridViewCellStyle8.SelectionBackColor = System.Drawing.Color.Beige;
            dataGridViewCellStyle8.SelectionForeColor = System.Drawing.Color.Black;
            dataGridViewCellStyle8.WrapMode = System.Windows.Forms.DataGridViewTriState.False;
            this.DataGridViewStaff.DefaultCellStyle = dataGridViewCellStyle8;
            this.DataGridViewStaff.EnableHeadersVisualStyles = false;
            this.DataGridViewStaff.Font = new System.Drawing.Font("メイリオ", 15.5F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(128)));
            this.DataGridViewStaff.Location = new System.Drawing.Point(24, 174);
            this.DataGridViewStaff.MultiSelect = false;
            this.DataGridViewStaff.Name = "DataGridViewStaff";
            this.DataGridViewStaff.ReadOnly = true;
            this.DataGridViewStaff.RowHeadersVisible = false;
            dataGridViewCellStyle9.BackColor = System.Drawing.Color.WhiteSmoke;
            dataGridViewCellStyle9.ForeColor = System.Drawing.Color.Black;
            dataGridViewCellStyle9.SelectionBackColor = System.Drawing.Color.Beige;
            dataGridViewCellStyle9.SelectionForeColor = System.Drawing.Color.Black;
            this.DataGridViewStaff.RowsDefaultCellStyle = dataGridViewCellStyle9;
            this.DataGridViewStaff.RowTemplate.Height = 64;
            this.DataGridViewStaff.RowTemplate.ReadOnly = true;
            this.DataGridViewStaff.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.FullRowSelect;
            this.DataGridViewStaff.Size = new System.Drawing.Size(1120, 1030);
            this.DataGridViewStaff.TabIndex = 7;
            this.DataGridViewStaff.CellClick += new System.Windows.Forms.DataGridViewCellEventHandler(this.DataGridViewStaff_CellClick);
            this.DataGridViewStaff.SelectionChanged += new System.EventHandler(this.DataGridViewStaff_SelectionChanged);
            //
            // COL_ID
            //
            this.COL_ID.DataPropertyName = "ID";
            dataGridViewCellStyle3.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleCenter;
            this.COL_ID.DefaultCellStyle = dataGridViewCellStyle3;
            this.COL_ID.HeaderText = "ID";
            this.COL_ID.Name = "COL_ID";
            this.COL_ID.ReadOnly = true;
            this.COL_ID.Resizable = System.Windows.Forms.DataGridViewTriState.False;
            this.COL_ID.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
            this.COL_ID.Width = 72;
            //
            // COL_NAME
            //
            this.COL_NAME.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.Fill;
            this.COL_NAME.DataPropertyName = "NAME";
            dataGridViewCellStyle4.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleLeft;
            dataGridViewCellStyle4.Padding = new System.Windows.Forms.Padding(10, 0, 0, 0);
            this.COL_NAME.DefaultCellStyle = dataGridViewCellStyle4;
            this.COL_NAME.HeaderText = "源氏名";
            this.COL_NAME.MinimumWidth = 155;
            this.COL_NAME.Name = "COL_NAME";
            this.COL_NAME.ReadOnly = true;
            this.COL_NAME.Resizable = System.Windows.Forms.DataGridViewTriState.False;
            this.COL_NAME.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
            //
            // COL_STAFF_TYPE_TEXT
            //
            this.COL_STAFF_TYPE_TEXT.DataPropertyName = "STAFF_TYPE_TEXT";
            this.COL_STAFF_TYPE_TEXT.DefaultCellStyle = new System.Windows.Forms.DataGridViewCellStyle() { Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleCenter };
            this.COL_STAFF_TYPE_TEXT.HeaderText = "所属区分";
            this.COL_STAFF_TYPE_TEXT.Name = "COL_STAFF_TYPE_TEXT";
            this.COL_STAFF_TYPE_TEXT.ReadOnly = true;
            this.COL_STAFF_TYPE_TEXT.Resizable = System.Windows.Forms.DataGridViewTriState.False;
            this.COL_STAFF_TYPE_TEXT.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
            this.COL_STAFF_TYPE_TEXT.Width = 175;
            //
            // COL_REAL_NAME
            //
            this.COL_REAL_NAME.DataPropertyName = "REAL_NAME";
            this.COL_REAL_NAME.DefaultCellStyle = new System.Windows.Forms.DataGridViewCellStyle() { Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleLeft, Padding = new System.Windows.Forms.Padding(8, 0, 0, 0) };
            this.COL_REAL_NAME.HeaderText = "本名";
            this.COL_REAL_NAME.Name = "COL_REAL_NAME";
            this.COL_REAL_NAME.ReadOnly = true;
            this.COL_REAL_NAME.Resizable = System.Windows.Forms.DataGridViewTriState.False;
            this.COL_REAL_NAME.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
            this.COL_REAL_NAME.Width = 150;
            //
            // COL_TEL
            //
            this.COL_TEL.DataPropertyName = "TEL";
            this.COL_TEL.DefaultCellStyle = new System.Windows.Forms.DataGridViewCellStyle() { Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleCenter };
            this.COL_TEL.HeaderText = "連絡先";
            this.COL_TEL.Name = "COL_TEL";
            this.COL_TEL.ReadOnly = true;
            this.COL_TEL.Resizable = System.Windows.Forms.DataGridViewTriState.False;
            this.COL_TEL.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
            this.COL_TEL.Width = 160;
            //
            // COL_BIRTHDAY
            //
            this.COL_BIRTHDAY.DataPropertyName = "BIRTHDAY";
            dataGridViewCellStyle5.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleCenter;
            this.COL_BIRTHDAY.DefaultCellStyle = dataGridViewCellStyle5;
            this.COL_BIRTHDAY.HeaderText = "生年月日";
            this.COL_BIRTHDAY.Name = "COL_BIRTHDAY";
            this.COL_BIRTHDAY.ReadOnly = true;
            this.COL_BIRTHDAY.Resizable = System.Windows.Forms.DataGridViewTriState.False;
            this.COL_BIRTHDAY.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
            this.COL_BIRTHDAY.Width = 138;
            //
            // COL_ENTRY_DATE
            //
            this.COL_ENTRY_DATE.DataPropertyName = "ENTRY_DATE";
            dataGridViewCellStyle6.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleCenter;
            this.COL_ENTRY_DATE.DefaultCellStyle = dataGridViewCellStyle6;
            this.COL_ENTRY_DATE.HeaderText = "入社日";
            this.COL_ENTRY_DATE.Name = "COL_ENTRY_DATE";
            this.COL_ENTRY_DATE.ReadOnly = true;
            this.COL_ENTRY_DATE.Resizable = System.Windows.Forms.DataGridViewTriState.False;
            this.COL_ENTRY_DATE.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
            this.COL_ENTRY_DATE.Width = 138;
            //
            // COL_STATUS
            //
            this.COL_STATUS.DataPropertyName = "STATUS_TEXT";
            dataGridViewCellStyle7.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleCenter;
            this.COL_STATUS.DefaultCellStyle = dataGridViewCellStyle7;
            this.COL_STATUS.HeaderText = "状態";
            this.COL_STATUS.Name = "COL_STATUS";
            this.COL_STATUS.ReadOnly = true;
            this.COL_STATUS.Resizable = System.Windows.Forms.DataGridViewTriState.False;
            this.COL_STATUS.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
            this.COL_STATUS.Width = 86;
            //
            // COL_DELETE_FLG
            //
            this.COL_DELETE_FLG.DataPropertyName = "DELETE_FLG";
            this.COL_DELETE_FLG.HeaderText = "DELETE_FLG";
            this.COL_DELETE_FLG.Name = "COL_DELETE_FLG";
            this.COL_DELETE_FLG.ReadOnly = true;
            this.COL_DELETE_FLG.Visible = false;
            //
            // COL_STAFF_TYPE
            //
            this.COL_STAFF_TYPE.DataPropertyName = "STAFF_TYPE";
            this.COL_STAFF_TYPE.Name = "COL_STAFF_TYPE";
            this.COL_STAFF_TYPE.Visible = false;
            //
            // COL_HOME_SHOP
            //
            this.COL_HOME_SHOP.DataPropertyName = "HOME_SHOP_NAME";
            this.COL_HOME_SHOP.Name = "COL_HOME_SHOP";
            this.COL_HOME_SHOP.Visible = false;
            //
            // COL_NOMINATION_BACK
            //
            this.COL_NOMINATION_BACK.DataPropertyName = "NOMINATION_BACK_AMOUNT";
            this.COL_NOMINATION_BACK.Name = "COL_NOMINATION_BACK";
            this.COL_NOMINATION_BACK.Visible = false;
            //
            // COL_JONAI_BACK
            //
            this.COL_JONAI_BACK.DataPropertyName = "JONAI_BACK_AMOUNT";
            this.COL_JONAI_BACK.Name = "COL_JONAI_BACK";
            this.COL_JONAI_BACK.Visible = false;
            //
            // COL_DOHAN_BACK
            //
            this.COL_DOHAN_BACK.DataPropertyName = "DOHAN_BACK_AMOUNT";
            this.COL_DOHAN_BACK.Name = "COL_DOHAN_BACK";
            this.COL_DOHAN_BACK.Visible = false;
            //
            // COL_DRINK_RATE
            //
            this.COL_DRINK_RATE.DataPropertyName = "DRINK_BACK_RATE";
            this.COL_DRINK_RATE.Name = "COL_DRINK_RATE";
            this.COL_DRINK_RATE.Visible = false;
            //
            // COL_BOTTLE_RATE
            //
            this.COL_BOTTLE_RATE.DataPropertyName = "BOTTLE_BACK_RATE";
            this.COL_BOTTLE_RATE.Name = "COL_BOTTLE_RATE";
            this.COL_BOTTLE_RATE.Visible = false;
            //
            // COL_DRINK_AMOUNT
            //
            this.COL_DRINK_AMOUNT.DataPropertyName = "DRINK_BACK_AMOUNT";
            this.COL_DRINK_AMOUNT.Name = "COL_DRINK_AMOUNT";
            this.COL_DRINK_AMOUNT.Visible = false;
            //
            // COL_BOTTLE_AMOUNT
            //
            this.COL_BOTTLE_AMOUNT.DataPropertyName = "BOTTLE_BACK_AMOUNT";
            this.COL_BOTTLE_AMOUNT.Name = "COL_BOTTLE_AMOUNT";
            this.COL_BOTTLE_AMOUNT.Visible = false;
            //
            // LabelCount
            //
            this.LabelCount.Font = new System.Drawing.Font("メイリオ", 14.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(128)));
            this.LabelCount.ForeColor = System.Drawing.Color.Black;
            this.LabelCount.Location = new System.Drawing.Point(24, 1216);
            this.LabelCount.Name = "LabelCount";
            this.LabelCount.Size = new System.Drawing.Size(1120, 40);
            this.LabelCount.TabIndex = 8;
            this.LabelCount.Text = "表示件数：0名";
            this.LabelCount.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            //
            // PanelDetail
            //
            this.PanelDetail.BackColor = System.Drawing.Color.FromArgb(147, 131, 120);
            this.PanelDetail.Controls.Add(this.PanelModeHeader);
            this.PanelDetail.Controls.Add(this.LabelIdCaption);
            this.PanelDetail.Controls.Add(this.LabelStaffId);
            this.PanelDetail.Controls.Add(this.LabelStatusCaption);
            this.PanelDetail.Controls.Add(this.LabelStatusValue);
            this.PanelDetail.Controls.Add(this.LabelNameCaption);
            this.PanelDetail.Controls.Add(this.TextBoxName);
            this.PanelDetail.Controls.Add(this.LabelRealNameCaption);
            this.PanelDetail.Controls.Add(this.TextBoxRealName);
            this.PanelDetail.Controls.Add(this.LabelTelCaption);
            this.PanelDetail.Controls.Add(this.TextBoxTel);
            this.PanelDetail.Controls.Add(this.LabelBirthCaption);
            this.PanelDetail.Controls.Add(this.CheckBoxBirthday);
            this.PanelDetail.Controls.Add(this.ComboBoxBirthYear);
            this.PanelDetail.Controls.Add(this.LabelBirthYearUnit);
            this.PanelDetail.Controls.Add(this.ComboBoxBirthMonth);
            this.PanelDetail.Controls.Add(this.LabelBirthMonthUnit);
            this.PanelDetail.Controls.Add(this.ComboBoxBirthDay);
            this.PanelDetail.Controls.Add(this.LabelBirthDayUnit);
            this.PanelDetail.Controls.Add(this.LabelEntryCaption);
            this.PanelDetail.Controls.Add(this.CheckBoxEntryDate);
            this.PanelDetail.Controls.Add(this.ButtonEntryToday);
            this.PanelDetail.Controls.Add(this.ComboBoxEntryYear);
            this.PanelDetail.Controls.Add(this.LabelEntryYearUnit);
            this.PanelDetail.Controls.Add(this.ComboBoxEntryMonth);
            this.PanelDetail.Controls.Add(this.LabelEntryMonthUnit);
            this.PanelDetail.Controls.Add(this.ComboBoxEntryDay);
            this.PanelDetail.Controls.Add(this.LabelEntryDayUnit);
            this.PanelDetail.Controls.Add(this.LabelNominationCaption);
            this.PanelDetail.Controls.Add(this.NumericNominationBack);
            this.PanelDetail.Controls.Add(this.LabelNominationUnit);
            this.PanelDetail.Controls.Add(this.LabelJonaiCaption);
            this.PanelDetail.Controls.Add(this.NumericJonaiBack);
            this.PanelDetail.Controls.Add(this.LabelJonaiUnit);
            this.PanelDetail.Controls.Add(this.LabelDohanCaption);
            this.PanelDetail.Controls.Add(this.NumericDohanBack);
            this.PanelDetail.Controls.Add(this.LabelDohanUnit);
            this.PanelDetail.Controls.Add(this.LabelDrinkRateCaption);
            this.PanelDetail.Controls.Add(this.NumericDrinkBackRate);
            this.PanelDetail.Controls.Add(this.LabelDrinkRateUnit);
            this.PanelDetail.Controls.Add(this.LabelBottleRateCaption);
            this.PanelDetail.Controls.Add(this.NumericBottleBackRate);
            this.PanelDetail.Controls.Add(this.LabelBottleRateUnit);
            this.PanelDetail.Controls.Add(this.LabelStaffTypeCaption);
            this.PanelDetail.Controls.Add(this.ComboBoxStaffType);
            this.PanelDetail.Controls.Add(this.LabelHomeShopCaption);
            this.PanelDetail.Controls.Add(this.TextBoxHomeShop);
            this.PanelDetail.Controls.Add(this.LabelNote);
            this.PanelDetail.Controls.Add(this.ButtonNew);
            this.PanelDetail.Controls.Add(this.ButtonSave);
            this.PanelDetail.Controls.Add(this.ButtonDelete);
            this.PanelDetail.Controls.Add(this.ButtonRestore);
            this.PanelDetail.Controls.Add(this.ButtonIssueHelpQr);
            this.PanelDetail.Controls.Add(this.ButtonImportHelpQr);
            this.PanelDetail.Location = new System.Drawing.Point(1168, 174);
            this.PanelDetail.Name = "PanelDetail";
            this.PanelDetail.Size = new System.Drawing.Size(726, 1030);
            this.PanelDetail.TabIndex = 9;
            //
            // PanelModeHeader
            //
            this.PanelModeHeader.BackColor = System.Drawing.Color.FromArgb(75, 75, 75);
            this.PanelModeHeader.Controls.Add(this.LabelMode);
            this.PanelModeHeader.Location = new System.Drawing.Point(24, 18);
            this.PanelModeHeader.Name = "PanelModeHeader";
            this.PanelModeHeader.Size = new System.Drawing.Size(678, 52);
            this.PanelModeHeader.TabIndex = 0;
            //
            // LabelMode
            //
            this.LabelMode.BackColor = System.Drawing.Color.Transparent;
            this.LabelMode.Dock = System.Windows.Forms.DockStyle.Fill;
            this.LabelMode.Font = new System.Drawing.Font("メイリオ", 16F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(128)));
            this.LabelMode.ForeColor = System.Drawing.Color.WhiteSmoke;
            this.LabelMode.Location = new System.Drawing.Point(0, 0);
            this.LabelMode.Name = "LabelMode";
            this.LabelMode.Size = new System.Drawing.Size(678, 52);
            this.LabelMode.TabIndex = 0;
            this.LabelMode.Text = "新規登録モード";
            this.LabelMode.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            //
            // LabelIdCaption
            //
            this.LabelIdCaption.Font = new System.Drawing.Font("メイリオ", 15F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(128)));
            this.LabelIdCaption.ForeColor = System.Drawing.Color.WhiteSmoke;
            this.LabelIdCaption.Location = new System.Drawing.Point(24, 82);
            this.LabelIdCaption.Name = "LabelIdCaption";
            this.LabelIdCaption.Size = new System.Drawing.Size(156, 42);
            this.LabelIdCaption.TabIndex = 1;
            this.LabelIdCaption.Text = "従業員ID：";
            this.LabelIdCaption.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            //
            // LabelStaffId
            //
            this.LabelStaffId.Font = new System.Drawing.Font("メイリオ", 15F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(128)));
            this.LabelStaffId.ForeColor = System.Drawing.Color.White;
            this.LabelStaffId.Location = new System.Drawing.Point(190, 82);
            this.LabelStaffId.Name = "LabelStaffId";
            this.LabelStaffId.Size = new System.Drawing.Size(210, 42);
            this.LabelStaffId.TabIndex = 2;
            this.LabelStaffId.Text = "（自動採番）";
            this.LabelStaffId.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            //
            // LabelStatusCaption
            //
            this.LabelStatusCaption.Font = new System.Drawing.Font("メイリオ", 15F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(128)));
            this.LabelStatusCaption.ForeColor = System.Drawing.Color.WhiteSmoke;
            this.LabelStatusCaption.Location = new System.Drawing.Point(416, 82);
            this.LabelStatusCaption.Name = "LabelStatusCaption";
            this.LabelStatusCaption.Size = new System.Drawing.Size(102, 42);
            this.LabelStatusCaption.TabIndex = 3;
            this.LabelStatusCaption.Text = "状態：";
            this.LabelStatusCaption.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            //
            // LabelStatusValue
            //
            this.LabelStatusValue.BackColor = System.Drawing.Color.SeaGreen;
            this.LabelStatusValue.Font = new System.Drawing.Font("メイリオ", 14.5F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(128)));
            this.LabelStatusValue.ForeColor = System.Drawing.Color.White;
            this.LabelStatusValue.Location = new System.Drawing.Point(524, 84);
            this.LabelStatusValue.Name = "LabelStatusValue";
            this.LabelStatusValue.Size = new System.Drawing.Size(166, 38);
            this.LabelStatusValue.TabIndex = 4;
            this.LabelStatusValue.Text = "新規";
            this.LabelStatusValue.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            //
            // LabelNameCaption
            //
            this.LabelNameCaption.Font = new System.Drawing.Font("メイリオ", 15F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(128)));
            this.LabelNameCaption.ForeColor = System.Drawing.Color.WhiteSmoke;
            this.LabelNameCaption.Location = new System.Drawing.Point(24, 136);
            this.LabelNameCaption.Name = "LabelNameCaption";
            this.LabelNameCaption.Size = new System.Drawing.Size(156, 44);
            this.LabelNameCaption.TabIndex = 5;
            this.LabelNameCaption.Text = "源氏名 *：";
            this.LabelNameCaption.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            //
            // TextBoxName
            //
            this.TextBoxName.BackColor = System.Drawing.Color.White;
            this.TextBoxName.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.TextBoxName.Font = new System.Drawing.Font("メイリオ", 15F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(128)));
            this.TextBoxName.ForeColor = System.Drawing.Color.Black;
            this.TextBoxName.Location = new System.Drawing.Point(190, 136);
            this.TextBoxName.MaxLength = 30;
            this.TextBoxName.Multiline = true;
            this.TextBoxName.Name = "TextBoxName";
            this.TextBoxName.Size = new System.Drawing.Size(500, 44);
            this.TextBoxName.TabIndex = 6;
            this.TextBoxName.Enter += new System.EventHandler(this.TextBox_Enter);
            this.TextBoxName.Leave += new System.EventHandler(this.TextBox_Leave);
            //
            // LabelRealNameCaption
            //
            this.LabelRealNameCaption.Font = new System.Drawing.Font("メイリオ", 15F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(128)));
            this.LabelRealNameCaption.ForeColor = System.Drawing.Color.WhiteSmoke;
            this.LabelRealNameCaption.Location = new System.Drawing.Point(24, 192);
            this.LabelRealNameCaption.Name = "LabelRealNameCaption";
            this.LabelRealNameCaption.Size = new System.Drawing.Size(156, 44);
            this.LabelRealNameCaption.Text = "本 名：";
            this.LabelRealNameCaption.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            //
            // TextBoxRealName
            //
            this.TextBoxRealName.BackColor = System.Drawing.Color.White;
            this.TextBoxRealName.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.TextBoxRealName.Font = new System.Drawing.Font("メイリオ", 15F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(128)));
            this.TextBoxRealName.ForeColor = System.Drawing.Color.Black;
            this.TextBoxRealName.Location = new System.Drawing.Point(190, 192);
            this.TextBoxRealName.MaxLength = 40;
            this.TextBoxRealName.Multiline = true;
            this.TextBoxRealName.Name = "TextBoxRealName";
            this.TextBoxRealName.Size = new System.Drawing.Size(500, 44);
            this.TextBoxRealName.Enter += new System.EventHandler(this.TextBox_Enter);
            this.TextBoxRealName.Leave += new System.EventHandler(this.TextBox_Leave);
            //
            // LabelTelCaption
            //
            this.LabelTelCaption.Font = new System.Drawing.Font("メイリオ", 15F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(128)));
            this.LabelTelCaption.ForeColor = System.Drawing.Color.WhiteSmoke;
            this.LabelTelCaption.Location = new System.Drawing.Point(24, 248);
            this.LabelTelCaption.Name = "LabelTelCaption";
            this.LabelTelCaption.Size = new System.Drawing.Size(156, 44);
            this.LabelTelCaption.Text = "連絡先：";
            this.LabelTelCaption.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            //
            // TextBoxTel
            //
            this.TextBoxTel.BackColor = System.Drawing.Color.White;
            this.TextBoxTel.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.TextBoxTel.Font = new System.Drawing.Font("メイリオ", 15F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(128)));
            this.TextBoxTel.ForeColor = System.Drawing.Color.Black;
            this.TextBoxTel.ImeMode = System.Windows.Forms.ImeMode.Disable;
            this.TextBoxTel.Location = new System.Drawing.Point(190, 248);
            this.TextBoxTel.MaxLength = 20;
            this.TextBoxTel.Multiline = true;
            this.TextBoxTel.Name = "TextBoxTel";
            this.TextBoxTel.Size = new System.Drawing.Size(360, 44);
            this.TextBoxTel.Enter += new System.EventHandler(this.TextBox_Enter);
            this.TextBoxTel.Leave += new System.EventHandler(this.TextBox_Leave);
            //
            // LabelBirthCaption
            //
            this.LabelBirthCaption.Font = new System.Drawing.Font("メイリオ", 15F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(128)));
            this.LabelBirthCaption.ForeColor = System.Drawing.Color.WhiteSmoke;
            this.LabelBirthCaption.Location = new System.Drawing.Point(24, 306);
            this.LabelBirthCaption.Name = "LabelBirthCaption";
            this.LabelBirthCaption.Size = new System.Drawing.Size(156, 42);
            this.LabelBirthCaption.TabIndex = 7;
            this.LabelBirthCaption.Text = "生年月日：";
            this.LabelBirthCaption.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            //
            // CheckBoxBirthday
            //
            this.CheckBoxBirthday.AutoSize = false;
            this.CheckBoxBirthday.BackColor = System.Drawing.Color.FromArgb(147, 131, 120);
            this.CheckBoxBirthday.CheckAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.CheckBoxBirthday.Cursor = System.Windows.Forms.Cursors.Hand;
            this.CheckBoxBirthday.Font = new System.Drawing.Font("メイリオ", 14.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(128)));
            this.CheckBoxBirthday.ForeColor = System.Drawing.Color.WhiteSmoke;
            this.CheckBoxBirthday.GlyphSize = 24;
            this.CheckBoxBirthday.Location = new System.Drawing.Point(190, 308);
            this.CheckBoxBirthday.Name = "CheckBoxBirthday";
            this.CheckBoxBirthday.Size = new System.Drawing.Size(190, 36);
            this.CheckBoxBirthday.TabIndex = 8;
            this.CheckBoxBirthday.Text = "  設定する";
            this.CheckBoxBirthday.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.CheckBoxBirthday.UseVisualStyleBackColor = false;
            this.CheckBoxBirthday.CheckedChanged += new System.EventHandler(this.CheckBoxBirthday_CheckedChanged);
            //
            // ComboBoxBirthYear
            //
            this.ComboBoxBirthYear.DrawMode = System.Windows.Forms.DrawMode.OwnerDrawFixed;
            this.ComboBoxBirthYear.DropDownHeight = 260;
            this.ComboBoxBirthYear.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.ComboBoxBirthYear.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.ComboBoxBirthYear.Font = new System.Drawing.Font("メイリオ", 14.5F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(128)));
            this.ComboBoxBirthYear.FormattingEnabled = true;
            this.ComboBoxBirthYear.IntegralHeight = false;
            this.ComboBoxBirthYear.ItemHeight = 34;
            this.ComboBoxBirthYear.Location = new System.Drawing.Point(190, 352);
            this.ComboBoxBirthYear.Name = "ComboBoxBirthYear";
            this.ComboBoxBirthYear.Size = new System.Drawing.Size(128, 40);
            this.ComboBoxBirthYear.TabIndex = 9;
            this.ComboBoxBirthYear.DrawItem += new System.Windows.Forms.DrawItemEventHandler(this.ComboBoxDate_DrawItem);
            this.ComboBoxBirthYear.SelectedIndexChanged += new System.EventHandler(this.ComboBoxBirthYearMonth_SelectedIndexChanged);
            //
            // LabelBirthYearUnit
            //
            this.LabelBirthYearUnit.Font = new System.Drawing.Font("メイリオ", 15F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(128)));
            this.LabelBirthYearUnit.ForeColor = System.Drawing.Color.WhiteSmoke;
            this.LabelBirthYearUnit.Location = new System.Drawing.Point(322, 352);
            this.LabelBirthYearUnit.Name = "LabelBirthYearUnit";
            this.LabelBirthYearUnit.Size = new System.Drawing.Size(38, 40);
            this.LabelBirthYearUnit.TabIndex = 10;
            this.LabelBirthYearUnit.Text = "年";
            this.LabelBirthYearUnit.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            //
            // ComboBoxBirthMonth
            //
            this.ComboBoxBirthMonth.DrawMode = System.Windows.Forms.DrawMode.OwnerDrawFixed;
            this.ComboBoxBirthMonth.DropDownHeight = 260;
            this.ComboBoxBirthMonth.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.ComboBoxBirthMonth.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.ComboBoxBirthMonth.Font = new System.Drawing.Font("メイリオ", 14.5F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(128)));
            this.ComboBoxBirthMonth.FormattingEnabled = true;
            this.ComboBoxBirthMonth.IntegralHeight = false;
            this.ComboBoxBirthMonth.ItemHeight = 34;
            this.ComboBoxBirthMonth.Location = new System.Drawing.Point(366, 352);
            this.ComboBoxBirthMonth.Name = "ComboBoxBirthMonth";
            this.ComboBoxBirthMonth.Size = new System.Drawing.Size(96, 40);
            this.ComboBoxBirthMonth.TabIndex = 11;
            this.ComboBoxBirthMonth.DrawItem += new System.Windows.Forms.DrawItemEventHandler(this.ComboBoxDate_DrawItem);
            this.ComboBoxBirthMonth.SelectedIndexChanged += new System.EventHandler(this.ComboBoxBirthYearMonth_SelectedIndexChanged);
            //
            // LabelBirthMonthUnit
            //
            this.LabelBirthMonthUnit.Font = new System.Drawing.Font("メイリオ", 15F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(128)));
            this.LabelBirthMonthUnit.ForeColor = System.Drawing.Color.WhiteSmoke;
            this.LabelBirthMonthUnit.Location = new System.Drawing.Point(466, 352);
            this.LabelBirthMonthUnit.Name = "LabelBirthMonthUnit";
            this.LabelBirthMonthUnit.Size = new System.Drawing.Size(38, 40);
            this.LabelBirthMonthUnit.TabIndex = 12;
            this.LabelBirthMonthUnit.Text = "月";
            this.LabelBirthMonthUnit.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            //
            // ComboBoxBirthDay
            //
            this.ComboBoxBirthDay.DrawMode = System.Windows.Forms.DrawMode.OwnerDrawFixed;
            this.ComboBoxBirthDay.DropDownHeight = 260;
            this.ComboBoxBirthDay.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.ComboBoxBirthDay.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.ComboBoxBirthDay.Font = new System.Drawing.Font("メイリオ", 14.5F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(128)));
            this.ComboBoxBirthDay.FormattingEnabled = true;
            this.ComboBoxBirthDay.IntegralHeight = false;
            this.ComboBoxBirthDay.ItemHeight = 34;
            this.ComboBoxBirthDay.Location = new System.Drawing.Point(510, 352);
            this.ComboBoxBirthDay.Name = "ComboBoxBirthDay";
            this.ComboBoxBirthDay.Size = new System.Drawing.Size(96, 40);
            this.ComboBoxBirthDay.TabIndex = 13;
            this.ComboBoxBirthDay.DrawItem += new System.Windows.Forms.DrawItemEventHandler(this.ComboBoxDate_DrawItem);
            //
            // LabelBirthDayUnit
            //
            this.LabelBirthDayUnit.Font = new System.Drawing.Font("メイリオ", 15F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(128)));
            this.LabelBirthDayUnit.ForeColor = System.Drawing.Color.WhiteSmoke;
            this.LabelBirthDayUnit.Location = new System.Drawing.Point(610, 352);
            this.LabelBirthDayUnit.Name = "LabelBirthDayUnit";
            this.LabelBirthDayUnit.Size = new System.Drawing.Size(38, 40);
            this.LabelBirthDayUnit.TabIndex = 14;
            this.LabelBirthDayUnit.Text = "日";
            this.LabelBirthDayUnit.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            //
            // LabelEntryCaption
            //
            this.LabelEntryCaption.Font = new System.Drawing.Font("メイリオ", 15F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(128)));
            this.LabelEntryCaption.ForeColor = System.Drawing.Color.WhiteSmoke;
            this.LabelEntryCaption.Location = new System.Drawing.Point(24, 408);
            this.LabelEntryCaption.Name = "LabelEntryCaption";
            this.LabelEntryCaption.Size = new System.Drawing.Size(156, 42);
            this.LabelEntryCaption.TabIndex = 15;
            this.LabelEntryCaption.Text = "入社日：";
            this.LabelEntryCaption.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            //
            // CheckBoxEntryDate
            //
            this.CheckBoxEntryDate.AutoSize = false;
            this.CheckBoxEntryDate.BackColor = System.Drawing.Color.FromArgb(147, 131, 120);
            this.CheckBoxEntryDate.CheckAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.CheckBoxEntryDate.Cursor = System.Windows.Forms.Cursors.Hand;
            this.CheckBoxEntryDate.Font = new System.Drawing.Font("メイリオ", 14.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(128)));
            this.CheckBoxEntryDate.ForeColor = System.Drawing.Color.WhiteSmoke;
            this.CheckBoxEntryDate.GlyphSize = 24;
            this.CheckBoxEntryDate.Location = new System.Drawing.Point(190, 410);
            this.CheckBoxEntryDate.Name = "CheckBoxEntryDate";
            this.CheckBoxEntryDate.Size = new System.Drawing.Size(190, 36);
            this.CheckBoxEntryDate.TabIndex = 16;
            this.CheckBoxEntryDate.Text = "  設定する";
            this.CheckBoxEntryDate.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.CheckBoxEntryDate.UseVisualStyleBackColor = false;
            this.CheckBoxEntryDate.CheckedChanged += new System.EventHandler(this.CheckBoxEntryDate_CheckedChanged);
            //
            // ButtonEntryToday
            //
            this.ButtonEntryToday.BackColor = System.Drawing.Color.DimGray;
            this.ButtonEntryToday.Cursor = System.Windows.Forms.Cursors.Hand;
            this.ButtonEntryToday.FlatAppearance.BorderSize = 0;
            this.ButtonEntryToday.FlatAppearance.MouseDownBackColor = System.Drawing.Color.FromArgb(192, 192, 255);
            this.ButtonEntryToday.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.ButtonEntryToday.Font = new System.Drawing.Font("メイリオ", 12.75F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(128)));
            this.ButtonEntryToday.ForeColor = System.Drawing.Color.WhiteSmoke;
            this.ButtonEntryToday.Location = new System.Drawing.Point(398, 408);
            this.ButtonEntryToday.Name = "ButtonEntryToday";
            this.ButtonEntryToday.Size = new System.Drawing.Size(140, 40);
            this.ButtonEntryToday.TabIndex = 17;
            this.ButtonEntryToday.Text = "今日を設定";
            this.ButtonEntryToday.UseVisualStyleBackColor = false;
            this.ButtonEntryToday.Click += new System.EventHandler(this.ButtonEntryToday_Click);
            //
            // ComboBoxEntryYear
            //
            this.ComboBoxEntryYear.DrawMode = System.Windows.Forms.DrawMode.OwnerDrawFixed;
            this.ComboBoxEntryYear.DropDownHeight = 260;
            this.ComboBoxEntryYear.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.ComboBoxEntryYear.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.ComboBoxEntryYear.Font = new System.Drawing.Font("メイリオ", 14.5F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(128)));
            this.ComboBoxEntryYear.FormattingEnabled = true;
            this.ComboBoxEntryYear.IntegralHeight = false;
            this.ComboBoxEntryYear.ItemHeight = 34;
            this.ComboBoxEntryYear.Location = new System.Drawing.Point(190, 456);
            this.ComboBoxEntryYear.Name = "ComboBoxEntryYear";
            this.ComboBoxEntryYear.Size = new System.Drawing.Size(128, 40);
            this.ComboBoxEntryYear.TabIndex = 18;
            this.ComboBoxEntryYear.DrawItem += new System.Windows.Forms.DrawItemEventHandler(this.ComboBoxDate_DrawItem);
            this.ComboBoxEntryYear.SelectedIndexChanged += new System.EventHandler(this.ComboBoxEntryYearMonth_SelectedIndexChanged);
            //
            // LabelEntryYearUnit
            //
            this.LabelEntryYearUnit.Font = new System.Drawing.Font("メイリオ", 15F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(128)));
            this.LabelEntryYearUnit.ForeColor = System.Drawing.Color.WhiteSmoke;
            this.LabelEntryYearUnit.Location = new System.Drawing.Point(322, 456);
            this.LabelEntryYearUnit.Name = "LabelEntryYearUnit";
            this.LabelEntryYearUnit.Size = new System.Drawing.Size(38, 40);
            this.LabelEntryYearUnit.TabIndex = 19;
            this.LabelEntryYearUnit.Text = "年";
            this.LabelEntryYearUnit.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            //
            // ComboBoxEntryMonth
            //
            this.ComboBoxEntryMonth.DrawMode = System.Windows.Forms.DrawMode.OwnerDrawFixed;
            this.ComboBoxEntryMonth.DropDownHeight = 260;
            this.ComboBoxEntryMonth.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.ComboBoxEntryMonth.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.ComboBoxEntryMonth.Font = new System.Drawing.Font("メイリオ", 14.5F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(128)));
            this.ComboBoxEntryMonth.FormattingEnabled = true;
            this.ComboBoxEntryMonth.IntegralHeight = false;
            this.ComboBoxEntryMonth.ItemHeight = 34;
            this.ComboBoxEntryMonth.Location = new System.Drawing.Point(366, 456);
            this.ComboBoxEntryMonth.Name = "ComboBoxEntryMonth";
            this.ComboBoxEntryMonth.Size = new System.Drawing.Size(96, 40);
            this.ComboBoxEntryMonth.TabIndex = 20;
            this.ComboBoxEntryMonth.DrawItem += new System.Windows.Forms.DrawItemEventHandler(this.ComboBoxDate_DrawItem);
            this.ComboBoxEntryMonth.SelectedIndexChanged += new System.EventHandler(this.ComboBoxEntryYearMonth_SelectedIndexChanged);
            //
            // LabelEntryMonthUnit
            //
            this.LabelEntryMonthUnit.Font = new System.Drawing.Font("メイリオ", 15F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(128)));
            this.LabelEntryMonthUnit.ForeColor = System.Drawing.Color.WhiteSmoke;
            this.LabelEntryMonthUnit.Location = new System.Drawing.Point(466, 456);
            this.LabelEntryMonthUnit.Name = "LabelEntryMonthUnit";
            this.LabelEntryMonthUnit.Size = new System.Drawing.Size(38, 40);
            this.LabelEntryMonthUnit.TabIndex = 21;
            this.LabelEntryMonthUnit.Text = "月";
            this.LabelEntryMonthUnit.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            //
            // ComboBoxEntryDay
            //
            this.ComboBoxEntryDay.DrawMode = System.Windows.Forms.DrawMode.OwnerDrawFixed;
            this.ComboBoxEntryDay.DropDownHeight = 260;
            this.ComboBoxEntryDay.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.ComboBoxEntryDay.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.ComboBoxEntryDay.Font = new System.Drawing.Font("メイリオ", 14.5F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(128)));
            this.ComboBoxEntryDay.FormattingEnabled = true;
            this.ComboBoxEntryDay.IntegralHeight = false;
            this.ComboBoxEntryDay.ItemHeight = 34;
            this.ComboBoxEntryDay.Location = new System.Drawing.Point(510, 456);
            this.ComboBoxEntryDay.Name = "ComboBoxEntryDay";
            this.ComboBoxEntryDay.Size = new System.Drawing.Size(96, 40);
            this.ComboBoxEntryDay.TabIndex = 22;
            this.ComboBoxEntryDay.DrawItem += new System.Windows.Forms.DrawItemEventHandler(this.ComboBoxDate_DrawItem);
            //
            // LabelEntryDayUnit
            //
            this.LabelEntryDayUnit.Font = new System.Drawing.Font("メイリオ", 15F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(128)));
            this.LabelEntryDayUnit.ForeColor = System.Drawing.Color.WhiteSmoke;
            this.LabelEntryDayUnit.Location = new System.Drawing.Point(610, 456);
            this.LabelEntryDayUnit.Name = "LabelEntryDayUnit";
            this.LabelEntryDayUnit.Size = new System.Drawing.Size(38, 40);
            this.LabelEntryDayUnit.TabIndex = 23;
            this.LabelEntryDayUnit.Text = "日";
            this.LabelEntryDayUnit.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            //
            // LabelDohanCaption
            //
            this.LabelDohanCaption.Font = new System.Drawing.Font("メイリオ", 13.5F, System.Drawing.FontStyle.Bold);
            this.LabelDohanCaption.ForeColor = System.Drawing.Color.WhiteSmoke;
            this.LabelDohanCaption.Location = new System.Drawing.Point(24, 548);
            this.LabelDohanCaption.Size = new System.Drawing.Size(160, 40);
            this.LabelDohanCaption.Text = "同伴バック：";
            this.LabelDohanCaption.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            //
            // NumericDohanBack
            //
            this.NumericDohanBack.Font = new System.Drawing.Font("メイリオ", 14.25F, System.Drawing.FontStyle.Bold);
            this.NumericDohanBack.Location = new System.Drawing.Point(190, 550);
            this.NumericDohanBack.Size = new System.Drawing.Size(126, 40);
            this.NumericDohanBack.Minimum = 0;
            this.NumericDohanBack.Maximum = 100000;
            this.NumericDohanBack.Increment = 100;
            this.NumericDohanBack.ThousandsSeparator = true;
            this.NumericDohanBack.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
            this.NumericDohanBack.Value = 2000;
            //
            // LabelDohanUnit
            //
            this.LabelDohanUnit.Font = new System.Drawing.Font("メイリオ", 13.5F, System.Drawing.FontStyle.Bold);
            this.LabelDohanUnit.ForeColor = System.Drawing.Color.WhiteSmoke;
            this.LabelDohanUnit.Location = new System.Drawing.Point(320, 550);
            this.LabelDohanUnit.Size = new System.Drawing.Size(36, 40);
            this.LabelDohanUnit.Text = "円";
            this.LabelDohanUnit.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            //
            // LabelNominationCaption
            //
            this.LabelNominationCaption.Font = new System.Drawing.Font("メイリオ", 13.5F, System.Drawing.FontStyle.Bold);
            this.LabelNominationCaption.ForeColor = System.Drawing.Color.WhiteSmoke;
            this.LabelNominationCaption.Location = new System.Drawing.Point(362, 548);
            this.LabelNominationCaption.Size = new System.Drawing.Size(148, 40);
            this.LabelNominationCaption.Text = "本指名バック：";
            this.LabelNominationCaption.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            //
            // NumericNominationBack
            //
            this.NumericNominationBack.Font = new System.Drawing.Font("メイリオ", 14.25F, System.Drawing.FontStyle.Bold);
            this.NumericNominationBack.Location = new System.Drawing.Point(516, 550);
            this.NumericNominationBack.Size = new System.Drawing.Size(126, 40);
            this.NumericNominationBack.Minimum = 0;
            this.NumericNominationBack.Maximum = 100000;
            this.NumericNominationBack.Increment = 100;
            this.NumericNominationBack.ThousandsSeparator = true;
            this.NumericNominationBack.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
            this.NumericNominationBack.Value = 1000;
            //
            // LabelNominationUnit
            //
            this.LabelNominationUnit.Font = new System.Drawing.Font("メイリオ", 13.5F, System.Drawing.FontStyle.Bold);
            this.LabelNominationUnit.ForeColor = System.Drawing.Color.WhiteSmoke;
            this.LabelNominationUnit.Location = new System.Drawing.Point(646, 550);
            this.LabelNominationUnit.Size = new System.Drawing.Size(36, 40);
            this.LabelNominationUnit.Text = "円";
            this.LabelNominationUnit.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            //
            // LabelJonaiCaption
            //
            this.LabelJonaiCaption.Font = new System.Drawing.Font("メイリオ", 13.5F, System.Drawing.FontStyle.Bold);
            this.LabelJonaiCaption.ForeColor = System.Drawing.Color.WhiteSmoke;
            this.LabelJonaiCaption.Location = new System.Drawing.Point(24, 600);
            this.LabelJonaiCaption.Size = new System.Drawing.Size(160, 40);
            this.LabelJonaiCaption.Text = "場内バック：";
            this.LabelJonaiCaption.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            //
            // NumericJonaiBack
            //
            this.NumericJonaiBack.Font = new System.Drawing.Font("メイリオ", 14.25F, System.Drawing.FontStyle.Bold);
            this.NumericJonaiBack.Location = new System.Drawing.Point(190, 602);
            this.NumericJonaiBack.Size = new System.Drawing.Size(126, 40);
            this.NumericJonaiBack.Minimum = 0;
            this.NumericJonaiBack.Maximum = 100000;
            this.NumericJonaiBack.Increment = 100;
            this.NumericJonaiBack.ThousandsSeparator = true;
            this.NumericJonaiBack.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
            this.NumericJonaiBack.Value = 500;
            //
            // LabelJonaiUnit
            //
            this.LabelJonaiUnit.Font = new System.Drawing.Font("メイリオ", 13.5F, System.Drawing.FontStyle.Bold);
            this.LabelJonaiUnit.ForeColor = System.Drawing.Color.WhiteSmoke;
            this.LabelJonaiUnit.Location = new System.Drawing.Point(320, 602);
            this.LabelJonaiUnit.Size = new System.Drawing.Size(36, 40);
            this.LabelJonaiUnit.Text = "円";
            this.LabelJonaiUnit.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            //
            // LabelDrinkRateCaption
            //
            this.LabelDrinkRateCaption.Font = new System.Drawing.Font("メイリオ", 13.5F, System.Drawing.FontStyle.Bold);
            this.LabelDrinkRateCaption.ForeColor = System.Drawing.Color.WhiteSmoke;
            this.LabelDrinkRateCaption.Location = new System.Drawing.Point(24, 652);
            this.LabelDrinkRateCaption.Size = new System.Drawing.Size(160, 40);
            this.LabelDrinkRateCaption.Text = "ドリンク率：";
            this.LabelDrinkRateCaption.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            //
            // NumericDrinkBackRate
            //
            this.NumericDrinkBackRate.Font = new System.Drawing.Font("メイリオ", 14.25F, System.Drawing.FontStyle.Bold);
            this.NumericDrinkBackRate.Location = new System.Drawing.Point(190, 654);
            this.NumericDrinkBackRate.Size = new System.Drawing.Size(126, 40);
            this.NumericDrinkBackRate.Minimum = 0;
            this.NumericDrinkBackRate.Maximum = 100000;
            this.NumericDrinkBackRate.ThousandsSeparator = true;
            this.NumericDrinkBackRate.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
            this.NumericDrinkBackRate.Value = 10;
            //
            // LabelDrinkRateUnit
            //
            this.LabelDrinkRateUnit.Font = new System.Drawing.Font("メイリオ", 13.5F, System.Drawing.FontStyle.Bold);
            this.LabelDrinkRateUnit.ForeColor = System.Drawing.Color.WhiteSmoke;
            this.LabelDrinkRateUnit.Location = new System.Drawing.Point(320, 654);
            this.LabelDrinkRateUnit.Size = new System.Drawing.Size(42, 40);
            this.LabelDrinkRateUnit.Text = "%";
            this.LabelDrinkRateUnit.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            //
            // LabelBottleRateCaption
            //
            this.LabelBottleRateCaption.Font = new System.Drawing.Font("メイリオ", 13.5F, System.Drawing.FontStyle.Bold);
            this.LabelBottleRateCaption.ForeColor = System.Drawing.Color.WhiteSmoke;
            this.LabelBottleRateCaption.Location = new System.Drawing.Point(362, 652);
            this.LabelBottleRateCaption.Size = new System.Drawing.Size(148, 40);
            this.LabelBottleRateCaption.Text = "ボトル率：";
            this.LabelBottleRateCaption.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            //
            // NumericBottleBackRate
            //
            this.NumericBottleBackRate.Font = new System.Drawing.Font("メイリオ", 14.25F, System.Drawing.FontStyle.Bold);
            this.NumericBottleBackRate.Location = new System.Drawing.Point(516, 654);
            this.NumericBottleBackRate.Size = new System.Drawing.Size(126, 40);
            this.NumericBottleBackRate.Minimum = 0;
            this.NumericBottleBackRate.Maximum = 100000;
            this.NumericBottleBackRate.ThousandsSeparator = true;
            this.NumericBottleBackRate.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
            this.NumericBottleBackRate.Value = 10;
            //
            // LabelBottleRateUnit
            //
            this.LabelBottleRateUnit.Font = new System.Drawing.Font("メイリオ", 13.5F, System.Drawing.FontStyle.Bold);
            this.LabelBottleRateUnit.ForeColor = System.Drawing.Color.WhiteSmoke;
            this.LabelBottleRateUnit.Location = new System.Drawing.Point(646, 654);
            this.LabelBottleRateUnit.Size = new System.Drawing.Size(42, 40);
            this.LabelBottleRateUnit.Text = "%";
            this.LabelBottleRateUnit.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            //
            // LabelStaffTypeCaption
            //
            this.LabelStaffTypeCaption.Font = new System.Drawing.Font("メイリオ", 14.5F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(128)));
            this.LabelStaffTypeCaption.ForeColor = System.Drawing.Color.WhiteSmoke;
            this.LabelStaffTypeCaption.Location = new System.Drawing.Point(24, 702);
            this.LabelStaffTypeCaption.Name = "LabelStaffTypeCaption";
            this.LabelStaffTypeCaption.Size = new System.Drawing.Size(156, 38);
            this.LabelStaffTypeCaption.Text = "所属区分：";
            this.LabelStaffTypeCaption.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            //
            // ComboBoxStaffType
            //
            this.ComboBoxStaffType.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.ComboBoxStaffType.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.ComboBoxStaffType.Font = new System.Drawing.Font("メイリオ", 13.5F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(128)));
            this.ComboBoxStaffType.FormattingEnabled = true;
            this.ComboBoxStaffType.Items.AddRange(new object[] {
            "自店スタッフ",
            "応援（ヘルプ）"});
            this.ComboBoxStaffType.Location = new System.Drawing.Point(190, 702);
            this.ComboBoxStaffType.Name = "ComboBoxStaffType";
            this.ComboBoxStaffType.Size = new System.Drawing.Size(184, 38);
            this.ComboBoxStaffType.SelectedIndexChanged += new System.EventHandler(this.ComboBoxStaffType_SelectedIndexChanged);
            //
            // LabelHomeShopCaption
            //
            this.LabelHomeShopCaption.Font = new System.Drawing.Font("メイリオ", 13.5F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(128)));
            this.LabelHomeShopCaption.ForeColor = System.Drawing.Color.WhiteSmoke;
            this.LabelHomeShopCaption.Location = new System.Drawing.Point(378, 702);
            this.LabelHomeShopCaption.Name = "LabelHomeShopCaption";
            this.LabelHomeShopCaption.Size = new System.Drawing.Size(96, 38);
            this.LabelHomeShopCaption.Text = "元店舗:";
            this.LabelHomeShopCaption.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            //
            // TextBoxHomeShop
            //
            this.TextBoxHomeShop.BackColor = System.Drawing.Color.White;
            this.TextBoxHomeShop.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.TextBoxHomeShop.Font = new System.Drawing.Font("メイリオ", 13.5F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(128)));
            this.TextBoxHomeShop.ForeColor = System.Drawing.Color.Black;
            this.TextBoxHomeShop.Location = new System.Drawing.Point(478, 702);
            this.TextBoxHomeShop.MaxLength = 30;
            this.TextBoxHomeShop.Name = "TextBoxHomeShop";
            this.TextBoxHomeShop.Size = new System.Drawing.Size(212, 38);
            this.TextBoxHomeShop.Enter += new System.EventHandler(this.TextBox_Enter);
            this.TextBoxHomeShop.Leave += new System.EventHandler(this.TextBox_Leave);
            //
            // LabelNote
            //
            this.LabelNote.Font = new System.Drawing.Font("メイリオ", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(128)));
            this.LabelNote.ForeColor = System.Drawing.Color.WhiteSmoke;
            this.LabelNote.Location = new System.Drawing.Point(36, 748);
            this.LabelNote.Name = "LabelNote";
            this.LabelNote.Size = new System.Drawing.Size(654, 44);
            this.LabelNote.TabIndex = 24;
            this.LabelNote.Text = "※「*」必須。本名・連絡先は管理画面と税理士資料のみ表示。※「応援（ヘルプ）」設定時は系列店集計の対象になります。";
            //
            // ButtonNew
            //
            this.ButtonNew.BackColor = System.Drawing.Color.DimGray;
            this.ButtonNew.Cursor = System.Windows.Forms.Cursors.Hand;
            this.ButtonNew.FlatAppearance.BorderSize = 0;
            this.ButtonNew.FlatAppearance.MouseDownBackColor = System.Drawing.Color.FromArgb(192, 192, 255);
            this.ButtonNew.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.ButtonNew.Font = new System.Drawing.Font("メイリオ", 16F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(128)));
            this.ButtonNew.ForeColor = System.Drawing.Color.WhiteSmoke;
            this.ButtonNew.Image = ((System.Drawing.Image)(resources.GetObject("ButtonNew.Image")));
            this.ButtonNew.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.ButtonNew.Location = new System.Drawing.Point(36, 798);
            this.ButtonNew.Name = "ButtonNew";
            this.ButtonNew.Padding = new System.Windows.Forms.Padding(24, 0, 16, 0);
            this.ButtonNew.Size = new System.Drawing.Size(316, 68);
            this.ButtonNew.TabIndex = 25;
            this.ButtonNew.Text = "新規作成";
            this.ButtonNew.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            this.ButtonNew.UseVisualStyleBackColor = false;
            this.ButtonNew.Click += new System.EventHandler(this.ButtonNew_Click);
            //
            // ButtonSave
            //
            this.ButtonSave.BackColor = System.Drawing.Color.FromArgb(46, 117, 182);
            this.ButtonSave.Cursor = System.Windows.Forms.Cursors.Hand;
            this.ButtonSave.FlatAppearance.BorderSize = 0;
            this.ButtonSave.FlatAppearance.MouseDownBackColor = System.Drawing.Color.FromArgb(192, 192, 255);
            this.ButtonSave.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.ButtonSave.Font = new System.Drawing.Font("メイリオ", 16F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(128)));
            this.ButtonSave.ForeColor = System.Drawing.Color.WhiteSmoke;
            this.ButtonSave.Image = ((System.Drawing.Image)(resources.GetObject("ButtonSave.Image")));
            this.ButtonSave.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.ButtonSave.Location = new System.Drawing.Point(374, 798);
            this.ButtonSave.Name = "ButtonSave";
            this.ButtonSave.Padding = new System.Windows.Forms.Padding(28, 0, 20, 0);
            this.ButtonSave.Size = new System.Drawing.Size(316, 68);
            this.ButtonSave.TabIndex = 26;
            this.ButtonSave.Text = "登 録";
            this.ButtonSave.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            this.ButtonSave.UseVisualStyleBackColor = false;
            this.ButtonSave.Click += new System.EventHandler(this.ButtonSave_Click);
            //
            // ButtonDelete
            //
            this.ButtonDelete.BackColor = System.Drawing.Color.FromArgb(180, 70, 70);
            this.ButtonDelete.Cursor = System.Windows.Forms.Cursors.Hand;
            this.ButtonDelete.FlatAppearance.BorderSize = 0;
            this.ButtonDelete.FlatAppearance.MouseDownBackColor = System.Drawing.Color.FromArgb(192, 192, 255);
            this.ButtonDelete.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.ButtonDelete.Font = new System.Drawing.Font("メイリオ", 15.75F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(128)));
            this.ButtonDelete.ForeColor = System.Drawing.Color.WhiteSmoke;
            this.ButtonDelete.Image = ((System.Drawing.Image)(resources.GetObject("ButtonDelete.Image")));
            this.ButtonDelete.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.ButtonDelete.Location = new System.Drawing.Point(36, 876);
            this.ButtonDelete.Name = "ButtonDelete";
            this.ButtonDelete.Padding = new System.Windows.Forms.Padding(24, 0, 12, 0);
            this.ButtonDelete.Size = new System.Drawing.Size(316, 68);
            this.ButtonDelete.TabIndex = 27;
            this.ButtonDelete.Text = "退職（削除）";
            this.ButtonDelete.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            this.ButtonDelete.UseVisualStyleBackColor = false;
            this.ButtonDelete.EnabledChanged += new System.EventHandler(this.ActionButton_EnabledChanged);
            this.ButtonDelete.Click += new System.EventHandler(this.ButtonDelete_Click);
            //
            // ButtonRestore
            //
            this.ButtonRestore.BackColor = System.Drawing.Color.FromArgb(56, 138, 96);
            this.ButtonRestore.Cursor = System.Windows.Forms.Cursors.Hand;
            this.ButtonRestore.FlatAppearance.BorderSize = 0;
            this.ButtonRestore.FlatAppearance.MouseDownBackColor = System.Drawing.Color.FromArgb(192, 192, 255);
            this.ButtonRestore.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.ButtonRestore.Font = new System.Drawing.Font("メイリオ", 15.75F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(128)));
            this.ButtonRestore.ForeColor = System.Drawing.Color.WhiteSmoke;
            this.ButtonRestore.Image = ((System.Drawing.Image)(resources.GetObject("ButtonRestore.Image")));
            this.ButtonRestore.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.ButtonRestore.Location = new System.Drawing.Point(374, 876);
            this.ButtonRestore.Name = "ButtonRestore";
            this.ButtonRestore.Padding = new System.Windows.Forms.Padding(28, 0, 20, 0);
            this.ButtonRestore.Size = new System.Drawing.Size(316, 68);
            this.ButtonRestore.TabIndex = 28;
            this.ButtonRestore.Text = "復 元";
            this.ButtonRestore.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            this.ButtonRestore.UseVisualStyleBackColor = false;
            this.ButtonRestore.EnabledChanged += new System.EventHandler(this.ActionButton_EnabledChanged);
            this.ButtonRestore.Click += new System.EventHandler(this.ButtonRestore_Click);
            //
            // ButtonIssueHelpQr
            //
            this.ButtonIssueHelpQr.BackColor = System.Drawing.Color.FromArgb(109, 40, 217);
            this.ButtonIssueHelpQr.Cursor = System.Windows.Forms.Cursors.Hand;
            this.ButtonIssueHelpQr.FlatAppearance.BorderSize = 0;
            this.ButtonIssueHelpQr.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.ButtonIssueHelpQr.Font = new System.Drawing.Font("メイリオ", 13.5F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(128)));
            this.ButtonIssueHelpQr.ForeColor = System.Drawing.Color.White;
            this.ButtonIssueHelpQr.Location = new System.Drawing.Point(36, 954);
            this.ButtonIssueHelpQr.Name = "ButtonIssueHelpQr";
            this.ButtonIssueHelpQr.Size = new System.Drawing.Size(316, 60);
            this.ButtonIssueHelpQr.TabIndex = 29;
            this.ButtonIssueHelpQr.Text = "応援QR発行（貸出）";
            this.ButtonIssueHelpQr.UseVisualStyleBackColor = false;
            this.ButtonIssueHelpQr.Click += new System.EventHandler(this.ButtonIssueHelpQr_Click);
            //
            // ButtonImportHelpQr
            //
            this.ButtonImportHelpQr.BackColor = System.Drawing.Color.FromArgb(15, 118, 110);
            this.ButtonImportHelpQr.Cursor = System.Windows.Forms.Cursors.Hand;
            this.ButtonImportHelpQr.FlatAppearance.BorderSize = 0;
            this.ButtonImportHelpQr.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.ButtonImportHelpQr.Font = new System.Drawing.Font("メイリオ", 13.5F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(128)));
            this.ButtonImportHelpQr.ForeColor = System.Drawing.Color.White;
            this.ButtonImportHelpQr.Location = new System.Drawing.Point(374, 954);
            this.ButtonImportHelpQr.Name = "ButtonImportHelpQr";
            this.ButtonImportHelpQr.Size = new System.Drawing.Size(316, 60);
            this.ButtonImportHelpQr.TabIndex = 30;
            this.ButtonImportHelpQr.Text = "応援QR読込（受入）";
            this.ButtonImportHelpQr.UseVisualStyleBackColor = false;
            this.ButtonImportHelpQr.Click += new System.EventHandler(this.ButtonImportHelpQr_Click);
            //
            // FormStaffMaintenance
            //
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
            this.BackColor = System.Drawing.Color.FromArgb(173, 164, 156);
            this.ClientSize = new System.Drawing.Size(1918, 1278);
            this.ControlBox = false;
            this.Controls.Add(this.PanelDetail);
            this.Controls.Add(this.LabelCount);
            this.Controls.Add(this.DataGridViewStaff);
            this.Controls.Add(this.ButtonClose);
            this.Controls.Add(this.CheckBoxHelpersOnly);
            this.Controls.Add(this.CheckBoxShowDeleted);
            this.Controls.Add(this.ButtonClearSearch);
            this.Controls.Add(this.ButtonSearch);
            this.Controls.Add(this.TextBoxSearch);
            this.Controls.Add(this.LabelSearch);
            this.Controls.Add(this.TitleBar1);
            this.DoubleBuffered = true;
            this.Font = new System.Drawing.Font("メイリオ", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(128)));
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.Name = "FormStaffMaintenance";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.FormStaffMaintenance_FormClosing);
            this.Load += new System.EventHandler(this.FormStaffMaintenance_Load);
            ((System.ComponentModel.ISupportInitialize)(this.DataGridViewStaff)).EndInit();
            this.PanelDetail.ResumeLayout(false);
            this.PanelDetail.PerformLayout();
            this.PanelModeHeader.ResumeLayout(false);
            this.ResumeLayout(false);
            this.PerformLayout();
        }
        #endregion
    }
}
