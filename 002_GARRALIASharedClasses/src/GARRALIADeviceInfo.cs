/*
 * Holds identity and version data for one device on top of EquipmentInfo, filled from either of
 * two XML sources: a device information file read from a path, or a document returned by the
 * extranet. Both loaders write through the inherited p_ properties and into this class's version
 * fields, and both return true when they finish. A missing required node or a bad number stops
 * them with an exception instead of a false result. Fields that a loader leaves alone keep
 * whatever value they already had, so the order in which the loaders run on one instance decides
 * the final state.
 */
using System;
using GARRALIA.SharedClasses;
using System.Xml;

namespace GARRALIA.SharedClasses
{
    public class GARRALIADeviceInfo : EquipmentInfo
    {

        private GARRALIA.SharedClasses.Enums.DeviceType m_DeviceType;
        private GARRALIA.SharedClasses.Enums.SoftwareCode m_SoftwareCode;
        private int m_FramVersion;
        private int m_KernelVersionNo;
        private int m_FpgaVersionNo;
        private int m_WebServiceVersionNo;
        private int m_UbootVersionNo;
        private int m_UpdatePackageVersionNo;
        private string m_DeviceAppsVersionNo;
        /// <summary>
        /// Neither loader fills this flag array; the extranet loader stores only the raw
        /// device_mode text in the JSON-format field next to it.
        /// </summary>
        private bool[] m_GARRALIA340Mode;
        private string m_GARRALIA340ModeJsonFormat;

        public GARRALIADeviceInfo()
        {
            // Neither loader changes the software code, so it stays DEVICE2XX unless a caller sets
            // p_SoftwareCode.
            m_SoftwareCode = GARRALIA.SharedClasses.Enums.SoftwareCode.DEVICE2XX;
        }

        /// <summary>
        /// Expects a DeviceInformation root element whose EqNr, PcbNr, SerialNr, PcbIssue,
        /// KernelVersion, FpgaVersion and FirmwareVersion children must all exist. A missing child
        /// gives a NullReferenceException on InnerText, and non-numeric text gives a
        /// FormatException. Device type and apps version are not read here.
        /// </summary>
        public bool LoadFromDeviceXml(string _docPath)
        {
            XmlDocument Doc = new XmlDocument();
            Doc.Load(_docPath);
            XmlNode DevInfo = Doc.SelectSingleNode("/DeviceInformation");
            // The equipment number is parsed as Int64, while the other numbers fit Int32.
            p_EquipmentNr = Convert.ToInt64(DevInfo.SelectSingleNode("EqNr").InnerText);
            p_PcbNr = Convert.ToInt32(DevInfo.SelectSingleNode("PcbNr").InnerText);
            p_PcbSerialId = DevInfo.SelectSingleNode("SerialNr").InnerText;
            p_PcbIssue = Convert.ToInt32(DevInfo.SelectSingleNode("PcbIssue").InnerText);
            m_KernelVersionNo = Convert.ToInt32(DevInfo.SelectSingleNode("KernelVersion").InnerText);
            m_FpgaVersionNo = Convert.ToInt32(DevInfo.SelectSingleNode("FpgaVersion").InnerText);
            p_FirmwareVersionNo = Convert.ToInt32(DevInfo.SelectSingleNode("FirmwareVersion").InnerText);

            // UBootVersion is the only optional element; when it is absent the field keeps its
            // earlier value, which is 0 on a new instance.
            if (DevInfo.SelectSingleNode("UBootVersion") != null)
            {
                m_UbootVersionNo = Convert.ToInt32(DevInfo.SelectSingleNode("UBootVersion").InnerText);
            }

            return true;
        }

