/*
 * Builds a borderless, fixed-size modal menu entirely in code and reports which task the user
 * picked through SelectedAction. The constructor stores the stock figures, wires Escape to cancel
 * and then calls BuildUi, which lays out a header strip and three rows of four tiles made by
 * CreateTileCard. Every tile and the two action buttons in the header store their MenuAction and
 * close with DialogResult.OK. Escape and the close button return Cancel and leave SelectedAction
 * at None, so a caller should read SelectedAction only when the result is OK.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using ObtaFen.Net.Classes;

namespace ObtaFen.Net.Forms
{
    /// <summary>
    /// 管理メニュー（キャバ・ラウンジ向け 業務カテゴリ型メニュー）
    /// </summary>
    public class FormManageMenu : Form
    {
        /// <summary>ユーザーが選択した機能の種類</summary>
        public enum MenuAction
        {
            /// <summary>
            /// SelectedAction keeps this default on every Cancel path, because those paths never
            /// assign it.
            /// </summary>
            None,
            CastBack,     // キャストバック一覧
            Payroll,      // 給与計算・明細
            Shift,        // 月間シフト表
            Staff,        // 従業員管理
            Expense,      // 経費・領収書入力
            SalesReport,  // 売上・税務帳票
            OwnerReport,  // オーナー連携・LINE
            GroupDashboard, // 系列店・応援管理
            Item,         // 商品管理
            Inventory,    // 仕入・在庫管理
            Shop,         // 店舗管理
            Config,       // システム設定
            Language,     // 言語切替
            MobileLink    // スマホ連動QR
        }

        /// <summary>
        /// Assigned just before the form closes with OK; any other outcome leaves it at None.
        /// </summary>
        public MenuAction SelectedAction { get; private set; }

        /// <summary>
        /// Read only by BuildUi for the inventory tile: a positive value produces the text badge,
        /// and the raw value is also passed to the icon as its badge count.
        /// </summary>
        private readonly int _lowStockCount;
        /// <summary>
        /// Changes only the badge colour, so it has no visible effect when _lowStockCount is zero
        /// or less and no badge is drawn.
        /// </summary>
        private readonly bool _hasOutOfStock;

        /// <summary>
        /// Both values are read once, while the tiles are built, so a later change in stock does
        /// not update an open menu; a new form is needed.
        /// </summary>
        public FormManageMenu(int lowStockCount = 0, bool hasOutOfStock = false)
        {
            // The fields are assigned before BuildUi runs because BuildUi reads them to build the
            // inventory badge.
            _lowStockCount = lowStockCount;
            _hasOutOfStock = hasOutOfStock;

            // KeyPreview lets the form see Escape before the focused tile or button handles the
            // key.
            this.KeyPreview = true;
            this.KeyDown += (s, e) =>
            {
                if (e.KeyCode == Keys.Escape)
                {
                    // Setting DialogResult ends a modal dialog on its own; the explicit Close also
                    // ends the form when it is shown modeless.
                    this.DialogResult = DialogResult.Cancel;
                    this.Close();
                }
            };
            BuildUi();
            Functions.RoundedCornersForm(this);
        }

        private void BuildUi()
        {
            // Scaling is turned off because every position and size below is an absolute pixel
            // value worked out for this exact client area.
            this.AutoScaleMode = AutoScaleMode.None;
            this.FormBorderStyle = FormBorderStyle.None;
            this.StartPosition = FormStartPosition.CenterParent;
            this.ShowInTaskbar = false;
            // Width fits four columns: 24 + 4 × 270 + 3 × 16 = 1152, which leaves a 24 px right
            // margin. Height follows the rows: the last card row starts at 452 and ends at 570,
            // which leaves 24 px at the bottom.
            this.ClientSize = new Size(1176, 594);
            this.BackColor = Color.FromArgb(241, 245, 249); // 背景 slate-100
            this.Font = new Font("メイリオ", 11F, FontStyle.Regular);
            this.DoubleBuffered = true;

            // 外枠装飾
            this.Paint += (s, e) =>
            {
                // The 3 px pen is centred on its path, so drawing from (1,1) at width and height
                // minus 3 keeps the whole stroke inside the client area.
                using (Pen p = new Pen(Color.FromArgb(51, 65, 85), 3))
                    e.Graphics.DrawRectangle(p, 1, 1, this.ClientSize.Width - 3, this.ClientSize.Height - 3);
            };

            // ヘッダーパネル
            Panel header = new Panel
            {
                Location = new Point(2, 2),
                Size = new Size(1172, 68),
                BackColor = Color.FromArgb(22, 27, 32)
            };

            PictureBox pbIcon = new PictureBox
            {
                Location = new Point(20, 14),
                Size = new Size(40, 40),
                SizeMode = PictureBoxSizeMode.Zoom,
                Image = PosVectorIcons.Create(PosVectorIcons.IconKind.ManageMenu, 40, true)
            };

            Label lblTitle = new Label
            {
                AutoSize = true,
                Location = new Point(72, 12),
                ForeColor = Color.White,
                Font = new Font("メイリオ", 16F, FontStyle.Bold),
                Text = "管理メニュー"
            };

            Label lblSubTitle = new Label
            {
                AutoSize = true,
                Location = new Point(230, 21),
                ForeColor = Color.FromArgb(148, 163, 184),
                Font = new Font("メイリオ", 10.5F, FontStyle.Regular),
                Text = "労務・経理・マスタ・スマホ連動"
            };

            // スマホ連動ボタン
            Button btnMobileLink = new Button
            {
                Text = " スマホ連動・QR",
                Location = new Point(606, 14),
                Size = new Size(210, 40),
                BackColor = Color.FromArgb(19, 78, 63),
                ForeColor = Color.FromArgb(209, 250, 229),
                FlatStyle = FlatStyle.Flat,
                Font = new Font("メイリオ", 11.5F, FontStyle.Bold),
                Image = PosVectorIcons.Create(PosVectorIcons.IconKind.Smartphone, 24, true),
                ImageAlign = ContentAlignment.MiddleLeft,
                TextAlign = ContentAlignment.MiddleLeft,
                TextImageRelation = TextImageRelation.ImageBeforeText,
                Padding = new Padding(8, 0, 6, 0),
                Cursor = Cursors.Hand
            };
            btnMobileLink.FlatAppearance.BorderSize = 0;
            btnMobileLink.FlatAppearance.MouseOverBackColor = Color.FromArgb(24, 102, 82);
            // This uses the same OK path as a tile, so the caller receives MobileLink like any
            // other selected action.
            btnMobileLink.Click += (s, e) => { this.SelectedAction = MenuAction.MobileLink; this.DialogResult = DialogResult.OK; this.Close(); };

            // 言語切替ボタン
            Button btnLanguage = new Button
            {
                Text = " 言語：" + GetCurrentLanguageDisplay(),
                Location = new Point(826, 14),
                Size = new Size(194, 40),
                BackColor = Color.FromArgb(30, 50, 68),
                ForeColor = Color.FromArgb(224, 242, 254),
                FlatStyle = FlatStyle.Flat,
                Font = new Font("メイリオ", 11.5F, FontStyle.Bold),
                Image = PosVectorIcons.Create(PosVectorIcons.IconKind.Language, 24, true),
                ImageAlign = ContentAlignment.MiddleLeft,
                TextAlign = ContentAlignment.MiddleLeft,
                TextImageRelation = TextImageRelation.ImageBeforeText,
                Padding = new Padding(8, 0, 6, 0),
                Cursor = Cursors.Hand
            };
            btnLanguage.FlatAppearance.BorderSize = 0;
            btnLanguage.FlatAppearance.MouseOverBackColor = Color.FromArgb(41, 68, 94);
            // The button only reports the request; nothing here changes the current language, and
            // the label text is fixed when the form is built.
            btnLanguage.Click += (s, e) => { this.SelectedAction = MenuAction.Language; this.DialogResult = DialogResult.OK; this.Close(); };

            Button btnClose = new Button
            {
                Text = "✕ 閉じる",
                Location = new Point(1030, 14),
                Size = new Size(124, 40),
                BackColor = Color.FromArgb(46, 56, 66),
                ForeColor = Color.White,
                FlatStyle = FlatStyle.Flat,
                Font = new Font("メイリオ", 12F, FontStyle.Bold),
                Cursor = Cursors.Hand
            };
            btnClose.FlatAppearance.BorderSize = 0;
            btnClose.FlatAppearance.MouseOverBackColor = Color.FromArgb(65, 78, 92);
            // Matches the Escape key, so SelectedAction stays None.
            btnClose.Click += (s, e) => { this.DialogResult = DialogResult.Cancel; this.Close(); };

            header.Controls.Add(pbIcon);
            header.Controls.Add(lblTitle);
            header.Controls.Add(lblSubTitle);
            header.Controls.Add(btnMobileLink);
            header.Controls.Add(btnLanguage);
            header.Controls.Add(btnClose);
            // The header ends at y = 70, and the first section heading starts at 84, so the tiles
            // never overlap it.
            this.Controls.Add(header);

            // カテゴリ・カードのレイアウト定数
            int startX = 24;
            // The column x positions are startX + (colWidth + gap) × i, which gives 24, 310, 596
            // and 882 for i = 0 to 3.
            int colWidth = 270;
            int cardH = 118;
            int gap = 16;

            // ====================================================
            // カテゴリ1: スタッフ・労務・給与
            // ====================================================
            int curY = 84;
            // Each section gives 32 px to its heading, then a card row of cardH, then an 18 px
            // gap. The headings land at 84, 252 and 420, and the card rows at 116, 284 and 452.
            this.Controls.Add(CreateSectionLabel("■ スタッフ・労務・給与", new Point(startX, curY)));
            curY += 32;

            // Only the MenuAction argument decides what a click reports; the icon, texts and
            // colour are display only.
            this.Controls.Add(CreateTileCard(MenuAction.CastBack, PosVectorIcons.IconKind.CastBack, "バック集計",
                "指名・ドリンク・ボトル\nバック集計と明細印刷",
                Color.FromArgb(217, 119, 6),
                new Point(startX, curY), new Size(colWidth, cardH)));

            this.Controls.Add(CreateTileCard(MenuAction.Payroll, PosVectorIcons.IconKind.Payroll, "給与計算・明細",
                "時給・深夜割増・源泉税\n月次一覧／個人明細出力",
                Color.FromArgb(5, 122, 85),
                new Point(startX + (colWidth + gap), curY), new Size(colWidth, cardH)));

            this.Controls.Add(CreateTileCard(MenuAction.Shift, PosVectorIcons.IconKind.Shift, "月間シフト表",
                "出勤予定・勤怠連携\nシフト表Excel出力",
                Color.FromArgb(16, 185, 129),
                new Point(startX + (colWidth + gap) * 2, curY), new Size(colWidth, cardH)));

            this.Controls.Add(CreateTileCard(MenuAction.Staff, PosVectorIcons.IconKind.Staff, "従業員管理",
                "スタッフ・時給・バック率\n応援QRコード発行",
                Color.FromArgb(79, 70, 229),
                new Point(startX + (colWidth + gap) * 3, curY), new Size(colWidth, cardH)));

            // ====================================================
            // カテゴリ2: 経理・オーナー・系列店
            // ====================================================
            curY += cardH + 18;
            this.Controls.Add(CreateSectionLabel("■ 経理・オーナー・系列店", new Point(startX, curY)));
            curY += 32;

            this.Controls.Add(CreateTileCard(MenuAction.Expense, PosVectorIcons.IconKind.Expense, "経費・領収書入力",
                "領収書スキャン・経費登録\n月次経費一覧・帳票反映",
                Color.FromArgb(190, 18, 60),
                new Point(startX, curY), new Size(colWidth, cardH)));

            this.Controls.Add(CreateTileCard(MenuAction.SalesReport, PosVectorIcons.IconKind.Sales, "売上・税務帳票",
                "月次売上・税理士Excel\n弥生／freee／MF仕訳CSV",
                Color.FromArgb(37, 99, 235),
                new Point(startX + (colWidth + gap), curY), new Size(colWidth, cardH)));

            this.Controls.Add(CreateTileCard(MenuAction.OwnerReport, PosVectorIcons.IconKind.OwnerLine, "オーナー連携・LINE",
                "日報・月次PLサマリー\nメール／公式LINE配信",
                Color.FromArgb(13, 148, 136),
                new Point(startX + (colWidth + gap) * 2, curY), new Size(colWidth, cardH)));

            this.Controls.Add(CreateTileCard(MenuAction.GroupDashboard, PosVectorIcons.IconKind.GroupShop, "系列店・応援管理",
                "複数店舗の売上合算\n応援スタッフ精算管理",
                Color.FromArgb(109, 40, 217),
                new Point(startX + (colWidth + gap) * 3, curY), new Size(colWidth, cardH)));


            // ====================================================
            // カテゴリ3: 店舗・マスタ・システム
            // ====================================================
            curY += cardH + 18;
            this.Controls.Add(CreateSectionLabel("■ 店舗・マスタ・システム", new Point(startX, curY)));
            curY += 32;

            this.Controls.Add(CreateTileCard(MenuAction.Item, PosVectorIcons.IconKind.Item, "商品管理",
                "ドリンク・ボトル・フード\nメニューと価格登録",
                Color.FromArgb(234, 88, 12),
                new Point(startX, curY), new Size(colWidth, cardH)));

            // The text badge appears only for a positive count; for example, 3 gives "要発注 3件". A
            // null value makes CreateTileCard skip the badge label entirely.
            string invBadge = _lowStockCount > 0 ? $"要発注 {_lowStockCount}件" : null;
            // When any item is out of stock, the first colour is used; otherwise the second one
            // is. Either way, it matters only if invBadge is not null.
            Color invBadgeColor = _hasOutOfStock ? Color.FromArgb(220, 38, 38) : Color.FromArgb(217, 119, 6);
            this.Controls.Add(CreateTileCard(MenuAction.Inventory, PosVectorIcons.IconKind.Inventory, "仕入・在庫管理",
                "バーコード仕入・棚卸\n在庫アラート・要発注",
                Color.FromArgb(180, 83, 9),
                new Point(startX + (colWidth + gap), curY), new Size(colWidth, cardH),
                invBadge, invBadgeColor, _lowStockCount));

            this.Controls.Add(CreateTileCard(MenuAction.Shop, PosVectorIcons.IconKind.Shop, "店舗管理",
                "店名・住所・電話番号\nインボイス・営業時間",
                Color.FromArgb(15, 118, 110),
                new Point(startX + (colWidth + gap) * 2, curY), new Size(colWidth, cardH)));

            this.Controls.Add(CreateTileCard(MenuAction.Config, PosVectorIcons.IconKind.Config, "システム設定",
                "税率・レシートプリンタ\nLINE連携・表示設定",
                Color.FromArgb(71, 85, 105),
                new Point(startX + (colWidth + gap) * 3, curY), new Size(colWidth, cardH)));
        }

        /// <summary>
        /// Maps AppLocalizer.CurrentLanguage to a name written in its own script; every value not
        /// listed, Japanese included, falls through to the default label.
        /// </summary>
        private static string GetCurrentLanguageDisplay()
        {
            switch (AppLocalizer.CurrentLanguage)
            {
                case AppLanguage.ZhTw: return "繁體中文";
                case AppLanguage.ZhCn: return "简体中文";
                case AppLanguage.En:   return "English";
                default:               return "日本語";
            }
        }

        /// <summary>
        /// Static because it uses only its arguments; the label sizes itself to the text, so long
        /// headings are never clipped.
        /// </summary>
        private static Label CreateSectionLabel(string text, Point loc)
        {
            return new Label
            {
                AutoSize = true,
                Location = loc,
                ForeColor = Color.FromArgb(51, 65, 85),
                Font = new Font("メイリオ", 12F, FontStyle.Bold),
                Text = text
            };
        }

        /// <summary>
        /// Returns a Panel that acts as one clickable tile; the caller must add it to the form. The
        /// optional badge arguments are used only by the inventory tile, and the badge label is
        /// created only when badgeText is non-empty.
        /// </summary>
        private Panel CreateTileCard(MenuAction action, PosVectorIcons.IconKind iconKind,
            string title, string desc, Color accentColor, Point loc, Size size,
            string badgeText = null, Color? badgeColor = null, int iconBadgeCount = 0)
        {
            Color normalBg = Color.White;
            Color hoverBg = Color.FromArgb(239, 246, 255); // 優しいブルー
            Color normalBorder = Color.FromArgb(203, 213, 225);
            // Each call gets its own captured isHovered, shared by this card's Paint and mouse
            // handlers, so hovering one tile never changes the look of another.
            bool isHovered = false;

            Panel card = new Panel
            {
                Location = loc,
                Size = size,
                BackColor = normalBg,
                Cursor = Cursors.Hand
            };

            // The border colour and width are chosen here at paint time from isHovered, which is
            // why the hover handlers must call Invalidate.
            card.Paint += (s, e) =>
            {
                e.Graphics.SmoothingMode = SmoothingMode.AntiAlias;
                Rectangle r = new Rectangle(1, 1, card.Width - 3, card.Height - 3);
                using (Pen pen = new Pen(isHovered ? accentColor : normalBorder, isHovered ? 2.2f : 1.2f))
                {
                    e.Graphics.DrawRectangle(pen, r);
                }
                // アクセントカラーの左端バー
                using (SolidBrush ab = new SolidBrush(accentColor))
                {
                    // The accent bar is painted in both states, so only the surrounding border
                    // signals hover.
                    e.Graphics.FillRectangle(ab, 2, 2, 5, card.Height - 4);
                }
            };

            // ベクターアイコン
            PictureBox pb = new PictureBox
            {
                Location = new Point(16, 33),
                Size = new Size(48, 48),
                SizeMode = PictureBoxSizeMode.Zoom,
                BackColor = Color.Transparent,
                Cursor = Cursors.Hand,
                Image = PosVectorIcons.Create(iconKind, 48, false, iconBadgeCount)
            };

            // タイトルラベル
            Label lblTitle = new Label
            {
                Location = new Point(74, 18),
                Size = new Size(size.Width - 82, 30),
                ForeColor = Color.FromArgb(15, 23, 42),
                Font = new Font("メイリオ", 13.5F, FontStyle.Bold),
                BackColor = Color.Transparent,
                Cursor = Cursors.Hand,
                Text = title
            };

            // 説明文ラベル
            Label lblDesc = new Label
            {
                Location = new Point(74, 52),
                Size = new Size(size.Width - 82, 38),
                ForeColor = Color.FromArgb(100, 116, 139),
                Font = new Font("メイリオ", 9F, FontStyle.Regular),
                BackColor = Color.Transparent,
                Cursor = Cursors.Hand,
                Text = desc
            };

            // Children are added before the badge and before the event loop, so the loop also
            // wires the badge.
            card.Controls.Add(pb);
            card.Controls.Add(lblTitle);
            card.Controls.Add(lblDesc);

            // バッジ
            if (!string.IsNullOrEmpty(badgeText))
            {
                Label lblBadge = new Label
                {
                    AutoSize = false,
                    Location = new Point(size.Width - 88, 91),
                    Size = new Size(78, 20),
                    BackColor = badgeColor ?? Color.FromArgb(220, 38, 38),
                    ForeColor = Color.White,
                    Font = new Font("メイリオ", 8.2F, FontStyle.Bold),
                    TextAlign = ContentAlignment.MiddleCenter,
                    Cursor = Cursors.Hand,
                    Text = badgeText
                };
                card.Controls.Add(lblBadge);
                // Puts the badge on top of the other children in z-order, so no sibling can cover
                // it.
                lblBadge.BringToFront();
            }

            // A click on a child control does not raise the panel's Click, so this one handler is
            // attached to the card and to every child. That way a click anywhere on the tile
            // selects it.
            EventHandler selectClick = (s, e) =>
            {
                this.SelectedAction = action;
                this.DialogResult = DialogResult.OK;
                this.Close();
            };
            EventHandler mouseEnter = (s, e) =>
            {
                isHovered = true;
                card.BackColor = hoverBg;
                // BackColor alone would repaint only the background; Invalidate also forces the
                // border to be redrawn in the hover style.
                card.Invalidate();
            };
            EventHandler mouseLeave = (s, e) =>
            {
                // Moving the pointer from the card onto one of its labels raises MouseLeave even
                // though the pointer is still on the tile. Checking the real cursor position
                // against the card's client rectangle keeps the hover state until the pointer
                // actually leaves the tile.
                Point pt = card.PointToClient(Cursor.Position);
                if (!card.ClientRectangle.Contains(pt))
                {
                    isHovered = false;
                    card.BackColor = normalBg;
                    card.Invalidate();
                }
            };

            card.Click += selectClick;
            card.MouseEnter += mouseEnter;
            card.MouseLeave += mouseLeave;

            // Only direct children are wired, which covers everything here because none of the
            // icon, labels or badge have children of their own.
            foreach (Control ctrl in card.Controls)
            {
                ctrl.Click += selectClick;
                ctrl.MouseEnter += mouseEnter;
                ctrl.MouseLeave += mouseLeave;
            }

            // The card is not added to any container here; BuildUi adds each returned tile to the
            // form.
            return card;
        }
    }
}
