using System;
using SingletonLogger.Logger;

namespace Persistency.DAL
{
    /// <summary>
    /// The factory class is applying a Singleton design pattern throw instance variable which holds the actual factory type.
    /// It exposes a publik function GetPersistenceLayer which return IPersistenceFacade based on PersistenceLayerType
    /// </summary>
    public class PersistenceLayerFactory
    {

        # region Variables

        public enum PersistenceLayerType { Version7, Version6, Version5, VersionBulk, SAX, Xml, PostGreSQL, SQLite, LanDriverEmpty, SQLiteEmpty, PcEmpty, Version7Bulk };

        #endregion

        /// <summary>
        /// Provide persistence layer
        /// </summary>
        /// <param name="type">Enum type of persistence layer</param>
        /// <returns>Specific implementation of domain class</returns>
        static public IPersistenceFacade GetPersistenceLayer(PersistenceLayerType type)
        {
            switch (type)
            {
                case PersistenceLayerType.PostGreSQL:
                    return PostGreSQLPersistenceLayer.GetInstance;

                case PersistenceLayerType.SQLite:
                    return SQLitePersistenceLayer.GetInstance;

				case PersistenceLayerType.LanDriverEmpty:
					return SQLiteLanDriverPersistenceLayer.GetInstance;

				case PersistenceLayerType.SQLiteEmpty:
					return SQLiteEmptyPersistenceLayer.GetInstance;

                case PersistenceLayerType.PcEmpty:
                    return PcEmptyPersistenceLayer.GetInstance;

                case PersistenceLayerType.Version7:
                    return Version7.MasterFacade.GetInstance;

                default:
                    Log.Instance.LogMsg(null, "Invalid persistence layer type.", null, Log.Level.Error);
                    throw new Exception("Invalid persistence layer type.");
            }
        }
    }
}
