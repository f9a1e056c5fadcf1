/*
 * Builds the tables of SQLite mappers for two persistence layers, keyed by model class name. Each
 * layer is an AbstractPersistenceLayer whose GetMappers fills a new Hashtable with one mapper
 * instance per entity or measurement type. SQLiteEmptyPersistenceLayer hands every mapper the path
 * of a static database file. SQLitePersistenceLayer builds the same kinds of mapper through their
 * parameterless constructors. Both classes expose a single lazily created instance through their
 * GetInstance property.
 */
using MiveDor.DAL.SQLite;
using MiveDor.DAL.SQLite.Version6;
using MiveDor.Tools;
using System.Collections.Generic;

namespace MiveDor.DAL.Version6
{
    /// <summary>
    ///  SQLite empty persistence layer - Static database is a header.
    /// </summary>
    class SQLiteEmptyPersistenceLayer : AbstractPersistenceLayer
    {
        /// <summary>
        /// Holds the one shared instance; it stays null until GetInstance is first read.
        /// </summary>
        private static SQLiteEmptyPersistenceLayer m_layer = null;
        /// <summary>
        /// Instance field, so the path is built when the singleton is constructed: it joins
        /// BLShared.DataDumpFolder with a backslash and the static.db.upload file name. A later
        /// change to DataDumpFolder does not reach the existing instance.
        /// </summary>
        private string EmptyDatabaseName = BLShared.DataDumpFolder + @"\static.db.upload";

        /// <summary>
        /// Get mappers
        /// </summary>
        /// <returns>a Hashtable composed with complex classes mappers</returns>
        public override System.Collections.Hashtable GetMappers()
        {
            // A fresh table with new mapper objects is built on every call, so two calls return
            // independent sets of mappers.
            System.Collections.Hashtable mappers = new System.Collections.Hashtable();
            // Hashtable.Add throws ArgumentException on a duplicate key, so each className
            // constant must differ from every other key here, including the string literals. Any
            // code that fetches a mapper must use exactly the same key string.
            mappers.Add(Persistency.Model.DeviceInformation.className, new MiveDor.DAL.SQLite.Version6.DeviceInformationMapper(EmptyDatabaseName));
            mappers.Add("AbsoluteAlarm", new MiveDor.DAL.SQLite.AbsoluteAlarmMapper(EmptyDatabaseName));
            mappers.Add("AlarmHeader", new MiveDor.DAL.SQLite.AlarmHeaderMapper(EmptyDatabaseName));
            mappers.Add("AlarmInNode", new MiveDor.DAL.SQLite.AlarmInNodeMapper(EmptyDatabaseName));
            mappers.Add(Persistency.Model.CategoryDetail.className, new MiveDor.DAL.SQLite.Version6.CategoryDetailMapper(EmptyDatabaseName));
            mappers.Add(Persistency.Model.Narrative.className, new MiveDor.DAL.SQLite.EventNarrativeMapper(EmptyDatabaseName));
            mappers.Add("Event", new MiveDor.DAL.SQLite.EventMapper(EmptyDatabaseName));
            mappers.Add("ListNode", new MiveDor.DAL.SQLite.ListNodeMapper(EmptyDatabaseName));
            mappers.Add("List", new MiveDor.DAL.SQLite.ListMapper(EmptyDatabaseName));
            mappers.Add("Logbook", new MiveDor.DAL.SQLite.LogbookMapper(EmptyDatabaseName));
            mappers.Add("MesReference", new MiveDor.DAL.SQLite.MesReferenceMapper(EmptyDatabaseName));
            mappers.Add(Persistency.Model.SQLiteTreeNode.className, new MiveDor.DAL.SQLite.TreeNodeMapper(EmptyDatabaseName));
            mappers.Add(Persistency.Model.SQLiteMeasNode.className, new MiveDor.DAL.SQLite.MeasNodelMapper(EmptyDatabaseName));
            mappers.Add("Operator", new MiveDor.DAL.SQLite.OperatorMapper(EmptyDatabaseName));
            mappers.Add("RelativeValue", new MiveDor.DAL.SQLite.RelativeValueMapper(EmptyDatabaseName));
            mappers.Add("RelativeAlarm", new MiveDor.DAL.SQLite.RelativeAlarmMapper(EmptyDatabaseName));
            mappers.Add("RelativeLevel", new MiveDor.DAL.SQLite.RelativeLevelMapper(EmptyDatabaseName));
            mappers.Add("SafeAlarm", new MiveDor.DAL.SQLite.SafeAlarmMapper(EmptyDatabaseName));
            mappers.Add(Persistency.Model.Sensor.className, new MiveDor.DAL.SQLite.SensorMapper(EmptyDatabaseName));
            mappers.Add(Persistency.Model.SensorGroup.className, new MiveDor.DAL.SQLite.SensorTypeMapper(EmptyDatabaseName));
            // Unlike the other layer, this entry uses the Version6 PcInformationMapper, built
            // against the static database path.
            mappers.Add(Persistency.Model.PcInformation.className, new MiveDor.DAL.SQLite.Version6.PcInformationMapper(EmptyDatabaseName));
            mappers.Add("TableInformation", new MiveDor.DAL.SQLite.TableInformationMapper(EmptyDatabaseName));
            mappers.Add("AcousticBasicMeas", new MiveDor.DAL.SQLite.AcousticBasicMapper(EmptyDatabaseName));
            mappers.Add("AcousticExtendedMeas", new MiveDor.DAL.SQLite.AcousticExtendedMapper(EmptyDatabaseName));
            mappers.Add(Persistency.Model.MFLMeas.className, new MiveDor.DAL.SQLite.MFLMapper(EmptyDatabaseName));
            mappers.Add(Persistency.Model.RpmMeas.className, new MiveDor.DAL.SQLite.RpmMapper(EmptyDatabaseName));
            mappers.Add(Persistency.Model.TemperatureMeas.className, new MiveDor.DAL.SQLite.Version6.TemperatureMapper(EmptyDatabaseName));
            mappers.Add(Persistency.Model.USBasicMeas.className, new MiveDor.DAL.SQLite.Version6.USBasicMapper(EmptyDatabaseName));
            mappers.Add(Persistency.Model.USExtendedMeas.className, new MiveDor.DAL.SQLite.Version6.USExtendedMapper(EmptyDatabaseName));
            mappers.Add("Wavefile", new MiveDor.DAL.SQLite.WavefileMapper(EmptyDatabaseName));
            // The returned table covers the same keys as SQLitePersistenceLayer.GetMappers; a new
            // entity type needs an entry in both methods to be mapped by both layers.
            return mappers;
        }

