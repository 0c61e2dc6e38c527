using System.IO;
using Xunit;

namespace CydaVia
{
    public class RuleTests
    {
        [Fact]
        public void QuoteFollowsWindowsRules()
        {
            Assert.Equal("plain", Tray.Call("Quote", "plain"));
            Assert.Equal("\"\"", Tray.Call("Quote", ""));
            Assert.Equal("\"a b\"", Tray.Call("Quote", "a b"));
            Assert.Equal("\"a\\\\\\\"b\"", Tray.Call("Quote", "a\\\"b"));
            Assert.Equal("\"C:\\my dir\\\\\"", Tray.Call("Quote", "C:\\my dir\\"));
        }

        [Fact]
        public void JsonStringEscapesQuotesBackslashesAndNonAscii()
        {
            Assert.Equal("\"C:\\\\W \\\"o\\\"\\u00e9\\u000a\"", Tray.Call("JsonString", "C:\\W \"o\"\u00e9\n"));
        }

        [Fact]
        public void UnpackingRemovesOldCopiesAndKeepsOneOfTheSameSize()
        {
            string home = Tray.NewHome(), app = Path.Combine(home, "app");
            Directory.CreateDirectory(app);
            File.WriteAllText(Path.Combine(app, "CopperCourier-000000000000.exe"), "old");
            File.WriteAllText(Path.Combine(app, "elnolor-companion-1.exe"), "old");
            string exe = (string)Tray.Call("EnsureEngine", home);
            Assert.Equal(new[] { exe }, Directory.GetFiles(app));

            long size = new FileInfo(exe).Length;
            File.WriteAllBytes(exe, new byte[size]);
            Tray.Call("EnsureEngine", home);
            Assert.Equal(new byte[size], File.ReadAllBytes(exe));

            File.WriteAllText(exe, "short");
            Tray.Call("EnsureEngine", home);
            Assert.Equal(size, new FileInfo(exe).Length);
        }
    }
}
