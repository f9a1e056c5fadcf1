using Persistency.Model;
using GARRALIA2xxDAL.SQLite;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SQLite;
using System.Linq;

namespace MiveDor.DAL.SQLite
{
    // SQLite mapper for category details
    class CategoryDetailMapper : PersistenceLayerMapper
    {
        private SQLiteDAL m_sqliteDAL; // db query executor
        private string m_tableName = "tbl_mast_categorydetail"; // db table name
        private static string m_className = "CategoryDetail";


        // CTOR
        public CategoryDetailMapper()
        {
            m_sqliteDAL = new SQLiteDAL();
        }
        // CTOR
        public CategoryDetailMapper(string database)
        {
            m_sqliteDAL = new SQLiteDAL(database);
        }

        // Get all
        // INPUT: -
        // OUTPUT: List<object> - list of found category details as objects
        public override List<object> Get()
        {
            // init empty list of new objects
            List<object> mResult = new List<object>();

            // Create placeholders
            SQLiteDataReader dataReader = null;
            Persistency.Model.CategoryDetail catDetail = null;

            // Execute command.
            PersistenceFacade pLayerInstance = PersistenceFacade.GetInstance;
            pLayerInstance.CallDepth++;

            // Build query
            string sqlCommand = string.Format("select * from {0};" // table
                                , m_tableName);

            // Execute query
            try
            {
                // retrieve results
                dataReader = m_sqliteDAL.ExecuteReader(sqlCommand);
                while (dataReader.Read())
                {
                    catDetail = new Persistency.Model.CategoryDetail();

                    catDetail.p_id = Convert.ToInt32(dataReader["det_id"].ToString());
                    catDetail.p_nodeId = Convert.ToInt32(dataReader["node_id"].ToString());
                    // These columns use Convert.ToInt32, so a NULL interval or interval type
                    // throws here, whereas GetFromStorage tolerates it through TryParse.
                    catDetail.p_interval = Convert.ToInt32(dataReader["cat_intervel"].ToString());
                    catDetail.p_intervalType = Convert.ToInt32(dataReader["intervel_type"].ToString());
                    // A NULL soft_id becomes an empty string, since DBNull converts to empty text.
                    catDetail.p_softId = dataReader["soft_id"].ToString();
                    float tmpValue;
                    // HasColumn lets tables that lack these later columns still load. A missing
                    // column, a NULL, or unparsable text leaves the property unset instead of
                    // throwing. emissivity is parsed with the current culture.
                    if (SQLiteDALHelper.HasColumn(dataReader,"emissivity") && float.TryParse(dataReader["emissivity"].ToString(), out tmpValue))
                    {
                        catDetail.p_emissivity = tmpValue;
                    }
                    int tmpValueInt;
                    if (SQLiteDALHelper.HasColumn(dataReader, "filter") && int.TryParse(dataReader["filter"].ToString(), out tmpValueInt))
                    {
                        catDetail.p_filter = tmpValueInt;
                    }
                    if (SQLiteDALHelper.HasColumn(dataReader, "mixer") && int.TryParse(dataReader["mixer"].ToString(), out tmpValueInt))
                    {
                        catDetail.p_mixer = tmpValueInt;
                    }
                    if (SQLiteDALHelper.HasColumn(dataReader, "recordtime") && int.TryParse(dataReader["recordtime"].ToString(), out tmpValueInt))
                    {
                        catDetail.p_recordtime = tmpValueInt;
                    }
                    if (SQLiteDALHelper.HasColumn(dataReader, "samplerate") && int.TryParse(dataReader["samplerate"].ToString(), out tmpValueInt))
                    {
                        catDetail.p_samplerate = tmpValueInt;
                    }

                    mResult.Add(catDetail);
                }
                dataReader.Close();

                // Check for unimplemented lazynes.
                if (pLayerInstance.CallDepth < pLayerInstance.LazynessLevel)
                    throw new System.Exception("Get CategoryDetail with lazyness level >0 is not implemented.");
            }
            catch (System.Exception e)
            {
                SingletonLogger.Logger.Log.Instance.LogMsg("Error during execution of GetFromStorage: " + e, SingletonLogger.Logger.Log.Level.Error);
                throw new System.Exception("Error during execution of GetFromStorage: " + e);
            }
            finally
            { // Housekeeping
                if (dataReader != null)
                {
                    dataReader.Close();
                }
                // Runs on every exit so that the increment above is always undone.
                pLayerInstance.CallDepth--;
            }
            return mResult;
        }

