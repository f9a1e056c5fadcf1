using Persistency.Model;
using System;
using System.Collections.Generic;
using System.Linq;

namespace MiveDor.DAL.SQLite
{
    // SQLite mapper for extended acoustic measurements (table handling only)
    class AcousticExtendedMapper : PersistenceLayerMapper
    {
        private SQLiteDAL m_sqliteDAL; // db query executor
        private string m_tableName = "tbl_tran_measur_acousticextended"; // db table name
        private static string m_className = "AcousticExtended";


        // CTOR
        public AcousticExtendedMapper()
        {
            m_sqliteDAL = new SQLiteDAL();
        }
        // CTOR
        public AcousticExtendedMapper(string database)
        {
            m_sqliteDAL = new SQLiteDAL(database);
        }

        // Get all
        // INPUT: -
        // OUTPUT: List<object> - list of found acousticextended measurements as objects
        public override List<object> Get()
        {
            throw new NotImplementedException("Not Implemented");
        }

        // Get all for a given entity
        // INPUT: entity - entity used for search query
        // OUTPUT: List<object> - list of found acousticextended measurements as objects
        public override List<object> Get(object entity)
        {
            throw new NotImplementedException("Not Implemented");
        }

        // Get all for a given entity with given filter
        // INPUT: entity    - entity used for search query
        //        filterObj - filter for search query (not used)
        // OUTPUT: List<object> - list of found acousticextended measurements as objects
        public override List<object> Get(object entity, object filterObj)
        {
            throw new NotImplementedException("Not Implemented");
        }

        // Get all for a given entity with given filter
        // INPUT: entity     - entity used for search query
        //        filterObj1 - filter object 1 not used but kept for similarity to facade
        //        filterObj2 - filter object 2 not used but kept for similarity to facade
        // OUTPUT: List<object> - list of found acousticextended measurements as objects
        public override List<object> Get(object entity, object filterObj1, object filterObj2)
        {
            throw new NotImplementedException("Not Implemented");
        }


        // Get all for a given entity with given filter
        // INPUT: entity     - entity used for search query
        //        filterObj1 - filter object 1 not used but kept for similarity to facade
        //        filterObj2 - filter object 2 not used but kept for similarity to facade
        // OUTPUT: List<object> - list of found acousticextended measurements as objects
        public List<object> GetFromStorage(object entity, object filterObj1, object filterObj2)
        {
            throw new NotImplementedException("Not Implemented");
        }

        // Get by guid
        // INPUT: guid - guid to apply in search
        // OUTPUT: object - found object
        public override object GetFromStorage(Guid guid)
        {
            throw new NotImplementedException("Not Implemented");
        }

        // Remove by object
        // INPUT: obj          - object to use in remove as base
        //        isRealDelete - not used
        // OUTPUT - None
        public override void Remove(object obj, bool isRealDelete)
        {
            throw new NotImplementedException("Not Implemented");
        }

        // Remove by object with filter
        // INPUT: obj          - object to use in remove as base
        //        objFilter    - filter for remove (not used)
        //        isRealDelete - not used
        // OUTPUT - None
        public override void Remove(object obj, object objFilter, bool isRealDelete)
        {
            throw new NotImplementedException("Not Implemented");
        }


        // Save given object
        // INPUT: obj - object to save
        // OUTPUT - None
        public override void Set(object obj)
        {
            throw new NotImplementedException("Not Implemented");
        }

        // Recreate table by drop and create
        // INPUT: -
        // OUTPUT - None
        public override void RecreateTable()
        {
            // first drop
            try
            {
                DropTable();
            }
            catch (Exception e)
            {
                SingletonLogger.Logger.Log.Instance.LogMsg(e.Message, SingletonLogger.Logger.Log.Level.Warning);
            }

            // then create again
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

        // Create measurement table in storage 
        // INPUT: - 
        // OUTPUT - None
        public void CreateTable()
        {
            string sqlCommand = null;
            try
            {
                sqlCommand = string.Format( "CREATE TABLE {0} (mes_id INTEGER PRIMARY KEY AUTOINCREMENT" +
                                                             ",node_id int" +
                                                             ",mes_flag bit(1)" +
                                                             ",mes_softid varchar(6)" +
                                                             ",mes_rms float" +
                                                             ",mes_peak float" +
                                                             ",mes_sensivity float" +
                                                             ",mes_datetime datetime" +
                                                             ",mes_senserial int" +
                                                             ",mes_instserial int" +
                                                             ",mes_senlcdate datetime" +
                                                             ",mes_inslcdate datetime" +
                                                             ",mes_avgrpm int" +
                                                             ");"
                                                             , m_tableName); 

                m_sqliteDAL.ExecuteNonQuery(sqlCommand, true);
            }
            catch (Exception e)
            {
                throw new Exception(string.Format("Exception during query {0}: {1}", sqlCommand, e.Message));
            }
        }

        // Drop measurement table from storage 
        // INPUT: - 
        // OUTPUT - None
        public void DropTable()
        {
            string sqlCommand = null;
            try
            {
                sqlCommand = string.Format("DROP TABLE IF EXISTS {0};", m_tableName);
                m_sqliteDAL.ExecuteNonQuery(sqlCommand, true);
            }
            catch (Exception e)
            {
                throw new Exception(string.Format("Exception during remove of table {0}: {1}", sqlCommand, e.Message));
            }
        }

        // Close database to return access
        // INPUT: - 
        // OUTPUT - None
        public override void CloseDatabase()
        {
            m_sqliteDAL.CloseDataBase();
        }


        public static string className
        {
            get { return m_className; }
        }
    }
}
