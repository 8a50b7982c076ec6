namespace UpgdWiz
{
    using System;
    using System.Collections.Generic;

    /// <summary>
    /// The stored BOOTP profiles, shared by the BOOTP and time servers.
    /// </summary>
    public static class ManagedCfgSystem
    {
        private static readonly List<ManagedCfgBootP> bootPs = new List<ManagedCfgBootP>();

        /// <summary>
        /// A profile for a MAC already stored replaces it.
        /// </summary>
        public static void AddBootP(ManagedCfgBootP bp)
        {
            lock (bootPs)
            {
                bootPs.RemoveAll(b => string.Equals(b.Mac, bp.Mac, StringComparison.OrdinalIgnoreCase));
                bootPs.Add(bp);
            }
        }

        public static ManagedCfgBootP GetBootPByMac(string mac)
        {
            lock (bootPs)
            {
                return bootPs.Find(b => string.Equals(b.Mac, mac, StringComparison.OrdinalIgnoreCase));
            }
        }

        public static ManagedCfgBootP GetBootPByIPAddress(string ipAddress)
        {
            lock (bootPs)
            {
                return bootPs.Find(b => b.IpAddr == ipAddress);
            }
        }
    }
}
