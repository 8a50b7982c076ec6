using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using System.Text;

namespace UpgdWiz
{
    /// <summary>
    /// TFTP (RFC 1350, options as in RFC 2347) between the wizard and a unit's port 69: the who-is
    /// request, and the reads and writes of an upgrade. Also makes the sockets the servers listen
    /// on, one for each LAN.
    /// </summary>
    public class TFTPClient : IDisposable
    {
        /////////////////////////////////////////////////
        // Private Constant Data.                      //
        /////////////////////////////////////////////////

        public const int TFTPPort = 69;
        private const int BlockSize = 512;
        private const int Retries = 5;
        private const ushort RRQ = 1, WRQ = 2, DATA = 3, ACK = 4, ERROR = 5, OACK = 6;

        /// <summary>
        /// The TFTP error code a unit gives for a wrong password.
        /// </summary>
        public const int AccessViolation = 2;

        /////////////////////////////////////////////////
        // Private Data.                               //
        /////////////////////////////////////////////////

        private Socket socket;
        private byte[] buffer = new byte[65536];
        private int count;
        private EndPoint remoteEP = new IPEndPoint(IPAddress.Any, 0);
        private int errorCode;

        /////////////////////////////////////////////////
        // Public Data.                                //
        /////////////////////////////////////////////////

        /// <summary>Milliseconds to wait for each answer before sending again.</summary>
        private const int TimeoutMs = 2000;

        /// <summary>The sender of the last packet received.</summary>
        public EndPoint RemoteEndPoint
        {
            get { return remoteEP; }
        }

        public EndPoint LocalEndPoint
        {
            get { return socket.LocalEndPoint; }
        }

        /// <summary>The code of the last ERROR packet received, -1 for no answer, 0 for none.</summary>
        public int ErrorCode
        {
            get { return errorCode; }
        }

        /////////////////////////////////////////////////
        // Public methods.                             //
        /////////////////////////////////////////////////

        /// <summary>
        /// A client on its own port of the local address given (IPAddress.Any for any).
        /// </summary>
        public TFTPClient(IPAddress localAddress)
        {
            socket = new Socket(AddressFamily.InterNetwork, SocketType.Dgram, ProtocolType.Udp);
            socket.EnableBroadcast = true;
            socket.Bind(new IPEndPoint(localAddress, 0));
        }

        public void Dispose()
        {
            socket.Close();
        }

        /// <summary>
        /// The IPv4 address of each LAN of this PC that is up, loopback left out.
        /// </summary>
        public static List<IPAddress> GetLANAddresses()
        {
            return GetLANs().ConvertAll(lan => lan.Address);
        }

        /// <summary>
        /// The broadcast address of each LAN of this PC, as its address and mask give it.
        /// </summary>
        public static List<IPAddress> GetLANBroadcastAddresses()
        {
            return GetLANs().ConvertAll(lan =>
            {
                byte[] address = lan.Address.GetAddressBytes();
                byte[] mask = lan.IPv4Mask.GetAddressBytes();
                for (int i = 0; i < 4; ++i)
                    address[i] |= (byte)~mask[i];
                return new IPAddress(address);
            });
        }

        private static List<UnicastIPAddressInformation> GetLANs()
        {
            List<UnicastIPAddressInformation> list = new List<UnicastIPAddressInformation>();
            foreach (NetworkInterface ni in NetworkInterface.GetAllNetworkInterfaces())
            {
                if (ni.NetworkInterfaceType == NetworkInterfaceType.Loopback || ni.OperationalStatus == OperationalStatus.Down)
                    continue;
                foreach (UnicastIPAddressInformation ua in ni.GetIPProperties().UnicastAddresses)
                {
                    if (ua.Address.AddressFamily == AddressFamily.InterNetwork && !IPAddress.IsLoopback(ua.Address))
                        list.Add(ua);
                }
            }
            return list;
        }

