/*
 * Plain data holders for the backup feature: settings with defaults, the outcome of a backup run
 * and of a restore run, and one listed backup file with a size label. None of them read or write
 * files themselves.
 */
using System;
using System.Collections.Generic;
using System.IO.Compression;
using System.Linq;

namespace ObtaFen.Net.Classes
{
    // ============================================================
    //  ObtaFen.Net データバックアップの設定・結果
    // ============================================================

    public sealed class BackupSettings
    {
        public bool AutoBackupOnClose { get; set; } = true;
        /// <summary>
        /// The defaults are the literal markers AUTO_MICROSD and AUTO_CLOUD, not folder paths.
        /// </summary>
        public string PrimaryDir { get; set; } = "AUTO_MICROSD";
        public string SecondaryDir { get; set; } = "AUTO_CLOUD";
        public int KeepGenerations { get; set; } = 60;
        public string LastBackupSummary { get; set; } = string.Empty;
    }

    public sealed class BackupRunResult
    {
        public bool Success { get; set; }
        public List<string> SavedPaths { get; } = new List<string>();
        public List<string> Warnings { get; } = new List<string>();
        public string ZipFileName { get; set; }
        public int BackedUpDbCount { get; set; }

        /// <summary>
        /// Reports failure whenever nothing was saved, even if Success is set, joining the warnings
        /// with " / "; otherwise it gives the database count and the number of places saved to.
        /// </summary>
        public string GetShortReport()
        {
            if (!Success || SavedPaths.Count == 0)
                return "バックアップ失敗：" + string.Join(" / ", Warnings);
            return $"保存完了（DB {BackedUpDbCount}件 → {SavedPaths.Count}箇所）";
        }
    }

    public sealed class RestoreRunResult
    {
        public bool Success { get; set; }
        public int RestoredDbCount { get; set; }
        public string RestoredShopId { get; set; }
        public string PreRestoreBackupDir { get; set; }
        public string ErrorMessage { get; set; }
    }

    public sealed class BackupFileEntry
    {
        public string FullPath { get; set; }
        public string FileName { get; set; }
        public string SourceLabel { get; set; }
        public DateTime LastWriteTime { get; set; }
        public long FileSizeBytes { get; set; }
        /// <summary>
        /// From 1048576 bytes up, the size shows in MB with one decimal; smaller sizes show whole
        /// KB rounded down but never below 1, so 500 bytes and 1536 bytes both give 1 KB.
        /// </summary>
        public string SizeText => FileSizeBytes >= 1048576L
            ? $"{FileSizeBytes / 1048576.0:F1} MB"
            : $"{Math.Max(1, FileSizeBytes / 1024)} KB";
    }
}
