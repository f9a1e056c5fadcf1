using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Data.SQLite;
using Persistency;
using Persistency.Model;
using SingletonLogger.Logger;

namespace MiveDor.DAL.SQLite
{
    /// <summary>
    /// RelativeLevel database mapper
    /// </summary>
    class RelativeLevelMapper : PersistenceLayerMapper
    {
        /// <summary>
        /// DAL object to access SQLite db
        /// </summary>
        SQLiteDAL m_sqliteDAL;

        /// <summary>
        /// tablename in databse
        /// </summary>
        private string m_tableName = "tbl_mast_relativelevels";

        /// <summary>
        /// Instantiate object of class RelativeLevelMapper
        /// </summary>
        public RelativeLevelMapper()
        {
            m_sqliteDAL = new SQLiteDAL();
        }

        /// <summary>
        /// Instantiate object of class RelativeLevelMapper
        /// </summary>
        public RelativeLevelMapper(string database)
        {
            m_sqliteDAL = new SQLiteDAL(database);
        }

        /// <summary>
        /// Returns an array of all the tuples from table RelativeLevel
        /// </summary>
        /// <returns>Result array</returns>
        public override List<object> Get()
        {
            throw new System.NotImplementedException("Not Implemented");
        }

        /// <summary>
        /// pass through
        /// </summary>
        /// <param name="entity">Entity object</param>
        /// <returns>List of data</returns>
        public override List<object> Get(object entity)
        {
            throw new System.NotImplementedException("Not Implemented");
        }

        /// <summary>
        /// Passthrough of object only on our circular references
        /// </summary>
        /// <param name="entity">Entity object</param>
        /// <param name="filterObj">Filter object</param>
        /// <returns>List of data</returns>
        public override List<object> Get(object entity, object filterObj)
        {
            throw new System.NotImplementedException("Not Implemented");
        }

        /// <summary>
        /// Returns an array of all the objects that fulfill the given properties in the object entity.
        /// </summary>
        /// <param name="entity">RelativeLevel entity object</param>
        /// <returns>
        /// Array of objects
        /// </returns>
        public override List<object> Get(object entity, object filterObj1, object filterObj2)
        {
            throw new System.NotImplementedException("Not Implemented");
        }


        /// <summary>
        /// Get an array of objects from storage
        /// </summary>
        /// <param name="entity">RelativeLevel entity object</param>
        /// <param name="filterObj1">Filter object</param>
        /// <param name="filterObj2">Filter object</param>
        /// <returns>List of data</returns>
        public List<object> GetFromStorage(object entity, object filterObj1, object filterObj2)
        {
            throw new System.NotImplementedException("Not Implemented");
        }



        /// <summary>
        /// Pass through to force reload from storage medium.
        /// </summary>
        /// <param name="guid">Handling of guid in this mapper is not implemented</param>
        public override object GetFromStorage(Guid guid)
        {
            throw new System.NotImplementedException("Not Implemented");
        }

        /// <summary>
        /// Remove given obj from storage.
        /// </summary>
        public override void Remove(object obj, bool isRealDelete)
        {
            throw new System.NotImplementedException("Not Implemented");
        }


        /// <summary>
        /// Remove given obj from storage.
        /// </summary>
        public override void Remove(object obj, object objFilter, bool isRealDelete)
        {
            throw new System.NotImplementedException("Not Implemented");
        }

        /// <summary>
        /// Saves the given object.
        /// </summary>
        /// <param name="obj">obj</param>
        public override void Set(object obj)
        {
            throw new System.NotImplementedException("Not Implemented");
        }
        /// <summary>
        /// Drops the table if present and creates it again.
        /// </summary>
        public override void RecreateTable()
        {
            try
            {
                DropTable();
            }
            catch (Exception exc)
            {
                Log.Instance.LogMsg(exc.Message, Log.Level.Warning);
            }

            try
            {
                CreateTable();
            }
            catch (Exception exc)
            {
                Log.Instance.LogMsg(exc.Message, Log.Level.Error);
                throw exc;
            }
        }

        /// <summary>
        /// Create table
        /// </summary>
        public void CreateTable()
        {
            string query = null;

            try
            {
                query = string.Format("CREATE TABLE {0} (rl_id integer PRIMARY KEY AUTOINCREMENT,  det_id integer NOT NULL,  rl_type smallint NOT NULL,  warning_value double ,  danger_value double );",
                m_tableName);

                m_sqliteDAL.ExecuteNonQuery(query, true);

            }
            catch (Exception exc)
            {
                throw new Exception(string.Format("Exception during query {0}: {1}", query, exc.Message));
            }
        }

        /// <summary>
        /// Drop table
        /// </summary>
        public void DropTable()
        {
            string query = null;

            try
            {
                query = string.Format("DROP TABLE IF EXISTS {0};",
                m_tableName);

                m_sqliteDAL.ExecuteNonQuery(query, true);

            }
            catch (Exception exc)
            {
                throw new Exception(string.Format("Exception during remove of table {0}: {1}", query, exc.Message));
            }
        }

        public override void CloseDatabase()
        {
            m_sqliteDAL.CloseDataBase();
        }

        private static string m_className = "RelativeLevel";

        /// <summary>
        /// Returns the class name (static/immutable).
        /// </summary>
        /// <value>
        /// Class name
        /// </value>
        public static string className
        {
            get { return m_className; }
        }
    }
}
