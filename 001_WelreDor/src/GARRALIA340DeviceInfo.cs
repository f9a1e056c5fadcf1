/*
 * Holds device status and version details on top of the shared GARRALIADeviceInfo base. Each value
 * lives in a private field behind a public property whose getter and setter pass it through
 * unchanged, with no checks, conversion or change notification, so callers can fill and read it in
 * any order.
 */
using System.Xml.Serialization;
using Newtonsoft.Json;

using GARRALIA.SharedClasses;
using GARRALIA.SharedClasses.Enums;

namespace WelreDor
{
    /// <summary>
    /// Adds only storage to the base class. Every string member stays null and every bool stays
    /// false until a caller sets it, so readers must handle unset values.
    /// </summary>
    public class GARRALIA340DeviceInfo : GARRALIA.SharedClasses.GARRALIADeviceInfo
    {
	    /// <summary>
	    /// Kept as an int rather than a bool, so its property accepts and returns any integer with
	    /// no range check.
	    /// </summary>
	    private int m_Is_bluetooth_enabled;
	    /// <summary>
	    /// This and the version strings below are stored exactly as given. Nothing here parses or
	    /// compares them, so their format is up to whoever assigns them.
	    /// </summary>
	    private string m_FirmwareVersionAsString;
        private string m_UpdatePackageVersionAsString;
	    private string m_Mac_address;
	    private bool m_Calibrated;
	    private string m_BluetoothVersion;
	    private string m_Libsdt_version;
	    private string m_Welredor_version;
	    private string m_Garralia280BatteryMonitor_version;
	    private string m_Screenreamoteapp_version;
	    private string m_Garralia280_db_version;
	    private string m_Garralia280sensor_db_version;
	    private string m_Garralia280config_db_version;
	    private bool m_ServerIsRunning;
	    private bool m_GARRALIA340IsPlugged;
        /// <summary>
        /// Its property stores any int. No unit or range is enforced in this class.
        /// </summary>
        private int m_Timezone;

        public int p_Is_bluetooth_enabled
        {
            get { return m_Is_bluetooth_enabled; }
            set { m_Is_bluetooth_enabled = value; }
        }

        public string p_FirmwareVersionAsString
	    {
		    get { return m_FirmwareVersionAsString; }
		    set { m_FirmwareVersionAsString = value; }
	    }

        public string p_UpdatePackageVersionAsString
        {
            get { return m_UpdatePackageVersionAsString; }
            set { m_UpdatePackageVersionAsString = value; }
        }

        public string p_Mac_address
	    {
		    get { return m_Mac_address; }
		    set { m_Mac_address = value; }
	    }

        public bool p_Calibrated
	    {
		    get { return m_Calibrated; }
		    set { m_Calibrated = value; }
	    }

        public string p_BluetoothVersion
	    {
		    get { return m_BluetoothVersion; }
		    set { m_BluetoothVersion = value; }
	    }

	    public string p_Libsdt_version
	    {
		    get { return m_Libsdt_version; }
		    set { m_Libsdt_version = value; }
	    }

        public string p_Welredor_version
	    {
		    get { return m_Welredor_version; }
		    set { m_Welredor_version = value; }
	    }

        public string p_Garralia280BatteryMonitor_version
	    {
		    get { return m_Garralia280BatteryMonitor_version; }
		    set { m_Garralia280BatteryMonitor_version = value; }
	    }

        public string p_Screenreamoteapp_version
	    {
		    get { return m_Screenreamoteapp_version; }
		    set { m_Screenreamoteapp_version = value; }
	    }

        public string p_Garralia280_db_version
	    {
		    get { return m_Garralia280_db_version; }
		    set { m_Garralia280_db_version = value; }
	    }

        public string p_Garralia280sensor_db_version
	    {
		    get { return m_Garralia280sensor_db_version; }
		    set { m_Garralia280sensor_db_version = value; }
	    }
	    
	    public string p_Garralia280config_db_version
	    {
		    get { return m_Garralia280config_db_version; }
		    set { m_Garralia280config_db_version = value; }
	    }

        public bool p_ServerIsRunning
	    {
		    get { return m_ServerIsRunning; }
		    set { m_ServerIsRunning = value; }
	    }

        /// <summary>
        /// Like the other flags, this is a stored value set by a caller. Reading it only returns
        /// the field and does not query the device.
        /// </summary>
        public bool p_GARRALIA340IsPlugged
	    {
		    get { return m_GARRALIA340IsPlugged; }
		    set { m_GARRALIA340IsPlugged = value; }
	    }

        public int p_Timezone
        {
            get { return m_Timezone; }
            set { m_Timezone = value; }
        }
    }
}