        // Get all for a given entity
        // INPUT: entity - entity used for search query
        // OUTPUT: List<object> - list of found category details as objects
        public override List<object> Get(object entity)
        {
            return Get(entity, null);
        }

        // Get all for a given entity with given filter
        // INPUT: entity    - entity used for search query
        //        filterObj - filter for search query (not used)
        // OUTPUT: List<object> - list of found category details as objects
        public override List<object> Get(object entity, object filterObj)
        {
            // Any non-null filter throws instead of being ignored.
            if (filterObj == null)
            {
                return Get(entity, null, null);
            }
            else
            {
                throw new NotImplementedException("Filter objects not implemented.");
            }
        }

        // Get all for a given entity with given filter
        // INPUT: entity     - entity used for search query
        //        filterObj1 - filter object 1 not used but kept for similarity to facade
        //        filterObj2 - filter object 2 not used but kept for similarity to facade
        // OUTPUT: List<object> - list of found category details as objects
        public override List<object> Get(object entity, object filterObj1, object filterObj2)
        {
            // verify if passed entity is of correct type
            if (!(entity is Persistency.Model.CategoryDetail))
            {
                // A null entity fails this check as well. GetFromStorage checks again because it
                // is public.
                throw new System.Exception("Passed entity object is not of CategoryDetail type");
            }
            return GetFromStorage(entity, filterObj1, filterObj2);
        }


        // Get all for a given entity with given filter
        // INPUT: entity     - entity used for search query
        //        filterObj1 - filter object 1 not used but kept for similarity to facade
        //        filterObj2 - filter object 2 not used but kept for similarity to facade
        // OUTPUT: List<object> - list of found category details as objects
        public List<object> GetFromStorage(object entity, object filterObj1, object filterObj2)
        {
            // init empty list of new objects
            List<object> mResult = new List<object>();
            IDataReader dataReader = null;
            bool whereAdded = false;

            // Execute command.
            PersistenceFacade pLayerInstance = PersistenceFacade.GetInstance;
            pLayerInstance.CallDepth++;

            // convert entity to concrete type
            Persistency.Model.CategoryDetail catDetail = entity as Persistency.Model.CategoryDetail;
            if (catDetail == null)
            {
                // This throw is outside the try/finally, so the counter is lowered by hand to keep
                // CallDepth balanced on the shared facade.
                pLayerInstance.CallDepth--;
                throw new System.Exception("Passed entity object is not of CategoryDetail type");
            }

            // Build query
            string sqlCommand = string.Format("select * from {0} ",
                                             m_tableName); // target table


            // check node id
            if (catDetail.p_nodeId != null)
            {
                // Filters apply in the order node, soft_id, interval, interval type; p_id is never
                // used as a filter. For example, node 4 with interval 7 gives "where node_id='4'
                // and cat_intervel='7' ". With nothing set, all rows are returned.
                if (!whereAdded)
                {
                    sqlCommand += string.Format("where ");
                }
                else
                {
                    sqlCommand += string.Format("and ");
                }
                sqlCommand += string.Format("node_id='{0}' ", catDetail.p_nodeId);
                whereAdded = true;
            }

            // check software id
            if (catDetail.p_softId != null && catDetail.p_softId != string.Empty)
            {
                if (!whereAdded)
                {
                    sqlCommand += string.Format("where ");
                }
                else
                {
                    sqlCommand += string.Format("and ");
                }
                // Single quotes are doubled so the value stays one literal. An empty soft id adds
                // no filter.
                sqlCommand += string.Format("soft_id='{0}' ", catDetail.p_softId.Replace("'", "''"));
                whereAdded = true;
            }

            // check interval
            if (catDetail.p_interval != null)
            {
                if (!whereAdded)
                {
                    sqlCommand += string.Format("where ");
                }
                else
                {
                    sqlCommand += string.Format("and ");
                }
                sqlCommand += string.Format("cat_intervel='{0}' ", catDetail.p_interval);
                whereAdded = true;
            }

            // check interval type
            if (catDetail.p_intervalType != null)
            {
                if (!whereAdded)
                {
                    sqlCommand += string.Format("where ");
                }
                else
                {
                    sqlCommand += string.Format("and ");
                }
                sqlCommand += string.Format("intervel_type='{0}' ", catDetail.p_intervalType);
                whereAdded = true;
            }

            // Execute query
            try
            {
                dataReader = m_sqliteDAL.ExecuteReader(sqlCommand);
                while (dataReader.Read())
                {
                    // The filter entity is overwritten per row; the query is already built.
                    catDetail = new Persistency.Model.CategoryDetail();

                    catDetail.p_id = Convert.ToInt32(dataReader["det_id"].ToString());
                    catDetail.p_nodeId = Convert.ToInt32(dataReader["node_id"].ToString());

                    int tmpValue;
                    // TryParse leaves p_interval null when the column holds NULL or non-numeric
                    // text.
                    if (int.TryParse(dataReader["cat_intervel"].ToString(), out tmpValue))
                    {
                        catDetail.p_interval = tmpValue;
                    }

                    if (int.TryParse(dataReader["intervel_type"].ToString(), out tmpValue))
                    {
                        catDetail.p_intervalType = tmpValue;
                    }

                    catDetail.p_softId = dataReader["soft_id"].ToString();
                    float tmpValueFloat;
                    if (SQLiteDALHelper.HasColumn(dataReader, "emissivity") && float.TryParse(dataReader["emissivity"].ToString(), out tmpValueFloat))
                    {
                        catDetail.p_emissivity = tmpValueFloat;
                    }
                    int tmpValueInt;
                    if (SQLiteDALHelper.HasColumn(dataReader, "filter") && int.TryParse(dataReader["filter"].ToString(), out tmpValueInt))
                    {
                        catDetail.p_filter = tmpValueInt;
                    }
                    if (SQLiteDALHelper.HasColumn(dataReader, "mixer") && int.TryParse(dataReader["mixer"].ToString(), out tmpValueInt))
                    {
                        catDetail.p_mixer = tmpValueInt;
                    }
                    if (SQLiteDALHelper.HasColumn(dataReader, "recordtime") && int.TryParse(dataReader["recordtime"].ToString(), out tmpValueInt))
                    {
                        catDetail.p_recordtime = tmpValueInt;
                    }
                    if (SQLiteDALHelper.HasColumn(dataReader, "samplerate") && int.TryParse(dataReader["samplerate"].ToString(), out tmpValueInt))
                    {
                        catDetail.p_samplerate = tmpValueInt;
                    }

                    mResult.Add(catDetail);
                }
                dataReader.Close();

                // Check for unimplemented lazynes.
                if (pLayerInstance.CallDepth < pLayerInstance.LazynessLevel)
                    throw new System.Exception("Get CategoryDetail with lazyness level >0 is not implemented.");
            }
            catch (System.Exception e)
            {
                SingletonLogger.Logger.Log.Instance.LogMsg("Error during execution of GetFromStorage: " + e, SingletonLogger.Logger.Log.Level.Error);
                throw new System.Exception("Error during execution of GetFromStorage: " + e);
            }
            finally
            { // Housekeeping
                if (dataReader != null)
                {
                    dataReader.Close();
                }
                pLayerInstance.CallDepth--;
            }
            return mResult;
        }

