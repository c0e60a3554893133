/*
 * Runs the main point-of-sale window. On first show it reads the shop ID, resolves the business
 * day and its transaction database into CommonProperties, sets Open/Close from that day's
 * M_INVOICE row, and offers to open if the day is not running. Open inserts or reopens the row
 * with BILLED = 0. Close can turn unpaid slips into uncollected ones, prints the sales slip, sets
 * BILLED = 1, runs optional local and cloud backups and the owner report, then moves to the next
 * business day. Timers and MobileLinkServer events feed alert banners and owner reports on the UI
 * thread, and a key-timing buffer picks scanned coupon codes out of keyboard input.
 */
using System;
using System.IO;
using System.IO.Compression;
using System.Net.NetworkInformation;

using ObtaFen.Net.Controls;
using ObtaFen.Net.Classes.Controls;
using ObtaFen.Net.Forms;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Text;
using System.Threading.Tasks;
using System.Windows.Forms;
using System.Security;
using System.Data.SQLite;



namespace ObtaFen.Net.Classes
{
    /// <summary>
    /// Most handlers read and write the shared CommonProperties values (CurrentDate,
    /// CurrentDatabase, MasterDatabase). Each database call therefore uses whichever business day
    /// was resolved last.
    /// </summary>
    public class FormPos : Form
    {
        /// <summary>
        /// Created in InitializeModernToolTips after the toolbar is built, because it needs
        /// _btnManageMenu to exist.
        /// </summary>
        ModernToolTip? _modernToolTip;
        /// <summary>
        /// Assigned in ConfigureModernToolbar, which the constructor calls before anything reads
        /// it; the null-forgiving initializer only satisfies nullable analysis.
        /// </summary>
        ButtonEx _btnManageMenu = null!;
        /// <summary>
        /// Cached by UpdateInventoryAlertBadge so the management menu dialog can show stock
        /// warnings without querying again.
        /// </summary>
        int _lastLowStockCount;
        /// <summary>
        /// True when the last stock summary had at least one out-of-stock item; passed to
        /// FormManageMenu together with _lastLowStockCount.
        /// </summary>
        bool _lastHasOutOfStock;
        /// <summary>
        /// Ticks every 30 seconds once the form is shown, and is stopped and disposed in
        /// FormPos_FormClosing.
        /// </summary>
        System.Windows.Forms.Timer? _timeGuideTimer;
        /// <summary>
        /// Checks once a minute whether a live sales report is due; it is created only once, even
        /// if InitializeMobileLinkAndLiveLine runs again.
        /// </summary>
        System.Windows.Forms.Timer? _liveLineTimer;
        /// <summary>
        /// Created lazily by ShowMobileAlertBanner and reused for every later alert, so only one
        /// alert banner ever exists.
        /// </summary>
        Panel? _panelMobileAlert;
        Label? _lblMobileAlert;
        Button? _btnMobileAlertDismiss;
        /// <summary>
        /// Hides the alert banner after the per-message number of seconds. It is stopped before
        /// each new message, so a new alert restarts the countdown.
        /// </summary>
        System.Windows.Forms.Timer? _mobileAlertHideTimer;
        /// <summary>
        /// Created lazily by EnsureAndRefreshLicenseBanner and only shown or hidden after that.
        /// </summary>
        Panel? _panelLicenseBanner;
        Label? _lblLicenseBanner;
        /// <summary>
        /// Time of the last automatic live report. It is set to the start time when the timer is
        /// created, so the first report waits a full interval.
        /// </summary>
        DateTime _lastAutoLiveLineSentUtc = DateTime.MinValue;
        /// <summary>
        /// Collects printable characters typed while no text box has focus; an Enter key closes the
        /// collection and tests it as a coupon code.
        /// </summary>
        readonly StringBuilder _couponScanBuf = new StringBuilder();
        /// <summary>
        /// Time of the previous keystroke; a gap longer than 1.5 seconds discards the partial
        /// buffer.
        /// </summary>
        DateTime _couponLastKeyUtc = DateTime.MinValue;

        protected override CreateParams CreateParams
        {

            get
            {
                return base.CreateParams;

            }
        }

        /// <summary>
        /// The order here matters: the designer controls must exist before ConfigureModernToolbar
        /// restyles them, and the management button it creates must exist before tooltips are
        /// attached to it.
        /// </summary>
        public FormPos()
        {
            InitializeComponent();
            // KeyPreview lets the form's KeyPress handler see keystrokes before the focused child
            // control, which is how scanner input is caught anywhere on the screen.
            this.KeyPreview = true;
            this.KeyPress += FormPos_KeyPress;
            ConfigureModernToolbar();
            InitializeModernToolTips();
            Functions.RoundedCornersForm(this);
        }

        /// <summary>
        /// Replaces the designer toolbar with a single row of icon buttons. Buttons whose functions
        /// moved into the management menu are hidden but kept, because their click handlers are
        /// still called from that menu.
        /// </summary>
        private void ConfigureModernToolbar()
        {
            // Icon loading is best-effort: any failure leaves the designer icon in place and does
            // not stop startup.
            try
            {
                TitleBar1.Icon = PosVectorIcons.CreateAppEmblem(32);
                string iconPath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "icon.ico");
                // An icon.ico next to the executable takes priority; otherwise the icon embedded
                // in the executable is used.
                if (File.Exists(iconPath))
                {
                    Icon = new Icon(iconPath, 32, 32);
                }
                else
                {
                    Icon? appIcon = Icon.ExtractAssociatedIcon(Application.ExecutablePath);
                    if (appIcon != null)
                    {
                        Icon = appIcon;
                    }
                }
            }
            catch
            {
            }

            // Dark toolbar background that matches the darkSurface icons drawn for every button
            // below.
            PanelEx1.BackColor = Color.FromArgb(22, 27, 32);

            // 管理メニューへ統合したボタンはツールバーから隠す
            ButtonCastBack.Visible = false;
            ButtonShift.Visible = false;
            ButtonStaff.Visible = false;
            ButtonItem.Visible = false;
            ButtonInventory.Visible = false;
            ButtonShop.Visible = false;
            ButtonConfig.Visible = false;
            ButtonLanguage.Visible = false;

            // Shared colours for the middle buttons; Open, Close, Sales, the management menu and
            // Quit get their own colour sets.
            Color neutralBg = Color.FromArgb(38, 46, 54);
            Color neutralHover = Color.FromArgb(52, 63, 74);
            Color neutralFg = Color.FromArgb(241, 245, 249);

            // 左：営業状態制御（開店／閉店）
            StyleToolbarButton(
                ButtonOpen,
                "開店",
                PosVectorIcons.IconKind.Open,
                12,
                138,
                Color.FromArgb(19, 68, 56),
                Color.FromArgb(26, 92, 76),
                Color.FromArgb(209, 250, 229),
                true);

            StyleToolbarButton(
                ButtonClose,
                "閉店",
                PosVectorIcons.IconKind.Close,
                159,
                138,
                Color.FromArgb(72, 29, 41),
                Color.FromArgb(98, 39, 55),
                Color.FromArgb(255, 228, 230),
                true);

            // Buttons are laid out left to right with 9-pixel gaps: Open spans 12..150, Close
            // starts at 159 and ends at 297, and Reservation starts at 306.
            StyleToolbarButton(
                ButtonReservation,
                "予約管理",
                PosVectorIcons.IconKind.Reservation,
                306,
                184,
                neutralBg,
                neutralHover,
                neutralFg,
                true);

            StyleToolbarButton(
                ButtonHistory,
                "会計履歴",
                PosVectorIcons.IconKind.History,
                499,
                184,
                neutralBg,
                neutralHover,
                neutralFg,
                true);

            StyleToolbarButton(
                ButtonExUnCheck,
                "未収金",
                PosVectorIcons.IconKind.Uncollected,
                692,
                164,
                neutralBg,
                neutralHover,
                neutralFg,
                true);

            StyleToolbarButton(
                ButtonBottleKeep,
                "ボトル管理",
                PosVectorIcons.IconKind.BottleKeep,
                865,
                202,
                neutralBg,
                neutralHover,
                neutralFg,
                true);

            StyleToolbarButton(
                ButtonTimeCard,
                "タイムカード",
                PosVectorIcons.IconKind.TimeCard,
                1076,
                218,
                neutralBg,
                neutralHover,
                neutralFg,
                true);

            StyleToolbarButton(
                ButtonAnalysis,
                "売上・帳票",
                PosVectorIcons.IconKind.Sales,
                1303,
                198,
                Color.FromArgb(30, 50, 68),
                Color.FromArgb(41, 68, 94),
                Color.FromArgb(224, 242, 254),
                true);

            // Created in code rather than by the designer, and added to PanelEx1 before styling so
            // it sits on the toolbar like the other buttons.
            _btnManageMenu = new ButtonEx
            {
                Name = "ButtonManageMenu",
                Cursor = Cursors.Hand,
                TabIndex = 60,
                UseVisualStyleBackColor = false
            };
            // Every management action, including those of the hidden toolbar buttons, is reached
            // through this handler.
            _btnManageMenu.Click += ButtonManageMenu_Click;
            PanelEx1.Controls.Add(_btnManageMenu);

            // 右端：従業員は管理メニューへ統合し、ツールバーには管理メニュー＋右端配置のみ
            StyleToolbarButton(
                _btnManageMenu,
                "管理メニュー",
                PosVectorIcons.IconKind.ManageMenu,
                1510,
                230,
                Color.FromArgb(154, 110, 38),
                Color.FromArgb(180, 130, 46),
                Color.White,
                true);

            // Last button: 1749 + 136 = 1885, which stays inside PanelEx1's width of 1896.
            StyleToolbarButton(
                ButtonQuit,
                "終了",
                PosVectorIcons.IconKind.Quit,
                1749,
                136,
                Color.FromArgb(56, 28, 33),
                Color.FromArgb(82, 37, 44),
                Color.FromArgb(254, 202, 202),
                true);
        }

        /// <summary>
        /// Applies one shared look to a toolbar button: fixed top of 8 and height of 68 in a panel
        /// 84 high, with only x and width changing per button. Hover and pressed states both use
        /// hoverBg.
        /// </summary>
        private static void StyleToolbarButton(
            ButtonEx btn,
            string label,
            PosVectorIcons.IconKind iconKind,
            int x,
            int width,
            Color bg,
            Color hoverBg,
            Color fg,
            bool darkSurface)
        {
            // Forces visibility, so any button styled here shows even if it was hidden before.
            btn.Visible = true;
            btn.Location = new Point(x, 8);
            btn.Size = new Size(width, 68);
            btn.BackColor = bg;
            btn.ForeColor = fg;
            btn.FlatStyle = FlatStyle.Flat;
            btn.FlatAppearance.BorderSize = 0;
            btn.FlatAppearance.MouseOverBackColor = hoverBg;
            btn.FlatAppearance.MouseDownBackColor = hoverBg;
            btn.Font = new Font("メイリオ", 14.5f, FontStyle.Bold);
            // The leading space adds a small gap between the icon and the label, on top of the
            // padding.
            btn.Text = " " + label;
            // The icon is drawn at 34 pixels here; UpdateInventoryAlertBadge later redraws the
            // management icon at a scaled size with a stock badge.
            btn.Image = PosVectorIcons.Create(iconKind, 34, darkSurface);
            btn.ImageAlign = ContentAlignment.MiddleLeft;
            btn.TextAlign = ContentAlignment.MiddleLeft;
            btn.TextImageRelation = TextImageRelation.ImageBeforeText;
            btn.Padding = new Padding(10, 0, 6, 0);
            btn.CornerRadius = 10;
        }

