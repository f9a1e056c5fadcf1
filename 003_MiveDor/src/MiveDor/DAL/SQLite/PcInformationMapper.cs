/*
 * Reads and writes PcInformation records in the SQLite table tbl_pc_information, using an
 * SQLiteDAL the constructor creates for this mapper alone. Get walks every row into a list and,
 * for the length of the call, raises the CallDepth counter shared through PersistenceFacade. Set
 * turns one object into a single INSERT statement. RecreateTable drops the table and then creates
 * it again: a failed drop is only logged, while a failed create is logged and thrown on.
 * CloseDatabase passes the close on to the DAL.
 */
using System;
using System.Data;
using System.Collections.Generic;
using Persistency.Model;
using SingletonLogger.Logger;

namespace MiveDor.DAL.SQLite
{
    class PcInformationMapper : PersistenceLayerMapper
    {
        /// <summary>
        /// Created once per mapper instance and used by every query below, so CloseDatabase affects
        /// only this mapper's connection handling.
        /// </summary>
        private SQLiteDAL m_sqliteDAL;

        /// <summary>
        /// Name of the database table
        /// </summary>
        private string m_tableName = "tbl_pc_information";

        private static string m_className = "PCInformation";

        #region Constructors
        /// <summary>
        /// Default constructor
        /// </summary>
        public PcInformationMapper()
        {
            // Uses the DAL's own default database, whatever SQLiteDAL chooses when given no file
            // name.
            m_sqliteDAL = new SQLiteDAL();
        }

        /// <summary>
        /// Constructor with database filename as a parameter
        /// </summary>
        /// <param name="database"></param>
        public PcInformationMapper(string database)
        {
            // The file name goes straight to SQLiteDAL, so every later query of this mapper runs
            // against that database.
            m_sqliteDAL = new SQLiteDAL(database);
        }

        #endregion

        #region Read Fucntions

        /// <summary>
        /// Returns one PcInformation per row in table order, or an empty list when the table has no
        /// rows.
        /// </summary>
        public override List<object> Get()
        {
            List<Object> objList = new List<Object>();
            IDataReader theDataReader = null;
            PcInformation pcInfo = null;
            // Raised before any work and lowered in the finally block, so the shared depth is back
            // to its old value whether the read succeeds or throws.
            PersistenceFacade.GetInstance.CallDepth++;

            string sqlQuery = String.Format("select * from {0};",
                    m_tableName);

            try
            {
                // Selects all columns, so the reader exposes every column name that CreateTable
                // defines.
                theDataReader = m_sqliteDAL.ExecuteReader(sqlQuery);
                while (theDataReader.Read())
                {
                    pcInfo = new PcInformation();
                    // Each integer column is read through its text form; a NULL becomes an empty
                    // string, which Convert.ToInt32 rejects with a FormatException that ends in
                    // the catch below.
                    pcInfo.PcInfoID = Convert.ToInt32(theDataReader["pc_id"].ToString());
                    pcInfo.MajorVersion = Convert.ToInt32(theDataReader["pc_software_major"].ToString());
                    pcInfo.MinorVersion = Convert.ToInt32(theDataReader["pc_software_minor"].ToString());
                    pcInfo.SQLiteVersion = Convert.ToInt32(theDataReader["pc_sqlite_version"].ToString());
                    pcInfo.Spare = Convert.ToInt32(theDataReader["spare"].ToString());
                    pcInfo.SerialNumber = Convert.ToInt32(theDataReader["serial_number"].ToString());
                    // A NULL dev_date is skipped, and UploadDate then keeps the value the new
                    // PcInformation was given at construction.
                    if (theDataReader["dev_date"] != null && theDataReader["dev_date"] != System.DBNull.Value)
                        pcInfo.UploadDate = Convert.ToDateTime(theDataReader["dev_date"].ToString());

                    objList.Add(pcInfo);
                }

                theDataReader.Close();

                // CallDepth here already includes this call: for a top-level call the depth goes
                // from 0 to 1, so a LazynessLevel of 0 or 1 returns the list, while a level of 2
                // gives 1 < 2 and throws into the catch below.
                if (PersistenceFacade.GetInstance.CallDepth < PersistenceFacade.GetInstance.LazynessLevel)
                {
                    throw new Exception("Get PcInformation with lazyness level >0 is not implemented.");
                }
            }
            catch (Exception ex)
            {
                // Every failure in the try block, read and conversion errors included, is logged
                // at Error level. It is then thrown again as a plain Exception whose message holds
                // the original's text, so callers do not see the original exception type.
                Log.Instance.LogMsg("Error during execution of GetFromStorage: " + ex, Log.Level.Error);
                throw new Exception("Error during execution of GetFromStorage: " + ex);
            }
            finally
            {
                if (theDataReader != null)
                    theDataReader.Close();
                PersistenceFacade.GetInstance.CallDepth--;
            }
            return objList;
        }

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

