using System;
using System.Collections.Generic;
using System.Collections;
using SingletonLogger.Logger;

namespace Persistency.DAL
{
    /// <summary>
    /// AbstractPersistenceLayer is the base class for implementing the Factory-pattern
    /// It encapcluates and applies abstraction to the domain classes and the use by the facade
    /// Concreate implementation decides on which classes to include in DAL
    /// </summary>
    abstract class AbstractPersistenceLayer : IPersistenceFacade
    {
        /// <summary>
        /// The mappers to encapsulated by facade
        /// </summary>
        public Hashtable m_mappers = null;

        /// <summary>
        /// Since constructors cannot be viral, we cannot call virtual methods inside constructors
        /// This Gets the mappers to construct in concreate implementation of class
        /// </summary>
        /// <returns>List of mappers</returns>
        abstract public Hashtable GetMappers();

        /// <summary>
        /// Constructor which sets domain class instances based on concreate implementation
        /// </summary>
        public AbstractPersistenceLayer()
        {
            m_mappers = GetMappers();
        }

        /// <summary>
        /// Encapsulate all mappers of the facade for bulk operations concerning the cache
        /// i.g. clearing, cleaning
        /// </summary>
        public void ClearCache()
        {
            foreach (string _className in m_mappers.Keys)
            {
                ClearCache(_className);
            }
        }

        /// <summary>
        /// Clear the cache of a specific type
        /// </summary>
        /// <param name="className">String representation of type</param>
        private void ClearCache(string className)
        {
            if (!m_mappers.ContainsKey(className))
            {
                Log.Instance.LogMsg(string.Format("Unhandled class type ({0}) in DAL.", className), Log.Level.Error);
                throw new Exception(string.Format("Unhandled class type ({0}) in DAL.", className));
            }

            IMapper _mapper = (IMapper)(m_mappers[className]);
            _mapper.ClearCache();
        }

        /// <summary>
        /// Interface method to retrieve all objects of a kind from database
        /// </summary>
        /// <param name="className">String representation of sort</param>
        /// <returns>List of sorted objects</returns>
        public List<object> Get(string className)
        {
            if (!m_mappers.ContainsKey(className))
            {
                Log.Instance.LogMsg(string.Format("Unhandled class type ({0}) in DAL.", className), Log.Level.Error);
                return new List<object>();
            }

            IMapper _mapper = (IMapper)(m_mappers[className]);
            return _mapper.Get();
        }



        /// <summary>
        /// Interface method to retrieve all objects of a kind from database
        /// </summary>
        /// <param name="className">String representation of sort</param>
        /// <param name="entity">Sample instance of type provided by className</param>
        /// <returns>List of sorted objects</returns>
        public List<object> Get(object entity, string className)
        {
            if (!m_mappers.ContainsKey(className))
            {
                Log.Instance.LogMsg(string.Format("Unhandled class type ({0}) in DAL.", className), Log.Level.Error);
                return new List<object>();
            }

            IMapper _mapper = (IMapper)(m_mappers[className]);
            return _mapper.Get(entity);
        }

        /// <summary>
        /// Interface method to retrieve all objects of a kind from database
        /// </summary>
        /// <param name="className">String representation of sort</param>
        /// <param name="entity">Sample instance</param>
        /// <param name="filter">Filter instance</param>
        /// <returns>List</returns>
        public List<object> Get(object entity, object filter, string className)
        {
            if (!m_mappers.ContainsKey(className))
            {
                Log.Instance.LogMsg(string.Format("Unhandled class type ({0}) in DAL.", className), Log.Level.Error);
                return new List<object>();
            }

            IMapper _mapper = (IMapper)(m_mappers[className]);

            return _mapper.Get(entity, filter);
        }

        /// <summary>
        /// Interface method to retrieve all objects of a kind from database
        /// </summary>
        /// <param name="className">String representation of sort</param>
        /// <param name="entity">Sample instance</param>
        /// <param name="filter1">Filter instance number 1</param>
        /// <param name="filter2">Filter instance number 2</param>
        /// <returns>List</returns>
        public List<object> Get(object entity, object filterObj1, object filterObj2, string className)
        {
            if (!m_mappers.ContainsKey(className))
            {
                Log.Instance.LogMsg(string.Format("Unhandled class type ({0}) in DAL.", className), Log.Level.Error);
                return new List<object>();
            }

            IMapper _mapper = (IMapper)(m_mappers[className]);

            return _mapper.Get(entity, filterObj1, filterObj2);
        }

