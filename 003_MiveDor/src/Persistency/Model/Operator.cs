/*
 * Operator record holding a nullable id and a name on top of DatabaseItem.
 */
using System;
using SingletonLogger.Logger.Persistency.Model;

namespace Persistency.Model
{
    public class Operator : DatabaseItem
    {
        #region Attribute
        public Nullable<int> m_id { get; set; }
        public String m_name { get; set; }
        #endregion

        public Operator()
            : base()
        { ; }
        /// <summary>
        /// Copy constructor: the base copies its own state first, then id and name follow; a null
        /// ope ends in an exception.
        /// </summary>
        public Operator(Operator ope)
            : base(ope)
        {
            m_id = ope.m_id;
            m_name = ope.m_name;
        }

        #region Methods

        /// <summary>
        /// A null id or name prints as empty text, followed by the base text.
        /// </summary>
        public override string ToString()
        {
            return String.Format("id {0}, name {1}, {2}",
                                 m_id, m_name, base.ToString());
        }
        public static string className
        {
            get { return "Operator"; }
        }
        #endregion
    }
}
