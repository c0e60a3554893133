/*
 * A ListView whose visible area is clipped to rounded corners each time it is resized, while the list
 * drawing itself is left to the base class.
 */
using System.ComponentModel;
using System.Windows.Forms;

namespace ObtaFen.Net.Controls
{
    public class ListViewEx : ListView
    {
        public ListViewEx()
        {
            InitializeComponent();
        }
        protected override void OnPaint(PaintEventArgs pe)
        {
            // 角を丸く
            System.Drawing.Drawing2D.GraphicsPath path = new System.Drawing.Drawing2D.GraphicsPath();
            // Each arc sits in a 10-pixel box at one corner, so every corner has a radius of 5
            // pixels; the path is rebuilt from the current size on each paint.
            path.AddArc(0, 0, 10, 10, 180, 90);
            path.AddArc(this.Width - 10, 0, 10, 10, 270, 90);
            path.AddArc(this.Width - 10, this.Height - 10, 10, 10, 0, 90);
            path.AddArc(0, this.Height - 10, 10, 10, 90, 90);
            // The region is replaced before base painting, so the drawing is clipped to the new
            // shape.
            this.Region = new System.Drawing.Region(path);
            //描画処理自体は親クラスのOnPaint()メソッドを呼びだす
            base.OnPaint(pe);
        }

        protected override void OnSizeChanged(System.EventArgs e)
        {
            base.OnSizeChanged(e);
            // 角を丸く（サイズ変更時に領域を作り直す）
            System.Drawing.Drawing2D.GraphicsPath path = new System.Drawing.Drawing2D.GraphicsPath();
            path.AddArc(0, 0, 10, 10, 180, 90);
            path.AddArc(this.Width - 10, 0, 10, 10, 270, 90);
            path.AddArc(this.Width - 10, this.Height - 10, 10, 10, 0, 90);
            path.AddArc(0, this.Height - 10, 10, 10, 90, 90);
            this.Region = new System.Drawing.Region(path);
            path.Dispose();
        }

        #region "Component Designer generated code"

        private System.ComponentModel.IContainer components = null;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            components = new System.ComponentModel.Container();
        }

        #endregion
    }
}
