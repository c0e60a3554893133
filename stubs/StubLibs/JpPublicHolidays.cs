/*
 * Stand-in for the JpPublicHolidays package (not served by the registry; the original downloads
 * the Cabinet Office holiday list). This one computes Japanese public holidays offline, by rule,
 * for 2000-2099: fixed days, happy Mondays, equinoxes, the 2019-2021 special days, substitute
 * holidays (振替休日) and days between two holidays (国民の休日).
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace JpPublicHolidays
{
	/// <summary>
	/// 祝日1日分
	/// </summary>
	public class Holiday
	{
		public DateTime Date { get; set; }
		public string Name { get; set; }
	}

	/// <summary>
	/// 日本の祝日一覧（規則から算出）
	/// </summary>
	public static class PublicHolidays
	{
		private const int FirstYear = 2000;
		private const int LastYear = 2099;
		private static readonly Lazy<Holiday[]> _all = new Lazy<Holiday[]>(() =>
			Enumerable.Range(FirstYear, LastYear - FirstYear + 1).SelectMany(ForYear).ToArray());

		public static Task<Holiday[]> Get()
		{
			return Task.FromResult(_all.Value);
		}

		/// <summary>
		/// 1年分の祝日・休日を日付順で返す
		/// </summary>
		private static List<Holiday> ForYear(int y)
		{
			var days = new SortedDictionary<DateTime, string>();
			Action<int, int, string> add = (m, d, name) => days[new DateTime(y, m, d)] = name;

			add(1, 1, "元日");
			days[NthMonday(y, 1, 2)] = "成人の日";
			add(2, 11, "建国記念の日");
			if (y >= 2020) add(2, 23, "天皇誕生日");
			add(3, Equinox(y, 20.8431), "春分の日");
			add(4, 29, y >= 2007 ? "昭和の日" : "みどりの日");
			add(5, 3, "憲法記念日");
			if (y >= 2007) add(5, 4, "みどりの日");
			add(5, 5, "こどもの日");
			if (y == 2020) add(7, 23, "海の日");
			else if (y == 2021) add(7, 22, "海の日");
			else if (y <= 2002) add(7, 20, "海の日");
			else days[NthMonday(y, 7, 3)] = "海の日";
			if (y == 2020) add(8, 10, "山の日");
			else if (y == 2021) add(8, 8, "山の日");
			else if (y >= 2016) add(8, 11, "山の日");
			if (y <= 2002) add(9, 15, "敬老の日");
			else days[NthMonday(y, 9, 3)] = "敬老の日";
			add(9, Equinox(y, 23.2488), "秋分の日");
			if (y == 2020) add(7, 24, "スポーツの日");
			else if (y == 2021) add(7, 23, "スポーツの日");
			else days[NthMonday(y, 10, 2)] = y >= 2020 ? "スポーツの日" : "体育の日";
			add(11, 3, "文化の日");
			add(11, 23, "勤労感謝の日");
			if (y <= 2018) add(12, 23, "天皇誕生日");
			if (y == 2019)
			{
				add(5, 1, "休日（祝日扱い）");
				add(10, 22, "休日（祝日扱い）");
			}

			// 国民の休日：前日と翌日が祝日で、日曜でない平日
			var national = days.Keys.ToList();
			foreach (DateTime d in national)
			{
				DateTime between = d.AddDays(1);
				if (!days.ContainsKey(between) && national.Contains(between.AddDays(1)) && between.DayOfWeek != DayOfWeek.Sunday)
					days[between] = "休日";
			}

			// 振替休日：日曜の祝日の後、最初の祝日でない日（2006年までは翌月曜のみ）
			foreach (DateTime d in national.Where(x => x.DayOfWeek == DayOfWeek.Sunday))
			{
				DateTime next = d.AddDays(1);
				while (y >= 2007 && days.ContainsKey(next)) next = next.AddDays(1);
				if (!days.ContainsKey(next)) days[next] = "休日";
			}

			return days.Select(kv => new Holiday { Date = kv.Key, Name = kv.Value }).ToList();
		}

		private static DateTime NthMonday(int y, int month, int n)
		{
			var first = new DateTime(y, month, 1);
			int offset = ((int)DayOfWeek.Monday - (int)first.DayOfWeek + 7) % 7;
			return first.AddDays(offset + 7 * (n - 1));
		}

		/// <summary>
		/// 春分・秋分日（1980-2099年の近似式）
		/// </summary>
		private static int Equinox(int y, double baseDay)
		{
			return (int)Math.Floor(baseDay + 0.242194 * (y - 1980) - Math.Floor((y - 1980) / 4.0));
		}
	}
}
