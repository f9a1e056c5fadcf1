/*
 * Maps TemperatureMeas objects to rows of one SQLite table through a SQLiteDAL that the mapper
 * owns. Reads build a SELECT as text, for either all rows or the rows matching the set key fields
 * of a sample entity. They convert each column through its string form into a new TemperatureMeas
 * and return the results as objects. Set inserts one measurement, CreateTable, DropTable and
 * RecreateTable manage the schema, and removal or GUID lookup throw. Each read raises the shared
 * PersistenceFacade CallDepth on entry and lowers it in finally, so the counter stays balanced
 * even when the read fails.
 */
using System;
using System.Windows.Forms;
using System.Collections.Generic;
using SingletonLogger.Logger;
using System.Data;
using System.Data.SQLite;

using Persistency.Model;

namespace MiveDor.DAL.SQLite.Version6
{
    internal class TemperatureMapper : PersistenceLayerMapper
    {
        #region Attributes

        // This is used to discriminate between classes while 
        // triggered from the persistence layer
        private static string m_className = "TemperatureMeas";
        /// <summary>
        /// Each mapper instance owns its own data-access object, which CloseDatabase closes.
        /// </summary>
        private SQLiteDAL m_sqliteDAL;
        /// <summary>
        /// Every query and schema statement in this class targets this table name, and CreateTable
        /// defines its columns.
        /// </summary>
        private string m_tableName = @"tbl_tran_measur_tempbasic";

        #endregion


        #region Constructors

        public TemperatureMapper()
        {
            m_sqliteDAL = new SQLiteDAL();
        }

        /// <summary>
        /// Passes the database argument to SQLiteDAL as given, while the parameterless constructor
        /// leaves the choice to SQLiteDAL.
        /// </summary>
        public TemperatureMapper(string database)
        {
            m_sqliteDAL = new SQLiteDAL(database);
        }

        #endregion


        #region Properties

        /// <summary>
        /// Static, so the discriminator can be read without constructing a mapper or its SQLiteDAL.
        /// </summary>
        public static string className
        {
            get { return TemperatureMapper.m_className; }
        }
        #endregion

        #region Functions

        /// <summary>
        /// Returns every row of the table with no filter, without needing a sample entity as
        /// GetFromStorage does.
        /// </summary>
        public override List<object> Get()
        {
            List<object> l_temperatures = new List<object>();
            SQLiteDataReader l_rs = null;
            TemperatureMeas l_temperature = null;
            // Raised before any work and lowered in finally, so nested calls see the depth and an
            // exception cannot leave it raised.
            PersistenceFacade.GetInstance.CallDepth += 1;

            string strSQLQuery = string.Format("select * from {0};", m_tableName);
            try
            {
                l_rs = m_sqliteDAL.ExecuteReader(strSQLQuery);
                while (l_rs.Read())
                {
                    l_temperature = new TemperatureMeas();
                    // Each column is read through ToString before conversion, so a NULL column
                    // becomes an empty string, Convert.ToInt32 or ToDateTime throws, and the whole
                    // read aborts through the catch below.
                    l_temperature.p_id = Convert.ToInt32(l_rs["mes_id"].ToString());
                    l_temperature.p_nodeId = Convert.ToInt32(l_rs["node_id"].ToString());
                    // Convert.ToBoolean accepts only the text True or False (any case), which is
                    // exactly how Set writes the flag, so rows it inserted read back correctly.
                    l_temperature.p_isManual = Convert.ToBoolean(l_rs["mes_flag"].ToString());
                    l_temperature.p_rms = (float)Convert.ToDouble(l_rs["mes_rms"].ToString());
                    l_temperature.p_timestamp = Convert.ToDateTime(l_rs["mes_datetime"].ToString());
                    l_temperature.p_sensorSerial = Convert.ToInt32(l_rs["mes_senserial"].ToString());
                    l_temperature.p_instrumentSerial = Convert.ToInt32(l_rs["mes_instserial"].ToString());
                    l_temperature.p_sensorCalibTimestamp = Convert.ToDateTime(l_rs["mes_senlcdate"].ToString());
                    l_temperature.p_instrumentCalibTimestamp = Convert.ToDateTime(l_rs["mes_inslcdate"].ToString());
                    l_temperature.p_softId = Convert.ToString(l_rs["mes_softid"].ToString());
                    
                    l_temperatures.Add(l_temperature);
                }


                l_rs.Close();

                // If the facade asks for deeper loading than the current depth, for example
                // LazynessLevel 2 with CallDepth 1, this throws after the rows are read, and the
                // catch wraps it like any other error.
                if (PersistenceFacade.GetInstance.CallDepth < PersistenceFacade.GetInstance.LazynessLevel)
                {
                    throw new Exception("Get CategoryDetail with lazyness level >0 is not implemented.");
                }


            }
            catch (Exception l_ex)
            {
                // Logs, then throws a new Exception carrying the original's text, so callers get
                // one exception type whatever failed.
                Log.Instance.LogMsg("Error during execution of GetFromStorage: " + l_ex, Log.Level.Error);
                throw new Exception("Error during execution of GetFromStorage: " + l_ex);
            }
            finally
            {
                // The reader is already closed when the try completes, so this close matters on
                // the failure paths.
                if (l_rs != null) l_rs.Close();
                PersistenceFacade.GetInstance.CallDepth -= 1;
            }

            return l_temperatures;
        }

