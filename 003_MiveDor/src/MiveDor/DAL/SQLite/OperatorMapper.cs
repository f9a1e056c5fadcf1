/*
 * Stores operator names in the SQLite table tbl_mast_operators and can drop, create and recreate
 * that table through one SQLiteDAL built in the constructor. Set accepts only an Operator object.
 * It quotes the name as an SQL literal, inserts one row, and logs the result at Verbose level.
 * RecreateTable calls DropTable and then CreateTable. A drop failure is logged and skipped, while
 * a create failure is logged and rethrown. Failures reach callers as a new Exception that carries
 * the SQL text.
 */
using System;
using System.Collections.Generic;
using SingletonLogger.Logger;
using Persistency.Model;

namespace MiveDor.DAL.SQLite
{
    class OperatorMapper : PersistenceLayerMapper
    {

        /// <summary>
        /// The shared SQLiteDAL for Set, the table methods and CloseDatabase; it is assigned once
        /// per instance by a constructor.
        /// </summary>
        private SQLiteDAL m_sqliteDAL = null;
        private string m_tableName = "tbl_mast_operators";

        //class identifier
        private static string m_className = "Operator";
        /// <summary>
        /// Static, so every instance returns "Operator".
        /// </summary>
        public static string className { get { return m_className; } }

        public OperatorMapper() { m_sqliteDAL = new SQLiteDAL(); }
        /// <summary>
        /// The database argument is handed unchanged to SQLiteDAL.
        /// </summary>
        public OperatorMapper(string database) { m_sqliteDAL = new SQLiteDAL(database); }

        // Mapper inherited functions
        public override List<object> Get() { throw new NotImplementedException("Not Implemented"); }
        public override List<object> Get(object entity) { throw new NotImplementedException("Not Implemented"); }
        public override List<object> Get(object entity, object filterObj) { throw new NotImplementedException("Not Implemented"); }
        public override List<object> Get(object entity, object filterObj1, object filterObj2) { throw new NotImplementedException("Not Implemented"); }
        public List<object> GetFromStorage(object entity, object filterObj1, object filterObj2) { throw new NotImplementedException("Not Implemented"); }
        public override object GetFromStorage(Guid guid) { throw new NotImplementedException("Not Implemented"); }

        public override void Remove(object obj, bool isRealDelete) { throw new NotImplementedException("Not Implemented"); }
        public override void Remove(object obj, object objFilter, bool isRealDelete) { throw new NotImplementedException("Not Implemented"); }
        public override void Set(object obj) { 
            // A null argument and an object of any other type both give null here, so both are
            // refused before any SQL runs.
            Operator op = obj as Operator;
            if (null == op)
            {
                Log.Instance.LogMsg("OperatorMapper - Passed object is not of Operator type", Log.Level.Verbose);
                throw new Exception("Passed object is not of Operator type"); 
            }
            //just store the string - no other processing needed 
            string query = null;
            try
            {
                // Each single quote is doubled so the name stays one literal: "Shift A's" becomes
                // 'Shift A''s'. A null name becomes the bare word null, which op_name accepts
                // because that column has no NOT NULL.
                string name = op.m_name == null ? "null" : "'" + op.m_name.Replace("'", "''") + "'";
                // op_id is left out so SQLite generates it. With "Shift A's" the query reads
                // INSERT INTO tbl_mast_operators(op_name) values ('Shift A''s');.
                query = string.Format("INSERT INTO {0}(op_name) values ({1});", m_tableName, name);
                m_sqliteDAL.ExecuteNonQuery(query, true);

                // Logged only after ExecuteNonQuery has returned without throwing.
                Log.Instance.LogMsg("OperatorMapper - Inserted to DB: " + op.ToString(), Log.Level.Verbose);

            }
            catch (Exception ex)
            {
                Log.Instance.LogMsg(String.Format("OperatorMapper - Exception during query {0}: {1}", query, ex.Message), Log.Level.Verbose);
                // query may hold the INSERT text if the failure happened during execution. The
                // original exception is not attached, so only its message is passed on.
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
                // op_id is generated by SQLite and op_name may be null. SQLite does not enforce
                // the declared 30-character limit.
                query = string.Format("CREATE TABLE {0}(op_id INTEGER PRIMARY KEY AUTOINCREMENT, op_name varchar(30));", m_tableName);
                m_sqliteDAL.ExecuteNonQuery(query, true);

            }
            catch (Exception ex) 
            { 
                // Wraps the failure with the CREATE text for RecreateTable to log and rethrow.
                throw new Exception(String.Format("Exception during query {0}: {1}", query, ex.Message));
            }
        }
        public void DropTable()
        {
            string query = null;
            try
            {
                // IF EXISTS keeps a missing table from raising an error.
                query = string.Format("DROP TABLE IF EXISTS {0};", m_tableName);
                m_sqliteDAL.ExecuteNonQuery(query, true);
            }
            catch (Exception ex) { throw new Exception(String.Format("Exception during remove of table {0}: {1}", query, ex.Message)); }
        }

        public override void CloseDatabase() { m_sqliteDAL.CloseDataBase(); }
    }
}
