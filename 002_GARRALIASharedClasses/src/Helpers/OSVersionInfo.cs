using System;

namespace GARRALIA.SharedClasses.Helpers
{
    /// <summary>
    /// Information about the operating system the application runs on
    /// </summary>
    public static class OSVersionInfo
    {
        /// <summary>
        /// Name of the operating system
        /// </summary>
        public static string Name
        {
            get { return System.Environment.OSVersion.Platform.ToString(); }
        }

        /// <summary>
        /// 32 or 64 bit operating system
        /// </summary>
        public static int OSBitNum
        {
            get { return System.Environment.Is64BitOperatingSystem ? 64 : 32; }
        }

        /// <summary>
        /// Edition of the operating system (empty when unknown)
        /// </summary>
        public static string Edition
        {
            get { return string.Empty; }
        }

        /// <summary>
        /// Installed service pack (empty when none)
        /// </summary>
        public static string ServicePack
        {
            get { return System.Environment.OSVersion.ServicePack; }
        }

        /// <summary>
        /// Full version of the operating system
        /// </summary>
        public static string VersionString
        {
            get { return System.Environment.OSVersion.Version.ToString(); }
        }
    }
}
