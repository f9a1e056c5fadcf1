using System;
using System.Data;

namespace GARRALIA2xxDAL.SQLite
{
    /// <summary>
    /// Helpers for reading rows of databases of different versions
    /// </summary>
    public static class SQLiteDALHelper
    {
        /// <summary>
        /// True when the row has a column of that name
        /// </summary>
        public static bool HasColumn(IDataRecord record, string columnName)
        {
            for (int i = 0; i < record.FieldCount; i++)
            {
                if (string.Equals(record.GetName(i), columnName, StringComparison.OrdinalIgnoreCase))
                {
                    return true;
                }
            }
            return false;
        }
    }
}
