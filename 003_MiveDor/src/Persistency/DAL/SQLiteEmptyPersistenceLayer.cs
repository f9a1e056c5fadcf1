/*
 * Builds a lazily created, shared persistence layer whose mappers all work against one database
 * file, static.db.upload in the shared data dump folder. GetMappers registers a mapper per model
 * or table, keyed either by a model's className constant or by a literal name, and hands each one
 * the same file path. Callers obtain the single instance through GetInstance and then look mappers
 * up by those keys.
 */
using System.Collections.Generic;
using Persistency.DAL.SQLite;
using Persistency.DAL.SQLite.Version6;
using Persistency.Model;

namespace Persistency.DAL
{
    internal class SQLiteEmptyPersistenceLayer : AbstractPersistenceLayer
    {
        #region Attributes

        private static SQLiteEmptyPersistenceLayer m_layer;
        /// <summary>
        /// The path is formed once per instance by appending a backslash and the file name to the
        /// dump folder, and every mapper below shares it.
        /// </summary>
        private string EmptyDatabaseName = MiveDor.Tools.BLShared.DataDumpFolder + @"\" + "static.db.upload";

        // this hash table fills in all the mappers we can use when in the methods below
        // we reference them
        public override System.Collections.Hashtable GetMappers()
        {
            // A new table with new mapper objects is built on every call; nothing is cached
            // between calls.
            System.Collections.Hashtable l_H = new System.Collections.Hashtable();
            l_H.Add(DeviceInformation.className, new DeviceInformationMapper(EmptyDatabaseName));
            // Keys are a mix of literal strings and className constants; Hashtable.Add throws
            // ArgumentException on a duplicate key, so each key must resolve to a distinct string
            // or this method fails.
            l_H.Add("AbsoluteAlarm", new AbsoluteAlarmMapper(EmptyDatabaseName));
            l_H.Add("AlarmHeader", new AlarmHeaderMapper(EmptyDatabaseName));
            l_H.Add("AlarmInNode", new AlarmInNodeMapper(EmptyDatabaseName));
            l_H.Add(CategoryDetail.className, new CategoryDetailMapper(EmptyDatabaseName));
            l_H.Add(Narrative.className, new EventNarrativeMapper(EmptyDatabaseName));
            l_H.Add("Event", new EventMapper(EmptyDatabaseName));
            l_H.Add("ListNode", new ListNodeMapper(EmptyDatabaseName));
            l_H.Add("List", new ListMapper(EmptyDatabaseName));
            l_H.Add("Logbook", new LogbookMapper(EmptyDatabaseName));
            l_H.Add("MesReference", new MesReferenceMapper(EmptyDatabaseName));
            l_H.Add(SQLiteTreeNode.className, new TreeNodeMapper(EmptyDatabaseName));
            l_H.Add(SQLiteMeasNode.className, new MeasNodelMapper(EmptyDatabaseName));
            l_H.Add("Operator", new OperatorMapper(EmptyDatabaseName));
            l_H.Add("RelativeValue", new RelativeValueMapper(EmptyDatabaseName));
            l_H.Add("RelativeAlarm", new RelativeAlarmMapper(EmptyDatabaseName));
            l_H.Add("RelativeLevel", new RelativeLevelMapper(EmptyDatabaseName));
            l_H.Add("SafeAlarm", new SafeAlarmMapper(EmptyDatabaseName));
            l_H.Add(Sensor.className, new SensorMapper(EmptyDatabaseName));
            // The SensorGroup model's key is served by SensorTypeMapper.
            l_H.Add(SensorGroup.className, new SensorTypeMapper(EmptyDatabaseName));
            l_H.Add(PcInformation.className, new PcInformationMapper(EmptyDatabaseName));
            l_H.Add("TableInformation", new TableInformationMapper(EmptyDatabaseName));
            l_H.Add("AcousticBasicMeas", new AcousticBasicMapper(EmptyDatabaseName));
            l_H.Add("AcousticExtendedMeas", new AcousticExtendedMapper(EmptyDatabaseName));

            l_H.Add(HumidityMeas.className, new HumidityMapper(EmptyDatabaseName));

            l_H.Add(AcceleroBasicMeas.className, new AcceleroBasicMapper(EmptyDatabaseName));
            l_H.Add(AcceleroExtendedMeas.className, new AcceleroExtendedMapper(EmptyDatabaseName));
            
            l_H.Add(MFLMeas.className, new MFLMapper(EmptyDatabaseName));
            l_H.Add(RpmMeas.className, new RpmMapper(EmptyDatabaseName));
            l_H.Add(TemperatureMeas.className, new TemperatureMapper(EmptyDatabaseName));
            l_H.Add(USBasicMeas.className, new USBasicMapper(EmptyDatabaseName));
            l_H.Add(USExtendedMeas.className, new USExtendedMapper(EmptyDatabaseName));
            
            l_H.Add("Wavefile", new WavefileMapper(EmptyDatabaseName));

            return l_H;
        }
        #endregion

        #region Properties

        public static SQLiteEmptyPersistenceLayer GetInstance
        {
            get
            {
                // The instance is created on first access, and the same one is returned
                // afterwards.
                if (m_layer == null)
                {
                    m_layer = new SQLiteEmptyPersistenceLayer();
                }
                return m_layer;
            }
        }
        #endregion
    }
}
