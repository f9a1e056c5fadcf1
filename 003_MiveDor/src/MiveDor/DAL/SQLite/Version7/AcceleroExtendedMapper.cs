using System;
using System.Data;
using System.Collections.Generic;
using System.Data.SQLite;

using Persistency.Model;


namespace MiveDor.DAL.SQLite.Version7
{
    /// <summary>
    /// Maps extended accelerometer measurements
    /// <remarks>
    /// No guard. In storage errors will result in SQLite exceptions
    /// </remarks>
    /// </summary>
    internal class AcceleroExtendedMapper: PersistenceLayerMapper
    {
        #region Constructors

        /// <summary>
        /// Trivial constructor
        /// </summary>
        public AcceleroExtendedMapper()
        {
            m_sqliteDAL = new SQLiteDAL();
        }

        /// <summary>
        /// Construct specifying the database
        /// </summary>
        /// <param name="database">The database will be used in constructing the connection string</param>
        public AcceleroExtendedMapper(string database)
        {
            m_sqliteDAL = new SQLiteDAL(database);
        }

        #endregion

        #region Properties

        /// <summary>
        /// The class name of the object associated with this mapper
        /// </summary>
        public static string className
        {
            get { return m_className; }
        }

        #endregion

        #region Implementation of the abstract parent class

        /// <summary>
        /// Get all objects from underlying data store.
        /// </summary>
        /// <returns>A list of AcceleroExtendedMeas objects</returns> 
        public override List<object> Get()
        {
            List<object> accelerometerList = new List<object>();
            SQLiteDataReader reader = null;

            AcceleroExtendedMeas accelerometer = null;

            // CallDepth is raised before the try and lowered in finally, so it stays balanced
            // whether the read succeeds or throws.
            PersistenceFacade.GetInstance.CallDepth = PersistenceFacade.GetInstance.CallDepth + 1;

            // Build the query
            String queryString = String.Format("select * from {0};", this.m_tableName);

            try
            {
                // Get a reader
                reader = m_sqliteDAL.ExecuteReader(queryString);

                // Loop through resultset
                while (reader.Read())
                {
                    // Initialize new AcceleroExtendedMeas
                    accelerometer = new AcceleroExtendedMeas();

                    // Set primary key
                    accelerometer.p_id = Convert.ToInt32(reader["mes_id"].ToString());

                    // Set attributes
                    accelerometer.p_nodeId = Convert.ToInt32(reader["node_id"].ToString());
                    // mes_flag must hold text that Convert.ToBoolean accepts, True or False in any
                    // case. A stored 1 or 0 would throw.
                    accelerometer.p_isManual = Convert.ToBoolean(reader["mes_flag"].ToString());
                    accelerometer.p_softId = Convert.ToString(reader["mes_softid"].ToString());
                    // Real values are parsed from their text with the current culture.
                    accelerometer.p_rms = (float)Convert.ToDouble(reader["mes_rms"].ToString());
                    accelerometer.p_realpeak = (float)Convert.ToDouble(reader["mes_realpeak"].ToString());
                    accelerometer.p_sensitivity = (float)Convert.ToDouble(reader["mes_sensivity"].ToString());
                    accelerometer.p_filter = Convert.ToInt32(reader["mes_filter"].ToString());
                    accelerometer.p_resonant = Convert.ToInt32(reader["mes_resonant"].ToString());
                    accelerometer.p_mixer = Convert.ToInt32(reader["mes_mixer"].ToString());

                    // A NULL column arrives as DBNull.Value. The three date properties are then
                    // left unset on the new object instead of failing the conversion. No other
                    // column has this check, so every other column must be non-NULL or the whole
                    // call fails.
                    if (reader["mes_datetime"] != null && reader["mes_datetime"] != DBNull.Value)
                    {
                        accelerometer.p_timestamp = Convert.ToDateTime(reader["mes_datetime"].ToString());
                    }

                    accelerometer.p_sensorSerial = Convert.ToInt32(reader["mes_senserial"].ToString());
                    accelerometer.p_instrumentSerial = Convert.ToInt32(reader["mes_instserial"].ToString());

                    if (reader["mes_senlcdate"] != null && reader["mes_senlcdate"] != DBNull.Value)
                    {
                        accelerometer.p_sensorCalibTimestamp = Convert.ToDateTime(reader["mes_senlcdate"].ToString());
                    }

                    if (reader["mes_inslcdate"] != null && reader["mes_inslcdate"] != DBNull.Value)
                    {
                        accelerometer.p_instrumentCalibTimestamp = Convert.ToDateTime(reader["mes_inslcdate"].ToString());
                    }
                    accelerometer.p_avgrpm = Convert.ToInt32(reader["mes_avgrpm"].ToString());
                    accelerometer.p_recordtime = Convert.ToInt32(reader["mes_recordtime"].ToString());

                    // Add measurement to list
                    accelerometerList.Add(accelerometer);
                }

                // Close reader
                reader.Close();

                if (PersistenceFacade.GetInstance.CallDepth < PersistenceFacade.GetInstance.LazynessLevel)
                {
                    // This is raised when the facade asks for deeper loading than the current
                    // depth, for example CallDepth 1 with LazynessLevel 2. The catch below rewraps
                    // it, and the rows already read are not returned.
                    throw new Exception("Get AcceleroExtended with lazyness level >0 is not implemented.");
                }
            }
            catch (Exception ex)
            {
                SingletonLogger.Logger.Log.Instance.LogMsg("Error during execution of GetFromStorage: " + ex, SingletonLogger.Logger.Log.Level.Error);
                // The caller gets the original exception only as text in the message, not as an
                // inner exception, so failure kinds cannot be told apart by type.
                throw new Exception("Error during execution of GetFromStorage: " + ex);
            }
            finally
            {
                // This also closes the reader when reading or conversion throws before the close
                // inside try.
                if (reader != null)
                {
                    reader.Close();
                }
                PersistenceFacade.GetInstance.CallDepth = PersistenceFacade.GetInstance.CallDepth - 1;
            }

            return accelerometerList;
        }

