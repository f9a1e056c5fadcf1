using System;
using System.Data;
using System.Collections.Generic;

using Persistency.Model;


namespace MiveDor.DAL.SQLite
{
    /// <summary>
    /// Maps device information
    /// <remarks>
    /// No guard. In storage errors will result in SQLite exceptions
    /// </remarks>
    /// </summary>
    internal class DeviceInformationMapper: PersistenceLayerMapper
    {
        /// <summary>
        /// CloseDatabase acts on this instance only; each constructor creates its own SQLiteDAL.
        /// </summary>
        private SQLiteDAL m_sqliteDAL;
        /// <summary>
        /// The name is formatted straight into every statement in this class, so it must stay a
        /// plain identifier.
        /// </summary>
        private string m_tableName = "tbl_device_information";

        /// <summary>
        /// Trivial constructor
        /// </summary>
        public DeviceInformationMapper()
        {
            m_sqliteDAL = new SQLiteDAL();
        }

        /// <summary>
        /// Construct specifying the database
        /// </summary>
        /// <param name="database">The database will be used in constructing the connection string</param>
        public DeviceInformationMapper(string database)
        {
            m_sqliteDAL = new SQLiteDAL(database);
        }

        #region Properties

        /// <summary>
        /// The class name of the object associated with this mapper
        /// </summary>
        public static string className
        {
            // This is static so callers can pass the mapper key without creating an instance.
            get { return m_className; }
        }

        #endregion

        #region Implementation of the abstract parent class

        /// <summary>
        /// Get all objects from underlying data store.
        /// </summary>
        /// <returns>A list of DeviceInformation objects</returns> 
        public override List<object> Get()
        {
            List<object> deviceInformationList = new List<object>();
            IDataReader reader = null;

            DeviceInformation deviceinfo = null;

            // CallDepth is raised before the query and lowered in the finally block, so it stays
            // balanced even when reading throws.
            PersistenceFacade.GetInstance.CallDepth = PersistenceFacade.GetInstance.CallDepth + 1;

            // Build the query
            String queryString = String.Format("select * from {0};", this.m_tableName);

            try
            {
                // Get a reader
                reader = m_sqliteDAL.ExecuteReader(queryString);

                // Loop through resultset
                while (reader.Read())
                {
                    // Initialize new DeviceInformation
                    deviceinfo = new DeviceInformation();

                    // Set primary key
                    deviceinfo.p_Id = Convert.ToInt32(reader["dev_id"].ToString());

                    // Set attributes
                    deviceinfo.p_FirmwareVersion = Convert.ToInt32(reader["dev_firmware"].ToString());
                    // Each value is converted from its text form. A NULL column gives an empty
                    // string, and Convert.ToInt32 throws FormatException, which the catch below
                    // rewraps.
                    deviceinfo.p_FpgaVersion = Convert.ToInt32(reader["dev_fpga"].ToString());
                    deviceinfo.p_KernelVersion = Convert.ToInt32(reader["dev_kernel"].ToString());
                    deviceinfo.p_EquipmentSerial = Convert.ToInt32(reader["dev_eqNr"].ToString());
                    deviceinfo.p_PcbSerial = Convert.ToInt32(reader["dev_pcbNr"].ToString());
                    deviceinfo.p_PcbId = Convert.ToInt32(reader["pcbId"].ToString());

                    // Date and times
                    if (reader["dev_calibDate"] != null && reader["dev_calibDate"] != DBNull.Value)
                    {
                        // The date is set only when the column holds a value; otherwise
                        // p_CalibDate keeps its default.
                        deviceinfo.p_CalibDate = Convert.ToDateTime(reader["dev_calibDate"].ToString());
                    }
                    
                    if (reader["dev_creationDate"] != null && reader["dev_creationDate"] != DBNull.Value)
                    {
                        deviceinfo.p_CreationDate = Convert.ToDateTime(reader["dev_creationDate"].ToString());
                    }

                    // Add device information to list
                    deviceInformationList.Add(deviceinfo);
                }

                // Close reader
                reader.Close();

                // This check runs only after every row has been read, with CallDepth already
                // raised. For example, CallDepth 1 with LazynessLevel 2 gives 1 < 2, so the call
                // throws and the catch rewraps it.
                if (PersistenceFacade.GetInstance.CallDepth < PersistenceFacade.GetInstance.LazynessLevel)
                {
                    throw new Exception("Get DeviceInformation with lazyness level >0 is not implemented.");
                }

            }
            catch (Exception ex)
            {
                // Every failure, including the lazyness check above, is logged at Error level and
                // rethrown as a plain Exception. The inner exception's full text is kept in the
                // message, but its type is not.
                SingletonLogger.Logger.Log.Instance.LogMsg("Error during execution of GetFromStorage: " + ex, SingletonLogger.Logger.Log.Level.Error);
                throw new Exception("Error during execution of GetFromStorage: " + ex);
            }
            finally
            {
                // This runs after an early throw too, so the reader may or may not already be
                // closed by the try block.
                if (reader != null)
                {
                    reader.Close();
                }
                PersistenceFacade.GetInstance.CallDepth = PersistenceFacade.GetInstance.CallDepth - 1;
            }

            return deviceInformationList;
        }

