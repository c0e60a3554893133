/*
 * Runs the checkout dialog: the constructor binds payment types, staff and shop settings from the
 * database, and the Shown handler shows the invoice number, computes the estimate with CalcTotal
 * and fills the receipt-count list. CalcTotal keeps the running amount in the private total field,
 * along with servicePrice and hourlyRate. ReCalcTotal and CalcCardFee adjust that shared state
 * when the payment type or an option checkbox changes, and each writes its result to LabelAmount.
 * ButtonAccounting_Click copies the controls and the last calculated amounts into the public
 * properties and closes with OK, so the caller reads those properties after ShowDialog returns.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SQLite;
using System.Windows.Forms;

using ObtaFen.Net.Classes;
using ObtaFen.Net.Classes.Controls;

namespace ObtaFen.Net.Forms
{
    public partial class FormAccounting : Form
    {
        /// <summary>
        /// Receipt addressee choice, set from the three address radio buttons and returned through
        /// Address.
        /// </summary>
        public enum mode { Private, Company, None }

        /// <summary>
        /// Initialize runs here, before the caller can set InvoiceNumber, so it binds only
        /// invoice-independent lists and settings; everything that depends on the invoice waits for
        /// the Shown event.
        /// </summary>
        public FormAccounting()
        {
            InitializeComponent();

            // 角丸フォーム設定
            Functions.RoundedCornersForm(this);

            // Setting Checked or DataSource inside Initialize can raise the change handlers, which
            // then run ReCalcTotal on a total that is still zero; CalcTotal in the Shown handler
            // later overwrites that result.
            Initialize();
        }

        /// <summary>
        /// Must be set before the form is shown, because the Shown handler and CalcTotal query the
        /// detail and invoice tables with it.
        /// </summary>
        public string InvoiceNumber { get; set; } = string.Empty;

        /// <summary>
        /// Takes precedence over the invoice's PEOPLE_COUNT in CalcTotal; a value of zero or less
        /// makes CalcTotal read the count from the database instead.
        /// </summary>
        public int HeadCount { get; set; }
        /// <summary>
        /// StaffID through TotalAmount are outputs only, written by ButtonAccounting_Click when the
        /// user confirms.
        /// </summary>
        public int StaffID { get; set; }
        public string StaffName { get; set; }
        public int PaymentTypeID { get; set; }
        public string PaymentType { get; set; }
        public int TotalAmount { get; set; }

        public mode Address { get; set; } = mode.None;

        /// <summary>
        /// Stays 1 unless the split option is on, in which case it holds the number picked in
        /// ComboBoxSheets.
        /// </summary>
        public int DivisionsCount { get; set; } = 1;

        /// <summary>
        /// Receives the private subID on confirm; CalcTotal resets that field to 0 and no other
        /// code in this class changes it.
        /// </summary>
        public int SubID { get; set; } = 1;

        /// <summary>
        /// The default of 1 is replaced on confirm by the summed non-service time-based charge from
        /// CalcTotal.
        /// </summary>
        public int HourlyRate { get; set; } = 1;

        /// <summary>
        /// Rebuilt on every CalcTotal run and holds one helper result for each category 94 row that
        /// had no stored amount.
        /// </summary>
        public List<HourlyRateCalcResult> CalculatedHourlyRates { get; set; } = new List<HourlyRateCalcResult>();

        public bool CardPaymentFeeOutputTypeFlg { get; set; }

        public bool ExclusionCardFeeFlg { get; set; }

        /// <summary>
        /// These four receive the amounts and percentages left by the most recent CalcTotal,
        /// ReCalcTotal or CalcCardFee call.
        /// </summary>
        public int ServicePrice { get; set; }
        public int CardPaymentFee { get; set; }
        public int ServicePricePercent { get; set; }
        public int CardPaymentFeePercent { get; set; }

        /// <summary>
        /// 時間料金にサービス料セット判断フラグ
        /// </summary>
        public bool IncludeHourlyRateInServicePriceFlg { get; set; }

        //------------------------------------------------------------------------------

        #region イベント

        private void FormAccounting_Shown(object sender, EventArgs e)
        {
            // 請求番号
            LabelInvoiceNumber.Text = InvoiceNumber;

            // 概算金額計算
            CalcTotal();

            // 金種　初期表示
            ComboBoxPaymentType.SelectedIndex = 0;

            // 人数　領収書枚数表示設定
            int peopleCount = DataAccess.SelectOne(
                "SELECT PEOPLE_COUNT FROM T_INVOICE WHERE INVOICE_ID = @INVOICE_ID",
                new List<SQLiteParameter>
                {
                    DataAccess.CreateParameter("@INVOICE_ID", InvoiceNumber), // 請求Ｎｏ
                },
                CommonProperties.CurrentDatabase).ToInt32();

            // 枚数が１以下の場合、分割しない固定とする
            if (peopleCount <= 1)
            {
                // With a single guest a split is impossible, so the whole split panel is locked
                // and ComboBoxSheets stays unfilled. A count of 0, or a missing invoice row, is
                // read as one guest, as Print and InsideDetail read it.
                PanelExDivision.Enabled = false;
            }
            else
            {
                // 枚数リストに、１枚を除いた生成
                ComboBoxSheets.Items.Clear();
                // Offers counts from 2 up to the guest count; for example, 4 people gives the
                // items "2", "3" and "4", and index 0 preselects 2.
                for (int i = 2; i <= peopleCount; i++)
                {
                    ComboBoxSheets.Items.Add(i.ToString());
                }

                // 初期表示
                ComboBoxSheets.SelectedIndex = 0;
            }
        }

        /// <summary>
        /// Reads every choice at confirmation time rather than relying only on the change handlers,
        /// so the returned properties match what is on screen.
        /// </summary>
        private void ButtonAccounting_Click(object sender, EventArgs e)
        {
            // 会計担当
            StaffID = ComboBoxStaff.SelectedValue == null ? 0 : ComboBoxStaff.SelectedValue.ToString().ToInt32();
            // GetItemText returns the NAME display text of the bound row, using the display member
            // set in Initialize.
            StaffName = ComboBoxStaff.GetItemText(ComboBoxStaff.SelectedItem);

            // 決済方法
            PaymentTypeID = ComboBoxPaymentType.SelectedValue == null ? 1 : ComboBoxPaymentType.SelectedValue.ToString().ToInt32();
            PaymentType = ComboBoxPaymentType.GetItemText(ComboBoxPaymentType.SelectedItem);

            // 概算金額
            TotalAmount = LabelAmount.Text.ToInt32();

            // 領収書分割枚数
            DivisionsCount = 1;

            // カードパス有無
            CardPaymentFeeOutputTypeFlg = CheckBoxEx_PaymentFeeOption.Checked;

            // サービス料に時間料金が含まれるかのフラグ
            IncludeHourlyRateInServicePriceFlg = CheckBoxEx_HourlyRateOption.Checked;

            // カード手数料を除外するか
            ExclusionCardFeeFlg = CheckBoxExExclusion.Checked;

            // 会計必須項目
            SubID = subID;
            // These copy private fields, so the caller receives whatever the last calculation step
            // left in them.
            HourlyRate = hourlyRate;

            ServicePrice = servicePrice;
            CardPaymentFee = cardPaymentFee;

            ServicePricePercent = servicePricePercent;
            CardPaymentFeePercent = cardPaymentFeePercent;

            // 宛名
            Address = mode.None;
            // Rebuilt from the radios, overriding any value left by the CheckedChanged handlers.
            if (RadioButtonEx_Private.Checked)
            {
                Address = mode.Private;
            }
            else if (RadioButtonEx_Company.Checked)
            {
                Address = mode.Company;
            }

            // 領収書分割「分割する」時、枚数の更新
            if (RadioButtonEx_DivisionOn.Checked)
            {
                // Only reached when the split option is on, which requires more than one guest, so
                // the sheets list holds numeric text from 2 upward.
                DivisionsCount = ComboBoxSheets.GetItemText(ComboBoxSheets.SelectedItem).ToInt32();
            }

            // ダイアログ結果
            DialogResult = DialogResult.OK;
        }

        private void ButtonCancel_Click(object sender, EventArgs e)
        {
            // Assigning DialogResult closes a modal form, so no explicit Close is needed.
            DialogResult = DialogResult.Cancel;
        }

        /// <summary>
        /// CheckedChanged fires both for the button being cleared and for the one being set, so
        /// each handler acts only when its own button becomes checked.
        /// </summary>
        private void RadioButtonEx_Private_CheckedChanged(object sender, EventArgs e)
        {
            if (RadioButtonEx_Private.Checked)
                Address = mode.Private;
        }

        private void RadioButtonEx_Company_CheckedChanged(object sender, EventArgs e)
        {
            if (RadioButtonEx_Company.Checked)
                Address = mode.Company;
        }

        private void RadioButtonEx_None_CheckedChanged(object sender, EventArgs e)
        {
            if (RadioButtonEx_None.Checked)
                Address = mode.None;
        }

        /// <summary>
        /// Only DivisionOn is wired, but in a radio pair it fires whenever either button changes;
        /// splitting enables the sheet count and locks the addressee panel, and not splitting does
        /// the reverse.
        /// </summary>
        private void RadioButtonEx_DivisionOn_CheckedChanged(object sender, EventArgs e)
        {
            PanelDivision.Enabled = RadioButtonEx_DivisionOn.Checked;
            PanelExAddress.Enabled = RadioButtonEx_DivisionOff.Checked;
        }

        private void ComboBoxPaymentType_SelectedValueChanged(object sender, EventArgs e)
        {
            // The card branch compares the displayed name text, so the fee applies only to a
            // payment row named exactly クレジットカード.
            if (ComboBoxPaymentType.Text.Equals("クレジットカード"))
            {
                // カード手数料を除外しない場合のみ、再計算
                if (!CheckBoxExExclusion.Checked)
                {
                    // Adds the fee on top of the amount already in LabelAmount, which comes from
                    // the last service-charge calculation.
                    CalcCardFee();
                }
            }
            else
            {
                // Rewrites LabelAmount from total, which never contains the card fee, so switching
                // away from card drops the fee from the display.
                ReCalcTotal();
            }
        }

        private void CheckBoxExExclusion_CheckedChanged(object sender, EventArgs e)
        {
            // Checking the box recomputes from total, removing the fee; clearing it adds the fee
            // back only while card payment is selected.
            if (CheckBoxExExclusion.Checked)
            {
                ReCalcTotal();
            }
            else
            {
                // カード決済の計算
                if (ComboBoxPaymentType.Text.Equals("クレジットカード"))
                {
                    CalcCardFee();
                }
            }
        }

        /// <summary>
        /// 時間料金にサービス料セット時の動作制御（ここで、再計算）
        /// </summary>
        private void CheckBoxEx_HourlyRateOption_CheckedChanged(object sender, EventArgs e)
        {
            // The service-charge base depends on this box, so service is recomputed first and the
            // card fee is then applied to the new amount.
            ReCalcTotal();

            // カード決済の計算（手数料を除外する場合は加算しない）
            if (ComboBoxPaymentType.Text.Equals("クレジットカード") && !CheckBoxExExclusion.Checked)
            {
                CalcCardFee();
            }
        }

        #endregion

        #region private メソッド

        /// <summary>
        /// 初期化
        /// </summary>
        private void Initialize()
        {
            {
                // 支払方法設定
                DataTable dataSource = DataAccess.Select("SELECT * FROM M_PAYMENT ORDER BY ID", "");
                // If the query returns no rows, possibly with no columns, a single fallback row
                // with ID 1 is built so the combo always has a selectable item and the bound
                // members exist.
                if (dataSource.Rows.Count == 0)
                {
                    if (!dataSource.Columns.Contains("ID")) dataSource.Columns.Add("ID", typeof(long));
                    if (!dataSource.Columns.Contains("NAME")) dataSource.Columns.Add("NAME", typeof(string));
                    dataSource.Rows.Add(new object[] { 1L, "現金" });
                }

                ComboBoxPaymentType.DisplayMember = "NAME";
                ComboBoxPaymentType.ValueMember = "ID";
                ComboBoxPaymentType.DataSource = dataSource;

                // The Count check avoids setting SelectedIndex on an empty list.
                if (ComboBoxPaymentType.Items.Count > 0)
                    ComboBoxPaymentType.SelectedIndex = 0;
            }

            {
                // 担当者設定
                DataTable dataSource = DataAccess.Select("SELECT * FROM M_STAFF WHERE DELETE_FLG = 0 ORDER BY ID", "");
                // The same fallback as for payment types, but with ID 0, which matches the StaffID
                // value ButtonAccounting_Click uses when nothing is selected.
                if (dataSource.Rows.Count == 0)
                {
                    if (!dataSource.Columns.Contains("ID")) dataSource.Columns.Add("ID", typeof(long));
                    if (!dataSource.Columns.Contains("NAME")) dataSource.Columns.Add("NAME", typeof(string));

                    DataRow row = dataSource.NewRow();
                    row["ID"] = 0L;
                    row["NAME"] = "担当者未登録";
                    dataSource.Rows.Add(row);
                }

                ComboBoxStaff.DisplayMember = "NAME";
                ComboBoxStaff.ValueMember = "ID";
                ComboBoxStaff.DataSource = dataSource;

                if (ComboBoxStaff.Items.Count > 0)
                    ComboBoxStaff.SelectedIndex = 0;
            }

            {
                // 決済関係を取得
                DataTable dataTable = DataAccess.Select("SELECT * FROM M_SHOP_SETTING WHERE ID BETWEEN 91 AND 95 ORDER BY ID", "");

                // 時間レンジ料金の有/無
                CheckBoxEx_HourlyRateOption.Enabled = (dataTable.Rows.Count > 2 && dataTable.Rows[2]["USE"].ToString().ToInt32().Equals(1));
                // Rows are addressed by their position in ID order, so index 2 is the third row
                // returned and equals setting 93 only when 91 and 92 both exist; the Count checks
                // keep short results from throwing.
                if (CheckBoxEx_HourlyRateOption.Enabled)
                {
                    CheckBoxEx_HourlyRateOption.Checked = (dataTable.Rows.Count > 3 && dataTable.Rows[3]["CONDITIONS"].ToString().ToInt32().Equals(1));
                }
                else
                {
                    // ロジック制御がFalseの場合は、時間レンジ料金は計算対象
                    CheckBoxEx_HourlyRateOption.Checked = false;
                }

                // サービス料表示の有無
                CheckBoxEx_PaymentFeeOption.Enabled = (dataTable.Rows.Count > 4 && dataTable.Rows[4]["CONDITIONS"].ToString().ToInt32().Equals(1));

                // カード決済手数料有無
                CheckBoxExExclusion.Enabled = (dataTable.Rows.Count > 4 && dataTable.Rows[4]["USE"].ToString().ToInt32().Equals(1));
                // LabelRate is only refreshed when the exclusion option is available, otherwise it
                // keeps its designer text "0".
                if (CheckBoxExExclusion.Enabled)
                {
                    // レートの設定
                    LabelRate.Text =
                        DataAccess.SelectOne("SELECT PRICE FROM M_SYSTEM_FEE WHERE FEE_TYPE_ID = 95 AND FEE_SUB_ID = 1", "");
                }
            }
        }

        //------------------------------------------------------------------------------

        private int servicePricePercent;
        /// <summary>
        /// The fields below are state shared by CalcTotal, ReCalcTotal, CalcCardFee and the confirm
        /// handler.
        /// </summary>
        private int cardPaymentFeePercent;
        private int subID = 1;
        private int hourlyRate;
        /// <summary>
        /// Remembered so ReCalcTotal can subtract the previous service charge before computing a
        /// new one.
        /// </summary>
        private int servicePrice;
        private int cardPaymentFee;
        /// <summary>
        /// Holds the unformatted estimate including service charge but never the card fee, which
        /// exists only in LabelAmount.
        /// </summary>
        private double total;

        // 概算金額
        private void CalcTotal()
        {
            // 請求情報取得
            DataTable dataTable = DataAccess.Select(
                "SELECT * FROM T_DETAIL WHERE INVOICE_ID = @INVOICE_ID ORDER BY DETAIL_NO",
                new List<SQLiteParameter>
                {
                    DataAccess.CreateParameter("@INVOICE_ID", InvoiceNumber), // 請求Ｎｏ
                },
                CommonProperties.CurrentDatabase);

            // 金額計算
            object amount = dataTable.Compute("SUM(TOTAL_AMOUNT)", "DELETE_FLG = 0 AND SERVICE_FLG = 0 AND CATEGORY_ID <> 94");
            // Compute returns DBNull when no row passes the filter, for example an invoice with
            // only time-based lines, so the sum falls back to 0.
            double totalAmount = DBNull.Value.Equals(amount) ? 0 : Convert.ToDouble(amount);

            // The guest count is only passed to HourlyRateHelper; Math.Max below keeps it at least
            // 1 even if the invoice row has 0 or is missing.
            int peopleCount = this.HeadCount;
            if (peopleCount <= 0)
            {
                peopleCount = DataAccess.SelectOne(
                    "SELECT PEOPLE_COUNT FROM T_INVOICE WHERE INVOICE_ID = @INVOICE_ID",
                    new List<SQLiteParameter>
                    {
                        DataAccess.CreateParameter("@INVOICE_ID", InvoiceNumber), // 請求Ｎｏ
                    },
                    CommonProperties.CurrentDatabase).ToInt32();
            }
            // 計算用人数を 1 で底支え
            peopleCount = Math.Max(1, peopleCount);

            // These are reset so that repeated calls never double-count the time-based charges.
            subID = 0;
            hourlyRate = 0;
            this.CalculatedHourlyRates = new List<HourlyRateCalcResult>();

            // One timestamp is used for all rows so every time-based line is priced against the
            // same settlement moment.
            var settlementTime = DateTime.Now;

            // 時間料金計算（カテゴリコード=94のみ）
            foreach (DataRow row in dataTable.Rows)
            {
                // Only live category 94 rows count here; the Compute filter above excludes them,
                // so no line is counted twice.
                if (row["CATEGORY_ID"].ToString().ToInt32().Equals(94) &&
                    row["DELETE_FLG"].ToString().ToInt32().Equals(0))
                {
                    bool isService = (row["SERVICE_FLG"].ToString().ToInt32().Equals(1));
                    int hourlyRateAmount = (row["TOTAL_AMOUNT"] == DBNull.Value) ? 0 : row["TOTAL_AMOUNT"].ToString().ToInt32();
                    // A stored positive amount wins over recalculation, and such rows are not
                    // added to CalculatedHourlyRates.
                    if (hourlyRateAmount > 0)
                    {
                        // 金額が登録済みの場合はその値を採用（サービス扱いは除く）
                        if (!isService)
                        {
                            hourlyRate += hourlyRateAmount;
                        }
                        continue;
                    }

                    // Rows without a stored amount are priced by the helper; its IsService result,
                    // not the row flag, decides whether the charge is added.
                    var calcResult = HourlyRateHelper.Calculate(this.InvoiceNumber, peopleCount, row, settlementTime);
                    this.CalculatedHourlyRates.Add(calcResult);

                    // サービス扱いでない場合のみ加算
                    if (!calcResult.IsService)
                    {
                        hourlyRate += calcResult.TotalAmount;
                    }
                }
            }

            // 概算金額
            total = totalAmount + hourlyRate;

            // サービス
            servicePrice = 0;
            servicePricePercent = 0;

            // Worked example: items 10,000, time charge 2,000, rate 10. If the box is unchecked
            // the base is 12,000, the service charge is 1,200 and the total is 13,200; if checked,
            // the base is 10,000, the service charge is 1,000 and the total is 13,000. The int
            // cast truncates fractions toward zero.
            if (DataAccess.SelectOne("SELECT USE FROM M_SHOP_SETTING WHERE ID = 93", "").ToInt32().Equals(1))
            {
                // パーセント表記格納
                servicePricePercent =
                    DataAccess.SelectOne("SELECT PRICE FROM M_SYSTEM_FEE WHERE FEE_TYPE_ID = 93 AND FEE_SUB_ID = 1", "")
                        .ToInt32();

                // サービス料対象額（時間料金を除外する場合は差し引く）
                double servicePriceTargetAmount =
                    CheckBoxEx_HourlyRateOption.Checked
                        ? Math.Max(0, total - hourlyRate)
                        : total;

                // サービス料金表記格納
                servicePrice = (int)(servicePriceTargetAmount * (1d + servicePricePercent / 100d) - servicePriceTargetAmount);

                // 金額の計算
                total += servicePrice;
            }

            // 概算金額
            LabelAmount.Text = total.ToString("N0");
        }

        //------------------------------------------------------------------------------

        // 概算金額
        private void ReCalcTotal()
        {
            // 概算金額の再計算（カード決済手数料は含まない状態に戻す）
            total -= servicePrice;
            cardPaymentFee = 0;

            // サービス
            servicePrice = 0;

            // Because the previous service charge was removed above, total again equals items plus
            // time charge, and the same formula as in CalcTotal rebuilds it; the percentage is
            // reread each time.
            if (DataAccess.SelectOne("SELECT USE FROM M_SHOP_SETTING WHERE ID = 93", "").ToInt32().Equals(1))
            {
                // パーセント表記格納
                servicePricePercent =
                    DataAccess.SelectOne("SELECT PRICE FROM M_SYSTEM_FEE WHERE FEE_TYPE_ID = 93 AND FEE_SUB_ID = 1", "")
                        .ToInt32();

                // サービス料対象額（時間料金を除外する場合は差し引く）
                double servicePriceTargetAmount =
                    CheckBoxEx_HourlyRateOption.Checked
                        ? Math.Max(0, total - hourlyRate)
                        : total;

                // サービス料金表記格納
                servicePrice = (int)(servicePriceTargetAmount * (1d + servicePricePercent / 100d) - servicePriceTargetAmount);

                // 金額の計算
                total += servicePrice;
            }

            // 概算金額
            LabelAmount.Text = total.ToString("N0");
        }

        //------------------------------------------------------------------------------

        // カード決済手数料の計算
        private void CalcCardFee()
        {
            // 手数料
            cardPaymentFeePercent = 0;
            // Both fee fields are cleared first, so when setting 95 is off the label is rewritten
            // unchanged and the returned fee is 0.
            cardPaymentFee = 0;

            // Worked example: LabelAmount 13,200 with rate 3 gives 13,200 × 1.03 − 13,200 = 396,
            // and the label becomes 13,596; total is left untouched.
            if (DataAccess.SelectOne("SELECT USE FROM M_SHOP_SETTING WHERE ID = 95", "").ToInt32().Equals(1))
            {
                // パーセント表記格納
                cardPaymentFeePercent =
                    DataAccess.SelectOne("SELECT PRICE FROM M_SYSTEM_FEE WHERE FEE_TYPE_ID = 95 AND FEE_SUB_ID = 1", "")
                        .ToInt32();

                // カード決済手数料表記格納
                cardPaymentFee = (int)(LabelAmount.Text.ToInt32() * (1d + cardPaymentFeePercent / 100d) - LabelAmount.Text.ToInt32());
            }

            // 概算金額
            LabelAmount.Text = (LabelAmount.Text.ToInt32() + cardPaymentFee).ToString("N0");
        }

        #endregion
    }
}