        /// <summary>
        /// One UDP socket on port for each LAN, bound to that LAN's address when bind is set
        /// (else to any address, once), allowed to broadcast when broadcast is set, and sharing the
        /// port with other programs unless exclusive is set. A LAN whose port is taken is left out.
        /// </summary>
        public static List<Socket> CreateSocketsForAllLANS(int port, bool bind, bool broadcast, bool exclusive)
        {
            List<Socket> list = new List<Socket>();
            List<IPAddress> addresses = bind ? GetLANAddresses() : new List<IPAddress> { IPAddress.Any };
            foreach (IPAddress address in addresses)
            {
                Socket so = new Socket(AddressFamily.InterNetwork, SocketType.Dgram, ProtocolType.Udp);
                try
                {
                    so.EnableBroadcast = broadcast;
                    if (!exclusive)
                        so.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.ReuseAddress, true);
                    so.Bind(new IPEndPoint(address, port));
                    list.Add(so);
                }
                catch (SocketException ex)
                {
                    UpgradeWiz.TraceEvent(TraceEventType.Warning, (int)TraceEvents.TFTP, "TFTP: Cannot listen on {0}:{1}: {2}", address, port, ex.Message);
                    so.Close();
                }
            }
            return list;
        }

        /// <summary>
        /// Sends a who-is to address (a unit or a broadcast address) from each LAN. The answers
        /// are read from the clients returned with GetAnyData.
        /// </summary>
        public static List<TFTPClient> BroadcastWhoISForAllLANS(BackgroundWorker worker, string address)
        {
            List<TFTPClient> list = new List<TFTPClient>();
            IPEndPoint unit = new IPEndPoint(IPAddress.Parse(address), TFTPPort);
            foreach (IPAddress lan in GetLANAddresses())
            {
                if (worker != null && worker.CancellationPending)
                    break;
                TFTPClient client = new TFTPClient(lan);
                try
                {
                    client.Send(unit, Request(RRQ, "who_is", null));
                    list.Add(client);
                    UpgradeWiz.TraceEvent(TraceEventType.Verbose, (int)TraceEvents.WHOIS, "WHOIS: Sent to {0} from {1}.", unit, lan);
                }
                catch (SocketException ex)
                {
                    UpgradeWiz.TraceEvent(TraceEventType.Warning, (int)TraceEvents.WHOIS, "WHOIS: Cannot send to {0} from {1}: {2}", unit, lan, ex.Message);
                    client.Dispose();
                }
            }
            return list;
        }

        /// <summary>
        /// Reads one packet if one is waiting. Returns its size, 0 when none is waiting.
        /// </summary>
        public int GetAnyData()
        {
            count = 0;
            if (socket.Available > 0)
            {
                remoteEP = new IPEndPoint(IPAddress.Any, 0);
                count = socket.ReceiveFrom(buffer, ref remoteEP);
            }
            return count;
        }

        /// <summary>
        /// The text of the DATA packet last read, empty for any other packet. With acknowledge the
        /// block is acknowledged to ep.
        /// </summary>
        public string ConvertDataToString(IPEndPoint ep, bool acknowledge)
        {
            if (count < 4 || Opcode() != DATA)
                return string.Empty;
            if (acknowledge)
                Send(ep, Ack(Block()));
            return Encoding.ASCII.GetString(buffer, 4, count - 4);
        }

        /// <summary>
        /// Reads file from the unit (RRQ with options). Returns its bytes, or null with ErrorCode
        /// set on an ERROR answer or when the unit stops answering.
        /// </summary>
        public byte[] ReadFile(IPEndPoint unit, string file, Dictionary<string, string> options)
        {
            MemoryStream received = new MemoryStream();
            byte[] packet = Request(RRQ, file, options);
            EndPoint to = unit;
            ushort expected = 1;
            while (true)
            {
                if (!Exchange(ref to, packet))
                    return null;
                ushort op = Opcode();
                if (op == OACK && expected == 1)
                {
                    packet = Ack(0);
                    continue;
                }
                if (op != DATA)
                {
                    Fail();
                    return null;
                }
                if (Block() == expected)
                {
                    received.Write(buffer, 4, count - 4);
                    packet = Ack(expected++);
                    if (count - 4 < BlockSize)
                    {
                        Send(to, packet);
                        return received.ToArray();
                    }
                }
            }
        }

