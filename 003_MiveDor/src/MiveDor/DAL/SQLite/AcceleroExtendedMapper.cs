using Persistency.Model;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SQLite;
using System.Linq;

namespace MiveDor.DAL.SQLite
{
    // SQLite mapper for extended accelerometer measurements
    class AcceleroExtendedMapper : PersistenceLayerMapper
    {
        private SQLiteDAL m_sqliteDAL; // db query executor
        private string m_tableName = "tbl_tran_measur_acceleroextended"; // db table name
        private static string m_className = "AcceleroExtended";


        // CTOR
        public AcceleroExtendedMapper()
        {
            // Which database file is opened is left to SQLiteDAL's parameterless constructor.
            m_sqliteDAL = new SQLiteDAL();
        }
        // CTOR
        public AcceleroExtendedMapper(string database)
        {
            m_sqliteDAL = new SQLiteDAL(database);
        }

        // Get all
        // INPUT: -
        // OUTPUT: List<object> - list of found acceleroextended measurements as objects
        public override List<object> Get()
        {
            // init empty list of new objects
            List<object> mResult = new List<object>();

            // Create placeholders
            SQLiteDataReader dataReader = null;
            Persistency.Model.AcceleroExtendedMeas acceleroExtended = null;

            // Execute command.
            PersistenceFacade pLayerInstance = PersistenceFacade.GetInstance;
            pLayerInstance.CallDepth++;

            // Build query
            string sqlCommand = string.Format("select * from {0};" // table
                                , m_tableName);

            // Execute query
            try
            {
                // retrieve results
                dataReader = m_sqliteDAL.ExecuteReader(sqlCommand);
                while (dataReader.Read())
                {
                    acceleroExtended = new Persistency.Model.AcceleroExtendedMeas();

                    // Values go through their string form. A NULL column gives an empty string,
                    // and Convert.ToInt32 throws on it, so a single NULL in any unguarded column
                    // fails the whole Get.
                    acceleroExtended.p_id = Convert.ToInt32(dataReader["mes_id"].ToString());
                    acceleroExtended.p_nodeId = Convert.ToInt32(dataReader["node_id"].ToString());
                    // Converting the string form accepts only "True" or "False" text (any case). A
                    // stored 1 or 0 would throw.
                    acceleroExtended.p_isManual = Convert.ToBoolean(dataReader["mes_flag"].ToString());
                    acceleroExtended.p_softId = Convert.ToString(dataReader["mes_softid"].ToString());

                    // The text round-trip parses with the current culture's decimal separator. The
                    // value is then narrowed from double to float.
                    acceleroExtended.p_rms = (float)Convert.ToDouble(dataReader["mes_rms"].ToString()); // stored as real (float)
                    acceleroExtended.p_realpeak = (float)Convert.ToDouble(dataReader["mes_realpeak"].ToString()); // stored as real (float)
                    acceleroExtended.p_sensitivity = (float)Convert.ToDouble(dataReader["mes_sensivity"].ToString()); // stored as real (float)
                    acceleroExtended.p_filter = Convert.ToInt32(dataReader["mes_filter"].ToString());
                    acceleroExtended.p_resonant = Convert.ToInt32(dataReader["mes_resonant"].ToString());
                    acceleroExtended.p_mixer = Convert.ToInt32(dataReader["mes_mixer"].ToString());
                    // Only the three datetime columns and mes_speed tolerate NULL. For those, the
                    // property is simply left unset.
                    if (dataReader["mes_datetime"] != null  &&  dataReader["mes_datetime"] != DBNull.Value)
                    {
                        acceleroExtended.p_timestamp = Convert.ToDateTime(dataReader["mes_datetime"].ToString());
                    }
                    acceleroExtended.p_sensorSerial = Convert.ToInt32(dataReader["mes_senserial"].ToString());
                    acceleroExtended.p_instrumentSerial = Convert.ToInt32(dataReader["mes_instserial"].ToString());

                    if (dataReader["mes_senlcdate"] != null && dataReader["mes_senlcdate"] != DBNull.Value)
                    {
                        acceleroExtended.p_sensorCalibTimestamp = Convert.ToDateTime(dataReader["mes_senlcdate"].ToString());
                    }
                    if (dataReader["mes_inslcdate"] != null  &&  dataReader["mes_inslcdate"] != DBNull.Value)
                    {
                        acceleroExtended.p_instrumentCalibTimestamp = Convert.ToDateTime(dataReader["mes_inslcdate"].ToString());                        
                    }
                    if (dataReader["mes_speed"] != null && dataReader["mes_speed"] != DBNull.Value)
                    {
                        // mes_speed is parsed directly as float, also with the current culture.
                        acceleroExtended.p_speed = float.Parse(dataReader["mes_speed"].ToString());
                    }
                    
                    acceleroExtended.p_avgrpm = Convert.ToInt32(dataReader["mes_avgrpm"].ToString());
                    acceleroExtended.p_recordtime = Convert.ToInt32(dataReader["mes_recordtime"].ToString());

                    mResult.Add(acceleroExtended);
                }
                // All rows are read and the reader is closed before the laziness check runs.
                // CallDepth already counts this call, so a direct call has depth 1. A
                // LazynessLevel above the current depth throws here; for example, depth 1 with
                // level 2 throws, while level 0 or 1 passes. The catch below wraps that exception
                // like any read error, and no partial list is returned.
                dataReader.Close();

                // Check for unimplemented lazynes.
                if (pLayerInstance.CallDepth < pLayerInstance.LazynessLevel)
                    throw new System.Exception("Get AcceleroExtended with lazyness level >0 is not implemented.");
            }
            catch (System.Exception e)
            {
                SingletonLogger.Logger.Log.Instance.LogMsg("Error during execution of GetFromStorage: " + e, SingletonLogger.Logger.Log.Level.Error);
                // Callers always receive a plain Exception. Its message embeds the full text of
                // the original exception, including its stack trace, but not its type.
                throw new System.Exception("Error during execution of GetFromStorage: " + e);
            }
            finally
            { // Housekeeping
                // Covers the paths where a read or conversion threw before the Close inside the
                // try was reached.
                if (dataReader != null)
                {
                    dataReader.Close();
                }
                // Runs on every exit, including exceptions, so each increment above is paired with
                // exactly one decrement.
                pLayerInstance.CallDepth--;
            }
            return mResult;
        }

