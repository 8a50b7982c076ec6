/*
 * Checks how the wizard orders, filters and selects its rows, and how it reads the available
 * version and keeps known units. The comparer test builds WISystems and ListViewItems by hand with
 * no form. The other tests show an UpgradeWiz against StandIn, having first set its binary
 * directory or cleared its known-units table through reflection, and poll with
 * DiscoveryTests.Pump. The known-units round trip answers the modal dialog from a timer running on
 * the same message loop.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Net;
using System.Windows.Forms;
using Galdevia.IPOffice.WhoIs2;
using Xunit;

namespace UpgdWiz.Tests
{
    public class ListTests
    {
        /// <summary>
        /// Lays out a row the way the wizard fills its first four columns, and puts the system in
        /// Tag, where the comparer and the asserts read it.
        /// </summary>
        private static ListViewItem Item(WISystems sys)
        {
            ListViewItem item = new ListViewItem(new[] { sys.Name, sys.EndPoint.Address.ToString(), sys.Type, sys.Version });
            item.Tag = sys;
            return item;
        }

        private static WISystems Sys(WISystems parent, string address, string record)
        {
            // Parses one record text and keeps only its first record as the system's data.
            return new WISystems(null, parent, IPAddress.Parse(address), WhoIs2.ObtainPBXInformation(record)[0], null);
        }

        [Fact]
        public void TheComparerPutsCpuThenLanThenMacAndTdmByItsParentsAddress()
        {
            // cpu is the parent unit. The TDM modules carry another address and MACs 02 and 01,
            // the LAN module shares cpu's address, and other is a second unit at a higher address.
            WISystems cpu = Sys(null, "198.51.100.10", "mac=\"0a\" type=\"T\" class=\"CPU\" ver=\"11.0 (1)\" name=\"X\"");
            WISystems tdm1 = Sys(cpu, "198.51.100.200", "mac=\"02\" type=\"T\" class=\"TDM\" ver=\"11.0 (1)\" name=\"X\"");
            WISystems tdm2 = Sys(cpu, "198.51.100.200", "mac=\"01\" type=\"T\" class=\"TDM\" ver=\"11.0 (1)\" name=\"X\"");
            WISystems lan = Sys(cpu, "198.51.100.10", "mac=\"03\" type=\"T\" class=\"LAN\" ver=\"11.0 (1)\" name=\"X\"");
            WISystems other = Sys(null, "198.51.100.11", "mac=\"0b\" type=\"T\" class=\"CPU\" ver=\"11.0 (1)\" name=\"Y\"");
            List<ListViewItem> items = new[] { tdm1, other, lan, tdm2, cpu }.Select(Item).ToList();

            items.Sort(new ListViewItemComparer(0, false).Compare);
            // Ascending on column 0 is expected to place children with their parent: the CPU
            // first, then its LAN module, then its TDM modules in MAC order (01 before 02), and
            // only then the unit at the higher address.
            Assert.Equal(new[] { cpu, lan, tdm2, tdm1, other }, items.Select(i => i.Tag));
            items.Sort(new ListViewItemComparer(0, true).Compare);
            // Descending is expected to reverse the whole order, children included.
            Assert.Equal(new[] { other, tdm1, tdm2, lan, cpu }, items.Select(i => i.Tag));
            items.Sort(new ListViewItemComparer(1, false).Compare);
            // Sorting on column 1 is expected to give the same order as column 0.
            Assert.Equal(new[] { cpu, lan, tdm2, tdm1, other }, items.Select(i => i.Tag));

            ListViewItem twin = Item(Sys(null, "198.51.100.12", "mac=\"0c\" type=\"T\" class=\"CPU\" ver=\"11.0 (1)\" name=\"X\""));
            ListViewItemComparer byName = new ListViewItemComparer(0, false);
            // An item compares equal to itself. Two CPUs named X are not equal: the one at the
            // lower address sorts first, in either argument order.
            Assert.Equal(new[] { 0, -1, 1 }, new[] { byName.Compare(items[0], items[0]), Math.Sign(byName.Compare(items[0], twin)), Math.Sign(byName.Compare(twin, items[0])) });
        }

        [Fact]
        public void TheKnownUnitsFilterTakesQuotesAndWildcardsAsTyped()
        {
            DataSet ds = new DataSet();
            DataTable table = ds.Tables.Add("Unit");
            // All five rows share one address, so only System Name tells them apart. The names
            // hold a quote, an asterisk, a percent sign and brackets, each of which has a meaning
            // in a DataView row filter.
            foreach (string column in new[] { "System Name", "MAC Address", "System Type", "IP Address", "Software Version" })
                table.Columns.Add(column);
            foreach (string name in new[] { "Site B", "O'Neil*", "100% Site", "Site [x]", "Site Bravo" })
                table.Rows.Add(name, "", "", "198.51.100.10", "");
            using (KnownIPOffices dlg = new KnownIPOffices())
            {
                dlg.KnownIPOfficeDS = ds;
                TextBox filter = (TextBox)typeof(KnownIPOffices).GetField("txtFilter", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(dlg);
                DataView view = (DataView)typeof(KnownIPOffices).GetField("m_dvKnownIPOffices", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(dlg);
                // Each pair is the typed text and the number of rows expected. 'Site B' matches
                // Site B and Site Bravo as a substring. The quote, '*', '%' and '[x]' each match
                // only the one name holding those characters literally, and empty text shows all
                // five rows.
                foreach (var typed in new[] { Tuple.Create("Site B", 2), Tuple.Create("O'Neil*", 1), Tuple.Create("0%", 1), Tuple.Create("[x]", 1), Tuple.Create("*", 1), Tuple.Create("", 5) })
                {
                    filter.Text = typed.Item1;
                    Assert.Equal(typed.Item2, view.Count);
                }
            }
        }

        [Fact]
        public void ANewImageInTheBinaryDirectoryChangesTheAvailableVersion()
        {
            string dir = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "upgdwiz-watch") + System.IO.Path.DirectorySeparatorChar;
            System.IO.Directory.CreateDirectory(dir);
            // bin.cfg lists v2.bin as 11.0 (1), but the header built into the image says 11.1 (7).
            System.IO.File.WriteAllBytes(dir + "v2.bin", ConfigTests.HdrImage(11, 1, 7));
            System.IO.File.WriteAllText(dir + "bin.cfg", "IP 500 V2,11.0 (1),v2.bin\r\n");
            using (new StandIn(StandIn.SiteA))
            {
                UpgradeWiz wiz = new UpgradeWiz(UpgradeWiz.WizardDisplayTypes.DisplayUpgrade);
                typeof(UpgradeWiz).GetField("m_binDirectory", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).SetValue(wiz, dir);
                wiz.Show();
                ListView list = DiscoveryTests.Field<ListView>(wiz, "pbx_list");
                DiscoveryTests.Pump(() => list.Items.Count == 3, 10);
                ListViewItem siteA = list.Items.Cast<ListViewItem>().Single(i => i.Text == "Site A");
                // Column 6 shows 11.1 (7), the version read from the image itself, not the one
                // written in bin.cfg.
                Assert.Equal("11.1 (7)", siteA.SubItems[6].Text);
                System.IO.File.WriteAllBytes(dir + "v2.bin", ConfigTests.HdrImage(11, 2, 9));
                // Moves the write time a minute ahead so the rewritten file's time differs from
                // the first write's. The row must then change to the new image version within five
                // seconds.
                System.IO.File.SetLastWriteTime(dir + "v2.bin", DateTime.Now.AddMinutes(1));
                DiscoveryTests.Pump(() => siteA.SubItems[6].Text == "11.2 (9)", 5);
                Assert.Equal("11.2 (9)", siteA.SubItems[6].Text);
                DiscoveryTests.Close(wiz);
            }
        }

        [Fact]
        public void AUnitFoundIsKnownAndTheKnownUnitsChosenAreFoundAgain()
        {
            using (new StandIn(StandIn.SiteA))
            {
                UpgradeWiz wiz = new UpgradeWiz(UpgradeWiz.WizardDisplayTypes.DisplayUpgrade);
                DataTable known = DiscoveryTests.Field<DataSet>(wiz, "m_knownUnits").Tables[0];
                // Emptying the known-units table before Show means any row found later was added
                // by discovery.
                known.Rows.Clear();
                wiz.Show();
                ListView list = DiscoveryTests.Field<ListView>(wiz, "pbx_list");
                DiscoveryTests.Pump(() => list.Items.Count == 3, 10);
                // A found unit is stored as name, MAC, type, address and version, in that column
                // order.
                Assert.Contains(known.Rows.Cast<DataRow>(), r => r.ItemArray.SequenceEqual(new object[] { "Site A", "00e007010a01", "IP 500 V2", "198.51.100.10", "11.0 (5)" }));

                // With broadcast aimed where no unit answers, the three rows can only come back
                // from the known unit chosen next.
                DiscoveryTests.Field<ComboBox>(wiz, "broadcastAddress").Text = "198.51.100.200";
                DiscoveryTests.Field<Button>(wiz, "btnBrowse").PerformClick();
                // The click opens the known-units dialog modally, so this timer, running on the
                // same message loop, finds it. It then selects Site A's row by the address in cell
                // 3 and presses OK. The timer stops itself once the dialog is found, so it acts
                // only once.
                Timer chooser = new Timer { Interval = 100, Enabled = true };
                chooser.Tick += delegate
                {
                    KnownIPOffices dlg = Application.OpenForms.OfType<KnownIPOffices>().FirstOrDefault();
                    if (dlg == null)
                        return;
                    chooser.Stop();
                    DataGridView grid = (DataGridView)typeof(KnownIPOffices).GetField("dgvKnownOffices", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(dlg);
                    grid.ClearSelection();
                    grid.Rows.Cast<DataGridViewRow>().First(r => (string)r.Cells[3].Value == "198.51.100.10").Selected = true;
                    ((Button)typeof(KnownIPOffices).GetField("btnOk", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(dlg)).PerformClick();
                };
                DiscoveryTests.Field<Button>(wiz, "btnKnownUnits").PerformClick();
                // PerformClick returns only after the modal dialog has closed, so the timer is no
                // longer needed.
                chooser.Dispose();
                DiscoveryTests.Pump(() => list.Items.Count == 3, 10);
                Assert.Equal(3, list.Items.Count);
                DiscoveryTests.Close(wiz);
            }
        }

        [Fact]
        public void TheSelectMenusCheckTheRowsTheyName()
        {
            // Adds a Voicemail LAN module to Site A, giving four rows: the unit, two TDM modules
            // and Voicemail.
            string units = StandIn.SiteA + "module|Voicemail|LAN|00e007010a04|11.0 (5)\n";
            using (new StandIn(units))
            {
                string dir = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "upgdwiz-list") + System.IO.Path.DirectorySeparatorChar;
                System.IO.Directory.CreateDirectory(dir);
                // bin.cfg offers 11.1 (1) for all three types, newer than the 11.0 (5) that each
                // row reports.
                System.IO.File.WriteAllText(dir + "bin.cfg", "IP 500 V2,11.1 (1),a.bin\r\nANALOGUE POTS8,11.1 (1),b.bin\r\nVoicemail,11.1 (1),c.bin\r\n");
                UpgradeWiz wiz = new UpgradeWiz(UpgradeWiz.WizardDisplayTypes.DisplayUpgrade);
                typeof(UpgradeWiz).GetField("m_binDirectory", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).SetValue(wiz, dir);
                wiz.Show();
                ListView list = DiscoveryTests.Field<ListView>(wiz, "pbx_list");
                DiscoveryTests.Pump(() => list.Items.Count == 4, 10);
                Func<string> checkedRows = () => string.Join(",", list.Items.Cast<ListViewItem>().Where(i => i.Checked).Select(i => i.Text).OrderBy(t => t));
                Button upgrade = DiscoveryTests.Field<Button>(wiz, "btnUpgrade");
                // Nothing is checked yet, so Upgrade starts disabled.
                Assert.False(upgrade.Enabled);
                DiscoveryTests.Field<ToolStripMenuItem>(wiz, "toolStripMenuItemSelectPBXandEXPs").PerformClick();
                // The PBX-and-expansions item checks the unit and ANALOGUE POTS8 but leaves DIG
                // DCPx16 and Voicemail unchecked, and checking rows enables Upgrade.
                Assert.Equal("ANALOGUE POTS8,Site A", checkedRows());
                Assert.True(upgrade.Enabled);
                DiscoveryTests.Field<ToolStripMenuItem>(wiz, "toolStripMenuItemSelectAll").PerformClick();
                DiscoveryTests.Field<ToolStripMenuItem>(wiz, "toolStripMenuItemDeselectPBXandEXPs").PerformClick();
                // After Select All, the deselect item leaves only Voicemail checked, so it also
                // unchecks DIG DCPx16, which the select item had left alone.
                Assert.Equal("Voicemail", checkedRows());
                DiscoveryTests.Field<ToolStripMenuItem>(wiz, "toolStripMenuItemSelectNone").PerformClick();
                Assert.Equal("", checkedRows());
                Assert.False(upgrade.Enabled);
                DiscoveryTests.Close(wiz);
            }
        }
    }
}
