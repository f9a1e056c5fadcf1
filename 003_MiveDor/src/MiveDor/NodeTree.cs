/*
 * Holds the generated nodes in one ArrayList, root first, each node after its parent.
 */
using System.Collections;

namespace MiveDor
{
    class NodeTree
    {
        ArrayList m_list = new ArrayList();




        public void AddNode(Node n)
        {
            
            m_list.Add(n);

        }


        /// <summary>
        /// Appends a root (id 1, parent 0), then number generated nodes; one returned with id -1 is
        /// retried, so number+1 entries are added.
        /// </summary>
        public void GenerateNodes(int number, int level)
        {

            int rootId = 1;
            Node root = new Node(rootId, "root", 0, 0);

            m_list.Add(root);



            for (int i = 0; i < number; i++)
            {

                Node node = new Node();
                node.Generate(m_list, rootId, level);

                if (node.m_id == -1)
                {

                    i -= 1;

                }

                else
                {

                    m_list.Add(node);

                }
            }


        }

        public System.Collections.ArrayList p_list
        {
            get
            {
                return m_list;
            }
            set
            {
                m_list = value;
            }


        }






    }
}
