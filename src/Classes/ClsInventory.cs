/*
 * Computes shortage flags, reorder suggestions and cost totals from each product's raw stock
 * fields. Every flag, status and order figure depends on IsLowStock, which only applies when stock
 * is managed. Negative stock and cost are clamped to zero before money is summed, and the products
 * are long. The summary class groups flagged rows, and the other classes are plain records.
 */
using System;
using System.Collections.Generic;

namespace ObtaFen.Net.Classes {
  public class InventoryItemRow {
    public int ItemId { get; set; }
    public int CategoryId { get; set; }
    public string CategoryName { get; set; }
    public string ItemName { get; set; }
    public int Price { get; set; }
    public string JanCode { get; set; }
    public int CostPrice { get; set; }
    public bool StockManageFlg { get; set; }
    public int StockQty { get; set; }
    public int MinStockQty { get; set; }
    public int TargetStockQty { get; set; }
    public string SupplierName { get; set; }

    public string InternalBarcode {
      // Both ids are clamped at zero and zero-padded around a fixed middle part, so category 5 and
      // item 42 give 005001000042.
      get { return string.Format("{0:000}001{1:000000}", Math.Max(0, CategoryId), Math.Max(0, ItemId)); }
    }

    public string DisplayBarcode {
      // A blank or whitespace JAN code falls back to the internal code.
      get { return string.IsNullOrWhiteSpace(JanCode) ? InternalBarcode : JanCode; }
    }

    public bool IsOutOfStock {
      get { return StockManageFlg && StockQty <= 0; }
    }

    public bool IsLowStock {
      // Stock equal to the minimum already counts as low.
      get { return StockManageFlg && StockQty <= MinStockQty; }
    }

    public int RecommendedOrderQty {
      get {
        if (!IsLowStock) return 0;
        // The target is used only if it exceeds the minimum, otherwise minimum plus one. Minimum
        // 5, target 0 and stock 3 give 6 - 3 = 3. Stock -2 counts as 0 and gives 6. A low row
        // always gets at least 1.
        var target = TargetStockQty > MinStockQty ? TargetStockQty : MinStockQty + 1;
        var qty = target - Math.Max(0, StockQty);
        return qty > 0 ? qty : 1;
      }
    }

    public long ValuationAmount {
      get { return (long)Math.Max(0, StockQty) * Math.Max(0, CostPrice); }
    }

    public long EstimatedOrderCost {
      get { return (long)RecommendedOrderQty * Math.Max(0, CostPrice); }
    }

    public string StatusText {
      get {
        // The order of checks means an out-of-stock row never shows the low-stock text.
        if (!StockManageFlg) return "管理外";
        if (IsOutOfStock) return "欠品";
        if (IsLowStock) return "要発注";
        return "適正";
      }
    }
  }

  public class LowStockAlertSummary {
    public int LowStockCount { get; set; }
    public int OutOfStockCount { get; set; }
    public List<InventoryItemRow> Items { get; set; } = new List<InventoryItemRow>();
  }

  public class PurchaseLogRow {
    public int Id { get; set; }
    public string PurchaseDate { get; set; }
    public int ItemId { get; set; }
    public string ItemName { get; set; }
    public string JanCode { get; set; }
    public int Qty { get; set; }
    public int UnitCost { get; set; }
    public long TotalCost { get; set; }
    public string SupplierName { get; set; }
    public string Memo { get; set; }
    public string CreatedAt { get; set; }
  }

  public class StockHistoryRow {
    public int Id { get; set; }
    public string EventTime { get; set; }
    public string EventType { get; set; }
    public int ItemId { get; set; }
    public string ItemName { get; set; }
    public int DeltaQty { get; set; }
    public int BeforeQty { get; set; }
    public int AfterQty { get; set; }
    public string RefId { get; set; }
    public string Memo { get; set; }
  }

  public class StocktakeEntry {
    public int ItemId { get; set; }
    public string CategoryName { get; set; }
    public string ItemName { get; set; }
    public string JanCode { get; set; }
    public int BookQty { get; set; }
    public int ActualQty { get; set; }
    public int CostPrice { get; set; }

    public int DiffQty {
      // 8 counted against 10 booked gives -2.
      get { return ActualQty - BookQty; }
    }

    public long DiffCost {
      get { return (long)DiffQty * Math.Max(0, CostPrice); }
    }
  }
}
