/*
 * A comm port that keeps both an Ethernet and a serial configuration, plus a mode saying which one
 * the device uses. Translate() lays the 22-byte Ethernet block and the 5-byte serial block side by
 * side in one 27-byte block. It then writes this port's own address, protocol and mode over them.
 * Translate(byte[]) reads back only the protocol, address and mode.
 */
using System;
using System.Collections.Generic;
using System.IO.Ports;
using Common.Library;
using Newtonsoft.Json;

namespace IxvoNix.Core.ConcreteModels.MLG
{
    public enum COMBOCOMMPORTMODE
    {
        [System.ComponentModel.Description("Port szeregowy")]
        SERIALPORT = 0,
        [System.ComponentModel.Description("Port sieciowy")]
        ETHERNET = 1
    }
    
    public class ComboCommPort : CommPort, IZEGTransable
    {
        private string name;
        public override string Name {
            get { return name;}
            set
            {
                SetProperty(ref name, value);
                // A rename is passed on to both sub-ports, which the constructor creates before
                // any rename can happen.
                EthernetPort.Name = value;
                SerialPort.Name = value;
            }
        }

        private COMBOCOMMPORTMODE comboMode;
        public COMBOCOMMPORTMODE ComboMode
        {
            get { return comboMode; }
            set { SetProperty(ref comboMode, value); }
        }

        private EthernetCommPort ethernetPort;
        public EthernetCommPort EthernetPort
        {
            get { return ethernetPort; }
            set { SetProperty(ref ethernetPort, value); }
        }

        private SerialCommPort serialPort;
        public SerialCommPort SerialPort
        {
            get { return serialPort; }
            set { SetProperty(ref serialPort, value); }
        }
        
        [JsonConstructor]
        public ComboCommPort()
        {
            EthernetPort = new EthernetCommPort();
            SerialPort = new SerialCommPort();
        }

        /// <summary>
        /// A deserialized combo port whose ComboMode is not a defined mode comes back in ETHERNET
        /// mode.
        /// </summary>
        [System.Runtime.Serialization.OnDeserialized()]
        private void OnDeserialized(System.Runtime.Serialization.StreamingContext streamingContext)
        {
            if (!Enum.IsDefined(typeof(COMBOCOMMPORTMODE), ComboMode))
                ComboMode = COMBOCOMMPORTMODE.ETHERNET;
        }

        public override void Translate(byte[] rawData)
        {
            ProtocolType = (PROTOCOL_TYPE)Enum.ToObject(typeof(PROTOCOL_TYPE), rawData[0]);
            DevicePhysicalAddress = rawData[1];
            // Bit 1 of byte 2 set means ETHERNET; clear means SERIALPORT.
            ComboMode = (COMBOCOMMPORTMODE)((rawData[2].IsBitSet(1)) ? (1):(0));
        }

        public override byte[] Translate()
        {
            byte[] rawData = new byte[27];

            EthernetPort.Translate().CopyTo(rawData, 0);

            // The serial bytes land at 22 to 26: protocol at 22, bitrate at 23 and 24, address at
            // 25 and flags at 26. The next two lines replace the serial protocol and address with
            // this port's own.
            Array.Copy(SerialPort.Translate(), 0, rawData, 22, 5);        //skopiowanie portu szeregowego

           
            rawData[25] = DevicePhysicalAddress;
            rawData[22] = (byte)ProtocolType;

            // Ethernet mode sets bit 1 of byte 13 and forces the serial part to the bitrate pair
            // 0x06 0xC1. Its flags give 8 data bits, one stop bit and no parity in
            // SerialCommPort's encoding. Bits 6 and 7 of byte 26 keep their copied values.
            if (ComboMode==COMBOCOMMPORTMODE.ETHERNET) {
                rawData[13].SetBit(1);
                rawData[23] = 0x06;
                rawData[24] = 0xC1;
                rawData[26].SetBit(0);
                rawData[26].SetBit(1);
                rawData[26].ClearBit(2);
                rawData[26].ClearBit(3);
                rawData[26].ClearBit(4);
                rawData[26].ClearBit(5);
            }
            else {  //comboMode == SERIALPORT

                // Serial mode only clears the flag and leaves the copied serial bytes as they are.
                rawData[13].ClearBit(1);

                //na razie nic nie trzeba robić; port szeregowy zostanie skopiowany w bloku skopiowania portu szeregowego
            }
            return rawData;
        }

        public bool IsEthernetPort()
        {
            return ComboMode==COMBOCOMMPORTMODE.ETHERNET;
        }

    }
}
