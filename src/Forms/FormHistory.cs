/*
 * Sales history. The month list holds every yyyyMM.db transaction file in the DB folder, newest
 * first. Choosing a month lists its settled and uncollected slips (deleted ones left out), choosing
 * a slip lists its lines, and the two reissue buttons print the purchase slip or the receipt of the
 * chosen slip from that month's file (the receipt only once an uncollected slip has been paid).
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using ObtaFen.Net.Classes;
using ObtaFen.Net.Controls;

namespace ObtaFen.Net.Forms
{
    /// <summary>
    /// 過去の伝票・領収書の確認と再発行
    /// </summary>
    public class FormHistory : Form
    {
        /// <summary>
        /// Items are plain file names. MonthFile hands the selected one to DataAccess and Print as
        /// the database to use.
        /// </summary>
        private ComboBox _comboBoxMonth;
        private DataGridViewEx _gridInvoice;
        private DataGridViewEx _gridDetail;
        private Label _labelSummary;

        public FormHistory()
        {
            // Controls are built first so the Load handler can fill the month combo.
            BuildUi();
            Functions.RoundedCornersForm(this);
            // The yyyyMM names have equal length, so a descending string sort puts the newest
            // month first.
            Load += (s, e) =>
            {
                // 新しい月から並べる
                foreach (var file in Functions.GetDatabasesFileList().Select(Path.GetFileName).OrderByDescending(f => f))
                    _comboBoxMonth.Items.Add(file);
                // Setting the index fires SelectedIndexChanged, which loads the newest month's
                // slips. With no files, both grids stay empty.
                if (_comboBoxMonth.Items.Count > 0) _comboBoxMonth.SelectedIndex = 0;
            };
        }

        /// <summary>選択中の月のファイル名（yyyyMM.db）</summary>
        private string MonthFile => _comboBoxMonth.SelectedItem?.ToString() ?? string.Empty;

        /// <summary>選択中の伝票番号</summary>
        private string SelectedInvoice => _gridInvoice.CurrentRow?.Cells["伝票No"].Value?.ToString() ?? string.Empty;

        private void BuildUi()
        {
            AutoScaleMode = AutoScaleMode.None;
            BackColor = Color.FromArgb(181, 195, 187);
            ClientSize = new Size(1600, 960);
            FormBorderStyle = FormBorderStyle.None;
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterParent;
            Font = new Font("メイリオ", 12F);

            Controls.Add(FormAccountsReceivable.CreateTitle("  会計履歴（過去の伝票・領収書の確認と再発行）"));
            Controls.Add(new Label { Location = new Point(24, 70), Size = new Size(110, 40), Text = "対象月：", TextAlign = ContentAlignment.MiddleLeft });
            _comboBoxMonth = new ComboBox { Location = new Point(134, 72), Size = new Size(220, 40), DropDownStyle = ComboBoxStyle.DropDownList, Font = new Font("メイリオ", 14F) };
            _comboBoxMonth.SelectedIndexChanged += (s, e) => LoadInvoices();
            _labelSummary = new Label { Location = new Point(380, 70), Size = new Size(1190, 40), TextAlign = ContentAlignment.MiddleLeft, Font = new Font("メイリオ", 13F, FontStyle.Bold) };

            _gridInvoice = FormAccountsReceivable.CreateGrid(new Point(24, 124), new Size(1000, 720));
            // This also fires while LoadInvoices rebinds the grid, so the details follow the
            // current slip.
            _gridInvoice.SelectionChanged += (s, e) => LoadDetails();
            _gridDetail = FormAccountsReceivable.CreateGrid(new Point(1040, 124), new Size(536, 720));

            var buttonSlip = FormAccountsReceivable.CreateButton("お買上票再発行", new Point(24, 862), Color.FromArgb(46, 117, 182));
            // The slip is printed from the selected month's file. The click does nothing when no
            // slip row is current.
            buttonSlip.Click += (s, e) => { if (SelectedInvoice.Length > 0) Print.CreatePurchaseSlip(SelectedInvoice, MonthFile); };
            var buttonReceipt = FormAccountsReceivable.CreateButton("領収書再発行", new Point(304, 862), Color.FromArgb(46, 117, 182));
            // Only the exact state "未収金" is refused, so "未収金(入金済)" slips still get a receipt.
            buttonReceipt.Click += (s, e) =>
            {
                if (SelectedInvoice.Length == 0) return;
                // 入金消込の前（状態が未収金）の伝票には領収書を出さない
                if (_gridInvoice.CurrentRow.Cells["状態"].Value?.ToString() == "未収金") FormMessageBox.Show("未収金の伝票には領収書を発行できません。\n入金消込の後に再発行してください。", MessageBoxIcon.Warning);
                else Print.CreateReceipt(SelectedInvoice, FormAccounting.mode.Private, false, MonthFile);
            };
            var buttonClose = FormAccountsReceivable.CreateButton("閉じる", new Point(1316, 862), Color.DimGray);
            buttonClose.Click += (s, e) => Close();
            Controls.AddRange(new Control[] { _comboBoxMonth, _labelSummary, _gridInvoice, _gridDetail, buttonSlip, buttonReceipt, buttonClose });
        }

        /// <summary>
        /// 選択月の会計済・未収金伝票を表示する
        /// </summary>
        private void LoadInvoices()
        {
            // The state is 未収金 when a slip is uncollected and not accounted, 未収金(入金済) when it is
            // uncollected and accounted, and 会計済 otherwise. Only non-deleted slips that are
            // accounted or uncollected are listed.
            DataTable dt = DataAccess.Select(
                @"SELECT INVOICE_ID AS 伝票No, VISIT_TIME AS 来店, SEAT_TEXT AS 席, CUSTOMER_NAME AS お客様, PEOPLE_COUNT AS 人数,
                         CASE WHEN UNCOLLECTED = 1 AND ACCOUNTED = 0 THEN '未収金' WHEN UNCOLLECTED = 1 THEN '未収金(入金済)' ELSE '会計済' END AS 状態,
                         PAYMENT_TYPE AS 支払, TOTAL_AMOUNT AS 金額
                  FROM T_INVOICE WHERE DELETE_FLG = 0 AND (ACCOUNTED = 1 OR UNCOLLECTED = 1) ORDER BY INVOICE_ID DESC", MonthFile);
            _gridInvoice.DataSource = dt;
            _labelSummary.Text = dt.Rows.Count + " 件　合計 " + dt.AsEnumerable().Sum(r => r["金額"].ToString().ToInt32()).ToString("C0");
            // The C0 format goes on the column only when the query returned it.
            if (dt.Columns.Contains("金額")) _gridInvoice.Columns["金額"].DefaultCellStyle.Format = "C0";
            // Called directly so the detail grid matches the new month even when rebinding raises
            // no SelectionChanged.
            LoadDetails();
        }

        /// <summary>
        /// 選択伝票の明細を表示する
        /// </summary>
        private void LoadDetails()
        {
            // Lines with CATEGORY_ID -1 and deleted lines are left out. The query runs against the
            // selected month's file, using the current slip number as a parameter.
            _gridDetail.DataSource = DataAccess.Select(
                "SELECT ITEM_NAME AS 品名, NOW_AMOUNT AS 数量, TOTAL_AMOUNT AS 金額 FROM T_DETAIL WHERE INVOICE_ID = @INVOICE_ID AND CATEGORY_ID <> -1 AND DELETE_FLG = 0 ORDER BY DETAIL_NO",
                new List<System.Data.SQLite.SQLiteParameter> { DataAccess.CreateParameter("@INVOICE_ID", SelectedInvoice) }, MonthFile);
            // The amount column gets the same currency format as the slip list.
            if (_gridDetail.Columns.Contains("金額")) _gridDetail.Columns["金額"].DefaultCellStyle.Format = "C0";
        }
    }
}
