using System.ComponentModel;
using System.Windows.Forms;

namespace ObtaFen.Net.Forms
{
    partial class FormCustomerSelect
    {
        /// <summary>
        /// 必要なデザイナー変数です。
        /// </summary>
        private IContainer components = null;
        
        /// <summary>
        /// 使用されているリソースをすべてクリーンアップします。
        /// </summary>
        /// <param name="disposing">マネージド リソースを破棄する場合は true を指定し、その他の場合は false を指定します。</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }
        
        #region Windows フォーム デザイナーで生成されたコード
        
        /// <summary>
        /// デザイナー サポートに必要なメソッドです。このメソッドの内容を
        /// コード エディターで変更しないでください。
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(FormCustomerSelect));
            this.ImageList1 = new System.Windows.Forms.ImageList(this.components);
            this.TextBoxSearch = new System.Windows.Forms.TextBox();
            this.ItemList1 = new ObtaFen.Net.Controls.ItemList();
            this.RadioButtonExCustomer = new ObtaFen.Net.Controls.RadioButtonEx();
            this.RadioButtonExDelivery = new ObtaFen.Net.Controls.RadioButtonEx();
            this.panelEx1 = new ObtaFen.Net.Controls.PanelEx();
            this.comboBox3 = new System.Windows.Forms.ComboBox();
            this.comboBox2 = new System.Windows.Forms.ComboBox();
            this.comboBox1 = new System.Windows.Forms.ComboBox();
            this.TextBoxLastVisitDate = new ObtaFen.Net.Controls.TextBoxEx();
            this.TextBoxRemarks = new ObtaFen.Net.Controls.TextBoxEx();
            this.TextBoxCompany = new ObtaFen.Net.Controls.TextBoxEx();
            this.TextBoxAddress = new ObtaFen.Net.Controls.TextBoxEx();
            this.TextBoxTel = new ObtaFen.Net.Controls.TextBoxEx();
            this.TextBoxName = new ObtaFen.Net.Controls.TextBoxEx();
            this.ButtonAddCustomer = new ObtaFen.Net.Controls.ButtonEx();
            this.label3 = new System.Windows.Forms.Label();
            this.label1 = new System.Windows.Forms.Label();
            this.label2 = new System.Windows.Forms.Label();
            this.label8 = new System.Windows.Forms.Label();
            this.label7 = new System.Windows.Forms.Label();
            this.label4 = new System.Windows.Forms.Label();
            this.label5 = new System.Windows.Forms.Label();
            this.label19 = new System.Windows.Forms.Label();
            this.label6 = new System.Windows.Forms.Label();
            this.label10 = new System.Windows.Forms.Label();
            this.label18 = new System.Windows.Forms.Label();
            this.ButtonSearch = new ObtaFen.Net.Controls.ButtonEx();
            this.ButtonCancel = new ObtaFen.Net.Controls.ButtonEx();
            this.ButtonOK = new ObtaFen.Net.Controls.ButtonEx();
            this.TitleBar1 = new ObtaFen.Net.Classes.Controls.TitleBar();

