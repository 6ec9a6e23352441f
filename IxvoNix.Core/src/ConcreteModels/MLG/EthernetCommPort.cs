/*
 * Ethernet settings of a device port and their raw form. Translate() builds a 22-byte block: byte
 * 0 zero, IP at 1 to 4, gateway at 5 to 8, mask at 9 to 12. It puts the DHCP flag in bit 0 of byte
 * 13, the port big-endian at 14 and 15, and the MAC at 16 to 21. Translate(byte[]) reads the same
 * offsets up to the port but takes the MAC from bytes 23 to 28, so it needs at least 29 bytes.
 */
using System;
using System.Runtime.Serialization;
using System.Text;
using Common.Library;
using Newtonsoft.Json;

namespace IxvoNix.Core.ConcreteModels.MLG
{
    public enum IPAlloc
    {
        STATIC=1, DHCP=2
    }

    public class EthernetCommPort : CommPort, IZEGTransable
    {
        private IPAlloc ipAlloc;
        public IPAlloc IpAlloc
        {
            get { return ipAlloc; }
            set { SetProperty(ref ipAlloc, value); }
        }

        private byte[] ipaddr;
        public byte[] IPAddr
        {
            get { return ipaddr; }
            set { SetProperty(ref ipaddr, value); }
        }

        private byte[] subnetMask;
        public byte[] SubnetMask
        {
            get { return subnetMask; }
            set { SetProperty(ref subnetMask, value); }
        }

        private byte[] defaultGateway;
        public byte[] DefaultGateway
        {
            get { return defaultGateway; }
            set { SetProperty(ref defaultGateway, value); }
        }

        private byte[] mACAddr;
        public byte[] MACAddr
        {
            get { return mACAddr; }
            set { SetProperty(ref mACAddr, value); }
        }

        private short port;
        public short Port
        {
            get { return port; }
            set { SetProperty(ref port, value); }
        }

        private EnumWrapper allowedIPAllocValues;
        [JsonIgnore]
        public EnumWrapper AllowedIPAllocValues
        {
            get { return allowedIPAllocValues; }
            set { SetProperty(ref allowedIPAllocValues, value); }
        }

        [JsonConstructor]
        public EthernetCommPort()
        {
            // Translate() copies four bytes from each address array and six from the MAC, and
            // throws if an array is shorter.
            IPAddr=new byte[]{192,168,0,0};
            SubnetMask=new byte[] { 255, 255, 255, 0 };
            DefaultGateway=new byte[] { 192, 168, 12, 254 }; 
            MACAddr=new byte[6];
            port=8080;
            IpAlloc=IPAlloc.STATIC;
        }

        [OnDeserialized()]
        private void OnDeserialized(StreamingContext context)
        {
            // Set only after deserialization, because the property is not serialized.
            AllowedIPAllocValues=new EnumWrapper(typeof (IPAlloc));
        }

        public override void Translate(byte[] rawData)
        {
            IPAddr = new byte[]{rawData[1], rawData[2], rawData[3], rawData[4]};
            DefaultGateway = new byte[] { rawData[5], rawData[6], rawData[7], rawData[8] };
            SubnetMask = new byte[] { rawData[9], rawData[10], rawData[11], rawData[12] };
            IpAlloc = ((rawData[13].IsBitSet(0))?(IPAlloc.DHCP):(IPAlloc.STATIC));
            // Byte 14 is the high byte; for example, 0x1F 0x90 gives 8080. Port is a short, so
            // values above 32767 read back negative.
            Port = BitConverter.ToInt16(new byte[] { rawData[15], rawData[14]}, 0);
            MACAddr = new byte[] {rawData[23], rawData[24], rawData[25], rawData[26], rawData[27], rawData[28]};
        }

        public override byte[] Translate()
        {
            byte[] rawData = new byte[22];

            Array.Copy(IPAddr, 0, rawData, 1, 4);
            Array.Copy(DefaultGateway, 0, rawData, 5, 4);
            Array.Copy(SubnetMask, 0, rawData, 9, 4);

            byte[] portTemp = BitConverter.GetBytes(Port);
            rawData[14] = portTemp[1];
            rawData[15] = portTemp[0];
            // Bit 0 of byte 13 is set for DHCP and cleared for static.
            rawData[13].ToggleBit(0, IpAlloc==IPAlloc.DHCP);
            Array.Copy(MACAddr, 0, rawData, 16, 6);


            
            return rawData;
        }
    }
}
