/*
 * Returns the index of the element of an ascending array nearest to value by binary search. Values
 * beyond either end map to the first or last index.
 */
namespace IxvoNix.Belroto.Utils
{
    public static class ArrayUtils
    {
        public static int FindNearest(double value, double[] a)
        {
            if (value < a[0])
                return 0;
            else if (value > a[a.Length - 1])
                return a.Length - 1;

            int lo = 0;
            int hi = a.Length - 1;

            // For {0, 10, 20} and 14 the loop ends at lo = 2, hi = 1; 20 - 14 = 6 is not under 14
            // - 10 = 4, so 1 is returned, and ties pick hi.
            while (lo <= hi)
            {
                int mid = (hi + lo) / 2;

                if (value < a[mid])
                    hi = mid - 1;
                else if (value > a[mid])
                    lo = mid + 1;
                else
                    return mid;
            }

            // lo == hi + 1
            return (a[lo] - value) < (value - a[hi]) ? lo : hi;
        }
    }
}
