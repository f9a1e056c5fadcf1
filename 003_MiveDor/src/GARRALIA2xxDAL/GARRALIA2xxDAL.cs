/*
 * Answers whether a device database file holds any measurement rows, through one SQLiteDAL whose
 * connection opens on the first query and stays open until Dispose closes it.
 */
using System;
using System.Collections.Generic;
using System.Data.SQLite;
using GARRALIA2xxDAL.SQLite;

namespace GARRALIA2xxDAL
{
    /// <summary>
    /// Questions about a device database file as a whole
    /// </summary>
    public class GARRALIA2xxDAL : IDisposable
    {
        private SQLiteDAL m_sqliteDAL;

        public GARRALIA2xxDAL(string path)
        {
            m_sqliteDAL = new SQLiteDAL(path);
        }

        /// <summary>
        /// True when any measurement table (tbl_tran_measur_*) holds a row
        /// </summary>
        public bool ContainsMeasurements()
        {
            List<string> tables = new List<string>();
            // Table names are gathered into a list, and this reader is disposed before any
            // per-table query runs on the same connection.
            using (SQLiteDataReader reader = m_sqliteDAL.ExecuteReader("SELECT name FROM sqlite_master WHERE type='table' AND name LIKE 'tbl_tran_measur_%';"))
            {
                while (reader.Read())
                {
                    tables.Add(reader.GetString(0));
                }
            }
            foreach (string table in tables)
            {
                // Stops at the first table with a row; with no matching table, or only empty ones,
                // the method returns false.
                using (SQLiteDataReader reader = m_sqliteDAL.ExecuteReader(string.Format("SELECT 1 FROM {0} LIMIT 1;", table)))
                {
                    if (reader.Read())
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        public void Dispose()
        {
            // Does nothing when no query ever ran; a query after this would open a new connection.
            m_sqliteDAL.CloseDataBase();
        }
    }
}