        /// <summary>
        /// static getter of SQLiteEmptyPersistencelayer - Singleton pattern
        /// </summary>
        public static SQLiteEmptyPersistenceLayer GetInstance
        {
            get
            {
                // Lazy creation: the first read constructs the layer and fixes EmptyDatabaseName,
                // and later reads return that same object. The check and the assignment are two
                // separate steps with no lock around them.
                if (m_layer == null)
                {
                    m_layer = new SQLiteEmptyPersistenceLayer();
                }
                return m_layer;
            }
        }
    }

	/// <summary>
    /// Class having a collection of objects mappers
    /// for SQLite.
    /// It is using a singleton pattern.
	/// </summary>
    class SQLitePersistenceLayer : AbstractPersistenceLayer
	{
		#region Variables

		/// <summary>
		/// Separate static field from the empty layer's, so the two singletons are created and held
		/// independently.
		/// </summary>
		private static SQLitePersistenceLayer m_layer = null;
		#endregion

		#region methods
		/// <summary>
		/// Get mappers
		/// </summary>
        /// <returns>a Hashtable composed with complex classes mappers</returns>
        public override System.Collections.Hashtable GetMappers()
        {
            // Builds a new table of mappers each time, with no database path passed in. Which
            // database these mappers open is left to their parameterless constructors.
            System.Collections.Hashtable mappers = new System.Collections.Hashtable();
            // Keys match those of the empty layer one for one, so a caller can switch layers
            // without changing its lookups.
            mappers.Add(Persistency.Model.DeviceInformation.className, new MiveDor.DAL.SQLite.Version6.DeviceInformationMapper());
            mappers.Add("AbsoluteAlarm", new MiveDor.DAL.SQLite.AbsoluteAlarmMapper());
            mappers.Add("AlarmHeader", new MiveDor.DAL.SQLite.AlarmHeaderMapper());
            mappers.Add("AlarmInNode", new MiveDor.DAL.SQLite.AlarmInNodeMapper());
            mappers.Add(Persistency.Model.CategoryDetail.className, new MiveDor.DAL.SQLite.Version6.CategoryDetailMapper());
            mappers.Add(Persistency.Model.Narrative.className, new MiveDor.DAL.SQLite.EventNarrativeMapper());
            mappers.Add("Event", new MiveDor.DAL.SQLite.EventMapper());
            mappers.Add("ListNode", new MiveDor.DAL.SQLite.ListNodeMapper());
            mappers.Add("List", new MiveDor.DAL.SQLite.ListMapper());
            mappers.Add("Logbook", new MiveDor.DAL.SQLite.LogbookMapper());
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
            // Uses the non-Version6 PcInformationMapper, which is the only mapper type that
            // differs from the empty layer's table.
            mappers.Add(Persistency.Model.PcInformation.className, new MiveDor.DAL.SQLite.PcInformationMapper());
            mappers.Add("TableInformation", new MiveDor.DAL.SQLite.TableInformationMapper());
            mappers.Add("AcousticBasicMeas", new MiveDor.DAL.SQLite.AcousticBasicMapper());
            mappers.Add("AcousticExtendedMeas", new MiveDor.DAL.SQLite.AcousticExtendedMapper());
            mappers.Add(Persistency.Model.MFLMeas.className, new MiveDor.DAL.SQLite.MFLMapper());
            mappers.Add(Persistency.Model.RpmMeas.className, new MiveDor.DAL.SQLite.RpmMapper());
            mappers.Add(Persistency.Model.TemperatureMeas.className, new MiveDor.DAL.SQLite.Version6.TemperatureMapper());
            mappers.Add(Persistency.Model.USBasicMeas.className, new MiveDor.DAL.SQLite.Version6.USBasicMapper());
            mappers.Add(Persistency.Model.USExtendedMeas.className, new MiveDor.DAL.SQLite.Version6.USExtendedMapper());
            mappers.Add("Wavefile", new MiveDor.DAL.SQLite.WavefileMapper());
            return mappers;
        }
		#endregion

		#region Properties
		/// <summary>
		/// static getter of SQLitePersistenceLayer - Singleton pattern
		/// </summary>
		public static SQLitePersistenceLayer GetInstance 
		{
			get 
			{
				// Same lazy pattern as the empty layer: the first read creates the instance, and
				// every later read returns it unchanged.
				if (m_layer == null)
				{
					m_layer = new SQLitePersistenceLayer();
				}
				return m_layer;
			}
		}
		#endregion

	}
}
