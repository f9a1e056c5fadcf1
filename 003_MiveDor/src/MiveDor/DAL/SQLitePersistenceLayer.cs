/*
 * Provides the single persistence layer for the SQLite database. GetInstance creates it on first
 * access and shares it afterwards. Each GetMappers call builds a new Hashtable from class-name
 * keys to freshly constructed mapper objects, so mappers are not shared between two calls. Unlike
 * SQLiteEmptyPersistenceLayer, every mapper is created with its parameterless constructor and
 * receives no file path. Keys are either a model type's className or a string literal. Because the
 * initializer calls Hashtable.Add, any repeated key throws ArgumentException when GetMappers runs.
 */
using System.Collections.Generic;
using System.Collections;
using Persistency.Model;
using MiveDor.DAL.SQLite;

namespace MiveDor.DAL
{
    /// <summary>
    /// Persistent layer manager for SQLite database
    /// </summary>
    class SQLitePersistenceLayer : AbstractPersistenceLayer
    {
        #region Variable
        /// <summary>
        /// The one shared instance. It stays null until GetInstance is first read, and nothing in
        /// this class sets it back.
        /// </summary>
        static SQLitePersistenceLayer m_layer;        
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
                { DeviceInformation.className, new DeviceInformationMapper()}
                ,{ "AbsoluteAlarm", new AbsoluteAlarmMapper()}
                ,{ "AlarmHeader", new AlarmHeaderMapper()}
                ,{ "AlarmInNode", new AlarmInNodeMapper()}
                ,{ CategoryDetail.className, new CategoryDetailMapper()}                
                , { Narrative.className, new EventNarrativeMapper() }
                , { "Event", new EventMapper()}
                , { "ListNode", new ListNodeMapper()}
                , { "List", new ListMapper()}
                , { "Logbook", new LogbookMapper()}
                , { "MesReference", new MesReferenceMapper()}
                , { SQLiteTreeNode.className, new TreeNodeMapper()}
                , { SQLiteMeasNode.className, new MeasNodelMapper()}
                , { "Operator", new OperatorMapper()}
                , { "RelativeValue", new RelativeValueMapper()}
                , { "RelativeAlarm", new RelativeAlarmMapper()}
                , { "RelativeLevel", new RelativeLevelMapper()}
                , { "SafeAlarm", new SafeAlarmMapper()}
                , { Sensor.className, new SensorMapper()}
                , { SensorGroup.className, new SensorTypeMapper()}
                , { PcInformation.className, new PcInformationMapper()}
                , { "TableInformation", new TableInformationMapper()}
                , { "AcousticBasicMeas", new AcousticBasicMapper()}
                , { "AcousticExtendedMeas", new AcousticExtendedMapper()}              
                , { MFLMeas.className, new MFLMapper()}
                , { RpmMeas.className, new RpmMapper()}
                , { TemperatureMeas.className, new TemperatureMapper()}
                , { USBasicMeas.className, new USBasicMapper()}
                , { USExtendedMeas.className, new USExtendedMapper()}
                , { HumidityMeas.className, new HumidityMapper()}
                , { AcceleroBasicMeas.className, new AcceleroBasicMapper()}
                , { AcceleroExtendedMeas.className, new AcceleroExtendedMapper()}
                , { "Wavefile", new WavefileMapper()}
            };
        }
        #endregion

        #region Properties

        /// <summary>
        ///  Method to create instance of class (singleton pattern)
        /// </summary>
        public static SQLitePersistenceLayer GetInstance
        {
            // Every access after the first returns the object created on the first, so
            // PersistenceLayerFactory hands out one layer for the SQLite type.
            get
            {
                // Only the first access sees null and runs the constructor.
                if (m_layer == null)
                {
                    // create the layer type
                    m_layer = new SQLitePersistenceLayer();
               
                }
                // The same reference is returned on every call, including to PersistenceFacade
                // when its Type is set to SQLite again.
                return m_layer;
            }
        }
        #endregion
    }
}
