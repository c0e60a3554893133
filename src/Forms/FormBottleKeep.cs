/*
 * Runs a two-pane screen for bottles that customers keep at the venue: the left grid lists
 * M_BOTTLE_KEEP rows under a status filter, keyword search and a show-deleted switch, and the
 * right panel edits one row or builds a new one. The Shown handler makes sure the table exists,
 * builds the combos, quick buttons and grid columns, loads the list and then enters new mode.
 * Picking a grid row copies it into the editor and sets the selected id; Save then inserts or
 * updates depending on whether that id is null. Every save, delete or restore reloads the list,
 * which recolours rows and recounts the summary bar. Dates are kept as yyyy/MM/dd text, so the SQL
 * compares them as plain strings.
 */
using System;
using System.Data;
using System.Drawing;
using System.Windows.Forms;
using ObtaFen.Net.Classes;
using ObtaFen.Net.Classes.Controls;
using ObtaFen.Net.Controls;

namespace ObtaFen.Net.Forms {

	public class FormBottleKeep : Form {

		/// <summary>
		/// Null means the editor holds a new entry and Save inserts; a value means Save updates
		/// that KEEP_ID and the delete button acts on it.
		/// </summary>
		private System.Nullable<Int32> _selectedKeepId = null;
		/// <summary>
		/// Stays 0 for a name typed by hand in new mode; set from the customer dialog or from the
		/// bound row, and written unchanged to CUSTOMER_ID.
		/// </summary>
		private Int32 _selectedCustomerId = 0;
		/// <summary>
		/// Mirrors DELETE_FLG of the bound row and decides whether the delete button deletes (flag
		/// 0) or restores (flag 1).
		/// </summary>
		private Int32 _selectedDeleteFlg = 0;
		/// <summary>
		/// While true, SelectionChanged ignores grid selection changes caused by rebinding or
		/// clearing, so the editor is not overwritten.
		/// </summary>
		private Boolean _suppressSelection = false;

		private System.ComponentModel.IContainer components = null;
		private TitleBar TitleBar1;
		private Panel PanelLeft;
		private Panel PanelFilter;
		private Label LabelFilterStatus;
		private ComboBox ComboFilterStatus;
		private TextBox TextBoxSearch;
		private ButtonEx ButtonSearch;
		private CheckBox CheckBoxShowDeleted;
		private DataGridView DataGridViewBottles;
		private Label LabelSummary;
		private Panel PanelRight;
		private Label LabelMode;
		private Label LabelCustomerTitle;
		private TextBox TextBoxCustomerName;
		private ButtonEx ButtonSelectCustomer;
		private Label LabelBottleTitle;
		private ComboBox ComboBoxBottleName;
		private Label LabelTagTitle;
		private TextBox TextBoxTagNo;
		private Label LabelRemainTitle;
		private NumericUpDown NumericRemaining;
		private Label LabelRemainPercent;
		private FlowLayoutPanel PanelRemainButtons;
		private Label LabelKeepDateTitle;
		private TextBox TextBoxKeepDate;
		private Label LabelLastDrinkTitle;
		private TextBox TextBoxLastDrinkDate;
		private ButtonEx ButtonDrinkToday;
		private Label LabelExpireTitle;
		private TextBox TextBoxExpireDate;
		private ButtonEx ButtonExpire3M;
		private ButtonEx ButtonExpire6M;
		private ButtonEx ButtonExpire1Y;
		private Label LabelStatusTitle;
		private ComboBox ComboBoxStatus;
		private Label LabelMemoTitle;
		private TextBox TextBoxMemo;
		private ButtonEx ButtonNew;
		private ButtonEx ButtonSave;
		private ButtonEx ButtonDelete;
		private ButtonEx ButtonClose;

		/// <summary>
		/// Result of the last list query; the grid is bound to it and its row count feeds the shown
		/// count in the summary bar.
		/// </summary>
		private DataTable _bottleTable = new DataTable();

		public FormBottleKeep() {
			InitializeComponent();
			Functions.RoundedCornersForm(this);
		}

		protected override CreateParams CreateParams {
			get {
				return base.CreateParams;
			}
		}

		private void FormBottleKeep_Shown(object sender, EventArgs e) {
			// Runs first because every later step queries M_BOTTLE_KEEP.
			ItemMasterMigration.EnsureBottleKeepTable();
			// Setting the filter combo's index inside SetupUi raises SelectedIndexChanged, so
			// FilterChanged already runs LoadList once here, before the grid columns are added.
			SetupUi();
			LoadBottleMasterCombo();
			LoadList();
			// Puts the editor into a blank state after the list is loaded, with no selected id.
			EnterNewMode();
		}

		//================================================
		// UIの初期化
		//================================================
		private void SetupUi() {

			Functions.EnableDoubleBuffering(DataGridViewBottles);

			ComboFilterStatus.Items.Clear();
			ComboFilterStatus.Items.Add("キープ中のみ");
			ComboFilterStatus.Items.Add("期限間近・期限切れ");
			ComboFilterStatus.Items.Add("飲み切り・廃棄");
			ComboFilterStatus.Items.Add("すべて表示");
			// Index order matters: LoadList maps 0, 1 and 2 to SQL filters and treats 3 as no
			// status condition.
			ComboFilterStatus.SelectedIndex = 0;

			ComboBoxStatus.Items.Clear();
			ComboBoxStatus.Items.Add("キープ中");
			ComboBoxStatus.Items.Add("飲み切り");
			ComboBoxStatus.Items.Add("期限切れ廃棄");
			// The index here is written straight to STATUS, so items 0, 1 and 2 must stay in the
			// same order as the STATUS values the list's CASE expression decodes.
			ComboBoxStatus.SelectedIndex = 0;

			//----- 残量クイックボタン -----
			PanelRemainButtons.Controls.Clear();
			// Six buttons at 102 wide plus an 8 right margin take 6 × 110 = 660 pixels, which fits
			// the 662-wide panel that does not wrap.
			Int32[] remainValues = new Int32[] { 100, 75, 50, 25, 10, 0 };
			foreach(var v in remainValues) {
				var btn = new ButtonEx() {
					Text = (v == 0) ? "空(0%)" : v.ToString() + "%",
					Size = new Size(102, 46),
					Margin = new Padding(0, 0, 8, 0),
					BackColor = (v == 0) ? Color.FromArgb(180, 80, 70) : Color.FromArgb(225, 235, 230),
					ForeColor = (v == 0) ? Color.White : Color.Black,
					FlatStyle = FlatStyle.Flat,
					Font = new Font("メイリオ", 12, FontStyle.Bold),
					Tag = v
				};
				btn.FlatAppearance.BorderSize = 1;
				btn.FlatAppearance.BorderColor = Color.FromArgb(150, 165, 160);
				btn.Click += (s, ev) => {
					// The percentage travels in Tag, so one handler serves every button.
					var intV = (Int32)((Control)s).Tag;
					NumericRemaining.Value = intV;
					// 空になったら状態を自動で「飲み切り」にアシスト
					if(intV == 0) {
						// Empty bottle: status is moved to index 1 to match.
						ComboBoxStatus.SelectedIndex = 1;
					} else {
						// A non-zero level only undoes index 1; index 2 is left alone, so clicking
						// 50% on a discarded entry keeps it discarded.
						if(ComboBoxStatus.SelectedIndex == 1) ComboBoxStatus.SelectedIndex = 0;
					}
				};
				PanelRemainButtons.Controls.Add(btn);
			}

			//----- 一覧グリッド設定 -----
			DataGridViewBottles.Columns.Clear();
			DataGridViewBottles.ColumnHeadersDefaultCellStyle = new DataGridViewCellStyle() {
				Alignment = DataGridViewContentAlignment.MiddleCenter,
				BackColor = Color.FromArgb(65, 72, 76),
				Font = new Font("メイリオ", 13, FontStyle.Bold),
				ForeColor = Color.WhiteSmoke
			};
			DataGridViewBottles.DefaultCellStyle = new DataGridViewCellStyle() {
				Alignment = DataGridViewContentAlignment.MiddleLeft,
				Font = new Font("メイリオ", 12.5F, FontStyle.Bold),
				ForeColor = Color.Black,
				SelectionBackColor = Color.FromArgb(215, 232, 248),
				SelectionForeColor = Color.Black
			};
			// Without this the header colours set above are replaced by the system visual style.
			DataGridViewBottles.EnableHeadersVisualStyles = false;

			// Name and DataPropertyName are both the SQL column name: binding needs
			// DataPropertyName because AutoGenerateColumns is off, and LoadList looks cells up by
			// Name "KEEP_ID".
			AddCol("KEEP_ID", "ID", 64, DataGridViewContentAlignment.MiddleRight);
			AddCol("CUSTOMER_NAME", "顧客名", 180, DataGridViewContentAlignment.MiddleLeft);
			AddCol("BOTTLE_NAME", "ボトル名", 260, DataGridViewContentAlignment.MiddleLeft);
			AddCol("TAG_NO", "棚/タグ", 100, DataGridViewContentAlignment.MiddleCenter);
			// REMAIN_TEXT and STATUS_TEXT are computed columns made by the SELECT in LoadList, not
			// table columns.
			AddCol("REMAIN_TEXT", "残量", 86, DataGridViewContentAlignment.MiddleRight);
			AddCol("KEEP_DATE", "キープ日", 124, DataGridViewContentAlignment.MiddleCenter);
			AddCol("LAST_DRINK_DATE", "最終飲用", 124, DataGridViewContentAlignment.MiddleCenter);
			AddCol("EXPIRE_DATE", "有効期限", 124, DataGridViewContentAlignment.MiddleCenter);
			AddCol("STATUS_TEXT", "状態", 86, DataGridViewContentAlignment.MiddleCenter);
		}

