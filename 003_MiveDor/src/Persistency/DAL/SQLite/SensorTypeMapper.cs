using System;
using System.Collections.Generic;
using System.Linq;
using System.Data.SQLite;
using Persistency.Model;
using System.Data;
using SingletonLogger.Logger;

namespace Persistency.DAL.SQLite
{
    /// <summary>
    /// Mapper for SensorGroup.
    /// </summary>
    class SensorTypeMapper : PersistenceLayerMapper
    {
            /// <summary>
            /// The object for the SQLite DAL.
            /// </summary>
            private SQLiteDAL m_sqliteDAL;

            /// <summary>
            /// The class name.
            /// </summary>
            private static string m_className = "Sensor";

            /// <summary>
            /// The name of the SQLite table that is used.
            /// </summary>
            private string m_tableName = "tbl_mast_sensortypes";

            /// <summary>
            /// The class name of the mapper.
            /// </summary>
            public static string className { get { return m_className; } }


            /// <summary>
            /// Default constructor.
            /// </summary>
            public SensorTypeMapper()
            {
                // Each mapper instance creates its own SQLiteDAL, and CloseDatabase closes that
                // one.
                m_sqliteDAL = new SQLiteDAL();
            }

            /// <summary>
            /// Constructor that takes a database.
            /// </summary>
            /// <param name="database">The database to be used.</param>
            public SensorTypeMapper(string database)
            {
                m_sqliteDAL = new SQLiteDAL(database);
            }

        /// <summary>
        /// Not implemented.
        /// </summary>
        /// <returns></returns>
        public override List<object> Get()
        {
            // This always throws. Reads need an entity; an empty SensorGroup fetches every row.
            throw new NotImplementedException("Not Implemented");
        }

        /// <summary>
        /// Default Get.
        /// Is merely a wrapper for GetFromStorage.
        /// </summary>
        /// <param name="entity">The entity.</param>
        /// <returns></returns>
        public override List<object> Get(object entity)
        {
            return this.Get(entity,null);
        }

        /// <summary>
        /// Get an Sensor from the database.
        /// </summary>
        /// <param name="entity">The entity type (Can only be Sensor).</param>
        /// <param name="filterObj">The filter object.</param>
        /// <returns>A list of SensorTypes.</returns>
        public override List<object> Get(object entity, object filterObj)
        {
            if (filterObj == null)
            {
                // Only a null filter passes through here.
                return this.Get(entity, null, null);
            }
            else
            {
                throw new NotImplementedException("Filter objects not implemented.");
            }


        }

        /// <summary>
        /// Get an Sensor measurement based on a filter.
        /// </summary>
        /// <param name="entity">The entity type (Can only be Sensor).</param>
        /// <param name="filterObj1">The first filter</param>
        /// <param name="filterObj2">The second filter.</param>
        /// <returns>A list of Sensor.</returns>
        public override List<object> Get(object entity, object filterObj1, object filterObj2)
        {
            // Only SensorGroup objects are accepted, despite the Sensor wording in the summary.
            // Null also fails here.
            SensorGroup loadEntity = entity as SensorGroup;

            if (loadEntity == null)
            { throw new Exception("Passed entity object is not of SensorGroup type"); }

            return this.GetFromStorage(entity, filterObj1, filterObj2);
        }

