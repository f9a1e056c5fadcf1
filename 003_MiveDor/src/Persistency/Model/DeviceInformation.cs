/*
 * Holds one device's identification record as plain get/set properties, with no validation or
 * other logic. Id, version and serial numbers are nullable ints, so a value never assigned stays
 * null instead of 0. The three dates are plain DateTime values that read as DateTime.MinValue
 * until assigned. One static culture setting sits beside the instance data and is shared by every
 * instance.
 */
using System;
using System.Globalization;

namespace Persistency.Model
{
    class DeviceInformation
    {
        #region Attributes
        private Nullable<int> m_id;
        private Nullable<int> m_firmwareVersion;
        private Nullable<int> m_fpgaVersion;
        private Nullable<int> m_kernelVersion;
        private DateTime m_creationDate;
        private Nullable<int> m_equipmentSerial;
        private Nullable<int> m_pcbSerial;
        private Nullable<int> m_pcbId;
        /// <summary>
        /// Reads as DateTime.MinValue, not null, when no calibration date was assigned, so callers
        /// cannot tell "unset" apart from that value.
        /// </summary>
        private DateTime m_calibDate;
        private DateTime m_calibTillDate;
        /// <summary>
        /// Static, so one culture is shared by all instances and by every caller; it is null until
        /// p_xmlCulture is set.
        /// </summary>
        private static System.Globalization.CultureInfo m_xmlCulture;
        #endregion
        #region Properties
        public static System.Globalization.CultureInfo p_xmlCulture
        {
            get { return DeviceInformation.m_xmlCulture; }
            set { DeviceInformation.m_xmlCulture = value; }
        }

        /// <summary>
        /// A fixed literal rather than a value taken from the type, so renaming the class leaves
        /// this string unchanged.
        /// </summary>
        public static string className
        {
            get { return "DeviceInformation"; }
        }

        public Nullable<int> p_Id
        {
            get { return m_id; }
            set { m_id = value; }
        }

        public Nullable<int> p_FirmwareVersion
        {
            get { return m_firmwareVersion; }
            set { m_firmwareVersion = value; }
        }

        public Nullable<int> p_FpgaVersion
        {
            get { return m_fpgaVersion; }
            set { m_fpgaVersion = value; }
        }
        public Nullable<int> p_KernelVersion
        {
            get { return m_kernelVersion; }
            set { m_kernelVersion = value; }
        }
        public Nullable<int> p_EquipmentSerial
        {
            get { return m_equipmentSerial; }
            set { m_equipmentSerial = value; }
        }

        public Nullable<int> p_PcbSerial
        {
            get { return m_pcbSerial; }
            set { m_pcbSerial = value; }
        }

        public Nullable<int> p_PcbId
        {
            get { return m_pcbId; }
            set { m_pcbId = value; }
        }

        public DateTime p_CalibDate
        {
            get { return m_calibDate; }
            set { m_calibDate = value; }
        }

        public DateTime p_CalibTillDate
        {
            get { return m_calibTillDate; }
            set { m_calibTillDate = value; }
        }

        public DateTime p_CreationDate
        {
            get { return m_creationDate; }
            set { m_creationDate = value; }
        }
        #endregion
    }
}
