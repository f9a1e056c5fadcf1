/*
 * Declares a public data-access contract. Its operations parallel IMapper, but Get and
 * RecreateTable also take a className string, and RecreateDatabase is added. Query results are
 * untyped Object lists, so every caller must cast each element to the class it named.
 */
using System;
using System.Collections.Generic;

namespace MiveDor.DAL
{
    public interface IPersistenceFacade
    {
        void ClearCache();
        List<Object> Get(string className);
        List<Object> Get(Object entity, string className);
        List<Object> Get(Object entity, Object filter, string className);
        List<Object> Get(Object entity, Object filter1, Object filterObj2, string className);
        Object Get(Guid uid, string className);
        void Set(Object obj);
        void Remove(Object obj, Boolean isRealDelete);
        void Remove(Object obj, Object objFilter, Boolean isRealDelete);
        void RecreateTable(String className);
        void RecreateDatabase();
        void CloseDatabase();
    }
}
