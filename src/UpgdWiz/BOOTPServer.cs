using System;
using System.Globalization;
using System.Text;
using System.Net;
using System.Net.Sockets;
using System.ComponentModel;
using System.Collections.Generic;
using System.Diagnostics;
using System.Threading;
using UpgdWiz.Properties;

namespace UpgdWiz
{
    /// <summary>
    /// This is the Server class for BOOTP, it listens out for BOOTP requests.
    /// 
    /// Support is provided for multiple LANs.
    /// </summary>
    public class BOOTPServer : IDisposable
    {
        /////////////////////////////////////////////////
        // Private Constant Data.                      //
        /////////////////////////////////////////////////

        private const int BOOTPPort = 67;

        /////////////////////////////////////////////////
        // Private Data.                               //
        /////////////////////////////////////////////////

        private List<Socket> listSockets;
        private List<ProgressChangedEventHandler> listHandlers;
        private List<WISystems> listUpgradingSystems;

        /// <summary>
        /// One receive buffer shared by every LAN socket. The reply is built in place over the
        /// request that was just received.
        /// </summary>
        private byte[] bytes;
        private EndPoint remoteEP;
        private BackgroundWorker bpWorkerThread;

        /// <summary>
        /// The single process-wide instance. It is cleared again when the worker completes.
        /// </summary>
        private static BOOTPServer server;
        private bool disposed = false;

        private DummyManagedCfgSystem m_dummySystem;
        /////////////////////////////////////////////////
        // Public Data.                                //
        /////////////////////////////////////////////////

        ///<summary> Returns the instance of the server </summary>
        public static BOOTPServer Server
        {
            get { return server; }
        }

        ///<summary> Returns the number of BOOTP connections.         </summary>
        ///<remarks> All BOOTP connections are listening on port 67. </remarks>
        public static int ActiveConnections
        {
            // Reports 0 when no server exists.
            get { if (server != null && server.listSockets != null) return server.listSockets.Count; else return 0; }
        }

        /////////////////////////////////////////////////
        // Public methods.                             //
        /////////////////////////////////////////////////

        ///<summary> Terminates the BOOTP server. </summary>
        public static bool TerminateBOOTPServer()
        {
            // This only requests cancellation. The loop sees it within one pass, and
            // RunWorkerCompleted then disposes the server and clears it. True means the stop was
            // requested, not that it has finished.
            if (server != null && server.bpWorkerThread != null)
            {
                server.bpWorkerThread.CancelAsync();
                return true;
            }

            return false;
        }

        ///<summary> Initialises the BOOTP server. </summary>
        public static bool InitialiseBOOTPServer(DummyManagedCfgSystem aDummy)
        {
            // Only the first call creates a server, and later calls return false while one exists.
            // The result is true only when a worker thread was actually started.
            if (server == null)
            {
                server = new BOOTPServer(aDummy);

                //Start the thread if connections were available
                try
                {
                    if (server.bpWorkerThread != null)
                    {
                        // RunWorkerAsync throws if the worker is already busy. That exception is
                        // swallowed and false is returned.
                        server.bpWorkerThread.RunWorkerAsync();
                        return true;
                    }
                    // No LAN socket could be made: no server is kept, so a later call tries again.
                    server = null;
                }
                catch { }
            }

            return false;
        }

        /////////////////////////////////////////////////
        // Disposal.                                   //
        /////////////////////////////////////////////////

        ///<summary> Dispose of the BOOTP server. </summary>
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        ///<summary> Add the upgrading PBX's to the list so the server can process them accordingly. </summary>
        public void AddUpgradingSystemToList(WISystems pbx)
        {
            // The worker thread reads and removes from the same list, so each use takes its lock.
            lock (listUpgradingSystems)
                listUpgradingSystems.Add(pbx);
        }

