/*
 * Builds and drives a tab that lists rows of the M_CAST_FEE table in a grid, with a detail panel
 * for editing the selected row or entering a new one. BuildCastFeeTabUi creates every control
 * once, LoadCastFeeTypeCombo fills the fixed type list, and ReadCastFees queries the table, binds
 * the grid and picks a row to show. SetCastFeeNewMode and SetCastFeeEditMode switch the panel
 * between its two modes. Both modes record the current row in SelectedCastFeeId and
 * SelectedCastFeeDeleteFlg, which the preview and the save, delete and restore handlers read. The
 * shared IsLoading flag suppresses the grid and combo event handlers while code changes
 * selections.
 */
namespace ObtaFen.Net.Forms {
    using System;
    using System.Data;
    using System.Data.SQLite;
    using System.Drawing;
    using System.Linq;
    using System.Text;
    using System.Windows.Forms;
    using ObtaFen.Net.Classes;
    using ObtaFen.Net.Controls;

    public partial class FormItemMaintenance : Form {
        // ====================================================================
        // キャスト料金設定タブ（M_CAST_FEE管理）
        // ====================================================================
        private void BuildCastFeeTabUi()
        {
            // The existing panel acts as the marker that the tab is already built, so a second
            // call adds no duplicate radio button, panel or event subscriptions.
            if (PanelCastFeeTab != null)
            {
                return;
            }

            // The radio button is drawn as a toggle button and placed on the form itself, not
            // inside the panel, so it sits in the same group as the form's other tab buttons.
            this.RadioTabCastFee = new RadioButton
            {
                Appearance = Appearance.Button,
                AutoSize   = false,
                BackColor  = Color.Gainsboro,
                Cursor     = Cursors.Hand,
                FlatStyle  = FlatStyle.Flat,
                Font       = new Font("メイリオ", 13.5f, FontStyle.Bold),
                ForeColor  = Color.Black,
                Location   = new Point(434, 68),
                Name       = "RadioTabCastFee",
                Size       = new Size(130, 62),
                Text       = "キャスト",
                TextAlign  = ContentAlignment.MiddleCenter,
                UseVisualStyleBackColor = false,
            };
            this.RadioTabCastFee.FlatAppearance.BorderSize       = 0;
            this.RadioTabCastFee.FlatAppearance.CheckedBackColor = Color.FromArgb(75, 75, 75);
            // Uses the same RadioTab_CheckedChanged handler as the other tab buttons, so that
            // handler must know about PanelCastFeeTab to show and hide it.
            this.RadioTabCastFee.CheckedChanged += new EventHandler(this.RadioTab_CheckedChanged);
            this.Controls.Add(this.RadioTabCastFee);

            // The panel copies the colour, position and size of PanelHourlyTab, so it covers
            // exactly the same area, and it stays hidden until its tab is chosen.
            PanelCastFeeTab = new Panel
            {
                BackColor = PanelHourlyTab.BackColor,
                Location  = PanelHourlyTab.Location,
                Size      = PanelHourlyTab.Size,
                Visible   = false,
            };
            this.Controls.Add(PanelCastFeeTab);
            // Bringing the panel to the front keeps it above the panel it overlays whenever it is
            // made visible.
            PanelCastFeeTab.BringToFront();

            // ------- 左側リスト -------
            DataGridViewCastFee = new DataGridView
            {
                AllowUserToAddRows          = false,
                AllowUserToDeleteRows       = false,
                AllowUserToResizeRows       = false,
                AutoGenerateColumns         = false,
                BackgroundColor             = Color.FromArgb(147, 131, 120),
                BorderStyle                 = BorderStyle.None,
                ColumnHeadersHeight         = 52,
                ColumnHeadersHeightSizeMode = DataGridViewColumnHeadersHeightSizeMode.DisableResizing,
                EnableHeadersVisualStyles   = false,
                Location                    = new Point(0, 0),
                MultiSelect                 = false,
                ReadOnly                    = true,
                RowHeadersVisible           = false,
                SelectionMode               = DataGridViewSelectionMode.FullRowSelect,
                Size                        = new Size(1120, 1030),
            };
            DataGridViewCastFee.RowTemplate.Height = 54;
            DataGridViewCastFee.ColumnHeadersDefaultCellStyle = new DataGridViewCellStyle
            {
                Alignment = DataGridViewContentAlignment.MiddleCenter,
                BackColor = Color.FromArgb(75, 75, 75),
                Font      = new Font("メイリオ", 14.25f, FontStyle.Bold),
                ForeColor = Color.WhiteSmoke,
            };
            DataGridViewCastFee.DefaultCellStyle = new DataGridViewCellStyle
            {
                Alignment          = DataGridViewContentAlignment.MiddleLeft,
                Font               = new Font("メイリオ", 14.25f, FontStyle.Bold),
                ForeColor          = Color.Black,
                BackColor          = Color.WhiteSmoke,
                SelectionBackColor = Color.Beige,
                SelectionForeColor = Color.Black,
            };
            DataGridViewCastFee.AlternatingRowsDefaultCellStyle = new DataGridViewCellStyle
            {
                BackColor = Color.Lavender,
            };
            Functions.EnableDoubleBuffering(DataGridViewCastFee);

            // AutoGenerateColumns is off, so only these columns appear, and each DataPropertyName
            // must match a column alias in the SELECT built by ReadCastFees or the cells stay
            // empty.
            DataGridViewCastFee.Columns.Add(new DataGridViewTextBoxColumn
            {
                Name         = "COL_CF_ID",
                DataPropertyName = "FEE_ID",
                HeaderText   = "ID",
                Width        = 84,
                DefaultCellStyle = new DataGridViewCellStyle
                {
                    Alignment = DataGridViewContentAlignment.MiddleCenter,
                },
            });
            DataGridViewCastFee.Columns.Add(new DataGridViewTextBoxColumn
            {
                Name         = "COL_CF_TYPE_NAME",
                DataPropertyName = "TYPE_NAME",
                HeaderText   = "種別",
                Width        = 180,
                DefaultCellStyle = new DataGridViewCellStyle
                {
                    Alignment = DataGridViewContentAlignment.MiddleCenter,
                },
            });
            DataGridViewCastFee.Columns.Add(new DataGridViewTextBoxColumn
            {
                Name             = "COL_CF_NAME",
                DataPropertyName = "ITEM_NAME",
                HeaderText       = "表示名",
                AutoSizeMode     = DataGridViewAutoSizeColumnMode.Fill,
                DefaultCellStyle = new DataGridViewCellStyle
                {
                    Alignment = DataGridViewContentAlignment.MiddleLeft,
                    Padding   = new Padding(12, 0, 0, 0),
                },
            });
            // The "#,##0円" format applies only when PRICE arrives as a number; for example 12000
            // is shown as "12,000円".
            DataGridViewCastFee.Columns.Add(new DataGridViewTextBoxColumn
            {
                Name         = "COL_CF_PRICE",
                DataPropertyName = "PRICE",
                HeaderText   = "単価",
                Width        = 180,
                DefaultCellStyle = new DataGridViewCellStyle
                {
                    Alignment = DataGridViewContentAlignment.MiddleRight,
                    Format    = "#,##0円",
                    Padding   = new Padding(0, 0, 12, 0),
                },
            });
            DataGridViewCastFee.Columns.Add(new DataGridViewTextBoxColumn
            {
                Name         = "COL_CF_FAVORITE",
                DataPropertyName = "FAVORITE_TEXT",
                HeaderText   = "★",
                Width        = 76,
                DefaultCellStyle = new DataGridViewCellStyle
                {
                    Alignment = DataGridViewContentAlignment.MiddleCenter,
                },
            });
            DataGridViewCastFee.Columns.Add(new DataGridViewTextBoxColumn
            {
                Name         = "COL_CF_STATUS",
                DataPropertyName = "STATUS_TEXT",
                HeaderText   = "状態",
                Width        = 120,
                DefaultCellStyle = new DataGridViewCellStyle
                {
                    Alignment = DataGridViewContentAlignment.MiddleCenter,
                },
            });
            // 内部用
            DataGridViewCastFee.Columns.Add(new DataGridViewTextBoxColumn
            {
                Name             = "COL_CF_TYPE",
                DataPropertyName = "FEE_TYPE",
                Visible          = false,
            });
            // These hidden columns carry the raw flags and type id that SetCastFeeEditMode and the
            // row colouring in ReadCastFees read by column name, so renaming them breaks both
            // places.
            DataGridViewCastFee.Columns.Add(new DataGridViewTextBoxColumn
            {
                Name             = "COL_CF_FAVORITE_FLG",
                DataPropertyName = "FAVORITE",
                Visible          = false,
            });
            DataGridViewCastFee.Columns.Add(new DataGridViewTextBoxColumn
            {
                Name             = "COL_CF_DELETE_FLG",
                DataPropertyName = "DELETE_FLG",
                Visible          = false,
            });

            // CellClick also fires when the user clicks a row that is already selected, where
            // SelectionChanged would not. This reloads the detail panel from the grid and drops
            // any edits that were not saved.
            DataGridViewCastFee.CellClick += (s, e) =>
            {
                // A RowIndex of -1 means the header was clicked, and IsLoading is true while
                // ReadCastFees rebinds the grid.
                if (IsLoading || e.RowIndex < 0)
                {
                    return;
                }
                SetCastFeeEditMode(DataGridViewCastFee.Rows[e.RowIndex]);
            };
            // SelectionChanged covers selection moved by keyboard or by code; it is ignored during
            // loading and when nothing is selected, for example after ClearSelection.
            DataGridViewCastFee.SelectionChanged += (s, e) =>
            {
                if (IsLoading || DataGridViewCastFee.SelectedRows.Count == 0)
                {
                    return;
                }
                SetCastFeeEditMode(DataGridViewCastFee.SelectedRows[0]);
            };

            // The count label sits under the grid and is filled in by ReadCastFees with the shown
            // and table-wide totals.
            LabelCastFeeCount = new Label
            {
                Font      = new Font("メイリオ", 14.25f, FontStyle.Bold),
                ForeColor = Color.Black,
                Location  = new Point(0, 1042),
                Size      = new Size(1120, 40),
                TextAlign = ContentAlignment.MiddleLeft,
            };

            // ------- 右側：詳細パネル -------
            PanelCastFeeDetail = new Panel
            {
                BackColor = Color.FromArgb(147, 131, 120),
                Location  = new Point(1144, 0),
                Size      = new Size(726, 1030),
            };

            PanelCastFeeModeHeader = new Panel
            {
                BackColor = Color.FromArgb(46, 117, 182),
                Location  = new Point(24, 24),
                Size      = new Size(678, 56),
            };
            // The header label starts in new-entry mode; SetCastFeeNewMode and SetCastFeeEditMode
            // later change its text and the colour of its parent panel.
            LabelCastFeeMode = new Label
            {
                Dock      = DockStyle.Fill,
                Font      = new Font("メイリオ", 16f, FontStyle.Bold),
                ForeColor = Color.White,
                TextAlign = ContentAlignment.MiddleCenter,
                Text      = "新規登録モード",
            };
            PanelCastFeeModeHeader.Controls.Add(LabelCastFeeMode);
            PanelCastFeeDetail.Controls.Add(PanelCastFeeModeHeader);

            // 料金ID
            AddCastFeeCaption("料金ID：", 104);
            LabelCastFeeId = new Label
            {
                Font      = new Font("メイリオ", 15f, FontStyle.Bold),
                ForeColor = Color.WhiteSmoke,
                Location  = new Point(190, 104),
                Size      = new Size(220, 42),
                TextAlign = ContentAlignment.MiddleLeft,
            };
            LabelCastFeeStatusValue = new Label
            {
                BackColor = Color.SeaGreen,
                Font      = new Font("メイリオ", 14f, FontStyle.Bold),
                ForeColor = Color.White,
                Location  = new Point(540, 106),
                Size      = new Size(146, 38),
                TextAlign = ContentAlignment.MiddleCenter,
            };
            PanelCastFeeDetail.Controls.Add(LabelCastFeeId);
            PanelCastFeeDetail.Controls.Add(LabelCastFeeStatusValue);

            // 種別
            AddCastFeeCaption("* 種別：", 176);
            ComboBoxCastFeeType = new ComboBox
            {
                DropDownStyle = ComboBoxStyle.DropDownList,
                Font          = new Font("メイリオ", 15.75f, FontStyle.Bold),
                Location      = new Point(190, 176),
                Size          = new Size(340, 44),
            };
            // Fires both when the user picks a type and when code sets the selection; code paths
            // set IsLoading first, so this handler runs only for user choices.
            ComboBoxCastFeeType.SelectedIndexChanged += (s, e) =>
            {
                if (IsLoading)
                {
                    return;
                }
                // 新規モード時のみ表示名を種別名に追従させる（編集中は変えない）
                var option = ComboBoxCastFeeType.SelectedItem as CategoryOption;
                // With no SelectedCastFeeId the panel is in new-entry mode, so picking "本指名" fills
                // the name box with "本指名". In edit mode a name the user typed is kept.
                if (option != null && !SelectedCastFeeId.HasValue)
                {
                    TextBoxCastFeeName.Text = option.Name;
                }
                // The barcode preview depends on the selected type, so it is rebuilt after every
                // user change of type, in edit mode as well.
                UpdateCastFeeBarcodePreview();
            };
            PanelCastFeeDetail.Controls.Add(ComboBoxCastFeeType);

            // 表示名
            AddCastFeeCaption("* 表示名：", 250);
            // MaxLength limits typing in this box to 40 characters; the Enter and Leave handlers
            // are shared with the form's other text boxes.
            TextBoxCastFeeName = new TextBox
            {
                Font      = new Font("メイリオ", 15.75f, FontStyle.Bold),
                Location  = new Point(190, 250),
                Size      = new Size(496, 44),
                MaxLength = 40,
            };
            TextBoxCastFeeName.Enter += TextBox_Enter;
            TextBoxCastFeeName.Leave += TextBox_Leave;
            PanelCastFeeDetail.Controls.Add(TextBoxCastFeeName);

            // 単価
            AddCastFeeCaption("* 単価：", 326);
            // The price box accepts any text; only the quick buttons here parse it, and the Save
            // handler must check it.
            TextBoxCastFeePrice = new TextBox
            {
                Font      = new Font("メイリオ", 16f, FontStyle.Bold),
                Location  = new Point(190, 326),
                Size      = new Size(240, 46),
                TextAlign = HorizontalAlignment.Right,
                Text      = "0",
            };
            TextBoxCastFeePrice.Enter += TextBox_Enter;
            TextBoxCastFeePrice.Leave += TextBox_Leave;
            PanelCastFeeDetail.Controls.Add(TextBoxCastFeePrice);
            PanelCastFeeDetail.Controls.Add(new Label
            {
                Font      = new Font("メイリオ", 15f, FontStyle.Bold),
                ForeColor = Color.WhiteSmoke,
                Location  = new Point(438, 328),
                Size      = new Size(50, 42),
                Text      = "円",
                TextAlign = ContentAlignment.MiddleLeft,
            });

            // Each pair holds the button caption and the amount to add; 0 is reserved to mean
            // clear.
            var quickItems = new[]
            {
                new Tuple<string, int>("+1,000", 1000),
                new Tuple<string, int>("+2,000", 2000),
                new Tuple<string, int>("+5,000", 5000),
                new Tuple<string, int>("クリア", 0),
            };
            // Buttons are 116 wide and the step is 126, leaving a 10-pixel gap: they land at x =
            // 190, 316, 442 and 568.
            int quickX = 190;
            foreach (var quickItem in quickItems)
            {
                var button = new ButtonEx
                {
                    BackColor = Color.DimGray,
                    ForeColor = Color.WhiteSmoke,
                    FlatStyle = FlatStyle.Flat,
                    Font      = new Font("メイリオ", 12.5f, FontStyle.Bold),
                    Location  = new Point(quickX, 386),
                    Size      = new Size(116, 46),
                    Text      = quickItem.Item1,
                    Tag       = quickItem.Item2,
                    Cursor    = Cursors.Hand,
                    UseVisualStyleBackColor = false,
                };
                button.FlatAppearance.BorderSize = 0;
                button.Click += (s, e) =>
                {
                    // The amount is read back from Tag, which was set from the tuple; the closure
                    // does not capture quickItem.
                    var value = (int)((Button)s).Tag;
                    if (value == 0)
                    {
                        TextBoxCastFeePrice.Text = "0";
                    }
                    else
                    {
                        int current = 0;
                        // Commas are removed before parsing, and a failed parse leaves current at
                        // 0. So "1,500" plus 2000 gives "3500", while "abc" plus 1000 gives
                        // "1000". The result is written back without thousands separators.
                        int.TryParse(TextBoxCastFeePrice.Text.Replace(",", "").Trim(), out current);
                        TextBoxCastFeePrice.Text = (current + value).ToString();
                    }
                };
                PanelCastFeeDetail.Controls.Add(button);
                quickX += 126;
            }

            // オプション
            AddCastFeeCaption("オプション：", 462);
            CheckBoxCastFeeFavorite = new CheckBox
            {
                Font      = new Font("メイリオ", 14.5f, FontStyle.Bold),
                ForeColor = Color.WhiteSmoke,
                Location  = new Point(190, 464),
                Size      = new Size(320, 40),
                Text      = "お気に入り（★優先表示）",
            };
            PanelCastFeeDetail.Controls.Add(CheckBoxCastFeeFavorite);

            // バーコード
            AddCastFeeCaption("バーコード：", 526);
            LabelCastFeeBarcode = new Label
            {
                Font      = new Font("メイリオ", 14.5f, FontStyle.Bold),
                ForeColor = Color.WhiteSmoke,
                Location  = new Point(190, 526),
                Size      = new Size(490, 40),
                TextAlign = ContentAlignment.MiddleLeft,
            };
            PanelCastFeeDetail.Controls.Add(LabelCastFeeBarcode);

            // 注記
            PanelCastFeeDetail.Controls.Add(new Label
            {
                Font      = new Font("メイリオ", 11.5f),
                ForeColor = Color.WhiteSmoke,
                Location  = new Point(36, 594),
                Size      = new Size(654, 72),
                Text      = "※同伴・本指名・場内指名は【キャスト】、キャストドリンクは【ドリンク → キャスト】に表示されます。\r\n※選択時に担当キャストを指定でき、バック集計へ自動連携されます。",
            });

            // ボタン
            ButtonCastFeeNew = CreateCastFeeActionButton("新規作成", new Point(36, 700), Color.DimGray);
            // Closes the on-screen keyboard first so it does not stay open over a form that has
            // just been reset.
            ButtonCastFeeNew.Click += (s, e) =>
            {
                TouchKeyboard.Close();
                SetCastFeeNewMode();
            };
            // The Save and Delete handlers defined elsewhere read SelectedCastFeeId to choose
            // between insert and update and to find the row. Save shows "登 録" in new mode and "更
            // 新" in edit mode.
            ButtonCastFeeSave = CreateCastFeeActionButton("登 録", new Point(374, 700), Color.FromArgb(46, 117, 182));
            ButtonCastFeeSave.Click += ButtonCastFeeSave_Click;
            // Delete and Restore are placed in the second row of the 2×2 button grid; their
            // Enabled state is always set by the two mode methods.
            ButtonCastFeeDelete = CreateCastFeeActionButton("削 除", new Point(36, 820), this.DeleteButtonActiveColor);
            ButtonCastFeeDelete.Click += ButtonCastFeeDelete_Click;
            ButtonCastFeeRestore = CreateCastFeeActionButton("復 元", new Point(374, 820), this.RestoreButtonActiveColor);
            ButtonCastFeeRestore.Click += ButtonCastFeeRestore_Click;

            PanelCastFeeDetail.Controls.Add(ButtonCastFeeNew);
            PanelCastFeeDetail.Controls.Add(ButtonCastFeeSave);
            PanelCastFeeDetail.Controls.Add(ButtonCastFeeDelete);
            PanelCastFeeDetail.Controls.Add(ButtonCastFeeRestore);

            // The grid, the count label and the detail panel are added to the tab panel last,
            // after every child control and handler is in place.
            PanelCastFeeTab.Controls.Add(DataGridViewCastFee);
            PanelCastFeeTab.Controls.Add(LabelCastFeeCount);
            PanelCastFeeTab.Controls.Add(PanelCastFeeDetail);
        }

