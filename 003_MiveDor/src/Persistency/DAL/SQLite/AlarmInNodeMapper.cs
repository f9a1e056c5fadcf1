/*
 * Manages only the SQLite table behind AlarmInNode: RecreateTable drops and recreates it through a
 * SQLiteDAL that the mapper owns, and CloseDatabase closes that SQLiteDAL. Every Get,
 * GetFromStorage, Set and Remove overload throws NotImplementedException whatever its arguments.
 * As a result, reading or writing AlarmInNode objects through this mapper always fails, and only
 * the schema members do any work.
 */
using System;
using System.Collections.Generic;
using SingletonLogger.Logger;


namespace Persistency.DAL.SQLite
{
    /// <summary>
    /// Mapper for persisting and fetching AlarmInNode model objects
    /// </summary>
    internal class AlarmInNodeMapper : PersistenceLayerMapper
    {
        #region Attributes

        // This is used to discriminate between classes while 
        // triggered from the persistence layer
        private static string m_className = "AlarmInNode";

        /// <summary>
        /// Created in the constructor and used by CreateTable and DropTable, then closed by
        /// CloseDatabase.
        /// </summary>
        private SQLiteDAL m_sqliteDAL;

        //Table name
        private string m_tableName = @"tbl_mast_alarminnode";


        #endregion


        #region Constructors

        public AlarmInNodeMapper()
        {
            m_sqliteDAL = new SQLiteDAL();
        }

        /// <summary>
        /// Hands the database argument to SQLiteDAL unchanged.
        /// </summary>
        public AlarmInNodeMapper(string database)
        {
            m_sqliteDAL = new SQLiteDAL(database);
        }

        #endregion


        #region Properties

        /// <summary>
        /// Static, so the discriminator name can be read without creating a mapper.
        /// </summary>
        public static string className
        {
            get { return AlarmInNodeMapper.m_className; }
        }
        #endregion

        #region Functions

        /// <summary>
        /// This and each data-access member down to Set throws NotImplementedException for any
        /// arguments.
        /// </summary>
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

        public List<object> GetFromStorage(object entity, object filterObj1, object filterObj2)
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

        /// <summary>
        /// Drops, then creates. A drop failure is logged as a warning and ignored, but a create
        /// failure is logged as an error and rethrown, since the table may then be missing.
        /// </summary>
        public override void RecreateTable()
        {
            try { DropTable(); }
            catch (Exception e) { Log.Instance.LogMsg(e.Message, Log.Level.Warning); }
            try { CreateTable(); }
            catch (Exception e) { Log.Instance.LogMsg(e.Message, Log.Level.Error); throw e; }
        }

        public void CreateTable()
        {
            string strSQLQuery = null;
            try
            {
                // Each row links an ah_id to a node_id, both NOT NULL, under an an_id assigned by
                // AUTOINCREMENT. Without IF NOT EXISTS, this statement fails when the table
                // already exists, which is why RecreateTable drops first.
                strSQLQuery = 
                string.Format(
                "CREATE TABLE {0} (an_id " +
                "integer PRIMARY KEY AUTOINCREMENT, " +
                " ah_id integer NOT NULL, " +
                " node_id integer NOT NULL);"
                , m_tableName);
                m_sqliteDAL.ExecuteNonQuery(strSQLQuery, true);
            }
            catch (Exception e)
            {
                // Wraps the failure together with the SQL text that caused it.
                throw new Exception(string.Format("Exception during query {0}: {1}", strSQLQuery, e.Message));
            }
        }

        public void DropTable()
        {
            string strSQLQuery = null;
            try
            {
                // IF EXISTS makes the drop succeed on a database that lacks the table.
                strSQLQuery = string.Format(@"DROP TABLE IF EXISTS {0};", m_tableName);
                m_sqliteDAL.ExecuteNonQuery(strSQLQuery, true);
            }
            catch (Exception e)
            {
                throw new Exception(string.Format("Exception during remove of table {0}: {1}", strSQLQuery, e.Message));
            }
        }

        /// <summary>
        /// Closes the SQLiteDAL this mapper created in its constructor.
        /// </summary>
        public override void CloseDatabase()
        {
            m_sqliteDAL.CloseDataBase();
        }
        #endregion
    }
}
