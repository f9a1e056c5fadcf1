using System.Data.SQLite;

namespace GARRALIA2xxDAL.SQLite
{
    /// <summary>
    /// Access to one SQLite database file through one connection, opened on first use
    /// </summary>
    public class SQLiteDAL
    {
        private string m_path;
        private SQLiteConnection m_connection;

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="path">database file</param>
        public SQLiteDAL(string path)
        {
            m_path = path;
        }

        private SQLiteConnection p_connection
        {
            get
            {
                if (m_connection == null)
                {
                    m_connection = new SQLiteConnection("Data Source=" + m_path + ";Version=3;");
                    m_connection.Open();
                }
                return m_connection;
            }
        }

        /// <summary>
        /// Runs a query and returns its rows; the reader stays valid until it or the database is closed
        /// </summary>
        public SQLiteDataReader ExecuteReader(string query)
        {
            using (SQLiteCommand command = new SQLiteCommand(query, p_connection))
            {
                return command.ExecuteReader();
            }
        }

        /// <summary>
        /// Runs a statement
        /// </summary>
        /// <param name="closeDatabase">close the database afterwards</param>
        /// <returns>number of rows changed</returns>
        public int ExecuteNonQuery(string query, bool closeDatabase)
        {
            int id = 0;
            return ExecuteNonQuery(query, closeDatabase, ref id);
        }

        /// <summary>
        /// Runs a statement and gives the id of the last inserted row
        /// </summary>
        public int ExecuteNonQuery(string query, bool closeDatabase, ref int id)
        {
            int rows;
            using (SQLiteCommand command = new SQLiteCommand(query, p_connection))
            {
                rows = command.ExecuteNonQuery();
            }
            id = (int)m_connection.LastInsertRowId;
            if (closeDatabase)
            {
                CloseDataBase();
            }
            return rows;
        }

        /// <summary>
        /// Runs a statement and closes the database
        /// </summary>
        public int ExecuteNonQueryQueue(string query)
        {
            return ExecuteNonQuery(query, true);
        }

        /// <summary>
        /// Closes the connection (and its open readers)
        /// </summary>
        public void CloseDataBase()
        {
            if (m_connection != null)
            {
                m_connection.Close();
                m_connection = null;
            }
        }
    }
}
