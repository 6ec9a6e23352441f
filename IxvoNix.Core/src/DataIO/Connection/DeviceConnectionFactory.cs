/*
 * Builds DeviceConnection instances either from the medium and protocol options in
 * Settings.Properties or from a deserialized connection, giving each its own new connection
 * handler, or copies one through Clone. Serial and Ethernet info objects are filled field by field
 * from the same options, with the protocol type set on both.
 */
using IxvoNix.Connect.Enums;
using IxvoNix.Connect.Server;
using IxvoNix.Connect.Structs;


namespace IxvoNix.Core.DataIO.Connection
{
    public class DeviceConnectionFactory
    {
        public static DeviceConnection Create()
        {
            // gets connection information accordingly to values defined in the options.
            ConnectionInfo connectionInfo = CreateConnectionInfo();

            // create default connection handler
            IConnection connection = ConnectionFactory.Create();

            // The handler comes from ConnectionFactory, so each call gets a separate
            // DirectConnection.
            return new DeviceConnection(connectionInfo, connection);
        }

        // In order to create new connection from a deserialized one
        public static DeviceConnection Create(DeviceConnection deserializedConnection)
        {          
            // get connectionInfo from deserialized connection 
            ConnectionInfo connectionInfo = deserializedConnection.Info;

            // create default connection handler
            IConnection connection = new DirectConnection();

            // The object initializer runs after the constructor, so Info is already in place.
            // Setting DeviceTypeID here reruns its lookup, so TargetName and ResolvedID are
            // recomputed rather than copied. Status and IsDisabled are not carried over.
            return new DeviceConnection(connectionInfo, connection)
            {
                DeviceInterfaceAddress = deserializedConnection.DeviceInterfaceAddress,
                DeviceTypeID = deserializedConnection.DeviceTypeID,
                FieldID = deserializedConnection.FieldID
            };
        }

        // creates exactly the same connection
        public static DeviceConnection Clone(DeviceConnection connection)
        {
            // Unlike the Create overload above, the clone shares the source's IConnection instead
            // of getting a new one.
            return connection.Clone();
        }

        private static ConnectionInfo CreateConnectionInfo()
        {
            // Only the two serial kinds and Ethernet are allowed; any other medium in the options throws.
            switch (Settings.Properties.MediumType)
            {
                case MEDIUM_TYPE.SERIALPORT:
                    // Both serial kinds share one builder, and the info records whichever medium
                    // is passed in.
                    return CreateSerialInfo(MEDIUM_TYPE.SERIALPORT); 
                case MEDIUM_TYPE.EM_SERIALPORT:
                    return CreateSerialInfo(MEDIUM_TYPE.EM_SERIALPORT);
                case MEDIUM_TYPE.ETHERNET:
                    return CreateEthernetInfo();
                default:
                    throw new System.ArgumentException();
            }
        }

        private static SerialConnectionInfo CreateSerialInfo(MEDIUM_TYPE serialType)
        {
            // Timeout, port name, bit rate, data bits, parity and stop bits are read from the
            // options at this moment, so later changes to the options affect only connections
            // created afterwards.
            return new SerialConnectionInfo
            {
                #region  Set medium parameters.
                Medium =  serialType,
                Timeout = Settings.Properties.Timeout,
                PortName = Settings.Properties.SerialPort,
                BaudRate = Settings.Properties.BitRate,
                DataBits = Settings.Properties.DataBits,
                Parity = Settings.Properties.Parity,
                StopBits = Settings.Properties.StopBits,
                #endregion
                #region Set protocol parameters.
                Protocol = Settings.Properties.ProtocolType
                #endregion
            };
        }

        private static EthernetConnectionInfo CreateEthernetInfo()
        {
            // Address and port come from the destination options, and the medium is fixed to
            // Ethernet.
            return new EthernetConnectionInfo
            {
                #region  Set medium parameters.
                Medium = MEDIUM_TYPE.ETHERNET,
                Timeout = Settings.Properties.Timeout,
                Address = Settings.Properties.DestinationIPAddress,
                Port = Settings.Properties.DestinationPort,
                #endregion
                #region Set protocol parameters.
                Protocol = Settings.Properties.ProtocolType
                #endregion
            };
        }
    }
}
