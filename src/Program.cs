using System;
using System.Collections.Generic;
using System.Threading;
using System.Windows.Forms;

namespace CydaVia
{
    static class Program
    {
        [STAThread]
        static int Main(string[] args)
        {
            var o = Options.Parse(args);
            if (o.Pictures != null) return Shell.Pictures(o.Pictures);
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);

            // One copy at a time: a newer copy asks the older one to quit and takes its place.
            using (var one = new Mutex(false, o.Instance()))
            {
                if (!Take(one, 0))
                {
                    if (!Shell.OlderIsRunning(o)) { Tell(o, Words.Running); return 0; }
                    using (var quit = new EventWaitHandle(false, EventResetMode.AutoReset, o.Instance() + "-quit"))
                        quit.Set();
                    Take(one, Timeout.Infinite);
                }
                try
                {
                    Shell shell;
                    try { shell = new Shell(o); }
                    catch (Exception e) { Tell(o, e.Message); return 1; }
                    Application.Run(shell);
                    return shell.ExitCode;
                }
                finally { one.ReleaseMutex(); }
            }
        }

        // A copy that ended without letting go of the mutex still hands it on.
        static bool Take(Mutex m, int wait)
        {
            try { return m.WaitOne(wait); }
            catch (AbandonedMutexException) { return true; }
        }

        // A self test writes what it would have shown; otherwise a box says it.
        static void Tell(Options o, string text)
        {
            if (o.SelfTest) Shell.WriteOut(o, new List<string> { text }, 1);
            else MessageBox.Show(text, Words.Title);
        }
    }
}
