/*
 * Holds one US extended measurement, with nullable levels, settings and serials plus calibration
 * times, and converts it to and from XML. ToXMLExtended and ToXML write different element sets in
 * different orders, and both derive the crest factor from realpeak and rms instead of using the
 * stored field. LoadXML reads back a subset of the elements that ToXML writes. Number and date
 * text depend on the static m_xmlCulture, which all instances share; it must be set before ToXML
 * or LoadXML runs, and the same culture must be used on both sides for a round trip.
 */
using System;
using System.Linq;
using System.Xml;
using Persistency.Model;
using System.Globalization;

namespace Persistency.Model
{
    class USExtendedMeas : MeasurementBase
    {
        private int? m_sensorSerial = null;
        private int? m_instrumentSerial = null;
        /// <summary>
        /// Not nullable, so an unset calibration time is DateTime.MinValue rather than empty text
        /// in the outputs.
        /// </summary>
        private DateTime m_instrumentCalibTimestamp;
        private DateTime m_sensorCalibTimestamp;
        private float? m_rms = null;
        private float? m_peak = null;
        private int? m_resonant = null;
        private int? m_filter = null;
        private int? m_mixer = null;
        private int? m_sensitivity = null;

        private float? m_realpeak = null;
        private int? m_recordtime = null;
        private int? m_avgrpm = null;
        private float? m_crestfactor = null;

        /// <summary>
        /// Defaults to false and is written as True or False by ToXMLExtended and ToString.
        /// </summary>
        private bool m_isManual;

        private string m_softId;

        /// <summary>
        /// Static and null until assigned, and any assignment changes the behaviour of every
        /// instance. string.Format with a null provider falls back to the current culture, but
        /// ToXML and LoadXML dereference this field directly and throw NullReferenceException while
        /// it is null.
        /// </summary>
        private static CultureInfo m_xmlCulture;

