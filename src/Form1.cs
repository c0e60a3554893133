/*
 * Defines a blank 800 by 450 window titled Form1 with a designer component container.
 */
using System.Drawing;
using System.Windows.Forms;

namespace ObtaFen.Net
{
    public class Form1 : Form
    {
        System.ComponentModel.IContainer components;
        public Form1()
        {
            InitializeComponent();
        }
        protected override void Dispose(bool disposing)
        {
            // Only explicit disposal releases the container; finalizer passes skip managed
            // components.
            if (disposing && (components != null)) { components.Dispose(); }
            base.Dispose(disposing);
        }
        private void InitializeComponent()
        {

            this.components = new System.ComponentModel.Container();
            this.AutoScaleMode = AutoScaleMode.Font;
            this.ClientSize = new Size(800, 450);
            this.Text = "Form1";
        }
    }
}
