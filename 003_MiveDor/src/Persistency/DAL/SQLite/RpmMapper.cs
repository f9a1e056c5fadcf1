/*
 * Maps RPM measurement records between RpmMeas objects and the SQLite table
 * tbl_tran_measur_rpmbasic through a SQLiteDAL held by each mapper instance. Reads go either
 * through the parameterless Get, which loads every row, or through the chain Get(entity) to
 * Get(entity, filter) to Get(entity, f1, f2) to GetFromStorage. That chain turns the non-null
 * fields of a sample RpmMeas, plus two optional DateTime bounds, into a WHERE clause. Each read
 * raises the PersistenceFacade CallDepth counter, checks it against the facade's LazynessLevel,
 * and lowers it again in a finally block. Set inserts one row, RecreateTable drops and recreates
 * the table, and removal and GUID lookup throw NotImplementedException.
 */
using System;
using System.Data;
using System.Collections.Generic;
using System.Linq;
using System.Data.SQLite;
using Persistency.Model;
using SingletonLogger.Logger;

namespace Persistency.DAL.SQLite
{
    /// <summary>
    /// Mapper for RpmMeas.
    /// </summary>
    class RpmMapper : PersistenceLayerMapper
    {
        /// <summary>
        /// The object for the SQLite DAL.
        /// </summary>
        private SQLiteDAL m_sqliteDAL;

        /// <summary>
        /// The class name.
        /// </summary>
        private static string m_className = "RpmMeas";

        /// <summary>
        /// The name of the SQLite table that is used.
        /// </summary>
        private string m_tableName = "tbl_tran_measur_rpmbasic";

        /// <summary>
        /// The class name of the mapper.
        /// </summary>
        public static string className { get { return m_className; } }


        /// <summary>
        /// Default constructor.
        /// </summary>
        public RpmMapper()
        {
            // The default constructor leaves the choice of database to SQLiteDAL's parameterless
            // constructor; each mapper owns its own DAL instance, which CloseDatabase later
            // closes.
            m_sqliteDAL = new SQLiteDAL();
        }

        /// <summary>
        /// Constructor that takes a database.
        /// </summary>
        /// <param name="database">The database to be used.</param>
        public RpmMapper(string database)
        {
            // Same as the default constructor, except that the given database is passed on to
            // SQLiteDAL.
            m_sqliteDAL = new SQLiteDAL(database);
        }

