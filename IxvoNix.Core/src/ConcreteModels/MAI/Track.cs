/*
 * Holds the settings of one MAI track as properties over private fields, with every setter going
 * through the base class's SetProperty. Every property except CanControlPhaseRotation carries the
 * Copy attribute, and all but Acoustics, Type, ParentType and CanControlPhaseRotation also carry a
 * Parameter attribute with two values of the property's type. A private constructor marked
 * JsonConstructor serves Json.NET, while the public one passes parent, name and address on to
 * TrackBase and also creates the acoustics matrix. Type and ParentType return fixed types: this
 * class and MAI_Model.
 */
using Common.Library.Attributes;
using Newtonsoft.Json;
using IxvoNix.Core.ConcreteModels.Common;
using IxvoNix.Core.ConcreteModels.Enums;
using IxvoNix.Core.Interfaces;
using System;

namespace IxvoNix.Core.ConcreteModels.MAI
{
    public class Track : TrackBase, ICopyable
    {
        [Copy]
        [global::Common.Library.Attributes.Parameter(ACTION_TYPE.DEFAULT, ACTION_TYPE.FUNCTION_6)]
        public ACTION_TYPE ActionType
        {
            get => actionType;
            set => SetProperty(ref actionType, value);
        }

        [Copy]
        [global::Common.Library.Attributes.Parameter(EXCITEMENT_TYPE.HIGH, EXCITEMENT_TYPE.LOW)]
        public EXCITEMENT_TYPE VoltageInputType
        {
            get => voltageInputType;
            set => SetProperty(ref voltageInputType, value);
        }

        /// <summary>
        /// The bounds 0 and 2550 fit a byte of 0 to 255 under the ×10 scale noted on the field, so
        /// 2550 is the byte 255.
        /// </summary>
        [Copy]
        [global::Common.Library.Attributes.Parameter(0, 2550)]
        public int ExcitementDelay
        {
            get => excitementDelay;
            set => SetProperty(ref excitementDelay, value);
        }

        /// <summary>
        /// Same bounds and the same default of 200 as ExcitementDelay.
        /// </summary>
        [Copy]
        [global::Common.Library.Attributes.Parameter(0, 2550)]
        public int VanishDelay
        {
            get => vanishDelay;
            set => SetProperty(ref vanishDelay, value);
        }

        /// <summary>
        /// Nothing in this class keeps OpticalSignalFast and OpticalSignalSlow from both being
        /// true; each is set on its own.
        /// </summary>
        [Copy]
        [global::Common.Library.Attributes.Parameter(false, true)]
        public bool OpticalSignalFast
        {
            get => opticalSignalFast;
            set => SetProperty(ref opticalSignalFast, value);
        }

        [Copy]
        [global::Common.Library.Attributes.Parameter(false, true)]
        public bool OpticalSignalSlow
        {
            get => opticalSignalSlow;
            set => SetProperty(ref opticalSignalSlow, value);
        }

        [Copy]
        [global::Common.Library.Attributes.Parameter(false, true)]
        public bool AutoDeleteAfterVanish
        {
            get => autoDeleteAfterVanish;
            set => SetProperty(ref autoDeleteAfterVanish, value);
        }

        [Copy]
        [global::Common.Library.Attributes.Parameter(INPUT_VOLTAGE.DC, INPUT_VOLTAGE.AC)]
        public INPUT_VOLTAGE InputVoltage
        {
            get => inputVoltage;
            set => SetProperty(ref inputVoltage, value);
        }

        /// <summary>
        /// DuplicationDelete and DuplicationSustain are also independent flags, and no check here
        /// makes them exclusive.
        /// </summary>
        [Copy]
        [global::Common.Library.Attributes.Parameter(false, true)]
        public bool DuplicationDelete
        {
            get => duplicationDelete;
            set => SetProperty(ref duplicationDelete, value);
        }

        [Copy]
        [global::Common.Library.Attributes.Parameter(false, true)]
        public bool DuplicationSustain
        {
            get => duplicationSustain;
            set => SetProperty(ref duplicationSustain, value);
        }

        [Copy]
        [global::Common.Library.Attributes.Parameter(ROTATION_CONTROL_TYPE.NONE, ROTATION_CONTROL_TYPE.RIGHT)]
        public ROTATION_CONTROL_TYPE ControlPhasesRotation
        {
            get => controlPhasesRotation;
            set => SetProperty(ref controlPhasesRotation, value);
        }

        /// <summary>
        /// No Parameter attribute, since the value is a matrix object and not a single setting;
        /// after the JSON constructor it stays null unless the JSON supplies it.
        /// </summary>
        [Copy]
        public AcousticsMatrix Acoustics
        {
            get => acoustics;
            set => SetProperty(ref acoustics, value);
        }

        /// <summary>
        /// Not marked Copy and not written to the device by the model.
        /// </summary>
        public bool CanControlPhaseRotation { get; set; }

        private ACTION_TYPE actionType;
        private EXCITEMENT_TYPE voltageInputType;
        /// <summary>
        /// Defaults of 200 are stored as the byte 20 with the ×10 scale.
        /// </summary>
        private int excitementDelay = 200;
        private int vanishDelay = 200;
        private bool opticalSignalFast;
        private bool opticalSignalSlow;
        /// <summary>
        /// This is the only flag that starts as true; the other booleans start as false.
        /// </summary>
        private bool autoDeleteAfterVanish = true;
        private INPUT_VOLTAGE inputVoltage;
        private bool duplicationDelete;
        private bool duplicationSustain;
        private ROTATION_CONTROL_TYPE controlPhasesRotation;
        private AcousticsMatrix acoustics;

        /// <summary>
        /// Private, so code outside this class cannot create a track without a parent, name and
        /// address.
        /// </summary>
        [JsonConstructor]
        private Track() : base()
        {
        }

        public Track(ConfigurationObject _parent, string _name, byte _address)
            : base(_parent, _name, _address)
        {
            // Only this constructor creates the matrix. The JSON constructor relies on
            // deserialization to fill it.
            Acoustics = new AcousticsMatrix();
        }

        /// <summary>
        /// Computed on each read, so it always returns typeof(Track) and stores nothing.
        /// </summary>
        [Copy]
        public Type Type => typeof(Track);

        [Copy]
        public Type ParentType => typeof(MAI_Model);
    }
}
