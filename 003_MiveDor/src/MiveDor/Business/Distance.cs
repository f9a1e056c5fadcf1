/*
 * Converts metric distances for display under one unit system, shared process-wide through
 * p_unitSystem, and names the matching speed unit.
 */
namespace MiveDor.Business
{
    public static class Distance
    {
        private static UnitSystem m_unitSystem;

        public static float? Value(float? _distanceMetric)
        {
            return Value(_distanceMetric, 1f);
        }

        public static float? Value(float? _distanceMetric, float _scale)
        {
            switch (m_unitSystem)
            {
                case UnitSystem.Metric:
                    return _distanceMetric;

                case UnitSystem.Imperial:
                    // Divides by 0.0254 meters per inch over the scale, so 1 at scale 1 gives
                    // about 39.37; a null input stays null.
                    return _distanceMetric / (0.0254f / _scale);
            }
            // Any unit system other than the two handled returns 0.
            return 0f;
        }

        public static string AccelerometrySpeedUnit()
        {
            switch (m_unitSystem)
            {
                case UnitSystem.Metric:
                    return "mm/s";

                case UnitSystem.Imperial:
                    return "ips";
            }
            return "?";
        }

        public static UnitSystem p_unitSystem
        {
            get
            {
                return m_unitSystem;
            }
            set
            {
                m_unitSystem = value;
            }
        }
    }
}