        /// <summary>
        /// Retrieves all the RpmMeas objects from the database.
        /// </summary>
        /// <returns>A list of RpmMeas objects.</returns>
        public override List<object> Get()
        {
            List<object> list = new List<object>();

            SQLiteDataReader dataReader = null;

            RpmMeas rpmMeas = null;

            // Raised before the try so that the finally block can always lower it again; the
            // counter lives on the facade singleton, so nested reads by other mappers that use the
            // facade see the combined depth.
            PersistenceFacade.GetInstance.CallDepth += 1;

            // There is no WHERE clause, so every row of the table is returned; an empty table
            // yields an empty list.
            string query = string.Format("select * from {0};", this.m_tableName);

            try
            {
                dataReader = this.m_sqliteDAL.ExecuteReader(query);
                
                while (dataReader.Read())
                {
                    rpmMeas = new RpmMeas();

                    rpmMeas.p_id = Convert.ToInt32(dataReader["mes_id"].ToString());
                    rpmMeas.p_nodeId = Convert.ToInt32(dataReader["node_id"].ToString());
                    // mes_flag holds the text that Set wrote from the bool, such as True, so it is
                    // parsed back with Convert.ToBoolean.
                    rpmMeas.p_isManual = Convert.ToBoolean(dataReader["mes_flag"].ToString());
                    // The stored value is read as a double and narrowed to float to match p_rms.
                    rpmMeas.p_rms = (float)(Convert.ToDouble(dataReader["mes_rms"].ToString()));
                    // Date columns may be NULL; in that case the property keeps the value a new
                    // RpmMeas gives it, and the rest of the row still loads.
                    if (dataReader["mes_datetime"] != null && dataReader["mes_datetime"] != DBNull.Value)
                    {
                        string valueString = Convert.ToString(dataReader["mes_datetime"].ToString());
                        rpmMeas.p_timestamp = Convert.ToDateTime(valueString);
                    }
                    rpmMeas.p_sensorSerial = Convert.ToInt32(dataReader["mes_senserial"].ToString());
                    rpmMeas.p_instrumentSerial = Convert.ToInt32(dataReader["mes_instserial"].ToString());
                    if (dataReader["mes_senlcdate"] != null && dataReader["mes_senlcdate"] != DBNull.Value)
                    {
                        string valueString = Convert.ToString(dataReader["mes_senlcdate"].ToString());
                        rpmMeas.p_sensorCalibTimestamp = Convert.ToDateTime(valueString);
                    }
                    if (dataReader["mes_inslcdate"] != null && dataReader["mes_inslcdate"] != DBNull.Value)
                    {
                        string valueString = Convert.ToString(dataReader["mes_inslcdate"].ToString());
                        rpmMeas.p_instrumentCalibTimestamp = Convert.ToDateTime(valueString);
                    }
                    rpmMeas.p_softId = Convert.ToString(dataReader["mes_softid"].ToString());
                    list.Add(rpmMeas);
                }
                // The reader is closed here, before the depth check; the finally block closes it
                // again on every path, including when reading throws.
                dataReader.Close();

                //Depth logic
                if (PersistenceFacade.GetInstance.CallDepth < PersistenceFacade.GetInstance.LazynessLevel)
                {
                    // Reached when the depth after the increment is still below the facade's
                    // LazynessLevel, which asks for deeper loading; that is not done here, so the
                    // read throws and the list built above is discarded.
                    throw new Exception("Get CategoryDetail with lazyness level >0 is not implemented.");
                }       
            }
            catch (Exception e)
            {
                // Every failure, including the depth check above, is logged at Error and rethrown
                // as a plain Exception whose message holds the full text of the original, so
                // callers cannot catch it by its original type.
                Log.Instance.LogMsg("Error during execution of GetFromStorage: " + e, Log.Level.Error);
                throw new Exception("Error during execution of GetFromStorage: " + e);
            }
            finally
            {
                if (dataReader != null) { dataReader.Close(); }
                // Lowered in finally so that a failed read leaves CallDepth as it was before the
                // call.
                PersistenceFacade.GetInstance.CallDepth -= 1;
            }

            return list;
        }


        /// <summary>
        /// Default Get.
        /// Is merely a wrapper for GetFromStorage.
        /// </summary>
        /// <param name="entity">The entity.</param>
        /// <returns></returns>
        public override List<object> Get(object entity)
        {
            // Passes a null filter, which the two-argument Get turns into an unfiltered call.
            return this.Get(entity,null);
        }

        /// <summary>
        /// Get an Rpm measurement based on a filter.
        /// </summary>
        /// <param name="entity">The entity type (Can only be RpmMeas).</param>
        /// <param name="filterObj">The filter object. Can only be until the date.</param>
        /// <returns>A list of RpmMeas.</returns>
        public override List<object> Get(object entity, object filterObj)
        {
            // Only a null filter is accepted; any other value throws NotImplementedException, so
            // date bounds can only be given through the three-argument overload.
            if (filterObj == null)
            {
                return this.Get(entity, null, null);
            }
            else
            {
                throw new NotImplementedException("Filter objects not implemented.");
            }


        }

        /// <summary>
        /// Get an Rpm measurement based on a filter.
        /// </summary>
        /// <param name="entity">The entity type (Can only be RpmMeas).</param>
        /// <param name="filterObj1">The first filter (Can only be until date).</param>
        /// <param name="filterObj2">The second filter (Can only be from date).</param>
        /// <returns>A list of RpmMeas.</returns>
        public override List<object> Get(object entity, object filterObj1, object filterObj2)
        {
            // entity serves as a query template whose non-null fields become equality filters; a
            // null or non-RpmMeas entity throws before any database work.
            RpmMeas loadEntity = entity as RpmMeas;

            if (loadEntity == null)
            { throw new Exception("Passed entity object is not of RpmMeas type"); }

            return this.GetFromStorage(entity, filterObj1, filterObj2);
        }

