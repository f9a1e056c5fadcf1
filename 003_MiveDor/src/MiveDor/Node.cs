/*
 * A node of the generated factory tree and the rule that places it. Generate gives the node the
 * smallest id not yet used in nodelist, attaches the lowest ids straight to the root, and hangs
 * later ones under a randomly chosen existing node below the depth limit. NodeTree then appends
 * the node to that same list, and the resulting level picks the name prefix.
 */
using System;
using System.Collections;
using System.Linq;

namespace MiveDor
{
    public class Node
    {
        public Int32 m_id;
        public string m_prefix_name;
        public string m_name;
        public string m_softId;

        public Int32 m_parentId;

        public Int32 m_level;
        public Int32 m_order;
        public Int32 m_nodeKey;

        public string m_type;


        public Node()
        {
            // Generated nodes get key 1; NodeTree's root is built with key 0.
            this.m_nodeKey = 1;
        }
        public Node(Int32 id, string name, Int32 parentId, Int32 nodeKey)
        {
            this.m_id = id;
            this.m_name = name;
            this.m_parentId = parentId;
            this.m_nodeKey = nodeKey;

        }

        /// <summary>
        /// Fills this node's fields from nodelist and returns null; callers read m_id, m_parentId,
        /// m_level and m_name. An m_id of -1 means no parent was found and the node must not be
        /// added.
        /// </summary>
        public virtual string Generate(ArrayList nodelist, Int32 rootNode, Int32  level)
        {
            Random generator = new Random();
            Boolean found = true;
            this.m_nodeKey = 1;
            this.MAX_LEVEL = level;
            // With one level allowed every id up to 100000 goes straight under the root, e.g.
            // level 1 and 20 nodes gives ids 2 to 21, all at level 1.
            if(level == 1)
            {
                this.MIN_LEVEL1_NODES = 100000;
            }

            try
            {
            
                this.m_id = 1;


                // Ids are probed upward from 1; the root holds 1, so the first generated node gets
                // 2, the next 3, and so on.
                while (found)
                {

                    found = false;

                    for (int i = 0; i < nodelist.Count; i++)
                    {


                        if (((Node)nodelist[i]).m_id == this.m_id)
                        {

                            found = true;
                            this.m_id = this.m_id + 1;
                            break;
                        }

                    }




                }

                // With the default threshold of 5, ids 2 to 5 become level-1 children of rootNode.
                if ( this.m_id <= this.MIN_LEVEL1_NODES)
                {
                    
                    this.m_parentId = rootNode;
                    this.m_level = 1; 

                }

                else
                {

                    Node node_selected = null;

                    // Up to nodelist.Count random picks; the root (level 0) also qualifies, so
                    // later nodes can still land at level 1, while a node already at MAX_LEVEL is
                    // rejected since its child would exceed the limit.
                    for (int i = 0; i < nodelist.Count; i++)
                    {


                        Int32 randomNumber = generator.Next(nodelist.Count);

                        node_selected = (Node)nodelist[randomNumber];

                        if (node_selected.m_level < this.MAX_LEVEL) break;

                        node_selected = null;

                     }


                    if (node_selected != null)
                    {
                        this.m_parentId = node_selected.m_id;
                        this.m_level = node_selected.m_level + 1;
                    }
                    else
                    {
                        // No pick succeeded; -1 tells NodeTree to retry this node.
                        this.m_id = -1;
                    }

                }


                switch (this.m_level)
                {

                    case 1: this.m_name = String.Format("Node{0}", this.m_id);
                        break;

                    case 2:
                        this.m_name = String.Format("ProductionLine{0}", this.m_id);
                        break;

                    case 3:
                        this.m_name = String.Format("Machine{0}", this.m_id);
                        break;

                    case 4:
                        this.m_name = String.Format("Motor{0}", this.m_id);
                        break;

                    case 5:
                        this.m_name = String.Format("Bearing{0}", this.m_id);
                        break;

                    default:
                        this.m_name = String.Format("NodeName{0}", this.m_id);
                        break;


                }

            }


            catch (Exception ex)
            {

                throw new Exception(ex.Message);

            }
         
                return null;
          

        }

        public override string ToString()
        {

            return String.Format("id {0}, name {1}, parent {2}, key {3}, level {4}", m_id, m_name, m_parentId, m_nodeKey, m_level);
        }

        
        /// <summary>
        /// Overwritten by Generate: MAX_LEVEL from its level argument, MIN_LEVEL1_NODES only when
        /// that level is 1.
        /// </summary>
        private int MAX_LEVEL = 5;
        private int MIN_LEVEL1_NODES = 5;

    }
}
