/*
 * Creates, drops and recreates the SQLite table tbl_table_information through an SQLiteDAL that
 * the constructor creates for this mapper alone. RecreateTable calls DropTable and then
 * CreateTable: a failed drop is logged as a warning and ignored, while a failed create is logged
 * as an error and thrown on to the caller.
 */
using System;
using System.Collections.Generic;
using Persistency.Model;
using SingletonLogger.Logger;

namespace MiveDor.DAL.SQLite
{
    /// <summary>
    /// Holds no row data of its own; its state is the DAL instance, the fixed table name and the
    /// static class name.
    /// </summary>
    class TableInformationMapper : PersistenceLayerMapper
    {
        /// <summary>
        /// Owned by this mapper alone and shared by CreateTable, DropTable and CloseDatabase.
        /// </summary>
        private SQLiteDAL m_sqliteDAL;
        /// <summary>
        /// Name of the database table
        /// </summary>
        private string m_tableName = "tbl_table_information";

        private static string m_className = "TableInformation";

        #region Constructors
        /// <summary>
        /// Default constructor
        /// </summary>
        public TableInformationMapper()
        {
            // The DAL picks its own default database, since no file name is passed.
            m_sqliteDAL = new SQLiteDAL();
        }

        /// <summary>
        /// Constructor with database filename as a parameter
        /// </summary>
        /// <param name="database"></param>
        public TableInformationMapper(string database)
        {
            // Every table statement of this mapper runs against the database named here.
            m_sqliteDAL = new SQLiteDAL(database);
        }

        #endregion

        #region Read Fucntions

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

        #endregion

        #region Write Functions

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

        #endregion

        #region Recreate and Table Functions

        /// <summary>
        /// The drop has to come first because CreateTable uses a plain CREATE TABLE, which fails
        /// when the table is already there.
        /// </summary>
        public override void RecreateTable()
        {
            try
            {
                DropTable();
            }
            catch (Exception ex)
            {
                // Only a warning, so creation goes ahead even if the drop failed.
                Log.Instance.LogMsg(ex.Message, Log.Level.Warning);
            }

            try
            {
                CreateTable();
            }
            catch (Exception ex)
            {
                // A failed create leaves the caller without the table, so after logging, the
                // exception goes back up to the caller.
                Log.Instance.LogMsg(ex.Message, Log.Level.Error);
                throw ex;
            }
        }

        //table_id,table_version
        public void CreateTable()
        {
            string sqlQuery=null;
            try
            {
                // AUTOINCREMENT makes each new table_id larger than every id used before, even
                // after rows are deleted.
                sqlQuery = String.Format("CREATE TABLE {0} (table_id INTEGER PRIMARY KEY AUTOINCREMENT, table_version int);",
                m_tableName);

                m_sqliteDAL.ExecuteNonQuery(sqlQuery, true);
            }
            catch (Exception ex)
            {
                // The rethrown message carries the full statement, or nothing where the query text
                // would go if the formatting itself failed.
                throw new Exception(String.Format("Exception during query {0}: {1}",
                    sqlQuery, ex.Message));
            }
        }

        public void DropTable()
        {
            string sqlQuery = null;
            try
            {
                // IF EXISTS keeps a missing table from counting as an error, so the drop succeeds
                // on a new database.
                sqlQuery = String.Format("DROP TABLE IF EXISTS {0};",
                    m_tableName);

                m_sqliteDAL.ExecuteNonQuery(sqlQuery, true);
            }
            catch (Exception ex)
            {
                throw new Exception(String.Format("Exception during remove of table {0}: {1}",
                    sqlQuery, ex.Message));
            }
        }

        #endregion

        /// <summary>
        /// Closing goes through this mapper's own DAL, so other mappers that hold their own
        /// SQLiteDAL are not affected.
        /// </summary>
        public override void CloseDatabase()
        {
            m_sqliteDAL.CloseDataBase();
        }

        /// <summary>
        /// Static, so callers can read the name without creating a mapper or touching the database.
        /// </summary>
        public static String className
        {
            get { return m_className; }
        }
    }
}
