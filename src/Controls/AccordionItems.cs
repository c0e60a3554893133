/*
 * Builds the whole menu: Initialize reads the active categories, loads each one's items, adds an
 * AccordionItem for each non-empty category in display order and then opens one of them. Opening
 * is exclusive, because a header click collapses every item before expanding the clicked one.
 * Whenever an item expands or one of its buttons changes, SelectedChanged is raised with that
 * item's current ExpandRadioButton as sender, which is how the chosen product reaches the host.
 * Expanded is passed on with the AccordionItem as sender.
 */
using ObtaFen.Net.Classes;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SQLite;
using System.Linq;
using System.Windows.Forms;

namespace ObtaFen.Net.Controls
{
    public partial class AccordionItems : UserControl
    {
        public event EventHandler SelectedChanged;

        public event EventHandler Expanded;

        public AccordionItems()
        {
            InitializeComponent();
        }

        private void AccordionItem_CheckedChanged(object sender, EventArgs e)
        {
            if (sender == null)
            {
                return;
            }
            // Every item is collapsed, the target included, so the clicked item ends expanded
            // whether its header was toggled open or closed.
            AccordionItem targetAccordionItem = (AccordionItem)sender;
            foreach (AccordionItem accordionItem in FlowLayoutPanel1.Controls)
            {
                accordionItem.Reduce();
            }

            targetAccordionItem.Expand();
        }

        private void RadioButtonEx_CheckedChanged(object sender, EventArgs e)
        {
            // The sender is the AccordionItem substituted in AddAccordionCategory, not the button
            // that changed.
            ExpandRadioButton expandRadioButton = ((AccordionItem)sender).CurrentRadioButtonEx;

            SelectedChanged?.Invoke(expandRadioButton, e);
        }

        private void AccordionItem_Expanded(object sender, EventArgs e)
        {
            Expanded?.Invoke(sender, e);
            // CurrentRadioButtonExを再選択して再度アイテムを再選択
            ExpandRadioButton expandRadioButton = ((AccordionItem)sender).CurrentRadioButtonEx;

            SelectedChanged?.Invoke(expandRadioButton, e);
        }

