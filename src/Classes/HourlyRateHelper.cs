/*
 * Prices a time-charge line on an invoice. Calculate reads the detail row's price, service flag
 * and sub id, then uses GetInvoiceFemaleCount, the exemption setting and GetBillablePeopleCount to
 * decide how many guests pay. Sub id 2 charges price times people; any other sub id reads the
 * invoice's visit time and counts the stay in half-hour blocks through TryParseVisitTime and
 * GetStayHalfHourBlocks. FormatQuantity renders the resulting decimals for the line label.
 * TryParseVisitTime is also used by the reminder scheduler, so the formats it accepts govern both
 * billing and reminders.
 */
#nullable disable
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SQLite;
using System.Globalization;

namespace ObtaFen.Net.Classes
{
	/// <summary>
	/// 時間料金計算結果
	/// </summary>
	public class HourlyRateCalcResult
	{
		public int DetailNo { get; set; }
		/// <summary>
		/// Sub id of the priced detail row: 2 selects the flat per-person charge, and any other
		/// value selects the time-based charge.
		/// </summary>
		public int SubId { get; set; }
		public string DisplayName { get; set; }
		/// <summary>
		/// Taken from the row's PRICE column; it is charged per person per hour, or per person for
		/// sub id 2.
		/// </summary>
		public int UnitPrice { get; set; }
		/// <summary>来店からの経過時間（時間単位、小数可）</summary>
		public decimal StayHours { get; set; }
		/// <summary>請求対象の人数</summary>
		public int PeopleCount { get; set; }
		/// <summary>数量（整数に切り上げた値）</summary>
		public int Quantity { get; set; }
		/// <summary>数量（0.5時間対応の見た目用の小数）</summary>
		public decimal QuantityDecimal { get; set; }
		/// <summary>表示用の数量文字列（例：「1.5」「2」）</summary>
		public string QuantityText { get; set; }
		/// <summary>最終的な合計金額（業務の実態に合わせた仕様: 四捨五入して円単位）</summary>
		public int TotalAmount { get; set; }
		/// <summary>
		/// True only when the row's SERVICE_FLG is 1.
		/// </summary>
		public bool IsService { get; set; }
	}

	/// <summary>
	/// 時間料金の計算ヘルパー
	/// （仕様: 0.5時間単位で計算し、30分未満の端数は10分以上で切り上げます）
	/// </summary>
	public static class HourlyRateHelper
	{
		/// <summary>
		/// 請求対象の人数を取得します。
		/// </summary>
		/// <param name="totalPeople">総人数</param>
		/// <param name="femaleCount">女性人数</param>
		/// <param name="exemptFemaleWithMale">男性同伴での女性除外が有効か</param>
		/// <returns>請求対象人数</returns>
		public static int GetBillablePeopleCount(int totalPeople, int femaleCount, bool exemptFemaleWithMale)
		{
			// Clamps the inputs. A totalPeople of 0 counts as 1 guest, and a femaleCount of 5 with
			// 3 guests counts as 3.
			int total = Math.Max(1, totalPeople);
			int female = Math.Max(0, Math.Min(total, femaleCount));

			// 女性が0名、除外設定が無効、または全員女性の場合はそのまま
			if (!exemptFemaleWithMale || female <= 0)
			{
				return total;
			}

			// Example with the exemption on: 4 guests including 3 women gives male 1, so only 1
			// guest is billed.
			int male = total - female;
			// Example: 3 guests who are all women gives male 0, so all 3 are billed.
			if (male <= 0)
			{
				return total;
			}

			return male;
		}

		/// <summary>
		/// 伝票の女性人数を取得します。
		/// </summary>
		public static int GetInvoiceFemaleCount(string invoiceNo, string txDbName = "")
		{
			if (string.IsNullOrWhiteSpace(invoiceNo))
			{
				return 0;
			}

			try
			{
				// An empty txDbName falls back to the current database. If neither is set, the
				// count is 0.
				string currentDbName = string.IsNullOrEmpty(txDbName) ? CommonProperties.CurrentDatabase : txDbName;
				if (string.IsNullOrEmpty(currentDbName))
				{
					return 0;
				}

				ItemMasterMigration.EnsureTransactionDbMigrated(currentDbName);

				string sql = "SELECT IFNULL(FEMALE_COUNT, 0) FROM T_INVOICE WHERE INVOICE_ID = @INVOICE_ID";
				List<SQLiteParameter> prms = new List<SQLiteParameter>
				{
					DataAccess.CreateParameter("@INVOICE_ID", invoiceNo)
				};

				string val = DataAccess.SelectOne(sql, prms, currentDbName);
				// A negative stored count is read as 0.
				return Math.Max(0, val.ToInt32());
			}
			catch
			{
				// Any failure yields 0 women, which makes every guest billable in
				// GetBillablePeopleCount.
				return 0;
			}
		}

