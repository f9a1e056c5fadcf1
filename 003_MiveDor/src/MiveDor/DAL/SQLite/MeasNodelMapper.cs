using System;
using System.Linq;
using System.Collections.Generic;
using System.Data;
using System.Data.SQLite;
using Persistency.Model;

namespace MiveDor.DAL.SQLite
{
    /// <summary>
    /// Mapper class for the SQLiteMeasNode, which represents a node in the tree.
    /// </summary>
    class MeasNodelMapper : PersistenceLayerMapper
    {
        #region Private Members
        /// <summary>
        /// The SQLiteDAL member is the storage provider interface of the SQLite database
        /// </summary>
        private SQLiteDAL m_sqliteDAL;

        /// <summary>
        /// Name of the table containing the SQLiteMeasNode entities.
        /// </summary>
        private string m_tableName = "tbl_mast_nodes";

        /// <summary>
        /// The name of the class.
        /// </summary>
        private static string m_className = "SQLiteMeasNode";
        #endregion

        #region Constructors
        /// <summary>
        ///     Constructor using the default database.
        /// </summary>
        public MeasNodelMapper()
        {
            m_sqliteDAL = new SQLiteDAL();     
        }


        /// <summary>
        ///     Constructor using the passed database.
        /// </summary>
        public MeasNodelMapper(string database)
        {
            m_sqliteDAL = new SQLiteDAL(database);
        }
        #endregion

        #region Public Methods

