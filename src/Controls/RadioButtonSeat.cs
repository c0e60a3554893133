/*
 * One slot of the seat strip (RadioButtonList). Besides the radio button it carries its slot
 * index, the slip number it shows and its state; the state picks the slot's image: NEW32 for the
 * "新規" slot, 空席32 for an empty slot, 在席32 for a slip on a seat and 出前32 for a delivery.
 */
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using ObtaFen.Net.Properties;

namespace ObtaFen.Net.Controls
{
    public class RadioButtonSeat : RadioButton
    {
        public enum SeatMode
        {
            None,
            Empty,
            Exist,
            Delivery
        }

        private string _invoiceNumber = string.Empty;
        private SeatMode _state = SeatMode.None;

        /// <summary>ストリップ内の位置</summary>
        [DefaultValue(0)]
        public int Index { get; set; }

        /// <summary>表示中の伝票番号（空き枠は空文字、nullにはしない）</summary>
        public string InvoiceNumber
        {
            get => _invoiceNumber;
            set => _invoiceNumber = value ?? string.Empty;
        }

        /// <summary>枠の状態（画像を切り替える）</summary>
        [DefaultValue(SeatMode.None)]
        public SeatMode State
        {
            get => _state;
            set
            {
                _state = value;
                Image = GetStateImage(value);
            }
        }

        private static Image GetStateImage(SeatMode mode)
        {
            switch (mode)
            {
                case SeatMode.Empty: return Resources.空席32;
                case SeatMode.Exist: return Resources.在席32;
                case SeatMode.Delivery: return Resources.出前32;
                default: return Resources.NEW32;
            }
        }
    }
}
