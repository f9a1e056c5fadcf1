/*
 * Maps PcInformation objects to rows of the SQLite table tbl_pc_information through a SQLiteDAL
 * created in the constructor. Set builds an INSERT from the object's fields, and Get selects every
 * row back into new PcInformation objects. RecreateTable drops and then creates the table, so the
 * columns in CreateTable must match the names that Set writes and Get reads. Get raises the
 * PersistenceFacade singleton's CallDepth on entry and lowers it on exit, and it compares that
 * depth with the facade's LazynessLevel.
 */
using System;
using System.Collections.Generic;
using System.Data;

using Persistency.Model;
using SingletonLogger.Logger;
namespace MiveDor.DAL.SQLite.Version6
{
    /// <summary>
    /// This class provides mapping methods between PcInformation inmemory-objects and the corresponding DB-table.
    /// </summary>
    class PcInformationMapper : PersistenceLayerMapper
    {
        #region private members
        /// <summary>
        /// Set by either constructor; every query in this class and CloseDatabase go through this
        /// one instance.
        /// </summary>
        private SQLiteDAL m_sqliteDAL;
        /// <summary>
        /// Static, so the className property can return this text without an instance.
        /// </summary>
        private static String m_className = "PCInformation";
        /// <summary>
        /// Spliced into every SQL statement here, so CreateTable, DropTable, Set and Get all act on
        /// the same table.
        /// </summary>
        private String m_tableName = "tbl_pc_information";

        #endregion
        #region public members
        /// <summary>
        /// Returns the className of this mapper class
        /// </summary>
        public static String className
        {
            get { return PcInformationMapper.m_className; }
        }
        #endregion

        #region Constructors & Destructors
        /// <summary>
        /// Constructor
        /// </summary>
        public PcInformationMapper()
        {
            // Leaves the choice of database to SQLiteDAL's parameterless constructor.
            m_sqliteDAL = new SQLiteDAL();
        }

        public PcInformationMapper(String database)
        {
            // Passes the database argument on unchanged to SQLiteDAL.
            m_sqliteDAL = new SQLiteDAL(database);
        }
        #endregion

        #region IMapper Members
        /// <summary>
        /// Persists an in-memory PcInformation object into the storage table
        /// </summary>
        /// <param name="obj"></param>
        public override void Set(object obj)
        {
            // The as-cast yields null both for a null argument and for an object of another type,
            // so the single check below rejects both before any query is built.
            PcInformation pcInformation = obj as PcInformation;

            if (pcInformation == null)
            {
                Log.Instance.LogMsg("PcInformationMapper - Passed object is not of PcInformation type", Log.Level.Verbose);
                throw new Exception("Passed object is not of PcInformation type");
            }

            // Declared outside the try so the catch can put the query text into the log and into
            // the rethrown message; it stays null if building the text fails.
            String sQuery = null;
            try
            {
                // Values go straight into the SQL text: numbers as bare literals and the date
                // quoted in yyyy-MM-dd HH:mm:ss form. For example, MajorVersion 2, MinorVersion 1,
                // Spare 0 and SerialNumber 15 give values(2,1,6,0,15,'...'). pc_sqlite_version is
                // always 6 whatever the object's SQLiteVersion holds, and pc_id is left to
                // AUTOINCREMENT.
                sQuery = "INSERT INTO " + m_tableName + " (pc_software_major,pc_software_minor,pc_sqlite_version,spare,serial_number,dev_date) values(" + 
                     pcInformation.MajorVersion + "," +
                     pcInformation.MinorVersion + "," +
                     6 + "," +
                     pcInformation.Spare + "," +
                     pcInformation.SerialNumber + "," +
                     "'" + pcInformation.UploadDate.ToString("yyyy-MM-dd HH:mm:ss") + "'" +
                     ");";
                m_sqliteDAL.ExecuteNonQuery(sQuery, true);

                Log.Instance.LogMsg("PcInformationMapper - Inserted to DB: " + pcInformation.ToString(), Log.Level.Verbose);
            }
            catch (Exception ex)
            {
                // Any failure, whether from building the text or from ExecuteNonQuery, is logged
                // and rethrown as a plain Exception whose message carries the query.
                Log.Instance.LogMsg(String.Format("PcInformationMapper - Exception during query {0}: {1}", sQuery, ex.Message), Log.Level.Verbose);
                throw new Exception(String.Format("Exception during query {0}: {1}", sQuery, ex.Message));
            }
        }
        
        public override void RecreateTable()
        {
            try
            {
                // Runs first because CreateTable has no IF NOT EXISTS and fails when the table is
                // already there.
                DropTable();
            }
            catch (Exception ex)
            {
                // A failed drop is only logged as a warning, so creation is still attempted.
                Log.Instance.LogMsg(ex.Message, Log.Level.Warning);
            }
            try
            {
                CreateTable();
            }
            catch (Exception ex)
            {
                Log.Instance.LogMsg(ex.Message, Log.Level.Error);
                // Unlike a failed drop, a failed create reaches the caller.
                throw ex;
            }
        }

