/*
 * One collapsible category: a header AccordionButton above a panel that holds one
 * ExpandRadioButton per item row. SetItemData rebuilds the buttons, fills them from a table and
 * leaves the control collapsed with the first button current. Header clicks are only passed on as
 * AccordionCheckedChanged, so the container decides between Expand and Reduce. When a button
 * changes, CurrentRadioButtonEx is updated before RadioButtonExCheckedChanged is raised.
 */
using System;
using System.Windows.Forms;

namespace ObtaFen.Net.Controls
{
    public partial class AccordionItem : UserControl
    {
#pragma warning disable

        //項目数
        public int ItemCount { get; set; }

        public int Index { get; set; }

        //サブアイテムがセットされました。
        public bool IsChecked { get; set; }

        public string CategoryTitle
        {
            get
            {
                return AccordionButton1.Text;
            }
        }

        /// <summary>
        /// Starts as a button that is never added to the panel and stays so until SetItemData finds
        /// RadioButtonEx_1, so with an empty table Expand checks this detached instance.
        /// </summary>
        public ExpandRadioButton CurrentRadioButtonEx { get; set; }= new ExpandRadioButton();

        //チェック状態が変更されたときに発生するイベントです
        public event EventHandler AccordionCheckedChanged;

        //サブアイテムのチェック状態が変更されたときに発生するイベントです
        public event EventHandler RadioButtonExCheckedChanged;

        public event EventHandler Expanded;

        public AccordionItem()
        {
            InitializeComponent();
            AccordionButton1.Checked = true;
        }

        private void AccordionButton1_CheckedChanged(object sender, EventArgs e)
        {
            //チェック状態変更時に発生するイベント

            if (AccordionCheckedChanged != null)
            {
                AccordionCheckedChanged(sender, e);
            }
        }
        private void RadioButtonEx_CheckedChanged(object sender, EventArgs e)
        {
            // Records whichever button raised the change, so the container reads this property
            // instead of the event sender.
            CurrentRadioButtonEx = (ExpandRadioButton)sender;
            if (RadioButtonExCheckedChanged != null)
            {
                RadioButtonExCheckedChanged(sender, e);
            }
        }

        //ボタンのインスタンスを用意
        private void CreateItems()
        {
            //コントロールが追加されていたならクリアする
            for (int i = this.FlowLayoutPanel1.Controls.Count - 1; i >= 0; i--)
            {
                ExpandRadioButton oldRadioButtonEx = this.FlowLayoutPanel1.Controls[i] as ExpandRadioButton;
                if (oldRadioButtonEx != null)
                {
                    oldRadioButtonEx.CheckedChanged -= new System.EventHandler(this.RadioButtonEx_CheckedChanged);
                    oldRadioButtonEx.Dispose();
                }
            }
            this.FlowLayoutPanel1.Controls.Clear();

            for (int i = 0; i < ItemCount; i++)
            {
                ExpandRadioButton radioButtonEx = new ExpandRadioButton();
                radioButtonEx.Index = i;
                radioButtonEx.Name = "RadioButtonEx_" + (i + 1).ToString();
                radioButtonEx.Size = new System.Drawing.Size(285, 45);
                radioButtonEx.CheckedChanged += new System.EventHandler(this.RadioButtonEx_CheckedChanged);
                FlowLayoutPanel1.Controls.Add(radioButtonEx);
            }
            Reduce();
        }

        /// <summary>
        /// Expects NAME, SUB_NAME, SUB_ID and CATEGORY_ID columns. Each row overwrites the header
        /// text, so the last row's NAME remains as CategoryTitle. Row n is written to
        /// RadioButtonEx_n, which exists because ItemCount was taken from the same table.
        /// </summary>
        public void SetItemData(System.Data.DataTable dt)
        {
            //カテゴリ項目の数を保持
            ItemCount = dt.Rows.Count;
            //商品分のボタンを用意
            CreateItems();

            //DB値を反映
            foreach (System.Data.DataRow row in dt.Rows)
            {
                //カテゴリタイトルを設定
                AccordionButton1.Text = row["NAME"].ToString();

                //商品名、商品数量を設定
                ExpandRadioButton radioButtonEx = (ExpandRadioButton)FlowLayoutPanel1.Controls["RadioButtonEx_" + (dt.Rows.IndexOf(row) + 1).ToString()];
                radioButtonEx.Text = row["SUB_NAME"].ToString();
                radioButtonEx.Value = row["SUB_ID"].ToString();
                radioButtonEx.Detail.CategoryId = row["CATEGORY_ID"].ToString();
                radioButtonEx.Detail.SubId = row["SUB_ID"].ToString();
            }

            //商品の先頭を初期値とするように修正
            ExpandRadioButton defaultRadioButtonEx = (ExpandRadioButton)FlowLayoutPanel1.Controls["RadioButtonEx_1"];
            if (defaultRadioButtonEx != null)
            {
                CurrentRadioButtonEx = defaultRadioButtonEx;
            }
            else
            {
                CurrentRadioButtonEx = new ExpandRadioButton();
            }

            Reduce();
        }

        //開く
        public void Expand()
        {
            //アイコンを-へ変更
            AccordionButton1.Checked = true;
            //アイテム数に応じて高さを調整
            this.Height = 51 * ItemCount + AccordionButton1.Height + 10;

            //展開イベント
            if (Expanded != null)
            {
                Expanded(null, new EventArgs());
            }

            CurrentRadioButtonEx.Checked = true;
        }

        //閉じる
        public void Reduce()
        {
            //アイコンを+へ変更
            AccordionButton1.Checked = false;
            // Collapsing leaves only the header visible, while Expand adds 51 px per item row plus
            // 10, so three rows under a 48 px header give 51×3+48+10 = 211.
            this.Height = AccordionButton1.Height;
        }
    }
}
