using Newtonsoft.Json;

namespace IxvoNix.Core.ConcreteModels.MLG.CZAZNT.Modules.Tracks
{
    /// <summary>
    /// An output (relay) track of CZAZ-NT (built-in or on an SOLVATIX module): excitement and
    /// vanish delays and the minimum and maximum excitement times. Tracks that are fixed hardware
    /// signals have IsFunctionConfigurable false.
    /// </summary>
    public class SOLVATIXTrack : TrackBase
    {
        private string shortName;
        private string connectorName;
        private bool isFunctionConfigurable = true;
        private ushort excitementDelay;
        private ushort vanishDelay;
        private ushort minimumExcitementTime;
        private ushort maximumExcitementTime;

        public string ShortName
        {
            get => shortName;
            set => SetProperty(ref shortName, value);
        }

        /// <summary>
        /// The connector of the device the track is wired to.
        /// </summary>
        public string ConnectorName
        {
            get => connectorName;
            set => SetProperty(ref connectorName, value);
        }

        /// <summary>
        /// False for tracks whose function is fixed by the hardware; their label is not stored.
        /// </summary>
        public bool IsFunctionConfigurable
        {
            get => isFunctionConfigurable;
            set => SetProperty(ref isFunctionConfigurable, value);
        }

        public ushort ExcitementDelay
        {
            get => excitementDelay;
            set => SetProperty(ref excitementDelay, value);
        }

        public ushort VanishDelay
        {
            get => vanishDelay;
            set => SetProperty(ref vanishDelay, value);
        }

        public ushort MinimumExcitementTime
        {
            get => minimumExcitementTime;
            set => SetProperty(ref minimumExcitementTime, value);
        }

        public ushort MaximumExcitementTime
        {
            get => maximumExcitementTime;
            set => SetProperty(ref maximumExcitementTime, value);
        }

        public SOLVATIXTrack(ConfigurationObject parent, string name, string shortName, byte address) : base(parent, name, address)
        {
            this.shortName = shortName;
        }

        [JsonConstructor]
        protected SOLVATIXTrack()
        { }
    }
}
