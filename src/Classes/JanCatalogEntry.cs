/*
 * One product of the JAN dictionary (M_JAN_CATALOG) or of an online lookup result.
 * DetailSummary joins the non-blank detail fields for display after the product name.
 */
using System.Collections.Generic;
using System.Linq;

namespace ObtaFen.Net.Classes
{
	/// <summary>
	/// JAN辞書の1商品
	/// </summary>
	public class JanCatalogEntry
	{
		public string JanCode { get; set; } = string.Empty;
		public string CodeType { get; set; } = string.Empty;
		public string Genre { get; set; } = string.Empty;
		public string LiquorType { get; set; } = string.Empty;
		public string ItemName { get; set; } = string.Empty;
		public string MakerName { get; set; } = string.Empty;
		public string BrandName { get; set; } = string.Empty;
		public string Volume { get; set; } = string.Empty;
		public string Alcohol { get; set; } = string.Empty;
		public string Origin { get; set; } = string.Empty;
		public string WineColor { get; set; } = string.Empty;

		/// <summary>
		/// オンラインAPIから取得した場合true
		/// </summary>
		public bool FromOnlineApi { get; set; }

		/// <summary>
		/// 取得元API名（例：Yahoo!ショッピングAPI）
		/// </summary>
		public string ApiSourceName { get; set; } = string.Empty;

		/// <summary>
		/// 種別・メーカー・容量・度数・産地・色を「 / 」区切りで連結（例：ウイスキー / サントリー / 700ml / 43%）
		/// </summary>
		public string DetailSummary
		{
			get
			{
				var parts = new List<string>
				{
					string.IsNullOrWhiteSpace(Genre) ? LiquorType : Genre,
					string.IsNullOrWhiteSpace(MakerName) ? BrandName : MakerName,
					Volume, Alcohol, Origin, WineColor
				};
				return string.Join(" / ", parts.Where(p => !string.IsNullOrWhiteSpace(p)).Select(p => p.Trim()));
			}
		}
	}
}
