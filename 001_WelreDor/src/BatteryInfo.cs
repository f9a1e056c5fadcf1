/*
 * Groups one battery's identifying numbers and float readings into a single value type with public
 * fields.
 */
namespace WelreDor
{
    /// <summary>
    /// As a struct, assigning or passing it copies every field, so edits to a copy stay local.
    /// </summary>
    public struct BatteryInfo
    {
        public int serial;
        public int eq_num;
        public int capacity;
        public int status;
        public int level;
        public float power;
        public float voltage;
        public float current;
        public float temperature;
    }
}
