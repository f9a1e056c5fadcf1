/*
 * Maps CategoryDetail objects to and from the SQLite table tbl_mast_categorydetail through one
 * SQLiteDAL, which either constructor creates. The entity overloads of Get chain down to
 * GetFromStorage. It turns the non-null fields of a sample entity into an AND-joined WHERE clause
 * and builds one new CategoryDetail per matching row. The parameterless Get reads every row
 * instead. Both read paths raise and lower the shared PersistenceFacade CallDepth around the
 * query. Set inserts one row, RecreateTable drops the table and then creates it again, and removal
 * and GUID lookup throw NotImplementedException.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SQLite;
using System.Linq;
using Persistency.Model;



namespace MiveDor.DAL.SQLite.Version6
{
    class CategoryDetailMapper : PersistenceLayerMapper
    {
        private SQLiteDAL m_sqliteDAL;
        private string m_tableName = "tbl_mast_categorydetail";
        /// <summary>
        /// Fixed name returned by the static className property at the end of the class, readable
        /// without an instance.
        /// </summary>
        private static string m_className = "CategoryDetail";

        /// <summary>
        /// Uses SQLiteDAL's default constructor; the overload below passes its database string
        /// straight to SQLiteDAL instead.
        /// </summary>
        public CategoryDetailMapper()
        {
            m_sqliteDAL = new SQLiteDAL();
        }

        public CategoryDetailMapper(string database)
        {
            m_sqliteDAL = new SQLiteDAL(database);
        }

        /// <summary>
        /// Returns every row with no filter. CallDepth is raised before the query and lowered in
        /// finally, so the shared counter is restored whether the read succeeds or throws.
        /// </summary>
        public override List<object> Get()
        {
            List<object> CatDetailList = new List<object>();
            SQLiteDataReader dataReader = null;
            CategoryDetail CatDetailObj = null;

            PersistenceFacade.GetInstance.CallDepth++;
            string sqlQuery = string.Format("select * from {0};", m_tableName);
            try
            {
                dataReader = m_sqliteDAL.ExecuteReader(sqlQuery);

                // Each row becomes a new CategoryDetail. The integer columns go through ToString
                // and Convert.ToInt32, so a NULL in det_id, node_id, cat_intervel or intervel_type
                // reads as an empty string and throws FormatException, which the catch below
                // wraps.
                while (dataReader.Read())
                {
                    CatDetailObj = new CategoryDetail();

                    CatDetailObj.p_id = Convert.ToInt32(dataReader["det_id"].ToString());
                    CatDetailObj.p_nodeId = Convert.ToInt32(dataReader["node_id"].ToString());
                    CatDetailObj.p_interval = Convert.ToInt32(dataReader["cat_intervel"].ToString());
                    CatDetailObj.p_intervalType = Convert.ToInt32(dataReader["intervel_type"].ToString());
                    CatDetailObj.p_softId = dataReader["soft_id"].ToString();

                    CatDetailList.Add(CatDetailObj);
                }

                // Nulling the reader after Close keeps the finally block from closing it a second
                // time.
                dataReader.Close(); dataReader = null;
                // A LazynessLevel above the current CallDepth is refused: with CallDepth 1, a
                // level of 0 or 1 passes and 2 throws. This exception is itself caught below and
                // comes out wrapped.
                if (PersistenceFacade.GetInstance.CallDepth < PersistenceFacade.GetInstance.LazynessLevel)
                {
                    throw new Exception("Get CategoryDetail with lazyness level >0 is not implemented.");
                }
            }
            catch (Exception ex)
            {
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
            return CatDetailList;
        }

        /// <summary>
        /// One argument becomes a null filter. The two-argument form then adds a second null, and
        /// it rejects any non-null filter with NotImplementedException.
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
            // The same type check runs again in GetFromStorage, because that method is public and
            // can be called directly.
            CategoryDetail entObj = entity as CategoryDetail;
            if (entObj == null)
            {
                throw new Exception("Passed entity object is not of CategoryDetail type");
            }

            return GetFromStorage(entity, filterObj1, filterObj2);
        }

        /// <summary>
        /// Query by example: each filled-in field of entity adds one equality condition. For
        /// instance p_nodeId 4 and p_softId A'1, with interval fields null, give select * from
        /// tbl_mast_categorydetail where node_id='4' and soft_id='A''1' . With every field null
        /// there is no WHERE and all rows return.
        /// </summary>
        public List<object> GetFromStorage(object entity, object filterObj1, object filterObj2)
        {
            List<object> CatDetailList = new List<object>();
            IDataReader dataReader = null;
            // Records whether a condition has been written yet, so the next one starts with and
            // rather than where.
            bool bFirstCondition = false;

            CategoryDetail CatEntity = entity as CategoryDetail;
            if (CatEntity == null)
            {
                throw new Exception("Passed entity object is not of CategoryDetail type");
            }

            PersistenceFacade.GetInstance.CallDepth++;

            string sqlQuery = string.Format("select * from {0} ", m_tableName);
            if (CatEntity.p_nodeId != null)
            {
                if (bFirstCondition == false)
                {
                    sqlQuery += string.Format("where ");
                }
                else
                {
                    sqlQuery += string.Format("and ");
                }

                sqlQuery += string.Format("node_id='{0}' ", CatEntity.p_nodeId);
                bFirstCondition = true;
            }
            // An empty soft id counts as unset and adds no condition. Single quotes are doubled so
            // the value stays inside its SQL string literal.
            if (CatEntity.p_softId != null && CatEntity.p_softId != string.Empty)
            {
                if (bFirstCondition == false)
                {
                    sqlQuery += string.Format("where ");
                }
                else
                {
                    sqlQuery += string.Format("and ");
                }

                sqlQuery += string.Format("soft_id='{0}' ", CatEntity.p_softId.Replace("'", "''"));
                bFirstCondition = true;
            }
            if (CatEntity.p_interval != null)
            {
                if (bFirstCondition == false)
                {
                    sqlQuery += string.Format("where ");
                }
                else
                {
                    sqlQuery += string.Format("and ");
                }

                sqlQuery += string.Format("cat_intervel='{0}' ", CatEntity.p_interval);
                bFirstCondition = true;
            }
            if (CatEntity.p_intervalType != null)
            {
                if (bFirstCondition == false)
                {
                    sqlQuery += string.Format("where ");
                }
                else
                {
                    sqlQuery += string.Format("and ");
                }

                sqlQuery += string.Format("intervel_type='{0}' ", CatEntity.p_intervalType);
                bFirstCondition = true;
            }

            bFirstCondition = true;
            try
            {
                dataReader = this.m_sqliteDAL.ExecuteReader(sqlQuery);

                while (dataReader.Read())
                {
                    // The local is pointed at a fresh object per row, so the caller's filter
                    // entity is not modified and does not appear in the result.
                    CatEntity = new CategoryDetail();

                    CatEntity.p_id = Convert.ToInt32(dataReader["det_id"].ToString());
                    CatEntity.p_nodeId = Convert.ToInt32(dataReader["node_id"].ToString());
                    CatEntity.p_interval = Convert.ToInt32(dataReader["cat_intervel"].ToString());
                    CatEntity.p_intervalType = Convert.ToInt32(dataReader["intervel_type"].ToString());
                    CatEntity.p_softId = dataReader["soft_id"].ToString();

                    CatDetailList.Add(CatEntity);
                }
                dataReader.Close(); dataReader = null;

                if (PersistenceFacade.GetInstance.CallDepth < PersistenceFacade.GetInstance.LazynessLevel)
                {
                    throw new Exception("Get CategoryDetail with lazyness level >0 is not implemented.");
                }
            }
            catch (Exception ex)
            {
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

            return CatDetailList;
        }

        public override object GetFromStorage(Guid guid)
        {
            throw new NotImplementedException("No Get based on GUID (does not exist in SQLite).");
        }

        /// <summary>
        /// Inserts one row. det_id is left out of the column list so AUTOINCREMENT assigns it, and
        /// the new id is not written back to the object.
        /// </summary>
        public override void Set(object obj)
        {
            CategoryDetail catDetailEntity = obj as CategoryDetail;
            if (catDetailEntity == null)
            {
                throw new Exception("Passed object is not of CategoryDetail type");
            }
            string sqlQuery = null;
            try
            {
                sqlQuery = string.Format("INSERT INTO {0} (node_id, cat_intervel, intervel_type, soft_id) VALUES ", this.m_tableName);
                // Null interval and interval type are stored as 0, and a null soft id formats as
                // an empty string inside the quotes. Example: node 3, interval null, type 2, soft
                // id AB gives ( 3, 0, 2, 'AB');
                sqlQuery += string.Format("( {0}, {1}, {2}, '{3}');", catDetailEntity.p_nodeId, catDetailEntity.p_interval ?? 0, catDetailEntity.p_intervalType ?? 0, catDetailEntity.p_softId == null ? null : catDetailEntity.p_softId.Replace("'", "''"));

                this.m_sqliteDAL.ExecuteNonQuery(sqlQuery, true);
                SingletonLogger.Logger.Log.Instance.LogMsg("SQLiteCategoryDetailMapper - catDetail inserted to DB " + catDetailEntity.ToString(), SingletonLogger.Logger.Log.Level.Verbose);
            }
            catch (Exception e)
            {
                // The rethrown exception carries the SQL text and only the inner message.
                throw new Exception(string.Format("Exception during query {0}: {1}", sqlQuery, e.Message));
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
        /// A failed drop is only logged as a warning so that creation is still attempted; a failed
        /// create is logged at Error and rethrown.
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
                // node_id and soft_id are NOT NULL. Column names here must match the ones read in
                // Get and GetFromStorage exactly.
                sqlQuery = string.Format("CREATE TABLE tbl_mast_categorydetail (det_id INTEGER PRIMARY KEY AUTOINCREMENT, node_id integer NOT NULL,  cat_intervel integer,  intervel_type integer,  soft_id varchar(6) NOT NULL);", m_tableName);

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
                // IF EXISTS makes dropping an absent table succeed rather than throw.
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

        public static string className { get { return m_className; } }
    }
}
