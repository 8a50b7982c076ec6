/*
 * Checks how bin.cfg lines are parsed, how an entry takes its version and licence counts from the
 * image file it names, and how AutoMode reads its command line. Each test works in a fresh
 * temporary directory that the constructor makes and Dispose deletes. Entry writes an image there
 * and parses a line naming it, and HdrImage builds images with an &HDR header, which AutoModeTests
 * also uses.
 */
using System;
using System.IO;
using System.Text;
using Xunit;

namespace UpgdWiz.Tests
{
    public class ConfigTests : IDisposable
    {
        /// <summary>
        /// xUnit builds a new instance for every test, so each gets its own directory; the trailing
        /// separator lets file names be appended directly, as dir + file.
        /// </summary>
        private readonly string dir = Path.Combine(Path.GetTempPath(), "upgdwiz-" + Guid.NewGuid().ToString("N")) + Path.DirectorySeparatorChar;

        public ConfigTests()
        {
            Directory.CreateDirectory(dir);
        }

        public void Dispose()
        {
            Directory.Delete(dir, true);
        }

        /// <summary>
        /// Packs each value as four bytes, most significant first: BigEndian(11, 1) gives 00 00 00
        /// 0B 00 00 00 01.
        /// </summary>
        private static byte[] BigEndian(params int[] values)
        {
            byte[] b = new byte[values.Length * 4];
            for (int i = 0; i < values.Length; ++i)
            {
                b[i * 4] = (byte)(values[i] >> 24);
                b[i * 4 + 1] = (byte)(values[i] >> 16);
                b[i * 4 + 2] = (byte)(values[i] >> 8);
                b[i * 4 + 3] = (byte)values[i];
            }
            return b;
        }

        /// <summary>An image whose 40-byte header starts with &amp;HDR, followed by text.</summary>
        internal static byte[] HdrImage(int major, int minor, int verNum, string text = "")
        {
            byte[] image = new byte[40];
            Encoding.ASCII.GetBytes("&HDR").CopyTo(image, 0);
            BigEndian(major, minor, verNum).CopyTo(image, 8);
            byte[] tail = Encoding.ASCII.GetBytes(text);
            byte[] all = new byte[image.Length + tail.Length];
            image.CopyTo(all, 0);
            tail.CopyTo(all, 40);
            return all;
        }

        /// <summary>
        /// Writes the image unless it is null, then parses a line naming it with the configured
        /// version "1.0 (1)", so a test can tell whether GetBinFileVersion replaced it.
        /// </summary>
        private CfgEntry Entry(string file, byte[] image)
        {
            if (image != null)
                File.WriteAllBytes(dir + file, image);
            CfgEntry entry = new CfgEntry();
            Assert.True(entry.Parse("\"IP 500 V2\", \"1.0 (1)\", \"" + file + "\", \"desc\", \"\", 30000"));
            return entry;
        }

        [Fact]
        public void ParseReadsEveryFieldAndDefaultsTheRebootTime()
        {
            CfgEntry full = new CfgEntry();
            Assert.True(full.Parse("\"IP 500 V2\", \"11.1 (5)\", \"ip500v2.bin\", \"Control unit\", \"http://x/y\", 30000"));
            Assert.Equal("IP 500 V2", full.Type);
            Assert.Equal("11.1 (5)", full.Version);
            Assert.Equal("ip500v2.bin", full.Filename);
            Assert.Equal(30000, full.Timeout);

            // A bare, unquoted line of two fields still parses; with no reboot time the timeout is
            // 80000, as it is below for an empty quoted one.
            CfgEntry shortLine = new CfgEntry();
            Assert.True(shortLine.Parse("ANALOGUE POTS8,11.0 (2)"));
            Assert.Equal("ANALOGUE POTS8", shortLine.Type);
            Assert.Equal("11.0 (2)", shortLine.Version);
            Assert.Equal(80000, shortLine.Timeout);

            CfgEntry noLink = new CfgEntry();
            Assert.True(noLink.Parse("\"IP 500 V2\", \"11.1 (5)\", \"ip500v2.bin\", \"Control unit\", \"\", 6000"));
            Assert.Equal(6000, noLink.Timeout);

            CfgEntry noReboot = new CfgEntry();
            Assert.True(noReboot.Parse("\"IP 500 V2\", \"11.1 (5)\", \"ip500v2.bin\", \"Control unit\", \"\", \"\""));
            Assert.Equal(80000, noReboot.Timeout);
        }

        [Theory]
        [InlineData(11, 1, 5, "11.1 (5)", "0.0 (5)")]
        [InlineData(11, 1, unchecked((int)0x85230010), "11.1.1.3.5 build 16", "1.3 (-2061303792)")]
        [InlineData(9, 1, unchecked((int)0x85030010), "9.1.3.5 build 16", "0.3 (-2063400944)")]
        public void HdrImageGivesItsVersion(int major, int minor, int verNum, string version, string branch)
        {
            // The text after the header carries SE_LICENCE and BE_LICENCE lines, which
            // GetBinFileVersion reads into SELicence 5 and BELicence 7.
            CfgEntry entry = Entry("a.bin", HdrImage(major, minor, verNum, "SE_LICENCE=5\r\nBE_LICENCE=7\r\n"));
            Assert.True(entry.GetBinFileVersion(dir));
            Assert.Equal(version, entry.Version);
            Assert.Equal(branch, entry.Branch_Version);
            Assert.Equal(5, entry.SELicence);
            Assert.Equal(7, entry.BELicence);
        }

