/*
 * Lists the .NET Framework versions recorded under the local machine registry key
 * SOFTWARE\Microsoft\NET Framework Setup\NDP, giving one display string per version. It keeps the
 * sub key names that match ^v followed by a digit, reads each one's Version value, expands the v4
 * group into its sub keys and skips v4.0. Errors never propagate: the caller always gets a list,
 * possibly holding error entries.
 */
using System;
using System.Linq;
using Microsoft.Win32;
using System.Text.RegularExpressions;
using System.Collections.Generic;

namespace GARRALIA.SharedClasses
{
    public class DotNetVersionInfo
    {
        /// <summary>
        /// Never returns null. Any exception that reaches the outer catch skips Sort, so entries
        /// gathered so far keep their insertion order and are followed by one exception entry.
        /// </summary>
        public static List<string> GetInstalledDotNetFrameworks()
        {
            List<string> installedVersions = new List<string>();

            try {
                string subKeyName = string.Empty;
                string actVersion = string.Empty;

                // Installed .NET Framework Versions
                // http://msdn.microsoft.com/en-US/library/kw3x8f9f.aspx
                
                string[] ndpKeyNames;
                // OpenSubKey returns null if the key is absent; GetSubKeyNames then throws into
                // the outer catch.
                using (RegistryKey ndpKey = Registry.LocalMachine.OpenSubKey("SOFTWARE\\Microsoft\\NET Framework Setup\\NDP"))
                {
                    ndpKeyNames = ndpKey.GetSubKeyNames();
                }
                // Only names beginning with "v" and a digit, such as v4, pass this filter; other
                // sub key names are ignored.
                foreach (var keyname in ndpKeyNames.Where(keyname => Regex.IsMatch(keyname, "^v\\d") ))
                {
                    switch (keyname)
                    {
                        case "v4": // *** 4 root version group found
                            // *** determine sub folders immediately
                            subKeyName = @"SOFTWARE\Microsoft\NET Framework Setup\NDP\" + keyname;
                            string[] sub4KeyNames;
                            using (RegistryKey v4Key = Registry.LocalMachine.OpenSubKey(subKeyName))
                            {
                                sub4KeyNames = v4Key.GetSubKeyNames();
                            }
                            // Each v4 sub key is reported separately; a sub key Full with Version
                            // V gives "V (Full)". A sub key without a Version value throws here
                            // and ends the whole scan through the outer catch.
                            foreach (var sub4Key in sub4KeyNames)
                            {
                                subKeyName = @"SOFTWARE\Microsoft\NET Framework Setup\NDP\" + keyname + @"\" + sub4Key;
                                using (RegistryKey versionKey = Registry.LocalMachine.OpenSubKey(subKeyName))
                                {
                                    actVersion = versionKey.GetValue("Version").ToString();
                                }
                                actVersion = String.Format("{0} ({1})", actVersion, sub4Key);
                                installedVersions.Add(actVersion);
                            }
                            break;
                        
                        case "v4.0":
                            // *** don't handle here - handle 4 instead - duplicate working folders!
                            break;

                        // Added by its key name alone, without reading a Version value.
                        case "v1.1.4322":
                            // *** No key for v1.1
                            installedVersions.Add(keyname);
                            break;

                        default:
                            // This inner catch stops one unreadable key from ending the scan, and
                            // the key name still appears in the result.
                            try
                            {
                                subKeyName = @"SOFTWARE\Microsoft\NET Framework Setup\NDP\" + keyname;
                                using (RegistryKey versionKey = Registry.LocalMachine.OpenSubKey(subKeyName))
                                {
                                    actVersion = versionKey.GetValue("Version").ToString();
                                }
                                installedVersions.Add(actVersion);
                            }
                            catch(Exception)
                            {
                                installedVersions.Add("unknown version (" + keyname + ")");
                            }
                            break;
                    }
                }
                // The default string comparer orders the entries as text, not by numeric version.
                installedVersions.Sort();
            }
            catch(Exception ex)
            {
                // Math.Min keeps Substring in range, so a 50-character message gives its first 30
                // characters plus "..", and a shorter message is kept whole.
                installedVersions.Add("exception during check (" + ex.Message.Substring(0, Math.Min(30, ex.Message.Length)) + "..)");
            }
            return installedVersions;
        }
    }
}
