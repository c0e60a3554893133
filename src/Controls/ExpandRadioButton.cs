/*
 * A flat, button-style radio button used as a selectable header. It turns its text black when
 * checked and WhiteSmoke when not, and, when IsAccordion is set, draws a 16-pixel icon near its
 * right edge that shows whether it is checked. Index, Value and Detail carry caller data and are
 * never read by this class.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using ObtaFen.Net.Properties;

namespace ObtaFen.Net.Controls
{
    public class ExpandRadioButton : RadioButtonEx
    {
        private System.ComponentModel.IContainer components;

        /// <summary>
        /// Only when this is true does the Paint handler draw the icon.
        /// </summary>
        public bool IsAccordion { get; set; }

        public int Index { get; set; }

        public string Value { get; set; }

        /// <summary>
        /// Initialised on construction, so Detail is never null unless a caller sets it to null.
        /// </summary>
        public DetailValues Detail { get; set; } = new DetailValues();

        public ExpandRadioButton()
        {
            InitializeComponent();
        }

        /// <summary>
        /// The icon is 16x16, its right edge 8 pixels inside the control (Width - 24 + 16), and it
        /// is centred vertically; for example, Height 40 gives Y = 12. The resource drawn depends
        /// on Checked: 縮小16 when checked, 展開16 otherwise.
        /// </summary>
        private void RadioButtonEx_Paint(object sender, PaintEventArgs e)
        {
            Rectangle rect = default(Rectangle);
            if (!IsAccordion)
                return;

            rect.X = this.Width - 24;
            rect.Y = (this.Height - 16) / 2;
            rect.Width = 16;
            rect.Height = 16;
            if (this.Checked)
            {
                e.Graphics.DrawImage(Properties.Resources.縮小16, rect);
            }
            else
            {
                e.Graphics.DrawImage(Properties.Resources.展開16, rect);
            }
        }

        private void ExpandRadioButton_CheckedChanged(object sender, EventArgs e)
        {
            // Black text shows up against the light CheckedBackColor, and WhiteSmoke against the
            // DimGray background used when unchecked.
            if (this.Checked)
            {
                this.ForeColor = Color.Black;
            }
            else
            {
                this.ForeColor = Color.WhiteSmoke;
            }
        }

        public class DetailValues
        {
            public string CategoryId { get; set; }
            public string SubId { get; set; }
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

        private void InitializeComponent()
        {
            this.SuspendLayout();
            // 
            // ExpandRadioButton
            // 
            this.Appearance = System.Windows.Forms.Appearance.Button;
            this.BackColor = System.Drawing.Color.DimGray;
            this.FlatAppearance.BorderColor = System.Drawing.Color.FromArgb(((int)(((byte)(128)))), ((int)(((byte)(128)))), ((int)(((byte)(255)))));
            this.FlatAppearance.BorderSize = 0;
            this.FlatAppearance.CheckedBackColor = System.Drawing.Color.FromArgb(((int)(((byte)(192)))), ((int)(((byte)(192)))), ((int)(((byte)(255)))));
            this.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.Font = new System.Drawing.Font("メイリオ", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(128)));
            this.ForeColor = System.Drawing.Color.WhiteSmoke;
            this.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.Padding = new System.Windows.Forms.Padding(8, 0, 0, 0);
            this.UseVisualStyleBackColor = false;
            this.CheckedChanged += new System.EventHandler(this.ExpandRadioButton_CheckedChanged);
            this.Paint += RadioButtonEx_Paint;
            this.ResumeLayout(false);

        }
    }
}