		private void AddCol(string prop, string header, Int32 width, DataGridViewContentAlignment align) {
			var col = new DataGridViewTextBoxColumn() {
				Name = prop,
				DataPropertyName = prop,
				HeaderText = header,
				Width = width,
				DefaultCellStyle = new DataGridViewCellStyle() { Alignment = align }
			};
			DataGridViewBottles.Columns.Add(col);
		}

		//================================================
		// ボトル名マスタの読み込み（ボトルカテゴリの商品）
		//================================================
		private void LoadBottleMasterCombo() {
			ComboBoxBottleName.Items.Clear();
			// Offers only live items in category 2 or in a live category whose name matches the
			// pattern, dearest first; the combo stays editable, so any other bottle name can still
			// be typed.
			DataTable dt = DataAccess.Select(
				"SELECT I.ITEM_NAME\n" +
				"\t\t\t\t  FROM M_ITEM I\n" +
				"\t\t\t\t  INNER JOIN M_ITEM_CATEGORY C ON C.CATEGORY_ID = I.CATEGORY_ID\n" +
				"\t\t\t\t  WHERE I.DELETE_FLG = 0 AND C.DELETE_FLG = 0\n" +
				"\t\t\t\t    AND (I.CATEGORY_ID = 2 OR C.NAME LIKE '%ボトル%')\n" +
				"\t\t\t\t  ORDER BY I.PRICE DESC, I.ITEM_NAME");
			foreach(DataRow row in dt.Rows) {
				ComboBoxBottleName.Items.Add(row["ITEM_NAME"].ToString());
			}
		}

		//================================================
		// 一覧の読み込み
		//================================================
		private void LoadList(System.Nullable<Int32> keepIdToSelect = null) {
			// Rebinding and reselecting below raise SelectionChanged; the flag keeps those events
			// from loading rows into the editor.
			_suppressSelection = true;
			try {
				System.Text.StringBuilder sb = new System.Text.StringBuilder();
				var param = new System.Collections.Generic.List<System.Data.SQLite.SQLiteParameter>();

				sb.AppendLine("SELECT *,");
				sb.AppendLine("  REMAINING_RATE || '%' AS REMAIN_TEXT,");
				sb.AppendLine("  CASE WHEN DELETE_FLG = 1 THEN '削除済' WHEN STATUS = 0 THEN 'キープ中' WHEN STATUS = 1 THEN '飲み切り' ELSE '期限廃棄' END AS STATUS_TEXT");
				sb.AppendLine("FROM M_BOTTLE_KEEP");
				// An always-true condition so each optional filter can simply append its own AND
				// clause.
				sb.AppendLine("WHERE 1 = 1");

				if(!CheckBoxShowDeleted.Checked) {
					sb.AppendLine("AND DELETE_FLG = 0");
				}

				int filterIndex = ComboFilterStatus.SelectedIndex;
				// Filter index 3 adds no status condition and shows every status.
				if(filterIndex == 0) {
					// キープ中のみ
					sb.AppendLine("AND STATUS = 0");
				} else if(filterIndex == 1) {
					// キープ中 かつ 期限が今日から14日以内（または期限切れ）
					string limitDate = DateTime.Today.AddDays(14).ToString("yyyy/MM/dd");
					// Works as a date test only because dates are stored as yyyy/MM/dd, where
					// string order equals date order; with no lower bound, already expired bottles
					// match too. Empty expiry counts as no limit and is left out.
					sb.AppendLine("AND STATUS = 0 AND EXPIRE_DATE <> '' AND EXPIRE_DATE <= @LIMIT_DATE");
					param.Add(DataAccess.CreateParameter("@LIMIT_DATE", limitDate));
				} else if(filterIndex == 2) {
					// 飲み切り(1)・廃棄(2)のみ
					sb.AppendLine("AND STATUS IN (1, 2)");
				}

				string kw = TextBoxSearch.Text.Trim();
				if(!String.IsNullOrEmpty(kw)) {
					sb.AppendLine("AND (CUSTOMER_NAME LIKE @KW OR BOTTLE_NAME LIKE @KW OR TAG_NO LIKE @KW OR MEMO LIKE @KW)");
					// One parameter is reused in all four LIKE tests; wrapping it in % makes each
					// a substring match, so "12" finds tag "A12".
					param.Add(DataAccess.CreateParameter("@KW", "%" + kw + "%"));
				}

				// 並び順：キープ中 → 状態 → 期限の近い順（飲みごろを見失わない）
				sb.AppendLine("ORDER BY DELETE_FLG ASC, STATUS ASC, CASE WHEN EXPIRE_DATE = '' THEN '9999/99/99' ELSE EXPIRE_DATE END ASC, KEEP_ID DESC");

				_bottleTable = DataAccess.Select(sb.ToString(), param);
				// Replacing the DataSource rebuilds the grid rows, which drops any per-row
				// colours, so they are reapplied next.
				DataGridViewBottles.DataSource = _bottleTable;

				ApplyRowColors();
				UpdateSummaryBar();

				if(keepIdToSelect != null) {
					foreach(DataGridViewRow r in DataGridViewBottles.Rows) {
						// Matches the KEEP_ID column by value; since suppression is still on, this
						// only highlights the row and the editor keeps whatever it already shows.
						if(r.Cells["KEEP_ID"].Value.ToString().ToInt32() == keepIdToSelect.Value) {
							r.Selected = true;
							break;
						}
					}
				} else {
					DataGridViewBottles.ClearSelection();
				}
			} finally {
				// Resets in finally so a failing query cannot leave grid selection permanently
				// ignored.
				_suppressSelection = false;
			}
		}

