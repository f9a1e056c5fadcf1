/*
 * Describes a measuring device and fills part of it from an XML response document. The constructor
 * fixes the device type, sets both calibration dates to DateTime.MinValue and sets the firmware
 * version to "0". LoadFromExtranetXml then overwrites the id, description, number and calibration
 * dates when the response carries a multimeter element. PcbId, FirmwareVersion and CalibratedWith
 * change only through their setters.
 */
using System;
using System.Xml;
using GARRALIA.SharedClasses;

namespace GARRALIA.SharedClasses
{
    public class MeasuringDevice
    {

        private int m_DeviceId;
        private Int64 m_DeviceNo;
        private Int64 m_PcbId;
        private MeasuringDeviceType m_MeasuringDeviceType;
        private string m_DeviceTypeDescription;
        private string m_FirmwareVersion;

        private DateTime m_CalibratedOn;
        private DateTime m_CalibratedTill;
        private int m_CalibratedWith;

        public MeasuringDevice(MeasuringDeviceType _MeasuringDeviceType)
        {
            this.MeasuringDeviceType = _MeasuringDeviceType;
            m_CalibratedOn = System.DateTime.MinValue;
            m_CalibratedTill = System.DateTime.MinValue;
            m_FirmwareVersion = "0";
        }


        /// <summary>
        /// Returns false and changes nothing when the path /response/output/data/multimeter finds
        /// no node, or when that node's id attribute is empty. Otherwise the node must carry id,
        /// description and no attributes, plus a last_calibration child with start_date and
        /// end_date attributes. Convert.ToInt32 and Convert.ToInt64 throw a FormatException on
        /// non-numeric text.
        /// </summary>
        public bool LoadFromExtranetXml(XmlDocument _xml)
        {
            XmlNode dataNode = _xml.SelectSingleNode("/response/output/data/multimeter");
            if (dataNode != null && dataNode.Attributes.GetNamedItem("id").Value != String.Empty)
            {
                m_DeviceId = Convert.ToInt32(dataNode.Attributes.GetNamedItem("id").Value);
                m_DeviceTypeDescription = dataNode.Attributes.GetNamedItem("description").Value;
                m_DeviceNo = Convert.ToInt64(dataNode.Attributes.GetNamedItem("no").Value);

                XmlNode lastCalibNode = dataNode.SelectSingleNode("last_calibration");
                // An empty date attribute leaves the field as it was. On a freshly constructed
                // device that value is DateTime.MinValue, so a missing date reads as MinValue.
                if (lastCalibNode.Attributes.GetNamedItem("start_date").Value != String.Empty)
                {
                    // Convert.ToDateTime parses with the current culture, so the same date text
                    // can give a different date or fail under different regional settings.
                    m_CalibratedOn = Convert.ToDateTime(lastCalibNode.Attributes.GetNamedItem("start_date").Value);
                }
                if (lastCalibNode.Attributes.GetNamedItem("end_date").Value != String.Empty)
                {
                    m_CalibratedTill = Convert.ToDateTime(lastCalibNode.Attributes.GetNamedItem("end_date").Value);
                }

                return true;
            }
            return false;
        }

        public int DeviceId
        {
            get { return m_DeviceId; }
            set { m_DeviceId = value; }
        }

        public Int64 DeviceNo
        {
            get { return m_DeviceNo; }
            set { m_DeviceNo = value; }
        }

        public Int64 PcbId
        {
            get { return m_PcbId; }
            set { m_PcbId = value; }
        }

        public MeasuringDeviceType MeasuringDeviceType
        {
            get { return m_MeasuringDeviceType; }
            set { m_MeasuringDeviceType = value; }
        }

        public string DeviceTypeDescription
        {
            get { return m_DeviceTypeDescription; }
            set { m_DeviceTypeDescription = value; }
        }

        public string FirmwareVersion
        {
            get { return m_FirmwareVersion; }
            set { m_FirmwareVersion = value; }
        }

        public DateTime CalibratedOn
        {
            get { return m_CalibratedOn; }
            set { m_CalibratedOn = value; }
        }

        public DateTime CalibratedTill
        {
            get { return m_CalibratedTill; }
            set { m_CalibratedTill = value; }
        }

        public int CalibratedWith
        {
            get { return m_CalibratedWith; }
            set { m_CalibratedWith = value; }
        }
    }
}
