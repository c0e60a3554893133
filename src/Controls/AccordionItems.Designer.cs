namespace ObtaFen.Net.Controls
{
    partial class AccordionItems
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
            this.accordionItem1 = new ObtaFen.Net.Controls.AccordionItem();
            this.FlowLayoutPanel1.SuspendLayout();
            this.SuspendLayout();
            // 
            // FlowLayoutPanel1
            // 
            this.FlowLayoutPanel1.Controls.Add(this.accordionItem1);
            this.FlowLayoutPanel1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.FlowLayoutPanel1.Location = new System.Drawing.Point(0, 0);
            this.FlowLayoutPanel1.Margin = new System.Windows.Forms.Padding(2);
            this.FlowLayoutPanel1.Name = "FlowLayoutPanel1";
            this.FlowLayoutPanel1.Size = new System.Drawing.Size(338, 551);
            this.FlowLayoutPanel1.TabIndex = 1;
            // 
            // accordionItem1
            // 
            this.accordionItem1.Font = new System.Drawing.Font("メイリオ", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(128)));
            this.accordionItem1.Index = 0;
            this.accordionItem1.IsChecked = false;
            this.accordionItem1.ItemCount = 0;
            this.accordionItem1.Location = new System.Drawing.Point(3, 3);
            this.accordionItem1.Name = "accordionItem1";
            this.accordionItem1.Size = new System.Drawing.Size(324, 60);
            this.accordionItem1.TabIndex = 0;
            // 
            // AccordionItems
            // 
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
            this.Controls.Add(this.FlowLayoutPanel1);
            this.Font = new System.Drawing.Font("メイリオ", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(128)));
            this.Name = "AccordionItems";
            this.Size = new System.Drawing.Size(338, 551);
            this.FlowLayoutPanel1.ResumeLayout(false);
            this.ResumeLayout(false);
        }

        private AccordionItem accordionItem1;
        private System.Windows.Forms.FlowLayoutPanel FlowLayoutPanel1;
    }
}
