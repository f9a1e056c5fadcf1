using System.Configuration;
using GARRALIA.SharedClasses.Enums;

namespace GARRALIA.SharedClasses.Helpers
{
    /// <summary>
    /// Device access settings
    /// </summary>
    public static class Utils
    {
        /// <summary>
        /// Gets the SSH user of a device family from the app setting "DeviceUser.FAMILY"
        /// </summary>
        public static string GetDeviceUser(DeviceFamilyType family)
        {
            return ConfigurationManager.AppSettings["DeviceUser." + family];
        }

        /// <summary>
        /// Gets the SSH password of a device family from the app setting "DevicePwd.FAMILY"
        /// </summary>
        public static string GetDevicePwd(DeviceFamilyType family)
        {
            return ConfigurationManager.AppSettings["DevicePwd." + family];
        }
    }
}