        /// <summary>
        /// The column names must stay in step with the INSERT in Set and the reader fields in Get;
        /// pc_id is filled by AUTOINCREMENT and read back as PcInfoID.
        /// </summary>
        public void CreateTable()
        {
            String sQuery = null;
            try
            {
                sQuery = String.Format("CREATE TABLE {0} " +
                "(pc_id INTEGER PRIMARY KEY AUTOINCREMENT, "+
                "pc_software_major int, " +
                "pc_software_minor int, " +
                "pc_sqlite_version int, " +
                "spare int," +
                "serial_number int, " +
                "dev_date datetime);",
                m_tableName);
                m_sqliteDAL.ExecuteNonQuery(sQuery, true);
            }
            catch (Exception ex)
            {
                throw new Exception(String.Format("Exception during query {0}: {1}", sQuery, ex.Message)); ;
            }
        }

        public void DropTable()
        {
            String sQuery = null;
            try
            {
                // IF EXISTS lets the drop succeed on a database where the table was never created.
                sQuery = String.Format("DROP TABLE IF EXISTS {0};", m_tableName);
                m_sqliteDAL.ExecuteNonQuery(sQuery, true);
            }
            catch (Exception ex)
            {
                throw new Exception(String.Format("Exception during remove of table {0}: {1}", sQuery, ex.Message)); ;
            }
        }

        /// <summary>
        /// Closes the database connection
        /// </summary>
        public override void CloseDatabase()
        {
            m_sqliteDAL.CloseDataBase();
        }
        #endregion

        #region PersistenceLayerMapper Members
        //----------------------------------------------------------------------------
        /// <summary>
        /// Gets the PcInformation values from the persistent storage
        /// </summary>
        /// <returns>A List with PcInformation objects</returns>
        //----------------------------------------------------------------------------
        public override List<object> Get()
        {
            List<object> outList = new List<object>();
            IDataReader reader = null;

            PcInformation pcInfo = null;
            // Raised before the query and lowered in finally, so the counter gets back to its
            // earlier value whether the read succeeds or throws.
            PersistenceFacade.GetInstance.CallDepth += 1;
            String sQuery = String.Format("select * from {0};", m_tableName);
            try
            {
                // Gets the data from the DB
                reader = m_sqliteDAL.ExecuteReader(sQuery);
                // Each row becomes a new PcInformation; an empty table yields an empty list.
                while (reader.Read())
                {
                    pcInfo = new PcInformation();
                    // Every column is read through its text form and then converted. A NULL column
                    // gives an empty string, on which Convert.ToInt32 or Convert.ToDateTime throws
                    // a FormatException that the catch below wraps.
                    pcInfo.PcInfoID = Convert.ToInt32(reader["pc_id"].ToString());
                    pcInfo.MajorVersion = Convert.ToInt32(reader["pc_software_major"].ToString());
                    pcInfo.MinorVersion = Convert.ToInt32(reader["pc_software_minor"].ToString());
                    pcInfo.SQLiteVersion = Convert.ToInt32(reader["pc_sqlite_version"].ToString());
                    pcInfo.Spare = Convert.ToInt32(reader["spare"].ToString());
                    pcInfo.SerialNumber = Convert.ToInt32(reader["serial_number"].ToString());
                    // dev_date holds the text written by Set and is parsed back with
                    // Convert.ToDateTime.
                    pcInfo.UploadDate = Convert.ToDateTime(reader["dev_date"].ToString());


                    outList.Add(pcInfo);
                }
                reader.Close();
                // this avoids too many iterations
                
                if (PersistenceFacade.GetInstance.CallDepth < PersistenceFacade.GetInstance.LazynessLevel)
                {
                    // Thrown when CallDepth, already raised by one above, is below LazynessLevel.
                    // For example, depth 1 with LazynessLevel 2 throws, while LazynessLevel 0 or 1
                    // at depth 1 returns the rows.
                    throw new Exception("Get PcInformation with lazyness level >0 is not implemented.");
                }

            }
            catch (Exception ex)
            {
                // The exception above and any read or conversion error end up here. Each is logged
                // as an error and rethrown with the full exception text in its message.
                Log.Instance.LogMsg("Error during execution of GetFromStorage: " + ex, Log.Level.Error);
                throw new Exception("Error during execution of GetFromStorage: " + ex);
            }
            finally
            {
                // reader stays null when ExecuteReader itself failed, hence the check before
                // closing.
                if (reader != null)
                    reader.Close();
                // Runs on every path, so an error never leaves the depth raised.
                PersistenceFacade.GetInstance.CallDepth -= 1;
            }
            return outList;
        }//end of Get


        public override List<object> Get(object entity)
        {
            throw new NotImplementedException("Not Implemented");
        }

        public override List<object> Get(object entity, object filterObj)
        {
            throw new NotImplementedException("Not Implemented");
        }

        public override List<object> Get(object entity, object filterObj1, object filterObj2)
        {
            throw new NotImplementedException("Not Implemented");
        }

        public List<object> GetFromStorage(Object entity, Object filterObj1, Object filterObj2)
        {
            throw new NotImplementedException("Not Implemented");
        }

        public override object GetFromStorage(Guid guid) 
        {
            throw new NotImplementedException("Not Implemented");
        }

        public override void Remove(object obj, bool isRealDelete)
        {
            throw new NotImplementedException("Not Implemented");
        }

        public override void Remove(object obj, object objFilter, bool isRealDelete)
        {
            throw new NotImplementedException("Not Implemented");
        }
        #endregion
    }
}