        /// <summary>
        /// Reads the device element at /response/output/data/device. Its id, equipment_no,
        /// assigned_company_id, pcb_id, comment, po_no and lifetime_warranty_status attributes,
        /// plus the pcb and device_type children, are required; GetNamedItem returns null for an
        /// absent attribute, so a missing one throws.
        /// </summary>
        public bool LoadFromExtranetXml(XmlDocument _xml)
        {
            XmlNode data = _xml.SelectSingleNode("/response/output/data/device");
            XmlNode typeNode = data.SelectSingleNode("device_type");
            XmlNode pcbNode = data.SelectSingleNode("pcb");
            // This is the only child node that is null-checked, because the calibration dates
            // further down are optional.
            XmlNode lastCalibNode = data.SelectSingleNode("last_calibration_key");

            p_EquipmentNr = Convert.ToInt64(data.Attributes.GetNamedItem("equipment_no").Value);
            p_ExtranetEquipmentId = Convert.ToInt32(data.Attributes.GetNamedItem("id").Value);
            p_ExtranetAssignedCompanyId = Convert.ToInt32(data.Attributes.GetNamedItem("assigned_company_id").Value);
            p_PcbId = Convert.ToInt32(data.Attributes.GetNamedItem("pcb_id").Value);
            p_PcbSerialId = pcbNode.Attributes.GetNamedItem("pcb_serial_id").Value;
            p_PcbNr = Convert.ToInt32(pcbNode.Attributes.GetNamedItem("pcb_no").Value);
            // Enum.Parse is case-sensitive, so a code attribute that matches no DeviceType name
            // throws ArgumentException.
            p_DeviceType = (GARRALIA.SharedClasses.Enums.DeviceType)Enum.Parse(typeof(GARRALIA.SharedClasses.Enums.DeviceType), typeNode.Attributes.GetNamedItem("code").Value);
            p_EquipmentComment = data.Attributes.GetNamedItem("comment").Value;
            p_PoNo = data.Attributes.GetNamedItem("po_no").Value;
            XmlNode lifetimeNode = data.Attributes.GetNamedItem("lifetime_warranty_status");
            p_LifeTimeWarrantyStatus = (GARRALIA.SharedClasses.Enums.LifetimeWarrantyStatus)Enum.Parse(typeof(GARRALIA.SharedClasses.Enums.LifetimeWarrantyStatus), lifetimeNode.Value);
            // Each optional version attribute is applied only when it is present and non-empty.
            // Otherwise the property keeps its current value, so a reused instance can carry
            // values over from an earlier load.
            if (data.Attributes.GetNamedItem("kernel_version_no") != null && data.Attributes.GetNamedItem("kernel_version_no").Value != String.Empty)
            {
                p_KernelVersionNo = Convert.ToInt32(data.Attributes.GetNamedItem("kernel_version_no").Value);
            }
            if (data.Attributes.GetNamedItem("fpga_version_no") != null && data.Attributes.GetNamedItem("fpga_version_no").Value != String.Empty)
            {
                p_FpgaVersionNo = Convert.ToInt32(data.Attributes.GetNamedItem("fpga_version_no").Value);
            }
            if (data.Attributes.GetNamedItem("uboot_version_no") != null && data.Attributes.GetNamedItem("uboot_version_no").Value != String.Empty)
            {
                p_UbootVersionNo = Convert.ToInt32(data.Attributes.GetNamedItem("uboot_version_no").Value);
            }
            if (data.Attributes.GetNamedItem("apps_version_no") != null && data.Attributes.GetNamedItem("apps_version_no").Value != String.Empty)
            {
                // The apps version is kept as text, unlike the other version numbers, which are
                // parsed as integers.
                p_DeviceAppsVersionNo = data.Attributes.GetNamedItem("apps_version_no").Value;
            }
            if (data.Attributes.GetNamedItem("update_package_version_no") != null && data.Attributes.GetNamedItem("update_package_version_no").Value != String.Empty)
            {
                p_UpdatePackageVersionNo = Convert.ToInt32(data.Attributes.GetNamedItem("update_package_version_no").Value);
            }
            if (data.Attributes.GetNamedItem("garralia_po_id") != null && data.Attributes.GetNamedItem("garralia_po_id").Value != String.Empty)
            {
                p_GARRALIAPoNo = Convert.ToInt32(data.Attributes.GetNamedItem("garralia_po_id").Value);
            }
            if (data.Attributes.GetNamedItem("firmware_version_no") != null && data.Attributes.GetNamedItem("firmware_version_no").Value != String.Empty)
            {
                p_FirmwareVersionNo = Convert.ToInt32(data.Attributes.GetNamedItem("firmware_version_no").Value);
            }
            // Demo is always assigned: only the exact text "1" gives true, and an absent
            // attribute, "0" or "true" all give false.
            if (data.Attributes.GetNamedItem("demo") != null && data.Attributes.GetNamedItem("demo").Value == "1")
            {
                p_Demo = true;
            }
            else
            {
                p_Demo = false;
            }

            if (data.Attributes.GetNamedItem("device_mode") != null && data.Attributes.GetNamedItem("device_mode").Value != String.Empty)
            {
                p_GARRALIA340ModeJsonFormat = data.Attributes.GetNamedItem("device_mode").Value;
            }

            // Convert.ToDateTime parses with the current culture, so the same date text can read
            // differently on machines with different regional settings.
            if (lastCalibNode != null && lastCalibNode.Attributes.GetNamedItem("calibration_start") != null && lastCalibNode.Attributes.GetNamedItem("calibration_start").Value != String.Empty)
            {
                p_CalibratedOn = Convert.ToDateTime(lastCalibNode.Attributes.GetNamedItem("calibration_start").Value);
            }
            if (lastCalibNode != null && lastCalibNode.Attributes.GetNamedItem("calibration_end") != null && lastCalibNode.Attributes.GetNamedItem("calibration_end").Value != String.Empty)
            {
                p_CalibrationDueDate = Convert.ToDateTime(lastCalibNode.Attributes.GetNamedItem("calibration_end").Value);
            }
            return true;
        }

