/*
 * Manages the SQLite table that holds acoustic measurement rows through one SQLiteDAL instance,
 * which the constructor creates and the mapper keeps for its lifetime. RecreateTable is the path
 * that reaches the database: it calls DropTable, then CreateTable, and each builds its statement
 * from m_tableName and runs it through ExecuteNonQuery. A failed drop is only logged as a warning,
 * so creation is still tried. A failed creation is logged as an error and passed on to the caller.
 * CloseDatabase closes the connection through the same SQLiteDAL.
 */
using System;
using System.Collections.Generic;

using Persistency.Model;
using SingletonLogger.Logger;
namespace Persistency.DAL.SQLite
{
    /// <summary>
    /// This class provides mapping methods between AcousticBasic inmemory-objects and the corresponding DB-table.
    /// </summary>
    class AcousticBasicMapper : PersistenceLayerMapper
    {
        #region private members
        /// <summary>
        /// Set once by whichever constructor runs; the table statements and CloseDatabase all go
        /// through this instance.
        /// </summary>
        private SQLiteDAL m_sqliteDAL;
        /// <summary>
        /// Static, so className can be read without constructing a mapper.
        /// </summary>
        private static String m_className = "AcousticBasic";
        /// <summary>
        /// Inserted unquoted into the CREATE and DROP statements, so it must remain a valid SQLite
        /// identifier.
        /// </summary>
        private String m_tableName = "tbl_tran_measur_acousticbasic";

        #endregion
        #region public members
        /// <summary>
        /// Returns the className of this mapper class
        /// </summary>
        public static String className
        {
            get { return AcousticBasicMapper.m_className; }
        }
        #endregion

        #region Constructors & Destructors
        /// <summary>
        /// Constructor
        /// </summary>
        public AcousticBasicMapper()
        {
            m_sqliteDAL = new SQLiteDAL();
        }

        /// <summary>
        /// Passes the database argument straight to SQLiteDAL; the parameterless constructor leaves
        /// the database choice to SQLiteDAL.
        /// </summary>
        public AcousticBasicMapper(String database)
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
                // Dropping first lets CreateTable use a plain CREATE TABLE, which would fail if
                // the table were still present.
                DropTable();
            }
            catch (Exception ex)
            {
                // The drop error is logged and not rethrown, so the CreateTable attempt below
                // still runs.
                Log.Instance.LogMsg(ex.Message, Log.Level.Warning);
            }
            try
            {
                CreateTable();
            }
            catch (Exception ex)
            {
                // The creation error is logged and then rethrown, so the caller learns that the
                // table may not exist.
                Log.Instance.LogMsg(ex.Message, Log.Level.Error);
                throw ex;
            }
        }

        public void CreateTable()
        {
            String sQuery = null;
            try
            {
                // The statement has no IF NOT EXISTS clause, so it throws when the table is
                // present. AUTOINCREMENT on mes_id keeps SQLite from reusing ids of deleted rows.
                sQuery = String.Format("CREATE TABLE {0} (mes_id INTEGER PRIMARY KEY AUTOINCREMENT,node_id int,mes_flag bit(1),mes_softid varchar(6),mes_rms float,mes_peak float,mes_sensivity float,mes_datetime datetime,mes_senserial int,mes_instserial int,mes_senlcdate datetime,mes_inslcdate datetime);", m_tableName);
                m_sqliteDAL.ExecuteNonQuery(sQuery, true);
            }
            catch (Exception ex)
            {
                // The new message includes the failing statement text, but the original exception
                // is not attached as the inner exception.
                throw new Exception(String.Format("Exception during query {0}: {1}", sQuery, ex.Message)); ;
            }
        }

        public void DropTable()
        {
            String sQuery = null;
            try
            {
                // IF EXISTS makes dropping a missing table a no-op, so a fresh database does not
                // raise an error here.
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
            // Closes only this mapper's own SQLiteDAL; other mappers hold separate instances.
            m_sqliteDAL.CloseDataBase();
        }
        #endregion
    }
}
