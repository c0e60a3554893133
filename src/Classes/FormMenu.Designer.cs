namespace ObtaFen.Net.Classes
{
    partial class FormMenu
    {
        private global::System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle1 = new System.Windows.Forms.DataGridViewCellStyle();
            System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle2 = new System.Windows.Forms.DataGridViewCellStyle();
            System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle3 = new System.Windows.Forms.DataGridViewCellStyle();
            System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle4 = new System.Windows.Forms.DataGridViewCellStyle();
            System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle5 = new System.Windows.Forms.DataGridViewCellStyle();
            System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle6 = new System.Windows.Forms.DataGridViewCellStyle();
            System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle7 = new System.Windows.Forms.DataGridViewCellStyle();
            System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle8 = new System.Windows.Forms.DataGridViewCellStyle();
            System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle9 = new System.Windows.Forms.DataGridViewCellStyle();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(FormMenu));
            this.DataGridView1 = new ObtaFen.Net.Controls.DataGridViewEx();
            this.ID = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.ITEM_NAME = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.CAST_STAFF_NAME = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.PRICE = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.COUNT = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.SUB_TOTAL = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.DELETE = new ObtaFen.Net.Classes.DeleteColumn();
            this.ButtonCancel = new ObtaFen.Net.Controls.ButtonEx();
            this.ButtonOK = new ObtaFen.Net.Controls.ButtonEx();
            this.deleteColumn1 = new ObtaFen.Net.Classes.DeleteColumn();
            this.AccordionItems1 = new ObtaFen.Net.Controls.AccordionItems();
            this.TitleBar1 = new Classes.Controls.TitleBar();
            this.PanelEx1 = new ObtaFen.Net.Controls.PanelEx();
            this.ItemList1 = new ObtaFen.Net.Controls.ItemList();
            this.label1 = new System.Windows.Forms.Label();
            ((System.ComponentModel.ISupportInitialize)(this.DataGridView1)).BeginInit();
            this.PanelEx1.SuspendLayout();
            this.SuspendLayout();
            // 
            // DataGridView1
            // 
            this.DataGridView1.AllowUserToAddRows = false;
            this.DataGridView1.AllowUserToDeleteRows = false;
            this.DataGridView1.AllowUserToResizeColumns = false;
            this.DataGridView1.AllowUserToResizeRows = false;
            dataGridViewCellStyle1.BackColor = System.Drawing.Color.Lavender;
            this.DataGridView1.AlternatingRowsDefaultCellStyle = dataGridViewCellStyle1;
            this.DataGridView1.BackgroundColor = System.Drawing.Color.FromArgb(147, 131, 120);
            this.DataGridView1.BorderStyle = System.Windows.Forms.BorderStyle.None;
            dataGridViewCellStyle2.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleCenter;
            dataGridViewCellStyle2.BackColor = System.Drawing.Color.FromArgb(75, 75, 75);
            dataGridViewCellStyle2.Font = new System.Drawing.Font("メイリオ", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(128)));
            dataGridViewCellStyle2.ForeColor = System.Drawing.Color.WhiteSmoke;
            dataGridViewCellStyle2.SelectionBackColor = System.Drawing.Color.FromArgb(75, 75, 75);
            dataGridViewCellStyle2.SelectionForeColor = System.Drawing.Color.WhiteSmoke;
            dataGridViewCellStyle2.WrapMode = System.Windows.Forms.DataGridViewTriState.True;
            this.DataGridView1.ColumnHeadersDefaultCellStyle = dataGridViewCellStyle2;
            this.DataGridView1.ColumnHeadersHeight = 48;
            this.DataGridView1.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
            this.ID,
            this.ITEM_NAME,
            this.CAST_STAFF_NAME,
            this.PRICE,
            this.COUNT,
            this.SUB_TOTAL,
            this.DELETE});
            dataGridViewCellStyle3.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleLeft;
            dataGridViewCellStyle3.BackColor = System.Drawing.SystemColors.Window;
            dataGridViewCellStyle3.Font = new System.Drawing.Font("メイリオ", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(128)));
            dataGridViewCellStyle3.ForeColor = System.Drawing.Color.Black;
            dataGridViewCellStyle3.SelectionBackColor = System.Drawing.Color.Transparent;
            dataGridViewCellStyle3.SelectionForeColor = System.Drawing.SystemColors.ControlText;
            dataGridViewCellStyle3.WrapMode = System.Windows.Forms.DataGridViewTriState.False;
            this.DataGridView1.DefaultCellStyle = dataGridViewCellStyle3;
            this.DataGridView1.EnableHeadersVisualStyles = false;
            this.DataGridView1.Location = new System.Drawing.Point(348, 780);
            this.DataGridView1.MultiSelect = false;
            this.DataGridView1.Name = "DataGridView1";
            this.DataGridView1.RowHeadersVisible = false;
            dataGridViewCellStyle4.BackColor = System.Drawing.Color.WhiteSmoke;
            dataGridViewCellStyle4.ForeColor = System.Drawing.Color.Black;
            dataGridViewCellStyle4.SelectionBackColor = System.Drawing.Color.FromArgb(192, 192, 255);
            this.DataGridView1.RowsDefaultCellStyle = dataGridViewCellStyle4;
            this.DataGridView1.RowTemplate.Height = 48;
            this.DataGridView1.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.FullRowSelect;
            this.DataGridView1.Size = new System.Drawing.Size(1554, 390);
            this.DataGridView1.TabIndex = 65;
            this.DataGridView1.CellContentClick += new System.Windows.Forms.DataGridViewCellEventHandler(this.DataGridView1_CellContentClick);
            this.DataGridView1.CellEnter += new System.Windows.Forms.DataGridViewCellEventHandler(this.DataGridView1_CellEnter);
            // 
            // ID
            // 
            this.ID.DataPropertyName = "NO";
            dataGridViewCellStyle5.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleCenter;
            this.ID.DefaultCellStyle = dataGridViewCellStyle5;
            this.ID.HeaderText = "No.";
            this.ID.Name = "ID";
            this.ID.ReadOnly = true;
            this.ID.Resizable = System.Windows.Forms.DataGridViewTriState.False;
            this.ID.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
            this.ID.Width = 80;
            // 
            // ITEM_NAME
            // 
            this.ITEM_NAME.DataPropertyName = "ITEM_NAME";
            dataGridViewCellStyle6.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleLeft;
            dataGridViewCellStyle6.WrapMode = System.Windows.Forms.DataGridViewTriState.True;
            this.ITEM_NAME.DefaultCellStyle = dataGridViewCellStyle6;
            this.ITEM_NAME.HeaderText = "商品";
            this.ITEM_NAME.Name = "ITEM_NAME";
            this.ITEM_NAME.ReadOnly = true;
            this.ITEM_NAME.Resizable = System.Windows.Forms.DataGridViewTriState.False;
            this.ITEM_NAME.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
            this.ITEM_NAME.Width = 640;
            // 
            // CAST_STAFF_NAME
            // 
            this.CAST_STAFF_NAME.DataPropertyName = "CAST_STAFF_NAME";
            this.CAST_STAFF_NAME.HeaderText = "担当キャスト";
            this.CAST_STAFF_NAME.Name = "CAST_STAFF_NAME";
            this.CAST_STAFF_NAME.ReadOnly = true;
            this.CAST_STAFF_NAME.Resizable = System.Windows.Forms.DataGridViewTriState.False;
            this.CAST_STAFF_NAME.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
            this.CAST_STAFF_NAME.Width = 180;
            // 
            // PRICE
            // 
            this.PRICE.DataPropertyName = "PRICE";
            dataGridViewCellStyle7.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleRight;
            dataGridViewCellStyle7.Format = "C0";
            dataGridViewCellStyle7.NullValue = null;
            this.PRICE.DefaultCellStyle = dataGridViewCellStyle7;
            this.PRICE.HeaderText = "価格";
            this.PRICE.Name = "PRICE";
            this.PRICE.ReadOnly = true;
            this.PRICE.Resizable = System.Windows.Forms.DataGridViewTriState.False;
            this.PRICE.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
            this.PRICE.Width = 120;
            // 
            // COUNT
            // 
            this.COUNT.DataPropertyName = "COUNT";
            dataGridViewCellStyle8.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleCenter;
            this.COUNT.DefaultCellStyle = dataGridViewCellStyle8;
            this.COUNT.HeaderText = "数量";
            this.COUNT.Name = "COUNT";
            this.COUNT.ReadOnly = true;
            this.COUNT.Resizable = System.Windows.Forms.DataGridViewTriState.False;
            this.COUNT.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
            this.COUNT.Width = 80;
            // 
            // SUB_TOTAL
            // 
            this.SUB_TOTAL.DataPropertyName = "TOTAL";
            dataGridViewCellStyle9.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleRight;
            dataGridViewCellStyle9.Format = "C0";
            dataGridViewCellStyle9.WrapMode = System.Windows.Forms.DataGridViewTriState.True;
            this.SUB_TOTAL.DefaultCellStyle = dataGridViewCellStyle9;
            this.SUB_TOTAL.HeaderText = "合計";
            this.SUB_TOTAL.Name = "SUB_TOTAL";
            this.SUB_TOTAL.ReadOnly = true;
            this.SUB_TOTAL.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
            this.SUB_TOTAL.Width = 130;
            // 
            // DELETE
            // 
            this.DELETE.HeaderText = "削除";
            this.DELETE.Name = "DELETE";
            this.DELETE.Resizable = System.Windows.Forms.DataGridViewTriState.False;
            this.DELETE.Width = 80;
            // 
            // ButtonCancel
            // 
            this.ButtonCancel.BackColor = System.Drawing.Color.DimGray;
            this.ButtonCancel.FlatAppearance.BorderColor = System.Drawing.Color.FromArgb(128, 128, 255);
            this.ButtonCancel.FlatAppearance.BorderSize = 0;
            this.ButtonCancel.FlatAppearance.MouseDownBackColor = System.Drawing.Color.FromArgb(192, 192, 255);
            this.ButtonCancel.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.ButtonCancel.Font = new System.Drawing.Font("メイリオ", 14.25F, System.Drawing.FontStyle.Bold);
            this.ButtonCancel.ForeColor = System.Drawing.Color.WhiteSmoke;
            this.ButtonCancel.Location = new System.Drawing.Point(1776, 1200);
            this.ButtonCancel.Name = "ButtonCancel";
            this.ButtonCancel.Size = new System.Drawing.Size(126, 66);
            this.ButtonCancel.TabIndex = 70;
            this.ButtonCancel.Text = "Cancel";
            this.ButtonCancel.UseVisualStyleBackColor = false;
            this.ButtonCancel.Click += new System.EventHandler(this.ButtonCancel_Click);
            // 
            // ButtonOK
            // 
            this.ButtonOK.BackColor = System.Drawing.Color.DimGray;
            this.ButtonOK.FlatAppearance.BorderColor = System.Drawing.Color.FromArgb(128, 128, 255);
            this.ButtonOK.FlatAppearance.BorderSize = 0;
            this.ButtonOK.FlatAppearance.MouseDownBackColor = System.Drawing.Color.FromArgb(192, 192, 255);
            this.ButtonOK.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.ButtonOK.Font = new System.Drawing.Font("メイリオ", 14.25F, System.Drawing.FontStyle.Bold);
            this.ButtonOK.ForeColor = System.Drawing.Color.WhiteSmoke;
            this.ButtonOK.Location = new System.Drawing.Point(1632, 1200);
            this.ButtonOK.Name = "ButtonOK";
            this.ButtonOK.Size = new System.Drawing.Size(126, 66);
            this.ButtonOK.TabIndex = 71;
            this.ButtonOK.Text = "OK";
            this.ButtonOK.UseVisualStyleBackColor = false;
            this.ButtonOK.Click += new System.EventHandler(this.ButtonOK_Click);
            // 
            // deleteColumn1
            // 
            this.deleteColumn1.HeaderText = "削除";
            this.deleteColumn1.Name = "deleteColumn1";
            this.deleteColumn1.Resizable = System.Windows.Forms.DataGridViewTriState.False;
            this.deleteColumn1.Width = 80;
            // 
            // AccordionItems1
            // 
            this.AccordionItems1.Font = new System.Drawing.Font("メイリオ", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(128)));
            this.AccordionItems1.Location = new System.Drawing.Point(6, 54);
            this.AccordionItems1.Name = "AccordionItems1";
            this.AccordionItems1.Size = new System.Drawing.Size(338, 1218);
            this.AccordionItems1.TabIndex = 8;
            this.AccordionItems1.SelectedChanged += new System.EventHandler(this.AccordionItems1_SelectedChanged);
            this.AccordionItems1.Expanded += new System.EventHandler(this.AccordionItems1_Expanded);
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
            this.TitleBar1.TabIndex = 7;
            this.TitleBar1.TilteColor = System.Drawing.Color.Black;
            this.TitleBar1.TilteForeColor = System.Drawing.Color.WhiteSmoke;
            this.TitleBar1.TimeVisible = false;
            this.TitleBar1.Title = "商品選択";
            this.TitleBar1.ZoomVisible = true;
            this.TitleBar1.CloseClick += new System.EventHandler(this.TitleBar_CloseClick);
            // 
            // PanelEx1
            // 
            this.PanelEx1.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.PanelEx1.Controls.Add(this.ItemList1);
            this.PanelEx1.Controls.Add(this.label1);
            this.PanelEx1.Location = new System.Drawing.Point(348, 54);
            this.PanelEx1.Name = "PanelEx1";
            this.PanelEx1.Size = new System.Drawing.Size(1554, 714);
            this.PanelEx1.TabIndex = 72;
            // 
            // ItemList1
            // 
            this.ItemList1.AutoScroll = true;
            this.ItemList1.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.ItemList1.BackColor = System.Drawing.Color.FromArgb(147, 131, 120);
            this.ItemList1.Font = new System.Drawing.Font("Meiryo UI", 14.25F, System.Drawing.FontStyle.Bold);
            this.ItemList1.Location = new System.Drawing.Point(0, 42);
            this.ItemList1.Margin = new System.Windows.Forms.Padding(5, 6, 5, 6);
            this.ItemList1.Mode = ObtaFen.Net.Controls.ItemList.mode.Menu;
            this.ItemList1.Name = "ItemList1";
            this.ItemList1.Size = new System.Drawing.Size(1554, 672);
            this.ItemList1.TabIndex = 73;
            this.ItemList1.Item_DoubleClick += new System.EventHandler(this.ItemList1_Item_DoubleClick);
            this.ItemList1.Favorite_Click += new System.EventHandler(this.ItemList1_Favorite_Click);
            this.ItemList1.SelectedChanged += new System.EventHandler(this.ItemList1_SelectedChanged);
            // 
            // label1
            // 
            this.label1.BackColor = System.Drawing.Color.FromArgb(75, 75, 75);
            this.label1.Dock = System.Windows.Forms.DockStyle.Top;
            this.label1.Font = new System.Drawing.Font("メイリオ", 18F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(128)));
            this.label1.ForeColor = System.Drawing.Color.WhiteSmoke;
            this.label1.Location = new System.Drawing.Point(0, 0);
            this.label1.Name = "label1";
            this.label1.Padding = new System.Windows.Forms.Padding(8, 0, 0, 0);
            this.label1.Size = new System.Drawing.Size(1554, 42);
            this.label1.TabIndex = 1;
            this.label1.Text = "対象データ";
            this.label1.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // FormMenu
            // 
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
            this.BackColor = System.Drawing.Color.FromArgb(173, 164, 156);
            this.ClientSize = new System.Drawing.Size(1918, 1278);
            this.ControlBox = false;
            this.Controls.Add(this.PanelEx1);
            this.Controls.Add(this.ButtonCancel);
            this.Controls.Add(this.ButtonOK);
            this.Controls.Add(this.DataGridView1);
            this.Controls.Add(this.AccordionItems1);
            this.Controls.Add(this.TitleBar1);
            this.DoubleBuffered = true;
            this.Font = new System.Drawing.Font("メイリオ", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(128)));
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.KeyPreview = true;
            this.Name = "FormMenu";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Shown += new System.EventHandler(this.FormMenu_Shown);
            this.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.FormMenu_KeyPress);
            ((System.ComponentModel.ISupportInitialize)(this.DataGridView1)).EndInit();
            this.PanelEx1.ResumeLayout(false);
            this.ResumeLayout(false);

        }

        #endregion

        private Classes.Controls.TitleBar TitleBar1;
        private ObtaFen.Net.Controls.AccordionItems AccordionItems1;
        private ObtaFen.Net.Controls.DataGridViewEx DataGridView1;
        private ObtaFen.Net.Controls.ButtonEx ButtonCancel;
        private ObtaFen.Net.Controls.ButtonEx ButtonOK;
        private DeleteColumn deleteColumn1;
        private ObtaFen.Net.Controls.PanelEx PanelEx1;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.DataGridViewTextBoxColumn ID;
        private System.Windows.Forms.DataGridViewTextBoxColumn ITEM_NAME;
        private System.Windows.Forms.DataGridViewTextBoxColumn CAST_STAFF_NAME;
        private System.Windows.Forms.DataGridViewTextBoxColumn PRICE;
        private System.Windows.Forms.DataGridViewTextBoxColumn COUNT;
        private System.Windows.Forms.DataGridViewTextBoxColumn SUB_TOTAL;
        private DeleteColumn DELETE;
        private ObtaFen.Net.Controls.ItemList ItemList1;
    }
}