        /// <summary>
        /// Get an Sensor object from the database.
        /// </summary>
        /// <param name="entity">The Sensor object to retrieve.</param>
        /// <param name="filterObj1">The first filter.</param>
        /// <param name="filterObj2">The second filter.</param>
        /// <returns>A list of Sensor.</returns>
        public List<object> GetFromStorage(object entity, object filterObj1, object filterObj2)
        {
            List<object> list = new List<object>();

            IDataReader dataReader = null;

            bool filterSet = false;

            SensorGroup focusedData = entity as SensorGroup;

            if (focusedData == null)
            { throw new Exception("Passed entity object is not of SensorGroup type"); }

            // The depth is raised before the try and lowered in the finally block on every path.
            PersistenceFacade.GetInstance.CallDepth += 1;

            // The where/and chaining works as in RpmMapper. filterObj1 and filterObj2 are accepted
            // but never narrow the query.
            string query = string.Format("select * from {0} ", this.m_tableName);

            if (focusedData.p_id != null)
            {
                if (filterSet == false) { query += string.Format("where "); }
                else { query += string.Format("and "); }
                query += string.Format("st_id='{0}' ", focusedData.p_id);
                filterSet = true;
            }

            // An empty name still adds a condition and matches only rows whose st_name is empty.
            // Only null skips it.
            if (focusedData.p_name != null)
            {
                if (filterSet == false) { query += string.Format("where "); }
                else { query += string.Format("and "); }
                // Single quotes are doubled so the value stays inside the SQL literal; a'b becomes
                // a''b.
                query += string.Format("st_name='{0}' ", focusedData.p_name.Replace("'", "''"));
                filterSet = true;
            }

            if (focusedData.p_unit != null)
            {
                if (filterSet == false) { query += string.Format("where "); }
                else { query += string.Format("and "); }
                query += string.Format("st_unit='{0}' ", focusedData.p_unit.Replace("'", "''"));
                filterSet = true;
            }

            if (focusedData.p_key != null)
            {
                if (filterSet == false) { query += string.Format("where "); }
                else { query += string.Format("and "); }
                query += string.Format("st_key='{0}' ", focusedData.p_key);
                filterSet = true;
            }

            filterSet = true;


            try
            {
                dataReader = this.m_sqliteDAL.ExecuteReader(query);

                while (dataReader.Read())
                {
                    focusedData = new SensorGroup();

                    // All four columns are NOT NULL in CreateTable, so each conversion expects a
                    // value in every row.
                    focusedData.p_id   = Convert.ToInt32(dataReader["st_id"].ToString());
                    focusedData.p_name = dataReader["st_name"].ToString();
                    focusedData.p_unit = dataReader["st_unit"].ToString(); ;
                    focusedData.p_key  = Convert.ToInt32(dataReader["st_key"].ToString());
                
                    list.Add(focusedData);
                }
                // The reader is closed before the depth check so it is released even when that
                // check throws.
                dataReader.Close();

                //Depth logic
                if (PersistenceFacade.GetInstance.CallDepth < PersistenceFacade.GetInstance.LazynessLevel)
                {
                    // This is thrown whenever the depth is below LazynessLevel. The rows already
                    // read are dropped, and the catch wraps this exception.
                    throw new Exception("Get SensorGroup with lazyness level >0 is not implemented.");
                }
            }
            catch (Exception e)
            {
                Log.Instance.LogMsg("Error during execution of GetFromStorage: " + e, Log.Level.Error);
                // The rethrown message holds the full exception text, including its stack trace,
                // but not the original as an inner exception.
                throw new Exception("Error during execution of GetFromStorage: " + e);
            }
            finally
            {
                if (dataReader != null) { dataReader.Close(); }
                PersistenceFacade.GetInstance.CallDepth -= 1;
            }
            return list;
        }

        /// <summary>
        /// No GetBy ID based on GUID (does not exist in SQLite).
        /// </summary>
        /// <param name="guid"></param>
        /// <returns></returns>
        public override object GetFromStorage(Guid guid)
        {
            throw new NotImplementedException("Not Implemented");
        }

        /// <summary>
        /// Not implemented (No need to remove sensors).
        /// </summary>
        /// <param name="obj">Nothiing. Not implemented</param>
        /// <param name="isRealDelete">Nothiing. Not implemented</param>
        public override void Remove(object obj, bool isRealDelete)
        {
            throw new NotImplementedException("Not Implemented");
        }

