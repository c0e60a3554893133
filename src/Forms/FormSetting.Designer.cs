namespace ObtaFen.Net.Forms
{
    partial class FormSetting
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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(FormSetting));
            this.panelEx6 = new ObtaFen.Net.Controls.PanelEx();
            this.panelEx7 = new ObtaFen.Net.Controls.PanelEx();
            this.labelTouchKeyboardTitle = new System.Windows.Forms.Label();
            this.RadioButtonEx_TouchKeyboardOff = new ObtaFen.Net.Controls.RadioButtonEx();
            this.RadioButtonEx_TouchKeyboardOn = new ObtaFen.Net.Controls.RadioButtonEx();
            this.labelTouchKeyboardNote = new System.Windows.Forms.Label();
            this.panelEx8 = new ObtaFen.Net.Controls.PanelEx();
            this.labelBackModeTitle = new System.Windows.Forms.Label();
            this.Panel_DrinkBackMode = new System.Windows.Forms.Panel();
            this.labelDrinkBackMode = new System.Windows.Forms.Label();
            this.RadioButtonEx_DrinkBackRate = new ObtaFen.Net.Controls.RadioButtonEx();
            this.RadioButtonEx_DrinkBackFlat = new ObtaFen.Net.Controls.RadioButtonEx();
            this.Panel_BottleBackMode = new System.Windows.Forms.Panel();
            this.labelBottleBackMode = new System.Windows.Forms.Label();
            this.RadioButtonEx_BottleBackRate = new ObtaFen.Net.Controls.RadioButtonEx();
            this.RadioButtonEx_BottleBackFlat = new ObtaFen.Net.Controls.RadioButtonEx();
            this.panelEx9 = new ObtaFen.Net.Controls.PanelEx();
            this.labelTimeGuideTitle = new System.Windows.Forms.Label();
            this.RadioButtonEx_TimeGuideOff = new ObtaFen.Net.Controls.RadioButtonEx();
            this.RadioButtonEx_TimeGuideOn = new ObtaFen.Net.Controls.RadioButtonEx();
            this.labelTimeGuideNote = new System.Windows.Forms.Label();
            this.Panel_Delivery = new System.Windows.Forms.Panel();
            this.label26 = new System.Windows.Forms.Label();
            this.NumericUpDown_Delivery = new System.Windows.Forms.NumericUpDown();
            this.label25 = new System.Windows.Forms.Label();
            this.RadioButtonEx_DeliveryOn = new ObtaFen.Net.Controls.RadioButtonEx();
            this.RadioButtonEx_DeliveryOff = new ObtaFen.Net.Controls.RadioButtonEx();
            this.label24 = new System.Windows.Forms.Label();
            this.panelEx5 = new ObtaFen.Net.Controls.PanelEx();
            this.RadioButtonEx_PaymentFeeOn = new ObtaFen.Net.Controls.RadioButtonEx();
            this.label5 = new System.Windows.Forms.Label();
            this.RadioButtonEx_PaymentFeeOff = new ObtaFen.Net.Controls.RadioButtonEx();
            this.CheckBoxEx_PaymentFeeOption = new ObtaFen.Net.Controls.CheckBoxEx();
            this.Panel_PaymentFee = new System.Windows.Forms.Panel();
            this.NumericUpDown_PaymentFee = new System.Windows.Forms.NumericUpDown();
            this.label16 = new System.Windows.Forms.Label();
            this.label6 = new System.Windows.Forms.Label();
            this.panelEx3 = new ObtaFen.Net.Controls.PanelEx();
            this.CheckBoxEx_HourlyRateOption = new ObtaFen.Net.Controls.CheckBoxEx();
            this.RadioButtonEx_ServiceFeeOn = new ObtaFen.Net.Controls.RadioButtonEx();
            this.label3 = new System.Windows.Forms.Label();
            this.RadioButtonEx_ServiceFeeOff = new ObtaFen.Net.Controls.RadioButtonEx();
            this.Panel_ServiceFee = new System.Windows.Forms.Panel();
            this.NumericUpDown_ServiceFee = new System.Windows.Forms.NumericUpDown();
            this.label23 = new System.Windows.Forms.Label();
            this.panelEx2 = new ObtaFen.Net.Controls.PanelEx();
            this.RadioButtonEx_AppetizerOn = new ObtaFen.Net.Controls.RadioButtonEx();
            this.label2 = new System.Windows.Forms.Label();
            this.RadioButtonEx_AppetizerOff = new ObtaFen.Net.Controls.RadioButtonEx();
            this.Panel_Appetizer = new System.Windows.Forms.Panel();
            this.label10 = new System.Windows.Forms.Label();
            this.NumericUpDown_Appetizer = new System.Windows.Forms.NumericUpDown();
            this.panelEx1 = new ObtaFen.Net.Controls.PanelEx();
            this.RadioButtonEx_TableChargeOn = new ObtaFen.Net.Controls.RadioButtonEx();
            this.RadioButtonEx_TableChargeOff = new ObtaFen.Net.Controls.RadioButtonEx();
            this.label1 = new System.Windows.Forms.Label();
            this.Panel_TableCharge = new System.Windows.Forms.Panel();
            this.label8 = new System.Windows.Forms.Label();
            this.NumericUpDown_Table = new System.Windows.Forms.NumericUpDown();
            this.label7 = new System.Windows.Forms.Label();
            this.NumericUpDown_Counter = new System.Windows.Forms.NumericUpDown();
            this.CheckBoxEx_Counter = new ObtaFen.Net.Controls.CheckBoxEx();
            this.CheckBoxEx_Table = new ObtaFen.Net.Controls.CheckBoxEx();
            this.ButtonCancel = new ObtaFen.Net.Controls.ButtonEx();
            this.ButtonOK = new ObtaFen.Net.Controls.ButtonEx();
            this.TitleBar1 = new ObtaFen.Net.Classes.Controls.TitleBar();
            this.panelEx6.SuspendLayout();
            this.panelEx7.SuspendLayout();
            this.panelEx8.SuspendLayout();
            this.Panel_DrinkBackMode.SuspendLayout();
            this.Panel_BottleBackMode.SuspendLayout();
            this.panelEx9.SuspendLayout();
            this.Panel_Delivery.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.NumericUpDown_Delivery)).BeginInit();
            this.panelEx5.SuspendLayout();
            this.Panel_PaymentFee.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.NumericUpDown_PaymentFee)).BeginInit();
            this.panelEx3.SuspendLayout();
            this.Panel_ServiceFee.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.NumericUpDown_ServiceFee)).BeginInit();
            this.panelEx2.SuspendLayout();
            this.Panel_Appetizer.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.NumericUpDown_Appetizer)).BeginInit();
            this.panelEx1.SuspendLayout();
            this.Panel_TableCharge.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.NumericUpDown_Table)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.NumericUpDown_Counter)).BeginInit();
            this.SuspendLayout();
            // 
            // panelEx6
            // 
            this.panelEx6.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(147)))), ((int)(((byte)(131)))), ((int)(((byte)(120)))));
            this.panelEx6.Controls.Add(this.Panel_Delivery);
            this.panelEx6.Controls.Add(this.RadioButtonEx_DeliveryOn);
            this.panelEx6.Controls.Add(this.RadioButtonEx_DeliveryOff);
            this.panelEx6.Controls.Add(this.label24);
            this.panelEx6.Font = new System.Drawing.Font("メイリオ", 18F, System.Drawing.FontStyle.Bold);
            this.panelEx6.Location = new System.Drawing.Point(1438, 60);
            this.panelEx6.Name = "panelEx6";
            this.panelEx6.Size = new System.Drawing.Size(452, 212);
            this.panelEx6.TabIndex = 83;
            // 
            // Panel_Delivery
            // 
            this.Panel_Delivery.Controls.Add(this.label26);
            this.Panel_Delivery.Controls.Add(this.NumericUpDown_Delivery);
            this.Panel_Delivery.Controls.Add(this.label25);
            this.Panel_Delivery.Location = new System.Drawing.Point(72, 96);
            this.Panel_Delivery.Name = "Panel_Delivery";
            this.Panel_Delivery.Size = new System.Drawing.Size(318, 54);
            this.Panel_Delivery.TabIndex = 98;
            // 
            // label26
            // 
            this.label26.Location = new System.Drawing.Point(18, 6);
            this.label26.Name = "label26";
            this.label26.Size = new System.Drawing.Size(138, 42);
            this.label26.TabIndex = 97;
            this.label26.Text = "配達料金：";
            this.label26.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // NumericUpDown_Delivery
            // 
            this.NumericUpDown_Delivery.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.NumericUpDown_Delivery.Increment = new decimal(new int[] { 100, 0, 0, 0 });
            this.NumericUpDown_Delivery.Location = new System.Drawing.Point(150, 6);
            this.NumericUpDown_Delivery.Maximum = new decimal(new int[] { 10000, 0, 0, 0 });
            this.NumericUpDown_Delivery.Name = "NumericUpDown_Delivery";
            this.NumericUpDown_Delivery.Size = new System.Drawing.Size(120, 43);
            this.NumericUpDown_Delivery.TabIndex = 93;
            this.NumericUpDown_Delivery.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
            this.NumericUpDown_Delivery.ThousandsSeparator = true;
            this.NumericUpDown_Delivery.Enter += new System.EventHandler(this.NumericUpDown_Enter);
            this.NumericUpDown_Delivery.Leave += new System.EventHandler(this.NumericUpDown_Leave);
            // 
            // label25
            // 
            this.label25.Location = new System.Drawing.Point(276, 18);
            this.label25.Name = "label25";
            this.label25.Size = new System.Drawing.Size(36, 30);
            this.label25.TabIndex = 94;
            this.label25.Text = "円";
            this.label25.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // RadioButtonEx_DeliveryOn
            // 
            this.RadioButtonEx_DeliveryOn.Location = new System.Drawing.Point(114, 54);
            this.RadioButtonEx_DeliveryOn.Name = "RadioButtonEx_DeliveryOn";
            this.RadioButtonEx_DeliveryOn.Size = new System.Drawing.Size(73, 38);
            this.RadioButtonEx_DeliveryOn.TabIndex = 96;
            this.RadioButtonEx_DeliveryOn.TabStop = true;
            this.RadioButtonEx_DeliveryOn.Text = "あり";
            this.RadioButtonEx_DeliveryOn.UseVisualStyleBackColor = true;
            // 
            // RadioButtonEx_DeliveryOff
            // 
            this.RadioButtonEx_DeliveryOff.Location = new System.Drawing.Point(18, 54);
            this.RadioButtonEx_DeliveryOff.Name = "RadioButtonEx_DeliveryOff";
            this.RadioButtonEx_DeliveryOff.Size = new System.Drawing.Size(73, 38);
            this.RadioButtonEx_DeliveryOff.TabIndex = 95;
            this.RadioButtonEx_DeliveryOff.TabStop = true;
            this.RadioButtonEx_DeliveryOff.Text = "なし";
            this.RadioButtonEx_DeliveryOff.UseVisualStyleBackColor = true;
            this.RadioButtonEx_DeliveryOff.CheckedChanged += new System.EventHandler(this.RadioButtonEx_DeliveryOff_CheckedChanged);
            // 
            // label24
            // 
            this.label24.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(75)))), ((int)(((byte)(75)))), ((int)(((byte)(75)))));
            this.label24.Dock = System.Windows.Forms.DockStyle.Top;
            this.label24.Font = new System.Drawing.Font("メイリオ", 18F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(128)));
            this.label24.ForeColor = System.Drawing.Color.WhiteSmoke;
            this.label24.Location = new System.Drawing.Point(0, 0);
            this.label24.Name = "label24";
            this.label24.Padding = new System.Windows.Forms.Padding(8, 0, 0, 0);
            this.label24.Size = new System.Drawing.Size(396, 42);
            this.label24.TabIndex = 3;
            this.label24.Text = "配達";
            this.label24.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // panelEx5
            // 
            this.panelEx5.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(147)))), ((int)(((byte)(131)))), ((int)(((byte)(120)))));
            this.panelEx5.Controls.Add(this.RadioButtonEx_PaymentFeeOn);
            this.panelEx5.Controls.Add(this.label5);
            this.panelEx5.Controls.Add(this.RadioButtonEx_PaymentFeeOff);
            this.panelEx5.Controls.Add(this.CheckBoxEx_PaymentFeeOption);
            this.panelEx5.Controls.Add(this.Panel_PaymentFee);
            this.panelEx5.Font = new System.Drawing.Font("メイリオ", 18F, System.Drawing.FontStyle.Bold);
            this.panelEx5.Location = new System.Drawing.Point(28, 290);
            this.panelEx5.Name = "panelEx5";
            this.panelEx5.Size = new System.Drawing.Size(1862, 286);
            this.panelEx5.TabIndex = 82;
            // 
            // RadioButtonEx_PaymentFeeOn
            // 
            this.RadioButtonEx_PaymentFeeOn.Location = new System.Drawing.Point(114, 54);
            this.RadioButtonEx_PaymentFeeOn.Name = "RadioButtonEx_PaymentFeeOn";
            this.RadioButtonEx_PaymentFeeOn.Size = new System.Drawing.Size(73, 38);
            this.RadioButtonEx_PaymentFeeOn.TabIndex = 103;
            this.RadioButtonEx_PaymentFeeOn.TabStop = true;
            this.RadioButtonEx_PaymentFeeOn.Text = "あり";
            this.RadioButtonEx_PaymentFeeOn.UseVisualStyleBackColor = true;
            // 
            // label5
            // 
            this.label5.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(75)))), ((int)(((byte)(75)))), ((int)(((byte)(75)))));
            this.label5.Dock = System.Windows.Forms.DockStyle.Top;
            this.label5.Font = new System.Drawing.Font("メイリオ", 18F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(128)));
            this.label5.ForeColor = System.Drawing.Color.WhiteSmoke;
            this.label5.Location = new System.Drawing.Point(0, 0);
            this.label5.Name = "label5";
            this.label5.Padding = new System.Windows.Forms.Padding(8, 0, 0, 0);
            this.label5.Size = new System.Drawing.Size(1862, 42);
            this.label5.TabIndex = 3;
            this.label5.Text = "カード決済手数料";
            this.label5.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // RadioButtonEx_PaymentFeeOff
            // 
            this.RadioButtonEx_PaymentFeeOff.Location = new System.Drawing.Point(18, 54);
            this.RadioButtonEx_PaymentFeeOff.Name = "RadioButtonEx_PaymentFeeOff";
            this.RadioButtonEx_PaymentFeeOff.Size = new System.Drawing.Size(73, 38);
            this.RadioButtonEx_PaymentFeeOff.TabIndex = 102;
            this.RadioButtonEx_PaymentFeeOff.TabStop = true;
            this.RadioButtonEx_PaymentFeeOff.Text = "なし";
            this.RadioButtonEx_PaymentFeeOff.UseVisualStyleBackColor = true;
            this.RadioButtonEx_PaymentFeeOff.CheckedChanged += new System.EventHandler(this.RadioButtonEx_PaymentFeeOff_CheckedChanged);
            // 
            // CheckBoxEx_PaymentFeeOption
            // 
            this.CheckBoxEx_PaymentFeeOption.Location = new System.Drawing.Point(402, 54);
            this.CheckBoxEx_PaymentFeeOption.Name = "CheckBoxEx_PaymentFeeOption";
            this.CheckBoxEx_PaymentFeeOption.Size = new System.Drawing.Size(468, 38);
            this.CheckBoxEx_PaymentFeeOption.TabIndex = 101;
            this.CheckBoxEx_PaymentFeeOption.Text = "サービス料金としてレシートに出力する";
            this.CheckBoxEx_PaymentFeeOption.UseVisualStyleBackColor = true;
            // 
            // Panel_PaymentFee
            // 
            this.Panel_PaymentFee.Controls.Add(this.NumericUpDown_PaymentFee);
            this.Panel_PaymentFee.Controls.Add(this.label16);
            this.Panel_PaymentFee.Controls.Add(this.label6);
            this.Panel_PaymentFee.Location = new System.Drawing.Point(24, 102);
            this.Panel_PaymentFee.Name = "Panel_PaymentFee";
            this.Panel_PaymentFee.Size = new System.Drawing.Size(1814, 174);
            this.Panel_PaymentFee.TabIndex = 100;
            // 
            // NumericUpDown_PaymentFee
            // 
            this.NumericUpDown_PaymentFee.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.NumericUpDown_PaymentFee.Location = new System.Drawing.Point(42, 6);
            this.NumericUpDown_PaymentFee.Name = "NumericUpDown_PaymentFee";
            this.NumericUpDown_PaymentFee.Size = new System.Drawing.Size(120, 43);
            this.NumericUpDown_PaymentFee.TabIndex = 100;
            this.NumericUpDown_PaymentFee.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
            this.NumericUpDown_PaymentFee.Enter += new System.EventHandler(this.NumericUpDown_Enter);
            this.NumericUpDown_PaymentFee.Leave += new System.EventHandler(this.NumericUpDown_Leave);
            // 
            // label16
            // 
            this.label16.Location = new System.Drawing.Point(168, 12);
            this.label16.Name = "label16";
            this.label16.Size = new System.Drawing.Size(36, 30);
            this.label16.TabIndex = 99;
            this.label16.Text = "%";
            this.label16.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // label6
            // 
            this.label6.ForeColor = System.Drawing.Color.Blue;
            this.label6.Location = new System.Drawing.Point(12, 56);
            this.label6.Name = "label6";
            this.label6.Size = new System.Drawing.Size(1790, 112);
            this.label6.TabIndex = 83;
            this.label6.Text = "クレジットカードの決済手数料を消費者に請求することは加盟店規約違反であり法律違反ではありません。\r\nしかし、加盟店が消費者に手数料を上乗せして請求した場合、カード会社との契約違反となり、加盟店は最悪の場合、加盟店から除外される可能性があります。";
            this.label6.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // panelEx3
            // 
            this.panelEx3.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(147)))), ((int)(((byte)(131)))), ((int)(((byte)(120)))));
            this.panelEx3.Controls.Add(this.CheckBoxEx_HourlyRateOption);
            this.panelEx3.Controls.Add(this.RadioButtonEx_ServiceFeeOn);
            this.panelEx3.Controls.Add(this.label3);
            this.panelEx3.Controls.Add(this.RadioButtonEx_ServiceFeeOff);
            this.panelEx3.Controls.Add(this.Panel_ServiceFee);
            this.panelEx3.Font = new System.Drawing.Font("メイリオ", 18F, System.Drawing.FontStyle.Bold);
            this.panelEx3.Location = new System.Drawing.Point(968, 60);
            this.panelEx3.Name = "panelEx3";
            this.panelEx3.Size = new System.Drawing.Size(452, 212);
            this.panelEx3.TabIndex = 80;
            // 
            // CheckBoxEx_HourlyRateOption
            // 
            this.CheckBoxEx_HourlyRateOption.AutoSize = false;
            this.CheckBoxEx_HourlyRateOption.Font = new System.Drawing.Font("メイリオ", 13.5F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(128)));
            this.CheckBoxEx_HourlyRateOption.Location = new System.Drawing.Point(18, 158);
            this.CheckBoxEx_HourlyRateOption.Name = "CheckBoxEx_HourlyRateOption";
            this.CheckBoxEx_HourlyRateOption.Size = new System.Drawing.Size(360, 36);
            this.CheckBoxEx_HourlyRateOption.TabIndex = 92;
            this.CheckBoxEx_HourlyRateOption.Text = "時間料金はサービス料から除外";
            this.CheckBoxEx_HourlyRateOption.UseVisualStyleBackColor = true;
            // 
            // RadioButtonEx_ServiceFeeOn
            // 
            this.RadioButtonEx_ServiceFeeOn.Location = new System.Drawing.Point(114, 54);
            this.RadioButtonEx_ServiceFeeOn.Name = "RadioButtonEx_ServiceFeeOn";
            this.RadioButtonEx_ServiceFeeOn.Size = new System.Drawing.Size(73, 38);
            this.RadioButtonEx_ServiceFeeOn.TabIndex = 91;
            this.RadioButtonEx_ServiceFeeOn.TabStop = true;
            this.RadioButtonEx_ServiceFeeOn.Text = "あり";
            this.RadioButtonEx_ServiceFeeOn.UseVisualStyleBackColor = true;
            // 
            // label3
            // 
            this.label3.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(75)))), ((int)(((byte)(75)))), ((int)(((byte)(75)))));
            this.label3.Dock = System.Windows.Forms.DockStyle.Top;
            this.label3.Font = new System.Drawing.Font("メイリオ", 18F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(128)));
            this.label3.ForeColor = System.Drawing.Color.WhiteSmoke;
            this.label3.Location = new System.Drawing.Point(0, 0);
            this.label3.Name = "label3";
            this.label3.Padding = new System.Windows.Forms.Padding(8, 0, 0, 0);
            this.label3.Size = new System.Drawing.Size(396, 42);
            this.label3.TabIndex = 3;
            this.label3.Text = "サービス提供料";
            this.label3.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // RadioButtonEx_ServiceFeeOff
            // 
            this.RadioButtonEx_ServiceFeeOff.Location = new System.Drawing.Point(18, 54);
            this.RadioButtonEx_ServiceFeeOff.Name = "RadioButtonEx_ServiceFeeOff";
            this.RadioButtonEx_ServiceFeeOff.Size = new System.Drawing.Size(73, 38);
            this.RadioButtonEx_ServiceFeeOff.TabIndex = 90;
            this.RadioButtonEx_ServiceFeeOff.TabStop = true;
            this.RadioButtonEx_ServiceFeeOff.Text = "なし";
            this.RadioButtonEx_ServiceFeeOff.UseVisualStyleBackColor = true;
            this.RadioButtonEx_ServiceFeeOff.CheckedChanged += new System.EventHandler(this.RadioButtonEx_ServiceFeeOff_CheckedChanged);
            // 
            // Panel_ServiceFee
            // 
            this.Panel_ServiceFee.Controls.Add(this.NumericUpDown_ServiceFee);
            this.Panel_ServiceFee.Controls.Add(this.label23);
            this.Panel_ServiceFee.Location = new System.Drawing.Point(96, 96);
            this.Panel_ServiceFee.Name = "Panel_ServiceFee";
            this.Panel_ServiceFee.Size = new System.Drawing.Size(192, 56);
            this.Panel_ServiceFee.TabIndex = 88;
            // 
            // NumericUpDown_ServiceFee
            // 
            this.NumericUpDown_ServiceFee.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.NumericUpDown_ServiceFee.Location = new System.Drawing.Point(6, 6);
            this.NumericUpDown_ServiceFee.Name = "NumericUpDown_ServiceFee";
            this.NumericUpDown_ServiceFee.Size = new System.Drawing.Size(120, 43);
            this.NumericUpDown_ServiceFee.TabIndex = 92;
            this.NumericUpDown_ServiceFee.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
            this.NumericUpDown_ServiceFee.Enter += new System.EventHandler(this.NumericUpDown_Enter);
            this.NumericUpDown_ServiceFee.Leave += new System.EventHandler(this.NumericUpDown_Leave);
            // 
            // label23
            // 
            this.label23.Location = new System.Drawing.Point(132, 16);
            this.label23.Name = "label23";
            this.label23.Size = new System.Drawing.Size(42, 30);
            this.label23.TabIndex = 101;
            this.label23.Text = "%";
            this.label23.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // panelEx2
            // 
            this.panelEx2.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(147)))), ((int)(((byte)(131)))), ((int)(((byte)(120)))));
            this.panelEx2.Controls.Add(this.RadioButtonEx_AppetizerOn);
            this.panelEx2.Controls.Add(this.label2);
            this.panelEx2.Controls.Add(this.RadioButtonEx_AppetizerOff);
            this.panelEx2.Controls.Add(this.Panel_Appetizer);
            this.panelEx2.Font = new System.Drawing.Font("メイリオ", 18F, System.Drawing.FontStyle.Bold);
            this.panelEx2.Location = new System.Drawing.Point(498, 60);
            this.panelEx2.Name = "panelEx2";
            this.panelEx2.Size = new System.Drawing.Size(452, 212);
            this.panelEx2.TabIndex = 80;
            // 
            // RadioButtonEx_AppetizerOn
            // 
            this.RadioButtonEx_AppetizerOn.Location = new System.Drawing.Point(114, 54);
            this.RadioButtonEx_AppetizerOn.Name = "RadioButtonEx_AppetizerOn";
            this.RadioButtonEx_AppetizerOn.Size = new System.Drawing.Size(73, 38);
            this.RadioButtonEx_AppetizerOn.TabIndex = 91;
            this.RadioButtonEx_AppetizerOn.TabStop = true;
            this.RadioButtonEx_AppetizerOn.Text = "あり";
            this.RadioButtonEx_AppetizerOn.UseVisualStyleBackColor = true;
            // 
            // label2
            // 
            this.label2.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(75)))), ((int)(((byte)(75)))), ((int)(((byte)(75)))));
            this.label2.Dock = System.Windows.Forms.DockStyle.Top;
            this.label2.Font = new System.Drawing.Font("メイリオ", 18F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(128)));
            this.label2.ForeColor = System.Drawing.Color.WhiteSmoke;
            this.label2.Location = new System.Drawing.Point(0, 0);
            this.label2.Name = "label2";
            this.label2.Padding = new System.Windows.Forms.Padding(8, 0, 0, 0);
            this.label2.Size = new System.Drawing.Size(396, 42);
            this.label2.TabIndex = 3;
            this.label2.Text = "お通し";
            this.label2.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // RadioButtonEx_AppetizerOff
            // 
            this.RadioButtonEx_AppetizerOff.Location = new System.Drawing.Point(18, 54);
            this.RadioButtonEx_AppetizerOff.Name = "RadioButtonEx_AppetizerOff";
            this.RadioButtonEx_AppetizerOff.Size = new System.Drawing.Size(73, 38);
            this.RadioButtonEx_AppetizerOff.TabIndex = 90;
            this.RadioButtonEx_AppetizerOff.TabStop = true;
            this.RadioButtonEx_AppetizerOff.Text = "なし";
            this.RadioButtonEx_AppetizerOff.UseVisualStyleBackColor = true;
            this.RadioButtonEx_AppetizerOff.CheckedChanged += new System.EventHandler(this.RadioButtonEx_AppetizerOff_CheckedChanged);
            // 
            // Panel_Appetizer
            // 
            this.Panel_Appetizer.Controls.Add(this.label10);
            this.Panel_Appetizer.Controls.Add(this.NumericUpDown_Appetizer);
            this.Panel_Appetizer.Location = new System.Drawing.Point(96, 96);
            this.Panel_Appetizer.Name = "Panel_Appetizer";
            this.Panel_Appetizer.Size = new System.Drawing.Size(198, 60);
            this.Panel_Appetizer.TabIndex = 88;
            // 
            // label10
            // 
            this.label10.Location = new System.Drawing.Point(132, 18);
            this.label10.Name = "label10";
            this.label10.Size = new System.Drawing.Size(36, 30);
            this.label10.TabIndex = 90;
            this.label10.Text = "円";
            this.label10.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // NumericUpDown_Appetizer
            // 
            this.NumericUpDown_Appetizer.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.NumericUpDown_Appetizer.Increment = new decimal(new int[] { 10, 0, 0, 0 });
            this.NumericUpDown_Appetizer.Location = new System.Drawing.Point(6, 6);
            this.NumericUpDown_Appetizer.Maximum = new decimal(new int[] { 10000, 0, 0, 0 });
            this.NumericUpDown_Appetizer.Name = "NumericUpDown_Appetizer";
            this.NumericUpDown_Appetizer.Size = new System.Drawing.Size(120, 43);
            this.NumericUpDown_Appetizer.TabIndex = 87;
            this.NumericUpDown_Appetizer.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
            this.NumericUpDown_Appetizer.ThousandsSeparator = true;
            this.NumericUpDown_Appetizer.Enter += new System.EventHandler(this.NumericUpDown_Enter);
            this.NumericUpDown_Appetizer.Leave += new System.EventHandler(this.NumericUpDown_Leave);
            // 
            // panelEx1
            // 
            this.panelEx1.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(147)))), ((int)(((byte)(131)))), ((int)(((byte)(120)))));
            this.panelEx1.Controls.Add(this.RadioButtonEx_TableChargeOn);
            this.panelEx1.Controls.Add(this.RadioButtonEx_TableChargeOff);
            this.panelEx1.Controls.Add(this.label1);
            this.panelEx1.Controls.Add(this.Panel_TableCharge);
            this.panelEx1.Font = new System.Drawing.Font("メイリオ", 18F, System.Drawing.FontStyle.Bold);
            this.panelEx1.Location = new System.Drawing.Point(28, 60);
            this.panelEx1.Name = "panelEx1";
            this.panelEx1.Size = new System.Drawing.Size(452, 212);
            this.panelEx1.TabIndex = 79;
            // 
            // RadioButtonEx_TableChargeOn
            // 
            this.RadioButtonEx_TableChargeOn.Location = new System.Drawing.Point(114, 54);
            this.RadioButtonEx_TableChargeOn.Name = "RadioButtonEx_TableChargeOn";
            this.RadioButtonEx_TableChargeOn.Size = new System.Drawing.Size(73, 38);
            this.RadioButtonEx_TableChargeOn.TabIndex = 89;
            this.RadioButtonEx_TableChargeOn.TabStop = true;
            this.RadioButtonEx_TableChargeOn.Text = "あり";
            this.RadioButtonEx_TableChargeOn.UseVisualStyleBackColor = true;
            // 
            // RadioButtonEx_TableChargeOff
            // 
            this.RadioButtonEx_TableChargeOff.Location = new System.Drawing.Point(18, 54);
            this.RadioButtonEx_TableChargeOff.Name = "RadioButtonEx_TableChargeOff";
            this.RadioButtonEx_TableChargeOff.Size = new System.Drawing.Size(73, 38);
            this.RadioButtonEx_TableChargeOff.TabIndex = 88;
            this.RadioButtonEx_TableChargeOff.TabStop = true;
            this.RadioButtonEx_TableChargeOff.Text = "なし";
            this.RadioButtonEx_TableChargeOff.UseVisualStyleBackColor = true;
            this.RadioButtonEx_TableChargeOff.CheckedChanged += new System.EventHandler(this.RadioButtonEx_TableChargeOff_CheckedChanged);
            // 
            // label1
            // 
            this.label1.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(75)))), ((int)(((byte)(75)))), ((int)(((byte)(75)))));
            this.label1.Dock = System.Windows.Forms.DockStyle.Top;
            this.label1.Font = new System.Drawing.Font("メイリオ", 18F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(128)));
            this.label1.ForeColor = System.Drawing.Color.WhiteSmoke;
            this.label1.Location = new System.Drawing.Point(0, 0);
            this.label1.Name = "label1";
            this.label1.Padding = new System.Windows.Forms.Padding(8, 0, 0, 0);
            this.label1.Size = new System.Drawing.Size(396, 42);
            this.label1.TabIndex = 3;
            this.label1.Text = "テーブルチャージ";
            this.label1.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // Panel_TableCharge
            // 
            this.Panel_TableCharge.Controls.Add(this.label8);
            this.Panel_TableCharge.Controls.Add(this.NumericUpDown_Table);
            this.Panel_TableCharge.Controls.Add(this.label7);
            this.Panel_TableCharge.Controls.Add(this.NumericUpDown_Counter);
            this.Panel_TableCharge.Controls.Add(this.CheckBoxEx_Counter);
            this.Panel_TableCharge.Controls.Add(this.CheckBoxEx_Table);
            this.Panel_TableCharge.Location = new System.Drawing.Point(16, 92);
            this.Panel_TableCharge.Name = "Panel_TableCharge";
            this.Panel_TableCharge.Size = new System.Drawing.Size(424, 112);
            this.Panel_TableCharge.TabIndex = 87;
            // 
            // label8
            // 
            this.label8.Location = new System.Drawing.Point(362, 66);
            this.label8.Name = "label8";
            this.label8.Size = new System.Drawing.Size(42, 34);
            this.label8.TabIndex = 92;
            this.label8.Text = "円";
            this.label8.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // NumericUpDown_Table
            // 
            this.NumericUpDown_Table.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.NumericUpDown_Table.Increment = new decimal(new int[] { 100, 0, 0, 0 });
            this.NumericUpDown_Table.Location = new System.Drawing.Point(224, 58);
            this.NumericUpDown_Table.Maximum = new decimal(new int[] { 10000, 0, 0, 0 });
            this.NumericUpDown_Table.Name = "NumericUpDown_Table";
            this.NumericUpDown_Table.Size = new System.Drawing.Size(130, 43);
            this.NumericUpDown_Table.TabIndex = 91;
            this.NumericUpDown_Table.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
            this.NumericUpDown_Table.ThousandsSeparator = true;
            this.NumericUpDown_Table.Enter += new System.EventHandler(this.NumericUpDown_Enter);
            this.NumericUpDown_Table.Leave += new System.EventHandler(this.NumericUpDown_Leave);
            // 
            // label7
            // 
            this.label7.Location = new System.Drawing.Point(362, 14);
            this.label7.Name = "label7";
            this.label7.Size = new System.Drawing.Size(42, 34);
            this.label7.TabIndex = 90;
            this.label7.Text = "円";
            this.label7.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // NumericUpDown_Counter
            // 
            this.NumericUpDown_Counter.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.NumericUpDown_Counter.Increment = new decimal(new int[] { 100, 0, 0, 0 });
            this.NumericUpDown_Counter.Location = new System.Drawing.Point(224, 6);
            this.NumericUpDown_Counter.Maximum = new decimal(new int[] { 10000, 0, 0, 0 });
            this.NumericUpDown_Counter.Name = "NumericUpDown_Counter";
            this.NumericUpDown_Counter.Size = new System.Drawing.Size(130, 43);
            this.NumericUpDown_Counter.TabIndex = 87;
            this.NumericUpDown_Counter.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
            this.NumericUpDown_Counter.ThousandsSeparator = true;
            this.NumericUpDown_Counter.Enter += new System.EventHandler(this.NumericUpDown_Enter);
            this.NumericUpDown_Counter.Leave += new System.EventHandler(this.NumericUpDown_Leave);
            // 
            // CheckBoxEx_Counter
            // 
            this.CheckBoxEx_Counter.AutoSize = false;
            this.CheckBoxEx_Counter.Location = new System.Drawing.Point(8, 6);
            this.CheckBoxEx_Counter.Name = "CheckBoxEx_Counter";
            this.CheckBoxEx_Counter.Size = new System.Drawing.Size(210, 44);
            this.CheckBoxEx_Counter.TabIndex = 92;
            this.CheckBoxEx_Counter.Text = "カウンター：";
            this.CheckBoxEx_Counter.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.CheckBoxEx_Counter.UseVisualStyleBackColor = true;
            // 
            // CheckBoxEx_Table
            // 
            this.CheckBoxEx_Table.AutoSize = false;
            this.CheckBoxEx_Table.Location = new System.Drawing.Point(8, 58);
            this.CheckBoxEx_Table.Name = "CheckBoxEx_Table";
            this.CheckBoxEx_Table.Size = new System.Drawing.Size(210, 44);
            this.CheckBoxEx_Table.TabIndex = 93;
            this.CheckBoxEx_Table.Text = "テーブル：";
            this.CheckBoxEx_Table.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.CheckBoxEx_Table.UseVisualStyleBackColor = true;
            // 
            // panelEx7
            // 
            this.panelEx7.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(147)))), ((int)(((byte)(131)))), ((int)(((byte)(120)))));
            this.panelEx7.Controls.Add(this.labelTouchKeyboardNote);
            this.panelEx7.Controls.Add(this.RadioButtonEx_TouchKeyboardOn);
            this.panelEx7.Controls.Add(this.RadioButtonEx_TouchKeyboardOff);
            this.panelEx7.Controls.Add(this.labelTouchKeyboardTitle);
            this.panelEx7.Font = new System.Drawing.Font("メイリオ", 16F, System.Drawing.FontStyle.Bold);
            this.panelEx7.Location = new System.Drawing.Point(28, 594);
            this.panelEx7.Name = "panelEx7";
            this.panelEx7.Size = new System.Drawing.Size(820, 154);
            this.panelEx7.TabIndex = 84;
            // 
            // labelTouchKeyboardTitle
            // 
            this.labelTouchKeyboardTitle.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(75)))), ((int)(((byte)(75)))), ((int)(((byte)(75)))));
            this.labelTouchKeyboardTitle.Dock = System.Windows.Forms.DockStyle.Top;
            this.labelTouchKeyboardTitle.Font = new System.Drawing.Font("メイリオ", 18F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(128)));
            this.labelTouchKeyboardTitle.ForeColor = System.Drawing.Color.WhiteSmoke;
            this.labelTouchKeyboardTitle.Location = new System.Drawing.Point(0, 0);
            this.labelTouchKeyboardTitle.Name = "labelTouchKeyboardTitle";
            this.labelTouchKeyboardTitle.Size = new System.Drawing.Size(820, 42);
            this.labelTouchKeyboardTitle.Text = "ソフトウェアキーボード";
            this.labelTouchKeyboardTitle.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // RadioButtonEx_TouchKeyboardOff
            // 
            this.RadioButtonEx_TouchKeyboardOff.AutoSize = false;
            this.RadioButtonEx_TouchKeyboardOff.Location = new System.Drawing.Point(24, 56);
            this.RadioButtonEx_TouchKeyboardOff.Name = "RadioButtonEx_TouchKeyboardOff";
            this.RadioButtonEx_TouchKeyboardOff.Size = new System.Drawing.Size(320, 40);
            this.RadioButtonEx_TouchKeyboardOff.TabStop = true;
            this.RadioButtonEx_TouchKeyboardOff.Text = "OFF（使用しない）";
            this.RadioButtonEx_TouchKeyboardOff.UseVisualStyleBackColor = true;
            // 
            // RadioButtonEx_TouchKeyboardOn
            // 
            this.RadioButtonEx_TouchKeyboardOn.AutoSize = false;
            this.RadioButtonEx_TouchKeyboardOn.Checked = true;
            this.RadioButtonEx_TouchKeyboardOn.Location = new System.Drawing.Point(370, 56);
            this.RadioButtonEx_TouchKeyboardOn.Name = "RadioButtonEx_TouchKeyboardOn";
            this.RadioButtonEx_TouchKeyboardOn.Size = new System.Drawing.Size(340, 40);
            this.RadioButtonEx_TouchKeyboardOn.TabStop = true;
            this.RadioButtonEx_TouchKeyboardOn.Text = "ON（自動表示）";
            this.RadioButtonEx_TouchKeyboardOn.UseVisualStyleBackColor = true;
            // 
            // labelTouchKeyboardNote
            // 
            this.labelTouchKeyboardNote.Font = new System.Drawing.Font("メイリオ", 11.5F, System.Drawing.FontStyle.Bold);
            this.labelTouchKeyboardNote.ForeColor = System.Drawing.Color.WhiteSmoke;
            this.labelTouchKeyboardNote.Location = new System.Drawing.Point(24, 108);
            this.labelTouchKeyboardNote.Size = new System.Drawing.Size(780, 32);
            this.labelTouchKeyboardNote.Text = "※入力欄タップ時のタッチキーボード自動起動をON/OFFします";
            this.labelTouchKeyboardNote.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // panelEx8
            // 
            this.panelEx8.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(147)))), ((int)(((byte)(131)))), ((int)(((byte)(120)))));
            this.panelEx8.Controls.Add(this.Panel_BottleBackMode);
            this.panelEx8.Controls.Add(this.Panel_DrinkBackMode);
            this.panelEx8.Controls.Add(this.labelBackModeTitle);
            this.panelEx8.Font = new System.Drawing.Font("メイリオ", 14.25F, System.Drawing.FontStyle.Bold);
            this.panelEx8.Location = new System.Drawing.Point(866, 594);
            this.panelEx8.Name = "panelEx8";
            this.panelEx8.Size = new System.Drawing.Size(1024, 154);
            this.panelEx8.TabIndex = 85;
            // 
            // labelBackModeTitle
            // 
            this.labelBackModeTitle.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(75)))), ((int)(((byte)(75)))), ((int)(((byte)(75)))));
            this.labelBackModeTitle.Dock = System.Windows.Forms.DockStyle.Top;
            this.labelBackModeTitle.Font = new System.Drawing.Font("メイリオ", 18F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(128)));
            this.labelBackModeTitle.ForeColor = System.Drawing.Color.WhiteSmoke;
            this.labelBackModeTitle.Location = new System.Drawing.Point(0, 0);
            this.labelBackModeTitle.Name = "labelBackModeTitle";
            this.labelBackModeTitle.Size = new System.Drawing.Size(1024, 42);
            this.labelBackModeTitle.Text = "キャストバック計算方式";
            this.labelBackModeTitle.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // Panel_DrinkBackMode
            // 
            this.Panel_DrinkBackMode.Location = new System.Drawing.Point(24, 52);
            this.Panel_DrinkBackMode.Name = "Panel_DrinkBackMode";
            this.Panel_DrinkBackMode.Size = new System.Drawing.Size(976, 44);
            this.Panel_DrinkBackMode.Controls.Add(this.labelDrinkBackMode);
            this.Panel_DrinkBackMode.Controls.Add(this.RadioButtonEx_DrinkBackRate);
            this.Panel_DrinkBackMode.Controls.Add(this.RadioButtonEx_DrinkBackFlat);
            // 
            // labelDrinkBackMode
            // 
            this.labelDrinkBackMode.Location = new System.Drawing.Point(0, 2);
            this.labelDrinkBackMode.Size = new System.Drawing.Size(260, 38);
            this.labelDrinkBackMode.Text = "ドリンクバック：";
            this.labelDrinkBackMode.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // RadioButtonEx_DrinkBackRate
            // 
            this.RadioButtonEx_DrinkBackRate.AutoSize = false;
            this.RadioButtonEx_DrinkBackRate.Checked = true;
            this.RadioButtonEx_DrinkBackRate.Location = new System.Drawing.Point(280, 2);
            this.RadioButtonEx_DrinkBackRate.Name = "RadioButtonEx_DrinkBackRate";
            this.RadioButtonEx_DrinkBackRate.Size = new System.Drawing.Size(290, 38);
            this.RadioButtonEx_DrinkBackRate.TabStop = true;
            this.RadioButtonEx_DrinkBackRate.Text = "バック率（％）";
            this.RadioButtonEx_DrinkBackRate.UseVisualStyleBackColor = true;
            // 
            // RadioButtonEx_DrinkBackFlat
            // 
            this.RadioButtonEx_DrinkBackFlat.AutoSize = false;
            this.RadioButtonEx_DrinkBackFlat.Location = new System.Drawing.Point(590, 2);
            this.RadioButtonEx_DrinkBackFlat.Name = "RadioButtonEx_DrinkBackFlat";
            this.RadioButtonEx_DrinkBackFlat.Size = new System.Drawing.Size(340, 38);
            this.RadioButtonEx_DrinkBackFlat.TabStop = true;
            this.RadioButtonEx_DrinkBackFlat.Text = "定額（円/杯）";
            this.RadioButtonEx_DrinkBackFlat.UseVisualStyleBackColor = true;
            // 
            // Panel_BottleBackMode
            // 
            this.Panel_BottleBackMode.Location = new System.Drawing.Point(24, 100);
            this.Panel_BottleBackMode.Name = "Panel_BottleBackMode";
            this.Panel_BottleBackMode.Size = new System.Drawing.Size(976, 44);
            this.Panel_BottleBackMode.Controls.Add(this.labelBottleBackMode);
            this.Panel_BottleBackMode.Controls.Add(this.RadioButtonEx_BottleBackRate);
            this.Panel_BottleBackMode.Controls.Add(this.RadioButtonEx_BottleBackFlat);
            // 
            // labelBottleBackMode
            // 
            this.labelBottleBackMode.Location = new System.Drawing.Point(0, 2);
            this.labelBottleBackMode.Size = new System.Drawing.Size(260, 38);
            this.labelBottleBackMode.Text = "ボトルバック：";
            this.labelBottleBackMode.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // RadioButtonEx_BottleBackRate
            // 
            this.RadioButtonEx_BottleBackRate.AutoSize = false;
            this.RadioButtonEx_BottleBackRate.Checked = true;
            this.RadioButtonEx_BottleBackRate.Location = new System.Drawing.Point(280, 2);
            this.RadioButtonEx_BottleBackRate.Name = "RadioButtonEx_BottleBackRate";
            this.RadioButtonEx_BottleBackRate.Size = new System.Drawing.Size(290, 38);
            this.RadioButtonEx_BottleBackRate.TabStop = true;
            this.RadioButtonEx_BottleBackRate.Text = "バック率（％）";
            this.RadioButtonEx_BottleBackRate.UseVisualStyleBackColor = true;
            // 
            // RadioButtonEx_BottleBackFlat
            // 
            this.RadioButtonEx_BottleBackFlat.AutoSize = false;
            this.RadioButtonEx_BottleBackFlat.Location = new System.Drawing.Point(590, 2);
            this.RadioButtonEx_BottleBackFlat.Name = "RadioButtonEx_BottleBackFlat";
            this.RadioButtonEx_BottleBackFlat.Size = new System.Drawing.Size(340, 38);
            this.RadioButtonEx_BottleBackFlat.TabStop = true;
            this.RadioButtonEx_BottleBackFlat.Text = "定額（円/本）";
            this.RadioButtonEx_BottleBackFlat.UseVisualStyleBackColor = true;
            // 
            // panelEx9
            // 
            this.panelEx9.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(147)))), ((int)(((byte)(131)))), ((int)(((byte)(120)))));
            this.panelEx9.Controls.Add(this.labelTimeGuideNote);
            this.panelEx9.Controls.Add(this.RadioButtonEx_TimeGuideOn);
            this.panelEx9.Controls.Add(this.RadioButtonEx_TimeGuideOff);
            this.panelEx9.Controls.Add(this.labelTimeGuideTitle);
            this.panelEx9.Font = new System.Drawing.Font("メイリオ", 15F, System.Drawing.FontStyle.Bold);
            this.panelEx9.Location = new System.Drawing.Point(28, 766);
            this.panelEx9.Name = "panelEx9";
            this.panelEx9.Size = new System.Drawing.Size(1862, 148);
            this.panelEx9.TabIndex = 86;
            // 
            // labelTimeGuideTitle
            // 
            this.labelTimeGuideTitle.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(75)))), ((int)(((byte)(75)))), ((int)(((byte)(75)))));
            this.labelTimeGuideTitle.Dock = System.Windows.Forms.DockStyle.Top;
            this.labelTimeGuideTitle.Font = new System.Drawing.Font("メイリオ", 18F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(128)));
            this.labelTimeGuideTitle.ForeColor = System.Drawing.Color.WhiteSmoke;
            this.labelTimeGuideTitle.Location = new System.Drawing.Point(0, 0);
            this.labelTimeGuideTitle.Name = "labelTimeGuideTitle";
            this.labelTimeGuideTitle.Size = new System.Drawing.Size(1862, 42);
            this.labelTimeGuideTitle.Text = "終了10分前 自動ご案内印刷（現在見積り＋30分/60分延長）";
            this.labelTimeGuideTitle.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // RadioButtonEx_TimeGuideOff
            // 
            this.RadioButtonEx_TimeGuideOff.AutoSize = false;
            this.RadioButtonEx_TimeGuideOff.Location = new System.Drawing.Point(24, 56);
            this.RadioButtonEx_TimeGuideOff.Name = "RadioButtonEx_TimeGuideOff";
            this.RadioButtonEx_TimeGuideOff.Size = new System.Drawing.Size(360, 38);
            this.RadioButtonEx_TimeGuideOff.TabStop = true;
            this.RadioButtonEx_TimeGuideOff.Text = "OFF（自動印刷しない）";
            this.RadioButtonEx_TimeGuideOff.UseVisualStyleBackColor = true;
            // 
            // RadioButtonEx_TimeGuideOn
            // 
            this.RadioButtonEx_TimeGuideOn.AutoSize = false;
            this.RadioButtonEx_TimeGuideOn.Checked = true;
            this.RadioButtonEx_TimeGuideOn.Location = new System.Drawing.Point(410, 56);
            this.RadioButtonEx_TimeGuideOn.Name = "RadioButtonEx_TimeGuideOn";
            this.RadioButtonEx_TimeGuideOn.Size = new System.Drawing.Size(700, 38);
            this.RadioButtonEx_TimeGuideOn.TabStop = true;
            this.RadioButtonEx_TimeGuideOn.Text = "ON（初回50分・以降60分毎に自動印刷）";
            this.RadioButtonEx_TimeGuideOn.UseVisualStyleBackColor = true;
            // 
            // labelTimeGuideNote
            // 
            this.labelTimeGuideNote.Font = new System.Drawing.Font("メイリオ", 11.5F, System.Drawing.FontStyle.Bold);
            this.labelTimeGuideNote.ForeColor = System.Drawing.Color.WhiteSmoke;
            this.labelTimeGuideNote.Location = new System.Drawing.Point(24, 102);
            this.labelTimeGuideNote.Size = new System.Drawing.Size(1810, 32);
            this.labelTimeGuideNote.Text = "※１時間制のみ自動出力します（無制限プラン・配達は対象外）。お客様確認用の見積り＋30分/60分延長金額を印字します。";
            this.labelTimeGuideNote.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // ButtonCancel
            // 
            this.ButtonCancel.BackColor = System.Drawing.Color.DimGray;
            this.ButtonCancel.Cursor = System.Windows.Forms.Cursors.Hand;
            this.ButtonCancel.FlatAppearance.BorderColor = System.Drawing.Color.FromArgb(((int)(((byte)(128)))), ((int)(((byte)(128)))), ((int)(((byte)(255)))));
            this.ButtonCancel.FlatAppearance.BorderSize = 0;
            this.ButtonCancel.FlatAppearance.MouseDownBackColor = System.Drawing.Color.FromArgb(((int)(((byte)(192)))), ((int)(((byte)(192)))), ((int)(((byte)(255)))));
            this.ButtonCancel.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.ButtonCancel.Font = new System.Drawing.Font("メイリオ", 16F, System.Drawing.FontStyle.Bold);
            this.ButtonCancel.ForeColor = System.Drawing.Color.WhiteSmoke;
            this.ButtonCancel.Location = new System.Drawing.Point(1684, 1132);
            this.ButtonCancel.Name = "ButtonCancel";
            this.ButtonCancel.Size = new System.Drawing.Size(206, 86);
            this.ButtonCancel.TabIndex = 72;
            this.ButtonCancel.Text = "戻 る";
            this.ButtonCancel.UseVisualStyleBackColor = false;
            this.ButtonCancel.Click += new System.EventHandler(this.ButtonCancel_Click);
            // 
            // ButtonOK
            // 
            this.ButtonOK.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(46)))), ((int)(((byte)(117)))), ((int)(((byte)(182)))));
            this.ButtonOK.Cursor = System.Windows.Forms.Cursors.Hand;
            this.ButtonOK.FlatAppearance.BorderColor = System.Drawing.Color.FromArgb(((int)(((byte)(128)))), ((int)(((byte)(128)))), ((int)(((byte)(255)))));
            this.ButtonOK.FlatAppearance.BorderSize = 0;
            this.ButtonOK.FlatAppearance.MouseDownBackColor = System.Drawing.Color.FromArgb(((int)(((byte)(192)))), ((int)(((byte)(192)))), ((int)(((byte)(255)))));
            this.ButtonOK.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.ButtonOK.Font = new System.Drawing.Font("メイリオ", 18F, System.Drawing.FontStyle.Bold);
            this.ButtonOK.ForeColor = System.Drawing.Color.WhiteSmoke;
            this.ButtonOK.Location = new System.Drawing.Point(1358, 1132);
            this.ButtonOK.Name = "ButtonOK";
            this.ButtonOK.Size = new System.Drawing.Size(300, 86);
            this.ButtonOK.TabIndex = 73;
            this.ButtonOK.Text = "保 存";
            this.ButtonOK.UseVisualStyleBackColor = false;
            this.ButtonOK.Click += new System.EventHandler(this.ButtonOK_Click);
            // 
            // TitleBar1
            // 
            this.TitleBar1.BackColor = System.Drawing.Color.Black;
            this.TitleBar1.CloseVisible = false;
            this.TitleBar1.Dock = System.Windows.Forms.DockStyle.Top;
            this.TitleBar1.Icon = ((System.Drawing.Image)(resources.GetObject("TitleBar1.Icon")));
            this.TitleBar1.Location = new System.Drawing.Point(0, 0);
            this.TitleBar1.Name = "TitleBar1";
            this.TitleBar1.Padding = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.TitleBar1.Size = new System.Drawing.Size(1918, 40);
            this.TitleBar1.SwitchOn = false;
            this.TitleBar1.TabIndex = 0;
            this.TitleBar1.TilteColor = System.Drawing.Color.Black;
            this.TitleBar1.TilteForeColor = System.Drawing.Color.WhiteSmoke;
            this.TitleBar1.TimeVisible = false;
            this.TitleBar1.Title = "店舗設定";
            this.TitleBar1.ZoomVisible = false;
            // 
            // FormSetting
            // 
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
            this.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(173)))), ((int)(((byte)(164)))), ((int)(((byte)(156)))));
            this.ClientSize = new System.Drawing.Size(1918, 1278);
            this.ControlBox = false;
            this.Controls.Add(this.panelEx9);
            this.Controls.Add(this.panelEx8);
            this.Controls.Add(this.panelEx7);
            this.Controls.Add(this.panelEx6);
            this.Controls.Add(this.panelEx5);
            this.Controls.Add(this.panelEx3);
            this.Controls.Add(this.panelEx2);
            this.Controls.Add(this.panelEx1);
            this.Controls.Add(this.ButtonCancel);
            this.Controls.Add(this.ButtonOK);
            this.Controls.Add(this.TitleBar1);
            this.Font = new System.Drawing.Font("メイリオ", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(128)));
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.Name = "FormSetting";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.panelEx6.ResumeLayout(false);
            this.panelEx6.PerformLayout();
            this.panelEx7.ResumeLayout(false);
            this.panelEx7.PerformLayout();
            this.panelEx8.ResumeLayout(false);
            this.panelEx8.PerformLayout();
            this.Panel_DrinkBackMode.ResumeLayout(false);
            this.Panel_BottleBackMode.ResumeLayout(false);
            this.panelEx9.ResumeLayout(false);
            this.panelEx9.PerformLayout();
            this.Panel_Delivery.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.NumericUpDown_Delivery)).EndInit();
            this.panelEx5.ResumeLayout(false);
            this.panelEx5.PerformLayout();
            this.Panel_PaymentFee.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.NumericUpDown_PaymentFee)).EndInit();
            this.panelEx3.ResumeLayout(false);
            this.panelEx3.PerformLayout();
            this.Panel_ServiceFee.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.NumericUpDown_ServiceFee)).EndInit();
            this.panelEx2.ResumeLayout(false);
            this.panelEx2.PerformLayout();
            this.Panel_Appetizer.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.NumericUpDown_Appetizer)).EndInit();
            this.panelEx1.ResumeLayout(false);
            this.panelEx1.PerformLayout();
            this.Panel_TableCharge.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.NumericUpDown_Table)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.NumericUpDown_Counter)).EndInit();
            this.ResumeLayout(false);
        }

        private ObtaFen.Net.Classes.Controls.TitleBar TitleBar1;
        private System.Windows.Forms.Label label6;
        private System.Windows.Forms.Panel Panel_TableCharge;
        private System.Windows.Forms.Label label8;
        private System.Windows.Forms.NumericUpDown NumericUpDown_Table;
        private System.Windows.Forms.Label label7;
        private System.Windows.Forms.NumericUpDown NumericUpDown_Counter;
        private System.Windows.Forms.Panel Panel_Appetizer;
        private System.Windows.Forms.Label label10;
        private System.Windows.Forms.NumericUpDown NumericUpDown_Appetizer;
        private System.Windows.Forms.Label label16;
        private System.Windows.Forms.Panel Panel_PaymentFee;
        private System.Windows.Forms.Panel Panel_ServiceFee;
        private System.Windows.Forms.Label label23;
        private ObtaFen.Net.Controls.CheckBoxEx CheckBoxEx_HourlyRateOption;
        private ObtaFen.Net.Controls.CheckBoxEx CheckBoxEx_PaymentFeeOption;
        private ObtaFen.Net.Controls.RadioButtonEx RadioButtonEx_TableChargeOn;
        private ObtaFen.Net.Controls.RadioButtonEx RadioButtonEx_TableChargeOff;
        private ObtaFen.Net.Controls.RadioButtonEx RadioButtonEx_AppetizerOn;
        private ObtaFen.Net.Controls.RadioButtonEx RadioButtonEx_AppetizerOff;
        private ObtaFen.Net.Controls.RadioButtonEx RadioButtonEx_PaymentFeeOn;
        private ObtaFen.Net.Controls.RadioButtonEx RadioButtonEx_PaymentFeeOff;
        private ObtaFen.Net.Controls.RadioButtonEx RadioButtonEx_ServiceFeeOn;
        private ObtaFen.Net.Controls.RadioButtonEx RadioButtonEx_ServiceFeeOff;
        private ObtaFen.Net.Controls.CheckBoxEx CheckBoxEx_Counter;
        private ObtaFen.Net.Controls.CheckBoxEx CheckBoxEx_Table;
        private System.Windows.Forms.NumericUpDown NumericUpDown_ServiceFee;
        private System.Windows.Forms.NumericUpDown NumericUpDown_PaymentFee;
        private ObtaFen.Net.Controls.ButtonEx ButtonCancel;
        private ObtaFen.Net.Controls.ButtonEx ButtonOK;
        private ObtaFen.Net.Controls.PanelEx panelEx1;
        private System.Windows.Forms.Label label1;
        private ObtaFen.Net.Controls.PanelEx panelEx2;
        private System.Windows.Forms.Label label2;
        private ObtaFen.Net.Controls.PanelEx panelEx3;
        private System.Windows.Forms.Label label3;
        private ObtaFen.Net.Controls.PanelEx panelEx5;
        private System.Windows.Forms.Label label5;
        private ObtaFen.Net.Controls.PanelEx panelEx6;
        private ObtaFen.Net.Controls.PanelEx panelEx7;
        private System.Windows.Forms.Label labelTouchKeyboardTitle;
        private System.Windows.Forms.Label labelTouchKeyboardNote;
        private ObtaFen.Net.Controls.RadioButtonEx RadioButtonEx_TouchKeyboardOn;
        private ObtaFen.Net.Controls.RadioButtonEx RadioButtonEx_TouchKeyboardOff;
        private ObtaFen.Net.Controls.PanelEx panelEx8;
        private System.Windows.Forms.Label labelBackModeTitle;
        private System.Windows.Forms.Panel Panel_DrinkBackMode;
        private System.Windows.Forms.Label labelDrinkBackMode;
        private ObtaFen.Net.Controls.RadioButtonEx RadioButtonEx_DrinkBackRate;
        private ObtaFen.Net.Controls.RadioButtonEx RadioButtonEx_DrinkBackFlat;
        private System.Windows.Forms.Panel Panel_BottleBackMode;
        private System.Windows.Forms.Label labelBottleBackMode;
        private ObtaFen.Net.Controls.RadioButtonEx RadioButtonEx_BottleBackRate;
        private ObtaFen.Net.Controls.RadioButtonEx RadioButtonEx_BottleBackFlat;
        private ObtaFen.Net.Controls.PanelEx panelEx9;
        private System.Windows.Forms.Label labelTimeGuideTitle;
        private System.Windows.Forms.Label labelTimeGuideNote;
        private ObtaFen.Net.Controls.RadioButtonEx RadioButtonEx_TimeGuideOn;
        private ObtaFen.Net.Controls.RadioButtonEx RadioButtonEx_TimeGuideOff;
        private System.Windows.Forms.Label label25;
        private System.Windows.Forms.NumericUpDown NumericUpDown_Delivery;
        private System.Windows.Forms.Label label24;
        private ObtaFen.Net.Controls.RadioButtonEx RadioButtonEx_DeliveryOn;
        private ObtaFen.Net.Controls.RadioButtonEx RadioButtonEx_DeliveryOff;
        private System.Windows.Forms.Label label26;
        private System.Windows.Forms.Panel Panel_Delivery;
    }
}
