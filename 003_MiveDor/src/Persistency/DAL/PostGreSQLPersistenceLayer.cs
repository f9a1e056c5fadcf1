/*
 * Hands out one lazily created PostgreSQL persistence layer via GetInstance; GetMappers returns a
 * new, empty Hashtable on each call.
 */
using System.Collections;

namespace Persistency.DAL
{
    internal class PostGreSQLPersistenceLayer : AbstractPersistenceLayer
    {
        private static PostGreSQLPersistenceLayer m_layer;


        public override Hashtable GetMappers()
        {
            // Nothing is registered, so lookups in it find no mapper.
            Hashtable mappers = new Hashtable();
            return mappers;
        }
        public static PostGreSQLPersistenceLayer GetInstance
        {
            get
            {
                if (m_layer == null)
                {
                    m_layer = new PostGreSQLPersistenceLayer();
                }
                return m_layer;
            }
        }
    }
}