        /// <summary>
        /// Not implemented (No need to remove sensors).
        /// </summary>
        /// <param name="obj">Nothiing. Not implemented</param>
        /// <param name="objFilter">Nothiing. Not implemented</param>
        /// <param name="isRealDelete">Nothiing. Not implemented</param>
        public override void Remove(object obj, object objFilter, bool isRealDelete)
        {
            throw new NotImplementedException("Not Implemented");
        }

        /// <summary>
        /// Insert a SensorGroup object to the SQLite database.
        /// </summary>
        /// <param name="obj">The object to insert.</param>
        public override void Set(object obj)
        {
            SensorGroup sensor = obj as SensorGroup;

            if (sensor == null)
            {
                // The type mismatch is logged at Verbose level before the throw.
                Log.Instance.LogMsg("SensorTypeMapper - Passed object is not of SensorGroup type", Log.Level.Verbose);
                throw new Exception("Passed object is not of SensorGroup type");
            }
            string query = null;

            try
            {
                // st_id is left to AUTOINCREMENT. A null name or unit becomes an empty string,
                // which satisfies the NOT NULL columns. A null p_key formats as empty text, and
                // the statement then fails as a syntax error.
                query = string.Format("INSERT INTO {0} (st_name, st_unit, st_key) values('{1}','{2}',{3});",
                    this.m_tableName,
                    (sensor.p_name ?? string.Empty).Replace("'", "''"),
                    (sensor.p_unit ?? string.Empty).Replace("'", "''"),
                     sensor.p_key);
                this.m_sqliteDAL.ExecuteNonQuery(query, true);

                Log.Instance.LogMsg("SensorTypeMapper - Inserted to DB: " + sensor.ToString(), Log.Level.Verbose);
            }
            catch (Exception e)
            {
                // The log line and the exception both include the full query text.
                Log.Instance.LogMsg(string.Format("SensorTypeMapper - Exception during query {0}: {1}", query, e.Message), Log.Level.Verbose);
                throw new Exception(string.Format("Exception during query {0}: {1}", query, e.Message));
            }
        }

        /// <summary>
        /// Handles the accessing the SQLite database by deleting and creating a new table.
        /// </summary>
        public override void RecreateTable()
        {
            try
            {
                // A failed drop is only logged, so creation is still tried.
                this.DropTable();
            }
            catch (Exception e)
            {
                Log.Instance.LogMsg(e.Message, Log.Level.Warning);
            }

            try
            {
                // A failed create is logged and rethrown. Since the drop has already run, the
                // table may be absent afterwards.
                this.CreateTable();
            }
            catch (Exception e)
            {
                Log.Instance.LogMsg(e.Message, Log.Level.Error);
                throw e;
            }
        }

        /// <summary>
        /// Create a new SQLite table.
        /// </summary>
        public void CreateTable()
        {
            string query = null;

            try
            {
                // SQLite does not enforce varchar lengths. Every column other than st_id rejects
                // NULL.
                query = string.Format("CREATE TABLE {0}(st_id integer PRIMARY KEY AUTOINCREMENT,  st_name varchar(50) NOT NULL,st_unit varchar(10) NOT NULL,st_key smallint NOT NULL);", this.m_tableName);
                this.m_sqliteDAL.ExecuteNonQuery(query, true);
            }
            catch (Exception e)
            {
                throw new Exception(string.Format("Exception during query {0}: {1}", query, e.Message));
            }
        }

        /// <summary>
        /// Drops the SQLite table.
        /// </summary>
        public void DropTable()
        {
            string query = null;

            try
            {
                // IF EXISTS lets the drop succeed when the table is missing.
                query = string.Format("DROP TABLE IF EXISTS {0};", this.m_tableName);
                this.m_sqliteDAL.ExecuteNonQuery(query, true);
            }
            catch (Exception e)
            {
                throw new Exception(string.Format("Exception during remove of table {0}: {1}", query, e.Message));
            }
        }

        /// <summary>
        /// Closes the SQLite connection.
        /// </summary>
        public override void CloseDatabase()
        {
            this.m_sqliteDAL.CloseDataBase();
        }
    }
}
