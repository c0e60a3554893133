/*
 * Shows a strip of twenty toggle buttons inside a rounded panel: one fixed "new" button and
 * nineteen order slots. Append, Edit and Delete map an invoice number onto a slot by scanning the
 * panel's non-label children. A slot counts as in use exactly while it is enabled, which is what
 * GetNextIndex relies on to pick a free one. Every change of selection goes through
 * RadioButtonSeat_CheckedChanged. That handler records CurrentIndex and then raises
 * CheckedChanged, so callers learn of the new selection after each Append, Edit, Delete or click.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using ObtaFen.Net.Controls;

namespace ObtaFen.Net.Classes.Controls
{
    public partial class RadioButtonList : UserControl
    {
        private Size regionSize;
        public RadioButtonList()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Sets a fresh clip region at the first paint after a resize; setting it repaints the
        /// control, so it is not set again while the size stays. Each corner is a
        /// 10×10 arc, giving a radius of 5, e.g. the top-right arc starts at x = Width - 10.
        /// </summary>
        protected override void OnPaint(PaintEventArgs pe)
        {
            if (this.Size != regionSize)
            {
                regionSize = this.Size;
                using (GraphicsPath p = new GraphicsPath())
                {
                    p.AddArc(0, 0, 10, 10, 180, 90);
                    p.AddArc(Width - 10, 0, 10, 10, 270, 90);
                    p.AddArc(Width - 10, Height - 10, 10, 10, 0, 90);
                    p.AddArc(0, Height - 10, 10, 10, 90, 90);
                    this.Region = new Region(p);
                }
            }
            base.OnPaint(pe);
        }

        #region properties
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        internal string InvoiceNumber { get; set; }

        /// <summary>
        /// Holds the Index of the button most recently checked. 0 is the "new" button and 1 to 19
        /// are the order slots.
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        internal int CurrentIndex { get; set; }
        #endregion

        #region events

        /// <summary>
        /// Raised with the newly checked seat button as sender, so handlers can read its Index or
        /// InvoiceNumber.
        /// </summary>
        public event EventHandler CheckedChanged;

        void RadioButtonSeat_CheckedChanged(object sender, EventArgs e)
        {
            // The cast holds because the designer wires this handler only to the twenty seat
            // buttons.
            RadioButtonSeat rbs = (RadioButtonSeat)sender;
            // A selection change fires twice, once for the button losing the check and once for
            // the one gaining it. Only the gaining one passes here, so subscribers see one event
            // per change.
            if (rbs.Checked)
            {
                // Updated before raising the event so that subscribers already read the new index.
                CurrentIndex = rbs.Index;

                if (CheckedChanged != null)
                {
                    CheckedChanged(sender, e);
                }
            }
        }

        #endregion

        #region private functions
        /// <summary>
        /// idxから対象とするコントロール取得 
        /// </summary>
        RadioButtonSeat GetTargetControl(int index)
        {
            // コントロールを漁る
            foreach (Control ctrl in PanelEx1.Controls)
            {
                // Labelと比較しないように
                if (!(ctrl is Label))
                {
                    // Every non-label child of PanelEx1 is a seat button, so this cast holds.
                    RadioButtonSeat rbs = (RadioButtonSeat)ctrl;
                    // 探してるものが見つかった場合
                    if (rbs.Index.Equals(index))
                    {
                        // 返す
                        return rbs;
                    }
                }
            }
            // Also reached for -1, the value InvoiceNumberToIndex gives for an unknown invoice.
            return null;
        }

        /// <summary>
        /// 伝票番号から対象インデックス取得
        /// </summary>
        int InvoiceNumberToIndex(string InvoiceNumber)
        {
            // コントロールを漁る
            foreach (Control ctrl in PanelEx1.Controls)
            {
                // Labelと比較しないように
                if (!(ctrl is Label))
                {
                    RadioButtonSeat rbs = (RadioButtonSeat)ctrl;

                    // 探してるものが見つかった場合
                    if (rbs.InvoiceNumber.Equals(InvoiceNumber))
                    {
                        // 返す
                        return rbs.Index;
                    }
                }
            }

            // 見つからなかったら
            return -1;
        }
        #endregion

        #region public functions

        public void Append(string text, string InvoiceNumber, int seattype)
        {
            // 次のIndex取得
            int index = GetNextIndex();

            foreach (Control ctl in PanelEx1.Controls)
            {
                // Labelを除く
                if (!(ctl is Label))
                {
                    RadioButtonSeat rbs = (RadioButtonSeat)ctl;
                    // インデックス発見
                    if (rbs.Index.Equals(index))
                    {
                        // 設定
                        rbs.Text = text;
                        rbs.InvoiceNumber = InvoiceNumber;
                        // Checking the slot raises RadioButtonSeat_CheckedChanged, which moves
                        // CurrentIndex to this slot.
                        rbs.Checked = true;
                        rbs.Enabled = true;
                        rbs.State = RadioButtonSeat.SeatMode.Exist;
                        // A seattype of 3 overrides the Exist state just set with Delivery. Any
                        // other value leaves Exist.
                        if (seattype == 3)
                        {
                            rbs.State = RadioButtonSeat.SeatMode.Delivery;
                        }
                        break;
                    }
                }
            }
        }

        public void Delete(string InvoiceNumber)
        {
            // An invoice that is not on a shown slot has nothing to clear.
            RadioButtonSeat rbs = GetTargetControl(InvoiceNumberToIndex(InvoiceNumber));
            if (rbs == null)
            {
                return;
            }

            rbs.Text = string.Empty;
            rbs.InvoiceNumber = string.Empty;
            rbs.Checked = false;
            // Disabling the slot is what marks it free for GetNextIndex to reuse.
            rbs.Enabled = false;
            rbs.State = RadioButtonSeat.SeatMode.Empty;
            // Moves the selection to the "new" button, so CheckedChanged reports index 0.
            RadioButtonSeat1.Checked = true;
        }

        public void Edit(string InvoiceNumber, string text, int seattype)
        {
            // Same lookup as Delete. Unlike Append, the slot's InvoiceNumber is
            // left unchanged.
            RadioButtonSeat rbs = GetTargetControl(InvoiceNumberToIndex(InvoiceNumber));
            if (rbs == null)
            {
                return;
            }

            rbs.Text = text;
            // Selects the edited slot, raising CheckedChanged for it.
            rbs.Checked = true;
            rbs.Enabled = true;
            rbs.State = RadioButtonSeat.SeatMode.Exist;
            if (seattype == 3)
            {
                rbs.State = RadioButtonSeat.SeatMode.Delivery;
            }
        }

        /// <summary>
        /// 全ての伝票ボタンを外す（開いている伝票だけを並べ直す前に呼ぶ）
        /// </summary>
        public void Reset()
        {
            foreach (Control ctl in PanelEx1.Controls)
            {
                if (ctl is RadioButtonSeat rbs && rbs.Index > 0 && rbs.Enabled)
                {
                    Delete(rbs.InvoiceNumber);
                }
            }
        }

        // 追加ボタンが押されたときに、RadioButtonSeat1を選択させる
        public void SelectNewSeat()
        {
            if (RadioButtonSeat1 != null)
            {
                RadioButtonSeat1.Checked = true;
            }
        }

        /// <summary>
        /// ラジオボタンの表示を
        /// </summary>
        public void Shorten()
        {
        }

        /// <summary>
        /// 次のIndex取得
        /// </summary>
        /// <returns></returns>
        public int GetNextIndex()
        {
            // 20以上はありえない
            for (int i = 0; i < 20; i++)
            {
                // Looks buttons up by name in numeric order, so the lowest-numbered free slot
                // wins. For example, with RadioButtonSeat2 and 3 in use this returns 3, the Index
                // of RadioButtonSeat4. RadioButtonSeat1 is never disabled, so its Index 0 is never
                // returned.
                Control[] ctl = PanelEx1.Controls.Find("RadioButtonSeat" + (i + 1).ToString(), true);
                if (ctl.Length != 0)
                {
                    RadioButtonSeat rbs = (RadioButtonSeat)ctl[0];

                    if (rbs.Enabled == false)
                    {
                        return rbs.Index;
                    }
                }
            }
            return -1;
        }
        #endregion
        #region Designer
        /// <summary> 
        /// 必要なデザイナ変数です。
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary> 
        /// 使用中のリソースをすべてクリーンアップします。
        /// </summary>
        /// <param name="disposing">マネージ リソースが破棄される場合 true、破棄されない場合は false です。</param>
        protected override void Dispose(bool disposing)
        {
            // Only managed components are released, and only when disposing explicitly.
            if (disposing == true && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region コンポーネント デザイナで生成されたコード

        /// <summary> 
        /// デザイナ サポートに必要なメソッドです。このメソッドの内容を 
        /// コード エディタで変更しないでください。
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(RadioButtonList));
            this.PanelEx1 = new global::ObtaFen.Net.Controls.PanelEx();
            this.RadioButtonSeat20 = new global::ObtaFen.Net.Controls.RadioButtonSeat();
            this.RadioButtonSeat19 = new global::ObtaFen.Net.Controls.RadioButtonSeat();
            this.RadioButtonSeat1 = new global::ObtaFen.Net.Controls.RadioButtonSeat();
            this.RadioButtonSeat18 = new global::ObtaFen.Net.Controls.RadioButtonSeat();
            this.RadioButtonSeat2 = new global::ObtaFen.Net.Controls.RadioButtonSeat();
            this.RadioButtonSeat17 = new global::ObtaFen.Net.Controls.RadioButtonSeat();
            this.RadioButtonSeat3 = new global::ObtaFen.Net.Controls.RadioButtonSeat();
            this.RadioButtonSeat16 = new global::ObtaFen.Net.Controls.RadioButtonSeat();
            this.RadioButtonSeat4 = new global::ObtaFen.Net.Controls.RadioButtonSeat();
            this.RadioButtonSeat15 = new global::ObtaFen.Net.Controls.RadioButtonSeat();
            this.RadioButtonSeat5 = new global::ObtaFen.Net.Controls.RadioButtonSeat();
            this.RadioButtonSeat14 = new global::ObtaFen.Net.Controls.RadioButtonSeat();
            this.RadioButtonSeat6 = new global::ObtaFen.Net.Controls.RadioButtonSeat();
            this.RadioButtonSeat13 = new global::ObtaFen.Net.Controls.RadioButtonSeat();
            this.RadioButtonSeat7 = new global::ObtaFen.Net.Controls.RadioButtonSeat();
            this.RadioButtonSeat12 = new global::ObtaFen.Net.Controls.RadioButtonSeat();
            this.RadioButtonSeat8 = new global::ObtaFen.Net.Controls.RadioButtonSeat();
            this.RadioButtonSeat11 = new global::ObtaFen.Net.Controls.RadioButtonSeat();
            this.RadioButtonSeat9 = new global::ObtaFen.Net.Controls.RadioButtonSeat();
            this.RadioButtonSeat10 = new global::ObtaFen.Net.Controls.RadioButtonSeat();
            this.label1 = new System.Windows.Forms.Label();
            this.PanelEx1.SuspendLayout();
            this.SuspendLayout();
            // 
            // PanelEx1
            // 
            this.PanelEx1.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(162)))), ((int)(((byte)(172)))), ((int)(((byte)(161)))));
            this.PanelEx1.Controls.Add(this.RadioButtonSeat20);
            this.PanelEx1.Controls.Add(this.RadioButtonSeat19);
            this.PanelEx1.Controls.Add(this.RadioButtonSeat1);
            this.PanelEx1.Controls.Add(this.RadioButtonSeat18);
            this.PanelEx1.Controls.Add(this.RadioButtonSeat2);
            this.PanelEx1.Controls.Add(this.RadioButtonSeat17);
            this.PanelEx1.Controls.Add(this.RadioButtonSeat3);
            this.PanelEx1.Controls.Add(this.RadioButtonSeat16);
            this.PanelEx1.Controls.Add(this.RadioButtonSeat4);
            this.PanelEx1.Controls.Add(this.RadioButtonSeat15);
            this.PanelEx1.Controls.Add(this.RadioButtonSeat5);
            this.PanelEx1.Controls.Add(this.RadioButtonSeat14);
            this.PanelEx1.Controls.Add(this.RadioButtonSeat6);
            this.PanelEx1.Controls.Add(this.RadioButtonSeat13);
            this.PanelEx1.Controls.Add(this.RadioButtonSeat7);
            this.PanelEx1.Controls.Add(this.RadioButtonSeat12);
            this.PanelEx1.Controls.Add(this.RadioButtonSeat8);
            this.PanelEx1.Controls.Add(this.RadioButtonSeat11);
            this.PanelEx1.Controls.Add(this.RadioButtonSeat9);
            this.PanelEx1.Controls.Add(this.RadioButtonSeat10);
            this.PanelEx1.Controls.Add(this.label1);
            this.PanelEx1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.PanelEx1.Font = new System.Drawing.Font("メイリオ", 14.25F, System.Drawing.FontStyle.Bold);
            this.PanelEx1.Location = new System.Drawing.Point(0, 0);
            this.PanelEx1.Name = "PanelEx1";
            this.PanelEx1.Size = new System.Drawing.Size(1890, 180);
            this.PanelEx1.TabIndex = 3;
            // 
            // RadioButtonSeat20
            // 
            this.RadioButtonSeat20.Appearance = System.Windows.Forms.Appearance.Button;
            this.RadioButtonSeat20.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(177)))), ((int)(((byte)(206)))), ((int)(((byte)(193)))));
            this.RadioButtonSeat20.Enabled = false;
            this.RadioButtonSeat20.FlatAppearance.BorderSize = 0;
            this.RadioButtonSeat20.FlatAppearance.CheckedBackColor = System.Drawing.Color.FromArgb(((int)(((byte)(173)))), ((int)(((byte)(185)))), ((int)(((byte)(237)))));
            this.RadioButtonSeat20.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.RadioButtonSeat20.Font = new System.Drawing.Font("メイリオ", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(128)));
            this.RadioButtonSeat20.Image = ((System.Drawing.Image)(resources.GetObject("RadioButtonSeat20.Image")));
            this.RadioButtonSeat20.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.RadioButtonSeat20.Index = 19;
            this.RadioButtonSeat20.InvoiceNumber = " ";
            this.RadioButtonSeat20.Location = new System.Drawing.Point(1692, 108);
            this.RadioButtonSeat20.Name = "RadioButtonSeat20";
            this.RadioButtonSeat20.Padding = new System.Windows.Forms.Padding(8, 0, 0, 0);
            this.RadioButtonSeat20.Size = new System.Drawing.Size(180, 60);
            this.RadioButtonSeat20.State = ObtaFen.Net.Controls.RadioButtonSeat.SeatMode.Empty;
            this.RadioButtonSeat20.TabIndex = 19;
            this.RadioButtonSeat20.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            this.RadioButtonSeat20.UseVisualStyleBackColor = false;
            this.RadioButtonSeat20.CheckedChanged += new System.EventHandler(this.RadioButtonSeat_CheckedChanged);
            // 
            // RadioButtonSeat19
            // 
            this.RadioButtonSeat19.Appearance = System.Windows.Forms.Appearance.Button;
            this.RadioButtonSeat19.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(177)))), ((int)(((byte)(206)))), ((int)(((byte)(193)))));
            this.RadioButtonSeat19.Enabled = false;
            this.RadioButtonSeat19.FlatAppearance.BorderSize = 0;
            this.RadioButtonSeat19.FlatAppearance.CheckedBackColor = System.Drawing.Color.FromArgb(((int)(((byte)(173)))), ((int)(((byte)(185)))), ((int)(((byte)(237)))));
            this.RadioButtonSeat19.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.RadioButtonSeat19.Font = new System.Drawing.Font("メイリオ", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(128)));
            this.RadioButtonSeat19.Image = ((System.Drawing.Image)(resources.GetObject("RadioButtonSeat19.Image")));
            this.RadioButtonSeat19.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.RadioButtonSeat19.Index = 18;
            this.RadioButtonSeat19.InvoiceNumber = " ";
            this.RadioButtonSeat19.Location = new System.Drawing.Point(1506, 108);
            this.RadioButtonSeat19.Name = "RadioButtonSeat19";
            this.RadioButtonSeat19.Padding = new System.Windows.Forms.Padding(8, 0, 0, 0);
            this.RadioButtonSeat19.Size = new System.Drawing.Size(180, 60);
            this.RadioButtonSeat19.State = ObtaFen.Net.Controls.RadioButtonSeat.SeatMode.Empty;
            this.RadioButtonSeat19.TabIndex = 18;
            this.RadioButtonSeat19.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            this.RadioButtonSeat19.UseVisualStyleBackColor = false;
            this.RadioButtonSeat19.CheckedChanged += new System.EventHandler(this.RadioButtonSeat_CheckedChanged);
            // 
            // RadioButtonSeat1
            // 
            this.RadioButtonSeat1.Appearance = System.Windows.Forms.Appearance.Button;
            this.RadioButtonSeat1.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(177)))), ((int)(((byte)(206)))), ((int)(((byte)(193)))));
            this.RadioButtonSeat1.Checked = true;
            this.RadioButtonSeat1.FlatAppearance.BorderSize = 0;
            this.RadioButtonSeat1.FlatAppearance.CheckedBackColor = System.Drawing.Color.FromArgb(((int)(((byte)(173)))), ((int)(((byte)(185)))), ((int)(((byte)(237)))));
            this.RadioButtonSeat1.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.RadioButtonSeat1.Font = new System.Drawing.Font("メイリオ", 14.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(128)));
            this.RadioButtonSeat1.Image = ((System.Drawing.Image)(resources.GetObject("RadioButtonSeat1.Image")));
            this.RadioButtonSeat1.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.RadioButtonSeat1.Index = 0;
            this.RadioButtonSeat1.InvoiceNumber = " ";
            this.RadioButtonSeat1.Location = new System.Drawing.Point(18, 36);
            this.RadioButtonSeat1.Name = "RadioButtonSeat1";
            this.RadioButtonSeat1.Padding = new System.Windows.Forms.Padding(8, 0, 0, 0);
            this.RadioButtonSeat1.Size = new System.Drawing.Size(180, 60);
            this.RadioButtonSeat1.State = ObtaFen.Net.Controls.RadioButtonSeat.SeatMode.None;
            this.RadioButtonSeat1.TabIndex = 0;
            this.RadioButtonSeat1.TabStop = true;
            this.RadioButtonSeat1.Text = "   新 規";
            this.RadioButtonSeat1.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            this.RadioButtonSeat1.UseVisualStyleBackColor = false;
            this.RadioButtonSeat1.CheckedChanged += new System.EventHandler(this.RadioButtonSeat_CheckedChanged);
            // 
            // RadioButtonSeat18
            // 
            this.RadioButtonSeat18.Appearance = System.Windows.Forms.Appearance.Button;
            this.RadioButtonSeat18.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(177)))), ((int)(((byte)(206)))), ((int)(((byte)(193)))));
            this.RadioButtonSeat18.Enabled = false;
            this.RadioButtonSeat18.FlatAppearance.BorderSize = 0;
            this.RadioButtonSeat18.FlatAppearance.CheckedBackColor = System.Drawing.Color.FromArgb(((int)(((byte)(173)))), ((int)(((byte)(185)))), ((int)(((byte)(237)))));
            this.RadioButtonSeat18.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.RadioButtonSeat18.Font = new System.Drawing.Font("メイリオ", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(128)));
            this.RadioButtonSeat18.Image = ((System.Drawing.Image)(resources.GetObject("RadioButtonSeat18.Image")));
            this.RadioButtonSeat18.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.RadioButtonSeat18.Index = 17;
            this.RadioButtonSeat18.InvoiceNumber = " ";
            this.RadioButtonSeat18.Location = new System.Drawing.Point(1320, 108);
            this.RadioButtonSeat18.Name = "RadioButtonSeat18";
            this.RadioButtonSeat18.Padding = new System.Windows.Forms.Padding(8, 0, 0, 0);
            this.RadioButtonSeat18.Size = new System.Drawing.Size(180, 60);
            this.RadioButtonSeat18.State = ObtaFen.Net.Controls.RadioButtonSeat.SeatMode.Empty;
            this.RadioButtonSeat18.TabIndex = 17;
            this.RadioButtonSeat18.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            this.RadioButtonSeat18.UseVisualStyleBackColor = false;
            this.RadioButtonSeat18.CheckedChanged += new System.EventHandler(this.RadioButtonSeat_CheckedChanged);
            // 
            // RadioButtonSeat2
            // 
            this.RadioButtonSeat2.Appearance = System.Windows.Forms.Appearance.Button;
            this.RadioButtonSeat2.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(177)))), ((int)(((byte)(206)))), ((int)(((byte)(193)))));
            this.RadioButtonSeat2.Enabled = false;
            this.RadioButtonSeat2.FlatAppearance.BorderSize = 0;
            this.RadioButtonSeat2.FlatAppearance.CheckedBackColor = System.Drawing.Color.FromArgb(((int)(((byte)(173)))), ((int)(((byte)(185)))), ((int)(((byte)(237)))));
            this.RadioButtonSeat2.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.RadioButtonSeat2.Font = new System.Drawing.Font("メイリオ", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(128)));
            this.RadioButtonSeat2.Image = ((System.Drawing.Image)(resources.GetObject("RadioButtonSeat2.Image")));
            this.RadioButtonSeat2.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.RadioButtonSeat2.Index = 1;
            this.RadioButtonSeat2.InvoiceNumber = " ";
            this.RadioButtonSeat2.Location = new System.Drawing.Point(204, 36);
            this.RadioButtonSeat2.Name = "RadioButtonSeat2";
            this.RadioButtonSeat2.Padding = new System.Windows.Forms.Padding(8, 0, 0, 0);
            this.RadioButtonSeat2.Size = new System.Drawing.Size(180, 60);
            this.RadioButtonSeat2.State = ObtaFen.Net.Controls.RadioButtonSeat.SeatMode.Empty;
            this.RadioButtonSeat2.TabIndex = 1;
            this.RadioButtonSeat2.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            this.RadioButtonSeat2.UseVisualStyleBackColor = false;
            this.RadioButtonSeat2.CheckedChanged += new System.EventHandler(this.RadioButtonSeat_CheckedChanged);
            // 
            // RadioButtonSeat17
            // 
            this.RadioButtonSeat17.Appearance = System.Windows.Forms.Appearance.Button;
            this.RadioButtonSeat17.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(177)))), ((int)(((byte)(206)))), ((int)(((byte)(193)))));
            this.RadioButtonSeat17.Enabled = false;
            this.RadioButtonSeat17.FlatAppearance.BorderSize = 0;
            this.RadioButtonSeat17.FlatAppearance.CheckedBackColor = System.Drawing.Color.FromArgb(((int)(((byte)(173)))), ((int)(((byte)(185)))), ((int)(((byte)(237)))));
            this.RadioButtonSeat17.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.RadioButtonSeat17.Font = new System.Drawing.Font("メイリオ", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(128)));
            this.RadioButtonSeat17.Image = ((System.Drawing.Image)(resources.GetObject("RadioButtonSeat17.Image")));
            this.RadioButtonSeat17.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.RadioButtonSeat17.Index = 16;
            this.RadioButtonSeat17.InvoiceNumber = " ";
            this.RadioButtonSeat17.Location = new System.Drawing.Point(1134, 108);
            this.RadioButtonSeat17.Name = "RadioButtonSeat17";
            this.RadioButtonSeat17.Padding = new System.Windows.Forms.Padding(8, 0, 0, 0);
            this.RadioButtonSeat17.Size = new System.Drawing.Size(180, 60);
            this.RadioButtonSeat17.State = ObtaFen.Net.Controls.RadioButtonSeat.SeatMode.Empty;
            this.RadioButtonSeat17.TabIndex = 16;
            this.RadioButtonSeat17.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            this.RadioButtonSeat17.UseVisualStyleBackColor = false;
            this.RadioButtonSeat17.CheckedChanged += new System.EventHandler(this.RadioButtonSeat_CheckedChanged);
            // 
            // RadioButtonSeat3
            // 
            this.RadioButtonSeat3.Appearance = System.Windows.Forms.Appearance.Button;
            this.RadioButtonSeat3.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(177)))), ((int)(((byte)(206)))), ((int)(((byte)(193)))));
            this.RadioButtonSeat3.Enabled = false;
            this.RadioButtonSeat3.FlatAppearance.BorderSize = 0;
            this.RadioButtonSeat3.FlatAppearance.CheckedBackColor = System.Drawing.Color.FromArgb(((int)(((byte)(173)))), ((int)(((byte)(185)))), ((int)(((byte)(237)))));
            this.RadioButtonSeat3.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.RadioButtonSeat3.Font = new System.Drawing.Font("メイリオ", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(128)));
            this.RadioButtonSeat3.Image = ((System.Drawing.Image)(resources.GetObject("RadioButtonSeat3.Image")));
            this.RadioButtonSeat3.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.RadioButtonSeat3.Index = 2;
            this.RadioButtonSeat3.InvoiceNumber = " ";
            this.RadioButtonSeat3.Location = new System.Drawing.Point(390, 36);
            this.RadioButtonSeat3.Name = "RadioButtonSeat3";
            this.RadioButtonSeat3.Padding = new System.Windows.Forms.Padding(8, 0, 0, 0);
            this.RadioButtonSeat3.Size = new System.Drawing.Size(180, 60);
            this.RadioButtonSeat3.State = ObtaFen.Net.Controls.RadioButtonSeat.SeatMode.Empty;
            this.RadioButtonSeat3.TabIndex = 2;
            this.RadioButtonSeat3.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            this.RadioButtonSeat3.UseVisualStyleBackColor = false;
            this.RadioButtonSeat3.CheckedChanged += new System.EventHandler(this.RadioButtonSeat_CheckedChanged);
            // 
            // RadioButtonSeat16
            // 
            this.RadioButtonSeat16.Appearance = System.Windows.Forms.Appearance.Button;
            this.RadioButtonSeat16.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(177)))), ((int)(((byte)(206)))), ((int)(((byte)(193)))));
            this.RadioButtonSeat16.Enabled = false;
            this.RadioButtonSeat16.FlatAppearance.BorderSize = 0;
            this.RadioButtonSeat16.FlatAppearance.CheckedBackColor = System.Drawing.Color.FromArgb(((int)(((byte)(173)))), ((int)(((byte)(185)))), ((int)(((byte)(237)))));
            this.RadioButtonSeat16.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.RadioButtonSeat16.Font = new System.Drawing.Font("メイリオ", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(128)));
            this.RadioButtonSeat16.Image = ((System.Drawing.Image)(resources.GetObject("RadioButtonSeat16.Image")));
            this.RadioButtonSeat16.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.RadioButtonSeat16.Index = 15;
            this.RadioButtonSeat16.InvoiceNumber = " ";
            this.RadioButtonSeat16.Location = new System.Drawing.Point(948, 108);
            this.RadioButtonSeat16.Name = "RadioButtonSeat16";
            this.RadioButtonSeat16.Padding = new System.Windows.Forms.Padding(8, 0, 0, 0);
            this.RadioButtonSeat16.Size = new System.Drawing.Size(180, 60);
            this.RadioButtonSeat16.State = ObtaFen.Net.Controls.RadioButtonSeat.SeatMode.Empty;
            this.RadioButtonSeat16.TabIndex = 15;
            this.RadioButtonSeat16.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            this.RadioButtonSeat16.UseVisualStyleBackColor = false;
            this.RadioButtonSeat16.CheckedChanged += new System.EventHandler(this.RadioButtonSeat_CheckedChanged);
            // 
            // RadioButtonSeat4
            // 
            this.RadioButtonSeat4.Appearance = System.Windows.Forms.Appearance.Button;
            this.RadioButtonSeat4.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(177)))), ((int)(((byte)(206)))), ((int)(((byte)(193)))));
            this.RadioButtonSeat4.Enabled = false;
            this.RadioButtonSeat4.FlatAppearance.BorderSize = 0;
            this.RadioButtonSeat4.FlatAppearance.CheckedBackColor = System.Drawing.Color.FromArgb(((int)(((byte)(173)))), ((int)(((byte)(185)))), ((int)(((byte)(237)))));
            this.RadioButtonSeat4.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.RadioButtonSeat4.Font = new System.Drawing.Font("メイリオ", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(128)));
            this.RadioButtonSeat4.Image = ((System.Drawing.Image)(resources.GetObject("RadioButtonSeat4.Image")));
            this.RadioButtonSeat4.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.RadioButtonSeat4.Index = 3;
            this.RadioButtonSeat4.InvoiceNumber = " ";
            this.RadioButtonSeat4.Location = new System.Drawing.Point(576, 36);
            this.RadioButtonSeat4.Name = "RadioButtonSeat4";
            this.RadioButtonSeat4.Padding = new System.Windows.Forms.Padding(8, 0, 0, 0);
            this.RadioButtonSeat4.Size = new System.Drawing.Size(180, 60);
            this.RadioButtonSeat4.State = ObtaFen.Net.Controls.RadioButtonSeat.SeatMode.Empty;
            this.RadioButtonSeat4.TabIndex = 3;
            this.RadioButtonSeat4.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            this.RadioButtonSeat4.UseVisualStyleBackColor = false;
            this.RadioButtonSeat4.CheckedChanged += new System.EventHandler(this.RadioButtonSeat_CheckedChanged);
            // 
            // RadioButtonSeat15
            // 
            this.RadioButtonSeat15.Appearance = System.Windows.Forms.Appearance.Button;
            this.RadioButtonSeat15.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(177)))), ((int)(((byte)(206)))), ((int)(((byte)(193)))));
            this.RadioButtonSeat15.Enabled = false;
            this.RadioButtonSeat15.FlatAppearance.BorderSize = 0;
            this.RadioButtonSeat15.FlatAppearance.CheckedBackColor = System.Drawing.Color.FromArgb(((int)(((byte)(173)))), ((int)(((byte)(185)))), ((int)(((byte)(237)))));
            this.RadioButtonSeat15.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.RadioButtonSeat15.Font = new System.Drawing.Font("メイリオ", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(128)));
            this.RadioButtonSeat15.Image = ((System.Drawing.Image)(resources.GetObject("RadioButtonSeat15.Image")));
            this.RadioButtonSeat15.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.RadioButtonSeat15.Index = 14;
            this.RadioButtonSeat15.InvoiceNumber = " ";
            this.RadioButtonSeat15.Location = new System.Drawing.Point(762, 108);
            this.RadioButtonSeat15.Name = "RadioButtonSeat15";
            this.RadioButtonSeat15.Padding = new System.Windows.Forms.Padding(8, 0, 0, 0);
            this.RadioButtonSeat15.Size = new System.Drawing.Size(180, 60);
            this.RadioButtonSeat15.State = ObtaFen.Net.Controls.RadioButtonSeat.SeatMode.Empty;
            this.RadioButtonSeat15.TabIndex = 14;
            this.RadioButtonSeat15.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            this.RadioButtonSeat15.UseVisualStyleBackColor = false;
            this.RadioButtonSeat15.CheckedChanged += new System.EventHandler(this.RadioButtonSeat_CheckedChanged);
            // 
            // RadioButtonSeat5
            // 
            this.RadioButtonSeat5.Appearance = System.Windows.Forms.Appearance.Button;
            this.RadioButtonSeat5.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(177)))), ((int)(((byte)(206)))), ((int)(((byte)(193)))));
            this.RadioButtonSeat5.Enabled = false;
            this.RadioButtonSeat5.FlatAppearance.BorderSize = 0;
            this.RadioButtonSeat5.FlatAppearance.CheckedBackColor = System.Drawing.Color.FromArgb(((int)(((byte)(173)))), ((int)(((byte)(185)))), ((int)(((byte)(237)))));
            this.RadioButtonSeat5.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.RadioButtonSeat5.Font = new System.Drawing.Font("メイリオ", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(128)));
            this.RadioButtonSeat5.Image = ((System.Drawing.Image)(resources.GetObject("RadioButtonSeat5.Image")));
            this.RadioButtonSeat5.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.RadioButtonSeat5.Index = 4;
            this.RadioButtonSeat5.InvoiceNumber = " ";
            this.RadioButtonSeat5.Location = new System.Drawing.Point(762, 36);
            this.RadioButtonSeat5.Name = "RadioButtonSeat5";
            this.RadioButtonSeat5.Padding = new System.Windows.Forms.Padding(8, 0, 0, 0);
            this.RadioButtonSeat5.Size = new System.Drawing.Size(180, 60);
            this.RadioButtonSeat5.State = ObtaFen.Net.Controls.RadioButtonSeat.SeatMode.Empty;
            this.RadioButtonSeat5.TabIndex = 4;
            this.RadioButtonSeat5.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            this.RadioButtonSeat5.UseVisualStyleBackColor = false;
            this.RadioButtonSeat5.CheckedChanged += new System.EventHandler(this.RadioButtonSeat_CheckedChanged);
            // 
            // RadioButtonSeat14
            // 
            this.RadioButtonSeat14.Appearance = System.Windows.Forms.Appearance.Button;
            this.RadioButtonSeat14.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(177)))), ((int)(((byte)(206)))), ((int)(((byte)(193)))));
            this.RadioButtonSeat14.Enabled = false;
            this.RadioButtonSeat14.FlatAppearance.BorderSize = 0;
            this.RadioButtonSeat14.FlatAppearance.CheckedBackColor = System.Drawing.Color.FromArgb(((int)(((byte)(173)))), ((int)(((byte)(185)))), ((int)(((byte)(237)))));
            this.RadioButtonSeat14.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.RadioButtonSeat14.Font = new System.Drawing.Font("メイリオ", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(128)));
            this.RadioButtonSeat14.Image = ((System.Drawing.Image)(resources.GetObject("RadioButtonSeat14.Image")));
            this.RadioButtonSeat14.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.RadioButtonSeat14.Index = 13;
            this.RadioButtonSeat14.InvoiceNumber = " ";
            this.RadioButtonSeat14.Location = new System.Drawing.Point(576, 108);
            this.RadioButtonSeat14.Name = "RadioButtonSeat14";
            this.RadioButtonSeat14.Padding = new System.Windows.Forms.Padding(8, 0, 0, 0);
            this.RadioButtonSeat14.Size = new System.Drawing.Size(180, 60);
            this.RadioButtonSeat14.State = ObtaFen.Net.Controls.RadioButtonSeat.SeatMode.Empty;
            this.RadioButtonSeat14.TabIndex = 13;
            this.RadioButtonSeat14.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            this.RadioButtonSeat14.UseVisualStyleBackColor = false;
            this.RadioButtonSeat14.CheckedChanged += new System.EventHandler(this.RadioButtonSeat_CheckedChanged);
            // 
            // RadioButtonSeat6
            // 
            this.RadioButtonSeat6.Appearance = System.Windows.Forms.Appearance.Button;
            this.RadioButtonSeat6.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(177)))), ((int)(((byte)(206)))), ((int)(((byte)(193)))));
            this.RadioButtonSeat6.Enabled = false;
            this.RadioButtonSeat6.FlatAppearance.BorderSize = 0;
            this.RadioButtonSeat6.FlatAppearance.CheckedBackColor = System.Drawing.Color.FromArgb(((int)(((byte)(173)))), ((int)(((byte)(185)))), ((int)(((byte)(237)))));
            this.RadioButtonSeat6.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.RadioButtonSeat6.Font = new System.Drawing.Font("メイリオ", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(128)));
            this.RadioButtonSeat6.Image = ((System.Drawing.Image)(resources.GetObject("RadioButtonSeat6.Image")));
            this.RadioButtonSeat6.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.RadioButtonSeat6.Index = 5;
            this.RadioButtonSeat6.InvoiceNumber = " ";
            this.RadioButtonSeat6.Location = new System.Drawing.Point(948, 36);
            this.RadioButtonSeat6.Name = "RadioButtonSeat6";
            this.RadioButtonSeat6.Padding = new System.Windows.Forms.Padding(8, 0, 0, 0);
            this.RadioButtonSeat6.Size = new System.Drawing.Size(180, 60);
            this.RadioButtonSeat6.State = ObtaFen.Net.Controls.RadioButtonSeat.SeatMode.Empty;
            this.RadioButtonSeat6.TabIndex = 5;
            this.RadioButtonSeat6.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            this.RadioButtonSeat6.UseVisualStyleBackColor = false;
            this.RadioButtonSeat6.CheckedChanged += new System.EventHandler(this.RadioButtonSeat_CheckedChanged);
            // 
            // RadioButtonSeat13
            // 
            this.RadioButtonSeat13.Appearance = System.Windows.Forms.Appearance.Button;
            this.RadioButtonSeat13.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(177)))), ((int)(((byte)(206)))), ((int)(((byte)(193)))));
            this.RadioButtonSeat13.Enabled = false;
            this.RadioButtonSeat13.FlatAppearance.BorderSize = 0;
            this.RadioButtonSeat13.FlatAppearance.CheckedBackColor = System.Drawing.Color.FromArgb(((int)(((byte)(173)))), ((int)(((byte)(185)))), ((int)(((byte)(237)))));
            this.RadioButtonSeat13.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.RadioButtonSeat13.Font = new System.Drawing.Font("メイリオ", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(128)));
            this.RadioButtonSeat13.Image = ((System.Drawing.Image)(resources.GetObject("RadioButtonSeat13.Image")));
            this.RadioButtonSeat13.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.RadioButtonSeat13.Index = 12;
            this.RadioButtonSeat13.InvoiceNumber = " ";
            this.RadioButtonSeat13.Location = new System.Drawing.Point(390, 108);
            this.RadioButtonSeat13.Name = "RadioButtonSeat13";
            this.RadioButtonSeat13.Padding = new System.Windows.Forms.Padding(8, 0, 0, 0);
            this.RadioButtonSeat13.Size = new System.Drawing.Size(180, 60);
            this.RadioButtonSeat13.State = ObtaFen.Net.Controls.RadioButtonSeat.SeatMode.Empty;
            this.RadioButtonSeat13.TabIndex = 12;
            this.RadioButtonSeat13.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            this.RadioButtonSeat13.UseVisualStyleBackColor = false;
            this.RadioButtonSeat13.CheckedChanged += new System.EventHandler(this.RadioButtonSeat_CheckedChanged);
            // 
            // RadioButtonSeat7
            // 
            this.RadioButtonSeat7.Appearance = System.Windows.Forms.Appearance.Button;
            this.RadioButtonSeat7.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(177)))), ((int)(((byte)(206)))), ((int)(((byte)(193)))));
            this.RadioButtonSeat7.Enabled = false;
            this.RadioButtonSeat7.FlatAppearance.BorderSize = 0;
            this.RadioButtonSeat7.FlatAppearance.CheckedBackColor = System.Drawing.Color.FromArgb(((int)(((byte)(173)))), ((int)(((byte)(185)))), ((int)(((byte)(237)))));
            this.RadioButtonSeat7.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.RadioButtonSeat7.Font = new System.Drawing.Font("メイリオ", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(128)));
            this.RadioButtonSeat7.Image = ((System.Drawing.Image)(resources.GetObject("RadioButtonSeat7.Image")));
            this.RadioButtonSeat7.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.RadioButtonSeat7.Index = 6;
            this.RadioButtonSeat7.InvoiceNumber = " ";
            this.RadioButtonSeat7.Location = new System.Drawing.Point(1134, 36);
            this.RadioButtonSeat7.Name = "RadioButtonSeat7";
            this.RadioButtonSeat7.Padding = new System.Windows.Forms.Padding(8, 0, 0, 0);
            this.RadioButtonSeat7.Size = new System.Drawing.Size(180, 60);
            this.RadioButtonSeat7.State = ObtaFen.Net.Controls.RadioButtonSeat.SeatMode.Empty;
            this.RadioButtonSeat7.TabIndex = 6;
            this.RadioButtonSeat7.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            this.RadioButtonSeat7.UseVisualStyleBackColor = false;
            this.RadioButtonSeat7.CheckedChanged += new System.EventHandler(this.RadioButtonSeat_CheckedChanged);
            // 
            // RadioButtonSeat12
            // 
            this.RadioButtonSeat12.Appearance = System.Windows.Forms.Appearance.Button;
            this.RadioButtonSeat12.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(177)))), ((int)(((byte)(206)))), ((int)(((byte)(193)))));
            this.RadioButtonSeat12.Enabled = false;
            this.RadioButtonSeat12.FlatAppearance.BorderSize = 0;
            this.RadioButtonSeat12.FlatAppearance.CheckedBackColor = System.Drawing.Color.FromArgb(((int)(((byte)(173)))), ((int)(((byte)(185)))), ((int)(((byte)(237)))));
            this.RadioButtonSeat12.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.RadioButtonSeat12.Font = new System.Drawing.Font("メイリオ", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(128)));
            this.RadioButtonSeat12.Image = ((System.Drawing.Image)(resources.GetObject("RadioButtonSeat12.Image")));
            this.RadioButtonSeat12.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.RadioButtonSeat12.Index = 11;
            this.RadioButtonSeat12.InvoiceNumber = " ";
            this.RadioButtonSeat12.Location = new System.Drawing.Point(204, 108);
            this.RadioButtonSeat12.Name = "RadioButtonSeat12";
            this.RadioButtonSeat12.Padding = new System.Windows.Forms.Padding(8, 0, 0, 0);
            this.RadioButtonSeat12.Size = new System.Drawing.Size(180, 60);
            this.RadioButtonSeat12.State = ObtaFen.Net.Controls.RadioButtonSeat.SeatMode.Empty;
            this.RadioButtonSeat12.TabIndex = 11;
            this.RadioButtonSeat12.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            this.RadioButtonSeat12.UseVisualStyleBackColor = false;
            this.RadioButtonSeat12.CheckedChanged += new System.EventHandler(this.RadioButtonSeat_CheckedChanged);
            // 
            // RadioButtonSeat8
            // 
            this.RadioButtonSeat8.Appearance = System.Windows.Forms.Appearance.Button;
            this.RadioButtonSeat8.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(177)))), ((int)(((byte)(206)))), ((int)(((byte)(193)))));
            this.RadioButtonSeat8.Enabled = false;
            this.RadioButtonSeat8.FlatAppearance.BorderSize = 0;
            this.RadioButtonSeat8.FlatAppearance.CheckedBackColor = System.Drawing.Color.FromArgb(((int)(((byte)(173)))), ((int)(((byte)(185)))), ((int)(((byte)(237)))));
            this.RadioButtonSeat8.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.RadioButtonSeat8.Font = new System.Drawing.Font("メイリオ", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(128)));
            this.RadioButtonSeat8.Image = ((System.Drawing.Image)(resources.GetObject("RadioButtonSeat8.Image")));
            this.RadioButtonSeat8.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.RadioButtonSeat8.Index = 7;
            this.RadioButtonSeat8.InvoiceNumber = " ";
            this.RadioButtonSeat8.Location = new System.Drawing.Point(1320, 36);
            this.RadioButtonSeat8.Name = "RadioButtonSeat8";
            this.RadioButtonSeat8.Padding = new System.Windows.Forms.Padding(8, 0, 0, 0);
            this.RadioButtonSeat8.Size = new System.Drawing.Size(180, 60);
            this.RadioButtonSeat8.State = ObtaFen.Net.Controls.RadioButtonSeat.SeatMode.Empty;
            this.RadioButtonSeat8.TabIndex = 7;
            this.RadioButtonSeat8.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            this.RadioButtonSeat8.UseVisualStyleBackColor = false;
            this.RadioButtonSeat8.CheckedChanged += new System.EventHandler(this.RadioButtonSeat_CheckedChanged);
            // 
            // RadioButtonSeat11
            // 
            this.RadioButtonSeat11.Appearance = System.Windows.Forms.Appearance.Button;
            this.RadioButtonSeat11.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(177)))), ((int)(((byte)(206)))), ((int)(((byte)(193)))));
            this.RadioButtonSeat11.Enabled = false;
            this.RadioButtonSeat11.FlatAppearance.BorderSize = 0;
            this.RadioButtonSeat11.FlatAppearance.CheckedBackColor = System.Drawing.Color.FromArgb(((int)(((byte)(173)))), ((int)(((byte)(185)))), ((int)(((byte)(237)))));
            this.RadioButtonSeat11.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.RadioButtonSeat11.Font = new System.Drawing.Font("メイリオ", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(128)));
            this.RadioButtonSeat11.Image = ((System.Drawing.Image)(resources.GetObject("RadioButtonSeat11.Image")));
            this.RadioButtonSeat11.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.RadioButtonSeat11.Index = 10;
            this.RadioButtonSeat11.InvoiceNumber = " ";
            this.RadioButtonSeat11.Location = new System.Drawing.Point(18, 108);
            this.RadioButtonSeat11.Name = "RadioButtonSeat11";
            this.RadioButtonSeat11.Padding = new System.Windows.Forms.Padding(8, 0, 0, 0);
            this.RadioButtonSeat11.Size = new System.Drawing.Size(180, 60);
            this.RadioButtonSeat11.State = ObtaFen.Net.Controls.RadioButtonSeat.SeatMode.Empty;
            this.RadioButtonSeat11.TabIndex = 10;
            this.RadioButtonSeat11.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            this.RadioButtonSeat11.UseVisualStyleBackColor = false;
            this.RadioButtonSeat11.CheckedChanged += new System.EventHandler(this.RadioButtonSeat_CheckedChanged);
            // 
            // RadioButtonSeat9
            // 
            this.RadioButtonSeat9.Appearance = System.Windows.Forms.Appearance.Button;
            this.RadioButtonSeat9.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(177)))), ((int)(((byte)(206)))), ((int)(((byte)(193)))));
            this.RadioButtonSeat9.Enabled = false;
            this.RadioButtonSeat9.FlatAppearance.BorderSize = 0;
            this.RadioButtonSeat9.FlatAppearance.CheckedBackColor = System.Drawing.Color.FromArgb(((int)(((byte)(173)))), ((int)(((byte)(185)))), ((int)(((byte)(237)))));
            this.RadioButtonSeat9.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.RadioButtonSeat9.Font = new System.Drawing.Font("メイリオ", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(128)));
            this.RadioButtonSeat9.Image = ((System.Drawing.Image)(resources.GetObject("RadioButtonSeat9.Image")));
            this.RadioButtonSeat9.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.RadioButtonSeat9.Index = 8;
            this.RadioButtonSeat9.InvoiceNumber = " ";
            this.RadioButtonSeat9.Location = new System.Drawing.Point(1506, 36);
            this.RadioButtonSeat9.Name = "RadioButtonSeat9";
            this.RadioButtonSeat9.Padding = new System.Windows.Forms.Padding(8, 0, 0, 0);
            this.RadioButtonSeat9.Size = new System.Drawing.Size(180, 60);
            this.RadioButtonSeat9.State = ObtaFen.Net.Controls.RadioButtonSeat.SeatMode.Empty;
            this.RadioButtonSeat9.TabIndex = 8;
            this.RadioButtonSeat9.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            this.RadioButtonSeat9.UseVisualStyleBackColor = false;
            this.RadioButtonSeat9.CheckedChanged += new System.EventHandler(this.RadioButtonSeat_CheckedChanged);
            // 
            // RadioButtonSeat10
            // 
            this.RadioButtonSeat10.Appearance = System.Windows.Forms.Appearance.Button;
            this.RadioButtonSeat10.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(177)))), ((int)(((byte)(206)))), ((int)(((byte)(193)))));
            this.RadioButtonSeat10.Enabled = false;
            this.RadioButtonSeat10.FlatAppearance.BorderSize = 0;
            this.RadioButtonSeat10.FlatAppearance.CheckedBackColor = System.Drawing.Color.FromArgb(((int)(((byte)(173)))), ((int)(((byte)(185)))), ((int)(((byte)(237)))));
            this.RadioButtonSeat10.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.RadioButtonSeat10.Font = new System.Drawing.Font("メイリオ", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(128)));
            this.RadioButtonSeat10.Image = ((System.Drawing.Image)(resources.GetObject("RadioButtonSeat10.Image")));
            this.RadioButtonSeat10.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.RadioButtonSeat10.Index = 9;
            this.RadioButtonSeat10.InvoiceNumber = " ";
            this.RadioButtonSeat10.Location = new System.Drawing.Point(1692, 36);
            this.RadioButtonSeat10.Name = "RadioButtonSeat10";
            this.RadioButtonSeat10.Padding = new System.Windows.Forms.Padding(8, 0, 0, 0);
            this.RadioButtonSeat10.Size = new System.Drawing.Size(180, 60);
            this.RadioButtonSeat10.State = ObtaFen.Net.Controls.RadioButtonSeat.SeatMode.Empty;
            this.RadioButtonSeat10.TabIndex = 9;
            this.RadioButtonSeat10.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            this.RadioButtonSeat10.UseVisualStyleBackColor = false;
            this.RadioButtonSeat10.CheckedChanged += new System.EventHandler(this.RadioButtonSeat_CheckedChanged);
            // 
            // label1
            // 
            this.label1.Dock = System.Windows.Forms.DockStyle.Top;
            this.label1.Font = new System.Drawing.Font("メイリオ", 14.25F, System.Drawing.FontStyle.Bold);
            this.label1.Location = new System.Drawing.Point(0, 0);
            this.label1.Name = "label1";
            this.label1.Padding = new System.Windows.Forms.Padding(8, 0, 0, 0);
            this.label1.Size = new System.Drawing.Size(1890, 36);
            this.label1.TabIndex = 1;
            this.label1.Text = "座席情報";
            this.label1.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // RadioButtonList
            // 
            this.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(92)))), ((int)(((byte)(154)))), ((int)(((byte)(161)))));
            this.Controls.Add(this.PanelEx1);
            this.Font = new System.Drawing.Font("メイリオ", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(128)));
            this.Name = "RadioButtonList";
            this.Size = new System.Drawing.Size(1890, 180);
            this.PanelEx1.ResumeLayout(false);
            this.PanelEx1.PerformLayout();
            this.ResumeLayout(false);

        }
        #endregion

        /// <summary>
        /// RadioButtonSeat1 is the always-enabled "new" button with Index 0. Each other
        /// RadioButtonSeatN starts disabled and Empty with Index N-1.
        /// </summary>
        private ObtaFen.Net.Controls.RadioButtonSeat RadioButtonSeat1;
        private ObtaFen.Net.Controls.RadioButtonSeat RadioButtonSeat2;
        private ObtaFen.Net.Controls.RadioButtonSeat RadioButtonSeat19;
        private ObtaFen.Net.Controls.RadioButtonSeat RadioButtonSeat18;
        private ObtaFen.Net.Controls.RadioButtonSeat RadioButtonSeat17;
        private ObtaFen.Net.Controls.RadioButtonSeat RadioButtonSeat16;
        private ObtaFen.Net.Controls.RadioButtonSeat RadioButtonSeat15;
        private ObtaFen.Net.Controls.RadioButtonSeat RadioButtonSeat14;
        private ObtaFen.Net.Controls.RadioButtonSeat RadioButtonSeat13;
        private ObtaFen.Net.Controls.RadioButtonSeat RadioButtonSeat12;
        private ObtaFen.Net.Controls.RadioButtonSeat RadioButtonSeat11;
        private ObtaFen.Net.Controls.RadioButtonSeat RadioButtonSeat10;
        private ObtaFen.Net.Controls.RadioButtonSeat RadioButtonSeat9;
        private ObtaFen.Net.Controls.RadioButtonSeat RadioButtonSeat8;
        private ObtaFen.Net.Controls.RadioButtonSeat RadioButtonSeat7;
        private ObtaFen.Net.Controls.RadioButtonSeat RadioButtonSeat6;
        private ObtaFen.Net.Controls.RadioButtonSeat RadioButtonSeat5;
        private ObtaFen.Net.Controls.RadioButtonSeat RadioButtonSeat4;
        private ObtaFen.Net.Controls.RadioButtonSeat RadioButtonSeat3;
        private ObtaFen.Net.Controls.RadioButtonSeat RadioButtonSeat20;
        private ObtaFen.Net.Controls.PanelEx PanelEx1;
        private Label label1;
        #endregion
    }
}