        // Get all for a given entity
        // INPUT: entity - entity used for search query
        // OUTPUT: List<object> - list of found acceleroextended measurements as objects
        public override List<object> Get(object entity)
        {
            // Every overload ends in GetFromStorage. Only a null filter is accepted along the way.
            return Get(entity, null);
        }

        // Get all for a given entity with given filter
        // INPUT: entity    - entity used for search query
        //        filterObj - filter for search query (not used)
        // OUTPUT: List<object> - list of found acceleroextended measurements as objects
        public override List<object> Get(object entity, object filterObj)
        {
            if (filterObj == null)
            {
                return Get(entity, null, null);
            }
            else
            {
                // Any non-null filter object is rejected rather than ignored.
                throw new NotImplementedException("Filter objects not implemented.");
            }
        }

        // Get all for a given entity with given filter
        // INPUT: entity     - entity used for search query
        //        filterObj1 - filter object 1 not used but kept for similarity to facade
        //        filterObj2 - filter object 2 not used but kept for similarity to facade
        // OUTPUT: List<object> - list of found acceleroextended measurements as objects
        public override List<object> Get(object entity, object filterObj1, object filterObj2)
        {
            // verify if passed entity is of correct type
            if (!(entity is Persistency.Model.AcceleroExtendedMeas))
            {
                // A null entity also fails this check. GetFromStorage repeats the check because it
                // is public and can be called directly.
                throw new System.Exception("Passed entity object is not of AcceleroExtendedMeas type");
            }
            return GetFromStorage(entity, filterObj1, filterObj2);
        }


