/*
 * Scales Windows Forms windows to the current screen and DPI. It computes per-form factors once,
 * then rewrites each control's bounds, fonts, padding, grid metrics and button images from a
 * snapshot of their pre-scale values. EnableAutoScale hooks Application.Idle to reach every open
 * form, while AttachToForm records a form's design client size early and scales it on Load; both
 * paths end in ApplyToForm. Per-form factors, scaled controls, original fonts and fonts this class
 * generated are held in ConditionalWeakTable instances, so entries go away with their owners and
 * nothing is scaled twice. After scaling, ControlAdded hooks scale controls added later, grid
 * headers are widened to fit their text, and numeric-looking text fields have IME turned off on
 * focus.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows.Forms;

namespace ObtaFen.Net.Classes
{
    /// <summary>
    /// 全フォーム共通のオートスケーラー。
    /// 端末の画面サイズ・DPIに応じて、各フォーム全体を拡大（全画面設計のフォームは画面いっぱい）する。
    /// 大画面では各画面固有の横長・縦長比を保ち、全フォーム共通で
    /// 「大きくし過ぎて他項目を隠さない」「小さくし過ぎて可読性を落とさない」
    /// バランスを取る。数値系の入力欄（NumericUpDown／MaskedTextBox 等）は
    /// 日本語入力モードを自動で切る。DataGrid の列ヘッダーは
    /// 列名の実測サイズに合わせて自動拡張し、列幅はヘッダーの名称が
    /// 切られないよう十分に確保する。
    /// </summary>
    public static class UiAutoScaler
    {
        /// <summary>
        /// The design baseline is used only by ComputeGlobalFontScale, which serves GetFormScale
        /// and GetFormScaleY when no form is given, and by the fallback screen rectangle in
        /// GetFullScreenBounds.
        /// </summary>
        private const float DesignBaseWidth = 1920.0f;
        private const float DesignBaseHeight = 1280.0f;
        /// <summary>
        /// Every computed factor passes through ClampScale, so a form never shrinks below 45% or
        /// grows beyond 250% of its design size, whatever the screen.
        /// </summary>
        private const float MinScale = 0.45f;
        private const float MaxScale = 2.5f;
        /// <summary>
        /// Floor for fonts measured in pixels; point-unit fonts use the DPI-dependent floor from
        /// GetMinPointSize instead.
        /// </summary>
        private const float MinFontPixel = 8.0f;
        /// <summary>
        /// Set once by EnableAutoScale so that repeated calls do not stack more Idle handlers.
        /// </summary>
        private static bool _autoHookInstalled = false;

        #region 計測用の上書き（設定検証・試験専用）
        /// <summary>画面領域の上書き（null=OSの実測値／設定検証用のみ）</summary>
        public static Rectangle? OverrideWorkingArea { get; set; }
        /// <summary>DPIの上書き（null=実測値／設定検証用のみ）</summary>
        public static float? OverrideDpi { get; set; }
        #endregion

        #region スケール状態保持（GC非依存）
        /// <summary>
        /// Per-form record of the factors ApplyToForm used. Applied turns true before any control
        /// is touched, and every later ApplyToForm call for the same form returns early because of
        /// it. GetFormScale, GetFormScaleY and the ControlAdded hooks read the stored factors back
        /// instead of recomputing them.
        /// </summary>
        private class FormScaleState
        {
            public bool Applied;
            /// <summary>
            /// Set by AttachToForm so that its Load handler is attached at most once per form.
            /// </summary>
            public bool LoadHooked;
            public float ScaleX = 1f;
            public float ScaleY = 1f;
            public float FontScale = 1f;
            /// <summary>
            /// The stored DPI factor is never below 1, because ComputeFormScales clamps it; the
            /// stored FontScale still includes the DPI part.
            /// </summary>
            public float DpiScale = 1f;
            /// <summary>設計時（スケール前）のクライアントサイズ</summary>
            public Size DesignClientSize = Size.Empty;
        }

        /// <summary>
        /// Keyed weakly by form, so a closed and collected form takes its state with it;
        /// GetOrCreateValue creates a fresh state with every factor at 1 on first access.
        /// </summary>
        private static readonly ConditionalWeakTable<Form, FormScaleState> _formStates
            = new ConditionalWeakTable<Form, FormScaleState>();
        /// <summary>スケール適用済み子コントロールの記録（二重スケール防止）</summary>
        private class ControlScaleStamp
        {
            /// <summary>
            /// Filled by RecordControlScaled with the factors in force when the control was scaled;
            /// a control that has a stamp is skipped by ScaleSingleControl and by the ControlAdded
            /// hook.
            /// </summary>
            public float AppliedScaleX = 1f;
            public float AppliedScaleY = 1f;
        }

        /// <summary>
        /// The first stamp for a control stays, because RecordControlScaled never replaces an
        /// entry.
        /// </summary>
        private static readonly ConditionalWeakTable<Control, ControlScaleStamp> _scaledControls
            = new ConditionalWeakTable<Control, ControlScaleStamp>();
        /// <summary>スケール前の元フォント（ConditionalWeakTable で GC 非依存）</summary>
        private static readonly ConditionalWeakTable<object, Font> _unscaledFonts
            = new ConditionalWeakTable<object, Font>();
        /// <summary>拡大生成済みのフォント（再拡大しないための記録・GC 非依存）</summary>
        private static readonly ConditionalWeakTable<Font, object> _generatedScaledFonts
            = new ConditionalWeakTable<Font, object>();
        /// <summary>動的に追加されたコントロールのスケール用フック済み親（GC 非依存）</summary>
        private static readonly ConditionalWeakTable<Control, object> _containerHooked
            = new ConditionalWeakTable<Control, object>();
        /// <summary>IME 無効化の Enter フック済みコントロール（GC 非依存）</summary>
        private static readonly ConditionalWeakTable<Control, object> _imeHookedControls
            = new ConditionalWeakTable<Control, object>();
        /// <summary>ヘッダー調整フック済みの DataGridView（GC 非依存）</summary>
        private static readonly ConditionalWeakTable<DataGridView, object> _headerHookedGrids
            = new ConditionalWeakTable<DataGridView, object>();
        /// <summary>タブ切替時のヘッダー調整フック済み TabControl（GC 非依存）</summary>
        private static readonly ConditionalWeakTable<TabControl, object> _tabHeaderHooked
            = new ConditionalWeakTable<TabControl, object>();
        #endregion

        /// <summary>
        /// Installs a single Idle handler that scales every open form whose state is not yet
        /// Applied. Idle fires whenever the message queue empties, so the handler rescans only when
        /// the number of open forms has changed or at least 300 ms have passed. For example, with
        /// three forms still open and 120 ms since the last scan, it returns at once.
        /// </summary>
        public static void EnableAutoScale()
        {
            if (_autoHookInstalled) return;
            _autoHookInstalled = true;
            Application.Idle += delegate
            {
                // Exceptions are swallowed so that a failure while scaling one form never escapes
                // the Idle event; the remaining forms of that pass wait for the next scan.
                try
                {
                    // 追加・終了の可能性があるときだけ走査（描画時のたびに全フォームを再配置しない）
                    int count = Application.OpenForms.Count;
                    int tick = Environment.TickCount;
                    if (count == _lastIdleFormCount && (tick - _lastIdleTick) < 300) return;
                    _lastIdleFormCount = count;
                    _lastIdleTick = tick;
                    // The open forms are copied into a list first, so ApplyToForm never runs while
                    // Application.OpenForms is being enumerated.
                    var pending = new List<Form>(count);
                    foreach (Form f in Application.OpenForms)
                    {
                        if (f == null || f.IsDisposed) continue;
                        pending.Add(f);
                    }
                    foreach (Form f in pending)
                    {
                        FormScaleState st;
                        // Forms already Applied are skipped here. ApplyToForm would also return
                        // early for them, but its IME pass runs before that check, and this test
                        // avoids repeating it on every scan.
                        if (!(_formStates.TryGetValue(f, out st) && st.Applied))
                            ApplyToForm(f);
                    }
                }
                catch { }
            };
        }

        /// <summary>
        /// A count of -1 never matches a real form count, so the first Idle event always scans.
        /// </summary>
        private static int _lastIdleFormCount = -1;
        private static int _lastIdleTick = 0;

        /// <summary>フォーム読込時に設計時サイズを記録し全体スケールを適用（GC 非依存）</summary>
        public static void AttachToForm(Form form)
        {
            if (form == null || form.IsDisposed) return;
            // Records the client size before anything is scaled. GetDesignClientSize keeps the
            // first non-empty value, so attaching before Load fixes the size from which all later
            // factors are computed.
            FormScaleState st = _formStates.GetOrCreateValue(form);
            if (st.DesignClientSize.IsEmpty && form.ClientSize.Width > 0 && form.ClientSize.Height > 0)
                st.DesignClientSize = form.ClientSize;

            // Once a Load hook exists or the form is already scaled, no further handler is added,
            // so each form gets at most one Load handler from here.
            if (st.LoadHooked || st.Applied) return;
            st.LoadHooked = true;
            // Errors during Load-time scaling are logged with the form's type name and not
            // rethrown, so the form still opens.
            form.Load += delegate
            {
                try { ApplyToForm(form); }
                catch (Exception ex) { AppLogger.Error("UiAutoScaler.ApplyToForm failed (" + form.GetType().Name + ")", ex); }
            };
        }

        #region DPI / フォントスケール共通計算

        /// <summary>Windows 表示設定（DPI）をフォーム単位で取得（ハンドル有無で切替）</summary>
        public static float GetCurrentDpi(Form form = null)
        {
            // An override is used only when it is positive; zero or a negative value falls through
            // to measuring.
            if (OverrideDpi.HasValue && OverrideDpi.Value > 0f) return OverrideDpi.Value;
            try
            {
                // With a window handle, the DPI of the form's own device context is used.
                // Otherwise the screen device context from Graphics.FromHwnd(IntPtr.Zero) is used,
                // and 96 if both fail or report zero.
                if (form != null && !form.IsDisposed && form.IsHandleCreated)
                {
                    using (Graphics g = form.CreateGraphics())
                    {
                        if (g.DpiY > 0f) return g.DpiY;
                    }
                }
                using (Graphics g = Graphics.FromHwnd(IntPtr.Zero))
                {
                    if (g.DpiY > 0f) return g.DpiY;
                }
            }
            catch { }
            return 96f;
        }

        /// <summary>DPI に応じた最小ポイントサイズ（96 DPI で 6pt、下限 3pt）</summary>
        public static float GetMinPointSize(Form form = null)
        {
            float dpi = GetCurrentDpi(form);
            // Keeps the minimum text size at 6 points at 96 DPI, 4 points at 144 DPI and 3 points
            // at 192 DPI, rounded to two decimals; at 288 DPI the quotient is 2, so the 3-point
            // floor applies.
            return Math.Max(3f, (float)Math.Round(576f / dpi, 2));
        }

        /// <summary>
        /// 画面サイズと設計基準（1920×1280）の比から求めた全体倍率を返す。
        /// </summary>
        private static float ComputeGlobalFontScale(Form form)
        {
            // Without a form this is the primary screen. A 1366×768 display gives 0.711
            // horizontally and 0.6 vertically, and the smaller value, 0.6, is returned after
            // clamping.
            Rectangle area = GetFullScreenBounds(form);
            float wScale = area.Width / DesignBaseWidth;
            float hScale = area.Height / DesignBaseHeight;
            return ClampScale(Math.Min(wScale, hScale));
        }

        private static float ClampScale(float v)
        {
            // Clamps to the range MinScale to MaxScale: 0.3 becomes 0.45 and 3.0 becomes 2.5.
            return Math.Max(MinScale, Math.Min(MaxScale, v));
        }

        /// <summary>設計時（スケール前）のクライアントサイズ。起動時に一度だけ確定した値を使用。</summary>
        private static Size GetDesignClientSize(Form form, FormScaleState st)
        {
            // A cached size always wins, so changes to the client size after attaching or scaling
            // never feed back into the factors.
            if (st != null && !st.DesignClientSize.IsEmpty)
                return st.DesignClientSize;

            // Without a cached size, the extent is the larger of the current client size and the
            // right and bottom edges of undocked direct children, so a control lying outside the
            // client area is still included; nested and docked controls are not considered.
            int w = Math.Max(1, form.ClientSize.Width);
            int h = Math.Max(1, form.ClientSize.Height);
            foreach (Control c in form.Controls)
            {
                if (c == null || c.IsDisposed || c.Dock != DockStyle.None) continue;
                if (c.Right > w) w = c.Right;
                if (c.Bottom > h) h = c.Bottom;
            }
            Size designSize = new Size(w, h);
            // The computed size is cached on first use, so every later call returns the same
            // design size.
            if (st != null) st.DesignClientSize = designSize;
            return designSize;
        }

        /// <summary>
        /// 全画面で表示する設計のフォームか（設計時の幅 1900 以上・高さ 1200 以上）。
        /// これらは常に画面いっぱいへ拡大する。
        /// </summary>
        private static bool IsFullScreenDesignForm(Size designClient)
        {
            // Both dimensions must reach their threshold; a 1904×1100 design, for instance, is
            // treated as an ordinary business form.
            return designClient.Width >= 1900 && designClient.Height >= 1200;
        }

        /// <summary>
        /// フォームの拡大率を計算する。小さめの業務画面は、各画面の横長比・縦長比を保ち、
        /// その短辺を「画面に収めつつ視認しやすい最大の等倍」に揃える。
        /// 全画面設計のフォームは画面いっぱいへ縦横個別に拡大する。
        /// </summary>
        public static void ComputeFormScales(Form form, out float scaleX, out float scaleY, out float fontScale, out float dpiScale, out bool isFullScreenForm)
        {
            // These defaults mean no scaling and are what a null or disposed form gets back, apart
            // from dpiScale, which is measured first.
            scaleX = 1f;
            scaleY = 1f;
            fontScale = 1f;
            // The DPI factor is never below 1, so a display under 96 DPI counts as 96; at 144 DPI
            // the factor is 1.5.
            dpiScale = Math.Max(1f, GetCurrentDpi(form) / 96f);
            isFullScreenForm = false;

            if (form == null || form.IsDisposed) return;

            // This call also creates the form's state and caches its design size, even when the
            // form is never scaled afterwards.
            FormScaleState st = _formStates.GetOrCreateValue(form);
            Size designClient = GetDesignClientSize(form, st);

            Rectangle area = GetFullScreenBounds(form);
            // Border sizes are the current differences between outer and client size. Subtracting
            // them from the screen leaves the client area a scaled form can use, never less than
            // 200×160.
            int borderWidth = Math.Max(0, form.Width - form.ClientSize.Width);
            int borderHeight = Math.Max(0, form.Height - form.ClientSize.Height);
            int availableWidth = Math.Max(200, area.Width - borderWidth);
            int availableHeight = Math.Max(160, area.Height - borderHeight);

            int dw = Math.Max(1, designClient.Width);
            int dh = Math.Max(1, designClient.Height);

            // 全画面設計のフォームは画面寸法によらず常に画面いっぱいへ拡大する
            isFullScreenForm = IsFullScreenDesignForm(designClient);
            if (isFullScreenForm)
            {
                // Full-screen designs stretch width and height independently. A 1904×1241 design
                // on a 1920×1080 screen with 16×39 pixels of border gets 1904/1904 = 1.0
                // horizontally and 1041/1241 ≈ 0.839 vertically, and the font follows the smaller
                // factor.
                scaleX = ClampScale((float)availableWidth / dw);
                scaleY = ClampScale((float)availableHeight / dh);
                fontScale = Math.Min(scaleX, scaleY);
                return;
            }

            // fit is the largest uniform factor at which the design still fits the available
            // client area.
            float fit = Math.Min((float)availableWidth / dw, (float)availableHeight / dh);

            /* 各画面の横長／縦長比を保ち、できるだけ大きくしつつ
             * 他項目を隠したりフォントを小さくし過ぎないようにする */
            string formType = form.GetType().Name ?? string.Empty;
            // The listed dialog types and any design under 480×400 count as compact. The check
            // compares the concrete type name exactly, so a subclass with another name falls back
            // to the size rule.
            bool compactForm = string.Equals(formType, "FormMessageBox") ||
                               string.Equals(formType, "FormWait") ||
                               string.Equals(formType, "FormLanguagePicker") ||
                               string.Equals(formType, "FormPassword") ||
                               (dw < 480 && dh < 400);

            float uniform;
            // Branch order matters: a design that does not fit is always shrunk, even a compact
            // one, with 2% left as margin. A 1000×800 design with 1350×729 available gives fit
            // 0.911 and uniform 0.893.
            if (fit <= 1f)
            {
                /* 画面に収まらない場合は縮小（下限は MinScale） */
                uniform = Math.Max(MinScale, fit * 0.98f);
            }
            else if (compactForm)
            {
                /* 小さめの画面は控えめに拡大 */
                float compactMin = Math.Max(dpiScale, 1.15f);
                // Compact forms grow to the larger of 1.15 and the DPI factor, but never beyond
                // 92% of fit; at 96 DPI with fit 3.0 the result is 1.15.
                uniform = Math.Min(fit * 0.92f, compactMin);
            }
            else if (dw >= 780 && dh >= 520)
            {
                /* 大画面パターン：各画面の横長／縦長比を保ち、上限を設けて
                 * 全体を無駄に大きくしない */
                float wRatio = availableWidth * 0.93f / dw;
                float hRatio = availableHeight * 0.93f / dh;
                // 高DPI（125%/150%）では上限を DPI 倍率に合わせて引き上げる
                float main = Math.Max(dpiScale * 1.4f, 1.65f);
                // Large designs grow to fill up to 93% of the screen, capped at the larger of 1.65
                // and 1.4 × the DPI factor, never below 1 and never above fit. A 1024×768 design
                // with 3824×2121 available at DPI factor 1.5 gives ratios 3.47 and 2.57 and a cap
                // of 2.1, so uniform is 2.1.
                uniform = Math.Min(fit, Math.Max(1f, Math.Min(Math.Min(wRatio, hRatio), main)));
            }
            else
            {
                /* 中・縦長画面：大きくしすぎて隠さず、フォントも小さくしすぎない */
                float wRatio = availableWidth * 0.86f / dw;
                float hRatio = availableHeight * 0.86f / dh;
                // 高DPIでは上限を DPI 倍率に合わせて引き上げる（大画面パターンと同じ考え方）
                float cap = Math.Max(dpiScale * 1.25f, 1.38f);
                // Medium and tall designs use 86% and a cap of the larger of 1.38 and 1.25 × the
                // DPI factor. A 600×700 design with 1904×1041 available at 96 DPI gives ratios
                // 2.73 and 1.28 and fit 1.49, so uniform is 1.28.
                uniform = Math.Min(fit, Math.Max(1f, Math.Min(Math.Min(wRatio, hRatio), cap)));
            }
            // The final clamp keeps the shared factor within 0.45–2.5 whichever branch ran.
            uniform = ClampScale(uniform);

            // Non-full-screen forms keep their aspect ratio, so both axes and the font share one
            // factor.
            scaleX = uniform;
            scaleY = uniform;
            fontScale = uniform;
        }
        #endregion

        /// <summary>数値・電話番号・日付入力欄では日本語入力モードを無効化する。
        /// NumericUpDown／MaskedTextBox／右寄せ欄／コード・番号系の名前の欄が対象。
        /// フォームへのスケール適用時に再帰的に適用する。</summary>
        public static void ApplyNumericImePolicy(Control root)
        {
            if (root == null || root.IsDisposed) return;
            // Only the root's descendants are tested, not the root itself.
            ApplyNumericImePolicyRecursive(root);
        }

        private static void ApplyNumericImePolicyRecursive(Control parent)
        {
            // The walk enters every child that has children, including the inner editor of a
            // NumericUpDown, which may be reached a second time this way; the hook table keeps any
            // control from getting a second Enter handler.
            foreach (Control child in parent.Controls)
            {
                if (child == null || child.IsDisposed) continue;
                NumericUpDown num = child as NumericUpDown;
                MaskedTextBox mask = null;
                TextBoxBase tb = null;
                if (num != null)
                {
                    EnforceImeDisable(num);
                    // The editable box inside the NumericUpDown gets the same treatment, because
                    // keyboard input goes to that inner control.
                    foreach (Control inner in num.Controls)
                        if (inner is TextBoxBase) EnforceImeDisable(inner);
                }
                else if ((mask = child as MaskedTextBox) != null)
                {
                    EnforceImeDisable(mask);
                }
                else if ((tb = child as TextBoxBase) != null && ShouldDisableImeForTextBox(tb))
                {
                    EnforceImeDisable(tb);
                }
                if (child.HasChildren) ApplyNumericImePolicyRecursive(child);
            }
        }

        /// <summary>日本語入力を無効化（IME 無効）。Enter 時にも再設定する</summary>
        private static void EnforceImeDisable(Control ctrl)
        {
            // Any exception from the ImeMode setter is ignored, and the Enter hook is still
            // registered.
            try { ctrl.ImeMode = ImeMode.Disable; } catch { }
            object owner;
            // The weak table records hooked controls, so repeated policy passes, such as
            // ApplyToForm running for the same form again, add no extra Enter handlers.
            if (!_imeHookedControls.TryGetValue(ctrl, out owner))
            {
                _imeHookedControls.Add(ctrl, new object());
                // Re-applying on every Enter forces the mode back to Disable each time the field
                // gains focus, even if something changed it in the meantime.
                ctrl.Enter += delegate (object s, EventArgs e)
                {
                    Control c = s as Control;
                    if (c != null && !c.IsDisposed)
                    {
                        try { c.ImeMode = ImeMode.Disable; } catch { }
                    }
                };
            }
        }

        /// <summary>テキスト欄で IME を無効化するか。既に無効指定の欄・右寄せ欄・
        /// 数値やコード系の名前の欄が対象で、名称・住所・メモ等の文字入力欄は除く。</summary>
        private static bool ShouldDisableImeForTextBox(TextBoxBase tb)
        {
            // An explicit Disable or a right-aligned TextBox counts as numeric before the name is
            // examined, so these settings win over any name.
            if (tb.ImeMode == ImeMode.Disable) return true;
            TextBox textBox = tb as TextBox;
            if (textBox != null && textBox.TextAlign == HorizontalAlignment.Right) return true;

            string name = (tb.Name ?? string.Empty).ToLowerInvariant();
            // Unnamed text boxes keep their current IME setting.
            if (string.IsNullOrEmpty(name)) return false;

            // Free-text keywords are checked first and override the numeric list:
            // "txtsuppliercode" contains "code" but still returns false because of "supplier". A
            // name with "shop" is excluded only when it has neither "id" nor "tel", so
            // "txtshoptel" reaches the list below and matches "tel".
            if (name.Contains("name") || name.Contains("address") || name.Contains("memo") || name.Contains("remark") ||
                name.Contains("note") || name.Contains("company") || name.Contains("title") || name.Contains("kana") ||
                name.Contains("search") || name.Contains("supplier") ||
                (name.Contains("shop") && !name.Contains("id") && !name.Contains("tel")))
                return false;

            // Matching is by substring of the lowercased name, so "txtUnitPrice" matches "price"
            // and "dtpOpenDay" matches "day".
            string[] numericKeys = new string[]
            {
                "tel", "phone", "fax", "zip", "post", "price", "amount", "cost", "rate", "percent", "tax", "qty",
                "count", "num", "stock", "min", "max", "barcode", "jan", "code", "mail", "email", "fee", "deposit",
                "charge", "discount", "invoice", "port", "token", "secret", "url", "pin", "pass", "hour", "minute",
                "second", "year", "month", "day", "date", "time", "back", "commission", "service", "people", "guest",
                "seatno", "tagno"
            };
            for (int i = 0; i < numericKeys.Length; i++)
            {
                if (name.Contains(numericKeys[i])) return true;
            }
            return false;
        }

        /// <summary>
        /// スケール計算の基準となる画面全体の寸法。
        /// フォームが表示済みなら表示中のモニタ、未表示ならプライマリ画面を使う。
        /// </summary>
        private static Rectangle GetFullScreenBounds(Form form)
        {
            // An override replaces the measured screen entirely, including when no form is given.
            if (OverrideWorkingArea.HasValue) return OverrideWorkingArea.Value;
            // Bounds rather than WorkingArea is the reference, so the full monitor size, taskbar
            // included, counts. If the screen query throws, a 1920×1080 rectangle at the origin is
            // used (1920 × 9 / 16 = 1080).
            try
            {
                // A form with a handle is measured on its own monitor; otherwise the primary
                // screen is used.
                if (form != null && !form.IsDisposed && form.IsHandleCreated)
                    return Screen.FromControl(form).Bounds;
                return Screen.PrimaryScreen.Bounds;
            }
            catch { return new Rectangle(0, 0, (int)DesignBaseWidth, (int)(DesignBaseWidth * 9 / 16)); }
        }

        #region 画面いっぱいへの等倍拡大
        /// <summary>
        /// フォントの拡大倍率（DPI 分を除いたもの）。
        /// 親フォームへ問い合わせて 1.0 にしないよう、フォームを直接渡す。
        /// </summary>
        public static float GetFormScale(Form form)
        {
            // Without a usable form, the screen-wide factor is used with the DPI part divided out:
            // a global factor of 1.5 at 144 DPI gives 1.0.
            if (form == null || form.IsDisposed)
            {
                float dpi0 = GetCurrentDpi() / 96f;
                return ComputeGlobalFontScale(null) / Math.Max(1f, dpi0);
            }
            UiAutoScaler.FormScaleState st;
            // Scaled forms return their stored factors, so the value stays stable if the form
            // later moves or the screen changes. Unscaled forms get a fresh computation, which
            // also creates their state.
            if (_formStates.TryGetValue(form, out st) && st.Applied)
                return st.FontScale / Math.Max(1f, st.DpiScale);

            float sx, sy, fs, d;
            bool fullScreen;
            ComputeFormScales(form, out sx, out sy, out fs, out d, out fullScreen);
            // The DPI part is divided out just as CreateScaledFontFromOriginal does for
            // point-based fonts, so callers sizing point fonts get the same factor ApplyToForm
            // used.
            return fs / Math.Max(1f, d);
        }

        /// <summary>縦方向の拡大倍率</summary>
        public static float GetFormScaleY(Form form)
        {
            // Vertical factor for ScaleInt; without a form it falls back to the screen-wide
            // factor, with no DPI division.
            if (form == null || form.IsDisposed) return ComputeGlobalFontScale(null);
            FormScaleState st;
            if (_formStates.TryGetValue(form, out st) && st.Applied)
                return st.ScaleY;
            float sx, sy, fs, dpi;
            bool fullScreen;
            ComputeFormScales(form, out sx, out sy, out fs, out dpi, out fullScreen);
            return sy;
        }

        /// <summary>コントロールが属するフォームのフォント拡大倍率</summary>
        public static float GetControlScale(Control ctrl)
        {
            if (ctrl == null || ctrl.IsDisposed) return GetFormScale(null);
            // A Form passed as the control is used directly; otherwise FindForm locates the owner,
            // and a control not yet on a form gets the screen-wide factor through
            // GetFormScale(null).
            Form f = ctrl as Form ?? ctrl.FindForm();
            return GetFormScale(f);
        }
        /// <summary>スケール適用済みフォントのポイントサイズを返す（欄幅再計算用）</summary>
        public static float ScaleFontSize(Form form, float basePt)
        {
            float s = GetFormScale(form);
            float min = GetMinPointSize(form);
            // The size is rounded to 0.1 pt and never drops below the DPI floor: 12 pt at 1.5
            // gives 18 pt, while 10 pt at 0.45 gives 4.5 pt, which is raised to 6 pt at 96 DPI.
            return Math.Max(min, (float)Math.Round(basePt * s, 1));
        }

        /// <summary>
        /// 全体拡大率を加味した新しいフォントを生成して返す。
        /// </summary>
        public static Font CreateScaledFont(Form form, string familyName, float basePt, FontStyle style)
        {
            float size = ScaleFontSize(form, basePt);
            Font f;
            // If the family cannot be created, the system default family is used at the same size
            // and style.
            try { f = new Font(familyName, size, style); }
            catch { f = new Font(SystemFonts.DefaultFont.FontFamily, size, style); }
            // Registering the font keeps ApplyFontToControl and ScaleCellStyleFont from scaling it
            // again when it sits on a control or style that is scaled later.
            RegisterScaledFont(f);
            return f;
        }

        /// <summary>縦方向（高さ／余白）に拡大率を反映した整数値</summary>
        public static int ScaleInt(Form form, int basePx)
        {
            float s = GetFormScaleY(form);
            // Factors within 0.005 of 1 return the input untouched. Otherwise the value is rounded
            // and kept at least 1, so 40 px at 1.3 gives 52 and 1 px at 0.45 stays 1.
            if (Math.Abs(s - 1f) < 0.005f) return basePx;
            return Math.Max(1, (int)Math.Round(basePx * s));
        }

        /// <summary>対象（コントロール、または DataGridView のセルスタイル）の、拡大前の・設計時に指定した元フォントを返す</summary>
        public static Font GetUnscaledFont(object target, Font fallback)
        {
            Font f;
            // Entries exist only for controls and cell styles whose font ApplyFontToControl or
            // ScaleCellStyleFont replaced; anything else gets the fallback back, which may be
            // null.
            if (target != null && _unscaledFonts.TryGetValue(target, out f) && f != null)
                return f;
            return fallback;
        }

        /// <summary>
        /// 動的に作成したフォントを拡大済みとして登録し、再拡大の対象から外す。
        /// （CreateScaledFont を使わない直接生成フォント向け）
        /// </summary>
        public static void RegisterScaledFont(Font scaledFont)
        {
            if (scaledFont == null) return;
            object owner;
            // ConditionalWeakTable.Add throws on a duplicate key, so the lookup comes first; null
            // and already registered fonts are ignored.
            if (!_generatedScaledFonts.TryGetValue(scaledFont, out owner))
                _generatedScaledFonts.Add(scaledFont, new object());
        }
        #endregion

        #region フォームスケール適用
        public static void ApplyToForm(Form form)
        {
            if (form == null || form.IsDisposed) return;
            // The IME policy runs on every call, before the Applied check, so it also reaches
            // fields added since the last call.
            ApplyNumericImePolicy(form);
            var st = _formStates.GetOrCreateValue(form);
            // Returning here keeps a second Load or Idle pass from scaling already scaled bounds
            // and fonts a second time.
            if (st.Applied) return;

            /* 設計時（スケール前）のクライアントサイズ。起動時に一度だけキャプチャする。 */
            Size designClient = GetDesignClientSize(form, st);

            float scaleX, scaleY;            // 横・縦の拡大率（画面いっぱい）
            float rawFontScale, dpiScale;    // フォント倍率（画面比＝液晶サイズ差を反映）と DPI
            bool isFullScreenForm;           // 常に全画面表示するフォーム
            ComputeFormScales(form, out scaleX, out scaleY, out rawFontScale, out dpiScale, out isFullScreenForm);

            // 再度 Load された場合でも同じ倍率を保持しておく
            st.ScaleX = scaleX;
            // The factors are stored and Applied is set before any control changes, so a
            // ControlAdded hook or a repeated call during scaling sees the final values and starts
            // no second pass.
            st.ScaleY = scaleY;
            st.FontScale = rawFontScale;
            st.DpiScale = dpiScale;
            st.Applied = true;
            // rawFont is the font factor without its DPI part; the identity test below requires
            // both it and the full font factor to be 1.
            float rawFont = rawFontScale / Math.Max(1f, dpiScale);

            /* 画面寸法とフォームの外枠サイズ */
            Rectangle area = GetFullScreenBounds(form);
            int borderWidth = Math.Max(0, form.Width - form.ClientSize.Width);
            int borderHeight = Math.Max(0, form.Height - form.ClientSize.Height);

            /* 拡大率・フォント倍率とも 1.0 のままなら、グリッドヘッダーの調整と
             * 全画面フォームの配置だけを行い、スケールはスキップする。 */
            bool scaleIdentity = Math.Abs(scaleX - 1f) < 0.004f && Math.Abs(scaleY - 1f) < 0.004f;
            // A tolerance of 0.004 treats factors such as 1.003 as no scaling.
            bool fontIdentity = Math.Abs(rawFont - 1f) < 0.004f && Math.Abs(rawFontScale - 1f) < 0.004f;

            // In the no-scaling case nothing is resized and no ControlAdded hooks are registered,
            // so controls added later also stay at their design size.
            if (scaleIdentity && fontIdentity)
            {
                EnsureAllGridHeadersFit(form);
                if (isFullScreenForm)
                {
                    form.StartPosition = FormStartPosition.Manual;
                    // A full-screen design is still pinned to the screen's top-left corner.
                    form.Location = new Point(area.Left, area.Top);
                }
                return;
            }

            /* 全コントロール（フォーム自身と全ての子孫）の元の状態をキャプチャ */
            var origFonts = new Dictionary<Control, Font>();
            var origGridStyleFonts = new Dictionary<DataGridView, Font[]>();
            var origBounds = new Dictionary<Control, Rectangle>();
            var origClient = new Dictionary<Control, Size>();
            var origAnchors = new Dictionary<Control, AnchorStyles>();
            var origPadding = new Dictionary<Control, Padding>();
            var origMargin = new Dictionary<Control, Padding>();
            var origMinSize = new Dictionary<Control, Size>();
            var origMaxSize = new Dictionary<Control, Size>();
            var all = new List<Control>();
            // The snapshot lists the tree parents-first and holds every value from before this
            // method changed anything, so the loop below scales each container before its
            // contents.
            SnapshotTree(form, all, origFonts, origGridStyleFonts, origBounds, origClient, origAnchors, origPadding, origMargin, origMinSize, origMaxSize);

            // Replacing the form's entry with the design size means right and bottom insets of the
            // form's direct children are measured against the same size the factors came from.
            origClient[form] = designClient; // 設計時サイズ（アンカー等の差分計算に統一）

            /* 配置を変更する間はレイアウト再計算を一時停止する。
             * これがないと、各コントロールの Size/Padding を変更するたびに親で再レイアウトが走り、
             * アンカー付き（右寄せ・下寄せ等）のコントロールがずれる。
             * 最後にフォーム全体のサスペンドを解除して、一度にレイアウトを確定する。 */
            SuspendTree(form);
            try
            {
                /* アンカーを一時的に左上へ固定（復元は後で行う） */
                foreach (Control c in all)
                {
                    // Controls are pinned to Left|Top so that, when layout resumes, their enlarged
                    // parents do not move or stretch them again on top of their explicitly scaled
                    // bounds; the original anchors are restored afterwards. Docked controls and
                    // tab pages are skipped because their parents place them.
                    if (c == form) continue;
                    if (c is TabPage) continue;
                    if (c.Dock != DockStyle.None) continue;
                    if (c.Anchor == (AnchorStyles.Left | AnchorStyles.Top))
                        continue;
                    c.Anchor = AnchorStyles.Left | AnchorStyles.Top;
                }
                /* フォームの最小・最大サイズも拡大 */
                if (!form.MinimumSize.IsEmpty)
                    form.MinimumSize = ScaleSize(form.MinimumSize, scaleX, scaleY);
                // The size limits are scaled before ClientSize is set, so an old maximum cannot
                // hold back an enlarged form and an old minimum cannot stop it from shrinking.
                if (!form.MaximumSize.IsEmpty)
                    form.MaximumSize = ScaleSize(form.MaximumSize, scaleX, scaleY);
                // A full-screen design fills the screen minus its borders: a 1920×1080 screen with
                // 16×39 of border gives a 1904×1041 client area, never less than 120×80.
                if (isFullScreenForm)
                {   /* 全画面フォームは画面サイズから外枠ぶんを引いた
                     * 「クライアント領域」基準でぴったり合わせる。 */
                    form.ClientSize = new Size(
                        Math.Max(120, area.Width - borderWidth),
                        Math.Max(80, area.Height - borderHeight));
                }
                else
                {   /* クライアント領域の拡大（比率）。以降の各コントロールは
                     * 親との物理的整合が取れた状態で配置される。 */
                    form.ClientSize = new Size(
                        Math.Max(120, RoundPx(designClient.Width * scaleX)),
                        Math.Max(80, RoundPx(designClient.Height * scaleY)));
                }

                // Other forms take design size times factor, e.g. 1000×800 at 0.893 becomes
                // 893×714.
                for (int ii = 0; ii < all.Count; ii++)
                {
                    Control c = all[ii];
                    if (c == form)
                    {   /* フォーム自身はフォントのみ拡大し、動的追加の監視を登録する */
                        // The form keeps the size set above and gets only its font; its stamp and
                        // ControlAdded hook are registered so that later additions are scaled with
                        // the stored factors.
                        ApplyFontToControl(form, form, origFonts, rawFontScale, dpiScale);
                        RecordControlScaled(form, scaleX, scaleY);
                        HookContainer(form, form); /* 以降に動的追加される子へのスケール用 */
                    }
                    else
                    {
                        // Each descendant is scaled from its snapshot, so its parent's already
                        // changed size cannot affect it.
                        ScaleSingleControl(c, form, scaleX, scaleY, rawFontScale, dpiScale, origFonts, origGridStyleFonts, origBounds,
                            origPadding, origMargin, origMinSize, origMaxSize);
                    }
                }
            }
            finally
            {
                /* すべて終えてからレイアウト計算を再開する */
                ResumeTree(form);
            }

            /* 元のアンカーを復元する。右端・下端だけのアンカーは
             * 拡大後の余白に合わせて位置を再計算する。 */
            foreach (Control c in all)
            {
                // Anchors are restored only after layout has resumed, so the pinned positions are
                // final before right and bottom insets are recomputed.
                if (c == form || c.IsDisposed) continue;
                if (c is TabPage) continue;
                if (c.Dock != DockStyle.None) continue;
                if (!origAnchors.TryGetValue(c, out AnchorStyles anchors)) continue;

                // pclient is the parent's client size before scaling (the design size for the
                // form), while c.Parent.ClientSize is its size after scaling.
                if (c.Parent != null && origBounds.TryGetValue(c, out var br) && origClient.TryGetValue(c.Parent, out var pclient))
                {
                    int newLeft = c.Left, newTop = c.Top;
                    /* 右端（下端）だけのアンカーは「端からの距離」を拡大して保つ。
                     * 負値にならないよう 0 で止める */
                    bool anchoredRight = (anchors & AnchorStyles.Right) != 0 && (anchors & AnchorStyles.Left) == 0;
                    bool anchoredBottom = (anchors & AnchorStyles.Bottom) != 0 && (anchors & AnchorStyles.Top) == 0;
                    if (anchoredRight)
                    {
                        // A right-only anchor keeps a scaled gap to the right edge. In a parent
                        // 800 wide at design time, a control at X 700 with width 80 has an inset
                        // of 20; at 1.5 the parent is 1200 wide and the control 120, so the new
                        // left is 1200 − 120 − 30 = 1050.
                        int rightInset = pclient.Width - (br.X + br.Width);
                        newLeft = c.Parent.ClientSize.Width - c.Width - RoundPx(rightInset * scaleX);
                        newLeft = Math.Max(0, newLeft);
                    }
                    if (anchoredBottom)
                    {
                        int bottomInset = pclient.Height - (br.Y + br.Height);
                        // Bottom-only anchors are handled the same way with the vertical factor;
                        // controls anchored on both opposite sides keep the position set during
                        // scaling.
                        newTop = c.Parent.ClientSize.Height - c.Height - RoundPx(bottomInset * scaleY);
                        newTop = Math.Max(0, newTop);
                    }
                    if (newLeft != c.Left || newTop != c.Top)
                        c.Location = new Point(newLeft, newTop);
                }

                // With the anchor restored, the control follows later resizes of its parent in the
                // usual way.
                c.Anchor = anchors;
            }

            // 常に全画面表示するフォームは、画面の左上に合わせる。
            // それ以外の業務画面は、画面の中央に配置する。
            form.StartPosition = FormStartPosition.Manual;
            if (isFullScreenForm)
            {
                form.Location = new Point(area.Left, area.Top);
            }
            else
            {
                // Centered, then clamped: a 1000×700 form on a 1920×1080 screen at the origin
                // lands at 460,190, and a form larger than the screen is pinned to the top-left
                // corner instead of being pushed off-screen.
                int locX = area.Left + (area.Width - form.Width) / 2;
                int locY = area.Top + (area.Height - form.Height) / 2;
                locX = Math.Max(area.Left, Math.Min(locX, area.Right - form.Width));
                locY = Math.Max(area.Top, Math.Min(locY, area.Bottom - form.Height));
                form.Location = new Point(locX, locY);
            }

            // Header fitting runs last, after fonts and column widths are final, so the
            // measurements use the scaled header fonts.
            EnsureAllGridHeadersFit(form);
        }

        /// <summary>
        /// フォーム内（およびタブページ内）のすべての DataGridView に対して、
        /// 列ヘッダーが切れないよう列幅・ヘッダー高さを調整し、
        /// 列構成が変わった場合も再度調整するフックを登録する。
        /// </summary>
        public static void EnsureAllGridHeadersFit(Control root)
        {
            if (root == null || root.IsDisposed) return;
            TabControl tabControl = root as TabControl;
            // A TabControl is handled through its TabPages. A SelectedIndexChanged hook, added
            // once per TabControl, refits the grids of the newly selected page each time the tab
            // changes.
            if (tabControl != null)
            {
                object owner;
                if (!_tabHeaderHooked.TryGetValue(tabControl, out owner))
                {
                    _tabHeaderHooked.Add(tabControl, new object());
                    tabControl.SelectedIndexChanged += delegate (object s, EventArgs e)
                    {
                        TabControl tc = s as TabControl;
                        if (tc != null && !tc.IsDisposed && tc.SelectedTab != null)
                            EnsureAllGridHeadersFit(tc.SelectedTab);
                    };
                }
                foreach (object p in tabControl.TabPages)
                    EnsureAllGridHeadersFit((TabPage)p);
                return;
            }

            // Every DataGridView found is fitted and hooked; nested TabControls go through the
            // branch above, and any other child with children is walked further.
            foreach (Control child in root.Controls)
            {
                if (child == null || child.IsDisposed) continue;
                DataGridView grid = child as DataGridView;
                if (grid != null) HookAndFitGridHeaders(grid);
                TabControl nested = child as TabControl;
                if (nested != null) EnsureAllGridHeadersFit(nested);
                else if (child.HasChildren) EnsureAllGridHeadersFit(child);
            }
        }

        private static void HookAndFitGridHeaders(DataGridView dgv)
        {
            // Fitting runs on every call, but the DataBindingComplete and ColumnAdded hooks are
            // added only once per grid, so rebinding or adding columns later refits the headers.
            EnsureGridHeadersFit(dgv);
            object owner;
            if (_headerHookedGrids.TryGetValue(dgv, out owner)) return;
            _headerHookedGrids.Add(dgv, new object());
            dgv.DataBindingComplete += delegate (object s, DataGridViewBindingCompleteEventArgs e)
            {
                DataGridView d = s as DataGridView;
                if (d != null && !d.IsDisposed) EnsureGridHeadersFit(d);
            };
            dgv.ColumnAdded += delegate (object s, DataGridViewColumnEventArgs e)
            {
                DataGridView d = s as DataGridView;
                if (d != null && !d.IsDisposed) EnsureGridHeadersFit(d);
            };
        }

        /// <summary>
        /// DataGridView の各列ヘッダーのテキストを測定し、テキストが切れないよう
        /// ヘッダー高さと列幅（最小幅）を調整する。
        /// EnableHeadersVisualStyles=false のときはヘッダーの選択色を通常色に揃える。
        /// </summary>
        public static void EnsureGridHeadersFit(DataGridView dgv)
        {
            // Grids with hidden headers or without columns are left untouched.
            if (dgv == null || dgv.IsDisposed || !dgv.ColumnHeadersVisible || dgv.Columns.Count == 0) return;

            // With visual styles off, the header style's own colours are drawn, so copying back
            // and fore colours into the selection colours keeps a selected column's header looking
            // like the others.
            if (!dgv.EnableHeadersVisualStyles && dgv.ColumnHeadersDefaultCellStyle != null)
            {
                /* ヘッダーの選択色を通常の背景色・文字色に揃える */
                Color bg = dgv.ColumnHeadersDefaultCellStyle.BackColor;
                Color fg = dgv.ColumnHeadersDefaultCellStyle.ForeColor;
                if (!bg.IsEmpty && bg != Color.Empty) dgv.ColumnHeadersDefaultCellStyle.SelectionBackColor = bg;
                if (!fg.IsEmpty && fg != Color.Empty) dgv.ColumnHeadersDefaultCellStyle.SelectionForeColor = fg;
            }

            // A column's own header-cell font wins over the grid header style, which wins over the
            // grid font.
            Font headerFont = dgv.ColumnHeadersDefaultCellStyle?.Font ?? dgv.Font;
            if (headerFont == null) return;

            /* ヘッダー内の改行ごとに 1 行ずつ測定し、最大幅と合計高さを求める。 */
            TextFormatFlags flags = TextFormatFlags.SingleLine | TextFormatFlags.NoPadding;

            int maxHeaderTextHeight = 0;
            foreach (DataGridViewColumn col in dgv.Columns)
            {
                // Hidden columns and blank headers neither widen columns nor raise the header
                // height.
                if (col == null || !col.Visible) continue;
                string text = col.HeaderText ?? string.Empty;
                if (string.IsNullOrWhiteSpace(text)) continue;

                Font colFont = col.HeaderCell?.Style?.Font ?? headerFont;
                // "Qty\r\nTotal" becomes two lines: the width is that of the wider line and the
                // height is the sum of both. The 800×100 proposed size only bounds each
                // measurement.
                string[] lines = text.Replace("\r\n", "\n").Split('\n');
                int measuredWidth = 0;
                int measuredHeight = 0;
                foreach (string line in lines)
                {
                    Size sz = TextRenderer.MeasureText(line, colFont, new Size(800, 100), flags);
                    if (sz.Width > measuredWidth) measuredWidth = sz.Width;
                    measuredHeight += sz.Height;
                }
                if (measuredHeight > maxHeaderTextHeight) maxHeaderTextHeight = measuredHeight;

                /* 余白（ソート可能な列はソート記号の分を追加） */
                int chrome = (col.SortMode == DataGridViewColumnSortMode.NotSortable) ? 16 : 24;
                int required = measuredWidth + chrome;

                // Fill columns, directly or through the grid's Fill mode, get their width from the
                // fill algorithm, so only their MinimumWidth is raised, and then only up to 280 so
                // a single long header cannot take over the grid.
                bool fillLike = col.AutoSizeMode == DataGridViewAutoSizeColumnMode.Fill ||
                                (col.AutoSizeMode == DataGridViewAutoSizeColumnMode.NotSet && dgv.AutoSizeColumnsMode == DataGridViewAutoSizeColumnsMode.Fill);
                if (fillLike)
                {
                    if (col.MinimumWidth < required)
                    {
                        try { col.MinimumWidth = Math.Max(col.MinimumWidth, Math.Min(required, 280)); }
                        catch { }
                    }
                }
                else
                {
                    // Other columns only grow; one already wider than required keeps its width,
                    // and a setter exception leaves it as it was.
                    if (col.Width < required)
                    {
                        try { col.Width = required; }
                        catch { }
                    }
                }
            }

            // With AutoSize header height the grid sizes its headers itself, so only fixed heights
            // are raised, to the tallest header plus 14 pixels: two 17-pixel lines need 48.
            if (maxHeaderTextHeight > 0 && dgv.ColumnHeadersHeightSizeMode != DataGridViewColumnHeadersHeightSizeMode.AutoSize)
            {
                int requiredHeight = maxHeaderTextHeight + 14; // 上下のマージン
                if (dgv.ColumnHeadersHeight < requiredHeight)
                {
                    try { dgv.ColumnHeadersHeight = requiredHeight; }
                    catch { }
                }
            }
        }
        #endregion

        #region ツリー走査ユーティリティ
        /// <summary>
        /// Records every control under root, parents first, with its pre-scale font, bounds, client
        /// size, anchor, padding, margin and size limits. For grids it also saves the four style
        /// fonts, in the order header, default, rows, alternating rows, that ScaleDataGridView
        /// indexes by.
        /// </summary>
        private static void SnapshotTree(Control root, List<Control> list, Dictionary<Control, Font> fonts,
            Dictionary<DataGridView, Font[]> gridStyleFonts,
            Dictionary<Control, Rectangle> bounds, Dictionary<Control, Size> clientSizes,
            Dictionary<Control, AnchorStyles> anchors, Dictionary<Control, Padding> paddings,
            Dictionary<Control, Padding> margins,
            Dictionary<Control, Size> minSizes, Dictionary<Control, Size> maxSizes)
        {
            if (root == null || root.IsDisposed) return;
            list.Add(root);
            // The recorded value is the control's current Font, which for a control without its
            // own font is the inherited one.
            fonts[root] = root.Font;
            DataGridView grid = root as DataGridView;
            if (grid != null && !gridStyleFonts.ContainsKey(grid))
                gridStyleFonts[grid] = new Font[]
                {
                    grid.ColumnHeadersDefaultCellStyle?.Font,
                    grid.DefaultCellStyle?.Font,
                    grid.RowsDefaultCellStyle?.Font,
                    grid.AlternatingRowsDefaultCellStyle?.Font
                };
            bounds[root] = root.Bounds;
            clientSizes[root] = root.ClientSize;
            anchors[root] = root.Anchor;
            paddings[root] = root.Padding;
            margins[root] = root.Margin;
            minSizes[root] = root.MinimumSize;
            maxSizes[root] = root.MaximumSize;

            TabControl tabControl = root as TabControl;
            if (tabControl != null)
            {
                // Tab pages are walked through TabPages, and the method returns so that the
                // TabControl's Controls collection is not walked a second time.
                foreach (object p in tabControl.TabPages)
                    SnapshotTree((TabPage)p, list, fonts, gridStyleFonts, bounds, clientSizes, anchors, paddings, margins, minSizes, maxSizes);
                return;
            }
            foreach (object c in root.Controls)
                SnapshotTree((Control)c, list, fonts, gridStyleFonts, bounds, clientSizes, anchors, paddings, margins, minSizes, maxSizes);
        }

        /// <summary>ツリー全体のレイアウト再計算を一時停止する（ネストしたコントロールも含む）</summary>
        private static void SuspendTree(Control ctrl)
        {
            if (ctrl == null || ctrl.IsDisposed) return;
            // Each parent is suspended before its children; tab controls reach their pages through
            // TabPages.
            ctrl.SuspendLayout();
            TabControl tabControl = ctrl as TabControl;
            if (tabControl != null)
            {
                foreach (object p in tabControl.TabPages)
                    SuspendTree((TabPage)p);
                return;
            }
            foreach (object c in ctrl.Controls)
                SuspendTree((Control)c);
        }

        /// <summary>SuspendTree を再開し、最終的なレイアウトを一度だけ確定する</summary>
        private static void ResumeTree(Control ctrl)
        {
            // Children resume before their parent, and each ResumeLayout(true) performs layout, so
            // the root, resumed last, lays out with every descendant already at its final size.
            if (ctrl == null || ctrl.IsDisposed) return;
            TabControl tabControl = ctrl as TabControl;
            if (tabControl != null)
            {
                foreach (object p in tabControl.TabPages)
                    ResumeTree((TabPage)p);
            }
            else
            {
                foreach (object c in ctrl.Controls)
                    ResumeTree((Control)c);
            }
            ctrl.ResumeLayout(true);
        }
        #endregion

        #region 単一コントロールのスケール
        /// <summary>
        /// Scales one control from its snapshot in a fixed order: size limits, padding and margin,
        /// font, bounds by dock style, then type-specific parts, and finally the stamp and the
        /// ControlAdded hook. ApplyToForm and the ControlAdded hooks both use it.
        /// </summary>
        private static void ScaleSingleControl(Control c, Form ownerForm, float scaleX, float scaleY, float fontScale, float dpiScale,
            Dictionary<Control, Font> origFonts,
            Dictionary<DataGridView, Font[]> origGridStyleFonts,
            Dictionary<Control, Rectangle> origBounds,
            Dictionary<Control, Padding> origPadding,
            Dictionary<Control, Padding> origMargin,
            Dictionary<Control, Size> origMinSize,
            Dictionary<Control, Size> origMaxSize)
        {
            if (c == null || c.IsDisposed) return;

            /* すでにスケール済みのコントロールは二重に処理しない */
            ControlScaleStamp stamp;
            // A stamp means the control was scaled before, for instance when a scaled control is
            // added to another container; skipping it prevents compound scaling.
            if (_scaledControls.TryGetValue(c, out stamp)) return;

            /* Min/Max サイズ */
            Size origMin, origMax;
            // Empty limits mean no limit and are left as they are.
            if (origMinSize.TryGetValue(c, out origMin) && !origMin.IsEmpty)
                c.MinimumSize = ScaleSize(origMin, scaleX, scaleY);
            if (origMaxSize.TryGetValue(c, out origMax) && !origMax.IsEmpty)
                c.MaximumSize = ScaleSize(origMax, scaleX, scaleY);

            /* Padding / Margin */
            Padding origPad, origMar;
            // Zero padding or margin has nothing to scale and is skipped.
            if (origPadding.TryGetValue(c, out origPad) && origPad != Padding.Empty)
                c.Padding = ScalePadding(origPad, scaleX, scaleY);
            if (origMargin.TryGetValue(c, out origMar) && origMar != Padding.Empty)
                c.Margin = ScalePadding(origMar, scaleX, scaleY);

            /* フォント */
            ApplyFontToControl(c, ownerForm, origFonts, fontScale, dpiScale);

            /* 配置：タブページは親の TabControl が配置するため対象外 */
            Rectangle origBound;
            // Tab pages are placed by their TabControl, so their bounds are not touched.
            if (!(c is TabPage) && origBounds.TryGetValue(c, out origBound))
            {
                switch (c.Dock)
                {
                    case DockStyle.Fill:
                        /* 親側のスケール後に Dock 配置で位置・サイズが決まるため、何もしない。 */
                        break;
                    case DockStyle.Top:
                    case DockStyle.Bottom:
                        // Top- and bottom-docked controls change only height, e.g. a 60-pixel bar
                        // at 1.5 becomes 90 high while its width comes from the parent.
                        if (origBound.Height > 0)
                            c.Height = Math.Max(1, RoundPx(origBound.Height * scaleY)); // 縦のみ拡大
                        break;
                    case DockStyle.Left:
                    case DockStyle.Right:
                        if (origBound.Width > 0)
                            c.Width = Math.Max(1, RoundPx(origBound.Width * scaleX)); // 横のみ拡大
                        break;
                    default:
                        // Undocked controls move to their scaled position, e.g. (100, 40) at 1.5
                        // becomes (150, 60); zero or negative sizes stay as recorded.
                        int nx = RoundPx(origBound.X * scaleX);
                        int ny = RoundPx(origBound.Y * scaleY);
                        int nw = origBound.Width > 0 ? Math.Max(1, RoundPx(origBound.Width * scaleX)) : origBound.Width;
                        int nh = origBound.Height > 0 ? Math.Max(1, RoundPx(origBound.Height * scaleY)) : origBound.Height;
                        c.Location = new Point(nx, ny);
                        /* 1 行の入力欄はフォントで高さが決まるため、
                         * 縦方向へ比例拡大せず幅だけを比例拡大する。 */
                        if (c is Label && c.AutoSize)
                            break;
                        // Drop-down combo boxes, single-line text boxes, date pickers and numeric
                        // spinners get only a new width; their height follows the font set above,
                        // which is why fonts are applied before bounds.
                        if (c is ComboBox && ((ComboBox)c).DropDownStyle != ComboBoxStyle.Simple)
                            c.Width = nw;
                        else if (c is TextBox && !((TextBox)c).Multiline)
                            c.Width = nw;
                        else if (c is DateTimePicker || c is NumericUpDown)
                            c.Width = nw;
                        else
                            c.Size = new Size(nw, nh);
                        break;
                }
            }

            // Grids, list views, tab strips with a fixed item size and buttons with images also
            // get their inner parts scaled.
            DataGridView grid = c as DataGridView;
            if (grid != null)
            {
                Font[] snappedFonts;
                origGridStyleFonts.TryGetValue(grid, out snappedFonts);
                ScaleDataGridView(grid, ownerForm, scaleX, scaleY, fontScale, dpiScale, snappedFonts);
            }
            else if (c is ListView)
            {
                // List view columns scale horizontally with a floor of 20 pixels; zero-width
                // columns stay zero.
                foreach (ColumnHeader h in ((ListView)c).Columns)
                    if (h.Width > 0)
                        h.Width = Math.Max(20, RoundPx(h.Width * scaleX));
            }
            else if (c is TabControl && !((TabControl)c).ItemSize.IsEmpty && ((TabControl)c).ItemSize.Width > 0 && ((TabControl)c).ItemSize.Height > 0)
            {
                TabControl tc = (TabControl)c;
                // Tab headers scale on both axes, at least 24×18 pixels.
                tc.ItemSize = new Size(Math.Max(24, RoundPx(tc.ItemSize.Width * scaleX)),
                    Math.Max(18, RoundPx(tc.ItemSize.Height * scaleY)));
            }
            else if (c is ButtonBase && ((ButtonBase)c).Image != null && Math.Abs(fontScale - 1f) > 0.04f)
            {
                /* 全体の拡大率に合わせたボタン画像を高品質で生成する */
                ScaleButtonImage((ButtonBase)c, fontScale);
            }

            // The stamp is set last, and every control is hooked, not only containers, so children
            // added later to any of them are scaled with the form's stored factors.
            RecordControlScaled(c, scaleX, scaleY);
            HookContainer(c, ownerForm);
        }

        private static void ScaleDataGridView(DataGridView dgv, Form ownerForm, float scaleX, float scaleY, float fontScale, float dpiScale, Font[] snappedFonts)
        {
            // Heights are scaled with floors of 22 for the header and 20 for rows, both on the row
            // template, which new rows copy, and on rows already present.
            try
            {
                /* ヘッダー・行の高さと各列幅を拡大 */
                if (dgv.ColumnHeadersHeight > 0)
                    dgv.ColumnHeadersHeight = Math.Max(22, RoundPx(dgv.ColumnHeadersHeight * scaleY));
                if (dgv.RowTemplate != null && dgv.RowTemplate.Height > 0)
                    dgv.RowTemplate.Height = Math.Max(20, RoundPx(dgv.RowTemplate.Height * scaleY));
                foreach (DataGridViewRow row in dgv.Rows)
                {
                    if (row.Height > 0)
                        row.Height = Math.Max(20, RoundPx(row.Height * scaleY));
                }

                /* セルスタイルのフォント（ヘッダー・既定・行・交互行）も拡大 */
                ScaleCellStyleFont(dgv.ColumnHeadersDefaultCellStyle, snappedFonts?[0], ownerForm, fontScale, dpiScale);
                // Style fonts are scaled from the snapshot taken before scaling began, indexed
                // header, default, rows, alternating rows; snappedFonts is null for a grid missing
                // from the snapshot, and the styles' current fonts are used then.
                ScaleCellStyleFont(dgv.DefaultCellStyle, snappedFonts?[1], ownerForm, fontScale, dpiScale);
                ScaleCellStyleFont(dgv.RowsDefaultCellStyle, snappedFonts?[2], ownerForm, fontScale, dpiScale);
                ScaleCellStyleFont(dgv.AlternatingRowsDefaultCellStyle, snappedFonts?[3], ownerForm, fontScale, dpiScale);

                /* 列の幅、最小幅・列別フォントを拡大 */
                foreach (DataGridViewColumn col in dgv.Columns)
                {
                    if (col == null) continue;
                    // Fill columns are sized by the grid's fill algorithm and skipped. For the
                    // others MinimumWidth is scaled first, with a floor of 16, and the width is
                    // kept at least that minimum: width 100 and minimum 5 at 1.5 give 150 and 16.
                    if (col.AutoSizeMode != DataGridViewAutoSizeColumnMode.Fill)
                    {
                        int newMin = Math.Max(16, RoundPx(col.MinimumWidth * scaleX));
                        col.MinimumWidth = newMin;
                        col.Width = Math.Max(newMin, RoundPx(col.Width * scaleX));
                    }
                    // Column fonts are scaled from the column's current font, since column styles
                    // are not part of the snapshot.
                    if (col.HasDefaultCellStyle && col.DefaultCellStyle != null && col.DefaultCellStyle.Font != null)
                        ScaleCellStyleFont(col.DefaultCellStyle, col.DefaultCellStyle.Font, ownerForm, fontScale, dpiScale);
                }
            }
            catch { }
        }

        private static void ScaleCellStyleFont(DataGridViewCellStyle style, Font capturedOrigFont, Form ownerForm, float fontScale, float dpiScale)
        {
            if (style == null) return;
            // The snapshot font is used when there is one, otherwise the style's current font;
            // with neither, nothing changes.
            Font origFont = capturedOrigFont ?? style.Font;
            if (origFont == null) return;
            object owner;
            // A font found in the generated table is already scaled, so it is only reassigned,
            // which keeps a repeated pass from enlarging it again.
            if (_generatedScaledFonts.TryGetValue(origFont, out owner))
            {
                /* 既に拡大済みの Font は再調整せず、そのまま設定する */
                if (!ReferenceEquals(style.Font, origFont)) style.Font = origFont;
                return;
            }

            Font recordedFont;
            // The first original recorded for a style stays, so GetUnscaledFont keeps returning
            // the design font.
            if (!_unscaledFonts.TryGetValue(style, out recordedFont))
                _unscaledFonts.Add(style, origFont);
            style.Font = CreateScaledFontFromOriginal(origFont, ownerForm, fontScale, dpiScale);
        }

        private static void ScaleButtonImage(ButtonBase btn, float imgScale)
        {
            // Resamples the button image by the full font factor, DPI part included, with bicubic
            // interpolation; 32×32 at 1.5 becomes 48×48, with at least 12 pixels per side. If the
            // size would not change the image is kept, and any exception leaves the original in
            // place.
            try
            {
                Image orig = btn.Image;
                int w = Math.Max(12, RoundPx(orig.Width * imgScale));
                int h = Math.Max(12, RoundPx(orig.Height * imgScale));
                if (w == orig.Width && h == orig.Height) return;
                Bitmap bmp = new Bitmap(w, h);
                using (Graphics g = Graphics.FromImage(bmp))
                {
                    g.InterpolationMode = System.Drawing.Drawing2D.InterpolationMode.HighQualityBicubic;
                    g.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.HighQuality;
                    g.PixelOffsetMode = System.Drawing.Drawing2D.PixelOffsetMode.HighQuality;
                    g.DrawImage(orig, 0, 0, w, h);
                }
                btn.Image = bmp;
            }
            catch { }
        }

        private static void ApplyFontToControl(Control c, Form ownerForm, Dictionary<Control, Font> origFonts,
            float fontScale, float dpiScale)
        {
            Font orig;
            // Controls missing from the snapshot, or whose snapshot font is null, keep their font.
            if (!origFonts.TryGetValue(c, out orig) || orig == null) return;
            object owner;
            /* 既に拡大済みの Font は再調整しない。無制限に拡大されてしまう。 */
            if (_generatedScaledFonts.TryGetValue(orig, out owner)) return;

            Font recordedFont;
            // The design font is recorded once per control for GetUnscaledFont.
            if (!_unscaledFonts.TryGetValue(c, out recordedFont))
                _unscaledFonts.Add(c, orig);

            Font newFont = CreateScaledFontFromOriginal(orig, ownerForm, fontScale, dpiScale);
            c.Font = newFont;
        }

        /// <summary>
        /// 元フォントから拡大後のフォントを生成する（最小サイズを下回らない）。
        /// 生成したフォントは再拡大されないよう記録する。
        /// </summary>
        private static Font CreateScaledFontFromOriginal(Font orig, Form ownerForm, float fontScale, float dpiScale)
        {
            // Pixel fonts take the full factor because their size does not follow DPI, while point
            // fonts have the DPI part divided out because Windows already renders points larger at
            // higher DPI. With factor 1.8 at 144 DPI, 9 pt becomes 10.8 pt but 12 px becomes 21.6
            // px.
            bool pixel = orig.Unit == GraphicsUnit.Pixel;
            float scale = pixel ? fontScale : fontScale / Math.Max(1f, dpiScale);
            // Sizes are rounded to one decimal and floored at MinFontPixel or the DPI-dependent
            // point minimum.
            float size = Math.Max(pixel ? MinFontPixel : GetMinPointSize(ownerForm), (float)Math.Round(orig.Size * scale, 1));
            Font newFont;
            // If the FontFamily object cannot be used, the font is built again from its name.
            try { newFont = new Font(orig.FontFamily, size, orig.Style, orig.Unit); }
            catch { newFont = new Font(orig.Name, size, orig.Style, orig.Unit); }
            // Registration keeps later passes from scaling this font again.
            RegisterScaledFont(newFont);
            return newFont;
        }

        /// <summary>動的追加コントロールもフォーム拡大率でスケールする（GC 非依存）</summary>
        private static void HookContainer(Control container, Form ownerForm)
        {
            // Registers, once per control, a ControlAdded handler that scales a newly added
            // subtree with the owner form's stored factors instead of recomputing them.
            if (container == null || container.IsDisposed || ownerForm == null) return;
            object owner;
            if (_containerHooked.TryGetValue(container, out owner)) return;
            _containerHooked.Add(container, new object());
            container.ControlAdded += delegate(object s, ControlEventArgs e)
            {
                if (e.Control == null || e.Control.IsDisposed) return;
                ControlScaleStamp child_stamp;
                // Controls that already carry a stamp are left alone, so moving a scaled control
                // into this container does not enlarge it again.
                if (_scaledControls.TryGetValue(e.Control, out child_stamp)) return;
                FormScaleState ownerState;
                // Without stored state for the owner form there are no factors, and the new
                // control stays at its design size.
                if (!_formStates.TryGetValue(ownerForm, out ownerState)) return;
                float divisor = Math.Max(1f, ownerState.DpiScale);
                float fs = ownerState.FontScale / divisor;
                // Uses the same 0.004 tolerance as ApplyToForm, so nothing happens for a form that
                // was not scaled.
                if (Math.Abs(ownerState.ScaleX - 1f) < 0.004f && Math.Abs(ownerState.ScaleY - 1f) < 0.004f && Math.Abs(fs - 1f) < 0.004f) return;

                var origFonts = new Dictionary<Control, Font>();
                var origGridStyleFonts = new Dictionary<DataGridView, Font[]>();
                var origBounds = new Dictionary<Control, Rectangle>();
                var origClient2 = new Dictionary<Control, Size>();
                var origAnchors2 = new Dictionary<Control, AnchorStyles>();
                var origPadding2 = new Dictionary<Control, Padding>();
                var origMargin2 = new Dictionary<Control, Padding>();
                var origMin = new Dictionary<Control, Size>();
                var origMax = new Dictionary<Control, Size>();
                var all = new List<Control>();
                // The added subtree is snapshotted from its own bounds, so its coordinates are
                // treated as design coordinates inside the already scaled parent.
                SnapshotTree(e.Control, all, origFonts, origGridStyleFonts, origBounds, origClient2, origAnchors2, origPadding2, origMargin2, origMin, origMax);

                /* レイアウト再計算を一時停止し、確定後に一度だけ実行する */
                SuspendTree(e.Control);
                try
                {
                    foreach (Control c in all)
                    {
                        ScaleSingleControl(c, ownerForm, ownerState.ScaleX, ownerState.ScaleY, ownerState.FontScale, ownerState.DpiScale, origFonts, origGridStyleFonts, origBounds,
                            origPadding2, origMargin2, origMin, origMax);
                    }
                }
                finally
                {
                    // Layout of the new subtree resumes once, in finally, even if scaling one of
                    // its controls throws.
                    ResumeTree(e.Control);
                }
            };
        }

        private static void RecordControlScaled(Control c, float scaleX, float scaleY)
        {
            ControlScaleStamp ignored;
            // A later call with other factors does not replace an existing stamp.
            if (!_scaledControls.TryGetValue(c, out ignored))
                _scaledControls.Add(c, new ControlScaleStamp { AppliedScaleX = scaleX, AppliedScaleY = scaleY });
        }
        #endregion

        #region 小片
        private static Size ScaleSize(Size sz, float scaleX, float scaleY)
        {
            // A zero component means no limit for MinimumSize and MaximumSize and stays zero;
            // positive ones scale with a floor of 1.
            return new Size(
                sz.Width > 0 ? Math.Max(1, RoundPx(sz.Width * scaleX)) : sz.Width,
                sz.Height > 0 ? Math.Max(1, RoundPx(sz.Height * scaleY)) : sz.Height);
        }

        /// <summary>余白（Padding/Margin）を横縦個別に拡大</summary>
        private static Padding ScalePadding(Padding p, float scaleX, float scaleY)
        {
            // Unlike sizes, positive values have no floor and can round to 0: 1 px at 0.45 becomes
            // 0.
            return new Padding(
                p.Left > 0 ? RoundPx(p.Left * scaleX) : p.Left,
                p.Top > 0 ? RoundPx(p.Top * scaleY) : p.Top,
                p.Right > 0 ? RoundPx(p.Right * scaleX) : p.Right,
                p.Bottom > 0 ? RoundPx(p.Bottom * scaleY) : p.Bottom);
        }

        private static int RoundPx(float value)
        {
            // AwayFromZero rounds 2.5 to 3, where Math.Round's default rounding would give 2.
            return (int)Math.Round(value, MidpointRounding.AwayFromZero);
        }
        #endregion
    }
}