        /// <summary>
        /// Get all DeviceInformation objects from underlying data store.
        /// </summary>
        /// <param name="entity">The entity, DeviceInformation, object being passed to the filtering mechanism to build a query based on</param>
        /// <returns>A list of DeviceInformation objects</returns> 
        public override List<object> Get(Object entity)
        {
            // Same as Get(entity, null): no filter.
            return Get(entity, null);
        }

        /// <summary>
        /// Get filtered set of DeviceInformation objects from underlying data store.
        /// </summary>
        /// <param name="entity">The DeviceInformation entity object</param>
        /// <param name="filterObj">Object containing filter data</param>
        /// <returns>A list of DeviceInformation objects</returns> 
        public override List<object> Get(Object entity, Object filterObj)
        {
            // Only a null filter is accepted; any other value throws NotImplementedException.
            if (filterObj == null)
            {
                return Get(entity, null, null);
            }
            else
            {
                throw new NotImplementedException("Filter objects not implemented.");
            }
        }

        /// <summary>
        /// Get filtered set of DeviceInformation objects from underlying data store.
        /// </summary>
        /// <param name="entity">The DeviceInformation entity object</param>
        /// <param name="filterObj1">Object containing filter data number one</param>
        /// <param name="filterObj2">Object containing filter data number two</param>
        /// <returns>A list of DeviceInformation objects</returns> 
        public override List<object> Get(Object entity, Object filterObj1, Object filterObj2)
        {
            // A null entity, or one of another type, throws before any query or CallDepth change.
            DeviceInformation deviceInfo = entity as DeviceInformation;
            if (deviceInfo == null)
            {
                throw new Exception("Passed entity object is not of DeviceInformation type");
            }
            else
            {
                return GetFromStorage(entity, filterObj1, filterObj2);
            }
        }

