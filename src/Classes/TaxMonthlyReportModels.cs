/*
 * Data holders for the monthly sales, tax, payroll and expense report. Callers fill
 * TaxMonthlyReportData's get-only lists, and every total is a computed property summed again on
 * each read, so it reflects the lists at that moment. Daily tax-inclusive sales are cash plus card
 * plus uncollected, and the included 10% tax comes from TaxReportExporter.CalcIncludedTax10.
 * Monthly tax is computed once from the month's tax-inclusive total rather than summed from daily
 * TaxAmount10 values, and each invoice row derives its own tax from its TotalAmount. Staff work
 * hours are summed and then rounded to two decimals.
 */
using System;
using System.Collections.Generic;
using System.Data.SQLite;
using System.Linq;

namespace ObtaFen.Net.Classes
{
	/// <summary>日別売上サマリ（日報）</summary>
	public class DailyTaxSummaryRow
	{
		/// <summary>締日基準の営業日（YYYYMMDD）</summary>
		public string BusinessDateYyyyMMdd { get; set; }
		/// <summary>営業日（DateTime化）。未取得時は DateTime.MinValue</summary>
		public DateTime DateValue { get; set; }
		/// <summary>組数</summary>
		public int GroupCount { get; set; }
		/// <summary>人数</summary>
		public int GuestCount { get; set; }
		/// <summary>現金売上（税込）</summary>
		public long CashSales { get; set; }
		/// <summary>カード売上（税込）</summary>
		public long CardSales { get; set; }
		/// <summary>未収金（税込）</summary>
		public long UncollectedSales { get; set; }
		/// <summary>割引額合計（税込）</summary>
		public long DiscountTotal { get; set; }

		/// <summary>売上計（税込） = 現金 + カード + 未収</summary>
		public long TotalSalesTaxIncl => CashSales + CardSales + UncollectedSales;
		/// <summary>内税10%額</summary>
		public long TaxAmount10 => TaxReportExporter.CalcIncludedTax10(TotalSalesTaxIncl);
		/// <summary>売上計（税抜）= 税込 − 内税10%</summary>
		public long SalesTaxExcl => TotalSalesTaxIncl - TaxAmount10;
	}

	/// <summary>伝票仕訳簿（月別 T_INVOICE 1行）</summary>
	public class InvoiceJournalRow
	{
		/// <summary>伝票番号</summary>
		public string InvoiceId { get; set; }
		/// <summary>締日基準の営業日（YYYYMMDD）</summary>
		public string BusinessDate { get; set; }
		/// <summary>来店日時（文字列）</summary>
		public string VisitTime { get; set; }
		/// <summary>お客様名</summary>
		public string CustomerName { get; set; }
		/// <summary>お客様電話番号</summary>
		public string CustomerTel { get; set; }
		/// <summary>人数</summary>
		public int PeopleCount { get; set; }
		/// <summary>席の表示ラベル</summary>
		public string SeatText { get; set; }
		/// <summary>支払種別ID</summary>
		public int PaymentTypeId { get; set; }
		/// <summary>支払種別の表示名</summary>
		public string PaymentTypeLabel { get; set; }
		/// <summary>割引額</summary>
		public long Discount { get; set; }
		/// <summary>伝票の合計金額</summary>
		public long TotalAmount { get; set; }

		/// <summary>内税10%額（合計金額の内税）</summary>
		public long TaxAmount10 => TaxReportExporter.CalcIncludedTax10(TotalAmount);
		/// <summary>金額（税込−内税10%：合計金額から内税分を除いた税抜合計金額）</summary>
		public long AmountTaxExcl => TotalAmount - TaxAmount10;
		/// <summary>担当者名</summary>
		public string StaffName { get; set; }
		/// <summary>未収金フラグ</summary>
		public bool IsUncollected { get; set; }
		/// <summary>取得元の年月</summary>
		public string SourceMonthYm { get; set; }
	}

	/// <summary>キャスト給与サマリ（給与確認帳簿専用シート用）</summary>
	public class StaffPayrollSummaryRow
	{
		/// <summary>キャストNo</summary>
		public int StaffId { get; set; }
		/// <summary>通称名</summary>
		public string StaffName { get; set; }
		/// <summary>本名</summary>
		public string RealName { get; set; } = string.Empty;
		/// <summary>キャスト当店種別：0=自店／1=ヘルプ（応援）</summary>
		public int StaffType { get; set; }
		/// <summary>当店種別の表示名</summary>
		public string StaffTypeLabel
		{
			// Any StaffType other than 1, not only 0, gets the own-shop label.
			get
			{
				if (StaffType != 1)
				{
					return "自店";
				}
				// Help staff show their home shop name when one is set. A null, empty or blank
				// name falls back to the generic help label, so HomeShopName "" gives 応援（ヘルプ）.
				return String.IsNullOrWhiteSpace(HomeShopName)
					? "応援（ヘルプ）"
					: "応援（" + HomeShopName + "）";
			}
		}
		/// <summary>応援元の店舗名</summary>
		public string HomeShopName { get; set; } = string.Empty;
		/// <summary>出勤日数</summary>
		public int WorkDays { get; set; }
		/// <summary>労働時間（時間）</summary>
		public double WorkHours { get; set; }
		/// <summary>同伴件数</summary>
		public int DohanCount { get; set; }
		/// <summary>指名件数（本指名）</summary>
		public int MainNomCount { get; set; }
		/// <summary>場内指名件数</summary>
		public int InHouseNomCount { get; set; }
		/// <summary>指名料バック</summary>
		public long NominationBack { get; set; }
		/// <summary>ドリンクバック</summary>
		public long DrinkBack { get; set; }
		/// <summary>キープボトルバック</summary>
		public long BottleBack { get; set; }
		/// <summary>支払合計額</summary>
		public long TotalBack => NominationBack + DrinkBack + BottleBack;
	}