            this.panelEx1.SuspendLayout();
            this.SuspendLayout();
            // 
            // ImageList1
            // 
            this.ImageList1.ColorDepth = System.Windows.Forms.ColorDepth.Depth8Bit;
            this.ImageList1.ImageSize = new System.Drawing.Size(256, 160);
            this.ImageList1.TransparentColor = System.Drawing.Color.Transparent;
            // 
            // TextBoxSearch
            // 
            this.TextBoxSearch.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.TextBoxSearch.Font = new System.Drawing.Font("メイリオ", 15.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(128)));
            this.TextBoxSearch.Location = new System.Drawing.Point(1146, 54);
            this.TextBoxSearch.Name = "TextBoxSearch";
            this.TextBoxSearch.Size = new System.Drawing.Size(162, 39);
            this.TextBoxSearch.TabIndex = 72;
            this.TextBoxSearch.Enter += new System.EventHandler(this.TextBoxSearch_Enter);
            this.TextBoxSearch.Leave += new System.EventHandler(this.TextBoxSearch_Leave);
            // 
            // ItemList1
            // 
            this.ItemList1.AutoScroll = true;
            this.ItemList1.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(147)))), ((int)(((byte)(131)))), ((int)(((byte)(120)))));
            this.ItemList1.Font = new System.Drawing.Font("メイリオ", 15.75F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(128)));
            this.ItemList1.Location = new System.Drawing.Point(12, 108);
            this.ItemList1.Margin = new System.Windows.Forms.Padding(5, 6, 5, 6);
            this.ItemList1.Mode = ObtaFen.Net.Controls.ItemList.mode.Customer;
            this.ItemList1.Name = "ItemList1";
            this.ItemList1.Size = new System.Drawing.Size(1356, 1152);
            this.ItemList1.TabIndex = 77;
            this.ItemList1.Item_DoubleClick += new System.EventHandler(this.ItemList1_Item_DoubleClick);
            this.ItemList1.Favorite_Click += new System.EventHandler(this.ItemList1_Favorite_Click);
            this.ItemList1.SelectedChanged += new System.EventHandler(this.ItemList1_SelectedChanged);
            // 
            // RadioButtonExCustomer
            // 
            this.RadioButtonExCustomer.Appearance = System.Windows.Forms.Appearance.Button;
            this.RadioButtonExCustomer.AutoSize = false;
            this.RadioButtonExCustomer.BackColor = System.Drawing.Color.Gainsboro;
            this.RadioButtonExCustomer.Checked = true;
            this.RadioButtonExCustomer.FlatAppearance.BorderSize = 0;
            this.RadioButtonExCustomer.FlatAppearance.CheckedBackColor = System.Drawing.Color.FromArgb(((int)(((byte)(147)))), ((int)(((byte)(131)))), ((int)(((byte)(120)))));
            this.RadioButtonExCustomer.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.RadioButtonExCustomer.Font = new System.Drawing.Font("メイリオ", 15.75F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(128)));
            this.RadioButtonExCustomer.Location = new System.Drawing.Point(12, 54);
            this.RadioButtonExCustomer.Name = "RadioButtonExCustomer";
            this.RadioButtonExCustomer.Size = new System.Drawing.Size(192, 48);
            this.RadioButtonExCustomer.TabIndex = 75;
            this.RadioButtonExCustomer.TabStop = true;
            this.RadioButtonExCustomer.Text = "一般のお客さま";
            this.RadioButtonExCustomer.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            this.RadioButtonExCustomer.UseVisualStyleBackColor = false;
            this.RadioButtonExCustomer.CheckedChanged += new System.EventHandler(this.RadioButtonEx_CheckedChanged);
            // 
            // RadioButtonExDelivery
            // 
            this.RadioButtonExDelivery.Appearance = System.Windows.Forms.Appearance.Button;
            this.RadioButtonExDelivery.AutoSize = false;
            this.RadioButtonExDelivery.BackColor = System.Drawing.Color.Gainsboro;
            this.RadioButtonExDelivery.FlatAppearance.BorderSize = 0;
            this.RadioButtonExDelivery.FlatAppearance.CheckedBackColor = System.Drawing.Color.FromArgb(((int)(((byte)(147)))), ((int)(((byte)(131)))), ((int)(((byte)(120)))));
            this.RadioButtonExDelivery.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.RadioButtonExDelivery.Font = new System.Drawing.Font("メイリオ", 15.75F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(128)));
            this.RadioButtonExDelivery.Location = new System.Drawing.Point(216, 54);
            this.RadioButtonExDelivery.Name = "RadioButtonExDelivery";
            this.RadioButtonExDelivery.Size = new System.Drawing.Size(192, 48);
            this.RadioButtonExDelivery.TabIndex = 76;
            this.RadioButtonExDelivery.Text = "配達のお客さま";
            this.RadioButtonExDelivery.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            this.RadioButtonExDelivery.UseVisualStyleBackColor = false;
            this.RadioButtonExDelivery.CheckedChanged += new System.EventHandler(this.RadioButtonEx_CheckedChanged);
            // 
            // panelEx1
            // 
            this.panelEx1.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(147)))), ((int)(((byte)(131)))), ((int)(((byte)(120)))));
            this.panelEx1.Controls.Add(this.comboBox3);
            this.panelEx1.Controls.Add(this.comboBox2);
            this.panelEx1.Controls.Add(this.comboBox1);
            this.panelEx1.Controls.Add(this.TextBoxLastVisitDate);
            this.panelEx1.Controls.Add(this.TextBoxRemarks);
            this.panelEx1.Controls.Add(this.TextBoxCompany);
            this.panelEx1.Controls.Add(this.TextBoxAddress);
            this.panelEx1.Controls.Add(this.TextBoxTel);
            this.panelEx1.Controls.Add(this.TextBoxName);
            this.panelEx1.Controls.Add(this.ButtonAddCustomer);
            this.panelEx1.Controls.Add(this.label3);
            this.panelEx1.Controls.Add(this.label1);
            this.panelEx1.Controls.Add(this.label2);
            this.panelEx1.Controls.Add(this.label8);
            this.panelEx1.Controls.Add(this.label7);
            this.panelEx1.Controls.Add(this.label4);
            this.panelEx1.Controls.Add(this.label5);
            this.panelEx1.Controls.Add(this.label19);
            this.panelEx1.Controls.Add(this.label6);
            this.panelEx1.Controls.Add(this.label10);
            this.panelEx1.Controls.Add(this.label18);
            this.panelEx1.Location = new System.Drawing.Point(1392, 108);
            this.panelEx1.Name = "panelEx1";
            this.panelEx1.Size = new System.Drawing.Size(510, 519);
            this.panelEx1.TabIndex = 74;
            // 
            // comboBox3
            // 
            this.comboBox3.DrawMode = System.Windows.Forms.DrawMode.OwnerDrawFixed;
            this.comboBox3.DropDownHeight = 158;
            this.comboBox3.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboBox3.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.comboBox3.Font = new System.Drawing.Font("メイリオ", 14.25F, System.Drawing.FontStyle.Bold);
            this.comboBox3.FormattingEnabled = true;
            this.comboBox3.IntegralHeight = false;
            this.comboBox3.ItemHeight = 36;
            this.comboBox3.Location = new System.Drawing.Point(380, 114);
            this.comboBox3.Name = "comboBox3";
            this.comboBox3.Size = new System.Drawing.Size(58, 42);
            this.comboBox3.TabIndex = 93;
            // 
            // comboBox2
            // 
            this.comboBox2.DrawMode = System.Windows.Forms.DrawMode.OwnerDrawFixed;
            this.comboBox2.DropDownHeight = 158;
            this.comboBox2.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboBox2.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.comboBox2.Font = new System.Drawing.Font("メイリオ", 14.25F, System.Drawing.FontStyle.Bold);
            this.comboBox2.FormattingEnabled = true;
            this.comboBox2.IntegralHeight = false;
            this.comboBox2.ItemHeight = 36;
            this.comboBox2.Location = new System.Drawing.Point(291, 114);
            this.comboBox2.Name = "comboBox2";
            this.comboBox2.Size = new System.Drawing.Size(58, 42);
            this.comboBox2.TabIndex = 93;
            // 
            // comboBox1
            // 
            this.comboBox1.DrawMode = System.Windows.Forms.DrawMode.OwnerDrawFixed;
            this.comboBox1.DropDownHeight = 158;
            this.comboBox1.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboBox1.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.comboBox1.Font = new System.Drawing.Font("メイリオ", 14.25F, System.Drawing.FontStyle.Bold);
            this.comboBox1.FormattingEnabled = true;
            this.comboBox1.IntegralHeight = false;
            this.comboBox1.ItemHeight = 36;
            this.comboBox1.Location = new System.Drawing.Point(180, 114);
            this.comboBox1.Name = "comboBox1";
            this.comboBox1.Size = new System.Drawing.Size(79, 42);
            this.comboBox1.TabIndex = 93;
            // 
            // TextBoxLastVisitDate
            // 
            this.TextBoxLastVisitDate.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(147)))), ((int)(((byte)(131)))), ((int)(((byte)(120)))));
            this.TextBoxLastVisitDate.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.TextBoxLastVisitDate.Font = new System.Drawing.Font("メイリオ", 15.75F, System.Drawing.FontStyle.Bold);
            this.TextBoxLastVisitDate.ForeColor = System.Drawing.SystemColors.ControlText;
            this.TextBoxLastVisitDate.Location = new System.Drawing.Point(180, 384);
            this.TextBoxLastVisitDate.Multiline = true;
            this.TextBoxLastVisitDate.Name = "TextBoxLastVisitDate";
            this.TextBoxLastVisitDate.ReadOnly = true;
            this.TextBoxLastVisitDate.Size = new System.Drawing.Size(282, 42);
            this.TextBoxLastVisitDate.TabIndex = 89;
            this.TextBoxLastVisitDate.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
            // 
            // TextBoxRemarks
            // 
            this.TextBoxRemarks.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(147)))), ((int)(((byte)(131)))), ((int)(((byte)(120)))));
            this.TextBoxRemarks.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.TextBoxRemarks.Font = new System.Drawing.Font("メイリオ", 15.75F, System.Drawing.FontStyle.Bold);
            this.TextBoxRemarks.ForeColor = System.Drawing.SystemColors.ControlText;
            this.TextBoxRemarks.Location = new System.Drawing.Point(180, 330);
            this.TextBoxRemarks.Multiline = true;
            this.TextBoxRemarks.Name = "TextBoxRemarks";
            this.TextBoxRemarks.ReadOnly = true;
            this.TextBoxRemarks.Size = new System.Drawing.Size(282, 42);
            this.TextBoxRemarks.TabIndex = 89;
            this.TextBoxRemarks.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
            // 
            // TextBoxCompany
            // 
            this.TextBoxCompany.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(147)))), ((int)(((byte)(131)))), ((int)(((byte)(120)))));
            this.TextBoxCompany.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.TextBoxCompany.Font = new System.Drawing.Font("メイリオ", 15.75F, System.Drawing.FontStyle.Bold);
            this.TextBoxCompany.ForeColor = System.Drawing.SystemColors.ControlText;
            this.TextBoxCompany.Location = new System.Drawing.Point(180, 276);
            this.TextBoxCompany.MaxLength = 25;
            this.TextBoxCompany.Multiline = true;
            this.TextBoxCompany.Name = "TextBoxCompany";
            this.TextBoxCompany.Size = new System.Drawing.Size(282, 42);
            this.TextBoxCompany.TabIndex = 89;
            this.TextBoxCompany.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
            // 
            // TextBoxAddress
            // 
            this.TextBoxAddress.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(147)))), ((int)(((byte)(131)))), ((int)(((byte)(120)))));
            this.TextBoxAddress.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.TextBoxAddress.Font = new System.Drawing.Font("メイリオ", 15.75F, System.Drawing.FontStyle.Bold);
            this.TextBoxAddress.ForeColor = System.Drawing.SystemColors.ControlText;
            this.TextBoxAddress.Location = new System.Drawing.Point(180, 222);
            this.TextBoxAddress.MaxLength = 25;
            this.TextBoxAddress.Multiline = true;
            this.TextBoxAddress.Name = "TextBoxAddress";
            this.TextBoxAddress.Size = new System.Drawing.Size(282, 42);
            this.TextBoxAddress.TabIndex = 89;
            this.TextBoxAddress.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
            // 
            // TextBoxTel
            // 
            this.TextBoxTel.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(147)))), ((int)(((byte)(131)))), ((int)(((byte)(120)))));
            this.TextBoxTel.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.TextBoxTel.Font = new System.Drawing.Font("メイリオ", 15.75F, System.Drawing.FontStyle.Bold);
            this.TextBoxTel.ForeColor = System.Drawing.SystemColors.ControlText;
            this.TextBoxTel.ImeMode = System.Windows.Forms.ImeMode.Disable;
            this.TextBoxTel.Location = new System.Drawing.Point(180, 168);
            this.TextBoxTel.Multiline = true;
            this.TextBoxTel.Name = "TextBoxTel";
            this.TextBoxTel.Size = new System.Drawing.Size(282, 42);
            this.TextBoxTel.TabIndex = 89;
            this.TextBoxTel.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
            this.TextBoxTel.TextChanged += new System.EventHandler(this.TextBoxTel_TextChanged);
            // 
            // TextBoxName
            // 
            this.TextBoxName.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(147)))), ((int)(((byte)(131)))), ((int)(((byte)(120)))));
            this.TextBoxName.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.TextBoxName.Font = new System.Drawing.Font("メイリオ", 15.75F, System.Drawing.FontStyle.Bold);
            this.TextBoxName.ForeColor = System.Drawing.SystemColors.ControlText;
            this.TextBoxName.Location = new System.Drawing.Point(180, 60);
            this.TextBoxName.MaxLength = 10;
            this.TextBoxName.Multiline = true;
            this.TextBoxName.Name = "TextBoxName";
            this.TextBoxName.Size = new System.Drawing.Size(282, 42);
            this.TextBoxName.TabIndex = 89;
            this.TextBoxName.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
            // 
            // ButtonAddCustomer
            // 
            this.ButtonAddCustomer.BackColor = System.Drawing.Color.DimGray;
            this.ButtonAddCustomer.FlatAppearance.BorderColor = System.Drawing.Color.FromArgb(((int)(((byte)(128)))), ((int)(((byte)(128)))), ((int)(((byte)(255)))));
            this.ButtonAddCustomer.FlatAppearance.BorderSize = 0;
            this.ButtonAddCustomer.FlatAppearance.MouseDownBackColor = System.Drawing.Color.FromArgb(((int)(((byte)(192)))), ((int)(((byte)(192)))), ((int)(((byte)(255)))));
            this.ButtonAddCustomer.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.ButtonAddCustomer.Font = new System.Drawing.Font("メイリオ", 14.25F, System.Drawing.FontStyle.Bold);
            this.ButtonAddCustomer.ForeColor = System.Drawing.Color.WhiteSmoke;
            this.ButtonAddCustomer.Location = new System.Drawing.Point(336, 441);
            this.ButtonAddCustomer.Name = "ButtonAddCustomer";
            this.ButtonAddCustomer.Size = new System.Drawing.Size(126, 66);
            this.ButtonAddCustomer.TabIndex = 78;
            this.ButtonAddCustomer.Text = "＋顧客追加";
            this.ButtonAddCustomer.UseVisualStyleBackColor = false;
            this.ButtonAddCustomer.Click += new System.EventHandler(this.ButtonAddCustomer_Click);
            // 
            // label3
            // 
            this.label3.Font = new System.Drawing.Font("メイリオ", 15.75F, System.Drawing.FontStyle.Bold);
            this.label3.Location = new System.Drawing.Point(66, 222);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(106, 42);
            this.label3.TabIndex = 87;
            this.label3.Text = "住　所：";
            this.label3.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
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
            this.label1.Size = new System.Drawing.Size(510, 42);
            this.label1.TabIndex = 2;
            this.label1.Text = "顧客情報";
            this.label1.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // label2
            // 
            this.label2.Font = new System.Drawing.Font("メイリオ", 15.75F, System.Drawing.FontStyle.Bold);
            this.label2.Location = new System.Drawing.Point(66, 60);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(106, 42);
            this.label2.TabIndex = 85;
            this.label2.Text = "お名前：";
            this.label2.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // label8
            // 
            this.label8.Font = new System.Drawing.Font("メイリオ", 15.75F, System.Drawing.FontStyle.Bold);
            this.label8.Location = new System.Drawing.Point(443, 114);
            this.label8.Name = "label8";
            this.label8.Size = new System.Drawing.Size(30, 42);
            this.label8.TabIndex = 75;
            this.label8.Text = "日";
            this.label8.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // label7
            // 
            this.label7.Font = new System.Drawing.Font("メイリオ", 15.75F, System.Drawing.FontStyle.Bold);
            this.label7.Location = new System.Drawing.Point(355, 114);
            this.label7.Name = "label7";
            this.label7.Size = new System.Drawing.Size(30, 42);
            this.label7.TabIndex = 75;
            this.label7.Text = "月";
            this.label7.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // label4
            // 
            this.label4.Font = new System.Drawing.Font("メイリオ", 15.75F, System.Drawing.FontStyle.Bold);
            this.label4.Location = new System.Drawing.Point(263, 114);
            this.label4.Name = "label4";
            this.label4.Size = new System.Drawing.Size(30, 42);
            this.label4.TabIndex = 75;
            this.label4.Text = "年";
            this.label4.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // label5
            // 
            this.label5.Font = new System.Drawing.Font("メイリオ", 15.75F, System.Drawing.FontStyle.Bold);
            this.label5.Location = new System.Drawing.Point(66, 114);
            this.label5.Name = "label5";
            this.label5.Size = new System.Drawing.Size(106, 42);
            this.label5.TabIndex = 75;
            this.label5.Text = "誕生日：";
            this.label5.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // label19
            // 
            this.label19.Font = new System.Drawing.Font("メイリオ", 15.75F, System.Drawing.FontStyle.Bold);
            this.label19.Location = new System.Drawing.Point(30, 384);
            this.label19.Name = "label19";
            this.label19.Size = new System.Drawing.Size(144, 42);
            this.label19.TabIndex = 83;
            this.label19.Text = "最終来店日：";
            this.label19.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // label6
            // 
            this.label6.Font = new System.Drawing.Font("メイリオ", 15.75F, System.Drawing.FontStyle.Bold);
            this.label6.Location = new System.Drawing.Point(48, 168);
            this.label6.Name = "label6";
            this.label6.Size = new System.Drawing.Size(124, 42);
            this.label6.TabIndex = 76;
            this.label6.Text = "電話番号：";
            this.label6.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // label10
            // 
            this.label10.Font = new System.Drawing.Font("メイリオ", 15.75F, System.Drawing.FontStyle.Bold);
            this.label10.Location = new System.Drawing.Point(66, 276);
            this.label10.Name = "label10";
            this.label10.Size = new System.Drawing.Size(106, 42);
            this.label10.TabIndex = 77;
            this.label10.Text = "勤め先：";
            this.label10.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // label18
            // 
            this.label18.Font = new System.Drawing.Font("メイリオ", 15.75F, System.Drawing.FontStyle.Bold);
            this.label18.Location = new System.Drawing.Point(66, 330);
            this.label18.Name = "label18";
            this.label18.Size = new System.Drawing.Size(106, 42);
            this.label18.TabIndex = 81;
            this.label18.Text = "補　足：";
            this.label18.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // ButtonSearch
            // 
            this.ButtonSearch.BackColor = System.Drawing.Color.DimGray;
            this.ButtonSearch.FlatAppearance.BorderSize = 0;
            this.ButtonSearch.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.ButtonSearch.Image = ((System.Drawing.Image)(resources.GetObject("ButtonSearch.Image")));
            this.ButtonSearch.Location = new System.Drawing.Point(1320, 54);
            this.ButtonSearch.Name = "ButtonSearch";
            this.ButtonSearch.Size = new System.Drawing.Size(48, 39);
            this.ButtonSearch.TabIndex = 73;
            this.ButtonSearch.UseVisualStyleBackColor = false;
            this.ButtonSearch.Click += new System.EventHandler(this.ButtonSearch_Click);
            // 
            // ButtonCancel
            // 
            this.ButtonCancel.BackColor = System.Drawing.Color.DimGray;
            this.ButtonCancel.FlatAppearance.BorderColor = System.Drawing.Color.FromArgb(((int)(((byte)(128)))), ((int)(((byte)(128)))), ((int)(((byte)(255)))));
            this.ButtonCancel.FlatAppearance.BorderSize = 0;
            this.ButtonCancel.FlatAppearance.MouseDownBackColor = System.Drawing.Color.FromArgb(((int)(((byte)(192)))), ((int)(((byte)(192)))), ((int)(((byte)(255)))));
            this.ButtonCancel.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.ButtonCancel.Font = new System.Drawing.Font("メイリオ", 14.25F, System.Drawing.FontStyle.Bold);
            this.ButtonCancel.ForeColor = System.Drawing.Color.WhiteSmoke;
            this.ButtonCancel.Location = new System.Drawing.Point(1776, 1194);
            this.ButtonCancel.Name = "ButtonCancel";
            this.ButtonCancel.Size = new System.Drawing.Size(126, 66);
            this.ButtonCancel.TabIndex = 68;
            this.ButtonCancel.Text = "Cancel";
            this.ButtonCancel.UseVisualStyleBackColor = false;
            this.ButtonCancel.Click += new System.EventHandler(this.ButtonCancel_Click);
            // 
            // ButtonOK
            // 
            this.ButtonOK.BackColor = System.Drawing.Color.DimGray;
            this.ButtonOK.FlatAppearance.BorderColor = System.Drawing.Color.FromArgb(((int)(((byte)(128)))), ((int)(((byte)(128)))), ((int)(((byte)(255)))));
            this.ButtonOK.FlatAppearance.BorderSize = 0;
            this.ButtonOK.FlatAppearance.MouseDownBackColor = System.Drawing.Color.FromArgb(((int)(((byte)(192)))), ((int)(((byte)(192)))), ((int)(((byte)(255)))));
            this.ButtonOK.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.ButtonOK.Font = new System.Drawing.Font("メイリオ", 14.25F, System.Drawing.FontStyle.Bold);
            this.ButtonOK.ForeColor = System.Drawing.Color.WhiteSmoke;
            this.ButtonOK.Location = new System.Drawing.Point(1632, 1194);
            this.ButtonOK.Name = "ButtonOK";
            this.ButtonOK.Size = new System.Drawing.Size(126, 66);
            this.ButtonOK.TabIndex = 69;
            this.ButtonOK.Text = "OK";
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
            this.TitleBar1.Title = "顧客選択";
            this.TitleBar1.ZoomVisible = true;
            this.TitleBar1.CloseClick += new System.EventHandler(this.TitleBar1_CloseClick);
            // 
            // FormCustomerSelect
            // 
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
            this.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(173)))), ((int)(((byte)(164)))), ((int)(((byte)(156)))));
            this.ClientSize = new System.Drawing.Size(1918, 1278);
            this.ControlBox = false;
            this.Controls.Add(this.ItemList1);
            this.Controls.Add(this.RadioButtonExCustomer);
            this.Controls.Add(this.RadioButtonExDelivery);
            this.Controls.Add(this.panelEx1);
            this.Controls.Add(this.ButtonSearch);
            this.Controls.Add(this.TextBoxSearch);
            this.Controls.Add(this.ButtonCancel);
            this.Controls.Add(this.ButtonOK);
            this.Controls.Add(this.TitleBar1);
            this.DoubleBuffered = true;
            this.Font = new System.Drawing.Font("メイリオ", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(128)));
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.KeyPreview = true;
            this.Name = "FormCustomerSelect";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Shown += new System.EventHandler(this.FormCustomerSelect_Shown);
            this.KeyDown += new System.Windows.Forms.KeyEventHandler(this.FormCustomerSelect_KeyDown);
            this.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.FormCustomerSelect_KeyPress);
            this.panelEx1.ResumeLayout(false);
            this.panelEx1.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();

        }
        private ObtaFen.Net.Classes.Controls.TitleBar TitleBar1;
        private ObtaFen.Net.Controls.ButtonEx ButtonCancel;
        private ObtaFen.Net.Controls.ButtonEx ButtonOK;
        private ImageList ImageList1;
        private Label label2;
        private Label label19;
        private Label label18;
        private Label label10;
        private Label label6;
        private Label label5;
        private ObtaFen.Net.Controls.ButtonEx ButtonSearch;
        private TextBox TextBoxSearch;
        private ObtaFen.Net.Controls.PanelEx panelEx1;
        private Label label1;
        private ObtaFen.Net.Controls.RadioButtonEx RadioButtonExCustomer;
        private ObtaFen.Net.Controls.RadioButtonEx RadioButtonExDelivery;
        private Label label3;
        private Controls.ItemList ItemList1;
        private Controls.ButtonEx ButtonAddCustomer;
        private Controls.TextBoxEx TextBoxName;
        private Controls.TextBoxEx TextBoxTel;
        private Controls.TextBoxEx TextBoxAddress;
        private Controls.TextBoxEx TextBoxCompany;
        private Controls.TextBoxEx TextBoxLastVisitDate;
        private Controls.TextBoxEx TextBoxRemarks;
        private System.Windows.Forms.ComboBox comboBox1;
        private System.Windows.Forms.ComboBox comboBox3;
        private System.Windows.Forms.ComboBox comboBox2;
        private Label label8;
        private Label label7;
        private Label label4;


        #endregion
    }
}
