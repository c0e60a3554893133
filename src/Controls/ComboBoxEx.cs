/*
 * A ComboBox that is drawn flat and double buffered; its paint override passes straight through to
 * the base painting.
 */
using System.ComponentModel;
using System.Windows.Forms;

namespace ObtaFen.Net.Controls
{
    public class ComboBoxEx : ComboBox
    {
        private System.ComponentModel.IContainer components;
        public ComboBoxEx()
        {
            // InitializeComponent sets FlatStyle to Flat, so every instance draws flat unless a
            // caller changes it afterwards.
            InitializeComponent();
            DoubleBuffered = true;
        }

        protected override void OnPaint(PaintEventArgs pe)
        {
            base.OnPaint(pe);
        }

        /// <summary> 
        /// 使用中のリソースをすべてクリーンアップします。
        /// </summary>
        /// <param name="disposing">マネージ リソースが破棄される場合 true、破棄されない場合は false です。</param>
        protected override void Dispose(bool disposing)
        {
            // Releases the component container only on explicit disposal, then lets the base
            // ComboBox clean up.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region コンポーネント デザイナーで生成されたコード

        /// <summary> 
        /// デザイナー サポートに必要なメソッドです。このメソッドの内容を 
        /// コード エディターで変更しないでください。
        /// </summary>
        private void InitializeComponent()
        {
            this.SuspendLayout();
            // 
            // ComboBoxEx
            // 
            this.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.ResumeLayout(false);

        }

        #endregion
    }
}
