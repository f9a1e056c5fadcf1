/*
 * Manages the SQLite table for extended acoustic measurements by building DROP and CREATE
 * statements for a fixed table name and running them through the mapper's own SQLiteDAL.
 * RecreateTable calls DropTable and then CreateTable. A drop failure is only logged as a warning,
 * so creation still runs. A create failure is logged as an error and rethrown. Both helpers wrap
 * any failure in a new Exception whose message includes the SQL text, and CloseDatabase passes
 * closing on to the same SQLiteDAL.
 */
using System;
using System.Collections.Generic;
using System.Data.SQLite;
using Persistency.DAL;

namespace Persistency.DAL.SQLite
{
    //Class used to dump the Extended acoustic measures 

    class AcousticExtendedMapper : PersistenceLayerMapper
    {
        /// <summary>
        /// Created by the constructor and used by every statement and by CloseDatabase.
        /// </summary>
        private SQLiteDAL m_sqliteDAL;
        private static string m_className = "AcousticExtended";
        /// <summary>
        /// Inserted unquoted into the SQL text, so it must stay a valid SQLite identifier.
        /// </summary>
        private string m_tableName = "tbl_tran_measur_acousticextended";


        public AcousticExtendedMapper()
        {
            m_sqliteDAL = new SQLiteDAL();
        }


        public AcousticExtendedMapper(string database)
        {
            m_sqliteDAL = new SQLiteDAL(database);
        }

        public override List<Object> Get()
        {
            throw new NotImplementedException("Not Implemented");
        }

        public override List<Object> Get(object entity)
        {
            throw new NotImplementedException("Not Implemented");
        }

        public override List<Object> Get(object entity, object filterObj)
        {
            throw new NotImplementedException("Not Implemented");
        }

        public override List<Object> Get(object entity, object filterObj1, object filterObj2)
        {
            throw new NotImplementedException("Not Implemented");
        }

        public List<Object> GetFromStorage(object entity, object filterObj1, object filterObj2)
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

        public override void Set(object obj)
        {
            throw new NotImplementedException("Not Implemented");
        }

        public override void RecreateTable()
        {
            try
            {
                // Runs first because CreateTable has no IF NOT EXISTS and would fail on an
                // existing table.
                DropTable();
            }
            catch (Exception e)
            {
                SingletonLogger.Logger.Log.Instance.LogMsg(e.Message, SingletonLogger.Logger.Log.Level.Warning);
            }
            try
            {
                CreateTable();
            }
            catch (Exception e)
            {
                SingletonLogger.Logger.Log.Instance.LogMsg(e.Message, SingletonLogger.Logger.Log.Level.Error);
                throw e;
            }
        }

        public void CreateTable()
        {
            // Declared before the try so the catch can quote the statement in its message.
            string sql = null;
            try
            {
                // SQLite fills mes_id through AUTOINCREMENT. None of the other twelve columns is
                // NOT NULL, so any of them may be left empty.
                sql = string.Format("CREATE TABLE {0} (mes_id INTEGER PRIMARY KEY AUTOINCREMENT,node_id int,mes_flag bit(1),mes_softid varchar(6),mes_rms float,mes_peak float,mes_sensivity float,mes_datetime datetime,mes_senserial int,mes_instserial int,mes_senlcdate datetime,mes_inslcdate datetime,mes_avgrpm int);", m_tableName);
                m_sqliteDAL.ExecuteNonQuery(sql, true);
            }
            catch (Exception e)
            {
                // The original error survives only as message text, not as InnerException.
                throw new Exception(string.Format("Exception during query {0}: {1}", sql, e.Message));
            }
        }

        public void DropTable()
        {
            string sql = null;
            try
            {
                // IF EXISTS lets this succeed when the table is absent, as on a fresh database.
                sql = string.Format("DROP TABLE IF EXISTS {0};", m_tableName);
                m_sqliteDAL.ExecuteNonQuery(sql, true);
            }
            catch (Exception e)
            {
                throw new Exception(string.Format("Exception during remove of table {0}: {1}", sql, e.Message));
            }
        }

        public override void CloseDatabase()
        {
            m_sqliteDAL.CloseDataBase();
        }


        /// <summary>
        /// Returns the ClassName
        /// </summary>
        public static string className
        {
            get
            {
                return m_className;
            }
        }
    }
}
