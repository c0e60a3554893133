/*
 * Shows the rows of DataSource as ItemPanel tiles in a scrolling flow panel, rebuilding every tile
 * whenever DataSource is assigned or SetDataSource is called. Mode picks the layout: Customer
 * tiles carry a CODE_128 barcode image with name, company and birthday text, while Menu tiles show
 * an item name and price and are sized to fill 3 to 5 columns. Each tile's double-click, favourite
 * and selection events are forwarded through this control's own events, and only one tile stays
 * selected at a time. Mode must be set before DataSource, because the rebuild reads it.
 */
using ObtaFen.Net.Classes;
using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Text;
using System.Windows.Forms;
using ZXing.Rendering;
using ZXing.QrCode.Internal;
using System.ComponentModel;
using ZXing.Common;
using ZXing;

namespace ObtaFen.Net.Controls
{
    public class ItemList : UserControl
    {
        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.FlowLayoutPanel FlowLayoutPanel1;
        /// <summary>
        /// Starts as an empty table, so the getter returns a non-null table until a caller assigns
        /// null.
        /// </summary>
        private DataTable datasource = new DataTable();
        public ItemList()
        {
            InitializeComponent();

            // Uses the size set by InitializeComponent; ItemList_SizeChanged rebuilds the region
            // whenever the size changes later.
            GraphicsPath gp = new GraphicsPath();
            gp.AddArc(0, 0, 10, 10, 180, 90);
            gp.AddArc(this.Width - 10, 0, 10, 10, 270, 90);
            gp.AddArc(this.Width - 10, this.Height - 10, 10, 10, 0, 90);
            gp.AddArc(0, this.Height - 10, 10, 10, 90, 90);
            this.Region = new Region(gp);
        }

        public DataTable DataSource
        {
            get
            {
                return this.datasource;
            }
            set
            {
                // Assigning a table always rebuilds every tile at once.
                this.datasource = value;
                SetDataSource();
            }
        }

        public enum mode
        {
            Customer,
            Menu
        }

        /// <summary>
        /// Read only by SetDataSource and on resize; changing Mode alone does not rebuild the
        /// tiles.
        /// </summary>
        public mode Mode { get; set; }

        public event EventHandler Item_DoubleClick;
        public event EventHandler Favorite_Click;
        public event EventHandler SelectedChanged;

        private void ItemList_SizeChanged(object sender, EventArgs e)
        {
            // A corner arc is 10 pixels across, so the region is rebuilt only when both dimensions
            // are larger than that.
            if (this.Width > 10 && this.Height > 10)
            {
                GraphicsPath gp = new GraphicsPath();
                gp.AddArc(0, 0, 10, 10, 180, 90);
                gp.AddArc(this.Width - 10, 0, 10, 10, 270, 90);
                gp.AddArc(this.Width - 10, this.Height - 10, 10, 10, 0, 90);
                gp.AddArc(0, this.Height - 10, 10, 10, 90, 90);
                this.Region = new Region(gp);
            }
            this.FlowLayoutPanel1.Size = this.Size;

            // Only Menu tiles follow the width; Customer tiles keep their fixed 256x160 size.
            if (Mode == mode.Menu && FlowLayoutPanel1.Controls.Count > 0)
            {
                Size tileSize = ComputeMenuTileSize();
                FlowLayoutPanel1.SuspendLayout();
                foreach (Control c in FlowLayoutPanel1.Controls)
                {
                    c.Size = tileSize;
                }
                FlowLayoutPanel1.ResumeLayout(true);
            }

            this.Refresh();
        }

        private Size ComputeMenuTileSize()
        {
            // The vertical scrollbar width and 12 pixels are subtracted so a scrollbar cannot push
            // the last column onto a new row. For example, a client width of 1000 with a 17-pixel
            // scrollbar gives avail 971, 4 columns and tiles 971 / 4 - 12 = 230 pixels wide. The
            // 12-pixel gap equals the tile's Margin of 6 on each side. The floor of 300 gives 3
            // columns, and the width is then clamped up to 160.
            int avail = Math.Max(300, this.FlowLayoutPanel1.ClientSize.Width
                - SystemInformation.VerticalScrollBarWidth - 12);
            int columns = avail >= 1150 ? 5 : (avail >= 780 ? 4 : 3);
            int gap = 12;
            int tileW = Math.Max(160, avail / columns - gap);
            // The tile height is 116 times the returned scale, kept between 84 and 124; a scale of
            // 1.0 gives 116.
            float scale = ObtaFen.Net.Classes.UiAutoScaler.GetControlScale(this);
            int tileH = Math.Max(84, Math.Min(124,
                (int)Math.Round(116f * scale)));
            return new Size(tileW, tileH);
        }

