/*
 * A modal dialog for the price-entry tiles. It asks for the item name (prefilled) and the amount,
 * and shows the ＋／－ toggle only with allowSignToggle. Confirming sets EnteredPrice (signed) and
 * EnteredItemName and returns OK; an amount of 0 is refused.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using ObtaFen.Net.Classes;
using ObtaFen.Net.Controls;

namespace ObtaFen.Net.Forms
{
    /// <summary>
    /// 金額入力ダイアログ
    /// </summary>
    public class FormPriceInput : Form
    {
        /// <summary>
        /// Prefilled from initialItemName; if it is left blank, confirming falls back to
        /// initialItemName rather than to an empty name.
        /// </summary>
        private readonly TextBox _txtName;
        private readonly TextBox _txtPrice;
        /// <summary>
        /// Starts false, so the amount is positive; each click on the sign button flips it, and it
        /// is read only when 決定 is pressed. With allowSignToggle false the button is hidden, so
        /// this stays false and EnteredPrice can only be positive.
        /// </summary>
        private bool _isMinus;

        /// <summary>入力金額（マイナス調整時は負数）</summary>
        public int EnteredPrice { get; private set; }

        /// <summary>入力商品名</summary>
        public string EnteredItemName { get; private set; } = string.Empty;

        /// <summary>
        /// Builds every control in code: the title goes into the dark top label, and
        /// allowSignToggle decides both whether the sign button shows and where the amount box
        /// sits.
        /// </summary>
        public FormPriceInput(string title, string initialItemName, bool allowSignToggle)
        {
            FormBorderStyle = FormBorderStyle.FixedSingle;
            // Hides the title-bar buttons, which leaves 決定 and 戻る as the on-screen ways to end the
            // dialog.
            ControlBox = false;
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterParent;
            BackColor = Color.FromArgb(173, 164, 156);
            ClientSize = new Size(640, 330);
            Font = new Font("メイリオ", 14F, FontStyle.Bold);

            // タイトル
            Controls.Add(new Label
            {
                Dock = DockStyle.Top,
                Height = 50,
                BackColor = Color.FromArgb(65, 72, 76),
                ForeColor = Color.WhiteSmoke,
                Text = title,
                TextAlign = ContentAlignment.MiddleCenter,
            });

            Controls.Add(new Label { Text = "■ 商品名", Location = new Point(30, 80), Size = new Size(130, 36) });
            _txtName = new TextBox { Text = initialItemName ?? string.Empty, Location = new Point(170, 76), Size = new Size(440, 40) };
            Controls.Add(_txtName);

            Controls.Add(new Label { Text = "■ 金額", Location = new Point(30, 150), Size = new Size(130, 36) });
            // ＋／－ 切替（調整のみ）
            var btnSign = new ButtonEx { Text = "＋", Location = new Point(170, 144), Size = new Size(60, 44), BackColor = Color.FromArgb(46, 117, 182), ForeColor = Color.White, Visible = allowSignToggle };
            // Text and colour are switched together with _isMinus, so the button always shows the
            // sign that will be applied.
            btnSign.Click += (s, e) =>
            {
                _isMinus = !_isMinus;
                btnSign.Text = _isMinus ? "－" : "＋";
                btnSign.BackColor = _isMinus ? Color.FromArgb(192, 64, 64) : Color.FromArgb(46, 117, 182);
            };
            Controls.Add(btnSign);
            // With the toggle shown, the box starts at 240 and is 330 wide, clearing the 60-wide
            // button at 170. Without it, the box starts at 170 and is 400 wide. Both layouts end
            // at 570, just left of the 円 label at 576.
            _txtPrice = new TextBox { Location = new Point(allowSignToggle ? 240 : 170, 146), Size = new Size(allowSignToggle ? 330 : 400, 40), TextAlign = HorizontalAlignment.Right, ImeMode = ImeMode.Disable };
            // 数字のみ受け付ける
            _txtPrice.KeyPress += (s, e) => { if (!char.IsDigit(e.KeyChar) && !char.IsControl(e.KeyChar)) e.Handled = true; };
            Controls.Add(_txtPrice);
            Controls.Add(new Label { Text = "円", Location = new Point(576, 150), Size = new Size(40, 36) });

            var btnOk = new ButtonEx { Text = "決 定", Location = new Point(40, 240), Size = new Size(260, 64), BackColor = Color.FromArgb(46, 117, 182), ForeColor = Color.White };
            btnOk.Click += (s, e) =>
            {
                int price = _txtPrice.Text.Trim().ToInt32();
                // Zero or less is refused with a warning and the dialog stays open, so after OK
                // EnteredPrice is never 0.
                if (price <= 0)
                {
                    FormMessageBox.Show("金額を入力してください。", MessageBoxIcon.Warning);
                    return;
                }
                // The sign is applied only here: "500" typed with － showing gives -500.
                EnteredPrice = _isMinus ? -price : price;
                EnteredItemName = string.IsNullOrWhiteSpace(_txtName.Text) ? (initialItemName ?? string.Empty) : _txtName.Text.Trim();
                // Setting DialogResult on a modal form closes it, and ShowDialog returns OK.
                DialogResult = DialogResult.OK;
            };
            Controls.Add(btnOk);

            var btnCancel = new ButtonEx { Text = "戻 る", Location = new Point(340, 240), Size = new Size(260, 64), BackColor = Color.FromArgb(110, 110, 110), ForeColor = Color.White };
            // Cancel leaves EnteredPrice at 0 and EnteredItemName empty, their defaults.
            btnCancel.Click += (s, e) => DialogResult = DialogResult.Cancel;
            Controls.Add(btnCancel);

            // Focus moves to the amount box once the dialog is visible, so typing goes straight
            // into the amount.
            Shown += (s, e) => _txtPrice.Focus();
        }
    }
}
