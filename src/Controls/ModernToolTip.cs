/*
 * An owner-drawn tooltip for the toolbar: a small heading, a bold title and a detail line beside
 * a coloured accent bar. Each control keeps its own three lines and accent colour.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace ObtaFen.Net.Controls
{
    /// <summary>
    /// Tooltip whose text is painted by this class rather than by the base ToolTip. The Popup
    /// handler sizes the window from the three stored lines, and the Draw handler paints the accent
    /// bar, a border and the lines into that size. Each control's heading, title, detail and accent
    /// live in a per-control entry. A control registered only through the plain SetToolTip has no
    /// entry, so it is drawn as ordinary text on white.
    /// </summary>
    public class ModernToolTip : ToolTip
    {
        public static readonly Color AccentEmerald = Color.FromArgb(16, 185, 129);
        public static readonly Color AccentCrimson = Color.FromArgb(220, 38, 38);
        public static readonly Color AccentAmber = Color.FromArgb(245, 158, 11);
        public static readonly Color AccentSky = Color.FromArgb(14, 165, 233);

        private sealed class RichTip
        {
            public string Heading, Title, Detail;
            public Color Accent;
        }

        /// <summary>
        /// Keyed by control. Calling SetRichTip again for the same control replaces its earlier
        /// lines and colour.
        /// </summary>
        private readonly Dictionary<Control, RichTip> _tips = new Dictionary<Control, RichTip>();
        private readonly Font _headingFont = new Font("メイリオ", 8.5f);
        private readonly Font _titleFont = new Font("メイリオ", 11f, FontStyle.Bold);
        private readonly Font _detailFont = new Font("メイリオ", 9f);
        /// <summary>
        /// Pad is the margin around the text block on every side. AccentWidth is the width of the
        /// coloured strip at the left edge, and the text starts to the right of it.
        /// </summary>
        private const int Pad = 10, AccentWidth = 5;

        public ModernToolTip(IContainer container) : base(container)
        {
            // OwnerDraw must be true or the Draw event never fires. The Popup handler runs before
            // Draw and sets the size that Draw then fills.
            OwnerDraw = true;
            InitialDelay = 400;
            AutoPopDelay = 8000;
            Popup += OnPopup;
            Draw += OnDraw;
        }

        /// <summary>
        /// コントロールに3行のツールチップを設定する
        /// </summary>
        public void SetRichTip(Control control, string heading, string title, string detail, Color accent)
        {
            if (control == null) return;
            _tips[control] = new RichTip { Heading = heading, Title = title, Detail = detail, Accent = accent };
            // Registering the title with the base ToolTip is what makes the tip pop up for the
            // control at all. The rich entry stored above supplies what is actually drawn.
            SetToolTip(control, title);
        }

        private void OnPopup(object sender, PopupEventArgs e)
        {
            if (e.AssociatedControl == null || !_tips.TryGetValue(e.AssociatedControl, out var tip)) return;
            Size h = TextRenderer.MeasureText(tip.Heading ?? "", _headingFont);
            Size t = TextRenderer.MeasureText(tip.Title ?? "", _titleFont);
            Size d = TextRenderer.MeasureText(tip.Detail ?? "", _detailFont);
            // The width is the widest of the three measured lines, plus padding on both sides,
            // plus the accent strip. For example, a widest line of 200 px gives 200 + 20 + 5 =
            // 225.
            int width = System.Math.Max(h.Width, System.Math.Max(t.Width, d.Width)) + Pad * 2 + AccentWidth;
            e.ToolTipSize = new Size(width, h.Height + t.Height + d.Height + Pad * 2);
        }

        private void OnDraw(object sender, DrawToolTipEventArgs e)
        {
            var g = e.Graphics;
            // White is painted before the lookup, so controls without a rich entry also get a
            // white background under their fallback text.
            g.FillRectangle(Brushes.White, e.Bounds);
            if (e.AssociatedControl == null || !_tips.TryGetValue(e.AssociatedControl, out var tip))
            {
                e.DrawText();
                return;
            }
            using (var accent = new SolidBrush(tip.Accent))
                g.FillRectangle(accent, 0, 0, AccentWidth, e.Bounds.Height);
            // The border is drawn at Width - 1 and Height - 1 because DrawRectangle includes its
            // right and bottom edge; drawing at the full size would fall outside the bounds.
            g.DrawRectangle(Pens.LightGray, 0, 0, e.Bounds.Width - 1, e.Bounds.Height - 1);
            int x = AccentWidth + Pad, y = Pad;
            TextRenderer.DrawText(g, tip.Heading ?? "", _headingFont, new Point(x, y), tip.Accent);
            // y advances by the same measurements OnPopup summed, so the three lines stack exactly
            // inside the height it computed.
            y += TextRenderer.MeasureText(tip.Heading ?? "", _headingFont).Height;
            TextRenderer.DrawText(g, tip.Title ?? "", _titleFont, new Point(x, y), Color.FromArgb(30, 41, 59));
            y += TextRenderer.MeasureText(tip.Title ?? "", _titleFont).Height;
            TextRenderer.DrawText(g, tip.Detail ?? "", _detailFont, new Point(x, y), Color.DimGray);
        }
    }
}
