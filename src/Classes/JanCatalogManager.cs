/*
 * Reads and extends a local SQLite barcode dictionary of liquor products. Every read resolves the
 * database path and opens a fresh read-only connection, so callers need no setup beyond the file
 * existing, and a missing file yields empty or null results instead of errors.
 * FindByJanWithOnlineFallback runs a fixed chain: local lookup, a network check, the stored keys,
 * two online services in order, JSON parsing into an entry, and an insert-if-absent back into the
 * same file. Search and SuggestBestMatchingItemId compare text through NormalizeSearchToken, which
 * also builds the SEARCH_NORM column on insert, so stored and typed text are folded the same way.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SQLite;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Net.NetworkInformation;
using System.Text;
using System.Text.RegularExpressions;

namespace ObtaFen.Net.Classes
{
	/// <summary>
	/// JAN辞書 DB/jan_catalog.db の読み書き・照合
	/// JAN検索・バーコード照合の道具
	/// </summary>
	public static class JanCatalogManager
	{
		/// <summary>
		/// File name looked up inside a DB folder under both the working directory and the
		/// executable directory.
		/// </summary>
		public const string CatalogFileName = "jan_catalog.db";

		/// <summary>
		/// 接続先を差し替え可能にする(テスト検証用：シャドウコピーで本物のDB配置を汚さず検証するため)
		/// </summary>
		public static string OverrideCatalogPath { get; set; }

		/// <summary>
		/// テスト検証用：オフライン状態を強制する(true時はネットワーク判定を行わずローカル辞書のみで検索)
		/// </summary>
		public static bool ForceOfflineForTest { get; set; }

		/// <summary>
		/// DB配置ルール:cwd直下/DB/を最優先→exe直下/DB/にフォールバック
		/// </summary>
		public static string ResolveCatalogPath()
		{
			// An override is used only when its file really exists; otherwise resolution falls
			// through to the normal locations.
			if (!string.IsNullOrWhiteSpace(OverrideCatalogPath) && File.Exists(OverrideCatalogPath))
				return OverrideCatalogPath;

			// The working-directory copy takes priority, so when both copies exist the one under
			// the current directory is used.
			string cwdCandidate = Path.Combine(Directory.GetCurrentDirectory(), "DB", CatalogFileName);
			if (File.Exists(cwdCandidate)) return cwdCandidate;

			string exeCandidate = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "DB", CatalogFileName);
			if (File.Exists(exeCandidate)) return exeCandidate;

			// どちらにもない場合、cwd基準のパスを返す
			return cwdCandidate;
		}

		/// <summary>
		/// Repeats the path resolution and is true only when the resolved file exists, because the
		/// final fallback path may not.
		/// </summary>
		public static bool IsAvailable()
		{
			string path = ResolveCatalogPath();
			return !string.IsNullOrWhiteSpace(path) && File.Exists(path);
		}

		/// <summary>
		/// 読み取り専用で開くための接続文字列
		/// </summary>
		private static string CreateReadOnlyConnectionString(string dbPath)
		{
			// Lookups open the file read-only; only UpsertCatalogEntry opens it writable.
			SQLiteConnectionStringBuilder builder = new SQLiteConnectionStringBuilder();
			builder.DataSource = dbPath;
			builder.Version = 3;
			builder.ReadOnly = true;
			return builder.ToString();
		}

		public static int GetTotalCount()
		{
			string path = ResolveCatalogPath();
			if (!File.Exists(path)) return 0;
			try
			{
				using (SQLiteConnection conn = new SQLiteConnection(CreateReadOnlyConnectionString(path)))
				{
					conn.Open();
					using (SQLiteCommand cmd = conn.CreateCommand())
					{
						cmd.CommandText = "SELECT COUNT(*) FROM M_JAN_CATALOG";
						object v = cmd.ExecuteScalar();
						int n;
						// The count is parsed from its text, so the exact numeric type the
						// provider returns does not matter; a null or unparsable value gives 0.
						return v != null && int.TryParse(v.ToString(), out n) ? n : 0;
					}
				}
			}
			catch (Exception ex)
			{
				// Errors are logged and reported as 0, so an unreadable catalog looks the same to
				// callers as an empty one.
				AppLogger.Error("JanCatalogManager.GetTotalCount", ex);
				return 0;
			}
		}

		public static List<string> GetGenres()
		{
			List<string> list = new List<string>();
			string path = ResolveCatalogPath();
			if (!File.Exists(path)) return list;
			try
			{
				using (SQLiteConnection conn = new SQLiteConnection(CreateReadOnlyConnectionString(path)))
				{
					conn.Open();
					using (SQLiteCommand cmd = conn.CreateCommand())
					{
						// Empty genres are excluded, and SQL returns the list deduplicated and
						// sorted.
						cmd.CommandText = "SELECT DISTINCT GENRE FROM M_JAN_CATALOG WHERE GENRE <> '' ORDER BY GENRE";
						using (SQLiteDataReader r = cmd.ExecuteReader())
						{
							while (r.Read())
							{
								list.Add(Convert.ToString(r[0]) ?? string.Empty);
							}
						}
					}
				}
			}
			catch (Exception ex)
			{
				AppLogger.Error("JanCatalogManager.GetGenres", ex);
			}
			return list;
		}

		public static JanCatalogEntry FindByJan(string rawCode)
		{
			// Normalizing here lets callers pass raw scanner text; a blank result means there is
			// nothing to look up.
			string code = InventoryManager.NormalizeBarcode(rawCode);
			if (string.IsNullOrWhiteSpace(code)) return null;

			string path = ResolveCatalogPath();
			if (!File.Exists(path)) return null;

			// 12桁UPC-Aとして保存されているケースを13桁JANで引いた時の救済(および逆)
			List<string> candidates = new List<string> { code };
			// The exact code is always tried first; for example a 12-digit 123456789012 is also
			// tried as 0123456789012, and a 13-digit 0123456789012 also as 123456789012.
			if (code.Length == 12 && code.All(char.IsDigit)) candidates.Add("0" + code);
			else if (code.Length == 13 && code.StartsWith("0") && code.All(char.IsDigit)) candidates.Add(code.Substring(1));

			try
			{
				using (SQLiteConnection conn = new SQLiteConnection(CreateReadOnlyConnectionString(path)))
				{
					conn.Open();
					using (SQLiteCommand cmd = conn.CreateCommand())
					{
						cmd.CommandText = @"
SELECT JAN_CODE, CODE_TYPE, GENRE, LIQUOR_TYPE, ITEM_NAME, MAKER_NAME, BRAND_NAME, VOLUME, ALCOHOL, ORIGIN, WINE_COLOR
FROM M_JAN_CATALOG
WHERE JAN_CODE = @JAN
LIMIT 1";
						// One parameter object is reused and only its value changes per candidate;
						// the first candidate that finds a row wins.
						SQLiteParameter p = cmd.Parameters.Add("@JAN", DbType.String);
						foreach (string candidate in candidates)
						{
							p.Value = candidate;
							using (SQLiteDataReader r = cmd.ExecuteReader())
							{
								if (r.Read()) return MapReader(r);
							}
						}
					}
				}
			}
			catch (Exception ex)
			{
				AppLogger.Error("JanCatalogManager.FindByJan", ex);
			}
			// Null covers not found, no catalog file, and an error already logged.
			return null;
		}

		public static List<JanCatalogEntry> Search(string keyword, string genre = "", int limit = 100)
		{
			List<JanCatalogEntry> list = new List<JanCatalogEntry>();
			string path = ResolveCatalogPath();
			if (!File.Exists(path)) return list;

			// The keyword is folded the same way as SEARCH_NORM and split on spaces, and every
			// term must appear (AND) in any order; an empty keyword gives no terms, so only the
			// genre filter and the limit apply.
			string normalized = NormalizeSearchToken(keyword);
			string[] terms = normalized.Split(new char[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);

			try
			{
				using (SQLiteConnection conn = new SQLiteConnection(CreateReadOnlyConnectionString(path)))
				{
					conn.Open();
					using (SQLiteCommand cmd = conn.CreateCommand())
					{
						StringBuilder sb = new StringBuilder();
						sb.Append(@"
SELECT JAN_CODE, CODE_TYPE, GENRE, LIQUOR_TYPE, ITEM_NAME, MAKER_NAME, BRAND_NAME, VOLUME, ALCOHOL, ORIGIN, WINE_COLOR
FROM M_JAN_CATALOG
WHERE 1 = 1");
						// Genre is an exact match after trimming; a blank genre means all genres.
						if (!string.IsNullOrWhiteSpace(genre))
						{
							sb.Append(" AND GENRE = @GENRE");
							cmd.Parameters.AddWithValue("@GENRE", genre.Trim());
						}
						for (int i = 0; i < terms.Length; i++)
						{
							string pname = "@T" + i;
							// Terms are bound as parameters @T0, @T1 and so on, each wrapped in %
							// so it can match anywhere in SEARCH_NORM.
							sb.Append(" AND SEARCH_NORM LIKE " + pname);
							cmd.Parameters.AddWithValue(pname, "%" + terms[i] + "%");
						}
						// Rows that have a liquor type come first, then rows are ordered by item
						// name.
						sb.Append(" ORDER BY CASE WHEN LIQUOR_TYPE <> '' THEN 0 ELSE 1 END, ITEM_NAME ASC LIMIT @LIM");
						// The limit is clamped to 1..500, so 0 becomes 1 and 1000 becomes 500.
						cmd.Parameters.AddWithValue("@LIM", Math.Max(1, Math.Min(500, limit)));
						cmd.CommandText = sb.ToString();

						using (SQLiteDataReader r = cmd.ExecuteReader())
						{
							while (r.Read()) list.Add(MapReader(r));
						}
					}
				}
			}
			catch (Exception ex)
			{
				AppLogger.Error("JanCatalogManager.Search", ex);
			}
			return list;
		}

		/// <summary>
		/// JAN辞書候補の商品名と既存在庫品目の商品名の類似度スコアから、既存在庫品目のIDを自動提案する
		/// </summary>
		public static int SuggestBestMatchingItemId(JanCatalogEntry entry, List<InventoryItemRow> existingItems)
		{
			// A result of 0 means no suggestion.
			if (entry == null || existingItems == null || existingItems.Count == 0) return 0;
			string search = NormalizeSearchToken(entry.ItemName);
			if (string.IsNullOrEmpty(search)) return 0;

			int bestId = 0;
			int bestScore = 0;
			foreach (InventoryItemRow item in existingItems)
			{
				string target = NormalizeSearchToken(item.ItemName);
				if (string.IsNullOrEmpty(target)) continue;

				int score = 0;
				// Example: catalog name "yamazaki 12 700ml" against stock name "yamazaki" takes
				// the next branch, because the stock name is contained and is 8 characters long,
				// giving 200 + 8*15 = 320.
				if (search == target)
				{
					score = 1000;
				}
				else if (search.Contains(target) && target.Length >= 2)
				{
					score = 200 + target.Length * 15;
				}
				else if (target.Contains(search) && search.Length >= 2)
				{
					score = 180 + search.Length * 10;
				}
				else
				{
					// In this branch each stock-name word of 2 or more characters found in the
					// catalog name adds 40 + 8 per character; a single 3-character word adds 64,
					// which is below 70 unless the bonus below lifts it to 84.
					foreach (string term in target.Split(new char[] { ' ' }, StringSplitOptions.RemoveEmptyEntries))
					{
						if (term.Length >= 2 && search.Contains(term)) score += 40 + term.Length * 8;
					}
				}

				// Stock items with no barcode yet get +20, which favours items that still need
				// one.
				if (score > 0 && string.IsNullOrWhiteSpace(item.JanCode)) score += 20;

				// The comparison is strictly greater, so on a tie the earlier item in the list is
				// kept.
				if (score > bestScore)
				{
					bestScore = score;
					bestId = item.ItemId;
				}
			}
			// A best score under 70 is treated as no match.
			return bestScore >= 70 ? bestId : 0;
		}

		/// <summary>
		/// JAN辞書候補のジャンルからカテゴリを提案する
		/// </summary>
		public static int SuggestCategoryId(JanCatalogEntry entry, List<KeyValuePair<int, string>> categories)
		{
			if (categories == null || categories.Count == 0) return 0;
			// With no entry the first category is the default; it is also the final fallback at
			// the end.
			if (entry == null) return categories[0].Key;

			string genre = entry.Genre ?? string.Empty;

			foreach (KeyValuePair<int, string> cat in categories)
			{
				// First pass: a category whose name contains the genre text, ignoring case.
				if (!string.IsNullOrWhiteSpace(genre) && cat.Value.IndexOf(genre, StringComparison.OrdinalIgnoreCase) >= 0) return cat.Key;
			}

			string[] candidates;
			// Second pass: a keyword list chosen by genre family; for each keyword all categories
			// are scanned before the next keyword, so earlier keywords take priority.
			if (genre.Contains("シャンパン")) candidates = new string[] { "シャンパン", "スパークリング", "ボトル", "ワイン", "ドリンク" };
			else if (genre.Contains("ワイン")) candidates = new string[] { "ワイン", "ボトル", "ドリンク" };
			else if (genre.Contains("焼酎")) candidates = new string[] { "焼酎", "ボトル", "ドリンク" };
			else if (genre.Contains("ウイスキー") || genre.Contains("スコッチ") || genre.Contains("バーボン") || genre.Contains("ブランデー")) candidates = new string[] { "ボトル", "ウイスキー", "ウィスキー", "洋酒", "ブランデー", "ドリンク" };
			else candidates = new string[] { "ボトル", "ドリンク", "酒", "洋酒" };

			foreach (string cnd in candidates)
			{
				foreach (KeyValuePair<int, string> cat in categories)
				{
					if (cat.Value.IndexOf(cnd, StringComparison.OrdinalIgnoreCase) >= 0) return cat.Key;
				}
			}
			return categories[0].Key;
		}

		public static string NormalizeSearchToken(string input)
		{
			if (string.IsNullOrWhiteSpace(input)) return string.Empty;
			StringBuilder sb = new StringBuilder(input.Length);
			foreach (char ch in input)
			{
				if (ch >= 'Ａ' && ch <= 'Ｚ') sb.Append((char)('a' + (ch - 'Ａ')));		 // 全角英大
				else if (ch >= 'ａ' && ch <= 'ｚ') sb.Append((char)('a' + (ch - 'ａ')));	 // 全角英小
				else if (ch >= '０' && ch <= '９') sb.Append((char)('0' + (ch - '０')));	 // 全角数字
				else if (ch == '　' || ch == '\t' || ch == '\r' || ch == '\n') sb.Append(' ');
				else sb.Append(char.ToLowerInvariant(ch));
			}
			string result = sb.ToString();
			// Spelling variants of whisky and vodka are unified, so either spelling in stored or
			// typed text matches.
			result = result.Replace("ウィスキー", "ウイスキー").Replace("ウヰスキー", "ウイスキー").Replace("ウオッカ", "ウォッカ");
			while (result.Contains("  ")) result = result.Replace("  ", " ");
			return result.Trim();
		}

		/// <summary>
		/// The column names must match the SELECT lists in FindByJan and Search; null columns
		/// become empty strings.
		/// </summary>
		private static JanCatalogEntry MapReader(IDataRecord r)
		{
			return new JanCatalogEntry
			{
				JanCode = Convert.ToString(r["JAN_CODE"]) ?? string.Empty,
				CodeType = Convert.ToString(r["CODE_TYPE"]) ?? string.Empty,
				Genre = Convert.ToString(r["GENRE"]) ?? string.Empty,
				LiquorType = Convert.ToString(r["LIQUOR_TYPE"]) ?? string.Empty,
				ItemName = Convert.ToString(r["ITEM_NAME"]) ?? string.Empty,
				MakerName = Convert.ToString(r["MAKER_NAME"]) ?? string.Empty,
				BrandName = Convert.ToString(r["BRAND_NAME"]) ?? string.Empty,
				Volume = Convert.ToString(r["VOLUME"]) ?? string.Empty,
				Alcohol = Convert.ToString(r["ALCOHOL"]) ?? string.Empty,
				Origin = Convert.ToString(r["ORIGIN"]) ?? string.Empty,
				WineColor = Convert.ToString(r["WINE_COLOR"]) ?? string.Empty
			};
		}

		// ─── Yahoo!ショッピングAPI/JANCODE LOOKUP API によるオンライン自動検索＆ローカル辞書差分登録 ───

		/// <summary>
		/// ローカル辞書(jan_catalog.db)でヒットしなかったJANをオンライン検索し、自動取得結果をローカル辞書へ差分登録する統合窓口
		/// 方針:
		/// (1)ローカル辞書でヒットしたら外部へ一切問い合わせない
		/// (2)ネットワーク非導通時はローカル検索のみ
		/// (3)本メソッドはオンライン取得+ローカル差分登録まで、画面表示は呼び出し側
		/// </summary>
		public static JanCatalogEntry FindByJanWithOnlineFallback(string rawCode, out string statusNote)
		{
			// On a local hit or a blank code the status note stays empty.
			statusNote = string.Empty;
			string code = InventoryManager.NormalizeBarcode(rawCode);
			if (string.IsNullOrWhiteSpace(code)) return null;

			// FindByJan normalizes the code again and also tries the 12/13-digit variants.
			JanCatalogEntry local = FindByJan(code);
			if (local != null) return local;

			// This check only reports whether some network adapter is up, not whether the services
			// are reachable; unreachable hosts end as null results from the query methods.
			if (ForceOfflineForTest || !NetworkInterface.GetIsNetworkAvailable())
			{
				statusNote = "オフラインのためローカル辞書のみ検索しました";
				return null;
			}

			OcrIntegrationSettings settings = SmartOcrManager.LoadSettings();
			// In this case the status note stays empty, unlike the offline and not-found cases.
			if (!settings.HasOnlineJanApi)
			{
				// APIキー未登録時は外部へ問い合わせない
				return null;
			}

			JanCatalogEntry onlineHit = null;
			if (!string.IsNullOrWhiteSpace(settings.YahooClientId))
			{
				onlineHit = QueryYahooShoppingApi(code, settings.YahooClientId);
			}
			// The second service is tried only when the first is not configured or found nothing.
			if (onlineHit == null && !string.IsNullOrWhiteSpace(settings.JanLookupAppId))
			{
				onlineHit = QueryJanCodeLookupApi(code, settings.JanLookupAppId);
			}
			if (onlineHit == null)
			{
				statusNote = "公式APIでも該当商品が見つかりませんでした";
				return null;
			}

			// The insert result only changes the message; it is true whenever the statement ran,
			// even if an existing row was kept, and false when there is no catalog file.
			bool inserted = UpsertCatalogEntry(onlineHit);
			onlineHit.FromOnlineApi = true;
			statusNote = inserted
				? onlineHit.ApiSourceName + "から自動取得し、ローカルJAN辞書へ差分登録しました"
				: onlineHit.ApiSourceName + "から自動取得しました";
			return onlineHit;
		}

		/// <summary>
		/// One client is shared by both services; the 3.5-second timeout bounds how long a scan
		/// blocks, because the calls wait synchronously.
		/// </summary>
		private static readonly HttpClient _apiHttp = new HttpClient { Timeout = TimeSpan.FromMilliseconds(3500) };

		/// <summary>
		/// API接続先(レジストリ HKCU\Software\ObtaFen\data の値、未設定なら公式URL)
		/// </summary>
		private static string GetApiBaseUrl(string registryKey, string defaultUrl)
		{
			string url = Convert.ToString(Functions.GetRegistry(registryKey));
			return string.IsNullOrWhiteSpace(url) ? defaultUrl : url.Trim();
		}

		private static JanCatalogEntry QueryYahooShoppingApi(string janCode, string clientId)
		{
			try
			{
				// Up to 3 results are requested, but only the first hit is parsed.
				string url = GetApiBaseUrl("JAN_YAHOO_API_URL", "https://shopping.yahooapis.jp/ShoppingWebService/V3/itemSearch") + "?appid=" + Uri.EscapeDataString(clientId) + "&jan_code=" + Uri.EscapeDataString(janCode) + "&results=3";
				// The call blocks on GetResult; a non-success status or any exception, including a
				// timeout, gives null so the caller can move to the next service.
				using (HttpResponseMessage resp = _apiHttp.GetAsync(url).GetAwaiter().GetResult())
				{
					if (!resp.IsSuccessStatusCode) return null;
					string json = resp.Content.ReadAsStringAsync().GetAwaiter().GetResult();
					return ParseYahooItemSearchJson(janCode, json);
				}
			}
			catch { return null; }
		}

		private static JanCatalogEntry QueryJanCodeLookupApi(string janCode, string appId)
		{
			try
			{
				// Asks for a single hit, matched by code.
				string url = GetApiBaseUrl("JAN_LOOKUP_API_URL", "https://api.jancodelookup.com/") + "?appId=" + Uri.EscapeDataString(appId) + "&query=" + Uri.EscapeDataString(janCode) + "&hits=1&type=code";
				using (HttpResponseMessage resp = _apiHttp.GetAsync(url).GetAwaiter().GetResult())
				{
					if (!resp.IsSuccessStatusCode) return null;
					string json = resp.Content.ReadAsStringAsync().GetAwaiter().GetResult();
					return ParseJanLookupApiJson(janCode, json);
				}
			}
			catch { return null; }
		}

		/// <summary>
		/// Yahooショッピング商品検索API(JSON)レスポンスから商品名等を抽出(依存ライブラリ追加を避けるため簡易パース)
		/// 仕様:{"hits":[{"name":"商品名","brand":{"name":"..."},...}]}
		/// </summary>
		public static JanCatalogEntry ParseYahooItemSearchJson(string janCode, string json)
		{
			if (string.IsNullOrWhiteSpace(json)) return null;

			// "hits":[ 以降の最初の {} ブロックのname値を拾う(先頭ヒットのみ採用)
			int hitsIndex = json.IndexOf("\"hits\"", StringComparison.Ordinal);
			if (hitsIndex < 0) return null;
			int bracketStart = json.IndexOf('[', hitsIndex);
			if (bracketStart < 0) return null;
			int objStart = json.IndexOf('{', bracketStart);
			if (objStart < 0) return null;

			// The first hit is cut to at most 4000 characters, and the first "name" key after its
			// opening brace is taken as the product name.
			string hitBlock = json.Substring(objStart, Math.Min(json.Length - objStart, 4000));
			string name = ExtractJsonStr(hitBlock, "name");
			if (string.IsNullOrWhiteSpace(name)) return null;

			// 商品名からショップ側独自の宣伝文字列を除去
			string itemName = CleanShopPromoNoise(name);
			// If cleaning leaves nothing, the trimmed raw name is used.
			if (string.IsNullOrWhiteSpace(itemName)) itemName = name.Trim();

			string makerName = string.Empty;
			int brandIdx = hitBlock.IndexOf("\"brand\"", StringComparison.Ordinal);
			if (brandIdx >= 0)
			{
				// The maker name is the first "name" value within 300 characters after the brand
				// key; with no brand key it stays empty.
				string brandBlock = hitBlock.Substring(brandIdx, Math.Min(hitBlock.Length - brandIdx, 300));
				makerName = ExtractJsonStr(brandBlock, "name");
			}

			// The guessed genre fills both Genre and LiquorType.
			string genre = GuessLiquorGenre(itemName + " " + makerName);

			return new JanCatalogEntry
			{
				JanCode = janCode,
				CodeType = "JAN",
				Genre = genre,
				LiquorType = genre,
				ItemName = itemName,
				MakerName = makerName,
				BrandName = makerName,
				Volume = ExtractVolumeFromName(itemName),
				Alcohol = ExtractAlcoholFromName(itemName),
				FromOnlineApi = true,
				ApiSourceName = "Yahoo!ショッピングAPI"
			};
		}

		/// <summary>
		/// JANCODE LOOKUP API レスポンスJSON({"product":{"codeType","itemName","makerName","brandName",...}})から商品情報を抽出
		/// </summary>
		public static JanCatalogEntry ParseJanLookupApiJson(string janCode, string json)
		{
			if (string.IsNullOrWhiteSpace(json)) return null;

			int productIndex = json.IndexOf("\"product\"", StringComparison.Ordinal);
			if (productIndex < 0) return null;
			int objStart = json.IndexOf('{', productIndex);
			if (objStart < 0) return null;

			// Fields are read from a window of at most 4000 characters that starts at the product
			// object.
			string productBlock = json.Substring(objStart, Math.Min(json.Length - objStart, 4000));

			string itemName = ExtractJsonStr(productBlock, "itemName");
			if (string.IsNullOrWhiteSpace(itemName)) return null;

			string makerName = ExtractJsonStr(productBlock, "makerName");
			string brandName = ExtractJsonStr(productBlock, "brandName");
			// 酒類分類キーがあれば採用
			string liquorType = ExtractJsonStr(productBlock, "酒類分類");
			// 内容量・アルコール分が空なら商品名から推定
			string volume = ExtractJsonStr(productBlock, "内容量");
			if (string.IsNullOrEmpty(volume)) volume = ExtractVolumeFromName(itemName);
			string alcohol = ExtractJsonStr(productBlock, "アルコール分");
			// A bare number such as 40 or 12.5 gets a percent sign, so 40 becomes 40%; values that
			// already carry a unit are kept as they are.
			if (!string.IsNullOrEmpty(alcohol) && System.Text.RegularExpressions.Regex.IsMatch(alcohol, @"^\d+(?:\.\d+)?$")) alcohol += "%";
			if (string.IsNullOrEmpty(alcohol)) alcohol = ExtractAlcoholFromName(itemName);
			// The service's own classification goes first in the text, so its keywords are seen
			// together with the name and brand.
			string genre = GuessLiquorGenre(liquorType + " " + itemName + " " + brandName);

			return new JanCatalogEntry
			{
				JanCode = janCode,
				CodeType = ExtractJsonStr(productBlock, "codeType") is string ct && !string.IsNullOrEmpty(ct) ? ct : "JAN",
				Genre = genre,
				LiquorType = string.IsNullOrEmpty(liquorType) ? genre : liquorType,
				ItemName = itemName.Trim(),
				MakerName = makerName,
				BrandName = brandName,
				Volume = volume,
				Alcohol = alcohol,
				FromOnlineApi = true,
				ApiSourceName = "JANCODE LOOKUP API"
			};
		}

		/// <summary>
		/// 既存のjan_catalog.dbへオンライン取得結果を差分登録(同じJANが既にあれば無視)。成功時true。
		/// 辞書ファイルが無い場合は登録しない
		/// </summary>
		public static bool UpsertCatalogEntry(JanCatalogEntry entry)
		{
			// A code and a name are required; without them, or without a catalog file, nothing is
			// written.
			if (entry == null || string.IsNullOrWhiteSpace(entry.JanCode) || string.IsNullOrWhiteSpace(entry.ItemName)) return false;
			string path = ResolveCatalogPath();
			if (!File.Exists(path)) return false;

			// SEARCH_NORM joins the non-blank code, name, maker, brand, genre, liquor type and
			// volume with spaces and folds them, so later Search terms can match any of these
			// fields.
			string searchNorm = NormalizeSearchToken(string.Join(" ", new string[] { entry.JanCode, entry.ItemName, entry.MakerName, entry.BrandName, entry.Genre, entry.LiquorType, entry.Volume }.Where(s => !string.IsNullOrWhiteSpace(s))));

			// 書き込みは明示ロックで直列化する
			lock (_writeLock)
			{
				try
				{
					SQLiteConnectionStringBuilder builder = new SQLiteConnectionStringBuilder();
					builder.DataSource = path;
					builder.Version = 3;
					// The only writable connection in this class.
					builder.ReadOnly = false;
					using (SQLiteConnection conn = new SQLiteConnection(builder.ToString()))
					{
						conn.Open();
						using (SQLiteCommand cmd = conn.CreateCommand())
						{
							// OR IGNORE skips a row that would break a table constraint instead of
							// raising an error.
							cmd.CommandText = @"
INSERT OR IGNORE INTO M_JAN_CATALOG
	(JAN_CODE, CODE_TYPE, GENRE, LIQUOR_TYPE, ITEM_NAME, MAKER_NAME, BRAND_NAME, VOLUME, ALCOHOL, ORIGIN, WINE_COLOR, SEARCH_NORM)
VALUES
	(@jan, @ct, @genre, @liq, @name, @maker, @brand, @vol, @alc, @origin, @wc, @sn)";
							cmd.Parameters.AddWithValue("@jan", entry.JanCode.Trim());
							cmd.Parameters.AddWithValue("@ct", string.IsNullOrWhiteSpace(entry.CodeType) ? "JAN" : entry.CodeType.Trim());
							cmd.Parameters.AddWithValue("@genre", entry.Genre ?? string.Empty);
							cmd.Parameters.AddWithValue("@liq", entry.LiquorType ?? string.Empty);
							cmd.Parameters.AddWithValue("@name", entry.ItemName.Trim());
							cmd.Parameters.AddWithValue("@maker", entry.MakerName ?? string.Empty);
							cmd.Parameters.AddWithValue("@brand", entry.BrandName ?? string.Empty);
							cmd.Parameters.AddWithValue("@vol", entry.Volume ?? string.Empty);
							cmd.Parameters.AddWithValue("@alc", entry.Alcohol ?? string.Empty);
							cmd.Parameters.AddWithValue("@origin", entry.Origin ?? string.Empty);
							cmd.Parameters.AddWithValue("@wc", entry.WineColor ?? string.Empty);
							cmd.Parameters.AddWithValue("@sn", searchNorm);
							cmd.ExecuteNonQuery();
							// True once the statement has run, whether or not a row was added.
							return true;
						}
					}
				}
				catch (Exception ex)
				{
					AppLogger.Error("JanCatalogManager.UpsertCatalogEntry", ex);
					return false;
				}
			}
		}

		/// <summary>
		/// Yahoo!ショッピングAPIが返す商品名の装飾を除去(例:【送料無料】獺祭 純米大吟醸 50ml →獺祭 純米大吟醸 50ml)
		/// </summary>
		private static string CleanShopPromoNoise(string name)
		{
			// Removes bracketed segments in full- or half-width brackets or parentheses that
			// contain a promotional word, then bare promotional phrases, then collapses
			// whitespace.
			string cleaned = System.Text.RegularExpressions.Regex.Replace(name ?? string.Empty, @"[【\[（(][^】\]）)]*(?:送料無料|ポイント|倍|あすつく|翌日|ギフト|箱付|正規|並行|クーポン|限定|特価|セール|P\d+)[^】\]）)]*[】\]）)]", " ");
			cleaned = System.Text.RegularExpressions.Regex.Replace(cleaned, @"(送料無料|あす楽|あすつく|包装不可|他商品と同梱不可)", " ");
			cleaned = System.Text.RegularExpressions.Regex.Replace(cleaned, @"\s+", " ").Trim();
			// 長過ぎる商品名は先頭70字で打ち切る
			if (cleaned.Length > 70) cleaned = cleaned.Substring(0, 70).Trim();
			return cleaned;
		}

		/// <summary>
		/// 酒類分類値または商品名文字列から酒類ジャンルを推定する
		/// </summary>
		private static string GuessLiquorGenre(string text)
		{
			// Patterns are tried in fixed order and the first match wins, so text naming both a
			// bourbon brand and wine gives bourbon; when nothing matches the catch-all 洋酒 is
			// returned.
			string value = text ?? string.Empty;
			if (System.Text.RegularExpressions.Regex.IsMatch(value, @"(シャンパン|シャンパーニュ|ドンペリ|モエ|ヴーヴ|アルマン|ソウメイ|エンジェル|クリュッグ|ブリュット)", System.Text.RegularExpressions.RegexOptions.IgnoreCase)) return "シャンパン";
			if (System.Text.RegularExpressions.Regex.IsMatch(value, @"(バーボン|ハーパー|メーカーズ|ワイルドターキー|ジャックダニエル|ジムビーム)", System.Text.RegularExpressions.RegexOptions.IgnoreCase)) return "バーボン";
			if (System.Text.RegularExpressions.Regex.IsMatch(value, @"(スコッチ|マッカラン|バランタイン|グレン|ボウモア|ラフロイグ|シーバス|ジョニー)", System.Text.RegularExpressions.RegexOptions.IgnoreCase)) return "スコッチ";
			if (System.Text.RegularExpressions.Regex.IsMatch(value, @"(ウイスキー|ウィスキー|ウヰスキー|whisky|whiskey|山崎|白州|響|知多|竹鶴|余市|宮城峡|角瓶|ニッカ)", System.Text.RegularExpressions.RegexOptions.IgnoreCase)) return "ウイスキー";
			if (System.Text.RegularExpressions.Regex.IsMatch(value, @"(ブランデー|コニャック|ヘネシー|レミーマルタン|カミュ|マーテル)", System.Text.RegularExpressions.RegexOptions.IgnoreCase)) return "ブランデー";
			if (System.Text.RegularExpressions.Regex.IsMatch(value, @"(焼酎|しょうちゅう|泡盛|黒霧島|赤霧島|二階堂|いいちこ|吉四六|魔王|森伊蔵|百年の孤独|鏡月)", System.Text.RegularExpressions.RegexOptions.IgnoreCase)) return "焼酎";
			if (System.Text.RegularExpressions.Regex.IsMatch(value, @"(日本酒|清酒|純米|大吟醸|吟醸|獺祭|十四代|八海山|久保田)", System.Text.RegularExpressions.RegexOptions.IgnoreCase)) return "日本酒";
			if (System.Text.RegularExpressions.Regex.IsMatch(value, @"(ワイン|wine|シャルドネ|カベルネ|メルロー|ピノ|スパークリング|果実酒)", System.Text.RegularExpressions.RegexOptions.IgnoreCase)) return "ワイン";
			if (System.Text.RegularExpressions.Regex.IsMatch(value, @"(テキーラ|クエルボ|パトロン|ドンフリオ|クライナー|コカレロ)", System.Text.RegularExpressions.RegexOptions.IgnoreCase)) return "テキーラ";
			if (System.Text.RegularExpressions.Regex.IsMatch(value, @"(ウォッカ|ウオッカ|スミノフ|アブソルート|グレイグース)", System.Text.RegularExpressions.RegexOptions.IgnoreCase)) return "ウォッカ";
			if (System.Text.RegularExpressions.Regex.IsMatch(value, @"(ドライジン|クラフトジン|タンカレー|ボンベイ|ビーフィーター|六\s*ROKU|翠\s*SUI|\bgin\b)", System.Text.RegularExpressions.RegexOptions.IgnoreCase)) return "ジン";
			if (System.Text.RegularExpressions.Regex.IsMatch(value, @"(ラム酒|バカルディ|マイヤーズ|キャプテンモルガン|ロンサカパ)", System.Text.RegularExpressions.RegexOptions.IgnoreCase)) return "ラム酒";
			if (System.Text.RegularExpressions.Regex.IsMatch(value, @"(リキュール|カシス|カンパリ|カルーア|マリブ|梅酒|サワー|チューハイ)", System.Text.RegularExpressions.RegexOptions.IgnoreCase)) return "リキュール";
			return "洋酒";
		}

		/// <summary>商品名から容量の簡易抽出(例:獺祭 純米大吟醸 50ml→50ml、焼酎 1.8L→1.8L)</summary>
		private static string ExtractVolumeFromName(string name)
		{
			// Accepts ml in any case with optional decimals, or a litre value from 0 to 19 with an
			// L suffix; the unit is lower-cased and spaces dropped, so "720 ML" becomes "720ml"
			// and "1.8L" stays "1.8L".
			System.Text.RegularExpressions.Match m = System.Text.RegularExpressions.Regex.Match(name ?? string.Empty, @"(\d+(?:\.\d+)?\s*(?:ml|mL|ML)|(?:\b[0-9](?:\.\d+)?|\b1[0-9])\s*L\b)", System.Text.RegularExpressions.RegexOptions.IgnoreCase);
			if (!m.Success) return string.Empty;
			return m.Groups[1].Value.Replace("ML", "ml").Replace("mL", "ml").Replace(" ", "");
		}

		/// <summary>商品名から度数の簡易抽出(例:ウイスキー 40度→40%)</summary>
		private static string ExtractAlcoholFromName(string name)
		{
			// Takes the first number followed by 度, a degree sign or %, and always reports it with
			// %, so "25度" becomes "25%".
			System.Text.RegularExpressions.Match m = System.Text.RegularExpressions.Regex.Match(name ?? string.Empty, @"(\d+(?:\.\d+)?)\s*(?:度|°|゜|%)");
			if (!m.Success) return string.Empty;
			return m.Groups[1].Value + "%";
		}

		private static string ExtractJsonStr(string json, string key)
		{
			// Matches the first string-valued occurrence of the key and allows escaped characters
			// inside it; numeric or other non-string values do not match and give an empty string.
			Match m = Regex.Match(json ?? string.Empty, "\"" + Regex.Escape(key) + "\"\\s*:\\s*\"((?:[^\"\\\\]|\\\\.)*)\"");
			if (!m.Success) return string.Empty;
			try { return Regex.Unescape(m.Groups[1].Value).Trim(); }
			catch { return m.Groups[1].Value.Trim(); }
		}

		/// <summary>
		/// Makes catalog writes from this process run one at a time.
		/// </summary>
		private static readonly object _writeLock = new object();
	}
}
