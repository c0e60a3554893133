/*
 * Shows a fixed-size modal dialog that reports a cloud transfer's stage, percentage and detail
 * text while the caller's asynchronous work runs. RunModal creates the dialog, starts the work
 * from the Shown event, sends each progress report through a Progress instance to UpdateProgress,
 * and closes the dialog when the task ends. The _allowClose flag is shared between the closing
 * guard and RunModal, so user attempts to close are cancelled until RunModal sets it. The result
 * or exception leaves the event handler through captured locals and is returned or rethrown once
 * ShowDialog returns.
 */
using System;
using System.Drawing;
using System.Threading.Tasks;
using System.Windows.Forms;
using ObtaFen.Net.Classes;

namespace ObtaFen.Net.Forms
{
    /// <summary>
    /// クラウド転送中の進捗を可視化する、操作を遮断するブロッキング (モーダル) の進捗ダイアログ。
    /// 転送処理は Task + IProgress<T> で非同期に実行し、進捗はこのダイアログへ反映する。
    /// 転送が終わるまで親画面へ制御が戻らないため、転送中の再操作を防ぐ。
    /// 進捗表示中は閉じるボタンを持たず、ユーザー操作では閉じられない (タスク完了後は自動で閉じる)。
    /// </summary>
    public class FormCloudTransferProgress : Form
    {
        private Label _lblTitle;
        private Label _lblPowerWarning;
        private Label _lblStage;
        private ProgressBar _progressBar;
        private Label _lblDetail;
        private Label _lblPrereq;
        /// <summary>
        /// This flag stays false until RunModal's finally block sets it, and OnFormClosing reads it
        /// to decide whether to cancel a user-initiated close.
        /// </summary>
        private bool _allowClose;

        public FormCloudTransferProgress(string titleText)
        {
            InitializeLayout(titleText);
            Functions.RoundedCornersForm(this);
        }

        /// <summary>言語依存文字列切替ヘルパー (他フォームと同一の ja/zh-Hant/zh-Hans/en 4言語対応方針)</summary>
        private static string L(string ja, string zhTw, string zhCn, string en)
        {
            // Picks one of the four strings by the current language; any value other than the
            // three listed cases, including Japanese, falls back to the first argument.
            switch (AppLocalizer.CurrentLanguage)
            {
                case AppLanguage.ZhTw: return zhTw;
                case AppLanguage.ZhCn: return zhCn;
                case AppLanguage.En: return en;
                default: return ja;
            }
        }

        protected override void OnFormClosing(FormClosingEventArgs e)
        {
            // Only closes with CloseReason.UserClosing are blocked, so closes for other reasons,
            // such as a Windows shutdown, still go through, and once _allowClose is true nothing
            // is cancelled here.
            if (!this._allowClose && e.CloseReason == CloseReason.UserClosing)
            {
                e.Cancel = true;
                return;
            }
            base.OnFormClosing(e);
        }