        [Theory]
        [InlineData(9, 1, 23, 0, 0, "9.1 (23)")]
        [InlineData(11, 0, unchecked((int)0x85230010), 2, 4, "11.0.2.4.5 build 16")]
        public void VersionInfoStringImageGivesItsVersion(int major, int minor, int verNum, int branchMajor, int branchMinor, string version)
        {
            MemoryStream image = new MemoryStream();
            // The image is 70000 zero bytes, the %VERSIONINFOSTRING% marker, one zero byte, then
            // five big-endian fields in the order verNum, major, minor, branch major, branch
            // minor, unlike the &HDR header's major, minor, verNum.
            image.Write(new byte[70000], 0, 70000);
            byte[] marker = Encoding.ASCII.GetBytes("%VERSIONINFOSTRING%");
            image.Write(marker, 0, marker.Length);
            image.WriteByte(0);
            byte[] fields = BigEndian(verNum, major, minor, branchMajor, branchMinor);
            image.Write(fields, 0, fields.Length);
            CfgEntry entry = Entry("b.bin", image.ToArray());
            Assert.True(entry.GetBinFileVersion(dir));
            Assert.Equal(version, entry.Version);
        }

        [Fact]
        public void MissingImageKeepsTheConfiguredVersionAndFileChangesAreSeen()
        {
            CfgEntry missing = Entry("none.bin", null);
            Assert.False(missing.GetBinFileVersion(dir));
            Assert.Equal("1.0 (1)", missing.Version);

            CfgEntry entry = Entry("c.bin", HdrImage(11, 1, 5));
            entry.GetBinFileVersion(dir);
            Assert.False(entry.HasFileChanged(dir));
            // Only the last write time moves, a minute ahead, and that alone makes HasFileChanged
            // report true.
            File.SetLastWriteTime(dir + "c.bin", DateTime.Now.AddMinutes(1));
            Assert.True(entry.HasFileChanged(dir));
        }

        [Fact]
        public void CfgFileFindsTheEntryOfATypeWithItsImageVersion()
        {
            File.WriteAllBytes(dir + "v2.bin", HdrImage(11, 1, 7));
            // The comment line and blank line are skipped, leaving two entries; pots.bin is never
            // written, so that entry keeps 10.0 (1) while IP 500 V2 takes 11.1 (7) from its image
            // and is found by a lower-case type.
            File.WriteAllText(dir + "bin.cfg", "; comment\r\n\"IP 500 V2\", \"11.0 (1)\", \"v2.bin\", \"\", \"\", 30000\r\n\r\n\"ANALOGUE POTS8\", \"10.0 (1)\", \"pots.bin\"\r\n");
            CfgFile cfg = new CfgFile("bin.cfg");
            Assert.True(cfg.Read(dir));
            Assert.Equal(2, cfg.Entries.Count);
            Assert.Equal("11.1 (7)", cfg.GetEntry("ip 500 v2").Version);
            Assert.Equal("10.0 (1)", cfg.GetEntry("ANALOGUE POTS8").Version);
            Assert.Null(cfg.GetEntry("IP 500 V3"));
        }

        [Theory]
        [InlineData(new[] { "x", "-AUTO_MODE", "198.51.100.10" }, "198.51.100.10", null, null, 0, false, false)]
        [InlineData(new[] { "x", "-AUTO_MODE", "198.51.100.10", "pw" }, "198.51.100.10", "pw", null, 0, false, false)]
        [InlineData(new[] { "x", "-AUTO_MODE", "198.51.100.10", "pw", "d" }, "198.51.100.10", "pw", "d\\", 0, false, false)]
        [InlineData(new[] { "x", "-AUTO_MODE", "198.51.100.10", "pw", "d\\", "0" }, "198.51.100.10", "pw", "d\\", 0, true, false)]
        [InlineData(new[] { "x", "-AUTO_MODE", "198.51.100.10", "pw", "d", "2", "YES" }, "198.51.100.10", "pw", "d\\", 2, false, true)]
        public void CheckCommandLineReadsTheSettingsGiven(string[] args, string address, string password, string directory, int count, bool infinite, bool autoClose)
        {
            // The first argument, "x", plays no part; a directory gains a trailing backslash,
            // current changes only when a directory is given, a count of 0 sets Infinite, and
            // "YES" still sets AutoClose.
            AutoMode auto = new AutoMode();
            string current = "cwd";
            Assert.True(auto.CheckCommandLine(args, ref current));
            Assert.Equal(address, auto.Address);
            Assert.Equal(password, auto.Password);
            Assert.Equal(directory, auto.DownloadDirectory);
            Assert.Equal(directory ?? "cwd", current);
            Assert.Equal(count, auto.Count);
            Assert.Equal(infinite, auto.Infinite);
            Assert.Equal(autoClose, auto.AutoClose);
        }

        [Fact]
        public void CheckCommandLineNeedsTheModeAndAValidAddress()
        {
            string current = "cwd";
            Assert.False(new AutoMode().CheckCommandLine(new[] { "x", "-AUTO_MODE" }, ref current));
            Assert.False(new AutoMode().CheckCommandLine(new[] { "x", "-OTHER", "198.51.100.10" }, ref current));
            // An address that does not parse throws FormatException rather than giving false.
            Assert.Throws<FormatException>(() => new AutoMode().CheckCommandLine(new[] { "x", "-AUTO_MODE", "not.an.address" }, ref current));
        }
    }
}
