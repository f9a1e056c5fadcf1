using System;
using System.Collections.Generic;

using System.Data.SQLite;

using Infragistics.Win.UltraWinGrid;
using MiveDor.Tools;
using SingletonLogger.Logger;

namespace Persistency.DAL
{
    /// <summary>
    /// The PersistenceLayerMapper class defines the interface for PersistenceLayerMappers
    /// 
    /// Strategies pattern: This is the context, of the Strategy pattern
    /// </summary>
    public abstract class PersistenceLayerMapper
    {
        public abstract List<object> Get();

        public abstract List<object> Get(object entity);

        public abstract List<object> Get(object entity, object filterObj1);

        public abstract List<object> Get(object entity, object filterObj1, object filterObj2);

        public abstract object GetFromStorage(Guid guid);

        public abstract void Set(object obj);

        public abstract void Remove(object obj, bool isRealDelete);

        public abstract void Remove(object obj, object objFilter, bool isRealDelete);

        public abstract void RecreateTable();

        public abstract void CloseDatabase();
    }
}
