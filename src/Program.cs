/*
 * Boots the register on an STA thread. It makes the process DPI aware, sends unhandled UI-thread
 * exceptions to the log and a dialog, and holds a named mutex so that a second copy exits at once.
 * Startup then runs in a fixed order: auto-scaling, the modal splash loop, localization, licence
 * evaluation, and finally the main sales loop. Any startup exception is logged and shown.
 */
using ObtaFen.Net.Classes;
using ObtaFen.Net.Forms;
using System;
using System.Runtime.InteropServices;
using System.Threading;
using System.Windows.Forms;

namespace ObtaFen.Net
{
    static class Program
    {
        [DllImport("user32.dll")]
        private static extern bool SetProcessDPIAware();

        /// <summary>
        /// アプリケーションのメイン エントリ ポイントです。
        /// </summary>
        [STAThread]
        static void Main()
        {
            // Failures are ignored so startup continues where this call is unavailable.
            try { SetProcessDPIAware(); } catch { }
            Application.SetCompatibleTextRenderingDefault(false);

            // ===== クラッシュ防止: 未処理例外のログ＋ダイアログ =====
            Application.SetUnhandledExceptionMode(UnhandledExceptionMode.CatchException);
            Application.ThreadException += (s, ev) =>
            {
                AppLogger.Error("Application.ThreadException", ev.Exception);
                try
                {
                    MessageBox.Show("予期しないエラーが発生しました。\nLogsフォルダのエラーログを確認してください。\n\n" + ev.Exception?.Message,
                        "ObtaFen.Net エラー", MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
                catch { }
            };
            AppDomain.CurrentDomain.UnhandledException += (s, ev) =>
            {
                AppLogger.Error("AppDomain.UnhandledException", ev.ExceptionObject as Exception);
            };
            // シングルインスタンスチェック
            bool createdNew;
            // Initial ownership is requested; createdNew is false when another process already
            // holds this name.
            var mutex = new Mutex(true, "ObtaFenApplication", out createdNew);
            try
            {
                if (!createdNew)
                {
                    Console.WriteLine("アプリケーションは既に実行中です。");
                    return;
                }

                UiAutoScaler.EnableAutoScale();
                // Application.Run blocks until the splash form closes, so localization and the
                // licence checks run only afterwards.
                Application.Run(new FormSplashScreen());

                AppLocalizer.LoadFromDatabase("");
                var lic = LicenseManager.Evaluate();
                if (!lic.CanRunPos)
                {
                    using (var f = new FormLicense(true, false)) { f.ShowDialog(); }
                    // The licence is evaluated again after the dialog closes; if it still cannot
                    // run, Main returns without opening the sales screen.
                    if (!LicenseManager.Evaluate().CanRunPos) return;   // 提示専用のまま→終了
                }
                else if (lic.Kind == LicenseStatusKind.GracePeriod)   // 猶予中は起動時1回警告
                {
                    using (var f = new FormLicense(false, true)) { f.ShowDialog(); }
                }

                Application.Run(new FormPos());
            }
            catch (Exception ex)
            {
                AppLogger.Error("Program.Main fatal error", ex);
                try
                {
                    MessageBox.Show("起動時にエラーが発生しました。\nLogsフォルダのエラーログを確認してください。\n\n" + ex.Message,
                        "ObtaFen.Net 起動エラー", MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
                catch { }
            }
            finally
            {
                // Only the creating copy releases, because releasing a mutex the thread does not
                // own throws.
                if (createdNew) mutex.ReleaseMutex();
            }
        }
    }
}
