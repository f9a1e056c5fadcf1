using System;
using System.Collections.Generic;
using System.Collections;
using System.Globalization;
using System.Threading;

namespace MiveDor.DAL
{
    #region DatabaseParameters
    public class DatabaseParameters
    {
        string m_host = string.Empty;
        public string p_host
        {
            get { return m_host; }
            set { m_host = value; }
        }

        string m_userName = string.Empty;
        public string p_userName
        {
            get { return m_userName; }
            set { m_userName = value; }
        }

        string m_password = string.Empty;
        public string p_password
        {
            get { return m_password; }
            set { m_password = value; }
        }

        string m_database = string.Empty;
        public string p_database
        {
            get { return m_database; }
            set { m_database = value; }
        }

        public override string ToString()
        {
            return  "DatabaseParameters:" +
            " host: " + p_host +
            " username: " + p_userName +
            " password: " + p_password +
            " db: " + p_database;
        }
    }
    #endregion

    /// <summary>
    /// This facade wrap the persistence layer factory. 
    /// Use this facade for all persistence call, it knows which persistence layer must be called 
    /// The type parameter is needed by the factory, we don't want to set it in the code
    /// </summary>
    public class PersistenceFacade : IPersistenceFacade
    {

        #region Variables
        /// <summary>
        /// Singleton pattern
        /// </summary>
        static PersistenceFacade m_facade;

        /// <summary>
        /// Object that really does the job
        /// </summary>
        IPersistenceFacade m_persistantLayer;

        /// <summary>
        /// Property store the persistence layer type to use
        /// </summary>
        PersistenceLayerFactory.PersistenceLayerType m_type;

        /// <summary>
        /// Property store the lazyness level of the application
        /// </summary>
        protected int m_level;

        /// <summary>
        /// Stack call depth
        /// </summary>		
        int m_callDepth;


        #endregion

        #region Constructor
        /// <summary>
        /// Creates a new instance of the PersistenceFacade class
        /// </summary>
        private PersistenceFacade()
        {
            // force the 4 chars number string convention
            CultureInfo ci = new CultureInfo("en-US");
            Thread.CurrentThread.CurrentCulture = ci;

            // set persistence layer type
            m_type = PersistenceLayerFactory.PersistenceLayerType.PostGreSQL;
            

            // create layer object
            m_persistantLayer = PersistenceLayerFactory.GetPersistenceLayer(m_type);
        }
        #endregion

        #region IPersistenceFacade Members

        public void ClearCache()
        {
            m_persistantLayer.ClearCache();
        }

        /// <summary>
        /// Get all object
        /// </summary>
        /// <returns></returns>
        public List<object> Get(string className)
        {       
            return m_persistantLayer.Get(className);
        }
        /// <summary>
        /// Get the data from entity
        /// </summary>
        /// <returns></returns>
        public List<object> Get(object entity, string className)
        { 
            return m_persistantLayer.Get(entity, className);
        }

        /// <summary>
        /// Get the data with filter (eg get List of childs)
        /// </summary>
        /// <param name="entity">Entity (how the object is mapped in the DB)</param>
        /// <param name="filterObj">Filter to specified the concerned list e.g. for the element ObjectInTreeNode</param>
        /// <param name="className">The className e.g "test.plan"</param>
        public List<object> Get(object entity, object filterObj, string className)
        { return m_persistantLayer.Get(entity,filterObj, className);}
        
        /// <summary>
        /// Get the data with two filters
        /// </summary>
        /// <param name="className">The className e.g "test.plan"</param>
        public List<object> Get(object entity, object filterObj1, object filterObj2, string className)
        { return m_persistantLayer.Get(entity, filterObj1,filterObj2, className);}

        /// <summary>
        /// Get the data from Uid in cache or storage
        /// </summary>
        /// <param name="uid"> Uid</param>
        /// <param name="className">The className e.g "test.plan"</param>
        public object Get(System.Guid uid, string className)
        { 
            return m_persistantLayer.Get(uid, className);
        }

        /// <summary>
        /// Set data in storage and cache
        /// </summary>
        /// <param name="obj">New object to store in sorage and cache</param>
        public void Set(object obj)
        {
            m_persistantLayer.Set(obj);
        }

        /// <summary>
        /// Remove data in storage and cache
        /// </summary>
        /// <param name="obj">Object to remove in sorage and cache</param>
        /// <param name="isRealDelete">TRUE = delete row in the DB, FALSE = just a logical delete</param> 
        public void Remove(object obj, bool isRealDelete)
        {
            m_persistantLayer.Remove(obj,isRealDelete);
        }

        /// <summary>
        /// Remove data in storage and cache
        /// </summary>
        /// <param name="obj">Object to remove in sorage and cache</param>
        /// <param name="objFilter">Filter to specified the concerned list e.g. for the element ObjectInTreeNode</param>
        /// <param name="isRealDelete">TRUE = delete row in the DB, FALSE = just a logical delete</param>
        public void Remove(object obj, object objFilter, bool isRealDelete)
        {
            m_persistantLayer.Remove(obj, objFilter, isRealDelete); 
        }

        /// <summary>
        /// Recreate a table
        /// </summary>
        /// <param name="className">Class concerned</param>
        public void RecreateTable(string className)
        { 
            
            m_persistantLayer.RecreateTable(className);
        }

        /// <summary>
        /// Recreate the whole Database.
        /// </summary>        
        public void RecreateDatabase()
        {  
            m_persistantLayer.RecreateDatabase();
        }

        /// <summary>
        /// Disconnect the DB
        /// </summary>
        public void CloseDatabase()
        {
            m_persistantLayer.CloseDatabase();      
        }
        #endregion

        #region Properties
        public static PersistenceFacade GetInstance
        {
            get
            {
                // create instance of class (singleton pattern)
                if (m_facade == null)
                {
                    m_facade = new PersistenceFacade();
                }
                return m_facade;
            }
        }

        /// <summary>
        ///  Persistence type
        /// </summary>
        public PersistenceLayerFactory.PersistenceLayerType Type
        {
            get
            {
                return m_type;
            }
            // create persistant layer for the new type
            set
            {
                m_type = value;

                // create the (new) persistent layer depend on the new PersistenceLayerType
                m_persistantLayer = PersistenceLayerFactory.GetPersistenceLayer(value);
            }
        }

        /// <summary>
        /// Lazyness level of the application
        /// </summary>
        public int LazynessLevel
        {
            get
            {
                return m_level;
            }
            set
            {
                m_level = value;
            }
        }

        /// <summary>
        /// Stack call depth
        /// </summary>
        public int CallDepth
        {
            get
            {
                return m_callDepth;
            }
            set
            {
                m_callDepth = value;
            }
        }
        #endregion
    }
}
