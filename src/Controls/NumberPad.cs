/*
 * An empty user control with a fixed 412x294 designer size and font-based scaling; it has no
 * buttons, fields or behaviour of its own.
 */
using System.ComponentModel;
using System.Windows.Forms;

namespace ObtaFen.Net.Controls
{
    public class NumberPad : UserControl
    {
        public NumberPad()
        {
            InitializeComponent();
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
            this.SuspendLayout();
            //
            // NumberPad
            //
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Name = "NumberPad";
            this.Size = new System.Drawing.Size(412, 294);
            this.ResumeLayout(false);
        }

        #endregion
    }
}
