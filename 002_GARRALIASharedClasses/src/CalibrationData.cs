/*
 * Extends the compensation values with a record identity: an int id, a session number, a signal
 * type held as a plain int, an active flag and a timestamp, each behind a plain get/set property.
 */
using System;

namespace GARRALIA.SharedClasses
{
    public class CalibrationData:CompensationInfo
    {
        private int m_id;
        public int p_id
        {
            get { return m_id; }
            set { m_id = value; }
        }

        /// <summary>
        /// m_sessionId and m_signalType are public fields, so callers can change them without going
        /// through the properties.
        /// </summary>
        public int m_sessionId;
        public int p_sessionId
        {
            get { return m_sessionId; }
            set { m_sessionId = value; }
        }

        public int m_signalType;
        public int p_signalType
        {
            get { return m_signalType; }
            set { m_signalType = value; }
        }

        private Boolean m_active;
        public Boolean p_active
        {
            get { return m_active; }
            set { m_active = value; }
        }

        private DateTime m_timestamp;
        public DateTime p_timestamp
        {
            get { return m_timestamp; }
            set { m_timestamp = value; }
        }
    }
}
