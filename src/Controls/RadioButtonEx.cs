/*
 * In Normal appearance, draws a radio button as a square (white, the glyph colour when checked,
 * grey when disabled) with a white check mark and the text beside it; other appearances use the
 * standard button clipped to rounded corners. The glyph paths are built once in a 16-unit box and
 * stretched by a matrix onto the glyph rectangle at paint time, so GlyphSize changes the drawn
 * size without rebuilding them. A separate auto-size flag replaces the base AutoSize, resizing the
 * control to fit the measured text plus the glyph. CheckAlign decides both where the glyph sits
 * and which strip the text uses.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

namespace ObtaFen.Net.Controls
{
    public class RadioButtonEx : RadioButton
    {
        /// <summary>
        /// Backs the AutoSize override; nothing here sets the base AutoSize.
        /// </summary>
        private bool _autosize = true;
        [DefaultValue(true)]
        public override bool AutoSize
        {
            get
            {
                return _autosize;
            }
            // Turning the flag on resizes the control at once; turning it off keeps the current
            // size.
            set
            {
                _autosize = value;
                if (value)
                {
                    AutoSizing();
                }
            }
        }
        /// <summary>
        /// The brush lives as long as the control and is recoloured in place rather than recreated.
        /// </summary>
        private SolidBrush _glyphBrush = new SolidBrush(Color.DodgerBlue);
        private Size regionSize;
        [DefaultValue(typeof(Color), "DodgerBlue")]
        [Description("Glyphの色を設定または取得します。")]
        public Color GlyphColor
        {
            get
            {
                return _glyphBrush.Color;
            }
            // Refresh repaints immediately instead of waiting for the next paint cycle.
            set
            {
                _glyphBrush.Color = value;
                this.Refresh();
            }
        }
        /// <summary>
        /// Width and height in pixels of the glyph square; text layout and auto-size also reserve a
        /// strip of this width for it.
        /// </summary>
        private int _glyphSize = 16;
        [DefaultValue(16)]
        [Description("Glyphのサイズを設定または取得します。")]
        public int GlyphSize
        {
            get
            {
                return _glyphSize;
            }
            set
            {
                _glyphSize = value;
                if (_autosize)
                {
                    AutoSizing();
                }
                this.Invalidate();
            }
        }
        /// <summary>
        /// Both paths are made for the 16-unit reference box that CustomPaint later maps onto the
        /// real glyph rectangle, so they are never rebuilt.
        /// </summary>
        public RadioButtonEx()
            : base()
        {
            this.DoubleBuffered = true;
            _glyphPath = CreateCheckMark(16);
            _glyphBackPath = CreateSquare(new RectangleF(0, 0, 16, 16));
        }
        /// <summary>
        /// Resizes on invalidation only in the designer and only in Normal appearance; at run time
        /// the text and layout hooks do the resizing.
        /// </summary>
        protected override void OnInvalidated(InvalidateEventArgs e)
        {
            base.OnInvalidated(e);
            if (_autosize)
            {
                if (this.DesignMode)
                {
                    if (Appearance == Appearance.Normal)
                    {
                        AutoSizing();
                    }
                }
            }
        }
        /// <summary>
        /// In Normal appearance the method returns before base.OnPaint, so the custom drawing
        /// replaces the standard look entirely.
        /// </summary>
        protected override void OnPaint(PaintEventArgs pevent)
        {
            if (Appearance == Appearance.Normal)
            {
                CustomPaint(pevent);
                return;
            }

            // For non-Normal appearance the region is rebuilt when the size changed, with each arc
            // in a 10-pixel box (radius 5), before base painting; setting it repaints the control.
            if (this.Size != regionSize)
            {
                regionSize = this.Size;
                // 角を丸く
                System.Drawing.Drawing2D.GraphicsPath path = new System.Drawing.Drawing2D.GraphicsPath();
                path.AddArc(0, 0, 10, 10, 180, 90);
                path.AddArc(this.Width - 10, 0, 10, 10, 270, 90);
                path.AddArc(this.Width - 10, this.Height - 10, 10, 10, 0, 90);
                path.AddArc(0, this.Height - 10, 10, 10, 90, 90);
                // 図形を閉じる（Mono の libgdiplus は閉じていないパスから空の Region を作り、ボタンが消える）
                path.CloseFigure();
                this.Region = new System.Drawing.Region(path);
                path.Dispose();
            }
            //描画処理自体は親クラスのOnPaint()メソッドを呼びだす
            base.OnPaint(pevent);
        }
        /// <summary>
        /// Text changes alter the measured size, so the control is fitted again.
        /// </summary>
        protected override void OnTextChanged(EventArgs e)
        {
            base.OnTextChanged(e);
            if (AutoSize)
            {
                if (Appearance == Appearance.Normal)
                {
                    AutoSizing();
                }
            }
        }
        /// <summary>
        /// Resizing here keeps the size in step with any change that triggers a layout pass.
        /// </summary>
        protected override void OnLayout(LayoutEventArgs levent)
        {
            base.OnLayout(levent);
            if (AutoSize)
            {
                if (Appearance == Appearance.Normal)
                {
                    AutoSizing();
                }
            }
        }
        /// <summary>
        /// Paints in two coordinate systems: the square and check mark go through the stretch
        /// matrix, then, after ResetTransform, the border and text are drawn in plain pixels.
        /// </summary>
        private void CustomPaint(PaintEventArgs pevent)
        {
            System.Drawing.Rectangle rect = GetGlyphRectangle();
            // Clearing with BackColor is needed because base painting is skipped, so nothing else
            // erases the old content.
            pevent.Graphics.Clear(BackColor);
            using (Matrix stretch = GetStretchMatrix(new RectangleF(0, 0, 16, 16), rect)) pevent.Graphics.Transform = stretch;
            if (!Enabled)
            {
                pevent.Graphics.FillPath(Brushes.Gray, _glyphBackPath);
            }
            else
            {
                if (Checked)
                {
                    pevent.Graphics.FillPath(_glyphBrush, _glyphBackPath);
                }
                else
                {
                    pevent.Graphics.FillPath(Brushes.White, _glyphBackPath);
                }
            }
            // The check mark is drawn whenever Checked is set, including on the grey disabled
            // square.
            if (Checked)
            {
                // Anti-aliasing is on only for the check mark, which leaves the square's edges
                // sharp.
                pevent.Graphics.SmoothingMode = SmoothingMode.AntiAlias;
                pevent.Graphics.FillPath(Brushes.White, _glyphPath);
                pevent.Graphics.SmoothingMode = SmoothingMode.Default;
            }
            pevent.Graphics.ResetTransform();
            // DrawRectangle covers one pixel more than Width and Height, so shrinking by 1 keeps
            // the border inside the glyph area.
            rect.Width -= 1;
            rect.Height -= 1;
            pevent.Graphics.DrawRectangle(Pens.Gray, rect);
            TextFormatFlags flags = GetTextFormatFlags();
            if (!Enabled)
            {
                TextRenderer.DrawText(pevent.Graphics, Text, Font, GetTextRectangle(), Color.Gray, flags);
            }
            else
            {
                TextRenderer.DrawText(pevent.Graphics, Text, Font, GetTextRectangle(), ForeColor, flags);
            }
        }
        /// <summary>
        /// With auto-size on, the control already fits the text, so there is no word wrap and no
        /// Bottom flag, and TopLeft, BottomLeft and unlisted values fall back to Default. With
        /// auto-size off, WordBreak lets the text wrap inside the fixed size, and every alignment
        /// is mapped in full.
        /// </summary>
        private TextFormatFlags GetTextFormatFlags()
        {
            // 折り返さない（Mono は WordBreak なしでも幅の端数で折り返し、「なし」が「な」だけになる）
            TextFormatFlags result = TextFormatFlags.SingleLine;
            if (_autosize)
            {
                switch (TextAlign)
                {
                    case ContentAlignment.TopCenter:
                        result |= TextFormatFlags.HorizontalCenter;
                        break;
                    case ContentAlignment.TopRight:
                        result |= TextFormatFlags.Right;
                        break;
                    case ContentAlignment.MiddleLeft:
                        result |= TextFormatFlags.VerticalCenter;
                        break;
                    case ContentAlignment.MiddleCenter:
                        result |= TextFormatFlags.HorizontalCenter | TextFormatFlags.VerticalCenter;
                        break;
                    case ContentAlignment.MiddleRight:
                        result |= TextFormatFlags.Right | TextFormatFlags.VerticalCenter;
                        break;
                    case ContentAlignment.BottomCenter:
                        result |= TextFormatFlags.HorizontalCenter;
                        break;
                    case ContentAlignment.BottomRight:
                        result |= TextFormatFlags.Right;
                        break;
                }
                return result;
            }
            result = TextFormatFlags.WordBreak;

            switch (TextAlign)
            {
                case ContentAlignment.TopLeft:
                    break;
                case ContentAlignment.TopCenter:
                    result |= TextFormatFlags.HorizontalCenter;
                    break;
                case ContentAlignment.TopRight:
                    result |= TextFormatFlags.Right;
                    break;
                case ContentAlignment.MiddleLeft:
                    result |= TextFormatFlags.VerticalCenter;
                    break;
                case ContentAlignment.MiddleCenter:
                    result |= TextFormatFlags.HorizontalCenter | TextFormatFlags.VerticalCenter;
                    break;
                case ContentAlignment.MiddleRight:
                    result |= TextFormatFlags.Right | TextFormatFlags.VerticalCenter;
                    break;
                case ContentAlignment.BottomLeft:
                    result |= TextFormatFlags.Bottom;
                    break;
                case ContentAlignment.BottomCenter:
                    result |= TextFormatFlags.Bottom | TextFormatFlags.HorizontalCenter;
                    break;
                case ContentAlignment.BottomRight:
                    result |= TextFormatFlags.Bottom | TextFormatFlags.Right;
                    break;
            }
            return result;
        }
        private System.Drawing.Rectangle GetGlyphRectangle()
        {
            // Starts at the top-left corner and is shifted according to CheckAlign. For a 100x30
            // control with glyph 16, MiddleLeft gives a y offset of 15 - 8 = 7 and so (0, 7, 16,
            // 16); MiddleRight gives (84, 7, 16, 16).
            System.Drawing.Rectangle result = new System.Drawing.Rectangle(0, 0, _glyphSize, _glyphSize);
            int x = Width / 2;
            int y = Height / 2;
            // Integer division rounds odd sizes down: a glyph of 15 gives len 7, so a centred
            // glyph sits slightly right and below the exact centre.
            int len = _glyphSize / 2;
            int x2 = x - len;
            int y2 = y - len;
            switch (CheckAlign)
            {
                case ContentAlignment.TopLeft:
                    break;
                case ContentAlignment.TopCenter:
                    result.Offset(x2, 0);
                    break;
                case ContentAlignment.TopRight:
                    result.Offset(Width - _glyphSize, 0);
                    break;
                case ContentAlignment.MiddleLeft:
                    result.Offset(0, y2);
                    break;
                case ContentAlignment.MiddleCenter:
                    result.Offset(x2, y2);
                    break;
                case ContentAlignment.MiddleRight:
                    result.Offset(Width - _glyphSize, y2);
                    break;
                case ContentAlignment.BottomLeft:
                    result.Offset(0, Height - _glyphSize);
                    break;
                case ContentAlignment.BottomCenter:
                    result.Offset(x2, Height - _glyphSize);
                    break;
                case ContentAlignment.BottomRight:
                    result.Offset(Width - _glyphSize, Height - _glyphSize);
                    break;
            }
            return result;
        }
        /// <summary>
        /// Returns the area beside the glyph. Left alignments reserve a left strip, right
        /// alignments a right strip, TopCenter a top strip and BottomCenter a bottom strip;
        /// MiddleCenter returns the whole control, so text and glyph overlap. A CheckAlign value
        /// outside the listed cases gives an empty rectangle.
        /// </summary>
        private System.Drawing.Rectangle GetTextRectangle()
        {
            System.Drawing.Rectangle result = System.Drawing.Rectangle.Empty;
            switch (CheckAlign)
            {
                case ContentAlignment.TopLeft:
                    result = new System.Drawing.Rectangle(_glyphSize, 0, Width - _glyphSize, Height);
                    break;
                case ContentAlignment.TopCenter:
                    result = new System.Drawing.Rectangle(0, _glyphSize, Width, Height - _glyphSize);
                    break;
                case ContentAlignment.TopRight:
                    result = new System.Drawing.Rectangle(0, 0, Width - _glyphSize, Height);
                    break;
                case ContentAlignment.MiddleLeft:
                    result = new System.Drawing.Rectangle(_glyphSize, 0, Width - _glyphSize, Height);
                    break;
                case ContentAlignment.MiddleCenter:
                    result = new System.Drawing.Rectangle(0, 0, Width, Height);
                    break;
                case ContentAlignment.MiddleRight:
                    result = new System.Drawing.Rectangle(0, 0, Width - _glyphSize, Height);
                    break;
                case ContentAlignment.BottomLeft:
                    result = new System.Drawing.Rectangle(_glyphSize, 0, Width - _glyphSize, Height);
                    break;
                case ContentAlignment.BottomCenter:
                    result = new System.Drawing.Rectangle(0, 0, Width, Height - _glyphSize);
                    break;
                case ContentAlignment.BottomRight:
                    result = new System.Drawing.Rectangle(0, 0, Width - _glyphSize, Height);
                    break;
            }
            return result;
        }
        /// <summary>
        /// Measures the text in the current font and sizes the control to hold both text and glyph:
        /// centred alignments stack them, other alignments place them side by side. With text
        /// measuring 60x18 and glyph 16, MiddleLeft gives 76x18, TopCenter gives 60x34 and
        /// MiddleCenter gives 60x18.
        /// </summary>
        private void AutoSizing()
        {
            // Empty text shrinks the control to the bare glyph square.
            if (Text.Length == 0)
            {
                Size = new Size(_glyphSize, _glyphSize);
                return;
            }
            SizeF textSize;
            using (Graphics g = CreateGraphics()) textSize = g.MeasureString(Text, Font);
            // These locals shadow the Width and Height properties until Size is assigned at the
            // end.
            int Width;
            int Height;
            switch (CheckAlign)
            {
                case ContentAlignment.TopCenter:
                    Width = Math.Max(_glyphSize, (int)textSize.Width);
                    Height = (int)textSize.Height + _glyphSize;
                    break;
                case ContentAlignment.MiddleCenter:
                    Width = Math.Max(_glyphSize, (int)textSize.Width);
                    Height = Math.Max(_glyphSize, (int)textSize.Height);
                    break;
                case ContentAlignment.BottomCenter:
                    Width = Math.Max(_glyphSize, (int)textSize.Width);
                    Height = (int)textSize.Height + _glyphSize;
                    break;
                default:
                    Width = (int)textSize.Width + _glyphSize;
                    Height = Math.Max(_glyphSize, (int)textSize.Height);
                    break;
            }
            Size = new Size(Width, Height);
        }
        /// <summary>
        /// Builds the check-mark outline as a closed polygon in a 16x16 box. Scale is 16/size, so
        /// the constructor's call with 16 uses the coordinates unchanged.
        /// </summary>
        private GraphicsPath CreateCheckMark(float size)
        {
            float scale = 16f / size;
            GraphicsPath path = new GraphicsPath();
            path.AddLines(new PointF[]
			{
				new PointF(12.58f * scale, 3.46f * scale),
				new PointF(7.06f * scale, 8.98f * scale),
				new PointF(3.42f * scale, 5.33f * scale),
				new PointF(1.64f * scale, 7.11f * scale),
				new PointF(5.29f * scale, 10.76f * scale),
				new PointF(7.06f * scale, 12.54f * scale),
				new PointF(8.84f * scale, 10.76f * scale),
				new PointF(14.36f * scale, 5.24f * scale)
			});
            path.CloseAllFigures();
            return path;
        }
        private GraphicsPath CreateSquare(RectangleF rect)
        {
            GraphicsPath path = new GraphicsPath();
            path.AddRectangle(rect);
            return path;
        }
        /// <summary>
        /// Maps sourceRect onto destinationRect with separate x and y scaling. For source (0, 0,
        /// 16, 16) onto (84, 7, 24, 24), the scale is 1.5 and the translation is (84, 7), so source
        /// point (16, 16) lands at (108, 31).
        /// </summary>
        private Matrix GetStretchMatrix(RectangleF sourceRect, RectangleF destinationRect)
        {
            // スケールの計算
            float scaleX = destinationRect.Width / sourceRect.Width;
            float scaleY = destinationRect.Height / sourceRect.Height;
            Matrix mat = new Matrix();
            // sourceRect.{x,y}を0, 0にした上でdestinationRect.{x,y}に移動
            // 行列は右から左に適用されるからsourceRectについての演算なのにdestinationRectの設定値を使っていて一見おかしいように思うのですが、
            // GraphicsPathはまだ変換されてなくてsourceRectの値の中にあるのでこれでよいのです。
            mat.Translate(destinationRect.X - sourceRect.X * scaleX, destinationRect.Y - sourceRect.Y * scaleY);
            mat.Scale(scaleX, scaleY);
            return mat;
        }

        #region "Component Designer generated code"

        /// <summary> 
        /// 必要なデザイナ変数です。
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary> 
        /// 使用中のリソースをすべてクリーンアップします。
        /// </summary>
        /// <param name="disposing">マネージ リソースを破棄する場合は true を指定し、その他の場合は false を指定します。</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (components != null)
                    components.Dispose();
                _glyphBrush.Dispose();
                _glyphPath.Dispose();
                _glyphBackPath.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// [InitializeComponent】
        /// </summary>
        private void InitializeComponent()
        {
            this.SuspendLayout();
            //
            // RadioButton
            //
            this.FlatAppearance.BorderSize = 0;
            this.FlatStyle = FlatStyle.Flat;
            this.ResumeLayout(false);

        }

        #endregion

        /// <summary>
        /// Held for the control's lifetime and filled on every Normal-appearance paint.
        /// </summary>
        private GraphicsPath _glyphPath;
        private GraphicsPath _glyphBackPath;
    }
}
