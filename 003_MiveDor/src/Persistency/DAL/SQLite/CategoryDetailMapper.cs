/*
 * Maps rows of the SQLite table `tbl_mast_categorydetail` to `CategoryDetail` objects and back,
 * through an `SQLiteDAL` bound to a chosen database. `Get()` reads every row. The `Get(entity,
 * ...)` overloads funnel into `GetFromStorage(entity, ...)`, which builds a WHERE clause from the
 * sample's non-empty fields. `Set` inserts one row, and `RecreateTable` drops and recreates the
 * schema. Both read paths raise the facade singleton's `CallDepth` on entry and lower it in
 * `finally`, so the counter stays balanced when a read throws. Removal and lookup by GUID throw
 * `NotImplementedException`. This class never fills the base cache, so the base `Get(Guid)` always
 * reaches the throwing `GetFromStorage(Guid)`.
 */
using System;
using System.Data;
using System.Data.SQLite;
using System.Collections.Generic;
using SingletonLogger.Logger;
using Persistency.Model;

namespace Persistency.DAL.SQLite
{
    /// <summary>
    /// Class to retrieve information from Sqlite database.
    /// </summary>
    internal class CategoryDetailMapper : PersistenceLayerMapper
    {
        /// <summary>
        /// Key name exposed through the static `className` property for callers that look up
        /// mappers by string.
        /// </summary>
        private static string m_className = "CategoryDetail";
        public static string className { get { return m_className; } }

        private SQLiteDAL m_sqliteDAL;
        private string m_tableName = "tbl_mast_categorydetail";

        /// <summary>
        /// Standard constructor
        /// </summary>
        public CategoryDetailMapper()
        {
            // Uses whichever database the parameterless `SQLiteDAL` constructor selects.
            m_sqliteDAL = new SQLiteDAL();
        }

        /// <summary>
        /// Constructor with DB name
        /// </summary>
        /// <param name="database"></param>
        public CategoryDetailMapper(string database)
        {
            // Binds this mapper to the given database file; for example, the empty layer passes
            // its `static.db.upload` path here.
            m_sqliteDAL = new SQLiteDAL(database);
        }

        #region Get functionality

        /// <summary>
        /// Reads the whole table with no filter. Each row becomes a new `CategoryDetail`, and the
        /// list follows the reader's row order.
        /// </summary>
        override public List<object> Get()
        {
            List<object> listCategoryDetail = new List<object>();

            SQLiteDataReader dataReader = null;

            CategoryDetail categoryDetail = null;

            // Reading `GetInstance` here constructs the facade on first use. That constructor sets
            // the thread culture to en-US, which affects how the float parsing below reads decimal
            // separators.
            PersistenceFacade.GetInstance.CallDepth++;

            string strSql = string.Format("select * from {0};", m_tableName);
            try
            {
                dataReader = m_sqliteDAL.ExecuteReader(strSql);

                while (dataReader.Read())
                {
                    categoryDetail = new CategoryDetail();

                    // A NULL column reads as an empty string, which makes `Convert.ToInt32` throw
                    // `FormatException`. On this path `det_id`, `node_id`, `cat_intervel` and
                    // `intervel_type` must therefore hold integers, or the whole read fails
                    // through the catch below.
                    categoryDetail.p_id = Convert.ToInt32(dataReader["det_id"].ToString());
                    categoryDetail.p_nodeId = Convert.ToInt32(dataReader["node_id"].ToString());
                    categoryDetail.p_interval = Convert.ToInt32(dataReader["cat_intervel"].ToString());
                    categoryDetail.p_intervalType = Convert.ToInt32(dataReader["intervel_type"].ToString());
                    categoryDetail.p_softId = dataReader["soft_id"].ToString();

                    // The optional columns are read only when `HasColumn` finds the checked column
                    // and the text parses. Otherwise the property keeps the value the new
                    // `CategoryDetail` starts with, so NULLs and tables without these columns
                    // still load.
                    float tmp_emi;
                    if (SQLiteDALHelper.HasColumn(dataReader,"samplerate") && float.TryParse(dataReader["emissivity"].ToString(), out tmp_emi))
                    { 
                        categoryDetail.p_emissivity = tmp_emi; 
                    }

                    int tmp_filter;
                    if (SQLiteDALHelper.HasColumn(dataReader, "samplerate") && int.TryParse(dataReader["filter"].ToString(), out tmp_filter))
                    {
                        categoryDetail.p_filter = tmp_filter;
                    }

                    int tmp_mixer;
                    if (SQLiteDALHelper.HasColumn(dataReader, "samplerate") && int.TryParse(dataReader["mixer"].ToString(), out tmp_mixer))
                    {
                        categoryDetail.p_mixer = tmp_mixer;
                    }

                    int tmp_recordtime;
                    if (SQLiteDALHelper.HasColumn(dataReader, "samplerate") && int.TryParse(dataReader["recordtime"].ToString(), out tmp_recordtime))
                    {
                        categoryDetail.p_recordtime = tmp_recordtime;
                    }

                    int tmp_samplerate;
                    if (SQLiteDALHelper.HasColumn(dataReader, "samplerate") && int.TryParse(dataReader["samplerate"].ToString(), out tmp_samplerate))
                    {
                        categoryDetail.p_samplerate = tmp_samplerate;
                    }

                    listCategoryDetail.Add(categoryDetail);
                }
                // Closes the reader on success; the `finally` block closes it again on error
                // paths, where this line is never reached.
                dataReader.Close();


                // `CallDepth` has already been raised by one. With `LazynessLevel` 0 or 1 at top
                // level (depth 1) the check passes; with level 2 it throws, and the catch below
                // wraps that exception.
                if (PersistenceFacade.GetInstance.CallDepth < PersistenceFacade.GetInstance.LazynessLevel)
                {
                    throw new Exception("Get CategoryDetail with lazyness level >0 is not implemented.");
                }
            }
            catch (Exception e)
            {
                // The log text and the rethrown message say `GetFromStorage` here as well, so logs
                // read the same for both read paths. The new exception carries the original only
                // as text.
                Log.Instance.LogMsg("Error during execution of GetFromStorage: " + e, Log.Level.Error);
                throw new Exception("Error during execution of GetFromStorage: " + e);
            }
            finally
            {
                if (dataReader != null) dataReader.Close();
                PersistenceFacade.GetInstance.CallDepth--;
            }

            return listCategoryDetail;
        }

