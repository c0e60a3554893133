/*
 * A centred title and message shown over a screen while blocking work runs on the UI thread.
 * Because no messages are pumped during that work, the panel repaints itself at once whenever it
 * becomes visible or its text changes.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace ObtaFen.Net.Controls
{
    /// <summary>
    /// Panel that paints a title and a message itself. Setting either text, or showing the panel,
    /// repaints it synchronously, so the change appears even while the caller keeps the UI thread
    /// busy.
    /// </summary>
    public class WaitPanel : UserControl
    {
        private string _titleText = "処理中";
        private string _messageText = "しばらくお待ちください";

        public WaitPanel()
        {
            // With UserPaint and AllPaintingInWmPaint, OnPaint does all the drawing, and double
            // buffering keeps it from flickering. ResizeRedraw repaints the whole panel on resize
            // because the text is centred on the current size.
            SetStyle(ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer | ControlStyles.UserPaint | ControlStyles.ResizeRedraw, true);
            BackColor = Color.SlateGray;
            ForeColor = Color.White;
        }

        /// <summary>見出し</summary>
        [DefaultValue("処理中")]
        public string TitleText
        {
            get => _titleText;
            // Null is stored as an empty string so OnPaint never receives null text.
            set { _titleText = value ?? ""; PaintNow(); }
        }

        /// <summary>メッセージ</summary>
        [DefaultValue("しばらくお待ちください")]
        public string MessageText
        {
            get => _messageText;
            set { _messageText = value ?? ""; PaintNow(); }
        }

        protected override void OnVisibleChanged(EventArgs e)
        {
            base.OnVisibleChanged(e);
            // Brought to the front only when it becomes visible, so it covers sibling controls of
            // the screen it sits on.
            if (Visible) BringToFront();
            PaintNow();
        }

        private void PaintNow()
        {
            // Refresh paints immediately, unlike Invalidate, which waits for the message loop. It
            // is skipped before the handle exists or while the panel is hidden.
            if (IsHandleCreated && Visible) Refresh();
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            var g = e.Graphics;
            using (var border = new Pen(Color.White, 2))
                g.DrawRectangle(border, 1, 1, Width - 3, Height - 3);
            // The title sits bottom-aligned in the upper half and the message top-aligned in the
            // lower half, with a 6 px gap each side of the middle. For example, a height of 200
            // gives a title box of 0–94 and a message box of 106–200.
            int half = Height / 2;
            using (var titleFont = new Font(Font.FontFamily, Font.Size * 1.5f, FontStyle.Bold))
            using (var brush = new SolidBrush(ForeColor))
            using (var format = new StringFormat { Alignment = StringAlignment.Center, LineAlignment = StringAlignment.Far })
            {
                g.DrawString(_titleText, titleFont, brush, new RectangleF(0, 0, Width, half - 6), format);
                format.LineAlignment = StringAlignment.Near;
                g.DrawString(_messageText, Font, brush, new RectangleF(0, half + 6, Width, half - 6), format);
            }
        }
    }
}
