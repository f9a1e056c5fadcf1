using System;
using System.Collections;
using System.Collections.Generic;
using Persistency.Model;
using SingletonLogger.Logger;

namespace MiveDor.DAL
{
    /// <summary>
    /// This abstract class manage mappers. It's the parent of all persistent layers : PostGRESQL and SQLITE
    /// If new persistent layer are created they need to be placed under the MiveDor.DAL namespace
    /// </summary>
    abstract class AbstractPersistenceLayer : IPersistenceFacade
    {
        /// <summary>
        /// Map to store mapper for persistence class factory
        /// </summary>
        public  Hashtable m_mappers = null;

        /// <summary>
        /// GetMappers runs from the base constructor before any derived constructor body, so an
        /// override may rely only on derived field initializers, not on state set in the derived
        /// constructor.
        /// </summary>
        public AbstractPersistenceLayer()
        {          
            // create a list of Mapper object for persistence layer factory
            m_mappers = this.GetMappers(); 
        }

          /// <summary>
        /// Get the mapper corresponding to the desired type
        /// </summary>
        public abstract Hashtable GetMappers();

        /// <summary>
        /// Clear the cache of  all mappers
        /// </summary>
        public void ClearCache()
        {
            // Keys come from m_mappers itself, so the throwing branch of ClearCache(string) is not
            // reached from this loop. Changing m_mappers while enumerating throws
            // InvalidOperationException.
            foreach (string className in m_mappers.Keys)
            {
                ClearCache(className);
            }
        }

        /// <summary>
        /// Clear the cache for the class
        /// </summary>
        private void ClearCache(string className)
        {


            if (m_mappers.ContainsKey(className))
            {
                ((IMapper)m_mappers[className]).ClearCache();
            }
            else
            {
                // unable to find mapper and clear
                Log.Instance.LogMsg(string.Format("Unhandled class type ({0}) in DAL.", className), Log.Level.Error);
                // Unlike the read paths, an unknown class here is logged and then raised as an
                // exception.
                throw new Exception(string.Format("Unhandled class type ({0}) in DAL.", className));
            }
        }

        #region IPersistenceFacade Members

        /// <summary>
        /// Get all objects
        /// </summary>
        public List<object> Get(string className)
        {
            // Reads on an unknown class are logged and degrade to an empty result, while writes,
            // ClearCache and RecreateTable throw. A null className throws ArgumentNullException
            // from Hashtable.ContainsKey rather than taking the logged branch.
            if (m_mappers.ContainsKey(className))
            {
                return ((IMapper)m_mappers[className]).Get();
            }
            else
            {
                // return empty list
                Log.Instance.LogMsg(string.Format("Unhandled class type ({0}) in DAL.", className), Log.Level.Error);
                // A new list is returned on every call, so callers may modify it without affecting
                // later calls.
                return new List<object>();
            }
        }

        /// <summary>
        /// Get the data in Cache
        /// </summary>
        public List<object> Get(object entity, string className)
        {
            if (m_mappers.ContainsKey(className))
            {
                return ((IMapper)m_mappers[className]).Get(entity);
            }
            else
            {
                // return empty list
                Log.Instance.LogMsg(string.Format("Unhandled class type ({0}) in DAL.", className), Log.Level.Error);
                return new List<object>();
            }
        }

        /// <summary>
        /// Get the data in Cache with filter (eg get List of childs)
        /// </summary>
        public List<object> Get(object entity, object filter, string className)
        {
            if (m_mappers.ContainsKey(className))
            {
                return ((IMapper)m_mappers[className]).Get(entity, filter);
            }
            else
            {
                // return empty list
                Log.Instance.LogMsg(string.Format("Unhandled class type ({0}) in DAL.", className), Log.Level.Error);
                return new List<object>();
            }
        }

        /// <summary>
        /// Get the data with two filters
        /// </summary>
        public List<object> Get(object entity, object filterObj1, object filterObj2, string className)
        {
            if (m_mappers.ContainsKey(className))
            {
                return ((IMapper)m_mappers[className]).Get(entity, filterObj1,filterObj2);
            }
            else
            {
                // return empty list
                Log.Instance.LogMsg(string.Format("Unhandled class type ({0}) in DAL.", className), Log.Level.Error);
                return new List<object>();
            }

        }

