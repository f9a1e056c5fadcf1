using System;
using System.Collections.Generic;
using System.Data.SQLite;

using SingletonLogger.Logger;
using Persistency.Model;
using Persistency.DAL.SQLite;
using Persistency.DAL.SQLite.Version6;
namespace Persistency.DAL
{
    public interface IPersistenceFacade
    {
        void ClearCache();
        List<Object> Get(String className);
        List<Object> Get(Object entity, String className);
        List<Object> Get(Object entity, Object filter, String className);
        List<Object> Get(Object entity, Object filter1, Object filterObj2, String className);
        Object Get(Guid uid, String className);
        void Set(object obj);
        void Remove(object obj, bool isRealDelete);
        void Remove(Object obj, Object objFilter, bool isRealDelete);
        void RecreateTable(String className);
        void RecreateDatabase();
        void CloseDatabase();
    }
}