		//================================================
		// 状態に応じた行色分け（期限切れ＝赤／期限間近＝橙／消化済みは落ち着いた色）
		//================================================
		private void ApplyRowColors() {
			// Uses the same 14-day window as the filter and summary bar; change all three
			// together.
			DateTime today = DateTime.Today;
			DateTime warn = today.AddDays(14);
			foreach(DataGridViewRow r in DataGridViewBottles.Rows) {
				DataRowView drv = r.DataBoundItem as DataRowView;
				if(drv == null) continue;

				Int32 deleteFlg = drv["DELETE_FLG"].ToString().ToInt32();
				Int32 status = drv["STATUS"].ToString().ToInt32();
				string expireRaw = drv["EXPIRE_DATE"].ToString().Trim();

				// Checks run in priority order: deleted first, then any non-keeping status, and
				// only keeping rows reach the expiry test.
				if(deleteFlg == 1) {
					r.DefaultCellStyle.BackColor = Color.FromArgb(235, 235, 235);
					r.DefaultCellStyle.ForeColor = Color.Gray;
					continue;
				}
				if(status != 0) {
					r.DefaultCellStyle.BackColor = Color.FromArgb(245, 245, 245);
					r.DefaultCellStyle.ForeColor = Color.DimGray;
					continue;
				}
				// キープ中の期限判定
				DateTime expire;
				// Empty or unparseable expiry leaves the row in default colours; with today as day
				// 0, day -1 turns red, days 0 through 14 turn orange, and day 15 stays plain.
				if(!String.IsNullOrEmpty(expireRaw) && DateTime.TryParse(expireRaw, out expire)) {
					if(expire < today) {
						r.DefaultCellStyle.BackColor = Color.FromArgb(255, 224, 224);
						r.DefaultCellStyle.ForeColor = Color.DarkRed;
					} else if(expire <= warn) {
						r.DefaultCellStyle.BackColor = Color.FromArgb(255, 243, 214);
						r.DefaultCellStyle.ForeColor = Color.FromArgb(160, 80, 0);
					}
				}
			}
		}

		private void UpdateSummaryBar() {
			string today = DateTime.Today.ToString("yyyy/MM/dd");
			string warn = DateTime.Today.AddDays(14).ToString("yyyy/MM/dd");

			// These counts run over the whole table and ignore the current filter, search and
			// show-deleted setting; only the last figure reflects what the grid shows.
			Int32 keepingCount = DataAccess.SelectOne(
				"SELECT COUNT(*) FROM M_BOTTLE_KEEP WHERE DELETE_FLG = 0 AND STATUS = 0").ToInt32();
			// Unlike filter index 1, this counts only bottles due from today up to day 14, so
			// expired bottles are counted separately below and never twice.
			Int32 warnCount = DataAccess.SelectOne(
				"SELECT COUNT(*) FROM M_BOTTLE_KEEP WHERE DELETE_FLG = 0 AND STATUS = 0 AND EXPIRE_DATE <> '' AND EXPIRE_DATE >= @TODAY AND EXPIRE_DATE <= @WARN",
				new System.Collections.Generic.List<System.Data.SQLite.SQLiteParameter>() {
					DataAccess.CreateParameter("@TODAY", today),
					DataAccess.CreateParameter("@WARN", warn)
				}).ToInt32();
			Int32 expiredCount = DataAccess.SelectOne(
				"SELECT COUNT(*) FROM M_BOTTLE_KEEP WHERE DELETE_FLG = 0 AND STATUS = 0 AND EXPIRE_DATE <> '' AND EXPIRE_DATE < @TODAY",
				new System.Collections.Generic.List<System.Data.SQLite.SQLiteParameter>() {
					DataAccess.CreateParameter("@TODAY", today)
				}).ToInt32();

			LabelSummary.Text = String.Format(
				"キープ中：{0}本　／　14日以内に期限：{1}本　／　期限切れ：{2}本　（表示中：{3}件）",
				keepingCount, warnCount, expiredCount, _bottleTable.Rows.Count);
		}

		//================================================
		// 新規作成モード（編集パネルを初期化）
		//================================================
		private void EnterNewMode() {
			_selectedKeepId = null;
			_selectedCustomerId = 0;
			_selectedDeleteFlg = 0;

			LabelMode.Text = "新規登録モード";
			LabelMode.BackColor = Color.FromArgb(48, 84, 150);

			TextBoxCustomerName.Text = String.Empty;
			ComboBoxBottleName.Text = String.Empty;
			TextBoxTagNo.Text = String.Empty;
			// New entries start full, kept and last drunk today, and due three months out.
			NumericRemaining.Value = 100;
			TextBoxKeepDate.Text = DateTime.Today.ToString("yyyy/MM/dd");
			TextBoxLastDrinkDate.Text = DateTime.Today.ToString("yyyy/MM/dd");
			TextBoxExpireDate.Text = DateTime.Today.AddMonths(3).ToString("yyyy/MM/dd");
			ComboBoxStatus.SelectedIndex = 0;
			TextBoxMemo.Text = String.Empty;

			// There is nothing to delete before a row is selected.
			ButtonDelete.Enabled = false;
			ButtonDelete.Text = "削除";
		}

		//================================================
		// 選択行を編集パネルへ反映
		//================================================
		private void BindRowToEditor(DataRow row) {
			// Setting the id here is what turns the next Save into an UPDATE of this row.
			_selectedKeepId = row["KEEP_ID"].ToString().ToInt32();
			_selectedCustomerId = row["CUSTOMER_ID"].ToString().ToInt32();
			_selectedDeleteFlg = row["DELETE_FLG"].ToString().ToInt32();

			LabelMode.Text = "編集中（KEEP_ID: " + _selectedKeepId.ToString() + "）";
			LabelMode.BackColor = Color.FromArgb(55, 110, 90);

			TextBoxCustomerName.Text = row["CUSTOMER_NAME"].ToString();
			ComboBoxBottleName.Text = row["BOTTLE_NAME"].ToString();
			TextBoxTagNo.Text = row["TAG_NO"].ToString();

			Int32 rate = row["REMAINING_RATE"].ToString().ToInt32();
			// Clamped because NumericUpDown throws when given a value outside its 0 to 100 range,
			// for example a stored 120.
			NumericRemaining.Value = Math.Max(0, Math.Min(100, rate));

			TextBoxKeepDate.Text = row["KEEP_DATE"].ToString();
			TextBoxLastDrinkDate.Text = row["LAST_DRINK_DATE"].ToString();
			TextBoxExpireDate.Text = row["EXPIRE_DATE"].ToString();

			Int32 status = row["STATUS"].ToString().ToInt32();
			// A STATUS outside the combo's items falls back to index 0 instead of throwing.
			ComboBoxStatus.SelectedIndex = (status >= 0 && status < ComboBoxStatus.Items.Count) ? status : 0;

			TextBoxMemo.Text = row["MEMO"].ToString();

			ButtonDelete.Enabled = true;
			// The same button deletes a live row or restores a deleted one, shown by its text and
			// colour.
			ButtonDelete.Text = (_selectedDeleteFlg == 1) ? "復元" : "削除";
			ButtonDelete.BackColor = (_selectedDeleteFlg == 1) ? Color.FromArgb(70, 130, 180) : Color.FromArgb(192, 57, 43);
		}

