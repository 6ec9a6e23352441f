/*
 * Holds the Ethernet settings of a CZAZNT port and converts them to and from a fixed binary block.
 * Translate(byte[]) unpacks a block and Translate() builds a 176-byte one at the same offsets, so
 * the two must change together. Four-byte addresses are stored as two 16-bit words in swapped
 * order, and the MAC as three words in reverse order. Protocols and NTPs map to flag bits and port
 * offsets purely by list index, so the constructor's order gives each entry its meaning.
 */
using Common.Library;
using System.Collections;
using System.Collections.Generic;
using Newtonsoft.Json;
using Common.Library.Attributes;
using System;

namespace IxvoNix.Core.ConnectionPorts.Specialized.CZAZNT
{
    public sealed class CZAZNTEthernetCommPort : Standard.CommPort
    {
        private byte[] ipaddr;
        [Parameter(
            new byte[] { 0, 0, 0, 0 },
            new byte[] { 255, 255, 255, 255 })]
        public byte[] IPAddr
        {
            get { return ipaddr; }
            set { SetProperty(ref ipaddr, value); }
        }

        private byte[] subnetMask;
        [Parameter(
            new byte[] { 0, 0, 0, 0 },
            new byte[] { 255, 255, 255, 255 })]
        public byte[] SubnetMask
        {
            get { return subnetMask; }
            set { SetProperty(ref subnetMask, value); }
        }

        private byte[] defaultGateway;
        [Parameter(
            new byte[] { 0, 0, 0, 0 },
            new byte[] { 255, 255, 255, 255 })]
        public byte[] DefaultGateway
        {
            get { return defaultGateway; }
            set { SetProperty(ref defaultGateway, value); }
        }

        private byte[] mACAddr;
        [Parameter(
            new byte[] { 0, 0, 0, 0, 0, 0 },
            new byte[] { 255, 255, 255, 255, 255, 255 })]
        public byte[] MACAddr
        {
            get { return mACAddr; }
            set { SetProperty(ref mACAddr, value); }
        }

        private bool allowICMP;
        public bool AllowICMP
        {
            get { return allowICMP; }
            set { SetProperty(ref allowICMP, value); }
        }

        private bool useDHCP;
        public bool UseDHCP
        {
            get { return useDHCP; }
            set { SetProperty(ref useDHCP, value); }
        }

        private bool enableSNTP;
        public bool EnableSNTP
        {
            get { return enableSNTP; }
            set { SetProperty(ref enableSNTP, value); }
        }

        private ushort sntpPort;
        public ushort SNTPPort
        {
            get { return sntpPort; }
            set { SetProperty(ref sntpPort, value); }
        }

        private bool enableVLAN;
        public bool EnableVLAN
        {
            get { return enableVLAN; }
            set { SetProperty(ref enableVLAN, value); }
        }

        private ushort vlanIdentificator;
        public ushort VLANIdentificator
        {
            get { return vlanIdentificator; }
            set { SetProperty(ref vlanIdentificator, value); }
        }

        private List<CZAZNT_Protocol> protocols;
        public List<CZAZNT_Protocol> Protocols
        {
            get { return protocols; }
            set { SetProperty(ref protocols, value); }
        }

        private List<CZAZNT_NTP> ntps;
        public List<CZAZNT_NTP> NTPs
        {
            get { return ntps; }
            set { SetProperty(ref ntps, value); }
        }

        private byte[] mqttBroker;
        [Parameter(
            new byte[] { 0, 0, 0, 0 },
            new byte[] { 255, 255, 255, 255 })]
        public byte[] MQTTBroker
        {
            get { return mqttBroker; }
            set { SetProperty(ref mqttBroker, value); }
        }

        private string broadcastName;
        public string BroadcastName
        {
            get { return broadcastName; }
            set { SetProperty(ref broadcastName, value); }
        }

