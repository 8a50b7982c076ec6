/*
 * Holds an RPM file's name, version and last write time, which CfgEntry.SetRpmData copies into its
 * own fields. The setters do no checking, so null or empty values are kept as given.
 */
using System;

namespace UpgdWiz
{
    public class RpmData
    {
        private string rpmName;
        private string rpmVersion;
        private DateTime rpmLastWriteTime;

        public string Name
        {
            get { return rpmName; }
            set { rpmName = value; }
        }

        public string Version
        {
            get { return rpmVersion; }
            set { rpmVersion = value; }
        }

        public DateTime LastWriteTime
        {
            get { return rpmLastWriteTime; }
            set { rpmLastWriteTime = value; }
        }

    }

    
}
