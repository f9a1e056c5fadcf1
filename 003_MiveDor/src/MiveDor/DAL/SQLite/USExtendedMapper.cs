/*
 * Stores USExtendedMeas objects in tbl_tran_measur_ultraextended of one SQLite file through
 * SQLiteDAL and reads them back. Every Get overload ends either in a full select or in
 * GetFromStorage, which turns the entity's non-null fields into a where clause; Read then builds
 * one measurement per row. Set inserts every column except mes_id and closes the database
 * afterwards. RecreateTable drops the table and creates it again, and its column list must stay in
 * step with both Set and Read. Removal and lookup by GUID throw NotImplementedException.
 */
using System;
using System.Collections.Generic;
using System.Data;
using GARRALIA2xxDAL.SQLite;
using Persistency.Model;
using SingletonLogger.Logger;

namespace MiveDor.DAL.SQLite
{
    /// <summary>
    /// Mapper implementation for US extended measurements (from version 7 on: with real peak and record time)
    /// </summary>
    class USExtendedMapper : PersistenceLayerMapper
    {
        #region members
        private SQLiteDAL m_sqliteDAL;
        private string m_tableName = "tbl_tran_measur_ultraextended";
        /// <summary>
        /// Returned by the static className, so it can be read without an instance.
        /// </summary>
        private static string m_className = "USExtendedMeas";
        #endregion

        #region construct/destruct
        public USExtendedMapper()
        {
            m_sqliteDAL = new SQLiteDAL();
        }

        /// <summary>
        /// SQLiteDAL opens the file only on the first query, not here.
        /// </summary>
        public USExtendedMapper(string database)
        {
            m_sqliteDAL = new SQLiteDAL(database);
        }
        #endregion

        #region get
        /// <summary>
        /// All measurements
        /// </summary>
        public override List<object> Get()
        {
            return Read(string.Format("select * from {0};", m_tableName));
        }

        public override List<object> Get(object entity)
        {
            return Get(entity, null);
        }

        /// <summary>
        /// Only a null filter is supported; Get(entity) always passes null and so reaches
        /// GetFromStorage.
        /// </summary>
        public override List<object> Get(object entity, object filterObj)
        {
            if (filterObj == null)
            {
                return Get(entity, null, null);
            }
            throw new NotImplementedException("Filter objects not implemented.");
        }

        public override List<object> Get(object entity, object filterObj1, object filterObj2)
        {
            return GetFromStorage(entity, filterObj1, filterObj2);
        }

        /// <summary>
        /// Measurements that have the values set in entity
        /// </summary>
        public List<object> GetFromStorage(object entity, object filterObj1, object filterObj2)
        {
            // Query by example: each of the eight properties below that is non-null becomes an
            // equality condition. A property of a value type can never be null, so it always adds
            // a condition.
            USExtendedMeas meas = entity as USExtendedMeas;
            if (meas == null)
            {
                throw new Exception("Passed entity object is not of USExtendedMeas type");
            }

            List<string> conditions = new List<string>();
            AddCondition(conditions, "mes_id", meas.p_id);
            AddCondition(conditions, "node_id", meas.p_nodeId);
            AddCondition(conditions, "mes_filter", meas.p_filter);
            AddCondition(conditions, "mes_mixer", meas.p_mixer);
            AddCondition(conditions, "mes_resonant", meas.p_resonant);
            // An empty soft id adds no condition. Quotes are doubled so that a quote stays inside
            // the SQL literal, for example O'K becomes 'O''K'.
            AddCondition(conditions, "mes_softid", string.IsNullOrEmpty(meas.p_softId) ? null : meas.p_softId.Replace("'", "''"));
            AddCondition(conditions, "mes_instserial", meas.p_instrumentSerial);
            AddCondition(conditions, "mes_senserial", meas.p_sensorSerial);

            // Each condition ends in a space, so joining with "and " gives for example "where
            // node_id='3' and mes_filter='2' ". Without conditions, every row is returned.
            string query = string.Format("select * from {0} ", m_tableName);
            if (conditions.Count > 0)
            {
                query += "where " + string.Join("and ", conditions.ToArray());
            }
            return Read(query);
        }

        private static void AddCondition(List<string> conditions, string column, object value)
        {
            if (value != null)
            {
                // Every value is written as a quoted literal, formatted by string.Format.
                conditions.Add(string.Format("{0}='{1}' ", column, value));
            }
        }

