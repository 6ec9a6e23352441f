/*
 * Models a port that can run either as Ethernet or as serial. It owns one EthernetCommPort and one
 * SerialCommPort and keeps their names in step with its own. Translate() places the Ethernet block
 * at bytes 0–21 and the serial block at bytes 22–26, then applies the combo's own protocol,
 * address and mode. Translate(byte[]) reads only a 3-byte summary; the two sub-ports are filled by
 * separate calls.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using IxvoNix.Core.ConnectionPorts.Enums;
using Common.Library.Attributes;
using Common.Library;

namespace IxvoNix.Core.ConnectionPorts.Standard
{
    public sealed class ComboCommPort : CommPort, IZEGTransable
    {
        private string name;

        public override string Name
        {
            get { return name; }
            // Forwards the new name to both sub-ports, so neither may be null when Name is set.
            set
            {
                SetProperty(ref name, value, "Name");
                EthernetPort.Name = value;
                SerialPort.Name = value;
            }
        }

        private COMBO_PORT_MODE comboMode;

        [Parameter(COMBO_PORT_MODE.SERIALPORT, COMBO_PORT_MODE.ETHERNET)]
        public COMBO_PORT_MODE ComboMode
        {
            get { return comboMode; }
            set { SetProperty(ref comboMode, value, "ComboMode"); }
        }

        private EthernetCommPort ethernetPort;

        public EthernetCommPort EthernetPort
        {
            get { return ethernetPort; }
            set { SetProperty(ref ethernetPort, value, "EthernetPort"); }
        }

        private SerialCommPort serialPort;

        public SerialCommPort SerialPort
        {
            get { return serialPort; }
            set { SetProperty(ref serialPort, value, "SerialPort"); }
        }

        [JsonConstructor]
        public ComboCommPort()
        {
            // Both sub-ports exist from construction onward, which the Name setter and Translate()
            // rely on.
            EthernetPort = new EthernetCommPort();
            SerialPort = new SerialCommPort();
        }

        public override void Translate(byte[] rawData)
        {
                // Layout: [0] protocol, [1] device address, [2] flags, in which bit 1 selects
                // Ethernet mode.
                ProtocolType = (PROTOCOL_TYPE)rawData[0];
                DevicePhysicalAddress = rawData[1];
                ComboMode = rawData[2].IsBitSet(1) ? COMBO_PORT_MODE.ETHERNET : COMBO_PORT_MODE.SERIALPORT;
        }

        public override byte[] Translate()
        {
            byte[] result = new byte[27];
            ((EthernetCommPort)EthernetPort).Translate().CopyTo(result, 0);
            // Copies the 5 serial bytes into 22–26. Offset 22 lies past the 22-byte Ethernet
            // block, so the two blocks do not overlap.
            Array.Copy(SerialPort.Translate(), 0, result, 22, 5);

            result[25] = DevicePhysicalAddress;
            // These overwrite the serial port's own protocol and address with the combo's values.
            result[22] = (byte)ProtocolType;

            if(ComboMode == COMBO_PORT_MODE.ETHERNET)
            {
                result[13].SetBit(1);
                // In Ethernet mode the serial half gets fixed values: this bitrate code, and in
                // byte 26 the bit pattern that SerialCommPort reads as 8 data bits (low bits 011),
                // one stop bit (bit 3 clear) and no parity (bit 5 clear).
                result[23] = 0x6;
                result[24] = 0xc1;

                result[26].SetBit(0);
                result[26].SetBit(1);
                result[26].ClearBit(2);
                result[26].ClearBit(3);
                result[26].ClearBit(4);
                result[26].ClearBit(5);
            }
            else
            {
                result[13].ClearBit(1);
            }
            return result;
        }
    }
}