        /// <summary>
        /// Forwards to the one-filter overload with a null filter, which continues to the
        /// two-filter overload.
        /// </summary>
        override public List<object> Get(object entity)
        {
            return Get(entity, null);
        }

        /// <summary>
        /// Only a null filter is accepted; any other value throws `NotImplementedException` before
        /// the database is touched.
        /// </summary>
        override public List<object> Get(object entity, object filterObj)
        {
            if (filterObj == null)
                return Get(entity, null, null);

            throw new NotImplementedException("Filter objects not implemented.");
        }

        /// <summary>
        /// Rejects anything that is not a `CategoryDetail`. The filter objects are passed on, but
        /// `GetFromStorage` does not use them in the query.
        /// </summary>
        override public List<object> Get(object entity, object filterObj1, object filterObj2)
        {
            Persistency.Model.CategoryDetail _entity = entity as Persistency.Model.CategoryDetail;
            if (_entity == null)
                throw new Exception("Passed entity object is not of CategoryDetail type");

            return GetFromStorage(entity, filterObj1, filterObj2);
        }

        /// <summary>
        /// Interface method to retrieve a single CategoryDetail
        /// </summary>
        /// <param name="entity">CategoryDetail to serve as template for query</param>
        /// <returns>CategoryDetaily</returns>
        public List<object> GetFromStorage(object entity, object filterObj1, object filterObj2)
        {
            List<object> listCategoryDetail = new List<object>();

            IDataReader dataReader = null;

            // Tracks whether a condition has been appended, so the first condition gets "where "
            // and each later one gets "and ". For example, `p_nodeId` 5 and `p_softId` "AB" give
            // `select * from tbl_mast_categorydetail where node_id='5' and soft_id='AB' `.
            bool where = false;

            Persistency.Model.CategoryDetail categoryDetail = entity as Persistency.Model.CategoryDetail;
            if (categoryDetail == null)
                throw new Exception("Passed entity object is not of CategoryDetail type");

            PersistenceFacade.GetInstance.CallDepth++;

            string strSql = string.Format("select * from {0} ", m_tableName);

            // Integer values are written as quoted text. In SQLite, comparing a text value with an
            // INTEGER-affinity column converts the text to a number, so '5' matches 5.
            if (categoryDetail.p_nodeId != null)
            {
                if (!where)
                {
                    strSql += string.Format("where ");
                }
                else
                {
                    strSql += string.Format("and ");
                }
                strSql += string.Format("node_id='{0}' ", categoryDetail.p_nodeId);
                where = true;
            }

            // An empty `p_softId` counts as unset and adds no condition. A sample with all four
            // fields unset produces no WHERE clause, so every row is returned as in `Get()`.
            if (categoryDetail.p_softId != null && categoryDetail.p_softId != string.Empty)
            {
                if (!where)
                {
                    strSql += string.Format("where ");
                }
                else
                {
                    strSql += string.Format("and ");
                }
                // Escaped because `soft_id` is the only free-text value placed inside quotes.
                strSql += string.Format("soft_id='{0}' ", EscapeSql(categoryDetail.p_softId));
                where = true;
            }

            if (categoryDetail.p_interval != null)
            {
                if (!where)
                {
                    strSql += string.Format("where ");
                }
                else
                {
                    strSql += string.Format("and ");
                }
                strSql += string.Format("cat_intervel='{0}' ", categoryDetail.p_interval);
                where = true;
            }

            if (categoryDetail.p_intervalType != null)
            {
                if (!where)
                {
                    strSql += string.Format("where ");
                }
                else
                {
                    strSql += string.Format("and ");
                }
                strSql += string.Format("intervel_type='{0}' ", categoryDetail.p_intervalType);
                where = true;
            }

            where = true;

            int tmpInt;
            float tmpFloat;

            try
            {
                dataReader = m_sqliteDAL.ExecuteReader(strSql);

                while (dataReader.Read())
                {
                    // Reassigns the variable to a fresh object for each row, so the caller's
                    // sample entity is never modified.
                    categoryDetail = new CategoryDetail();

                    categoryDetail.p_id = Convert.ToInt32(dataReader["det_id"].ToString());
                    categoryDetail.p_nodeId = Convert.ToInt32(dataReader["node_id"].ToString());
                    // Unlike `Get()`, this path uses `TryParse`, so a NULL `cat_intervel` or
                    // `intervel_type` leaves the property unset instead of failing the read.
                    if (int.TryParse(dataReader["cat_intervel"].ToString(), out tmpInt))
                    {
                        categoryDetail.p_interval = tmpInt;
                    }
                    if (int.TryParse(dataReader["intervel_type"].ToString(), out tmpInt))
                    {
                        categoryDetail.p_intervalType = tmpInt;
                    }
                    categoryDetail.p_softId = dataReader["soft_id"].ToString();

                    // Each optional column checks its own presence with `HasColumn` before
                    // parsing, so tables without these columns still load.
                    if (SQLiteDALHelper.HasColumn(dataReader, "emissivity") && float.TryParse(dataReader["emissivity"].ToString(), out tmpFloat))
                    {
                        categoryDetail.p_emissivity = tmpFloat; 
                    }

                    if (SQLiteDALHelper.HasColumn(dataReader, "filter") && int.TryParse(dataReader["filter"].ToString(), out tmpInt))
                    {
                        categoryDetail.p_filter = tmpInt;
                    }

                    if (SQLiteDALHelper.HasColumn(dataReader, "mixer") && int.TryParse(dataReader["mixer"].ToString(), out tmpInt))
                    {
                        categoryDetail.p_mixer = tmpInt;
                    }

                    if (SQLiteDALHelper.HasColumn(dataReader, "recordtime") && int.TryParse(dataReader["recordtime"].ToString(), out tmpInt))
                    {
                        categoryDetail.p_recordtime = tmpInt;
                    }

                    if (SQLiteDALHelper.HasColumn(dataReader, "samplerate") && int.TryParse(dataReader["samplerate"].ToString(), out tmpInt))
                    {
                        categoryDetail.p_samplerate = tmpInt;
                    }

                    listCategoryDetail.Add(categoryDetail);
                }
                dataReader.Close();


                // The same laziness check as in `Get()`: it throws whenever the raised `CallDepth`
                // is below `LazynessLevel`.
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
                if (dataReader != null) dataReader.Close();
                PersistenceFacade.GetInstance.CallDepth--;
            }

            return listCategoryDetail;
        }

