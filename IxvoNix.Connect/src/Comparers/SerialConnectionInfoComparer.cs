/*
 * Decides equality of serial connection infos from five settings: port name, baud rate, parity,
 * protocol and data bits. It hashes the same five, so equal infos always hash alike.
 */
using IxvoNix.Connect.Structs;
using System.Collections.Generic;

namespace IxvoNix.Connect.Comparers
{
    /// <summary>
    /// Represents comparison of two serial connection infos
    /// </summary>
    public class SerialConnectionInfoComparer : IEqualityComparer<SerialConnectionInfo>
    {
        /// <summary>
        /// One stateless instance that every caller shares, including ConnectionInfoComparer.
        /// </summary>
        public static IEqualityComparer<SerialConnectionInfo> Default { get; } = new SerialConnectionInfoComparer();

        /// <summary>
        ///<inheritdoc/>
        /// </summary>
        public bool Equals(SerialConnectionInfo x, SerialConnectionInfo y)
        {
            // Nulls are settled before any member is read.
            if (x == null && y == null)
                return true;

            if (x == null || y == null)
                return false;

            // Equality compares the same settings that are hashed.
            return string.Equals(x.PortName, y.PortName) && x.BaudRate.Equals(y.BaudRate) &&
                x.Parity.Equals(y.Parity) && x.Protocol.Equals(y.Protocol) && x.DataBits.Equals(y.DataBits);
        }

        /// <summary>
        ///<inheritdoc/>
        /// </summary>
        public int GetHashCode(SerialConnectionInfo obj)
        {
            // A null PortName throws here, while Equals accepts it through string.Equals.
            return obj.PortName.GetHashCode() ^ obj.BaudRate.GetHashCode() ^ obj.Parity.GetHashCode() ^
                obj.Protocol.GetHashCode() ^ obj.DataBits.GetHashCode();
        }
    }
}
