namespace Common.Library
{
    /// <summary>
    /// Clamping and range checks for the numbers that go into device fields.
    /// </summary>
    public static class MathUtils
    {
        /// <summary>
        /// Value held within min and max, both inclusive.
        /// </summary>
        public static int LimitToRange(this int value, int min, int max)
        {
            return value < min ? min : value > max ? max : value;
        }

        public static int LimitToRange(this byte value, int min, int max)
        {
            return LimitToRange((int)value, min, max);
        }

        public static double LimitToRange(this double value, double min, double max)
        {
            return value < min ? min : value > max ? max : value;
        }

        /// <summary>
        /// Rounds an odd value up to the next even one: 3 gives 4, 4 stays 4.
        /// </summary>
        public static int ToEven(int value)
        {
            return value % 2 == 0 ? value : value + 1;
        }

        /// <summary>
        /// True when value lies within min and max, both inclusive.
        /// </summary>
        public static bool TestRange(this int value, int min, int max)
        {
            return value >= min && value <= max;
        }
    }
}