		/// <summary>
		/// 指定された伝票および明細に基づいて時間料金を計算します。
		/// </summary>
		public static HourlyRateCalcResult Calculate(string invoiceNo, int peopleCount, DataRow hourlyDetailRow, DateTime? referenceTime = null)
		{
			int detailNo = hourlyDetailRow["DETAIL_NO"].ToString().ToInt32();
			int subId    = hourlyDetailRow["SUB_ID"].ToString().ToInt32();
			int priceMaster = hourlyDetailRow["PRICE"].ToString().ToInt32();
			bool isService = hourlyDetailRow["SERVICE_FLG"].ToString().ToInt32() == 1;

			// A peopleCount below 1 is billed as one guest.
			int basePeopleCount = Math.Max(1, peopleCount);
			// The female count is always read from the current database, and the exemption setting
			// is reloaded on every call.
			int femaleCount = GetInvoiceFemaleCount(invoiceNo);
			bool exemptFemaleSetting = FemaleHourlyExemptSetting.Load("");
			int billablePeopleCount = GetBillablePeopleCount(basePeopleCount, femaleCount, exemptFemaleSetting);
			// Counts the guests dropped by the exemption, used only for the label note. For
			// example, 4 guests billed as 1 gives 3 excluded.
			int excludedFemaleCount = Math.Max(0, basePeopleCount - billablePeopleCount);
			string femaleExemptNote = excludedFemaleCount > 0 ? $"・女性{excludedFemaleCount}名除外" : string.Empty;

			// 2：時間（無制限）
			if (subId == 2)
			{
				// The head count appears in the label only when more than one guest pays or
				// someone was excluded.
				string displayNameUnlimited = (billablePeopleCount > 1 || excludedFemaleCount > 0)
					? $"時間料金（無制限・{billablePeopleCount}名{femaleExemptNote}）"
					: "時間料金（無制限）";

				// Returns before the visit time is read, so StayHours is 0 and the quantity is the
				// billable head count.
				return new HourlyRateCalcResult
				{
					DetailNo   = detailNo,
					SubId      = subId,
					DisplayName= displayNameUnlimited,
					UnitPrice  = priceMaster,
					StayHours  = 0m,
					PeopleCount = billablePeopleCount,
					Quantity   = billablePeopleCount,
					QuantityDecimal = billablePeopleCount,
					QuantityText    = billablePeopleCount.ToString(),
					TotalAmount= priceMaster * billablePeopleCount, // 滞在時間に依らず単価×人数
					IsService  = isService
				};
			}

			// 1：時間（税・サビ込み） & 3：時間
			string visitTimeRaw = DataAccess.SelectOne(
													"SELECT VISIT_TIME FROM T_INVOICE WHERE INVOICE_ID = @INVOICE_ID",
													new List<SQLiteParameter>
													{
														DataAccess.CreateParameter("@INVOICE_ID", invoiceNo)
													},
													CommonProperties.CurrentDatabase
												);
			DateTime now = referenceTime ?? DateTime.Now;
			// A visit time that is missing or unparsable bills a single block, which is half an
			// hour.
			int blocks = 1;
			if (TryParseVisitTime(visitTimeRaw, out DateTime visitDateTime))
			{
				blocks = GetStayHalfHourBlocks(visitDateTime, now);
			}

			// Each block is worth 0.5 hours. For example, 3 blocks (75 minutes) gives 1.5 hours.
			decimal stayHours = Math.Max(1, blocks) / 2.0m;
			// Example: 1.5 hours times 2 billable people gives a quantity of 3.0.
			decimal quantityDecimal = stayHours * billablePeopleCount;
			// Rounds half away from zero. Price 999 at quantity 1.5 gives 1498.5, which is billed
			// as 1499.
			int totalAmount = (int)Math.Round(priceMaster * quantityDecimal, 0, MidpointRounding.AwayFromZero);

			string stayHoursText = FormatQuantity(stayHours);
			string quantityText = FormatQuantity(quantityDecimal);
			string displayName = (billablePeopleCount > 1 || excludedFemaleCount > 0)
				? $"時間料金（{stayHoursText}時間×{billablePeopleCount}名{femaleExemptNote}）"
				: $"時間料金（{stayHoursText}時間）";

			// Quantity rounds the decimal quantity up, so 1.5 becomes 2 while QuantityText keeps
			// "1.5".
			return new HourlyRateCalcResult
			{
				DetailNo = detailNo,
				SubId = subId,
				DisplayName = displayName,
				UnitPrice = priceMaster,
				StayHours = stayHours,
				PeopleCount = billablePeopleCount,
				Quantity = (int)Math.Ceiling(quantityDecimal),
				QuantityDecimal = quantityDecimal,
				QuantityText = quantityText,
				TotalAmount = totalAmount,
				IsService = isService
			};
		}