        // Get by guid
        // INPUT: guid - guid to apply in search
        // OUTPUT: object - found category detail
        public override object GetFromStorage(Guid guid)
        {
            throw new NotImplementedException("No Get based on GUID (does not exist in SQLite).");
        }

        // Save given object
        // INPUT: obj - object to save
        // OUTPUT - None
        public override void Set(object obj)
        {
            // verify if passed entity is of correct type
            Persistency.Model.CategoryDetail category = obj as Persistency.Model.CategoryDetail;
            if (category == null)
            {
                throw new System.Exception("Passed object is not of CategoryDetail type");
            }

            // Build insert command string
            string sqlCommand = null;
            try
            {
                // det_id is omitted so that AUTOINCREMENT assigns it. The passed object's p_id is
                // not updated afterward.
                sqlCommand = string.Format("INSERT INTO {0} (node_id, cat_intervel, intervel_type, soft_id, emissivity, filter, mixer, recordtime, samplerate) VALUES ",
                                            m_tableName);  
                // A null p_nodeId formats as empty text, so the statement fails to parse and
                // surfaces as the wrapped exception below. A null soft id is stored as '' and
                // therefore satisfies NOT NULL. A null interval or interval type is stored as 0,
                // not NULL. Emissivity uses the invariant culture, so 0.95 is always written as
                // 0.95 and never as 0,95. A null int? boxes to a null reference, so the nullable
                // ints become the literal null; for example, filter 3 gives 3 and an unset filter
                // gives null.
                sqlCommand += string.Format("( {0}, {1}, {2}, '{3}', {4}, {5}, {6}, {7}, {8});",
                                            category.p_nodeId,
                                            category.p_interval ?? 0,
                                            category.p_intervalType ?? 0,
                                            category.p_softId == null ? null : category.p_softId.Replace("'", "''"),
                                            category.p_emissivity == null ? "null" : category.p_emissivity.Value.ToString(System.Globalization.CultureInfo.InvariantCulture),
                                            (object)category.p_filter ?? "null",
                                            (object)category.p_mixer ?? "null",
                                            (object)category.p_recordtime ?? "null",
                                            (object)category.p_samplerate ?? "null");

                m_sqliteDAL.ExecuteNonQuery(sqlCommand, true);
                // Logged only after the insert succeeded.
                SingletonLogger.Logger.Log.Instance.LogMsg("SQLiteCategoryDetailMapper - catDetail inserted to DB " + category.ToString(), SingletonLogger.Logger.Log.Level.Verbose);
            }
            catch (Exception e)
            {
                // The message includes the full statement, so the failing values can be seen in
                // it.
                throw new Exception(string.Format("Exception during query {0}: {1}", sqlCommand, e.Message));
            }
        }

