namespace UpgdWiz
{
    using System.Collections.Generic;
    using System.Threading;
    using System;
    using System.Diagnostics;
    using System.Globalization;
    using System.IO.Ports;
    using System.Net;
    using System.Net.Sockets;
    using System.Windows.Forms;
    using System.Xml.Serialization;

    public partial class UpgradeWiz : System.Windows.Forms.Form
    {
        #region Member Variables
        #region Enum
        public enum WizardDisplayTypes
        {
            DisplayUpgrade,
            DisplayLocate,
            DisplayLocateOldPwdFormat,
            DisplayLocateDontShowUser,
            DisplayExternal,
            DisplayWAN3
        }

        private enum UpgradeResultValue : int
        {
            IP500V2_INSUFFICIENT_MEMORY = 101
        }

        private enum DistributionType : int
        {
            undefined_distribution = 0,
            na_distribution = 1,
            bt_distribution = 2,
            ipnc_distribution = 3,
            ip400_distribution = 4,
            unknown_distribution = 5
        }
        #endregion

        #region Private/Protected Member Variables
        private static CfgFile cfg = new CfgFile("bin.cfg");
        /// <summary>
        /// Zero means no MessageBoxOptions flags are set.
        /// </summary>
        private static MessageBoxOptions rtloptions = 0;
        private static bool bReloadAnyway = false;
        /// <summary>
        /// Static and public, so any code can change it, and the change affects every instance.
        /// </summary>
        public static bool IsMidMarketLaunch = false;
        private static string _ManagerVersion = string.Empty;
        private static TraceSource ts = new TraceSource("UpgradeWizardTracing");
        private static readonly string reservedCharacters = "!*'();:@&=+$,/?%#[]";
        /// <summary>
        /// Static, so a lock on this object serialises callers across every UpgradeWiz instance,
        /// not just one form.
        /// </summary>
        private static readonly object _object = new object();

        private WizardDisplayTypes displaytype;
        /// <summary>
        /// The binary directory, ending with a separator: bin.cfg and the images are read there.
        /// </summary>
        private string m_binDirectory;
        private bool m_upgrading = false;
        private bool m_discoveryPending = false;
        private bool scnMode = false;
        private bool _scnDiscovery = false;
        private bool _scnSecurityDiscovery = false;
        private bool _InitialDiscovery = true;
        private bool bAutoConnecting = false;
        private bool _scnRuleEngineOn = false;
        private SCNRuleData _scnRulesObj = null;
        private List<WISystems> _discoverableIPO = null;
        private DialogResult _userLoginDlgResult = DialogResult.None;
        private int m_iOpenInBusinessEdition = 0;
        private Microsoft.Win32.RegistryKey m_regKey;
        private DummyManagedCfgSystem m_dummySystem = new DummyManagedCfgSystem();
        private TCPDiscovery m_TCPDiscovery;
        private AutoMode GoAuto = new AutoMode();
        private string m_autoModeError = null;
        private InitialInstallationRequest _initialInstallationRequested;
        private ConnectedUsingInitialDiscoveryHandler _connectedUsingInitialDiscovery;
        private int sortColumn = -1;
        private bool sortReverse = false;
        private List<CheckBoxEx> m_groupCheckBoxes = new List<CheckBoxEx>();
        /// <summary>
        /// The units once discovered, for the Known Units dialog, kept in m_knownUnitsFile.
        /// </summary>
        private System.Data.DataSet m_knownUnits;
        private string m_knownUnitsFile = System.IO.Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "UpgdWiz", "KnownUnits.xml");
        #endregion
        #endregion
        #region Properties
        public WizardDisplayTypes DisplayType => displaytype;
        /// <summary>
        /// True in every display but the upgrade display.
        /// </summary>
        public bool LocateMode => displaytype != WizardDisplayTypes.DisplayUpgrade;
        public bool IsSecurityLocate { get; set; }
        public bool IsEmbeddedLocate { get; set; }
        public bool IsConfigurationLocate { get; set; }
        public bool ErasingSecuritySetting { get; set; }
        public bool ErasingConfigurationSetting { get; set; }
        public bool SystemShutdownMode { get; set; }
        public bool RebootLocateMode { get; set; }
        public bool SCNSecurityDiscoveryMode
        {
            get { return _scnSecurityDiscovery; }
            set { _scnSecurityDiscovery = value; }
        }
        public bool SCNDiscovery
        {
            get { return _scnDiscovery; }
            set { _scnDiscovery = value; }
        }
        /// <summary>
        /// Rules of a calling program that limit the units listed until the button is pressed.
        /// </summary>
        public SCNRuleData SCNRules
        {
            set
            {
                _scnRulesObj = value;
                _scnRuleEngineOn = value != null;
            }
        }
        /// <summary>
        /// The version of the calling manager; a unit of a later version may be connected to from
        /// the plain locate display.
        /// </summary>
        public static string ManagerVersion
        {
            get { return _ManagerVersion; }
            set { _ManagerVersion = value; }
        }
        /// <summary>
        /// Called with true when a unit in its initial (default) configuration is logged in to.
        /// </summary>
        public InitialInstallationRequest InitialInstallationRequested
        {
            set { _initialInstallationRequested = value; }
        }
        /// <summary>
        /// Called on the first connect of the locate display.
        /// </summary>
        public ConnectedUsingInitialDiscoveryHandler ConnectedUsingInitialDiscovery
        {
            set { _connectedUsingInitialDiscovery = value; }
        }
        /// <summary>
        /// Every unit listed when the button was pressed, with the credentials given; the one
        /// connected to is checked (its ListItem.Checked).
        /// </summary>
        public List<WISystems> DiscoverableIPO => _discoverableIPO;
        public string LoginCaption { get; set; }
        public string LastLogedInUser { get; set; }
        public static CultureInfo CultureToUse { get; set; } = CultureInfo.CurrentUICulture;
        #endregion
        #region Private/Protected Types
        /// <summary>
        /// Data Structure to temporarily hold whois data. Created by background thread and passed to form.
        /// </summary>
        private class WhoIsData
        {
            private string m_ipaddr;
            private string m_data;
            private string m_localEndpoint;
            /// <summary>
            /// This constructor leaves the local endpoint unset, so LocalNICAddress returns null
            /// for data built this way.
            /// </summary>
            public WhoIsData(string sIPAddr, string sData)
            {
                m_ipaddr = sIPAddr;
                m_data = sData;
            }

