namespace UpgdWiz
{
    /// <summary>
    /// A BOOTP profile: the address and boot file given to the unit with this MAC.
    /// </summary>
    public class ManagedCfgBootP
    {
        private readonly DummyManagedCfgSystem system;

        public ManagedCfgBootP(DummyManagedCfgSystem system)
        {
            this.system = system;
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
