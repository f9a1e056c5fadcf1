/*
 * Builds a HardwareUpdateRequest with a new device info holding the given PCB issue; its
 * constructor also supplies an empty SoftwareInfo.
 */
namespace GARRALIA.SharedClasses
{
    public class Factory
    {
        public static HardwareUpdateRequest getDummyHardwareUpdateRequest(int pcbIssue)
        {
            HardwareUpdateRequest req = new HardwareUpdateRequest();
            req.deviceInfo = new GARRALIADeviceInfo();
            req.deviceInfo.p_PcbIssue = pcbIssue;
            return req;
        }
    }
}
