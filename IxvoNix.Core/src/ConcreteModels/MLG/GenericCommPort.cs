/*
 * A comm port whose raw form is just the device address byte; Bitrate is kept on the model but
 * never written to or read from that byte.
 */
using Newtonsoft.Json;
using IxvoNix.Core.ConnectionPorts.Standard;

namespace IxvoNix.Core.ConcreteModels.MLG
{
    public class GenericCommPort : CommPort {
        private int bitrate = 115200;
        public int Bitrate
        {
            get { return bitrate; }
            set { SetProperty(ref bitrate, value); }
        }

        [JsonConstructor]
        public GenericCommPort()
        {
            
        }

        public override void Translate(byte[] raw)
        {
            DevicePhysicalAddress = raw[0];
        }

        public override byte[] Translate()
        {
            return new byte[] { DevicePhysicalAddress };
        }
    }
}
