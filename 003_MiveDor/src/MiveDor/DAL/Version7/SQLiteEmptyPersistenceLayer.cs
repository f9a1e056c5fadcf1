/*
 * Builds the persistence layer that points every SQLite mapper at one database file,
 * `static.db.upload`, in the data dump folder. The base class constructor calls `GetMappers`,
 * which fills a `Hashtable` with one mapper per entity type, keyed by each type's static
 * `className`. That table is what every `Get`, `Set`, `Remove` and `RecreateTable` call of the
 * base class looks up. `GetInstance` creates the layer lazily, so the mapper table is built on
 * first access.
 */
using System.Collections;
using MiveDor.DAL.SQLite;
using Persistency.Model;
using MiveDor.Tools;

namespace MiveDor.DAL.Version7
{
    /// <summary>
    /// Persistence Layer for SQLite
    /// </summary>
    class SQLiteEmptyPersistenceLayer : AbstractPersistenceLayer
    {
        /// <summary>
        /// Holds the single instance handed out by `GetInstance`; it stays null until the first
        /// access.
        /// </summary>
        private static SQLiteEmptyPersistenceLayer m_layer = null;



        /// <summary>
        /// Called from the `AbstractPersistenceLayer` constructor, so it runs before this class's
        /// constructor body.
        /// </summary>
        public override Hashtable GetMappers()
        {

            // `Hashtable.Add` throws `ArgumentException` on a duplicate key, so every `className`
            // below must be distinct or building the layer fails.
            Hashtable _mappers = new Hashtable();
            _mappers.Add(DeviceInformation.className, new DeviceInformationMapper(EmptyDatabaseName));
            _mappers.Add(AbsoluteAlarmMapper.className, new AbsoluteAlarmMapper(EmptyDatabaseName));
            _mappers.Add(AlarmHeaderMapper.className, new AlarmHeaderMapper(EmptyDatabaseName));
            _mappers.Add(AlarmInNodeMapper.className, new AlarmInNodeMapper(EmptyDatabaseName));
            _mappers.Add(CategoryDetail.className, new CategoryDetailMapper(EmptyDatabaseName));
            _mappers.Add(Narrative.className, new EventNarrativeMapper(EmptyDatabaseName));
            _mappers.Add(EventMapper.className, new EventMapper(EmptyDatabaseName));
            _mappers.Add(ListNodeMapper.className, new ListNodeMapper(EmptyDatabaseName));
            _mappers.Add(ListMapper.className, new ListMapper(EmptyDatabaseName));
            _mappers.Add(LogbookMapper.className, new LogbookMapper(EmptyDatabaseName));
            // This key is a literal string instead of a static `className`, so it only matches
            // callers that use exactly "MesReference".
            _mappers.Add("MesReference", new MesReferenceMapper(EmptyDatabaseName));
            _mappers.Add(SQLiteTreeNode.className, new TreeNodeMapper(EmptyDatabaseName));
            _mappers.Add(SQLiteMeasNode.className, new MeasNodelMapper(EmptyDatabaseName));
            _mappers.Add(OperatorMapper.className, new OperatorMapper(EmptyDatabaseName));
            _mappers.Add(RelativeValueMapper.className, new RelativeValueMapper(EmptyDatabaseName));
            _mappers.Add(RelativeAlarmMapper.className, new RelativeAlarmMapper(EmptyDatabaseName));
            _mappers.Add(RelativeLevelMapper.className, new RelativeLevelMapper(EmptyDatabaseName));
            _mappers.Add(SafeAlarmMapper.className, new SafeAlarmMapper(EmptyDatabaseName));
            _mappers.Add(Sensor.className, new SensorMapper(EmptyDatabaseName));
            _mappers.Add(SensorGroup.className, new SensorTypeMapper(EmptyDatabaseName));
            _mappers.Add(PcInformation.className, new PcInformationMapper(EmptyDatabaseName));
            _mappers.Add(TableInformationMapper.className, new TableInformationMapper(EmptyDatabaseName));

            _mappers.Add(AcousticBasicMapper.className, new AcousticBasicMapper(EmptyDatabaseName));
            _mappers.Add(AcousticExtendedMapper.className, new AcousticExtendedMapper(EmptyDatabaseName));
            _mappers.Add(HumidityMeas.className, new HumidityMapper(EmptyDatabaseName));
            _mappers.Add(AcceleroBasicMeas.className, new AcceleroBasicMapper(EmptyDatabaseName));
            // Qualified with its full namespace so this entry uses the `AcceleroExtendedMapper`
            // from `MiveDor.DAL.SQLite.Version7`.
            _mappers.Add(AcceleroExtendedMeas.className, new MiveDor.DAL.SQLite.Version7.AcceleroExtendedMapper(EmptyDatabaseName));
            _mappers.Add(MFLMeas.className, new MFLMapper(EmptyDatabaseName));
            _mappers.Add(RpmMeas.className, new RpmMapper(EmptyDatabaseName));
            _mappers.Add(TemperatureMeas.className, new TemperatureMapper(EmptyDatabaseName));
            _mappers.Add(USBasicMeas.className, new USBasicMapper(EmptyDatabaseName));
            _mappers.Add(USExtendedMeas.className, new USExtendedMapper(EmptyDatabaseName));
            _mappers.Add(WavefileMapper.className, new WavefileMapper(EmptyDatabaseName));
         
            return _mappers;
        }

        /// <summary>
        /// The first call constructs the layer, and through it every mapper and its database
        /// handle; later calls return that same object.
        /// </summary>
        public static SQLiteEmptyPersistenceLayer GetInstance
        {
            get
            {
                if (m_layer == null)
                    m_layer = new SQLiteEmptyPersistenceLayer();

                return m_layer;
            }
        }


        /// <summary>
        /// An instance field initializer runs before the base constructor, so this path is already
        /// set when `GetMappers` runs. If it were assigned in the constructor body instead, every
        /// mapper would receive null.
        /// </summary>
        private string EmptyDatabaseName = BLShared.DataDumpFolder + "\\static.db.upload";
        /// <summary>
        /// The body is empty because the base constructor has already filled `m_mappers` by the
        /// time it runs.
        /// </summary>
        public SQLiteEmptyPersistenceLayer()
        {
        }
    }
}
