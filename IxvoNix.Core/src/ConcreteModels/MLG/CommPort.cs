/*
 * Base for the device's comm port models. It holds the name, device address, protocol and offered
 * bitrates, each set through SetProperty. Each subclass maps itself to and from raw device bytes
 * with the two Translate methods.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;
using Newtonsoft.Json;

namespace IxvoNix.Core.ConcreteModels.MLG
{
    public enum PROTOCOL_TYPE
    {
        TALMEREN=0,
        IEC60870=1,
        MODBUC_RTU=2,
        MODBUS_TCP=3
    }

    public abstract class CommPort : ObservableModel{
        private string name = "Port komunikacyjny";
        private byte devicePhysicalAddress=1;
        private PROTOCOL_TYPE protocolType;
        private EnumWrapper allowedProtocolValues;
        /// <summary>
        /// Bitrates offered for selection.
        /// </summary>
        private List<int> bitrateCollection = new List<int>(new int[]{9600,14400, 19200, 28800, 38400, 57600, 76800, 115200});

        /// <summary>
        /// Fills the properties from a raw block; the parameterless overload builds one.
        /// </summary>
        public abstract void Translate(byte[] raw);
        public abstract byte[] Translate();

        public virtual string Name
        {
            get { return name; }
            set { SetProperty(ref name, value); }
        }

        public byte DevicePhysicalAddress
        {
            get { return devicePhysicalAddress; }
            set { SetProperty(ref devicePhysicalAddress, value); }
        }

        public PROTOCOL_TYPE ProtocolType
        {
            get { return protocolType; }
            set { SetProperty(ref protocolType, value); }
        }
        [JsonIgnore]
        public EnumWrapper AllowedProtocolValues
        {
            get { return allowedProtocolValues; }
            set { SetProperty(ref allowedProtocolValues, value); }
        }
        public List<int> BitrateCollection
        {
            get { return bitrateCollection; }
            set { SetProperty(ref bitrateCollection, value); }
        }

        [JsonConstructor]
        public CommPort() { }

        [OnDeserialized()]
        private void OnDeserialized(StreamingContext context)
        {
            // AllowedProtocolValues is not serialized and is set only here, so an object made by
            // the constructor alone has it null.
            AllowedProtocolValues=new EnumWrapper(typeof (PROTOCOL_TYPE));
        }
    }
}