        private void InitializeLayout(string titleText)
        {
            string fontFamily = AppLocalizer.GetFontFamilyName(AppLocalizer.CurrentLanguage);
            // With scaling off, the pixel positions below stay as written at every DPI setting, so
            // the stacked blocks keep their gaps.
            this.AutoScaleMode = AutoScaleMode.None;
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.ControlBox = false; // 転送中は閉じられないよう閉じるボタンを非表示に固定する
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.ShowInTaskbar = false;
            this.StartPosition = FormStartPosition.CenterParent;
            // A height of 326 fits the lowest block, the banner at y 274 with height 34 ending at
            // 308, plus an 18-pixel bottom margin.
            this.ClientSize = new Size(680, 326);
            this.BackColor = Color.FromArgb(248, 250, 252); // Theme_Silver_Base
            this.Font = new Font(fontFamily, 10F, FontStyle.Regular);
            this.Text = titleText;

            // ---- ヘッダー帯 (転送種別を示すタイトル) ---- (Theme_Dark_Base)
            var headerPanel = new Panel
            {
                Dock = DockStyle.Top,
                Height = 58,
                BackColor = Color.FromArgb(15, 23, 42)
            };
            this._lblTitle = new Label
            {
                Location = new Point(22, 14),
                Size = new Size(636, 30),
                Font = new Font(fontFamily, 13.5F, FontStyle.Bold),
                ForeColor = Color.White,
                Text = titleText
            };
            var headerAccent = new Panel
            {
                Dock = DockStyle.Bottom,
                Height = 4,
                BackColor = Color.FromArgb(16, 185, 129)
            };
            headerPanel.Controls.Add(this._lblTitle);
            headerPanel.Controls.Add(headerAccent);
            this.Controls.Add(headerPanel);

            // ---- 電源・通信遮断警告ブロック (赤帯(Alert_Background/Alert_Border)＋左アクセント) ----
            var warningFrame = new Panel
            {
                Location = new Point(22, 74),
                Size = new Size(636, 74),
                BackColor = Color.FromArgb(254, 242, 242), // Alert_Background
                BorderStyle = BorderStyle.FixedSingle
            };
            var warningAccent = new Panel
            {
                Dock = DockStyle.Left,
                Width = 8,
                BackColor = Color.FromArgb(220, 38, 38) // Alert_Border
            };
            // The frame's top at y 74 leaves 16 pixels below the 58-pixel header, and this label
            // starts 20 pixels in to clear the 8-pixel accent strip on the frame's left edge.
            this._lblPowerWarning = new Label
            {
                Location = new Point(20, 8),
                Size = new Size(604, 58),
                Font = new Font(fontFamily, 11.2F, FontStyle.Bold),
                ForeColor = Color.FromArgb(153, 27, 27), // Alert_Text
                TextAlign = ContentAlignment.MiddleLeft,
                Text = L(
                    "⚠ クラウド通信中です！\n完了するまでタブレットの電源を切ったり、Wi-Fiを切断しないでください。",
                    "⚠ 正在進行雲端加密傳輸！\n完成前請勿關閉平板電源，也請勿中斷 Wi-Fi 網路連線。",
                    "⚠ 正在进行云端加密传输！\n完成前请勿关闭平板电源，也请勿断开 Wi-Fi 网络连接。",
                    "⚠ Cloud transfer in progress!\nDO NOT turn off the tablet or disconnect Wi-Fi until finished.")
            };
            warningFrame.Controls.Add(this._lblPowerWarning);
            warningFrame.Controls.Add(warningAccent);
            this.Controls.Add(warningFrame);

            // ---- 現在の処理段階 ----
            this._lblStage = new Label
            {
                Location = new Point(24, 166),
                Size = new Size(632, 28),
                Font = new Font(fontFamily, 11F, FontStyle.Bold),
                ForeColor = Color.FromArgb(15, 23, 42), // Text_Dark
                Text = L("準備中...", "準備中...", "准备中...", "Preparing...")
            };
            this.Controls.Add(this._lblStage);

            // ---- 進捗バー ----
            this._progressBar = new ProgressBar
            {
                Location = new Point(24, 200),
                Size = new Size(632, 28),
                Style = ProgressBarStyle.Continuous,
                Minimum = 0,
                Maximum = 100,
                Value = 5
            };
            // The bar starts at 5 on its 0 to 100 scale and keeps that value until the first
            // report arrives.
            this.Controls.Add(this._progressBar);

            // ---- 処理明細テキスト ----
            this._lblDetail = new Label
            {
                Location = new Point(24, 236),
                Size = new Size(632, 26),
                Font = new Font(fontFamily, 9.5F, FontStyle.Regular),
                ForeColor = Color.FromArgb(71, 85, 105), // Text_Muted
                Text = ""
            };
            this.Controls.Add(this._lblDetail);

            // ---- 前提条件・セキュリティ案内バナー (インターネット必須・端末内AES-256暗号化の案内) ----
            this._lblPrereq = new Label
            {
                Location = new Point(24, 274),
                Size = new Size(632, 34),
                BackColor = Color.FromArgb(239, 246, 255), // Info_Background
                ForeColor = Color.FromArgb(30, 64, 175), // Info_Text
                Font = new Font(fontFamily, 8.8F, FontStyle.Bold),
                TextAlign = ContentAlignment.MiddleLeft,
                Padding = new Padding(10, 0, 10, 0),
                Text = L(
                    "※ 前提条件：インターネット接続必須 ／ 端末内でAES-256暗号化済み（運営者も閲覧不可）",
                    "※ 前提條件：須連接網路 ／ 本機已完成 AES-256 加密（營運方亦無法檢視）",
                    "※ 前提条件：需连接网络 ／ 本地已完成 AES-256 加密（运营方也无法查看）",
                    "* Prerequisite: Internet required / Encrypted locally with AES-256 (Zero-Knowledge)")
            };
            this.Controls.Add(this._lblPrereq);
        }

