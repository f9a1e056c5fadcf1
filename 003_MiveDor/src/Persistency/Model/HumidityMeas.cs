/*
 * Holds one humidity measurement and turns it into and from a small XML fragment. Dry temperature
 * and relative humidity are stored, while the dew point is either read from XML or computed on
 * demand by p_dewpoint. ToXML writes temperatures in Fahrenheit when the shared unit system is
 * Imperial. Both ToXML and LoadXML format numbers and timestamps with the static p_xmlCulture,
 * which must be set before either is called or its DateTimeFormat access throws. LoadXML fills the
 * calling instance and returns it, so a caller can write new HumidityMeas().LoadXML(xml).
 */
using System;
using System.Xml;
using System.Globalization;
using MiveDor.Business;

namespace Persistency.Model
{
    /// <summary>
    /// Purpose: business class for sensor-taken humidity measurement (dry temperature and relative humidity)
    /// </summary>
    internal class HumidityMeas
    {
        private int? m_id = null;
        private int? m_nodeId = null;
        private int? m_sensorSerial = null;
        private int? m_instrumentSerial = null;
        private DateTime m_instrumentCalibTimestamp;
        private DateTime m_sensorCalibTimestamp;
        private float? m_dry = null;
        private float? m_relativehumidity = null;
        private float? m_dewpoint = null;
        private DateTime m_timestamp;
        private bool m_isManual;
        private string m_softId = null;
        /// <summary>
        /// Unit of the stored temperatures; it stays C until LoadXML reads the unit attribute of
        /// the dry element.
        /// </summary>
        private string m_unit = "C";
        private static CultureInfo m_xmlCulture;
        /// <summary>
        /// Shared by all instances; if never set it is Imperial, the enum's first member.
        /// </summary>
        private static UnitSystem m_unitSystem;

        public enum UnitSystem
        {
            Imperial,
            Metric
        }

        #region Property accessors

        public static string className
        {
            get { return "HumidityMeas"; }
        }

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

        /// <summary>
        /// Dry temperature (C)
        /// </summary>
        public float? p_dry
        {
            get { return m_dry; }
            set { m_dry = value; }
        }

        /// <summary>
        /// Relative humidity (%)
        /// </summary>
        public float? p_relativehumidity
        {
            get { return m_relativehumidity; }
            set { m_relativehumidity = value; }
        }

