using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Data;
using System.Data.SQLite;
using Persistency;
using Persistency.Model;
using SingletonLogger.Logger;

namespace MiveDor.DAL.SQLite
{
    /// <summary>
    /// SensorGroup database mapper
    /// </summary>
    class SensorTypeMapper : PersistenceLayerMapper
    {
        /// <summary>
        /// DAL object to access SQLite db
        /// </summary>
        SQLiteDAL m_sqliteDAL;

        /// <summary>
        /// tablename in databse
        /// </summary>
        private string m_tableName = "tbl_mast_sensortypes";

        /// <summary>
        /// Instantiate object of class SensorTypeMapper
        /// </summary>
        public SensorTypeMapper()
        {
            m_sqliteDAL = new SQLiteDAL();
        }

        /// <summary>
        /// Instantiate object of class SensorTypeMapper
        /// </summary>
        public SensorTypeMapper(string database)
        {
            m_sqliteDAL = new SQLiteDAL(database);
        }

        /// <summary>
        /// Returns an array of all the tuples from table SensorGroup
        /// </summary>
        /// <returns>Result array</returns>
        public override List<object> Get()
        {
            throw new System.NotImplementedException("Not Implemented");
        }

        /// <summary>
        /// pass through
        /// </summary>
        /// <param name="entity">Entity object</param>
        /// <returns>List of data</returns>
        public override List<object> Get(object entity)
        {
            return this.Get(entity, null);
        }

        /// <summary>
        /// Passthrough of object only on our circular references
        /// </summary>
        /// <param name="entity">Entity object</param>
        /// <param name="filterObj">Filter object</param>
        /// <returns>List of data</returns>
        public override List<object> Get(object entity, object filterObj)
        {
            if (filterObj == null)
            {
                return this.Get(entity, null, null);
            }

            throw new NotImplementedException("Filter objects not implemented.");
        }

        /// <summary>
        /// Returns an array of all the objects that fulfill the given properties in the object entity.
        /// </summary>
        /// <param name="entity">SensorGroup entity object</param>
        /// <returns>
        /// Array of objects
        /// </returns>
        public override List<object> Get(object entity, object filterObj1, object filterObj2)
        {
            if (!(entity is SensorGroup))
            {
                throw new Exception("Passed entity object is not of SensorGroup type");
            }

            return this.GetFromStorage(entity, filterObj1, filterObj2);
        }


        /// <summary>
        /// Get an array of objects from storage
        /// </summary>
        /// <param name="entity">SensorGroup entity object</param>
        /// <param name="filterObj1">Filter object</param>
        /// <param name="filterObj2">Filter object</param>
        /// <returns>List of data</returns>
        public List<object> GetFromStorage(object entity, object filterObj1, object filterObj2)
        {
            List<object> retArray = new List<object>();

            IDataReader reader = null;
            bool isFirstArg = false;
            PersistenceFacade.GetInstance.CallDepth++;

            SensorGroup sg = entity as SensorGroup;

            if (sg == null)
            {
                PersistenceFacade.GetInstance.CallDepth--;
                throw new Exception("Passed entity object is not of SensorGroup type");
            }

            string query = string.Format("select * from {0} ",
                m_tableName);

            // Check object requirements
            if (sg.p_id != null)
            {
                if (isFirstArg == false)
                {
                    query += string.Format("where ");
                }
                else
                {
                    query += string.Format("and ");
                }

                query += string.Format("st_id='{0}' ", sg.p_id);
                isFirstArg = true;
            }

            if (sg.p_name != null)
            {
                if (isFirstArg == false)
                {
                    query += string.Format("where ");
                }
                else
                {
                    query += string.Format("and ");
                }

                query += string.Format("st_name='{0}' ", EscapeSqlValue(sg.p_name));
                isFirstArg = true;
            }
            if (sg.p_unit != null)
            {
                if (isFirstArg == false)
                {
                    query += string.Format("where ");
                }
                else
                {
                    query += string.Format("and ");
                }

                query += string.Format("st_unit='{0}' ", EscapeSqlValue(sg.p_unit));
                isFirstArg = true;
            }
            if (sg.p_key != null)
            {
                if (isFirstArg == false)
                {
                    query += string.Format("where ");
                }
                else
                {
                    query += string.Format("and ");
                }

                query += string.Format("st_key='{0}' ", sg.p_key);
                isFirstArg = true;
            }

            try
            {
                reader = m_sqliteDAL.ExecuteReader(query);

                while (reader.Read())
                {
                    sg = new SensorGroup();
                    sg.p_id = Convert.ToInt32(reader["st_id"].ToString());
                    sg.p_name = reader["st_name"].ToString();
                    sg.p_unit = reader["st_unit"].ToString();
                    sg.p_key = Convert.ToInt32(reader["st_key"].ToString());

                    retArray.Add(sg);
                }

                reader.Close();

                if (PersistenceFacade.GetInstance.CallDepth < PersistenceFacade.GetInstance.LazynessLevel)
                {
                    throw new Exception("Get SensorGroup with lazyness level >0 is not implemented.");
                }

                return retArray;
            }
            catch (Exception exc)
            {
                Log.Instance.LogMsg("Error during execution of GetFromStorage: " + exc, Log.Level.Error);
                throw new Exception("Error during execution of GetFromStorage: " + exc);
            }
            finally
            {
                if (reader != null) reader.Close();
                PersistenceFacade.GetInstance.CallDepth--;
            }
        }



