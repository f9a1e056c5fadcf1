/*
 * Holds one basic accelerometer measurement as nullable fields and converts it to and from a small
 * XML fragment. Both ToXML overloads and ToXMLExtended read the same fields, compute the crest
 * factor on the fly from realpeak and rms, and overwrite m_speedUnit as a side effect. LoadXML
 * goes the other way, filling only some fields from an XML string and leaving the rest as they
 * were. Number formatting and parsing depend on the static m_xmlCulture, which all instances
 * share, so p_xmlCulture should be set before any of these methods runs.
 */
using System;
using System.Data.SQLite;
using System.Text;
using Persistency;
using MiveDor.Business;

namespace Persistency.Model
{
    /// <summary>
    /// Plain data holder with no base class; id, nodeId and timestamp are declared here as its own
    /// fields.
    /// </summary>
    class AcceleroBasicMeas
    {
        #region Static

        /// <summary>
        /// Fixed type name, available without an instance.
        /// </summary>
        public static string className
        {
            get { return "AcceleroBasicMeas"; }
        }

        #endregion

        #region Field Variables

        /// <summary>
        /// Nullable so that an unset value renders as an empty XML element, which LoadXML then
        /// skips instead of parsing.
        /// </summary>
        private int? m_id;
        private int? m_nodeId;
        private int? m_sensorSerial;
        private int? m_instrumentSerial;
        private DateTime m_instrumentCalibTimestamp;
        private DateTime m_sensorCalibTimestamp;

        private float? m_rms;
        private float? m_realpeak;
        private float? m_sensitivity;

        private int? m_filter;
        private int? m_resonant;

        private int? m_mixer;
        private float? m_speed;
        /// <summary>
        /// Stays "?" until a ToXML or ToXMLExtended call replaces it with the value from
        /// Distance.AccelerometrySpeedUnit().
        /// </summary>
        private string m_speedUnit = "?";
        /// <summary>
        /// LoadXML fills this field, but the XML writers never output it; they write their own
        /// realpeak/rms ratio instead.
        /// </summary>
        private float? m_crestfactor;

        private int? m_recordtime;
        private int? m_samplerate;

        private DateTime m_timestamp;
        private bool m_isManual;
        private string m_softId;

        private static System.Globalization.CultureInfo m_xmlCulture;
        #endregion

        #region Properties

        public int? p_id
        {
            get { return m_id; }
            set { m_id = value; }
        }

        public int? p_nodeId
        {
            get { return m_nodeId; }
            set { m_nodeId = value; }
        }

        public DateTime p_timestamp
        {
            get { return m_timestamp; }
            set { m_timestamp = value; }
        }

        public int? p_sensorSerial
        {
            get { return m_sensorSerial; }
            set { m_sensorSerial = value; }
        }

        public int? p_instrumentSerial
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

        public float? p_rms
        {
            get { return m_rms; }
            set { m_rms = value; }

        }

        public float? p_realpeak
        {
            get { return m_realpeak; }
            set { m_realpeak = value; }

        }

        public float? p_sensitivity
        {
            get { return m_sensitivity; }
            set { m_sensitivity = value; }

        }

        public int? p_filter
        {
            get { return m_filter; }
            set { m_filter = value; }

        }

        public int? p_resonant
        {
            get { return m_resonant; }
            set { m_resonant = value; }

        }

        public int? p_mixer
        {
            get { return m_mixer; }
            set { m_mixer = value; }
        }

        public float? p_speed
        {
            get { return m_speed; }
            set { m_speed = value; }

        }

        public string p_speedUnit
        {
            get { return m_speedUnit; }
            set { m_speedUnit = value; }
        }

        public int? p_recordtime
        {
            get { return m_recordtime; }
            set { m_recordtime = value; }
        }

        public int? p_samplerate
        {
            get { return m_samplerate; }
            set { m_samplerate = value; }
        }

        public float? p_crestfactor
        {
            get { return m_crestfactor; }
            set { m_crestfactor = value; }
        }

        public bool p_isManual
        {
            get { return m_isManual; }
            set { m_isManual = value; }
        }

        public string p_softId
        {
            get { return m_softId; }
            set { m_softId = value; }
        }

        /// <summary>
        /// Sets the shared culture for all instances; LoadXML dereferences it, so it must be
        /// non-null before loading.
        /// </summary>
        public static System.Globalization.CultureInfo p_xmlCulture
        {
            get { return m_xmlCulture; }
            set { m_xmlCulture = value; }
        }
        #endregion

        #region Xml - stuff

