/*
 * Checks the wizard's locate displays: silent direct access to a unit by address, the unit and
 * credentials handed back when the dialog closes, SCN neighbour grouping with its group check box,
 * and the plain locate button, which leaves the form open. Most tests show the form and poll with
 * DiscoveryTests.Pump. The dialog test runs every step from the Shown handler, so the steps
 * execute inside ShowDialog's message loop.
 */
using System.Linq;
using System.Windows.Forms;
using Xunit;

namespace UpgdWiz.Tests
{
    public class LocateTests
    {
        [Fact]
        public void GoSilentDirectAccessChecksTheUnitAtTheAddressAnsweringOrNot()
        {
            using (new StandIn(StandIn.SiteA))
            {
                UpgradeWiz wiz = new UpgradeWiz(UpgradeWiz.WizardDisplayTypes.DisplayLocateDontShowUser);
                wiz.Show();
                ListView list = DiscoveryTests.Field<ListView>(wiz, "pbx_list");
                // When the unit answers, the call fills the list with its three rows and checks
                // the unit's row, storing the credentials that were passed in.
                Assert.True(wiz.GoSilentDirectAccess("198.51.100.10", "Administrator", "secret"));
                WISystems unit = (WISystems)list.Items[0].Tag;
                Assert.True(list.Items[0].Checked);
                Assert.Equal("Site A", unit.Name);
                Assert.Equal("Administrator", unit.UserName);
                Assert.Equal("secret", unit.Password);
                Assert.Equal(3, list.Items.Count);

                // An address where no unit answers still returns true. The list is then left with
                // one checked row named by that address and carrying the credentials, and the
                // earlier rows are gone.
                Assert.True(wiz.GoSilentDirectAccess("198.51.100.14", "Administrator", "pw"));
                ListViewItem silent = Assert.Single(list.Items.Cast<ListViewItem>());
                Assert.True(silent.Checked);
                Assert.Equal("198.51.100.14", ((WISystems)silent.Tag).Name);
                Assert.Equal("Administrator", ((WISystems)silent.Tag).UserName);
                Assert.Equal("pw", ((WISystems)silent.Tag).Password);
                // Text that does not parse as an address returns false.
                Assert.False(wiz.GoSilentDirectAccess("not an address", "Administrator", "secret"));
                DiscoveryTests.Close(wiz);
            }
        }

        [Fact]
        public void ConnectClosesWithTheUnitAndTheCredentialsGiven()
        {
            using (new StandIn(StandIn.SiteA))
            {
                UpgradeWiz wiz = new UpgradeWiz(UpgradeWiz.WizardDisplayTypes.DisplayLocateDontShowUser);
                string prompted = null;
                // Running from Shown means ShowDialog's loop is already active, and the final
                // asserts see the result ShowDialog returns.
                wiz.Shown += delegate
                {
                    wiz.GoSilentDirectAccess("198.51.100.10", "Administrator", "secret");
                    ListView list = DiscoveryTests.Field<ListView>(wiz, "pbx_list");
                    // With a module checked instead of the unit, Upgrade shows a login. The timer
                    // finds it, records its user name, and cancels it, so the dialog stays open.
                    list.Items[0].Checked = false;
                    list.Items[1].Checked = true;
                    Timer answer = new Timer { Interval = 100, Enabled = true };
                    answer.Tick += delegate
                    {
                        Login3p2 login = Application.OpenForms.OfType<Login3p2>().FirstOrDefault();
                        if (login == null)
                            return;
                        answer.Stop();
                        prompted = login.UserName;
                        login.DialogResult = DialogResult.Cancel;
                    };
                    DiscoveryTests.Field<Button>(wiz, "btnUpgrade").PerformClick();
                    answer.Dispose();

                    // Calling again puts the check back on the unit, so this press should close
                    // the dialog with OK. Abort is set only if it did not close, so the test fails
                    // instead of hanging.
                    wiz.GoSilentDirectAccess("198.51.100.10", "Administrator", "secret");
                    DiscoveryTests.Field<Button>(wiz, "btnUpgrade").PerformClick();
                    if (wiz.DialogResult == DialogResult.None)
                        wiz.DialogResult = DialogResult.Abort;
                };
                Assert.Equal(DialogResult.OK, wiz.ShowDialog());
                Assert.Equal("Administrator", prompted);
                // ShowDialog has returned, but the servers stop on their own, so the test waits
                // for them before ending.
                DiscoveryTests.Pump(() => BOOTPServer.Server == null && TimeServer.Server == null, 5);
                WISystems unit = wiz.DiscoverableIPO.Find(s => s.ListItem.Checked);
                Assert.Equal(new[] { "Site A", "198.51.100.10", "Administrator", "secret" },
                    new[] { unit.Name, unit.EndPoint.Address.ToString(), unit.UserName, unit.Password });
            }
        }

