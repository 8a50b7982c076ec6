namespace UpgdWiz
{
    /// <summary>
    /// The system that BOOTP profiles made by the wizard itself belong to, since no unit's
    /// configuration holds them.
    /// </summary>
    public class DummyManagedCfgSystem
    {
    }
}