        // Get all for a given entity with given filter
        // INPUT: entity     - entity used for search query
        //        filterObj1 - filter object 1 not used but kept for similarity to facade
        //        filterObj2 - filter object 2 not used but kept for similarity to facade
        // OUTPUT: List<object> - list of found acceleroextended measurements as objects
        public List<object> GetFromStorage(object entity, object filterObj1, object filterObj2)
        {
            // init empty list of new objects
            List<object> mResult = new List<object>();
            IDataReader dataReader = null;
            bool whereAdded = false;

            // Execute command.
            PersistenceFacade pLayerInstance = PersistenceFacade.GetInstance;
            pLayerInstance.CallDepth++;

            // convert entity to concrete type
            Persistency.Model.AcceleroExtendedMeas meas = entity as Persistency.Model.AcceleroExtendedMeas;
            if (meas == null)
            {
                // This throw sits outside the try/finally below, so the counter raised just above
                // must be lowered here by hand. Otherwise CallDepth stays one too high for every
                // later call on the shared facade.
                pLayerInstance.CallDepth--;
                throw new System.Exception("Passed entity object is not of AcceleroExtendedMeas type");
            }

            // Build query
            string sqlCommand = string.Format("select * from {0} ",
                                             m_tableName); // target table

            // check id
            if (meas.p_id != null)
            {
                if (!whereAdded)
                {
                    // whereAdded makes the first active condition open with "where" and every
                    // later one with "and". For example, p_id 5 and p_nodeId 3 give "select * from
                    // tbl_tran_measur_acceleroextended where mes_id='5' and node_id='3' ".
                    sqlCommand += string.Format("where ");
                }
                else
                {
                    sqlCommand += string.Format("and ");
                }
                // A null property adds no condition, so an entity with nothing set matches every
                // row. The quoted numbers still match the INTEGER columns because SQLite applies
                // the column's numeric affinity to a text literal before comparing.
                sqlCommand += string.Format("mes_id='{0}' ", meas.p_id);
                whereAdded = true;
            }

            // check node id
            if (meas.p_nodeId != null)
            {
                if (!whereAdded)
                {
                    sqlCommand += string.Format("where ");
                }
                else
                {
                    sqlCommand += string.Format("and ");
                }
                sqlCommand += string.Format("node_id='{0}' ", meas.p_nodeId);
                whereAdded = true;
            }

            // check software id
            if (meas.p_softId != null && meas.p_softId != string.Empty)
            {
                if (!whereAdded)
                {
                    sqlCommand += string.Format("where ");
                }
                else
                {
                    sqlCommand += string.Format("and ");
                }
                // Doubling single quotes keeps the value inside the literal; for example, A'B
                // becomes 'A''B'. An empty p_softId is treated like null and adds no filter.
                sqlCommand += string.Format("mes_softid='{0}' ", meas.p_softId.Replace("'", "''"));
                whereAdded = true;
            }

            // check instrument serial
            if (meas.p_instrumentSerial != null)
            {
                if (!whereAdded)
                {
                    sqlCommand += string.Format("where ");
                }
                else
                {
                    sqlCommand += string.Format("and ");
                }
                sqlCommand += string.Format("mes_instserial='{0}' ", meas.p_instrumentSerial);
                whereAdded = true;
            }

            // check sensor serial
            if (meas.p_sensorSerial != null)
            {
                if (!whereAdded)
                {
                    sqlCommand += string.Format("where ");
                }
                else
                {
                    sqlCommand += string.Format("and ");
                }
                sqlCommand += string.Format("mes_senserial='{0}' ", meas.p_sensorSerial);
                whereAdded = true;
            }

            // Execute query
            try
            {
                dataReader = m_sqliteDAL.ExecuteReader(sqlCommand);
                while (dataReader.Read())
                {
                    // meas is reused for each row. The filter entity is no longer needed at this
                    // point because the query text is already built.
                    meas = new Persistency.Model.AcceleroExtendedMeas();

                    meas.p_id = Convert.ToInt32(dataReader["mes_id"].ToString());
                    meas.p_nodeId = Convert.ToInt32(dataReader["node_id"].ToString());
                    meas.p_isManual = Convert.ToBoolean(dataReader["mes_flag"].ToString());
                    meas.p_softId = Convert.ToString(dataReader["mes_softid"].ToString());

                    meas.p_rms = (float)Convert.ToDouble(dataReader["mes_rms"].ToString()); // stored as real (float)
                    meas.p_realpeak = (float)Convert.ToDouble(dataReader["mes_realpeak"].ToString()); // stored as real (float)
                    meas.p_sensitivity = (float)Convert.ToDouble(dataReader["mes_sensivity"].ToString()); // stored as real (float)
                    meas.p_filter = Convert.ToInt32(dataReader["mes_filter"].ToString());
                    meas.p_resonant = Convert.ToInt32(dataReader["mes_resonant"].ToString());
                    meas.p_mixer = Convert.ToInt32(dataReader["mes_mixer"].ToString());
                    if (dataReader["mes_datetime"] != null  &&  dataReader["mes_datetime"] != DBNull.Value)
                    {
                        meas.p_timestamp = Convert.ToDateTime(dataReader["mes_datetime"].ToString());                        
                    }
                    meas.p_sensorSerial = Convert.ToInt32(dataReader["mes_senserial"].ToString());
                    meas.p_instrumentSerial = Convert.ToInt32(dataReader["mes_instserial"].ToString());
                    if (dataReader["mes_senlcdate"] != null && dataReader["mes_senlcdate"] != DBNull.Value)
                    {
                        meas.p_sensorCalibTimestamp = Convert.ToDateTime(dataReader["mes_senlcdate"].ToString()); 
                    }
                    if (dataReader["mes_inslcdate"] != null && dataReader["mes_inslcdate"] != DBNull.Value)
                    {
                        meas.p_instrumentCalibTimestamp = Convert.ToDateTime(dataReader["mes_inslcdate"].ToString());                        
                    }
                    if (dataReader["mes_speed"] != null && dataReader["mes_speed"] != DBNull.Value)
                    {
                        meas.p_speed = float.Parse(dataReader["mes_speed"].ToString());
                    }
                    meas.p_avgrpm = Convert.ToInt32(dataReader["mes_avgrpm"].ToString());
                    meas.p_recordtime = Convert.ToInt32(dataReader["mes_recordtime"].ToString());


                    mResult.Add(meas);
                }
                dataReader.Close();

                // Check for unimplemented lazynes.
                if (pLayerInstance.CallDepth < pLayerInstance.LazynessLevel)
                    throw new System.Exception("Get AcceleroExtendedMeas with lazyness level >0 is not implemented.");
            }
            catch (System.Exception e)
            {
                SingletonLogger.Logger.Log.Instance.LogMsg("Error during execution of GetFromStorage: " + e, SingletonLogger.Logger.Log.Level.Error);
                throw new System.Exception("Error during execution of GetFromStorage: " + e);
            }
            finally
            { // Housekeeping
                if (dataReader != null)
                {
                    dataReader.Close();
                }
                pLayerInstance.CallDepth--;
            }
            return mResult;
        }

