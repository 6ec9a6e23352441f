/*
 * Holds the settings of one measurement track of a NAD module, each stored through SetProperty.
 * NAD_Model reads and writes these properties when converting to and from bytes. Absolute decides
 * whether the four AlarmLevels are handled as plain values or as percentages of PrimaryRatio.
 */
using Common.Library;

namespace IxvoNix.Core.ConcreteModels.MAI.Concrete.NAD
{
    public class Track : IxvoNix.Core.TrackBase
    {
        /// <summary>
        /// Only 0–32767 survive a round trip through the bytes, since bit 15 of the same word holds
        /// SecondaryRatio and decoding masks it off.
        /// </summary>
        private ushort primaryRatio;

        private SecondaryRatioValues secondaryRatio;

        private ushort calibration;

        private ushort hysteresis;

        private ushort setpoint;

        private ushort constantComponent;

        /// <summary>
        /// Defaults to true, so a new track's alarm levels are encoded as level × 10 until this is
        /// cleared; the flag itself is not part of the byte image.
        /// </summary>
        private bool absolute = true;

        /// <summary>
        /// Four entries, one for each alarm half-page 4–7 in NAD_Model.
        /// </summary>
        private SafeObservableCollection<double> alarmLevels;

        private ushort lineLength;

        private ushort resistance;

        private ushort reactance;

        private System.Type type = typeof(Track);

        private System.Type parentType;

        [Copy]
        public ushort PrimaryRatio
        {
            get
            {
                return primaryRatio;
            }

            set
            {
                SetProperty(ref primaryRatio, value, "PrimaryRatio");
            }
        }

        [Copy]
        public SecondaryRatioValues SecondaryRatio
        {
            get
            {
                return secondaryRatio;
            }

            set
            {
                SetProperty(ref secondaryRatio, value, "SecondaryRatio");
            }
        }

        public ushort Calibration
        {
            get
            {
                return calibration;
            }

            set
            {
                SetProperty(ref calibration, value, "Calibration");
            }
        }

        [Copy]
        public ushort Hysteresis
        {
            get
            {
                return hysteresis;
            }

            set
            {
                SetProperty(ref hysteresis, value, "Hysteresis");
            }
        }

        [Copy]
        public ushort Setpoint
        {
            get
            {
                return setpoint;
            }

            set
            {
                SetProperty(ref setpoint, value, "Setpoint");
            }
        }

        public ushort ConstantComponent
        {
            get
            {
                return constantComponent;
            }

            set
            {
                SetProperty(ref constantComponent, value, "ConstantComponent");
            }
        }

        public bool Absolute
        {
            get
            {
                return absolute;
            }

            set
            {
                SetProperty(ref absolute, value, "Absolute");
            }
        }

        [Copy]
        public SafeObservableCollection<double> AlarmLevels
        {
            get
            {
                return alarmLevels;
            }

            set
            {
                SetProperty(ref alarmLevels, value, "AlarmLevels");
            }
        }

        [Copy]
        public ushort LineLength
        {
            get
            {
                return lineLength;
            }

            set
            {
                SetProperty(ref lineLength, value, "LineLength");
            }
        }

        [Copy]
        public ushort Resistance
        {
            get
            {
                return resistance;
            }

            set
            {
                SetProperty(ref resistance, value, "Resistance");
            }
        }

        [Copy]
        public ushort Reactance
        {
            get
            {
                return reactance;
            }

            set
            {
                SetProperty(ref reactance, value, "Reactance");
            }
        }

        [Copy]
        public System.Type Type
        {
            get { return type; }
            set { SetProperty(ref type, value, nameof(Type)); }
        }

        [Copy]
        public System.Type ParentType
        {
            // Computed from the current parent rather than from the backing field: returns
            // Parent's runtime type, or null when there is no parent.
            get
            {
                return base.Parent?.GetType();
            }

            set
            {
                SetProperty(ref parentType, value, nameof(ParentType));
            }
        }

        /// <summary>
        /// OneAmper is 0 and FiveAmpers is 1, matching the value of bit 15 of the ratio word; the
        /// Description texts give the display labels.
        /// </summary>
        public enum SecondaryRatioValues
        {
            [System.ComponentModel.Description("1 A")]
            OneAmper,
            [System.ComponentModel.Description("5 A")]
            FiveAmpers
        }

        /// <summary>
        /// The four zeroed alarm levels are needed because NAD_Model indexes AlarmLevels[0] to [3]
        /// directly.
        /// </summary>
        public Track(ConfigurationObject _parent, string _name, byte _address) :base(_parent, _name, _address)
        {
            AlarmLevels = new SafeObservableCollection<double>(new double[4]);
        }

        /// <summary>
        /// For Newtonsoft.Json; it allocates no AlarmLevels collection itself.
        /// </summary>
        [Newtonsoft.Json.JsonConstructor]
        protected Track()
        {
        }

    }
}
