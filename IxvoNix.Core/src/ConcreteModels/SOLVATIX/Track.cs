/*
 * Holds the settings of one track that SOLVATIX_Model reads from and writes to terminal pages,
 * mostly as one bit per flag at the track's index. The public constructor creates empty
 * duplication lists, a new acoustic matrix and fixed-size Options and ActivationButtons lists
 * whose sizes match the indices the model uses; the JSON constructor creates none of them. Type
 * and ParentType implement ICopyable by naming this class and SOLVATIX_Model, and the explicit
 * Parent gives the owning model to logic-point code.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using Newtonsoft.Json;

using Common.Library;
using Common.Library.Attributes;

using IxvoNix.Core.ConcreteModels.Common;
using IxvoNix.Core.Interfaces;

namespace IxvoNix.Core.ConcreteModels.SOLVATIX
{
    /// <summary>
    /// One input track of an SOLVATIX module. It holds per-track flags, a delay, an acoustic matrix and
    /// two duplication lists.
    /// </summary>
    public class Track : TrackBase, IUsesTrackDuplication, IUsesLogicPointsDuplication, ICopyable
    {
        #region Static Fields

        /// <summary>
        /// Three options, matching Options[0..2] that the model stores in page 2 byte 13, page 4
        /// byte 1 and page 2 byte 11.
        /// </summary>
        private const int OPTIONS_COUNT = 3;
        /// <summary>
        /// Six buttons, one per page 2 byte 1..6 in the model's loops; a shorter list would make
        /// those loops throw on the list indexer.
        /// </summary>
        private const int ACTIVATION_BUTTONS_COUNT = 6;

        #endregion // Static Fields

        #region Instance Fields

        private List<PrimitiveTypeBindingHelper<bool>> activationButtons;
        private List<PrimitiveTypeBindingHelper<bool>> options;

        private bool enableCancel;
        private Int32 delay;
        private bool powerVanish1;
        private bool powerVanish2;
        private bool workType;
        private bool acousticBlockadeIgnore;
        private bool acousticBlockadeSignalization;
        private bool malfunctionSignalization;
        private bool workWithLogicalPoints;

        private AcousticsMatrix acoustics;
        
        private SafeObservableCollection<LogicalPointDuplication> logicalPointDuplications;
        private SafeObservableCollection<TrackDuplication> trackSignalDuplications;

        #endregion // Instance Fields

        #region Instance Properties

        #region Instance Properties : Parameterizable

        [Parameterizable()]
        public List<PrimitiveTypeBindingHelper<Boolean>> ActivationButtons
        {
            get => this.activationButtons;
            set => this.SetProperty(ref this.activationButtons, value);
        }

        [Parameterizable()]
        public List<PrimitiveTypeBindingHelper<Boolean>> Options
        {
            get => this.options;
            set => this.SetProperty(ref this.options, value);
        }

        #endregion // Instance Properties : Parameterizable

        #region Instance Properties : Copyable

        /// <summary>
        /// Stored as bit i of page 4 byte 10, where i is this track's index.
        /// </summary>
        [Copy()]
        [Parameter(false, true)]
        public Boolean EnableCancel
        {
            get => this.enableCancel;
            set => this.SetProperty(ref this.enableCancel, value);
        }

        /// <summary>
        /// Delay is in the units that SOLVATIX_Model divides by 100. Values outside 0..25500 are clamped
        /// when written to the terminal.
        /// </summary>
        [Copy()]
        [Parameter(false, true)]
        public Int32 Delay
        {
            get => this.delay;
            set => this.SetProperty(ref this.delay, value);
        }

        /// <summary>
        /// PowerVanish1 and PowerVanish2 map to page 2 bytes 7 and 8.
        /// </summary>
        [Copy()]
        [Parameter(false, true)]
        public Boolean PowerVanish1
        {
            get => this.powerVanish1;
            set => this.SetProperty(ref this.powerVanish1, value);
        }

        [Copy()]
        [Parameter(false, true)]
        public Boolean PowerVanish2
        {
            get => this.powerVanish2;
            set => this.SetProperty(ref this.powerVanish2, value);
        }

        /// <summary>
        /// Page 2 byte 10.
        /// </summary>
        [Copy()]
        [Parameter(false, true)]
        public Boolean WorkType
        {
            get => this.workType;
            set => this.SetProperty(ref this.workType, value);
        }

        /// <summary>
        /// Page 2 byte 9; the signalization flag below uses byte 14.
        /// </summary>
        [Copy()]
        [Parameter(false, true)]
        public Boolean AcousticBlockadeIgnore
        {
            get => this.acousticBlockadeIgnore;
            set => this.SetProperty(ref this.acousticBlockadeIgnore, value);
        }

        [Copy()]
        [Parameter(false, true)]
        public Boolean AcousticBlockadeSignalization
        {
            get => this.acousticBlockadeSignalization;
            set => this.SetProperty(ref this.acousticBlockadeSignalization, value);
        }

        /// <summary>
        /// Page 2 byte 12.
        /// </summary>
        [Copy()]
        [Parameter(false, true)]
        public Boolean MalfunctionSignalization
        {
            get => this.malfunctionSignalization;
            set => this.SetProperty(ref this.malfunctionSignalization, value);
        }

        /// <summary>
        /// Written to page 1 byte 1 only when the model's parent is not an MLGBase with a nonzero
        /// binding type, and never set from terminal data; unlike the flags above it has no
        /// Parameter attribute.
        /// </summary>
        [Copy()]
        public Boolean WorkWithLogicalPoints
        {
            get => this.workWithLogicalPoints;
            set => this.SetProperty(ref this.workWithLogicalPoints, value);
        }

        /// <summary>
        /// Holds 16 bits that the model reads from two bytes per track, bit j going to row j / 4
        /// and column j % 4.
        /// </summary>
        [Copy()]
        public AcousticsMatrix Acoustics
        {
            get => this.acoustics;
            set => this.SetProperty(ref this.acoustics, value);
        }

        #endregion // Instance Properties : Copyable

        /// <summary>
        /// The model writes at most 15 numbers and reads 255 as an empty slot, so entries past the
        /// fifteenth are not sent.
        /// </summary>
        [Parameterizable()]
        public SafeObservableCollection<LogicalPointDuplication> LogicalPointDuplications
        {
            get => this.logicalPointDuplications;
            set => this.SetProperty(ref this.logicalPointDuplications, value);
        }

        /// <summary>
        /// Not marked Parameterizable, unlike the logical-point list; the model clears and refills
        /// it from pages i + 6 and i + 14 on each read.
        /// </summary>
        public SafeObservableCollection<TrackDuplication> TrackSignalDuplications
        {
            get => this.trackSignalDuplications;
            set => this.SetProperty(ref this.trackSignalDuplications, value);
        }

        #endregion // Instance Properties

        #region .ctor

        public Track(ConfigurationObject _parent, String _name, Byte _address) : base(_parent, _name, _address)
        {
            this.LogicalPointDuplications = new SafeObservableCollection<LogicalPointDuplication>();
            this.TrackSignalDuplications = new SafeObservableCollection<TrackDuplication>();
            this.Acoustics = new AcousticsMatrix();

            // Each entry starts false; the model only sets Prop on these entries, so it relies on
            // them already existing.
            this.Options = Enumerable.Range(0, Track.OPTIONS_COUNT)
                                               .Select(_ => new PrimitiveTypeBindingHelper<Boolean>(false))
                                               .ToList();
            this.ActivationButtons = Enumerable.Range(0, Track.ACTIVATION_BUTTONS_COUNT)
                                                          .Select(_ => new PrimitiveTypeBindingHelper<Boolean>(false))
                                                          .ToList();
        }

        #region .ctor : Parameterless constructor for deserialization

        [JsonConstructor]
        private Track() { }

        #endregion // .ctor : Parameterless constructor for deserialization
        #endregion // .ctor

        #region Implementation of ICopyable

        /// <summary>
        /// Type and ParentType name this class and SOLVATIX_Model for ICopyable.
        /// </summary>
        [Copy()]
        public Type Type => typeof(Track);

        [Copy()]
        public Type ParentType => typeof(SOLVATIX_Model);

        #endregion // Implementation of ICopyable

        #region Implementation of IUsesLogicPointsDuplication

        /// <summary>
        /// This returns null when the parent is not an SOLVATIX_Model.
        /// </summary>
        IManagesLogicPointsDuplications IUsesLogicPointsDuplication.Parent => this.Parent as SOLVATIX_Model;

        #endregion Implementation of IUsesLogicPointsDuplication
    }
}