        /// <summary>
        /// Get the specified set of DeviceInformation objects from storage
        /// </summary>
        /// <param name="entity">The entity, DeviceInformation, object being passed to the filtering mechanism to build a query based on</param>
        /// <param name="filterObj1">The first filter object</param>
        /// <param name="filterObj2">The second filter object</param>
        /// <returns>A list of DeviceInformation objects. Empty if no objects are found</returns>
        public List<object> GetFromStorage(object entity, object filterObj1, object filterObj2)
        {
            // initialize list
            List<object> deviceInformationList = new List<object>();

            // initialize reader
            IDataReader reader = null;
            bool filterExists = false;

            DeviceInformation deviceInfo = entity as DeviceInformation;
            if (deviceInfo == null)
            {
                throw new Exception("Passed entity object is not of DeviceInformation type");
            }

            PersistenceFacade.GetInstance.CallDepth = PersistenceFacade.GetInstance.CallDepth + 1;

            #region Query creation

            // build the query
            string queryString = string.Format("select * from {0} ", this.m_tableName);

            // Device Id
            if (deviceInfo.p_Id != null)
            {
                // p_Id is the only field that can filter, so a null p_Id returns every row of the
                // table.
                if (filterExists == false)
                {
                    queryString += string.Format("where ");
                }
                else
                {
                    queryString += string.Format("and ");
                }

                // p_Id is written as a quoted literal. Because dev_id has INTEGER affinity, SQLite
                // compares it numerically, so '5' matches key 5.
                queryString += string.Format("dev_id='{0}' ", deviceInfo.p_Id);
                filterExists = true;
            }
            #endregion

            filterExists = true;

            try
            {
                // get reader
                reader = m_sqliteDAL.ExecuteReader(queryString);

                // loop through resultset
                while (reader.Read())
                {
                    // initialize new device info
                    deviceInfo = new DeviceInformation();

                    // Set primary key
                    deviceInfo.p_Id = Convert.ToInt32(reader["dev_id"].ToString());

                    // Attributes
                    deviceInfo.p_FirmwareVersion   = Convert.ToInt32(reader["dev_firmware"].ToString());
                    // The column mapping must match Get() and CreateTable(); a column renamed in
                    // one place breaks this indexer.
                    deviceInfo.p_FpgaVersion       = Convert.ToInt32(reader["dev_fpga"].ToString());
                    deviceInfo.p_KernelVersion     = Convert.ToInt32(reader["dev_kernel"].ToString());
                    deviceInfo.p_EquipmentSerial   = Convert.ToInt32(reader["dev_eqNr"].ToString());
                    deviceInfo.p_PcbSerial         = Convert.ToInt32(reader["dev_pcbNr"].ToString());
                    deviceInfo.p_PcbId             = Convert.ToInt32(reader["pcbId"].ToString());

                    // Date and times
                    if (reader["dev_calibDate"] != null && reader["dev_calibDate"] != DBNull.Value)
                    {
                        // As in Get(), a NULL date leaves the default value in place.
                        deviceInfo.p_CalibDate = Convert.ToDateTime(reader["dev_calibDate"].ToString());
                    }
                    
                    if (reader["dev_creationDate"] != null && reader["dev_creationDate"] != DBNull.Value)
                    {
                        deviceInfo.p_CreationDate = Convert.ToDateTime(reader["dev_creationDate"].ToString());
                    }

                    // Add device information to list
                    deviceInformationList.Add(deviceInfo);
                }

                // close reader
                reader.Close();

                // Same lazyness rule as in Get(): when CallDepth is still below LazynessLevel
                // after the increment, the call throws.
                if (PersistenceFacade.GetInstance.CallDepth < PersistenceFacade.GetInstance.LazynessLevel)
                {
                    throw new Exception("Get DeviceInformation with lazyness level >0 is not implemented.");
                }

            }
            catch (Exception ex)
            {
                SingletonLogger.Logger.Log.Instance.LogMsg("Error during execution of GetFromStorage: " + ex, SingletonLogger.Logger.Log.Level.Error);
                throw new Exception("Error during execution of GetFromStorage: " + ex);
            }
            finally
            {
                if (reader != null)
                {
                    reader.Close();
                }
                PersistenceFacade.GetInstance.CallDepth = PersistenceFacade.GetInstance.CallDepth - 1;
            }

            return deviceInformationList;
        }

        /// <summary>
        /// Get the specified DeviceInformation object from storage. The database has no GUID like in Mssql.
        /// </summary>
        /// <param name="guid">The GUID used to select the specific DeviceInformation object from storage</param>
        /// <returns>A DeviceInformation objects.</returns>
        public override object GetFromStorage(Guid guid)
        {
            // GUID lookups always throw; rows are keyed only by the integer dev_id.
            throw new NotImplementedException("No Get based on GUID (does not exist in SQLite).");
        }