        // Get by guid
        // INPUT: guid - guid to apply in search
        // OUTPUT: object - found object
        public override object GetFromStorage(Guid guid)
        {
            throw new NotImplementedException("Not Implemented");
        }

        // Remove by object
        // INPUT: obj          - object to use in remove as base
        //        isRealDelete - not used
        // OUTPUT - None
        public override void Remove(object obj, bool isRealDelete)
        {
            throw new NotImplementedException("Not Implemented");
        }

        // Remove by object with filter
        // INPUT: obj          - object to use in remove as base
        //        objFilter    - filter for remove (not used)
        //        isRealDelete - not used
        // OUTPUT - None
        public override void Remove(object obj, object objFilter, bool isRealDelete)
        {
            throw new NotImplementedException("Not Implemented");
        }


        // Save given object
        // INPUT: obj - object to save
        // OUTPUT - None
        public override void Set(object obj)
        {
            throw new NotImplementedException("Not Implemented");
        }

        // Recreate table by drop and create
        // INPUT: -
        // OUTPUT - None
        public override void RecreateTable()
        {
            // first drop
            try
            {
                // A failed drop is only logged as a warning so that creation is still attempted.
                // If the old table survived, CREATE TABLE then fails, and that failure is logged
                // and rethrown.
                DropTable();
            }
            catch (Exception e)
            {
                SingletonLogger.Logger.Log.Instance.LogMsg(e.Message, SingletonLogger.Logger.Log.Level.Warning);
            }

            // then create again
            try
            {
                CreateTable();
            }
            catch (Exception e)
            {
                SingletonLogger.Logger.Log.Instance.LogMsg(e.Message, SingletonLogger.Logger.Log.Level.Error);
                // Unlike a drop failure, a creation failure reaches the caller.
                throw e;
            }
        }

