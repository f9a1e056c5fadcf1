/*
 * Represents a measurement node in the stored tree. It carries a software identifier string and
 * one list per measurement kind, and it can render itself as extended XML, compact XML or debug
 * text. ToXMLExtended, ToXML and ToString each switch on m_softId and emit only the list mapped to
 * that identifier, so a node whose other lists hold items still shows just one kind. An unlisted
 * or null softId produces the header fields with no measurements. The id, name, key and order come
 * from the SQLiteTreeNode base, and each measurement contributes its own ToXML or ToString text.
 * The three switches list the same softId groups, and they must stay aligned for the outputs to
 * agree.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Persistency.Model
{
    /// <summary>
    /// Deriving from SQLiteTreeNode gives this class p_id, p_name, p_key, p_order and an inherited
    /// p_measNodes list, although none of the methods here write that inherited list. When a parent
    /// SQLiteTreeNode serialises its children, virtual dispatch calls this class's ToXML override.
    /// </summary>
    class SQLiteMeasNode : SQLiteTreeNode
    {
        /// <summary>
        /// Decides which list the serialisers output. It is matched as an exact, case-sensitive
        /// string, so "0x020a" does not match the label "0x020A" and falls through to the default
        /// branch, producing no measurement element.
        /// </summary>
        private string m_softId;
        /// <summary>
        /// Every list starts empty and non-null, so the foreach loops and Count checks below work
        /// on a freshly constructed node without setup. The public setters can replace a list, and
        /// a null stored that way makes the loop for that kind throw when its softId is selected.
        /// </summary>
        private List<USBasicMeas> m_usBasicList = new List<USBasicMeas>();
        private List<RpmMeas> m_RpmList = new List<RpmMeas>();
        private List<TemperatureMeas> m_TempList = new List<TemperatureMeas>();
        private List<MFLMeas> m_MFLList = new List<MFLMeas>();
        private List<USExtendedMeas> m_usExtendedList = new List<USExtendedMeas>();
        private List<HumidityMeas> m_HumidityList = new List<HumidityMeas>();
        private List<AcceleroBasicMeas> m_AccBasicList = new List<AcceleroBasicMeas>();
        /// <summary>
        /// Only one of these eight lists is ever read for a given node: the one whose softId group
        /// matches m_softId.
        /// </summary>
        private List<AcceleroExtendedMeas> m_AccExtendedList = new List<AcceleroExtendedMeas>();

        /// <summary>
        /// Class name
        /// </summary>
        public static new string className
        {
            // Declared with new because the base class has its own static className. Static
            // members do not dispatch virtually, so the value returned depends on the type named
            // in the call, not on the runtime object.
            get { return "SQLiteMeasNode"; }
        }

        /// <summary>
        /// Id of software
        /// </summary>
        public string p_softId
        {
            get { return m_softId; }
            set { m_softId = value; }
        }

        /// <summary>
        /// Individual US basic measurements
        /// </summary>
        public List<USBasicMeas> p_usBasicList
        {
            get { return m_usBasicList; }
            // The setter stores the caller's list reference itself, so items the caller adds to
            // that list afterwards also appear in this node's output.
            set { m_usBasicList = value; }
        }

        /// <summary>
        /// Individual RPM measurements
        /// </summary>
        public List<RpmMeas> p_RpmList
        {
            get { return m_RpmList; }
            set { m_RpmList = value; }
        }

        /// <summary>
        /// Individual temperature measurements
        /// </summary>
        public List<TemperatureMeas> p_TempList
        {
            get { return m_TempList; }
            set { m_TempList = value; }
        }

        /// <summary>
        /// Individual magnetic flux leakages
        /// </summary>
        public List<MFLMeas> p_MFLList
        {
            get { return m_MFLList; }
            set { m_MFLList = value; }
        }

        /// <summary>
        /// Individual US expert measurements
        /// </summary>
        public List<USExtendedMeas> p_usExtendedList
        {
            get { return m_usExtendedList; }
            set { m_usExtendedList = value; }
        }

        /// <summary>
        /// Individual Humidity measurements
        /// </summary>
        public List<HumidityMeas> p_HumidityList
        {
            get { return m_HumidityList; }
            set { m_HumidityList = value; }
        }

        /// <summary>
        /// Individual Acceleromer basic measurements
        /// </summary>
        public List<AcceleroBasicMeas> p_AccBasicList
        {
            get { return m_AccBasicList; }
            set { m_AccBasicList = value; }
        }

        /// <summary>
        /// Individual Acceleromer extended measurements
        /// </summary>
        public List<AcceleroExtendedMeas> p_AccExtendedList
        {
            get { return m_AccExtendedList; }
            set { m_AccExtendedList = value; }
        }

        /// <summary>
        /// Get the user extended measurements as an XML string
        /// </summary>
        /// <returns>User extended measurements as XML string</returns>
        public string ToXMLExtended()
        {
            // Builds the fuller form. Unlike ToXML, it adds key and order, puts no line breaks
            // around the header or the list wrapper, and ends without a trailing CRLF.
            string str = string.Format("<MeasurementNode>");
            // A null nullable value such as an unset id formats as empty text, giving <id></id>.
            str += string.Format("<id>{0}</id>", p_id);
            str += string.Format("<key>{0}</key>", p_key);
            // Only the name passes through SecurityElement.Escape, which turns XML-special
            // characters such as < and & into entities; the numeric fields and softId are inserted
            // as they are.
            str += string.Format("<name>{0}</name>", System.Security.SecurityElement.Escape(p_name));
            str += string.Format("<order>{0}</order>", p_order);
            str += string.Format("<softId>{0}</softId>", m_softId);

            // Selects one list by softId. In a C# string switch a null value matches no case label
            // and reaches default, just like any unlisted identifier.
            switch(m_softId)
            {
                case ("0x0201"):
                case ("0x0202"):
                case ("0x0203"):
                case ("0x0204"):
                case ("0x0205"):
                case ("0x0206"):
                case ("0x0207"):
                case ("0x0208"):
                case ("0x020A"):
                case ("0x020B"):
                case ("0x020C"):
                case ("0x020D"):
                case ("0x020E"):
                case ("0x020F"):
                case ("0x0210"):
                case ("0x0211"):
                case ("0x0214"):
                case ("0x0215"):
                case ("0x0216"):
                case ("0x0217"):
                case ("0x0220"):
                case ("0x0221"):
                    {
                        // Here the wrapper is written even when the list is empty, giving
                        // <USBasicMeasurements></USBasicMeasurements>; ToXML omits the wrapper in
                        // that case.
                        str += string.Format("<USBasicMeasurements>");
                        foreach (var meas in m_usBasicList)
                        {
                            // In this method each child's ToXML text is followed by CRLF, so two
                            // items give item1 CRLF item2 CRLF before the closing tag.
                            str += meas.ToXML() + "\r\n";
                        }
                        str += string.Format("</USBasicMeasurements>");
                        break;
                    }
                // Identifiers beginning with both 0x03 and 0x04 share this branch. The label order
                // is irrelevant because each label is a distinct constant; adding a duplicate
                // label anywhere in the switch would not compile.
                case ("0x0301"):
                case ("0x0302"):
                case ("0x0303"):
                case ("0x0304"):
                case ("0x0305"):
                case ("0x0306"):
                case ("0x0307"):
                case ("0x0308"):
                case ("0x030A"):
                case ("0x030B"):
                case ("0x030C"):
                case ("0x030D"):
                case ("0x030E"):
                case ("0x030F"):
                case ("0x0310"):
                case ("0x0401"):
                case ("0x0402"):
                case ("0x0403"):
                case ("0x0404"):
                case ("0x0405"):
                case ("0x0408"):
                case ("0x040A"):
                case ("0x040C"):
                case ("0x040D"):
                case ("0x040E"):
                case ("0x040F"):
                case ("0x0410"):
                case ("0x0311"):
                case ("0x0411"):
                case ("0x0320"):
                case ("0x0420"):
                case ("0x0314"):
                case ("0x0414"):
                case ("0x0315"):
                case ("0x0415"):
                case ("0x0316"):
                case ("0x0416"):
                case ("0x0317"):
                case ("0x0417"):
                case ("0x0321"):
                case ("0x0421"):
                    {
                        str += string.Format("<USExtendedMeasurements>");
                        // Each child is written with USExtendedMeas.ToXML, the shorter form, not
                        // with its ToXMLExtended. As a result, nodeId, resonant, isManual and
                        // calibration times are absent even from this extended node output.
                        foreach (var meas in m_usExtendedList)
                        {
                            str += meas.ToXML() + "\r\n";
                        }
                        str += string.Format("</USExtendedMeasurements>");
                        break;
                    }
                // The remaining branches follow the same wrapper, loop and closing-tag pattern,
                // each reading a single list.
                case ("0x0801"):
                case ("0x0802"):
                    {
                        str += string.Format("<RpmMeasurements>");
                        foreach (var meas in m_RpmList)
                        {
                            str += meas.ToXML() + "\r\n";
                        }
                        str += string.Format("</RpmMeasurements>");
                        break;
                    }
                case ("0x0901"):
                case ("0x0902"):
                case ("0x0903"):
                    {
                        str += string.Format("<TemperatureMeasurements>");
                        foreach (var meas in m_TempList)
                        {
                            str += meas.ToXML() + "\r\n";
                        }
                        str += string.Format("</TemperatureMeasurements>");
                        break;
                    }
                case ("0x0A01"):
                case ("0x0A02"):
                case ("0x0A03"):
                case ("0x0A04"):
                case ("0x0A05"):
                    {
                        str += string.Format("<MFLMeasurements>");
                        foreach (var meas in m_MFLList)
                        {
                            str += meas.ToXML() + "\r\n";
                        }
                        str += string.Format("</MFLMeasurements>");
                        break;
                    }
                case ("0x0B01"):
                    {
                        str += string.Format("<HumidityMeasurements>");
                        foreach (var meas in m_HumidityList)
                        {
                            str += meas.ToXML() + "\r\n";
                        }
                        str += string.Format("</HumidityMeasurements>");
                        break;
                    }
                case ("0x0C01"):
                case ("0x0C02"):
                    {
                        str += string.Format("<AccBasicMeasurements>");
                        foreach (var meas in m_AccBasicList)
                        {
                            str += meas.ToXML() + "\r\n";
                        }
                        str += string.Format("</AccBasicMeasurements>");
                        break;
                    }
                case ("0x0E01"):
                case ("0x0E02"):
                    {
                        str += string.Format("<AccExtendedMeasurements>");
                        foreach (var meas in m_AccExtendedList)
                        {
                            str += meas.ToXML() + "\r\n";
                        }
                        str += string.Format("</AccExtendedMeasurements>");
                        break;
                    }
                // An unlisted softId leaves only the header fields and raises no error.
                default:
                    {
                        break;
                    }
            }

            // The closing tag has no trailing line break, unlike in ToXML, so callers that
            // concatenate several of these results get them on one line.
            str += string.Format("</MeasurementNode>");
            return str;
        }

        /// <summary>
        /// Get the measurement node as an XML string
        /// </summary>
        /// <returns>Measurement node as XML string</returns>
        public override string ToXML()
        {
            // Produces the compact form used when SQLiteTreeNode.ToXML writes its children. It
            // omits key and order and places CRLF around the list wrapper and after the closing
            // tag.
            string str = string.Format("<MeasurementNode>");
            str += string.Format("<id>{0}</id>", p_id);
            str += string.Format("<name>{0}</name>", System.Security.SecurityElement.Escape(p_name));
            str += string.Format("<softId>{0}</softId>", m_softId);

            // Worked case: for softId "0x0801" with two RpmMeas items, the output is the id, name
            // and softId elements, then CRLF <RpmMeasurements> CRLF, both items' XML,
            // </RpmMeasurements> CRLF, and finally </MeasurementNode> CRLF.
            switch (m_softId)
            {
                case ("0x0201"):
                case ("0x0202"):
                case ("0x0203"):
                case ("0x0204"):
                case ("0x0205"):
                case ("0x0206"):
                case ("0x0207"):
                case ("0x0208"):
                case ("0x020A"):
                case ("0x020B"):
                case ("0x020C"):
                case ("0x020D"):
                case ("0x020E"):
                case ("0x020F"):
                case ("0x0210"):
                case ("0x0211"):
                case ("0x0214"):
                case ("0x0215"):
                case ("0x0216"):
                case ("0x0217"):
                case ("0x0220"):
                case ("0x0221"):
                    {
                        // In this branch and the next four, an empty list writes nothing, not even
                        // an empty wrapper, so the output goes straight from softId to the closing
                        // tag.
                        if (m_usBasicList.Count() > 0)
                        {
                            str += string.Format("\r\n<USBasicMeasurements>\r\n");
                            foreach (var meas in m_usBasicList)
                            {
                                // No separator is added between items here, so each child's own
                                // ToXML must supply any line break; USExtendedMeas.ToXML ends with
                                // CRLF.
                                str += meas.ToXML();
                            }
                            str += string.Format("</USBasicMeasurements>\r\n");
                        }
                        break;
                    }
                case ("0x0301"):
                case ("0x0302"):
                case ("0x0303"):
                case ("0x0304"):
                case ("0x0305"):
                case ("0x0306"):
                case ("0x0307"):
                case ("0x0308"):
                case ("0x030A"):
                case ("0x030B"):
                case ("0x030C"):
                case ("0x030D"):
                case ("0x030E"):
                case ("0x030F"):
                case ("0x0310"):
                case ("0x0401"):
                case ("0x0402"):
                case ("0x0403"):
                case ("0x0404"):
                case ("0x0405"):
                case ("0x0408"):
                case ("0x040A"):
                case ("0x040C"):
                case ("0x040D"):
                case ("0x040E"):
                case ("0x040F"):
                case ("0x0410"):
                case ("0x0311"):
                case ("0x0411"):
                case ("0x0320"):
                case ("0x0420"):
                case ("0x0314"):
                case ("0x0414"):
                case ("0x0315"):
                case ("0x0415"):
                case ("0x0316"):
                case ("0x0416"):
                case ("0x0317"):
                case ("0x0417"):
                case ("0x0321"):
                case ("0x0421"):
                    {
                        if (m_usExtendedList.Count() > 0)
                        {
                            str += string.Format("\r\n<USExtendedMeasurements>\r\n");
                            foreach (var meas in m_usExtendedList)
                            {
                                str += meas.ToXML();
                            }
                            str += string.Format("</USExtendedMeasurements>\r\n");
                        }
                        break;
                    }
                case ("0x0801"):
                case ("0x0802"):
                    {
                        if (m_RpmList.Count() > 0)
                        {
                            str += string.Format("\r\n<RpmMeasurements>\r\n");
                            foreach (var meas in m_RpmList)
                            {
                                str += meas.ToXML();
                            }
                            str += string.Format("</RpmMeasurements>\r\n");
                        }
                        break;
                    }
                case ("0x0901"):
                case ("0x0902"):
                case ("0x0903"):
                    {
                        if (m_TempList.Count() > 0)
                        {
                            str += string.Format("\r\n<TemperatureMeasurements>\r\n");
                            foreach (var meas in m_TempList)
                            {
                                str += meas.ToXML();
                            }
                            str += string.Format("</TemperatureMeasurements>\r\n");
                        }
                        break;
                    }
                case ("0x0A01"):
                case ("0x0A02"):
                case ("0x0A03"):
                case ("0x0A04"):
                case ("0x0A05"):
                    {
                        if (m_MFLList.Count() > 0)
                        {
                            str += string.Format("\r\n<MFLMeasurements>\r\n");
                            foreach (var meas in m_MFLList)
                            {
                                str += meas.ToXML();
                            }
                            str += string.Format("</MFLMeasurements>\r\n");
                        }
                        break;
                    }
                case ("0x0B01"):
                    {
                        // The Humidity, AccBasic and AccExtended branches have no Count check, so
                        // an empty list still writes the wrapper pair. They also add CRLF after
                        // each item, on top of whatever the item's ToXML ends with.
                        str += string.Format("\r\n<HumidityMeasurements>\r\n");
                        foreach (var meas in m_HumidityList)
                        {
                            str += meas.ToXML() + "\r\n";
                        }
                        str += string.Format("</HumidityMeasurements>\r\n");
                        break;
                    }
                case ("0x0C01"):
                case ("0x0C02"):
                    {
                        str += string.Format("\r\n<AccBasicMeasurements>\r\n");
                        foreach (var meas in m_AccBasicList)
                        {
                            str += meas.ToXML() + "\r\n";
                        }
                        str += string.Format("</AccBasicMeasurements>\r\n");
                        break;
                    }
                case ("0x0E01"):
                case ("0x0E02"):
                    {
                        str += string.Format("\r\n<AccExtendedMeasurements>\r\n");
                        foreach (var meas in m_AccExtendedList)
                        {
                            str += meas.ToXML() + "\r\n";
                        }
                        str += string.Format("</AccExtendedMeasurements>\r\n");
                        break;
                    }
                default:
                    {
                        break;
                    }
            }

            // The trailing CRLF lets the parent place nodes one after another inside its
            // MeasurementNodes element.
            str += string.Format("</MeasurementNode>\r\n");

            return str;
        }

        /// <summary>
        /// Get a string representation
        /// </summary>
        /// <returns>String representation</returns>
        public override string ToString()
        {
            // Starts with the softId followed by the base text, for example "SQLiteMeasNode:
            // 0x0801 SQLiteTreeNode: id 5, ...". Measurements are then appended directly, with no
            // separator before the first one and CRLF after each.
            string debugString = string.Format("SQLiteMeasNode: {0} {1}", m_softId, base.ToString());
            // Uses the same softId groups as the XML methods, so the debug text covers the same
            // list that ToXML would serialise.
            switch (m_softId)
            {
                case ("0x0201"):
                case ("0x0202"):
                case ("0x0203"):
                case ("0x0204"):
                case ("0x0205"):
                case ("0x0206"):
                case ("0x0207"):
                case ("0x0208"):
                case ("0x020A"):
                case ("0x020B"):
                case ("0x020C"):
                case ("0x020D"):
                case ("0x020E"):
                case ("0x020F"):
                case ("0x0210"):
                case ("0x0211"):
                case ("0x0214"):
                case ("0x0215"):
                case ("0x0216"):
                case ("0x0217"):
                case ("0x0220"):
                case ("0x0221"):
                    {
                        foreach (var meas in m_usBasicList)
                        {
                            debugString += meas.ToString() + "\r\n";
                        }
                        break;
                    }
                case ("0x0301"):
                case ("0x0302"):
                case ("0x0303"):
                case ("0x0304"):
                case ("0x0305"):
                case ("0x0306"):
                case ("0x0307"):
                case ("0x0308"):
                case ("0x030A"):
                case ("0x030B"):
                case ("0x030C"):
                case ("0x030D"):
                case ("0x030E"):
                case ("0x030F"):
                case ("0x0310"):
                case ("0x0401"):
                case ("0x0402"):
                case ("0x0403"):
                case ("0x0404"):
                case ("0x0405"):
                case ("0x0408"):
                case ("0x040A"):
                case ("0x040C"):
                case ("0x040D"):
                case ("0x040E"):
                case ("0x040F"):
                case ("0x0410"):
                case ("0x0311"):
                case ("0x0411"):
                case ("0x0320"):
                case ("0x0420"):
                case ("0x0314"):
                case ("0x0414"):
                case ("0x0315"):
                case ("0x0415"):
                case ("0x0316"):
                case ("0x0416"):
                case ("0x0317"):
                case ("0x0417"):
                case ("0x0321"):
                case ("0x0421"):
                    {
                        foreach (var meas in m_usExtendedList)
                        {
                            debugString += meas.ToString() + "\r\n";
                        }
                        break;
                    }
                case ("0x0801"):
                case ("0x0802"):
                    {
                        foreach (var meas in m_RpmList)
                        {
                            debugString += meas.ToString() + "\r\n";
                        }
                        break;
                    }
                case ("0x0901"):
                case ("0x0902"):
                case ("0x0903"):
                    {
                        foreach (var meas in m_TempList)
                        {
                            debugString += meas.ToString() + "\r\n";
                        }
                        break;
                    }
                case ("0x0A01"):
                case ("0x0A02"):
                case ("0x0A03"):
                case ("0x0A04"):
                case ("0x0A05"):
                    {
                        foreach (var meas in m_MFLList)
                        {
                            debugString += meas.ToString() + "\r\n";
                        }
                        break;
                    }
                case ("0x0B01"):
                    {
                        foreach (var meas in m_HumidityList)
                        {
                            debugString += meas.ToString() + "\r\n";
                        }

                        break;
                    }
                case ("0x0C01"):
                case ("0x0C02"):
                    {
                        foreach (var meas in m_AccBasicList)
                        {
                            debugString += meas.ToString() + "\r\n";
                        }
                        break;
                    }
                case ("0x0E01"):
                case ("0x0E02"):
                    {
                        foreach (var meas in m_AccExtendedList)
                        {
                            debugString += meas.ToString() + "\r\n";
                        }

                        break;
                    }
                // An unlisted softId, or an empty selected list, yields just the header text.
                default:
                    {
                        break;
                    }
            }

            return debugString;
        }

        /// <summary>
        /// Constructor
        /// </summary>
        public SQLiteMeasNode()
        {
        }
    }
}
