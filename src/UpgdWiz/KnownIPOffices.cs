/*
 * Dialog that lists known offices from the first table of a supplied DataSet. The rows are shown
 * through a DataView so the filter box can narrow them by system name without changing the table.
 * Selected rows can be removed, or re-queried through the context menu or F5, which writes fresh
 * details back into their data rows. OK turns the selected rows' address cells into IPAddress
 * values in SelectedIPOs and closes with an OK result; Cancel and Escape close and leave that list
 * as it was.
 */
namespace UpgdWiz
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Data;
    using System.Linq;
    using System.Net;
    using System.Text;
    using System.Windows.Forms;
    using Galdevia.IPOffice.WhoIs2;
    using Galdevia.IPOffice.WhoIs2.Model;
    using System.Diagnostics;
    using System.Text.RegularExpressions;
    using Galdevia.IPOffice.Help;

    public class KnownIPOffices : Form
    {
        private DataSet m_KnownIPOffices;
        private DataView m_dvKnownIPOffices;

        private IContainer components;
        private DataGridView dgvKnownOffices;
        private TextBox txtFilter;
        private Label label1;
        private Button btnOk;
        private Button btnCancel;
        private ContextMenuStrip contextMenuStrip;
        private ToolStripMenuItem refreshToolStripMenuItem;
        private ToolStripMenuItem deleteToolStripMenuItem;
        private Button btnHelp;

        public DataSet KnownIPOfficeDS
        {
            set
            {
                m_KnownIPOffices = value;
                // A null value leaves the earlier view and grid binding in place.
                if (m_KnownIPOffices != null)
                {
                    m_dvKnownIPOffices = new DataView(m_KnownIPOffices.Tables[0]);
                    dgvKnownOffices.DataSource = m_dvKnownIPOffices;
                }
            }
        }

        private List<IPAddress> m_SelectedUnits = new List<IPAddress>();

        public KnownIPOffices()
        {
            InitializeComponent();
        }

        public List<IPAddress> SelectedIPOs {
            get { return m_SelectedUnits; }
        }

        /// <summary>
        /// Save the Selected Items.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnOk_Click(object sender, EventArgs e)
        {
            DataGridViewSelectedRowCollection rows = this.dgvKnownOffices.SelectedRows;
            // Cleared first so a second OK does not add to the earlier result. Cells that are not
            // strings or do not parse as an address are skipped, so the list can be shorter than
            // the selection, or empty.
            this.m_SelectedUnits.Clear();
            foreach (DataGridViewRow row in rows)
            {
                object ipaddress = row.Cells[Properties.Resources.IPADDRESS].Value;
                IPAddress rowip;
                if (ipaddress is string && IPAddress.TryParse(ipaddress as string, out rowip))
                {
                    this.m_SelectedUnits.Add(rowip);
                }
            }
            DialogResult = DialogResult.OK;
            Close();
        }

        private void dgvKnownOffices_CellContentClick(object sender, DataGridViewCellEventArgs e)
        {

        }

        private void txtFilter_TextChanged(object sender, EventArgs e)
        {
            try
            {
                if (m_dvKnownIPOffices != null)
                {
                    // The brackets keep column names with spaces valid, and the surrounding stars
                    // make a contains match, so typing a'b* gives LIKE '*a''b[*]*'. An expression
                    // the view rejects is caught and traced, and the previous filter stays.
                    string column = "[" + Properties.Resources.SYSTEMNAME + "]";
                    this.m_dvKnownIPOffices.RowFilter = column + " LIKE '*" + EscapeLikeValue(this.txtFilter.Text) + "*'";
                }
            }
            catch (Exception ex)
            {
                Trace.WriteLine("Filter Error {0:s}", ex.Message);
            }
        }

        /// <summary>
        /// Escapes quotes and wildcard characters for use inside a LIKE pattern.
        /// </summary>
        private static string EscapeLikeValue(string value)
        {
            // Null and empty both return an empty string, leaving only the two wildcards in the
            // pattern.
            if (string.IsNullOrEmpty(value))
            {
                return value ?? string.Empty;
            }

            StringBuilder builder = new StringBuilder(value.Length);
            foreach (char c in value)
            {
                switch (c)
                {
                    case '*':
                    case '%':
                    case '[':
                    case ']':
                        // Wrapping a wildcard or bracket in brackets makes the LIKE engine treat
                        // it literally, and a doubled quote stands for one quote inside the string
                        // literal.
                        builder.Append('[').Append(c).Append(']');
                        break;
                    case '\'':
                        builder.Append("''");
                        break;
                    default:
                        builder.Append(c);
                        break;
                }
            }
            return builder.ToString();
        }

        private void refreshToolStripMenuItem_Click(object sender, EventArgs e)
        {
            this.RefreshSelectedItems();
        }

        private void RefreshSelectedItems()
        {
            // Commits any cell edit in progress so the address read below is the edited value.
            this.dgvKnownOffices.EndEdit();
            DataGridViewSelectedRowCollection rows = this.dgvKnownOffices.SelectedRows;
            foreach (DataGridViewRow row in rows)
            {
                object ipaddress = row.Cells[Properties.Resources.IPADDRESS].Value;
                IPAddress rowip;
                if (ipaddress is string && IPAddress.TryParse(ipaddress as string, out rowip))
                {
                    // Each parsable address is queried in turn, and a null reply leaves the row
                    // unchanged. Otherwise the first match from the raw reply builds a WISystems
                    // whose name, MAC, type, address and version overwrite the bound DataRow.
                    LocatedIPOffice reply = WhoIs2.GetIPOHostDetails(rowip);
                    if (reply != null)
                    {
                        MatchCollection matches = WhoIs2.ObtainPBXInformation(reply.Raw);
                        WISystems system = new WISystems(null, null, reply.IPAddress, matches[0], "");
                        DataRow drow = ((DataRowView)row.DataBoundItem).Row;
                        drow[Properties.Resources.SYSTEMNAME] = system.Name;
                        drow[Properties.Resources.MACADDRESS] = system.MAC;
                        drow[Properties.Resources.SYSTEMTYPE] = system.Type;
                        drow[Properties.Resources.IPADDRESS] = system.EndPoint.Address.ToString();
                        drow[Properties.Resources.SOFTWAREVERSION] = system.Version;
                            }
                        }

                    }
            this.dgvKnownOffices.Update();
        }

        private void deleteToolStripMenuItem_Click(object sender, EventArgs e)
        {

            foreach (DataGridViewRow row in dgvKnownOffices.SelectedRows)
            {
                // The grid's new-row placeholder cannot be removed, so it is skipped.
                if (!row.IsNewRow)
                {
                    this.dgvKnownOffices.Rows.Remove(row);
                }
            }

        }

        private void contextMenuStrip_Opening(object sender, CancelEventArgs e)
        {
            // With nothing selected the menu does not open, so refresh and delete only run on a
            // selection; otherwise pending edits are committed first.
            if (this.dgvKnownOffices.SelectedRows.Count == 0)
            {
                e.Cancel = true;
                return;
            }
            this.dgvKnownOffices.EndEdit();
        }

        private void KnownIPOffices_Load(object sender, EventArgs e)
        {

        }

        private void KnownIPOffices_HelpRequested(object sender, HelpEventArgs hlpevent)
        {
            this.DisplayHelp();
        }
        private void btnHelp_Click(object sender, EventArgs e)
        {
            this.DisplayHelp();
        }

        private void DisplayHelp()
        {
            // Help is shown only when the first open form implements IMainFormHelp; otherwise
            // nothing happens.
            IMainFormHelp mform = Application.OpenForms[0] as IMainFormHelp;
            if (mform != null)
            {
                mform.ProvideHelp(HelpContextEnum.CFG_GENERALLOGIN);
            }
        }
        private void KnownIPOffices_KeyDown(object sender, KeyEventArgs e)
        {
        }

        private void dgvKnownOffices_KeyDown(object sender, KeyEventArgs e)
        {
            // F5 in the grid runs the same refresh as the menu item.
            if(e.KeyCode == Keys.F5)
            this.RefreshSelectedItems();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (this.components != null))
            {
                this.components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Enter runs btnOk_Click through AcceptButton, and Escape closes with a Cancel result
        /// because CancelButton is btnCancel, whose DialogResult is Cancel.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new Container();
            ComponentResourceManager resources = new ComponentResourceManager(typeof(KnownIPOffices));
            this.dgvKnownOffices = new DataGridView();
            this.contextMenuStrip = new ContextMenuStrip(this.components);
            this.deleteToolStripMenuItem = new ToolStripMenuItem();
            this.refreshToolStripMenuItem = new ToolStripMenuItem();
            this.txtFilter = new TextBox();
            this.label1 = new Label();
            this.btnOk = new Button();
            this.btnCancel = new Button();
            this.btnHelp = new Button();
            ((ISupportInitialize)(this.dgvKnownOffices)).BeginInit();
            this.contextMenuStrip.SuspendLayout();
            this.SuspendLayout();
            // 
            // dgvKnownOffices
            // 
            resources.ApplyResources(this.dgvKnownOffices, "dgvKnownOffices");
            this.dgvKnownOffices.AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.Fill;
            this.dgvKnownOffices.ContextMenuStrip = this.contextMenuStrip;
            this.dgvKnownOffices.Name = "dgvKnownOffices";
            this.dgvKnownOffices.KeyDown += new KeyEventHandler(this.dgvKnownOffices_KeyDown);
            this.dgvKnownOffices.CellContentClick += new DataGridViewCellEventHandler(this.dgvKnownOffices_CellContentClick);
            // 
            // contextMenuStrip
            // 
            this.contextMenuStrip.Items.AddRange(new ToolStripItem[] {
                this.deleteToolStripMenuItem,
                this.refreshToolStripMenuItem});
            this.contextMenuStrip.Name = "contextMenuStrip";
            this.contextMenuStrip.ShowImageMargin = false;
            resources.ApplyResources(this.contextMenuStrip, "contextMenuStrip");
            this.contextMenuStrip.Opening += new CancelEventHandler(this.contextMenuStrip_Opening);
            // 
            // deleteToolStripMenuItem
            // 
            this.deleteToolStripMenuItem.Name = "deleteToolStripMenuItem";
            resources.ApplyResources(this.deleteToolStripMenuItem, "deleteToolStripMenuItem");
            this.deleteToolStripMenuItem.Click += new EventHandler(this.deleteToolStripMenuItem_Click);
            // 
            // refreshToolStripMenuItem
            // 
            this.refreshToolStripMenuItem.Name = "refreshToolStripMenuItem";
            resources.ApplyResources(this.refreshToolStripMenuItem, "refreshToolStripMenuItem");
            this.refreshToolStripMenuItem.Click += new EventHandler(this.refreshToolStripMenuItem_Click);
            // 
            // txtFilter
            // 
            resources.ApplyResources(this.txtFilter, "txtFilter");
            this.txtFilter.Name = "txtFilter";
            this.txtFilter.TextChanged += new EventHandler(this.txtFilter_TextChanged);
            // 
            // label1
            // 
            resources.ApplyResources(this.label1, "label1");
            this.label1.Name = "label1";
            // 
            // btnOk
            // 
            resources.ApplyResources(this.btnOk, "btnOk");
            this.btnOk.Name = "btnOk";
            this.btnOk.UseVisualStyleBackColor = true;
            this.btnOk.Click += new EventHandler(this.btnOk_Click);
            // 
            // btnCancel
            // 
            resources.ApplyResources(this.btnCancel, "btnCancel");
            this.btnCancel.DialogResult = DialogResult.Cancel;
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.UseVisualStyleBackColor = true;
            // 
            // btnHelp
            // 
            resources.ApplyResources(this.btnHelp, "btnHelp");
            this.btnHelp.Name = "btnHelp";
            this.btnHelp.UseVisualStyleBackColor = true;
            this.btnHelp.Click += new EventHandler(this.btnHelp_Click);
            // 
            // KnownIPOffices
            // 
            this.AcceptButton = this.btnOk;
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = AutoScaleMode.Font;
            this.CancelButton = this.btnCancel;
            this.Controls.Add(this.btnHelp);
            this.Controls.Add(this.btnCancel);
            this.Controls.Add(this.btnOk);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.txtFilter);
            this.Controls.Add(this.dgvKnownOffices);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "KnownIPOffices";
            this.HelpRequested += new HelpEventHandler(this.KnownIPOffices_HelpRequested);
            this.Load += new EventHandler(this.KnownIPOffices_Load);
            ((ISupportInitialize)(this.dgvKnownOffices)).EndInit();
            this.contextMenuStrip.ResumeLayout(false);
            this.ResumeLayout(false);
            this.PerformLayout();
        }

    }
}
