/*
 * A selectable product tile holding a name label, a star icon and, for menu cards, a price label,
 * recoloured whenever selection or favourite state changes. It runs in two modes: a default tile
 * where the name label fills the panel, and a menu card set up by ConfigureMenuCard, which places
 * name and price above and below a divider at 54% of the height, paints its own border and redoes
 * that layout on every resize. ApplyCardColors and UpdateFavoriteVisual both read the shared
 * isMenuCard, isManualTile, isSelected and isFavorite flags, so those flags must be set before
 * either runs. A click anywhere except the star selects the tile; a star click toggles the
 * favourite.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Windows.Forms;
using ObtaFen.Net.Properties;

namespace ObtaFen.Net.Controls
{
    public class ItemPanel : UserControl
    {

        /// <summary>
        /// Starts as an empty list; nothing in this class reads or writes it.
        /// </summary>
        public List<String> Key { get; set; } = new List<String>();
        private bool isFavorite = false;
        private bool isManualTile = false;
        private bool isMenuCard = false;
        private bool isSelected;
        /// <summary>
        /// Created in code rather than by the designer, and hidden until ConfigureMenuCard makes it
        /// visible.
        /// </summary>
        private Label PriceLabel;

        public ItemPanel()
        {
            InitializeComponent();
            // Double buffering together with ResizeRedraw makes OnPaint redraw the whole border
            // and divider after every resize.
            this.DoubleBuffered = true;
            this.ResizeRedraw = true;

            PriceLabel = new Label()
            {
                Visible = false,
                AutoSize = false,
                AutoEllipsis = true,
                BackColor = Color.Transparent,
                TextAlign = ContentAlignment.MiddleRight
            };
            // The price label and the panel's own surface feed the same handlers as the name
            // label, so a tap anywhere outside the star selects the tile.
            PriceLabel.Click += ItemLabel_Click;
            PriceLabel.DoubleClick += ItemLabel_DoubleClick;
            Controls.Add(PriceLabel);
            this.Click += ItemLabel_Click;
            this.DoubleClick += ItemLabel_DoubleClick;
            // Every size change re-clips the rounded corners and, for menu cards, places the
            // labels again.
            this.SizeChanged += (s, e) => UpdateCardLayout();

            // This is the same image UpdateFavoriteVisual shows for a default tile that is not a
            // favourite.
            IconLabel.Image = Resources.白星32;
            // The designer size of 256x160 is above the 12-pixel minimum, so the corners are
            // clipped from the start.
            UpdateRoundedRegion();
        }
        /// <summary>
        /// Setting any value, even the current one, recolours and repaints; the tile never clears
        /// its own selection, so deselecting other tiles is up to the caller.
        /// </summary>
        public bool Selected
        {
            get => isSelected;
            set
            {
                isSelected = value;
                ApplyCardColors();
            }
        }

        /// <summary>
        /// Picks one background from three flags: menu cards use a white/blue pair or, for manual
        /// tiles, a cream/amber pair; default tiles use a lavender/purple or pale/amber pair. The
        /// colour goes to base.BackColor directly because the BackColor override only colours the
        /// labels.
        /// </summary>
        private void ApplyCardColors()
        {
            Color selectedColor;
            if (isMenuCard)
            {
                if (isManualTile)
                {
                    selectedColor = isSelected
                        ? Color.FromArgb(254, 240, 178)
                        : Color.FromArgb(255, 248, 225);
                }
                else
                {
                    selectedColor = isSelected
                        ? Color.FromArgb(219, 234, 254)
                        : Color.White;
                }
            }
            else if (isSelected)
            {
                selectedColor = isManualTile
                    ? Color.FromArgb(255, 224, 150)
                    : Color.FromArgb(224, 187, 228);
            }
            else
            {
                selectedColor = isManualTile
                    ? Color.FromArgb(255, 243, 205)
                    : Color.FromArgb(234, 231, 255);
            }

            base.BackColor = selectedColor;
            ItemLabel.BackColor = selectedColor;
            IconLabel.BackColor = selectedColor;
            // The null check lets this run before the constructor has created PriceLabel.
            if (PriceLabel != null)
            {
                PriceLabel.BackColor = selectedColor;
            }
            // Invalidate is needed because OnPaint picks the divider and border colours from
            // isSelected.
            Invalidate();
        }

        /// <summary>
        /// Switches the tile into menu-card mode for good, since nothing resets isMenuCard. With
        /// baseFont null the base is 12 pt, giving a 14.4 pt name, a 17.76 pt price (13.8 pt on
        /// manual tiles) and a 16.2 pt star; each size has a floor, so a 6 pt base still yields
        /// 10.5, 12.5 and 13 pt.
        /// </summary>
        public void ConfigureMenuCard(string itemName, string priceText, bool isManual, System.Drawing.Font baseFont)
        {
            isMenuCard = true;
            isManualTile = isManual;

            // Undocking is required because UpdateCardLayout sets Location and Size by hand, and a
            // Fill dock would override them.
            ItemLabel.Dock = DockStyle.None;
            ItemLabel.Image = null;
            ItemLabel.AutoEllipsis = true;

            ItemLabel.Text = itemName;

            PriceLabel.Visible = true;
            PriceLabel.Text = priceText;
            // Family and unit both come from baseFont when one is given, so a pixel-based font
            // keeps pixel units.
            string fontFamily = baseFont != null && !string.IsNullOrEmpty(baseFont.Name) ? baseFont.Name : "Meiryo UI";
            float baseSize = baseFont != null ? baseFont.Size : 12f;
            GraphicsUnit fontUnit = baseFont != null ? baseFont.Unit : GraphicsUnit.Point;
            float itemLabelSize = Math.Max(10.5f, baseSize * 1.20f);
            float priceLabelSize = isManual ? Math.Max(10.5f, baseSize * 1.15f) : Math.Max(12.5f, baseSize * 1.48f);

            // New Font objects are created on every call.
            ItemLabel.Font = new System.Drawing.Font(fontFamily, itemLabelSize, System.Drawing.FontStyle.Bold, fontUnit);
            PriceLabel.Font = new System.Drawing.Font(fontFamily, priceLabelSize, System.Drawing.FontStyle.Bold, fontUnit);

            if (isManual)
            {
                IconLabel.Visible = false;
                ItemLabel.TextAlign = ContentAlignment.MiddleCenter;
                ItemLabel.ForeColor = Color.FromArgb(146, 64, 14);

                PriceLabel.TextAlign = ContentAlignment.MiddleCenter;
                PriceLabel.ForeColor = Color.FromArgb(180, 83, 9);
            }
            else
            {
                IconLabel.Visible = true;
                IconLabel.Image = null;
                IconLabel.TextAlign = ContentAlignment.MiddleCenter;
                IconLabel.Cursor = Cursors.Hand;
                IconLabel.Font = new System.Drawing.Font("Meiryo UI", Math.Max(13f, baseSize * 1.35f), System.Drawing.FontStyle.Bold, fontUnit);
                // Top-right anchoring replaces the designer's bottom-right anchoring, although
                // UpdateCardLayout still places the star explicitly.
                IconLabel.Anchor = AnchorStyles.Top | AnchorStyles.Right;
                // This runs after isMenuCard is set, so the star is drawn as a text character
                // instead of an image.
                UpdateFavoriteVisual();

                ItemLabel.TextAlign = ContentAlignment.MiddleLeft;
                ItemLabel.ForeColor = Color.FromArgb(17, 24, 39);

                PriceLabel.TextAlign = ContentAlignment.MiddleRight;
                PriceLabel.ForeColor = Color.FromArgb(29, 78, 216);
            }

            // Colours are applied before layout, and both must follow the flag changes above.
            ApplyCardColors();
            UpdateCardLayout();
        }
        /// <summary>
        /// Menu cards show a filled amber star character or an outline grey one; default tiles swap
        /// between two resource images and clear any text.
        /// </summary>
        private void UpdateFavoriteVisual()
        {
            if (isMenuCard)
            {
                IconLabel.Image = null;
                IconLabel.Text = isFavorite ? "★" : "☆";
                IconLabel.ForeColor = isFavorite ? Color.FromArgb(245, 158, 11) : Color.FromArgb(148, 163, 184);
            }
            else
            {
                IconLabel.Text = string.Empty;
                IconLabel.Image = isFavorite ? Resources.赤星32 : Resources.白星32;
            }

            IconLabel.Invalidate();
        }

        /// <summary>
        /// Styles a default, non-menu tile for manual entry. The BackColor assignment goes through
        /// the override, so here only the labels take the colour; the panel's own surface takes the
        /// amber palette at the next ApplyCardColors call, for example when Selected is set.
        /// </summary>
        public void SetManualTileStyle()
        {
            isManualTile = true;
            IconLabel.Visible = false;
            ItemLabel.Image = null;
            ItemLabel.TextAlign = ContentAlignment.MiddleCenter;
            this.BackColor = Color.FromArgb(255, 243, 205);
            ItemLabel.ForeColor = Color.FromArgb(120, 60, 0);
        }

        /// <summary>
        /// Clips the control to a rounded rectangle. AddArc takes a bounding box, so the 10-pixel
        /// box gives corners of radius 5. At sizes of 12 or less the method returns early and the
        /// previous region stays. The old region is disposed only after the new one is assigned.
        /// </summary>
        private void UpdateRoundedRegion()
        {
            if (Width <= 12 || Height <= 12) return;
            int radius = 10;
            using (var path = new System.Drawing.Drawing2D.GraphicsPath())
            {
                path.AddArc(0, 0, radius, radius, 180, 90);
                path.AddArc(Width - radius, 0, radius, radius, 270, 90);
                path.AddArc(Width - radius, Height - radius, radius, radius, 0, 90);
                path.AddArc(0, Height - radius, radius, radius, 90, 90);
                path.CloseFigure();
                var oldRegion = this.Region;
                this.Region = new Region(path);
                oldRegion?.Dispose();
            }
        }

        /// <summary>
        /// Places the star and both labels of a menu card. At 256x160 the padding is 10 and 11, the
        /// 30 px star sits at (220, 6), the divider is at round(86.4) = 86, the name label is at
        /// (10, 11) sized 206x73, and the price label is at (10, 88) sized 236x61.
        /// </summary>
        private void UpdateCardLayout()
        {
            UpdateRoundedRegion();
            if (!isMenuCard) return;

            int width = ClientSize.Width;
            int height = ClientSize.Height;
            // Below 21 pixels in either direction the previous layout is kept.
            if (width <= 20 || height <= 20) return;

            int paddingX = Math.Max(8, width / 24);
            int paddingY = Math.Max(6, height / 14);
            int bottomPadding = Math.Max(6, height / 14);
            int iconSize = Math.Max(22, Math.Min(30, height / 3));

            if (IconLabel.Visible)
            {
                IconLabel.Size = new System.Drawing.Size(iconSize, iconSize);
                IconLabel.Location = new System.Drawing.Point(width - iconSize - 6, 6);
                IconLabel.BringToFront();
            }

            // This uses the same 0.54 ratio as OnPaint, so the drawn divider falls inside the
            // 4-pixel gap between the two labels.
            int dividerY = (int)Math.Round(height * 0.54);
            // The name label stops short of the star when the star is shown; manual cards have no
            // star and get even padding on both sides.
            int topLabelRightPadding = IconLabel.Visible ? iconSize + 10 : paddingX;

            ItemLabel.Padding = new Padding(0);
            ItemLabel.Location = new System.Drawing.Point(paddingX, paddingY);
            // Every label dimension is floored at 20 px, so on small tiles the labels can overlap.
            ItemLabel.Size = new System.Drawing.Size(Math.Max(20, width - paddingX - topLabelRightPadding), Math.Max(20, (dividerY - paddingY - 2)));

            PriceLabel.Padding = new Padding(0);
            PriceLabel.Location = new System.Drawing.Point(paddingX, dividerY + 2);
            PriceLabel.Size = new System.Drawing.Size(Math.Max(20, width - paddingX * 2), Math.Max(20, (height - dividerY - bottomPadding - 2)));
        }

        /// <summary>
        /// Only menu cards get a divider and a border; default tiles rely on base painting alone.
        /// </summary>
        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            if (!isMenuCard || Width <= 4 || Height <= 4) return;

            e.Graphics.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.AntiAlias;
            int dividerY = (int)Math.Round(ClientSize.Height * 0.54);

            // Manual cards keep one divider colour whether selected or not; other cards turn the
            // divider blue when selected.
            using (var dividerPen = new Pen(isManualTile ? Color.FromArgb(245, 208, 130) : (isSelected ? Color.FromArgb(147, 197, 253) : Color.FromArgb(226, 232, 240)), 1))
            {
                e.Graphics.DrawLine(dividerPen, 10, dividerY, ClientSize.Width - 10, dividerY);
            }

            Color borderColor;
            float borderWidth;
            if (isManualTile)
            {
                borderColor = isSelected ? Color.FromArgb(180, 83, 9) : Color.FromArgb(217, 119, 6);
                borderWidth = isSelected ? 2.5f : 1.5f;
            }
            else
            {
                borderColor = isSelected ? Color.FromArgb(37, 99, 235) : Color.FromArgb(203, 213, 225);
                borderWidth = isSelected ? 2.5f : 1.2f;
            }

            using (var borderPen = new Pen(borderColor, borderWidth))
            {
                // The 1-pixel inset and the -3 keep a pen up to 2.5 px wide inside the client
                // area; the square border lies inside the rounded region, so its corners are
                // clipped.
                var rect = new System.Drawing.Rectangle(1, 1, ClientSize.Width - 3, ClientSize.Height - 3);
                e.Graphics.DrawRectangle(borderPen, rect);
            }
        }

        public Image ItemImage
        {
            get => ItemLabel.Image;
            set => ItemLabel.Image = value;
        }

        public string ItemText
        {
            get => ItemLabel.Text;
            set => ItemLabel.Text = value;
        }

        /// <summary>
        /// Reads and writes only the label colours, never the panel's own; the designer's BackColor
        /// assignment also lands here.
        /// </summary>
        public override Color BackColor
        {
            get => ItemLabel.BackColor;
            set
            {
                IconLabel.BackColor = value;
                ItemLabel.BackColor = value;
            }
        }
        public bool IsFavorite
        {
            get => isFavorite;
            set
            {
                isFavorite = value;
                UpdateFavoriteVisual();
            }
        }

        public event EventHandler Item_DoubleClick;
        public event EventHandler Favorite_Click;
        public event EventHandler SelectedChanged;
        /// <summary>
        /// Attached by the caller; this class only stores it.
        /// </summary>
        public DataRow DetailData { get; set; }

        /// <summary>
        /// Always sets Selected to true and raises SelectedChanged, even when the tile was already
        /// selected.
        /// </summary>
        private void ItemLabel_Click(object sender, EventArgs e)
        {
            Selected = true;
            SelectedChanged?.Invoke(this, e);
        }

        /// <summary>
        /// Toggles the favourite before raising Favorite_Click, so handlers read the new IsFavorite
        /// value. A star click does not select the tile.
        /// </summary>
        private void IconLabel_Click(object sender, EventArgs e)
        {
            IsFavorite = !IsFavorite;
            Favorite_Click?.Invoke(this, e);
        }

        private void ItemLabel_DoubleClick(object sender, EventArgs e)
        {
            Item_DoubleClick?.Invoke(this, e);
        }

        #region "Component Designer generated code"

        private System.ComponentModel.IContainer components = null;
        private System.Windows.Forms.Label IconLabel;
        private System.Windows.Forms.Label ItemLabel;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// The name label starts docked to fill the panel, with its image above text aligned
        /// bottom-centre; ConfigureMenuCard undocks it and lays it out by hand.
        /// </summary>
        private void InitializeComponent()
        {
            this.ItemLabel = new System.Windows.Forms.Label();
            this.IconLabel = new System.Windows.Forms.Label();
            this.SuspendLayout();
            //
            // ItemLabel
            //
            this.ItemLabel.AutoEllipsis = true;
            this.ItemLabel.BackColor = System.Drawing.Color.FromArgb(234, 231, 255);
            this.ItemLabel.Dock = System.Windows.Forms.DockStyle.Fill;
            this.ItemLabel.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.ItemLabel.ImageAlign = System.Drawing.ContentAlignment.TopCenter;
            this.ItemLabel.Location = new System.Drawing.Point(0, 0);
            this.ItemLabel.Name = "ItemLabel";
            this.ItemLabel.Padding = new System.Windows.Forms.Padding(0, 8, 0, 0);
            this.ItemLabel.Size = new System.Drawing.Size(256, 160);
            this.ItemLabel.TabIndex = 1;
            this.ItemLabel.Text = "label1";
            this.ItemLabel.TextAlign = System.Drawing.ContentAlignment.BottomCenter;
            this.ItemLabel.Click += new System.EventHandler(this.ItemLabel_Click);
            this.ItemLabel.DoubleClick += new System.EventHandler(this.ItemLabel_DoubleClick);
            //
            // IconLabel
            //
            this.IconLabel.Anchor = System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right;
            this.IconLabel.BackColor = System.Drawing.Color.FloralWhite;
            this.IconLabel.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.IconLabel.ImageIndex = 0;
            this.IconLabel.Location = new System.Drawing.Point(216, 122);
            this.IconLabel.Name = "IconLabel";
            this.IconLabel.Size = new System.Drawing.Size(32, 32);
            this.IconLabel.TabIndex = 0;
            this.IconLabel.Click += new System.EventHandler(this.IconLabel_Click);
            //
            // ItemPanel
            //
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
            this.BackColor = System.Drawing.Color.FromArgb(234, 231, 255);
            this.Controls.Add(this.IconLabel);
            this.Controls.Add(this.ItemLabel);
            this.Font = new System.Drawing.Font("メイリオ", 15.75F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(128)));
            this.Name = "ItemPanel";
            this.Size = new System.Drawing.Size(256, 160);
            this.ResumeLayout(false);
        }

        #endregion
    }
}
