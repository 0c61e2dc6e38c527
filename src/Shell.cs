using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Reflection;
using System.Text;
using System.Web.Script.Serialization;
using System.Windows.Forms;

namespace CydaVia
{
    /// <summary>
    /// The tray's life: it owns the engine process, its window and coin, and ends the message loop
    /// through Finish, which sets ExitCode first.
    /// </summary>
    sealed class Shell : ApplicationContext
    {
        const string RunKey = "Software\\Microsoft\\Windows\\CurrentVersion\\Run";
        const string RunName = "CopperCourier";
        const string OldRunName = "CydaVia Companion";
        const string OwnKey = "Software\\CydaVia\\Companion";

        /// <summary>
        /// Set while the two startup checkboxes are updated from code, so their change events do
        /// not write the choice back.
        /// </summary>
        bool settingStartup;

        readonly Options o;
        readonly Icon small, large;
        readonly NotifyIcon tray;
        readonly LogForm window;
        readonly ToolStripMenuItem connectItem, startupItem, againItem;
        readonly System.Windows.Forms.Timer watchdog;
        readonly System.Threading.EventWaitHandle quitAsked;

        System.Windows.Forms.Timer killTimer;
        System.Windows.Forms.Timer keyTimer;
        Process engine;
        Stream toEngine;
        bool quitting, stopped, toldHidden;
        bool keysSent;
        int keyAt;

        public int ExitCode;

        // The last version of the program this copy wrote down, in the home folder.
        static string VerFile(Options o)
        {
            return Path.Combine(o.HomeDir(), "tray.ver");
        }

        static Version Mine()
        {
            return typeof(Shell).Assembly.GetName().Version;
        }

        public static bool OlderIsRunning(Options o)
        {
            var then = new Version(0, 0, 0, 0);
            try { then = new Version(File.ReadAllText(VerFile(o)).Trim()); }
            catch (Exception) { }
            return Mine() > then;
        }

        static void SayVersion(Options o)
        {
            try { Directory.CreateDirectory(o.HomeDir()); File.WriteAllText(VerFile(o), Mine().ToString()); }
            catch (Exception) { }
        }

        readonly JavaScriptSerializer json = new JavaScriptSerializer();
        readonly List<string> said = new List<string>();

        public Shell(Options options)
        {
            o = options;
            small = LoadIcon(SystemInformation.SmallIconSize);
            large = LoadIcon(SystemInformation.IconSize);
            window = new LogForm(large);
            IntPtr keep = window.Handle; // create the window's handle now, so closing it hides instead of quitting

            window.FormClosing += (s, e) =>
            {
                if (e.CloseReason != CloseReason.UserClosing) return; // log off, shutdown: let it go
                e.Cancel = true;
                HideWindow();
            };
            window.HideButton.Click += (s, e) => HideWindow();
            window.Connect.Click += (s, e) => Key("c");

            var menu = new ContextMenuStrip();
            var show = new ToolStripMenuItem("Show");
            show.Font = new Font(show.Font, FontStyle.Bold);
            show.Click += (s, e) => ShowWindow();
            connectItem = new ToolStripMenuItem("Connect to your account");
            connectItem.Click += (s, e) => { ShowWindow(); Key("c"); };
            againItem = new ToolStripMenuItem("Start again");
            againItem.Visible = false;
            againItem.Click += (s, e) => StartEngine();
            startupItem = new ToolStripMenuItem("Start with Windows");
            startupItem.CheckOnClick = true;
            startupItem.Click += (s, e) => ChooseStartup(startupItem.Checked);
            window.Startup.CheckedChanged += (s, e) => ChooseStartup(window.Startup.Checked);
            var quit = new ToolStripMenuItem("Quit");
            quit.Click += (s, e) => Quit();

            menu.Items.Add(show);
            menu.Items.Add(connectItem);
            menu.Items.Add(againItem);
            menu.Items.Add(startupItem);
            menu.Items.Add(new ToolStripSeparator());
            menu.Items.Add(quit);

            tray = new NotifyIcon();
            tray.Icon = small ?? SystemIcons.Application;
            // The coin's name is "CopperCourier".
            tray.Text = RunName;
            tray.ContextMenuStrip = menu;
            tray.MouseClick += (s, e) => { if (e.Button == MouseButtons.Left) ShowWindow(); };
            tray.Visible = !o.SelfTest;

            watchdog = new System.Windows.Forms.Timer();
            if (o.SelfTest)
            {
                // Stop a self test that has no end after a minute.
                watchdog.Interval = 60 * 1000;
                // Finish(9) marks a self test that ran out of time rather than one the engine
                // ended.
                watchdog.Tick += (s, e) => { watchdog.Stop(); said.Add("self test: no end after a minute"); Finish(9); };
                watchdog.Start();
            }

            // A failure to start the engine still goes up to the caller; the coin is taken down
            // first so it does not stay behind with no program under it.
            try { StartEngine(); }
            catch (Exception)
            {
                // Take the coin off the taskbar before the failure goes on.
                try { tray.Visible = false; tray.Dispose(); } catch (Exception) { }
                throw;
            }
            SayVersion(o);

            // A second copy of the program asking this one to quit.
            quitAsked = new System.Threading.EventWaitHandle(false, System.Threading.EventResetMode.AutoReset, o.Instance() + "-quit");
            // WaitOne blocks, so the wait runs on its own background thread and hands Quit to the
            // window's thread through Post; the thread never holds the process open.
            new System.Threading.Thread(() =>
            {
                try
                {
                    while (quitAsked.WaitOne()) Post(Quit);
                }
                catch (Exception) { }
            })
            { IsBackground = true }.Start();

            // A self test must not leave the computer's switch changed while it goes by.
            if (o.SelfTest) return;

            // Runs after the engine started, so the first-run notice lands in the window after the
            // engine's first lines.
            ApplyStartup();

            if (o.Quiet) return; // the window stays closed this time (--quiet-start from the Run key)
            // Shown without taking the focus, or else brought to the front.
            if (o.NoFocus)
            {
                // Set only for the one Show call, so later ShowWindow calls still take the focus.
                window.NoFocus = true;
                window.Show();
                window.NoFocus = false;
            }
            else ShowWindow();
        }

