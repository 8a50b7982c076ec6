namespace Galdevia.IPOffice.WhoIs2
{
    using System;
    using System.IO;
    using System.Net;
    using System.Net.Sockets;
    using System.Text;
    using System.Text.RegularExpressions;
    using Galdevia.IPOffice.WhoIs2.Model;

    /// <summary>
    /// Who-is over TCP: asks one host directly for its who-is text, and splits a who-is text into
    /// its records.
    /// </summary>
    public static class WhoIs2
    {
        /// <summary>
        /// The who-is service of a unit listens on the TFTP port, over TCP too.
        /// </summary>
        private const int WhoIsPort = 69;

        /// <summary>
        /// Connect, send and read each give up after this many milliseconds.
        /// </summary>
        private const int TimeoutMs = 3000;

        /// <summary>
        /// One match per record: a record starts with its mac and takes every key="value" pair up
        /// to the next mac, so a pair on a line of its own still belongs to the record before it.
        /// </summary>
        private static readonly Regex RecordRegex = new Regex(
            "mac=\"(?<mac>[^\"]*)\"(?:\\s+(?!mac=)(?<key>\\w+)=\"(?<value>[^\"]*)\")*",
            RegexOptions.Compiled);

        /// <summary>
        /// Asks the unit at address for its who-is text. Returns null when nothing answers or the
        /// answer holds no record.
        /// </summary>
        public static LocatedIPOffice GetIPOHostDetails(IPAddress address)
        {
            return Query(address, "who_is");
        }

        /// <summary>
        /// SE Central access: the query goes to the access address and names the unit.
        /// </summary>
        public static LocatedIPOffice GetIPOHostDetailsForSECentral(IPAddress unit, IPAddress access)
        {
            LocatedIPOffice reply = Query(access, "who_is " + unit);
            return reply == null ? null : new LocatedIPOffice(unit, reply.Raw);
        }

        public static MatchCollection ObtainPBXInformation(string whoIsText)
        {
            return RecordRegex.Matches(whoIsText ?? string.Empty);
        }

        private static LocatedIPOffice Query(IPAddress address, string request)
        {
            try
            {
                using (TcpClient client = new TcpClient(address.AddressFamily))
                {
                    IAsyncResult connect = client.BeginConnect(address, WhoIsPort, null, null);
                    if (!connect.AsyncWaitHandle.WaitOne(TimeoutMs) || !client.Connected)
                        return null;
                    client.EndConnect(connect);
                    client.ReceiveTimeout = TimeoutMs;
                    client.SendTimeout = TimeoutMs;
                    NetworkStream stream = client.GetStream();
                    byte[] req = Encoding.ASCII.GetBytes(request + "\r\n");
                    stream.Write(req, 0, req.Length);
                    string raw = new StreamReader(stream, Encoding.ASCII).ReadToEnd();
                    if (ObtainPBXInformation(raw).Count == 0)
                        return null;
                    return new LocatedIPOffice(address, raw);
                }
            }
            catch (SocketException)
            {
                return null;
            }
            catch (IOException)
            {
                return null;
            }
        }
    }
}
