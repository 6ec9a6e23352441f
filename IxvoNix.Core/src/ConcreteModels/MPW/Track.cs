using Common.Library;
using Common.Library.Attributes;
using Newtonsoft.Json;
using IxvoNix.Core.ConcreteModels.Common;
using IxvoNix.Core.ConcreteModels.Enums;
using IxvoNix.Core.Interfaces;
using System;

namespace IxvoNix.Core.ConcreteModels.MPW
{
    /// <summary>
    /// A track present in MPW module
    /// </summary>
    public class Track : TrackBase, ICopyable
    {
        private ACTION_TYPE actionType;

        private EXCITEMENT_TYPE voltageInputType;

        private int excitementDelay = 200;

        private int vanishDelay = 200;

        private bool opticalSignalFast;

        private bool opticalSignalSlow;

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

        public Track(ConfigurationObject _parent, string _name, byte _address)
            : base(_parent, _name, _address)
        {
            this.Acoustics = new AcousticsMatrix();            
        }

        [JsonConstructor]
        protected Track() { }
                
        /// <summary>
        /// Gets the type of this object
        /// </summary>
        [Copy]
        public System.Type Type
        {
            get
            {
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
                return typeof(MPW_Model);
            }
        }

    }
}