		//================================================
		// イベント
		//================================================
		private void DataGridViewBottles_SelectionChanged(object sender, EventArgs e) {
			if(_suppressSelection) return;
			// CurrentRow is null when the grid is empty or has just been cleared.
			if(DataGridViewBottles.CurrentRow == null) return;
			DataRowView drv = DataGridViewBottles.CurrentRow.DataBoundItem as DataRowView;
			if(drv == null) return;
			BindRowToEditor(drv.Row);
		}

		private void FilterChanged(object sender, EventArgs e) {
			// Shared by the filter combo and the deleted checkbox; the guard skips the event
			// raised while the combo has no selection.
			if(ComboFilterStatus.SelectedIndex < 0) return;
			LoadList();
		}

		private void ButtonSearch_Click(object sender, EventArgs e) {
			TouchKeyboard.Close();
			LoadList();
		}

		private void TextBoxSearch_KeyDown(object sender, KeyEventArgs e) {
			if(e.KeyCode == Keys.Return) {
				// Stops Enter from reaching the text box, so no beep or newline follows the
				// search.
				e.SuppressKeyPress = true;
				ButtonSearch_Click(sender, EventArgs.Empty);
			}
		}

		private void ButtonSelectCustomer_Click(object sender, EventArgs e) {
			TouchKeyboard.Close();
			using(FormCustomerSelect f = new FormCustomerSelect()) {
				if(f.ShowDialog(this) == DialogResult.OK) {
					// The id and name are replaced only when the dialog returns OK; cancelling
					// keeps the previous customer.
					_selectedCustomerId = f.CustomerDetail.ID;
					TextBoxCustomerName.Text = f.CustomerDetail.NAME;
				}
			}
		}

		private void ButtonDrinkToday_Click(object sender, EventArgs e) {
			TextBoxLastDrinkDate.Text = DateTime.Today.ToString("yyyy/MM/dd");
		}

		private void ButtonExpire3M_Click(object sender, EventArgs e) {
			SetExpireOffsetMonths(3);
		}

		private void ButtonExpire6M_Click(object sender, EventArgs e) {
			SetExpireOffsetMonths(6);
		}

		private void ButtonExpire1Y_Click(object sender, EventArgs e) {
			SetExpireOffsetMonths(12);
		}

		private void SetExpireOffsetMonths(Int32 months) {
			DateTime basis = DateTime.Today;
			DateTime lastDrink;
			// The new expiry counts from the last drink date when it parses, otherwise from today.
			if(DateTime.TryParse(TextBoxLastDrinkDate.Text.Trim(), out lastDrink)) {
				basis = lastDrink;
			}
			// AddMonths clamps to month end, so a 31st plus 3 months landing in a 30-day month
			// gives the 30th.
			TextBoxExpireDate.Text = basis.AddMonths(months).ToString("yyyy/MM/dd");
		}

		private void ButtonNew_Click(object sender, EventArgs e) {
			TouchKeyboard.Close();
			// Clearing selection raises SelectionChanged; suppressing it keeps the old row out of
			// the editor that is reset next.
			_suppressSelection = true;
			DataGridViewBottles.ClearSelection();
			_suppressSelection = false;
			EnterNewMode();
		}

