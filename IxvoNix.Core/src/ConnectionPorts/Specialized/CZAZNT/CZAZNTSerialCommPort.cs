/*
 * Holds the serial settings of a CZAZNT port and converts them to and from a 22-byte block;
 * Translate(byte[]) and Translate() share offsets and must change together. The bitrate is a dword
 * with swapped words. Data bits, parity, stop bits and the read-only flag share one packed word at
 * offset 5. Protocol, device address and timeout follow at 8, 10 and 11.
 */
using Common.Library;
using Common.Library.Attributes;
using Newtonsoft.Json;
using System;
using System.ComponentModel;

namespace IxvoNix.Core.ConnectionPorts.Specialized.CZAZNT
{
    public class CZAZNTSerialCommPort : Standard.CommPort, IZEGTransable
    {
        /// <summary>
        /// Used both as a nibble mask and as the shift count of 15 that puts the read-only flag in
        /// the top bit of the packed word.
        /// </summary>
        private const int HALF_BYTE_MAX_VALUE = 15;

        private int bitrate = 115200;
        public int Bitrate
        {
            get { return bitrate; }
            set { SetProperty(ref bitrate, value); }
        }

        private CZAZNT_PROTOCOL protocol = CZAZNT_PROTOCOL.MOD_RTU;
        public CZAZNT_PROTOCOL Protocol
        {
            get { return protocol; }
            set { SetProperty(ref protocol, value); }
        }

        private CZAZNT_PARITY parity = CZAZNT_PARITY.NONE;
        public CZAZNT_PARITY Parity
        {
            get { return parity; }
            set { SetProperty(ref parity, value); }
        }

        private CZAZNT_STOP_CHAR stopChar = CZAZNT_STOP_CHAR.STOP_10;
        public CZAZNT_STOP_CHAR StopChar
        {
            get { return stopChar; }
            set { SetProperty(ref stopChar, value); }
        }

        private CZAZNT_DATABITS databits = CZAZNT_DATABITS.DATA_8;
        public CZAZNT_DATABITS DataBits
        {
            get { return databits; }
            set { SetProperty(ref databits, value); }
        }

        private int timeout = 50;
        public int Timeout
        {
            get { return timeout; }
            set { SetProperty(ref timeout, value); }
        }

        private bool readOnlyFlag;
        public bool ReadOnlyFlag
        {
            get { return readOnlyFlag; }
            set { SetProperty(ref readOnlyFlag, value); }
        }

        /// <summary>
        /// Lists only the two real protocols and leaves out UNSET.
        /// </summary>
        public ValueDescription[] SupportedProtocols { get; }

        public CZAZNTSerialCommPort()
        {
            SupportedProtocols = new ValueDescription[]
            {
                new ValueDescription(CZAZNT_PROTOCOL.MOD_RTU),
                new ValueDescription(CZAZNT_PROTOCOL.IEC_103)
            };
        }

        /// <summary>
        /// Reads up to offset 12, so raw needs at least 13 bytes.
        /// </summary>
        public override void Translate(byte[] raw)
        {
            // 115200 is 0x0001C200, so the block holds 0xC2 at raw[1], 0x00 at raw[2], 0x00 at
            // raw[3] and 0x01 at raw[4].
            Bitrate = Translator.ToInt32(
                new byte[] { raw[2], raw[1], raw[4], raw[3] }, 0, Endianness.Little);

            ushort packedConfig = Translator.ToUInt16(raw, 5, Endianness.Little);

            // Bits 0 to 3 hold data bits, 4 to 7 parity and 8 to 11 stop bits; 12 to 14 are
            // ignored. A zero nibble decodes as UNSET, and a nibble past the last member still
            // casts to an unnamed enum value.
            DataBits = (CZAZNT_DATABITS)(packedConfig & HALF_BYTE_MAX_VALUE);
            Parity = (CZAZNT_PARITY)((packedConfig >> 4) & HALF_BYTE_MAX_VALUE);
            StopChar = (CZAZNT_STOP_CHAR)((packedConfig >> 8) & HALF_BYTE_MAX_VALUE);
            ReadOnlyFlag = ((packedConfig >> HALF_BYTE_MAX_VALUE) & 1) > 0;

            Protocol = (CZAZNT_PROTOCOL)raw[8];
            DevicePhysicalAddress = raw[10];
            Timeout = Translator.ToUInt16(raw, 11, Endianness.Little);
        }

