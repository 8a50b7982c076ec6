using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;

namespace UpgdWiz
{
    /// <summary>
    /// The upgrade configuration file of the binary directory: one CfgEntry a line, each with the
    /// version read from its image.
    /// </summary>
    public class CfgFile
    {
        /////////////////////////////////////////////////
        // Private Data.                               //
        /////////////////////////////////////////////////

        private string filename;
        private List<CfgEntry> entries = new List<CfgEntry>();

        /////////////////////////////////////////////////
        // Public Data.                                //
        /////////////////////////////////////////////////

        public CfgFile(string filename)
        {
            this.filename = filename;
        }

        public List<CfgEntry> Entries
        {
            get { return entries; }
        }

        /////////////////////////////////////////////////
        // Public methods.                             //
        /////////////////////////////////////////////////

        /// <summary>
        /// Reads the file from directory, which ends with a separator, and the image of each line.
        /// Blank lines and lines starting with ';' are passed over. A missing file leaves no entry.
        /// </summary>
        public bool Read(string directory)
        {
            List<CfgEntry> read = new List<CfgEntry>();
            try
            {
                foreach (string line in File.ReadAllLines(directory + filename))
                {
                    if (line.Trim().Length == 0 || line.TrimStart().StartsWith(";", StringComparison.Ordinal))
                        continue;
                    CfgEntry entry = new CfgEntry();
                    if (entry.Parse(line))
                    {
                        entry.GetBinFileVersion(directory);
                        read.Add(entry);
                    }
                }
            }
            catch (IOException ex)
            {
                UpgradeWiz.TraceEvent(TraceEventType.Warning, (int)TraceEvents.CONFIG, "CFGFILE: Cannot read \"{0}\" in \"{1}\": {2}", filename, directory, ex.Message);
            }
            entries = read;
            return read.Count > 0;
        }

        /// <summary>
        /// The entry for a unit or module type, or null. Types compare without regard to case.
        /// </summary>
        public CfgEntry GetEntry(string type)
        {
            return entries.Find(e => string.Equals(e.Type, type, StringComparison.OrdinalIgnoreCase));
        }
    }
}