		private void ButtonSave_Click(object sender, EventArgs e) {

			TouchKeyboard.Close();

			string custName = TextBoxCustomerName.Text.Trim();
			string bottleName = ComboBoxBottleName.Text.Trim();

			//----- 入力チェック -----
			if(String.IsNullOrEmpty(custName)) {
				FormMessageBox.Show("顧客名を入力または選択してください。", MessageBoxIcon.Warning);
				return;
			}
			if(String.IsNullOrEmpty(bottleName)) {
				FormMessageBox.Show("ボトル名を入力または選択してください。", MessageBoxIcon.Warning);
				return;
			}

			// 日付の正規化（入力があれば yyyy/MM/dd に揃える）
			string keepDate = NormalizeDateOrEmpty(TextBoxKeepDate.Text.Trim());
			// Each result is empty for a blank field, yyyy/MM/dd for any text DateTime.TryParse
			// accepts, and null otherwise; the normalised form is what the string comparisons in
			// LoadList and UpdateSummaryBar rely on.
			string lastDrinkDate = NormalizeDateOrEmpty(TextBoxLastDrinkDate.Text.Trim());
			string expireDate = NormalizeDateOrEmpty(TextBoxExpireDate.Text.Trim());

			// Only null means failure: a blank field is allowed and saved as an empty string,
			// which the list treats as no expiry.
			if(!String.IsNullOrWhiteSpace(TextBoxKeepDate.Text) && keepDate == null) {
				FormMessageBox.Show("キープ日は yyyy/MM/dd 形式で入力してください。", MessageBoxIcon.Warning);
				return;
			}
			if(!String.IsNullOrWhiteSpace(TextBoxLastDrinkDate.Text) && lastDrinkDate == null) {
				FormMessageBox.Show("最終飲用日は yyyy/MM/dd 形式で入力してください。", MessageBoxIcon.Warning);
				return;
			}
			if(!String.IsNullOrWhiteSpace(TextBoxExpireDate.Text) && expireDate == null) {
				FormMessageBox.Show("有効期限は yyyy/MM/dd 形式で入力してください。", MessageBoxIcon.Warning);
				return;
			}

			Int32 remaining = (Int32)NumericRemaining.Value;
			// The combo index is stored directly as STATUS.
			Int32 status = (ComboBoxStatus.SelectedIndex < 0) ? 0 : ComboBoxStatus.SelectedIndex;
			string tag = TextBoxTagNo.Text.Trim();
			string memo = TextBoxMemo.Text.Trim();

			// Choosing between insert and update relies only on the selected id, not on what the
			// grid shows.
			if(_selectedKeepId == null) {
				//----- 新規登録 -----
				const string sql =
					"INSERT INTO M_BOTTLE_KEEP\n" +
					"(CUSTOMER_ID, CUSTOMER_NAME, ITEM_ID, BOTTLE_NAME, TAG_NO, REMAINING_RATE, KEEP_DATE, LAST_DRINK_DATE, EXPIRE_DATE, MEMO, STATUS, DELETE_FLG)\n" +
					"VALUES\n" +
					"(@CUSTOMER_ID, @CUSTOMER_NAME, 0, @BOTTLE_NAME, @TAG_NO, @REMAINING_RATE, @KEEP_DATE, @LAST_DRINK_DATE, @EXPIRE_DATE, @MEMO, @STATUS, 0)";
				// New rows always get ITEM_ID 0 and DELETE_FLG 0, since the bottle is stored by
				// name only.
				var p = new System.Collections.Generic.List<System.Data.SQLite.SQLiteParameter>() {
					DataAccess.CreateParameter("@CUSTOMER_ID", _selectedCustomerId),
					DataAccess.CreateParameter("@CUSTOMER_NAME", custName),
					DataAccess.CreateParameter("@BOTTLE_NAME", bottleName),
					DataAccess.CreateParameter("@TAG_NO", tag),
					DataAccess.CreateParameter("@REMAINING_RATE", remaining),
					DataAccess.CreateParameter("@KEEP_DATE", keepDate ?? String.Empty),
					DataAccess.CreateParameter("@LAST_DRINK_DATE", lastDrinkDate ?? String.Empty),
					DataAccess.CreateParameter("@EXPIRE_DATE", expireDate ?? String.Empty),
					DataAccess.CreateParameter("@MEMO", memo),
					DataAccess.CreateParameter("@STATUS", status)
				};

				if(DataAccess.Execute(sql, p)) {
					// The new row's id is read back as the largest KEEP_ID so the reload can
					// highlight it.
					Int32 newId = DataAccess.SelectOne("SELECT MAX(KEEP_ID) FROM M_BOTTLE_KEEP").ToInt32();
					FormMessageBox.Show("ボトルキープを登録しました。", MessageBoxIcon.Information);
					LoadList(newId);
					DataRow[] added = _bottleTable.Select("KEEP_ID = " + newId.ToString());
					if(added.Length > 0) BindRowToEditor(added[0]); else _selectedKeepId = newId;
				}
			} else {
				//----- 更新 -----
				const string sql =
					"UPDATE M_BOTTLE_KEEP SET\n" +
					"  CUSTOMER_ID = @CUSTOMER_ID,\n" +
					"  CUSTOMER_NAME = @CUSTOMER_NAME,\n" +
					"  BOTTLE_NAME = @BOTTLE_NAME,\n" +
					"  TAG_NO = @TAG_NO,\n" +
					"  REMAINING_RATE = @REMAINING_RATE,\n" +
					"  KEEP_DATE = @KEEP_DATE,\n" +
					"  LAST_DRINK_DATE = @LAST_DRINK_DATE,\n" +
					"  EXPIRE_DATE = @EXPIRE_DATE,\n" +
					"  MEMO = @MEMO,\n" +
					"  STATUS = @STATUS\n" +
					"WHERE KEEP_ID = @KEEP_ID";
				// The update leaves ITEM_ID and DELETE_FLG untouched; deleting and restoring go
				// through the delete button only.
				var p = new System.Collections.Generic.List<System.Data.SQLite.SQLiteParameter>() {
					DataAccess.CreateParameter("@CUSTOMER_ID", _selectedCustomerId),
					DataAccess.CreateParameter("@CUSTOMER_NAME", custName),
					DataAccess.CreateParameter("@BOTTLE_NAME", bottleName),
					DataAccess.CreateParameter("@TAG_NO", tag),
					DataAccess.CreateParameter("@REMAINING_RATE", remaining),
					DataAccess.CreateParameter("@KEEP_DATE", keepDate ?? String.Empty),
					DataAccess.CreateParameter("@LAST_DRINK_DATE", lastDrinkDate ?? String.Empty),
					DataAccess.CreateParameter("@EXPIRE_DATE", expireDate ?? String.Empty),
					DataAccess.CreateParameter("@MEMO", memo),
					DataAccess.CreateParameter("@STATUS", status),
					DataAccess.CreateParameter("@KEEP_ID", _selectedKeepId.Value)
				};

				// When Execute reports failure nothing is reloaded, and the editor keeps the
				// entered values.
				if(DataAccess.Execute(sql, p)) {
					FormMessageBox.Show("ボトルキープを更新しました。", MessageBoxIcon.Information);
					LoadList(_selectedKeepId);
				}
			}
		}

		private void ButtonDelete_Click(object sender, EventArgs e) {

			TouchKeyboard.Close();

			// Ignored in new mode, where the button is disabled anyway.
			if(_selectedKeepId == null) return;

			// Flips the flag: a live row becomes deleted and a deleted row is restored; rows are
			// never removed.
			Int32 toFlag = (_selectedDeleteFlg == 1) ? 0 : 1;
			string message = (toFlag == 1) ? "選択中のボトルキープを削除しますか？" : "選択中のボトルキープを復元しますか？";

			if(FormMessageBox.Show(message, MessageBoxIcon.Question) != DialogResult.Yes) return;

			if(DataAccess.Execute("UPDATE M_BOTTLE_KEEP SET DELETE_FLG = @DELETE_FLG WHERE KEEP_ID = @KEEP_ID",
				new System.Collections.Generic.List<System.Data.SQLite.SQLiteParameter>() {
					DataAccess.CreateParameter("@DELETE_FLG", toFlag),
					DataAccess.CreateParameter("@KEEP_ID", _selectedKeepId.Value)
				})) {
				// The reload has no row to select and the editor is reset, because a deleted row
				// may vanish when deleted rows are hidden.
				LoadList();
				EnterNewMode();
			}
		}

		private void ButtonClose_Click(object sender, EventArgs e) {
			TouchKeyboard.Close();
			// Also reached from the title bar's close button, which is wired to this handler.
			this.Close();
		}

		//================================================
		// テンキー制御：入力欄にフォーカスが来たらテンキーを開く
		//================================================
		private void TextBox_Enter(object sender, EventArgs e) {
			// Shared by the search, customer, bottle, tag and memo fields.
			TouchKeyboard.Open(200);
		}

		private void TextBox_Leave(object sender, EventArgs e) {
			TouchKeyboard.Close();
		}

		//================================================
		// ヘルパ
		//================================================
		private static string NormalizeDateOrEmpty(string raw) {
			if(String.IsNullOrWhiteSpace(raw)) return String.Empty;
			DateTime dt;
			// TryParse follows the current culture, so the forms accepted depend on the machine's
			// settings; the output is always yyyy/MM/dd.
			if(DateTime.TryParse(raw, out dt)) {
				return dt.ToString("yyyy/MM/dd");
			}
			// Null, unlike the empty string for blank input, tells the caller the text was present
			// but unreadable.
			return null; // 解析不能
		}

