// STAND-IN: plays phone system units on the lab network for the wizard to find and upgrade. It is
// not a unit: it answers the wizard's requests (who-is, host query, validate, backup, image transfer)
// for every unit of a plain text file, and prints a line for each request it answers.
// Usage (inside the units' namespace): stubs/lab units mono UnitStandIn.exe units.txt
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;

namespace UnitStandIn
{
    class Module
    {
        public string Type, Class, Mac, Version;
    }

    class Unit
    {
        public IPAddress Address;
        public string Mac, Type, Version, Name, Password, Mode, Licence, Scn;
        public long FreeMemory;
        public bool DefaultConfig, NoBootp;
        public List<Module> Modules = new List<Module>();
        public Dictionary<string, byte[]> Images = new Dictionary<string, byte[]>(StringComparer.OrdinalIgnoreCase);
        public volatile bool Rebooting;

        public string WhoIs()
        {
            StringBuilder sb = new StringBuilder();
            sb.AppendFormat("mac=\"{0}\" type=\"{1}\" class=\"CPU\" icon=\"0\" ver=\"{2}\" name=\"{3}\" mode=\"{4}\" defcfg=\"{5}\" lic=\"{6}\"",
                Mac, Type, Version, Name, Mode, DefaultConfig ? 1 : 0, Licence);
            if (Scn.Length > 0)
                sb.AppendFormat(" scn=\"{0}\"", Scn);
            sb.Append("\r\n");
            int icon = 1;
            foreach (Module m in Modules)
                sb.AppendFormat("mac=\"{0}\" type=\"{1}\" class=\"{2}\" icon=\"{3}\" ver=\"{4}\" name=\"{1}\"\r\n", m.Mac, m.Type, m.Class, icon++, m.Version);
            return sb.ToString();
        }
    }

    static class Program
    {
        const ushort RRQ = 1, WRQ = 2, DATA = 3, ACK = 4, ERROR = 5, OACK = 6;
        static readonly List<Unit> units = new List<Unit>();
        static readonly Dictionary<string, Action<byte[]>> bootpWaiters = new Dictionary<string, Action<byte[]>>();
        static Socket bootpSocket;
        /// <summary>Seconds a unit keeps quiet while it restarts.</summary>
        static int rebootSeconds = 3;

        static int Main(string[] args)
        {
            if (args.Length < 1)
            {
                Console.Error.WriteLine("usage: UnitStandIn.exe UNITS-FILE [REBOOT-SECONDS]");
                return 2;
            }
            if (args.Length > 1)
                rebootSeconds = int.Parse(args[1]);
            Load(args[0]);
            // Broadcasts, to all and to each units' subnet, reach the sockets bound to those
            // addresses; a request to an address no unit has goes unanswered.
            foreach (IPAddress broadcast in units.Select(u => new IPAddress(u.Address.GetAddressBytes().Take(3).Concat(new byte[] { 255 }).ToArray()))
                .Concat(new[] { IPAddress.Broadcast }).Distinct())
            {
                Socket all = Udp(new IPEndPoint(broadcast, 69));
                new Thread(() => Serve(all, null)) { IsBackground = true }.Start();
            }
            foreach (Unit unit in units)
            {
                Socket so = Udp(new IPEndPoint(unit.Address, 69));
                Unit u = unit;
                new Thread(() => Serve(so, u)) { IsBackground = true }.Start();
                TcpListener listener = new TcpListener(unit.Address, 69);
                // Host queries the stand-in closed leave the port in TIME_WAIT for a while.
                listener.Server.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.ReuseAddress, true);
                listener.Start();
                new Thread(() => ServeTcp(listener, u)) { IsBackground = true }.Start();
            }
            bootpSocket = Udp(new IPEndPoint(IPAddress.Any, 68));
            new Thread(BootpReplies) { IsBackground = true }.Start();
            Log("stand-in ready: {0} unit(s): {1}", units.Count, string.Join(", ", units.Select(u => u.Address + " " + u.Name)));
            Thread.Sleep(Timeout.Infinite);
            return 0;
        }

        static void Log(string format, params object[] args)
        {
            Console.WriteLine(DateTime.Now.ToString("HH:mm:ss ") + string.Format(format, args));
        }

