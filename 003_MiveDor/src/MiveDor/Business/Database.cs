/*
 * Builds and seeds the local SQLite database, and chooses which versioned persistence layer the
 * shared PersistenceFacade uses. GetPersistenceLayer reads device and PC information rows from the
 * current store and derives a schema version from 6 to 9. It then sets
 * PersistenceFacade.GetInstance.Type and keeps that version in _CurrentDbVersion.
 * CreateCleanDatabase recreates the store, runs the Add methods in a fixed order through the same
 * facade singleton, and closes the database. Sensor seeding reads an embedded XML resource whose
 * variant depends on the layer type already chosen, so layer selection must come before seeding.
 */
namespace MiveDor.Business
{
    using MiveDor.DAL;
    using MiveDor.Device;
    using MiveDor.License;
    using SingletonLogger.Logger;
    using System;
    using System.IO;
    using System.Reflection;
    using System.Xml;

    public static class Database
    {
        /// <summary>
        /// Schema version picked by the most recent layer selection; it stays 0 until
        /// GetPersistenceLayer runs, and AddPCInformation stores it as the database's SQLite
        /// version.
        /// </summary>
        private static int _CurrentDbVersion;
        /// <summary>
        /// Inserts fifteen fixed narrative messages in the order listed, one Set call each.
        /// </summary>
        public static void AddNarratives()
        {
            PersistenceFacade.GetInstance.Set(new Persistency.Model.Narrative{
                m_message = "Abnormal vibration"
            });
            PersistenceFacade.GetInstance.Set(new Persistency.Model.Narrative{
                m_message = "Abnormal temperature"
            });
            PersistenceFacade.GetInstance.Set(new Persistency.Model.Narrative {
                m_message = "Abnormal noise"
            });
            PersistenceFacade.GetInstance.Set(new Persistency.Model.Narrative {
                m_message = "Over greased"
            });
            PersistenceFacade.GetInstance.Set(new Persistency.Model.Narrative {
                m_message = "Lubrication needed"
            });
            PersistenceFacade.GetInstance.Set(new Persistency.Model.Narrative {
                m_message = "Electrical defect"
            });
            PersistenceFacade.GetInstance.Set(new Persistency.Model.Narrative {
                m_message = "Fixation defect"
            });
            PersistenceFacade.GetInstance.Set(new Persistency.Model.Narrative {
                m_message = "Belt wear"
            });
            PersistenceFacade.GetInstance.Set(new Persistency.Model.Narrative {
                m_message = "Coupling wear"
            });
            PersistenceFacade.GetInstance.Set(new Persistency.Model.Narrative {
                m_message = "Oil level"
            });
            PersistenceFacade.GetInstance.Set(new Persistency.Model.Narrative {
                m_message = "Defective operation"
            });
            PersistenceFacade.GetInstance.Set(new Persistency.Model.Narrative {
                m_message = "Leakage"
            });
            PersistenceFacade.GetInstance.Set(new Persistency.Model.Narrative {
                m_message = "Air leak"
            });
            PersistenceFacade.GetInstance.Set(new Persistency.Model.Narrative {
                m_message = "Steam leak"
            });
            PersistenceFacade.GetInstance.Set(new Persistency.Model.Narrative {
                m_message = "Vacuum leak"
            });
        }

        /// <summary>
        /// Writes one root tree entry of the Database kind, followed by MAX_NODES (500) entries of
        /// the TreeNode kind.
        /// </summary>
        public static void AddNodes()
        {
            // The root carries a fixed parent id and order 0, while each child written below is
            // given parent id 1.
            PersistenceFacade.GetInstance.Set(new Persistency.Model.SQLiteTreeNode
            {
                p_name = "NodeTree",
                p_parentId = 931926,
                p_key = (int)Persistency.Model.SQLiteTreeNode.TreeNodeTypes.Database,
                p_order = 0
            });
            // Child names count from 1 while their order counts from 0: the first pass writes
            // Node1 with order 0, and the last writes Node500 with order 499.
            for (int i = 0; i < MAX_NODES; i++)
            {
                PersistenceFacade.GetInstance.Set(new Persistency.Model.SQLiteTreeNode
                {
                    p_name = string.Format("Node{0}", i + 1),
                    p_parentId = 1,
                    p_key = (int)Persistency.Model.SQLiteTreeNode.TreeNodeTypes.TreeNode,
                    p_order = i
                });
            }
        }