        // Writes the form as it would be on screen right now: drawn by the form itself
        // (grabbing the desktop would show whatever windows happen to be up).
        static void Snap(Form f, string file)
        {
            // Placed far off screen so the form is drawn and laid out without showing up anywhere.
            f.ShowInTaskbar = false;
            f.StartPosition = FormStartPosition.Manual;
            f.Location = new Point(-32000, -32000);
            f.Show();
            // Lets the form finish painting before it is copied.
            Application.DoEvents();
            using (var bm = new Bitmap(f.Width, f.Height))
            {
                f.DrawToBitmap(bm, new Rectangle(0, 0, f.Width, f.Height));
                bm.Save(file, System.Drawing.Imaging.ImageFormat.Png);
            }
            f.Hide();
        }

        // The window and a question as they are shown, for pictures of them.
        public static int Pictures(string file)
        {
            try
            {
                var icon = LoadIcon(SystemInformation.IconSize);

                using (var f = new LogForm(icon))
                {
                    f.NoFocus = true;
                    f.Startup.Checked = true;
                    f.Box.Text = string.Join(Environment.NewLine, new string[] {
                        "CopperCourier 0.1.0 (CydaVia)",
                        "It keeps the add-on's prices fresh while you play.",
                        "",
                        "World of Warcraft: C:\\Program Files (x86)\\World of Warcraft",
                        "Realms: US · Roleplay.",
                        "The add-on is in (CydaVia 0.1.0). If the game is open, close it and start it again so it sees it.",
                        "",
                        "It stays by the clock while you play: right-click its coin there for the menu. This window can be hidden.",
                        "Prices from 3:30 PM: 4,812 items (US · Roleplay · Alliance, US · Roleplay · Horde)."
                    }) + Environment.NewLine;
                    f.Box.Select(0, 0);
                    Snap(f, file);
                }

                var region = new List<string> { "Normal", "PvP", "Roleplay", "Roleplay PvP", "Another region" };
                using (var f = new ChooseForm(icon, "What kind of realm do you play on? (US)", region))
                {
                    f.NoFocus = true;
                    // The question goes beside the window's picture: "shot.png" gives
                    // "shot-question.png" in the same folder.
                    Snap(f, Path.Combine(Path.GetDirectoryName(Path.GetFullPath(file)), Path.GetFileNameWithoutExtension(file) + "-question.png"));
                }
                return 0;
            }
            catch (Exception) { return 1; }
        }

