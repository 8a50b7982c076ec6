namespace UpgdWiz
{
    using System;
    using System.Windows.Forms;

    static class Program
    {
        /// <summary>
        /// Opens the wizard in the upgrade display. The form reads the command line itself, for
        /// the unattended mode.
        /// </summary>
        [STAThread]
        static void Main()
        {
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);
            Application.Run(new UpgradeWiz(UpgradeWiz.WizardDisplayTypes.DisplayUpgrade));
        }
    }
}