        /// <summary>
        /// Forwards through Get(entity, null) and Get(entity, null, null) to GetFromStorage.
        /// </summary>
        public override List<object> Get(object entity)
        {
            return Get(entity, null);
        }

        /// <summary>
        /// Returns a list of TemperatureMeas objects corresponding to the filter
        /// </summary>
        /// <param name="entity">TemperatureMeas</param>
        /// <returns></returns>
        public override List<object> Get(object entity, object filterObj)
        {
            // Only a null filter is accepted, and any filter object throws
            // NotImplementedException.
            if (filterObj == null)
                return Get(entity, null, null);
            else
                throw new NotImplementedException("Filter objects not implemented.");
        }

        /// <summary>
        /// Returns a list of TemperatureMeas objects corresponding to the filter
        /// </summary>
        /// <param name="entity">TemperatureMeas</param>
        /// <returns></returns>
        public override List<object> Get(object entity, object filterObj1, object filterObj2)
        {
            // GetFromStorage repeats this check because it is public and can be called directly.
            TemperatureMeas l_temperature = entity as TemperatureMeas;
            if (l_temperature == null)
            {
                throw new Exception("Passed entity object is not of TemperatureMeas type");
            }

            return GetFromStorage(entity, filterObj1, filterObj2);
        }

        /// <summary>
        /// Appends one condition for each set field of the sample entity, in the order mes_id,
        /// node_id, mes_softid, mes_instserial, mes_senserial. With only p_nodeId 3 and
        /// p_sensorSerial 7 set, the query is select * from tbl_tran_measur_tempbasic where
        /// node_id='3' and mes_senserial='7'. An entity with no set fields returns all rows.
        /// </summary>
        public List<object> GetFromStorage(object entity, object filterObj1, object filterObj2)
        {
            List<object> l_temperatures = new List<object>();
            IDataReader l_rs = null;
            // Starts false and becomes true once a condition is appended, so the first condition
            // gets the prefix where and each later one gets and.
            bool isFirst = false;


            TemperatureMeas l_temperature = entity as TemperatureMeas;
            if (l_temperature == null)
            {
                throw new Exception("Passed entity object is not of TemperatureMeas type");
            }

            PersistenceFacade.GetInstance.CallDepth += 1;

            string strSQLQuery = string.Format("select * from {0} ", m_tableName);
            // Set the where clause
            if (l_temperature.p_id != null)
            {
                if (!isFirst)
                    strSQLQuery += string.Format("where ");
                else
                    strSQLQuery += string.Format("and ");
                strSQLQuery += string.Format("mes_id='{0}' ", l_temperature.p_id);
                isFirst = true;
            }
            if (l_temperature.p_nodeId != null)
            {
                if (!isFirst)
                    strSQLQuery += string.Format("where ");
                else
                    strSQLQuery += string.Format("and ");
                strSQLQuery += string.Format("node_id='{0}' ", l_temperature.p_nodeId);
                isFirst = true;
            }
            // An empty softId counts as unset and adds no condition. Single quotes are doubled, so
            // O'K becomes 'O''K' inside the literal.
            if (l_temperature.p_softId != null && l_temperature.p_softId!=string.Empty)
            {
                if (!isFirst)
                    strSQLQuery += string.Format("where ");
                else
                    strSQLQuery += string.Format("and ");
                strSQLQuery += string.Format("mes_softid='{0}' ", l_temperature.p_softId.Replace("'", "''"));
                isFirst = true;
            }
            if (l_temperature.p_instrumentSerial != null)
            {
                if (!isFirst)
                    strSQLQuery += string.Format("where ");
                else
                    strSQLQuery += string.Format("and ");
                strSQLQuery += string.Format("mes_instserial='{0}' ", l_temperature.p_instrumentSerial);
                isFirst = true;
            }
            if (l_temperature.p_sensorSerial != null)
            {
                if (!isFirst)
                    strSQLQuery += string.Format("where ");
                else
                    strSQLQuery += string.Format("and ");
                strSQLQuery += string.Format("mes_senserial='{0}' ", l_temperature.p_sensorSerial);
                isFirst = true;
            }

            isFirst = true;
            try
            {
                l_rs = m_sqliteDAL.ExecuteReader(strSQLQuery);
                while (l_rs.Read())
                {
                    l_temperature = new TemperatureMeas();
                    l_temperature.p_id = Convert.ToInt32(l_rs["mes_id"].ToString());
                    l_temperature.p_nodeId = Convert.ToInt32(l_rs["node_id"].ToString());
                    l_temperature.p_isManual = Convert.ToBoolean(l_rs["mes_flag"].ToString());
                    l_temperature.p_rms = (float)Convert.ToDouble(l_rs["mes_rms"].ToString());
                    l_temperature.p_timestamp = Convert.ToDateTime(l_rs["mes_datetime"].ToString());
                    l_temperature.p_sensorSerial = Convert.ToInt32(l_rs["mes_senserial"].ToString());
                    l_temperature.p_instrumentSerial = Convert.ToInt32(l_rs["mes_instserial"].ToString());
                    l_temperature.p_sensorCalibTimestamp = Convert.ToDateTime(l_rs["mes_senlcdate"].ToString());
                    l_temperature.p_instrumentCalibTimestamp = Convert.ToDateTime(l_rs["mes_inslcdate"].ToString());
                    l_temperature.p_softId = Convert.ToString(l_rs["mes_softid"].ToString());

                    l_temperatures.Add(l_temperature);
                }


                l_rs.Close();

                if (PersistenceFacade.GetInstance.CallDepth < PersistenceFacade.GetInstance.LazynessLevel)
                {
                    throw new Exception("Get CategoryDetail with lazyness level >0 is not implemented.");
                }


            }
            catch (Exception l_ex)
            {
                Log.Instance.LogMsg("Error during execution of GetFromStorage: " + l_ex, Log.Level.Error);
                throw new Exception("Error during execution of GetFromStorage: " + l_ex);
            }
            finally
            {
                if (l_rs != null) l_rs.Close();
                PersistenceFacade.GetInstance.CallDepth -= 1;
            }

            return l_temperatures;
        }

