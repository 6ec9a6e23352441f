/*
 * Models a serial port's line settings and packs them into a 5-byte block: [0] protocol, [1–2]
 * bitrate code, [3] device address, [4] framing flags. Bitrates are exchanged as keys in
 * TALMEREN_SpeedMap, a map from hyphenated hex strings to rates. Translate(byte[]) looks the key
 * up. Translate() finds the first key holding the current rate and parses it back into two bytes.
 */
using System;
using System.Linq;
using Newtonsoft.Json;
using IxvoNix.Core.ConnectionPorts.Enums;
using Common.Library.Attributes;
using Common.Library;
using IxvoNix.Connect.Enums;

namespace IxvoNix.Core.ConnectionPorts.Standard
{
    public class SerialCommPort : CommPort, IZEGTransable
    {
        private int bitrate = 115200;

        /// <summary>
        /// Accepted range is 9600–115200. Only rates present in TALMEREN_SpeedMap survive a write,
        /// because others are replaced by a fixed code.
        /// </summary>
        [Parameter(9600, 115200)]
        public int Bitrate
        {
            get { return bitrate; }
            set { SetProperty(ref bitrate, value, "Bitrate");}
        }

        private PARITY parity;

        [Parameter(PARITY.NONE, PARITY.EVEN)]
        public PARITY Parity
        {
            get { return parity; }
            set { SetProperty(ref parity, value, "Parity"); }
        }

        private EnumWrapper allowedParityValues;

        [JsonIgnore]
        public EnumWrapper AllowedParityValues
        {
            get { return allowedParityValues; }
            set { SetProperty(ref allowedParityValues, value, "AllowedParityValues"); }
        }

        private STOP_BITS stopBits = STOP_BITS.ONE;

        [Parameter(STOP_BITS.ONE, STOP_BITS.TWO)]
        public STOP_BITS StopBits
        {
            get { return stopBits; }
            set { SetProperty(ref stopBits, value, "StopBits"); }
        }

        private EnumWrapper allowedStopBitsValues;

        [JsonIgnore]
        public EnumWrapper AllowedStopBitsValues
        {
            get { return allowedStopBitsValues; }
            set { SetProperty(ref allowedStopBitsValues, value, "AllowedStopBitsValues"); }
        }

        private byte databits = 8;

        /// <summary>
        /// The attribute allows 5–8, yet both Translate methods also handle a 9.
        /// </summary>
        [Parameter(5, 8)]
        public byte DataBits
        {
            get { return databits; }
            set { SetProperty(ref databits, value, "DataBits"); }
        }

        [JsonConstructor]
        public SerialCommPort() : base()
        {
        }
        
        public override void Translate(byte[]rawData)
        {
            
                ProtocolType = (Enums.PROTOCOL_TYPE)rawData[0];
                // BitConverter.ToString joins the bytes as uppercase hex pairs with hyphens, in
                // reverse frame order: raw[1]=0xC2 and raw[2]=0x01 give the key "01-C2".
                string key = BitConverter.ToString(new byte[] {
                        rawData[2],
                        rawData[1]
                    });

                // If the key is not in the map, Bitrate keeps its previous value.
                if (TALMEREN_SpeedMap.map.ContainsKey(key)) Bitrate = TALMEREN_SpeedMap.map[key];

                DevicePhysicalAddress = rawData[3];

                // In byte 4, bit 5 turns parity on, and bit 4 then picks odd (set) or even
                // (clear).
                if (rawData[4].IsBitSet(5))
                {
                    if (rawData[4].IsBitSet(4)) Parity = PARITY.ODD;
                    else Parity = PARITY.EVEN;
                }
                else
                {
                    Parity = PARITY.NONE;
                }
                if (rawData[4].IsBitSet(3)) StopBits = STOP_BITS.TWO;
                else
                {
                    StopBits = STOP_BITS.ONE;
                }

                // The value from bits 0–2 maps to a data-bit count as 0→5, 1→6, 2→7, 3→8 and 4→9.
                // Any other value leaves DataBits unchanged.
                switch (rawData[4].TakeBits(0, 2))
                {
                    case 0:
                        DataBits = 5;
                        break;
                    case 1:
                        DataBits = 6;
                        break;
                    case 2:
                        DataBits = 7;
                        break;
                    case 3:
                        DataBits = 8;
                        break;
                    case 4:
                        DataBits = 9;
                        break;
                    default:
                        break;
                }
            
        }

        public override byte[] Translate()
        {
            byte[] result = new byte[5];
            result[0] = (byte)ProtocolType;
            if (TALMEREN_SpeedMap.map.ContainsValue(Bitrate))
            {
                // The parsed key is reversed back into frame order: key "01-C2" writes
                // result[1]=0xC2 and result[2]=0x01, which round-trips the reader's lookup.
                byte[] temp = TALMEREN_SpeedMap.map.First(x => x.Value == Bitrate).Key.FromBase16String('-');
                result[1] = temp[1];
                result[2] = temp[0];
            }
            else
            {
                // Fixed code used when the current bitrate has no entry in the map.
                result[1] = 0x6;
                result[2] = 0xc1;
            }
            result[3] = DevicePhysicalAddress;
            if (Parity == PARITY.ODD)
            {
                result[4].SetBit(4);
                result[4].SetBit(5);
            }
            else if (Parity == PARITY.EVEN)
            {
                result[4].ClearBit(4);
                result[4].SetBit(5);
            }
            else
            {
                result[4].ClearBit(4);
                result[4].ClearBit(5);
            }
            if (StopBits == STOP_BITS.TWO)
            {
                result[4].SetBit(3);
            }
            else
            {
                result[4].ClearBit(3);
            }
            // Writes the count into bits 0–2 as the inverse of the reader: for example 8 gives
            // bits 0 and 1 set, value 3. Any unlisted count falls through to the all-clear
            // pattern, which reads back as 5.
            switch (DataBits)
            {
                case 5:
                    result[4].ClearBit(0);
                    result[4].ClearBit(1);
                    result[4].ClearBit(2);
                    break;
                case 6:
                    result[4].SetBit(0);
                    result[4].ClearBit(1);
                    result[4].ClearBit(2);
                    break;
                case 7:
                    result[4].ClearBit(0);
                    result[4].SetBit(1);
                    result[4].ClearBit(2);
                    break;
                case 8:
                    result[4].SetBit(0);
                    result[4].SetBit(1);
                    result[4].ClearBit(2);
                    break;
                case 9:
                    result[4].SetBit(0);
                    result[4].SetBit(1);
                    result[4].SetBit(2);
                    break;
                default:
                    result[4].ClearBit(0);
                    result[4].ClearBit(1);
                    result[4].ClearBit(2);
                    break;
            }
            return result;
        }
    }
}
