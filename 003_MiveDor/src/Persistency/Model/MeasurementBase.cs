/*
 * Abstract base for measurement records, so it can only be created through a subclass. It holds a
 * nullable id, a nullable node id and a timestamp, as protected fields that subclasses can touch
 * directly and as public properties.
 */
using System;

namespace Persistency.Model
{
    abstract class MeasurementBase
    {
        #region Attribute
        protected Nullable<int> m_id;
        protected Nullable<int> m_nodeId;
        protected DateTime m_timestamp;
        #endregion
        #region Properties
        public Nullable<int> p_id
        {
            get { return m_id; }
            set { m_id = value; }
        }
        public Nullable<int> p_nodeId
        {
            get { return m_nodeId; }
            set { m_nodeId = value; }
        }
        public DateTime p_timestamp
        {
            get { return m_timestamp; }
            set { m_timestamp = value; }
        }
        #endregion
    }
}
