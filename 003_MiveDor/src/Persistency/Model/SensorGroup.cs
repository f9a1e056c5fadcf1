/*
 * Sensor group record on DatabaseItem: a nullable id and key plus name and unit strings, kept in
 * private fields and exposed through plain properties with no checks.
 */
using System;
using SingletonLogger.Logger.Persistency.Model;

namespace Persistency.Model
{
    public class SensorGroup : DatabaseItem
    {
        #region Attribute
        private Nullable<int> m_id;
        private String m_name;
        private String m_unit;
        private Nullable<int> m_key;
        #endregion

        /// <summary>
        /// Only a default constructor exists here, unlike Sensor and Operator, so copying a group
        /// means setting each property by hand.
        /// </summary>
        public SensorGroup()
            : base()
        { ;}

        #region Properties
        public Nullable<int> p_id
        {
            get { return m_id; }
            set { m_id = value; }
        }
        public String p_name
        {
            get { return m_name; }
            set { m_name = value; }
        }
        public String p_unit
        {
            get { return m_unit; }
            set { m_unit = value; }
        }
        public Nullable<int> p_key
        {
            get { return m_key; }
            set { m_key = value; }
        }
        public static string className
        {
            get { return "SensorGroup"; }
        }
        #endregion

        #region Methods
        /// <summary>
        /// Shows only id and name, then the base text; unit and key are omitted and null values
        /// print as empty text.
        /// </summary>
        public override string ToString()
        {
            return String.Format("id {0}, name {1}, {2}",
                                 m_id, m_name, base.ToString());
        }
        #endregion
    }
}
