/*
 * Maps HumidityMeas objects to and from one SQLite table through its own SQLiteDAL instance,
 * building every SQL statement as formatted text. Reads go either through the parameterless Get,
 * which returns every row, or through the Get overloads that funnel into GetFromStorage, which
 * adds one where-condition for each property set on a sample entity. Both read paths raise the
 * shared PersistenceFacade CallDepth counter on entry and lower it in a finally block, and compare
 * it with LazynessLevel after reading. Set inserts one row, RecreateTable drops and then creates
 * the table, and CloseDatabase hands off to the DAL's CloseDataBase.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Data;
using System.Data.SQLite;
using Persistency;
using Persistency.Model;
using SingletonLogger.Logger;

namespace MiveDor.DAL.SQLite
{
    /// <summary>
    /// Rh database mapper
    /// </summary>
    class HumidityMapper : PersistenceLayerMapper
    {
        /// <summary>
        /// DAL object to access SQLite db
        /// </summary>
        SQLiteDAL m_sqliteDAL;

        /// <summary>
        /// tablename in databse
        /// </summary>
        private string m_tableName = "tbl_tran_measur_humiditybasic";

        /// <summary>
        /// Instantiate object of class HumidityMapper
        /// </summary>
        public HumidityMapper()
        {
            // Builds the DAL with its parameterless constructor, so which database is opened is
            // decided inside SQLiteDAL.
            m_sqliteDAL = new SQLiteDAL();
        }

        /// <summary>
        /// Instantiate object of class HumidityMapper
        /// </summary>
        public HumidityMapper(string database)
        {
            // Passes the given database argument to the DAL; each mapper instance holds a separate
            // SQLiteDAL.
            m_sqliteDAL = new SQLiteDAL(database);
        }

        /// <summary>
        /// Returns an array of all the tuples from table humidity
        /// </summary>
        /// <returns>Result array</returns>
        public override List<object> Get()
        {
            List<object> retArray = new List<object>();

            SQLiteDataReader reader = null;
            HumidityMeas rh = null;
            // Incremented before anything can throw; the finally block lowers it again, so every
            // exit, including exceptions, leaves the counter balanced.
            PersistenceFacade.GetInstance.CallDepth++;

            // No where clause, so every row of the table is returned.
            string query = string.Format("select * from {0};",
                m_tableName);

            try
            {
                reader = m_sqliteDAL.ExecuteReader(query);

                while (reader.Read())
                {
                    rh = new HumidityMeas();

                    // Each column is turned into text and then converted, so a NULL in mes_id,
                    // node_id, mes_flag, mes_dry, mes_relativehumidity or either serial column
                    // makes the conversion throw and aborts the whole read; only the three
                    // datetime columns are guarded.
                    rh.p_id = Convert.ToInt32(reader["mes_id"].ToString());
                    rh.p_nodeId = Convert.ToInt32(reader["node_id"].ToString());
                    // Convert.ToBoolean on text accepts only "True" or "False" (any case), which
                    // is the form Set writes; a stored 1 or 0 would fail to parse.
                    rh.p_isManual = Convert.ToBoolean(reader["mes_flag"].ToString());
                    // Parsed with the current culture, the same culture string.Format uses when
                    // Set writes the value, so 21.5 is stored and read back as "21,5" under a
                    // comma-decimal culture.
                    rh.p_dry = (float)Convert.ToDouble(reader["mes_dry"].ToString());
                    rh.p_relativehumidity = (float)Convert.ToDouble(reader["mes_relativehumidity"].ToString());

                    // When the column is NULL the property is left as the new HumidityMeas has it.
                    if (reader["mes_datetime"] != null && reader["mes_datetime"] != System.DBNull.Value)
                    {
                        rh.p_timestamp = Convert.ToDateTime(reader["mes_datetime"].ToString());
                    }

                    rh.p_sensorSerial = Convert.ToInt32(reader["mes_senserial"].ToString());
                    rh.p_instrumentSerial = Convert.ToInt32(reader["mes_instserial"].ToString());

                    if (reader["mes_senlcdate"] != null && reader["mes_senlcdate"] != System.DBNull.Value)
                    {
                        rh.p_sensorCalibTimestamp = Convert.ToDateTime(reader["mes_senlcdate"].ToString());
                    }

                    if (reader["mes_inslcdate"] != null && reader["mes_inslcdate"] != System.DBNull.Value)
                    {
                        rh.p_instrumentCalibTimestamp = Convert.ToDateTime(reader["mes_inslcdate"].ToString());
                    }

                    // A NULL soft id becomes an empty string here rather than null.
                    rh.p_softId = Convert.ToString(reader["mes_softid"].ToString());

                    retArray.Add(rh);
                }

                // Closed before the lazyness check; the finally block closes it too, to cover
                // exceptions thrown inside the loop.
                reader.Close();

                // CallDepth already includes this call, so with CallDepth 1 and LazynessLevel 2
                // the test 1 < 2 holds and the rows read are discarded by throwing, which the
                // catch below logs and rewraps.
                if (PersistenceFacade.GetInstance.CallDepth < PersistenceFacade.GetInstance.LazynessLevel)
                {
                    throw new Exception("Get Humidity with lazyness level >0 is not implemented.");
                }

                return retArray;
            }
            catch (Exception exc)
            {
                // Every failure, the lazyness one included, is logged at error level and rethrown
                // as a new Exception whose message carries the full text of the original; the
                // original is not attached as inner exception.
                Log.Instance.LogMsg("Error during execution of GetFromStorage: " + exc, Log.Level.Error);
                throw new Exception("Error during execution of GetFromStorage: " + exc);
            }
            finally
            {
                if (reader != null) reader.Close();
                PersistenceFacade.GetInstance.CallDepth--;
            }
        }

        /// <summary>
        /// pass through
        /// </summary>
        /// <param name="entity">Entity object</param>
        /// <returns>List of data</returns>
        public override List<object> Get(object entity)
        {
            // First step of the chain Get(entity) to Get(entity, null) to Get(entity, null, null)
            // to GetFromStorage.
            return Get(entity, null);
        }

        /// <summary>
        /// Passthrough of object only on our circular references
        /// </summary>
        /// <param name="entity">Entity object</param>
        /// <param name="filterObj">Filter object</param>
        /// <returns>List of data</returns>
        public override List<object> Get(object entity, object filterObj)
        {
            // Only a null filter is supported; any other value throws.
            if (filterObj == null)
            {
                return this.Get(entity, null, null);
            }

            throw new NotImplementedException("Filter objects not implemented.");
        }

        /// <summary>
        /// Returns an array of all the objects that fulfill the given properties in the object entity.
        /// </summary>
        /// <param name="entity">Humidity entity object</param>
        /// <returns>
        /// Array of objects
        /// </returns>
        public override List<object> Get(object entity, object filterObj1, object filterObj2)
        {
            // GetFromStorage repeats this type check because it is public and can be called
            // directly.
            if (!(entity is HumidityMeas))
            {
                throw new Exception("Passed entity object is not of HumidityMeas type");
            }

            return this.GetFromStorage(entity, filterObj1, filterObj2);
        }


        /// <summary>
        /// Get an array of objects from storage
        /// </summary>
        /// <param name="entity">Humidity entity object</param>
        /// <param name="filterObj1">Filter object</param>
        /// <param name="filterObj2">Filter object</param>
        /// <returns>List of data</returns>
        public List<object> GetFromStorage(object entity, object filterObj1, object filterObj2)
        {
            List<object> retArray = new List<object>();

            IDataReader reader = null;
            bool isFirstArg = false;
            // Raised before the type check and outside the try, which is why the failing branch
            // below lowers it by hand before throwing.
            PersistenceFacade.GetInstance.CallDepth++;

            HumidityMeas rh = entity as HumidityMeas;

            if (rh == null)
            {
                PersistenceFacade.GetInstance.CallDepth--;
                throw new Exception("Passed entity object is not of HumidityMeas type");
            }

            // The trailing space lets the condition clauses be appended directly.
            string query = string.Format("select * from {0} ",
                m_tableName);

            // Check object requirements
            if (rh.p_id != null)
            {
                if (isFirstArg == false)
                {
                    query += string.Format("where ");
                }
                else
                {
                    query += string.Format("and ");
                }

                query += string.Format("mes_id='{0}' ", rh.p_id);
                isFirstArg = true;
            }

            if (rh.p_nodeId != null)
            {
                if (isFirstArg == false)
                {
                    query += string.Format("where ");
                }
                else
                {
                    query += string.Format("and ");
                }

                query += string.Format("node_id='{0}' ", rh.p_nodeId);
                isFirstArg = true;
            }

            // Skipped for both null and empty, so an empty soft id cannot be used as a filter;
            // quotes in it are doubled before it goes inside the literal.
            if (rh.p_softId != null && rh.p_softId != string.Empty)
            {
                if (isFirstArg == false)
                {
                    query += string.Format("where ");
                }
                else
                {
                    query += string.Format("and ");
                }
                query += string.Format("mes_softid='{0}' ", EscapeSqlValue(rh.p_softId));
                isFirstArg = true;
            }

            // Conditions are appended in the fixed order id, node, soft id, instrument serial,
            // sensor serial; they are joined by and, so the order does not change which rows
            // match.
            if (rh.p_instrumentSerial != null)
            {
                if (isFirstArg == false)
                {
                    query += string.Format("where ");
                }
                else
                {
                    query += string.Format("and ");
                }

                query += string.Format("mes_instserial='{0}' ", rh.p_instrumentSerial);
                isFirstArg = true;
            }

            if (rh.p_sensorSerial != null)
            {
                if (isFirstArg == false)
                {
                    query += string.Format("where ");
                }
                else
                {
                    query += string.Format("and ");
                }

                query += string.Format("mes_senserial='{0}' ", rh.p_sensorSerial);
                isFirstArg = true;
            }
            
            try
            {
                reader = m_sqliteDAL.ExecuteReader(query);

                while (reader.Read())
                {
                    // Rebinds only the local variable; the entity passed in by the caller is not
                    // changed.
                    rh = new HumidityMeas();

                    rh.p_id = Convert.ToInt32(reader["mes_id"].ToString());
                    rh.p_nodeId = Convert.ToInt32(reader["node_id"].ToString());
                    rh.p_isManual = Convert.ToBoolean(reader["mes_flag"].ToString());
                    rh.p_dry = (float)Convert.ToDouble(reader["mes_dry"].ToString());
                    rh.p_relativehumidity = (float)Convert.ToDouble(reader["mes_relativehumidity"].ToString());

                    if (reader["mes_datetime"] != null && reader["mes_datetime"] != System.DBNull.Value)
                    {
                        rh.p_timestamp = Convert.ToDateTime(reader["mes_datetime"].ToString());
                    }

                    rh.p_sensorSerial = Convert.ToInt32(reader["mes_senserial"].ToString());
                    rh.p_instrumentSerial = Convert.ToInt32(reader["mes_instserial"].ToString());

                    if (reader["mes_senlcdate"] != null && reader["mes_senlcdate"] != System.DBNull.Value)
                    {
                        rh.p_sensorCalibTimestamp = Convert.ToDateTime(reader["mes_senlcdate"].ToString());
                    }

                    if (reader["mes_inslcdate"] != null && reader["mes_inslcdate"] != System.DBNull.Value)
                    {
                        rh.p_instrumentCalibTimestamp = Convert.ToDateTime(reader["mes_inslcdate"].ToString());
                    }

                    rh.p_softId = Convert.ToString(reader["mes_softid"].ToString());

                    retArray.Add(rh);
                }

                reader.Close();

                // Same lazyness rule as in Get, applied after the reader is closed.
                if (PersistenceFacade.GetInstance.CallDepth < PersistenceFacade.GetInstance.LazynessLevel)
                {
                    throw new Exception("Get HumidityMeas with lazyness level >0 is not implemented.");
                }

                return retArray;
            }
            catch (Exception exc)
            {
                Log.Instance.LogMsg("Error during execution of GetFromStorage: " + exc, Log.Level.Error);
                throw new Exception("Error during execution of GetFromStorage: " + exc);
            }
            finally
            {
                if (reader != null) reader.Close();
                PersistenceFacade.GetInstance.CallDepth--;
            }
        }



        /// <summary>
        /// Pass through to force reload from storage medium.
        /// </summary>
        /// <param name="guid">Handling of guid in this mapper is not implemented</param>
        public override object GetFromStorage(Guid guid)
        {
            throw new NotImplementedException("Not Implemented");
        }

        /// <summary>
        /// Remove given obj from storage.
        /// </summary>
        public override void Remove(object obj, bool isRealDelete)
        {
            throw new NotImplementedException("Not Implemented");
        }

        
        /// <summary>
        /// Remove given obj from storage.
        /// </summary>
        public override void Remove(object obj, object objFilter, bool isRealDelete)
        {
            throw new NotImplementedException("Not Implemented");
        }

        /// <summary>
        /// Saves the given object.
        /// </summary>
        /// <param name="obj">obj</param>
        public override void Set(object obj)
        {
            // try type conversion
            HumidityMeas rh = obj as HumidityMeas;
            // Checked outside the try, so a wrong type throws this plain message without the
            // query-wrapping message below.
            if (rh == null)
            {
                throw new Exception("Passed object is not of HumidityMeas type");
            }

            string query = null;

            try
            {
                query = string.Format("insert into {0} ",
                    m_tableName);

                // mes_id is left out so that the AUTOINCREMENT key assigns it; node_id ({0}) and
                // mes_senserial ({5}) are unquoted, all other values are quoted, and p_isManual is
                // written as 'True' or 'False', the text Get's Convert.ToBoolean reads back.
                query += "(node_id, mes_flag, mes_dry, mes_relativehumidity, mes_datetime, mes_senserial, mes_instserial, mes_senlcdate, mes_inslcdate, mes_softid) values ({0},'{1}','{2}','{3}','{4}',{5},'{6}','{7}','{8}','{9}');";

                // All three timestamps are written in 24-hour "yyyy-MM-dd HH:mm:ss" form, so
                // fractional seconds are dropped, and only the soft id is quote-escaped.
                query = string.Format(query,  rh.p_nodeId, rh.p_isManual, rh.p_dry, rh.p_relativehumidity, rh.p_timestamp.ToString("yyyy-MM-dd HH:mm:ss"), rh.p_sensorSerial, rh.p_instrumentSerial, rh.p_sensorCalibTimestamp.ToString("yyyy-MM-dd HH:mm:ss"), rh.p_instrumentCalibTimestamp.ToString("yyyy-MM-dd HH:mm:ss"), EscapeSqlValue(rh.p_softId));

                m_sqliteDAL.ExecuteNonQuery(query, true);

                Log.Instance.LogMsg("HumidityMeasMapper - HumidityMeas inserted to DB " + rh.ToString(), Log.Level.Verbose);

            }
            catch (Exception exc)
            {
                // Unlike the read paths, Set does not log here; the rethrown message holds the
                // query text and only the original exception's Message.
                throw new Exception(string.Format("Exception during query {0}: {1}", query, exc.Message));
            }
        }

        /// <summary>
        /// Drops the table if present and creates it again.
        /// </summary>
        public override void RecreateTable()
        {
            try
            {
                // A failed drop is only a warning so that creation is still attempted; a failed
                // create is logged as an error and rethrown.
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
                // mes_id is the autoincrement key Set relies on; SQLite does not enforce the
                // declared lengths such as varchar(6).
                query = string.Format("CREATE TABLE {0} (mes_id INTEGER PRIMARY KEY AUTOINCREMENT,node_id int,mes_flag bit(1),mes_softid varchar(6),mes_dry float,mes_relativehumidity float,mes_datetime datetime,mes_senserial int,mes_instserial int, mes_senlcdate datetime,mes_inslcdate datetime);",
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
                // IF EXISTS keeps the drop from failing when the table is absent, as on a first
                // run.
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

        /// <summary>
        /// Doubles single quotes so the value can be placed inside a quoted SQL literal.
        /// </summary>
        private static string EscapeSqlValue(object value)
        {
            // Doubles each single quote, so ab'c becomes ab''c; a null value becomes an empty
            // string, and nothing other than quotes is changed.
            return Convert.ToString(value).Replace("'", "''");
        }

        /// <summary>
        /// Backs the static className property.
        /// </summary>
        private static string m_className = "HumidityMeas";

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
