/*
 * Chooses the persistence layer for a requested PersistenceLayerType and returns that layer
 * class's GetInstance object as an IPersistenceFacade.
 */
using System;

namespace Persistency.DAL
{
    /// <summary>
    /// PersistenceLayerFactory
    /// </summary>
    public abstract class PersistenceLayerFactory
    {
        /// <summary>
        /// PersistenceLayerType
        /// </summary>
        public enum PersistenceLayerType
        {
            /// <summary>
            /// The Empty members select layer classes separate from their non-empty counterparts,
            /// and the Version6 and Version7 members pick classes from those namespaces.
            /// </summary>
            PostGreSQL,
            SQLiteBase,
            SQLite,
            SQLiteEmpty,
            SQLiteVersion6,
            SQLiteEmptyVersion6,
            SQLiteVersion7,
            SQLiteEmptyVersion7
        }

        public static string DatabaseName { get; set; }

        /// <summary>
        /// GetPersistenceLayer
        /// </summary>
        /// <param name="layerType"></param>
        /// <returns></returns>
        public static IPersistenceFacade GetPersistenceLayer(PersistenceLayerType layerType)
        {
            // Each call reads the chosen class's GetInstance property again; no layer is
            // constructed here.
            switch (layerType)
            {
                case PersistenceLayerType.PostGreSQL:
                    return PostGreSQLPersistenceLayer.GetInstance;
                case PersistenceLayerType.SQLite:
                    return SQLitePersistenceLayer.GetInstance;
                case PersistenceLayerType.SQLiteEmpty:
                    return SQLiteEmptyPersistenceLayer.GetInstance;
                case PersistenceLayerType.SQLiteBase:
                    return SQLiteBasePersistenceLayer.GetInstance;
                case PersistenceLayerType.SQLiteVersion6:
                    return Version6.SQLitePersistenceLayer.GetInstance;
                case PersistenceLayerType.SQLiteEmptyVersion6:
                    return Version6.SQLiteEmptyPersistenceLayer.GetInstance;
                case PersistenceLayerType.SQLiteVersion7:
                    return Version7.SQLitePersistenceLayer.GetInstance;
                case PersistenceLayerType.SQLiteEmptyVersion7:
                    return Version7.SQLiteEmptyPersistenceLayer.GetInstance;
            }
            // Reached only by values outside the eight named members, such as an integer cast to
            // the enum.
            throw new Exception("PersistenceLayerType unknown");
        }
    }
}