        /// <summary>
        /// Seeds a single operator named "default".
        /// </summary>
        public static void AddOperator()
        {
            PersistenceFacade.GetInstance.Set(new Persistency.Model.Operator{
                m_name = "default"
            });
        }

        /// <summary>
        /// Records the assembly's major and minor version, the current local time, the licence
        /// serial and _CurrentDbVersion, so it must run after a layer has been selected;
        /// CreateCleanDatabase calls it last for that reason.
        /// </summary>
        public static void AddPCInformation()
        {
            Persistency.Model.PcInformation information = new Persistency.Model.PcInformation();
            information.MajorVersion = Assembly.GetExecutingAssembly().GetName().Version.Major;
            information.MinorVersion = Assembly.GetExecutingAssembly().GetName().Version.Minor;
            information.Spare = 0;
            information.UploadDate = DateTime.Now;
            information.SQLiteVersion = _CurrentDbVersion;
            information.SerialNumber = LicenseLogic.p_Serial;
            // A second PcInformation is built from the first one's fields, and that copy is the
            // one stored.
            PersistenceFacade.GetInstance.Set(new Persistency.Model.PcInformation{
                MajorVersion = information.MajorVersion,
                MinorVersion = information.MinorVersion,
                SerialNumber = information.SerialNumber,
                Spare = information.Spare,
                SQLiteVersion = information.SQLiteVersion,
                UploadDate = information.UploadDate
            });
        }

        /// <summary>
        /// Creates one Sensor per Sensor element of the embedded XML and links it to the
        /// SensorGroup whose key matches its SensorGroupID, so AddSensorTypes must have stored
        /// those groups first.
        /// </summary>
        public static void AddSensors()
        {
            Stream input = null;
            // Only the empty version 6 layer uses its own resource; every other layer type,
            // including SQLiteEmpty and the empty version 7 and 8 layers, reads the default one.
            switch (PersistenceFacade.GetInstance.Type)
            {
                case PersistenceLayerFactory.PersistenceLayerType.SQLiteEmptyVersion6:
                    input = Assembly.GetExecutingAssembly().GetManifestResourceStream("MiveDor.Resources.Sensors.v6.xml");
                    break;

                default:
                    input = Assembly.GetExecutingAssembly().GetManifestResourceStream("MiveDor.Resources.Sensors.xml");
                    break;
            }
            XmlDocument document = new XmlDocument();
            StreamReader reader = new StreamReader(input);
            document.LoadXml(reader.ReadToEnd());
            reader.Close();
            // "//Sensor" matches Sensor elements at any depth in the document.
            foreach (XmlNode node in document.SelectNodes("//Sensor"))
            {
                Persistency.Model.SensorGroup sensorGroup = new Persistency.Model.SensorGroup {
                    p_key = int.Parse(node.SelectSingleNode("SensorGroupID").InnerText)
                };
                // Get returns the matching groups and only the first is used; with no match,
                // indexing [0] throws and stops the seeding, and int.Parse throws on a non-numeric
                // SensorGroupID.
                sensorGroup = (Persistency.Model.SensorGroup) PersistenceFacade.GetInstance.Get(sensorGroup, Persistency.Model.SensorGroup.className)[0];
                // m_typeid takes the stored group's database id, not its XML key; p_id.Value
                // throws if the fetched group has no id.
                PersistenceFacade.GetInstance.Set(new Persistency.Model.Sensor { 
                    m_typeid = sensorGroup.p_id.Value,
                    m_name = node.SelectSingleNode("SensorName").InnerText,
                    m_softid = node.SelectSingleNode("SoftID").InnerText,
                    m_hardid = node.SelectSingleNode("HardID").InnerText
                });
            }
        }

        /// <summary>
        /// Stores one SensorGroup per SensorGroup element, taking name, unit and integer key from
        /// its child elements; it chooses its resource the same way AddSensors does.
        /// </summary>
        public static void AddSensorTypes()
        {
            Stream input = null;
            switch (PersistenceFacade.GetInstance.Type)
            {
                case PersistenceLayerFactory.PersistenceLayerType.SQLiteEmptyVersion6:
                    input = Assembly.GetExecutingAssembly().GetManifestResourceStream("MiveDor.Resources.Sensors.v6.xml");
                    break;

                default:
                    input = Assembly.GetExecutingAssembly().GetManifestResourceStream("MiveDor.Resources.Sensors.xml");
                    break;
            }
            XmlDocument document = new XmlDocument();
            StreamReader reader = new StreamReader(input);
            document.LoadXml(reader.ReadToEnd());
            reader.Close();
            // A missing child element makes SelectSingleNode return null, and the InnerText access
            // then throws.
            foreach (XmlNode node in document.SelectNodes("//SensorGroup"))
            {
                PersistenceFacade.GetInstance.Set(new Persistency.Model.SensorGroup { 
                    p_name = node.SelectSingleNode("SensorGroupName").InnerText,
                    p_unit = node.SelectSingleNode("SensorGroupUnit").InnerText,
                    p_key = int.Parse(node.SelectSingleNode("SensorGroupID").InnerText)
                });
            }
        }

