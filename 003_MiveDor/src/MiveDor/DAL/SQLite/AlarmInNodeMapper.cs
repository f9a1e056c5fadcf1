using Persistency;
using Persistency.Model;
using SingletonLogger.Logger;
using System;
using System.Collections.Generic;
using System.Data.SQLite;

namespace MiveDor.DAL.SQLite
{
    /// <summary>
    /// Implements the mapper of the AlarmInNode class for the SQLite-DB
    /// </summary>
    internal class AlarmInNodeMapper : PersistenceLayerMapper
    {
        /// <remarks>
        /// This attribute stores the name of the class for logging.
        /// </remarks>
        private static string m_className = "AlarmInNode";

        /// <summary>
        /// The SQLite-Database access object
        /// </summary>
        private SQLiteDAL m_sqliteDAL;

        /// <summary>
        /// The table name
        /// </summary>
        private string m_tableName = "tbl_mast_alarminnode";

        /// <summary>
        /// Initializes a new instance of the <see cref="AlarmInNodeMapper"/> class.
        /// Creates a new instance of the <see cref="SQLiteDAL"/> class.
        /// </summary>
        public AlarmInNodeMapper()
        {
            m_sqliteDAL = new SQLiteDAL();
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="AlarmInNodeMapper"/> class.
        /// Creates a new instance of the <see cref="SQLiteDAL"/> class.
        /// </summary>
        /// <param name="database">The database.</param>
        public AlarmInNodeMapper(string database)
        {
            m_sqliteDAL = new SQLiteDAL(database);
        }

        /// <summary>
        /// Operation to get all objects of type AlarmInNode from the persistency layer.
        /// </summary>
        /// <returns>List of AlarmInNode objects.</returns>
        /// <exception cref="System.NotImplementedException"></exception>
        public override List<object> Get()
        {
            throw new System.NotImplementedException("Not Implemented");
        }

        /// <summary>
        /// Operation to get a specific object of type AlarmInNode from the persistency layer.
        /// </summary>
        /// <param name="entity">The entity.</param>
        /// <returns>
        /// List of AlarmInNode objects
        /// </returns>
        /// <exception cref="System.NotImplementedException"></exception>
        public override List<object> Get(object entity)
        {
            throw new System.NotImplementedException("Not Implemented");
        }

        public override List<object> Get(object entity, object filterObj)
        {
            throw new System.NotImplementedException("Not Implemented");
        }

        /// <summary>
        /// Operation to get a specific object of type AlarmInNode from the persistency layer.
        /// </summary>
        /// <param name="entity">The entity.</param>
        /// <param name="filterObj1">The filter obj.</param>
        /// <param name="filterObj2">The filter object2.</param>
        /// <returns>
        /// List of AlarmInNode objects.
        /// </returns>
        /// <exception cref="System.NotImplementedException"></exception>
        public override List<object> Get(object entity, object filterObj1, object filterObj2)
        {
            throw new System.NotImplementedException("Not Implemented");
        }

        /// <summary>
        /// Gets all alarms in node from storage.
        /// </summary>
        /// <param name="entity">The entity.</param>
        /// <param name="filterObj1">The filter obj1.</param>
        /// <param name="filterObj2">The filter obj2.</param>
        /// <returns>List of AlarmInNode objects.</returns>
        /// <exception cref="System.NotImplementedException"></exception>
        public List<object> GetFromStorage(object entity, object filterObj1, object filterObj2)
        {
            throw new System.NotImplementedException("Not Implemented");
        }

        /// <summary>
        /// Operation to get an object from the persistency layer.
        /// </summary>
        /// <param name="guid">The GUID of the object to search for.</param>
        /// <returns></returns>
        /// <exception cref="System.NotImplementedException"></exception>
        public override object GetFromStorage(Guid guid)
        {
            throw new System.NotImplementedException("Not Implemented");
        }

        /// <summary>
        /// Operation to remove an alarm in node of type AlarmInNode from the persistency layer.
        /// The specified entity must have the Id field correctly filled.
        /// </summary>
        /// <param name="obj">The alarm in node to remove (AlarmInNode).</param>
        /// <param name="isRealDelete">Indicates whether the object shall be realy deleted or set to non active.
        /// Attention, not all removes are performed real removes!</param>
        /// <exception cref="System.NotImplementedException"></exception>
        public override void Remove(object obj, bool isRealDelete)
        {
            throw new System.NotImplementedException("Not Implemented");
        }

        /// <summary>
        /// Operation to remove an alarm in node of type AlarmInNode from the persistency layer.
        /// The specified entity must have the Id field correctly filled.
        /// </summary>
        /// <param name="obj">The alarm in node to remove (AlarmInNode).</param>
        /// <param name="objFilter">An object which includes all the additional information about the alarm in node (used for validation)</param>
        /// <param name="isRealDelete">Indicates whether the object shall be realy deleted or set to non active.
        /// Attention, not all removes are performed real removes!</param>
        /// <exception cref="System.NotImplementedException"></exception>
        public override void Remove(object obj, object objFilter, bool isRealDelete)
        {
            throw new System.NotImplementedException("Not Implemented");
        }

        /// <summary>
        /// Operation to set the given behaviour into the persistency layer. The behaviour argument must be for instance
        /// an object of type AlarmInNode.
        /// </summary>
        /// <param name="obj">The object to set in persistency (type AlarmInNode).</param>
        /// <exception cref="System.NotImplementedException"></exception>
        public override void Set(object obj)
        {
            throw new System.NotImplementedException("Not Implemented");
        }

        /// <summary>
        /// Recreates the table.
        /// </summary>
        /// <exception cref="System.Exception"></exception>
        public override void RecreateTable()
        {
            try
            {
                DropTable();
            }
            catch (Exception e)
            {
                Log.Instance.LogMsg(e.Message, Log.Level.Warning);
            }

            try
            {
                CreateTable();
            }
            catch (Exception e)
            {
                Log.Instance.LogMsg(e.Message, Log.Level.Error);
                throw e;
            }
        }

        /// <summary>
        /// Operation to create the table for AlarmInNodeMapper.
        /// </summary>
        /// <exception cref="System.Exception"></exception>
        public void CreateTable()
        {
            string queryStr = null;
            try
            {
                queryStr =
                    "CREATE TABLE {0} (" +
                        "an_id integer PRIMARY KEY AUTOINCREMENT,  " +
                        "ah_id integer NOT NULL,  " +
                        "node_id integer NOT NULL" +
                    ");";
                queryStr = string.Format(queryStr, m_tableName);

                m_sqliteDAL.ExecuteNonQuery(queryStr, true);
            }
            catch (Exception e)
            {
                throw new Exception(string.Format("Exception during query {0}: {1}", queryStr, e.Message));
            }
        }

        /// <summary>
        /// Operation to drop the table AlarmInNode.
        /// </summary>
        /// <exception cref="System.Exception"></exception>
        public void DropTable()
        {
            string queryStr = null;

            try
            {
                queryStr = "DROP TABLE IF EXISTS {0};";
                queryStr = string.Format(queryStr, m_tableName);

                m_sqliteDAL.ExecuteNonQuery(queryStr, true);
            }
            catch (Exception e)
            {
                throw new Exception(string.Format("Exception during remove of table {0}: {1}", queryStr, e.Message));
            }
        }

        /// <summary>
        /// Closes the database.
        /// </summary>
        public override void CloseDatabase()
        {
            m_sqliteDAL.CloseDataBase();
        }

        /// <summary>
        /// Gets the name of the class.
        /// </summary>
        /// <value>
        /// The name of the class.
        /// </value>
        public static string className
        {
            get
            {
                return m_className;
            }
        }
    }
}
