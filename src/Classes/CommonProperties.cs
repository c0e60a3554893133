/*
 * Holds the run-time state that every screen shares: the master and month database file names,
 * the open business day and the shop id. MasterDatabase starts as "ShopMaster.db" because the
 * language is read from the master before FormPos.Initialize sets it.
 */
namespace ObtaFen.Net.Classes
{
    public static class CommonProperties
    {
        /// <summary>マスタDBのファイル名（DBフォルダ内）</summary>
        public static string MasterDatabase { get; set; } = "ShopMaster.db";

        /// <summary>営業中の月次DBのファイル名（yyyyMM.db）</summary>
        public static string CurrentDatabase { get; set; }

        /// <summary>営業日（yyyyMMdd）</summary>
        public static string CurrentDate { get; set; }

        /// <summary>店舗ID（レジストリ SHOP_ID）</summary>
        public static string ShopID { get; set; }

        /// <summary>ネットワーク接続状態</summary>
        public static bool NetworkStateOnLine { get; set; }

        /// <summary>拡大鏡の表示状態</summary>
        public static bool IsShowMagnifyingGlass { get; set; }
    }
}
