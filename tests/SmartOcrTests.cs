// Smart OCR import: receipt/card parsing, photo analysis (Gemini stand-in, tesseract) and the
// Slack photo import against its stand-in.
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.Win32;
using ObtaFen.Net.Classes;
using StubServers;
using Xunit;

namespace ObtaFen.Net.Tests
{
    public class SmartOcrTests
    {
        /// <summary>Sets registry values under HKCU\Software\ObtaFen\data and removes them afterwards.</summary>
        private sealed class RegValues : IDisposable
        {
            private readonly string[] _names;
            public RegValues(params string[] nameValuePairs)
            {
                _names = nameValuePairs.Where((x, i) => i % 2 == 0).ToArray();
                for (int i = 0; i < nameValuePairs.Length; i += 2) Functions.SetRegistry(nameValuePairs[i], nameValuePairs[i + 1]);
            }
            /// <summary>
            /// Deletes the names it set plus the listed OCR and JAN values, so settings saved by
            /// SaveSettings during a test do not carry into other tests; a missing key or value is
            /// ignored.
            /// </summary>
            public void Dispose()
            {
                using (var rk = Registry.CurrentUser.OpenSubKey(@"Software\ObtaFen\data", true))
                    foreach (string n in _names.Concat(new[] { "OCR_GEMINI_KEY_ENC", "OCR_SLACK_TOKEN_ENC", "OCR_SLACK_CARD_CHANNEL", "OCR_SLACK_RECEIPT_CHANNEL", "JAN_YAHOO_CLIENT_ID_ENC", "JAN_LOOKUP_APP_ID_ENC" }))
                        rk?.DeleteValue(n, false);
            }
        }

        /// <summary>
        /// Renders text lines, and optionally a QR code, to a temporary JPEG the caller must
        /// delete.
        /// </summary>
        internal static string DrawImage(string[] lines, string qrText = null)
        {
            string path = Path.Combine(Path.GetTempPath(), "ocr-test-" + Guid.NewGuid().ToString("N") + ".jpg");
            // Height is 120 + 70 per line, plus 320 with a QR code; four lines without one give
            // 900 × 400.
            using (var bmp = new Bitmap(900, 120 + lines.Length * 70 + (qrText != null ? 320 : 0)))
            using (var g = Graphics.FromImage(bmp))
            using (var font = new Font("IPAGothic", 30))
            {
                g.Clear(Color.White);
                for (int i = 0; i < lines.Length; i++) g.DrawString(lines[i], font, Brushes.Black, 40, 40 + i * 70);
                if (qrText != null)
                    using (Bitmap qr = SmartOcrManager.GenerateQrBitmap(qrText, 280)) g.DrawImage(qr, 300, 60 + lines.Length * 70);
                bmp.Save(path, ImageFormat.Jpeg);
            }
            return path;
        }

        [Fact]
        public void ParseReceiptExpense_ReadsTheFieldsAndFallsBackToTheLargestYenAmount()
        {
            // The total line wins over the subtotal, so 1100 rather than 1000; without a
            // reduced-rate marker the rate is 10.
            var r = SmartOcrManager.ParseReceiptExpense("セブンイレブン新宿店\n2026年1月15日\n小計 ¥1,000\n合計 ¥1,100\n登録番号 T1234567890123\nクレジット");
            Assert.Equal(("2026/01/15", "セブンイレブン新宿店", 1100, "T1234567890123", 10, "クレジット"),
                (r.ExpenseDate, r.VendorName, r.Amount, r.InvoiceRegNo, r.TaxRate, r.PaymentMethod));

            // No total line: the largest yen amount; a Reiwa date; a reduced rate; category by keyword.
            var n = SmartOcrManager.ParseReceiptExpense("領収書\nカフェ・ドトール\nR8.2.3\nコーヒー ¥450\nサンド ６８０円\n※軽減税率対象");
            // Of ¥450 and the full-width ６８０円 the larger, 680, is taken; payment defaults to 現金,
            // and the reduced-rate marker gives 8.
            Assert.Equal(("2026/02/03", "カフェ・ドトール", 680, "", 8, "現金", "会議費"),
                (n.ExpenseDate, n.VendorName, n.Amount, n.InvoiceRegNo, n.TaxRate, n.PaymentMethod, n.AccountCategory));
        }

