/*
 * Models the IP settings of an Ethernet port: allocation mode, address, mask, gateway, MAC and
 * TCP/UDP port number. Each value is raised through SetProperty for change notification.
 * Translate() writes them into a 22-byte block. Translate(byte[]) reads them from an input in
 * which the MAC sits at 23–28, the shape produced when a 22-byte block is followed by a second
 * block that carries the MAC at its offsets 1–6.
 */
using System;
using System.Text;
using IxvoNix.Core.ConnectionPorts.Enums;
using Newtonsoft.Json;
using Common.Library.Attributes;
using Common.Library;

namespace IxvoNix.Core.ConnectionPorts.Standard
{
    public class EthernetCommPort : CommPort, IZEGTransable
    {
        private IP_ALLOC ipAlloc;

        [Parameter(IP_ALLOC.STATIC, IP_ALLOC.DHCP)]
        public IP_ALLOC IpAlloc
        {
            get { return ipAlloc; }
            set { SetProperty(ref ipAlloc, value, "IpAlloc"); }
        }

        private byte[] ipaddr;

        /// <summary>
        /// The attribute bounds each octet between 0 and 255. The property itself does not check
        /// the array length.
        /// </summary>
        [Parameter(new byte[] { 0, 0, 0, 0 },new byte[] { 255, 255, 255, 255 })]
        public byte[] IPAddr
        {
            get { return ipaddr; }
            set { SetProperty(ref ipaddr, value, "IPAddr"); }
        }

        private byte[] subnetMask;

        [Parameter(new byte[] { 0, 0, 0, 0 }, new byte[] { 255, 255, 255, 255 })]
        public byte[] SubnetMask
        {
            get { return subnetMask; }
            set { SetProperty(ref subnetMask, value, "SubnetMask"); }
        }

        private byte[] defaultGateway;

        [Parameter(new byte[] { 0, 0, 0, 0 }, new byte[] { 255, 255, 255, 255 })]
        public byte[] DefaultGateway
        {
            get { return defaultGateway; }
            set { SetProperty(ref defaultGateway, value, "DefaultGateway"); }
        }

        private byte[] mACAddr;

        [Parameter(new byte[] { 0, 0, 0, 0, 0, 0 }, new byte[] { 255, 255, 255, 255, 255, 255 })]
        public byte[] MACAddr
        {
            get { return mACAddr; }
            set { SetProperty(ref mACAddr, value, "MACAddr"); }
        }

        private ushort port;

        [Parameter(0, ushort.MaxValue)]
        public ushort Port
        {
            get { return port; }
            set { SetProperty(ref port, value, "Port"); }
        }

        [JsonConstructor]
        public EthernetCommPort() : base()
        {
            // Defaults: static allocation, port 8080, an all-zero MAC and a /24 mask.
            IPAddr = new byte[] { 192, 168, 0, 0 };
            SubnetMask = new byte[] { 255, 255, 255, 0 };
            DefaultGateway = new byte[] { 192, 168, 12, 254 };
            MACAddr = new byte[6];
            // This assigns the field directly, so the constructor raises no change notification
            // for Port.
            port = 8080;
            IpAlloc = IP_ALLOC.STATIC;
        }

        /// <summary>
        /// Needs at least 29 bytes; byte 0 is not read. Byte 13 bit 0 set means DHCP, and clear
        /// means static.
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
                // The high byte is at 14 and the low byte at 15. This mirrors the writer in
                // Translate() on the same machine, because both rely on BitConverter's native byte
                // order.
                Port = BitConverter.ToUInt16(new byte[] { rawData[15], rawData[14] }, 0);
                // With a 22-byte first block, index 23 is byte 1 of the block that follows, which
                // is where the writer's MAC ends up.
                MACAddr = new byte[] { rawData[23], rawData[24], rawData[25], rawData[26], rawData[27], rawData[28] };    
        }

        public override byte[] Translate()
        {
            // Layout: [1–4] IP, [5–8] gateway, [9–12] mask, [13] flags, [14–15] port, [16–21] MAC;
            // byte 0 stays zero.
            byte[] result = new byte[22];
            
            // Array.Copy throws if any address array is null or shorter than the count copied.
            Array.Copy(IPAddr, 0, result, 1, 4);
            Array.Copy(DefaultGateway, 0, result, 5, 4);
            Array.Copy(SubnetMask, 0, result, 9, 4);
            byte[] temp = BitConverter.GetBytes(Port);
            result[14] = temp[1];
            result[15] = temp[0];
            // Bit 0 of byte 13 carries the DHCP choice that the reader tests.
            result[13].ToggleBit(0, IpAlloc == IP_ALLOC.DHCP);
            Array.Copy(MACAddr, 0, result, 16, 6);
            return result;
        }
    }
}
