/*
 * Translates a Windows Forms screen at run time by walking its control tree and replacing Japanese
 * source text with the selected language. Each control's first-seen Japanese text and unscaled
 * font are kept in weak tables, so any language can be applied again from the source. The current
 * language lives in one static field that is loaded from or saved to the shop settings table, and
 * changing it also switches the installed Windows input language and raises LanguageChanged. An
 * idle hook revisits open forms and applies only those whose stamp lacks the current language.
 * Lookup goes through a fixed dictionary, then whitespace, colon and newline variants, then regex
 * patterns.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using ObtaFen.Net.Classes.Controls;

namespace ObtaFen.Net.Classes
{
    /// <summary>
    /// ランタイム多言語化ヘルパー。
    /// ・原文（日本語）は保持し、言語切替のたびに「原文→翻訳」を再適用するためラウンドトリップ可能。
    /// ・ユーザー入力値（顧客名・ボトル名・店舗名等の TextBox/グリッドデータ）は翻訳対象外。
    /// ・UI自動拡大（UiAutoScaler）と連携し、言語切替時もポイント指定を保持して再レイアウトする。
    /// </summary>
    public static class AppLocalizer
    {
        /// <summary>SQLite M_SHOP_SETTING の表示言語保存先ID。</summary>
        private const int SettingIdLanguage = 100;

        /// <summary>
        /// Shared by every translation, font and pattern step; Translate returns its input
        /// unchanged while this is Ja. The property setter, LoadFromDatabase and SaveToDatabase all
        /// write it, but only the setter and SaveToDatabase raise LanguageChanged.
        /// </summary>
        private static AppLanguage _currentLanguage = AppLanguage.Ja;
        /// <summary>
        /// Set on the first EnableAutoLocalize call so later calls never attach a second Idle
        /// handler; the handler is a lambda that is not stored anywhere, so it cannot be detached
        /// afterwards.
        /// </summary>
        private static bool _autoHookInstalled = false;

        // フォームごとの原文（日本語）・原フォントを保持（ラウンドトリップ用、外部プロパティ汚染なし）
        private static readonly ConditionalWeakTable<object, OriginalState> _states = new ConditionalWeakTable<object, OriginalState>();

        // ComboBox（非データバインド、アイテムが文字列のもの）の原文アイテムキャッシュ
        private static readonly ConditionalWeakTable<ComboBox, ComboOriginalState> _comboStates =
            new ConditionalWeakTable<ComboBox, ComboOriginalState>();

        /// <summary>フォームに最後に適用した言語（フォーム生成後に言語が切り替わった場合のみ再適用するために使用・DB同期を避ける軽量キャッシュ）</summary>
        private static readonly ConditionalWeakTable<Form, FormStamp> _formStamps =
            new ConditionalWeakTable<Form, FormStamp>();

        /// <summary>
        /// Form count seen on the last idle pass; starting at -1 means the first pass can never
        /// equal it and so always runs.
        /// </summary>
        private static int _lastIdleFormCount = -1;
        /// <summary>
        /// Environment.TickCount of the last idle pass, compared with wrap-safe subtraction to
        /// allow at most one pass per 300 ms while the form count stays the same.
        /// </summary>
        private static int _lastIdleTick = 0;

        /// <summary>
        /// Records which language was last applied to a form, so the idle hook can skip forms that
        /// already show the current language without touching the database.
        /// </summary>
        private sealed class FormStamp { public AppLanguage Language; }

        /// <summary>
        /// Per-object memory of the Japanese source text and the font before any language or zoom
        /// change; kept in a weak table, so it disappears with the control and nothing is written
        /// to Tag or other control properties.
        /// </summary>
        private class OriginalState
        {
            /// <summary>
            /// The Japanese text Translate is fed on every apply; it is replaced only when other
            /// code changes the control's text after the last apply.
            /// </summary>
            public string OriginalText;
            /// <summary>
            /// Text this class last wrote, used to tell its own writes apart from text set
            /// elsewhere; if a label shows "Booking" and this also holds "Booking", the source
            /// stays "予約".
            /// </summary>
            public string LastAppliedText;
            /// <summary>
            /// Unscaled base font; every later size is computed from it, so repeated applies and
            /// zoom changes never compound the shrink ratios.
            /// </summary>
            public Font OriginalFont;
        }

        /// <summary>
        /// Cache for unbound combo boxes whose items are strings, holding the Japanese items as
        /// first seen so they can be retranslated from source after each switch.
        /// </summary>
        private class ComboOriginalState
        {
            /// <summary>
            /// Index-aligned with the combo's items; once the item count differs, the cache is
            /// treated as unusable and the combo is left alone.
            /// </summary>
            public List<string> OriginalItems;
            public Font OriginalFont;
        }

        /// <summary>
        /// Raised with a null sender and empty arguments; SaveToDatabase raises it even when the
        /// language did not change, while the property setter does not.
        /// </summary>
        public static event EventHandler LanguageChanged;

        /// <summary>現在の言語（変更すると入力方式を切り替え、LanguageChanged を通知）</summary>
        public static AppLanguage CurrentLanguage
        {
            get { return _currentLanguage; }
            set
            {
                // Assigning the value already in effect is a no-op: no input-language switch and
                // no event.
                if (_currentLanguage == value) return;
                // Stored before the input language is switched and the event fires, so handlers
                // that call Translate or Apply already see the new language.
                _currentLanguage = value;
                // ◆ v6.9.138 言語切替時に日本語入力方式(IME)も自動連動（OSタスクバーの「あ」/「A」表示が切り替わる）
                ApplyInputLanguage(_currentLanguage);
                // The event carries no data and nothing here retranslates forms; listeners must
                // read CurrentLanguage themselves, or the idle hook picks the change up.
                if (LanguageChanged != null) LanguageChanged(null, EventArgs.Empty);
            }
        }

        /// <summary>現在の言語に対応する日本語入力方式(IME)へ切り替える（失敗は無視）</summary>
        public static bool ApplyInputLanguageForCurrent() { return ApplyInputLanguage(_currentLanguage); }

        /// <summary>
        /// ◆ v6.9.138 指定言語に対応する入力方式をOSへ適用する。
        /// 対象言語に対応する入力方式（日本語入力・Microsoft Pinyin・Microsoft Bopomofo）が
        /// OSにインストールされていれば自動で切り替え、タスクバーの入力インジケーターも更新する。
        /// </summary>
        public static bool ApplyInputLanguage(AppLanguage lang)
        {
            // Any exception from listing or switching input languages is swallowed and reported as
            // false, so a missing input method never blocks a language change.
            try
            {
                // Null when no installed input language matches the language's culture prefixes,
                // for example English chosen on a PC with only Japanese input installed.
                var target = FindInstalledInputLanguage(lang);
                if (target != null)
                {
                    var cur = System.Windows.Forms.InputLanguage.CurrentInputLanguage;
                    // Comparing handles skips the assignment when the target layout is already
                    // active; this still counts as success.
                    if (cur != null && cur.Handle == target.Handle) return true;
                    // Setting CurrentInputLanguage activates the layout for the current thread,
                    // which also updates the taskbar input indicator.
                    System.Windows.Forms.InputLanguage.CurrentInputLanguage = target;
                    return true;
                }
            }
            catch { }
            // False means no match was installed or the switch threw; the calls inside this class
            // ignore the result.
            return false;
        }

        /// <summary>OSに対象言語の日本語入力方式がインストールされているか</summary>
        public static bool IsInputLanguageInstalled(AppLanguage lang)
        {
            // An exception while listing input languages counts as not installed.
            try { return FindInstalledInputLanguage(lang) != null; }
            catch { return false; }
        }

        /// <summary>対象言語に対応する入力方式を列挙（日本語=ja-JP / 繁体=zh-TW・zh-HK / 簡体=zh-CN / 英語=en-US系）</summary>
        private static System.Windows.Forms.InputLanguage FindInstalledInputLanguage(AppLanguage lang)
        {
            // Prefixes are tried in array order and the first match wins, so for ZhTw an exact
            // zh-TW layout beats a zh-HK one whatever order the OS lists them in.
            string[] prefixes;
            // Ja is the default branch, so any enum value not named here falls back to Japanese
            // input.
            switch (lang)
            {
                case AppLanguage.ZhTw: prefixes = new[] { "zh-TW", "zh-Hant", "zh-HK", "zh-MO" }; break;
                case AppLanguage.ZhCn: prefixes = new[] { "zh-CN", "zh-Hans", "zh-SG" }; break;
                case AppLanguage.En:   prefixes = new[] { "en-US", "en-GB", "en" }; break;
                default:               prefixes = new[] { "ja-JP", "ja" }; break;
            }
            var list = System.Windows.Forms.InputLanguage.InstalledInputLanguages;
            // The prefix loop is the outer loop, so priority comes from the prefix list and not
            // from the installation order.
            foreach (var prefix in prefixes)
                foreach (System.Windows.Forms.InputLanguage il in list)
                {
                    // A layout without a culture gets an empty name and can never match.
                    string name = il.Culture?.Name ?? string.Empty;
                    // Matches the exact culture name or a subculture of it, so "en" also catches
                    // "en-AU" and "zh-Hant" catches "zh-Hant-TW"; case is ignored.
                    if (string.Equals(name, prefix, StringComparison.OrdinalIgnoreCase)
                        || name.StartsWith(prefix + "-", StringComparison.OrdinalIgnoreCase))
                        return il;
                }
            // Null tells ApplyInputLanguage and IsInputLanguageInstalled that nothing matches.
            return null;
        }

        /// <summary>ツールバー言語バッジ表示文字列（各言語で「言語」を表す）</summary>
        public static string GetToolbarBadgeText(AppLanguage lang)
        {
            // Returned literally per language rather than through Translate, so it depends neither
            // on the dictionary nor on the current language.
            switch (lang)
            {
                case AppLanguage.ZhTw: return "語言"; // 日:言語
                case AppLanguage.ZhCn: return "语言"; // 日:言語（簡体字）
                case AppLanguage.En:   return "LANG"; // 日:言語
                default:              return "言語";  // 日:言語
            }
        }

        /// <summary>言語の表示名</summary>
        public static string GetLanguageDisplayName(AppLanguage lang)
        {
            // Each name is written in its own language, independent of the current language.
            switch (lang)
            {
                case AppLanguage.ZhTw: return "繁體中文";  // 日:繁体字
                case AppLanguage.ZhCn: return "简体中文";  // 日:簡体字
                case AppLanguage.En:   return "English";
                default:              return "日本語";
            }
        }

        /// <summary>
        /// Fixed family per language used by CreateLocalizedFont for every rebuilt font; the family
        /// a control was designed with is ignored, so all translated controls share one face per
        /// language.
        /// </summary>
        public static string GetFontFamilyName(AppLanguage lang)
        {
            switch (lang)
            {
                case AppLanguage.ZhTw: return "Microsoft JhengHei UI";
                case AppLanguage.ZhCn: return "Microsoft YaHei UI";
                case AppLanguage.En:   return "Segoe UI";
                default:              return "メイリオ";
            }
        }

        /// <summary>データベースから保存済み言語を取得（未設定・異常値は原典（日本語）に安全フォールバック）</summary>
        public static AppLanguage LoadFromDatabase(string masterDbName = "")
        {
            // Any failure, such as a missing table or unreachable database, ends in the Japanese
            // fallback below instead of an exception.
            try
            {
                // An empty argument means the application's master database from CommonProperties.
                string dbMaster = string.IsNullOrEmpty(masterDbName) ? CommonProperties.MasterDatabase : masterDbName;

                // Reads the USE column of the settings row with ID 100, which SaveToDatabase
                // writes as the enum's integer value.
                var useValStr = DataAccess.SelectOne(
                    "SELECT USE FROM M_SHOP_SETTING WHERE ID = @ID",
                    new System.Collections.Generic.List<System.Data.SQLite.SQLiteParameter> {
                        DataAccess.CreateParameter("@ID", SettingIdLanguage)
                    }, dbMaster);

                // Empty, missing or non-numeric values skip to the fallback; for example "x" fails
                // TryParse.
                if (!string.IsNullOrEmpty(useValStr) && int.TryParse(useValStr, out int langVal))
                {
                    // Rejects integers outside the enum, for example 99, so a corrupted row cannot
                    // yield an undefined language.
                    if (Enum.IsDefined(typeof(AppLanguage), langVal))
                    {
                        // Written straight to the field, not through the property, so no
                        // LanguageChanged fires during load; forms pick the language up when Apply
                        // next runs on them.
                        _currentLanguage = (AppLanguage)langVal;
                        // ◆ v6.9.138 保存済み言語に対応する日本語入力方式(IME)をOSへ即時適用
                        ApplyInputLanguage(_currentLanguage);
                        return _currentLanguage;
                    }
                }
            }
            catch { }

            // Also resets a language set earlier in this session back to Ja when the stored value
            // is missing or invalid.
            _currentLanguage = AppLanguage.Ja;
            return _currentLanguage;
        }

        /// <summary>マスタ設定に言語を保存（USEカラムにAppLanguage整数値を保存）</summary>
        public static void SaveToDatabase(AppLanguage lang, string masterDbName = "")
        {
            // Set first and outside the try, so the language changes in memory even if the
            // database write below fails.
            _currentLanguage = lang;
            // Database errors are swallowed; in that case the choice lasts only until the next
            // LoadFromDatabase.
            try
            {
                string dbMaster = string.IsNullOrEmpty(masterDbName) ? CommonProperties.MasterDatabase : masterDbName;
                // Stored as the enum's integer, the same form LoadFromDatabase parses back.
                int langInt = (int)lang;

                // An existence check followed by UPDATE or INSERT writes the row whether or not it
                // exists yet, without needing an upsert statement.
                if (DataAccess.Exists(
                    "SELECT 1 FROM M_SHOP_SETTING WHERE ID = @ID",
                    new System.Collections.Generic.List<System.Data.SQLite.SQLiteParameter> {
                        DataAccess.CreateParameter("@ID", SettingIdLanguage)
                    }, dbMaster))
                {
                    // The MEMO column receives the same fixed Japanese label on both the update
                    // and the insert path.
                    DataAccess.Execute(
                        "UPDATE M_SHOP_SETTING SET USE = @USE, MEMO = @MEMO WHERE ID = @ID",
                        new System.Collections.Generic.List<System.Data.SQLite.SQLiteParameter> {
                            DataAccess.CreateParameter("@USE", langInt),
                            DataAccess.CreateParameter("@MEMO", "表示言語"),
                            DataAccess.CreateParameter("@ID", SettingIdLanguage)
                        }, dbMaster);
                }
                else
                {
                    DataAccess.Execute(
                        "INSERT INTO M_SHOP_SETTING (ID, MEMO, USE) VALUES (@ID, @MEMO, @USE)",
                        new System.Collections.Generic.List<System.Data.SQLite.SQLiteParameter> {
                            DataAccess.CreateParameter("@ID", SettingIdLanguage),
                            DataAccess.CreateParameter("@MEMO", "表示言語"),
                            DataAccess.CreateParameter("@USE", langInt)
                        }, dbMaster);
                }
            }
            catch { }

            // ◆ v6.9.138 言語変更時に日本語入力方式(IME)も自動切り替え
            ApplyInputLanguage(_currentLanguage);

            // Fires unconditionally, even when lang equals the previous language, unlike the
            // property setter.
            if (LanguageChanged != null) LanguageChanged(null, EventArgs.Empty);
        }

        /// <summary>
        /// アイドル時に開いているフォームを巡回し、現在の言語が未適用のフォームだけを翻訳するフックを登録する。
        /// フォーム数が変わらず前回から300ms未満の場合は処理しない。
        /// </summary>
        public static void EnableAutoLocalize()
        {
            // Second and later calls return here, so only one handler is ever attached.
            if (_autoHookInstalled) return;
            _autoHookInstalled = true;

            // Idle fires every time the message queue empties, often many times a second, which is
            // why a cheap throttle runs before any form walk.
            Application.Idle += (s, e) =>
            {
                // An exception aborts the rest of this pass silently; forms not reached stay
                // unstamped and are retried on a later pass.
                try
                {
                    // A change in this count, such as a newly opened dialog, forces a pass at once
                    // regardless of the timer.
                    int count = Application.OpenForms.Count;
                    int now = Environment.TickCount;
                    // The unchecked subtraction stays correct when TickCount wraps: with the last
                    // tick at int.MaxValue-100 and now at int.MinValue+100 the difference is 201,
                    // under 300, so the pass is skipped.
                    if (count == _lastIdleFormCount && unchecked(now - _lastIdleTick) < 300) return; // 同一状態なら再処理不要
                    // Both values are refreshed before the walk, so a pass that throws is not
                    // repeated until the count changes or 300 ms pass.
                    _lastIdleFormCount = count;
                    _lastIdleTick = now;

                    // The excluded dialog types are never translated here; the same list appears
                    // in ApplyAllOpenForms and both must be changed together.
                    foreach (Form f in Application.OpenForms)
                    {
                        // フォーム管理窓等は翻訳対象外
                        if (f == null || f.IsDisposed
                            || f is FormLanguagePicker
                            || f is Forms.FormLicense
                            || f is Forms.FormBackupRestore
                            || f is Forms.FormCampaign
                            || f is Forms.FormJanCatalogPicker
                            || f is Forms.FormJanBindDialog
                            || f is Forms.FormSmartOcrImport
                            || f is Forms.FormOcrSlackSettings
                            || f is Forms.FormExpense) continue;
                        // すでに現在の言語で適用済みならスキップ（新規フォームのみ実処理）
                        if (_formStamps.TryGetValue(f, out var stamp) && stamp.Language == _currentLanguage) continue;
                        // Reached for new forms and for forms stamped with an older language, so a
                        // switch reaches every open form on the next unthrottled pass; Apply
                        // restamps the form.
                        Apply(f);
                    }
                }
                catch { }
            };
        }

        /// <summary>開いているフォームを再適用する（除外対象はスキップ）</summary>
        public static void ApplyAllOpenForms()
        {
            // Exceptions are swallowed; forms processed before the failure keep their new text.
            try
            {
                // Forms are collected into a snapshot first, so Apply never runs while OpenForms
                // is being enumerated.
                var forms = new List<Form>();
                foreach (Form f in Application.OpenForms)
                {
                    // Same exclusion list as the idle hook; keep the two in step.
                    if (f == null || f.IsDisposed
                        || f is FormLanguagePicker
                        || f is Forms.FormLicense
                        || f is Forms.FormBackupRestore
                        || f is Forms.FormCampaign
                        || f is Forms.FormJanCatalogPicker                        || f is Forms.FormJanBindDialog
                        || f is Forms.FormSmartOcrImport
                        || f is Forms.FormOcrSlackSettings
                        || f is Forms.FormExpense) continue;
                    forms.Add(f);
                }
                // Unlike the idle hook, this ignores stamps and reapplies every eligible form,
                // which gives the same result because Apply always retranslates from the stored
                // Japanese.
                foreach (var f in forms) Apply(f);
            }
            catch { }
        }

        /// <summary>対象フォーム配下の全コントロールを翻訳（ステートレスに冪等・ラウンドトリップ対応）</summary>
        public static void Apply(Control root)
        {
            // Null and disposed roots are ignored, so callers need no checks.
            if (root == null || root.IsDisposed) return;

            // Only a form gets a stamp and an input-language switch; applying to a panel or user
            // control translates its subtree but leaves the owning form's stamp alone.
            var rootForm = root as Form;
            if (rootForm != null)
            {
                // ConditionalWeakTable.Add throws on an existing key, hence the separate update
                // and add paths.
                if (_formStamps.TryGetValue(rootForm, out var stamp)) stamp.Language = _currentLanguage;
                else _formStamps.Add(rootForm, new FormStamp { Language = _currentLanguage });

                // ◆ v6.9.138 現在の言語に対応する入力方式を適用
                ApplyInputLanguage(_currentLanguage);
            }
            // The stamp is set before the walk, so a form whose walk throws is still treated as
            // done by the idle hook.
            ApplyRecursive(root);
        }

        private static void ApplyRecursive(Control ctrl)
        {
            // A disposed control is skipped together with its whole subtree.
            if (ctrl == null || ctrl.IsDisposed) return;

            // 言語切替ボタンと在庫ボタンは翻訳しない
            if (string.Equals(ctrl.Name, "ButtonLanguage", StringComparison.Ordinal)
             || string.Equals(ctrl.Name, "ButtonInventory", StringComparison.Ordinal))
            {
                // Returning here leaves these two buttons and all of their children untouched,
                // text and font alike.
                return;
            }

            // TitleBar is matched before the generic rules because its caption is the Title
            // property, not Text.
            if (ctrl is TitleBar tb)
            {
                ApplyTitleBar(tb);
                // The TitleBar's children are walked here because the method returns before
                // reaching the generic child loop.
                foreach (Control child in tb.Controls)
                {
                    // タイトル・時刻ラベル以外の子コントロールは再帰翻訳する
                    if (string.Equals(child.Name, "TitleLable", StringComparison.Ordinal)) continue;
                    // Like TitleLable just above, this child is neither translated nor given a new
                    // font.
                    if (string.Equals(child.Name, "TimeLabel", StringComparison.Ordinal)) continue;
                    ApplyRecursive(child);
                }
                return;
            }

            // Grids get header translation only; cell values are data and are never touched, and
            // the grid's children are not walked.
            if (ctrl is DataGridView dgv)
            {
                ApplyDataGridView(dgv);
                return;
            }

            // Combo boxes are handled apart from other controls so that bound or user-supplied
            // items are not taken as source text.
            if (ctrl is ComboBox cb)
            {
                ApplyComboBox(cb);
                return;
            }

            // 翻訳対象外（MaskedTextBox等も含め入力値系は触らない）
            if (ctrl is TextBoxBase || ctrl is NumericUpDown || ctrl is DateTimePicker)
            {
                // Input controls hold user values, so only their font follows the language;
                // TextBoxBase also covers RichTextBox and MaskedTextBox.
                ApplyFontOnly(ctrl);
                return;
            }

            // The tab strip itself only gets a new font; each page caption is translated through
            // TabPages, and page children are walked here because the method returns before the
            // generic loop.
            if (ctrl is TabControl tabCtrl)
            {
                ApplyFontOnly(tabCtrl);
                foreach (TabPage page in tabCtrl.TabPages)
                {
                    // Page captions may shrink in English the same way buttons do.
                    ApplyControlTextAndFont(page, allowShrink: true);
                    foreach (Control child in page.Controls)
                        ApplyRecursive(child);
                }
                return;
            }

            // ButtonBase covers buttons, check boxes and radio buttons; a form's caption is
            // translated too, but with shrinking off its font only moves to the language family at
            // full size.
            if (ctrl is ButtonBase || ctrl is Label || ctrl is GroupBox || ctrl is Form)
            {
                ApplyControlTextAndFont(ctrl, allowShrink: !(ctrl is Form));
            }

            // Panels, forms and other containers continue the walk here; labels, buttons and group
            // boxes with children also arrive here after their own text was handled.
            if (ctrl.HasChildren)
            {
                foreach (Control child in ctrl.Controls)
                    ApplyRecursive(child);
            }
        }

        private static void ApplyTitleBar(TitleBar tb)
        {
            // The Title seen on first visit becomes the source text; a Title changed later by
            // other code replaces it as the source.
            var state = GetOrUpdateState(tb, tb.Title, tb.Font);
            string translated = Translate(state.OriginalText);
            // Assigning only when different avoids repainting the bar on every pass.
            if (tb.Title != translated) tb.Title = translated;
            // Recording what is now shown lets GetOrUpdateState tell this write apart from a Title
            // change made elsewhere.
            state.LastAppliedText = tb.Title;
            // フォントはTitleBarが言語非依存で一律に保持する方針のためApplyFontOnly対象外
        }

        private static void ApplyDataGridView(DataGridView dgv)
        {
            // Zoom factor UiAutoScaler holds for this grid, multiplied into every header font so
            // translation and zoom combine.
            float scale = UiAutoScaler.GetControlScale(dgv);

            if (dgv.ColumnHeadersDefaultCellStyle != null)
            {
                // The shared header style object itself is the key, with empty text so only its
                // font is remembered; that font is captured once, before any language shrink.
                var state = GetOrUpdateState(dgv.ColumnHeadersDefaultCellStyle, string.Empty, dgv.ColumnHeadersDefaultCellStyle.Font ?? dgv.Font);
                if (state.OriginalFont != null)
                {
                    // English headers run 5% smaller across the grid; for example a 10 pt header
                    // at zoom 1.2 becomes 10 × 0.95 × 1.2 = 11.4 pt.
                    float cRatio = _currentLanguage == AppLanguage.En ? 0.95f : 1.0f;
                    // Rebuilt from the stored font every time, so switching back to another
                    // language restores the full ratio instead of shrinking further.
                    dgv.ColumnHeadersDefaultCellStyle.Font = CreateLocalizedFont(state.OriginalFont, cRatio * scale);
                }
            }

            foreach (DataGridViewColumn col in dgv.Columns)
            {
                // Hidden columns are skipped entirely, so their header text is first captured when
                // they become visible.
                if (col == null || !col.Visible) continue;

                // Font priority is the column's own header style, then the grid's header style,
                // then the grid font.
                var state = GetOrUpdateState(col, col.HeaderText, col.HeaderCell?.Style?.Font ?? dgv.ColumnHeadersDefaultCellStyle?.Font ?? dgv.Font);
                string translated = Translate(state.OriginalText);
                if (col.HeaderText != translated) col.HeaderText = translated;
                state.LastAppliedText = col.HeaderText;

                // Only English headers of columns wider than 30 px are fitted one by one; narrower
                // columns and other languages take the branch below.
                if (_currentLanguage == AppLanguage.En && state.OriginalFont != null && col.Width > 30 && !string.IsNullOrEmpty(translated))
                {
                    // Usable width is the column width minus 10 px, floored at 24; an 80 px column
                    // gives 70 px, and the font may shrink to 68% of its original.
                    var fitted = FitFontToWidth(translated, state.OriginalFont, Math.Max(24, col.Width - 10), 0.68f, scale);
                    if (col.HeaderCell != null) col.HeaderCell.Style.Font = fitted;
                }
                else if (col.HeaderCell != null && col.HeaderCell.Style.Font != null)
                {
                    // Clearing the per-column font makes the header inherit the default style set
                    // above, undoing an earlier English fit after switching away.
                    col.HeaderCell.Style.Font = null; // 列ヘッダ個別スタイルを外しデフォルトを継承
                }
            }
        }

        private static void ApplyComboBox(ComboBox cb)
        {
            // The font changes even for bound or empty combos, whose items are otherwise left
            // alone.
            ApplyFontOnly(cb);

            // Bound lists come from data and empty lists have nothing to translate, so both keep
            // their items as they are.
            if (cb.DataSource != null || cb.Items.Count == 0) return; // バインド済み/空は触らない

            // 初回は原文が取れる状態（日本語＝原典）でアイテムをキャッシュ。以降は必ずキャッシュから再訳する（ラウンドトリップ安定）。
            if (!_comboStates.TryGetValue(cb, out var state))
            {
                // The first visit must happen while the items are still Japanese, because whatever
                // is read now becomes the source for every later language.
                var original = new List<string>();
                // Tracks whether at least one item is a dictionary key.
                bool anyMatched = false;
                for (int i = 0; i < cb.Items.Count; i++)
                {
                    // Null items are recorded as empty strings, which Translate returns unchanged.
                    string t = cb.Items[i]?.ToString() ?? string.Empty;
                    original.Add(t);
                    if (HasDictionaryEntry(t)) anyMatched = true;
                }
                // No state is stored in this case, so the combo is rescanned on each apply and
                // left untouched until an item that is a dictionary key appears.
                if (!anyMatched) return; // 辞書に無い項目（プレースホルダ等）のみの通常コンボは一切触らない

                // Stored only after a successful scan, so a combo of plain user values is never
                // cached.
                state = new ComboOriginalState { OriginalItems = original, OriginalFont = cb.Font };
                _comboStates.Add(cb, state);
            }

            // If other code added or removed items since caching, positions no longer line up with
            // the source, so the combo is left as it is; for example 3 cached items against 4
            // current ones.
            if (state.OriginalItems.Count != cb.Items.Count)
            {
                // 生成時とアイテム数が変わっていたら原文不明のため素通し（ユーザー入力値を誤訳・ラウンドトリップ破壊しない）
                return;
            }

            // The index is saved before items are replaced and set again afterwards, keeping the
            // selection on the same position; -1 or out-of-range values are not restored.
            int savedIndex = cb.SelectedIndex;
            // BeginUpdate defers repainting until EndUpdate in the finally block, which runs even
            // if an assignment throws.
            cb.BeginUpdate();
            try
            {
                for (int i = 0; i < state.OriginalItems.Count; i++)
                {
                    // Always translated from the cached Japanese, never from the current item, so
                    // switching En → ZhCn → Ja returns exactly to the original items.
                    string translated = Translate(state.OriginalItems[i]);
                    if (!string.Equals(cb.Items[i]?.ToString(), translated, StringComparison.Ordinal))
                        cb.Items[i] = translated;
                }
                if (savedIndex >= 0 && savedIndex < cb.Items.Count) cb.SelectedIndex = savedIndex;
            }
            finally { cb.EndUpdate(); }
        }

        /// <summary>入力系コントロールはテキスト非変更・フォントのみ現在の言語のフォントへ置き換える（UiAutoScaler の拡大率を反映）。</summary>
        private static void ApplyFontOnly(Control ctrl)
        {
            // Empty text means only the font is remembered; input values are never recorded as
            // source text.
            var state = GetOrUpdateState(ctrl, string.Empty, ctrl.Font);
            // A control without a font is left as it is.
            if (state.OriginalFont == null) return;

            float scale = UiAutoScaler.GetControlScale(ctrl);
            // Rebuilt from the unscaled font at the current zoom in the language's family, with no
            // language shrink ratio.
            var target = CreateLocalizedFont(state.OriginalFont, scale);
            // The 0.05 pt tolerance absorbs rounding, so an unchanged font is not reassigned on
            // every pass, which would cause needless relayout.
            if (ctrl.Font == null || ctrl.Font.Name != target.Name || Math.Abs(ctrl.Font.Size - target.Size) > 0.05f)
                ctrl.Font = target;
        }

        /// <summary>Label/Button/CheckBox等のテキストを翻訳し、フォントを言語に合わせて置き換える（英語は幅に収まるよう縮小）。</summary>
        private static void ApplyControlTextAndFont(Control ctrl, bool allowShrink)
        {
            // The current text is offered as a possible new source; GetOrUpdateState decides
            // whether it replaces the stored Japanese.
            string original = ctrl.Text ?? string.Empty;
            var state = GetOrUpdateState(ctrl, original, ctrl.Font);

            // Always translated from the stored source, so a control already showing English is
            // never looked up by its English text.
            string translated = Translate(state.OriginalText);
            if (ctrl.Text != translated) ctrl.Text = translated;
            // Records the text just shown so a later change by other code can be detected.
            state.LastAppliedText = ctrl.Text;

            // Without a base font, only the text is updated.
            if (state.OriginalFont == null) return;

            // The zoom factor is applied on top of every language ratio below.
            float scale = UiAutoScaler.GetControlScale(ctrl);

            // 固定サイズで複数行分の高さがあるラベルは幅合わせせず一律縮小する。
            bool heightConstrained = ctrl is Label lbl && !lbl.AutoSize && !(lbl.Height < (int)(state.OriginalFont.Height * scale * 2.2f));
            // heightConstrained above holds for fixed-size labels at least 2.2 font heights tall;
            // a 16 px font height at zoom 1.0 gives a 35 px threshold, so a 40 px label counts as
            // multi-line.
            Font target;
            // Width fitting needs all of: shrinking allowed, English, non-empty text, width over
            // 20 px, not an auto-size label and not a multi-line label.
            if (allowShrink && _currentLanguage == AppLanguage.En && !string.IsNullOrEmpty(translated) && ctrl.Width > 20 && !(ctrl is Label labelCtrl && labelCtrl.AutoSize) && !heightConstrained)
            {
                // Reserves 6 px beyond the padding; a 120 px button with no padding leaves 114 px.
                int availableWidth = ctrl.Width - ctrl.Padding.Horizontal - 6;
                // Check boxes and radio buttons lose 22 px, scaled, for the glyph; at zoom 1.25
                // the 114 px above becomes 87 px.
                if (ctrl is CheckBox || ctrl is RadioButton) availableWidth -= (int)(22f * scale);
                // The usable width is floored at 20 px and the font may shrink to 66% of the
                // original.
                target = FitFontToWidth(translated, state.OriginalFont, Math.Max(20, availableWidth), 0.66f, scale);
            }
            else
            {
                // 幅合わせ対象外は言語比のみ適用
                float ratio = (_currentLanguage == AppLanguage.En && allowShrink) ? (heightConstrained ? 0.88f : 0.92f) : 1.0f;
                // English multi-line labels get 88% and other shrinkable controls 92%; forms and
                // non-English text stay at 100%, times zoom. A 12 pt label at zoom 1.0 becomes
                // 11.0 pt in English.
                target = CreateLocalizedFont(state.OriginalFont, ratio * scale);
            }

            // Name, size within 0.05 pt and style must all match for the current font to be kept;
            // otherwise the new font is assigned.
            if (ctrl.Font == null || ctrl.Font.Name != target.Name || Math.Abs(ctrl.Font.Size - target.Size) > 0.05f || ctrl.Font.Style != target.Style)
                ctrl.Font = target;
        }

        /// <summary>原文（日本語）をコントロール設計時テキストから拾う（一度拾ったら以後は記録テキストを正とする＝再訳可能・ラウンドトリップ安定）</summary>
        private static OriginalState GetOrUpdateState(object target, string currentText, Font currentFont)
        {
            // The first visit records text and font as the source; later visits may only update
            // the text.
            if (!_states.TryGetValue(target, out var state))
            {
                // The font is taken through UiAutoScaler.GetUnscaledFont rather than as-is, and
                // every later size is computed from this stored base.
                var baseFont = UiAutoScaler.GetUnscaledFont(target, currentFont);
                state = new OriginalState
                {
                    OriginalText = currentText ?? string.Empty,
                    LastAppliedText = currentText ?? string.Empty,
                    OriginalFont = baseFont
                };
                // Keyed by object identity; the entry lives only as long as the object.
                _states.Add(target, state);
            }
            else if (!string.IsNullOrEmpty(currentText) && !string.Equals(currentText, state.LastAppliedText, StringComparison.Ordinal))
            {
                // 前回適用後に文字が変わっていた場合は原文を更新
                state.OriginalText = currentText;
                // A non-empty text that differs from what this class last wrote is taken as new
                // source set by other code, while empty text never replaces it. Text assigned
                // already translated also becomes the source and passes through Translate
                // unchanged unless it is itself a key.
                state.LastAppliedText = currentText;
            }
            // The stored font is never updated, so a font set by other code after the first apply
            // is replaced on the next apply.
            return state;
        }

        /// <summary>現在の言語に対応するポイント指定フォントを生成（原本フォントファミリはユーザーカスタム設定に依存しない固定マッピング）</summary>
        private static Font CreateLocalizedFont(Font orig, float scale)
        {
            // A null original yields the system default font instead of an exception.
            if (orig == null) return SystemFonts.DefaultFont;
            string familyName = GetFontFamilyName(_currentLanguage);
            // Size is original × scale, rounded to 0.1 pt and never below UiAutoScaler's minimum;
            // 10 pt × 0.92 × 1.2 = 11.04, which becomes 11.0.
            float sizeInPoints = Math.Max(UiAutoScaler.GetMinPointSize(null), (float)Math.Round(orig.Size * scale, 1));
            Font result;
            // If the language family cannot be created, the original family is used at the new
            // size, keeping style and unit.
            try { result = new Font(familyName, sizeInPoints, orig.Style, orig.Unit); }
            catch { result = new Font(orig.FontFamily, sizeInPoints, orig.Style, orig.Unit); }
            // Registered with UiAutoScaler, which manages the font from here on; callers in this
            // class do not dispose fonts they assign.
            UiAutoScaler.RegisterScaledFont(result);
            return result;
        }

        /// <summary>英語向け動的フォント縮小：指定幅に収まるまで段階的に縮小する（呼び出し側でフォントのDisposeは行わない設計・スケーラ一元管理に依存）</summary>
        private static Font FitFontToWidth(string text, Font origFont, int maxWidth, float minRatio, float uiScale = 1.0f)
        {
            // 改行含みは最長行で判定する
            string probe = text.Replace("\r\n", "\n").Split('\n').OrderByDescending(l => l.Length).FirstOrDefault() ?? text;

            // Ratios step 0.94, 0.88, 0.82, 0.76 and 0.70 and stop once below minRatio, so with
            // 0.66 or 0.68 those five sizes are tried.
            for (float r = 0.94f; r >= minRatio; r -= 0.06f)
            {
                var candidate = CreateLocalizedFont(origFont, r * uiScale);
                // An unbounded size with NoPadding measures the longest line as a single line.
                var measured = System.Windows.Forms.TextRenderer.MeasureText(probe, candidate, new Size(int.MaxValue, int.MaxValue), System.Windows.Forms.TextFormatFlags.NoPadding);
                // The first candidate that fits wins; a 12 pt base at zoom 1.0 tries 11.3, 10.6,
                // 9.8, 9.1 and 8.4 pt.
                if (measured.Width <= maxWidth) return candidate;
                // Rejected candidates are disposed before the next, smaller try.
                candidate.Dispose();
            }
            // When nothing fits, the minimum ratio is returned anyway; 12 pt with minRatio 0.66
            // gives 7.9 pt, and the text may still overflow.
            return CreateLocalizedFont(origFont, minRatio * uiScale);
        }

        /// <summary>
        /// 原典（日本語）の文言を選択言語の訳語に変換する。辞書未登録・日本語選択時は原文を返す。
        /// 業務側のダイアログ文言など、コードで組み立てる文字列から呼ぶ。
        /// </summary>
        public static string T(string jaText) { return Translate(jaText); }

        /// <summary>原文（日本語）を選択言語に変換する（辞書未登録は原文を返す安全フォールバック）</summary>
        public static string Translate(string jaText)
        {
            // Null, empty and all Japanese-mode strings come back unchanged, so every step below
            // runs only for ZhTw, ZhCn or En.
            if (string.IsNullOrEmpty(jaText) || _currentLanguage == AppLanguage.Ja) return jaText;

            // An exact ordinal match comes first, including the newline variants TryLookup tries.
            if (TryLookup(jaText, out var translated)) return translated;

            string trimmed = jaText.Trim();
            // Only when the text has outer whitespace; the translation is wrapped in the same
            // whitespace, so "  予約 " becomes "  Booking " in English.
            if (trimmed.Length != jaText.Length && TryLookup(trimmed, out var translatedTrimmed))
            {
                // Leading and trailing whitespace lengths are measured separately so each side is
                // restored exactly.
                int leading = jaText.Length - jaText.TrimStart().Length;
                int trailing = jaText.Length - jaText.TrimEnd().Length;
                return jaText.Substring(0, leading) + translatedTrimmed + (trailing > 0 ? jaText.Substring(jaText.Length - trailing) : string.Empty);
            }

            // Half-width and full-width spaces inside the text are removed, so "対象 データ" finds
            // "対象データ" and becomes "Target Data"; surrounding whitespace is not restored on this
            // path.
            string noSpace = NormalizeSpacing(trimmed);
            if (noSpace != trimmed && TryLookup(noSpace, out var translatedNoSpace))
            {
                return translatedNoSpace;
            }

            // Labels ending in a colon, optionally after a required-field "*" marker.
            if (TryTranslateWithColonSuffix(trimmed, out var suffixed)) return suffixed;

            // Sentences that embed numbers or names are matched by pattern.
            if (TryTranslateDynamicPattern(trimmed, out var dynamic)) return dynamic;

            // 複数行テキストは行単位で翻訳を試みる（ダイアログ本文等）
            if (jaText.Contains("\n"))
            {
                // Each line is translated on its own; lines without a match stay Japanese while
                // the others change.
                var lines = jaText.Replace("\r\n", "\n").Split('\n');
                bool changed = false;
                for (int i = 0; i < lines.Length; i++)
                {
                    string translatedLine = TranslateSingleLine(lines[i]);
                    if (translatedLine != lines[i]) { lines[i] = translatedLine; changed = true; }
                }
                // Returned only if at least one line changed; lines are joined with \r\n when the
                // input contained any \r\n, otherwise with \n.
                if (changed) return string.Join(jaText.Contains("\r\n") ? "\r\n" : "\n", lines);
            }

            // Anything unmatched is returned as given, so unknown text and user data stay as they
            // are.
            return jaText;
        }

        private static string TranslateSingleLine(string line)
        {
            // Blank lines keep their exact whitespace.
            if (string.IsNullOrWhiteSpace(line)) return line;
            string t = line.Trim();
            // Lookups use the trimmed line, and a match replaces the whole line, including its
            // indentation.
            if (TryLookup(t, out var r)) return r;
            string ns = NormalizeSpacing(t);
            if (ns != t && TryLookup(ns, out var rr)) return rr;
            if (TryTranslateWithColonSuffix(t, out var c)) return c;
            if (TryTranslateDynamicPattern(t, out var d)) return d;
            // No match keeps the line with its original spacing.
            return line;
        }

        private static bool TryTranslateWithColonSuffix(string text, out string result)
        {
            result = null;
            // Longer suffixes come first, so " *：" is removed whole instead of "：" alone leaving
            // "... *" as the core.
            string[] suffixes = { " *：", "*：", " *:", "*:", "：", ":" };
            foreach (var sfx in suffixes)
            {
                // The text must be longer than the suffix, so a lone "：" is never treated as a
                // label.
                if (text.EndsWith(sfx, StringComparison.Ordinal) && text.Length > sfx.Length)
                {
                    // Spaces before the removed suffix are trimmed from the core.
                    string core = text.Substring(0, text.Length - sfx.Length).Trim();
                    string normalized = NormalizeSpacing(core);
                    // The core is tried as is, then with its spaces removed.
                    if (TryLookup(core, out var translatedCore) || (normalized != core && TryLookup(normalized, out translatedCore)))
                    {
                        bool isRequired = sfx.Contains("*");
                        // The marker is rebuilt in the target style: half-width colon for English,
                        // full-width for Chinese. "店舗名 *：" becomes "Shop Name *:" and "顧客ID："
                        // becomes "顧客ID：" in ZhTw.
                        string appendix = _currentLanguage == AppLanguage.En ? (isRequired ? " *:" : ":") : (isRequired ? " *：" : "：");
                        result = translatedCore + appendix;
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Removes half-width and full-width spaces; tabs and newlines are kept.
        /// </summary>
        private static string NormalizeSpacing(string s)
        {
            if (string.IsNullOrEmpty(s)) return s;
            return s.Replace(" ", "").Replace("　", "");
        }

        /// <summary>辞書に登録済みの文言か（前後空白・空白の有無は無視）</summary>
        private static bool HasDictionaryEntry(string text)
        {
            // Blank text is never a dictionary entry.
            if (string.IsNullOrWhiteSpace(text)) return false;
            string t = text.Trim();
            // Only exact and space-stripped keys count here, not newline variants, colon suffixes
            // or patterns, so a combo whose items match only those is never translated.
            return _dict.ContainsKey(t) || _dict.ContainsKey(NormalizeSpacing(t));
        }

        private static bool TryLookup(string key, out string translated)
        {
            translated = null;
            // An empty key is never looked up.
            if (string.IsNullOrEmpty(key)) return false;

            string[] langs;
            // Tries the key as given, then with \r\n folded to \n, then with every newline as
            // \r\n, then without trailing newlines; "対象予約をキャンセルにします。\r\nよろしいですか？" is found under
            // its \n key.
            if (!_dict.TryGetValue(key, out langs))
            {
                string crlf = key.Replace("\r\n", "\n");
                string lf   = crlf.Replace("\n", "\r\n");
                if (!_dict.TryGetValue(crlf, out langs))
                {
                    if (!_dict.TryGetValue(lf, out langs))
                    {
                        // Trailing line breaks are dropped only as the last attempt.
                        string stripped = lf.TrimEnd('\r', '\n');
                        if (!_dict.TryGetValue(stripped, out langs)) return false;
                    }
                }
            }

            // Each array holds ZhTw, ZhCn and En in that order and is indexed by the enum's
            // integer minus one, so the enum must number Ja just below ZhTw, then ZhCn, then En.
            int idx = ((int)_currentLanguage) - 1; // Ja除外のためZhTwが先頭
            // Ja gives -1 and a short array gives an index past its end; both count as not found.
            if (idx < 0 || idx >= langs.Length) return false;
            translated = langs[idx];
            // Only null is rejected, so an empty translation counts as found and blanks the text.
            return translated != null;
        }

        /// <summary>
        /// Chooses among three literal forms for the current language; it is only reached after
        /// Translate's early return for Ja.
        /// </summary>
        private static string Pick(string zhTw, string zhCn, string en)
        {
            switch (_currentLanguage)
            {
                case AppLanguage.ZhTw: return zhTw;
                case AppLanguage.ZhCn: return zhCn;
                case AppLanguage.En:   return en;
                default: return string.Empty;
            }
        }

        /// <summary>日本語の曜日（1文字）を選択言語に訳す</summary>
        private static string TranslateWeekday(string jaDow)
        {
            // Single-character Japanese weekday from a date heading; Chinese uses 日 for Sunday and
            // the numerals 一 to 六 for Monday to Saturday.
            switch (jaDow)
            {
                case "日": return Pick("日", "日", "Sun");
                case "月": return Pick("一", "一", "Mon");
                case "火": return Pick("二", "二", "Tue");
                case "水": return Pick("三", "三", "Wed");
                case "木": return Pick("四", "四", "Thu");
                case "金": return Pick("五", "五", "Fri");
                case "土": return Pick("六", "六", "Sat");
                // Any other character is kept as it was.
                default:   return jaDow;
            }
        }

        /// <summary>
        /// Patterns are tried in order and the first match returns, so a more specific pattern must
        /// come before a broader one that could also match.
        /// </summary>
        private static bool TryTranslateDynamicPattern(string text, out string result)
        {
            result = null;
            Match m;

            // yyyy年M月d日(曜日) → 中文＝yyyy年... / EN＝yyyy/M/d (Sun)
            m = Regex.Match(text, @"^(\d{4})年(\d{1,2})月(\d{1,2})日\((.)\)$");
            // Full date with a one-character weekday in half-width parentheses; English becomes
            // year/month/day followed by the weekday, Chinese keeps the Japanese date form with a
            // Chinese weekday.
            if (m.Success)
            {
                string y = m.Groups[1].Value, mo = m.Groups[2].Value, d = m.Groups[3].Value;
                string dow = TranslateWeekday(m.Groups[4].Value);
                result = _currentLanguage == AppLanguage.En
                    ? $"{y}/{mo}/{d} ({dow})"
                    : $"{y}年{mo}月{d}日({dow})";
                return true;
            }

            // yyyy年M月（カレンダー上部見出し） → 中文＝そのまま / EN＝yyyy/M
            m = Regex.Match(text, @"^(\d{4})年(\d{1,2})月$");
            // Month heading: English becomes year/month, while Chinese returns the text unchanged
            // but still counts as handled.
            if (m.Success)
            {
                result = _currentLanguage == AppLanguage.En ? $"{m.Groups[1].Value}/{m.Groups[2].Value}" : text;
                return true;
            }

            // N時間MM分（合計稼働時間表記）
            m = Regex.Match(text, @"^(\d+)時間(\d{2})分$");
            // Hours with two-digit minutes; "3時間05分" becomes "3h 05m" in English and "3小時05分" in
            // ZhTw.
            if (m.Success)
            {
                string h = m.Groups[1].Value, mm = m.Groups[2].Value;
                result = Pick($"{h}小時{mm}分", $"{h}小时{mm}分", $"{h}h {mm}m");
                return true;
            }

            // 表示件数：N件/名（予約・履歴一覧ラベル）
            m = Regex.Match(text, @"^表示件数：(\d+)(件|名)$");
            // 名 counts people and 件 counts rows, giving different Chinese wording; "表示件数：12件"
            // becomes "顯示筆數：12筆" in ZhTw and "Count: 12" in English.
            if (m.Success)
            {
                string n = m.Groups[1].Value;
                bool isPerson = m.Groups[2].Value == "名";
                result = isPerson ? Pick($"顯示人數：{n}名", $"显示人数：{n}名", $"Count: {n}")
                                  : Pick($"顯示筆數：{n}筆", $"显示条数：{n}条", $"Count: {n}");
                return true;
            }

            // シフト月計サマリ：「{yyyy}年{MM}月 シフト状況：対象スタッフ{n}名／延べ出勤{n}人日／合計時間{h}時間（LAST={時刻}換算）{未保存印}」
            m = Regex.Match(text, @"^(\d{4})年(\d{1,2})月\s*シフト状況[：:]\s*対象スタッフ\s*(\d+)名\s*[／/]\s*延べ出勤\s*(\d+)人日\s*[／/]\s*合計時間\s*([0-9.]+)時間\s*[（(]LAST=(.+?)換算[）)](.*)$");
            // Monthly shift summary; half-width and full-width separators are both accepted, and
            // the LAST value and any trailing text are captured as they are.
            if (m.Success)
            {
                string y = m.Groups[1].Value, mo = m.Groups[2].Value;
                string staff = m.Groups[3].Value, days = m.Groups[4].Value, hours = m.Groups[5].Value;
                string lastName = m.Groups[6].Value;
                // Only whether the trailing group contains 未保存 matters; any other text after the
                // closing parenthesis is dropped.
                bool unsaved = m.Groups[7].Value.Contains("未保存");

                string tail = unsaved ? Pick("  （※尚有未儲存變更）", "  （※有未保存更改）", "  (* Unsaved changes)") : string.Empty;

                // The LAST value is inserted untranslated in all three forms.
                result = Pick(
                    $"{y}年{mo}月 排班統計：員工 {staff}名 ／ 總出勤 {days}人次 ／ 總時數 {hours}小時（LAST依{lastName}計算）{tail}",
                    $"{y}年{mo}月 排班统计：员工 {staff}名 ／ 总出勤 {days}人次 ／ 总工时 {hours}小时（LAST按{lastName}计算）{tail}",
                    $"{y}/{mo} Shift Summary: {staff} Staff / {days} Shifts / {hours}h Total (LAST = {lastName}){tail}");
                return true;
            }

            // LAST（閉店 {時刻}）
            m = Regex.Match(text, @"^LAST[（(]閉店\s*(.+?)[）)]$");
            // Closing time in either parenthesis style; the time itself is copied through.
            if (m.Success)
            {
                string t = m.Groups[1].Value;
                result = Pick($"LAST（打烊 {t}）", $"LAST（打烊 {t}）", $"LAST (Close {t})");
                return true;
            }

            // 05:30 ～ 18:30 （実働 12.0 時間）
            m = Regex.Match(text, @"^(.+?)\s*～\s*(.+?)\s*[（(]実働\s*([0-9.]+)\s*時間[）)]$");
            // Time range with worked hours; both ends are copied as captured and only the labels
            // change, so "05:30 ～ 18:30 （実働 12.0 時間）" becomes "05:30 - 18:30  (12.0 hrs)".
            if (m.Success)
            {
                string a = m.Groups[1].Value, b = m.Groups[2].Value, h = m.Groups[3].Value;
                result = Pick($"{a} ～ {b}  （工時 {h} 小時）", $"{a} ～ {b}  （工时 {h} 小时）", $"{a} - {b}  ({h} hrs)");
                return true;
            }

            // 【区分】金額入力(＋／－切替可) / 【区分】金額入力
            m = Regex.Match(text, @"^【(.+?)】\s*金額入力(.*)$");
            // Price-entry caption with a bracketed category; the category goes back through
            // Translate, so ドリンク gives "[Drinks] Custom Price" in English.
            if (m.Success)
            {
                string name = Translate(m.Groups[1].Value);
                // Any suffix containing 切替可 maps to the +/- note; other suffix text is dropped.
                string suffix = m.Groups[2].Value.Contains("切替可") ? Pick("（可切換＋／－）", "（可切换＋／－）", " (+/-)") : string.Empty;
                result = Pick("【" + name + "】輸入金額" + suffix, "【" + name + "】输入金额" + suffix, "[" + name + "] Custom Price" + suffix);
                return true;
            }

            // メニュー名\n（金額を手入力）
            m = Regex.Match(text, @"^(.+?)\r?\n（金額を手入力）$");
            // Menu name above a second line; the name is translated recursively and kept as is if
            // unknown, and the output always uses \n.
            if (m.Success)
            {
                string name = Translate(m.Groups[1].Value);
                result = Pick(name + "\n（手動輸入金額）", name + "\n（手动输入金额）", name + "\n(Custom Price)");
                return true;
            }

            // 「…{yyyy}年{M}月のシフト表を保存しました。」
            m = Regex.Match(text, @"^(.+?)(\d+)年(\d{1,2})月のシフト表を保存しました。$");
            // The leading group is required but discarded, so whatever precedes the year is
            // dropped from the result.
            if (m.Success)
            {
                string y = m.Groups[2].Value, mo = m.Groups[3].Value;
                result = Pick($"{y}年{mo}月的班表已儲存。", $"{y}年{mo}月的排班表已保存。", $"Saved shift schedule for {y}/{mo}.");
                return true;
            }

            // 「「{名前}様」の予約を削除します。\nよろしいですか？」
            m = Regex.Match(text, @"^「(.+?)様」の予約を削除します。\r?\nよろしいですか？$");
            // The name inside the quotes is guest data and is copied untranslated.
            if (m.Success)
            {
                string name = m.Groups[1].Value;
                result = Pick($"確定要刪除「{name}」的預約嗎？", $"确定要删除「{name}」的预约吗？", $"Delete reservation for {name}?");
                return true;
            }

            // 「【Name】の締め処理が完了していません。\nシステムを終了してもよろしいですか？」/「...同じ営業日（M月d日）で開きます...」
            m = Regex.Match(text, @"^【(.+?)】の締め処理が完了していません。\r?\nシステムを終了してもよろしいですか？$");
            // Closing warning; the bracketed name is copied verbatim.
            if (m.Success)
            {
                string name = m.Groups[1].Value;
                result = Pick($"【{name}】尚未完成結帳日結。\n確定要結束系統嗎？", $"【{name}】尚未完成日结。\n确定要退出系统吗？", $"Day-end closing for [{name}] is not complete.\nExit POS anyway?");
                return true;
            }

            m = Regex.Match(text, @"^【(.+?)】の締め処理が完了していないため、引き続き同じ営業日（(.+?)）で開きます。\r?\n営業を終了して次の営業日へ切り替える場合は「CLOSE」から締め処理を行ってください。$");
            // Continuing-day notice; both the name and the business-day text are copied verbatim.
            if (m.Success)
            {
                string name = m.Groups[1].Value, biz = m.Groups[2].Value;
                result = Pick($"【{name}】尚未完成日結，將繼續使用同一營業日（{biz}）。\n若要切換至次一營業日，請先從「CLOSE」完成日結。",
                              $"【{name}】尚未完成日结，将继续使用同一营业日（{biz}）。\n若要切换到下一营业日，请先从「CLOSE」完成日结。",
                              $"Business day [{name}] is still unclosed. Continuing on [{biz}].\nUse 'CLOSE' to finish day-end closing before switching to the next day.");
                return true;
            }

            // 「{種類}を出力しました。\n{保存先}」
            m = Regex.Match(text, @"^(Excelシフト表|税理士提出用Excel|CSV)を出力しました。\r?\n(.+)$");
            // Only the three listed export kinds match; the second line, the save location, is
            // copied through.
            if (m.Success)
            {
                string kind = m.Groups[1].Value;
                string kindStr = kind == "CSV" ? "CSV" : (kind.Contains("税理士") ? Pick("會計師申報Excel", "税务申报Excel", "Tax Accountant Excel") : Pick("Excel班表", "Excel排班表", "Excel shift schedule"));
                string path = m.Groups[2].Value;
                result = Pick($"{kindStr}已匯出。\n{path}", $"{kindStr}已导出。\n{path}", $"Exported {kindStr}.\n{path}");
                return true;
            }

            // 「{区分}「{名}」を新規登録／更新／削除／復元します。\nよろしいですか？」
            m = Regex.Match(text, @"^(カテゴリ|商品|従業員|時間料金|キャスト料金)「(.+?)」(.*)(新規登録します|更新します|削除します|復元します|退職（削除）状態にします)。\r?\nよろしいですか？$");
            // Confirmation before a master-data change; the category word is translated, the
            // quoted name is user data and stays as typed, and the middle group is ignored.
            if (m.Success)
            {
                string cat = Translate(m.Groups[1].Value);
                string name = m.Groups[2].Value;
                string verb = m.Groups[4].Value;

                // Checked in the order 新規, 更新, 復元; anything else, including the retire wording, is
                // shown as a delete.
                if (verb.Contains("新規"))
                {
                    result = Pick($"確定要新增{cat}「{name}」嗎？", $"确定要新增{cat}「{name}」吗？", $"Add new {cat} \"{name}\"?");
                }
                else if (verb.Contains("更新"))
                {
                    result = Pick($"確定要更新{cat}「{name}」嗎？", $"确定要更新{cat}「{name}」吗？", $"Update {cat} \"{name}\"?");
                }
                else if (verb.Contains("復元"))
                {
                    result = Pick($"確定要還原{cat}「{name}」嗎？", $"确定要恢复{cat}「{name}」吗？", $"Restore {cat} \"{name}\"?");
                }
                else
                {
                    result = Pick($"確定要刪除{cat}「{name}」嗎？", $"确定要删除{cat}「{name}」吗？", $"Delete {cat} \"{name}\"?");
                }
                return true;
            }

            // 「{区分}「{名}」を登録／更新／削除／復元しました。」(完了報告)
            m = Regex.Match(text, @"^(カテゴリ|商品|従業員|時間料金|キャスト料金)「(.+?)」(.*)(登録しました|更新しました|削除しました|復元しました|退職（削除）状態にしました)。$");
            // Completion report with the same structure as the confirmation above.
            if (m.Success)
            {
                string cat = Translate(m.Groups[1].Value);
                string name = m.Groups[2].Value;
                string verb = m.Groups[4].Value;

                // Checked in the order 登録, 更新, 復元; retire and delete both end up as a delete
                // message.
                if (verb.Contains("登録"))
                {
                    result = Pick($"已新增{cat}「{name}」。", $"已新增{cat}「{name}」。", $"Added {cat} \"{name}\".");
                }
                else if (verb.Contains("更新"))
                {
                    result = Pick($"已更新{cat}「{name}」。", $"已更新{cat}「{name}」。", $"Updated {cat} \"{name}\".");
                }
                else if (verb.Contains("復元"))
                {
                    result = Pick($"已還原{cat}「{name}」。", $"已恢复{cat}「{name}」。", $"Restored {cat} \"{name}\".");
                }
                else
                {
                    result = Pick($"已刪除{cat}「{name}」。", $"已删除{cat}「{name}」。", $"Deleted {cat} \"{name}\".");
                }
                return true;
            }

            // No pattern matched; the caller falls back to the original text.
            return false;
        }

        #region Dictionary
        /// <summary>
        /// Keys are exact Japanese source strings compared ordinally, and each value lists
        /// traditional Chinese, simplified Chinese and English in that order. The collection
        /// initializer adds pairs with Add, so a duplicate key throws during type initialization
        /// and makes the whole class unusable. Keys may use \n or \r\n because TryLookup tries
        /// both, but spacing and punctuation must match after trimming or space removal. Texts that
        /// embed numbers or names belong in TryTranslateDynamicPattern instead.
        /// </summary>
        private static readonly Dictionary<string, string[]>
_dict = new Dictionary<string, string[]>(StringComparer.Ordinal)
{
    {"予約", new[] { "預約", "预约", "Booking" }},

    {"履歴", new[] { "紀錄", "记录", "History" }},

    {"未収金", new[] { "應收帳", "应收账", "Unpaid" }},

    {"ボトル\nキープ", new[] { "寄酒\n管理", "存酒\n管理", "Bottle\nKeep" }},

    {"バック\n集計", new[] { "抽成\n統計", "提成\n统计", "Cast\nBack" }},

    {"タイム\nカード", new[] { "打卡\n紀錄", "考勤\n打卡", "Time\nCard" }},

    {"シフト\n表", new[] { "排班\n表", "排班\n表", "Shift\nPlan" }},

    {"分析\n帳票", new[] { "分析\n報表", "分析\n报表", "Sales\nReport" }},

    {"従業員\n管理", new[] { "員工\n管理", "员工\n管理", "Staff\nMgmt" }},

    {"商品\n管理", new[] { "商品\n管理", "商品\n管理", "Menu\nMgmt" }},

    {"店舗\n情報", new[] { "店鋪\n資訊", "店铺\n信息", "Shop\nInfo" }},

    {"設定", new[] { "設定", "设置", "Config" }},

    {"終了", new[] { "結束", "退出", "Exit" }},

    {"拡大鏡", new[] { "放大鏡", "放大镜", "Zoom" }},

    {"ネットワークに接続していません", new[] { "尚未連線至網路", "未连接到网络", "Network offline" }},

    {"初期設定中", new[] { "初始化中", "正在初始化", "Initializing..." }},

    {"しばらくお待ちください", new[] { "請稍候", "请稍候", "Please wait..." }},

    {"しばらくお待ちください。", new[] { "請稍候。", "请稍候。", "Please wait..." }},

    {"座席情報", new[] { "座位資訊", "座位信息", "Seat Info" }},

    {"顧客情報", new[] { "顧客資訊", "顾客信息", "Guest Info" }},

    {"ご新規", new[] { "新客", "新客", "Walk-in" }},

    {"顧客選択", new[] { "選擇顧客", "选择顾客", "Select Guest" }},

    {"お客様呼称", new[] { "顧客稱呼", "顾客称呼", "Guest Name" }},

    {"お客様名", new[] { "顧客姓名", "顾客姓名", "Guest Name" }},

    {"さん", new[] { "", "", "" }},

    {"様", new[] { "", "", "" }},

    {"名様", new[] { "位", "位", "Guests" }},

    {"人数", new[] { "人數", "人数", "Guests" }},

    {"ご来店人数", new[] { "來店人數", "来店人数", "Guests" }},

    {"ご利用人数", new[] { "使用人數", "使用人数", "Guests" }},

    {"ご来店時刻", new[] { "來店時間", "来店时间", "Check-in" }},

    {"開始時刻", new[] { "開始時間", "开始时间", "Start Time" }},

    {"座席", new[] { "座位", "座位", "Seat" }},

    {"指名", new[] { "指名", "点名", "Cast" }},

    {"なし", new[] { "無", "无", "None" }},

    {"あり", new[] { "有", "有", "Yes" }},

    {"本指名", new[] { "本指名", "本点名", "Main Cast" }},

    {"場内指名", new[] { "場內指名", "场内点名", "In-House" }},

    {"同伴", new[] { "同伴", "同伴", "Dohan" }},

    {"同伴あり", new[] { "含同伴", "含同伴", "With Dohan" }},

    {"滞在時間", new[] { "停留時間", "停留时间", "Stay Time" }},

    {"補足", new[] { "備註", "备注", "Notes" }},

    {"備考", new[] { "備註", "备注", "Memo" }},

    {"請求No", new[] { "帳單編號", "账单编号", "Bill No" }},

    {"最終来店日", new[] { "上次來店", "上次来店", "Last Visit" }},

    {"誕生日", new[] { "生日", "生日", "Birthday" }},

    {"生年月日", new[] { "出生日期", "出生日期", "Birthday" }},

    {"電話番号", new[] { "電話號碼", "电话号码", "Phone" }},

    {"連絡先", new[] { "聯絡方式", "联系方式", "Contact" }},

    {"勤め先", new[] { "公司單位", "公司单位", "Company" }},

    {"社名", new[] { "公司名稱", "公司名称", "Company" }},

    {"個人名", new[] { "個人姓名", "个人姓名", "Individual" }},

    {"無記名", new[] { "不記名", "不记名", "Blank" }},

    {"住所", new[] { "地址", "地址", "Address" }},

    {"配達先", new[] { "外送地址", "配送地址", "Delivery To" }},

    {"配達", new[] { "外送", "配送", "Delivery" }},

    {"配達対象", new[] { "可外送", "可配送", "Delivery OK" }},

    {"配達料金", new[] { "外送費用", "配送费", "Delivery Fee" }},

    {"開始", new[] { "開桌", "开台", "Start" }},

    {"破棄", new[] { "作廢", "作废", "Discard" }},

    {"お会計", new[] { "結帳", "结账", "Checkout" }},

    {"会計計算", new[] { "試算金額", "试算金额", "Estimate" }},

    {"概算金額", new[] { "預估金額", "预估金额", "Subtotal" }},

    {"合計金額", new[] { "合計金額", "合计金额", "Total" }},

    {"合計", new[] { "合計", "合计", "Total" }},

    {"品名", new[] { "品名", "品名", "Item" }},

    {"単価", new[] { "單價", "单价", "Price" }},

    {"価格", new[] { "價格", "价格", "Price" }},

    {"直近数量", new[] { "上次數量", "上次数量", "Prev" }},

    {"現在数量", new[] { "目前數量", "当前数量", "Qty" }},

    {"結果数量", new[] { "結算數量", "结算数量", "Final" }},

    {"追加数量", new[] { "追加數量", "追加数量", "Add" }},

    {"数量", new[] { "數量", "数量", "Qty" }},

    {"数量変更", new[] { "變更數量", "修改数量", "Edit Qty" }},

    {"サービス", new[] { "招待", "赠送", "Comp" }},

    {"加", new[] { "+", "+", "+" }},

    {"減", new[] { "-", "-", "-" }},

    {"追加", new[] { "新增", "新增", "Add" }},

    {"削除", new[] { "刪除", "删除", "Delete" }},

    {"新規", new[] { "新增", "新建", "New" }},

    {"新規作成", new[] { "新建", "新建", "Create New" }},

    {"更新", new[] { "更新", "更新", "Update" }},

    {"登録", new[] { "登錄", "保存", "Save" }},

    {"登録 / 更新", new[] { "儲存 / 更新", "保存 / 更新", "Save / Update" }},

    {"復元", new[] { "還原", "恢复", "Restore" }},

    {"戻る", new[] { "返回", "返回", "Back" }},

    {"閉じる", new[] { "關閉", "关闭", "Close" }},

    {"キャンセル", new[] { "取消", "取消", "Cancel" }},

    {"クリア", new[] { "清除", "清除", "Clear" }},

    {"検索", new[] { "搜尋", "搜索", "Search" }},

    {"出力", new[] { "匯出", "导出", "Export" }},

    {"確認済", new[] { "已確認", "已确认", "Confirmed" }},

    {"確定", new[] { "確定", "确定", "OK" }},

    {"はい", new[] { "是", "是", "Yes" }},

    {"いいえ", new[] { "否", "否", "No" }},

    {"円", new[] { "日圓", "日元", "JPY" }},

    {"0円", new[] { "0日圓", "0日元", "¥0" }},

    {"商品選択", new[] { "選擇商品", "选择商品", "Order Menu" }},

    {"時間料金", new[] { "計時方案", "计时方案", "Time Plan" }},

    {"時間料金（１時間）", new[] { "計時方案（1小時）", "计时方案（1小时）", "Hourly Plan (1h)" }},

    {"時間料金（無制限）", new[] { "計時方案（不限時）", "计时方案（不限时）", "Unlimited Plan" }},

    {"ドリンク", new[] { "飲品", "饮品", "Drinks" }},

    {"ボトル", new[] { "洋酒 / 瓶裝", "洋酒 / 瓶装", "Bottles" }},

    {"フード", new[] { "餐點", "餐食", "Food" }},

    {"キャスト", new[] { "公關", "公关", "Cast" }},

    {"調整", new[] { "調整", "调整", "Adjust" }},

    {"金額入力", new[] { "輸入金額", "输入金额", "Custom Price" }},

    {"キャストドリンク", new[] { "公關飲品", "公关饮品", "Cast Drink" }},

    {"＋ プラス", new[] { "＋ 加項", "＋ 加项", "+ Plus" }},

    {"－ マイナス", new[] { "－ 減項", "－ 减项", "- Minus" }},

    {"+1万", new[] { "+1萬", "+1万", "+10k" }},

    {"担当キャスト選択", new[] { "選擇負責公關", "选择负责公关", "Select Cast" }},

    {"担当キャストを選択してください", new[] { "請選擇負責公關", "请选择负责公关", "Please select a cast member" }},

    {"指定なし（お客様）", new[] { "不指定（顧客）", "不指定（顾客）", "None (Guest)" }},

    {"（指定なし）", new[] { "（不指定）", "（不指定）", "(None)" }},

    {"お気に入り", new[] { "常用", "收藏", "Favorites" }},

    {"お気に入り（★）", new[] { "常用（★）", "收藏（★）", "Favorite (★)" }},

    {"お気に入り（★優先表示）", new[] { "常用（★優先顯示）", "收藏（★优先显示）", "Favorite (★ Top)" }},

    {"人気", new[] { "熱門", "热门", "Popular" }},

    {"バーコード", new[] { "條碼", "条码", "Barcode" }},

    {"決済情報", new[] { "結帳資訊", "结账信息", "Payment Info" }},

    {"決済金額", new[] { "應付金額", "应付金额", "Amount Due" }},

    {"金種", new[] { "付款方式", "付款方式", "Pay Method" }},

    {"現金", new[] { "現金", "现金", "Cash" }},

    {"クレジットカード等", new[] { "信用卡等", "信用卡等", "Card / Other" }},

    {"会計担当", new[] { "結帳人員", "结账人员", "Cashier" }},

    {"領収書宛名", new[] { "收據抬頭", "收据抬头", "Receipt Name" }},

    {"領収書分割", new[] { "收據分割", "收据拆分", "Split Receipt" }},

    {"分割しない", new[] { "不分割", "不拆分", "Single" }},

    {"分割する", new[] { "分割", "拆分", "Split" }},

    {"枚数", new[] { "張數", "张数", "Sheets" }},

    {"レシート再出力", new[] { "重印收據", "重打小票", "Reprint Receipt" }},

    {"締め確認", new[] { "日結確認", "日结确认", "Day-End Close" }},

    {"本日の売り上げ", new[] { "本日營業額", "今日营业额", "Today's Sales" }},

    {"売上情報", new[] { "營業額資訊", "营业额信息", "Sales Summary" }},

    {"未収金一覧", new[] { "應收帳款一覽", "应收账款列表", "Unpaid Bills" }},

    {"未収金リスト", new[] { "應收帳款清單", "应收账款清单", "Unpaid List" }},

    {"印刷中", new[] { "列印中", "打印中", "Printing..." }},

    {"出力中", new[] { "匯出中", "导出中", "Exporting..." }},

    {"売上票出力中", new[] { "正在列印營業單", "正在打印销售单", "Printing Sales..." }},

    {"分析帳票出力中", new[] { "正在輸出分析報表", "正在导出分析报表", "Exporting Report..." }},

    {"税理士提出資料・分析帳票出力（消費税10%一律）", new[] { "會計師申報資料・分析報表匯出（統一10%消費稅）", "税务申报资料・分析报表导出（统一10%消费税）", "Tax Accountant Reports & Accounting Export (10% Tax)" }},

    {"税理士提出用Excel出力 (.xlsx)", new[] { "匯出會計師申報Excel (.xlsx)", "导出税务申报Excel (.xlsx)", "Export Tax Excel (.xlsx)" }},

    {"会計ソフト仕訳CSV", new[] { "會計軟體傳票CSV", "会计软件凭证CSV", "Accounting CSV" }},

    {"弥生会計", new[] { "彌生會計", "弥生会计", "Yayoi" }},

    {"freee会計", new[] { "freee會計", "freee会计", "freee" }},

    {"マネーフォワード", new[] { "MoneyForward", "MoneyForward", "MoneyForward" }},

    {"会計仕訳CSV出力 (.csv)", new[] { "匯出會計傳票CSV (.csv)", "导出会计凭证CSV (.csv)", "Export Journal CSV (.csv)" }},

    {"従来の分析帳票出力", new[] { "匯出舊版分析報表", "导出旧版分析报表", "Legacy Analysis Excel" }},

    {"月間売上合計（税込）", new[] { "月營業額合計（含稅）", "月营业额合计（含税）", "Monthly Sales (Incl. Tax)" }},

    {"税抜売上 / 消費税(10%)", new[] { "未稅營業額 / 消費稅(10%)", "未税营业额 / 消费税(10%)", "Net Sales / Tax (10%)" }},

    {"現金売上", new[] { "現金營業額", "现金营业额", "Cash Sales" }},

    {"クレジット等売上", new[] { "刷卡等營業額", "刷卡等营业额", "Card / Other Sales" }},

    {"未収金発生 / 月末残高", new[] { "本月未收 / 月底餘額", "本月挂账 / 月底余额", "Unpaid (Mo / Bal)" }},

    {"キャストバック合計", new[] { "公關抽成合計", "公关提成合计", "Cast Back Total" }},

    {"月次売上集計表", new[] { "月次營業額彙總表", "月度营业额汇总表", "Monthly Sales" }},

    {"伝票別売上明細", new[] { "帳單別營業明細", "账单别营业明细", "Invoice Journal" }},

    {"未収金(売掛)残高", new[] { "未收帳款(應收)餘額", "未收账款(应收)余额", "Unpaid Balance" }},

    {"勤怠・バック集計", new[] { "考勤・抽成彙總", "考勤・提成汇总", "Payroll / Back" }},

    {"営業日", new[] { "營業日", "营业日", "Biz Date" }},

    {"組数", new[] { "組數", "桌数", "Groups" }},

    {"客数", new[] { "人數", "人数", "Guests" }},

    {"未収金(売掛)", new[] { "未收(應收)", "未收(挂账)", "Unpaid" }},

    {"値引額", new[] { "折扣", "折扣", "Discount" }},

    {"売上合計(税込)", new[] { "合計(含稅)", "合计(含税)", "Total (Incl)" }},

    {"税抜売上", new[] { "未稅營業額", "未税营业额", "Net Sales" }},

    {"消費税(10%)", new[] { "消費稅(10%)", "消费税(10%)", "Tax (10%)" }},

    {"伝票番号", new[] { "帳單編號", "账单编号", "Invoice ID" }},

    {"決済区分", new[] { "付款方式", "付款方式", "Payment" }},

    {"税込売上", new[] { "含稅金額", "含税金额", "Gross" }},

    {"税抜金額", new[] { "未稅金額", "未税金额", "Net" }},

    {"発生月", new[] { "發生月", "发生月", "Month" }},

    {"未収金額(税込)", new[] { "未收金額(含稅)", "未收金额(含税)", "Unpaid (Incl)" }},

    {"スタッフID", new[] { "員工ID", "员工ID", "Staff ID" }},

    {"出勤日数", new[] { "出勤天數", "出勤天数", "Work Days" }},

    {"実働時間(h)", new[] { "實働時數(h)", "实动工时(h)", "Work Hrs" }},

    {"同伴数", new[] { "同伴數", "同伴数", "Dohan" }},

    {"本指名数", new[] { "本指名數", "本点名数", "Main Nom" }},

    {"場内指名数", new[] { "場內指名數", "场内点名数", "In-House" }},

    {"指名バック", new[] { "指名抽成", "点名提成", "Nom Back" }},

    {"バック合計", new[] { "抽成合計", "提成合计", "Total Back" }},

    {"※消費税は標準税率10%一律（内税・1円未満切捨て）で算出します。出力ファイルは税理士・会計ソフト提出用に日本語で生成されます。", new[] { "※ 消費稅一律以標準稅率10%（內含稅・未滿1日圓無條件捨去）計算。匯出檔案將依日本會計師與會計軟體規格以日文產生。", "※ 消费税统一按标准税率10%（含税・不足1日元舍去）计算。导出文件将按日本税务及会计软件规格以日文生成。", "* Calculated at flat 10% standard tax (tax-included, floored). Exported Excel/CSV files are generated in Japanese for tax/accounting software." }},

    {"予約カレンダー", new[] { "預約行事曆", "预约日历", "Booking Calendar" }},

    {"予約明細一覧", new[] { "預約明細一覽", "预约明细列表", "Reservation List" }},

    {"新規予約", new[] { "新增預約", "新增预约", "New Booking" }},

    {"予約登録", new[] { "新增預約", "新增预约", "New Booking" }},

    {"予約編集", new[] { "編輯預約", "编辑预约", "Edit Booking" }},

    {"来店済", new[] { "已到店", "已到店", "Checked In" }},

    {"未到着", new[] { "未到店", "未到店", "Pending" }},

    {"未到着に戻す", new[] { "改回未到店", "恢复未到店", "Set Pending" }},

    {"予約削除", new[] { "刪除預約", "删除预约", "Delete Booking" }},

    {"時間", new[] { "時間", "时间", "Time" }},

    {"予約時刻", new[] { "預約時間", "预约时间", "Time" }},

    {"予約内容", new[] { "預約內容", "预约内容", "Details" }},

    {"予約ID", new[] { "預約ID", "预约ID", "Booking ID" }},

    {"ステータス", new[] { "狀態", "状态", "Status" }},

    {"ステータスID", new[] { "狀態ID", "状态ID", "Status ID" }},

    {"状態", new[] { "狀態", "状态", "Status" }},

    {"貸切有", new[] { "包場", "包场", "Private" }},

    {"貸切有無", new[] { "是否包場", "是否包场", "Private" }},

    {"担当キャスト", new[] { "負責公關", "负责公关", "Cast" }},

    {"会員選択", new[] { "選擇會員", "选择会员", "Member" }},

    {"時", new[] { "時", "时", "h" }},

    {"分", new[] { "分", "分", "m" }},

    {"年", new[] { "年", "年", "Y" }},

    {"月", new[] { "月", "月", "M" }},

    {"日", new[] { "日", "日", "D" }},

    {"日付", new[] { "日期", "日期", "Date" }},

    {"曜日", new[] { "星期", "星期", "Day" }},

    {"曜日ID", new[] { "星期ID", "星期ID", "Day ID" }},

    {"ボトルキープ管理", new[] { "寄酒管理", "存酒管理", "Bottle Keep" }},

    {"ボトル名（必須・マスタ選択または直接入力）", new[] { "酒款名稱（必填・可選擇或直接輸入）", "酒水名称（必填・可选择或直接输入）", "Bottle Name (Required)" }},

    {"顧客名（必須）", new[] { "顧客姓名（必填）", "顾客姓名（必填）", "Guest Name (Required)" }},

    {"顧客を選択", new[] { "選擇顧客", "选择顾客", "Pick Guest" }},

    {"＋顧客追加", new[] { "+新增顧客", "+新增顾客", "+Add Guest" }},

    {"顧客ID", new[] { "顧客ID", "顾客ID", "Guest ID" }},

    {"棚番号 / タグNo.", new[] { "櫃號 / 標籤編號", "柜号 / 标签号", "Shelf / Tag No." }},

    {"残量（%）", new[] { "剩餘量（%）", "余量（%）", "Remain (%)" }},

    {"キープ日（yyyy/MM/dd）", new[] { "寄酒日（yyyy/MM/dd）", "存酒日（yyyy/MM/dd）", "Keep Date (yyyy/MM/dd)" }},

    {"有効期限（空欄は無期限）", new[] { "有效期限（空白為無期限）", "有效期（留空无期限）", "Expiry (Blank=None)" }},

    {"最終飲用日", new[] { "最後飲用日", "最后饮用日", "Last Used" }},

    {"今日を設定", new[] { "設為今日", "设为今日", "Set Today" }},

    {"本日飲用を記録", new[] { "記錄今日飲用", "记录今日饮用", "Mark Used Today" }},

    {"+3ヶ月", new[] { "+3個月", "+3个月", "+3 Mos" }},

    {"+6ヶ月", new[] { "+6個月", "+6个月", "+6 Mos" }},

    {"+1年", new[] { "+1年", "+1年", "+1 Yr" }},

    {"メモ（飲み方・割り材・注意点など）", new[] { "備註（飲用方式・調酒配料・注意事項等）", "备注（喝法・配料・注意事项等）", "Memo (Mixers, Notes, etc.)" }},

    {"一般のお客さま", new[] { "一般顧客", "普通顾客", "Regular Guest" }},

    {"配達のお客さま", new[] { "外送顧客", "配送顾客", "Delivery Guest" }},

    {"キャスト指名・ドリンクバック集計", new[] { "公關指名・飲品抽成統計", "公关点名・饮品提成统计", "Cast Nomination & Back Report" }},

    {"キャスト名", new[] { "公關姓名", "公关姓名", "Cast Name" }},

    {"対象月", new[] { "統計月份", "统计月份", "Target Month" }},

    {"対象日", new[] { "統計日期", "统计日期", "Target Date" }},

    {"対象年月", new[] { "統計年月", "统计年月", "Target Month" }},

    {"対象", new[] { "對象", "对象", "Target" }},

    {"対象データ", new[] { "統計資料", "统计数据", "Target Data" }},

    {"対象データがありません。", new[] { "查無符合資料。", "暂无符合条件的数据。", "No data found." }},

    {"再集計", new[] { "重新統計", "重新统计", "Recalculate" }},

    {"CSV出力", new[] { "匯出CSV", "导出CSV", "Export CSV" }},

    {"選択キャスト明細印刷", new[] { "列印選取公關明細", "打印所选公关明细", "Print Selected Cast" }},

    {"■ キャスト別バック集計一覧（行を選択すると下に詳細内訳を表示）", new[] { "■ 各公關抽成彙總（點選列即可於下方查看明細）", "■ 各公关提成汇总（点击行可在下方查看明细）", "■ Cast Back Summary (Select a row to view details)" }},

    {"■ 選択キャストの明細内訳", new[] { "■ 選取公關之明細", "■ 所选公关明细", "■ Selected Cast Details" }},

    {"月間シフト表作成（出勤・退勤時間管理）", new[] { "月班表管理（上下班時間管理）", "月排班表（上下班时间管理）", "Monthly Shift Schedule (In / Out Time)" }},

    {"■ 出勤時刻", new[] { "■ 上班時間", "■ 上班时间", "■ Clock-in Time" }},

    {"■ 退勤時刻", new[] { "■ 下班時間", "■ 下班时间", "■ Clock-out Time" }},

    {"出勤\n日数", new[] { "出勤\n天數", "出勤\n天数", "Work\nDays" }},

    {"合計\n時間", new[] { "總計\n時數", "总计\n工时", "Total\nHours" }},

    {"休", new[] { "休", "休", "OFF" }},

    {"入力モード", new[] { "輸入模式", "输入模式", "Input Mode" }},

    {"時間指定入力", new[] { "指定時間輸入", "指定时间输入", "Custom Time" }},

    {"消去", new[] { "清除", "清除", "Clear" }},

    {"前月", new[] { "上月", "上月", "Prev Mo" }},

    {"◀ 前月", new[] { "◀ 上月", "◀ 上月", "◀ Prev" }},

    {"翌月", new[] { "下月", "下月", "Next Mo" }},

    {"翌月 ▶", new[] { "下月 ▶", "下月 ▶", "Next ▶" }},

    {"今月", new[] { "本月", "本月", "This Mo" }},

    {"保存", new[] { "儲存", "保存", "Save" }},

    {"Excel出力", new[] { "匯出Excel", "导出Excel", "Export Excel" }},

    {"Excel出力 (.xlsx)", new[] { "匯出Excel (.xlsx)", "导出Excel (.xlsx)", "Export (.xlsx)" }},

    {"出勤人数 合計", new[] { "出勤人數 合計", "出勤人数 合计", "Daily Total" }},

    {"※「時間指定入力」で出勤・退勤時刻を細かく設定（ダブルクリックでも開けます）", new[] { "※ 點選「指定時間輸入」或連按兩下儲存格可詳細設定上下班時間", "※ 点击「指定时间输入」或双击单元格可详细设置上下班时间", "* Use Custom Time or double-click a cell to set exact In/Out times" }},

    {"タイムカード", new[] { "員工打卡", "员工考勤", "Time Card" }},

    {"出勤", new[] { "上班", "上班", "Clock In" }},

    {"退勤", new[] { "下班", "下班", "Clock Out" }},

    {"出勤簿出力", new[] { "匯出出勤簿", "导出考勤表", "Export Attendance" }},

    {"おはようございます", new[] { "早安，辛苦了", "早上好，辛苦了", "Good Evening!" }},

    {"お疲れ様でした", new[] { "今天辛苦了", "今天辛苦了", "Good Work Today!" }},

    {"勤務実績がある全員", new[] { "所有有出勤紀錄者", "所有有出勤记录者", "All Staff w/ Records" }},

    {"出力対象", new[] { "匯出對象", "导出对象", "Export Target" }},

    {"出力オプション", new[] { "匯出選項", "导出选项", "Export Options" }},

    {"店舗設定", new[] { "店鋪設定", "店铺设置", "Shop Settings" }},

    {"テーブルチャージ", new[] { "桌費 / 座位費", "桌费 / 座位费", "Table Charge" }},

    {"カウンター", new[] { "吧台", "吧台", "Counter" }},

    {"テーブル", new[] { "桌位", "卡座", "Table" }},

    {"お通し", new[] { "小菜費", "小菜费", "Appetizer" }},

    {"サービス提供料", new[] { "服務費", "服务费", "Service Fee" }},

    {"時間料金はサービス提供料から除外する", new[] { "計時方案不計入服務費", "计时方案不计入服务费", "Exclude time plan from service fee" }},

    {"時間料金はサービス料から除外", new[] { "計時方案不計入服務費", "计时方案不计入服务费", "Exclude time plan" }},

    {"除外する", new[] { "排除", "排除", "Exclude" }},

    {"カード決済手数料", new[] { "刷卡手續費", "刷卡手续费", "Card Fee" }},

    {"決済手数料率", new[] { "手續費率", "手续费率", "Fee Rate" }},

    {"サービス料金としてレシートに出力する", new[] { "於收據顯示為服務費", "在小票显示为服务费", "Print as Service Fee on receipt" }},

    {"計算オプション", new[] { "計算選項", "计算选项", "Calc Options" }},

    {"設定する", new[] { "啟用", "启用", "Enable" }},

    {"ソフトウェアキーボード", new[] { "觸控螢幕鍵盤", "触控屏幕键盘", "Touch Keyboard" }},

    {"ON（自動表示）", new[] { "ON（自動顯示）", "ON（自动显示）", "ON (Auto Show)" }},

    {"OFF（使用しない）", new[] { "OFF（不使用）", "OFF（不使用）", "OFF (Disabled)" }},

    {"※入力欄タップ時のタッチキーボード自動起動をON/OFFします", new[] { "※ 設定點選輸入欄時是否自動開啟觸控鍵盤", "※ 设置点击输入框时是否自动弹出触控键盘", "* Toggle auto touch keyboard when tapping input fields" }},

    {"キャストバック計算方式", new[] { "公關抽成計算方式", "公关提成计算方式", "Cast Back Calc Mode" }},

    {"ドリンクバック", new[] { "飲品抽成", "饮品提成", "Drink Back" }},

    {"ボトルバック", new[] { "瓶裝抽成", "瓶装提成", "Bottle Back" }},

    {"バック率（％）", new[] { "抽成比率（%）", "提成比例（%）", "Rate (%)" }},

    {"定額（円/杯）", new[] { "定額（日圓/杯）", "定额（日元/杯）", "Flat (JPY/glass)" }},

    {"定額（円/本）", new[] { "定額（日圓/瓶）", "定额（日元/瓶）", "Flat (JPY/btl)" }},

    {"終了10分前 自動ご案内印刷（現在見積り＋30分/60分延長）", new[] { "結束前10分鐘自動列印提醒單（目前試算＋延長30/60分）", "结束前10分钟自动打印提示单（当前试算＋延长30/60分）", "Auto 10-Min Time Guide Print (Estimate +30/+60m)" }},

    {"ON（初回50分・以降60分毎に自動印刷）", new[] { "ON（首次50分・之後每60分自動列印）", "ON（首次50分・之后每60分自动打印）", "ON (50m first, then every 60m)" }},

    {"OFF（自動印刷しない）", new[] { "OFF（不自動列印）", "OFF（不自动打印）", "OFF (Disabled)" }},

    {"※１時間制のみ自動出力します（無制限プラン・配達は対象外）。お客様確認用の見積り＋30分/60分延長金額を印字します。", new[] { "※ 僅限1小時制自動列印（不限時・外送除外），列印目前預估與延長30/60分金額供顧客確認。", "※ 仅1小时制自动打印（不限时・配送除外），打印当前预估及延长30/60分金额供顾客确认。", "* Applies to 1h plan only (excludes Unlimited / Delivery). Prints current estimate + 30m/60m extension." }},

    {"表示言語", new[] { "顯示語言", "显示语言", "Display Language" }},

    {"※画面表示（GUI）のみ切り替わります（レシート印刷・Excel出力は日本語固定）", new[] { "※ 僅切換畫面顯示語言（收據列印與Excel匯出維持日文）", "※ 仅切换界面显示语言（小票打印与Excel导出保持日文）", "* Changes GUI display language only (Receipts / Excel exports stay in Japanese)" }},

    {"店舗情報メンテナンス", new[] { "店鋪資訊維護", "店铺信息维护", "Shop Information" }},

    {"店舗の基本情報・住所・インボイス登録番号・Instagram URL（レシート印字用）を編集します。", new[] { "編輯店鋪基本資訊、地址、發票登錄號碼與Instagram網址（供收據列印）。", "编辑店铺基本信息、地址、发票登记号及Instagram网址（用于小票打印）。", "Edit shop details, address, invoice ID, and Instagram URL (printed on receipts)." }},

    {"店舗番号", new[] { "店鋪編號", "店铺编号", "Shop No." }},

    {"基本情報（M_SHOP）", new[] { "基本資訊（M_SHOP）", "基本信息（M_SHOP）", "Basic Info (M_SHOP)" }},

    {"店舗ID", new[] { "店鋪ID", "店铺ID", "Shop ID" }},

    {"店舗名", new[] { "店鋪名稱", "店铺名称", "Shop Name" }},

    {"メール", new[] { "電子郵件", "电子邮箱", "Email" }},

    {"営業時間", new[] { "營業時間", "营业时间", "Hours" }},

    {"開業日", new[] { "開業日期", "开业日期", "Opened" }},

    {"インボイス番号", new[] { "發票登錄號碼", "发票登记号", "Tax Invoice ID" }},

    {"住所・SNS・レシートフッタープレビュー", new[] { "地址・SNS・收據頁尾預覽", "地址・SNS・小票页尾预览", "Address, SNS & Receipt Footer Preview" }},

    {"住所 1行目", new[] { "地址 第1行", "地址 第1行", "Address Line 1" }},

    {"住所 2行目", new[] { "地址 第2行", "地址 第2行", "Address Line 2" }},

    {"Instagram URL", new[] { "Instagram 網址", "Instagram 网址", "Instagram URL" }},

    {"休にする", new[] { "設為公休", "设为休息", "Set OFF" }},

    {"休 にする", new[] { "設為公休", "设为休息", "Set OFF" }},

    {"■ レシート下部 印字イメージ", new[] { "■ 收據底部列印預覽", "■ 小票底部打印预览", "■ Receipt Footer Preview" }},

    {"※「20:00」「5:00」形式で入力（開店時刻は営業日の自動切替に使用）", new[] { "※ 請以「20:00」「5:00」格式輸入（開店時間用於營業日自動切換）", "※ 请按「20:00」「5:00」格式输入（开店时间用于营业日自动切换）", "* Format: 20:00 / 5:00 (Open time defines business day rollover)" }},

    {"※例：T1234567890123（入力すると領収書に「登録番号：…」を印字）", new[] { "※ 範例：T1234567890123（填寫後將於收據印出登錄號碼）", "※ 示例：T1234567890123（填写后将在收据打印登记号）", "* e.g., T1234567890123 (printed as Tax Invoice ID on receipts)" }},

    {"※URLを入力するとお買上票・領収書の下部にInstagram QRコードを印字します", new[] { "※ 填寫網址後將於帳單與收據底部列印Instagram QR Code", "※ 填写网址后将在账单与收据底部打印Instagram二维码", "* Prints Instagram QR code on receipt footer when URL is set" }},

    {"従業員メンテナンス", new[] { "員工資料維護", "员工资料维护", "Staff Maintenance" }},

    {"従業員ID", new[] { "員工ID", "员工ID", "Staff ID" }},

    {"スタッフ", new[] { "員工", "员工", "Staff" }},

    {"氏名", new[] { "姓名", "姓名", "Name" }},

    {"源氏名", new[] { "花名", "艺名", "Stage Name" }},

    {"本名", new[] { "本名", "真实姓名", "Real Name" }},

    {"源氏名を入力してください。", new[] { "請輸入花名。", "请输入艺名。", "Please enter a stage name." }},

    {"※「*」は必須項目です。本名・連絡先は管理画面と税理士提出資料のみに表示され、営業画面には表示されません。\r\n※バック方式は「店舗設定」から切替できます。退職者は「退職者も表示」から復元できます。", new[] { "※「*」為必填。本名與聯絡方式僅顯示於管理畫面及會計師資料，不顯示於營業畫面。\r\n※ 抽成方式可於「店鋪設定」切換；已離職人員可由「顯示已離職者」還原。", "※「*」为必填。真实姓名与联系方式仅在管理界面及税务资料中显示，不在营业界面显示。\r\n※ 提成方式可在「店铺设置」切换；已离职人员可在「显示已离职人员」恢复。", "* Required field. Real Name / Contact appear only in Admin / Tax Reports (hidden on POS).\r\n* Switch back mode in Shop Settings; check 'Show Retired' to restore staff." }},

    {"お名前", new[] { "姓名", "姓名", "Name" }},

    {"表示名", new[] { "顯示名稱", "显示名称", "Display Name" }},

    {"入社日", new[] { "入職日", "入职日", "Hire Date" }},

    {"在籍", new[] { "在職", "在职", "Active" }},

    {"退職済", new[] { "已離職", "已离职", "Retired" }},

    {"退職（削除）", new[] { "離職（刪除）", "离职（删除）", "Retire / Delete" }},

    {"退職者も表示", new[] { "顯示已離職者", "显示已离职人员", "Show Retired" }},

    {"削除済", new[] { "已刪除", "已删除", "Deleted" }},

    {"削除済も表示", new[] { "顯示已刪除項目", "显示已删除项目", "Show Deleted" }},

    {"本指名バック", new[] { "本指名抽成", "本点名提成", "Main Back" }},

    {"場内バック", new[] { "場內指名抽成", "场内点名提成", "In-House Back" }},

    {"同伴バック", new[] { "同伴抽成", "同伴提成", "Dohan Back" }},

    {"ドリンク率", new[] { "飲品比率", "饮品比例", "Drink %" }},

    {"ドリンク定額", new[] { "飲品定額", "饮品定额", "Drink Flat" }},

    {"ボトル率", new[] { "瓶裝比率", "瓶装比例", "Bottle %" }},

    {"ボトル定額", new[] { "瓶裝定額", "瓶装定额", "Bottle Flat" }},

    {"（自動採番）", new[] { "（自動編號）", "（自动编号）", "(Auto ID)" }},

    {"（登録時に自動発行）", new[] { "（儲存時自動產生）", "（保存时自动生成）", "(Auto Generated)" }},

    {"新規登録モード", new[] { "新增登錄模式", "新增模式", "New Entry Mode" }},

    {"編集モード（在籍）", new[] { "編輯模式（在職）", "编辑模式（在职）", "Edit Mode (Active)" }},

    {"編集モード（退職済）", new[] { "編輯模式（已離職）", "编辑模式（已离职）", "Edit Mode (Retired)" }},

    {"編集モード（削除済）", new[] { "編輯模式（已刪除）", "编辑模式（已删除）", "Edit Mode (Deleted)" }},

    {"編集モード（販売中）", new[] { "編輯模式（販售中）", "编辑模式（在售）", "Edit Mode (Active)" }},

    {"編集モード（有効）", new[] { "編輯模式（有效）", "编辑模式（有效）", "Edit Mode (Valid)" }},

    {"有効", new[] { "有效", "有效", "Active" }},

    {"販売中", new[] { "販售中", "在售", "On Sale" }},

    {"通常販売", new[] { "店內販售", "店内销售", "In-Shop" }},

    {"販売設定", new[] { "販售設定", "销售设置", "Sale Mode" }},

    {"表示設定", new[] { "顯示設定", "显示设置", "Display" }},

    {"表示", new[] { "顯示", "显示", "Show" }},

    {"例：2024/04/01", new[] { "例：2024/04/01", "例：2024/04/01", "e.g. 2024/04/01" }},

    {"商品メンテナンス", new[] { "商品資料維護", "商品资料维护", "Menu Maintenance" }},

    {"商品管理", new[] { "商品管理", "商品管理", "Items" }},

    {"カテゴリ管理", new[] { "分類管理", "分类管理", "Categories" }},

    {"時間料金管理", new[] { "計時方案管理", "计时方案管理", "Time Plans" }},

    {"キャスト料金管理", new[] { "公關費用管理", "公关费用管理", "Cast Fees" }},

    {"商品", new[] { "商品", "商品", "Item" }},

    {"商品ID", new[] { "商品ID", "商品ID", "Item ID" }},

    {"商品名", new[] { "商品名稱", "商品名称", "Item Name" }},

    {"カテゴリ", new[] { "分類", "分类", "Category" }},

    {"カテゴリID", new[] { "分類ID", "分类ID", "Cat ID" }},

    {"カテゴリ名", new[] { "分類名稱", "分类名称", "Category Name" }},

    {"登録商品数", new[] { "已登錄商品數", "已登记商品数", "Items" }},

    {"プラン", new[] { "方案", "方案", "Plan" }},

    {"種別", new[] { "類別", "类别", "Type" }},

    {"分類", new[] { "分類", "分类", "Filter" }},

    {"料金ID", new[] { "費用ID", "费用ID", "Fee ID" }},

    {"情報", new[] { "資訊", "提示", "Info" }},

    {"問合せ", new[] { "確認", "确认", "Confirm" }},

    {"警告", new[] { "警告", "警告", "Warning" }},

    {"エラー", new[] { "錯誤", "错误", "Error" }},

    {"お知らせ", new[] { "通知", "通知", "Notice" }},

    {"サポート", new[] { "支援服務", "技术支持", "Support" }},

    {"サポート内容", new[] { "支援內容", "支持内容", "Support Topic" }},

    {"データダウンロード", new[] { "資料下載", "数据下载", "Data Download" }},

    {"データメンテナンス", new[] { "資料維護", "数据维护", "Data Maintenance" }},

    {"新規店舗登録", new[] { "新店鋪登錄", "新店铺注册", "New Shop Setup" }},

    {"インポート", new[] { "匯入", "导入", "Import" }},

    {"その他", new[] { "其他", "其他", "Other" }},

    {"使い方が分からない", new[] { "不清楚操作方式", "不清楚使用方法", "How to use" }},

    {"データの追加・変更をしたい", new[] { "想新增或修改資料", "想新增或修改数据", "Add / edit data" }},

    {"リモートでサポートを依頼したい", new[] { "需要遠端協助", "需要远程协助", "Request remote help" }},

    {"クレジットカードの決済手数料を消費者に請求することは加盟店規約違反であり法律違反ではありません。\r\nしかし、加盟店が消費者に手数料を上乗せして請求した場合、カード会社との契約違反となり、加盟店は最悪の場合、加盟店から除外される可能性があります。", new[] { "向消費者收取信用卡手續費雖不構成違法，但違反特約商店合約規範。\r\n若店家將手續費轉嫁給消費者，將構成與發卡機構違約，最嚴重可能被取消特約商店資格。", "向消费者收取信用卡手续费虽不构成违法，但违反特约商户协议。\r\n若商户将手续费转嫁给消费者，将构成与卡组织违约，最严重可能被取消商户资格。", "Passing credit card processing fees onto customers violates merchant agreements (though not statutory law).\r\nSurcharging customers may breach your contract with card networks and risk merchant termination." }},

    {"お客様情報の登録がない場合、または会社名の登録がない場合は空欄で出力します。\r\n手書きでの対応をお願い致します。", new[] { "若尚未登錄顧客資訊或公司名稱，將以空白列印。\r\n請自行手寫填補。", "如未登记顾客信息或公司名称，将留空打印。\r\n请手工填写。", "If no guest or company name is registered, the field will print blank.\r\nPlease fill it in by hand." }},

    {"宛名、金額は空欄になります。\r\n手書きでの対応をお願いします。", new[] { "抬頭與金額欄位將保持空白。\r\n請自行手寫填寫。", "抬头与金额栏将留空。\r\n请手工填写。", "Recipient name and amount will be left blank.\r\nPlease fill them in by hand." }},

    {"レジの売上金とクレジットカード売上、未収金の確認を実施して下さい。\r\n本日の売り上げ金額と誤差がなければ【確認済】ボタンを押して下さい。\r\n誤差があった場合は誤差の原因を確認した後【確認済】ボタンを押して下さい。", new[] { "請核對收銀機現金、信用卡營業額與應收帳款。\r\n若與本日營業額無誤差，請點擊【已確認】按鈕。\r\n若有誤差，請先查明原因後再點擊【已確認】按鈕。", "请核对收银机现金、信用卡销售额及应收账款。\r\n如与今日营业额无误差，请点击【已确认】按钮。\r\n如有误差，请查明原因后再点击【已确认】按钮。", "Please verify cash drawer, card sales, and unpaid accounts.\r\nIf everything matches today's sales, press [Confirmed].\r\nIf there is any discrepancy, investigate the cause first, then press [Confirmed]." }},

    {"※「*」は必須項目です。\r\n※カテゴリを削除すると、メニュー画面からそのカテゴリが非表示になります。\r\n※削除したカテゴリは「削除済も表示」から確認・復元できます。", new[] { "※「*」為必填項目。\r\n※ 刪除分類後，點餐畫面將隱藏該分類。\r\n※ 已刪除分類可勾選「顯示已刪除項目」查看與還原。", "※「*」为必填项。\r\n※ 删除分类后，点单界面将隐藏该分类。\r\n※ 已删除分类可勾选「显示已删除项目」查看与恢复。", "* Fields marked '*' are required.\r\n* Deleted categories are hidden from Menu.\r\n* Check 'Show Deleted' to view or restore." }},

    {"※「*」は必須項目です。ドリンク／ボトルのバック方式（率％・定額円）は「店舗設定」から切替できます。\r\n※退職（削除）した従業員は「退職者も表示」から確認・復元できます。", new[] { "※「*」為必填項目。飲品／瓶裝抽成方式（比率％・定額）可於「店鋪設定」切換。\r\n※ 已離職員工可勾選「顯示已離職者」查看與還原。", "※「*」为必填项。饮品／瓶装提成方式（比例％・定额）可在「店铺设置」切换。\r\n※ 已离职员工可勾选「显示已离职人员」查看与恢复。", "* Fields marked '*' are required. Switch % vs Flat back mode in Shop Settings.\r\n* Check 'Show Retired' to view or restore staff." }},

    {"※「*」は必須項目です。価格別の「簡易」ボタンはメニュー画面で自動生成されます。\r\n※削除した商品は「削除済も表示」から確認・復元できます。", new[] { "※「*」為必填項目。各價位快捷鍵將於點餐畫面自動產生。\r\n※ 已刪除商品可勾選「顯示已刪除項目」查看與還原。", "※「*」为必填项。各价位快捷键将在点单界面自动生成。\r\n※ 已删除商品可勾选「显示已删除项目」查看与恢复。", "* Fields marked '*' are required. Quick price buttons are auto-generated on Menu.\r\n* Check 'Show Deleted' to view or restore items." }},

    {"※「１時間」プランは、見積り・会計時に【30分単位・超過10分未満切り捨て（最低30分）】× 人数で自動算出されます。\r\n※「無制限」プランは、見積り・会計時に【単価 × 人数】で自動算出されます。\r\n※削除した料金は「削除済も表示」から確認・復元できます。", new[] { "※「1小時」方案於結帳時自動依【每30分鐘計費・未滿10分鐘捨去（最低30分）】×人數計算。\r\n※「不限時」方案依【單價×人數】計算。\r\n※ 已刪除項目可由「顯示已刪除項目」還原。", "※「1小时」方案结账时自动按【每30分钟计费・不足10分钟舍去（最低30分）】×人数计算。\r\n※「不限时」方案按【单价×人数】计算。\r\n※ 已删除项目可在「显示已删除项目」恢复。", "* 1h Plan: auto-calculated in 30m units (<10m grace, min 30m) x guests.\r\n* Unlimited Plan: unit price x guests.\r\n* Check 'Show Deleted' to restore." }},

    {"※同伴・本指名・場内指名は【キャスト】、キャストドリンクは【ドリンク → キャスト】に表示されます。\r\n※選択時に担当キャストを指定でき、バック集計へ自動連携されます。", new[] { "※ 同伴・本指名・場內指名顯示於【公關】，公關飲品顯示於【飲品 → 公關】。\r\n※ 點選時可指定負責公關，自動計入抽成統計。", "※ 同伴・本点名・场内点名显示在【公关】，公关饮品显示在【饮品 → 公关】。\r\n※ 点选时可指定负责公关，自动计入提成统计。", "* Dohan/Nominations appear under [Cast]; Cast Drinks under [Drinks -> Cast].\r\n* Assign a cast on selection to auto-sync with Back Report." }},

    {"在籍中の従業員が登録されていません。\r\n「従業員管理」からキャストを登録してください。", new[] { "尚未登錄在職員工。\r\n請先至「員工管理」新增公關。", "尚未登记在职员工。\r\n请先在「员工管理」添加公关。", "No active staff registered.\r\nPlease add staff in Staff Mgmt." }},

    {"満席です・・・", new[] { "目前客滿中...", "当前已满座...", "All seats are full." }},

    {"履歴情報はありません", new[] { "查無歷史紀錄。", "暂无历史记录。", "No history records found." }},

    {"会計情報はありません", new[] { "查無結帳資料。", "暂无结账数据。", "No billing records found." }},

    {"表示中のデータを破棄します。\nよろしいですか？", new[] { "確定要作廢目前顯示的資料嗎？", "确定要作废当前显示的数据吗？", "Discard the current bill?" }},

    {"未会計伝票があります。\n未収金伝票として登録しますか？", new[] { "尚有未結帳帳單。\n要轉為應收帳款（記帳）嗎？", "还有未结账单。\n要登记为应收账款（挂账）吗？", "Unpaid bills remain.\nRecord them as accounts receivable?" }},

    {"今日も一日お疲れ様でした。\nシステムを終了してよろしいですか？", new[] { "今天辛苦了！\n確定要結束系統嗎？", "今天辛苦了！\n确定要退出系统吗？", "Great work today!\nExit POS system?" }},

    {"営業を再開する場合は開店ボタンを押して下さい。", new[] { "若要重新營業，請按開店按鈕。", "若要重新营业，请点击开店按钮。", "Press OPEN to resume business." }},

    {"配達先が選択されていません。", new[] { "尚未選擇外送對象。", "尚未选择配送对象。", "Please select a delivery destination." }},

    {"対象予約を来店済にしてPOS席へ反映します。\nよろしいですか？", new[] { "將此預約標記為「已到店」並帶入POS座位？", "将此预约标记为「已到店」并带入POS座位？", "Check in this reservation and load into POS?" }},

    {"対象予約をキャンセルにします。\nよろしいですか？", new[] { "確定要取消此筆預約嗎？", "确定要取消此笔预约吗？", "Cancel this reservation?" }},

    {"対象予約のステータスを「未到着」に戻します。\nよろしいですか？", new[] { "確定將此預約狀態改回「未到店」嗎？", "确定将此预约状态恢复为「未到店」吗？", "Reset this reservation status to Pending?" }},

    {"予約を新規追加します。\nよろしいですか？", new[] { "確定要新增此筆預約嗎？", "确定要新增此笔预约吗？", "Add this new reservation?" }},

    {"予約情報を更新します。\nよろしいですか？", new[] { "確定要更新此筆預約嗎？", "确定要更新此笔预约吗？", "Update this reservation?" }},

    {"お客様名を入力または会員選択してください。", new[] { "請輸入顧客姓名或選擇會員。", "请输入顾客姓名或选择会员。", "Please enter or select a guest name." }},

    {"予約開始時刻を選択してください。", new[] { "請選擇預約開始時間。", "请选择预约开始时间。", "Please select a start time." }},

    {"貸切終了時刻を選択してください。", new[] { "請選擇包場結束時間。", "请选择包场结束时间。", "Please select a private end time." }},

    {"変更内容が保存されていません。\n保存せずに移動してもよろしいですか？", new[] { "尚有未儲存的變更。\n確定不儲存並切換嗎？", "有未保存的更改。\n确定不保存并切换吗？", "Unsaved changes exist.\nLeave without saving?" }},

    {"シフト表の保存に失敗しました。", new[] { "班表儲存失敗。", "排班表保存失败。", "Failed to save shift schedule." }},

    {"保存に失敗したためExcel出力を中止しました。", new[] { "因儲存失敗，已取消Excel匯出。", "因保存失败，已取消Excel导出。", "Save failed. Excel export cancelled." }},

    {"店舗情報を保存します。\nよろしいですか？", new[] { "確定要儲存店鋪資訊嗎？", "确定要保存店铺信息吗？", "Save shop information?" }},

    {"店舗情報を保存しました。\n次回のレシート印刷等から新しい内容が反映されます。", new[] { "店鋪資訊已儲存。\n將於下次列印收據起生效。", "店铺信息已保存。\n将在下次打印小票起生效。", "Shop information saved.\nChanges apply from the next receipt." }},

    {"店舗情報の保存に失敗しました。", new[] { "店鋪資訊儲存失敗。", "店铺信息保存失败。", "Failed to save shop information." }},

    {"店舗名を入力してください。", new[] { "請輸入店鋪名稱。", "请输入店铺名称。", "Please enter the shop name." }},

    {"開店時刻は「20:00」のような時刻形式で入力してください。", new[] { "開店時間請以「20:00」格式輸入。", "开店时间请按「20:00」格式输入。", "Enter open time in HH:mm format (e.g. 20:00)." }},

    {"閉店時刻は「5:00」のような時刻形式で入力してください。", new[] { "打烊時間請以「5:00」格式輸入。", "打烊时间请按「5:00」格式输入。", "Enter close time in HH:mm format (e.g. 5:00)." }},

    {"ボトルキープを登録しました。", new[] { "寄酒資料已登錄。", "存酒资料已登记。", "Bottle keep registered." }},

    {"ボトルキープを更新しました。", new[] { "寄酒資料已更新。", "存酒资料已更新。", "Bottle keep updated." }},

    {"ボトル名を入力または選択してください。", new[] { "請輸入或選擇酒款名稱。", "请输入或选择酒水名称。", "Please enter or select a bottle name." }},

    {"顧客名を入力または選択してください。", new[] { "請輸入或選擇顧客姓名。", "请输入或选择顾客姓名。", "Please enter or select a guest name." }},

    {"キープ日は yyyy/MM/dd 形式で入力してください。", new[] { "寄酒日請以 yyyy/MM/dd 格式輸入。", "存酒日请按 yyyy/MM/dd 格式输入。", "Enter keep date as yyyy/MM/dd." }},

    {"有効期限は yyyy/MM/dd 形式で入力してください。", new[] { "有效期限請以 yyyy/MM/dd 格式輸入。", "有效期请按 yyyy/MM/dd 格式输入。", "Enter expiry date as yyyy/MM/dd." }},

    {"最終飲用日は yyyy/MM/dd 形式で入力してください。", new[] { "最後飲用日請以 yyyy/MM/dd 格式輸入。", "最后饮用日请按 yyyy/MM/dd 格式输入。", "Enter last used date as yyyy/MM/dd." }},

    {"金額を入力してください。", new[] { "請輸入金額。", "请输入金额。", "Please enter an amount." }},

    {"価格は0以上の数値で入力してください。", new[] { "價格請輸入0以上的數值。", "价格请输入0以上的数值。", "Price must be 0 or greater." }},

    {"単価は1円以上の数値を入力してください。", new[] { "單價請輸入1以上的數值。", "单价请输入1以上的数值。", "Unit price must be 1 or greater." }},

    {"氏名を入力してください。", new[] { "請輸入姓名。", "请输入姓名。", "Please enter a name." }},

    {"表示名を入力してください。", new[] { "請輸入顯示名稱。", "请输入显示名称。", "Please enter a display name." }},

    {"商品名を入力してください。", new[] { "請輸入商品名稱。", "请输入商品名称。", "Please enter an item name." }},

    {"カテゴリ名を入力してください。", new[] { "請輸入分類名稱。", "请输入分类名称。", "Please enter a category name." }},

    {"プランを選択してください。", new[] { "請選擇方案。", "请选择方案。", "Please select a plan." }},

    {"電話番号を入力してください。", new[] { "請輸入電話號碼。", "请输入电话号码。", "Please enter a phone number." }},

    {"顧客電話番号を入力してください。", new[] { "請輸入顧客電話號碼。", "请输入顾客电话号码。", "Please enter guest phone number." }},

    {"顧客名をを入力してください。", new[] { "請輸入顧客姓名。", "请输入顾客姓名。", "Please enter guest name." }},

    {"顧客を新規追加します。\nよろしいですか？", new[] { "確定要新增此位顧客嗎？", "确定要新增此位顾客吗？", "Add this new guest?" }},

    {"生年月日が正しくありません。", new[] { "出生日期格式不正確。", "出生日期格式不正确。", "Invalid birthday format." }},

    {"入社日が正しくありません。", new[] { "入職日期格式不正確。", "入职日期格式不正确。", "Invalid hire date format." }},

    {"出力しました。", new[] { "已完成匯出。", "导出完成。", "Export completed." }},

    {"出力するデータがありません。", new[] { "沒有可匯出的資料。", "没有可导出的数据。", "No data to export." }},

    {"仕入れ・在庫・バーコード棚卸", new[] { "進貨・庫存・條碼盤點", "进货・库存・条码盘点", "Purchases / Stock / Barcode Count" }},

    {"要発注リスト", new[] { "待叫貨清單", "需补货清单", "Restock Alerts" }},

    {"バーコード仕入れ", new[] { "條碼進貨", "条码进货", "Barcode Purchase" }},

    {"バーコード棚卸", new[] { "條碼盤點", "条码盘点", "Barcode Stocktake" }},

    {"在庫一覧・閾値設定", new[] { "庫存一覽・安全庫存設定", "库存列表・预警阈值设置", "Stock / Thresholds" }},

    {"仕入・入出庫履歴", new[] { "進貨・異動紀錄", "进货・出入库记录", "Stock History" }},

    {"在庫管理品目", new[] { "庫存管理品項", "库存管理品项", "Tracked Items" }},

    {"欠品 (在庫0以下)", new[] { "缺貨 (庫存0以下)", "缺货 (库存≤0)", "Out of Stock" }},

    {"要発注 (閾値割れ)", new[] { "待叫貨 (低於閾值)", "需补货 (低于阈值)", "Low Stock" }},

    {"現在庫 評価額合計", new[] { "現有庫存 總評估額", "当前库存 总估值", "Inventory Value" }},

    {"今月仕入合計", new[] { "本月進貨合計", "本月进货合计", "Monthly Purchases" }},

    {"選択商品を仕入登録へ", new[] { "將所選商品帶入進貨", "将所选商品带入进货", "Restock Selected" }},

    {"発注メモ印刷 (レシート)", new[] { "列印叫貨單 (收據機)", "打印补货单 (小票机)", "Print Order Slip" }},

    {"発注リストExcel出力", new[] { "匯出叫貨清單Excel", "导出补货清单Excel", "Export Order Excel" }},

    {"在庫一覧Excel出力", new[] { "匯出庫存清單Excel", "导出库存清单Excel", "Export Stock Excel" }},

    {"バーコード仕入れ登録（入庫）", new[] { "條碼進貨登錄（入庫）", "条码进货登记（入库）", "Barcode Purchase Entry" }},

    {"バーコード読取", new[] { "條碼掃描", "条码扫描", "Scan Barcode" }},

    {"対象商品", new[] { "對象商品", "目标商品", "Target Item" }},

    {"仕入日", new[] { "進貨日", "进货日期", "Purchase Date" }},

    {"入荷数量", new[] { "進貨數量", "入库数量", "Qty" }},

    {"仕入単価", new[] { "進貨單價", "进货单价", "Unit Cost" }},

    {"仕入合計", new[] { "進貨合計", "进货合计", "Total Cost" }},

    {"仕入先", new[] { "供應商", "供应商", "Supplier" }},

    {"仕入れを登録（在庫に加算）", new[] { "登錄進貨（加入庫存）", "登记进货（增加库存）", "Record Purchase (+Stock)" }},

    {"最近の仕入れ履歴", new[] { "近期進貨紀錄", "最近进货记录", "Recent Purchases" }},

    {"棚卸スキャン", new[] { "盤點掃描", "盘点扫描", "Count Scan" }},

    {"読取", new[] { "讀取", "读取", "Scan" }},

    {"連続スキャンモード（ピッで実棚 +1）", new[] { "連續掃描模式（掃描自動實盤 +1）", "连续扫描模式（扫描自动实盘 +1）", "Auto +1 Continuous Scan Mode" }},

    {"管理対象を読込(帳簿値)", new[] { "載入管理商品(帳面數)", "载入管理商品(账面数)", "Load Book Stock" }},

    {"0本から棚卸開始", new[] { "從0開始全數盤點", "从0开始全盘点", "Start Count at 0" }},

    {"棚卸を確定反映", new[] { "確認套用盤點結果", "确认应用盘点结果", "Commit Stocktake" }},

    {"在庫管理対象のみ", new[] { "僅顯示庫存管理商品", "仅显示库存管理商品", "Tracked Only" }},

    {"この商品を在庫管理・閾値アラートの対象にする", new[] { "啟用此商品的庫存管理與低庫存提醒", "启用此商品的库存管理与低库存预警", "Track stock / enable low-stock alerts" }},

    {"JANコード", new[] { "JAN條碼", "JAN条码", "JAN Barcode" }},

    {"現在庫数", new[] { "目前庫存", "当前库存", "Current Stock" }},

    {"現在庫", new[] { "現庫存", "当前库存", "Stock" }},

    {"発注閾値", new[] { "叫貨閾值", "补货阈值", "Alert Threshold" }},

    {"閾値", new[] { "閾值", "阈值", "Min" }},

    {"標準在庫数", new[] { "標準庫存", "标准库存", "Target Stock" }},

    {"推奨発注数", new[] { "建議叫貨數", "建议补货数", "Order Qty" }},

    {"概算仕入額", new[] { "預估進貨額", "预估进货额", "Est. Cost" }},

    {"在庫・閾値設定を保存", new[] { "儲存庫存與閾值設定", "保存库存与阈值设置", "Save Stock Settings" }},

    {"仕入れ履歴", new[] { "進貨紀錄", "进货记录", "Purchase History" }},

    {"入出庫・棚卸履歴", new[] { "異動・盤點紀錄", "出入库・盘点记录", "Stock Movements" }},

    {"要発注リスト確認", new[] { "查看待叫貨清單", "查看需补货清单", "View Restock List" }},

    {"未登録バーコードの紐付け", new[] { "綁定未登錄條碼", "绑定未登记条码", "Link Unknown Barcode" }},

    {"この商品に紐付ける", new[] { "綁定至此商品", "绑定到此商品", "Link to Selected Item" }},

    {"欠品", new[] { "缺貨", "缺货", "Out" }},

    {"要発注", new[] { "待叫貨", "需补货", "Low" }},

    {"適正", new[] { "正常", "正常", "OK" }},

    {"管理外", new[] { "未管理", "未管理", "Off" }},

    {"帳簿在庫", new[] { "帳面庫存", "账面库存", "Book Qty" }},

    {"実棚数 (編集可)", new[] { "實盤數 (可編輯)", "实盘数 (可编辑)", "Actual (Edit)" }},

    {"差異 (実-帳)", new[] { "差異 (實-帳)", "差异 (实-账)", "Diff" }},

    {"差異金額", new[] { "差異金額", "差异金额", "Diff Cost" }},

    {"現在、発注閾値を割っている商品はありません。", new[] { "目前沒有低於叫貨閾值的商品。", "当前没有低于补货阈值的商品。", "All tracked items are above restock thresholds." }},

    {"現在、閾値割れ商品はありません。", new[] { "目前沒有低於叫貨閾值的商品。", "当前没有低于补货阈值的商品。", "No low-stock items at this time." }},

    {"在庫・閾値設定を保存しました。", new[] { "已儲存庫存與閾值設定。", "已保存库存与阈值设置。", "Stock settings saved." }},

    {"対象商品を選択してください。", new[] { "請選擇商品。", "请选择商品。", "Please select an item." }},

    {"棚卸対象の商品がありません。", new[] { "沒有可盤點的商品。", "没有可盘点的商品。", "No stocktake items." }},

    {"帳簿在庫との差異はありません。", new[] { "與帳面庫存無差異。", "与账面库存无差异。", "No differences from book stock." }},

    {"在庫管理対象", new[] { "庫存管理對象", "库存管理对象", "Track Stock" }},

    {"男女来店時 女性時間料金除外", new[] { "男女同行 免收女性計時費", "男女同行 免收女性计时费", "Mixed-Group Female Hourly Exempt" }},

    {"OFF（全員に時間料金を適用）", new[] { "OFF（全員計算計時費）", "OFF（全员计算计时费）", "OFF (Charge All Guests)" }},

    {"ON（男女混合時は女性を除外）", new[] { "ON（男女同行時免收女性）", "ON（男女同行时免收女性）", "ON (Exempt Female w/ Male)" }},

    {"※男女混合来店時は女性の時間料金を除外します（女性のみ来店時は全員に適用）。\r\n※席詳細の「うち女性」人数で自動計算されます（1時間制・無制限プラン対応）。", new[] { "※ 男女同行時免收女性計時費（僅女性來店時則全員計費）。\r\n※ 依座位詳情的「女性人數」自動計算（適用1小時制與不限時方案）。", "※ 男女同行时免收女性计时费（仅女性到店时全员计费）。\r\n※ 根据座位详情中的「女性人数」自动计算（适用1小时制与不限时方案）。", "* Exempts female hourly fees in mixed groups (all-female groups still billed).\r\n* Calculated from the Female count on each table (1h / Unlimited plans)." }},

    {"表示言語・レシートプリンター", new[] { "顯示語言・收據印表機", "显示语言・小票打印机", "Display Language / Receipt Printer" }},

    {"プリンター", new[] { "印表機", "打印机", "Printer" }},

    {"テスト印刷", new[] { "測試列印", "测试打印", "Test Print" }},

    {"うち女性", new[] { "女性", "女性", "Female" }},

    {"印刷するキャストを選択してください。", new[] { "請選擇要列印的公關。", "请选择要打印的公关。", "Please select a cast to print." }},

    {"CSV出力に失敗しました。", new[] { "CSV匯出失敗。", "CSV导出失败。", "CSV export failed." }},

    {"データベースを更新しました。", new[] { "資料庫已更新。", "数据库已更新。", "Database updated." }},

    {"会計の確定保存に失敗しました。\nエラーログを確認のうえ再度お試しください。", new[] { "結帳儲存失敗。\n請確認錯誤紀錄後重試。", "结账保存失败。\n请查看错误日志后重试。", "Failed to save checkout.\nCheck error log and retry." }},

    {"売掛会計の確定保存に失敗しました。\nエラーログを確認のうえ再度お試しください。", new[] { "應收帳款結帳儲存失敗。\n請確認錯誤紀錄後重試。", "应收账款结账保存失败。\n请查看错误日志后重试。", "Failed to save AR checkout.\nCheck error log and retry." }},

    {"致命的なエラーが発生しました", new[] { "發生嚴重錯誤", "发生严重错误", "A fatal error occurred" }},

    {"DBバックアップ・復元", new[] { "資料庫備份・還原", "数据库备份・还原", "DB Backup / Restore" }},

    {"ライセンス認証・デモ初期化", new[] { "授權認證・展示機重置", "授权认证・演示机重置", "License / Demo Reset" }},

    {"キャンペーン・クーポン", new[] { "活動・折扣優惠券", "活动・折扣优惠券", "Campaigns / Coupons" }},

    {"JAN辞書検索", new[] { "JAN字典搜尋", "JAN词典搜索", "JAN Catalog" }},

    {"名刺・免許証読込", new[] { "名片・駕照讀取", "名片・驾照读取", "Scan Card / ID" }},

    {"領収書・経費管理", new[] { "收據・費用管理", "收据・费用管理", "Receipts / Expenses" }},

    {"DB自動バックアップ中", new[] { "資料庫自動備份中", "数据库自动备份中", "Backing up DB..." }},

    // 伝票パネル・日次締め・会計履歴・未収金・予約・アップデート・オーナー連携画面
    {"担当", new[] { "負責", "负责", "Staff" }},

    {"金額", new[] { "金額", "金额", "Amount" }},

    {"■ 席", new[] { "■ 座位", "■ 座位", "■ Seat" }},

    {"■ 人数", new[] { "■ 人數", "■ 人数", "■ Guests" }},

    {"女性", new[] { "女性", "女性", "Female" }},

    {"■ 来店", new[] { "■ 到店", "■ 到店", "■ Arrival" }},

    {"■ お客様", new[] { "■ 顧客", "■ 顾客", "■ Guest" }},

    {"お客様選択", new[] { "選擇顧客", "选择顾客", "Select Guest" }},

    {"■ 指名", new[] { "■ 指名", "■ 点名", "■ Cast" }},

    {"指名選択", new[] { "選擇指名", "选择点名", "Select Cast" }},

    {"打刻", new[] { "開單", "开单", "Check In" }},

    {"注文", new[] { "點單", "点单", "Order" }},

    {"見積", new[] { "估價", "估价", "Estimate" }},

    {"会計", new[] { "結帳", "结账", "Checkout" }},

    {"このクーポンは適用済みです。", new[] { "此優惠券已套用。", "此优惠券已使用。", "This coupon is already applied." }},

    {"営業が開始されていません。", new[] { "尚未開始營業。", "尚未开始营业。", "Business has not been opened." }},

    {"席を選択してください。", new[] { "請選擇座位。", "请选择座位。", "Please select a seat." }},

    {"指名キャスト選択", new[] { "選擇指名公關", "选择点名公关", "Select Requested Cast" }},

    {"締め処理の確認", new[] { "日結確認", "日结确认", "Confirm Day-End Close" }},

    {"カード等売上", new[] { "刷卡等營業額", "刷卡等营业额", "Card etc. Sales" }},

    {"売上合計", new[] { "營業額合計", "营业额合计", "Total Sales" }},

    {"削除伝票", new[] { "已刪除帳單", "已删除账单", "Deleted Slips" }},

    {"オーナーへのメモ（日報に記載されます）", new[] { "給老闆的備註（記載於日報）", "给老板的备注（记入日报）", "Memo to Owner (shown in daily report)" }},

    {"締める", new[] { "日結", "日结", "Close Day" }},

    {"伝票No", new[] { "帳單編號", "账单编号", "Slip No." }},

    {"来店", new[] { "到店", "到店", "Arrival" }},

    {"席", new[] { "座位", "座位", "Seat" }},

    {"お客様", new[] { "顧客", "顾客", "Guest" }},

    {"支払", new[] { "付款", "付款", "Payment" }},

    {"電話", new[] { "電話", "电话", "Phone" }},

    {"会計履歴（過去の伝票・領収書の確認と再発行）", new[] { "結帳紀錄（查看及補發過去的帳單・收據）", "结账记录（查看及补打过去的账单・收据）", "Checkout History (view and reprint past slips / receipts)" }},

    {"お買上票再発行", new[] { "補發購買單", "补打购买单", "Reprint Slip" }},

    {"領収書再発行", new[] { "補發收據", "补打收据", "Reprint Receipt" }},

    {"未収金（掛売・未精算伝票の入金消込）", new[] { "應收帳（賒帳・未結帳單的收款沖銷）", "应收账（赊账・未结账单的收款核销）", "Unpaid (record payment of credit / unsettled slips)" }},

    {"支払方法", new[] { "付款方式", "付款方式", "Payment Method" }},

    {"入金消込", new[] { "收款沖銷", "收款核销", "Record Payment" }},

    {"入金を登録しました。\n領収書は会計履歴から発行できます。", new[] { "已登記收款。\n收據可從結帳紀錄開立。", "已登记收款。\n收据可从结账记录开具。", "Payment recorded.\nReceipts can be issued from History." }},

    {"未収金の伝票には領収書を発行できません。\n入金消込の後に再発行してください。", new[] { "未收帳單無法開立收據。\n請於收款沖銷後再補發。", "未收账单无法开具收据。\n请在收款核销后再补打。", "No receipt can be issued for an unpaid slip.\nReissue it after recording the payment." }},

    {"売上票の出力中にエラーが発生しました。", new[] { "列印營業單時發生錯誤。", "打印销售单时发生错误。", "An error occurred while printing the sales slip." }},

    {"開店処理中にエラーが発生しました。", new[] { "開店處理時發生錯誤。", "开店处理时发生错误。", "An error occurred while opening the day." }},

    {"出勤データの読み込みに失敗しました。表示される日数・時間は正しくない可能性があります。", new[] { "出勤資料讀取失敗。顯示的天數與時數可能不正確。", "考勤数据读取失败。显示的天数与时数可能不正确。", "Failed to load attendance data. The days and hours shown may be wrong." }},

    {"同じ種別に同じ単価のキャスト料金が既に登録されています。", new[] { "同一類別已登錄相同單價的公關費用。", "同一类别已登记相同单价的公关费用。", "A cast fee with the same type and price already exists." }},

    {"同じプラン・単価の時間料金が既に登録されているため、復元できません。", new[] { "已登錄相同方案與單價的計時方案，無法復原。", "已登记相同方案与单价的计时方案，无法恢复。", "A time plan with the same plan and price already exists, so it cannot be restored." }},

    {"決定", new[] { "確定", "确定", "OK" }},

    {"担当キャストを選択してください。", new[] { "請選擇負責公關。", "请选择负责公关。", "Please select a cast member." }},

    {"■ 商品名", new[] { "■ 商品名稱", "■ 商品名称", "■ Item Name" }},

    {"■ 金額", new[] { "■ 金額", "■ 金额", "■ Amount" }},

    {"予約変更", new[] { "變更預約", "变更预约", "Change Booking" }},

    {"お客様名を入力してください。", new[] { "請輸入顧客姓名。", "请输入顾客姓名。", "Please enter the guest name." }},

    {"開始時刻を「19:00」の形式で入力してください。", new[] { "請以「19:00」格式輸入開始時間。", "请以「19:00」格式输入开始时间。", "Enter the start time as \"19:00\"." }},

    {"終了時刻を「21:00」の形式で入力してください。", new[] { "請以「21:00」格式輸入結束時間。", "请以「21:00」格式输入结束时间。", "Enter the end time as \"21:00\"." }},

    {"終了時刻", new[] { "結束時間", "结束时间", "End Time" }},

    {"貸切", new[] { "包場", "包场", "Private" }},

    {"キャスト選択", new[] { "選擇公關", "选择公关", "Select Cast" }},

    {"ObtaFen.Net アップデート", new[] { "ObtaFen.Net 更新", "ObtaFen.Net 更新", "ObtaFen.Net Update" }},

    {"⬆ アプリのアップデート", new[] { "⬆ 應用程式更新", "⬆ 应用程序更新", "⬆ App Update" }},

    {"更新は閉店（CLOSE）後に行ってください。インストール前にDBの安全バックアップを自動作成します。", new[] { "請於打烊（CLOSE）後更新。安裝前會自動建立資料庫安全備份。", "请在打烊（CLOSE）后更新。安装前会自动创建数据库安全备份。", "Update after closing (CLOSE). A safety DB backup is made before installing." }},

    {"1. 現在のバージョン・配信設定", new[] { "1. 目前版本・發布設定", "1. 当前版本・发布设置", "1. Current Version / Update Source" }},

    {"配信URL（latest.json）", new[] { "發布URL（latest.json）", "发布URL（latest.json）", "Update URL (latest.json)" }},

    {"起動時に新しいバージョンを自動で確認する", new[] { "啟動時自動檢查新版本", "启动时自动检查新版本", "Check for new versions at startup" }},

    {"配信設定を保存", new[] { "儲存發布設定", "保存发布设置", "Save Update Settings" }},

    {"2. 更新の確認・インストール", new[] { "2. 檢查更新・安裝", "2. 检查更新・安装", "2. Check / Install Update" }},

    {"更新を確認", new[] { "檢查更新", "检查更新", "Check for Update" }},

    {"「更新を確認」を押すと配信サーバーへ最新バージョンを照会します。", new[] { "按下「檢查更新」即向發布伺服器查詢最新版本。", "点击「检查更新」即向发布服务器查询最新版本。", "Press \"Check for Update\" to ask the server for the latest version." }},

    {"ダウンロードしてインストール", new[] { "下載並安裝", "下载并安装", "Download and Install" }},

    {"USB等のインストーラーから手動更新", new[] { "從USB等安裝程式手動更新", "从USB等安装程序手动更新", "Update from Installer (USB etc.)" }},

    {"アップデートの配信設定を保存しました。", new[] { "已儲存更新發布設定。", "已保存更新发布设置。", "Update settings saved." }},

    {"配信サーバーへ照会しています...", new[] { "正在查詢發布伺服器...", "正在查询发布服务器...", "Contacting update server..." }},

    {"インストーラーをダウンロードしています...", new[] { "正在下載安裝程式...", "正在下载安装程序...", "Downloading installer..." }},

    {"ダウンロード失敗", new[] { "下載失敗", "下载失败", "Download failed" }},

    {"インストーラーを選択", new[] { "選擇安裝程式", "选择安装程序", "Select Installer" }},

    {"営業中（未精算の伝票があります）のため更新できません。\n閉店（CLOSE）処理の後に更新してください。", new[] { "營業中（尚有未結帳單），無法更新。\n請於打烊（CLOSE）後再更新。", "营业中（尚有未结账单），无法更新。\n请在打烊（CLOSE）后再更新。", "Cannot update while open (unsettled slips remain).\nUpdate after closing (CLOSE)." }},

    {"更新前の安全バックアップを作成しています...", new[] { "正在建立更新前的安全備份...", "正在创建更新前的安全备份...", "Making safety backup..." }},

    {"インストーラーを起動しました。アプリを終了します。\n更新完了後に自動で再起動します。", new[] { "已啟動安裝程式，應用程式即將關閉。\n更新完成後會自動重新啟動。", "已启动安装程序，应用程序即将关闭。\n更新完成后会自动重新启动。", "Installer started. The app will now exit.\nIt restarts after the update." }},

    {"オーナー連携・LINE（日報・月次パック・公式LINE配信）", new[] { "老闆連動・LINE（日報・月報包・官方LINE推播）", "老板联动・LINE（日报・月报包・官方LINE推送）", "Owner Link / LINE (Daily Report, Monthly Pack, Official LINE)" }},

    {"日報・月次PLサマリー／メール／公式LINE配信　保存先フォルダ・LINE・Slack・メールへ共有します", new[] { "日報・月度損益摘要／郵件／官方LINE推播　分享至儲存資料夾・LINE・Slack・郵件", "日报・月度损益摘要／邮件／官方LINE推送　分享到保存文件夹・LINE・Slack・邮件", "Daily report, monthly P&L / mail / official LINE - shared to folder, LINE, Slack, mail" }},

    {"✕ 閉じる", new[] { "✕ 關閉", "✕ 关闭", "✕ Close" }},

    {"連携設定", new[] { "連動設定", "联动设置", "Link Settings" }},

    {"保存先フォルダ", new[] { "儲存資料夾", "保存文件夹", "Save Folder" }},

    {"参照…", new[] { "瀏覽…", "浏览…", "Browse…" }},

    {"自動（クラウド）", new[] { "自動（雲端）", "自动（云端）", "Auto (Cloud)" }},

    {"締め（CLOSE）時に日報を自動で保存・送信する", new[] { "日結（CLOSE）時自動儲存・傳送日報", "日结（CLOSE）时自动保存・发送日报", "Save and send the daily report at CLOSE" }},

    {"LINE（オーナー通知・公式LINE配信）", new[] { "LINE（老闆通知・官方LINE推播）", "LINE（老板通知・官方LINE推送）", "LINE (Owner Notice / Official LINE)" }},

    {"日報をオーナーLINEへ送信する", new[] { "傳送日報至老闆LINE", "发送日报到老板LINE", "Send daily report to owner's LINE" }},

    {"公式LINE テキスト一斉配信を許可する", new[] { "允許官方LINE文字群發", "允许官方LINE文字群发", "Allow official LINE broadcasts" }},

    {"営業中速報", new[] { "營業中快報", "营业中快报", "Live Report" }},

    {"OFF（手動送信のみ）", new[] { "OFF（僅手動傳送）", "OFF（仅手动发送）", "OFF (manual only)" }},

    {"1時間ごとに自動送信", new[] { "每1小時自動傳送", "每1小时自动发送", "Send every hour" }},

    {"2時間ごとに自動送信", new[] { "每2小時自動傳送", "每2小时自动发送", "Send every 2 hours" }},

    {"アクセストークン", new[] { "存取權杖", "访问令牌", "Access Token" }},

    {"送信先ID", new[] { "收件者ID", "接收方ID", "Recipient ID" }},

    {"LINEテスト送信", new[] { "LINE測試傳送", "LINE测试发送", "LINE Test" }},

    {"日報をSlackへ送信する", new[] { "傳送日報至Slack", "发送日报到Slack", "Send daily report to Slack" }},

    {"Slackテスト送信", new[] { "Slack測試傳送", "Slack测试发送", "Slack Test" }},

    {"メール（SMTP）", new[] { "郵件（SMTP）", "邮件（SMTP）", "Mail (SMTP)" }},

    {"日報をメールで送信する", new[] { "以郵件傳送日報", "通过邮件发送日报", "Send daily report by mail" }},

    {"SSL/TLS を使う", new[] { "使用 SSL/TLS", "使用 SSL/TLS", "Use SSL/TLS" }},

    {"SMTPサーバー", new[] { "SMTP伺服器", "SMTP服务器", "SMTP Server" }},

    {"ポート", new[] { "連接埠", "端口", "Port" }},

    {"ユーザー", new[] { "使用者", "用户", "User" }},

    {"パスワード", new[] { "密碼", "密码", "Password" }},

    {"差出人", new[] { "寄件者", "发件人", "From" }},

    {"宛先", new[] { "收件者", "收件人", "To" }},

    {"メールテスト送信", new[] { "郵件測試傳送", "邮件测试发送", "Mail Test" }},

    {"※ 宛先は「,」「;」区切りで複数指定できます。トークン・パスワードは暗号化して保存します。\n※ テスト送信は保存前の入力内容で行います。オフライン時は送信できません。", new[] { "※ 收件者可用「,」「;」分隔指定多位。權杖・密碼會加密儲存。\n※ 測試傳送使用儲存前的輸入內容。離線時無法傳送。", "※ 收件人可用「,」「;」分隔指定多个。令牌・密码会加密保存。\n※ 测试发送使用保存前的输入内容。离线时无法发送。", "※ Separate several recipients with \",\" or \";\". Tokens and passwords are stored encrypted.\n※ Tests use the unsaved input. Nothing is sent while offline." }},

    {"設定を保存", new[] { "儲存設定", "保存设置", "Save Settings" }},

    {"オーナー連携設定を保存しました。", new[] { "已儲存老闆連動設定。", "已保存老板联动设置。", "Owner link settings saved." }},

    {"日報", new[] { "日報", "日报", "Daily Report" }},

    {"店長メモ", new[] { "店長備註", "店长备注", "Manager Memo" }},

    {"日報を作成（プレビュー）", new[] { "製作日報（預覽）", "生成日报（预览）", "Create Daily Report (Preview)" }},

    {"保存・送信", new[] { "儲存・傳送", "保存・发送", "Save / Send" }},

    {"月次パック", new[] { "月報包", "月报包", "Monthly Pack" }},

    {"作成後にzipをメールで送信する", new[] { "製作後以郵件傳送zip", "生成后通过邮件发送zip", "Mail the zip after creating" }},

    {"オーナー月次パックを作成", new[] { "製作老闆月報包", "生成老板月报包", "Create Owner Monthly Pack" }},

    {"経営サマリー・税理士提出用7シート・系列店集計・出勤簿・会計仕訳CSV（弥生/freee/MF）を1フォルダにまとめ、zipを作成します。", new[] { "將經營摘要・稅務師用7張工作表・分店彙總・出勤簿・會計分錄CSV（弥生/freee/MF）整理至1個資料夾並製作zip。", "将经营摘要・税务师用7张工作表・分店汇总・出勤簿・会计分录CSV（弥生/freee/MF）整理到1个文件夹并生成zip。", "Puts the business summary, 7 tax sheets, group totals, attendance and journal CSV (Yayoi/freee/MF) in one folder and zips it." }},

    {"公式LINE配信", new[] { "官方LINE推播", "官方LINE推送", "Official LINE" }},

    {"公式LINEの友だち全員へテキストを一斉配信します（連携設定で一斉配信を許可してください）。", new[] { "向官方LINE所有好友群發文字（請在連動設定中允許群發）。", "向官方LINE所有好友群发文字（请在联动设置中允许群发）。", "Sends a text to all official LINE friends (allow broadcasts in Link Settings)." }},

    {"下書きを作成（キャンペーン反映）", new[] { "製作草稿（套用活動）", "生成草稿（套用活动）", "Create Draft (with Campaigns)" }},

    {"公式LINEで一斉配信", new[] { "以官方LINE群發", "通过官方LINE群发", "Broadcast on Official LINE" }},

    {"対象月のデータがありません。", new[] { "該月份沒有資料。", "该月份没有数据。", "No data for this month." }},

    {"公式LINEの友だち全員へ配信します。よろしいですか？", new[] { "確定要推播給官方LINE所有好友嗎？", "确定要推送给官方LINE所有好友吗？", "Send to all official LINE friends?" }},

    {"公式LINEで一斉配信しました。", new[] { "已透過官方LINE群發。", "已通过官方LINE群发。", "Broadcast sent on official LINE." }},

};

        #endregion
    }
}
