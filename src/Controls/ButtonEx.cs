/*
 * A flat, borderless button that clips itself to a rounded rectangle when its size or corner changes and, for
 * corner sizes above 10, draws its own background and centred text.
 */
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

namespace ObtaFen.Net.Controls
{
    public partial class ButtonEx : Button
    {
        public int CornerRadius { get; set; } = 10;
        private Size regionSize;
        private int regionRadius;

        public ButtonEx()
        {
            InitializeComponent();
            this.FlatStyle = FlatStyle.Flat;
            this.FlatAppearance.BorderSize = 0;
        }

        protected override void OnPaint(PaintEventArgs pe)
        {
            // Clamped to between 2 and the smaller side. Each corner arc's bounding square has
            // this size, so 20 on a 100×40 button gives corners of 10 px radius, and the default
            // of 10 takes the base painting path.
            int radius = System.Math.Max(2, System.Math.Min(CornerRadius, System.Math.Min(Width, Height)));

            using (GraphicsPath path = new GraphicsPath())
            {
                path.AddArc(0, 0, radius, radius, 180, 90);
                path.AddArc(Width - radius, 0, radius, radius, 270, 90);
                path.AddArc(Width - radius, Height - radius, radius, radius, 0, 90);
                path.AddArc(0, Height - radius, radius, radius, 90, 90);
                path.CloseFigure();

                // Setting the region repaints the button, so it is set only when it changed.
                if (Size != regionSize || radius != regionRadius)
                {
                    regionSize = Size;
                    regionRadius = radius;
                    Region = new Region(path);
                }

                if (radius > 10)
                {
                    pe.Graphics.SmoothingMode = SmoothingMode.AntiAlias;
                    if (Parent != null)
                    {
                        // Fills the corners with the parent's colour first so that the
                        // anti-aliased edge blends with what is behind the button.
                        using (SolidBrush parentBrush = new SolidBrush(Parent.BackColor))
                        {
                            pe.Graphics.FillRectangle(parentBrush, ClientRectangle);
                        }
                    }

                    // Disabled buttons get a fixed grey instead of BackColor.
                    using (SolidBrush brush = new SolidBrush(Enabled ? BackColor : Color.FromArgb(148, 163, 184)))
                    {
                        pe.Graphics.FillPath(brush, path);
                    }

                    TextRenderer.DrawText(
                        pe.Graphics,
                        Text,
                        Font,
                        ClientRectangle,
                        ForeColor,
                        TextFormatFlags.HorizontalCenter | TextFormatFlags.VerticalCenter | TextFormatFlags.WordBreak);

                    return;
                }
            }

            base.OnPaint(pe);
        }
    }
}
