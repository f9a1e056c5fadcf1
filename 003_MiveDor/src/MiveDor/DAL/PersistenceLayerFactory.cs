/*
 * Turns a PersistenceLayerType value into the IPersistenceFacade implementation that callers
 * delegate to. GetPersistenceLayer maps each listed member to that layer class's static
 * GetInstance, so the factory builds nothing itself. Asking twice for the same type gives back the
 * same shared object.
 */
using System;

namespace MiveDor.DAL
{
    /// <summary>
    /// Entry point to instanciate persistence layer depend on type
    /// </summary>
    public abstract class PersistenceLayerFactory
    {
        /// <summary>
        /// Type of persistance layer needed 
        /// </summary>
        public enum PersistenceLayerType { 
            /// <summary>
            /// Members take implicit values in declaration order from 0, so PostGreSQL is 0 and
            /// SQLiteEmptyVersion8 is 9. Inserting a member renumbers every member after it.
            /// </summary>
            PostGreSQL,
            SQLiteBase,
            SQLite,
            SQLiteEmpty,
            SQLiteVersion6,
            SQLiteEmptyVersion6,
            SQLiteVersion7,
            SQLiteEmptyVersion7,
            SQLiteVersion8,
            SQLiteEmptyVersion8
        };

        /// <summary>
        /// Static auto-property, so one value is shared by all callers and it is null until
        /// something assigns it.
        /// </summary>
        public static string DatabaseName
        {
            get;set;
        }
        /// <summary>
        /// Create the persistance layer depend on the PersistenceLayerType
        /// </summary>
        /// <param name="layerType">Persistence layer type</param>
        /// <returns>Persistence layer</returns>
        public static IPersistenceFacade GetPersistenceLayer(PersistenceLayerType layerType)
        {
            // create appropriate layer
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
                // The Version6, Version7 and Version8 cases reuse the class names
                // SQLitePersistenceLayer and SQLiteEmptyPersistenceLayer, so the namespace
                // qualifier picks which one is returned.
                case PersistenceLayerType.SQLiteVersion6:
                    return DAL.Version6.SQLitePersistenceLayer.GetInstance;
                case PersistenceLayerType.SQLiteEmptyVersion6:
                    return DAL.Version6.SQLiteEmptyPersistenceLayer.GetInstance;
                case PersistenceLayerType.SQLiteVersion7:
                    return DAL.Version7.SQLitePersistenceLayer.GetInstance;
                case PersistenceLayerType.SQLiteEmptyVersion7:
                    return DAL.Version7.SQLiteEmptyPersistenceLayer.GetInstance;
                case PersistenceLayerType.SQLiteVersion8:
                    return DAL.Version8.SQLitePersistenceLayer.GetInstance;
                case PersistenceLayerType.SQLiteEmptyVersion8:
                    return DAL.Version8.SQLiteEmptyPersistenceLayer.GetInstance;
                // Reached by a value outside the declared members, for example
                // (PersistenceLayerType)42. A member added to the enum without a case here also
                // lands in this branch and throws.
                default:
                    throw new Exception("PersistenceLayerType unknown");
            }
        }
    }
}
