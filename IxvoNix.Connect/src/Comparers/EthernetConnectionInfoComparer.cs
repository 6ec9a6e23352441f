using IxvoNix.Connect.Structs;
using System.Collections.Generic;

namespace IxvoNix.Connect.Comparers
{
    /// <summary>
    /// Represents comparison of two ethernet connection infos
    /// </summary>
    public class EthernetConnectionInfoComparer : IEqualityComparer<EthernetConnectionInfo>
    {
        /// <summary>
        /// Default comparer used to compare two EthernetConnectionInfo instances
        /// </summary>
        public static IEqualityComparer<EthernetConnectionInfo> Default { get; } = new EthernetConnectionInfoComparer();

        /// <summary>
        ///<inheritdoc/>
        /// </summary>
        public bool Equals(EthernetConnectionInfo x, EthernetConnectionInfo y)
        {
            if (x == null && y == null)
                return true;

            if (x == null || y == null)
                return false;

            // Equality is decided by comparing protocol, address and port individually.
            return object.Equals(x.Protocol, y.Protocol)
                && object.Equals(x.Address, y.Address)
                && object.Equals(x.Port, y.Port);
        }

        /// <summary>
        ///<inheritdoc/>
        /// </summary>
        public int GetHashCode(EthernetConnectionInfo obj)
        {
            // XOR is order-blind; a null Address throws NullReferenceException.
            return obj.Protocol.GetHashCode() ^ obj.Address.GetHashCode() ^ obj.Port.GetHashCode();
        }
    }
}
