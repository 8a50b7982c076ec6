/*
 * Runs a time service on port 37 for the LAN. TFTPClient.CreateSocketsForAllLANS supplies the
 * sockets, and a background worker polls them. Each request gets back the seconds since 1900
 * followed by a breakdown of the server's local date and time. One static instance is kept:
 * InitialiseTimeServer creates and starts it, and TerminateTimeServer asks the worker to stop. The
 * worker's completion handler then disposes the instance and clears it, so the server can be
 * started again later.
 */
using System;
using System.Windows;
using System.Windows.Forms;
using System.Threading;
using System.Net;
using System.Net.Sockets;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;

namespace UpgdWiz
{
    public class TimeServer : IDisposable
    {
        #region " Private data "

        /// <summary>
        /// Port passed to every socket the constructor asks for.
        /// </summary>
        const int timePort = 37;

        List<Socket> listSockets = null;
        /// <summary>
        /// 1024-byte buffer shared by receive and reply: each request is read into it, then its
        /// first 20 bytes are overwritten with the answer, so only the worker thread uses it.
        /// </summary>
        byte[] bytes = null;
        /// <summary>
        /// Passed by ref to ReceiveFrom, which fills in the sender; the reply goes back to that
        /// same endpoint.
        /// </summary>
        EndPoint remoteEP = null;
        BackgroundWorker tsWorkerThread = null;

        /// <summary>
        /// The one running instance; null before start, after a failed start and after the worker
        /// finishes.
        /// </summary>
        private static TimeServer server = null;
        private bool disposed = false;
        
        #endregion


        #region " Public methods "
        
        public static TimeServer Server
        {
            get { return server; }
        }

        /// <summary>
        /// Counts sockets held by the running server, not clients; 0 when no server exists or it
        /// has been disposed.
        /// </summary>
        public static int ActiveConnections
        {
            get {
                if (server != null && server.listSockets != null)
                    return server.listSockets.Count;
                else
                    return 0;
            }
        }
        
        /// <summary>
        /// Only requests cancellation and returns true if a worker existed; the loop sees the
        /// request on its next pass, and the completion handler does the cleanup.
        /// </summary>
        public static bool TerminateTimeServer()
        {
            if (server != null && server.tsWorkerThread != null) {
                server.tsWorkerThread.CancelAsync();
                return true;
            }
            else
                return false;
        }
        
