/*
 * Holds one node of the stored tree, with nullable id, parent id, name, key and order, plus a list
 * of measurement nodes, and renders it as XML or debug text. Its ToXML nests each child's ToXML,
 * which dispatches to the SQLiteMeasNode override.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SingletonLogger.Logger.Persistency.Model;

namespace Persistency.Model
{
    class SQLiteTreeNode : DatabaseItem
    {
        public enum TreeNodeTypes { Database, TreeNode, Measurement, None };

        private int? m_id = null;
        private string m_name = null;
        private int? m_parentId = null;
        private int? m_key = null;
        private int? m_order = null;
        /// <summary>
        /// Starts empty, so the Count check and loop in ToXML work without setup.
        /// </summary>
        private List<SQLiteMeasNode> m_measNodes = new List<SQLiteMeasNode>();

        public static string className
        {
            get { return "SQLiteTreeNode"; }
        }

        public int? p_id
        {
            get { return m_id; }
            set { m_id = value; }
        }

        public string p_name
        {
            get { return m_name; }
            set { m_name = value; }
        }

        public int? p_parentId
        {
            get { return m_parentId; }
            set { m_parentId = value; }
        }

        public int? p_key
        {
            get { return m_key; }
            set { m_key = value; }
        }

        public int? p_order
        {
            get { return m_order; }
            set { m_order = value; }
        }

        public List<SQLiteMeasNode> p_measNodes
        {
            get { return m_measNodes; }
            set { m_measNodes = value; }
        }

        public virtual string ToXML()
        {
            string str = string.Format("<TreeNode>");
            str += string.Format("<id>{0}</id>", m_id);
            str += string.Format("<name>{0}</name>", System.Security.SecurityElement.Escape(m_name));

            // A node with no measurement nodes writes no MeasurementNodes wrapper, only
            // <TreeNode><id>3</id><name>x</name></TreeNode> followed by CRLF.
            if (m_measNodes.Count() > 0)
            {
                str += string.Format("\r\n<MeasurementNodes>\r\n");
                foreach (var meas in m_measNodes)
                {
                    str += meas.ToXML();
                }
                str += string.Format("</MeasurementNodes>\r\n");
            }
            str += string.Format("</TreeNode>\r\n");

            return str;
        }

        public override string ToString()
        {
            // Null fields print as empty text, so an unset key and order give "key , order ".
            return string.Format("SQLiteTreeNode: id {0}, parentID {1}, name {2}, key {3}, order {4}", m_id, m_parentId,
                m_name, m_key, m_order);
        }
    }
}
