/*
 * Supplies one lazily created, shared persistence layer whose mapper table holds just two mappers,
 * for device and PC information, keyed by each model's className. Callers reach it through
 * GetInstance.
 */
using Persistency.DAL.SQLite.Version6;
using Persistency.Model;

namespace Persistency.DAL
{
    internal class SQLiteBasePersistenceLayer : AbstractPersistenceLayer
    {
        #region Attributes

        private static SQLiteBasePersistenceLayer m_layer;
        #endregion

        #region Functions

        // this hash table fills in all the mappers we can use when in the methods below
        // we reference them
        public override System.Collections.Hashtable GetMappers()
        {
            // Each call builds a fresh table and fresh mapper objects.
            System.Collections.Hashtable l_H = new System.Collections.Hashtable();
            l_H.Add(DeviceInformation.className, new DeviceInformationMapper());
            l_H.Add(PcInformation.className, new SQLite.PcInformationMapper());
            return l_H;
        }
        #endregion

        #region Properties

        public static SQLiteBasePersistenceLayer GetInstance
        {
            get
            {
                // Created on first access; later accesses return the same instance.
                if (m_layer == null)
                {
                    m_layer = new SQLiteBasePersistenceLayer();
                }
                return m_layer;
            }
        }
        #endregion
    }
}
