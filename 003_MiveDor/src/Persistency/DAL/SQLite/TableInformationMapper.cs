/*
 * Maintains a small SQLite table of table ids and version numbers through a SQLiteDAL instance
 * that the constructor creates and the mapper keeps. RecreateTable first calls DropTable and then
 * CreateTable, and both pass a statement built from m_tableName to ExecuteNonQuery. If the drop
 * fails, the failure is logged as a warning and creation still runs. If creation fails, the
 * failure is logged as an error and rethrown. CloseDatabase closes the connection through the same
 * SQLiteDAL.
 */
using System;
using System.Collections.Generic;

using Persistency.Model;
using SingletonLogger.Logger;
using Persistency.DAL.SQLite;
namespace Persistency.DAL.SQLite
{
    /// <summary>
    /// This class provides mapping methods between TableInformation inmemory-objects and the corresponding DB-table.
    /// </summary>
    class TableInformationMapper : PersistenceLayerMapper
    {
        #region private members
        /// <summary>
        /// Assigned only in the constructors and used by every statement this mapper runs, as well
        /// as by CloseDatabase.
        /// </summary>
        private SQLiteDAL m_sqliteDAL;
        /// <summary>
        /// Static, so the className property can be read without creating a mapper.
        /// </summary>
        private static String m_className = "TableInformation";
        /// <summary>
        /// Formatted unquoted into the SQL text, so a rename must keep it a valid SQLite
        /// identifier.
        /// </summary>
        private String m_tableName = "tbl_table_information";

        #endregion
        #region public members
        /// <summary>
        /// Returns the className of this mapper class
        /// </summary>
        public static String className
        {
            get { return TableInformationMapper.m_className; }
        }
        #endregion

        #region Constructors & Destructors
        /// <summary>
        /// Constructor
        /// </summary>
        public TableInformationMapper()
        {
            m_sqliteDAL = new SQLiteDAL();
        }

        /// <summary>
        /// Hands the database argument unchanged to SQLiteDAL, while the parameterless constructor
        /// relies on SQLiteDAL's default.
        /// </summary>
        public TableInformationMapper(String database)
        {
            m_sqliteDAL = new SQLiteDAL(database);
        }
        #endregion

        #region IMapper Members
        public override List<object> Get()
        {
            throw new NotImplementedException("Not Implemented");
        }

        public override List<object> Get(object entity)
        {
            throw new NotImplementedException("Not Implemented");
        }

        public override List<object> Get(object entity, object filterObj)
        {
            throw new NotImplementedException("Not Implemented");
        }

        public override List<object> Get(object entity, object filterObj1, object filterObj2)
        {
            throw new NotImplementedException("Not Implemented");
        }

        public List<object> GetFromStorage(Object entity, Object filterObj1, Object filterObj2)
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
                // Removing the old table first is what allows the plain CREATE TABLE below to
                // succeed.
                DropTable();
            }
            catch (Exception ex)
            {
                // Logged as a warning and not rethrown, so a failed drop does not stop the create
                // step.
                Log.Instance.LogMsg(ex.Message, Log.Level.Warning);
            }
            try
            {
                CreateTable();
            }
            catch (Exception ex)
            {
                // Logged as an error and rethrown, so the caller sees that the table may not
                // exist.
                Log.Instance.LogMsg(ex.Message, Log.Level.Error);
                throw ex;
            }
        }

        public void CreateTable()
        {
            String sQuery = null;
            try
            {
                // Two columns: table_id is assigned by SQLite through AUTOINCREMENT, and
                // table_version is a plain integer. Without IF NOT EXISTS, this throws when the
                // table already exists.
                sQuery = String.Format("CREATE TABLE {0} (table_id INTEGER PRIMARY KEY AUTOINCREMENT, table_version int);",m_tableName);
                m_sqliteDAL.ExecuteNonQuery(sQuery, true);
            }
            catch (Exception ex)
            {
                // The message includes the full statement that failed; the original exception is
                // not chained as the inner exception.
                throw new Exception(String.Format("Exception during query {0}: {1}", sQuery, ex.Message)); ;
            }
        }

        public void DropTable()
        {
            String sQuery = null;
            try
            {
                // IF EXISTS lets this run on a database where the table has never been created,
                // without raising an error.
                sQuery = String.Format("DROP TABLE IF EXISTS {0};", m_tableName);
                m_sqliteDAL.ExecuteNonQuery(sQuery, true);
            }
            catch (Exception ex)
            {
                throw new Exception(String.Format("Exception during remove of table {0}: {1}", sQuery, ex.Message)); ;
            }
        }

        public override void CloseDatabase()
        {
            // Closes the connection held by this mapper's own SQLiteDAL instance.
            m_sqliteDAL.CloseDataBase();
        }
        #endregion
    }
}
