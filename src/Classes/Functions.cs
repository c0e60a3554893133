/*
 * Static helpers shared by the point-of-sale forms. They round window corners, turn on double
 * buffering, issue invoice numbers from the M_INVOICE counter and list free seats from M_SEAT.
 * They also name, locate, copy and delete database files in the DB folder, keep settings under one
 * registry key, and cut strings to a UTF-8 byte limit. The database helpers go through DataAccess
 * and use CommonProperties.CurrentDate as the day key. File paths are built from the current
 * working directory, so changing that directory moves every database path.
 */
using ObtaFen.Net.Forms;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SQLite;
using System.IO;
using System.Net;
using System.Reflection;
using System.Windows.Forms;
using static ObtaFen.Net.Classes.WindowAttribute;
using static System.Windows.Forms.VisualStyles.VisualStyleElement.Window;

namespace ObtaFen.Net.Classes
{
    public class Functions
    {
        /// <summary>
        /// 指定したフォームの角を丸くする
        /// </summary>
        /// <param name="frm">角を丸くするフォーム</param>
        public static void RoundedCornersForm(Form frm)
        {
            // フォームが null または破棄済みの場合は何もしない
            if (frm == null || frm.IsDisposed)
                return;

            // The scaler is attached outside the try block, so its exceptions still reach the
            // caller; only the corner call below is guarded.
            UiAutoScaler.AttachToForm(frm);

            // Any exception from the corner call is swallowed, and the form keeps its existing
            // corners.
            try
            {
                //角の設定
                WindowAttribute.DWMWINDOWATTRIBUTE _attributeS = WindowAttribute.DWMWINDOWATTRIBUTE.DWMWA_WINDOW_CORNER_PREFERENCE;

                WindowAttribute.DWM_WINDOW_CORNER_PREFERENCE _settingPreference = WindowAttribute.DWM_WINDOW_CORNER_PREFERENCE.DWMWCP_ROUND;

                // 角を丸くする
                WindowAttribute.DwmSetWindowAttribute(frm.Handle, _attributeS, ref _settingPreference, (uint)System.Runtime.InteropServices.Marshal.SizeOf(typeof(uint)));
            }
            catch
            {
            }
        }

        /// <summary>
        /// DataGridViewで表示のチラつきを軽減する
        /// 高速化に寄与するが、メモリの消費量が増えるため適宜使うこと
        /// </summary>
        /// <param name="control">ダブルバッファリングを適用するコントロール</param>
        public static void EnableDoubleBuffering(Control control)
        {
            // DoubleBuffered is a protected property, so it can only be set through reflection
            // with the NonPublic flag.
            control.GetType().InvokeMember("DoubleBuffered", BindingFlags.NonPublic | BindingFlags.SetProperty | BindingFlags.Instance, null, control, new object[] { true });
        }

        /// <summary>
        /// 端末のIPアドレスを取得する
        /// </summary>
        /// <returns>IPアドレス</returns>
        public static IPAddress GetIPAddress()
        {
            // The address comes from an external service, so it is the public address seen from
            // outside, not a local adapter's. Network or parse errors propagate to the caller.
            using (System.Net.WebClient webClient = new System.Net.WebClient())
            {
                string ipString = webClient.DownloadString("https://ipinfo.io/ip");
                System.Net.IPAddress ipAddress = System.Net.IPAddress.Parse(ipString);
                return ipAddress;
            }
        }

        public static string GetInvoiceNumber()
        {
            // Reads today's counter; if no row is found, the empty result counts as 0, so
            // numbering starts at 1.
            int.TryParse(DataAccess.SelectOne("SELECT SUB_ID FROM M_INVOICE WHERE INVOICE_ID = @INVOICE_ID",
                        new List<SQLiteParameter>()
                        {
                        DataAccess.CreateParameter("@INVOICE_ID", CommonProperties.CurrentDate)
                    }), out int i);

            i += 1;

            // The new counter is stored before a number is handed out; if the write fails, an
            // empty string is returned and no number is issued.
            if (DataAccess.Execute("UPDATE M_INVOICE SET SUB_ID = @SUB_ID WHERE INVOICE_ID = @INVOICE_ID",
           new List<SQLiteParameter>()
           {
                DataAccess.CreateParameter("@SUB_ID", i),
                DataAccess.CreateParameter("@INVOICE_ID", CommonProperties.CurrentDate)
           }) == false)
            {
                return string.Empty;
            }

            // "000" pads the counter to three digits: a stored 41 becomes 42 and ends the number
            // in "042". Counts above 999 produce four digits.
            return CommonProperties.CurrentDate + i.ToString("000");
        }

        /// <summary>
        /// 利用可能な席リストを作成する
        /// </summary>
        /// <returns>利用可能な席リスト</returns>
        public static List<SeatList> CreateSeatList(bool IsInsideShop = false)
        {
            List<SeatList> _result = new List<SeatList>();
            // With IsInsideShop, seat IDs 2 and 3 are left out; the vacancy check is made per row
            // below rather than in the SQL.
            DataTable dtSeat = DataAccess.Select("SELECT * FROM M_SEAT WHERE DELETE_FLG = 0 " + (IsInsideShop ? "AND SEAT_ID NOT IN(2, 3) " : "") + " ORDER BY SEAT_ID", "");
            foreach (DataRow dr in dtSeat.Rows)
            {
                // Only rows whose STATUS text is exactly "空席" are listed; SEQ is never filled
                // here.
                if (dr["STATUS"].ToString().Equals("空席"))
                {
                    SeatList _item = new SeatList();
                    _item.TYPE_ID = dr["TYPE_ID"].ToString();
                    _item.TEXT = dr["SEAT_NAME"].ToString();
                    _item.SHORT_TEXT = dr["SHORT_NAME"].ToString();

                    _result.Add(_item);
                }
            }
            return _result;
        }

