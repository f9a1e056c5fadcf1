/*
 * Fills a sensor's equipment, PCB and sensor properties, including the ones inherited from
 * EquipmentInfo, from an extranet XML response whose data sits under /response/output/data/sensor.
 * Values come from attributes of the sensor node and of its pcb, sensor_type and
 * lifetime_warranty_status child nodes, and are converted to int, enum or bool.
 */
using System;
using System.Linq;
using System.Xml;
using GARRALIA.SharedClasses.Enums;

namespace GARRALIA.SharedClasses
{
    /// <summary>
    /// information class for a request to the sensor-table in extranet database
    /// </summary>
    public class SensorInfo:EquipmentInfo
    {
        private SensorType m_SensorType;
        public SensorType p_SensorType
        {
            get { return m_SensorType; }
            set { m_SensorType = value; }
        }

        private DateTime m_VerifiedOnDate;
        public DateTime p_VerifiedOnDate
        {
            get { return m_VerifiedOnDate; }
            set { m_VerifiedOnDate = value; }
        }

        /// <summary>
        /// fills the sensor properties from the extranet response
        /// </summary>
        /// <param name="_xml"></param>
        /// <returns></returns>
        public bool LoadFromExtranetXml(XmlDocument _xml)
        {
            // The method returns true only when every read succeeds. A missing node or attribute
            // yields null, so the following SelectSingleNode or .Value call throws, and a
            // non-numeric value makes Convert.ToInt32 throw. Failure therefore shows as an
            // exception rather than false, and any properties set before the fault keep their new
            // values.
            XmlNode sensorNode = _xml.SelectSingleNode("/response/output/data/sensor");
            XmlNode sensorTypeNode = sensorNode.SelectSingleNode("sensor_type");
            XmlNode pcbNode = sensorNode.SelectSingleNode("pcb");
            XmlNode equipmentLifeTimeNode = sensorNode.SelectSingleNode("lifetime_warranty_status");

            //main
            p_EquipmentNr = Convert.ToInt32(sensorNode.Attributes.GetNamedItem("equipment_no").Value);
            p_ExtranetEquipmentId = Convert.ToInt32(sensorNode.Attributes.GetNamedItem("id").Value);
            p_ExtranetAssignedCompanyId = Convert.ToInt32(sensorNode.Attributes.GetNamedItem("assigned_company_id").Value);

            //pcb
            p_PcbId = Convert.ToInt32(sensorNode.Attributes.GetNamedItem("pcb_id").Value);
            p_PcbSerialId = pcbNode.Attributes.GetNamedItem("pcb_serial_id").Value;
            p_PcbNr = Convert.ToInt32(pcbNode.Attributes.GetNamedItem("pcb_no").Value);

            //sensor
            p_SensorType = (SensorType)Enum.Parse(typeof(SensorType), sensorTypeNode.Attributes.GetNamedItem("code").Value);
            p_EquipmentComment = sensorNode.Attributes.GetNamedItem("comment").Value;
            p_PoNo = sensorNode.Attributes.GetNamedItem("po_no").Value;

            //in case an garralia_po_id is returned, fill the according parameter
            if(sensorNode.Attributes.GetNamedItem("garralia_po_id").Value != string.Empty)
            {
                // Parsed only when the attribute is non-empty, so an empty value leaves
                // p_GARRALIAPoNo at its earlier value instead of failing Convert.ToInt32.
                p_GARRALIAPoNo = Convert.ToInt32(sensorNode.Attributes.GetNamedItem("garralia_po_id").Value);
            }

            //in case the demo field is 1, set the demo field. otherwise set it to false.
            if(sensorNode.Attributes.GetNamedItem("demo").Value == "1")
            {
                // Only the exact string "1" counts as demo; "true", "01" or any other text gives
                // false.
                p_Demo = true;
            }
            else
            {
                p_Demo = false;
            }

            // Enum.Parse takes the id as a case-sensitive member name or as a numeric string. A
            // number with no matching member still parses to that value, while any other unmatched
            // text throws.
            p_LifeTimeWarrantyStatus = (LifetimeWarrantyStatus)Enum.Parse(typeof(LifetimeWarrantyStatus), equipmentLifeTimeNode.Attributes.GetNamedItem("id").Value);

             return true;
        }
    }
    
}
