namespace ObtaFen.Net.Forms
{
    partial class FormAccounting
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

        #region Windows フォーム デザイナーで生成されたコード

        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(FormAccounting));
            this.LabelInvoiceNumber = new System.Windows.Forms.Label();
            this.label15 = new System.Windows.Forms.Label();
            this.PanelExDivision = new ObtaFen.Net.Controls.PanelEx();
            this.PanelDivision = new System.Windows.Forms.Panel();
            this.ComboBoxSheets = new System.Windows.Forms.ComboBox();
            this.label11 = new System.Windows.Forms.Label();
            this.label9 = new System.Windows.Forms.Label();
            this.RadioButtonEx_DivisionOff = new ObtaFen.Net.Controls.RadioButtonEx();
            this.RadioButtonEx_DivisionOn = new ObtaFen.Net.Controls.RadioButtonEx();
            this.label10 = new System.Windows.Forms.Label();
            this.PanelExAddress = new ObtaFen.Net.Controls.PanelEx();
            this.RadioButtonEx_None = new ObtaFen.Net.Controls.RadioButtonEx();
            this.label6 = new System.Windows.Forms.Label();
            this.RadioButtonEx_Company = new ObtaFen.Net.Controls.RadioButtonEx();
            this.RadioButtonEx_Private = new ObtaFen.Net.Controls.RadioButtonEx();
            this.label5 = new System.Windows.Forms.Label();
            this.panelEx3 = new ObtaFen.Net.Controls.PanelEx();
            this.ComboBoxStaff = new System.Windows.Forms.ComboBox();
            this.label4 = new System.Windows.Forms.Label();
            this.panelEx2 = new ObtaFen.Net.Controls.PanelEx();
            this.CheckBoxEx_HourlyRateOption = new ObtaFen.Net.Controls.CheckBoxEx();
            this.CheckBoxEx_PaymentFeeOption = new ObtaFen.Net.Controls.CheckBoxEx();
            this.label2 = new System.Windows.Forms.Label();
            this.panelEx1 = new ObtaFen.Net.Controls.PanelEx();
            this.CheckBoxExExclusion = new ObtaFen.Net.Controls.CheckBoxEx();
            this.label1 = new System.Windows.Forms.Label();
            this.LabelRate = new System.Windows.Forms.Label();
            this.label3 = new System.Windows.Forms.Label();
            this.label13 = new System.Windows.Forms.Label();
            this.label7 = new System.Windows.Forms.Label();
            this.LabelAmount = new System.Windows.Forms.Label();
            this.ComboBoxPaymentType = new System.Windows.Forms.ComboBox();
            this.label12 = new System.Windows.Forms.Label();
            this.label8 = new System.Windows.Forms.Label();
            this.ButtonCancel = new ObtaFen.Net.Controls.ButtonEx();
            this.ButtonAccounting = new ObtaFen.Net.Controls.ButtonEx();
            this.titleBar1 = new ObtaFen.Net.Classes.Controls.TitleBar();
            this.PanelExDivision.SuspendLayout();
            this.PanelDivision.SuspendLayout();
            this.PanelExAddress.SuspendLayout();
            this.panelEx3.SuspendLayout();
            this.panelEx2.SuspendLayout();
            this.panelEx1.SuspendLayout();
            this.SuspendLayout();
            // 
            // LabelInvoiceNumber
            // 
            this.LabelInvoiceNumber.Font = new System.Drawing.Font("メイリオ", 18F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(128)));
            this.LabelInvoiceNumber.Location = new System.Drawing.Point(144, 57);
            this.LabelInvoiceNumber.Name = "LabelInvoiceNumber";
            this.LabelInvoiceNumber.Size = new System.Drawing.Size(227, 39);
            this.LabelInvoiceNumber.TabIndex = 59;
            this.LabelInvoiceNumber.Text = "1234567890";
            this.LabelInvoiceNumber.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // label15
            // 
            this.label15.Font = new System.Drawing.Font("メイリオ", 18F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(128)));
            this.label15.Location = new System.Drawing.Point(19, 57);
            this.label15.Name = "label15";
            this.label15.Size = new System.Drawing.Size(131, 39);
            this.label15.TabIndex = 60;
            this.label15.Text = "請求No：";
            this.label15.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // PanelExDivision
            // 
            this.PanelExDivision.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(147)))), ((int)(((byte)(131)))), ((int)(((byte)(120)))));
            this.PanelExDivision.Controls.Add(this.PanelDivision);
            this.PanelExDivision.Controls.Add(this.label9);
            this.PanelExDivision.Controls.Add(this.RadioButtonEx_DivisionOff);
            this.PanelExDivision.Controls.Add(this.RadioButtonEx_DivisionOn);
            this.PanelExDivision.Controls.Add(this.label10);
            this.PanelExDivision.Font = new System.Drawing.Font("メイリオ", 18F, System.Drawing.FontStyle.Bold);
            this.PanelExDivision.Location = new System.Drawing.Point(24, 612);
            this.PanelExDivision.Name = "PanelExDivision";
            this.PanelExDivision.Size = new System.Drawing.Size(630, 234);
            this.PanelExDivision.TabIndex = 109;
            // 
            // PanelDivision
            // 
            this.PanelDivision.Controls.Add(this.ComboBoxSheets);
            this.PanelDivision.Controls.Add(this.label11);
            this.PanelDivision.Enabled = false;
            this.PanelDivision.Location = new System.Drawing.Point(72, 84);
            this.PanelDivision.Name = "PanelDivision";
            this.PanelDivision.Size = new System.Drawing.Size(266, 54);
            this.PanelDivision.TabIndex = 97;
            // 
            // ComboBoxSheets
            // 
            this.ComboBoxSheets.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.ComboBoxSheets.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.ComboBoxSheets.FormattingEnabled = true;
            this.ComboBoxSheets.Items.AddRange(new object[] {
            "現金",
            "クレジットカード"});
            this.ComboBoxSheets.Location = new System.Drawing.Point(120, 6);
            this.ComboBoxSheets.Name = "ComboBoxSheets";
            this.ComboBoxSheets.Size = new System.Drawing.Size(90, 44);
            this.ComboBoxSheets.TabIndex = 95;
            // 
            // label11
            // 
            this.label11.Location = new System.Drawing.Point(6, 6);
            this.label11.Name = "label11";
            this.label11.Size = new System.Drawing.Size(122, 48);
            this.label11.TabIndex = 96;
            this.label11.Text = "枚 数：";
            this.label11.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // label9
            // 
            this.label9.ForeColor = System.Drawing.Color.Blue;
            this.label9.Location = new System.Drawing.Point(24, 144);
            this.label9.Name = "label9";
            this.label9.Size = new System.Drawing.Size(594, 72);
            this.label9.TabIndex = 94;
            this.label9.Text = "宛名、金額は空欄になります。\r\n手書きでの対応をお願いします。\r\n";
            this.label9.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // RadioButtonEx_DivisionOff
            // 
            this.RadioButtonEx_DivisionOff.Checked = true;
            this.RadioButtonEx_DivisionOff.Location = new System.Drawing.Point(180, 48);
            this.RadioButtonEx_DivisionOff.Name = "RadioButtonEx_DivisionOff";
            this.RadioButtonEx_DivisionOff.Size = new System.Drawing.Size(147, 38);
            this.RadioButtonEx_DivisionOff.TabIndex = 93;
            this.RadioButtonEx_DivisionOff.TabStop = true;
            this.RadioButtonEx_DivisionOff.Text = "分割しない";
            this.RadioButtonEx_DivisionOff.UseVisualStyleBackColor = true;
            // 
            // RadioButtonEx_DivisionOn
            // 
            this.RadioButtonEx_DivisionOn.Location = new System.Drawing.Point(24, 48);
            this.RadioButtonEx_DivisionOn.Name = "RadioButtonEx_DivisionOn";
            this.RadioButtonEx_DivisionOn.Size = new System.Drawing.Size(122, 38);
            this.RadioButtonEx_DivisionOn.TabIndex = 92;
            this.RadioButtonEx_DivisionOn.Text = "分割する";
            this.RadioButtonEx_DivisionOn.UseVisualStyleBackColor = true;
            this.RadioButtonEx_DivisionOn.CheckedChanged += new System.EventHandler(this.RadioButtonEx_DivisionOn_CheckedChanged);
            // 
            // label10
            // 
            this.label10.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(75)))), ((int)(((byte)(75)))), ((int)(((byte)(75)))));
            this.label10.Dock = System.Windows.Forms.DockStyle.Top;
            this.label10.Font = new System.Drawing.Font("メイリオ", 18F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(128)));
            this.label10.ForeColor = System.Drawing.Color.WhiteSmoke;
            this.label10.Location = new System.Drawing.Point(0, 0);
            this.label10.Name = "label10";
            this.label10.Padding = new System.Windows.Forms.Padding(8, 4, 0, 0);
            this.label10.Size = new System.Drawing.Size(630, 42);
            this.label10.TabIndex = 1;
            this.label10.Text = "領収書分割";
            this.label10.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // PanelExAddress
            // 
            this.PanelExAddress.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(147)))), ((int)(((byte)(131)))), ((int)(((byte)(120)))));
            this.PanelExAddress.Controls.Add(this.RadioButtonEx_None);
            this.PanelExAddress.Controls.Add(this.label6);
            this.PanelExAddress.Controls.Add(this.RadioButtonEx_Company);
            this.PanelExAddress.Controls.Add(this.RadioButtonEx_Private);
            this.PanelExAddress.Controls.Add(this.label5);
            this.PanelExAddress.Font = new System.Drawing.Font("メイリオ", 18F, System.Drawing.FontStyle.Bold);
            this.PanelExAddress.Location = new System.Drawing.Point(24, 360);
            this.PanelExAddress.Name = "PanelExAddress";
            this.PanelExAddress.Size = new System.Drawing.Size(630, 234);
            this.PanelExAddress.TabIndex = 108;
            // 
            // RadioButtonEx_None
            // 
            this.RadioButtonEx_None.Location = new System.Drawing.Point(312, 48);
            this.RadioButtonEx_None.Name = "RadioButtonEx_None";
            this.RadioButtonEx_None.Size = new System.Drawing.Size(98, 38);
            this.RadioButtonEx_None.TabIndex = 95;
            this.RadioButtonEx_None.Text = "無記名";
            this.RadioButtonEx_None.UseVisualStyleBackColor = true;
            this.RadioButtonEx_None.CheckedChanged += new System.EventHandler(this.RadioButtonEx_None_CheckedChanged);
            // 
            // label6
            // 
            this.label6.ForeColor = System.Drawing.Color.Blue;
            this.label6.Location = new System.Drawing.Point(24, 90);
            this.label6.Name = "label6";
            this.label6.Size = new System.Drawing.Size(594, 120);
            this.label6.TabIndex = 94;
            this.label6.Text = "お客様情報の登録がない場合、または会社名の登録がない場合は空欄で出力します。\r\n手書きでの対応をお願い致します。\r\n";
            this.label6.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // RadioButtonEx_Company
            // 
            this.RadioButtonEx_Company.Location = new System.Drawing.Point(180, 48);
            this.RadioButtonEx_Company.Name = "RadioButtonEx_Company";
            this.RadioButtonEx_Company.Size = new System.Drawing.Size(73, 38);
            this.RadioButtonEx_Company.TabIndex = 93;
            this.RadioButtonEx_Company.Text = "社名";
            this.RadioButtonEx_Company.UseVisualStyleBackColor = true;
            this.RadioButtonEx_Company.CheckedChanged += new System.EventHandler(this.RadioButtonEx_Company_CheckedChanged);
            // 
            // RadioButtonEx_Private
            // 
            this.RadioButtonEx_Private.Checked = true;
            this.RadioButtonEx_Private.Location = new System.Drawing.Point(24, 48);
            this.RadioButtonEx_Private.Name = "RadioButtonEx_Private";
            this.RadioButtonEx_Private.Size = new System.Drawing.Size(98, 38);
            this.RadioButtonEx_Private.TabIndex = 92;
            this.RadioButtonEx_Private.TabStop = true;
            this.RadioButtonEx_Private.Text = "個人名";
            this.RadioButtonEx_Private.UseVisualStyleBackColor = true;
            this.RadioButtonEx_Private.CheckedChanged += new System.EventHandler(this.RadioButtonEx_Private_CheckedChanged);
            // 
            // label5
            // 
            this.label5.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(75)))), ((int)(((byte)(75)))), ((int)(((byte)(75)))));
            this.label5.Dock = System.Windows.Forms.DockStyle.Top;
            this.label5.Font = new System.Drawing.Font("メイリオ", 18F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(128)));
            this.label5.ForeColor = System.Drawing.Color.WhiteSmoke;
            this.label5.Location = new System.Drawing.Point(0, 0);
            this.label5.Name = "label5";
            this.label5.Padding = new System.Windows.Forms.Padding(8, 4, 0, 0);
            this.label5.Size = new System.Drawing.Size(630, 42);
            this.label5.TabIndex = 1;
            this.label5.Text = "領収書宛名";
            this.label5.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // panelEx3
            // 
            this.panelEx3.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(147)))), ((int)(((byte)(131)))), ((int)(((byte)(120)))));
            this.panelEx3.Controls.Add(this.ComboBoxStaff);
            this.panelEx3.Controls.Add(this.label4);
            this.panelEx3.Font = new System.Drawing.Font("メイリオ", 18F, System.Drawing.FontStyle.Bold);
            this.panelEx3.Location = new System.Drawing.Point(678, 360);
            this.panelEx3.Name = "panelEx3";
            this.panelEx3.Size = new System.Drawing.Size(630, 138);
            this.panelEx3.TabIndex = 107;
            // 
            // ComboBoxStaff
            // 
            this.ComboBoxStaff.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.ComboBoxStaff.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.ComboBoxStaff.FormattingEnabled = true;
            this.ComboBoxStaff.Items.AddRange(new object[] {
            "現金",
            "クレジットカード"});
            this.ComboBoxStaff.Location = new System.Drawing.Point(30, 66);
            this.ComboBoxStaff.Name = "ComboBoxStaff";
            this.ComboBoxStaff.Size = new System.Drawing.Size(288, 44);
            this.ComboBoxStaff.TabIndex = 68;
            // 
            // label4
            // 
            this.label4.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(75)))), ((int)(((byte)(75)))), ((int)(((byte)(75)))));
            this.label4.Dock = System.Windows.Forms.DockStyle.Top;
            this.label4.Font = new System.Drawing.Font("メイリオ", 18F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(128)));
            this.label4.ForeColor = System.Drawing.Color.WhiteSmoke;
            this.label4.Location = new System.Drawing.Point(0, 0);
            this.label4.Name = "label4";
            this.label4.Padding = new System.Windows.Forms.Padding(8, 4, 0, 0);
            this.label4.Size = new System.Drawing.Size(630, 42);
            this.label4.TabIndex = 1;
            this.label4.Text = "会計担当";
            this.label4.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // panelEx2
            // 
            this.panelEx2.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(147)))), ((int)(((byte)(131)))), ((int)(((byte)(120)))));
            this.panelEx2.Controls.Add(this.CheckBoxEx_HourlyRateOption);
            this.panelEx2.Controls.Add(this.CheckBoxEx_PaymentFeeOption);
            this.panelEx2.Controls.Add(this.label2);
            this.panelEx2.Font = new System.Drawing.Font("メイリオ", 18F, System.Drawing.FontStyle.Bold);
            this.panelEx2.Location = new System.Drawing.Point(678, 108);
            this.panelEx2.Name = "panelEx2";
            this.panelEx2.Size = new System.Drawing.Size(630, 234);
            this.panelEx2.TabIndex = 106;
            // 
            // CheckBoxEx_HourlyRateOption
            // 
            this.CheckBoxEx_HourlyRateOption.Font = new System.Drawing.Font("メイリオ", 18F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(128)));
            this.CheckBoxEx_HourlyRateOption.Location = new System.Drawing.Point(78, 84);
            this.CheckBoxEx_HourlyRateOption.Name = "CheckBoxEx_HourlyRateOption";
            this.CheckBoxEx_HourlyRateOption.Size = new System.Drawing.Size(468, 38);
            this.CheckBoxEx_HourlyRateOption.TabIndex = 102;
            this.CheckBoxEx_HourlyRateOption.Text = "時間料金はサービス提供料から除外する";
            this.CheckBoxEx_HourlyRateOption.UseVisualStyleBackColor = true;
            this.CheckBoxEx_HourlyRateOption.CheckedChanged += new System.EventHandler(this.CheckBoxEx_HourlyRateOption_CheckedChanged);
            // 
            // CheckBoxEx_PaymentFeeOption
            // 
            this.CheckBoxEx_PaymentFeeOption.Enabled = false;
            this.CheckBoxEx_PaymentFeeOption.Font = new System.Drawing.Font("メイリオ", 18F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(128)));
            this.CheckBoxEx_PaymentFeeOption.Location = new System.Drawing.Point(78, 156);
            this.CheckBoxEx_PaymentFeeOption.Name = "CheckBoxEx_PaymentFeeOption";
            this.CheckBoxEx_PaymentFeeOption.Size = new System.Drawing.Size(468, 38);
            this.CheckBoxEx_PaymentFeeOption.TabIndex = 103;
            this.CheckBoxEx_PaymentFeeOption.Text = "サービス料金としてレシートに出力する";
            this.CheckBoxEx_PaymentFeeOption.UseVisualStyleBackColor = true;
            // 
            // label2
            // 
            this.label2.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(75)))), ((int)(((byte)(75)))), ((int)(((byte)(75)))));
            this.label2.Dock = System.Windows.Forms.DockStyle.Top;
            this.label2.Font = new System.Drawing.Font("メイリオ", 18F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(128)));
            this.label2.ForeColor = System.Drawing.Color.WhiteSmoke;
            this.label2.Location = new System.Drawing.Point(0, 0);
            this.label2.Name = "label2";
            this.label2.Padding = new System.Windows.Forms.Padding(8, 4, 0, 0);
            this.label2.Size = new System.Drawing.Size(630, 42);
            this.label2.TabIndex = 1;
            this.label2.Text = "計算オプション";
            this.label2.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // panelEx1
            // 
            this.panelEx1.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(147)))), ((int)(((byte)(131)))), ((int)(((byte)(120)))));
            this.panelEx1.Controls.Add(this.CheckBoxExExclusion);
            this.panelEx1.Controls.Add(this.label1);
            this.panelEx1.Controls.Add(this.LabelRate);
            this.panelEx1.Controls.Add(this.label3);
            this.panelEx1.Controls.Add(this.label13);
            this.panelEx1.Controls.Add(this.label7);
            this.panelEx1.Controls.Add(this.LabelAmount);
            this.panelEx1.Controls.Add(this.ComboBoxPaymentType);
            this.panelEx1.Controls.Add(this.label12);
            this.panelEx1.Controls.Add(this.label8);
            this.panelEx1.Font = new System.Drawing.Font("メイリオ", 18F, System.Drawing.FontStyle.Bold);
            this.panelEx1.Location = new System.Drawing.Point(24, 108);
            this.panelEx1.Name = "panelEx1";
            this.panelEx1.Size = new System.Drawing.Size(630, 234);
            this.panelEx1.TabIndex = 105;
            // 
            // CheckBoxExExclusion
            // 
            this.CheckBoxExExclusion.Font = new System.Drawing.Font("メイリオ", 18F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(128)));
            this.CheckBoxExExclusion.Location = new System.Drawing.Point(372, 108);
            this.CheckBoxExExclusion.Name = "CheckBoxExExclusion";
            this.CheckBoxExExclusion.Size = new System.Drawing.Size(122, 38);
            this.CheckBoxExExclusion.TabIndex = 103;
            this.CheckBoxExExclusion.Text = "除外する";
            this.CheckBoxExExclusion.UseVisualStyleBackColor = true;
            this.CheckBoxExExclusion.CheckedChanged += new System.EventHandler(this.CheckBoxExExclusion_CheckedChanged);
            // 
            // label1
            // 
            this.label1.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(75)))), ((int)(((byte)(75)))), ((int)(((byte)(75)))));
            this.label1.Dock = System.Windows.Forms.DockStyle.Top;
            this.label1.Font = new System.Drawing.Font("メイリオ", 18F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(128)));
            this.label1.ForeColor = System.Drawing.Color.WhiteSmoke;
            this.label1.Location = new System.Drawing.Point(0, 0);
            this.label1.Name = "label1";
            this.label1.Padding = new System.Windows.Forms.Padding(8, 4, 0, 0);
            this.label1.Size = new System.Drawing.Size(630, 42);
            this.label1.TabIndex = 1;
            this.label1.Text = "決済情報";
            this.label1.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // LabelRate
            // 
            this.LabelRate.Location = new System.Drawing.Point(252, 108);
            this.LabelRate.Name = "LabelRate";
            this.LabelRate.Size = new System.Drawing.Size(66, 42);
            this.LabelRate.TabIndex = 56;
            this.LabelRate.Text = "0";
            this.LabelRate.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // label3
            // 
            this.label3.Location = new System.Drawing.Point(42, 54);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(122, 42);
            this.label3.TabIndex = 46;
            this.label3.Text = "金 種：";
            this.label3.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // label13
            // 
            this.label13.Font = new System.Drawing.Font("メイリオ", 24F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(128)));
            this.label13.Location = new System.Drawing.Point(552, 180);
            this.label13.Name = "label13";
            this.label13.Size = new System.Drawing.Size(57, 42);
            this.label13.TabIndex = 55;
            this.label13.Text = "円";
            this.label13.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // label7
            // 
            this.label7.Location = new System.Drawing.Point(66, 108);
            this.label7.Name = "label7";
            this.label7.Size = new System.Drawing.Size(186, 42);
            this.label7.TabIndex = 50;
            this.label7.Text = "決済手数料率：";
            this.label7.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // LabelAmount
            // 
            this.LabelAmount.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.LabelAmount.Font = new System.Drawing.Font("メイリオ", 24F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(128)));
            this.LabelAmount.Location = new System.Drawing.Point(318, 174);
            this.LabelAmount.Name = "LabelAmount";
            this.LabelAmount.Size = new System.Drawing.Size(234, 42);
            this.LabelAmount.TabIndex = 54;
            this.LabelAmount.Text = "0";
            this.LabelAmount.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // ComboBoxPaymentType
            // 
            this.ComboBoxPaymentType.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.ComboBoxPaymentType.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.ComboBoxPaymentType.FormattingEnabled = true;
            this.ComboBoxPaymentType.Items.AddRange(new object[] {
            "現金",
            "クレジットカード"});
            this.ComboBoxPaymentType.Location = new System.Drawing.Point(162, 54);
            this.ComboBoxPaymentType.Name = "ComboBoxPaymentType";
            this.ComboBoxPaymentType.Size = new System.Drawing.Size(270, 44);
            this.ComboBoxPaymentType.TabIndex = 47;
            this.ComboBoxPaymentType.SelectedValueChanged += new System.EventHandler(this.ComboBoxPaymentType_SelectedValueChanged);
            // 
            // label12
            // 
            this.label12.Font = new System.Drawing.Font("メイリオ", 24F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(128)));
            this.label12.Location = new System.Drawing.Point(114, 174);
            this.label12.Name = "label12";
            this.label12.Size = new System.Drawing.Size(210, 42);
            this.label12.TabIndex = 53;
            this.label12.Text = "概算金額：";
            this.label12.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // label8
            // 
            this.label8.Location = new System.Drawing.Point(318, 108);
            this.label8.Name = "label8";
            this.label8.Size = new System.Drawing.Size(42, 42);
            this.label8.TabIndex = 52;
            this.label8.Text = "％";
            this.label8.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // ButtonCancel
            // 
            this.ButtonCancel.BackColor = System.Drawing.Color.DimGray;
            this.ButtonCancel.FlatAppearance.BorderColor = System.Drawing.Color.FromArgb(((int)(((byte)(128)))), ((int)(((byte)(128)))), ((int)(((byte)(255)))));
            this.ButtonCancel.FlatAppearance.BorderSize = 0;
            this.ButtonCancel.FlatAppearance.MouseDownBackColor = System.Drawing.Color.FromArgb(((int)(((byte)(192)))), ((int)(((byte)(192)))), ((int)(((byte)(255)))));
            this.ButtonCancel.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.ButtonCancel.Font = new System.Drawing.Font("メイリオ", 14.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(128)));
            this.ButtonCancel.ForeColor = System.Drawing.Color.WhiteSmoke;
            this.ButtonCancel.Image = ((System.Drawing.Image)(resources.GetObject("ButtonCancel.Image")));
            this.ButtonCancel.ImageAlign = System.Drawing.ContentAlignment.TopCenter;
            this.ButtonCancel.Location = new System.Drawing.Point(1098, 756);
            this.ButtonCancel.Name = "ButtonCancel";
            this.ButtonCancel.Size = new System.Drawing.Size(204, 90);
            this.ButtonCancel.TabIndex = 71;
            this.ButtonCancel.Text = "戻 る";
            this.ButtonCancel.TextAlign = System.Drawing.ContentAlignment.BottomCenter;
            this.ButtonCancel.UseVisualStyleBackColor = false;
            this.ButtonCancel.Click += new System.EventHandler(this.ButtonCancel_Click);
            // 
            // ButtonAccounting
            // 
            this.ButtonAccounting.BackColor = System.Drawing.Color.DimGray;
            this.ButtonAccounting.FlatAppearance.BorderColor = System.Drawing.Color.FromArgb(((int)(((byte)(128)))), ((int)(((byte)(128)))), ((int)(((byte)(255)))));
            this.ButtonAccounting.FlatAppearance.BorderSize = 0;
            this.ButtonAccounting.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.ButtonAccounting.Font = new System.Drawing.Font("メイリオ", 14.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(128)));
            this.ButtonAccounting.ForeColor = System.Drawing.Color.WhiteSmoke;
            this.ButtonAccounting.Image = ((System.Drawing.Image)(resources.GetObject("ButtonAccounting.Image")));
            this.ButtonAccounting.ImageAlign = System.Drawing.ContentAlignment.TopCenter;
            this.ButtonAccounting.Location = new System.Drawing.Point(876, 756);
            this.ButtonAccounting.Name = "ButtonAccounting";
            this.ButtonAccounting.Padding = new System.Windows.Forms.Padding(0, 4, 0, 0);
            this.ButtonAccounting.Size = new System.Drawing.Size(204, 90);
            this.ButtonAccounting.TabIndex = 61;
            this.ButtonAccounting.Text = "お会計";
            this.ButtonAccounting.TextAlign = System.Drawing.ContentAlignment.BottomCenter;
            this.ButtonAccounting.UseVisualStyleBackColor = false;
            this.ButtonAccounting.Click += new System.EventHandler(this.ButtonAccounting_Click);
            // 
            // titleBar1
            // 
            this.titleBar1.BackColor = System.Drawing.Color.Black;
            this.titleBar1.CloseVisible = false;
            this.titleBar1.Dock = System.Windows.Forms.DockStyle.Top;
            this.titleBar1.Icon = ((System.Drawing.Image)(resources.GetObject("titleBar1.Icon")));
            this.titleBar1.Location = new System.Drawing.Point(0, 0);
            this.titleBar1.Name = "titleBar1";
            this.titleBar1.Padding = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.titleBar1.Size = new System.Drawing.Size(1330, 40);
            this.titleBar1.SwitchOn = false;
            this.titleBar1.TabIndex = 0;
            this.titleBar1.TilteColor = System.Drawing.Color.Black;
            this.titleBar1.TilteForeColor = System.Drawing.Color.WhiteSmoke;
            this.titleBar1.TimeVisible = false;
            this.titleBar1.Title = "お会計";
            this.titleBar1.ZoomVisible = false;
            // 
            // FormAccounting
            // 
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
            this.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(173)))), ((int)(((byte)(164)))), ((int)(((byte)(156)))));
            this.ClientSize = new System.Drawing.Size(1330, 870);
            this.ControlBox = false;
            this.Controls.Add(this.PanelExDivision);
            this.Controls.Add(this.PanelExAddress);
            this.Controls.Add(this.panelEx3);
            this.Controls.Add(this.panelEx2);
            this.Controls.Add(this.panelEx1);
            this.Controls.Add(this.LabelInvoiceNumber);
            this.Controls.Add(this.ButtonCancel);
            this.Controls.Add(this.label15);
            this.Controls.Add(this.ButtonAccounting);
            this.Controls.Add(this.titleBar1);
            this.DoubleBuffered = true;
            this.Font = new System.Drawing.Font("メイリオ", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(128)));
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
            this.Name = "FormAccounting";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Shown += new System.EventHandler(this.FormAccounting_Shown);
            this.PanelExDivision.ResumeLayout(false);
            this.PanelExDivision.PerformLayout();
            this.PanelDivision.ResumeLayout(false);
            this.PanelExAddress.ResumeLayout(false);
            this.PanelExAddress.PerformLayout();
            this.panelEx3.ResumeLayout(false);
            this.panelEx2.ResumeLayout(false);
            this.panelEx2.PerformLayout();
            this.panelEx1.ResumeLayout(false);
            this.panelEx1.PerformLayout();
            this.ResumeLayout(false);

        }

        #endregion

        private ObtaFen.Net.Classes.Controls.TitleBar titleBar1;
        private ObtaFen.Net.Controls.ButtonEx ButtonAccounting;
        private System.Windows.Forms.Label LabelInvoiceNumber;
        private System.Windows.Forms.Label label15;
        private System.Windows.Forms.Label label13;
        private System.Windows.Forms.Label LabelAmount;
        private System.Windows.Forms.Label label12;
        private System.Windows.Forms.Label label8;
        private System.Windows.Forms.ComboBox ComboBoxPaymentType;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.Label label7;
        private ObtaFen.Net.Controls.ButtonEx ButtonCancel;
        private System.Windows.Forms.Label LabelRate;
        private System.Windows.Forms.ComboBox ComboBoxStaff;
        private ObtaFen.Net.Controls.CheckBoxEx CheckBoxEx_HourlyRateOption;
        private ObtaFen.Net.Controls.CheckBoxEx CheckBoxEx_PaymentFeeOption;
        private ObtaFen.Net.Controls.CheckBoxEx CheckBoxExExclusion;
        private ObtaFen.Net.Controls.PanelEx panelEx1;
        private System.Windows.Forms.Label label1;
        private ObtaFen.Net.Controls.PanelEx panelEx2;
        private System.Windows.Forms.Label label2;
        private ObtaFen.Net.Controls.PanelEx panelEx3;
        private System.Windows.Forms.Label label4;
        private ObtaFen.Net.Controls.PanelEx PanelExAddress;
        private System.Windows.Forms.Label label5;
        private ObtaFen.Net.Controls.RadioButtonEx RadioButtonEx_Company;
        private ObtaFen.Net.Controls.RadioButtonEx RadioButtonEx_Private;
        private System.Windows.Forms.Label label6;
        private ObtaFen.Net.Controls.RadioButtonEx RadioButtonEx_None;
        private ObtaFen.Net.Controls.PanelEx PanelExDivision;
        private System.Windows.Forms.Panel PanelDivision;
        private System.Windows.Forms.ComboBox ComboBoxSheets;
        private System.Windows.Forms.Label label11;
        private System.Windows.Forms.Label label9;
        private ObtaFen.Net.Controls.RadioButtonEx RadioButtonEx_DivisionOff;
        private ObtaFen.Net.Controls.RadioButtonEx RadioButtonEx_DivisionOn;
        private System.Windows.Forms.Label label10;
    }
}