        /// <summary>
        /// Pass through to force reload from storage medium.
        /// </summary>
        /// <param name="guid">Handling of guid in this mapper is not implemented</param>
        public override object GetFromStorage(Guid guid)
        {
            throw new NotImplementedException("Not Implemented");
        }

        /// <summary>
        /// Remove given obj from storage.
        /// </summary>
        public override void Remove(object obj, bool isRealDelete)
        {
            throw new NotImplementedException("Not Implemented");
        }


        /// <summary>
        /// Remove given obj from storage.
        /// </summary>
        public override void Remove(object obj, object objFilter, bool isRealDelete)
        {
            throw new NotImplementedException("Not Implemented");
        }

        /// <summary>
        /// Saves the given object.
        /// </summary>
        /// <param name="obj">obj</param>
        public override void Set(object obj)
        {
            // try type conversion
            SensorGroup sg = obj as SensorGroup;
            if (sg == null)
            {
                Log.Instance.LogMsg("SensorTypeMapper - Passed object is not of SensorGroup type", Log.Level.Verbose);
                throw new Exception("Passed object is not of SensorGroup type");
            }

            string query = null;

            try
            {
                query = string.Format("INSERT INTO {0} (st_name, st_unit, st_key) values('{1}','{2}',{3});", m_tableName, EscapeSqlValue(sg.p_name), EscapeSqlValue(sg.p_unit), sg.p_key);
                m_sqliteDAL.ExecuteNonQuery(query, true);
                Log.Instance.LogMsg("SensorTypeMapper - Inserted to DB: " + sg.ToString(), Log.Level.Verbose);

            }
            catch (Exception exc)
            {
                Log.Instance.LogMsg(string.Format("SensorTypeMapper - Exception during query {0}: {1}", query, exc.Message), Log.Level.Verbose);
                throw new Exception(string.Format("Exception during query {0}: {1}", query, exc.Message));
            }
        }
        /// <summary>
        /// Drops the table if present and creates it again.
        /// </summary>
        public override void RecreateTable()
        {
            try
            {
                DropTable();
            }
            catch (Exception exc)
            {
                Log.Instance.LogMsg(exc.Message, Log.Level.Warning);
            }

            try
            {
                CreateTable();
            }
            catch (Exception exc)
            {
                Log.Instance.LogMsg(exc.Message, Log.Level.Error);
                throw exc;
            }
        }

        /// <summary>
        /// Create table
        /// </summary>
        public void CreateTable()
        {
            string query = null;

            try
            {
                query = string.Format("CREATE TABLE {0}(st_id integer PRIMARY KEY AUTOINCREMENT,  st_name varchar(50) NOT NULL,st_unit varchar(10) NOT NULL,st_key smallint NOT NULL);",
                m_tableName);

                m_sqliteDAL.ExecuteNonQuery(query, true);

            }
            catch (Exception exc)
            {
                throw new Exception(string.Format("Exception during query {0}: {1}", query, exc.Message));
            }
        }

        /// <summary>
        /// Drop table
        /// </summary>
        public void DropTable()
        {
            string query = null;

            try
            {
                query = string.Format("DROP TABLE IF EXISTS {0};",
                m_tableName);

                m_sqliteDAL.ExecuteNonQuery(query, true);

            }
            catch (Exception exc)
            {
                throw new Exception(string.Format("Exception during remove of table {0}: {1}", query, exc.Message));
            }
        }

        public override void CloseDatabase()
        {
            m_sqliteDAL.CloseDataBase();
        }

        /// <summary>
        /// Doubles single quotes so the value can be placed inside a quoted SQL literal.
        /// </summary>
        private static string EscapeSqlValue(object value)
        {
            return Convert.ToString(value).Replace("'", "''");
        }

        private static string m_className = "Sensor";

        /// <summary>
        /// Returns the class name (static/immutable).
        /// </summary>
        /// <value>
        /// Class name
        /// </value>
        public static string className
        {
            get { return m_className; }
        }
    }
}
