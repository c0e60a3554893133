// Settings, app update, local and cloud backups, licence signatures and the phone link.
using System;
using System.Data.SQLite;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading.Tasks;
using System.Windows.Forms;
using ObtaFen.Net.Classes;
using ObtaFen.Net.Forms;
using StubServers;
using Xunit;

namespace ObtaFen.Net.Tests
{
    /// <summary>
    /// These tests switch process-wide static hooks such as DisableRegistryForTest and reset them
    /// in finally blocks, since a static left set would carry over into tests run later in the same
    /// process.
    /// </summary>
    public class SettingsUpdateBackupTests
    {
        /// <summary>A migrated master DB with its seeds, as the program has after the first start.</summary>
        private static void MasterDb()
        {
            CommonProperties.MasterDatabase = "ShopMaster.db";
            Assert.True(ItemMasterMigration.EnsureMigrated("ShopMaster.db"));
        }

        /// <summary>
        /// Same reflection lookup as the reservation tests use: non-public instance fields only,
        /// failing with a NullReferenceException when the name is absent.
        /// </summary>
        private static T Field<T>(object o, string name) =>
            (T)o.GetType().GetField(name, System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(o);

        [Fact]
        public void FormSetting_OkSavesServiceFeeBlockAndPercent()
        {
            using (new TempWorkDir(copyTemplates: true))
            {
                MasterDb();
                // The using block disposes the form before the checks, so the OK click itself must
                // have written both values.
                using (var f = new FormSetting())
                {
                    f.Show();
                    Field<RadioButton>(f, "RadioButtonEx_ServiceFeeOn").Checked = true;
                    Field<NumericUpDown>(f, "NumericUpDown_ServiceFee").Value = 10;
                    Field<Button>(f, "ButtonOK").PerformClick();
                }
                // Both checks read master rows keyed by 93: the switch as USE 1 and the percent as
                // PRICE 10.
                Assert.Equal("1", DataAccess.SelectOne("SELECT USE FROM M_SHOP_SETTING WHERE ID = 93"));
                Assert.Equal("10", DataAccess.SelectOne("SELECT PRICE FROM M_SYSTEM_FEE WHERE FEE_TYPE_ID = 93 AND FEE_SUB_ID = 1"));
            }
        }

        [Fact]
        public void LocalBackup_ZipRestoresIntoAnotherDbFolder()
        {
            using (var w = new TempWorkDir(copyTemplates: true))
            {
                MasterDb();
                // A marker MEMO is written so the restored copy can be recognized.
                DataAccess.Execute("UPDATE M_SHOP_SETTING SET MEMO = 'backup-me' WHERE ID = 91");
                DatabaseBackupManager.DisableRegistryForTest = true;
                try
                {
                    // With an empty SecondaryDir only one zip is produced, as SavedPaths.Single
                    // below requires.
                    var r = DatabaseBackupManager.CreateBackupNow(new BackupSettings { PrimaryDir = Path.Combine(w.Root, "bk"), SecondaryDir = "" });
                    Assert.True(r.Success, r.GetShortReport());

                    // The restore target is redirected to a fresh folder so the check reads the
                    // restored copy, not the live file.
                    DatabaseBackupManager.CustomDbDirectoryForTest = Path.Combine(w.Root, "restored");
                    var rr = DatabaseBackupManager.RestoreFromBackupZip(r.SavedPaths.Single());
                    Assert.True(rr.Success, rr.ErrorMessage);
                    // ReadMemo opens the file by path with a plain SQLiteConnection, bypassing
                    // DataAccess and its DB folder.
                    Assert.Equal("backup-me", ReadMemo(Path.Combine(w.Root, "restored", "ShopMaster.db")));
                }
                finally
                {
                    DatabaseBackupManager.DisableRegistryForTest = false;
                    DatabaseBackupManager.CustomDbDirectoryForTest = null;
                }
            }
        }

        private static string ReadMemo(string dbPath)
        {
            using (var c = new SQLiteConnection("Data Source=" + dbPath))
            using (var cmd = new SQLiteCommand("SELECT MEMO FROM M_SHOP_SETTING WHERE ID = 91", c))
            {
                c.Open();
                // ExecuteScalar gives null when no row matches, and ?. passes that through as a
                // null string.
                return cmd.ExecuteScalar()?.ToString();
            }
        }

        [Fact]
        public async Task CloudBackup_RefusedWithoutActivatedLicence_EncryptionNeedsThePassphrase()
        {
            using (var w = new TempWorkDir(copyTemplates: true))
            using (var stub = new CloudBackupStub(Path.Combine(w.Root, "cloud")))
            {
                MasterDb();
                DataAccess.Execute("UPDATE M_SHOP_SETTING SET MEMO = 'in-the-cloud' WHERE ID = 91");
                stub.Start();
                // Registry access is disabled and the online check forced true, so the licence
                // check is what the upload meets.
                CloudBackupManager.DisableRegistryForTest = true;
                CloudBackupManager.OverrideOnlineForTest = true;
                try
                {
                    // The licence stays in force: without an activated key nothing reaches the server.
                    var s = new CloudBackupSettings { Enabled = true, EndpointUrl = stub.BaseUrl, Passphrase = "correct-horse" };
                    var up = await CloudBackupManager.UploadBackupAsync(s);
                    Assert.False(up.Success);
                    Assert.Contains("ライセンス", up.Message);
                    // The check passes whether the cloud folder was never created or exists with
                    // no files in it.
                    Assert.False(Directory.Exists(Path.Combine(w.Root, "cloud")) && Directory.EnumerateFiles(Path.Combine(w.Root, "cloud"), "*", SearchOption.AllDirectories).Any());

                    // Encryption is tested directly on the master file, apart from the refused
                    // upload.
                    string db = Path.Combine(w.DbDir, "ShopMaster.db"), enc = Path.Combine(w.Root, "m.enc"), back = Path.Combine(w.Root, "m.db");
                    CloudBackupManager.EncryptFile(db, enc, "correct-horse");
                    // A wrong passphrase must make DecryptFile throw.
                    Assert.ThrowsAny<Exception>(() => CloudBackupManager.DecryptFile(enc, back, "wrong-passphrase"));
                    CloudBackupManager.DecryptFile(enc, back, "correct-horse");
                    // Reading the marker back from the decrypted file shows the round trip yields
                    // a working SQLite database.
                    Assert.Equal("in-the-cloud", ReadMemo(back));
                }
                finally
                {
                    CloudBackupManager.DisableRegistryForTest = false;
                    CloudBackupManager.OverrideOnlineForTest = null;
                }
            }
        }

        [Fact]
        public async Task Update_CheckFindsNewerVersion_DownloadVerifiedAndTamperRefused()
        {
            using (var w = new TempWorkDir(copyTemplates: true))
            using (var stub = new UpdateStub(Path.Combine(w.Root, "updates")))
            {
                Directory.CreateDirectory(Path.Combine(w.Root, "updates"));
                // The 9.1.0 installer gets recognizable bytes so the download can be compared byte
                // for byte; the 1.5.0 one is only three zero bytes.
                byte[] setup = Encoding.ASCII.GetBytes("installer 9.1.0");
                File.WriteAllBytes(Path.Combine(w.Root, "updates", "ObtaFenNet_Setup_v9.1.0.exe"), setup);
                File.WriteAllBytes(Path.Combine(w.Root, "updates", "ObtaFenNet_Setup_v1.5.0.exe"), new byte[3]);
                stub.Start();
                // Pinning the current version at 1.2.0 makes both served installers newer, and the
                // check must pick 9.1.0.
                UpdateManager.OverrideCurrentVersionForTest = "1.2.0";
                OwnerReportManager.ForceOnlineStateForTest = true;
                try
                {
                    var r = await UpdateManager.CheckForUpdateAsync(stub.ManifestUrl);
                    Assert.True(r.HasUpdate, r.Message);
                    Assert.Equal("9.1.0", r.Manifest.Version);

                    var d = await UpdateManager.DownloadAndVerifyInstallerAsync(r.Manifest);
                    Assert.True(d.Success, d.ErrorMessage);
                    Assert.Equal(setup, File.ReadAllBytes(d.DownloadedFilePath));

                    // After the manifest's Sha256 is overwritten, the same download must fail, and
                    // the file from the earlier successful download must no longer exist.
                    r.Manifest.Sha256 = new string('0', 64);
                    var bad = await UpdateManager.DownloadAndVerifyInstallerAsync(r.Manifest);
                    Assert.False(bad.Success);
                    Assert.False(File.Exists(d.DownloadedFilePath));
                }
                finally
                {
                    UpdateManager.OverrideCurrentVersionForTest = string.Empty;
                    OwnerReportManager.ForceOnlineStateForTest = null;
                }
            }
        }

        [Fact]
        public void Licence_ForgedTokenIsRefusedBySignatureCheck()
        {
            // Base64url without padding: the trailing = signs removed and + and / swapped for -
            // and _.
            string B64(byte[] b) => Convert.ToBase64String(b).TrimEnd('=').Replace('+', '-').Replace('/', '_');
            // The pipe-separated payload carries this machine's device id; the expected error
            // names the electronic signature (電子署名).
            string payload = "1|ACT|" + LicenseManager.GetDeviceId() + "|STD|20991231|LIC-0001|テスト店";
            var sig = new byte[64];
            // Random seeded with 1 gives the same 64 signature bytes on every run.
            new Random(1).NextBytes(sig);
            string forged = "MPN1." + B64(Encoding.UTF8.GetBytes(payload)) + "." + B64(sig);

            Assert.False(LicenseManager.TryParseAndVerifyToken(forged, out _, out string err));
            Assert.Contains("電子署名", err);
        }

        [Fact]
        public void PhoneLink_ServesStateAndTakesOrderIntoDetail()
        {
            using (new TempWorkDir(copyTemplates: true))
            {
                MasterDb();
                File.Copy(Path.Combine("DB", "data.db"), Path.Combine("DB", "202601.db"));
                // The copied template is migrated before use so the month file has the tables the
                // phone link writes to.
                ItemMasterMigration.EnsureTransactionDbMigrated("202601.db");
                DataAccess.Execute("INSERT INTO T_INVOICE (INVOICE_ID, CUSTOMER_NAME, SEAT_TEXT, SEAT_SHORT_TEXT, ACCOUNTED, DELETE_FLG, UNCOLLECTED, TOTAL_AMOUNT) VALUES ('2026011501', '山田', 'テーブル1', 'T1', 0, 0, 0, 0)", "202601.db");
                // Any item with a positive CATEGORY_ID serves; its PRICE is used to check the
                // invoice total afterwards.
                var item = DataAccess.Select("SELECT CATEGORY_ID, SUB_ID, ITEM_ID, PRICE FROM V_ITEM_LIST WHERE CATEGORY_ID > 0 LIMIT 1", "ShopMaster.db").Rows[0];

                MobileLinkServer.DisableRegistryForTest = true;
                var server = new MobileLinkServer
                {
                    OverrideMasterDbForTest = "ShopMaster.db",
                    OverrideTxDbForTest = "202601.db",
                    OverrideBusinessDateForTest = "20260115",
                    OverrideShopOpenForTest = true
                };
                server.Settings.AutoPrintOrderSlip = false;
                try
                {
                    // LastError becomes the assertion message if the server fails to start; the
                    // URL uses ActivePort instead of the number asked for.
                    Assert.True(server.Start(18480), server.LastError);
                    string url = "http://127.0.0.1:" + server.ActivePort;
                    using (var web = new WebClient { Encoding = Encoding.UTF8 })
                    {
                        // The state request passes the token in the t query parameter, while the
                        // order below sends it in the X-Mobile-Token header.
                        string state = web.DownloadString(url + "/api/state?t=" + server.HandyToken);
                        Assert.Contains("\"invoiceId\":\"2026011501\"", state);

                        web.Headers["X-Mobile-Token"] = server.HandyToken;
                        web.Headers[HttpRequestHeader.ContentType] = "application/json";
                        string order = web.UploadString(url + "/api/order", "{\"invoiceId\":\"2026011501\",\"items\":[{\"categoryId\":" + item["CATEGORY_ID"]
                            + ",\"subId\":" + item["SUB_ID"] + ",\"itemId\":" + item["ITEM_ID"] + ",\"qty\":2,\"castStaffId\":0}]}");
                        Assert.Contains("\"ok\":true", order);
                    }
                    // The invoice starts at TOTAL_AMOUNT 0, so after the order it equals PRICE × 2
                    // for the single item ordered.
                    Assert.Equal("2", DataAccess.SelectOne("SELECT NOW_AMOUNT FROM T_DETAIL WHERE INVOICE_ID = '2026011501'", "202601.db"));
                    Assert.Equal((Convert.ToInt64(item["PRICE"]) * 2).ToString(), DataAccess.SelectOne("SELECT TOTAL_AMOUNT FROM T_INVOICE WHERE INVOICE_ID = '2026011501'", "202601.db"));
                }
                finally
                {
                    // Stopping the server in finally runs even after a failed assertion.
                    server.Stop();
                    MobileLinkServer.DisableRegistryForTest = false;
                }
            }
        }
    }
}
