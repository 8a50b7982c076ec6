using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using System.Diagnostics;
using System.Windows.Forms;
using System.Globalization;
using System.Security.Cryptography;
using System.Xml.Serialization;
using Galdevia.IPOffice.WhoIs2;
using Galdevia.IPOffice.WhoIs2.Model;
using System.Net.NetworkInformation;
using System.Timers;
using Microsoft.Win32;
using System.Drawing;
using System.IO;
using System.Text.RegularExpressions;
using Galdevia.IPOffice.Help;

namespace UpgdWiz {
    public partial class UpgradeWiz : System.Windows.Forms.Form, IMainFormHelp {

        /// <summary>
        /// Stops discovery, collects credentials row by row, builds the list of systems to upgrade
        /// and raises the warnings, any of which can end the click. In the upgrade display it then
        /// starts upgrade_worker. In the locate displays the button's DialogResult of OK (set by
        /// SetUpLocateDisplay) closes the window after this returns, unless the handler sets
        /// DialogResult back to None.
        /// </summary>
        private void btnUpgrade_Click(object sender, System.EventArgs e) {
            // Defaults to Yes so the work goes ahead when no question about a running discovery is
            // asked.
            DialogResult retCnclDiscovery = DialogResult.Yes;
            // In the plain locate display (none of the security, embedded, erase, shutdown or
            // reboot modes), the click is dropped unless some checked unit runs a later version
            // than the manager; for example, with manager "11.0 (20)", a unit on "11.1 (3)" lets
            // it through.
            if (displaytype == UpgradeWiz.WizardDisplayTypes.DisplayLocate && (!IsSecurityLocate) &&
                (!IsEmbeddedLocate && !ErasingSecuritySetting && !ErasingConfigurationSetting && !SystemShutdownMode && !RebootLocateMode && !BuildVersionCoreHigherThanMgr())) {
                // None overrides the button's OK result, so the window stays open.
                DialogResult = DialogResult.None;
                return;
            }
            // Only with SCN discovery and more than one checked row is a still-running who-is or
            // TCP scan asked about; answering No leaves the window open, through the branch at the
            // end of the method.
            if ((_scnDiscovery) && (pbx_list.CheckedItems.Count > 1) && IsDiscoveryInProgress()) {
                retCnclDiscovery = ShowMessageBox(this, Properties.Resources.SCN_DISC_IN_PROGRESS + "\n" + Properties.Resources.DO_CONTINUE, Properties.Resources.sEmpty, MessageBoxButtons.YesNo, MessageBoxIcon.Question);
            }
            if (retCnclDiscovery == DialogResult.Yes) {
                // Discovery stops first so no who-is answer rewrites rows while credentials are
                // gathered and the upgrade runs.
                whoisTimer.Enabled = false;
                whois_worker.CancelAsync();
                m_TCPDiscovery.StopScan();
                whoisTimer.Stop();
                // The WAN3 display needs nothing more than closing with OK.
                if (displaytype == WizardDisplayTypes.DisplayWAN3) {
                    DialogResult = DialogResult.OK;
                    Close();
                    return;
                }
                // True only in the upgrade display. While it is set, StartDiscovery,
                // btnBrowse_Click and the check handlers leave the list alone.
                // upgrade_worker_RunWorkerCompleted and the abort paths that re-enable the
                // controls clear it again.
                m_upgrading = (displaytype == WizardDisplayTypes.DisplayUpgrade);
                WISystems WiSys = null;
                // A live view of the checked rows: rows unchecked by Ignore below drop out of it,
                // which is why it is read again after the loop.
                ListView.CheckedListViewItemCollection lvic = pbx_list.CheckedItems;
                // Set after the first shared login in SCN mode; later units then get savedUsername
                // and savedPassword without a dialog.
                bool bHasLoggedIn = false;
                string savedUsername = "";
                string savedPassword = "";

                #region set scn mode limited or unlimited
                // Several checked rows under SCN discovery put the login dialog in its SCN form;
                // one row gives the ordinary form.
                if (_scnDiscovery) {
                    if (pbx_list.CheckedItems.Count > 1) {
                        scnMode = true;
                    }
                    else {
                        scnMode = false;
                    }
                }
                #endregion
                // The caller is first told this is no initial installation; the 8.1 special case
                // below may raise the event again with true.
                if (_initialInstallationRequested != null)
                    _initialInstallationRequested(false);
                #region 8.0 Requirements, login prompt message
                Login3p2 login3p2Login = null;
                string finalPasswordForCredentialTransfer = null;
                bool bCredentialForwarding = false;
                // Credentials are forwarded only when the DevMode registry value is true and the
                // checked rows belong to more than one control unit. Each row's Parent is compared
                // with the first row's Parent: rows of unit A and its module leave it false, while
                // rows of units A and B set it.
                if ((Convert.ToBoolean(m_regKey.GetValue("DevMode", false), CultureInfo.InvariantCulture))
                    && lvic.Count > 1) {
                    WISystems rootOne = (WISystems)lvic[0].Tag;
                    for (int i = 1; i < lvic.Count; ++i) {
                        WISystems selected = (WISystems)lvic[i].Tag;
                        if (selected.Parent != rootOne.Parent) {
                            bCredentialForwarding = true;
                            break;
                        }
                    }
                }
                #endregion
                // Every checked row goes through the release and variant checks, but the login
                // part runs only when the row starts a new control unit.
                for (int i = 0; i < lvic.Count; ++i) {
                    WISystems sys = (WISystems)lvic[i].Tag;
                    // A unit running below 8.1 (65) whose image is later than that ends the whole
                    // click with a warning, before any row is upgraded.
                    if (sys.Parent.CFG != null &&
                        m_upgrading &&
                        WarnLowerRelease81_build65(sys.Parent.CFG, sys)
                    ) {
                        ShowMessageBox(this, Properties.Resources.sUpgradeFromReleaseLower81,
                                Properties.Resources.sUpgrade, MessageBoxButtons.OK,
                                MessageBoxIcon.Warning);

                        return;
                    }
                    // On a control unit whose image variant does not match its mode, the user may
                    // go on (Yes) or end the click (No).
                    if (sys.IsCPU && m_upgrading && WarnIfBinaryVariantDoesNotMatchMode(sys)
                        && ShowMessageBox(this, Properties.Resources.sUpgradeModeChangeWarning,
                                sys.Name, MessageBoxButtons.YesNo,
                                MessageBoxIcon.Exclamation) == DialogResult.No) {
                        return;
                    }
                    // A control unit row is its own Parent, so after it WiSys is that unit and the
                    // following rows with the same Parent skip the login. A module row reached
                    // first sets WiSys to the module itself, which matches no Parent.
                    if (WiSys != sys.Parent) {
                        WiSys = sys;
                        // The login is asked when no password is known for the unit, or always
                        // when Validate is off.
                        if (string.IsNullOrEmpty(WiSys.Password) || !chkValidate.Checked) {
                            // Auto mode shows no dialog; the password from the command line is
                            // used further down.
                            if (!GoAuto.Enabled) {
                                // When this stays true, the user name entered is stored next to
                                // the password at OVER; the password-dialog branch clears it for
                                // most units.
                                bool bDontUseUsername = true;
                                DialogResult drResult = DialogResult.None;
                                string userPwd = null;
                                string user = null;

                                // Units of 3.2 and later in the locate displays use one Login3p2,
                                // built on the first such unit and reused for the later ones.
                                if (sys.Version32AndHigher && (displaytype == WizardDisplayTypes.DisplayLocate || displaytype == WizardDisplayTypes.DisplayLocateDontShowUser)) {
                                    if (login3p2Login == null) {
                                        // With several rows the dialog is built in its SCN form
                                        // when SCN mode or SCN security discovery is on.
                                        if (lvic.Count > 1)
                                            login3p2Login = new Login3p2((scnMode || this.SCNSecurityDiscoveryMode));
                                        else
                                            login3p2Login = new Login3p2();

                                        login3p2Login.IsSecurityLogin = IsSecurityLocate;
                                        if (!string.IsNullOrEmpty(LoginCaption))
                                        {
                                            // Version 8 and later, while erasing security settings
                                            // in NORSTAR, PARTNER or QUICKMODE mode, gets the
                                            // configuration caption; every other case shows
                                            // LoginCaption.
                                            if ((sys != null) && (sys.Version8AndHigher && ErasingSecuritySetting) && ((sys.SystemMode == WISystems.IPOMode.NORSTAR) ||
                                            (sys.SystemMode == WISystems.IPOMode.PARTNER) || (sys.SystemMode == WISystems.IPOMode.QUICKMODE)))
                                                login3p2Login.Text = Properties.Resources.CONFIGURATION_LOGIN_CAPTION;
                                            else
                                                login3p2Login.Text = LoginCaption;
                                        }

                                        // Describes the unit as its name, then in brackets a role
                                        // prefix for the IP1000P, IP1000S and IP1000E modes
                                        // followed by the unit type. A unit named "Site1" in
                                        // IP1000S mode gives "Site1 (" + SYSTEM_SECONDARY + " - "
                                        // + Type + ")"; other modes have no prefix.
                                        string description = sys.Parent.Name;
                                        string unitType = string.Empty;
                                        switch (sys.Parent.SystemMode)
                                        {
                                            case WISystems.IPOMode.IP1000P:
                                                unitType = Properties.Resources.SYSTEM_PRIMARY + " - ";
                                                break;
                                            case WISystems.IPOMode.IP1000S:
                                                unitType = Properties.Resources.SYSTEM_SECONDARY + " - ";
                                                break;
                                            case WISystems.IPOMode.IP1000E:
                                                unitType = Properties.Resources.SYSTEM_EXPANSION + " - ";
                                                break;
                                        }
                                        description = description + " (" + unitType + sys.Parent.Type + ")";

                                        login3p2Login.ChangeUnitDescription(description);
                                        // A control unit row is offered the user who last logged
                                        // in; a module row gets its control unit's user name.
                                        if (object.ReferenceEquals(sys.Parent, sys))
                                        {
                                            login3p2Login.UserName = LastLogedInUser;
                                        }
                                        else
                                        {
                                            login3p2Login.UserName = sys.Parent.UserName;
                                        }
                                    }
                                    // The login is skipped only in the configuration locate for a
                                    // unit whose mode is none of those listed. drResult then stays
                                    // None, so OVER stores nothing and records None as the login
                                    // result.
                                    if (!(IsConfigurationLocate && ((WiSys.SystemMode != WISystems.IPOMode.NORSTAR) &&
                                        (WiSys.SystemMode != WISystems.IPOMode.QUICKMODE) &&
                                        (WiSys.SystemMode != WISystems.IPOMode.BRANCH) &&
                                        (WiSys.SystemMode != WISystems.IPOMode.IP1000P) &&
                                        (WiSys.SystemMode != WISystems.IPOMode.IP1000S) &&
                                        (WiSys.SystemMode != WISystems.IPOMode.IP1000E) &&
                                        (WiSys.SystemMode != WISystems.IPOMode.APPSERVER))))
                                    {
                                        // In SCN mode with "reuse credential" ticked, the dialog
                                        // is shown for the first unit only. Its answers are saved,
                                        // and every later unit takes them with an OK result and no
                                        // dialog.
                                        if (scnMode || this._scnSecurityDiscovery)
                                        {
                                            if (login3p2Login.ReuseCredential)
                                            {
                                                if (!bHasLoggedIn)
                                                {
                                                    drResult = login3p2Login.ShowDialog();
                                                    // A result other than OK (Cancel or Ignore) is
                                                    // handled at OVER like any other answer.
                                                    if (drResult != DialogResult.OK)
                                                        goto OVER;
                                                    userPwd = login3p2Login.Password;
                                                    LastLogedInUser = login3p2Login.UserName;
                                                    user = login3p2Login.UserName;
                                                    savedUsername = login3p2Login.UserName;
                                                    savedPassword = login3p2Login.Password;
                                                    bHasLoggedIn = true;
                                                    goto OVER;
                                                }
                                                userPwd = savedPassword;
                                                LastLogedInUser = savedUsername;
                                                user = savedUsername;
                                                drResult = DialogResult.OK;
                                                goto OVER;
                                            }
                                        }
                                        // Outside that reuse, the dialog is prepared again for
                                        // each unit; clearing the password keeps the previous
                                        // unit's password from being offered.
                                        login3p2Login.ClearPassword();
                                        login3p2Login.IsSecurityLogin = IsSecurityLocate;
                                        if (!string.IsNullOrEmpty(LoginCaption))
                                        {
                                            if ((sys != null) && (sys.Version8AndHigher && ErasingSecuritySetting) && ((sys.SystemMode == WISystems.IPOMode.NORSTAR) ||
                                            (sys.SystemMode == WISystems.IPOMode.PARTNER) || (sys.SystemMode == WISystems.IPOMode.QUICKMODE)))
                                                login3p2Login.Text = Properties.Resources.CONFIGURATION_LOGIN_CAPTION;
                                            else
                                                login3p2Login.Text = LoginCaption;
                                        }

                                        string description = sys.Parent.Name;
                                        string unitType = string.Empty;
                                        switch (sys.Parent.SystemMode)
                                        {
                                            case WISystems.IPOMode.IP1000P:
                                                unitType = Properties.Resources.SYSTEM_PRIMARY + " - ";
                                                break;
                                            case WISystems.IPOMode.IP1000S:
                                                unitType = Properties.Resources.SYSTEM_SECONDARY + " - ";
                                                break;
                                            case WISystems.IPOMode.IP1000E:
                                                unitType = Properties.Resources.SYSTEM_EXPANSION + " - ";
                                                break;
                                        }
                                        description = description + " (" + unitType + sys.Parent.Type + ")";

                                        login3p2Login.ChangeUnitDescription(description);
                                        if (object.ReferenceEquals(sys.Parent, sys))
                                        {
                                            login3p2Login.UserName = LastLogedInUser;
                                        }
                                        else
                                        {
                                            login3p2Login.UserName = sys.Parent.UserName;
                                        }

                                        // The last checked row hides the reuse option, as no later
                                        // unit could take the credentials.
                                        if (i == (lvic.Count - 1))
                                        {
                                            login3p2Login.ShowReuseCredential = false;
                                        }

                                        #region 8.1 special case
                                        // A unit still on its default configuration, in a plain
                                        // locate (no security, erase, embedded or upgrade), of one
                                        // of the listed types, is treated as an initial
                                        // installation when it runs 8.1 or later in one of the
                                        // listed modes, or 6.2 or later in branch mode.
                                        if (WiSys.DefaultConfig &&
                                            !IsSecurityLocate && !ErasingSecuritySetting && !IsEmbeddedLocate && !m_upgrading &&
                                            (WiSys.Type == "IPO-UCM" || WiSys.Type == "IP 500 V2" ||
                                            WiSys.Type == "IP 500 V3" || WiSys.Type == "IPO-Linux-PC") &&
                                            (
                                                (WiSys.Version81AndHigher &&
                                                    ((WiSys.SystemMode == WISystems.IPOMode.NORSTAR && 
                                                        (WiSys.Type == "IP 500 V2" || 
                                                            WiSys.Type == "IP 500 V3"))
                                                    || WiSys.SystemMode == WISystems.IPOMode.IP1000E
                                                    || WiSys.SystemMode == WISystems.IPOMode.QUICKMODE
                                                    || WiSys.SystemMode == WISystems.IPOMode.IP1000P
                                                    || WiSys.SystemMode == WISystems.IPOMode.IP1000S
                                                    || WiSys.SystemMode == WISystems.IPOMode.APPSERVER)) ||
                                                (WiSys.Version62AndHigher
                                                    && WiSys.SystemMode == WISystems.IPOMode.BRANCH))
                                        ) {
                                            // The caller is told this is an initial installation,
                                            // undoing the false sent before the loop.
                                            if(_initialInstallationRequested != null)
                                                _initialInstallationRequested(true);
                                            // From 9.1 the credentials are asked and written
                                            // straight onto the unit. Below 9.1 the fixed
                                            // credentials written here are used; drResult then
                                            // stays None, so OVER stores nothing more.
                                            if (WiSys.Version9p1AndHigher) {
                                                drResult = login3p2Login.ShowDialog();
                                                userPwd = login3p2Login.Password;
                                                LastLogedInUser = login3p2Login.UserName;
                                                user = login3p2Login.UserName;
                                                WiSys.UserName = user;
                                                WiSys.Password = userPwd;
                                            }
                                            else {
                                                LastLogedInUser = "Administrator";
                                                user = "Administrator";
                                                userPwd = "Administrator";
                                                WiSys.UserName = user;
                                                WiSys.Password = userPwd;
                                            }
                                        }
                                        else
                                        #endregion
                                        {
                                            drResult = login3p2Login.ShowDialog();
                                            userPwd = login3p2Login.Password;
                                            LastLogedInUser = login3p2Login.UserName;
                                            user = login3p2Login.UserName;
                                        }
                                    }
                                }
                                else if (finalPasswordForCredentialTransfer == null) {
                                    // For units other than the tested type, the user name entered
                                    // is not stored when the unit is 3.2 or later, or in the
                                    // upgrade or locate-dont-show displays. Units of the tested
                                    // type always store it.
                                    if (!(sys.Type.Equals("IP 500 V3") ||
                                    sys.Parent.Type.Equals("IP 500 V3"))) {
                                        if (sys.Version32AndHigher
                                            || displaytype == WizardDisplayTypes.DisplayUpgrade
                                            || displaytype == WizardDisplayTypes.DisplayLocateDontShowUser)
                                            bDontUseUsername = false;
                                    }

                                    bool bSendPasswordToAll = false;
                                    // A unit or parent of the tested type gets a Login3p2; other
                                    // units get a PasswordDlg built around m_dummySystem. Both are
                                    // prefilled with the control unit's password, and in the
                                    // upgrade display both show the unit-login caption and offer
                                    // reuse when forwarding is on.
                                    if (sys.Type.Equals("IP 500 V3") ||
                                    sys.Parent.Type.Equals("IP 500 V3")) {
                                        Login3p2 plogin = new Login3p2();
                                        if (displaytype == WizardDisplayTypes.DisplayUpgrade) {
                                            plogin.Text = Properties.Resources.sUnitLogin;
                                            if (bCredentialForwarding)
                                                plogin.ShowReuseCredential = true;
                                        }

                                        plogin.ChangeUnitDescription(sys.Parent.Name + " - " +
                                                sys.Parent.Type);
                                        plogin.Password = sys.Parent.Password;

                                        drResult = plogin.ShowDialog();
                                        userPwd = plogin.Password;
                                        user = plogin.UserName;
                                        bSendPasswordToAll = plogin.ReuseCredential;
                                    }
                                    else {
                                        PasswordDlg dlg = new PasswordDlg(m_dummySystem, bDontUseUsername, displaytype == WizardDisplayTypes.DisplayUpgrade);
                                        if (displaytype == WizardDisplayTypes.DisplayUpgrade) {
                                            dlg.Text = Properties.Resources.sUnitLogin;
                                            if (bCredentialForwarding)
                                                dlg.ShowReuseCredential = true;
                                        }

                                        dlg.ChangeUnitDescription(sys.Parent.Name + " - " +
                                                sys.Parent.Type);
                                        dlg.Password = sys.Parent.Password;

                                        drResult = dlg.ShowDialog();
                                        userPwd = dlg.Password;
                                        user = dlg.UserName;
                                        bSendPasswordToAll = dlg.ReuseCredential;
                                    }

                                    // An OK with forwarding and reuse ticked keeps the password.
                                    // It is then non-null, so this unit too goes through the
                                    // forwarding branch at OVER, and every later unit skips its
                                    // dialog.
                                    if (drResult == DialogResult.OK) {
                                        if (bCredentialForwarding) {
                                            if (bSendPasswordToAll)
                                                finalPasswordForCredentialTransfer = userPwd;
                                        }
                                    }
                                }
                                // Applies the answer. OK stores the password, and the user name
                                // where bDontUseUsername says so, on the control unit and on the
                                // row when the row is a module. Ignore marks the row and its
                                // checked modules as skipped and unchecks them. Cancel abandons
                                // the click with the window left open. Any other result stores
                                // nothing.
                                OVER:
                                if (finalPasswordForCredentialTransfer == null) {
                                    _userLoginDlgResult = drResult;
                                    switch (drResult) {
                                        case DialogResult.OK:
                                            sys.Parent.Password = userPwd;
                                            if (bDontUseUsername)
                                                sys.Parent.UserName = user;
                                            if (sys.Parent != sys) {
                                                sys.Password = userPwd;
                                                if (bDontUseUsername)
                                                    sys.UserName = user;
                                            }
                                            break;
                                        case DialogResult.Ignore:
                                            StatusFunction(lvic[i],
                                                    Properties.Resources.sSkipped);
                                            SetItemCheckedState(lvic[i], false);
                                            foreach (WISystems m in sys.Modules) {
                                                if (m.ListItem != null && m.ListItem.Checked) {
                                                    SetItemCheckedState(m.ListItem, false);
                                                    StatusFunction(m.ListItem,
                                                            Properties.Resources.sSkipped);
                                                }
                                            }
                                            break;
                                        case DialogResult.Cancel:
                                            // None keeps a locate window from closing through the
                                            // button's OK.
                                            DialogResult = DialogResult.None;
                                            login3p2Login = null;
                                            m_upgrading = false;
                                            return;
                                    }
                                }
                                else {
                                    // A forwarded password goes to the unit and the row; the user
                                    // name is left as it was.
                                    sys.Parent.Password = finalPasswordForCredentialTransfer;
                                    if (sys.Parent != sys) {
                                        sys.Password = finalPasswordForCredentialTransfer;
                                    }
                                }
                            } // GoAuto.Enabled false
                            else {
                                // Auto mode sets the command-line password on both the control
                                // unit and the row.
                                sys.Parent.Password = GoAuto.Password;
                                sys.Password = GoAuto.Password;
                            }
                        }
                    }
                }
                // Read again because Ignore may have unchecked rows during the loop.
                lvic = pbx_list.CheckedItems;
                // With nothing left checked, the upgrade display only says so. The locate displays
                // offer direct access to the host typed in tbHostName, or close with Cancel.
                if (lvic.Count == 0) {
                    if (displaytype != WizardDisplayTypes.DisplayLocate && displaytype != WizardDisplayTypes.DisplayLocateDontShowUser) {
                        ShowMessageBox(this, Properties.Resources.sNoItems, MessageBoxIcon.Information);
                    }
                    else {
                        if (ShowMessageBox(this, Properties.Resources.NO_IP_OFFICE_SELECTED, Properties.Resources.sEmpty, MessageBoxButtons.OKCancel, MessageBoxIcon.Question) == DialogResult.OK) {
                            GoDirectAccess();
                        }
                        else {
                            DialogResult = DialogResult.Cancel;
                        }
                    }
                    m_upgrading = false;
                    return;
                }
                // The controls stay off while the rows are filtered and the warnings asked; each
                // warning's No turns them back on.
                btnBrowse.Enabled = false;
                btnUpgrade.Enabled = false;
                               
                if (displaytype == WizardDisplayTypes.DisplayUpgrade) {
                    btnCancel.Enabled = false;
                }
                
                broadcastAddress.Enabled = false;
                chkValidate.Enabled = false;
                // m_upgrading is already set in the upgrade display, so this turns the memory card
                // options off.
                UpdateMemoryCardOptions();

                // The systems handed to upgrade_worker, in the order of the checked rows.
                List<WISystems> listSystems = new List<WISystems>();
                // 4.0 related
                List<WISystems> listAlias = new List<WISystems>();
                bool bIf4 = false;  //some selected modules will change to 4.0 firmware
                bool bIfLicense = false;    //there is at least one item that needs a software license to be upgraded
                bool bIf10 = false;  //some selected modules will change to Release 10.0 firmware
                string resultMsg = "";
                string unsMsg = Properties.Resources.sUnsupportedHardwareExpansionModules + "\n";
                bool bFoundDS16 = false;
                bool bFoundDS30 = false;
                bool bFoundS08 = false;
                bool bFoundPOTS8 = false;
                bool bFoundPOTS16 = false;
                bool bFoundPOTS30 = false;
                bool bUnitRelease10 = false;

                foreach (ListViewItem lvi in lvic) {
                    WISystems sys = (WISystems)lvi.Tag;
                    // Voicemail-type rows under a control unit of the tested type are left out of
                    // the list, stay checked and skip every check below.
                    if (sys.Type.Contains("Voicemail") == true &&
                        (sys.Parent != null) &&
                        (sys.Parent.Type.Equals("IP 500 V3"))) {
                        continue;
                    }
                    else {
                        if (sys.CFG != null) {
                            if (sys.CFG.Version.StartsWith("1.99 (1"))
                                listAlias.Add(sys);
                        }
                        if (!ReferenceEquals(sys.Parent, sys) &&
                            listAlias.IndexOf(sys.Parent) != -1) {
                            SetItemCheckedState(lvi, false);
                        }
                        else {
                            listSystems.Add(sys);
                        }
                    }

                    // Marks the system for the offline option, which UpgradeSystem passes to the
                    // unit.
                    if (chkOffline.Visible && chkOffline.Checked)
                        sys.Offline = true;

                    // The checks below rely on sys.CFG being set, which pbx_list_ItemChecked keeps
                    // true for checked rows outside the locate displays. The image major is the
                    // text before the first dot ("11.1 (5)" gives 11). A module's image major is
                    // lowered by 2 before it is compared with the control unit's running major.
                    if (displaytype == WizardDisplayTypes.DisplayUpgrade) {
                        int iMajor = Convert.ToInt32(
                            sys.CFG.Version.Substring(0,
                            sys.CFG.Version.IndexOf('.')));
                        if (!sys.IsCPU)
                            iMajor = iMajor - 2;
                        int piMajor = Convert.ToInt32(
                            sys.Parent.Version.Substring(0,
                            sys.Parent.Version.IndexOf('.')));

                        // Crossing to 4 warns. A control unit on "3.2 (55)" with image "4.0 (8)"
                        // gives 4 and 3; a module image "6.0 (1)" gives 6 - 2 = 4.
                        if (iMajor >= 4 && piMajor < 4)
                            bIf4 = true;

                        // Any system whose control unit's image is of a later major release than
                        // its licence sets the licence warning.
                        if (sys.Parent.CFG != null)
                            if (WarnCheckLicense(sys.Parent.CFG, sys.Parent))
                                bIfLicense = true;

                        // For rows below 9.1 under a control unit of the tested type, except rows
                        // marked IsFile whose type starts with that type string, the image version
                        // is split into major and minor.
                        if (sys.Parent.Type.Equals("IP 500 V2") && sys.Version9p1AndHigher == false)
                        {
                            if ((sys.IsFile == false) || (sys.Type.StartsWith("IP 500 V2") == false)) {
                                int UnitMajor = Convert.ToInt32(
                                                                sys.CFG.Version.Substring(0,
                                                                    sys.CFG.Version.IndexOf('.')));

                                string UnitVersionMinorBuild = sys.CFG.Version.Substring(
                                                                   Convert.ToString(UnitMajor).Length + 1);

                                // The minor ends at the next dot, or else at the bracket. "0.0.3
                                // build 1" gives 0. "1 (22)" gives "1 ", which Convert.ToInt32
                                // reads as 1 because trailing white space is allowed.
                                int UnitMinor = 0;
                                if (UnitVersionMinorBuild.Contains(".")) {
                                    UnitMinor = Convert.ToInt32(UnitVersionMinorBuild.Substring(0,
                                   UnitVersionMinorBuild.IndexOf('.')));
                                }
                                else {
                                    UnitMinor = Convert.ToInt32(UnitVersionMinorBuild.Substring(0,
                                   UnitVersionMinorBuild.IndexOf('(')));

                                }

                                // Release 10 means a major above 9 or exactly 9.1. Once set it
                                // stays set, so the modules of every later unit are checked too.
                                if ((UnitMajor > 9) || ((UnitMajor == 9) && (UnitMinor == 1)))
                                    bUnitRelease10 = true;

                                // Get Analogue and DS modules
                                if (sys.ModuleCount > 0) {
                                    if (bUnitRelease10) {
                                        foreach (WISystems m in sys.Modules) {
                                            if ((m.Type.Equals("ANALOG POTS8+") ||
                                                m.Type.Equals("ANALOGUE POTS8")) &&
                                                !bFoundPOTS8 && !m.MAC.ToUpper().Equals("FF")) {
                                                unsMsg += "\tPhone 8\n";
                                                bFoundPOTS8 = true;
                                                continue;
                                            }

                                            if ((m.Type.Equals("ANALOG POTS16+") ||
                                                m.Type.Equals("ANALOG POTS16")) &&
                                                !bFoundPOTS16 && !m.MAC.ToUpper().Equals("FF")) {
                                                unsMsg += "\tPhone 16\n";
                                                bFoundPOTS16 = true;
                                                continue;
                                            }

                                            if ((m.Type.Equals("ANALOG POTS30+") ||
                                                m.Type.Equals("ANALOG POTS30")) &&
                                                !bFoundPOTS30 && !m.MAC.ToUpper().Equals("FF")) {
                                                unsMsg += "\tPhone 30\n";
                                                bFoundPOTS30 = true;
                                                continue;
                                            }

                                            if (m.Type.Equals("DIG DCPx16") && !bFoundDS16 && !m.MAC.ToUpper().Equals("FF")) {
                                                unsMsg += "\tDS16\n";
                                                bFoundDS16 = true;
                                            }
                                            else if (m.Type.Equals("DIG DCPx30") && !bFoundDS30 && !m.MAC.ToUpper().Equals("FF")) {
                                                unsMsg += "\tDS30\n";
                                                bFoundDS30 = true;
                                            }
                                            else if (m.Type.Equals("DIGITAL S0x8") && !bFoundS08 && !m.MAC.ToUpper().Equals("FF")) {
                                                unsMsg += "\tSO8\n";
                                                bFoundS08 = true;
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
                // Outside the locate displays, shows the release-10 warning followed by the
                // unsupported modules found. No restores the controls and ends the click.
                if (bUnitRelease10 && !LocateMode) {
                    resultMsg = Properties.Resources.sUnsupportedHardware + "\n\n";
                    if (bFoundPOTS8 || bFoundPOTS16 || bFoundPOTS30 || bFoundDS16 || bFoundDS30 || bFoundS08)
                        resultMsg = resultMsg + unsMsg;
                    resultMsg = resultMsg + "\n" + Properties.Resources.sUnsupportedHardwareProceedUpgrade;
                    if (ShowMessageBox(this, resultMsg,
                                Properties.Resources.sUpgrade, MessageBoxButtons.YesNo,
                                MessageBoxIcon.Warning) == DialogResult.No) {
                        broadcastAddress.Enabled = true;
                        chkValidate.Enabled = true;
                        chkOffline.Enabled = true;
                        btnBrowse.Enabled = true;
                        btnUpgrade.Enabled = true;
                        btnCancel.Enabled = true;
                        m_upgrading = false;
                        UpdateMemoryCardOptions();
                        return;
                    }
                }
                // The 4.0 crossing found above needs its own Yes before anything is sent.
                if (bIf4) {
                    if (ShowMessageBox(this, Properties.Resources.sUpgradeToFourWarning,
                                    Properties.Resources.sUpgrade, MessageBoxButtons.YesNo,
                                    MessageBoxIcon.Warning) == DialogResult.No) {
                        broadcastAddress.Enabled = true;
                        chkValidate.Enabled = true;
                        chkOffline.Enabled = true;
                        btnBrowse.Enabled = true;
                        btnUpgrade.Enabled = true;
                        btnCancel.Enabled = true;
                        m_upgrading = false;
                        UpdateMemoryCardOptions();
                        return;
                    }
                }
                // A licence shortfall found above needs its own Yes as well.
                if (bIfLicense) {
                    if (ShowMessageBox(this, Properties.Resources.sUpgradeSoftwareLicense,
                                    Properties.Resources.sUpgrade, MessageBoxButtons.YesNo,
                                    MessageBoxIcon.Warning) == DialogResult.No) {
                        broadcastAddress.Enabled = true;
                        chkValidate.Enabled = true;
                        chkOffline.Enabled = true;
                        btnBrowse.Enabled = true;
                        btnUpgrade.Enabled = true;
                        btnCancel.Enabled = true;
                        m_upgrading = false;
                        UpdateMemoryCardOptions();
                        return;
                    }
                }

                if (bIf10) {
                    if (ShowMessageBox(this, Properties.Resources.sUpgradeToRelease10OrHigher,
                                    Properties.Resources.sUpgrade, MessageBoxButtons.YesNo,
                                    MessageBoxIcon.Warning) == DialogResult.No) {
                        broadcastAddress.Enabled = true;
                        chkValidate.Enabled = true;
                        chkOffline.Enabled = true;
                        btnBrowse.Enabled = true;
                        btnUpgrade.Enabled = true;
                        btnCancel.Enabled = true;
                        m_upgrading = false;
                        UpdateMemoryCardOptions();
                        return;
                    }
                }
                   
                //10.0           
                m_iOpenInBusinessEdition = 0;
                // The edition sent with each image: 0 by default, 1 for the BEM box, 2 for SSL
                // VPN. SSL VPN wins when both are ticked, though chkLaunchInBEM_CheckedChanged
                // clears it whenever BEM is ticked.
                if (this.chkLaunchInBEM.Checked)
                    m_iOpenInBusinessEdition = 1;
                if (this.chkEnableSSLVPN.Checked)
                    m_iOpenInBusinessEdition = 2;
                btnBrowse.Enabled = false;
                btnUpgrade.Enabled = false;
                if (displaytype == WizardDisplayTypes.DisplayUpgrade) {
                    btnCancel.Enabled = false;
                }
                broadcastAddress.Enabled = false;
                chkValidate.Enabled = false;
                chkOffline.Enabled = false;
                UpdateMemoryCardOptions();
                // Only the upgrade display starts the worker and the marquee for rows that wait
                // without a measure. The locate displays have nothing to run and close through the
                // button's OK.
                if (DisplayType == WizardDisplayTypes.DisplayUpgrade) {
                    marqueeTimer.Enabled = true;
                    upgrade_worker.RunWorkerAsync(listSystems);
                }
                // The ConnectedUsingInitialDiscovery callback fires only on the first locate click,
                // and not while auto-connecting.
                if (displaytype == WizardDisplayTypes.DisplayLocate && _InitialDiscovery && !bAutoConnecting) {
                    // Cleared first so the callback fires once per window.
                    _InitialDiscovery = false;
                    if (_connectedUsingInitialDiscovery != null)
                        _connectedUsingInitialDiscovery();
                }
                // Every listed unit and module, checked or not, is kept for the caller.
                if (_discoverableIPO == null)
                    _discoverableIPO = new List<WISystems>();
                _discoverableIPO.Clear();
                foreach (ListViewItem lVi in pbx_list.Items) {
                    if (lVi.Tag != null) {
                        _discoverableIPO.Add(lVi.Tag as WISystems);
                    }
                }
                // SCN rules are switched off after the click, so discovery from now on lists every
                // unit.
                _scnRuleEngineOn = false;
                _scnRulesObj = null;
            }
            else if (retCnclDiscovery == DialogResult.No) {
                // None keeps the window open so discovery can finish.
                DialogResult = DialogResult.None;
            }
        }
        /// <summary>
        /// Clears the list and finds one unit at address without any dialog, giving it the
        /// credentials and checking its first row. Returns true when that worked; an exception,
        /// such as an address that does not parse or no row being listed, is traced and gives
        /// false.
        /// </summary>
        public bool GoSilentDirectAccess(string address, string userName, string password)
        {
            bool bIPOFound = false;
            try
            {
                this.Cursor = Cursors.WaitCursor;
                this.pbx_list.Items.Clear();
                // The broadcast goes out on every LAN to address; the replies are read from the
                // returned clients below.
                BackgroundWorker tftpSendWhoIsWorker = new BackgroundWorker();
                List<TFTPClient> listtftPClient = TFTPClient.BroadcastWhoISForAllLANS(tftpSendWhoIsWorker, address);

                List<WhoIsData> listIPO = new List<WhoIsData>();
                // A fixed two-second wait, after which each client is read once, so each client
                // gives at most one answer.
                Thread.Sleep(2000);
                foreach (TFTPClient tClient in listtftPClient)
                {
                    if (tClient.GetAnyData() > 0)
                    {
                        IPEndPoint ipEndPoint = (System.Net.IPEndPoint)tClient.RemoteEndPoint;
                        WhoIsData wData = new WhoIsData(ipEndPoint.Address.ToString(), tClient.ConvertDataToString(ipEndPoint, false));
                        listIPO.Add(wData);
                    }
                }

                this.Cursor = Cursors.Default;
                // With exactly one answer its rows are listed and given the credentials. With more
                // than one, none get them, but the first row is still checked below.
                if (listIPO.Count == 1)
                {
                    this.AddLocatedSwitchesToView(listIPO);
                    WISystems dControl = this.pbx_list.Items[0].Tag as WISystems;
                    dControl.Parent.UserName = userName;
                    dControl.Parent.Password = password;
                    dControl.UserName = userName;
                    dControl.Password = password;
                }
                else if (listIPO.Count == 0)
                {
                    LocatedIPOffice IpoData = null;
                    // No who-is answer: the host is asked directly, in the way SE central access
                    // mode needs when that mode is on.
                    if (WISystems.IsSECentralAccessMode)
                    {
                        IpoData = WhoIs2.GetIPOHostDetailsForSECentral(IPAddress.Parse(address), IPAddress.Parse(address));
                    }
                    else
                    {
                        IpoData = WhoIs2.GetIPOHostDetails(IPAddress.Parse(address));
                    }
                    string strIpoData = string.Empty;
                    if (IpoData != null)
                        strIpoData = IpoData.Raw;
                    else
                        strIpoData = "mac=\"__\" type=\"IP 500 V2\" class=\"CPU\" icon=\"0\" ver=\"3.2 (0)\" name=\"" + address + "\" \r\nstate=\"3\"\r\n";
                    WhoIsData wData = new WhoIsData(address, strIpoData);
                    List<WhoIsData> listIPO_ = new List<WhoIsData>();
                    listIPO_.Add(wData);
                    AddLocatedSwitchesToView(listIPO_);
                    // Items[0] is the control unit's row, since the first record of an answer is
                    // shown before its modules.
                    WISystems dControl = this.pbx_list.Items[0].Tag as WISystems;
                    dControl.Parent.UserName = userName;
                    dControl.Parent.Password = password;
                    dControl.UserName = userName;
                    dControl.Password = password;
                }
                this.pbx_list.Items[0].Checked = true;
                bIPOFound = true;
            }
            catch (Exception Ex)
            {
                System.Diagnostics.Trace.WriteLine(Ex.Message);
            }
            return bIPOFound;
        }

        /// <summary>
        /// Milliseconds the who-is answers are waited for after each who-is.
        /// </summary>
        private const int WhoIsWaitMs = 3000;

        /// <summary>
        /// The display type is stored before InitializeComponent. The registry key under the
        /// current user is opened, or created when missing, and holds the binary directory, which
        /// otherwise defaults to the current directory. In the upgrade display the command line may
        /// switch on auto mode and change the directory.
        /// </summary>
        public UpgradeWiz(WizardDisplayTypes displayType) {
            displaytype = displayType;
            InitializeComponent();
            m_regKey = Registry.CurrentUser.CreateSubKey("Software\\UpgdWiz");
            m_binDirectory = Convert.ToString(m_regKey.GetValue("BinDirectory", Environment.CurrentDirectory), CultureInfo.InvariantCulture);
            if (displaytype == WizardDisplayTypes.DisplayUpgrade) {
                try {
                    GoAuto.CheckCommandLine(Environment.GetCommandLineArgs(), ref m_binDirectory);
                }
                catch (FormatException ex) {
                    // A bad address or count leaves the wizard as a plain start; Load tells why.
                    GoAuto = new AutoMode();
                    // A bad address or count resets GoAuto to a new AutoMode; the message is kept
                    // for UpgradeWiz_Load to show once the window exists.
                    m_autoModeError = ex.Message;
                }
            }
            // Every later path is m_binDirectory plus a file name, so a separator is added here:
            // "C:\bin" becomes "C:\bin\".
            if (!m_binDirectory.EndsWith("\\", StringComparison.Ordinal) && !m_binDirectory.EndsWith("/", StringComparison.Ordinal))
                m_binDirectory += "\\";
            // Units found by the TCP scan come back through FoundIPO.
            m_TCPDiscovery = new TCPDiscovery(this, new FoundIPOCallback(FoundIPO));
            if (LocateMode)
                SetUpLocateDisplay();
            // Read once at start; RememberKnownUnit and btnKnownUnits_Click write the data set
            // back.
            m_knownUnits = LoadKnownUnits(m_knownUnitsFile);
            // Both a changed and a newly created image re-read the affected entries.
            fsWatcherBinDirectory.Changed += fsWatcherBinDirectory_Changed;
            fsWatcherBinDirectory.Created += fsWatcherBinDirectory_Changed;
        }

        #region Tracing
        /// <summary>
        /// Passes through to the trace source ts, which is shared by all windows.
        /// </summary>
        public static void TraceEvent(TraceEventType eventType, int id, string format, params object[] args) {
            ts.TraceEvent(eventType, id, format, args);
        }

        /// <summary>
        /// Lets a caller skip building costly trace text when ts would drop the event.
        /// </summary>
        public static bool ShouldTrace(TraceEventType eventType) {
            return ts.Switch.ShouldTrace(eventType);
        }

        /// <summary>
        /// The first count bytes as hex, sixteen a line.
        /// </summary>
        public static string DumpBuffer(byte[] buffer, int count) {
            // Each byte is written as two lowercase hex digits followed by a space, and the
            // sixteenth of each group by a new line. Seventeen bytes give one full line and then
            // "xx ". A count above the buffer length is cut to the length.
            System.Text.StringBuilder sb = new System.Text.StringBuilder();
            for (int i = 0; i < count && i < buffer.Length; ++i) {
                sb.Append(buffer[i].ToString("x2", CultureInfo.InvariantCulture));
                sb.Append(i % 16 == 15 ? "\n" : " ");
            }
            return sb.ToString();
        }
        #endregion

        #region Form events
        /// <summary>
        /// ReadBinDirectory runs first so rows listed by discovery already find their bin.cfg
        /// entries.
        /// </summary>
        private void UpgradeWiz_Load(object sender, EventArgs e) {
            ReadBinDirectory();
            // The limited broadcast address comes first and is selected, so the first who-is uses
            // it. Each LAN broadcast address is added after it once.
            broadcastAddress.Items.Add(IPAddress.Broadcast.ToString());
            foreach (IPAddress address in TFTPClient.GetLANBroadcastAddresses()) {
                if (!broadcastAddress.Items.Contains(address.ToString()))
                    broadcastAddress.Items.Add(address.ToString());
            }
            broadcastAddress.SelectedIndex = 0;
            // The upgrade display waits for a checked row; the locate displays can always connect
            // or offer direct access.
            btnUpgrade.Enabled = LocateMode;
            UpdateMemoryCardOptions();
            TimeServer.InitialiseTimeServer();
            // The BOOTP server is started only for upgrades, and its progress reaches the status
            // bar only when it started.
            if (displaytype == WizardDisplayTypes.DisplayUpgrade && BOOTPServer.InitialiseBOOTPServer(m_dummySystem))
                BOOTPServer.Server.AddProgressChangedEventHandler(bootp_ProgressChanged);
            // Posted so the message shows over the window once it is up.
            if (m_autoModeError != null)
                BeginInvoke(new MethodInvoker(delegate { ShowMessageBox(this, m_autoModeError, MessageBoxIcon.Error); }));
            // Auto mode starts its first iteration after loading and never starts the periodic
            // who-is.
            if (GoAuto.Enabled) {
                BeginInvoke(new MethodInvoker(StartAutoUpgrade));
                return;
            }
            StartDiscovery();
            whoisTimer.Enabled = true;
        }

        /// <summary>
        /// The window stays while an upgrade runs; otherwise discovery stops.
        /// </summary>
        private void UpgradeWiz_FormClosing(object sender, FormClosingEventArgs e) {
            // Set before the check, so even a close refused during an upgrade keeps
            // EndAutoIteration from starting another auto iteration.
            GoAuto.KillApp = true;
            if (upgrade_worker.IsBusy) {
                e.Cancel = true;
                return;
            }
            // Without a running upgrade, the timer, the who-is and the TCP scan are stopped before
            // the window goes.
            whoisTimer.Enabled = false;
            whois_worker.CancelAsync();
            m_TCPDiscovery.StopScan();
        }

        private void UpgradeWiz_FormClosed(object sender, FormClosedEventArgs e) {
            // The handler is removed before the server ends, so no progress arrives at a closed
            // window.
            if (BOOTPServer.Server != null)
                BOOTPServer.Server.RemoveProgressChangedEventHandler(bootp_ProgressChanged);
            BOOTPServer.TerminateBOOTPServer();
            TimeServer.TerminateTimeServer();
        }

        private void UpgradeWiz_HelpRequested(object sender, HelpEventArgs hlpevent) {
            ProvideHelp(HelpContextEnum.CFG_UPGRADEWIZ);
            hlpevent.Handled = true;
        }

        /// <summary>
        /// The group check boxes are child controls of pbx_list and must follow the group headers
        /// when the list repaints or resizes.
        /// </summary>
        private void UpgradeWiz_Paint(object sender, PaintEventArgs e) {
            PlaceGroupCheckBoxes();
        }

        private void UpgradeWiz_Resize(object sender, EventArgs e) {
            PlaceGroupCheckBoxes();
        }

        /// <summary>
        /// Cancels a running upgrade, else closes the window.
        /// </summary>
        private void btnCancel_Click(object sender, EventArgs e) {
            // Cancellation takes effect between systems and in the BOOTP and version waits, where
            // CancellationPending is checked. None keeps the window open meanwhile.
            if (upgrade_worker.IsBusy) {
                upgrade_worker.CancelAsync();
                DialogResult = DialogResult.None;
                return;
            }
            Close();
        }

        /// <summary>
        /// Lists the units once discovered; the addresses chosen on OK are asked directly. Rows
        /// deleted or refreshed there are kept in the data set file.
        /// </summary>
        private void btnKnownUnits_Click(object sender, EventArgs e) {
            using (KnownIPOffices dlg = new KnownIPOffices()) {
                dlg.KnownIPOfficeDS = m_knownUnits;
                DialogResult result = dlg.ShowDialog(this);
                // Saved whatever the result, so rows deleted in the dialog stay deleted.
                SaveKnownUnits();
                if (result == DialogResult.OK && dlg.SelectedIPOs.Count > 0)
                    m_TCPDiscovery.StartScan(string.Join(",", dlg.SelectedIPOs.ConvertAll(ip => ip.ToString()).ToArray()));
            }
        }

        /// <summary>
        /// Select Directory: bin.cfg and the images are read from the folder chosen, which is
        /// remembered for the next start, and the units are found again.
        /// </summary>
        private void toolStripSelectDirectory_Click(object sender, EventArgs e) {
            using (FolderBrowserDialog dlg = new FolderBrowserDialog()) {
                dlg.SelectedPath = m_binDirectory.TrimEnd('\\', '/');
                if (dlg.ShowDialog(this) != DialogResult.OK)
                    return;
                // Separators are trimmed and one is added, which keeps the form that the
                // constructor sets up.
                m_binDirectory = dlg.SelectedPath.TrimEnd('\\', '/') + "\\";
            }
            m_regKey.SetValue("BinDirectory", m_binDirectory);
            ReadBinDirectory();
            // Refreshing the list lets rows pick up the entries of the new bin.cfg.
            btnBrowse_Click(sender, e);
        }

        /// <summary>
        /// Reads bin.cfg and its images from the binary directory and watches the directory.
        /// </summary>
        private void ReadBinDirectory() {
            cfg.Read(m_binDirectory);
            // The watcher is stopped before its Path changes, and starts again only for a folder
            // that exists, so a missing folder leaves nothing watched.
            fsWatcherBinDirectory.EnableRaisingEvents = false;
            string path = m_binDirectory.TrimEnd('\\', '/');
            if (Directory.Exists(path)) {
                fsWatcherBinDirectory.Path = path;
                fsWatcherBinDirectory.EnableRaisingEvents = true;
            }
        }

        /// <summary>
        /// An image of the binary directory changed: each entry whose image changed is read again
        /// and the Available column follows.
        /// </summary>
        private void fsWatcherBinDirectory_Changed(object sender, FileSystemEventArgs e) {
            // Only entries whose image changed are read again; then every row shows its entry's
            // version and its licence need afresh.
            foreach (CfgEntry entry in cfg.Entries) {
                if (entry.HasFileChanged(m_binDirectory))
                    entry.GetBinFileVersion(m_binDirectory);
            }
            foreach (ListViewItem lvi in pbx_list.Items) {
                WISystems sys = lvi.Tag as WISystems;
                if (sys != null && sys.CFG != null) {
                    lvi.SubItems[chAvailable.Index].Text = sys.CFG.Version;
                    lvi.SubItems[chRequiredLicense.Index].Text = WarnCheckLicense(sys.CFG, sys) ? ReleaseOf(sys.CFG.Version) : string.Empty;
                }
            }
        }

        private void chkUpload_CheckedChanged(object sender, EventArgs e) {
            UpdateMemoryCardOptions();
        }

        /// <summary>
        /// Business Edition and SSL VPN are two ways of opening the unit: one at a time.
        /// </summary>
        private void chkLaunchInBEM_CheckedChanged(object sender, EventArgs e) {
            // Ticking BEM clears SSL VPN. UpdateMemoryCardOptions then keeps SSL VPN disabled
            // while BEM stays ticked.
            if (chkLaunchInBEM.Checked)
                chkEnableSSLVPN.Checked = false;
            UpdateMemoryCardOptions();
        }

        /// <summary>
        /// The data set of the units once discovered, one row a control unit, read at start.
        /// </summary>
        private static DataSet LoadKnownUnits(string file) {
            // An existing file is read with the schema it was written with, so its columns come
            // from the file.
            DataSet ds = new DataSet("KnownUnits");
            if (File.Exists(file)) {
                ds.ReadXml(file, XmlReadMode.ReadSchema);
                return ds;
            }
            // A new set gets one table of five string columns. Their names come from the
            // resources, and RememberKnownUnit looks the MAC column up by the same resource name.
            DataTable table = ds.Tables.Add("Unit");
            foreach (string column in new string[] { Properties.Resources.SYSTEMNAME, Properties.Resources.MACADDRESS, Properties.Resources.SYSTEMTYPE, Properties.Resources.IPADDRESS, Properties.Resources.SOFTWAREVERSION })
                table.Columns.Add(column, typeof(string));
            return ds;
        }

        private void SaveKnownUnits() {
            // Committing first makes rows deleted in the known-units dialog disappear from the
            // file and not stay as deleted rows.
            m_knownUnits.AcceptChanges();
            // The folder of the file is created when missing, so the first save can succeed.
            Directory.CreateDirectory(Path.GetDirectoryName(m_knownUnitsFile));
            m_knownUnits.WriteXml(m_knownUnitsFile, XmlWriteMode.WriteSchema);
        }

        /// <summary>
        /// Remembers a control unit found, or brings its row up to date.
        /// </summary>
        private void RememberKnownUnit(WISystems unit) {
            // The unit's row is found by MAC; with several matching rows, the last one is used.
            DataTable table = m_knownUnits.Tables[0];
            DataRow row = null;
            foreach (DataRow r in table.Rows) {
                if (Convert.ToString(r[Properties.Resources.MACADDRESS], CultureInfo.InvariantCulture) == unit.MAC)
                    row = r;
            }
            string[] values = new string[] { unit.Name, unit.MAC, unit.Type, unit.EndPoint.Address.ToString(), unit.Version };
            // Nothing is written when every value already appears somewhere in the row. A new IP
            // address is not in the row, so the row is rewritten and the file saved.
            if (row != null && Array.TrueForAll(values, v => Array.IndexOf(row.ItemArray, v) >= 0))
                return;
            if (row == null)
                row = table.Rows.Add();
            row.ItemArray = values;
            SaveKnownUnits();
        }

        /// <summary>
        /// Opens the help file beside the program at the topic.
        /// </summary>
        public void ProvideHelp(string topic) {
            // The help file is looked for beside the program, whatever the current directory.
            Help.ShowHelp(this, Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "UpgdWiz.chm"), HelpNavigator.Topic, topic);
        }

        public void ProvideHelp(HelpContextEnum topic) {
            // The enum value is passed as the numeric topic id.
            Help.ShowHelp(this, Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "UpgdWiz.chm"), HelpNavigator.TopicId, ((int)topic).ToString(CultureInfo.InvariantCulture));
        }
        #endregion

        #region Discovery
        /// <summary>
        /// Starts a who-is to the address of broadcastAddress, unless one is running or an
        /// upgrade is.
        /// </summary>
        private void StartDiscovery() {
            // The timer calls this too, so a who-is still running or an upgrade in progress simply
            // lets the tick pass.
            if (whois_worker.IsBusy || m_upgrading)
                return;
            statusLabel.Text = string.Format(CultureInfo.CurrentCulture, Properties.Resources.sSearching, broadcastAddress.Text);
            // The address text is the worker's argument; whois_worker_DoWork casts it back to a
            // string.
            whois_worker.RunWorkerAsync(broadcastAddress.Text);
        }

        public bool IsDiscoveryInProgress() {
            // Either a who-is or a TCP scan counts as discovery.
            return whois_worker.IsBusy || m_TCPDiscovery.IsScanning;
        }

        /// <summary>
        /// Refresh: the list is cleared and found again, by who-is and by the hosts typed.
        /// </summary>
        private void btnBrowse_Click(object sender, EventArgs e) {
            // The list cannot be rebuilt during an upgrade, since the worker's rows would vanish.
            if (m_upgrading)
                return;
            pbx_list.Items.Clear();
            UpdateMemoryCardOptions();
            // A who-is under way is stopped; the new one starts when it has ended.
            m_discoveryPending = whois_worker.IsBusy;
            whois_worker.CancelAsync();
            if (!m_discoveryPending)
                StartDiscovery();
            // The hosts typed in tbHostName are scanned over TCP next to the who-is.
            if (tbHostName.Text.Trim().Length > 0)
                m_TCPDiscovery.StartScan(tbHostName.Text);
        }

        private void whoisTimer_Tick(object sender, EventArgs e) {
            // The list is not cleared here, so answers update the existing rows in place.
            StartDiscovery();
        }

        private void broadcastAddress_SelectionChangeCommitted(object sender, EventArgs e) {
            // Posted so the refresh runs after the selection event has finished.
            BeginInvoke(new MethodInvoker(delegate { btnBrowse_Click(sender, e); }));
        }

        /// <summary>
        /// A typed address is taken by the next who-is, the periodic one included, once it is a
        /// valid address; the Refresh button stays off until then.
        /// </summary>
        private void broadcastAddress_TextUpdate(object sender, EventArgs e) {
            IPAddress address;
            btnBrowse.Enabled = IPAddress.TryParse(broadcastAddress.Text, out address);
        }

        /// <summary>
        /// Runs on the worker thread and only reports answers, which are listed on the UI thread in
        /// whois_worker_ProgressChanged. Every client is polled every 50 ms for WhoIsWaitMs (3000
        /// ms) after the broadcast, or until cancellation.
        /// </summary>
        private void whois_worker_DoWork(object sender, DoWorkEventArgs e) {
            BackgroundWorker worker = (BackgroundWorker)sender;
            List<TFTPClient> clients = TFTPClient.BroadcastWhoISForAllLANS(worker, (string)e.Argument);
            try {
                DateTime end = DateTime.Now.AddMilliseconds(WhoIsWaitMs);
                while (DateTime.Now < end && !worker.CancellationPending) {
                    foreach (TFTPClient client in clients) {
                        // All the answers waiting on a client are drained before the next one is
                        // read; an empty text is dropped.
                        while (client.GetAnyData() > 0) {
                            IPEndPoint ep = (IPEndPoint)client.RemoteEndPoint;
                            string text = client.ConvertDataToString(ep, true);
                            if (text.Length > 0) {
                                TraceEvent(TraceEventType.Information, (int)TraceEvents.WHOIS, "WHOIS: Answer from {0}.", ep);
                                // The local address of the client is passed along, so the upgrade
                                // later sends from the interface that heard the unit.
                                worker.ReportProgress(0, new WhoIsData(ep.Address.ToString(), text, ((IPEndPoint)client.LocalEndPoint).Address.ToString()));
                            }
                        }
                    }
                    Thread.Sleep(50);
                }
            }
            finally {
                // The clients are disposed even if reading throws, so their sockets do not stay
                // open.
                foreach (TFTPClient client in clients)
                    client.Dispose();
            }
        }

        private void whois_worker_ProgressChanged(object sender, ProgressChangedEventArgs e) {
            AddLocatedSwitchesToView(new List<WhoIsData> { (WhoIsData)e.UserState });
        }

        private void whois_worker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e) {
            // A refresh cancelled this who-is: the new one starts now and the unit count is left
            // to it.
            if (m_discoveryPending) {
                m_discoveryPending = false;
                StartDiscovery();
                return;
            }
            if (e.Error != null) {
                statusLabel.Text = e.Error.Message;
                return;
            }
            // Counts only control units, which are their own Parent. Two units with three modules
            // between them report 2.
            int units = 0;
            foreach (ListViewItem lvi in pbx_list.Items) {
                WISystems sys = lvi.Tag as WISystems;
                if (sys != null && ReferenceEquals(sys.Parent, sys))
                    ++units;
            }
            statusLabel.Text = string.Format(CultureInfo.CurrentCulture, Properties.Resources.sUnitsFound, units);
        }

        /// <summary>
        /// The TCP scan's result goes through the same listing as a who-is answer.
        /// </summary>
        private void FoundIPO(LocatedIPOffice lipo) {
            AddLocatedSwitchesToView(new List<WhoIsData> { new WhoIsData(lipo.IPAddress.ToString(), lipo.Raw) });
        }

        /// <summary>
        /// One row for the control unit of each answer and one for each of its modules. A row
        /// already listed for that unit or module is updated, keeping its check and credentials.
        /// </summary>
        private void AddLocatedSwitchesToView(List<WhoIsData> listIPO) {
            // BeginUpdate and EndUpdate keep the list from repainting once per row.
            pbx_list.BeginUpdate();
            foreach (WhoIsData data in listIPO) {
                // The first record of an answer is the control unit and the following ones are its
                // modules. An answer with no records lists nothing.
                MatchCollection records = WhoIs2.ObtainPBXInformation(data.Data);
                if (records.Count == 0)
                    continue;
                IPAddress address = IPAddress.Parse(data.Address);
                WISystems unit = new WISystems(cfg, null, address, records[0], data.LocalNICAddress);
                // SCN rules are applied before the module objects are built, so a refused unit
                // adds no rows.
                if (!AllowedBySCNRules(unit))
                    continue;
                // Each module is built with the unit as its parent; their rows are then shown from
                // unit.Modules.
                for (int i = 1; i < records.Count; ++i)
                    new WISystems(cfg, unit, address, records[i], data.LocalNICAddress);
                ShowSystem(unit);
                foreach (WISystems module in unit.Modules)
                    ShowSystem(module);
                // Grouping comes after ShowSystem, since it uses the ListItem each row was given
                // there.
                GroupSCN(unit);
                RememberKnownUnit(unit);
            }
            pbx_list.EndUpdate();
            PlaceGroupCheckBoxes();
        }

        /// <summary>
        /// Every answer builds new WISystems objects. ShowSystem puts the new object on the
        /// existing row and keeps the check and the credentials.
        /// </summary>
        private void ShowSystem(WISystems sys) {
            ListViewItem item = null;
            foreach (ListViewItem lvi in pbx_list.Items) {
                WISystems listed = lvi.Tag as WISystems;
                // A row is the same one when its MAC, its control unit's MAC and its control
                // unit's end point all match.
                if (listed != null && listed.MAC == sys.MAC && listed.Parent.MAC == sys.Parent.MAC &&
                    listed.Parent.EndPoint.Equals(sys.Parent.EndPoint)) {
                    item = lvi;
                    sys.UserName = listed.UserName;
                    sys.Password = listed.Password;
                    break;
                }
            }
            // The texts must follow the order of the list's columns; the two left empty are Status
            // and Progress.
            string[] texts = new string[] {
                sys.Name,
                sys.EndPoint.Address.ToString(),
                sys.Type,
                sys.Version,
                sys.LicensedVersion ?? string.Empty,
                (sys.CFG != null && WarnCheckLicense(sys.CFG, sys)) ? ReleaseOf(sys.CFG.Version) : string.Empty,
                sys.CFG != null ? sys.CFG.Version : string.Empty,
                string.Empty,
                string.Empty,
                sys.SystemMode != WISystems.IPOMode.UNKNOWN ? sys.SystemMode.ToString() : string.Empty
            };
            if (item == null) {
                item = new ListViewItem(texts);
                pbx_list.Items.Add(item);
            }
            else {
                for (int i = 0; i < texts.Length; ++i) {
                    // On an update, Status and Progress keep what the upgrade wrote in them.
                    if (i != chStatus.Index && i != chProgress.Index)
                        item.SubItems[i].Text = texts[i];
                }
            }
            // The Tag and ListItem are set together, so the row and the current object point at
            // each other.
            item.Tag = sys;
            sys.ListItem = item;
        }

        /// <summary>
        /// "11.1 (5)" and "11.1.2.3 build 4" both give "11.1".
        /// </summary>
        private static string ReleaseOf(string version) {
            // An empty string is returned when the version does not start with two numbers.
            Match m = Regex.Match(version ?? string.Empty, "^\\s*(\\d+)\\.(\\d+)");
            return m.Success ? m.Groups[1].Value + "." + m.Groups[2].Value : string.Empty;
        }
        #endregion

        #region List
        private void pbx_list_DrawColumnHeader(object sender, DrawListViewColumnHeaderEventArgs e) {
            // The list is owner-drawn, so headers must be asked to draw themselves.
            e.DrawDefault = true;
        }

        /// <summary>
        /// Every cell is drawn as usual but the Progress cell, drawn as a bar of its percentage.
        /// </summary>
        private void pbx_list_DrawSubItem(object sender, DrawListViewSubItemEventArgs e) {
            int percent;
            // Cells outside the Progress column, or holding no number, are drawn as usual.
            if (e.ColumnIndex != chProgress.Index || !int.TryParse(e.SubItem.Text, out percent)) {
                e.DrawDefault = true;
                return;
            }
            e.DrawBackground();
            // The bar is inset by 2 px. A cell 105 px wide gives a bar 100 px wide, of which 40 %
            // fills 40 px. The percentage is clamped to 0..100, so 150 fills all of it.
            Rectangle bar = new Rectangle(e.Bounds.X + 2, e.Bounds.Y + 2, e.Bounds.Width - 5, e.Bounds.Height - 5);
            e.Graphics.FillRectangle(SystemBrushes.Highlight, bar.X, bar.Y, bar.Width * Math.Max(0, Math.Min(100, percent)) / 100, bar.Height);
            e.Graphics.DrawRectangle(SystemPens.ControlDark, bar);
        }

        /// <summary>
        /// Sorts by the column clicked; a second click on the same column reverses the order.
        /// </summary>
        private void pbx_list_ColumnClick(object sender, ColumnClickEventArgs e) {
            // A new column sorts forward. Each further click on the same column flips the order
            // back and forth.
            sortReverse = e.Column == sortColumn && !sortReverse;
            sortColumn = e.Column;
            pbx_list.ListViewItemSorter = new ListViewItemComparer(sortColumn, sortReverse);
            pbx_list.Sort();
            // Sorting moves the rows, so the group boxes are placed again.
            PlaceGroupCheckBoxes();
        }

        /// <summary>
        /// A column hidden in this display (width 0) stays hidden.
        /// </summary>
        private void pbx_list_ColumnWidthChanging(object sender, ColumnWidthChangingEventArgs e) {
            if (pbx_list.Columns[e.ColumnIndex].Width == 0) {
                e.Cancel = true;
                // Setting NewWidth as well makes sure the column comes back to 0 and not the
                // dragged width.
                e.NewWidth = 0;
            }
        }

        private void pbx_list_ColumnWidthChanged(object sender, ColumnWidthChangedEventArgs e) {
            pbx_list.Invalidate();
            PlaceGroupCheckBoxes();
        }

        private void pbx_list_Scroll(object sender, EventArgs e) {
            PlaceGroupCheckBoxes();
        }

        /// <summary>
        /// Keeps each SCN group's check box over its group's header.
        /// </summary>
        private void PlaceGroupCheckBoxes() {
            // Each box's Tag is its ListViewGroup, set up by GroupSCN.
            foreach (CheckBoxEx cb in m_groupCheckBoxes) {
                ListViewGroup group = (ListViewGroup)cb.Tag;
                if (group.Items.Count == 0) {
                    cb.Visible = false;
                    continue;
                }
                Rectangle first = group.Items[0].Bounds;
                // The box sits 26 px above the group's first row, over its header. When that would
                // be at or above the list's top edge, for example a first row at 20 px giving -6,
                // the box is hidden.
                cb.Location = new Point(2, first.Top - 26);
                cb.Visible = first.Top - 26 > 0;
                cb.BringToFront();
            }
        }

        /// <summary>
        /// In the upgrade display a row with no image in bin.cfg has nothing to upgrade, so it
        /// stays unchecked.
        /// </summary>
        private void pbx_list_ItemChecked(object sender, ItemCheckedEventArgs e) {
            WISystems sys = e.Item.Tag as WISystems;
            // Unchecking here raises ItemChecked again for the now unchecked row, which passes
            // through below.
            if (e.Item.Checked && !LocateMode && sys != null && sys.CFG == null) {
                e.Item.Checked = false;
                return;
            }
            // During an upgrade the button keeps the state btnUpgrade_Click gave it.
            if (!m_upgrading)
                btnUpgrade.Enabled = LocateMode || pbx_list.CheckedItems.Count > 0;
            UpdateMemoryCardOptions();
        }

        /// <summary>
        /// The tool tip of a row tells its status, or what the unit is when it has none.
        /// </summary>
        private void pbx_list_ItemMouseHover(object sender, ListViewItemMouseHoverEventArgs e) {
            e.Item.ToolTipText = Details(e.Item);
        }

        private void pbx_list_ItemSelectionChanged(object sender, ListViewItemSelectionChangedEventArgs e) {
            if (e.IsSelected && !m_upgrading)
                statusLabel.Text = Details(e.Item).Replace("\n", ", ");
        }

        private string Details(ListViewItem item) {
            WISystems sys = item.Tag as WISystems;
            string status = item.SubItems[chStatus.Index].Text;
            // A row with a status shows only the status; otherwise its name, type and version, MAC
            // and address each take a line.
            if (sys == null || status.Length > 0)
                return status;
            return sys.Name + "\n" + sys.Type + " " + sys.Version + "\n" + sys.MAC + "\n" + sys.EndPoint.Address;
        }

        /// <summary>
        /// F5 refreshes the list; Ctrl+A checks every row.
        /// </summary>
        private void pbx_list_KeyDown(object sender, KeyEventArgs e) {
            if (e.KeyCode == Keys.F5)
                btnBrowse_Click(sender, e);
            else if (e.Control && e.KeyCode == Keys.A)
                toolStripMenuItemSelectAll_Click(sender, e);
        }

        private void contextMenuStrip_Opening(object sender, CancelEventArgs e) {
            // Row actions need rows and no upgrade running; the deselect actions also need
            // something checked.
            bool rows = pbx_list.Items.Count > 0 && !m_upgrading;
            // Only the upgrade display reads images, so only it offers choosing a directory.
            toolStripSelectDirectory.Enabled = !m_upgrading && !LocateMode;
            toolStripRefresh.Enabled = !m_upgrading;
            toolStripMenuItemSelectAll.Enabled = rows;
            toolStripMenuItemSelectNone.Enabled = rows && pbx_list.CheckedItems.Count > 0;
            toolStripMenuItemSelectPBXandEXPs.Enabled = rows;
            toolStripMenuItemDeselectPBXandEXPs.Enabled = rows && pbx_list.CheckedItems.Count > 0;
            toolStripUpgrade.Enabled = !m_upgrading && !LocateMode && pbx_list.CheckedItems.Count > 0;
        }

        private void toolStripMenuItemSelectAll_Click(object sender, EventArgs e) {
            CheckRows(lvi => true, true);
        }

        private void toolStripMenuItemSelectNone_Click(object sender, EventArgs e) {
            CheckRows(lvi => true, false);
        }

        private void toolStripMenuItemSelectPBXandEXPs_Click(object sender, EventArgs e) {
            CheckRows(IsPBXorEXP, true);
        }

        private void toolStripMenuItemDeselectPBXandEXPs_Click(object sender, EventArgs e) {
            CheckRows(IsPBXorEXP, false);
        }

        /// <summary>
        /// A control unit or an expansion module reached through it.
        /// </summary>
        private static bool IsPBXorEXP(ListViewItem lvi) {
            WISystems sys = lvi.Tag as WISystems;
            // The IsTDM flag is tested as it stands, next to IsCPU.
            return sys != null && (sys.IsCPU || sys.IsTDM);
        }

        private void CheckRows(Predicate<ListViewItem> which, bool check) {
            foreach (ListViewItem lvi in pbx_list.Items) {
                if (which(lvi))
                    SetItemCheckedState(lvi, check);
            }
        }

        private void SetItemCheckedState(ListViewItem item, bool check) {
            // Going through Checked raises ItemChecked, so the upgrade display's rule on rows
            // without an image applies here too.
            item.Checked = check;
        }

        private void StatusFunction(ListViewItem item, string status) {
            item.SubItems[chStatus.Index].Text = status;
        }

        /// <summary>
        /// The memory card options apply while a checked unit has a memory card (IP 500 V2) and
        /// no upgrade runs; the options under Upload apply only with Upload on.
        /// </summary>
        private void UpdateMemoryCardOptions() {
            // At least one checked control unit of the tested type is needed. With one checked, no
            // upgrade running and Upload ticked, BEM is enabled, and SSL VPN is too unless BEM is
            // ticked.
            bool memoryCard = false;
            foreach (ListViewItem lvi in pbx_list.CheckedItems) {
                WISystems sys = lvi.Tag as WISystems;
                if (sys != null && sys.IsCPU && sys.Type == "IP 500 V2")
                    memoryCard = true;
            }
            bool enable = memoryCard && !m_upgrading;
            chkUpload.Enabled = enable;
            chkLaunchInBEM.Enabled = enable && chkUpload.Checked;
            chkEnableSSLVPN.Enabled = enable && chkUpload.Checked && !chkLaunchInBEM.Checked;
        }
        #endregion

        #region Upgrade
        /// <summary>
        /// Upgrades each system of the list in turn: validate, back up, transfer, wait for the
        /// restart and its BOOTP request, then confirm the new version by who-is. Each step is
        /// reported as an UpgradeStatus, the progress of a step as its WISystems.
        /// </summary>
        private void upgrade_worker_DoWork(object sender, DoWorkEventArgs e) {
            BackgroundWorker bw = (BackgroundWorker)sender;
            // The status texts are looked up in resources on the UI thread with CultureToUse.
            // Setting it here keeps any resource text built on this thread in the same language.
            Thread.CurrentThread.CurrentUICulture = CultureToUse;
            foreach (WISystems sys in (List<WISystems>)e.Argument) {
                // After a cancel each remaining system is marked Cancelled without being
                // contacted.
                if (bw.CancellationPending) {
                    bw.ReportProgress(0, new UpgradeStatus(sys, UpgradeStatus.UpgradeState.Cancelled));
                    continue;
                }
                UpgradeStatus.UpgradeState result = UpgradeSystem(bw, sys);
                // Only a success reports 100 %; any other result resets the row's bar to 0.
                bw.ReportProgress(result == UpgradeStatus.UpgradeState.Successful ? 100 : 0, new UpgradeStatus(sys, result));
                TraceEvent(TraceEventType.Information, (int)TraceEvents.UPGRADE, "UPGRADE: {0} ({1}): {2}.", sys.Name, sys.EndPoint.Address, result);
            }
        }

        private UpgradeStatus.UpgradeState UpgradeSystem(BackgroundWorker bw, WISystems sys) {
            // A system without a bin.cfg entry, or whose image file is missing, fails before
            // anything is sent.
            if (sys.CFG == null || !File.Exists(m_binDirectory + sys.CFG.Filename))
                return UpgradeStatus.UpgradeState.Failed;
            Dictionary<string, string> login = new Dictionary<string, string>();
            // The row's own credentials come first, then the control unit's, and empty strings
            // when neither has any.
            login["user"] = sys.UserName ?? sys.Parent.UserName ?? string.Empty;
            login["pass"] = sys.Password ?? sys.Parent.Password ?? string.Empty;
            // The TFTP client is bound to the interface that heard the unit, or to any interface
            // when that is unknown.
            IPAddress local = sys.LocalNICAddress == null ? IPAddress.Any : IPAddress.Parse(sys.LocalNICAddress);
            using (TFTPClient client = new TFTPClient(local)) {
                if (chkValidate.Checked) {
                    bw.ReportProgress(0, new UpgradeStatus(sys, UpgradeStatus.UpgradeState.Checking));
                    // A failed validate read is a wrong password when the unit answered with an
                    // access violation, and a plain failure otherwise.
                    if (client.ReadFile(sys.EndPoint, "validate", login) == null)
                        return client.ErrorCode == TFTPClient.AccessViolation ? UpgradeStatus.UpgradeState.InvalidPassword : UpgradeStatus.UpgradeState.Failed;
                }
                if (chkBackup.Checked) {
                    bw.ReportProgress(0, new UpgradeStatus(sys, UpgradeStatus.UpgradeState.BackingUp));
                    byte[] backup = client.ReadFile(sys.EndPoint, "backup", login);
                    if (backup == null)
                        return client.ErrorCode == TFTPClient.AccessViolation ? UpgradeStatus.UpgradeState.InvalidPassword : UpgradeStatus.UpgradeState.BackupFailed;
                    Directory.CreateDirectory(m_binDirectory + "backup");
                    // The backup is written as backup\name_MAC.cfg under the binary directory,
                    // replacing an earlier backup of the same unit.
                    File.WriteAllBytes(m_binDirectory + "backup\\" + sys.Name + "_" + sys.MAC + ".cfg", backup);
                    bw.ReportProgress(0, new UpgradeStatus(sys, UpgradeStatus.UpgradeState.BackedUp));
                }
                byte[] image = File.ReadAllBytes(m_binDirectory + sys.CFG.Filename);
                Dictionary<string, string> options = new Dictionary<string, string>(login);
                // The login and the upgrade options are sent as TFTP options with the write, tsize
                // being the image length in bytes.
                options["tsize"] = image.Length.ToString(CultureInfo.InvariantCulture);
                options["offline"] = sys.Offline ? "1" : "0";
                options["upload"] = chkUpload.Checked ? "1" : "0";
                options["phonerestart"] = chkIPPhoneRestart.Checked ? "1" : "0";
                options["edition"] = m_iOpenInBusinessEdition.ToString(CultureInfo.InvariantCulture);
                bw.ReportProgress(0, new UpgradeStatus(sys, UpgradeStatus.UpgradeState.Transferring));
                // Transfer progress is reported with the bare WISystems as state, which
                // upgrade_worker_ProgressChanged turns into the bar only, leaving the status text
                // alone.
                if (!client.WriteFile(sys.EndPoint, sys.CFG.Filename, image, options, percent => bw.ReportProgress(percent, sys))) {
                    if (client.ErrorCode == TFTPClient.AccessViolation)
                        return UpgradeStatus.UpgradeState.InvalidPassword;
                    // The unit's error code is compared with the insufficient-memory value of
                    // UpgradeResultValue; any other error is a failed transfer.
                    if (client.ErrorCode == (int)UpgradeResultValue.IP500V2_INSUFFICIENT_MEMORY)
                        return UpgradeStatus.UpgradeState.InsufficientMemory;
                    return UpgradeStatus.UpgradeState.TransferFailed;
                }
            }
            bw.ReportProgress(100, new UpgradeStatus(sys, UpgradeStatus.UpgradeState.Transferred));
            bw.ReportProgress(0, new UpgradeStatus(sys, UpgradeStatus.UpgradeState.Rebooting));
            // The BOOTP wait happens only when that server started. Without it the version check
            // begins right after the transfer and its timeout covers the restart.
            if (BOOTPServer.Server != null) {
                BOOTPServer.Server.AddUpgradingSystemToList(sys);
                bw.ReportProgress(0, new UpgradeStatus(sys, UpgradeStatus.UpgradeState.Waiting));
                if (!BOOTPServer.Server.WaitForBOOTPRequest(bw, sys))
                    return bw.CancellationPending ? UpgradeStatus.UpgradeState.Cancelled : UpgradeStatus.UpgradeState.Failed;
            }
            bw.ReportProgress(0, new UpgradeStatus(sys, UpgradeStatus.UpgradeState.Checking));
            return ConfirmVersion(bw, sys) ? UpgradeStatus.UpgradeState.Successful : UpgradeStatus.UpgradeState.Failed;
        }

        /// <summary>
        /// Asks the unit its who-is until the system answers with the image's version, for at most
        /// the reboot time of bin.cfg. Each answer is handed to the list.
        /// </summary>
        private bool ConfirmVersion(BackgroundWorker bw, WISystems sys) {
            // The wait is the Timeout of the image's bin.cfg entry, in milliseconds.
            DateTime end = DateTime.Now.AddMilliseconds(sys.CFG.Timeout);
            while (DateTime.Now < end && !bw.CancellationPending) {
                // Each round sends a who-is to the control unit's address, waits one second and
                // then reads every answer.
                List<TFTPClient> clients = TFTPClient.BroadcastWhoISForAllLANS(bw, sys.Parent.EndPoint.Address.ToString());
                Thread.Sleep(1000);
                foreach (TFTPClient client in clients) {
                    while (client.GetAnyData() > 0) {
                        IPEndPoint ep = (IPEndPoint)client.RemoteEndPoint;
                        string text = client.ConvertDataToString(ep, true);
                        // Every answer is also sent to the list, so the row shows the running
                        // version as the unit comes back.
                        bw.ReportProgress(0, new WhoIsData(ep.Address.ToString(), text, ((IPEndPoint)client.LocalEndPoint).Address.ToString()));
                        foreach (Match record in WhoIs2.ObtainPBXInformation(text)) {
                            // The records are parsed without a bin.cfg entry or parent, since only
                            // MAC and Version are compared.
                            WISystems answer = new WISystems(null, null, ep.Address, record, null);
                            // Success needs the same MAC and exactly the image's version text; an
                            // answer from the old version keeps the loop going until the time runs
                            // out.
                            if (answer.MAC == sys.MAC && answer.Version == sys.CFG.Version) {
                                clients.ForEach(c => c.Dispose());
                                bw.ReportProgress(100, new UpgradeStatus(sys, UpgradeStatus.UpgradeState.Upgraded));
                                return true;
                            }
                        }
                    }
                }
                // Each round's clients are disposed before the next broadcast opens new ones.
                clients.ForEach(c => c.Dispose());
            }
            return false;
        }

        private void upgrade_worker_ProgressChanged(object sender, ProgressChangedEventArgs e) {
            // Three kinds of state arrive here: a who-is answer to list, an UpgradeStatus carrying
            // a percentage and a step, or a bare WISystems carrying only a transfer percentage.
            WhoIsData answer = e.UserState as WhoIsData;
            if (answer != null) {
                AddLocatedSwitchesToView(new List<WhoIsData> { answer });
                return;
            }
            UpgradeStatus status = e.UserState as UpgradeStatus;
            WISystems sys = status != null ? status.PBX : (WISystems)e.UserState;
            // ShowSystem keeps the same ListViewItem when it replaces a row's object, so the
            // worker's object still points at the row on screen.
            if (sys.ListItem == null)
                return;
            sys.ListItem.SubItems[chProgress.Index].Text = e.ProgressPercentage.ToString(CultureInfo.InvariantCulture);
            if (status != null) {
                // The status text is the resource named "s" followed by the state's name:
                // Transferring looks up "sTransferring". With no such resource, the state's name
                // is shown.
                string text = Properties.Resources.ResourceManager.GetString("s" + status.State, CultureToUse);
                StatusFunction(sys.ListItem, text ?? status.State.ToString());
            }
        }

        #region Auto mode
        /// <summary>
        /// One iteration of the unattended upgrade: the unit of the command line is found, checked
        /// and upgraded with its password, no dialog showing.
        /// </summary>
        private void StartAutoUpgrade() {
            // Iterations counts every start, including one that fails to find the unit.
            GoAuto.Iterations++;
            TraceEvent(TraceEventType.Information, (int)TraceEvents.AUTOMODE, "AUTO: Iteration {0}: upgrading {1} from \"{2}\".", GoAuto.Iterations, GoAuto.Address, m_binDirectory);
            // bin.cfg is read again each time, so an image replaced between iterations is used.
            cfg.Read(m_binDirectory);
            // The user name is empty and the password is the command line's. btnUpgrade_Click then
            // runs with every message answered by ShowMessageBox.
            if (GoSilentDirectAccess(GoAuto.Address, string.Empty, GoAuto.Password))
                btnUpgrade_Click(this, EventArgs.Empty);
            // When the worker did not start (the unit was not found, or the click ended early),
            // the iteration is counted as failed at once; otherwise
            // upgrade_worker_RunWorkerCompleted ends it.
            if (!upgrade_worker.IsBusy)
                EndAutoIteration(false);
        }

        /// <summary>
        /// Counts the iteration's result, then starts the next one, or ends: Count iterations, or
        /// without end for a count of 0, until KillApp; with AutoClose the window closes.
        /// </summary>
        private void EndAutoIteration(bool successful) {
            if (!successful)
                GoAuto.FailedCount++;
            TraceEvent(TraceEventType.Information, (int)TraceEvents.AUTOMODE, "AUTO: Iteration {0} {1}; {2} failed so far.", GoAuto.Iterations, successful ? "successful" : "failed", GoAuto.FailedCount);
            // With Count 3, iterations 1 and 2 post the next one and iteration 3 ends the run.
            // Infinite keeps going until KillApp, which closing the window sets.
            if (!GoAuto.KillApp && (GoAuto.Infinite || GoAuto.Iterations < GoAuto.Count)) {
                // Posted so the next iteration starts after the current handlers have returned.
                BeginInvoke(new MethodInvoker(StartAutoUpgrade));
                return;
            }
            TraceEvent(TraceEventType.Information, (int)TraceEvents.AUTOMODE, "AUTO: Done: {0} iteration(s), {1} failed.", GoAuto.Iterations, GoAuto.FailedCount);
            if (GoAuto.AutoClose)
                BeginInvoke(new MethodInvoker(Close));
        }
        #endregion

        private void upgrade_worker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e) {
            // The marquee stops along with the upgrade; bars left mid-cycle keep their last value.
            marqueeTimer.Enabled = false;
            if (e.Error != null)
                statusLabel.Text = e.Error.Message;
            m_upgrading = false;
            broadcastAddress.Enabled = true;
            chkValidate.Enabled = true;
            chkOffline.Enabled = true;
            btnBrowse.Enabled = true;
            btnCancel.Enabled = true;
            // The button follows the checked rows again, as in pbx_list_ItemChecked.
            btnUpgrade.Enabled = LocateMode || pbx_list.CheckedItems.Count > 0;
            UpdateMemoryCardOptions();
            if (GoAuto.Enabled) {
                // An auto iteration counts as successful only with no worker error and every
                // checked row showing the Successful text.
                bool successful = e.Error == null;
                foreach (ListViewItem lvi in pbx_list.CheckedItems)
                    successful &= lvi.SubItems[chStatus.Index].Text == Properties.Resources.sSuccessful;
                EndAutoIteration(successful);
            }
        }

        /// <summary>
        /// Moves the bar of each row that waits with no measure of its own (Rebooting, Checking).
        /// </summary>
        private void marqueeTimer_Tick(object sender, EventArgs e) {
            // Each tick adds 10 and wraps after 100, giving 0, 10, …, 100, 0; an empty cell starts
            // at 0.
            foreach (ListViewItem lvi in pbx_list.Items) {
                string status = lvi.SubItems[chStatus.Index].Text;
                if (status == Properties.Resources.sRebooting || status == Properties.Resources.sChecking) {
                    int percent;
                    int.TryParse(lvi.SubItems[chProgress.Index].Text, out percent);
                    lvi.SubItems[chProgress.Index].Text = ((percent + 10) % 110).ToString(CultureInfo.InvariantCulture);
                }
            }
        }

        private void bootp_ProgressChanged(object sender, ProgressChangedEventArgs e) {
            // The BOOTP server reports its progress as a string state, shown as it comes.
            statusLabel.Text = e.UserState as string;
        }

        /// <summary>
        /// In auto mode no dialog shows: the message is traced and its first button answers.
        /// </summary>
        private DialogResult ShowMessageBox(IWin32Window owner, string text, string caption, MessageBoxButtons buttons, MessageBoxIcon icon) {
            // In auto mode the message goes to the trace as a warning, and the first button of the
            // set is the answer: Yes, Retry, Abort, or OK for OK, OKCancel and anything else.
            if (GoAuto.Enabled) {
                TraceEvent(TraceEventType.Warning, (int)TraceEvents.AUTOMODE, "AUTO: {0} {1}", caption, text);
                switch (buttons) {
                    case MessageBoxButtons.YesNo:
                    case MessageBoxButtons.YesNoCancel:
                        return DialogResult.Yes;
                    case MessageBoxButtons.RetryCancel:
                        return DialogResult.Retry;
                    case MessageBoxButtons.AbortRetryIgnore:
                        return DialogResult.Abort;
                    default:
                        return DialogResult.OK;
                }
            }
            // rtloptions carries the right-to-left layout for the message box.
            return MessageBox.Show(owner, text, caption, buttons, icon, MessageBoxDefaultButton.Button1, rtloptions);
        }

        private DialogResult ShowMessageBox(IWin32Window owner, string text, MessageBoxIcon icon) {
            // The window's title serves as the caption, with a single OK button.
            return ShowMessageBox(owner, text, Text, MessageBoxButtons.OK, icon);
        }

        /// <summary>
        /// The first two numbers of a version and the build in brackets: "8.1 (65)" gives 8, 1 and
        /// 65; a version with no brackets has build 0.
        /// </summary>
        private static int[] VersionParts(string version) {
            Match m = Regex.Match(version ?? string.Empty, "^\\s*(\\d+)\\.(\\d+)[^(]*(?:\\((\\d+)\\))?");
            if (!m.Success)
                return new int[] { 0, 0, 0 };
            return new int[] { int.Parse(m.Groups[1].Value, CultureInfo.InvariantCulture), int.Parse(m.Groups[2].Value, CultureInfo.InvariantCulture),
                m.Groups[3].Success ? int.Parse(m.Groups[3].Value, CultureInfo.InvariantCulture) : 0 };
        }

        private static int CompareVersions(int[] a, int[] b) {
            // The parts are compared in order, and the first difference decides: {8,0,99} against
            // {8,1,65} is below, since 0 < 1 at the minor.
            for (int i = 0; i < 3; ++i) {
                if (a[i] != b[i])
                    return a[i].CompareTo(b[i]);
            }
            return 0;
        }

        /// <summary>
        /// True when the unit runs a release below 8.1 (65) and the image is of a later one: such a
        /// unit goes to 8.1 (65) first.
        /// </summary>
        private bool WarnLowerRelease81_build65(CfgEntry entry, WISystems sys) {
            int[] release81 = new int[] { 8, 1, 65 };
            // A unit on "8.0 (44)" with image "9.0 (10)" gives true. A unit already on "8.1 (65)"
            // is not below that build and gives false.
            return CompareVersions(VersionParts(sys.Version), release81) < 0 && CompareVersions(VersionParts(entry.Version), release81) > 0;
        }

        /// <summary>
        /// True when the image's variant does not match the system mode: a branch image (with
        /// branch fields, "... build n") for a unit out of branch mode, or the other way round.
        /// </summary>
        private bool WarnIfBinaryVariantDoesNotMatchMode(WISystems sys) {
            if (sys.CFG == null)
                return false;
            bool branchImage = sys.CFG.Version.Contains(" build ");
            return branchImage != (sys.SystemMode == WISystems.IPOMode.BRANCH);
        }

        /// <summary>
        /// True when the image is of a later major release than the unit is licensed for.
        /// </summary>
        private bool WarnCheckLicense(CfgEntry entry, WISystems sys) {
            // A unit that reports no licensed version is never flagged.
            if (string.IsNullOrEmpty(sys.LicensedVersion))
                return false;
            // Only majors are compared: image "11.1 (5)" against licensed "10.1" gives 11 > 10, so
            // the unit is flagged.
            return VersionParts(entry.Version)[0] > VersionParts(sys.LicensedVersion)[0];
        }
        #endregion

        #region Locate
        /// <summary>
        /// In the locate displays the button connects and closes the window with OK, and what
        /// only upgrading needs is hidden.
        /// </summary>
        private void SetUpLocateDisplay() {
            // The OK result lets the button close the window itself once btnUpgrade_Click has run.
            btnUpgrade.DialogResult = DialogResult.OK;
            btnUpgrade.Text = Properties.Resources.sConnect;
            btnCancel.Text = Properties.Resources.sCancel;
            foreach (ColumnHeader ch in new ColumnHeader[] { chLicensedVer, chRequiredLicense, chAvailable, chStatus, chProgress })
                ch.Width = 0;
            TLPCheckBoxesLeft.Visible = false;
            TLPCheckBoxesRight.Visible = false;
        }

        /// <summary>
        /// True when a checked unit runs a later version than the calling manager.
        /// </summary>
        private bool BuildVersionCoreHigherThanMgr() {
            // With no manager version known, no unit counts as newer.
            if (string.IsNullOrEmpty(_ManagerVersion))
                return false;
            foreach (ListViewItem lvi in pbx_list.CheckedItems) {
                WISystems sys = lvi.Tag as WISystems;
                if (sys != null && CompareVersions(VersionParts(sys.Version), VersionParts(_ManagerVersion)) > 0)
                    return true;
            }
            return false;
        }

        /// <summary>
        /// Asks the address typed in tbHostName directly and checks the unit that answers; the
        /// window stays open for the user to connect to it.
        /// </summary>
        private void GoDirectAccess() {
            // None keeps the window open, since the click that led here would otherwise close it
            // with OK.
            DialogResult = DialogResult.None;
            IPAddress address;
            LocatedIPOffice lipo = null;
            // Text that is not an IP address is never looked up and is reported as not found.
            if (IPAddress.TryParse(tbHostName.Text.Trim(), out address))
                lipo = WhoIs2.GetIPOHostDetails(address);
            if (lipo == null) {
                tbHostName.Focus();
                // The status reads as none of one host found.
                statusLabel.Text = string.Format(CultureInfo.CurrentCulture, Properties.Resources.sTCPDiscoveryDone, 0, 1);
                return;
            }
            FoundIPO(lipo);
            foreach (ListViewItem lvi in pbx_list.Items) {
                WISystems sys = (WISystems)lvi.Tag;
                // Only the control unit row at that address is checked; its module rows are left
                // as they were.
                if (sys.IsCPU && sys.EndPoint.Address.Equals(address))
                    SetItemCheckedState(lvi, true);
            }
        }

        /// <summary>
        /// While SCN rules hold, a unit is listed only when its address is in IPFilterList (where
        /// one is given) and its version is not above MaxAllowedVersion (where one is given).
        /// </summary>
        private bool AllowedBySCNRules(WISystems unit) {
            // Without an active rule engine and a rules object, every unit is listed.
            if (!_scnRuleEngineOn || _scnRulesObj == null)
                return true;
            if (_scnRulesObj.IPFilterList != null && _scnRulesObj.IPFilterList.Count > 0 && !_scnRulesObj.IPFilterList.Contains(unit.EndPoint.Address.ToString()))
                return false;
            return string.IsNullOrEmpty(_scnRulesObj.MaxAllowedVersion) ||
                CompareVersions(VersionParts(unit.Version), VersionParts(_scnRulesObj.MaxAllowedVersion)) <= 0;
        }

        /// <summary>
        /// SCN discovery: a unit naming SCN neighbours joins the group of any of them (one group
        /// per SCN, with a CheckBoxEx over its header), its modules with it. The group's IPOList
        /// holds the members named but not found.
        /// </summary>
        private void GroupSCN(WISystems unit) {
            // Only SCN discovery groups, and a unit naming no neighbours stays out of the groups.
            if (!_scnDiscovery || unit.SCNNeighbours.Count == 0)
                return;
            List<string> members = new List<string>(unit.SCNNeighbours);
            members.Add(unit.EndPoint.Address.ToString());
            // The group joined is the first whose known addresses meet the unit's address or any
            // of its neighbours.
            CheckBoxEx box = m_groupCheckBoxes.Find(cb => ((List<string>)((ListViewGroup)cb.Tag).Tag).Exists(members.Contains));
            if (box == null) {
                // A new group gets an empty address list as its Tag, and a CheckBoxEx over its
                // header that checks or unchecks the whole group.
                ListViewGroup group = new ListViewGroup("SCN");
                group.Tag = new List<string>();
                pbx_list.Groups.Add(group);
                pbx_list.ShowGroups = true;
                box = new CheckBoxEx(Point.Empty, group);
                box.BackColor = pbx_list.BackColor;
                box.CheckedStateChanged += GroupCheckBox_CheckedStateChanged;
                pbx_list.Controls.Add(box);
                m_groupCheckBoxes.Add(box);
            }
            ListViewGroup scn = (ListViewGroup)box.Tag;
            List<string> known = (List<string>)scn.Tag;
            // Addresses new to the group are added once, and the header lists them all.
            known.AddRange(members.FindAll(m => !known.Contains(m)));
            scn.Header = string.Format(CultureInfo.CurrentCulture, Properties.Resources.sSCNGroup, string.Join(", ", known.ToArray()));
            unit.ListItem.Group = scn;
            foreach (WISystems module in unit.Modules)
                module.ListItem.Group = scn;
            List<string> found = new List<string>();
            foreach (ListViewItem lvi in scn.Items)
                found.Add(((WISystems)lvi.Tag).EndPoint.Address.ToString());
            box.IPOList = known.FindAll(m => !found.Contains(m));
            box.Invalidate();
        }

        private void GroupCheckBox_CheckedStateChanged(object sender, EventArgs e) {
            CheckBoxEx box = (CheckBoxEx)sender;
            // Each row goes through SetItemCheckedState, so in the upgrade display a row without
            // an image unchecks itself again.
            foreach (ListViewItem lvi in ((ListViewGroup)box.Tag).Items)
                SetItemCheckedState(lvi, box.Checked);
        }
        #endregion
    }
}
