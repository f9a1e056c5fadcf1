using GARRALIA2xxDAL.SQLite;
using System.Windows.Forms;

namespace MiveDor.DAL
{
    /// <summary>
    /// SQLite specific DAL
    /// </summary>
    class SQLiteDAL : GARRALIA2xxDAL.SQLite.SQLiteDAL
    {

        static string m_defaultDbPath = System.IO.Path.Combine(MiveDor.Tools.BLShared.DataDumpFolder, "static.db");

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="database">database switch between empty and non-empty database</param>
        public SQLiteDAL(string database)
            : base(database)
        {
        }

        /// <summary>
        /// default constructor (non-empty database)
        /// </summary>
        public SQLiteDAL()
            : base(m_defaultDbPath)
        {
        }

    }
}
