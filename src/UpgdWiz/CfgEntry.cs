/*
 * Holds one line of the upgrade configuration together with the version details read from the
 * firmware file it names. Parse fills the type, version, file name and reboot timeout from a
 * comma-separated line. GetBinFileVersion then opens directory plus file name and reads the
 * version numbers, either from an "&HDR" header or by searching for a marker string, and replaces
 * the parsed version text with what it finds. HasFileChanged compares the file's current write
 * time with the one GetBinFileVersion recorded. The directory is concatenated with no separator,
 * so it must already end in one.
 */
using System;
using System.Text;
using System.Text.RegularExpressions;
using System.Globalization;
using System.IO;
using System.Timers;
using System.Windows.Forms;
using System.Threading;
using System.Diagnostics;
using UpgdWiz.Properties;

namespace UpgdWiz
{
    public class CfgEntry
    {
        /////////////////////////////////////////////////
        // Private Constant Data.                      //
        /////////////////////////////////////////////////

        private const int DEFAULT_REBOOT_TO = 80000;

        /// <summary>
        /// HDR_SIZE works out to 4 + 6 + 30 = 40, the number of bytes read for the header test and
        /// the first text scan.
        /// </summary>
        private const int VERMAJ_OFF = 2, VERMIN_OFF = 3, BUILD_OFF = 4, LAST_OFF = BUILD_OFF + 6, HDR_SIZE = LAST_OFF + 30;
        /// <summary>
        /// A major version above 8 means a negative ver_num carries an 8-bit branch minor and a
        /// branch build number.
        /// </summary>
        private const int minimum_vermaj_for_branch_version_support = 8;
        /// <summary>
        /// From major version 10, the same bits are split into a 3-bit branch major and a 5-bit
        /// branch minor, and the version string gains a fifth part.
        /// </summary>
        private const int minimum_vermaj_for_branch_version_support_exp = 10;


        /////////////////////////////////////////////////
        // Private Data.                               //
        /////////////////////////////////////////////////

        private string type;
        private string version;
        private string branch_version;
        private string fname;
        /// <summary>
        /// Filled by Parse. It falls back to DEFAULT_REBOOT_TO when the line gives no value or
        /// gives 0.
        /// </summary>
        private int    reboot_to;
        private int    se_licence;
        private int    be_licence;
        /// <summary>
        /// Recorded by GetBinFileVersion and compared by HasFileChanged. It holds DateTime.MinValue
        /// until GetBinFileVersion has seen the file.
        /// </summary>
        private DateTime dtLastFileWriteTime;


        /////////////////////////////////////////////////
        // RPM Private Data.                           //
        /////////////////////////////////////////////////

        private bool isRPMFileAvlbl = false;
        private string rpm_fname = null;
        private string rpm_version = null;
        private DateTime rpm_dtLastFileWriteTime;

        /////////////////////////////////////////////////
        // Public Data.                                //
        /////////////////////////////////////////////////

        public string Type
        {
            get { return type; }
        }

        public string Version
        {
            get { return version; }
        }

        public String RpmVersion
        {
            get {return rpm_version; }
        }

        public string Branch_Version
        {
            get { return branch_version; }
        }

        public string Filename
        {
            get { return fname; }
        }

        public string RpmFilename
        {
            get { return rpm_fname; }
        }

        
        public int Timeout
        {
            get { return reboot_to; }
        }

        public int SELicence
        {
            get { return se_licence;  }
        }

        public int BELicence
        {
            get { return be_licence;  }
        }

        //////////////////////////////////////////////////////
        // Class for parsing lines of upgrade configuration //
        //////////////////////////////////////////////////////

