/*
 * Prints a reminder slip for each open dine-in invoice of one business date as its stay reaches
 * each new stage. The visit time is parsed with HourlyRateHelper.TryParseVisitTime, elapsed
 * minutes map to a stage number, and TIME_GUIDE_STAGE in T_INVOICE keeps the highest stage already
 * handled so each stage fires once. A slip is produced only while the invoice has an active
 * category 94 row with sub id 1 and none with sub id 2. Callers receive the IDs of the invoices
 * whose stage advanced.
 */
#nullable disable
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SQLite;
using System.IO;

namespace ObtaFen.Net.Classes
{
	/// <summary>
	/// 滞在時間に基づき、自動でご案内・アラートを行うスケジューラ
	/// </summary>
	public static class TimeGuideScheduler
	{
		/// <summary>
		/// Serialises whole check runs so that two overlapping calls cannot both read the old stage
		/// and print the same slip.
		/// </summary>
		private static readonly object _syncLock = new object();

		/// <summary>
		/// 指定した営業日の伝票を検索し、案内・アラートのチェックを行います。
		/// </summary>
		/// <param name="masterDbName">マスタデータベース名</param>
		/// <param name="txDbName">トランザクションデータベース名（月別またはActive）</param>
		/// <param name="targetBusinessDate">営業日（YYYYMMDD）</param>
		/// <param name="now">現在時刻</param>
		/// <param name="actuallyPrint">実際にプリンタ印刷まで行うかどうか</param>
		public static List<string> CheckAndPrintDueGuides(string masterDbName, string txDbName, string targetBusinessDate, DateTime now, bool actuallyPrint = true)
		{
			List<string> processedInvoices = new List<string>();
			// Without a transaction database or a business date, an empty list is returned.
			if (string.IsNullOrEmpty(txDbName) || string.IsNullOrEmpty(targetBusinessDate))
			{
				return processedInvoices;
			}

			lock (_syncLock)
			{
				try
				{
					// When the feature is switched off in the master database, no invoice is read
					// or changed.
					bool isEnabled = TimeGuideSetting.Load(masterDbName);
					if (!isEnabled)
					{
						return processedInvoices;
					}

					string txDbPath = Functions.GetDatabaseFilePath(txDbName);
					if (!File.Exists(txDbPath))
					{
						return processedInvoices;
					}

					// DB移行後、滞在中(未会計・未回収)の伝票を取得（配送伝票および持ち帰りは除外）
					ItemMasterMigration.EnsureTransactionDbMigrated(txDbName);

					// Invoice IDs begin with the business date, so their first eight characters
					// select the day. Only rows with DELETE_FLG, ACCOUNTED and UNCOLLECTED all 0
					// are read.
					string sql = @"SELECT INVOICE_ID, VISIT_TIME, IFNULL(TIME_GUIDE_STAGE, 0) AS TIME_GUIDE_STAGE
						  FROM T_INVOICE
						  WHERE DELETE_FLG = 0
						    AND ACCOUNTED = 0
						    AND UNCOLLECTED = 0
						    AND SUBSTR(INVOICE_ID, 1, 8) = @BDAY
						    AND IFNULL(SEAT_TYPE, 0) <> 3
						    AND IFNULL(DELIVERY_ID, 0) = 0
						  ORDER BY INVOICE_ID";

					List<SQLiteParameter> prms = new List<SQLiteParameter>();
					prms.Add(DataAccess.CreateParameter("@BDAY", targetBusinessDate));

					DataTable invoices = DataAccess.Select(sql, prms, txDbName);
					foreach (DataRow row in invoices.Rows)
					{
						string invoiceNo = row["INVOICE_ID"].ToString();
						string visitTime = row["VISIT_TIME"].ToString();
						int currentStage = row["TIME_GUIDE_STAGE"].ToString().ToInt32();

						// An invoice whose visit time cannot be parsed is skipped without logging.
						if (!HourlyRateHelper.TryParseVisitTime(visitTime, out DateTime visitDateTime))
						{
							continue;
						}

						TimeSpan span = now - visitDateTime;
						int elapsedMinutes = (int)Math.Floor(span.TotalMinutes);

						int newStage;
						int elapsedSinceAlert;
						// 終了10分前 = 50分経過時点、以降60分ごとに次の段階
						if (elapsedMinutes >= 50)
						{
							// Example: 50 minutes gives stage 1 with 0 minutes since its alert,
							// and 110 minutes gives stage 2. At 125 minutes it is still stage 2,
							// but 15 minutes have passed, so it falls outside the print window.
							newStage = 1 + ((elapsedMinutes - 50) / 60);
							elapsedSinceAlert = (elapsedMinutes - 50) % 60;

							// 新しい段階に入ってから15分以内のみ印刷
							if (newStage > currentStage && elapsedSinceAlert < 15)
							{
								// ① 自動追加（SUB_ID=1）が既に存在するかチェック
								int count1 = DataAccess.SelectOne(
									"SELECT COUNT(*) FROM T_DETAIL WHERE INVOICE_ID = @ID AND CATEGORY_ID = 94 AND SUB_ID = 1 AND DELETE_FLG = 0",
									new List<SQLiteParameter> { DataAccess.CreateParameter("@ID", invoiceNo) },
									txDbName).ToInt32();

								// Without the sub id 1 row, the stage is left unchanged, so a
								// later check inside the same 15-minute window can still print it.
								if (count1 > 0)
								{
									// ② 延長料金（SUB_ID=2）が既に存在するかチェック
									int count2 = DataAccess.SelectOne(
										"SELECT COUNT(*) FROM T_DETAIL WHERE INVOICE_ID = @ID AND CATEGORY_ID = 94 AND SUB_ID = 2 AND DELETE_FLG = 0",
										new List<SQLiteParameter> { DataAccess.CreateParameter("@ID", invoiceNo) },
										txDbName).ToInt32();

									// A check that misses a stage's whole window never prints that
									// stage. A later stage still prints because its number exceeds
									// the stored one.
									if (count2 <= 0)
									{
										// ステージ到達済みとして更新
										DataAccess.Execute(
											"UPDATE T_INVOICE SET TIME_GUIDE_STAGE = @STAGE WHERE INVOICE_ID = @ID",
											new List<SQLiteParameter> {
												DataAccess.CreateParameter("@STAGE", newStage),
												DataAccess.CreateParameter("@ID", invoiceNo)
											},
											txDbName);

										// With actuallyPrint false, the stage is still stored and
										// the invoice still reported, so a dry run uses up that
										// stage.
										if (actuallyPrint)
										{
											// The stage is written before printing, so an
											// exception here leaves the stage recorded and goes to
											// the catch below.
											Print.CreateTimeGuideSlip(invoiceNo, newStage, now);
										}
										processedInvoices.Add(invoiceNo);
									}
								}
							}
						}
					}
				}
				catch (Exception ex)
				{
					// Errors are logged and swallowed. Invoices handled before the error stay in
					// the returned list.
					AppLogger.Error("終了10分前自動ご案内チェックでエラーが発生しました", ex);
				}
			}

			return processedInvoices;
		}
	}
}
