// Shared test support: a temporary working folder with DB/ (DataAccess resolves every database
// against the working directory), and an answerer that closes the program's modal dialogs.
using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Xunit;

// The working directory and CommonProperties are process-wide, so tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace ObtaFen.Net.Tests
{
    public sealed class TempWorkDir : IDisposable
    {
        private readonly string _previous = Directory.GetCurrentDirectory();

        public string Root { get; }
        public string DbDir => Path.Combine(Root, "DB");

        /// <summary>
        /// Makes a fresh folder with DB/ and enters it. With copyTemplates the DB/*.db files that the
        /// build made beside the tests are copied in, as a new install has them.
        /// </summary>
        public TempWorkDir(bool copyTemplates = false)
        {
            Root = Path.Combine(Path.GetTempPath(), "obtafen-test-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(DbDir);
            if (copyTemplates)
            {
                string src = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "DB");
                foreach (var f in Directory.GetFiles(src, "*.db"))
                    File.Copy(f, Path.Combine(DbDir, Path.GetFileName(f)));
            }
            Directory.SetCurrentDirectory(Root);
        }

        public void Dispose()
        {
            Directory.SetCurrentDirectory(_previous);
            System.Data.SQLite.SQLiteConnection.ClearAllPools();
            try { Directory.Delete(Root, true); } catch { }
        }
    }

    /// <summary>
    /// While alive, a UI timer on the test thread looks for an open form of type T (a modal dialog
    /// runs its own message loop, so the timer ticks inside it) and lets <c>act</c> answer it.
    /// </summary>
    public sealed class DialogAnswerer<T> : IDisposable where T : Form
    {
        private readonly Timer _timer = new Timer { Interval = 100 };
        public int Answered { get; private set; }
        public string LastText { get; private set; }

        public DialogAnswerer(Action<T> act)
        {
            _timer.Tick += (s, e) =>
            {
                var form = Application.OpenForms.OfType<T>().FirstOrDefault(f => f.Visible);
                if (form == null) return;
                Answered++;
                LastText = string.Join("\n", form.Controls.Cast<Control>().Select(c => c.Text));
                act(form);
            };
            _timer.Start();
        }

        /// <summary>Clicks the button with the given caption on the dialog.</summary>
        public static DialogAnswerer<T> Click(string caption) => new DialogAnswerer<T>(f =>
        {
            var button = AllControls(f).OfType<Button>().FirstOrDefault(b => b.Text == caption);
            if (button != null) button.PerformClick();
        });

        public static System.Collections.Generic.IEnumerable<Control> AllControls(Control root)
        {
            foreach (Control c in root.Controls)
            {
                yield return c;
                foreach (var d in AllControls(c)) yield return d;
            }
        }

        public void Dispose()
        {
            _timer.Stop();
            _timer.Dispose();
        }
    }
}