        /// <summary>
        /// Defaults for a new port, also run by Json.NET before it applies stored values. There
        /// must be four NTP entries and nine protocols, in this order, because Translate indexes
        /// them directly. For example, protocol 0 owns flag bit 8 and port offset 82, and protocol
        /// 8 owns bit 20 and offset 98.
        /// </summary>
        [JsonConstructor]
        public CZAZNTEthernetCommPort()
        {
            IPAddr = new byte[] { 192, 168, 0, 0 };
            SubnetMask = new byte[] { 255, 255, 255, 0 };
            DefaultGateway = new byte[] { 192, 168, 12, 254 };
            MACAddr = new byte[6];
            MQTTBroker = new byte[] { 192, 168, 0, 0 };
            BroadcastName = string.Empty;

            NTPs = new List<CZAZNT_NTP>()
            {
                new CZAZNT_NTP(),
                new CZAZNT_NTP(),
                new CZAZNT_NTP(),
                new CZAZNT_NTP()
            };

            Protocols = new List<CZAZNT_Protocol>()
            {
                new CZAZNT_Protocol("Modbus TCP"),
                new CZAZNT_Protocol("IEC-870-5-103"),
                new CZAZNT_Protocol("IEC-870-5-104"),
                new CZAZNT_Protocol("DNP3"),
                new CZAZNT_Protocol("ProfiNET"),
                new CZAZNT_Protocol("Http"),
                new CZAZNT_Protocol("TFTP"),
                new CZAZNT_Protocol("Telnet"),
                new CZAZNT_Protocol("MQTT")
            };
        }

        /// <summary>
        /// Fixed fields reach offset 145, so raw must hold at least 146 bytes or indexing throws.
        /// Bytes 6, 12 to 15, 48 to 79 and 100 to 141 are not read.
        /// </summary>
        public override void Translate(byte[] raw)
        {
            // Three 16-bit words in reverse order, each keeping its own byte order: raw[4..5]
            // gives MAC[0..1] and raw[0..1] gives MAC[4..5].
            MACAddr = new byte[]
            {
                raw[4],
                raw[5],
                raw[2],
                raw[3],
                raw[0],
                raw[1]
            };

            DevicePhysicalAddress = raw[7];

            IPAddr = new byte[]
            {
                raw[18],
                raw[19],
                raw[16],
                raw[17]
            };

            SubnetMask = new byte[]
            {
                raw[22],
                raw[23],
                raw[20],
                raw[21]
            };

            DefaultGateway = new byte[]
            {
                raw[26],
                raw[27],
                raw[24],
                raw[25]
            };

            // The flag dword at 8 to 11 has its bytes swapped within each word. Feeding raw[9]
            // first makes BitArray index 0 the lowest bit of raw[9], index 8 the lowest bit of
            // raw[8], and index 16 the lowest bit of raw[11].
            BitArray ethCfg = new BitArray(new byte[]
            {
                raw[9],
                raw[8],
                raw[11],
                raw[10]
            });

            AllowICMP = ethCfg[0];
            UseDHCP = ethCfg[1];
            EnableSNTP = ethCfg[2];
            NTPs[0].Enabled = ethCfg[3];
            NTPs[1].Enabled = ethCfg[4];
            NTPs[2].Enabled = ethCfg[5];
            NTPs[3].Enabled = ethCfg[6];
            EnableVLAN = ethCfg[7];

            // Bits 12 to 15 are skipped. Protocols 0 to 3 therefore sit in bits 0 to 3 of raw[8],
            // and protocols 4 to 8 in bits 0 to 4 of raw[11].
            Protocols[0].Enabled = ethCfg[8];
            Protocols[1].Enabled = ethCfg[9];
            Protocols[2].Enabled = ethCfg[10];
            Protocols[3].Enabled = ethCfg[11];
            Protocols[4].Enabled = ethCfg[16];
            Protocols[5].Enabled = ethCfg[17];
            Protocols[6].Enabled = ethCfg[18];
            Protocols[7].Enabled = ethCfg[19];
            Protocols[8].Enabled = ethCfg[20];

            // NTP entry i takes the four bytes at 28 + 4i.
            NTPs[0].Address = new byte[]
            {
                raw[30],
                raw[31],
                raw[28],
                raw[29]
            };

            NTPs[1].Address = new byte[]
            {
                raw[34],
                raw[35],
                raw[32],
                raw[33],
            };

            NTPs[2].Address = new byte[]
            {
                raw[38],
                raw[39],
                raw[36],
                raw[37]
            };

            NTPs[3].Address = new byte[]
            {
                raw[42],
                raw[43],
                raw[40],
                raw[41]
            };

            MQTTBroker = new byte[]
            {
                raw[46],
                raw[47],
                raw[44],
                raw[45]
            };

            // Read as 16-bit little-endian values: the SNTP port at 80 and protocol i's port at 82
            // + 2i.
            SNTPPort = Translator.ToUInt16(raw, 80, Endianness.Little);
            
            Protocols[0].Port = Translator.ToUInt16(raw, 82, Endianness.Little);
            Protocols[1].Port = Translator.ToUInt16(raw, 84, Endianness.Little);
            Protocols[2].Port = Translator.ToUInt16(raw, 86, Endianness.Little);
            Protocols[3].Port = Translator.ToUInt16(raw, 88, Endianness.Little);
            Protocols[4].Port = Translator.ToUInt16(raw, 90, Endianness.Little);
            Protocols[5].Port = Translator.ToUInt16(raw, 92, Endianness.Little);
            Protocols[6].Port = Translator.ToUInt16(raw, 94, Endianness.Little);
            Protocols[7].Port = Translator.ToUInt16(raw, 96, Endianness.Little);
            Protocols[8].Port = Translator.ToUInt16(raw, 98, Endianness.Little);



            VLANIdentificator = Translator.ToUInt16(raw, 142, Endianness.Little);

            // The word at 144 counts UTF-16 characters, so it is doubled to get bytes. A count of
            // 5 means 10 bytes at offsets 146 to 155.
            int brLength = (Translator.ToUInt16(raw, 144, Endianness.Little) * 2);

            // If the name does not fit inside raw, BroadcastName keeps its previous value, which
            // is empty for a new port.
            if ((brLength + 146) <= raw.Length)
            {
                BroadcastName = System.Text.Encoding.BigEndianUnicode.GetString(raw, 146, brLength);
            }
        }

