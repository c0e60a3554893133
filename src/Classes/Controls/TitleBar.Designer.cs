namespace ObtaFen.Net.Classes.Controls
{
    partial class TitleBar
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
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(TitleBar));
            this.IconLabel = new System.Windows.Forms.Label();
            this.TitleLable = new System.Windows.Forms.Label();
            this.TimeLabel = new System.Windows.Forms.Label();
            this.timer1 = new System.Windows.Forms.Timer(this.components);
            this.flowLayoutPanel1 = new System.Windows.Forms.FlowLayoutPanel();
            this.Label2 = new System.Windows.Forms.Label();
            this.LabelOnOff = new System.Windows.Forms.Label();
            this.CloseLabel = new System.Windows.Forms.Label();
            this.flowLayoutPanel1.SuspendLayout();
            this.SuspendLayout();
            // 
            // IconLabel
            // 
            this.IconLabel.Location = new System.Drawing.Point(4, 4);
            this.IconLabel.Name = "IconLabel";
            this.IconLabel.Size = new System.Drawing.Size(32, 32);
            this.IconLabel.TabIndex = 0;
            // 
            // TitleLable
            // 
            this.TitleLable.AutoSize = true;
            this.TitleLable.Font = new System.Drawing.Font("メイリオ", 14.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(128)));
            this.TitleLable.ForeColor = System.Drawing.Color.Black;
            this.TitleLable.Location = new System.Drawing.Point(3, 0);
            this.TitleLable.Name = "TitleLable";
            this.TitleLable.Padding = new System.Windows.Forms.Padding(0, 6, 0, 0);
            this.TitleLable.Size = new System.Drawing.Size(131, 34);
            this.TitleLable.TabIndex = 1;
            this.TitleLable.Text = "sample title";
            // 
            // TimeLabel
            // 
            this.TimeLabel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.TimeLabel.AutoSize = true;
            this.TimeLabel.Font = new System.Drawing.Font("メイリオ", 14.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(128)));
            this.TimeLabel.ForeColor = System.Drawing.Color.DimGray;
            this.TimeLabel.Location = new System.Drawing.Point(486, 6);
            this.TimeLabel.Name = "TimeLabel";
            this.TimeLabel.Size = new System.Drawing.Size(302, 28);
            this.TimeLabel.TabIndex = 3;
            this.TimeLabel.Text = "yyyy/MM/dd(sss) HH:mm:ss";
            // 
            // timer1
            // 
            this.timer1.Enabled = true;
            this.timer1.Interval = 1000;
            this.timer1.Tick += new System.EventHandler(this.Timer1_Tick);
            // 
            // flowLayoutPanel1
            // 
            this.flowLayoutPanel1.Controls.Add(this.TitleLable);
            this.flowLayoutPanel1.Controls.Add(this.Label2);
            this.flowLayoutPanel1.Controls.Add(this.LabelOnOff);
            this.flowLayoutPanel1.Location = new System.Drawing.Point(48, 0);
            this.flowLayoutPanel1.Name = "flowLayoutPanel1";
            this.flowLayoutPanel1.Size = new System.Drawing.Size(420, 40);
            this.flowLayoutPanel1.TabIndex = 4;
            // 
            // Label2
            // 
            this.Label2.AutoSize = true;
            this.Label2.Font = new System.Drawing.Font("メイリオ", 14.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(128)));
            this.Label2.ForeColor = System.Drawing.Color.Yellow;
            this.Label2.Location = new System.Drawing.Point(140, 0);
            this.Label2.Name = "Label2";
            this.Label2.Padding = new System.Windows.Forms.Padding(24, 6, 0, 0);
            this.Label2.Size = new System.Drawing.Size(93, 34);
            this.Label2.TabIndex = 3;
            this.Label2.Text = "拡大鏡";
            // 
            // LabelOnOff
            // 
            this.LabelOnOff.Image = global::ObtaFen.Net.Properties.Resources.OFF32;
            this.LabelOnOff.Location = new System.Drawing.Point(239, 0);
            this.LabelOnOff.Name = "LabelOnOff";
            this.LabelOnOff.Padding = new System.Windows.Forms.Padding(0, 4, 0, 0);
            this.LabelOnOff.Size = new System.Drawing.Size(32, 32);
            this.LabelOnOff.TabIndex = 2;
            this.LabelOnOff.Click += new System.EventHandler(this.LabelOnOff_Click);
            // 
            // CloseLabel
            // 
            this.CloseLabel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.CloseLabel.Cursor = System.Windows.Forms.Cursors.Hand;
            this.CloseLabel.Image = ((System.Drawing.Image)(resources.GetObject("CloseLabel.Image")));
            this.CloseLabel.Location = new System.Drawing.Point(797, 4);
            this.CloseLabel.Name = "CloseLabel";
            this.CloseLabel.Size = new System.Drawing.Size(32, 32);
            this.CloseLabel.TabIndex = 2;
            this.CloseLabel.Click += new System.EventHandler(this.CloseLabel_Click);
            // 
            // TitleBar
            // 
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
            this.BackColor = System.Drawing.Color.Black;
            this.Controls.Add(this.flowLayoutPanel1);
            this.Controls.Add(this.TimeLabel);
            this.Controls.Add(this.CloseLabel);
            this.Controls.Add(this.IconLabel);
            this.DoubleBuffered = true;
            this.Name = "TitleBar";
            this.Padding = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.Size = new System.Drawing.Size(833, 40);
            this.MouseEnter += new System.EventHandler(this.TitleBar_MouseEnter);
            this.flowLayoutPanel1.ResumeLayout(false);
            this.flowLayoutPanel1.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        private System.Windows.Forms.Label IconLabel;
        private System.Windows.Forms.Label TitleLable;
        private System.Windows.Forms.Label CloseLabel;
        private System.Windows.Forms.Label TimeLabel;
        private System.Windows.Forms.Timer timer1;
        private System.Windows.Forms.FlowLayoutPanel flowLayoutPanel1;
        private System.Windows.Forms.Label LabelOnOff;
        private System.Windows.Forms.Label Label2;
    }
}
