/*
 * A seat button strip paired with a detail panel, kept in step by invoice number. Panel events for
 * stamping, discarding, seat changes and settling update the matching button, and checking a
 * button either loads that invoice into the panel or clears the panel for a new entry. IsOpen
 * shows or hides both children together. Outside callers pass in customer info and QR codes
 * through public methods, which act only while the panel is enabled.
 */
using System;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Windows.Forms;

using ObtaFen.Net.Forms;

using DataTable = System.Data.DataTable;
using ObtaFen.Net.Controls;

namespace ObtaFen.Net.Classes.Controls
{
    public class Inside : UserControl
    {
        private bool _isOpen;
        private IContainer components;
        private InsideDetail InsideDetail1;
        private RadioButtonList RadioButtonList1;


        public Inside()
        {
            InitializeComponent();
        }

        public bool IsOpen
        {
            get => _isOpen;
            set
            {
                _isOpen = value;
                RadioButtonList1.Visible = value;
                InsideDetail1.Visible = value;
            }
        }

        public bool IsClosed { get; set; }

        private void InsideDetail1_Stamp_Click(object sender, EventArgs e)
        {
            // Adds a button for the invoice just stamped, taking its text and seat type from the
            // panel's current state.
            RadioButtonList1.Append(InsideDetail1.DisplayText, InsideDetail1.InvoiceNumber, InsideDetail1.SeatType);
        }

        private void InsideDetail1_Dispose_Click(object sender, EventArgs e)
        {
            RadioButtonList1.Delete(InsideDetail1.InvoiceNumber);
        }

        private void InsideDetail1_SeatChanged(object sender, EventArgs e)
        {
            RadioButtonList1.Edit(InsideDetail1.InvoiceNumber, InsideDetail1.DisplayText, InsideDetail1.SeatType);
        }

        private void InsideDetail1_PeopleCountChanged(object sender, EventArgs e)
        {
        }

        private void RadioButtonList1_CheckedChanged(object sender, EventArgs e)
        {
            var radioButton = (RadioButtonSeat)sender;
            // CheckedChanged also fires on the button being unchecked, so only the newly checked
            // one is handled.
            if (radioButton.Checked)
            {
                if (radioButton.Index.Equals(0))
                {
                    InsideDetail1.Clear();
                    // 新規登録不可能な場合はDisable
                    if (RadioButtonList1.GetNextIndex().Equals(-1))
                    {
                        // A disabled panel also makes SetCutomerInfo and TryApplyCampaignCoupon do
                        // nothing, until an existing seat button re-enables it.
                        InsideDetail1.Enabled = false;
                        FormMessageBox.Show("満席です・・・", MessageBoxIcon.Warning);
                    }
                }
                else
                {
                    InsideDetail1.Read(radioButton.InvoiceNumber);
                    InsideDetail1.Enabled = true;
                }
            }
        }

        private void InsideDetail1_Accounting_Click(object sender, EventArgs e)
        {
            // The button is removed while InvoiceNumber still names the settled invoice, and the
            // panel is cleared afterwards.
            RadioButtonList1.Delete(InsideDetail1.InvoiceNumber);
            InsideDetail1.Clear();
        }

        public void Initialize()
        {
            // 締め後など、開いていない伝票のボタンが残らないように並べ直す
            RadioButtonList1.Reset();
            InsideDetail1.Initialize();
        }


        public void SetCutomerInfo(FormCustomerSelect.CustomerInfo info, int headCount = 0,
            int nominationStaffId = 0)
        {
            if (InsideDetail1.IsStarted)
            {
                // A panel holding a started invoice first moves the list to a new seat. The
                // Enabled check below then reflects what that selection left, so a full house
                // blocks the customer info.
                RadioButtonList1.SelectNewSeat();
            }

            // 新規登録不可能な場合はDisable
            if (!InsideDetail1.Enabled) return;
            InsideDetail1.SetCustomerInfo(info, headCount, nominationStaffId);
        }

        /// <summary>
        /// 卓が開いている状態で来店者QRを読めたときに呼ぶ。
        /// </summary>
        /// <param name="rawCode">QRコードの生文字列</param>
        /// <returns>適用に成功したら true、見出せなかったら false</returns>
        public bool TryApplyCampaignCoupon(string rawCode)
        {
            // All three conditions must hold. A false result means nothing was applied.
            if (!IsOpen || !InsideDetail1.Visible || !InsideDetail1.Enabled) return false;
            return InsideDetail1.ApplyCampaignCoupon(rawCode);
        }

