using System;
using GARRALIA.SharedClasses.Enums;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Diagnostics;
using System.Net.NetworkInformation;
using System.Text;
using System.Security.Cryptography;
using System.Media;
using System.Security.Cryptography.X509Certificates;
using System.Configuration;

namespace GARRALIA.SharedClasses.Helpers
{
    /// <summary>
    /// A collection of general static methods
    /// </summary>
    public static class General
    {
        /// <summary>
        /// Stores the application configuration
        /// </summary>
        private static System.Configuration.Configuration _appConfig_;

        /// <summary>
        /// Stores the application name
        /// </summary>
        private static string appName_;

        /// <summary>
        /// Set the application name related to this resource
        /// </summary>
        /// <param name="app_Name"></param>
        static public void SetAppName(string app_Name)
        {
            // Used by GetAppName only when the configuration has no APPNAME key.
            appName_ = app_Name;
        }

        /// <summary>
        /// Gets the value of the specified key from the application settings
        /// </summary>
        /// <param name="_key">Key value to search for</param>
        /// <param name="appConfig_">System configuration</param>
        /// <returns>Returns the key's related value</returns>
        static public string GetAppSetting(string _key, System.Configuration.Configuration appConfig_ = null)
        {
            // The first configuration seen is cached in _appConfig_ for all later calls. A call
            // without appConfig_ reuses the cache, while a call that passes one replaces it for
            // everyone.
            if (appConfig_ == null && _appConfig_ == null)
            {
                appConfig_ = System.Configuration.ConfigurationManager.OpenExeConfiguration(ConfigurationUserLevel.None);
            }

            _appConfig_ = (appConfig_ == null) ? _appConfig_ : appConfig_;

            if (_appConfig_.AppSettings.Settings.AllKeys.Contains(_key))
            {
                return _appConfig_.AppSettings.Settings[_key].Value;
            }
            else
            {
                // A missing key gives string.Empty, not null, so callers cannot tell a missing key
                // from an empty value.
                return string.Empty;
            }
        }

        /// <summary>
        /// Return the text path for the folder All Users\Public\Documents
        /// </summary>
        static public string GetAllUsersPublicFolder()
        {
            if (System.Environment.OSVersion.Platform == PlatformID.Unix)
            {
                // Mono leaves an unset %PUBLIC% literal: fall back to the user's home folder
                string publicFolder = System.Environment.GetEnvironmentVariable("PUBLIC");
                return string.IsNullOrEmpty(publicFolder) ? System.Environment.GetFolderPath(System.Environment.SpecialFolder.Personal) : publicFolder;
            }
            // Windows XP reports major version 5, and %PUBLIC% exists only from major version 6.
            if (System.Environment.OSVersion.Version.Major > 5)
            {
                // Windows > XP
                return System.Environment.ExpandEnvironmentVariables(@"%PUBLIC%");
            }
            else
            {
                // Windows XP
                return System.Environment.ExpandEnvironmentVariables(@"%ALLUSERSPROFILE%");
            }
        }

        /// <summary>
        /// Return the string path for the Update folder located in the application storage directory.
        /// </summary>
        /// <param name="assemblyName"></param>
        /// <returns></returns>
        public static string GetUpdateFolder(string assemblyName)
        {
            return Path.Combine(GetSaveStorageFolder(assemblyName), "Update");
        }


        /// <summary>
        /// Returns the string path for the directory which stores the application and device data.
        /// </summary>
        /// <returns></returns>
        static public string GetSaveStorageFolder()
        {

            string appName_ = Assembly.GetEntryAssembly().GetName().Name;

            // The trailing separator lets callers append "Log", "Update" or "Resources" by plain
            // concatenation and get the same path Path.Combine would give.
            return Path.Combine(GetAllUsersPublicFolder(), "Documents", "GARRALIA", appName_) + Path.DirectorySeparatorChar;
        }

        /// <summary>
        /// Returns the string path for the directory which stores the application and device data.
        /// </summary>
        /// <returns></returns>
        static public string GetSaveStorageFolder(string appname = null)
        {
            string appName_ = appname ?? Assembly.GetEntryAssembly().GetName().Name;

            return Path.Combine(GetAllUsersPublicFolder(), "Documents", "GARRALIA", appName_) + Path.DirectorySeparatorChar;
        }

        /// <summary>
        /// Creates the folder returned by GetSaveStorageFolder()
        /// </summary>
        static public void CreateSaveStorageFolder(string appName = null)
        {
            string sAppStorageFolder_ = ((appName != null) ? GetSaveStorageFolder(appName) : (GetSaveStorageFolder()));

            if (!Directory.Exists(sAppStorageFolder_))
            {
                Directory.CreateDirectory(sAppStorageFolder_);
            }
        }