        public void Initialize(bool IsDelivery, string defaultCategoryName = "")
        {
            ItemMasterMigration.EnsureMigrated();
            var dt = DataAccess.Select("SELECT * FROM M_ITEM_CATEGORY WHERE DELETE_FLG = 0 ORDER BY CATEGORY_ID", "");

            // This also removes the item placed by the designer, so only database categories
            // remain.
            this.FlowLayoutPanel1.Controls.Clear();
            int index = 0;

            // Outside delivery mode, category 94 is always placed first and category 97 after the
            // sorted categories, both without the DELIVERY filter; neither is added when it has no
            // rows.
            if (!IsDelivery)
            {
                var drinkRows = DataAccess.Select("SELECT DISTINCT CATEGORY_ID, NAME, SUB_ID, SUB_NAME FROM V_ITEM_LIST WHERE CATEGORY_ID = 94 ORDER BY SUB_ID");
                if (drinkRows.Rows.Count > 0)
                {
                    index++;
                    AddAccordionCategory(index, drinkRows);
                }
            }

            // Categories named 調整 are held back and added after everything else, in the
            // CATEGORY_ID order they were read in.
            var orderedCategoryRows = new List<DataRow>();
            var trailingCategoryRows = new List<DataRow>();
            foreach (DataRow row in dt.Rows)
            {
                if (row["NAME"].ToString() == "調整")
                {
                    trailingCategoryRows.Add(row);
                }
                else
                {
                    orderedCategoryRows.Add(row);
                }
            }

            // Sorts by GetCategoryDisplayOrder, then by CATEGORY_ID; for example, フード (id 5), ボトル
            // (id 8) and a category with another name and id 3 end up as ボトル (20), フード (30), id 3
            // (50).
            orderedCategoryRows.Sort((a, b) =>
            {
                int orderA = GetCategoryDisplayOrder(a["NAME"].ToString(), a["CATEGORY_ID"].ToString().ToInt32());
                int orderB = GetCategoryDisplayOrder(b["NAME"].ToString(), b["CATEGORY_ID"].ToString().ToInt32());
                if (orderA != orderB)
                {
                    return orderA.CompareTo(orderB);
                }

                return a["CATEGORY_ID"].ToString().ToInt32().CompareTo(b["CATEGORY_ID"].ToString().ToInt32());
            });

            foreach (DataRow row in orderedCategoryRows)
            {
                int id = row["CATEGORY_ID"].ToString().ToInt32();
                if (!IsDelivery && (id == 94 || id == 97))
                {
                    continue;
                }

                var filtered = new List<SQLiteParameter> { DataAccess.CreateParameter("@CATEGORY_ID", id) };
                // In delivery mode only rows with DELIVERY = 1 are listed; DISTINCT yields one
                // row, and so one button, per distinct combination of the four columns.
                var rowsByCategory = DataAccess.Select(IsDelivery ? "SELECT DISTINCT CATEGORY_ID, NAME, SUB_ID, SUB_NAME FROM V_ITEM_LIST WHERE CATEGORY_ID = @CATEGORY_ID AND DELIVERY = 1 ORDER BY SUB_ID" : "SELECT DISTINCT CATEGORY_ID, NAME, SUB_ID, SUB_NAME FROM V_ITEM_LIST WHERE CATEGORY_ID = @CATEGORY_ID ORDER BY SUB_ID", filtered);
                if (rowsByCategory.Rows.Count.Equals(0))
                {
                    continue;
                }

                // index grows only for categories actually added, so item names run
                // AccordionItem_1, _2 and onward without gaps.
                index++;
                AddAccordionCategory(index, rowsByCategory);
            }

            if (!IsDelivery)
            {
                var beerRows = DataAccess.Select("SELECT DISTINCT CATEGORY_ID, NAME, SUB_ID, SUB_NAME FROM V_ITEM_LIST WHERE CATEGORY_ID = 97 ORDER BY SUB_ID");
                if (beerRows.Rows.Count > 0)
                {
                    index++;
                    AddAccordionCategory(index, beerRows);
                }
            }

            foreach (DataRow row in trailingCategoryRows)
            {
                int id = row["CATEGORY_ID"].ToString().ToInt32();
                var filtered = new List<SQLiteParameter> { DataAccess.CreateParameter("@CATEGORY_ID", id) };
                var rowsByCategory = DataAccess.Select(IsDelivery ? "SELECT DISTINCT CATEGORY_ID, NAME, SUB_ID, SUB_NAME FROM V_ITEM_LIST WHERE CATEGORY_ID = @CATEGORY_ID AND DELIVERY = 1 ORDER BY SUB_ID" : "SELECT DISTINCT CATEGORY_ID, NAME, SUB_ID, SUB_NAME FROM V_ITEM_LIST WHERE CATEGORY_ID = @CATEGORY_ID ORDER BY SUB_ID", filtered);
                if (rowsByCategory.Rows.Count.Equals(0))
                {
                    continue;
                }

                index++;
                AddAccordionCategory(index, rowsByCategory);
            }

            // CategoryTitle is the NAME taken from the item rows and is compared exactly and
            // case-sensitively; the first match is expanded and the method stops.
            if (!string.IsNullOrEmpty(defaultCategoryName))
            {
                foreach (AccordionItem accordionItem in FlowLayoutPanel1.Controls)
                {
                    if (!string.Equals(accordionItem.CategoryTitle, defaultCategoryName, StringComparison.Ordinal))
                    {
                        continue;
                    }

                    accordionItem.Expand();
                    return;
                }
            }

            // Otherwise the first item in panel order is expanded, and with no items nothing
            // opens. SetItemData has left every item collapsed, so no Reduce pass is needed.
            foreach (AccordionItem accordionItem in FlowLayoutPanel1.Controls)
            {
                accordionItem.Expand();
                return;
            }
        }

        /// <summary>
        /// Maps a category to a rank: a name match or the fixed id gives 10, 20 or 30, and
        /// everything else gives 50. Because the conditions are checked in this order, a category
        /// with id 2 named ドリンク ranks 10.
        /// </summary>
        private static int GetCategoryDisplayOrder(string name, int categoryId)
        {
            if (name == "ドリンク" || categoryId == 1)
            {
                return 10;
            }

            if (name == "ボトル" || categoryId == 2)
            {
                return 20;
            }

            if (name == "フード")
            {
                return 30;
            }

            return 50;
        }

        private void AddAccordionCategory(int index, DataTable dt)
        {
            AccordionItem accordionItem = new AccordionItem();
            accordionItem.Index = index;
            accordionItem.IsChecked = false;
            accordionItem.Name = "AccordionItem_" + index.ToString();
            // Each handler passes the captured item as sender, because the header button raises
            // its event with a null sender, which AccordionItem_CheckedChanged would ignore.
            accordionItem.AccordionCheckedChanged += (s, e) =>
            {
                this.AccordionItem_CheckedChanged(accordionItem, new EventArgs());
            };
            accordionItem.RadioButtonExCheckedChanged += (s, e) =>
            {
                this.RadioButtonEx_CheckedChanged(accordionItem, new EventArgs());
            };
            accordionItem.Expanded += (s, e) =>
            {
                this.AccordionItem_Expanded(accordionItem, new EventArgs());
            };

            accordionItem.SetItemData(dt);
            FlowLayoutPanel1.Controls.Add(accordionItem);
        }
    }
}
