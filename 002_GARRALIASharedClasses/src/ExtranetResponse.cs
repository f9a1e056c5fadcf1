using System.Collections.Generic;
using System.Linq;
using System.Xml;

namespace GARRALIA.SharedClasses
{
    /// <summary>
    /// class for a respnse from the http(s) request
    /// holds variables for different return types and the status string
    /// </summary>
    public class ExtranetResponse
    {
        //the status-enum hold the possible return-parameters for the state like OK or error

        public enum Status
        {
            OK,
            NOK
        }

        private Status m_status;
        public Status status
        {
            get { return m_status; }
            set { m_status = value; }
        }

        private string m_message;
        public string message
        {
            get { return m_message; }
            set { m_message = value; }
        }

        //the xml-documents for all xmlk-responses will be put in a list
        private List<XmlDocument> m_xmlDocs = new List<XmlDocument>();
        public List<XmlDocument> xmlDocs
        {
            get { return m_xmlDocs; }
            set { m_xmlDocs = value; }
        }

        //the custom objects that can be returned could be placed in this list
        private List<object> m_objects = new List<object>();
        public List<object> objects
        {
            get { return m_objects; }
            set { m_objects = value; }
        }

        //the files with a filename as key and the raw-fiel-data will be placed in this dictionary as well
        private Dictionary<string, byte[]> m_files = new Dictionary<string, byte[]>();
        public Dictionary<string, byte[]> files
        {
            get { return m_files; }
            set { m_files = value; }
        }

        //a list for the available actions for interaction with a ticket
        private List<string> m_actions = new List<string>();
        public List<string> actions
        {
            get { return m_actions; }
            set { m_actions = value; }
        }

        //for saving new entries, the id of the new entry is taken
        //this value will be initialized by -1
        private int m_newId = -1;
        public int newId
        {
            get { return m_newId; }
            set { m_newId = value; }
        }
    }
}
