/*
 * Runs full upgrades through the wizard against StandIn, and tests the static BOOTP and time
 * servers directly over UDP. Each test instance gets its own temporary binary directory with an
 * image and bin.cfg, created in the constructor and removed in Dispose, since xunit makes a new
 * instance for every test. Upgrade drives one whole run and returns each row's status and version.
 * Each server test first holds the server's port with an exclusive socket so start-up fails, then
 * frees it, starts the server and stops it in finally.
 */
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Windows.Forms;
using Xunit;

namespace UpgdWiz.Tests
{
    public class UpgradeTests : IDisposable
    {
        /// <summary>
        /// A fresh GUID-named folder per instance keeps tests from seeing each other's images or
        /// backups.
        /// </summary>
        private readonly string dir = Path.Combine(Path.GetTempPath(), "upgdwiz-" + Guid.NewGuid().ToString("N")) + Path.DirectorySeparatorChar;

        public UpgradeTests()
        {
            Directory.CreateDirectory(dir);
            // The padding text makes the image larger, and the quoted bin.cfg row offers it for IP
            // 500 V2 as 11.1 (7).
            File.WriteAllBytes(dir + "v2.bin", ConfigTests.HdrImage(11, 1, 7, new string('x', 3000)));
            File.WriteAllText(dir + "bin.cfg", "\"IP 500 V2\", \"11.1 (7)\", \"v2.bin\", \"\", \"\", 6000\r\n");
        }

        public void Dispose()
        {
            Directory.Delete(dir, true);
        }

        /// <summary>
        /// Starts the wizard on the test's binary directory, gives each unit listed the password
        /// of passwords (so that no login shows), checks them and presses Upgrade; returns the
        /// status of each row by name once the upgrade is over.
        /// </summary>
        private string[] Upgrade(string units, int count, params string[] passwords)
        {
            using (new StandIn(units))
            {
                UpgradeWiz wiz = new UpgradeWiz(UpgradeWiz.WizardDisplayTypes.DisplayUpgrade);
                typeof(UpgradeWiz).GetField("m_binDirectory", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).SetValue(wiz, dir);
                wiz.Show();
                ListView list = DiscoveryTests.Field<ListView>(wiz, "pbx_list");
                DiscoveryTests.Pump(() => list.Items.Count == count, 10);
                // Rows are sorted by name so that passwords, given in name order, line up with
                // them. passwords needs at least as many entries as there are rows, or the loop
                // throws.
                ListViewItem[] items = list.Items.Cast<ListViewItem>().OrderBy(i => i.Text).ToArray();
                for (int i = 0; i < items.Length; ++i)
                {
                    ((WISystems)items[i].Tag).Password = passwords[i];
                    items[i].Checked = true;
                }
                DiscoveryTests.Field<Button>(wiz, "btnUpgrade").PerformClick();
                System.ComponentModel.BackgroundWorker worker = DiscoveryTests.Field<System.ComponentModel.BackgroundWorker>(wiz, "upgrade_worker");
                // Waits up to a minute for the worker, then one more second of messages so its
                // final reports reach the rows before they are read.
                DiscoveryTests.Pump(() => !worker.IsBusy, 60);
                DiscoveryTests.Pump(() => false, 1);
                // Column 7 holds the status and column 3 the version, giving results such as 'Site
                // B: Successful, 11.1 (7)'.
                string[] result = items.Select(i => i.Text + ": " + i.SubItems[7].Text + ", " + i.SubItems[3].Text).ToArray();
                DiscoveryTests.Close(wiz);
                return result;
            }
        }

        [Fact]
        public void ACheckedUnitIsUpgradedToTheImageVersion()
        {
            // Site B starts at 10.1 (3) and, with the right password, must end on the image's 11.1
            // (7).
            string units = "unit|198.51.100.11|00e007010b01|IP 500 V2|10.1 (3)|Site B|secret|IP1000E|11.0|4000000||0\n";
            Assert.Equal(new[] { "Site B: Successful, 11.1 (7)" }, Upgrade(units, 1, "secret"));
            // The upgrade also writes a backup folder under the binary directory, with the file
            // named from the system name and MAC.
            Assert.True(File.Exists(dir + "backup" + Path.DirectorySeparatorChar + "Site B_00e007010b01.cfg"));
        }

        [Fact]
        public void AWrongPasswordTooLittleMemoryAndNoRestartEachEndInTheirOwnStatus()
        {
            // A gets a wrong password, B has 1000 where the others have 4000000, and C carries an
            // extra nobootp field. Each stays on 11.0 (5) with its own status.
            string units =
                "unit|198.51.100.10|00e007010a01|IP 500 V2|11.0 (5)|A|secret|QUICKMODE|11.0|4000000||0\n" +
                "unit|198.51.100.11|00e007010b01|IP 500 V2|11.0 (5)|B|secret|QUICKMODE|11.0|1000||0\n" +
                "unit|198.51.100.12|00e007010c01|IP 500 V2|11.0 (5)|C|secret|QUICKMODE|11.0|4000000||0|nobootp\n";
            Assert.Equal(new[] { "A: Invalid password, 11.0 (5)", "B: Insufficient memory, 11.0 (5)", "C: Failed, 11.0 (5)" },
                Upgrade(units, 3, "wrong", "secret", "secret"));
        }

