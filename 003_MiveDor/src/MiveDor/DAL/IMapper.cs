/*
 * Declares an internal data-access contract. It reads objects with up to three Object arguments or
 * by Guid, stores and removes them, and recreates the table, clears the cache or closes the
 * database. Parameters and results are untyped Object, so callers cast.
 */
using System;
using System.Collections.Generic;

namespace MiveDor.DAL
{
    interface IMapper
    {
        List<Object> Get();
        List<Object> Get(Object filter);
        List<Object> Get(Object entity, Object filter);
        List<Object> Get(Object entity, Object filterObj1, Object filterObj2);
        Object Get(Guid uid);
        void Set(Object obj);
        void Remove(Object obj, Boolean isRealDelete);
        void Remove(Object obj, Object objFilter, Boolean isRealDelete);
        void RecreateTable();
        void ClearCache();
        void CloseDatabase();
    }
}
