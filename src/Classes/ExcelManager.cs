/*
 * Converts an Excel workbook to PDF through Excel automation, and can force-close Excel processes
 * that are left behind. SaveAsPDF starts a hidden Excel instance, opens the workbook and exports
 * it to a PDF in the workbook's folder. Its finally block always closes and releases both COM
 * objects, whether or not the export succeeded. The instance and workbook are held in static
 * fields, so one conversion must finish before the next starts. ExcelProcessForceClose is the
 * fallback when a process still lingers.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Windows.Forms;
using Excel = Microsoft.Office.Interop.Excel;

namespace ObtaFen.Net.Classes
{
    public class ExcelManager
    {
        private static Excel.Application _application;
        private static Excel.Workbook _workbook;

        /// <summary>
        /// Excelファイルのsheet1をPDFファイルにして引き渡されたパスに保存する
        /// </summary>
        /// <param name="ExcelFilePath">変換対象のExcelファイルの絶対パス</param>
        /// <param name="PdfFileName">PDFの保存名</param>
        /// <returns>処理が成功したかどうか</returns>
        public static bool SaveAsPDF(string ExcelFilePath, string PdfFileName)
        {
            try
            {
                // Each call starts its own Excel instance; the finally block is responsible for
                // ending it.
                _application = new Excel.ApplicationClass();
                _application.Visible = false; // Excelを非表示モードで稼働
                _workbook = _application.Workbooks.Open(ExcelFilePath);
                // The PDF is written beside the source file; for example "C:\Data\a.xlsx" with
                // "a.pdf" gives "C:\Data\a.pdf".
                string filePath = Path.Combine(Path.GetDirectoryName(ExcelFilePath), PdfFileName);
                _workbook.Worksheets.Select(Type.Missing); //最後に変更、保存した時点で選択されているシートを表示していればこの配置でOK
                                                           //全体を保存
                _workbook.ExportAsFixedFormat(Excel.XlFixedFormatType.xlTypePDF, filePath, Excel.XlFixedFormatQuality.xlQualityStandard, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing);
            }
            catch
            {
                // Any failure yields false, but the finally block still runs first, so Excel is
                // shut down even when opening or exporting throws.
                return false;
            }
            finally
            {
                // The field is null when Open failed or never ran, because the previous cleanup
                // reset it to null.
                if (_workbook != null)
                {
                    _workbook.Close(false);
                    System.Runtime.InteropServices.Marshal.ReleaseComObject(_workbook);
                    _workbook = null;
                }
                if (_application != null)
                {
                    _application.Quit(); //Quit()を使わないとプロセスが残ります。
                    System.Runtime.InteropServices.Marshal.ReleaseComObject(_application); //COMで使用したオブジェクトを開放しないとプロセスが残ります。
                    _application = null;
                }
                // Collecting and then waiting for finalizers lets any remaining runtime wrappers
                // around Excel objects be released, so the Excel process can exit.
                GC.Collect();
                GC.WaitForPendingFinalizers();
            }

            // This is reached only when the export did not throw.
            return true;
        }

        /// <summary>
        /// Excelのプロセスが残っていて操作できなくなったときにExcelプロセスを強制終了させる
        /// </summary>
        public static void ExcelProcessForceClose()
        {
            // This matches every process named EXCEL on the machine, including workbooks the user
            // opened separately, and any unsaved work in them is lost.
            Process[] processes = Process.GetProcessesByName("EXCEL");

            if (processes.Length > 0)
            {
                foreach (Process process in processes)
                {
                    try
                    {
                        process.CloseMainWindow(); // メインウィンドウをクローズ
                        process.Kill(); // プロセスに終了命令
                        process.WaitForExit(); // 終了を待つ
                    }
                    catch (Exception ex)
                    {
                        // A failure on one process is only written to the console, and the loop
                        // goes on to the next one.
                        Console.WriteLine("Excelプロセスの強制終了に失敗しました: " + ex.Message);
                    }
                }
            }
        }
    }
}
