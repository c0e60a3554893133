/*
 * Shares results between sister shops through a folder that every shop syncs (OneDrive, Google
 * Drive or a network share). Each shop writes one JSON file per business day,
 * <folder>/<yyyyMM>/<ShopId>_<yyyyMMdd>.json, holding its store figures and the helper (応援)
 * staff who worked there; the dashboard reads a month of those files back into one report and can
 * write it as a workbook. Helper staff move between shops with a text QR code, MPNSTAFF|v1|
 * followed by Base64 of the tab-joined back settings (no real name, phone or birthday). Settings
 * live in HKCU\Software\ObtaFen\data like the other managers.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Text;
using System.Web.Script.Serialization;
using Microsoft.Win32;
using NPOI.XSSF.UserModel;
using ZXing;
using ZXing.QrCode;

namespace ObtaFen.Net.Classes
{
    public static partial class GroupSyncManager
    {
        /// <summary>GroupDir に保存される「クラウドフォルダを自動検出」の目印</summary>
        public const string AutoCloudToken = "AUTO_CLOUD";
        /// <summary>検出したクラウドフォルダの下に作るグループ共有フォルダ名</summary>
        public const string GroupFolderName = "ObtaFenNet_Group";
        /// <summary>スタッフQR文字列の先頭</summary>
        public const string StaffQrPrefix = "MPNSTAFF|v1|";

        /// <summary>
        /// All three settings live as values under this key in the current user's hive, so each
        /// Windows user has their own group folder and switch.
        /// </summary>
        private const string RegPath = @"Software\ObtaFen\data";

        #region 設定・フォルダ

        public static GroupSyncSettings LoadSettings()
        {
            // Whatever the GroupSyncSettings constructor sets stays in place for any value that is
            // missing, and for all values when the key is absent or reading throws.
            GroupSyncSettings st = new GroupSyncSettings();
            try
            {
                using (RegistryKey rk = Registry.CurrentUser.OpenSubKey(RegPath, false))
                {
                    if (rk == null) return st;
                    object v = rk.GetValue("GROUP_SYNC_ENABLED");
                    // Any stored number other than zero counts as enabled, so a DWORD 2 reads as
                    // true just like 1.
                    if (v != null) st.Enabled = Convert.ToInt32(v) != 0;
                    string dir = rk.GetValue("GROUP_SYNC_DIR")?.ToString();
                    // A blank or whitespace registry value is ignored, so the constructor's
                    // GroupDir stays in place.
                    if (!string.IsNullOrWhiteSpace(dir)) st.GroupDir = dir;
                    st.LastExportSummary = rk.GetValue("GROUP_SYNC_LAST_EXPORT")?.ToString() ?? string.Empty;
                }
            }
            catch { }
            return st;
        }

        public static void SaveSettings(GroupSyncSettings s)
        {
            if (s == null) return;
            try
            {
                using (RegistryKey rk = Registry.CurrentUser.CreateSubKey(RegPath))
                {
                    rk.SetValue("GROUP_SYNC_ENABLED", s.Enabled ? 1 : 0, RegistryValueKind.DWord);
                    // A null GroupDir is stored as AUTO_CLOUD, so the next ResolveGroupDirectory
                    // call falls back to cloud detection instead of reading an empty path.
                    rk.SetValue("GROUP_SYNC_DIR", s.GroupDir ?? AutoCloudToken);
                    rk.SetValue("GROUP_SYNC_LAST_EXPORT", s.LastExportSummary ?? string.Empty);
                }
            }
            catch { }
        }

        /// <summary>OneDrive／Googleドライブの同期フォルダを探し、その下のグループ共有フォルダを返す。無ければ空文字。</summary>
        public static string DetectCloudGroupSyncDir()
        {
            try
            {
                foreach (var ev in new[] { "OneDrive", "OneDriveConsumer", "OneDriveCommercial" })
                {
                    string p = Environment.GetEnvironmentVariable(ev);
                    // The variables are tried in this fixed order, and the first one that names an
                    // existing folder wins; the returned path is only combined, and the group
                    // subfolder is not created here.
                    if (!string.IsNullOrWhiteSpace(p) && Directory.Exists(p)) return Path.Combine(p, GroupFolderName);
                }
                string user = Environment.GetFolderPath(Environment.SpecialFolder.UserProfile);
                // When no variable matches, the user-profile folder and the two drive-letter
                // folder names are probed in order, again returning only the combined path.
                foreach (var r in new[] { Path.Combine(user, "OneDrive"), @"G:\マイドライブ", @"G:\My Drive" })
                {
                    if (Directory.Exists(r)) return Path.Combine(r, GroupFolderName);
                }
            }
            catch { }
            return string.Empty;
        }

        /// <summary>
        /// 共有フォルダを決める。空欄なら保存設定、AUTO_CLOUD（または空）ならクラウド検出。
        /// デスクトップへの代替はしない（見つからなければ空文字）。
        /// </summary>
        public static string ResolveGroupDirectory(string configuredDir)
        {
            // A non-blank argument overrides the saved setting; only a blank argument reads the
            // registry, and both are trimmed before the token check below.
            string raw = !string.IsNullOrWhiteSpace(configuredDir)
                ? configuredDir.Trim()
                : (LoadSettings().GroupDir ?? AutoCloudToken).Trim();
            // An empty value or the token in any letter case (auto_cloud also matches) triggers
            // detection; any other text is returned as is, without checking that the folder
            // exists.
            if (string.IsNullOrEmpty(raw) || raw.Equals(AutoCloudToken, StringComparison.OrdinalIgnoreCase))
                return DetectCloudGroupSyncDir();
            return raw;
        }

        /// <summary>自店ID（レジストリ SHOP_ID、無ければ M_SHOP の先頭ID）</summary>
        public static string GetCurrentShopId(string masterDb = "")
        {
            try
            {
                // The lookup order is the in-memory shop ID, then the SHOP_ID registry value, then
                // the lowest ID in M_SHOP, each step running only if the previous one came back
                // blank.
                string id = Convert.ToString(CommonProperties.ShopID);
                if (string.IsNullOrWhiteSpace(id)) id = Convert.ToString(Functions.GetRegistry("SHOP_ID"));
                if (string.IsNullOrWhiteSpace(id))
                    id = DataAccess.SelectOne("SELECT ID FROM M_SHOP ORDER BY ID LIMIT 1", string.IsNullOrEmpty(masterDb) ? CommonProperties.MasterDatabase : masterDb);
                return (id ?? string.Empty).Trim();
            }
            catch { return string.Empty; }
        }

        /// <summary>自店名（M_SHOP の先頭行）。取得できなければ空文字。</summary>
        public static string GetCurrentShopName(string masterDb = "")
        {
            try
            {
                // Unlike GetCurrentShopId, the name comes only from the first M_SHOP row by ID,
                // and any database error yields an empty string.
                return (DataAccess.SelectOne("SELECT NAME FROM M_SHOP ORDER BY ID LIMIT 1", string.IsNullOrEmpty(masterDb) ? CommonProperties.MasterDatabase : masterDb) ?? string.Empty).Trim();
            }
            catch { return string.Empty; }
        }
        #endregion

        #region 応援スタッフQR

        public static string EncodeStaffQr(StaffQrPayload p)
        {
            if (p == null) p = new StaffQrPayload();
            // The field order here is the order TryDecodeStaffQr reads back: three texts, seven
            // numbers, then IssuedAt, eleven fields in all.
            string body = string.Join("\t", new string[]
            {
                Clean(p.SourceShopId), Clean(p.HomeShopName), Clean(p.StageName),
                p.NominationBack.ToString(), p.JonaiBack.ToString(), p.DohanBack.ToString(),
                p.DrinkBackRate.ToString(), p.DrinkBackAmount.ToString(),
                p.BottleBackRate.ToString(), p.BottleBackAmount.ToString(),
                Clean(p.IssuedAt)
            });
            // Base64 of the UTF-8 bytes keeps Japanese names and the tab separators out of the
            // visible QR text, which stays plain ASCII after the prefix.
            return StaffQrPrefix + Convert.ToBase64String(Encoding.UTF8.GetBytes(body));
        }

        /// <summary>
        /// Tabs and line breaks become spaces so a field can never add a separator and shift the
        /// fixed eleven-field layout; null becomes an empty field.
        /// </summary>
        private static string Clean(string s) => (s ?? string.Empty).Replace("\t", " ").Replace("\r", " ").Replace("\n", " ").Trim();

        /// <summary>QR文字列を読み取る。失敗時は false と理由（例外は投げない）。</summary>
        public static bool TryDecodeStaffQr(string text, out StaffQrPayload payload, out string error)
        {
            payload = null;
            error = string.Empty;
            string t = (text ?? string.Empty).Trim();
            if (t.Length == 0) { error = "QRコードの内容が空です。"; return false; }
            // The two prefix checks are split so a staff code from another version gets the
            // version message rather than the not-a-staff-code message.
            if (!t.StartsWith("MPNSTAFF|", StringComparison.Ordinal)) { error = "応援スタッフ用のQRコードではありません。"; return false; }
            if (!t.StartsWith(StaffQrPrefix, StringComparison.Ordinal)) { error = "対応していないQRコードのバージョンです。"; return false; }

            string[] f;
            try
            {
                // A malformed Base64 tail makes FromBase64String throw, which the catch turns into
                // the corrupted-content message instead of an exception.
                f = Encoding.UTF8.GetString(Convert.FromBase64String(t.Substring(StaffQrPrefix.Length))).Split('\t');
            }
            catch { error = "QRコードの内容が壊れています。"; return false; }
            // Exactly eleven fields are required, so a stray tab inside a field, which Clean
            // prevents on encode, would reject the whole code.
            if (f.Length != 11) { error = "QRコードの項目数が正しくありません。"; return false; }
            if (string.IsNullOrWhiteSpace(f[2])) { error = "源氏名が入っていません。"; return false; }

            int[] n = new int[7];
            for (int i = 0; i < 7; i++)
            {
                // Fields 3 to 9 fill n in order, so n[0] is the nomination back and n[6] the
                // bottle back amount; text, overflow beyond int, or a negative number all fail.
                if (!int.TryParse(f[3 + i], out n[i]) || n[i] < 0) { error = "バック設定の数値が正しくありません。"; return false; }
            }
            // Only the stage name is trimmed here; the shop ID, home shop name and IssuedAt are
            // kept exactly as decoded.
            payload = new StaffQrPayload
            {
                SourceShopId = f[0], HomeShopName = f[1], StageName = f[2].Trim(),
                NominationBack = n[0], JonaiBack = n[1], DohanBack = n[2],
                DrinkBackRate = n[3], DrinkBackAmount = n[4], BottleBackRate = n[5], BottleBackAmount = n[6],
                IssuedAt = f[10]
            };
            return true;
        }

        /// <summary>QRコード画像を作る（呼び出し側で Dispose）。</summary>
        public static Bitmap RenderQrBitmap(string text, int sizePx)
        {
            // Width and height are both sizePx with a one-module quiet zone, and the character set
            // is set to UTF-8 so non-ASCII text encodes the same way as the staff payload.
            var writer = new BarcodeWriter
            {
                Format = BarcodeFormat.QR_CODE,
                Options = new QrCodeEncodingOptions { Width = sizePx, Height = sizePx, Margin = 1, CharacterSet = "UTF-8" }
            };
            // A null text renders an empty code rather than throwing; the returned Bitmap belongs
            // to the caller.
            return writer.Write(text ?? string.Empty);
        }
        #endregion

        #region 月次読込・Excel

        /// <summary>
        /// 共有フォルダから指定月の日次JSONを全店分読み込み、店舗別・応援スタッフ別に集計する。
        /// 同じ店舗・同じ営業日のファイルは最新の書き出しを採用し、読めないファイルは警告に回す。
        /// </summary>
        public static GroupMonthReport LoadGroupMonthSummaries(string groupDir, int year, int month)
        {
            // The report is created first so every early return and the outer catch still hand
            // back a usable, possibly empty, object.
            var rep = new GroupMonthReport { Year = year, Month = month, SourceFolder = groupDir ?? string.Empty };
            // The folder name pads the year to four digits and the month to two, so year 7, month
            // 3 gives 000703; the same string is the prefix checked on each BusinessDate.
            string ym = string.Format("{0:0000}{1:00}", year, month);
            try
            {
                // A blank folder or a missing month folder yields an empty report with no warning.
                if (string.IsNullOrWhiteSpace(groupDir)) return rep;
                string dir = Path.Combine(groupDir.Trim(), ym);
                if (!Directory.Exists(dir)) return rep;

                var latest = new Dictionary<string, DailyStoreSummary>();
                var js = new JavaScriptSerializer();
                // Files are visited in ordinal name order, which fixes which file wins when two
                // copies carry the same ExportedAtUtc.
                foreach (string file in Directory.GetFiles(dir, "*.json").OrderBy(x => x, StringComparer.Ordinal))
                {
                    try
                    {
                        var d = js.Deserialize<DailyStoreSummary>(File.ReadAllText(file, Encoding.UTF8));
                        // The month is taken from the JSON's BusinessDate, not from the file name,
                        // so a file placed in the wrong month folder is skipped with a warning.
                        if (d == null || string.IsNullOrWhiteSpace(d.BusinessDate) || !d.BusinessDate.StartsWith(ym, StringComparison.Ordinal))
                        {
                            rep.Warnings.Add(Path.GetFileName(file) + "：営業日が対象月ではありません。");
                            continue;
                        }
                        string key = (d.ShopId ?? string.Empty) + "|" + d.BusinessDate;
                        // ExportedAtUtc is compared as text, so the newest export wins only while
                        // timestamps share one sortable format; on a tie the earlier file in name
                        // order stays.
                        if (!latest.TryGetValue(key, out var cur) || string.CompareOrdinal(d.ExportedAtUtc ?? "", cur.ExportedAtUtc ?? "") > 0)
                            latest[key] = d;
                    }
                    catch (Exception ex)
                    {
                        // A bad file only adds a warning and the loop continues with the rest of
                        // the month.
                        rep.Warnings.Add(Path.GetFileName(file) + "：読み込めませんでした（" + ex.Message + "）");
                    }
                }
                // This counts kept shop-day entries after duplicates are dropped, not the number
                // of files read.
                rep.LoadedFileCount = latest.Count;

                foreach (var g in latest.Values.GroupBy(x => x.ShopId ?? string.Empty).OrderBy(g => g.Key, StringComparer.Ordinal))
                {
                    // The shop name comes from the latest business day, so a renamed shop shows
                    // its newest name for the whole month.
                    var last = g.OrderBy(x => x.BusinessDate, StringComparer.Ordinal).Last();
                    rep.StoreRows.Add(new GroupStoreMonthSummary
                    {
                        ShopId = g.Key,
                        ShopName = last.ShopName,
                        OperatingDays = g.Select(x => x.BusinessDate).Distinct().Count(),
                        LastBusinessDate = last.BusinessDate,
                        GroupCount = g.Sum(x => x.GroupCount),
                        PeopleCount = g.Sum(x => x.PeopleCount),
                        TotalSalesTaxIncl = g.Sum(x => x.TotalSalesTaxIncl),
                        CashSales = g.Sum(x => x.CashSales),
                        CardSales = g.Sum(x => x.CardSales),
                        UncollectedSales = g.Sum(x => x.UncollectedSales),
                        DiscountTotal = g.Sum(x => x.DiscountTotal),
                        ExpenseTotal = g.Sum(x => x.ExpenseTotal),
                        PurchaseTotal = g.Sum(x => x.PurchaseTotal),
                        CastBackTotal = g.Sum(x => x.CastBackTotal)
                    });
                }

                // Each helper record is paired with its day file so it can be grouped by the shop
                // that worked it plus home shop name and stage name; a day with null HelperRecords
                // contributes nothing.
                var helpers = latest.Values
                    .SelectMany(d => (d.HelperRecords ?? new List<HelperDailyRecord>()).Select(h => new { d, h }))
                    .GroupBy(x => new { ShopId = x.d.ShopId ?? string.Empty, x.h.HomeShopName, x.h.StageName });
                // The shop ID sorts ordinally, while home shop and stage names use the default
                // culture-aware comparison.
                foreach (var g in helpers.OrderBy(g => g.Key.ShopId, StringComparer.Ordinal).ThenBy(g => g.Key.HomeShopName).ThenBy(g => g.Key.StageName))
                {
                    // Hours are summed first and rounded to two decimals once, so 1.333 plus 1.333
                    // gives 2.67 rather than 2.66 from rounding each day.
                    rep.HelperRows.Add(new GroupHelperSettlementRow
                    {
                        WorkShopId = g.Key.ShopId,
                        WorkShopName = g.OrderBy(x => x.d.BusinessDate, StringComparer.Ordinal).Last().d.ShopName,
                        HomeShopName = g.Key.HomeShopName,
                        StageName = g.Key.StageName,
                        WorkDays = g.Sum(x => x.h.WorkDays),
                        WorkHours = Math.Round(g.Sum(x => x.h.WorkHours), 2),
                        HonShimeiCount = g.Sum(x => x.h.HonShimeiCount),
                        JonaiCount = g.Sum(x => x.h.JonaiCount),
                        DohanCount = g.Sum(x => x.h.DohanCount),
                        NominationBack = g.Sum(x => x.h.NominationBack),
                        DrinkBack = g.Sum(x => x.h.DrinkBack),
                        BottleBack = g.Sum(x => x.h.BottleBack),
                        TotalBack = g.Sum(x => x.h.TotalBack)
                    });
                }
            }
            catch (Exception ex)
            {
                // The outer catch keeps whatever rows were added before the failure and records
                // the reason as a warning.
                rep.Warnings.Add("共有フォルダを読み込めませんでした：" + ex.Message);
            }
            return rep;
        }

        /// <summary>月次グループ集計を Excel（店舗別・応援明細・店舗間応援・警告）で出力する。</summary>
        public static string ExportGroupExcel(GroupMonthReport report, string path)
        {
            // Unlike the loader, this method catches nothing, so file or workbook errors reach the
            // caller.
            using (var wb = new XSSFWorkbook())
            {
                // One bold header style and one #,##0 number style are created once and shared by
                // every sheet.
                var head = wb.CreateCellStyle();
                var bold = wb.CreateFont();
                bold.IsBold = true;
                head.SetFont(bold);
                var money = wb.CreateCellStyle();
                money.DataFormat = wb.CreateDataFormat().GetFormat("#,##0");

                AddSheet(wb, "店舗別集計", head, money,
                    new[] { "店舗ID", "店舗名", "営業日数", "最終営業日", "組数", "人数", "売上(税込)", "現金", "カード", "未収", "値引", "経費", "仕入", "キャストバック" },
                    report.StoreRows.Select(x => new object[] { x.ShopId, x.ShopName, x.OperatingDays, x.LastBusinessDate, x.GroupCount, x.PeopleCount,
                        x.TotalSalesTaxIncl, x.CashSales, x.CardSales, x.UncollectedSales, x.DiscountTotal, x.ExpenseTotal, x.PurchaseTotal, x.CastBackTotal }));
                AddSheet(wb, "応援スタッフ明細", head, money,
                    new[] { "稼働店舗", "所属元店舗", "源氏名", "出勤日数", "時間(h)", "本指名", "場内", "同伴", "指名バック", "ドリンクバック", "ボトルバック", "バック合計" },
                    report.HelperRows.Select(x => new object[] { x.WorkShopName, x.HomeShopName, x.StageName, x.WorkDays, x.WorkHours,
                        x.HonShimeiCount, x.JonaiCount, x.DohanCount, x.NominationBack, x.DrinkBack, x.BottleBack, x.TotalBack }));
                // Helper rows are grouped by work shop and home shop names, counting distinct
                // stage names as people and summing days, hours and back totals per pair.
                AddSheet(wb, "店舗間応援", head, money,
                    new[] { "稼働店舗（支払側）", "所属元店舗（請求側）", "応援人数", "延べ応援日", "合計時間(h)", "発生バック総額" },
                    report.HelperRows.GroupBy(x => new { x.WorkShopName, x.HomeShopName }).OrderBy(g => g.Key.WorkShopName).ThenBy(g => g.Key.HomeShopName)
                        .Select(g => new object[] { g.Key.WorkShopName, g.Key.HomeShopName, g.Select(x => x.StageName).Distinct().Count(),
                            g.Sum(x => x.WorkDays), Math.Round(g.Sum(x => x.WorkHours), 2), g.Sum(x => x.TotalBack) }));
                // Warnings get their own sheet so a report built from partly unreadable files
                // still shows what was skipped.
                AddSheet(wb, "警告", head, money, new[] { "内容" }, report.Warnings.Select(w => new object[] { w }));

                // FileMode.Create replaces any existing workbook at the path.
                using (var fs = new FileStream(path, FileMode.Create, FileAccess.Write))
                {
                    wb.Write(fs);
                }
            }
            // The same path is returned so callers can open or show the written file.
            return path;
        }

        /// <summary>
        /// Writes a header row in row 0 and one row per array from row 1, with each cell's type
        /// picked from the boxed value.
        /// </summary>
        private static void AddSheet(XSSFWorkbook wb, string name, NPOI.SS.UserModel.ICellStyle head, NPOI.SS.UserModel.ICellStyle money, string[] headers, IEnumerable<object[]> rows)
        {
            var sh = wb.CreateSheet(name);
            var hr = sh.CreateRow(0);
            for (int i = 0; i < headers.Length; i++)
            {
                var c = hr.CreateCell(i);
                c.SetCellValue(headers[i]);
                c.CellStyle = head;
                // NPOI widths are in 1/256 of a character, so this sets every header column to
                // about 16 characters.
                sh.SetColumnWidth(i, 16 * 256);
            }
            int r = 1;
            foreach (object[] vals in rows)
            {
                var row = sh.CreateRow(r++);
                for (int i = 0; i < vals.Length; i++)
                {
                    var c = row.CreateCell(i);
                    if (vals[i] is string s) c.SetCellValue(s);
                    else
                    {
                        c.SetCellValue(Convert.ToDouble(vals[i]));
                        // Only values boxed as long get the #,##0 style; int and double values
                        // keep the default format even after conversion.
                        if (vals[i] is long) c.CellStyle = money;
                    }
                }
            }
        }

        #endregion
    }
}
