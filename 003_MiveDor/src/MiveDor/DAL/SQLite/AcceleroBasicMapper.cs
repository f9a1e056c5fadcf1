using Persistency;
using Persistency.Model;
using SingletonLogger.Logger;
using System;
using System.Data;
using System.Collections.Generic;
using System.Data.SQLite;

namespace MiveDor.DAL.SQLite
{
    /// <summary>
    /// Implements the mapper of the AcceleroBasicMeas class for the SQLite-DB
    /// </summary>
    internal class AcceleroBasicMapper : PersistenceLayerMapper
    {
        /// <remarks>
        /// This attribute stores the name of the class for logging.
        /// </remarks>
        private static string m_className = "AcceleroBasic";

        /// <summary>
        /// The SQLite-Database access object
        /// </summary>
        private SQLiteDAL m_sqliteDAL;

        /// <summary>
        /// The table name
        /// </summary>
        private string m_tableName = "tbl_tran_measur_accelerobasic";

        /// <summary>
        /// Initializes a new instance of the <see cref="AcceleroBasicMapper"/> class.
        /// Creates a new instance of the <see cref="SQLiteDAL"/> class.
        /// </summary>
        public AcceleroBasicMapper()
        {
            m_sqliteDAL = new SQLiteDAL();
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="AcceleroBasicMapper"/> class.
        /// Creates a new instance of the <see cref="SQLiteDAL"/> class.
        /// </summary>
        /// <param name="database">The database.</param>
        public AcceleroBasicMapper(string database)
        {
            // The database argument is passed to SQLiteDAL unchanged.
            m_sqliteDAL = new SQLiteDAL(database);
        }

        /// <summary>
        /// Operation to get all objects of type AcceleroBasicMeas from the persistency layer.
        /// </summary>
        /// <returns>List of AcceleroBasicMeas objects.</returns>
        public override List<object> Get()
        {
            // Reads every row of the table without a filter; an empty table yields an empty list.
            List<object> returnObjectList = new List<object>();
            SQLiteDataReader reader = null;
            AcceleroBasicMeas acceleroBasicMeas = null;

            // CallDepth goes up before any work and comes down in the finally block, so it stays
            // balanced even when reading or conversion throws.
            PersistenceFacade.GetInstance.CallDepth++;

            string selectString = string.Format("select * from {0};", m_tableName);
            try
            {
                reader = m_sqliteDAL.ExecuteReader(selectString);
                while (reader.Read())
                {
                    acceleroBasicMeas = new AcceleroBasicMeas();
                    // Non-date columns go through ToString before conversion. A NULL column reads
                    // as DBNull, whose text is empty, and Convert.ToInt32 of an empty string
                    // throws FormatException, so a NULL in any of these columns fails the whole
                    // call; only the three datetime columns are checked for NULL.
                    acceleroBasicMeas.p_id = Convert.ToInt32(reader["mes_id"].ToString());
                    acceleroBasicMeas.p_nodeId = Convert.ToInt32(reader["node_id"].ToString());
                    // Convert.ToBoolean on a string accepts only "True" or "False" in any case, so
                    // the bit(1) column has to come back from the reader as a Boolean, not as the
                    // text "1" or "0".
                    acceleroBasicMeas.p_isManual = Convert.ToBoolean(reader["mes_flag"].ToString());
                    acceleroBasicMeas.p_softId = Convert.ToString(reader["mes_softid"].ToString());
                    // The float column is read as double and narrowed, e.g. 0.1234567891 becomes
                    // about 0.12345679. The text conversion in both directions uses the current
                    // culture.
                    acceleroBasicMeas.p_rms = (float)Convert.ToDouble(reader["mes_rms"].ToString());
                    acceleroBasicMeas.p_realpeak = (float)Convert.ToDouble(reader["mes_realpeak"].ToString());
                    // mes_sensivity is the column name created in CreateTable; both places must
                    // keep the same spelling.
                    acceleroBasicMeas.p_sensitivity = (float)Convert.ToDouble(reader["mes_sensivity"].ToString());
                    acceleroBasicMeas.p_filter = Convert.ToInt32(reader["mes_filter"].ToString());
                    acceleroBasicMeas.p_resonant = Convert.ToInt32(reader["mes_resonant"].ToString());
                    acceleroBasicMeas.p_mixer = Convert.ToInt32(reader["mes_mixer"].ToString());
                    // A NULL date leaves p_timestamp unset instead of throwing.
                    if (reader["mes_datetime"] != null && reader["mes_datetime"] != DBNull.Value)
                    {
                        // The date is turned into text and parsed back, both with the current
                        // culture.
                        acceleroBasicMeas.p_timestamp = Convert.ToDateTime(reader["mes_datetime"].ToString());
                    }
                    acceleroBasicMeas.p_sensorSerial = Convert.ToInt32(reader["mes_senserial"].ToString());
                    acceleroBasicMeas.p_instrumentSerial = Convert.ToInt32(reader["mes_instserial"].ToString());
                    if (reader["mes_senlcdate"] != null && reader["mes_senlcdate"] != DBNull.Value)
                    {
                        acceleroBasicMeas.p_sensorCalibTimestamp = Convert.ToDateTime(reader["mes_senlcdate"].ToString());
                    }
                    if (reader["mes_inslcdate"] != null && reader["mes_inslcdate"] != DBNull.Value)
                    {
                        acceleroBasicMeas.p_instrumentCalibTimestamp = Convert.ToDateTime(reader["mes_inslcdate"].ToString());
                    }
                    // float.Parse also throws on an empty string, so a NULL speed fails the read
                    // like the other numeric columns.
                    acceleroBasicMeas.p_speed = float.Parse(reader["mes_speed"].ToString());
                    acceleroBasicMeas.p_samplerate = Convert.ToInt32(reader["mes_samplerate"].ToString());
                    acceleroBasicMeas.p_recordtime = Convert.ToInt32(reader["mes_recordtime"].ToString());

                    returnObjectList.Add(acceleroBasicMeas);
                }
                reader.Close();

                // The rows are already read when this runs. It throws whenever CallDepth is below
                // LazynessLevel, e.g. CallDepth 1 with LazynessLevel 2, and the catch below turns
                // that into the general read error; with LazynessLevel at or below the depth the
                // rows are returned.
                if (PersistenceFacade.GetInstance.CallDepth < PersistenceFacade.GetInstance.LazynessLevel)
                {
                    throw new Exception("Get AcceleroBasicMeas with lazyness level >0 is not implemented.");
                }
            }
            catch (Exception ex)
            {
                // Catches every failure, the lazyness check included, logs it and throws a new
                // Exception whose message embeds ex.ToString(), stack trace included.
                Log.Instance.LogMsg("Error during execution of GetFromStorage: " + ex, Log.Level.Error);
                throw new Exception("Error during execution of GetFromStorage: " + ex);
            }
            finally
            {
                if (reader != null)
                {
                    reader.Close();
                }
                PersistenceFacade.GetInstance.CallDepth--;
            }
            return returnObjectList;
        }

        /// <summary>
        /// Operation to get a specific object of type AcceleroBasicMeas from the persistency layer
        /// IF the object contains the Id of the object it will be returned.
        /// If only a timestamp part of the object is filled, all basic measurements getting from the
        /// cache which are written after this timestamp will be returned (if any present).
        /// </summary>
        /// <param name="entity">The entity.</param>
        /// <returns>
        /// List of AcceleroBasicMeas object
        /// </returns>
        public override List<object> Get(object entity)
        {
            // Equivalent to Get(entity, null, null).
            return Get(entity, null);
        }

        public override List<object> Get(object entity, object filterObj)
        {
            // Only a null filter is accepted; any other value throws NotImplementedException
            // before the database is touched.
            if (filterObj == null)
                return Get(entity, null, null);
            else
                throw new NotImplementedException("Filter objects not implemented.");
        }

        /// <summary>
        /// Operation to get a specific object of type AcceleroBasicMeas from the persistency layer
        /// IF the object contains the Id of the object it will be returned.
        /// If only a timestamp part of the object is filled, all basic measurements getting from the
        /// cache which are written after this timestamp will be returned (if any present).
        /// </summary>
        /// <param name="entity">The entity.</param>
        /// <param name="filterObj1">The filter obj.</param>
        /// <param name="filterObj2">The filter object2.</param>
        /// <returns>
        /// List of AcceleroBasicMeas objects.
        /// </returns>
        public override List<object> Get(object entity, object filterObj1, object filterObj2)
        {
            // A null entity is rejected here too, since the is test is false for null.
            if (!(entity is AcceleroBasicMeas))
            {
                throw new Exception("Passed entity object is not of AcceleroBasicMeas type");
            }

            return GetFromStorage(entity, filterObj1, filterObj2);
        }

        /// <summary>
        /// Gets all accelerometer basic measurements from storage.
        /// </summary>
        /// <param name="entity">The entity.</param>
        /// <param name="filterObj1">The filter obj1.</param>
        /// <param name="filterObj2">The filter obj2.</param>
        /// <returns>List of AcceleroBasicMeas objects.</returns>
        public List<object> GetFromStorage(object entity, object filterObj1, object filterObj2)
        {
            List<object> returnObjectList = new List<object>();
            IDataReader reader = null;
            // Records whether a where clause has been written yet, so the first condition gets
            // where and each later one gets and.
            bool nextCriteria = false;

            // Raised before the type check, so the throwing path just below must lower it by hand,
            // since it lies outside the try/finally.
            PersistenceFacade.GetInstance.CallDepth++;

            AcceleroBasicMeas acceleroBasicMeas = entity as AcceleroBasicMeas;

            if (acceleroBasicMeas == null)
            {
                PersistenceFacade.GetInstance.CallDepth--;
                throw new Exception("Passed entity object is not of AcceleroBasicMeas type");
            }

            // The trailing space keeps an appended where or and apart from the table name.
            string selectString = string.Format("select * from {0} ", m_tableName);

            // Only these five properties filter. Each one that is set adds an equality test joined
            // with and, and unset ones are left out, so an entity with none of them set returns
            // the whole table. For example node id 3 and sensor serial 17 give: select * from
            // tbl_tran_measur_accelerobasic where node_id='3' and mes_senserial='17'
            if (acceleroBasicMeas.p_id.HasValue)
            {
                if (!nextCriteria)
                {
                    selectString += string.Format("where ");
                }
                else
                {
                    selectString += string.Format("and ");
                }
                // Numbers are quoted, but SQLite applies the integer column's affinity to the text
                // literal, so '5' still matches a stored 5.
                selectString += string.Format("mes_id='{0}' ", acceleroBasicMeas.p_id);
                nextCriteria = true;
            }
            if (acceleroBasicMeas.p_nodeId.HasValue)
            {
                if (!nextCriteria)
                {
                    selectString += string.Format("where ");
                }
                else
                {
                    selectString += string.Format("and ");
                }
                selectString += string.Format("node_id='{0}' ", acceleroBasicMeas.p_nodeId);
                nextCriteria = true;
            }
            // An empty soft id counts as unset, so it cannot be used to search for rows with an
            // empty soft id.
            if ((acceleroBasicMeas.p_softId != null) && (acceleroBasicMeas.p_softId != string.Empty))
            {
                if (!nextCriteria)
                {
                    selectString += string.Format("where ");
                }
                else
                {
                    selectString += string.Format("and ");
                }
                // Single quotes are doubled so the value stays one SQL literal; a soft id a'b is
                // sent as 'a''b'.
                selectString += string.Format("mes_softid='{0}' ", acceleroBasicMeas.p_softId.Replace("'", "''"));
                nextCriteria = true;
            }
            if (acceleroBasicMeas.p_instrumentSerial.HasValue)
            {
                if (!nextCriteria)
                {
                    selectString += string.Format("where ");
                }
                else
                {
                    selectString += string.Format("and ");
                }
                selectString += string.Format("mes_instserial='{0}' ", acceleroBasicMeas.p_instrumentSerial);
                nextCriteria = true;
            }
            if (acceleroBasicMeas.p_sensorSerial.HasValue)
            {
                if (!nextCriteria)
                {
                    selectString += string.Format("where ");
                }
                else
                {
                    selectString += string.Format("and ");
                }
                selectString += string.Format("mes_senserial='{0}' ", acceleroBasicMeas.p_sensorSerial);
                nextCriteria = true;
            }
            nextCriteria = true;

            try
            {
                reader = m_sqliteDAL.ExecuteReader(selectString);
                while (reader.Read())
                {
                    // A fresh object is built for each row; the entity passed in is left
                    // unchanged.
                    acceleroBasicMeas = new AcceleroBasicMeas();
                    // Same conversion rules as in Get(): a NULL in any non-date column makes the
                    // whole call fail, and only the three datetime columns may be NULL.
                    acceleroBasicMeas.p_id = Convert.ToInt32(reader["mes_id"].ToString());
                    acceleroBasicMeas.p_nodeId = Convert.ToInt32(reader["node_id"].ToString());
                    acceleroBasicMeas.p_isManual = Convert.ToBoolean(reader["mes_flag"].ToString());
                    acceleroBasicMeas.p_softId = Convert.ToString(reader["mes_softid"].ToString());
                    acceleroBasicMeas.p_rms = (float)Convert.ToDouble(reader["mes_rms"].ToString());
                    acceleroBasicMeas.p_realpeak = (float)Convert.ToDouble(reader["mes_realpeak"].ToString());
                    acceleroBasicMeas.p_sensitivity = (float)Convert.ToDouble(reader["mes_sensivity"].ToString());
                    acceleroBasicMeas.p_filter = Convert.ToInt32(reader["mes_filter"].ToString());
                    acceleroBasicMeas.p_resonant = Convert.ToInt32(reader["mes_resonant"].ToString());
                    acceleroBasicMeas.p_mixer = Convert.ToInt32(reader["mes_mixer"].ToString());
                    if (reader["mes_datetime"] != null && reader["mes_datetime"] != DBNull.Value)
                    {
                        acceleroBasicMeas.p_timestamp = Convert.ToDateTime(reader["mes_datetime"].ToString());
                    }
                    acceleroBasicMeas.p_sensorSerial = Convert.ToInt32(reader["mes_senserial"].ToString());
                    acceleroBasicMeas.p_instrumentSerial = Convert.ToInt32(reader["mes_instserial"].ToString());
                    if (reader["mes_senlcdate"] != null && reader["mes_senlcdate"] != DBNull.Value)
                    {
                        acceleroBasicMeas.p_sensorCalibTimestamp = Convert.ToDateTime(reader["mes_senlcdate"].ToString());
                    }
                    if (reader["mes_inslcdate"] != null && reader["mes_inslcdate"] != DBNull.Value)
                    {
                        acceleroBasicMeas.p_instrumentCalibTimestamp = Convert.ToDateTime(reader["mes_inslcdate"].ToString());
                    }
                    acceleroBasicMeas.p_speed = float.Parse(reader["mes_speed"].ToString());
                    acceleroBasicMeas.p_samplerate = Convert.ToInt32(reader["mes_samplerate"].ToString());
                    acceleroBasicMeas.p_recordtime = Convert.ToInt32(reader["mes_recordtime"].ToString());

                    returnObjectList.Add(acceleroBasicMeas);
                }
                reader.Close();

                // Same lazyness rule as in Get(): with CallDepth below LazynessLevel the rows read
                // so far are dropped and an exception is raised.
                if (PersistenceFacade.GetInstance.CallDepth < PersistenceFacade.GetInstance.LazynessLevel)
                {
                    throw new Exception("Get AcceleroBasicMeas with lazyness level >0 is not implemented.");
                }
            }
            catch (Exception ex)
            {
                Log.Instance.LogMsg("Error during execution of GetFromStorage: " + ex, Log.Level.Error);
                throw new Exception("Error during execution of GetFromStorage: " + ex);
            }
            finally
            {
                if (reader != null)
                {
                    reader.Close();
                }
                PersistenceFacade.GetInstance.CallDepth--;
            }
            return returnObjectList;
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
        /// Operation to remove an accelerometer basic measurement of type AcceleroBasicMeas from the persistency layer.
        /// The specified entity must have the Id field correctly filled.
        /// </summary>
        /// <param name="obj">The accelerometer basic measurement to remove (AcceleroBasicMeas).</param>
        /// <param name="isRealDelete">Indicates whether the object shall be realy deleted or set to non active.
        /// Attention, not all removes are performed real removes!</param>
        /// <exception cref="System.NotImplementedException"></exception>
        public override void Remove(object obj, bool isRealDelete)
        {
            throw new System.NotImplementedException("Not Implemented");
        }

        /// <summary>
        /// Operation to remove an accelerometer basic measurement of type AcceleroBasicMeas from the persistency layer.
        /// The specified entity must have the Id field correctly filled.
        /// </summary>
        /// <param name="obj">The accelerometer basic measurement to remove (AcceleroBasicMeas).</param>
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
        /// an object of type AcceleroBasicMeas.
        /// </summary>
        /// <param name="obj">The object to set in persistency (type AcceleroBasicMeas).</param>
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
            // Drop and create sit in separate try blocks: a failed drop is only logged as a
            // warning and the create is still tried, while a failed create is logged as an error
            // and rethrown.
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
                // Without IF NOT EXISTS this throws if the drop failed and the table is still
                // there.
                CreateTable();
            }
            catch (Exception e)
            {
                Log.Instance.LogMsg(e.Message, Log.Level.Error);
                throw e;
            }
        }

