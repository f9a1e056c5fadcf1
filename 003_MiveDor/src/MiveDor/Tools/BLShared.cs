using System;
using System.Globalization;
using System.IO;
using System.Threading;
using GARRALIA.SharedClasses.Helpers;
using MiveDor.Properties;

namespace MiveDor.Tools
{
    /// <summary>
    /// Business logic shared by the forms: the user interface culture, the application folders and the IP address check
    /// </summary>
    public static class BLShared
    {
        /// <summary>
        /// Languages of the user interface and of the report layouts
        /// </summary>
        public static readonly string[] p_Languages = { "nl", "fr", "en", "de" };

        private static CultureInfo m_CurrentUICulture = Thread.CurrentThread.CurrentUICulture;
        private static CultureInfo m_CurrentCulture = Thread.CurrentThread.CurrentCulture;

        #region culture

        /// <summary>
        /// Sets the user interface culture to the language saved in the user settings,
        /// else to the system's language when it is one of the program's languages, else to English
        /// </summary>
        public static void SetUICulture()
        {
            string language = Settings.Default.Language;
            if (Array.IndexOf(p_Languages, language) < 0)
            {
                language = Thread.CurrentThread.CurrentUICulture.TwoLetterISOLanguageName;
            }
            if (Array.IndexOf(p_Languages, language) < 0)
            {
                language = "en";
            }
            m_CurrentUICulture = new CultureInfo(language);
            m_CurrentCulture = Thread.CurrentThread.CurrentCulture;
        }

        /// <summary>
        /// Culture of the user interface texts
        /// </summary>
        public static CultureInfo CurrentUICulture
        {
            get { return m_CurrentUICulture; }
        }

        /// <summary>
        /// Culture of the dates and numbers
        /// </summary>
        public static CultureInfo CurrentCulture
        {
            get { return m_CurrentCulture; }
        }

        #endregion

        #region folders

        /// <summary>
        /// Folder of the application data: Public\Documents\GARRALIA\MiveDor
        /// </summary>
        public static string DataDumpFolder
        {
            get { return General.GetSaveStorageFolder(typeof(BLShared).Assembly.GetName().Name); }
        }

        /// <summary>
        /// Default folder of the reports
        /// </summary>
        public static string ReportFolder
        {
            get { return Path.Combine(DataDumpFolder, "Reports"); }
        }

        /// <summary>
        /// Folder of the report layout files
        /// </summary>
        private static string LayoutFolder
        {
            get { return Path.Combine(ReportFolder, "Layout"); }
        }

        /// <summary>
        /// Folder of the downloaded updates
        /// </summary>
        public static string UpdateFolder
        {
            get { return Path.Combine(DataDumpFolder, "Update"); }
        }

        /// <summary>
        /// Folder of the log files
        /// </summary>
        public static string p_LogFolder
        {
            get { return Path.Combine(DataDumpFolder, "Log"); }
        }

        /// <summary>
        /// Return the text path for the folder All Users\Public
        /// </summary>
        public static string GetAllUsersPublicFolder()
        {
            return General.GetAllUsersPublicFolder();
        }

        public static void CreateDataDumpFolder()
        {
            CreateFolder(DataDumpFolder);
        }

        public static void CreateReportFolder()
        {
            CreateFolder(ReportFolder);
        }

        public static void CreateLayoutFolder()
        {
            CreateFolder(LayoutFolder);
        }

        public static void CreateLayoutLanguageFolder(string language)
        {
            CreateFolder(Path.Combine(LayoutFolder, language));
        }

        public static void CreateUpdateFolder()
        {
            CreateFolder(UpdateFolder);
        }

        /// <summary>
        /// Creates the folder when it does not exist yet
        /// </summary>
        public static void CreateFolder(string folderName)
        {
            if (!Directory.Exists(folderName))
            {
                Directory.CreateDirectory(folderName);
            }
        }

        #endregion

        #region IP address

        /// <summary>
        /// Checks an IPv4 address: four numbers from 0 to 255 separated by dots
        /// </summary>
        /// <exception cref="InvalidIPFormatException">not four parts</exception>
        /// <exception cref="InvalidIPValueException">a part is above 255</exception>
        /// <exception cref="InvalidIPException">a part is not a number</exception>
        public static bool isValidIP(string ipAddress)
        {
            string[] parts = ipAddress.Split('.');
            if (parts.Length != 4)
            {
                throw new InvalidIPFormatException();
            }
            for (int i = 0; i < parts.Length; i++)
            {
                int value;
                try
                {
                    value = int.Parse(parts[i], NumberStyles.None, CultureInfo.InvariantCulture);
                }
                catch (Exception ex)
                {
                    throw new InvalidIPException(ex);
                }
                if (value > 255)
                {
                    throw new InvalidIPValueException(i + 1);
                }
            }
            return true;
        }

        /// <summary>
        /// A part of the IP address is out of the range 0-255
        /// </summary>
        public class InvalidIPValueException : Exception
        {
            private int m_Position;

            public InvalidIPValueException(int position)
            {
                m_Position = position;
            }

            /// <summary>
            /// Position (1 to 4) of the wrong part
            /// </summary>
            public int Position
            {
                get { return m_Position; }
            }
        }

        /// <summary>
        /// The IP address is not made of four parts separated by dots
        /// </summary>
        public class InvalidIPFormatException : Exception
        {
        }

        /// <summary>
        /// The IP address cannot be read; the inner exception tells why
        /// </summary>
        public class InvalidIPException : Exception
        {
            public InvalidIPException(Exception innerException)
                : base(innerException.Message, innerException)
            {
            }
        }

        #endregion
    }
}
