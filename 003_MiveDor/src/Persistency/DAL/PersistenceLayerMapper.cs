using System;
using System.Collections.Generic;
using Persistency.Model;

namespace Persistency.DAL
{
    /// <summary>
    /// Abstract base class for Persistence layer mappers
    /// These mappers are defined as internal because DAL shouldn't
    /// be accessed directly, but through the facade.
    /// </summary>
    internal abstract class PersistenceLayerMapper : IMapper
    {
        private Dictionary<string, object> m_cache_list = new Dictionary<string, object> ();
        protected bool m_data_sync = false;

        /// <summary>
        /// Provide access to the objects cached in memory
        /// </summary>
        protected Dictionary<string, object> cacheList
        {
            get { return m_cache_list; }
            set { m_cache_list = value; }
        }

        /// <summary>
        /// Retrieves all objects of type T from storage
        /// </summary>
        /// <returns></returns>
        abstract public List<object> Get();

        /// <summary>
        /// Retrieve a an object of type T from database based on the information within a sample of type T
        /// </summary>
        /// <param name="entity">Sample of type T</param>
        /// <returns>Object of type T</returns>
        abstract public List<object> Get(object entity);

        /// <summary>
        /// Retrieve a an object of type T from database based on the information within a sample of type T
        /// filtered on 1 field
        /// </summary>
        /// <param name="entity">Sample of type T</param>
        /// <param name="guid">Filter object (null means no filtering)</param>
        /// <returns>Object of type T</returns>
        abstract public List<object> Get(object entity, object filter);

        /// <summary>
        /// Retrieve a an object of type T from database based on the information within a sample of type T
        /// filtered on 2 fields
        /// </summary>
        /// <param name="entity">Sample of type T</param>
        /// <param name="guid">Filter object (null means no filtering)</param>
        /// <returns>Object of type T</returns>
        abstract public List<object> Get(object entity, object filter1, object filter2);

        /// <summary>
        /// Retrieve a single object of type T from database based on the unique id
        /// Because of the generic typing is is not possible to force the type of T to be derived from 
        /// a type with a defined GUID.
        /// T therefore has to be cast befor calling the get.
        /// </summary>
        /// <param name="guid"></param>
        /// <returns></returns>
        virtual public object Get(Guid uid)
        {
            if (m_cache_list.ContainsKey(uid.ToString()))
                return m_cache_list[uid.ToString()];

            return GetFromStorage(uid);
        }

        /// <summary>
        /// Retrieve a an object of type T from storage
        /// </summary>
        /// <param name="entity">Sample of type T</param>
        /// <returns>Object of type T</returns>
        abstract public object GetFromStorage(Guid uid);

        /// <summary>
        /// Clear the local cache of the mapper
        /// </summary>
        virtual public void ClearCache()
        {
            m_cache_list.Clear();
            m_data_sync = false;
        }

        /// <summary>
        /// Save an object into storage
        /// </summary>
        /// <param name="entity"></param>
        abstract public void Set(object obj);

        /// <summary>
        /// Remove an object from storage
        /// </summary>
        /// <param name="obj">Object to remove (ID must exist)</param>
        abstract public void Remove(object obj, bool isRealDelete);

        /// <summary>
        /// Remove an object from storage, based on filter object
        /// </summary>
        /// <param name="obj">Object to remove (ID must exist)</param>
        abstract public void Remove(object obj, object objFilter, bool isRealDelete);

        /// <summary>
        /// Re-create storage according to class definfitions
        /// This procedure will destroy all data already in storage!
        /// </summary>
        abstract public void RecreateTable();

        /// <summary>
        /// Release database connection
        /// </summary>
        abstract public void CloseDatabase();
    }
}
