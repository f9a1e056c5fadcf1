/*
 * Maps ultrasonic basic measurement entities (USBasicMeas) to and from the
 * tbl_tran_measur_ultrabasic SQLite table through a private SQLiteDAL instance. The reading
 * methods build a select statement, run it, and turn each row into a new USBasicMeas. Set writes
 * one row, and CreateTable, DropTable and RecreateTable manage the table's schema. The reading
 * paths raise PersistenceFacade's shared CallDepth counter on entry and lower it in a finally
 * block, so the counter stays balanced even when a query fails. Removal and GUID lookup throw
 * NotImplementedException.
 */
using System;
using System.Collections.Generic;
using MiveDor.DAL.SQLite;
using System.Data;
using System.Data.SQLite;
using Persistency.Model;

namespace MiveDor.DAL.SQLite.Version6
{
    /// <summary>
    /// Overrides the base SQLite USBasicMapper with the column set of this table layout.
    /// </summary>
    internal class USBasicMapper : MiveDor.DAL.SQLite.USBasicMapper
    {
        #region attributes

        /// <summary>
        /// Every query and schema change in this class goes through this one DAL object, and
        /// CloseDatabase closes it.
        /// </summary>
        private SQLiteDAL m_sqliteDAL;
        //USBasicMeas class
        private static string m_className = "USBasicMeas";
        //Sql-database table
        private string m_tableName = "tbl_tran_measur_ultrabasic";
        #endregion

        #region Constructor, Deconstructor

        /// <summary>
        /// Uses SQLiteDAL's parameterless constructor, so the database in use is whatever SQLiteDAL
        /// chooses by default.
        /// </summary>
        public USBasicMapper()
        {
            m_sqliteDAL = new SQLiteDAL();
        }

        /// <summary>
        /// Passes the database argument straight to SQLiteDAL, so all later calls on this mapper
        /// use that database.
        /// </summary>
        public USBasicMapper(string database)
        {
            m_sqliteDAL = new SQLiteDAL(database);
        }

        #endregion
 
        #region Public methods

        /// <summary>
        /// Returns every row of the table, unfiltered, as a list of USBasicMeas boxed as Object. An
        /// empty table gives an empty list.
        /// </summary>
        public override List<Object> Get()
        {
            List<Object> lstMeasurements = new List<Object>();
            SQLiteDataReader reader = null;
            USBasicMeas measurement = null;

            // Matched by the decrement in the finally block, so the shared depth is restored on
            // both success and failure.
            PersistenceFacade.GetInstance.CallDepth += 1;

            //sqlstatement to be sent to the sqlite driver
            string sql = string.Format("select * from {0};", m_tableName);

            try
            {
                reader = m_sqliteDAL.ExecuteReader(sql);
                // Each row becomes a new entity. Every column is read as text and then converted,
                // so a NULL column turns into an empty string and fails conversion; that error
                // ends in the wrapped exception below.
                while (reader.Read())
                {
                    measurement = new Persistency.Model.USBasicMeas();
                    measurement.p_id = Convert.ToInt32(reader["mes_id"].ToString());
                    measurement.p_nodeId = Convert.ToInt32(reader["node_id"].ToString());
                    // mes_flag is parsed from text, so it must read True or False; Set writes the
                    // bool in exactly that form.
                    measurement.p_isManual = Convert.ToBoolean(reader["mes_flag"].ToString());
                    measurement.p_rms = (float)Convert.ToDouble(reader["mes_rms"].ToString());
                    measurement.p_peak = (float)Convert.ToDouble(reader["mes_peak"].ToString());
                    measurement.p_sensitivity = Convert.ToInt32(reader["mes_sensivity"].ToString());
                    measurement.p_filter = Convert.ToInt32(reader["mes_filter"].ToString());
                    measurement.p_resonant = Convert.ToInt32(reader["mes_resonant"].ToString());
                    measurement.p_mixer = Convert.ToInt32(reader["mes_mixer"].ToString());
                    measurement.p_timestamp = Convert.ToDateTime(reader["mes_datetime"].ToString());

                    measurement.p_sensorSerial = Convert.ToInt32(reader["mes_senserial"].ToString());
                    measurement.p_instrumentSerial = Convert.ToInt32(reader["mes_instserial"].ToString());
                    measurement.p_sensorCalibTimestamp = Convert.ToDateTime(reader["mes_senlcdate"].ToString());
                    measurement.p_instrumentCalibTimestamp = Convert.ToDateTime(reader["mes_inslcdate"].ToString());
                    measurement.p_softId = Convert.ToString(reader["mes_softid"].ToString());

                    lstMeasurements.Add(measurement);
                }
                reader.Close();

                // This check runs after the rows are read. If the depth is below the facade's
                // LazynessLevel, the thrown exception is caught just below and rewrapped, so the
                // caller gets no list.
                if (PersistenceFacade.GetInstance.CallDepth < PersistenceFacade.GetInstance.LazynessLevel)
                    throw new Exception("Get CategoryDetail with lazyness level >0 is not implemented.");
            }
            catch (Exception e)
            {
                // Logs the full exception and then rethrows a new Exception whose message embeds
                // it. The original exception object is not attached as the inner exception.
                SingletonLogger.Logger.Log.Instance.LogMsg("Error during execution of GetFromStorage: " + e, SingletonLogger.Logger.Log.Level.Error);
                throw new Exception("Error during execution of GetFromStorage: " + e);
            }
            finally
            {
                // Also closes the reader when an exception left it open partway through the loop.
                if (reader != null)
                    reader.Close();
                PersistenceFacade.GetInstance.CallDepth -= 1;
            }
            return lstMeasurements;
        }

