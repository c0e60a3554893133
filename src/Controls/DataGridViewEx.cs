/*
 * A DataGridView that is double buffered, draws its headers from the grid's own header styles
 * rather than from visual styles, and clips itself to a rounded rectangle recomputed whenever
 * its size changes.
 */
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

namespace ObtaFen.Net.Controls
{
    public class DataGridViewEx : DataGridView
    {
        private System.ComponentModel.IContainer components;
        private Size regionSize;
        public DataGridViewEx()
        {
            InitializeComponent();
            DoubleBuffered = true;
            // Without this, visual styles would override any header colours set through the column
            // header styles.
            EnableHeadersVisualStyles = false;
        }

        protected override void OnPaint(PaintEventArgs pe)
        {
            // Four 10-pixel-diameter corner arcs form a rounded rectangle; rebuilding the Region
            // whenever the size changes keeps the clip matched to the current size after resizes.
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

            base.OnPaint(pe);
        }

        /// <summary> 
        /// 使用中のリソースをすべてクリーンアップします。
        /// </summary>
        /// <param name="disposing">マネージ リソースを破棄する場合は true を指定し、その他の場合は false を指定します。</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region コンポーネント デザイナーで生成されたコード

        /// <summary> 
        /// デザイナー サポートに必要なメソッドです。このメソッドの内容を 
        /// コード エディターで変更しないでください。
        /// </summary>
        private void InitializeComponent()
        {
            components = new System.ComponentModel.Container();
        }

        #endregion
    }
}
