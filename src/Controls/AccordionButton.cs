/*
 * A flat header button that flips a Checked flag on every click, shows the 縮小16 image while
 * checked and the 展開16 image while not, and raises CheckedChanged after each click. Assigning
 * Checked re-picks the image and repaints it over the button face, so code that sets Checked
 * directly changes the icon but raises no event.
 */
using ObtaFen.Net.Properties;
using System;
using System.Drawing;
using System.Windows.Forms;

namespace ObtaFen.Net.Controls
{
    public partial class AccordionButton : ButtonEx
    {
        //選択済みかどうか
        bool IsCheck = false;

        //選択されているかどうか
        public bool Checked
        {
            get
            {
                return IsCheck;
            }
            set
            {
                IsCheck = value;

                //チェック状態で決まるリソースから
                //表示するリソースを切り替えます。
                AccordionButtonCheckedChanged();
            }
        }

        //Checkedプロパティの値が変更された時に発生するイベント
        public event EventHandler CheckedChanged;

        //表示するリソースを保持
        Bitmap CurrentImage = Resources.縮小16;

        public AccordionButton()
        {
            InitializeComponent();
        }

        /// <summary>
        /// CheckedChanged is raised with a null sender, so listeners must not rely on the sender to
        /// find the button.
        /// </summary>
        private void AccordionButton_Click(object sender, EventArgs e)
        {
            //チェック状態を反転する
            Checked = !Checked;

            //リソース切り替え
            AccordionButtonCheckedChanged();

            if (CheckedChanged != null)
            {
                CheckedChanged(null, new EventArgs());
            }

        }

        private void AccordionButton_Paint(object sender, PaintEventArgs e)
        {
            //描画する座標を設定
            Rectangle r = new Rectangle();
            // Places the 16×16 icon 8 px in from the right edge and centres it vertically; for a
            // 324×48 button it is drawn at (300, 16).
            r.X = this.Width - 24;
            r.Y = (this.Height - 16) / 2;
            r.Width = 16;
            r.Height = 16;

            //+ or - のアイコンを描画する
            if(CurrentImage!=null)
            {
                e.Graphics.DrawImage(CurrentImage, r);
            }
            

        }

        private void AccordionButtonCheckedChanged()
        {
            CurrentImage = Resources.縮小16;
            //押されているときはー表示
            if (Checked)
            {
                CurrentImage = Resources.縮小16;
            }
            //そうでない時は＋表示
            else
            {
                CurrentImage = Resources.展開16;
            }

            //再描画
            this.Invalidate();

        }
    }
}
