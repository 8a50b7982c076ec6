/*
 * Declares five void delegate types: three take no arguments, one takes a sender object and a
 * string named BinDir, and one takes a single bool.
 */
using System.Windows.Forms;

namespace UpgdWiz
{
    public delegate void ConnectedUsingInitialDiscoveryHandler();
    public delegate void DiscoveryCompletedHandler();
    public delegate void CancelSelectionOfIPOfficeHandler();
    public delegate void BinDirChanged(object sender, string BinDir);
    public delegate void InitialInstallationRequest(bool ShowInitialInstallationPage);

}
