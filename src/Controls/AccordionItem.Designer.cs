namespace ObtaFen.Net.Controls
{
    partial class AccordionItem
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
            this.FlowLayoutPanel1 = new System.Windows.Forms.FlowLayoutPanel();
            this.panel1 = new System.Windows.Forms.Panel();
            this.AccordionButton1 = new ObtaFen.Net.Controls.AccordionButton();
            this.SuspendLayout();
            // 
            // FlowLayoutPanel1
            // 
            this.FlowLayoutPanel1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.FlowLayoutPanel1.Location = new System.Drawing.Point(32, 48);
            this.FlowLayoutPanel1.Margin = new System.Windows.Forms.Padding(0);
            this.FlowLayoutPanel1.Name = "FlowLayoutPanel1";
            this.FlowLayoutPanel1.Size = new System.Drawing.Size(292, 344);
            this.FlowLayoutPanel1.TabIndex = 6;
            // 
            // panel1
            // 
            this.panel1.Dock = System.Windows.Forms.DockStyle.Left;
            this.panel1.Location = new System.Drawing.Point(0, 48);
            this.panel1.Name = "panel1";
            this.panel1.Size = new System.Drawing.Size(32, 344);
            this.panel1.TabIndex = 7;
            // 
            // AccordionButton1
            // 
            this.AccordionButton1.BackColor = System.Drawing.Color.DimGray;
            this.AccordionButton1.Checked = false;
            this.AccordionButton1.Dock = System.Windows.Forms.DockStyle.Top;
            this.AccordionButton1.FlatAppearance.BorderSize = 0;
            this.AccordionButton1.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.AccordionButton1.Font = new System.Drawing.Font("メイリオ", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(128)));
            this.AccordionButton1.ForeColor = System.Drawing.Color.WhiteSmoke;
            this.AccordionButton1.Location = new System.Drawing.Point(0, 0);
            this.AccordionButton1.Name = "AccordionButton1";
            this.AccordionButton1.Size = new System.Drawing.Size(324, 48);
            this.AccordionButton1.TabIndex = 0;
            this.AccordionButton1.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.AccordionButton1.UseVisualStyleBackColor = false;
            this.AccordionButton1.CheckedChanged += new System.EventHandler(this.AccordionButton1_CheckedChanged);
            // 
            // AccordionItem
            // 
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
            this.Controls.Add(this.FlowLayoutPanel1);
            this.Controls.Add(this.panel1);
            this.Controls.Add(this.AccordionButton1);
            this.Font = new System.Drawing.Font("メイリオ", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(128)));
            this.Name = "AccordionItem";
            this.Size = new System.Drawing.Size(324, 392);
            this.ResumeLayout(false);
        }

        private System.Windows.Forms.FlowLayoutPanel FlowLayoutPanel1;
        private System.Windows.Forms.Panel panel1;
        private AccordionButton AccordionButton1;
    }
}