        /// <summary>
        /// Returns true once the worker has answered pbx and removed it from the list. Returns
        /// false on timeout (pbx.CFG.Timeout, in milliseconds) or on cancellation. With a null bw
        /// it cannot be cancelled.
        /// </summary>
        public bool WaitForBOOTPRequest(BackgroundWorker bw, WISystems pbx)
        {
            DateTime st = DateTime.Now;
            DateTime lastreport = DateTime.Now;
            while (bw == null || bw.CancellationPending == false)
            {
                lock (listUpgradingSystems)
                    if (listUpgradingSystems.Contains(pbx) == false)
                        return true;

                TimeSpan tsTaken = DateTime.Now.Subtract(st);
                if (tsTaken.TotalMilliseconds > pbx.CFG.Timeout)
                {
                    UpgradeWiz.TraceEvent(TraceEventType.Information, (int)TraceEvents.BOOTP, "TFTP: Timed out waiting for a BOOTP request from {0}.", pbx.EndPoint.ToString());
                    break;
                }

                //Report progress every second or so.
                TimeSpan tsLat = DateTime.Now.Subtract(lastreport);
                if (tsLat.TotalMilliseconds > 1000)
                {
                    lastreport = DateTime.Now;

                    if (bw != null)
                        bw.ReportProgress(Convert.ToInt32(((tsTaken.TotalMilliseconds) * 100) / pbx.CFG.Timeout), pbx);
                }

                // Polls every 10 ms, so the worker's removal of pbx is noticed quickly.
                Thread.Sleep(10);
            }

            return false;
        }

        /////////////////////////////////////////////////
        // Callback handling functions.                //
        /////////////////////////////////////////////////

        ///<summary> This eventhandler will be called when the Progress Changed is called. </summary>
        /// 
        ///<param name="eh">Event handler.</param>
        public void AddProgressChangedEventHandler(ProgressChangedEventHandler eh)
        {
            // A handler is added only once. Nothing is kept if no sockets were available, because
            // the list was never created.
            if (eh != null && listHandlers != null)
            {
                if (listHandlers.Contains(eh) == false)
                    listHandlers.Add(eh);
            }
        }

        public void RemoveProgressChangedEventHandler(ProgressChangedEventHandler eh)
        {
            if (eh != null)
            {
                // Removing a handler that was never added does nothing.
                listHandlers.Remove(eh);
            }
        }

        /////////////////////////////////////////////////
        // Private methods.                            //
        /////////////////////////////////////////////////

        /// <summary>
        /// Initialises the BOOTP Server
        /// </summary>
        /// 
        /// <param name="aDummy"> The dummy node to use to send messages to the privileged node to get lease information. </param>
        /// 
        private BOOTPServer(DummyManagedCfgSystem aDummy)
        {
            // This is the dummy up node, which is used as a 'transport' for messages that the privileged node needs to answer the BOOTP request. (IPAdr, MAC Adr, RequestName)
            m_dummySystem = aDummy;

            // We have to create a socket for all our LANs that we would like to listen on.
            //
            // The Socket created is bound to the ipendpoint, and is also slated to be placed in the listener mode.
            listSockets = TFTPClient.CreateSocketsForAllLANS(BOOTPPort, true, true, false);

            //Check if there are any Connections available.
            if (listSockets.Count > 0)
            {
                //Create the different objects required for BOOTP communication.
                bytes = new byte[1600];
                // Placeholder that is overwritten by each ReceiveFrom with the sender's address.
                remoteEP = new IPEndPoint(IPAddress.Any, 0);

                //Initialise Background Worker thread.
                bpWorkerThread = new BackgroundWorker();
                bpWorkerThread.DoWork += new DoWorkEventHandler(bpWorkerThread_DoWork);
                bpWorkerThread.ProgressChanged += new ProgressChangedEventHandler(bpWorkerThread_ProgressChanged);
                bpWorkerThread.RunWorkerCompleted += new RunWorkerCompletedEventHandler(bpWorkerThread_RunWorkerCompleted);

                // ReportProgress throws unless WorkerReportsProgress is true, and CancelAsync
                // throws unless WorkerSupportsCancellation is true.
                bpWorkerThread.WorkerReportsProgress = true;
                bpWorkerThread.WorkerSupportsCancellation = true;

                //Create Event handler list.
                listHandlers = new List<ProgressChangedEventHandler>();

                //Create Upgrading systems list.
                listUpgradingSystems = new List<WISystems>();
            }
            else
            {
                if (server != null)
                {
                    server.Dispose();
                    server = null;
                }
            }
        }

