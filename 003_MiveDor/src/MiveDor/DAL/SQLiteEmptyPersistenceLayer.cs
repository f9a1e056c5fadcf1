/*
 * Provides the single persistence layer tied to the upload database file. Its GetMappers builds a
 * new Hashtable on each call, keyed by class name and holding one mapper object per key. Each
 * mapper receives the same EmptyDatabaseName path. The keys and mapper types match those of
 * SQLitePersistenceLayer, and only the constructor argument differs. Because the initializer calls
 * Hashtable.Add, a repeated key in the list throws ArgumentException as soon as GetMappers runs.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using Persistency.Model;
using MiveDor.DAL.SQLite;

namespace MiveDor.DAL
{
    /// <summary>
    /// Persistent layer manager for SQLite database
    /// </summary>
    class SQLiteEmptyPersistenceLayer : AbstractPersistenceLayer
    {
        #region Variable
        /// <summary>
        /// Holds the one shared instance. It is null until the first GetInstance access and is
        /// never reset here.
        /// </summary>
        static SQLiteEmptyPersistenceLayer m_layer;
        /// <summary>
        /// Instance field initialised when the constructor runs, by joining BLShared.DataDumpFolder
        /// and "static.db.upload" with a literal backslash. For a folder of "dumps" the result is
        /// "dumps\static.db.upload". Since the layer is created once, whatever DataDumpFolder holds
        /// at first access is kept for every later mapper table.
        /// </summary>
        String EmptyDatabaseName = MiveDor.Tools.BLShared.DataDumpFolder + "\\static.db.upload";
        #endregion

        #region AbstractPersistenceLayer
        /// <summary>
        /// Store mappers according to class name
        /// </summary>
        /// <returns>Hashtable of mapper</returns>
        public override Hashtable GetMappers()
        {           
            // coherent order
            return new Hashtable {
                { DeviceInformation.className, new DeviceInformationMapper(EmptyDatabaseName)}
                ,{ "AbsoluteAlarm", new AbsoluteAlarmMapper(EmptyDatabaseName)}
                ,{ "AlarmHeader", new AlarmHeaderMapper(EmptyDatabaseName)}
                ,{ "AlarmInNode", new AlarmInNodeMapper(EmptyDatabaseName)}
                ,{ CategoryDetail.className, new CategoryDetailMapper(EmptyDatabaseName)}
                , { Narrative.className, new EventNarrativeMapper(EmptyDatabaseName) }
                , { "Event", new EventMapper(EmptyDatabaseName)}
                , { "ListNode", new ListNodeMapper(EmptyDatabaseName)}
                , { "List", new ListMapper(EmptyDatabaseName)}
                , { "Logbook", new LogbookMapper(EmptyDatabaseName)}                
                , { "MesReference", new MesReferenceMapper(EmptyDatabaseName)}
                , { SQLiteTreeNode.className, new TreeNodeMapper(EmptyDatabaseName)}
                , { SQLiteMeasNode.className, new MeasNodelMapper(EmptyDatabaseName)}
                , { "Operator", new OperatorMapper(EmptyDatabaseName)}
                , { "RelativeValue", new RelativeValueMapper(EmptyDatabaseName)}                
                , { "RelativeAlarm", new RelativeAlarmMapper(EmptyDatabaseName)}
                , { "RelativeLevel", new RelativeLevelMapper(EmptyDatabaseName)}
                , { "SafeAlarm", new SafeAlarmMapper(EmptyDatabaseName)}
                , { Sensor.className, new SensorMapper(EmptyDatabaseName)}
                , { SensorGroup.className, new SensorTypeMapper(EmptyDatabaseName)}
                , { PcInformation.className, new PcInformationMapper(EmptyDatabaseName)}
                , { "TableInformation", new TableInformationMapper(EmptyDatabaseName)}
                , { "AcousticBasicMeas", new AcousticBasicMapper(EmptyDatabaseName)}
                , { "AcousticExtendedMeas", new AcousticExtendedMapper(EmptyDatabaseName)}
                , { HumidityMeas.className, new HumidityMapper(EmptyDatabaseName)}
                , { AcceleroBasicMeas.className, new AcceleroBasicMapper(EmptyDatabaseName)}
                , { AcceleroExtendedMeas.className, new AcceleroExtendedMapper(EmptyDatabaseName)}
                , { MFLMeas.className, new MFLMapper(EmptyDatabaseName)}
                , { RpmMeas.className, new RpmMapper(EmptyDatabaseName)}
                , { TemperatureMeas.className, new TemperatureMapper(EmptyDatabaseName)}
                , { USBasicMeas.className, new USBasicMapper(EmptyDatabaseName)}
                , { USExtendedMeas.className, new USExtendedMapper(EmptyDatabaseName)}
                , { "Wavefile", new WavefileMapper(EmptyDatabaseName)}
            };
        }
        #endregion

        #region Properties

        /// <summary>
        ///  Method to create instance of class (singleton pattern)
        /// </summary>
        public static SQLiteEmptyPersistenceLayer GetInstance
        {
            // Every access after the first returns the object built on the first access. Later
            // changes to DataDumpFolder therefore do not reach EmptyDatabaseName.
            get
            {
                // Only the first access finds the field null and constructs the layer, which also
                // fixes the upload path at that moment.
                if (m_layer == null)
                {
                    // create the layer type
                    m_layer = new SQLiteEmptyPersistenceLayer();
               
                }
                // Callers such as PersistenceLayerFactory receive this same reference each time.
                return m_layer;
            }
        }
        #endregion
    }
}
