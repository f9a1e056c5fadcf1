/*
 * Stores and loads HumidityMeas records in the SQLite table tbl_tran_measur_humiditybasic: dry and
 * relative-humidity readings, plus node, serial, calibration-date and softId columns. Get()
 * returns the whole table, while Get(entity) passes through two overloads that reject filters and
 * wrong types before GetFromStorage turns the entity's non-null fields into where conditions. Both
 * reads raise the CallDepth counter of the PersistenceFacade singleton while they run and fail
 * when it is below LazynessLevel. Set adds one row, RecreateTable replaces the table with an empty
 * one, and the Remove and GUID lookup methods only throw.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SQLite;
using System.Linq;
using Persistency.Model;
using SingletonLogger.Logger;

namespace Persistency.DAL.SQLite
{
    #region Humidity
    /// <summary>
    /// Each instance holds its own SQLiteDAL; the table name is a per-instance field that no method
    /// changes.
    /// </summary>
    class HumidityMapper : PersistenceLayerMapper
    {
        SQLiteDAL m_sqliteDAL;
        string m_tableName = "tbl_tran_measur_humiditybasic"; //!< Humidity measurements
        /// <summary>
        /// Reports HumidityMeas, the entity type, rather than the mapper's name.
        /// </summary>
        public static string className { get { return m_className; } }//!< Returns the class name
        static string m_className = typeof(HumidityMeas).Name;//!< Class nanme

        public HumidityMapper()
        {
            m_sqliteDAL = new SQLiteDAL();
        }

        /// <summary>
        /// Hands the database argument straight to SQLiteDAL; the parameterless constructor leaves
        /// that choice to SQLiteDAL.
        /// </summary>
        public HumidityMapper(string database)
        {
            m_sqliteDAL = new SQLiteDAL(database);
        }

        #region Query
        /// <summary>
        /// Unfiltered read: one HumidityMeas per row, in whatever order SQLite returns them, and an
        /// empty list for an empty table.
        /// </summary>
        public override List<object> Get()
        {
            List<object> records = new List<object>();
            SQLiteDataReader dataReader = null;
            HumidityMeas humidityMeas = null;
            // Raised outside the try; the finally block lowers it again whatever happens inside.
            PersistenceFacade.GetInstance.CallDepth++;
            string query = string.Format("select * from {0};", m_tableName);
            try
            {
                dataReader = m_sqliteDAL.ExecuteReader(query);
                while (dataReader.Read())
                {
                    humidityMeas = new HumidityMeas();
                    // Values are read through ToString, so a NULL in an int or float column such
                    // as mes_dry becomes an empty string, makes Convert throw, and fails the whole
                    // read.
                    humidityMeas.p_id = Convert.ToInt32(dataReader["mes_id"].ToString());
                    humidityMeas.p_nodeId = Convert.ToInt32(dataReader["node_id"].ToString());
                    // mes_flag holds the text that Set wrote from p_isManual, True or False, which
                    // Convert.ToBoolean parses.
                    humidityMeas.p_isManual = Convert.ToBoolean(dataReader["mes_flag"].ToString());
                    humidityMeas.p_dry = Convert.ToSingle(dataReader["mes_dry"].ToString());
                    humidityMeas.p_relativehumidity = Convert.ToSingle(dataReader["mes_relativehumidity"].ToString());
                    // Date columns may be NULL; in that case the property keeps its initial value
                    // instead of failing.
                    if (dataReader["mes_datetime"] != null && dataReader["mes_datetime"] != DBNull.Value)
                    {
                        humidityMeas.p_timestamp = Convert.ToDateTime(dataReader["mes_datetime"].ToString());
                    }
                    humidityMeas.p_sensorSerial = Convert.ToInt32(dataReader["mes_senserial"].ToString());
                    humidityMeas.p_instrumentSerial = Convert.ToInt32(dataReader["mes_instserial"].ToString());
                    if (dataReader["mes_senlcdate"] != null && dataReader["mes_senlcdate"] != DBNull.Value)
                    {
                        humidityMeas.p_sensorCalibTimestamp = Convert.ToDateTime(dataReader["mes_senlcdate"].ToString());
                    }
                    if (dataReader["mes_inslcdate"] != null && dataReader["mes_inslcdate"] != DBNull.Value)
                    {
                        humidityMeas.p_instrumentCalibTimestamp = Convert.ToDateTime(dataReader["mes_inslcdate"].ToString());
                    }
                    // A NULL softId reads back as an empty string.
                    humidityMeas.p_softId = Convert.ToString(dataReader["mes_softid"].ToString());

                    records.Add(humidityMeas);
                }

                dataReader.Close();

                // If CallDepth starts at 0, a top-level call sees 1 here. LazynessLevel 0 or 1
                // passes, while 2 or more throws and the catch reports it as a read error.
                if (PersistenceFacade.GetInstance.CallDepth < PersistenceFacade.GetInstance.LazynessLevel)
                {
                    throw new Exception("Get Humidity with lazyness level >0 is not implemented.");
                }
            }
            catch (Exception e)
            {
                // Logs every error and rethrows it as a new Exception carrying the original's full
                // text, including the stack trace.
                SingletonLogger.Logger.Log.Instance.LogMsg("Error during execution of GetFromStorage: " + e, Log.Level.Error);
                throw new Exception("Error during execution of GetFromStorage: " + e);
            }
            finally
            {
                // Covers the path where an exception skipped the Close above.
                if (dataReader != null)
                    dataReader.Close();
                PersistenceFacade.GetInstance.CallDepth--;
            }
            return records;
        }

        /// <summary>
        /// Forwards with no filter, which the next overload requires.
        /// </summary>
        public override List<object> Get(object entity)
        {
            return Get(entity, null);
        }

        /// <summary>
        /// A non-null filter throws NotImplementedException; null moves on to the three-argument
        /// overload.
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
        /// The type check rejects null and non-HumidityMeas entities. filterObj1 and filterObj2
        /// travel on to GetFromStorage, which ignores them.
        /// </summary>
        public override List<object> Get(object entity, object filterObj1, object filterObj2)
        {
            HumidityMeas opms = entity as HumidityMeas;
            if (opms == null)
                throw new Exception("Passed entity object is not of HumidityMeas type");
            return GetFromStorage(entity, filterObj1, filterObj2);
        }
        #endregion

        /// <summary>
        /// Null fields and an empty softId add no condition, so an entity with nothing set yields
        /// the full table.
        /// </summary>
        public List<object> GetFromStorage(object entity, object filterObj1, object filterObj2)
        {
            List<object> records = new List<object>();
            IDataReader dataReader = null;
            bool hasWhere = false;
            HumidityMeas opms = entity as HumidityMeas;
            if (opms == null)
                throw new Exception("Passed entity object is not of HumidityMeas type");

            PersistenceFacade.GetInstance.CallDepth++;

            string query = string.Format("select * from {0} ", m_tableName);

            // Example: p_id = 5 and p_softId = "A'B" produce select * from
            // tbl_tran_measur_humiditybasic where mes_id='5' and mes_softid='A''B' , with the
            // quote doubled to stay inside the literal.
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
                    // From here opms names each new result row; the caller's entity is left
                    // unchanged.
                    opms = new HumidityMeas();
                    opms.p_id = Convert.ToInt32(dataReader["mes_id"].ToString());
                    opms.p_nodeId = Convert.ToInt32(dataReader["node_id"].ToString());
                    opms.p_isManual = Convert.ToBoolean(dataReader["mes_flag"].ToString());
                    opms.p_dry = Convert.ToSingle(dataReader["mes_dry"].ToString());
                    opms.p_relativehumidity = Convert.ToSingle(dataReader["mes_relativehumidity"].ToString());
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

                // Same depth test as in Get(): a call running below LazynessLevel fails after
                // reading.
                if (PersistenceFacade.GetInstance.CallDepth < PersistenceFacade.GetInstance.LazynessLevel)
                {
                    throw new Exception("Get HumidityMeas with lazyness level >0 is not implemented.");
                }
            }
            catch (Exception e)
            {
                SingletonLogger.Logger.Log.Instance.LogMsg("Error during execution of GetFromStorage: " + e, Log.Level.Error);
                throw new Exception("Error during execution of GetFromStorage: " + e);
            }
            finally
            {
                // CallDepth always returns to its entry value, on failure as well.
                if (dataReader != null)
                    dataReader.Close();
                PersistenceFacade.GetInstance.CallDepth--;
            }
            return records;
        }

        /// <summary>
        /// Always throws, since the table has no GUID column.
        /// </summary>
        public override object GetFromStorage(Guid guid)
        {
            throw new NotImplementedException("Not Implemented");
        }

        /// <summary>
        /// Deletion is not supported: both Remove overloads throw, leaving RecreateTable as the
        /// only way to clear rows.
        /// </summary>
        public override void Remove(object obj, bool isRealDelete)
        {
            throw new NotImplementedException("Not Implemented");
        }

        public override void Remove(object obj, object objFilter, bool isRealDelete)
        {
            throw new NotImplementedException("Not Implemented");
        }

        #region Command
        /// <summary>
        /// Insert an observation in the database.
        /// </summary>
        /// <param name="obj"></param>
        public override void Set(object obj)
        {
            // Null or non-HumidityMeas objects are rejected before any SQL is built.
            HumidityMeas humidityMeas = obj as HumidityMeas;
            if (humidityMeas == null)
                throw new Exception("Passed object is not of HumidityMeas type");

            string query = null;
            try
            {
                query = string.Format("insert into {0} ", m_tableName);
                // mes_id is omitted so that AUTOINCREMENT numbers the row; p_id on the object is
                // not updated with that number.
                query += "(node_id, mes_flag, mes_softid, mes_dry, mes_relativehumidity, mes_datetime, mes_senserial, mes_instserial, mes_senlcdate, mes_inslcdate) values ({0},'{1}','{2}','{3}','{4}','{5}',{6},'{7}','{8}','{9}');";
                // Timestamps are cut to whole seconds by the yyyy-MM-dd HH:mm:ss format. A null
                // softId is written as an empty string, and Get later returns it that way.
                query = string.Format(query, humidityMeas.p_nodeId,
                    humidityMeas.p_isManual,
                    humidityMeas.p_softId == null ? null : humidityMeas.p_softId.Replace("'", "''"),
                    humidityMeas.p_dry,
                    humidityMeas.p_relativehumidity,
                    humidityMeas.p_timestamp.ToString("yyyy-MM-dd HH:mm:ss"),
                    humidityMeas.p_sensorSerial,
                    humidityMeas.p_instrumentSerial,
                    humidityMeas.p_sensorCalibTimestamp.ToString("yyyy-MM-dd HH:mm:ss"),
                    humidityMeas.p_instrumentCalibTimestamp.ToString("yyyy-MM-dd HH:mm:ss"));

                m_sqliteDAL.ExecuteNonQuery(query, true);
                Log.Instance.LogMsg("HumidityMeasMapper - HumidityMeas inserted to DB " + humidityMeas.ToString(), Log.Level.Verbose);
            }
            catch (Exception e)
            {
                // Nothing is logged here. The caller gets the failing SQL text and the original
                // message, not the original exception.
                throw new Exception(string.Format("Exception during query {0}: {1}", query, e.Message));
            }
        }
        #endregion

        /// <summary>
        /// Dropping first lets CREATE TABLE succeed on an existing database. A failed drop is only
        /// a warning; a failed create is logged and rethrown. Existing rows are discarded.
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
                // No column has a default, so every value comes from Set. SQLite does not enforce
                // the varchar(6) length of mes_softid.
                query = string.Format("CREATE TABLE {0} (mes_id INTEGER PRIMARY KEY AUTOINCREMENT,node_id int,mes_flag bit(1),mes_softid varchar(6),mes_dry float,mes_relativehumidity float,mes_datetime datetime,mes_senserial int,mes_instserial int, mes_senlcdate datetime,mes_inslcdate datetime);", m_tableName);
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

                // IF EXISTS keeps a missing table from counting as an error.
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
        /// Closes the SQLiteDAL this instance created; other mapper instances hold their own.
        /// </summary>
        public override void CloseDatabase()
        {
            m_sqliteDAL.CloseDataBase();
        }
        #endregion
    }
    #endregion
}