        /// <summary>
        /// Adds one right-aligned caption at a fixed x of 24, so each field only needs its y
        /// position, which matches the y of its input control.
        /// </summary>
        private void AddCastFeeCaption(string text, int y)
        {
            PanelCastFeeDetail.Controls.Add(new Label
            {
                Font      = new Font("メイリオ", 14.5f, FontStyle.Bold),
                ForeColor = Color.WhiteSmoke,
                Location  = new Point(24, y),
                Size      = new Size(160, 42),
                Text      = text,
                TextAlign = ContentAlignment.MiddleRight,
            });
        }

        private Button CreateCastFeeActionButton(string text, Point location, Color backColor)
        {
            // The nested FlatAppearance initializer sets BorderSize on the button's existing
            // FlatAppearance object; it does not replace that object.
            return new ButtonEx
            {
                BackColor = backColor,
                Cursor    = Cursors.Hand,
                FlatStyle = FlatStyle.Flat,
                Font      = new Font("メイリオ", 16f, FontStyle.Bold),
                ForeColor = Color.WhiteSmoke,
                Location  = location,
                Size      = new Size(316, 90),
                Text      = text,
                UseVisualStyleBackColor = false,
                FlatAppearance = { BorderSize = 0 },
            };
        }

        /// <summary>
        /// Does nothing until BuildCastFeeTabUi has created the combo, so it must be called after
        /// the tab is built.
        /// </summary>
        private void LoadCastFeeTypeCombo()
        {
            if (ComboBoxCastFeeType == null)
            {
                return;
            }
            // 種別はシステム固定（同伴=1 / 本指名=2 / 場内指名=3 / キャストドリンク=4）
            bool previousLoading = IsLoading;
            // The earlier IsLoading value is saved and restored, not forced to false. This keeps
            // the flag set when the method runs inside another loading block, and stops the combo
            // handler from rewriting the name box during the fill.
            IsLoading = true;
            try
            {
                ComboBoxCastFeeType.Items.Clear();
                ComboBoxCastFeeType.Items.Add(new CategoryOption { Id = 1, Name = "同伴" });
                ComboBoxCastFeeType.Items.Add(new CategoryOption { Id = 2, Name = "本指名" });
                ComboBoxCastFeeType.Items.Add(new CategoryOption { Id = 3, Name = "場内指名" });
                ComboBoxCastFeeType.Items.Add(new CategoryOption { Id = 4, Name = "キャストドリンク" });
                // Index 0 is type 1 ("同伴"). SelectCategoryOption later matches items by Id, so the
                // item Ids must stay 1 to 4.
                ComboBoxCastFeeType.SelectedIndex = 0;
            }
            finally
            {
                IsLoading = previousLoading;
            }
        }

