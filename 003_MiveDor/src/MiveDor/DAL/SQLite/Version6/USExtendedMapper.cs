/*
 * Maps USExtendedMeas objects to and from one SQLite table by building SQL text with string
 * formatting and running it through an SQLiteDAL created in the constructor. Reads go either
 * through Get(), which loads every row, or through the Get(entity...) overloads, which funnel into
 * GetFromStorage and add one equality condition for each property set on a sample object. Both
 * read paths raise the shared PersistenceFacade call depth on entry and lower it in a finally
 * block, so the counter stays balanced even when a read fails. Set inserts one row and
 * RecreateTable drops and then creates the table, while removal and GUID lookup always throw
 * NotImplementedException.
 */
using System;
using System.Collections.Generic;
using System.Data.SQLite;
using System.Data;
using Persistency.Model;
using SingletonLogger.Logger;

namespace MiveDor.DAL.SQLite.Version6
{
    /// <summary>
    /// Mapper implementation for US measurements
    /// </summary>
    class USExtendedMapper : PersistenceLayerMapper
    {
        #region members
        /// <summary>
        /// Data Access Layer
        /// </summary>
        private SQLiteDAL m_sqliteDAL;

        /// <summary>
        /// Name of the table
        /// </summary>
        private string m_tableName = "tbl_tran_measur_ultraextended";

        /// <summary>
        /// Name of the class
        /// </summary>
        private static string m_className = "USExtendedMeas";
        #endregion


        #region construct/destruct

        /// <summary>
        /// ctor
        /// </summary>
        public USExtendedMapper()
        {
            // Every query of this mapper runs through this one DAL object, and CloseDatabase later
            // closes this same object.
            m_sqliteDAL = new SQLiteDAL();
        }

        /// <summary>
        /// Other ctor with DB name
        /// </summary>
        /// <param name="database">database name</param>
        public USExtendedMapper(string database)
        {
            // Same as the default constructor, except that the DAL is created with the given
            // database name.
            m_sqliteDAL = new SQLiteDAL(database);
        }

        #endregion

        #region methods

        #region get
        /// <summary>
        /// Preferred method for getting elements (with default filter)
        /// </summary>
        /// <returns>A list of model objects</returns>
        public override List<object> Get()
        {
            // Collects one USExtendedMeas per row of the table and stays empty if the table has no
            // rows.
            List<object> modelList = new List<object>();
            // Declared outside the try so the finally block can close it even if reading throws
            // partway through.
            SQLiteDataReader reader = null;
            USExtendedMeas meas = null;

            // check some lazyness stuff
            PersistenceFacade.GetInstance.CallDepth++;

            // build up query
            string query = string.Format("select * from {0};", m_tableName);

            // Any failure below, including a conversion error or the lazyness exception, is logged
            // and rethrown as a plain Exception carrying the original's text.
            try
            {
                // The query has no condition, so every row of the table is read.
                reader = m_sqliteDAL.ExecuteReader(query);

                // loop trough rows
                while (reader.Read())
                {
                    meas = new USExtendedMeas();
                    meas.p_id = Convert.ToInt32(reader["mes_id"].ToString());
                    meas.p_nodeId = Convert.ToInt32(reader["node_id"].ToString());
                    // Set writes mes_flag as the text of a bool, such as 'True', which
                    // Convert.ToBoolean parses back. Stored text such as 1 or 0 would not parse
                    // this way.
                    meas.p_isManual = Convert.ToBoolean(reader["mes_flag"].ToString());
                    // Values are read as double and narrowed to float, so digits beyond float
                    // precision are rounded away.
                    meas.p_rms = (float)Convert.ToDouble(reader["mes_rms"].ToString());
                    meas.p_peak = (float)Convert.ToDouble(reader["mes_peak"].ToString());
                    meas.p_resonant = Convert.ToInt32(reader["mes_resonant"].ToString());
                    meas.p_mixer = Convert.ToInt32(reader["mes_mixer"].ToString());
                    // The column name keeps the spelling used in CreateTable and Set, so a rename
                    // must be made in every query of this class.
                    meas.p_sensitivity = Convert.ToInt32(reader["mes_sensivity"].ToString());
                    meas.p_filter = Convert.ToInt32(reader["mes_filter"].ToString());
                    meas.p_timestamp = Convert.ToDateTime(reader["mes_datetime"].ToString());
                    meas.p_sensorSerial = Convert.ToInt32(reader["mes_senserial"].ToString());
                    meas.p_instrumentSerial = Convert.ToInt32(reader["mes_instserial"].ToString());
                    meas.p_sensorCalibTimestamp = Convert.ToDateTime(reader["mes_senlcdate"].ToString());
                    meas.p_instrumentCalibTimestamp = Convert.ToDateTime(reader["mes_inslcdate"].ToString());
                    meas.p_softId = Convert.ToString(reader["mes_softid"].ToString());
                    meas.p_avgrpm = Convert.ToInt32(reader["mes_avgrpm"].ToString());
                    modelList.Add(meas);
                }
                // Closed as soon as all rows are read. The finally block closes it as well, which
                // covers the paths where an exception skips this line.
                reader.Close();

                // any lazyness level specified?
                if (PersistenceFacade.GetInstance.CallDepth < PersistenceFacade.GetInstance.LazynessLevel)
                {
                    // Reached when the call depth raised on entry is still below the facade's
                    // lazyness level, for example depth 1 with level 2. The catch below wraps this
                    // exception, so the caller sees it inside the GetFromStorage error message.
                    throw new Exception("Get CategoryDetail with lazyness level >0 is not implemented.");
                }
            }
            catch (Exception e)
            {
                // Logging e itself rather than e.Message keeps the full exception text, including
                // its stack trace, in the log.
                Log.Instance.LogMsg("Error during execution of GetFromStorage: " + e, Log.Level.Error);
                // Only the text of the original exception survives, so callers receive a new plain
                // Exception rather than the original exception type.
                throw new Exception("Error during execution of GetFromStorage: " + e);
            }
            finally
            {
                if (reader != null)
                {
                    reader.Close();
                }

                // Undoes the increment made on entry on both success and failure, so later and
                // enclosing mapper calls see the correct depth.
                PersistenceFacade.GetInstance.CallDepth--;
            }

            // return something
            return modelList;
        }

