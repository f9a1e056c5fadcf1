/*
 * Lists, for a version 8 device database, which mapper object handles each class name, and hands
 * out one shared layer instance through GetInstance. Its keys mix className constants of
 * Persistency.Model classes with literal strings. Every mapper, the accelero-extended one
 * included, comes from the MiveDor.DAL.SQLite namespace; the version 7 layer binds that entry to
 * its Version7 mapper instead.
 */
using MiveDor.DAL.SQLite;
using System.Collections.Generic;

namespace MiveDor.DAL.Version8
{
    /// <summary>
    ///  SQLite persistence layer of a version 8 device database
    /// </summary>
    class SQLitePersistenceLayer : AbstractPersistenceLayer
    {
        /// <summary>
        /// Stays null until GetInstance first runs, then holds the one layer it returns.
        /// </summary>
        private static SQLitePersistenceLayer m_layer = null;

        /// <summary>
        /// Get mappers
        /// </summary>
        /// <returns>a Hashtable composed with complex classes mappers</returns>
        public override System.Collections.Hashtable GetMappers()
        {
            // Every call builds a new table with new mapper objects, so changes to one returned
            // table do not reach another.
            System.Collections.Hashtable mappers = new System.Collections.Hashtable();
            mappers.Add(Persistency.Model.DeviceInformation.className, new MiveDor.DAL.SQLite.DeviceInformationMapper());
            // Literal keys such as this one sit next to className values. Hashtable.Add throws
            // ArgumentException when two keys are equal, so a new entry must not reuse a key.
            mappers.Add("AbsoluteAlarm", new MiveDor.DAL.SQLite.AbsoluteAlarmMapper());
            mappers.Add("AlarmHeader", new MiveDor.DAL.SQLite.AlarmHeaderMapper());
            mappers.Add("AlarmInNode", new MiveDor.DAL.SQLite.AlarmInNodeMapper());
            mappers.Add(Persistency.Model.CategoryDetail.className, new MiveDor.DAL.SQLite.CategoryDetailMapper());
            mappers.Add(Persistency.Model.Narrative.className, new MiveDor.DAL.SQLite.EventNarrativeMapper());
            mappers.Add("Event", new MiveDor.DAL.SQLite.EventMapper());
            mappers.Add("ListNode", new MiveDor.DAL.SQLite.ListNodeMapper());
            mappers.Add("List", new MiveDor.DAL.SQLite.ListMapper());
            mappers.Add("Logbook", new MiveDor.DAL.SQLite.LogbookMapper());
            // This is the same literal key the version 7 layer uses for its reference mapper.
            mappers.Add("MesReference", new MiveDor.DAL.SQLite.MesReferenceMapper());
            mappers.Add(Persistency.Model.SQLiteTreeNode.className, new MiveDor.DAL.SQLite.TreeNodeMapper());
            mappers.Add(Persistency.Model.SQLiteMeasNode.className, new MiveDor.DAL.SQLite.MeasNodelMapper());
            mappers.Add("Operator", new MiveDor.DAL.SQLite.OperatorMapper());
            mappers.Add("RelativeValue", new MiveDor.DAL.SQLite.RelativeValueMapper());
            mappers.Add("RelativeAlarm", new MiveDor.DAL.SQLite.RelativeAlarmMapper());
            mappers.Add("RelativeLevel", new MiveDor.DAL.SQLite.RelativeLevelMapper());
            mappers.Add("SafeAlarm", new MiveDor.DAL.SQLite.SafeAlarmMapper());
            mappers.Add(Persistency.Model.Sensor.className, new MiveDor.DAL.SQLite.SensorMapper());
            mappers.Add(Persistency.Model.SensorGroup.className, new MiveDor.DAL.SQLite.SensorTypeMapper());
            mappers.Add(Persistency.Model.PcInformation.className, new MiveDor.DAL.SQLite.PcInformationMapper());
            mappers.Add("TableInformation", new MiveDor.DAL.SQLite.TableInformationMapper());
            mappers.Add("AcousticBasicMeas", new MiveDor.DAL.SQLite.AcousticBasicMapper());
            mappers.Add("AcousticExtendedMeas", new MiveDor.DAL.SQLite.AcousticExtendedMapper());
            mappers.Add(Persistency.Model.HumidityMeas.className, new MiveDor.DAL.SQLite.HumidityMapper());
            mappers.Add(Persistency.Model.AcceleroBasicMeas.className, new MiveDor.DAL.SQLite.AcceleroBasicMapper());
            // Unlike version 7, this key gets the shared MiveDor.DAL.SQLite mapper rather than a
            // Version7 one.
            mappers.Add(Persistency.Model.AcceleroExtendedMeas.className, new MiveDor.DAL.SQLite.AcceleroExtendedMapper());
            mappers.Add(Persistency.Model.MFLMeas.className, new MiveDor.DAL.SQLite.MFLMapper());
            mappers.Add(Persistency.Model.RpmMeas.className, new MiveDor.DAL.SQLite.RpmMapper());
            mappers.Add(Persistency.Model.TemperatureMeas.className, new MiveDor.DAL.SQLite.TemperatureMapper());
            mappers.Add(Persistency.Model.USBasicMeas.className, new MiveDor.DAL.SQLite.USBasicMapper());
            mappers.Add(Persistency.Model.USExtendedMeas.className, new MiveDor.DAL.SQLite.USExtendedMapper());
            mappers.Add("Wavefile", new MiveDor.DAL.SQLite.WavefileMapper());
            // The caller gets the whole table; nothing is cached here.
            return mappers;
        }

        /// <summary>
        /// static getter of SQLitePersistencelayer - Singleton pattern
        /// </summary>
        public static SQLitePersistenceLayer GetInstance
        {
            get
            {
                // The first call creates the layer; later calls return that same object.
                if (m_layer == null)
                {
                    m_layer = new SQLitePersistenceLayer();
                }
                return m_layer;
            }
        }
    }
}