        /// <summary>
        /// The chain runs Get(entity) to Get(entity, null) to Get(entity, null, null) and then to
        /// GetFromStorage, so a single entity acts as a query-by-example.
        /// </summary>
        public override List<Object> Get(Object entity)
        {
            return Get(entity, null);
        }


        /// <summary>
        /// Only a null filter is supported. Any other value throws before the database is touched.
        /// </summary>
        public override List<Object> Get(Object entity, Object filterObj)
        {
            if (filterObj == null)
                return Get(entity, null, null);
            else
                throw new NotImplementedException("Filter objects not implemented.");
        }

        public override List<Object> Get(Object entity, Object filterObj1, Object filterObj2)
        {
            // Rejects any entity that is not a USBasicMeas, including null.
            USBasicMeas objMeas = entity as USBasicMeas;
            if (objMeas == null) throw new Exception("Passed entity object is not of USBasicMeas type");
            return GetFromStorage(entity, filterObj1, filterObj2);
        }

        /// <summary>
        /// Runs a query-by-example. Each filled-in field of the entity becomes an equality
        /// condition in the where clause, and any field left null is ignored.
        /// </summary>
        public List<Object> GetFromStorage(Object entity, Object filterObj1, Object filterObj2)
        {
            List<Object> lstMeasurements = new List<Object>();
            IDataReader reader = null;

            // Tracks whether a where keyword has already been written. The first condition gets
            // where and every later one gets and, e.g. p_id=5 and p_nodeId=3 give "select * from
            // tbl_tran_measur_ultrabasic where mes_id='5' and node_id='3' ".
            bool isClosed = false;

            USBasicMeas measurements = entity as USBasicMeas;
            if (measurements == null) throw new Exception("Passed entity object is not of USBasicMeas type");

            // Incremented only after the type check, so a rejected entity leaves the counter
            // unchanged.
            PersistenceFacade.GetInstance.CallDepth += 1;

            //First part of the query string
            string sql = string.Format("select * from {0} ", m_tableName);

            //Add query items to the "where" part of the query depending if parameter is set or not.
            if (measurements.p_id != null)
            {
                if (!isClosed)
                    sql += string.Format("where ");
                else
                    sql += string.Format("and ");
                sql += string.Format("mes_id='{0}' ", measurements.p_id);
                isClosed = true;
            }
            if (measurements.p_nodeId != null)
            {
                //only add the 'where' if the preceding statements have not done it already
                if (!isClosed)
                    sql += string.Format("where ");
                else
                    sql += string.Format("and ");
                sql += string.Format("node_id='{0}' ", measurements.p_nodeId);
                isClosed = true;
            }
            if (measurements.p_filter != null)
            {
                if (!isClosed)
                    sql += string.Format("where ");
                else
                    sql += string.Format("and ");
                sql += string.Format("mes_filter='{0}' ", measurements.p_filter);
                isClosed = true;
            }
            if (measurements.p_mixer != null)
            {
                if (!isClosed)
                    sql += string.Format("where ");
                else
                    sql += string.Format("and ");
                sql += string.Format("mes_mixer='{0}' ", measurements.p_mixer);
                isClosed = true;
            }
            if (measurements.p_resonant != null)
            {
                if (!isClosed)
                    sql += string.Format("where ");
                else
                    sql += string.Format("and ");
                sql += string.Format("mes_resonant='{0}' ", measurements.p_resonant);
                isClosed = true;
            }
            // An empty soft ID is treated the same as null, so it adds no condition.
            if (measurements.p_softId != null && measurements.p_softId != string.Empty)
            {
                if (!isClosed)
                    sql += string.Format("where ");
                else
                    sql += string.Format("and ");
                // Single quotes are doubled before the value goes inside the SQL literal, e.g. O'x
                // becomes O''x.
                sql += string.Format("mes_softid='{0}' ", measurements.p_softId.Replace("'", "''"));
                isClosed = true;
            }
            if (measurements.p_instrumentSerial != null)
            {
                if (!isClosed)
                    sql += string.Format("where ");
                else
                    sql += string.Format("and ");
                sql += string.Format("mes_instserial='{0}' ", measurements.p_instrumentSerial);
                isClosed = true;
            }
            if (measurements.p_sensorSerial != null)
            {
                if (!isClosed)
                    sql += string.Format("where ");
                else
                    sql += string.Format("and ");
                sql += string.Format("mes_senserial='{0}' ", measurements.p_sensorSerial);
                isClosed = true;
            }

            // This assignment happens after the clause is fully built, so nothing later reads the
            // flag.
            isClosed = true;

            try
            {
                reader = m_sqliteDAL.ExecuteReader(sql);
                // The entity variable is reused for each result row, so the object that was passed
                // in is never added to the result list.
                while (reader.Read())
                {
                    measurements = new Persistency.Model.USBasicMeas();
                    measurements.p_id = Convert.ToInt32(reader["mes_id"].ToString());
                    measurements.p_nodeId = Convert.ToInt32(reader["node_id"].ToString());
                    measurements.p_isManual = Convert.ToBoolean(reader["mes_flag"].ToString());
                    measurements.p_rms = (float)Convert.ToDouble(reader["mes_rms"].ToString());
                    measurements.p_peak = (float)Convert.ToDouble(reader["mes_peak"].ToString());
                    measurements.p_resonant = Convert.ToInt32(reader["mes_resonant"].ToString());
                    measurements.p_mixer = Convert.ToInt32(reader["mes_mixer"].ToString());
                    measurements.p_sensitivity = Convert.ToInt32(reader["mes_sensivity"].ToString());
                    measurements.p_filter = Convert.ToInt32(reader["mes_filter"].ToString());
                    measurements.p_timestamp = Convert.ToDateTime(reader["mes_datetime"].ToString());

                    measurements.p_sensorSerial = Convert.ToInt32(reader["mes_senserial"].ToString());
                    measurements.p_instrumentSerial = Convert.ToInt32(reader["mes_instserial"].ToString());
                    measurements.p_sensorCalibTimestamp = Convert.ToDateTime(reader["mes_senlcdate"].ToString());
                    measurements.p_instrumentCalibTimestamp = Convert.ToDateTime(reader["mes_inslcdate"].ToString());
                    measurements.p_softId = Convert.ToString(reader["mes_softid"].ToString());

                    lstMeasurements.Add(measurements);
                }
                reader.Close();

                // This is the same depth check as in Get(); the exception it throws is likewise
                // caught and rewrapped below.
                if (PersistenceFacade.GetInstance.CallDepth < PersistenceFacade.GetInstance.LazynessLevel)
                    throw new Exception("Get CategoryDetail with lazyness level >0 is not implemented.");
            }
            catch (Exception e)
            {
                SingletonLogger.Logger.Log.Instance.LogMsg("Error during execution of GetFromStorage: " + e, SingletonLogger.Logger.Log.Level.Error);
                throw new Exception("Error during execution of GetFromStorage: " + e);
            }
            finally
            {
                if (reader != null)
                    reader.Close();
                PersistenceFacade.GetInstance.CallDepth -= 1;
            }
            return lstMeasurements;
        }