        /// <summary>
        /// Class name
        /// </summary>
        public static string className
        {
            get { return "USExtendedMeas"; }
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

        public float? p_peak
        {
            get { return m_peak; }
            set { m_peak = value; }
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

        public int? p_filter
        {
            get { return m_filter; }
            set { m_filter = value; }
        }

        public int? p_sensitivity
        {
            get { return m_sensitivity; }
            set { m_sensitivity = value; }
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

        public int? p_avgrpm
        {
            get { return m_avgrpm; }
            set { m_avgrpm = value; }
        }

        public float? p_realpeak
        {
            get { return m_realpeak; }
            set { m_realpeak = value; }
        }

        public float? p_crestfactor
        {
            get { return m_crestfactor; }
            set { m_crestfactor = value; }
        }

        public int? p_recordtime
        {
            get { return m_recordtime; }
            set { m_recordtime = value; }
        }

        public static CultureInfo p_xmlCulture
        {
            get { return USExtendedMeas.m_xmlCulture; }
            set { USExtendedMeas.m_xmlCulture = value; }
        }

        /// <summary>
        /// Get a respresentation of this US measurement as an XML string
        /// </summary>
        /// <returns>Measurement as XML string</returns>
        public string ToXMLExtended()
        {
            // Uses a fixed year-first pattern with seconds instead of m_xmlCulture's short
            // patterns, so this text keeps seconds whichever culture is set.
            string timestamp = this.m_timestamp.ToString("yyyy-MM-dd HH:mm:ss");

            double? calculatedCrestFactor = null;
            // Converts both dB levels to linear amplitude and divides them, which equals
            // 10^((realpeak - rms)/20). For example, realpeak 80 and rms 60 give 10^4 / 10^3 = 10.
            // If either value is null, the result stays null and the crestfactor element is empty.
            if ((this.m_realpeak != null) && (this.m_rms != null))
            {
                calculatedCrestFactor = Math.Pow(10, ((float)this.m_realpeak / 20)) / Math.Pow(10, ((float)this.m_rms / 20));
            }

            // The levels and the crest factor use m_xmlCulture for their decimal separator, while
            // the integers, the flag and both calibration DateTimes use the current culture.
            return string.Format("<USExtendedMeasurement>") +
                   string.Format("<id>{0}</id>", this.m_id) +
                   string.Format("<nodeId>{0}</nodeId>", this.m_nodeId) +
                   string.Format(m_xmlCulture, "<rms unit=\"dBµV\">{0}</rms>", this.m_rms) +
                   string.Format(m_xmlCulture, "<peak unit=\"dBµV\">{0}</peak>", this.m_peak) +
                   string.Format("<resonant>{0}</resonant>", this.m_resonant) +
                   string.Format("<filter>{0}</filter>", this.m_filter) +
                   string.Format("<mixer>{0}</mixer>", this.m_mixer) +
                   string.Format("<amplification>{0}</amplification>", this.m_sensitivity) +
                   string.Format("<avgrpm>{0}</avgrpm>", this.m_avgrpm) +
                   string.Format(m_xmlCulture, "<realpeak unit=\"dBµV\">{0}</realpeak>", this.m_realpeak) +
                   string.Format(m_xmlCulture, "<crestfactor>{0}</crestfactor>", calculatedCrestFactor) +
                   string.Format("<recordtime unit=\"s\">{0}</recordtime>", this.m_recordtime) +
                   string.Format("<timestamp>{0}</timestamp>", timestamp) +
                   string.Format("<isManual>{0}</isManual>", this.m_isManual) +
                   string.Format("<instrumentSerial>{0}</instrumentSerial>", this.m_instrumentSerial) +
                   string.Format("<sensorSerial>{0}</sensorSerial>", this.m_sensorSerial) +
                   string.Format("<instrumentCalibration>{0}</instrumentCalibration>", this.m_instrumentCalibTimestamp) +
                   string.Format("<sensorCalibration>{0}</sensorCalibration>", this.m_sensorCalibTimestamp) +
                   string.Format("</USExtendedMeasurement>\r\n");
        }

        /// <summary>
        /// Get this measurement as an XML string
        /// </summary>
        /// <returns>Measurement as XML string</returns>
        public string ToXML()
        {
            // The pattern joins m_xmlCulture's short date and short time with a space, which is
            // the form LoadXML parses with the same culture. With the invariant culture this is
            // MM/dd/yyyy HH:mm, so seconds are dropped.
            string timestamp = this.m_timestamp.ToString(string.Format("{0} {1}",
                                                                 m_xmlCulture.DateTimeFormat.ShortDatePattern,
                                                                 m_xmlCulture.DateTimeFormat.ShortTimePattern), m_xmlCulture);

            double? calculatedCrestFactor = null;
            if ((this.m_realpeak != null) && (this.m_rms != null))
            {
                // Same derivation as in ToXMLExtended; the stored m_crestfactor set by LoadXML is
                // never written out.
                calculatedCrestFactor = Math.Pow(10, ((float)this.m_realpeak / 20)) / Math.Pow(10, ((float)this.m_rms / 20));
            }

            // Writes fewer elements than ToXMLExtended, in a different order, leaving out nodeId,
            // resonant, isManual and both calibration times.
            return
                string.Format("<USExtendedMeasurement>") +
                string.Format("<id>{0}</id>", this.m_id) +
                string.Format(m_xmlCulture, "<rms unit=\"dBµV\">{0}</rms>", this.m_rms) +
                string.Format(m_xmlCulture, "<peak unit=\"dBµV\">{0}</peak>", this.m_peak) +
                string.Format("<amplification>{0}</amplification>", this.m_sensitivity) +
                string.Format("<mixer>{0}</mixer>", this.m_mixer) +
                string.Format("<filter>{0}</filter>", this.m_filter) +
                string.Format("<avgrpm>{0}</avgrpm>", this.m_avgrpm) +
                string.Format(m_xmlCulture, "<realpeak unit=\"dBµV\">{0}</realpeak>", this.m_realpeak) +
                string.Format(m_xmlCulture, "<crestfactor>{0}</crestfactor>", calculatedCrestFactor) +
                string.Format("<recordtime unit=\"s\">{0}</recordtime>", this.m_recordtime) +
                string.Format("<timestamp>{0}</timestamp>", timestamp) +
                string.Format("<instrumentSerial>{0}</instrumentSerial>", this.m_instrumentSerial) +
                string.Format("<sensorSerial>{0}</sensorSerial>", this.m_sensorSerial) +
                string.Format("</USExtendedMeasurement>\r\n");
        }

        /// <summary>
        /// Imports a measurement from an xml string
        /// </summary>
        public USExtendedMeas LoadXML(string xml)
        {
            // Fills this instance from an element whose children are named like ToXML's output,
            // then returns the same instance. Fields it does not read, such as id, mixer, filter
            // and avgrpm, keep their current values.
            XmlDocument doc = new XmlDocument();
            doc.LoadXml(xml);

            // Each child read here must exist under the root element; if one is missing,
            // SelectSingleNode returns null and the InnerText access throws. Empty text skips the
            // assignment and leaves the previous value in place.
            if (doc.DocumentElement.SelectSingleNode("sensorSerial").InnerText != "")
            {
                // Integers are parsed with the current culture, while the float fields below use
                // m_xmlCulture.
                this.m_sensorSerial = Convert.ToInt32(doc.DocumentElement.SelectSingleNode("sensorSerial").InnerText);
            }
            if (doc.DocumentElement.SelectSingleNode("rms").InnerText != "")
            {
                // Parsed as a double using m_xmlCulture and then narrowed to float, so text such
                // as "62.5" needs a culture whose decimal separator is a point.
                this.m_rms = (float)Convert.ToDouble(doc.DocumentElement.SelectSingleNode("rms").InnerText, m_xmlCulture);
            }
            if (doc.DocumentElement.SelectSingleNode("peak").InnerText != "")
            {
                this.m_peak = (float)Convert.ToDouble(doc.DocumentElement.SelectSingleNode("peak").InnerText, m_xmlCulture);
            }

            if (doc.DocumentElement.SelectSingleNode("realpeak").InnerText != "")
            {
                // Assigned through the property rather than the field, which has the same effect
                // because the setter only stores the value.
                this.p_realpeak = (float)Convert.ToDouble(doc.DocumentElement.SelectSingleNode("realpeak").InnerText, m_xmlCulture);
            }
            if (doc.DocumentElement.SelectSingleNode("amplification").InnerText != "")
            {
                this.m_sensitivity = Convert.ToInt32(doc.DocumentElement.SelectSingleNode("amplification").InnerText);
            }
            if (doc.DocumentElement.SelectSingleNode("crestfactor").InnerText != "")
            {
                // Keeps the crest factor from the XML even though both serialisers write a value
                // recomputed from realpeak and rms.
                this.m_crestfactor = (float)Convert.ToDouble(doc.DocumentElement.SelectSingleNode("crestfactor").InnerText, m_xmlCulture);
            }
            // Parsed without an empty check, so an empty or unparseable timestamp throws
            // FormatException, and the fields assigned above it keep their new values.
            this.p_timestamp = Convert.ToDateTime(doc.DocumentElement.SelectSingleNode("timestamp")
                .InnerText, m_xmlCulture.DateTimeFormat);

            return this;
        }

        /// <summary>
        /// Get a string representation
        /// </summary>
        /// <returns>String representation</returns>
        public override string ToString()
        {
            // Nullable fields print as empty text. realpeak, avgrpm, crestfactor, recordtime and
            // softId are not part of this string.
            return string.Format("USExtendedMeas: id {0}, nodeId {1}, rms {2}, peak {3}, resonant {4}, filter {5}, mixer {6}, amplification {7}, ",
                m_id, m_nodeId, m_rms, m_peak, m_resonant, m_filter, m_mixer, m_sensitivity) +
                string.Format("timestamp {0}, ", m_timestamp) +
                string.Format("isManual {0}, instSerial {1}, senSerial {2}, instCalib {3}, senCalib {4}",
                m_isManual, m_instrumentSerial, m_sensorSerial, m_instrumentCalibTimestamp, m_sensorCalibTimestamp);
        }
    }
}
