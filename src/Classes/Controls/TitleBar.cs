/*
 * Builds a title bar whose designer-visible properties map straight onto child labels. A
 * one-second timer rewrites the clock text and calls LayoutTimeLabel, which also runs on resize,
 * font change, clock label resize and load, so the clock stays pinned to the right edge. The
 * magnifier switch keeps its state in CommonProperties instead of this control. Clicking the
 * switch toggles it, and the pointer entering the bar forces it off.
 */
using ObtaFen.Net.Properties;
using System;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using System.Media;

namespace ObtaFen.Net.Classes.Controls
{
    public partial class TitleBar : UserControl
    {
        public TitleBar()
        {
            InitializeComponent();
            // Setting the text here replaces the designer placeholder, so the clock shows the real
            // time before the first tick.
            TimeLabel.Text = DateTime.Now.ToString("yyyy/MM/dd(ddd) HH:mm:ss");
            // TimeLabel is AutoSize, so any change in text or font changes its width; these hooks
            // re-pin its right edge each time.
            SizeChanged += (s, e) => LayoutTimeLabel();
            TimeLabel.FontChanged += (s, e) => LayoutTimeLabel();
            TimeLabel.SizeChanged += (s, e) => LayoutTimeLabel();
            Load += (s, e) => LayoutTimeLabel();
        }

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        public Image Icon { get => IconLabel.Image; set => IconLabel.Image = value; }
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        public string Title { get => TitleLable.Text; set => TitleLable.Text = value; }
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        public Color TilteColor { get => BackColor; set => BackColor = value; }
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        public Color TilteForeColor { get => TitleLable.ForeColor; set => TitleLable.ForeColor = value; }
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        public bool TimeVisible 
        {
            get => TimeLabel.Visible;
            set 
            {
                TimeLabel.Visible = value;
                // The timer follows visibility, so a hidden clock stops ticking.
                timer1.Enabled = value;
            }
        }

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        public bool CloseVisible { get => CloseLabel.Visible; set => CloseLabel.Visible = value; }

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        public bool SwitchOn
        {
            // The value is read from CommonProperties, so it reflects whatever last set it, not
            // only this control.
            get =>CommonProperties.IsShowMagnifyingGlass;
            set
            {
                CommonProperties.IsShowMagnifyingGlass = value;
                // The setter does not compare with the old value, so assigning the same value
                // again repeats the show or close call.
                if (value)
                {
                    LabelOnOff.Image = Resources.ON32;
                    MouseEvents.ShowMagnifyingGlass();
                }
                else
                {
                    LabelOnOff.Image = Resources.OFF32;
                    MouseEvents.CloseMagnifyingGlass();
                }
                LabelOnOff.Invalidate();
            }
        }

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        public bool ZoomVisible
        {
            // ZoomVisible shows or hides the caption and the switch together, but the getter reads
            // only Label2.
            get => Label2.Visible;
            set
            {
                Label2.Visible = value;
                LabelOnOff.Visible = value;
            }
        }

        public event EventHandler CloseClick;
        private void CloseLabel_Click(object sender, EventArgs e) =>
            CloseClick?.Invoke(this, e);

        private void Timer1_Tick(object sender, EventArgs e)
        {
            TimeLabel.Text = DateTime.Now.ToString("yyyy/MM/dd(ddd) HH:mm:ss");
            LayoutTimeLabel();
        }

        /// <summary>
        /// 日付ラベルを右端へ寄せる。DPI/フォント/テキスト長の変化も追従する。
        /// </summary>
        public void LayoutTimeLabel()
        {
            if (IsDisposed || TimeLabel == null || TimeLabel.IsDisposed) return;
            // Centres the clock vertically; with a bar height of 40 and a label height of 28, y =
            // 6.
            var y = Math.Max(0, (ClientSize.Height - TimeLabel.Height) / 2);
            // The right padding is 12 scaled and never below 8: a scale of 1.5 gives 18.
            var rightPad = Math.Max(8, (int)Math.Round(12f * UiAutoScaler.GetControlScale(this)));
            // With the close button at Left 797 and a clock width of 302, the limit is 789 and x
            // is 487.
            var limit = CloseLabel != null && CloseLabel.Visible
                ? CloseLabel.Left - 8
                : ClientSize.Width - rightPad;
            // The clock is never placed left of x = 4.
            var x = Math.Max(4, limit - TimeLabel.Width);
            // The label is moved only when its position differs, so an unchanged clock does not
            // relocate every second.
            if (TimeLabel.Left != x || TimeLabel.Top != y)
                TimeLabel.Location = new System.Drawing.Point(x, y);
        }

        private void LabelOnOff_Click(object sender, EventArgs e) => SwitchOn = !SwitchOn;

        private void TitleBar_MouseEnter(object sender, EventArgs e) => SwitchOn = false;
    }
}