        // The coin is part of the program, so it is there without a file lying next to it.
        static Icon LoadIcon(Size size)
        {
            try
            {
                using (Stream s = typeof(Shell).Assembly.GetManifestResourceStream("coin.ico"))
                    if (s != null) return new Icon(s, size);
            }
            catch (Exception) { }
            return null;
        }

        // The coin's tooltip: the program's name and what it is doing.
        void Tip(string status)
        {
            string text = RunName;
            if (!string.IsNullOrEmpty(status)) text += "\n" + status;
            // Kept within 63 characters, the most a tray tooltip takes; a longer text becomes its
            // first 60 characters plus "...".
            if (text.Length > 63) text = text.Substring(0, 60) + "...";
            try { tray.Text = text; }
            catch (Exception) { }
        }

        void ShowWindow()
        {
            if (o.SelfTest) return;
            if (!window.Visible) window.Show();
            if (window.WindowState == FormWindowState.Minimized) window.WindowState = FormWindowState.Normal;
            window.Activate();
        }

        void HideWindow()
        {
            window.Hide();
            if (toldHidden || o.SelfTest) return;
            toldHidden = true;
            try { tray.ShowBalloonTip(6000, RunName, Words.Hidden, ToolTipIcon.None); }
            catch (Exception) { }
        }

        void Say(string line)
        {
            said.Add(line);
            // Past 200,000 characters everything is dropped at once, not trimmed line by line.
            if (window.Box.TextLength > 200000) window.Box.Clear(); // keep us a small program that does not grow with time
            window.Box.AppendText(line + Environment.NewLine);
            string s = line.Trim();
            // Lines indented by two spaces, such as a chosen answer, stay out of the tooltip.
            if (s.Length > 0 && !line.StartsWith("  "))
                Tip(s); // wraps to two lines on its own

            // In a self test, the keys given are sent one by one.
            if (o.SelfTest && !keysSent && o.Keys.Length > 0)
            {
                keysSent = true;
                keyTimer = new System.Windows.Forms.Timer();
                keyTimer.Interval = 200;
                keyTimer.Tick += (sender, e) =>
                {
                    if (keyAt >= o.Keys.Length) { keyTimer.Stop(); return; }
                    Key(o.Keys.Substring(keyAt++, 1));
                };
                keyTimer.Start();
            }
        }

        // The engine's command line: Windows' own quoting (CommandLineToArgvW's, both ways).
        static string Quote(string a)
        {
            // An argument with no space, tab or quote goes as it is; an empty one still gets
            // quotes so it is not lost.
            if (a.Length > 0 && a.IndexOfAny(new char[] { ' ', '\t', '"' }) < 0) return a;
            var b = new StringBuilder("\"");
            int backslashes = 0;
            foreach (char c in a)
            {
                if (c == '\\') backslashes++;
                else if (c == '"')
                {
                    // Backslashes before a quote are doubled and one more escapes the quote: a\"b
                    // becomes "a\\\"b".
                    b.Append('\\', backslashes * 2 + 1);
                    b.Append('"');
                    backslashes = 0;
                }
                else
                {
                    b.Append('\\', backslashes);
                    backslashes = 0;
                    b.Append(c);
                }
            }
            // Trailing backslashes are doubled so the closing quote is not escaped: C:\dir\
            // becomes "C:\dir\\".
            b.Append('\\', backslashes * 2);
            b.Append('"');
            return b.ToString();
        }

        static string ResourceText(string name)
        {
            using (Stream s = typeof(Shell).Assembly.GetManifestResourceStream(name))
            {
                if (s == null) return null;
                using (var r = new StreamReader(s, Encoding.UTF8)) return r.ReadToEnd();
            }
        }

