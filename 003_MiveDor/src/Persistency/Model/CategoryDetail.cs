/*
 * Holds one category detail record as optional values: each property reads and writes its own
 * private field directly, with no validation, conversion or shared state between them.
 */
using System.Data.SQLite;
using Persistency;

namespace Persistency.Model
{
    class CategoryDetail
    {

        #region Static
        /// <summary>
        /// Returns the same fixed text on every call, without needing an instance.
        /// </summary>
        public static string className { get { return "CategoryDetail"; } }

        /// <summary>
        /// Only Daily is numbered explicitly, so Weekly, Monthly and None take 1, 2 and 3.
        /// </summary>
        public enum IntervalTypes { Daily = 0, Weekly, Monthly, None };
        #endregion

        #region Member Variables

        /// <summary>
        /// Every field is nullable and starts as null, so a new instance holds no values until a
        /// setter assigns them.
        /// </summary>
        private int? m_id;
        private int? m_nodeId;
        /// <summary>
        /// Stored as int? rather than IntervalTypes, so a cast maps it; for example, 2 becomes
        /// Monthly.
        /// </summary>
        private int? m_intervalType;
        private int? m_interval;

        private string m_softId;
        private float? m_emissivity;
        private int? m_filter;
        private int? m_mixer;
        private int? m_recordtime;
        private int? m_samplerate;
        #endregion

        #region Properties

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

        public int? p_intervalType
        {
            get { return m_intervalType; }
            set { m_intervalType = value; }
        }

        public int? p_interval
        {
            get { return m_interval; }
            set { m_interval = value; }
        }

        public string p_softId
        {
            get { return m_softId; }
            set { m_softId = value; }
        }

        public float? p_emissivity
        {
            get { return m_emissivity; }
            set { m_emissivity = value; }
        }

        public int? p_filter
        {
            get { return m_filter; }
            set { m_filter = value; }
        }

        public int? p_mixer
        {
            get { return m_mixer; }
            set { m_mixer = value; }
        }

        public int? p_recordtime
        {
            get { return m_recordtime; }
            set { m_recordtime = value; }
        }

        public int? p_samplerate
        {
            get { return m_samplerate; }
            // Like every setter here, this accepts null or any number without a range check.
            set { m_samplerate = value; }
        }


        #endregion

    }
}
