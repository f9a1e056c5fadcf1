/*
 * Holds identification and status data for one piece of equipment: board and batch numbers,
 * equipment and firmware numbers, comments, remote ids, order numbers, a demo flag, a warranty
 * status and calibration dates. Every value sits in a private field exposed through a plain
 * get/set property with no validation or derived logic. A new instance therefore holds zeros,
 * nulls, false, the enum's zero value and DateTime.MinValue until a caller assigns them.
 */
using System;

namespace GARRALIA.SharedClasses
{
    public class EquipmentInfo
    {
        /// <summary>
        /// PcbId is a long, PcbNr an int and PcbSerialId a separate string, and nothing here keeps
        /// these identifiers consistent with each other.
        /// </summary>
        private long m_PcbId;
        private string m_PcbSerialId;
        private int m_PcbNr;
        private int m_PcbIssue;
        private int m_BatchNr;
        /// <summary>
        /// Month and year are separate ints with no range check, so a month of 0 or 13 is stored as
        /// given.
        /// </summary>
        private int m_BatchMonth;
        private int m_BatchYear;
        private string m_PcbComment;
        /// <summary>
        /// EquipmentNr is a long, unlike the int-sized board and batch numbers.
        /// </summary>
        private long m_EquipmentNr;
        private int m_FirmwareVersionNo;
        private string m_EquipmentComment;

        /// <summary>
        /// These remote ids are ints that read as 0 until a caller assigns them.
        /// </summary>
        private int m_ExtranetEquipmentId;
        private int m_ExtranetAssignedCompanyId;
        /// <summary>
        /// m_PoNo is free text, while the order number on the next line is an int, and neither is
        /// derived from the other.
        /// </summary>
        private string m_PoNo;
        private int m_GARRALIAPoNo; 
        private bool m_Demo;
        /// <summary>
        /// As an enum field it starts at the value whose underlying number is 0, whether or not a
        /// member is named for it.
        /// </summary>
        private GARRALIA.SharedClasses.Enums.LifetimeWarrantyStatus m_LifeTimeWarrantyStatus;

        /// <summary>
        /// Both dates start at DateTime.MinValue, and the due date is not computed from
        /// CalibratedOn here.
        /// </summary>
        private DateTime m_CalibrationDueDate;
        private DateTime m_CalibratedOn;

        #region public varibale accessors
        public long p_PcbId
        {
            get { return m_PcbId; }
            set { m_PcbId = value; }
        }

        public string p_PcbSerialId
        {
            get { return m_PcbSerialId; }
            set { m_PcbSerialId = value; }
        }
        public int p_PcbNr
        {
            get { return m_PcbNr; }
            set { m_PcbNr = value; }
        }

        public int p_PcbIssue
        {
            get { return m_PcbIssue; }
            set { m_PcbIssue = value; }
        }

        public int p_BatchNr
        {
            get { return m_BatchNr; }
            set { m_BatchNr = value; }
        }

        public int p_BatchMonth
        {
            get { return m_BatchMonth; }
            set { m_BatchMonth = value; }
        }

        public int p_BatchYear
        {
            get { return m_BatchYear; }
            set { m_BatchYear = value; }
        }

        public string p_PcbComment
        {
            get { return m_PcbComment; }
            set { m_PcbComment = value; }
        }

        public long p_EquipmentNr
        {
            get { return m_EquipmentNr; }
            set { m_EquipmentNr = value; }
        }

        public int p_FirmwareVersionNo
        {
            get { return m_FirmwareVersionNo; }
            set { m_FirmwareVersionNo = value; }
        }

        public string p_EquipmentComment
        {
            get { return m_EquipmentComment; }
            set { m_EquipmentComment = value; }
        }
        
        public int p_ExtranetEquipmentId
        {
            get { return m_ExtranetEquipmentId; }
            set { m_ExtranetEquipmentId = value; }
        }
        
        public int p_ExtranetAssignedCompanyId
        {
            get { return m_ExtranetAssignedCompanyId; }
            set { m_ExtranetAssignedCompanyId = value; }
        }
        
        public string p_PoNo
        {
            get { return m_PoNo; }
            set { m_PoNo = value; }
        }

        public int p_GARRALIAPoNo
        {
            get { return m_GARRALIAPoNo; }
            set { m_GARRALIAPoNo = value; }
        }

        public bool p_Demo
        {
            get { return m_Demo; }
            set { m_Demo = value; }
        }

        public GARRALIA.SharedClasses.Enums.LifetimeWarrantyStatus p_LifeTimeWarrantyStatus
        {
            get { return m_LifeTimeWarrantyStatus; }
            set { m_LifeTimeWarrantyStatus = value; }
        }

        public DateTime p_CalibrationDueDate
        {
            get { return m_CalibrationDueDate; }
            set { m_CalibrationDueDate = value; }
        }

        public DateTime p_CalibratedOn
        {
            get { return m_CalibratedOn; }
            set { m_CalibratedOn = value; }
        }
        #endregion

   }
}
