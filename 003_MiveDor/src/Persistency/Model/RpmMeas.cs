/*
 * Holds one rpm measurement record, with nullable ids, serials and rms value plus timestamps, and
 * turns it into XML text or fills it from XML text. The static culture is shared by all instances.
 * ToXML and LoadXML both use it for the rms value and the timestamp, so it must be set before
 * either is called. ToXMLExtended writes a fixed timestamp layout and extra node, manual flag and
 * calibration elements that LoadXML does not read.
 */
using System;
using System.Globalization;
using System.Xml;

namespace Persistency.Model
{
    class RpmMeas
    {
        #region Attributes

        /// <summary>
        /// A null Nullable field formats as an empty element, which LoadXML treats as "leave
        /// unchanged" for sensorSerial and rms.
        /// </summary>
        private Nullable<int> m_id;
        private Nullable<int> m_nodeId;
        private Nullable<Int32> m_sensorSerial;
        private Nullable<Int32> m_instrumentSerial;
        private DateTime m_instrumentCalibTimestamp;
        private DateTime m_sensorCalibTimestamp;
        private Nullable<float> m_rms;
        private DateTime m_timestamp;
        private bool m_isManual;
        /// <summary>
        /// Not written by any XML or ToString method.
        /// </summary>
        private String m_softId;
        /// <summary>
        /// Static and read without a null check; LoadXML fails on m_xmlCulture.DateTimeFormat if it
        /// was never assigned.
        /// </summary>
        private static System.Globalization.CultureInfo m_xmlCulture;
        #endregion
        #region Properties
        public static string className
        {
            get { return "RpmMeas"; }
        }

        public Nullable<int> p_id
        {
            get { return m_id; }
            set { m_id = value; }
        }

        public Nullable<int> p_nodeId
        {
            get { return m_nodeId; }
            set { m_nodeId = value; }
        }

        public DateTime p_timestamp
        {
            get { return m_timestamp; }
            set { m_timestamp = value; }
        }

        public Nullable<int> p_sensorSerial
        {
            get { return m_sensorSerial; }
            set { m_sensorSerial = value; }
        }

        public Nullable<int> p_instrumentSerial
        {
            get { return m_instrumentSerial; }
            set { m_instrumentSerial = value; }
        }

        public DateTime p_sensorCalibTimestamp
        {
            get { return m_sensorCalibTimestamp; }
            set { m_sensorCalibTimestamp = value; }
        }

        public DateTime p_instrumentCalibTimestamp
        {
            get { return m_instrumentCalibTimestamp; }
            set { m_instrumentCalibTimestamp = value; }
        }

        public Nullable<float> p_rms
        {
            get { return m_rms; }
            set { m_rms = value; }
        }

        public bool p_isManual
        {
            get { return m_isManual; }
            set { m_isManual = value; }
        }


        public String p_softId
        {
            get { return m_softId; }
            set { m_softId = value; }
        }

        public static System.Globalization.CultureInfo p_xmlCulture
        {
            get { return RpmMeas.m_xmlCulture; }
            set { RpmMeas.m_xmlCulture = value; }
        }
        #endregion

        #region Methods

        public String ToXMLExtended()
        {
            // This fixed layout differs from the culture-based one in ToXML, so text from
            // ToXMLExtended parses in LoadXML only if the culture's DateTimeFormat accepts it.
            String timestamp = m_timestamp.ToString("yyyy-MM-dd HH:mm:ss");
            // Only rms goes through m_xmlCulture. Calibration timestamps use the current culture's
            // default text, and each record ends with CRLF so records can be stacked line by line.
            String xml = 
                String.Format("<RpmMeasurement>") + 
                String.Format("<id>{0}</id>", m_id) +
                String.Format("<nodeId>{0}</nodeId>", m_nodeId) + 
                String.Format(m_xmlCulture, "<rms unit=\"rpm\">{0}</rms>", m_rms) + 
                String.Format("<timestamp>{0}</timestamp>", timestamp) + 
                String.Format("<isManual>{0}</isManual>", m_isManual) +
                String.Format("<instrumentSerial>{0}</instrumentSerial>", m_instrumentSerial) +
                String.Format("<sensorSerial>{0}</sensorSerial>", m_sensorSerial) +
                String.Format("<instrumentCalibration>{0}</instrumentCalibration>", m_instrumentCalibTimestamp) +
                String.Format("<sensorCalibration>{0}</sensorCalibration>", m_sensorCalibTimestamp) +
                String.Format("</RpmMeasurement>\r\n");
            return xml;

        }
        public String ToXML()
        {
            // Builds the pattern from the culture's short date and short time patterns and formats
            // with that same culture, so LoadXML can parse it with the matching DateTimeFormat.
            // Any part those patterns leave out, such as seconds when the short time pattern has
            // none, is lost on the round trip.
            String timestamp = m_timestamp.ToString(string.Format("{0} {1}", m_xmlCulture.DateTimeFormat.ShortDatePattern, m_xmlCulture.DateTimeFormat.ShortTimePattern), m_xmlCulture);
            String xml = 
                String.Format("<RpmMeasurement>") + 
                String.Format("<id>{0}</id>", m_id) +
                String.Format(m_xmlCulture, "<rms unit=\"rpm\">{0}</rms>", m_rms) +
                String.Format("<timestamp>{0}</timestamp>", timestamp) + 
                String.Format("<instrumentSerial>{0}</instrumentSerial>", m_instrumentSerial) +
                String.Format("<sensorSerial>{0}</sensorSerial>", m_sensorSerial) +
                String.Format("</RpmMeasurement>\r\n");
            return xml;

        }

        /// <summary>
        /// Mutates this instance and returns it for chaining. sensorSerial, rms and timestamp must
        /// all be present as child elements of the root, or reading InnerText on the missing node
        /// throws.
        /// </summary>
        public RpmMeas LoadXML(String xml)
        {
            XmlDocument doc = new XmlDocument();
            doc.LoadXml(xml);
            if (doc.DocumentElement.SelectSingleNode("sensorSerial").InnerText != "")
            {
                m_sensorSerial = Convert.ToInt32(doc.DocumentElement.SelectSingleNode("sensorSerial").InnerText);
            }
            if (doc.DocumentElement.SelectSingleNode("rms").InnerText != "")
            {
                // The value is parsed as a double and narrowed to float. Example: under an
                // invariant culture, "1500.25" gives 1500.25f.
                m_rms = (float)Convert.ToDouble(doc.DocumentElement.SelectSingleNode("rms").InnerText, m_xmlCulture);
            }
            // This step is unconditional, so an empty timestamp element throws instead of being
            // skipped.
            p_timestamp = Convert.ToDateTime(doc.DocumentElement.SelectSingleNode("timestamp").InnerText, m_xmlCulture.DateTimeFormat);

            return this;

        }
        #endregion

        /// <summary>
        /// Diagnostic text built with the current culture; null ids, serials or rms print as
        /// blanks, and the short field labels differ from the XML element names.
        /// </summary>
        public override string ToString()
        {
            return (String.Format("RpmMeas: id {0}, nodeId {1}, rms {2}, ", m_id, m_nodeId, m_rms)+
                    String.Format("timestamp {0}, ", m_timestamp)+
                    String.Format("isManual {0}, instSerial {1}, senSerial {2}, instCalib {3}, senCalib {4}", m_isManual, m_instrumentSerial, m_sensorSerial, m_instrumentCalibTimestamp, m_sensorCalibTimestamp));
        }

    }
}
