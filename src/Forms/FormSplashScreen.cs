/*
 * The borderless start-up splash. It shows the emblem, the product name and the version, and
 * closes itself after a short while so that Program goes on with the start.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using ObtaFen.Net.Classes;

namespace ObtaFen.Net.Forms
{
    public class FormSplashScreen : Form
    {
        private readonly Timer _timer = new Timer { Interval = 2000 };

        public FormSplashScreen()
        {
            FormBorderStyle = FormBorderStyle.None;
            StartPosition = FormStartPosition.CenterScreen;
            ShowInTaskbar = false;
            BackColor = Color.FromArgb(30, 58, 95);
            ClientSize = new Size(560, 300);

            Controls.Add(new PictureBox { Image = PosVectorIcons.CreateAppEmblem(96), SizeMode = PictureBoxSizeMode.Zoom, Bounds = new Rectangle(232, 40, 96, 96) });
            Controls.Add(new Label { Text = "ObtaFen.Net", Font = new Font("メイリオ", 26F, FontStyle.Bold), ForeColor = Color.White, TextAlign = ContentAlignment.MiddleCenter, Bounds = new Rectangle(0, 150, 560, 56) });
            Controls.Add(new Label { Text = "起動中… v" + Application.ProductVersion, Font = new Font("メイリオ", 11F), ForeColor = Color.Gainsboro, TextAlign = ContentAlignment.MiddleCenter, Bounds = new Rectangle(0, 220, 560, 40) });

            _timer.Tick += (s, e) => { _timer.Stop(); Close(); };
            Shown += (s, e) => _timer.Start();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing) _timer.Dispose();
            base.Dispose(disposing);
        }
    }
}
