/*
 * Holds an int min and max pair; nothing checks that min <= max.
 */
using System;

namespace GARRALIA.SharedClasses
{
    public class Range
    {
        public int min;
        public int max;

        public Range(int _min, int _max)
        {
            min = _min;
            max = _max;
        }
    }
}