        /// <summary>
        /// Method which returns the folder where the signatures are stored
        /// </summary>
        /// <returns>folder signatures</returns>
        static public string GetSignaturesFolder()
        {
            return Path.Combine(GetSaveStorageFolder(), @"Signatures");
        }


        /// <summary>
        /// Return the string path for the Log folder located in the application storage directory.
        /// </summary>
        /// <returns></returns>
        static public string GetLogFolder()
        {
            return Path.Combine(GetSaveStorageFolder(), @"Log");
        }

        /// <summary>
        /// Create the Log folder.
        /// </summary>
        static public void CreateLogFolder()
        {
            try
            {
                string logFolder = GetSaveStorageFolder() + @"Log";

                if (!Directory.Exists(logFolder))
                {
                    Directory.CreateDirectory(logFolder);
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// Returns the application version
        /// </summary>
        /// <returns>Application version</returns>
        static public int GetAppVersion(System.Version version = null)
        {
            StringBuilder appVersion = new StringBuilder();
            System.Version ver = (version != null) ? version : System.Reflection.Assembly.GetExecutingAssembly().GetName().Version;

            appVersion.Append(ver.Major.ToString());

            appVersion.Append(ver.Minor.ToString().PadLeft(2, '0'));
            appVersion.Append(ver.Build.ToString().PadLeft(4, '0'));
            appVersion.Append(ver.Revision.ToString().PadLeft(2, '0'));

            return Convert.ToInt32(appVersion.ToString());
        }

        /// <summary>
        /// Converts a string to int
        /// </summary>
        /// <param name="_value">string to convert</param>
        /// <param name="_default">value returned when the string is no number</param>
        /// <returns>the number, or _default</returns>
        static public int MyTryParse(string _value, int _default)
        {
            int result;
            // Null, non-numeric or out-of-range text all give _default. Parsing follows the
            // current culture.
            return int.TryParse(_value, out result) ? result : _default;
        }

        /// <summary>
        /// Returns a version string from the version number in int format
        /// </summary>
        /// <param name="Version">Version number in int format</param>
        /// <returns>Version in string format</returns>
        static public string VersionToString(int Version)
        {
            string _version = string.Empty;

            string _strVersion = Version.ToString();

            if (_strVersion.Length < 9)
            {
                // Padding to 9 digits keeps a zero Major decodable: 2034506 becomes "002034506",
                // which splits as 0.2.345.6.
                _strVersion = _strVersion.PadLeft(9, Char.Parse("0"));
            }

            // The groups are read from the right as 2, 4 and 2 digits, and the greedy first group
            // takes whatever remains as Major. This mirrors the packing in GetAppVersion, so
            // 102034506 reads back as 1.2.345.6.
            System.Text.RegularExpressions.Regex _regexp = new System.Text.RegularExpressions.Regex(@"\b([0-9]+)([0-9]{2})([0-9]{4})([0-9]{2})\b");

            System.Text.RegularExpressions.Match _match = _regexp.Match(_strVersion);

            if (_match.Groups.Count == 5)
            {
                _version = string.Format("{0}.{1}.{2}.{3}", new object[]{
                    Int32.Parse(_match.Groups[1].Value), 
                    Int32.Parse(_match.Groups[2].Value), 
                    Int32.Parse(_match.Groups[3].Value), 
                    Int32.Parse(_match.Groups[4].Value)}
                );
            }
            else
            {
                _version = "Unknown";
            }
            return _version;
        }

        /// <summary>
        /// Returns a timestamp string
        /// </summary>
        /// <returns>TimeStamp</returns>
        static public string GetTimeStamp()
        {
            // Hyphens and an underscore replace colons and spaces, and milliseconds reduce
            // collisions between stamps taken within the same second.
            return DateTime.Now.ToString("yyyy-MM-dd_HH-mm-ss-fff");
        }

        /// <summary>
        /// Converts a float (that may be NaN) to a database compatible representation
        /// </summary>
        /// <param name="_value">value to convert</param>
        /// <returns>Database representation of the value</returns>
        static public object toDbFloat(float? _value)
        {
            if (!_value.HasValue)
            {
                return string.Empty;
            }
            else
            {
                // Only the infinities are mapped, to the float limits. NaN is returned unchanged,
                // and null becomes an empty string rather than DBNull.
                if (float.IsNegativeInfinity(_value.Value))
                {
                    return float.MinValue;
                }
                else
                {
                    if (float.IsPositiveInfinity(_value.Value))
                    {
                        return float.MaxValue;
                    }
                    else
                    {
                        return _value;
                    }
                }
            }
        }

        /// <summary>
        /// Method which converts a bool to int
        /// </summary>
        /// <param name="_value">boolean to convert</param>
        /// <returns>1 if true, 0 if false</returns>
        static public int toInt(bool _value)
        {
            return (_value == true) ? 1 : 0;
        }

        /// <summary>
        /// Method which converts a string to bool
        /// </summary>
        /// <param name="_value">string to convert</param>
        /// <returns>true if _value is "1", "true" or "yes", false otherwise</returns>
        static public bool toBool(string _value)
        {
            // The "1" test is case-sensitive and the others are not, so "TRUE" and "Yes" are
            // accepted. _value must not be null, because ToLower is called on it.
            return ((_value == "1") || (_value.ToLower() == "true") || (_value.ToLower() == "yes")) ? true : false;
        }

        /// <summary>
        /// Returns a string summarising the OS version
        /// </summary>
        /// <returns>string summarising the OS version</returns>
        static public string GetOSVersionInfoSummary()
        {
            StringBuilder os_version_str = new StringBuilder();

            os_version_str.Append(OSVersionInfo.Name);
            os_version_str.Append(" (" + OSVersionInfo.OSBitNum + " BIT)");

            os_version_str.Append(" " + OSVersionInfo.Edition);

            if (OSVersionInfo.ServicePack != string.Empty)
            {
                os_version_str.Append(", " + OSVersionInfo.ServicePack);
            }

            os_version_str.Append(" (" + OSVersionInfo.VersionString + ')');

            return os_version_str.ToString();
        }


        /// <summary>
        /// Return the string path for the GARRALIAChecker folder located in the Update folder.
        /// </summary>
        /// <returns></returns>
        public static string GetCheckerUpdateFolder()
        {
            return Path.Combine(GetUpdateFolder(), @"GARRALIAChecker");
        }

        /// <summary>
        /// Return the string path for the RAPsodyBox folder located in the Update folder.
        /// </summary>
        /// <returns></returns>
        public static string GetRAPsodyBoxUpdateFolder(SoftwareCode softwareCode = SoftwareCode.UPDATE)
        {
            // Any other code combines with an empty string, which yields the Update folder itself.
            string appFolderUpdate = (softwareCode == SoftwareCode.UPDATE) ? @"SDTRAPsodyBox" : string.Empty;

            return Path.Combine(GetUpdateFolder(), appFolderUpdate);
        }

        /// <summary>
        /// Create the GARRALIAChecker folder.
        /// </summary>
        static public void CreateCheckerUpdateFolder()
        {
            try
            {
                string checkerUpdateFolder = GetCheckerUpdateFolder();

                if (!Directory.Exists(checkerUpdateFolder))
                {
                    Directory.CreateDirectory(checkerUpdateFolder);
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// Creates the Update folder in the application storage directory
        /// </summary>
        static public void CreateUpdateFolder(string appName = null)
        {
            try
            {
                string updateFolder = ((appName != null) ? GetSaveStorageFolder(appName) : GetSaveStorageFolder()) + @"Update";

                if (!Directory.Exists(updateFolder))
                {
                    Directory.CreateDirectory(updateFolder);
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// Creates the Resources folder in the application storage directory
        /// </summary>
        static public void CreateResourcesFolder(string appName = null)
        {
            try
            {
                string resourcesFolder = ((appName != null) ? GetSaveStorageFolder(appName) : GetSaveStorageFolder()) + @"Resources";

                if (!Directory.Exists(resourcesFolder))
                {
                    Directory.CreateDirectory(resourcesFolder);
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }


        /// <summary>
        /// Return the string path for the Update folder located in the application storage directory.
        /// </summary>
        /// <returns></returns>
        public static string GetUpdateFolder()
        {
            return Path.Combine(GetSaveStorageFolder(), @"Update");
        }

        /// <summary>
        /// Return the string path for the Resources folder located in the application storage directory.
        /// </summary>
        /// <returns></returns>
        static public string GetResourcesFolder()
        {
            return Path.Combine(GetSaveStorageFolder(), @"Resources");
        }


        /// <summary>
        /// Copy the GARRALIA Checker files in [BIN] directory.
        /// </summary>
        static public void CreateGARRALIACheckerInBin()
        {
            try
            {
                string BaseDirectory = System.AppDomain.CurrentDomain.BaseDirectory;
                string SUBSTRING_SEARCH = "GARRALIADynamicUpdate";
                int index = BaseDirectory.LastIndexOf(SUBSTRING_SEARCH);

                string source_path = string.Empty;
                if (index != -1)
                {
                    source_path = System.IO.Path.Combine(BaseDirectory.Substring(0, index + SUBSTRING_SEARCH.Length), @"Resources\GARRALIAChecker");
                }

                if (!Directory.Exists(BaseDirectory + @"Resources\GARRALIAChecker"))
                {
                    Directory.CreateDirectory(BaseDirectory + @"Resources\GARRALIAChecker");
                }

                // source_path stays empty when the base directory has no "GARRALIADynamicUpdate"
                // segment, and GetFiles then throws on the empty path.
                string[] files = Directory.GetFiles(source_path, "*.*", SearchOption.AllDirectories);

                foreach (var file in files)
                {
                    // Swapping the source prefix for the target keeps each file's subfolder
                    // layout. The copy overwrites existing files.
                    string target_file = file.Replace(source_path, System.IO.Path.Combine(BaseDirectory, @"Resources\GARRALIAChecker"));
                    Directory.CreateDirectory(Path.GetDirectoryName(target_file));
                    File.Copy(file, target_file, true);
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// Gets the library name
        /// </summary>
        /// <returns></returns>
        static public string GetAppName()
        {
            string APPNAME = string.Empty;
            // _appConfig_ may still be null here, in which case GetAppSetting opens the
            // executable's configuration.
            APPNAME = GetAppSetting("APPNAME", _appConfig_);
            // If it is not found, use the value set by SetAppName

            if (APPNAME == string.Empty)
            {
                // This fallback is null if SetAppName was never called.
                APPNAME = appName_;
            }

            return APPNAME;
        }

        /// <summary>
        /// Gets the MD5 hash from a string
        /// </summary>
        /// <param name="input">string</param>
        /// <returns>MD5 hash</returns>
        public static string GetMD5Hash(string input)
        {
            MD5CryptoServiceProvider md5Hasher = new MD5CryptoServiceProvider();

            byte[] hashedBytes = System.Text.Encoding.UTF8.GetBytes(input);
            // The digest is taken over the UTF-8 bytes and written as 32 lowercase hex characters.
            hashedBytes = md5Hasher.ComputeHash(hashedBytes);

            StringBuilder strB = new StringBuilder();

            foreach (byte b in hashedBytes)
            {
                strB.Append(b.ToString("x2").ToLower());
            }
            
            return strB.ToString();
        }

        /// <summary>
        /// Plays the wave file from stream
        /// </summary>
        /// <param name="_file"></param>
        static public void PlayWaveFile(Stream _file)
        {
            try
            {
                SoundPlayer player = new SoundPlayer();
                player.Stream = _file;
                // The outer catch ensures a missing or unreadable sound never reaches the caller.
                player.Play();

                player.Dispose();
            }
            catch { }
        }

        /// <summary>
        /// Plays the wave file from path
        /// </summary>
        /// <param name="_fileLocation"></param>
        static public void PlayWaveFile(string _fileLocation)
        {
            try
            {
                SoundPlayer player = new SoundPlayer();
                player.SoundLocation = _fileLocation;
                player.Play();

                player.Dispose();
            }
            catch { }
        }

        /// <summary>
        /// Pings an IPv4 network address
        /// </summary>
        /// <param name="_address">IP address to ping</param>
        /// <returns>Result of the ping action</returns>
        static public System.Net.NetworkInformation.PingReply Ping(string _address)
        {
            using (System.Net.NetworkInformation.Ping pingSender = new System.Net.NetworkInformation.Ping())
            {
                // Create a buffer of 32 bytes of data to be transmitted.
                PingOptions options = new PingOptions();
                options.DontFragment = true;
                string data = "aaaaaaaaaaaaaaaaaaaaaaaaaaaaaaaa";
                byte[] buffer = System.Text.Encoding.ASCII.GetBytes(data);
                int timeout = 1000; //Timeout for T-Sonic 1 seconds

                // A 32-byte payload is sent with fragmentation disallowed and a 1000 ms timeout.
                return pingSender.Send(_address, timeout, buffer, options);
            }
        }

        /// <summary>
        /// Method which gets the current datetime in string format for a file name
        /// </summary>
        /// <returns>DateTimeString</returns>
        static public string GetDateTimeStringForFile()
        {
            System.DateTime _now = System.DateTime.Now;
            // Each field is zero-padded to two digits, and h, m and s replace colons so the result
            // is valid in a file name.
            return String.Format("{0}-{1,2:00}-{2,2:00}_{3,2:00}h{4,2:00}m{5,2:00}s",
                _now.Year, _now.Month, _now.Day, _now.Hour, _now.Minute, _now.Second);
        }

        static public string GetLastTSonic9BLEVersion()
        {
            string updateFolder = System.IO.Path.Combine(new string[] { AppDomain.CurrentDomain.BaseDirectory + @"Resources\T-Sonic9" });
            string versionAvailable = string.Empty;
            if (Directory.Exists(updateFolder))
            {
                string[] versions = Directory.GetFiles(updateFolder, "*.bru");
                if (versions.Count() > 0)
                {
                    // The search starts from version 0.0, so a file named exactly 0.0 is never
                    // selected. If no file qualifies, the result is empty.
                    Version maxVersion = new Version();
                    for (int i = 0; i < versions.Length; i++)
                    {
                        string[] tableVersion = Path.GetFileName(versions[i]).Split('-');

                        if (tableVersion.Count() > 0)
                        {
                            // new Version throws if the text before the first '-' is not a version
                            // such as 1.2.3.
                            Version versionFile = new Version(tableVersion[0]);

                            if (versionFile > maxVersion)
                            {
                                versionAvailable = tableVersion[0];
                                maxVersion = versionFile;
                            }
                        }
                    }
                }
            }
            return versionAvailable;
        }

        static public string GetLastGARRALIA340BLEVersion()
        {
            // This folder sits beside the entry assembly, not in the storage folder returned by
            // GetUpdateFolder.
            string updateFolder = Path.GetDirectoryName(Assembly.GetEntryAssembly().Location) + @"\Update";
            if (Directory.Exists(updateFolder))
            {
                string[] versions = Directory.GetFiles(updateFolder, "*.bru");
                if (versions.Count() > 0)
                {
                    // Files are ordered by the Version parsed from the name text before the first
                    // '-'. Comparison is numeric, so 1.10.0 ranks above 1.9.0. A name whose prefix
                    // is not a version makes the Version constructor throw.
                    string[] tableVersion = Path.GetFileName(versions.OrderByDescending(v => new Version(Path.GetFileName(v).Split('-')[0])).First()).Split('-');
                    if (tableVersion.Count() > 0)
                    {
                        return tableVersion[0];
                    }
                }
            }
            return string.Empty;
        }

        /// <summary>
        /// Start the application BlueTooth Update.
        /// </summary>
        /// <param name="devFamilyType"></param>
        public static void StartBluetoothUpdate(DeviceFamilyType devFamilyType)
        {
            string directory = string.Empty;
            Process process = new Process();

            if (devFamilyType == DeviceFamilyType.TSONIC9)
            {
                directory = @"Resources\T-Sonic9";
             
            }
            else if (devFamilyType == DeviceFamilyType.GARRALIA340)
            {
                // The leading separator matters because this value is concatenated onto
                // BaseDirectory, not combined with it.
                directory = @"\Update";
            }

            if (directory != string.Empty)
            {
                // Path.Combine with a single element returns that element as is, so the
                // concatenation alone builds this path.
                process.StartInfo.WorkingDirectory = Path.Combine(new string[] { AppDomain.CurrentDomain.BaseDirectory + directory });
                process.StartInfo.FileName = "nBP.exe";
                try
                {
                    process.Start();
                    // This blocks the calling thread until nBP.exe exits. Family types other than
                    // the two above start nothing.
                    process.WaitForExit();
                }
                catch (Exception ex)
                {
                    throw ex;
                }
                finally
                {
                    process.Dispose();
                }
            }
        }


        public static string GetFolderInProject(string currentDomain, string pathFolder)
        {
            string SUBSTRING_SEARCH = @"RapsodyBox";
            if (currentDomain.Contains(SUBSTRING_SEARCH))
            {
                int index = currentDomain.LastIndexOf(SUBSTRING_SEARCH);
                if (index != -1)
                {
                    // Everything after the last "RapsodyBox" is cut off before pathFolder is
                    // appended. For example, C:\src\RapsodyBox\bin\Debug with Resources gives
                    // C:\src\RapsodyBox\Resources. The match is case-sensitive.
                    currentDomain = currentDomain.Substring(0, index + SUBSTRING_SEARCH.Length) + "\\" + pathFolder;
                }
            }
            else
            {
                currentDomain = currentDomain + "\\" + pathFolder;
            }

            return currentDomain;
        }

    }
}
