/*
 * Holds an operator's numeric id and name, formatted together for display.
 */
namespace MiveDor.Base
{
    class Operator
    {
        public int m_id;
        public string m_name;

        public override string ToString()
        {
            return string.Format("id {0}, name {1}",m_id,m_name);
        }

    }
}
