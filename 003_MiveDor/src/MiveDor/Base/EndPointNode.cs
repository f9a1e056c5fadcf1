using System;
using System.Collections;
using System.Linq;

namespace MiveDor.Base
{
    /// <summary>
    /// A node at the end of the tree that holds measurements of one kind (m_softId); subclasses set m_prefix_name and m_softId
    /// </summary>
    class EndPointNode : Node
    {
        static Random r = new Random();

        /// <summary>
        /// An end point is stored as a measurement node
        /// </summary>
        public EndPointNode()
        {
            m_nodeKey = (int)Persistency.Model.SQLiteTreeNode.TreeNodeTypes.Measurement;
        }

        /// <summary>
        /// Takes the first free id and hangs the end point under a random node of the list that is no end point itself
        /// </summary>
        public override string Generate(ArrayList nodelist, Int32 rootNode, Int32 level)
        {
            this.m_id = 1;
            while (nodelist.Cast<Node>().Any(n => n.m_id == this.m_id))
            {
                this.m_id = this.m_id + 1;
            }

            Node[] parents = nodelist.Cast<Node>().Where(n => n.m_softId == null).ToArray();
            Node parent = parents[r.Next(parents.Length)];
            this.m_parentId = parent.m_id;
            this.m_level = parent.m_level + 1;
            this.m_name = String.Format("{0} {1}", this.m_prefix_name, this.m_id);

            return null;
        }
    }
}
