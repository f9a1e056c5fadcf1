/*
 * Builds the set of data mappers for the empty database that is prepared for upload, with every
 * mapper pointed at the same file path. One instance is created on first access and reused
 * afterwards. Each call to GetMappers returns a new Hashtable, keyed by class-name strings, that
 * holds newly constructed mappers.
 */
using System.Collections;

using Persistency.Model;
using Persistency.DAL.SQLite;
using MiveDor.Tools;

namespace Persistency.DAL.Version6
{
    /// <summary>
    /// Persistence layer for the empty database that is prepared for upload.
    /// </summary>
    internal class SQLiteEmptyPersistenceLayer : AbstractPersistenceLayer
    {
        //============= members =============
        private static SQLiteEmptyPersistenceLayer m_layer;
        /// <summary>
        /// Read from BLShared.DataDumpFolder once, when the single instance is built, so a later
        /// change to that folder has no effect on this path.
        /// </summary>
        private string EmptyDatabaseName = BLShared.DataDumpFolder + "\\static.db.upload";

        public static SQLiteEmptyPersistenceLayer GetInstance
        {
            get
            {
                // The instance is created on the first read and returned unchanged on every later
                // read.
                if (m_layer == null)
                {
                    m_layer = new SQLiteEmptyPersistenceLayer();
                }
                return m_layer;
            }
        }

        public override Hashtable GetMappers()
        {
            // A new table and new mappers are created on every call, so callers never share mapper
            // objects through this method.
            Hashtable mappers = new Hashtable();
            // Hashtable.Add throws ArgumentException on a duplicate key, so each className
            // constant must differ from every literal key below. Fully qualified names such as
            // this one pick the mapper classes in Persistency.DAL.SQLite.Version6.
            mappers.Add(DeviceInformation.className, new Persistency.DAL.SQLite.Version6.DeviceInformationMapper(EmptyDatabaseName));
            mappers.Add("AbsoluteAlarm", new AbsoluteAlarmMapper(EmptyDatabaseName));
            mappers.Add("AlarmHeader", new AlarmHeaderMapper(EmptyDatabaseName));
            mappers.Add("AlarmInNode", new AlarmInNodeMapper(EmptyDatabaseName));
            mappers.Add(CategoryDetail.className, new Persistency.DAL.SQLite.Version6.CategoryDetailMapper(EmptyDatabaseName));
            mappers.Add(Narrative.className, new EventNarrativeMapper(EmptyDatabaseName));
            mappers.Add("Event", new EventMapper(EmptyDatabaseName));
            mappers.Add("ListNode", new ListNodeMapper(EmptyDatabaseName));
            mappers.Add("List", new ListMapper(EmptyDatabaseName));
            mappers.Add("Logbook", new LogbookMapper(EmptyDatabaseName));
            mappers.Add("MesReference", new MesReferenceMapper(EmptyDatabaseName));
            mappers.Add(SQLiteTreeNode.className, new TreeNodeMapper(EmptyDatabaseName));
            mappers.Add(SQLiteMeasNode.className, new MeasNodelMapper(EmptyDatabaseName));
            mappers.Add("Operator", new OperatorMapper(EmptyDatabaseName));
            mappers.Add("RelativeValue", new RelativeValueMapper(EmptyDatabaseName));
            mappers.Add("RelativeAlarm", new RelativeAlarmMapper(EmptyDatabaseName));
            mappers.Add("RelativeLevel", new RelativeLevelMapper(EmptyDatabaseName));
            mappers.Add("SafeAlarm", new SafeAlarmMapper(EmptyDatabaseName));
            mappers.Add(Sensor.className, new SensorMapper(EmptyDatabaseName));
            // The SensorGroup key is paired with SensorTypeMapper rather than a mapper named after
            // the group.
            mappers.Add(SensorGroup.className, new SensorTypeMapper(EmptyDatabaseName));
            mappers.Add(PcInformation.className, new Persistency.DAL.SQLite.Version6.PcInformationMapper(EmptyDatabaseName));
            mappers.Add("TableInformation", new TableInformationMapper(EmptyDatabaseName));
            mappers.Add("AcousticBasicMeas", new AcousticBasicMapper(EmptyDatabaseName));
            mappers.Add("AcousticExtendedMeas", new AcousticExtendedMapper(EmptyDatabaseName));
            mappers.Add(MFLMeas.className, new MFLMapper(EmptyDatabaseName));
            mappers.Add(RpmMeas.className, new RpmMapper(EmptyDatabaseName));
            mappers.Add(TemperatureMeas.className, new Persistency.DAL.SQLite.Version6.TemperatureMapper(EmptyDatabaseName));
            mappers.Add(USBasicMeas.className, new Persistency.DAL.SQLite.Version6.USBasicMapper(EmptyDatabaseName));
            mappers.Add(USExtendedMeas.className, new Persistency.DAL.SQLite.Version6.USExtendedMapper(EmptyDatabaseName));
            // The string keys must match the names callers use to look up a mapper; a missing key
            // yields null from the Hashtable indexer.
            mappers.Add("Wavefile", new WavefileMapper(EmptyDatabaseName));
            return mappers;
        }
    }
}
