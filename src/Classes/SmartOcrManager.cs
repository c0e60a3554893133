/*
 * The core of the smart import (business cards and driving licences, receipts). It saves and loads
 * the settings, judges the network, makes QR codes, turns an image into text (QR code, then
 * Gemini, then the local OCR), parses the text into fields, and fetches Slack photos and marks
 * them imported. Windows's built-in OCR (Windows.Media.Ocr) is absent on this OS, so the local OCR
 * is the tesseract command (jpn+eng).
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using System.Web.Script.Serialization;
using Microsoft.Win32;
using ZXing;
using ZXing.Common;

namespace ObtaFen.Net.Classes
{
	/// <summary>OCR・Slack・JAN照会APIの接続設定</summary>
	public class OcrIntegrationSettings
	{
		public string GeminiApiKey { get; set; } = string.Empty;
		public string SlackBotToken { get; set; } = string.Empty;
		public string SlackCardChannelId { get; set; } = string.Empty;
		public string SlackReceiptChannelId { get; set; } = string.Empty;
		public string YahooClientId { get; set; } = string.Empty;
		public string JanLookupAppId { get; set; } = string.Empty;

		/// <summary>Yahoo!ショッピング または JANCODE LOOKUP のどちらかが設定済み</summary>
		public bool HasOnlineJanApi => !string.IsNullOrWhiteSpace(YahooClientId) || !string.IsNullOrWhiteSpace(JanLookupAppId);

		/// <summary>モード用のチャンネル（無ければもう一方を兼用）</summary>
		internal string SlackChannelFor(SmartOcrMode mode)
		{
			string first = mode == SmartOcrMode.CustomerCard ? SlackCardChannelId : SlackReceiptChannelId;
			string second = mode == SmartOcrMode.CustomerCard ? SlackReceiptChannelId : SlackCardChannelId;
			return (!string.IsNullOrWhiteSpace(first) ? first : second ?? string.Empty).Trim();
		}

		/// <summary>トークンとチャンネルがそろっていればSlack取込が使える</summary>
		public bool HasSlackFor(SmartOcrMode mode) => !string.IsNullOrWhiteSpace(SlackBotToken) && SlackChannelFor(mode).Length > 0;
	}

	/// <summary>Slackチャンネルに投稿された写真1件</summary>
	public class SlackPhotoEntry
	{
		public bool AlreadyImported { get; set; }
		public string ChannelId { get; set; } = string.Empty;
		public string MessageTs { get; set; } = string.Empty;
		public string FileName { get; set; } = string.Empty;
		public string Comment { get; set; } = string.Empty;
		public string DownloadUrl { get; set; } = string.Empty;
		public string PostedAtText { get; set; } = string.Empty;
	}

	/// <summary>
	/// 名刺・免許証・領収書のスマート取込マネージャー
	/// </summary>
	public static class SmartOcrManager
	{
		private const string RegPath = @"Software\ObtaFen\data";
		private const string ImportedReaction = "white_check_mark";
		private const string GeminiModel = "gemini-2.0-flash";

		/// <summary>勘定科目（先頭が既定値）</summary>
		public static readonly string[] ExpenseAccountCategories =
		{
			"消耗品費", "仕入高", "交際費", "会議費", "旅費交通費", "通信費", "水道光熱費",
			"地代家賃", "広告宣伝費", "支払手数料", "修繕費", "福利厚生費", "租税公課", "雑費"
		};

		// 勘定科目の推定キーワード（上から順に判定、該当なしは消耗品費）
		private static readonly string[][] CategoryKeywords =
		{
			new[] { "旅費交通費", "タクシー", "交通", "駐車", "鉄道", "JR", "高速", "ガソリン", "ENEOS", "出光" },
			new[] { "通信費", "郵便", "切手", "通信", "携帯", "docomo", "ドコモ", "ソフトバンク" },
			new[] { "水道光熱費", "電気", "ガス", "水道" },
			new[] { "仕入高", "酒店", "酒販", "業務スーパー", "卸", "市場", "リカー" },
			new[] { "会議費", "カフェ", "珈琲", "コーヒー", "喫茶", "スターバックス", "ドトール" },
			new[] { "交際費", "居酒屋", "寿司", "焼肉", "料亭", "ギフト", "贈答", "花店", "生花" },
			new[] { "広告宣伝費", "印刷", "広告", "チラシ" },
			new[] { "修繕費", "修理", "修繕" },
			new[] { "支払手数料", "手数料" },
		};

		// =====================================================================
		// 設定
		// =====================================================================

		public static OcrIntegrationSettings LoadSettings()
		{
			var s = new OcrIntegrationSettings();
			try
			{
				using (RegistryKey rk = Registry.CurrentUser.OpenSubKey(RegPath, false))
				{
					if (rk == null) return s;
					s.GeminiApiKey = OwnerReportManager.UnprotectSecret(rk.GetValue("OCR_GEMINI_KEY_ENC")?.ToString());
					s.SlackBotToken = OwnerReportManager.UnprotectSecret(rk.GetValue("OCR_SLACK_TOKEN_ENC")?.ToString());
					s.SlackCardChannelId = rk.GetValue("OCR_SLACK_CARD_CHANNEL")?.ToString() ?? string.Empty;
					s.SlackReceiptChannelId = rk.GetValue("OCR_SLACK_RECEIPT_CHANNEL")?.ToString() ?? string.Empty;
					s.YahooClientId = OwnerReportManager.UnprotectSecret(rk.GetValue("JAN_YAHOO_CLIENT_ID_ENC")?.ToString());
					s.JanLookupAppId = OwnerReportManager.UnprotectSecret(rk.GetValue("JAN_LOOKUP_APP_ID_ENC")?.ToString());
				}
			}
			catch (Exception ex) { AppLogger.Error("OCR設定の読込に失敗しました。", ex); }
			return s;
		}

		public static void SaveSettings(OcrIntegrationSettings s)
		{
			if (s == null) return;
			try
			{
				using (RegistryKey rk = Registry.CurrentUser.CreateSubKey(RegPath))
				{
					rk.SetValue("OCR_GEMINI_KEY_ENC", OwnerReportManager.ProtectSecret(s.GeminiApiKey), RegistryValueKind.String);
					rk.SetValue("OCR_SLACK_TOKEN_ENC", OwnerReportManager.ProtectSecret(s.SlackBotToken), RegistryValueKind.String);
					rk.SetValue("OCR_SLACK_CARD_CHANNEL", (s.SlackCardChannelId ?? string.Empty).Trim(), RegistryValueKind.String);
					rk.SetValue("OCR_SLACK_RECEIPT_CHANNEL", (s.SlackReceiptChannelId ?? string.Empty).Trim(), RegistryValueKind.String);
					rk.SetValue("JAN_YAHOO_CLIENT_ID_ENC", OwnerReportManager.ProtectSecret(s.YahooClientId), RegistryValueKind.String);
					rk.SetValue("JAN_LOOKUP_APP_ID_ENC", OwnerReportManager.ProtectSecret(s.JanLookupAppId), RegistryValueKind.String);
				}
			}
			catch (Exception ex) { AppLogger.Error("OCR設定の保存に失敗しました。", ex); }
		}

		/// <summary>接続先URL（レジストリで差し替え可。既定は本番のアドレス）</summary>
		private static string ApiBase(string regName, string defaultUrl)
		{
			string v = null;
			try { v = Functions.GetRegistry(regName)?.ToString(); } catch { }
			return (string.IsNullOrWhiteSpace(v) ? defaultUrl : v.Trim()).TrimEnd('/');
		}

		private static string SlackApiBase => ApiBase("SLACK_API_BASE_URL", "https://slack.com/api");
		private static string GeminiApiBase => ApiBase("GEMINI_API_BASE_URL", "https://generativelanguage.googleapis.com");

		// =====================================================================
		// ネットワーク判定・QR生成
		// =====================================================================

		/// <summary>
		/// 稼働中の最初のIPv4アダプタから取込方式を判定する。verifyInternet=true のときはGeminiへの到達も確認する。
		/// </summary>
		public static NetworkCaptureStatus DetectNetworkEnvironment(bool verifyInternet)
		{
			var st = new NetworkCaptureStatus { Mode = NetworkCaptureMode.Offline };
			try
			{
				foreach (NetworkInterface ni in NetworkInterface.GetAllNetworkInterfaces())
				{
					if (ni.OperationalStatus != OperationalStatus.Up || ni.NetworkInterfaceType == NetworkInterfaceType.Loopback) continue;
					UnicastIPAddressInformation ua = ni.GetIPProperties().UnicastAddresses
						.FirstOrDefault(a => a.Address.AddressFamily == AddressFamily.InterNetwork && !IPAddress.IsLoopback(a.Address));
					if (ua == null) continue;
					st.LocalIpAddress = ua.Address.ToString();
					st.AdapterName = ni.Name;
					// 172.20.10.x は iPhoneのインターネット共有
					st.Mode = st.LocalIpAddress.StartsWith("172.20.10.") ? NetworkCaptureMode.IphoneTethering : NetworkCaptureMode.LocalWifiLan;
					break;
				}
				st.HasInternet = NetworkInterface.GetIsNetworkAvailable();
			}
			catch (Exception ex) { AppLogger.Error("ネットワーク判定に失敗しました。", ex); }

			st.HasGeminiApiKey = !string.IsNullOrWhiteSpace(LoadSettings().GeminiApiKey);
			if (verifyInternet && st.HasInternet)
			{
				try
				{
					using (var http = new HttpClient { Timeout = TimeSpan.FromSeconds(3) })
						http.GetAsync(GeminiApiBase).GetAwaiter().GetResult();
				}
				catch { st.HasInternet = false; }
			}
			return st;
		}

		public static Bitmap GenerateQrBitmap(string text, int size)
		{
			return QrCodeGenerator.ForInstagram(text, size, size);
		}

		// =====================================================================
		// 正規化
		// =====================================================================

		/// <summary>全角英数記号・全角スペースを半角にする</summary>
		private static string ToHalfWidth(string s)
		{
			if (string.IsNullOrEmpty(s)) return string.Empty;
			var sb = new StringBuilder(s.Length);
			foreach (char c in s)
			{
				if (c >= '！' && c <= '～') sb.Append((char)(c - 0xFEE0));
				else if (c == '　') sb.Append(' ');
				else if (c == '−' || c == '‐' || c == '―' || c == 'ー' && sb.Length > 0 && char.IsDigit(sb[sb.Length - 1])) sb.Append('-');
				else sb.Append(c);
			}
			return sb.ToString();
		}

		/// <summary>インボイス登録番号を「T+13桁」に整える（それ以外は整えた文字列のまま）</summary>
		public static string NormalizeInvoiceRegNo(string s)
		{
			if (string.IsNullOrWhiteSpace(s)) return string.Empty;
			string t = Regex.Replace(ToHalfWidth(s).ToUpperInvariant(), @"[\s\-]", "");
			if (Regex.IsMatch(t, @"^\d{13}$")) t = "T" + t;
			return t;
		}

		/// <summary>電話番号を数字のみにする（+81 は 0 に置換）</summary>
		public static string NormalizePhone(string s)
		{
			if (string.IsNullOrWhiteSpace(s)) return string.Empty;
			string t = ToHalfWidth(s).Trim();
			bool intl = t.StartsWith("+81");
			string digits = Regex.Replace(intl ? t.Substring(3) : t, @"\D", "");
			if (intl && !digits.StartsWith("0")) digits = "0" + digits;
			return digits;
		}

		/// <summary>yyyy/MM/dd 形式に（不正な日付は空文字）</summary>
		private static string FormatDate(int y, int m, int d)
		{
			try { return new DateTime(y, m, d).ToString("yyyy/MM/dd"); }
			catch { return string.Empty; }
		}

		private static readonly Regex EraDate = new Regex(@"(明治|大正|昭和|平成|令和|R\.?|H\.?|S\.?)\s*(元|\d{1,2})\s*[年./]\s*(\d{1,2})\s*[月./]\s*(\d{1,2})");
		private static readonly Regex WesternDate = new Regex(@"((?:19|20)\d{2})\s*[年/.\-]\s*(\d{1,2})\s*[月/.\-]\s*(\d{1,2})");

		/// <summary>西暦・和暦（令和 / R 等）の最初の日付を yyyy/MM/dd で返す</summary>
		private static string FindDate(string text)
		{
			Match m = EraDate.Match(text);
			if (m.Success)
			{
				int baseYear;
				switch (m.Groups[1].Value.TrimEnd('.'))
				{
					case "明治": baseYear = 1867; break;
					case "大正": baseYear = 1911; break;
					case "昭和": case "S": baseYear = 1925; break;
					case "平成": case "H": baseYear = 1988; break;
					default: baseYear = 2018; break;
				}
				int n = m.Groups[2].Value == "元" ? 1 : int.Parse(m.Groups[2].Value);
				string r = FormatDate(baseYear + n, int.Parse(m.Groups[3].Value), int.Parse(m.Groups[4].Value));
				if (r.Length > 0) return r;
			}
			m = WesternDate.Match(text);
			return m.Success ? FormatDate(int.Parse(m.Groups[1].Value), int.Parse(m.Groups[2].Value), int.Parse(m.Groups[3].Value)) : string.Empty;
		}

		private static string[] SplitLines(string text)
		{
			return (text ?? string.Empty).Replace("\r", "").Split('\n').Select(x => x.Trim()).Where(x => x.Length > 0).ToArray();
		}

		private static int ToInt(string s)
		{
			int.TryParse(Regex.Replace(s ?? "", @"[^\d]", ""), out int v);
			return v;
		}

		// =====================================================================
		// 領収書・レシートの解析
		// =====================================================================

		/// <summary>
		/// 領収書テキスト（または経費QR）を項目に分ける。
		/// 経費QRの書式：MPNEXP|v1|日付|支払先|金額|税率|勘定科目|支払方法|登録番号|摘要
		/// </summary>
		public static ReceiptExpenseOcrResult ParseReceiptExpense(string raw)
		{
			var r = new ReceiptExpenseOcrResult { RawText = raw ?? string.Empty };
			if (string.IsNullOrWhiteSpace(raw)) return r;
			// OCRが桁区切りの後に入れる空白（「2, 200」）を詰める
			string text = Regex.Replace(ToHalfWidth(raw), @"(?<=\d,)\s+(?=\d{3}(?!\d))", "");

			if (text.TrimStart().StartsWith("MPNEXP|", StringComparison.OrdinalIgnoreCase))
			{
				string[] f = text.Trim().Split('|');
				string Get(int i) => i < f.Length ? f[i].Trim() : string.Empty;
				string d = FindDate(Get(2));
				if (d.Length > 0) r.ExpenseDate = d;
				r.VendorName = Get(3);
				r.Amount = ToInt(Get(4));
				if (int.TryParse(Get(5).TrimEnd('%'), out int rate)) r.TaxRate = rate;
				if (Get(6).Length > 0) r.AccountCategory = Get(6);
				if (Get(7).Length > 0) r.PaymentMethod = Get(7);
				r.InvoiceRegNo = NormalizeInvoiceRegNo(Get(8));
				r.Memo = Get(9);
				r.EngineUsed = "経費QR（MPNEXP）";
				return r;
			}

			string[] lines = SplitLines(text);
			string date = FindDate(text);
			if (date.Length > 0) r.ExpenseDate = date;

			// 金額：合計行の金額、無ければ ¥ / 円 付きの最大額
			var amountRx = new Regex(@"\d{1,3}(?:,\d{3})+|\d+");
			foreach (string ln in lines)
			{
				if (!Regex.IsMatch(ln, "合計|お買上|お買い上げ|領収金額|ご請求|総額") || ln.Contains("点")) continue;
				int max = amountRx.Matches(ln).Cast<Match>().Select(x => ToInt(x.Value)).DefaultIfEmpty(0).Max();
				if (max > 0) { r.Amount = max; break; }
			}
			if (r.Amount == 0)
			{
				r.Amount = Regex.Matches(text, @"[¥￥\\]\s*(\d{1,3}(?:,\d{3})+|\d+)|(\d{1,3}(?:,\d{3})+|\d+)\s*円")
					.Cast<Match>().Select(x => ToInt(x.Groups[1].Value + x.Groups[2].Value)).DefaultIfEmpty(0).Max();
			}

			// 登録番号：T+13桁（登録番号の後の13桁も可）
			string compact = Regex.Replace(text, @"[ \t\-]", "");
			Match t = Regex.Match(compact, @"T(\d{13})(?!\d)");
			if (!t.Success) t = Regex.Match(compact, @"登録番号[:：]?(\d{13})(?!\d)");
			if (t.Success) r.InvoiceRegNo = "T" + t.Groups[1].Value;

			r.TaxRate = Regex.IsMatch(text, @"軽減|8\s*%") ? 8 : 10;

			if (Regex.IsMatch(text, "クレジット|カード|VISA|JCB|Master|AMEX|Diners", RegexOptions.IgnoreCase)) r.PaymentMethod = "クレジット";
			else if (text.Contains("振込")) r.PaymentMethod = "振込";
			else r.PaymentMethod = "現金";

			// 支払先：見出し・日付・金額・番号だけの行などを除いた最初の行
			r.VendorName = lines.FirstOrDefault(ln =>
				!Regex.IsMatch(ln, "^(領収書|領収証|レシート|お買上明細|御領収書)$|様|TEL|電話|登録番号|合計|^No", RegexOptions.IgnoreCase)
				&& FindDate(ln).Length == 0
				&& Regex.Replace(ln, @"[\d\s\p{P}\p{S}]", "").Length >= 2) ?? string.Empty;

			r.AccountCategory = "消耗品費";
			foreach (string[] kw in CategoryKeywords)
			{
				if (kw.Skip(1).Any(k => text.IndexOf(k, StringComparison.OrdinalIgnoreCase) >= 0)) { r.AccountCategory = kw[0]; break; }
			}
			return r;
		}

		// =====================================================================
		// 名刺・運転免許証の解析
		// =====================================================================

		/// <summary>
		/// vCard / MECARD / 名刺QR、または名刺・免許証の文字を項目に分ける。
		/// 名刺QRの書式：MPNCARD|v1|氏名|カナ|会社名|役職|電話|メール|住所|生年月日|備考
		/// </summary>
		public static CustomerCardOcrResult ParseBusinessCardOrLicense(string raw)
		{
			var r = new CustomerCardOcrResult { RawText = raw ?? string.Empty };
			if (string.IsNullOrWhiteSpace(raw)) return r;
			string text = raw.Trim();

			if (text.StartsWith("BEGIN:VCARD", StringComparison.OrdinalIgnoreCase))
			{
				ParseVCard(text, r);
				r.EngineUsed = "vCard";
			}
			else if (text.StartsWith("MECARD:", StringComparison.OrdinalIgnoreCase))
			{
				foreach (string part in text.Substring(7).Split(';'))
				{
					int c = part.IndexOf(':');
					if (c <= 0) continue;
					string k = part.Substring(0, c).Trim().ToUpperInvariant(), v = part.Substring(c + 1).Trim();
					SetCardField(r, k, k == "N" || k == "SOUND" ? string.Join(" ", v.Split(',').Where(x => x.Length > 0)) : v);
				}
				r.EngineUsed = "MECARD";
			}
			else if (text.StartsWith("MPNCARD|", StringComparison.OrdinalIgnoreCase))
			{
				string[] f = text.Split('|');
				string Get(int i) => i < f.Length ? f[i].Trim() : string.Empty;
				r.Name = Get(2); r.Kana = Get(3); r.Company = Get(4); r.Title = Get(5);
				r.Tel = NormalizePhone(Get(6)); r.Mail = Get(7); r.Address = Get(8);
				r.Birthday = FindDate(ToHalfWidth(Get(9)));
				r.Remarks = string.Join(" ", new[] { r.Title, Get(10) }.Where(x => x.Length > 0));
				r.EngineUsed = "名刺QR（MPNCARD）";
			}
			else if (Regex.IsMatch(text, "運転免許証|公安委員会"))
			{
				ParseLicenseText(ToHalfWidth(text), r);
			}
			else
			{
				ParseCardText(ToHalfWidth(text), r);
			}
			return r;
		}

		private static void SetCardField(CustomerCardOcrResult r, string key, string v)
		{
			switch (key)
			{
				case "FN": r.Name = v; break;
				case "N": if (r.Name.Length == 0) r.Name = v; break;
				case "SOUND": case "X-PHONETIC-NAME": r.Kana = v; break;
				case "ORG": r.Company = v; break;
				case "TITLE": r.Title = v; break;
				case "TEL": if (r.Tel.Length == 0) r.Tel = NormalizePhone(v); break;
				case "EMAIL": if (r.Mail.Length == 0) r.Mail = v; break;
				case "ADR": r.Address = v; break;
				case "BDAY":
					string d = Regex.Replace(v, @"\D", "");
					r.Birthday = d.Length == 8 ? FormatDate(int.Parse(d.Substring(0, 4)), int.Parse(d.Substring(4, 2)), int.Parse(d.Substring(6, 2))) : string.Empty;
					break;
				case "NOTE": r.Remarks = v; break;
			}
		}

		private static void ParseVCard(string text, CustomerCardOcrResult r)
		{
			string kanaLast = "", kanaFirst = "", note = "";
			// 折り返し行（先頭が空白）を前の行へ連結
			foreach (string line in Regex.Replace(text.Replace("\r", ""), @"\n[ \t]", "").Split('\n'))
			{
				int c = line.IndexOf(':');
				if (c <= 0) continue;
				string key = line.Substring(0, c).Split(';')[0].Trim().ToUpperInvariant();
				int dot = key.IndexOf('.');
				if (dot >= 0) key = key.Substring(dot + 1); // item1.TEL 等
				string v = line.Substring(c + 1).Replace("\\,", ",").Replace("\\;", ";").Replace("\\n", " ").Trim();
				switch (key)
				{
					case "N": v = string.Join(" ", v.Split(';').Take(2).Where(x => x.Length > 0)); break;
					case "ORG": v = v.Replace(';', ' ').Trim(); break;
					case "ADR": v = string.Join(" ", Enumerable.Reverse(v.Split(';')).Where(x => x.Trim().Length > 0)); break;
					case "X-PHONETIC-LAST-NAME": kanaLast = v; continue;
					case "X-PHONETIC-FIRST-NAME": kanaFirst = v; continue;
					case "NOTE": note = v; continue;
				}
				SetCardField(r, key, v);
			}
			if (r.Kana.Length == 0) r.Kana = (kanaLast + " " + kanaFirst).Trim();
			r.Remarks = string.Join(" ", new[] { r.Title, note }.Where(x => x.Length > 0));
		}

		private static void ParseLicenseText(string text, CustomerCardOcrResult r)
		{
			r.DocSubType = "運転免許証";
			foreach (string ln in SplitLines(text))
			{
				Match m = Regex.Match(ln, @"^氏\s*名\s*[:：]?\s*(.+?)\s*(?=明治|大正|昭和|平成|令和|(?:19|20)\d{2}年|$)");
				if (m.Success && r.Name.Length == 0) r.Name = m.Groups[1].Value.Trim();
				m = Regex.Match(ln, @"^住\s*所\s*[:：]?\s*(.+)$");
				if (m.Success && r.Address.Length == 0) r.Address = m.Groups[1].Value.Trim();
				if (r.Birthday.Length == 0 && ln.Contains("生")) r.Birthday = FindDate(ln);
			}
		}

		private static void ParseCardText(string text, CustomerCardOcrResult r)
		{
			r.DocSubType = "名刺";
			Match mail = Regex.Match(text, @"[\w.+\-]+@[\w\-]+(\.[\w\-]+)+");
			if (mail.Success) r.Mail = mail.Value;
			string[] lines = SplitLines(text);
			// 電話：FAX行を除き、携帯番号を優先
			var tels = lines.Where(ln => !Regex.IsMatch(ln, "FAX|Fax|fax"))
				.SelectMany(ln => Regex.Matches(ln, @"(?:\+81[\s\-]?|0)\d{1,4}[\s\-()]*\d{1,4}[\s\-()]*\d{3,4}").Cast<Match>())
				.Select(m => NormalizePhone(m.Value)).Where(t => t.Length >= 10 && t.Length <= 11).ToList();
			r.Tel = tels.FirstOrDefault(t => Regex.IsMatch(t, "^0[789]0")) ?? tels.FirstOrDefault() ?? string.Empty;

			var titleRx = new Regex("代表取締役|取締役|社長|部長|課長|係長|主任|店長|マネージャー|Manager|Director|CEO", RegexOptions.IgnoreCase);
			foreach (string ln in lines)
			{
				if (r.Company.Length == 0 && Regex.IsMatch(ln, @"株式会社|有限会社|合同会社|合資会社|\(株\)|\(有\)|法人|事務所|Co\.|Inc\.|Corporation|Ltd", RegexOptions.IgnoreCase)) { r.Company = ln; continue; }
				if (r.Address.Length == 0 && Regex.IsMatch(ln, @"〒|^.{2,3}[都道府県].+[市区町村郡]"))
				{
					r.Address = Regex.Replace(ln, @"〒?\s*\d{3}-?\d{4}", "").Trim();
					continue;
				}
				if (r.Title.Length == 0 && titleRx.IsMatch(ln))
				{
					// 「営業部長 山田 太郎」のように役職と氏名が同じ行にある場合は分ける
					Match m = Regex.Match(ln, @"^(.*(?:" + titleRx + @"))\s+(\S.*)$");
					r.Title = m.Success ? m.Groups[1].Value.Trim() : ln;
					if (m.Success && r.Name.Length == 0) r.Name = m.Groups[2].Value.Trim();
					continue;
				}
				if (Regex.IsMatch(ln, @"@|https?:|www\.|\d{2,}")) continue;
				if (r.Kana.Length == 0 && Regex.IsMatch(ln, @"^[\p{IsKatakana}\p{IsHiragana}\s]+$")) { r.Kana = ln; continue; }
				if (r.Name.Length == 0 && ln.Length <= 12) r.Name = ln;
			}
			r.Remarks = r.Title;
		}

		// =====================================================================
		// 画像の解析（QR → Gemini → ローカルOCR）
		// =====================================================================

		public static Task<ReceiptExpenseOcrResult> AnalyzeReceiptImageAsync(string imagePath)
		{
			return Task.Run(() =>
			{
				string qr = TryDecodeQr(imagePath);
				if (qr.Length > 0)
				{
					ReceiptExpenseOcrResult q = ParseReceiptExpense(qr);
					q.EngineUsed = "QRコード読取" + (q.EngineUsed.Length > 0 ? "・" + q.EngineUsed : "");
					return q;
				}
				string text = ReadImageText(imagePath, out string engine);
				ReceiptExpenseOcrResult r = ParseReceiptExpense(text);
				r.EngineUsed = engine;
				return r;
			});
		}

		public static Task<CustomerCardOcrResult> AnalyzeCustomerCardImageAsync(string imagePath)
		{
			return Task.Run(() =>
			{
				string qr = TryDecodeQr(imagePath);
				if (qr.Length > 0)
				{
					CustomerCardOcrResult q = ParseBusinessCardOrLicense(qr);
					q.EngineUsed = "QRコード読取" + (q.EngineUsed.Length > 0 ? "・" + q.EngineUsed : "");
					return q;
				}
				string text = ReadImageText(imagePath, out string engine);
				CustomerCardOcrResult r = ParseBusinessCardOrLicense(text);
				r.EngineUsed = engine;
				return r;
			});
		}

		/// <summary>画像内のQRコードを読む（無ければ空文字）</summary>
		private static string TryDecodeQr(string imagePath)
		{
			try
			{
				using (var bmp = new Bitmap(imagePath))
				{
					var reader = new BarcodeReader
					{
						AutoRotate = true,
						Options = new DecodingOptions { TryHarder = true, CharacterSet = "UTF-8", PossibleFormats = new[] { BarcodeFormat.QR_CODE } }
					};
					return reader.Decode(bmp)?.Text ?? string.Empty;
				}
			}
			catch (Exception ex)
			{
				AppLogger.Error("QRコードの読取に失敗しました。", ex);
				return string.Empty;
			}
		}

		/// <summary>画像の文字を読む。Geminiキーがあり接続中ならGemini、失敗時・未設定時はローカルOCR。</summary>
		private static string ReadImageText(string imagePath, out string engine)
		{
			string key = LoadSettings().GeminiApiKey;
			if (!string.IsNullOrWhiteSpace(key) && NetworkInterface.GetIsNetworkAvailable())
			{
				string g = GeminiReadText(imagePath, key.Trim());
				if (!string.IsNullOrWhiteSpace(g)) { engine = "Gemini AI OCR"; return g; }
			}
			engine = "ローカルOCR（tesseract）";
			return RunTesseract(imagePath);
		}

		private static string GeminiReadText(string imagePath, string key)
		{
			try
			{
				byte[] img = File.ReadAllBytes(imagePath);
				bool png = img.Length > 4 && img[0] == 0x89 && img[1] == 0x50;
				var body = new Dictionary<string, object>
				{
					["contents"] = new object[]
					{
						new Dictionary<string, object>
						{
							["parts"] = new object[]
							{
								new Dictionary<string, object> { ["text"] = "この画像（領収書・レシート・名刺・運転免許証）に写っている文字を、行ごとにそのまま書き起こしてください。説明は不要です。" },
								new Dictionary<string, object> { ["inline_data"] = new Dictionary<string, object> { ["mime_type"] = png ? "image/png" : "image/jpeg", ["data"] = Convert.ToBase64String(img) } }
							}
						}
					}
				};
				var js = new JavaScriptSerializer { MaxJsonLength = int.MaxValue };
				string url = GeminiApiBase + "/v1beta/models/" + GeminiModel + ":generateContent?key=" + Uri.EscapeDataString(key);
				using (var http = new HttpClient { Timeout = TimeSpan.FromSeconds(60) })
				using (var content = new StringContent(js.Serialize(body), Encoding.UTF8, "application/json"))
				using (HttpResponseMessage resp = http.PostAsync(url, content).GetAwaiter().GetResult())
				{
					string json = resp.Content.ReadAsStringAsync().GetAwaiter().GetResult();
					if (!resp.IsSuccessStatusCode)
					{
						AppLogger.Error("Gemini OCRエラー: " + (int)resp.StatusCode + " " + json, null);
						return string.Empty;
					}
					dynamic d = js.DeserializeObject(json);
					var sb = new StringBuilder();
					foreach (dynamic part in d["candidates"][0]["content"]["parts"]) sb.AppendLine((string)part["text"]);
					return sb.ToString();
				}
			}
			catch (Exception ex)
			{
				AppLogger.Error("Gemini OCRに失敗しました。", ex);
				return string.Empty;
			}
		}

		/// <summary>tesseract コマンド（jpn+eng）で画像の文字を読む</summary>
		private static string RunTesseract(string imagePath)
		{
			try
			{
				var psi = new ProcessStartInfo("tesseract", "\"" + imagePath + "\" stdout -l jpn+eng")
				{
					UseShellExecute = false,
					RedirectStandardOutput = true,
					RedirectStandardError = true,
					CreateNoWindow = true,
					StandardOutputEncoding = Encoding.UTF8
				};
				psi.EnvironmentVariables["OMP_THREAD_LIMIT"] = "1"; // 混んだマシンでは複数スレッドだと数分かかる
				using (Process p = Process.Start(psi))
				{
					Task<string> err = p.StandardError.ReadToEndAsync();
					string text = p.StandardOutput.ReadToEnd();
					p.WaitForExit(60000);
					if (p.ExitCode != 0) AppLogger.Error("tesseract: " + err.Result, null);
					// 日本語の文字間に入る空白を詰める
					return Regex.Replace(text, @"(?<=[^\x00-\x7F])[ \t]+(?=[^\x00-\x7F])", "");
				}
			}
			catch (Exception ex)
			{
				AppLogger.Error("ローカルOCR（tesseract）を実行できませんでした。", ex);
				return string.Empty;
			}
		}

		// =====================================================================
		// Slack 写真取込
		// =====================================================================

		private static HttpClient SlackClient(string token)
		{
			var http = new HttpClient { Timeout = TimeSpan.FromSeconds(20) };
			http.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", (token ?? string.Empty).Trim());
			return http;
		}

		/// <summary>モードのチャンネルから画像付き投稿を新しい順に取得する（Item2はエラー文、成功時は空）</summary>
		public static async Task<Tuple<List<SlackPhotoEntry>, string>> FetchRecentSlackPhotosAsync(SmartOcrMode mode, int limit)
		{
			var list = new List<SlackPhotoEntry>();
			OcrIntegrationSettings cfg = LoadSettings();
			if (!cfg.HasSlackFor(mode))
				return Tuple.Create(list, "Slack Bot Token とチャンネルIDを「OCR・Slack設定」で登録してください。");
			string ch = cfg.SlackChannelFor(mode);
			try
			{
				using (HttpClient http = SlackClient(cfg.SlackBotToken))
				{
					string json = await http.GetStringAsync(SlackApiBase + "/conversations.history?channel=" + Uri.EscapeDataString(ch) + "&limit=" + Math.Max(1, limit));
					var d = (Dictionary<string, object>)new JavaScriptSerializer { MaxJsonLength = int.MaxValue }.DeserializeObject(json);
					if (!(d.TryGetValue("ok", out object ok) && ok is bool b && b))
						return Tuple.Create(list, "Slackエラー：" + (d.TryGetValue("error", out object e) ? e : "unknown"));
					if (!d.TryGetValue("messages", out object msgs) || !(msgs is object[] arr)) return Tuple.Create(list, string.Empty);
					foreach (Dictionary<string, object> m in arr.OfType<Dictionary<string, object>>())
					{
						string ts = Str(m, "ts");
						bool imported = m.TryGetValue("reactions", out object rx) && rx is object[] ra
							&& ra.OfType<Dictionary<string, object>>().Any(x => Str(x, "name") == ImportedReaction);
						if (!m.TryGetValue("files", out object fo) || !(fo is object[] files)) continue;
						foreach (Dictionary<string, object> f in files.OfType<Dictionary<string, object>>())
						{
							if (!Str(f, "mimetype").StartsWith("image/")) continue;
							string url = Str(f, "url_private_download");
							double.TryParse(ts, NumberStyles.Float, CultureInfo.InvariantCulture, out double sec);
							list.Add(new SlackPhotoEntry
							{
								AlreadyImported = imported,
								ChannelId = ch,
								MessageTs = ts,
								FileName = Str(f, "name"),
								Comment = Str(m, "text"),
								DownloadUrl = url.Length > 0 ? url : Str(f, "url_private"),
								PostedAtText = DateTimeOffset.FromUnixTimeMilliseconds((long)(sec * 1000)).LocalDateTime.ToString("MM/dd HH:mm")
							});
						}
					}
				}
				return Tuple.Create(list, string.Empty);
			}
			catch (Exception ex)
			{
				AppLogger.Error("Slack写真一覧の取得に失敗しました。", ex);
				return Tuple.Create(list, "Slackに接続できませんでした：" + ex.Message);
			}
		}

		private static string Str(Dictionary<string, object> d, string key)
		{
			return d.TryGetValue(key, out object v) && v != null ? v.ToString() : string.Empty;
		}

		/// <summary>Slackの画像をボットトークン付きで取得する（失敗時は null）</summary>
		public static async Task<byte[]> DownloadSlackImageBytesAsync(string url)
		{
			if (string.IsNullOrWhiteSpace(url)) return null;
			try
			{
				using (HttpClient http = SlackClient(LoadSettings().SlackBotToken))
				using (HttpResponseMessage resp = await http.GetAsync(url))
				{
					// 権限不足時はログイン画面（HTML）が返るため画像以外は失敗扱い
					string type = resp.Content.Headers.ContentType?.MediaType ?? string.Empty;
					if (!resp.IsSuccessStatusCode || type.StartsWith("text/")) return null;
					return await resp.Content.ReadAsByteArrayAsync();
				}
			}
			catch (Exception ex)
			{
				AppLogger.Error("Slack画像のダウンロードに失敗しました。", ex);
				return null;
			}
		}

		/// <summary>取込済みの印として投稿に ✅ リアクションを付ける</summary>
		public static async Task MarkSlackMessageImportedAsync(string channelId, string ts)
		{
			if (string.IsNullOrWhiteSpace(channelId) || string.IsNullOrWhiteSpace(ts)) return;
			try
			{
				using (HttpClient http = SlackClient(LoadSettings().SlackBotToken))
				using (var form = new FormUrlEncodedContent(new Dictionary<string, string> { ["channel"] = channelId, ["timestamp"] = ts, ["name"] = ImportedReaction }))
				using (HttpResponseMessage resp = await http.PostAsync(SlackApiBase + "/reactions.add", form))
				{
					string json = await resp.Content.ReadAsStringAsync();
					if (!json.Contains("\"ok\":true") && !json.Contains("already_reacted")) AppLogger.Error("Slackリアクション付与エラー: " + json, null);
				}
			}
			catch (Exception ex)
			{
				AppLogger.Error("Slackリアクションの付与に失敗しました。", ex);
			}
		}
	}
}
