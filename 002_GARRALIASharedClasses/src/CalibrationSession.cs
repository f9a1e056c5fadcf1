/*
 * Holds the data of one calibration session as a plain record. It keeps ids that link the session
 * to an operator, device, PCB, sinutest, probe and device QC entry, four integer status codes, two
 * optional vgnd_0db readings, three timestamps, and batch, uptime, temperature, measurement and
 * bootup values. Each public property is a direct get/set over its m_ field with no checks or side
 * effects, so values are kept exactly as assigned and can be set in any order.
 */
using System;

namespace GARRALIA.SharedClasses
{
    /// <summary>
    /// No constructor is declared, so every field starts at its type default: ints and the float
    /// are 0, the bool is false, the DateTimes are DateTime.MinValue and the two float? fields are
    /// null.
    /// </summary>
    public class CalibrationSession
    {
        private int m_id;
        private int m_operatorId;
        private int m_deviceId;
        private int m_pcbId;
        private int m_sinutestId;
        private int m_probeId;
        private int m_deviceQCId;
        /// <summary>
        /// The four status fields are bare ints and this class gives their values no meaning or
        /// range, so an unset status reads as 0.
        /// </summary>
        private int m_calibrationStatus;
        private int m_verificationPreStatus;
        private int m_verificationPostStatus;
        private int m_functionaltestStatus;
        
        /// <summary>
        /// Nullable so that a reading that was never taken stays null instead of reading as 0.0,
        /// which a plain float could not tell apart.
        /// </summary>
        private float? m_verification_vgnd_0db;
        private float? m_calibration_vgnd_0db;


        private Boolean m_active;
        /// <summary>
        /// An unset DateTime reads as DateTime.MinValue rather than null, so callers comparing
        /// dates must treat that value as absent.
        /// </summary>
        private DateTime m_timestamp;
        private DateTime m_lastCalibration;
        private DateTime m_nextCalibration;

        private int m_equipmentNr;
        private int m_pcbNr;
        private int m_batchNr;
        /// <summary>
        /// Month and year are separate ints with no range check, so a value such as 13 or 0 is
        /// stored as given.
        /// </summary>
        private int m_batchMonth;
        private int m_batchYear;
        private int m_uptime;
        /// <summary>
        /// Unlike the vgnd_0db values this is not nullable, so an unset temperature cannot be told
        /// apart from a real 0.
        /// </summary>
        private float m_temperature;
        private int m_nrMeasurements;
        private int m_bootup;

        public int p_id
        {
            get { return m_id; }
            set { m_id = value; }
        }

        public int p_operatorId
        {
            get { return m_operatorId; }
            set { m_operatorId = value; }
        }


        public int p_deviceId
        {
            get { return m_deviceId; }
            set { m_deviceId = value; }
        }

        public int p_deviceQCId
        {
            get { return m_deviceQCId; }
            set { m_deviceQCId = value; }
        }

        public int p_equipmentNr
        {
            get { return m_equipmentNr; }
            set { m_equipmentNr = value; }
        }


        public int p_pcbNr
        {
            get { return m_pcbNr; }
            set { m_pcbNr = value; }
        }

        public int p_pcbId
        {
            get { return m_pcbId; }
            set { m_pcbId = value; }
        }

        public int p_batchNr
        {
            get { return m_batchNr; }
            set { m_batchNr = value; }
        }

        public int p_batchMonth
        {
            get { return m_batchMonth; }
            set { m_batchMonth = value; }
        }

        public int p_batchYear
        {
            get { return m_batchYear; }
            set { m_batchYear = value; }
        }

        public int p_uptime
        {
            get { return m_uptime; }
            set { m_uptime = value; }
        }

        public int p_nrMeasurements
        {
            get { return m_nrMeasurements; }
            set { m_nrMeasurements = value; }
        }

        public int p_bootup
        {
            get { return m_bootup; }
            set { m_bootup = value; }
        }

        public int p_sinutestId
        {
            get { return m_sinutestId; }
            set { m_sinutestId = value; }
        }

        public int p_probeId
        {
            get { return m_probeId; }
            set { m_probeId = value; }
        }

        public Boolean p_active
        {
            get { return m_active; }
            set { m_active = value; }
        }

        public int p_calibrationStatus
        {
            get { return m_calibrationStatus; }
            set { m_calibrationStatus = value; }
        }

        public int p_verificationPreStatus
        {
            get { return m_verificationPreStatus; }
            set { m_verificationPreStatus = value; }
        }

        public int p_verificationPostStatus
        {
            get { return m_verificationPostStatus; }
            set { m_verificationPostStatus = value; }
        }

        public int p_functionaltestStatus
        {
            get { return m_functionaltestStatus; }
            set { m_functionaltestStatus = value; }
        }

        public float p_temperature
        {
            get { return m_temperature; }
            set { m_temperature = value; }
        }

        public DateTime p_timestamp
        {
            get { return m_timestamp; }
            set { m_timestamp = value; }
        }

        public DateTime p_lastCalibration
        {
            get { return m_lastCalibration; }
            set { m_lastCalibration = value; }
        }

        public DateTime p_nextCalibration
        {
            get { return m_nextCalibration; }
            set { m_nextCalibration = value; }
        }

        /// <summary>
        /// Returns null when no verification reading was stored; use HasValue to tell the two cases
        /// apart.
        /// </summary>
        public float? p_verification_vgnd_0db
        {
            get { return m_verification_vgnd_0db; }
            set { m_verification_vgnd_0db = value; }
        }

        public float? p_calibration_vgnd_0db
        {
            get { return m_calibration_vgnd_0db; }
            set { m_calibration_vgnd_0db = value; }
        }
    }
}