	/// <summary>月度経営・売上累計印刷の統合データセット</summary>
	public class TaxMonthlyReportData
	{
		/// <summary>対象年月（YYYYMM）</summary>
		public string YearMonth { get; set; }
		/// <summary>対象年</summary>
		public int Year { get; set; }
		/// <summary>対象月</summary>
		public int Month { get; set; }

		/// <summary>日別売上</summary>
		public List<DailyTaxSummaryRow> DailyRows { get; } = new List<DailyTaxSummaryRow>();

		/// <summary>伝票仕訳簿（T_INVOICE）</summary>
		public List<InvoiceJournalRow> InvoiceRows { get; } = new List<InvoiceJournalRow>();

		/// <summary>未回収の未収金伝票</summary>
		public List<InvoiceJournalRow> OpenUncollectedRows { get; } = new List<InvoiceJournalRow>();

		/// <summary>キャスト給与サマリ（月度労働一覧）</summary>
		public List<StaffPayrollSummaryRow> StaffRows { get; } = new List<StaffPayrollSummaryRow>();

		/// <summary>組数合計</summary>
		public int TotalGroups => DailyRows.Sum(r => r.GroupCount);
		/// <summary>人数合計</summary>
		public int TotalGuests => DailyRows.Sum(r => r.GuestCount);
		/// <summary>現金売上合計</summary>
		public long TotalCashSales => DailyRows.Sum(r => r.CashSales);
		/// <summary>カード売上合計</summary>
		public long TotalCardSales => DailyRows.Sum(r => r.CardSales);
		/// <summary>未収金合計</summary>
		public long TotalUncollectedSales => DailyRows.Sum(r => r.UncollectedSales);
		/// <summary>割引額合計</summary>
		public long TotalDiscount => DailyRows.Sum(r => r.DiscountTotal);

		/// <summary>売上計（税込）</summary>
		public long TotalSalesTaxIncl => DailyRows.Sum(r => r.TotalSalesTaxIncl);
		/// <summary>内税10%額</summary>
		public long TotalTax10 => TaxReportExporter.CalcIncludedTax10(TotalSalesTaxIncl);
		/// <summary>売上計（税抜）</summary>
		public long TotalSalesTaxExcl => TotalSalesTaxIncl - TotalTax10;

		/// <summary>未回収残高合計</summary>
		public long TotalOpenUncollectedBalance => OpenUncollectedRows.Sum(r => r.TotalAmount);

		/// <summary>全キャスト支払合計（給与サマリの支払合計総計）</summary>
		public long TotalStaffBack => StaffRows.Sum(r => r.TotalBack);
		/// <summary>全キャスト労働時間総計</summary>
		public double TotalStaffWorkHours => Math.Round(StaffRows.Sum(r => r.WorkHours), 2);

		/// <summary>店舗名</summary>
		public string ShopName { get; set; } = string.Empty;
		/// <summary>店舗電話番号</summary>
		public string ShopTel { get; set; } = string.Empty;
		/// <summary>店舗住所</summary>
		public string ShopAddress { get; set; } = string.Empty;
		/// <summary>適格請求書発行事業者登録番号</summary>
		public string InvoiceRegNumber { get; set; } = string.Empty;

		/// <summary>当月仕入記録</summary>
		public List<PurchaseLogRow> PurchaseRows { get; } = new List<PurchaseLogRow>();

		/// <summary>在庫評価一覧</summary>
		public List<InventoryItemRow> InventoryValuationRows { get; } = new List<InventoryItemRow>();

		/// <summary>当月立替金明細</summary>
		public List<ExpenseRow> ExpenseRows { get; } = new List<ExpenseRow>();

		/// <summary>当月仕入決済合計金額</summary>
		public long TotalMonthlyPurchaseCost => PurchaseRows.Sum(r => r.TotalCost);

		/// <summary>現在店頭在庫評価額</summary>
		public long TotalInventoryValuation => InventoryValuationRows.Sum(r => r.ValuationAmount);

		/// <summary>当月経費立替合計額</summary>
		public long TotalMonthlyExpense => ExpenseRows.Sum(r => r.Amount);
	}
}
