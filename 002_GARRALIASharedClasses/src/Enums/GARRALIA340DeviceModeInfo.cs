namespace GARRALIA.SharedClasses.Enums
{
    /// <summary> Class to hold the information of a GARRALIA340 device configuration. </summary>
    public class GARRALIA340DeviceModeInfo
    {
        /// <summary> Size of the GARRALIA340 device mode structure in bytes. </summary>
        public const int GARRALIA340_DEVICE_MODE_SIZE = 16;
    }
}