        /// <summary>
        /// Another get method
        /// </summary>
        /// <param name="entity">conditional entity</param>
        /// <returns>list of entities</returns>
        public override List<object> Get(object entity)
        {
            // Forwards with no filter, and the chain ends in GetFromStorage(entity, null, null).
            return Get(entity, null);
        }

        /// <summary>
        /// Get method with filter objects
        /// </summary>
        /// <param name="entity">Parameters based on model</param>
        /// <param name="filterObj">Sorting and filter parameters</param>
        /// <returns></returns>
        public override List<object> Get(object entity, object filterObj)
        {
            // Up to now there has not been the need for specific filters
            if (filterObj == null)
            {
                // A null filter is the only case handled, and the call continues with both filter
                // slots empty.
                return Get(entity, null, null);
            }

            // Any non-null filter object is rejected before the database is touched.
            throw new NotImplementedException("Filter objects not implemented.");
        }

        /// <summary>
        /// Wrapper for basis Get() method
        /// </summary>
        /// <param name="entity">Conditional part</param>
        /// <param name="filterObj1">Sorting and filter parameters</param>
        /// <param name="filterObj2">Reserved</param>
        /// <returns></returns>
        public override List<object> Get(object entity, object filterObj1, object filterObj2)
        {
            // Type check before forwarding. GetFromStorage repeats it because it is public and can
            // be called directly.
            USExtendedMeas meas = entity as USExtendedMeas;

            if (meas == null)
            {
                throw new Exception("Passed entity object is not of USExtendedMeas type");
            }
            return GetFromStorage(entity, filterObj1, filterObj2);
        }

