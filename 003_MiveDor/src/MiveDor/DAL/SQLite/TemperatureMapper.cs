/*
 * Maps TemperatureMeas objects to and from the SQLite table tbl_tran_measur_tempbasic by building
 * SQL text and running it through a SQLiteDAL that each mapper creates for itself. Reads come
 * either as a full table scan from Get() or through the Get overload chain, which type-checks the
 * entity and ends in GetFromStorage, where the entity's non-null fields become AND-ed equality
 * conditions. Both read paths raise and lower the CallDepth counter on the PersistenceFacade
 * singleton and compare it with LazynessLevel once the rows are read. Set inserts one row,
 * RecreateTable drops and recreates the table, and CloseDatabase closes this mapper's SQLiteDAL.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SQLite;
using System.Linq;
using Persistency.Model;
using GARRALIA2xxDAL.SQLite;
using SingletonLogger.Logger;

namespace MiveDor.DAL.SQLite
{
    #region Temperature
    /// <summary>
    /// Fills the PersistenceLayerMapper contract for temperature rows; the Remove overloads and the
    /// GUID lookup only throw.
    /// </summary>
    class TemperatureMapper : PersistenceLayerMapper
    {
        /// <summary>
        /// Built in the constructor, one per mapper instance, so CloseDatabase affects only the
        /// object held here.
        /// </summary>
        SQLiteDAL m_sqliteDAL;
        string m_tableName = "tbl_tran_measur_tempbasic"; //!< Temperature measurements
        /// <summary>
        /// Gives the entity type's name, TemperatureMeas, not the mapper's own name; the static
        /// initializer below computes it once.
        /// </summary>
        public static string className { get { return m_className; } }//!< Returns the class name
        static string m_className = typeof(TemperatureMeas).Name;//!< Class nanme

        public TemperatureMapper()
        {
            m_sqliteDAL = new SQLiteDAL();
        }

        /// <summary>
        /// Differs from the parameterless constructor only in which SQLiteDAL constructor it calls;
        /// the database argument is handed over unchanged.
        /// </summary>
        public TemperatureMapper(string database)
        {
            m_sqliteDAL = new SQLiteDAL(database);
        }

        #region Query
        /// <summary>
        /// Unfiltered read that returns one TemperatureMeas per row inside a List&lt;object&gt;, in
        /// whatever order SQLite returns them; an empty table gives an empty list.
        /// </summary>
        public override List<object> Get()
        {
            List<object> records = new List<object>();
            SQLiteDataReader dataReader = null;
            TemperatureMeas temperatureMeas = null;
            // Raised before the try so that the decrement in finally always pairs with it, even
            // when the read fails.
            PersistenceFacade.GetInstance.CallDepth++;
            string query = string.Format("select * from {0};", m_tableName);
            try
            {
                dataReader = m_sqliteDAL.ExecuteReader(query);
                while (dataReader.Read())
                {
                    temperatureMeas = new TemperatureMeas();
                    // Each value goes through its string form, so a NULL here becomes an empty
                    // string, Convert.ToInt32 throws FormatException, and the whole call fails
                    // through the catch below.
                    temperatureMeas.p_id = Convert.ToInt32(dataReader["mes_id"].ToString());
                    temperatureMeas.p_nodeId = Convert.ToInt32(dataReader["node_id"].ToString());
                    // Set writes p_isManual through string.Format, so a bool is stored as the text
                    // True or False, which Convert.ToBoolean parses back here.
                    temperatureMeas.p_isManual = Convert.ToBoolean(dataReader["mes_flag"].ToString());
                    temperatureMeas.p_rms = Convert.ToSingle(dataReader["mes_rms"].ToString());
                    float emissivity;
                    // The column check lets a table created without mes_emissivity still be read,
                    // and TryParse leaves p_emissivity untouched on NULL, because DBNull becomes
                    // an empty string.
                    if (SQLiteDALHelper.HasColumn(dataReader, "mes_emissivity") && Single.TryParse(dataReader["mes_emissivity"].ToString(), out emissivity))
                    {
                        temperatureMeas.p_emissivity = emissivity;
                    }
                    // Nullable date columns are assigned only when a value is present; otherwise
                    // the property keeps the value a new TemperatureMeas starts with.
                    if (dataReader["mes_datetime"] != null && dataReader["mes_datetime"] != DBNull.Value)
                    {
                        temperatureMeas.p_timestamp = Convert.ToDateTime(dataReader["mes_datetime"].ToString());
                    }
                    temperatureMeas.p_sensorSerial = Convert.ToInt32(dataReader["mes_senserial"].ToString());
                    temperatureMeas.p_instrumentSerial = Convert.ToInt32(dataReader["mes_instserial"].ToString());
                    if (dataReader["mes_senlcdate"] != null && dataReader["mes_senlcdate"] != DBNull.Value)
                    {
                        temperatureMeas.p_sensorCalibTimestamp = Convert.ToDateTime(dataReader["mes_senlcdate"].ToString());
                    }
                    if (dataReader["mes_inslcdate"] != null && dataReader["mes_inslcdate"] != DBNull.Value)
                    {
                        temperatureMeas.p_instrumentCalibTimestamp = Convert.ToDateTime(dataReader["mes_inslcdate"].ToString());
                    }
                    // A NULL softId comes back as an empty string rather than null.
                    temperatureMeas.p_softId = Convert.ToString(dataReader["mes_softid"].ToString());

                    records.Add(temperatureMeas);
                }

                // Closed as soon as the loop ends; the finally block closes it again for the path
                // where an exception leaves the loop early.
                dataReader.Close();

                // If CallDepth starts at 0, a top-level call sees 1 here, so any LazynessLevel
                // above the current depth turns a completed read into an error. For example, depth
                // 1 and LazynessLevel 2 gives 1 < 2 and the call throws.
                if (PersistenceFacade.GetInstance.CallDepth < PersistenceFacade.GetInstance.LazynessLevel)
                {
                    throw new Exception("Get CategoryDetail with lazyness level >0 is not implemented.");
                }
            }
            catch (Exception e)
            {
                // Every failure, including the depth check above, is logged at Error level and
                // rethrown as a plain Exception whose message carries the original's full ToString
                // text, stack trace included.
                SingletonLogger.Logger.Log.Instance.LogMsg("Error during execution of GetFromStorage: " + e, Log.Level.Error);
                throw new Exception("Error during execution of GetFromStorage: " + e);
            }
            finally
            {
                if (dataReader != null)
                    dataReader.Close();
                PersistenceFacade.GetInstance.CallDepth--;
            }
            return records;
        }

        /// <summary>
        /// Start of the filtered chain: Get(entity) calls Get(entity, null), which calls
        /// Get(entity, null, null), which calls GetFromStorage.
        /// </summary>
        public override List<object> Get(object entity)
        {
            return Get(entity, null);
        }

        /// <summary>
        /// Only a null filter is accepted; any other value throws NotImplementedException before
        /// the database is touched.
        /// </summary>
        public override List<object> Get(object entity, object filterObj)
        {
            if (filterObj == null)
            {
                return Get(entity, null, null);
            }
            else throw new NotImplementedException("Filter objects not implemented.");
        }

        /// <summary>
        /// Rejects null and entities that are not TemperatureMeas. The two filter arguments are
        /// passed on, but GetFromStorage never reads them.
        /// </summary>
        public override List<object> Get(object entity, object filterObj1, object filterObj2)
        {
            TemperatureMeas opms = entity as TemperatureMeas;
            if (opms == null)
                throw new Exception("Passed entity object is not of TemperatureMeas type");
            return GetFromStorage(entity, filterObj1, filterObj2);
        }
        #endregion

        /// <summary>
        /// Query by example: each set field of the entity adds one equality condition, so an entity
        /// with nothing set returns the whole table, just as Get() does.
        /// </summary>
        public List<object> GetFromStorage(object entity, object filterObj1, object filterObj2)
        {
            List<object> records = new List<object>();
            IDataReader dataReader = null;
            // Makes the first condition start with where and each later one with and.
            bool hasWhere = false;
            TemperatureMeas opms = entity as TemperatureMeas;
            if (opms == null)
                throw new Exception("Passed entity object is not of TemperatureMeas type");

            PersistenceFacade.GetInstance.CallDepth++;

            string query = string.Format("select * from {0} ", m_tableName);

            // Example: an entity with only p_nodeId = 3 and p_sensorSerial = 17 produces select *
            // from tbl_tran_measur_tempbasic where node_id='3' and mes_senserial='17' .
            if (opms.p_id != null)
            {
                if (!hasWhere) query += string.Format("where ");
                else query += string.Format("and ");
                query += string.Format("mes_id='{0}' ", opms.p_id);
                hasWhere = true;
            }
            if (opms.p_nodeId != null)
            {
                if (!hasWhere) query += string.Format("where ");
                else query += string.Format("and ");
                query += string.Format("node_id='{0}' ", opms.p_nodeId);
                hasWhere = true;
            }
            // An empty softId counts as unset, and single quotes are doubled so the value stays
            // inside its SQL string literal.
            if (opms.p_softId != null && opms.p_softId != string.Empty)
            {
                if (!hasWhere) query += string.Format("where ");
                else query += string.Format("and ");
                query += string.Format("mes_softid='{0}' ", opms.p_softId.Replace("'", "''"));
                hasWhere = true;
            }
            if (opms.p_instrumentSerial != null)
            {
                if (!hasWhere) query += string.Format("where ");
                else query += string.Format("and ");
                query += string.Format("mes_instserial='{0}' ", opms.p_instrumentSerial);
                hasWhere = true;
            }
            if (opms.p_sensorSerial != null)
            {
                if (!hasWhere) query += string.Format("where ");
                else query += string.Format("and ");
                query += string.Format("mes_senserial='{0}' ", opms.p_sensorSerial);
                hasWhere = true;
            }

            try
            {
                dataReader = m_sqliteDAL.ExecuteReader(query);

                while (dataReader.Read())
                {
                    // From here on the variable names each new result row; the caller's entity
                    // object itself is not modified.
                    opms = new TemperatureMeas();
                    opms.p_id = Convert.ToInt32(dataReader["mes_id"].ToString());
                    opms.p_nodeId = Convert.ToInt32(dataReader["node_id"].ToString());
                    opms.p_isManual = Convert.ToBoolean(dataReader["mes_flag"].ToString());
                    opms.p_rms = Convert.ToSingle(dataReader["mes_rms"].ToString());
                    float emissivity;
                    // As in Get(), a missing mes_emissivity column or an unparsable value leaves
                    // p_emissivity unset instead of failing.
                    if (SQLiteDALHelper.HasColumn(dataReader, "mes_emissivity") && Single.TryParse(dataReader["mes_emissivity"].ToString(), out emissivity))
                    {
                        opms.p_emissivity = emissivity;
                    }
                    if (dataReader["mes_datetime"] != null && dataReader["mes_datetime"] != DBNull.Value)
                    {
                        opms.p_timestamp = Convert.ToDateTime(dataReader["mes_datetime"].ToString());
                    }
                    opms.p_sensorSerial = Convert.ToInt32(dataReader["mes_senserial"].ToString());
                    opms.p_instrumentSerial = Convert.ToInt32(dataReader["mes_instserial"].ToString());
                    if (dataReader["mes_senlcdate"] != null && dataReader["mes_senlcdate"] != DBNull.Value)
                    {
                        opms.p_sensorCalibTimestamp = Convert.ToDateTime(dataReader["mes_senlcdate"].ToString());
                    }
                    if (dataReader["mes_inslcdate"] != null && dataReader["mes_inslcdate"] != DBNull.Value)
                    {
                        opms.p_instrumentCalibTimestamp = Convert.ToDateTime(dataReader["mes_inslcdate"].ToString());
                    }
                    opms.p_softId = Convert.ToString(dataReader["mes_softid"].ToString());

                    records.Add(opms);
                }

                dataReader.Close();

                // Same depth test as in Get(): running below LazynessLevel turns an otherwise
                // successful read into an error.
                if (PersistenceFacade.GetInstance.CallDepth < PersistenceFacade.GetInstance.LazynessLevel)
                {
                    throw new Exception("Get CategoryDetail with lazyness level >0 is not implemented.");
                }
            }
            catch (Exception e)
            {
                SingletonLogger.Logger.Log.Instance.LogMsg("Error during execution of GetFromStorage: " + e, Log.Level.Error);
                throw new Exception("Error during execution of GetFromStorage: " + e);
            }
            finally
            {
                // Runs on success and on failure, and restores CallDepth to its value from before
                // the call.
                if (dataReader != null)
                    dataReader.Close();
                PersistenceFacade.GetInstance.CallDepth--;
            }
            return records;
        }

        /// <summary>
        /// Always throws, because the table defined in CreateTable has no GUID column; lookups go
        /// through the entity overloads.
        /// </summary>
        public override object GetFromStorage(Guid guid)
        {
            throw new NotImplementedException("No Get based on GUID (does not exist in SQLite).");
        }
        #region Command
        /// <summary>
        /// Insert an observation in the database.
        /// </summary>
        /// <param name="obj"></param>
        public override void Set(object obj)
        {
            // A null or wrongly typed argument is rejected before any SQL is built.
            TemperatureMeas temperatureMeas = obj as TemperatureMeas;
            if (temperatureMeas == null)
                throw new Exception("Passed object is not of TemperatureMeas type");

            string query = null;
            try
            {
                query = string.Format("insert into {0} ", m_tableName);
                // mes_id is left out so SQLite assigns it through AUTOINCREMENT. The node and
                // serial placeholders are unquoted, while the other values are written as string
                // literals.
                query += "(node_id, mes_flag, mes_softid, mes_emissivity, mes_rms, mes_datetime, mes_senserial, mes_instserial, mes_senlcdate, mes_inslcdate) values ({0},'{1}','{2}','{3}','{4}','{5}',{6},{7},'{8}','{9}');";
                // Dates are formatted to whole seconds, so a row read back can differ from the
                // written value by less than a second. A null softId is formatted as an empty
                // string.
                query = string.Format(query, temperatureMeas.p_nodeId,
                    temperatureMeas.p_isManual,
                    temperatureMeas.p_softId == null ? null : temperatureMeas.p_softId.Replace("'", "''"),
                    temperatureMeas.p_emissivity ?? 1, // unset: the column's default
                    temperatureMeas.p_rms,
                    temperatureMeas.p_timestamp.ToString("yyyy-MM-dd HH:mm:ss"),
                    temperatureMeas.p_sensorSerial,
                    temperatureMeas.p_instrumentSerial,
                    temperatureMeas.p_sensorCalibTimestamp.ToString("yyyy-MM-dd HH:mm:ss"),
                    temperatureMeas.p_instrumentCalibTimestamp.ToString("yyyy-MM-dd HH:mm:ss"));

                // The new mes_id is not read back, so temperatureMeas.p_id keeps its previous
                // value.
                m_sqliteDAL.ExecuteNonQuery(query, true);
                Log.Instance.LogMsg("TemperatureMeasMapper - TemperatureMeas inserted to DB " + temperatureMeas.ToString(), Log.Level.Verbose);
            }
            catch (Exception e)
            {
                // Nothing is logged here. The caller gets the finished SQL text and the original
                // message, but not the original exception object.
                throw new Exception(string.Format("Exception during query {0}: {1}", query, e.Message));
            }
        }
        #endregion

        /// <summary>
        /// Both Remove overloads always throw, so rows can only be added, or cleared all at once
        /// through RecreateTable.
        /// </summary>
        public override void Remove(object obj, bool isRealDelete)
        {
            throw new NotImplementedException("No remove implemented for SQLite.");
        }

        public override void Remove(object obj, object objFilter, bool isRealDelete)
        {
            throw new NotImplementedException("No remove implemented for SQLite.");
        }

        /// <summary>
        /// A drop error is only logged as a warning so that creation is still tried; a create error
        /// is logged and rethrown. All stored measurements are discarded.
        /// </summary>
        public override void RecreateTable()
        {
            try { DropTable(); }
            catch (Exception ex) { Log.Instance.LogMsg(ex.Message, Log.Level.Warning); }
            try { CreateTable(); }
            catch (Exception ex) { Log.Instance.LogMsg(ex.Message, Log.Level.Error); throw ex; }
        }

        public void CreateTable()
        {
            string query = null;
            try
            {
                // CREATE TABLE has no IF NOT EXISTS, so it fails when the table already exists,
                // which is why RecreateTable drops first. mes_emissivity comes last with DEFAULT
                // 1.
                query = string.Format("CREATE TABLE {0} (mes_id INTEGER PRIMARY KEY AUTOINCREMENT,node_id int,mes_flag bit(1),mes_softid varchar(6),mes_rms float,mes_datetime datetime,mes_senserial int,mes_instserial int,mes_senlcdate datetime, mes_inslcdate datetime, mes_emissivity float DEFAULT 1);", m_tableName);
                m_sqliteDAL.ExecuteNonQuery(query, true);
            }
            catch (Exception e)
            {
                throw new Exception(string.Format("Exception during query {0}: {1}", query, e.Message));
            }
        }

        public void DropTable()
        {
            string query = null;
            try
            {

                // IF EXISTS makes dropping a missing table a no-op rather than an error.
                query = string.Format("DROP TABLE IF EXISTS {0};", m_tableName);
                m_sqliteDAL.ExecuteNonQuery(query, true);
            }
            catch (Exception e)
            {
                throw new Exception(string.Format("Exception during remove of table {0}: {1}", query, e.Message));
            }
        }

        #region Cleanup
        /// <summary>
        /// Delegates to the SQLiteDAL that this instance created in its constructor.
        /// </summary>
        public override void CloseDatabase()
        {
            m_sqliteDAL.CloseDataBase();
        }
        #endregion
    }
    #endregion
}
