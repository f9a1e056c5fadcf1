using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Data.SQLite;
using Persistency;
using Persistency.Model;
using SingletonLogger.Logger;

namespace MiveDor.DAL.SQLite
{
    /// <summary>
    /// Sensor database mapper
    /// </summary>
    class SensorMapper : PersistenceLayerMapper
    {
        /// <summary>
        /// DAL object to access SQLite db
        /// </summary>
        SQLiteDAL m_sqliteDAL;

        /// <summary>
        /// tablename in databse
        /// </summary>
        private string m_tableName = "tbl_mast_sensors";

        /// <summary>
        /// Instantiate object of class SensorMapper
        /// </summary>
        public SensorMapper()
        {
            m_sqliteDAL = new SQLiteDAL();
        }

        /// <summary>
        /// Instantiate object of class SensorMapper
        /// </summary>
        public SensorMapper(string database)
        {
            m_sqliteDAL = new SQLiteDAL(database);
        }

        /// <summary>
        /// Returns an array of all the tuples from table Sensor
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
            throw new System.NotImplementedException("Not Implemented");
        }

        /// <summary>
        /// Passthrough of object only on our circular references
        /// </summary>
        /// <param name="entity">Entity object</param>
        /// <param name="filterObj">Filter object</param>
        /// <returns>List of data</returns>
        public override List<object> Get(object entity, object filterObj)
        {
            throw new System.NotImplementedException("Not Implemented");
        }

        /// <summary>
        /// Returns an array of all the objects that fulfill the given properties in the object entity.
        /// </summary>
        /// <param name="entity">Sensor entity object</param>
        /// <returns>
        /// Array of objects
        /// </returns>
        public override List<object> Get(object entity, object filterObj1, object filterObj2)
        {
            throw new System.NotImplementedException("Not Implemented");
        }


        /// <summary>
        /// Get an array of objects from storage
        /// </summary>
        /// <param name="entity">Sensor entity object</param>
        /// <param name="filterObj1">Filter object</param>
        /// <param name="filterObj2">Filter object</param>
        /// <returns>List of data</returns>
        public List<object> GetFromStorage(object entity, object filterObj1, object filterObj2)
        {
            throw new System.NotImplementedException("Not Implemented");
        }



        /// <summary>
        /// Pass through to force reload from storage medium.
        /// </summary>
        /// <param name="guid">Handling of guid in this mapper is not implemented</param>
        public override object GetFromStorage(Guid guid)
        {
            throw new System.NotImplementedException("Not Implemented");
        }

        /// <summary>
        /// Remove given obj from storage.
        /// </summary>
        public override void Remove(object obj, bool isRealDelete)
        {
            throw new System.NotImplementedException("Not Implemented");
        }


        /// <summary>
        /// Remove given obj from storage.
        /// </summary>
        public override void Remove(object obj, object objFilter, bool isRealDelete)
        {
            throw new System.NotImplementedException("Not Implemented");
        }

        /// <summary>
        /// Saves the given object.
        /// </summary>
        /// <param name="obj">obj</param>
        public override void Set(object obj)
        {
            // try type conversion
            Sensor sensor = obj as Sensor;
            if (sensor == null)
            {
                Log.Instance.LogMsg("SensorMapper - Passed object is not of Sensor type", Log.Level.Verbose);
                throw new Exception("Passed object is not of Sensor type");
            }

            string query = null;

            try
            {
                query = string.Format("INSERT INTO {0} (st_id, sen_name, soft_id, hard_id, para_one, para_two, para_three, para_four) values ('{1}','{2}','{3}','{4}',null,null,null,null);", m_tableName, EscapeSqlValue(sensor.m_typeid), EscapeSqlValue(sensor.m_name), EscapeSqlValue(sensor.m_softid), EscapeSqlValue(sensor.m_hardid));
                m_sqliteDAL.ExecuteNonQuery(query, true);
                Log.Instance.LogMsg("SensorMapper - Inserted to DB: " + sensor.ToString(), Log.Level.Verbose);

            }
            catch (Exception exc)
            {
                Log.Instance.LogMsg(string.Format("SensorMapper - Exception during query {0}: {1}", query, exc.Message), Log.Level.Verbose);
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
                query = string.Format("CREATE TABLE {0} (sen_id integer PRIMARY KEY AUTOINCREMENT, st_id integer NOT NULL, sen_name varchar(100) NOT NULL, soft_id varchar(6) NOT NULL, hard_id varchar(15) NOT NULL, para_one integer, para_two integer, para_three integer, para_four integer);",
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
