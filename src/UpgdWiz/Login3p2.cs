namespace UpgdWiz
{
    using System;
    using System.Drawing;
    using System.Windows.Forms;

    /// <summary>
    /// Login to a unit: its description, user name and password, and whether the same credentials
    /// serve the other units checked. OK logs in, Skip (Ignore) leaves the unit out, Cancel stops.
    /// </summary>
    public class Login3p2 : Form
    {
        private readonly Label lblDescription = new Label();
        private readonly Label lblUserName = new Label();
        private readonly TextBox txtUserName = new TextBox();
        private readonly TextBox txtPassword = new TextBox();
        private readonly CheckBox chkReuse = new CheckBox();
        private bool isSecurityLogin;
        /// <summary>
        /// Whether the reuse option shows; kept apart, since a control of a closed dialog reads as
        /// not visible.
        /// </summary>
        private bool showReuse;

        public Login3p2() : this(false)
        {
        }

        /// <summary>
        /// In SCN mode the reuse option shows and starts checked, so one login serves every unit.
        /// </summary>
        public Login3p2(bool scnMode)
        {
            Text = Properties.Resources.sLogin;
            FormBorderStyle = FormBorderStyle.FixedDialog;
            StartPosition = FormStartPosition.CenterParent;
            MaximizeBox = false;
            MinimizeBox = false;
            ShowInTaskbar = false;
            ClientSize = new Size(360, 180);
            lblDescription.SetBounds(12, 12, 336, 20);
            lblUserName.SetBounds(12, 44, 100, 20);
            lblUserName.Text = Properties.Resources.sUserName;
            txtUserName.SetBounds(116, 42, 232, 20);
            Label lblPassword = new Label();
            lblPassword.SetBounds(12, 74, 100, 20);
            lblPassword.Text = Properties.Resources.sPassword;
            txtPassword.SetBounds(116, 72, 232, 20);
            txtPassword.UseSystemPasswordChar = true;
            chkReuse.SetBounds(12, 104, 336, 22);
            chkReuse.Text = Properties.Resources.sReuseCredential;
            chkReuse.Checked = scnMode;
            ShowReuseCredential = scnMode;
            Button btnOk = NewButton(Properties.Resources.sOK, DialogResult.OK, 106);
            Button btnSkip = NewButton(Properties.Resources.sSkip, DialogResult.Ignore, 187);
            Button btnCancel = NewButton(Properties.Resources.sCancel, DialogResult.Cancel, 268);
            AcceptButton = btnOk;
            CancelButton = btnCancel;
            Controls.AddRange(new Control[] { lblDescription, lblUserName, txtUserName, lblPassword, txtPassword, chkReuse, btnOk, btnSkip, btnCancel });
        }

        public bool IsSecurityLogin
        {
            get { return isSecurityLogin; }
            set
            {
                isSecurityLogin = value;
                Text = value ? Properties.Resources.sSecurityLogin : Properties.Resources.sLogin;
            }
        }

        public string UserName
        {
            get { return txtUserName.Text; }
            set { txtUserName.Text = value ?? string.Empty; }
        }

        public string Password
        {
            get { return txtPassword.Text; }
            set { txtPassword.Text = value ?? string.Empty; }
        }

        public bool ReuseCredential
        {
            get { return showReuse && chkReuse.Checked; }
        }

        public bool ShowReuseCredential
        {
            set
            {
                showReuse = value;
                chkReuse.Visible = value;
            }
        }

        /// <summary>
        /// Shows or hides the user name, for units that log in with a password alone.
        /// </summary>
        protected bool ShowUserName
        {
            set
            {
                lblUserName.Visible = value;
                txtUserName.Visible = value;
            }
        }

        public void ChangeUnitDescription(string description)
        {
            lblDescription.Text = description;
        }

        public void ClearPassword()
        {
            txtPassword.Text = string.Empty;
        }

        protected override void OnShown(EventArgs e)
        {
            base.OnShown(e);
            (txtUserName.Visible && txtUserName.Text.Length == 0 ? txtUserName : txtPassword).Focus();
        }

        private Button NewButton(string text, DialogResult result, int x)
        {
            Button button = new Button();
            button.SetBounds(x, 142, 75, 26);
            button.Text = text;
            button.DialogResult = result;
            return button;
        }
    }
}
