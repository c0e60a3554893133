/*
 * Runs a LAN-only HTTP/1.1 server on a raw TcpListener that serves a single-page phone app and a
 * small JSON API for adding lines to open invoices, sending seat calls and punching attendance.
 * Start binds the first free port from the configured one upward and starts an accept loop. Each
 * connection is parsed by hand, its token is matched against two daily tokens to get a role, and
 * RouteRequestAsync sends it to handlers that read and write the SQLite master database and the
 * monthly transaction databases. Token and activity state sit behind _stateLock and database
 * writes behind _dbLock. Each successful action raises an event and adds to a bounded activity log
 * that the POS screen reads.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing.Printing;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using ObtaFen.Net.Forms;
using SQLite = System.Data.SQLite;

namespace ObtaFen.Net.Classes
{
    // ========================================================================
    // MobileLinkServer  （スマホ連動・ハンディ注文 / Webスマート打刻）
    // Expect:100-continueヘッダー付きのリクエストをサーバ側で処理
    // 店内Wi-Fi の LAN 外からのアクセスは遮断（プライベート IP のみ許可）
    // ========================================================================
    public sealed class MobileLinkServer : IDisposable
    {
        /// <summary>
        /// When true, LoadSettings returns plain defaults and SaveSettings does nothing, so no HKCU
        /// key is read or written. It is static and applies to every instance. It must be set
        /// before Shared is first read, because the constructor calls LoadSettings.
        /// </summary>
        public static bool DisableRegistryForTest { get; set; } = false;
        /// <summary>
        /// Subkey under HKEY_CURRENT_USER that holds the MOBILE_LINK_* DWORD values read by
        /// LoadSettings and written by SaveSettings.
        /// </summary>
        private const string RegPath = @"Software\ObtaFen\data";
        private static readonly object _sharedLock = new object();
        /// <summary>
        /// Process-wide instance created on first use. _sharedLock makes the null check and the
        /// creation one atomic step, so concurrent first reads of Shared all get the same server.
        /// </summary>
        private static MobileLinkServer _shared;

        public static MobileLinkServer Shared
        {
            get
            {
                lock (_sharedLock)
                {
                    // The constructor reads the registry and generates tokens while the lock is
                    // held, so a second caller waits until the instance is fully built.
                    if (_shared == null) _shared = new MobileLinkServer();
                    return _shared;
                }
            }
        }

        /// <summary>
        /// _listener and _cts are set together under _stateLock by Start and cleared by Stop. The
        /// accept loop rereads _listener on every pass and exits once it is null.
        /// </summary>
        private TcpListener _listener;
        private CancellationTokenSource _cts;
        /// <summary>
        /// _stateLock guards the tokens, the running state and _recentEvents. _dbLock separately
        /// serializes the order and attendance writes, so two phones cannot interleave the
        /// read-then-write steps on the same database in this process.
        /// </summary>
        private readonly object _stateLock = new object();
        private readonly object _dbLock = new object();
        /// <summary>
        /// Newest-first activity log, capped at 60 entries by AddActivity; readers get a copy
        /// through GetRecentEvents.
        /// </summary>
        private readonly List<MobileActivityEntry> _recentEvents = new List<MobileActivityEntry>();

        public MobileLinkSettings Settings { get; private set; }
        /// <summary>
        /// Address put into HandyUrl and TimeCardUrl. Start refreshes it from DetectBestLanIp;
        /// until then it is loopback.
        /// </summary>
        public string LocalIp { get; private set; } = "127.0.0.1";
        public bool IsRunning { get; private set; }
        /// <summary>
        /// Port actually bound, which can be up to 20 above the requested one when lower ports are
        /// busy; zero until a Start succeeds.
        /// </summary>
        public int ActivePort { get; private set; }
        /// <summary>
        /// HandyToken grants ordering, seat calls and the full page. TimeCardToken yields the
        /// time-card-only page and no ordering. AuthorizeToken maps a request's token to one of
        /// these roles by exact match.
        /// </summary>
        public string HandyToken { get; private set; } = string.Empty;
        public string TimeCardToken { get; private set; } = string.Empty;
        /// <summary>
        /// Local date, as yyyyMMdd, that the tokens were issued for; EnsureTokensCurrent compares
        /// it with today to decide whether to rotate.
        /// </summary>
        public string TokenDateYmd { get; private set; } = string.Empty;
        /// <summary>
        /// Message of the last bind failure in Start; cleared at the beginning of each Start
        /// attempt.
        /// </summary>
        public string LastError { get; private set; } = string.Empty;
        /// <summary>
        /// When set, this replaces the M_INVOICE lookup in CheckShopOpen with a fixed answer.
        /// </summary>
        public bool? OverrideShopOpenForTest { get; set; }
        /// <summary>
        /// When non-blank, these replace the file names and business date that would otherwise come
        /// from CommonProperties or the clock. The time-card handlers also use OverrideTxDbForTest
        /// for yesterday's and the selected month's records.
        /// </summary>
        public string OverrideMasterDbForTest { get; set; } = string.Empty;
        public string OverrideTxDbForTest { get; set; } = string.Empty;
        public string OverrideBusinessDateForTest { get; set; } = string.Empty;

        /// <summary>
        /// All four events are raised on the connection's thread-pool thread, not the UI thread,
        /// after the handler's database work is done. Each invocation is wrapped in try/catch, so a
        /// throwing subscriber does not change the HTTP response. A subscriber that touches Windows
        /// Forms controls must marshal to the UI thread first.
        /// </summary>
        public event EventHandler<MobileOrderEventArgs> OrderReceived;
        public event EventHandler<MobileSeatCallEventArgs> SeatCallReceived;
        public event EventHandler<MobileAttendanceEventArgs> AttendancePunched;
        public event EventHandler ActivityLogged;

        /// <summary>
        /// Settings are loaded before tokens are made, so a new instance can build URLs at once.
        /// ActivePort stays zero until Start binds.
        /// </summary>
        public MobileLinkServer()
        {
            Settings = LoadSettings();
            RegenerateTokens();
        }

        // ================= 設定保存 / 読込 (レジストリ HKCU) =================
        public static MobileLinkSettings LoadSettings()
        {
            // Starts from MobileLinkSettings defaults and overrides only the values present in the
            // key. Any registry or conversion exception is swallowed, leaving the fields read so
            // far plus defaults for the rest.
            MobileLinkSettings s = new MobileLinkSettings();
            if (DisableRegistryForTest) return s;
            try
            {
                using (Microsoft.Win32.RegistryKey key = Microsoft.Win32.Registry.CurrentUser.OpenSubKey(RegPath))
                {
                    if (key == null) return s;
                    object o;
                    // Flags are stored as DWORDs, and any nonzero value means true.
                    if ((o = key.GetValue("MOBILE_LINK_AUTOSTART")) != null) s.AutoStartOnLaunch = Convert.ToInt32(o) != 0;
                    if ((o = key.GetValue("MOBILE_LINK_PORT")) != null)
                    {
                        // The port is taken only if it parses and lies in 1024–65535. Example: a
                        // stored 80 fails the lower bound and the default stays, while 18090 is
                        // taken.
                        int p; if (int.TryParse(o.ToString(), out p) && p >= 1024 && p <= 65535) s.Port = p;
                    }
                    if ((o = key.GetValue("MOBILE_LINK_AUTOPRINT")) != null) s.AutoPrintOrderSlip = Convert.ToInt32(o) != 0;
                    if ((o = key.GetValue("MOBILE_LINK_ALLOW_HANDY")) != null) s.AllowHandyOrder = Convert.ToInt32(o) != 0;
                    if ((o = key.GetValue("MOBILE_LINK_ALLOW_TIMECARD")) != null) s.AllowMobileTimeCard = Convert.ToInt32(o) != 0;
                }
            }
            catch { }
            return s;
        }

        public static void SaveSettings(MobileLinkSettings s)
        {
            // Null settings or a disabled registry make this a no-op. Exceptions, such as lacking
            // rights to the key, are swallowed and nothing is reported to the caller.
            if (s == null || DisableRegistryForTest) return;
            try
            {
                using (Microsoft.Win32.RegistryKey key = Microsoft.Win32.Registry.CurrentUser.CreateSubKey(RegPath))
                {
                    if (key == null) return;
                    key.SetValue("MOBILE_LINK_AUTOSTART", s.AutoStartOnLaunch ? 1 : 0, Microsoft.Win32.RegistryValueKind.DWord);
                    // The port is clamped before writing, so 70000 is stored as 65535 and 80 as
                    // 1024.
                    key.SetValue("MOBILE_LINK_PORT", Math.Max(1024, Math.Min(65535, s.Port)), Microsoft.Win32.RegistryValueKind.DWord);
                    key.SetValue("MOBILE_LINK_AUTOPRINT", s.AutoPrintOrderSlip ? 1 : 0, Microsoft.Win32.RegistryValueKind.DWord);
                    key.SetValue("MOBILE_LINK_ALLOW_HANDY", s.AllowHandyOrder ? 1 : 0, Microsoft.Win32.RegistryValueKind.DWord);
                    key.SetValue("MOBILE_LINK_ALLOW_TIMECARD", s.AllowMobileTimeCard ? 1 : 0, Microsoft.Win32.RegistryValueKind.DWord);
                }
            }
            catch { }
        }

        /// <summary>
        /// The settings object is replaced and saved in every case. The listener is restarted only
        /// when it is running and the port changed. Flag changes such as AllowHandyOrder apply from
        /// the next request, because RouteRequestAsync reads Settings each time.
        /// </summary>
        public void ApplySettings(MobileLinkSettings newSettings)
        {
            if (newSettings == null) return;
            bool wasRunning = IsRunning && this.Settings.Port != newSettings.Port;
            this.Settings = newSettings;
            SaveSettings(newSettings);
            if (wasRunning)
            {
                // Stop then Start rebinds using the new Settings.Port. Start may still land on a
                // higher port if the new one is busy, and the QR URLs change with it.
                Stop();
                Start();
            }
        }

        /// <summary>
        /// Issues fresh handy and time-card tokens for today, so every QR shown earlier stops
        /// working. The handy token is the first 12 hex digits of a GUID, and the time-card token
        /// is "tc" plus 10 hex digits. Hex never contains 't', so the two can never be equal.
        /// </summary>
        public void RegenerateTokens()
        {
            lock (_stateLock)
            {
                HandyToken = Guid.NewGuid().ToString("N").Substring(0, 12);
                TimeCardToken = "tc" + Guid.NewGuid().ToString("N").Substring(0, 10);
                TokenDateYmd = DateTime.Now.ToString("yyyyMMdd");
            }
        }

        /// <summary>
        /// Both URLs carry the token as the t query parameter. The page served for them sends it
        /// back in the X-Mobile-Token header as well. The mode parameter only selects the time-card
        /// layout; the role comes from which token matches.
        /// </summary>
        public string HandyUrl => $"http://{LocalIp}:{ActivePort}/?t={HandyToken}";
        public string TimeCardUrl => $"http://{LocalIp}:{ActivePort}/?t={TimeCardToken}&mode=timecard";

        public List<MobileActivityEntry> GetRecentEvents()
        {
            // Returns a snapshot copy taken under the lock, so callers can enumerate it while new
            // events are being added.
            lock (_stateLock) { return _recentEvents.ToList(); }
        }

        /// <summary>
        /// Inserts at the front and trims to 60, so the list stays newest-first. ActivityLogged is
        /// raised after the lock is released, so a subscriber calling GetRecentEvents does not
        /// re-enter while the lock is held. Exceptions thrown by subscribers are ignored.
        /// </summary>
        private void AddActivity(string kind, string message)
        {
            lock (_stateLock)
            {
                _recentEvents.Insert(0, new MobileActivityEntry { Timestamp = DateTime.Now, Kind = kind, Message = message });
                if (_recentEvents.Count > 60) _recentEvents.RemoveRange(60, _recentEvents.Count - 60);
            }
            try { ActivityLogged?.Invoke(this, EventArgs.Empty); } catch { }
        }

        public static string DetectBestLanIp()
        {
            try
            {
                NetworkCaptureStatus status = SmartOcrManager.DetectNetworkEnvironment(false);
                if (status != null && !string.IsNullOrWhiteSpace(status.LocalIpAddress))
                {
                    return status.LocalIpAddress.Trim();
                }
            }
            catch { }
            return "127.0.0.1";
        }

        // ================= サーバ起動 / 停止 =================
        public bool Start(int? explicitPort = null)
        {
            // Calling Start while the server is running returns true without rebinding. Everything
            // below runs under _stateLock, so Start and Stop cannot overlap.
            lock (_stateLock)
            {
                if (IsRunning) return true;
                LastError = string.Empty;
                LocalIp = DetectBestLanIp();
                // Rotates the time-card token here when the date has changed, so a server started
                // on a new day never shows a QR from the previous day.
                EnsureTokensCurrent();
                // An explicit port wins; otherwise the configured port is used if it is within
                // 1024–65500, else 18080. The 65500 cap keeps the scan of 20 higher ports below
                // 65535.
                int startPort = explicitPort.HasValue ? explicitPort.Value : (Settings.Port >= 1024 && Settings.Port <= 65500 ? Settings.Port : 18080);
                // Up to 21 consecutive ports are tried. Example: start 18080 with 18080–18082 busy
                // binds 18083. If all of them fail, LastError holds the last exception message and
                // Start returns false.
                for (int port = startPort; port <= startPort + 20; port++)
                {
                    try
                    {
                        // IPAddress.Any accepts connections on every interface. Limiting service
                        // to LAN peers happens per connection in HandleClientAsync.
                        TcpListener listener = new TcpListener(IPAddress.Any, port);
                        listener.Start();
                        _listener = listener;
                        ActivePort = port;
                        IsRunning = true;
                        // All state is set before the loop task starts, so its first read of
                        // _listener sees this listener. The loop captures the token, not the
                        // field, so a later Stop that nulls _cts still cancels it.
                        _cts = new CancellationTokenSource();
                        Task.Run(() => AcceptLoopAsync(_cts.Token));
                        return true;
                    }
                    catch (Exception ex)
                    {
                        LastError = ex.Message;
                    }
                }
                return false;
            }
        }

        /// <summary>
        /// Cancels the loop and stops the listener, which makes the pending AcceptTcpClientAsync
        /// throw; the loop then sees the cancellation and exits. Connections already being handled
        /// are not tracked and run to completion. A second call finds nulls and does nothing
        /// harmful.
        /// </summary>
        public void Stop()
        {
            lock (_stateLock)
            {
                IsRunning = false;
                try { _cts?.Cancel(); } catch { }
                try { _listener?.Stop(); } catch { }
                _listener = null;
                _cts = null;
            }
        }

        /// <summary>
        /// Only stops the listener, so the same instance can be started again later.
        /// </summary>
        public void Dispose() => Stop();

        /// <summary>
        /// The caller must hold _stateLock, as Start and AuthorizeToken do. On a date change only
        /// the time-card token is replaced. The handy token is kept and is made here only when
        /// empty, so a handy QR stays valid across days until RegenerateTokens runs.
        /// </summary>
        private void EnsureTokensCurrent()
        {
            string today = DateTime.Now.ToString("yyyyMMdd");
            if (TokenDateYmd != today || string.IsNullOrEmpty(HandyToken) || string.IsNullOrEmpty(TimeCardToken))
            {
                TimeCardToken = "tc" + Guid.NewGuid().ToString("N").Substring(0, 10);
                if (string.IsNullOrEmpty(HandyToken)) HandyToken = Guid.NewGuid().ToString("N").Substring(0, 12);
                TokenDateYmd = today;
            }
        }

        /// <summary>
        /// Each accepted client is handled on its own task that is not awaited, so a slow client
        /// never blocks accepting. Accept exceptions are ignored unless cancellation was requested,
        /// which keeps the loop alive after a transient socket error.
        /// </summary>
        private async Task AcceptLoopAsync(CancellationToken ct)
        {
            while (!ct.IsCancellationRequested)
            {
                TcpListener listener = _listener;
                if (listener == null) break;
                try
                {
                    TcpClient client = await listener.AcceptTcpClientAsync();
                    _ = Task.Run(() => HandleClientAsync(client), ct);
                }
                catch
                {
                    if (ct.IsCancellationRequested) break;
                }
            }
        }

        private static bool IsPrivateOrLoopback(IPAddress addr)
        {
            if (addr == null) return false;
            if (IPAddress.IsLoopback(addr)) return true;
            if (addr.IsIPv4MappedToIPv6) addr = addr.MapToIPv4();
            if (addr.AddressFamily == AddressFamily.InterNetwork)
            {
                byte[] b = addr.GetAddressBytes();
                if (b[0] == 10) return true;
                if (b[0] == 172 && b[1] >= 16 && b[1] <= 31) return true;
                if (b[0] == 192 && b[1] == 168) return true;
                if (b[0] == 169 && b[1] == 254) return true;
            }
            return false;
        }

        /// <summary>
        /// Serves exactly one request per connection, then closes it; there is no keep-alive. The
        /// steps are: refuse non-LAN peers, read up to the blank line that ends the headers, parse
        /// the request line and three headers, read the body, choose the token, then route. Any
        /// exception is logged and the connection is dropped without a response.
        /// </summary>
        private async Task HandleClientAsync(TcpClient client)
        {
            using (client)
            {
                try
                {
                    // LAN 外からの接続を遮断
                    IPEndPoint remoteEp = client.Client.RemoteEndPoint as IPEndPoint;
                    // A null endpoint is let through. A peer with a public address has its socket
                    // closed with no reply at all.
                    if (remoteEp != null && !IsPrivateOrLoopback(remoteEp.Address)) return;

                    // Timeouts are in milliseconds; they bound how long a stalled phone can hold a
                    // handler task.
                    client.ReceiveTimeout = 15000;
                    client.SendTimeout = 10000;
                    using (NetworkStream stream = client.GetStream())
                    {
                        // The headers, plus any body bytes that arrive in the same reads, must fit
                        // in 16 KB. If no CRLFCRLF shows up within that space, or the stream ends
                        // first, the request is dropped silently.
                        byte[] buf = new byte[16384];
                        int totalRead = 0;
                        int headerEnd = -1;

                        // ヘッダー受信
                        while (totalRead < buf.Length)
                        {
                            int read = await stream.ReadAsync(buf, totalRead, buf.Length - totalRead);
                            if (read <= 0) break;
                            totalRead += read;
                            // Rescans the filled part of the buffer after each read, so a
                            // terminator split across two reads is still found.
                            headerEnd = FindHeaderEnd(buf, totalRead);
                            if (headerEnd >= 0) break;
                        }

                        if (headerEnd < 0) return;

                        // headerEnd points at the first CR of the closing CRLFCRLF. The header
                        // text therefore excludes it, and body bytes begin at headerEnd + 4.
                        string headerPart = Encoding.ASCII.GetString(buf, 0, headerEnd);
                        string[] lines = headerPart.Split(new[] { "\r\n" }, StringSplitOptions.None);
                        if (lines.Length == 0) return;
                        // A request line such as "GET /api/state?t=abc HTTP/1.1" splits into
                        // method, target and version; only the first two are used.
                        string[] firstParts = lines[0].Split(' ');
                        if (firstParts.Length < 2) return;

                        string method = firstParts[0].ToUpperInvariant();
                        string fullPath = firstParts[1];
                        string path = fullPath;
                        string queryString = string.Empty;
                        // Splits at the first '?', so "/api/timecard?ym=x&staffId=3" gives path
                        // "/api/timecard" and query "ym=x&staffId=3".
                        int qPos = fullPath.IndexOf('?');
                        if (qPos >= 0)
                        {
                            path = fullPath.Substring(0, qPos);
                            queryString = fullPath.Substring(qPos + 1);
                        }

                        Dictionary<string, string> queryParams = ParseQueryString(queryString);
                        int contentLength = 0;
                        string headerToken = string.Empty;
                        bool expectContinue = false;

                        // Only Content-Length, X-Mobile-Token and Expect are recognized, with
                        // names compared case-insensitively; all other headers are ignored. A
                        // malformed Content-Length leaves contentLength at 0, so the body is
                        // skipped. Chunked bodies are not read.
                        foreach (string line in lines.Skip(1))
                        {
                            int colon = line.IndexOf(':');
                            if (colon > 0)
                            {
                                string k = line.Substring(0, colon).Trim();
                                string v = line.Substring(colon + 1).Trim();
                                if (k.Equals("Content-Length", StringComparison.OrdinalIgnoreCase)) int.TryParse(v, out contentLength);
                                else if (k.Equals("X-Mobile-Token", StringComparison.OrdinalIgnoreCase)) headerToken = v;
                                else if (k.Equals("Expect", StringComparison.OrdinalIgnoreCase) && v.IndexOf("100-continue", StringComparison.OrdinalIgnoreCase) >= 0) expectContinue = true;
                            }
                        }

                        string bodyText = string.Empty;
                        if (contentLength > 0)
                        {
                            // Bodies larger than 512 KB are refused with 413 before the buffer is
                            // allocated.
                            if (contentLength > 512 * 1024)
                            {
                                await WriteJsonAsync(stream, "413 Payload Too Large", "{\"ok\":false,\"error\":\"Request too large\"}");
                                return;
                            }
                            byte[] bodyBuf = new byte[contentLength];
                            // Bytes already read past the header terminator are the start of the
                            // body. Example: totalRead 300 and headerEnd 200 leave 96 bytes, and
                            // at most contentLength of them are copied.
                            int bodyBytesInBuf = totalRead - (headerEnd + 4);
                            if (bodyBytesInBuf > 0)
                            {
                                Buffer.BlockCopy(buf, headerEnd + 4, bodyBuf, 0, Math.Min(bodyBytesInBuf, contentLength));
                            }

                            // pos counts the body bytes already in hand and is clamped to zero.
                            int pos = Math.Min(contentLength, Math.Max(0, bodyBytesInBuf));
                            // Expect: 100-continue 対応（スマホの fetch API 対策）
                            if (expectContinue && pos < contentLength)
                            {
                                // The interim 100 Continue is sent only when the client asked for
                                // it and the body is still incomplete. A client that waits for it
                                // before sending its body is then not left hanging until the
                                // receive timeout.
                                byte[] continueResp = Encoding.ASCII.GetBytes("HTTP/1.1 100 Continue\r\n\r\n");
                                await stream.WriteAsync(continueResp, 0, continueResp.Length);
                                await stream.FlushAsync();
                            }

                            // Reads until the declared length or the end of the stream. A short
                            // body is decoded as far as it got and is not rejected.
                            while (pos < contentLength)
                            {
                                int read = await stream.ReadAsync(bodyBuf, pos, contentLength - pos);
                                if (read <= 0) break;
                                pos += read;
                            }
                            // The body is decoded as UTF-8, so Japanese text in JSON values
                            // arrives intact.
                            bodyText = Encoding.UTF8.GetString(bodyBuf, 0, pos);
                        }

                        // The X-Mobile-Token header takes precedence over the t query parameter.
                        // With neither present, the empty token fails in AuthorizeToken.
                        string token = (!string.IsNullOrEmpty(headerToken)) ? headerToken : (queryParams.TryGetValue("t", out string tVal) ? tVal : string.Empty);
                        await RouteRequestAsync(stream, method, path, queryParams, token, bodyText);
                    }
                }
                catch (Exception ex)
                {
                    AppLogger.Error("MobileLinkServer.HandleClientAsync", ex);
                }
            }
        }

        /// <summary>
        /// Returns "handy" or "timecard" for an exact, case-sensitive match, or empty otherwise.
        /// Tokens are rotated first, so the first request after midnight already fails with the
        /// previous day's time-card token.
        /// </summary>
        private string AuthorizeToken(string token)
        {
            lock (_stateLock)
            {
                EnsureTokensCurrent();
                if (string.IsNullOrEmpty(token)) return string.Empty;
                if (string.Equals(token, HandyToken, StringComparison.Ordinal)) return "handy";
                if (string.Equals(token, TimeCardToken, StringComparison.Ordinal)) return "timecard";
                return string.Empty;
            }
        }

        /// <summary>
        /// Dispatch order: favicon without any token, then authorization, then method and path
        /// pairs. An unauthorized page request gets an HTML error page a phone browser can show,
        /// while API calls get a JSON 403. Role and Settings flags are checked on every request.
        /// </summary>
        private async Task RouteRequestAsync(NetworkStream stream, string method, string path, Dictionary<string, string> query, string token, string bodyText)
        {
            // Answers the browser's automatic icon request with 204 before authorization, so it
            // cannot produce a 403 page.
            if (path == "/favicon.ico") { await WriteResponseAsync(stream, "204 No Content", "image/x-icon", new byte[0]); return; }

            string role = AuthorizeToken(token);
            if (string.IsNullOrEmpty(role))
            {
                if (path == "/" || path == "/app")
                {
                    string html = @"<!DOCTYPE html><html lang='ja'><head><meta charset='utf-8'/><meta name='viewport' content='width=device-width,initial-scale=1'/><title>認証エラー</title><style>body{font-family:sans-serif;background:#0f172a;color:#f8fafc;display:flex;align-items:center;justify-content:center;min-height:100vh;margin:0;padding:20px;}.box{max-width:400px;background:#1e293b;border:1px solid #334155;border-radius:16px;padding:24px;text-align:center;}h2{color:#f87171;margin-top:0;}</style></head><body><div class='box'><h2>QRコードの有効期限切れ・認証エラー</h2><p>POS画面の「スマホ連動（QR接続）」またはタイムカード画面の最新QRコードをもう一度読み取ってください。</p></div></body></html>";
                    await WriteResponseAsync(stream, "403 Forbidden", "text/html; charset=utf-8", Encoding.UTF8.GetBytes(html));
                }
                else
                {
                    await WriteJsonAsync(stream, "403 Forbidden", "{\"ok\":false,\"error\":\"無効または期限切れのQRトークンです。POSの最新QRを読み取り直してください。\"}");
                }
                return;
            }

            // The page is served to either role. The time-card role, or mode=timecard, produces
            // the time-card-only layout; mode can narrow a handy token's page but cannot widen a
            // time-card one.
            if (method == "GET")
            {
                if (path == "/" || path == "/app")
                {
                    string mode = query.TryGetValue("mode", out string m) ? m : string.Empty;
                    bool timecardOnly = (role == "timecard") || string.Equals(mode, "timecard", StringComparison.OrdinalIgnoreCase);
                    string html = BuildMobileSpaHtml(token, timecardOnly);
                    await WriteResponseAsync(stream, "200 OK", "text/html; charset=utf-8", Encoding.UTF8.GetBytes(html));
                    return;
                }
            }

            // /api/state is open to both roles. Seat, menu and staff lists are included only for
            // the handy role while AllowHandyOrder is on; otherwise the arrays are empty.
            if (method == "GET" && path == "/api/state")
            {
                string json = BuildStateJson(role == "handy" && Settings.AllowHandyOrder);
                await WriteJsonAsync(stream, "200 OK", json);
                return;
            }

            // Ordering requires both the handy role and AllowHandyOrder. Handler errors come back
            // as 400 with a JSON error body.
            if (method == "POST" && path == "/api/order")
            {
                if (role != "handy" || !Settings.AllowHandyOrder)
                {
                    await WriteJsonAsync(stream, "403 Forbidden", "{\"ok\":false,\"error\":\"ハンディ注文権限がありません。\"}");
                    return;
                }
                string r = HandleOrderPost(bodyText, out bool ok);
                await WriteJsonAsync(stream, ok ? "200 OK" : "400 Bad Request", r);
                return;
            }

            // Seat calls share the ordering permission; the time-card token gets 403 here.
            if (method == "POST" && path == "/api/call")
            {
                if (role != "handy" || !Settings.AllowHandyOrder)
                {
                    await WriteJsonAsync(stream, "403 Forbidden", "{\"ok\":false,\"error\":\"呼出権限がありません。\"}");
                    return;
                }
                string r = HandleSeatCallPost(bodyText, out bool ok);
                await WriteJsonAsync(stream, ok ? "200 OK" : "400 Bad Request", r);
                return;
            }

            // The time-card endpoints check only AllowMobileTimeCard, so both tokens may use them.
            if (method == "GET" && path == "/api/timecard")
            {
                if (!Settings.AllowMobileTimeCard)
                {
                    await WriteJsonAsync(stream, "403 Forbidden", "{\"ok\":false,\"error\":\"スマホ打刻は現在OFFになっています。\"}");
                    return;
                }
                // ym defaults to the current month. A missing or unparsable staffId stays 0, which
                // means no monthly table is built.
                string ym = query.TryGetValue("ym", out string y) ? y : DateTime.Now.ToString("yyyyMM");
                int selectedStaffId = 0;
                if (query.TryGetValue("staffId", out string staffStr)) int.TryParse(staffStr, out selectedStaffId);
                string json = BuildTimeCardJson(ym, selectedStaffId);
                await WriteJsonAsync(stream, "200 OK", json);
                return;
            }

            if (method == "POST" && path == "/api/timecard/punch")
            {
                if (!Settings.AllowMobileTimeCard)
                {
                    await WriteJsonAsync(stream, "403 Forbidden", "{\"ok\":false,\"error\":\"スマホ打刻は現在OFFになっています。\"}");
                    return;
                }
                string r = HandleTimeCardPunchPost(bodyText, out bool ok);
                await WriteJsonAsync(stream, ok ? "200 OK" : "400 Bad Request", r);
                return;
            }

            // Any other method and path pair, for example a POST to "/", gets a JSON 404.
            await WriteJsonAsync(stream, "404 Not Found", "{\"ok\":false,\"error\":\"Not Found\"}");
        }

        /// <summary>
        /// Resolution order: test override, then CommonProperties.MasterDatabase, then the file
        /// name ShopMaster.db.
        /// </summary>
        private string GetMasterDb()
        {
            if (!string.IsNullOrWhiteSpace(OverrideMasterDbForTest)) return OverrideMasterDbForTest;
            return !string.IsNullOrWhiteSpace(CommonProperties.MasterDatabase) ? CommonProperties.MasterDatabase : "ShopMaster.db";
        }

        /// <summary>
        /// Business date as yyyyMMdd: override, then CommonProperties.CurrentDate, then today's
        /// calendar date.
        /// </summary>
        private string GetBusinessDate()
        {
            if (!string.IsNullOrWhiteSpace(OverrideBusinessDateForTest)) return OverrideBusinessDateForTest;
            return !string.IsNullOrWhiteSpace(CommonProperties.CurrentDate) ? CommonProperties.CurrentDate : DateTime.Now.ToString("yyyyMMdd");
        }

        /// <summary>
        /// Transaction database: override, then CommonProperties.CurrentDatabase, else the month
        /// file named from the first six characters of the business date (yyyyMM.db). The month
        /// file is created if missing, so even a read of state can create a file.
        /// </summary>
        private string GetActiveTxDb()
        {
            if (!string.IsNullOrWhiteSpace(OverrideTxDbForTest)) return OverrideTxDbForTest;
            if (!string.IsNullOrWhiteSpace(CommonProperties.CurrentDatabase)) return CommonProperties.CurrentDatabase;
            string d = GetBusinessDate();
            string txFile = (d.Length >= 6 ? d.Substring(0, 6) : DateTime.Now.ToString("yyyyMM")) + ".db";
            BusinessDayHelper.EnsureTransactionDbFile(txFile);
            return txFile;
        }

        /// <summary>
        /// The shop counts as open when M_INVOICE has a row whose INVOICE_ID equals the business
        /// date and whose BILLED is 0. Any query error counts as closed, and the override skips the
        /// database entirely.
        /// </summary>
        private bool CheckShopOpen(string masterDb, string businessDate)
        {
            if (OverrideShopOpenForTest.HasValue) return OverrideShopOpenForTest.Value;
            try
            {
                return DataAccess.Exists(
                    "SELECT 1 FROM M_INVOICE WHERE INVOICE_ID = @INVOICE_ID AND BILLED = 0",
                    new List<SQLite.SQLiteParameter>
                    {
                        DataAccess.CreateParameter("@INVOICE_ID", businessDate)
                    }, masterDb);
            }
            catch { return false; }
        }

        /// <summary>
        /// Builds the /api/state JSON by hand with StringBuilder and JsonQuote. The header fields
        /// always appear. When includeHandyData is false the four arrays are written empty and the
        /// method returns early. Otherwise seats, categories, items and staff each come from their
        /// own query, and each section catches and logs its own errors without stopping the others.
        /// </summary>
        private string BuildStateJson(bool includeHandyData)
        {
            string masterDb = GetMasterDb();
            string businessDate = GetBusinessDate();
            string txDb = GetActiveTxDb();
            string shopName = GroupSyncManager.GetCurrentShopName(masterDb);
            bool isOpen = CheckShopOpen(masterDb, businessDate);

            StringBuilder sb = new StringBuilder();
            sb.Append("{\"ok\":true");
            sb.Append(",\"shopName\":").Append(JsonQuote(shopName));
            sb.Append(",\"isOpen\":").Append(isOpen ? "true" : "false");
            sb.Append(",\"businessDate\":").Append(JsonQuote(businessDate));
            sb.Append(",\"serverTime\":").Append(JsonQuote(DateTime.Now.ToString("HH:mm:ss")));
            sb.Append(",\"allowHandy\":").Append(includeHandyData ? "true" : "false");
            sb.Append(",\"allowTimeCard\":").Append(Settings.AllowMobileTimeCard ? "true" : "false");

            // The early return closes the object itself; the full path closes it after the staff
            // array.
            if (!includeHandyData)
            {
                sb.Append(",\"seats\":[],\"categories\":[],\"items\":[],\"staff\":[]}");
                return sb.ToString();
            }

            // 座席は T_INVOICE から直接取得
            sb.Append(",\"seats\":[");
            // Seats are listed only when the transaction file exists on disk. ItemMasterMigration
            // brings its schema up to date before the query runs.
            string txPath = Functions.GetDatabaseFilePath(txDb);
            if (File.Exists(txPath))
            {
                try
                {
                    ItemMasterMigration.EnsureTransactionDbMigrated(txDb);
                    // Open invoices are those not accounted, not deleted and not uncollected,
                    // ordered by INVOICE_ID. HandleOrderPost uses the same filter to accept an
                    // invoice.
                    DataTable dtInv = DataAccess.Select(
                        "SELECT INVOICE_ID, CUSTOMER_NAME, PEOPLE_COUNT, SEAT_TEXT, SEAT_SHORT_TEXT, VISIT_TIME, TOTAL_AMOUNT, IFNULL(NOMINATION_STAFF_NAME,'') AS NOM_NAME " +
                        "FROM T_INVOICE WHERE ACCOUNTED = 0 AND DELETE_FLG = 0 AND UNCOLLECTED = 0 ORDER BY INVOICE_ID", txDb);

                    for (int i = 0; i < dtInv.Rows.Count; i++)
                    {
                        if (i > 0) sb.Append(',');
                        DataRow r = dtInv.Rows[i];
                        string invId = r["INVOICE_ID"]?.ToString() ?? "";
                        string visitTime = r["VISIT_TIME"]?.ToString() ?? "";
                        // Elapsed minutes come from VISIT_TIME. The detail query that follows runs
                        // once per invoice and skips CATEGORY_ID -1 rows, which HandleOrderPost
                        // reuses as free slots.
                        int elapsedMin = CalcElapsedMinutes(visitTime);

                        // 明細取得
                        DataTable dtDet = DataAccess.Select(
                            "SELECT DETAIL_NO, ITEM_NAME, PRICE, NOW_AMOUNT, TOTAL_AMOUNT, IFNULL(CAST_STAFF_NAME,'') AS CAST_NAME " +
                            "FROM T_DETAIL WHERE INVOICE_ID = @INV AND CATEGORY_ID <> -1 AND DELETE_FLG = 0 ORDER BY DETAIL_NO",
                            new List<SQLite.SQLiteParameter> { DataAccess.CreateParameter("@INV", invId) }, txDb);

                        long totalAmt = 0;
                        // A null or non-integer TOTAL_AMOUNT becomes 0 rather than failing the
                        // whole seat list.
                        long.TryParse(r["TOTAL_AMOUNT"]?.ToString() ?? "0", out totalAmt);

                        sb.Append('{');
                        sb.Append("\"invoiceId\":").Append(JsonQuote(invId));
                        sb.Append(",\"seatText\":").Append(JsonQuote(r["SEAT_TEXT"]?.ToString() ?? ""));
                        sb.Append(",\"seatShortText\":").Append(JsonQuote(r["SEAT_SHORT_TEXT"]?.ToString() ?? ""));
                        sb.Append(",\"customerName\":").Append(JsonQuote(r["CUSTOMER_NAME"]?.ToString() ?? ""));
                        sb.Append(",\"peopleCount\":").Append(Extensions.ToInt32(r["PEOPLE_COUNT"].ToString()));
                        sb.Append(",\"visitTime\":").Append(JsonQuote(visitTime));
                        sb.Append(",\"elapsedMin\":").Append(elapsedMin);
                        sb.Append(",\"totalAmount\":").Append(totalAmt);
                        sb.Append(",\"nominationName\":").Append(JsonQuote(r["NOM_NAME"]?.ToString() ?? ""));
                        sb.Append(",\"items\":[");
                        for (int d = 0; d < dtDet.Rows.Count; d++)
                        {
                            if (d > 0) sb.Append(',');
                            DataRow dr = dtDet.Rows[d];
                            // A null quantity or total becomes 0; the page then omits the ×qty
                            // label for that line.
                            int qty = dr["NOW_AMOUNT"] == DBNull.Value ? 0 : Extensions.ToInt32(dr["NOW_AMOUNT"].ToString());
                            long tot = dr["TOTAL_AMOUNT"] == DBNull.Value ? 0 : Convert.ToInt64(dr["TOTAL_AMOUNT"]);
                            sb.Append('{');
                            sb.Append("\"name\":").Append(JsonQuote(dr["ITEM_NAME"]?.ToString() ?? ""));
                            sb.Append(",\"qty\":").Append(qty);
                            sb.Append(",\"total\":").Append(tot);
                            sb.Append(",\"castName\":").Append(JsonQuote(dr["CAST_NAME"]?.ToString() ?? ""));
                            sb.Append('}');
                        }
                        sb.Append("]}");
                    }
                }
                catch (Exception ex) { AppLogger.Error("MobileLinkServer.BuildStateJson.Seats", ex); }
            }
            sb.Append(']');

            // ハンディ用 商品マスタ
            List<Tuple<int, string>> catList = new List<Tuple<int, string>>();
            // Categories are collected in first-seen order from the item rows. Because the query
            // sorts by CATEGORY_ID, each category appears once in ascending order, and the HashSet
            // drops the repeats.
            HashSet<int> catSeen = new HashSet<int>();
            List<DataRow> itemRows = new List<DataRow>();
            try
            {
                // Only CATEGORY_ID below 90 or equal to 97 is offered. Within a category,
                // favorites come first, then lower prices, then names.
                DataTable dtItems = DataAccess.Select(
                    "SELECT CATEGORY_ID, NAME, SUB_ID, SUB_NAME, ITEM_ID, ITEM_NAME, BARCODE, PRICE, FAVORITE " +
                    "FROM V_ITEM_LIST WHERE (CATEGORY_ID < 90 OR CATEGORY_ID = 97) " +
                    "ORDER BY CATEGORY_ID, FAVORITE DESC, PRICE, ITEM_NAME", masterDb);

                foreach (DataRow dr in dtItems.Rows)
                {
                    int cid = Extensions.ToInt32(dr["CATEGORY_ID"].ToString());
                    string cname = dr["NAME"]?.ToString() ?? "";
                    if (catSeen.Add(cid)) catList.Add(Tuple.Create(cid, cname));
                    itemRows.Add(dr);
                }
            }
            catch (Exception ex) { AppLogger.Error("MobileLinkServer.BuildStateJson.Items", ex); }

            sb.Append(",\"categories\":[");
            for (int i = 0; i < catList.Count; i++)
            {
                if (i > 0) sb.Append(',');
                sb.Append("{\"id\":").Append(catList[i].Item1).Append(",\"name\":").Append(JsonQuote(catList[i].Item2)).Append('}');
            }
            sb.Append(']');

            sb.Append(",\"items\":[");
            // Each item carries categoryId, subId and itemId; the page sends these three back to
            // identify the product in an order.
            for (int i = 0; i < itemRows.Count; i++)
            {
                if (i > 0) sb.Append(',');
                var r = itemRows[i];
                sb.Append('{');
                sb.Append("\"categoryId\":").Append(Extensions.ToInt32(r["CATEGORY_ID"].ToString()));
                sb.Append(",\"subId\":").Append(Extensions.ToInt32(r["SUB_ID"].ToString()));
                sb.Append(",\"itemId\":").Append(Extensions.ToInt32(r["ITEM_ID"].ToString()));
                sb.Append(",\"name\":").Append(JsonQuote(r["ITEM_NAME"]?.ToString() ?? ""));
                sb.Append(",\"subName\":").Append(JsonQuote(r["SUB_NAME"]?.ToString() ?? ""));
                sb.Append(",\"price\":").Append(Extensions.ToInt32(r["PRICE"].ToString()));
                sb.Append(",\"favorite\":").Append(Extensions.ToInt32(r["FAVORITE"].ToString()) != 0 ? "true" : "false");
                sb.Append('}');
            }
            sb.Append(']');

            sb.Append(",\"staff\":[");
            try
            {
                // Staff feed the cast selector on the page. Query errors are swallowed and leave
                // the array empty.
                DataTable dtStaff = DataAccess.Select("SELECT ID, NAME FROM M_STAFF WHERE DELETE_FLG = 0 ORDER BY ID", masterDb);
                for (int i = 0; i < dtStaff.Rows.Count; i++)
                {
                    if (i > 0) sb.Append(',');
                    sb.Append("{\"id\":").Append(Extensions.ToInt32(dtStaff.Rows[i]["ID"].ToString()))
                      .Append(",\"name\":").Append(JsonQuote(dtStaff.Rows[i]["NAME"]?.ToString() ?? "")).Append('}');
                }
            }
            catch { }
            sb.Append("]}");
            return sb.ToString();
        }

        /// <summary>
        /// Validates an order and applies it to one open invoice. It parses invoiceId and items,
        /// confirms the file and invoice, maps staff IDs to names, and re-reads each item from
        /// V_ITEM_LIST so name and price come from the master, not the phone. It then writes all
        /// lines and the new invoice total in one transaction, logs, optionally prints and raises
        /// OrderReceived. ok turns true only after all that succeeds.
        /// </summary>
        private string HandleOrderPost(string bodyJson, out bool ok)
        {
            ok = false;
            string invoiceId = ExtractJsonString(bodyJson, "invoiceId").Trim();
            List<MobileOrderItemRequest> reqItems = ParseOrderItemsArray(bodyJson);

            // An empty invoiceId, or no item with positive category and item IDs, is rejected
            // before any database access.
            if (string.IsNullOrEmpty(invoiceId) || reqItems.Count == 0)
            {
                return "{\"ok\":false,\"error\":\"座席または注文商品が選択されていません。\"}";
            }

            string masterDb = GetMasterDb();
            string txDb = GetActiveTxDb();
            string txPath = Functions.GetDatabaseFilePath(txDb);
            if (!File.Exists(txPath)) return "{\"ok\":false,\"error\":\"売上データベースが見つかりません。\"}";

            // _dbLock serializes orders and punches in this process, so the detail-number lookups
            // and writes of two phones cannot interleave.
            lock (_dbLock)
            {
                try
                {
                    ItemMasterMigration.EnsureTransactionDbMigrated(txDb);

                    // 伝票が存在するかチェック
                    DataTable dtInv = DataAccess.Select(
                        "SELECT INVOICE_ID, CUSTOMER_NAME, SEAT_TEXT, SEAT_SHORT_TEXT FROM T_INVOICE WHERE INVOICE_ID = @INV AND ACCOUNTED = 0 AND DELETE_FLG = 0 AND UNCOLLECTED = 0",
                        new List<SQLite.SQLiteParameter> { DataAccess.CreateParameter("@INV", invoiceId) }, txDb);

                    // The invoice must still be open. A seat closed on the POS after the phone
                    // loaded its list fails here.
                    if (dtInv.Rows.Count == 0)
                    {
                        return "{\"ok\":false,\"error\":\"指定された座席は既に会計済みか存在しません。\"}";
                    }

                    // The seat label prefers SEAT_SHORT_TEXT and falls back to SEAT_TEXT, then to
                    // a fixed word.
                    string seatLabel = string.IsNullOrWhiteSpace(dtInv.Rows[0]["SEAT_SHORT_TEXT"]?.ToString()) ? (dtInv.Rows[0]["SEAT_TEXT"]?.ToString() ?? "座席") : dtInv.Rows[0]["SEAT_SHORT_TEXT"].ToString();
                    string customerName = dtInv.Rows[0]["CUSTOMER_NAME"]?.ToString() ?? "";

                    // キャスト/スタッフ名前解決
                    Dictionary<int, string> staffDict = new Dictionary<int, string>();
                    // Staff names are loaded once per order so each line's cast ID can be checked
                    // and named without a query per item.
                    DataTable dtStaff = DataAccess.Select("SELECT ID, NAME FROM M_STAFF WHERE DELETE_FLG = 0", masterDb);
                    foreach (DataRow dr in dtStaff.Rows) staffDict[Extensions.ToInt32(dr["ID"].ToString())] = dr["NAME"]?.ToString() ?? "";

                    // 商品マスタ検証と解決
                    List<ResolvedOrderItem> resolvedItems = new List<ResolvedOrderItem>();
                    foreach (var req in reqItems)
                    {
                        // Quantity is clamped to 1–99, so 150 becomes 99. ParseOrderItemsArray has
                        // already turned non-positive values into 1.
                        int qty = Math.Max(1, Math.Min(99, req.Qty));
                        DataTable dtItem = DataAccess.Select(
                            "SELECT CATEGORY_ID, SUB_ID, ITEM_ID, ITEM_NAME, BARCODE, PRICE FROM V_ITEM_LIST WHERE CATEGORY_ID = @C AND SUB_ID = @S AND ITEM_ID = @I LIMIT 1",
                            new List<SQLite.SQLiteParameter> { DataAccess.CreateParameter("@C", req.CategoryId), DataAccess.CreateParameter("@S", req.SubId), DataAccess.CreateParameter("@I", req.ItemId) }, masterDb);

                        // Items not found in the master are dropped silently. The request fails
                        // only if every item is dropped.
                        if (dtItem.Rows.Count == 0) continue;

                        DataRow di = dtItem.Rows[0];
                        string iName = di["ITEM_NAME"]?.ToString() ?? "";
                        string barCode = di["BARCODE"]?.ToString() ?? "";
                        int price = Extensions.ToInt32(di["PRICE"].ToString());
                        // A cast ID that is not a current staff member is reset to 0, which means
                        // the line has no cast assignment.
                        int castId = req.CastStaffId > 0 && staffDict.ContainsKey(req.CastStaffId) ? req.CastStaffId : 0;
                        string castName = castId > 0 ? staffDict[castId] : string.Empty;

                        resolvedItems.Add(new ResolvedOrderItem
                        {
                            CategoryId = req.CategoryId,
                            SubId = req.SubId,
                            ItemId = req.ItemId,
                            ItemName = iName,
                            Barcode = barCode,
                            Price = price,
                            Qty = qty,
                            CastStaffId = castId,
                            CastStaffName = castName
                        });
                    }

                    if (resolvedItems.Count == 0) return "{\"ok\":false,\"error\":\"有効な商品マスタが見つかりませんでした。\"}";

                    long addedAmount = 0;
                    long newInvoiceTotal = 0;
                    List<string> itemLines = new List<string>();
                    DateTime now = DateTime.Now;

                    // Every write below runs in one transaction on txDb, so either all lines and
                    // the invoice total are saved or none are. addedAmount, itemLines and
                    // newInvoiceTotal are captured locals filled in by the lambda and read after
                    // it returns.
                    DataAccess.ExecuteTransaction((conn, tx) =>
                    {
                        foreach (var item in resolvedItems)
                        {
                            int catId = item.CategoryId;
                            int subId = item.SubId;
                            int itbId = item.ItemId;
                            string name = item.ItemName;
                            string bc = item.Barcode;
                            int pri = item.Price;
                            int qty = item.Qty;
                            int castId = item.CastStaffId;
                            string castName = item.CastStaffName;

                            // The line amount uses long arithmetic. Example: price 1500 times qty
                            // 3 adds 4500 to addedAmount.
                            long lineAmt = (long)pri * qty;
                            addedAmount += lineAmt;
                            itemLines.Add(castId > 0 ? $"{name} ×{qty}（担当:{castName}）" : $"{name} ×{qty}");

                            // 既存の同一明細があるかチェック
                            string existingNo = string.Empty;
                            int existingNow = 0;
                            // Looks for an active non-service line with the same item, price and
                            // cast. A repeated order then merges into that row, while a changed
                            // price or a different cast starts a new line.
                            using (SQLite.SQLiteCommand cmdC = new SQLite.SQLiteCommand("SELECT DETAIL_NO, IFNULL(NOW_AMOUNT, 0) FROM T_DETAIL WHERE INVOICE_ID = @INV AND CATEGORY_ID = @C AND SUB_ID = @S AND ITEM_ID = @I AND IFNULL(PRICE, 0) = @P AND IFNULL(CAST_STAFF_ID, 0) = @CAST AND DELETE_FLG = 0 AND SERVICE_FLG = 0 ORDER BY DETAIL_NO LIMIT 1", conn, tx))
                            {
                                cmdC.Parameters.Add(DataAccess.CreateParameter("@INV", invoiceId));
                                cmdC.Parameters.Add(DataAccess.CreateParameter("@C", catId));
                                cmdC.Parameters.Add(DataAccess.CreateParameter("@S", subId));
                                cmdC.Parameters.Add(DataAccess.CreateParameter("@I", itbId));
                                cmdC.Parameters.Add(DataAccess.CreateParameter("@P", pri));
                                cmdC.Parameters.Add(DataAccess.CreateParameter("@CAST", castId));
                                using (SQLite.SQLiteDataReader rdr = cmdC.ExecuteReader())
                                {
                                    if (rdr.Read()) { existingNo = rdr.GetValue(0)?.ToString() ?? ""; existingNow = Convert.ToInt32(rdr.GetValue(1)); }
                                }
                            }

                            // Merge case: LAST_AMOUNT keeps the previous quantity, NOW_AMOUNT
                            // becomes the sum and TOTAL_AMOUNT is price times the sum. Example: an
                            // existing 2 at 1500 plus 3 gives LAST 2, NOW 5 and TOTAL 7500.
                            if (!string.IsNullOrEmpty(existingNo))
                            {
                                int newCum = existingNow + qty;
                                DataAccess.ExecuteInTransaction(conn, tx, "UPDATE T_DETAIL SET LAST_AMOUNT = @LAST, NOW_AMOUNT = @NOW, TOTAL_AMOUNT = @TOT, UPDATE_TIME = @UPD WHERE INVOICE_ID = @INV AND DETAIL_NO = @NO", new List<SQLite.SQLiteParameter>
                                {
                                    DataAccess.CreateParameter("@LAST", existingNow),
                                    DataAccess.CreateParameter("@NOW", newCum),
                                    DataAccess.CreateParameter("@TOT", pri * newCum),
                                    DataAccess.CreateParameter("@UPD", now),
                                    DataAccess.CreateParameter("@INV", invoiceId),
                                    DataAccess.CreateParameter("@NO", Extensions.ToInt32(existingNo))
                                });
                            }
                            else
                            {
                                // No matching line: the lowest DETAIL_NO marked CATEGORY_ID -1 is
                                // reused, and all item columns are overwritten and its flags
                                // cleared.
                                string freeNo = DataAccess.SelectOneInTransaction(conn, tx, "SELECT DETAIL_NO FROM T_DETAIL WHERE INVOICE_ID = @INV AND CATEGORY_ID = -1 ORDER BY DETAIL_NO LIMIT 1", new List<SQLite.SQLiteParameter> { DataAccess.CreateParameter("@INV", invoiceId) });
                                if (!string.IsNullOrEmpty(freeNo))
                                {
                                    DataAccess.ExecuteInTransaction(conn, tx, "UPDATE T_DETAIL SET CATEGORY_ID = @C, SUB_ID = @S, ITEM_ID = @I, ITEM_NAME = @NAME, BARCODE = @BC, PRICE = @P, LAST_AMOUNT = 0, NOW_AMOUNT = @QTY, TOTAL_AMOUNT = @TOT, SERVICE_FLG = 0, DELETE_FLG = 0, UPDATE_TIME = @UPD, CAST_STAFF_ID = @CAST, CAST_STAFF_NAME = @CNAME WHERE INVOICE_ID = @INV AND DETAIL_NO = @NO", new List<SQLite.SQLiteParameter>
                                    {
                                        DataAccess.CreateParameter("@C", catId),
                                        DataAccess.CreateParameter("@S", subId),
                                        DataAccess.CreateParameter("@I", itbId),
                                        DataAccess.CreateParameter("@NAME", name),
                                        DataAccess.CreateParameter("@BC", bc),
                                        DataAccess.CreateParameter("@P", pri),
                                        DataAccess.CreateParameter("@QTY", qty),
                                        DataAccess.CreateParameter("@TOT", pri * qty),
                                        DataAccess.CreateParameter("@UPD", now),
                                        DataAccess.CreateParameter("@CAST", castId),
                                        DataAccess.CreateParameter("@CNAME", castName),
                                        DataAccess.CreateParameter("@INV", invoiceId),
                                        DataAccess.CreateParameter("@NO", Extensions.ToInt32(freeNo))
                                    });
                                }
                                else
                                {
                                    int nextNo = Extensions.ToInt32(DataAccess.SelectOneInTransaction(conn, tx, "SELECT COALESCE(MAX(DETAIL_NO), 0) + 1 FROM T_DETAIL WHERE INVOICE_ID = @INV", new List<SQLite.SQLiteParameter> { DataAccess.CreateParameter("@INV", invoiceId) }));
                                    DataAccess.ExecuteInTransaction(conn, tx, "INSERT INTO T_DETAIL (INVOICE_ID, DETAIL_NO, CATEGORY_ID, SUB_ID, ITEM_ID, ITEM_NAME, BARCODE, PRICE, LAST_AMOUNT, NOW_AMOUNT, TOTAL_AMOUNT, SERVICE_FLG, CREATE_TIME, UPDATE_TIME, DELETE_FLG, CAST_STAFF_ID, CAST_STAFF_NAME) VALUES (@INV, @NO, @C, @S, @I, @NAME, @BC, @P, 0, @QTY, @TOT, 0, @CRT, @UPD, 0, @CAST, @CNAME)", new List<SQLite.SQLiteParameter>
                                    {
                                        DataAccess.CreateParameter("@INV", invoiceId),
                                        DataAccess.CreateParameter("@NO", nextNo),
                                        DataAccess.CreateParameter("@C", catId),
                                        DataAccess.CreateParameter("@S", subId),
                                        DataAccess.CreateParameter("@I", itbId),
                                        DataAccess.CreateParameter("@NAME", name),
                                        DataAccess.CreateParameter("@BC", bc),
                                        DataAccess.CreateParameter("@P", pri),
                                        DataAccess.CreateParameter("@QTY", qty),
                                        DataAccess.CreateParameter("@TOT", pri * qty),
                                        DataAccess.CreateParameter("@CRT", now),
                                        DataAccess.CreateParameter("@UPD", now),
                                        DataAccess.CreateParameter("@CAST", castId),
                                        DataAccess.CreateParameter("@CNAME", castName)
                                    });
                                }
                            }
                        }

                        // The invoice total is recomputed from all active, non-service, non-free
                        // lines rather than increased by addedAmount, so it also reflects edits
                        // made elsewhere. An unparsable result leaves 0.
                        long.TryParse(DataAccess.SelectOneInTransaction(conn, tx, "SELECT IFNULL(SUM(TOTAL_AMOUNT), 0) FROM T_DETAIL WHERE INVOICE_ID = @INV AND CATEGORY_ID <> -1 AND DELETE_FLG = 0 AND SERVICE_FLG = 0", new List<SQLite.SQLiteParameter> { DataAccess.CreateParameter("@INV", invoiceId) }), out newInvoiceTotal);
                        DataAccess.ExecuteInTransaction(conn, tx, "UPDATE T_INVOICE SET TOTAL_AMOUNT = @TOT, UPDATE_TIME = @UPD WHERE INVOICE_ID = @INV", new List<SQLite.SQLiteParameter> { DataAccess.CreateParameter("@TOT", newInvoiceTotal), DataAccess.CreateParameter("@UPD", now), DataAccess.CreateParameter("@INV", invoiceId) });
                    }, txDb, true);

                    // The same summary text goes to the activity log and into the event, and its
                    // item lines also feed the printed slip.
                    string summary = $"【スマホ注文】{seatLabel}（{customerName}様）: {string.Join(" / ", itemLines)} (+¥{addedAmount:N0})";
                    AddActivity("ORDER", summary);

                    MobileOrderEventArgs orderEv = new MobileOrderEventArgs
                    {
                        Timestamp = now,
                        InvoiceId = invoiceId,
                        SeatLabel = seatLabel,
                        CustomerName = customerName,
                        SummaryText = summary,
                        AddedAmount = addedAmount,
                        NewInvoiceTotal = newInvoiceTotal,
                        ItemLines = itemLines
                    };

                    // Printing happens after the commit, and printer errors are only logged, so a
                    // printer fault never fails an order that is already saved.
                    if (Settings.AutoPrintOrderSlip)
                    {
                        try { PrintMobileOrderSlip(orderEv); } catch (Exception ex) { AppLogger.Error("PrintMobileOrderSlip", ex); }
                    }

                    try { OrderReceived?.Invoke(this, orderEv); } catch { }

                    ok = true;
                    // The success JSON reports the amount added and the new invoice total; the
                    // page shows the message and then reloads the state.
                    return $"{{\"ok\":true,\"addedAmount\":{addedAmount},\"newTotal\":{newInvoiceTotal},\"message\":{JsonQuote($"{seatLabel} へ注文を送信しました（+¥{addedAmount:N0}）")}}}";
                }
                catch (Exception ex)
                {
                    // Any database exception, including one that aborts the transaction, is
                    // logged, and its message is returned to the phone as a 400.
                    AppLogger.Error("MobileLinkServer.HandleOrderPost", ex);
                    return "{\"ok\":false,\"error\":" + JsonQuote("注文登録エラー: " + ex.Message) + "}";
                }
            }
        }

        /// <summary>
        /// Turns a seat call into an event; nothing is written to the database. Any callType except
        /// "checkout" becomes "staff". The invoice is looked up only for a label, without the
        /// open-invoice filter, and lookup errors are ignored, so the call is still raised with the
        /// placeholder label.
        /// </summary>
        private string HandleSeatCallPost(string bodyJson, out bool ok)
        {
            ok = false;
            string invoiceId = ExtractJsonString(bodyJson, "invoiceId").Trim();
            string callType = ExtractJsonString(bodyJson, "callType").Trim().ToLowerInvariant();
            if (callType != "checkout") callType = "staff";
            string note = ExtractJsonString(bodyJson, "note").Trim();

            // Only invoiceId is required; the note may be empty.
            if (string.IsNullOrEmpty(invoiceId)) return "{\"ok\":false,\"error\":\"座席が指定されていません。\"}";

            string txDb = GetActiveTxDb();
            string seatLabel = "座席";
            string customerName = "";
            try
            {
                DataTable dt = DataAccess.Select("SELECT CUSTOMER_NAME, SEAT_TEXT, SEAT_SHORT_TEXT FROM T_INVOICE WHERE INVOICE_ID = @INV LIMIT 1",
                    new List<SQLite.SQLiteParameter> { DataAccess.CreateParameter("@INV", invoiceId) }, txDb);
                if (dt.Rows.Count > 0)
                {
                    seatLabel = string.IsNullOrWhiteSpace(dt.Rows[0]["SEAT_SHORT_TEXT"]?.ToString()) ? (dt.Rows[0]["SEAT_TEXT"]?.ToString() ?? "座席") : dt.Rows[0]["SEAT_SHORT_TEXT"].ToString();
                    customerName = dt.Rows[0]["CUSTOMER_NAME"]?.ToString() ?? "";
                }
            }
            catch { }

            MobileSeatCallEventArgs ev = new MobileSeatCallEventArgs
            {
                Timestamp = DateTime.Now,
                InvoiceId = invoiceId,
                SeatLabel = seatLabel,
                CustomerName = customerName,
                CallType = callType,
                Note = note
            };

            // The activity log and SeatCallReceived both use the DisplayMessage built by
            // MobileSeatCallEventArgs.
            AddActivity("CALL", ev.DisplayMessage);
            try { SeatCallReceived?.Invoke(this, ev); } catch { }
            ok = true;
            string successMsg = callType == "checkout" ? "POSレジへ「お会計依頼」を通知しました。" : "POSレジへ「スタッフ呼出」を通知しました。";
            return "{\"ok\":true,\"message\":" + JsonQuote(successMsg) + "}";
        }

        /// <summary>
        /// Builds the /api/timecard JSON: today's status for every staff member plus, when
        /// selectedStaffId is positive, one row per day of the requested month. It always uses the
        /// calendar month's file (yyyyMM.db), not the business-date database, and creates today's
        /// attendance rows before reading.
        /// </summary>
        private string BuildTimeCardJson(string ymParam, int selectedStaffId)
        {
            string masterDb = GetMasterDb();
            DateTime now = DateTime.Now;
            string todayStr = now.ToString("yyyyMMdd");
            string curYm = now.ToString("yyyyMM");
            string txDb = !string.IsNullOrWhiteSpace(OverrideTxDbForTest) ? OverrideTxDbForTest : (curYm + ".db");
            BusinessDayHelper.EnsureTransactionDbFile(txDb);

            // Only digits are kept from ym. Fewer than six digits fall back to the current month
            // and more are cut to six. Example: "ab12" keeps "12" and becomes the current month.
            string ym = Regex.Replace(ymParam ?? "", "[^0-9]", "");
            if (ym.Length < 6) ym = curYm; else ym = ym.Substring(0, 6);

            // Row creation is a write, so it takes _dbLock like the punch handler does.
            lock (_dbLock) { EnsureAttendanceRows(masterDb, txDb, todayStr); }

            List<Tuple<int, string, bool, string>> staffList = new List<Tuple<int, string, bool, string>>();
            try
            {
                ItemMasterMigration.EnsureStaffBackColumns(masterDb);
                // Each tuple holds the staff ID, the name, a helper flag (STAFF_TYPE 1) and the
                // home shop name; the columns are ensured to exist first.
                DataTable dtStaff = DataAccess.Select("SELECT ID, NAME, IFNULL(STAFF_TYPE, 0) AS STAFF_TYPE, IFNULL(HOME_SHOP_NAME, '') AS HOME_SHOP_NAME FROM M_STAFF WHERE DELETE_FLG = 0 ORDER BY ID", masterDb);
                foreach (DataRow dr in dtStaff.Rows) staffList.Add(Tuple.Create(Extensions.ToInt32(dr["ID"].ToString()), dr["NAME"]?.ToString() ?? "", Extensions.ToInt32(dr["STAFF_TYPE"].ToString()) == 1, dr["HOME_SHOP_NAME"]?.ToString() ?? ""));
            }
            catch { }

            // 本日のシフト
            Dictionary<int, ShiftTimeEntry> todayShifts = new Dictionary<int, ShiftTimeEntry>();
            // Today's shifts are read from M_SHIFT by the current year-month and day number, keyed
            // by staff ID.
            try
            {
                ItemMasterMigration.EnsureShiftTable(masterDb);
                DataTable dtShift = DataAccess.Select("SELECT STAFF_ID, SHIFT_TEXT, IFNULL(START_TIME,'') AS START_TIME, IFNULL(END_TIME,'') AS END_TIME FROM M_SHIFT WHERE YM = @YM AND DAY = @DAY",
                    new List<SQLite.SQLiteParameter> { DataAccess.CreateParameter("@YM", curYm), DataAccess.CreateParameter("@DAY", now.Day) }, masterDb);
                foreach (DataRow dr in dtShift.Rows)
                {
                    int sId = Extensions.ToInt32(dr["STAFF_ID"].ToString());
                    todayShifts[sId] = new ShiftTimeEntry { Day = now.Day, StaffId = sId, ShiftText = dr["SHIFT_TEXT"]?.ToString() ?? "", StartTime = dr["START_TIME"]?.ToString() ?? "", EndTime = dr["END_TIME"]?.ToString() ?? "" };
                }
            }
            catch { }

            // Each attMap value holds status, enter time, exit time and the date the record
            // belongs to. Status from today's row: empty enter gives 0, enter without exit gives
            // 1, both give 2.
            Dictionary<int, Tuple<int, string, string, string>> attMap = new Dictionary<int, Tuple<int, string, string, string>>();
            try
            {
                DataTable dtAtt = DataAccess.Select("SELECT STAFF_ID, IFNULL(ENTER_TIME,'') AS ENT, IFNULL(EXIT_TIME,'') AS EXT FROM T_ATTENDANCE_RECORD WHERE DATE = @D",
                    new List<SQLite.SQLiteParameter> { DataAccess.CreateParameter("@D", todayStr) }, txDb);
                foreach (DataRow dr in dtAtt.Rows)
                {
                    int sId = Extensions.ToInt32(dr["STAFF_ID"].ToString());
                    string enter = dr["ENT"]?.ToString() ?? "";
                    string exit = dr["EXT"]?.ToString() ?? "";
                    int stat = string.IsNullOrEmpty(enter) ? 0 : (string.IsNullOrEmpty(exit) ? 1 : 2);
                    attMap[sId] = Tuple.Create(stat, enter, exit, todayStr);
                }

                // Overnight shifts: a row from yesterday with an enter time but no exit marks the
                // staff as in (status 1), with yesterday as activeDate, unless today already shows
                // an enter. Yesterday can sit in the previous month's file, so its file name uses
                // yesterday's own year-month.
                DateTime yesterday = now.AddDays(-1);
                string yesterdayStr = yesterday.ToString("yyyyMMdd");
                string ydb = !string.IsNullOrWhiteSpace(OverrideTxDbForTest) ? OverrideTxDbForTest : (yesterday.ToString("yyyyMM") + ".db");
                if (File.Exists(Functions.GetDatabaseFilePath(ydb)))
                {
                    DataTable dtYesterdayAtt = DataAccess.Select("SELECT STAFF_ID, IFNULL(ENTER_TIME,'') AS ENT FROM T_ATTENDANCE_RECORD WHERE DATE = @D AND IFNULL(ENTER_TIME,'') <> '' AND IFNULL(EXIT_TIME,'') = ''",
                        new List<SQLite.SQLiteParameter> { DataAccess.CreateParameter("@D", yesterdayStr) }, ydb);
                    foreach (DataRow dr in dtYesterdayAtt.Rows)
                    {
                        int sId = Extensions.ToInt32(dr["STAFF_ID"].ToString());
                        if (!attMap.TryGetValue(sId, out var prev) || prev.Item1 == 0)
                        {
                            attMap[sId] = Tuple.Create(1, dr["ENT"]?.ToString() ?? "", "", yesterdayStr);
                        }
                    }
                }
            }
            catch { }

            StringBuilder sb = new StringBuilder();
            sb.Append("{\"ok\":true");
            sb.Append(",\"todayDate\":").Append(JsonQuote(now.ToString("yyyy/MM/dd (ddd)", System.Globalization.CultureInfo.GetCultureInfo("ja-JP"))));
            sb.Append(",\"todayYmd\":").Append(JsonQuote(todayStr));
            sb.Append(",\"serverTime\":").Append(JsonQuote(now.ToString("HH:mm")));
            sb.Append(",\"ym\":").Append(JsonQuote(ym));

            // Sort rank: currently in (0), not yet in with a working shift (1), not in without
            // shift information (2), already out (3), not in and off today (4). Ties are broken by
            // staff ID.
            var sortedStaff = staffList.OrderBy(st => {
                int status = attMap.TryGetValue(st.Item1, out var m) ? m.Item1 : 0;
                todayShifts.TryGetValue(st.Item1, out ShiftTimeEntry sh);
                if (status == 1) return 0;
                if (status == 0) { if (sh != null && sh.IsOff) return 4; if (sh != null && sh.IsWorking) return 1; return 2; }
                return 3;
            }).ThenBy(st => st.Item1).ToList();

            sb.Append(",\"staff\":[");
            for (int i = 0; i < sortedStaff.Count; i++)
            {
                if (i > 0) sb.Append(',');
                var st = sortedStaff[i];
                // attendance is null for staff with no attendance entry, so the time fields default to
                // empty and activeDate to today.
                int stat = attMap.TryGetValue(st.Item1, out var attendance) ? attendance.Item1 : 0;
                string entTime = attendance?.Item2 ?? "";
                string extTime = attendance?.Item3 ?? "";
                string actDate = attendance?.Item4 ?? todayStr;

                todayShifts.TryGetValue(st.Item1, out ShiftTimeEntry shift);
                string shiftTxt = "";
                bool sIsOff = false;
                bool sIsDohan = false;
                if (shift != null)
                {
                    sIsOff = shift.IsOff;
                    sIsDohan = shift.IsDohan;
                    if (shift.IsOff) shiftTxt = "本日休み";
                    else
                    {
                        // Shift label: "start〜end" when both times exist, "start〜" with only a
                        // start, otherwise the raw SHIFT_TEXT. IsDohan shifts get a ★ prefix, and
                        // an off day gets fixed text instead.
                        string inner = (!string.IsNullOrWhiteSpace(shift.StartTime) && !string.IsNullOrWhiteSpace(shift.EndTime)) ? (shift.StartTime + "〜" + shift.EndTime) : (!string.IsNullOrWhiteSpace(shift.StartTime) ? shift.StartTime + "〜" : shift.ShiftText);
                        shiftTxt = shift.IsDohan ? ("★同伴 " + inner) : inner;
                    }
                }

                sb.Append('{');
                sb.Append("\"id\":").Append(st.Item1);
                sb.Append(",\"name\":").Append(JsonQuote(st.Item2));
                sb.Append(",\"isHelper\":").Append(st.Item3 ? "true" : "false");
                sb.Append(",\"homeShop\":").Append(JsonQuote(st.Item4));
                sb.Append(",\"status\":").Append(stat);
                sb.Append(",\"enterTime\":").Append(JsonQuote(entTime));
                sb.Append(",\"exitTime\":").Append(JsonQuote(extTime));
                // activeDate tells the page which day an open punch belongs to, which differs from
                // today after midnight.
                sb.Append(",\"activeDate\":").Append(JsonQuote(actDate));
                sb.Append(",\"shiftText\":").Append(JsonQuote(shiftTxt));
                sb.Append(",\"isOff\":").Append(sIsOff ? "true" : "false");
                sb.Append(",\"isDohan\":").Append(sIsDohan ? "true" : "false");
                sb.Append('}');
            }
            sb.Append(']');

            sb.Append(",\"monthly\":[");
            if (selectedStaffId > 0)
            {
                // ym is six digits by now, so the year and month parse directly, and the month's
                // length comes from DaysInMonth.
                int year = int.Parse(ym.Substring(0, 4));
                int mon = int.Parse(ym.Substring(4, 2));
                int days = DateTime.DaysInMonth(year, mon);

                Dictionary<int, ShiftTimeEntry> shifts = new Dictionary<int, ShiftTimeEntry>();
                try
                {
                    DataTable dtS = DataAccess.Select("SELECT DAY, SHIFT_TEXT, IFNULL(START_TIME,'') AS START_TIME, IFNULL(END_TIME,'') AS END_TIME FROM M_SHIFT WHERE YM = @YM AND STAFF_ID = @SID",
                        new List<SQLite.SQLiteParameter> { DataAccess.CreateParameter("@YM", ym), DataAccess.CreateParameter("@SID", selectedStaffId) }, masterDb);
                    foreach (DataRow dr in dtS.Rows) { int d = Extensions.ToInt32(dr["DAY"].ToString()); shifts[d] = new ShiftTimeEntry { Day = d, StaffId = selectedStaffId, ShiftText = dr["SHIFT_TEXT"]?.ToString() ?? "", StartTime = dr["START_TIME"]?.ToString() ?? "", EndTime = dr["END_TIME"]?.ToString() ?? "" }; }
                }
                catch { }

                Dictionary<int, Tuple<string, string, string>> actMap = new Dictionary<int, Tuple<string, string, string>>();
                // Attendance for the selected month is read from that month's own file, only if it
                // exists. Without it, enter, exit and total stay empty for every day.
                string xDb = !string.IsNullOrWhiteSpace(OverrideTxDbForTest) ? OverrideTxDbForTest : (ym + ".db");
                if (File.Exists(Functions.GetDatabaseFilePath(xDb)))
                {
                    try
                    {
                        DataTable dtA = DataAccess.Select("SELECT DATE, IFNULL(ENTER_TIME,'') AS ENT, IFNULL(EXIT_TIME,'') AS EXT, IFNULL(TOTAL,'') AS TOT FROM T_ATTENDANCE_RECORD WHERE SUBSTR(DATE,1,6) = @YM AND STAFF_ID = @SID",
                            new List<SQLite.SQLiteParameter> { DataAccess.CreateParameter("@YM", ym), DataAccess.CreateParameter("@SID", selectedStaffId) }, xDb);
                        foreach (DataRow dr in dtA.Rows)
                        {
                            string d = dr["DATE"]?.ToString() ?? "";
                            // DATE must be eight characters long, and its last two digits give the
                            // day. A later row for the same day overwrites an earlier one.
                            if (d.Length == 8 && int.TryParse(d.Substring(6, 2), out int dIdx))
                                actMap[dIdx] = Tuple.Create(dr["ENT"]?.ToString() ?? "", dr["EXT"]?.ToString() ?? "", dr["TOT"]?.ToString() ?? "");
                        }
                    }
                    catch { }
                }

                System.Globalization.CultureInfo ci = System.Globalization.CultureInfo.GetCultureInfo("ja-JP");
                // One entry for every calendar day, including days with neither shift nor
                // attendance. dowNum follows DayOfWeek, 0 for Sunday and 6 for Saturday, which the
                // page uses for colors.
                for (int d = 1; d <= days; d++)
                {
                    if (d > 1) sb.Append(',');
                    DateTime thisDay = new DateTime(year, mon, d);
                    shifts.TryGetValue(d, out ShiftTimeEntry s);
                    actMap.TryGetValue(d, out Tuple<string, string, string> act);

                    string disp = ""; bool sOff = false; bool sDohan = false;
                    if (s != null)
                    {
                        sOff = s.IsOff; sDohan = s.IsDohan;
                        if (s.IsOff) disp = "公休";
                        else
                        {
                            string inner = (!string.IsNullOrWhiteSpace(s.StartTime) && !string.IsNullOrWhiteSpace(s.EndTime)) ? (s.StartTime + "〜" + s.EndTime) : (!string.IsNullOrWhiteSpace(s.StartTime) ? s.StartTime + "〜" : s.ShiftText);
                            disp = s.IsDohan ? ("★同伴 " + inner) : inner;
                        }
                    }

                    sb.Append('{');
                    sb.Append("\"day\":").Append(d);
                    sb.Append(",\"dow\":").Append(JsonQuote(thisDay.ToString("ddd", ci)));
                    sb.Append(",\"dowNum\":").Append((int)thisDay.DayOfWeek);
                    sb.Append(",\"shift\":").Append(JsonQuote(disp));
                    sb.Append(",\"isOff\":").Append(sOff ? "true" : "false");
                    sb.Append(",\"isDohan\":").Append(sDohan ? "true" : "false");
                    sb.Append(",\"enter\":").Append(JsonQuote(act?.Item1 ?? ""));
                    sb.Append(",\"exit\":").Append(JsonQuote(act?.Item2 ?? ""));
                    sb.Append(",\"total\":").Append(JsonQuote(act?.Item3 ?? ""));
                    sb.Append('}');
                }
            }
            sb.Append("]}");
            return sb.ToString();
        }

        /// <summary>
        /// Records an "in" or "out" punch for one staff member. "in" fills today's row only if it
        /// has no enter time yet. "out" uses today's row or, when today has no enter, yesterday's
        /// open row, so a shift past midnight can be closed, then writes the exit time and worked
        /// hours. Runs under _dbLock and raises AttendancePunched afterwards.
        /// </summary>
        private string HandleTimeCardPunchPost(string bodyJson, out bool ok)
        {
            ok = false;
            int staffId = ExtractJsonInt(bodyJson, "staffId");
            string action = ExtractJsonString(bodyJson, "action").Trim().ToLowerInvariant();

            // Rejects a missing or non-positive staffId and any action other than "in" or "out";
            // the action is compared after trimming and lowercasing.
            if (staffId <= 0 || (action != "in" && action != "out")) return "{\"ok\":false,\"error\":\"スタッフまたは打刻種別が不正です。\"}";

            string masterDb = GetMasterDb();
            DateTime now = DateTime.Now;
            string todayStr = now.ToString("yyyyMMdd");
            // The month file is chosen from the current calendar date and created if missing.
            string txDb = !string.IsNullOrWhiteSpace(OverrideTxDbForTest) ? OverrideTxDbForTest : (now.ToString("yyyyMM") + ".db");
            BusinessDayHelper.EnsureTransactionDbFile(txDb);

            lock (_dbLock)
            {
                try
                {
                    DataTable dtStaff = DataAccess.Select("SELECT ID, NAME FROM M_STAFF WHERE ID = @ID AND DELETE_FLG = 0 LIMIT 1", new List<SQLite.SQLiteParameter> { DataAccess.CreateParameter("@ID", staffId) }, masterDb);
                    if (dtStaff.Rows.Count == 0) return "{\"ok\":false,\"error\":\"指定されたスタッフが見つかりません。\"}";
                    string staffName = dtStaff.Rows[0]["NAME"]?.ToString() ?? "";

                    // Ensures today's row exists, so the UPDATE below always has a target for a
                    // listed staff member.
                    EnsureAttendanceRows(masterDb, txDb, todayStr);

                    string actDate = todayStr;
                    string actDB = txDb;
                    string timeStr = now.ToString("HH:mm");
                    // now.ToString() uses the current culture; the out path later reads it back
                    // with DateTime.TryParse to compute the total.
                    string curDt = now.ToString();

                    if (action == "in")
                    {
                        DataTable dtChk = DataAccess.Select("SELECT IFNULL(ENTER_TIME,'') AS ENT, IFNULL(EXIT_TIME,'') AS EXT FROM T_ATTENDANCE_RECORD WHERE STAFF_ID = @SID AND DATE = @D", new List<SQLite.SQLiteParameter> { DataAccess.CreateParameter("@SID", staffId), DataAccess.CreateParameter("@D", todayStr) }, txDb);
                        // A second "in" on the same day is refused even if an exit was already
                        // recorded.
                        if (dtChk.Rows.Count > 0 && !string.IsNullOrEmpty(dtChk.Rows[0]["ENT"]?.ToString())) return "{\"ok\":false,\"error\":\"本日は既に出勤打刻済みです。\"}";

                        DataAccess.Execute("UPDATE T_ATTENDANCE_RECORD SET ENTER_TIME = @T, ENTER_DATETIME = @DT WHERE STAFF_ID = @SID AND DATE = @D", new List<SQLite.SQLiteParameter>
                        {
                            DataAccess.CreateParameter("@T", timeStr),
                            DataAccess.CreateParameter("@DT", curDt),
                            DataAccess.CreateParameter("@SID", staffId),
                            DataAccess.CreateParameter("@D", todayStr)
                        }, txDb);
                    }
                    else
                    {
                        DataTable dtChk = DataAccess.Select("SELECT IFNULL(ENTER_TIME,'') AS ENT, IFNULL(EXIT_TIME,'') AS EXT, IFNULL(ENTER_DATETIME,'') AS EDT FROM T_ATTENDANCE_RECORD WHERE STAFF_ID = @SID AND DATE = @D", new List<SQLite.SQLiteParameter> { DataAccess.CreateParameter("@SID", staffId), DataAccess.CreateParameter("@D", todayStr) }, txDb);
                        string enter = dtChk.Rows.Count > 0 ? (dtChk.Rows[0]["ENT"]?.ToString() ?? "") : "";
                        string exit = dtChk.Rows.Count > 0 ? (dtChk.Rows[0]["EXT"]?.ToString() ?? "") : "";
                        string enterDt = dtChk.Rows.Count > 0 ? (dtChk.Rows[0]["EDT"]?.ToString() ?? "") : "";

                        // Falls back to yesterday only when today has no enter time, and only to a
                        // row that has an enter but no exit.
                        if (string.IsNullOrEmpty(enter))
                        {
                            DateTime yesterday = now.AddDays(-1);
                            string ydStr = yesterday.ToString("yyyyMMdd");
                            string ydb = !string.IsNullOrWhiteSpace(OverrideTxDbForTest) ? OverrideTxDbForTest : (yesterday.ToString("yyyyMM") + ".db");
                            if (File.Exists(Functions.GetDatabaseFilePath(ydb)))
                            {
                                DataTable dtY = DataAccess.Select("SELECT IFNULL(ENTER_TIME,'') AS ENT, IFNULL(EXIT_TIME,'') AS EXT, IFNULL(ENTER_DATETIME,'') AS EDT FROM T_ATTENDANCE_RECORD WHERE STAFF_ID = @SID AND DATE = @D", new List<SQLite.SQLiteParameter> { DataAccess.CreateParameter("@SID", staffId), DataAccess.CreateParameter("@D", ydStr) }, ydb);
                                if (dtY.Rows.Count > 0 && !string.IsNullOrEmpty(dtY.Rows[0]["ENT"]?.ToString()) && string.IsNullOrEmpty(dtY.Rows[0]["EXT"]?.ToString()))
                                {
                                    actDate = ydStr; actDB = ydb; enter = dtY.Rows[0]["ENT"].ToString(); exit = ""; enterDt = dtY.Rows[0]["EDT"]?.ToString() ?? "";
                                }
                            }
                        }

                        // With neither today's nor yesterday's open entry, "out" fails; an exit
                        // already present fails separately.
                        if (string.IsNullOrEmpty(enter)) return "{\"ok\":false,\"error\":\"出勤打刻がまだ登録されていません。先に出勤打刻を行ってください。\"}";
                        if (!string.IsNullOrEmpty(exit)) return "{\"ok\":false,\"error\":\"既に退勤打刻済みです。\"}";

                        string total = string.Empty;
                        // Total is hours:minutes from the stored enter time to now, with hours not
                        // capped at 24. Example: in at 19:40 and out at 02:05 the next day gives
                        // "06:25". A negative span becomes "00:00", and an unparsable enter time
                        // leaves the total empty.
                        if (!string.IsNullOrEmpty(enterDt) && DateTime.TryParse(enterDt, out DateTime dEntDt))
                        {
                            TimeSpan span = now - dEntDt; if (span.TotalMinutes < 0) span = TimeSpan.Zero;
                            total = ((int)span.TotalHours).ToString("00") + ":" + span.Minutes.ToString("00");
                        }

                        // The update targets actDate in actDB, which are yesterday's date and file
                        // when the fallback was used.
                        DataAccess.Execute("UPDATE T_ATTENDANCE_RECORD SET EXIT_TIME = @T, EXIT_DATETIME = @DT, TOTAL = @TOT WHERE STAFF_ID = @SID AND DATE = @D", new List<SQLite.SQLiteParameter>
                        {
                            DataAccess.CreateParameter("@T", timeStr),
                            DataAccess.CreateParameter("@DT", curDt),
                            DataAccess.CreateParameter("@TOT", total),
                            DataAccess.CreateParameter("@SID", staffId),
                            DataAccess.CreateParameter("@D", actDate)
                        }, actDB);
                    }

                    // TargetDate carries the date the punch was written to, so subscribers can
                    // tell an overnight "out" from today's.
                    MobileAttendanceEventArgs attEv = new MobileAttendanceEventArgs
                    {
                        Timestamp = now,
                        StaffId = staffId,
                        StaffName = staffName,
                        Action = action,
                        TargetDate = actDate,
                        TimeText = timeStr
                    };

                    AddActivity("TIMECARD", attEv.DisplayMessage);
                    try { AttendancePunched?.Invoke(this, attEv); } catch { }

                    ok = true;
                    string succ = action == "in" ? $"【{staffName}さん】出勤打刻しました（{timeStr}）\n本日もよろしくお願いします！" : $"【{staffName}さん】退勤打刻しました（{timeStr}）\n本日もお疲れ様でした！";
                    return $"{{\"ok\":true,\"time\":{JsonQuote(timeStr)},\"message\":{JsonQuote(succ)}}}";
                }
                catch (Exception ex)
                {
                    AppLogger.Error("MobileLinkServer.HandleTimeCardPunchPost", ex);
                    return "{\"ok\":false,\"error\":" + JsonQuote("打刻処理エラー: " + ex.Message) + "}";
                }
            }
        }

        /// <summary>
        /// Inserts an empty T_ATTENDANCE_RECORD row for each non-deleted staff member who has none
        /// on targetDate, with one check and insert per staff member. Existing rows are left alone,
        /// so repeated calls add nothing. Both callers hold _dbLock.
        /// </summary>
        private static void EnsureAttendanceRows(string masterDb, string txDb, string targetDate)
        {
            DataTable dtStaff = DataAccess.Select("SELECT ID, NAME FROM M_STAFF WHERE DELETE_FLG = 0", masterDb);
            foreach (DataRow dr in dtStaff.Rows)
            {
                int sid = Extensions.ToInt32(dr["ID"].ToString());
                if (!DataAccess.Exists("SELECT 1 FROM T_ATTENDANCE_RECORD WHERE DATE = @D AND STAFF_ID = @S", new List<SQLite.SQLiteParameter> { DataAccess.CreateParameter("@D", targetDate), DataAccess.CreateParameter("@S", sid) }, txDb))
                {
                    DataAccess.Execute("INSERT INTO T_ATTENDANCE_RECORD(STAFF_ID, DATE, STAFF_NAME) VALUES(@S, @D, @N)",
                        new List<SQLite.SQLiteParameter> { DataAccess.CreateParameter("@S", sid), DataAccess.CreateParameter("@D", targetDate), DataAccess.CreateParameter("@N", dr["NAME"]?.ToString() ?? "") }, txDb);
                }
            }
        }

        /// <summary>
        /// Lays out a slip with seat and customer, receipt time, one line per item and the added
        /// and running totals, then prints through ReceiptDirectPrinter. It runs synchronously on
        /// the request's task, so the phone's response waits for printing to finish.
        /// </summary>
        private static void PrintMobileOrderSlip(MobileOrderEventArgs ev)
        {
            var printer = new ReceiptDirectPrinter();
            printer.AddTitle("スマホ注文伝票", 12.5f);
            printer.AddText($"{ev.SeatLabel}  /  {ev.CustomerName} 様", 10.5f, true, ReceiptDirectPrinter.TextAlign.Center, 0.8f, 0.8f, false, ReceiptDirectPrinter.RuleStyle.None, ReceiptDirectPrinter.RuleStyle.None);
            printer.AddText($"受付時刻：{ev.Timestamp:yyyy/MM/dd HH:mm:ss}", 8.5f, false, ReceiptDirectPrinter.TextAlign.Left, 0.4f, 0.8f, false, ReceiptDirectPrinter.RuleStyle.None, ReceiptDirectPrinter.RuleStyle.None);
            printer.AddRule(ReceiptDirectPrinter.RuleStyle.Dashed, 0.6f, 0.6f);
            foreach (string l in ev.ItemLines) printer.AddText("・" + l, 10f, true, ReceiptDirectPrinter.TextAlign.Left, 0.6f, 0.4f, false, ReceiptDirectPrinter.RuleStyle.None, ReceiptDirectPrinter.RuleStyle.None);
            printer.AddRule(ReceiptDirectPrinter.RuleStyle.Dashed, 0.6f, 0.6f);
            printer.AddKeyValue("今回追加分", $"¥{ev.AddedAmount:N0}", 9f, 9.5f, false, true, 0.45f, 0.8f, 0.8f, ReceiptDirectPrinter.RuleStyle.None, ReceiptDirectPrinter.RuleStyle.None);
            printer.AddKeyValue("現在小計", $"¥{ev.NewInvoiceTotal:N0}", 9f, 9.5f, false, true, 0.45f, 0.8f, 0.8f, ReceiptDirectPrinter.RuleStyle.None, ReceiptDirectPrinter.RuleStyle.None);
            printer.AddCutFeed(null);
            printer.PrintOrPreview("スマホ注文伝票", null, true);
        }

        /// <summary>
        /// Parenthesized parts, such as a weekday, are replaced before parsing. The result is whole
        /// minutes from that time to now, never negative. Example: a visit 95.5 minutes ago gives
        /// 95. Blank or unparsable input gives 0.
        /// </summary>
        private static int CalcElapsedMinutes(string visitTimeStr)
        {
            if (string.IsNullOrWhiteSpace(visitTimeStr)) return 0;
            try
            {
                if (DateTime.TryParse(Regex.Replace(visitTimeStr, @"\([^)]*\)", " ").Trim(), out DateTime start))
                {
                    int diff = (int)((DateTime.Now - start).TotalMinutes);
                    return Math.Max(0, diff);
                }
            }
            catch { }
            return 0;
        }

        /// <summary>
        /// Returns the whole single-page app as one string, with the token, the time-card-only flag
        /// and the starting tab spliced into the script. The token is escaped for a single-quoted
        /// JavaScript literal by doubling backslashes and escaping single quotes.
        /// </summary>
        private static string BuildMobileSpaHtml(string token, bool timecardOnly)
        {
            string safeToken = token.Replace("\\", "\\\\").Replace("'", "\\'");
            string defaultTab = timecardOnly ? "timecard" : "handy";
            string tcOnlyJs = timecardOnly ? "true" : "false";

            // The page keeps its state in the browser and calls /api/state, /api/order, /api/call,
            // /api/timecard and /api/timecard/punch with the token in both the header and the
            // query. esc() HTML-escapes server text before it goes into markup. In this verbatim
            // string, doubled quotes come out as single double quotes. Auto-refresh every 15
            // seconds runs only on the handy tab with an empty cart, so an unsent cart is not
            // disturbed.
            return @"<!DOCTYPE html>
<html lang='ja'>
<head>
<meta charset='utf-8'/>
<meta name='viewport' content='width=device-width,initial-scale=1,maximum-scale=1,user-scalable=no'/>
<meta name='apple-mobile-web-app-capable' content='yes'/>
<title>ObtaFen.Net スマホ連動</title>
<style>
:root{--bg:#0b1116;--card:#141d25;--card2:#1b2732;--line:#263544;--txt:#f1f5f9;--sub:#94a3b8;--em:#10b981;--em2:#059669;--gold:#eab308;--rose:#f43f5e;--sky:#38bdf8;}
*{box-sizing:border-box;-webkit-tap-highlight-color:transparent;}
body{margin:0;background:var(--bg);color:var(--txt);font-family:-apple-system,BlinkMacSystemFont,'Hiragino Sans','Yu Gothic UI',sans-serif;padding-bottom:84px;}
.hdr{position:sticky;top:0;z-index:20;background:rgba(15,23,30,.96);backdrop-filter:blur(8px);border-bottom:1px solid var(--line);padding:12px 14px;display:flex;align-items:center;justify-content:space-between;}
.hdr-title{font-size:16px;font-weight:800;letter-spacing:.3px;display:flex;align-items:center;gap:8px;}
.dot{width:9px;height:9px;border-radius:50%;background:var(--em);box-shadow:0 0 8px var(--em);}
.dot.closed{background:var(--rose);box-shadow:0 0 8px var(--rose);}
.hdr-sub{font-size:11px;color:var(--sub);margin-top:2px;}
.btn-ref{background:var(--card2);color:var(--txt);border:1px solid var(--line);border-radius:10px;padding:7px 12px;font-size:12px;font-weight:700;cursor:pointer;}
.wrap{padding:12px;max-width:640px;margin:0 auto;}
.sec-ttl{font-size:13px;font-weight:800;color:var(--gold);margin:4px 0 10px;letter-spacing:.5px;}
.seat-grid{display:grid;grid-template-columns:repeat(2,1fr);gap:10px;}
.seat-card{background:var(--card);border:1px solid var(--line);border-radius:14px;padding:12px;cursor:pointer;position:relative;overflow:hidden;}
.seat-card:active{transform:scale(.98);}
.seat-card::before{content:'';position:absolute;left:0;top:0;bottom:0;width:4px;background:var(--em);}
.seat-name{font-size:16px;font-weight:800;color:#fff;}
.seat-cust{font-size:13px;color:var(--sub);margin-top:2px;white-space:nowrap;overflow:hidden;text-overflow:ellipsis;}
.seat-meta{display:flex;justify-content:space-between;align-items:center;margin-top:8px;font-size:11px;color:#cbd5e1;}
.seat-amt{font-size:16px;font-weight:800;color:#6ee7b7;margin-top:6px;}
.empty{background:var(--card);border:1px dashed var(--line);border-radius:14px;padding:28px 16px;text-align:center;color:var(--sub);font-size:14px;}
.back-bar{display:flex;align-items:center;gap:10px;margin-bottom:10px;}
.btn-back{background:var(--card2);color:#fff;border:1px solid var(--line);border-radius:10px;padding:8px 12px;font-size:13px;font-weight:700;cursor:pointer;}
.seat-hero{background:linear-gradient(135deg,#132a24,#16202a);border:1px solid #1f4b3e;border-radius:14px;padding:14px;margin-bottom:12px;}
.call-row{display:grid;grid-template-columns:1fr 1fr;gap:8px;margin-top:10px;}
.btn-call{border:none;border-radius:10px;padding:11px 8px;font-size:13px;font-weight:800;cursor:pointer;color:#fff;}
.btn-chk{background:#b45309;}
.btn-stf{background:#1d4ed8;}
.card{background:var(--card);border:1px solid var(--line);border-radius:14px;padding:12px;margin-bottom:12px;}
.det-row{display:flex;justify-content:space-between;align-items:center;padding:6px 0;border-bottom:1px solid rgba(255,255,255,.06);font-size:13px;}
.det-row:last-child{border-bottom:none;}
.cat-bar{display:flex;gap:6px;overflow-x:auto;padding-bottom:6px;margin-bottom:8px;}
.cat-pill{flex:0 0 auto;background:var(--card2);color:#cbd5e1;border:1px solid var(--line);border-radius:20px;padding:7px 14px;font-size:13px;font-weight:700;cursor:pointer;}
.cat-pill.act{background:var(--em2);color:#fff;border-color:var(--em);}
.search{width:100%;background:var(--card2);border:1px solid var(--line);border-radius:10px;padding:10px 12px;color:#fff;font-size:14px;margin-bottom:8px;}
.cast-sel{width:100%;background:var(--card2);border:1px solid var(--line);border-radius:10px;padding:9px 10px;color:#fde68a;font-size:13px;font-weight:700;margin-bottom:10px;}
.menu-item{display:flex;justify-content:space-between;align-items:center;background:var(--card);border:1px solid var(--line);border-radius:12px;padding:10px 12px;margin-bottom:8px;}
.mi-name{font-size:14px;font-weight:700;}
.mi-price{font-size:12px;color:#6ee7b7;margin-top:2px;}
.qty-box{display:flex;align-items:center;gap:8px;}
.qbtn{width:34px;height:34px;border-radius:9px;border:1px solid var(--line);background:var(--card2);color:#fff;font-size:18px;font-weight:800;cursor:pointer;}
.qbtn.plus{background:var(--em2);border-color:var(--em);}
.qval{min-width:22px;text-align:center;font-size:15px;font-weight:800;}
.cart-bar{position:fixed;left:12px;right:12px;bottom:70px;z-index:25;background:linear-gradient(90deg,#059669,#0d9488);color:#fff;border-radius:14px;padding:12px 16px;display:flex;justify-content:space-between;align-items:center;box-shadow:0 8px 24px rgba(0,0,0,.45);cursor:pointer;font-weight:800;}
.nav{position:fixed;left:0;right:0;bottom:0;z-index:30;background:#101820;border-top:1px solid var(--line);display:flex;height:60px;}
.nav-btn{flex:1;border:none;background:transparent;color:var(--sub);font-size:11px;font-weight:700;display:flex;flex-direction:column;align-items:center;justify-content:center;gap:3px;cursor:pointer;}
.nav-btn.act{color:#34d399;}
.nav-ico{font-size:18px;line-height:1;}
.tc-clock{text-align:center;background:linear-gradient(135deg,#132234,#141d25);border:1px solid var(--line);border-radius:14px;padding:14px;margin-bottom:12px;}
.tc-time{font-size:32px;font-weight:800;letter-spacing:2px;color:#fff;}
.tc-date{font-size:13px;color:var(--sub);margin-bottom:4px;}
.staff-card{background:var(--card);border:1px solid var(--line);border-radius:13px;padding:12px;margin-bottom:8px;display:flex;justify-content:space-between;align-items:center;gap:10px;}
.badge{display:inline-block;padding:2px 8px;border-radius:12px;font-size:11px;font-weight:800;}
.b-in{background:rgba(56,189,248,.18);color:#7dd3fc;}
.b-out{background:rgba(244,63,94,.18);color:#fda4af;}
.b-wait{background:rgba(148,163,184,.16);color:#cbd5e1;}
.b-sh{background:rgba(16,185,129,.16);color:#6ee7b7;margin-left:4px;}
.b-off{background:rgba(100,116,139,.18);color:#94a3b8;margin-left:4px;}
.pbtn{border:none;border-radius:10px;padding:10px 14px;font-size:13px;font-weight:800;color:#fff;cursor:pointer;min-width:86px;}
.pbtn-in{background:#059669;}
.pbtn-out{background:#e11d48;}
.pbtn-done{background:#334155;color:#94a3b8;cursor:default;}
.shift-tbl{width:100%;border-collapse:collapse;font-size:13px;}
.shift-tbl th,.shift-tbl td{padding:8px 6px;border-bottom:1px solid rgba(255,255,255,.07);text-align:left;}
.shift-tbl th{color:var(--sub);font-size:11px;}
.sat{color:#60a5fa;} .sun{color:#fb7185;}
.toast{position:fixed;top:68px;left:14px;right:14px;z-index:50;background:#065f46;border:1px solid #34d399;color:#fff;padding:12px 14px;border-radius:12px;font-size:13px;font-weight:700;box-shadow:0 8px 24px rgba(0,0,0,.45);display:none;white-space:pre-line;}
.toast.err{background:#881337;border-color:#fb7185;}
.hide{display:none!important;}
</style>
</head>
<body>
<div class='hdr'>
  <div>
    <div class='hdr-title'><span id='openDot' class='dot'></span><span id='shopName'>ObtaFen.Net</span></div>
    <div id='hdrSub' class='hdr-sub'>店内Wi-Fi スマホ連動</div>
  </div>
  <button class='btn-ref' onclick='refreshAll()'>更新</button>
</div>
<div id='toast' class='toast'></div>
<div class='wrap'>
  <div id='tabHandy' class='hide'>
    <div id='seatListView'>
      <div class='sec-ttl'>■ 営業中の座席（タップして追加注文・呼出）</div>
      <div id='seatGrid' class='seat-grid'></div>
    </div>
    <div id='seatDetailView' class='hide'>
      <div class='back-bar'>
        <button class='btn-back' onclick='closeSeat()'>← 座席一覧</button>
        <div id='curSeatTitle' style='font-weight:800;font-size:16px;'></div>
      </div>
      <div class='seat-hero'>
        <div id='curSeatMeta' style='font-size:13px;color:#cbd5e1;'></div>
        <div id='curSeatTotal' style='font-size:22px;font-weight:800;color:#6ee7b7;margin-top:4px;'></div>
        <div class='call-row'>
          <button class='btn-call btn-chk' onclick='sendCall(""checkout"")'>お会計依頼を送る</button>
          <button class='btn-call btn-stf' onclick='sendCall(""staff"")'>スタッフ呼出</button>
        </div>
      </div>
      <div class='card'>
        <div class='sec-ttl' style='margin-top:0;'>現在の注文明細</div>
        <div id='curOrderList'></div>
      </div>
      <div class='sec-ttl'>■ 追加注文メニュー</div>
      <div id='catBar' class='cat-bar'></div>
      <input id='menuSearch' class='search' placeholder='商品名で絞り込み...' oninput='renderMenu()'/>
      <select id='castSel' class='cast-sel'><option value='0'>担当キャスト：指定なし</option></select>
      <div id='menuList'></div>
    </div>
  </div>

  <div id='tabTimecard' class='hide'>
    <div class='tc-clock'>
      <div id='tcDate' class='tc-date'>--/--/--</div>
      <div id='tcClock' class='tc-time'>--:--</div>
      <div style='font-size:11px;color:#6ee7b7;margin-top:4px;'>店内Wi-Fi 当日QR認証済み</div>
    </div>
    <div class='sec-ttl'>■ スタッフ打刻（自分の名前から出勤・退勤）</div>
    <div id='staffList'></div>
  </div>

  <div id='tabShift' class='hide'>
    <div class='sec-ttl'>■ 月間シフト ＆ 勤怠実績</div>
    <div class='card'>
      <div style='display:flex;gap:8px;margin-bottom:8px;'>
        <select id='shiftStaffSel' class='cast-sel' style='margin:0;flex:1;' onchange='loadShift()'></select>
        <select id='shiftYmSel' class='cast-sel' style='margin:0;width:128px;' onchange='loadShift()'></select>
      </div>
      <table class='shift-tbl'>
        <thead><tr><th>日</th><th>シフト予定</th><th>出勤</th><th>退勤</th></tr></thead>
        <tbody id='shiftBody'></tbody>
      </table>
    </div>
  </div>
</div>

<div id='cartBar' class='cart-bar hide' onclick='submitOrder()'>
  <span id='cartSummary'>0点（¥0）</span>
  <span>注文を送信 →</span>
</div>

<div class='nav'>
  <button id='navHandy' class='nav-btn' onclick='switchTab(""handy"")'><span class='nav-ico'>🍸</span><span>ハンディ注文</span></button>
  <button id='navTimecard' class='nav-btn' onclick='switchTab(""timecard"")'><span class='nav-ico'>🕒</span><span>出退勤打刻</span></button>
  <button id='navShift' class='nav-btn' onclick='switchTab(""shift"")'><span class='nav-ico'>📅</span><span>シフト確認</span></button>
</div>

<script>
const TOKEN='" + safeToken + @"';
const TC_ONLY=" + tcOnlyJs + @";
let curTab='" + defaultTab + @"';
let state={seats:[],categories:[],items:[],staff:[]};
let tcData={staff:[],monthly:[]};
let selInvoiceId='';
let selCatId=0;
let cart={};

function esc(s){return String(s||'').replace(/[&<>""']/g,m=>({'&':'&amp;','<':'&lt;','>':'&gt;','""':'&quot;',""'"":'&#39;'}[m]));}
function yen(n){return '¥'+Number(n||0).toLocaleString('ja-JP');}
let toastTimer=null;
function showToast(msg,isErr){
  const el=document.getElementById('toast');
  el.textContent=msg; el.className='toast'+(isErr?' err':'');
  el.style.display='block';
  clearTimeout(toastTimer);
  toastTimer=setTimeout(()=>{el.style.display='none';},3600);
}
async function api(url,opts){
  opts=opts||{};
  opts.headers=Object.assign({'X-Mobile-Token':TOKEN,'Content-Type':'application/json'},opts.headers||{});
  const r=await fetch(url,opts);
  return await r.json();
}
function switchTab(t){
  if(TC_ONLY && t==='handy') t='timecard';
  curTab=t;
  document.getElementById('tabHandy').classList.toggle('hide',t!=='handy');
  document.getElementById('tabTimecard').classList.toggle('hide',t!=='timecard');
  document.getElementById('tabShift').classList.toggle('hide',t!=='shift');
  document.getElementById('navHandy').classList.toggle('act',t==='handy');
  document.getElementById('navTimecard').classList.toggle('act',t==='timecard');
  document.getElementById('navShift').classList.toggle('act',t==='shift');
  if(t!=='handy') document.getElementById('cartBar').classList.add('hide'); else updateCartBar();
  if(t==='timecard') loadTimecard();
  if(t==='shift') loadShift();
}
async function refreshAll(){
  try{
    const st=await api('/api/state?t='+encodeURIComponent(TOKEN));
    if(!st.ok){showToast(st.error||'通信エラー',true);return;}
    state=st;
    document.getElementById('shopName').textContent=st.shopName||'ObtaFen.Net';
    document.getElementById('openDot').className='dot'+(st.isOpen?'':' closed');
    document.getElementById('hdrSub').textContent=(st.isOpen?'営業中':'準備中')+' / 更新 '+st.serverTime;
    if(!TC_ONLY && st.allowHandy){
      if(!selCatId && st.categories.length>0) selCatId=st.categories[0].id;
      const castSel=document.getElementById('castSel');
      const prevCast=castSel.value;
      castSel.innerHTML='<option value=""0"">担当キャスト：指定なし</option>'+st.staff.map(x=>`<option value=""${x.id}"">担当：${esc(x.name)}</option>`).join('');
      if(prevCast) castSel.value=prevCast;
      renderSeats();
      if(selInvoiceId) renderSeatDetail();
    }
    if(curTab==='timecard') await loadTimecard();
    if(curTab==='shift') await loadShift();
  }catch(e){showToast('POSに接続できません。Wi-Fiを確認してください。',true);}
}
function renderSeats(){
  const g=document.getElementById('seatGrid');
  if(!state.isOpen){g.innerHTML='<div class=\""empty\"" style=\""grid-column:1/-1;\"">現在POSは閉店中（準備中）です。<br/>POSで「開店」すると座席が表示されます。</div>';return;}
  if(!state.seats.length){g.innerHTML='<div class=\""empty\"" style=\""grid-column:1/-1;\"">現在ご案内中の座席はありません。<br/>POSで席を開始するとここに表示されます。</div>';return;}
  g.innerHTML=state.seats.map(s=>`<div class=\""seat-card\"" onclick=\""openSeat('${esc(s.invoiceId)}')\"">
    <div class=\""seat-name\"">${esc(s.seatShortText||s.seatText||'座席')}</div>
    <div class=\""seat-cust\"">${esc(s.customerName||'お客様')} 様</div>
    <div class=\""seat-meta\""><span>${s.peopleCount}名 / ${s.elapsedMin}分</span><span>${s.items.length}明細</span></div>
    <div class=\""seat-amt\"">${yen(s.totalAmount)}</div>
  </div>`).join('');
}
function openSeat(invId){
  selInvoiceId=invId; cart={};
  document.getElementById('seatListView').classList.add('hide');
  document.getElementById('seatDetailView').classList.remove('hide');
  renderSeatDetail();
}
function closeSeat(){
  selInvoiceId=''; cart={};
  document.getElementById('seatDetailView').classList.add('hide');
  document.getElementById('seatListView').classList.remove('hide');
  updateCartBar();
}
function renderSeatDetail(){
  const s=state.seats.find(x=>x.invoiceId===selInvoiceId);
  if(!s){closeSeat();return;}
  document.getElementById('curSeatTitle').textContent=(s.seatShortText||s.seatText)+' / '+s.customerName+'様';
  document.getElementById('curSeatMeta').textContent=`${s.peopleCount}名・滞在 ${s.elapsedMin}分`+(s.nominationName?`・指名:${s.nominationName}`:'');
  document.getElementById('curSeatTotal').textContent='現在小計 '+yen(s.totalAmount);
  const ol=document.getElementById('curOrderList');
  ol.innerHTML=s.items.length?s.items.map(it=>`<div class=\""det-row\""><span>${esc(it.name)}${it.castName?' <small style=\""color:#fde68a;\"">('+esc(it.castName)+')</small>':''}</span><span>${it.qty>0?'×'+it.qty+' ':''}<b>${yen(it.total)}</b></span></div>`).join(''):'<div style=\""color:#94a3b8;font-size:13px;\"">まだ注文がありません</div>';
  document.getElementById('catBar').innerHTML=state.categories.map(c=>`<button class=\""cat-pill ${c.id===selCatId?'act':''}\"" onclick=\""selCat(${c.id})\"">${esc(c.name)}</button>`).join('');
  renderMenu();
}
function selCat(id){selCatId=id;renderSeatDetail();}
function renderMenu(){
  const q=(document.getElementById('menuSearch').value||'').trim().toLowerCase();
  const list=state.items.filter(it=>(q?it.name.toLowerCase().includes(q):it.categoryId===selCatId));
  const el=document.getElementById('menuList');
  if(!list.length){el.innerHTML='<div class=\""empty\"">該当するメニューがありません</div>';return;}
  el.innerHTML=list.map(it=>{
    const k=`${it.categoryId}_${it.subId}_${it.itemId}`;
    const qty=cart[k]?cart[k].qty:0;
    return `<div class=\""menu-item\"">
      <div><div class=\""mi-name\"">${it.favorite?'★ ':''}${esc(it.name)}</div><div class=\""mi-price\"">${yen(it.price)}</div></div>
      <div class=\""qty-box\"">
        ${qty>0?`<button class=\""qbtn\"" onclick=\""chgQty('${k}',-1)\"">−</button><span class=\""qval\"">${qty}</span>`:''}
        <button class=\""qbtn plus\"" onclick=\""chgQty('${k}',1)\"">＋</button>
      </div>
    </div>`;
  }).join('');
  updateCartBar();
}
function chgQty(key,delta){
  const parts=key.split('_').map(Number);
  const it=state.items.find(x=>x.categoryId===parts[0]&&x.subId===parts[1]&&x.itemId===parts[2]);
  if(!it)return;
  if(!cart[key]) cart[key]={categoryId:it.categoryId,subId:it.subId,itemId:it.itemId,price:it.price,qty:0};
  cart[key].qty+=delta;
  if(cart[key].qty<=0) delete cart[key];
  renderMenu();
}
function updateCartBar(){
  const vals=Object.values(cart);
  const bar=document.getElementById('cartBar');
  if(!selInvoiceId||!vals.length||curTab!=='handy'){bar.classList.add('hide');return;}
  const cnt=vals.reduce((a,b)=>a+b.qty,0);
  const amt=vals.reduce((a,b)=>a+b.qty*b.price,0);
  document.getElementById('cartSummary').textContent=`注文カート：${cnt}点（${yen(amt)}）`;
  bar.classList.remove('hide');
}
async function submitOrder(){
  const vals=Object.values(cart);
  if(!selInvoiceId||!vals.length)return;
  const castId=Number(document.getElementById('castSel').value||0);
  const payload={invoiceId:selInvoiceId,items:vals.map(v=>({categoryId:v.categoryId,subId:v.subId,itemId:v.itemId,qty:v.qty,castStaffId:castId}))};
  const res=await api('/api/order?t='+encodeURIComponent(TOKEN),{method:'POST',body:JSON.stringify(payload)});
  if(res.ok){cart={};showToast(res.message||'注文送信完了');await refreshAll();}
  else showToast(res.error||'注文送信エラー',true);
}
async function sendCall(callType){
  if(!selInvoiceId)return;
  const res=await api('/api/call?t='+encodeURIComponent(TOKEN),{method:'POST',body:JSON.stringify({invoiceId:selInvoiceId,callType:callType})});
  if(res.ok) showToast(res.message); else showToast(res.error||'送信エラー',true);
}
async function loadTimecard(){
  const res=await api('/api/timecard?t='+encodeURIComponent(TOKEN));
  if(!res.ok){showToast(res.error||'読込エラー',true);return;}
  tcData=res;
  document.getElementById('tcDate').textContent=res.todayDate;
  document.getElementById('tcClock').textContent=res.serverTime;
  const el=document.getElementById('staffList');
  el.innerHTML=res.staff.map(st=>{
    const stBadge=st.status===1?`<span class=\""badge b-in\"">出勤中 ${esc(st.enterTime)}〜</span>`
      :(st.status===2?`<span class=\""badge b-out\"">退勤済 ${esc(st.enterTime)}-${esc(st.exitTime)}</span>`:`<span class=\""badge b-wait\"">未出勤</span>`);
    const shBadge=st.shiftText?`<span class=\""badge ${st.isOff?'b-off':'b-sh'}\"">${esc(st.shiftText)}</span>`:'';
    const btn=st.status===0?`<button class=\""pbtn pbtn-in\"" onclick=\""punch(${st.id},'in',${esc(JSON.stringify(st.name))})\"">出勤打刻</button>`
      :(st.status===1?`<button class=\""pbtn pbtn-out\"" onclick=\""punch(${st.id},'out',${esc(JSON.stringify(st.name))})\"">退勤打刻</button>`
      :`<button class=\""pbtn pbtn-done\"" disabled>打刻済</button>`);
    return `<div class=\""staff-card\""><div><div style=\""font-size:16px;font-weight:800;\"">${esc(st.name)}${st.isHelper?' <small style=\""color:#c4b5fd;\"">【応援】</small>':''}</div><div style=\""margin-top:5px;\"">${stBadge}${shBadge}</div></div>${btn}</div>`;
  }).join('');
  populateShiftSelectors(res.staff);
}
async function punch(staffId,action,name){
  const label=action==='in'?'出勤':'退勤';
  if(!confirm(`${name} さんの【${label}打刻】を登録しますか？`))return;
  const res=await api('/api/timecard/punch?t='+encodeURIComponent(TOKEN),{method:'POST',body:JSON.stringify({staffId:staffId,action:action})});
  if(res.ok){showToast(res.message);await loadTimecard();}
  else showToast(res.error||'打刻エラー',true);
}
function populateShiftSelectors(staff){
  const sSel=document.getElementById('shiftStaffSel');
  if(!sSel.options.length && staff.length){
    sSel.innerHTML=staff.map(x=>`<option value=\""${x.id}\"">${esc(x.name)}</option>`).join('');
  }
  const ySel=document.getElementById('shiftYmSel');
  if(!ySel.options.length){
    const now=new Date();
    for(let i=0;i<2;i++){
      const d=new Date(now.getFullYear(),now.getMonth()+i,1);
      const ym=d.getFullYear()+String(d.getMonth()+1).padStart(2,'0');
      ySel.innerHTML+=`<option value=\""${ym}\"">${d.getFullYear()}年${d.getMonth()+1}月</option>`;
    }
  }
}
async function loadShift(){
  if(!document.getElementById('shiftStaffSel').options.length){
    const t0=await api('/api/timecard?t='+encodeURIComponent(TOKEN));
    if(t0.ok) populateShiftSelectors(t0.staff);
  }
  const sid=document.getElementById('shiftStaffSel').value||0;
  const ym=document.getElementById('shiftYmSel').value||'';
  if(!sid)return;
  const res=await api(`/api/timecard?t=${encodeURIComponent(TOKEN)}&ym=${encodeURIComponent(ym)}&staffId=${sid}`);
  if(!res.ok)return;
  document.getElementById('shiftBody').innerHTML=(res.monthly||[]).map(r=>{
    const cls=r.dowNum===6?'sat':(r.dowNum===0?'sun':'');
    return `<tr><td class=\""${cls}\""><b>${r.day}</b>(${esc(r.dow)})</td><td>${r.isOff?'<span style=\""color:#64748b;\"">公休</span>':esc(r.shift||'-')}</td><td style=\""color:#7dd3fc;\"">${esc(r.enter)}</td><td style=\""color:#fda4af;\"">${esc(r.exit)}</td></tr>`;
  }).join('');
}
if(TC_ONLY){document.getElementById('navHandy').classList.add('hide');}
switchTab(curTab);
refreshAll();
setInterval(()=>{if(curTab==='handy' && !Object.keys(cart).length) refreshAll();},15000);
</script>
</body>
</html>";
        }

        /// <summary>
        /// Returns the index of the first byte of CR LF CR LF within the first len bytes, or -1.
        /// Example: "GET / HTTP/1.1\r\n\r\n" returns 14.
        /// </summary>
        private static int FindHeaderEnd(byte[] buf, int len)
        {
            for (int i = 0; i <= len - 4; i++)
            {
                if (buf[i] == 13 && buf[i + 1] == 10 && buf[i + 2] == 13 && buf[i + 3] == 10) return i;
            }
            return -1;
        }

        /// <summary>
        /// Every JSON reply is sent as UTF-8 with an explicit charset, so phones read Japanese
        /// messages correctly.
        /// </summary>
        private static async Task WriteJsonAsync(NetworkStream stream, string status, string json)
        {
            await WriteResponseAsync(stream, status, "application/json; charset=utf-8", Encoding.UTF8.GetBytes(json));
        }

        /// <summary>
        /// Writes the status line and headers in ASCII, then the body. Content-Length is the byte
        /// count of the encoded body, not its character count, which matters for multi-byte UTF-8
        /// text. Connection: close matches the one-request-per-connection handling, and no-store
        /// keeps phones from showing cached state.
        /// </summary>
        private static async Task WriteResponseAsync(NetworkStream stream, string status, string contentType, byte[] body)
        {
            string header = $"HTTP/1.1 {status}\r\nContent-Type: {contentType}\r\nContent-Length: {body.Length}\r\nCache-Control: no-store\r\nConnection: close\r\n\r\n";
            byte[] headerBytes = Encoding.ASCII.GetBytes(header);
            await stream.WriteAsync(headerBytes, 0, headerBytes.Length);
            if (body.Length > 0) await stream.WriteAsync(body, 0, body.Length);
            await stream.FlushAsync();
        }

        /// <summary>
        /// Keys compare case-insensitively, and later duplicates overwrite earlier ones; a part
        /// without '=' maps to an empty value. In values, '+' becomes a space before
        /// percent-decoding, so "a=b+c" gives "b c" while "%2B" stays a literal plus.
        /// </summary>
        private static Dictionary<string, string> ParseQueryString(string query)
        {
            Dictionary<string, string> dict = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
            if (string.IsNullOrEmpty(query)) return dict;
            foreach (string part in query.Split('&'))
            {
                if (string.IsNullOrEmpty(part)) continue;
                int eq = part.IndexOf('=');
                if (eq < 0) dict[Uri.UnescapeDataString(part)] = string.Empty;
                else dict[Uri.UnescapeDataString(part.Substring(0, eq))] = Uri.UnescapeDataString(part.Substring(eq + 1).Replace('+', ' '));
            }
            return dict;
        }

        private static string JsonQuote(string s)
        {
            if (s == null) return "\"\"";
            StringBuilder sb = new StringBuilder(s.Length + 2);
            sb.Append('"');
            foreach (char c in s)
            {
                switch (c)
                {
                    case '"': sb.Append("\\\""); break;
                    case '\\': sb.Append("\\\\"); break;
                    case '\r': sb.Append("\\r"); break;
                    case '\n': sb.Append("\\n"); break;
                    case '\t': sb.Append("\\t"); break;
                    default:
                        if (c < 0x20) sb.AppendFormat("\\u{0:x4}", (int)c);
                        else sb.Append(c);
                        break;
                }
            }
            sb.Append('"');
            return sb.ToString();
        }

        /// <summary>
        /// Finds the first "key": "value" pair anywhere in the text by regex instead of parsing
        /// JSON, so nesting is ignored and the first match wins. Escapes in the value are undone
        /// with Regex.Unescape. A missing key or a non-string value returns empty.
        /// </summary>
        private static string ExtractJsonString(string json, string key)
        {
            if (string.IsNullOrEmpty(json) || string.IsNullOrEmpty(key)) return string.Empty;
            Match m = Regex.Match(json, "\"" + Regex.Escape(key) + "\"\\s*:\\s*\"((?:\\\\.|[^\"\\\\])*)\"");
            return m.Success ? Regex.Unescape(m.Groups[1].Value) : string.Empty;
        }

        /// <summary>
        /// Finds the first "key": followed by an optional minus and digits. Example: "staffId": 12
        /// gives 12, and 12.5 also gives 12 since only digits are taken. A quoted "12" or a value
        /// too large for int gives 0.
        /// </summary>
        private static int ExtractJsonInt(string json, string key)
        {
            if (string.IsNullOrEmpty(json) || string.IsNullOrEmpty(key)) return 0;
            Match m = Regex.Match(json, "\"" + Regex.Escape(key) + "\"\\s*:\\s*(-?\\d+)");
            return m.Success && int.TryParse(m.Groups[1].Value, out int v) ? v : 0;
        }

        /// <summary>
        /// Takes the text between "items": [ and the first ] after it, then each brace-free {...}
        /// object inside it. Objects that contain nested braces are not matched. Non-positive qty
        /// becomes 1, and entries without positive categoryId and itemId are dropped. Example:
        /// [{"categoryId":3,"subId":0,"itemId":7,"qty":2}] yields one request.
        /// </summary>
        private static List<MobileOrderItemRequest> ParseOrderItemsArray(string json)
        {
            List<MobileOrderItemRequest> res = new List<MobileOrderItemRequest>();
            if (string.IsNullOrEmpty(json)) return res;
            Match m = Regex.Match(json, "\"items\"\\s*:\\s*\\[(.*?)\\]", RegexOptions.Singleline);
            if (!m.Success) return res;
            MatchCollection mc = Regex.Matches(m.Groups[1].Value, @"\{[^\{\}]+\}");
            foreach (Match mm in mc)
            {
                string obj = mm.Value;
                MobileOrderItemRequest req = new MobileOrderItemRequest
                {
                    CategoryId = ExtractJsonInt(obj, "categoryId"),
                    SubId = ExtractJsonInt(obj, "subId"),
                    ItemId = ExtractJsonInt(obj, "itemId"),
                    Qty = ExtractJsonInt(obj, "qty"),
                    CastStaffId = ExtractJsonInt(obj, "castStaffId")
                };
                if (req.Qty <= 0) req.Qty = 1;
                if (req.CategoryId > 0 && req.ItemId > 0) res.Add(req);
            }
            return res;
        }
    }
}