        // Remove by object
        // INPUT: obj          - object to use in remove as base
        //        isRealDelete - not used
        // OUTPUT - None
        public override void Remove(object obj, bool isRealDelete)
        {
            throw new NotImplementedException("No remove implemented for SQLite.");
        }

        // Remove by object with filter
        // INPUT: obj          - object to use in remove as base
        //        objFilter    - filter for remove (not used)
        //        isRealDelete - not used
        // OUTPUT - None
        public override void Remove(object obj, object objFilter, bool isRealDelete)
        {
            throw new NotImplementedException("No remove implemented for SQLite.");
        }


        // Recreate table by drop and create
        // INPUT: -
        // OUTPUT - None
        public override void RecreateTable()
        {
            // first drop
            try
            {
                // A drop failure only warns so creation is still tried. If the table survived,
                // CREATE TABLE fails, and that error is logged and rethrown.
                DropTable();
            }
            catch (Exception e)
            {
                SingletonLogger.Logger.Log.Instance.LogMsg(e.Message, SingletonLogger.Logger.Log.Level.Warning);
            }

            // then create again
            try
            {
                CreateTable();
            }
            catch (Exception e)
            {
                SingletonLogger.Logger.Log.Instance.LogMsg(e.Message, SingletonLogger.Logger.Log.Level.Error);
                // A creation failure propagates to the caller.
                throw e;
            }
        }

        // Create category detail table in storage 
        // INPUT: - 
        // OUTPUT - None
        public void CreateTable()
        {
            string sqlCommand = null;
            try
            {
                // The table name is written out here instead of taken from m_tableName, so the two
                // must be kept identical. soft_id and node_id reject NULL at insert time.
                sqlCommand = string.Format( "CREATE TABLE tbl_mast_categorydetail (det_id INTEGER PRIMARY KEY AUTOINCREMENT" +
                                            ", node_id integer NOT NULL" +
                                            ", cat_intervel integer" +
                                            ", intervel_type integer" +
                                            ", soft_id varchar(6) NOT NULL" +
                                            ", emissivity float" +
                                            ", filter integer" +
                                            ", mixer integer" +
                                            ", recordtime integer" +
                                            ", samplerate integer" +
                                            ");");

                m_sqliteDAL.ExecuteNonQuery(sqlCommand, true);
            }
            catch (Exception e)
            {
                throw new Exception(string.Format("Exception during query {0}: {1}", sqlCommand, e.Message));
            }
        }

        // Drop category detail table from storage 
        // INPUT: - 
        // OUTPUT - None
        public void DropTable()
        {
            string sqlCommand = null;
            try
            {
                // IF EXISTS makes dropping an absent table succeed silently.
                sqlCommand = string.Format("DROP TABLE IF EXISTS {0};", m_tableName);
                m_sqliteDAL.ExecuteNonQuery(sqlCommand, true);
            }
            catch (Exception e)
            {
                throw new Exception(string.Format("Exception during remove of table {0}: {1}", sqlCommand, e.Message));
            }
        }


        // Close database to return access
        // INPUT: - 
        // OUTPUT - None
        public override void CloseDatabase()
        {
            m_sqliteDAL.CloseDataBase();
        }


        public static string className
        {
            get { return m_className; }
        }
    }
}
