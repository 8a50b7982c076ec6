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
        private static ListViewItem Item(WISystems sys)
        {
            ListViewItem item = new ListViewItem(new[] { sys.Name, sys.EndPoint.Address.ToString(), sys.Type, sys.Version });
            item.Tag = sys;
            return item;
        }

        private static WISystems Sys(WISystems parent, string address, string record)
        {
            return new WISystems(null, parent, IPAddress.Parse(address), WhoIs2.ObtainPBXInformation(record)[0], null);
        }

        [Fact]
        public void TheComparerPutsCpuThenLanThenMacAndTdmByItsParentsAddress()
        {
            WISystems cpu = Sys(null, "198.51.100.10", "mac=\"0a\" type=\"T\" class=\"CPU\" ver=\"11.0 (1)\" name=\"X\"");
            WISystems tdm1 = Sys(cpu, "198.51.100.200", "mac=\"02\" type=\"T\" class=\"TDM\" ver=\"11.0 (1)\" name=\"X\"");
            WISystems tdm2 = Sys(cpu, "198.51.100.200", "mac=\"01\" type=\"T\" class=\"TDM\" ver=\"11.0 (1)\" name=\"X\"");
            WISystems lan = Sys(cpu, "198.51.100.10", "mac=\"03\" type=\"T\" class=\"LAN\" ver=\"11.0 (1)\" name=\"X\"");
            WISystems other = Sys(null, "198.51.100.11", "mac=\"0b\" type=\"T\" class=\"CPU\" ver=\"11.0 (1)\" name=\"Y\"");
            List<ListViewItem> items = new[] { tdm1, other, lan, tdm2, cpu }.Select(Item).ToList();

            items.Sort(new ListViewItemComparer(0, false).Compare);
            Assert.Equal(new[] { cpu, lan, tdm2, tdm1, other }, items.Select(i => i.Tag));
            items.Sort(new ListViewItemComparer(0, true).Compare);
            Assert.Equal(new[] { other, tdm1, tdm2, lan, cpu }, items.Select(i => i.Tag));
            items.Sort(new ListViewItemComparer(1, false).Compare);
            Assert.Equal(new[] { cpu, lan, tdm2, tdm1, other }, items.Select(i => i.Tag));
        }

        [Fact]
        public void TheKnownUnitsFilterTakesQuotesAndWildcardsAsTyped()
        {
            DataSet ds = new DataSet();
            DataTable table = ds.Tables.Add("Unit");
            foreach (string column in new[] { "System Name", "MAC Address", "System Type", "IP Address", "Software Version" })
                table.Columns.Add(column);
            foreach (string name in new[] { "Site B", "O'Neil*", "100% Site", "Site [x]", "Site Bravo" })
                table.Rows.Add(name, "", "", "198.51.100.10", "");
            using (KnownIPOffices dlg = new KnownIPOffices())
            {
                dlg.KnownIPOfficeDS = ds;
                TextBox filter = (TextBox)typeof(KnownIPOffices).GetField("txtFilter", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(dlg);
                DataView view = (DataView)typeof(KnownIPOffices).GetField("m_dvKnownIPOffices", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(dlg);
                foreach (var typed in new[] { Tuple.Create("Site B", 2), Tuple.Create("O'Neil*", 1), Tuple.Create("0%", 1), Tuple.Create("[x]", 1), Tuple.Create("*", 1), Tuple.Create("", 5) })
                {
                    filter.Text = typed.Item1;
                    Assert.Equal(typed.Item2, view.Count);
                }
            }
        }

        [Fact]
        public void TheSelectMenusCheckTheRowsTheyName()
        {
            string units = StandIn.SiteA + "module|Voicemail|LAN|00e007010a04|11.0 (5)\n";
            using (new StandIn(units))
            {
                string dir = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "upgdwiz-list") + System.IO.Path.DirectorySeparatorChar;
                System.IO.Directory.CreateDirectory(dir);
                System.IO.File.WriteAllText(dir + "bin.cfg", "IP 500 V2,11.1 (1),a.bin\r\nANALOGUE POTS8,11.1 (1),b.bin\r\nVoicemail,11.1 (1),c.bin\r\n");
                UpgradeWiz wiz = new UpgradeWiz(UpgradeWiz.WizardDisplayTypes.DisplayUpgrade);
                typeof(UpgradeWiz).GetField("m_binDirectory", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).SetValue(wiz, dir);
                wiz.Show();
                ListView list = DiscoveryTests.Field<ListView>(wiz, "pbx_list");
                DiscoveryTests.Pump(() => list.Items.Count == 4, 10);
                Func<string> checkedRows = () => string.Join(",", list.Items.Cast<ListViewItem>().Where(i => i.Checked).Select(i => i.Text).OrderBy(t => t));
                Button upgrade = DiscoveryTests.Field<Button>(wiz, "btnUpgrade");
                Assert.False(upgrade.Enabled);
                DiscoveryTests.Field<ToolStripMenuItem>(wiz, "toolStripMenuItemSelectPBXandEXPs").PerformClick();
                Assert.Equal("ANALOGUE POTS8,Site A", checkedRows());
                Assert.True(upgrade.Enabled);
                DiscoveryTests.Field<ToolStripMenuItem>(wiz, "toolStripMenuItemSelectAll").PerformClick();
                DiscoveryTests.Field<ToolStripMenuItem>(wiz, "toolStripMenuItemDeselectPBXandEXPs").PerformClick();
                Assert.Equal("Voicemail", checkedRows());
                DiscoveryTests.Field<ToolStripMenuItem>(wiz, "toolStripMenuItemSelectNone").PerformClick();
                Assert.Equal("", checkedRows());
                Assert.False(upgrade.Enabled);
                DiscoveryTests.Close(wiz);
            }
        }
    }
}