        /// <summary>
        /// Get all AcceleroExtendedMeas objects from underlying data store.
        /// </summary>
        /// <param name="entity">The entity, AcceleroExtendedMeas, object being passed to the filtering mechanism to build a query based on</param>
        /// <returns>A list of AcceleroExtendedMeas objects</returns> 
        public override List<object> Get(Object entity)
        {
            return Get(entity, null);
        }

        /// <summary>
        /// Get filtered set of AcceleroExtendedMeas objects from underlying data store.
        /// </summary>
        /// <param name="entity">The AcceleroExtendedMeas entity object</param>
        /// <param name="filterObj">Object containing filter data</param>
        /// <returns>A list of AcceleroExtendedMeas objects</returns> 
        public override List<object> Get(Object entity, Object filterObj)
        {
            // Only a null filter is accepted. Any filter object throws.
            if (filterObj == null)
            {
                return Get(entity, null, null);
            }
            else
            {
                throw new NotImplementedException("Filter objects not implemented.");
            }
        }

        /// <summary>
        /// Get filtered set of AcceleroExtendedMeas objects from underlying data store.
        /// </summary>
        /// <param name="entity">The AcceleroExtendedMeas entity object</param>
        /// <param name="filterObj1">Object containing filter data number one</param>
        /// <param name="filterObj2">Object containing filter data number two</param>
        /// <returns>A list of AcceleroExtendedMeas objects</returns> 
        public override List<object> Get(Object entity, Object filterObj1, Object filterObj2)
        {
            AcceleroExtendedMeas accelerometer = entity as AcceleroExtendedMeas;
            if (accelerometer == null)
            {
                // A null entity also ends here, because the as-cast yields null.
                throw new Exception("Passed entity object is not of AcceleroExtendedMeas type");
            }
            else
            {
                return GetFromStorage(entity, filterObj1, filterObj2);
            }
        }

