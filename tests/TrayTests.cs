using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Microsoft.Win32;
using Xunit;

namespace CydaVia
{
    public class TrayTests
    {
        [Fact]
        public void StartShowsTheWindowTheCoinAndUnpacksTheEngine()
        {
            using (var t = new Tray())
            {
                t.Said("Engine stand-in");
                Assert.True(t.Window.Visible);
                Assert.True(t.Coin.Visible);
                Assert.Equal(new[] { "Show", "Connect to your account", "Start again", "Start with Windows", "", "Quit" },
                    t.Coin.ContextMenuStrip.Items.Cast<ToolStripItem>().Select(i => i.Text));
                Assert.Equal("0.1.0.0", File.ReadAllText(Path.Combine(t.Dir, "tray.ver")));
                Assert.Single(Directory.GetFiles(Path.Combine(t.Dir, "app"), "CopperCourier-????????????.exe"));
            }
            // Checked before the engine's question comes, which shows the window.
            using (var t = new Tray("--quiet-start"))
                Assert.False(t.Window.Visible);
            using (var t = new Tray("--no-focus"))
            {
                Assert.True(t.Window.Visible);
                Assert.False(t.Window.NoFocus);
            }
        }

        [Fact]
        public void ErrorLinesShowAndTheLastLineIsTheCutTooltip()
        {
            // The stand-in refuses options before "start" on its error stream, and stops.
            using (var t = new Tray("--engine-arg", "--bad"))
            {
                t.Said("usage: engine start --tray");
                t.Said(Words.Stopped);
                Assert.Equal(("CopperCourier\n" + Words.Stopped).Substring(0, 60) + "...", t.Coin.Text);
            }
        }

        [Fact]
        public void ChosenOptionIsEchoedAndSentAsItsNumber()
        {
            using (var t = new Tray())
            {
                t.Pick = 3;
                t.Said("  Roleplay");
                t.Said("Realms: Roleplay.");
                Assert.DoesNotContain("Roleplay", t.Coin.Text);
            }
        }

        [Fact]
        public void ChosenFolderIsSentBack()
        {
            using (var t = new Tray())
            {
                t.Folder = "Personal";
                t.Said("World of Warcraft: " + Environment.GetFolderPath(Environment.SpecialFolder.Personal));
            }
        }

        [Fact]
        public void QuestionsClosedWithoutAnAnswerSendNull()
        {
            using (var t = new Tray())
            {
                t.Said("No kind of realm was chosen.");
                t.Said("No folder was chosen.");
            }
        }

        [Fact]
        public void ConnectFromTheWindowAndTheMenu()
        {
            using (var t = new Tray())
            {
                const string answer = "Connecting to an account is not part of the engine stand-in.";
                t.Window.Connect.PerformClick();
                t.Said(answer);
                t.Item("Connect to your account").PerformClick();
                Tray.Until(() => t.Log.Split('\n').Count(l => l.Trim() == answer) == 2, "second answer");
            }
        }

        [Fact]
        public void HideAndCloseKeepItRunningAndShowBringsItBack()
        {
            using (var t = new Tray())
            {
                t.Said("Engine stand-in");
                t.Window.HideButton.PerformClick();
                Assert.False(t.Window.Visible);
                Assert.Contains(Application.OpenForms.Cast<Form>(), f => f.Visible && f.GetType().Name == "BalloonWindow");
                t.Item("Show").PerformClick();
                Assert.True(t.Window.Visible);
                t.Window.Close();
                Assert.False(t.Window.Visible);
                Assert.False(t.Ended);
            }
        }

        [Fact]
        public void StoppedEngineOffersStartAgain()
        {
            using (var t = new Tray())
            {
                t.Said("Engine stand-in");
                t.Get<Process>("engine").Kill();
                t.Said(Words.Stopped);
                Assert.False(t.Window.Connect.Enabled);
                Assert.True(t.Item("Start again").Available);
                t.Item("Start again").PerformClick();
                Tray.Until(() => t.Log.Split('\n').Count(l => l.Trim() == "Engine stand-in") == 2, "a new engine");
                Assert.True(t.Window.Connect.Enabled);
                Assert.False(t.Item("Start again").Available);
            }
        }

        [Fact]
        public void QuitEndsTheEngineAndTheProgram()
        {
            var t = new Tray();
            t.Said("Engine stand-in");
            var engine = t.Get<Process>("engine");
            t.Item("Quit").PerformClick();
            Tray.Until(() => t.Ended, "end");
            Assert.True(engine.HasExited);
            Assert.False(File.Exists(Path.Combine(t.Dir, "tray.ver")));
            t.Dispose();
        }

        const string OwnKey = "Software\\CydaVia";
        const string RunKey = "Software\\Microsoft\\Windows\\CurrentVersion\\Run";

        static object RunEntry(string name)
        {
            using (var key = Registry.CurrentUser.CreateSubKey(RunKey)) return key.GetValue(name);
        }

        [Fact]
        public void StartWithWindowsIsOnAtFirstAndBothSwitchesTurnIt()
        {
            Registry.CurrentUser.DeleteSubKeyTree(OwnKey, false);
            using (var key = Registry.CurrentUser.CreateSubKey(RunKey)) key.SetValue("CydaVia Companion", "old");
            using (var t = new Tray("--realm", "a b"))
            {
                t.Said(Words.StartsWith);
                Assert.Equal(Tray.Call("Quote", Application.ExecutablePath) + " --quiet-start --realm \"a b\"", RunEntry("CopperCourier"));
                Assert.Null(RunEntry("CydaVia Companion"));
                t.Window.Startup.Checked = false;
                Assert.Null(RunEntry("CopperCourier"));
                Assert.False(((ToolStripMenuItem)t.Item("Start with Windows")).Checked);
                t.Item("Start with Windows").PerformClick();
                Assert.NotNull(RunEntry("CopperCourier"));
                Assert.True(t.Window.Startup.Checked);
            }
        }

        [Fact]
        public void RememberedNoStaysOff()
        {
            using (var key = Registry.CurrentUser.CreateSubKey(OwnKey + "\\Companion")) key.SetValue("StartWithWindows", 0);
            using (var key = Registry.CurrentUser.CreateSubKey(RunKey)) key.SetValue("CopperCourier", "old");
            using (var t = new Tray())
            {
                t.Said("Engine stand-in");
                Assert.DoesNotContain(Words.StartsWith, t.Log);
                Assert.Null(RunEntry("CopperCourier"));
                Assert.False(t.Window.Startup.Checked);
            }
        }
    }
}