        /// <summary>
        /// Shows the management menu and then runs the chosen action. Cancel or any result other
        /// than OK leaves the action as None, and the switch does nothing.
        /// </summary>
        private void ButtonManageMenu_Click(object? sender, EventArgs e)
        {
            FormManageMenu.MenuAction action = FormManageMenu.MenuAction.None;
            // The menu dialog is disposed before the chosen screen opens, so the two dialogs are
            // never stacked.
            using (FormManageMenu dialog = new FormManageMenu(_lastLowStockCount, _lastHasOutOfStock))
            {
                // The current low-stock count and out-of-stock flag were given to the menu above;
                // they are as fresh as the last UpdateInventoryAlertBadge call.
                if (dialog.ShowDialog(this) == DialogResult.OK)
                {
                    action = dialog.SelectedAction;
                }
            }
            switch (action)
            {
                // CastBack and Payroll open the same report form; the boolean argument chooses
                // which mode it opens in.
                case FormManageMenu.MenuAction.CastBack:
                    using (var r = new FormCastBackReport(false))
                    {
                        r.ShowDialog(this);
                    }
                    break;
                case FormManageMenu.MenuAction.Payroll:
                    using (var r = new FormCastBackReport(true))
                    {
                        r.ShowDialog(this);
                    }
                    break;
                case FormManageMenu.MenuAction.Shift:
                    // These cases reuse the click handlers of the hidden toolbar buttons, passing
                    // on the menu button's sender and arguments.
                    ButtonShift_Click(sender, e);
                    break;
                case FormManageMenu.MenuAction.Staff:
                    ButtonStaff_Click(sender, e);
                    break;
                case FormManageMenu.MenuAction.Expense:
                    {
                        // The expense screen receives the current calendar month as a six-digit
                        // year-and-month string built from the clock, not from the business date.
                        var f = new FormExpense(DateTime.Today.ToString("yyyyMM"));
                        try
                        {
                            f.ShowDialog(this);
                        }
                        finally
                        {
                            if (f != null) f.Dispose();
                        }
                    }
                    break;
                case FormManageMenu.MenuAction.SalesReport:
                    ButtonAnalysis_Click(sender, e);
                    break;
                case FormManageMenu.MenuAction.OwnerReport:
                    using (var r = new FormOwnerReport())
                    {
                        r.ShowDialog(this);
                    }
                    break;
                case FormManageMenu.MenuAction.GroupDashboard:
                    using (var r = new FormGroupDashboard())
                    {
                        r.ShowDialog(this);
                    }
                    break;
                case FormManageMenu.MenuAction.Item:
                    ButtonItem_Click(sender, e);
                    break;
                case FormManageMenu.MenuAction.Inventory:
                    // After this returns, ButtonInventory_Click refreshes the stock badge.
                    ButtonInventory_Click(sender, e);
                    break;
                case FormManageMenu.MenuAction.Shop:
                    ButtonShop_Click(sender, e);
                    break;
                case FormManageMenu.MenuAction.Config:
                    ButtonConfig_Click(sender, e);
                    break;
                case FormManageMenu.MenuAction.Language:
                    ButtonLanguage_Click(sender, e);
                    break;
                case FormManageMenu.MenuAction.MobileLink:
                    // Uses the same shared server instance that InitializeMobileLinkAndLiveLine
                    // subscribes to and starts.
                    using (var r = new FormMobileLinkHub(MobileLinkServer.Shared))
                    {
                        r.ShowDialog(this);
                    }
                    break;
            }
        }

        /// <summary>
        /// 統合リッチツールチップ（ModernToolTip）を構築する。
        /// </summary>
        private void InitializeModernToolTips()
        {
            // 標準 ToolTip を抑止
            if (toolTip1 != null)
            {
                // The designer attached plain tooltips to every button. They are cleared and
                // switched off so they do not show on top of the rich ones.
                toolTip1.RemoveAll();
                toolTip1.Active = false;
            }

            // Built on the form's components container, like the designer tooltip.
            _modernToolTip = new ModernToolTip(this.components);

            // Each call gives a heading, a title, a detail line and an accent colour for one
            // visible toolbar button.
            _modernToolTip.SetRichTip(ButtonOpen, "OPEN", "開店処理", "本日の営業を開始し、座席入力を有効化", ModernToolTip.AccentEmerald);
            _modernToolTip.SetRichTip(ButtonClose, "CLOSE", "閉店・締め処理", "日次締め・集計・自動バックアップを実行", ModernToolTip.AccentCrimson);
            _modernToolTip.SetRichTip(ButtonReservation, "予約管理", "予約カレンダー", "来店予約の登録・一覧・座席割当を管理", ModernToolTip.AccentEmerald);
            _modernToolTip.SetRichTip(ButtonHistory, "会計履歴", "会計履歴・再発行", "過去の伝票・領収書の確認と再発行", ModernToolTip.AccentEmerald);
            _modernToolTip.SetRichTip(ButtonExUnCheck, "未収金", "未収金（売掛）一覧", "掛売・未精算の伝票を確認して入金消込", ModernToolTip.AccentAmber);
            _modernToolTip.SetRichTip(ButtonBottleKeep, "ボトル管理", "ボトルキープ管理", "顧客ごとのキープボトル・残量・期限管理", ModernToolTip.AccentEmerald);
            _modernToolTip.SetRichTip(ButtonTimeCard, "タイムカード", "スタッフ勤怠打刻", "出勤・退勤の打刻と出勤簿Excel出力", ModernToolTip.AccentEmerald);
            _modernToolTip.SetRichTip(ButtonAnalysis, "売上・帳票", "売上集計・税務帳票", "月次売上・伝票明細・税理士Excel・会計仕訳CSV", ModernToolTip.AccentSky);
            _modernToolTip.SetRichTip(_btnManageMenu, "管理メニュー", "労務・経理・マスタ・店舗設定", "バック／給与／シフト／従業員／経費／オーナーLINE／系列店／商品／在庫／店舗／設定", ModernToolTip.AccentSky);
            _modernToolTip.SetRichTip(ButtonQuit, "終了", "システム終了", "ObtaFen.Net を安全に終了します", ModernToolTip.AccentCrimson);
        }

