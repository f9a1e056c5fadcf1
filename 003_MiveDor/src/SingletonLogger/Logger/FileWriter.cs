using System;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Text;
using GARRALIA.SharedClasses.Helpers;

namespace SingletonLogger.Logger
{
    /// <summary>
    /// Writes a data dump (the XML report with its stylesheet link) into a report file and shows it
    /// </summary>
    public class FileWriter
    {
        private StreamWriter m_writer;
        private string m_fileName;

        /// <summary>
        /// Creates (or overwrites) the report file the dump is written to
        /// </summary>
        /// <returns>false when the file cannot be created</returns>
        public bool CreateReportFile(string fileName)
        {
            // Closes any writer left from an earlier call, so that file is released before the
            // field is overwritten.
            Terminate();
            try
            {
                // GetFullPath lets a bare file name resolve to the current folder. CreateDirectory
                // does nothing when the folder already exists.
                Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(fileName)));
                // false truncates an existing file. UTF-8 matches the encoding that the XML header
                // of the dump declares.
                m_writer = new StreamWriter(fileName, false, Encoding.UTF8);
                m_fileName = fileName;
                return true;
            }
            catch (Exception ex)
            {
                // The failure is logged and reported through the return value, not thrown.
                // m_writer stays null, so the next DumpMsg tries a new file.
                Log.Instance.LogMsg(string.Format("Report file {0} could not be created: {1}", fileName, ex.Message), Log.Level.Error);
                return false;
            }
        }

        /// <summary>
        /// Writes the dump; without a report file it goes to a new file in the Log folder
        /// </summary>
        public void DumpMsg(string dump)
        {
            if (m_writer == null)
            {
                // The timestamp gives each fallback dump a file name of its own in the Log folder.
                if (!CreateReportFile(Path.Combine(MiveDor.Tools.BLShared.p_LogFolder, "dump_" + General.GetTimeStamp() + ".xml")))
                {
                    throw new IOException("The dump file could not be created in " + MiveDor.Tools.BLShared.p_LogFolder);
                }
            }
            m_writer.Write(dump);
            // Flushed after every write, so the file is complete on disk while it stays open for
            // further dumps.
            m_writer.Flush();
        }

        /// <summary>
        /// Opens the report file in the program associated with it
        /// </summary>
        public void ViewDump()
        {
            if (m_writer != null)
            {
                // Flushes without closing, so the viewer sees everything written and later dumps
                // can still be appended.
                m_writer.Flush();
            }
            ViewDump(m_fileName);
        }

        /// <summary>
        /// Opens a report file (XML or Excel) in the program associated with it
        /// </summary>
        public static void ViewDump(string fileName)
        {
            try
            {
                Process.Start(fileName);
            }
            catch (Win32Exception ex)
            {
                // no program is associated with the file (Mono opens no documents): it stays where it was written
                Log.Instance.LogMsg("Cannot show " + fileName + ": " + ex.Message, Log.Level.Warning);
            }
        }

        /// <summary>
        /// Closes the report file
        /// </summary>
        public void Terminate()
        {
            if (m_writer != null)
            {
                // Setting the field to null marks that there is no report file. A second Terminate
                // then does nothing, and DumpMsg creates a new file.
                m_writer.Close();
                m_writer = null;
            }
        }

        /// <summary>
        /// The report file
        /// </summary>
        public string p_FileName
        {
            get { return m_fileName; }
        }
    }
}
