using System.Windows.Forms;
using GARRALIA.SharedClasses.Enums;
using GARRALIA270Updater.GARRALIA270;

namespace GARRALIA270Updater.GARRALIADevice
{
    /// <summary>
    /// The device updater of a connected GARRALIA device; its online mode updates the device.
    /// </summary>
    public class GARRALIADeviceUserControl : UserControl
    {
        private DeviceFamilyType m_CurrentConnectedDeviceFamily;
        private OnlineMode m_Online;

        /// <param name="_softwareCode">The software that updates the device</param>
        /// <param name="_environment">Extranet environment of the updates</param>
        /// <param name="_appVersion">Version of the software that updates the device</param>
        public GARRALIADeviceUserControl(SoftwareCode _softwareCode, Environment _environment, int _appVersion)
        {
            m_Online = new OnlineMode();
            m_Online.Environment = _environment;
        }

        public DeviceFamilyType CurrentConnectedDeviceFamily
        {
            get { return m_CurrentConnectedDeviceFamily; }
            set { m_CurrentConnectedDeviceFamily = value; }
        }

        public OnlineMode Online
        {
            get { return m_Online; }
        }
    }
}