        static void Load(string file)
        {
            foreach (string line in File.ReadAllLines(file))
            {
                string[] f = line.Split('|');
                if (f[0] == "unit")
                    units.Add(new Unit
                    {
                        Address = IPAddress.Parse(f[1]), Mac = f[2], Type = f[3], Version = f[4], Name = f[5], Password = f[6],
                        Mode = f[7], Licence = f[8], FreeMemory = long.Parse(f[9]), Scn = f[10], DefaultConfig = f[11] == "1",
                        NoBootp = f.Length > 12 && f[12] == "nobootp"
                    });
                else if (f[0] == "module")
                    units.Last().Modules.Add(new Module { Type = f[1], Class = f[2], Mac = f[3], Version = f[4] });
            }
        }

        static Socket Udp(IPEndPoint local)
        {
            Socket so = new Socket(AddressFamily.InterNetwork, SocketType.Dgram, ProtocolType.Udp);
            so.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.ReuseAddress, true);
            so.EnableBroadcast = true;
            so.Bind(local);
            return so;
        }

        /// <summary>
        /// Requests to port 69: on a broadcast socket only a who-is, answered by every unit; on a
        /// unit's own socket every request, answered by that unit.
        /// </summary>
        static void Serve(Socket so, Unit unit)
        {
            byte[] buf = new byte[2048];
            while (true)
            {
                EndPoint from = new IPEndPoint(IPAddress.Any, 0);
                int n = so.ReceiveFrom(buf, ref from);
                if (n < 4 || (buf[1] != RRQ && buf[1] != WRQ))
                    continue;
                string[] parts = Encoding.ASCII.GetString(buf, 2, n - 2).Split('\0');
                Dictionary<string, string> options = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
                for (int i = 2; i + 1 < parts.Length; i += 2)
                    options[parts[i]] = parts[i + 1];
                ushort op = buf[1];
                IPEndPoint client = (IPEndPoint)from;
                foreach (Unit u in unit == null ? units : new List<Unit> { unit })
                {
                    if (unit == null && parts[0] != "who_is")
                        break;
                    Unit target = u;
                    new Thread(() => Handle(target, op, parts[0], options, client)) { IsBackground = true }.Start();
                }
            }
        }

        static void Handle(Unit unit, ushort op, string file, Dictionary<string, string> options, IPEndPoint client)
        {
            if (unit.Rebooting)
                return;
            using (Socket so = Udp(new IPEndPoint(unit.Address, 0)))
            {
                so.ReceiveTimeout = 3000;
                try
                {
                    string pass;
                    options.TryGetValue("pass", out pass);
                    if (op == RRQ && file == "who_is")
                    {
                        Log("{0}: who-is from {1}", unit.Name, client);
                        Send(so, client, Packet(DATA, 1, Encoding.ASCII.GetBytes(unit.WhoIs())));
                    }
                    else if (pass != unit.Password)
                    {
                        Log("{0}: {1} {2} from {3}: wrong password", unit.Name, op == RRQ ? "read" : "write", file, client);
                        Send(so, client, Packet(ERROR, 2, Encoding.ASCII.GetBytes("Access violation\0")));
                    }
                    else if (op == RRQ && file == "validate")
                    {
                        Log("{0}: validate from {1}: good", unit.Name, client);
                        SendFile(so, client, Encoding.ASCII.GetBytes("OK"));
                    }
                    else if (op == RRQ && file == "backup")
                    {
                        Log("{0}: backup to {1}", unit.Name, client);
                        string config = "; system configuration of " + unit.Name + "\r\n" + string.Concat(Enumerable.Repeat(unit.WhoIs(), 8));
                        SendFile(so, client, Encoding.ASCII.GetBytes(config));
                    }
                    else if (op == WRQ)
                        Receive(so, unit, file, options, client);
                    else
                        Send(so, client, Packet(ERROR, 1, Encoding.ASCII.GetBytes("File not found\0")));
                }
                catch (SocketException ex)
                {
                    Log("{0}: {1} from {2} ended: {3}", unit.Name, file, client, ex.Message);
                }
            }
        }

        static byte[] Packet(ushort op, ushort block, byte[] data)
        {
            byte[] p = new byte[4 + data.Length];
            p[1] = (byte)op;
            p[2] = (byte)(block >> 8);
            p[3] = (byte)block;
            data.CopyTo(p, 4);
            return p;
        }

        static void Send(Socket so, EndPoint to, byte[] packet)
        {
            so.SendTo(packet, to);
        }

        /// <summary>Sends data in 512-byte DATA blocks, each waiting for its ACK.</summary>
        static void SendFile(Socket so, IPEndPoint client, byte[] data)
        {
            byte[] buf = new byte[2048];
            for (int block = 1; (block - 1) * 512 <= data.Length; ++block)
            {
                byte[] chunk = data.Skip((block - 1) * 512).Take(512).ToArray();
                for (int tries = 0; ; ++tries)
                {
                    Send(so, client, Packet(DATA, (ushort)block, chunk));
                    EndPoint from = new IPEndPoint(IPAddress.Any, 0);
                    int n = so.ReceiveFrom(buf, ref from);
                    if (n >= 4 && buf[1] == ACK && ((buf[2] << 8) | buf[3]) == (ushort)block)
                        break;
                }
            }
        }

        /// <summary>
        /// An image written to the unit: refused with ERROR 101 when larger than its free memory,
        /// else taken block by block; the unit then restarts.
        /// </summary>
        static void Receive(Socket so, Unit unit, string file, Dictionary<string, string> options, IPEndPoint client)
        {
            string tsize;
            options.TryGetValue("tsize", out tsize);
            Log("{0}: write {1} from {2} ({3})", unit.Name, file, client, string.Join(", ", options.Where(o => o.Key != "pass").Select(o => o.Key + "=" + o.Value)));
            if (tsize != null && long.Parse(tsize) > unit.FreeMemory)
            {
                Log("{0}: {1} bytes is more than the {2} free: refused", unit.Name, tsize, unit.FreeMemory);
                Send(so, client, Packet(ERROR, 101, Encoding.ASCII.GetBytes("Insufficient memory\0")));
                return;
            }
            // OACK: the opcode, then the options taken, with no block number.
            Send(so, client, new byte[] { 0, (byte)OACK }.Concat(Encoding.ASCII.GetBytes(tsize == null ? "" : "tsize\0" + tsize + "\0")).ToArray());
            MemoryStream image = new MemoryStream();
            byte[] buf = new byte[2048];
            ushort expected = 1;
            while (true)
            {
                EndPoint from = new IPEndPoint(IPAddress.Any, 0);
                int n = so.ReceiveFrom(buf, ref from);
                if (n < 4 || buf[1] != DATA)
                    continue;
                ushort block = (ushort)((buf[2] << 8) | buf[3]);
                if (block == expected)
                {
                    image.Write(buf, 4, n - 4);
                    ++expected;
                }
                Send(so, client, Packet(ACK, block, new byte[0]));
                if (block == expected - 1 && n - 4 < 512)
                    break;
            }
            unit.Images[file] = image.ToArray();
            Log("{0}: received {1}, {2} bytes; restarting", unit.Name, file, image.Length);
            IPAddress wizard = client.Address;
            new Thread(() => Restart(unit, wizard)) { IsBackground = true }.Start();
        }

        /// <summary>
        /// Keeps quiet a while, then asks BOOTP for the unit and each module, boots the file named
        /// in each reply when it holds it, and asks the wizard the time.
        /// </summary>
        static void Restart(Unit unit, IPAddress wizard)
        {
            unit.Rebooting = true;
            Thread.Sleep(rebootSeconds * 1000);
            if (!unit.NoBootp)
            {
                Boot(unit, unit.Mac, wizard, v => unit.Version = v);
                foreach (Module m in unit.Modules)
                    Boot(unit, m.Mac, wizard, v => m.Version = v);
            }
            unit.Rebooting = false;
            Log("{0}: up, version {1}", unit.Name, unit.Version);
            AskTime(unit, wizard);
        }

        static void Boot(Unit unit, string mac, IPAddress wizard, Action<string> setVersion)
        {
            byte[] request = new byte[300];
            request[0] = 1;
            request[1] = 1;
            request[2] = 6;
            for (int i = 0; i < 6; ++i)
                request[28 + i] = Convert.ToByte(mac.Substring(i * 2, 2), 16);
            byte[] reply = null;
            AutoResetEvent got = new AutoResetEvent(false);
            lock (bootpWaiters)
                bootpWaiters[mac.ToLowerInvariant()] = r => { reply = r; got.Set(); };
            // RFC 951 has a client that knows no server broadcast its request; this stub always
            // sends it straight to the wizard that wrote the image.
            bootpSocket.SendTo(request, new IPEndPoint(wizard, 67));
            Log("{0}: BOOTP request for {1} sent to {2}", unit.Name, mac, wizard);
            bool answered = got.WaitOne(3000);
            lock (bootpWaiters)
                bootpWaiters.Remove(mac.ToLowerInvariant());
            if (!answered)
            {
                Log("{0}: no BOOTP reply for {1}", unit.Name, mac);
                return;
            }
            int end = Array.IndexOf(reply, (byte)0, 108);
            string name = Encoding.ASCII.GetString(reply, 108, (end < 0 ? reply.Length : end) - 108);
            if (name.StartsWith("*") && name.Length > 13)
                name = name.Substring(13);
            Log("{0}: BOOTP reply for {1}: address {2}, file \"{3}\"", unit.Name, mac, new IPAddress(reply.Skip(16).Take(4).ToArray()), name);
            byte[] image;
            if (unit.Images.TryGetValue(name, out image) && image.Length >= 20 && Encoding.ASCII.GetString(image, 0, 4) == "&HDR")
            {
                string version = string.Format("{0}.{1} ({2})", BigEndian(image, 8), BigEndian(image, 12), BigEndian(image, 16));
                setVersion(version);
                Log("{0}: {1} boots {2}, version {3}", unit.Name, mac, name, version);
            }
        }

        static int BigEndian(byte[] b, int offset)
        {
            return (b[offset] << 24) | (b[offset + 1] << 16) | (b[offset + 2] << 8) | b[offset + 3];
        }

        static void BootpReplies()
        {
            byte[] buf = new byte[1600];
            while (true)
            {
                EndPoint from = new IPEndPoint(IPAddress.Any, 0);
                int n = bootpSocket.ReceiveFrom(buf, ref from);
                if (n < 34 || buf[0] != 2)
                    continue;
                // Replies are paired with their waiting request by hardware address only; the
                // transaction id, which RFC 951 uses for that pairing, is left zero in every
                // request here.
                string mac = string.Concat(buf.Skip(28).Take(6).Select(b => b.ToString("x2")));
                Action<byte[]> waiter;
                lock (bootpWaiters)
                    bootpWaiters.TryGetValue(mac, out waiter);
                if (waiter != null)
                    waiter(buf.Take(n).ToArray());
            }
        }

        /// <summary>RFC 868 time from the wizard's UDP port 37.</summary>
        static void AskTime(Unit unit, IPAddress wizard)
        {
            using (Socket so = Udp(new IPEndPoint(unit.Address, 0)))
            {
                so.ReceiveTimeout = 3000;
                // RFC 868 over UDP has the client send an empty datagram; this stub sends four
                // zero bytes instead.
                so.SendTo(new byte[4], new IPEndPoint(wizard, 37));
                byte[] buf = new byte[64];
                EndPoint from = new IPEndPoint(IPAddress.Any, 0);
                try
                {
                    int n = so.ReceiveFrom(buf, ref from);
                    uint seconds = (uint)BigEndian(buf, 0);
                    Log("{0}: time from {1}: {2} bytes, {3:u}", unit.Name, from, n, new DateTime(1900, 1, 1, 0, 0, 0, DateTimeKind.Utc).AddSeconds(seconds));
                }
                catch (SocketException)
                {
                    Log("{0}: no time answer from {1}", unit.Name, wizard);
                }
            }
        }

        /// <summary>Who-is over TCP: "who_is", or "who_is ADDRESS" for the unit at ADDRESS.</summary>
        static void ServeTcp(TcpListener listener, Unit unit)
        {
            while (true)
            {
                TcpClient client = listener.AcceptTcpClient();
                try
                {
                    using (client)
                    {
                        NetworkStream stream = client.GetStream();
                        string request = new StreamReader(stream, Encoding.ASCII).ReadLine() ?? "";
                        string[] words = request.Split(' ');
                        Unit target = words.Length > 1 ? units.FirstOrDefault(u => u.Address.ToString() == words[1]) : unit;
                        if (words[0] != "who_is" || target == null || target.Rebooting)
                            continue;
                        Log("{0}: host query from {1}", target.Name, client.Client.RemoteEndPoint);
                        byte[] text = Encoding.ASCII.GetBytes(target.WhoIs());
                        stream.Write(text, 0, text.Length);
                    }
                }
                catch (IOException)
                {
                }
            }
        }
    }
}
