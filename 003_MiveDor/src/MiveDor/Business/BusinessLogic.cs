/*
 * Holds folder paths read from BLShared once, when the class is first used, and exposes them
 * through read-only properties. It also picks the shared public folder based on the Windows
 * version.
 */
namespace MiveDor.Business
{
    using MiveDor.Tools;
    using System;

    internal static class BusinessLogic
    {
        public static string m_DynamicUpdateFolder = BLShared.DataDumpFolder;
        private static string m_UpdateFolder = BLShared.UpdateFolder;
        private static string m_LoggerFolder = BLShared.p_LogFolder;
        /// <summary>
        /// Built from BLShared.DataDumpFolder when the type initializes, so assigning
        /// m_DynamicUpdateFolder later does not change this path.
        /// </summary>
        private static string m_ProxySettingFileName = (BLShared.DataDumpFolder + @"\ProxyConfig.xml");

        public static string GetAllUsersPublicFolder()
        {
            // Major version 6 and up is Vista or later, where %PUBLIC% exists; older systems fall
            // back to %ALLUSERSPROFILE%.
            if (Environment.OSVersion.Version.Major > 5)
            {
                return Environment.ExpandEnvironmentVariables("%PUBLIC%");
            }
            return Environment.ExpandEnvironmentVariables("%ALLUSERSPROFILE%");
        }

        public static string p_DynamicUpdateFolder
        {
            get
            {
                return m_DynamicUpdateFolder;
            }
        }

        public static string p_LoggerFolder
        {
            get
            {
                return m_LoggerFolder;
            }
        }

        public static string p_ProxySettingFileName
        {
            get
            {
                return m_ProxySettingFileName;
            }
        }

        public static string p_UpdateFolder
        {
            get
            {
                return m_UpdateFolder;
            }
        }
    }
}