        /// <summary>
        /// Runs the query and makes a measurement of each row
        /// </summary>
        private List<object> Read(string query)
        {
            List<object> modelList = new List<object>();
            IDataReader reader = null;

            // Raised for the whole read and lowered in the finally block, so the count stays
            // balanced even when the read throws.
            PersistenceFacade.GetInstance.CallDepth++;
            try
            {
                reader = m_sqliteDAL.ExecuteReader(query);
                while (reader.Read())
                {
                    USExtendedMeas meas = new USExtendedMeas();
                    // Every column is converted from its string form. A missing column or an
                    // unparsable value throws and aborts the whole read.
                    meas.p_id = Convert.ToInt32(reader["mes_id"].ToString());
                    meas.p_nodeId = Convert.ToInt32(reader["node_id"].ToString());
                    // Set writes this column as 'True' or 'False', which Convert.ToBoolean reads
                    // back.
                    meas.p_isManual = Convert.ToBoolean(reader["mes_flag"].ToString());
                    meas.p_rms = (float)Convert.ToDouble(reader["mes_rms"].ToString());
                    meas.p_peak = (float)Convert.ToDouble(reader["mes_peak"].ToString());
                    meas.p_resonant = Convert.ToInt32(reader["mes_resonant"].ToString());
                    meas.p_mixer = Convert.ToInt32(reader["mes_mixer"].ToString());
                    // The column name must match the one used in RecreateTable and Set.
                    meas.p_sensitivity = Convert.ToInt32(reader["mes_sensivity"].ToString());
                    meas.p_filter = Convert.ToInt32(reader["mes_filter"].ToString());
                    // Set stores dates as yyyy-MM-dd HH:mm:ss, which is the text parsed here.
                    meas.p_timestamp = Convert.ToDateTime(reader["mes_datetime"].ToString());
                    meas.p_sensorSerial = Convert.ToInt32(reader["mes_senserial"].ToString());
                    meas.p_instrumentSerial = Convert.ToInt32(reader["mes_instserial"].ToString());
                    meas.p_sensorCalibTimestamp = Convert.ToDateTime(reader["mes_senlcdate"].ToString());
                    meas.p_instrumentCalibTimestamp = Convert.ToDateTime(reader["mes_inslcdate"].ToString());
                    meas.p_softId = Convert.ToString(reader["mes_softid"].ToString());
                    meas.p_avgrpm = Convert.ToInt32(reader["mes_avgrpm"].ToString());
                    float realpeak;
                    // Optional columns: when the column is absent or its value doesn't parse,
                    // p_realpeak keeps its default. HasColumn scans the field names, ignoring
                    // case, for every row.
                    if (SQLiteDALHelper.HasColumn(reader, "mes_realpeak") && float.TryParse(reader["mes_realpeak"].ToString(), out realpeak))
                    {
                        meas.p_realpeak = realpeak;
                    }
                    int recordtime;
                    if (SQLiteDALHelper.HasColumn(reader, "mes_recordtime") && int.TryParse(reader["mes_recordtime"].ToString(), out recordtime))
                    {
                        meas.p_recordtime = recordtime;
                    }
                    modelList.Add(meas);
                }
                // Closed here before the lazyness check and again in the finally block.
                reader.Close();

                // Rows are read first. When the facade's LazynessLevel is above the current
                // CallDepth, the read then fails, and the catch below wraps the error.
                if (PersistenceFacade.GetInstance.CallDepth < PersistenceFacade.GetInstance.LazynessLevel)
                {
                    throw new Exception("Get USExtendedMeas with lazyness level >0 is not implemented.");
                }
            }
            catch (Exception e)
            {
                Log.Instance.LogMsg("Error during execution of GetFromStorage: " + e, Log.Level.Error);
                // Only the text of the original exception is carried in the new one; the log line
                // keeps it too.
                throw new Exception("Error during execution of GetFromStorage: " + e);
            }
            finally
            {
                if (reader != null)
                {
                    reader.Close();
                }
                PersistenceFacade.GetInstance.CallDepth--;
            }
            return modelList;
        }

        public override object GetFromStorage(Guid guid)
        {
            throw new NotImplementedException("No Get based on GUID (does not exist in SQLite).");
        }
        #endregion

