using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Xunit;

namespace CydaVia
{
    public class SelfTestTests
    {
        // The built program as its own process, with a home of its own.
        [Fact]
        public void SelfTestRunsTheEngineAndWritesWhatWasSaid()
        {
            string home = Tray.NewHome();
            string said = Path.Combine(home, "said.txt");
            var psi = new ProcessStartInfo(typeof(Shell).Assembly.Location, "--self-test --keys cq --out \"" + said + "\"");
            psi.UseShellExecute = false;
            psi.EnvironmentVariables["HOME"] = home;
            psi.EnvironmentVariables.Remove("XDG_DATA_HOME");
            using (var p = Process.Start(psi))
            {
                Assert.True(p.WaitForExit(90000));
                Assert.Equal(0, p.ExitCode);
            }
            string[] lines = File.ReadAllLines(said);
            Assert.Equal("Engine stand-in", lines[0]);
            Assert.Contains("What kind of realm do you play on?", lines);
            Assert.Contains("  Normal", lines);
            Assert.Contains("Connecting to an account is not part of the engine stand-in.", lines);
            Assert.Equal("exit 0", lines[lines.Length - 1]);
            Assert.Single(Directory.GetFiles(Path.Combine(home, ".local", "share", "CydaVia", "app"), "CopperCourier-*.exe"));
        }

        [Fact]
        public void SelfTestWithNoEndStopsWithNine()
        {
            string said = Path.GetTempFileName();
            using (var t = new Tray("--self-test", "--out", said))
            {
                t.Said("Where is World of Warcraft?");
                bool killed = false;
                t.Get<Process>("engine").Exited += (s, e) => killed = true;
                t.Get<Timer>("watchdog").Interval = 100;
                Tray.Until(() => killed, "engine killed");
                // The engine's end, posted before the flag was set, is handled here.
                Application.DoEvents();
                Assert.Equal(9, t.Shell.ExitCode);
                Assert.Equal("self test: no end after a minute", File.ReadAllLines(said).Last());
            }
        }
    }
}
