/*
 * Renders any text as a QR code bitmap with ZXing (device IDs, phone-link URLs, the shop's
 * Instagram address on slips).
 */
using System.Drawing;
using ZXing;
using ZXing.QrCode;

namespace ObtaFen.Net.Classes
{
    public static class QrCodeGenerator
    {
        /// <summary>
        /// 文字列をQRコード画像にする
        /// </summary>
        public static Bitmap ForInstagram(string text, int width, int height)
        {
            var writer = new BarcodeWriter
            {
                Format = BarcodeFormat.QR_CODE,
                Options = new QrCodeEncodingOptions { Width = width, Height = height, Margin = 1, CharacterSet = "UTF-8" }
            };
            return writer.Write(text ?? "");
        }
    }
}
