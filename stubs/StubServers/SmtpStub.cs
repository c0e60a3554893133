/*
 * Stand-in for an SMTP receiver (127.0.0.1, plain text only, no STARTTLS). It answers EHLO/HELO,
 * AUTH LOGIN/PLAIN (any credentials accepted), MAIL, RCPT, DATA, RSET, NOOP and QUIT, and keeps
 * the mails received in Messages (turn SSL off in the program's mail settings).
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;

namespace StubServers
{
    public class SmtpStub
    {
        public class Mail
        {
            public string From = "";
            public List<string> To = new List<string>();
            /// <summary>ヘッダーと本文（DATA の内容）</summary>
            public string Data = "";
        }

        private readonly TcpListener _listener;
        public int Port { get; }
        public List<Mail> Messages { get; } = new List<Mail>();
        /// <summary>受信の記録先（Program はコンソール）</summary>
        public Action<string> Log { get; set; }

        public SmtpStub(int port) { Port = port; _listener = new TcpListener(IPAddress.Loopback, port); }

        public string Start()
        {
            _listener.Start();
            new Thread(() =>
            {
                while (true)
                {
                    TcpClient c;
                    try { c = _listener.AcceptTcpClient(); } catch { return; }
                    new Thread(() => Session(c)) { IsBackground = true }.Start();
                }
            }) { IsBackground = true }.Start();
            return "127.0.0.1:" + Port;
        }

        public void Stop() { try { _listener.Stop(); } catch { } }

        private void Session(TcpClient client)
        {
            using (client)
            using (var s = client.GetStream())
            {
                var r = new StreamReader(s, Encoding.ASCII);
                var w = new StreamWriter(s, Encoding.ASCII) { NewLine = "\r\n", AutoFlush = true };
                w.WriteLine("220 127.0.0.1 ESMTP stub");
                var m = new Mail();
                string line;
                while ((line = r.ReadLine()) != null)
                {
                    string cmd = line.Length >= 4 ? line.Substring(0, 4).ToUpperInvariant() : line.ToUpperInvariant();
                    switch (cmd)
                    {
                        case "EHLO": w.WriteLine("250-127.0.0.1"); w.WriteLine("250-AUTH LOGIN PLAIN"); w.WriteLine("250 8BITMIME"); break;
                        case "HELO": w.WriteLine("250 127.0.0.1"); break;
                        case "AUTH":
                            if (line.ToUpperInvariant().Contains("LOGIN"))
                            {
                                w.WriteLine("334 VXNlcm5hbWU6"); r.ReadLine();
                                w.WriteLine("334 UGFzc3dvcmQ6"); r.ReadLine();
                            }
                            else if (line.Trim().Split(' ').Length < 3) { w.WriteLine("334 "); r.ReadLine(); }
                            w.WriteLine("235 2.7.0 Authentication successful");
                            break;
                        case "MAIL": m = new Mail { From = Addr(line) }; w.WriteLine("250 OK"); break;
                        case "RCPT": m.To.Add(Addr(line)); w.WriteLine("250 OK"); break;
                        case "DATA":
                            if (m.To.Count == 0) { w.WriteLine("503 need RCPT"); break; }
                            w.WriteLine("354 End data with <CR><LF>.<CR><LF>");
                            var sb = new StringBuilder();
                            while ((line = r.ReadLine()) != null && line != ".")
                                sb.Append(line.StartsWith("..") ? line.Substring(1) : line).Append("\r\n");
                            m.Data = sb.ToString();
                            lock (Messages) Messages.Add(m);
                            Log?.Invoke("SMTP " + m.From + " -> " + string.Join(",", m.To) + "\r\n" + m.Data);
                            m = new Mail();
                            w.WriteLine("250 OK queued");
                            break;
                        case "RSET": m = new Mail(); w.WriteLine("250 OK"); break;
                        case "NOOP": w.WriteLine("250 OK"); break;
                        case "QUIT": w.WriteLine("221 Bye"); return;
                        default: w.WriteLine("502 Command not implemented"); break;
                    }
                }
            }
        }

        private static string Addr(string line)
        {
            int a = line.IndexOf('<'), b = line.IndexOf('>');
            return a >= 0 && b > a ? line.Substring(a + 1, b - a - 1) : line.Substring(line.IndexOf(':') + 1).Trim();
        }
    }
}
