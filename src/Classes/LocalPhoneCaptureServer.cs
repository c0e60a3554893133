/*
 * Runs a small HTTP server on the local network so a phone can open a capture page and upload one
 * JPEG to the till. Start binds the first free port in a fixed range and starts AcceptLoopAsync,
 * which hands each connection to HandleClientAsync. That method reads the request head and answers
 * GET /c/token with the page from BuildMobileCaptureHtml. For POST /u/token it reads the body and
 * raises ImageReceived. The random token from the constructor is part of both paths and of the
 * page's script, so every other path gets 404, and Dispose cancels the shared token source and
 * stops the listener, which ends the accept loop.
 */
using System;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace ObtaFen.Net.Classes
{
	/// <summary>
	/// スマートOCR用「カメラ単独モード」のローカルHTTPサーバー。
	/// 同一Wi-Fi/LAN内のスマホで撮影→POSへ送信する。
	///
	/// 重要：
	/// ・LANに公開するのは /c/TOKEN と /u/TOKEN の2つだけ。
	/// ・受け取る画像はJPEG 1枚のみ（最大約12MB）。
	/// </summary>
	public sealed class LocalPhoneCaptureServer : System.IDisposable
	{
		/// <summary>
		/// Set only by a successful Start and nulled by Dispose; the accept loop stops once it
		/// becomes null.
		/// </summary>
		private TcpListener _listener;
		/// <summary>
		/// Created in Start; Dispose cancels it, which tells the accept loop that the next accept
		/// failure means shutdown rather than a passing error.
		/// </summary>
		private CancellationTokenSource _cts;
		/// <summary>
		/// The first 12 hex digits of a hyphen-free GUID, fixed for the object's lifetime; a
		/// request path must end with exactly this string to be served.
		/// </summary>
		private readonly string _token;
		private readonly SmartOcrMode _mode;
		/// <summary>
		/// Used only as the host part of CaptureUrl; the listener itself binds every interface.
		/// </summary>
		private readonly string _localIp;

		public int Port { get; private set; }
		/// <summary>
		/// Stays null until Start succeeds, then combines the given IP, the chosen port and the
		/// token.
		/// </summary>
		public string CaptureUrl { get; private set; }
		public bool IsRunning { get; private set; }

		/// <summary>スマホから画像を受け取ったときに発火（画像のバイト列）</summary>
		public event Action<byte[]> ImageReceived;

		public LocalPhoneCaptureServer(string localIp, SmartOcrMode mode)
		{
			_localIp = localIp;
			_mode = mode;
			_token = Guid.NewGuid().ToString("N").Substring(0, 12);
		}

		/// <summary>ポート 18450-18470 のうち空いているポートで待受を開始する。</summary>
		public bool Start()
		{
			// Tries the 21 ports 18450 through 18470 in order; a port already in use makes
			// listener.Start throw, and the loop moves on to the next one.
			for (int port = 18450; port <= 18470; port++)
			{
				try
				{
					var listener = new TcpListener(System.Net.IPAddress.Any, port);
					listener.Start();

					_listener = listener;
					Port = port;
					CaptureUrl = string.Format("http://{0}:{1}/c/{2}", _localIp, Port, _token);
					IsRunning = true;
					_cts = new CancellationTokenSource();

					// The accept loop runs on a thread-pool thread, so Start returns at once and
					// ImageReceived is later raised off the calling thread.
					Task.Run(() => AcceptLoopAsync(_cts.Token));
					return true;
				}
				catch
				{
					continue;
				}
			}

			// Reached only when no port in the range could be bound; no field has been changed in
			// that case.
			return false;
		}

		private async Task AcceptLoopAsync(CancellationToken ct)
		{
			while (!ct.IsCancellationRequested && _listener != null)
			{
				System.Net.Sockets.TcpClient client;
				try
				{
					client = await _listener.AcceptTcpClientAsync();
				}
				catch
				{
					// Stopping the listener in Dispose makes the pending accept throw. With the
					// token cancelled this ends the loop; otherwise the failure is ignored and
					// accepting continues.
					if (ct.IsCancellationRequested) break;
					continue;
				}

				// Copied into a fresh local so that each task's lambda captures its own client.
				System.Net.Sockets.TcpClient c = client;
				// Not awaited, so several connections are served at once and a slow phone does not
				// hold up new accepts.
				_ = Task.Run(() => HandleClientAsync(c), ct);
			}
		}

		private async Task HandleClientAsync(System.Net.Sockets.TcpClient client)
		{
			using (client)
			{
				client.ReceiveTimeout = 15000;
				client.SendTimeout = 10000;

				using (CancellationTokenSource idle = new CancellationTokenSource())
				using (idle.Token.Register(() => client.Close()))
				using (System.Net.Sockets.NetworkStream stream = client.GetStream())
				{
					// The request line and headers must fit in 8192 bytes; body bytes that arrive
					// in the same reads also land here and are reused below.
					byte[] headerBuf = new byte[8192];
					int totalRead = 0;
					int headerEnd = -1;

					/* ヘッダー終端（\r\n\r\n）が現れるまで読む */
					while (totalRead < headerBuf.Length)
					{
						idle.CancelAfter(client.ReceiveTimeout);
						int n = await stream.ReadAsync(headerBuf, totalRead, headerBuf.Length - totalRead);
						if (n <= 0) break;
						totalRead += n;

						// Rescans the whole buffer after each read, so a terminator split across
						// two reads is still found.
						headerEnd = FindHeaderEnd(headerBuf, totalRead);
						if (headerEnd >= 0) break;
					}

					// If no blank line appears within 8192 bytes, or the client closes first, the
					// connection is closed without any response.
					if (headerEnd < 0)
					{
						return;
					}

					// headerEnd points at the first CR of the terminator, so the decoded text
					// excludes the blank line.
					string headerText = System.Text.Encoding.ASCII.GetString(headerBuf, 0, headerEnd);
					string[] lines = headerText.Split(new string[] { "\r\n" }, System.StringSplitOptions.None);
					if (lines.Length == 0) return;

					// For example, "POST /u/<token> HTTP/1.1" gives method POST and path
					// /u/<token>. The path is later compared exactly, so a query string or a
					// trailing slash leads to 404.
					string[] reqParts = lines[0].Split(new char[] { ' ' });
					if (reqParts.Length < 2) return;

					string method = reqParts[0].ToUpperInvariant();
					string path = reqParts[1];

					int contentLength = 0;
					foreach (string l in lines.Skip(1))
					{
						if (l.StartsWith("Content-Length:", System.StringComparison.OrdinalIgnoreCase))
						{
							// If the header repeats, the last value wins; a value that won't parse
							// leaves 0, which a POST rejects with 400.
							int.TryParse(l.Substring("Content-Length:".Length).Trim(), out contentLength);
						}
					}

					/* ① カメラページ配信 GET /c/TOKEN */
					if (method == "GET" && path == "/c/" + _token)
					{
						byte[] html = System.Text.Encoding.UTF8.GetBytes(BuildMobileCaptureHtml());
						await WriteResponseAsync(stream, "200 OK", "text/html; charset=utf-8", html);
						return;
					}

					/* ② 画像受信 POST /u/TOKEN（生のJPEGバイト列） */
					if (method == "POST" && path == "/u/" + _token)
					{
						// Accepts 1 to 12,582,912 bytes (12 MiB); a missing Content-Length counts
						// as 0 and is refused before any buffer is allocated.
						if (contentLength <= 0 || contentLength > 12 * 1024 * 1024)
						{
							await WriteResponseAsync(stream, "400 Bad Request", "text/plain; charset=utf-8",
								System.Text.Encoding.UTF8.GetBytes("Invalid image size"));
							return;
						}

						byte[] body = new byte[contentLength];

						/* ヘッダーと一緒に読み込まれていた残り分 */
						int headerBytes = (headerEnd + 4);
						// Counts body bytes that were already read along with the header. For
						// example, headerEnd 200 and totalRead 1024 give headerBytes 204 and
						// preBody 820, which are copied to the start of body.
						int preBody = totalRead - headerBytes;
						if (preBody > 0)
						{
							System.Buffer.BlockCopy(headerBuf, headerBytes, body, 0, System.Math.Min(preBody, contentLength));
						}

						int pos = System.Math.Min(contentLength, System.Math.Max(0, preBody));
						// Reads the rest of the body; if the connection closes early, pos stays
						// short and the request drops through to the 404 response.
						while (pos < contentLength)
						{
							idle.CancelAfter(client.ReceiveTimeout);
							int n = await stream.ReadAsync(body, pos, contentLength - pos);
							if (n <= 0) break;
							pos += n;
						}

						if (pos == contentLength)
						{
							// The phone gets its reply before the handlers run, so handler work
							// never delays or changes the upload result.
							await WriteResponseAsync(stream, "200 OK", "text/plain; charset=utf-8",
								System.Text.Encoding.UTF8.GetBytes("OK"));

							try
							{
								// Raised on this worker thread, not the UI thread; handler
								// exceptions are swallowed so they do not escape the connection
								// task.
								if (ImageReceived != null)
								{
									ImageReceived(body);
								}
							}
							catch { }

							return;
						}
					}

					/* それ以外は404 */
					await WriteResponseAsync(stream, "404 Not Found", "text/plain; charset=utf-8",
						System.Text.Encoding.UTF8.GetBytes("Not Found"));
				}
			}
		}

		private static int FindHeaderEnd(byte[] buf, int len)
		{
			// Stops at len - 4 so the four-byte comparison never reads past the bytes actually
			// received.
			for (int i = 0; i <= len - 4; i++)
			{
				if (buf[i] == 13 && buf[i + 1] == 10 && buf[i + 2] == 13 && buf[i + 3] == 10)
				{
					return i;
				}
			}
			return -1;
		}

		private static async Task WriteResponseAsync(System.Net.Sockets.NetworkStream stream, string status, string contentType, byte[] body)
		{
			// Connection: close matches the one-request-per-connection handling, and
			// Content-Length tells the phone where the body ends.
			string header = string.Format(
				"HTTP/1.1 {0}\r\nContent-Type: {1}\r\nContent-Length: {2}\r\nConnection: close\r\nCache-Control: no-store\r\n\r\n",
				status, contentType, body.Length);

			byte[] headerBytes = System.Text.Encoding.ASCII.GetBytes(header);
			await stream.WriteAsync(headerBytes, 0, headerBytes.Length);
			await stream.WriteAsync(body, 0, body.Length);
			await stream.FlushAsync();
		}

		/// <summary>スマホ側の撮影ページ（HTML/CSS/JS）を生成する。</summary>
		private string BuildMobileCaptureHtml()
		{
			// Card mode gets the business card and licence wording; every other mode gets the
			// receipt wording.
			string title = _mode == SmartOcrMode.Card ? "名刺・運転免許証 撮影送信" : "領収書・レシート 撮影送信";
			string guide = _mode == SmartOcrMode.Card
				? "名刺または運転免許証を明るい場所で真上から撮影し、「POSへ送信」を押してください。"
				: "領収書・レシート全体（日付・金額・T登録番号）が入るように撮影し、「POSへ送信」を押してください。";

			// The page's script scales a chosen photo so its longer side is at most 1800 px,
			// keeping the aspect ratio (4032×3024 becomes 1800×1350). It re-encodes the image as
			// JPEG at quality 0.86 and POSTs the raw bytes to /u/ plus the token. The send button
			// is disabled while sending and enabled again on error.
			return @"<!doctype html>
<html lang=""ja"">
<head>
<meta charset=""utf-8"">
<meta name=""viewport"" content=""width=device-width,initial-scale=1,maximum-scale=1"">
<title>ObtaFen.Net " + title + @"</title>
<style>
body{margin:0;font-family:-apple-system,BlinkMacSystemFont,'Hiragino Sans','Yu Gothic UI',sans-serif;background:#0f172a;color:#f8fafc;padding:20px;}
.card{max-width:460px;margin:0 auto;background:#1e293b;border-radius:18px;padding:22px;box-shadow:0 12px 30px rgba(0,0,0,.35);}
h1{font-size:20px;margin:0 0 8px;color:#fbbf24;}
p{font-size:14px;line-height:1.5;color:#cbd5e1;margin:0 0 18px;}
.btn{display:block;width:100%;box-sizing:border-box;padding:16px;border:none;border-radius:14px;font-size:17px;font-weight:700;text-align:center;cursor:pointer;margin-bottom:12px;}
.btn-cam{background:#2563eb;color:#fff;}
.btn-send{background:#16a34a;color:#fff;}
.btn-send:disabled{background:#475569;color:#94a3b8;}
#preview{display:none;width:100%;max-height:300px;object-fit:contain;border-radius:12px;margin:10px 0 16px;background:#020617;border:1px solid #334155;}
#status{font-size:15px;font-weight:700;text-align:center;min-height:24px;margin-top:8px;}
</style>
</head>
<body>
<div class=""card"">
  <h1>ObtaFen.Net</h1>
  <div style=""font-size:16px;font-weight:700;margin-bottom:8px;"">" + title + @"</div>
  <p>" + guide + @"</p>
  <label class=""btn btn-cam"">📷 カメラで撮影 / 写真を選択
    <input id=""fileInput"" type=""file"" accept=""image/*"" capture=""environment"" style=""display:none"">
  </label>
  <img id=""preview"" alt=""preview"">
  <button id=""sendBtn"" class=""btn btn-send"" disabled>POSへ送信</button>
  <div id=""status""></div>
</div>
<script>
let jpegBlob = null;
const fileInput = document.getElementById('fileInput');
const preview = document.getElementById('preview');
const sendBtn = document.getElementById('sendBtn');
const statusEl = document.getElementById('status');

fileInput.addEventListener('change', (e) => {
  const f = e.target.files && e.target.files[0];
  if (!f) return;
  statusEl.textContent = '画像を最適化しています...';
  const img = new Image();
  img.onload = () => {
    const maxDim = 1800;
    let w = img.width, h = img.height;
    if (w > maxDim || h > maxDim) {
      if (w >= h) { h = Math.round(h * maxDim / w); w = maxDim; }
      else { w = Math.round(w * maxDim / h); h = maxDim; }
    }
    const cv = document.createElement('canvas');
    cv.width = w; cv.height = h;
    cv.getContext('2d').drawImage(img, 0, 0, w, h);
    cv.toBlob((blob) => {
      jpegBlob = blob;
      preview.src = URL.createObjectURL(blob);
      preview.style.display = 'block';
      sendBtn.disabled = false;
      statusEl.textContent = '準備OK！「POSへ送信」を押してください。';
      statusEl.style.color = '#93c5fd';
    }, 'image/jpeg', 0.86);
  };
  img.src = URL.createObjectURL(f);
});

sendBtn.addEventListener('click', async () => {
  if (!jpegBlob) return;
  sendBtn.disabled = true;
  statusEl.textContent = 'POSへ送信中...';
  statusEl.style.color = '#fde047';
  try {
    const res = await fetch('/u/" + _token + @"', {
      method: 'POST',
      headers: { 'Content-Type': 'image/jpeg' },
      body: jpegBlob
    });
    if (res.ok) {
      statusEl.textContent = '✓ POSへ送信完了！POS画面をご確認ください。';
      statusEl.style.color = '#4ade80';
    } else {
      throw new Error('HTTP ' + res.status);
    }
  } catch (err) {
    statusEl.textContent = '送信エラー: ' + err.message;
    statusEl.style.color = '#f87171';
    sendBtn.disabled = false;
  }
});
</script>
</body>
</html>";
		}

		public void Dispose()
		{
			// Every field is null-checked and each step is wrapped on its own, so Dispose works
			// before Start and a failing step does not stop the rest.
			IsRunning = false;
			try
			{
				// Cancelling before stopping the listener means the accept loop's catch sees the
				// cancellation and exits instead of retrying.
				if (_cts != null) _cts.Cancel();
			}
			catch { }
			try
			{
				if (_listener != null) _listener.Stop();
			}
			catch { }
			_listener = null;
		}
	}
}
