/*
 * Reads tbl_device_information into DeviceInformation objects when the table may lack some
 * columns. Each integer goes through ReadInt; each date is read only when its column exists, is
 * not NULL and is not empty text. This class keeps its own SQLiteDAL besides passing the path to
 * the base mapper, and CloseDatabase closes both.
 */
using System;
using System.Collections.Generic;
using System.Data;
using GARRALIA2xxDAL.SQLite;
using Persistency.Model;

namespace MiveDor.DAL.SQLite.Version6
{
    /// <summary>
    /// Maps device information of a database of any version (the base layer reads it to find the version):
    /// reads only the columns the table has, an empty or missing value stays null
    /// </summary>
    internal class DeviceInformationMapper : MiveDor.DAL.SQLite.DeviceInformationMapper
    {
        private SQLiteDAL m_sqliteDAL;
        private string m_tableName = "tbl_device_information";

        public DeviceInformationMapper()
        {
            m_sqliteDAL = new SQLiteDAL();
        }

        /// <summary>
        /// The path goes both to the base mapper and to this class's own DAL, which opens the file
        /// on its first query.
        /// </summary>
        public DeviceInformationMapper(string database)
            : base(database)
        {
            m_sqliteDAL = new SQLiteDAL(database);
        }

        /// <summary>
        /// Get all objects from underlying data store.
        /// </summary>
        public override List<object> Get()
        {
            List<object> deviceInformationList = new List<object>();
            IDataReader reader = null;
            try
            {
                // Every row of the table is returned as one object.
                reader = m_sqliteDAL.ExecuteReader(string.Format("select * from {0};", m_tableName));
                while (reader.Read())
                {
                    DeviceInformation deviceInfo = new DeviceInformation();
                    deviceInfo.p_Id = ReadInt(reader, "dev_id");
                    deviceInfo.p_FirmwareVersion = ReadInt(reader, "dev_firmware");
                    deviceInfo.p_FpgaVersion = ReadInt(reader, "dev_fpga");
                    deviceInfo.p_KernelVersion = ReadInt(reader, "dev_kernel");
                    deviceInfo.p_EquipmentSerial = ReadInt(reader, "dev_eqNr");
                    deviceInfo.p_PcbSerial = ReadInt(reader, "dev_pcbNr");
                    deviceInfo.p_PcbId = ReadInt(reader, "pcbId");
                    // The checks run in this order so that GetOrdinal is never called on a missing
                    // column and GetString is never called on NULL. Convert.ToDateTime throws on
                    // unparsable text and ends the whole read.
                    if (SQLiteDALHelper.HasColumn(reader, "dev_calibDate") && !reader.IsDBNull(reader.GetOrdinal("dev_calibDate")) && reader.GetString(reader.GetOrdinal("dev_calibDate")) != string.Empty)
                    {
                        deviceInfo.p_CalibDate = Convert.ToDateTime(reader.GetString(reader.GetOrdinal("dev_calibDate")));
                    }
                    if (SQLiteDALHelper.HasColumn(reader, "dev_creationDate") && !reader.IsDBNull(reader.GetOrdinal("dev_creationDate")) && reader.GetString(reader.GetOrdinal("dev_creationDate")) != string.Empty)
                    {
                        deviceInfo.p_CreationDate = Convert.ToDateTime(reader.GetString(reader.GetOrdinal("dev_creationDate")));
                    }
                    deviceInformationList.Add(deviceInfo);
                }
            }
            catch (Exception ex)
            {
                // Logs and rethrows the error text in a new exception, so the caller gets only the
                // message.
                SingletonLogger.Logger.Log.Instance.LogMsg("Error during execution of GetFromStorage: " + ex, SingletonLogger.Logger.Log.Level.Error);
                throw new Exception("Error during execution of GetFromStorage: " + ex);
            }
            finally
            {
                if (reader != null)
                {
                    reader.Close();
                }
            }
            return deviceInformationList;
        }

        /// <summary>
        /// Returns null when the column is missing or its text doesn't parse as int. A NULL value
        /// reads as empty text and gives null, and "12.5" also gives null.
        /// </summary>
        private static int? ReadInt(IDataRecord reader, string column)
        {
            int value;
            if (SQLiteDALHelper.HasColumn(reader, column) && int.TryParse(reader[column].ToString(), out value))
            {
                return value;
            }
            return null;
        }

        /// <summary>
        /// Close the underlying database
        /// </summary>
        public override void CloseDatabase()
        {
            // The base mapper is closed first, then this class's own connection.
            base.CloseDatabase();
            m_sqliteDAL.CloseDataBase();
        }
    }
}