        /// <summary>
        /// Performs Get based on filter
        /// </summary>
        /// <param name="filterObj"></param>
        /// <returns>Retrieved objects</returns>
        public List<object> GetFromStorage(object entity, object filterObj1, object filterObj2)
        {
            // Holds one model object per matching row and is empty when nothing matches.
            List<object> modelList = new List<object>();
            IDataReader reader = null;
            // Tracks whether "where" has been written yet, so the first condition starts with
            // "where" and each later one starts with "and".
            bool isWhereUsed = false;

            // The passed object works as a query-by-example template: each property below that
            // holds a value adds an equality condition, and properties left unset do not filter.
            USExtendedMeas meas = entity as USExtendedMeas;
            if (meas == null)
            {
                throw new Exception("Passed entity object is not of USExtendedMeas type");
            }

            // check some lazyness stuff
            PersistenceFacade.GetInstance.CallDepth++;

            // build up query
            string query = string.Format("select * from {0} ", m_tableName);

            // Worked example: with only p_id 5 and p_nodeId 3 set, the query becomes select * from
            // tbl_tran_measur_ultraextended where mes_id='5' and node_id='3' .
            if (meas.p_id != null)
            {
                if (!isWhereUsed)
                {
                    query += "where ";
                }
                else
                {
                    query += "and ";
                }
                // The value is quoted as text. SQLite applies the integer column's numeric
                // affinity to the literal, so '5' still matches the stored 5.
                query += string.Format("mes_id='{0}' ", meas.p_id);
                isWhereUsed = true;
            }

            if (meas.p_nodeId != null)
            {
                if (!isWhereUsed)
                {
                    query += "where ";
                }
                else
                {
                    query += "and ";
                }
                query += string.Format("node_id='{0}' ", meas.p_nodeId);
                isWhereUsed = true;
            }

            if (meas.p_filter != null)
            {
                if (!isWhereUsed)
                {
                    query += "where ";
                }
                else
                {
                    query += "and ";
                }
                query += string.Format("mes_filter='{0}' ", meas.p_filter);
                isWhereUsed = true;
            }

            if (meas.p_mixer != null)
            {
                if (!isWhereUsed)
                {
                    query += "where ";
                }
                else
                {
                    query += "and ";
                }
                query += string.Format("mes_mixer='{0}' ", meas.p_mixer);
                isWhereUsed = true;
            }

            if (meas.p_resonant != null)
            {
                if (!isWhereUsed)
                {
                    query += "where ";
                }
                else
                {
                    query += "and ";
                }
                query += string.Format("mes_resonant='{0}' ", meas.p_resonant);
                isWhereUsed = true;
            }

            // An empty soft id is treated like null, so only a non-empty value adds a condition.
            if (meas.p_softId != null && meas.p_softId != string.Empty)
            {
                if (!isWhereUsed)
                {
                    query += "where ";
                }
                else
                {
                    query += "and ";
                }
                // Single quotes are doubled so the value stays inside one SQL string literal. For
                // example, A'B is written as 'A''B'.
                query += string.Format("mes_softid='{0}' ", meas.p_softId.Replace("'", "''"));
                isWhereUsed = true;
            }

            if (meas.p_instrumentSerial != null)
            {
                if (!isWhereUsed)
                {
                    query += "where ";
                }
                else
                {
                    query += "and ";
                }
                query += string.Format("mes_instserial='{0}' ", meas.p_instrumentSerial);
                isWhereUsed = true;
            }

            if (meas.p_sensorSerial != null)
            {
                if (!isWhereUsed)
                {
                    query += "where ";
                }
                else
                {
                    query += "and ";
                }
                query += string.Format("mes_senserial='{0}' ", meas.p_sensorSerial);
                isWhereUsed = true;
            }

            isWhereUsed = true;

            // From here on the read matches Get(): rows are mapped column by column, the reader is
            // closed, and failures are logged and rethrown.
            try
            {
                reader = m_sqliteDAL.ExecuteReader(query);

                // loop trough rows
                while (reader.Read())
                {
                    // The template variable is reused for each result row, so after the loop it no
                    // longer refers to the entity that was passed in.
                    meas = new USExtendedMeas();
                    meas.p_id = Convert.ToInt32(reader["mes_id"].ToString());
                    meas.p_nodeId = Convert.ToInt32(reader["node_id"].ToString());
                    meas.p_isManual = Convert.ToBoolean(reader["mes_flag"].ToString());
                    meas.p_rms = (float)Convert.ToDouble(reader["mes_rms"].ToString());
                    meas.p_peak = (float)Convert.ToDouble(reader["mes_peak"].ToString());
                    meas.p_resonant = Convert.ToInt32(reader["mes_resonant"].ToString());
                    meas.p_mixer = Convert.ToInt32(reader["mes_mixer"].ToString());
                    meas.p_sensitivity = Convert.ToInt32(reader["mes_sensivity"].ToString());
                    meas.p_filter = Convert.ToInt32(reader["mes_filter"].ToString());
                    meas.p_timestamp = Convert.ToDateTime(reader["mes_datetime"].ToString());
                    meas.p_sensorSerial = Convert.ToInt32(reader["mes_senserial"].ToString());
                    meas.p_instrumentSerial = Convert.ToInt32(reader["mes_instserial"].ToString());
                    meas.p_sensorCalibTimestamp = Convert.ToDateTime(reader["mes_senlcdate"].ToString());
                    meas.p_instrumentCalibTimestamp = Convert.ToDateTime(reader["mes_inslcdate"].ToString());
                    meas.p_softId = Convert.ToString(reader["mes_softid"].ToString());
                    meas.p_avgrpm = Convert.ToInt32(reader["mes_avgrpm"].ToString());
                    modelList.Add(meas);
                }
                reader.Close();

                // any lazyness level specified?
                if (PersistenceFacade.GetInstance.CallDepth < PersistenceFacade.GetInstance.LazynessLevel)
                {
                    throw new Exception("Get CategoryDetail with lazyness level >0 is not implemented.");
                }
            }
            catch (Exception e)
            {
                // Get() logs the same text, so the log message alone does not show which of the
                // two read paths failed.
                Log.Instance.LogMsg("Error during execution of GetFromStorage: " + e, Log.Level.Error);
                throw new Exception("Error during execution of GetFromStorage: " + e);
            }
            finally
            {
                if (reader != null)
                {
                    reader.Close();
                }

                // Balances the increment made before the query was built, including when the read
                // throws.
                PersistenceFacade.GetInstance.CallDepth--;
            }

            // return something
            return modelList;
        }