        // Create measurement table in storage 
        // INPUT: - 
        // OUTPUT - None
        public void CreateTable()
        {
            string sqlCommand = null;
            try
            {
                // CREATE TABLE has no IF NOT EXISTS, so it fails when the table already exists;
                // RecreateTable drops it first. Column names must match the names read in Get and
                // GetFromStorage exactly, including mes_sensivity. mes_id is an AUTOINCREMENT
                // rowid alias, so its values are assigned by SQLite and never reused.
                sqlCommand = string.Format( "CREATE TABLE {0} (mes_id INTEGER PRIMARY KEY AUTOINCREMENT" +
                                                             ",node_id int" +
                                                             ",mes_flag bit(1)" +
                                                             ",mes_softid varchar(6)" +
                                                             ",mes_rms float" +
                                                             ",mes_realpeak float" +
                                                             ",mes_sensivity float" +
                                                             ",mes_filter int" +
                                                             ",mes_resonant int" +
                                                             ",mes_mixer int" +
                                                             ",mes_datetime datetime" +
                                                             ",mes_senserial int" +
                                                             ",mes_instserial int" +
                                                             ",mes_senlcdate datetime" +
                                                            ", mes_inslcdate datetime" +
                                                            ",mes_avgrpm int"+
                                                            ",mes_recordtime int"+
                                                            ",mes_speed float" +
                                                            ");"
                                                             , m_tableName); 
                m_sqliteDAL.ExecuteNonQuery(sqlCommand, true);
            }
            catch (Exception e)
            {
                // The wrapped message carries the full SQL text to help locate the failing
                // statement.
                throw new Exception(string.Format("Exception during query {0}: {1}", sqlCommand, e.Message));
            }
        }

        // Drop measurement table from storage 
        // INPUT: - 
        // OUTPUT - None
        public void DropTable()
        {
            string sqlCommand = null;
            try
            {
                // IF EXISTS turns dropping a missing table into a no-op rather than an error.
                sqlCommand = string.Format("DROP TABLE IF EXISTS {0};", m_tableName);
                m_sqliteDAL.ExecuteNonQuery(sqlCommand, true);
            }
            catch (Exception e)
            {
                throw new Exception(string.Format("Exception during remove of table {0}: {1}", sqlCommand, e.Message));
            }
        }

        // Close database to return access
        // INPUT: - 
        // OUTPUT - None
        public override void CloseDatabase()
        {
            m_sqliteDAL.CloseDataBase();
        }


        public static string className
        {
            get { return m_className; }
        }
    }
}
