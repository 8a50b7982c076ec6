namespace Galdevia.IPOffice.WhoIs2.Model
{
    using System.Net;

    /// <summary>
    /// A unit found by a host query: the address that answered and its who-is text as received.
    /// </summary>
    public class LocatedIPOffice
    {
        private readonly IPAddress ipAddress;
        private readonly string raw;

        public LocatedIPOffice(IPAddress ipAddress, string raw)
        {
            this.ipAddress = ipAddress;
            this.raw = raw;
        }

        public IPAddress IPAddress
        {
            get { return this.ipAddress; }
        }

        /// <summary>
        /// The who-is text, one record per line, the control unit first.
        /// </summary>
        public string Raw
        {
            get { return this.raw; }
        }
    }
}
