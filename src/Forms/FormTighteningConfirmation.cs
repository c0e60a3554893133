/*
 * Close-of-day confirmation. Shows the figures of the business day given in TargetDate (yyyyMMdd)
 * from its monthly transaction file, with the same rules as the owner's daily report, and a memo
 * box whose text is handed on as OwnerMemo. 締める returns OK and the caller carries on with the
 * close; 戻る returns Cancel and nothing is changed.
 */
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.Windows.Forms;
using ObtaFen.Net.Classes;
using ObtaFen.Net.Controls;

namespace ObtaFen.Net.Forms
{
    /// <summary>
    /// 締め処理の確認画面
    /// </summary>
    public class FormTighteningConfirmation : Form
    {
        private Label _labelDate;
        /// <summary>
        /// A right-aligned column whose lines must match the captions beside it; both labels start
        /// at y 116 and are 220 high.
        /// </summary>
        private Label _labelFigures;
        /// <summary>
        /// OwnerMemo reads this box, trimmed, so the caller should read it after ShowDialog returns
        /// and before the form is disposed.
        /// </summary>
        private TextBox _textBoxMemo;

        /// <summary>締め対象の営業日（yyyyMMdd）</summary>
        public string TargetDate { get; set; } = string.Empty;

        /// <summary>オーナー日報に載せるメモ</summary>
        public string OwnerMemo => _textBoxMemo.Text.Trim();

        public FormTighteningConfirmation()
        {
            BuildUi();
            Functions.RoundedCornersForm(this);
            // The figures are queried on Load, so TargetDate has to be set before the dialog is
            // shown.
            Load += (s, e) => LoadFigures();
            // Closes the on-screen keyboard however the dialog ends, including when the memo box
            // still has focus.
            FormClosing += (s, e) => TouchKeyboard.Close();
        }

        private void BuildUi()
        {
            AutoScaleMode = AutoScaleMode.None;
            BackColor = Color.FromArgb(181, 195, 187);
            ClientSize = new Size(760, 650);
            FormBorderStyle = FormBorderStyle.None;
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterParent;
            Font = new Font("メイリオ", 13F);

            Controls.Add(new Label
            {
                Dock = DockStyle.Top,
                Height = 52,
                BackColor = Color.Black,
                ForeColor = Color.WhiteSmoke,
                Font = new Font("メイリオ", 16F, FontStyle.Bold),
                Text = "  締め処理の確認",
                TextAlign = ContentAlignment.MiddleLeft
            });
            _labelDate = new Label { Location = new Point(30, 66), Size = new Size(700, 44), Font = new Font("メイリオ", 16F, FontStyle.Bold) };
            // The seven captions fix the line order that LoadFigures must follow; the last line,
            // 削除伝票, carries both a count and an amount.
            var labelCaptions = new Label { Location = new Point(30, 116), Size = new Size(300, 220), BackColor = Color.White, Font = new Font("メイリオ", 14F), Padding = new Padding(12), Text = "組数\n人数\n現金売上\nカード等売上\n未収金\n売上合計\n削除伝票" };
            _labelFigures = new Label { Location = new Point(330, 116), Size = new Size(400, 220), BackColor = Color.White, Font = new Font("メイリオ", 14F, FontStyle.Bold), Padding = new Padding(12), TextAlign = ContentAlignment.TopRight };
            var labelMemo = new Label { Location = new Point(30, 348), Size = new Size(700, 34), Text = "オーナーへのメモ（日報に記載されます）" };
            _textBoxMemo = new TextBox { Location = new Point(30, 386), Size = new Size(700, 140), Multiline = true, ScrollBars = ScrollBars.Vertical, MaxLength = 500 };
            // The keyboard is opened while the memo box has focus and closed when it loses focus.
            _textBoxMemo.Enter += (s, e) => TouchKeyboard.Open(150);
            _textBoxMemo.Leave += (s, e) => TouchKeyboard.Close();

            // Both buttons carry a DialogResult, so clicking one closes the modal dialog with that
            // result without a handler. CancelButton also maps Esc to 戻る.
            var buttonOk = new ButtonEx { Text = "締 め る", Location = new Point(300, 550), Size = new Size(240, 76), BackColor = Color.FromArgb(46, 117, 182), ForeColor = Color.White, Font = new Font("メイリオ", 16F, FontStyle.Bold), DialogResult = DialogResult.OK };
            var buttonBack = new ButtonEx { Text = "戻 る", Location = new Point(560, 550), Size = new Size(170, 76), BackColor = Color.DimGray, ForeColor = Color.White, Font = new Font("メイリオ", 16F, FontStyle.Bold), DialogResult = DialogResult.Cancel };
            CancelButton = buttonBack;
            Controls.AddRange(new Control[] { _labelDate, labelCaptions, _labelFigures, labelMemo, _textBoxMemo, buttonOk, buttonBack });
        }