        /// <summary>
        /// Retrieves the entities containing the measurements with measurement root-node key from storage.
        /// </summary>
        /// <returns>The list of found entities.</returns>
        public override List<object> Get()
        {
            // Initialize return object
            List<object> entityList = new List<object>();

            SQLiteDataReader reader = null;

            SQLiteMeasNode measNode = null;

            // CallDepth stays raised for the whole call, including the nested
            // PersistenceFacade.Get calls below. This mapper loads details only while the raised
            // depth is below LazynessLevel: with level 2, depth 1 loads them and depth 2 does not.
            PersistenceFacade.GetInstance.CallDepth += 1;
            // Only rows whose node_key is the Measurement node type are read; rows with any other
            // node_key in this table are skipped.
            string query = string.Format("select * from {0} where node_key={1};", m_tableName, (int)SQLiteTreeNode.TreeNodeTypes.Measurement);

            try
            {
                // Query nodes table
                reader = m_sqliteDAL.ExecuteReader(query);

                // Create list to return
                while (reader.Read())
                {
                    // Create new node object
                    measNode = new SQLiteMeasNode();

                    // Set fields
                    measNode.p_id = Convert.ToInt32(reader["node_id"].ToString());
                    // A NULL name becomes an empty string here, not null.
                    measNode.p_name = reader["node_name"].ToString();
                    // A NULL parent id or order gives an empty string, so Convert.ToInt32 throws
                    // FormatException, which is caught and rewrapped below.
                    measNode.p_parentId = Convert.ToInt32(reader["node_parentid"].ToString());
                    measNode.p_order = Convert.ToInt32(reader["node_order"].ToString());

                    // At or above LazynessLevel, nodes are returned with id, name, parent and
                    // order only, and all measurement lists stay empty.
                    if (PersistenceFacade.GetInstance.CallDepth < PersistenceFacade.GetInstance.LazynessLevel)
                    {
                        // Get details of the category
                        List<object> detailList = PersistenceFacade.GetInstance.Get(new CategoryDetail { p_nodeId = measNode.p_id }, CategoryDetail.className);
                        // When there is no detail row, a blank CategoryDetail is used: p_softId is
                        // overwritten with its default and the switch falls through to default.
                        // GetFromStorage instead leaves p_softId untouched in that case.
                        CategoryDetail categoryDetail = detailList.Count() > 0 ? (CategoryDetail)detailList[0] : new CategoryDetail();
                        measNode.p_softId = categoryDetail.p_softId;

                        // Get relevant measurement data, depending on node type
                        switch (categoryDetail.p_softId)
                        {
                            // A US Basic measurement
                            case "0x0201": // THK
                            case "0x0202": // THK
                            case "0x0203": // THK
                            case "0x0204": // THK
                            case "0x0205": // THK
                            case "0x0206": // THK
                            case "0x0207": // THK
                            case "0x0208": // THK
                            case "0x020A": // THK
                            case "0x020B": // THK
                            case "0x020C": // THK
                            case "0x020D": // THK
                            case "0x020E": // THK
                            case "0x020F": // THK
                            case "0x0210": // THK
                            case "0x0211": // THK
                                USBasicMeas usBasic = new USBasicMeas { p_nodeId = measNode.p_id };
                                // OfType keeps only USBasicMeas results; anything else returned by
                                // the facade is dropped.
                                measNode.p_usBasicList.AddRange(PersistenceFacade.GetInstance.Get(usBasic, USBasicMeas.className).OfType<USBasicMeas>());
                                break;

                            // A US Config measurement
                            case "0x0301": // THK & CR
                            case "0x0302": // THK & CR
                            case "0x0303": // THK & CR
                            case "0x0304": // THK & CR
                            case "0x0305": // THK & CR
                            case "0x0306": // THK & CR
                            case "0x0307": // THK & CR
                            case "0x0308": // THK & CR
                            case "0x030A": // THK & CR
                            case "0x030B": // THK & CR
                            case "0x030C": // THK & CR
                            case "0x030D": // THK & CR
                            case "0x030E": // THK & CR
                            case "0x030F": // THK & CR
                            case "0x0310": // THK & CR
                            case "0x0401": // THK & CR
                            case "0x0402": // THK & CR
                            case "0x0403": // THK & CR
                            case "0x0404": // THK & CR
                            case "0x0405": // THK & CR - Multi-echo
                            case "0x0408": // THK & CR
                            case "0x040A": // THK & CR
                            case "0x040C": // THK & CR
                            case "0x040D": // THK & CR
                            case "0x040E": // THK & CR
                            case "0x040F": // THK & CR - Multi-echo
                            case "0x0410": // THK & CR
                            // The TOFD ids load into the extended list, together with the THK & CR
                            // ids above.
                            case "0x0311": // TOFD
                            case "0x0411": // TOFD
                                USExtendedMeas usExtended = new USExtendedMeas { p_nodeId = measNode.p_id };
                                measNode.p_usExtendedList.AddRange(PersistenceFacade.GetInstance.Get(usExtended, USExtendedMeas.className).OfType<USExtendedMeas>());
                                break;

                            // A RPM measurement
                            case "0x0801":
                            case "0x0802":
                                RpmMeas rpmMeas= new RpmMeas { p_nodeId = measNode.p_id };
                                measNode.p_RpmList.AddRange(PersistenceFacade.GetInstance.Get(rpmMeas, RpmMeas.className).OfType<RpmMeas>());
                                break;

                            // A Temperature measurement
                            case "0x0901":
                            case "0x0902":
                            case "0x0903":
                                TemperatureMeas temperatureMeas = new TemperatureMeas { p_nodeId = measNode.p_id };
                                measNode.p_TempList.AddRange(PersistenceFacade.GetInstance.Get(temperatureMeas, TemperatureMeas.className).OfType<TemperatureMeas>());
                                break;

                            // A MFL measurement
                            case "0x0A01":
                            case "0x0A02":
                            case "0x0A03":
                            case "0x0A04":
                            case "0x0A05":
                                MFLMeas mflMeas = new MFLMeas { p_nodeId = measNode.p_id };
                                measNode.p_MFLList.AddRange(PersistenceFacade.GetInstance.Get(mflMeas, MFLMeas.className).OfType<MFLMeas>());
                                break;

                            // A humidity measurement
                            case "0x0B01":
                                HumidityMeas humidityMeas = new HumidityMeas { p_nodeId = measNode.p_id };
                                measNode.p_HumidityList.AddRange(PersistenceFacade.GetInstance.Get(humidityMeas, HumidityMeas.className).OfType<HumidityMeas>());
                                break;

                            // A Accelerometer basic measurement
                            case "0x0C01":
                            case "0x0C02":
                                AcceleroBasicMeas accelBasicMeas = new AcceleroBasicMeas { p_nodeId = measNode.p_id };
                                measNode.p_AccBasicList.AddRange(PersistenceFacade.GetInstance.Get(accelBasicMeas, AcceleroBasicMeas.className).OfType<AcceleroBasicMeas>());
                                break;

                            // A Accelerometer extended measurement
                            case "0x0E01": // Triaxial
                            case "0x0E02":
                                AcceleroExtendedMeas accelXMeas = new AcceleroExtendedMeas { p_nodeId = measNode.p_id };
                                measNode.p_AccExtendedList.AddRange(PersistenceFacade.GetInstance.Get(accelXMeas, AcceleroExtendedMeas.className).OfType<AcceleroExtendedMeas>());
                                break;
                                
                            // Unknown soft ids keep the node, with empty measurement lists.
                            default:
                                break;
                        }
                    }
                    // Every matching row is added, whether or not its details were loaded.
                    entityList.Add(measNode);
                }
                reader.Close();
            }
            catch (Exception e)
            {            
                // As in the other mappers, the error is logged and rethrown as a plain Exception
                // carrying the inner text; the original type is lost.
                SingletonLogger.Logger.Log.Instance.LogMsg("Error during execution of GetFromStorage: " + e, SingletonLogger.Logger.Log.Level.Error);
                throw new Exception("Error during execution of GetFromStorage: " + e);
            }
            finally
            {    
                // Close reader
                if (reader != null)
                {                 
                    reader.Close();
                }

                PersistenceFacade.GetInstance.CallDepth -= 1;    
            }
            return entityList;
        }