        public bool Parse(string line)
        {
            UpgradeWiz.TraceEvent(TraceEventType.Verbose, (int)TraceEvents.CONFIG, "CFGENTRY: Parsing line \"{0}\".", line);
            // Each field may be quoted, and every group can match an empty string, so missing
            // trailing fields are simply empty. For example, A,1.0,f.bin,d,,60000 gives type A,
            // version 1.0, file f.bin and a timeout of 60000. The description and hyperlink groups
            // are matched but not stored.
            Match m = Regex.Match(line, "\\s*\"?(?<type>[^\",]*)\"?,?\\s*\"?(?<version>[^\",]*)\"?,?\\s*\"?(?<file>[^\",]*)\"?,?\\s*\"?(?<description>[^\",]*)\"?,?\\s*\"?(?<hyperlink>\\w*:?/?/?[^/\",]*[^\",]*)\"?,?\\s*\"?(?<rebootto>\\d*)\"?");
            if (m.Success)
            {
                type    = m.Groups["type"].Value;
                version = m.Groups["version"].Value;
                fname   = m.Groups["file"].Value;

                reboot_to = 0;

                // The group holds digits only, but too many digits make Convert.ToInt32 throw
                // OverflowException.
                if (!String.IsNullOrEmpty(m.Groups["rebootto"].Value))
                    reboot_to = Convert.ToInt32(m.Groups["rebootto"].Value, CultureInfo.InvariantCulture);

                if (reboot_to == 0)
                    reboot_to = DEFAULT_REBOOT_TO;

                return true;
            }

            UpgradeWiz.TraceEvent(TraceEventType.Error, (int)TraceEvents.CONFIG, "CFGENTRY: Invalid format \"{0}\".", line);

            return false;
        }

        /////////////////////////////////////////////////////////////
        // Parse RPM //
        /////////////////////////////////////////////////////////////

        public void SetRpmData(RpmData data)
        {
            // Marks an RPM file as present and copies its name, version and write time. A null
            // data argument throws NullReferenceException.
            isRPMFileAvlbl = true;
            if (isRPMFileAvlbl)
            {
                this.rpm_fname = data.Name;
                this.rpm_version = data.Version;
                this.rpm_dtLastFileWriteTime = data.LastWriteTime;
            }
        }
       

