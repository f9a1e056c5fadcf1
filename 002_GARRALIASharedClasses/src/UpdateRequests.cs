using GARRALIA.SharedClasses;
using GARRALIA.SharedClasses.Enums;

namespace GARRALIA.SharedClasses
{
    /// <summary>
    /// this class holds all paramerters for a request for a hardware update
    /// </summary>
    public class HardwareUpdateRequest : UpdateRequest
    {
        /// <summary>
        /// ctor
        /// </summary>
        public HardwareUpdateRequest()
        {
            this.m_updatingSoftwareInfo = new SoftwareInfo();
        }
        
        /// <summary>
        /// holds all information about the device that the errorticket has been stored on
        /// it will give information about the device to search for
        /// </summary>
        private GARRALIADeviceInfo m_deviceInfo;
        public GARRALIADeviceInfo deviceInfo
        {
            get { return m_deviceInfo; }
            set { m_deviceInfo = value; }
        }

        private SoftwareInfo m_updatingSoftwareInfo;
        public SoftwareInfo updatingSoftwareInfo
        {
            get { return m_updatingSoftwareInfo; }
            set { m_updatingSoftwareInfo = value; }
        }

        public SoftwareCode softwareCode
        {
            get { return m_deviceInfo.p_SoftwareCode; }
        }
    }

    /// <summary>
    /// this class holds all paramerters for a request for a software update
    /// </summary>
    public class SoftwareUpdateRequest : UpdateRequest
    {
        public SoftwareCode softwareCode
        {
            get
            {
                return requestingSoftwareInfo.softwareCode;
            }
        }
    }
}
