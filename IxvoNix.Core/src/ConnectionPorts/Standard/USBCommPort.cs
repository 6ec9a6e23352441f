/*
 * Models a USB port whose byte form is a single byte holding the device address. Bitrate and
 * Configurable are plain observable settings that neither Translate method touches.
 */
using Newtonsoft.Json;
using Common.Library.Attributes;

namespace IxvoNix.Core.ConnectionPorts.Standard
{
    public sealed class USBCommPort : CommPort
    {
        private int bitrate = 115200;
        [Parameter(9600, 115200)]
        public int Bitrate
        {
            get { return bitrate; }
            set { SetProperty(ref bitrate, value, "Bitrate"); }
        }

        private bool configurable;

        public bool Configurable
        {
            get { return configurable; }
            set { SetProperty(ref configurable, value, "Configurable"); }
        }


        [JsonConstructor]
        public USBCommPort():base()
        {

        }

        public override void Translate(byte[] raw)
        {
            // Reads only byte 0. An empty array throws IndexOutOfRangeException.
            DevicePhysicalAddress = raw[0];
        }

        public override byte[] Translate()
        {
            return new byte[] { DevicePhysicalAddress};
        }
    }

}
