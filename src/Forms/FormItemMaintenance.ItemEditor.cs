/*
 * Drives the item maintenance panel: it builds the touch layout in code, loads a grid row into the
 * editor, and keeps the buttons, category pills and toggle caption in step with what is being
 * edited. InitializeItemInventoryControls must run first, because it creates the feedback label,
 * the pill panel, the collapsible advanced panel and the JAN, cost, stock and toggle controls that
 * the other methods check for or write to. The hidden category combo box stays the single record
 * of the chosen category, and the pills only read and set it. SelectedItemId tells new-item mode
 * (null) from edit mode, and the layout, barcode preview and category suggestion all follow it. A
 * JAN entry, whether typed with Enter or picked from the catalog dialog, ends in
 * ApplyJanCatalogEntry, which fills the JAN, name and category fields.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.Windows.Forms;
using ObtaFen.Net.Classes;
using ObtaFen.Net.Controls;

namespace ObtaFen.Net.Forms
{
    public partial class FormItemMaintenance : Form
    {
        /// <summary>
        /// Loads a grid row into the editor and switches to edit mode. Core columns are read
        /// straight from the cells; the JAN, cost, minimum-stock and stock-flag columns are read
        /// only when the row is bound to a DataRowView whose table has them, so grids without those
        /// columns still load.
        /// </summary>
        private void SetItemEditMode(DataGridViewRow row)
        {
            int itemId = row.Cells["COL_ITEM_ID"].Value.ToString().ToInt32();
            int categoryId = row.Cells["COL_ITEM_CATEGORY_ID"].Value.ToString().ToInt32();
            string itemName = row.Cells["COL_ITEM_NAME"].Value?.ToString() ?? string.Empty;
            int price = row.Cells["COL_ITEM_PRICE"].Value.ToString().ToInt32();
            int flagNormalOrder = row.Cells["COL_ITEM_NORMAL_FLG"].Value.ToString().ToInt32();
            int flagDeliveryOrder = row.Cells["COL_ITEM_DELIVERY_FLG"].Value.ToString().ToInt32();
            int flagFavorite = row.Cells["COL_ITEM_FAVORITE_FLG"].Value.ToString().ToInt32();
            int deleteFlg = row.Cells["COL_ITEM_DELETE_FLG"].Value.ToString().ToInt32();

            // Store the id and delete flag before the helpers below run, since
            // UpdateBarcodePreview reads SelectedItemId to choose between the placeholder and a
            // real code.
            SelectedItemId = itemId;
            SelectedItemDeleteFlg = deleteFlg;

            // Any nonzero flag paints the header red and marks the item as deleted; 0 gives the
            // slate "editing" header with the on-sale badge.
            if (deleteFlg == 0)
            {
                PanelItemModeHeader.BackColor = Color.FromArgb(51, 65, 85);
                LabelItemMode.Text = "✎ 編集中（ID:" + itemId + "）";
                LabelItemStatusValue.Text = "販売中";
                LabelItemStatusValue.BackColor = Color.SeaGreen;
            }
            else
            {
                PanelItemModeHeader.BackColor = Color.FromArgb(153, 27, 27);
                LabelItemMode.Text = "削除済（ID:" + itemId + "）";
                LabelItemStatusValue.Text = "削除済";
                LabelItemStatusValue.BackColor = Color.IndianRed;
            }

            LabelItemId.Text = itemId.ToString();
            // The hidden combo box is set first and the pills are then recoloured from it, so both
            // always show the same category.
            SelectCategoryOption(ComboBoxItemCategory, categoryId);
            UpdateCategoryPillSelection();
            TextBoxItemName.Text = itemName;
            TextBoxItemPrice.Text = price.ToString();
            CheckBoxItemNormal.Checked = flagNormalOrder == 1;
            CheckBoxItemDelivery.Checked = flagDeliveryOrder == 1;
            CheckBoxItemFavorite.Checked = flagFavorite == 1;
            var dataRowView = row.DataBoundItem as DataRowView;
            if (dataRowView != null)
            {
                if (TextBoxItemJanCode != null && dataRowView.Row.Table.Columns.Contains("JAN_CODE"))
                {
                    TextBoxItemJanCode.Text = dataRowView.Row["JAN_CODE"]?.ToString() ?? string.Empty;
                }
                if (NumericItemCostPrice != null && dataRowView.Row.Table.Columns.Contains("COST_PRICE"))
                {
                    // Clamped to the NumericUpDown range 0 to 10,000,000, because assigning a
                    // value outside Minimum and Maximum throws; for example a stored -50 becomes 0
                    // and 20,000,000 becomes 10,000,000.
                    NumericItemCostPrice.Value = Math.Max(0, Math.Min(10000000, dataRowView.Row["COST_PRICE"].ToString().ToInt32()));
                }
                if (NumericItemMinStock != null && dataRowView.Row.Table.Columns.Contains("MIN_STOCK_QTY"))
                {
                    // Same clamping against the minimum-stock control's range of 0 to 9999, so a
                    // stored 12000 shows as 9999.
                    NumericItemMinStock.Value = Math.Max(0, Math.Min(9999, dataRowView.Row["MIN_STOCK_QTY"].ToString().ToInt32()));
                }
                if (CheckBoxItemStockManage != null && dataRowView.Row.Table.Columns.Contains("STOCK_MANAGE_FLG"))
                {
                    CheckBoxItemStockManage.Checked = dataRowView.Row["STOCK_MANAGE_FLG"].ToString().ToInt32() == 1;
                }
            }
            UpdateBarcodePreview();
            // The save button becomes the narrower "save changes" button, and the side slot holds
            // Restore only when the flag is exactly 1, otherwise Delete.
            UpdateItemActionLayout(false, deleteFlg == 1);
            // Called after the JAN, cost and stock fields are filled, so the "settings present"
            // suffix reflects the loaded item rather than the previous one.
            UpdateAdvancedToggleLabel();
            ShowQuickFeedback("「" + itemName + "」を編集中（新しく追加するには右上の「＋ 新規登録」をタップ）", false);
        }

        /// <summary>
        /// Writes a hint into the feedback strip: green on success, brown-grey for neutral
        /// guidance.
        /// </summary>
        private void ShowQuickFeedback(string text, bool isSuccess)
        {
            // The strip is created in InitializeItemInventoryControls, so calls made before that
            // are ignored.
            if (LabelQuickFeedback == null)
            {
                return;
            }
            LabelQuickFeedback.Text = text;
            if (isSuccess)
            {
                LabelQuickFeedback.BackColor = Color.FromArgb(20, 83, 45);
                LabelQuickFeedback.ForeColor = Color.FromArgb(187, 247, 208);
            }
            else
            {
                LabelQuickFeedback.BackColor = Color.FromArgb(118, 104, 94);
                LabelQuickFeedback.ForeColor = Color.FromArgb(245, 243, 240);
            }
        }

        /// <summary>
        /// Lays out the bottom action row inside the span from the header's left edge to the New
        /// button's right edge. New mode gives the save button the full width. Edit mode splits the
        /// row about 70/30 between save and either Delete or Restore, never both.
        /// </summary>
        private void UpdateItemActionLayout(bool isNewMode, bool isDeleted)
        {
            // Images and padding are removed so the buttons show only the text set below.
            ButtonItemSave.Image = null;
            ButtonItemSave.Padding = new Padding(0);
            ButtonItemDelete.Image = null;
            ButtonItemDelete.Padding = new Padding(0);
            ButtonItemRestore.Image = null;
            ButtonItemRestore.Padding = new Padding(0);

            int saveTop = ButtonItemSave.Top;
            int btnHeight = ButtonItemSave.Height;
            int left = PanelItemModeHeader.Left;
            // With the layout from InitializeItemInventoryControls this is 702 - 24 = 678.
            int right = ButtonItemNew.Right - PanelItemModeHeader.Left;
            int width = right;
            // A span under 200 pixels is treated as not yet laid out and falls back to the
            // designed width of 678.
            if (width < 200)
            {
                width = 678;
            }

            if (isNewMode)
            {
                ButtonItemSave.Text = "✓  この内容で登録する";
                ButtonItemSave.BackColor = Color.FromArgb(16, 148, 100);
                ButtonItemSave.Location = new Point(left, saveTop);
                ButtonItemSave.Size = new Size(width, btnHeight);

                ButtonItemDelete.Visible = false;
                ButtonItemDelete.Enabled = false;
                ButtonItemRestore.Visible = false;
                ButtonItemRestore.Enabled = false;
            }
            else
            {
                // The gap scales with the form but never drops below 8 pixels. At scale 1.0 it is
                // 12, the side button is round(678 × 0.3) = 203, and save is 678 - 203 - 12 = 463
                // wide, so the side button starts at 24 + 463 + 12 = 499.
                int gap = Math.Max(8, (int)Math.Round(12f * UiAutoScaler.GetControlScale(this)));
                int deleteWidth = (int)Math.Round(width * 0.3);
                int saveWidth = width - deleteWidth - gap;

                ButtonItemSave.Text = "✓  変更を保存する";
                ButtonItemSave.BackColor = Color.FromArgb(37, 99, 235);
                ButtonItemSave.Location = new Point(left, saveTop);
                ButtonItemSave.Size = new Size(saveWidth, btnHeight);

                // Delete and Restore share one slot and one size, so only the button matching the
                // record's state is shown and enabled.
                if (!isDeleted)
                {
                    ButtonItemDelete.Visible = true;
                    ButtonItemDelete.Enabled = true;
                    ButtonItemDelete.Location = new Point(left + saveWidth + gap, saveTop);
                    ButtonItemDelete.Size = new Size(deleteWidth, btnHeight);

                    ButtonItemRestore.Visible = false;
                    ButtonItemRestore.Enabled = false;
                }
                else
                {
                    ButtonItemDelete.Visible = false;
                    ButtonItemDelete.Enabled = false;

                    ButtonItemRestore.Visible = true;
                    ButtonItemRestore.Enabled = true;
                    ButtonItemRestore.Location = new Point(left + saveWidth + gap, saveTop);
                    ButtonItemRestore.Size = new Size(deleteWidth, btnHeight);
                }
            }
        }

        /// <summary>
        /// Recreates one rounded pill button per CategoryOption in the combo box. It runs on every
        /// size change of the pill panel, so the pill sizes always follow the panel's current
        /// width.
        /// </summary>
        private void RebuildCategoryPillButtons()
        {
            if (FlowCategoryButtons == null || FlowCategoryButtons.IsDisposed)
            {
                return;
            }
            FlowCategoryButtons.SuspendLayout();
            try
            {
                // Old pills are removed from the front one at a time and disposed, which avoids
                // changing the collection during a foreach and frees their window handles.
                Font oldPillFont = FlowCategoryButtons.Controls.Count > 0 ? FlowCategoryButtons.Controls[0].Font : null;
                while (FlowCategoryButtons.Controls.Count > 0)
                {
                    Control c = FlowCategoryButtons.Controls[0];
                    FlowCategoryButtons.Controls.RemoveAt(0);
                    c.Dispose();
                }
                if (oldPillFont != null && !ReferenceEquals(oldPillFont, FlowCategoryButtons.Font))
                {
                    oldPillFont.Dispose();
                }

                int itemCount = ComboBoxItemCategory.Items.Count;
                if (itemCount <= 0)
                {
                    // An empty category list leaves the panel empty; ResumeLayout still runs in
                    // the finally block.
                    return;
                }

                // Up to four pills share a row. At a client width of 678, totalW is 672, so four
                // or more categories give 672 / 4 - 10 = 158 pixels each and two give 326. The 90
                // and 240 minimums stop pills from collapsing in a tiny panel.
                int totalW = Math.Max(240, FlowCategoryButtons.ClientSize.Width - 6);
                int columns = Math.Min(Math.Max(1, itemCount), 4);
                int pillW = Math.Max(90, totalW / columns - 10);
                // The rows share the panel's height, so every pill stays inside it: a 62-pixel
                // panel gives 52-pixel pills in one row and 23-pixel pills in each of two rows
                // (five to eight categories).
                int rows = (itemCount + columns - 1) / columns;
                int pillH = (FlowCategoryButtons.ClientSize.Height - 4) / rows - 6;
                // One scaled font is created per rebuild and shared by every pill of that rebuild.
                Font pillFont = UiAutoScaler.CreateScaledFont(this, "メイリオ", 14.5f, FontStyle.Bold);

                for (int i = 0; i < itemCount; i++)
                {
                    CategoryOption option = ComboBoxItemCategory.Items[i] as CategoryOption;
                    if (option == null)
                    {
                        continue;
                    }
                    // The id is copied into a local so each click handler selects its own category
                    // rather than a shared loop variable.
                    int capturedId = option.Id;
                    var btn = new ButtonEx
                    {
                        Text = option.Name,
                        Tag = capturedId,
                        Size = new Size(pillW, pillH),
                        Margin = new Padding(0, 2, 10, 4),
                        Font = pillFont,
                        FlatStyle = FlatStyle.Flat,
                        Cursor = Cursors.Hand,
                        CornerRadius = 14,
                        UseVisualStyleBackColor = false
                    };
                    btn.FlatAppearance.BorderSize = 0;
                    btn.Click += (s, e) =>
                    {
                        SelectCategoryOption(ComboBoxItemCategory, capturedId);
                        UpdateCategoryPillSelection();
                    };
                    FlowCategoryButtons.Controls.Add(btn);
                }
            }
            finally
            {
                FlowCategoryButtons.ResumeLayout(true);
            }
            // Recolours the new pills from the combo box's current selection, so a rebuild keeps
            // the highlight.
            UpdateCategoryPillSelection();
        }

        /// <summary>
        /// Highlights in blue the pill whose integer Tag equals the selected category id and paints
        /// every other pill white. With no selection the id is -1, so no pill is highlighted.
        /// </summary>
        private void UpdateCategoryPillSelection()
        {
            if (FlowCategoryButtons == null)
            {
                return;
            }
            int selectedId = (ComboBoxItemCategory.SelectedItem as CategoryOption)?.Id ?? -1;
            foreach (object obj in FlowCategoryButtons.Controls)
            {
                Button btn = obj as Button;
                if (btn == null)
                {
                    continue;
                }
                // Only controls tagged with an int category id take part, so any other control in
                // the panel is left as it is.
                if (!(btn.Tag is int))
                {
                    continue;
                }
                if ((int)btn.Tag == selectedId)
                {
                    btn.BackColor = Color.FromArgb(37, 99, 235);
                    btn.ForeColor = Color.White;
                }
                else
                {
                    btn.BackColor = Color.White;
                    btn.ForeColor = Color.FromArgb(30, 41, 59);
                }
            }
        }

        /// <summary>
        /// Adds " 【設定あり】" to the toggle caption when any hidden setting is in use: a non-blank JAN,
        /// a cost above zero, stock management on, or delivery checked. The minimum-stock value and
        /// the normal-order flag do not count. For example, a cost of 300 with nothing else set
        /// still shows the suffix.
        /// </summary>
        private void UpdateAdvancedToggleLabel()
        {
            if (ButtonToggleAdvanced == null)
            {
                return;
            }
            string configured = string.IsNullOrWhiteSpace(TextBoxItemJanCode?.Text)
                             && (NumericItemCostPrice == null || NumericItemCostPrice.Value <= 0)
                             && (CheckBoxItemStockManage == null || !CheckBoxItemStockManage.Checked)
                             && CheckBoxItemDelivery.Checked == false
                ? string.Empty : " 【設定あり】";
            // The caption also shows whether the panel is open (▼ close) or closed (▶ with the
            // list of settings inside).
            ButtonToggleAdvanced.Text = IsAdvancedExpanded
                ? "▼  詳細設定を閉じる" + configured
                : "▶  詳細設定（JANコード・仕入単価・在庫・配達）" + configured;
        }

        private void InitializeItemInventoryControls()
        {
            // IDと状態バッジは日常運用に不要のため非表示、編集中はヘッダーのタイトルで示す
            LabelItemIdCaption.Visible = false;
            // The combo box is hidden but still holds the selected category; the pills below read
            // and set it.
            LabelItemId.Visible = false;
            LabelItemStatusCaption.Visible = false;
            LabelItemStatusValue.Visible = false;
            LabelOptionCaption.Visible = false;
            LabelItemNote.Visible = false;
            ComboBoxItemCategory.Visible = false;

            // ヘッダー：秒タップの「新規登録」ボタンを右上に配置
            PanelItemModeHeader.Location = new Point(24, 18);
            PanelItemModeHeader.Size = new Size(466, 58);
            ButtonItemNew.Image = null;
            ButtonItemNew.Padding = new Padding(0);
            ButtonItemNew.Text = "＋ 新規登録";
            ButtonItemNew.Font = new Font("メイリオ", 14.5f, FontStyle.Bold);
            ButtonItemNew.BackColor = Color.FromArgb(16, 148, 100);
            ButtonItemNew.ForeColor = Color.White;
            ButtonItemNew.Location = new Point(502, 18);
            ButtonItemNew.Size = new Size(200, 58);

            // 確認フィードバック帯（一覧で編集中の商品を知らせる）
            LabelQuickFeedback = new Label
            {
                Location = new Point(24, 86),
                Size = new Size(678, 38),
                BackColor = Color.FromArgb(118, 104, 94),
                ForeColor = Color.FromArgb(245, 243, 240),
                Font = new Font("メイリオ", 11f, FontStyle.Bold),
                TextAlign = ContentAlignment.MiddleLeft,
                Padding = new Padding(12, 0, 8, 0),
                Text = "①カテゴリ → ②商品名 → ③価格 を入力して登録（左の一覧をタップすると編集）"
            };
            PanelItemDetail.Controls.Add(LabelQuickFeedback);

            // カテゴリ：秒タップボタン（選択中をハイライト）
            LabelItemCategoryCaption.Text = "① カテゴリを選ぶ";
            LabelItemCategoryCaption.Location = new Point(24, 136);
            LabelItemCategoryCaption.Size = new Size(678, 32);
            LabelItemCategoryCaption.TextAlign = ContentAlignment.MiddleLeft;
            LabelItemCategoryCaption.ForeColor = Color.FromArgb(254, 240, 138);

            // The pill panel is filled by RebuildCategoryPillButtons, which also runs on every
            // SizeChanged, such as when the form is scaled.
            FlowCategoryButtons = new FlowLayoutPanel
            {
                Location = new Point(24, 172),
                Size = new Size(678, 62),
                BackColor = Color.Transparent,
                WrapContents = true,
                AutoScroll = false
            };
            FlowCategoryButtons.SizeChanged += (s, e) => RebuildCategoryPillButtons();
            PanelItemDetail.Controls.Add(FlowCategoryButtons);

            // 商品名：秒タップの大入力欄 ＋ JAN辞書から選ぶ
            LabelItemNameCaption.Text = "② 商品名を入力";
            LabelItemNameCaption.Location = new Point(24, 248);
            LabelItemNameCaption.Size = new Size(440, 34);
            LabelItemNameCaption.TextAlign = ContentAlignment.MiddleLeft;
            LabelItemNameCaption.ForeColor = Color.FromArgb(254, 240, 138);
            ButtonItemJanCatalog = new ButtonEx
            {
                Text = "お酒JAN辞書から選ぶ",
                Location = new Point(474, 244),
                Size = new Size(228, 40),
                BackColor = Color.FromArgb(46, 117, 182),
                ForeColor = Color.White,
                CornerRadius = 14,
                FlatStyle = FlatStyle.Flat,
                Font = new Font("メイリオ", 11.5f, FontStyle.Bold),
                Cursor = Cursors.Hand,
                UseVisualStyleBackColor = false
            };
            ButtonItemJanCatalog.FlatAppearance.BorderSize = 0;
            ButtonItemJanCatalog.Click += (s, e) => OpenJanCatalogPicker();
            PanelItemDetail.Controls.Add(ButtonItemJanCatalog);
            TextBoxItemName.Location = new Point(24, 290);
            TextBoxItemName.Size = new Size(678, 52);
            TextBoxItemName.Font = new Font("メイリオ", 17f, FontStyle.Bold);
            // Enter in the name field moves to the price field with its text selected, so typing
            // replaces the old price.
            TextBoxItemName.KeyDown += (s, e) =>
            {
                if (e.KeyCode == Keys.Return)
                {
                    e.SuppressKeyPress = true;
                    TextBoxItemPrice.Focus();
                    TextBoxItemPrice.SelectAll();
                }
            };

            // 価格：秒タップキーパッド方式（全選択済みでそのまま数字入力可）＋ 加算ボタン
            LabelItemPriceCaption.Text = "③ 価格を入力（半角数字）";
            LabelItemPriceCaption.Location = new Point(24, 358);
            LabelItemPriceCaption.Size = new Size(678, 32);
            LabelItemPriceCaption.TextAlign = ContentAlignment.MiddleLeft;
            LabelItemPriceCaption.ForeColor = Color.FromArgb(254, 240, 138);

            TextBoxItemPrice.Location = new Point(24, 396);
            TextBoxItemPrice.Size = new Size(310, 54);
            TextBoxItemPrice.Font = new Font("Meiryo UI", 20f, FontStyle.Bold);
            TextBoxItemPrice.ImeMode = ImeMode.Disable;
            // SelectAll is posted with BeginInvoke so it runs after the focus change has finished;
            // selecting inside the Enter event itself can be undone by the mouse click that gave
            // focus.
            TextBoxItemPrice.Enter += (s, e) =>
            {
                BeginInvoke((Action)(() =>
                {
                    if (!TextBoxItemPrice.IsDisposed)
                    {
                        TextBoxItemPrice.SelectAll();
                    }
                }));
            };
            // Enter in the price field saves at once through the save button's click handler.
            TextBoxItemPrice.KeyDown += (s, e) =>
            {
                if (e.KeyCode == Keys.Return)
                {
                    e.SuppressKeyPress = true;
                    ButtonItemSave.PerformClick();
                }
            };
            LabelItemPriceUnit.Location = new Point(342, 396);
            LabelItemPriceUnit.Size = new Size(44, 54);
            CheckBoxItemFavorite.Location = new Point(402, 402);
            CheckBoxItemFavorite.Size = new Size(300, 44);
            CheckBoxItemFavorite.Text = "  ★ お気に入り（先頭表示）";
            CheckBoxItemFavorite.Font = new Font("メイリオ", 13f, FontStyle.Bold);

            // Each quick-add button carries its amount in Tag, matching its text; the field names
            // do not match the amounts they now add.
            ButtonPricePlus100.Text = "+500";
            ButtonPricePlus100.Tag = 500;
            ButtonPricePlus100.Location = new Point(24, 462);
            ButtonPricePlus100.Size = new Size(128, 46);
            ButtonPricePlus500.Text = "+1,000";
            ButtonPricePlus500.Tag = 1000;
            ButtonPricePlus500.Location = new Point(162, 462);
            ButtonPricePlus500.Size = new Size(128, 46);
            ButtonPricePlus1000.Text = "+5,000";
            ButtonPricePlus1000.Tag = 5000;
            ButtonPricePlus1000.Location = new Point(300, 462);
            ButtonPricePlus1000.Size = new Size(128, 46);
            ButtonPricePlus10000.Text = "+10,000";
            ButtonPricePlus10000.Tag = 10000;
            ButtonPricePlus10000.Location = new Point(438, 462);
            ButtonPricePlus10000.Size = new Size(132, 46);
            ButtonPriceClear.Text = "クリア";
            ButtonPriceClear.Location = new Point(580, 462);
            ButtonPriceClear.Size = new Size(122, 46);

            // 登録／更新ボタン（巨大タップ化）
            ButtonItemSave.Location = new Point(24, 526);
            ButtonItemSave.Size = new Size(678, 76);
            ButtonItemSave.Font = new Font("メイリオ", 17.5f, FontStyle.Bold);
            // Delete and Restore start in the same slot; UpdateItemActionLayout recomputes their
            // positions and shows at most one of them.
            ButtonItemDelete.Location = new Point(496, 526);
            ButtonItemDelete.Size = new Size(206, 76);
            ButtonItemDelete.Font = new Font("メイリオ", 16f, FontStyle.Bold);
            ButtonItemRestore.Location = new Point(496, 526);
            ButtonItemRestore.Size = new Size(206, 76);
            ButtonItemRestore.Font = new Font("メイリオ", 16f, FontStyle.Bold);

            // 詳細設定（JAN・仕入単価・在庫・配達）＝折りたたみ方式
            ButtonToggleAdvanced = new ButtonEx
            {
                Text = "▶  詳細設定（JANコード・仕入単価・在庫・配達）",
                Location = new Point(24, 620),
                Size = new Size(678, 46),
                BackColor = Color.FromArgb(112, 99, 90), // ★明るい茶色ボタン
                ForeColor = Color.WhiteSmoke,
                Font = new Font("メイリオ", 12f, FontStyle.Bold),
                TextAlign = ContentAlignment.MiddleLeft,
                Padding = new Padding(14, 0, 0, 0),
                FlatStyle = FlatStyle.Flat,
                CornerRadius = 10,
                Cursor = Cursors.Hand,
                UseVisualStyleBackColor = false
            };
            ButtonToggleAdvanced.FlatAppearance.BorderSize = 0;
            ButtonToggleAdvanced.Click += (s, e) =>
            {
                IsAdvancedExpanded = !IsAdvancedExpanded;
                PanelAdvancedSettings.Visible = IsAdvancedExpanded;
                UpdateAdvancedToggleLabel();
            };
            PanelItemDetail.Controls.Add(ButtonToggleAdvanced);

            // Starts collapsed; it holds every optional setting, so the main flow is only
            // category, name, price and save.
            PanelAdvancedSettings = new Panel
            {
                Location = new Point(24, 674),
                Size = new Size(678, 336),
                BackColor = Color.FromArgb(124, 110, 100), // ★さらに明るい茶（JANの入力欄を目立たせる）
                Visible = false
            };
            var advLbl = new Label { Text = "JANコード：", Location = new Point(12, 18), Size = new Size(146, 40), ForeColor = Color.WhiteSmoke, Font = new Font("メイリオ", 13f, FontStyle.Bold), TextAlign = ContentAlignment.MiddleRight };
            TextBoxItemJanCode = new TextBoxEx { Name = "TextBoxItemJanCode", Location = new Point(166, 18), Size = new Size(490, 40), Font = new Font("Consolas", 14.5f, FontStyle.Bold), ImeMode = ImeMode.Disable, BorderStyle = BorderStyle.FixedSingle, MaxLength = 32 };
            // Enter in the JAN box runs the catalog lookup instead of moving focus.
            TextBoxItemJanCode.KeyDown += (s, e) => { if (e.KeyCode == Keys.Return) { e.SuppressKeyPress = true; TryLookupJanCatalogFromInput(); } };
            var costLbl = new Label { Text = "仕入単価：", Location = new Point(12, 74), Size = new Size(146, 40), ForeColor = Color.WhiteSmoke, Font = new Font("メイリオ", 13f, FontStyle.Bold), TextAlign = ContentAlignment.MiddleRight };
            // The cost and minimum-stock ranges here set the clamping limits used in
            // SetItemEditMode.
            NumericItemCostPrice = new NumericUpDown { Name = "NumericItemCostPrice", Location = new Point(166, 76), Size = new Size(180, 38), Font = new Font("Segoe UI", 14f, FontStyle.Bold), ImeMode = ImeMode.Disable, Minimum = 0, Maximum = 10000000, Increment = 100, ThousandsSeparator = true, TextAlign = HorizontalAlignment.Right };
            var minLbl = new Label { Text = "発注閾値：", Location = new Point(360, 74), Size = new Size(124, 40), ForeColor = Color.WhiteSmoke, Font = new Font("メイリオ", 13f, FontStyle.Bold), TextAlign = ContentAlignment.MiddleRight };
            NumericItemMinStock = new NumericUpDown { Name = "NumericItemMinStock", Location = new Point(492, 76), Size = new Size(120, 38), Font = new Font("Segoe UI", 14f, FontStyle.Bold), ImeMode = ImeMode.Disable, Minimum = 0, Maximum = 9999, TextAlign = HorizontalAlignment.Right };
            CheckBoxItemStockManage = new CheckBoxEx { Location = new Point(166, 130), Size = new Size(496, 40), Text = "  在庫管理対象（会計時自動減算・閾値アラート）", ForeColor = Color.LightYellow, BackColor = Color.FromArgb(124, 110, 100), Font = new Font("メイリオ", 12f, FontStyle.Bold), GlyphSize = 22, UseVisualStyleBackColor = false };

            // These designer controls are moved from the detail panel into the collapsible panel;
            // the same instances keep their state and handlers, so code that reads them needs no
            // change.
            PanelItemDetail.Controls.Remove(CheckBoxItemNormal);
            PanelItemDetail.Controls.Remove(CheckBoxItemDelivery);
            PanelItemDetail.Controls.Remove(LabelBarcodeCaption);
            PanelItemDetail.Controls.Remove(LabelItemBarcode);
            CheckBoxItemNormal.Location = new Point(166, 184);
            CheckBoxItemNormal.Size = new Size(180, 40);
            CheckBoxItemNormal.BackColor = Color.FromArgb(124, 110, 100);
            CheckBoxItemNormal.Font = new Font("メイリオ", 13f, FontStyle.Bold);
            CheckBoxItemDelivery.Location = new Point(366, 184);
            CheckBoxItemDelivery.Size = new Size(180, 40);
            CheckBoxItemDelivery.BackColor = Color.FromArgb(124, 110, 100);
            CheckBoxItemDelivery.Font = new Font("メイリオ", 13f, FontStyle.Bold);
            LabelBarcodeCaption.Text = "内部コード：";
            LabelBarcodeCaption.Location = new Point(12, 240);
            LabelBarcodeCaption.Size = new Size(146, 36);
            LabelBarcodeCaption.Font = new Font("メイリオ", 12f, FontStyle.Bold);
            LabelItemBarcode.Location = new Point(166, 240);
            LabelItemBarcode.Size = new Size(480, 36);
            LabelItemBarcode.Font = new Font("Consolas", 13.5f, FontStyle.Bold);

            // Every optional setting, including the read-only internal code, now lives only in the
            // collapsible panel.
            PanelAdvancedSettings.Controls.AddRange(new Control[] { advLbl, TextBoxItemJanCode, costLbl, NumericItemCostPrice, minLbl, NumericItemMinStock, CheckBoxItemStockManage, CheckBoxItemNormal, CheckBoxItemDelivery, LabelBarcodeCaption, LabelItemBarcode });
            PanelItemDetail.Controls.Add(PanelAdvancedSettings);
        }

        /// <summary>
        /// Looks up the typed JAN after normalising it, and writes the normalised form back into
        /// the box. A hit is applied in scanned mode; a miss shows an information message instead.
        /// </summary>
        private void TryLookupJanCatalogFromInput()
        {
            string normalized = InventoryManager.NormalizeBarcode(TextBoxItemJanCode?.Text ?? string.Empty);
            // Input that normalises to nothing ends the lookup with no message.
            if (string.IsNullOrEmpty(normalized))
            {
                return;
            }
            TextBoxItemJanCode.Text = normalized;
            string errorMessage;
            JanCatalogEntry entry = JanCatalogManager.FindByJanWithOnlineFallback(normalized, out errorMessage);
            if (entry != null)
            {
                ApplyJanCatalogEntry(entry, scannedMode: true);
                return;
            }
            // The lookup's error text, when there is one, is added on its own line in parentheses
            // below the "not found" message.
            string extra = string.IsNullOrWhiteSpace(errorMessage) ? "" : "\n（" + errorMessage + "）";
            FormMessageBox.Show(
                "JAN辞書に [" + normalized + "] の登録はありませんでした。" + extra + "\nそのまま手動入力または「JAN辞書検索」をご利用ください。",
                MessageBoxIcon.Information);
        }

        /// <summary>
        /// Opens the catalog picker, seeding its search with the trimmed item name, or with the JAN
        /// text when the name is blank. The dialog is disposed on every path, and the form's fields
        /// change only when it returns OK with an entry.
        /// </summary>
        private void OpenJanCatalogPicker()
        {
            using (var picker = new FormJanCatalogPicker(!string.IsNullOrWhiteSpace(TextBoxItemName.Text) ? TextBoxItemName.Text.Trim() : (TextBoxItemJanCode?.Text ?? string.Empty).Trim()))
            {
                if (picker.ShowDialog(this) == DialogResult.OK && picker.SelectedEntry != null)
                {
                    ApplyJanCatalogEntry(picker.SelectedEntry, scannedMode: false);
                }
            }
        }

        /// <summary>
        /// Copies a catalog entry into the form. It always sets the JAN and turns stock management
        /// on. It replaces the name only when the name is blank or the user agrees, and suggests a
        /// category only for a new item. Scanned mode then sends focus to the price field.
        /// </summary>
        private void ApplyJanCatalogEntry(JanCatalogEntry entry, bool scannedMode)
        {
            if (entry == null)
            {
                return;
            }

            TextBoxItemJanCode.Text = entry.JanCode;
            if (CheckBoxItemStockManage != null)
            {
                CheckBoxItemStockManage.Checked = true;
            }

            // The trimmed name is taken before any replacement, and the final focus step tests
            // this original value.
            string currentName = (TextBoxItemName.Text ?? string.Empty).Trim();
            if (string.IsNullOrEmpty(currentName))
            {
                TextBoxItemName.Text = entry.ItemName;
            }
            else if (!currentName.Equals(entry.ItemName, StringComparison.OrdinalIgnoreCase))
            {
                if (FormMessageBox.Show("JAN辞書ヒット：\n" + entry.ItemName + "\n（" + entry.DetailSummary + "）\n\n商品名を辞書の名称に変更しますか？\n（「いいえ」で現在の商品名「" + currentName + "」を保持しJANのみ反映します）",
                    MessageBoxIcon.Question) == DialogResult.Yes)
                {
                    TextBoxItemName.Text = entry.ItemName;
                }
            }

            // Only new items get a suggested category; in edit mode the saved category is kept.
            if (!SelectedItemId.HasValue && ComboBoxItemCategory.Items.Count > 0)
            {
                var categories = new List<KeyValuePair<int, string>>();
                foreach (object item in ComboBoxItemCategory.Items)
                {
                    CategoryOption opt = item as CategoryOption;
                    if (opt != null)
                    {
                        categories.Add(new KeyValuePair<int, string>(opt.Id, opt.Name));
                    }
                }
                // The suggestion is matched back to a combo index; an id not found in the list
                // leaves the current selection as it is.
                int suggestedCategoryId = JanCatalogManager.SuggestCategoryId(entry, categories);
                for (int i = 0; i < ComboBoxItemCategory.Items.Count; i++)
                {
                    CategoryOption opt = ComboBoxItemCategory.Items[i] as CategoryOption;
                    if (opt != null && opt.Id == suggestedCategoryId)
                    {
                        ComboBoxItemCategory.SelectedIndex = i;
                        break;
                    }
                }
            }

            // After a scan into a blank name, focus goes to the price with its text selected,
            // since the name and category are already filled.
            if (scannedMode && string.IsNullOrEmpty(currentName))
            {
                TextBoxItemPrice.Focus();
                TextBoxItemPrice.SelectAll();
            }
        }

        /// <summary>
        /// Shows the internal code: a placeholder for items not yet saved, otherwise the category
        /// id as three digits, then "001", then the item id as six digits.
        /// </summary>
        private void UpdateBarcodePreview()
        {
            if (!SelectedItemId.HasValue)
            {
                LabelItemBarcode.Text = "（登録時に自動発行）";
                return;
            }

            CategoryOption option = ComboBoxItemCategory.SelectedItem as CategoryOption;
            int categoryId = option != null ? option.Id : 0;
            // For example, category 5 and item 123 give "005001000123". With no category selected,
            // 0 is used and the code starts with "000".
            LabelItemBarcode.Text = string.Format("{0:000}001{1:000000}", categoryId, SelectedItemId.Value);
        }
    }
}