        [Fact]
        public void UnitsNamingSCNNeighboursShareAGroupWhoseCheckBoxNamesTheOnesMissing()
        {
            // Adds a second neighbour address to Site A's list and adds Site B's unit. Site B
            // names Site A in return, so the only neighbour that never answers is the added one.
            string units = StandIn.SiteA.Replace("|198.51.100.11|0", "|198.51.100.11,198.51.100.12|0") +
                "unit|198.51.100.11|00e007010b01|IP 500 V2|10.1 (3)|Site B|secret|IP1000E|10.0|4000000|198.51.100.10|0\n";
            using (new StandIn(units))
            {
                UpgradeWiz wiz = new UpgradeWiz(UpgradeWiz.WizardDisplayTypes.DisplayLocate);
                wiz.SCNDiscovery = true;
                wiz.Show();
                ListView list = DiscoveryTests.Field<ListView>(wiz, "pbx_list");
                DiscoveryTests.Pump(() => list.Items.Count == 4, 10);
                Assert.Single(list.Groups.Cast<ListViewGroup>());
                Assert.Equal(4, list.Groups[0].Items.Count);
                // The single group gets one check box, and its IPOList holds just the neighbour
                // that did not answer.
                CheckBoxEx box = list.Controls.OfType<CheckBoxEx>().Single();
                Assert.Equal(new[] { "198.51.100.12" }, box.IPOList);
                // Invoking the handler directly while the box is unchecked leaves every row
                // unchecked. Once the box is checked, the same call checks all four rows.
                typeof(UpgradeWiz).GetMethod("GroupCheckBox_CheckedStateChanged", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance)
                    .Invoke(wiz, new object[] { box, System.EventArgs.Empty });
                Assert.Equal(0, list.Items.Cast<ListViewItem>().Count(i => i.Checked));
                box.Checked = true;
                typeof(UpgradeWiz).GetMethod("GroupCheckBox_CheckedStateChanged", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance)
                    .Invoke(wiz, new object[] { box, System.EventArgs.Empty });
                Assert.Equal(4, list.Items.Cast<ListViewItem>().Count(i => i.Checked));
                DiscoveryTests.Close(wiz);
            }
        }

        [Fact]
        public void TheButtonOfThePlainLocateDisplayKeepsTheWindowOpen()
        {
            using (new StandIn(StandIn.SiteA))
            {
                UpgradeWiz wiz = new UpgradeWiz(UpgradeWiz.WizardDisplayTypes.DisplayLocate);
                wiz.Show();
                ListView list = DiscoveryTests.Field<ListView>(wiz, "pbx_list");
                DiscoveryTests.Pump(() => list.Items.Count == 3, 10);
                list.Items[0].Checked = true;
                DiscoveryTests.Field<Button>(wiz, "btnUpgrade").PerformClick();
                // In the plain locate display, pressing the button sets no dialog result, leaves
                // DiscoverableIPO null and keeps the form visible.
                Assert.Equal(DialogResult.None, wiz.DialogResult);
                Assert.Null(wiz.DiscoverableIPO);
                Assert.True(wiz.Visible);
                DiscoveryTests.Close(wiz);
            }
        }
    }
}