        /// <summary>
        /// 対象日の売上集計を表示する（オーナー日報と同じ条件：会計済または未収金、削除は別計上）
        /// </summary>
        private void LoadFigures()
        {
            _labelDate.Text = "【" + TargetDate.ToDateString() + "】の締め処理を行います。";
            // A single aggregate over the invoices whose INVOICE_ID begins with the 8-character
            // date. CNT, PPL and TOT take undeleted invoices that are accounted or uncollected.
            // Cash and card split the accounted, collected ones by USE_CARD_PAYMENT 0 or 1.
            // Deleted invoices are counted apart whatever their state. Example: cash 10000 and
            // 5000, uncollected 8000, deleted 3000 → 3 組, cash 15000, 未収 8000, total 23000, 1 件
            // 3000.
            DataTable dt = DataAccess.Select(
                @"SELECT COUNT(CASE WHEN DELETE_FLG = 0 AND (ACCOUNTED = 1 OR UNCOLLECTED = 1) THEN 1 END) AS CNT,
                         IFNULL(SUM(CASE WHEN DELETE_FLG = 0 AND (ACCOUNTED = 1 OR UNCOLLECTED = 1) THEN PEOPLE_COUNT END), 0) AS PPL,
                         IFNULL(SUM(CASE WHEN DELETE_FLG = 0 AND IFNULL(UNCOLLECTED, 0) = 0 AND ACCOUNTED = 1 AND IFNULL(USE_CARD_PAYMENT, 0) = 0 THEN TOTAL_AMOUNT END), 0) AS CASH_AMT,
                         IFNULL(SUM(CASE WHEN DELETE_FLG = 0 AND IFNULL(UNCOLLECTED, 0) = 0 AND ACCOUNTED = 1 AND IFNULL(USE_CARD_PAYMENT, 0) = 1 THEN TOTAL_AMOUNT END), 0) AS CARD_AMT,
                         IFNULL(SUM(CASE WHEN DELETE_FLG = 0 AND IFNULL(UNCOLLECTED, 0) = 1 THEN TOTAL_AMOUNT END), 0) AS UNC_AMT,
                         IFNULL(SUM(CASE WHEN DELETE_FLG = 0 AND (ACCOUNTED = 1 OR UNCOLLECTED = 1) THEN TOTAL_AMOUNT END), 0) AS TOT,
                         COUNT(CASE WHEN DELETE_FLG = 1 THEN 1 END) AS DEL_CNT,
                         IFNULL(SUM(CASE WHEN DELETE_FLG = 1 THEN TOTAL_AMOUNT END), 0) AS DEL_AMT
                  FROM T_INVOICE WHERE SUBSTR(INVOICE_ID, 1, 8) = @TARGET_DATE",
                new List<System.Data.SQLite.SQLiteParameter> { DataAccess.CreateParameter("@TARGET_DATE", TargetDate) },
                BusinessDayHelper.DateToDatabaseName(TargetDate));
            // An aggregate without GROUP BY returns one row; the guard leaves the figures blank if
            // none arrives.
            if (dt.Rows.Count == 0) return;
            DataRow r = dt.Rows[0];
            // Formats with no decimals, using the current culture's currency symbol: under ja-JP,
            // 15000 shows as ¥15,000.
            string Yen(string col) => r[col].ToString().ToInt32().ToString("C0");
            // Seven lines joined by \n, in the same order as the captions.
            _labelFigures.Text = r["CNT"] + " 組\n" + r["PPL"] + " 名\n" + Yen("CASH_AMT") + "\n" + Yen("CARD_AMT") + "\n"
                + Yen("UNC_AMT") + "\n" + Yen("TOT") + "\n" + r["DEL_CNT"] + " 件 " + Yen("DEL_AMT");
        }
    }
}
