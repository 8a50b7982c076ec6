using System.Diagnostics;
using System.IO;
using Xunit;

namespace UpgdWiz.Tests
{
    public class AutoModeTests
    {
        [Fact]
        public void TheCommandLineUpgradesTheUnitTwiceAndCloses()
        {
            string dir = Path.Combine(Path.GetTempPath(), "upgdwiz-auto") + Path.DirectorySeparatorChar;
            Directory.CreateDirectory(dir);
            File.WriteAllBytes(dir + "v2.bin", ConfigTests.HdrImage(11, 1, 7, new string('x', 2000)));
            File.WriteAllText(dir + "bin.cfg", "\"IP 500 V2\", \"11.1 (7)\", \"v2.bin\", \"\", \"\", 20000\r\n");
            using (new StandIn(StandIn.SiteA))
            using (Process wizard = Process.Start(new ProcessStartInfo("mono",
                Path.Combine(StandIn.Root, "src/UpgdWiz/bin/Debug/net48/UpgdWiz.exe") + " -AUTO_MODE 198.51.100.10 secret " + dir + " 2 yes")
            {
                UseShellExecute = false,
                RedirectStandardOutput = true
            }))
            {
                // Reading all output before WaitForExit keeps a full redirected pipe from stalling
                // the wizard; ReadToEnd returns once the process closes its output.
                string trace = wizard.StandardOutput.ReadToEnd();
                Assert.True(wizard.WaitForExit(90000));
                Assert.Contains("AUTO: Iteration 2 successful; 0 failed so far.", trace);
                Assert.Contains("AUTO: Done: 2 iteration(s), 0 failed.", trace);
            }
        }
    }
}
