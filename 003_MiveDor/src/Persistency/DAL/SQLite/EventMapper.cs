/*
 * Manages the SQLite table for node events by building DROP and CREATE statements for a fixed
 * table name and running them through this mapper's own SQLiteDAL. RecreateTable calls DropTable
 * and then CreateTable. A drop failure is only logged as a warning so that creation still runs,
 * while a create failure is logged as an error and rethrown. Both helpers wrap failures in a new
 * Exception carrying the SQL text, and CloseDatabase passes closing on to that same SQLiteDAL.
 */
using System;
using System.Collections.Generic;
using System.Data.SQLite;
using Persistency.DAL;

namespace Persistency.DAL.SQLite
{
    internal class EventMapper : PersistenceLayerMapper
    {
        /// <summary>
        /// Each EventMapper owns one; the constructors pick the default or a named database.
        /// </summary>
        private SQLiteDAL m_sqliteDAL;
        /// <summary>
        /// Static, so the className property gives the same value without an instance.
        /// </summary>
        private static string m_className = "Event";
        /// <summary>
        /// Spliced unquoted into both statements, so it must remain a plain SQLite identifier.
        /// </summary>
        private string m_tableName = "tbl_mast_events";

        /// <summary>
        /// Default constructor
        /// </summary>
        public EventMapper()
        {
            m_sqliteDAL = new SQLiteDAL();
        }

        /// <summary>
        /// Constructor with custom databse connection
        /// </summary>
        /// <param name="database"></param>
        public EventMapper(string database)
        {
            m_sqliteDAL = new SQLiteDAL(database);
        }

        public override List<Object> Get()
        {
            throw new NotImplementedException("Not Implemented");
        }

        public override List<Object> Get(object entity)
        {
            throw new NotImplementedException("Not Implemented");
        }

        public override List<Object> Get(object entity, object filterObj)
        {
            throw new NotImplementedException("Not Implemented");
        }

        public override List<Object> Get(object entity, object filterObj1, object filterObj2)
        {
            throw new NotImplementedException("Not Implemented");
        }

        public List<Object> GetFromStorage(object entity, object filterObj1, object filterObj2)
        {
            throw new NotImplementedException("Not Implemented");
        }

        public override object GetFromStorage(Guid guid)
        {
            throw new NotImplementedException("Not Implemented");
        }

        public override void Remove(object obj, bool isRealDelete)
        {
            throw new NotImplementedException("Not Implemented");
        }

        public override void Remove(object obj, object objFilter, bool isRealDelete)
        {
            throw new NotImplementedException("Not Implemented");
        }

        public override void Set(object obj)
        {
            throw new NotImplementedException("Not Implemented");
        }

        public override void RecreateTable()
        {
            try
            {
                DropTable();
            }
            catch (Exception e)
            {
                SingletonLogger.Logger.Log.Instance.LogMsg(e.Message, SingletonLogger.Logger.Log.Level.Warning);
            }
            try
            {
                // Rethrown after logging so callers learn the table may be missing, since the drop
                // may already have run.
                CreateTable();
            }
            catch (Exception e)
            {
                SingletonLogger.Logger.Log.Instance.LogMsg(e.Message, SingletonLogger.Logger.Log.Level.Error);
                throw e;
            }
        }

        public void CreateTable()
        {
            string sql = null;
            try
            {
                // node_id and event_desc are NOT NULL, so an insert lacking either fails.
                // event_date may be null, and SQLite assigns event_id.
                sql = string.Format("CREATE TABLE {0} (event_id integer PRIMARY KEY AUTOINCREMENT, node_id integer NOT NULL, event_desc varchar(50) NOT NULL, event_date datetime);", m_tableName);
                m_sqliteDAL.ExecuteNonQuery(sql, true);
            }
            catch (Exception e)
            {
                // sql is still set here, because the format call comes before the statement runs.
                throw new Exception(string.Format("Exception during query {0}: {1}", sql, e.Message));
            }
        }

        public void DropTable()
        {
            string sql = null;
            try
            {
                // With IF EXISTS a missing table is not an error, so only real failures reach the
                // catch.
                sql = string.Format("DROP TABLE IF EXISTS {0};", m_tableName);
                m_sqliteDAL.ExecuteNonQuery(sql, true);
            }
            catch (Exception e)
            {
                throw new Exception(string.Format("Exception during remove of table {0}: {1}", sql, e.Message));
            }
        }

        public override void CloseDatabase()
        {
            m_sqliteDAL.CloseDataBase();
        }


        /// <summary>
        /// Returns the ClassName
        /// </summary>
        public static string className
        {
            get
            {
                return m_className;
            }
        }
    }
}
