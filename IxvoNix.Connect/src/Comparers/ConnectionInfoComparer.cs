/*
 * Compares connection infos of either kind. Equals first rejects pairs whose medium-and-protocol
 * hash differs, then hands serial pairs and Ethernet pairs to the matching typed comparer; mixed
 * or other kinds are unequal.
 */
using IxvoNix.Connect.Enums;
using IxvoNix.Connect.Structs;
using System.Collections.Generic;

namespace IxvoNix.Connect.Comparers
{
    /// <summary>
    /// Represents comparison of two connection infos
    /// </summary>
    public class ConnectionInfoComparer : IEqualityComparer<ConnectionInfo>
    {
        /// <summary>
        /// One shared instance is enough because the comparer keeps no state.
        /// </summary>
        public static IEqualityComparer<ConnectionInfo> Default { get; } = new ConnectionInfoComparer();

        /// <summary>
        ///<inheritdoc/>
        /// </summary>
        public bool Equals(ConnectionInfo x, ConnectionInfo y)
        {
            // Both nulls are equal, and one null is unequal, before GetHashCode touches any
            // member.
            if (x == null && y == null)
                return true;

            if (x == null || y == null)
                return false;

            // The hash XORs enum values, so it can collide: medium 0 with protocol 3 gives 3, and
            // so does medium 1 with protocol 2. Because of this it only filters pairs, and the
            // type checks below decide equality.
            var eq = GetHashCode(x) == GetHashCode(y);
            if (eq == false)
                return false;

            if (x is SerialConnectionInfo sX && y is SerialConnectionInfo sY)
                return SerialConnectionInfoComparer.Default.Equals(sX, sY);
            else if (x is EthernetConnectionInfo eX && y is EthernetConnectionInfo eY)
                return EthernetConnectionInfoComparer.Default.Equals(eX, eY);

            return false;
        }

        /// <summary>
        ///<inheritdoc/>
        /// </summary>
        public int GetHashCode(ConnectionInfo obj)
        {
            // Throws on null obj, since Medium is read directly.
            return obj.Medium.GetHashCode() ^ obj.Protocol.GetHashCode();
        }
    }
}
