using GARRALIA.SharedClasses.Enums;

namespace GARRALIA.SharedClasses
{
    /// <summary>
    /// base class for all update requests to the extranet:
    /// it holds the environment and the software that asks for the update
    /// </summary>
    public class UpdateRequest
    {
        /// <summary>
        /// ctor
        /// </summary>
        public UpdateRequest()
        {
            this.m_requestingSoftwareInfo = new SoftwareInfo();
        }

        private Environment m_environment;
        public Environment environment
        {
            get { return m_environment; }
            set { m_environment = value; }
        }

        private SoftwareInfo m_requestingSoftwareInfo;
        public SoftwareInfo requestingSoftwareInfo
        {
            get { return m_requestingSoftwareInfo; }
            set { m_requestingSoftwareInfo = value; }
        }
    }
}
