using GARRALIA.SharedClasses.Enums;

namespace GARRALIA2xxDriverInstallation
{
    /// <summary>
    /// Detection of the USB connected GARRALIA devices of one family
    /// </summary>
    public class DeviceDetection
    {
        private DeviceFamilyType m_DeviceFamilyCheck;

        /// <summary>
        /// The device family looked for
        /// </summary>
        public DeviceFamilyType DeviceFamilyCheck
        {
            get { return m_DeviceFamilyCheck; }
            set { m_DeviceFamilyCheck = value; }
        }
    }
}
