using System;
using System.Diagnostics;
using System.Reflection;
using System.Windows.Forms;
using Microsoft.Win32;
using ObtaFen.Net.Classes;
using ObtaFen.Net.Forms;
using Xunit;

namespace ObtaFen.Net.Tests
{
    public class StartTests
    {
        private const string DataKey = @"Software\ObtaFen\data";

        /// <summary>Sets a value under HKCU\Software\ObtaFen\data and puts the old one back afterwards.</summary>
        private sealed class RegValue : IDisposable
        {
            private readonly string _name;
            private readonly object _old;

            public RegValue(string name, object value)
            {
                _name = name;
                _old = Functions.GetRegistry(name);
                Registry.SetValue(@"HKEY_CURRENT_USER\" + DataKey, name, value);
            }

            public void Dispose()
            {
                using (var key = Registry.CurrentUser.OpenSubKey(DataKey, true))
                {
                    if (_old == null) key?.DeleteValue(_name, false);
                    else key?.SetValue(_name, _old);
                }
            }
        }

        private static T Field<T>(Form form, string name) =>
            (T)form.GetType().GetField(name, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(form);

        [Fact]
        public void FormPos_FirstStartOpensTheDay()
        {
            using (new TempWorkDir(copyTemplates: true))
            using (new RegValue("SHOP_ID", "1"))
            using (new RegValue("UPDATE_AUTO_CHECK", 0))
            using (var yes = DialogAnswerer<FormMessageBox>.Click("はい"))
            using (var pos = new FormPos())
            {
                pos.Show();
                var watch = Stopwatch.StartNew();
                while (!Field<Control>(pos, "ButtonClose").Enabled && watch.Elapsed < TimeSpan.FromSeconds(30))
                    Application.DoEvents();

                string day = CommonProperties.CurrentDate;
                Assert.Contains("営業を開始します", yes.LastText);
                Assert.Equal(BusinessDayHelper.DateToDatabaseName(day), CommonProperties.CurrentDatabase);
                Assert.Equal("0", DataAccess.SelectOne("SELECT BILLED FROM M_INVOICE WHERE INVOICE_ID = @D", [DataAccess.CreateParameter("@D", day)]));
                Assert.False(Field<Control>(pos, "ButtonOpen").Enabled);
                Assert.True(Field<Control>(pos, "ButtonClose").Enabled);
                pos.Close();
            }
        }
    }
}