        /// <summary>
        /// Dummy method which is not supported with SQLite
        /// Don't use
        /// </summary>
        /// <param name="guid">Any guid</param>
        /// <returns>Nothing</returns>
        public override object GetFromStorage(Guid guid)
        {
            // Always throws, because rows here are identified by the integer mes_id rather than by
            // a GUID.
            throw new NotImplementedException("No Get based on GUID (does not exist in SQLite).");
        }
        #endregion

        #region set
        /// <summary>
        /// Stores a model object
        /// </summary>
        /// <param name="obj">Model based object to be stored</param>
        public override void Set(object obj)
        {
            // Only USExtendedMeas objects can be stored, and anything else, including null, is
            // rejected before any SQL is built.
            USExtendedMeas meas = obj as USExtendedMeas;

            if (meas == null)
            {
                throw new Exception("Passed object is not of USExtendedMeas type");
            }

            // Declared outside the try so the catch can put the failing query text into its
            // message.
            string insertQuery = null;

            try
            {
                // build up query
                insertQuery = string.Format("insert into {0} ", m_tableName);
                // mes_id is left out so that the AUTOINCREMENT key from CreateTable assigns it,
                // and the object's p_id is not written. Slots in quotes become SQL string
                // literals, while the others are inserted as bare numbers.
                insertQuery += "(node_id, mes_flag, mes_rms, mes_peak, mes_sensivity, mes_filter, mes_resonant, mes_mixer, mes_datetime, mes_senserial, mes_instserial, mes_senlcdate, mes_inslcdate, mes_avgrpm, mes_softid) values ({0},'{1}','{2}','{3}',{4},{5},{6},{7},'{8}',{9},{10},'{11}','{12}', {13},'{14}');";
                // Dates are written as yyyy-MM-dd HH:mm:ss, which drops fractional seconds and is
                // the text Convert.ToDateTime parses on read. A null soft id fills slot 14 with
                // nothing, so the row stores an empty string.
                insertQuery = string.Format(insertQuery, meas.p_nodeId, meas.p_isManual, meas.p_rms, meas.p_peak, meas.p_sensitivity, meas.p_filter, meas.p_resonant, meas.p_mixer, 
                    meas.p_timestamp.ToString("yyyy-MM-dd HH:mm:ss"), meas.p_sensorSerial, meas.p_instrumentSerial, 
                    meas.p_sensorCalibTimestamp.ToString("yyyy-MM-dd HH:mm:ss"), meas.p_instrumentCalibTimestamp.ToString("yyyy-MM-dd HH:mm:ss"), meas.p_avgrpm,
                    meas.p_softId == null ? null : meas.p_softId.Replace("'", "''"));

                // insert data
                m_sqliteDAL.ExecuteNonQuery(insertQuery, true);
                // Logged at verbose level only after ExecuteNonQuery returns without throwing.
                Log.Instance.LogMsg("USExtendedMeasMapper - USExtendedMeas inserted to DB " + meas.ToString(), Log.Level.Verbose);
            }
            catch (Exception e)
            {
                // The new exception carries the full query text for diagnosis, but only the
                // original message is kept, not the original type or stack.
                throw new Exception(string.Format("Exception during query {0}: {1}", insertQuery, e.Message));
            }
        }

