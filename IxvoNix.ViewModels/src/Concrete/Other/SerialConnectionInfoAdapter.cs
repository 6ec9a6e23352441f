/*
 * Holds serial settings as enum values for editing and converts them into a SerialConnectionInfo
 * struct.
 */
using IxvoNix.Connect.Enums;
using IxvoNix.Connect.Structs;
using System;

namespace IxvoNix.ViewModels.Concrete.Other
{
    public class SerialConnectionInfoAdapter : ConnectionInfo
    {
        public String PortName { get; set; }
        public BITRATE BaudRate { get; set; }
        public PARITY Parity { get; set; }
        public DATA_BITS DataBits { get; set; }
        public STOP_BITS StopBits { get; set; }

        public override string ToString()
        {
            // Shows the port name and the baud rate enum's name, for example a port name followed
            // by "B115200".
            return $"{PortName}, {BaudRate}";
        }

        /// <summary>
        /// BaudRate and DataBits are cast to int, so the struct gets each enum's underlying number.
        /// Parity and StopBits pass through as enums, and Medium and Protocol are copied from the
        /// base ConnectionInfo.
        /// </summary>
        public SerialConnectionInfo GetSerialConnectionInfo()
        {
            return new SerialConnectionInfo()
            {
                Medium = Medium,
                Protocol = Protocol,
                BaudRate = (int)BaudRate,
                PortName = PortName,
                DataBits = (int)DataBits,
                Parity = Parity,
                StopBits = StopBits
            };
        }
    }
}
