/*
 * Drives the upgrade wizard's discovery against units served by StandIn and checks what ends up in
 * its list, and also calls the WhoIs2 broadcast and host queries directly without a form. Each
 * form test starts StandIn with its units text, shows an UpgradeWiz, and reads private controls
 * through Field. The form only updates on its UI thread, so Pump keeps the message loop running
 * while it polls a condition. Close has to end each form test so that the static BOOTP and time
 * servers are down before the next test starts them again.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Threading;
using System.Linq;
using System.Windows.Forms;
using Galdevia.IPOffice.WhoIs2;
using Galdevia.IPOffice.WhoIs2.Model;
using Xunit;

namespace UpgdWiz.Tests
{
    public class DiscoveryTests
    {
        /// <summary>
        /// Reads a private instance field declared on UpgradeWiz, whatever object is passed in. A
        /// wrong name makes GetField return null, so the call throws NullReferenceException, and a
        /// wrong T throws InvalidCastException.
        /// </summary>
        internal static T Field<T>(object form, string name)
        {
            return (T)typeof(UpgradeWiz).GetField(name, System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(form);
        }

        /// <summary>
        /// Dispatches queued window messages every 20 ms until done returns true or the seconds run
        /// out. It returns quietly either way, so callers assert afterwards to learn which
        /// happened. Pump(() =&gt; false, n) is a plain n-second wait that still lets timers and
        /// events fire.
        /// </summary>
        internal static void Pump(Func<bool> done, int seconds)
        {
            DateTime end = DateTime.Now.AddSeconds(seconds);
            while (!done() && DateTime.Now < end)
            {
                Application.DoEvents();
                Thread.Sleep(20);
            }
        }

        /// <summary>
        /// Closes the wizard as the user does, and waits for its servers to stop.
        /// </summary>
        internal static void Close(UpgradeWiz wiz)
        {
            wiz.Close();
            // The servers are static, so waiting up to five seconds for both to be null keeps the
            // next test from finding their ports still taken.
            Pump(() => BOOTPServer.Server == null && TimeServer.Server == null, 5);
        }

        [Fact]
        public void TheWizardListsEachUnitAndModuleOnceWhenItAnswersAgain()
        {
            using (new StandIn(StandIn.SiteA + StandIn.SiteB))
            {
                UpgradeWiz wiz = new UpgradeWiz(UpgradeWiz.WizardDisplayTypes.DisplayUpgrade);
                wiz.Show();
                ListView list = Field<ListView>(wiz, "pbx_list");
                // Site A gives one unit and two modules, and Site B one unit, so four rows in all.
                Pump(() => list.Items.Count == 4, 10);
                // Shortening the re-query timer makes the wizard ask again many times during the
                // next five seconds. The count has to stay at four, so repeated answers must
                // update existing rows rather than add new ones.
                Field<System.Windows.Forms.Timer>(wiz, "whoisTimer").Interval = 100;
                Pump(() => false, 5);
                Assert.Equal(4, list.Items.Count);
                ListViewItem pots = list.Items.Cast<ListViewItem>().Single(i => i.Text == "ANALOGUE POTS8");
                // A module row shows its module type in the name column and its parent unit's
                // address, so its first four columns read type, address, type, version.
                Assert.Equal(new[] { "ANALOGUE POTS8", "198.51.100.10", "ANALOGUE POTS8", "11.0 (5)" }, pots.SubItems.Cast<ListViewItem.ListViewSubItem>().Take(4).Select(s => s.Text));
                WISystems siteB = (WISystems)list.Items.Cast<ListViewItem>().Single(i => i.Text == "Site B").Tag;
                // Columns 9 and 4 of the unit's row must hold the two fields that follow the
                // password in Site B's StandIn line.
                Assert.Equal("IP1000E", siteB.ListItem.SubItems[9].Text);
                Assert.Equal("10.0", siteB.ListItem.SubItems[4].Text);
                Close(wiz);
            }
        }

        [Fact]
        public void ARefreshAsksTheHostsTypedOverTcp()
        {
            using (new StandIn(StandIn.SiteA))
            {
                UpgradeWiz wiz = new UpgradeWiz(UpgradeWiz.WizardDisplayTypes.DisplayUpgrade);
                wiz.Show();
                ListView list = Field<ListView>(wiz, "pbx_list");
                Pump(() => list.Items.Count == 3, 10);
                // With broadcast aimed where no unit answers, the typed host name is the only way
                // the three rows can come back, and they come back over TCP.
                Field<ComboBox>(wiz, "broadcastAddress").Text = "198.51.100.200";
                Field<TextBox>(wiz, "tbHostName").Text = "198.51.100.10";
                Field<Button>(wiz, "btnBrowse").PerformClick();
                // The click clears the list at once, before any answer can arrive.
                Assert.Empty(list.Items);
                Pump(() => list.Items.Count == 3, 10);
                Assert.Equal(3, list.Items.Count);
                // A finished TCP query leaves its progress bar full.
                Assert.Equal(100, Field<ProgressBar>(wiz, "TCPDiscoveryProgress").Value);
                Close(wiz);
            }
        }

        [Fact]
        public void AWhoIsBroadcastGetsOneAnswerFromEachUnit()
        {
            using (new StandIn(StandIn.SiteA + StandIn.SiteB))
            {
                // Answers are keyed by sender address, so a repeated answer from the same unit
                // overwrites its entry instead of adding one.
                List<TFTPClient> clients = TFTPClient.BroadcastWhoISForAllLANS(null, "255.255.255.255");
                Dictionary<string, string> answers = new Dictionary<string, string>();
                Pump(() =>
                {
                    foreach (TFTPClient c in clients)
                        while (c.GetAnyData() > 0)
                        {
                            IPEndPoint ep = (IPEndPoint)c.RemoteEndPoint;
                            answers[ep.Address.ToString()] = c.ConvertDataToString(ep, true);
                        }
                    return answers.Count == 2;
                }, 5);
                clients.ForEach(c => c.Dispose());
                Assert.Equal(new[] { "198.51.100.10", "198.51.100.11" }, answers.Keys.OrderBy(k => k));
                // Site A's answer holds one record for the unit and one for each of its two
                // modules, so three in all.
                Assert.Equal(3, WhoIs2.ObtainPBXInformation(answers["198.51.100.10"]).Count);
                Assert.Contains("name=\"Site B\"", answers["198.51.100.11"]);
            }
        }

        [Fact]
        public void TheHostQueryGetsTheUnitsTextOrNothing()
        {
            using (new StandIn(StandIn.SiteA + StandIn.SiteB))
            {
                LocatedIPOffice a = WhoIs2.GetIPOHostDetails(IPAddress.Parse("198.51.100.10"));
                Assert.Equal(IPAddress.Parse("198.51.100.10"), a.IPAddress);
                Assert.Equal(3, WhoIs2.ObtainPBXInformation(a.Raw).Count);

                LocatedIPOffice b = WhoIs2.GetIPOHostDetailsForSECentral(IPAddress.Parse("198.51.100.11"), IPAddress.Parse("198.51.100.10"));
                Assert.Equal(IPAddress.Parse("198.51.100.11"), b.IPAddress);
                Assert.Contains("name=\"Site B\"", b.Raw);

                // For addresses where no unit answers, both queries must return null rather than
                // throw.
                Assert.Null(WhoIs2.GetIPOHostDetailsForSECentral(IPAddress.Parse("198.51.100.14"), IPAddress.Parse("198.51.100.10")));
                Assert.Null(WhoIs2.GetIPOHostDetails(IPAddress.Parse("198.51.100.15")));
            }
        }
    }
}
