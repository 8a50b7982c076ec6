using System;
using System.Collections.Generic;
using System.Globalization;
using System.Net;
using System.Text.RegularExpressions;
using System.Windows.Forms;

namespace UpgdWiz
{
    /// <summary>
    /// One unit or module as its who-is record describes it. A control unit is its own Parent and
    /// holds its modules; a module's Parent is its control unit.
    /// </summary>
    public class WISystems
    {
        /// <summary>
        /// The system modes a who-is record names in its mode field.
        /// </summary>
        public enum IPOMode
        {
            UNKNOWN,
            NORSTAR,
            PARTNER,
            QUICKMODE,
            BRANCH,
            IP1000P,
            IP1000S,
            IP1000E,
            APPSERVER
        }

        /////////////////////////////////////////////////
        // Private Data.                               //
        /////////////////////////////////////////////////

        private WISystems parent;
        private List<WISystems> modules = new List<WISystems>();
        private IPEndPoint endPoint;
        private string localNICAddress;
        private CfgEntry cfg;
        private string mac;
        private string type;
        private string unitClass;
        private string version;
        private string name;
        private string licensedVersion;
        private IPOMode systemMode = IPOMode.UNKNOWN;
        private bool defaultConfig;
        private List<string> scnNeighbours = new List<string>();
        private int vermaj;
        private int vermin;

        /// <summary>
        /// Set by a calling program that reaches units through SE Central: host queries then go
        /// through the access address.
        /// </summary>
        public static bool IsSECentralAccessMode = false;

        /////////////////////////////////////////////////
        // Public Data.                                //
        /////////////////////////////////////////////////

        public WISystems Parent { get { return parent; } }
        public List<WISystems> Modules { get { return modules; } }
        public int ModuleCount { get { return modules.Count; } }
        public IPEndPoint EndPoint { get { return endPoint; } }
        public string LocalNICAddress { get { return localNICAddress; } }
        /// <summary>The bin.cfg entry for this type, or null when bin.cfg has none.</summary>
        public CfgEntry CFG { get { return cfg; } }
        public string MAC { get { return mac; } }
        public string Type { get { return type; } }
        public string Version { get { return version; } }
        public string Name { get { return name; } }
        public string LicensedVersion { get { return licensedVersion; } }
        public IPOMode SystemMode { get { return systemMode; } }
        public bool DefaultConfig { get { return defaultConfig; } }
        public List<string> SCNNeighbours { get { return scnNeighbours; } }

        public bool IsCPU { get { return unitClass == "CPU"; } }
        /// <summary>A module reached through its control unit.</summary>
        public bool IsTDM { get { return unitClass == "TDM"; } }
        /// <summary>A module with its own address.</summary>
        public bool IsLAN { get { return unitClass == "LAN"; } }
        /// <summary>A file held by the unit rather than a piece of hardware.</summary>
        public bool IsFile { get { return unitClass == "FILE"; } }

        public ListViewItem ListItem { get; set; }
        public bool Offline { get; set; }
        public string UserName { get; set; }
        public string Password { get; set; }

        public bool Version32AndHigher { get { return VersionAtLeast(3, 2); } }
        public bool Version62AndHigher { get { return VersionAtLeast(6, 2); } }
        public bool Version8AndHigher { get { return VersionAtLeast(8, 0); } }
        public bool Version81AndHigher { get { return VersionAtLeast(8, 1); } }
        public bool Version9p1AndHigher { get { return VersionAtLeast(9, 1); } }

        /////////////////////////////////////////////////
        // Public methods.                             //
        /////////////////////////////////////////////////

        /// <summary>
        /// Builds a system from one who-is record (a Match of WhoIs2.ObtainPBXInformation). With a
        /// parent it is that unit's module and joins its Modules; without, it is a control unit.
        /// A null cfg leaves CFG null.
        /// </summary>
        public WISystems(CfgFile cfgFile, WISystems parentUnit, IPAddress address, Match record, string localNIC)
        {
            parent = parentUnit ?? this;
            endPoint = new IPEndPoint(address, TFTPClient.TFTPPort);
            localNICAddress = localNIC;
            mac = record.Groups["mac"].Value;
            for (int i = 0; i < record.Groups["key"].Captures.Count; ++i)
            {
                string value = record.Groups["value"].Captures[i].Value;
                switch (record.Groups["key"].Captures[i].Value)
                {
                    case "type": type = value; break;
                    case "class": unitClass = value.ToUpperInvariant(); break;
                    case "ver": version = value; break;
                    case "name": name = value; break;
                    case "lic": licensedVersion = value; break;
                    case "defcfg": defaultConfig = value == "1"; break;
                    case "scn": scnNeighbours.AddRange(value.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries)); break;
                    case "mode":
                        if (Enum.IsDefined(typeof(IPOMode), value.ToUpperInvariant()))
                            systemMode = (IPOMode)Enum.Parse(typeof(IPOMode), value.ToUpperInvariant());
                        break;
                }
            }
            type = type ?? string.Empty;
            version = version ?? "0.0 (0)";
            if (string.IsNullOrEmpty(name))
                name = type;
            Match ver = Regex.Match(version, "^\\s*(\\d+)\\.(\\d+)");
            if (ver.Success)
            {
                vermaj = Convert.ToInt32(ver.Groups[1].Value, CultureInfo.InvariantCulture);
                vermin = Convert.ToInt32(ver.Groups[2].Value, CultureInfo.InvariantCulture);
            }
            if (cfgFile != null)
                cfg = cfgFile.GetEntry(type);
            if (parentUnit != null)
                parentUnit.modules.Add(this);
        }

        private bool VersionAtLeast(int major, int minor)
        {
            return vermaj > major || (vermaj == major && vermin >= minor);
        }
    }
}
