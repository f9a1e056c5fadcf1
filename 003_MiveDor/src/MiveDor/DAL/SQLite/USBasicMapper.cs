/*
 * Maps USBasicMeas records to and from one SQLite table through an SQLiteDAL instance that each
 * mapper creates in its constructor. Reads go through Get() for every row, or through the Get
 * overload chain that ends in GetFromStorage, which turns the set properties of a sample entity
 * into an AND-joined where clause. Both read paths convert each row, column by column, into a new
 * USBasicMeas. Both also raise the shared PersistenceFacade CallDepth on entry and lower it in a
 * finally block, so the counter stays balanced even when a row fails to convert. Set inserts one
 * row, RecreateTable drops and recreates the schema, CloseDatabase closes the DAL, and removal and
 * GUID lookup throw NotImplementedException.
 */
using System;
using Persistency.Model;
using GARRALIA2xxDAL.SQLite;
using System.Collections.Generic;
using System.Data.SQLite;

namespace MiveDor.DAL.SQLite
{
    /// <summary>
    /// Handles persistance of USBasicMeas.
    /// </summary>
    class USBasicMapper : PersistenceLayerMapper
    {
        /// <summary>
        /// Created by the constructor and used by every query of this mapper; CloseDatabase is the
        /// only member that closes it.
        /// </summary>
        private SQLiteDAL m_sqliteDAL;
        /// <summary>
        /// Inserted unquoted into every statement, including CREATE and DROP, so it must stay a
        /// plain SQL identifier.
        /// </summary>
        private string m_tableName = "tbl_tran_measur_ultrabasic";

        /// <summary>
        /// Used in the error messages of the type checks in Get, GetFromStorage and Set, and
        /// exposed through className.
        /// </summary>
        private static string m_className = "USBasicMeas";

        public static string className { get { return m_className; } }