        /// <summary>
        /// Writes a DeviceInformation record into the device information table. 
        /// </summary>
        /// <param name="obj">Instance of DeviceInformation; other objects are ignored</param> 
        public override void Set(object obj)
        {
            // define statement
            string statement = null;

            // Objects of any other type, including null, are ignored with no error and no log
            // entry.
            if (obj is DeviceInformation)
            {
                // dev_id is left out so that AUTOINCREMENT assigns it. spare is never written and
                // stays NULL. The three dates are stored as "yyyy-MM-dd HH:mm:ss" text, a
                // year-first layout.
                try
                {
                    // build statement
                    statement = String.Format("INSERT INTO {0} (dev_firmware,dev_fpga,dev_kernel,dev_eqNr,dev_pcbNr,pcbId,dev_calibDate,dev_calibTillDate,dev_creationDate) " +
                                     "values('{1}','{2}','{3}','{4}','{5}','{6}','{7}','{8}','{9}');", this.m_tableName, 
                                                                           ((DeviceInformation)obj).p_FirmwareVersion,
                                                                           ((DeviceInformation)obj).p_FpgaVersion,
                                                                           ((DeviceInformation)obj).p_KernelVersion, 
                                                                           ((DeviceInformation)obj).p_EquipmentSerial, 
                                                                           ((DeviceInformation)obj).p_PcbSerial, 
                                                                           ((DeviceInformation)obj).p_PcbId, 
                                                                           ((DeviceInformation)obj).p_CalibDate.ToString("yyyy-MM-dd HH:mm:ss"), 
                                                                           ((DeviceInformation)obj).p_CalibTillDate.ToString("yyyy-MM-dd HH:mm:ss"), 
                                                                           ((DeviceInformation)obj).p_CreationDate.ToString("yyyy-MM-dd HH:mm:ss"));
                    m_sqliteDAL.ExecuteNonQuery(statement, true);
                }
                catch (Exception ex)
                {
                    // Only ex.Message is kept, together with the full statement text.
                    throw new Exception(String.Format("Exception during query {0}: {1}", statement, ex.Message));
                }
            }
        }

        /// <summary>
        /// Method for removing DeviceInformation. 
        /// </summary>
        /// <param name="obj">The persistent object to remove</param>
        /// <param name="isRealDelete">Defines is the delete of the object is a real delete (true) to the database or just a toggling flag (false)</param>
        public override void Remove(object obj, bool isRealDelete)
        {
            // This method is not implemented.
            throw new NotImplementedException("No remove implemented for SQLite.");
        }

        /// <summary>
        /// Method for removing DeviceInformations. Overloaded method taking an extra filter-parameter.
        /// </summary>
        /// <param name="obj">The transient persistent object to remove</param>
        /// <param name="objFilter">The filter object to use</param>
        /// <param name="isRealDelete">Defines is the delete of the object is a real delete (true) to the database or just a toggling flag (false)</param>
        public override void Remove(object obj, object objFilter, bool isRealDelete)
        {
            // This method is not implemented.
            throw new NotImplementedException("No remove implemented for SQLite.");
        }

        /// <summary>
        /// Recreate the database table
        /// </summary>
        public override void RecreateTable()
        {
            // A failed drop is only logged as a warning, so the create step is always attempted.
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
                // A failed create is logged at Error level and passed on to the caller.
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

            // This is a plain CREATE TABLE without IF NOT EXISTS, so it throws when the table
            // already exists; RecreateTable drops the table first for that reason.
            try
            {
                // primary key is build in. attributes are strongly typed and as much as possible without null-values
                statement = String.Format("CREATE TABLE {0} (dev_id INTEGER PRIMARY KEY AUTOINCREMENT, " +
                                 "dev_firmware int, " +
                                 "dev_fpga int, " +
                                 "dev_kernel int, " +
                                 "dev_eqNr int, " +
                                 "dev_pcbNr int, " +
                                 "pcbId int, " +
                                 "spare int, " +
                                 "dev_calibDate datetime, " +
                                 "dev_calibTillDate datetime, " +
                                 "dev_creationDate datetime);", this.m_tableName);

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

            // IF EXISTS makes a missing table no error, so this step fails only when the engine
            // itself reports a problem.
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
        #endregion

        /// <summary>
        /// Close the underlying database
        /// </summary>
        public override void CloseDatabase()
        {
            m_sqliteDAL.CloseDataBase();
        }

        #region Private members

        /// <summary>
        /// This key is passed to PersistenceFacade.Get alongside an entity, in the same way as the
        /// other mappers' className values.
        /// </summary>
        private static string m_className = "DeviceInformation";

        #endregion
    }
}
