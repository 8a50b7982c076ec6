namespace UpgdWiz
{
    /// <summary>
    /// A BOOTP profile: the address and boot file given to the unit with this MAC.
    /// </summary>
    public class ManagedCfgBootP
    {
        /// <summary>
        /// system is the configuration the profile belongs to; the wizard keeps profiles of its
        /// own in ManagedCfgSystem alone, so no more of it is kept.
        /// </summary>
        public ManagedCfgBootP(DummyManagedCfgSystem system)
        {
        }

        public string Mac { get; set; }

        public string IpAddr { get; set; }

        public string Filename { get; set; }

        public bool Enabled { get; set; }

        /// <summary>
        /// Seconds added to the time given to this unit.
        /// </summary>
        public int IntTimeOffset { get; set; }

        public string SystemName { get; set; }
    }
}
