/*
 * Manages the lifecycle of one SQLite table that holds logbook entries, sending its DDL statements
 * through an SQLiteDAL instance chosen at construction. Recreating the table drops it and then
 * creates it with a fixed schema. Failures in either step are logged through the singleton logger.
 */
using System;
using System.Collections.Generic;
using System.Data.SQLite;
using Persistency.Model;
using Persistency.ExportToExcel;



namespace Persistency.DAL.SQLite
{
    class LogbookMapper : PersistenceLayerMapper
    {
        /// <summary>
        /// Every statement this mapper issues goes through this object, and CloseDatabase closes
        /// its connection.
        /// </summary>
        private SQLiteDAL m_sqliteDAL;
        private string m_tableName = "tbl_mast_logbook";

        public LogbookMapper()
        {
            m_sqliteDAL = new SQLiteDAL();
        }

        /// <summary>
        /// The database argument is handed to SQLiteDAL, and the parameterless constructor leaves
        /// the choice to SQLiteDAL's own default.
        /// </summary>
        public LogbookMapper(string database)
        {
            m_sqliteDAL = new SQLiteDAL(database);
        }

        public override List<object> Get() { throw new NotImplementedException("Not Implemented"); }

        public override List<object> Get(object entity) { throw new NotImplementedException("Not Implemented"); }

        public override List<object> Get(object entity, object filterObj) { throw new NotImplementedException("Not Implemented"); }

        public override List<object> Get(object entity, object filterObj1, object filterObj2) { throw new NotImplementedException("Not Implemented"); }

        public List<object> GetFromStorage(object entity, object filterObj1, object filterObj2) { throw new NotImplementedException("Not Implemented"); }

        public override object GetFromStorage(Guid guid) { throw new NotImplementedException("Not Implemented"); }

        public override void Remove(object obj, bool isRealDelete) { throw new NotImplementedException("Not Implemented"); }

        public override void Remove(object obj, object objFilter, bool isRealDelete) { throw new NotImplementedException("Not Implemented"); }

        public override void Set(object obj) { throw new NotImplementedException("Not Implemented"); }

        /// <summary>
        /// A failed drop is only logged as a warning, so creation is still tried. A failed create
        /// is logged as an error and rethrown, so the caller learns the table may not exist.
        /// </summary>
        public override void RecreateTable()
        {
            try
            {
                DropTable();
            }
            catch (Exception ex)
            {
                SingletonLogger.Logger.Log.Instance.LogMsg(ex.Message, SingletonLogger.Logger.Log.Level.Warning);
            }

            try
            {
                CreateTable();
            }
            catch (Exception ex)
            {
                SingletonLogger.Logger.Log.Instance.LogMsg(ex.Message, SingletonLogger.Logger.Log.Level.Error);
                throw ex;
            }
        }

        public void CreateTable()
        {
            string sqlQuery = null;
            try
            {
                // Because session is the primary key, two rows with the same session timestamp are
                // rejected. op_id holds an integer per session.
                sqlQuery = string.Format("CREATE TABLE {0} (session datetime PRIMARY KEY, op_id INTEGER);", this.m_tableName);

                this.m_sqliteDAL.ExecuteNonQuery(sqlQuery, true);
            }
            catch (Exception e)
            {
                // Only the message of the inner exception is kept, prefixed with the full
                // statement text.
                throw new Exception(string.Format("Exception during query {0}: {1}", sqlQuery, e.Message));
            }
        }

        public void DropTable()
        {
            string sqlQuery = null;
            try
            {
                // IF EXISTS makes dropping an absent table succeed, so recreating on a fresh
                // database goes straight to creation.
                sqlQuery = string.Format("DROP TABLE IF EXISTS {0};", this.m_tableName);

                this.m_sqliteDAL.ExecuteNonQuery(sqlQuery, true);
            }
            catch (Exception e)
            {
                throw new Exception(string.Format("Exception during remove of table {0}: {1}", sqlQuery, e.Message));
            }
        }

        public override void CloseDatabase()
        {
            this.m_sqliteDAL.CloseDataBase();
        }

        /// <summary>
        /// This is a fixed read-only name exposed through the static className property.
        /// </summary>
        private static string m_className = "Logbook";
        public static string className { get { return m_className; } }
    }
}
