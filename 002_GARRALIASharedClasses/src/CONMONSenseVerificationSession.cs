/*
 * Holds the values of one verification session as private fields behind get/set properties with a
 * p_ prefix: ids of the operator, sensor and multimeter, an equipment number, a calibration start
 * and end date, and several float signal readings. No property validates or derives anything, and
 * every setter stores the value as given. Nothing checks that the start date comes before the end
 * date, or that the minimum reading is below the maximum.
 */
using System;

namespace GARRALIA.SharedClasses
{
    public class CONMONSenseVerificationSession
    {
        private int m_Id;
        private int m_OperatorId;
        private int m_SensorId;
        private int m_MultimeterId;
        private int m_MicroEqNo;
        private DateTime m_MicroCalibStartDate;
        private DateTime m_MicroCalibEndDate;
        /// <summary>
        /// The signal readings are float, so they keep single precision only.
        /// </summary>
        private float m_HeterodynedResFrequency;
        private float m_MeasSignalInput;
        private float m_MeasSignalMinValue;
        private float m_MeasSignalMaxValue;
        private float m_BackgroundNoise;
        

        /// <summary>
        /// A new session reports p_Id as -1. Every other field keeps its type default: 0 for the
        /// ints and floats, and DateTime.MinValue for both dates.
        /// </summary>
        public CONMONSenseVerificationSession()
        {
            m_Id = -1;
        }

        #region Properties

        public int p_Id
        {
            get { return m_Id; }
            set { m_Id = value; }
        }

        public int p_OperatorId
        {
            get { return m_OperatorId; }
            set { m_OperatorId = value; }
        }

        public int p_SensorId
        {
            get { return m_SensorId; }
            set { m_SensorId = value; }
        }

        public int p_MultimeterId
        {
            get { return m_MultimeterId; }
            set { m_MultimeterId = value; }
        }

        public int p_MicroEqNo
        {
            get { return m_MicroEqNo; }
            set { m_MicroEqNo = value; }
        }

        public DateTime p_MicroCalibStartDate
        {
            get { return m_MicroCalibStartDate; }
            set { m_MicroCalibStartDate = value; }
        }

        public DateTime p_MicroCalibEndDate
        {
            get { return m_MicroCalibEndDate; }
            set { m_MicroCalibEndDate = value; }
        }

        public float p_HeterodynedResFrequency
        {
            get { return m_HeterodynedResFrequency; }
            set { m_HeterodynedResFrequency = value; }
        }

        public float p_MeasSignalInput
        {
            get { return m_MeasSignalInput; }
            set { m_MeasSignalInput = value; }
        }

        public float p_MeasSignalMinValue
        {
            get { return m_MeasSignalMinValue; }
            set { m_MeasSignalMinValue = value; }
        }

        public float p_MeasSignalMaxValue
        {
            get { return m_MeasSignalMaxValue; }
            set { m_MeasSignalMaxValue = value; }
        }

        public float p_BackgroundNoise
        {
            get { return m_BackgroundNoise; }
            set { m_BackgroundNoise = value; }
        }
        #endregion
    }
}