        /// <summary>
        /// Copies until Read returns 0, the end of input, and writes exactly the count read each
        /// time so a short final read is not padded; neither stream is flushed or closed here.
        /// </summary>
        public static void CopyStream(Stream input, Stream output)
        {
            // 0x8000 gives 32,768-byte chunks.
            byte[] buffer = new byte[0x8000];
            while (true)
            {
                int count = input.Read(buffer, 0, buffer.Length);
                if (count <= 0)
                {
                    return;
                }
                output.Write(buffer, 0, count);
            }
        }

        /// <summary>
        /// Builds a fresh database in this order: select an empty layer, recreate the store, seed
        /// it, then close. Sensor groups must come before sensors because sensors look groups up,
        /// and PC information comes last, after _CurrentDbVersion is set. With _forceLastVersion
        /// true, the full SQLite layer at version 9 is used without reading the existing store.
        /// </summary>
        public static void CreateCleanDatabase(bool _forceLastVersion)
        {
            Log.Instance.LogMsg("Start CreateCleanDatabase", Log.Level.Verbose);
            GetCleanDatabaseLayer(_forceLastVersion);
            PersistenceFacade.GetInstance.RecreateDatabase();
            AddOperator();
            AddNarratives();
            AddNodes();
            AddSensorTypes();
            AddSensors();
            AddPCInformation();
            PersistenceFacade.GetInstance.CloseDatabase();
            Log.Instance.LogMsg("End CreateCleanDatabase", Log.Level.Verbose);
        }

        public static void CreateCleanOldDatabase()
        {
            Log.Instance.LogMsg("Start CreateCleanDatabase", Log.Level.Verbose);
        }

        /// <summary>
        /// Selects an empty layer for a clean rebuild.
        /// </summary>
        public static void GetCleanDatabaseLayer(bool _forceLastVersion)
        {
            GetPersistenceLayer(true, _forceLastVersion);
        }

        /// <summary>
        /// Selects a layer for opening the existing store, with version detection and no forcing.
        /// </summary>
        public static void GetDatabaseLayer()
        {
            GetPersistenceLayer(false);
        }

        private static void GetPersistenceLayer(bool CleanDatabase)
        {
            GetPersistenceLayer(CleanDatabase, false);
        }