        /// <summary>
        /// SQLite rows here are keyed only by the integer mes_id, so lookup by GUID always throws.
        /// </summary>
        public override object GetFromStorage(Guid guid)
        {
            throw new NotImplementedException("No Get based on GUID (does not exist in SQLite).");
        }

        /// <summary>
        /// Inserts a single row. If the type cast fails, it throws before any SQL is built.
        /// </summary>
        public override void Set(object obj)
        {
            //get entity (used during the set-method)
            USBasicMeas objMeas = obj as USBasicMeas;
            //if this was not the right typ
            if (objMeas == null) throw new Exception("Passed object is not of USBasicMeas type");

            // Declared outside the try block so the catch can include the failing statement text
            // in its message.
            string sql = null;

            try
            {
                sql = string.Format("insert into {0} ", m_tableName);
                //Note that mes_id is not part of insertion, since it is autogenerated
                sql += "(node_id, mes_flag, mes_rms, mes_peak, mes_sensivity, mes_filter, mes_resonant, mes_mixer, mes_datetime, mes_senserial, mes_instserial, mes_senlcdate, mes_inslcdate, mes_softid) " +
                    "values ({0},'{1}','{2}','{3}',{4},{5},{6},{7},'{8}',{9},{10},'{11}','{12}','{13}');";

                // Every timestamp is written as yyyy-MM-dd HH:mm:ss, the same text form that the
                // readers later parse with Convert.ToDateTime. A null soft ID is formatted as an
                // empty string, so it is stored as ''.
                sql = string.Format(sql, objMeas.p_nodeId, objMeas.p_isManual, objMeas.p_rms, objMeas.p_peak, objMeas.p_sensitivity,
                    objMeas.p_filter, objMeas.p_resonant, objMeas.p_mixer, objMeas.p_timestamp.ToString("yyyy-MM-dd HH:mm:ss"),
                    objMeas.p_sensorSerial, objMeas.p_instrumentSerial, objMeas.p_sensorCalibTimestamp.ToString("yyyy-MM-dd HH:mm:ss"), objMeas.p_instrumentCalibTimestamp.ToString("yyyy-MM-dd HH:mm:ss"),
                    objMeas.p_softId == null ? null : objMeas.p_softId.Replace("'", "''"));

                //Executes the query
                m_sqliteDAL.ExecuteNonQuery(sql, true);
                // Logged only after ExecuteNonQuery returns without throwing.
                SingletonLogger.Logger.Log.Instance.LogMsg("USBasicMeasMapper - USBasicMeas inserted to DB " + objMeas.ToString(), SingletonLogger.Logger.Log.Level.Verbose);
            }
            catch (Exception e)
            {
                // The rethrown message carries the generated SQL and the inner message, but not
                // the original exception object.
                throw new Exception(string.Format("Exception during query {0}: {1}", sql, e.Message));
            }
        }