        /// <summary>
        /// Writes data to the unit as file (WRQ with options, then DATA blocks). progress gets the
        /// percentage sent after each block. Returns false with ErrorCode set on an ERROR answer or
        /// when the unit stops answering.
        /// </summary>
        public bool WriteFile(IPEndPoint unit, string file, byte[] data, Dictionary<string, string> options, Action<int> progress)
        {
            byte[] packet = Request(WRQ, file, options);
            EndPoint to = unit;
            if (!Exchange(ref to, packet))
                return false;
            if (Opcode() != OACK && !(Opcode() == ACK && Block() == 0))
                return Fail();
            int blocks = data.Length / BlockSize + 1;
            for (int block = 1; block <= blocks; ++block)
            {
                int offset = (block - 1) * BlockSize;
                int size = Math.Min(BlockSize, data.Length - offset);
                packet = new byte[4 + size];
                packet[1] = (byte)DATA;
                packet[2] = (byte)(block >> 8);
                packet[3] = (byte)block;
                Array.Copy(data, offset, packet, 4, size);
                do
                {
                    if (!Exchange(ref to, packet))
                        return false;
                    if (Opcode() != ACK)
                        return Fail();
                } while (Block() != (ushort)block);
                if (progress != null)
                    progress(block * 100 / blocks);
            }
            return true;
        }

        /////////////////////////////////////////////////
        // Private methods.                            //
        /////////////////////////////////////////////////

        private ushort Opcode()
        {
            return (ushort)((buffer[0] << 8) | buffer[1]);
        }

        private ushort Block()
        {
            return (ushort)((buffer[2] << 8) | buffer[3]);
        }

        private void Send(EndPoint to, byte[] packet)
        {
            socket.SendTo(packet, to);
        }

        /// <summary>
        /// An answer that is no answer to the request, or none at all: ErrorCode -1.
        /// </summary>
        private bool Fail()
        {
            errorCode = -1;
            return false;
        }

        /// <summary>
        /// Sends packet and waits for the answer, sending again up to Retries times. The first
        /// answer fixes the unit's port (its transfer ID) in to. False on ERROR or no answer.
        /// </summary>
        private bool Exchange(ref EndPoint to, byte[] packet)
        {
            for (int i = 0; i < Retries; ++i)
            {
                Send(to, packet);
                DateTime end = DateTime.Now.AddMilliseconds(TimeoutMs);
                while (DateTime.Now < end)
                {
                    if (!socket.Poll(50000, SelectMode.SelectRead) || GetAnyData() < 4)
                        continue;
                    IPEndPoint from = (IPEndPoint)remoteEP;
                    if (!from.Address.Equals(((IPEndPoint)to).Address))
                        continue;
                    to = from;
                    if (Opcode() == ERROR)
                    {
                        errorCode = Block();
                        return false;
                    }
                    errorCode = 0;
                    return true;
                }
            }
            return Fail();
        }

        private static byte[] Ack(ushort block)
        {
            return new byte[] { 0, (byte)ACK, (byte)(block >> 8), (byte)block };
        }

        private static byte[] Request(ushort opcode, string file, Dictionary<string, string> options)
        {
            StringBuilder sb = new StringBuilder();
            sb.Append(file).Append('\0').Append("octet").Append('\0');
            if (options != null)
            {
                foreach (KeyValuePair<string, string> option in options)
                    sb.Append(option.Key).Append('\0').Append(option.Value).Append('\0');
            }
            byte[] text = Encoding.ASCII.GetBytes(sb.ToString());
            byte[] packet = new byte[2 + text.Length];
            packet[1] = (byte)opcode;
            Array.Copy(text, 0, packet, 2, text.Length);
            return packet;
        }
    }
}