        /// <summary>
        ///     Gets composition of the passed node "entity" which does not contain the passed filter object.
        /// </summary>
        /// <param name="entity">Node to get from storage.</param>
        /// <returns>Node composition matching the filter.</returns>
        public override List<object> Get(object entity)
        {
            // Forwards with no filter.
            return this.Get(entity, null);                        
        }

        /// <summary>
        ///     Gets composition of the node "entity" which does not contain the passed filter object.
        /// </summary>
        /// <param name="entity">Node to get from storage.</param>
        /// <param name="filterObj">Filter object (optional).</param>
        /// <returns>Node composition matching the filter.</returns>
        public override List<object> Get(object entity, object filterObj)
        {
            // Currently we don't want to have filter objects.
            if (filterObj == null)
            {
                // Only a null filter is accepted; any other value throws NotImplementedException.
                return this.Get(entity, null, null);
            }
            else
            {
                throw new NotImplementedException("Filter objects not implemented.");
            }
        }

        /// <summary>
        ///     Gets composition of the node "entity" which does not contain the passed filter objects.
        /// </summary>
        /// <param name="entity">Note to get from storage.</param>
        /// <param name="filterObj1">First filter object.</param>
        /// <param name="filterObj2">Second filter object.</param>
        /// <returns>Node composition matching the filters.</returns>
        public override List<object> Get(object entity, object filterObj1, object filterObj2)
        {
            // A null entity, or one of another type, throws here. GetFromStorage repeats the check
            // because it is public and can be called directly.
            SQLiteMeasNode node = entity as SQLiteMeasNode;
            if (node == null)
            {
                throw new Exception("Passed entity object is not of SQLiteMeasNode type");
            }

            return this.GetFromStorage(entity, filterObj1, filterObj2);
        }

