using Common.Library;
using Common.Library.Attributes;
using Newtonsoft.Json;
using IxvoNix.Core.Interfaces;
using System;

namespace IxvoNix.Core.ConcreteModels.MLG.ZSZ.Modules.Tracks
{
    /// <summary>
    /// A logical track in a Solvatix module.
    /// </summary>
    public class SOLVATIXTrack : TrackBase, IUsesLogicPointsDuplication, ICopyable
    {
        #region Private Fields

        /// <summary>
        /// Private field of <see cref="Type"/> property.
        /// </summary>
        private Type type = typeof(SOLVATIXTrack);

        /// <summary>
        /// Private field of <see cref="ExcitementDelay"/> property.
        /// </summary>
        private ushort excitementDelay;
        /// <summary>
        /// Private field of <see cref="VanishDelay"/> property.
        /// </summary>
        private ushort vanishDelay;
        /// <summary>
        /// Private field of <see cref="MinimumExcitementTime"/> property.
        /// </summary>
        private ushort minimumExcitementTime;
        /// <summary>
        /// Private field of <see cref="MaximumExcitementTime"/> property.
        /// </summary>
        private ushort maximumExcitementTime;
        /// <summary>
        /// Private field of <see cref="UseExcitementDelay"/> property.
        /// </summary>
        private bool useExcitementDelay;
        /// <summary>
        /// Private field of <see cref="UseVanishDelay"/> property.
        /// </summary>
        private bool useVanishDelay;
        /// <summary>
        /// Private field of <see cref="UseMinimumExcitementTime"/> property.
        /// </summary>
        private bool useMinimumExcitementTime;
        /// <summary>
        /// Private field of <see cref="UseMaximumExcitementTime"/> property.
        /// </summary>
        private bool useMaximumExcitementTime;
        /// <summary>
        /// Private field of <see cref="LogicalPointDuplications"/> property.
        /// </summary>
        private SafeObservableCollection<LogicalPointDuplication> logicalPointDuplications;
        /// <summary>
        /// Private field of <see cref="IsNormallyClosed"/> property.
        /// </summary>
        private bool isNormallyClosed;
        /// <summary>
        /// Private field of <see cref="HoldTillCancel"/> property.
        /// </summary>
        private bool holdTillCancel;
        /// <summary>
        /// Private field of <see cref="AdditionalFlagOne"/> property.
        /// </summary>
        private bool additionalFlagOne;
        /// <summary>
        /// Private field of <see cref="AdditionalFlagTwo"/> property.
        /// </summary>
        private bool additionalFlagTwo;
        /// <summary>
        /// Private field of <see cref="ParentType"/> property.
        /// </summary>
        private Type parentType;

        #endregion

        #region Properties

        /// <summary>
        /// A time in seconds after which the track will become excited, given all conditions are met.
        /// </summary>
        [Copy]
        public ushort ExcitementDelay
        {
            // The value is stored in two bytes, so it is limited to 0 to 65535.
            get => excitementDelay;
            set => SetProperty(ref excitementDelay, value);
        }

        /// <summary>
        /// A time in seconds after which the track will be cleared after all conditions have cleared.
        /// </summary>
        [Copy]
        public ushort VanishDelay
        {
            get => vanishDelay;
            set => SetProperty(ref vanishDelay, value);
        }

        /// <summary>
        /// A time in seconds for which the track will remain excited after all conditions have cleared.
        /// </summary>
        [Copy]
        public ushort MinimumExcitementTime
        {
            get => minimumExcitementTime;
            set => SetProperty(ref minimumExcitementTime, value);
        }

        /// <summary>
        /// A time in seconds for which the track will remain excited regardless of any conditions.
        /// </summary>
        [Copy]
        public ushort MaximumExcitementTime
        {
            get => maximumExcitementTime;
            set => SetProperty(ref maximumExcitementTime, value);
        }

        /// <summary>
        /// A boolean value determining whether the track will use its excitement delay.
        /// </summary>
        [Copy]
        public bool UseExcitementDelay
        {
            get => useExcitementDelay;
            set => SetProperty(ref useExcitementDelay, value);
        }

