/*
 * Stores expenses in T_EXPENSE in the master SQLite database and saves receipt and customer-card
 * images as JPEG files under DB in the current working directory. Each public database method
 * first maps an empty database argument to the configured master database and calls
 * EnsureExpenseSchema, so the table and index exist before any query. Deleting only sets
 * DELETE_FLG, and listing filters on that flag. The image savers return paths relative to the
 * working directory, and ResolveStoredImagePath turns them back into absolute paths, so both must
 * run with the same working directory.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SQLite;
using System.IO;
using System.Text.RegularExpressions;
using System.Windows.Forms;

// System.Windows.Forms とのクラス名衝突回避（既存manager群と同じ方針）
using CommonProperties = ObtaFen.Net.Classes.CommonProperties;

namespace ObtaFen.Net.Classes
{
	/// <summary>経費行（T_EXPENSE 1行分）</summary>
	public class ExpenseRow
	{
		public int ExpenseId { get; set; }
		/// <summary>
		/// Default dates use the yyyy/MM/dd text form that the month filter in GetExpensesByMonth
		/// matches with LIKE.
		/// </summary>
		public string ExpenseDate { get; set; } = DateTime.Today.ToString("yyyy/MM/dd");
		public string VendorName { get; set; } = string.Empty;
		public string AccountCategory { get; set; } = "消耗品費";
		public int Amount { get; set; }
		public int TaxRate { get; set; } = 10;
		public string PaymentMethod { get; set; } = "現金";
		public string InvoiceRegNo { get; set; } = string.Empty;
		public string Memo { get; set; } = string.Empty;
		public string ImagePath { get; set; } = string.Empty;
		public string CreatedAt { get; set; } = string.Empty;

		/// <summary>消費税額（内税計算・円未満切り捨て）</summary>
		public long TaxAmount
		{
			get
			{
				if (Amount <= 0 || TaxRate <= 0) return 0;
				// Tax is treated as included in Amount. For example, 1,100 at 10% gives
				// floor(11000/110) = 100, and 1,000 at 8% gives floor(8000/108) = 74, so
				// AmountTaxExcl is 926.
				return (long)Math.Floor(Amount * (double)TaxRate / (100 + TaxRate));
			}
		}

		/// <summary>税抜金額</summary>
		public long AmountTaxExcl { get { return Amount - TaxAmount; } }
	}

	/// <summary>
	/// T_EXPENSE（経費テーブル）の登録・取得・削除、領収書画像の保存を担うマネージャー。
	/// テーブルはマスターDBに作成する。
	/// </summary>
	public static class ExpenseManager
	{
		/// <summary>
		/// Every public database method routes through here, so passing an empty string or leaving
		/// the default means the configured master database.
		/// </summary>
		private static string ResolveMasterDb(string masterDb)
		{
			if (!string.IsNullOrEmpty(masterDb)) return masterDb;
			return CommonProperties.MasterDatabase;
		}

		/// <summary>経費テーブルが無ければ作る</summary>
		public static void EnsureExpenseSchema(string masterDb = "")
		{
			string db = ResolveMasterDb(masterDb);

			// IF NOT EXISTS lets this run before every operation without error or change once the
			// table exists; the index covers EXPENSE_DATE, which every listing sorts by.
			DataAccess.Execute(@"
CREATE TABLE IF NOT EXISTS T_EXPENSE (
	EXPENSE_ID INTEGER PRIMARY KEY AUTOINCREMENT,
	EXPENSE_DATE TEXT NOT NULL,
	VENDOR_NAME TEXT NOT NULL DEFAULT '',
	ACCOUNT_CATEGORY TEXT NOT NULL DEFAULT '消耗品費',
	AMOUNT INTEGER NOT NULL DEFAULT 0,
	TAX_RATE INTEGER NOT NULL DEFAULT 10,
	PAYMENT_METHOD TEXT NOT NULL DEFAULT '現金',
	INVOICE_REG_NO TEXT NOT NULL DEFAULT '',
	MEMO TEXT NOT NULL DEFAULT '',
	IMAGE_PATH TEXT NOT NULL DEFAULT '',
	CREATED_AT TEXT NOT NULL DEFAULT '',
	DELETE_FLG INTEGER NOT NULL DEFAULT 0
);
CREATE INDEX IF NOT EXISTS IDX_T_EXPENSE_DATE ON T_EXPENSE (EXPENSE_DATE);
", null, db);
		}

		/// <summary>指定月（yyyyMM。空なら全件）の経費一覧を取得します。</summary>
		public static List<ExpenseRow> GetExpensesByMonth(string yyyyMM, string masterDb = "")
		{
			string db = ResolveMasterDb(masterDb);
			EnsureExpenseSchema(db);

			string dtLike = string.Empty;
			// Only the first six characters are used: "202405" becomes the pattern 2024/05/%,
			// which matches dates stored as 2024/05/dd. A blank or shorter value lists every row.
			if (!string.IsNullOrWhiteSpace(yyyyMM) && yyyyMM.Length >= 6)
			{
				dtLike = yyyyMM.Substring(0, 4) + "/" + yyyyMM.Substring(4, 2) + "/%";
			}

			// A month list runs oldest first and the full list newest first; EXPENSE_ID breaks
			// ties within a date.
			string sql = string.IsNullOrEmpty(dtLike)
				? "SELECT * FROM T_EXPENSE WHERE DELETE_FLG = 0 ORDER BY EXPENSE_DATE DESC, EXPENSE_ID DESC"
				: "SELECT * FROM T_EXPENSE WHERE DELETE_FLG = 0 AND EXPENSE_DATE LIKE @YM ORDER BY EXPENSE_DATE ASC, EXPENSE_ID ASC";

			List<SQLiteParameter> ps = null;
			if (!string.IsNullOrEmpty(dtLike))
			{
				ps = new List<SQLiteParameter>();
				ps.Add(DataAccess.CreateParameter("@YM", dtLike));
			}

			DataTable dt = DataAccess.Select(sql, ps, db);
			List<ExpenseRow> list = new List<ExpenseRow>();
			foreach (DataRow dr in dt.Rows)
			{
				list.Add(new ExpenseRow
				{
					ExpenseId = Extensions.ToInt32(dr["EXPENSE_ID"].ToString()),
					ExpenseDate = dr["EXPENSE_DATE"]?.ToString() ?? string.Empty,
					VendorName = dr["VENDOR_NAME"]?.ToString() ?? string.Empty,
					AccountCategory = dr["ACCOUNT_CATEGORY"]?.ToString() ?? "消耗品費",
					Amount = Extensions.ToInt32(dr["AMOUNT"].ToString()),
					TaxRate = Extensions.ToInt32(dr["TAX_RATE"].ToString()),
					PaymentMethod = dr["PAYMENT_METHOD"]?.ToString() ?? "現金",
					InvoiceRegNo = dr["INVOICE_REG_NO"]?.ToString() ?? string.Empty,
					Memo = dr["MEMO"]?.ToString() ?? string.Empty,
					ImagePath = dr["IMAGE_PATH"]?.ToString() ?? string.Empty,
					CreatedAt = dr["CREATED_AT"]?.ToString() ?? string.Empty
				});
			}
			return list;
		}

		/// <summary>経費を登録／更新します。新規の場合は採番された ID を返します。</summary>
		public static int SaveExpense(ExpenseRow row, string masterDb = "")
		{
			if (row == null) return 0;
			string db = ResolveMasterDb(masterDb);
			EnsureExpenseSchema(db);

			// Normalizes the row before writing: a blank date becomes today, a blank category or
			// payment method falls back to the same defaults as the table, and a negative amount
			// becomes 0.
			string date = string.IsNullOrWhiteSpace(row.ExpenseDate) ? DateTime.Today.ToString("yyyy/MM/dd") : row.ExpenseDate.Trim();
			string vendor = (row.VendorName ?? string.Empty).Trim();
			string cat = string.IsNullOrWhiteSpace(row.AccountCategory) ? "消耗品費" : row.AccountCategory.Trim();
			int amount = Math.Max(0, row.Amount);
			// Only 8 and 0 are kept as given; any other rate, such as 5, is stored as 10.
			int rate = (row.TaxRate == 8 || row.TaxRate == 0) ? row.TaxRate : 10;
			string pay = string.IsNullOrWhiteSpace(row.PaymentMethod) ? "現金" : row.PaymentMethod.Trim();
			string reg = SmartOcrManager.NormalizeInvoiceRegNo(row.InvoiceRegNo);
			string memo = (row.Memo ?? string.Empty).Trim();
			string img = (row.ImagePath ?? string.Empty).Trim();
			string now = DateTime.Now.ToString("yyyy/MM/dd HH:mm:ss");

			// An id of zero or less means a new row; any positive id is treated as an update of
			// that row.
			if (row.ExpenseId <= 0)
			{
				string sql = @"
INSERT INTO T_EXPENSE
	(EXPENSE_DATE, VENDOR_NAME, ACCOUNT_CATEGORY, AMOUNT, TAX_RATE, PAYMENT_METHOD, INVOICE_REG_NO, MEMO, IMAGE_PATH, CREATED_AT, DELETE_FLG)
VALUES
	(@DT, @VND, @CAT, @AMT, @TAX, @PAY, @INV, @MEMO, @IMG, @NOW, 0)";
				List<SQLiteParameter> ps = new List<SQLiteParameter>()
				{
					DataAccess.CreateParameter("@DT", date),
					DataAccess.CreateParameter("@VND", vendor),
					DataAccess.CreateParameter("@CAT", cat),
					DataAccess.CreateParameter("@AMT", amount),
					DataAccess.CreateParameter("@TAX", rate),
					DataAccess.CreateParameter("@PAY", pay),
					DataAccess.CreateParameter("@INV", reg),
					DataAccess.CreateParameter("@MEMO", memo),
					DataAccess.CreateParameter("@IMG", img),
					DataAccess.CreateParameter("@NOW", now)
				};
				if (!DataAccess.Execute(sql, ps, db)) return 0;

				// The new id is read back as the largest EXPENSE_ID in the table; 0 is returned
				// when the insert fails.
				return Extensions.ToInt32(DataAccess.SelectOne("SELECT IFNULL(MAX(EXPENSE_ID), 0) FROM T_EXPENSE", null, db));
			}
			else
			{
				// CREATED_AT and DELETE_FLG are not part of the update, so an edited row keeps its
				// original creation time.
				string sqlUp = @"
UPDATE T_EXPENSE SET
	EXPENSE_DATE = @DT,
	VENDOR_NAME = @VND,
	ACCOUNT_CATEGORY = @CAT,
	AMOUNT = @AMT,
	TAX_RATE = @TAX,
	PAYMENT_METHOD = @PAY,
	INVOICE_REG_NO = @INV,
	MEMO = @MEMO,
	IMAGE_PATH = @IMG
WHERE EXPENSE_ID = @ID";
				List<SQLiteParameter> ps2 = new List<SQLiteParameter>()
				{
					DataAccess.CreateParameter("@DT", date),
					DataAccess.CreateParameter("@VND", vendor),
					DataAccess.CreateParameter("@CAT", cat),
					DataAccess.CreateParameter("@AMT", amount),
					DataAccess.CreateParameter("@TAX", rate),
					DataAccess.CreateParameter("@PAY", pay),
					DataAccess.CreateParameter("@INV", reg),
					DataAccess.CreateParameter("@MEMO", memo),
					DataAccess.CreateParameter("@IMG", img),
					DataAccess.CreateParameter("@ID", row.ExpenseId)
				};
				if (!DataAccess.Execute(sqlUp, ps2, db)) return 0;
				return row.ExpenseId;
			}
		}

		/// <summary>経費を削除します（論理削除）。</summary>
		public static bool DeleteExpense(int expenseId, string masterDb = "")
		{
			// Ids of 0 or less return false without touching the database.
			if (expenseId <= 0) return false;
			string db = ResolveMasterDb(masterDb);
			EnsureExpenseSchema(db);
			List<SQLiteParameter> ps = new List<SQLiteParameter>()
			{
				DataAccess.CreateParameter("@ID", expenseId)
			};
			// The row stays in the table along with its image path; it only drops out of
			// GetExpensesByMonth, which reads rows with DELETE_FLG = 0.
			return DataAccess.Execute("UPDATE T_EXPENSE SET DELETE_FLG = 1 WHERE EXPENSE_ID = @ID", ps, db);
		}

		/// <summary>領収書画像をローカル保存します。戻り値はカレントディレクトリからの相対パス。</summary>
		public static string SaveReceiptImage(byte[] imageBytes, string expenseDate, string vendorName, int amount)
		{
			if (imageBytes == null || imageBytes.Length == 0) return string.Empty;

			try
			{
				/* 日付から年月コードを作る */
				string ymd = (expenseDate ?? DateTime.Today.ToString("yyyyMMdd"));
				// Keeps only digits, so "2024/05/20" becomes "20240520" and its first six digits,
				// 202405, name the month folder; fewer than eight digits fall back to today.
				ymd = Regex.Replace(ymd, @"\D", "");
				if (ymd.Length < 8) ymd = DateTime.Today.ToString("yyyyMMdd");
				string yyyyMM = ymd.Substring(0, 6);

				string vendor = SanitizeFileName(string.IsNullOrWhiteSpace(vendorName) ? "領収書" : vendorName);
				// Cut to 20 characters after sanitizing to keep the file name short.
				if (vendor.Length > 20) vendor = vendor.Substring(0, 20);

				string relDir = Path.Combine("DB", "Receipts", yyyyMM);
				string baseDir = Directory.GetCurrentDirectory();
				string saveDir = Path.Combine(baseDir, relDir);
				Directory.CreateDirectory(saveDir);

				// Produces names such as 20240520_<vendor>_1500円_143005.jpg; the time part comes
				// from the clock, not from expenseDate.
				string fileName = string.Format("{0}_{1}_{2}円_{3:HHmmss}.jpg", ymd, vendor, amount, DateTime.Now);
				string fullPath = Path.Combine(saveDir, fileName);
				File.WriteAllBytes(fullPath, imageBytes);

				// The path is relative to the working directory at save time, which is the base
				// ResolveStoredImagePath uses.
				return Path.Combine(relDir, fileName);
			}
			catch (Exception ex)
			{
				// Any I/O failure is logged and becomes an empty string, the same value returned
				// when there is no image.
				AppLogger.Error("ExpenseManager.SaveReceiptImage", ex);
				return string.Empty;
			}
		}

		/// <summary>顧客台帳の顧客に紐づく名刺・免許証画像を保存します。</summary>
		public static string SaveCustomerCardImage(byte[] imageBytes, string customerName, string docSubType = "名刺")
		{
			if (imageBytes == null || imageBytes.Length == 0) return string.Empty;

			try
			{
				string name = SanitizeFileName(string.IsNullOrWhiteSpace(customerName) ? "顧客" : customerName);
				if (name.Length > 20) name = name.Substring(0, 20);

				string relDir = Path.Combine("DB", "CustomerCards");
				string saveDir = Path.Combine(Directory.GetCurrentDirectory(), relDir);
				Directory.CreateDirectory(saveDir);

				// Takes the date from today, the time from the clock, and the sanitized name and
				// document type, giving names such as 20240520_<name>_名刺_143005.jpg. All these
				// files go into one flat folder, DB\CustomerCards.
				string fileName = string.Format("{0:yyyyMMdd}_{1}_{2}_{3:HHmmss}.jpg",
					DateTime.Today, name, SanitizeFileName(docSubType), DateTime.Now);
				File.WriteAllBytes(Path.Combine(saveDir, fileName), imageBytes);

				return Path.Combine(relDir, fileName);
			}
			catch (Exception ex)
			{
				AppLogger.Error("ExpenseManager.SaveCustomerCardImage", ex);
				return string.Empty;
			}
		}

		/// <summary>
		/// 画像パス（絶対／相対の両方）を解決し、実在すれば絶対パスを返します。
		/// </summary>
		public static string ResolveStoredImagePath(string storedPath)
		{
			if (string.IsNullOrWhiteSpace(storedPath)) return string.Empty;

			// Absolute paths are used as stored, and relative ones are combined with the current
			// working directory; either way a missing file yields an empty string.
			if (Path.IsPathRooted(storedPath))
			{
				if (File.Exists(storedPath)) return storedPath;
				return string.Empty;
			}

			string baseDir = Directory.GetCurrentDirectory();
			string full = Path.Combine(baseDir, storedPath);
			if (!File.Exists(full)) return string.Empty;
			return full;
		}

		private static string SanitizeFileName(string s)
		{
			// Each run of path-reserved characters or whitespace becomes one underscore, then
			// outer underscores are trimmed. For example, "A B/C" gives "A_B_C", and a name made
			// only of such characters becomes "file".
			string r = Regex.Replace(s ?? string.Empty, @"[\\/:*?""<>|\s]+", "_").Trim('_');
			return string.IsNullOrEmpty(r) ? "file" : r;
		}
	}
}
