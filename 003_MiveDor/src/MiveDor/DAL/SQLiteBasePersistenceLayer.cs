using System.Collections;
using Persistency.Model;
using MiveDor.DAL.SQLite;

namespace MiveDor.DAL
{
    /// <summary>
    /// Persistent layer manager for SQLite database
    /// </summary>
    class SQLiteBasePersistenceLayer : AbstractPersistenceLayer
    {
        #region Variable
        static SQLiteBasePersistenceLayer m_layer;        
        #endregion

        #region AbstractPersistenceLayer
        /// <summary>
        /// Store mappers according to class name
        /// </summary>
        /// <returns>Hashtable of mapper</returns>
        public override Hashtable GetMappers()
        {           
            return new Hashtable {
                { DeviceInformation.className, new SQLite.Version6.DeviceInformationMapper()}                
                ,{ PcInformation.className, new PcInformationMapper()}
            };
        }
        #endregion

        #region Properties

        /// <summary>
        ///  Method to create instance of class (singleton pattern)
        /// </summary>
        public static SQLiteBasePersistenceLayer GetInstance
        {
            get
            {
                if (m_layer == null)
                {
                    // create the layer type
                    m_layer = new SQLiteBasePersistenceLayer();
                }
                return m_layer;
            }
        }
        #endregion
    }
}