        // The engine is inside this file (engine.exe, with engine.sha256 beside it). It is
        // put into the home folder under the sum's name and run from there; a copy found
        // there is written again only when its size differs.
        static string EnsureEngine(string home)
        {
            string sha = ResourceText("engine.sha256");
            if (sha == null) return null;
            sha = sha.Trim();
            // The first 12 characters of the sum name the file, so a shorter text gives no engine.
            if (sha.Length < 12) return null;
            string dir = Path.Combine(home, "app");
            Directory.CreateDirectory(dir);
            string exe = Path.Combine(dir, "CopperCourier-" + sha.Substring(0, 12) + ".exe");
            using (Stream s = typeof(Shell).Assembly.GetManifestResourceStream("engine.exe"))
            {
                if (s == null) return null;
                // Only the size is compared; a copy of the same size is kept as it is.
                if (!File.Exists(exe) || new FileInfo(exe).Length != s.Length)
                {
                    // Written to a ".part" file first and moved into place, so a write cut short
                    // never leaves a half engine under the real name.
                    string part = exe + ".part";
                    using (var file = new FileStream(part, FileMode.Create, FileAccess.Write, FileShare.None)) s.CopyTo(file);
                    if (File.Exists(exe)) File.Delete(exe);
                    File.Move(part, exe);
                }
            }
            // The other copies, left by earlier versions: not this one.
            foreach (string pat in new string[] { "CopperCourier-*.exe", "elnolor-companion-*.exe" })
                foreach (string other in Directory.GetFiles(dir, pat))
                    if (!string.Equals(other, exe, StringComparison.OrdinalIgnoreCase))
                        try { File.Delete(other); }
                        catch (Exception) { }
            return exe;
        }

        void StartEngine()
        {
            string exe = o.Engine;
            // An engine named in the options is used as given and nothing is unpacked.
            if (string.IsNullOrEmpty(exe)) exe = EnsureEngine(o.HomeDir());
            if (exe == null)
                // The engine is not inside this file: the download is incomplete.
                throw new InvalidOperationException(Words.Incomplete);
            var args = new List<string>(o.EngineArgs);
            args.Add("start");
            args.Add("--tray");
            args.AddRange(o.Pass);

            var psi = new ProcessStartInfo();
            psi.FileName = exe;
            var a = new StringBuilder();
            foreach (var arg in args) { if (a.Length > 0) a.Append(' '); a.Append(Quote(arg)); }
            psi.Arguments = a.ToString();
            psi.UseShellExecute = false;
            psi.CreateNoWindow = true;
            psi.RedirectStandardInput = true;
            psi.RedirectStandardOutput = true;
            psi.RedirectStandardError = true;
            psi.StandardOutputEncoding = Encoding.UTF8;
            psi.StandardErrorEncoding = Encoding.UTF8;

            var p = new Process();
            p.StartInfo = psi;
            p.EnableRaisingEvents = true;
            p.OutputDataReceived += (s, e) =>
            {
                // Lines arrive on a reader thread; they are handled on the window's thread, tagged
                // with the process they came from.
                if (e.Data != null) Post(() => FromEngine(p, e.Data));
            };
            p.ErrorDataReceived += (s, e) =>
            {
                // What the engine writes as errors is shown as it comes, while it is still
                // the engine: a window with nothing in it would not say why it failed.
                if (e.Data != null && e.Data.Trim().Length > 0)
                    Post(() => { if (ReferenceEquals(p, engine)) Say(e.Data); });
            };
            p.Exited += (s, e) =>
            {
                int code = 1;
                // WaitForExit lets the output readers finish before the exit code is read; if that
                // fails the code stays 1.
                try { p.WaitForExit(); code = p.ExitCode; } catch (Exception) { }
                // Only the current engine's end counts; one replaced by Start again is ignored.
                Post(() => { if (ReferenceEquals(p, engine)) Ended(code); });
            };

            p.Start();
            // engine is set only after Start succeeds, so a failed start leaves the earlier value.
            engine = p;
            toEngine = p.StandardInput.BaseStream;
            stopped = false;
            quitting = false;
            againItem.Visible = false;
            connectItem.Enabled = true;
            window.Connect.Enabled = true;
            p.BeginOutputReadLine();
            p.BeginErrorReadLine();
        }

        // Work on the window's own thread, and only if the window is still there: an engine
        // that ends at the very moment we quit must not reach a window being taken down.
        void Post(MethodInvoker work)
        {
            try { if (window.IsHandleCreated && !window.IsDisposed) window.BeginInvoke(work); }
            catch (Exception) { }
        }

        void Send(string text)
        {
            try
            {
                if (engine == null || engine.HasExited || toEngine == null) return;
                byte[] data = Encoding.UTF8.GetBytes(text + "\n");
                toEngine.Write(data, 0, data.Length);
                toEngine.Flush();
            }
            catch (Exception) { }
        }