        /// <summary>
        /// Builds a block with the layout Translate(byte[]) reads. MACAddr needs six bytes, every
        /// address array four, and Protocols nine entries, or indexing throws. More than four NTPs
        /// would overwrite the VLAN flag bit and the MQTT slot. Bytes that are never assigned stay
        /// zero.
        /// </summary>
        public override byte[] Translate()
        {
            // 176 bytes leave 30 after offset 146, so BroadcastName can have at most 15
            // characters; a longer one makes Array.Copy throw.
            byte[] raw = new byte[176];

            // Bits are collected here but packed into raw only after the NTP loop has set bits 3
            // to 6.
            var ethCfg = new BitArray(32);

            ethCfg[0] = AllowICMP;
            ethCfg[1] = UseDHCP;
            ethCfg[2] = EnableSNTP;
            ethCfg[7] = EnableVLAN;
            ethCfg[8] = Protocols[0].Enabled;
            ethCfg[9] = Protocols[1].Enabled;
            ethCfg[10] = Protocols[2].Enabled;
            ethCfg[11] = Protocols[3].Enabled;
            ethCfg[16] = Protocols[4].Enabled;
            ethCfg[17] = Protocols[5].Enabled;
            ethCfg[18] = Protocols[6].Enabled;
            ethCfg[19] = Protocols[7].Enabled;
            ethCfg[20] = Protocols[8].Enabled;

            raw[4] = MACAddr[0];
            raw[5] = MACAddr[1];
            raw[2] = MACAddr[2];
            raw[3] = MACAddr[3];
            raw[0] = MACAddr[4];
            raw[1] = MACAddr[5];
            raw[7] = DevicePhysicalAddress;

            raw[18] = IPAddr[0];
            raw[19] = IPAddr[1];
            raw[16] = IPAddr[2];
            raw[17] = IPAddr[3];

            raw[22] = SubnetMask[0];
            raw[23] = SubnetMask[1];
            raw[20] = SubnetMask[2];
            raw[21] = SubnetMask[3];

            raw[26] = DefaultGateway[0];
            raw[27] = DefaultGateway[1];
            raw[24] = DefaultGateway[2];
            raw[25] = DefaultGateway[3];

            // Entry i sets flag bit 3 + i and writes its address to offset 28 + 4i, swapping the
            // words back.
            for (int i = 0; i < NTPs.Count; i++)
            {
                ethCfg[3 + i] = NTPs[i].Enabled;
                raw[30 + (4 * i)] = NTPs[i].Address[0];
                raw[31 + (4 * i)] = NTPs[i].Address[1];
                raw[28 + (4 * i)] = NTPs[i].Address[2];
                raw[29 + (4 * i)] = NTPs[i].Address[3];
            }

            raw[46] = MQTTBroker[0];
            raw[47] = MQTTBroker[1];
            raw[44] = MQTTBroker[2];
            raw[45] = MQTTBroker[3];

            Translator.InsertUInt16(SNTPPort, raw, 80, Endianness.Little);

            Translator.InsertUInt16(Protocols[0].Port, raw, 82, Endianness.Little);
            Translator.InsertUInt16(Protocols[1].Port, raw, 84, Endianness.Little);
            Translator.InsertUInt16(Protocols[2].Port, raw, 86, Endianness.Little);
            Translator.InsertUInt16(Protocols[3].Port, raw, 88, Endianness.Little);
            Translator.InsertUInt16(Protocols[4].Port, raw, 90, Endianness.Little);
            Translator.InsertUInt16(Protocols[5].Port, raw, 92, Endianness.Little);
            Translator.InsertUInt16(Protocols[6].Port, raw, 94, Endianness.Little);
            Translator.InsertUInt16(Protocols[7].Port, raw, 96, Endianness.Little);
            Translator.InsertUInt16(Protocols[8].Port, raw, 98, Endianness.Little);

            Translator.InsertUInt16(VLANIdentificator, raw, 142, Endianness.Little);

            // CopyTo places BitArray index 0 in the lowest bit of the int, and GetBytes returns
            // the bytes lowest first on a little-endian host. With only AllowICMP and UseDHCP set
            // the value is 3, so raw[9] becomes 3. Protocols[4] alone gives 0x10000, so raw[11]
            // becomes 1.
            byte[] ethCfgRaw = BitConverter.GetBytes(GetInt32FromBitArray(ethCfg));

            raw[9] = ethCfgRaw[0];
            raw[8] = ethCfgRaw[1];
            raw[11] = ethCfgRaw[2];
            raw[10] = ethCfgRaw[3];

            // Stores a character count, not a byte count, matching the doubling done when reading.
            Translator.InsertUInt16(Convert.ToUInt16(BroadcastName.Length), raw, 144, Endianness.Little);
            byte[] brDat = System.Text.Encoding.BigEndianUnicode.GetBytes(BroadcastName);
            Array.Copy(brDat, 0, raw, 146, brDat.Length);

            return raw;
        }

        /// <summary>
        /// Packs up to 32 bits into one int, with index 0 as the lowest bit. A longer array is
        /// rejected before CopyTo because one int slot cannot hold it. If bit 31 is set the int is
        /// negative, but it still has the same four bytes.
        /// </summary>
        private static int GetInt32FromBitArray(BitArray bitArray)
        {
            if (bitArray.Length > 32)
                throw new ArgumentException("Argument length shall be at most 32 bits.");

            var array = new int[1];
            bitArray.CopyTo(array, 0);

            return array[0];
        }
	}
}