        /// <summary>
        ///     Gets the measurement nodes matching the set fields of the passed node from storage.
        /// </summary>
        /// <param name="entity">Node whose set fields are used as filter.</param>
        /// <param name="filterObj1">Not used.</param>
        /// <param name="filterObj2">Not used.</param>
        /// <returns>The list of found nodes.</returns>
        public List<object> GetFromStorage(object entity, object filterObj1, object filterObj2)
        {
            // Initialize return object
            List<object> entityList = new List<object>();
            IDataReader reader = null;
            // True once "where" has been written; every later condition is then joined with "and".
            bool bFirstFilter = false;

            SQLiteMeasNode node = entity as SQLiteMeasNode;
            if (node == null)
            {
                throw new Exception("Passed entity object is not of SQLiteMeasNode type");
            }

            PersistenceFacade.GetInstance.CallDepth += 1;

            // Select all
            string query = string.Format("select * from {0} ", m_tableName);

            // Add default filter settings
            if (node.p_id != null)
            {
                if (!bFirstFilter)
                {
                    query += string.Format("where ");
                }
                else
                {
                    query += string.Format("and ");
                }
                // The value is quoted, but node_id's INTEGER affinity makes SQLite compare it as a
                // number. The other numeric filters below work the same way.
                query += string.Format("node_id='{0}' ", node.p_id);
                bFirstFilter = true;
            }

            // An empty name counts as unset and adds no condition. Quotes in the name are doubled
            // by EscapeSql so they stay inside the literal.
            if (node.p_name != null && node.p_name != String.Empty)
            {
                if (!bFirstFilter)
                {
                    query += string.Format("where ");
                }
                else
                {
                    query += string.Format("and ");
                }
                query += string.Format("node_name='{0}' ", EscapeSql(node.p_name));
                bFirstFilter = true;
            }
            if (node.p_parentId != null)
            {
                if (!bFirstFilter)
                {
                    query += string.Format("where ");
                }
                else
                {
                    query += string.Format("and ");
                }
                query += string.Format("node_parentid='{0}' ", node.p_parentId);
                bFirstFilter = true;
            }
            if (node.p_order != null)
            {
                if (!bFirstFilter)
                {
                    query += string.Format("where ");
                }
                else
                {
                    query += string.Format("and ");
                }
                query += string.Format("node_order='{0}' ", node.p_order);
                bFirstFilter = true;
            }

            // The node_key condition is always appended. For example, with only p_parentId 7 set,
            // the query is "select * from tbl_mast_nodes where node_parentid='7' and node_key=…;".
            if (!bFirstFilter)
            {
                query += string.Format("where ");
            }
            else
            {
                query += string.Format("and ");
            }
            query += string.Format("node_key={0};", (int)SQLiteTreeNode.TreeNodeTypes.Measurement); 

            try
            {
                // Query nodes table
                reader = m_sqliteDAL.ExecuteReader(query);

                // Create list to return
                while (reader.Read())
                {
                    // Create new measurement node
                    node = new SQLiteMeasNode();

                    // Set fields for all node types
                    node.p_id = Convert.ToInt32(reader["node_id"].ToString());
                    node.p_name = reader["node_name"].ToString();
                    node.p_parentId = Convert.ToInt32(reader["node_parentid"].ToString());
                    node.p_order = Convert.ToInt32(reader["node_order"].ToString());

                    // Same lazyness rule as in Get(): details load only while CallDepth, including
                    // this call's increment, is below LazynessLevel.
                    if (PersistenceFacade.GetInstance.CallDepth < PersistenceFacade.GetInstance.LazynessLevel)
                    {
                        // Get details of the node
                        List<object> detailList = PersistenceFacade.GetInstance.Get(new CategoryDetail { p_nodeId = node.p_id }, CategoryDetail.className);
                        // Unlike Get(), a node without a detail row keeps whatever p_softId the
                        // new object has and loads no measurements.
                        if (detailList.Count() > 0)
                        {
                            CategoryDetail categoryDetail = (CategoryDetail)detailList[0];
                            node.p_softId = categoryDetail.p_softId;

                            // Get relevant measurement data, depending on node type
                            switch (categoryDetail.p_softId)
                            {
                                // A US Basic measurement
                                case "0x0201": // THK
                                case "0x0202": // THK
                                case "0x0203": // THK
                                case "0x0204": // THK
                                case "0x0205": // THK
                                case "0x0206": // THK
                                case "0x0207": // THK
                                case "0x0208": // THK
                                case "0x020A": // THK
                                case "0x020B": // THK
                                case "0x020C": // THK
                                case "0x020D": // THK
                                case "0x020E": // THK
                                case "0x020F": // THK
                                case "0x0210": // THK
                                case "0x0211": // THK
                                    USBasicMeas usBasic = new USBasicMeas { p_nodeId = node.p_id };
                                    List<object> usBasicList = PersistenceFacade.GetInstance.Get(usBasic, USBasicMeas.className);
                                    // The as-cast drops results of any other type, with the same
                                    // effect as OfType in Get().
                                    foreach (object obj in usBasicList)
                                    {
                                        USBasicMeas garraLiaData = obj as USBasicMeas;
                                        if (garraLiaData != null)
                                        {
                                            node.p_usBasicList.Add(garraLiaData);
                                        }
                                    }
                                    break;

                                // A US Config measurement
                                case "0x0301": // THK & CR
                                case "0x0302": // THK & CR
                                case "0x0303": // THK & CR
                                case "0x0304": // THK & CR
                                case "0x0305": // THK & CR
                                case "0x0306": // THK & CR
                                case "0x0307": // THK & CR
                                case "0x0308": // THK & CR
                                case "0x030A": // THK & CR, Multi-echo
                                case "0x030B": // THK & CR
                                case "0x030C": // THK & CR
                                case "0x030D": // THK & CR - Multi-echo
                                case "0x030E": // THK & CR
                                case "0x030F": // THK & CR - Multi-echo
                                case "0x0310": // THK & CR
                                case "0x0401": // THK & CR
                                case "0x0402": // THK & CR
                                case "0x0403": // THK & CR
                                case "0x0404": // THK & CR
                                case "0x0405": // THK & CR - Multi-echo
                                case "0x0408": // THK & CR
                                case "0x040A": // THK & CR, Multi-echo
                                case "0x040C": // THK & CR
                                case "0x040D": // THK & CR - Multi-echo
                                case "0x040E": // THK & CR
                                case "0x040F": // THK & CR - Multi-echo
                                case "0x0410": // THK & CR
                                case "0x0311": // TOFD
                                case "0x0411": // TOFD
                                    USExtendedMeas usExtended = new USExtendedMeas { p_nodeId = node.p_id };
                                    List<object> usExList = PersistenceFacade.GetInstance.Get(usExtended, USExtendedMeas.className);
                                    foreach (object obj in usExList)
                                    {
                                        USExtendedMeas garraLiaData = obj as USExtendedMeas;
                                        if (garraLiaData != null)
                                        {
                                            node.p_usExtendedList.Add(garraLiaData);
                                        }
                                    }
                                    break;

                                // A RPM measurement
                                case "0x0801":
                                case "0x0802":
                                    RpmMeas rpmMeas = new RpmMeas { p_nodeId = node.p_id };
                                    List<object> rpmList = PersistenceFacade.GetInstance.Get(rpmMeas, RpmMeas.className);
                                    foreach (object obj in rpmList)
                                    {
                                        RpmMeas garraLiaData = obj as RpmMeas;
                                        if (garraLiaData != null)
                                        {
                                            node.p_RpmList.Add(garraLiaData);
                                        }
                                    }
                                    break;

                                // A Temperature measurement
                                case "0x0901":
                                case "0x0902":
                                case "0x0903":
                                    TemperatureMeas tempMeas = new TemperatureMeas { p_nodeId = node.p_id };
                                    List<object> tempList = PersistenceFacade.GetInstance.Get(tempMeas, TemperatureMeas.className);
                                    foreach (object obj in tempList)
                                    {
                                        TemperatureMeas garraLiaData = obj as TemperatureMeas;
                                        if (garraLiaData != null)
                                        {
                                            node.p_TempList.Add(garraLiaData);
                                        }
                                    }
                                    break;

                                // A MFL measurement
                                case "0x0A01":
                                case "0x0A02":
                                case "0x0A03":
                                case "0x0A04":
                                case "0x0A05":
                                    MFLMeas mflMeas = new MFLMeas { p_nodeId = node.p_id };
                                    List<object> mflList = PersistenceFacade.GetInstance.Get(mflMeas, MFLMeas.className);
                                    foreach (object obj in mflList)
                                    {
                                        MFLMeas garraLiaData = obj as MFLMeas;
                                        if (garraLiaData != null)
                                        {
                                            node.p_MFLList.Add(garraLiaData);
                                        }
                                    }
                                    break;

                                // A humidity measurement
                                case "0x0B01":
                                    HumidityMeas humidityMeas = new HumidityMeas { p_nodeId = node.p_id };
                                    List<object> humidityList = PersistenceFacade.GetInstance.Get(humidityMeas, HumidityMeas.className);
                                    foreach (object obj in humidityList)
                                    {
                                        HumidityMeas garraLiaData = obj as HumidityMeas;
                                        if (garraLiaData != null)
                                        {
                                            node.p_HumidityList.Add(garraLiaData);
                                        }
                                    }
                                    break;

                                // A Accelerometer basic measurement
                                case "0x0C01":
                                case "0x0C02":
                                    AcceleroBasicMeas accelBasicMeas = new AcceleroBasicMeas { p_nodeId = node.p_id };
                                    List<object> accelBasicList = PersistenceFacade.GetInstance.Get(accelBasicMeas, AcceleroBasicMeas.className);
                                    foreach (object obj in accelBasicList)
                                    {
                                        AcceleroBasicMeas garraLiaData = obj as AcceleroBasicMeas;
                                        if (garraLiaData != null)
                                        {
                                            node.p_AccBasicList.Add(garraLiaData);
                                        }
                                    }
                                    break;

                                // A Accelerometer extended measurement
                                case "0x0E01": // Triaxial
                                case "0x0E02":
                                    AcceleroExtendedMeas accelXMeas = new AcceleroExtendedMeas { p_nodeId = node.p_id };
                                    List<object> accelXList = PersistenceFacade.GetInstance.Get(accelXMeas, AcceleroExtendedMeas.className);
                                    foreach (object obj in accelXList)
                                    {
                                        AcceleroExtendedMeas garraLiaData = obj as AcceleroExtendedMeas;
                                        if (garraLiaData != null)
                                        {
                                            node.p_AccExtendedList.Add(garraLiaData);
                                        }
                                    }
                                    break;

                                // Unknown soft ids keep the node with empty measurement lists.
                                default:
                                    break;
                            }
                        }                  
                    }
                    // Set next data in list
                    entityList.Add(node);
                }
                // The finally block closes the reader again, so it is closed on both the normal
                // path and the error path.
                reader.Close();
            }
            catch (Exception e)
            {
                SingletonLogger.Logger.Log.Instance.LogMsg("Error during execution of GetFromStorage: " + e, SingletonLogger.Logger.Log.Level.Error);
                // The error is logged at Error level and rethrown as a plain Exception whose
                // message carries the full inner text.
                throw new Exception("Error during execution of GetFromStorage: " + e);
            }
            finally
            {
                // Close reader
                if (reader != null)
                {
                    reader.Close();
                }

                // This decrement balances the increment made before the query, whatever happened
                // in between.
                PersistenceFacade.GetInstance.CallDepth -= 1;
            }

            return entityList;
        }

