using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace CydaVia
{
    /// <summary>
    /// A Shell in this process, as Program makes it, with a home folder of its own. The engine's
    /// questions are answered as the test says: by default closed, and the folder cancelled.
    /// </summary>
    sealed class Tray : IDisposable
    {
        public static string NewHome()
        {
            string home = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
            Directory.CreateDirectory(home);
            // Mono reads the local application data from here at every call.
            Environment.SetEnvironmentVariable("XDG_DATA_HOME", home);
            return home;
        }

        // The program's start, as the command line reaches it.
        public static int Run(params string[] args)
        {
            return (int)typeof(Shell).Assembly.EntryPoint.Invoke(null, new object[] { args });
        }

        public static object Call(string method, params object[] args)
        {
            return typeof(Shell).GetMethod(method, BindingFlags.NonPublic | BindingFlags.Static).Invoke(null, args);
        }

        public readonly string Home = NewHome();
        public readonly Shell Shell;
        public bool Ended;
        public int Pick;
        public string Folder;
        readonly System.Windows.Forms.Timer answerer = new System.Windows.Forms.Timer();

        public Tray(params string[] args)
        {
            answerer.Interval = 50;
            answerer.Tick += (s, e) => Answer();
            answerer.Start();
            Shell = new Shell(Options.Parse(args));
            Shell.ThreadExit += (s, e) => Ended = true;
        }

        public string Dir { get { return Path.Combine(Home, "CydaVia"); } }
        public LogForm Window { get { return Get<LogForm>("window"); } }
        public NotifyIcon Coin { get { return Get<NotifyIcon>("tray"); } }
        public string Log { get { return Window.Box.Text; } }

        public T Get<T>(string field)
        {
            return (T)typeof(Shell).GetField(field, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(Shell);
        }

        public ToolStripItem Item(string text)
        {
            return Coin.ContextMenuStrip.Items.Cast<ToolStripItem>().First(i => i.Text == text);
        }

        public void Said(string text)
        {
            Until(() => Log.Contains(text), "the window to say " + text + "; it says:\n" + Log);
        }

        // Pumps the message loop until what the test waits for is there.
        public static void Until(Func<bool> done, string what)
        {
            var clock = Stopwatch.StartNew();
            while (!done())
            {
                Assert.True(clock.Elapsed.TotalSeconds < 30, "no " + what);
                Application.DoEvents();
                Thread.Sleep(10);
            }
        }

        static IEnumerable<Control> All(Control c)
        {
            foreach (Control k in c.Controls)
            {
                yield return k;
                foreach (var d in All(k)) yield return d;
            }
        }

        // Runs inside the questions' own modal loops.
        void Answer()
        {
            foreach (Form f in Application.OpenForms.Cast<Form>().ToArray())
            {
                if (!f.Visible || f is LogForm) continue;
                var buttons = All(f).OfType<Button>().ToList();
                var tree = All(f).OfType<TreeView>().FirstOrDefault();
                if (f is ChooseForm && Pick > 0) buttons[Pick - 1].PerformClick();
                else if (f is ChooseForm) f.Close();
                else if (tree == null) continue; // the coin's balloon
                else if (Folder == null) buttons.First(b => b.Text == "Cancel").PerformClick();
                else
                {
                    tree.SelectedNode = tree.Nodes[0].Nodes.Cast<TreeNode>().First(n => n.Text == Folder);
                    buttons.First(b => b.Text == "OK").PerformClick();
                }
            }
        }

        public void Dispose()
        {
            if (!Ended)
            {
                Item("Quit").PerformClick();
                Until(() => Ended, "end after Quit");
            }
            answerer.Dispose();
            Window.Dispose();
        }
    }
}