        ///<summary> Dispose of the BOOTP server. </summary>
        ///<param name="disposing"> This should be true to dispose of all the objects. </param>
        private void Dispose(bool disposing)
        {
            // A second call does nothing. A finalizer call (disposing false) leaves managed
            // objects alone.
            if (!this.disposed)
            {
                if (disposing)
                {
                    if (listSockets.Count > 0)
                    {
                        foreach (Socket so in listSockets)
                        {
                            so.Close();
                        }
                        listSockets.Clear();
                    }

                    listHandlers.Clear();
                    listUpgradingSystems.Clear();
                    bpWorkerThread.Dispose();

                    listSockets = null;
                    listHandlers = null;
                    bytes = null;
                    remoteEP = null;
                    bpWorkerThread = null;
                }
            }
            disposed = true;
        }

        ///<summary> Releases the BOOTP server. </summary>
        ///<remarks> The destructor is implicitly implemented by the Finalize method. </remarks>
        ~BOOTPServer()
        {
            Dispose(false);
        }

        /// <summary>
        /// This handles the ProgressChanged of the background worker thread.
        /// </summary>
        private void bpWorkerThread_ProgressChanged(object sender, ProgressChangedEventArgs e)
        {
            // BackgroundWorker raises ProgressChanged on the context that called RunWorkerAsync,
            // so the handlers run there rather than on the worker thread.
            if (listHandlers.Count > 0)
            {
                foreach (ProgressChangedEventHandler handler in listHandlers)
                {
                    handler(sender, e);
                }
            }
        }