        /// <summary>
        /// Get the specified set of AcceleroExtendedMeas objects from storage
        /// </summary>
        /// <param name="entity">The entity, AcceleroExtendedMeas, object being passed to the filtering mechanism to build a query based on</param>
        /// <param name="filterObj1">The first filter object</param>
        /// <param name="filterObj2">The second filter object</param>
        /// <returns>A list of AcceleroExtendedMeas objects. Empty if no objects are found</returns>
        public List<object> GetFromStorage(object entity, object filterObj1, object filterObj2)
        {
            // initialize list
            List<Object> accelerometerList = new List<Object>();

            // initialize reader
            IDataReader reader = null;
            // This tracks whether "where" has already been written, so later conditions are joined
            // with "and". Only p_id, p_nodeId, p_softId, p_instrumentSerial and p_sensorSerial
            // filter, and any other property set on the entity is ignored. Null, or an empty
            // p_softId, adds no condition, and with none at all every row is returned. For
            // example, p_nodeId = 3 and p_sensorSerial = 7 give "select * from
            // tbl_tran_measur_acceleroextended where node_id='3' and mes_senserial='7' ".
            bool filterExists = false;

            AcceleroExtendedMeas accelerometer = entity as AcceleroExtendedMeas;
            if (accelerometer == null)
            {
                // The type check is repeated here so that direct callers of this public method get
                // the same rule.
                throw new Exception("Passed entity object is not of AcceleroExtendedMeas type");
            }

            // CallDepth is raised only after the type check, so a rejected entity leaves it
            // unchanged. The finally below lowers it again.
            PersistenceFacade.GetInstance.CallDepth = PersistenceFacade.GetInstance.CallDepth + 1;

            #region Query creation

            // build the query
            string queryString = string.Format("select * from {0} ", this.m_tableName);

            // Accelerometer primary key
            if (accelerometer.p_id != null)
            {
                if (filterExists == false)
                {
                    queryString += string.Format("where ");
                }
                else
                {
                    queryString += string.Format("and ");
                }

                // The number is quoted, yet SQLite applies the integer column's affinity to the
                // literal when comparing, so mes_id='5' matches 5.
                queryString += string.Format("mes_id='{0}' ", accelerometer.p_id);
                filterExists = true;
            }

            // Node instance
            if (accelerometer.p_nodeId != null)
            {
                if (filterExists == false)
                {
                    queryString += string.Format("where ");
                }
                else
                {
                    queryString += string.Format("and ");
                }

                queryString += string.Format("node_id='{0}' ", accelerometer.p_nodeId);
                filterExists = true;
            }

            // Soft id
            if (accelerometer.p_softId != null && accelerometer.p_softId != string.Empty)
            {
                if (filterExists == false)
                {
                    queryString += string.Format("where ");
                }
                else
                {
                    queryString += string.Format("and ");
                }

                // Doubling single quotes keeps the value inside its SQL string literal, so a'b is
                // sent as a''b.
                queryString += string.Format("mes_softid='{0}' ", accelerometer.p_softId.Replace("'", "''"));
                filterExists = true;
            }

            // Accelerometer instrument serial
            if (accelerometer.p_instrumentSerial != null)
            {
                if (filterExists == false)
                {
                    queryString += string.Format("where ");
                }
                else
                {
                    queryString += string.Format("and ");
                }

                queryString += string.Format("mes_instserial='{0}' ", accelerometer.p_instrumentSerial);
                filterExists = true;
            }

            // Accelerometer sensor serial
            if (accelerometer.p_sensorSerial != null)
            {
                if (filterExists == false)
                {
                    queryString += string.Format("where ");
                }
                else
                {
                    queryString += string.Format("and ");
                }

                queryString += string.Format("mes_senserial='{0}' ", accelerometer.p_sensorSerial);
                filterExists = true;
            }
            #endregion

            filterExists = true;

            try
            {
                // get reader
                reader = m_sqliteDAL.ExecuteReader(queryString);

                // loop through resultset
                while (reader.Read())
                {
                    // Initialize new AcceleroExtendedMeas
                    accelerometer = new AcceleroExtendedMeas();

                    // Set primary key
                    accelerometer.p_id = Convert.ToInt32(reader["mes_id"].ToString());

                    // Set attributes
                    accelerometer.p_nodeId = Convert.ToInt32(reader["node_id"].ToString());
                    // This mapping repeats Get() column for column, including the DBNull checks on
                    // the dates. A change to the table must be made here, in Get() and in
                    // CreateTable.
                    accelerometer.p_isManual = Convert.ToBoolean(reader["mes_flag"].ToString());
                    accelerometer.p_softId = Convert.ToString(reader["mes_softid"].ToString());
                    accelerometer.p_rms = (float)Convert.ToDouble(reader["mes_rms"].ToString());
                    accelerometer.p_realpeak = (float)Convert.ToDouble(reader["mes_realpeak"].ToString());
                    accelerometer.p_sensitivity = (float)Convert.ToDouble(reader["mes_sensivity"].ToString());
                    accelerometer.p_filter = Convert.ToInt32(reader["mes_filter"].ToString());
                    accelerometer.p_resonant = Convert.ToInt32(reader["mes_resonant"].ToString());
                    accelerometer.p_mixer = Convert.ToInt32(reader["mes_mixer"].ToString());

                    if (reader["mes_datetime"] != null && reader["mes_datetime"] != DBNull.Value)
                    {
                        accelerometer.p_timestamp = Convert.ToDateTime(reader["mes_datetime"].ToString());
                    }

                    accelerometer.p_sensorSerial = Convert.ToInt32(reader["mes_senserial"].ToString());
                    accelerometer.p_instrumentSerial = Convert.ToInt32(reader["mes_instserial"].ToString());

                    if (reader["mes_senlcdate"] != null && reader["mes_senlcdate"] != DBNull.Value)
                    {
                        accelerometer.p_sensorCalibTimestamp = Convert.ToDateTime(reader["mes_senlcdate"].ToString());
                    }

                    if (reader["mes_inslcdate"] != null && reader["mes_inslcdate"] != DBNull.Value)
                    {
                        accelerometer.p_instrumentCalibTimestamp = Convert.ToDateTime(reader["mes_inslcdate"].ToString());
                    }
                    accelerometer.p_avgrpm = Convert.ToInt32(reader["mes_avgrpm"].ToString());
                    accelerometer.p_recordtime = Convert.ToInt32(reader["mes_recordtime"].ToString());

                    // Add measurement to list
                    accelerometerList.Add(accelerometer);
                }

                // close reader
                reader.Close();

                if (PersistenceFacade.GetInstance.CallDepth < PersistenceFacade.GetInstance.LazynessLevel)
                {
                    throw new Exception("Get AcceleroExtendedMeas with lazyness level >0 is not implemented.");
                }
            }
            catch (Exception ex)
            {
                SingletonLogger.Logger.Log.Instance.LogMsg("Error during execution of GetFromStorage: " + ex, SingletonLogger.Logger.Log.Level.Error);
                throw new Exception("Error during execution of GetFromStorage: " + ex);
            }
            finally
            {
                if (reader != null)
                {
                    reader.Close();
                }
                PersistenceFacade.GetInstance.CallDepth = PersistenceFacade.GetInstance.CallDepth - 1;
            }

            return accelerometerList;
        }

