/*
 * Holds compile-time float constants: two tolerance pairs plus a lower and upper bound, all copied
 * into callers when they compile.
 */
namespace GARRALIA.SharedClasses
{
    public static class CalibrationTresholds 
    {
        public const float TOLERANCE = 0.5f;
        public const float TOLERANCE_10DB = 1.5f;
        public const float  TOLERANCE_AUDIO=1f;
        public const float TOLERANCE_AUDIO_10DB = 1.5f;
        public const float VGND_MIN = 30f;
        public const float VGND_MAX = 55f;
    }
}
