/*
 * Serial settings of a device port and their 5-byte raw form. Byte 0 holds the protocol, bytes 1
 * and 2 a bitrate code looked up in TALMEREN_SpeedMap, and byte 3 the device address. Byte 4 holds
 * flags for parity in bits 4 and 5, stop bits in bit 3 and data bits in bits 0 to 2. The two
 * Translate methods decode and encode this same layout.
 */
using System;
using System.Collections.Generic;
using System.IO.Ports;
using System.Linq;
using System.Runtime.Serialization;
using Common.Library;
using Newtonsoft.Json;

namespace IxvoNix.Core.ConcreteModels.MLG
{
    public class SerialCommPort : CommPort, IZEGTransable
    {
        private int bitrate = 115200;
        public int Bitrate
        {
            get { return bitrate; }
            set { SetProperty(ref bitrate, value); }
        }

        private Parity parity;
        public Parity Parity
        {
            get { return parity; }
            set { SetProperty(ref parity, value); }
        }

        private StopBits stopBits = StopBits.One;
        public StopBits StopBits
        {
            get { return stopBits; }
            set { SetProperty(ref stopBits, value); }
        }

        private byte databits = 8;
        public byte DataBits
        {
            get { return databits; }
            set { SetProperty(ref databits, value); }
        }

        private EnumWrapper allowedParityValues;
        [JsonIgnore]
        public EnumWrapper AllowedParityValues
        {
            get { return allowedParityValues; }
            set { SetProperty(ref allowedParityValues, value); }
        }

        private EnumWrapper allowedStopBitsValues;
        [JsonIgnore]
        public EnumWrapper AllowedStopBitsValues
        {
            get { return allowedStopBitsValues; }
            set { SetProperty(ref allowedStopBitsValues, value); }
        }

        [JsonConstructor]
        public SerialCommPort() { }

        [OnDeserialized()]
        private void OnDeserialized(StreamingContext streamingContext)
        {
            AllowedStopBitsValues=new EnumWrapper(typeof(StopBits));
            AllowedParityValues = new EnumWrapper(typeof(Parity));
            // Stop bit choices are limited to One, Two and OnePointFive; both wrappers exist only
            // after deserialization.
            AllowedStopBitsValues.AllowedValues=new List<object>(new object[]{StopBits.One, StopBits.Two, StopBits.OnePointFive});
        }

        public override void Translate(byte[] rawData)
        {
            ProtocolType=(PROTOCOL_TYPE)Enum.ToObject(typeof(PROTOCOL_TYPE), rawData[0]);
            // The map key is the two bytes in reverse order as a hyphenated hex string; for
            // example, byte 1 0xC1 and byte 2 0x06 give "06-C1". An unknown key leaves Bitrate
            // unchanged.
            var key = (BitConverter.ToString(new byte[]{rawData[2],rawData[1]}));
            if (TALMEREN_SpeedMap.map.ContainsKey(key))
            {
                Bitrate = TALMEREN_SpeedMap.map[key];
            }
            DevicePhysicalAddress = rawData[3];
            // Bit 5 turns parity on, and bit 4 then picks odd over even.
            if (rawData[4].IsBitSet(5)) {
                if (rawData[4].IsBitSet(4))
                {
                    Parity=Parity.Odd;
                }
                else {
                    Parity=Parity.Even;
                }
            }
            else {
                Parity=Parity.None;
            }

            // Only two stop bits has its own flag, so OnePointFive is written with the bit clear
            // and reads back as One.
            if (rawData[4].IsBitSet(3)) {
                StopBits=StopBits.Two;
            }
            else {
                StopBits=StopBits.One;
            }

            // A field value with no matching case leaves DataBits unchanged.
            switch (rawData[4].TakeBits(0, 2))
            {
                case 0: DataBits=5;break;
                case 1: DataBits=6; break;
                case 2: DataBits=7; break;
                case 3: DataBits=8; break;
                case 4: DataBits=9; break;
            }
        }

        public override byte[] Translate()
        {
            byte[] rawData = new byte[5];
            rawData[0] = (byte) ProtocolType;


            // The reverse lookup takes the first key mapped to this bitrate and parses it back
            // into bytes. It stores them swapped, matching the key order that Translate(byte[])
            // builds.
            if (TALMEREN_SpeedMap.map.ContainsValue(Bitrate))
            {
                byte[] temp = TALMEREN_SpeedMap.map.First(x => x.Value == Bitrate).Key.FromBase16String('-');
                rawData[1] = temp[1];
                rawData[2] = temp[0];
            }
            else
            {
                // A bitrate missing from the map is written as the pair 0x06, 0xC1.
                rawData[1] = 0x06;
                rawData[2] = 0xC1;
            }
            
            

            rawData[3] = DevicePhysicalAddress;

            if (Parity==Parity.Odd) {
                rawData[4].SetBit(4);
                rawData[4].SetBit(5);
            }
            else if (Parity==Parity.Even) {

                rawData[4].ClearBit(4);
                rawData[4].SetBit(5);
            }
            else {
                rawData[4].ClearBit(4);
                rawData[4].ClearBit(5);
            }

            if (StopBits==StopBits.Two) {
                rawData[4].SetBit(3);
            }
            else {
                rawData[4].ClearBit(3);
            }

            // 5 to 8 data bits are written as 0 to 3, and 9 as all three bits set; any other value
            // is written like 5.
            switch (DataBits) {
                    case 5: rawData[4].ClearBit(0); rawData[4].ClearBit(1); rawData[4].ClearBit(2); break;
                    case 6: rawData[4].SetBit(0); rawData[4].ClearBit(1); rawData[4].ClearBit(2); break;
                    case 7: rawData[4].ClearBit(0); rawData[4].SetBit(1); rawData[4].ClearBit(2); break;
                    case 8: rawData[4].SetBit(0); rawData[4].SetBit(1); rawData[4].ClearBit(2); break;
                    case 9: rawData[4].SetBit(0); rawData[4].SetBit(1); rawData[4].SetBit(2); break;
                default: rawData[4].ClearBit(0); rawData[4].ClearBit(1); rawData[4].ClearBit(2); break;
            }
                    

            return rawData;
        }
    }
}
