/*
 * Gives access to device.xml in the data dump folder: OpenDocument parses it into an XmlDocument,
 * while LoadDeviceInfo passes the same path to GARRALIADeviceInfo, whose values the string
 * properties and ToString turn into text. The properties read only m_deviceInfo, so LoadDeviceInfo
 * has to run before they show the file's values; OpenDocument does not feed them.
 */
using System;
using System.IO;
using System.Xml;

using GARRALIA.SharedClasses;

using MiveDor.Tools;

namespace MiveDor.Base_Classes.XML
{
    /// <summary>
    /// The device XML downloaded from a GARRALIA270 (/var/lock/garralia270appInfo.xml, kept as device.xml in the data dump folder),
    /// read through GARRALIADeviceInfo.LoadFromDeviceXml
    /// </summary>
    public class XMLDeviceInfo
    {
        /// <summary>
        /// The path is fixed when the object is created, from the data dump folder at that moment.
        /// </summary>
        private string m_fileName = Path.Combine(BLShared.DataDumpFolder, "device.xml");
        private XmlDocument m_document;
        private GARRALIADeviceInfo m_deviceInfo = new GARRALIADeviceInfo();

        /// <summary>
        /// Opens the downloaded device XML
        /// </summary>
        public void OpenDocument()
        {
            m_document = new XmlDocument();
            // Load throws when the file is missing or is not well-formed XML.
            m_document.Load(m_fileName);
        }

        /// <summary>
        /// Reads the device parameters from the downloaded device XML
        /// </summary>
        public void LoadDeviceInfo()
        {
            m_deviceInfo.LoadFromDeviceXml(m_fileName);
        }

        public override string ToString()
        {
            // p_PCBId is left out of this text.
            return String.Format("eqNr {0} pcbNr {1} pcbIssue {2} kernel {3} firmware {4} fpga {5} uboot {6}",
                p_eqNr, p_PCBNr, p_PCBIssue, p_kernelVersion, p_firmwareVersion, p_fpgaVersion, p_ubootVersion);
        }

        #region Properties

        public string p_eqNr
        {
            get { return m_deviceInfo.p_EquipmentNr.ToString(); }
        }

        public string p_PCBIssue
        {
            get { return m_deviceInfo.p_PcbIssue.ToString(); }
        }

        public string p_PCBNr
        {
            get { return m_deviceInfo.p_PcbNr.ToString(); }
        }

        public string p_PCBId
        {
            // Returned as stored, without the ToString call the other properties make.
            get { return m_deviceInfo.p_PcbSerialId; }
        }

        public string p_kernelVersion
        {
            get { return m_deviceInfo.p_KernelVersionNo.ToString(); }
        }

        public string p_firmwareVersion
        {
            get { return m_deviceInfo.p_FirmwareVersionNo.ToString(); }
        }

        public string p_fpgaVersion
        {
            get { return m_deviceInfo.p_FpgaVersionNo.ToString(); }
        }

        public string p_ubootVersion
        {
            get { return m_deviceInfo.p_UbootVersionNo.ToString(); }
        }

        #endregion
    }
}