        [Fact]
        public void TheBootpServerAnswersAProfilesAddressAndFileName()
        {
            // The second profile has an upper-case MAC and a file name with a backslash, to show
            // how the reply writes each.
            ManagedCfgSystem.AddBootP(new ManagedCfgBootP(null) { Mac = "0a0b0c0d0e01", IpAddr = "198.51.100.12", Filename = "v2.bin", Enabled = true });
            ManagedCfgSystem.AddBootP(new ManagedCfgBootP(null) { Mac = "0A0B0C0D0E02", IpAddr = "198.51.100.13", Filename = "lin\\img.bin", Enabled = true });
            using (Socket taken = new Socket(AddressFamily.InterNetwork, SocketType.Dgram, ProtocolType.Udp))
            {
                // Holding the server port exclusively makes start-up return false. Once the socket
                // is disposed, the same call succeeds.
                taken.ExclusiveAddressUse = true;
                taken.Bind(new IPEndPoint(IPAddress.Parse("198.51.100.1"), 67));
                Assert.False(BOOTPServer.InitialiseBOOTPServer(new DummyManagedCfgSystem()));
            }
            Assert.True(BOOTPServer.InitialiseBOOTPServer(new DummyManagedCfgSystem()));
            try
            {
                using (Socket so = new Socket(AddressFamily.InterNetwork, SocketType.Dgram, ProtocolType.Udp))
                {
                    so.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.ReuseAddress, true);
                    so.EnableBroadcast = true;
                    // A missing reply throws after three seconds instead of hanging.
                    so.ReceiveTimeout = 3000;
                    so.Bind(new IPEndPoint(IPAddress.Any, 68));
                    byte[] reply1 = Ask(so, 1);
                    // A reply starts with op 2 and the request's hardware type and length, then
                    // carries the profile's address at offset 16 and its zero-ended file name at
                    // offset 108.
                    Assert.Equal(new byte[] { 2, 1, 6 }, reply1.Take(3));
                    Assert.Equal(new byte[] { 198, 51, 100, 12 }, reply1.Skip(16).Take(4));
                    Assert.Equal("v2.bin\0", Encoding.ASCII.GetString(reply1, 108, 7));
                    byte[] reply2 = Ask(so, 2);
                    Assert.Equal(new byte[] { 198, 51, 100, 13 }, reply2.Skip(16).Take(4));
                    // For the second profile the file name becomes '*' plus the lower-case MAC
                    // plus the part after the backslash, and the reply keeps the request's
                    // 300-byte length.
                    Assert.Equal("*0a0b0c0d0e02img.bin\0", Encoding.ASCII.GetString(reply2, 108, 21));
                    Assert.Equal(300, reply2.Length);
                }
            }
            finally
            {
                // Stops the static server even after a failed assert, so port 67 is free for later
                // tests.
                BOOTPServer.TerminateBOOTPServer();
                DiscoveryTests.Pump(() => BOOTPServer.Server == null, 5);
            }
        }

        private static byte[] Ask(Socket so, byte macEnd)
        {
            // A 300-byte BOOTP request: op 1, hardware type 1, address length 6, and the client
            // MAC at offset 28. The MAC ends in macEnd, so 1 or 2 picks the first or second
            // profile.
            byte[] request = new byte[300];
            request[0] = 1;
            request[1] = 1;
            request[2] = 6;
            new byte[] { 10, 11, 12, 13, 14, macEnd }.CopyTo(request, 28);
            so.SendTo(request, new IPEndPoint(IPAddress.Parse("198.51.100.1"), 67));
            byte[] buf = new byte[1600];
            while (true)
            {
                EndPoint from = new IPEndPoint(IPAddress.Any, 0);
                int n = so.ReceiveFrom(buf, ref from);
                // Anything other than a reply (op 2) is skipped and the wait goes on, each receive
                // bounded by the socket's timeout.
                if (buf[0] == 2)
                    return buf.Take(n).ToArray();
            }
        }

        [Fact]
        public void TheTimeServerAnswersTwentyBytesOfTime()
        {
            using (Socket taken = new Socket(AddressFamily.InterNetwork, SocketType.Dgram, ProtocolType.Udp))
            {
                taken.ExclusiveAddressUse = true;
                taken.Bind(new IPEndPoint(IPAddress.Parse("198.51.100.1"), 37));
                Assert.False(TimeServer.InitialiseTimeServer());
            }
            Assert.True(TimeServer.InitialiseTimeServer());
            try
            {
                using (UdpClient client = new UdpClient(new IPEndPoint(IPAddress.Parse("198.51.100.1"), 0)))
                {
                    client.Client.ReceiveTimeout = 3000;
                    client.Send(new byte[4], 4, new IPEndPoint(IPAddress.Parse("198.51.100.1"), 37));
                    IPEndPoint from = null;
                    byte[] reply = client.Receive(ref from);
                    Assert.Equal(20, reply.Length);
                    // The first four bytes are big-endian seconds since 1900 UTC, and they must be
                    // within two seconds of now.
                    uint seconds = (uint)((reply[0] << 24) | (reply[1] << 16) | (reply[2] << 8) | reply[3]);
                    DateTime told = new DateTime(1900, 1, 1, 0, 0, 0, DateTimeKind.Utc).AddSeconds(seconds);
                    Assert.InRange((DateTime.UtcNow - told).TotalSeconds, -2, 2);
                    // Bytes 4 and 5 hold the local year, high byte first, and byte 7 holds the
                    // month.
                    Assert.Equal(DateTime.Now.Year, (reply[4] << 8) | reply[5]);
                    Assert.Equal(DateTime.Now.Month, reply[7]);
                }
            }
            finally
            {
                TimeServer.TerminateTimeServer();
                DiscoveryTests.Pump(() => TimeServer.Server == null, 5);
            }
        }
    }
}