        public List<object> GetFromStorage(object entity, object filterObj1, object filterObj2)
        {
            throw new NotImplementedException("Not Implemented");
        }

        public override object GetFromStorage(Guid guid)
        {
            throw new NotImplementedException("Not Implemented");
        }

        #endregion

        #region Write Functions

        public override void Remove(object obj, bool isRealDelete)
        {
            throw new NotImplementedException("Not Implemented");
        }

        public override void Remove(object obj, object objFilter, bool isRealDelete)
        {
            throw new NotImplementedException("Not Implemented");
        }

        /// <summary>
        /// Inserts exactly one row per call; the object's PcInfoID is not written, because SQLite
        /// assigns pc_id itself.
        /// </summary>
        public override void Set(object obj)
        {
            PcInformation pcInformation = obj as PcInformation;

            // The as-cast yields null both for a null argument and for any other type, so both are
            // rejected here before a query is built.
            if (pcInformation == null)
            {
                Log.Instance.LogMsg("PcInformationMapper - Passed object is not of PcInformation type", Log.Level.Verbose);
                throw new Exception("Passed object is not of PcInformation type");
            }
            // Declared outside the try block so the catch can quote the statement in its messages;
            // it stays null if String.Format itself fails.
            string sqlQuery=null;
            try
            {
                // Values are written as literals into the statement text. The date goes in single
                // quotes, on a 24-hour clock to whole seconds, and Get reads that text back with
                // Convert.ToDateTime.
                sqlQuery = String.Format("INSERT INTO {0} (pc_software_major,pc_software_minor,pc_sqlite_version,spare,serial_number,dev_date) " +
                                                    "values({1},{2},{3},{4},{5},'{6}');",
                                                    m_tableName,
                                                     pcInformation.MajorVersion,
                                                     pcInformation.MinorVersion,
                                                     pcInformation.SQLiteVersion,
                                                     pcInformation.Spare,
                                                     pcInformation.SerialNumber,
                                                     pcInformation.UploadDate.ToString("yyyy-MM-dd HH:mm:ss"));

                m_sqliteDAL.ExecuteNonQuery(sqlQuery, true);

                Log.Instance.LogMsg("PcInformationMapper - Inserted to DB: " + pcInformation.ToString(), Log.Level.Verbose);
            }
            catch (Exception ex)
            {
                // Logged at Verbose level; the exception thrown next keeps only the query text and
                // the original message.
                Log.Instance.LogMsg(String.Format("PcInformationMapper - Exception during query {0}: {1}",
                        sqlQuery, ex.Message), Log.Level.Verbose);
                throw new Exception(String.Format("Exception during query {0}: {1}",
                    sqlQuery, ex.Message));
            }
        }

        #endregion

        #region Recreate and Table Functions

        /// <summary>
        /// CREATE TABLE fails when the table already exists, so the drop has to run first. The
        /// drop's error is caught on its own so that creation is still attempted.
        /// </summary>
        public override void RecreateTable()
        {
            try
            {
                DropTable();
            }
            catch (Exception ex)
            {
                Log.Instance.LogMsg(ex.Message, Log.Level.Warning);
            }

            try
            {
                CreateTable();
            }
            catch (Exception ex)
            {
                Log.Instance.LogMsg(ex.Message, Log.Level.Error);
                throw ex;
            }
        }

        public void CreateTable()
        {
            string sqlQuery=null;
            try
            {
                // The column names here must match those that Get reads and Set inserts.
                // AUTOINCREMENT gives each new row a pc_id larger than any id used before.
                sqlQuery = String.Format("CREATE TABLE {0} (pc_id INTEGER PRIMARY KEY AUTOINCREMENT, pc_software_major int, " +
                "pc_software_minor int, pc_sqlite_version int, spare int,serial_number int, dev_date datetime);",
                m_tableName);

                m_sqliteDAL.ExecuteNonQuery(sqlQuery, true);
            }
            catch (Exception ex)
            {
                throw new Exception(String.Format("Exception during query {0}: {1}",
                    sqlQuery, ex.Message));
            }
        }

        public void DropTable()
        {
            string sqlQuery = null;
            try
            {
                // IF EXISTS lets the drop succeed on a database where the table was never created.
                sqlQuery = String.Format("DROP TABLE IF EXISTS {0};",
                    m_tableName);

                m_sqliteDAL.ExecuteNonQuery(sqlQuery, true);
            }
            catch (Exception ex)
            {
                throw new Exception(String.Format("Exception during remove of table {0}: {1}",
                    sqlQuery, ex.Message));
            }
        }

        #endregion

        public override void CloseDatabase()
        {
            m_sqliteDAL.CloseDataBase();
        }

        /// <summary>
        /// Static, so the value can be read without creating a mapper or opening a database.
        /// </summary>
        public static String className
        {
            get { return m_className; }
        }
    }
}
