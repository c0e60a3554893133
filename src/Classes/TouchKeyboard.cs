/*
 * Opens and closes the OS on-screen keyboard for touch text entry, only while the setting
 * (registry TOUCH_KEYBOARD, 1 = ON, default ON as in FormSetting) is on. Open waits the given
 * milliseconds so that the focus change settles first. On an OS without the Windows touch
 * keyboard (TabTip/osk) there is nothing to open and the calls do nothing.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Threading.Tasks;

namespace ObtaFen.Net.Classes
{
    public static class TouchKeyboard
    {
        private const string RegistryKey = "TOUCH_KEYBOARD";
        private static Process _process;

        /// <summary>
        /// 設定がONのとき、指定ミリ秒後にスクリーンキーボードを表示する
        /// </summary>
        public static void Open(int delayMilliseconds)
        {
            if (!LoadSetting()) return;
            Task.Delay(Math.Max(0, delayMilliseconds)).ContinueWith(_ =>
            {
                try
                {
                    string osk = Path.Combine(Environment.SystemDirectory ?? "", "osk.exe");
                    if (_process == null || _process.HasExited)
                    {
                        if (File.Exists(osk)) _process = Process.Start(osk);
                    }
                }
                catch (Exception ex) { AppLogger.Error("TouchKeyboard.Open", ex); }
            });
        }

        /// <summary>
        /// 表示中のスクリーンキーボードを閉じる
        /// </summary>
        public static void Close()
        {
            try
            {
                if (_process != null && !_process.HasExited) _process.Kill();
            }
            catch { }
            _process = null;
        }

        /// <summary>タッチキーボード設定を読む（未設定はON）</summary>
        public static bool LoadSetting()
        {
            try
            {
                object value = Functions.GetRegistry(RegistryKey);
                return value == null || Convert.ToInt32(value) != 0;
            }
            catch { return true; }
        }

        /// <summary>タッチキーボード設定を保存する</summary>
        public static void SaveSetting(bool enabled)
        {
            Functions.SetRegistry(RegistryKey, enabled ? 1 : 0);
        }
    }
}