        /// <summary>
        ///     Empty get method (required by means of abstract class/interface).
        /// </summary>
        /// <param name="guid">INTERNAL ONLY. DO NOT USE. WILL BE IGNORED.</param>
        public override object GetFromStorage(Guid guid)
        {
            // GUID lookups always throw; nodes are keyed only by the integer node_id.
            throw new NotImplementedException("No Get based on GUID (does not exist in SQLite).");
        }

        /// <summary>
        ///     Saves the entity to the data store.
        /// </summary>
        /// <param name="obj">The object to be saved.</param>
        public override void Set(object obj)
        {
            // Cast object to correct type
            SQLiteMeasNode node = obj as SQLiteMeasNode;
            // Null, or an object of another type, throws before anything is written.
            if (node == null)
            {
                throw new Exception("Passed object is not of SQLiteMeasNode type");
            }

            string query = null;

            try
            {
                int id = 0;
                // node_id is left out so AUTOINCREMENT assigns it. p_parentId, p_key and p_order
                // must be set, because they are formatted unquoted and a null one becomes empty
                // text. A null name is stored as an empty string.
                query = string.Format("INSERT INTO {0} (node_name, node_parentid, node_key, node_order) VALUES ('{1}', {2}, {3}, {4});",
                            m_tableName, EscapeSql(node.p_name), node.p_parentId, node.p_key, node.p_order);

                // The generated node_id is returned through id, and the next line copies it onto
                // the passed node.
                m_sqliteDAL.ExecuteNonQuery(query, true, ref id);

                // Retrieve the id of the inserted row and store it in original object
                node.p_id = id;

                // Store measurement detail information
                CategoryDetail categoryDetail = new CategoryDetail { p_nodeId = node.p_id, p_softId = node.p_softId };
                // The detail row is written only after the insert so it can carry the new node_id.
                // If it fails, the error goes through the same catch, after the node insert has
                // already run.
                PersistenceFacade.GetInstance.Set(categoryDetail);

                SingletonLogger.Logger.Log.Instance.LogMsg("SQLiteTreeNodeMapper - node inserted to DB " + node.ToString(), SingletonLogger.Logger.Log.Level.Verbose);
            }
            catch (Exception e)
            {
                // Only e.Message is kept, together with the full statement text.
                throw new Exception(string.Format("Exception during query {0}: {1}", query, e.Message));
            }
        }