        #region Get by GUID

        /// <summary>
        /// Reached from the base `Get(Guid)` on every cache miss, and this mapper never fills the
        /// cache, so lookup by GUID always throws here.
        /// </summary>
        public override object GetFromStorage(Guid guid)
        {
            throw new NotImplementedException("No Get based on GUID (does not exist in SQLite).");
        }

        #endregion

        #endregion

        #region Set functionality

        /// <summary>
        /// Inserts a category detail into database
        /// </summary>
        /// <param name="obj">The category detail to save</param>
        override public void Set(Object obj)
        {
            // `as` yields null for any other type, which is turned into an exception before any
            // SQL is built.
            Persistency.Model.CategoryDetail _obj = obj as Persistency.Model.CategoryDetail;
            if (_obj == null)
                throw new Exception("Passed object is not of CategoryDetail type");

            string strSql = null;

            try
            {
                // `det_id` is left out so the AUTOINCREMENT primary key assigns it.
                strSql = string.Format("INSERT INTO {0} (node_id, cat_intervel, intervel_type, soft_id, emissivity, filter, mixer, recordtime, samplerate) VALUES ", m_tableName);
                // A null interval or interval type is stored as 0. `node_id` is written unquoted.
                // The optional values are quoted, and `string.Format` renders a null value as an
                // empty string, so a null `p_emissivity` is stored as ''. Float text depends on
                // the thread culture, which the facade constructor sets to en-US.
                strSql += string.Format("( {0}, {1}, {2}, '{3}', '{4}', '{5}', '{6}', '{7}', '{8}');", _obj.p_nodeId, _obj.p_interval ?? 0, _obj.p_intervalType ?? 0, EscapeSql(_obj.p_softId),
                    _obj.p_emissivity, _obj.p_filter, _obj.p_mixer, _obj.p_recordtime, _obj.p_samplerate);

                m_sqliteDAL.ExecuteNonQuery(strSql, true);

                Log.Instance.LogMsg("SQLiteCategoryDetailMapper - catDetail inserted to DB " + _obj.ToString(), Log.Level.Verbose);
            }
            catch (Exception e)
            {
                // The new message includes the SQL text, so a failed insert shows the exact
                // statement.
                throw new Exception(string.Format("Exception during query {0}: {1}", strSql, e.Message));
            }
        }