        /// <summary>
        /// Get the data from Uid in cache or storage
        /// </summary>
        public object Get(System.Guid uid, string className)
        {
            if (m_mappers.ContainsKey(className))
            {
                return ((IMapper)m_mappers[className]).Get(uid);
            }
            else
            {
                // unknown class: nothing found
                Log.Instance.LogMsg(string.Format("Unhandled class type ({0}) in DAL.", className), Log.Level.Error);
                // Callers cannot tell an unknown class from a uid with no stored object, since
                // both yield null.
                return null;
            }

        }
        /// <summary>
        /// Set data in storage and cache
        /// </summary>
        /// <param name="obj">New object to store in sorage and cache</param>
        public void Set(object obj)
        {
            // Set and both Remove overloads look up the mapper by the short type name without
            // namespace, so GetMappers must key each mapper by Type.Name. A null obj throws
            // NullReferenceException here before any lookup or log.
            Type type = obj.GetType();
            // find the mapper to insert in storage
            if (m_mappers.ContainsKey(type.Name))
            {
                ((IMapper)m_mappers[type.Name]).Set(obj);
            }
            else
            {
                // cannot manage this type
                Log.Instance.LogMsg(string.Format("Unhandled class type ({0}) in DAL.", type.Name),Log.Level.Error);
                throw new Exception(string.Format("Unhandled class type ({0}) in DAL.", type.Name));
            }
        }

        /// <summary>
        /// Remove data in storage and cache
        /// </summary>
        /// <param name="obj">Object to remove in sorage and cache</param>
        /// <param name="isRealDelete">TRUE = delete row in the DB, FALSE = just a logical delete</param> 
        public void Remove(object obj, bool isRealDelete)
        {
            Type type = obj.GetType();
            // find the mapper to insert in storage
            if (m_mappers.ContainsKey(type.Name))
            {
                ((IMapper)m_mappers[type.Name]).Remove(obj, isRealDelete);
            }
            else
            {
               // cannot manage this type
                Log.Instance.LogMsg(string.Format("Unhandled class type ({0}) in DAL.", type.Name),Log.Level.Error);
                throw new Exception(string.Format("Unhandled class type ({0}) in DAL.", type.Name));
            }
        }

        /// <summary>
        /// Remove data in storage and cache
        /// </summary>
        /// <param name="obj">Object to remove in sorage and cache</param>
        /// <param name="objFilter">Filter to specified the concerned list e.g. for the element ObjectInTreeNode</param>
        /// <param name="isRealDelete">TRUE = delete row in the DB, FALSE = just a logical delete</param>        
        public void Remove(object obj, object objFilter, bool isRealDelete)
        {
            Type type = obj.GetType();
            // find the mapper to insert in storage
            if (m_mappers.ContainsKey(type.Name))
            {
                ((IMapper)m_mappers[type.Name]).Remove(obj, objFilter, isRealDelete);
            }
            else
            {
                // cannot manage this type
                Log.Instance.LogMsg(string.Format("Unhandled class type ({0}) in DAL.", type.Name),Log.Level.Error);
                throw new Exception(string.Format("Unhandled class type ({0}) in DAL.", type.Name));
            }

        }

        /// <summary>
        /// recreate a table
        /// </summary>
        /// <param name="className">Class concerned</param>
        public void RecreateTable(string className)
        { 
           if (m_mappers.ContainsKey(className))
            {
                ((IMapper)m_mappers[className]).RecreateTable();
            }
            else
            {
                Log.Instance.LogMsg(string.Format("Unhandled class type ({0}) in DAL.", className), Log.Level.Error);
                throw new Exception(string.Format("Unhandled class type ({0}) in DAL.", className));
            }        
        }

        /// <summary>
        /// Recreate the whole DB
        /// </summary>
        public void RecreateDatabase()
        {
            // Hashtable enumeration order is not defined, so tables are recreated in no fixed
            // order. If one RecreateTable throws, the remaining tables are left as they were.
            foreach (string className in m_mappers.Keys)
            {
                ((IMapper)m_mappers[className]).RecreateTable();
            }
        }

        /// <summary>
        /// close the DB
        /// </summary>
        public void CloseDatabase()
        {
            // An exception from one mapper's CloseDatabase stops the loop, leaving later mappers
            // open.
            foreach (string className in m_mappers.Keys)
            {
                ((IMapper)m_mappers[className]).CloseDatabase();
            }        
        }
        #endregion
    }
}
