namespace IxvoNix.Core.ConcreteModels.MLG.CZAZNT.Models
{
    /// <summary>
    /// A clock alarm of the device: the moment it switches on and the moment it switches off.
    /// </summary>
    public class AlarmSet : ObservableModel
    {
        public string Header { get; set; }

        public AlarmMoment On { get; set; } = new AlarmMoment();

        public AlarmMoment Off { get; set; } = new AlarmMoment();

        public AlarmSet(string header)
        {
            Header = header;
        }
    }

    /// <summary>
    /// When an alarm fires: the date parts year, month, day, hour, minute and second, each compared
    /// only when its enabled bit is set, and optionally the days of the week from Monday.
    /// </summary>
    public class AlarmMoment : ObservableModel
    {
        public const int NUMBER_OF_DATE_PARTS = 6;
        public const int NUMBER_OF_WEEKDAYS = 7;

        private bool enabled;
        private bool weekdaysEnabled;
        private ushort[] datePartsValues = new ushort[NUMBER_OF_DATE_PARTS];
        private bool[] datePartsEnabledBits = new bool[NUMBER_OF_DATE_PARTS];
        private bool[] weekdaysEnabledBits = new bool[NUMBER_OF_WEEKDAYS];

        public bool Enabled
        {
            get => enabled;
            set => SetProperty(ref enabled, value);
        }

        public bool WeekdaysEnabled
        {
            get => weekdaysEnabled;
            set => SetProperty(ref weekdaysEnabled, value);
        }

        public ushort[] DatePartsValues
        {
            get => datePartsValues;
            set => SetProperty(ref datePartsValues, value);
        }

        public bool[] DatePartsEnabledBits
        {
            get => datePartsEnabledBits;
            set => SetProperty(ref datePartsEnabledBits, value);
        }

        public bool[] WeekdaysEnabledBits
        {
            get => weekdaysEnabledBits;
            set => SetProperty(ref weekdaysEnabledBits, value);
        }
    }
}
