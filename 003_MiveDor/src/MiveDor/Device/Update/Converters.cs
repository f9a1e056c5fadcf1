using MiveDor.Base;

namespace MiveDor.Device.Update
{
    /// <summary>
    /// Converters of device values (beside GARRALIA.SharedClasses.Enums.Converters).
    /// </summary>
    public static class Converters
    {
        /// <summary>
        /// The make of a GARRALIA270 from its PCB issue: MK2 boards are issue 9 and up
        /// (as UpdateImage and Factory.getDummyHardwareUpdateRequest count them), 0 is unknown.
        /// </summary>
        public static MAKE GetMake(int pcbIssue)
        {
            if (pcbIssue <= 0)
            {
                return MAKE.UNKNOWN;
            }
            return pcbIssue >= 9 ? MAKE.MK2 : MAKE.MK1;
        }
    }
}
