/*
 * Runs UnitStandIn inside the ipolab-units network namespace, fed a units file written from the
 * text given, and kills it and deletes the file on Dispose. Each line of that text describes one
 * unit or one module, with fields split by '|'. The constructor waits for the process to print its
 * ready line, but returns even if the line never appears, so a test then fails on its own timeout.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Threading;

namespace UpgdWiz.Tests
{
    /// <summary>
    /// Runs the unit stand-in in the units' namespace of the lab with a units file of the test's own.
    /// The tests themselves run in the PC's namespace (tests/run).
    /// </summary>
    public sealed class StandIn : IDisposable
    {
        /// <summary>
        /// Worked out once per test run, climbing upward from the test assembly's folder.
        /// </summary>
        public static readonly string Root = FindRoot();
        private readonly Process process;
        private readonly string file = Path.GetTempFileName();
        public readonly System.Text.StringBuilder Output = new System.Text.StringBuilder();

        public const string SiteA = "unit|198.51.100.10|00e007010a01|IP 500 V2|11.0 (5)|Site A|secret|QUICKMODE|11.0|4000000|198.51.100.11|0\n" +
                                    "module|ANALOGUE POTS8|TDM|00e007010a02|11.0 (5)\n" +
                                    "module|DIG DCPx16|TDM|00e007010a03|11.0 (5)\n";
        public const string SiteB = "unit|198.51.100.11|00e007010b01|IP 500 V2|10.1 (3)|Site B|secret|IP1000E|10.0|4000000|198.51.100.10|0\n";

        public StandIn(string units)
        {
            File.WriteAllText(file, units);
            process = Process.Start(new ProcessStartInfo("ip", "netns exec ipolab-units mono " +
                Path.Combine(Root, "stubs/UnitStandIn/bin/Debug/net48/UnitStandIn.exe") + " " + file + " 1")
            {
                UseShellExecute = false,
                RedirectStandardOutput = true
            });
            // Output lines arrive on another thread, so the builder is locked here and in
            // ToString.
            process.OutputDataReceived += (s, e) => { lock (Output) Output.AppendLine(e.Data); };
            process.BeginOutputReadLine();
            // 100 tries of 100 ms give a ten-second limit.
            for (int i = 0; i < 100 && !ToString().Contains("stand-in ready"); ++i)
                Thread.Sleep(100);
        }

        public override string ToString()
        {
            lock (Output)
                return Output.ToString();
        }

        public void Dispose()
        {
            // Kills the process only if it is still running. WaitForExit makes sure it has ended
            // before its units file is deleted.
            if (!process.HasExited)
                process.Kill();
            process.WaitForExit();
            File.Delete(file);
        }

        private static string FindRoot()
        {
            string dir = Path.GetDirectoryName(typeof(StandIn).Assembly.Location);
            // Climbs one folder at a time until it reaches a folder that contains stubs.
            while (!Directory.Exists(Path.Combine(dir, "stubs")))
                dir = Path.GetDirectoryName(dir.TrimEnd(Path.DirectorySeparatorChar));
            return dir;
        }
    }
}