        /// <summary>
        /// A boolean value determining whether the track will use its vanish delay.
        /// </summary>
        [Copy]
        public bool UseVanishDelay
        {
            get => useVanishDelay;
            set => SetProperty(ref useVanishDelay, value);
        }

        /// <summary>
        /// A boolean value determining whether the track will use its minimum excitement time.
        /// </summary>
        [Copy]
        public bool UseMinimumExcitementTime
        {
            get => useMinimumExcitementTime;
            set => SetProperty(ref useMinimumExcitementTime, value);
        }

        /// <summary>
        /// A boolean value determining whether the track will use its maximum excitement time.
        /// </summary>
        [Copy]
        public bool UseMaximumExcitementTime
        {
            get => useMaximumExcitementTime;
            set => SetProperty(ref useMaximumExcitementTime, value);
        }

        /// <summary>
        /// A collection of <see cref="LogicalPointDuplication"/> objects that will be manipulated by this service.
        /// </summary>
        [Parameterizable]
        public SafeObservableCollection<LogicalPointDuplication> LogicalPointDuplications
        {
            // Only the first 16 entries are saved, together with their negation bits.
            get => logicalPointDuplications;
            set => SetProperty(ref logicalPointDuplications, value);
        }

        /// <summary>
        /// A boolean value determining whether the track will be normally open or closed.
        /// </summary>
        [Copy]
        public bool IsNormallyClosed
        {
            // This is bit 7 of the track's flag byte in half-page 13.
            get => isNormallyClosed;
            set => SetProperty(ref isNormallyClosed, value);
        }

        /// <summary>
        /// A boolean value determining whether the track will be holding excitement or not.
        /// </summary>
        [Copy]
        public bool HoldTillCancel
        {
            // This is bit 4 of the track's flag byte in half-page 13.
            get => holdTillCancel;
            set => SetProperty(ref holdTillCancel, value);
        }

        /// <summary>
        /// Unknown flag one.
        /// </summary>
        [Copy]
        public bool AdditionalFlagOne
        {
            // This is bit 5 of the flag byte; it is kept so the bit survives a read and write
            // cycle.
            get => additionalFlagOne;
            set => SetProperty(ref additionalFlagOne, value);
        }

        /// <summary>
        /// Unknown flag two.
        /// </summary>
        [Copy]
        public bool AdditionalFlagTwo
        {
            // This is bit 6 of the flag byte; it is kept so the bit survives a read and write
            // cycle.
            get => additionalFlagTwo;
            set => SetProperty(ref additionalFlagTwo, value);
        }
        
        /// <summary>
        /// The type of this track.
        /// </summary>
        [Copy]
        public Type Type
        {
            // The type defaults to SOLVATIXTrack and can be replaced through the setter, for example
            // when the object is copied.
            get => type;
            set => SetProperty(ref type, value);
        }

        /// <summary>
        /// The type of this track's parent.
        /// </summary>
        [Copy]
        public Type ParentType
        {
            // The getter always reflects the current Parent, so a value passed to the setter is
            // stored but never read back through this property.
            get => Parent?.GetType();
            set => SetProperty(ref parentType, value);
        }

        /// <summary>
        /// Private representation of parent in order to conform to <see cref="IUsesLogicPointsDuplication"/> interface.
        /// </summary>
        IManagesLogicPointsDuplications IUsesLogicPointsDuplication.Parent => Parent as IManagesLogicPointsDuplications;

        #endregion

        #region Ctor
        /// <summary>
        /// Basic ctor.
        /// </summary>
        /// <param name="_parent">The object that created this object.</param>
        /// <param name="_name">The name for this object.</param>
        /// <param name="_address">The address for this object.</param>
        [JsonConstructor]
        public SOLVATIXTrack(ConfigurationObject _parent, string _name, byte _address) : base(_parent, _name, _address)
        {
            // The list starts empty so the module's translator can read Count without a null
            // check; when the module is read, the whole collection is replaced rather than
            // refilled.
            LogicalPointDuplications = new SafeObservableCollection<LogicalPointDuplication>();
        }
        #endregion
    }
}