        void Key(string k)
        {
            // Only c (connect) and q (quit) are ever passed to the engine.
            if (k == "c" || k == "q") Send("{\"key\":\"" + k + "\"}");
        }

        static string JsonString(string s)
        {
            var b = new StringBuilder("\"");
            foreach (char c in s)
            {
                if (c == '"' || c == '\\') { b.Append('\\'); b.Append(c); }
                else if (c < ' ' || c > '~') b.Append("\\u" + ((int)c).ToString("x4"));
                else b.Append(c);
            }
            b.Append('"');
            return b.ToString();
        }

        void Answer(object id, string value)
        {
            int asked;
            // An id that is not a number gets no answer.
            try { asked = Convert.ToInt32(id); }
            catch (Exception) { return; }
            // value is already JSON text: a number, null, or a string from JsonString.
            Send("{\"answer\":{\"id\":" + asked + ",\"value\":" + value + "}}");
        }

        void FromEngine(Process from, string line)
        {
            if (!ReferenceEquals(from, engine)) return; // an old engine, still winding down
            Dictionary<string, object> msg = null;
            try { if (line.StartsWith("{")) msg = json.DeserializeObject(line) as Dictionary<string, object>; }
            catch (Exception) { }
            if (msg == null)
            {
                if (line.Trim().Length > 0) Say(line);
                return;
            }
            object got;
            if (msg.TryGetValue("say", out got))
            {
                Say(Convert.ToString(got));
                return;
            }
            if (msg.TryGetValue("choose", out got))
            {
                var ask = got as Dictionary<string, object>;
                if (ask == null || !ask.ContainsKey("id")) return;
                string q = ask.ContainsKey("q") ? Convert.ToString(ask["q"]) : "";
                var options = new List<string>();
                object[] list = ask.ContainsKey("options") ? ask["options"] as object[] : null;
                if (list != null) foreach (var x in list) options.Add(Convert.ToString(x));
                Say(q);
                int picked = 0;
                if (o.SelfTest)
                    picked = options.Count > 0 ? 1 : 0; // no window up: the first option
                else
                {
                    ShowWindow();
                    // Modal: nothing else from the engine is handled until the user answers.
                    using (var dlg = new ChooseForm(large, q, options))
                    {
                        dlg.ShowDialog(window);
                        picked = dlg.Picked;
                    }
                }
                // Echoed with two spaces so it stays out of the tooltip.
                if (picked > 0) Say("  " + options[picked - 1]);
                Answer(ask["id"], picked > 0 ? picked.ToString() : "null");
                return;
            }
            if (msg.TryGetValue("folder", out got))
            {
                var ask = got as Dictionary<string, object>;
                if (ask == null || !ask.ContainsKey("id")) return;
                string q = ask.ContainsKey("q") ? Convert.ToString(ask["q"]) : "";
                Say(q);
                string chosen = null;
                if (!o.SelfTest)
                {
                    ShowWindow();
                    using (var dlg = new FolderBrowserDialog())
                    {
                        dlg.Description = q;
                        dlg.ShowNewFolderButton = false;
                        if (dlg.ShowDialog(window) == DialogResult.OK) chosen = dlg.SelectedPath;
                    }
                }
                Answer(ask["id"], string.IsNullOrEmpty(chosen) ? "null" : JsonString(chosen));
                return;
            }
        }

        void Ended(int code)
        {
            if (o.SelfTest) { said.Add("exit " + code); Finish(code); return; }
            // An end after Quit asked for it closes the program; any other end leaves it running
            // with Start again offered.
            if (quitting) { Finish(0); return; }
            stopped = true;
            Say("");
            Say(Words.Stopped);
            againItem.Visible = true;
            connectItem.Enabled = false;
            window.Connect.Enabled = false;
            if (!window.Visible)
            {
                try { tray.ShowBalloonTip(8000, RunName, Words.StoppedShort, ToolTipIcon.None); }
                catch (Exception) { }
            }
        }

