using System;
using System.Collections.Generic;
using System.Globalization;
using System.Threading;

namespace Persistency.DAL
{
    /// <summary>
    /// The Persistence Facade implements the singleton-pattern which means that
    /// there will only be 1 instance of the facade at any time.
    /// The class exposes the DAL through a CRUD (Create, Read, Update, Delete) interface.
    /// </summary>
    public class PersistenceFacade : IPersistenceFacade
    {
        #region Variables

        private static PersistenceFacade m_facade = null;
        private IPersistenceFacade m_persistantLayer;
        PersistenceLayerFactory.PersistenceLayerType m_type;
        protected int m_level;
        private int m_callDepth;

        #endregion

        #region Constructors

        /// <summary>
        /// Static constructor is called once (That is the way singleton pattern works)
        /// </summary>
        static PersistenceFacade()
        {
        }

        /// <summary>
        /// Private constructor to ensure singleton feature
        /// </summary>
        private PersistenceFacade()
        {
            // Set culture to en-US in order to avoid a gab for number separators
            CultureInfo ci = new CultureInfo("en-US");
            Thread.CurrentThread.CurrentCulture = ci;

            m_type = PersistenceLayerFactory.PersistenceLayerType.PostGreSQL;
            m_persistantLayer = PersistenceLayerFactory.GetPersistenceLayer(m_type);
        }

        #endregion

        #region IPersistenceFacade Implementation

        /// <summary>
        /// Encapsulate all mappers of the facade for bulk operations concerning the cache
        /// i.g. clearing, cleaning
        /// </summary>
        public void ClearCache()
        {
            m_persistantLayer.ClearCache();
        }

        /// <summary>
        /// Entry for all GET requests. Based on class type string. Maps type to decicated mapper.
        /// </summary>
        /// <param name="className"></param>
        /// <returns></returns>
        public List<object> Get(string className)
        {
            return m_persistantLayer.Get(className);
        }

        /// <summary>
        /// Entry for all GET requests. Based on class type string. Maps type to decicated mapper.
        /// </summary>
        /// <param name="className"></param>
        /// <returns></returns>
        public List<object> Get(object entity, string className)
        {
            return m_persistantLayer.Get(entity, className);
        }

        /// <summary>
        /// Entry for all GET requests. Based on class type string. Maps type to decicated mapper.
        /// </summary>
        /// <param name="className"></param>
        /// <returns></returns>
        public List<object> Get(object entity, object filterObj, string className)
        {
            return m_persistantLayer.Get(entity, filterObj, className);
        }

        /// <summary>
        /// Entry for all GET requests. Based on class type string. Maps type to decicated mapper.
        /// </summary>
        /// <param name="className"></param>
        /// <returns></returns>
        public List<object> Get(object entity, object filterObj1, object filterObj2, string className)
        {
            return m_persistantLayer.Get(entity, filterObj1, filterObj2, className);
        }

        /// <summary>
        /// Get based on class name and guid of intended object
        /// </summary>
        /// <param name="uid"></param>
        /// <param name="className"></param>
        /// <returns></returns>
        public object Get(Guid uid, string className)
        {
            return m_persistantLayer.Get(uid, className);
        }

        /// <summary>
        /// Interface method to all set commands
        /// based on type passed 
        /// </summary>
        /// <param name="obj"></param>
        public void Set(object obj)
        {
            m_persistantLayer.Set(obj);
        }

        /// <summary>
        /// Interface method to all remove commands
        /// </summary>
        /// <param name="obj"></param>
        public void Remove(object obj, bool isRealDelete)
        {
            m_persistantLayer.Remove(obj,isRealDelete);
        }

        /// <summary>
        /// Interface method to all remove commands
        /// </summary>
        /// <param name="obj"></param>
        public void Remove(object obj, object objFilter, bool isRealDelete)
        {
            m_persistantLayer.Remove(obj, objFilter, isRealDelete);
        }

        /// <summary>
        /// Delegates command to current persistence source
        /// </summary>
        /// <param name="className"></param>
        public void RecreateTable(string className)
        {
            m_persistantLayer.RecreateTable(className);
        }

        /// <summary>
        /// Delegates command to current persistence source
        /// </summary>
        public void RecreateDatabase()
        {
            m_persistantLayer.RecreateDatabase();
        }

        /// <summary>
        /// Delegates command to current persistence source
        /// </summary>
        public void CloseDatabase()
        {
            m_persistantLayer.CloseDatabase();
        }

        #endregion

        #region Properties

        /// <summary>
        /// Select desired persistence source
        /// </summary>
        public PersistenceLayerFactory.PersistenceLayerType Type
        {
            get { return m_type; }
            set
            {
                m_type = value;
                m_persistantLayer = PersistenceLayerFactory.GetPersistenceLayer(value);
            }
        }

        /// <summary>
        /// Provide singleton access to class
        /// </summary>
        static public PersistenceFacade GetInstance
        {
            get
            {
                if (m_facade == null)
                    m_facade = new PersistenceFacade();

                return m_facade;
            }
        }

        /// <summary>
        /// Getter and setter on laziness for underlying facades
        /// </summary>
        public int LazynessLevel
        {
            get { return m_level; }
            set { m_level = value; }
        }

        /// <summary>
        /// CallDepth indicates how deep we are in the call stack.
        /// </summary>
        public int CallDepth
        {
            get { return m_callDepth; }
            set { m_callDepth = value; }
        }
        #endregion
    }
}
