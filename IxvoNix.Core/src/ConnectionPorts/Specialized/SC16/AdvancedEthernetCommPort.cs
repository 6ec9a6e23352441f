/*
 * Adds a host IP address and a port configuration type to the Ethernet port, and converts all of
 * its settings to and from a flat byte block. Translate(byte[]) copies fixed offsets into the
 * inherited address, gateway, mask, allocation, port and MAC properties and then into the two
 * extra ones. Translate() fills a zeroed 44-byte array from the same properties.
 */
using IxvoNix.Core.ConnectionPorts.Enums;
using IxvoNix.Core.ConnectionPorts.Standard;
using System;
using System.Text;
using Common.Library;

namespace IxvoNix.Core.ConnectionPorts.Specialized.SC16
{
    public sealed class AdvancedEthernetCommPort : EthernetCommPort, IZEGTransable
    {
        private byte[] hostIPAddr = new byte[4];
        public byte[] HostIPAddr
        {
            get { return hostIPAddr; }
            set { SetProperty(ref hostIPAddr, value, "HostIPAddr"); }
        }

        private PORT_CONFIG_TYPE ethernetCommType;

        public PORT_CONFIG_TYPE EthernetCommType
        {
            get { return ethernetCommType; }
            set { SetProperty(ref ethernetCommType, value, "EthernetCommType"); }
        }

        /// <summary>
        /// Needs at least 34 bytes because index 33 is read; byte 0 is skipped. On a shorter array
        /// the IndexOutOfRangeException comes after earlier properties have already been replaced.
        /// </summary>
        public override void Translate(byte[] rawData)
        {
            IPAddr = new byte[] {
                    rawData[1],
                    rawData[2],
                    rawData[3],
                    rawData[4] };

            DefaultGateway = new byte[] {
                    rawData[5],
                    rawData[6],
                    rawData[7],
                    rawData[8] };

            SubnetMask = new byte[] {
                    rawData[9],
                    rawData[10],
                    rawData[11],
                    rawData[12] };

            IpAlloc = rawData[13].IsBitSet(0) ? IP_ALLOC.DHCP : IP_ALLOC.STATIC;
            // The port is stored high byte first: raw[14]=0x1F and raw[15]=0x90 give 0x1F90, which
            // is 8080 on a little-endian machine.
            Port = BitConverter.ToUInt16(new byte[] { rawData[15], rawData[14] }, 0);
            MACAddr = new byte[] { rawData[23], rawData[24], rawData[25], rawData[26], rawData[27], rawData[28] };
            HostIPAddr = new byte[] { rawData[30], rawData[31], rawData[32], rawData[33] };
            // The raw byte is cast to the enum without checking, so an unnamed value is kept as a
            // bare number.
            EthernetCommType = (PORT_CONFIG_TYPE)rawData[29];
        }

        public override byte[] Translate()
        {
            // Any byte that is not written, including byte 0 and every byte after index 26, stays
            // zero.
            byte[] result = new byte[44];
            Array.Copy(IPAddr, 0, result, 1, 4);
            Array.Copy(DefaultGateway, 0, result, 5, 4);
            Array.Copy(SubnetMask, 0, result, 9, 4);
            byte[] temp = BitConverter.GetBytes(Port);
            result[14] = temp[1];
            result[15] = temp[0];
            result[13].ToggleBit(0, IpAlloc == IP_ALLOC.DHCP);
            Array.Copy(MACAddr, 0, result, 16, 6);
            result[22] = (byte)EthernetCommType;
            Array.Copy(HostIPAddr, 0, result, 23, 4);
            return result;
        }
    }
}
