/*
 * Checks that three WhoIs reply lines parse into one control unit and two child modules, and that
 * each record's fields come back as unit properties; a unit built with a null parent is expected
 * to be its own parent.
 */
using System.Net;
using System.Text.RegularExpressions;
using Galdevia.IPOffice.WhoIs2;
using Xunit;

namespace UpgdWiz.Tests
{
    public class WhoIsTests
    {
        /// <summary>
        /// Only the CPU line carries mode, defcfg, lic and scn, the POTS line has an empty name,
        /// and the voicemail line reports 9.1.
        /// </summary>
        internal const string Text =
            "mac=\"00e007010203\" type=\"IP 500 V2\" class=\"CPU\" icon=\"0\" ver=\"10.0 (5)\" name=\"Site A\" mode=\"Quickmode\" defcfg=\"1\" lic=\"10.0\" scn=\"198.51.100.11\"\r\n" +
            "mac=\"00e007010204\" type=\"ANALOGUE POTS8\" class=\"TDM\" icon=\"1\" ver=\"10.0 (5)\" name=\"\"\r\n" +
            "mac=\"00e007010205\" type=\"Voicemail\" class=\"LAN\" icon=\"2\" ver=\"9.1 (2)\" name=\"VM\"\r\n";

        [Fact]
        public void AControlUnitWithTwoModulesIsBuiltFromItsWhoIsText()
        {
            MatchCollection records = WhoIs2.ObtainPBXInformation(Text);
            Assert.Equal(3, records.Count);
            CfgFile cfg = new CfgFile("none.cfg");
            IPAddress address = IPAddress.Parse("198.51.100.10");
            WISystems unit = new WISystems(cfg, null, address, records[0], "198.51.100.1");
            WISystems pots = new WISystems(cfg, unit, address, records[1], "198.51.100.1");
            WISystems vm = new WISystems(cfg, unit, address, records[2], "198.51.100.1");

            Assert.Same(unit, unit.Parent);
            Assert.Same(unit, pots.Parent);
            // Passing unit as parent registers pots and vm in its Modules, in construction order.
            Assert.Equal(new[] { pots, vm }, unit.Modules);
            Assert.Equal(2, unit.ModuleCount);
            Assert.True(unit.IsCPU && pots.IsTDM && vm.IsLAN);
            Assert.Equal("Site A", unit.Name);
            // The record's name is empty, so the type text is expected instead.
            Assert.Equal("ANALOGUE POTS8", pots.Name);
            Assert.Equal("00e007010203", unit.MAC);
            Assert.Equal(WISystems.IPOMode.QUICKMODE, unit.SystemMode);
            Assert.True(unit.DefaultConfig);
            Assert.Equal("10.0", unit.LicensedVersion);
            Assert.Equal(new[] { "198.51.100.11" }, unit.SCNNeighbours);
            Assert.True(unit.Version9p1AndHigher);
            Assert.True(vm.Version9p1AndHigher);
            // The endpoint takes the address passed in, not one from the record.
            Assert.Equal(new IPEndPoint(address, 69), pots.EndPoint);
        }
    }
}
