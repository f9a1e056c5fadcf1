using System;
using System.Collections.Generic;

using Persistency.Model;


namespace Persistency.DAL.SQLite
{
    /// <summary>
    /// Maps alarm headers
    /// <remarks>
    /// No guard. In storage errors will result in SQLite exceptions
    /// </remarks>
    /// </summary>
    internal class AlarmHeaderMapper: PersistenceLayerMapper
    {

        #region Constructors

        /// <summary>
        /// Trivial constructor
        /// </summary>
        public AlarmHeaderMapper()
        {
            m_sqliteDAL = new SQLiteDAL();
        }

        /// <summary>
        /// Construct specifying the database
        /// </summary>
        /// <param name="database">The database will be used in constructing the connection string</param>
        public AlarmHeaderMapper(string database)
        {         
            m_sqliteDAL = new SQLiteDAL(database);
        }

        #endregion

        #region Properties

        /// <summary>
        /// The class name of the object associated with this mapper
        /// </summary>
        public static string className
        {
            get { return m_className; }
        }

        #endregion

        #region Implementation of the abstract parent class

        /// <summary>
        /// Get all objects from underlying data store.
        /// </summary>
        /// <returns>A list of AlarmHeader objects</returns> 
        public override List<object> Get()
        {
            throw new NotImplementedException("Not Implemented");
        }

        /// <summary>
        /// Get all AlarmHeader objects from underlying data store.
        /// </summary>
        /// <param name="entity">The entity, AlarmHeader, object being passed to the filtering mechanism to build a query based on</param>
        /// <returns>A list of AlarmHeader objects</returns>
        public override List<object> Get(Object entity)
        {
            throw new NotImplementedException("Not Implemented");
        }

        /// <summary>
        /// Get filtered set of AlarmHeader objects from underlying data store.
        /// </summary>
        /// <param name="entity">The AlarmHeader entity object</param>
        /// <param name="filterObj">Object containing filter data</param>
        /// <returns>A list of AlarmHeader objects</returns> 
        public override List<object> Get(Object entity, Object filterObj)
        {
            throw new NotImplementedException("Not Implemented");
        }

        /// <summary>
        /// Get filtered set of objects from underlying data store.
        /// </summary>
        /// <param name="entity">The AlarmHeader entity object</param>
        /// <param name="filterObj1">Object containing filter data number one</param>
        /// <param name="filterObj2">Object containing filter data number two</param>
        /// <returns>A list of AlarmHeader objects</returns>
        public override List<object> Get(Object entity, Object filterObj1, Object filterObj2)
        {
            throw new NotImplementedException("Not Implemented");
        }

        /// <summary>
        /// Get the specified set of AlarmHeader objects from storage
        /// </summary>
        /// <param name="entity">The entity, AlarmHeader, object being passed to the filtering mechanism to build a query based on</param>
        /// <param name="filterObj1">The first filter object</param>
        /// <param name="filterObj2">The second filter object</param>
        /// <returns>A list of AlarmHeader objects. Empty if no objects are found</returns>
        public List<object> GetFromStorage(object entity, object filterObj1, object filterObj2)
        {
            throw new NotImplementedException("Not Implemented");
        }

        /// <summary>
        /// Get the specified AlarmHeader object from storage. The database has no GUID like in Mssql.
        /// </summary>
        /// <param name="guid">The GUID used to select the specific AlarmHeader object from storage</param>
        /// <returns>A AlarmHeader objects.</returns>
        /// <remarks>The database has no GUID</remarks>
        public override object GetFromStorage(Guid guid)
        {
            throw new NotImplementedException("Not Implemented");
        }

        /// <summary>
        /// Method for removing AlarmHeaders. 
        /// </summary>
        /// <param name="obj">The persistent object to remove</param>
        /// <param name="isRealDelete">Defines is the delete of the object is a real delete (true) to the database or just a toggling flag (false)</param>
        public override void Remove(object obj, bool isRealDelete)
        {
            throw new NotImplementedException("Not Implemented");
        }

	    /// <summary>
        /// Method for removing AlarmHeaders. Overloaded method taking an extra filter-parameter.
	    /// </summary>
	    /// <param name="obj">The transient persistent object to remove</param>
	    /// <param name="objFilter">The filter object to use</param>
	    /// <param name="isRealDelete">Defines is the delete of the object is a real delete (true) to the database or just a toggling flag (false)</param>
	    public override void Remove(Object obj, object objFilter, bool isRealDelete)
        {
            throw new NotImplementedException("Not Implemented");
	    }

        /// <summary>
        /// Sets entity
        /// </summary>
        /// <param name="obj">Instance of object implementing IPersistenceObject interface</param>
        public override void Set(Object obj)
        {
            throw new NotImplementedException("Not Implemented");
        }

        /// <summary>
        /// Recreate the database table
        /// </summary>
        public override void RecreateTable()
        {
            try
            {
                DropTable();
            }
            catch (Exception ex)
            {
                // Not a problem, table might not be present
                SingletonLogger.Logger.Log.Instance.LogMsg(ex.Message, SingletonLogger.Logger.Log.Level.Warning);
            }
            try
            {
                CreateTable();
            }
            catch (Exception ex)
            {
                // No solution to this problem. DB engine cannot create table. Report error and return.
                SingletonLogger.Logger.Log.Instance.LogMsg(ex.Message, SingletonLogger.Logger.Log.Level.Error);
                throw ex;
            }
        }
        #endregion

        #region Table management functions

        /// <summary>
        /// Create the database table for the object
        /// </summary>
        public void CreateTable()
        {
            // define statement
            String statement = null;

            try
            {
                // primary key is build in. attributes are strongly typed and as much as possible without null-values
                statement = String.Format("CREATE TABLE {0} (ah_id integer PRIMARY KEY AUTOINCREMENT, " +
                                 "ah_name varchar(50) NOT NULL, " +
                                 "trigger_on smallint NOT NULL, " +
                                 "soft_id varchar(6) NOT NULL);", this.m_tableName);

                // execute statement
                m_sqliteDAL.ExecuteNonQuery(statement, true);
            }
            catch (Exception ex)
            {
                throw new Exception(String.Format("Exception during query {0}: {1}", statement, ex.Message));
            }
        }

        /// <summary>
        /// Drops the database table for the object
        /// </summary>
        public void DropTable()
        {
            // define statement
            String statement = null;

            try
            {
                // build statement
                statement = String.Format("DROP TABLE IF EXISTS {0};", this.m_tableName);

                // execute statement
                m_sqliteDAL.ExecuteNonQuery(statement, true);
            }
            catch (Exception ex)
            {
                throw new Exception(String.Format("Exception during remove of table {0}: {1}", statement, ex.Message));
            }
        }

        /// <summary>
        /// Close the underlying database
        /// </summary>
        public override void CloseDatabase()
        {
            m_sqliteDAL.CloseDataBase();
        }
        #endregion

        #region Private members

        private static string m_className = "AlarmHeader";
        private SQLiteDAL m_sqliteDAL;
        private string m_tableName = "tbl_mast_alarmheader";

        #endregion
    }
}