        private void ItemPanel_DoubleClick(object sender, EventArgs e)
        {
            Item_DoubleClick?.Invoke(sender, e);
        }

        private void ItemPanel_Favorite_Click(object sender, EventArgs e)
        {
            Favorite_Click?.Invoke(sender, e);
        }

        private void ItemPanel_SelectedChanged(object sender, EventArgs e)
        {
            // The cast assumes every child is an ItemPanel, which holds because only ItemPanels
            // are ever added. Tiles are compared by their unique row-based Name, and every tile
            // except the sender is deselected.
            foreach (ItemPanel lbl in this.FlowLayoutPanel1.Controls)
            {
                if (!lbl.Name.Equals(((ItemPanel)sender).Name))
                    lbl.Selected = false;
            }

            SelectedChanged?.Invoke(sender, e);
        }

        private void SetCustomer()
        {
            foreach (DataRow dr in this.DataSource.Rows)
            {
                string barCode = "*" + dr["BARCODE"].ToString();

                // A new writer is made for each row and renders a 240x48 bitmap with a 10-pixel
                // margin; PureBarcode leaves out the human-readable text under the bars.
                BarcodeWriter qr = new BarcodeWriter();
                qr.Format = BarcodeFormat.CODE_128;
                qr.Options = new EncodingOptions
                {
                    Width = 240,
                    Height = 48,
                    Margin = 10,
                    PureBarcode = true
                };
                qr.Renderer = new BitmapRenderer();
                qr.Options.Hints.Add(EncodeHintType.ERROR_CORRECTION, ErrorCorrectionLevel.H);
                qr.Options.Hints.Add(EncodeHintType.CHARACTER_SET, "UTF-8");
                Bitmap bm = qr.Write(barCode);

                string itemText = dr["NAME"].ToString() + " さん\n" + dr["COMPANY"].ToString() + "\n" + dr["BIRTHDAY"].ToString();
                // The length is counted in UTF-8 bytes, so most Japanese characters count as 3.
                // For example, an 11-character kanji company name is 33 bytes and goes over the
                // limit, so it is passed through Functions.GetStringByte with 28 and then "..." is
                // appended.
                if (Encoding.UTF8.GetByteCount(dr["COMPANY"].ToString()) > 30)
                {
                    itemText = dr["NAME"].ToString() + " さん\n" + Functions.GetStringByte(dr["COMPANY"].ToString(), 28) + "...\n" + dr["BIRTHDAY"].ToString();
                }
                // The Name comes from the 1-based row position, so it is unique within one
                // rebuild, and the selection sync relies on that. Key holds only the customer ID.
                ItemPanel il = new ItemPanel
                {
                    Name = "ItemPanel_" + (this.DataSource.Rows.IndexOf(dr) + 1).ToString(),
                    Size = new Size(256, 160),
                    Key = new List<string> { dr["ID"].ToString() },
                    DetailData = dr,
                    ItemText = itemText,
                    ItemImage = bm,
                    Font = this.Font,
                    IsFavorite = dr["FAVORITE"].ToString().Equals("1")
                };

                il.Favorite_Click += ItemPanel_Favorite_Click;
                il.SelectedChanged += ItemPanel_SelectedChanged;
                il.Item_DoubleClick += ItemPanel_DoubleClick;
                this.FlowLayoutPanel1.Controls.Add(il);
            }

            ((ItemPanel)this.FlowLayoutPanel1.Controls[0]).Selected = true;
            // No Count check is needed here, because SetDataSource calls this only when there are
            // rows. The event is raised with the first tile as sender and null as the event args.
            this.SelectedChanged?.Invoke(this.FlowLayoutPanel1.Controls[0], null);
        }

