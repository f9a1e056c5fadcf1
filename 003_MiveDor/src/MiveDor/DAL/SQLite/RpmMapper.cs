/*
 * Converts between rows of the SQLite table tbl_tran_measur_rpmbasic and RpmMeas objects, using a
 * SQLiteDAL that each mapper creates when it is constructed. An unfiltered Get() returns all rows.
 * Get(entity) goes through the overloads that take one and two filters down to GetFromStorage,
 * which turns the non-null properties of the entity into a where clause. Set adds one row, and
 * RecreateTable drops the table and creates it again. Both read paths increment and then decrement
 * the shared PersistenceFacade CallDepth and test it against LazynessLevel once the rows are read;
 * the delete and Guid methods throw NotImplementedException.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data;
using System.Data.SQLite;
using Persistency.Model;
using SingletonLogger.Logger;

namespace MiveDor.DAL.SQLite
{
    /// <summary>
    /// Each mapper owns a separate SQLiteDAL, created in a constructor and closed only by
    /// CloseDatabase.
    /// </summary>
    class RpmMapper : PersistenceLayerMapper
    {
        #region Properties

        public static string className { get { return m_className; } }

        #endregion

        #region Members

        /// <summary>
        /// Shared by every RpmMapper through the static field and readable through className.
        /// </summary>
        private static string m_className = "RpmMeas";

        private SQLiteDAL m_sqliteDAL;

        /// <summary>
        /// Select, insert, create and drop statements all target this table name.
        /// </summary>
        private string m_tableName = "tbl_tran_measur_rpmbasic";

        #endregion

        #region Constructors

        // open the default SQLite database
        public RpmMapper()
        {
            m_sqliteDAL = new SQLiteDAL();
        }

        // open the SQLite database with name database
        public RpmMapper(string database)
        {
            m_sqliteDAL = new SQLiteDAL(database);
        }

        #endregion

        #region Methods

        /// <summary>
        /// Returns one RpmMeas per table row in the order the reader yields them, with no where
        /// clause; no rows give an empty list.
        /// </summary>
        public override List<object> Get()
        {
            List<object> result = new List<object>();
            SQLiteDataReader reader = null;   // we use a SQLite reader
            RpmMeas temp = null;

            // The matching decrement in finally restores the shared counter even when reading
            // fails.
            PersistenceFacade.GetInstance.CallDepth++;

            //creates the SQL select query for all measurement nodes
            string query = string.Format("select * from {0};", m_tableName);

            try
            {
                reader = m_sqliteDAL.ExecuteReader(query);

                // Each column value is turned into a string before conversion, so a NULL in
                // node_id, mes_flag, mes_rms or a serial column becomes "", its Convert call
                // throws, and the whole read fails.
                while (reader.Read())
                {
                    temp = new RpmMeas(); //create a new measurement node
                    temp.p_id = Convert.ToInt32(reader["mes_id"].ToString()); // set the measurement node id
                    temp.p_nodeId = Convert.ToInt32(reader["node_id"].ToString());
                    // Convert.ToBoolean accepts only "True" or "False" text in any case; Set
                    // stores the flag in exactly that form.
                    temp.p_isManual = Convert.ToBoolean(reader["mes_flag"].ToString());
                    temp.p_rms = (float)Convert.ToDouble(reader["mes_rms"].ToString());

                    // The date columns are optional: a NULL leaves the property as a freshly
                    // created RpmMeas has it.
                    if ((reader["mes_datetime"] != null) && (reader["mes_datetime"] != DBNull.Value))
                    {
                        temp.p_timestamp = Convert.ToDateTime(reader["mes_datetime"].ToString());
                    }

                    temp.p_sensorSerial = Convert.ToInt32(reader["mes_senserial"].ToString());
                    temp.p_instrumentSerial = Convert.ToInt32(reader["mes_instserial"].ToString());

                    if ((reader["mes_senlcdate"] != null) && (reader["mes_senlcdate"] != DBNull.Value))
                    {
                        temp.p_sensorCalibTimestamp = Convert.ToDateTime(reader["mes_senlcdate"].ToString());
                    }

                    if ((reader["mes_inslcdate"] != null) && (reader["mes_inslcdate"] != DBNull.Value))
                    {
                        temp.p_instrumentCalibTimestamp = Convert.ToDateTime(reader["mes_inslcdate"].ToString());
                    }

                    // A NULL mes_softid yields "" here, because DBNull.ToString returns an empty
                    // string.
                    temp.p_softId = Convert.ToString(reader["mes_softid"].ToString());

                    result.Add(temp); // add the measurement node to the list
                }

                // Closed here on the normal path; finally closes it again, which also handles a
                // failure part way through the loop.
                reader.Close();

                // After reading, a CallDepth below LazynessLevel raises an exception instead of
                // returning the list, and the surrounding catch logs and wraps it. With CallDepth
                // 1 and LazynessLevel 0, the rows are returned.
                if (PersistenceFacade.GetInstance.CallDepth < PersistenceFacade.GetInstance.LazynessLevel)
                {
                    throw new Exception("Get CategoryDetail with lazyness level >0 is not implemented.");
                }

            }
            catch (Exception e)
            {
                // Any failure is logged as an error and rethrown as a new Exception whose message
                // contains the original exception's full text.
                Log.Instance.LogMsg("Error during execution of GetFromStorage: " + e, Log.Level.Error);
                throw new Exception("Error during execution of GetFromStorage: " + e);
            }
            finally
            {
                if (reader != null) { reader.Close(); }

                PersistenceFacade.GetInstance.CallDepth--;
            }

            return result;
        }

        /// <summary>
        /// Passes a null filter on; every entity overload ends in GetFromStorage.
        /// </summary>
        public override List<object> Get(object entity)
        {
            return this.Get(entity, null);
        }

        /// <summary>
        /// Any non-null filter is rejected with NotImplementedException.
        /// </summary>
        public override List<object> Get(object entity, object filterObj)
        {
            if (filterObj == null)
            {
                return this.Get(entity, null, null);
            }

            throw new NotImplementedException("Filter objects not implemented.");
        }

        /// <summary>
        /// A wrong entity type is rejected here before CallDepth is changed.
        /// </summary>
        public override List<object> Get(object entity, object filterObj1, object filterObj2)
        {
            if (!(entity is RpmMeas))
            {
                throw new Exception("Passed entity object is not of RpmMeas type");
            }

            return GetFromStorage(entity, filterObj1, filterObj2);
        }

        /// <summary>
        /// Builds a query from the passed RpmMeas: each property that is not null adds one equality
        /// test, and the matching rows are returned as new RpmMeas objects. For example, if p_id,
        /// p_nodeId and p_softId are unset, p_instrumentSerial is 12 and p_sensorSerial is 3, the
        /// query is: select * from tbl_tran_measur_rpmbasic where mes_instserial='12' and
        /// mes_senserial='3'.
        /// </summary>
        public List<object> GetFromStorage(object entity, object filterObj1, object filterObj2)
        {
            List<object> result = new List<object>();
            IDataReader reader = null;   // we use a SQLite reader
            bool wHere = false;

            PersistenceFacade.GetInstance.CallDepth++;

            //extra checks
            var tempMeas = entity as RpmMeas;

            if (tempMeas == null)
            {
                // The throw happens before the try, so finally would not run; the counter is
                // restored here instead.
                PersistenceFacade.GetInstance.CallDepth--;
                throw new Exception("Passed entity object is not of RpmMeas type");
            }

            //creates the SQL select query for all measurement nodes
            string query = string.Format("select * from {0} ", m_tableName);

            // The first condition added writes where and sets wHere; each later condition is
            // prefixed with and. Conditions follow the order id, node, soft id, instrument serial,
            // sensor serial.
            if (tempMeas.p_id != null)
            {
                if (wHere == false)
                {
                    query += string.Format("where ");
                }
                else
                {
                    query += string.Format("and ");
                }

                // The quoted number is text, but SQLite converts it to the column's integer
                // affinity before comparing, so '4' matches 4.
                query += string.Format("mes_id='{0}' ", tempMeas.p_id);

                wHere = true;
            }

            if (tempMeas.p_nodeId != null)
            {
                if (wHere == false)
                {
                    query += string.Format("where ");
                }
                else
                {
                    query += string.Format("and ");
                }

                query += string.Format("node_id='{0}' ", tempMeas.p_nodeId);

                wHere = true;
            }

            // Both null and "" are treated as "no soft id filter".
            if ((tempMeas.p_softId != null) && (tempMeas.p_softId != string.Empty))
            {
                if (wHere == false)
                {
                    query += string.Format("where ");
                }
                else
                {
                    query += string.Format("and ");
                }

                // Each single quote is doubled so that the value cannot end the SQL string literal
                // early.
                query += string.Format("mes_softid='{0}' ", tempMeas.p_softId.Replace("'", "''"));

                wHere = true;
            }

            if (tempMeas.p_instrumentSerial != null)
            {
                if (wHere == false)
                {
                    query += string.Format("where ");
                }
                else
                {
                    query += string.Format("and ");
                }

                query += string.Format("mes_instserial='{0}' ", tempMeas.p_instrumentSerial);

                wHere = true;
            }

            if (tempMeas.p_sensorSerial != null)
            {
                if (wHere == false)
                {
                    query += string.Format("where ");
                }
                else
                {
                    query += string.Format("and ");
                }

                query += string.Format("mes_senserial='{0}' ", tempMeas.p_sensorSerial);

                wHere = true;
            }

            try
            {
                //fill the reader with data
                reader = m_sqliteDAL.ExecuteReader(query);

                while (reader.Read())
                {
                    // From here on tempMeas holds each new result row, not the caller's template.
                    tempMeas = new RpmMeas();                        //create a new measurement node
                    tempMeas.p_id = Convert.ToInt32(reader["mes_id"].ToString()); // set the measurement node id
                    tempMeas.p_nodeId = Convert.ToInt32(reader["node_id"].ToString());
                    tempMeas.p_isManual = Convert.ToBoolean(reader["mes_flag"].ToString());
                    tempMeas.p_rms = (float)Convert.ToDouble(reader["mes_rms"].ToString());

                    if ((reader["mes_datetime"] != null) && (reader["mes_datetime"] != DBNull.Value))
                    {
                        tempMeas.p_timestamp = Convert.ToDateTime(reader["mes_datetime"].ToString());
                    }

                    tempMeas.p_sensorSerial = Convert.ToInt32(reader["mes_senserial"].ToString());
                    tempMeas.p_instrumentSerial = Convert.ToInt32(reader["mes_instserial"].ToString());

                    if ((reader["mes_senlcdate"] != null) && (reader["mes_senlcdate"] != DBNull.Value))
                    {
                        tempMeas.p_sensorCalibTimestamp = Convert.ToDateTime(reader["mes_senlcdate"].ToString());
                    }

                    if ((reader["mes_inslcdate"] != null) && (reader["mes_inslcdate"] != DBNull.Value))
                    {
                        tempMeas.p_instrumentCalibTimestamp = Convert.ToDateTime(reader["mes_inslcdate"].ToString());
                    }

                    tempMeas.p_softId = Convert.ToString(reader["mes_softid"].ToString());

                    result.Add(tempMeas); // add the measurement node to the list
                }

                reader.Close();

                // Applies the same CallDepth and LazynessLevel check as Get(); the resulting
                // exception passes through the catch below.
                if (PersistenceFacade.GetInstance.CallDepth < PersistenceFacade.GetInstance.LazynessLevel)
                {
                    throw new Exception("Get CategoryDetail with lazyness level >0 is not implemented.");
                }
            }
            catch (Exception e)
            {
                Log.Instance.LogMsg("Error during execution of GetFromStorage: " + e, Log.Level.Error);
                throw new Exception("Error during execution of GetFromStorage: " + e);
            }
            finally
            {
                if (reader != null) { reader.Close(); }

                PersistenceFacade.GetInstance.CallDepth--;
            }

            return result;
        }

        /// <summary>
        /// Always throws; this table's key is the integer mes_id, and there is no Guid column.
        /// </summary>
        public override object GetFromStorage(Guid guid)
        {
            throw new NotImplementedException("No Get based on GUID (does not exist in SQLite).");
        }

        /// <summary>
        /// Adds one RpmMeas as a new row; mes_id is omitted so AUTOINCREMENT supplies it, and p_id
        /// on the object is left unchanged.
        /// </summary>
        public override void Set(object obj)
        {
            var tempNode = obj as RpmMeas;

            if (tempNode == null)
            {
                throw new Exception("Passed object is not of RpmMeas type");
            }

            string query = null;

            try
            {

                query = string.Format("insert into {0} ", m_tableName);
                // The flag is formatted as 'True' or 'False', and the three dates as yyyy-MM-dd
                // HH:mm:ss strings. A null soft id reaches string.Format as null and is written as
                // an empty string.
                query += "(node_id, mes_flag, mes_rms, mes_datetime, mes_senserial, mes_instserial, mes_senlcdate, mes_inslcdate, mes_softid) values ({0},'{1}','{2}','{3}',{4},{5},'{6}','{7}','{8}');";
                query = string.Format(query, tempNode.p_nodeId,
                                                                tempNode.p_isManual,
                                                                tempNode.p_rms,
                                                                tempNode.p_timestamp.ToString("yyyy-MM-dd HH:mm:ss"),
                                                                tempNode.p_sensorSerial,
                                                                tempNode.p_instrumentSerial,
                                                                tempNode.p_sensorCalibTimestamp.ToString("yyyy-MM-dd HH:mm:ss"),
                                                                tempNode.p_instrumentCalibTimestamp.ToString("yyyy-MM-dd HH:mm:ss"),
                                                                tempNode.p_softId == null ? null : tempNode.p_softId.Replace("'", "''")
                                                                                                            );

                // An error here is not logged; it is rethrown with the SQL text and the original
                // message only.
                m_sqliteDAL.ExecuteNonQuery(query, true);

                Log.Instance.LogMsg("RpmMeasMapper - RpmMeas inserted to DB " + tempNode.ToString(), Log.Level.Verbose);
            }
            catch (Exception e)
            {
                throw new Exception(string.Format("Exception during query {0}: {1}", query, e.Message));
            }
        }

        /// <summary>
        /// Both Remove overloads throw; to clear rows, RecreateTable drops the whole table.
        /// </summary>
        public override void Remove(object obj, bool isRealDelete)
        {
            throw new NotImplementedException("No remove implemented for SQLite.");
        }

        public override void Remove(object obj, object objFilter, bool isRealDelete)
        {
            throw new NotImplementedException("No remove implemented for SQLite.");
        }

        #endregion

        #region DBMS-specific Methods

        /// <summary>
        /// Drop errors are logged as warnings and ignored so that the create step still runs;
        /// create errors are logged and passed on, leaving the table possibly missing.
        /// </summary>
        public override void RecreateTable()
        {
            //drop when exists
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
                CreateTable();
            }
            catch (Exception e)
            {
                Log.Instance.LogMsg(e.Message, Log.Level.Error);
                throw e;
            }
        }

        /// <summary>
        /// Creating a table that already exists fails, because the statement has no IF NOT EXISTS.
        /// </summary>
        public void CreateTable()
        {
            string query = null;

            try
            {
                // SQLite ignores the varchar(6) length and maps the declared types to affinities.
                // AUTOINCREMENT stops ids of deleted rows from being handed out again.
                query = string.Format("CREATE TABLE {0} (mes_id INTEGER PRIMARY KEY AUTOINCREMENT,node_id int,mes_flag bit(1),mes_softid varchar(6),mes_rms float,mes_datetime datetime,mes_senserial int,mes_instserial int,mes_senlcdate datetime, mes_inslcdate datetime);", m_tableName);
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
                // IF EXISTS makes this succeed when the table is absent.
                query = string.Format("DROP TABLE IF EXISTS {0};", m_tableName);
                m_sqliteDAL.ExecuteNonQuery(query, true);
            }
            catch (Exception e)
            {
                throw new Exception(string.Format("Exception during remove of table {0}: {1}", query, e.Message));
            }
        }

        /// <summary>
        /// Closes the database of this mapper's SQLiteDAL; nothing in this class opens it again.
        /// </summary>
        public override void CloseDatabase()
        {
            m_sqliteDAL.CloseDataBase();
        }

        #endregion

    }
}