        /// <summary>
        /// Chooses the layer type from stored information. Example: a kernel version of 950 gives
        /// dbVersion 6, so a clean rebuild gets SQLiteEmptyVersion6 and _CurrentDbVersion 6.
        /// Opening the existing store instead follows its stored SQLiteVersion.
        /// </summary>
        private static void GetPersistenceLayer(bool CleanDatabase, bool _forceLastVersion)
        {
            int? dbVersion = LAST_DB_VERSION;
            Persistency.Model.PcInformation pcInformation;
            // The base layer is set first so the reads below go through it; every later path
            // overwrites Type.
            PersistenceFacade.GetInstance.Type = PersistenceLayerFactory.PersistenceLayerType.SQLiteBase;
            if (_forceLastVersion)
            {
                PersistenceFacade.GetInstance.Type = PersistenceLayerFactory.PersistenceLayerType.SQLite;
                _CurrentDbVersion = LAST_DB_VERSION;
            }
            else
            {
                Persistency.Model.DeviceInformation deviceInformation = new Persistency.Model.DeviceInformation();
                pcInformation = new Persistency.Model.PcInformation();
                try
                {
                    // Both reads happen before the database is closed; an empty list leaves the
                    // default object built above in place.
                    System.Collections.Generic.List<object> deviceInformations = PersistenceFacade.GetInstance.Get(Persistency.Model.DeviceInformation.className);
                    System.Collections.Generic.List<object> pcInformations = PersistenceFacade.GetInstance.Get(Persistency.Model.PcInformation.className);
                    if (deviceInformations.Count > 0)
                    {
                        deviceInformation = (Persistency.Model.DeviceInformation) deviceInformations[0];
                    }
                    if (pcInformations.Count > 0)
                    {
                        pcInformation = (Persistency.Model.PcInformation) pcInformations[0];
                    }
                    PersistenceFacade.GetInstance.CloseDatabase();
                    // The checks run in order, so a kernel version of 955 or lower wins over the
                    // firmware test.
                    if (deviceInformation.p_KernelVersion <= 955)
                    {
                        dbVersion = 6;
                    }
                    else if (!(deviceInformation.p_FirmwareVersion >= 1000) && (deviceInformation.p_FirmwareVersion != null))
                    {
                        // A firmware version that is set and below 1000 gives 7; a null firmware
                        // version skips this test and falls through.
                        dbVersion = 7;
                    }
                    else
                    {
                        // Only on this path is a stored SQLite version above 9 rejected; for
                        // example, 10 throws NotSupportedException.
                        if (pcInformation.SQLiteVersion > LAST_DB_VERSION)
                        {
                            throw new NotSupportedException("Incompatible database.");
                        }
                        dbVersion = LAST_DB_VERSION;
                    }
                }
                catch (NotSupportedException)
                {
                    // Rethrown unchanged so the incompatibility reaches the caller rather than
                    // being handled like an unreadable store below.
                    throw;
                }
                catch (Exception)
                {
                    // Any other failure while reading closes the store and assumes the latest
                    // version. Setting SQLiteVersion to 9 also makes a non-clean open pick the
                    // full SQLite layer.
                    PersistenceFacade.GetInstance.CloseDatabase();
                    Log.Instance.LogMsg("Current DB version could not be read (potentially corrupted). Uploading last available version.", Log.Level.Verbose);
                    pcInformation.SQLiteVersion = LAST_DB_VERSION;
                    dbVersion = LAST_DB_VERSION;
                }
                // Clean rebuilds map dbVersion to an empty layer. The later branches, used when
                // opening the existing store, go by the stored pcInformation.SQLiteVersion instead
                // of dbVersion.
                if (CleanDatabase && (dbVersion == LAST_DB_VERSION))
                {
                    PersistenceFacade.GetInstance.Type = PersistenceLayerFactory.PersistenceLayerType.SQLiteEmpty;
                    _CurrentDbVersion = LAST_DB_VERSION;
                }
                else if (CleanDatabase && (dbVersion == 8))
                {
                    PersistenceFacade.GetInstance.Type = PersistenceLayerFactory.PersistenceLayerType.SQLiteEmptyVersion8;
                    _CurrentDbVersion = 8;
                }
                else if (CleanDatabase && (dbVersion == 7))
                {
                    PersistenceFacade.GetInstance.Type = PersistenceLayerFactory.PersistenceLayerType.SQLiteEmptyVersion7;
                    _CurrentDbVersion = 7;
                }
                else if (CleanDatabase && (dbVersion != 7))
                {
                    // Any clean version other than 9, 8 or 7, such as 6, lands here.
                    PersistenceFacade.GetInstance.Type = PersistenceLayerFactory.PersistenceLayerType.SQLiteEmptyVersion6;
                    _CurrentDbVersion = 6;
                }
                else if (pcInformation.SQLiteVersion < 7)
                {
                    // When opening an existing store, a stored version below 7 uses the version 6
                    // layer, 7 and 8 use their own layers, and anything else uses the full layer
                    // at version 9.
                    PersistenceFacade.GetInstance.Type = PersistenceLayerFactory.PersistenceLayerType.SQLiteVersion6;
                    _CurrentDbVersion = 6;
                }
                else if (pcInformation.SQLiteVersion == 7)
                {
                    PersistenceFacade.GetInstance.Type = PersistenceLayerFactory.PersistenceLayerType.SQLiteVersion7;
                    _CurrentDbVersion = 7;
                }
                else if (pcInformation.SQLiteVersion == 8)
                {
                    PersistenceFacade.GetInstance.Type = PersistenceLayerFactory.PersistenceLayerType.SQLiteVersion8;
                    _CurrentDbVersion = 8;
                }
                else
                {
                    PersistenceFacade.GetInstance.Type = PersistenceLayerFactory.PersistenceLayerType.SQLite;
                    _CurrentDbVersion = LAST_DB_VERSION;
                }
            }
        }
        /// <summary>
        /// Read-only view of the version recorded by the last layer selection.
        /// </summary>
        public static int CurrentDbVersion
        {
            get
            {
                return _CurrentDbVersion;
            }
        }
        private const int LAST_DB_VERSION = 9;
        private const int MAX_NODES = 500;
    }
}