        /// <summary>
        /// Both Remove overloads always throw, whatever value isRealDelete has.
        /// </summary>
        public override void Remove(Object obj, bool isRealDelete)
        {
            throw new NotImplementedException("No remove implemented for SQLite.");
        }

        public override void Remove(Object obj, Object objFilter, bool isRealDelete)
        {
            throw new NotImplementedException("No remove implemented for SQLite.");
        }

        /// <summary>
        /// Recreates the table.
        /// </summary>
        public override void RecreateTable()
        {
            //first drop, then create
            try
            {
                // A failed drop is logged only as a warning and then ignored, so the create step
                // still runs.
                DropTable();
            }
            catch (Exception e)
            {
                SingletonLogger.Logger.Log.Instance.LogMsg(e.Message, SingletonLogger.Logger.Log.Level.Warning);
            }
            try
            {
                // A failed create is logged as an error and rethrown to the caller, leaving the
                // table possibly absent.
                CreateTable();
            }
            catch (Exception e)
            {
                SingletonLogger.Logger.Log.Instance.LogMsg(e.Message, SingletonLogger.Logger.Log.Level.Error);
                throw e;
            }
        }

        /// <summary>
        /// mes_id is an INTEGER PRIMARY KEY AUTOINCREMENT, which is why Set leaves it out and
        /// SQLite assigns it. The column name mes_sensivity must match the readers and Set exactly
        /// as written.
        /// </summary>
        public void CreateTable()
        {
            string sql = null;
            try
            {
                sql = string.Format("CREATE TABLE {0} (mes_id INTEGER PRIMARY KEY AUTOINCREMENT,node_id int,mes_flag bit(1),mes_softid varchar(6),mes_rms float,mes_peak float,mes_sensivity float,mes_filter int,mes_resonant int,mes_mixer int,mes_datetime datetime,mes_senserial int,mes_instserial int,mes_senlcdate datetime, mes_inslcdate datetime);", m_tableName);
                m_sqliteDAL.ExecuteNonQuery(sql, true);
            }
            catch (Exception e)
            {
                // The message contains the CREATE statement text along with the inner error.
                throw new Exception(string.Format("Exception during query {0}: {1}", sql, e.Message));
            }
        }

        /// <summary>
        /// IF EXISTS means dropping a table that is not there succeeds quietly, so a throw here
        /// comes from the DAL or the connection.
        /// </summary>
        public void DropTable()
        {
            string sql = null;
            try
            {
                sql = string.Format("DROP TABLE IF EXISTS {0};", m_tableName);
                m_sqliteDAL.ExecuteNonQuery(sql, true);
            }
            catch (Exception e)
            {
                throw new Exception(string.Format("Exception during remove of table {0}: {1}", sql, e.Message));
            }
        }

        /// <summary>
        /// Closes the connection held by this mapper's DAL. Any later call on the mapper goes
        /// through that same DAL object.
        /// </summary>
        public override void CloseDatabase()
        {
            m_sqliteDAL.CloseDataBase();
        }
        #endregion

        #region Properties


        /// <summary>
        /// Returns the ClassName
        /// </summary>
        public static string className
        {
            // Returns the static name USBasicMeas. The value is shared by all instances and does
            // not depend on the table name.
            get
            {
                return m_className;
            }
        }
        #endregion


    }
}