        /// <summary>
        /// Escape a value for use inside a quoted SQL literal
        /// </summary>
        private static string EscapeSql(object value)
        {
            // Doubles each single quote, so a'b becomes a''b inside a quoted literal. A null value
            // stays null, which `string.Format` then writes as '', so a null soft id still
            // satisfies NOT NULL as an empty string.
            return value == null ? null : value.ToString().Replace("'", "''");
        }

        #endregion

        #region Remove functionality

        /// <summary>
        /// Both remove overloads throw, so removal through the facade fails for this type.
        /// </summary>
        override public void Remove(object obj, bool isRealDelete)
        {
            throw new NotImplementedException("No remove implemented for SQLite.");
        }

        override public void Remove(object obj, object objFilter, bool isRealDelete)
        {
            throw new NotImplementedException("No remove implemented for SQLite.");
        }

        #endregion

        /// <summary>
        /// Drop and recreate table
        /// All please is lost!
        /// </summary>
        override public void RecreateTable()
        {
            // A failed drop is only logged as a warning, and creation is still tried; a failed
            // create is logged as an error and rethrown.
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
        /// Establish new defined table
        /// </summary>
        public void CreateTable()
        {
            string strSQL = null;

            try
            {
                // There is no IF NOT EXISTS, so this fails when the table already exists;
                // `RecreateTable` therefore drops the table first. SQLite does not enforce the
                // `varchar(6)` length.
                strSQL = string.Format("CREATE TABLE {0} " +
                                        "(det_id INTEGER PRIMARY KEY AUTOINCREMENT, node_id integer NOT NULL, " +
                                         " cat_intervel integer, " +
                                         " intervel_type integer, " +
                                         " soft_id varchar(6) NOT NULL, " +
                                         "emissivity float, " +
                                         "filter integer, " +
                                         "mixer integer, " +
                                         "recordtime integer, " +
                                         "samplerate integer);"
                    , m_tableName
                    );

                m_sqliteDAL.ExecuteNonQuery(strSQL, true);
            }
            catch (Exception e)
            {
                throw new Exception(string.Format("Exception during query {0}: {1}", strSQL, e.Message));
            }
        }

        /// <summary>
        /// Drop existing table
        /// </summary>
        public void DropTable()
        {
            string strSql = null;

            try
            {
                // IF EXISTS lets the drop succeed on a database that does not have the table yet.
                strSql = string.Format("DROP TABLE IF EXISTS {0};", m_tableName);

                m_sqliteDAL.ExecuteNonQuery(strSql, true);
            }
            catch (Exception e)
            {
                throw new Exception(string.Format("Exception during remove of table {0}: {1}", strSql, e.Message));
            }
        }

        override public void CloseDatabase()
        {
            // Releases the connection held by this mapper's `SQLiteDAL`; the layer's
            // `CloseDatabase` calls this for each mapper in turn.
            m_sqliteDAL.CloseDataBase();
        }
    }
}
