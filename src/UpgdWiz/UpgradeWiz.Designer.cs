namespace UpgdWiz 
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Drawing;
    using System.IO;
    using System.IO.Ports;
    using System.Net.Sockets;
    using System.Windows.Forms;
    using System.Xml.Serialization;

    public partial class UpgradeWiz : System.Windows.Forms.Form
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(UpgradeWiz));
            this.statusLabel = new System.Windows.Forms.Label();
            this.broadcastAddress = new System.Windows.Forms.ComboBox();
            this.btnCancel = new System.Windows.Forms.Button();
            this.btnUpgrade = new System.Windows.Forms.Button();
            this.chkValidate = new System.Windows.Forms.CheckBox();
            this.label4 = new System.Windows.Forms.Label();
            this.contextMenuStrip = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.toolStripSelectDirectory = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripRefresh = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator1 = new System.Windows.Forms.ToolStripSeparator();
            this.toolStripMenuItemSelectAll = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripMenuItemSelectNone = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator3 = new System.Windows.Forms.ToolStripSeparator();
            this.toolStripMenuItemSelectPBXandEXPs = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripMenuItemDeselectPBXandEXPs = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator2 = new System.Windows.Forms.ToolStripSeparator();
            this.toolStripUpgrade = new System.Windows.Forms.ToolStripMenuItem();
            this.btnBrowse = new System.Windows.Forms.Button();
            this.whois_worker = new System.ComponentModel.BackgroundWorker();
            this.whoisTimer = new System.Windows.Forms.Timer(this.components);
            this.upgrade_worker = new System.ComponentModel.BackgroundWorker();
            this.marqueeTimer = new System.Windows.Forms.Timer(this.components);
            this.fsWatcherBinDirectory = new System.IO.FileSystemWatcher();
            this.lblTCPDiscovery = new System.Windows.Forms.Label();
            this.TCPDiscoveryProgress = new System.Windows.Forms.ProgressBar();
            this.btnKnownUnits = new System.Windows.Forms.Button();
            this.chkOffline = new System.Windows.Forms.CheckBox();
            this.chkBackup = new System.Windows.Forms.CheckBox();
            this.chkUpload = new System.Windows.Forms.CheckBox();
            this.chkIPPhoneRestart = new System.Windows.Forms.CheckBox();
            this.chkLaunchInBEM = new System.Windows.Forms.CheckBox();
            this.chkEnableSSLVPN = new System.Windows.Forms.CheckBox();
            this.TLPMain = new System.Windows.Forms.TableLayoutPanel();
            this.pbx_list = new UpgdWiz.ListViewEX();
            this.chName = ((System.Windows.Forms.ColumnHeader)(new System.Windows.Forms.ColumnHeader()));
            this.chIPAddress = ((System.Windows.Forms.ColumnHeader)(new System.Windows.Forms.ColumnHeader()));
            this.chType = ((System.Windows.Forms.ColumnHeader)(new System.Windows.Forms.ColumnHeader()));
            this.chVersion = ((System.Windows.Forms.ColumnHeader)(new System.Windows.Forms.ColumnHeader()));
            this.chLicensedVer = ((System.Windows.Forms.ColumnHeader)(new System.Windows.Forms.ColumnHeader()));
            this.chRequiredLicense = ((System.Windows.Forms.ColumnHeader)(new System.Windows.Forms.ColumnHeader()));
            this.chAvailable = ((System.Windows.Forms.ColumnHeader)(new System.Windows.Forms.ColumnHeader()));
            this.chStatus = ((System.Windows.Forms.ColumnHeader)(new System.Windows.Forms.ColumnHeader()));
            this.chProgress = ((System.Windows.Forms.ColumnHeader)(new System.Windows.Forms.ColumnHeader()));
            this.chMode = ((System.Windows.Forms.ColumnHeader)(new System.Windows.Forms.ColumnHeader()));
            this.TLPBottomControls = new System.Windows.Forms.TableLayoutPanel();
            this.TLPCheckBoxesLeft = new System.Windows.Forms.TableLayoutPanel();
            this.TLPCheckBoxesRight = new System.Windows.Forms.TableLayoutPanel();
            this.tableLayoutPanel1 = new System.Windows.Forms.TableLayoutPanel();
            this.tbHostName = new System.Windows.Forms.TextBox();
            this.contextMenuStrip.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.fsWatcherBinDirectory)).BeginInit();
            this.TLPMain.SuspendLayout();
            this.TLPBottomControls.SuspendLayout();
            this.TLPCheckBoxesLeft.SuspendLayout();
            this.TLPCheckBoxesRight.SuspendLayout();
            this.tableLayoutPanel1.SuspendLayout();
            this.SuspendLayout();
            // 
            // statusLabel
            // 
            resources.ApplyResources(this.statusLabel, "statusLabel");
            this.TLPBottomControls.SetColumnSpan(this.statusLabel, 3);
            this.statusLabel.Name = "statusLabel";
            // 
            // broadcastAddress
            // 
            this.broadcastAddress.FormattingEnabled = true;
            resources.ApplyResources(this.broadcastAddress, "broadcastAddress");
            this.broadcastAddress.Name = "broadcastAddress";
            this.broadcastAddress.SelectionChangeCommitted += new System.EventHandler(this.broadcastAddress_SelectionChangeCommitted);
            this.broadcastAddress.TextUpdate += new System.EventHandler(this.broadcastAddress_TextUpdate);
            // 
            // btnCancel
            // 
            resources.ApplyResources(this.btnCancel, "btnCancel");
            this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.UseVisualStyleBackColor = true;
            this.btnCancel.Click += new System.EventHandler(this.btnCancel_Click);
            // 
            // btnUpgrade
            // 
            resources.ApplyResources(this.btnUpgrade, "btnUpgrade");
            this.btnUpgrade.Name = "btnUpgrade";
            this.btnUpgrade.UseVisualStyleBackColor = true;
            this.btnUpgrade.Click += new System.EventHandler(this.btnUpgrade_Click);
            // 
            // chkValidate
            // 
            resources.ApplyResources(this.chkValidate, "chkValidate");
            this.chkValidate.Checked = true;
            this.chkValidate.CheckState = System.Windows.Forms.CheckState.Checked;
            this.chkValidate.Name = "chkValidate";
            this.chkValidate.UseVisualStyleBackColor = true;
            // 
            // label4
            // 
            resources.ApplyResources(this.label4, "label4");
            this.TLPBottomControls.SetColumnSpan(this.label4, 2);
            this.label4.Name = "label4";
            // 
            // contextMenuStrip
            // 
            this.contextMenuStrip.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.toolStripSelectDirectory,
            this.toolStripRefresh,
            this.toolStripSeparator1,
            this.toolStripMenuItemSelectAll,
            this.toolStripMenuItemSelectNone,
            this.toolStripSeparator3,
            this.toolStripMenuItemSelectPBXandEXPs,
            this.toolStripMenuItemDeselectPBXandEXPs,
            this.toolStripSeparator2,
            this.toolStripUpgrade});
            this.contextMenuStrip.Name = "contextMenuStrip";
            resources.ApplyResources(this.contextMenuStrip, "contextMenuStrip");
            this.contextMenuStrip.Opening += new System.ComponentModel.CancelEventHandler(this.contextMenuStrip_Opening);
            // 
            // toolStripSelectDirectory
            // 
            this.toolStripSelectDirectory.Name = "toolStripSelectDirectory";
            resources.ApplyResources(this.toolStripSelectDirectory, "toolStripSelectDirectory");
            this.toolStripSelectDirectory.Click += new System.EventHandler(this.toolStripSelectDirectory_Click);
            // 
            // toolStripRefresh
            // 
            this.toolStripRefresh.Name = "toolStripRefresh";
            resources.ApplyResources(this.toolStripRefresh, "toolStripRefresh");
            this.toolStripRefresh.Click += new System.EventHandler(this.btnBrowse_Click);
            // 
            // toolStripSeparator1
            // 
            this.toolStripSeparator1.Name = "toolStripSeparator1";
            resources.ApplyResources(this.toolStripSeparator1, "toolStripSeparator1");
            // 
            // toolStripMenuItemSelectAll
            // 
            this.toolStripMenuItemSelectAll.Name = "toolStripMenuItemSelectAll";
            resources.ApplyResources(this.toolStripMenuItemSelectAll, "toolStripMenuItemSelectAll");
            this.toolStripMenuItemSelectAll.Click += new System.EventHandler(this.toolStripMenuItemSelectAll_Click);
            // 
            // toolStripMenuItemSelectNone
            // 
            this.toolStripMenuItemSelectNone.Name = "toolStripMenuItemSelectNone";
            resources.ApplyResources(this.toolStripMenuItemSelectNone, "toolStripMenuItemSelectNone");
            this.toolStripMenuItemSelectNone.Click += new System.EventHandler(this.toolStripMenuItemSelectNone_Click);
            // 
            // toolStripSeparator3
            // 
            this.toolStripSeparator3.Name = "toolStripSeparator3";
            resources.ApplyResources(this.toolStripSeparator3, "toolStripSeparator3");
            // 
            // toolStripMenuItemSelectPBXandEXPs
            // 
            this.toolStripMenuItemSelectPBXandEXPs.Name = "toolStripMenuItemSelectPBXandEXPs";
            resources.ApplyResources(this.toolStripMenuItemSelectPBXandEXPs, "toolStripMenuItemSelectPBXandEXPs");
            this.toolStripMenuItemSelectPBXandEXPs.Click += new System.EventHandler(this.toolStripMenuItemSelectPBXandEXPs_Click);
            // 
            // toolStripMenuItemDeselectPBXandEXPs
            // 
            this.toolStripMenuItemDeselectPBXandEXPs.Name = "toolStripMenuItemDeselectPBXandEXPs";
            resources.ApplyResources(this.toolStripMenuItemDeselectPBXandEXPs, "toolStripMenuItemDeselectPBXandEXPs");
            this.toolStripMenuItemDeselectPBXandEXPs.Click += new System.EventHandler(this.toolStripMenuItemDeselectPBXandEXPs_Click);
            // 
            // toolStripSeparator2
            // 
            this.toolStripSeparator2.Name = "toolStripSeparator2";
            resources.ApplyResources(this.toolStripSeparator2, "toolStripSeparator2");
            // 
            // toolStripUpgrade
            // 
            this.toolStripUpgrade.Name = "toolStripUpgrade";
            resources.ApplyResources(this.toolStripUpgrade, "toolStripUpgrade");
            this.toolStripUpgrade.Click += new System.EventHandler(this.btnUpgrade_Click);
            // 
            // btnBrowse
            // 
            resources.ApplyResources(this.btnBrowse, "btnBrowse");
            this.btnBrowse.Name = "btnBrowse";
            this.btnBrowse.UseVisualStyleBackColor = true;
            this.btnBrowse.Click += new System.EventHandler(this.btnBrowse_Click);
            // 
            // whois_worker
            // 
            this.whois_worker.WorkerReportsProgress = true;
            this.whois_worker.WorkerSupportsCancellation = true;
            this.whois_worker.DoWork += new System.ComponentModel.DoWorkEventHandler(this.whois_worker_DoWork);
            this.whois_worker.ProgressChanged += new System.ComponentModel.ProgressChangedEventHandler(this.whois_worker_ProgressChanged);
            this.whois_worker.RunWorkerCompleted += new System.ComponentModel.RunWorkerCompletedEventHandler(this.whois_worker_RunWorkerCompleted);
            // 
            // whoisTimer
            // 
            this.whoisTimer.Interval = 20000;
            this.whoisTimer.Tick += new System.EventHandler(this.whoisTimer_Tick);
            // 
            // upgrade_worker
            // 
            this.upgrade_worker.WorkerReportsProgress = true;
            this.upgrade_worker.WorkerSupportsCancellation = true;
            this.upgrade_worker.DoWork += new System.ComponentModel.DoWorkEventHandler(this.upgrade_worker_DoWork);
            this.upgrade_worker.ProgressChanged += new System.ComponentModel.ProgressChangedEventHandler(this.upgrade_worker_ProgressChanged);
            this.upgrade_worker.RunWorkerCompleted += new System.ComponentModel.RunWorkerCompletedEventHandler(this.upgrade_worker_RunWorkerCompleted);
            // 
            // marqueeTimer
            // 
            this.marqueeTimer.Tick += new System.EventHandler(this.marqueeTimer_Tick);
            // 
            // fsWatcherBinDirectory
            // 
            this.fsWatcherBinDirectory.EnableRaisingEvents = true;
            this.fsWatcherBinDirectory.Filter = "*.bin";
            this.fsWatcherBinDirectory.NotifyFilter = ((System.IO.NotifyFilters)(((System.IO.NotifyFilters.FileName | System.IO.NotifyFilters.LastWrite) 
            | System.IO.NotifyFilters.CreationTime)));
            this.fsWatcherBinDirectory.SynchronizingObject = this;
            // 
            // lblTCPDiscovery
            // 
            resources.ApplyResources(this.lblTCPDiscovery, "lblTCPDiscovery");
            this.TLPBottomControls.SetColumnSpan(this.lblTCPDiscovery, 2);
            this.lblTCPDiscovery.Name = "lblTCPDiscovery";
            // 
            // TCPDiscoveryProgress
            // 
            resources.ApplyResources(this.TCPDiscoveryProgress, "TCPDiscoveryProgress");
            this.TLPBottomControls.SetColumnSpan(this.TCPDiscoveryProgress, 5);
            this.TCPDiscoveryProgress.Name = "TCPDiscoveryProgress";
            // 
            // btnKnownUnits
            // 
            resources.ApplyResources(this.btnKnownUnits, "btnKnownUnits");
            this.btnKnownUnits.Name = "btnKnownUnits";
            this.btnKnownUnits.UseVisualStyleBackColor = true;
            this.btnKnownUnits.Click += new System.EventHandler(this.btnKnownUnits_Click);
            // 
            // chkOffline
            // 
            resources.ApplyResources(this.chkOffline, "chkOffline");
            this.chkOffline.Name = "chkOffline";
            this.chkOffline.UseVisualStyleBackColor = true;
            // 
            // chkBackup
            // 
            resources.ApplyResources(this.chkBackup, "chkBackup");
            this.chkBackup.Checked = true;
            this.chkBackup.CheckState = System.Windows.Forms.CheckState.Checked;
            this.chkBackup.Name = "chkBackup";
            this.chkBackup.UseVisualStyleBackColor = true;
            // 
            // chkUpload
            // 
            resources.ApplyResources(this.chkUpload, "chkUpload");
            this.chkUpload.Checked = true;
            this.chkUpload.CheckState = System.Windows.Forms.CheckState.Checked;
            this.chkUpload.Name = "chkUpload";
            this.chkUpload.UseVisualStyleBackColor = true;
            this.chkUpload.CheckedChanged += new System.EventHandler(this.chkUpload_CheckedChanged);
            // 
            // chkIPPhoneRestart
            // 
            resources.ApplyResources(this.chkIPPhoneRestart, "chkIPPhoneRestart");
            this.chkIPPhoneRestart.Checked = true;
            this.chkIPPhoneRestart.CheckState = System.Windows.Forms.CheckState.Checked;
            this.chkIPPhoneRestart.Name = "chkIPPhoneRestart";
            this.chkIPPhoneRestart.UseVisualStyleBackColor = true;
            // 
            // chkLaunchInBEM
            // 
            resources.ApplyResources(this.chkLaunchInBEM, "chkLaunchInBEM");
            this.chkLaunchInBEM.Name = "chkLaunchInBEM";
            this.chkLaunchInBEM.UseVisualStyleBackColor = true;
            this.chkLaunchInBEM.CheckedChanged += new System.EventHandler(this.chkLaunchInBEM_CheckedChanged);
            // 
            // chkEnableSSLVPN
            // 
            resources.ApplyResources(this.chkEnableSSLVPN, "chkEnableSSLVPN");
            this.chkEnableSSLVPN.Name = "chkEnableSSLVPN";
            this.chkEnableSSLVPN.UseVisualStyleBackColor = true;
            // 
            // TLPMain
            // 
            resources.ApplyResources(this.TLPMain, "TLPMain", System.Globalization.CultureInfo.InvariantCulture);
            this.TLPMain.Controls.Add(this.pbx_list, 0, 0);
            this.TLPMain.Controls.Add(this.TLPBottomControls, 0, 1);
            this.TLPMain.Name = "TLPMain";
            // 
            // pbx_list
            // 
            resources.ApplyResources(this.pbx_list, "pbx_list");
            this.pbx_list.CheckBoxes = true;
            this.pbx_list.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.chName,
            this.chIPAddress,
            this.chType,
            this.chVersion,
            this.chLicensedVer,
            this.chRequiredLicense,
            this.chAvailable,
            this.chStatus,
            this.chProgress,
            this.chMode});
            this.TLPMain.SetColumnSpan(this.pbx_list, 2);
            this.pbx_list.ContextMenuStrip = this.contextMenuStrip;
            this.pbx_list.FillLastColumn = false;
            this.pbx_list.FullRowSelect = true;
            this.pbx_list.Name = "pbx_list";
            this.pbx_list.OwnerDraw = true;
            this.pbx_list.ShowItemToolTips = true;
            this.pbx_list.UseCompatibleStateImageBehavior = false;
            this.pbx_list.View = System.Windows.Forms.View.Details;
            this.pbx_list.Scroll += new System.EventHandler(this.pbx_list_Scroll);
            this.pbx_list.ColumnClick += new System.Windows.Forms.ColumnClickEventHandler(this.pbx_list_ColumnClick);
            this.pbx_list.ColumnWidthChanged += new System.Windows.Forms.ColumnWidthChangedEventHandler(this.pbx_list_ColumnWidthChanged);
            this.pbx_list.ColumnWidthChanging += new System.Windows.Forms.ColumnWidthChangingEventHandler(this.pbx_list_ColumnWidthChanging);
            this.pbx_list.DrawColumnHeader += new System.Windows.Forms.DrawListViewColumnHeaderEventHandler(this.pbx_list_DrawColumnHeader);
            this.pbx_list.DrawSubItem += new System.Windows.Forms.DrawListViewSubItemEventHandler(this.pbx_list_DrawSubItem);
            this.pbx_list.ItemChecked += new System.Windows.Forms.ItemCheckedEventHandler(this.pbx_list_ItemChecked);
            this.pbx_list.ItemMouseHover += new System.Windows.Forms.ListViewItemMouseHoverEventHandler(this.pbx_list_ItemMouseHover);
            this.pbx_list.ItemSelectionChanged += new System.Windows.Forms.ListViewItemSelectionChangedEventHandler(this.pbx_list_ItemSelectionChanged);
            this.pbx_list.KeyDown += new System.Windows.Forms.KeyEventHandler(this.pbx_list_KeyDown);
            // 
            // chName
            // 
            resources.ApplyResources(this.chName, "chName");
            // 
            // chIPAddress
            // 
            resources.ApplyResources(this.chIPAddress, "chIPAddress");
            // 
            // chType
            // 
            resources.ApplyResources(this.chType, "chType");
            // 
            // chVersion
            // 
            resources.ApplyResources(this.chVersion, "chVersion");
            // 
            // chLicensedVer
            // 
            resources.ApplyResources(this.chLicensedVer, "chLicensedVer");
            // 
            // chRequiredLicense
            // 
            resources.ApplyResources(this.chRequiredLicense, "chRequiredLicense");
            // 
            // chAvailable
            // 
            resources.ApplyResources(this.chAvailable, "chAvailable");
            // 
            // chStatus
            // 
            resources.ApplyResources(this.chStatus, "chStatus");
            // 
            // chProgress
            // 
            resources.ApplyResources(this.chProgress, "chProgress");
            // 
            // chMode
            // 
            resources.ApplyResources(this.chMode, "chMode");
            // 
            // TLPBottomControls
            // 
            resources.ApplyResources(this.TLPBottomControls, "TLPBottomControls", System.Globalization.CultureInfo.InvariantCulture);
            this.TLPMain.SetColumnSpan(this.TLPBottomControls, 2);
            this.TLPBottomControls.Controls.Add(this.TCPDiscoveryProgress, 2, 0);
            this.TLPBottomControls.Controls.Add(this.btnKnownUnits, 4, 2);
            this.TLPBottomControls.Controls.Add(this.statusLabel, 4, 1);
            this.TLPBottomControls.Controls.Add(this.lblTCPDiscovery, 0, 0);
            this.TLPBottomControls.Controls.Add(this.label4, 0, 1);
            this.TLPBottomControls.Controls.Add(this.btnUpgrade, 5, 2);
            this.TLPBottomControls.Controls.Add(this.btnCancel, 6, 2);
            this.TLPBottomControls.Controls.Add(this.btnBrowse, 1, 2);
            this.TLPBottomControls.Controls.Add(this.TLPCheckBoxesLeft, 2, 1);
            this.TLPBottomControls.Controls.Add(this.TLPCheckBoxesRight, 3, 1);
            this.TLPBottomControls.Controls.Add(this.tableLayoutPanel1, 0, 2);
            this.TLPBottomControls.Name = "TLPBottomControls";
            // 
            // TLPCheckBoxesLeft
            // 
            resources.ApplyResources(this.TLPCheckBoxesLeft, "TLPCheckBoxesLeft", System.Globalization.CultureInfo.InvariantCulture);
            this.TLPCheckBoxesLeft.Controls.Add(this.chkLaunchInBEM, 0, 3);
            this.TLPCheckBoxesLeft.Controls.Add(this.chkEnableSSLVPN, 0, 2);
            this.TLPCheckBoxesLeft.Controls.Add(this.chkValidate, 0, 1);
            this.TLPCheckBoxesLeft.Controls.Add(this.chkOffline, 0, 0);
            this.TLPCheckBoxesLeft.Name = "TLPCheckBoxesLeft";
            this.TLPBottomControls.SetRowSpan(this.TLPCheckBoxesLeft, 3);
            // 
            // TLPCheckBoxesRight
            // 
            resources.ApplyResources(this.TLPCheckBoxesRight, "TLPCheckBoxesRight", System.Globalization.CultureInfo.InvariantCulture);
            this.TLPCheckBoxesRight.Controls.Add(this.chkIPPhoneRestart, 0, 2);
            this.TLPCheckBoxesRight.Controls.Add(this.chkUpload, 0, 1);
            this.TLPCheckBoxesRight.Controls.Add(this.chkBackup, 0, 0);
            this.TLPCheckBoxesRight.Name = "TLPCheckBoxesRight";
            this.TLPBottomControls.SetRowSpan(this.TLPCheckBoxesRight, 3);
            // 
            // tableLayoutPanel1
            // 
            resources.ApplyResources(this.tableLayoutPanel1, "tableLayoutPanel1", System.Globalization.CultureInfo.InvariantCulture);
            this.tableLayoutPanel1.Controls.Add(this.broadcastAddress, 0, 0);
            this.tableLayoutPanel1.Controls.Add(this.tbHostName, 0, 1);
            this.tableLayoutPanel1.Name = "tableLayoutPanel1";
            // 
            // tbHostName
            // 
            resources.ApplyResources(this.tbHostName, "tbHostName");
            this.tbHostName.Name = "tbHostName";
            // 
            // UpgradeWiz
            // 
            this.AcceptButton = this.btnUpgrade;
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.btnCancel;
            this.Controls.Add(this.TLPMain);
            this.DoubleBuffered = true;
            this.Name = "UpgradeWiz";
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.UpgradeWiz_FormClosing);
            this.FormClosed += new System.Windows.Forms.FormClosedEventHandler(this.UpgradeWiz_FormClosed);
            this.Load += new System.EventHandler(this.UpgradeWiz_Load);
            this.HelpRequested += new System.Windows.Forms.HelpEventHandler(this.UpgradeWiz_HelpRequested);
            this.Paint += new System.Windows.Forms.PaintEventHandler(this.UpgradeWiz_Paint);
            this.Resize += new System.EventHandler(this.UpgradeWiz_Resize);
            this.contextMenuStrip.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.fsWatcherBinDirectory)).EndInit();
            this.TLPMain.ResumeLayout(false);
            this.TLPBottomControls.ResumeLayout(false);
            this.TLPBottomControls.PerformLayout();
            this.TLPCheckBoxesLeft.ResumeLayout(false);
            this.TLPCheckBoxesRight.ResumeLayout(false);
            this.tableLayoutPanel1.ResumeLayout(false);
            this.tableLayoutPanel1.PerformLayout();
            this.ResumeLayout(false);

        }

        private System.Windows.Forms.Label statusLabel;
        private System.Windows.Forms.ComboBox broadcastAddress;
        private System.Windows.Forms.Button btnCancel;
        private System.Windows.Forms.Button btnUpgrade;
        private System.Windows.Forms.CheckBox chkValidate;
        private System.Windows.Forms.Label label4;
        private System.Windows.Forms.ContextMenuStrip contextMenuStrip;
        private System.Windows.Forms.ToolStripMenuItem toolStripSelectDirectory;
        private System.Windows.Forms.ToolStripMenuItem toolStripRefresh;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator1;
        private System.Windows.Forms.ToolStripMenuItem toolStripMenuItemSelectAll;
        private System.Windows.Forms.ToolStripMenuItem toolStripMenuItemSelectNone;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator3;
        private System.Windows.Forms.ToolStripMenuItem toolStripMenuItemSelectPBXandEXPs;
        private System.Windows.Forms.ToolStripMenuItem toolStripMenuItemDeselectPBXandEXPs;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator2;
        private System.Windows.Forms.ToolStripMenuItem toolStripUpgrade;
        private System.Windows.Forms.Button btnBrowse;
        private System.ComponentModel.BackgroundWorker whois_worker;
        private System.Windows.Forms.Timer whoisTimer;
        private System.ComponentModel.BackgroundWorker upgrade_worker;
        private System.Windows.Forms.Timer marqueeTimer;
        private System.IO.FileSystemWatcher fsWatcherBinDirectory;
        private System.Windows.Forms.Label lblTCPDiscovery;
        private System.Windows.Forms.ProgressBar TCPDiscoveryProgress;
        private System.Windows.Forms.Button btnKnownUnits;
        private System.Windows.Forms.CheckBox chkOffline;
        private System.Windows.Forms.CheckBox chkBackup;
        private System.Windows.Forms.CheckBox chkUpload;
        private System.Windows.Forms.CheckBox chkIPPhoneRestart;
        private System.Windows.Forms.CheckBox chkLaunchInBEM;
        private System.Windows.Forms.CheckBox chkEnableSSLVPN;
        private System.Windows.Forms.TableLayoutPanel TLPMain;
        private UpgdWiz.ListViewEX pbx_list;
        private System.Windows.Forms.ColumnHeader chName;
        private System.Windows.Forms.ColumnHeader chIPAddress;
        private System.Windows.Forms.ColumnHeader chType;
        private System.Windows.Forms.ColumnHeader chVersion;
        private System.Windows.Forms.ColumnHeader chLicensedVer;
        private System.Windows.Forms.ColumnHeader chRequiredLicense;
        private System.Windows.Forms.ColumnHeader chAvailable;
        private System.Windows.Forms.ColumnHeader chStatus;
        private System.Windows.Forms.ColumnHeader chProgress;
        private System.Windows.Forms.ColumnHeader chMode;
        private System.Windows.Forms.TableLayoutPanel TLPBottomControls;
        private System.Windows.Forms.TableLayoutPanel TLPCheckBoxesLeft;
        private System.Windows.Forms.TableLayoutPanel TLPCheckBoxesRight;
        private System.Windows.Forms.TableLayoutPanel tableLayoutPanel1;
        private System.Windows.Forms.TextBox tbHostName;
    }
}
