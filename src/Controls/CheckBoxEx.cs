/*
 * Draws a checkbox by hand when Appearance is Normal: a square glyph filled white, GlyphColor or
 * gray depending on state, a white tick over it when checked, a gray border, and the text placed
 * beside the glyph according to CheckAlign. The square and the tick are built once as paths in a
 * 16-unit box and stretched onto the glyph rectangle by a transform at paint time, so changing
 * GlyphSize never rebuilds them. With AutoSize on, text changes, layout passes and designer
 * invalidations resize the control from the measured text and the glyph size. In button appearance
 * the control clips itself to a rounded rectangle and lets the base class paint.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

namespace ObtaFen.Net.Controls
{
    public class CheckBoxEx : CheckBox
    {
        /// <summary>
        /// Backs the overridden AutoSize so that this class, not the base CheckBox, decides the
        /// size; it starts true to match the DefaultValue attribute.
        /// </summary>
        private bool _autosize = true;
        /// <summary>
        /// One brush shared by every paint; GlyphColor reads and writes its Color directly, so the
        /// property and the fill can never disagree.
        /// </summary>
        private SolidBrush _glyphBrush = new SolidBrush(Color.DodgerBlue);
        /// <summary>
        /// Glyph edge length in pixels, used by the glyph rectangle, by the text offset in
        /// GetTextRectangle and by AutoSizing.
        /// </summary>
        private int _glyphSize = 16;
        /// <summary>
        /// Both paths live in a 16x16 unit space and are never rebuilt; GetStretchMatrix maps that
        /// space onto the real glyph rectangle when painting.
        /// </summary>
        private GraphicsPath _glyphPath;
        private GraphicsPath _glyphBackPath;
        private Size regionSize;
        private System.ComponentModel.IContainer components;

        #region Propaties...

        /// <summary>
        /// Turning AutoSize on resizes at once; turning it off keeps whatever size the control has
        /// at that moment.
        /// </summary>
        [DefaultValue(true)]
        public override bool AutoSize
        {
            get { return _autosize; }

            set
            {
                _autosize = value;
                if (value)
                    AutoSizing();
            }
        }

        [DefaultValue(typeof(Color), "DodgerBlue"), Description("Glyphの色を設定または取得します。")]
        public Color GlyphColor
        {
            get
            {
                return _glyphBrush.Color;
            }
            set
            {
                _glyphBrush.Color = value;
                // Refresh repaints synchronously so the new color shows without waiting for
                // another invalidation.
                Refresh();
            }
        }

        [DefaultValue(16), Description("Glyphのサイズを設定または取得します。")]
        public int GlyphSize
        {
            get
            {
                return _glyphSize;
            }
            set
            {
                _glyphSize = value;
                // The size only changes when AutoSize is on; otherwise the new glyph size shows up
                // in the glyph and text rectangles on the next paint.
                if (_autosize)
                    AutoSizing();
            }
        }

        #endregion

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public CheckBoxEx()
        {
            // CustomPaint clears the whole background on every paint, so double buffering keeps
            // that from flickering.
            DoubleBuffered = true;
            // With 16 as the argument, CreateCheckMark's scale factor is 16 / 16 = 1, so the tick
            // stays in the same 16-unit box as the square.
            _glyphPath = CreateCheckMark(16);
            _glyphBackPath = CreateSquare(new RectangleF(0, 0, 16, 16));
        }

        #region Override...

        protected override void OnInvalidated(InvalidateEventArgs e)
        {
            base.OnInvalidated(e);
            // Runs only in the designer, so the design-time preview follows property edits that do
            // not go through the text or layout handlers.
            if (_autosize && DesignMode && Appearance == System.Windows.Forms.Appearance.Normal)
                AutoSizing();
        }

        protected override void OnPaint(PaintEventArgs pevent)
        {
            // In Normal appearance the base painting is skipped entirely and CustomPaint draws
            // everything.
            if (Appearance == System.Windows.Forms.Appearance.Normal)
            {
                CustomPaint(pevent);
            }
            else
            {
                // Four arcs of diameter 10, added clockwise from the top-left corner, join into a
                // rounded rectangle; the Region is rebuilt when the size changed, since setting
                // it repaints the control.
                if (this.Size != regionSize)
                {
                    regionSize = this.Size;
                    using (GraphicsPath gp = new GraphicsPath())
                    {
                        gp.AddArc(0, 0, 10, 10, 180, 90);
                        gp.AddArc(this.Width - 10, 0, 10, 10, 270, 90);
                        gp.AddArc(this.Width - 10, this.Height - 10, 10, 10, 0, 90);
                        gp.AddArc(0, this.Height - 10, 10, 10, 90, 90);
                        this.Region = new Region(gp);
                    }
                }

                base.OnPaint(pevent);
            }
        }

        protected override void OnTextChanged(System.EventArgs e)
        {
            base.OnTextChanged(e);
            // Resizes only in Normal appearance; in button appearance the size is left to the
            // caller.
            if (AutoSize && Appearance == System.Windows.Forms.Appearance.Normal)
                AutoSizing();
        }

        protected override void OnLayout(LayoutEventArgs levent)
        {
            base.OnLayout(levent);
            // Resizing after every layout pass keeps the size in step with font or CheckAlign
            // changes.
            if (AutoSize && Appearance == System.Windows.Forms.Appearance.Normal)
                AutoSizing();
        }

        #region Private Methods...

        /// <summary>
        /// The drawing order matters: clear, fill the glyph under the stretch transform, reset the
        /// transform, then draw the border and the text in plain pixel coordinates.
        /// </summary>
        private void CustomPaint(PaintEventArgs pevent)
        {
            Rectangle rect_glyph = GetGlyphRectangle();

            // Because base painting is skipped, the background has to be cleared here or old
            // pixels would remain.
            pevent.Graphics.Clear(BackColor);

            // Draw glyph background
            using (Matrix stretch = GetStretchMatrix(new Rectangle(0, 0, 16, 16), rect_glyph))
                pevent.Graphics.Transform = stretch;
            // The transform just set scales the 16x16 path space onto rect_glyph; for example
            // GlyphSize 24 gives a scale of 24 / 16 = 1.5. A disabled box is always filled gray,
            // whatever its Checked state.
            if (Enabled == false)
            {
                pevent.Graphics.FillPath(Brushes.Gray, _glyphBackPath);
            }
            else
            {
                if (Checked == true)
                {
                    pevent.Graphics.FillPath(_glyphBrush, _glyphBackPath);
                }
                else
                {
                    pevent.Graphics.FillPath(Brushes.White, _glyphBackPath);
                }
            }
            // Antialiasing is switched on only for the tick's diagonal edges and switched back off
            // before the border is drawn.
            if (Checked == true)
            {
                pevent.Graphics.SmoothingMode = SmoothingMode.AntiAlias;
                pevent.Graphics.FillPath(Brushes.White, _glyphPath);
                pevent.Graphics.SmoothingMode = SmoothingMode.Default;
            }

            // Without this reset the border and the text would be scaled by the glyph transform as
            // well.
            pevent.Graphics.ResetTransform();

            // Draw glyph background border
            rect_glyph.Width -= 1;
            rect_glyph.Height -= 1;
            // Width and Height were each reduced by one because DrawRectangle with a one-pixel pen
            // covers Width + 1 pixels, which would push the right and bottom edges outside the
            // glyph area.
            pevent.Graphics.DrawRectangle(Pens.Gray, rect_glyph);

            // Draw text
            TextFormatFlags tfmtflags = GetTextFormatFlags();
            // The text is drawn in the area GetTextRectangle leaves free of the glyph, in gray
            // when the control is disabled and in ForeColor otherwise.
            if (Enabled == false)
            {
                TextRenderer.DrawText(pevent.Graphics, Text, Font, GetTextRectangle(), Color.Gray, tfmtflags);
            }
            else
            {
                TextRenderer.DrawText(pevent.Graphics, Text, Font, GetTextRectangle(), ForeColor, tfmtflags);
            }
        }

        private TextFormatFlags GetTextFormatFlags()
        {
            // Default is zero, so each case simply ORs in the alignment bits; TopLeft, and in this
            // branch also BottomLeft, keep top-left placement.
            TextFormatFlags tmf = TextFormatFlags.Default;
            if (_autosize)
            {
                // When AutoSize is on, the control is sized to fit the text, so no WordBreak is
                // set and the bottom alignments get no Bottom flag.
                switch (TextAlign)
                {
                    case ContentAlignment.TopCenter:
                        tmf = tmf | TextFormatFlags.HorizontalCenter;
                        break;
                    case ContentAlignment.TopRight:
                        tmf = tmf | TextFormatFlags.Right;
                        break;
                    case ContentAlignment.MiddleLeft:
                        tmf = tmf | TextFormatFlags.VerticalCenter;
                        break;
                    case ContentAlignment.MiddleCenter:
                        tmf = tmf | TextFormatFlags.HorizontalCenter | TextFormatFlags.VerticalCenter;
                        break;
                    case ContentAlignment.MiddleRight:
                        tmf = tmf | TextFormatFlags.Right | TextFormatFlags.VerticalCenter;
                        break;
                    case ContentAlignment.BottomCenter:
                        tmf = tmf | TextFormatFlags.HorizontalCenter;
                        break;
                    case ContentAlignment.BottomRight:
                        tmf = tmf | TextFormatFlags.Right;
                        break;
                }
            }
            else
            {
                // When AutoSize is off the text must fit a fixed area, so it wraps at word
                // boundaries and the bottom alignments are honoured.
                tmf = TextFormatFlags.WordBreak;
                switch (TextAlign)
                {
                    case ContentAlignment.TopCenter:
                        tmf = tmf | TextFormatFlags.HorizontalCenter;
                        break;
                    case ContentAlignment.TopRight:
                        tmf = tmf | TextFormatFlags.Right;
                        break;
                    case ContentAlignment.MiddleLeft:
                        tmf = tmf | TextFormatFlags.VerticalCenter;
                        break;
                    case ContentAlignment.MiddleCenter:
                        tmf = tmf | TextFormatFlags.HorizontalCenter | TextFormatFlags.VerticalCenter;
                        break;
                    case ContentAlignment.MiddleRight:
                        tmf = tmf | TextFormatFlags.Right | TextFormatFlags.VerticalCenter;
                        break;
                    case ContentAlignment.BottomLeft:
                        tmf = tmf | TextFormatFlags.Bottom;
                        break;
                    case ContentAlignment.BottomCenter:
                        tmf = tmf | TextFormatFlags.Bottom | TextFormatFlags.HorizontalCenter;
                        break;
                    case ContentAlignment.BottomRight:
                        tmf = tmf | TextFormatFlags.Bottom | TextFormatFlags.Right;
                        break;
                }
            }
            return tmf;
        }

        private Rectangle GetGlyphRectangle()
        {
            // The glyph starts at the top-left corner and is moved according to CheckAlign. For
            // example, with Width 100, Height 30 and GlyphSize 16, ofs_x = 50 - 8 = 42 and ofs_y =
            // 15 - 8 = 7, so MiddleLeft gives (0, 7, 16, 16) and MiddleCenter gives (42, 7, 16,
            // 16).
            Rectangle rect_g = new Rectangle(0, 0, _glyphSize, _glyphSize);
            int base_x = this.Width / 2;
            int base_y = this.Height / 2;
            int offset = _glyphSize / 2;
            int ofs_x = base_x - offset;
            int ofs_y = base_y - offset;
            switch (CheckAlign)
            {
                case ContentAlignment.TopLeft:
                    break;

                case ContentAlignment.TopCenter:
                    rect_g.Offset(ofs_x, 0);
                    break;

                case ContentAlignment.TopRight:
                    rect_g.Offset(this.Width - _glyphSize, 0);
                    break;

                case ContentAlignment.MiddleLeft:
                    rect_g.Offset(0, ofs_y);
                    break;

                case ContentAlignment.MiddleCenter:
                    rect_g.Offset(ofs_x, ofs_y);
                    break;

                case ContentAlignment.MiddleRight:
                    rect_g.Offset(this.Width - _glyphSize, ofs_y);
                    break;

                case ContentAlignment.BottomLeft:
                    rect_g.Offset(0, this.Height - _glyphSize);
                    break;

                case ContentAlignment.BottomCenter:
                    rect_g.Offset(ofs_x, this.Height - _glyphSize);
                    break;

                case ContentAlignment.BottomRight:
                    rect_g.Offset(this.Width - _glyphSize, this.Height - _glyphSize);
                    break;
            }
            return rect_g;
        }

        private Rectangle GetTextRectangle()
        {
            Rectangle rc_text = System.Drawing.Rectangle.Empty;
            // Left alignments start the text after the glyph column and right alignments end it
            // before that column. TopCenter puts the text below the glyph strip, BottomCenter puts
            // it above, and MiddleCenter gives the text the whole client area, overlapping the
            // glyph.
            switch (this.CheckAlign)
            {
                case ContentAlignment.TopLeft:
                    rc_text = new Rectangle(_glyphSize, 0, this.Width - _glyphSize, this.Height);
                    break;
                case ContentAlignment.TopCenter:
                    rc_text = new Rectangle(0, _glyphSize, this.Width, this.Height - _glyphSize);
                    break;
                case ContentAlignment.TopRight:
                    rc_text = new Rectangle(0, 0, this.Width - _glyphSize, this.Height);
                    break;
                case ContentAlignment.MiddleLeft:
                    rc_text = new Rectangle(_glyphSize, 0, this.Width - _glyphSize, this.Height);
                    break;
                case ContentAlignment.MiddleCenter:
                    rc_text = new Rectangle(0, 0, this.Width, this.Height);
                    break;
                case ContentAlignment.MiddleRight:
                    rc_text = new Rectangle(0, 0, this.Width - _glyphSize, this.Height);
                    break;
                case ContentAlignment.BottomLeft:
                    rc_text = new Rectangle(_glyphSize, 0, this.Width - _glyphSize, this.Height);
                    break;
                case ContentAlignment.BottomCenter:
                    rc_text = new Rectangle(0, 0, this.Width, this.Height - _glyphSize);
                    break;
                case ContentAlignment.BottomRight:
                    rc_text = new Rectangle(0, 0, this.Width - _glyphSize, this.Height);
                    break;
            }
            return rc_text;
        }

        private void AutoSizing()
        {
            // With empty text the control shrinks to the bare glyph square.
            if (Text.Length == 0)
            {
                Size = new System.Drawing.Size(_glyphSize, _glyphSize);
                return;
            }

            // Centred alignments stack the glyph and the text vertically, or overlap them for
            // MiddleCenter; every other alignment sets them side by side. For example, text
            // measured at 60x20 with GlyphSize 16 gives 76x20 for MiddleLeft and 60x36 for
            // TopCenter.
            SizeF sz_text;
            using (Graphics g = CreateGraphics())
                sz_text = g.MeasureString(Text, Font);
            int w, h;
            switch (CheckAlign)
            {
                case ContentAlignment.TopCenter:
                    w = Math.Max(_glyphSize, (int)sz_text.Width);
                    h = (int)sz_text.Height + _glyphSize;
                    break;

                case ContentAlignment.MiddleCenter:
                    w = Math.Max(_glyphSize, (int)sz_text.Width);
                    h = Math.Max(_glyphSize, (int)sz_text.Height);
                    break;

                case ContentAlignment.BottomCenter:
                    w = Math.Max(_glyphSize, (int)sz_text.Width);
                    h = (int)sz_text.Height + _glyphSize;
                    break;

                default:
                    w = (int)sz_text.Width + _glyphSize;
                    h = Math.Max(_glyphSize, (int)sz_text.Height);
                    break;
            }
            Size = new System.Drawing.Size(w, h);
        }

        private GraphicsPath CreateCheckMark(float size)
        {
            // The points outline the tick in the 16-unit box, multiplied by 16 / size.
            // CloseAllFigures closes the outline so that FillPath fills the tick as a solid shape.
            float scale = 16 / size;
            GraphicsPath gpath = new GraphicsPath();

            gpath.AddLines(
                new PointF[]{
                        new PointF(12.58f * scale,   3.46f * scale),
                        new PointF(7.06f * scale,    8.98f * scale),
                        new PointF(3.42f * scale,    5.33f * scale),
                        new PointF(1.64f * scale,    7.11f * scale),
                        new PointF(5.29f * scale,    10.76f * scale),
                        new PointF(7.06f * scale,   12.54f * scale),
                        new PointF(8.84f * scale,    10.76f * scale),
                        new PointF(14.36f * scale,   5.24f * scale)
                 }
                );
            gpath.CloseAllFigures();
            return gpath;
        }

        private GraphicsPath CreateSquare(RectangleF rect)
        {
            GraphicsPath gpath = new GraphicsPath();
            gpath.AddRectangle(rect);
            return gpath;
        }

        private Matrix GetStretchMatrix(RectangleF sourceRect, RectangleF destinationRect)
        {
            // The matrix scales first and then translates, because Matrix.Scale prepends by
            // default. For example, a source of (0,0,16,16) and a destination of (42,7,24,24) give
            // a rate of 1.5, so the point (16,16) lands on (66,31), the destination's bottom-right
            // corner.
            float x_rate = destinationRect.Width / sourceRect.Width;
            float y_rate = destinationRect.Height / sourceRect.Height;
            Matrix matrix = new Matrix();
            matrix.Translate(destinationRect.X - sourceRect.X * x_rate, destinationRect.Y - sourceRect.Y * y_rate);
            matrix.Scale(x_rate, y_rate);
            return matrix;
        }

        #endregion

        /// <summary> 
        /// 使用中のリソースをすべてクリーンアップします。
        /// </summary>
        /// <param name="disposing">マネージ リソースを破棄する場合は true を指定し、その他の場合は false を指定します。</param>
        protected override void Dispose(bool disposing)
        {
            // Managed components, the glyph brush and the glyph paths are released only on
            // explicit disposal; the base class is always disposed.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            if (disposing)
            {
                _glyphBrush.Dispose();
                _glyphPath.Dispose();
                _glyphBackPath.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
        }

        #endregion
    }
}
