/*
 * Plain data holders for the scanning features: one for a read customer card or ID document, one
 * for a read receipt, and one describing the current network state used for capture.
 */
using System;

namespace ObtaFen.Net.Classes
{
	public class CustomerCardOcrResult
	{
		/// <summary>
		/// IsDriversLicense compares against this exact string, so any other value counts as not a
		/// license.
		/// </summary>
		public string DocSubType { get; set; } = "名刺"; // "名刺" / "運転免許証" 等
		public string Name { get; set; } = string.Empty;
		public string Kana { get; set; } = string.Empty;
		public string Company { get; set; } = string.Empty;
		public string Title { get; set; } = string.Empty;
		public string Birthday { get; set; } = string.Empty;
		public string Tel { get; set; } = string.Empty;
		public string Address { get; set; } = string.Empty;
		public string Mail { get; set; } = string.Empty;
		public string Remarks { get; set; } = string.Empty;
		public string RawText { get; set; } = string.Empty;
		public string EngineUsed { get; set; } = string.Empty;
		public bool IsDriversLicense => DocSubType == "運転免許証";
	}

	/// <summary>
	/// レシート/領収書解析結果(OCR)
	/// </summary>
	public class ReceiptExpenseOcrResult
	{
		public int Amount { get; set; }
		/// <summary>
		/// Defaults to the date on which the object is created, formatted as year/month/day with
		/// slashes.
		/// </summary>
		public string ExpenseDate { get; set; } = DateTime.Today.ToString("yyyy/MM/dd");
		public string VendorName { get; set; } = string.Empty;
		/// <summary>
		/// A whole-number percent, 10 by default.
		/// </summary>
		public int TaxRate { get; set; } = 10;
		public string AccountCategory { get; set; } = "消耗品費";
		public string PaymentMethod { get; set; } = "現金";
		public string InvoiceRegNo { get; set; } = string.Empty;
		public string Memo { get; set; } = string.Empty;
		public string RawText { get; set; } = string.Empty;
		public string EngineUsed { get; set; } = string.Empty;
	}

	public class NetworkCaptureStatus
	{
		public NetworkCaptureMode Mode { get; set; }
		public bool HasInternet { get; set; }
		public bool HasGeminiApiKey { get; set; }
		/// <summary>
		/// AI features need both a connection and a key; if either is false they are unavailable.
		/// </summary>
		public bool CanUseGeminiAi => HasInternet && HasGeminiApiKey;
		public string LocalIpAddress { get; set; } = string.Empty;
		public string AdapterName { get; set; } = string.Empty;
	}
}
