using Common.Library;
using Common.Library.Attributes;
using Newtonsoft.Json;
using IxvoNix.Core.ConcreteModels.Common;
using IxvoNix.Core.ConcreteModels.Enums;
using IxvoNix.Core.Interfaces;
using System;

namespace IxvoNix.Core.ConcreteModels.MWE
{
    /// <summary>
    /// A track present in MPW module
    /// </summary>
    [Serializable]
    public class Track : TrackBase, ICopyable
    {
        /// <summary>
        /// Field defaults are the values a newly built track starts with; Translate on the parent
        /// model overwrites them from the raw pages.
        /// </summary>
        private ACTION_TYPE actionType;

        private EXCITEMENT_TYPE voltageInputType;

        /// <summary>
        /// The default of 200 is the lower bound of the Parameter range on ExcitementDelay.
        /// </summary>
        private int excitementDelay = 200;

        /// <summary>
        /// The default of 200 is the lower bound of the Parameter range on VanishDelay.
        /// </summary>
        private int vanishDelay = 200;

        private bool opticalSignalFast;

        private bool opticalSignalSlow;

        /// <summary>
        /// New tracks start with auto delete after vanish switched on.
        /// </summary>
        private bool autoDeleteAfterVanish = true;

        private INPUT_VOLTAGE inputVoltage;

        private bool duplicationDelete;

        private bool duplicationSustain;

        // Table with acoustics signals for each track
        private AcousticsMatrix acoustics;

        /// <summary>
        /// Gets or sets the action type
        /// </summary>
        [Copy]
        [Parameter(ACTION_TYPE.DEFAULT, ACTION_TYPE.FUNCTION_6)]
        public ACTION_TYPE ActionType
        {
            get { return actionType; }
            set { SetProperty(ref actionType, value); }
        }

        /// <summary>
        /// Gets or sets the type of the voltage input
        /// </summary>
        /// <value>
        /// The type of the voltage input.
        /// </value>
        [Copy]
        [Parameter(EXCITEMENT_TYPE.HIGH, EXCITEMENT_TYPE.LOW)]
        public EXCITEMENT_TYPE VoltageInputType
        {
            get { return voltageInputType; }
            set { SetProperty(ref voltageInputType, value); }
        }
        
        /// <summary>
        /// Gets or sets the excitement delay
        /// </summary>
        [Copy]
        [Parameter(200, 2550)]
        public int ExcitementDelay
        {
            get { return excitementDelay; }
            set { SetProperty(ref excitementDelay, value); }
        }
        
        /// <summary>
        /// Gets or sets the vanish delay
        /// </summary>
        [Copy]
        [Parameter(200, 2550)]
        public int VanishDelay
        {
            get { return vanishDelay; }
            set { SetProperty(ref vanishDelay, value); }
        }
        
        /// <summary>
        /// Gets or sets the state of optical signal fast signalling
        /// </summary>
        [Copy]
        [Parameter(false, true)]
        public bool OpticalSignalFast
        {
            get { return opticalSignalFast; }
            set { SetProperty(ref opticalSignalFast, value); }
        }
        
        /// <summary>
        /// Gets or sets the state of optical signal slow signalling
        /// </summary>
        [Copy]
        [Parameter(true, false)]
        public bool OpticalSignalSlow
        {
            get { return opticalSignalSlow; }
            set { SetProperty(ref opticalSignalSlow, value); }
        }
        
        /// <summary>
        /// Gets or sets a value indicating whether track should be deleted after vanish
        /// </summary>
        /// <value>
        /// <c>true</c> if track should be automatically deleted after vanish; otherwise, <c>false</c>.
        /// </value>
        [Copy]
        [Parameter(false, true)]
        public bool AutoDeleteAfterVanish
        {
            get { return autoDeleteAfterVanish; }
            set { SetProperty(ref autoDeleteAfterVanish, value); }
        }

        /// <summary>
        /// Gets or sets the type of voltage on input
        /// </summary>
        /// <value>
        /// The input digital.
        /// </value>
        [Copy]
        [Parameter(INPUT_VOLTAGE.DC, INPUT_VOLTAGE.AC)]
        public INPUT_VOLTAGE InputVoltage
        {
            get { return inputVoltage; }
            set { SetProperty(ref inputVoltage, value); }
        }

        /// <summary>
        /// Gets or sets the duplication delete
        /// </summary>
        [Copy]
        [Parameter(false, true)]
        public bool DuplicationDelete
        {
            get { return duplicationDelete; }
            set { SetProperty(ref duplicationDelete, value); }
        }

        /// <summary>
        /// Gets or sets the duplication sustain
        /// </summary>
        [Copy]
        [Parameter(true, false)]
        public bool DuplicationSustain
        {
            get { return duplicationSustain; }
            set { SetProperty(ref duplicationSustain, value); }
        }

        /// <summary>
        /// Gets or sets the acoustics matrix
        /// </summary>
        [Copy]
        public AcousticsMatrix Acoustics
        {
            get { return acoustics; }
            set { SetProperty(ref acoustics, value); }
        }

        /// <summary>
        /// Each track gets its own AcousticsMatrix, so tracks never share acoustic settings.
        /// </summary>
        public Track(ConfigurationObject _parent, string _name, byte _address)
            : base(_parent, _name, _address)
        {
            this.Acoustics = new AcousticsMatrix();            
        }

        /// <summary>
        /// Used only by the JSON deserializer. Acoustics stays null here until the serialized value
        /// is assigned.
        /// </summary>
        [JsonConstructor]        
        private Track() { }
                
        /// <summary>
        /// Gets the type of this object
        /// </summary>
        [Copy]
        public System.Type Type
        {
            get
            {
                // Returns this namespace's Track type, which differs from the Track class in the
                // MPW namespace.
                return typeof(Track);
            }
        }
        
        /// <summary>
        /// Gets the type of this object's parent
        /// </summary>
        [Copy]        
        public System.Type ParentType 
        { 
            get
            {
                // Ties this track to MWE_Model as its parent type.
                return typeof(MWE_Model);
            }
        }

    }
}