        /// <summary>
        ///     Removes the entity from the data store.
        /// </summary>
        /// <param name="obj">Object to be removed.</param>
        /// <param name="isRealDelete">"Real" delete or only a flag to set "IsActive"?</param>
        public override void Remove(object obj, bool isRealDelete)
        {
            throw new NotImplementedException("No remove implemented for SQLite.");
        }

        /// <summary>
        ///     Removes the entity from the data store. (Internal use only).
        /// </summary>
        /// <param name="obj">INTERNAL ONLY. DO NOT USE. WILL BE IGNORED.</param>
        /// <param name="objFilter">INTERNAL ONLY. DO NOT USE. WILL BE IGNORED.</param>
        /// <param name="isRealDelete">INTERNAL ONLY. DO NOT USE. WILL BE IGNORED.</param>
        public override void Remove(object obj, object objFilter, bool isRealDelete)
        {
            throw new NotImplementedException("No remove implemented for SQLite.");
        }

        /// <summary>
        ///     Checks if the table exists and drop it if yes. Then, recreate it.
        /// </summary>
        public override void RecreateTable()
        {
            try
            {
                // A failed drop is only logged as a warning, so the create step is always
                // attempted.
                this.DropTable();
            }
            catch (Exception e)
            {
                SingletonLogger.Logger.Log.Instance.LogMsg(e.Message, SingletonLogger.Logger.Log.Level.Warning);
            }

            try
            {
                this.CreateTable();
            }
            catch (Exception e)
            {
                SingletonLogger.Logger.Log.Instance.LogMsg(e.Message, SingletonLogger.Logger.Log.Level.Error);
                // A failed create is logged at Error level and passed on to the caller.
                throw e;
            }
        }

