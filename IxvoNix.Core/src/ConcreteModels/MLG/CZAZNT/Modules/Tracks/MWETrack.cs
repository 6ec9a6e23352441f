using Newtonsoft.Json;

namespace IxvoNix.Core.ConcreteModels.MLG.CZAZNT.Modules.Tracks
{
    /// <summary>
    /// A binary input track of CZAZ-NT (built-in or on an MWE module): input filtering times and
    /// the excitement and vanish voltage thresholds, with the input voltage kind.
    /// Tracks that are fixed hardware signals have IsFunctionConfigurable false.
    /// </summary>
    public class MWETrack : TrackBase
    {
        private string shortName;
        private string connectorName;
        private bool isFunctionConfigurable = true;
        private ushort filitrationExcitementTime;
        private ushort filitrationVanishTime;
        private bool inputVoltage;
        private ushort excitementThreshold;
        private ushort vanishThreshold;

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

        public ushort FilitrationExcitementTime
        {
            get => filitrationExcitementTime;
            set => SetProperty(ref filitrationExcitementTime, value);
        }

        public ushort FilitrationVanishTime
        {
            get => filitrationVanishTime;
            set => SetProperty(ref filitrationVanishTime, value);
        }

        /// <summary>
        /// The input voltage kind, stored as bit 15 of the excitement threshold word.
        /// </summary>
        public bool InputVoltage
        {
            get => inputVoltage;
            set => SetProperty(ref inputVoltage, value);
        }

        /// <summary>
        /// Up to 15 bits; bit 15 of the stored word is InputVoltage.
        /// </summary>
        public ushort ExcitementThreshold
        {
            get => excitementThreshold;
            set => SetProperty(ref excitementThreshold, value);
        }

        public ushort VanishThreshold
        {
            get => vanishThreshold;
            set => SetProperty(ref vanishThreshold, value);
        }

        public MWETrack(ConfigurationObject parent, string name, string shortName, byte address) : base(parent, name, address)
        {
            this.shortName = shortName;
        }

        [JsonConstructor]
        protected MWETrack()
        { }
    }
}
