/*
 * Appends error lines to a daily file in the Logs folder under the working directory. It is
 * called from the UI thread and from background tasks alike, so writes are serialised, and it
 * never throws: a log that cannot be written is dropped.
 */
using System;
using System.IO;

namespace ObtaFen.Net.Classes
{
    public static class AppLogger
    {
        private static readonly object _lock = new object();

        /// <summary>
        /// エラーをLogsフォルダのログファイルに追記する
        /// </summary>
        public static void Error(string message, Exception ex)
        {
            try
            {
                string dir = Path.Combine(Directory.GetCurrentDirectory(), "Logs");
                string text = $"{DateTime.Now:yyyy/MM/dd HH:mm:ss.fff} [ERROR] {message}{Environment.NewLine}"
                    + (ex != null ? ex + Environment.NewLine : "");
                lock (_lock)
                {
                    Directory.CreateDirectory(dir);
                    File.AppendAllText(Path.Combine(dir, $"error_{DateTime.Now:yyyyMMdd}.log"), text);
                }
            }
            catch
            {
                // ログ出力の失敗で処理を止めない
            }
        }
    }
}