        /// <summary>
        /// Returns true whenever the file exists, even if no version is found. In that case every
        /// number stays 0 and the version becomes "0.0 (0)". Returns false without touching any
        /// field when the file is missing.
        /// </summary>
        public bool GetBinFileVersion(string directory)
        {
            if (File.Exists(directory + fname) == true)
            {
                dtLastFileWriteTime = File.GetLastWriteTime(directory + fname);

                int vermaj, vermin, build, ver_num, licence_se, licence_be;
                int brn_ver_maj, brn_ver_min, brn_build_num;
                vermaj = vermin = build = ver_num = licence_be = licence_se = 0;

                brn_ver_maj = brn_ver_min = brn_build_num = 0;

                // FileShare.ReadWrite lets the file be read while another process has it open for
                // writing. An exception from File.Open itself happens before the try and is not
                // caught here.
                BinaryReader rdr = new BinaryReader(File.Open(directory + fname,FileMode.Open,FileAccess.Read,FileShare.ReadWrite));
                try
                {
                    byte[] bytes = rdr.ReadBytes(HDR_SIZE);
                    if (bytes.Length > 4 && bytes[0] == '&' && bytes[1] == 'H' && bytes[2] == 'D' && bytes[3] == 'R')
                    {
                        //Get the version number
                        ver_num = bytes[16];
                        ver_num = ver_num << 8;
                        ver_num = ver_num + bytes[17];
                        ver_num = ver_num << 8;
                        ver_num = ver_num + bytes[18];
                        ver_num = ver_num << 8;
                        ver_num = ver_num + bytes[19];


                        vermaj = bytes[8];
                        vermaj = vermaj << 8;
                        vermaj = vermaj + bytes[9];
                        vermaj = vermaj << 8;
                        vermaj = vermaj + bytes[10];
                        vermaj = vermaj << 8;
                        vermaj = vermaj + bytes[11];

                        vermin = bytes[12];
                        vermin = vermin << 8;
                        vermin = vermin + bytes[13];
                        vermin = vermin << 8;
                        vermin = vermin + bytes[14];
                        vermin = vermin << 8;
                        vermin = vermin + bytes[15];

                        // In this layout, bits 0-15 are the build, 16-20 the branch minor, 21-23
                        // the branch major and 24-31 the branch build number. For 0x8523002A that
                        // gives build 42, branch minor 3, branch major 1, and a top byte of 133,
                        // which minus 128 is 5. Because ver_num is negative, the top byte is
                        // always 128 to 255.
                        if (vermaj >= minimum_vermaj_for_branch_version_support_exp && ver_num < 0)
                        {
                            build = ver_num & 0xffff;
                            brn_ver_maj = (ver_num >> 21) & 0x7;
                            brn_ver_min = (ver_num >> 16) & 0x1f;
                            brn_build_num = (ver_num >> 24) & 0xff;
                            if (brn_build_num >= 6)
                                brn_build_num = brn_build_num - 128;
                        }
                        else if (vermaj > minimum_vermaj_for_branch_version_support && ver_num < 0)
                        {
                            build = ver_num & 0xffff;
                            brn_ver_min = (ver_num >> 16) & 0xff;
                            brn_build_num = (ver_num >> 24) & 0xff;
                            if (brn_build_num >= 6)
                                brn_build_num = brn_build_num - 128;
                        }

                        //Get the M Shadow Build version number embedded in this build. This is not in Fleet.h therefore we grep for it.
                        try
                        {
                            // The whole file is scanned as ASCII text for key=value entries. Each
                            // chunk is joined with the previous one, so a key split across a chunk
                            // boundary is still found. Values found here override the branch
                            // numbers decoded from the bits. Any exception ends the scan and keeps
                            // the values found so far.
                            string strBuildFileCombinedContent = string.Empty;
                            string strLastBuildContent = string.Empty;
                            string strBuildFilecontent = string.Empty;
                            int license_index;
                            while (bytes.Length != 0)
                            {
                                strBuildFileCombinedContent = Encoding.ASCII.GetString(bytes);

                                strBuildFilecontent = strLastBuildContent + strBuildFileCombinedContent;

                                if (strBuildFilecontent.Contains("BRANCH_VERMAJ="))
                                {
                                    int VMajIndex = strBuildFilecontent.IndexOf("BRANCH_VERMAJ=");
                                    // Only the single character after the key is read, so a
                                    // two-digit branch major cannot be read here.
                                    brn_ver_maj = Convert.ToInt16(strBuildFilecontent.Substring(VMajIndex + "BRANCH_VERMAJ=".Length, 1));

                                }

                                if (strBuildFilecontent.Contains("BRANCH_VERMIN="))
                                {
                                    int VMinorIndex = strBuildFilecontent.IndexOf("BRANCH_VERMIN=");
                                    brn_ver_min = Convert.ToInt16(strBuildFilecontent.Substring(VMinorIndex + "BRANCH_VERMIN=".Length, 1));
                                }

                                if (strBuildFilecontent.Contains("SE_LICENCE="))
                                {
                                    license_index = strBuildFilecontent.IndexOf("SE_LICENCE=");
                                    string strLicContent = strBuildFilecontent.Substring(license_index + "SE_LICENCE=".Length);
                                    int lic_len_index = strLicContent.IndexOf("\r\n");
                                    // The licence value runs up to the next CRLF in the joined
                                    // text.
                                    licence_se = Convert.ToInt16(strLicContent.Substring(0, lic_len_index));
                                }

                                if (strBuildFilecontent.Contains("BE_LICENCE="))
                                {
                                    license_index = strBuildFilecontent.IndexOf("BE_LICENCE=");
                                    string strLicContent = strBuildFilecontent.Substring(license_index + "BE_LICENCE=".Length);
                                    int lic_len_index = strLicContent.IndexOf("\r\n");
                                    licence_be = Convert.ToInt16(strLicContent.Substring(0, lic_len_index));
                                }
                                strLastBuildContent = strBuildFileCombinedContent;
                                // ReadBytes returns an empty array at end of file, which ends the
                                // loop.
                                bytes = rdr.ReadBytes(1024);
                            }
                        }
                        catch (Exception)
                        {
                        }
                    }
                    else
                    {
                        //Old way of getting the build number
                        rdr.BaseStream.Position = 0;

                        //Find the string "%VERSIONINFOSTRING%" which is contained in WinSwUpd.cpp and linuxsoftware.c file
                        int matches = 0;

                        // Stream offset of the version record that follows the marker.
                        long posStringFound = 0;
                        do
                        {
                            // The file is read in 64 KiB blocks, and the loop continues only while
                            // a full block came back. matches keeps its count between blocks, so a
                            // marker split across two blocks is still found.
                            bytes = rdr.ReadBytes(65536);

                            for (long pos = 0; pos < bytes.Length; ++pos)
                            {
                                if (bytes[pos] == "%VERSIONINFOSTRING%"[matches])
                                {
                                    matches++;

                                    if (matches == "%VERSIONINFOSTRING%".Length)
                                    {
                                            // We found the string, we now need to calculate our position of our version and build numbers.
                                            posStringFound = ((rdr.BaseStream.Position - bytes.Length) + pos) + 2;

                                            // We have now discovered the string, don't anything else.
                                            break;
                                    }
                                }
                                else
                                    matches = 0;
                            }

                            // The record starts two bytes past the marker's last character. For
                            // example, if that character is at index 99 of a block starting at
                            // offset 0, the record starts at offset 101.
                            if (matches == "%VERSIONINFOSTRING%".Length)
                            {
                                rdr.BaseStream.Position = posStringFound;
                                // The record holds big-endian 32-bit values: the version number in
                                // bytes 0-3, major in 4-7 and minor in 8-11. From major version 10
                                // it also holds the branch major in 12-15 and the branch minor in
                                // 16-19.
                                bytes = rdr.ReadBytes(20);

                                //Get the version number
                                ver_num = bytes[0];
                                ver_num = ver_num << 8;
                                ver_num = ver_num + bytes[1];
                                ver_num = ver_num << 8;
                                ver_num = ver_num + bytes[2];
                                ver_num = ver_num << 8;
                                ver_num = ver_num + bytes[3];

                                vermaj = bytes[4];
                                vermaj = vermaj << 8;
                                vermaj = vermaj + bytes[5];
                                vermaj = vermaj << 8;
                                vermaj = vermaj + bytes[6];
                                vermaj = vermaj << 8;
                                vermaj = vermaj + bytes[7];

                                vermin = bytes[8];
                                vermin = vermin << 8;
                                vermin = vermin + bytes[9];
                                vermin = vermin << 8;
                                vermin = vermin + bytes[10];
                                vermin = vermin << 8;
                                vermin = vermin + bytes[11];

                                if (vermaj >= minimum_vermaj_for_branch_version_support_exp && ver_num < 0)
                                {
                                    build = ver_num & 0xffff;
                                    brn_ver_maj = (ver_num >> 21) & 0x7;
                                    brn_ver_min = (ver_num >> 16) & 0x1f;
                                    brn_build_num = (ver_num >> 24) & 0xff;
                                    if (brn_build_num >= 6)
                                        brn_build_num = brn_build_num - 128;
                                }
                                else if (vermaj > minimum_vermaj_for_branch_version_support && ver_num < 0)
                                {
                                    build = ver_num & 0xffff;
                                    brn_ver_min = (ver_num >> 16) & 0xff;
                                    brn_build_num = (ver_num >> 24) & 0xff;
                                    if (brn_build_num >= 6)
                                        brn_build_num = brn_build_num - 128;
                                }

                                //Get the B Shadow Build version number embedded in this build. This is not in Fleet.h therefore we grep for it.
                                try
                                {
                                    // For major version 10 and later, the record's own branch
                                    // fields replace those decoded from ver_num, as long as all 20
                                    // bytes were read.
                                    if (vermaj >= minimum_vermaj_for_branch_version_support_exp && bytes.Length == 20)
                                    {
                                        brn_ver_maj = bytes[12];
                                        brn_ver_maj = brn_ver_maj << 8;
                                        brn_ver_maj = brn_ver_maj + bytes[13];
                                        brn_ver_maj = brn_ver_maj << 8;
                                        brn_ver_maj = brn_ver_maj + bytes[14];
                                        brn_ver_maj = brn_ver_maj << 8;
                                        brn_ver_maj = brn_ver_maj + bytes[15];

                                        brn_ver_min = bytes[16];
                                        brn_ver_min = brn_ver_min << 8;
                                        brn_ver_min = brn_ver_min + bytes[17];
                                        brn_ver_min = brn_ver_min << 8;
                                        brn_ver_min = brn_ver_min + bytes[18];
                                        brn_ver_min = brn_ver_min << 8;
                                        brn_ver_min = brn_ver_min + bytes[19];
                                    }
                                }
                                catch (Exception)
                                {
                                }
                                // Stops reading further blocks once the marker has been handled.
                                break;
                            }
                        } while (bytes.Length >= 65536);
                    }
                }
                catch (IOException ex)
                {
                    // An IOException is only traced. The version is still formatted from whatever
                    // was read, and the method returns true.
                    UpgradeWiz.TraceEvent(TraceEventType.Warning, (int)TraceEvents.CONFIG, "CFGENTRY: Error \"{0}\" processing file \"{1}\".", ex.Message, fname);
                }
                finally
                {
                    rdr.Close();
                    rdr = null;
                }

                // The format depends on the same tests as the decoding. Major 10, minor 2 with the
                // example above gives "10.2.1.3.5 build 42", major 9 gives four parts, and a
                // non-negative ver_num gives, for example, "7.1 (1234)".
                if (vermaj >= minimum_vermaj_for_branch_version_support_exp && ver_num < 0)
                    version = string.Format(CultureInfo.InvariantCulture, "{0}.{1}.{2}.{3}.{4} build {5}", vermaj, vermin, brn_ver_maj, brn_ver_min, brn_build_num, build);
                else if (vermaj > minimum_vermaj_for_branch_version_support && ver_num < 0)
                    version = string.Format(CultureInfo.InvariantCulture, "{0}.{1}.{2}.{3} build {4}", vermaj, vermin, brn_ver_min, brn_build_num, build);
                else
                    version = string.Format(CultureInfo.InvariantCulture, "{0}.{1} ({2})", vermaj, vermin, ver_num);
                
                // branch_version is always set, and reads "0.0 (ver_num)" when no branch data was
                // found.
                branch_version = string.Format(CultureInfo.InvariantCulture, "{0}.{1} ({2})", brn_ver_maj, brn_ver_min, ver_num);
                se_licence = licence_se;
                be_licence = licence_be;
                return true;
            }
            else
            {
                UpgradeWiz.TraceEvent(TraceEventType.Warning, (int)TraceEvents.CONFIG, "CFGENTRY: File \"{0}\" does not exist in \"{1}\".", fname, directory);
                return false;
            }
        }

        /// <summary>
        /// Any difference counts as a change, whether the file is newer or older. For a missing
        /// file GetLastWriteTime returns a fixed placeholder time instead of throwing, so a missing
        /// file normally reports as changed.
        /// </summary>
        public bool HasFileChanged(string directory)
        {
            if (File.GetLastWriteTime(directory + fname).CompareTo(dtLastFileWriteTime) != 0)
            {
                return true;
            }
            else
            {
                return false;
            }
        }
    }
}