        /// <summary>
        /// Get the specified AcceleroExtendedMeas object from storage. The database has no GUID like in Mssql.
        /// </summary>
        /// <param name="guid">The GUID used to select the specific AcceleroExtendedMeas object from storage</param>
        /// <returns>A AcceleroExtendedMeas objects.</returns>
        /// <remarks>The database has no GUID</remarks>
        public override object GetFromStorage(Guid guid)
        {
            // Rows are keyed by the integer mes_id, so a Guid lookup always throws.
            throw new NotImplementedException("Not Implemented");
        }

        /// <summary>
        /// Method for removing AcceleroExtendedMeas objects. 
        /// </summary>
        /// <param name="obj">The persistent object to remove</param>
        /// <param name="isRealDelete">Defines is the delete of the object is a real delete (true) to the database or just a toggling flag (false)</param>
        public override void Remove(object obj, bool isRealDelete)
        {
            // This always throws. Rows are never removed through this mapper.
            throw new NotImplementedException("Not Implemented");
        }

        /// <summary>
        /// Method for removing AcceleroExtendedMeas objects. Overloaded method taking an extra filter-parameter.
        /// </summary>
        /// <param name="obj">The transient persistent object to remove</param>
        /// <param name="objFilter">The filter object to use</param>
        /// <param name="isRealDelete">Defines is the delete of the object is a real delete (true) to the database or just a toggling flag (false)</param>
        public override void Remove(Object obj, object objFilter, bool isRealDelete)
        {
            throw new NotImplementedException("Not Implemented");
        }

