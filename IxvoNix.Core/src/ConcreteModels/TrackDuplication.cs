namespace IxvoNix.Core.ConcreteModels
{
    /// <summary>
    /// A track signal repeated by another track or LED: the address of the source track and of
    /// the module it belongs to, the names shown for them, and whether the signal is negated.
    /// </summary>
    public class TrackDuplication : ObservableModel
    {
        private byte address;
        private byte parentAddress;
        private string name = string.Empty;
        private string parentName = string.Empty;
        private string parentHeader = string.Empty;
        private bool isNegation;

        /// <summary>
        /// The address of the source track in its module, from 1.
        /// </summary>
        public byte Address
        {
            get => address;
            set => SetProperty(ref address, value);
        }

        /// <summary>
        /// The address of the module the source track belongs to.
        /// </summary>
        public byte ParentAddress
        {
            get => parentAddress;
            set => SetProperty(ref parentAddress, value);
        }

        public string Name
        {
            get => name;
            set => SetProperty(ref name, value);
        }

        public string ParentName
        {
            get => parentName;
            set => SetProperty(ref parentName, value);
        }

        public string ParentHeader
        {
            get => parentHeader;
            set => SetProperty(ref parentHeader, value);
        }

        public bool IsNegation
        {
            get => isNegation;
            set => SetProperty(ref isNegation, value);
        }

        /// <summary>
        /// A duplication of an existing track, named after it and its module.
        /// </summary>
        public static TrackDuplication CreateFromTrack(TrackBase track)
        {
            return new TrackDuplication
            {
                Address = track.Address,
                ParentAddress = track.Parent?.Address ?? 0,
                Name = track.Name ?? string.Empty,
                ParentName = track.Parent?.Name ?? string.Empty,
                ParentHeader = track.Parent?.Header ?? string.Empty
            };
        }

        /// <summary>
        /// A duplication of a track known only by its module address and track number, for a
        /// module that is not in the configuration.
        /// </summary>
        public static TrackDuplication CreateNew(byte moduleAddress, byte trackNumber)
        {
            return new TrackDuplication
            {
                Address = trackNumber,
                ParentAddress = moduleAddress
            };
        }
    }
}