        /// <summary>
        /// Initializes a new instance of the <see cref="USBasicMapper"/> class.
        /// Setup Mapper for the memory database on the physical layer
        /// </summary>
        public USBasicMapper()
        {
            m_sqliteDAL = new SQLiteDAL();
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="USBasicMapper"/> class.
        /// Setup Mapper for the given sqlite database file. 
        /// </summary>
        /// <param name="database">Database name.</param>
        public USBasicMapper(string database)
        {
            // Every read and write of this mapper goes to the database named here.
            m_sqliteDAL = new SQLiteDAL(database);
        }

        /// <summary>
        /// Get from storage.
        /// </summary>
        /// <returns>Resultlist of entities reloaded from persistency.</returns>
        public override List<object> Get()
        {
            // Reads the whole table and converts each row into a fresh USBasicMeas.
            List<object> results = new List<object>();
            SQLiteDataReader reader = null;
            USBasicMeas meas = null;

            // Raised before the try so that the finally block always undoes it, whether reading
            // succeeds or fails.
            PersistenceFacade.GetInstance.CallDepth++;

            // There is no where clause, so every row is returned, in whatever order SQLite yields
            // them.
            string statement = string.Format("select * from {0};", m_tableName);

            try
            {
                reader = m_sqliteDAL.ExecuteReader(statement);
                while (reader.Read())
                {
                    meas = new USBasicMeas();
                    // Each column is read through ToString and then converted. A NULL in any of
                    // these required columns becomes an empty string, which makes Convert throw,
                    // and the catch below turns that into a wrapped exception for the whole call.
                    meas.p_id = Convert.ToInt32(reader["mes_id"].ToString());
                    meas.p_nodeId = Convert.ToInt32(reader["node_id"].ToString());
                    // Convert.ToBoolean accepts only the words true or false, in any case, and Set
                    // writes the flag that way.
                    meas.p_isManual = Convert.ToBoolean(reader["mes_flag"].ToString());

                    // The value is read as a double and narrowed to float, so digits beyond float
                    // precision are rounded.
                    meas.p_rms = (float)Convert.ToDouble(reader["mes_rms"].ToString());
                    meas.p_peak = (float)Convert.ToDouble(reader["mes_peak"].ToString());
                    meas.p_sensitivity = Convert.ToInt32(reader["mes_sensivity"].ToString());
                    meas.p_filter = Convert.ToInt32(reader["mes_filter"].ToString());
                    meas.p_resonant = Convert.ToInt32(reader["mes_resonant"].ToString());
                    meas.p_mixer = Convert.ToInt32(reader["mes_mixer"].ToString());


                    // The three date columns are optional. When one is NULL, the matching property
                    // keeps whatever a new USBasicMeas holds.
                    if (reader["mes_datetime"] != null && reader["mes_datetime"] != DBNull.Value)
                    {
                        meas.p_timestamp = Convert.ToDateTime(reader["mes_datetime"].ToString());
                    }


                    meas.p_sensorSerial = Convert.ToInt32(reader["mes_senserial"].ToString());
                    meas.p_instrumentSerial = Convert.ToInt32(reader["mes_instserial"].ToString());

                    if (reader["mes_senlcdate"] != null && reader["mes_senlcdate"] != DBNull.Value)
                    {
                        meas.p_sensorCalibTimestamp = Convert.ToDateTime(reader["mes_senlcdate"].ToString());
                    }

                    if (reader["mes_inslcdate"] != null && reader["mes_inslcdate"] != DBNull.Value)
                    {
                        meas.p_instrumentCalibTimestamp = Convert.ToDateTime(reader["mes_inslcdate"].ToString());
                    }

                    // A NULL softid column yields an empty string here rather than null.
                    meas.p_softId = Convert.ToString(reader["mes_softid"].ToString());

                    //Might be the case that newer added columns are missing in garralia.db
                    float realpeak;
                    // TryParse also skips empty values. Set stores an unset realpeak or recordtime
                    // as quoted empty text, so such a row reads back with the property left unset.
                    if (SQLiteDALHelper.HasColumn(reader, "mes_realpeak") && float.TryParse(reader["mes_realpeak"].ToString(), out realpeak))
                    {
                        meas.p_realpeak = realpeak;
                    }
                    int recordtime;
                    if (SQLiteDALHelper.HasColumn(reader, "mes_recordtime") && int.TryParse(reader["mes_recordtime"].ToString(), out recordtime))
                    {
                        meas.p_recordtime = recordtime;
                    }

                    int samplerate;
                    if (SQLiteDALHelper.HasColumn(reader, "mes_samplerate") && int.TryParse(reader["mes_samplerate"].ToString(), out samplerate))
                    {
                        meas.p_samplerate = samplerate;
                    }

                    results.Add(meas);
                }
                reader.Close();

                // Checked only after all rows are read. When the depth is below LazynessLevel, the
                // exception is thrown inside the try, so the catch logs it and rethrows it
                // wrapped, like any read error.
                if (PersistenceFacade.GetInstance.CallDepth < PersistenceFacade.GetInstance.LazynessLevel)
                {
                    throw new Exception("Get CategoryDetail with lazyness level >0 is not implemented.");
                }
            }
            catch (Exception e)
            {
                // Logs the full exception text, then throws a new plain Exception carrying that
                // text, so callers see one exception type whatever failed.
                SingletonLogger.Logger.Log.Instance.LogMsg("Error during execution of GetFromStorage: " + e, SingletonLogger.Logger.Log.Level.Error);
                throw new Exception("Error during execution of GetFromStorage: " + e);
            }
            finally
            {
                // Also runs after the reader was already closed on success; its main job is
                // closing the reader when reading stops partway.
                if (reader != null) reader.Close();

                //Decrement call depth, so that entity could be loaded another time.
                PersistenceFacade.GetInstance.CallDepth--;
            }

            return results;
        }

        /// <summary>
        /// Start of the filtered overload chain. It forwards with no filter, and the chain ends in
        /// GetFromStorage.
        /// </summary>
        public override List<object> Get(object entity)
        {
            return Get(entity, null);
        }

        public override List<object> Get(object entity, object filterObj)
        {
            // Only a null filter is accepted. Any other filter object throws before the entity
            // type is checked.
            if (filterObj == null)
            {
                return Get(entity, null, null);
            }
            else
            {
                throw new NotImplementedException("Filter objects not implemented.");
            }
        }

        public override List<object> Get(object entity, object filterObj1, object filterObj2)
        {
            // The type check runs here and again in GetFromStorage, because that method is public
            // and can be called directly.
            USBasicMeas obj = entity as USBasicMeas;
            if (obj == null)
            {
                throw new Exception("Passed entity object is not of " + m_className + " type");
            }

            return GetFromStorage(entity, filterObj1, filterObj2);
        }
        /// <summary>
        /// Get from physical DB based on entity filled with objects.
        /// </summary>
        /// <param name="entity">Entity filled with objects.</param>
        /// <returns>Resultlist of entities reloaded from persistency.</returns>
        public List<object> GetFromStorage(object entity, object filterObj1, object filterObj2)
        {
            // Builds a select whose conditions come from the set properties of the sample entity,
            // then converts each matching row.
            List<object> results = new List<object>();
            System.Data.IDataReader reader = null;

            // Becomes true once a condition has been written, so each later condition is prefixed
            // with and instead of where.
            bool first = false;

            USBasicMeas obj = entity as USBasicMeas;
            if (obj == null)
            {
                throw new Exception("Passed entity object is not of " + m_className + " type");
            }

            PersistenceFacade.GetInstance.CallDepth++;

            // Each set property below adds one equality condition, in this fixed order. For an
            // entity whose only set values are p_nodeId 5 and p_filter 2, the statement becomes
            // select * from tbl_tran_measur_ultrabasic where node_id='5' and mes_filter='2'. An
            // entity with none of them set returns the whole table, like Get().
            string statement = string.Format("select * from {0} ", m_tableName);

            if (obj.p_id != null)
            {
                if (!first) statement += string.Format("where ");
                else statement += string.Format("and ");

                statement += string.Format("mes_id='{0}' ", obj.p_id);
                first = true;
            }

            if (obj.p_nodeId != null)
            {
                if (!first) statement += string.Format("where ");
                else statement += string.Format("and ");

                statement += string.Format("node_id='{0}' ", obj.p_nodeId);
                first = true;
            }

            if (obj.p_filter != null)
            {
                if (!first) statement += string.Format("where ");
                else statement += string.Format("and ");

                statement += string.Format("mes_filter='{0}' ", obj.p_filter);
                first = true;
            }
            if (obj.p_mixer != null)
            {
                if (!first) statement += string.Format("where ");
                else statement += string.Format("and ");

                statement += string.Format("mes_mixer='{0}' ", obj.p_mixer);
                first = true;
            }
            if (obj.p_resonant != null)
            {
                if (!first) statement += string.Format("where ");
                else statement += string.Format("and ");

                statement += string.Format("mes_resonant='{0}' ", obj.p_resonant);
                first = true;
            }
            // An empty softId counts as unset. Single quotes are doubled so that a quote inside
            // the value stays part of the SQL string literal.
            if (obj.p_softId != null && obj.p_softId != string.Empty)
            {
                if (!first) statement += string.Format("where ");
                else statement += string.Format("and ");

                statement += string.Format("mes_softid='{0}' ", obj.p_softId.Replace("'", "''"));
                first = true;
            }

            if (obj.p_instrumentSerial != null)
            {
                if (!first) statement += string.Format("where ");
                else statement += string.Format("and ");

                statement += string.Format("mes_instserial='{0}' ", obj.p_instrumentSerial);
                first = true;
            }

            if (obj.p_sensorSerial != null)
            {
                if (!first) statement += string.Format("where ");
                else statement += string.Format("and ");

                statement += string.Format("mes_senserial='{0}' ", obj.p_sensorSerial);
                first = true;
            }

            try
            {
                reader = m_sqliteDAL.ExecuteReader(statement);
                while (reader.Read())
                {
                    // obj now holds each result row. The caller's entity is left unchanged, and
                    // every result is a new instance.
                    obj = new USBasicMeas();
                    obj.p_id = Convert.ToInt32(reader["mes_id"].ToString());
                    obj.p_nodeId = Convert.ToInt32(reader["node_id"].ToString());                    
                    obj.p_isManual = Convert.ToBoolean(reader["mes_flag"].ToString());

                    obj.p_rms = (float)Convert.ToDouble(reader["mes_rms"].ToString());
                    obj.p_peak = (float)Convert.ToDouble(reader["mes_peak"].ToString());
                    obj.p_resonant = Convert.ToInt32(reader["mes_resonant"].ToString());
                    obj.p_mixer = Convert.ToInt32(reader["mes_mixer"].ToString());
                    obj.p_sensitivity = Convert.ToInt32(reader["mes_sensivity"].ToString());
                    obj.p_filter = Convert.ToInt32(reader["mes_filter"].ToString());

                    //Might be the case that newer added columns are missing in garralia.db
                    float realpeak;
                    if (SQLiteDALHelper.HasColumn(reader, "mes_realpeak") && float.TryParse(reader["mes_realpeak"].ToString(), out realpeak))
                    {
                        obj.p_realpeak = realpeak;
                    }
                    int recordtime;
                    if (SQLiteDALHelper.HasColumn(reader, "mes_recordtime") && int.TryParse(reader["mes_recordtime"].ToString(), out recordtime))
                    {
                        obj.p_recordtime = recordtime;
                    }

                    int samplerate;
                    if (SQLiteDALHelper.HasColumn(reader, "mes_samplerate") && int.TryParse(reader["mes_samplerate"].ToString(), out samplerate))
                    {
                        obj.p_samplerate = samplerate;
                    }


                    // The dates are optional here just as in Get(), so a NULL leaves the property
                    // at its initial value.
                    if (reader["mes_datetime"] != null && reader["mes_datetime"] != DBNull.Value)
                    {
                        obj.p_timestamp = Convert.ToDateTime(reader["mes_datetime"].ToString());
                    }

                    obj.p_sensorSerial = Convert.ToInt32(reader["mes_senserial"].ToString());
                    obj.p_instrumentSerial = Convert.ToInt32(reader["mes_instserial"].ToString());

                    if (reader["mes_senlcdate"] != null && reader["mes_senlcdate"] != DBNull.Value)
                    {
                        obj.p_sensorCalibTimestamp = Convert.ToDateTime(reader["mes_senlcdate"].ToString());
                    }

                    if (reader["mes_inslcdate"] != null && reader["mes_inslcdate"] != DBNull.Value)
                    {
                        obj.p_instrumentCalibTimestamp = Convert.ToDateTime(reader["mes_inslcdate"].ToString());
                    }

                    obj.p_softId = Convert.ToString(reader["mes_softid"].ToString());

                    results.Add(obj);
                }
                reader.Close();

                // Same depth check as in Get(); it runs after all rows are read, and its exception
                // is wrapped by the catch below.
                if (PersistenceFacade.GetInstance.CallDepth < PersistenceFacade.GetInstance.LazynessLevel)
                {
                    throw new Exception("Get CategoryDetail with lazyness level >0 is not implemented.");
                }
            }
            catch (Exception e)
            {
                SingletonLogger.Logger.Log.Instance.LogMsg("Error during execution of GetFromStorage: " + e, SingletonLogger.Logger.Log.Level.Error);
                throw new Exception("Error during execution of GetFromStorage: " + e);
            }
            finally
            {
                // Closes the reader when reading stops partway, and also runs after the normal
                // close above.
                if (reader != null) reader.Close();

                //Decrement call depth, so that entity could be loaded another time.
                PersistenceFacade.GetInstance.CallDepth--;
            }

            return results;
        }

        /// <summary>
        /// Get from Storage.
        /// </summary>
        /// <returns>Resultlist of entities reloaded from persistency.</returns>
        public override object GetFromStorage(System.Guid guid)
        {
            // Rows in this table are looked up by integer mes_id only, so any GUID lookup fails.
            throw new NotImplementedException("No Get based on GUID (does not exist in SQLite).");
        }

        /// <summary>
        /// Persists a given objects and its children to DB.
        /// </summary>
        /// <param name="obj">The object to persist.</param>
        public override void Set(object obj)
        {
            // Inserts the measurement as one new row; nothing is updated or checked for
            // duplicates, so calling it twice stores two rows.
            USBasicMeas meas = obj as USBasicMeas;
            if (meas == null)
            {
                throw new Exception("Passed object is not of " + m_className + " type");
            }

            string statement = null;
            try
            {
                //Query data
                statement = string.Format("insert into {0} ", m_tableName);
                // mes_id is left out so that AUTOINCREMENT assigns it, and the new key is not read
                // back into meas. Placeholders in quotes (flag, rms, peak, dates, softid,
                // realpeak, recordtime) are written as SQL text; the others are written as bare
                // numbers.
                statement += "(node_id, mes_flag, mes_rms, mes_peak, mes_sensivity, mes_filter, mes_resonant, mes_mixer, mes_datetime, mes_senserial, mes_instserial, mes_senlcdate, mes_inslcdate, mes_softid, mes_realpeak, mes_recordtime, mes_samplerate) values ({0},'{1}','{2}','{3}',{4},{5},{6},{7},'{8}',{9},{10},'{11}','{12}','{13}','{14}','{15}',{16});";
                // Dates are written as four-digit year, month, day and 24-hour time to the second,
                // so fractions of a second are lost. A null softId or realpeak formats as an empty
                // string and is stored as quoted empty text.
                statement = string.Format(statement, meas.p_nodeId, meas.p_isManual, meas.p_rms, meas.p_peak, meas.p_sensitivity, meas.p_filter, meas.p_resonant, meas.p_mixer, meas.p_timestamp.ToString("yyyy-MM-dd HH:mm:ss"), meas.p_sensorSerial, meas.p_instrumentSerial, meas.p_sensorCalibTimestamp.ToString("yyyy-MM-dd HH:mm:ss"), meas.p_instrumentCalibTimestamp.ToString("yyyy-MM-dd HH:mm:ss"),
                    meas.p_softId == null ? null : meas.p_softId.Replace("'", "''"), meas.p_realpeak, meas.p_recordtime, meas.p_samplerate ?? 128000); // unset sample rate: the column's default

                //Execute query.
                m_sqliteDAL.ExecuteNonQuery(statement, true);
                // Logged at Verbose level only after the insert has run without an exception.
                SingletonLogger.Logger.Log.Instance.LogMsg("USBasicMeasMapper - USBasicMeas inserted to DB " + meas.ToString(), SingletonLogger.Logger.Log.Level.Verbose);
            }
            catch (Exception e)
            {
                // Carries the statement text and only the inner exception's message. Unlike the
                // read paths, nothing is logged here before rethrowing.
                throw new Exception(string.Format("Exception during query {0}: {1}", statement, e.Message));
            }
        }

        /// <summary>
        /// Remove an object from DB.
        /// </summary>
        /// <param name="obj">Object to remove.</param>
        public override void Remove(object obj, bool isRealDelete)
        {
            // Rows of this table cannot be removed through the mapper; both Remove overloads
            // throw.
            throw new NotImplementedException("No remove implemented for SQLite.");
        }


        /// <summary>
        /// Remove an object from DB.
        /// </summary>
        /// <param name="obj">Object to remove.</param>
        public override void Remove(object obj, object objFilter, bool isRealDelete)
        {
            // Same as the other overload, whatever filter or delete mode is passed.
            throw new NotImplementedException("No remove implemented for SQLite.");
        }

        /// <summary>
        /// Drops and creates the table entirely.
        /// </summary>
        public override void RecreateTable()
        {
            // A failed drop is only logged as a warning, so that creating the table is still
            // attempted.
            try
            {
                DropTable();
            }
            catch (Exception e)
            {
                SingletonLogger.Logger.Log.Instance.LogMsg(e.Message, SingletonLogger.Logger.Log.Level.Warning);
            }

            try
            {
                // A failed create is logged as an error and rethrown, because the table may then
                // be missing.
                CreateTable();
            }
            catch (Exception e)
            {
                SingletonLogger.Logger.Log.Instance.LogMsg(e.Message, SingletonLogger.Logger.Log.Level.Error);
                throw e;
            }
        }

        /// <summary>
        /// Creates the internal DB table.
        /// </summary>
        public void CreateTable()
        {
            string statement = null;
            try
            {
                // The column names must match those read by both Get paths and written by Set.
                // mes_id is generated by AUTOINCREMENT, and mes_samplerate carries the same
                // default value that Set falls back to.
                statement = string.Format("CREATE TABLE {0} (" +
                                                                "mes_id INTEGER PRIMARY KEY AUTOINCREMENT,"+
                                                                "node_id int," +
                                                                "mes_flag bit(1)," +
                                                                "mes_softid varchar(6),"+
                                                                "mes_rms float," +
                                                                "mes_peak float," +
                                                                "mes_sensivity float," +
                                                                "mes_filter int,"+
                                                                "mes_resonant int," +
                                                                "mes_mixer int," +
                                                                "mes_datetime datetime," +
                                                                "mes_senserial int," +
                                                                "mes_instserial int," +
                                                                "mes_senlcdate datetime, " +
                                                                "mes_inslcdate datetime, " + 
                                                                "mes_realpeak float, " +
                                                                "mes_recordtime int, " +
                                                                "mes_samplerate int DEFAULT 128000"+
                                                                ");",
                                                                m_tableName);
                m_sqliteDAL.ExecuteNonQuery(statement, true);

            }
            catch (Exception e)
            {
                throw new Exception(string.Format("Exception during query {0}: {1}", statement, e.Message));
            }
        }

        /// <summary>
        /// Drops the internal DB table.
        /// </summary>
        public void DropTable()
        {
            string statement = null;
            try
            {
                // IF EXISTS makes dropping an absent table succeed, so RecreateTable also works on
                // a new database.
                statement = string.Format("DROP TABLE IF EXISTS {0};", m_tableName);
                m_sqliteDAL.ExecuteNonQuery(statement, true);
            }
            catch (Exception e)
            {
                throw new Exception(string.Format("Exception during remove of table {0}: {1}", statement, e.Message));
            }
        }

        /// <summary>
        /// Perfroms close action for mappers DAL object.
        /// </summary>
        public override void CloseDatabase()
        {
            // Closes the one DAL object shared by every method of this mapper.
            m_sqliteDAL.CloseDataBase();
        }
    }
}
