namespace UpgdWiz
{
    /// <summary>
    /// Event identifiers for parts that log by category rather than through TraceEvents.
    /// </summary>
    public static class LogCategory
    {
        public const int TimeServer = 7;
    }
}
