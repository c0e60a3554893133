namespace ObtaFen.Net.Controls
{
    partial class AccordionButton
    {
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
            // AccordionButton
            // 
            this.BackColor = System.Drawing.Color.DimGray;
            this.FlatAppearance.BorderColor = System.Drawing.Color.FromArgb(((int)(((byte)(128)))), ((int)(((byte)(128)))), ((int)(((byte)(255)))));
            this.FlatAppearance.BorderSize = 0;
            this.Font = new System.Drawing.Font("メイリオ", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(128)));
            this.UseVisualStyleBackColor = false;
            this.Click += new System.EventHandler(this.AccordionButton_Click);
            this.Paint += new System.Windows.Forms.PaintEventHandler(this.AccordionButton_Paint);
            this.ResumeLayout(false);
        }
    }
}
