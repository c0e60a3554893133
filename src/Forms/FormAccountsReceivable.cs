/*
 * Receivables. Lists the open uncollected slips (UNCOLLECTED = 1, ACCOUNTED = 0, DELETE_FLG = 0)
 * of every monthly transaction file. 入金消込 records the payment on the chosen slip: ACCOUNTED = 1
 * with the payment type and time, while UNCOLLECTED stays 1 so that the day it was left open still
 * reports it as uncollected. The collected slip stays in the history, where its receipt is issued.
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
    /// 掛売・未精算の伝票を確認して入金消込
    /// </summary>
    public class FormAccountsReceivable : Form
    {
        private DataGridViewEx _gridInvoice;
        private ComboBox _comboBoxPayment;
        private Label _labelSummary;

        /// <summary>
        /// The payment types and the slip list are loaded in Load, after the controls exist.
        /// </summary>
        public FormAccountsReceivable()
        {
            BuildUi();
            Functions.RoundedCornersForm(this);
            Load += (s, e) =>
            {
                DataTable payment = DataAccess.Select("SELECT ID, NAME FROM M_PAYMENT ORDER BY ID", "");
                // When M_PAYMENT returns no rows, a single 現金 entry with ID 1 is added so the
                // combo always has a choice. The columns are added first in case the empty result
                // lacks them. ID 1 is also what Collect treats as cash.
                if (payment.Rows.Count == 0)
                {
                    if (!payment.Columns.Contains("ID")) payment.Columns.Add("ID", typeof(long));
                    if (!payment.Columns.Contains("NAME")) payment.Columns.Add("NAME", typeof(string));
                    payment.Rows.Add(1L, "現金");
                }
                // DisplayMember and ValueMember are set before DataSource, so the binding uses the
                // name and ID columns from the start.
                _comboBoxPayment.DisplayMember = "NAME";
                _comboBoxPayment.ValueMember = "ID";
                _comboBoxPayment.DataSource = payment;
                LoadInvoices();
            };
        }

        private void BuildUi()
        {
            AutoScaleMode = AutoScaleMode.None;
            BackColor = Color.FromArgb(181, 195, 187);
            ClientSize = new Size(1400, 900);
            FormBorderStyle = FormBorderStyle.None;
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterParent;
            Font = new Font("メイリオ", 12F);

            Controls.Add(CreateTitle("  未収金（掛売・未精算伝票の入金消込）"));
            _labelSummary = new Label { Location = new Point(24, 66), Size = new Size(1350, 40), TextAlign = ContentAlignment.MiddleLeft, Font = new Font("メイリオ", 13F, FontStyle.Bold) };
            _gridInvoice = CreateGrid(new Point(24, 112), new Size(1352, 660));
            Controls.Add(new Label { Location = new Point(24, 802), Size = new Size(130, 40), Text = "支払方法：", TextAlign = ContentAlignment.MiddleLeft });
            _comboBoxPayment = new ComboBox { Location = new Point(154, 800), Size = new Size(260, 40), DropDownStyle = ComboBoxStyle.DropDownList, Font = new Font("メイリオ", 14F) };

            var buttonCollect = CreateButton("入金消込", new Point(440, 792), Color.FromArgb(46, 117, 182));
            buttonCollect.Click += ButtonCollect_Click;
            var buttonClose = CreateButton("閉じる", new Point(1116, 792), Color.DimGray);
            buttonClose.Click += (s, e) => Close();
            Controls.AddRange(new Control[] { _labelSummary, _gridInvoice, _comboBoxPayment, buttonCollect, buttonClose });
        }

        private void LoadInvoices()
        {
            DataTable dt = LoadOpenReceivables();
            _gridInvoice.DataSource = dt;
            // A table with no rows gives 0 件 and a total of 0.
            _labelSummary.Text = "未収金 " + dt.Rows.Count + " 件　残高合計 " + dt.AsEnumerable().Sum(r => r["金額"].ToString().ToInt32()).ToString("C0");
            // When no month file produced columns, the table has no DB column. The column styling
            // is then skipped because the grid has no such columns to look up.
            if (!dt.Columns.Contains("DB")) return;
            _gridInvoice.Columns["DB"].Visible = false;
            _gridInvoice.Columns["金額"].DefaultCellStyle.Format = "C0";
        }

        private void ButtonCollect_Click(object sender, EventArgs e)
        {
            if (_gridInvoice.CurrentRow == null) return;
            // The hidden DB column holds the month file the row came from, so the payment is
            // written to that file.
            string db = _gridInvoice.CurrentRow.Cells["DB"].Value.ToString();
            string invoice = _gridInvoice.CurrentRow.Cells["伝票No"].Value.ToString();
            string paymentType = _comboBoxPayment.GetItemText(_comboBoxPayment.SelectedItem);
            if (FormMessageBox.Show("伝票No." + invoice + " を「" + paymentType + "」で入金済にします。\nよろしいですか？", MessageBoxIcon.Question) != DialogResult.Yes) return;

            // A null selected value falls back to ID 1. When Collect reports false, no
            // confirmation is shown; the list is reloaded either way.
            if (Collect(db, invoice, _comboBoxPayment.SelectedValue?.ToString().ToInt32() ?? 1, paymentType))
                FormMessageBox.Show("入金を登録しました。\n領収書は会計履歴から発行できます。", MessageBoxIcon.Information);
            // Reloading drops the collected slip, since ACCOUNTED is now 1 and no longer matches
            // the open-receivables filter.
            LoadInvoices();
        }

        /// <summary>
        /// 全ての月の未回収の未収金伝票（DB 列に月のファイル名）
        /// </summary>
        public static DataTable LoadOpenReceivables()
        {
            DataTable result = null;
            // Month files are visited in file-name order, so rows are grouped by month in that
            // order and by invoice ID within each month.
            foreach (string db in Functions.GetDatabasesFileList().Select(Path.GetFileName).OrderBy(f => f))
            {
                DataTable dt = DataAccess.Select(
                    @"SELECT INVOICE_ID AS 伝票No, VISIT_TIME AS 来店, SEAT_TEXT AS 席, CUSTOMER_NAME AS お客様, CUSTOMER_TEL AS 電話, TOTAL_AMOUNT AS 金額
                      FROM T_INVOICE WHERE UNCOLLECTED = 1 AND ACCOUNTED = 0 AND DELETE_FLG = 0 ORDER BY INVOICE_ID", db);
                // A month whose result has no columns is skipped, so only tables with the selected
                // columns are merged.
                if (dt.Columns.Count == 0) continue;
                // Each row is stamped with its source file name so a later Collect can update the
                // right file.
                dt.Columns.Add("DB", typeof(string));
                foreach (DataRow row in dt.Rows) row["DB"] = db;
                // The first month's table becomes the result, and later months are merged into it
                // by column name.
                if (result == null) result = dt;
                else result.Merge(dt);
            }
            return result ?? new DataTable();
        }

        /// <summary>
        /// 未収金伝票の入金消込（UNCOLLECTED は 1 のまま残し、発生日の未収金として集計される）
        /// </summary>
        public static bool Collect(string dbName, string invoiceId, int paymentTypeId, string paymentType)
        {
            // The WHERE clause repeats the open conditions, so a slip that is already collected,
            // no longer uncollected or deleted is left unchanged.
            return DataAccess.Execute(
                @"UPDATE T_INVOICE SET ACCOUNTED = 1, PAYMENT_TYPE_ID = @PAYMENT_TYPE_ID, PAYMENT_TYPE = @PAYMENT_TYPE, USE_CARD_PAYMENT = @USE_CARD_PAYMENT, UPDATE_TIME = @UPDATE_TIME
                  WHERE INVOICE_ID = @INVOICE_ID AND UNCOLLECTED = 1 AND ACCOUNTED = 0 AND DELETE_FLG = 0",
                new List<System.Data.SQLite.SQLiteParameter>
                {
                    DataAccess.CreateParameter("@PAYMENT_TYPE_ID", paymentTypeId),
                    DataAccess.CreateParameter("@PAYMENT_TYPE", paymentType),
                    // 現金（ID 1）以外はカード等として扱う
                    DataAccess.CreateParameter("@USE_CARD_PAYMENT", paymentTypeId == 1 ? 0 : 1),
                    DataAccess.CreateParameter("@UPDATE_TIME", DateTime.Now),
                    DataAccess.CreateParameter("@INVOICE_ID", invoiceId)
                }, dbName);
        }

        /// <summary>
        /// Shared builders, internal so other screens can reuse the same title bar, button and grid
        /// look.
        /// </summary>
        internal static Label CreateTitle(string text) => new Label
        {
            Dock = DockStyle.Top,
            Height = 52,
            BackColor = Color.Black,
            ForeColor = Color.WhiteSmoke,
            Font = new Font("メイリオ", 16F, FontStyle.Bold),
            Text = text,
            TextAlign = ContentAlignment.MiddleLeft
        };

        internal static ButtonEx CreateButton(string text, Point location, Color backColor) => new ButtonEx
        {
            Text = text,
            Location = location,
            Size = new Size(260, 76),
            BackColor = backColor,
            ForeColor = Color.White,
            Font = new Font("メイリオ", 14F, FontStyle.Bold)
        };

        /// <summary>読み取り専用・行選択の一覧</summary>
        internal static DataGridViewEx CreateGrid(Point location, Size size)
        {
            // Read-only, single full-row selection, so CurrentRow is the one slip the user picked.
            var grid = new DataGridViewEx
            {
                Location = location,
                Size = size,
                AllowUserToAddRows = false,
                AllowUserToDeleteRows = false,
                AllowUserToResizeRows = false,
                AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.Fill,
                BackgroundColor = Color.White,
                MultiSelect = false,
                ReadOnly = true,
                RowHeadersVisible = false,
                SelectionMode = DataGridViewSelectionMode.FullRowSelect
            };
            grid.DefaultCellStyle.Font = new Font("メイリオ", 13F);
            grid.ColumnHeadersDefaultCellStyle.Font = new Font("メイリオ", 12F, FontStyle.Bold);
            grid.RowTemplate.Height = 40;
            grid.ColumnHeadersHeight = 40;
            grid.ColumnHeadersDefaultCellStyle.BackColor = Color.FromArgb(92, 154, 161);
            grid.ColumnHeadersDefaultCellStyle.ForeColor = Color.White;
            return grid;
        }
    }
}
