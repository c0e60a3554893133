/*
 * A Panel that clips itself to rounded corners at the first paint after each resize, leaving its background and child
 * controls to the base Panel drawing.
 */
using System.ComponentModel;
using System.Windows.Forms;

namespace ObtaFen.Net.Controls
{
    public class PanelEx : Panel
    {
        private System.Drawing.Size regionSize;
        public PanelEx()
        {
            InitializeComponent();
        }
        protected override void OnPaint(PaintEventArgs pe)
        {
            // Each arc sits in a 10-pixel box at one corner, giving a 5-pixel radius; the region
            // follows the current Width and Height, so after a resize it catches up at the next
            // paint. Setting it repaints the panel, so it is set only when the size changed.
            if (this.Size != regionSize)
            {
                regionSize = this.Size;
                // 角を丸く
                System.Drawing.Drawing2D.GraphicsPath path = new System.Drawing.Drawing2D.GraphicsPath();
                path.AddArc(0, 0, 10, 10, 180, 90);
                path.AddArc(this.Width - 10, 0, 10, 10, 270, 90);
                path.AddArc(this.Width - 10, this.Height - 10, 10, 10, 0, 90);
                path.AddArc(0, this.Height - 10, 10, 10, 90, 90);
                this.Region = new System.Drawing.Region(path);
                path.Dispose();
            }
            //描画処理自体は親クラスのOnPaint()メソッドを呼びだす
            base.OnPaint(pe);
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