        /// <summary>
        /// Returns false when a server already exists or no socket could be made, so a second call
        /// while running starts nothing.
        /// </summary>
        public static bool InitialiseTimeServer()
        {
            if (server == null) {
                server = new TimeServer();
                if (server.tsWorkerThread != null) {
                    server.tsWorkerThread.RunWorkerAsync();
                    return true ;
                }
                // No LAN socket could be made: no server is kept, so a later call tries again.
                server = null;
            }
            return false;
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        #endregion


        #region " Constructors/Destructors "
        
        /// <summary>
        /// A worker is made only when at least one socket exists; InitialiseTimeServer takes a null
        /// worker as failure.
        /// </summary>
        private TimeServer()
        {
            listSockets = TFTPClient.CreateSocketsForAllLANS(timePort, true, true, false);
            if (listSockets.Count > 0) {
                bytes = new byte[1024];
                remoteEP = new IPEndPoint(IPAddress.Any, 0);
                tsWorkerThread = new BackgroundWorker();
                tsWorkerThread.DoWork += new DoWorkEventHandler(tsWorkerThread_DoWork);
                tsWorkerThread.RunWorkerCompleted += new RunWorkerCompletedEventHandler(tsWorkerThread_RunWorkerCompleted);
                tsWorkerThread.WorkerSupportsCancellation = true;
            }
            else if (server != null) {
                server.Dispose();
                server = null;
            }
        }
        
        /// <summary>
        /// Managed objects are released only on the Dispose() path; the finalizer passes false and
        /// just marks the object disposed.
        /// </summary>
        private void Dispose(bool disposing)
        {
            if (!this.disposed) {
                if (disposing) {              
                    // Free other managed objects here...

                    if (listSockets.Count > 0) {
                        foreach (Socket socket in listSockets) {
                            socket.Close();
                        }
                        listSockets.Clear();
                    }

                    tsWorkerThread.Dispose();
                    listSockets = null;
                    bytes = null;
                    remoteEP = null;					
                    tsWorkerThread = null;
                }
            }
            this.disposed = true;
        }

        ~TimeServer()
        {
            Dispose(false);
        }

        #endregion


        #region " Private methods "

		/// <summary>
		/// Polls rather than blocks: Available is checked on each socket, so a quiet interface
		/// never stalls the others, and a failing request is logged without ending the loop.
		/// </summary>
		private void tsWorkerThread_DoWork(object sender, DoWorkEventArgs e)
		{
            // Applies the application's chosen culture to this worker thread.
            Thread.CurrentThread.CurrentUICulture = UpgradeWiz.CultureToUse;
            BackgroundWorker bwAsync = (BackgroundWorker)sender;

			UpgradeWiz.TraceEvent(TraceEventType.Information, LogCategory.TimeServer, "TIMESERVER: Server has started.");

            // We enter this do - while loop and if there is nothing to do then give the
            // processor a break for ~100mS.
            if (listSockets.Count > 0) {
                while (!bwAsync.CancellationPending) {
                    foreach (Socket socket in listSockets) {
                        if (socket.Available > 0) {
                            try {
                                int bytesReceived = socket.ReceiveFrom(bytes, ref remoteEP);
                                if (UpgradeWiz.ShouldTrace(TraceEventType.Verbose))
                                    UpgradeWiz.TraceEvent(TraceEventType.Verbose, LogCategory.TimeServer, "TIMESERVER: Received {0} bytes from {1} - data:\n{2}", bytesReceived, remoteEP.ToString(), UpgradeWiz.DumpBuffer(bytes, bytesReceived));
                                UpgradeWiz.TraceEvent(TraceEventType.Information, LogCategory.TimeServer, "TIMESERVER: Received request from {0}", remoteEP.ToString());

                                DateTime utcNow = DateTime.UtcNow;
                                DateTime serverNow = DateTime.Now;

                                long fileTime = utcNow.ToFileTimeUtc();
                                // fileTime counts 100 ns ticks since 1601; subtracting the
                                // constant leaves ticks since 1970, and dividing gives seconds.
                                // The next line adds the seconds from 1900 to 1970, giving the
                                // 32-bit count this port's time protocol uses.
                                uint secPast1900 = (uint)((fileTime - 116444736000000000L) / TimeSpan.TicksPerSecond);
                                secPast1900 += 2208988800u;

                                // Add time offset if this device is configured and enabled
                                ManagedCfgBootP bootP = ManagedCfgSystem.GetBootPByIPAddress(((IPEndPoint)remoteEP).Address.ToString());
                                if (bootP != null && bootP.Enabled) {
                                    // Per-device offset looked up by the requester's address; for
                                    // example, an IntTimeOffset of 2 adds 2000 to the seconds
                                    // value.
                                    secPast1900 += (uint)(bootP.IntTimeOffset * 1000);
                                }

                                // Convert NETWORK BYTE ORDER
                                bytes[0] = (byte)((secPast1900 >> 24) & 0xFF);
                                bytes[1] = (byte)((secPast1900 >> 16) & 0xFF);
                                bytes[2] = (byte)((secPast1900 >> 8) & 0xFF);
                                bytes[3] = (byte)(secPast1900 & 0xFF);

                                // Bytes 4–19 carry the server's local time as big-endian 16-bit
                                // fields: year, month, weekday, day, hour, minute, second,
                                // millisecond.
                                bytes[4] = (byte)(serverNow.Year >> 8);
                                bytes[5] = (byte)(serverNow.Year & 0x00FF);

                                // Skip MS Byte
                                bytes[6] = 0;
                                bytes[7] = (byte)serverNow.Month;

                                // Skip MS Byte
                                bytes[8] = 0;
                                // DayOfWeek counts from Sunday as 0.
                                bytes[9] = (byte)serverNow.DayOfWeek;

                                // Skip MS Byte
                                bytes[10] = 0;
                                bytes[11] = (byte)serverNow.Day;

                                // Skip MS Byte
                                bytes[12] = 0;
                                bytes[13] = (byte)serverNow.Hour;

                                // Skip MS Byte
                                bytes[14] = 0;
                                bytes[15] = (byte)serverNow.Minute;

                                // Skip MS Byte
                                bytes[16] = 0;
                                bytes[17] = (byte)serverNow.Second;

                                // For example, 750 ms gives bytes 0x02 and 0xEE.
                                bytes[18] = (byte)(serverNow.Millisecond >> 8);
                                bytes[19] = (byte)(serverNow.Millisecond & 0x00FF);

                                // Only the first 20 bytes are sent, whatever the request length.
                                socket.SendTo(bytes, 20, SocketFlags.None, remoteEP);
                                if (UpgradeWiz.ShouldTrace(TraceEventType.Verbose))
                                    UpgradeWiz.TraceEvent(TraceEventType.Verbose, LogCategory.TimeServer, "TIMESERVER: Transmitted {0} bytes to {1} - data:\n{2}", 20, remoteEP.ToString(), UpgradeWiz.DumpBuffer(bytes, 20));
                                UpgradeWiz.TraceEvent(TraceEventType.Information, LogCategory.TimeServer, "TIMESERVER: Sending TIME response to {0}", remoteEP.ToString());
                            }
                            catch (Exception ex) { UpgradeWiz.TraceEvent(TraceEventType.Error, LogCategory.TimeServer, "TIMESERVER: " + ex.Message); }
                        }
                    }

                    // The pause comes once per pass over all sockets, so a request waits about 100
                    // ms at most plus the time spent answering others.
                    Thread.Sleep(100);
                }
            }
        }

        /// <summary>
        /// Runs once DoWork returns, after cancellation; disposing the static instance closes its
        /// sockets, and clearing it lets InitialiseTimeServer start a fresh one.
        /// </summary>
        private void tsWorkerThread_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            if (server != null) {
                server.Dispose();
                server = null;
            }

            UpgradeWiz.TraceEvent(TraceEventType.Information, LogCategory.TimeServer, "TIMESERVER: Server has terminated.");
        }

        #endregion
    }
}
