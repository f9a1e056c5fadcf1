using System;
using System.Collections.Generic;
using System.Linq;
using System.Data.SQLite;
using Persistency.Model;
using System.Data;
using SingletonLogger.Logger;

namespace Persistency.DAL.SQLite
{
     class PcInformationMapper : PersistenceLayerMapper
    {
        /// <summary>
        /// The object for the SQLite DAL.
        /// </summary>
        private SQLiteDAL m_sqliteDAL;

        /// <summary>
        /// The class name.
        /// </summary>
        private static string m_className = "PCInformation";

        /// <summary>
        /// The name of the SQLite table that is used.
        /// </summary>
        private string m_tableName = "tbl_pc_information";

        /// <summary>
        /// The class name of the mapper.
        /// </summary>
        public static string className { get { return m_className; } }


        /// <summary>
        /// Default constructor.
        /// </summary>
        public PcInformationMapper()
        {
            m_sqliteDAL = new SQLiteDAL();
        }

        /// <summary>
        /// Constructor that takes a database.
        /// </summary>
        /// <param name="database">The database to be used.</param>
        public PcInformationMapper(string database)
        {
            m_sqliteDAL = new SQLiteDAL(database);
        }

        /// <summary>
        /// Retrieves all the PCInformation objects from the database.
        /// </summary>
        /// <returns>A list of PC information objects.</returns>
        public override List<object> Get()
        {
            List<object> list = new List<object>();

            IDataReader dataReader = null;

            PcInformation pcInfo = null;

            PersistenceFacade.GetInstance.CallDepth += 1;

            string query = string.Format("select * from {0};", this.m_tableName);

            try
            {
                dataReader = this.m_sqliteDAL.ExecuteReader(query);

                while (dataReader.Read())
                {
                    pcInfo = new PcInformation();

                    pcInfo.PcInfoID = Convert.ToInt32(dataReader["pc_id"].ToString());
                    pcInfo.MajorVersion = Convert.ToInt32(dataReader["pc_software_major"].ToString());
                    pcInfo.MinorVersion = Convert.ToInt32(dataReader["pc_software_minor"].ToString());
                    pcInfo.SQLiteVersion = Convert.ToInt32(dataReader["pc_sqlite_version"].ToString());
                    pcInfo.Spare = Convert.ToInt32(dataReader["spare"].ToString());
                    pcInfo.SerialNumber = Convert.ToInt32(dataReader["serial_number"].ToString());
                    if (dataReader["dev_date"] != null && dataReader["dev_date"] != DBNull.Value)
                    {
                        pcInfo.UploadDate = Convert.ToDateTime(dataReader["dev_date"].ToString());
                    }
                    list.Add(pcInfo);
                }
                dataReader.Close();

                //Depth logic
                if (PersistenceFacade.GetInstance.CallDepth < PersistenceFacade.GetInstance.LazynessLevel)
                {
                    throw new Exception("Get PcInformation with lazyness level >0 is not implemented.");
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

            return list;
        }


        /// <summary>
        /// Not implemented.
        /// </summary>
        /// <param name="entity"></param>
        /// <returns>NA</returns>
        public override List<object> Get(object entity)
        {
            throw new NotImplementedException("Not Implemented");
        }

        /// <summary>
        /// Not implemented.
        /// </summary>
        /// <param name="entity"></param>
        /// <param name="filterObj"></param>
        /// <returns>NA</returns>
        public override List<object> Get(object entity, object filterObj)
        {
            throw new NotImplementedException("Not Implemented");
        }

        /// <summary>
        /// Not implemented.
        /// </summary>
        /// <param name="entity"></param>
        /// <param name="filterObj1"></param>
        /// <param name="filterObj2"></param>
        /// <returns>NA</returns>
        public override List<object> Get(object entity, object filterObj1, object filterObj2)
        {
            throw new NotImplementedException("Not Implemented");
        }

        /// <summary>
        /// Not Implemented
        /// </summary>
        /// <param name="entity"></param>
        /// <param name="filterObj1"></param>
        /// <param name="filterObj2"></param>
        /// <returns>NA</returns>
        public List<object> GetFromStorage(object entity, object filterObj1, object filterObj2)
        {
            throw new NotImplementedException("Not Implemented");
        }

        /// <summary>
        /// Not Implemented
        /// </summary>
        /// <param name="guid"></param>
        /// <returns>NA</returns>
        public override object GetFromStorage(Guid guid)
        {
            throw new NotImplementedException("Not Implemented");
        }

        /// <summary>
        /// Not Implemented
        /// </summary>
        /// <param name="obj"></param>
        /// <param name="isRealDelete"></param>
        public override void Remove(object obj, bool isRealDelete)
        {
            throw new NotImplementedException("Not Implemented");
        }

        /// <summary>
        /// Not Implemented
        /// </summary>
        /// <param name="obj"></param>
        /// <param name="objFilter"></param>
        /// <param name="isRealDelete"></param>
        public override void Remove(object obj, object objFilter, bool isRealDelete)
        {
            throw new NotImplementedException("Not Implemented");
        }

        /// <summary>
        /// Insert a PcInformation object to the SQLite database.
        /// </summary>
        /// <param name="obj">The object to insert.</param>
        public override void Set(object obj)
        {
            PcInformation pcInfo = obj as PcInformation;

            if (pcInfo == null)
            {
                Log.Instance.LogMsg("PcInformationMapper - Passed object is not of PcInformation type", Log.Level.Verbose);
                throw new Exception("Passed object is not of PcInformation type");
            }
            string query = null;

            try
            {
                query = string.Format("INSERT INTO {0} (pc_software_major,pc_software_minor,pc_sqlite_version,spare,serial_number,dev_date) values({1},{2},{3},{4},{5},'{6}');",
                    this.m_tableName,
                    pcInfo.MajorVersion,
                    pcInfo.MinorVersion,
                    pcInfo.SQLiteVersion,
                    pcInfo.Spare,
                    pcInfo.SerialNumber,
                    pcInfo.UploadDate.ToString("yyyy-MM-dd HH:mm:ss"));
                this.m_sqliteDAL.ExecuteNonQuery(query, true);
               
                Log.Instance.LogMsg("PcInformationMapper - Inserted to DB: " + pcInfo.ToString(), Log.Level.Verbose);
            }
            catch (Exception e)
            {
                Log.Instance.LogMsg(string.Format("PcInformationMapper - Exception during query {0}: {1}", query, e.Message), Log.Level.Verbose);
                throw new Exception(string.Format("Exception during query {0}: {1}", query, e.Message));
            }
        }

        /// <summary>
        /// Handles the accessing the SQLite database by deleting and creating a new table.
        /// </summary>
        public override void RecreateTable()
        {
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
                query = string.Format("CREATE TABLE {0} (pc_id INTEGER PRIMARY KEY AUTOINCREMENT, pc_software_major int, pc_software_minor int, pc_sqlite_version int, spare int,serial_number int, dev_date datetime);",this.m_tableName);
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
            this.m_sqliteDAL.CloseDataBase();
        }
    }
}
