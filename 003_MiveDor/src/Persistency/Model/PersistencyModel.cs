/*
 * Holds individual measurement records and turns them into XML strings and back. Each measurement
 * class keeps nullable readings, serials, calibration and capture timestamps behind plain
 * accessors. It writes a short form through ToXML and a fuller form through ToXMLExtended, and
 * refills itself from the short form via LoadXML. Number and date formatting use a static culture
 * shared by all instances of each class, which must be set through p_xmlCulture before ToXML or
 * LoadXML run, since both read its DateTimeFormat. The temperature class can convert its reading
 * to Fahrenheit on output, and Narrative adds an id and a message to DatabaseItem.
 */
using System;
using Generic = System.Collections.Generic;
using MiveDor.Business;
using System.Xml;
using System.Globalization;
using SingletonLogger.Logger.Persistency.Model;

namespace Persistency.Model
{
    #region auto-generated

    #region auto-generated: TemperatureMeas Persistency.Model class
    /// <summary>
    /// Purpose: business class for sensor-taken instantaneous temperature measurement
    /// </summary>
    internal class TemperatureMeas
    {
        /// <summary>
        /// Nullable fields stay null until assigned or loaded; string.Format renders a null as an
        /// empty element, and LoadXML treats an empty element as absent.
        /// </summary>
        private int? m_id = null;

        private int? m_nodeId = null;

        private int? m_sensorSerial = null;
        private int? m_instrumentSerial = null;
        /// <summary>
        /// Not nullable, so an unset calibration time stays DateTime.MinValue and is written that
        /// way by ToXMLExtended and ToString.
        /// </summary>
        private DateTime m_instrumentCalibTimestamp;
        private DateTime m_sensorCalibTimestamp;
        private float? m_rms = null;
        private float? m_emissivity = null;
        private DateTime m_timestamp;
        private bool m_isManual;
        /// <summary>
        /// Only reachable through p_softId; none of the XML or ToString output of this class
        /// includes it.
        /// </summary>
        private string m_softId = null;


        #region Property accessors