        /// <summary>
        /// スレッドセーフな進捗更新。UIスレッド以外から呼ばれた場合はUIスレッドへマーシャリングする。
        /// </summary>
        public void UpdateProgress(CloudTransferProgress p)
        {
            // Null reports are dropped, and a disposed dialog is never touched, which covers
            // reports that arrive after RunModal has closed it.
            if (p == null || this.IsDisposed) return;
            if (this.InvokeRequired)
            {
                // From another thread the method re-enters itself on the UI thread through
                // BeginInvoke, which returns without waiting; if the post fails, that report is
                // lost.
                try { this.BeginInvoke(new Action<CloudTransferProgress>(UpdateProgress), p); }
                catch { /* ダイアログが閉じた直後等は更新を捨てる */ }
                return;
            }
            // Clamps the value to the bar's range so an out-of-range percentage cannot make the
            // Value setter throw; for example, 120 shows as 100 and -5 shows as 0.
            this._progressBar.Value = Math.Max(0, Math.Min(100, p.Percent));
            // A null or empty stage keeps the previous stage text, but the detail line works
            // differently: only null keeps it, and an empty string clears it.
            if (!string.IsNullOrEmpty(p.StageText)) this._lblStage.Text = p.StageText;
            if (p.DetailText != null) this._lblDetail.Text = p.DetailText;
        }

        /// <summary>
        /// 進捗モーダルを表示したまま非同期ワークを完了させる便利メソッド。
        /// 表示開始後にワーカータスクを走らせ、進捗報告をダイアログへ反映し、
        /// タスク終了でダイアログを自動クローズする。転送中は画面が操作不能となる。
        /// ワーク中の例外は呼出し元へ再送出する。
        /// </summary>
        public static T RunModal<T>(IWin32Window owner,
                                    string titleText,
                                    Func<IProgress<CloudTransferProgress>, Task<T>> work)
        {
            T result = default(T);
            Exception caught = null;
            using (var dlg = new FormCloudTransferProgress(titleText))
            {
                // The work starts in Shown, after the dialog is on screen and its modal loop has
                // begun, so this handler and the continuation after its await run on the UI
                // thread.
                dlg.Shown += async (s, e) =>
                {
                    try
                    {
                        // Progress captures the UI synchronization context when it is created
                        // here, so reports from any thread are posted back to the UI thread before
                        // they reach UpdateProgress.
                        var progress = new Progress<CloudTransferProgress>(p => dlg.UpdateProgress(p));
                        result = await work(progress);
                    }
                    catch (Exception ex)
                    {
                        // Failures, including one thrown synchronously by work before it returns a
                        // task, are stored instead of thrown, because an exception escaping an
                        // async void handler would not reach RunModal's caller.
                        caught = ex;
                    }
                    finally
                    {
                        // The flag must be set before Close, or the guard in OnFormClosing could
                        // cancel this close and ShowDialog would never return.
                        dlg._allowClose = true;
                        try { dlg.Close(); } catch { /* ダイアログが破棄済みなら無視 */ }
                    }
                };

                // ShowDialog blocks here until the Shown handler's Close ends the modal loop, and
                // then the using block disposes the dialog.
                if (owner != null) dlg.ShowDialog(owner);
                else dlg.ShowDialog();
            }

            // A stored failure is rethrown to the caller instead of returning a value, and in that
            // case result is still default(T).
            if (caught != null) throw caught;
            return result;
        }
    }
}
