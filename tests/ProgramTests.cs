using System.IO;
using System.Threading;
using Xunit;

namespace CydaVia
{
    public class ProgramTests
    {
        [Fact]
        public void PicturesOfTheWindowAndTheQuestion()
        {
            string shot = Path.Combine(Tray.NewHome(), "shot.png");
            Assert.Equal(0, Tray.Run("--pictures", shot));
            Assert.True(File.Exists(shot));
            Assert.True(File.Exists(Path.ChangeExtension(shot, null) + "-question.png"));
        }

        // Mono's named objects meet only within one process, so all the copies run here. Mono
        // ends a message loop only on the thread of its first window, so the older copy runs on the
        // test's thread, and the newer one, once it has taken over, stops at its missing engine.
        [Fact]
        public void OneCopyAtATimeAndANewerOneTakesOver()
        {
            string home = Tray.NewHome(), a = Path.Combine(home, "a.txt"), b = Path.Combine(home, "b.txt"), c = Path.Combine(home, "c.txt");
            string ver = Path.Combine(home, "CydaVia", "tray.ver");
            int second = -1, third = -1;
            var newer = new Thread(() =>
            {
                // The older copy hears a quit only once its Shell holds the named event, after
                // it wrote its version; one set before that is lost.
                EventWaitHandle heard;
                while (!EventWaitHandle.TryOpenExisting(Options.Parse(new string[0]).Instance() + "-quit", out heard)) Thread.Sleep(10);
                heard.Dispose();
                second = Tray.Run("--self-test", "--out", b);
                File.WriteAllText(ver, "0.0.1");
                third = Tray.Run("--self-test", "--engine", Path.Combine(home, "none.exe"), "--out", c);
            });
            newer.IsBackground = true;
            newer.Start();
            Assert.Equal(0, Tray.Run("--self-test", "--out", a));
            Assert.True(newer.Join(30000));
            Assert.Equal(0, second);
            Assert.Equal(Words.Running + "\n", File.ReadAllText(b));
            Assert.EndsWith("exit 0\n", File.ReadAllText(a));
            Assert.Equal(1, third);
        }

        [Fact]
        public void MissingEngineFailsTheStart()
        {
            string home = Tray.NewHome(), said = Path.Combine(home, "said.txt");
            Assert.Equal(1, Tray.Run("--self-test", "--engine", Path.Combine(home, "none.exe"), "--out", said));
            Assert.NotEmpty(File.ReadAllText(said).Trim());
        }
    }
}
