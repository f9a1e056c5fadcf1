using System;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using GARRALIA.SharedClasses.Helpers;

namespace SingletonLogger.Logger
{
    /// <summary>
    /// Logger that appends every message to a log file in the application's Log folder
    /// </summary>
    public class FileLogger : ILog
    {
        private StreamWriter m_writer;
        private string m_fileName;
        private bool m_active = true;

        public FileLogger()
            : this(Path.Combine(General.GetLogFolder(), "log_" + General.GetTimeStamp() + ".txt"))
        {
        }

        public FileLogger(string fileName)
        {
            m_fileName = fileName;
            Directory.CreateDirectory(Path.GetDirectoryName(m_fileName));
            m_writer = new StreamWriter(m_fileName, true);
            m_writer.AutoFlush = true;
        }

        /// <summary>
        /// The file this logger writes to
        /// </summary>
        public string p_FileName
        {
            get { return m_fileName; }
        }

        public void LogMsg(string logMessage, Log.Level level)
        {
            if (m_active && m_writer != null)
            {
                m_writer.WriteLine("{0:yyyy-MM-dd HH:mm:ss.fff} [{1}] {2}", DateTime.Now, level, logMessage);
            }
        }

        public void Terminate()
        {
            m_active = false;
            if (m_writer != null)
            {
                m_writer.Close();
                m_writer = null;
            }
        }

        public void Deactivate()
        {
            m_active = false;
        }

        /// <summary>
        /// Opens the log file in the program associated with it
        /// </summary>
        public void ViewLog()
        {
            if (m_writer != null)
            {
                m_writer.Flush();
            }
            try
            {
                Process.Start(m_fileName);
            }
            catch (Win32Exception ex)
            {
                // no program is associated with the file (Mono opens no documents): it stays where it was written
                Log.Instance.LogMsg("Cannot show " + m_fileName + ": " + ex.Message, Log.Level.Warning);
            }
        }

        public bool p_Status
        {
            get { return m_active; }
        }

        public override string ToString()
        {
            return "FileLogger";
        }
    }
}
