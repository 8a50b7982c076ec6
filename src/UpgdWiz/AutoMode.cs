/*
 * Reads the automatic-mode command line and holds the resulting settings for the rest of the run.
 * CheckCommandLine must be called first. Until it sees "-AUTO_MODE" as the second argument with at
 * least one more argument after it, Enabled stays false and every setting keeps its default.
 * Count, Iterations, KillApp and FailedCount also have setters, so callers can update them while
 * the run goes on.
 */
using System;
using System.Globalization;
using System.Net;

namespace UpgdWiz
{
    class AutoMode
    {
        /////////////////////////////////////////////////
        // Private Data.                               //
        /////////////////////////////////////////////////

        private bool    enabled;
        private string  dload_dir;
        private string  pwd;
        private IPAddress ipaddr;
        private int     count;
        private bool    auto_close;
        private bool    infinite;
        private bool    kill_app;
        private int     failed_count;
        private int     iterations;

        /////////////////////////////////////////////////
        // Public Data.                                //
        /////////////////////////////////////////////////

        public bool Enabled
        {
            get { return enabled; }
        }

        public string Address
        {
            // ipaddr is set only when CheckCommandLine accepts an address, so reading this before
            // that throws NullReferenceException.
            get { return ipaddr.ToString(); }
        }

        public string Password
        {
            get { return pwd; }
        }

        public string DownloadDirectory
        {
            get { return dload_dir; }
        }

        public int Count
        {
            get { return count; }
            set { count = value; }
        }

        public bool AutoClose
        {
            get { return auto_close; }
        }

        public int Iterations
        {
            get { return iterations; }
            set { iterations = value; }
        }

        public bool Infinite
        {
            get { return infinite; }
        }

        public bool KillApp
        {
            get { return kill_app; }
            set { kill_app = value; }
        }

        public int FailedCount
        {
            get { return failed_count; }
            set { failed_count = value; }
        }

        /////////////////////////////////////////////////
        // Public methods.                             //
        /////////////////////////////////////////////////

        public bool CheckCommandLine(string[] arguments, ref string current_directory)
        {
            // Element 0 is not read. At least three elements are needed so that arguments[2], the
            // address, exists.
            if (arguments.Length > 2 && arguments[1] == "-AUTO_MODE")
            {
                enabled = true;

                // Each case falls through to the next one down, so trailing arguments are
                // optional. With 3 arguments only the address is set, and with 7 or more every
                // setting is set; arguments past the seventh are not read.
                switch (Math.Min(arguments.Length, 7))
                {
                    case 7: auto_close = (String.Compare(arguments[6], "yes", true, CultureInfo.InvariantCulture)) == 0; goto case 6;
                    // A count of 0 means repeat without limit. Non-numeric text makes
                    // Convert.ToInt32 throw FormatException, and nothing here catches it.
                    case 6: count = Convert.ToInt32(arguments[5], CultureInfo.InvariantCulture); if (count == 0) infinite = true; goto case 5;
                    // A trailing backslash is added so a file name can be appended directly:
                    // "C:\dl" becomes "C:\dl\". An empty string stays empty and is still copied to
                    // current_directory.
                    case 5: dload_dir = arguments[4]; if (dload_dir.Length > 0 && dload_dir[dload_dir.Length - 1] != '\\') dload_dir += "\\"; current_directory = dload_dir; goto case 4;
                    case 4: pwd = arguments[3]; goto case 3;
                    // This case runs last because the cases fall through downwards, so enabled and
                    // the later arguments are already set if IPAddress.Parse throws
                    // FormatException here.
                    case 3: ipaddr = IPAddress.Parse(arguments[2]); break;
                }
            }

            return enabled;
        }
    }
}