        private void SetMenu()
        {
            // The 6-pixel padding, together with each tile's 6-pixel Margin, spaces the tiles
            // evenly from the panel edges.
            FlowLayoutPanel1.Padding = new Padding(6, 6, 4, 6);
            Size tileSize = ComputeMenuTileSize();

            foreach (DataRow dr in this.DataSource.Rows)
            {
                // 金額手入力の行はカード上に金額を出さず、専用の見た目にする。
                bool isManual = dr["BARCODE"].ToString()
                    .StartsWith("MANUAL_", StringComparison.OrdinalIgnoreCase);

                ItemPanel il = new ItemPanel
                {
                    Name = "ItemPanel_" + (this.DataSource.Rows.IndexOf(dr) + 1).ToString(),
                    Size = tileSize,
                    Margin = new Padding(6),
                    Key = new List<string> { dr["CATEGORY_ID"].ToString(), dr["SUB_ID"].ToString(), dr["ITEM_ID"].ToString() },
                    DetailData = dr,
                    Font = this.Font
                };

                string name = dr["ITEM_NAME"].ToString();
                // Manual-price rows get a fixed label instead of a price, and their favourite flag
                // is never set from the row.
                if (isManual)
                {
                    il.ConfigureMenuCard(name, "金額を手入力", true, this.Font);
                }
                else
                {
                    // "C0" formats the value as currency with no decimals in the current culture;
                    // for example, 1200 under ja-JP becomes ¥1,200.
                    string priceText = Extensions.ToInt32(dr["PRICE"].ToString()).ToString("C0");
                    il.ConfigureMenuCard(name, priceText, false, this.Font);
                    il.IsFavorite = dr["FAVORITE"].ToString().Equals("1");
                }

                il.Favorite_Click += ItemPanel_Favorite_Click;
                il.SelectedChanged += ItemPanel_SelectedChanged;
                il.Item_DoubleClick += ItemPanel_DoubleClick;
                this.FlowLayoutPanel1.Controls.Add(il);
            }

            // The guard skips selection when no tiles were added.
            if (this.FlowLayoutPanel1.Controls.Count > 0)
            {
                ((ItemPanel)this.FlowLayoutPanel1.Controls[0]).Selected = true;
                this.SelectedChanged?.Invoke(this.FlowLayoutPanel1.Controls[0], null);
            }
        }

        public void SetDataSource()
        {
            // Layout stays suspended while tiles are removed and added, so the panel lays out only
            // once, in the ResumeLayout(true) call.
            this.FlowLayoutPanel1.SuspendLayout();
            this.FlowLayoutPanel1.Size = this.Size;
            // Old tiles are removed one by one from index 0 and each is disposed, so rebuilding
            // does not keep orphaned controls alive.
            while (FlowLayoutPanel1.Controls.Count > 0)
            {
                Control c = this.FlowLayoutPanel1.Controls[0];
                this.FlowLayoutPanel1.Controls.RemoveAt(0);
                c.Dispose();
            }

            // A null or empty table leaves the list empty, and no SelectedChanged event is raised.
            if (this.DataSource != null && this.DataSource.Rows.Count > 0)
            {
                switch (Mode)
                {
                    case mode.Customer:
                        SetCustomer();
                        break;

                    case mode.Menu:
                        SetMenu();
                        break;

                    default:
                        break;
                }
            }

            this.FlowLayoutPanel1.ResumeLayout(true);
        }
        protected override void Dispose(bool disposing)
        {
            // The container is released only on explicit disposal, then the base UserControl
            // disposes its children, including the flow panel.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region コンポーネント デザイナーで生成されたコード

        /// <summary>
        /// AutoScaleMode None stops form font and DPI autoscaling of this control; the Menu tile
        /// height instead follows the scale from UiAutoScaler in ComputeMenuTileSize.
        /// </summary>
        private void InitializeComponent()
        {
            this.FlowLayoutPanel1 = new System.Windows.Forms.FlowLayoutPanel();
            this.SuspendLayout();
            // 
            // FlowLayoutPanel1
            // 
            this.FlowLayoutPanel1.AutoScroll = true;
            this.FlowLayoutPanel1.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.FlowLayoutPanel1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.FlowLayoutPanel1.Location = new System.Drawing.Point(0, 0);
            this.FlowLayoutPanel1.Name = "FlowLayoutPanel1";
            this.FlowLayoutPanel1.Size = new System.Drawing.Size(1600, 1152);
            this.FlowLayoutPanel1.TabIndex = 0;
            // 
            // ItemList
            // 
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
            this.AutoScroll = true;
            this.Controls.Add(this.FlowLayoutPanel1);
            this.Font = new System.Drawing.Font("メイリオ", 12F);
            this.Margin = new System.Windows.Forms.Padding(5, 6, 5, 6);
            this.Name = "ItemList";
            this.Size = new System.Drawing.Size(1600, 1152);
            this.SizeChanged += new System.EventHandler(this.ItemList_SizeChanged);
            this.ResumeLayout(false);

        }

        #endregion
    }
}
