/*
 * A plain data holder with three nullable ids, a wave name, and nullable sample rate, sample count
 * and bits per sample, plus a debug string built from all of them.
 */
using SingletonLogger.Logger.Persistency.Model;

namespace Persistency.Model
{
    class WaveFiles
    {
        /// <summary>
        /// Every field starts null, and the setters accept any value, including zero or negative
        /// counts, without checks.
        /// </summary>
        private int? m_waveId = null;
        private int? m_mesId = null;
        private int? m_nodeId = null;
        private string m_waveName = null;
        private int? m_sampleRate = null;
        private int? m_nbSamples = null;
        private int? m_bitsPerSample = null;

        public static string className
        {
            get { return "WaveFiles"; }
        }

        public int? p_waveId
        {
            get { return m_waveId; }
            set { m_waveId = value; }
        }

        public int? p_mesId
        {
            get { return m_mesId; }
            set { m_mesId = value; }
        }

        public int? p_nodeId
        {
            get { return m_nodeId; }
            set { m_nodeId = value; }
        }

        public string p_waveName
        {
            get { return m_waveName; }
            set { m_waveName = value; }
        }

        public int? p_sampleRate
        {
            get { return m_sampleRate; }
            set { m_sampleRate = value; }
        }

        public int? p_nbSamples
        {
            get { return m_nbSamples; }
            set { m_nbSamples = value; }
        }

        public int? p_bitsPerSample
        {
            get { return m_bitsPerSample; }
            set { m_bitsPerSample = value; }
        }

        public override string ToString()
        {        
            // Null fields appear as empty text, so an unset sample rate gives "sampleRate ,
            // nbSamples". The string lists all seven fields in declaration order.
            return string.Format("WaveFiles: waveId {0}, mesId {1}, nodeId {2}, waveName {3}, sampleRate {4}, nbSamples {5}, bitsPerSample {6}",
                m_waveId, m_mesId, m_nodeId, m_waveName, m_sampleRate, m_nbSamples, m_bitsPerSample);
        }
    }
}