        /// <summary>
        /// Not implemented because SQLite stores complete DB as one file
        /// </summary>
        /// <param name="obj"></param>
        /// <param name="isRealDelete">True -> no chance for recovering</param>
        public override void Remove(object obj, bool isRealDelete)
        {
            // Always throws, so rows of this table cannot be removed through this mapper.
            throw new NotImplementedException("No remove implemented for SQLite.");
        }

        /// <summary>
        /// Not implemented because SQLite stores complete DB as one file
        /// </summary>
        /// <param name="obj"></param>
        /// <param name="objFilter"></param>
        /// <param name="isRealDelete">True -> no chance for recovering</param>
        public override void Remove(object obj, object objFilter, bool isRealDelete)
        {
            // Always throws, in the same way as the two-argument overload.
            throw new NotImplementedException("No remove implemented for SQLite.");
        }

        #endregion
        #endregion

        #region table management
        /// <summary>
        /// Recreates table
        /// </summary>
        public override void RecreateTable()
        {
            // try to drop first
            try
            {
                // A failed drop is only logged as a warning, so the create step still runs.
                DropTable();
            }
            catch (Exception e)
            {
                // can happen when table is not existing
                Log.Instance.LogMsg(e.Message, Log.Level.Warning);
            }

            // crate it
            try
            {
                // A failed create is logged and rethrown, so callers learn that the table may not
                // exist.
                CreateTable();
            }
            catch (Exception e)
            {
                // is a problem
                Log.Instance.LogMsg(e.Message, Log.Level.Error);
                throw e;
            }
        }

        /// <summary>
        /// Creates a table
        /// </summary>
        public void CreateTable()
        {
            string createQuery = null;

            try
            {
                // mes_id is the only key and SQLite generates it. The column names here must match
                // those used by Set and both read paths.
                createQuery = string.Format("CREATE TABLE {0} (" +
                            "mes_id INTEGER PRIMARY KEY AUTOINCREMENT," +
                            "node_id int," +
                            "mes_flag bit(1),"+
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
                            "mes_avgrpm int);", m_tableName);
                m_sqliteDAL.ExecuteNonQuery(createQuery, true);
            }
            catch (Exception e)
            {
                throw new Exception(string.Format("Exception during query {0}: {1}", createQuery, e.Message));
            }
        }

        /// <summary>
        /// Drops the table
        /// </summary>
        public void DropTable()
        {
            string removeQuery = null;

            try
            {
                // IF EXISTS makes dropping a missing table succeed, so RecreateTable also works on
                // a database that lacks this table.
                removeQuery = string.Format("DROP TABLE IF EXISTS {0};", m_tableName);
                m_sqliteDAL.ExecuteNonQuery(removeQuery, true);
            }
            catch (Exception e)
            {
                throw new Exception(string.Format("Exception during remove of table {0}: {1}", removeQuery, e.Message));
            }
        }
        #endregion

        #region database management


        /// <summary>
        /// Closes the database
        /// </summary>
        public override void CloseDatabase()
        {
            // Delegates to the DAL created in the constructor, which is the one every query of
            // this mapper uses.
            m_sqliteDAL.CloseDataBase();
        }
        #endregion

        #region properties

        /// <summary>
        /// Class name as string
        /// </summary>
        public static string className
        {
            // Returns the fixed name USExtendedMeas, and the property is static so it can be read
            // without an instance.
            get { return m_className; }
        }
        #endregion
    }
}