        /// <summary>
        /// Operation to create the table for AcceleroBasicMeas.
        /// </summary>
        /// <exception cref="System.Exception"></exception>
        public void CreateTable()
        {
            string queryStr = null;
            try
            {
                // No column except mes_id is NOT NULL, so rows with NULLs can be stored, yet the
                // read methods accept NULL only in the three datetime columns. SQLite does not
                // enforce declared lengths, so varchar(6) does not limit mes_softid to six
                // characters. mes_id must stay INTEGER PRIMARY KEY for AUTOINCREMENT to be
                // accepted.
                queryStr =
                    "CREATE TABLE {0} (" +
                        "mes_id INTEGER PRIMARY KEY AUTOINCREMENT," +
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
                        "mes_senlcdate datetime, " +
                        "mes_inslcdate datetime," +
                        "mes_speed float," +
                        "mes_recordtime int," +
                        "mes_samplerate int" +
                        ");";
                // {0} is the only brace pair, so string.Format replaces only the table name.
                queryStr = string.Format(queryStr, m_tableName);

                m_sqliteDAL.ExecuteNonQuery(queryStr, true);
            }
            catch (Exception e)
            {
                // The message carries the full CREATE statement, so the log shows the schema that
                // failed.
                throw new Exception(string.Format("Exception during query {0}: {1}", queryStr, e.Message));
            }
        }

        /// <summary>
        /// Operation to drop the table AcceleroBasicMeas.
        /// </summary>
        /// <exception cref="System.Exception"></exception>
        public void DropTable()
        {
            string queryStr = null;

            try
            {
                // IF EXISTS makes dropping a missing table succeed.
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
                // Logging name "AcceleroBasic", not the table name.
                return m_className;
            }
        }
    }
}