        /// <summary>
        /// Upgrade PBX's are stored in this list, the Background agent that actually listens 
        /// for bootp requests uses this list to process them accordingly.
        /// </summary>
        private void bpWorkerThread_DoWork(object sender, DoWorkEventArgs e)
        {
            // The worker thread takes the application's UI culture so that resource strings in
            // progress messages match the UI.
            Thread.CurrentThread.CurrentUICulture = UpgradeWiz.CultureToUse;
            BackgroundWorker worker = (BackgroundWorker)sender;

            UpgradeWiz.TraceEvent(TraceEventType.Information, (int)TraceEvents.BOOTP, "BOOTP: Server has started.");
            if (listSockets.Count > 0)
            {
                while (!worker.CancellationPending)
                {
                    //Process each LAN
                    foreach (Socket so in listSockets)
                    {
                        // Polling Available instead of blocking in ReceiveFrom keeps one quiet LAN
                        // from stalling the others. Each socket is checked once per 100 ms pass.
                        if (so.Available > 0)
                        {
                            try
                            {
                                // A datagram longer than the 1600-byte buffer makes ReceiveFrom
                                // throw. That error is logged below, and the loop carries on.
                                int count = so.ReceiveFrom(bytes, ref remoteEP);
                                if (UpgradeWiz.ShouldTrace(TraceEventType.Verbose))
                                    UpgradeWiz.TraceEvent(TraceEventType.Verbose, (int)TraceEvents.BOOTP, "BOOTP: Received {0} bytes from {1} - data:\n{2}", count, remoteEP.ToString(), UpgradeWiz.DumpBuffer(bytes, count));

                                //Check size, port number, request code, HTYPE (ethernet) and HLEN (hardware address length 6)
                                if (count > 40 && ((IPEndPoint)remoteEP).Port == 68 && bytes[0] == 1 && bytes[1] == 1 && bytes[2] == 6)
                                {
                                    ///////////////////////////////////////
                                    // Process the BOOTP request.        //
                                    ///////////////////////////////////////

                                    //Get the MAC Address.
                                    StringBuilder sb = new StringBuilder();
                                    // The hardware address starts at offset 28, and only its first
                                    // six bytes are used. They give 12 lowercase hex digits, e.g.
                                    // 00 1A 2B 3C 4D 5E becomes "001a2b3c4d5e".
                                    for (int i = 28; i < 34; ++i)
                                    {
                                        sb.Append(String.Format(CultureInfo.CurrentCulture, "{0:x2}", bytes[i]));
                                    }
                                    string mac = sb.ToString();

                                    //Check if we have received a BOOTP Request from a system that is requesting an upgrade.
                                    WISystems aWiSystem = null;

                                    // The MAC comparison ignores case, and the first matching
                                    // system is used.
                                    lock (listUpgradingSystems)
                                    for (int x = 0; x < listUpgradingSystems.Count; x++)
                                    {
                                        if (string.Equals(listUpgradingSystems[x].MAC, mac, StringComparison.CurrentCultureIgnoreCase))
                                        {
                                            aWiSystem = listUpgradingSystems[x];
                                            UpgradeWiz.TraceEvent(TraceEventType.Information, (int)TraceEvents.BOOTP, "BOOTP: Request from system \"{0}\" which is being upgraded", aWiSystem.Name);
                                            break;
                                        }
                                    }

                                    // Search in the PBX for the BOOTP ManagedCfgBootP. 
                                    // This will have been downloaded from the node during the upgrade process, and
                                    // as a consequence will have the correct name and IP address.
                                    ManagedCfgBootP bp = ManagedCfgSystem.GetBootPByMac(mac);

                                    // A profile is created only for systems in the upgrade list.
                                    // An unknown MAC with no stored profile gets no reply.
                                    if (bp == null && aWiSystem != null)
                                    {
                                        // We have not found the required DHCP profile, which indicates that the node is running Embedded Linux. 
                                        // Create our own version of BOOTP profile that the server to use for the DHCP lease.

                                        bp = new ManagedCfgBootP(m_dummySystem);

                                        bp.Mac = aWiSystem.MAC;
                                        bp.IpAddr = aWiSystem.EndPoint.Address.ToString();
                                        bp.Filename = aWiSystem.CFG.Filename;
                                        bp.Enabled = true;
                                        bp.IntTimeOffset = 0;
                                        bp.SystemName = aWiSystem.Name;

                                        // Add our profile to the ManagedCfgSystem, which allows it to be downloaded by FTP later.
                                        ManagedCfgSystem.AddBootP(bp);
                                    }

                                    // IP Addrs must be correctly entered in the management interface, and the
                                    // dhcp lease must be ENABLED before this server will respond. Otherwise wizard
                                    // will fail. As this is the most common cause of problems during a LAN upgrade.
                                    IPAddress ipAddr;
                                    // A reply is sent only when a profile exists, is enabled and
                                    // holds a parsable address.
                                    if (bp != null && bp.Enabled && IPAddress.TryParse(bp.IpAddr, out ipAddr))
                                    {
                                        UpgradeWiz.TraceEvent(TraceEventType.Information, (int)TraceEvents.BOOTP, "BOOTP: Received request for {0} from {1}", mac, remoteEP.ToString());
                                        worker.ReportProgress(0, string.Format(CultureInfo.CurrentCulture, Resources.sReceivedBOOTPRequest, mac + ", " + remoteEP.ToString()));

                                        // Only the first four address bytes are copied, so an IPv4
                                        // address is expected. They go to offset 16, the address
                                        // the client adopts from a BOOTP reply.
                                        byte[] ipBytes = ipAddr.GetAddressBytes();

                                        //Change the op code to a response
                                        bytes[0] = 2;

                                        // Write the IP Address to the Client IP
                                        bytes[16] = ipBytes[0];
                                        bytes[17] = ipBytes[1];
                                        bytes[18] = ipBytes[2];
                                        bytes[19] = ipBytes[3];

                                        // The boot file name is written into the file field
                                        // starting at offset 108. The field is not cleared first,
                                        // so bytes past the written name keep what the request
                                        // held.
                                        int lindex = bp.Filename.LastIndexOf('\\');
                                        if (lindex != -1)
                                        {
                                            // This is a file WITH a subdirectory, which is required for Linux. We don't know what the source directory is.
                                            // We use the MAC address to identify the correct sub directory.
                                            bytes[108] = (byte)'*';

                                            // The MAC string always has exactly 12 characters, so
                                            // this writes offsets 109 to 120.
                                            for (int i = 0; i < 12; i++)
                                                bytes[109 + i] = (byte)mac[i];

                                            for (int i = lindex + 1; i < bp.Filename.Length; i++)
                                                bytes[121 + i - lindex - 1] = (byte)bp.Filename[i];
                                        }
                                        else
                                        {
                                            // This is a header without a subdirectory required by the header files.
                                            for (int i = 0; i < bp.Filename.Length; i++)
                                                bytes[108 + i] = (byte)bp.Filename[i];
                                        }

                                        //Send response
                                        IPEndPoint newEP = new IPEndPoint(IPAddress.Broadcast, 68);
                                        // The reply is broadcast to port 68 because the client has
                                        // no address yet. It has the same length as the request.
                                        so.SendTo(bytes, count, SocketFlags.None, newEP);

                                        // Removing the system stops repeat replies and also
                                        // releases WaitForBOOTPRequest, which then returns true.
                                        if (aWiSystem != null)
                                        {
                                            // We should remove them from the list straight after we have sent a response as we don't
                                            // want to send lots of BOOTP replies.
                                            lock (listUpgradingSystems)
                                                listUpgradingSystems.Remove(aWiSystem);
                                        }

                                        if (UpgradeWiz.ShouldTrace(TraceEventType.Verbose))
                                            UpgradeWiz.TraceEvent(TraceEventType.Verbose, (int)TraceEvents.BOOTP, "BOOTP: Transmitted {0} bytes to {1} - data:\n{2}", count, newEP.ToString(), UpgradeWiz.DumpBuffer(bytes, count));

                                        UpgradeWiz.TraceEvent(TraceEventType.Information, (int)TraceEvents.BOOTP, "BOOTP: Sending BOOTP response to {0}", mac);
                                        worker.ReportProgress(0, string.Format(CultureInfo.CurrentCulture, Resources.sSendingBOOTPResponse, mac + ", " + remoteEP.ToString()));
                                    }
                                    else
                                    {
                                        //Not our file
                                        UpgradeWiz.TraceEvent(TraceEventType.Information, (int)TraceEvents.BOOTP, "BOOTP: Received BOOTP request for {0} FROM {1}, unable to process", mac, remoteEP.ToString());
                                        worker.ReportProgress(0, string.Format(CultureInfo.CurrentCulture, Resources.sReceivedBOOTPRequestUnableToProcess, mac + ", " + remoteEP.ToString()));
                                    }
                                }
                            }
                            catch (Exception exp)
                            {
                                // An error on one request is only logged, so the server keeps
                                // listening on every LAN.
                                UpgradeWiz.TraceEvent(TraceEventType.Error, (int)TraceEvents.BOOTP, "BOOTP: " + exp.Message);
                            }
                        }
                    }

                    //Sleep thread for 100 milliseconds.
                    Thread.Sleep(100);
                }
            }
        }

        /// <summary>
        /// Triggered when the Background thread has finished.
        /// </summary>
        /// 
        /// <param name="sender">Background worker.</param>
        /// <param name="e">Event arguments.</param>
        private void bpWorkerThread_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            // Clearing the static instance lets InitialiseBOOTPServer create a fresh server later.
            if (server != null) 
            {
                server.Dispose();
                server = null;
            }
            UpgradeWiz.TraceEvent(TraceEventType.Information, (int)TraceEvents.BOOTP, "BOOTP: Server has terminated.");
        }
    }
}
