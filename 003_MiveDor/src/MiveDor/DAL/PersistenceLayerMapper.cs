using System;
using System.Collections.Generic;
using GARRALIA2xxDAL.SQLite;
using SingletonLogger.Logger;
using Persistency.Model;

namespace MiveDor.DAL
{
    /// <summary>
    /// Abstract class because not all method are redefined in derived class
    /// Cache is here because it's the same for all type of databases
    /// </summary>
    abstract class PersistenceLayerMapper : IMapper
    {
        #region Variables
        /// <summary>
        /// Cache for the data. All data (roots and childs) concerned are loaded in cache
        /// </summary>
        private Dictionary<string, Object> m_cache_list = new Dictionary<string, Object>();

        /// <summary>
        /// A init() parameter
        /// </summary>
        protected bool m_data_sync;
        #endregion

        #region IMapper Members
        public abstract List<object> Get(object entity);
        public abstract List<object> Get(object entity, object filter);
        public abstract List<object> Get(object entity, object filter1, object filter2);
        public abstract List<object> Get();

        /// <summary>
        /// Clear the cache
        /// </summary>
        public virtual void ClearCache()
        {
            m_cache_list.Clear();
            m_data_sync = false;
        }

        /// <summary>
        /// Get the data with Uid in cache or storage
        /// </summary>
        public virtual object Get(System.Guid uid)
        {
            if (m_cache_list.ContainsKey(uid.ToString()))
            {
                return m_cache_list[uid.ToString()];
            }

            // try to find it in database
            return GetFromStorage(uid);
        }

        public abstract void Set(object obj);
        #endregion

        public abstract object GetFromStorage(System.Guid uid);
        public abstract void Remove(object obj, bool isRealDelete);
        public abstract void Remove(object obj, object objFilter, bool isRealDelete);
        public abstract void RecreateTable();
        public abstract void CloseDatabase();

        /// <summary>
        /// Read/Write access to the cache
        /// </summary>
        protected Dictionary<string, Object> cacheList
        {
            get
            {
                return this.m_cache_list;
            }
            set
            {
                this.m_cache_list = value;
            }
        }
    }
}
