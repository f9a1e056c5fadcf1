/*
 * Reads extended accelerometer measurement rows from the SQLite table
 * tbl_tran_measur_acceleroextended into AcceleroExtendedMeas objects, and can drop and recreate
 * that table. Reading is the only data path. Get with no argument returns every row, and the
 * entity overloads pass through to GetFromStorage. That method filters on whichever id, node, soft
 * id and serial fields are set on a sample object. Both readers map columns with the same code and
 * raise and lower PersistenceFacade's shared CallDepth around the query. Set, both Remove
 * overloads and GUID lookup throw NotImplementedException.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SQLite;
using System.Linq;
using Persistency.Model;
using Persistency.ExportToExcel;

namespace Persistency.DAL.SQLite
{
    class AcceleroExtendedMapper : PersistenceLayerMapper
    {
        /// <summary>
        /// Created by one of the two constructors and used for every query, table change and close
        /// in this class.
        /// </summary>
        private SQLiteDAL m_sqliteDAL;
        private string m_tableName = "tbl_tran_measur_acceleroextended";
        private static string m_className = "AcceleroExtended";

        public AcceleroExtendedMapper()
        {
            m_sqliteDAL = new SQLiteDAL();
        }

        public AcceleroExtendedMapper(string database)
        {
            m_sqliteDAL = new SQLiteDAL(database);
        }

        /// <summary>
        /// Returns every row unfiltered. CallDepth is incremented before the query and decremented
        /// in finally, so the shared counter stays balanced even when reading throws.
        /// </summary>
        public override List<object> Get()
        {
            List<Object> AcceleroExtendedList = new List<object>();
            SQLiteDataReader dataReader = null;
            AcceleroExtendedMeas AcceleroExtendedObj = null;

            PersistenceFacade.GetInstance.CallDepth++;
            string sqlQuery = string.Format("select * from {0};", m_tableName);
            try
            {
                dataReader = m_sqliteDAL.ExecuteReader(sqlQuery);

                while (dataReader.Read())
                {
                    // This column mapping is repeated in GetFromStorage, so a column added to
                    // CreateTable must be read in both places. Fields without a DBNull check parse
                    // the text form of their value, so a NULL there reads as an empty string and
                    // throws, which the catch wraps.
                    AcceleroExtendedObj = new AcceleroExtendedMeas();

                    AcceleroExtendedObj.p_id = Convert.ToInt32(dataReader["mes_id"].ToString());
                    AcceleroExtendedObj.p_nodeId = Convert.ToInt32(dataReader["node_id"].ToString());
                    // Convert.ToBoolean on a string accepts only True or False text in any letter
                    // case, so the stored flag must read back in that form.
                    AcceleroExtendedObj.p_isManual = Convert.ToBoolean(dataReader["mes_flag"].ToString());
                    AcceleroExtendedObj.p_softId = Convert.ToString(dataReader["mes_softid"].ToString());
                    // These values are parsed as double from text using the current culture, then
                    // narrowed to float.
                    AcceleroExtendedObj.p_rms = (float)Convert.ToDouble(dataReader["mes_rms"].ToString());
                    AcceleroExtendedObj.p_realpeak = (float)Convert.ToDouble(dataReader["mes_realpeak"].ToString());
                    AcceleroExtendedObj.p_sensitivity = (float)Convert.ToDouble(dataReader["mes_sensivity"].ToString());
                    AcceleroExtendedObj.p_filter = Convert.ToInt32(dataReader["mes_filter"].ToString());
                    AcceleroExtendedObj.p_resonant = Convert.ToInt32(dataReader["mes_resonant"].ToString());
                    AcceleroExtendedObj.p_mixer = Convert.ToInt32(dataReader["mes_mixer"].ToString());
                    // Only four columns are checked for DBNull: measurement time, the two
                    // calibration dates and speed. When one is NULL, its property keeps the value
                    // a new AcceleroExtendedMeas starts with.
                    if ((dataReader["mes_datetime"] != null) && (dataReader["mes_datetime"] != System.DBNull.Value))
                    {
                        // The date goes through its string form and Convert.ToDateTime, so it is
                        // parsed with the current culture.
                        AcceleroExtendedObj.p_timestamp = Convert.ToDateTime((dataReader["mes_datetime"].ToString()));
                    }
                    AcceleroExtendedObj.p_sensorSerial = Convert.ToInt32(dataReader["mes_senserial"].ToString());
                    AcceleroExtendedObj.p_instrumentSerial = Convert.ToInt32(dataReader["mes_instserial"].ToString());
                    if ((dataReader["mes_senlcdate"] != null) && (dataReader["mes_senlcdate"] != System.DBNull.Value))
                    {
                        AcceleroExtendedObj.p_sensorCalibTimestamp = Convert.ToDateTime((dataReader["mes_senlcdate"].ToString()));
                    }
                    if ((dataReader["mes_inslcdate"] != null) && (dataReader["mes_inslcdate"] != System.DBNull.Value))
                    {
                        AcceleroExtendedObj.p_instrumentCalibTimestamp = Convert.ToDateTime((dataReader["mes_inslcdate"].ToString()));
                    }
                    if ((dataReader["mes_speed"] != null) && (dataReader["mes_speed"] != System.DBNull.Value))
                    {
                        AcceleroExtendedObj.p_speed = (float)float.Parse((dataReader["mes_speed"].ToString()));
                    }
                    AcceleroExtendedObj.p_avgrpm = Convert.ToInt32(dataReader["mes_avgrpm"].ToString());
                    AcceleroExtendedObj.p_recordtime = Convert.ToInt32(dataReader["mes_recordtime"].ToString());

                    AcceleroExtendedList.Add(AcceleroExtendedObj);
                }

                // Nulling after Close keeps the finally block from closing the reader again.
                dataReader.Close(); dataReader = null;
                // A LazynessLevel above the current CallDepth is refused: CallDepth 1 with level 1
                // passes, with level 2 it throws. The throw is caught below and wrapped like any
                // other error.
                if (PersistenceFacade.GetInstance.CallDepth < PersistenceFacade.GetInstance.LazynessLevel)
                {
                    throw new Exception("Get AcceleroExtended with lazyness level >0 is not implemented.");
                }
            }
            catch (Exception ex)
            {
                // Logs at Error level, then throws a new Exception whose message embeds the
                // original's full text and stack trace; the original is not attached as
                // InnerException.
                SingletonLogger.Logger.Log.Instance.LogMsg("Error during execution of GetFromStorage: " + ex, SingletonLogger.Logger.Log.Level.Error);
                throw new Exception("Error during execution of GetFromStorage: " + ex);
            }
            finally 
            {
                if (dataReader != null)
                {
                    dataReader.Close();
                }
                PersistenceFacade.GetInstance.CallDepth--;
            }
            return AcceleroExtendedList;


        }

        /// <summary>
        /// One argument becomes a null filter. The two-argument form then adds a second null, and
        /// any non-null filter ends in NotImplementedException.
        /// </summary>
        public override List<object> Get(object entity)
        {
            return this.Get(entity, null);
        }

        public override List<object> Get(object entity, object filterObj)
        {
            if (filterObj == null)
            {
                return this.Get(entity, null, null);
            }
            throw new NotImplementedException("Filter objects not implemented.");
        }

        public override List<object> Get(object entity, object filterObj1, object filterObj2)
        {
            // Checked here and again in GetFromStorage, since that method is public as well.
            AcceleroExtendedMeas accEntity = entity as AcceleroExtendedMeas;
            if (accEntity == null)
            {
                throw new Exception("Passed entity object is not of AcceleroExtendedMeas type");
            }

            return GetFromStorage(entity, filterObj1, filterObj2);


        }

        /// <summary>
        /// Builds a WHERE clause from the fields set on entity, joined with and. Example: p_nodeId
        /// 7, p_instrumentSerial 1203, p_softId empty and p_id and p_sensorSerial null give select
        /// * from tbl_tran_measur_acceleroextended where node_id='7' and mes_instserial='1203' .
        /// Other fields, such as timestamps or rms, are never filtered on.
        /// </summary>
        public List<object> GetFromStorage(object entity, object filterObj1, object filterObj2)
        {
            List<Object> AcceleroExtendedList = new List<object>();
            IDataReader dataReader = null;
            // Stays false until the first condition is written, and chooses between where and and.
            bool bFirstCondition = false;

            AcceleroExtendedMeas accEntity = entity as AcceleroExtendedMeas;
            if (accEntity == null)
            {
                throw new Exception("Passed entity object is not of AcceleroExtendedMeas type");
            }

            PersistenceFacade.GetInstance.CallDepth++;

            string sqlQuery = string.Format("select * from {0} ", m_tableName);
            if (accEntity.p_id != null)
            {
                if (bFirstCondition == false)
                {
                    sqlQuery += string.Format("where ");
                }
                else
                {
                    sqlQuery += string.Format("and ");
                }

                sqlQuery += string.Format("mes_id='{0}' ", accEntity.p_id);
                bFirstCondition = true;
            }
            if (accEntity.p_nodeId != null)
            {
                if (bFirstCondition == false)
                {
                    sqlQuery += string.Format("where ");
                }
                else
                {
                    sqlQuery += string.Format("and ");
                }

                sqlQuery += string.Format("node_id='{0}' ", accEntity.p_nodeId);
                bFirstCondition = true;
            }
            // An empty soft id adds no condition. Quotes are doubled so the value stays inside its
            // SQL literal.
            if (accEntity.p_softId != null && accEntity.p_softId != string.Empty)
            {
                if (bFirstCondition == false)
                {
                    sqlQuery += string.Format("where ");
                }
                else
                {
                    sqlQuery += string.Format("and ");
                }

                sqlQuery += string.Format("mes_softid='{0}' ", accEntity.p_softId.Replace("'", "''"));
                bFirstCondition = true;
            }
            if (accEntity.p_instrumentSerial != null)
            {
                if (bFirstCondition == false)
                {
                    sqlQuery += string.Format("where ");
                }
                else
                {
                    sqlQuery += string.Format("and ");
                }
                sqlQuery += string.Format("mes_instserial='{0}' ", accEntity.p_instrumentSerial);
                bFirstCondition = true;
            }
            if (accEntity.p_sensorSerial != null)
            {
                if (bFirstCondition == false)
                {
                    sqlQuery += string.Format("where ");
                }
                else
                {
                    sqlQuery += string.Format("and ");
                }
                sqlQuery += string.Format("mes_senserial='{0}' ", accEntity.p_sensorSerial);
                bFirstCondition = true;
            }

            bFirstCondition = true;
            try
            {
                dataReader = this.m_sqliteDAL.ExecuteReader(sqlQuery);

                while (dataReader.Read())
                {
                    // The local is reassigned to a new object per row, so the caller's filter
                    // entity is left untouched and is not returned.
                    accEntity = new AcceleroExtendedMeas();

                    accEntity.p_id = Convert.ToInt32(dataReader["mes_id"].ToString());
                    accEntity.p_nodeId = Convert.ToInt32(dataReader["node_id"].ToString());
                    accEntity.p_isManual = Convert.ToBoolean(dataReader["mes_flag"].ToString());
                    accEntity.p_softId = Convert.ToString(dataReader["mes_softid"].ToString());
                    accEntity.p_rms = (float)Convert.ToDouble(dataReader["mes_rms"].ToString());
                    accEntity.p_realpeak = (float)Convert.ToDouble(dataReader["mes_realpeak"].ToString());
                    accEntity.p_sensitivity = (float)Convert.ToDouble(dataReader["mes_sensivity"].ToString());
                    accEntity.p_filter = Convert.ToInt32(dataReader["mes_filter"].ToString());
                    accEntity.p_resonant = Convert.ToInt32(dataReader["mes_resonant"].ToString());
                    accEntity.p_mixer = Convert.ToInt32(dataReader["mes_mixer"].ToString());
                    if ((dataReader["mes_datetime"] != null) && (dataReader["mes_datetime"] != System.DBNull.Value))
                    {
                        accEntity.p_timestamp = Convert.ToDateTime((dataReader["mes_datetime"].ToString()));
                    }
                    accEntity.p_sensorSerial = Convert.ToInt32(dataReader["mes_senserial"].ToString());
                    accEntity.p_instrumentSerial = Convert.ToInt32(dataReader["mes_instserial"].ToString());
                    if ((dataReader["mes_senlcdate"] != null) && (dataReader["mes_senlcdate"] != System.DBNull.Value))
                    {
                        accEntity.p_sensorCalibTimestamp = Convert.ToDateTime((dataReader["mes_senlcdate"].ToString()));
                    }
                    if ((dataReader["mes_inslcdate"] != null) && (dataReader["mes_inslcdate"] != System.DBNull.Value))
                    {
                        accEntity.p_instrumentCalibTimestamp = Convert.ToDateTime((dataReader["mes_inslcdate"].ToString()));
                    }
                    if ((dataReader["mes_speed"] != null) && (dataReader["mes_speed"] != System.DBNull.Value))
                    {
                        accEntity.p_speed = (float)float.Parse((dataReader["mes_speed"].ToString()));
                    }
                    accEntity.p_avgrpm = Convert.ToInt32(dataReader["mes_avgrpm"].ToString());
                    accEntity.p_recordtime = Convert.ToInt32(dataReader["mes_recordtime"].ToString());

                    AcceleroExtendedList.Add(accEntity);
                }
                dataReader.Close(); dataReader = null;

                // Same rule as in Get: a LazynessLevel above CallDepth throws, and the catch below
                // wraps it.
                if (PersistenceFacade.GetInstance.CallDepth < PersistenceFacade.GetInstance.LazynessLevel)
                {
                    throw new Exception("Get AcceleroExtendedMeas with lazyness level >0 is not implemented.");
                }
            }
            catch (Exception ex)
            {
                // Logs at Error level and rethrows a new Exception carrying the original's full
                // text as its message.
                SingletonLogger.Logger.Log.Instance.LogMsg("Error during execution of GetFromStorage: " + ex, SingletonLogger.Logger.Log.Level.Error);
                throw new Exception("Error during execution of GetFromStorage: " + ex);
            }
            finally 
            {
                if (dataReader != null)
                {
                    dataReader.Close();
                }
                PersistenceFacade.GetInstance.CallDepth--;
            }
            return AcceleroExtendedList;
        }

        /// <summary>
        /// This override, both Remove overloads and Set throw NotImplementedException. Reading and
        /// table maintenance are all this mapper does.
        /// </summary>
        public override object GetFromStorage(Guid guid) { throw new NotImplementedException("Not Implemented"); }

        public override void Remove(object obj, bool isRealDelete) { throw new NotImplementedException("Not Implemented"); }

        public override void Remove(object obj, object objFilter, bool isRealDelete) { throw new NotImplementedException("Not Implemented"); }

        public override void Set(object obj) { throw new NotImplementedException("Not Implemented"); }

        /// <summary>
        /// A failed drop is only logged as a warning, so creation is still tried; a failed create
        /// is logged at Error and rethrown.
        /// </summary>
        public override void RecreateTable()
        {
            try
            {
                DropTable();
            }
            catch (Exception ex)
            {
                SingletonLogger.Logger.Log.Instance.LogMsg(ex.Message, SingletonLogger.Logger.Log.Level.Warning);
            }

            try
            {
                CreateTable();
            }
            catch (Exception ex)
            {
                SingletonLogger.Logger.Log.Instance.LogMsg(ex.Message, SingletonLogger.Logger.Log.Level.Error);
                throw ex;
            }
        }

        public void CreateTable()
        {
            string sqlQuery = null;
            try
            {
                // No column is declared NOT NULL, but the readers convert most columns without a
                // DBNull check. Rows read back therefore need values in every column except
                // mes_datetime, mes_senlcdate, mes_inslcdate and mes_speed. Names here must match
                // the ones read above exactly.
                sqlQuery = string.Format("CREATE TABLE {0} (mes_id INTEGER PRIMARY KEY AUTOINCREMENT,node_id int,mes_flag bit(1),mes_softid varchar(6),mes_rms float,mes_realpeak float,mes_sensivity float,mes_filter int,mes_resonant int,mes_mixer int,mes_datetime datetime,mes_senserial int,mes_instserial int,mes_senlcdate datetime, mes_inslcdate datetime,mes_avgrpm int,mes_recordtime int,mes_speed float);", m_tableName);

                this.m_sqliteDAL.ExecuteNonQuery(sqlQuery, true);
            }
            catch (Exception e)
            {
                throw new Exception(string.Format("Exception during query {0}: {1}", sqlQuery, e.Message));
            }
        }

        public void DropTable()
        {
            string sqlQuery = null;
            try
            {
                // IF EXISTS makes dropping an absent table succeed instead of throwing.
                sqlQuery = string.Format("DROP TABLE IF EXISTS {0};", this.m_tableName);

                this.m_sqliteDAL.ExecuteNonQuery(sqlQuery, true);
            }
            catch (Exception e)
            {
                throw new Exception(string.Format("Exception during remove of table {0}: {1}", sqlQuery, e.Message));
            }
        }

        /// <summary>
        /// Delegates to the SQLiteDAL created in the constructor.
        /// </summary>
        public override void CloseDatabase()
        {
            this.m_sqliteDAL.CloseDataBase();
        }

        /// <summary>
        /// Static accessor for the fixed name AcceleroExtended, readable without an instance.
        /// </summary>
        public static string className { get { return m_className; } }
    }
}
