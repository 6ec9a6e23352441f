/*
 * Treats two device connections as equal when their interface address, DeviceTypeID and connection
 * info match, with the info compared by ConnectionInfoComparer.Default.
 */
using System.Collections.Generic;
using IxvoNix.Connect.Comparers;
using IxvoNix.Connect.Structs;

namespace IxvoNix.Core.DataIO.Connection
{
    public class DeviceConnectionComparer : IEqualityComparer<DeviceConnection>
    {
        public static IEqualityComparer<DeviceConnection> Default { get; } = new DeviceConnectionComparer();

        public bool Equals(DeviceConnection x, DeviceConnection y)
        {
            // Check whether both objects are null.
            if (ReferenceEquals(x, null) && ReferenceEquals(y, null))
            {
                return true;
            }

            // Check whether any of the objects is null.
            if (ReferenceEquals(x, null) || ReferenceEquals(y, null))
            {
                return false;
            }

            return CompareAddressingValues(x, y) && CompareMediumsInfo(x.Info, y.Info);
        }

        
        private bool CompareMediumsInfo(ConnectionInfo x_info, ConnectionInfo y_info)
        {
            return ConnectionInfoComparer.Default.Equals(x_info, y_info);
        }

        private bool CompareAddressingValues(DeviceConnection x, DeviceConnection y)
        {
            // DeviceTypeID here is the raw value as set, not the resolved one.
            return (x.DeviceInterfaceAddress == y.DeviceInterfaceAddress) && (x.DeviceTypeID == y.DeviceTypeID);
        }

        public int GetHashCode(DeviceConnection conn)
        {
            // The hash XORs ResolvedID, the interface address, and the medium and protocol from
            // Info, with a missing Info contributing 0. Other connection settings are left out, so
            // connections that differ only in those settings hash alike.
            return conn.ResolvedID.GetHashCode() ^ conn.DeviceInterfaceAddress.GetHashCode() ^ (conn.Info?.Medium.GetHashCode() ?? 0) 
                ^ (conn.Info?.Protocol.GetHashCode() ?? 0);
        }
    }
}
