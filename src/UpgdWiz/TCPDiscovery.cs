/*
 * Scans hosts in the background. StartScan splits the typed list and starts a new
 * BackgroundWorker. Its Scan method resolves each entry and asks each address with WhoIs2 over
 * TCP, one at a time. Each progress report carries either the host about to be asked, which goes
 * to the label, or a LocatedIPOffice, which is counted and passed to the callback. ScanCompleted
 * writes the summary.
 */
namespace UpgdWiz
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Globalization;
    using System.Net;
    using System.Net.Sockets;
    using Galdevia.IPOffice.WhoIs2;
    using Galdevia.IPOffice.WhoIs2.Model;

    public partial class UpgradeWiz
    {
        /// <summary>
        /// Asks each host typed in tbHostName for its who-is over TCP, one after the other, showing
        /// the progress in TCPDiscoveryProgress and lblTCPDiscovery and handing each unit found to
        /// the form.
        /// </summary>
        private class TCPDiscovery
        {
            private readonly UpgradeWiz form;
            private readonly FoundIPOCallback found;
            private BackgroundWorker worker;
            /// <summary>
            /// Units found in the current scan: StartScan resets it, ScanProgress counts it up, and
            /// ScanCompleted shows it.
            /// </summary>
            private int answered;

            public TCPDiscovery(UpgradeWiz form, FoundIPOCallback found)
            {
                this.form = form;
                this.found = found;
            }

            public bool IsScanning
            {
                // False before the first scan and again once the worker has completed.
                get { return worker != null && worker.IsBusy; }
            }

            /// <summary>
            /// Host names or addresses, separated by commas, semicolons or spaces. Nothing starts
            /// while a scan runs.
            /// </summary>
            public void StartScan(string hosts)
            {
                if (IsScanning)
                    return;
                string[] list = hosts.Split(new char[] { ',', ';', ' ' }, StringSplitOptions.RemoveEmptyEntries);
                answered = 0;
                // Each scan gets a fresh worker, so the handlers below are attached once per
                // worker.
                worker = new BackgroundWorker();
                worker.WorkerReportsProgress = true;
                worker.WorkerSupportsCancellation = true;
                worker.DoWork += Scan;
                worker.ProgressChanged += ScanProgress;
                worker.RunWorkerCompleted += ScanCompleted;
                form.TCPDiscoveryProgress.Value = 0;
                form.TCPDiscoveryProgress.Visible = true;
                worker.RunWorkerAsync(list);
            }

            public void StopScan()
            {
                if (worker != null)
                    worker.CancelAsync();
            }

            private void Scan(object sender, DoWorkEventArgs e)
            {
                BackgroundWorker bw = (BackgroundWorker)sender;
                string[] hosts = (string[])e.Argument;
                // Cancellation is checked only between hosts; a query under way still runs to its
                // own timeouts.
                for (int i = 0; i < hosts.Length && !bw.CancellationPending; ++i)
                {
                    // With 4 hosts, host 2 reports 50 here, and a unit found at it reports
                    // (2+1)*100/4 = 75.
                    bw.ReportProgress(i * 100 / hosts.Length, hosts[i]);
                    foreach (IPAddress address in Resolve(hosts[i]))
                    {
                        LocatedIPOffice lipo = WhoIs2.GetIPOHostDetails(address);
                        if (lipo != null)
                            bw.ReportProgress((i + 1) * 100 / hosts.Length, lipo);
                    }
                }
                // The number of entries in the list, which ScanCompleted shows as the number of
                // hosts asked.
                e.Result = hosts.Length;
            }

            private static IEnumerable<IPAddress> Resolve(string host)
            {
                IPAddress address;
                // A literal address skips DNS.
                if (IPAddress.TryParse(host, out address))
                    return new IPAddress[] { address };
                try
                {
                    // Only IPv4 results are kept.
                    return Array.FindAll(Dns.GetHostAddresses(host), a => a.AddressFamily == AddressFamily.InterNetwork);
                }
                catch (SocketException)
                {
                    // A name that DNS cannot resolve yields no address, so that host is passed
                    // over without stopping the scan.
                    return new IPAddress[0];
                }
            }

            private void ScanProgress(object sender, ProgressChangedEventArgs e)
            {
                form.TCPDiscoveryProgress.Value = e.ProgressPercentage;
                LocatedIPOffice lipo = e.UserState as LocatedIPOffice;
                // Any other state is the host name that Scan reports before asking it.
                if (lipo == null)
                {
                    form.lblTCPDiscovery.Text = string.Format(CultureInfo.CurrentCulture, Properties.Resources.sTCPDiscovery, e.UserState);
                    return;
                }
                ++answered;
                found(lipo);
            }

            private void ScanCompleted(object sender, RunWorkerCompletedEventArgs e)
            {
                form.TCPDiscoveryProgress.Value = 100;
                // An exception from Scan shows its message instead of the summary.
                form.lblTCPDiscovery.Text = e.Error != null ? e.Error.Message :
                    string.Format(CultureInfo.CurrentCulture, Properties.Resources.sTCPDiscoveryDone, answered, e.Cancelled ? 0 : e.Result);
            }
        }
    }
}