        /// <summary>
        /// 指定伝票が現在表示中なら、その場で再読込して画面に反映する。
        /// QR 読取等の外部操作で伝票にクーポンが付いた直後、
        /// 画面上の連携されたクーポン行を即座に更新するために使用する。
        /// 該当する伝票を表示していない場合は何もしない。
        /// </summary>
        public void RefreshInvoiceIfViewing(string invoiceNumber)
        {
            if (string.IsNullOrEmpty(invoiceNumber)) return;
            // Only a started panel showing exactly this invoice, by ordinal comparison, is
            // reloaded.
            if (InsideDetail1 != null
                && InsideDetail1.IsStarted
                && string.Equals(InsideDetail1.InvoiceNumber, invoiceNumber, StringComparison.Ordinal))
            {
                InsideDetail1.Read(invoiceNumber);
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// The strip sits at the top and the detail panel starts below it, hidden until IsOpen is
        /// set true.
        /// </summary>
        private void InitializeComponent()
        {
            this.RadioButtonList1 = new RadioButtonList();
            this.InsideDetail1 = new InsideDetail();
            this.SuspendLayout();
            // 
            // RadioButtonList1
            // 
            this.RadioButtonList1.BackColor = Color.FromArgb(92, 154, 161);
            this.RadioButtonList1.Font = new Font("メイリオ", 14.25F, FontStyle.Bold);
            this.RadioButtonList1.Location = new Point(18, 6);
            this.RadioButtonList1.Name = "RadioButtonList1";
            this.RadioButtonList1.Size = new Size(1890, 180);
            this.RadioButtonList1.TabIndex = 82;
            this.RadioButtonList1.CheckedChanged += new EventHandler(this.RadioButtonList1_CheckedChanged);
            // 
            // InsideDetail1
            // 
            this.InsideDetail1.BackColor = Color.FromArgb(181, 195, 187);
            this.InsideDetail1.CustomerID = null;
            this.InsideDetail1.DisplayText = null;
            this.InsideDetail1.EventSkip = false;
            this.InsideDetail1.Font = new Font("メイリオ", 12F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(128)));
            this.InsideDetail1.InvoiceNumber = null;
            this.InsideDetail1.IsDelivery = false;
            this.InsideDetail1.IsStarted = false;
            this.InsideDetail1.LastSeatType = 0;
            this.InsideDetail1.Location = new Point(0, 192);
            this.InsideDetail1.Name = "InsideDetail1";
            this.InsideDetail1.PaymentType = null;
            this.InsideDetail1.PeopleCount = 1;
            this.InsideDetail1.SeatName = "";
            this.InsideDetail1.SeatShortName = "";
            this.InsideDetail1.SeatType = 0;
            this.InsideDetail1.Size = new Size(1920, 948);
            this.InsideDetail1.TabIndex = 81;
            this.InsideDetail1.Visible = false;
            this.InsideDetail1.VisitTime = null;
            this.InsideDetail1.Stamp_Click += new EventHandler(this.InsideDetail1_Stamp_Click);
            this.InsideDetail1.Dispose_Click += new EventHandler(this.InsideDetail1_Dispose_Click);
            this.InsideDetail1.SeatChanged += new EventHandler(this.InsideDetail1_SeatChanged);
            this.InsideDetail1.PeopleCountChanged += new EventHandler(this.InsideDetail1_PeopleCountChanged);
            this.InsideDetail1.Accounting_Click += new EventHandler(this.InsideDetail1_Accounting_Click);
            // 
            // Inside
            // 
            this.AutoScaleMode = AutoScaleMode.None;
            this.BackColor = Color.FromArgb(181, 195, 187);
            this.Controls.Add(this.RadioButtonList1);
            this.Controls.Add(this.InsideDetail1);
            this.DoubleBuffered = true;
            this.Font = new Font("メイリオ", 12F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(128)));
            this.Name = "Inside";
            this.Size = new Size(1920, 1146);
            this.ResumeLayout(false);
        }
    }
}
