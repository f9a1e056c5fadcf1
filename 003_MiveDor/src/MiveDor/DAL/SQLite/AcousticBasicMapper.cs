using Persistency;
using Persistency.Model;
using SingletonLogger.Logger;
using System;
using System.Collections.Generic;
using System.Data.SQLite;

namespace MiveDor.DAL.SQLite
{
    /// <summary>
    /// Implements the mapper of the AcousticBasicMeas class for the SQLite-DB
    /// </summary>
    internal class AcousticBasicMapper : PersistenceLayerMapper
    {
        /// <remarks>
        /// This attribute stores the name of the class for logging.
        /// </remarks>
        private static string m_className = "AcousticBasic";

        /// <summary>
        /// The SQLite-Database access object
        /// </summary>
        private SQLiteDAL m_sqliteDAL;

        /// <summary>
        /// The table name
        /// </summary>
        private string m_tableName = "tbl_tran_measur_acousticbasic";

        /// <summary>
        /// Initializes a new instance of the <see cref="AcousticBasicMapper"/> class.
        /// Creates a new instance of the <see cref="SQLiteDAL"/> class.
        /// </summary>
        public AcousticBasicMapper()
        {
            m_sqliteDAL = new SQLiteDAL();
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="AcousticBasicMapper"/> class.
        /// Creates a new instance of the <see cref="SQLiteDAL"/> class.
        /// </summary>
        /// <param name="database">The database.</param>
        public AcousticBasicMapper(string database)
        {
            m_sqliteDAL = new SQLiteDAL(database);
        }

        /// <summary>
        /// Operation to get all objects of type AcousticBasicMeas from the persistency layer.
        /// </summary>
        /// <returns>List of AcousticBasicMeas objects.</returns>
        /// <exception cref="System.NotImplementedException"></exception>
        public override List<object> Get()
        {
            throw new System.NotImplementedException("Not Implemented");
        }

        /// <summary>
        /// Operation to get a specific object of type AcousticBasicMeas from the persistency layer
        /// IF the object contains the Id of the object it will be returned.
        /// If only a timestamp part of the object is filled, all basic measurements getting from the
        /// cache which are written after this timestamp will be returned (if any present).
        /// </summary>
        /// <param name="entity">The entity.</param>
        /// <returns>
        /// List of AcousticBasicMeas object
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
        /// Operation to get a specific object of type AcousticBasicMeas from the persistency layer
        /// IF the object contains the Id of the object it will be returned.
        /// If only a timestamp part of the object is filled, all basic measurements getting from the
        /// cache which are written after this timestamp will be returned (if any present).
        /// </summary>
        /// <param name="entity">The entity.</param>
        /// <param name="filterObj1">The filter obj.</param>
        /// <param name="filterObj2">The filter object2.</param>
        /// <returns>
        /// List of AcousticBasicMeas objects.
        /// </returns>
        /// <exception cref="System.NotImplementedException"></exception>
        public override List<object> Get(object entity, object filterObj1, object filterObj2)
        {
            throw new System.NotImplementedException("Not Implemented");
        }

        /// <summary>
        /// Gets all acoustic basic measurements from storage.
        /// </summary>
        /// <param name="entity">The entity.</param>
        /// <param name="filterObj1">The filter obj1.</param>
        /// <param name="filterObj2">The filter obj2.</param>
        /// <returns>List of AcousticBasicMeas objects.</returns>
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
        /// Operation to remove an acoustic basic measurement of type AcousticBasicMeas from the persistency layer.
        /// The specified entity must have the Id field correctly filled.
        /// </summary>
        /// <param name="obj">The acoustic basic measurement to remove (AcousticBasicMeas).</param>
        /// <param name="isRealDelete">Indicates whether the object shall be realy deleted or set to non active.
        /// Attention, not all removes are performed real removes!</param>
        /// <exception cref="System.NotImplementedException"></exception>
        public override void Remove(object obj, bool isRealDelete)
        {
            throw new System.NotImplementedException("Not Implemented");
        }

        /// <summary>
        /// Operation to remove an acoustic basic measurement of type AcousticBasicMeas from the persistency layer.
        /// The specified entity must have the Id field correctly filled.
        /// </summary>
        /// <param name="obj">The acoustic basic measurement to remove (AcousticBasicMeas).</param>
        /// <param name="objFilter">An object which includes all the additional information about the measurement (used for validation)</param>
        /// <param name="isRealDelete">Indicates whether the object shall be realy deleted or set to non active.
        /// Attention, not all removes are performed real removes!</param>
        /// <exception cref="System.NotImplementedException"></exception>
        public override void Remove(object obj, object objFilter, bool isRealDelete)
        {
            throw new System.NotImplementedException("Not Implemented");
        }

        /// <summary>
        /// Operation to set the given behaviour into the persistency layer. The behaviour argument must be for instance
        /// an object of type AcousticBasicMeas.
        /// </summary>
        /// <param name="obj">The object to set in persistency (type AcousticBasicMeas).</param>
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
        /// Operation to create the table for AcousticBasicMeas.
        /// </summary>
        /// <exception cref="System.Exception"></exception>
        public void CreateTable()
        {
            string queryStr = null;
            try
            {
                queryStr =
                    "CREATE TABLE {0} (" +
                        "mes_id INTEGER PRIMARY KEY AUTOINCREMENT," +
                        "node_id int," +
                        "mes_flag bit(1)," +
                        "mes_softid varchar(6)," +
                        "mes_rms float," +
                        "mes_peak float," +
                        "mes_sensivity float," +
                        "mes_datetime datetime," +
                        "mes_senserial int," +
                        "mes_instserial int," +
                        "mes_senlcdate datetime," +
                        "mes_inslcdate datetime" +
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
        /// Operation to drop the table AcousticBasicMeas.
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