        /// <summary>
        ///     Creates the table in the data store. Exception if it creation fails.
        /// </summary>
        public void CreateTable()
        {
            string query = null;

            try
            {
                // Without IF NOT EXISTS this throws when the table already exists. SQLite does not
                // enforce the 50 in varchar(50), so longer names are stored whole.
                query = string.Format(
                    "CREATE TABLE {0} (node_id INTEGER PRIMARY KEY AUTOINCREMENT, node_name varchar(50), node_parentid int, node_key int, node_order int);",
                    m_tableName);

                m_sqliteDAL.ExecuteNonQuery(query, true);
            }
            catch (Exception e)
            {
                throw new Exception(
                    string.Format("Exception during query {0}: {1}", query, e.Message));
            }
        }

        /// <summary>
        ///     Drops the table from the data store. Exception if it does not exist or drop fails.
        /// </summary>
        public void DropTable()
        {
            string query = null;

            try
            {
                // With IF EXISTS, a missing table is no error; only engine failures throw here.
                query = string.Format("DROP TABLE IF EXISTS {0};", m_tableName);

                m_sqliteDAL.ExecuteNonQuery(query, true);                
            }
            catch (Exception e)
            {
                throw new Exception(string.Format("Exception during remove of table {0}: {1}",
                    query, e.Message));
            }
        }

        /// <summary>
        /// Closes the database connection of all database connections.
        /// </summary>
        public override void CloseDatabase()
        {
            this.m_sqliteDAL.CloseDataBase(); 
        }
        #endregion

        #region Private Methods
        /// <summary>
        ///     Escapes single quotes in a text value used inside a quoted SQL literal.
        /// </summary>
        private static string EscapeSql(string value)
        {
            // Each quote is doubled so it stays inside a quoted literal, for example it's becomes
            // it''s. A null value is returned as null.
            return value == null ? null : value.Replace("'", "''");
        }
        #endregion

        #region Public Properties
        /// <summary>
        ///     Readability class name property for source code convenience.
        /// </summary>
        public static string className
        {
            get
            {
                return m_className;
            }
        }
        #endregion
    }
}