        /// <summary>
        /// selectFeeId lets the caller keep a given row selected after the grid is rebound. For
        /// example, after a save it can reselect the saved row instead of jumping to the first row.
        /// </summary>
        private void ReadCastFees(int? selectFeeId = null)
        {
            if (DataGridViewCastFee == null)
            {
                return;
            }

            // Keeps the grid's CellClick and SelectionChanged handlers quiet while binding and
            // selecting; the detail panel is filled once, explicitly, at the end.
            IsLoading = true;
            try
            {
                var sql = new StringBuilder();
                sql.AppendLine("SELECT");
                sql.AppendLine("  FEE_ID, FEE_TYPE, TYPE_NAME, ITEM_NAME, PRICE,");
                // IFNULL turns a NULL FAVORITE into 0, so both the hidden flag column and the ★/―
                // text always hold a value.
                sql.AppendLine("  IFNULL(FAVORITE, 0) AS FAVORITE, DELETE_FLG,");
                sql.AppendLine("  CASE WHEN IFNULL(FAVORITE, 0) = 1 THEN '★' ELSE '―' END AS FAVORITE_TEXT,");
                sql.AppendLine("  CASE WHEN DELETE_FLG = 0 THEN '有効' ELSE '削除済' END AS STATUS_TEXT");
                sql.AppendLine("FROM M_CAST_FEE WHERE 1 = 1");
                // When deleted rows are hidden the filter is added; otherwise both states are
                // listed.
                if (!CheckBoxShowDeleted.Checked)
                {
                    sql.AppendLine("AND DELETE_FLG = 0");
                }
                // Active rows come first, then rows are grouped by type, with the cheapest price
                // first and the ID breaking ties, so the order is stable.
                sql.AppendLine("ORDER BY DELETE_FLG ASC, FEE_TYPE ASC, PRICE ASC, FEE_ID ASC");

                var data = DataAccess.Select(sql.ToString(), "");
                // Rebinding makes new DataGridViewRow objects, so the styles below have to be
                // applied again after every read.
                DataGridViewCastFee.DataSource = data;

                // 削除済行はグレーアウト
                foreach (DataGridViewRow row in DataGridViewCastFee.Rows)
                {
                    // Colouring goes by the hidden flag columns, not the shown text, so the shown
                    // wording can change without affecting it.
                    int deleteFlg = row.Cells["COL_CF_DELETE_FLG"].Value.ToString().ToInt32();
                    int favoriteFlg = row.Cells["COL_CF_FAVORITE_FLG"].Value.ToString().ToInt32();
                    if (deleteFlg == 1)
                    {
                        row.DefaultCellStyle.BackColor = Color.Gainsboro;
                        row.DefaultCellStyle.ForeColor = Color.DimGray;
                        row.Cells["COL_CF_STATUS"].Style.ForeColor = Color.IndianRed;
                    }
                    else
                    {
                        row.Cells["COL_CF_STATUS"].Style.ForeColor = Color.SeaGreen;
                        if (favoriteFlg == 1)
                        {
                            row.Cells["COL_CF_FAVORITE"].Style.ForeColor = Color.DarkOrange;
                        }
                    }
                }

                // Both counts cover the whole table, whatever the show-deleted filter. With 5
                // active and 2 deleted rows and the filter on, the label reads 表示件数：5件 （全体：有効 5件 /
                // 削除済 2件）.
                int activeCount = DataAccess.SelectOne("SELECT COUNT(*) FROM M_CAST_FEE WHERE DELETE_FLG = 0", "").ToInt32();
                int deletedCount = DataAccess.SelectOne("SELECT COUNT(*) FROM M_CAST_FEE WHERE DELETE_FLG = 1", "").ToInt32();
                LabelCastFeeCount.Text = string.Format("表示件数：{0}件 （全体：有効 {1}件 / 削除済 {2}件）", data.Rows.Count, activeCount, deletedCount);

                // Row choice: the requested ID if given, else the first row. If the requested ID
                // is not in the list, for example because the row is deleted and deleted rows are
                // hidden, no row is chosen and the panel falls back to new mode.
                DataGridViewRow target = null;
                if (selectFeeId.HasValue)
                {
                    target = DataGridViewCastFee.Rows.Cast<DataGridViewRow>()
                        .FirstOrDefault(r => r.Cells["COL_CF_ID"].Value.ToString().ToInt32() == selectFeeId.Value);
                }
                else if (DataGridViewCastFee.Rows.Count > 0)
                {
                    target = DataGridViewCastFee.Rows[0];
                }

                // Binding selects the first row by itself, so the selection is cleared before only
                // the target row is selected.
                DataGridViewCastFee.ClearSelection();
                if (target != null)
                {
                    target.Selected = true;
                    // Called directly because the SelectionChanged handler is suppressed by
                    // IsLoading at this point.
                    SetCastFeeEditMode(target);
                }
                else
                {
                    // An empty list, or a requested ID that is not shown, leaves nothing to edit,
                    // so the panel opens blank in new-entry mode.
                    SetCastFeeNewMode();
                }
            }
            finally
            {
                // The flag is forced back to false here, not restored to its earlier value.
                IsLoading = false;
            }
        }