        /// <summary>
        /// Sets AcceleroExtendedMeas in SQLite. 
        /// </summary>
        /// <param name="obj">Instance of AcceleroExtendedMeas</param>
        public override void Set(Object obj)
        {
            // Set always throws, so this mapper never inserts rows. The table is only read,
            // dropped or recreated through this mapper.
            throw new NotImplementedException("Not Implemented");
        }

        /// <summary>
        /// Recreate the database table
        /// </summary>
        public override void RecreateTable()
        {
            try
            {
                // With IF EXISTS, a missing table does not raise an error. Any other drop failure
                // is only logged as a warning, and creation is still attempted.
                DropTable();
            }
            catch (Exception ex)
            {
                // Not a problem, table might not be present
                SingletonLogger.Logger.Log.Instance.LogMsg(ex.Message, SingletonLogger.Logger.Log.Level.Warning);
            }
            try
            {
                // CREATE TABLE has no IF NOT EXISTS and fails when the table is present. That is
                // why the drop must run first.
                CreateTable();
            }
            catch (Exception ex)
            {
                // No solution to this problem. DB engine cannot create table. Report error and return.
                SingletonLogger.Logger.Log.Instance.LogMsg(ex.Message, SingletonLogger.Logger.Log.Level.Error);
                throw ex;
            }
        }
        #endregion

        #region Table management functions

        /// <summary>
        /// Create the database table for the object
        /// </summary>
        public void CreateTable()
        {
            // define statement
            String statement = null;

            // Declared types only set SQLite column affinity, and varchar(6) does not cap the
            // length of mes_softid. Column names, including mes_sensivity as spelled, must match
            // those read in Get and GetFromStorage.
            try
            {
                // primary key is build in. attributes are strongly typed and as much as possible without null-values
                statement = String.Format("CREATE TABLE {0} (mes_id INTEGER PRIMARY KEY AUTOINCREMENT," +
                                                        "node_id int," +
                                                        "mes_flag bit(1)," +
                                                        "mes_softid varchar(6)," +
                                                        "mes_rms float," +
                                                        "mes_realpeak float," +
                                                        "mes_sensivity float," +
                                                        "mes_filter int," +
                                                        "mes_resonant int," +
                                                        "mes_mixer int," +
                                                        "mes_datetime datetime," +
                                                        "mes_senserial int," +
                                                        "mes_instserial int," +
                                                        "mes_senlcdate datetime," +
                                                         " mes_inslcdate datetime," +
                                                         "mes_avgrpm int,"+
                                                         "mes_recordtime int);", this.m_tableName);

                // execute statement
                m_sqliteDAL.ExecuteNonQuery(statement, true);
            }
            catch (Exception ex)
            {
                // The new exception carries the full statement and only the message of the
                // original failure.
                throw new Exception(String.Format("Exception during query {0}: {1}", statement, ex.Message));
            }
        }

        /// <summary>
        /// Drops the database table for the object
        /// </summary>
        public void DropTable()
        {
            // define statement
            String statement = null;

            // IF EXISTS makes dropping an absent table succeed.
            try
            {
                // build statement
                statement = String.Format("DROP TABLE IF EXISTS {0};", this.m_tableName);

                // execute statement
                m_sqliteDAL.ExecuteNonQuery(statement, true);
            }
            catch (Exception ex)
            {
                throw new Exception(String.Format("Exception during remove of table {0}: {1}", statement, ex.Message));
            }
        }

        /// <summary>
        /// Close the underlying database
        /// </summary>
        public override void CloseDatabase()
        {
            m_sqliteDAL.CloseDataBase();
        }
        #endregion

        #region Private members

        private static string m_className = "AcceleroExtended";
        private SQLiteDAL m_sqliteDAL;
        /// <summary>
        /// Every query, CreateTable and DropTable use this name, so changing it points the whole
        /// mapper at another table.
        /// </summary>
        private string m_tableName = "tbl_tran_measur_acceleroextended";

        #endregion
    }
}