        // バーコードリーダーからのクーポンコード入力を受け付ける
        private void FormPos_KeyPress(object sender, KeyPressEventArgs e)
        {
            // Typing into any text box is left alone, so ordinary data entry never fills the scan
            // buffer.
            if (this.ActiveControl is TextBoxBase)
            {
                return;
            }

            DateTime now = DateTime.UtcNow;
            // A barcode scanner sends its characters in a quick burst. Any gap over 1500 ms means
            // a fresh code is starting, so stale human keystrokes are dropped.
            if ((now - _couponLastKeyUtc).TotalMilliseconds > 1500d)
            {
                _couponScanBuf.Clear();
            }
            _couponLastKeyUtc = now;

            // The scanner ends a code with carriage return or line feed. The buffer is always
            // cleared here, whether or not the text is a coupon.
            if (e.KeyChar == '\r' || e.KeyChar == '\n')
            {
                string code = _couponScanBuf.ToString();
                _couponScanBuf.Clear();
                // Example: a quick burst of A, B, C, 1, 2, 3 then Enter gives the text ABC123 for
                // this check. If it fails, Enter is not consumed and passes through normally.
                if (CampaignManager.LooksLikeCouponCode(code))
                {
                    // Marks the Enter key as handled only for a real coupon, then gives the code
                    // to the seat area to apply.
                    e.Handled = true;
                    Inside1.TryApplyCampaignCoupon(code);
                }
                return;
            }

            // Control characters are not stored, and anything past 40 characters is dropped until
            // the next Enter or timeout.
            if (!char.IsControl(e.KeyChar) && _couponScanBuf.Length < 40)
            {
                _couponScanBuf.Append(e.KeyChar);
            }
            // Once the buffer holds the coupon prefix, the keys of the scan stay out of the focused
            // control.
            e.Handled = _couponScanBuf.ToString().StartsWith(CampaignManager.CouponPrefix, StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// Asks for confirmation before quitting. The question is stronger when a business day is
        /// set and its M_INVOICE row is still unbilled, meaning the day was never closed.
        /// </summary>
        private void ButtonQuit_Click(object sender, EventArgs e)
        {
            // With no current date the database check is skipped and the plain question is shown.
            if (FormMessageBox.Show((string.IsNullOrEmpty(CommonProperties.CurrentDate) ?
                    "システムを終了してもよろしいですか？"
                    : (DataAccess.Exists("SELECT 1 FROM M_INVOICE WHERE INVOICE_ID = @INVOICE_ID AND BILLED = 0",
                        [DataAccess.CreateParameter("@INVOICE_ID", CommonProperties.CurrentDate)])

                        ? "【" + CommonProperties.CurrentDate.ToDateString() + "】の締め処理が完了していません。"
                        + "\nシステムを終了してもよろしいですか？"

                        : "システムを終了してもよろしいですか？")),
                MessageBoxIcon.Question) == DialogResult.Yes)
            {

                // Close raises FormClosing, which stops the timers and the mobile link server
                // before Dispose runs.
                Close();
                Dispose();
            }
        }

        /// <summary>
        /// Runs the one-time startup after the window is painted, so the wait panel is visible
        /// during slow database work.
        /// </summary>
        private void FormPos_Shown(object sender, EventArgs e)
        {
            // Refresh paints the form before the long Initialize call blocks the UI thread.
            Refresh();
            WaitPanel1.TitleText = "初期設定中";
            WaitPanel1.Visible = true;
            WaitPanel1.BringToFront();

            try
            {
                // An exception hides the wait panel, is logged and shown, and the form stays open.
                // The time-guide timer below is still started.
                Initialize();
            }
            catch (Exception ex)
            {
                WaitPanel1.Visible = false;
                AppLogger.Error("FormPos.Initialize failed", ex);
                FormMessageBox.Show("初期設定中にエラーが発生しました。\n" + ex.Message, MessageBoxIcon.Error);
            }
            finally
            {
                WaitPanel1.Visible = false;
            }

            // Every 30 seconds, while the day is open, asks TimeGuideScheduler to print any time
            // guides that are due for the current business day.
            _timeGuideTimer = new System.Windows.Forms.Timer { Interval = 30000 };
            _timeGuideTimer.Tick += (s, ev) =>
            {
                // Only IsOpen is checked here; the business date and databases are read at each
                // tick, so a change of business day takes effect on the next tick.
                if (!Inside1.IsOpen) return;
                TimeGuideScheduler.CheckAndPrintDueGuides(
                    CommonProperties.MasterDatabase,
                    CommonProperties.CurrentDatabase,
                    CommonProperties.CurrentDate,
                    DateTime.Now,
                    actuallyPrint: true);
            };
            _timeGuideTimer.Start();
        }

        /// <summary>
        /// Activating the form always closes the magnifying glass overlay kept by MouseEvents.
        /// </summary>
        private void FormPos_Activated(object sender, EventArgs e)
        {
            MouseEvents.CloseMagnifyingGlass();
        }

        /// <summary>
        /// Stops and releases the time-guide timer. The mobile link cleanup is a separate
        /// FormClosing handler added in InitializeMobileLinkAndLiveLine.
        /// </summary>
        private void FormPos_FormClosing(object sender, FormClosingEventArgs e)
        {
            if (_timeGuideTimer != null)
            {
                _timeGuideTimer.Stop();
                _timeGuideTimer.Dispose();
                _timeGuideTimer = null;
            }
        }

        /// <summary>
        /// NetworkChange can raise this event off the UI thread. Invoke re-enters this handler on
        /// the UI thread, and the return stops the first call from touching controls.
        /// </summary>
        private void NetworkChange_NetworkAvailabilityChanged(object sender, NetworkAvailabilityEventArgs e)
        {
            if (this.InvokeRequired)
            {
                //UIスレッドで実行
                this.Invoke(new NetworkAvailabilityChangedEventHandler(NetworkChange_NetworkAvailabilityChanged), sender, e);
                return;
            }

            // Support and download buttons follow connectivity, and the global online flag is
            // updated for other code to read.
            ButtonSupport.Enabled = e.IsAvailable;
            ButtonDownload.Enabled = e.IsAvailable;
            CommonProperties.NetworkStateOnLine = e.IsAvailable;
            // The information panel is hidden on every change, whether the network came up or went
            // down.
            PanelExInformation.Visible = false;

        }

        // 開店
        private void ButtonOpen_Click(object sender, EventArgs e)
        {
            // Open handles the business-day resolution, the confirmation and the M_INVOICE update.
            Open();
        }

        // 閉店
        private void ButtonClose_Click(object sender, EventArgs e)
        {
            // 未会計がある場合、未収金伝票に移動確認/削除
            if (DataAccess.Exists("SELECT 1 FROM T_INVOICE WHERE DELETE_FLG = 0 AND ACCOUNTED = 0 AND UNCOLLECTED = 0 AND SUBSTR(INVOICE_ID,1,8) = @TARGET_DATE",
                [DataAccess.CreateParameter("@TARGET_DATE", CommonProperties.CurrentDate)], CommonProperties.CurrentDatabase))
            {
                // Answering No returns straight away, so the day cannot be closed while unpaid
                // slips are neither settled nor moved to receivables.
                if (FormMessageBox.Show("未会計伝票があります。\n未収金伝票として登録しますか？", MessageBoxIcon.Question).Equals(DialogResult.Yes))
                {
                    // 未会計の伝票を未収金処理する
                    DataAccess.Execute("UPDATE T_INVOICE SET UNCOLLECTED = 1 WHERE SUBSTR(INVOICE_ID,1,8) = @TARGET_DATE AND DELETE_FLG = 0 AND ACCOUNTED = 0",
                        [DataAccess.CreateParameter("@TARGET_DATE", CommonProperties.CurrentDate)], CommonProperties.CurrentDatabase);

                    // 未収金伝票の明細のうち CATEGORY_ID = -1 のものを削除する
                    DataAccess.Execute("DELETE FROM T_DETAIL WHERE INVOICE_ID IN(SELECT INVOICE_ID FROM T_INVOICE WHERE UNCOLLECTED = 1) AND CATEGORY_ID = -1",
                        CommonProperties.CurrentDatabase);

                    // 未収金伝票の商品在庫を消費する
                    string unpaidQuery = "SELECT INVOICE_ID FROM T_INVOICE WHERE SUBSTR(INVOICE_ID,1,8) = @TARGET_DATE AND DELETE_FLG = 0 AND UNCOLLECTED = 1";
                    // Uncollected slips for the target date are read back after the update, so
                    // stock is deducted for every one of them, including any marked uncollected
                    // earlier that day.
                    var dtUnpaid = DataAccess.Select(unpaidQuery, [DataAccess.CreateParameter("@TARGET_DATE", CommonProperties.CurrentDate)],
                        CommonProperties.CurrentDatabase);
                    foreach (DataRow row in dtUnpaid.Rows)
                    {
                        string invId = row["INVOICE_ID"].ToString();
                        // Deducts the item stock for each slip; master data is passed because item
                        // definitions live in the master database.
                        InventoryManager.DeductStockForInvoice(invId, CommonProperties.CurrentDatabase, CommonProperties.MasterDatabase);
                    }
                }
                else
                {
                    return;
                }
            }

            // 締め処理確認画面を開く
            using (FormTighteningConfirmation FormTightening = new FormTighteningConfirmation())// 締め処理の確認画面
            {
                // The confirmation screen works on the current business date. Its OwnerMemo is
                // read later for the owner report.
                FormTightening.TargetDate = CommonProperties.CurrentDate;

                // Everything below, including printing, closing, backups and reports, happens only
                // when the confirmation returns OK.
                if (FormTightening.ShowDialog(this).Equals(DialogResult.OK))
                {
                    // 売上票発行

                    if (DataAccess.Exists("SELECT 1 FROM V_DAILY_TOTALLING WHERE ID = @TARGET_DATE", [DataAccess.CreateParameter("@TARGET_DATE", CommonProperties.CurrentDate)], CommonProperties.CurrentDatabase))
                    {
                        WaitPanel1.TitleText = "売上票出力中";
                        WaitPanel1.Visible = true;
                        try
                        {
                            Print.CreateSalesSlip();
                        }
                        catch (Exception ex)
                        {
                            WaitPanel1.Visible = false;
                            AppLogger.Error("FormPos.CreateSalesSlip failed", ex);
                            FormMessageBox.Show("売上票の出力中にエラーが発生しました。\n" + ex.Message, MessageBoxIcon.Error);
                            return;
                        }
                        WaitPanel1.Visible = false;
                    }
                    // Setting BILLED = 1 on the day's M_INVOICE row is what marks the day as
                    // closed. If this update fails, none of the later steps run and the buttons
                    // keep their state.
                    if (DataAccess.Execute("UPDATE M_INVOICE SET BILLED = 1 WHERE INVOICE_ID = @INVOICE_ID", [DataAccess.CreateParameter("@INVOICE_ID", CommonProperties.CurrentDate)], ""))
                    {
                        // The buttons are swapped right after the close succeeds, so Open is
                        // available again even if a backup or report step fails.
                        ButtonOpen.Enabled = true;
                        ButtonClose.Enabled = false;

                        // 締め処理完了後に DB をバックアップ（設定画面の保存先）
                        string autoBackupMessage = string.Empty;
                        try
                        {
                            // Backup settings are read at close time, so changes made in settings
                            // during the day apply straight away.
                            BackupSettings backupCfg = DatabaseBackupManager.LoadSettings();
                            if (backupCfg.AutoBackupOnClose)
                            {
                                WaitPanel1.TitleText = "DB自動バックアップ中";
                                WaitPanel1.Visible = true;
                                Refresh();
                                // Runs synchronously with the wait panel visible; Refresh makes
                                // sure the panel is painted before the blocking copy.
                                BackupRunResult backupResult = DatabaseBackupManager.CreateBackupNow(backupCfg);
                                WaitPanel1.Visible = false;
                                AppLanguage bLang = AppLocalizer.CurrentLanguage;
                                // The message fragment follows the current UI language, with
                                // Japanese as the default branch, and counts the databases copied
                                // and the places they were saved to.
                                if (backupResult.Success)
                                {
                                    string okFrag = bLang switch
                                    {
                                        AppLanguage.En => $"\n(Auto DB backup saved: {backupResult.BackedUpDbCount} DBs -> {backupResult.SavedPaths.Count} locations)",
                                        AppLanguage.ZhCn => $"\n（数据库自动备份完成：{backupResult.BackedUpDbCount}个DB → {backupResult.SavedPaths.Count}处）",
                                        AppLanguage.ZhTw => $"\n（資料庫自動備份完成：{backupResult.BackedUpDbCount}個DB → {backupResult.SavedPaths.Count}處）",
                                        _ => $"\n（DB自動バックアップ完了：DB {backupResult.BackedUpDbCount}件 → {backupResult.SavedPaths.Count}箇所）"
                                    };
                                    autoBackupMessage = okFrag;
                                }
                                else
                                {
                                    string warnFrag = bLang switch
                                    {
                                        AppLanguage.En => "\n(* Auto DB backup warning - please check Backup settings)",
                                        AppLanguage.ZhCn => "\n（※数据库自动备份有警告，请在店铺设置查看备份界面）",
                                        AppLanguage.ZhTw => "\n（※資料庫自動備份有警告，請於店舖設定確認備份畫面）",
                                        _ => "\n（※DB自動バックアップに一部警告がありました。店舗設定のバックアップ画面をご確認ください）"
                                    };
                                    autoBackupMessage = warnFrag;
                                }

                                // 暗号化ZIPをクラウドへ
                                try
                                {
                                    CloudBackupSettings cloudCfg = CloudBackupManager.LoadSettings();
                                    if (cloudCfg.Enabled && cloudCfg.AutoUploadOnClose && cloudCfg.HasPassphrase)
                                    {
                                        // The first saved path is uploaded only when the local
                                        // backup succeeded and saved at least one copy; otherwise
                                        // null is passed to the upload call.
                                        string? zipForCloud = backupResult.Success && backupResult.SavedPaths.Count > 0
                                            ? backupResult.SavedPaths[0] : null;
                                        // The upload needs a passphrase and must be switched on
                                        // both globally and for close. Offline, it is skipped with
                                        // a note instead of an error.
                                        if (OwnerReportManager.IsOnline())
                                        {
                                            string cloudTitle = bLang switch
                                            {
                                                AppLanguage.En => "☁ Uploading Encrypted Cloud Backup (Do NOT Power Off)",
                                                AppLanguage.ZhCn => "☁ 云端加密备份上传中（请勿关闭电源）",
                                                AppLanguage.ZhTw => "☁ 雲端加密備份上傳中（請勿關閉電源）",
                                                _ => "☁ クラウド暗号化バックアップ送信中（電源を切らないでください）"
                                            };
                                            // Shows a modal progress window while the async upload
                                            // runs and returns its result, so the close flow waits
                                            // for it.
                                            CloudBackupUploadResult cloudRes = FormCloudTransferProgress.RunModal(
                                                this,
                                                cloudTitle,
                                                prog => CloudBackupManager.UploadBackupAsync(cloudCfg, zipForCloud, prog));
                                            // The result text is appended to the local backup
                                            // fragment, so the final message reports both
                                            // outcomes.
                                            if (cloudRes.Success)
                                            {
                                                autoBackupMessage += bLang switch
                                                {
                                                    AppLanguage.En => $"\n(☁ Encrypted cloud backup uploaded: {cloudRes.LicenseNo})",
                                                    AppLanguage.ZhCn => $"\n（☁ 加密云端备份完成：{cloudRes.LicenseNo}）",
                                                    AppLanguage.ZhTw => $"\n（☁ 加密雲端備份完成：{cloudRes.LicenseNo}）",
                                                    _ => $"\n（☁ 暗号化クラウド退避完了：{cloudRes.LicenseNo}）"
                                                };
                                            }
                                            else
                                            {
                                                autoBackupMessage += bLang switch
                                                {
                                                    AppLanguage.En => "\n(* Cloud backup skipped/failed; local/microSD backup preserved)",
                                                    AppLanguage.ZhCn => "\n（※加密云端备份未完成：已保留本地／microSD备份）",
                                                    AppLanguage.ZhTw => "\n（※加密雲端備份未完成：已保留本機／microSD備份）",
                                                    _ => "\n（※暗号化クラウド退避に失敗しましたが、ローカル／microSDバックアップは完了しています）"
                                                };
                                            }
                                        }
                                        else
                                        {
                                            autoBackupMessage += bLang switch
                                            {
                                                AppLanguage.En => "\n(Offline: cloud backup skipped; local/microSD saved)",
                                                AppLanguage.ZhCn => "\n（离线状态：已跳过云端备份，本地／microSD保护完成）",
                                                AppLanguage.ZhTw => "\n（離線狀態：已略過雲端備份，本機／microSD保護完成）",
                                                _ => "\n（オフラインのためクラウド退避はスキップしました／ローカル・microSD保存済）"
                                            };
                                        }
                                    }
                                }
                                catch
                                {
                                    // クラウド退避失敗でもローカル締めは成功のまま
                                }
                            }
                        }
                        catch
                        {
                            // Any exception from the local backup hides the wait panel and drops
                            // the backup note; the close itself has already succeeded.
                            WaitPanel1.Visible = false;
                        }

                        // 日報：締め完了後にオーナーへ共有／送信（設定による）
                        try
                        {
                            // Sends or saves the owner's daily report for the date that was just
                            // closed, using the memo typed in the confirmation screen. This runs
                            // before the business day is moved forward.
                            DailySendSummaryResult dsClose = OwnerReportManager.RunAutoDailyReportOnClose(
                                CommonProperties.MasterDatabase,
                                CommonProperties.CurrentDatabase,
                                CommonProperties.CurrentDate,
                                FormTightening.OwnerMemo);
                            // A note is added only when the report was saved to a folder or sent
                            // on at least one channel.
                            if (dsClose != null && (dsClose.SavedToFolder || dsClose.SentChannels.Count > 0))
                            {
                                // Sent channels are joined with a Japanese middle dot; when
                                // nothing was sent, the note says the report was saved to a folder
                                // only.
                                string repSummary = dsClose.SentChannels.Count > 0
                                    ? "送信済：" + string.Join("・", dsClose.SentChannels)
                                    : "フォルダ保存済（オフライン/保存専用）";
                                autoBackupMessage += $"\n（オーナー日報：{repSummary}）";
                            }
                        }
                        catch
                        {
                            // 日報送信の失敗は締め後の案内で伝えない
                        }

                        // 営業日・DB を新しい営業日へ更新
                        RefreshBusinessDayAndDatabase();

                        // A Yes answer closes the app. A No answer keeps it running with the seat
                        // area marked closed until Open is pressed.
                        if (FormMessageBox.Show("今日も一日お疲れ様でした。" + autoBackupMessage + "\nシステムを終了してよろしいですか？"
                            , MessageBoxIcon.Question)
                            .Equals(DialogResult.Yes))
                        {
                            // Returns after Dispose so nothing below touches the disposed form.
                            Close();
                            Dispose();
                            return;
                        }
                        // 未収金にした伝票のボタンを外し、開いている伝票だけを並べ直す
                        Inside1.Initialize();
                        // 終了しない場合は閉店状態にする
                        Inside1.IsOpen = false;
                    }
                }
            }
        }

        private void SubscriptionCheck()
        {
        }

        // 予約
        private void ButtonReservation_Click(object sender, EventArgs e)
        {
            // On OK, the reservation's customer, headcount and cast staff ID are handed to the
            // seat area for check-in.
            using (FormReservationCalendar FormReservationCalendar = new FormReservationCalendar())
            {
                if (FormReservationCalendar.ShowDialog(this) == DialogResult.OK)
                {
                    Inside1.SetCutomerInfo(FormReservationCalendar.CustomerInfo
                        , FormReservationCalendar.CheckInHeadCount
                        , FormReservationCalendar.CheckInCastStaffId);
                }
            }
        }

        // 過去
        private void ButtonHistory_Click(object sender, EventArgs e)
        {
            // History opens only if at least one transaction database file exists.
            if (Functions.GetDatabasesFileList().Count.Equals(0))
            {
                FormMessageBox.Show("履歴情報はありません", MessageBoxIcon.Information);
            }
            else
            {
                using (Form FormHistory = new FormHistory())
                {
                    FormHistory.ShowDialog(this);
                }
            }
        }

        // 未収金(売掛)
        private void ButtonExUnCheck_Click(object sender, EventArgs e)
        {
            using (Form FormUncollected = new FormAccountsReceivable())
            {
                FormUncollected.ShowDialog(this);
            }
        }

        // タイムカード
        private void ButtonTimeCard_Click(object sender, EventArgs e)
        {
            using (FormTimeCard f = new FormTimeCard())
            {
                // The time card receives today's calendar date from the clock in yyyyMMdd form.
                f.CurrentDate = DateTime.Now.ToString("yyyyMMdd");
                f.ShowDialog(this);
            }
        }

        // 売上（税務帳票画面）
        private void ButtonAnalysis_Click(object sender, EventArgs e)
        {
            using (FormTaxReport FormTaxReport = new FormTaxReport())
            {
                FormTaxReport.ShowDialog(this);
            }
        }

        // サポート
        private void ButtonSupport_Click(object sender, EventArgs e)
        {
        }

        // ダウンロード
        private void ButtonDownload_Click(object sender, EventArgs e)
        {

        }

        // 設定
        private void ButtonConfig_Click(object sender, EventArgs e)
        {
            using (Form FormControlPanel = new FormSetting())
            {
                FormControlPanel.ShowDialog(this);
            }
        }

        // シフト管理
        private void ButtonShift_Click(object sender, EventArgs e)
        {
            using (var form = new FormShiftSchedule())
            {
                form.ShowDialog(this);
            }
        }

        // 店舗情報
        private void ButtonShop_Click(object sender, EventArgs e)
        {
            using (Form FormShop = new FormShopMaintenance())
            {
                FormShop.ShowDialog(this);
            }
        }

        // 従業員情報
        private void ButtonStaff_Click(object sender, EventArgs e)
        {
            using (Form FormStaff = new FormStaffMaintenance())
            {
                FormStaff.ShowDialog(this);
            }
        }

        // 商品情報
        private void ButtonItem_Click(object sender, EventArgs e)
        {
            // Item edits can change stock thresholds, so the badge is recomputed after the dialog
            // closes.
            using (Form FormItem = new FormItemMaintenance())
            {
                FormItem.ShowDialog(this);
            }
            UpdateInventoryAlertBadge();
        }

        // 在庫管理（バーコード仕入れ・棚卸・要発注）
        private void ButtonInventory_Click(object sender, EventArgs e)
        {
            using (FormInventory FormInv = new FormInventory())
            {
                FormInv.ShowDialog(this);
            }
            // Stock may change during receiving or stocktaking, so the badge is refreshed when the
            // dialog closes.
            UpdateInventoryAlertBadge();
        }

        // 在庫アラート表示の更新
        private void UpdateInventoryAlertBadge()
        {
            // Returns early once the form is torn down, because events can still arrive during
            // shutdown.
            if (ButtonInventory == null || ButtonInventory.IsDisposed)
            {
                return;
            }
            // Called off the UI thread, it queues itself onto the UI thread with BeginInvoke.
            // Errors such as a missing handle are swallowed, so that update is skipped.
            if (InvokeRequired)
            {
                try
                {
                    BeginInvoke((Action)UpdateInventoryAlertBadge);
                }
                catch
                {
                }
                return;
            }

            // The counts are cached first so the management menu dialog sees the same figures as
            // the badge.
            LowStockAlertSummary summary = InventoryManager.GetLowStockAlertSummary("");
            _lastLowStockCount = summary.LowStockCount;
            _lastHasOutOfStock = summary.OutOfStockCount > 0;
            string uiFont = AppLocalizer.GetFontFamilyName(AppLocalizer.CurrentLanguage);

            // 管理メニューボタンのベクター（+ 緊急在庫時は警告バッジ）
            if (_btnManageMenu != null && !_btnManageMenu.IsDisposed)
            {
                // The icon size follows the form's scaling but never drops below 22 pixels.
                int scaledManageIcon = Math.Max(22, UiAutoScaler.ScaleInt(this, 34));
                _btnManageMenu.Image = PosVectorIcons.Create(
                    PosVectorIcons.IconKind.ManageMenu,
                    scaledManageIcon,
                    darkSurface: true,
                    lowStockCount: summary.LowStockCount);
                // 在庫不足時はボタン背景を警告色にする
                if (summary.LowStockCount > 0)
                {
                    // Any out-of-stock item uses the stronger warning colour; low stock alone uses
                    // the milder one. With no shortage the button gets back its normal colour.
                    _btnManageMenu.BackColor = summary.OutOfStockCount > 0
                        ? Color.FromArgb(153, 27, 27)
                        : Color.FromArgb(180, 83, 9);
                }
                else
                {
                    _btnManageMenu.BackColor = Color.FromArgb(154, 110, 38);
                }
            }

            // The hidden inventory button is still updated; its label shows the shortage count,
            // for example 在庫(3) in Japanese or LOW 3 in English.
            if (summary.LowStockCount > 0)
            {
                // 在庫不足時：警告色と件数付きで表示
                ButtonInventory.BackColor = summary.OutOfStockCount > 0
                    ? Color.FromArgb(192, 57, 43)
                    : Color.FromArgb(214, 114, 24);
                ButtonInventory.ForeColor = Color.White;
                ButtonInventory.Font = UiAutoScaler.CreateScaledFont(this, uiFont, 13.5f, FontStyle.Bold);
                // The font shrinks from 15.5 to 13.5 when a count is shown, so the longer label
                // fits in the button.
                ButtonInventory.Text = AppLocalizer.CurrentLanguage switch
                {
                    AppLanguage.ZhTw => $"庫存({summary.LowStockCount})",
                    AppLanguage.ZhCn => $"库存({summary.LowStockCount})",
                    AppLanguage.En => $"LOW {summary.LowStockCount}",
                    _ => $"在庫({summary.LowStockCount})"
                };
            }
            else
            {
                ButtonInventory.BackColor = Color.FromArgb(206, 224, 213);
                ButtonInventory.ForeColor = Color.FromArgb(25, 55, 45);
                ButtonInventory.Font = UiAutoScaler.CreateScaledFont(this, uiFont, 15.5f, FontStyle.Bold);
                ButtonInventory.Text = AppLocalizer.CurrentLanguage switch
                {
                    AppLanguage.ZhTw => "庫存",
                    AppLanguage.ZhCn => "库存",
                    AppLanguage.En => "Stock",
                    _ => "在庫"
                };
            }
        }

        // ボトル管理
        private void ButtonBottleKeep_Click(object sender, EventArgs e)
        {
            using (FormBottleKeep frm = new FormBottleKeep())
            {
                frm.ShowDialog(this);
            }
        }

        // 表示言語の切替（日 / 繁體 / 简体 / EN）
        private void ButtonLanguage_Click(object sender, EventArgs e)
        {
            // The picker starts on the current language; a cancelled picker changes nothing.
            using (FormLanguagePicker FormLang = new FormLanguagePicker(AppLocalizer.CurrentLanguage))
            {
                if (FormLang.ShowDialog(this) == DialogResult.OK)
                {
                    // The choice is saved to the database first, then every open form is updated.
                    AppLocalizer.SaveToDatabase(FormLang.SelectedLanguage);
                    UpdateLanguageButtonBadge();
                    // 開いているフォームへ即時反映
                    AppLocalizer.ApplyAllOpenForms();
                }
            }
        }

        /// <summary>
        /// Sets the language button's badge text and font. English uses 14.5 points and the other
        /// languages 15.5, both scaled to the form.
        /// </summary>
        private void UpdateLanguageButtonBadge()
        {
            if (ButtonLanguage == null) return;
            ButtonLanguage.Text = AppLocalizer.GetToolbarBadgeText(AppLocalizer.CurrentLanguage);
            string family = AppLocalizer.GetFontFamilyName(AppLocalizer.CurrentLanguage);
            float sz = AppLocalizer.CurrentLanguage == AppLanguage.En ? 14.5f : 15.5f;
            ButtonLanguage.Font = UiAutoScaler.CreateScaledFont(this, family, sz, FontStyle.Bold);
        }

        // キャストバック
        private void ButtonCastBack_Click(object sender, EventArgs e)
        {
            // The same report in non-payroll mode as the management menu's CastBack action.
            using (var form = new FormCastBackReport(false))
            {
                form.ShowDialog(this);
            }
        }

        /// <summary>ライセンス更新・試用のツールバー帯（赤＝期限超過猶予 / 琥珀＝更新提醒 / 濃紺＝試用・未認証）</summary>
        public void EnsureAndRefreshLicenseBanner()
        {
            if (this.IsDisposed) return;

            // The banner is docked to the top and added after the other controls; BringToFront
            // gives it docking priority at the top edge.
            if (_panelLicenseBanner == null)
            {
                _panelLicenseBanner = new Panel
                {
                    Dock = DockStyle.Top,
                    Height = 32,
                    Cursor = Cursors.Hand,
                    Visible = false
                };
                _lblLicenseBanner = new Label
                {
                    Dock = DockStyle.Fill,
                    Font = new Font("Yu Gothic UI", 10f, FontStyle.Bold),
                    ForeColor = Color.White,
                    TextAlign = ContentAlignment.MiddleCenter,
                    Cursor = Cursors.Hand
                };
                // Clicking either the panel or its label opens the license dialog. The banner is
                // re-evaluated afterwards, so activating a license hides it at once.
                EventHandler openLicense = (s, ev) =>
                {
                    using (FormLicense f = new FormLicense(false, false))
                    {
                        f.ShowDialog(this);
                    }
                    // ライセンス登録後は即座に再評価（有効化されれば帯を隠す）
                    EnsureAndRefreshLicenseBanner();
                };
                _panelLicenseBanner.Click += openLicense;
                _lblLicenseBanner.Click += openLicense;
                _panelLicenseBanner.Controls.Add(_lblLicenseBanner);
                Controls.Add(_panelLicenseBanner);
                _panelLicenseBanner.BringToFront();
            }

            // When the evaluated status does not call for a banner, the banner is hidden and
            // nothing else changes.
            LicenseStatus st = LicenseManager.Evaluate();
            if (!st.ShouldShowPosBanner)
            {
                _panelLicenseBanner.Visible = false;
                return;
            }

            // 言語別フォント
            string uiFont = AppLocalizer.GetFontFamilyName(AppLocalizer.CurrentLanguage);
            // The font is rebuilt on each refresh, so a language change also switches to that
            // language's font family.
            _lblLicenseBanner!.Font = UiAutoScaler.CreateScaledFont(this, uiFont, 10f, FontStyle.Bold);

            AppLanguage lang = AppLocalizer.CurrentLanguage;
            // Grace period shows the days left before the grace period ends. ValidActive shows the
            // days until expiry. Any other status is treated as trial mode, with the trial end
            // date.
            if (st.Kind == LicenseStatusKind.GracePeriod)
            {
                _panelLicenseBanner.BackColor = Color.FromArgb(185, 28, 28);
                _lblLicenseBanner.ForeColor = Color.White;
                _lblLicenseBanner.Text = lang switch
                {
                    AppLanguage.En => $"[License Overdue - {st.GraceDaysRemaining} Grace Days Left] Click here to scan renewal QR / enter key",
                    AppLanguage.ZhCn => $"【授权已逾期・宽限剩{st.GraceDaysRemaining}天】 请点击此处扫描二维码或输入续费密钥",
                    AppLanguage.ZhTw => $"【授權已逾期・寬限剩{st.GraceDaysRemaining}天】 請點擊此處掃描QR碼或輸入續約金鑰",
                    _ => $"【ライセンス期限超過・猶予残{st.GraceDaysRemaining}日】 更新キーを入力してください（ここをクリック）"
                };
            }
            else if (st.Kind == LicenseStatusKind.ValidActive)
            {
                _panelLicenseBanner.BackColor = Color.FromArgb(180, 83, 9);
                _lblLicenseBanner.ForeColor = Color.White;
                _lblLicenseBanner.Text = lang switch
                {
                    AppLanguage.En => $"Renewal Notice: {st.DaysRemaining} days remaining (until {st.Payload?.ExpiresDate:yyyy/MM/dd})  |  Click to renew",
                    AppLanguage.ZhCn => $"授权续费提醒：距离到期剩余 {st.DaysRemaining} 天（至 {st.Payload?.ExpiresDate:yyyy/MM/dd}）  |  点击输入续费密钥",
                    AppLanguage.ZhTw => $"授權續約提醒：距離到期剩餘 {st.DaysRemaining} 天（至 {st.Payload?.ExpiresDate:yyyy/MM/dd}）  |  點擊輸入續約金鑰",
                    _ => $"ライセンス更新のご案内：有効期限まで残り {st.DaysRemaining} 日（{st.Payload?.ExpiresDate:yyyy/MM/dd} まで）  |  クリックして更新キー入力"
                };
            }
            else
            {
                _panelLicenseBanner.BackColor = Color.FromArgb(15, 23, 42);
                _lblLicenseBanner.ForeColor = Color.FromArgb(245, 215, 145);
                _lblLicenseBanner.Text = lang switch
                {
                    AppLanguage.En => $"◆ Trial Mode ({st.DaysRemaining} days left / until {st.TrialEndsDate:yyyy/MM/dd})  |  Click to Activate / Demo Reset",
                    AppLanguage.ZhCn => $"◆ 试用模式运行中（剩余 {st.DaysRemaining} 天 / 至 {st.TrialEndsDate:yyyy/MM/dd}）  |  点击进行授权认证・演示机重置",
                    AppLanguage.ZhTw => $"◆ 試用模式運作中（剩餘 {st.DaysRemaining} 天 / 至 {st.TrialEndsDate:yyyy/MM/dd}）  |  點擊進行授權認證・展示機重置",
                    _ => $"◆ 試用モード稼働中（残り {st.DaysRemaining} 日 / {st.TrialEndsDate:yyyy/MM/dd} まで）  |  クリックしてライセンス認証・デモ初期化"
                };
            }
            // Shown only after colour and text are set, so the banner never appears with stale
            // content.
            _panelLicenseBanner.Visible = true;
        }

        /// <summary>
        /// Startup sequence. Migrations and tables are prepared before any screen reads data, the
        /// business day is resolved before open or closed state is checked, and the prompt to open
        /// comes last, after the seat area and mobile link are ready.
        /// </summary>
        private void Initialize()
        {
            // An empty shop ID from the registry means a first run, which is handled below by the
            // new-shop screen.
            CommonProperties.ShopID = Functions.GetRegistry("SHOP_ID")?.ToString();

            CommonProperties.MasterDatabase = "ShopMaster.db";

            // Item master migration and the campaign table run before AppLocalizer reads its
            // setting from the database.
            ItemMasterMigration.EnsureMigrated();
            CampaignManager.EnsureTable();

            AppLocalizer.LoadFromDatabase();
            AppLocalizer.EnableAutoLocalize();
            // The language handler and the stock handler both check IsDisposed, because they
            // outlive the form if it is closed first.
            AppLocalizer.LanguageChanged += (s, ev) =>
            {
                if (IsDisposed) return;
                UpdateLanguageButtonBadge();
                UpdateInventoryAlertBadge();
                EnsureAndRefreshLicenseBanner();
                AppLocalizer.Apply(this);
            };
            InventoryManager.StockChanged += (s, ev) =>
            {
                if (IsDisposed) return;
                UpdateInventoryAlertBadge();
            };
            // Initial paint of badges and banner with the language that was just loaded;
            // LanguageChanged handles later switches.
            UpdateLanguageButtonBadge();
            UpdateInventoryAlertBadge();
            EnsureAndRefreshLicenseBanner();
            AppLocalizer.Apply(this);

            // The wait panel is hidden around the new-shop dialog so it does not cover the dialog,
            // and shown again for the rest of startup.
            if (string.IsNullOrEmpty(CommonProperties.ShopID))
            {
                // FormNewShopを開く前にwaitpanelを非表示にする
                WaitPanel1.Visible = false;
                NewShopOpeningProcess();
                WaitPanel1.Visible = true;
            }

            // Resolves the business day from the current time and makes sure its transaction
            // database file exists.
            BusinessDayResolution bday = RefreshBusinessDayAndDatabase();

            // ネットワーク監視イベント追加
            NetworkChange.NetworkAvailabilityChanged += NetworkChange_NetworkAvailabilityChanged;

            // 過去の営業日を開いたままにする案内
            if (bday.IsPastCalendarBusinessDay)
            {
                // A day before today that is still unclosed is reopened as it is; the user is told
                // to close it with CLOSE before moving on.
                WaitPanel1.Visible = false;
                FormMessageBox.Show(
                    "【" + bday.BusinessDate.ToDateString() + "】の締め処理が完了していないため、引き続き同じ営業日（" + bday.DatabaseFileName + "）で開きます。\n" +
                    "営業を終了して次の営業日へ切り替える場合は「CLOSE」から締め処理を行ってください。",
                    MessageBoxIcon.Warning);
            }

            // 開店または開店済みのチェック
            bool operational = DataAccess.Exists("SELECT 1 FROM M_INVOICE WHERE INVOICE_ID = @INVOICE_ID AND BILLED = 0", [DataAccess.CreateParameter("@INVOICE_ID", CommonProperties.CurrentDate)]);
            // The day counts as running when its M_INVOICE row exists with BILLED = 0; Open and
            // Close are enabled as opposites.
            ButtonOpen.Enabled = !operational;
            bool enableClose = operational;
            ButtonClose.Enabled = enableClose;

            // FormSuspendLayout holds layout while the seat area builds its controls and the
            // language is applied, and lets it resume at the end of the using block.
            using (new FormSuspendLayout(this))
            {
                Inside1.Initialize();
                AppLocalizer.Apply(this);
            }

            // The seat area's open flag matches the database state, since the designer default is
            // open.
            Inside1.IsOpen = operational;
            WaitPanel1.Visible = false;

            // モバイルオーダー受信サーバ・ライブ売上LINEタイマーの初期化
            InitializeMobileLinkAndLiveLine();

            if (!operational)// 未開店の場合、開店処理を促す
            {
                // Open asks for confirmation, so a day that has not started yet is offered at once
                // rather than left closed.
                Open();
            }
        }

        /// <summary>
        /// Wires the shared mobile server to this form, starts it if set to start on launch,
        /// creates the live report timer once, and starts the silent update check. Any failure is
        /// logged and does not block startup.
        /// </summary>
        private void InitializeMobileLinkAndLiveLine()
        {
            try
            {
                MobileLinkServer server = MobileLinkServer.Shared;
                // Each event is removed before it is added, so calling this more than once never
                // registers a handler twice.
                server.OrderReceived -= MobileLink_OrderReceived;
                server.OrderReceived += MobileLink_OrderReceived;
                server.SeatCallReceived -= MobileLink_SeatCallReceived;
                server.SeatCallReceived += MobileLink_SeatCallReceived;
                server.AttendancePunched -= MobileLink_AttendancePunched;
                server.AttendancePunched += MobileLink_AttendancePunched;

                // The server is started only when the setting asks for it and it is not already
                // running.
                if (server.Settings.AutoStartOnLaunch && !server.IsRunning)
                {
                    server.Start();
                }

                // ライブ売上LINE自動送信タイマー（60秒ごとに判定）
                if (_liveLineTimer == null)
                {
                    // The timer checks every 60 seconds, but LiveLineTimer_Tick sends only when
                    // the configured interval in minutes has passed.
                    _lastAutoLiveLineSentUtc = DateTime.UtcNow;
                    _liveLineTimer = new System.Windows.Forms.Timer { Interval = 60000 };
                    _liveLineTimer.Tick += LiveLineTimer_Tick;
                    _liveLineTimer.Start();
                }

                // The cleanup handler is also removed before it is added, so it runs once per
                // closing.
                FormClosing -= FormPos_CleanupMobileLink;
                FormClosing += FormPos_CleanupMobileLink;

                // 起動時にバックグラウンドで更新確認
                CheckForAppUpdateSilentlyInBackground();
            }
            catch (Exception ex)
            {
                // Errors here are logged and not shown, so POS use goes on without the mobile
                // link.
                AppLogger.Error("FormPos.InitializeMobileLinkAndLiveLine", ex);
            }
        }

        /// <summary>
        /// 起動後バックグラウンドで更新マニフェストを照会し、新バージョンがあればバナーで知らせる。
        /// オフラインや照会失敗時は何も表示しない。
        /// </summary>
        private void CheckForAppUpdateSilentlyInBackground()
        {
            try
            {
                AppUpdateSettings cfg = UpdateManager.LoadSettings();
                // No check runs unless startup checking is on, a manifest URL is set and the
                // machine is online. These tests run on the UI thread before any background work.
                if (!cfg.AutoCheckOnStartup || string.IsNullOrWhiteSpace(cfg.ManifestUrl)) return;
                if (!OwnerReportManager.IsOnline()) return;

                // The request runs on the thread pool and is not awaited, so the window never
                // waits for the network.
                _ = System.Threading.Tasks.Task.Run(async () =>
                {
                    try
                    {
                        // ConfigureAwait(false) continues on a pool thread, so UI work below must
                        // go through BeginInvoke.
                        AppUpdateCheckResult result = await UpdateManager.CheckForUpdateAsync(cfg.ManifestUrl)
                            .ConfigureAwait(false);
                        // A failed request, no update or a missing manifest all end silently.
                        if (result == null || !result.Success || !result.HasUpdate || result.Manifest == null)
                            return;
                        // BeginInvoke needs a window handle, so the form must still exist and have
                        // one; IsDisposed is checked again on the UI thread because the form can
                        // close in between.
                        if (IsDisposed || !IsHandleCreated) return;
                        BeginInvoke(new Action(() =>
                        {
                            if (IsDisposed) return;
                            // The version string is normalized before display and shown in a blue
                            // banner that hides itself after 25 seconds.
                            string ver = UpdateManager.NormalizeVersionString(result.Manifest.Version);
                            ShowMobileAlertBanner(
                                "⬆ 新バージョン v" + ver + " が公開されています（閉店後に「管理メニュー → システム設定 → アップデート確認」から安全更新できます）",
                                Color.FromArgb(29, 78, 216), 25);
                        }));
                    }
                    catch
                    {
                        // 通信・解析失敗は起動を阻害しない
                    }
                });
            }
            catch
            {
                // UpdateManager 失敗は起動を阻害しない
            }
        }

        /// <summary>
        /// Runs on FormClosing. It detaches and stops the mobile server, then stops and releases
        /// the live report and alert timers. Each part has its own try, so one failure does not
        /// skip the rest.
        /// </summary>
        private void FormPos_CleanupMobileLink(object? sender, FormClosingEventArgs e)
        {
            try
            {
                MobileLinkServer server = MobileLinkServer.Shared;
                server.OrderReceived -= MobileLink_OrderReceived;
                server.SeatCallReceived -= MobileLink_SeatCallReceived;
                server.AttendancePunched -= MobileLink_AttendancePunched;
                // The server is stopped only after the handlers are removed, so no event reaches a
                // closing form.
                server.Stop();
            }
            catch
            {
            }

            try
            {
                _liveLineTimer?.Stop();
                _liveLineTimer?.Dispose();
                _liveLineTimer = null;
            }
            catch
            {
            }

            try
            {
                _mobileAlertHideTimer?.Stop();
                _mobileAlertHideTimer?.Dispose();
                _mobileAlertHideTimer = null;
            }
            catch
            {
            }
        }

        /// <summary>
        /// Server events can arrive on other threads. BeginInvoke moves the work to the UI thread,
        /// and it needs a live handle, hence the early return.
        /// </summary>
        private void MobileLink_OrderReceived(object? sender, MobileOrderEventArgs ev)
        {
            if (IsDisposed || !IsHandleCreated) return;
            try
            {
                BeginInvoke(new Action(() =>
                {
                    // If the seat area is showing the slip that received the order, it reloads it;
                    // then an 18-second green banner and a system sound announce the order.
                    Inside1?.RefreshInvoiceIfViewing(ev.InvoiceId);
                    ShowMobileAlertBanner(ev.SummaryText, Color.FromArgb(6, 95, 70), 18);
                    try
                    {
                        System.Media.SystemSounds.Asterisk.Play();
                    }
                    catch
                    {
                    }
                }));
            }
            catch
            {
            }
        }

        private void MobileLink_SeatCallReceived(object? sender, MobileSeatCallEventArgs ev)
        {
            if (IsDisposed || !IsHandleCreated) return;
            try
            {
                BeginInvoke(new Action(() =>
                {
                    // A checkout call gets the amber colour, any other call the blue one. Autohide
                    // 0 keeps the banner until staff dismiss it.
                    Color bg = ev.CallType == "checkout"
                        ? Color.FromArgb(180, 83, 9)
                        : Color.FromArgb(29, 78, 216);
                    ShowMobileAlertBanner("🔔 " + ev.DisplayMessage, bg, 0);
                    try
                    {
                        System.Media.SystemSounds.Exclamation.Play();
                    }
                    catch
                    {
                    }
                }));
            }
            catch
            {
            }
        }

        private void MobileLink_AttendancePunched(object? sender, MobileAttendanceEventArgs ev)
        {
            if (IsDisposed || !IsHandleCreated) return;
            try
            {
                BeginInvoke(new Action(() =>
                {
                    // Clock-in and clock-out notices show for 12 seconds with no sound.
                    ShowMobileAlertBanner(
                        "🕒 " + ev.DisplayMessage,
                        Color.FromArgb(30, 58, 138),
                        12);
                }));
            }
            catch
            {
            }
        }

        /// <summary>
        /// Shows one message in the shared top banner, replacing any earlier one. autoHideSeconds
        /// of 0 or less keeps it until dismissed; a positive value sets the timer, for example 18
        /// becomes 18000 ms.
        /// </summary>
        private void ShowMobileAlertBanner(string message, Color bgColor, int autoHideSeconds)
        {
            if (IsDisposed) return;
            // The panel, label, dismiss button and hide timer are built only on the first alert.
            if (_panelMobileAlert == null)
            {
                _panelMobileAlert = new Panel
                {
                    Dock = DockStyle.Top,
                    Height = 44,
                    Visible = false
                };
                _btnMobileAlertDismiss = new Button
                {
                    Dock = DockStyle.Right,
                    Width = 112,
                    Text = "✕ 確認",
                    FlatStyle = FlatStyle.Flat,
                    BackColor = Color.FromArgb(15, 23, 42),
                    ForeColor = Color.White,
                    Font = new Font("メイリオ", 11f, FontStyle.Bold),
                    Cursor = Cursors.Hand
                };
                _btnMobileAlertDismiss.FlatAppearance.BorderSize = 0;
                // Dismissing hides the banner and stops the timer, so a pending auto-hide cannot
                // fire for a newer message.
                _btnMobileAlertDismiss.Click += (s, e) =>
                {
                    _panelMobileAlert.Visible = false;
                    _mobileAlertHideTimer?.Stop();
                };
                _lblMobileAlert = new Label
                {
                    Dock = DockStyle.Fill,
                    ForeColor = Color.White,
                    Font = new Font("メイリオ", 12.5f, FontStyle.Bold),
                    TextAlign = ContentAlignment.MiddleLeft,
                    Padding = new Padding(18, 0, 12, 0)
                };
                _panelMobileAlert.Controls.Add(_lblMobileAlert);
                _panelMobileAlert.Controls.Add(_btnMobileAlertDismiss);
                // Added to the form's controls docked at the top; BringToFront on each show keeps
                // it docked at the top edge.
                Controls.Add(_panelMobileAlert);
                // One timer is shared by all messages; its tick stops itself, so each auto-hide
                // fires once.
                _mobileAlertHideTimer = new System.Windows.Forms.Timer();
                _mobileAlertHideTimer.Tick += (s, e) =>
                {
                    _mobileAlertHideTimer.Stop();
                    if (_panelMobileAlert != null && !_panelMobileAlert.IsDisposed)
                    {
                        _panelMobileAlert.Visible = false;
                    }
                };
            }

            _panelMobileAlert.BackColor = bgColor;
            _lblMobileAlert!.Text = message;
            _panelMobileAlert.Visible = true;
            _panelMobileAlert.BringToFront();
            // Any running countdown is stopped first, so a banner that should stay is not hidden
            // by the previous message's timer.
            _mobileAlertHideTimer!.Stop();
            if (autoHideSeconds > 0)
            {
                _mobileAlertHideTimer.Interval = autoHideSeconds * 1000;
                _mobileAlertHideTimer.Start();
            }
        }

        /// <summary>
        /// Runs every minute. It sends a live sales summary to the owner's LINE target only while
        /// the day is open, the interval is at least 60 minutes, both the access token and target
        /// ID are set, and that many minutes have passed since the last send.
        /// </summary>
        private void LiveLineTimer_Tick(object sender, EventArgs e)
        {
            try
            {
                if (Inside1 == null || !Inside1.IsOpen) return;
                OwnerReportSettings cfg = OwnerReportManager.LoadSettings();
                int interval = cfg.LineLiveReportIntervalMinutes;
                // Intervals under 60 minutes, including zero, turn automatic sending off entirely.
                if (interval < 60) return;
                if (string.IsNullOrWhiteSpace(cfg.LineChannelAccessToken)
                    || string.IsNullOrWhiteSpace(cfg.LineOwnerTargetId))
                {
                    return;
                }
                // Example: with an interval of 120, a tick 90 minutes after the last send returns,
                // and the first tick at 120 minutes or later sends.
                if ((DateTime.UtcNow - _lastAutoLiveLineSentUtc).TotalMinutes < interval) return;
                // The time is recorded before the send, so a failed send is not retried until the
                // next full interval.
                _lastAutoLiveLineSentUtc = DateTime.UtcNow;

                // The business day and database names are copied on the UI thread, so the
                // background send uses the values from this tick even if a close changes them
                // meanwhile.
                string masterDb = CommonProperties.MasterDatabase;
                string txDb = CommonProperties.CurrentDatabase;
                string bday = CommonProperties.CurrentDate;
                // The send runs on the thread pool and is not awaited; its failures are swallowed
                // so the timer keeps running.
                _ = Task.Run(() =>
                {
                    try
                    {
                        OwnerReportManager.SendLiveStatusToOwnerLine(true,
                            out _, out _, cfg, masterDb, txDb, bday);
                    }
                    catch
                    {
                    }
                });
            }
            catch
            {
            }
        }

        /// <summary>
        /// 時刻から営業日と伝票DBを決定し CommonProperties に反映する。
        /// 開店時・締め後の再接続として呼び出す。
        /// </summary>
        private BusinessDayResolution RefreshBusinessDayAndDatabase()
        {
            // Resolves the business date and transaction database file from the master database
            // and the current time, writes both into CommonProperties and makes sure the file
            // exists. Initialize, Open and the close flow all depend on this.
            BusinessDayResolution bday = BusinessDayHelper.ResolveBusinessDayAndDatabase(
                CommonProperties.MasterDatabase,
                DateTime.Now);

            // CurrentDate and CurrentDatabase are set together, so queries that filter by the date
            // always hit the matching database file.
            CommonProperties.CurrentDate = bday.BusinessDate;
            CommonProperties.CurrentDatabase = bday.DatabaseFileName;
            BusinessDayHelper.EnsureTransactionDbFile(CommonProperties.CurrentDatabase);
            return bday;
        }

        /// <summary>
        /// 営業日文字列から伝票DBファイル名を取得する（委譲のみ）
        /// </summary>
        private string DateToDatabaseName(string date)
        {
            // Passes the date string to BusinessDayHelper.DateToDatabaseName.
            return BusinessDayHelper.DateToDatabaseName(date);
        }

        /// <summary>
        /// 営業日を算出する（時刻更新・再接続用）
        /// </summary>
        private void CalcCurrentDate()
        {
            // Same as RefreshBusinessDayAndDatabase, with the result thrown away.
            RefreshBusinessDayAndDatabase();
        }

        // 開店初回
        private void NewShopOpeningProcess()
        {
            // First-run shop setup. It is shown with no owner window, because Initialize calls it
            // while the main form is still starting up.
            using (Form form = new FormNewShop())
            {
                form.ShowDialog();
            }
        }

        // 開店
        private void Open()
        {
            try
            {
                // 時刻から営業日と DB を決定（閉店済みなら次の営業日へ切替）
                RefreshBusinessDayAndDatabase();

                string msg = string.Empty;
                bool already = false;
                // An existing M_INVOICE row for the date means the day was opened before, possibly
                // closed, so the prompt asks to resume instead of start.
                if (DataAccess.Exists($"SELECT 1 FROM M_INVOICE WHERE INVOICE_ID = @INVOICE_ID", [DataAccess.CreateParameter("@INVOICE_ID", CommonProperties.CurrentDate)]))
                {
                    msg = "【" + CommonProperties.CurrentDate.ToDateString() + "】の営業を再開します。\nよろしいですか？";
                    already = true;
                }
                else
                {
                    msg = "【" + CommonProperties.CurrentDate.ToDateString() + "】の営業を開始します。\nよろしいですか？";
                }

                if (FormMessageBox.Show(msg, MessageBoxIcon.Question) == DialogResult.Yes)
                {
                    // OKが押下された場合
                    if (!already)
                    {
                        // A new day gets its M_INVOICE row with SUB_ID 0 and BILLED 0; this row is
                        // what the close and quit checks test.
                        DataAccess.Execute("INSERT INTO M_INVOICE (INVOICE_ID, SUB_ID, BILLED) VALUES (@INVOICE_ID, 0, 0)",
                            [DataAccess.CreateParameter("@INVOICE_ID", CommonProperties.CurrentDate)]);
                    }
                    else
                    {
                        // Resuming sets BILLED back to 0, which undoes an earlier close for that
                        // same date.
                        DataAccess.Execute("UPDATE M_INVOICE SET BILLED = 0 WHERE INVOICE_ID = @INVOICE_ID",
                            [DataAccess.CreateParameter("@INVOICE_ID", CommonProperties.CurrentDate)]);
                    }
                    // Open is disabled and Close enabled only after the database row is written,
                    // which matches the rule used in Initialize.
                    ButtonOpen.Enabled = false;
                    ButtonClose.Enabled = true;
                    Inside1.IsOpen = true;

                }
                else
                {
                    // Declining leaves the seat area closed and tells the user to press Open
                    // later.
                    Inside1.IsOpen = false;
                    FormMessageBox.Show("営業を再開する場合は開店ボタンを押して下さい。", MessageBoxIcon.Information);
                }
            }
            catch (Exception ex)
            {
                AppLogger.Error("FormPos.Open failed", ex);
                FormMessageBox.Show("開店処理中にエラーが発生しました。\n" + ex.Message, MessageBoxIcon.Error);
            }

        }

        /// <summary>
        /// The components container also holds the designer tooltip and any component built on that
        /// container.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Container shared by the designer tooltip and ModernToolTip; Dispose releases it.
        /// </summary>
        private System.ComponentModel.IContainer? components = null;
        private TitleBar TitleBar1;
        private ButtonEx ButtonSupport;
        private ButtonEx ButtonOpen;
        private ButtonEx ButtonClose;
        private ButtonEx ButtonAnalysis;
        private ButtonEx ButtonShift;
        private ButtonEx ButtonTimeCard;
        private ButtonEx ButtonQuit;
        private ToolTip toolTip1;
        /// <summary>
        /// Seat and slip area. This form calls its Initialize, IsOpen, SetCutomerInfo,
        /// RefreshInvoiceIfViewing and TryApplyCampaignCoupon members.
        /// </summary>
        private Inside Inside1;
        private PanelEx PanelEx1;
        private ButtonEx ButtonHistory;
        private ButtonEx ButtonDownload;
        private ButtonEx ButtonConfig;
        private ButtonEx ButtonLanguage;
        private ButtonEx ButtonShop;
        private ButtonEx ButtonStaff;
        private ButtonEx ButtonItem;
        private ButtonEx ButtonInventory;
        private ButtonEx ButtonBottleKeep;
        private ButtonEx ButtonCastBack;
        private Label LabelInformation;
        private PanelEx PanelExInformation;
        /// <summary>
        /// Shown over the screen during startup, sales slip printing and local backup; always
        /// hidden again once the work ends or fails.
        /// </summary>
        private WaitPanel WaitPanel1;
        private ButtonEx ButtonExUnCheck;
        private ButtonEx ButtonReservation;

        /// <summary>
        /// Designer layout for a 1920 x 1280 borderless window. The constructor then restyles,
        /// moves or hides most toolbar buttons in ConfigureModernToolbar, so the positions and
        /// texts set here are not what appears on screen.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(FormPos));
            this.toolTip1 = new ToolTip(this.components);
            this.ButtonConfig = new ButtonEx();
            this.ButtonLanguage = new ButtonEx();
            this.ButtonShop = new ButtonEx();
            this.ButtonStaff = new ButtonEx();
            this.ButtonItem = new ButtonEx();
            this.ButtonInventory = new ButtonEx();
            this.ButtonBottleKeep = new ButtonEx();
            this.ButtonCastBack = new ButtonEx();
            this.ButtonDownload = new ButtonEx();
            this.ButtonHistory = new ButtonEx();
            this.ButtonQuit = new ButtonEx();
            this.ButtonOpen = new ButtonEx();
            this.ButtonSupport = new ButtonEx();
            this.ButtonAnalysis = new ButtonEx();
            this.ButtonShift = new ButtonEx();
            this.ButtonTimeCard = new ButtonEx();
            this.ButtonClose = new ButtonEx();
            this.ButtonExUnCheck = new ButtonEx();
            this.ButtonReservation = new ButtonEx();
            this.WaitPanel1 = new WaitPanel();
            this.PanelExInformation = new PanelEx();
            this.LabelInformation = new Label();
            this.TitleBar1 = new TitleBar();
            this.PanelEx1 = new PanelEx();
            this.Inside1 = new Inside();
            this.PanelExInformation.SuspendLayout();
            this.PanelEx1.SuspendLayout();
            this.SuspendLayout();
            // 
            // ButtonConfig
            // 
            this.ButtonConfig.BackColor = Color.FromArgb(206, 224, 213);
            this.ButtonConfig.Cursor = Cursors.Hand;
            this.ButtonConfig.FlatAppearance.BorderColor = Color.FromArgb(128, 128, 255);
            this.ButtonConfig.FlatAppearance.BorderSize = 0;
            this.ButtonConfig.FlatStyle = FlatStyle.Flat;
            this.ButtonConfig.Font = new Font("メイリオ", 15.5F, FontStyle.Bold);
            this.ButtonConfig.ForeColor = Color.FromArgb(25, 55, 45);
            this.ButtonConfig.Location = new Point(1546, 10);
            this.ButtonConfig.Name = "ButtonConfig";
            this.ButtonConfig.Size = new Size(102, 64);
            this.ButtonConfig.TabIndex = 49;
            this.ButtonConfig.Text = "設定";
            this.ButtonConfig.TextAlign = ContentAlignment.MiddleCenter;
            this.toolTip1.SetToolTip(this.ButtonConfig, "簡易設定を行います");
            this.ButtonConfig.UseVisualStyleBackColor = false;
            this.ButtonConfig.Click += new EventHandler(this.ButtonConfig_Click);
            // 
            // ButtonShop
            // 
            this.ButtonShop.BackColor = Color.FromArgb(206, 224, 213);
            this.ButtonShop.Cursor = Cursors.Hand;
            this.ButtonShop.FlatAppearance.BorderColor = Color.FromArgb(128, 128, 255);
            this.ButtonShop.FlatAppearance.BorderSize = 0;
            this.ButtonShop.FlatStyle = FlatStyle.Flat;
            this.ButtonShop.Font = new Font("メイリオ", 15.5F, FontStyle.Bold);
            this.ButtonShop.ForeColor = Color.FromArgb(25, 55, 45);
            this.ButtonShop.Location = new Point(1436, 10);
            this.ButtonShop.Name = "ButtonShop";
            this.ButtonShop.Size = new Size(102, 64);
            this.ButtonShop.TabIndex = 56;
            this.ButtonShop.Text = "店舗";
            this.ButtonShop.TextAlign = ContentAlignment.MiddleCenter;
            this.toolTip1.SetToolTip(this.ButtonShop, "店舗情報メンテナンスを行います");
            this.ButtonShop.UseVisualStyleBackColor = false;
            this.ButtonShop.Click += new EventHandler(this.ButtonShop_Click);
            // 
            // ButtonStaff
            // 
            this.ButtonStaff.BackColor = Color.FromArgb(206, 224, 213);
            this.ButtonStaff.Cursor = Cursors.Hand;
            this.ButtonStaff.FlatAppearance.BorderColor = Color.FromArgb(128, 128, 255);
            this.ButtonStaff.FlatAppearance.BorderSize = 0;
            this.ButtonStaff.FlatStyle = FlatStyle.Flat;
            this.ButtonStaff.Font = new Font("メイリオ", 15.5F, FontStyle.Bold);
            this.ButtonStaff.ForeColor = Color.FromArgb(25, 55, 45);
            this.ButtonStaff.Location = new Point(1106, 10);
            this.ButtonStaff.Name = "ButtonStaff";
            this.ButtonStaff.Size = new Size(102, 64);
            this.ButtonStaff.TabIndex = 52;
            this.ButtonStaff.Text = "従業員";
            this.ButtonStaff.TextAlign = ContentAlignment.MiddleCenter;
            this.toolTip1.SetToolTip(this.ButtonStaff, "従業員メンテナンスを行います");
            this.ButtonStaff.UseVisualStyleBackColor = false;
            this.ButtonStaff.Click += new EventHandler(this.ButtonStaff_Click);
            // 
            // ButtonItem
            // 
            this.ButtonItem.BackColor = Color.FromArgb(206, 224, 213);
            this.ButtonItem.Cursor = Cursors.Hand;
            this.ButtonItem.FlatAppearance.BorderColor = Color.FromArgb(128, 128, 255);
            this.ButtonItem.FlatAppearance.BorderSize = 0;
            this.ButtonItem.FlatStyle = FlatStyle.Flat;
            this.ButtonItem.Font = new Font("メイリオ", 15.5F, FontStyle.Bold);
            this.ButtonItem.ForeColor = Color.FromArgb(25, 55, 45);
            this.ButtonItem.Location = new Point(1216, 10);
            this.ButtonItem.Name = "ButtonItem";
            this.ButtonItem.Size = new Size(102, 64);
            this.ButtonItem.TabIndex = 53;
            this.ButtonItem.Text = "商品";
            this.ButtonItem.TextAlign = ContentAlignment.MiddleCenter;
            this.toolTip1.SetToolTip(this.ButtonItem, "商品メンテナンスを行います");
            this.ButtonItem.UseVisualStyleBackColor = false;
            this.ButtonItem.Click += new EventHandler(this.ButtonItem_Click);
            // 
            // ButtonInventory
            // 
            this.ButtonInventory.BackColor = Color.FromArgb(206, 224, 213);
            this.ButtonInventory.Cursor = Cursors.Hand;
            this.ButtonInventory.FlatAppearance.BorderColor = Color.FromArgb(128, 128, 255);
            this.ButtonInventory.FlatAppearance.BorderSize = 0;
            this.ButtonInventory.FlatStyle = FlatStyle.Flat;
            this.ButtonInventory.Font = new Font("メイリオ", 15.5F, FontStyle.Bold);
            this.ButtonInventory.ForeColor = Color.FromArgb(25, 55, 45);
            this.ButtonInventory.Location = new Point(1326, 10);
            this.ButtonInventory.Name = "ButtonInventory";
            this.ButtonInventory.Size = new Size(102, 64);
            this.ButtonInventory.TabIndex = 59;
            this.ButtonInventory.Text = "在庫";
            this.ButtonInventory.TextAlign = ContentAlignment.MiddleCenter;
            this.toolTip1.SetToolTip(this.ButtonInventory, "バーコード仕入れ・在庫管理・棚卸・要発注リスト");
            this.ButtonInventory.UseVisualStyleBackColor = false;
            this.ButtonInventory.Click += new EventHandler(this.ButtonInventory_Click);
            // 
            // ButtonBottleKeep
            // 
            this.ButtonBottleKeep.BackColor = Color.FromArgb(206, 224, 213);
            this.ButtonBottleKeep.Cursor = Cursors.Hand;
            this.ButtonBottleKeep.FlatAppearance.BorderColor = Color.FromArgb(128, 128, 255);
            this.ButtonBottleKeep.FlatAppearance.BorderSize = 0;
            this.ButtonBottleKeep.FlatStyle = FlatStyle.Flat;
            this.ButtonBottleKeep.Font = new Font("メイリオ", 15.5F, FontStyle.Bold);
            this.ButtonBottleKeep.ForeColor = Color.FromArgb(25, 55, 45);
            this.ButtonBottleKeep.Location = new Point(542, 10);
            this.ButtonBottleKeep.Name = "ButtonBottleKeep";
            this.ButtonBottleKeep.Size = new Size(102, 64);
            this.ButtonBottleKeep.TabIndex = 54;
            this.ButtonBottleKeep.Text = "ボトル";
            this.ButtonBottleKeep.TextAlign = ContentAlignment.MiddleCenter;
            this.toolTip1.SetToolTip(this.ButtonBottleKeep, "ボトルキープを管理します");
            this.ButtonBottleKeep.UseVisualStyleBackColor = false;
            this.ButtonBottleKeep.Click += new EventHandler(this.ButtonBottleKeep_Click);
            // 
            // ButtonCastBack
            // 
            this.ButtonCastBack.BackColor = Color.FromArgb(206, 224, 213);
            this.ButtonCastBack.Cursor = Cursors.Hand;
            this.ButtonCastBack.FlatAppearance.BorderColor = Color.FromArgb(128, 128, 255);
            this.ButtonCastBack.FlatAppearance.BorderSize = 0;
            this.ButtonCastBack.FlatStyle = FlatStyle.Flat;
            this.ButtonCastBack.Font = new Font("メイリオ", 15.5F, FontStyle.Bold);
            this.ButtonCastBack.ForeColor = Color.FromArgb(25, 55, 45);
            this.ButtonCastBack.Location = new Point(652, 10);
            this.ButtonCastBack.Name = "ButtonCastBack";
            this.ButtonCastBack.Size = new Size(102, 64);
            this.ButtonCastBack.TabIndex = 55;
            this.ButtonCastBack.Text = "バック";
            this.ButtonCastBack.TextAlign = ContentAlignment.MiddleCenter;
            this.toolTip1.SetToolTip(this.ButtonCastBack, "キャスト指名・ドリンクバックを集計します");
            this.ButtonCastBack.UseVisualStyleBackColor = false;
            this.ButtonCastBack.Click += new EventHandler(this.ButtonCastBack_Click);
            // 
            // ButtonDownload
            // 
            this.ButtonDownload.BackColor = Color.FromArgb(206, 224, 213);
            this.ButtonDownload.Cursor = Cursors.Hand;
            this.ButtonDownload.Enabled = false;
            this.ButtonDownload.FlatAppearance.BorderColor = Color.FromArgb(128, 128, 255);
            this.ButtonDownload.FlatAppearance.BorderSize = 0;
            this.ButtonDownload.FlatStyle = FlatStyle.Flat;
            this.ButtonDownload.Location = new Point(558, 12);
            this.ButtonDownload.Name = "ButtonDownload";
            this.ButtonDownload.Size = new Size(60, 60);
            this.ButtonDownload.TabIndex = 48;
            this.ButtonDownload.UseVisualStyleBackColor = false;
            this.ButtonDownload.Visible = false;
            this.ButtonDownload.Click += new EventHandler(this.ButtonDownload_Click);
            // 
            // ButtonHistory
            // 
            this.ButtonHistory.BackColor = Color.FromArgb(206, 224, 213);
            this.ButtonHistory.Cursor = Cursors.Hand;
            this.ButtonHistory.FlatAppearance.BorderColor = Color.FromArgb(128, 128, 255);
            this.ButtonHistory.FlatAppearance.BorderSize = 0;
            this.ButtonHistory.FlatStyle = FlatStyle.Flat;
            this.ButtonHistory.Font = new Font("メイリオ", 15.5F, FontStyle.Bold);
            this.ButtonHistory.ForeColor = Color.FromArgb(25, 55, 45);
            this.ButtonHistory.Location = new Point(322, 10);
            this.ButtonHistory.Name = "ButtonHistory";
            this.ButtonHistory.Size = new Size(102, 64);
            this.ButtonHistory.TabIndex = 47;
            this.ButtonHistory.Text = "履歴";
            this.ButtonHistory.TextAlign = ContentAlignment.MiddleCenter;
            this.toolTip1.SetToolTip(this.ButtonHistory, "履歴を参照します");
            this.ButtonHistory.UseVisualStyleBackColor = false;
            this.ButtonHistory.Click += new EventHandler(this.ButtonHistory_Click);
            // 
            // ButtonLanguage
            // 
            this.ButtonLanguage.BackColor = Color.FromArgb(196, 218, 236);
            this.ButtonLanguage.Cursor = Cursors.Hand;
            this.ButtonLanguage.FlatAppearance.BorderColor = Color.FromArgb(128, 128, 255);
            this.ButtonLanguage.FlatAppearance.BorderSize = 0;
            this.ButtonLanguage.FlatStyle = FlatStyle.Flat;
            this.ButtonLanguage.Font = new Font("メイリオ", 15.5F, FontStyle.Bold);
            this.ButtonLanguage.ForeColor = Color.FromArgb(20, 55, 95);
            this.ButtonLanguage.Location = new Point(1656, 10);
            this.ButtonLanguage.Name = "ButtonLanguage";
            this.ButtonLanguage.Size = new Size(102, 64);
            this.ButtonLanguage.TabIndex = 58;
            this.ButtonLanguage.Text = "言語";
            this.ButtonLanguage.TextAlign = ContentAlignment.MiddleCenter;
            this.toolTip1.SetToolTip(this.ButtonLanguage, "表示言語を切替します (日本語 / 繁體 / 简体 / EN)");
            this.ButtonLanguage.UseVisualStyleBackColor = false;
            this.ButtonLanguage.Click += new EventHandler(this.ButtonLanguage_Click);
            // 
            // ButtonQuit
            // 
            this.ButtonQuit.BackColor = Color.FromArgb(206, 224, 213);
            this.ButtonQuit.Cursor = Cursors.Hand;
            this.ButtonQuit.FlatAppearance.BorderColor = Color.FromArgb(128, 128, 255);
            this.ButtonQuit.FlatAppearance.BorderSize = 0;
            this.ButtonQuit.FlatStyle = FlatStyle.Flat;
            this.ButtonQuit.Font = new Font("メイリオ", 15.5F, FontStyle.Bold);
            this.ButtonQuit.ForeColor = Color.FromArgb(160, 45, 45);
            this.ButtonQuit.Location = new Point(1780, 10);
            this.ButtonQuit.Name = "ButtonQuit";
            this.ButtonQuit.Size = new Size(100, 64);
            this.ButtonQuit.TabIndex = 46;
            this.ButtonQuit.Text = "終了";
            this.ButtonQuit.TextAlign = ContentAlignment.MiddleCenter;
            this.toolTip1.SetToolTip(this.ButtonQuit, "システムを終了します");
            this.ButtonQuit.UseVisualStyleBackColor = false;
            this.ButtonQuit.Click += new EventHandler(this.ButtonQuit_Click);
            // 
            // ButtonOpen
            // 
            this.ButtonOpen.BackColor = Color.FromArgb(206, 224, 213);
            this.ButtonOpen.Cursor = Cursors.Hand;
            this.ButtonOpen.FlatAppearance.BorderColor = Color.FromArgb(128, 128, 255);
            this.ButtonOpen.FlatAppearance.BorderSize = 0;
            this.ButtonOpen.FlatStyle = FlatStyle.Flat;
            this.ButtonOpen.Image = (Image)resources.GetObject("ButtonOpen.Image");
            this.ButtonOpen.ImageAlign = ContentAlignment.MiddleCenter;
            this.ButtonOpen.Location = new Point(18, 10);
            this.ButtonOpen.Name = "ButtonOpen";
            this.ButtonOpen.Padding = new Padding(0);
            this.ButtonOpen.Size = new Size(82, 64);
            this.ButtonOpen.TabIndex = 42;
            this.ButtonOpen.TextAlign = ContentAlignment.BottomCenter;
            this.toolTip1.SetToolTip(this.ButtonOpen, "開店処理を実施します");
            this.ButtonOpen.UseVisualStyleBackColor = false;
            this.ButtonOpen.Click += new EventHandler(this.ButtonOpen_Click);
            // 
            // ButtonSupport
            // 
            this.ButtonSupport.BackColor = Color.FromArgb(206, 224, 213);
            this.ButtonSupport.Cursor = Cursors.Hand;
            this.ButtonSupport.Enabled = false;
            this.ButtonSupport.FlatAppearance.BorderColor = Color.FromArgb(128, 128, 255);
            this.ButtonSupport.FlatAppearance.BorderSize = 0;
            this.ButtonSupport.FlatStyle = FlatStyle.Flat;
            this.ButtonSupport.Location = new Point(492, 12);
            this.ButtonSupport.Name = "ButtonSupport";
            this.ButtonSupport.Size = new Size(60, 60);
            this.ButtonSupport.TabIndex = 41;
            this.ButtonSupport.UseVisualStyleBackColor = false;
            this.ButtonSupport.Visible = false;
            this.ButtonSupport.Click += new EventHandler(this.ButtonSupport_Click);
            // 
            // ButtonAnalysis
            // 
            this.ButtonAnalysis.BackColor = Color.FromArgb(206, 224, 213);
            this.ButtonAnalysis.Cursor = Cursors.Hand;
            this.ButtonAnalysis.FlatAppearance.BorderColor = Color.FromArgb(128, 128, 255);
            this.ButtonAnalysis.FlatAppearance.BorderSize = 0;
            this.ButtonAnalysis.FlatStyle = FlatStyle.Flat;
            this.ButtonAnalysis.Font = new Font("メイリオ", 15.5F, FontStyle.Bold);
            this.ButtonAnalysis.ForeColor = Color.FromArgb(25, 55, 45);
            this.ButtonAnalysis.Location = new Point(982, 10);
            this.ButtonAnalysis.Name = "ButtonAnalysis";
            this.ButtonAnalysis.Size = new Size(102, 64);
            this.ButtonAnalysis.TabIndex = 44;
            this.ButtonAnalysis.Text = "売上";
            this.ButtonAnalysis.TextAlign = ContentAlignment.MiddleCenter;
            this.toolTip1.SetToolTip(this.ButtonAnalysis, "売上集計・税務帳票・日報／月次レポート");
            this.ButtonAnalysis.UseVisualStyleBackColor = false;
            this.ButtonAnalysis.Click += new EventHandler(this.ButtonAnalysis_Click);
            // 
            // ButtonShift
            // 
            this.ButtonShift.BackColor = Color.FromArgb(206, 224, 213);
            this.ButtonShift.Cursor = Cursors.Hand;
            this.ButtonShift.FlatAppearance.BorderColor = Color.FromArgb(128, 128, 255);
            this.ButtonShift.FlatAppearance.BorderSize = 0;
            this.ButtonShift.FlatStyle = FlatStyle.Flat;
            this.ButtonShift.Font = new Font("メイリオ", 15.5F, FontStyle.Bold);
            this.ButtonShift.ForeColor = Color.FromArgb(25, 55, 45);
            this.ButtonShift.Location = new Point(872, 10);
            this.ButtonShift.Name = "ButtonShift";
            this.ButtonShift.Size = new Size(102, 64);
            this.ButtonShift.TabIndex = 57;
            this.ButtonShift.Text = "シフト";
            this.ButtonShift.TextAlign = ContentAlignment.MiddleCenter;
            this.toolTip1.SetToolTip(this.ButtonShift, "月間シフト表を作成・Excel出力します");
            this.ButtonShift.UseVisualStyleBackColor = false;
            this.ButtonShift.Click += new EventHandler(this.ButtonShift_Click);
            // 
            // ButtonTimeCard
            // 
            this.ButtonTimeCard.BackColor = Color.FromArgb(206, 224, 213);
            this.ButtonTimeCard.Cursor = Cursors.Hand;
            this.ButtonTimeCard.FlatAppearance.BorderColor = Color.FromArgb(128, 128, 255);
            this.ButtonTimeCard.FlatAppearance.BorderSize = 0;
            this.ButtonTimeCard.FlatStyle = FlatStyle.Flat;
            this.ButtonTimeCard.Font = new Font("メイリオ", 15.5F, FontStyle.Bold);
            this.ButtonTimeCard.ForeColor = Color.FromArgb(25, 55, 45);
            this.ButtonTimeCard.Location = new Point(762, 10);
            this.ButtonTimeCard.Name = "ButtonTimeCard";
            this.ButtonTimeCard.Size = new Size(102, 64);
            this.ButtonTimeCard.TabIndex = 45;
            this.ButtonTimeCard.Text = "勤怠";
            this.ButtonTimeCard.TextAlign = ContentAlignment.MiddleCenter;
            this.toolTip1.SetToolTip(this.ButtonTimeCard, "タイムカード");
            this.ButtonTimeCard.UseVisualStyleBackColor = false;
            this.ButtonTimeCard.Click += new EventHandler(this.ButtonTimeCard_Click);
            // 
            // ButtonClose
            // 
            this.ButtonClose.BackColor = Color.FromArgb(206, 224, 213);
            this.ButtonClose.Cursor = Cursors.Hand;
            this.ButtonClose.FlatAppearance.BorderColor = Color.FromArgb(128, 128, 255);
            this.ButtonClose.FlatAppearance.BorderSize = 0;
            this.ButtonClose.FlatStyle = FlatStyle.Flat;
            this.ButtonClose.Image = (Image)resources.GetObject("ButtonClose.Image");
            this.ButtonClose.ImageAlign = ContentAlignment.MiddleCenter;
            this.ButtonClose.Location = new Point(108, 10);
            this.ButtonClose.Name = "ButtonClose";
            this.ButtonClose.Padding = new Padding(0);
            this.ButtonClose.Size = new Size(82, 64);
            this.ButtonClose.TabIndex = 43;
            this.ButtonClose.TextAlign = ContentAlignment.BottomCenter;
            this.toolTip1.SetToolTip(this.ButtonClose, "閉店処理を実施します");
            this.ButtonClose.UseVisualStyleBackColor = false;
            this.ButtonClose.Click += new EventHandler(this.ButtonClose_Click);
            // 
            // ButtonExUnCheck
            // 
            this.ButtonExUnCheck.BackColor = Color.FromArgb(206, 224, 213);
            this.ButtonExUnCheck.Cursor = Cursors.Hand;
            this.ButtonExUnCheck.FlatAppearance.BorderColor = Color.FromArgb(128, 128, 255);
            this.ButtonExUnCheck.FlatAppearance.BorderSize = 0;
            this.ButtonExUnCheck.FlatStyle = FlatStyle.Flat;
            this.ButtonExUnCheck.Font = new Font("メイリオ", 15.5F, FontStyle.Bold);
            this.ButtonExUnCheck.ForeColor = Color.FromArgb(25, 55, 45);
            this.ButtonExUnCheck.Location = new Point(432, 10);
            this.ButtonExUnCheck.Name = "ButtonExUnCheck";
            this.ButtonExUnCheck.Size = new Size(102, 64);
            this.ButtonExUnCheck.TabIndex = 50;
            this.ButtonExUnCheck.Text = "未収";
            this.ButtonExUnCheck.TextAlign = ContentAlignment.MiddleCenter;
            this.toolTip1.SetToolTip(this.ButtonExUnCheck, "未収金一覧");
            this.ButtonExUnCheck.UseVisualStyleBackColor = false;
            this.ButtonExUnCheck.Click += new EventHandler(this.ButtonExUnCheck_Click);
            // 
            // ButtonReservation
            // 
            this.ButtonReservation.BackColor = Color.FromArgb(206, 224, 213);
            this.ButtonReservation.Cursor = Cursors.Hand;
            this.ButtonReservation.FlatAppearance.BorderColor = Color.FromArgb(128, 128, 255);
            this.ButtonReservation.FlatAppearance.BorderSize = 0;
            this.ButtonReservation.FlatStyle = FlatStyle.Flat;
            this.ButtonReservation.Font = new Font("メイリオ", 15.5F, FontStyle.Bold);
            this.ButtonReservation.ForeColor = Color.FromArgb(25, 55, 45);
            this.ButtonReservation.Location = new Point(212, 10);
            this.ButtonReservation.Name = "ButtonReservation";
            this.ButtonReservation.Size = new Size(102, 64);
            this.ButtonReservation.TabIndex = 51;
            this.ButtonReservation.Text = "予約";
            this.ButtonReservation.TextAlign = ContentAlignment.MiddleCenter;
            this.toolTip1.SetToolTip(this.ButtonReservation, "予約カレンダーを開きます");
            this.ButtonReservation.UseVisualStyleBackColor = false;
            this.ButtonReservation.Click += new EventHandler(this.ButtonReservation_Click);
            // 
            // WaitPanel1
            // 
            this.WaitPanel1.BackColor = Color.SlateGray;
            this.WaitPanel1.Font = new Font("メイリオ", 12F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(128)));
            this.WaitPanel1.Location = new Point(735, 540);
            this.WaitPanel1.MessageText = "しばらくお待ちください";
            this.WaitPanel1.Name = "WaitPanel1";
            this.WaitPanel1.Size = new Size(450, 200);
            this.WaitPanel1.TabIndex = 94;
            this.WaitPanel1.TitleText = "初期設定中";
            this.WaitPanel1.Visible = false;
            // 
            // PanelExInformation
            // 
            this.PanelExInformation.BackColor = Color.DimGray;
            this.PanelExInformation.Controls.Add(this.LabelInformation);
            this.PanelExInformation.Location = new Point(18, 48);
            this.PanelExInformation.Name = "PanelExInformation";
            this.PanelExInformation.Size = new Size(684, 84);
            this.PanelExInformation.TabIndex = 52;
            this.PanelExInformation.Visible = false;
            // 
            // LabelInformation
            // 
            this.LabelInformation.BackColor = Color.Transparent;
            this.LabelInformation.Dock = DockStyle.Fill;
            this.LabelInformation.Font = new Font("メイリオ", 18F, FontStyle.Bold, GraphicsUnit.Point, ((byte)(128)));
            this.LabelInformation.ForeColor = Color.Yellow;
            this.LabelInformation.Location = new Point(0, 0);
            this.LabelInformation.Name = "LabelInformation";
            this.LabelInformation.Size = new Size(756, 84);
            this.LabelInformation.TabIndex = 51;
            this.LabelInformation.TextAlign = ContentAlignment.MiddleCenter;
            // 
            // TitleBar1
            // 
            this.TitleBar1.BackColor = Color.Black;
            this.TitleBar1.CloseVisible = false;
            this.TitleBar1.Dock = DockStyle.Top;
            this.TitleBar1.Icon = (Image)resources.GetObject("TitleBar1.Icon");
            this.TitleBar1.Location = new Point(0, 0);
            this.TitleBar1.Name = "TitleBar1";
            this.TitleBar1.Padding = new Padding(4, 0, 4, 0);
            this.TitleBar1.Size = new Size(1920, 40);
            this.TitleBar1.SwitchOn = false;
            this.TitleBar1.TabIndex = 0;
            this.TitleBar1.TilteColor = Color.Black;
            this.TitleBar1.TilteForeColor = Color.WhiteSmoke;
            this.TitleBar1.TimeVisible = true;
            this.TitleBar1.Title = "ObtaFen.Net";
            this.TitleBar1.ZoomVisible = true;
            // 
            // PanelEx1
            // 
            this.PanelEx1.BackColor = Color.DimGray;
            this.PanelEx1.Controls.Add(this.ButtonReservation);
            this.PanelEx1.Controls.Add(this.ButtonExUnCheck);
            this.PanelEx1.Controls.Add(this.ButtonConfig);
            this.PanelEx1.Controls.Add(this.ButtonLanguage);
            this.PanelEx1.Controls.Add(this.ButtonShop);
            this.PanelEx1.Controls.Add(this.ButtonStaff);
            this.PanelEx1.Controls.Add(this.ButtonItem);
            this.PanelEx1.Controls.Add(this.ButtonInventory);
            this.PanelEx1.Controls.Add(this.ButtonBottleKeep);
            this.PanelEx1.Controls.Add(this.ButtonCastBack);
            this.PanelEx1.Controls.Add(this.ButtonDownload);
            this.PanelEx1.Controls.Add(this.ButtonHistory);
            this.PanelEx1.Controls.Add(this.ButtonQuit);
            this.PanelEx1.Controls.Add(this.ButtonOpen);
            this.PanelEx1.Controls.Add(this.ButtonSupport);
            this.PanelEx1.Controls.Add(this.ButtonAnalysis);
            this.PanelEx1.Controls.Add(this.ButtonShift);
            this.PanelEx1.Controls.Add(this.ButtonTimeCard);
            this.PanelEx1.Controls.Add(this.ButtonClose);
            this.PanelEx1.Location = new Point(12, 48);
            this.PanelEx1.Name = "PanelEx1";
            this.PanelEx1.Size = new Size(1896, 84);
            this.PanelEx1.TabIndex = 49;
            // 
            // Inside1
            // 
            this.Inside1.BackColor = Color.FromArgb(181, 195, 187);
            this.Inside1.Font = new Font("メイリオ", 12F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(128)));
            this.Inside1.IsClosed = false;
            this.Inside1.IsOpen = true;
            this.Inside1.Location = new Point(0, 132);
            this.Inside1.Name = "Inside1";
            this.Inside1.Size = new Size(1920, 1280);
            this.Inside1.TabIndex = 48;
            // 
            // FormPos
            // 
            this.AutoScaleMode = AutoScaleMode.None;
            this.BackColor = Color.FromArgb(181, 195, 187);
            this.ClientSize = new Size(1920, 1280);
            this.Controls.Add(this.WaitPanel1);
            this.Controls.Add(this.PanelExInformation);
            this.Controls.Add(this.TitleBar1);
            this.Controls.Add(this.PanelEx1);
            this.Controls.Add(this.Inside1);
            this.DoubleBuffered = true;
            this.Font = new Font("メイリオ", 12F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(128)));
            this.FormBorderStyle = FormBorderStyle.None;
            this.Icon = (Icon)resources.GetObject("$this.Icon");
            this.Name = "FormPos";
            this.StartPosition = FormStartPosition.CenterScreen;
            this.Text = "Form1";
            this.Activated += new EventHandler(this.FormPos_Activated);
            this.FormClosing += new FormClosingEventHandler(this.FormPos_FormClosing);
            this.Shown += new EventHandler(this.FormPos_Shown);
            this.PanelExInformation.ResumeLayout(false);
            this.PanelEx1.ResumeLayout(false);
            this.ResumeLayout(false);
        }
    }
}