        /// <summary>
        /// Clears the current row and resets every field to defaults for a new type-1 entry.
        /// </summary>
        private void SetCastFeeNewMode()
        {
            // The ID is cleared first, because UpdateCastFeeBarcodePreview and the combo handler
            // both treat a null ID as new mode.
            SelectedCastFeeId = null;
            SelectedCastFeeDeleteFlg = 0;

            bool previousLoading = IsLoading;
            IsLoading = true;
            DataGridViewCastFee.ClearSelection();
            // The combo is set to type 1 with events suppressed, so the name is set explicitly
            // below to match it.
            SelectCategoryOption(ComboBoxCastFeeType, 1);
            IsLoading = previousLoading;

            PanelCastFeeModeHeader.BackColor = Color.FromArgb(46, 117, 182);
            LabelCastFeeMode.Text = "新規登録モード";
            LabelCastFeeId.Text = "（自動採番）";
            LabelCastFeeStatusValue.Text = "新規";
            LabelCastFeeStatusValue.BackColor = Color.FromArgb(46, 117, 182);
            // "同伴" is the name of type 1, which keeps the defaults in line with the combo and with
            // the name the handler would fill in.
            TextBoxCastFeeName.Text = "同伴";
            TextBoxCastFeePrice.Text = "0";
            CheckBoxCastFeeFavorite.Checked = false;
            UpdateCastFeeBarcodePreview();

            ButtonCastFeeSave.Text = "登 録";
            // A row that does not exist yet can be neither deleted nor restored.
            ButtonCastFeeDelete.Enabled = false;
            ButtonCastFeeRestore.Enabled = false;
        }

