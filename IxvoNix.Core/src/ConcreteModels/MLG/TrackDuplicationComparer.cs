/*
 * Treats two TrackDuplication objects as equal when both Address and ParentAddress match. The hash
 * XORs those same two values, so equal objects always hash alike.
 */
using System.Collections.Generic;

namespace IxvoNix.Core.ConcreteModels.MLG
{
    public class TrackDuplicationComparer : IEqualityComparer<TrackDuplication>
    {
        public bool Equals(TrackDuplication x, TrackDuplication y)
        {
            // Check whether the compared objects reference the same data.
            if (ReferenceEquals(x, y))
            {
                return true;
            }

            if (x == null || y == null)
            {
                return false;
            }

            return x.Address == y.Address && x.ParentAddress == y.ParentAddress;
        }

        public int GetHashCode(TrackDuplication obj)
        {
            if (obj == null)
            {
                return 0;
            }

            // XOR gives swapped pairs such as (1,2) and (2,1) the same hash, and Equals still
            // tells them apart.
            return obj.Address.GetHashCode() ^ obj.ParentAddress.GetHashCode();
        }
    }
}
