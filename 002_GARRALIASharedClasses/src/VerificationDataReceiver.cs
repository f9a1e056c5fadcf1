/*
 * Holds one set of verification values for a named channel as plain get/set properties. It has the
 * same measurement fields as the checker record, plus the channel text.
 */
namespace GARRALIA.SharedClasses
{
    public class VerificationDataReceiver
    {
        private int m_id;
        private int m_sessionId;
        /// <summary>
        /// The channel is free text with no format or null check, and a new instance starts with it
        /// set to null.
        /// </summary>
        private string m_channel;
        /// <summary>
        /// The float fields accept any value, including negative numbers or NaN, because no setter
        /// checks a range.
        /// </summary>
        private float m_frequency;
        private float m_inputSignal;
        private float m_amplification;
        private float m_beforeIntervention;
        private float m_afterIntervention;

        public int Id
        {
            get { return m_id; }
            set { m_id = value; }
        }

        public int SessionId
        {
            get { return m_sessionId; }
            set { m_sessionId = value; }
        }

        public string Channel
        {
            get { return m_channel; }
            set { m_channel = value; }
        }

        public float Frequency
        {
            get { return m_frequency; }
            set { m_frequency = value; }
        }

        public float InputSignal
        {
            get { return m_inputSignal; }
            set { m_inputSignal = value; }
        }

        public float Amplification
        {
            get { return m_amplification; }
            set { m_amplification = value; }
        }

        public float BeforeIntervention
        {
            get { return m_beforeIntervention; }
            set { m_beforeIntervention = value; }
        }

        public float AfterIntervention
        {
            get { return m_afterIntervention; }
            set { m_afterIntervention = value; }
        }

    }
}
