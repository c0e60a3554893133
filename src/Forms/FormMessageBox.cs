/*
 * The program's message dialog: a 128-px icon beside the message, はい/いいえ for a question and
 * OK otherwise. InfoMode shows the greeting icons of the time card (出勤 and 退勤). A call from a
 * background thread is passed to the UI thread through an open form, so it never touches a
 * window from the wrong thread.
 */
using System;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using ObtaFen.Net.Classes;
using ObtaFen.Net.Properties;

namespace ObtaFen.Net.Forms
{
    /// <summary>
    /// Each call builds a fresh fixed 640×300 dialog. The constructor is private, so callers reach
    /// it only through the static Show overloads, which pick the icon and the button set.
    /// </summary>
    public class FormMessageBox : Form
    {
        /// <summary>
        /// Selects the greeting icon in the second Show overload: Hello gives 元気128, and any other
        /// value gives お疲れ128.
        /// </summary>
        public enum InfoMode
        {
            Hello,
            Goobye
        }

        private readonly PictureBox _picture = new PictureBox();
        private readonly Label _message = new Label();
        private readonly FlowLayoutPanel _buttons = new FlowLayoutPanel();

        /// <summary>
        /// yesNo decides whether the dialog gets two buttons or one. A null message is shown as
        /// empty text.
        /// </summary>
        private FormMessageBox(string message, Image icon, bool yesNo)
        {
            Text = "ObtaFen.Net";
            FormBorderStyle = FormBorderStyle.FixedDialog;
            StartPosition = FormStartPosition.CenterScreen;
            MaximizeBox = false;
            MinimizeBox = false;
            ShowInTaskbar = false;
            TopMost = true;
            BackColor = Color.White;
            Font = new Font("メイリオ", 12F);
            ClientSize = new Size(640, 300);

            // Layout is in fixed pixels. The icon spans x 24–152, the message runs from x 172 to
            // 616, and the button row lies below both, from y 216 to 286 of the 300-px client
            // area.
            _picture.SetBounds(24, 40, 128, 128);
            _picture.SizeMode = PictureBoxSizeMode.Zoom;
            _picture.Image = icon;

            _message.SetBounds(172, 24, 444, 180);
            _message.TextAlign = ContentAlignment.MiddleLeft;
            _message.Text = message ?? "";

            _buttons.SetBounds(0, 216, 616, 70);
            _buttons.FlowDirection = FlowDirection.RightToLeft;
            if (yesNo)
            {
                // RightToLeft のため右から順に追加
                _buttons.Controls.Add(CreateButton("いいえ", DialogResult.No));
                _buttons.Controls.Add(CreateButton("はい", DialogResult.Yes));
            }
            else
            {
                _buttons.Controls.Add(CreateButton("OK", DialogResult.OK));
            }
            Controls.AddRange(new Control[] { _picture, _message, _buttons });
            // The last control added becomes the Enter-key default. For yes/no the list is [いいえ,
            // はい], so Enter answers Yes; otherwise the single OK button is the default.
            AcceptButton = (IButtonControl)_buttons.Controls[_buttons.Controls.Count - 1];
        }

        /// <summary>
        /// No gets a light gray fill with black text, and Yes and OK get dark blue with white text.
        /// The button's DialogResult closes the modal form with that value.
        /// </summary>
        private Button CreateButton(string text, DialogResult result)
        {
            var button = new Button
            {
                Text = text,
                DialogResult = result,
                Size = new Size(150, 56),
                FlatStyle = FlatStyle.Flat,
                BackColor = result == DialogResult.No ? Color.Gainsboro : Color.FromArgb(30, 58, 95),
                ForeColor = result == DialogResult.No ? Color.Black : Color.White,
                Margin = new Padding(8),
            };
            return button;
        }

        /// <summary>
        /// メッセージを表示する（Questionは はい/いいえ、それ以外は OK）
        /// </summary>
        public static DialogResult Show(string message, MessageBoxIcon icon)
        {
            Image image;
            switch (icon)
            {
                case MessageBoxIcon.Question: image = Resources.質問128; break;
                case MessageBoxIcon.Warning: image = Resources.警告128; break;
                case MessageBoxIcon.Error: image = Resources.エラー128; break;
                default: image = Resources.情報128; break;
            }
            // Only Question gets two buttons, so only its callers can receive Yes or No. Closing
            // from the title bar returns Cancel, which a caller testing for Yes treats as a
            // refusal.
            return ShowOnUiThread(message, image, icon == MessageBoxIcon.Question);
        }

        /// <summary>
        /// 出勤・退勤のあいさつを表示する
        /// </summary>
        public static DialogResult Show(string message, InfoMode mode)
        {
            return ShowOnUiThread(message, mode == InfoMode.Hello ? Resources.元気128 : Resources.お疲れ128, false);
        }

        private static DialogResult ShowOnUiThread(string message, Image image, bool yesNo)
        {
            // The first open form that is not disposed and already has a window handle is used to
            // reach the UI thread. When no such form exists, the dialog is shown on the calling
            // thread.
            Form owner = Application.OpenForms.Cast<Form>().FirstOrDefault(f => !f.IsDisposed && f.IsHandleCreated);
            if (owner != null && owner.InvokeRequired)
            {
                // Invoke blocks until the UI thread has run this same method, where InvokeRequired
                // is false, and then passes its DialogResult back.
                return (DialogResult)owner.Invoke(new Func<DialogResult>(() => ShowOnUiThread(message, image, yesNo)));
            }
            // ShowDialog does not dispose the form when it closes, so the using block releases it
            // after the result is read.
            using (var form = new FormMessageBox(message, image, yesNo))
            {
                return form.ShowDialog();
            }
        }
    }
}
