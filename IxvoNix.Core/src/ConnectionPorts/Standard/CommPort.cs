/*
 * Defines the abstract base for every communication port. It holds observable settings shared by
 * all kinds: display name, device address, protocol type, the list of offered bitrates and a delay
 * flag. Subclasses implement the paired Translate methods, which turn the port's settings into a
 * byte block and read them back.
 */
using Newtonsoft.Json;
using System.Collections.Generic;
using Common.Library.Attributes;
using IxvoNix.Core.ConnectionPorts.Enums;
using Common.Library;

namespace IxvoNix.Core.ConnectionPorts.Standard
{
    public abstract class CommPort : ObservableModel, IZEGTransable
    {
        /// <summary>
        /// Default display name. Subclasses can override Name.
        /// </summary>
        private string name = "Port komunikacyjny";

        public virtual string Name
        {
            get { return name; }
            set { SetProperty(ref name, value, "Name"); }
        }

        private byte devicePhysicalAddress = 1;
        [Parameter(0, 255)]
        public byte DevicePhysicalAddress
        {
            get { return devicePhysicalAddress; }
            set { SetProperty(ref devicePhysicalAddress, value, "DevicePhysicalAddress"); }
        }
        /// <summary>
        /// The eight bitrates offered for selection. Validation of the serial Bitrate property does
        /// not use this list.
        /// </summary>
        List<int> bitrateCollection = new List<int>() { 9600, 14400, 19200, 28800, 38400, 57600, 76800, 115200 };
        private PROTOCOL_TYPE protocolType;
        [Parameter(PROTOCOL_TYPE.TALMEREN, PROTOCOL_TYPE.MODBUS_TCP)]
        public PROTOCOL_TYPE ProtocolType
        {
            get { return protocolType; }
            set { SetProperty(ref protocolType, value, "ProtocolType"); }
        }

        [JsonConstructor]
        public CommPort()
        {
            // Only these four protocol values are offered. The wrapper is JsonIgnore, so this
            // constructor rebuilds it rather than deserialization.
            AllowedProtocolValues = new EnumWrapper(typeof(PROTOCOL_TYPE), PROTOCOL_TYPE.TALMEREN, PROTOCOL_TYPE.IEC60870_5_103, PROTOCOL_TYPE.MODBUS_RTU, PROTOCOL_TYPE.MODBUS_TCP);
        }

        /// <summary>
        /// Reads settings from a subclass-specific byte layout into properties.
        /// </summary>
        public abstract void Translate(byte[] raw);

        /// <summary>
        /// Produces the subclass-specific byte layout from the current properties.
        /// </summary>
        public abstract byte[] Translate();

        private EnumWrapper allowedProtocolValues;
        [JsonIgnore]
        public EnumWrapper AllowedProtocolValues
        {
            get { return allowedProtocolValues; }
            set { SetProperty(ref allowedProtocolValues, value, "AllowedProtocolValues"); }
        }

        public List<int> BitrateCollection
        {
            get { return bitrateCollection; }
            set { SetProperty(ref bitrateCollection, value, "BitrateCollection"); }
        }

        bool useCommunicationDelay;
        public bool UseCommunicationDelay
        {
            get { return useCommunicationDelay; }
            set { SetProperty(ref useCommunicationDelay, value, "UseCommunicationDelay"); }
        }

        /// <summary>
        /// A plain auto-property with no change notification, unlike the other settings.
        /// </summary>
        public bool IsUnderSingleProcessorParent { get; set; }
    }
}