        #region set
        /// <summary>
        /// Stores a measurement
        /// </summary>
        public override void Set(object obj)
        {
            USExtendedMeas meas = obj as USExtendedMeas;
            if (meas == null)
            {
                throw new Exception("Passed object is not of USExtendedMeas type");
            }

            // Declared outside the try so that the failing SQL can be quoted in the exception
            // message.
            string insertQuery = null;
            try
            {
                insertQuery = string.Format("insert into {0} ", m_tableName);
                // mes_id is left out so that AUTOINCREMENT assigns it. The placeholders must
                // follow the column order: ints are unquoted, while bools, floats, dates and text
                // are quoted.
                insertQuery += "(node_id, mes_flag, mes_rms, mes_peak, mes_sensivity, mes_filter, mes_resonant, mes_mixer, mes_datetime, mes_senserial, mes_instserial, mes_senlcdate, mes_inslcdate, mes_avgrpm, mes_realpeak, mes_recordtime, mes_softid) values ({0},'{1}','{2}','{3}',{4},{5},{6},{7},'{8}',{9},{10},'{11}','{12}',{13},'{14}','{15}','{16}');";
                // A null soft id is formatted as empty text, so it is stored as ''. Read later
                // returns it as an empty string, and GetFromStorage treats an empty soft id as no
                // condition.
                insertQuery = string.Format(insertQuery, meas.p_nodeId, meas.p_isManual, meas.p_rms, meas.p_peak, meas.p_sensitivity, meas.p_filter, meas.p_resonant, meas.p_mixer,
                    meas.p_timestamp.ToString("yyyy-MM-dd HH:mm:ss"), meas.p_sensorSerial, meas.p_instrumentSerial,
                    meas.p_sensorCalibTimestamp.ToString("yyyy-MM-dd HH:mm:ss"), meas.p_instrumentCalibTimestamp.ToString("yyyy-MM-dd HH:mm:ss"), meas.p_avgrpm,
                    meas.p_realpeak, meas.p_recordtime, meas.p_softId == null ? null : meas.p_softId.Replace("'", "''"));
                // The database is closed after each insert, and the next query reopens it.
                m_sqliteDAL.ExecuteNonQuery(insertQuery, true);
                Log.Instance.LogMsg("USExtendedMeasMapper - USExtendedMeas inserted to DB " + meas.ToString(), Log.Level.Verbose);
            }
            catch (Exception e)
            {
                // Keeps only the message of the inner exception, next to the query text.
                throw new Exception(string.Format("Exception during query {0}: {1}", insertQuery, e.Message));
            }
        }

        public override void Remove(object obj, bool isRealDelete)
        {
            throw new NotImplementedException("No remove implemented for SQLite.");
        }

        public override void Remove(object obj, object objFilter, bool isRealDelete)
        {
            throw new NotImplementedException("No remove implemented for SQLite.");
        }
        #endregion

        #region table management
        /// <summary>
        /// Drops and creates the table
        /// </summary>
        public override void RecreateTable()
        {
            // A failed drop is only logged, so the create is still tried. The drop closes the
            // database, and the create reopens it.
            try
            {
                m_sqliteDAL.ExecuteNonQuery(string.Format("DROP TABLE IF EXISTS {0};", m_tableName), true);
            }
            catch (Exception e)
            {
                Log.Instance.LogMsg(e.Message, Log.Level.Warning);
            }
            // SQLite does not enforce declared lengths such as varchar(6). mes_realpeak and
            // mes_recordtime are created here, but Read still accepts tables without them.
            m_sqliteDAL.ExecuteNonQuery(string.Format("CREATE TABLE {0} (" +
                        "mes_id INTEGER PRIMARY KEY AUTOINCREMENT," +
                        "node_id int," +
                        "mes_flag bit(1)," +
                        "mes_softid varchar(6)," +
                        "mes_rms float," +
                        "mes_peak float," +
                        "mes_sensivity float," +
                        "mes_filter int," +
                        "mes_resonant int," +
                        "mes_mixer int," +
                        "mes_datetime datetime," +
                        "mes_senserial int," +
                        "mes_instserial int," +
                        "mes_senlcdate datetime, " +
                        "mes_inslcdate datetime, " +
                        "mes_avgrpm int, " +
                        "mes_realpeak float, " +
                        "mes_recordtime int);", m_tableName), true);
        }

        public override void CloseDatabase()
        {
            // Closes the connection and any reader still open on it.
            m_sqliteDAL.CloseDataBase();
        }

        public static string className
        {
            get { return m_className; }
        }
        #endregion
    }
}
