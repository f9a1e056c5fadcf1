/*
 * Sensor record on DatabaseItem made only of public auto-properties. It holds a nullable id, an
 * int type id, a name, soft and hard ids, and four parameter strings. It offers a copy constructor
 * and a summary string.
 */
using System;
using SingletonLogger.Logger.Persistency.Model;

namespace Persistency.Model
{
    public class Sensor : DatabaseItem
    {
        #region Attribute
        public Nullable<int> m_id        { get; set; }
        /// <summary>
        /// A plain int, unlike m_id, so an unset type reads as 0 rather than null.
        /// </summary>
        public int m_typeid      { get; set; }
        public String m_name      { get; set; }
        public String m_softid    { get; set; }
        public String m_hardid    { get; set; }
        public String m_para_one  { get; set; }
        public String m_para_two  { get; set; }
        public String m_para_three { get; set; }
        public String m_para_four { get; set; }
        #endregion

        public Sensor()
            : base()
        { ; }
        /// <summary>
        /// Copy constructor: the base state is copied first, then all nine fields. Strings are
        /// shared by reference, which cannot leak changes because strings are immutable.
        /// </summary>
        public Sensor(Sensor sensor) : base(sensor)
        {
            m_id = sensor.m_id;
            m_typeid = sensor.m_typeid;
            m_name = sensor.m_name;
            m_softid = sensor.m_softid;
            m_hardid = sensor.m_hardid;
            m_para_one = sensor.m_para_one;
            m_para_two = sensor.m_para_two;
            m_para_three = sensor.m_para_three;
            m_para_four = sensor.m_para_four;
        }

        #region Methods
        /// <summary>
        /// Leaves out the four parameters. A null id or null strings print as empty text, while
        /// m_typeid always prints a number, 0 if never set.
        /// </summary>
        public override string ToString()
        {
            return String.Format("id {0}, type {1}, name {2}, softid {3}, hardid {4}, {5}",
                                 m_id, m_typeid, m_name, m_softid, m_hardid, base.ToString());
        }
        #endregion

        public static string className
        {
            get { return "Sensor"; }
        }
    }
}