        #region Properties
        /// <summary>
        /// The properties below only get and set their backing fields, with no checks.
        /// </summary>
        public GARRALIA.SharedClasses.Enums.DeviceType p_DeviceType
        {
            get { return m_DeviceType; }
            set { m_DeviceType = value; }
        }

        public GARRALIA.SharedClasses.Enums.SoftwareCode p_SoftwareCode
        {
            get { return m_SoftwareCode; }
            set { m_SoftwareCode = value; }
        }

        public int p_FramVersion
        {
            get { return m_FramVersion; }
            set { m_FramVersion = value; }
        }

        public int p_KernelVersionNo
        {
            get { return m_KernelVersionNo; }
            set { m_KernelVersionNo = value; }
        }

        public int p_FpgaVersionNo
        {
            get { return m_FpgaVersionNo; }
            set { m_FpgaVersionNo = value; }
        }

        public int p_WebServiceVersionNo
        {
            get { return m_WebServiceVersionNo; }
            set { m_WebServiceVersionNo = value; }
        }

        public int p_UbootVersionNo
        {
            get { return m_UbootVersionNo; }
            set { m_UbootVersionNo = value; }
        }

        public int p_UpdatePackageVersionNo
        {
            get { return m_UpdatePackageVersionNo; }
            set { m_UpdatePackageVersionNo = value; }
        }

        public string p_DeviceAppsVersionNo
        {
            get { return m_DeviceAppsVersionNo; }
            set { m_DeviceAppsVersionNo = value; }
        }

        public bool[] p_GARRALIA340Mode
        {
            get { return m_GARRALIA340Mode; }
            set { m_GARRALIA340Mode = value; }
        }

        public string p_GARRALIA340ModeJsonFormat
        {
            get { return m_GARRALIA340ModeJsonFormat; }
            set { m_GARRALIA340ModeJsonFormat = value; }
        }
        #endregion


    }
}
