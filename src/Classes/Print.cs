/*
 * Turns invoice, shop, tax, campaign and attendance data into till paperwork and workbooks. Each
 * Build* method reads rows through DataAccess and adds titled blocks to a ReceiptDirectPrinter in
 * paper order, ending with a cut feed, and returns it undisposed. The matching Create* wrapper
 * owns it in a using block, passes it to PrintOrPreview and logs failures through AppLogger.
 * Purchase slip, estimate and time guide share one pricing path: stored item lines, negated
 * service lines, HourlyRateHelper results for category 94 rows, then a percentage fee line. The
 * attendance and analysis routines instead fill NPOI sheets, save them through SaveWorkbook and
 * convert to PDF through ExcelManager, and two static switches shared by every caller alter the
 * attendance output.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data;
using System.Drawing;
using System.Data.SQLite;
using System.Diagnostics;
using System.IO;
using ObtaFen.Net.Forms;
using NPOI.HSSF.UserModel;
using NPOI.SS.Util;
using NPOI.SS.UserModel;
using NPOI.XSSF.UserModel;
using NPOI.XSSF.Util;
using PhoneNumbers;
using ZXing;

namespace ObtaFen.Net.Classes
{
    /// <summary>
    /// Holds only static members, so the two test switches below are process-wide: setting one for
    /// a test affects every later attendance export until it is reset.
    /// </summary>
    public class Print
    {
        /// <summary>
        /// 出勤簿PDF生成時の自動起動（テスト時はtrueで抑制）
        /// </summary>
        public static bool SuppressLaunchForTest { get; set; } = false;

        /// <summary>
        /// テスト時に出勤簿の出力先を差し替えるパス（空ならデスクトップ固定）
        /// </summary>
        public static string CustomAttendanceDirForTest { get; set; } = string.Empty;

        /// <summary>
        /// プリンター存在チェック
        /// </summary>
        /// <returns></returns>
        public static bool IsExistsPrinter()
        {
            // Any non-empty printer name from ReceiptDirectPrinter counts as present; a null or
            // empty name makes this return false.
            return !string.IsNullOrEmpty(ReceiptDirectPrinter.GetReceiptPrinterName());
        }

        /// <summary>
        /// 指定位置のセルを作成/取得
        /// </summary>
        /// <param name="sheet"></param>
        /// <param name="r"></param>
        /// <param name="c"></param>
        /// <returns></returns>
        public static ICell CurrentCell(ISheet sheet, int r, int c)
        {
            // Rows and cells are fetched first and created only when absent, so writing twice to
            // one address reuses the same cell and keeps whatever style a template already gave
            // it. Indexes here are zero-based.
            var row = sheet.GetRow(r) ?? sheet.CreateRow(r);
            return row.GetCell(c) ?? row.CreateCell(c);
        }

        private static void SaveWorkbook(IWorkbook workbook, string filePath)
        {
            // FileMode.Create truncates an existing file at the path, so a second run for the same
            // staff and month, or the same analysis month, overwrites the earlier output. The
            // using block closes the stream even when Write throws.
            using (var fs = new FileStream(filePath, FileMode.Create, FileAccess.Write))
            {
                workbook.Write(fs, false);
            }
        }
        private static void SetCellString(ISheet sheet, int row1, int col1, string value)
        {
            // Takes one-based row and column numbers, as the sheet's own headers show them, and
            // shifts them to NPOI's zero-based indexes; for example row 4, column 2 lands on cell
            // B4. A null value is written as an empty string rather than left untouched.
            CurrentCell(sheet, row1 - 1, col1 - 1).SetCellValue(value ?? string.Empty);
        }
        /// <summary>
        /// Same one-based addressing as SetCellString; the analysis sheets use it so monthly totals
        /// land as numbers that the template's formulas can use.
        /// </summary>
        private static void SetCellInt(ISheet sheet, int row1, int col1, int value)
        {
            // 整数セルも String ではなく Numeric セルとして書く（関数や比較で数値扱いになる）
            CurrentCell(sheet, row1 - 1, col1 - 1).SetCellValue(value);
        }

        // ===================== 直接印刷ドキュメント組み立て（ReceiptDirectPrinter） =====================
        // テンプレートExcel と WebBrowser.Print() への依存を排除し、
        // QRコードも同ドキュメント上にインライン描画する方式

        /// <summary>
        /// お買上票の直接印刷ドキュメントを組み立てます
        /// </summary>
        /// <param name="invoiceno"></param>
        public static ReceiptDirectPrinter BuildPurchaseSlip(string invoiceno, string txDbName = "")
        {
            // Blocks print in the order they are added: title, customer, timestamp, item lines,
            // service lines, fee lines, total, payment and staff, thanks, shop footer, campaigns,
            // cut feed. The running sums are built while the item lines are added, so the fee
            // section has to come after both item loops.
            var printer = new ReceiptDirectPrinter();
            // txDbName が空の場合は現在の取引データベースを使う（履歴からの再発行は該当月のファイル）
            var dbName = string.IsNullOrEmpty(txDbName) ? CommonProperties.CurrentDatabase : txDbName;

            // タイトル
            printer.AddTitle("お 買 上 票", 12.5f);

            // ヘッダー情報の取得
            var param_order = new List<SQLiteParameter>{DataAccess.CreateParameter("@INVOICE_ID", invoiceno)};
            // Every later use of the header checks Rows.Count, so a missing invoice still yields a
            // slip with defaults: one person, no customer line, empty payment type and staff, and
            // the running sum as the total.
            DataTable dtORDER = DataAccess.Select("SELECT * FROM T_INVOICE WHERE INVOICE_ID = @INVOICE_ID", param_order, dbName);
            // Category 94 rows stay in this query and are priced inside the loop below; 93 and 95
            // rows are left out here and printed by the fee section instead.
            var dtDETAIL = DataAccess.Select("SELECT * FROM T_DETAIL WHERE INVOICE_ID = @INVOICE_ID AND CATEGORY_ID NOT IN (-1, 93, 95) AND DELETE_FLG = 0 ORDER BY DETAIL_NO", new List<SQLiteParameter>{DataAccess.CreateParameter("@INVOICE_ID", invoiceno)}, dbName);

            // 顧客名
            if (dtORDER.Rows.Count > 0)
            {
                // Customer ID 1 never gets a name line; any other ID prints the trimmed name with
                // an honorific, and only when the name is not blank.
                var id = dtORDER.Rows[0]["CUSTOMER_ID"].ToString().ToInt32();
                if (!id.Equals(1))
                {
                    var strCustomer = dtORDER.Rows[0]["CUSTOMER_NAME"].ToString().Trim();
                    if (!string.IsNullOrEmpty(strCustomer))
                    {
                        printer.AddText(strCustomer + " 様", 11f, bold: true, align: ReceiptDirectPrinter.TextAlign.Center, marginBefore: 1.2f, marginAfter: 0.8f);
                    }
                }
            }

            // ご利用日時
            printer.AddText(DateTime.Now.ToString("yyyy/MM/dd(ddd) HH:mm"), fontSize: 8.5f, bold: false, align: ReceiptDirectPrinter.TextAlign.Left, marginBefore: 0.6f, marginAfter: 0.8f, after: ReceiptDirectPrinter.RuleStyle.Thin);

            // Body
            int _TOTAL_AMOUNT = 0;
            // _TOTAL_AMOUNT collects every printed line amount, while _TOTAL_AMOUNT_Cast keeps
            // only the category 94 part, so the category 93 fee line can leave it out when
            // INCLUDE_FLG is 1.
            int _TOTAL_AMOUNT_Cast = 0;
            // Clamped to at least 1 and used only as the head count handed to HourlyRateHelper; a
            // zero or negative PEOPLE_COUNT becomes 1.
            var _PEOPLE_COUNT = dtORDER.Rows.Count > 0 ? Math.Max(1, dtORDER.Rows[0]["PEOPLE_COUNT"].ToString().ToInt32()) : 1;

            // 料金等(通常)
            for (int i = 0; i < dtDETAIL.Rows.Count; i++)
            {
                var id = dtDETAIL.Rows[i]["CATEGORY_ID"].ToString().ToInt32();
                var name = dtDETAIL.Rows[i]["ITEM_NAME"].ToString();
                var price = dtDETAIL.Rows[i]["PRICE"].ToString().ToInt32();
                // Quantity stays a string so the stored NOW_AMOUNT prints exactly as saved for
                // ordinary lines; only category 94 lines rewrite it.
                var qty = dtDETAIL.Rows[i]["NOW_AMOUNT"].ToString();
                var total = dtDETAIL.Rows[i]["TOTAL_AMOUNT"].ToString().ToInt32();
                // A category 94 line whose stored total is null or not positive is priced now,
                // with a null time argument to HourlyRateHelper.Calculate; the result replaces the
                // stored name, unit price, quantity text and total alike.
                if (id == 94 && (dtDETAIL.Rows[i]["TOTAL_AMOUNT"] == DBNull.Value || total <= 0))
                {
                    // 金額未確定の時間料金はその場で計算する
                    var result = HourlyRateHelper.Calculate(invoiceno, _PEOPLE_COUNT, dtDETAIL.Rows[i], null);
                    name = result.DisplayName;
                    price = result.UnitPrice;
                    qty = result.QuantityText;
                    total = result.TotalAmount;
                }
                else if (id == 94 && price > 0 && total > 0)
                {
                    // For an hourly line that already has a positive total, the quantity is
                    // recovered as total divided by unit price; for example ¥9,000 at ¥6,000 gives
                    // 1.5, then formatted by HourlyRateHelper.FormatQuantity. The price > 0 test
                    // keeps this from dividing by zero.
                    qty = HourlyRateHelper.FormatQuantity((decimal)total / price);
                }
                // C0 formats with the current culture's currency symbol and group separators and
                // no decimals, so the machine's regional settings decide how amounts look on every
                // slip.
                printer.AddDetailItem(name, price.ToString("C0"), "×" + qty, total.ToString("C0"));
                _TOTAL_AMOUNT += total;
                // Only category 94 amounts feed the cast subtotal, which keeps it a subset of
                // _TOTAL_AMOUNT across both loops.
                if (id == 94) _TOTAL_AMOUNT_Cast += total;
            }

            // 料金等(サービス)
            var dtORDER_DETAIL_SERVICE = DataAccess.Select("SELECT * FROM T_DETAIL WHERE INVOICE_ID = @INVOICE_ID AND CATEGORY_ID <> -1 AND DELETE_FLG = 0 AND SERVICE_FLG = 1 ORDER BY DETAIL_NO", new List<SQLiteParameter>{DataAccess.CreateParameter("@INVOICE_ID", invoiceno)}, dbName);
            // Each SERVICE_FLG = 1 row prints as a deduction: quantity and total are multiplied by
            // -1 and that negated total is added to the running sum, so a stored total of ¥3,000
            // lowers it by ¥3,000.
            for (int i = 0; i < dtORDER_DETAIL_SERVICE.Rows.Count; i++)
            {
                var id = dtORDER_DETAIL_SERVICE.Rows[i]["CATEGORY_ID"].ToString().ToInt32();
                var name = dtORDER_DETAIL_SERVICE.Rows[i]["ITEM_NAME"].ToString() + "（サービス）";
                var price = dtORDER_DETAIL_SERVICE.Rows[i]["PRICE"].ToString().ToInt32();
                var qty = dtORDER_DETAIL_SERVICE.Rows[i]["NOW_AMOUNT"].ToString().ToInt32() * -1;
                var qty_string = qty.ToString();
                var total = dtORDER_DETAIL_SERVICE.Rows[i]["TOTAL_AMOUNT"].ToString().ToInt32() * -1;
                // The recompute test is total == 0 rather than <= 0 because, after negation, a
                // stored positive amount is negative here. The computed result is negated again
                // and its quantity text gets a leading minus.
                if (id == 94 && (dtORDER_DETAIL_SERVICE.Rows[i]["TOTAL_AMOUNT"] == DBNull.Value || total == 0))
                {
                    var result = HourlyRateHelper.Calculate(invoiceno, _PEOPLE_COUNT, dtORDER_DETAIL_SERVICE.Rows[i], null);
                    name = result.DisplayName + "（サービス）";
                    price = result.UnitPrice;
                    qty_string = "-" + result.QuantityText;
                    total = result.TotalAmount * -1;
                }
                else if (id == 94 && price > 0 && total != 0)
                {
                    // Math.Abs undoes the negation before dividing, so the recovered quantity is
                    // positive and the minus is added only as text.
                    qty_string = "-" + HourlyRateHelper.FormatQuantity((decimal)Math.Abs(total) / price);
                }
                printer.AddDetailItem(name, price.ToString("C0"), "×" + qty_string, total.ToString("C0"));
                _TOTAL_AMOUNT += total;
                if (id == 94) _TOTAL_AMOUNT_Cast += total;
            }

            // サービス料
            var dtORDER_DETAIL_FEE = DataAccess.Select("SELECT * FROM T_DETAIL WHERE INVOICE_ID = @INVOICE_ID AND CATEGORY_ID IN (93, 95) AND DELETE_FLG = 0 ORDER BY DETAIL_NO", new List<SQLiteParameter>{DataAccess.CreateParameter("@INVOICE_ID", invoiceno)}, dbName);

            // コース料金に含む場合のフラグを先に求めておく
            bool IsUseThisHourSetting;
            // INCLUDE_FLG equal to 1 makes the category 93 fee base leave out the hourly amounts;
            // with no invoice row the flag is false and the full running sum is the base.
            if (dtORDER.Rows.Count > 0)
            {
                var temp = dtORDER.Rows[0]["INCLUDE_FLG"].ToString().ToInt32();
                IsUseThisHourSetting = temp.Equals(1);
            }
            else
            {
                IsUseThisHourSetting = false;
            }

            // サービス料等の明細
            for (int i = 0; i < dtORDER_DETAIL_FEE.Rows.Count; i++)
            {
                var id = dtORDER_DETAIL_FEE.Rows[i]["CATEGORY_ID"].ToString().ToInt32();
                var price = dtORDER_DETAIL_FEE.Rows[i]["PRICE"].ToString().ToInt32();
                var total = dtORDER_DETAIL_FEE.Rows[i]["TOTAL_AMOUNT"].ToString().ToInt32();

                // A category 95 line shows as its base the running sum plus the stored category 93
                // totals, with the stored PRICE as the percentage. The printed amount is the
                // stored TOTAL_AMOUNT, not recomputed; for example a ¥20,000 running sum and
                // ¥2,000 of category 93 rows print ¥22,000 ×10% beside whatever total was saved.
                if (id == 95)
                {
                    // サービス料の場合
                    int _work = DataAccess.SelectOne("SELECT COALESCE(SUM(TOTAL_AMOUNT),0) FROM T_DETAIL WHERE INVOICE_ID = @INVOICE_ID AND DELETE_FLG = 0 AND CATEGORY_ID = 93", new List<SQLiteParameter>{DataAccess.CreateParameter("@INVOICE_ID", invoiceno)}, dbName).ToString().ToInt32();

                    string strFeeName;
                    if (dtORDER.Rows.Count > 0)
                    {
                        // OUTPUT_TYPE 1 replaces the stored item name with a fixed label; any
                        // other value, or a missing invoice row, keeps ITEM_NAME.
                        var outputType = dtORDER.Rows[0]["OUTPUT_TYPE"].ToString().ToInt32();
                        if (outputType.Equals(1))
                            strFeeName = "サービス料金";
                        else
                            strFeeName = dtORDER_DETAIL_FEE.Rows[i]["ITEM_NAME"].ToString();
                    }
                    else
                    {
                        strFeeName = dtORDER_DETAIL_FEE.Rows[i]["ITEM_NAME"].ToString();
                    }

                    var strItemName = strFeeName;
                    printer.AddDetailItem(strItemName, (_TOTAL_AMOUNT + _work).ToString("C0"), $"×{price}%", total.ToString("C0"));
                }
                else
                {
                    var strItemName = dtORDER_DETAIL_FEE.Rows[i]["ITEM_NAME"].ToString();
                    // For a category 93 row the base is either the full running sum or the sum
                    // minus hourly amounts, floored at zero; as with category 95, the printed
                    // amount is the stored total.
                    var _total = IsUseThisHourSetting ? Math.Max(0, _TOTAL_AMOUNT - _TOTAL_AMOUNT_Cast) : _TOTAL_AMOUNT;
                    printer.AddDetailItem(strItemName, _total.ToString("C0"), $"×{price}%", total.ToString("C0"));
                }
            }

            // 見出し（合計・お支払い方法・会計担当）
            var _SUBTOTAL_AMOUNT = dtORDER.Rows.Count > 0 ? dtORDER.Rows[0]["TOTAL_AMOUNT"].ToString().ToInt32() : _TOTAL_AMOUNT;
            var PAYMENT_TYPE = dtORDER.Rows.Count > 0 ? dtORDER.Rows[0]["PAYMENT_TYPE"].ToString() : string.Empty;
            var STAFF_NAME = dtORDER.Rows.Count > 0 ? dtORDER.Rows[0]["STAFF_NAME"].ToString() : string.Empty;

            // The printed total is the invoice's stored TOTAL_AMOUNT whenever the header exists;
            // the running sum, which never includes the fee lines, is used only when there is no
            // header row.
            printer.AddKeyValue("合 計", _SUBTOTAL_AMOUNT.ToString("C0"), 10.5f, 12f, bold: true, keyWidthRatio: 0.36f, marginBefore: 1.5f, marginAfter: 1.5f, border: ReceiptDirectPrinter.RuleStyle.Thin, afterBorder: ReceiptDirectPrinter.RuleStyle.Double);
            // PAYMENT_TYPE is printed as stored between a fixed prefix and suffix, so an empty
            // value still prints them.
            printer.AddText("※" + PAYMENT_TYPE + "払い", 8.5f, align: ReceiptDirectPrinter.TextAlign.Right, marginBefore: 0.8f, marginAfter: 0.3f);
            printer.AddText("会計担当：" + STAFF_NAME, 8.5f, align: ReceiptDirectPrinter.TextAlign.Right, marginBefore: 0.2f, marginAfter: 1.0f, after: ReceiptDirectPrinter.RuleStyle.Dashed);

            // フッター 「またのご利用お待ちしております」
            printer.AddText("またのご利用お待ちしております", 8.5f, bold: true, align: ReceiptDirectPrinter.TextAlign.Center, marginBefore: 1.2f, marginAfter: 1.2f);

            // フッター SHOP情報（お買上票はInstagram QRを含む）
            AppendShopFooter(printer, includeInvoiceNo: false, includeInstagramQr: true);

            // 有効なキャンペーンの案内
            AppendActiveCampaignsToPurchaseSlip(printer, DateTime.Today);

            printer.AddCutFeed();
            // Like every builder, this returns the printer undisposed after the cut feed; the
            // Create* wrapper disposes it in a using block.
            return printer;
        }

        /// <summary>
        /// 現在有効なキャンペーンを、お買上票の末尾に追記する。
        /// 引数の printer は呼び出し側で作った ReceiptDirectPrinter にそのまま追記され、
        /// 出力（プレビュー/印刷）は呼び出し側に任せる。
        /// </summary>
        public static void AppendActiveCampaignsToPurchaseSlip(ReceiptDirectPrinter printer, DateTime? targetDate = null, string masterDb = "")
        {
            // A null printer is ignored. Any exception from the campaign lookup or from drawing a
            // block is logged and swallowed, so a broken campaign never stops the purchase slip
            // itself from being printed.
            if (printer == null) return;
            try
            {
                // Falls back to today when no date is given. An empty masterDb is handed to
                // CampaignManager unchanged.
                var date = targetDate ?? DateTime.Today;
                var items = CampaignManager.GetActiveCampaigns(date, masterDb);
                // Each active campaign gets its own block, in the order GetActiveCampaigns returns
                // them.
                foreach (var item in items)
                    AppendCampaignBlock(printer, item);
            }
            catch (Exception ex)
            {
                AppLogger.Error("お買上票へのキャンペーン印字に失敗しました", ex);
            }
        }

        public static void AppendCampaignBlock(ReceiptDirectPrinter printer, CampaignItem c)
        {
            // A null printer or campaign draws nothing, not even the separating dashed rule.
            if (printer == null || c == null) return;

            printer.AddRule(ReceiptDirectPrinter.RuleStyle.Dashed, 1.6f, 1.0f);
            // A blank title falls back to a generic heading; a real title is trimmed before the
            // star markers are added.
            var title = string.IsNullOrWhiteSpace(c.Title) ? "キャンペーンのご案内" : c.Title.Trim();
            printer.AddText("★ " + title + " ★", 9.5f, true, ReceiptDirectPrinter.TextAlign.Center, 0.4f, 0.6f, true);

            if (!string.IsNullOrWhiteSpace(c.Body))
            {
                // Line endings are normalised first so CRLF and LF bodies split the same way; each
                // line is trimmed and blank ones are dropped, so stray spacing in the stored body
                // never reaches the paper.
                var lines = c.Body.Replace("\r\n", "\n").Split('\n');
                foreach (var raw in lines)
                {
                    var line = raw.Trim();
                    if (string.IsNullOrEmpty(line)) continue;
                    printer.AddText(line, 8.2f, false, ReceiptDirectPrinter.TextAlign.Center, 0.2f, 0.2f, true);
                }
            }

            // The validity period prints for every campaign, coupon or not.
            printer.AddText($"【有効期間】{c.StartDate:yyyy/MM/dd} 〜 {c.EndDate:yyyy/MM/dd}", 7.8f, bold: true, align: ReceiptDirectPrinter.TextAlign.Center, marginBefore: 0.7f, marginAfter: 0.4f);

            // Only coupons get the discount caption, barcode and code text. The code text prints
            // even when no barcode bitmap comes back, since only the image depends on that null
            // check.
            if (c.IsCoupon)
            {
                printer.AddText("▼ ご提示で " + c.GetDiscountLabelJa() + " ▼", 9.0f, bold: true, align: ReceiptDirectPrinter.TextAlign.Center, marginBefore: 0.5f, marginAfter: 0.4f);

                // The barcode is rendered at 420 by 110 pixels and then placed by
                // AddCenteredBarcode with the 44 and 11.5 size arguments and 0.6 and 0.3 margins.
                var bitmap = CampaignManager.CreateCouponBarcodeBitmap(c.CouponCode, 420, 110);
                if (bitmap != null)
                    printer.AddCenteredBarcode(bitmap, 44.0f, 11.5f, 0.6f, 0.3f);

                printer.AddText("クーポンコード: " + c.CouponCode, 7.5f, align: ReceiptDirectPrinter.TextAlign.Center, marginBefore: 0.1f, marginAfter: 0.6f);
            }
        }

        /// <summary>
        /// キャンペーン印字確認用：指定キャンペーン1件だけを印字したサンプルレシートを返す。
        /// </summary>
        public static ReceiptDirectPrinter BuildCampaignTestSlip(CampaignItem campaign)
        {
            // Reads no invoice or campaign tables: the only data is the campaign passed in,
            // rendered by AppendCampaignBlock exactly as on a real purchase slip, so a null
            // campaign yields a slip with no campaign block.
            var printer = new ReceiptDirectPrinter();
            printer.AddTitle("お 買 上 票 (テスト)", 11.5f);
            printer.AddText("※キャンペーン印字確認用サンプル", fontSize: 8f, align: ReceiptDirectPrinter.TextAlign.Center, marginBefore: 0.6f, marginAfter: 0.8f);
            printer.AddKeyValue("合 計 (サンプル)", "¥10,000", 9.5f, 10.5f, bold: true, keyWidthRatio: 0.45f, marginBefore: 1.0f, marginAfter: 1.0f, border: ReceiptDirectPrinter.RuleStyle.Thin, afterBorder: ReceiptDirectPrinter.RuleStyle.Double);

            AppendCampaignBlock(printer, campaign);
            printer.AddCutFeed();
            return printer;
        }

        /// <summary>
        /// お買上票の出力
        /// ReceiptDirectPrinter 直接印刷方式（プレビュー後に通常印刷ダイアログで印刷）
        /// </summary>
        /// <param name="invoiceno"></param>
        public static void CreatePurchaseSlip(string invoiceno, string txDbName = "")
        {
            // The using block disposes the printer whether PrintOrPreview returns or throws; any
            // exception from building or printing is logged and also shown in a message box with
            // its text.
            try
            {
                using (var printer = BuildPurchaseSlip(invoiceno, txDbName))
                {
                    // The PNG path sits in a desktop subfolder per document type and carries the
                    // invoice number, so reprinting one invoice targets the same file name.
                    var exportPath = Path.Combine(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.DesktopDirectory), "明細書"), "明細書_" + invoiceno + ".png");
                    printer.PrintOrPreview("お買上票_" + invoiceno, exportPath);
                }
            }
            catch (Exception ex)
            {
                AppLogger.Error("お買上票の印刷に失敗しました (INVOICE_ID=" + invoiceno + ")", ex);
                ObtaFen.Net.Forms.FormMessageBox.Show("お買上票の出力に失敗しました。" + "\n" + ex.Message, System.Windows.Forms.MessageBoxIcon.Error);
            }
        }

        /// <summary>
        /// お見積り票の直接印刷ドキュメントを組み立て
        /// </summary>
        /// <param name="invoiceno"></param>
        public static ReceiptDirectPrinter BuildEstimate(string invoiceno)
        {
            // Prices the bill as of now: stored items and service deductions print as saved,
            // hourly rows are repriced to the current time, and the fee is computed from shop
            // settings rather than read from stored fee rows. The total starts from the invoice
            // total and is adjusted in code, then split-bill blocks follow it.
            var printer = new ReceiptDirectPrinter();

            // タイトル
            printer.AddTitle("お 見 積 り 票", 12.5f);

            // ヘッダー情報の取得
            var param_order = new List<SQLiteParameter>{DataAccess.CreateParameter("@INVOICE_ID", invoiceno)};
            DataTable dtORDER = DataAccess.Select("SELECT * FROM T_INVOICE WHERE INVOICE_ID = @INVOICE_ID", param_order, CommonProperties.CurrentDatabase);
            // Leaves out 94 as well as -1, 93 and 95: hourly rows come from the separate dtCAST
            // query, and the stored fee rows are replaced by the fee computed further down.
            var dtDETAIL = DataAccess.Select("SELECT * FROM T_DETAIL WHERE INVOICE_ID = @INVOICE_ID AND CATEGORY_ID NOT IN (-1, 93, 94, 95) AND DELETE_FLG = 0 ORDER BY DETAIL_NO", new List<SQLiteParameter>{DataAccess.CreateParameter("@INVOICE_ID", invoiceno)}, CommonProperties.CurrentDatabase);
            var dtCAST = DataAccess.Select("SELECT * FROM T_DETAIL WHERE INVOICE_ID = @INVOICE_ID AND CATEGORY_ID = 94 AND DELETE_FLG = 0 ORDER BY DETAIL_NO", new List<SQLiteParameter>{DataAccess.CreateParameter("@INVOICE_ID", invoiceno)}, CommonProperties.CurrentDatabase);

            // 顧客名
            if (dtORDER.Rows.Count > 0)
            {
                var id = dtORDER.Rows[0]["CUSTOMER_ID"].ToString().ToInt32();
                if (!id.Equals(1))
                {
                    var strCustomer = dtORDER.Rows[0]["CUSTOMER_NAME"].ToString().Trim();
                    if (!string.IsNullOrEmpty(strCustomer))
                    {
                        printer.AddText(strCustomer + " 様", 11f, bold: true, align: ReceiptDirectPrinter.TextAlign.Center, marginBefore: 1.2f, marginAfter: 0.8f);
                    }
                }
            }

            // ご利用日時
            printer.AddText(DateTime.Now.ToString("yyyy/MM/dd(ddd) HH:mm"), fontSize: 8.5f, bold: false, align: ReceiptDirectPrinter.TextAlign.Left, marginBefore: 0.6f, marginAfter: 0.8f, after: ReceiptDirectPrinter.RuleStyle.Thin);

            // 料金等（通常）
            for (int i = 0; i < dtDETAIL.Rows.Count; i++)
            {
                var name = dtDETAIL.Rows[i]["ITEM_NAME"].ToString();
                var price = dtDETAIL.Rows[i]["PRICE"].ToString().ToInt32();
                var qty = dtDETAIL.Rows[i]["NOW_AMOUNT"].ToString();
                var total = dtDETAIL.Rows[i]["TOTAL_AMOUNT"].ToString().ToInt32();
                printer.AddDetailItem(name, price.ToString("C0"), "×" + qty, total.ToString("C0"));
            }

            // 料金等(サービス)
            var dtORDER_DETAIL_SERVICE = DataAccess.Select("SELECT * FROM T_DETAIL WHERE INVOICE_ID = @INVOICE_ID AND CATEGORY_ID NOT IN (-1, 94) AND DELETE_FLG = 0 AND SERVICE_FLG = 1 ORDER BY DETAIL_NO", new List<SQLiteParameter>{DataAccess.CreateParameter("@INVOICE_ID", invoiceno)}, CommonProperties.CurrentDatabase);
            // Service-flagged rows other than -1 and 94 print as negated deductions; they are not
            // added to any sum here, because the total comes from the invoice.
            for (int i = 0; i < dtORDER_DETAIL_SERVICE.Rows.Count; i++)
            {
                var name = dtORDER_DETAIL_SERVICE.Rows[i]["ITEM_NAME"].ToString() + "（サービス）";
                var price = dtORDER_DETAIL_SERVICE.Rows[i]["PRICE"].ToString().ToInt32();
                var qty = dtORDER_DETAIL_SERVICE.Rows[i]["NOW_AMOUNT"].ToString().ToInt32() * -1;
                var total = dtORDER_DETAIL_SERVICE.Rows[i]["TOTAL_AMOUNT"].ToString().ToInt32() * -1;
                printer.AddDetailItem(name, price.ToString("C0"), "×" + qty.ToString(), total.ToString("C0"));
            }

            // 確定済み合計
            var _TOTAL_AMOUNT = dtORDER.Rows.Count > 0 ? dtORDER.Rows[0]["TOTAL_AMOUNT"].ToString().ToInt32() : 0;
            // Clamped to at least 1; it drives both HourlyRateHelper and the split blocks, which
            // appear only for two or more people.
            var _PEOPLE_COUNT = dtORDER.Rows.Count > 0 ? Math.Max(1, dtORDER.Rows[0]["PEOPLE_COUNT"].ToString().ToInt32()) : 1;
            // Collects the recalculated hourly amounts of non-service rows, so the fee base can
            // subtract them when the shop setting asks for that.
            int _HOURLY_AMOUNT = 0;

            // コース料金
            var now = DateTime.Now;
            // A single DateTime.Now is taken before the loop, so every hourly row is priced
            // against the same moment.
            for (int i = 0; i < dtCAST.Rows.Count; i++)
            {
                // All hourly lines come from HourlyRateHelper's result, not from the stored row,
                // so the printed name, price, quantity and total reflect the time of printing.
                var result = HourlyRateHelper.Calculate(invoiceno, _PEOPLE_COUNT, dtCAST.Rows[i], now);
                printer.AddDetailItem(result.DisplayName, result.UnitPrice.ToString("C0"), "×" + result.QuantityText, result.TotalAmount.ToString("C0"));
                // A service hourly row prints its charge plus an equal negative line and leaves
                // the total alone; a normal row swaps its stored amount for the recalculated one.
                if (result.IsService)
                {
                    printer.AddDetailItem(result.DisplayName + "（サービス）", result.UnitPrice.ToString("C0"), "×-" + result.QuantityText, (result.TotalAmount * -1).ToString("C0"));
                }
                else
                {
                    // A null stored total counts as 0, so an unsaved hourly row adds its whole
                    // computed amount; for example stored ¥6,000 and computed ¥9,000 raise the
                    // total by ¥3,000.
                    var stored = dtCAST.Rows[i]["TOTAL_AMOUNT"] == DBNull.Value ? 0 : dtCAST.Rows[i]["TOTAL_AMOUNT"].ToString().ToInt32();
                    _TOTAL_AMOUNT += result.TotalAmount - stored; // 保存済み金額を現時点の計算額に置き換える
                    _HOURLY_AMOUNT += result.TotalAmount;
                }
            }

            // サービス料
            if (DataAccess.SelectOne("SELECT USE FROM M_SHOP_SETTING WHERE ID = 93", "").ToInt32().Equals(1))
            {
                // The fee percentage and the hourly-exclusion switch come from shop settings, not
                // from the invoice; the fee only applies when setting 93 has USE = 1.
                var iFeePer = DataAccess.SelectOne("SELECT PRICE FROM M_SYSTEM_FEE WHERE FEE_TYPE_ID = 93 AND FEE_SUB_ID = 1", "").ToInt32();
                var iSetOnly = DataAccess.SelectOne("SELECT CONDITIONS FROM M_SHOP_SETTING WHERE ID = 94", "").ToInt32();
                // With CONDITIONS = 1 the base leaves out the recalculated hourly amounts, floored
                // at zero; otherwise it is the whole adjusted total.
                var iTarget = iSetOnly.Equals(1) ? Math.Max(0, _TOTAL_AMOUNT - _HOURLY_AMOUNT) : _TOTAL_AMOUNT;
                // Fee is base × (1 + percent / 100), truncated to int, minus base; for example a
                // ¥12,345 base at 10% gives (int)13579.5 = 13579, so the fee is ¥1,234.
                // Truncation, not rounding, drops the fraction.
                var iPerAmount = (int)(iTarget * (1 + (iFeePer / 100.0))) - iTarget;
                printer.AddDetailItem("サービス提供料", iTarget.ToString("C0"), $"×{iFeePer}%", iPerAmount.ToString("C0"));
                // The fee is added after the base was taken, so it is never part of its own base.
                _TOTAL_AMOUNT += iPerAmount;
            }

            // 見出し（合計）
            printer.AddKeyValue("合 計", _TOTAL_AMOUNT.ToString("C0"), 10.5f, 12f, bold: true, keyWidthRatio: 0.36f, marginBefore: 1.5f, marginAfter: 1.5f, border: ReceiptDirectPrinter.RuleStyle.Thin, afterBorder: ReceiptDirectPrinter.RuleStyle.Double);

            // 割り勘
            if (_PEOPLE_COUNT > 1)
            {
                // Split blocks print only for two or more people: first the whole party, then each
                // smaller group from 2 up to one less than the party, so a party of 4 gets blocks
                // for 4, 2 and 3.
                printer.AddSpacer(1.5f);
                AddSplitBlock(printer, $"◆ 全員（{_PEOPLE_COUNT}名）で割勘", _TOTAL_AMOUNT, _PEOPLE_COUNT);
                for (int i = 2; i < _PEOPLE_COUNT; i++)
                {
                    AddSplitBlock(printer, $"◆ {i}名で割勘", _TOTAL_AMOUNT, i);
                }
            }

            printer.AddCutFeed();
            return printer;
        }

        // ===================== お時間のご案内（直接印刷ドキュメント） =====================

        /// <summary>
        /// お時間のご案内の直接印刷ドキュメントを組み立て
        /// nowOverride を渡すとその時点で時間料金を計算する。
        /// txDbName が空の場合は現在の取引データベースを使う。
        /// </summary>
        public static ReceiptDirectPrinter BuildTimeGuideSlip(string invoiceno, DateTime? nowOverride = null, string txDbName = "")
        {
            // Every query here goes to dbName, so the guide can be built against another
            // transaction database; the shop-setting lookups further down do not take dbName.
            var dbName = string.IsNullOrEmpty(txDbName) ? CommonProperties.CurrentDatabase : txDbName;
            // nowOverride fixes the pricing moment, so the same invoice can be priced as of any
            // given time; otherwise DateTime.Now is used once for the whole slip.
            var now = nowOverride ?? DateTime.Now;
            var printer = new ReceiptDirectPrinter();

            // タイトル
            printer.AddTitle("お時間のご案内", 12.5f);
            printer.AddText("【終了10分前のお見積り】", fontSize: 9f, bold: true, align: ReceiptDirectPrinter.TextAlign.Center, marginBefore: 0.4f, marginAfter: 0.8f);

            // ヘッダー情報の取得
            var param_order = new List<SQLiteParameter>{DataAccess.CreateParameter("@INVOICE_ID", invoiceno)};
            DataTable dtORDER = DataAccess.Select("SELECT * FROM T_INVOICE WHERE INVOICE_ID = @INVOICE_ID", param_order, dbName);
            var dtDETAIL = DataAccess.Select("SELECT * FROM T_DETAIL WHERE INVOICE_ID = @INVOICE_ID AND CATEGORY_ID NOT IN (-1, 93, 94, 95) AND DELETE_FLG = 0 ORDER BY DETAIL_NO", new List<SQLiteParameter>{DataAccess.CreateParameter("@INVOICE_ID", invoiceno)}, dbName);
            var dtCAST = DataAccess.Select("SELECT * FROM T_DETAIL WHERE INVOICE_ID = @INVOICE_ID AND CATEGORY_ID = 94 AND DELETE_FLG = 0 ORDER BY DETAIL_NO", new List<SQLiteParameter>{DataAccess.CreateParameter("@INVOICE_ID", invoiceno)}, dbName);
            var dtServiceSet = DataAccess.Select("SELECT * FROM T_DETAIL WHERE INVOICE_ID = @INVOICE_ID AND CATEGORY_ID NOT IN (-1, 94) AND DELETE_FLG = 0 AND SERVICE_FLG = 1 ORDER BY DETAIL_NO", new List<SQLiteParameter>{DataAccess.CreateParameter("@INVOICE_ID", invoiceno)}, dbName);

            var peopleCount = dtORDER.Rows.Count > 0 ? Math.Max(1, dtORDER.Rows[0]["PEOPLE_COUNT"].ToString().ToInt32()) : 1;

            // 席・お客様名
            var seatText = dtORDER.Rows.Count > 0 ? dtORDER.Rows[0]["SEAT_TEXT"].ToString().Trim() : string.Empty;
            var customerName = dtORDER.Rows.Count > 0 ? dtORDER.Rows[0]["CUSTOMER_NAME"].ToString().Trim() : string.Empty;
            var visitTime = dtORDER.Rows.Count > 0 ? dtORDER.Rows[0]["VISIT_TIME"].ToString().Trim() : string.Empty;

            // Picks one of four header forms by which of seat text and customer name are blank;
            // for example seat A1 with no name and three people prints A1（3名）. Unlike the purchase
            // slip, no customer ID is checked here.
            string headerText;
            if (string.IsNullOrEmpty(seatText))
            {
                headerText = string.IsNullOrEmpty(customerName)
                    ? $"ご利用人数：{peopleCount}名"
                    : $"{customerName} 様（{peopleCount}名）";
            }
            else if (string.IsNullOrEmpty(customerName))
            {
                headerText = $"{seatText}（{peopleCount}名）";
            }
            else
            {
                headerText = $"{seatText}　{customerName} 様（{peopleCount}名）";
            }

            printer.AddText(headerText, fontSize: 9.5f, bold: true, align: ReceiptDirectPrinter.TextAlign.Center, marginBefore: 0.6f, marginAfter: 0.6f, before: ReceiptDirectPrinter.RuleStyle.Thin);

            // ご利用時間サマリー（入店時刻 → 現在の時刻 と経過時間）
            string timeSummary = $"{now:yyyy/MM/dd HH:mm}";
            // When VISIT_TIME parses, the plain timestamp is replaced by entry time, now and
            // elapsed time; minutes are floored and clamped at zero. For example 20:15 to 22:02
            // gives 107 minutes, printed as 1時間47分, and an entry later than now prints 0時間00分.
            if (HourlyRateHelper.TryParseVisitTime(visitTime, out var enterTime))
            {
                var elapsedMinutes = Math.Max(0, (int)Math.Floor((now - enterTime).TotalMinutes));
                timeSummary = $"入店 {enterTime:HH:mm} → {now:HH:mm}（{elapsedMinutes / 60}時間{elapsedMinutes % 60:00}分）";
            }
            printer.AddText(timeSummary, fontSize: 8f, bold: false, align: ReceiptDirectPrinter.TextAlign.Center, marginBefore: 0.3f, marginAfter: 0.8f, after: ReceiptDirectPrinter.RuleStyle.Thin);

            // 料金等（通常）
            for (int i = 0; i < dtDETAIL.Rows.Count; i++)
            {
                var name = dtDETAIL.Rows[i]["ITEM_NAME"].ToString();
                var price = dtDETAIL.Rows[i]["PRICE"].ToString().ToInt32();
                var qty = dtDETAIL.Rows[i]["NOW_AMOUNT"].ToString();
                var total = dtDETAIL.Rows[i]["TOTAL_AMOUNT"].ToString().ToInt32();
                printer.AddDetailItem(name, price.ToString("C0"), "×" + qty, total.ToString("C0"));
            }
            // 料金等(サービス)
            for (int i = 0; i < dtServiceSet.Rows.Count; i++)
            {
                var name = dtServiceSet.Rows[i]["ITEM_NAME"].ToString() + "（サービス）";
                var price = dtServiceSet.Rows[i]["PRICE"].ToString().ToInt32();
                var qty = dtServiceSet.Rows[i]["NOW_AMOUNT"].ToString().ToInt32() * -1;
                var total = dtServiceSet.Rows[i]["TOTAL_AMOUNT"].ToString().ToInt32() * -1;
                printer.AddDetailItem(name, price.ToString("C0"), "×" + qty.ToString(), total.ToString("C0"));
            }

            // 時間料金以外の合計（サービス扱いを除く）
            int nonHourlyTotal = 0;
            // Sums the stored totals of dtDETAIL rows with SERVICE_FLG 0; service-flagged rows,
            // printed above as deductions, are left out of this sum rather than subtracted.
            for (int i = 0; i < dtDETAIL.Rows.Count; i++)
            {
                if (dtDETAIL.Rows[i]["SERVICE_FLG"].ToString().ToInt32() == 0)
                    nonHourlyTotal += dtDETAIL.Rows[i]["TOTAL_AMOUNT"].ToString().ToInt32();
            }

            // hourlyTotal holds the recalculated amounts of non-service hourly rows; the two
            // extension sums hold what 30 or 60 more minutes would add, counted only for rows
            // whose SubId is 1.
            int hourlyTotal = 0;
            int hourlyExtend30Total = 0;
            int hourlyExtend60Total = 0;
            for (int i = 0; i < dtCAST.Rows.Count; i++)
            {
                var result = HourlyRateHelper.Calculate(invoiceno, peopleCount, dtCAST.Rows[i], now);
                printer.AddDetailItem(result.DisplayName, result.UnitPrice.ToString("C0"), "×" + result.QuantityText, result.TotalAmount.ToString("C0"));
                if (result.IsService)
                {
                    printer.AddDetailItem(result.DisplayName + "（サービス）", result.UnitPrice.ToString("C0"), "×-" + result.QuantityText, (result.TotalAmount * -1).ToString("C0"));
                    // Service hourly rows print their charge and its negation, then skip both the
                    // current total and the extension estimate.
                    continue;
                }
                hourlyTotal += result.TotalAmount;

                // 延長時の追加額（延長60分=単価×人数／延長30分=その半額）
                if (result.SubId == 1)
                {
                    // Each row's extension is rounded on its own, half away from zero, before
                    // being summed; for example a ¥2,999 unit price for one person gives 1,499.5,
                    // which becomes ¥1,500 for 30 minutes and ¥2,999 for 60.
                    hourlyExtend30Total += (int)Math.Round(result.UnitPrice * 0.5m * result.PeopleCount, 0, MidpointRounding.AwayFromZero);
                    hourlyExtend60Total += (int)Math.Round(result.UnitPrice * 1.0m * result.PeopleCount, 0, MidpointRounding.AwayFromZero);
                }
            }

            // 現在料金＝明細＋時間料金（＋サービス料）
            int preServiceCurrent = nonHourlyTotal + hourlyTotal;
            // The fee switch, percentage and exclusion flag are read once and shared by the
            // current figure and both projections; with the fee off the percentage stays 0.
            bool useServiceFee = DataAccess.SelectOne("SELECT USE FROM M_SHOP_SETTING WHERE ID = 93", "").ToInt32().Equals(1);
            int servicePricePercent = useServiceFee
                ? DataAccess.SelectOne("SELECT PRICE FROM M_SYSTEM_FEE WHERE FEE_TYPE_ID = 93 AND FEE_SUB_ID = 1", "").ToInt32()
                : 0;
            bool excludeHourly = DataAccess.SelectOne("SELECT CONDITIONS FROM M_SHOP_SETTING WHERE ID = 94", "").ToInt32().Equals(1);

            // Shared by both extension projections: adds the extra hourly amount to the current
            // pre-fee sum and, when the fee is on, recomputes the fee on the new base with the
            // same truncation as the current fee.
            int CalcProjectedTotal(int extraHourly)
            {
                var tempTotal = preServiceCurrent + extraHourly;
                if (!useServiceFee) return tempTotal;

                // With hourly exclusion on, the base is nonHourlyTotal alone, so the fee stays put
                // and a projection grows by exactly the extra hourly amount. Otherwise the extra
                // amount is charged the percentage too; for example at 10%, a ¥20,000 base plus
                // ¥9,000 raises the fee from ¥2,000 to ¥2,900.
                var serviceBase = excludeHourly ? Math.Max(0, nonHourlyTotal) : Math.Max(0, tempTotal);
                var serviceFeeAmount = (int)(serviceBase * (1 + servicePricePercent / 100.0)) - serviceBase;
                return tempTotal + serviceFeeAmount;
            }

            // Uses the same base rule and truncation as CalcProjectedTotal with zero extra, so the
            // current figure equals that projection and the printed increases come only from the
            // extension.
            int serviceFeeAmountNow = 0;
            if (useServiceFee)
            {
                var feeBase = excludeHourly ? Math.Max(0, nonHourlyTotal) : Math.Max(0, preServiceCurrent);
                serviceFeeAmountNow = (int)(feeBase * (1 + servicePricePercent / 100.0)) - feeBase;
                printer.AddDetailItem("サービス提供料", feeBase.ToString("C0"), $"×{servicePricePercent}%", serviceFeeAmountNow.ToString("C0"));
            }

            // Matches the fee line just printed: the pre-fee sum plus the current fee.
            int currentDisplayTotal = preServiceCurrent + serviceFeeAmountNow;

            int projectedPlus30 = CalcProjectedTotal(hourlyExtend30Total);
            int projectedPlus60 = CalcProjectedTotal(hourlyExtend60Total);

            printer.AddKeyValue("現在のお見積り", currentDisplayTotal.ToString("C0"), 9.5f, 11.5f, bold: true, keyWidthRatio: 0.54f, marginBefore: 1.4f, marginAfter: 1.4f, border: ReceiptDirectPrinter.RuleStyle.Thin, afterBorder: ReceiptDirectPrinter.RuleStyle.Double);

            printer.AddText("▼ ご延長時の目安金額", 8.5f, bold: true, align: ReceiptDirectPrinter.TextAlign.Left, marginBefore: 1.2f, marginAfter: 0.4f);
            printer.AddKeyValue("30分延長した場合", projectedPlus30.ToString("C0"), 9f, 11f, bold: true, keyWidthRatio: 0.56f, marginBefore: 0.6f, marginAfter: 0.3f, border: ReceiptDirectPrinter.RuleStyle.Dashed);
            // The increase is projection minus current figure; the fee-included note appears only
            // when the fee is on and hourly amounts are in its base, the one case where the
            // increase contains fee.
            printer.AddText($"  (延長 +{projectedPlus30 - currentDisplayTotal:C0}{(useServiceFee && !excludeHourly ? " ｻｰﾋﾞｽ料込" : "")})", 7.5f, align: ReceiptDirectPrinter.TextAlign.Right, marginBefore: 0.1f, marginAfter: 0.5f);

            printer.AddKeyValue("60分延長した場合", projectedPlus60.ToString("C0"), 9f, 11f, bold: true, keyWidthRatio: 0.56f, marginBefore: 0.6f, marginAfter: 0.3f, border: ReceiptDirectPrinter.RuleStyle.Dashed);
            printer.AddText($"  (延長 +{projectedPlus60 - currentDisplayTotal:C0}{(useServiceFee && !excludeHourly ? " ｻｰﾋﾞｽ料込" : "")})", 7.5f, align: ReceiptDirectPrinter.TextAlign.Right, marginBefore: 0.1f, marginAfter: 0.8f, after: ReceiptDirectPrinter.RuleStyle.Thin);

            printer.AddText("※延長中の追加ご注文は別途となります", fontSize: 7.5f, bold: false, align: ReceiptDirectPrinter.TextAlign.Center, marginBefore: 0.6f, marginAfter: 0.4f);

            printer.AddCutFeed();
            return printer;
        }

        /// <summary>
        /// お時間のご案内の出力
        /// </summary>
        /// <param name="invoiceno"></param>
        /// <param name="stage">出力ファイル名に付ける段階番号</param>
        public static void CreateTimeGuideSlip(string invoiceno, int stage, DateTime? nowOverride = null)
        {
            // Failures are only logged; unlike the purchase slip and receipt, no message box is
            // shown. The stage number only varies the temp PNG name, keeping several stages of one
            // invoice apart.
            try
            {
                // The empty database name makes BuildTimeGuideSlip read from the current
                // transaction database.
                using (var printer = BuildTimeGuideSlip(invoiceno, nowOverride, ""))
                {
                    var exportPath = Path.Combine(Path.GetTempPath(), $"timeguide_{invoiceno}_s{stage}.png");
                    printer.PrintOrPreview("お時間のご案内_" + invoiceno, exportPath);
                }
            }
            catch (Exception ex)
            {
                AppLogger.Error("お時間のご案内印刷に失敗しました (INVOICE_ID=" + invoiceno + ", STAGE=" + stage + ")", ex);
            }
        }

        /// <summary>
        /// Each share is total ÷ count rounded by Math.Round's default to-even rule, and the
        /// remainder is what the shares miss, negative when rounding went up. For example ¥10,000
        /// for 3 gives ¥3,333 and ¥1 left, ¥10,000 for 6 gives ¥1,667 and −¥2, and ¥10,001 for 2
        /// gives 5000.5 rounded to ¥5,000, leaving ¥1.
        /// </summary>
        private static void AddSplitBlock(ReceiptDirectPrinter printer, string headerText, int totalAmount, int splitCount)
        {
            var each = Math.Round(totalAmount / (decimal)splitCount, 0);
            var remainder = totalAmount - (each * splitCount);

            printer.AddText(headerText, 8.5f, bold: true, align: ReceiptDirectPrinter.TextAlign.Left, marginBefore: 1.0f, marginAfter: 0.4f, before: ReceiptDirectPrinter.RuleStyle.Dashed);
            printer.AddKeyValue("一人あたり", each.ToString("C0"), 8.5f, 9f, bold: false, keyWidthRatio: 0.48f, marginBefore: 0.3f, marginAfter: 0.3f);
            // The remainder line prints only when the shares do not add up exactly; a negative
            // remainder prints as a negative currency amount.
            if (remainder != 0)
            {
                printer.AddKeyValue("端数", remainder.ToString("C0"), 8.5f, 8.5f, bold: false, keyWidthRatio: 0.48f, marginBefore: 0.2f, marginAfter: 0.5f);
            }
        }

        /// <summary>
        /// お見積り票の出力
        /// ReceiptDirectPrinter 直接印刷方式（プレビュー後に通常印刷ダイアログで印刷）
        /// </summary>
        /// <param name="invoiceno"></param>
        public static void CreateEstimate(string invoiceno)
        {
            // No PNG path is passed, so the one-argument PrintOrPreview is used; errors are logged
            // and shown as for the purchase slip.
            try
            {
                using (var printer = BuildEstimate(invoiceno))
                {
                    printer.PrintOrPreview("お見積り票_" + invoiceno);
                }
            }
            catch (Exception ex)
            {
                AppLogger.Error("お見積り票の印刷に失敗しました (INVOICE_ID=" + invoiceno + ")", ex);
                ObtaFen.Net.Forms.FormMessageBox.Show("お見積り票の出力に失敗しました。" + "\n" + ex.Message, System.Windows.Forms.MessageBoxIcon.Error);
            }
        }

        /// <summary>
        /// 売上票の直接印刷ドキュメントを組み立て
        /// 営業日の日付と現金・カード等・未収金・合計を出力する。
        /// </summary>
        public static ReceiptDirectPrinter BuildSalesSlip()
        {
            // Reads one aggregate row for CommonProperties.CurrentDate; each figure falls back to
            // 0 when the view has no row for that date, so the slip still prints with zeros.
            var printer = new ReceiptDirectPrinter();

            printer.AddTitle("売 上 票", 13.0f);
            var param = new List<SQLiteParameter>{DataAccess.CreateParameter("@TARGET_DATE", CommonProperties.CurrentDate)};
            DataTable dtORDER = DataAccess.Select("SELECT * FROM V_DAILY_TOTALLING WHERE ID = @TARGET_DATE", param, CommonProperties.CurrentDatabase);

            printer.AddText(CommonProperties.CurrentDate.ToDateString(), 10f, bold: true, align: ReceiptDirectPrinter.TextAlign.Center, marginBefore: 1.2f, marginAfter: 0.6f);
            printer.AddText("出力：" + DateTime.Now.ToString("yyyy/MM/dd HH:mm"), fontSize: 8.5f, bold: false, align: ReceiptDirectPrinter.TextAlign.Left, marginBefore: 0.3f, marginAfter: 0.8f, after: ReceiptDirectPrinter.RuleStyle.Thin);

            var cash = dtORDER.Rows.Count > 0 ? dtORDER.Rows[0]["CASH_TOTAL"].ToString().ToInt32() : 0;
            var card = dtORDER.Rows.Count > 0 ? dtORDER.Rows[0]["CARD_TOTAL"].ToString().ToInt32() : 0;
            var uncollected = dtORDER.Rows.Count > 0 ? dtORDER.Rows[0]["UNCOLLECTED_TOTAL"].ToString().ToInt32() : 0;
            var total = dtORDER.Rows.Count > 0 ? dtORDER.Rows[0]["TOTAL"].ToString().ToInt32() : 0;

            printer.AddKeyValue("現金", cash.ToString("C0"), 9.5f, 9.5f, bold: true, keyWidthRatio: 0.38f, marginBefore: 1.2f, marginAfter: 1.2f, border: ReceiptDirectPrinter.RuleStyle.None, afterBorder: ReceiptDirectPrinter.RuleStyle.Dotted);
            printer.AddKeyValue("カード等", card.ToString("C0"), 9.5f, 9.5f, bold: true, keyWidthRatio: 0.38f, marginBefore: 1.2f, marginAfter: 1.2f, border: ReceiptDirectPrinter.RuleStyle.None, afterBorder: ReceiptDirectPrinter.RuleStyle.Dotted);
            printer.AddKeyValue("未収金", uncollected.ToString("C0"), 9.5f, 9.5f, bold: true, keyWidthRatio: 0.38f, marginBefore: 1.2f, marginAfter: 1.2f, border: ReceiptDirectPrinter.RuleStyle.None, afterBorder: ReceiptDirectPrinter.RuleStyle.Thin);
            // TOTAL comes from the view as stored; it is not summed from the three lines above.
            printer.AddKeyValue("合 計", total.ToString("C0"), 11f, 12.5f, bold: true, keyWidthRatio: 0.36f, border: ReceiptDirectPrinter.RuleStyle.None, afterBorder: ReceiptDirectPrinter.RuleStyle.Double, marginBefore: 1.8f, marginAfter: 1.8f);

            printer.AddCutFeed();
            return printer;
        }

        /// <summary>
        /// 売上票の出力（直接印刷）
        /// </summary>
        public static void CreateSalesSlip()
        {
            // Failures are logged only; nothing is shown to the user.
            try
            {
                using (var printer = BuildSalesSlip())
                {
                    printer.PrintOrPreview("売上票_" + CommonProperties.CurrentDate);
                }
            }
            catch (Exception ex)
            {
                AppLogger.Error("売上票の印刷に失敗しました", ex);
            }
        }

        /// <summary>
        /// 領収書（宛名あり）の直接印刷ドキュメントを組み立て
        /// 日付／領収No／宛名（個人または会社）／金額／税額／但し書き／店舗情報を出力する。
        /// </summary>
        /// <param name="invoiceno"></param>
        /// <param name="Address"></param>
        /// <param name="IsAmountNone"></param>
        public static ReceiptDirectPrinter BuildReceipt(string invoiceno, FormAccounting.mode Address, bool IsAmountNone = false, string txDbName = "")
        {
            // Builds a receipt from the invoice header and the tax rate in force today: Address
            // chooses which stored name heads it, and IsAmountNone leaves the amount area blank.
            var printer = new ReceiptDirectPrinter();

            printer.AddTitle("領 収 書", 13.5f);

            var param_order = new List<SQLiteParameter>{DataAccess.CreateParameter("@INVOICE_ID", invoiceno)};
            DataTable dtORDER = DataAccess.Select("SELECT * FROM T_INVOICE WHERE INVOICE_ID = @INVOICE_ID", param_order, string.IsNullOrEmpty(txDbName) ? CommonProperties.CurrentDatabase : txDbName);
            // The rate lookup compares dates as yyyy-MM-dd strings; a null END_DATE is replaced by
            // a far-future date, so a rate row with no end date stays open-ended.
            var param_tax = new List<SQLiteParameter>{DataAccess.CreateParameter("@TODAY", DateTime.Today.ToString("yyyy-MM-dd"))};
            DataTable dtTAX = DataAccess.Select("SELECT * FROM M_TAX_RATE WHERE strftime('%Y-%m-%d', @TODAY) BETWEEN strftime('%Y-%m-%d', START_DATE) AND ifnull(strftime('%Y-%m-%d', END_DATE), strftime('%Y-%m-%d', '9999-12-31'))", param_tax, "");

            // The printed date is CommonProperties.CurrentDate, while the tax rate lookup above
            // uses DateTime.Today.
            printer.AddText(CommonProperties.CurrentDate.ToDateString(), 8.5f, bold: true, align: ReceiptDirectPrinter.TextAlign.Left, marginBefore: 1.0f, marginAfter: 0.3f);
            printer.AddText("領収No." + invoiceno, 9f, bold: true, align: ReceiptDirectPrinter.TextAlign.Right, marginBefore: 0.2f, marginAfter: 1.2f);

            string TEXT_ADDRESS = string.Empty;
            if (dtORDER.Rows.Count > 0)
            {
                var id = dtORDER.Rows[0]["CUSTOMER_ID"].ToString().ToInt32();
                // Customer ID 1, a missing invoice, or an Address other than Private or Company
                // leaves the addressee blank; the key then becomes a single space so the line with
                // 様 and its rule still print.
                if (!id.Equals(1))
                {
                    switch (Address)
                    {
                        case FormAccounting.mode.Private:
                            TEXT_ADDRESS = dtORDER.Rows[0]["CUSTOMER_NAME"].ToString().Trim();
                            break;
                        case FormAccounting.mode.Company:
                            TEXT_ADDRESS = dtORDER.Rows[0]["CUSTOMER_COMPANY"].ToString().Trim();
                            break;
                    }
                }
            }
            printer.AddKeyValue(string.IsNullOrEmpty(TEXT_ADDRESS) ? " " : TEXT_ADDRESS, "様", 11f, 10f, bold: true, keyWidthRatio: 0.85f, marginBefore: 1.2f, marginAfter: 1.2f, afterBorder: ReceiptDirectPrinter.RuleStyle.Thin);

            printer.AddSpacer(1.2f);

            // 金額／税区分
            if (!IsAmountNone && dtORDER.Rows.Count > 0)
            {
                var amount = dtORDER.Rows[0]["TOTAL_AMOUNT"].ToString().ToInt32();
                printer.AddText(amount.ToString("C0") + " -", 13.5f, bold: true, align: ReceiptDirectPrinter.TextAlign.Center, marginBefore: 1.8f, marginAfter: 1.8f, before: ReceiptDirectPrinter.RuleStyle.Thin, after: ReceiptDirectPrinter.RuleStyle.Double);

                // A missing rate falls back to 10%. Tax is backed out of the tax-inclusive amount:
                // net = amount ÷ (1 + rate), rounded half away from zero, and tax is the rest; for
                // example ¥11,000 at 10% gives ¥10,000 and ¥1,000, and ¥1,001 gives ¥910 and ¥91.
                double dblTax = (dtTAX.Rows.Count > 0 ? dtTAX.Rows[0]["RATE"].ToString().ToInt32() : 10) / 100.0 + 1.0;
                int _work = (int)Math.Round(amount / dblTax, MidpointRounding.AwayFromZero);
                int _tax = amount - _work;

                printer.AddKeyValue("税抜金額", _work.ToString("C0"), 8.5f, 9f, bold: false, keyWidthRatio: 0.45f, marginBefore: 0.8f, marginAfter: 0.4f);
                printer.AddKeyValue("消費税等", _tax.ToString("C0"), 8.5f, 9f, bold: false, keyWidthRatio: 0.45f, marginBefore: 0.3f, marginAfter: 1.0f, afterBorder: ReceiptDirectPrinter.RuleStyle.Dashed);
            }
            else
            {
                // With the amount suppressed or no invoice row, a blank box framed by the same
                // rules, extra space and a dashed rule stand where the amount and tax lines would
                // go, keeping the rest of the layout in place.
                printer.AddText(" ", 13.5f, bold: true, align: ReceiptDirectPrinter.TextAlign.Center, marginBefore: 2.2f, marginAfter: 2.2f, before: ReceiptDirectPrinter.RuleStyle.Thin, after: ReceiptDirectPrinter.RuleStyle.Double);
                printer.AddSpacer(2.5f);
                printer.AddRule(ReceiptDirectPrinter.RuleStyle.Dashed, 0.6f, 0.6f);
            }

            // 但し書き（SEAT_TYPE が 2・3 なら「お品代として」、それ以外は「ご飲食代として」）
            int _TYPE_FOOD = dtORDER.Rows.Count > 0 ? dtORDER.Rows[0]["SEAT_TYPE"].ToString().ToInt32() : 0;
            var text = _TYPE_FOOD == 2 || _TYPE_FOOD == 3 ? "お品代として" : "ご飲食代として";
            printer.AddText("（但し", 8.5f, align: ReceiptDirectPrinter.TextAlign.Left, marginBefore: 0.8f, marginAfter: 0.2f);
            printer.AddText(text, 9.5f, bold: true, align: ReceiptDirectPrinter.TextAlign.Center, marginBefore: 0.3f, marginAfter: 0.3f);
            printer.AddText("正に領収致しました）", 8.5f, align: ReceiptDirectPrinter.TextAlign.Right, marginBefore: 0.2f, marginAfter: 1.0f, after: ReceiptDirectPrinter.RuleStyle.Thin);

            // フッター SHOP情報（領収書は店舗名・TEL・住所＋登録番号。Instagram QRは持たない）
            AppendShopFooter(printer, includeInvoiceNo: true, includeInstagramQr: false);

            printer.AddRule(ReceiptDirectPrinter.RuleStyle.Dashed, 0.8f, 0.8f);
            printer.AddText("印刷面を内側に折って保管下さい", 7.5f, align: ReceiptDirectPrinter.TextAlign.Center, marginBefore: 0.4f, marginAfter: 0.6f);

            printer.AddCutFeed();
            return printer;
        }

        /// <summary>
        /// 領収書の出力
        /// ReceiptDirectPrinter 直接印刷方式（店舗情報を同ドキュメント上に集約）
        /// </summary>
        /// <param name="invoiceno"></param>
        /// <param name="Address"></param>
        /// <param name="IsAmountNone"></param>
        public static void CreateReceipt(string invoiceno, FormAccounting.mode Address, bool IsAmountNone = false, string txDbName = "")
        {
            try
            {
                using (var printer = BuildReceipt(invoiceno, Address, IsAmountNone, txDbName))
                {
                    var exportPath = Path.Combine(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.DesktopDirectory), "領収書"), "領収書_" + invoiceno + ".png");
                    printer.PrintOrPreview("領収書_" + invoiceno, exportPath);
                }
            }
            catch (Exception ex)
            {
                AppLogger.Error("領収書の印刷に失敗しました (INVOICE_ID=" + invoiceno + ")", ex);
                ObtaFen.Net.Forms.FormMessageBox.Show("領収書の出力に失敗しました。" + "\n" + ex.Message, System.Windows.Forms.MessageBoxIcon.Error);
            }
        }

        /// <summary>
        /// キャスト向けバック明細票の直接印刷ドキュメントを組み立てます（ReceiptDirectPrinter方式）
        /// </summary>
        public static ReceiptDirectPrinter BuildCastBackSlip(string periodLabel, string castName, int honShimeiCount, int jonaiCount, int dohanCount, int nominationBack, int drinkSales, int drinkBack, int bottleSales, int bottleBack, int totalBack)
        {
            // Prints only what the caller passes in, with no database access; totalBack is printed
            // as given, not summed from the subtotals, so the caller has to keep it consistent
            // with them.
            var printer = new ReceiptDirectPrinter();

            printer.AddTitle("バック明細票", 12.5f);
            printer.AddText(castName + " 様", 11f, bold: true, align: ReceiptDirectPrinter.TextAlign.Center, marginBefore: 1.0f, marginAfter: 0.5f);
            printer.AddText("対象：" + periodLabel, fontSize: 8.5f, bold: false, align: ReceiptDirectPrinter.TextAlign.Left, marginBefore: 0.4f, marginAfter: 0.2f);
            printer.AddText("出力：" + DateTime.Now.ToString("yyyy/MM/dd HH:mm"), fontSize: 8f, bold: false, align: ReceiptDirectPrinter.TextAlign.Left, marginBefore: 0.1f, marginAfter: 0.8f, after: ReceiptDirectPrinter.RuleStyle.Thin);

            // 指名実績
            printer.AddText("■ 指名実績", 8.5f, bold: true, align: ReceiptDirectPrinter.TextAlign.Left, marginBefore: 0.8f, marginAfter: 0.3f);
            printer.AddKeyValue("本指名", $"{honShimeiCount}本", 8.5f, 8.5f, bold: false, keyWidthRatio: 0.5f, marginBefore: 0.3f, marginAfter: 0.3f);
            printer.AddKeyValue("場内指名", $"{jonaiCount}本", 8.5f, 8.5f, bold: false, keyWidthRatio: 0.5f, marginBefore: 0.3f, marginAfter: 0.3f);
            printer.AddKeyValue("同伴", $"{dohanCount}本", 8.5f, 8.5f, bold: false, keyWidthRatio: 0.5f, marginBefore: 0.3f, marginAfter: 0.3f);
            printer.AddKeyValue("指名バック小計", nominationBack.ToString("C0"), 9f, 9.5f, bold: true, keyWidthRatio: 0.52f, marginBefore: 0.6f, marginAfter: 0.8f, afterBorder: ReceiptDirectPrinter.RuleStyle.Dotted);

            // ドリンク／ボトル実績
            printer.AddText("■ ドリンク／ボトル実績", 8.5f, bold: true, align: ReceiptDirectPrinter.TextAlign.Left, marginBefore: 0.8f, marginAfter: 0.3f);
            printer.AddKeyValue("ドリンク売上", drinkSales.ToString("C0"), 8.5f, 8.5f, false, false, 0.52f, 0.3f, 0.2f, ReceiptDirectPrinter.RuleStyle.None, ReceiptDirectPrinter.RuleStyle.None);
            printer.AddKeyValue("ドリンクバック", drinkBack.ToString("C0"), 9f, 9.5f, bold: true, keyWidthRatio: 0.52f, marginBefore: 0.2f, marginAfter: 0.6f, afterBorder: ReceiptDirectPrinter.RuleStyle.Dotted);
            printer.AddKeyValue("ボトル売上", bottleSales.ToString("C0"), 8.5f, 8.5f, false, false, 0.52f, 0.5f, 0.2f, ReceiptDirectPrinter.RuleStyle.None, ReceiptDirectPrinter.RuleStyle.None);
            printer.AddKeyValue("ボトルバック", bottleBack.ToString("C0"), 9f, 9.5f, bold: true, keyWidthRatio: 0.52f, marginBefore: 0.2f, marginAfter: 0.8f);

            // 合計
            printer.AddKeyValue("バック合計", totalBack.ToString("C0"), 10.5f, 12f, bold: true, keyWidthRatio: 0.45f, marginBefore: 1.5f, marginAfter: 1.5f, border: ReceiptDirectPrinter.RuleStyle.Thin, afterBorder: ReceiptDirectPrinter.RuleStyle.Double);

            printer.AddCutFeed();
            return printer;
        }

        /// <summary>
        /// キャスト向けバック明細票の出力
        /// ReceiptDirectPrinter 直接印刷方式（プレビュー後に通常印刷ダイアログで印刷）
        /// </summary>
        public static void CreateCastBackSlip(string periodLabel, string castName, int honShimeiCount, int jonaiCount, int dohanCount, int nominationBack, int drinkSales, int drinkBack, int bottleSales, int bottleBack, int totalBack)
        {
            try
            {
                using (var printer = BuildCastBackSlip(periodLabel, castName, honShimeiCount, jonaiCount, dohanCount, nominationBack, drinkSales, drinkBack, bottleSales, bottleBack, totalBack))
                {
                    // The document title joins cast name and period exactly as given; failures
                    // below are logged only.
                    printer.PrintOrPreview("バック明細_" + castName + "_" + periodLabel);
                }
            }
            catch (Exception ex)
            {
                AppLogger.Error("バック明細票の印刷に失敗しました (CAST=" + castName + ")", ex);
            }
        }

        /// <summary>
        /// 店舗情報フッター（屋号＋電話＋住所＋登録番号／Instagram QR）を ReceiptDirectPrinter 上に描画
        /// 領収書・お買上票で共用する
        /// </summary>
        private static void AppendShopFooter(ReceiptDirectPrinter printer, bool includeInvoiceNo, bool includeInstagramQr)
        {
            // Only the first M_SHOP row is used for name, phone and registration number; with no
            // row those lines are skipped, but address lines and the QR can still print.
            var dt = DataAccess.Select("SELECT * FROM M_SHOP", "");

            string invoiceNo = string.Empty;
            if (dt.Rows.Count > 0)
            {
                printer.AddText(dt.Rows[0]["NAME"].ToString(), 9f, bold: true, align: ReceiptDirectPrinter.TextAlign.Left, marginBefore: 1.0f, marginAfter: 0.3f);
                printer.AddText("TEL：" + dt.Rows[0]["TEL"].ToString(), 8.5f, bold: true, align: ReceiptDirectPrinter.TextAlign.Left, marginBefore: 0.2f, marginAfter: 0.3f);
                // The registration number is read only when asked for and only if the INVOICE
                // column exists, so a shop table without that column still works.
                if (includeInvoiceNo && dt.Columns.Contains("INVOICE"))
                    invoiceNo = dt.Rows[0]["INVOICE"].ToString().Trim();
            }

            // Address lines print in ADDR_ID order, one per row, and blank ones are skipped.
            var dtAddr = DataAccess.Select("SELECT * FROM M_SHOP_ADDR ORDER BY ADDR_ID", "");
            for (int i = 0; i < dtAddr.Rows.Count; i++)
            {
                var text = dtAddr.Rows[i]["ADDR_TEXT"].ToString().Trim();
                if (string.IsNullOrEmpty(text)) continue;
                printer.AddText(text, 8f, bold: true, align: ReceiptDirectPrinter.TextAlign.Left, marginBefore: 0.2f, marginAfter: 0.2f);
            }

            if (includeInvoiceNo && !string.IsNullOrEmpty(invoiceNo))
                printer.AddText("登録番号：" + invoiceNo, 8f, bold: true, align: ReceiptDirectPrinter.TextAlign.Left, marginBefore: 0.4f, marginAfter: 0.4f);

            // The SNS row is checked with Exists and then read again with SelectOne; an empty
            // value still skips the QR.
            if (includeInstagramQr && DataAccess.Exists("SELECT SNS_TEXT FROM M_SHOP_SNS WHERE SNS_TYPE = 2", ""))
            {
                var instaURL = DataAccess.SelectOne("SELECT SNS_TEXT FROM M_SHOP_SNS WHERE SNS_TYPE = 2", "");
                if (!string.IsNullOrEmpty(instaURL))
                {
                    // QR errors are logged and swallowed, so a bad stored link drops only the QR
                    // and its caption, never the rest of the footer.
                    try
                    {
                        var qrCode = QrCodeGenerator.ForInstagram(instaURL, 150, 150);
                        if (qrCode != null)
                        {
                            // The Instagram caption prints only when a bitmap came back.
                            printer.AddCenteredImage(qrCode, 26.0f, 1.5f, 0.8f);
                            printer.AddText("Instagram", 8f, bold: true, align: ReceiptDirectPrinter.TextAlign.Center, marginBefore: 0.2f, marginAfter: 0.4f);
                        }
                    }
                    catch (Exception ex)
                    {
                        AppLogger.Error("Instagram QR生成に失敗しました", ex);
                    }
                }
            }
        }

        // ===================== 系列店ヘルプ QR チケット（直接印刷ドキュメント） =====================

        /// <summary>
        /// 応援スタッフ引継QRチケットの直接印刷ドキュメントを組み立てます。
        /// 所属元・源氏名・バック条件とQRコードを印字する。
        /// </summary>
        public static ReceiptDirectPrinter BuildHelperStaffQrTicket(StaffQrPayload payload, string qrText)
        {
            // A null payload throws here; CreateHelperStaffQrTicket catches that and returns
            // false.
            if (payload == null) throw new ArgumentNullException(nameof(payload));
            // A blank qrText is replaced by encoding the payload, so the printed fields and the QR
            // share one source; a non-blank qrText is printed as given, whatever the fields say.
            var encoded = string.IsNullOrWhiteSpace(qrText) ? GroupSyncManager.EncodeStaffQr(payload) : qrText;

            var printer = new ReceiptDirectPrinter();
            printer.AddTitle("応援スタッフ引継票", 11.5f);
            printer.AddText("【系列店ヘルプ 1秒登録QR】", 8.5f, bold: true, align: ReceiptDirectPrinter.TextAlign.Center, marginBefore: 0.4f, marginAfter: 1.0f, after: ReceiptDirectPrinter.RuleStyle.Thin);

            // 所属元・源氏名・バック条件
            printer.AddKeyValue("所属元店舗", string.IsNullOrWhiteSpace(payload.HomeShopName) ? payload.SourceShopId : payload.HomeShopName, 8.5f, 9f, bold: true, keyWidthRatio: 0.45f, marginBefore: 0.8f, marginAfter: 0.4f);
            // The home-shop line just above falls back to SourceShopId when HomeShopName is blank;
            // the stage name prints as stored, even when empty.
            printer.AddKeyValue("源氏名", payload.StageName, 8.5f, 10.5f, bold: true, keyWidthRatio: 0.45f, marginBefore: 0.4f, marginAfter: 0.6f);
            printer.AddRule(ReceiptDirectPrinter.RuleStyle.Dashed, 0.4f, 0.4f);
            // Amounts use N0 with a literal 円 instead of C0, so no currency symbol is added; rates
            // print as stored with a percent sign.
            printer.AddKeyValue("本指名 / 場内", $"{payload.NominationBack:N0}円 / {payload.JonaiBack:N0}円", 8.0f, 8.0f, bold: false, keyWidthRatio: 0.45f, marginBefore: 0.3f, marginAfter: 0.2f);
            printer.AddKeyValue("同伴バック", $"{payload.DohanBack:N0}円", 8.0f, 8.0f, bold: false, keyWidthRatio: 0.45f, marginBefore: 0.2f, marginAfter: 0.2f);
            printer.AddKeyValue("ドリンク還元", $"{payload.DrinkBackRate}% / 定額{payload.DrinkBackAmount:N0}円", 8.0f, 8.0f, bold: false, keyWidthRatio: 0.45f, marginBefore: 0.2f, marginAfter: 0.2f);
            printer.AddKeyValue("ボトル還元", $"{payload.BottleBackRate}% / 定額{payload.BottleBackAmount:N0}円", 8.0f, 8.0f, bold: false, keyWidthRatio: 0.45f, marginBefore: 0.2f, marginAfter: 0.6f);
            printer.AddRule(ReceiptDirectPrinter.RuleStyle.Thin, 0.3f, 0.8f);

            // QRコード本体
            var qr = GroupSyncManager.RenderQrBitmap(encoded, 360);
            // The QR carries exactly the encoded string chosen above; what the receiving till
            // reads is that string, not the printed fields.
            printer.AddCenteredImage(qr, 34.0f, marginBefore: 1.2f, marginAfter: 1.2f);

            printer.AddText("受入先POS『従業員メンテナンス』の", 7.8f, bold: false, align: ReceiptDirectPrinter.TextAlign.Center, marginBefore: 0.4f, marginAfter: 0.1f);
            printer.AddText("「応援QR読込」でスキャンしてください", 7.8f, bold: true, align: ReceiptDirectPrinter.TextAlign.Center, marginBefore: 0.1f, marginAfter: 0.6f);
            printer.AddText("※本名・TEL等の個人情報は非含有", 7.5f, bold: false, align: ReceiptDirectPrinter.TextAlign.Center, marginBefore: 0.2f, marginAfter: 0.4f);

            // A blank IssuedAt falls back to the print time as yyyy-MM-dd HH:mm; otherwise the
            // payload's string prints unchanged.
            var issuedAt = string.IsNullOrWhiteSpace(payload.IssuedAt) ? DateTime.Now.ToString("yyyy-MM-dd HH:mm") : payload.IssuedAt;
            printer.AddText("発行日時：" + issuedAt, 7.5f, bold: false, align: ReceiptDirectPrinter.TextAlign.Center, marginBefore: 0.2f, marginAfter: 0.6f);

            printer.AddCutFeed();
            return printer;
        }

        /// <summary>
        /// 応援スタッフ引継QRチケットの出力（プレビュー→印刷ダイアログ）。
        /// 戻り値は「印刷が完了したか／プレビューを閉じただけか」。
        /// </summary>
        public static bool CreateHelperStaffQrTicket(StaffQrPayload payload, string qrText)
        {
            try
            {
                using (var printer = BuildHelperStaffQrTicket(payload, qrText))
                {
                    // Characters invalid in file names become underscores and a null stage name
                    // becomes staff, so any name gives a usable PNG name; the minute stamp keeps
                    // printings apart unless two fall in the same minute.
                    var fileSafeName = new string((payload.StageName ?? "staff").Select(c => Array.IndexOf(Path.GetInvalidFileNameChars(), c) >= 0 ? '_' : c).ToArray());
                    var exportPath = Path.Combine(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.DesktopDirectory), "応援QRチケット"), $"応援QR_{fileSafeName}_{DateTime.Now:yyyyMMdd_HHmm}.png");
                    // Returns PrintOrPreview's result directly; any exception, including a null
                    // payload, yields false instead.
                    return printer.PrintOrPreview("応援スタッフQR_" + payload.StageName, exportPath);
                }
            }
            catch (Exception ex)
            {
                AppLogger.Error("応援スタッフQR引継票の印刷に失敗しました", ex);
                return false;
            }
        }

        /// <summary>
        /// 出勤簿の出力（Excel Interop 依存を排除して NPOI で直接生成。
        /// PDF生成・自動起動は ExcelManager 経由）
        /// </summary>
        /// <param name="TargetDate"></param>
        /// <param name="StaffID"></param>
        public static void CreateAttendanceRecord(string TargetDate, string StaffID)
        {
            // The xlsx is written first and is what remains if later steps fail; then come PDF
            // conversion, the viewer launch only if the PDF exists, and the ExcelManager close. An
            // empty path or the test switch stops after the xlsx.
            string xlsxPath = CreateAttendanceRecordFile(TargetDate, StaffID);
            if (string.IsNullOrEmpty(xlsxPath) || SuppressLaunchForTest) return;

            try
            {
                ExcelManager.SaveAsPDF(xlsxPath, xlsxPath + ".pdf");
                if (File.Exists(xlsxPath + ".pdf"))
                {
                    new Process
                    {
                        StartInfo =
                        {
                            FileName = xlsxPath + ".pdf",
                            UseShellExecute = true,
                        }
                    }.Start();
                }
                // The forced close runs only after conversion and launch succeed; an exception
                // skips it.
                ExcelManager.ExcelProcessForceClose();
            }
            catch
            {
                // PDF出力／起動の失敗時はNPOI出力済みのxlsxが残るので、現場担当者が手動で開いて印刷できる
            }
        }

        /// <summary>
        /// 出勤簿（xlsx）をデスクトップの「出勤簿」フォルダに生成し、生成したファイルのパスを返す（PDF化と印刷は呼び出し側に任せる）。
        /// PDF化せずxlsxだけが必要な場合は [Print.CreateAttendanceRecord] ではなくこちらを直接使うこと。
        /// </summary>
        public static string CreateAttendanceRecordFile(string TargetDate, string StaffID)
        {
            // 対象月の決定（yyyyMM想定。先頭6桁を採用）
            string digits = new string((TargetDate ?? string.Empty).Where(char.IsDigit).ToArray());
            // TargetDate is reduced to its digits, so separators in yyyy/MM or yyyy-MM-dd are
            // ignored and only the first six digits count; a null value or fewer than six digits
            // falls back to the current month.
            if (digits.Length < 6)
            {
                var t = DateTime.Today;
                digits = t.ToString("yyyyMM");
            }
            string ym = digits.Substring(0, 6);
            // int.Parse always succeeds here because all six characters are digits, but a month
            // outside 1 to 12 makes DateTime.DaysInMonth throw.
            int year = int.Parse(ym.Substring(0, 4));
            int month = int.Parse(ym.Substring(4, 2));
            int daysInMonth = DateTime.DaysInMonth(year, month);

            // 勤怠月ファイル（月単位）から日別レコードを取得
            string attendanceDbFile = ym + ".db";
            // Attendance rows live in a per-month database file named after yyyyMM, while staff
            // and shift data come from the master database.
            string masterDb = CommonProperties.MasterDatabase;
            int staffId = StaffID.ToInt32();
            string staffName = string.Empty;
            string realName = string.Empty;
            int staffType = 0;
            string homeShopName = string.Empty;
            try
            {
                // The staff lookup, including the column migration, sits in a catch-all: any
                // failure leaves the name fields empty and the type 0, so the sheet is still
                // produced as for a home-shop staff member.
                ItemMasterMigration.EnsureStaffBackColumns(masterDb);
                var sdt = DataAccess.Select(
                    "SELECT NAME, IFNULL(REAL_NAME, '') AS REAL_NAME, IFNULL(STAFF_TYPE, 0) AS STAFF_TYPE, IFNULL(HOME_SHOP_NAME, '') AS HOME_SHOP_NAME FROM M_STAFF WHERE ID = @ID LIMIT 1",
                    new List<SQLiteParameter> { DataAccess.CreateParameter("@ID", staffId) }, masterDb);
                if (sdt.Rows.Count > 0)
                {
                    staffName = sdt.Rows[0]["NAME"].ToString();
                    realName = sdt.Rows[0]["REAL_NAME"].ToString();
                    staffType = sdt.Rows[0]["STAFF_TYPE"].ToString().ToInt32();
                    homeShopName = sdt.Rows[0]["HOME_SHOP_NAME"].ToString();
                }
            }
            catch { }

            var recordMap = new Dictionary<string, DataRow>(StringComparer.Ordinal);
            // With no monthly file, recordMap stays empty and every day prints as unrecorded. DATE
            // is matched as a yyyyMMdd string range, and the dictionary key must use the same
            // format as the per-day key built below.
            if (System.IO.File.Exists(Functions.GetDatabaseFilePath(attendanceDbFile)))
            {
                var recordQuery = "SELECT * FROM T_ATTENDANCE_RECORD WHERE STAFF_ID = @STAFF_ID AND DATE BETWEEN @START_DATE AND @END_DATE ORDER BY DATE";
                var recordParams = new List<SQLiteParameter>
                {
                    DataAccess.CreateParameter("@STAFF_ID", staffId),
                    DataAccess.CreateParameter("@START_DATE", $"{ym}01"),
                    DataAccess.CreateParameter("@END_DATE", $"{ym}{daysInMonth:00}"),
                };
                var dt = DataAccess.Select(recordQuery, recordParams, attendanceDbFile);
                foreach (DataRow recRow in dt.Rows)
                {
                    string dKey = recRow["DATE"]?.ToString() ?? string.Empty;
                    // A later row with the same DATE replaces an earlier one, so each day shows
                    // one record; the first STAFF_NAME found is used only when the master lookup
                    // gave no name.
                    if (!string.IsNullOrEmpty(dKey)) recordMap[dKey] = recRow;
                    if (string.IsNullOrEmpty(staffName)) staffName = recRow["STAFF_NAME"]?.ToString() ?? string.Empty;
                }
            }

            // Last fallback so the name cell and file name are never blank: an unknown staff ID 42
            // becomes ID_42.
            if (string.IsNullOrEmpty(staffName)) staffName = $"ID_{staffId}";

            // 月次シフト時間
            var shiftMap = new Dictionary<int, ShiftTimeEntry>();
            string shopCloseTime = DataAccess.SelectOne("SELECT CLOSE_TIME FROM M_SHOP ORDER BY ID LIMIT 1", masterDb);
            try
            {
                // Shift lookup failures are swallowed like the staff lookup; an empty shiftMap
                // leaves every day's schedule as —, and a repeated DAY keeps the last row.
                ItemMasterMigration.EnsureShiftTable(masterDb);
                var shiftQuery = "SELECT DAY, SHIFT_TEXT, IFNULL(START_TIME, '') AS START_TIME, IFNULL(END_TIME, '') AS END_TIME FROM M_SHIFT WHERE YM = @YM AND STAFF_ID = @STAFF_ID";
                var shiftParams = new List<SQLiteParameter>
                {
                    DataAccess.CreateParameter("@YM", ym),
                    DataAccess.CreateParameter("@STAFF_ID", staffId),
                };
                var sdt = DataAccess.Select(shiftQuery, shiftParams, masterDb);
                foreach (DataRow sr in sdt.Rows)
                {
                    int day = sr["DAY"].ToString().ToInt32();
                    shiftMap[day] = new ShiftTimeEntry
                    {
                        Day = day,
                        StaffId = staffId,
                        ShiftText = sr["SHIFT_TEXT"].ToString(),
                        StartTime = sr["START_TIME"].ToString(),
                        EndTime = sr["END_TIME"].ToString()
                    };
                }
            }
            catch { }

            string shopName = GroupSyncManager.GetCurrentShopName(masterDb);
            // STAFF_TYPE 1 marks a helper from another shop; the label names the home shop when
            // known, and the same type tints the info cells and fills the last cell of the total
            // row.
            string sourceLabel = staffType == 1 ? (string.IsNullOrWhiteSpace(homeShopName) ? "応援（ヘルプ）" : "応援（" + homeShopName + "）") : "自店所属";

            // 出力先ディレクトリ作成
            string baseDir = string.IsNullOrWhiteSpace(CustomAttendanceDirForTest)
                ? Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.DesktopDirectory), "出勤簿")
                : CustomAttendanceDirForTest;
            // The folder is created on demand; the test override replaces the desktop path
            // entirely.
            if (!Directory.Exists(baseDir)) Directory.CreateDirectory(baseDir);

            // ファイル名は「出勤簿_{対象年月}_{源氏名}.xlsx」
            var safeStaffName = new string(staffName.Select(c => Array.IndexOf(Path.GetInvalidFileNameChars(), c) >= 0 ? '_' : c).ToArray());
            // The name depends only on month and sanitised staff name, so regenerating the same
            // staff and month overwrites the earlier file through SaveWorkbook.
            string outPath = Path.Combine(baseDir, "出勤簿_" + ym + "_" + safeStaffName + ".xlsx");

            // NPOIで出勤簿を生成（A4縦1枚に収める）
            var wb = new XSSFWorkbook();
            // The layout uses fixed zero-based rows: title 0, meta 1, staff info 2, summary labels
            // 4 and values 5, column header 7, one row per day from 8, then the monthly total, a
            // blank row and the two seal rows; rows 3 and 6 stay empty.
            var sheet = wb.CreateSheet("出勤簿");

            // フォント（メイリオ）
            var fontTitle = wb.CreateFont();
            fontTitle.FontName = "メイリオ"; fontTitle.FontHeightInPoints = 15; fontTitle.IsBold = true; fontTitle.Color = IndexedColors.White.Index;
            var fontMeta = wb.CreateFont();
            fontMeta.FontName = "メイリオ"; fontMeta.FontHeightInPoints = 9.5; fontMeta.Color = IndexedColors.Grey80Percent.Index;
            var fontLabel = wb.CreateFont();
            fontLabel.FontName = "メイリオ"; fontLabel.FontHeightInPoints = 9.5; fontLabel.IsBold = true; fontLabel.Color = IndexedColors.DarkBlue.Index;
            var fontInfo = wb.CreateFont();
            fontInfo.FontName = "メイリオ"; fontInfo.FontHeightInPoints = 10; fontInfo.IsBold = true;
            var fontHeader = wb.CreateFont();
            fontHeader.FontName = "メイリオ"; fontHeader.FontHeightInPoints = 9.5; fontHeader.IsBold = true; fontHeader.Color = IndexedColors.White.Index;
            var fontCell = wb.CreateFont();
            fontCell.FontName = "メイリオ"; fontCell.FontHeightInPoints = 9;
            var fontFooterLabel = wb.CreateFont();
            fontFooterLabel.FontName = "メイリオ"; fontFooterLabel.FontHeightInPoints = 9.5; fontFooterLabel.IsBold = true;
            var fontFooterValue = wb.CreateFont();
            fontFooterValue.FontName = "メイリオ"; fontFooterValue.FontHeightInPoints = 12; fontFooterValue.IsBold = true; fontFooterValue.Color = IndexedColors.DarkBlue.Index;
            var fontWarn = wb.CreateFont();
            fontWarn.FontName = "メイリオ"; fontWarn.FontHeightInPoints = 9; fontWarn.IsBold = true; fontWarn.Color = IndexedColors.DarkRed.Index;

            // The two-decimal format is registered once, and its ID styles both the daily hours
            // column and the monthly total hours cell.
            short dataFormatId = wb.CreateDataFormat().GetFormat("0.00");

            // スタイル
            var sTitle = StyleOf(wb, fontTitle, IndexedColors.DarkBlue.Index, HorizontalAlignment.Center, border: BorderStyle.None);
            var sMeta = StyleOf(wb, fontMeta, IndexedColors.PaleBlue.Index, HorizontalAlignment.Left, border: BorderStyle.Thin);
            var sLabel = StyleOf(wb, fontLabel, IndexedColors.Grey25Percent.Index, HorizontalAlignment.Center, border: BorderStyle.Thin);
            // Helper staff (type 1) get a tinted background on their info values; everyone else
            // gets white.
            var sInfo = StyleOf(wb, fontInfo, staffType == 1 ? IndexedColors.Lavender.Index : IndexedColors.White.Index, HorizontalAlignment.Left, border: BorderStyle.Thin);
            var sFooterLabel = StyleOf(wb, fontLabel, IndexedColors.PaleBlue.Index, HorizontalAlignment.Center, border: BorderStyle.Thin);
            var sFooterValue = StyleOf(wb, fontFooterValue, IndexedColors.LightYellow.Index, HorizontalAlignment.Center, border: BorderStyle.Thin);
            var sFooterAccent = StyleOf(wb, fontHeader, IndexedColors.DarkBlue.Index, HorizontalAlignment.Center, border: BorderStyle.Thin);
            var sFooterTotal = StyleOf(wb, fontFooterLabel, IndexedColors.LightCornflowerBlue.Index, HorizontalAlignment.Center, border: BorderStyle.Thin);
            var sFooterTotalNumber = StyleOf(wb, fontFooterLabel, IndexedColors.LightCornflowerBlue.Index, HorizontalAlignment.Right, dataFormatId, BorderStyle.Thin);

            // タイトル行・メタ情報行（それぞれ8列を結合）
            var r1 = sheet.CreateRow(0);
            r1.HeightInPoints = 32;
            for (int c = 0; c < 8; c++)
            {
                var cell = r1.CreateCell(c);
                cell.CellStyle = sTitle;
                // Only the first cell gets the text; all eight get the style so the merged span is
                // filled and bordered evenly.
                if (c == 0) cell.SetCellValue($"出\u3000勤\u3000簿\u3000（{year}年{month:00}月度）");
            }
            sheet.AddMergedRegion(new CellRangeAddress(0, 0, 0, 7));

            var r2 = sheet.CreateRow(1);
            r2.HeightInPoints = 20;
            for (int c = 0; c < 8; c++)
            {
                var cell = r2.CreateCell(c);
                cell.CellStyle = sMeta;
                if (c == 0) cell.SetCellValue($"店舗：{shopName}\u3000／\u3000対象月：{year}年{month:00}月\u3000／\u3000出力日時：{DateTime.Now:yyyy/MM/dd HH:mm}");
            }
            sheet.AddMergedRegion(new CellRangeAddress(1, 1, 0, 7));

            // スタッフ情報（ラベル＋値の8列）
            var rInfo = sheet.CreateRow(2);
            rInfo.HeightInPoints = 24;

            rInfo.CreateCell(0).SetCellValue("従業員ID");
            rInfo.GetCell(0).CellStyle = sLabel;
            // The staff ID is written as text, while hours are written as numbers.
            rInfo.CreateCell(1).SetCellValue(staffId.ToString());
            rInfo.GetCell(1).CellStyle = StyleOf(wb, fontInfo, IndexedColors.White.Index, HorizontalAlignment.Center, border: BorderStyle.Thin);

            rInfo.CreateCell(2).SetCellValue("源氏名");
            rInfo.GetCell(2).CellStyle = sLabel;
            rInfo.CreateCell(3).SetCellValue(staffName);
            rInfo.GetCell(3).CellStyle = sInfo;

            rInfo.CreateCell(4).SetCellValue("本名");
            rInfo.GetCell(4).CellStyle = sLabel;
            rInfo.CreateCell(5).SetCellValue(string.IsNullOrWhiteSpace(realName) ? "—" : realName);
            rInfo.GetCell(5).CellStyle = sInfo;

            rInfo.CreateCell(6).SetCellValue("所属区分");
            rInfo.GetCell(6).CellStyle = sLabel;
            rInfo.CreateCell(7).SetCellValue(sourceLabel);
            rInfo.GetCell(7).CellStyle = sInfo;

            // 集計値
            int workDays = 0;
            // These totals grow during the day loop and are written to the summary rows
            // afterwards, which is why those rows sit above the table yet are created later.
            double totalHours = 0;
            double scheduledHours = 0;
            int dohanCount = 0;
            int mismatchCount = 0;

            // ヘッダー
            string[] weekJa = { "日", "月", "火", "水", "木", "金", "土" };
            // The header row's eight columns match the eight widths set near the end of this
            // method.
            int headerRow = 7;
            var rHeader = sheet.CreateRow(headerRow);
            rHeader.HeightInPoints = 22;
            string[] cols = { "日付", "曜日", "シフト予定", "出勤打刻", "退勤打刻", "実働(h)", "勤怠区分", "備考・確認" };
            for (int c = 0; c < cols.Length; c++)
            {
                var cell = rHeader.CreateCell(c);
                cell.SetCellValue(cols[c]);
                cell.CellStyle = sFooterAccent;
            }

            int r = headerRow + 1;
            // One row per calendar day, with or without shift or record, so a month always has 28
            // to 31 rows.
            for (int d = 1; d <= daysInMonth; d++)
            {
                var date = new DateTime(year, month, d);
                string key = date.ToString("yyyyMMdd");
                // DayOfWeek counts from 0 for Sunday, matching weekJa's order, so it indexes the
                // array directly.
                string w = weekJa[(int)date.DayOfWeek];
                bool isSat = date.DayOfWeek == DayOfWeek.Saturday;
                bool isSun = date.DayOfWeek == DayOfWeek.Sunday;

                // 当日のシフト予定
                shiftMap.TryGetValue(d, out var shiftEntry);

                // 勤怠日次レコード
                recordMap.TryGetValue(key, out var rec);

                // Schedule text goes by priority: day off, then start and end times, then free
                // shift text, else —; only the start–end case adds scheduled hours.
                string scheduledCell = "—";
                double dayScheduledHours = 0d;
                if (shiftEntry != null)
                {
                    if (shiftEntry.IsOff)
                    {
                        scheduledCell = "公休";
                    }
                    else if (!string.IsNullOrWhiteSpace(shiftEntry.StartTime) && !string.IsNullOrWhiteSpace(shiftEntry.EndTime))
                    {
                        scheduledCell = (shiftEntry.IsDohan ? "★同伴 " : "") + shiftEntry.StartTime + "〜" + shiftEntry.EndTime;
                        // Hours are taken as 月間シフト表 takes them: an end earlier than the start
                        // runs past midnight (20:00 to 02:00 gives 6 hours), and LAST ends at the
                        // shop's closing time.
                        dayScheduledHours = shiftEntry.CalcHours(shopCloseTime);
                        scheduledHours += dayScheduledHours;
                    }
                    else if (!string.IsNullOrWhiteSpace(shiftEntry.ShiftText))
                    {
                        scheduledCell = shiftEntry.ShiftText;
                    }
                }

                string inCell = string.Empty;
                string outCell = string.Empty;
                double dayHours = 0;
                // A day off with no entry punch keeps 公休 in the attendance column; any entry punch
                // overwrites it.
                string attendanceCell = (shiftEntry != null && shiftEntry.IsOff) ? "公休" : "—";
                string noteCell = string.Empty;
                bool missingExit = false;

                if (rec != null)
                {
                    string enterDateTime = rec["ENTER_DATETIME"]?.ToString() ?? string.Empty;
                    string exitDateTime = rec["EXIT_DATETIME"]?.ToString() ?? string.Empty;
                    string enterTimeText = rec["ENTER_TIME"]?.ToString() ?? string.Empty;
                    string exitTimeText = rec["EXIT_TIME"]?.ToString() ?? string.Empty;
                    string totalText = rec["TOTAL"]?.ToString() ?? string.Empty;

                    // A punch exists when its datetime parses with the current culture or its time
                    // text is non-blank; the exit test follows the same rule.
                    bool hasEnter = DateTime.TryParse(enterDateTime, out var enterDt) || !string.IsNullOrWhiteSpace(enterTimeText);
                    bool hasExit = DateTime.TryParse(exitDateTime, out var exitDt) || !string.IsNullOrWhiteSpace(exitTimeText);

                    // 出勤打刻・退勤打刻の時刻。未入力の場合は「—」を表示する
                    if (DateTime.TryParse(enterDateTime, out enterDt)) inCell = enterDt.ToString("H:mm");
                    else if (!string.IsNullOrWhiteSpace(enterTimeText)) inCell = enterTimeText;

                    if (DateTime.TryParse(exitDateTime, out exitDt)) outCell = exitDt.ToString("H:mm");
                    else if (!string.IsNullOrWhiteSpace(exitTimeText)) outCell = exitTimeText;

                    // Only days with an entry punch add to workDays and hours; a record with only
                    // an exit punch shows its time but counts nothing.
                    if (hasEnter)
                    {
                        workDays++;

                        // 実働時間は T_ATTENDANCE_RECORD の TOTAL カラムを優先し、無ければ日時差から算出
                        if (!string.IsNullOrWhiteSpace(totalText) && totalText.Contains(":"))
                        {
                            // A TOTAL in H:mm form takes priority; for example 5:45 gives 5.75
                            // hours. A TOTAL without a colon falls through to the timestamp
                            // difference, but one with a colon that fails to parse leaves the day
                            // at 0 hours.
                            var tParts = totalText.Trim().Split(':');
                            if (tParts.Length >= 2
                                && int.TryParse(tParts[0], out var th)
                                && int.TryParse(tParts[1], out var tm))
                            {
                                dayHours = Math.Round(Math.Max(0d, th + (tm / 60.0)), 2);
                            }
                        }
                        else if (DateTime.TryParse(rec["ENTER_DATETIME"].ToString(), out var inWork)
                            && DateTime.TryParse(rec["EXIT_DATETIME"].ToString(), out var outWork)
                            && outWork > inWork)
                        {
                            // Falls back to exit minus entry only when both timestamps parse and
                            // exit is later, rounded to two decimals.
                            dayHours = Math.Round((outWork - inWork).TotalHours, 2);
                        }
                        // Each day is rounded before it is summed, and the month total is rounded
                        // again after the loop.
                        totalHours += dayHours;

                        // 同伴出勤判定（当日のシフトが同伴の場合）
                        if (shiftEntry != null && shiftEntry.IsDohan)
                        {
                            dohanCount++;
                            // A dohan shift raises the count only on days that also have an entry
                            // punch.
                            attendanceCell = "★同伴出勤";
                        }
                        else
                        {
                            attendanceCell = "通常出勤";
                        }

                        // 退勤打刻漏れ（過去日のみ）は勤怠区分と備考に出す
                        if (!hasExit && date < DateTime.Today)
                        {
                            // A missing exit is flagged only for days before today, so an open
                            // shift today is not counted; it overrides the attendance label and
                            // skips the lateness check.
                            missingExit = true;
                            mismatchCount++;
                            attendanceCell = "退勤未打刻";
                            noteCell = "退勤打刻漏れ確認";
                        }
                        else
                        {
                            // Lateness is noted only when the entry falls on the row's own date
                            // and more than 10 minutes after the scheduled start; for example a
                            // 20:00 start with entry at 20:11 is noted and 20:10 is not, and an
                            // entry after midnight is never noted.
                            if (shiftEntry != null && !shiftEntry.IsOff && ShiftTimeEntry.TryParseTimeOfDay(shiftEntry.StartTime, out var shiftStart)
                                && DateTime.TryParse(rec["ENTER_DATETIME"].ToString(), out var actualIn)
                                && actualIn.TimeOfDay > shiftStart.Add(TimeSpan.FromMinutes(10))
                                && actualIn.Date == date.Date)
                            {
                                noteCell = "予定時刻より遅刻";
                            }
                        }
                    }
                }

                // 行背景色
                short bg = isSun
                    ? IndexedColors.Rose.Index
                    : isSat
                        ? IndexedColors.PaleBlue.Index
                        : (d % 2 == 0 ? IndexedColors.Grey25Percent.Index : IndexedColors.White.Index);
                // Sunday, Saturday, then alternating shading by day number; a missing exit
                // overrides all of these.
                if (missingExit) bg = IndexedColors.LemonChiffon.Index;

                // Four new styles are made per day row because background and warning font vary by
                // row, so a 31-day month adds 124 styles.
                var cellBase = StyleOf(wb, fontCell, bg, HorizontalAlignment.Center, border: BorderStyle.Thin);
                var cellGeneral = StyleOf(wb, fontCell, bg, HorizontalAlignment.Left, border: BorderStyle.Thin);
                var cellNumber = StyleOf(wb, fontCell, bg, HorizontalAlignment.Right, dataFormatId, BorderStyle.Thin);
                var cellAttendanceText = StyleOf(wb, (missingExit ? fontWarn : fontCell), bg, HorizontalAlignment.Center, border: BorderStyle.Thin);

                var row = sheet.CreateRow(r++);
                row.HeightInPoints = 18.5f;

                row.CreateCell(0).SetCellValue(date.ToString("MM/dd"));
                row.GetCell(0).CellStyle = cellBase;
                row.CreateCell(1).SetCellValue(w);
                row.GetCell(1).CellStyle = cellBase;
                row.CreateCell(2).SetCellValue(scheduledCell);
                row.GetCell(2).CellStyle = cellBase;
                row.CreateCell(3).SetCellValue(string.IsNullOrEmpty(inCell) ? "—" : inCell);
                row.GetCell(3).CellStyle = cellBase;
                row.CreateCell(4).SetCellValue(string.IsNullOrEmpty(outCell) ? "—" : outCell);
                row.GetCell(4).CellStyle = cellBase;
                var hourCell = row.CreateCell(5);
                // Zero hours leave an empty string, so only worked days show a number in the
                // two-decimal format.
                if (dayHours > 0) hourCell.SetCellValue(dayHours); else hourCell.SetCellValue(string.Empty);
                hourCell.CellStyle = cellNumber;
                row.CreateCell(6).SetCellValue(attendanceCell);
                row.GetCell(6).CellStyle = cellAttendanceText;
                row.CreateCell(7).SetCellValue(noteCell);
                row.GetCell(7).CellStyle = cellGeneral;
            }

            // 集計値の丸め
            totalHours = Math.Round(totalHours, 2);
            scheduledHours = Math.Round(scheduledHours, 2);

            // 集計行はスタッフ情報ブロックの下（5・6行目）に置く
            int summaryRow = 4;
            int fixedHeightRow = 5;
            var rSum = sheet.CreateRow(summaryRow);
            rSum.HeightInPoints = 18;
            var rSumFixed = sheet.CreateRow(fixedHeightRow);
            rSumFixed.HeightInPoints = 24;

            string[] sumLabels = { "出勤日数", "実働時間合計", "シフト予定時間計", "同伴回数 / 打刻不備" };
            string[] sumValues =
            {
                $"{workDays} 日",
                $"{totalHours:0.00} h",
                $"{scheduledHours:0.00} h",
                $"{dohanCount} 回 / {mismatchCount} 件"
            };

            for (int i = 0; i < 4; i++)
            {
                // Each label and value spans two merged columns, so the four pairs cover columns 0
                // to 7 exactly.
                int leftCol = i * 2;
                int rightCol = leftCol + 1;
                rSum.CreateCell(leftCol).SetCellValue(sumLabels[i]);
                rSum.GetCell(leftCol).CellStyle = sFooterLabel;
                rSum.CreateCell(rightCol).CellStyle = sFooterLabel;
                sheet.AddMergedRegion(new CellRangeAddress(summaryRow, summaryRow, leftCol, rightCol));

                rSumFixed.CreateCell(leftCol).SetCellValue(sumValues[i]);
                rSumFixed.GetCell(leftCol).CellStyle = sFooterValue;
                rSumFixed.CreateCell(rightCol).CellStyle = sFooterValue;
                sheet.AddMergedRegion(new CellRangeAddress(fixedHeightRow, fixedHeightRow, leftCol, rightCol));
            }

            // 月間合計行
            var rTotal = sheet.CreateRow(r++);
            rTotal.HeightInPoints = 22;
            rTotal.CreateCell(0).SetCellValue("月間合計");
            rTotal.GetCell(0).CellStyle = sFooterTotal;
            rTotal.CreateCell(1).SetCellValue("");
            rTotal.GetCell(1).CellStyle = sFooterTotal;
            rTotal.CreateCell(2).SetCellValue($"予定 {scheduledHours:0.00}h");
            rTotal.GetCell(2).CellStyle = sFooterTotal;
            rTotal.CreateCell(3).SetCellValue($"出勤 {workDays}日");
            rTotal.GetCell(3).CellStyle = sFooterTotal;
            rTotal.CreateCell(4).SetCellValue($"同伴 {dohanCount}回");
            rTotal.GetCell(4).CellStyle = sFooterTotal;
            // Total hours go in as a number in the two-decimal format, unlike the text summaries
            // in rows 4 and 5.
            var totalCell = rTotal.CreateCell(5);
            totalCell.SetCellValue(totalHours);
            totalCell.CellStyle = sFooterTotalNumber;
            // Shows the number of missing-exit days, or a completion label when there are none.
            rTotal.CreateCell(6).SetCellValue(mismatchCount > 0 ? $"不備 {mismatchCount}件" : "正常完了");
            rTotal.GetCell(6).CellStyle = sFooterTotal;
            rTotal.CreateCell(7).SetCellValue(staffType == 1 ? "応援元：" + homeShopName : "");
            rTotal.GetCell(7).CellStyle = sFooterTotal;
            r++; // スペース
            var rSealHeadings = sheet.CreateRow(r++);
            rSealHeadings.HeightInPoints = 18;
            var rSealBoxes = sheet.CreateRow(r++);
            rSealBoxes.HeightInPoints = 34;

            // 確認印欄
            rSealHeadings.CreateCell(5).SetCellValue("本人確認印");
            // Seal headings sit in the last three columns; the 34-point row below holds the empty
            // boxes with the same borders.
            rSealHeadings.GetCell(5).CellStyle = sLabel;
            rSealHeadings.CreateCell(6).SetCellValue("店長確認印");
            rSealHeadings.GetCell(6).CellStyle = sLabel;
            rSealHeadings.CreateCell(7).SetCellValue("経理確認印");
            rSealHeadings.GetCell(7).CellStyle = sLabel;

            var signStyle = StyleOf(wb, fontCell, IndexedColors.White.Index, HorizontalAlignment.Center, border: BorderStyle.Thin);
            rSealBoxes.CreateCell(5).CellStyle = signStyle;
            rSealBoxes.CreateCell(6).CellStyle = signStyle;
            rSealBoxes.CreateCell(7).CellStyle = signStyle;

            // 列幅
            int[] dayColumnWidths = { 10, 7, 17, 11, 11, 11, 13, 22 };
            // Column widths are in 1/256 of a character, hence the ×256; for example 22 becomes
            // 5632 for the notes column.
            for (int i = 0; i < dayColumnWidths.Length; i++)
                sheet.SetColumnWidth(i, dayColumnWidths[i] * 256);

            // 印刷設定（A4 縦1枚に収める、余白0.35インチ）
            sheet.PrintSetup.Landscape = false;
            sheet.PrintSetup.PaperSize = 9; // A4（NPOI の PaperSize.A4 は SetPaperSize 用で 1 小さく、A3 になる）
            // FitToPage with width and height of 1 scales the whole sheet onto one A4 portrait
            // page when printed or converted; the margins are in inches.
            sheet.FitToPage = true;
            sheet.PrintSetup.FitWidth = 1;
            sheet.PrintSetup.FitHeight = 1;
            sheet.SetMargin(MarginType.LeftMargin, 0.35);
            sheet.SetMargin(MarginType.RightMargin, 0.35);
            sheet.SetMargin(MarginType.TopMargin, 0.35);
            sheet.SetMargin(MarginType.BottomMargin, 0.35);

            SaveWorkbook(wb, outPath);

            return outPath;
        }

        /// <summary>
        /// 分析帳票作成処理
        /// </summary>
        public static void CreateAnalysisForm()
        {
            // Fills last year's and this year's monthly sales and visitor counts into a template
            // read from the working directory, saves a copy on the desktop named for the current
            // month, and opens its PDF. Nothing here catches exceptions, so a missing template or
            // failed conversion reaches the caller.
            string folderPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.DesktopDirectory), "分析帳票");
            var templatePath = Path.Combine(Path.Combine(Directory.GetCurrentDirectory(), "90_テンプレート"), "分析帳票.xlsx");
            // The template is only read, with FileShare.ReadWrite so it opens even if another
            // process holds it; output always goes to a separate file.
            using (var fs = new FileStream(templatePath, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
            {
                using (IWorkbook wb = new XSSFWorkbook(fs))
                {
                    var ws = wb.GetSheet("月別売上管理表");
                    // In both sheets row 4 is last year and row 5 this year; months go to columns
                    // 3 to 14, January first.
                    SetCellString(ws, 4, 2, (DateTime.Today.Year - 1).ToString() + "年");
                    SetCellString(ws, 5, 2, (DateTime.Today.Year).ToString() + "年");
                    // T_INVOICE を月別に集計し、12か月分の行を1クエリで取得する
                    var param_order = new List<SQLiteParameter>
                    {
                        DataAccess.CreateParameter("@START", (((DateTime.Today.Year - 1) * 100) + 1)),
                        DataAccess.CreateParameter("@END", (((DateTime.Today.Year - 1) * 100) + 12)),
                    };
                    // The recursive CTE yields every yyyyMM integer from @START to @END, so months
                    // without invoices still return a row with 0 through the left join; yyyy01 to
                    // yyyy12 gives exactly 12 rows. Invoices are grouped by the first six
                    // characters of INVOICE_ID read as a number.
                    string strQuery = "SELECT BASE.YM, IFNULL(B.TOTAL, 0) AS TOTAL\n" +
                                      "FROM (\n" +
                                      "  WITH RECURSIVE CNT(YM) AS (VALUES(@START) UNION ALL SELECT YM + 1 FROM CNT WHERE YM < @END)\n" +
                                      "  SELECT YM FROM CNT\n" +
                                      ") AS BASE\n" +
                                      "LEFT OUTER JOIN (\n" +
                                      "  SELECT CAST(SUBSTR(INVOICE_ID, 1, 6) AS INTEGER) AS YM, SUM(TOTAL_AMOUNT) AS TOTAL\n" +
                                      "  FROM T_INVOICE\n" +
                                      "  GROUP BY SUBSTR(INVOICE_ID, 1, 6)\n" +
                                      ") AS B ON B.YM = BASE.YM";
                    DataTable dtORDER = DataAccess.Select(strQuery, param_order, CommonProperties.CurrentDatabase);
                    // Math.Min caps the writes at 12 columns even if the query returns more rows.
                    for (int i = 0; i < Math.Min(12, dtORDER.Rows.Count); i++)
                    {
                        SetCellInt(ws, 4, 3 + i, dtORDER.Rows[i]["TOTAL"].ToString().ToInt32());
                    }

                    param_order = new List<SQLiteParameter>
                    {
                        DataAccess.CreateParameter("@START", ((DateTime.Today.Year * 100) + 1)),
                        DataAccess.CreateParameter("@END", ((DateTime.Today.Year * 100) + 12)),
                    };
                    dtORDER = DataAccess.Select(strQuery, param_order, CommonProperties.CurrentDatabase);
                    for (int i = 0; i < Math.Min(12, dtORDER.Rows.Count); i++)
                    {
                        SetCellInt(ws, 5, 3 + i, dtORDER.Rows[i]["TOTAL"].ToString().ToInt32());
                    }

                    ws = wb.GetSheet("月別集客管理表");
                    SetCellString(ws, 4, 2, (DateTime.Today.Year - 1).ToString() + "年");
                    SetCellString(ws, 5, 2, (DateTime.Today.Year).ToString() + "年");
                    param_order = new List<SQLiteParameter>
                    {
                        DataAccess.CreateParameter("@START", (((DateTime.Today.Year - 1) * 100) + 1)),
                        DataAccess.CreateParameter("@END", (((DateTime.Today.Year - 1) * 100) + 12)),
                    };
                    // Same month grid, but summing PEOPLE_COUNT, so the visitor sheet counts
                    // guests instead of yen.
                    strQuery = "SELECT BASE.YM, IFNULL(B.TOTAL, 0) AS TOTAL\n" +
                               "FROM (\n" +
                               "  WITH RECURSIVE CNT(YM) AS (VALUES(@START) UNION ALL SELECT YM + 1 FROM CNT WHERE YM < @END)\n" +
                               "  SELECT YM FROM CNT\n" +
                               ") AS BASE\n" +
                               "LEFT OUTER JOIN (\n" +
                               "  SELECT CAST(SUBSTR(INVOICE_ID, 1, 6) AS INTEGER) AS YM, SUM(PEOPLE_COUNT) AS TOTAL\n" +
                               "  FROM T_INVOICE\n" +
                               "  GROUP BY SUBSTR(INVOICE_ID, 1, 6)\n" +
                               ") AS B ON B.YM = BASE.YM";
                    dtORDER = DataAccess.Select(strQuery, param_order, CommonProperties.CurrentDatabase);
                    for (int i = 0; i < Math.Min(12, dtORDER.Rows.Count); i++)
                    {
                        SetCellInt(ws, 4, 3 + i, dtORDER.Rows[i]["TOTAL"].ToString().ToInt32());
                    }

                    param_order = new List<SQLiteParameter>
                    {
                        DataAccess.CreateParameter("@START", ((DateTime.Today.Year * 100) + 1)),
                        DataAccess.CreateParameter("@END", ((DateTime.Today.Year * 100) + 12)),
                    };
                    dtORDER = DataAccess.Select(strQuery, param_order, CommonProperties.CurrentDatabase);
                    for (int i = 0; i < Math.Min(12, dtORDER.Rows.Count); i++)
                    {
                        SetCellInt(ws, 5, 3 + i, dtORDER.Rows[i]["TOTAL"].ToString().ToInt32());
                    }

                    if (!Directory.Exists(folderPath)) Directory.CreateDirectory(folderPath);
                    // From here folderPath holds the full file path, and the PDF step below
                    // depends on that; the month in the name means a second run in the same month
                    // overwrites that workbook.
                    folderPath = Path.Combine(folderPath, "分析帳票_" + DateTime.Today.ToString("yyyyMM") + ".xlsx");
                    SaveWorkbook(wb, folderPath);
                }
            }
            // PDFに出力して表示
            ExcelManager.SaveAsPDF(folderPath, folderPath + ".pdf");

            // With only FileName set, .NET Framework's default UseShellExecute of true opens the
            // PDF in the program associated with PDF files. Without Excel there is no PDF and
            // nothing opens (the xlsx stays on the desktop, as with the attendance PDF).
            if (File.Exists(folderPath + ".pdf"))
            {
                Process p = new Process();
                p.StartInfo.FileName = folderPath + ".pdf";
                p.StartInfo.Arguments = "/x";
                // The forced close comes after the launch; if conversion or launch throws, it is
                // skipped and the exception propagates.
                p.Start();
            }

            // エクセル終了
            ExcelManager.ExcelProcessForceClose();
        }

        // ------------------------------------------------------------------
        // NPOI 印刷用ヘルパー
        // ------------------------------------------------------------------

        /// <summary>
        /// スタイル生成（フォント・背景色・各種配置・枠線をまとめて指定）
        /// </summary>
        private static ICellStyle StyleOf(IWorkbook wb, IFont f, short bg, HorizontalAlignment align, short? fmt = null, BorderStyle border = BorderStyle.Thin)
        {
            // Every call makes a new style. A background equal to Automatic leaves the cell
            // unfilled, and any other colour index gets a solid fill; the same border goes on all
            // four sides, and the number format is set only when fmt has a value.
            var s = wb.CreateCellStyle();
            s.SetFont(f);
            if (bg != IndexedColors.Automatic.Index)
            {
                s.FillForegroundColor = bg;
                s.FillPattern = FillPattern.SolidForeground;
            }
            s.Alignment = align;
            s.VerticalAlignment = VerticalAlignment.Center;
            s.BorderTop = border;
            s.BorderBottom = border;
            s.BorderLeft = border;
            s.BorderRight = border;
            if (fmt.HasValue) s.DataFormat = fmt.Value;
            return s;
        }
    }
}
