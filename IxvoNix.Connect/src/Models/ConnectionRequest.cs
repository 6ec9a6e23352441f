/*
 * A flat set of connection settings covering both Ethernet and serial links. CreateFromInfo fills
 * only the fields that the info's concrete kind has and leaves the rest at their defaults.
 */
using IxvoNix.Connect.Enums;
using IxvoNix.Connect.Structs;
using System;

namespace IxvoNix.Connect.Models
{
    public class ConnectionRequest : IConnectionRequest
    {
        public PROTOCOL_TYPE Protocol { get; set; }
        public MEDIUM_TYPE Medium { get; set; }
        /// <summary>
        /// Copied from the info for both kinds.
        /// </summary>
        public int Timeout { get; set; }
        /// <summary>
        /// Address and Port are set only for Ethernet infos.
        /// </summary>
        public string Address { get; set; }
        public int Port { get; set; }
        /// <summary>
        /// PortName through StopBits are set only for serial infos. SerialPortMedium.Compare
        /// matches a request to a medium by PortName and BaudRate alone.
        /// </summary>
        public string PortName { get; set; }
        public int BaudRate { get; set; }
        public PARITY Parity { get; set; }
        public int DataBits { get; set; }
        public STOP_BITS StopBits { get; set; }

        /// <summary>
        /// Builds a request from a serial or Ethernet info; the kind is chosen by runtime type.
        /// </summary>
        public static ConnectionRequest CreateFromInfo(ConnectionInfo info)
        {
            if (info is SerialConnectionInfo)
            {
                var serial = (info as SerialConnectionInfo);
                // Medium is copied from the info, so a serial info keeps its own value, for
                // example the virtual serial port.
                return new ConnectionRequest {
                    Medium = info.Medium,
                    Protocol = serial.Protocol,
                    Timeout = serial.Timeout,
                    PortName = serial.PortName,
                    BaudRate = serial.BaudRate,
                    DataBits = serial.DataBits,
                    Parity = serial.Parity,
                    StopBits = serial.StopBits
                };
            }
            else if (info is EthernetConnectionInfo)
            {
                var eth = (info as EthernetConnectionInfo);
                // Medium is fixed to ETHERNET here whatever info.Medium holds.
                return new ConnectionRequest
                {
                    Medium = MEDIUM_TYPE.ETHERNET,
                    Protocol = eth.Protocol,
                    Timeout = eth.Timeout,
                    Address = eth.Address,
                    Port = eth.Port
                };
            }

            // Reached for null, since a null info matches neither type test, and for any other
            // ConnectionInfo subclass.
            throw new ArgumentException();
        }
    }
}