        /// <summary>
        /// Dew point (frost point below 0 C) as read from a report, else from dry temperature and relative humidity (Magnus formula)
        /// </summary>
        public float? p_dewpoint
        {
            get
            {
                // A dew point read by LoadXML takes precedence over the computed one.
                if (m_dewpoint != null)
                {
                    return m_dewpoint;
                }
                // The logarithm below needs a positive humidity, so a missing or zero reading
                // yields null instead of a value.
                if (m_dry == null || m_relativehumidity == null || m_relativehumidity <= 0)
                {
                    return null;
                }
                // Magnus coefficients over ice below 0 and over water otherwise. Example: dry 20
                // and humidity 50 give g = ln(0.5) + 17.62*20/263.12 ≈ -0.693 + 1.339 = 0.646, so
                // the dew point is 243.12*0.646/(17.62-0.646) ≈ 9.3.
                double a = m_dry < 0 ? 22.46 : 17.62;
                double b = m_dry < 0 ? 272.62 : 243.12;
                double g = Math.Log(m_relativehumidity.Value / 100.0) + a * m_dry.Value / (b + m_dry.Value);
                return (float)(b * g / (a - g));
            }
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

        public static CultureInfo p_xmlCulture
        {
            get { return m_xmlCulture; }
            set { m_xmlCulture = value; }
        }

        public static UnitSystem p_unitSystem
        {
            get { return m_unitSystem; }
            set { m_unitSystem = value; }
        }
        #endregion

        #region xml

        public string ToXML()
        {
            float? dry = m_dry;
            float? dewpoint = p_dewpoint;
            string unit = m_unit;
            // Values already in F are written unchanged. Otherwise dry and dew point are converted
            // through Temperature's Fahrenheit value and the unit attribute says F. Relative
            // humidity is never converted.
            if (m_unitSystem == UnitSystem.Imperial && m_unit != "F")
            {
                dry = dry == null ? dry : (float)new Temperature((decimal)dry.Value).Fahrenheit;
                dewpoint = dewpoint == null ? dewpoint : (float)new Temperature((decimal)dewpoint.Value).Fahrenheit;
                unit = "F";
            }
            // Uses the same culture whose DateTimeFormat LoadXML parses with. Seconds are dropped
            // whenever the culture's short time pattern has none.
            string timestamp = m_timestamp.ToString(string.Format("{0} {1}", m_xmlCulture.DateTimeFormat.ShortDatePattern, m_xmlCulture.DateTimeFormat.ShortTimePattern), m_xmlCulture);
            // A null nullable formats as empty text, giving empty elements that LoadXML skips.
            // Node id, manual flag, soft id and calibration timestamps are not written.
            return string.Format("<HumidityMeasurement>")
                + string.Format("<id>{0}</id>", m_id)
                + string.Format(m_xmlCulture, "<dry unit=\"{0}\">{1}</dry>", unit, dry)
                + string.Format(m_xmlCulture, "<relativehumidity unit=\"%\">{0}</relativehumidity>", m_relativehumidity)
                + string.Format(m_xmlCulture, "<dewpoint unit=\"{0}\">{1}</dewpoint>", unit, dewpoint)
                + string.Format("<timestamp>{0}</timestamp>", timestamp)
                + string.Format("<instrumentSerial>{0}</instrumentSerial>", m_instrumentSerial)
                + string.Format("<sensorSerial>{0}</sensorSerial>", m_sensorSerial)
                + string.Format("</HumidityMeasurement>\r\n");
        }

        public HumidityMeas LoadXML(string xml)
        {
            XmlDocument doc = new XmlDocument();
            // With no resolver, no external DTDs or entities are fetched while parsing.
            doc.XmlResolver = null;
            doc.LoadXml(xml);

            // Every read element must exist, because SelectSingleNode returns null for a missing
            // one and InnerText then throws. Empty text leaves a field at its earlier value. The
            // id and instrumentSerial that ToXML writes are not read back.
            if (doc.DocumentElement.SelectSingleNode("sensorSerial").InnerText != "")
            {
                m_sensorSerial = Convert.ToInt32(doc.DocumentElement.SelectSingleNode("sensorSerial").InnerText);
            }
            if (doc.DocumentElement.SelectSingleNode("dry").InnerText != "")
            {
                m_dry = (float)Convert.ToDouble(doc.DocumentElement.SelectSingleNode("dry").InnerText, m_xmlCulture);
            }
            // Read even when dry is empty; a missing unit attribute throws.
            m_unit = doc.DocumentElement.SelectSingleNode("dry").Attributes["unit"].Value;
            if (doc.DocumentElement.SelectSingleNode("relativehumidity").InnerText != "")
            {
                m_relativehumidity = (float)Convert.ToDouble(doc.DocumentElement.SelectSingleNode("relativehumidity").InnerText, m_xmlCulture);
            }
            if (doc.DocumentElement.SelectSingleNode("dewpoint").InnerText != "")
            {
                m_dewpoint = (float)Convert.ToDouble(doc.DocumentElement.SelectSingleNode("dewpoint").InnerText, m_xmlCulture);
            }
            // There is no empty check here, so an empty timestamp fails to convert.
            p_timestamp = Convert.ToDateTime(doc.DocumentElement.SelectSingleNode("timestamp").InnerText, m_xmlCulture.DateTimeFormat);
            return this;
        }

        #endregion

        #region Object overrides

        public override string ToString()
        {
            return string.Format("HumidityMeas: id {0}, nodeId {1}, dry {2}, relativehumidity {3}, ", m_id, m_nodeId, m_dry, m_relativehumidity)
                + string.Format("timestamp {0}, ", m_timestamp)
                + string.Format("isManual {0}, instSerial {1}, senSerial {2}, instCalib {3}, senCalib {4}", m_isManual, m_instrumentSerial, m_sensorSerial, m_instrumentCalibTimestamp, m_sensorCalibTimestamp);
        }
        #endregion
    }
}
