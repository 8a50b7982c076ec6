namespace UpgdWiz
{
    /// <summary>
    /// Event identifiers of the trace source, one per part of the wizard.
    /// </summary>
    public enum TraceEvents
    {
        CONFIG = 1,
        BOOTP = 2,
        WHOIS = 3,
        TFTP = 4,
        UPGRADE = 5,
        AUTOMODE = 6
    }
}