        /// <summary>
        /// Interface method to retrieve an object 
        /// </summary>
        /// <param name="entity">String representation of sort</param>
        /// <param name="guid">Unique identifier</param>
        /// <returns></returns>
        public object Get(Guid uid, string className)
        {
            if (!m_mappers.ContainsKey(className))
            {
                Log.Instance.LogMsg(string.Format("Unhandled class type ({0}) in DAL.", className), Log.Level.Error);
                return new List<object>();
            }

            IMapper _mapper = (IMapper)(m_mappers[className]);

            return _mapper.Get(uid); 
        }

        /// <summary>
        /// Interface method to all set commands
        /// Redirects call to mapper based on type passed 
        /// </summary>
        /// <param name="obj"></param>
        public void Set(Object obj)
        {
            Type _type = obj.GetType();
        
            if (!m_mappers.ContainsKey(_type.Name))
            {
                Log.Instance.LogMsg(string.Format("Unhandled class type ({0}) in DAL.", _type.Name), Log.Level.Error);
                throw new Exception(string.Format("Unhandled class type ({0}) in DAL.", _type.Name));
            }

            IMapper _mapper = (IMapper)(m_mappers[_type.Name]);
           _mapper.Set(obj);
        }

        /// <summary>
        /// Interface method to all remove commands
        /// </summary>
        /// <param name="obj"></param>
        public void Remove(Object obj, bool isRealDelete)
        {
            Type _type = obj.GetType();

            if (!m_mappers.ContainsKey(_type.Name))
            {
                Log.Instance.LogMsg(string.Format("Unhandled class type ({0}) in DAL.", _type.Name), Log.Level.Error);
                throw new Exception(string.Format("Unhandled class type ({0}) in DAL.", _type.Name));
            }

            IMapper _mapper = (IMapper)(m_mappers[_type.Name]);
            _mapper.Remove(obj,isRealDelete);
        }


        /// <summary>
        /// Interface method to all remove commands
        /// </summary>
        /// <param name="obj"></param>
        public void Remove(Object obj, Object objFilter, bool isRealDelete)
        {
            Type _type = obj.GetType();

            if (!m_mappers.ContainsKey(_type.Name))
            {
                Log.Instance.LogMsg(string.Format("Unhandled class type ({0}) in DAL.", _type.Name), Log.Level.Error);
                throw new Exception(string.Format("Unhandled class type ({0}) in DAL.", _type.Name));
            }

            IMapper _mapper = (IMapper)(m_mappers[_type.Name]);
            _mapper.Remove(obj,objFilter,isRealDelete);
        }

        /// <summary>
        /// Interface method to drop and recreate table
        /// </summary>
        /// <param name="className"></param>
        public void RecreateTable(string className)
        {
            if (!m_mappers.ContainsKey(className))
            {
                Log.Instance.LogMsg(string.Format("Unhandled class type ({0}) in DAL.", className), Log.Level.Error);
                throw new Exception(string.Format("Unhandled class type ({0}) in DAL.", className));
            }

            IMapper _mapper = (IMapper)(m_mappers[className]);

            _mapper.RecreateTable();
        }

        /// <summary>
        /// Interface method to drop and recreate table
        /// </summary>
        /// <param name="className"></param>
        public void RecreateDatabase()
        {
            foreach (string _className in m_mappers.Keys)
            {
                IMapper _mapper = (IMapper)(m_mappers[_className]);
                _mapper.RecreateTable();
            }
        }

        /// <summary>
        /// Release DB connection
        /// </summary>
        public void CloseDatabase()
        {
            foreach (string _className in m_mappers.Keys)
            {
                IMapper _mapper = (IMapper)(m_mappers[_className]);
                _mapper.CloseDatabase();
            }
        }
    }
}