        /// <summary>
        /// A literal type name that belongs to the class rather than an instance; renaming the
        /// class does not change it.
        /// </summary>
        public static string className
        {
            get { return "TemperatureMeas"; }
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

        public float? p_rms
        {
            get { return m_rms; }
            set { m_rms = value; }
        }

        public float? p_emissivity
        {
            get { return m_emissivity; }
            set { m_emissivity = value; }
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
        #endregion

        #region xml

        public string ToXMLExtended()
        {
            // A fixed pattern, unlike the culture-based one in ToXML. The calibration timestamps
            // below are not pre-formatted, so they follow the current thread culture's default
            // DateTime format.
            string timestamp = m_timestamp.ToString("yyyy-MM-dd HH:mm:ss");
            return string.Format("<TemperatureMeasurement>")
                + string.Format("<id>{0}</id>", m_id)
                + string.Format("<nodeId>{0}</nodeId>", m_nodeId)
                + string.Format(m_xmlCulture, "<rms>{0}</rms>", m_rms)
                + string.Format(m_xmlCulture, "<emissivity>{0}</emissivity>", m_emissivity)
                + string.Format("<timestamp>{0}</timestamp>", timestamp)
                + string.Format("<isManual>{0}</isManual>", m_isManual)
                + string.Format("<instrumentSerial>{0}</instrumentSerial>", m_instrumentSerial)
                + string.Format("<sensorSerial>{0}</sensorSerial>", m_sensorSerial)
                + string.Format("<instrumentCalibration>{0}</instrumentCalibration>", m_instrumentCalibTimestamp)
                + string.Format("<sensorCalibration>{0}</sensorCalibration>", m_sensorCalibTimestamp)
                + string.Format("</TemperatureMeasurement>\r\n");
        }

        /// <summary>
        /// The unit of m_rms. It starts as Celsius and is replaced by the rms unit attribute in
        /// LoadXML, and ToXML checks it to avoid converting a value that is already Fahrenheit.
        /// </summary>
        private string m_unit = "C";
        /// <summary>
        /// Shared by every TemperatureMeas; ToXML and LoadXML dereference it without a null check,
        /// so it has to be assigned first.
        /// </summary>
        private static CultureInfo m_xmlCulture;

        /// <summary>
        /// Imperial is the first enum member, so this is Imperial until p_unitSystem is assigned,
        /// and the parameterless ToXML then converts to Fahrenheit.
        /// </summary>
        private static UnitSystem m_unitSystem;

        public enum UnitSystem
        {
            Imperial,
            Metric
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

        public string ToXML()
        {
            // Uses the class-wide setting; call the overload to choose a unit system for a single
            // call.
            return ToXML(m_unitSystem);
        }

        public string ToXML(UnitSystem unitsystem)
        {
            float? rms = m_rms;
            string unit = m_unit;
            // Converts only when Imperial is requested and the stored unit is not already
            // Fahrenheit; for Metric the value and m_unit are written exactly as stored.
            if (unitsystem==UnitSystem.Imperial && m_unit != "F")
            {
                // A null reading stays null so it still renders as an empty element; otherwise it
                // passes through Temperature as a decimal and is narrowed back to float.
                rms = rms == null ? rms : (float)new Temperature((decimal)rms.Value).Fahrenheit;
                unit = "F";
            }
            // Joins the culture's short date and short time patterns with a space. LoadXML parses
            // with the same culture, so a culture whose short time pattern omits seconds drops
            // them on the round trip.
            string timestamp = m_timestamp.ToString(string.Format("{0} {1}", m_xmlCulture.DateTimeFormat.ShortDatePattern, m_xmlCulture.DateTimeFormat.ShortTimePattern), m_xmlCulture);
            // rms carries its unit as an attribute, which LoadXML requires. nodeId, isManual and
            // the calibration times are left out of this short form.
            return string.Format("<TemperatureMeasurement>")
                + string.Format("<id>{0}</id>", m_id)
                + string.Format(m_xmlCulture, "<rms unit=\"{0}\">{1}</rms>", unit, rms)
                + string.Format(m_xmlCulture, "<emissivity>{0}</emissivity>", m_emissivity)
                + string.Format("<timestamp>{0}</timestamp>", timestamp)
                + string.Format("<instrumentSerial>{0}</instrumentSerial>", m_instrumentSerial)
                + string.Format("<sensorSerial>{0}</sensorSerial>", m_sensorSerial)
                + string.Format("</TemperatureMeasurement>\r\n");
        }

        /// <summary>
        /// Fills this instance from the ToXML layout and returns it for chaining. Every element
        /// read here, and the unit attribute on rms, must exist, because SelectSingleNode yields
        /// null for a missing node and its InnerText is read anyway. An empty element leaves the
        /// current field value unchanged.
        /// </summary>
        public TemperatureMeas LoadXML(string xml)
        {
            XmlDocument doc = new XmlDocument();
            // With no resolver, external DTDs or entities referenced by the input are not fetched
            // during LoadXml.
            doc.XmlResolver = null;
            doc.LoadXml(xml);


            if (doc.DocumentElement.SelectSingleNode("sensorSerial").InnerText != "")
            {
                // Integers are parsed with the current culture, not m_xmlCulture, unlike the
                // floating-point fields below.
                m_sensorSerial = Convert.ToInt32(doc.DocumentElement.SelectSingleNode("sensorSerial").InnerText);
            }
            if (doc.DocumentElement.SelectSingleNode("rms").InnerText != "")
            {
                m_rms = (float)Convert.ToDouble(doc.DocumentElement.SelectSingleNode("rms").InnerText, m_xmlCulture);
            }
            // Read unconditionally, so that later ToXML calls know whether the loaded rms is
            // already Fahrenheit.
            m_unit = doc.DocumentElement.SelectSingleNode("rms").Attributes["unit"].Value;
            if (doc.DocumentElement.SelectSingleNode("emissivity").InnerText != "")
            {
                this.p_emissivity = (float)Convert.ToDouble(doc.DocumentElement.SelectSingleNode("emissivity").InnerText, m_xmlCulture);
            }
            // No emptiness check here; an empty timestamp makes Convert.ToDateTime throw a
            // FormatException.
            p_timestamp = Convert.ToDateTime(doc.DocumentElement.SelectSingleNode("timestamp").InnerText, m_xmlCulture.DateTimeFormat);
            return this;
        }

        #endregion

        #region Object overrides

        /// <summary>
        /// Debug text that uses the current culture for numbers and dates, and omits emissivity and
        /// the soft id.
        /// </summary>
        public override string ToString()
        {
            return string.Format("TemperatureMeas: id {0}, nodeId {1}, rms {2}, ", m_id, m_nodeId, m_rms)
                + string.Format("timestamp {0}, ", m_timestamp)
                + string.Format("isManual {0}, instSerial {1}, senSerial {2}, instCalib {3}, senCalib {4}", m_isManual, m_instrumentSerial, m_sensorSerial, m_instrumentCalibTimestamp, m_sensorCalibTimestamp);
        }
        #endregion
    }
    #endregion

    #region auto-generated: USBasicMeas Persistency.Model class
    /// <summary>
    /// Holds one reading of levels written with a dBµV unit, plus acquisition settings. Unlike
    /// TemperatureMeas it has no unit conversion, and its crest factor is derived during
    /// serialization.
    /// </summary>
    internal class USBasicMeas
    {
        private int? m_id = null;


        private int? m_nodeId = null;

        private int? m_sensorSerial = null;
        private int? m_instrumentSerial = null;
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
        private int? m_samplerate = null;
        /// <summary>
        /// Recomputed from m_realpeak and m_rms whenever either XML writer runs with both set;
        /// otherwise it keeps any value assigned or loaded.
        /// </summary>
        private float? m_crestfactor = null;

        private DateTime m_timestamp;
        private bool m_isManual;
        private string m_softId;
        /// <summary>
        /// Separate from TemperatureMeas.p_xmlCulture, so each class must be given its own culture.
        /// </summary>
        private static CultureInfo m_xmlCulture;

        #region Property accessors

        public static string className
        {
            get { return "USBasicMeas"; }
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

        #region version 1.11.0.9
        public string p_softId
        {
            get { return m_softId; }
            set { m_softId = value; }
        }
        #endregion

        #region version beta 1.12
        public float? p_realpeak
        {
            get { return m_realpeak; }
            set { m_realpeak = value; }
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
        #endregion

        public static CultureInfo p_xmlCulture
        {
            get { return m_xmlCulture; }
            set { m_xmlCulture = value; }
        }
        #endregion

        #region XML
        public string ToXMLExtended()
        {
            string timestamp = m_timestamp.ToString("yyyy-MM-dd HH:mm:ss");
            #region version beta 1.12
            // Both values are dB levels, so each becomes a linear amplitude through 10^(x/20)
            // before dividing: realpeak 60 and rms 40 give 1000 / 100 = 10. This overwrites
            // m_crestfactor, including a value read by LoadXML.
            if (m_realpeak != null && m_rms != null)
                this.m_crestfactor = (float)(Math.Pow(10, (double)m_realpeak / 20) / Math.Pow(10, (double)m_rms / 20));
            #endregion
            // m_sensitivity is written under the amplification tag. This long form includes the
            // settings, nodeId, isManual and calibration times that ToXML drops.
            return string.Format("<USBasicMeasurement>")
                + string.Format("<id>{0}</id>", m_id)
                + string.Format("<nodeId>{0}</nodeId>", m_nodeId)
                + string.Format(m_xmlCulture, "<rms unit=\"dBµV\">{0}</rms>", m_rms)
                + string.Format(m_xmlCulture, "<peak unit=\"dBµV\">{0}</peak>", m_peak)
                + string.Format("<resonant>{0}</resonant>", m_resonant)
                + string.Format("<filter>{0}</filter>", m_filter)
                + string.Format("<mixer>{0}</mixer>", m_mixer)
                + string.Format("<amplification>{0}</amplification>", m_sensitivity)
                + string.Format(m_xmlCulture, "<realpeak unit=\"dBµV\">{0}</realpeak>", m_realpeak)
                + string.Format("<recordtime>{0}</recordtime>", m_recordtime)
                + string.Format("<samplerate>{0}</samplerate>", m_samplerate)
                + string.Format(m_xmlCulture, "<crestfactor>{0}</crestfactor>", m_crestfactor)
                + string.Format("<timestamp>{0}</timestamp>", timestamp)
                + string.Format("<isManual>{0}</isManual>", m_isManual)
                + string.Format("<instrumentSerial>{0}</instrumentSerial>", m_instrumentSerial)
                + string.Format("<sensorSerial>{0}</sensorSerial>", m_sensorSerial)
                + string.Format("<instrumentCalibration>{0}</instrumentCalibration>", m_instrumentCalibTimestamp)
                + string.Format("<sensorCalibration>{0}</sensorCalibration>", m_sensorCalibTimestamp)
                + string.Format("</USBasicMeasurement>\r\n");
        }

        public string ToXML()
        {
            // Uses the same culture-dependent timestamp pattern as TemperatureMeas.ToXML, which is
            // the pattern LoadXML parses.
            string timestamp = m_timestamp.ToString(string.Format("{0} {1}", m_xmlCulture.DateTimeFormat.ShortDatePattern, m_xmlCulture.DateTimeFormat.ShortTimePattern), m_xmlCulture);
            #region version beta 1.12
            if (m_realpeak != null && m_rms != null)
                this.m_crestfactor = (float)(Math.Pow(10, (double)m_realpeak / 20) / Math.Pow(10, (double)m_rms / 20));
            #endregion
            // The short form read by LoadXML. recordtime and samplerate carry unit attributes that
            // LoadXML ignores, and resonant, filter, mixer and nodeId are not written.
            return string.Format("<USBasicMeasurement>")
                + string.Format("<id>{0}</id>", m_id)
                + string.Format(m_xmlCulture, "<rms unit=\"dBµV\">{0}</rms>", m_rms)
                + string.Format(m_xmlCulture, "<peak unit=\"dBµV\">{0}</peak>", m_peak)
                + string.Format(m_xmlCulture, "<realpeak unit=\"dBµV\">{0}</realpeak>", m_realpeak)
                + string.Format("<amplification>{0}</amplification>", m_sensitivity)
                + string.Format("<recordtime unit=\"s\">{0}</recordtime>", m_recordtime)
                + string.Format("<samplerate unit=\"Hz\">{0}</samplerate>", m_samplerate)
                + string.Format(m_xmlCulture, "<crestfactor>{0}</crestfactor>", m_crestfactor)
                + string.Format("<timestamp>{0}</timestamp>", timestamp)
                + string.Format("<instrumentSerial>{0}</instrumentSerial>", m_instrumentSerial)
                + string.Format("<sensorSerial>{0}</sensorSerial>", m_sensorSerial)
                + string.Format("</USBasicMeasurement>\r\n");
        }

        /// <summary>
        /// Follows the same rules as TemperatureMeas.LoadXML: all nine elements read here must be
        /// present, empty ones leave fields untouched, and the instance is returned. id,
        /// instrumentSerial and the fields missing from ToXML keep their previous values.
        /// </summary>
        public USBasicMeas LoadXML(string xml)
        {
            XmlDocument doc = new XmlDocument();
            doc.XmlResolver = null;
            doc.LoadXml(xml);


            if (doc.DocumentElement.SelectSingleNode("sensorSerial").InnerText != "")
            {
                m_sensorSerial = Convert.ToInt32(doc.DocumentElement.SelectSingleNode("sensorSerial").InnerText);
            }
            if (doc.DocumentElement.SelectSingleNode("rms").InnerText != "")
            {
                m_rms = (float)Convert.ToDouble(doc.DocumentElement.SelectSingleNode("rms").InnerText, m_xmlCulture);
            }
            if (doc.DocumentElement.SelectSingleNode("peak").InnerText != "")
            {
                m_peak = (float)Convert.ToDouble(doc.DocumentElement.SelectSingleNode("peak").InnerText, m_xmlCulture);
            }
            if (doc.DocumentElement.SelectSingleNode("realpeak").InnerText != "")
            {
                this.p_realpeak = (float)Convert.ToDouble(doc.DocumentElement.SelectSingleNode("realpeak").InnerText, m_xmlCulture);
            }
            if (doc.DocumentElement.SelectSingleNode("amplification").InnerText != "")
            {
                // The amplification element maps back onto m_sensitivity, mirroring the writers.
                this.m_sensitivity = Convert.ToInt32(doc.DocumentElement.SelectSingleNode("amplification").InnerText);
            }
            if (doc.DocumentElement.SelectSingleNode("crestfactor").InnerText != "")
            {
                // A loaded crest factor lasts only until the next ToXML or ToXMLExtended call that
                // has both realpeak and rms set and recomputes it.
                this.m_crestfactor = (float)Convert.ToDouble(doc.DocumentElement.SelectSingleNode("crestfactor").InnerText, m_xmlCulture);
            }
            if (doc.DocumentElement.SelectSingleNode("recordtime").InnerText != "")
            {
                this.m_recordtime = Convert.ToInt32(doc.DocumentElement.SelectSingleNode("recordtime").InnerText);
            }
            if (doc.DocumentElement.SelectSingleNode("samplerate").InnerText != "")
            {
                this.m_samplerate = Convert.ToInt32(doc.DocumentElement.SelectSingleNode("samplerate").InnerText);
            }
            // As in TemperatureMeas, an empty timestamp throws here instead of being skipped.
            p_timestamp = Convert.ToDateTime(doc.DocumentElement.SelectSingleNode("timestamp").InnerText, m_xmlCulture.DateTimeFormat);
            return this;
        }
        #endregion

        #region Object overrides
        /// <summary>
        /// Debug text that leaves out realpeak, recordtime, samplerate, crest factor and the soft
        /// id.
        /// </summary>
        public override string ToString()
        {
            return string.Format("USBasicMeas: id {0}, nodeId {1}, rms {2}, peak {3}, resonant {4}, filter {5}, mixer {6}, amplification {7}, ", m_id, m_nodeId, m_rms, m_peak, m_resonant, m_filter, m_mixer, m_sensitivity)
                + string.Format("timestamp {0}, ", m_timestamp)
                + string.Format("isManual {0}, instSerial {1}, senSerial {2}, instCalib {3}, senCalib {4}", m_isManual, m_instrumentSerial, m_sensorSerial, m_instrumentCalibTimestamp, m_sensorCalibTimestamp);
        }
        #endregion
    }
    #endregion

    #region auto-generated: Narrative Persistency.Model class
    /// <summary>
    /// Despite their m_ prefix, the two members are public auto-properties, not fields.
    /// </summary>
    public class Narrative : DatabaseItem
    {
        public int? m_id { get; set; }
        public string m_message { get; set; }

        #region class methods

        public Narrative() { }
        /// <summary>
        /// Copy constructor: DatabaseItem copies the base part first, then the id and message are
        /// taken over from the source.
        /// </summary>
        public Narrative(Narrative narrative)
            : base(narrative)
        {
            this.m_id = narrative.m_id;
            this.m_message = narrative.m_message;
        }
        #endregion

        #region Generated properties

        public static string className
        {
            get { return "Narrative"; }
        }

        #endregion

        #region Object overrides

        public override string ToString()
        {
            // Appends the DatabaseItem text after the narrative's own id and message.
            return string.Format("id {0}, message {1}, {2}", this.m_id, this.m_message, base.ToString());
        }
        #endregion
    }
    #endregion
    #endregion
}