        /// <summary>
        /// Full form: it adds nodeId, isManual and both calibration timestamps, and writes rms,
        /// realpeak and sensitivity without unit attributes.
        /// </summary>
        public string ToXMLExtended(UnitSystem _unitsystem)
        {
            //convert to mm or inch depending on unitsystem
            float? speed = Distance.Value(m_speed, 0.001f);
            // Changes instance state even though the method only formats; p_speedUnit afterwards
            // reflects this call.
            m_speedUnit = Distance.AccelerometrySpeedUnit();

            // Calculate Crest Factor
            double? calculatedCrestFactor = null;
            // The ratio is only computed when both values are present, so either one missing gives
            // an empty <crestfactor/>. Example: realpeak 3.0 and rms 1.5 give 2. An rms of 0 gives
            // Infinity or NaN, because this is float division.
            if (m_realpeak.HasValue && m_rms.HasValue)
                calculatedCrestFactor = m_realpeak / m_rms;

            // Calls without m_xmlCulture use the current culture. Null nullable values render as
            // empty text, for example <id></id>.
            StringBuilder s = new StringBuilder(string.Format(m_xmlCulture, "<AccBasicMeasurement>"));
            s.Append(string.Format("<id>{0}</id>", m_id));
            s.Append(string.Format("<nodeId>{0}</nodeId>", m_nodeId));
            s.Append(string.Format(m_xmlCulture, "<rms>{0}</rms>", m_rms));
            s.Append(string.Format(m_xmlCulture, "<realpeak>{0}</realpeak>", m_realpeak));
            s.Append(string.Format(m_xmlCulture, "<sensitivity>{0}</sensitivity>", m_sensitivity));
            s.Append(string.Format("<filter>{0}</filter>", m_filter));
            s.Append(string.Format("<resonant>{0}</resonant>", m_resonant));
            s.Append(string.Format("<mixer>{0}</mixer>", m_mixer));
            // Writes the converted local copy; m_speed itself keeps its stored value.
            s.Append(string.Format(m_xmlCulture, "<speed unit=\"{0}\">{1}</speed>", m_speedUnit, speed));
            s.Append(string.Format(m_xmlCulture, "<crestfactor>{0}</crestfactor>", calculatedCrestFactor));
            s.Append(string.Format("<recordtime>{0}</recordtime>", m_recordtime));
            s.Append(string.Format("<samplerate>{0}</samplerate>", m_samplerate));
            // A fixed pattern, so the timestamp text does not depend on culture, unlike the
            // calibration timestamps below.
            s.Append(string.Format("<timestamp>{0}</timestamp>", m_timestamp.ToString("yyyy-MM-dd HH:mm:ss")));
            s.Append(string.Format("<isManual>{0}</isManual>", m_isManual));
            s.Append(string.Format("<instrumentSerial>{0}</instrumentSerial>", m_instrumentSerial));
            s.Append(string.Format("<sensorSerial>{0}</sensorSerial>", m_sensorSerial));
            // Uses the default DateTime.ToString of the current culture, so this text can differ
            // from machine to machine.
            s.Append(string.Format("<instrumentCalibration>{0}</instrumentCalibration>", m_instrumentCalibTimestamp));
            s.Append(string.Format("<sensorCalibration>{0}</sensorCalibration>", m_sensorCalibTimestamp));
            s.Append(string.Format("</AccBasicMeasurement>\r\n"));

            return s.ToString();
        }

        /// <summary>
        /// Shorthand that always passes UnitSystem.Metric.
        /// </summary>
        public string ToXML()
        {
            return ToXML(UnitSystem.Metric);
        }

        /// <summary>
        /// Compact form: it puts unit attributes on rms, realpeak and sensitivity, and leaves out
        /// nodeId, isManual and the calibration timestamps.
        /// </summary>
        public string ToXML(UnitSystem _unitsystem)
        {

            //convert to mm or inch depending on unitsystem
            float? speed = Distance.Value(m_speed, 0.001f);
            // Same side effect as in ToXMLExtended: m_speedUnit is overwritten on every call.
            m_speedUnit = Distance.AccelerometrySpeedUnit();

            // Calculate Crest Factor
            double? calculatedCrestFactor = null;
            if (m_realpeak.HasValue && m_rms.HasValue)
                calculatedCrestFactor = m_realpeak / m_rms;

            StringBuilder s = new StringBuilder(string.Format(m_xmlCulture, "<AccBasicMeasurement>"));
            s.Append(string.Format("<id>{0}</id>", m_id));
            s.Append(string.Format(m_xmlCulture, "<rms unit=\"g\">{0}</rms>", m_rms));
            s.Append(string.Format(m_xmlCulture, "<realpeak unit=\"g\">{0}</realpeak>", m_realpeak));
            s.Append(string.Format(m_xmlCulture, "<sensitivity unit=\"mV/g\">{0}</sensitivity>", m_sensitivity));
            s.Append(string.Format("<filter>{0}</filter>", m_filter));
            s.Append(string.Format("<resonant>{0}</resonant>", m_resonant));
            s.Append(string.Format("<mixer>{0}</mixer>", m_mixer));
            s.Append(string.Format(m_xmlCulture, "<speed unit=\"{0}\">{1}</speed>", m_speedUnit, speed));
            s.Append(string.Format(m_xmlCulture, "<crestfactor>{0}</crestfactor>", calculatedCrestFactor));
            s.Append(string.Format("<recordtime>{0}</recordtime>", m_recordtime));
            s.Append(string.Format("<samplerate>{0}</samplerate>", m_samplerate));
            s.Append(string.Format("<timestamp>{0}</timestamp>", m_timestamp.ToString("yyyy-MM-dd HH:mm:ss")));
            s.Append(string.Format("<instrumentSerial>{0}</instrumentSerial>", m_instrumentSerial));
            s.Append(string.Format("<sensorSerial>{0}</sensorSerial>", m_sensorSerial));
            s.Append(string.Format("</AccBasicMeasurement>\r\n"));

            return s.ToString();
        }

