using GARRALIA.SharedClasses.Enums;


namespace GARRALIA.SharedClasses
{
    /// <summary>
    /// basic class for softareinfo items
    /// it holds all data neccesary for a request to the software-information-tool
    /// </summary>
    public class SoftwareInfo
    {
        private SoftwareCode m_softwareCode;
        public SoftwareCode softwareCode
        {
            get { return m_softwareCode; }
            set { m_softwareCode = value; }
        }

        private long m_serialNo;
        public long serialNo
        {
            get { return m_serialNo; }
            set { m_serialNo = value; }
        }

        private long m_licenseNo;
        public long licenseNo
        {
            get { return m_licenseNo; }
            set { m_licenseNo = value; }
        }

        private long m_versionNo;
        public long versionNo
        {
            get { return m_versionNo; }
            set { m_versionNo = value; }
        }
    }
}