        /// <summary>
        /// Loads one grid row into the detail panel. Every value comes from the row's cells,
        /// including the hidden ones, so no database query runs here.
        /// </summary>
        private void SetCastFeeEditMode(DataGridViewRow row)
        {
            // The ID, type, price and flags are parsed from the cell text; only the name is
            // guarded against a null cell value.
            int feeId = row.Cells["COL_CF_ID"].Value.ToString().ToInt32();
            int feeType = row.Cells["COL_CF_TYPE"].Value.ToString().ToInt32();
            string itemName = row.Cells["COL_CF_NAME"].Value?.ToString() ?? string.Empty;
            int price = row.Cells["COL_CF_PRICE"].Value.ToString().ToInt32();
            int favoriteFlg = row.Cells["COL_CF_FAVORITE_FLG"].Value.ToString().ToInt32();
            int deleteFlg = row.Cells["COL_CF_DELETE_FLG"].Value.ToString().ToInt32();

            // The ID is stored before the preview is updated, so the preview uses this row's ID
            // and not the previous one.
            SelectedCastFeeId = feeId;
            SelectedCastFeeDeleteFlg = deleteFlg;

            // The mode header colour and the status badge follow the delete flag: dark grey with
            // green for active rows, dark red with red for deleted ones.
            if (deleteFlg == 0)
            {
                PanelCastFeeModeHeader.BackColor = Color.FromArgb(75, 75, 75);
                LabelCastFeeMode.Text = "編集モード（有効）";
                LabelCastFeeStatusValue.Text = "有効";
                LabelCastFeeStatusValue.BackColor = Color.SeaGreen;
            }
            else
            {
                PanelCastFeeModeHeader.BackColor = Color.FromArgb(140, 75, 75);
                LabelCastFeeMode.Text = "編集モード（削除済）";
                LabelCastFeeStatusValue.Text = "削除済";
                LabelCastFeeStatusValue.BackColor = Color.IndianRed;
            }

            // The type is set with events suppressed so the combo handler does not rebuild the
            // preview too early; the name is filled from the row just below.
            bool previousLoading = IsLoading;
            IsLoading = true;
            SelectCategoryOption(ComboBoxCastFeeType, feeType);
            IsLoading = previousLoading;

            LabelCastFeeId.Text = feeId.ToString();
            TextBoxCastFeeName.Text = itemName;
            TextBoxCastFeePrice.Text = price.ToString();
            CheckBoxCastFeeFavorite.Checked = favoriteFlg == 1;
            // The preview is built from the type now in the combo and the stored ID.
            UpdateCastFeeBarcodePreview();

            ButtonCastFeeSave.Text = "更 新";
            // Exactly one of Delete and Restore is enabled, chosen by the row's current delete
            // flag.
            ButtonCastFeeDelete.Enabled = deleteFlg == 0;
            ButtonCastFeeRestore.Enabled = deleteFlg == 1;
        }

