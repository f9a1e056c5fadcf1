using System.Collections;
using Persistency.Model;
using SingletonLogger.Logger;

namespace MiveDor.DAL
{
    /// <summary>
    /// Persistent layer manager for PostGRESQL
    /// </summary>
    class PostGreSQLPersistenceLayer : AbstractPersistenceLayer
    {
        #region Variable
        static PostGreSQLPersistenceLayer m_layer;
        #endregion
        #region AbstractPersistenceLayer
        /// <summary>
        /// Store mappers according to class name
        /// </summary>
        /// <returns>Hashtable of mapper</returns>
        public override Hashtable GetMappers()
        {                        
            return new Hashtable();
        }
        #endregion

        #region Properties

        /// <summary>
        ///  Method to create instance of class (singleton pattern)
        /// </summary>
        public static PostGreSQLPersistenceLayer GetInstance
        {
            get
            {
                if (m_layer == null)
                {
                    // create the layer type
                    m_layer = new PostGreSQLPersistenceLayer();
               
                }
                return m_layer;
            }
        }
        #endregion
    }
}
