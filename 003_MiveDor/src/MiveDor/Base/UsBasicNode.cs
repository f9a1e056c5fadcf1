/*
 * Endpoint node subtype whose constructor presets two inherited string fields.
 */
using System.Data.SQLite;

namespace MiveDor.Base
{
    class USBasicNode : EndPointNode
    {
        public USBasicNode()
        {
            m_prefix_name = "US Basic";
            m_softId = "0x020A"; 
        }
    }
}