        void Quit()
        {
            // With no engine to stop it ends at once; a second Quit while waiting does nothing.
            if (stopped || engine == null || engine.HasExited) { Finish(0); return; }
            if (quitting) return;
            quitting = true;
            Key("q");
            // The engine has 10 seconds to stop after q before it is killed and the program ends
            // anyway.
            killTimer = new System.Windows.Forms.Timer();
            killTimer.Interval = 10000;
            killTimer.Tick += (s, e) =>
            {
                killTimer.Stop();
                try { if (!engine.HasExited) engine.Kill(); }
                catch (Exception) { }
                Finish(0);
            };
            killTimer.Start();
        }

        // What was said in a self test, written to the file it names.
        public static void WriteOut(Options o, List<string> lines, int code)
        {
            if (!o.SelfTest || string.IsNullOrEmpty(o.Out)) return;
            try { File.WriteAllText(o.Out, string.Join("\n", lines.ToArray()) + "\n", new UTF8Encoding(false)); }
            catch (Exception) { }
        }

        void Finish(int code)
        {
            ExitCode = code;
            watchdog.Stop();
            if (o.SelfTest)
            {
                try { if (engine != null && !engine.HasExited) engine.Kill(); }
                catch (Exception) { }
                WriteOut(o, said, code);
            }
            // The end of an engine killed here is still on its way and must not count again.
            engine = null;
            try { tray.Visible = false; tray.Dispose(); }
            catch (Exception) { }
            // The version mark goes with the program.
            try { File.Delete(VerFile(o)); } catch (Exception) { }
            // Ends the message loop this context runs.
            ExitThread();
        }

        // The switch's memory, in the tray's own key: 1 or 0, or -1 when it was never made.
        static int Chosen()
        {
            try
            {
                using (var key = Microsoft.Win32.Registry.CurrentUser.OpenSubKey(OwnKey))
                {
                    object v = key == null ? null : key.GetValue("StartWithWindows");
                    // Any nonzero DWORD counts as 1; a value of another kind counts as never made.
                    if (v is int) return (int)v != 0 ? 1 : 0;
                }
            }
            catch (Exception) { }
            return -1;
        }

        string RunCommand()
        {
            var line = new StringBuilder(Quote(Application.ExecutablePath));
            line.Append(" --quiet-start");
            foreach (string p in o.Pass) { line.Append(' '); line.Append(Quote(p)); }
            return line.ToString();
        }

        // The "Run" entry under the current user's startup. The entry under the old name
        // goes; the entry under the current name is written with this copy's line, or taken away.
        void SetStartsWithWindows(bool on)
        {
            try
            {
                using (var key = Microsoft.Win32.Registry.CurrentUser.CreateSubKey(RunKey))
                {
                    // The entry under the old name is removed every time, on or off.
                    key.DeleteValue(OldRunName, false); // what this started out as
                    // Rewritten every time, so the entry follows where this copy now lives and the
                    // options it was given.
                    if (on) key.SetValue(RunName, RunCommand());
                    else key.DeleteValue(RunName, false);
                }
            }
            catch (Exception) { }
        }

        void ShowStartup(bool on)
        {
            settingStartup = true;
            startupItem.Checked = on;
            window.Startup.Checked = on;
            settingStartup = false;
        }

        // The switch itself: remember its state, and make (or take away) the Run entry.
        void ChooseStartup(bool on)
        {
            // Changes made by ShowStartup come back through the checkbox events and stop here.
            if (settingStartup) return;
            try
            {
                using (var key = Microsoft.Win32.Registry.CurrentUser.CreateSubKey(OwnKey))
                    key.SetValue("StartWithWindows", on ? 1 : 0, Microsoft.Win32.RegistryValueKind.DWord);
            }
            catch (Exception) { }
            SetStartsWithWindows(on);
            ShowStartup(on);
        }

        void ApplyStartup()
        {
            int m = Chosen();
            // Never asked (-1) counts as on.
            bool on = m != 0; // a copy that found a "no" does not make one
            if (m < 0)
            {
                // Asked for the first time: remember "yes" first, so the question is not
                // asked again. The switch starts on.
                try
                {
                    using (var key = Microsoft.Win32.Registry.CurrentUser.CreateSubKey(OwnKey))
                        key.SetValue("StartWithWindows", 1, Microsoft.Win32.RegistryValueKind.DWord);
                }
                catch (Exception) { }
                Say(Words.StartsWith);
                Say("");
            }
            // The Run entry is rewritten on every start, so it follows a moved program.
            SetStartsWithWindows(on);
            ShowStartup(on);
        }
    }
}
