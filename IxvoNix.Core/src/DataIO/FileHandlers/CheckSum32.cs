/*
 * Computes a CRC-32 over a sequence of byte arrays joined end to end, and checks a stored value
 * against it; a null sequence yields 0 and never passes Check.
 */
using Common.Library.Calculations.Crc32;
using System.Collections.Generic;
using System.Linq;

namespace IxvoNix.Core.DataIO.FileHandlers
{
    class CheckSum32
    {
        public static uint Compute(IEnumerable<byte[]> basis)
        {
            if (basis == null) return 0;
            // Arrays are joined in enumeration order, so [1,2],[3] gives the same checksum as
            // [1],[2,3].
            byte[] data = basis.SelectMany(x => x).ToArray();
            return Crc32.Compute(data);
        }

        public static bool Check(IEnumerable<byte[]> basis, uint checksum)
        { 
            if (basis == null) return false;
            return Compute(basis) == checksum;
        }
    }
}
