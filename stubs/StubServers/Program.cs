/*
 * Starts the stand-in servers (listening on 127.0.0.1 only).
 * Usage: mono StubServers.exe <service>[=port] ...
 *   line=18601       LINE Messaging API (push / broadcast)
 *   slackhook=18602  Slack incoming webhook
 *   smtp=18625       SMTP receiver
 *   slackapi=18603   Slack Web API (photo import; images in ./slack/<channel ID>/, token from SLACK_BOT_TOKEN)
 *   gemini=18604     Gemini generateContent (reads the image with tesseract)
 *   update=18701     update server (latest.json and the installer, ./updates folder)
 *   cloud=18702      encrypted cloud backup (/api/v1/backups)
 *   jan=18703        JAN lookup (Yahoo! Shopping / JANCODE LOOKUP)
 * Ctrl+C ends it.
 */
using System;
using System.Threading;

namespace StubServers
{
    public static class Program
    {
        public static void Main(string[] args)
        {
            foreach (string a in args)
            {
                string[] p = a.Split('=');
                int port = p.Length > 1 ? int.Parse(p[1]) : 0;
                switch (p[0].ToLowerInvariant())
                {
                    case "line": Console.WriteLine("LINE: " + new LineStub(port > 0 ? port : 18601) { Log = Console.WriteLine }.Start()); break;
                    case "slackhook": Console.WriteLine("Slack webhook: " + new SlackWebhookStub(port > 0 ? port : 18602) { Log = Console.WriteLine }.Start()); break;
                    case "smtp": Console.WriteLine("SMTP: " + new SmtpStub(port > 0 ? port : 18625) { Log = Console.WriteLine }.Start()); break;
                    case "slackapi": Console.WriteLine("Slack API: " + new SlackApiStub(port > 0 ? port : 18603, System.IO.Path.GetFullPath("slack"), Environment.GetEnvironmentVariable("SLACK_BOT_TOKEN") ?? SlackApiStub.DefaultToken).Start()); break;
                    case "gemini": Console.WriteLine("Gemini: " + new GeminiStub(port > 0 ? port : 18604).Start()); break;
                    case "update": Console.WriteLine("Update: " + ((UpdateStub)new UpdateStub(null).Start(port > 0 ? port : 18701)).ManifestUrl); break;
                    case "cloud": Console.WriteLine("Cloud backup: " + new CloudBackupStub(null).Start(port > 0 ? port : 18702).BaseUrl); break;
                    case "jan": Console.WriteLine("JAN lookup: " + new JanLookupStub().Start(port > 0 ? port : 18703).BaseUrl); break;
                    default: Console.Error.WriteLine("不明なサービス: " + p[0]); break;
                }
            }
            Thread.Sleep(Timeout.Infinite);
        }
    }
}
