/*
 * Lists, for a version 7 device database, which mapper object handles each class name, and hands
 * out one shared layer instance. Most keys come from a className constant of a model or mapper
 * class, one is a literal string, and the accelero-extended entry is bound to the mapper of the
 * MiveDor.DAL.SQLite.Version7 namespace.
 */
using System.Collections;
using MiveDor.DAL.SQLite;
using Persistency.Model;

namespace MiveDor.DAL.Version7
{
    /// <summary>
    /// Persistence Layer for a version 7 SQLite device database
    /// </summary>
    class SQLitePersistenceLayer : AbstractPersistenceLayer
    {
        /// <summary>
        /// Holds the single layer once GetInstance has created it; it stays null until then.
        /// </summary>
        private static SQLitePersistenceLayer m_layer = null;

        public override Hashtable GetMappers()
        {
            // Each call builds a new table with new mapper instances. Hashtable.Add throws
            // ArgumentException on a key already present, so each className used here has to be
            // distinct.
            Hashtable _mappers = new Hashtable();
            _mappers.Add(DeviceInformation.className, new DeviceInformationMapper());
            _mappers.Add(AbsoluteAlarmMapper.className, new AbsoluteAlarmMapper());
            _mappers.Add(AlarmHeaderMapper.className, new AlarmHeaderMapper());
            _mappers.Add(AlarmInNodeMapper.className, new AlarmInNodeMapper());
            _mappers.Add(CategoryDetail.className, new CategoryDetailMapper());
            _mappers.Add(Narrative.className, new EventNarrativeMapper());
            _mappers.Add(EventMapper.className, new EventMapper());
            _mappers.Add(ListNodeMapper.className, new ListNodeMapper());
            _mappers.Add(ListMapper.className, new ListMapper());
            _mappers.Add(LogbookMapper.className, new LogbookMapper());
            // The only key given as a literal string in this table.
            _mappers.Add("MesReference", new MesReferenceMapper());
            _mappers.Add(SQLiteTreeNode.className, new TreeNodeMapper());
            _mappers.Add(SQLiteMeasNode.className, new MeasNodelMapper());
            _mappers.Add(OperatorMapper.className, new OperatorMapper());
            _mappers.Add(RelativeValueMapper.className, new RelativeValueMapper());
            _mappers.Add(RelativeAlarmMapper.className, new RelativeAlarmMapper());
            _mappers.Add(RelativeLevelMapper.className, new RelativeLevelMapper());
            _mappers.Add(SafeAlarmMapper.className, new SafeAlarmMapper());
            _mappers.Add(Sensor.className, new SensorMapper());
            _mappers.Add(SensorGroup.className, new SensorTypeMapper());
            _mappers.Add(PcInformation.className, new PcInformationMapper());
            _mappers.Add(TableInformationMapper.className, new TableInformationMapper());

            _mappers.Add(AcousticBasicMapper.className, new AcousticBasicMapper());
            _mappers.Add(AcousticExtendedMapper.className, new AcousticExtendedMapper());
            _mappers.Add(HumidityMeas.className, new HumidityMapper());
            _mappers.Add(AcceleroBasicMeas.className, new AcceleroBasicMapper());
            // Fully qualified so this entry takes the accelero-extended mapper of the Version7
            // namespace.
            _mappers.Add(AcceleroExtendedMeas.className, new MiveDor.DAL.SQLite.Version7.AcceleroExtendedMapper());
            _mappers.Add(MFLMeas.className, new MFLMapper());
            _mappers.Add(RpmMeas.className, new RpmMapper());
            _mappers.Add(TemperatureMeas.className, new TemperatureMapper());
            _mappers.Add(USBasicMeas.className, new USBasicMapper());
            _mappers.Add(USExtendedMeas.className, new USExtendedMapper());
            _mappers.Add(WavefileMapper.className, new WavefileMapper());
         
            return _mappers;
        }

        /// <summary>
        /// The first call creates the layer; every later call returns that same object.
        /// </summary>
        public static SQLitePersistenceLayer GetInstance
        {
            get
            {
                if (m_layer == null)
                    m_layer = new SQLitePersistenceLayer();

                return m_layer;
            }
        }
    }
}
