namespace UpgdWiz
{
    /// <summary>
    /// The login of units that Login3p2 does not serve: the same dialog, with the user name shown
    /// only where the unit takes one.
    /// </summary>
    public class PasswordDlg : Login3p2
    {
        public PasswordDlg(DummyManagedCfgSystem system, bool useUserName, bool upgrade)
        {
            ShowUserName = useUserName;
        }
    }
}