		protected override void Dispose(bool disposing) {
			if(disposing && components != null) {
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		//================================================
		// 画面レイアウト
		//================================================
		private void InitializeComponent() {
			TitleBar1 = new TitleBar();
			PanelLeft = new Panel();
			PanelFilter = new Panel();
			ComboFilterStatus = new ComboBox();
			LabelFilterStatus = new Label();
			TextBoxSearch = new TextBox();
			ButtonSearch = new ButtonEx();
			CheckBoxShowDeleted = new CheckBox();
			DataGridViewBottles = new DataGridView();
			LabelSummary = new Label();
			PanelRight = new Panel();
			LabelMode = new Label();
			LabelCustomerTitle = new Label();
			TextBoxCustomerName = new TextBox();
			ButtonSelectCustomer = new ButtonEx();
			LabelBottleTitle = new Label();
			ComboBoxBottleName = new ComboBox();
			LabelTagTitle = new Label();
			TextBoxTagNo = new TextBox();
			LabelRemainTitle = new Label();
			NumericRemaining = new NumericUpDown();
			LabelRemainPercent = new Label();
			PanelRemainButtons = new FlowLayoutPanel();
			LabelKeepDateTitle = new Label();
			TextBoxKeepDate = new TextBox();
			LabelLastDrinkTitle = new Label();
			TextBoxLastDrinkDate = new TextBox();
			ButtonDrinkToday = new ButtonEx();
			LabelExpireTitle = new Label();
			TextBoxExpireDate = new TextBox();
			ButtonExpire3M = new ButtonEx();
			ButtonExpire6M = new ButtonEx();
			ButtonExpire1Y = new ButtonEx();
			LabelStatusTitle = new Label();
			ComboBoxStatus = new ComboBox();
			LabelMemoTitle = new Label();
			TextBoxMemo = new TextBox();
			ButtonNew = new ButtonEx();
			ButtonSave = new ButtonEx();
			ButtonDelete = new ButtonEx();
			ButtonClose = new ButtonEx();
			PanelLeft.SuspendLayout();
			PanelFilter.SuspendLayout();
			PanelRight.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)DataGridViewBottles).BeginInit();
			((System.ComponentModel.ISupportInitialize)NumericRemaining).BeginInit();
			this.SuspendLayout();

			//----- タイトルバー -----
			TitleBar1.BackColor = Color.Black;
			TitleBar1.CloseVisible = true;
			TitleBar1.Dock = DockStyle.Top;
			TitleBar1.Location = new Point(0, 0);
			TitleBar1.Name = "TitleBar1";
			TitleBar1.Padding = new Padding(4, 0, 4, 0);
			TitleBar1.Size = new Size(1918, 40);
			TitleBar1.TilteColor = Color.Black;
			TitleBar1.TilteForeColor = Color.WhiteSmoke;
			TitleBar1.TimeVisible = true;
			TitleBar1.Title = "ボトルキープ管理";
			TitleBar1.ZoomVisible = false;
			TitleBar1.CloseClick += new EventHandler(ButtonClose_Click);

			//----- 左パネル（一覧） -----
			PanelLeft.BackColor = Color.White;
			PanelLeft.BorderStyle = BorderStyle.FixedSingle;
			PanelLeft.Location = new Point(20, 56);
			PanelLeft.Size = new Size(1150, 1200);
			PanelLeft.Controls.Add(DataGridViewBottles);
			PanelLeft.Controls.Add(PanelFilter);
			PanelLeft.Controls.Add(LabelSummary);

			PanelFilter.BackColor = Color.FromArgb(240, 244, 242);
			PanelFilter.Dock = DockStyle.Top;
			PanelFilter.Height = 76;

			LabelFilterStatus.AutoSize = true;
			LabelFilterStatus.Font = new Font("メイリオ", 13, FontStyle.Bold);
			LabelFilterStatus.Location = new Point(12, 22);
			LabelFilterStatus.Text = "表示:";

			ComboFilterStatus.DropDownStyle = ComboBoxStyle.DropDownList;
			ComboFilterStatus.Font = new Font("メイリオ", 13, FontStyle.Bold);
			ComboFilterStatus.Location = new Point(78, 16);
			ComboFilterStatus.Size = new Size(250, 38);
			ComboFilterStatus.SelectedIndexChanged += new EventHandler(FilterChanged);

			TextBoxSearch.Font = new Font("メイリオ", 13);
			TextBoxSearch.Location = new Point(344, 17);
			TextBoxSearch.Size = new Size(420, 38);
			TextBoxSearch.Enter += new EventHandler(TextBox_Enter);
			TextBoxSearch.Leave += new EventHandler(TextBox_Leave);
			TextBoxSearch.KeyDown += new KeyEventHandler(TextBoxSearch_KeyDown);

			ButtonSearch.BackColor = Color.FromArgb(70, 130, 180);
			ButtonSearch.ForeColor = Color.White;
			ButtonSearch.FlatStyle = FlatStyle.Flat;
			ButtonSearch.FlatAppearance.BorderSize = 0;
			ButtonSearch.Font = new Font("メイリオ", 13, FontStyle.Bold);
			ButtonSearch.Location = new Point(774, 15);
			ButtonSearch.Size = new Size(110, 44);
			ButtonSearch.Text = "検索";
			ButtonSearch.Click += new EventHandler(ButtonSearch_Click);

			CheckBoxShowDeleted.AutoSize = true;
			CheckBoxShowDeleted.Font = new Font("メイリオ", 12, FontStyle.Bold);
			CheckBoxShowDeleted.Location = new Point(904, 22);
			CheckBoxShowDeleted.Text = "削除済も表示";
			CheckBoxShowDeleted.CheckedChanged += new EventHandler(FilterChanged);

			PanelFilter.Controls.Add(LabelFilterStatus);
			PanelFilter.Controls.Add(ComboFilterStatus);
			PanelFilter.Controls.Add(TextBoxSearch);
			PanelFilter.Controls.Add(ButtonSearch);
			PanelFilter.Controls.Add(CheckBoxShowDeleted);

			LabelSummary.BackColor = Color.FromArgb(55, 65, 70);
			LabelSummary.Dock = DockStyle.Bottom;
			LabelSummary.ForeColor = Color.WhiteSmoke;
			LabelSummary.Font = new Font("メイリオ", 13, FontStyle.Bold);
			LabelSummary.Height = 46;
			LabelSummary.TextAlign = ContentAlignment.MiddleLeft;
			LabelSummary.Padding = new Padding(14, 0, 0, 0);

			DataGridViewBottles.AllowUserToAddRows = false;
			DataGridViewBottles.AllowUserToDeleteRows = false;
			DataGridViewBottles.AllowUserToResizeRows = false;
			DataGridViewBottles.AutoGenerateColumns = false;
			DataGridViewBottles.BackgroundColor = Color.White;
			DataGridViewBottles.BorderStyle = BorderStyle.None;
			DataGridViewBottles.ColumnHeadersHeight = 46;
			DataGridViewBottles.ColumnHeadersHeightSizeMode = DataGridViewColumnHeadersHeightSizeMode.DisableResizing;
			DataGridViewBottles.Dock = DockStyle.Fill;
			DataGridViewBottles.MultiSelect = false;
			DataGridViewBottles.ReadOnly = true;
			DataGridViewBottles.RowHeadersVisible = false;
			DataGridViewBottles.RowTemplate.Height = 48;
			DataGridViewBottles.SelectionMode = DataGridViewSelectionMode.FullRowSelect;
			DataGridViewBottles.SelectionChanged += new EventHandler(DataGridViewBottles_SelectionChanged);
			DataGridViewBottles.Sorted += (s, ev) => ApplyRowColors();

			//----- 右パネル（編集） -----
			PanelRight.BackColor = Color.White;
			PanelRight.BorderStyle = BorderStyle.FixedSingle;
			PanelRight.Location = new Point(1188, 56);
			PanelRight.Size = new Size(710, 1200);

			LabelMode.BackColor = Color.FromArgb(48, 84, 150);
			LabelMode.ForeColor = Color.White;
			LabelMode.Font = new Font("メイリオ", 15, FontStyle.Bold);
			LabelMode.Location = new Point(0, 0);
			LabelMode.Size = new Size(708, 54);
			LabelMode.TextAlign = ContentAlignment.MiddleLeft;
			LabelMode.Padding = new Padding(16, 0, 0, 0);
			LabelMode.Text = "新規登録モード";

			Int32 y = 72;

			LabelCustomerTitle.AutoSize = true;
			LabelCustomerTitle.Font = new Font("メイリオ", 13, FontStyle.Bold);
			LabelCustomerTitle.Location = new Point(24, y);
			LabelCustomerTitle.Text = "顧客名（必須）";
			y += 32;

			TextBoxCustomerName.Font = new Font("メイリオ", 14, FontStyle.Bold);
			TextBoxCustomerName.Location = new Point(24, y);
			TextBoxCustomerName.Size = new Size(490, 42);
			TextBoxCustomerName.Enter += new EventHandler(TextBox_Enter);
			TextBoxCustomerName.Leave += new EventHandler(TextBox_Leave);

			ButtonSelectCustomer.BackColor = Color.FromArgb(65, 130, 110);
			ButtonSelectCustomer.ForeColor = Color.White;
			ButtonSelectCustomer.FlatStyle = FlatStyle.Flat;
			ButtonSelectCustomer.FlatAppearance.BorderSize = 0;
			ButtonSelectCustomer.Font = new Font("メイリオ", 13, FontStyle.Bold);
			ButtonSelectCustomer.Location = new Point(526, y - 2);
			ButtonSelectCustomer.Size = new Size(156, 46);
			ButtonSelectCustomer.Text = "顧客を選択";
			ButtonSelectCustomer.Click += new EventHandler(ButtonSelectCustomer_Click);
			y += 62;

			LabelBottleTitle.AutoSize = true;
			LabelBottleTitle.Font = new Font("メイリオ", 13, FontStyle.Bold);
			LabelBottleTitle.Location = new Point(24, y);
			LabelBottleTitle.Text = "ボトル名（必須・マスタ選択または直接入力）";
			y += 32;

			ComboBoxBottleName.DropDownStyle = ComboBoxStyle.DropDown;
			ComboBoxBottleName.Font = new Font("メイリオ", 14, FontStyle.Bold);
			ComboBoxBottleName.Location = new Point(24, y);
			ComboBoxBottleName.Size = new Size(658, 42);
			ComboBoxBottleName.Enter += new EventHandler(TextBox_Enter);
			ComboBoxBottleName.Leave += new EventHandler(TextBox_Leave);
			y += 62;

			LabelTagTitle.AutoSize = true;
			LabelTagTitle.Font = new Font("メイリオ", 13, FontStyle.Bold);
			LabelTagTitle.Location = new Point(24, y);
			LabelTagTitle.Text = "棚番号 / タグNo.";

			LabelStatusTitle.AutoSize = true;
			LabelStatusTitle.Font = new Font("メイリオ", 13, FontStyle.Bold);
			LabelStatusTitle.Location = new Point(360, y);
			LabelStatusTitle.Text = "ステータス";
			y += 32;

			TextBoxTagNo.Font = new Font("メイリオ", 14);
			TextBoxTagNo.Location = new Point(24, y);
			TextBoxTagNo.Size = new Size(310, 42);
			TextBoxTagNo.Enter += new EventHandler(TextBox_Enter);
			TextBoxTagNo.Leave += new EventHandler(TextBox_Leave);

			ComboBoxStatus.DropDownStyle = ComboBoxStyle.DropDownList;
			ComboBoxStatus.Font = new Font("メイリオ", 14, FontStyle.Bold);
			ComboBoxStatus.Location = new Point(360, y);
			ComboBoxStatus.Size = new Size(322, 42);
			y += 64;

			LabelRemainTitle.AutoSize = true;
			LabelRemainTitle.Font = new Font("メイリオ", 13, FontStyle.Bold);
			LabelRemainTitle.Location = new Point(24, y);
			LabelRemainTitle.Text = "残量（%）";

			NumericRemaining.Font = new Font("メイリオ", 15, FontStyle.Bold);
			NumericRemaining.Location = new Point(150, y - 4);
			NumericRemaining.Size = new Size(120, 44);
			NumericRemaining.Minimum = 0;
			NumericRemaining.Maximum = 100;
			NumericRemaining.Increment = 5;
			NumericRemaining.Value = 100;
			NumericRemaining.TextAlign = HorizontalAlignment.Right;

			LabelRemainPercent.AutoSize = true;
			LabelRemainPercent.Font = new Font("メイリオ", 15, FontStyle.Bold);
			LabelRemainPercent.Location = new Point(278, y + 2);
			LabelRemainPercent.Text = "%";
			y += 48;

			PanelRemainButtons.Location = new Point(24, y);
			PanelRemainButtons.Size = new Size(662, 56);
			PanelRemainButtons.WrapContents = false;
			y += 70;

			LabelKeepDateTitle.AutoSize = true;
			LabelKeepDateTitle.Font = new Font("メイリオ", 13, FontStyle.Bold);
			LabelKeepDateTitle.Location = new Point(24, y);
			LabelKeepDateTitle.Text = "キープ日（yyyy/MM/dd）";
			y += 32;

			TextBoxKeepDate.Font = new Font("メイリオ", 14);
			TextBoxKeepDate.Location = new Point(24, y);
			TextBoxKeepDate.Size = new Size(280, 42);
			y += 60;

			LabelLastDrinkTitle.AutoSize = true;
			LabelLastDrinkTitle.Font = new Font("メイリオ", 13, FontStyle.Bold);
			LabelLastDrinkTitle.Location = new Point(24, y);
			LabelLastDrinkTitle.Text = "最終飲用日";
			y += 32;

			TextBoxLastDrinkDate.Font = new Font("メイリオ", 14);
			TextBoxLastDrinkDate.Location = new Point(24, y);
			TextBoxLastDrinkDate.Size = new Size(280, 42);

			ButtonDrinkToday.BackColor = Color.FromArgb(46, 139, 87);
			ButtonDrinkToday.ForeColor = Color.White;
			ButtonDrinkToday.FlatStyle = FlatStyle.Flat;
			ButtonDrinkToday.FlatAppearance.BorderSize = 0;
			ButtonDrinkToday.Font = new Font("メイリオ", 13, FontStyle.Bold);
			ButtonDrinkToday.Location = new Point(320, y - 2);
			ButtonDrinkToday.Size = new Size(180, 46);
			ButtonDrinkToday.Text = "本日飲用を記録";
			ButtonDrinkToday.Click += new EventHandler(ButtonDrinkToday_Click);
			y += 60;

			LabelExpireTitle.AutoSize = true;
			LabelExpireTitle.Font = new Font("メイリオ", 13, FontStyle.Bold);
			LabelExpireTitle.Location = new Point(24, y);
			LabelExpireTitle.Text = "有効期限（空欄は無期限）";
			y += 32;

			TextBoxExpireDate.Font = new Font("メイリオ", 14);
			TextBoxExpireDate.Location = new Point(24, y);
			TextBoxExpireDate.Size = new Size(280, 42);

			ButtonExpire3M.BackColor = Color.FromArgb(100, 120, 140);
			ButtonExpire3M.ForeColor = Color.White;
			ButtonExpire3M.FlatStyle = FlatStyle.Flat;
			ButtonExpire3M.FlatAppearance.BorderSize = 0;
			ButtonExpire3M.Font = new Font("メイリオ", 12, FontStyle.Bold);
			ButtonExpire3M.Location = new Point(318, y - 2);
			ButtonExpire3M.Size = new Size(112, 46);
			ButtonExpire3M.Text = "+3ヶ月";
			ButtonExpire3M.Click += new EventHandler(ButtonExpire3M_Click);

			ButtonExpire6M.BackColor = Color.FromArgb(100, 120, 140);
			ButtonExpire6M.ForeColor = Color.White;
			ButtonExpire6M.FlatStyle = FlatStyle.Flat;
			ButtonExpire6M.FlatAppearance.BorderSize = 0;
			ButtonExpire6M.Font = new Font("メイリオ", 12, FontStyle.Bold);
			ButtonExpire6M.Location = new Point(440, y - 2);
			ButtonExpire6M.Size = new Size(112, 46);
			ButtonExpire6M.Text = "+6ヶ月";
			ButtonExpire6M.Click += new EventHandler(ButtonExpire6M_Click);

			ButtonExpire1Y.BackColor = Color.FromArgb(100, 120, 140);
			ButtonExpire1Y.ForeColor = Color.White;
			ButtonExpire1Y.FlatStyle = FlatStyle.Flat;
			ButtonExpire1Y.FlatAppearance.BorderSize = 0;
			ButtonExpire1Y.Font = new Font("メイリオ", 12, FontStyle.Bold);
			ButtonExpire1Y.Location = new Point(562, y - 2);
			ButtonExpire1Y.Size = new Size(112, 46);
			ButtonExpire1Y.Text = "+1年";
			ButtonExpire1Y.Click += new EventHandler(ButtonExpire1Y_Click);
			y += 62;

			LabelMemoTitle.AutoSize = true;
			LabelMemoTitle.Font = new Font("メイリオ", 13, FontStyle.Bold);
			LabelMemoTitle.Location = new Point(24, y);
			LabelMemoTitle.Text = "メモ（飲み方・割り材・注意点など）";
			y += 32;

			TextBoxMemo.Font = new Font("メイリオ", 13);
			TextBoxMemo.Location = new Point(24, y);
			TextBoxMemo.Size = new Size(658, 120);
			TextBoxMemo.Multiline = true;
			TextBoxMemo.Enter += new EventHandler(TextBox_Enter);
			TextBoxMemo.Leave += new EventHandler(TextBox_Leave);

			//----- 操作ボタン -----
			Int32 buttonTop = 1090;

			ButtonNew.BackColor = Color.FromArgb(70, 130, 180);
			ButtonNew.ForeColor = Color.White;
			ButtonNew.FlatStyle = FlatStyle.Flat;
			ButtonNew.FlatAppearance.BorderSize = 0;
			ButtonNew.Font = new Font("メイリオ", 14, FontStyle.Bold);
			ButtonNew.Location = new Point(24, buttonTop);
			ButtonNew.Size = new Size(146, 68);
			ButtonNew.Text = "新規作成";
			ButtonNew.Click += new EventHandler(ButtonNew_Click);

			ButtonSave.BackColor = Color.FromArgb(46, 139, 87);
			ButtonSave.ForeColor = Color.White;
			ButtonSave.FlatStyle = FlatStyle.Flat;
			ButtonSave.FlatAppearance.BorderSize = 0;
			ButtonSave.Font = new Font("メイリオ", 15, FontStyle.Bold);
			ButtonSave.Location = new Point(182, buttonTop);
			ButtonSave.Size = new Size(184, 68);
			ButtonSave.Text = "登録 / 更新";
			ButtonSave.Click += new EventHandler(ButtonSave_Click);

			ButtonDelete.BackColor = Color.FromArgb(192, 57, 43);
			ButtonDelete.ForeColor = Color.White;
			ButtonDelete.FlatStyle = FlatStyle.Flat;
			ButtonDelete.FlatAppearance.BorderSize = 0;
			ButtonDelete.Font = new Font("メイリオ", 14, FontStyle.Bold);
			ButtonDelete.Location = new Point(378, buttonTop);
			ButtonDelete.Size = new Size(146, 68);
			ButtonDelete.Text = "削除";
			ButtonDelete.Click += new EventHandler(ButtonDelete_Click);

			ButtonClose.BackColor = Color.FromArgb(95, 105, 110);
			ButtonClose.ForeColor = Color.White;
			ButtonClose.FlatStyle = FlatStyle.Flat;
			ButtonClose.FlatAppearance.BorderSize = 0;
			ButtonClose.Font = new Font("メイリオ", 14, FontStyle.Bold);
			ButtonClose.Location = new Point(536, buttonTop);
			ButtonClose.Size = new Size(146, 68);
			ButtonClose.Text = "閉じる";
			ButtonClose.Click += new EventHandler(ButtonClose_Click);

			PanelRight.Controls.Add(LabelMode);
			PanelRight.Controls.Add(LabelCustomerTitle);
			PanelRight.Controls.Add(TextBoxCustomerName);
			PanelRight.Controls.Add(ButtonSelectCustomer);
			PanelRight.Controls.Add(LabelBottleTitle);
			PanelRight.Controls.Add(ComboBoxBottleName);
			PanelRight.Controls.Add(LabelTagTitle);
			PanelRight.Controls.Add(TextBoxTagNo);
			PanelRight.Controls.Add(LabelStatusTitle);
			PanelRight.Controls.Add(ComboBoxStatus);
			PanelRight.Controls.Add(LabelRemainTitle);
			PanelRight.Controls.Add(NumericRemaining);
			PanelRight.Controls.Add(LabelRemainPercent);
			PanelRight.Controls.Add(PanelRemainButtons);
			PanelRight.Controls.Add(LabelKeepDateTitle);
			PanelRight.Controls.Add(TextBoxKeepDate);
			PanelRight.Controls.Add(LabelLastDrinkTitle);
			PanelRight.Controls.Add(TextBoxLastDrinkDate);
			PanelRight.Controls.Add(ButtonDrinkToday);
			PanelRight.Controls.Add(LabelExpireTitle);
			PanelRight.Controls.Add(TextBoxExpireDate);
			PanelRight.Controls.Add(ButtonExpire3M);
			PanelRight.Controls.Add(ButtonExpire6M);
			PanelRight.Controls.Add(ButtonExpire1Y);
			PanelRight.Controls.Add(LabelMemoTitle);
			PanelRight.Controls.Add(TextBoxMemo);
			PanelRight.Controls.Add(ButtonNew);
			PanelRight.Controls.Add(ButtonSave);
			PanelRight.Controls.Add(ButtonDelete);
			PanelRight.Controls.Add(ButtonClose);

			//----- フォーム -----
			this.AutoScaleMode = AutoScaleMode.None;
			this.BackColor = Color.FromArgb(181, 195, 187);
			this.ClientSize = new Size(1918, 1278);
			this.FormBorderStyle = FormBorderStyle.None;
			this.StartPosition = FormStartPosition.CenterScreen;
			this.Controls.Add(PanelRight);
			this.Controls.Add(PanelLeft);
			this.Controls.Add(TitleBar1);
			this.Shown += new EventHandler(FormBottleKeep_Shown);

			PanelLeft.ResumeLayout(false);
			PanelFilter.ResumeLayout(false);
			PanelFilter.PerformLayout();
			PanelRight.ResumeLayout(false);
			PanelRight.PerformLayout();
			((System.ComponentModel.ISupportInitialize)DataGridViewBottles).EndInit();
			((System.ComponentModel.ISupportInitialize)NumericRemaining).EndInit();
			this.ResumeLayout(false);
		}
	}
}
