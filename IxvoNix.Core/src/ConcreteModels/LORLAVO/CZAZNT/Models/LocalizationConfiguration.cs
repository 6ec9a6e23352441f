/*
 * Stores a device's language, time-zone and communication settings as observable properties, each
 * setter going through SetProperty. The class declares no constructor, so every instance starts
 * only from these field initializers.
 */
using Common.Library.Attributes;
using IxvoNix.Core.ConcreteModels.MLG.CZAZNT.Enums;
using IxvoNix.Core.Interfaces;

namespace IxvoNix.Core.ConcreteModels.MLG.CZAZNT.Models
{
    /// <summary>
    /// Defaults: UTC time zone and device communication address 248. Language and the
    /// time-synchronisation module, port and Ethernet port start at zero or the enum's zero value.
    /// </summary>
    public class LocalizationConfiguration : ObservableModel
    {
        private CZAZNT_LANGUAGE language;
        private CZAZNT_TIME_ZONE zone = CZAZNT_TIME_ZONE.UTC;
        /// <summary>
        /// 248 is only a starting value, and the setter accepts any ushort from 0 to 65535 without
        /// checks.
        /// </summary>
        private ushort deviceCommunicationAddress = 248;
        /// <summary>
        /// The module and port are bytes, 0 to 255, while the Ethernet port is a ushort, 0 to
        /// 65535. A caller converting from int must cast, and values outside these ranges cannot be
        /// stored.
        /// </summary>
        private byte timeSynchronizationCommModule;
        private byte timeSynchronizationCommPort;
        private ushort timeSynchronizationEthernetPort;
        public CZAZNT_LANGUAGE Language
        {
            get => language;
            set => SetProperty(ref language, value);
        }

        public CZAZNT_TIME_ZONE Zone
        {
            get => zone;
            set => SetProperty(ref zone, value);
        }

        public ushort DeviceCommunicationAddress
        {
            get => deviceCommunicationAddress;
            set => SetProperty(ref deviceCommunicationAddress, value);
        }

        public byte TimeSynchronizationCommModule
        {
            get => timeSynchronizationCommModule;
            set => SetProperty(ref timeSynchronizationCommModule, value);
        }

        public byte TimeSynchronizationCommPort
        {
            get => timeSynchronizationCommPort;
            set => SetProperty(ref timeSynchronizationCommPort, value);
        }

        public ushort TimeSynchronizationEthernetPort
        {
            get => timeSynchronizationEthernetPort;
            set => SetProperty(ref timeSynchronizationEthernetPort, value);
        }
    }
}