		/// <summary>
		/// 来店からの経過時間を0.5時間（30分）単位のブロック数で取得します。
		/// 30分未満の端数は10分以上で1ブロックとして数え、最小は1ブロックです。
		/// </summary>
		/// <param name="visitTime">来店時刻</param>
		/// <param name="leaveTime">退店または現在時刻</param>
		/// <returns>0.5時間単位のブロック数</returns>
		public static int GetStayHalfHourBlocks(DateTime visitTime, DateTime leaveTime)
		{
			// Partial minutes are dropped, and a leave time at or before the visit time counts as
			// 0 minutes.
			TimeSpan span = leaveTime - visitTime;
			// 秒・ミリ秒の誤差によるThresholdを排除するため、TotalMinutesを直接計算して扱います
			int totalMinutes = span.TotalMinutes > 0 ? (int)Math.Floor(span.TotalMinutes) : 0;
			// Counts whole half-hours and adds one more block when 10 or more minutes remain. 75
			// minutes gives 2 blocks with 15 minutes left, so 3 blocks; 68 minutes leaves 8
			// minutes and stays at 2.
			int numBlocks = (totalMinutes / 30) + ((totalMinutes % 30 >= 10) ? 1 : 0);
			// A stay under 10 minutes, or an empty one, still counts as one block.
			return Math.Max(1, numBlocks);
		}

		/// <summary>
		/// 小数の数量を表示するためのフォーマット文字列を取得します（例：1.0 -> "1", 1.5 -> "1.5"）
		/// </summary>
		public static string FormatQuantity(decimal qty)
		{
			// Whole values print without decimals, for example 2.0 prints as "2".
			if (qty % 1 == 0)
				return ((int)qty).ToString();
			// One decimal place covers every quantity Calculate produces, because those are
			// multiples of 0.5.
			return qty.ToString("0.#");
		}

		/// <summary>
		/// データベースから取得した来店日時の文字列を DateTime 型にパースします。
		/// </summary>
		public static bool TryParseVisitTime(string raw, out DateTime result)
		{
			result = DateTime.MinValue;
			if (string.IsNullOrWhiteSpace(raw))
			{
				return false;
			}

			// 日本語（曜日付き）の書式を事前に定義
			string[] formats = new[]
			{
				"yyyy/MM/dd(ddd) HH:mm",
				"yyyy/MM/dd(ddd) H:mm",
				"yyyy/MM/dd HH:mm:ss",
				"yyyy-MM-dd HH:mm:ss",
				"yyyy/MM/dd H:mm:ss",
				"yyyy-MM-dd H:mm:ss",
				"yyyy/MM/dd HH:mm",
				"yyyy-MM-dd HH:mm"
			};

			string s = raw.Trim();
			// The ja-JP culture supplies the day-of-week abbreviations that the ddd formats match.
			CultureInfo jp = CultureInfo.GetCultureInfo("ja-JP");

			// The exact formats are tried first, then a general ja-JP parse, and finally a parse
			// under the machine's current culture.
			if (DateTime.TryParseExact(s, formats, jp, DateTimeStyles.None, out result))
			{
				return true;
			}

			// 上記で解析できない場合は標準パース
			if (DateTime.TryParse(s, jp, DateTimeStyles.None, out result))
			{
				return true;
			}

			return DateTime.TryParse(s, out result);
		}
	}
}
