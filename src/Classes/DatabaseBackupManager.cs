/*
 * Makes consistent snapshots of the SQLite files in the DB folder, zips them with a text manifest,
 * and restores such an archive back into that folder. Settings come from and go to one registry
 * key via LoadSettings and SaveSettings. CreateBackupNow runs snapshot, zip, copy to up to two
 * resolved targets (or the local fallback), rotation and summary update in that order.
 * RestoreFromBackupZip checks an archive, copies the current files aside, overwrites the DB folder
 * and adopts the archive's shop id. The two test properties redirect the DB folder or skip every
 * registry, fallback and export step.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SQLite;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Text;
using Microsoft.Win32;

namespace ObtaFen.Net.Classes
{
    /// <summary>
    /// 自動バックアップの設定と実行。
    /// - ON/保持世代数/保存先は HKCU\Software\ObtaFen\data に永続化。
    /// - 終了時の自動バックアップは RunAutoBackupOnClose() で実行。
    /// - DB 配下の .db をスナップショットして zip にまとめる（マスタと取引を分離しない方針）。
    /// - データ消失防止策の一つ：アプリ終了直前の最新スナップショットを確保する。
    /// </summary>
    public static class DatabaseBackupManager
    {
        /// <summary>
        /// Marker stored in PrimaryDir or SecondaryDir instead of a path; ResolveTargetDirectory
        /// swaps it for the first ready removable drive at backup time.
        /// </summary>
        public const string AutoMicroSdToken = "AUTO_MICROSD";
        /// <summary>
        /// Marker that ResolveTargetDirectory replaces with the detected cloud-sync folder, matched
        /// case-insensitively like the removable-drive marker.
        /// </summary>
        public const string AutoCloudToken = "AUTO_CLOUD";

        /// <summary>
        /// Folder created under the root of a removable drive or a cloud-sync folder; the detect
        /// methods only build the path, and CreateBackupNow creates it.
        /// </summary>
        public const string BackupFolderName = "ObtaFenNet_Backup";
        /// <summary>
        /// Every archive name starts with this, and the rotation and listing searches use it as
        /// their file pattern, so renamed archives drop out of both.
        /// </summary>
        public const string ZipPrefix = "ObtaFenNet_Backup_";
        /// <summary>
        /// Manifest has a .txt name, so the restore step that only gathers *.db files never treats
        /// it as a database.
        /// </summary>
        private const string ManifestEntryName = "backup_manifest.txt";
        private const string RegPath = @"Software\ObtaFen\data";

        /// <summary>
        /// When non-empty, GetDbDirectory returns this instead of the DB folder under the current
        /// directory.
        /// </summary>
        internal static string CustomDbDirectoryForTest { get; set; }
        /// <summary>
        /// When true, no registry value is read or written, the local fallback target is neither
        /// used nor scanned, and the summary save and group export are skipped.
        /// </summary>
        internal static bool DisableRegistryForTest { get; set; }

        #region 設定の読み書き

        public static BackupSettings LoadSettings()
        {
            var s = new BackupSettings();
            // In test mode the defaults of a new BackupSettings are returned unchanged.
            if (DisableRegistryForTest) return s;
            try
            {
                using (var key = Registry.CurrentUser.OpenSubKey(RegPath))
                {
                    if (key != null)
                    {
                        var autoOn = key.GetValue("BACKUP_AUTO_ON_CLOSE");
                        // Any stored value other than the string 0 turns the close-time backup on,
                        // so a DWord 1 or a string such as yes both count.
                        if (autoOn != null) s.AutoBackupOnClose = autoOn.ToString() != "0";

                        var primary = key.GetValue("BACKUP_PRIMARY_DIR")?.ToString();
                        if (primary != null) s.PrimaryDir = primary;

                        var secondary = key.GetValue("BACKUP_SECONDARY_DIR")?.ToString();
                        if (secondary != null) s.SecondaryDir = secondary;

                        var keep = key.GetValue("BACKUP_KEEP_GENERATIONS");
                        // Values outside 5 to 365 or not parsable are ignored and the default
                        // generation count stays; a stored 3 leaves the default in place.
                        if (keep != null && int.TryParse(keep.ToString(), out int k) && k >= 5 && k <= 365)
                            s.KeepGenerations = k;

                        // Missing summary becomes an empty string rather than null.
                        s.LastBackupSummary = key.GetValue("BACKUP_LAST_SUMMARY")?.ToString() ?? "";
                    }
                }
            }
            catch { }
            return s;
        }

        public static void SaveSettings(BackupSettings s)
        {
            // Null settings are ignored rather than writing defaults.
            if (s == null || DisableRegistryForTest) return;
            try
            {
                using (var key = Registry.CurrentUser.CreateSubKey(RegPath))
                {
                    if (key == null) return;
                    key.SetValue("BACKUP_AUTO_ON_CLOSE", s.AutoBackupOnClose ? 1 : 0, RegistryValueKind.DWord);
                    key.SetValue("BACKUP_PRIMARY_DIR", s.PrimaryDir ?? "", RegistryValueKind.String);
                    key.SetValue("BACKUP_SECONDARY_DIR", s.SecondaryDir ?? "", RegistryValueKind.String);
                    // Generation count is clamped before writing: 3 is saved as 5, 400 as 365, so
                    // a later load always accepts it.
                    key.SetValue("BACKUP_KEEP_GENERATIONS", Math.Max(5, Math.Min(365, s.KeepGenerations)), RegistryValueKind.DWord);
                    // An empty summary is not written, so it never clears a summary saved earlier.
                    if (!string.IsNullOrEmpty(s.LastBackupSummary))
                        key.SetValue("BACKUP_LAST_SUMMARY", s.LastBackupSummary, RegistryValueKind.String);
                }
            }
            catch { }
        }

        #endregion

        #region パス解決（microSD / クラウド自動検出）

        public static string GetDbDirectory()
        {
            if (!string.IsNullOrEmpty(CustomDbDirectoryForTest)) return CustomDbDirectoryForTest;
            // Relative to the process working directory, so the result depends on where the app
            // was started from.
            return Path.Combine(Directory.GetCurrentDirectory(), "DB");
        }

        public static string GetLocalFallbackBackupDir()
        {
            // Used only when no configured target resolves and test mode is off, both for saving
            // and for listing backups.
            return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "ObtaFen.Net", "Backup");
        }

        /// <summary>microSD（または任意のリムーバブルドライブ）直下のバックアップフォルダ</summary>
        public static string DetectRemovableDriveBackupDir()
        {
            try
            {
                foreach (DriveInfo d in DriveInfo.GetDrives())
                {
                    // Only removable drives qualify; the first one that is ready and has more than
                    // 50 MB free (52,428,800 bytes) wins, in the order GetDrives returns them.
                    if (d.DriveType != DriveType.Removable) continue;
                    if (!d.IsReady) continue;
                    if (d.AvailableFreeSpace <= 50L * 1024 * 1024) continue; // 空き容量50MB以下はスキップ
                    return Path.Combine(d.RootDirectory.FullName, BackupFolderName);
                }
            }
            catch { }
            // Empty string means no drive qualified or enumeration failed; callers treat it as not
            // detected.
            return "";
        }

        /// <summary>OneDrive等のクラウド同期フォルダ配下のバックアップフォルダ（環境変数優先・フォールバックあり）</summary>
        public static string DetectCloudSyncBackupDir()
        {
            try
            {
                // Environment variables are tried in this order and the first one naming an
                // existing folder wins, before any fixed path is tried.
                string[] envCandidates = new string[] { "OneDrive", "OneDriveConsumer", "OneDriveCommercial" };
                foreach (string env in envCandidates)
                {
                    var e = Environment.GetEnvironmentVariable(env);
                    if (!string.IsNullOrWhiteSpace(e) && Directory.Exists(e))
                        return Path.Combine(e, BackupFolderName);
                }
                string[] fallbackCandidates = new string[]
                {
                    Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), "OneDrive"),
                    @"G:\マイドライブ",
                    @"G:\My Drive",
                };
                // Fixed fallback paths are tried only when no variable matched; the first existing
                // one is used.
                foreach (string c in fallbackCandidates)
                    if (Directory.Exists(c)) return Path.Combine(c, BackupFolderName);
            }
            catch { }
            return "";
        }

        /// <summary>設定値文字列（通常パス or AUTO_MICROSD / AUTO_CLOUD）から実際のディレクトリを解決する</summary>
        public static string ResolveTargetDirectory(string configuredValue, out string label)
        {
            // Blank setting means the target is disabled; the empty return makes CreateBackupNow
            // skip it.
            if (string.IsNullOrWhiteSpace(configuredValue))
            {
                label = "無効";
                return "";
            }
            if (string.Equals(configuredValue, AutoMicroSdToken, StringComparison.OrdinalIgnoreCase))
            {
                string p = DetectRemovableDriveBackupDir();
                // Label shows the drive root of the detected path, or a not-detected note when the
                // path is empty.
                label = string.IsNullOrEmpty(p) ? "microSD/USB（未検出）" : "microSD/USB (" + Path.GetPathRoot(p) + ")";
                return p;
            }
            if (string.Equals(configuredValue, AutoCloudToken, StringComparison.OrdinalIgnoreCase))
            {
                string p = DetectCloudSyncBackupDir();
                label = string.IsNullOrEmpty(p) ? "クラウド同期（未検出）" : "OneDrive / クラウド同期";
                return p;
            }
            // Plain paths are returned trimmed, while the label keeps the value exactly as
            // configured.
            label = configuredValue;
            return configuredValue.Trim();
        }

        #endregion

        #region バックアップ実行

        /// <summary>
        /// 終了時に呼ぶ自動バックアップ実行メソッド。自動バックアップが無効なら何もせず成功を返す。
        /// </summary>
        public static BackupRunResult RunAutoBackupOnClose()
        {
            BackupSettings settings = LoadSettings();
            // A disabled close-time backup still reports success, with no saved paths and no zip
            // name, so an empty SavedPaths tells it apart from a real run.
            if (!settings.AutoBackupOnClose)
            {
                return new BackupRunResult { Success = true };
            }
            return CreateBackupNow(settings);
        }

        public static BackupRunResult CreateBackupNow(BackupSettings settings = null)
        {
            // Callers that pass settings share that object, and its LastBackupSummary is updated
            // in place on success.
            if (settings == null) settings = LoadSettings();
            var result = new BackupRunResult();

            string dbDir = GetDbDirectory();
            // Missing DB folder returns early with Success still at its initial value and one
            // warning.
            if (!Directory.Exists(dbDir))
            {
                result.Warnings.Add("DBフォルダが見つかりません: " + dbDir);
                return result;
            }

            // ShopMaster.db はマスタ。data.db/master.db等の古い系統は退避対象に含めない
            var dbFiles = Directory.GetFiles(dbDir, "*.db")
                .Where(f => !Path.GetFileName(f).Equals("master.db", StringComparison.OrdinalIgnoreCase)
                         && !Path.GetFileName(f).Equals("data.db", StringComparison.OrdinalIgnoreCase)
                         && !Path.GetFileName(f).Equals("jan_catalog.db", StringComparison.OrdinalIgnoreCase)
                         && !Path.GetFileName(f).Equals("@ShopMaster.db", StringComparison.OrdinalIgnoreCase))
                .OrderBy(f => f, StringComparer.OrdinalIgnoreCase)
                .ToList();

            // The list excludes the four older or separate file names, case-insensitively, and is
            // sorted by path so the manifest lists files in a stable order.
            if (dbFiles.Count == 0)
            {
                result.Warnings.Add("バックアップ対象のDBファイルがありません。");
                return result;
            }

            // Second-resolution timestamp makes names sort in time order, which RotateOldBackups
            // relies on; two runs in the same second share a name.
            string timestamp = DateTime.Now.ToString("yyyyMMdd_HHmmss");
            string zipName = ZipPrefix + timestamp + ".zip";
            result.ZipFileName = zipName;

            // A fresh GUID-named temp folder per run keeps concurrent runs apart; the finally
            // block removes it with the snapshots and the temporary zip.
            string tempRoot = Path.Combine(Path.GetTempPath(), "MPN_Backup_" + Guid.NewGuid().ToString("N"));
            string zipTemp = Path.Combine(tempRoot, zipName);
            Directory.CreateDirectory(tempRoot);

            try
            {
                // SQLiteの連続書き込み中でも一貫性を保つため、バックアップAPI（SQLiteConnection.BackupDatabase）でスナップにする
                string snapDir = Path.Combine(tempRoot, "snap");
                // Snapshots go to a subfolder so only they and the manifest end up in the archive,
                // not the temporary zip beside them.
                Directory.CreateDirectory(snapDir);
                var snapList = new List<string>();
                foreach (string src in dbFiles)
                {
                    string fname = Path.GetFileName(src);
                    string dest = Path.Combine(snapDir, fname);
                    // Each file is copied through the SQLite backup API, so the archive never
                    // holds a raw copy of a database being written.
                    BackupSqliteFileSafe(src, dest);
                    snapList.Add(fname);
                }

                // Shop id comes from the SHOP_ID registry value, then CommonProperties.ShopID,
                // then empty; in test mode only the property is used.
                string shopId = !DisableRegistryForTest ? (Functions.GetRegistry("SHOP_ID")?.ToString() ?? CommonProperties.ShopID ?? "") : (CommonProperties.ShopID ?? "");

                var manifest = new StringBuilder();
                manifest.AppendLine("FORMAT=MPN_BACKUP_V1");
                manifest.AppendLine("CREATED_AT=" + DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"));
                manifest.AppendLine("MACHINE=" + Environment.MachineName);
                manifest.AppendLine("SHOP_ID=" + shopId);
                manifest.AppendLine("DB_COUNT=" + snapList.Count);
                manifest.AppendLine("DB_FILES=" + string.Join(",", snapList));
                // Manifest sits in the snapshot folder, so the zip loop picks it up as an ordinary
                // entry; restore reads its SHOP_ID line back.
                File.WriteAllText(Path.Combine(snapDir, ManifestEntryName), manifest.ToString(), Encoding.UTF8);

                // zip化
                using (var fs = new FileStream(zipTemp, FileMode.Create, FileAccess.Write, FileShare.None))
                using (var za = new ZipArchive(fs, ZipArchiveMode.Create))
                {
                    // Every file in the snapshot folder becomes a top-level entry named by its
                    // file name alone, which matches how restore flattens entries.
                    foreach (string fpath in Directory.GetFiles(snapDir))
                    {
                        string fname = Path.GetFileName(fpath);
                        var entry = za.CreateEntry(fname, CompressionLevel.Optimal);
                        using (Stream es = entry.Open())
                        using (FileStream ss = File.OpenRead(fpath))
                        {
                            ss.CopyTo(es);
                        }
                    }
                }

                // Count is set before any copy, so it reflects files archived even if every target
                // later fails.
                result.BackedUpDbCount = snapList.Count;

                // 保存先（最大2箇所）
                var targets = new List<string>();
                // The single label variable is reused and its values are not used here.
                string label;
                string primaryDir = ResolveTargetDirectory(settings.PrimaryDir, out label);
                string secondaryDir = ResolveTargetDirectory(settings.SecondaryDir, out label);
                // A primary that resolves empty is dropped; only the removable-drive marker gets a
                // warning, since a blank or undetected cloud setting is silent.
                if (!string.IsNullOrWhiteSpace(primaryDir)) targets.Add(primaryDir);
                else if (string.Equals(settings.PrimaryDir, AutoMicroSdToken, StringComparison.OrdinalIgnoreCase))
                    result.Warnings.Add("microSD/USBが未挿入のため主保存先をスキップしました");

                // Secondary is added only if it differs case-insensitively from the primary, so
                // one folder is never written twice.
                if (!string.IsNullOrWhiteSpace(secondaryDir)
                    && !targets.Any(d => d.Equals(secondaryDir, StringComparison.OrdinalIgnoreCase)))
                    targets.Add(secondaryDir);

                // Local fallback is used only when both targets are empty, never alongside them.
                if (targets.Count == 0 && !DisableRegistryForTest)
                    targets.Add(GetLocalFallbackBackupDir()); // 両方未設定/未検出ならローカルに退避

                // Only a lower bound is applied here; values loaded from the registry are already
                // within 5 to 365.
                int keep = Math.Max(5, settings.KeepGenerations);

                foreach (string dir in targets)
                {
                    try
                    {
                        Directory.CreateDirectory(dir);
                        string dest = Path.Combine(dir, zipName);
                        // 同名ファイル（同一秒に2回実行等）は上書き
                        string tmp = dest + ".tmp";
                        // Copying to a .tmp name first means an interrupted copy leaves only the
                        // .tmp file, not a cut-off archive under the final name.
                        File.Copy(zipTemp, tmp, true);
                        if (File.Exists(dest)) File.Delete(dest);
                        File.Move(tmp, dest);
                        result.SavedPaths.Add(dest);

                        // Rotation runs after each successful copy and only in that folder; a
                        // failure in any target is recorded as a warning and the next target still
                        // runs.
                        RotateOldBackups(dir, keep);
                    }
                    catch (Exception ex)
                    {
                        result.Warnings.Add(dir + " への保存失敗: " + ex.Message);
                    }
                }

                // Success needs at least one saved copy. The group export below still runs when
                // nothing was saved, as long as no exception reached the outer catch.
                result.Success = result.SavedPaths.Count > 0;
                if (result.Success && !DisableRegistryForTest)
                {
                    settings.LastBackupSummary = string.Format("{0:yyyy/MM/dd HH:mm} 成功（DB {1}件 / {2}箇所）",
                        DateTime.Now, result.BackedUpDbCount, result.SavedPaths.Count);
                    SaveSettings(settings);
                }

                // 店舗グループ連携用の自動エクスポート
                if (!DisableRegistryForTest)
                    GroupSyncManager.TryAutoExportOnBackup(CommonProperties.MasterDatabase, CommonProperties.CurrentDatabase, CommonProperties.CurrentDate);
            }
            catch (Exception ex)
            {
                // Any exception while snapshotting or zipping ends the run; targets already
                // written keep their copies and stay in SavedPaths.
                result.Success = false;
                result.Warnings.Add("バックアップ処理エラー: " + ex.Message);
            }
            finally
            {
                try { if (Directory.Exists(tempRoot)) Directory.Delete(tempRoot, true); } catch { }
            }

            return result;
        }

        /// <summary>
        /// 指定した保存先にスナップショットZIPを作るだけの公開ヘルパー
        /// （保存先の解決や世代ローテーションは行わない）。
        /// </summary>
        public static bool CreateSnapshotZip(string outputZipPath, out int dbCount, out string error)
        {
            // Out values are set first so every early return leaves dbCount at 0 and error set.
            dbCount = 0;
            error = "";
            string dbDir = GetDbDirectory();
            if (!Directory.Exists(dbDir)) { error = "DBフォルダが見つかりません: " + dbDir; return false; }

            var dbFiles = Directory.GetFiles(dbDir, "*.db")
                .Where(f => !Path.GetFileName(f).Equals("master.db", StringComparison.OrdinalIgnoreCase)
                         && !Path.GetFileName(f).Equals("data.db", StringComparison.OrdinalIgnoreCase)
                         && !Path.GetFileName(f).Equals("jan_catalog.db", StringComparison.OrdinalIgnoreCase)
                         && !Path.GetFileName(f).Equals("@ShopMaster.db", StringComparison.OrdinalIgnoreCase))
                .OrderBy(f => f, StringComparer.OrdinalIgnoreCase).ToList();
            if (dbFiles.Count == 0) { error = "バックアップ対象のDBファイルがありません。"; return false; }

            // Separate GUID temp folder, removed in the finally block; only the snapshots are kept
            // here, as the zip is written straight to the output path.
            string tempDir = Path.Combine(Path.GetTempPath(), "MPN_CloudSnap_" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(tempDir);
            try
            {
                string snapDir = Path.Combine(tempDir, "snap");
                Directory.CreateDirectory(snapDir);
                var snapList = new List<string>();
                foreach (string src in dbFiles)
                {
                    string dest = Path.Combine(snapDir, Path.GetFileName(src));
                    BackupSqliteFileSafe(src, dest);
                    snapList.Add(Path.GetFileName(src));
                }
                // Same shop id order and manifest lines as CreateBackupNow, so
                // RestoreFromBackupZip accepts archives from either method.
                string shopId = !DisableRegistryForTest ? (Functions.GetRegistry("SHOP_ID")?.ToString() ?? CommonProperties.ShopID ?? "") : (CommonProperties.ShopID ?? "");
                var manifest = new StringBuilder();
                manifest.AppendLine("FORMAT=MPN_BACKUP_V1");
                manifest.AppendLine("CREATED_AT=" + DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"));
                manifest.AppendLine("MACHINE=" + Environment.MachineName);
                manifest.AppendLine("SHOP_ID=" + shopId);
                manifest.AppendLine("DB_COUNT=" + snapList.Count);
                manifest.AppendLine("DB_FILES=" + string.Join(",", snapList));
                File.WriteAllText(Path.Combine(snapDir, ManifestEntryName), manifest.ToString(), Encoding.UTF8);

                // Parent folder of the output path is created first; the output file is
                // overwritten if it already exists.
                Directory.CreateDirectory(Path.GetDirectoryName(outputZipPath));
                using (var fs = new FileStream(outputZipPath, FileMode.Create, FileAccess.Write, FileShare.None))
                using (var za = new ZipArchive(fs, ZipArchiveMode.Create))
                {
                    foreach (string fpath in Directory.GetFiles(snapDir))
                    {
                        string fname = Path.GetFileName(fpath);
                        var entry = za.CreateEntry(fname, CompressionLevel.Optimal);
                        using (Stream es = entry.Open()) using (FileStream ss = File.OpenRead(fpath)) ss.CopyTo(es);
                    }
                }
                dbCount = snapList.Count;
                return true;
            }
            catch (Exception ex) { error = ex.Message; return false; }
            finally { try { if (Directory.Exists(tempDir)) Directory.Delete(tempDir, true); } catch { } }
        }

        /// <summary>SQLite DBをバックアップAPIで安全にスナップショットコピーする（書き込み中でもデータ破損なし）</summary>
        private static void BackupSqliteFileSafe(string srcPath, string dstPath)
        {
            // Source opens read-only, so taking the snapshot never writes to the live database.
            string connSrc = "Data Source=" + srcPath + ";Version=3;Read Only=True;";
            string connDst = "Data Source=" + dstPath + ";Version=3;";
            using (var srcConn = new SQLiteConnection(connSrc))
            using (var dstConn = new SQLiteConnection(connDst))
            {
                srcConn.Open();
                dstConn.Open();
                // Page count -1 copies every page in one step, with no progress callback and no
                // retry delay.
                srcConn.BackupDatabase(dstConn, "main", "main", -1, null, 0);
            }
        }

        private static void RotateOldBackups(string dir, int keepCount)
        {
            try
            {
                // Only archives with the backup prefix are considered; name-descending order puts
                // the newest timestamp first.
                var files = Directory.GetFiles(dir, ZipPrefix + "*.zip")
                    .Select(f => new FileInfo(f))
                    .OrderByDescending(fi => fi.Name, StringComparer.OrdinalIgnoreCase)
                    .ToList();

                // Entries from index keepCount on are the oldest; with keep 5 and 7 archives, the
                // two oldest are deleted. Single failures are skipped.
                for (int i = keepCount; i < files.Count; i++)
                {
                    try { files[i].Delete(); } catch { }
                }
            }
            catch { }
        }

        #endregion

        #region 復元

        /// <summary>
        /// 利用可能なバックアップZIPの一覧を、主/副保存先・microSD・OneDrive・ローカル退避先から収集する
        /// </summary>
        public static List<BackupFileEntry> FindAvailableBackups(BackupSettings settings = null)
        {
            if (settings == null) settings = LoadSettings();
            var list = new List<BackupFileEntry>();
            // Folders already scanned are skipped, so a detected drive or cloud folder that equals
            // a configured target is listed once under the first label.
            var seenDirs = new HashSet<string>(StringComparer.OrdinalIgnoreCase);

            void Scan(string dir, string label)
            {
                // Folders that are blank or missing are skipped, and a listing failure drops only
                // that folder.
                if (string.IsNullOrWhiteSpace(dir) || !Directory.Exists(dir)) return;
                if (!seenDirs.Add(dir)) return;
                try
                {
                    foreach (string f in Directory.GetFiles(dir, ZipPrefix + "*.zip"))
                    {
                        var fi = new FileInfo(f);
                        list.Add(new BackupFileEntry { FullPath = fi.FullName, FileName = fi.Name, SourceLabel = label, LastWriteTime = fi.LastWriteTime, FileSizeBytes = fi.Length });
                    }
                }
                catch { }
            }

            string primaryLabel;
            string secondaryLabel;
            var primaryDir = ResolveTargetDirectory(settings.PrimaryDir, out primaryLabel);
            var secondaryDir = ResolveTargetDirectory(settings.SecondaryDir, out secondaryLabel);
            // Configured targets are scanned first so their labels win for shared folders;
            // detected drives and the local fallback follow.
            Scan(primaryDir, primaryLabel);
            Scan(secondaryDir, secondaryLabel);
            Scan(DetectRemovableDriveBackupDir(), "microSD/USB");
            Scan(DetectCloudSyncBackupDir(), "OneDrive/クラウド");
            if (!DisableRegistryForTest) Scan(GetLocalFallbackBackupDir(), "ローカル退避");

            // Sorted by file write time, newest first, across all sources together.
            return list.OrderByDescending(x => x.LastWriteTime).ToList();
        }

        /// <summary>
        /// バックアップZIPをDBフォルダへ復元する。実行前に「現状のDB」を必ず PreRestore_yyyyMMdd_HHmmss フォルダへ自動退避するため
        /// 「復元したらデータが消えた」リスクもバックアップで防げる。
        /// </summary>
        public static RestoreRunResult RestoreFromBackupZip(string zipPath)
        {
            var result = new RestoreRunResult();
            // Blank or missing path fails before any folder is created.
            if (string.IsNullOrWhiteSpace(zipPath) || !File.Exists(zipPath))
            {
                result.ErrorMessage = "指定されたバックアップファイルが見つかりません。";
                return result;
            }

            string dbDir = GetDbDirectory();
            // DB folder is created if absent, so restoring into an empty install works.
            Directory.CreateDirectory(dbDir);
            string tempDir = Path.Combine(Path.GetTempPath(), "MPN_Restore_" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(tempDir);
            try
            {
                // zipから取り出す
                using (var fs = File.OpenRead(zipPath))
                using (var za = new ZipArchive(fs, ZipArchiveMode.Read))
                {
                    foreach (ZipArchiveEntry e in za.Entries)
                    {
                        // Directory entries have an empty Name and are skipped; every file is
                        // flattened to its name, so same-named entries in different folders
                        // overwrite each other.
                        if (string.IsNullOrEmpty(e.Name)) continue;
                        string fname = Path.GetFileName(e.Name);
                        string outPath = Path.Combine(tempDir, fname);
                        using (Stream es = e.Open())
                        using (FileStream fsOut = File.Create(outPath))
                            es.CopyTo(fsOut);
                    }
                }

                // ShopMaster.db が無い/壊れた zip は適用しない（安全）
                var srcDb = Directory.GetFiles(tempDir, "*.db");
                // Archives without ShopMaster.db are rejected before anything in the DB folder is
                // touched.
                if (!srcDb.Any(f => Path.GetFileName(f).Equals("ShopMaster.db", StringComparison.OrdinalIgnoreCase)))
                {
                    result.ErrorMessage = "バックアップZIP内に ShopMaster.db が含まれていません（不正なファイルです）。";
                    return result;
                }
                foreach (var f in srcDb)
                {
                    // Every extracted .db must pass the header check; one bad file rejects the
                    // whole archive, again before any change.
                    if (!HasValidSqliteHeader(f))
                    {
                        result.ErrorMessage = "バックアップ内のDBファイルが破損しています: " + Path.GetFileName(f);
                        return result;
                    }
                }

                // 現状のDBを必ず安全側に退避してから差し替える
                string safetyDir = Path.Combine(dbDir, "PreRestore_" + DateTime.Now.ToString("yyyyMMdd_HHmmss"));
                // Current files are copied, not moved, into a timestamped folder inside the DB
                // folder; an empty DB folder creates no such folder and PreRestoreBackupDir stays
                // unset.
                var currentDb = Directory.GetFiles(dbDir, "*.db")
                    .Where(f => !Path.GetFileName(f).Equals("master.db", StringComparison.OrdinalIgnoreCase)
                             && !Path.GetFileName(f).Equals("data.db", StringComparison.OrdinalIgnoreCase)
                             && !Path.GetFileName(f).Equals("jan_catalog.db", StringComparison.OrdinalIgnoreCase))
                    .ToArray();
                if (currentDb.Length > 0)
                {
                    Directory.CreateDirectory(safetyDir);
                    foreach (var f in currentDb)
                        File.Copy(f, Path.Combine(safetyDir, Path.GetFileName(f)), true);
                    result.PreRestoreBackupDir = safetyDir;
                }

                // ロック中の可能性に備えて接続プールを解放する
                SQLiteConnection.ClearAllPools();
                // Clearing pools and running finalizers releases file handles still held by pooled
                // or undisposed connections, so the overwrites below can open the files.
                System.GC.Collect();
                System.GC.WaitForPendingFinalizers();

                int restored = 0;
                // Archive files overwrite same-named files; DB files missing from the archive are
                // left as they are.
                foreach (string src in srcDb)
                {
                    string dbFileName = Path.GetFileName(src);
                    if (dbFileName.Equals("master.db", StringComparison.OrdinalIgnoreCase) ||
                        dbFileName.Equals("data.db", StringComparison.OrdinalIgnoreCase) ||
                        dbFileName.Equals("jan_catalog.db", StringComparison.OrdinalIgnoreCase))
                        continue; // 古い系統は復元しない
                    File.Copy(src, Path.Combine(dbDir, dbFileName), true);
                    restored++;
                }

                // SHOP_ID をバックアップ側の値に合わせる（レジストリとCommonPropertiesの両方、テスト時はCommonProperties.ShopIDのみ）
                string manifestText = Path.Combine(tempDir, ManifestEntryName);
                // Without a manifest, the current shop id is kept and RestoredShopId stays unset.
                if (File.Exists(manifestText))
                {
                    foreach (var line in File.ReadAllLines(manifestText, Encoding.UTF8))
                    {
                        if (line.StartsWith("SHOP_ID=", StringComparison.OrdinalIgnoreCase))
                        {
                            string shopIdFromBackup = line.Substring("SHOP_ID=".Length).Trim();
                            // An empty SHOP_ID line leaves the current id; if several lines match,
                            // the last non-empty one wins.
                            if (!string.IsNullOrEmpty(shopIdFromBackup))
                            {
                                result.RestoredShopId = shopIdFromBackup;
                                CommonProperties.ShopID = shopIdFromBackup;
                                if (!DisableRegistryForTest)
                                    Functions.SetRegistry("SHOP_ID", shopIdFromBackup);
                            }
                        }
                    }
                }

                result.RestoredDbCount = restored;
                result.Success = true;
            }
            catch (Exception ex)
            {
                // Failure after the copy step has begun can leave the DB folder partly replaced;
                // the PreRestore folder still holds the earlier files.
                result.Success = false;
                result.ErrorMessage = "復元処理中にエラーが発生しました: " + ex.Message;
            }
            finally
            {
                try { if (Directory.Exists(tempDir)) Directory.Delete(tempDir, true); } catch { }
            }

            return result;
        }

        private static bool HasValidSqliteHeader(string path)
        {
            try
            {
                byte[] buffer = new byte[16];
                using (var fs = File.OpenRead(path))
                {
                    // Files shorter than 16 bytes fail the check outright.
                    if (fs.Read(buffer, 0, 16) < 16) return false;
                }
                // Only the first 15 bytes are compared, against the text that opens the SQLite
                // file format header; any read error counts as invalid.
                return Encoding.ASCII.GetString(buffer, 0, 15) == "SQLite format 3";
            }
            catch { return false; }
        }

        #endregion
    }
}