        public class SeatList
        {
            /// <summary>
            /// TYPE_ID
            /// </summary>
            public string TYPE_ID;

            /// <summary>
            /// SEQ
            /// </summary>
            public string SEQ;

            /// <summary>
            /// 表示名
            /// </summary>
            public string TEXT;

            /// <summary>
            /// 表示名
            /// </summary>
            public string SHORT_TEXT;
        }

        /// <summary>
        /// データベースファイル名を作成する
        /// </summary>
        /// <returns></returns>
        public static string CreateDatabaseFileName() => DateTime.Today.ToString("yyyyMM") + ".db";

        /// <summary>
        /// フルパスのデータベースファイル名を取得する
        /// </summary>
        /// <returns></returns>
        public static string GetDatabaseFilePath(string filename) => System.IO.Path.Combine(System.IO.Path.Combine(System.IO.Directory.GetCurrentDirectory(), "DB"), filename);

        /// <summary>
        /// ファイルのコピー処理
        /// </summary>
        public static void CopyFile(string fromPath, string toPath) => new FileInfo(fromPath).CopyTo(toPath, true);

        /// <summary>
        /// 指定したフルパスのファイル削除を行う
        /// </summary>
        /// <param name="FilePath"></param>
        public static void DeleteFile(string FilePath) => new FileInfo(FilePath).Delete();

        /// <summary>
        /// データベースファイルの一覧を取得する
        /// </summary>
        public static List<string> GetDatabasesFileList()
        {
            List<string> files = new List<string>();

            // GetFiles throws if the DB folder is missing, and it returns full paths.
            foreach (var item in System.IO.Directory.GetFiles(System.IO.Path.Combine(System.IO.Directory.GetCurrentDirectory(), "DB"), "*.db"))
            {
                var filename = System.IO.Path.GetFileName(item);
                // These exact, case-sensitive names are the fixed databases that are skipped, so
                // only the other .db files, such as the yyyyMM.db files from
                // CreateDatabaseFileName, are listed.
                if (filename == "ShopMaster.db" || filename == "@ShopMaster.db" || filename == "master.db" || filename == "data.db" || filename == "jan_catalog.db")
                {
                    continue;
                }
                else
                {
                    files.Add(item);
                }
            }

            return files;
        }

        /// <summary>
        /// レジストリに数値型を書き込む
        /// </summary>
        /// <param name="key">キー</param>
        /// <param name="value">数値</param>
        public static void SetRegistry(string key, int value)
        {
            // SetValue creates the key if it is absent; the int overload stores a DWORD and the
            // string overload stores a string value.
            Microsoft.Win32.Registry.SetValue(@"HKEY_CURRENT_USER\Software\ObtaFen\data", key, value);
        }

        /// <summary>
        /// レジストリに文字列書き込む
        /// </summary>
        /// <param name="key">キー</param>
        /// <param name="value">文字列</param>
        public static void SetRegistry(string key, string value)
        {
            Microsoft.Win32.Registry.SetValue(@"HKEY_CURRENT_USER\Software\ObtaFen\data", key, value);
        }

        /// <summary>
        /// レジストリから値を取り出す
        /// </summary>
        /// <param name="key">キー</param>
        /// <returns></returns>
        public static object GetRegistry(string key)
        {
            // Returns null both when the key and when the value is missing, so callers must check
            // for null and cast the result.
            return Microsoft.Win32.Registry.GetValue(@"HKEY_CURRENT_USER\Software\ObtaFen\data", key, null);
        }

        /// <summary>
        /// 文字列をByte数で指定した文字列に戻す
        /// </summary>
        /// <param name="str"></param>
        /// <param name="byteCount"></param>
        /// <returns></returns>
        public static string GetStringByte(string str, int byteCount)
        {
            // The limit is counted in UTF-8 bytes, so one Japanese character uses three of them.
            System.Text.Encoding encoding = System.Text.Encoding.UTF8;
            //バイト数を取得
            if (encoding.GetByteCount(str) <= byteCount)
                //切り取る必要がない時はそのまま返す
                return str;

            //切り取った文字列をデコードする
            byte[] encodeData = encoding.GetBytes(str);
            // byteCount+1 never runs past the array, because the total byte count is already known
            // to exceed byteCount.
            string strC1 = encoding.GetString(encodeData, 0, byteCount);
            string strC2 = encoding.GetString(encodeData, 0, byteCount + 1);
            // If one more byte does not add a character, the cut at byteCount split a multi-byte
            // character, so the broken last character is dropped. For plain ASCII, "abc" with 2
            // gives "ab" and "abc", so the lengths differ and "ab" is returned.
            if (strC1.Length == strC2.Length)
                //1文字バイト数の切り取りだった時は、他の文字が壊れるので
                //1文字切り取る
                return strC1.Remove(strC1.Length - 1);

            return strC1;
        }
    }
}