        /// <summary>
        /// Fills this measurement with the values read from an xml string.
        /// </summary>
        /// <param name="xml">Xml string representing a measurement</param>
        /// <returns>This instance</returns>
        public AcceleroBasicMeas LoadXML(string xml)
        {
            // LoadXml throws on malformed XML before any field is touched.
            System.Xml.XmlDocument doc = new System.Xml.XmlDocument();
            doc.LoadXml(xml);

            // Each element read below must exist under the root, because SelectSingleNode returns
            // null for a missing element and .InnerText would then throw. An empty element leaves
            // the current field value unchanged.
            if (doc.DocumentElement.SelectSingleNode("sensorSerial").InnerText != String.Empty)
            {
                // Parsed without m_xmlCulture, so the current culture applies to the integer.
                m_sensorSerial = System.Convert.ToInt32(doc.DocumentElement.SelectSingleNode("sensorSerial").InnerText);
            }
            if (doc.DocumentElement.SelectSingleNode("rms").InnerText != String.Empty)
            {
                // Parsed as double with the shared culture and then narrowed to float. The decimal
                // separator must match the one used when the XML was written.
                m_rms = (float)System.Convert.ToDouble(doc.DocumentElement.SelectSingleNode("rms").InnerText, m_xmlCulture);
            }
            if (doc.DocumentElement.SelectSingleNode("realpeak").InnerText != String.Empty)
            {
                m_realpeak = (float)System.Convert.ToDouble(doc.DocumentElement.SelectSingleNode("realpeak").InnerText, m_xmlCulture);
            }
            if (doc.DocumentElement.SelectSingleNode("sensitivity").InnerText != String.Empty)
            {
                m_sensitivity = (float)System.Convert.ToDouble(doc.DocumentElement.SelectSingleNode("sensitivity").InnerText, m_xmlCulture);
            }
            if (doc.DocumentElement.SelectSingleNode("crestfactor").InnerText != String.Empty)
            {
                m_crestfactor = (float)System.Convert.ToDouble(doc.DocumentElement.SelectSingleNode("crestfactor").InnerText, m_xmlCulture);
            }
            if (doc.DocumentElement.SelectSingleNode("speed").InnerText != String.Empty)
            {
                m_speed = (float)System.Convert.ToDouble(doc.DocumentElement.SelectSingleNode("speed").InnerText, m_xmlCulture);
            }
            // Not guarded like the fields above: an empty timestamp throws, and a null
            // m_xmlCulture throws on .DateTimeFormat. The id, nodeId and the other fields not read
            // here keep their previous values.
            m_timestamp = System.Convert.ToDateTime(doc.DocumentElement.SelectSingleNode("timestamp").InnerText, m_xmlCulture.DateTimeFormat);
            // Returns the same instance so the call can be chained after construction.
            return this;
        }
        #endregion

        #region Diverse

        /// <summary>
        /// Debug text with the default formatting of each value; null fields appear as empty gaps.
        /// </summary>
        public override string ToString()
        {
            return (string.Format("AcceleroBasicMeas: id {0}, nodeId {1}, rms {2}, ", m_id, m_nodeId, m_rms) +
                string.Format("timestamp {0}, ", m_timestamp) +
                string.Format("isManual {0}, instSerial {1}, senSerial {2}, instCalib {3}, senCalib {4}",
                m_isManual, m_instrumentSerial, m_sensorSerial, m_instrumentCalibTimestamp, m_sensorCalibTimestamp));
        }

        #endregion
    }
}
