namespace MiveDor.Base
{
    public class FTPFile
    {
        #region members
        /// <summary>
        /// Both fields stay null until the second constructor or the properties set them, so
        /// callers reading them must handle null.
        /// </summary>
        private string m_filePath = null;
        private string m_fileName = null;
        #endregion
        #region public members
        #region Construction
        public FTPFile()
        {
        }
        /// <summary>
        /// Stores both arguments unchecked, so null or empty values pass straight through.
        /// </summary>
        public FTPFile(string filePath, string fileName)
        {
            m_filePath = filePath;
            m_fileName = fileName;
        }

        #endregion

        /// <summary>
        /// Setting this replaces any path given to the constructor.
        /// </summary>
        public string p_filePath
        {
            get { return m_filePath; }
            set { m_filePath = value; }
        }
        public string p_fileName
        {
            get { return m_fileName; }
            set { m_fileName = value; }
        }
        #endregion
    }
}