            public WhoIsData(string sIPAddr, string sData, string sLocalEndpoint)
            {
                m_ipaddr = sIPAddr;
                m_data = sData;
                m_localEndpoint = sLocalEndpoint;
            }

            public string Address => m_ipaddr;
            public string LocalNICAddress => m_localEndpoint;

            public string Data => m_data;
        }

        public class WebClientEx : WebClient
        {
            /// <summary>
            /// The value is in milliseconds. The default of 300000 is 5 minutes (300000 / 1000 /
            /// 60).
            /// </summary>
            public int Timeout
            {
                get { return _timeout; }
                set { _timeout = value; }
            }

            /// <summary>
            /// Returns a <see cref="T:System.Net.WebRequest"/> object for the specified resource.
            /// </summary>
            /// 
            /// <returns>
            /// A new <see cref="T:System.Net.WebRequest"/> object for the specified resource.
            /// </returns>
            /// <param name="address">A <see cref="T:System.Uri"/> that identifies the resource to request.</param><filterpriority>1</filterpriority>
            protected override WebRequest GetWebRequest(Uri address)
            {
                // The timeout is read only here, when each request is built, so a new Timeout
                // value takes effect from the next request onward.
                WebRequest webRequest = base.GetWebRequest(address);
                webRequest.Timeout = Timeout; // value in milliseconds.
                return webRequest;
            }

            // Overridden return a web response with my timeout of 5 minutes.
            private int _timeout = 300000;
        }

        // Delegates
        private delegate void FoundIPOCallback(Galdevia.IPOffice.WhoIs2.Model.LocatedIPOffice lipo);
        #endregion
    }

    public class SCNRuleData
    {
        private List<string> _ipFilterList;
        public List<string> IPFilterList => _ipFilterList;
        private string _allowedVersion = "";
        public string MaxAllowedVersion => _allowedVersion;

        public SCNRuleData(List<string> ipFilterList, string allowedVersion)
        {
            // The list is stored by reference, not copied, so later changes the caller makes to it
            // appear in IPFilterList. A null list is kept as null.
            _ipFilterList = ipFilterList;
            // This always replaces the "" default, so passing null makes MaxAllowedVersion null.
            _allowedVersion = allowedVersion;
        }
    }
}
