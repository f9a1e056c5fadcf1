/*
 * Maps tree-node rows of one SQLite table to SQLiteTreeNode objects and back. Reads build a SELECT
 * string, run it through the SQLiteDAL held by the instance, and turn each row into a node. While
 * PersistenceFacade's shared CallDepth is below its LazynessLevel, each node is also filled with
 * measurement nodes fetched through the facade. Each read that reaches the database raises
 * CallDepth on entry and lowers it in a finally block, so loads made from inside it see a deeper
 * level. Writes only insert; removal and GUID lookup throw NotImplementedException, and
 * RecreateTable drops then creates the table.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SQLite;


using Persistency.Model;
using MiveDor.Tools;
using SingletonLogger.Logger;

namespace MiveDor.DAL.SQLite
{
    /// <summary>
    /// 
    /// The 'Mapper' (For SQLite)
    /// </summary>
    internal class TreeNodeMapper : PersistenceLayerMapper
    {
        //============= members =============
        private static string m_className = "SQLiteTreeNode";
        /// <summary>
        /// Owned by this mapper and used for every query, reader and close call below.
        /// </summary>
        private SQLiteDAL m_sqliteDAL;
        /// <summary>
        /// Every query below targets this table; CreateTable defines its columns.
        /// </summary>
        private string m_tableName = "tbl_mast_nodes";
        
        public TreeNodeMapper()
        {
            m_sqliteDAL = new SQLiteDAL();
        }
        /// <summary>
        /// The database string is handed unchanged to SQLiteDAL, which decides how to open it.
        /// </summary>
        public TreeNodeMapper(string database)
        {
            m_sqliteDAL = new SQLiteDAL(database);
        }

        /// <summary>
        /// Returns every row whose node_key equals the integer of TreeNodeTypes.TreeNode, ignoring
        /// every other column.
        /// </summary>
        public override List<object> Get()
        {
            List<object> nodesCollection = new List<object>();
            SQLiteDataReader reader = null;
            SQLiteTreeNode node = null;

            // Raised before the lazy-load check below, so a top-level call starting from 0
            // compares 1 against LazynessLevel. The finally block lowers it again, even when
            // reading fails.
            PersistenceFacade.GetInstance.CallDepth += 1;


            string query = string.Format("select * from {0} where node_key={1};", m_tableName, (int)SQLiteTreeNode.TreeNodeTypes.TreeNode);
            
            try
            {
                reader = m_sqliteDAL.ExecuteReader(query);
                while (reader.Read())
                {
                    node = new SQLiteTreeNode();

                    // Columns go through ToString and Convert.ToInt32, so a non-numeric or NULL
                    // value throws and lands in the catch below.
                    node.p_id = System.Convert.ToInt32(reader["node_id"].ToString());
                    node.p_name = reader["node_name"].ToString();
                    node.p_parentId = System.Convert.ToInt32(reader["node_parentid"].ToString());
                    node.p_order = System.Convert.ToInt32(reader["node_order"].ToString());

                    // With LazynessLevel 2 and depth starting at 0, this call sees depth 1 and
                    // loads measurement nodes; at level 1 it sees 1 < 1 is false and returns bare
                    // nodes.
                    if (PersistenceFacade.GetInstance.CallDepth < PersistenceFacade.GetInstance.LazynessLevel)
                    {
                        SQLiteMeasNode measEntity = new SQLiteMeasNode();
                        measEntity.p_parentId = node.p_id;
                        // The lookup entity carries only the parent id, so the facade is asked for
                        // measurement nodes whose parent is this tree node.
                        List<object> measList = PersistenceFacade.GetInstance.Get(measEntity, SQLiteMeasNode.className);
                        foreach (object o in measList)
                        {
                            // Items of any other type are skipped.
                            SQLiteMeasNode nodeMeas = o as SQLiteMeasNode;
                            if (nodeMeas != null)
                            {
                                node.p_measNodes.Add(nodeMeas);
                            }
                        }
                    }
                    nodesCollection.Add(node);
                }
                reader.Close();
            }
            catch (Exception e)
            {
                // The full exception text is logged, then wrapped in a plain Exception whose
                // message repeats it.
                Log.Instance.LogMsg("Error during execution of GetFromStorage: " + e, Log.Level.Error);
                throw new Exception("Error during execution of GetFromStorage: " + e);
            }
            finally
            {
                // Also closes the reader when reading throws, which the Close inside try never
                // reaches.
                if (reader != null) reader.Close();
                PersistenceFacade.GetInstance.CallDepth -= 1;
            }
            return nodesCollection;
        }

        /// <summary>
        /// Chains to the two-argument overload with no filter, which reaches GetFromStorage.
        /// </summary>
        public override List<object> Get(object entity)
        {
            return Get(entity, null);
        }
        /// <summary>
        /// Only a null filter is supported; any other filter object throws before the database is
        /// touched.
        /// </summary>
        public override List<object> Get(object entity, object filterObj)
        {
            if (filterObj == null)
            {
                return Get(entity, null, null);
            }
            else
            {
                throw new NotImplementedException("Filter objects not implemented.");
            }
        }
        public override List<object> Get(Object entity, object filterObj1, object filterObj2)
        {
            // Type check here throws before GetFromStorage would repeat it.
            SQLiteTreeNode node = entity as SQLiteTreeNode;
            if (node == null)
            {
               throw new Exception("Passed entity object is not of SQLiteTreeNode type");
            }
            return GetFromStorage(entity, filterObj1, filterObj2);
        }

        /// <summary>
        /// Get SQLite tree nodes as objects, with their measurement nodes while the call depth is below the lazyness level.
        /// </summary>
        public List<object> GetFromStorage(Object entity, object filterObj1, object filterObj2)
        {
            List<object> nodesCollection = new List<object>();
            IDataReader reader = null;
            // Decides whether the next condition is joined with "where" or "and"; it stays true
            // once the first condition is added.
            bool isWhereConditionApplied = false;

            SQLiteTreeNode node = entity as SQLiteTreeNode;
            if (node == null)
            {
                throw new Exception("Passed entity object is not of SQLiteTreeNode type");
            }

            PersistenceFacade.GetInstance.CallDepth += 1;
            string query = string.Format("select * from {0} ", m_tableName);

            // Example: with only p_parentId = 3 set, the query becomes "select * from
            // tbl_mast_nodes where node_parentid='3' and node_key=" followed by the TreeNode type
            // integer.
            if (node.p_id != null)
            {
                if (!isWhereConditionApplied)
                    query += string.Format("where ");
                else
                    query += string.Format("and ");
                query += string.Format("node_id='{0}' ", node.p_id);
                isWhereConditionApplied = true;
            }
            // An empty name counts as unset, like null.
            if (node.p_name != null && node.p_name != string.Empty)
            {
                if (!isWhereConditionApplied)
                    query += string.Format("where ");
                else
                    query += string.Format("and ");
                // The name is passed through EscapeSql so an embedded quote stays inside the
                // literal.
                query += string.Format("node_name='{0}' ", EscapeSql(node.p_name));
                isWhereConditionApplied = true;
            }
            if (node.p_parentId != null)
            {
                if (!isWhereConditionApplied)
                    query += string.Format("where ");
                else
                    query += string.Format("and ");
                query += string.Format("node_parentid='{0}' ", node.p_parentId);
                isWhereConditionApplied = true;
            }
            if (node.p_order != null)
            {
                if (!isWhereConditionApplied)
                    query += string.Format("where ");
                else
                    query += string.Format("and ");
                query += string.Format("node_order='{0}' ", node.p_order);
                isWhereConditionApplied = true;
            }

            // The node_key condition is always added last, so results are limited to tree nodes
            // even when no entity field is set.
            if (!isWhereConditionApplied)
                query += string.Format("where ");
            else
                query += string.Format("and ");
            query += string.Format("node_key={0};", (int)SQLiteTreeNode.TreeNodeTypes.TreeNode);
            try
            {
                reader = m_sqliteDAL.ExecuteReader(query);
                while (reader.Read())
                {
                    // The variable that held the filter entity is reused for each row's new node.
                    node = new SQLiteTreeNode();

                    node.p_id = System.Convert.ToInt32(reader["node_id"].ToString());
                    node.p_name = reader["node_name"].ToString();
                    node.p_parentId = System.Convert.ToInt32(reader["node_parentid"].ToString());
                    node.p_order = System.Convert.ToInt32(reader["node_order"].ToString());


                    if (PersistenceFacade.GetInstance.CallDepth < PersistenceFacade.GetInstance.LazynessLevel)
                    {
                        SQLiteMeasNode measEntity = new SQLiteMeasNode();
                        measEntity.p_parentId = node.p_id;
                        List<object> measList = PersistenceFacade.GetInstance.Get(measEntity, SQLiteMeasNode.className);
                        foreach (object o in measList)
                        {
                            SQLiteMeasNode nodeMeas = o as SQLiteMeasNode;
                            if (nodeMeas != null)
                            {
                                node.p_measNodes.Add(nodeMeas);
                            }
                        }
                    }
                    nodesCollection.Add(node);
                }
                reader.Close();
            }
            catch (Exception e)
            {
                Log.Instance.LogMsg("Error during execution of GetFromStorage: " + e, Log.Level.Error);
                throw new Exception("Error during execution of GetFromStorage: " + e);
            }
            finally
            {
                if (reader != null) reader.Close();
                PersistenceFacade.GetInstance.CallDepth -= 1;
            }
            return nodesCollection;
        }

        public override object GetFromStorage(Guid guid)
        {
            // GUID lookup always throws for this mapper.
            throw new NotImplementedException("No Get based on GUID (does not exist in SQLite).");
        }

        /// <summary>
        /// Save a SQLiteTreeNode from the built-in SQLite database.
        /// </summary>
        /// <param name="obj">Must be a SQLiteTreeNode</param>
        public override void Set(Object obj)
        {
            SQLiteTreeNode node = obj as SQLiteTreeNode;
            if (node == null)
            {
                Log.Instance.LogMsg("TreeNodeMapper - Passed object is not of SQLiteTreeNode type", Log.Level.Verbose);
                throw new Exception("Passed object is not of SQLiteTreeNode type");
            }

            string query = null;

            try
            {
                // The name goes through EscapeSql; the numeric fields are formatted straight into
                // the SQL text, with node_key quoted.
                query = string.Format(
                    "INSERT INTO {0} (node_name, node_parentid, node_key, node_order) VALUES ('{1}', {2}, '{3}', {4});",
                    m_tableName, EscapeSql(node.p_name), node.p_parentId, node.p_key, node.p_order);

                m_sqliteDAL.ExecuteNonQuery(query, false);
                Log.Instance.LogMsg("TreeNodeMapper - Inserted to DB: " + node.ToString(), Log.Level.Verbose);
            }
            catch (Exception e)
            {
                // The logged and thrown messages both contain the full query text.
                Log.Instance.LogMsg(string.Format("TreeNodeMapper - Exception during query {0}: {1}", query, e.Message), Log.Level.Verbose);
                throw new Exception(string.Format("Exception during query {0}: {1}", query, e.Message));
            }
        }
        /// <summary>
        /// Remove the mapper entity in the underlying sql base..
        /// </summary>
        /// <param name="obj">The SQLiteTreeNode entity to remove</param>
        public override void Remove(Object obj, bool isRealDelete)
        {
            // Both Remove overloads always throw, whatever isRealDelete says.
            throw new NotImplementedException("No remove implemented for SQLite.");
        }
        public override void Remove(Object obj, Object objFilter, bool isRealDelete)
        {
            throw new NotImplementedException("No remove implemented for SQLite.");
        }

        /// <summary>
        /// A failed drop is only logged as a warning and creation still runs; a failed create is
        /// logged and rethrown to the caller.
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
            string query = null;
            try
            {
                // node_id is the auto-incremented key; node_parentid holds another node's node_id,
                // node_key holds the node type, and node_order holds the position.
                query = string.Format("CREATE TABLE {0} (node_id INTEGER PRIMARY KEY AUTOINCREMENT, node_name varchar(50), node_parentid int, node_key int, node_order int);", m_tableName);
                m_sqliteDAL.ExecuteNonQuery(query, true);
            }
            catch (Exception ex)
            {
                throw new Exception(string.Format("Exception during query {0}: {1}", query, ex.Message));
            }
        }
        public void DropTable()
        {
            string query = null;
            try
            {
                // IF EXISTS makes dropping a missing table a no-op rather than an error.
                query = string.Format("DROP TABLE IF EXISTS {0};", m_tableName);
                m_sqliteDAL.ExecuteNonQuery(query, true);
            }
            catch (Exception ex)
            {
                throw new Exception(string.Format("Exception during remove of table {0}: {1}", query, ex.Message));
            }
        }

        /// <summary>
        /// Closes the SQLiteDAL this mapper owns; later queries go through that same object.
        /// </summary>
        public override void CloseDatabase()
        {
            m_sqliteDAL.CloseDataBase();
        }

        /// <summary>
        /// Mirrors SQLiteMeasNode.className, which the read methods pass to PersistenceFacade.Get
        /// alongside an entity.
        /// </summary>
        public static string className
        {
            get { return m_className; }
        }

        /// <summary>
        /// Doubles each single quote so it stays inside a quoted SQL literal: it's becomes it''s.
        /// Null passes through as null.
        /// </summary>
        private static string EscapeSql(string value)
        {
            return value == null ? null : value.Replace("'", "''");
        }
    }
}
