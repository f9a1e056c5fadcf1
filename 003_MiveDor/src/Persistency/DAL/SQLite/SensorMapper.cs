/*
 * Writes Sensor records into one SQLite table and can drop and rebuild that table. Set turns a
 * Sensor into an INSERT statement with escaped, quoted values. RecreateTable runs DropTable and
 * then CreateTable. Every statement goes through the single SQLiteDAL that the constructor
 * creates, and CloseDatabase releases it.
 */
using System;
using System.Data.SQLite;
using System.Collections.Generic;
using SingletonLogger.Logger;
using Persistency.Model;

namespace Persistency.DAL.SQLite
{
    /// <summary>
    /// Class to retrieve information from Sqlite database.
    /// </summary>
    internal class SensorMapper : PersistenceLayerMapper
    {
        /// <summary>
        /// This text matches the Name of the Sensor model type, which is the key
        /// AbstractPersistenceLayer uses when it routes Set and Remove calls by obj.GetType().Name.
        /// </summary>
        private static string m_className = "Sensor";
        public static string className { get { return m_className; } }

        /// <summary>
        /// This is created once per mapper and shared by the insert, create and drop statements and
        /// by CloseDatabase.
        /// </summary>
        private SQLiteDAL m_sqliteDAL;
        /// <summary>
        /// The insert, create and drop statements all build their SQL around this one table name.
        /// </summary>
        private string m_tableName = "tbl_mast_sensors";

        public SensorMapper()
        {
            m_sqliteDAL = new SQLiteDAL();
        }

        public SensorMapper(string database)
        {
            // The database argument is passed straight to SQLiteDAL.
            m_sqliteDAL = new SQLiteDAL(database);
        }

        override public List<object> Get()
        {
            throw new NotImplementedException("Not Implemented");
        }

        override public List<object> Get(object entity)
        {
            throw new NotImplementedException("Not Implemented");
        }

        override public List<object> Get(object entity, object filterObj)
        {
            throw new NotImplementedException("Not Implemented");
        }

        override public List<object> Get(object entity, object filterObj1, object filterObj2)
        {
            throw new NotImplementedException("Not Implemented");
        }

        public List<object> GetFromStorage(object entity, object filterObj1, object filterObj2)
        {
            throw new NotImplementedException("Not Implemented");
        }

        #region Get by GUID

        public override object GetFromStorage(Guid guid)
        {
            throw new NotImplementedException("Not Implemented");
        }

        #endregion

        #region Map functionality

        override public void Remove(object obj, bool isRealDelete)
        {
            throw new NotImplementedException("Not Implemented");
        }

        override public void Remove(object obj, object objFilter, bool isRealDelete)
        {
            throw new NotImplementedException("Not Implemented");
        }

        #endregion

        #region Set functionality

        /// <summary>
        /// Inserts a sensor into database
        /// </summary>
        /// <param name="obj">The sensor to save</param>
        override public void Set(Object obj)
        {
            // The as cast gives null both for a null argument and for any non-Sensor object, so
            // both are rejected before any SQL is built.
            Persistency.Model.Sensor _obj = obj as Persistency.Model.Sensor;
            if (_obj == null)
            {
                Log.Instance.LogMsg("SensorMapper - Passed object is not of Sensor type", Log.Level.Verbose);
                throw new Exception("Passed object is not of Sensor type");
            }

            // This is declared outside the try so the catch can quote the statement; it stays null
            // if the failure came before the statement was built.
            string strSql = null;

            try
            {
                // sen_id is left out so AUTOINCREMENT assigns it, and the four para columns are
                // stored as null. Each value is escaped, so a name of Tank's probe becomes
                // 'Tank''s probe'. A null field becomes '' because string.Format writes null
                // arguments as empty text. The st_id value is quoted, but SQLite's integer
                // affinity stores '5' as 5.
                strSql = string.Format("INSERT INTO {0} " +
                                        "(st_id, sen_name, soft_id, hard_id, para_one, para_two, para_three, para_four) " +
                                        "values ('{1}','{2}','{3}','{4}',null,null,null,null);"
                                        , m_tableName
                                        , EscapeSql(_obj.m_typeid)
                                        , EscapeSql(_obj.m_name)
                                        , EscapeSql(_obj.m_softid)
                                        , EscapeSql(_obj.m_hardid));

                m_sqliteDAL.ExecuteNonQuery(strSql, true);

                Log.Instance.LogMsg("SensorMapper - Inserted to DB: " + _obj.ToString(), Log.Level.Verbose);
            }
            catch (Exception e)
            {
                Log.Instance.LogMsg(string.Format("SensorMapper - Exception during query {0}: {1}", strSql, e.Message), Log.Level.Verbose);
                // Callers get a plain Exception whose message carries both the SQL text and the
                // original error message.
                throw new Exception(string.Format("Exception during query {0}: {1}", strSql, e.Message));
            }
        }

        /// <summary>
        /// Escape a value for use inside a quoted SQL literal
        /// </summary>
        private static string EscapeSql(object value)
        {
            // This doubles every single quote, which is how SQL writes a quote inside a quoted
            // literal. A null value stays null instead of becoming text.
            return value == null ? null : value.ToString().Replace("'", "''");
        }

        #endregion

        /// <summary>
        /// Drop and recreate table
        /// All please is lost!
        /// </summary>
        override public void RecreateTable()
        {
            try
            {
                // A failed drop is only logged as a warning, so the table is still created.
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
                // Unlike a drop failure, a create failure is logged as an error and passed on to
                // the caller.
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
                // The para columns are the only nullable ones, which is why Set can insert null
                // into them.
                strSQL = string.Format("CREATE TABLE {0} " +
                                        "(sen_id integer PRIMARY KEY AUTOINCREMENT, " +
                                        "st_id integer NOT NULL, " +
                                        "sen_name varchar(100) NOT NULL, " +
                                        "soft_id varchar(6) NOT NULL, " +
                                        "hard_id varchar(15) NOT NULL, " +
                                        "para_one integer, " +
                                        "para_two integer, " +
                                        "para_three integer, " +
                                        "para_four integer);"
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
                // IF EXISTS keeps the drop from failing when the table has not been created yet.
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
            // AbstractPersistenceLayer.CloseDatabase reaches this for each registered mapper. It
            // closes the connection that all of this mapper's statements share.
            m_sqliteDAL.CloseDataBase();
        }
    }
}