        /// <summary>
        /// Get an RPM object from the database.
        /// </summary>
        /// <param name="entity">The RPM object to retrieve.</param>
        /// <param name="filterObj1">The first filter.</param>
        /// <param name="filterObj2">The second filter.</param>
        /// <returns>A list of RPMs.</returns>
        public List<object> GetFromStorage(object entity, object filterObj1, object filterObj2)
        {
            List<object> list = new List<object>();

            IDataReader dataReader = null;

            // Records whether a WHERE has been written, so the first condition gets "where " and
            // each later one gets "and ". Example: p_nodeId = 3 and p_softId = "AB", with every
            // other filter field null and no dates, gives "select * from tbl_tran_measur_rpmbasic
            // where node_id='3' and mes_softid='AB' ".
            bool filterSet = false;

            RpmMeas rpmMeas = entity as RpmMeas;

            // The type check comes before the CallDepth increment, so a rejected entity needs no
            // matching decrement.
            if (rpmMeas == null)
            { throw new Exception("Passed entity object is not of RpmMeas type"); }

            PersistenceFacade.GetInstance.CallDepth += 1;

            string query = string.Format("select * from {0} ", this.m_tableName);

            // The numeric filters compare against quoted values; SQLite applies the integer
            // column's affinity to the text operand, so '3' still matches a stored 3.
            if (rpmMeas.p_id != null)
            {
                if (filterSet == false) { query += string.Format("where "); }
                else { query += string.Format("and "); }
                query += string.Format("mes_id='{0}' ", rpmMeas.p_id);
                filterSet = true;
            }

            if (rpmMeas.p_nodeId != null)
            {
                if (filterSet == false) { query += string.Format("where "); }
                else { query += string.Format("and "); }
                query += string.Format("node_id='{0}' ", rpmMeas.p_nodeId);
                filterSet = true;
            }

            // An empty soft ID is treated like null and adds no filter.
            if (rpmMeas.p_softId != null && rpmMeas.p_softId != string.Empty)
            {
                if (filterSet == false) { query += string.Format("where "); }
                else { query += string.Format("and "); }
                // Single quotes are doubled so that a value containing a quote stays inside the
                // string literal; for example, O'K becomes 'O''K'.
                query += string.Format("mes_softid='{0}' ", rpmMeas.p_softId.Replace("'", "''"));
                filterSet = true;
            }

            if (rpmMeas.p_instrumentSerial != null)
            {
                if (filterSet == false) { query += string.Format("where "); }
                else { query += string.Format("and "); }
                query += string.Format("mes_instserial='{0}' ", rpmMeas.p_instrumentSerial);
                filterSet = true;
            }

            if (rpmMeas.p_sensorSerial != null)
            {
                if (filterSet == false) { query += string.Format("where "); }
                else { query += string.Format("and "); }
                query += string.Format("mes_senserial='{0}' ", rpmMeas.p_sensorSerial);
                filterSet = true;
            }

            // filterObj1 is an inclusive upper bound on mes_datetime; any value that is not a
            // DateTime, including null, adds no condition.
            if (filterObj1 is DateTime)
            {
                if (filterSet == false) { query += string.Format("where "); }
                else { query += string.Format("and "); }
                // Dates are written in the same fixed-width yyyy-MM-dd HH:mm:ss text that Set
                // stores, so comparing them as strings orders them the same way as by time.
                query += string.Format("mes_datetime<='{0}' ", ((DateTime)filterObj1).ToString("yyyy-MM-dd HH:mm:ss"));
                filterSet = true;
            }

            // filterObj2 is an inclusive lower bound; when both bounds are set, the rows between
            // the two instants, ends included, are returned.
            if (filterObj2 is DateTime)
            {
                if (filterSet == false) { query += string.Format("where "); }
                else { query += string.Format("and "); }
                query += string.Format("mes_datetime>='{0}' ", ((DateTime)filterObj2).ToString("yyyy-MM-dd HH:mm:ss"));
                filterSet = true;
            }

            filterSet = true;


            try
            {
                dataReader = this.m_sqliteDAL.ExecuteReader(query);

                while (dataReader.Read())
                {
                    // A fresh object is created for each row; the template entity passed in is not
                    // modified.
                    rpmMeas = new RpmMeas();

                    // This row mapping repeats the one in the parameterless Get, so any change to
                    // the columns must be made in both places, as well as in CreateTable and Set.
                    rpmMeas.p_id        = Convert.ToInt32(dataReader["mes_id"].ToString());
                    rpmMeas.p_nodeId    = Convert.ToInt32(dataReader["node_id"].ToString());
                    rpmMeas.p_isManual  = Convert.ToBoolean(dataReader["mes_flag"].ToString());
                    rpmMeas.p_rms       = (float)(Convert.ToDouble(dataReader["mes_rms"].ToString()));
                    if (dataReader["mes_datetime"] != null && dataReader["mes_datetime"] != DBNull.Value)
                    {
                        string valueString = Convert.ToString(dataReader["mes_datetime"].ToString());
                        rpmMeas.p_timestamp = Convert.ToDateTime(valueString);
                    }
                    rpmMeas.p_sensorSerial  = Convert.ToInt32(dataReader["mes_senserial"].ToString());
                    rpmMeas.p_instrumentSerial = Convert.ToInt32(dataReader["mes_instserial"].ToString());
                    if (dataReader["mes_senlcdate"] != null && dataReader["mes_senlcdate"] != DBNull.Value)
                    {
                        string valueString = Convert.ToString(dataReader["mes_senlcdate"].ToString());
                        rpmMeas.p_sensorCalibTimestamp = Convert.ToDateTime(valueString);
                    }
                    if (dataReader["mes_inslcdate"] != null && dataReader["mes_inslcdate"] != DBNull.Value)
                    {
                        string valueString = Convert.ToString(dataReader["mes_inslcdate"].ToString());
                        rpmMeas.p_instrumentCalibTimestamp = Convert.ToDateTime(valueString);
                    }
                    rpmMeas.p_softId    = Convert.ToString(dataReader["mes_softid"].ToString());
                    list.Add(rpmMeas);
                }
                dataReader.Close();

                //Depth logic
                if (PersistenceFacade.GetInstance.CallDepth < PersistenceFacade.GetInstance.LazynessLevel)
                {
                    // The same depth rule as in the parameterless Get applies to filtered reads.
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
                if (dataReader != null) { dataReader.Close(); }
                PersistenceFacade.GetInstance.CallDepth -= 1;
            }
            // Returns an empty list when no row matches the filters.
            return list;
        }

        /// <summary>
        /// No GetBy ID based on GUID (does not exist in SQLite).
        /// </summary>
        /// <param name="guid"></param>
        /// <returns></returns>
        public override object GetFromStorage(Guid guid)
        {
            throw new NotImplementedException("No Get based on GUID (does not exist in SQLite).");
        }

        /// <summary>
        /// Insert a RpmMeas object to the SQLite database.
        /// </summary>
        /// <param name="obj">The RpmMeas object to insert.</param>
        public override void Set(object obj)
        {
            // Null or non-RpmMeas input throws before any query is built.
            RpmMeas rpmMeas = obj as RpmMeas;

            if (rpmMeas == null)
            { throw new Exception("Passed object is not of RpmMeas type"); }

            string query = null;

            try
            {
                query = string.Format("insert into {0} ", this.m_tableName);
                // mes_id is left out because it is an AUTOINCREMENT key that SQLite assigns;
                // node_id and the two serials go in unquoted, and the other values go inside
                // quotes.
                query += "(node_id, mes_flag, mes_softid, mes_rms, mes_datetime, mes_senserial, mes_instserial, mes_senlcdate, mes_inslcdate) values ({0},'{1}','{2}','{3}','{4}',{5},{6},'{7}','{8}');";
                // The template is formatted in a second step because its placeholders 0 to 8 are
                // the values, while the first Format only filled in the table name. A null
                // p_softId renders as an empty string and is stored as ''. p_isManual is written
                // as its bool text, such as True. All three dates use the same format as the read
                // filters.
                query = string.Format(query,
                    rpmMeas.p_nodeId,
                    rpmMeas.p_isManual,
                    rpmMeas.p_softId == null ? null : rpmMeas.p_softId.Replace("'", "''"),
                    rpmMeas.p_rms,
                    rpmMeas.p_timestamp.ToString("yyyy-MM-dd HH:mm:ss"),
                    rpmMeas.p_sensorSerial,
                    rpmMeas.p_instrumentSerial,
                    rpmMeas.p_sensorCalibTimestamp.ToString("yyyy-MM-dd HH:mm:ss"),
                    rpmMeas.p_instrumentCalibTimestamp.ToString("yyyy-MM-dd HH:mm:ss"));
                this.m_sqliteDAL.ExecuteNonQuery(query, true);

                Log.Instance.LogMsg("RpmMeasMapper - RpmMeas inserted to DB " + rpmMeas.ToString(), Log.Level.Verbose);
            }
            catch (Exception e)
            {
                // The message carries the text of the failed query; unlike the read path, nothing
                // is logged here before rethrowing.
                throw new Exception(string.Format("Exception during query {0}: {1}", query, e.Message));
            }

        }

        /// <summary>
        /// Default Remove is not implemented for SQLite.
        /// </summary>
        /// <param name="obj">The object remove.</param>
        /// <param name="isRealDelete">A flag indicating not to remove from the table.</param>
        public override void Remove(object obj, bool isRealDelete)
        {
            throw new NotImplementedException("No remove implemented for SQLite.");
        }

        /// <summary>
        /// Default remove is not implemented for SQLite.
        /// </summary>
        /// <param name="obj">The object to remove.</param>
        /// <param name="objFilter">Not used.</param>
        /// <param name="isRealDelete">If true, perform a real delete (i.e. no change to availability flag).</param>
        public override void Remove(object obj, object objFilter, bool isRealDelete)
        {
            throw new NotImplementedException("No remove implemented for SQLite.");
        }

        /// <summary>
        /// Handles the accessing the SQLite database by deleting and creating a new table.
        /// </summary>
        public override void RecreateTable()
        {
            // A failure to drop is only logged as a warning, and creation is still attempted; a
            // failure to create is logged and rethrown, so the caller learns of it.
            try
            {
                this.DropTable();
            }
            catch (Exception e)
            {
                Log.Instance.LogMsg(e.Message, Log.Level.Warning);
            }

            try
            {
                this.CreateTable();
            }
            catch (Exception e)
            {
                Log.Instance.LogMsg(e.Message, Log.Level.Error);
                throw e;
            }
        }

        /// <summary>
        /// Create a new SQLite table.
        /// </summary>
        public void CreateTable()
        {
            string query = null;

            try
            {
                // The column names here must match the names read in Get and GetFromStorage and
                // written in Set.
                query = string.Format("CREATE TABLE {0} (mes_id INTEGER PRIMARY KEY AUTOINCREMENT,node_id int,mes_flag bit(1),mes_softid varchar(6),mes_rms float,mes_datetime datetime,mes_senserial int,mes_instserial int,mes_senlcdate datetime, mes_inslcdate datetime);", this.m_tableName);
                this.m_sqliteDAL.ExecuteNonQuery(query, true);
            }
            catch (Exception e)
            {
                throw new Exception(string.Format("Exception during query {0}: {1}", query, e.Message));
            }
        }

        /// <summary>
        /// Drops the SQLite table.
        /// </summary>
        public void DropTable()
        {
            string query = null;

            try
            {
                // IF EXISTS makes dropping a table that does not exist a no-op rather than an
                // error.
                query = string.Format("DROP TABLE IF EXISTS {0};", this.m_tableName);
                this.m_sqliteDAL.ExecuteNonQuery(query, true);
            }
            catch (Exception e)
            {
                throw new Exception(string.Format("Exception during remove of table {0}: {1}", query, e.Message));
            }
        }

        /// <summary>
        /// Closes the SQLite connection.
        /// </summary>
        public override void CloseDatabase()
        {
            // Closes the connection held by this mapper's own DAL instance.
            this.m_sqliteDAL.CloseDataBase();
        }
    }
}