        /// <summary>
        /// Unused GetByGUID
        /// </summary>
        /// <param name="guid"></param>
        public override object GetFromStorage(Guid guid)
        {
            // Always throws, because rows in this table are keyed by the integer mes_id and not by
            // a Guid.
            throw new NotImplementedException("No Get based on GUID (does not exist in SQLite).");
        }

        /// <summary>
        /// Inserts one row and leaves out mes_id so that AUTOINCREMENT assigns it. The new id is
        /// not written back to the passed object.
        /// </summary>
        public override void Set(object obj)
        {
            TemperatureMeas doObj = obj as TemperatureMeas;
            if (doObj == null)
            {
                throw new Exception("Passed object is not of TemperatureMeas type");
            }

            string strSQLQuery = null;
            try
            {
                strSQLQuery = string.Format("insert into {0} ", m_tableName);
                // node_id and mes_senserial go in unquoted and the rest as quoted literals. Dates
                // use yyyy-MM-dd HH:mm:ss, so fractions of a second are dropped.
                strSQLQuery += "(node_id, mes_flag, mes_softid, mes_rms, mes_datetime, mes_senserial, mes_instserial, mes_senlcdate, mes_inslcdate) values ({0},'{1}','{2}','{3}','{4}',{5},'{6}','{7}','{8}');";
                // A null softId formats as an empty string and is stored as '' rather than NULL,
                // and the bool flag formats as True or False, which Get parses back.
                strSQLQuery = string.Format(strSQLQuery, 
                doObj.p_nodeId,
                doObj.p_isManual,
                doObj.p_softId == null ? null : doObj.p_softId.Replace("'", "''"),
                doObj.p_rms,
                doObj.p_timestamp.ToString("yyyy-MM-dd HH:mm:ss"),
                doObj.p_sensorSerial,
                doObj.p_instrumentSerial,
                doObj.p_sensorCalibTimestamp.ToString("yyyy-MM-dd HH:mm:ss"),
                doObj.p_instrumentCalibTimestamp.ToString("yyyy-MM-dd HH:mm:ss"));

                m_sqliteDAL.ExecuteNonQuery(strSQLQuery, true);
                Log.Instance.LogMsg("TemperatureMeasMapper - TemperatureMeas inserted to DB " + doObj.ToString(), Log.Level.Verbose);
            }
            catch (Exception e)
            {
                // The new message holds the full SQL text followed by the original message.
                throw new Exception(string.Format("Exception during query {0}: {1}", strSQLQuery, e.Message));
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

        /// <summary>
        /// The drop must run first because CreateTable has no IF NOT EXISTS. A failed drop is only
        /// logged as a warning, while a failed create is logged as an error and rethrown, so
        /// callers learn the table may be missing.
        /// </summary>
        public override void RecreateTable()
        {
            try { DropTable(); }
            catch (Exception e) { Log.Instance.LogMsg(e.Message, Log.Level.Warning); }
            try { CreateTable(); }
            catch (Exception e) { Log.Instance.LogMsg(e.Message, Log.Level.Error); throw e; }
        }

        public void CreateTable()
        {
            string strSQLQuery = null;
            try
            {
                // mes_id is INTEGER PRIMARY KEY AUTOINCREMENT, so SQLite never reuses an id. Every
                // other column allows NULL, and a NULL in any of them makes Get fail at
                // conversion.
                strSQLQuery = string.Format("CREATE TABLE {0} (mes_id " +
                "INTEGER PRIMARY KEY AUTOINCREMENT," +
                "node_id int," +
                "mes_flag bit(1)," +
                "mes_softid varchar(6)," +
                "mes_rms float," +
                "mes_datetime datetime," +
                "mes_senserial int," +
                "mes_instserial int," +
                "mes_senlcdate datetime, " +
                "mes_inslcdate datetime);"
                , m_tableName);
                m_sqliteDAL.ExecuteNonQuery(strSQLQuery, true);
            }
            catch (Exception e)
            {
                throw new Exception(string.Format("Exception during query {0}: {1}", strSQLQuery, e.Message));
            }
        }

        public void DropTable()
        {
            string strSQLQuery = null;
            try
            {
                // IF EXISTS lets the drop succeed on a database without the table, so
                // RecreateTable on a fresh database logs no warning.
                strSQLQuery = string.Format(@"DROP TABLE IF EXISTS {0};", m_tableName);
                m_sqliteDAL.ExecuteNonQuery(strSQLQuery, true);
            }
            catch (Exception e)
            {
                throw new Exception(string.Format("Exception during remove of table {0}: {1}", strSQLQuery, e.Message));
            }
        }

        /// <summary>
        /// Delegates to the SQLiteDAL created in the constructor.
        /// </summary>
        public override void CloseDatabase()
        {
            m_sqliteDAL.CloseDataBase();
        }
        #endregion
    }
}
