/*
 * Lays out a receipt as an ordered list of elements measured and drawn in millimetres. It renders
 * that list to a white bitmap whose height is the sum of the element heights, then either sends
 * the bitmap to a resolved Windows printer or shows it in a modal preview window. Callers append
 * elements with the Add methods and then call PrintOrPreview, which asks GetReceiptPrinterName for
 * a target; an empty result or a print exception leads to a saved PNG plus the preview. Printer
 * resolution draws on the installed printer list, a saved setting, name hints and status flags
 * read through winspool. Bitmaps handed over with ownership are released by Dispose, so disposal
 * must come after rendering and printing.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.Drawing.Printing;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using Microsoft.Win32;

namespace ObtaFen.Net.Classes
{
    /// <summary>
    /// Holds receipt elements in _elements; every Add call appends one, and rendering walks them
    /// top to bottom in that order. Nothing removes elements, so printing the same instance twice
    /// reproduces the same receipt.
    /// </summary>
    public class ReceiptDirectPrinter : IDisposable
    {
        /// <summary>
        /// Font family for every text measurement and every text drawing below; both must use the
        /// same family, or heights summed before the canvas is allocated would not match what is
        /// drawn.
        /// </summary>
        public const string DefaultFontName = "Meiryo UI";

        /// <summary>紙送り（カット前に改行して切りすぎを防ぐ）。既定は15mm。</summary>
        public static float CutFeedMm = 15f;

        /// <summary>
        /// プレビュー用。true のときは内蔵プレビュー窓・Process.Start を抑止（誤検知テスト防止）。
        /// </summary>
        public static bool SuppressPreviewUiForTest { get; set; } = false;

        /// <summary>
        /// Bit in PRINTER_INFO_2.Attributes for a printer set to work offline. The three status
        /// bits below are tested together against PRINTER_INFO_2.Status, and any one of them being
        /// set makes IsPrinterOffline report offline.
        /// </summary>
        private const uint PRINTER_ATTRIBUTE_WORK_OFFLINE = 0x00000400;
        private const uint PRINTER_STATUS_ERROR = 0x00000002;
        private const uint PRINTER_STATUS_OFFLINE = 0x00000080;
        private const uint PRINTER_STATUS_NOT_AVAILABLE = 0x00001000;

        /// <summary>
        /// winspool imports used only by IsPrinterOffline: OpenPrinter yields a handle that must be
        /// released with ClosePrinter, and GetPrinter fills a caller-allocated buffer at the
        /// requested info level.
        /// </summary>
        [DllImport("winspool.drv", CharSet = CharSet.Unicode, SetLastError = true)]
        private static extern bool OpenPrinter(string pPrinterName, out IntPtr phPrinter, IntPtr pDefault);

        [DllImport("winspool.drv", SetLastError = true)]
        private static extern bool ClosePrinter(IntPtr hPrinter);

        [DllImport("winspool.drv", CharSet = CharSet.Unicode, SetLastError = true)]
        private static extern bool GetPrinter(IntPtr hPrinter, int Level, IntPtr pPrinter, int cbBuf, out int pcbNeeded);

        /// <summary>
        /// Mirrors the leading fields of PRINTER_INFO_2, in native order, up to Status, with string
        /// pointers kept as raw IntPtr. Marshal.PtrToStructure reads only this prefix of the buffer
        /// GetPrinter fills, which is enough because only Attributes and Status are inspected; the
        /// string pointers point into that same buffer and are invalid once it is freed.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
        private struct PRINTER_INFO_2_PARTIAL
        {
            public IntPtr pServerName;
            public IntPtr pPrinterName;
            public IntPtr pShareName;
            public IntPtr pPortName;
            public IntPtr pDriverName;
            public IntPtr pComment;
            public IntPtr pLocation;
            public IntPtr pDevMode;
            public IntPtr pSepFile;
            public IntPtr pPrintProcessor;
            public IntPtr pDatatype;
            public IntPtr pParameters;
            public IntPtr pSecurityDescriptor;
            public uint Attributes;
            public uint Priority;
            public uint DefaultPriority;
            public uint StartTime;
            public uint UntilTime;
            public uint Status;
        }

        /// <summary>
        /// プリンター（ネット切断・電源OFF）がオフラインかどうかを確認する。
        /// </summary>
        public static bool IsPrinterOffline(string printerName)
        {
            // A blank name counts as offline. When the printer cannot be opened, its info cannot
            // be read, or any exception occurs, the result is false, so an unreadable printer is
            // treated as online and only the print attempt itself will fail.
            if (string.IsNullOrWhiteSpace(printerName)) return true;

            IntPtr hPrinter = IntPtr.Zero;
            IntPtr pBuffer = IntPtr.Zero;
            try
            {
                if (!OpenPrinter(printerName, out hPrinter, IntPtr.Zero) || hPrinter == IntPtr.Zero)
                    return false;

                int bytesNeeded;
                // The first call, with a null buffer and zero size, only asks how many bytes level
                // 2 needs; its return value is ignored because GetPrinter reports failure in this
                // sizing case. A non-positive size means the query failed outright.
                GetPrinter(hPrinter, 2, IntPtr.Zero, 0, out bytesNeeded);
                if (bytesNeeded <= 0) return false;

                // The buffer gets exactly the reported size. It is freed in finally together with
                // the handle, on every exit path including the early returns.
                pBuffer = Marshal.AllocHGlobal(bytesNeeded);
                int bytesUsed;
                if (!GetPrinter(hPrinter, 2, pBuffer, bytesNeeded, out bytesUsed))
                    return false;

                var info = Marshal.PtrToStructure<PRINTER_INFO_2_PARTIAL>(pBuffer);
                // Example: Attributes with the work-offline bit set gives true even when Status is
                // 0; a Status carrying only the error bit also gives true.
                bool isWorkOffline = (info.Attributes & PRINTER_ATTRIBUTE_WORK_OFFLINE) != 0;
                bool isOfflineStatus = (info.Status & (PRINTER_STATUS_ERROR | PRINTER_STATUS_OFFLINE | PRINTER_STATUS_NOT_AVAILABLE)) != 0;

                return isWorkOffline || isOfflineStatus;
            }
            catch
            {
                return false;
            }
            finally
            {
                if (pBuffer != IntPtr.Zero) Marshal.FreeHGlobal(pBuffer);
                if (hPrinter != IntPtr.Zero) ClosePrinter(hPrinter);
            }
        }

        // サーマルプリンター印刷時の左余白 mm
        public static float LeftOffsetMm = 0.5f;

        // レシートの本文領域の幅 mm
        public static float PrintWidthMm = 47f;

        public enum RuleStyle
        {
            None,
            Thin,       // 0.25mm 実線
            Dashed,     // 4mm on, 3mm off
            Dotted,     // 1.5mm on, 2.5mm off 点線
            Double,     // 上下2本線
        }

        /// <summary>
        /// DrawFittedText maps these onto StringAlignment Near, Center and Far within the element's
        /// rectangle.
        /// </summary>
        public enum TextAlign
        {
            Left,
            Center,
            Right,
        }

        /// <summary>
        /// Contract for every element: MeasureMm returns its full vertical extent in millimetres
        /// for a given content width, and DrawMm paints inside that extent starting at yMm. DrawAll
        /// advances by MeasureMm, and the canvas height is the sum of the same measurements, so
        /// both methods must agree or content is clipped or overlaps.
        /// </summary>
        private abstract class ReceiptElement
        {
            public abstract float MeasureMm(Graphics g, float widthMm);
            public abstract void DrawMm(Graphics g, float xMm, float yMm, float widthMm);
        }

        /// <summary>
        /// Text block with optional padding and a rule above and below. The rules sit on the
        /// element's top and bottom edges and add no height.
        /// </summary>
        private class TextElement : ReceiptElement
        {
            public string Text;
            public float FontPt;
            public bool Bold;
            public TextAlign Align;
            public bool Wrap;
            public float PadTopMm;
            public float PadBottomMm;
            public RuleStyle TopRule;
            public RuleStyle BottomRule;

            public override float MeasureMm(Graphics g, float widthMm)
            {
                float textH = MeasureTextHeightMm(g, Text, FontPt, Bold, widthMm, Wrap);
                return PadTopMm + textH + PadBottomMm;
            }

            public override void DrawMm(Graphics g, float xMm, float yMm, float widthMm)
            {
                // Height is recomputed here rather than passed in, so the text rectangle gets
                // exactly MeasureMm's height minus the pads. The bottom rule lands on yMm + eh,
                // the boundary with the next element.
                float eh = MeasureMm(g, widthMm);
                if (TopRule != RuleStyle.None) DrawRule(g, TopRule, xMm, yMm, widthMm);

                float textH = eh - PadTopMm - PadBottomMm;
                var rect = new RectangleF(xMm, yMm + PadTopMm, widthMm, textH);
                DrawFittedText(g, Text, FontPt, Bold, Align, rect, Wrap);

                if (BottomRule != RuleStyle.None) DrawRule(g, BottomRule, xMm, yMm + eh, widthMm);
            }
        }

        /// <summary>
        /// Two-column row: the left text is left-aligned in LeftRatio of the width and the right
        /// text right-aligned in the rest, with the row as tall as the taller column. Example with
        /// AddKeyValue's default 0.45 and 47mm: left column 21.15mm, right column 25.85mm. Neither
        /// side wraps; DrawFittedText shrinks overlong text instead.
        /// </summary>
        private class KeyValueElement : ReceiptElement
        {
            public string LeftText;
            public string RightText;
            public float LeftPt;
            public float RightPt;
            public bool LeftBold;
            public bool RightBold;
            public float LeftRatio;   // 0.0 ~ 1.0（左カラムの幅割合）
            public float PadTopMm;
            public float PadBottomMm;
            public RuleStyle TopRule;
            public RuleStyle BottomRule;

            public override float MeasureMm(Graphics g, float widthMm)
            {
                float leftW = widthMm * LeftRatio;
                float rightW = widthMm * (1f - LeftRatio);
                float leftH = MeasureTextHeightMm(g, LeftText, LeftPt, LeftBold, leftW, false);
                float rightH = MeasureTextHeightMm(g, RightText, RightPt, RightBold, rightW, false);
                float textH = Math.Max(leftH, rightH);
                return PadTopMm + textH + PadBottomMm;
            }

            public override void DrawMm(Graphics g, float xMm, float yMm, float widthMm)
            {
                float eh = MeasureMm(g, widthMm);
                if (TopRule != RuleStyle.None) DrawRule(g, TopRule, xMm, yMm, widthMm);

                float textH = eh - PadTopMm - PadBottomMm;
                float leftW = widthMm * LeftRatio;
                // The right width is taken as the remainder, so the two columns always sum to
                // exactly widthMm.
                float rightW = widthMm - leftW;

                DrawFittedText(g, LeftText, LeftPt, LeftBold, TextAlign.Left,
                    new RectangleF(xMm, yMm + PadTopMm, leftW, textH), false);
                DrawFittedText(g, RightText, RightPt, RightBold, TextAlign.Right,
                    new RectangleF(xMm + leftW, yMm + PadTopMm, rightW, textH), false);

                if (BottomRule != RuleStyle.None) DrawRule(g, BottomRule, xMm, yMm + eh, widthMm);
            }
        }

        /// <summary>
        /// Item line: a bold name that may wrap across several lines, then one row of price,
        /// quantity and amount, then a dotted separator. The fixed gaps are 0.7mm above the name,
        /// 0.4mm between the two rows and 0.9mm below the value row.
        /// </summary>
        private class DetailItemElement : ReceiptElement
        {
            public string ItemName;
            public string PriceText;
            public string QtyText;
            public string AmountText;
            public float FontPt;

            public override float MeasureMm(Graphics g, float widthMm)
            {
                float h1 = MeasureTextHeightMm(g, ItemName, FontPt, true, widthMm, true);
                // The value row height is measured on a fixed sample string rather than the actual
                // texts, so every detail line with the same font size gets the same row height
                // whatever its values.
                float h2 = MeasureTextHeightMm(g, "¥0", FontPt, false, widthMm, false);
                return 0.7f + h1 + 0.4f + h2 + 0.9f;
            }

            public override void DrawMm(Graphics g, float xMm, float yMm, float widthMm)
            {
                float h1 = MeasureTextHeightMm(g, ItemName, FontPt, true, widthMm, true);
                float h2 = MeasureTextHeightMm(g, "¥0", FontPt, false, widthMm, false);
                float curY = yMm + 0.7f;

                // 1行目：品名（太字）
                DrawFittedText(g, ItemName, FontPt, true, TextAlign.Left,
                    new RectangleF(xMm, curY, widthMm, h1), true);
                curY += h1 + 0.4f;

                // 2行目：単価 × 数 = 小計（カラム幅分割）
                float prWm = 1.4f; // 単価と数量の間隔
                // Column split at 47mm width: price 15.51mm, a 1.4mm gap, quantity 10.81mm, and
                // amount takes the remaining 19.28mm, so the three columns plus the gap fill
                // widthMm exactly.
                float priceW = widthMm * 0.33f;
                float qtyW = widthMm * 0.23f;
                float amountW = widthMm - priceW - prWm - qtyW;

                DrawFittedText(g, PriceText, FontPt, false, TextAlign.Right,
                    new RectangleF(xMm, curY, priceW, h2), false);
                DrawFittedText(g, QtyText, FontPt, false, TextAlign.Center,
                    new RectangleF(xMm + priceW + prWm, curY, qtyW, h2), false);
                // The amount is the only bold value on the row. The dotted separator drawn after
                // it sits 0.7mm below the row, which is 0.2mm above the element's bottom edge
                // given the 0.9mm bottom gap counted in MeasureMm.
                DrawFittedText(g, AmountText, FontPt, true, TextAlign.Right,
                    new RectangleF(xMm + priceW + prWm + qtyW, curY, amountW, h2), false);

                // 区切り点線
                DrawRule(g, RuleStyle.Dotted, xMm, curY + h2 + 0.7f, widthMm);
            }
        }

        /// <summary>
        /// Standalone separator. Between its pads it reserves 0.4mm for a single line or 1.0mm for
        /// Double, and the line is centred 0.2mm below the top pad.
        /// </summary>
        private class RuleElement : ReceiptElement
        {
            public RuleStyle Style;
            public float PadTopMm;
            public float PadBottomMm;

            public override float MeasureMm(Graphics g, float widthMm)
            {
                return PadTopMm + (Style == RuleStyle.Double ? 1.0f : 0.4f) + PadBottomMm;
            }

            public override void DrawMm(Graphics g, float xMm, float yMm, float widthMm)
            {
                DrawRule(g, Style, xMm, yMm + PadTopMm + 0.2f, widthMm);
            }
        }

        /// <summary>
        /// Blank vertical space of HeightMm. The value is used as given, with no clamping, and
        /// nothing is drawn.
        /// </summary>
        private class SpacerElement : ReceiptElement
        {
            public float HeightMm;

            public override float MeasureMm(Graphics g, float widthMm)
            {
                return HeightMm;
            }

            public override void DrawMm(Graphics g, float xMm, float yMm, float widthMm)
            {
            }
        }

        /// <summary>
        /// Bitmap drawn horizontally centred in the content width. Its width is capped at the
        /// content width while its height stays HeightMm. Example: a 44mm barcode in 47mm of
        /// content starts 1.5mm in from xMm.
        /// </summary>
        private class ImageElement : ReceiptElement
        {
            public Bitmap Image;
            public float WidthMm;
            public float HeightMm;
            public float PadTopMm;
            public float PadBottomMm;

            public override float MeasureMm(Graphics g, float widthMm)
            {
                return PadTopMm + HeightMm + PadBottomMm;
            }

            public override void DrawMm(Graphics g, float xMm, float yMm, float widthMm)
            {
                if (Image == null) return;
                float iw = Math.Min(WidthMm, widthMm);
                float ih = HeightMm;
                float dx = xMm + (widthMm - iw) / 2f;
                float dy = yMm + PadTopMm;
                var old = g.InterpolationMode;
                // Nearest-neighbour sampling makes every scaled pixel a copy of a source pixel
                // instead of a blended grey. The previous mode is restored so later drawing on the
                // same Graphics is unaffected.
                g.InterpolationMode = InterpolationMode.NearestNeighbor;
                g.DrawImage(Image, dx, dy, iw, ih);
                g.InterpolationMode = old;
            }
        }

        /// <summary>
        /// Blank feed before the cut. A non-positive FeedMm measures as zero and draws nothing; a
        /// positive one reserves FeedMm and places a 0.35mm square whose bottom edge sits exactly
        /// at the end of the reserved space.
        /// </summary>
        private class FeedAnchorElement : ReceiptElement
        {
            public float FeedMm;

            public override float MeasureMm(Graphics g, float widthMm)
            {
                return Math.Max(0f, FeedMm);
            }

            public override void DrawMm(Graphics g, float xMm, float yMm, float widthMm)
            {
                if (FeedMm <= 0f) return;
                // 紙送り領域の末尾に小さな点を描画して空白を確保する
                g.FillRectangle(Brushes.Black, xMm, yMm + FeedMm - 0.35f, 0.35f, 0.35f);
            }
        }

        /// <summary>
        /// Receipt content in print order. MeasureTotalHeightMm and DrawAll both iterate it, so it
        /// must not change between sizing and drawing.
        /// </summary>
        private readonly List<ReceiptElement> _elements = new List<ReceiptElement>();

        /// <summary>
        /// Centred bold single-line heading framed by dashed rules, with 1.6mm padding on each side
        /// of the text. An overlong title shrinks rather than wraps. Null text is stored as null,
        /// which measures like a one-character line and draws nothing.
        /// </summary>
        public void AddTitle(string text, float fontPt = 13f)
        {
            _elements.Add(new TextElement
            {
                Text = text,
                FontPt = fontPt,
                Bold = true,
                Align = TextAlign.Center,
                Wrap = false,
                PadTopMm = 1.6f,
                PadBottomMm = 1.6f,
                TopRule = RuleStyle.Dashed,
                BottomRule = RuleStyle.Dashed,
            });
        }

        /// <summary>
        /// Null becomes an empty string, which still takes one line height plus the pads. Set wrap
        /// to break long text within the content width instead of shrinking it.
        /// </summary>
        public void AddText(string text, float fontPt = 8.5f, bool bold = false, TextAlign align = TextAlign.Left,
            float padTopMm = 0.5f, float padBottomMm = 0.5f, bool wrap = false, RuleStyle topRule = RuleStyle.None, RuleStyle bottomRule = RuleStyle.None,
            float? fontSize = null, float? marginBefore = null, float? marginAfter = null, float? padBefore = null, float? padAfter = null,
            RuleStyle? before = null, RuleStyle? after = null)
        {
            // 印字側（Print）が使う別名の引数を本来の引数へ寄せる
            fontPt = fontSize ?? fontPt;
            padTopMm = marginBefore ?? padBefore ?? padTopMm;
            padBottomMm = marginAfter ?? padAfter ?? padBottomMm;
            topRule = before ?? topRule;
            bottomRule = after ?? bottomRule;
            _elements.Add(new TextElement
            {
                Text = text ?? string.Empty,
                FontPt = fontPt,
                Bold = bold,
                Align = align,
                Wrap = wrap,
                PadTopMm = padTopMm,
                PadBottomMm = padBottomMm,
                TopRule = topRule,
                BottomRule = bottomRule,
            });
        }

        /// <summary>
        /// leftRatio is stored as given, with no range check. The right text defaults to bold.
        /// </summary>
        public void AddKeyValue(string leftText, string rightText,
            float leftPt = 9.0f, float rightPt = 9.0f, bool leftBold = false, bool rightBold = true,
            float leftRatio = 0.45f, float padTopMm = 0.8f, float padBottomMm = 0.8f, RuleStyle topRule = RuleStyle.None, RuleStyle bottomRule = RuleStyle.None,
            bool? bold = null, float? keyWidthRatio = null, float? labelRatio = null, float? marginBefore = null, float? marginAfter = null,
            float? padBefore = null, float? padAfter = null, RuleStyle? border = null, RuleStyle? afterBorder = null)
        {
            // 印字側（Print）が使う別名の引数を本来の引数へ寄せる（bold は左右とも）
            leftBold = bold ?? leftBold;
            rightBold = bold ?? rightBold;
            leftRatio = keyWidthRatio ?? labelRatio ?? leftRatio;
            padTopMm = marginBefore ?? padBefore ?? padTopMm;
            padBottomMm = marginAfter ?? padAfter ?? padBottomMm;
            topRule = border ?? topRule;
            bottomRule = afterBorder ?? bottomRule;
            _elements.Add(new KeyValueElement
            {
                LeftText = leftText ?? string.Empty,
                RightText = rightText ?? string.Empty,
                LeftPt = leftPt,
                RightPt = rightPt,
                LeftBold = leftBold,
                RightBold = rightBold,
                LeftRatio = leftRatio,
                PadTopMm = padTopMm,
                PadBottomMm = padBottomMm,
                TopRule = topRule,
                BottomRule = bottomRule,
            });
        }

        /// <summary>
        /// All four texts are stored exactly as the caller formatted them; null texts become empty,
        /// leaving those cells blank.
        /// </summary>
        public void AddDetailItem(string itemName, string priceText, string qtyText, string amountText, float fontPt = 8.5f)
        {
            _elements.Add(new DetailItemElement
            {
                ItemName = itemName ?? string.Empty,
                PriceText = priceText ?? string.Empty,
                QtyText = qtyText ?? string.Empty,
                AmountText = amountText ?? string.Empty,
                FontPt = fontPt,
            });
        }

        public void AddRule(RuleStyle style, float padTopMm = 0.6f, float padBottomMm = 0.6f, float? padBefore = null, float? padAfter = null)
        {
            padTopMm = padBefore ?? padTopMm;
            padBottomMm = padAfter ?? padBottomMm;
            _elements.Add(new RuleElement
            {
                Style = style,
                PadTopMm = padTopMm,
                PadBottomMm = padBottomMm,
            });
        }

        public void AddSpacer(float heightMm)
        {
            _elements.Add(new SpacerElement { HeightMm = heightMm });
        }

        /// <summary>
        /// Adds a square image sizeMm on each side. With takeOwnership the bitmap is disposed by
        /// Dispose; pass false when the caller keeps using or disposing it. A null bitmap adds
        /// nothing, not even its padding.
        /// </summary>
        public void AddCenteredImage(Bitmap bmp, float sizeMm = 26f, float padTopMm = 1.5f, float padBottomMm = 1f, bool takeOwnership = true,
            float? marginBefore = null, float? marginAfter = null)
        {
            padTopMm = marginBefore ?? padTopMm;
            padBottomMm = marginAfter ?? padBottomMm;
            if (bmp == null) return;
            if (takeOwnership) _ownedBitmaps.Add(bmp);
            _elements.Add(new ImageElement
            {
                Image = bmp,
                WidthMm = sizeMm,
                HeightMm = sizeMm,
                PadTopMm = padTopMm,
                PadBottomMm = padBottomMm,
            });
        }

        /// <summary>
        /// Same as AddCenteredImage but with separate width and height. The default 44mm fits
        /// inside the 47mm content width, so it is not capped.
        /// </summary>
        public void AddCenteredBarcode(Bitmap bmp, float widthMm = 44f, float heightMm = 11.5f, float padTopMm = 1.2f, float padBottomMm = 0.6f, bool takeOwnership = true)
        {
            if (bmp == null) return;
            if (takeOwnership) _ownedBitmaps.Add(bmp);
            _elements.Add(new ImageElement
            {
                Image = bmp,
                WidthMm = widthMm,
                HeightMm = heightMm,
                PadTopMm = padTopMm,
                PadBottomMm = padBottomMm,
            });
        }

        /// <summary>
        /// CutFeedMm is read at call time, so changing the static later does not alter feeds
        /// already added. A zero or negative amount adds no element.
        /// </summary>
        public void AddCutFeed(float? feedMm = null)
        {
            float f = feedMm ?? CutFeedMm; // 指定がなければ既定の CutFeedMm
            if (f > 0)
            {
                _elements.Add(new FeedAnchorElement { FeedMm = f });
            }
        }

        // ==========================================
        // プレビュー / 印刷
        // ==========================================

        public bool PrintOrPreview(string documentName, string fallbackPreviewPath = null, bool showDialogOnError = true)
        {
            // offlineSkipped names a printer that was found but passed over as offline. It feeds
            // both the notice text and the retry button.
            string offlineSkipped;
            string printerName = GetReceiptPrinterName(out offlineSkipped);

            if (!string.IsNullOrEmpty(printerName))
            {
                try
                {
                    // Success returns true at once, and no preview PNG is written when printing
                    // goes through.
                    PrintDirect(printerName, documentName);
                    return true;
                }
                catch (Exception ex)
                {
                    AppLogger.Error("ReceiptDirectPrinter PrintDirect failed (printer=" + printerName + ", doc=" + documentName + ")", ex);
                    // The PNG is saved before any UI appears, so it exists even if the dialog
                    // cannot open. The retry button then targets the same printer that just
                    // failed.
                    string savedPng0 = SavePreviewPng(fallbackPreviewPath);
                    if (showDialogOnError)
                    {
                        try
                        {
                            // スプーラサービスの有効性を確認
                            bool spoolerUnavailable; string spoolerNames;
                            // Only the spooler flag of this call is used, to choose between a
                            // spooler hint and a hint about this printer's power and connection.
                            GetInstalledPrinterNames(out spoolerUnavailable, out spoolerNames);
                            string hint = spoolerUnavailable
                                ? "Windowsの「Print Spooler」サービスが停止している可能性があります。"
                                : $"プリンター「{printerName}」の電源・接続状態をご確認ください。";
                            ShowBuiltInPreviewDialog(documentName, savedPng0,
                                $"印刷に失敗したため画面プレビューを表示しています（{ex.Message} / {hint}）",
                                printerName);
                        }
                        catch { /* プレビュー表示に失敗しても元処理は継続 */ }
                    }
                    // false is returned only on this path, where a printer was resolved but
                    // PrintDirect threw; the dialog shown above does not change the result.
                    return false;
                }
            }

            // 未接続/設定なし: PNG 保存と画面プレビュー（印刷せず）
            string savedPng = SavePreviewPng(fallbackPreviewPath);

            // Reached when no printer was chosen, including under the preview-only setting. The
            // result is true because the receipt was shown, and the retry button appears only when
            // an offline printer was recorded.
            string notice = !string.IsNullOrEmpty(offlineSkipped)
                ? $"プリンター「{offlineSkipped}」がオフライン（未接続/電源OFF）のため、会計伝票を画面に表示しています。"
                : "レシートプリンター未接続（またはプレビュー専用設定）のため、会計伝票を画面に表示しています。";

            ShowBuiltInPreviewDialog(documentName, savedPng, notice, offlineSkipped);
            return true;
        }

        /// <summary>
        /// Writes a 203 dpi render of the receipt as PNG and returns its path. Without a given path
        /// it uses a temp-folder name timestamped to the millisecond, so successive saves do not
        /// overwrite each other. A missing folder is created; IO errors propagate to the caller.
        /// </summary>
        private string SavePreviewPng(string fallbackPreviewPath)
        {
            string previewPath = fallbackPreviewPath;
            if (string.IsNullOrEmpty(previewPath))
            {
                previewPath = System.IO.Path.Combine(
                    System.IO.Path.GetTempPath(),
                    $"receipt_{DateTime.Now:yyyyMMddHHmmssfff}.png");
            }
            string dir = System.IO.Path.GetDirectoryName(previewPath);
            if (!string.IsNullOrEmpty(dir) && !System.IO.Directory.Exists(dir))
                System.IO.Directory.CreateDirectory(dir);

            using (Bitmap bmp = RenderToBitmap(203f))
            {
                bmp.Save(previewPath, ImageFormat.Png);
            }
            return previewPath;
        }

        /// <summary>
        /// Modal preview built in code: a notice bar on top, the rendered receipt in a scrolling
        /// panel, and buttons to close, open the saved folder and, when retryPrinterName is set,
        /// print again. The bitmap is rendered afresh rather than loaded from pngPath, which is
        /// used only by the folder button and the fallback.
        /// </summary>
        private void ShowBuiltInPreviewDialog(string documentName, string pngPath, string noticeText, string retryPrinterName)
        {
            if (SuppressPreviewUiForTest) return;
            try
            {
                using (Bitmap bmp = RenderToBitmap(203f))
                {
                    using (Form dlg = new Form())
                    {
                        dlg.Text = string.IsNullOrEmpty(documentName) ? "伝票プレビュー" : "伝票プレビュー - " + documentName;
                        dlg.StartPosition = FormStartPosition.CenterScreen;
                        dlg.FormBorderStyle = FormBorderStyle.FixedDialog;
                        dlg.MaximizeBox = false;
                        dlg.MinimizeBox = false;
                        dlg.TopMost = true;
                        dlg.BackColor = Color.FromArgb(40, 44, 52);

                        var screen = Screen.PrimaryScreen.Bounds;
                        // Dialog size follows the primary screen minus 60px, held between 460x500
                        // and 640x860; on a 1366x768 screen this gives 640x708.
                        int clientW = Math.Min(640, Math.Max(460, screen.Width - 60));
                        int clientH = Math.Min(860, Math.Max(500, screen.Height - 60));
                        dlg.ClientSize = new Size(clientW, clientH);

                        var lblNotice = new Label
                        {
                            Dock = DockStyle.Top,
                            Height = 56,
                            BackColor = Color.FromArgb(180, 83, 9),
                            ForeColor = Color.White,
                            Font = new Font("メイリオ", 9.5f, FontStyle.Bold),
                            Padding = new Padding(12, 6, 12, 6),
                            TextAlign = ContentAlignment.MiddleLeft,
                            Text = noticeText,
                        };

                        // 右寄せボタンの位置がダイアログ幅で決まるよう、先に幅を合わせておく
                        var bottomBar = new Panel
                        {
                            Dock = DockStyle.Bottom,
                            Width = clientW,
                            Height = 64,
                            BackColor = Color.FromArgb(30, 34, 42),
                            Padding = new Padding(10),
                        };

                        // Sits 14px from the right edge (154 = width 140 + 14) and is anchored
                        // right. It is also the accept and cancel button, so Enter and Escape both
                        // close the dialog.
                        var btnClose = new Button
                        {
                            Text = "閉 じ る",
                            Width = 140,
                            Height = 42,
                            BackColor = Color.FromArgb(37, 99, 235),
                            ForeColor = Color.White,
                            FlatStyle = FlatStyle.Flat,
                            Font = new Font("メイリオ", 11f, FontStyle.Bold),
                            Cursor = Cursors.Hand,
                            Anchor = AnchorStyles.Top | AnchorStyles.Right,
                            Location = new Point(clientW - 154, 11),
                        };
                        btnClose.FlatAppearance.BorderSize = 0;
                        btnClose.Click += (s, e) => dlg.Close();

                        var btnOpenFolder = new Button
                        {
                            Text = "保存フォルダを開く",
                            Width = 165,
                            Height = 42,
                            BackColor = Color.FromArgb(71, 85, 105),
                            ForeColor = Color.White,
                            FlatStyle = FlatStyle.Flat,
                            Font = new Font("メイリオ", 9.5f, FontStyle.Bold),
                            Cursor = Cursors.Hand,
                            Location = new Point(12, 11),
                        };
                        btnOpenFolder.FlatAppearance.BorderSize = 0;
                        btnOpenFolder.Click += (s, e) =>
                        {
                            try
                            {
                                string dir = System.IO.Path.GetDirectoryName(pngPath);
                                if (!string.IsNullOrEmpty(dir) && System.IO.Directory.Exists(dir))
                                {
                                    // explorer.exe is started with the folder path as its
                                    // argument, and only when that folder still exists.
                                    Process.Start(new ProcessStartInfo("explorer.exe", dir) { UseShellExecute = true });
                                }
                            }
                            catch { /* フォルダを開く処理に失敗しても伝票自体は保存済のため黙認 */ }
                        };

                        bottomBar.Controls.Add(btnClose);
                        bottomBar.Controls.Add(btnOpenFolder);

                        // Retry reuses PrintDirect with the elements already built. The button at
                        // x=188 sits to the right of the 165px folder button that starts at x=12.
                        if (!string.IsNullOrEmpty(retryPrinterName))
                        {
                            var btnRetry = new Button
                            {
                                Text = "プリンターへ再印刷",
                                Width = 165,
                                Height = 42,
                                BackColor = Color.FromArgb(22, 163, 74),
                                ForeColor = Color.White,
                                FlatStyle = FlatStyle.Flat,
                                Font = new Font("メイリオ", 9.5f, FontStyle.Bold),
                                Cursor = Cursors.Hand,
                                Location = new Point(188, 11),
                            };
                            btnRetry.FlatAppearance.BorderSize = 0;
                            btnRetry.Click += (s, e) =>
                            {
                                try
                                {
                                    // On success the dialog closes. On failure a message box is
                                    // parented to the dialog, and the preview stays open for
                                    // another attempt.
                                    PrintDirect(retryPrinterName, documentName);
                                    dlg.Close();
                                }
                                catch (Exception ex)
                                {
                                    MessageBox.Show(dlg, "再印刷に失敗しました。\n" + ex.Message, "印刷エラー",
                                        MessageBoxButtons.OK, MessageBoxIcon.Error);
                                }
                            };
                            bottomBar.Controls.Add(btnRetry);
                        }

                        // プレビュー表示領域
                        var scrollPanel = new Panel
                        {
                            Dock = DockStyle.Fill,
                            AutoScroll = true,
                            BackColor = Color.FromArgb(55, 60, 70),
                            Padding = new Padding(16),
                        };

                        // Shown at its pixel size. The outer using disposes the bitmap only after
                        // ShowDialog returns, so it stays valid while displayed.
                        var pic = new PictureBox
                        {
                            Image = bmp,
                            SizeMode = PictureBoxSizeMode.AutoSize,
                            BackColor = Color.White,
                            BorderStyle = BorderStyle.FixedSingle,
                        };
                        scrollPanel.Controls.Add(pic);

                        // Recentres the picture horizontally on every layout, never closer than
                        // 16px to the left edge, so a picture wider than the panel starts at 16
                        // and scrolls.
                        scrollPanel.Layout += (s, e) =>
                        {
                            int x = Math.Max(16, (scrollPanel.ClientSize.Width - pic.Width) / 2);
                            pic.Location = new Point(x, 16);
                        };

                        // The fill panel is added before the top and bottom bars. WinForms docks
                        // later-added controls first, so the bars claim their edges and the scroll
                        // panel gets the space between them.
                        dlg.Controls.Add(scrollPanel);
                        dlg.Controls.Add(lblNotice);
                        dlg.Controls.Add(bottomBar);
                        dlg.AcceptButton = btnClose;
                        dlg.CancelButton = btnClose;
                        dlg.ShowDialog();
                    }
                }
            }
            catch (Exception ex)
            {
                AppLogger.Error("ShowBuiltInPreviewDialog failed", ex);
                // 内蔵プレビューに失敗した場合はPNG表示にフォールバック
                try
                {
                    // Shell execute hands the path to the program associated with PNG files; if
                    // that fails too, nothing is shown.
                    var psi = new ProcessStartInfo(pngPath) { UseShellExecute = true };
                    Process.Start(psi);
                }
                catch { }
            }
        }

        /// <summary>
        /// 指定 DPI のビットマップにレシートを描画（58 mm 幅ロールの中央に本文領域を配置）
        /// </summary>
        public Bitmap RenderToBitmap(float dpi = 203f)
        {
            // With the default 47mm content width the margins are (58 − 47) / 2 = 5.5mm, and at
            // 203 dpi the canvas is ceil(58 × 203 / 25.4) = 464px wide. Monochrome text is
            // requested so the preview matches thermal output.
            float totalWidthMm = 58f; // 58mm 幅ロール
            float contentMarginXMm = (totalWidthMm - PrintWidthMm) / 2f; // 本文領域を中央寄せ
            float topPadMm = 2.0f; // レシート TOP 上余白
            float bottomPadMm = 2.0f; // レシート BOTTOM 下余白
            return RenderContentBitmap(dpi, totalWidthMm, contentMarginXMm, topPadMm, bottomPadMm, true);
        }

        /// <summary>
        /// 内部の描画共通メソッド（totalWidthMm × 自動計算された高さのキャンバスを生成し、任意の X マージン位置に描画）
        /// </summary>
        private Bitmap RenderContentBitmap(float dpi, float totalWidthMm, float contentMarginXMm, float topPadMm, float bottomPadMm, bool crispMonoText)
        {
            // Two passes. A throwaway 16x16 bitmap at the target dpi supplies a millimetre-unit
            // Graphics for measuring; then the real canvas is allocated at the summed height plus
            // pads and drawn. Measuring at the same dpi keeps font metrics consistent with the
            // final drawing.
            float totalH;
            using (var probe = new Bitmap(16, 16))
            {
                probe.SetResolution(dpi, dpi);
                using (var g = Graphics.FromImage(probe))
                {
                    g.PageUnit = GraphicsUnit.Millimeter;
                    totalH = MeasureTotalHeightMm(g, PrintWidthMm) + topPadMm + bottomPadMm;
                }
            }

            // Millimetres become pixels as mm × dpi / 25.4, rounded up and never below 64.
            // Example: 100mm of content plus 4mm of pads at 203 dpi gives ceil(104 × 203 / 25.4) =
            // 832px.
            int w = Math.Max(64, (int)Math.Ceiling(totalWidthMm * dpi / 25.4f));
            int h = Math.Max(64, (int)Math.Ceiling(totalH * dpi / 25.4f));

            var bmp = new Bitmap(w, h);
            bmp.SetResolution(dpi, dpi);
            using (var g = Graphics.FromImage(bmp))
            {
                g.Clear(Color.White);
                g.PageUnit = GraphicsUnit.Millimeter;
                // Single-bit text with no smoothing yields only pure black and white pixels; the
                // other path anti-aliases text and lines.
                g.TextRenderingHint = crispMonoText
                    ? System.Drawing.Text.TextRenderingHint.SingleBitPerPixelGridFit
                    : System.Drawing.Text.TextRenderingHint.AntiAliasGridFit;
                g.SmoothingMode = crispMonoText ? SmoothingMode.None : SmoothingMode.AntiAlias;
                // Content is always drawn at PrintWidthMm; contentMarginXMm only shifts it right
                // within the wider canvas.
                DrawAll(g, contentMarginXMm, topPadMm, PrintWidthMm);
            }
            return bmp;
        }

        // 全要素の合計高さ(mm)
        private float MeasureTotalHeightMm(Graphics g, float widthMm)
        {
            float total = 0f;
            foreach (var e in _elements)
            {
                total += e.MeasureMm(g, widthMm);
            }
            return total;
        }

        // 実際の描画（指定した X マージンから描画する）
        private void DrawAll(Graphics g, float xMm, float startYMm, float widthMm)
        {
            // Each element is measured again for its advance, on a Graphics of the same dpi as the
            // sizing pass, so positions add up to the height the canvas was built for.
            float curY = startYMm;
            foreach (var e in _elements)
            {
                float eh = e.MeasureMm(g, widthMm);
                e.DrawMm(g, xMm, curY, widthMm);
                curY += eh;
            }
        }

        /// <summary>
        /// Renders the whole receipt once into one tall bitmap, then prints it through
        /// PrintDocument, slicing it across pages when a page is shorter than the image. Exceptions
        /// from validation or printing propagate to the caller, which is PrintOrPreview or the
        /// retry button.
        /// </summary>
        private void PrintDirect(string printerName, string documentName)
        {
            // サーマル系は 203dpi、それ以外は 300dpi で描画する。
            bool isThermal = IsLikelyThermalReceiptPrinter(printerName);
            // Name hints decide dpi, canvas width and text smoothing together; a printer whose
            // name matches no hint is rendered like an office printer.
            float renderDpi = isThermal ? 203f : 300f;
            // サーマル系は本文幅に左右の余白 LeftOffsetMm を加えた幅で描画し、
            // それ以外は 58mm 幅の中央に本文を配置する。
            float totalWidthMm = isThermal ? (PrintWidthMm + LeftOffsetMm * 2f) : 58f;
            // Thermal example: canvas 47 + 0.5 × 2 = 48mm with the content 0.5mm from the left,
            // ceil(48 × 203 / 25.4) = 384px wide. Otherwise: a 58mm canvas with 5.5mm margins at
            // 300 dpi, 686px wide.
            float xMargin = isThermal ? LeftOffsetMm : (totalWidthMm - PrintWidthMm) / 2f;

            // The top pad is 1.0mm here against 2.0mm in the preview, so printed output starts
            // slightly higher on the paper.
            using (Bitmap fullBmp = RenderContentBitmap(renderDpi, totalWidthMm, xMargin, 1.0f, 2.0f, isThermal))
            using (PrintDocument pd = new PrintDocument())
            {
                pd.DocumentName = documentName;
                pd.PrinterSettings.PrinterName = printerName;
                // An unknown or unreachable printer name fails here with InvalidPrinterException,
                // before anything is spooled.
                if (!pd.PrinterSettings.IsValid)
                {
                    throw new InvalidPrinterException(pd.PrinterSettings);
                }
                // StandardPrintController prints without the default progress window.
                pd.PrintController = new StandardPrintController();

                // Sizes are in hundredths of an inch, the unit of PageBounds and MarginBounds.
                // Example: a 48mm width is 48 / 25.4 × 100 ≈ 189, and a 2000px image at 203 dpi is
                // 2000 / 203 × 100 ≈ 985 tall.
                float physWidthHInch = (float)(totalWidthMm / 25.4 * 100.0);
                float physHeightHInch = (float)(fullBmp.Height / renderDpi * 100.0);
                // Count of source rows already printed. The PrintPage handler advances it page by
                // page, and because it is local to each PrintDirect call every print starts from
                // the top.
                int printedSrcY = 0;

                pd.PrintPage += (sender, e) =>
                {
                    e.Graphics.InterpolationMode = System.Drawing.Drawing2D.InterpolationMode.HighQualityBicubic;
                    e.Graphics.PixelOffsetMode = System.Drawing.Drawing2D.PixelOffsetMode.Half;
                    // サーマル系は余白を差し引かず、用紙左上 (0,0) からの全体幅を使う。
                    RectangleF bounds = isThermal ? new RectangleF(0f, 0f, e.PageBounds.Width, e.PageBounds.Height) : new RectangleF(e.MarginBounds.Left, e.MarginBounds.Top, e.MarginBounds.Width, e.MarginBounds.Height);
                    // Thermal pages use the full page from its top-left corner, others the margin
                    // rectangle. A width of 10 or less is treated as unusable and replaced by the
                    // page bounds, at least 180 by 200; a height of 10 or less becomes at least
                    // 200 or the image height.
                    if (bounds.Width <= 10f) bounds = new RectangleF(0f, 0f, Math.Max(180, e.PageBounds.Width), Math.Max(200, e.PageBounds.Height));
                    if (bounds.Height <= 10f) bounds.Height = Math.Max(200f, physHeightHInch);

                    // The image is scaled only down, never up, when the area is narrower than the
                    // rendered width. Example: a 58mm render is about 228 wide; on a 200-wide area
                    // scale is 200 / 228.3 ≈ 0.876, and every height shrinks by the same factor.
                    float currentPhysW = Math.Min(physWidthHInch, bounds.Width);
                    float scale = currentPhysW / physWidthHInch;
                    float reqPhysH = (float)((fullBmp.Height - printedSrcY) / renderDpi * 100.0) * scale;

                    // The whole remainder fits, with 2 hundredths of an inch of tolerance so a
                    // thin sliver does not force an extra page; it is drawn at once and printing
                    // ends.
                    if (reqPhysH <= bounds.Height + 2.0f)
                    {
                        Rectangle srcRect = new Rectangle(0, printedSrcY, fullBmp.Width, fullBmp.Height - printedSrcY);
                        RectangleF destRect = new RectangleF(bounds.Left, bounds.Top, currentPhysW, reqPhysH);
                        e.Graphics.DrawImage(fullBmp, destRect, srcRect, GraphicsUnit.Pixel);
                        printedSrcY = fullBmp.Height;
                        e.HasMorePages = false;
                    }
                    else
                    {
                        // Otherwise as many source rows are taken as the area height allows at
                        // this scale, at least 32 so every page makes progress. Example at scale
                        // 1: a 500-high area takes floor(500 × 203 / 100) = 1015 rows, and the 985
                        // rows left of a 2000-row image, about 485 high, fit on the next page.
                        int maxSrcPixels = Math.Max(32, (int)Math.Floor(bounds.Height / scale * renderDpi / 100.0));
                        maxSrcPixels = Math.Min(maxSrcPixels, fullBmp.Height - printedSrcY);

                        float reqPhysH_portion = (float)(maxSrcPixels / renderDpi * 100.0) * scale;
                        Rectangle srcRect = new Rectangle(0, printedSrcY, fullBmp.Width, maxSrcPixels);
                        RectangleF destRect = new RectangleF(bounds.Left, bounds.Top, currentPhysW, reqPhysH_portion);
                        e.Graphics.DrawImage(fullBmp, destRect, srcRect, GraphicsUnit.Pixel);

                        printedSrcY += maxSrcPixels;
                        // More pages are requested while rows remain, and the next PrintPage call
                        // resumes at printedSrcY.
                        e.HasMorePages = printedSrcY < fullBmp.Height;
                    }
                };
                pd.Print();
            }
        }

        // ==========================================
        // 描画ヘルパー
        // ==========================================

        /// <summary>
        /// サーマル系レシートプリンター（MP-B20 / SII / EPSON TM / Star 系）かを判定する。
        /// </summary>
        private static bool IsLikelyThermalReceiptPrinter(string printerName)
        {
            // Case-insensitive substring match, so any name containing a hint counts, for example
            // a printer called "Counter RECEIPT 2". Blank names are never thermal.
            if (string.IsNullOrWhiteSpace(printerName)) return false;
            string[] hints =
            {
                "SII MP-B20",
                "MP-B20",
                "MPB20",
                "SII RP-",
                "SII DPU",
                "EPSON TM-",
                "Star TSP",
                "mC-Print",
                "POS-58",
                "POS-80",
                "RECEIPT",
                "THERMAL",
            };
            foreach (string h in hints)
            {
                if (printerName.IndexOf(h, StringComparison.OrdinalIgnoreCase) >= 0) return true;
            }
            return false;
        }

        /// <summary>
        /// Returns the text height in the Graphics page unit (millimetres for every caller here)
        /// plus 0.3mm of slack. Null or empty text is measured as a one-character placeholder so
        /// blank lines keep a line's height. Without wrap the layout width is 1000, keeping the
        /// text on one line; with wrap it breaks within widthMm and the height grows with the line
        /// count.
        /// </summary>
        private static float MeasureTextHeightMm(Graphics g, string text, float fontPt, bool bold, float widthMm, bool wrap)
        {
            string t = string.IsNullOrEmpty(text) ? "あ" : text;
            FontStyle fs = bold ? FontStyle.Bold : FontStyle.Regular;
            using (var font = new Font(DefaultFontName, fontPt, fs, GraphicsUnit.Point))
            using (var sf = (StringFormat)StringFormat.GenericTypographic.Clone())
            {
                // GenericTypographic leaves out the extra padding GDI+ adds to measurements by
                // default, keeping heights tight.
                sf.FormatFlags |= StringFormatFlags.MeasureTrailingSpaces;
                if (!wrap)
                {
                    sf.FormatFlags |= StringFormatFlags.NoWrap;
                    var sz = MeasureStringMm(g, t, font, new SizeF(1000f, 1000f), sf);
                    return sz.Height + 0.3f;
                }
                else
                {
                    var sz = MeasureStringMm(g, t, font, new SizeF(widthMm, 1000f), sf);
                    return sz.Height + 0.3f;
                }
            }
        }

        /// <summary>
        /// Draws text vertically centred inside rectMm; null or empty text draws nothing.
        /// Non-wrapping text shrinks in 0.4pt steps until its single-line width fits the rectangle,
        /// while wrapping text keeps its size and is laid out within the width.
        /// </summary>
        private static void DrawFittedText(Graphics g, string text, float fontPt, bool bold, TextAlign align, RectangleF rectMm, bool wrap)
        {
            if (string.IsNullOrEmpty(text)) return;
            FontStyle fs = bold ? FontStyle.Bold : FontStyle.Regular;
            using (var sf = (StringFormat)StringFormat.GenericTypographic.Clone())
            {
                sf.LineAlignment = StringAlignment.Center;
                sf.Alignment = align == TextAlign.Left ? StringAlignment.Near : (align == TextAlign.Center ? StringAlignment.Center : StringAlignment.Far);
                if (!wrap)
                {
                    sf.FormatFlags |= StringFormatFlags.NoWrap;
                }
                sf.Trimming = StringTrimming.None;

                // 幅に収まるまで 0.4pt ずつ縮小（下限 5.5pt）
                float minFont = 5.5f;
                float curFont = fontPt;
                if (!wrap)
                {
                    // Example: a 9pt amount too wide at 9pt and 8.6pt but fitting at 8.2pt is
                    // drawn at 8.2pt. Widths are compared in millimetres because the Graphics uses
                    // millimetre page units.
                    while (curFont > minFont)
                    {
                        using (var f = new Font(DefaultFontName, curFont, fs, GraphicsUnit.Point))
                        {
                            var sz = MeasureStringMm(g, text, f, new SizeF(1000f, 1000f), sf);
                            if (sz.Width <= rectMm.Width) break;
                        }
                        curFont -= 0.4f;
                    }
                }
                using (var font = new Font(DefaultFontName, curFont, fs, GraphicsUnit.Point))
                {
                    // Shrunk text is still drawn in the rectangle sized for the original font and
                    // centred in it, so rows keep their measured height.
                    DrawStringMm(g, text, font, rectMm, sf);
                }
            }
        }

        // libgdiplus（Mono）は PageUnit=Millimeter の文字の計測・描画を px として扱うため、
        // 文字だけは px 単位へ換算して計測・描画する（Windows の GDI+ でも結果は同じ）。
        private static SizeF MeasureStringMm(Graphics g, string text, Font font, SizeF layoutMm, StringFormat sf)
        {
            return InPixels(g, (k, f) =>
            {
                SizeF px = g.MeasureString(text, f, new SizeF(layoutMm.Width * k, layoutMm.Height * k), sf);
                return new SizeF(px.Width / k, px.Height / k);
            }, font);
        }

        private static void DrawStringMm(Graphics g, string text, Font font, RectangleF rectMm, StringFormat sf)
        {
            InPixels(g, (k, f) =>
            {
                g.DrawString(text, f, Brushes.Black, new RectangleF(rectMm.X * k, rectMm.Y * k, rectMm.Width * k, rectMm.Height * k), sf);
                return true;
            }, font);
        }

        private static T InPixels<T>(Graphics g, Func<float, Font, T> work, Font font)
        {
            GraphicsUnit unit = g.PageUnit;
            g.PageUnit = GraphicsUnit.Pixel;
            try
            {
                using (var f = new Font(font.FontFamily, font.SizeInPoints * g.DpiY / 72f, font.Style, GraphicsUnit.Pixel))
                {
                    return work(g.DpiY / 25.4f, f);
                }
            }
            finally
            {
                g.PageUnit = unit;
            }
        }

        private static void DrawRule(Graphics g, RuleStyle style, float xMm, float yMm, float widthMm)
        {
            switch (style)
            {
                case RuleStyle.Thin:
                    using (var p = new Pen(Color.Black, 0.25f))
                    {
                        g.DrawLine(p, xMm, yMm, xMm + widthMm, yMm);
                    }
                    break;

                case RuleStyle.Dashed:
                    using (var p = new Pen(Color.Black, 0.25f) { DashStyle = System.Drawing.Drawing2D.DashStyle.Custom, DashPattern = new float[] { 4f / 0.25f, 3f / 0.25f } })
                    {
                        g.DrawLine(p, xMm, yMm, xMm + widthMm, yMm);
                    }
                    break;

                case RuleStyle.Dotted:
                    using (var p = new Pen(Color.Black, 0.22f) { DashStyle = System.Drawing.Drawing2D.DashStyle.Custom, DashPattern = new float[] { 1.5f / 0.22f, 2.5f / 0.22f } })
                    {
                        g.DrawLine(p, xMm, yMm, xMm + widthMm, yMm);
                    }
                    break;

                case RuleStyle.Double:
                    using (var p = new Pen(Color.Black, 0.25f))
                    {
                        g.DrawLine(p, xMm, yMm - 0.35f, xMm + widthMm, yMm - 0.35f);
                        g.DrawLine(p, xMm, yMm + 0.35f, xMm + widthMm, yMm + 0.35f);
                    }
                    break;
            }
        }

        /// <summary>
        /// Lists installed printers, skipping blanks and case-insensitive duplicates. If the
        /// spooler enumeration throws, spoolerUnavailable is set and the exception text kept. If it
        /// yields no names, they are read from the Print\Printers registry key instead, and finding
        /// any there also sets spoolerUnavailable, since the spooler listed none though printers
        /// are installed.
        /// </summary>
        public static List<string> GetInstalledPrinterNames(out bool spoolerUnavailable, out string errorMessage)
        {
            spoolerUnavailable = false;
            errorMessage = string.Empty;
            var list = new List<string>();

            try
            {
                foreach (string name in PrinterSettings.InstalledPrinters)
                {
                    if (string.IsNullOrWhiteSpace(name)) continue;
                    if (!list.Contains(name, StringComparer.OrdinalIgnoreCase))
                        list.Add(name);
                }
            }
            catch (Exception ex)
            {
                // Print Spoolerサービス停止等で InstalledPrinters が空/例外になることがある
                spoolerUnavailable = true;
                errorMessage = ex.Message;
            }

            // Windows API 経由で取得できなかった場合、レジストリからインストール済プリンター一覧を補完する
            if (list.Count == 0)
            {
                try
                {
                    using (var printersKey = Registry.LocalMachine.OpenSubKey(@"SYSTEM\CurrentControlSet\Control\Print\Printers"))
                    {
                        if (printersKey != null)
                        {
                            foreach (string sub in printersKey.GetSubKeyNames())
                            {
                                using (var key = printersKey.OpenSubKey(sub))
                                {
                                    // Each subkey's Name value is used. Subkeys that cannot be
                                    // opened or lack a string Name are skipped, and registry
                                    // errors leave the list empty.
                                    string name = key?.GetValue("Name") as string;
                                    if (!string.IsNullOrWhiteSpace(name)
                                        && !list.Contains(name, StringComparer.OrdinalIgnoreCase))
                                    {
                                        list.Add(name);
                                    }
                                }
                            }
                        }
                    }
                }
                catch { }

                if (list.Count > 0)
                {
                    spoolerUnavailable = true;
                    // The generic spooler message is supplied only when the enumeration produced
                    // no exception text of its own.
                    if (string.IsNullOrEmpty(errorMessage))
                    {
                        errorMessage = "Windowsの「Print Spooler」サービスが停止しているか、応答していません。";
                    }
                }
            }

            return list;
        }

        /// <summary>
        /// Convenience overload that discards which printer was skipped as offline.
        /// </summary>
        public static string GetReceiptPrinterName()
        {
            string offlineSkippedName;
            return GetReceiptPrinterName(out offlineSkippedName);
        }

        /// <summary>
        /// レシート印刷先プリンター名を解決する（順序: 保存設定 → サーマル名推定 → 既定 → その他の物理プリンター）。
        /// </summary>
        public static string GetReceiptPrinterName(out string offlineSkippedName)
        {
            // offlineSkippedName ends up holding the first printer passed over as offline, in
            // resolution order; callers here use it only when no printer name is returned. Any
            // exception gives an empty name, which means preview.
            offlineSkippedName = string.Empty;
            try
            {
                bool spoolerOk; string spoolerErr;
                var installed = GetInstalledPrinterNames(out spoolerOk, out spoolerErr);
                // With no printers installed at all the result is preview, with no offline name.
                if (installed.Count == 0) return string.Empty;

                string configured = ReceiptPrinterSetting.Load("");
                // The saved value __PREVIEW_ONLY__ forces preview before any printer is probed and
                // leaves offlineSkippedName empty.
                if (string.Equals(configured, "__PREVIEW_ONLY__", StringComparison.OrdinalIgnoreCase))
                    return string.Empty;

                // 1) 保存済み設定（オフラインならプレビューへ）
                if (!string.IsNullOrEmpty(configured))
                {
                    // A saved printer that is installed but offline ends the search with preview,
                    // not a fallback to another printer. A saved name that is no longer installed
                    // is ignored, and the search goes on.
                    string match = installed.FirstOrDefault(p => string.Equals(p, configured, StringComparison.OrdinalIgnoreCase));
                    if (!string.IsNullOrEmpty(match))
                    {
                        if (!IsPrinterOffline(match)) return match;
                        offlineSkippedName = match;
                        return string.Empty;
                    }
                }

                // 2) 名前からサーマル系を推定
                var thermal = installed.Where(p => IsLikelyThermalReceiptPrinter(p)).ToList();
                // The first thermal-looking printer that is not offline wins; if all of them are
                // offline, the first is remembered for the notice.
                string thermalOk = thermal.FirstOrDefault(p => !IsPrinterOffline(p));
                if (!string.IsNullOrEmpty(thermalOk)) return thermalOk;

                if (thermal.Count > 0 && string.IsNullOrEmpty(offlineSkippedName))
                    offlineSkippedName = thermal[0];

                // OS 既定プリンターは事務レーザー等を掴んで 300dpi 描画になることがあるため、
                // サーマル系の後に確認する。
                try
                {
                    // new PrinterSettings() refers to the OS default printer. A virtual document
                    // printer is skipped even as default, and an offline default is remembered
                    // only if nothing was recorded earlier.
                    var def = new PrinterSettings();
                    if (def.IsValid && !string.IsNullOrWhiteSpace(def.PrinterName)
                        && !IsVirtualDocumentPrinter(def.PrinterName))
                    {
                        if (!IsPrinterOffline(def.PrinterName)) return def.PrinterName;
                        if (string.IsNullOrEmpty(offlineSkippedName))
                            offlineSkippedName = def.PrinterName;
                    }
                }
                catch { /* 無視してフォールバックへ */ }

                // 3) 仮想（PDF書出し等）を除き、オフライン以外の物理プリンター
                string realPhysical = installed.FirstOrDefault(p =>
                    !IsVirtualDocumentPrinter(p) && !IsPrinterOffline(p));
                // Any installed non-virtual printer that is online is used. This may be an office
                // printer, which PrintDirect then renders at 300 dpi.
                if (!string.IsNullOrEmpty(realPhysical)) return realPhysical;

                // 4) オフライン表示用のみ（印刷せずプレビュー）
                if (string.IsNullOrEmpty(offlineSkippedName))
                {
                    // Every non-virtual printer was found offline by this point, so the first one
                    // is named for the notice and the retry button while the result stays empty.
                    string anyPhysical = installed.FirstOrDefault(p => !IsVirtualDocumentPrinter(p));
                    if (!string.IsNullOrEmpty(anyPhysical))
                        offlineSkippedName = anyPhysical;
                }
                return string.Empty;
            }
            catch
            {
                return string.Empty;
            }
        }

        private static bool IsVirtualDocumentPrinter(string printerName)
        {
            // Blank names count as virtual so they are never chosen. A name containing any hint,
            // ignoring case, is treated as a document writer rather than paper output.
            if (string.IsNullOrWhiteSpace(printerName)) return true;
            string[] virtualHints =
            {
                "Microsoft Print to PDF",
                "XPS Document Writer",
                "OneNote",
                "Fax",
                "Adobe PDF",
                "CubePDF",
                "PrimoPDF",
            };
            foreach (string h in virtualHints)
            {
                if (printerName.IndexOf(h, StringComparison.OrdinalIgnoreCase) >= 0) return true;
            }
            return false;
        }

        /// <summary>
        /// レシートプリンターのテスト印刷。
        /// 戻り値 true は印刷またはプレビュー表示、false は印刷エラー。
        /// </summary>
        public static bool PrintTestSlip(out string resolvedPrinterName)
        {
            // Builds a fixed test receipt naming the resolved printer, or the PNG preview when
            // none resolves, and returns PrintOrPreview's result. PrintOrPreview resolves the
            // printer again, so the name on the slip and the actual target come from two separate
            // lookups.
            resolvedPrinterName = GetReceiptPrinterName();

            // using disposes the instance once printing or preview is done; this slip adds no
            // owned bitmaps.
            using (var rp = new ReceiptDirectPrinter())
            {
                rp.AddTitle("テスト印刷", 12f);
                rp.AddText("ObtaFen.Net レシート印刷テスト", 9f, true, TextAlign.Center, 1f, 1f, false, RuleStyle.None, RuleStyle.None);
                // The timestamp is local time. Both key-value rows give the label 35% of the
                // width.
                rp.AddKeyValue("出力日時", DateTime.Now.ToString("yyyy/MM/dd HH:mm:ss"), 8f, 8f, false, false, 0.35f, 0.8f, 0.8f);
                rp.AddKeyValue("プリンター", string.IsNullOrEmpty(resolvedPrinterName) ? "プレビュー(PNG)" : resolvedPrinterName, 8f, 8f, false, true, 0.35f, 0.8f, 0.8f);
                rp.AddRule(RuleStyle.Double, 0.6f, 0.6f);
                rp.AddText("正常に印字できていれば設定完了です。", 8.5f, false, TextAlign.Center, 0.8f, 1.2f, true);
                // The feed length comes from CutFeedMm.
                rp.AddCutFeed();

                return rp.PrintOrPreview("テスト印刷");
            }
        }

        /// <summary>
        /// Variant for callers that need neither the printer name nor the result.
        /// </summary>
        public static void PrintTestSlip()
        {
            string ignored;
            PrintTestSlip(out ignored);
        }

        /// <summary>
        /// Disposes only bitmaps added with takeOwnership. ImageElement entries still reference
        /// them, so Dispose belongs after all rendering, saving and printing. A second call finds
        /// the list empty and does nothing.
        /// </summary>
        public void Dispose()
        {
            foreach (var bmp in _ownedBitmaps)
            {
                try
                {
                    if (bmp != null) bmp.Dispose();
                }
                catch { /* 解放失敗は無視して継続 */ }
            }
            _ownedBitmaps.Clear();
        }

        /// <summary>
        /// レシート生成中に作った Bitmap を所有し、Dispose でまとめて解放する。
        /// </summary>
        private readonly List<Bitmap> _ownedBitmaps = new List<Bitmap>();
    }
}
