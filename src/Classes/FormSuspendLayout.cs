/*
 * Freezes a form's painting for the life of the object. Construction sends WM_SETREDRAW off, and
 * Dispose turns it back on and repaints, so it belongs in a using block; if Dispose never runs,
 * the form stays unpainted.
 */
using System;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace ObtaFen.Net.Classes
{
    internal class FormSuspendLayout : IDisposable
    {
        public FormSuspendLayout(Form form)
        {
            this._form = form;
            this.SendSetRedrawMessage(false);
        }

        public void Dispose()
        {
            this.SendSetRedrawMessage(true);
            // Re-enabling redraw does not repaint on its own, so Refresh is needed to show the
            // changes made while the form was frozen.
            this._form.Refresh();
        }

        private void SendSetRedrawMessage(bool enableRedraw)
        {
            // A wParam of 1 enables drawing and zero disables it; reading Handle creates the
            // window handle if it does not exist yet.
            NativeMethods.SendMessage(this._form.Handle, NativeMethods.WM_SETREDRAW, enableRedraw ? new IntPtr(1) : IntPtr.Zero, IntPtr.Zero);
        }

        private Form _form;

        private class NativeMethods
        {
            //WindowsAPIのWM_SETREDRAWメッセージを定義
            internal const uint WM_SETREDRAW = 0x000B;

            //Windows APIのSendMessageメソッドのためのP/Invokeを定義する
            [DllImport("user32.dll", EntryPoint = "SendMessage")]
            internal static extern IntPtr SendMessage(IntPtr hWnd, uint dwMsg, IntPtr wParam, IntPtr lParam);

            private NativeMethods() { }
        }
    }
}
