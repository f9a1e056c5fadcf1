/*
 * Stores narrative messages in the SQLite table tbl_mast_event_narratives and can drop, create and
 * recreate that table, all through one SQLiteDAL built in the constructor. Set accepts only a
 * Narrative object. It turns the message into an SQL literal, inserts it as a new row, and logs
 * each success and failure at Verbose level. RecreateTable calls DropTable and then CreateTable. A
 * failed drop is logged and ignored, while a failed create is logged and rethrown. Every failure
 * reaches the caller as a new Exception whose message holds the SQL text.
 */
using System;
using System.Collections.Generic;
using SingletonLogger.Logger;
using Persistency.Model;

namespace MiveDor.DAL.SQLite
{
    class EventNarrativeMapper : PersistenceLayerMapper
    {

        /// <summary>
        /// The one SQLiteDAL shared by Set, the table methods and CloseDatabase; it is set once by
        /// whichever constructor runs.
        /// </summary>
        private SQLiteDAL m_sqliteDAL = null;
        private string m_tableName = "tbl_mast_event_narratives";

        //class identifier
        private static string m_className = "Narrative";
        /// <summary>
        /// Static, so all instances report the same identifier "Narrative".
        /// </summary>
        public static string className { get { return m_className; } }

        public EventNarrativeMapper() { m_sqliteDAL = new SQLiteDAL(); }
        /// <summary>
        /// The database argument is passed unchanged to SQLiteDAL.
        /// </summary>
        public EventNarrativeMapper(string database) { m_sqliteDAL = new SQLiteDAL(database); }

        // Mapper inherited functions
        public override List<object> Get() { throw new NotImplementedException("Not Implemented"); }
        public override List<object> Get(object entity) { throw new NotImplementedException("Not Implemented"); }
        public override List<object> Get(object entity, object filterObj) { throw new NotImplementedException("Not Implemented"); }
        public override List<object> Get(object entity, object filterObj1, object filterObj2) { throw new NotImplementedException("Not Implemented"); }
        public List<object> GetFromStorage(object entity, object filterObj1, object filterObj2) { throw new NotImplementedException("Not Implemented"); }
        public override object GetFromStorage(Guid guid) { throw new NotImplementedException("Not Implemented"); }

        public override void Remove(object obj, bool isRealDelete) { throw new NotImplementedException("Not Implemented"); }
        public override void Remove(object obj, object objFilter, bool isRealDelete) { throw new NotImplementedException("Not Implemented"); }

        /// <summary>
        /// stores the narrative 
        /// </summary>
        public override void Set(object obj) { 
            // The as cast yields null both for a null argument and for any other type, so both
            // cases fail here before any SQL is built.
            Narrative narrative = obj as Narrative;
            if (null == narrative)
            {
                Log.Instance.LogMsg("EventNarrativeMapper - Passed object is not of Narrative type", Log.Level.Verbose);
                throw new Exception("Passed object is not of Narrative type"); 
            }
            string query = null;
            try
            {
                // Doubling each single quote keeps the text one SQL string literal, so "can't"
                // becomes 'can''t'. A null message becomes the bare word null, which the NOT NULL
                // nar_message column rejects, and that rejection surfaces through the catch below.
                string message = narrative.m_message == null ? "null" : "'" + narrative.m_message.Replace("'", "''") + "'";
                // Only nar_message is listed, so SQLite fills nar_id itself. With the message "ok"
                // the query reads INSERT INTO tbl_mast_event_narratives ( nar_message) values
                // ('ok');.
                query = string.Format("INSERT INTO {0} ( nar_message) values ({1});", m_tableName, message);
                m_sqliteDAL.ExecuteNonQuery(query, true);

                // Runs only once ExecuteNonQuery has returned without throwing.
                Log.Instance.LogMsg("EventNarrativeMapper - Inserted to DB: "+narrative.ToString(), Log.Level.Verbose);

            }
            catch (Exception ex)
            {
                Log.Instance.LogMsg(String.Format("EventNarrativeMapper - Exception during query {0}: {1}", query,ex.Message), Log.Level.Verbose);
                // The query built so far is embedded in the message, but the original exception is
                // not attached, so only its text reaches the caller.
                throw new Exception(String.Format("Exception during query {0}: {1}", query, ex.Message));
            }
        }
    
        // End of mapper specific functions

        public override void RecreateTable() //method for creating a table 
        {
            //try to remove it 
            try { DropTable(); }
            catch (Exception e) { Log.Instance.LogMsg(e.Message, Log.Level.Warning); }
            //then create it
            try { CreateTable(); }
            catch (Exception e) { Log.Instance.LogMsg(e.Message, Log.Level.Error); throw e; }
        }
        public void CreateTable() {
            string query = null;
            try
            {
                // nar_id is generated by SQLite and nar_message may not be null; SQLite accepts
                // text longer than the declared 50 characters.
                query = string.Format("CREATE TABLE {0} (nar_id integer PRIMARY KEY AUTOINCREMENT, nar_message varchar(50) NOT NULL);", m_tableName);
                m_sqliteDAL.ExecuteNonQuery(query, true);

            }
            catch (Exception ex) 
            { 
                // Wraps the failure with the CREATE statement so that RecreateTable logs which SQL
                // failed before it rethrows.
                throw new Exception(String.Format("Exception during query {0}: {1}", query, ex.Message));
            }
        }
        public void DropTable()
        {
            string query = null;
            try
            {
                // IF EXISTS means a missing table raises no error, so only real database failures
                // reach the catch below.
                query = string.Format("DROP TABLE IF EXISTS {0};", m_tableName);
                m_sqliteDAL.ExecuteNonQuery(query, true);
            }
            catch (Exception ex) { throw new Exception(String.Format("Exception during remove of table {0}: {1}", query, ex.Message)); }
        }

        public override void CloseDatabase() { m_sqliteDAL.CloseDataBase(); }
    }
}