        [Fact]
        public void ParseBusinessCardOrLicense_ReadsVCardAndDriversLicence()
        {
            var c = SmartOcrManager.ParseBusinessCardOrLicense("BEGIN:VCARD\nFN:山田 太郎\nORG:株式会社サンプル\nTITLE:部長\nTEL;TYPE=CELL:+81 90-1234-5678\nEMAIL:t@example.test\nEND:VCARD");
            // The phone number loses its +81 prefix for a leading 0 and all separators, and TITLE
            // lands in Remarks.
            Assert.Equal(("山田 太郎", "株式会社サンプル", "09012345678", "t@example.test", "部長", false),
                (c.Name, c.Company, c.Tel, c.Mail, c.Remarks, c.IsDriversLicense));

            var l = SmartOcrManager.ParseBusinessCardOrLicense("運転免許証\n氏名 山田 花子 昭和55年 1月 2日生\n住所 東京都新宿区西新宿2-8-1\n交付 令和5年04月01日\n東京都公安委員会");
            // The era birthday is converted to a western yyyy/MM/dd date, and the address follows
            // the 住所 label.
            Assert.Equal((true, "山田 花子", "1980/01/02", "東京都新宿区西新宿2-8-1"), (l.IsDriversLicense, l.Name, l.Birthday, l.Address));
        }

        [Fact]
        public async Task AnalyzeReceiptImage_ReadsTheTextThroughGeminiOrTheLocalOcr()
        {
            string img = DrawImage(new[] { "ローソン渋谷店", "2026年3月4日", "合計 ¥2,200", "現金" });
            // A local Gemini API server on port 18694 that accepts the given key.
            var gemini = new GeminiStub(18694, "test-key");
            try
            {
                // Before the base URL and key are set, the receipt is read by the local tesseract
                // engine.
                var local = await SmartOcrManager.AnalyzeReceiptImageAsync(img);
                Assert.Equal(("ローカルOCR（tesseract）", "2026/03/04", 2200), (local.EngineUsed, local.ExpenseDate, local.Amount));

                // Start's address becomes GEMINI_API_BASE_URL, and with a saved key the next
                // analysis goes through Gemini instead.
                using (new RegValues("GEMINI_API_BASE_URL", gemini.Start()))
                {
                    SmartOcrManager.SaveSettings(new OcrIntegrationSettings { GeminiApiKey = "test-key" });
                    var ai = await SmartOcrManager.AnalyzeReceiptImageAsync(img);
                    Assert.Equal(("Gemini AI OCR", "ローソン渋谷店", 2200), (ai.EngineUsed, ai.VendorName, ai.Amount));
                }
            }
            finally { gemini.Stop(); File.Delete(img); }
        }

        [Fact]
        public async Task SlackImport_ListsPhotosDownloadsAndMarksThemImported()
        {
            // A channel folder holds one JPEG and one text file; only the image is expected in the
            // listing.
            string root = Path.Combine(Path.GetTempPath(), "slack-test-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(Path.Combine(root, "CREC"));
            File.WriteAllBytes(Path.Combine(root, "CREC", "r1.jpg"), new byte[] { 0xFF, 0xD8, 1, 2, 3 });
            File.WriteAllText(Path.Combine(root, "CREC", "note.txt"), "not a photo");
            // A local Slack API server on port 18693 that serves the channel folders under root
            // and accepts one token.
            var slack = new SlackApiStub(18693, root, "xoxb-test");
            try
            {
                using (new RegValues("SLACK_API_BASE_URL", slack.Start()))
                {
                    SmartOcrManager.SaveSettings(new OcrIntegrationSettings { SlackBotToken = "xoxb-test", SlackReceiptChannelId = "CREC" });

                    var list = await SmartOcrManager.FetchRecentSlackPhotosAsync(SmartOcrMode.ExpenseReceipt, 25);
                    var e = Assert.Single(list.Item1);
                    // A successful listing has an empty error text in Item2, and the photo is not
                    // yet marked.
                    Assert.Equal(("", "r1.jpg", false), (list.Item2, e.FileName, e.AlreadyImported));
                    Assert.Equal(new byte[] { 0xFF, 0xD8, 1, 2, 3 }, await SmartOcrManager.DownloadSlackImageBytesAsync(e.DownloadUrl));

                    // Marking the message imported makes the next listing report AlreadyImported.
                    await SmartOcrManager.MarkSlackMessageImportedAsync(e.ChannelId, e.MessageTs);
                    Assert.True((await SmartOcrManager.FetchRecentSlackPhotosAsync(SmartOcrMode.ExpenseReceipt, 25)).Item1.Single().AlreadyImported);

                    // With a rejected token, listing returns the API's invalid_auth error text and
                    // downloads return null.
                    SmartOcrManager.SaveSettings(new OcrIntegrationSettings { SlackBotToken = "xoxb-wrong", SlackReceiptChannelId = "CREC" });
                    Assert.Contains("invalid_auth", (await SmartOcrManager.FetchRecentSlackPhotosAsync(SmartOcrMode.ExpenseReceipt, 25)).Item2);
                    Assert.Null(await SmartOcrManager.DownloadSlackImageBytesAsync(e.DownloadUrl));
                }
            }
            finally { slack.Stop(); Directory.Delete(root, true); }
        }
    }
}
