/*
 * Stand-in for the two online JAN lookup services that JanCatalogManager asks when a code is not in
 * the local catalog: the Yahoo! Shopping item search (GET .../itemSearch?appid=&jan_code=&results=)
 * and JANCODE LOOKUP (GET /?appId=&query=&hits=&type=code). Both answer from the small product
 * table below; an unknown code gives an empty result, a missing key 401. Point the program at it
 * with the registry values JAN_YAHOO_API_URL = http://127.0.0.1:PORT/ShoppingWebService/V3/itemSearch
 * and JAN_LOOKUP_API_URL = http://127.0.0.1:PORT/ (HKCU\Software\ObtaFen\data).
 * Run: mono StubServers.exe jan=PORT
 */
using System;
using System.Collections.Specialized;
using System.Linq;
using System.Net;

namespace StubServers
{
	public sealed class JanLookupStub : StubServer
	{
		/// <summary>
		/// Products known to the stand-in: JAN, name, maker, liquor type, volume, alcohol.
		/// </summary>
		public static readonly string[][] Products =
		{
			new[] { "4900000001013", "サンプル ブレンデッドウイスキー 700ml", "サンプル酒造", "ウイスキー", "700ml", "40" },
			new[] { "4900000001020", "サンプル 芋焼酎 25度 900ml", "見本焼酎", "焼酎", "900ml", "25" },
			new[] { "4900000001037", "サンプル 純米吟醸 720ml", "試験酒蔵", "日本酒", "720ml", "15" },
			new[] { "4900000001044", "サンプル スパークリングワイン 750ml", "サンプルワイナリー", "ワイン", "750ml", "12" },
		};

		protected override void Handle(HttpListenerContext ctx)
		{
			NameValueCollection q = ctx.Request.QueryString;
			bool yahoo = ctx.Request.Url.AbsolutePath.EndsWith("/itemSearch", StringComparison.OrdinalIgnoreCase);
			string key = yahoo ? q["appid"] : q["appId"];
			string code = yahoo ? q["jan_code"] : q["query"];
			if (string.IsNullOrWhiteSpace(key))
			{
				Reply(ctx, 401, "{\"error\":\"appid required\"}");
				return;
			}
			string[] p = Products.FirstOrDefault(r => r[0] == (code ?? string.Empty).Trim());
			if (yahoo)
			{
				Reply(ctx, 200, p == null
					? "{\"totalResultsAvailable\":0,\"totalResultsReturned\":0,\"hits\":[]}"
					: "{\"totalResultsAvailable\":1,\"totalResultsReturned\":1,\"hits\":[{\"name\":\"" + JsonEscape(p[1]) +
					  "\",\"janCode\":\"" + p[0] + "\",\"brand\":{\"id\":1,\"name\":\"" + JsonEscape(p[2]) + "\"}}]}");
			}
			else
			{
				Reply(ctx, 200, p == null
					? "{\"info\":{\"count\":0},\"product\":null}"
					: "{\"info\":{\"count\":1},\"product\":{\"codeNumber\":\"" + p[0] + "\",\"codeType\":\"JAN\",\"itemName\":\"" + JsonEscape(p[1]) +
					  "\",\"makerName\":\"" + JsonEscape(p[2]) + "\",\"brandName\":\"" + JsonEscape(p[2]) + "\",\"酒類分類\":\"" + p[3] +
					  "\",\"内容量\":\"" + p[4] + "\",\"アルコール分\":\"" + p[5] + "\"}}");
			}
		}
	}
}
