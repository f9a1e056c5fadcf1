using System.Collections;

namespace MiveDor.Base
{
    /// <summary>
    /// Generates US basic end point nodes in a generated node list, with their measurements
    /// </summary>
    class USBasicLogic
    {
        private ArrayList m_meas_list = new ArrayList();

        /// <summary>
        /// Adds nodeCount US basic nodes to nodes, each with measurementCount generated measurements
        /// </summary>
        public void GenerateUSBasicNodes(ArrayList nodes, int nodeCount, int measurementCount)
        {
            for (int i = 0; i < nodeCount; i++)
            {
                USBasicNode node = new USBasicNode();
                node.Generate(nodes, 0, 0);
                nodes.Add(node);

                for (int j = 0; j < measurementCount; j++)
                {
                    USBasicMeasurement meas = new USBasicMeasurement();
                    meas.Generate(node);
                    m_meas_list.Add(meas);
                }
            }
        }

        /// <summary>
        /// The generated measurements (USBasicMeasurement)
        /// </summary>
        public ArrayList p_meas_list
        {
            get { return m_meas_list; }
        }
    }
}