        public override byte[] Translate()
        {
            // Bytes 0, 7, 9 and 13 to 21 are never assigned and stay zero.
            byte[] raw = new byte[22];

            // GetBytes uses host byte order; on a little-endian host this produces the word swap
            // that Translate(byte[]) undoes.
            byte[] bitrateRaw = BitConverter.GetBytes(Bitrate);
            raw[4] = bitrateRaw[2];
            raw[3] = bitrateRaw[3];
            raw[1] = bitrateRaw[1];
            raw[2] = bitrateRaw[0];

            // Data bits are not masked, so they stay in their nibble only while the value is at
            // most 15. The defaults DATA_8 (2), NONE (1) and STOP_10 (2) give 0x0212, so raw[5] is
            // 0x12 and raw[6] is 0x02.
            int databitsVal = Convert.ToInt32(DataBits);
            int parityVal = ((Convert.ToInt32(Parity) & HALF_BYTE_MAX_VALUE) << 4);
            int stopCharVal = ((Convert.ToInt32(StopChar) & HALF_BYTE_MAX_VALUE) << 8);
            int readOnlyFlagVal = ((ReadOnlyFlag ? 1 : 0) << HALF_BYTE_MAX_VALUE);

            byte[] packedConfigRaw = BitConverter.GetBytes(databitsVal |
                parityVal | stopCharVal | readOnlyFlagVal);

            // The packed word is written low byte first, mirroring the little-endian read of offset 5.
            raw[5] = packedConfigRaw[0];
            raw[6] = packedConfigRaw[1];

            raw[8] = (byte)Protocol;
            raw[10] = DevicePhysicalAddress;
            // Written low byte first on a little-endian host, matching the read at offset 11.
            byte[] timeoutRaw = BitConverter.GetBytes((UInt16)Timeout);
            raw[11] = timeoutRaw[0];
            raw[12] = timeoutRaw[1];

            return raw;
        }

        /// <summary>
        /// UNSET is 0. DATA_7 to DATA_9 are the codes 1 to 3 that go into the low nibble.
        /// </summary>
        public enum CZAZNT_DATABITS
        {
            [Description("Nie wybrano")]
            UNSET,
            [Description("7")]
            DATA_7,
            [Description("8")]
            DATA_8,
            [Description("9")]
            DATA_9
        }

        /// <summary>
        /// NONE, EVEN and ODD are the codes 1 to 3 in bits 4 to 7 of the packed word.
        /// </summary>
        public enum CZAZNT_PARITY
        {
            [Description("Nie wybrano")]
            UNSET,
            [Description("Brak")]
            NONE,
            [Description("Parzysta")]
            EVEN,
            [Description("Nieparzysta")]
            ODD
        }

        /// <summary>
        /// Stored as the whole byte at offset 8: MOD_RTU is 1 and IEC_103 is 2.
        /// </summary>
        public enum CZAZNT_PROTOCOL
        {
            [Description("Nie wybrano")]
            UNSET,
            [Description("Modbus RTU")]
            MOD_RTU,
            [Description("IEC 60870-5-103")]
            IEC_103
        }

        /// <summary>
        /// STOP_05 to STOP_20 are the codes 1 to 4 in bits 8 to 11 of the packed word.
        /// </summary>
        public enum CZAZNT_STOP_CHAR
        {
            [Description("Nie wybrano")]
            UNSET,
            [Description("Pół znaku")]
            STOP_05,
            [Description("Jeden znak")]
            STOP_10,
            [Description("Półtora znaku")]
            STOP_15,
            [Description("Dwa znaki")]
            STOP_20
        }
    }
}