        /// <summary>
        /// Shows the barcode built from the selected type and the current ID; it is display only
        /// and nothing is saved.
        /// </summary>
        private void UpdateCastFeeBarcodePreview()
        {
            // A new entry has no ID yet, so a placeholder saying the code is issued on
            // registration is shown instead.
            if (!SelectedCastFeeId.HasValue)
            {
                LabelCastFeeBarcode.Text = "（登録時に自動発行）";
                return;
            }
            var option = ComboBoxCastFeeType.SelectedItem as CategoryOption;
            // If no type is selected, type 1 is used.
            int feeType = option != null ? option.Id : 1;
            // Type 4 uses the fixed "001002" prefix and the other types use "097" plus the type
            // padded to 3 digits, each followed by the ID padded to 6 digits. For ID 15, type 2
            // gives "097002000015" and type 4 gives "001002000015". The padding does not cut
            // longer values, so an ID of 1,000,000 or more makes a longer code.
            string barcode = (feeType == 4)
                ? string.Format("001002{0:000000}", SelectedCastFeeId.Value)
                : string.Format("097{0:000}{1:000000}", feeType, SelectedCastFeeId.Value);
            // The preview follows the combo, so changing the type in edit mode shows the new code
            // before anything is saved.
            LabelCastFeeBarcode.Text = barcode;
        }
    }
}
