/*
 * Extends an Ethernet port with a host IP address and a connection mode, and converts all settings
 * to and from a flat byte block. Translate(rawData) reads addresses, a DHCP flag and a big-endian
 * port number at fixed offsets. Translate() builds a new 44-byte array from the current values,
 * leaving unwritten bytes at zero.
 */
using System;
using System.ComponentModel;
using Common.Library;

namespace IxvoNix.Core.ConcreteModels.MLG
{
    public class AdvancedEthernetCommPort : EthernetCommPort, IZEGTransable
    {
        public enum PortConfigurationType
        {
            [Description("Klient TCP")]
            TCP_Client,
            [Description("Serwer TCP")]
            TCP_Server,
            [Description("Mixed TCP")]
            TCP_Mix,
            [Description("UDP")]
            UDP
        }

        private PortConfigurationType ethernetCommType;

        /// <summary>
        /// Four bytes, one per IPv4 octet; Translate() copies exactly four, so a shorter array
        /// makes Array.Copy throw.
        /// </summary>
        private byte[] hostIPAddr = new byte[4];

        public byte[] HostIPAddr
        {
            get { return hostIPAddr; }
            set { SetProperty(ref hostIPAddr, value, nameof(HostIPAddr)); }
        }

        public PortConfigurationType EthernetCommType
        {
            get
            {
                return ethernetCommType;
            }

            set
            {
                SetProperty(ref ethernetCommType, value, "EthernetCommType");
            }
        }


        public override void Translate(byte[] rawData)
        {
            IPAddr = new byte[4];
            Array.Copy(rawData, 1, IPAddr, 0, 4);

            DefaultGateway = new byte[4];
            Array.Copy(rawData, 5, DefaultGateway, 0, 4);

            SubnetMask = new byte[4];
            Array.Copy(rawData, 9, SubnetMask, 0, 4);

            // Bit 0 of byte 13 is the DHCP flag; any other bits in that byte are ignored.
            IpAlloc = BitUtils.IsBitSet(rawData[13], 0) ? IPAlloc.DHCP : IPAlloc.Static;
            // Bytes 14 and 15 hold the port with the high byte first; swapping them for
            // BitConverter on a little-endian host turns 0x01, 0xF6 into 502.
            Port = BitConverter.ToInt16(new[] { rawData[15], rawData[14] }, 0);

            MACAddr = new byte[6];
            Array.Copy(rawData, 23, MACAddr, 0, 6);

            HostIPAddr = new byte[4];
            Array.Copy(rawData, 30, HostIPAddr, 0, 4);

            // The byte is cast without a range check, so values above 3 give an enum value with no
            // named member.
            EthernetCommType = (PortConfigurationType)rawData[29];
        }

        public override byte[] Translate()
        {
            // Byte 0 and every byte not written below stay zero.
            byte[] rawData = new byte[44];

            Array.Copy(this.IPAddr, 0, rawData, 1, 4);
            Array.Copy(this.DefaultGateway, 0, rawData, 5, 4);
            Array.Copy(this.SubnetMask, 0, rawData, 9, 4);

            var portNumBytes = BitConverter.GetBytes(this.Port);
            rawData[14] = portNumBytes[1];
            rawData[15] = portNumBytes[0];

            BitUtils.ToggleBit(ref rawData[13], 0, this.IpAlloc == IPAlloc.DHCP);

            Array.Copy(this.MACAddr, 0, rawData, 16, 6);

            rawData[22] = (byte)this.EthernetCommType;

            Array.Copy(this.HostIPAddr, 0, rawData, 23, 4);

            return rawData;
        }
    }
}
