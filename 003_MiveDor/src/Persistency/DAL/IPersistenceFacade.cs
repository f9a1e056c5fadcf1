using System;
using System.Collections.Generic;

namespace Persistency.DAL
{
    /// <summary>
    /// Base class for all persistence facade implementations
    /// </summary>
    public interface IPersistenceFacade
    {
        /// <summary>
        /// Clear cache
        /// Should be called before the object instances are manipulated outside published API of the application
        /// </summary>
        void ClearCache();

        /// <summary>
        /// Retrieve list of objects from database
        /// </summary>
        /// <param name="className">Type of containing objects</param>
        /// <returns></returns>
        List<object> Get(string className);

        /// <summary>
        /// Retrieve list of objects from database based on example instance
        /// </summary>
        /// <param name="entity">Instance that will serve as an example</param>
        /// <param name="className">Type of retrieving list</param>
        /// <returns></returns>
        List<object> Get(object entity, string className);

        List<object> Get(object entity, object filterObj, string className);

        List<object> Get(object entity, object filterObj1, object filterObj2, string className);

        object Get(Guid uid, string className);

        void Set(Object obj);

        void Remove(Object obj, bool isRealDelete);

        void Remove(Object obj, Object objFilter, bool isRealDelete);

        void RecreateTable(string className);

        void RecreateDatabase();

        void CloseDatabase();
    }
}
